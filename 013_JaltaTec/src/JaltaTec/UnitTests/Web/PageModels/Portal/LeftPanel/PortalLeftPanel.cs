/*
 * Page model for the portal's left panel. PortalLeftPanel finds the LeftPanel container once in
 * its constructor. On first use it builds the folder tree, workflow catalog and pinned folder on
 * that container, and builds a help center from an element under it. FolderTree is rebuilt when it
 * is null or stale, while the other sections are cached for the life of the panel. ExpandAccordion
 * and CollpaseAccordion click an IAccordion only when its state differs from the one wanted, then
 * assert the wanted state. WorkflowCatalog, one such accordion, reads its open state from the
 * .nav-item parent of its .nav-link.
 */
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;
using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests.Web.PageModels.Controls.Layouts;
using JaltaTec.UnitTests.Web.PageModels.PageControls;
using JaltaTec.UnitTests.Web.Extenders;
using System;
using JaltaTec.UnitTests.Web.PageModels.Common;

namespace JaltaTec.UnitTests.Web.PageModels.Portal.LeftPanel
{
    public class PortalLeftPanel : BaseSubPage
    {
        private IWebElement LeftPanelContainer;
        private FolderTree folderTree = null;
        private WorkflowCatalog workflowCatalog = null;
        private PinnedFolder pinnedFolder = null;

        public PortalLeftPanel(BasePage page) : base(page)
        {
            // Looked up only here; IsStale reports when this stored reference no longer matches
            // the page.
            LeftPanelContainer = _driver.FindElementSafe(By.Id("LeftPanel"));
        }

        /// <summary>
        /// Verify the Left Panel is visible or not
        /// </summary>
        /// <returns>Returns a boolean True/False</returns>
        public bool IsDisplayed()
        {
            bool leftPanelVisible = false;
            // Polls for up to 4 seconds but never searches for the container again, so a panel
            // that was missing at construction always returns false.
            WaitUntil(() =>
            {
                leftPanelVisible = LeftPanelContainer != null && LeftPanelContainer.Displayed;
                return leftPanelVisible;
            }, TimeSpan.FromSeconds(4));

            return leftPanelVisible;
        }

        /// <summary>
        /// Get left pannel FolderTree
        /// </summary>
        public FolderTree FolderTree
        {
            get
            {
                // Only the folder tree is checked for staleness. A stale tree is replaced by a new
                // one built on the container held here.
                if(folderTree == null || folderTree.IsStale())
                    folderTree = new FolderTree(_driver, LeftPanelContainer);
                return folderTree;
            }
        }

        /// <summary>
        /// Get left pannel WorkflowCatalog
        /// </summary>
        public WorkflowCatalog WorkflowCatalog
        {
            get
            {
                // Built once and then reused even if it goes stale, unlike FolderTree.
                if (workflowCatalog == null)
                    workflowCatalog = new WorkflowCatalog(_driver, LeftPanelContainer);
                
                return workflowCatalog;
            }
        }

        /// <summary>
        /// Get left pannel PinnedFolder
        /// </summary>
        public PinnedFolder PinnedFolder
        {
            get
            {
                if (pinnedFolder == null)
                    pinnedFolder = new PinnedFolder(_driver, LeftPanelContainer);
                
                return pinnedFolder;
            }
        }
        /// <summary>
        /// Searched again on each read, but only used the first time HelpCenter is built.
        /// </summary>
        private IWebElement HelpCenterContainer => LeftPanelContainer.FindElementSafe(By.Id("LeftPanelHelpCenter"));
        private HelpCenter helpCenter = null;
        public HelpCenter HelpCenter
        {
            get
            {
                if (helpCenter == null)
                    helpCenter = new HelpCenter(_driver, HelpCenterContainer);

                return helpCenter;
            }
        }

