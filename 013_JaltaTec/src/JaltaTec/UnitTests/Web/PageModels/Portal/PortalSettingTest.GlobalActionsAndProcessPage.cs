/*
 * Two browser tests each change portal module settings, save them, reload the page and check that
 * the UI follows, then put back the values captured at the start inside a finally block.
 * GlobalActions switches the account-menu actions on and off and checks the menu in both the
 * Studio and User portals. DefaultProcessPageAndName first starts a flow so process data exists,
 * then opens it from a grid report, then swaps the process view page and name and checks the
 * breadcrumb and the component that loads. Each test edits the object GetSettings returned and
 * then calls SaveSettings with no argument, so the test relies on those edits being what gets
 * saved.
 */
using JaltaTec.UnitTests.Web.PageModels.Action;
using JaltaTec.UnitTests.Web.PageModels.PageControls.Data;
using JaltaTec.UnitTests.Web.PageModels.PageControls.FolderTimeLineSilverPart;
using JaltaTec.UnitTests.Web.PageModels.Portal;
using JaltaTec.UnitTests.Web.PageModels.Report;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Flow;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.Portal;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;

namespace JaltaTec.UnitTests.Web.PageModels.Portal
{
    [TestFixture]
    public partial class PortalSettingTest : BaseUnitTest
    {
        /// <summary>
        /// Runs two rounds of changes. Round one hides Account Impersonation and Submit Feedback.
        /// Round two shows Account Impersonation again and hides Lock Portal. After each round both
        /// portals are checked. The opening checks expect all three actions visible, so the test
        /// assumes the settings start at their defaults; the captured values are used only to
        /// restore them.
        /// </summary>
        [Test]
        public void GlobalActions()
        {
            // The settings are read and the three flags captured before RunTest starts, so the
            // finally block can restore them however the browser steps end.
            PortalSettings _PortalModuleSettings = ModuleSettingsAccessor<PortalSettings>.GetSettings();
            //Get showActions values before changes
            bool showImpersonation = _PortalModuleSettings.ShowAcctImpersonationAction, showLockPortal = _PortalModuleSettings.ShowLockPortalAction, showSubmitFeedback = _PortalModuleSettings.ShowSubmitFeedback;

            // The whole browser scenario sits inside try/finally, so a failed assertion still
            // reverts the settings before RunTest returns.
            WebTestRunner.RunTest((driver) =>
            {
                try
                {
                    // Only this first page object gets a folder id; later HomePage objects are
                    // built with just the driver, after navigation has already happened.
                    HomePage homePage = new HomePage(driver, "MY__DESIGNS__FOLDER__ID");

                    // Default setting verification
                    homePage.WaitForPortalSpinner();
                    homePage.TopBar.Header.ClickOnAccountIcon();
                    // A new menu object is built after each click so it looks at the menu shown
                    // now, not one from an earlier page state.
                    PortalActionsMenu actions = new PortalActionsMenu(driver);
                    // The number passed to each check is the wait given to the page object: 5 for
                    // presence checks, 2 for the later check that the menu has closed.
                    FrameworkUnitTestAssertion.Assert(actions.IsVisibleWithWait(5), "Fail: Portal action menu is not displayed after clicking on Studio Portal's account icon.");
                    FrameworkUnitTestAssertion.Assert(actions.HasActionPresent("Account Impersonation", 5), "Fail: 'Account Impersonation' action is not present on Studio Portal's account action menu when its 'Show Account Impersonation Action' setting is set to Default(i.e. true).");
                    FrameworkUnitTestAssertion.Assert(actions.HasActionPresent("Lock Portal", 5), "Fail: 'Lock Portal' action is not present on Studio Portal's account action menu when its 'Show Lock Portal Action' setting is set to Default(i.e. true).");
                    FrameworkUnitTestAssertion.Assert(actions.HasActionPresent("Submit Feedback", 5), "Fail: 'Submit Feedback' action is not present on Studio Portal's account action menu when its 'Show Submit Feedback' setting is set to Default(i.e. true).");
                    // Moves from Studio to the User portal so the default state is checked on both
                    // portals before anything changes.
                    actions.ClickOnAction("Switch to Portal");
                    homePage.WaitForPortalSpinner();

                    homePage = new HomePage(driver);
                    // The two portals are told apart by header title: "DECISIONS" for the User
                    // portal and "DECISIONS STUDIO" for Studio.
                    homePage.TopBar.Header.AssertTitle("DECISIONS", "Fail: User Portal is not active after clicking on 'Switch to Portal' action", 10);
                    homePage.TopBar.Header.ClickOnAccountIcon();
                    actions = new PortalActionsMenu(driver);
                    FrameworkUnitTestAssertion.Assert(actions.IsVisibleWithWait(5), "Fail: Portal action menu is not displayed after clicking on User Portal's account icon.");
                    FrameworkUnitTestAssertion.Assert(actions.HasActionPresent("Account Impersonation", 5), "Fail: 'Account Impersonation' action is not present on User Portal's account action menu when its 'Show Account Impersonation Action' setting is set to Default(i.e. true).");
                    FrameworkUnitTestAssertion.Assert(actions.HasActionPresent("Lock Portal", 5), "Fail: 'Lock Portal' action is not present on User Portal's account action menu when its 'Show Lock Portal Action' setting is set to Default(i.e. true).");
                    FrameworkUnitTestAssertion.Assert(actions.HasActionPresent("Submit Feedback", 5), "Fail: 'Submit Feedback' action is not present on User Portal's account action menu when its 'Show Submit Feedback' setting is set to Default(i.e. true).");

                    // Making changes
                    _PortalModuleSettings.ShowAcctImpersonationAction = false;
                    // Lock Portal is left unchanged in this round, so it acts as a control that
                    // must still appear.
                    _PortalModuleSettings.ShowSubmitFeedback = false;
                    ModuleSettingsAccessor<PortalSettings>.SaveSettings();

                    // Testing User Portal
                    // Close the action panel by clicking on user icon again
                    homePage.TopBar.Header.ClickOnAccountIcon();
                    // This reuses the menu object from before the click to confirm the second
                    // click closed the menu, before the refresh replaces the page.
                    FrameworkUnitTestAssertion.Assert(!actions.IsVisibleWithWait(2), "Fail: Portal action menu is displayed after clicking on User Portal's account icon to close it.");
                    // Let's refresh page to make sure latest setting are updated
                    homePage.RefreshBrowser();
                    homePage = new HomePage(driver);
                    homePage.WaitForPortalSpinner();
                    homePage.TopBar.Header.ClickOnAccountIcon();
                    actions = new PortalActionsMenu(driver);
                    FrameworkUnitTestAssertion.Assert(actions.IsVisibleWithWait(5), "Fail: Portal action menu is not displayed after clicking on User Portal's account icon.");
                    // Negated checks: these pass only when the hidden actions are absent within
                    // the wait.
                    FrameworkUnitTestAssertion.Assert(!actions.HasActionPresent("Account Impersonation", 5), "Fail: 'Account Impersonation' action is present on User Portal's account action menu when its 'Show Account Impersonation Action' setting has values as false.");
                    FrameworkUnitTestAssertion.Assert(actions.HasActionPresent("Lock Portal", 5), "Fail: 'Lock Portal' action is not present on User Portal's account action menu when its 'Show Lock Portal Action' setting is set to Default(i.e. true).");
                    FrameworkUnitTestAssertion.Assert(!actions.HasActionPresent("Submit Feedback", 5), "Fail: 'Submit Feedback' action is present on User Portal's account action menu when its 'Show Submit Feedback' setting has values as false.");

                    // Switching portals confirms the saved flags also apply to Studio, not only to
                    // the portal that was reloaded.
                    actions.ClickOnAction("Switch to Studio");
                    homePage.WaitForPortalSpinner();

                    // Snap another page object to verify page title
                    homePage = new HomePage(driver);
                    homePage.TopBar.Header.AssertTitle("DECISIONS STUDIO", "Fail: User is not navigated to Studio Portal after clicking on 'Switch to Studio' action", 10);
                    homePage.TopBar.Header.ClickOnAccountIcon();
                    actions = new PortalActionsMenu(driver);
                    FrameworkUnitTestAssertion.Assert(actions.IsVisibleWithWait(5), "Fail: Portal action menu is not displayed after clicking on Studio Portal's account icon.");
                    FrameworkUnitTestAssertion.Assert(!actions.HasActionPresent("Account Impersonation", 5), "Fail: 'Account Impersonation' action is present on Studio Portal's account action menu when its 'Show Account Impersonation Action' setting has values as false.");
                    FrameworkUnitTestAssertion.Assert(actions.HasActionPresent("Lock Portal", 5), "Fail: 'Lock Portal' action is not present on Studio Portal's account action menu when its 'Show Lock Portal Action' setting is set to Default(i.e. true).");
                    FrameworkUnitTestAssertion.Assert(!actions.HasActionPresent("Submit Feedback", 5), "Fail: 'Submit Feedback' action is present on Studio Portal's account action menu when its 'Show Submit Feedback' setting has values as false.");

                    // Again make changes
                    _PortalModuleSettings.ShowAcctImpersonationAction = true;
                    // Submit Feedback is not reset here, so it stays false from round one. Round
                    // two therefore expects Impersonation present, Lock Portal absent and Feedback
                    // absent.
                    _PortalModuleSettings.ShowLockPortalAction = false;
                    ModuleSettingsAccessor<PortalSettings>.SaveSettings();
                    // Close the action panel by clicking on user icon again
                    homePage.TopBar.Header.ClickOnAccountIcon();
                    // The menu is closed and the page refreshed in the same order as round one, so
                    // the new flags are picked up.
                    FrameworkUnitTestAssertion.Assert(!actions.IsVisibleWithWait(2), "Fail: Portal action menu is displayed after clicking on Studio Portal's account icon to close it.");
                    // Let's refresh page to make sure latest setting are updated
                    homePage.RefreshBrowser();
                    // Snap another page object to make sure latest setting are taken 
                    homePage = new HomePage(driver);
                    homePage.WaitForPortalSpinner();
                    homePage.TopBar.Header.ClickOnAccountIcon();
                    actions = new PortalActionsMenu(driver);
                    FrameworkUnitTestAssertion.Assert(actions.IsVisibleWithWait(5), "Fail: Portal action menu is not displayed after clicking on Studio Portal's account icon.");
                    FrameworkUnitTestAssertion.Assert(actions.HasActionPresent("Account Impersonation", 5), "Fail: 'Account Impersonation' action is not present on Studio Portal's account action menu when its 'Show Account Impersonation Action' setting has values as true.");
                    FrameworkUnitTestAssertion.Assert(!actions.HasActionPresent("Lock Portal", 5), "Fail: 'Lock Portal' action is present on Studio Portal's account action menu when its 'Show Lock Portal Action' setting has values as false.");
                    FrameworkUnitTestAssertion.Assert(!actions.HasActionPresent("Submit Feedback", 5), "Fail: 'Submit Feedback' action is present on Studio Portal's account action menu when its 'Show Submit Feedback' setting has values as false.");
                    // After the Studio checks the test returns to the User portal and checks the
                    // same three actions again.
                    actions.ClickOnAction("Switch to Portal");
                    homePage.WaitForPortalSpinner();

                    // Snap another page object to verify page title
                    homePage = new HomePage(driver);
                    // The title check runs before the menu is opened so a failed switch is
                    // reported as a navigation failure, not as a missing action.
                    homePage.TopBar.Header.AssertTitle("DECISIONS", "Fail: User Portal is not active after clicking on 'Switch to Portal' action", 10);
                    homePage.TopBar.Header.ClickOnAccountIcon();
                    actions = new PortalActionsMenu(driver);
                    FrameworkUnitTestAssertion.Assert(actions.IsVisibleWithWait(5), "Fail: Portal action menu is not displayed after clicking on User Portal's account icon.");
                    FrameworkUnitTestAssertion.Assert(actions.HasActionPresent("Account Impersonation", 5), "Fail: 'Account Impersonation' action is not present on User Portal's account action menu when its 'Show Account Impersonation Action' setting has values as true.");
                    FrameworkUnitTestAssertion.Assert(!actions.HasActionPresent("Lock Portal", 5), "Fail: 'Lock Portal' action is present on User Portal's account action menu when its 'Show Lock Portal Action' setting has values as false.");
                    FrameworkUnitTestAssertion.Assert(!actions.HasActionPresent("Submit Feedback", 5), "Fail: 'Submit Feedback' action is present on User Portal's account action menu when its 'Show Submit Feedback' setting has values as false.");
                }
                finally
                {
                    //revert setting to default
                    _PortalModuleSettings.ShowAcctImpersonationAction = showImpersonation;
                    // Lock Portal is restored as well, even though it changed only in round two,
                    // because all three captured flags are written back together.
                    _PortalModuleSettings.ShowLockPortalAction = showLockPortal;
                    _PortalModuleSettings.ShowSubmitFeedback = showSubmitFeedback;
                    // One save persists all three restored values. It runs on both success and
                    // failure.
                    ModuleSettingsAccessor<PortalSettings>.SaveSettings();
                }
            });
        }


