/*
 * Page model for the approval chain control. Level handling is passed to an
 * ApprovalLevelsPageElement rooted at the control's layout element, while focus and tab-out use
 * the bordered text box inside that layout. The control also turns on CanOverflow.
 */
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using NUnit.Framework.Constraints;
using OpenQA.Selenium;

namespace JaltaTec.UnitTests.Web.PageModels.Controls
{
    public class ApprovalChainControl : BaseDataControl
    {

        /// <summary>
        /// Holds the same value as ApprovalLevelsPageElement.APPROVAL_CHAIN_LEVEL_CLASS, which is
        /// the constant the level lookups actually use.
        /// </summary>
        public const string APPROVAL_CHAIN_LEVEL_CLASS = "dpc-approval-level";

        private readonly ApprovalLevelsPageElement levels;

        protected override bool CanOverflow => true;

        public ApprovalChainControl(BasePage page, string componentId): base(page, componentId)
        {
            this.levels = new ApprovalLevelsPageElement(page, this.ControlLayoutElement);
        }

        public ApprovalChainLevelElement GetLevel(int levelNumber)
        {
            return this.levels.GetLevel(levelNumber);
        }

        public override void Tabout()
        {
            // Tab is sent to the same text box that IsActive checks. Selenium's FindElement throws
            // NoSuchElementException if the layout lacks it.
            this.ControlLayoutElement.FindElement(By.CssSelector(".textbox.validation-Holder.hide-border-on-validation")).SendKeys(Keys.Tab);
        }

        public override bool IsActive()
        {
            return IsElementActive(this.ControlLayoutElement.FindElement(By.CssSelector(".textbox.validation-Holder.hide-border-on-validation")));
        }

        public override bool IsDisabled()
        {
            return base.IsDisabled();
        }

        public void AddLevel()
        {
            this.levels.AddLevel();
        }

        public int CountLevels()
        {
            return this.levels.CountLevels();
        }

        public void AssertCountLevels(int expectedCount)
        {
            var actualCount = this.CountLevels();
            // Example: on a chain with 0 levels, two AddLevel calls followed by
            // AssertCountLevels(3) report "Expected 3 count, but got 2".
            FrameworkUnitTestAssertion.Assert(expectedCount == actualCount, $"Expected {expectedCount} count, but got {actualCount}");
        }


    }
}
