/*
 * Runs two browser-driven tests of portal settings. Each test reads the current PortalSettings
 * values before the browser starts, changes the settings, checks that the pages show the change,
 * and writes the captured values back in a finally block so later tests start from the same
 * configuration. The first test edits the workflow catalog settings through the Edit Portal
 * Settings dialog and checks both the Studio and User portals. The second test sets the Help and
 * Contact Us URLs through the settings object and checks the login page links with default, new
 * and empty values.
 */
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;
using JaltaTec.UnitTests.Web.PageModels.Report;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Portal;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;

namespace JaltaTec.UnitTests.Web.PageModels.Portal
{
    public partial class PortalSettingTest : BaseUnitTest
    {
        /// <summary>
        /// Checks the workflow catalog title and root nodes with default settings, then edits both
        /// settings in the UI and checks the catalog again on both portals.
        /// </summary>
        [Test]
        public void RootWorkflowCatalogItemsAndWorkflowTitle()
        {
            // The settings are fetched and their values copied into locals before any edit, so the
            // finally block can write the starting values back whatever the UI saved.
            PortalSettings portal = ModuleSettingsAccessor<PortalSettings>.GetSettings();
            string rootCatalog = portal.RootWorkflowCatalogItems;
            string workflowTitle = portal.StartWorkflowTitle;
            WebTestRunner.RunTest((driver) =>
            {
                try
                {
                    HomePage homePage = new HomePage(driver, "MY__DESIGNS__FOLDER__ID", "List");
                    homePage.WaitForPortalSpinner();
                    // With default settings the panel title is expected to read START WORKFLOW.
                    homePage.LeftPanel.WorkflowCatalog.AssertTitle("START WORKFLOW", "When 'Start Workflow Title' setting is set to default value on Studio Portal");
                    // The catalog is clicked open before its tree is queried, because the root
                    // node checks read the expanded tree.
                    homePage.LeftPanel.WorkflowCatalog.Click();
                    // With the default root setting the catalog shows exactly one root node, and
                    // the next assertion requires it to be the 'Unit Test' folder.
                    homePage.LeftPanel.WorkflowCatalog.Tree.AssertRootNodesCount(1, "Fail: Not getting correct number of root node under workflow catalog on Studio Portal when 'Root Workflow Catalog Items' is set to default,");
                    FrameworkUnitTestAssertion.Assert(homePage.LeftPanel.WorkflowCatalog.Tree.HasRootNode("Unit Test"), "Fail: 'Unit Test' root node is not present under workflow catalog on Studio Portal when 'Root Workflow Catalog Items' is set to default.");

                    // SwitchToUserPortal returns a new page object, and it is reassigned because
                    // the later calls must act on the User Portal page.
                    homePage = WebTestsHelper.SwitchToUserPortal(homePage, driver);
                    homePage.LeftPanel.WorkflowCatalog.AssertTitle("START WORKFLOW", "When 'Start Workflow Title' setting is set to default value on User Portal");
                    homePage.LeftPanel.WorkflowCatalog.Click();
                    homePage.LeftPanel.WorkflowCatalog.Tree.AssertRootNodesCount(1, "Fail: Not getting correct number of root node under workflow catalog on User Portal when 'Root Workflow Catalog Items' is set to default,");
                    FrameworkUnitTestAssertion.Assert(homePage.LeftPanel.WorkflowCatalog.Tree.HasRootNode("Unit Test"), "Fail: 'Unit Test' root node is not present under workflow catalog on User Portal when 'Root Workflow Catalog Items' is set to default.");

                    // Opens the settings page, where the report viewer part with the given id
                    // lists the module settings.
                    homePage = new HomePage(driver, new HomePageOptions { FolderId = "SETTINGS_SYSTEM_FOLDER", PageName = "Settings Page" });
                    ReportViewerPart reportViewerPart = homePage.GetComponentByID<ReportViewerPart>("11a0bcc1-8573-4f67-a8cc-d2307152bb6a");
                    // The view is switched to Grid because the row action below is reached through
                    // GridView.
                    reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    reportViewerPart.ReportViewer.GridView.ExecuteActionForRow("Portal Settings", "Edit");
                    // Waits for the spinner so the edit dialog has loaded before
                    // PropertyGridDialog is built on it.
                    reportViewerPart.WaitUntilSpinnerGone();

                    PropertyGridDialog dialog = new PropertyGridDialog(homePage, "Edit Portal Settings");
                    StringEditor stringEditor = dialog.PropertyGrid.GetEditorByDataLabel<StringEditor>("Start Workflow Title");
                    stringEditor.Text = "Testing Title";
                    // Picking 'Unit Test' as the root folder should make the catalog list that
                    // folder's contents at root level in place of the folder itself.
                    FolderPickerEditor folderPickerEditor = dialog.PropertyGrid.GetEditorByDataLabel<FolderPickerEditor>("Root Workflow Catalog Items");
                    folderPickerEditor.ClickOnPickButton();
                    PickEntityDialog pickEntityDialog = new PickEntityDialog(homePage, "Select Folder");
                    pickEntityDialog.TreeView.Click("Unit Test");
                    pickEntityDialog.ClickOnPickButton();
                    // The pick dialog has to be closed before the property grid is submitted.
                    FrameworkUnitTestAssertion.Assert(pickEntityDialog.IsDialogClosed(), "Fail: 'Pick Entity' dialog does not get closed when clicked on its 'Pick' button.");
                    dialog.SubmitValueOnPropertyGrid();
                    FrameworkUnitTestAssertion.Assert(dialog.PropertyGrid.IsPropertyGridClosed(), "Fail: 'Edit Portal Settings' dialog does not get closed after clicking on the save button.");
                    // The browser is refreshed so the portal reloads with the saved settings.
                    homePage.RefreshBrowser();
                    homePage.WaitForPortalSpinner();

                    homePage = new HomePage(driver);
                    homePage.LeftPanel.WorkflowCatalog.AssertTitle("Testing Title", "After giving new value to 'Start Workflow Title' setting on Studio Portal");
                    homePage.LeftPanel.WorkflowCatalog.Click();
                    // The new root level is expected to hold more than eleven nodes: a count of 11
                    // fails and 12 passes.
                    int count = homePage.LeftPanel.WorkflowCatalog.Tree.GetRootNodes().Count;
                    FrameworkUnitTestAssertion.Assert(count > 11, $"Fail: Not getting correct number of root node under workflow catalog on Studio Portal when 'Root Workflow Catalog Items' is set to 'Unit Test', expected count greater then 11 but getting '{count}'.");
                    // 'Unit Test' must no longer appear as a root, while two folders below it must
                    // now appear at root level.
                    FrameworkUnitTestAssertion.Assert(!homePage.LeftPanel.WorkflowCatalog.Tree.HasRootNode("Unit Test"), "Fail: 'Unit Test' root node is still present under workflow catalog on Studio Portal when 'Root Workflow Catalog Items' is set to 'Unit Test'.");
                    FrameworkUnitTestAssertion.Assert(homePage.LeftPanel.WorkflowCatalog.Tree.HasRootNode("ReportFolderTest"), "Fail: ReportFolderTest' root node is not present under workflow catalog on Studio Portal when 'Root Workflow Catalog Items' is set to 'Unit Test'.");
                    FrameworkUnitTestAssertion.Assert(homePage.LeftPanel.WorkflowCatalog.Tree.HasRootNode("RunFlowUsingMobileForm"), "Fail: RunFlowUsingMobileForm' root node is not present under workflow catalog on Studio Portal when 'Root Workflow Catalog Items' is set to 'Unit Test'.");

                    // The same title and root node checks are repeated on the User Portal, reusing
                    // the count variable.
                    homePage = WebTestsHelper.SwitchToUserPortal(homePage, driver);
                    homePage.LeftPanel.WorkflowCatalog.AssertTitle("Testing Title", "After giving new value to 'Start Workflow Title' setting on User Portal");
                    homePage.LeftPanel.WorkflowCatalog.Click();
                    count = homePage.LeftPanel.WorkflowCatalog.Tree.GetRootNodes().Count;
                    FrameworkUnitTestAssertion.Assert(count > 11, $"Fail: Not getting correct number of root node under workflow catalog on User Portal when 'Root Workflow Catalog Items' is set to 'Unit Test', expected count greater then 11 but getting '{count}'.");
                    FrameworkUnitTestAssertion.Assert(!homePage.LeftPanel.WorkflowCatalog.Tree.HasRootNode("Unit Test"), "Fail: 'Unit Test' root node is still present under workflow catalog on User Portal when 'Root Workflow Catalog Items' is set to 'Unit Test'.");
                    FrameworkUnitTestAssertion.Assert(homePage.LeftPanel.WorkflowCatalog.Tree.HasRootNode("ReportFolderTest"), "Fail: ReportFolderTest' root node is not present under workflow catalog on User Portal when 'Root Workflow Catalog Items' is set to 'Unit Test'.");
                    FrameworkUnitTestAssertion.Assert(homePage.LeftPanel.WorkflowCatalog.Tree.HasRootNode("RunFlowUsingMobileForm"), "Fail: RunFlowUsingMobileForm' root node is not present under workflow catalog on User Portal when 'Root Workflow Catalog Items' is set to 'Unit Test'.");
                }
                finally
                {
                    // Runs even when an assertion fails. It overwrites the values saved through
                    // the UI with the captured originals and saves them.
                    portal.RootWorkflowCatalogItems = rootCatalog;
                    portal.StartWorkflowTitle = workflowTitle;
                    ModuleSettingsAccessor<PortalSettings>.SaveSettings();
                }
            });
        }