        /// <summary>
        /// Starts a flow to create process data, then opens that data from a report grid and checks
        /// the default process view. It then points ProcessViewPage and ProcessViewPageName at
        /// another page and name, reloads, and checks the breadcrumb and a component unique to that
        /// page.
        /// </summary>
        [Test]
        public void DefaultProcessPageAndName()
        {

            PortalSettings _PortalModuleSettings = ModuleSettingsAccessor<PortalSettings>.GetSettings();

            //Initial values
            string page = _PortalModuleSettings.ProcessViewPage;
            // Both values are captured before any change so the finally block can write them back.
            string name = _PortalModuleSettings.ProcessViewPageName;

            //Starting the flow to have process data
            FlowEngine.StartSyncFlow("e94f2ea1-c2b4-11ea-ac3a-0c9d9266b5e4", new DataPair[] { new DataPair("Number Of States", 2) });

            WebTestRunner.RunTest((driver) =>
            {
                try
                {
                    // The page is opened on the folder whose id is also used in the cleanup delete
                    // below.
                    HomePage homePage = new HomePage(driver, "73671bd9-22b4-11e8-9bce-902b34bb47a3");
                    homePage.WaitForPortalSpinner();
                    //Clicking on 'Process Folder Testing' process data and asserting on the page component of 'Process view' page on the  behalf of default 'Process Folder Testing Page' setting. 
                    ReportViewerPart reportViewerPart = homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
                    // The mode is set to Grid first, because the row checks and the default action
                    // below go through GridView.
                    reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    // "Designer Project".ToLower() only shapes the message text, giving "designer
                    // project".
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsViewLoaded(), "Fail: Report viewer with Grid view is not loaded on 'ProcessData' " + "Designer Project".ToLower() + ".");
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsRowPresent("Process Folder Testing", 10), "Fail: 'Process Folder Testing' is not present on 'ProcessData' " + "Designer Project".ToLower() + ",  Process folder is not Created.");
                    //Clicking on 'Process Folder Testing' process data.
                    reportViewerPart.ReportViewer.GridView.RunDefaultActionByName("Process Folder Testing");
                    homePage.WaitUntilSpinnerGone();

                    //Asserting on the breadcrum of 'Process Data View' and 'default processview page'.
                    FrameworkUnitTestAssertion.Assert(homePage.TopBar.NavigationBar.IsPagePresent("Process Data View"), "Fail: 'Process Data View' page is not present on breadcrumb after clicking on created process folder.");
                    // With the settings unchanged, the breadcrumb shows the "Process View" name
                    // that the test treats as the default.
                    FrameworkUnitTestAssertion.Assert(homePage.TopBar.NavigationBar.IsPagePresent("Process View"), "Fail: 'Process view' page is not present on breadcrumb after clicking on created process folder when 'Default Process Page Name' setting has default value.");

                    // Check for FolderTimeLineSilver control on the home page to assert that when true the control is loaded on the 'Process view' page.
                    FolderTimelineSilverPart folderTimelineSilverPart = homePage.GetComponentByID<FolderTimelineSilverPart>("eded1f34-da37-4c85-bc65-4ab11c8883c5");
                    FrameworkUnitTestAssertion.Assert(folderTimelineSilverPart.IsLoaded(), "Fail : Folder time line not loaded after clicking on created process folder when 'Default Process Page' setting has default value.");

                    //Updating portal setting with default process page and page name.
                    _PortalModuleSettings.ProcessViewPage = "7f1998a6-0906-11e9-b148-e0d55e9239a6";
                    _PortalModuleSettings.ProcessViewPageName = "NewAutomationTestingPage";
                    // Page id and name are changed together and saved once, then checked after the
                    // reload below.
                    ModuleSettingsAccessor<PortalSettings>.SaveSettings();

                    //Asserting on the Breadcrum 'Processview' page and making sure that the default process page and page name setting are updated with a new value by clicking on created process.
                    string pageTitle = homePage.TopBar.NavigationBar.ActivePage;
                    // Before the reload the open page is unchanged, so the active breadcrumb must
                    // still be the old one. ActivePage is compared against upper-case text, so it
                    // is expected to report titles in capitals.
                    FrameworkUnitTestAssertion.Assert(pageTitle == "PROCESS VIEW", "Fail: 'Process View' page is not active on breadcrumb after clicking on created process folder, getting active page as '" + pageTitle + "'");

                    // Reloading re-opens the same process view, which now resolves through the
                    // saved page id and name; the page object is rebuilt after it.
                    homePage.RefreshBrowser();
                    homePage = new HomePage(driver);
                    homePage.WaitForPortalSpinner();

                    // Assert for 'Process Data View' page on breadcrumb to check that the "Default Process Page Name" setting working correctly when we change the page name of the 'Process data view' page.
                    FrameworkUnitTestAssertion.Assert(homePage.TopBar.NavigationBar.IsPagePresent("Process Data View"), "Fail: 'Process Data View' page is not present on breadcrumb when 'Default Process Page Name' and 'Default Process Page' setting has new values.");
                    // Assert for 'NewAutomationTestingPage' page on breadcrumb to check that the "Default Process Page" setting working correctly when we change the default page with new page name.
                    FrameworkUnitTestAssertion.Assert(homePage.TopBar.NavigationBar.IsPagePresent("NewAutomationTestingPage"), "Fail: 'Process view' page is not updated on breadcrumb when 'Default Process Page Name' setting has value as 'NewAutomationTestingPage'.");
                    // The same active-page check as before the reload, now expecting the new name
                    // in capitals.
                    pageTitle = homePage.TopBar.NavigationBar.ActivePage;
                    FrameworkUnitTestAssertion.Assert(pageTitle == "NEWAUTOMATIONTESTINGPAGE", "Fail: 'NEWAUTOMATIONTESTINGPAGE' process page is not active on breadcrumb when 'Default Process Page Name' setting has value as 'NewAutomationTestingPage', getting active page as '" + pageTitle + "'");

                    // Check for DateRangeFilterPart control on the home page to assert that when true the control is loaded on the newly created 'NewAutomationTestingPage' page.
                    DateRangeFilterPart dateRangeFilterPart = homePage.GetComponentByID<DateRangeFilterPart>("c72b7a2b-6652-4737-9a4d-96385c259451");
                    // This part exposes IsLoaded as a property, while the timeline part above uses
                    // an IsLoaded method.
                    FrameworkUnitTestAssertion.Assert(dateRangeFilterPart.IsLoaded, "Fail: DateRangeFilterPart control is not loaded on 'NewAutomationTestingPage' process page when 'Default Process Page' setting has value as '7f1998a6-0906-11e9-b148-e0d55e9239a6'(DateRangeFilterTestPage).");
                }
                finally
                {
                    // The settings are restored first, so the later folder delete cannot stop them
                    // from being saved.
                    _PortalModuleSettings.ProcessViewPage = page;
                    _PortalModuleSettings.ProcessViewPageName = name;
                    ModuleSettingsAccessor<PortalSettings>.SaveSettings();

                    // Deletes every Folder row whose entity_folder_id equals the id the home page
                    // was opened with, so data left by this run is removed even when an assertion
                    // fails.
                    ORM<Folder> orm = new ORM<Folder>();
                    orm.Delete(new FieldWhereCondition("entity_folder_id", QueryMatchType.Equals, "73671bd9-22b4-11e8-9bce-902b34bb47a3"));

                }
            });
        }
    }
}
