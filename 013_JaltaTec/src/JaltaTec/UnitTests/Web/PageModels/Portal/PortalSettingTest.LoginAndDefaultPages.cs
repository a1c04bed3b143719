/*
 * Browser-driven tests that check how saved portal settings change what a signed-in user sees: the
 * flow shown after login, the default page and view for folders, the help documentation page, and
 * when folder timeline states are expanded. Each of the four tests reads the shared PortalSettings
 * object through ModuleSettingsAccessor and keeps the original value. It then changes a property,
 * persists it with SaveSettings, and drives the browser through page models inside
 * WebTestRunner.RunTest. A finally block writes the original value back and saves again, because
 * the changed setting is global and would otherwise affect later tests.
 */
using NUnit.Framework;
using System;
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;
using OpenQA.Selenium.Support.UI;
using JaltaTec.UnitTests.Web.Utilities;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests.Web.PageModels.Report;
using TorveNor.Data.ORMapper;
using TorveNor.Utilities.FrameworkUnitTests;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Portal;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.Design.Flow;
using TorveNor.ServiceLayer.Services.ContextData;
using System.Collections.Generic;
using JaltaTec.UnitTests.Web.PageModels.PageControls;
using JaltaTec.UnitTests.Web.PageModels.PageControls.Navigation;
using JaltaTec.UnitTests.Web.PageModels.PageControls.FolderTimeLineSilverPart;
using JaltaTec.UnitTests.Web.PageModels.PageControls.Flows;

