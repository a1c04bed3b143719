/*
 * Browser tests for three portal settings, plus a helper for browser alerts. Each of the three
 * tests runs inside WebTestRunner with a RemoteWebDriver. Each test reads the current server-side
 * setting and changes it, either through ModuleSettingsAccessor or through the Edit Portal
 * Settings dialog. It then drives page models such as HomePage, the designer pages and
 * ReportViewerPart to check what the portal shows. Server-side state the tests change, including
 * module settings, a created root folder, group default folders and a new account, is put back in
 * finally blocks. Steps within each test must run in order, because later checks depend on the
 * setting changed earlier and on the page being loaded again after that change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;
using JaltaTec.UnitTests.Web.PageModels;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;
using JaltaTec.UnitTests.Web.PageModels.Designer;
using JaltaTec.UnitTests.Web.PageModels.Report;
using JaltaTec.UnitTests.Tests.Utilities;
using JaltaTec.UnitTests.Web.Designers.Flow;
using JaltaTec.UnitTests.Web.Designers.Rule;
using TorveNor.Data.ORMapper;
using TorveNor.Design;
using TorveNor.Design.Flow;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.Groups;
using TorveNor.ServiceLayer.Services.Portal;
using TorveNor.ServiceLayer.Services.Support;
using TorveNor.ServiceLayer.Utilities;

namespace JaltaTec.UnitTests.Web.PageModels.Portal
{
    [TestFixture]
    public partial class PortalSettingTest : BaseUnitTest
    {
        /// <summary>
        /// Checks the Help Center support chat icon in the portal left panel and in the form, flow,
        /// page, report and rule designers. The first round runs with DisableSupportChat as it is
        /// at the start, and the second runs after setting it to true. The first round asserts the
        /// icon is present, so the test expects the stored value to be false when it starts; the
        /// captured value is used only to restore it afterwards.
        /// </summary>
        [Test]
        public void DisableSupportChat()
        {
            // The settings object is read once and reused. The same instance is set to true before
            // the second round and set back to the captured value in the finally block, and each
            // change is followed by SaveSettings.
            SupportChatSettings supportSetting = ModuleSettingsAccessor<SupportChatSettings>.GetSettings();

            // Getting the current value of the Portal Setting Disable Support Chat
            bool disable = supportSetting.DisableSupportChat;

            // The whole browser session runs inside this lambda. The setting value is captured
            // before it so that the finally block inside the lambda can restore it.
            WebTestRunner.RunTest((RemoteWebDriver driver) =>
            {
                // The try covers both rounds, so a failed assertion in either still reaches the
                // finally block that stores the original value again. Without it, a failure would
                // leave support chat disabled for later tests.
                try
                {
                    // Go to Home page
                    HomePage homePage = new HomePage(driver, "MY__DESIGNS__FOLDER__ID", "List");
                    // Waiting for the portal spinner lets the left panel finish rendering before
                    // the Help Center is inspected.
                    homePage.WaitForPortalSpinner();

                    // By default this is false so supoort chat icon will be displayed
                    FrameworkUnitTestAssertion.Assert(homePage.LeftPanel.HelpCenter.IsHelpCenterDisplayed(), "Fail: Help center is not displayed on portal left panel.");
                    FrameworkUnitTestAssertion.Assert(homePage.LeftPanel.HelpCenter.HasSupportChatIcon, "Fail: Support Chart is not displayed on Help center of portal left panel when 'Disable Support Chat' setting has default value(i.e. false).");

                    // Form designer
                    FormDesigner formDesigner = new FormDesigner(driver, "cc56be08-c2b3-11ea-ac3a-0c9d9266b5e4", "6834adb0-9c30-11ea-aba3-0c9d9266b5e4", "formId");
                    // Each designer is opened by constructing its page model with the IDs of an
                    // existing item. The spinner wait comes before the header is read, so the name
                    // check runs after loading finishes.
                    formDesigner.WaitUntilSpinnerGone();

                    // Verified that form designer has been loaded
                    FrameworkUnitTestAssertion.Assert(formDesigner.Header.DesignerEntityName == "LoginUserForm", "Fail: Correct form name is not displayed on designer header, expected 'LoginUserForm' but getting '" + formDesigner.Header.DesignerEntityName + "'");

                    // Both checks are needed here: the Help Center must be shown for the icon
                    // check to mean anything, and the icon must be inside it while the setting is
                    // still false.
                    FrameworkUnitTestAssertion.Assert(formDesigner.HelpCenter.IsHelpCenterDisplayed(), "Fail: Help center is not displayed on form designer.");
                    FrameworkUnitTestAssertion.Assert(formDesigner.HelpCenter.HasSupportChatIcon, "Fail: Support Chart is not displayed on Help center of form designer when 'Disable Support Chat' setting has default value(i.e. false).");

                    // Flow designer
                    FlowDesignerPage flowDesigner = new FlowDesignerPage(driver, "cc56be08-c2b3-11ea-ac3a-0c9d9266b5e4", "1d6ee0fc-9c30-11ea-aba3-0c9d9266b5e4");
                    flowDesigner.WaitUntilSpinnerGone();

                    // Verified that flow designer has been loaded
                    FrameworkUnitTestAssertion.Assert(flowDesigner.Header.DesignerEntityName == "LoginUserFlowWithForm", "Fail: Correct flow name is not displayed on designer header, expected 'LoginUserFlowWithForm' but getting '" + flowDesigner.Header.DesignerEntityName + "'");

                    FrameworkUnitTestAssertion.Assert(flowDesigner.HelpCenter.IsHelpCenterDisplayed(), "Fail: Help center is not displayed on flow designer.");
                    FrameworkUnitTestAssertion.Assert(flowDesigner.HelpCenter.HasSupportChatIcon, "Fail: Support Chart is not displayed on Help center of flow designer when 'Disable Support Chat' setting has default value(i.e. false).");

                    // Page designer
                    PageDesigner pageDesigner = new PageDesigner(driver, "cc56be08-c2b3-11ea-ac3a-0c9d9266b5e4", "6ffb8467-c74f-11ea-ac4e-0c9d9266b5e4");
                    pageDesigner.WaitUntilSpinnerGone();

                    // Verified that page designer has been loaded
                    FrameworkUnitTestAssertion.Assert(pageDesigner.Header.DesignerEntityName == "PagePartSettingsTest", "Fail: Correct page name is not displayed on designer header, expected 'PagePartSettingsTest' but getting '" + pageDesigner.Header.DesignerEntityName + "'");

                    FrameworkUnitTestAssertion.Assert(pageDesigner.HelpCenter.IsHelpCenterDisplayed(), "Fail: Help center is not displayed on page designer.");
                    FrameworkUnitTestAssertion.Assert(pageDesigner.HelpCenter.HasSupportChatIcon, "Fail: Support Chart is not displayed on Help center of page designer when 'Disable Support Chat' setting has default value(i.e. false).");

                    // Report designer
                    ReportDesigner reportDesigner = new ReportDesigner(driver, "cc56be08-c2b3-11ea-ac3a-0c9d9266b5e4", "ab2f5505-d006-11ea-ac6c-0c9d9266b5e4");
                    reportDesigner.WaitUntilSpinnerGone();

                    // Verified that report designer has been loaded
                    FrameworkUnitTestAssertion.Assert(reportDesigner.Header.DesignerEntityName == "ReportWithPaginationAsFalse", "Fail: Correct report name is not displayed on designer header, expected 'ReportWithPaginationAsFalse' but getting '" + reportDesigner.Header.DesignerEntityName + "'");

                    FrameworkUnitTestAssertion.Assert(reportDesigner.HelpCenter.IsHelpCenterDisplayed(), "Fail: Help center is not displayed on page designer.");
                    FrameworkUnitTestAssertion.Assert(reportDesigner.HelpCenter.HasSupportChatIcon, "Fail: Support Chart is not displayed on Help center of report designer when 'Disable Support Chat' setting has default value(i.e. false).");

                    // Rule designer
                    RuleDesignerPage ruleDesigner = new RuleDesignerPage(driver, "03b475bb-caab-4cea-946c-24ffb3647b4e", "SimpleTextboxRule");
                    ruleDesigner.WaitUntilSpinnerGone();

                    // The rule designer page model is built from an ID and the rule name, and the
                    // header check compares against that same name.
                    FrameworkUnitTestAssertion.Assert(ruleDesigner.Header.DesignerEntityName == "SimpleTextboxRule", "Fail: Correct rule name is not displayed on designer header, expected 'SimpleTextboxRule' but getting '" + ruleDesigner.Header.DesignerEntityName + "'");

                    FrameworkUnitTestAssertion.Assert(ruleDesigner.HelpCenter.IsHelpCenterDisplayed(), "Fail: Help center is not displayed on page designer.");
                    FrameworkUnitTestAssertion.Assert(ruleDesigner.HelpCenter.HasSupportChatIcon, "Fail: Support Chart is not displayed on Help center of rule designer when 'Disable Support Chat' setting has default value(i.e. false).");

                    // Set Disable Support Chat as true
                    supportSetting.DisableSupportChat = true;
                    // SaveSettings stores the changed instance, and pages opened after this point
                    // are expected to hide the icon. That is why every view is loaded again with a
                    // new page model rather than reusing the ones already open.
                    ModuleSettingsAccessor<SupportChatSettings>.SaveSettings();

                    // The rule designer is still open from the first round. It is closed, and its
                    // closing awaited, before navigating home, so the next page model is built
                    // against the home page and not the designer.
                    ruleDesigner.ClickClose();
                    ruleDesigner.WaitUntilDesignerClosed();

                    // Go to Home page
                    homePage = new HomePage(driver, "MY__DESIGNS__FOLDER__ID", "List");
                    homePage.WaitForPortalSpinner();

                    // This is true so supoort chat icon will not be displayed
                    FrameworkUnitTestAssertion.Assert(!homePage.LeftPanel.HelpCenter.HasSupportChatIcon, "Fail: Support Chart is displayed on Help center of portal left panel when 'Disable Support Chat' setting has values as true.");

                    // Form designer
                    formDesigner = new FormDesigner(driver, "cc56be08-c2b3-11ea-ac3a-0c9d9266b5e4", "6834adb0-9c30-11ea-aba3-0c9d9266b5e4", "formId");
                    formDesigner.WaitUntilSpinnerGone();

                    // Verified that form designer has been loaded
                    FrameworkUnitTestAssertion.Assert(formDesigner.Header.DesignerEntityName == "LoginUserForm", "Fail: Correct form name is not displayed on designer header, expected 'LoginUserForm' but getting '" + formDesigner.Header.DesignerEntityName + "'");

                    // In the second round only the icon's absence is asserted, and the Help Center
                    // display check is not repeated. The header name check still confirms that the
                    // right designer loaded, so a missing icon is not confused with a page that
                    // failed to open.
                    FrameworkUnitTestAssertion.Assert(!formDesigner.HelpCenter.HasSupportChatIcon, "Fail: Support Chart is displayed on Help center of form designer when 'Disable Support Chat' setting has values as true.");

                    // Flow designer
                    flowDesigner = new FlowDesignerPage(driver, "cc56be08-c2b3-11ea-ac3a-0c9d9266b5e4", "1d6ee0fc-9c30-11ea-aba3-0c9d9266b5e4");
                    flowDesigner.WaitUntilSpinnerGone();

                    // Verified that flow designer has been loaded
                    FrameworkUnitTestAssertion.Assert(flowDesigner.Header.DesignerEntityName == "LoginUserFlowWithForm", "Fail: Correct flow name is not displayed on designer header, expected 'LoginUserFlowWithForm' but getting '" + flowDesigner.Header.DesignerEntityName + "'");

                    FrameworkUnitTestAssertion.Assert(!flowDesigner.HelpCenter.HasSupportChatIcon, "Fail: Support Chart is displayed on Help center of flow designer when 'Disable Support Chat' setting has values as true.");

                    // Page designer
                    pageDesigner = new PageDesigner(driver, "cc56be08-c2b3-11ea-ac3a-0c9d9266b5e4", "6ffb8467-c74f-11ea-ac4e-0c9d9266b5e4");
                    pageDesigner.WaitUntilSpinnerGone();

                    // Verified that page designer has been loaded
                    FrameworkUnitTestAssertion.Assert(pageDesigner.Header.DesignerEntityName == "PagePartSettingsTest", "Fail: Correct page name is not displayed on designer header, expected 'PagePartSettingsTest' but getting '" + pageDesigner.Header.DesignerEntityName + "'");

                    FrameworkUnitTestAssertion.Assert(!pageDesigner.HelpCenter.HasSupportChatIcon, "Fail: Support Chart is displayed on Help center of page designer when 'Disable Support Chat' setting has values as true.");

                    // Report designer
                    reportDesigner = new ReportDesigner(driver, "cc56be08-c2b3-11ea-ac3a-0c9d9266b5e4", "ab2f5505-d006-11ea-ac6c-0c9d9266b5e4");
                    reportDesigner.WaitUntilSpinnerGone();

                    // Verified that report designer has been loaded
                    FrameworkUnitTestAssertion.Assert(reportDesigner.Header.DesignerEntityName == "ReportWithPaginationAsFalse", "Fail: Correct report name is not displayed on designer header, expected 'ReportWithPaginationAsFalse' but getting '" + reportDesigner.Header.DesignerEntityName + "'");

                    FrameworkUnitTestAssertion.Assert(!reportDesigner.HelpCenter.HasSupportChatIcon, "Fail: Support Chart is displayed on Help center of report designer when 'Disable Support Chat' setting has values as true.");

                    // Rule designer
                    ruleDesigner = new RuleDesignerPage(driver, "03b475bb-caab-4cea-946c-24ffb3647b4e", "SimpleTextboxRule");
                    ruleDesigner.WaitUntilSpinnerGone();

                    FrameworkUnitTestAssertion.Assert(ruleDesigner.Header.DesignerEntityName == "SimpleTextboxRule", "Fail: Correct rule name is not displayed on designer header, expected 'SimpleTextboxRule' but getting '" + ruleDesigner.Header.DesignerEntityName + "'");

                    FrameworkUnitTestAssertion.Assert(!ruleDesigner.HelpCenter.HasSupportChatIcon, "Fail: Support Chart is displayed on Help center of rule designer when 'Disable Support Chat' setting has values as true.");
                }
                finally
                {
                    // Restores the value read before the browser session, whether it was false or
                    // true, and stores it. This keeps the change made before the second round from
                    // outliving this test.
                    supportSetting.DisableSupportChat = disable;
                    ModuleSettingsAccessor<SupportChatSettings>.SaveSettings();
                }

            });
        }

        /// <summary>
        /// Checks how the folder tree handles a root folder with 12 subfolders as Search Subfolders
        /// Threshold changes: to 9 through the settings dialog, then to 12 and 11 through
        /// ModuleSettingsAccessor. With 12 &gt; 9, only a [Search Folders] node shows. With 12 not
        /// greater than 12, all subfolders are listed. With 12 &gt; 11, the node replaces them
        /// again, which pins the boundary at a subfolder count greater than the threshold.
        /// </summary>
        [Test]
        public void SearchSubfoldersThresholdTest()
        {
            WebTestRunner.RunTest((RemoteWebDriver driver) =>
            {
                // Retrieving the current value of 'Search Subfolders Threshold' setting
                PortalSettings settings = ModuleSettingsAccessor<PortalSettings>.GetSettings();
                // Kept so the finally block can put the threshold back. The same settings object
                // is later changed directly to 12 and then 11.
                int currentSubfoldersThresholdValue = settings.SearchFolderThreshold;

                // Creating a root designer project folder
                string folderId = WebTestsHelper.GetUniqueText("FolderID");
                string folderName = "TestDesignerFolder";
                // The root folder is created with the DesignerProjectFolder type name, outside the
                // try. The finally block that deletes it therefore runs only after creation has
                // succeeded.
                FolderService.Instance.CreateRootFolder(UserContextHolder.GetCurrent(), folderId, folderName, typeof(DesignerProjectFolder).FullName);
                try
                {
                    // Starting the flow to create subfolders
                    DataPair[] pairs = new DataPair[2];
                    // The flow receives these two inputs. NumberOfFolders is 12, the count that
                    // the threshold values below are compared with.
                    pairs[0] = new DataPair("ParentFolderID", folderId);
                    pairs[1] = new DataPair("NumberOfFolders", 12);
                    // The subfolders are created by this flow before any page is opened, so the
                    // first tree load already includes them.
                    FlowEngine.StartSyncFlow("ebf5e7c5-c11c-11ea-ac33-0c9d9266b5e4", pairs);

                    // Navigating to home page
                    HomePage homePage = new HomePage(driver, "MY__DESIGNS__FOLDER__ID", "List");
                    homePage.WaitForPortalSpinner();

                    // Before any threshold change, the root is found by name and, once expanded,
                    // lists all 12 subfolders. This is the baseline that the later checks are
                    // compared against.
                    FrameworkUnitTestAssertion.Assert(homePage.LeftPanel.FolderTree.HasRootNode(folderName), "Fail: Created root " + "Designer Project".ToLower() + " '" + folderName + "' is not displayed under folder tree.");

                    // Expanding the tree node of created root folder
                    homePage.LeftPanel.FolderTree.Expand(folderName);
                    FrameworkUnitTestAssertion.Assert(homePage.LeftPanel.FolderTree.IsExpanded(folderName), "Fail: Created root " + "Designer Project".ToLower() + " does not get expanded after expanding it.");

                    // Names of the subfolders created by the flow
                    string[] expectedSubFolderNames = new string[] { "Folder 0", "Folder 1", "Folder 10", "Folder 11", "Folder 2", "Folder 3", "Folder 4", "Folder 5", "Folder 6", "Folder 7", "Folder 8", "Folder 9" };

                    // Checking created subfolders are listed under the created root folder
                    homePage.LeftPanel.FolderTree.AssertChildNodes(folderName, expectedSubFolderNames, "Fail: Not getting sub folders under the created root " + "Designer Project".ToLower() + ".");

                    // Opening FolderPage and setting report view mode as grid view
                    homePage = new HomePage(driver, new HomePageOptions { FolderId = "SETTINGS_SYSTEM_FOLDER", PageName = "Settings Page" });
                    // The report viewer part is looked up by its component ID on the settings page
                    // and switched to grid view, so the Portal Settings row can be targeted by
                    // name with ExecuteActionForRow.
                    var portalSettingReportViewerPart = homePage.GetComponentByID<ReportViewerPart>("11a0bcc1-8573-4f67-a8cc-d2307152bb6a");
                    portalSettingReportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    FrameworkUnitTestAssertion.Assert(portalSettingReportViewerPart.ReportViewer.GridView.IsViewLoaded(), "Fail: Grid view is not loaded on the 'SETTINGS_SYSTEM_FOLDER'.");

                    // Editing portal Setting
                    portalSettingReportViewerPart.ReportViewer.GridView.ExecuteActionForRow("Portal Settings", "Edit");
                    // Waiting for the spinner lets the edit dialog open before the
                    // PropertyGridDialog is bound to it by its title.
                    portalSettingReportViewerPart.WaitUntilSpinnerGone();
                    PropertyGridDialog portalSettingPropertyGrid = new PropertyGridDialog(homePage, "Edit Portal Settings");

                    // Updating 'Search Subfolders Threshold' with new value '9'
                    portalSettingPropertyGrid.PropertyGrid.Search.Text = "Search Subfolders Threshold";
                    // Typing into the property grid's search box narrows it to the threshold
                    // property, after which its editor is found by data label. The numeric setting
                    // is edited as text through a StringEditor.
                    var thresholdTextBox = portalSettingPropertyGrid.PropertyGrid.GetEditorByDataLabel<StringEditor>("Search Subfolders Threshold");
                    thresholdTextBox.Clear();
                    thresholdTextBox.Text = "9";
                    // MatchTextWithWait waits for the editor to show 9 before the dialog is
                    // submitted, so the save uses the entered value.
                    FrameworkUnitTestAssertion.Assert(thresholdTextBox.MatchTextWithWait("9"), "Fail:  'Search Subfolders Threshold' setting does not has entered value, expected '9' but getting '" + thresholdTextBox.Text + "'");
                    // Submitting saves the dialog. The next two asserts confirm that it closed and
                    // that the grid loaded again before the dialog is reopened.
                    portalSettingPropertyGrid.SubmitValueOnPropertyGrid();

                    FrameworkUnitTestAssertion.Assert(portalSettingPropertyGrid.PropertyGrid.IsPropertyGridClosed(), "Fail: 'Edit Portal Settings' dialog does not get closed after clicking on the save button.");

                    FrameworkUnitTestAssertion.Assert(portalSettingReportViewerPart.ReportViewer.GridView.IsViewLoaded(), "Fail: Grid view is not loaded on the 'SETTINGS_SYSTEM_FOLDER'.");

                    // Again opening portal setting
                    portalSettingReportViewerPart.ReportViewer.GridView.ExecuteActionForRow("Portal Settings", "Edit");
                    // Reopening the dialog reads the stored value back, which shows that 9 was
                    // saved and not only displayed. Submitting again then closes the dialog with
                    // the same value.
                    portalSettingPropertyGrid = new PropertyGridDialog(homePage, "Edit Portal Settings");
                    FrameworkUnitTestAssertion.Assert(portalSettingPropertyGrid.PropertyGrid.Search.IsDisplayed(), "Fail: Search box is not displayed on 'Edit Portal Settings' dialog.");

                    // Checkint that 'Search Subfolders Threshold' setting has updated value as expected
                    portalSettingPropertyGrid.PropertyGrid.Search.Text = "Search Subfolders Threshold";
                    thresholdTextBox = portalSettingPropertyGrid.PropertyGrid.GetEditorByDataLabel<StringEditor>("Search Subfolders Threshold");
                    FrameworkUnitTestAssertion.Assert(thresholdTextBox.MatchTextWithWait("9"), "Fail: 'Search Subfolders Threshold' setting does not has expected value, expected '9' but getting '" + thresholdTextBox.Text + "'");
                    portalSettingPropertyGrid.SubmitValueOnPropertyGrid();

                    FrameworkUnitTestAssertion.Assert(portalSettingPropertyGrid.PropertyGrid.IsPropertyGridClosed(), "Fail: 'Edit Portal Settings' dialog does not get closed after clicking on the save button.");

                    FrameworkUnitTestAssertion.Assert(portalSettingReportViewerPart.ReportViewer.GridView.IsViewLoaded(), "Fail: Grid view is not loaded on the 'SETTINGS_SYSTEM_FOLDER'.");

                    // Ensuring that all folders collapsed in left folder tree
                    homePage.LeftPanel.FolderTree.Collapse("System");
                    // The spinner wait lets the tree settle after collapsing, before the created
                    // folder is expanded again and its new child list is read.
                    portalSettingReportViewerPart.WaitUntilSpinnerGone();

                    // Checking the sub folder is not shown in the FolderTreeView after capping its number below Search Threshold
                    homePage.LeftPanel.FolderTree.Expand(folderName);
                    FrameworkUnitTestAssertion.Assert(homePage.LeftPanel.FolderTree.IsExpanded(folderName), "Fail: Created root " + "Designer Project".ToLower() + " does not get expanded after expanding it.");
                    // With 12 subfolders and a threshold of 9, 12 > 9, so the expanded root must
                    // show exactly one child. That child is the [Search Folders] placeholder,
                    // shown in place of the 12 folder names.
                    homePage.LeftPanel.FolderTree.AssertChildNodes(folderName, new string[] { "[Search Folders]" }, "Fail: Sub Folders are displayed even when its count is greater then the 'Search Subfolders Threshold' setting value.");

                    // Selecting Search Folders node
                    homePage.LeftPanel.FolderTree.Click("[Search Folders]");
                    portalSettingReportViewerPart.WaitUntilSpinnerGone();
                    var selectedFolderNode = homePage.LeftPanel.FolderTree.SelectedNode;
                    // Clicking the placeholder is expected to select its parent root rather than
                    // the placeholder itself, and SelectedNode is compared against that root's
                    // name.
                    FrameworkUnitTestAssertion.Assert(selectedFolderNode == folderName, "Fail: After clicking on the '[Search Folders]' node, its root folder is not get selected. Expected selected node as '" + folderName + "' but getting '" + selectedFolderNode + "'.");
                    // Navigating to the Page where loading report and setting both report view as grid
                    portalSettingReportViewerPart = homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
                    portalSettingReportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    FrameworkUnitTestAssertion.Assert(portalSettingReportViewerPart.ReportViewer.GridView.IsViewLoaded(), "Fail: Grid view is not loaded on the " + "Designer Project".ToLower() + ".");
                    // The same expectedSubFolderNames array is compared with the Name column
                    // starting at index 0. The array is in text order, where 'Folder 10' and
                    // 'Folder 11' sort before 'Folder 2', so the report must list all 12 folders
                    // even though the tree hides them.
                    portalSettingReportViewerPart.ReportViewer.GridView.AssertColumnValues("Name", 0, expectedSubFolderNames, "Fail: Sub folders are not displayed on the report viewer of root folder after clicking on the '[Search Folders]' node");

                    // Updating 'Search Subfolders Threshold' setting from 9 to 12
                    settings.SearchFolderThreshold = 12;
                    ModuleSettingsAccessor<PortalSettings>.SaveSettings();
                    homePage.RefreshBrowser();
                    homePage.WaitForPortalSpinner();
                    // A new HomePage is built on the driver after the refresh rather than reusing
                    // the previous one. The selected folder is expected to survive the refresh.
                    homePage = new HomePage(driver);
                    selectedFolderNode = homePage.LeftPanel.FolderTree.SelectedNode;
                    FrameworkUnitTestAssertion.Assert(selectedFolderNode == folderName, "Fail: Expected folder is not get selected after refreshing browser. Expected selected node as '" + folderName + "' but getting '" + selectedFolderNode + "'.");

                    // Navigating to the Page where loading report and setting both report view as grid
                    portalSettingReportViewerPart = homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
                    portalSettingReportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    FrameworkUnitTestAssertion.Assert(portalSettingReportViewerPart.ReportViewer.GridView.IsViewLoaded(), "Fail: Grid view is not loaded on the " + "Designer Project".ToLower() + ".");

                    // Checking the folder gets expanded on left tree and its sub folders are listed
                    FrameworkUnitTestAssertion.Assert(homePage.LeftPanel.FolderTree.IsExpanded(folderName), "Fail: Created root " + "Designer Project".ToLower() + " does not get expanded when its selected after browser refresh.");
                    homePage.LeftPanel.FolderTree.AssertChildNodes(folderName, expectedSubFolderNames, "Fail: Not getting sub folders under the created root " + "Designer Project".ToLower() + ".");

                    // Updating 'Search Subfolders Threshold' setting from 12 to 11
                    settings.SearchFolderThreshold = 11;
                    ModuleSettingsAccessor<PortalSettings>.SaveSettings();
                    homePage.RefreshBrowser();
                    homePage.WaitForPortalSpinner();
                    homePage = new HomePage(driver);
                    selectedFolderNode = homePage.LeftPanel.FolderTree.SelectedNode;
                    FrameworkUnitTestAssertion.Assert(selectedFolderNode == folderName, "Fail: Expected folder is not get selected after refreshing browser. Expected selected node as '" + folderName + "' but getting '" + selectedFolderNode + "'.");

                    // Navigating to the Page where loading report and setting both report view as grid
                    portalSettingReportViewerPart = homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
                    portalSettingReportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    FrameworkUnitTestAssertion.Assert(portalSettingReportViewerPart.ReportViewer.GridView.IsViewLoaded(), "Fail: Grid view is not loaded on the " + "Designer Project".ToLower() + ".");

                    // Checking the folder gets expanded on left tree and its sub folders are not listed
                    FrameworkUnitTestAssertion.Assert(homePage.LeftPanel.FolderTree.IsExpanded(folderName), "Fail: Created root " + "Designer Project".ToLower() + " does not get expanded when its selected after browser refresh.");
                    homePage.LeftPanel.FolderTree.AssertChildNodes(folderName, new string[] { "[Search Folders]" }, "Fail: Sub Folders are displayed even when its count is greater then the 'Search Subfolders Threshold' setting value.");
                }
                finally
                {
                    // Deleting  created root folder
                    FolderService.Instance.DeleteFolder(UserContextHolder.GetCurrent(), folderId, false);
                    // Reverting back 'Search Subfolders Threshold' setting value
                    settings.SearchFolderThreshold = currentSubfoldersThresholdValue;
                    // The folder deletion and the threshold restore both sit in finally, so they
                    // run even when an assertion above fails. The value restored is the one read
                    // at the start, not 9, 12 or 11.
                    ModuleSettingsAccessor<PortalSettings>.SaveSettings();
                }
            });
        }

        /// <summary>
        /// Checks that a user lands on the portal-wide default folder when the URL names an invalid
        /// folder ID. Setup clears the default folder of the administrators group and the all users
        /// group and points the portal setting at a fixed folder ID, so the portal setting is the
        /// only default left among them. The landing page is recognised by a row named "Jasmine
        /// Testing" in its report grid.
        /// </summary>
        [Test]
        public void DefaultFolderTest()
        {
            // Creating an account, with joining administrators group
            Account newAccount = Helpers.GetNewAccount();
            Group group1 = GroupService.Instance.GetByID(UserContextHolder.GetCurrent(), "ADMINISTRATORS GROUP");
            newAccount.SetGroups(new Group[] { group1 });
            // The account is stored with the administrators group before the groups are changed.
            // It is removed again by Delete in the finally block.
            newAccount.Store();

            // Removing the default folder of administrators group
            string adminGroupFolderId = group1.DefaultFolderId;
            group1.DefaultFolderId = null;
            group1.Store();

            // Removing the default folder of all users group
            Group group2 = GroupService.Instance.GetByID(UserContextHolder.GetCurrent(), "ALL USERS GROUP");
            // The same capture-and-clear is applied to the all users group, so neither group the
            // test touches has a default folder during the session.
            string defaultFolderOfAllUsersGroup = group2.DefaultFolderId;
            group2.DefaultFolderId = null;
            group2.Store();

            // Storing the current portal setting and updating its default folder value
            PortalSettings portalSetting = ModuleSettingsAccessor<PortalSettings>.GetSettings();
            // The previous portal default is captured first. This object is saved with Store, not
            // with ModuleSettingsAccessor.SaveSettings as in the other tests here.
            string oldDefaultFolderId = portalSetting.DefaultFolderId;
            portalSetting.DefaultFolderId = "43a5b706-3f49-11e4-bee1-902b3460db21";
            portalSetting.Store();

            // All setup above runs before this try, and only the browser session is inside it. The
            // finally block therefore runs after the session, whether the session passes or
            // throws.
            try
            {
                WebTestRunner.RunTest((RemoteWebDriver driver) =>
                {
                    // Login with the created user
                    HomePage homePage = new HomePage(driver, "ab87b38e-96c6-11e6-9bd2-902b34b80ee3", "List", newAccount.EmailAddress, newAccount.GetPassword(newAccount));
                    homePage.WaitForPortalSpinner();

                    // Checking that the user is not able to go to the forbiden folder
                    homePage.NavigateToURL(Helpers.GetBaseUrl() + "/Primary/StudioH/?FolderId=someInvalidFolder");
                    homePage.WaitForPortalSpinner();
                    homePage = new HomePage(driver);

                    // Navigating to the Page where loading report
                    ReportViewerPart reportViewerPart = homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e").SetMode(ReportViewMode.Grid);
                    reportViewerPart.WaitUntilSpinnerGone();

                    // checking that the user has landed on the default path
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsRowPresent("Jasmine Testing"), "User does not navigate on its default folder");
                });
            }
            finally
            {
                // delete the new account
                newAccount.Delete();

                // set the "all users" group its default folder back
                group2.DefaultFolderId = defaultFolderOfAllUsersGroup;
                // Each group and the portal setting get back the value captured before setup
                // changed it, which may itself be null. Each one is stored right away.
                group2.Store();

                // set the portal setting default folder back
                portalSetting.DefaultFolderId = oldDefaultFolderId;
                portalSetting.Store();

                // Reset the dafault group of administrators group
                group1.DefaultFolderId = adminGroupFolderId;
                group1.Store();
            }
        }

        /// <summary>
        /// Reads the text of the browser alert that the driver switches to, asserts it equals
        /// expectedText, accepts the alert, then calls SwitchBack on the login page model.
        /// Accepting comes before SwitchBack because an open alert blocks other WebDriver commands
        /// on the page.
        /// </summary>
        static void HandleAlertWindow(RemoteWebDriver driver, LoginPage login, string expectedText, string failMessage)
        {
            // SwitchTo().Alert() throws NoAlertPresentException when no alert is open. Callers
            // must therefore invoke this method only after the action that raises the alert.
            var alert = driver.SwitchTo().Alert();

            // The text is compared exactly with ==, so any difference in wording or whitespace
            // fails with failMessage.
            FrameworkUnitTestAssertion.Assert(alert.Text == expectedText, failMessage);
            alert.Accept();
            login.SwitchBack();
        }
    }
}
