/*
 * Browser tests for the mobile portal's workflow catalog, driven through the mobile page models.
 * The hide setting and the per-item mobile flag are changed on the server, and their effect is
 * checked in the left panel. The other tests open the "Unit Test" catalog folder and launch one
 * item each: a URL, a report, a page, a flow and a flow that takes input. Each then checks the
 * screen that item produces. ClickOnCatalogItem holds the shared navigation. Tests that change
 * server data restore or delete it in a finally block so later tests start from the same state.
 */
#nullable disable
using TorveNor;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Portal;
using TorveNor.ServiceLayer.Services.ServiceCatalog;
using TorveNor.ServiceLayer.Services.ServiceCatalog.ServiceCatalogItemHandlers;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests.Web.PageModels.Mobile;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;
using JaltaTec.UnitTests.Web.PageModels.Report;
using NUnit.Framework;
using OpenQA.Selenium.Remote;
using System.Linq;
using Decisions.UnitTests.Web.PageModels.Mobile;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Mobile_Portal
{
    [FrameworkUnitTestCategoryAttribute("Mobile Portal", "Work Flow Catalog")]
    [TestFixture]
    public class MobileWorkFlowCatalogTest : BaseUnitTest
    {        
        /// <summary>
        /// WorkflowCatalog and WorkflowCatalogFolder are old spilled settings (depricated by WorkflowMobilePortalSetup).
        /// </summary>
        [Test]
        public void ShowHideWorkFlowCatalogTest()
        {
            // The settings object is read once and changed in place. Each change is followed by
            // SaveSettings so the portal sees the new value the next time it renders.
            PortalSettings portalSettings = PortalSettingsService.GetInternalPortalSettings();
            // The starting value is kept so the finally block can put it back whatever the test
            // finds.
            bool initialValue = portalSettings.HideWorkflowCatalog;
            portalSettings.HideWorkflowCatalog = true;
            ModuleSettingsAccessor<PortalSettings>.SaveSettings();
            // The setting is saved before the browser starts, so the first page load already has
            // the catalog hidden.
            WebTestRunner.RunTest(driver =>
            {
                MobileHomePage mobileHomePage = new MobileHomePage(driver, "INBOX_FOLDER_ID", "MyTaskList");
                mobileHomePage.WaitUntilSpinnerGone();
                try
                {
                    // The left panel has to be opened first, or the catalog section could not be
                    // shown in either case and the visibility checks would mean nothing.
                    mobileHomePage.TopBar.ClickOnFolderDec();
                    FrameworkUnitTestAssertion.Assert(!mobileHomePage.LeftPanel.WorkflowCatalog.IsDisplayed(), "Fail: Workflow catalog is still displayed on left panel, after setting value as true for 'Hide Workflow Catalog' under portal setting.");
                    // The setting is switched back while the old page is still open. It takes
                    // effect only after the refresh below.
                    portalSettings.HideWorkflowCatalog = false;
                    ModuleSettingsAccessor<PortalSettings>.SaveSettings();
                    mobileHomePage.LeftPanel.CloseLeftPanel();
                    // After the refresh a new MobileHomePage is built on the same driver, so the
                    // checks run against the reloaded page.
                    mobileHomePage.RefreshBrowser();
                    mobileHomePage = new MobileHomePage(driver);
                    mobileHomePage.WaitUntilSpinnerGone();
                    mobileHomePage.TopBar.ClickOnFolderDec();
                    FrameworkUnitTestAssertion.Assert(mobileHomePage.LeftPanel.WorkflowCatalog.IsDisplayed(), "Fail: Workflow catalog is not displayed on left panel, after setting value as false for 'Hide Workflow Catalog' under portal setting.");
                }
                finally
                {
                    // Runs even when an assertion fails, so a failed run does not leave the
                    // catalog hidden for other tests.
                    portalSettings.HideWorkflowCatalog = initialValue;
                    ModuleSettingsAccessor<PortalSettings>.SaveSettings();
                }
            });
        }

        [Test]
        public void ShowHideWorkFlowCatalogItemTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                // A flow catalog item is created in a fixed catalog folder. The first Store saves
                // it, and later Store calls persist each change to ShowOnMobile on the same
                // object.
                ServiceCatalogItem item = new ServiceCatalogItem();
                item.Handler = new FlowServiceCatalogItemHandler("86caae24-ef37-11e9-97d0-902b34399dbf");
                item.EntityName = "NewlyAddedFlow";
                item.EntityFolderID = "d32a1e52-e770-11e5-9d3a-902b34b80ee3";
                ORM<ServiceCatalogItem> ORM = new ORM<ServiceCatalogItem>();
                ORM.Store(item);
                try
                {
                    // The flag is set explicitly and saved before the first page load, so the
                    // hidden case does not rely on any default value.
                    item.ShowOnMobile = false;
                    ORM.Store(item);
                    MobileHomePage mobileHomePage = new MobileHomePage(driver, "INBOX_FOLDER_ID", "MyTaskList");
                    mobileHomePage.WaitUntilSpinnerGone();
                    mobileHomePage.TopBar.ClickOnFolderDec();
                    FrameworkUnitTestAssertion.Assert(mobileHomePage.LeftPanel.WorkflowCatalog.IsDisplayed(), "Fail: Workflow catalog section is not displayed on left panel.");
                    FrameworkUnitTestAssertion.Assert(mobileHomePage.LeftPanel.WorkflowCatalog.HasCatalogFolder("Unit Test"), "Fail: 'Unit Test' catalog folder is not displayed under workflow catalog tree.");

                    // "Unit Test" specific catalog items
                    mobileHomePage.LeftPanel.WorkflowCatalog.ClickOnCatalogFolder("Unit Test");
                    // HasCatalogFolder is also used to look up item entries inside an opened
                    // folder. Here it must not find the item while ShowOnMobile is false.
                    FrameworkUnitTestAssertion.Assert(!mobileHomePage.LeftPanel.WorkflowCatalog.HasCatalogFolder(item.EntityName), "Fail: 'NewlyAddedFlow' catalog item is displayed under workflow catalog tree, after passing value as false to its 'Show On Mobile' property.");
                    // The flag is turned on and saved, then the panel is closed and the page
                    // reloaded, because the open tree still shows the old item list.
                    item.ShowOnMobile = true;
                    ORM.Store(item);
                    mobileHomePage.LeftPanel.CloseLeftPanel();
                    mobileHomePage.RefreshBrowser();
                    
                    mobileHomePage = new MobileHomePage(driver);
                    mobileHomePage.WaitUntilSpinnerGone();
                    mobileHomePage.TopBar.ClickOnFolderDec();
                    FrameworkUnitTestAssertion.Assert(mobileHomePage.LeftPanel.WorkflowCatalog.IsDisplayed(), "Fail: Workflow catalog section is not displayed on left panel.");
                    FrameworkUnitTestAssertion.Assert(mobileHomePage.LeftPanel.WorkflowCatalog.HasCatalogFolder("Unit Test"), "Fail: 'Unit Test' catalog folder is not displayed under workflow catalog tree.");

                    // "Unit Test" specific catalog items
                    mobileHomePage.LeftPanel.WorkflowCatalog.ClickOnCatalogFolder("Unit Test");
                    FrameworkUnitTestAssertion.Assert(mobileHomePage.LeftPanel.WorkflowCatalog.HasCatalogFolder(item.EntityName), "Fail: 'NewlyAddedFlow' catalog item is not displayed under workflow catalog tree, after passing value as true to its 'Show On Mobile' property.");
                    // Clicking the now-visible item runs its flow. A button with a known component
                    // ID on the resulting mobile form shows that the right flow opened.
                    mobileHomePage.LeftPanel.WorkflowCatalog.ClickOnCatalogFolder(item.EntityName);
                    mobileHomePage.WaitUntilSpinnerGone();
                    MobileRunFlowPage mobileRunFlowPage = new MobileRunFlowPage(driver);
                    SilverButton button = mobileRunFlowPage.GetComponentByID<SilverButton>("8b523d11-9ac7-40ef-97f2-e371f652083a");
                    FrameworkUnitTestAssertion.Assert(button.IsLoaded, "Fail: Button control is not loaded on the mobile form.");                    
                }
                finally
                {
                    // Cleanup searches the folder by entity name instead of using the local item.
                    // If nothing matches, toDelete is null and the null-conditional passes a null
                    // ID to Delete.
                    ServiceCatalogItem[] items = ServiceCatalogService.Instance.GetServiceCatalogItemsByFolderId(UserContextHolder.GetCurrent(), "d32a1e52-e770-11e5-9d3a-902b34b80ee3");
                    ServiceCatalogItem toDelete = items.FirstOrDefault(s => s.EntityName == "NewlyAddedFlow");
                    ServiceCatalogService.Instance.Delete(UserContextHolder.GetCurrent(), toDelete?.ServiceCatalogId);
                }
            });
        }

        [Test]
        public void OpenURLTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                // ClickOnCatalogItem leaves the page just after the item was clicked and the
                // spinner cleared, so the new window should already exist.
                MobileHomePage mobileHomePage = ClickOnCatalogItem(driver, "Open Url");
                NewWindowPage newWindow = mobileHomePage.SwitchToNextWindow();
                // Contains is used rather than equality, so redirects or a trailing path on the
                // opened address still pass.
                FrameworkUnitTestAssertion.Assert(newWindow.GetCurrentURL().Contains("https://www.google.com"), $"Fail: After clicking on 'Open Url' catalog item, given URL is not opened in a new window, expected URL as 'https://www.google.com' but getting as '{newWindow.GetCurrentURL()}'");
            });
        }
        
        [Test]
        public void ReportTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                MobileHomePage mobileHomePage = ClickOnCatalogItem(driver, "RunReport");                
                MobileRunReportPage runReport = new MobileRunReportPage(mobileHomePage);
                // Text view is selected before the check, because the assertion below inspects
                // TextView.
                runReport.ReportViewer.ReportViewMode = MobileReportViewMode.Text;
                FrameworkUnitTestAssertion.Assert(runReport.ReportViewer.TextView.IsLoaded(), $"Fail: After clicking on 'RunReport' catalog item, report with text view is not loaded.");
                // MatchTitle does the comparison, and Title is read only to show the actual value
                // in the failure message.
                FrameworkUnitTestAssertion.Assert(runReport.MatchTitle("Account Report For View Integration Web Test"), $"Fail: After clicking on 'RunReport' catalog item correct report is not loaded, expected header title as 'Account Report For View Integration Web Test' but getting '{runReport.Title}'.");
            });
        }

        [Test]
        public void OpenPageTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                MobileHomePage mobileHomePage = ClickOnCatalogItem(driver, "Open Page");
                mobileHomePage.TopBar.AssertHeaderTitle("RVSP Testing", "Fail: After clicking on 'Open Page' catalog item, expected page is not displayed.");
                // The opened page hosts a report viewer part found by its component ID. It is also
                // switched to text view before the data check.
                MobileReportViewerPart runReport = mobileHomePage.GetComponentByID<MobileReportViewerPart>("1176ab93-9ad1-4345-bbae-a6eb9aa9d3c2");
                runReport.ReportViewer.ReportViewMode = MobileReportViewMode.Text;                
                FrameworkUnitTestAssertion.Assert(runReport.ReportViewer.IsDataLoaded(), "Fail: Data is not loaded on report viewer");
            });
        }

        [Test]
        public void RunFlowTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                MobileHomePage mobileHomePage = ClickOnCatalogItem(driver, "RunFlowUsingMobileForm");                
                // The run-flow page model is built on the same driver after the helper returns,
                // because the flow's form replaces the home page content.
                MobileRunFlowPage runFlow = new MobileRunFlowPage(driver);
                SilverTextBox textbox = runFlow.GetComponentByID<SilverTextBox>("2aa81ca3-be7f-4062-a2f4-467d732089af");
                FrameworkUnitTestAssertion.Assert(textbox.IsLoaded, "Fail: Textbox control is not loaded on the mobile form.");                
            });
        }
        
        [Test]
        public void FlowCatalogWithInputTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                MobileHomePage mobileHomePage = ClickOnCatalogItem(driver, "FlowWithInputUsingMobileForm");
                MobileInputDataDialog dialog = new MobileInputDataDialog(mobileHomePage);
                // The input dialog shows a property grid. The "Name" editor is found by its data
                // label and filled in, then Run starts the flow with that value.
                StringEditor editor = dialog.PropertyGrid.GetEditorByDataLabel<StringEditor>("Name");
                editor.Text = "Decisions";
                dialog.Run();
                mobileHomePage.WaitUntilSpinnerGone();
                MobileRunFlowPage runFlow = new MobileRunFlowPage(driver);
                SilverTextBox textbox = runFlow.GetComponentByID<SilverTextBox>("f8e46383-54d1-43fc-89bf-867cb6ca9f03");
                // AssertUntilTextMatch checks the text box until it holds "Decisions". This shows
                // the dialog input reached the flow's mobile form.
                textbox.AssertUntilTextMatch("Decisions", "Fail: Not getting expected value under the textbox.");
            });
        }

        /// <summary>
        /// Shared path to a catalog item. It opens the home page on the inbox task list, opens the
        /// left panel and checks that the catalog and its "Unit Test" folder are present. It then
        /// expands that folder, checks for the named item, clicks it and waits for the spinner to
        /// clear. The same page object is returned, and callers build the page model for whatever
        /// the item opened.
        /// </summary>
        private static MobileHomePage ClickOnCatalogItem(RemoteWebDriver driver, string CatalogItem)
        {
            MobileHomePage mobileHomePage = new MobileHomePage(driver, "INBOX_FOLDER_ID", "MyTaskList");
            mobileHomePage.WaitUntilSpinnerGone();
            mobileHomePage.TopBar.ClickOnFolderDec();
            FrameworkUnitTestAssertion.Assert(mobileHomePage.LeftPanel.WorkflowCatalog.IsDisplayed(), "Fail: Workflow catalog section is not displayed on left panel.");
            FrameworkUnitTestAssertion.Assert(mobileHomePage.LeftPanel.WorkflowCatalog.HasCatalogFolder("Unit Test"), "Fail: 'Unit Test' catalog folder is not displayed under workflow catalog tree.");

            // "Unit Test" specific catalog items
            mobileHomePage.LeftPanel.WorkflowCatalog.ClickOnCatalogFolder("Unit Test");
            // Items inside the folder are checked and clicked with the same folder methods, so an
            // item name is passed where a folder name would go.
            FrameworkUnitTestAssertion.Assert(mobileHomePage.LeftPanel.WorkflowCatalog.HasCatalogFolder(CatalogItem), $"Fail: After clicking on 'Unit Tests' workflow catalog folder, '{CatalogItem}' catalog is not present under workflow catalog tree.");
            mobileHomePage.LeftPanel.WorkflowCatalog.ClickOnCatalogFolder(CatalogItem);
            mobileHomePage.WaitUntilSpinnerGone();
            return mobileHomePage;
        }
    }
}