namespace JaltaTec.UnitTests.Web.PageModels.Portal
{
    [TestFixture]
    public partial class PortalSettingTest : BaseUnitTest
    {
        /// <summary>
        /// Verifies that a configured login flow is shown right after signing in. It checks the
        /// flow form's validation and value mapping, then checks where the user lands once the flow
        /// completes.
        /// </summary>
        [Test]
        public void LoginUserFlowWithForms()
        {
            // The settings are read and changed inside the runner callback, so the browser is
            // already available when the new login flow setting takes effect.
            WebTestRunner.RunTest((driver) =>
            {
                // GetSettings returns the settings object that SaveSettings later persists, so
                // changing its properties and then calling SaveSettings is how the stored setting
                // is updated.
                PortalSettings portardSettings = ModuleSettingsAccessor<PortalSettings>.GetSettings();
                // Keep the current login flow ID so the finally block can put it back whatever
                // happens in the assertions.
                var origUserFlowId = portardSettings.LoginUserUIFlowId;
                // The component IDs looked up below are expected on the form that this configured
                // flow shows after login.
                portardSettings.LoginUserUIFlowId = "1d6ee0fc-9c30-11ea-aba3-0c9d9266b5e4";
                // This must be saved before logging in; otherwise the login would run with the
                // previous setting.
                ModuleSettingsAccessor<PortalSettings>.SaveSettings();

                // Everything from logging in onward runs inside try, so the original flow ID is
                // restored even when an assertion fails.
                try
                {
                    // Logging in is what triggers the configured flow. DoLogin returns the home
                    // page model used for the first spinner wait.
                    LoginPage loginPage = new LoginPage(driver);
                	// The same login name appears in the welcome text asserted below.
                	HomePage homePage = loginPage.DoLogin("admin@example.com", "admin");
                    // Wait for the portal to finish loading before looking up components on the
                    // flow form.
                    homePage.WaitForPortalSpinner();

                    // A separate flow page model is used to find the form's controls by their
                    // component IDs.
                    RunFlowPage flowPage = new RunFlowPage(driver);

                    // The textbox, label and button are all looked up on the first form of the
                    // login flow.
                    SilverTextBox silverTextbox = flowPage.GetComponentByID<SilverTextBox>("e72c6173-819f-4fe6-8c11-5460ec6caa8b");
                    SilverLabel silverLabel = flowPage.GetComponentByID<SilverLabel>("cfbf2e9b-6fbb-4611-8020-787d58199397");
                    // This button ID is looked up again after the form advances, instead of
                    // reusing this reference.
                    SilverButton silverButton = flowPage.GetComponentByID<SilverButton>("1bc875dc-d6cb-42ba-8158-27fe9adfe18f");

                    // The label must be present before its text can be compared.
                    FrameworkUnitTestAssertion.Assert(silverLabel.IsLoaded, "Fail: Label control is not loaded on the form which is loaded after login to the portal.");
                    // The expected greeting contains the login name passed to DoLogin above, so
                    // the form is expected to receive the signed-in user's name.
                    silverLabel.AssertUntilTextMatch("Welcome admin@example.com", "Fail: Label control does not has expected text on the form which is loaded after login to the portal.");

                    //Required validation on textbox
                    silverButton.Click();
                    // With the textbox still empty, this click is expected to leave the user on
                    // the same form and show a required-field message. The spinner wait lets the
                    // click be processed before the check.
                    flowPage.WaitUntilSpinnerGone();
                    // HasRequiredValidation is given the control's label text, "TextBox", so the
                    // message shown for that control is the one checked.
                    FrameworkUnitTestAssertion.Assert(silverTextbox.HasRequiredValidation("TextBox"), "Fail: Required validation is not displayed on textbox control on the form which is loaded after login to the portal.");

                    //Entering value inside the textbox
                    silverTextbox.Text = "Testing";
                    // Typing a value is expected to clear the required-field message.
                    // WaitUntilAllValidationsGone returns whether that happened, and the result is
                    // asserted.
                    FrameworkUnitTestAssertion.Assert(silverTextbox.WaitUntilAllValidationsGone(), "Fail: After entering value inside the textbox. validation is still displayed on the textbox control.");

                    //Mapped value on third label
                    silverButton.Click();
                    // The second click, now with a value entered, is expected to move the flow on
                    // to the next form.
                    flowPage.WaitUntilSpinnerGone();
                    // This third label is expected on the next form and should show the value
                    // entered in the textbox. Entering "Testing" should make this label read
                    // "Testing".
                    SilverLabel thirdLabel = flowPage.GetComponentByID<SilverLabel>("18c8cb3b-66cb-4e5f-b86a-fdbd2e7f7032");
                    // The button is looked up again by the same ID because the form changed after
                    // the click. The earlier reference belonged to the previous form.
                    SilverButton nextStepButton = flowPage.GetComponentByID<SilverButton>("1bc875dc-d6cb-42ba-8158-27fe9adfe18f");
                    // The label must be present before its mapped text is checked.
                    FrameworkUnitTestAssertion.Assert(thirdLabel.IsLoaded, "Fail: Label control is not loaded on the mapped form which is loaded after login to the portal.");
                    // The expected text matches the value typed into the textbox, which shows the
                    // value was carried from one form to the next.
                    thirdLabel.AssertUntilTextMatch("Testing", "Fail: Label control does not has mapped text on the form which is loaded after login to the portal.");

                    //Direct navigate to login user desitination and view
                    nextStepButton.Click();
                    // The last click ends the flow and leaves the flow page, so the test waits on
                    // the portal spinner rather than the flow page's own spinner.
                    flowPage.WaitForPortalSpinner();

                    // A new home page model is built for the page reached after the flow. The one
                    // returned by DoLogin was created before the flow ran.
                    homePage = new HomePage(driver);
                    // After the flow finishes, the user is expected to land in the folder named
                    // here.
                    homePage.TopBar.NavigationBar.AssertBreadCrumbPath("User Test Folder", "Correct path is not displayed on the breadcrumb, when logged in after completing the login flow.");
                    // Assert the home title after navigate to the login flow
                    homePage.TopBar.Header.AssertTitle("DECISIONS", "Fail: User is not navigated to User Portal after completing the login flow", 10);
					
					// Assert the parameter for the current url
					string folderId = WebTestsHelper.GetUrlParameterValue(homePage.GetCurrentURL(), "FolderId");
                    // The URL's FolderId must match the folder that the completed flow navigates
                    // to. The actual value is included in the failure message to help diagnose a
                    // wrong landing.
                    FrameworkUnitTestAssertion.Assert(folderId == "70381b25-c2cd-11e7-9c12-902b34b80ee3", "Fail: After completing the login flow not navigated to correct given folder, expected navigated folder Id as '70381b25-c2cd-11e7-9c12-902b34b80ee3' but getting'" + folderId + "'");
					
					// Assert the PageName for the current url
					string pageName = WebTestsHelper.GetUrlParameterValue(homePage.GetCurrentURL(), "pageName");
					// The URL's pageName parameter must name the page that was opened inside that
					// folder, here "Folder View".
					FrameworkUnitTestAssertion.Assert(pageName == "Folder View", "Fail: After completing the login flow not navigated to correct given page, expected page name as 'Folder View' but getting'" + pageName + "'");

                    // Asserting folder is selected on folder tree or not
                    FrameworkUnitTestAssertion.Assert(homePage.LeftPanel.FolderTree.IsFolderSelected("User Test Folder", 5), "Fail: 'User Test Folder' folder is not selected on folder tree, when completing the login flow .");
                }
                finally
                {
                    // Put back the login flow ID captured at the start and persist it, so later
                    // tests sign in without this flow.
                    portardSettings.LoginUserUIFlowId = origUserFlowId;
                    ModuleSettingsAccessor<PortalSettings>.SaveSettings();
                }
            });
        }

