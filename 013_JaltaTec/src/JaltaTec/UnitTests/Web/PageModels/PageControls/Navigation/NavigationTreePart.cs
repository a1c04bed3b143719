/*
 * Page model for the navigation tree part, scoped to the ".NavigationTreeContainerDiv" container.
 * The constructor builds a TreeView over that container and then a NavigationTree that shares the
 * same TreeView.
 */
using JaltaTec.UnitTests.Web.PageModels.Controls;
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium;
using System.Drawing;
using JaltaTec.UnitTests.Web.Extenders;


namespace JaltaTec.UnitTests.Web.PageModels.PageControls.Navigation
{
    public class NavigationTreePart : BaseSilverPart
    {
        protected override string MainContainerSelector
        {
            get { return ".NavigationTreeContainerDiv"; }
        }

        public TreeView FolderTree = null;
        public NavigationTree NavigationTree = null;

        public NavigationTreePart(BasePage page, string componentId) : base(page, componentId)
        {
            // FolderTree must be assigned before NavigationTree, because NavigationTree is handed
            // this instance; swapping the lines would pass null.
            FolderTree = new TreeView(_driver, MainContainer);
            NavigationTree = new NavigationTree(_driver, FolderTree, MainContainer);
        }

        public override Size Size { get => MainContainer.Size; }

        /// <summary>
        /// Looked up again on every access instead of cached, so the displayed check and the click
        /// each search the container anew.
        /// </summary>
        IWebElement NavigationButton { get => MainContainer.FindElementSafe(By.ClassName("btnNavigate")); }
        public bool IsNavigationButtonDisplayed { get => NavigationButton.Displayed; }

        public void ClickOnNavigationButton()
        {
            NavigationButton.Click();
        }

        public override void AssertCssStyle(string css, string cssValue, string message)
        {
            // The CSS is checked on the inner "jstree-foldertree" element rather than on the outer
            // container.
            IWebElement treeContainer = MainContainer.FindElementSafe(By.ClassName("jstree-foldertree"));
            AssertCssValue(treeContainer, css, cssValue, message);
        }
    }
}