        /// <summary>
        /// Checks the Help and Contact Us links on the login page with default values, with new
        /// values, and with an empty Help value.
        /// </summary>
        [Test]
        public void ContactUsAndHelpURL()
        {
            // The original URLs are captured before the test changes them, for restoration in the
            // finally block.
            PortalSettings portal = ModuleSettingsAccessor<PortalSettings>.GetSettings();
            string helpURL = portal.HelpURL;
            string contactURL = portal.ContactUsURL;
            WebTestRunner.RunTest((driver) =>
            {
                try
                {
                    // The login page is opened directly and must be displayed before its links are
                    // used.
                    LoginPage loginPage = new LoginPage(driver);
                    FrameworkUnitTestAssertion.Assert(loginPage.IsPageDisplayed(), "Fail: Login page is not loaded.");

                    // With the default Help setting, the link is expected to lead to the
                    // documentation address given below.
                    loginPage.Help();
                    string expectedHelpUrl = "https://documentation.portal.example/docs";
                    FrameworkUnitTestAssertion.Assert(loginPage.IsURLContains(expectedHelpUrl), "Fail: After clicking on Help link on login page not navigated to expected URL when 'Get Help URL' setting has default value, expected URl as '" + expectedHelpUrl + "' but getting '" + loginPage.GetCurrentURL() + "'.");

                    // After going back, the page check is given 20 rather than the default used
                    // elsewhere.
                    loginPage.NavigateBack();
                    FrameworkUnitTestAssertion.Assert(loginPage.IsPageDisplayed(20), "Fail: Login page is not loaded after navigating back from Help link page.");

                    loginPage.ContactUs();
                    // With the default Contact Us setting no navigation is expected.
                    // HandleAlertWindow is given the expected alert text and the failure message.
                    HandleAlertWindow(driver, loginPage, "Contact Us URL is not configured", "Fail: Not getting correct text on the Alert window after clicking on contact us link when 'Contact Us URL' setting has default value.");

                    string helpURLToSet = "https://releases.portal.example/Releases/";
                    // Here the settings are changed through the settings object and saved, not
                    // through the UI.
                    portal.HelpURL = helpURLToSet;
                    string contactURLToSet = "https://portal.example/";
                    portal.ContactUsURL = contactURLToSet;
                    ModuleSettingsAccessor<PortalSettings>.SaveSettings();
                    
                    // The refresh is required because the already loaded login page does not pick
                    // up the saved values on its own.
                    loginPage.RefreshBrowser();
                    FrameworkUnitTestAssertion.Assert(loginPage.IsPageDisplayed(), "Fail: Login page is not loaded after refreshing browser tab.");

                    loginPage.Help();
                    FrameworkUnitTestAssertion.Assert(loginPage.IsURLContains(helpURLToSet), "Fail: After clicking on Help link on login page not navigated to expected URL when 'Get Help URL' setting has new value, expected URl as '" + helpURLToSet + "' but getting '" + loginPage.GetCurrentURL() + "'.");
                    loginPage.NavigateBack();
                    // Going back must return to the base URL followed by /Login?, which shows the
                    // browser left the external page.
                    FrameworkUnitTestAssertion.Assert(loginPage.IsURLContains(JaltaTec.UnitTests.Tests.Utilities.Helpers.GetBaseUrl() + "/Login?"), "Fail: After navigating back from Help link page not navigated to login page, getting URL as '" + loginPage.GetCurrentURL() + "'.");
                    FrameworkUnitTestAssertion.Assert(loginPage.IsPageDisplayed(), "Fail: Login page is not loaded after navigating back from Help link page.");

                    // The new Contact Us value should now navigate instead of raising the alert
                    // seen earlier.
                    loginPage.ContactUs();
                    FrameworkUnitTestAssertion.Assert(loginPage.IsURLContains(contactURLToSet), "Fail: After clicking on Contact Us link on login page not navigated to expected URL when 'Contact Us URL' setting has new value, expected URl as '" + contactURLToSet + "' but getting '" + loginPage.GetCurrentURL() + "'.");
                    loginPage.NavigateBack();
                    FrameworkUnitTestAssertion.Assert(loginPage.IsURLContains(JaltaTec.UnitTests.Tests.Utilities.Helpers.GetBaseUrl() + "/Login?"), "Fail: After navigating back from Contact Us link page not navigated to login page, getting URL as '" + loginPage.GetCurrentURL() + "'.");
                    FrameworkUnitTestAssertion.Assert(loginPage.IsPageDisplayed(), "Fail: Login page is not loaded after navigating back from Contact Us link page.");

                    // An empty Help URL is saved to check that the link then shows a
                    // not-configured alert instead of navigating.
                    portal.HelpURL = string.Empty;
                    ModuleSettingsAccessor<PortalSettings>.SaveSettings();
                    // The page is refreshed so the empty value is used, and Help is clicked
                    // without first checking that the page is displayed.
                    loginPage.RefreshBrowser();
                    loginPage.Help();
                    HandleAlertWindow(driver, loginPage, "Help URL is not configured", "Fail: Not getting correct text on the Alert window after clicking on help link when 'Get Help URL' setting has empty value.");
                }
                finally
                {
                    // Restores both URLs from the values captured before the run and saves them,
                    // whether the steps above passed or failed.
                    portal.HelpURL = helpURL;
                    portal.ContactUsURL = contactURL;
                    ModuleSettingsAccessor<PortalSettings>.SaveSettings();
                }
            });
        }
    }
}
