/*
 * Adds, counts and picks approval levels inside the holder element. A picked level is wrapped in
 * an ApprovalChainLevelElement tied to the parent page.
 */
using OpenQA.Selenium;

namespace JaltaTec.UnitTests.Web.PageModels.Controls
{
    public  class ApprovalLevelsPageElement : BasePage
    {
        public const string APPROVAL_CHAIN_LEVEL_CLASS = "dpc-approval-level";

        private BasePage parent;
        private IWebElement holder;

        public ApprovalLevelsPageElement(BasePage parentPage, IWebElement holder) : base(parentPage)
        {
            this.parent = parentPage;
            this.holder = holder;
        }

        public void AddLevel()
        {
            this.FindElementByCss(this.holder, ".dpc-approval-chain__add-level").Click();
        }

        public int CountLevels()
        {
            return this.FindElementsByCss(this.holder, $".{APPROVAL_CHAIN_LEVEL_CLASS}").Count;
        }

        public ApprovalChainLevelElement GetLevel(int levelNumber)
        {
            // CSS nth-child is 1-based and counts all siblings, so levelNumber 2 matches a
            // level-class element only if it is the second child of its parent.
            var level = this.FindElementByCss(this.holder, $".{APPROVAL_CHAIN_LEVEL_CLASS}:nth-child({levelNumber})");

            return new ApprovalChainLevelElement(parent, level);
        }
    }
}