        /// <summary>
        /// Holds only the folder tree and workflow catalog; the pinned folder and help center are
        /// not included. Reading it builds those two sections if they do not exist yet.
        /// </summary>
        public IAccordion[] Accordions => new IAccordion[] { FolderTree , WorkflowCatalog};

        public void ExpandAccordion(IAccordion accordion)
        {
            // Clicks only when the accordion is collapsed, so calling this on an open accordion
            // leaves it open. The assertion fails if the single click did not expand it.
            if (!accordion.IsExpanded())
                accordion.Click();

            FrameworkUnitTestAssertion.Assert(accordion.IsExpanded(), $"Fail: Expected Left panel's '{accordion.GetType().Name}' folder to be expanded, but it's not expanded.");
        }

        public void CollpaseAccordion(IAccordion accordion)
        {
            // Mirrors ExpandAccordion: clicks only when the accordion is open, then asserts that
            // it is closed.
            if (accordion.IsExpanded())
                accordion.Click();

            FrameworkUnitTestAssertion.Assert(!accordion.IsExpanded(), $"Fail: Expected Left panel's '{accordion.GetType().Name}' folder to be Collapsed, but it's not collapsed.");
        }

        public bool IsStale()
        {
            return LeftPanelContainer.IsStale();
        }
    }

    public class WorkflowCatalog : BaseSubPage, IAccordion
    {
        public TreeView Tree { get; private set; }

        /// <summary>
        /// The folder found by the service-catelog class under the left panel; IsLoaded reports
        /// whether it was found.
        /// </summary>
        private IWebElement workflowCatelogFolder;

        public WorkflowCatalog(RemoteWebDriver driver, IWebElement leftPanelContainer) : base(driver)
        {
            workflowCatelogFolder = leftPanelContainer.FindElementSafe(By.ClassName("service-catelog"));
            Tree = new TreeView(_driver, workflowCatelogFolder, false);
        }

        private IWebElement GetCatalogActionableItem()
        {
            IWebElement activeContainer = null;
            // Returns null when the catalog folder was not found; otherwise returns the .nav-link
            // inside it, found through WaitableDriver.
            if(workflowCatelogFolder != null)
                activeContainer = WaitableDriver.GetElementByCssSelector(workflowCatelogFolder, ".nav-link");
            return activeContainer;
        }

        /// <summary>
        /// Verify if workflow catalog  folder is expanded or not
        /// </summary>
        /// <returns>A boolean True/False</returns>
        public bool IsExpanded()
        {
            // Expanded means the .nav-item parent of the link carries the open class.
            var parent = GetCatalogActionableItem().FindParent(".nav-item");
            return parent.HasClass("open");
        }

        /// <summary>
        /// Verify workflow catalog  folder title.
        /// </summary>
        /// <param name="expectedText">expectedText to verify title text</param>
        /// <param name="failMessage">failMessage custom message for FrameworkAssertion</param>
        public void AssertTitle(string expectedText, string failMessage = null)
        {
            string text = string.Empty;
            // The link text is read again on each poll for up to 5 seconds, so the assertion below
            // reports the last text seen, not the first.
            WaitUntil(() =>
            {
                text = GetCatalogActionableItem().Text;
                return text == expectedText;
            }, TimeSpan.FromSeconds(5));

            FrameworkUnitTestAssertion.Assert(text == expectedText,
                $"Fail:{failMessage}, left panel workflow does not has expected title, Expected: '{expectedText}', Actual: {text}");
        }

        /// <summary>
        /// Clicks on workflow catalog  folder to collpase or expand
        /// </summary>
        public void Click()
        {
            // The same link toggles both ways; the accordion methods on PortalLeftPanel check the
            // state before calling this.
            GetCatalogActionableItem().Click();
        }
        
        /// <summary>
        /// Verify if workflow catalog folder is loaded on left panel
        /// </summary>
        /// <returns>A boolean True/False</returns>
        public bool IsLoaded()
        {
            return workflowCatelogFolder != null;
        }
    }
}
