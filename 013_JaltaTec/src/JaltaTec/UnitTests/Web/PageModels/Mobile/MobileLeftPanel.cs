using JaltaTec.UnitTests.Web.Extenders;
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;
using System;

namespace JaltaTec.UnitTests.Web.PageModels.Mobile
{
    /// <summary>
    ///  Page model for left panel
    /// </summary>
    public class MobileLeftPanel : BasePage
    {
        private IWebElement leftPanel;
        public MobileLeftPanel(BasePage page) : base(page)
        {
            // The panel element is located once here, so every later lookup and class check runs
            // against this same element rather than a fresh query.
            leftPanel = FindElementByCss("#folder", true);
        }

        /// <summary>
        /// Returns false rather than throwing when the panel never gains the open class within the
        /// given number of seconds.
        /// </summary>
        public bool IsDisplayed(int timeout = 5)
        {
            bool result = false;
            // The result is captured inside the condition so the last observed state is returned
            // even when the wait gives up.
            WaitUntil(() => result = leftPanel.HasClass("ui-panel-open"), TimeSpan.FromSeconds(timeout));
            return result;
        }

        private IWebElement BackButton => leftPanel.FindElementSafe(By.ClassName("back-button-holder"));
        /// <summary>
        /// Clicking on back button on left panel
        /// </summary>
        public void ClickOnBackButton()
        {
            BackButton.Click();
        }
        /// <summary>
        /// closing left panel
        /// </summary>
        public void CloseLeftPanel()
        {
            // Looked up on the whole page, not inside the panel, because the dismiss overlay is
            // found by driver rather than under the panel element.
            IWebElement closeLeftPanel = this._driver.FindElementByClassName("ui-panel-dismiss-open");
            closeLeftPanel.Click();
        }

        private IWebElement Search => leftPanel.FindElementSafe(By.ClassName("search-field-holder"));
        private IWebElement SearchInput => Search.FindElementSafe(By.CssSelector("input[type = 'text']"));
        /// <summary>
        /// Getting and Setting search text-box on left panel
        /// </summary>
        public string SearchText
        {
            get { return SearchInput.GetAttribute("value"); }
            set { SearchValue(value); }
        }
        private void SearchValue(string text)
        {
            if (SearchInput != null && SearchInput.Displayed)
            {
                // Clearing and typing are retried together until the box reads back exactly the
                // requested text, so a partly typed value is never submitted.
                WaitUntil(() => { SearchInput.Clear(); SearchInput.SendKeys(text); return SearchText == text; });
                // Submission happens only after the typed value has been confirmed.
                SubmitSearch();
            }
            else throw new FrameworkAssertion("Fail:Search bar on left panel is not displayed. ");
        }

        private void SubmitSearch() => Search.FindElementSafe(By.ClassName("search-submit")).Click();

        /// <summary>
        /// Method to clear typed text on left panel search text box
        /// </summary>
        public void ClearSearch()
        {
            IWebElement clearIcon = null;
            // The clear icon is searched for afresh on each poll; clicking proceeds afterwards
            // even if the wait ran out, in which case the icon may still be null.
            WaitUntil(() => { clearIcon = Search.FindElementSafe(By.ClassName("search-remove")); return clearIcon != null && clearIcon.Displayed; }, TimeSpan.FromSeconds(5));
            clearIcon.Click();
        }

        /// <summary>
        /// Method to wait till left panel search text-box gets cleared
        /// </summary>
        /// <param name="wait">Time to wait till the text-box gets cleared</param>
        public bool IsSearchTextCleared(TimeSpan? wait = null)
        {
            bool result = false;
            // An empty value attribute counts as cleared.
            WaitUntil(() => result = SearchText == "", wait);
            return result;
        }
        public string LastFolder => leftPanel.FindElementSafe(By.ClassName("last-folder")).Text;
        /// <summary>
        /// Method to match folder name on left panel
        /// </summary>
        /// <param name="name">Name to match</param>
        /// <param name="timeout">Time in seconds to wait till matching</param>
        public bool MatchLastFolderWithWait(string name, int timeout)
        {
            bool result = false;
            // Compares the full folder text exactly, so a partial or differently cased name does
            // not match.
            WaitUntil(() => result = LastFolder == name, TimeSpan.FromSeconds(timeout));
            return result;
        }

        private MobileWorkflowCatalog workflowCatalog = null;
        public MobileWorkflowCatalog WorkflowCatalog
        {
            get
            {
                // Created on first use and then reused for the life of this panel object.
                if (workflowCatalog == null)
                    workflowCatalog = new MobileWorkflowCatalog(_driver);

                return workflowCatalog;
            }
        }

        private MobileFolderTree folderTree = null;
        public MobileFolderTree FolderTree
        {
            get
            {
                if (folderTree == null)
                    folderTree = new MobileFolderTree(_driver);

                return folderTree;
            }
        }
    }
}