        /// <summary>
        /// Verifies the default page name and default view page settings. With the stored values,
        /// folders open on "Folder View" and show a report grid. After new values are saved, the
        /// new page name appears in the breadcrumb and the configured view shows a flow part
        /// instead.
        /// </summary>
        [Test]
        public void DefaultViewPageAndDefaultPageName()
        {
            // The settings are read before the browser session starts, and both originals are kept
            // for the finally block.
            PortalSettings portal = ModuleSettingsAccessor<PortalSettings>.GetSettings();
            string defaultViewPage = portal.NavigateDefaultHTMLPageId;
            string defaultPageName = portal.NavigateDefaultPageName;

            // The settings object is captured by the callback, so the same instance is changed and
            // later restored inside it.
            WebTestRunner.RunTest((driver) =>
            {
                // The try begins before any setting is changed, so the finally block always
                // restores both saved values.
                try
                {
                    // Opens the home page directly at the given folder ID with the "List" page
                    // argument.
                    HomePage homePage = new HomePage(driver, "43a5b706-3f49-11e4-bee1-902b3460db21", "List");
                    // Wait for the portal to load before reading the breadcrumb.
                    homePage.WaitForPortalSpinner();

                    // Assert Folder view page is loaded when default setting of 'Default Page Name' has giving correct path for UserHome folder
                    FrameworkUnitTestAssertion.Assert(homePage.TopBar.NavigationBar.IsPagePresent("Folder View"), "Fail: 'Folder View' page is not present on breadcrumb of 'Unit Tests' " + "Designer Project".ToLower() + " when 'Default Page Name' setting has default value.");

                    // Changing the active page from breadcrumb
                    homePage.TopBar.NavigationBar.ClickOnPage("Folder View");
                    // Switching pages reloads content, so the test waits before looking up the
                    // report viewer part.
                    homePage.WaitUntilSpinnerGone();

                    // Assert Folder view report viewer is loaded when default setting of 'Default View Page' has giving correct pathh for UserHome folder
                    ReportViewerPart reportViewerPart = homePage.GetComponentByID<ReportViewerPart>("00614712-c614-4e46-91b8-61118e56033a");
                    // Grid mode is set before the check because the following assertion inspects
                    // the grid view specifically.
                    reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    // The report grid loading shows that the default view page is the one rendered
                    // for this folder.
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsViewLoaded(), "Fail: Folder view report viewer is not loaded on 'Folder View' page of 'Unit Tests' " + "Designer Project".ToLower() + " when 'Default View Page' setting has default value.");

                    // Navigate through the folder tree to a second folder, so the defaults are
                    // checked on a user folder as well as the first one.
                    homePage.LeftPanel.FolderTree.Click("My Documents");

                    // The breadcrumb text uses ">" between path segments. Here it names the parent
                    // folder and then the user's home folder.
                    homePage.TopBar.NavigationBar.AssertBreadCrumbPath("Users>admin@example.com Home", "Correct Path is not displayed on breadCrumb after navigating to 'My Documents' folder via folder tree");
                    // Wait until loading finishes before checking the breadcrumb pages and the
                    // report part.
                    homePage.WaitUntilSpinnerGone();

                    // Assert Folder view page is loaded when default setting of 'Default Page Name' has giving correct path for 'My Documents' folder
                    FrameworkUnitTestAssertion.Assert(homePage.TopBar.NavigationBar.IsPagePresent("Folder View"), "Fail: 'Folder View' page is not present on breadcrumb of ''My Documents' folder when 'Default Page Name' setting has default value.");
                    
					// Here the test also checks which page is active, not only that "Folder View"
					// is present. It expects that page to be opened by default without being
					// clicked.
					string activePage = homePage.TopBar.NavigationBar.ActivePage;
					// The comparison ignores case, so for example "FOLDER VIEW" would still pass.
					FrameworkUnitTestAssertion.Assert(string.Equals(activePage, "Folder View", StringComparison.OrdinalIgnoreCase), "Fail: After navigating to 'My Documents' folder via folder tree 'Folder View' page is not active on its breadcrumb, getting active page as '" + activePage + "'.");

                    // The report viewer part is looked up again because the earlier reference
                    // belongs to the previous folder's page. The same component ID is expected on
                    // this folder's Folder View page.
                    reportViewerPart = homePage.GetComponentByID<ReportViewerPart>("00614712-c614-4e46-91b8-61118e56033a");
                    // Grid mode is set again on the newly found part before its grid is checked.
                    reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    // The same grid check is repeated for the second folder.
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsViewLoaded(), "Fail: Folder view report viewer is not loaded on 'Folder View' page of 'My Documents' folder when 'Default View Page' setting has default value.");

                    // giving new values to default setting of 'Default View Page' and 'Default Page Name'
                    portal.NavigateDefaultHTMLPageId = "27797755-56e3-11ea-97ff-902b34399dbf";
                    // The new page name is kept in a local variable because several later
                    // assertions and one click use it.
                    string newActivePageName = "Testing Default Page";
                    // Both properties are changed before a single save, so they take effect
                    // together.
                    portal.NavigateDefaultPageName = newActivePageName;
                    // Persist both new defaults before reloading the browser.
                    ModuleSettingsAccessor<PortalSettings>.SaveSettings();
                    // The page is reloaded so that it picks up the newly saved defaults, which the
                    // assertions that follow depend on.
                    homePage.RefreshBrowser();
                    // Wait for the reloaded portal to finish loading before building a new page
                    // model.
                    homePage.WaitForPortalSpinner();
                    // A fresh page model is built for the reloaded page instead of reusing the one
                    // created before the refresh.
                    homePage = new HomePage(driver);
                    // The reload is expected to keep the user in the same folder as before.
                    homePage.TopBar.NavigationBar.AssertBreadCrumbPath("Users>admin@example.com Home", "Correct Path is not displayed on breadCrumb after refreshing the browser tab.");

                    // Assert Folder view is removed from breadcrumb of 'My Documents' folder and newly giving value is added to the breadcrumb
                    FrameworkUnitTestAssertion.Assert(!homePage.TopBar.NavigationBar.IsPagePresent("Folder View"), "Fail: 'Folder View' page is present on breadcrumb of ''My Documents' folder after giving new values to the 'Default Page Name' setting.");
                    // The new default page name must now appear in the breadcrumb in place of
                    // "Folder View".
                    FrameworkUnitTestAssertion.Assert(homePage.TopBar.NavigationBar.IsPagePresent(newActivePageName), "Fail: '" + newActivePageName + "' page is not present on breadcrumb of 'My Documents' folder after giving new values to the 'Default Page Name' setting.");
                    // Assert correct page is active on breadcrumb or not
                    activePage = homePage.TopBar.NavigationBar.ActivePage;
                    // The new page must be the active one, again compared without regard to case.
                    FrameworkUnitTestAssertion.Assert(string.Equals(activePage, newActivePageName, StringComparison.OrdinalIgnoreCase), "Fail: Correct page is not active on breadcrumb of 'My Documents' folder after giving new values to the 'Default Page Name' setting, expected active page as '" + newActivePageName + "' but getting '" + activePage + "'.");

                    // Assert login flow is loaded when land on 'My Documents' folder after giving new values to the setting 'Default View Page' giving new value
                    FlowRunSilverPart flowRunSilverPart = homePage.GetComponentByID<FlowRunSilverPart>("7bee3828-bb2a-487a-9515-38ea8807383d");
                    // The new default view page is expected to contain a flow run part with this
                    // component ID instead of the report grid.
                    FrameworkUnitTestAssertion.Assert(flowRunSilverPart.IsLoaded, "Fail: FlowRunSilverPart is not loaded on the default view page of 'My Documents' folder after giving new values to the 'Default View Page' setting.");
                    
                    // Return to the first folder to confirm the new defaults apply there too.
                    homePage.LeftPanel.FolderTree.Click("Unit Tests");
                    // Wait until the folder's page finishes loading before reading the breadcrumb.
                    homePage.WaitUntilSpinnerGone();
                    // The breadcrumb is expected to show only the top-level folder name.
                    homePage.TopBar.NavigationBar.AssertBreadCrumbPath("Unit Tests", "Correct Path is not displayed on breadCrumb after navigating to 'Unit Tests' " + "Designer Project".ToLower() + "r via folder tree");
                    
                    // Assert new page is added to the breadcrumb of 'Unit Tests' designer folder
                    FrameworkUnitTestAssertion.Assert(homePage.TopBar.NavigationBar.IsPagePresent(newActivePageName), "Fail: '" + newActivePageName + "' page is not present on breadcrumb of 'Unit Tests' designer folder after giving new values to the 'Default Page Name' setting.");
                    
                    // Unlike the user folder, this folder's new default page is opened by clicking
                    // it in the breadcrumb before the check.
                    homePage.TopBar.NavigationBar.ClickOnPage(newActivePageName);
                    // Wait for the page switch to finish before looking up the flow part.
                    homePage.WaitUntilSpinnerGone();
                    
                    // Assert login flow is loaded when land on 'Unit Tests' folder after giving new values to the setting 'Default View Page' giving new value
                    flowRunSilverPart = homePage.GetComponentByID<FlowRunSilverPart>("7bee3828-bb2a-487a-9515-38ea8807383d");
                    // The same flow run part is expected in this folder as well, which shows the
                    // default view page setting applies across folders.
                    FrameworkUnitTestAssertion.Assert(flowRunSilverPart.IsLoaded, "Fail: FlowRunSilverPart is not loaded on the default view page of 'Unit Tests' " + "Designer Project".ToLower() + " after giving new values to the 'Default View Page' setting.");
                }
                finally
                {
                    // Restore both captured defaults and save once, so later tests see the
                    // original folder pages.
                    portal.NavigateDefaultHTMLPageId = defaultViewPage;
                    portal.NavigateDefaultPageName = defaultPageName;
                    ModuleSettingsAccessor<PortalSettings>.SaveSettings();
                }
            });
        }

        /// <summary>
        /// Verifies the help documentation page setting. The default page is expected to show an
        /// Open URL button. After a new value is saved and the browser reloaded, the same location
        /// is expected to show a flow run part.
        /// </summary>
        [Test]
        public void HelpDocumenationPage()
        {
            // The original value is read before the browser session starts, so it can be restored
            // in the finally block.
            PortalSettings portal = ModuleSettingsAccessor<PortalSettings>.GetSettings();
            string helpDocumenationPage = portal.HelpDocumenationPage;

            // The captured settings object is changed inside the callback and restored in its
            // finally block.
            WebTestRunner.RunTest((driver) =>
            {
                // The setting is only changed inside this try, so the finally block always puts
                // back the value read above.
                try
                {
                    // Opens the home page with a folder name and page name passed as strings, not
                    // IDs.
                    HomePage homePage = new HomePage(driver, "HELP DOCUMENTATION", "Documentation");
                    // Wait for the portal before looking up the Open URL control.
                    homePage.WaitForPortalSpinner();

                    // This component ID is expected on the default help documentation page.
                    OpenUrl openUrl = homePage.GetComponentByID<OpenUrl>("9ce9360d-30bf-4a60-90c3-7d6eebaa20bb");
                    // The control's ButtonType is set on the page model before the IsLoaded check.
                    openUrl.ButtonType = ButtonType.Button;
                    // The Open URL button being loaded shows that the default help page is the one
                    // rendered.
                    FrameworkUnitTestAssertion.Assert(openUrl.IsLoaded, "Fail: Open URL button is not loaded on the Help Documentation page when 'Help Documentation Page' setting has default value.");

                    // giving new value to the setting 'Help Documentation Page'
                    portal.HelpDocumenationPage = "27797755-56e3-11ea-97ff-902b34399dbf";
                    // Persist the new value before reloading the page.
                    ModuleSettingsAccessor<PortalSettings>.SaveSettings();
                    // The reload is what makes the already-open page show the newly saved help
                    // page.
                    homePage.RefreshBrowser();
                    homePage.WaitForPortalSpinner();
                    // A new page model is built for the reloaded page.
                    homePage = new HomePage(driver);
                    // The reload is expected to keep the user in the Documentation folder under
                    // System.
                    homePage.TopBar.NavigationBar.AssertBreadCrumbPath("System>Documentation", "Correct Path is not displayed on breadCrumb after refreshing the browser tab.");
                   
                    // Assert login flow is loaded when land on 'Documenation' folder and after giving new values to the setting 'Help Documentation Page'
                    FlowRunSilverPart flowRunSilverPart = homePage.GetComponentByID<FlowRunSilverPart>("7bee3828-bb2a-487a-9515-38ea8807383d");
                    // The new help page value is the same page ID used in the default view page
                    // test, and the same flow run part ID is expected here.
                    FrameworkUnitTestAssertion.Assert(flowRunSilverPart.IsLoaded, "Fail: FlowRunSilverPart is not loaded on the Help Documentation page after giving new values to the 'Help Documentation Page' setting.");
                }
                finally
                {
                    // Put back the original help documentation page value and save it.
                    portal.HelpDocumenationPage = helpDocumenationPage;
                    ModuleSettingsAccessor<PortalSettings>.SaveSettings();
                }
            });
        }

        /// <summary>
        /// Verifies how FolderTimelineMaxStatesBeforeForcedExpand affects a process folder's
        /// timeline. A flow first creates a folder with seven states. The test checks that each
        /// state shows its content count under the stored value and shows none after the value is
        /// set to 6.
        /// </summary>
        [Test]
        public void MaxStatesBeforeForcedExpand()
        {
            // The original value is read and captured before any setup runs.
            PortalSettings portal = ModuleSettingsAccessor<PortalSettings>.GetSettings();
            int maxStatesBeforeForcedExpand = portal.FolderTimelineMaxStatesBeforeForcedExpand;

            // Ensure that Folder To Be Created
            FlowEngine.StartSyncFlow("e94f2ea1-c2b4-11ea-ac3a-0c9d9266b5e4", new DataPair("Number Of States", 7));

            // The flow started just before this, with "Number Of States" set to 7, runs
            // synchronously. The folder it creates therefore exists when the browser opens the
            // page.
            WebTestRunner.RunTest((driver) =>
            {
                // Everything in the browser runs inside try, so the setting is restored and the
                // folder row is deleted even on failure.
                try
                {
                    // The folder ID opened here is the same value used by the delete in the
                    // finally block.
                    HomePage homePage = new HomePage(driver, "73671bd9-22b4-11e8-9bce-902b34bb47a3", "List");
                    // Wait for the portal before looking up the report viewer.
                    homePage.WaitForPortalSpinner();

                    // Asserting the folder created on report viewer
                    ReportViewerPart reportViewerPart = homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
                    // Grid mode is required because the following calls use the grid view's row
                    // lookup and default action.
                    reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    // The grid must load before rows can be searched.
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsViewLoaded(), "Fail: Report viewer with Grid view is not loaded on 'ProcessData' " + "Designer Project".ToLower() + ".");
                    // IsRowPresent is given the row name and a value of 10, and the result
                    // confirms the setup flow created the process folder.
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsRowPresent("Process Folder Testing", 10), "Fail: 'Process Folder Testing' is not present on 'ProcessData' " + "Designer Project".ToLower() + ",  Process folder is not Created.");
                    // Running the row's default action opens the process folder, which is where
                    // the timeline part is expected.
                    reportViewerPart.ReportViewer.GridView.RunDefaultActionByName("Process Folder Testing");
                    // Wait for the folder to open before looking up the timeline.
                    homePage.WaitUntilSpinnerGone();

                    // This component ID is expected on the opened process folder's page.
                    FolderTimelineSilverPart folderTimelineSilverPart = homePage.GetComponentByID<FolderTimelineSilverPart>("eded1f34-da37-4c85-bc65-4ab11c8883c5");
                    // IsLoaded is a method call here, not a property as on the other parts.
                    FrameworkUnitTestAssertion.Assert(folderTimelineSilverPart.IsLoaded(), "Fail : Folder time line not loaded after clicking on created process folder.");

                    // Assert that timeline count shouldn't exceed default value of 'Max States Before Forced Expand' i.e., 10.
                    int stateCount = folderTimelineSilverPart.Content.GetStateHeadersCount();
                    // The setup flow was started with 7 states, and the test expects 8 state
                    // headers. The same count is expected again after the setting changes, so only
                    // the expand behaviour is meant to differ.
                    FrameworkUnitTestAssertion.Assert(stateCount == 8, string.Format("Fail: Not getting expected state header count on folder time line, expected count as '8' but getting '{0}'", stateCount));

                    // Assert collapsed states
                    FrameworkUnitTestAssertion.Assert(folderTimelineSilverPart.Content.IsContentCountDisplayedForState("State_0"), "Fail: 'State_0' is not collapsed when 'Max States Before Forced Expand' setting has default value as '10' and states are 7.");
                    // Each of State_0 through State_6 is checked one by one. A displayed content
                    // count is treated as the state being collapsed.
                    FrameworkUnitTestAssertion.Assert(folderTimelineSilverPart.Content.IsContentCountDisplayedForState("State_1"), "Fail: 'State_1' is not collapsed when 'Max States Before Forced Expand' setting has default value as '10' and states are 7.");
                    // The same collapsed check continues for State_2.
                    FrameworkUnitTestAssertion.Assert(folderTimelineSilverPart.Content.IsContentCountDisplayedForState("State_2"), "Fail: 'State_2' is not collapsed when 'Max States Before Forced Expand' setting has default value as '10' and states are 7.");
                    // The same collapsed check continues for State_3.
                    FrameworkUnitTestAssertion.Assert(folderTimelineSilverPart.Content.IsContentCountDisplayedForState("State_3"), "Fail: 'State_3' is not collapsed when 'Max States Before Forced Expand' setting has default value as '10' and states are 7.");
                    // The same collapsed check continues for State_4.
                    FrameworkUnitTestAssertion.Assert(folderTimelineSilverPart.Content.IsContentCountDisplayedForState("State_4"), "Fail: 'State_4' is not collapsed when 'Max States Before Forced Expand' setting has default value as '10' and states are 7.");
                    // The same collapsed check continues for State_5.
                    FrameworkUnitTestAssertion.Assert(folderTimelineSilverPart.Content.IsContentCountDisplayedForState("State_5"), "Fail: 'State_5' is not collapsed when 'Max States Before Forced Expand' setting has default value as '10' and states are 7.");
                    // The last of the seven states, numbered from 0, must also show its count.
                    FrameworkUnitTestAssertion.Assert(folderTimelineSilverPart.Content.IsContentCountDisplayedForState("State_6"), "Fail: 'State_6' is not collapsed when 'Max States Before Forced Expand' setting has default value as '10' and states are 7.");

                    // Giving new value to the 'Max States Before Forced Expand' setting which is less than folder states i.e., 7
                    portal.FolderTimelineMaxStatesBeforeForcedExpand = 6;
                    // Persist the lowered value of 6, which is below the folder's 7 states, before
                    // reloading.
                    ModuleSettingsAccessor<PortalSettings>.SaveSettings();
                    // The reload makes the open folder page render with the new setting.
                    homePage.RefreshBrowser();
                    // Here the test waits on the page spinner rather than the portal spinner,
                    // since it stays on the same folder page.
                    homePage.WaitUntilSpinnerGone();
                    // The timeline part is looked up again because the earlier reference belongs
                    // to the page before the refresh.
                    folderTimelineSilverPart = homePage.GetComponentByID<FolderTimelineSilverPart>("eded1f34-da37-4c85-bc65-4ab11c8883c5");
                    // The timeline must load again before its states are checked.
                    FrameworkUnitTestAssertion.Assert(folderTimelineSilverPart.IsLoaded(), "Fail : Folder time line not loaded after clicking on created process folder.");

                    // Assert that timeline count shouldn't exceed default value of 'Max States Before Forced Expand' i.e., 6.
                    stateCount = folderTimelineSilverPart.Content.GetStateHeadersCount();
                    // The header count is expected to remain 8, the same as before the change.
                    FrameworkUnitTestAssertion.Assert(stateCount == 8, string.Format("Fail: Not getting expected state header count on folder time line after refreshing browser tab, expected count as '8' but getting '{0}'", stateCount));

                    // Assert expanded states
                    FrameworkUnitTestAssertion.Assert(!folderTimelineSilverPart.Content.IsContentCountDisplayedForState("State_0"), "Fail: 'State_0' is not expanded when given 'Max States Before Forced Expand' setting value as '6' and states are 7.");
                    // With the value at 6 and 7 states, every state is expected to hide its
                    // content count, which the test treats as expanded.
                    FrameworkUnitTestAssertion.Assert(!folderTimelineSilverPart.Content.IsContentCountDisplayedForState("State_1"), "Fail: 'State_1' is not expanded when given 'Max States Before Forced Expand' setting value as '6' and states are 7.");
                    // The same expanded check continues for State_2.
                    FrameworkUnitTestAssertion.Assert(!folderTimelineSilverPart.Content.IsContentCountDisplayedForState("State_2"), "Fail: 'State_2' is not expanded when given 'Max States Before Forced Expand' setting value as '6' and states are 7.");
                    // The same expanded check continues for State_3.
                    FrameworkUnitTestAssertion.Assert(!folderTimelineSilverPart.Content.IsContentCountDisplayedForState("State_3"), "Fail: 'State_3' is not expanded when given 'Max States Before Forced Expand' setting value as '6' and states are 7.");
                    // The same expanded check continues for State_4.
                    FrameworkUnitTestAssertion.Assert(!folderTimelineSilverPart.Content.IsContentCountDisplayedForState("State_4"), "Fail: 'State_4' is not expanded when given 'Max States Before Forced Expand' setting value as '6' and states are 7.");
                    // The same expanded check continues for State_5.
                    FrameworkUnitTestAssertion.Assert(!folderTimelineSilverPart.Content.IsContentCountDisplayedForState("State_5"), "Fail: 'State_5' is not expanded when given 'Max States Before Forced Expand' setting value as '6' and states are 7.");
                    // The last state must also be expanded for the test to pass.
                    FrameworkUnitTestAssertion.Assert(!folderTimelineSilverPart.Content.IsContentCountDisplayedForState("State_6"), "Fail: 'State_6' is not expanded when given 'Max States Before Forced Expand' setting value as '6' and states are 7.");
                }
                finally
                {
                    // Restore the original value captured before setup, then persist it.
                    portal.FolderTimelineMaxStatesBeforeForcedExpand = maxStatesBeforeForcedExpand;
                    ModuleSettingsAccessor<PortalSettings>.SaveSettings();
                    // Cleanup also removes folder rows through the ORM, because the setup flow
                    // created data that would otherwise remain.
                    ORM<Folder> orm = new ORM<Folder>();
                    // This deletes every folder whose entity_folder_id equals the folder ID opened
                    // in this test, which removes what the setup flow created there.
                    orm.Delete(new FieldWhereCondition("entity_folder_id", QueryMatchType.Equals, "73671bd9-22b4-11e8-9bce-902b34bb47a3"));
                }
            });
        }
	}
}
