/*
 * Selenium browser tests, run under NUnit, for the portal's top bar: the breadcrumb and home icon,
 * the header (title, user name, notifications, account menu, portal lock, slogan), the chrome
 * display options, the search box, the change-password dialog and pinning of the portal action
 * bar. Each test hands a lambda to WebTestRunner.RunTest, which supplies the driver, and drives
 * the browser through page-object wrappers such as HomePage, TopBar, LeftPanel and
 * ReportViewerPart. Some tests also change server state directly through the service layer or
 * ModuleSettingsAccessor, for example by creating accounts or folders or by saving portal
 * settings, before the browser checks the effect. Every test that changes server state undoes it
 * in a finally block, so a failed assertion does not leave that state for later tests. The tests
 * share no state except the constant folder id.
 */
using JaltaTec.UnitTests.Tests;
using JaltaTec.UnitTests.Tests.Utilities;
using JaltaTec.UnitTests.Web;
using JaltaTec.UnitTests.Web.PageModels.Action;
using JaltaTec.UnitTests.Web.PageModels.Common;
using JaltaTec.UnitTests.Web.PageModels.Common.Action;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;
using JaltaTec.UnitTests.Web.PageModels.Report;
using TorveNor;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.Groups;
using TorveNor.ServiceLayer.Services.Portal;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;
using OpenQA.Selenium.Support.PageObjects;
using Welnotec.Core;
using System;
using System.Collections.Generic;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Portal
{
    /// <summary>
    /// NUnit fixture whose tests each open their own browser session through WebTestRunner, so no
    /// test depends on the pages another test left open; the category attribute files all of them
    /// under Portal / TopBar.
    /// </summary>
    [FrameworkUnitTestCategory("Portal", "TopBar")]
    [TestFixture]
    public class TopBarTest : BaseUnitTest
    {
        #region Page Controls/Designer Page Filter Test - Folder
        /// <summary>
        /// Folder id that both BreadCrumbPathTest and PinPortalActionBarTest open directly; the
        /// breadcrumb assertions in those tests expect this folder to sit under Unit Tests &gt; UI
        /// Testing &gt; Page Controls.
        /// </summary>
        private const string DESIGNER_PAGE_FILTER_TEST_FOLDER_ID = "a992c9f0-450e-11e6-b239-902b34b80ee3";
        #endregion

        /// <summary>
        /// Walks the breadcrumb as a freshly created designer-group user: it checks the path of a
        /// deep folder, climbs to an ancestor by clicking it, jumps home with the home icon, then
        /// opens other folders to check page tabs, including a page whose name is made of
        /// punctuation.
        /// </summary>
        [Test]
        public void BreadCrumbPathTest()
        {
            // Every browser step runs inside this lambda; the account setup is inside it too, so
            // it happens once per run and shares the lambda's try/finally cleanup.
            WebTestRunner.RunTest(driver => 
            {
                #region create subAccount
                Account newAccount = null;
                string designerFolderId = null;
                const string EMAIL_ADDRESS_PREFIX = "Account";
                // A unique prefix makes the email domain, and so the account's email address,
                // differ on every run, which keeps repeated or parallel runs from colliding on the
                // same user.
                string emailDomain = WebTestsHelper.GetUniqueText(EMAIL_ADDRESS_PREFIX) + ".portal.example";

                // A new random id is passed as the first argument. The account gets the third
                // argument as its password, and the login options below pass the same string back
                // as Password when the browser signs in.
                newAccount = AccountTestUtility.AddNewAccountInDesignerGroup(Guid.NewGuid().ToString(), emailDomain, "decisions", "en-US", null);
                designerFolderId = newAccount.DefaultFolderId;
                // Server-side setup done before the browser opens: it points the new account's
                // default folder at a fixed folder id, which the home-icon step later expects to
                // find in the URL.
                FolderService.Instance.SetAccountDefaultFolder(Helpers.LoginAndGetSessionUserContext(), newAccount.AccountID, "b1b932e6-9c5b-11e7-b72d-9cb6d0e06c46");
                #endregion

                // The try starts only after the account exists, so the finally block always has an
                // account to delete and a default folder to clear.
                try
                {
                    // Page name made almost entirely of punctuation and URL-reserved characters;
                    // the navigation bar is later asked to click the page by this exact text,
                    // which checks that such names are rendered and matched unchanged.
                    string INDIVIDUAL_PAGE_NAME = ">~`\\\"':;/*()-.P@geW!th$pec!@lCh@racter%=_|+] [#}{^,?<";
                    // Logs in as the new account rather than the default user, so the home icon
                    // resolves to the default folder set on the server above.
                    var options = new HomePageOptions { FolderId = DESIGNER_PAGE_FILTER_TEST_FOLDER_ID, PageName = "List" , UserId= newAccount.EmailAddress ,Password= "decisions" };
                    HomePage homePage = new HomePage(driver, options);
                    homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
                    // Breadcrumb paths are compared as folder names joined by '>' from the root
                    // down, so this string has four levels ending in the folder opened above.
                    string expectedPath = "Unit Tests>UI Testing>Page Controls>Designer Page Filter Test";
                    FrameworkUnitTestAssertion.Assert(homePage.TopBar.NavigationBar.IsDisplayed(), "Fail: BreadCrumb is not loaded");
                    homePage.TopBar.NavigationBar.AssertBreadCrumbPath(expectedPath, "Correct Path is not displayed on BreadCrumb");

                    // The List pages opened in this test share this report viewer component id, so
                    // each later step re-queries the component after a navigation instead of
                    // reusing the earlier object.
                    var reportPart = homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
                    reportPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    FrameworkUnitTestAssertion.Assert(reportPart.ReportViewer.IsReportViewerPartLoaded(), " report not loaded for report viewer of 'Designer Page Filter Test' folder.");
                    // Reads the Name cell of the fourth row (index 3) on the first grid page;
                    // isPageChangedDynamically is set to true, and the grid was first switched to
                    // Grid mode so the cell exists.
                    reportPart.ReportViewer.GridView.AssertCellValue(rowIndex: 3, columnName: "Name", pageIndex: 0, expectedValue: "TexboxFlow", isPageChangedDynamically: true);
                    expectedPath = "Unit Tests>UI Testing";
                    // Clicking a folder in the middle of the breadcrumb should open that ancestor,
                    // so the expected path is cut back to its first two levels.
                    homePage.TopBar.NavigationBar.ClickOnFolder("UI Testing");
                    homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
                    homePage.TopBar.NavigationBar.AssertBreadCrumbPath(expectedPath, "After navigating to 'UI Testing' Correct Path is not displayed on BreadCrumb");
                    // The breadcrumb alone could show the right text on the wrong folder, so the
                    // FolderId query parameter of the current URL is compared with the known id of
                    // the UI Testing folder as well.
                    string folderId = WebTestsHelper.GetUrlParameterValue(homePage.GetCurrentURL(), "FolderId");
                    string expectedFolderID = "841f9b2d-aab9-11e4-91af-005056c00008";                    
                    FrameworkUnitTestAssertion.Assert(folderId == expectedFolderID, 
                        $"Fail : After Clicking on 'UI Testing' folder present in the path, correct folder id is not displayed in the URL. Expected '{expectedFolderID}' and Getting '{folderId}' .");
                    // Fetched again after navigation: the previous ReportViewerPart was found on
                    // the page shown before the breadcrumb click.
                    reportPart = homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
                    reportPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    FrameworkUnitTestAssertion.Assert(reportPart.ReportViewer.IsReportViewerPartLoaded(), " report not loaded for report viewer of 'UI Testing' folder.");
                    expectedPath = "Unit Tests>UI Testing>Form Controls";
                    // The id is the default folder set on the server above, compared with the
                    // FolderId that the home icon puts in the URL.
                    designerFolderId = "b1b932e6-9c5b-11e7-b72d-9cb6d0e06c46";
                    // The home icon should open the account's default folder, not the folder the
                    // session started in; that is why the expected path switches to a different
                    // branch ending in Form Controls.
                    homePage.TopBar.NavigationBar.ClickOnHomeIcon();
                    homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
                    homePage.TopBar.NavigationBar.AssertBreadCrumbPath(expectedPath, "After clicking on home icon Correct Path is not displayed on BreadCrumb");
                    folderId = WebTestsHelper.GetUrlParameterValue(homePage.GetCurrentURL(), "FolderId");
                    FrameworkUnitTestAssertion.Assert(folderId == designerFolderId, $"Fail : After Clicking on home icon present in the path, correct folder id is not displayed in the URL. Expected '{designerFolderId}' and Getting '{folderId}' .");
                    reportPart = homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
                    reportPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    FrameworkUnitTestAssertion.Assert(reportPart.ReportViewer.IsReportViewerPartLoaded(), " report not loaded for report viewer of admin's default/home folder.");
                    // Unlike the first options object, this one passes no credentials and asks for
                    // the TopBarFolderTreeCollapsed chrome, so the left panel is expected to be
                    // hidden while the top bar still lists the folder's pages.
                    options = new HomePageOptions { FolderId = "00cf4d1a-4fb5-11e9-b17d-e0d55e9239a6", PageName = "List", ChromeOption = ChromeSetting.TopBarFolderTreeCollapsed };
                    HomePage homePage1 = new HomePage(driver, options);
                    homePage1.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
                    FrameworkUnitTestAssertion.Assert(!homePage1.LeftPanel.IsDisplayed(), "Fail: Left Panel is not collapsed even after chrome option is set to TopBarFolderTreeCollapsed.");
                    // Page tab names are listed in upper case and in the order they must appear;
                    // AssertAllVisiblePages compares this order, so reordering the array changes
                    // the expectation.
                    string[] expectedPageNames = new string[] { "PAGE(-1)", "PAGE(0)", "LIST", "COLUMNS", "UNIT TEST RESULTS", "PAGE(90)", "FOLDER VIEW", "PAGE(101)" };
                    homePage1.TopBar.NavigationBar.AssertAllVisiblePages(expectedPageNames, "Fail: Pages are not displayed in given order.");
                    #region check page name with special character
                    // Opens another folder's Folder View page, which hosts a different report
                    // viewer component, before moving on to the page with the punctuation-only
                    // name.
                    options = new HomePageOptions { FolderId = "efed01ea-b460-11e5-892c-902b34cd2d01", PageName = "Folder View" };
                    HomePage homePage2 = new HomePage(driver, options);
                    homePage2.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
                    var reportViewer = homePage2.GetComponentByID<ReportViewerPart>("00614712-c614-4e46-91b8-61118e56033a");
                    reportViewer.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    // Waits for the viewer's own spinner after switching to Grid mode, since the
                    // grid is rebuilt when the mode changes and IsViewLoaded could otherwise see
                    // the old view.
                    reportViewer.ReportViewer.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(reportViewer.ReportViewer.GridView.IsViewLoaded(), "Fail: Folder view reoprt viewer does not loaded with the grid view");
                    // Clicks the page tab by its full punctuation name; if the navigation bar
                    // escaped or trimmed the text, no tab would match and the report viewer below
                    // would not be found.
                    homePage2.TopBar.NavigationBar.ClickOnPage(INDIVIDUAL_PAGE_NAME);
                    homePage2.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
                    var specialCharPageReportViewer = homePage2.GetComponentByID<ReportViewerPart>("18f90a4c-a910-4854-9ab5-9406f1f7ac0c");
                    specialCharPageReportViewer.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    specialCharPageReportViewer.ReportViewer.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(specialCharPageReportViewer.ReportViewer.GridView.IsViewLoaded(), "Fail: Special character page reoprt viewer does not loaded with the grid view");
                    // Five expected Last Name values for the first grid page, with one surname
                    // listed twice, so a duplicate row in the data is part of the expectation.
                    string[] lastNameExcpectedValue = new string[] { "Dunmore", "Fenwick", "Halloway", "Pembrook", "Pembrook" };
                    specialCharPageReportViewer.ReportViewer.GridView.AssertColumnValues("Last Name", 0, lastNameExcpectedValue,
                        "Grid view 'Last Name' column data does not matched.");

                    #endregion

                    // The same variable is reused to go back to the List page from the navigation
                    // bar, checking that a plain page name still navigates after the punctuation
                    // page.
                    INDIVIDUAL_PAGE_NAME = "List";
                    //DecisionsIssue: #55013-PortalPageNavigation: After clicking on the hyperlink URL get changed with the overridden page name
                    homePage2.TopBar.NavigationBar.ClickOnPage(INDIVIDUAL_PAGE_NAME);
                    homePage2.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
                    // Same component id as the List page at the start, because the same List page
                    // is now shown in this folder.
                    var listReportViewer = homePage2.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
                    listReportViewer.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    FrameworkUnitTestAssertion.Assert(listReportViewer.ReportViewer.GridView.IsViewLoaded(), "List page report viewer does not loaded with grid view.");
                }
                finally
                {
                    // Runs whether or not any assertion failed: clears the default folder through
                    // a fresh session context and permanently deletes the account, so nothing the
                    // setup created remains for later runs.
                    FolderService.Instance.ClearMyDefaultFolder(Helpers.LoginAndGetSessionUserContext());
                    new ORM<Account>().Delete(newAccount, permanent: true);
                }
            });
        }

        /// <summary>
        /// Checks the header as the default user: title and user name, the left-panel toggle, the
        /// notification box, the account menu actions (Settings, Lock Portal, About, Switch to
        /// Portal, Logout), folder visibility on the studio and user portals, and the effect of a
        /// saved slogan change.
        /// </summary>
        [Test]
        public void HeaderBasicTest()
        {
            #region Test_data_Utility
            // Loaded once before the browser session; the slogan step later edits this same object
            // and saves it, then restores it in a finally block.
            var Portalsettings = ModuleSettingsAccessor<PortalSettings>.GetSettings();
            #endregion
            WebTestRunner.RunTest(driver =>
            {
                #region Testing on studio user portal and Action Logo on portal before state
                // Opens a folder's List page by folder id and page name, using the runner's
                // default login.
                var homepage = new HomePage(driver, "43a5b706-3f49-11e4-bee1-902b3460db21", "List");

                homepage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));

                // Test Case 47385 Check 'Title' text present in the top bar.
                homepage.TopBar.Header.AssertTitle("DECISIONS STUDIO", "Fail: Portal Header Title does not match");

                // Test Case 47278 Check logged-in user's user name.
                FrameworkUnitTestAssertion.Assert(homepage.TopBar.Header.UserName == "admin@portal.example", string.Format("Fail: Logged In UserName does not match, expected '{0}' but getting '{1}'", "admin@portal.example",
                    homepage.TopBar.Header.UserName));

                // 47384.Verify the menu toggle button present in the top bar.
                homepage.ClickOnLeftPanelSwitchIcon();
                // The toggle is clicked twice, first expecting a collapsed panel and then an
                // expanded one, so the panel ends in the state it started in.
                FrameworkUnitTestAssertion.Assert(!homepage.LeftPanel.IsDisplayed(),
                    "Fail: Left Panel is expanded even after clicking on the left panel switch icon.");
                homepage.ClickOnLeftPanelSwitchIcon();
                FrameworkUnitTestAssertion.Assert(homepage.LeftPanel.IsDisplayed(),
                    "Fail: Left Panel is not expanded even after clicking on the left panel switch icon.");
                // The notification icon also toggles: the first click should open the box and the
                // second should close it, which the negated check below confirms.
                homepage.TopBar.Header.ClickOnNotificationIcon();
                FrameworkUnitTestAssertion.Assert(homepage.TopBar.Header.HasNotification(10),
                    "Fail: Notification box is not displayed after clicking on the notification icon");
                homepage.TopBar.Header.ClickOnNotificationIcon();
                FrameworkUnitTestAssertion.Assert(!homepage.TopBar.Header.HasNotification(2),
                    "Fail: Notification box is still displayed after clicking on the notification icon for the second time inorder to close the notification box");
                #endregion

                #region Testing on Action logo
                #region Student User Case

                // Opens a second folder page that is used as the starting point for the
                // account-menu checks.
                homepage = new HomePage(driver, "eded9c5c-061c-11ea-97dc-902b34399dbf", "BasicPropertyTestPage");
                homepage.WaitForPortalSpinner();

                homepage.WaitUntilSpinnerGone();

                // The account icon opens a menu that is rebuilt each time, so a new
                // PortalActionsMenu is created after every click instead of reusing the old one.
                homepage.TopBar.Header.ClickOnAccountIcon();

                var portalActionBar = new PortalActionsMenu(driver);
                FrameworkUnitTestAssertion.Assert(portalActionBar.IsVisibleWithWait(5), "Fail: Action Menu is not displayed after clicking on Account Icon.");

                FrameworkUnitTestAssertion.Assert(portalActionBar.HasActionPresent("Settings", 5), "Fail : Settings action is not present on action menu");

                // The Settings action should navigate to the System > Settings folder; both the
                // report viewer there and the breadcrumb are checked.
                portalActionBar.ClickOnAction("Settings");

                var settings = homepage.GetComponentByID<ReportViewerPart>("11a0bcc1-8573-4f67-a8cc-d2307152bb6a");

                FrameworkUnitTestAssertion.Assert(settings.IsVisible, "Fail : Settings are not displayed after click on setting action");

                homepage.TopBar.NavigationBar.AssertBreadCrumbPath("System>Settings", "Correct path is not displayed on breadcrumb, after click on setting action.");

                homepage.TopBar.Header.ClickOnAccountIcon();

                portalActionBar = new PortalActionsMenu(driver);
                FrameworkUnitTestAssertion.Assert(portalActionBar.IsVisibleWithWait(5), "Fail: Action menu is not displayed after clicking on account icon.");

                FrameworkUnitTestAssertion.Assert(portalActionBar.HasActionPresent("Lock Portal", 5), "Fail : 'Lock Portal' action is not present on account action menu");

                // Locking the portal replaces the page with a login form that keeps the current
                // user name shown, which AssertUserName checks next.
                portalActionBar.ClickOnAction("Lock Portal");

                PortalLockLoginPage portalLockLoginPage = new PortalLockLoginPage(homepage);
                FrameworkUnitTestAssertion.Assert(portalLockLoginPage.IsPageDisplayed(5), "Fail : Login page is not displayed,when clicked on 'Lock Portal' account action.");

                portalLockLoginPage.AssertUserName("admin@portal.example", "Fail: Not getting expected username on portal lock login page");

                // A wrong password first: the lock screen should stay up and show a validation
                // message instead of unlocking.
                portalLockLoginPage.Password = "Invalid_Password";
                portalLockLoginPage.Login();

                // Wrapped again after the failed login, because the lock page was reloaded and the
                // earlier wrapper refers to the previous page.
                portalLockLoginPage = new PortalLockLoginPage(homepage);

                FrameworkUnitTestAssertion.Assert(portalLockLoginPage.IsPageDisplayed(5),
                    "Fail : Login page is not displayed again when providing invalid credentials on portal lock login page.");

                # region DecisionsIssue : 36702-After clicking on login button, Validation message is not displayed
                FrameworkUnitTestAssertion.Assert(portalLockLoginPage.GetValidationMessage() == "Invalid Username or Password",
                    "Fail : Not getting expected validation message, after invalid login on portal lock login page.");
                #endregion

                portalLockLoginPage.AssertUserName("admin@portal.example", "Fail: Not getting expected username on portal lock login page after invalid login");

                // The correct password for the default user, which should unlock and return to the
                // page that was open before locking.
                portalLockLoginPage.Password = "admin";
                portalLockLoginPage.Login();

                homepage.WaitForPortalSpinner(TimeSpan.FromSeconds(10));

                // Built from the driver alone, so the checks that follow read the page the browser
                // shows after unlocking.
                homepage = new HomePage(driver);

                // The breadcrumb should still read System > Settings, which shows that locking and
                // unlocking kept the user in place.
                homepage.TopBar.NavigationBar.AssertBreadCrumbPath("System>Settings", " correct path is not displayed on breadcrumb, when logged in after portal lock.");

                #region Studio Portal

                homepage.TopBar.Header.AssertTitle("DECISIONS STUDIO", "Fail: Studio Portal is not active");

                // In the studio portal the folder tree is expected to show system, designer and
                // non-designer folders alike; IsNodeVisible is called with true for each folder.
                bool isNodeVisible = homepage.LeftPanel.FolderTree.IsNodeVisible("System", true);
                FrameworkUnitTestAssertion.Assert(isNodeVisible, "Fail: 'System' folder is not visible on studio's folder tree .");

                isNodeVisible = homepage.LeftPanel.FolderTree.IsNodeVisible("Unit Tests", true);
                FrameworkUnitTestAssertion.Assert(isNodeVisible, "Fail: 'Unit Tests' designer project is not visible on studio's folder tree .");

                isNodeVisible = homepage.LeftPanel.FolderTree.IsNodeVisible("User Test Folder", true);
                FrameworkUnitTestAssertion.Assert(isNodeVisible, "Fail: 'User Test Folder' non-designer project is not visible on studio's folder tree .");
                #endregion

                #region Test folder Visibility on éUser Portal"
                // The user portal is expected to hide the designer project and the System folder
                // but keep the non-designer folder, so the first two checks expect false.
                homepage = WebTestsHelper.SwitchToUserPortal(homepage, driver);

                isNodeVisible = homepage.LeftPanel.FolderTree.IsNodeVisible("Unit Tests", true);
                FrameworkUnitTestAssertion.Assert(isNodeVisible == false, "Fail: 'Unit Tests' designer project is visible on portal's folder tree .");

                isNodeVisible = homepage.LeftPanel.FolderTree.IsNodeVisible("System", true);
                FrameworkUnitTestAssertion.Assert(isNodeVisible == false, "Fail: 'System' folder is visible on portal's folder tree .");

                isNodeVisible = homepage.LeftPanel.FolderTree.IsNodeVisible("User Test Folder", true);
                FrameworkUnitTestAssertion.Assert(isNodeVisible, "Fail: 'User Test Folder' is not visible on portal's folder tree.");

                // Switching back to the studio repeats the three studio checks, confirming that
                // visibility is restored and not stuck in the user-portal state.
                homepage = WebTestsHelper.SwitchToStudioPortal(homepage, driver);
                #endregion

                isNodeVisible = homepage.LeftPanel.FolderTree.IsNodeVisible("System", true);
                FrameworkUnitTestAssertion.Assert(isNodeVisible, "Fail: 'System' folder is not visible on studio's folder tree .");

                isNodeVisible = homepage.LeftPanel.FolderTree.IsNodeVisible("Unit Tests", true);
                FrameworkUnitTestAssertion.Assert(isNodeVisible, "Fail: 'Unit Tests' designer project is not visible on studio's folder tree .");

                isNodeVisible = homepage.LeftPanel.FolderTree.IsNodeVisible("User Test Folder", true);
                FrameworkUnitTestAssertion.Assert(isNodeVisible, "Fail: 'User Test Folder' non-designer project is not visible on studio's folder tree .");

                // The About action opens a dialog titled System Information, which is closed again
                // so later clicks reach the top bar.
                homepage.TopBar.Header.ClickOnAccountIcon();
                portalActionBar = new PortalActionsMenu(driver);

                FrameworkUnitTestAssertion.Assert(portalActionBar.HasActionPresent("About", 5), "Fail : About action is not present on action menu");

                portalActionBar.ClickOnAction("About");

                var dialog = new ActionHandlerDialog(homepage, "System Information");
                FrameworkUnitTestAssertion.Assert(dialog.IsDialogDisplayed(), "Fail : 'System Information' dialog not displayed");
                dialog.Close();

                #region BeginTesting_portalActionBar_Settings
                #region Change Slogan and check effect on (LoginPage, HomePage)
                // Starts as null so the finally block has a value to write back even when reading
                // the current slogan fails.
                string original = null;
                const string NEW_VALUE = "DECISIONS DECISIONS DECISIONS";
                try
                {
                    original = Portalsettings.SloganText;
                    // Saved on the server before the browser switches portals, so the user portal
                    // that loads next reads the new slogan.
                    Portalsettings.SloganText = NEW_VALUE;
                    ModuleSettingsAccessor<PortalSettings>.SaveSettings();

                    homepage.TopBar.Header.ClickOnAccountIcon();

                    portalActionBar = new PortalActionsMenu(driver);
                    FrameworkUnitTestAssertion.Assert(portalActionBar.IsVisibleWithWait(5), "Fail: Action menu is not displayed after clicking on account icon.");

                    FrameworkUnitTestAssertion.Assert(portalActionBar.HasActionPresent("Switch to Portal", 5), "Fail : 'Switch to Portal' action is not present on account action menu");

                    // Switching to the user portal reloads the page, so the header below is read
                    // from a fresh HomePage wrapper and should show the saved slogan as its title
                    // text.
                    portalActionBar.ClickOnAction("Switch to Portal");

                    homepage.WaitUntilSpinnerGone();
                    homepage = new HomePage(driver);
                    FrameworkUnitTestAssertion.Assert(homepage.TopBar.Header.TitleText == NEW_VALUE, "Fail: Slogan text does not matched, expected sloganText as " +
                        $"'{NEW_VALUE}' but getting '{homepage.TopBar.Header.TitleText}'");



                }
                finally
                {
                    // Puts the slogan back and saves it whether or not the assertion above passed,
                    // so other tests see the original title.
                    Portalsettings.SloganText = original;
                    ModuleSettingsAccessor<PortalSettings>.SaveSettings();
                }
                #endregion
                #region Restore_before_Execution_Settings
                // Opens the About dialog once more after restoring the slogan, confirming that the
                // account menu still works on the user portal the browser is now on.
                homepage.TopBar.Header.ClickOnAccountIcon();

                portalActionBar = new PortalActionsMenu(driver);

                FrameworkUnitTestAssertion.Assert(portalActionBar.HasActionPresent("About", 5), "Fail : About action is not present on action menu");

                portalActionBar.ClickOnAction("About");

                dialog = new ActionHandlerDialog(homepage, "System Information");
                FrameworkUnitTestAssertion.Assert(dialog.IsDialogDisplayed(), "Fail : 'System Information' dialog not displayed");
                dialog.Close();
                #endregion
                #endregion
                #region End_Checking_functionality_of_(Log out)_.
                // Ends the session through the account menu; the LoginPage check confirms that
                // logout leaves the user on the login form.
                homepage.TopBar.Header.ClickOnAccountIcon();

                portalActionBar = new PortalActionsMenu(driver);

                FrameworkUnitTestAssertion.Assert(portalActionBar.HasActionPresent("Logout", 5), "Fail : Logout action is not present on action menu");

                portalActionBar.ClickOnAction("Logout");

                LoginPage loginPage = new LoginPage(homepage);
                FrameworkUnitTestAssertion.Assert(loginPage.IsPageDisplayed(5), "Fail : Login page is not displayed,when clicked on 'logout' portal action.");
                #endregion
                #endregion
                #endregion
            });
        }

        /// <summary>
        /// Test Case 30614- Top Bar - Chrome Option
        /// 
        /// Verify the Chrome Option in the URL 
        /// 1. Check the page opened with ch=0 where Chrome Setting is set to No Chrome Option
        /// 2. Check the page opened with ch=1 where Chrome Setting is set to Small Decision Logo
        /// 3. Check the page opened with ch=2 where Chrome Setting is set to Top Bar Only
        /// 4. Check the page opened with ch=3 where Chrome Setting is set to Top Bar, Folder Treeview Collapsed
        /// 5. Check the page opened with ch=4 where Chrome Setting is set to No Top Bar, Folder Tree Expanded
        /// 6. Check the page opened with ch=5 where Chrome Setting is set to No Top Bar, Folder Treeview Collapsed
        /// </summary>
        [Test]
        public void ChromeOptionsTest()
        {
            // Opens the same folder and List page six times with explicit credentials, each time
            // with a different ChromeSetting, and checks which of header, breadcrumb, left panel
            // and portal action bar are shown.
            WebTestRunner.RunTest(driver =>
            {
                // NoChromeOption: all four regions are expected hidden, including the portal
                // action bar.
                var options = new HomePageOptions { FolderId = "43a5b706-3f49-11e4-bee1-902b3460db21", PageName = "List", UserId = "admin@portal.example", Password = "admin", ChromeOption = ChromeSetting.NoChromeOption };
                HomePage homePage = new HomePage(driver, options);
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));

                FrameworkUnitTestAssertion.Assert(!homePage.TopBar.Header.IsDisplayed(), "Fail: Portal Header is Loaded even after chrome option is off");
                FrameworkUnitTestAssertion.Assert(!homePage.TopBar.NavigationBar.IsDisplayed(), "Fail: BreadCrumb is Loaded even after chrome option is off");
                FrameworkUnitTestAssertion.Assert(!homePage.LeftPanel.IsDisplayed(), "Fail: Left Panel is Loaded even after chrome option is off");
                PortalActionsBar portalActionbar = new PortalActionsBar(homePage);
                FrameworkUnitTestAssertion.Assert(!portalActionbar.IsDisplayed(5), "Fail: When chrome option is off, expected portal action bar to be hidden but it's visible.");

                // The small-logo setting: only the header and the portal action bar are expected;
                // the breadcrumb and left panel stay hidden.
                options = new HomePageOptions { FolderId = "43a5b706-3f49-11e4-bee1-902b3460db21", PageName = "List", UserId = "admin@portal.example", Password = "admin", ChromeOption = ChromeSetting.SmallDecisionsLogo };
                homePage = new HomePage(driver, options);
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));

                FrameworkUnitTestAssertion.Assert(homePage.TopBar.Header.IsDisplayed(), "Fail: Portal Header is not displayed even after chrome option is Small");
                FrameworkUnitTestAssertion.Assert(!homePage.TopBar.NavigationBar.IsDisplayed(), "Fail: BreadCrumb is Loaded even after chrome option is Small");
                FrameworkUnitTestAssertion.Assert(!homePage.LeftPanel.IsDisplayed(), "Fail: Left Panel is Loaded even after chrome option is Small");
                portalActionbar = new PortalActionsBar(homePage);
                FrameworkUnitTestAssertion.Assert(portalActionbar.IsDisplayed(5), "Fail: When chrome option is Small, expected portal action bar to be visible but it's hidden.");

                // TopBarOnly: header and breadcrumb shown, left panel hidden, action bar shown.
                options = new HomePageOptions { FolderId = "43a5b706-3f49-11e4-bee1-902b3460db21", PageName = "List", UserId = "admin@portal.example", Password = "admin", ChromeOption = ChromeSetting.TopBarOnly };
                homePage = new HomePage(driver, options);
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));

                FrameworkUnitTestAssertion.Assert(homePage.TopBar.Header.IsDisplayed(), "Fail: Portal Header is not displayed even after chrome option is TopBarOnly");
                FrameworkUnitTestAssertion.Assert(homePage.TopBar.NavigationBar.IsDisplayed(), "Fail: BreadCrumb is not displayed even after chrome option is TopBarOnly");
                FrameworkUnitTestAssertion.Assert(!homePage.LeftPanel.IsDisplayed(), "Fail: Left Panel is Loaded even after chrome option is TopBarOnly");
                portalActionbar = new PortalActionsBar(homePage);
                FrameworkUnitTestAssertion.Assert(portalActionbar.IsDisplayed(5) , "Fail: When chrome option is Small, expected portal action bar to be visible but it's hidden.");

                // TopBarFolderTreeCollapsed: same visible regions as TopBarOnly; here the hidden
                // left panel is expected because the tree starts collapsed.
                options = new HomePageOptions { FolderId = "43a5b706-3f49-11e4-bee1-902b3460db21", PageName = "List", UserId = "admin@portal.example", Password = "admin", ChromeOption = ChromeSetting.TopBarFolderTreeCollapsed };
                homePage = new HomePage(driver, options);
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));

                FrameworkUnitTestAssertion.Assert(homePage.TopBar.Header.IsDisplayed(), "Fail: Portal Header is not displayed even after chrome option is TopBarFolderTreeCollapsed");
                FrameworkUnitTestAssertion.Assert(homePage.TopBar.NavigationBar.IsDisplayed(), "Fail: BreadCrumb is not displayed even after chrome option is TopBarFolderTreeCollapsed");
                FrameworkUnitTestAssertion.Assert(!homePage.LeftPanel.IsDisplayed(), "Fail: Left Panel is not collapsed even after chrome option is TopBarFolderTreeCollapsed");
                portalActionbar = new PortalActionsBar(homePage);
                FrameworkUnitTestAssertion.Assert(portalActionbar.IsDisplayed(5), "Fail: When chrome option is TopBarFolderTreeCollapsed, expected portal action bar to be visible but it's hidden.");

                // NoTopBarHasFolderTree: header and breadcrumb hidden, left panel expanded, action
                // bar still shown.
                options = new HomePageOptions { FolderId = "43a5b706-3f49-11e4-bee1-902b3460db21", PageName = "List", UserId = "admin@portal.example", Password = "admin", ChromeOption = ChromeSetting.NoTopBarHasFolderTree };
                homePage = new HomePage(driver, options);
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));

                FrameworkUnitTestAssertion.Assert(!homePage.TopBar.Header.IsDisplayed(), "Fail: Portal Header is loaded even after chrome option is NoTopBarHasFolderTree");
                FrameworkUnitTestAssertion.Assert(!homePage.TopBar.NavigationBar.IsDisplayed(), "Fail: BreadCrumb is loaded even after chrome option is NoTopBarHasFolderTree");
                FrameworkUnitTestAssertion.Assert(homePage.LeftPanel.IsDisplayed(), "Fail: Left Panel is not expanded even after chrome option is NoTopBarHasFolderTree");
                portalActionbar = new PortalActionsBar(homePage);
                FrameworkUnitTestAssertion.Assert(portalActionbar.IsDisplayed(5), "Fail: When chrome option is NoTopBarHasFolderTree, expected portal action bar to be visible but it's hidden.");

                // With no top bar, the toggle is reached from the portal action bar; the panel
                // starts expanded here, so the first click should collapse it.
                homePage.ClickOnLeftPanelSwitchIcon();
                FrameworkUnitTestAssertion.Assert(!homePage.LeftPanel.IsDisplayed(), "Fail: Left Panel is expanded even after it was collapsed by clicking on Toggle button present on portal action bar");

                homePage.ClickOnLeftPanelSwitchIcon();
                FrameworkUnitTestAssertion.Assert(homePage.LeftPanel.IsDisplayed(), "Fail: Left Panel is collapsed even after it was expanded by clicking on Toggle button present on portal action bar");

                // NoTopBarFolderTreeCollapsed: every top-bar region hidden and the panel
                // collapsed, with only the action bar shown.
                options = new HomePageOptions { FolderId = "43a5b706-3f49-11e4-bee1-902b3460db21", PageName = "List", UserId = "admin@portal.example", Password = "admin", ChromeOption = ChromeSetting.NoTopBarFolderTreeCollapsed };
                homePage = new HomePage(driver, options);
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));

                FrameworkUnitTestAssertion.Assert(!homePage.TopBar.Header.IsDisplayed(), "Fail: Portal Header is loaded even after chrome option is NoTopBarFolderTreeCollapsed");
                FrameworkUnitTestAssertion.Assert(!homePage.TopBar.NavigationBar.IsDisplayed(), "Fail: BreadCrumb is loaded even after chrome option is NoTopBarFolderTreeCollapsed");
                FrameworkUnitTestAssertion.Assert(!homePage.LeftPanel.IsDisplayed(), "Fail: Left Panel is not collapsed even after chrome option is NoTopBarFolderTreeCollapsed");
                portalActionbar = new PortalActionsBar(homePage);
                FrameworkUnitTestAssertion.Assert(portalActionbar.IsDisplayed(5), "Fail: When chrome option is NoTopBarFolderTreeCollapsed, expected portal action bar to be visible but it's hidden.");

                // The panel starts collapsed in this mode, so the toggle checks run in the
                // opposite order: expand first, then collapse.
                homePage.ClickOnLeftPanelSwitchIcon();
                FrameworkUnitTestAssertion.Assert(homePage.LeftPanel.IsDisplayed(), "Fail: Left Panel is collapsed even after it was expanded by clicking on Toggle button present on portal action bar");

                homePage.ClickOnLeftPanelSwitchIcon();
                FrameworkUnitTestAssertion.Assert(!homePage.LeftPanel.IsDisplayed(), "Fail: Left Panel is expanded even after it was collapsed by clicking on Toggle button present on portal action bar");
            });
        }


        /// <summary>
        /// Test Case : Portal Search Bar
        /// Test 1 -  Top Bar - Search - Initial State
        /// Test 2 -  Top Bar - Search - Query with Results
        /// 1. Check if, 'Press Enter to Search' watermark is displayed. 
        /// 2. Check if, tool tip with relevant search result is displayed. 
        /// Test 3 -  Top Bar - Search - Choose a Designer
        /// Test 4 -  Top Bar - Search - Query with No Results
        /// 1. Check tool tip which displays 'No Results Found'
        /// Test 6 -  Portal Bar - Search - Query with Folder Results
        /// 1. Fetch the result and navigate on the folder from search.
        /// 2. Check first row pointed folder displayed on breadcrumb.
        /// 3. Check selected folder on the left panel.
        /// 4. Check row pointed folder data present in the report viewer(of selected folder) on right panel.
        /// Test 7 -  Portal Bar - Reset Search
        /// 7.1 Perform Search operation
        /// 7.7 After Enter keyboard key, check if suggestion list is displayed.
        /// 7.8 Check if the value inserted in the search box is displayed
        /// 7.14 After clicking on outside the  search field , if  search text field is empty.
        /// 7.15 After clicking on outside the search field , if  the result suggestion list is hidden.
        /// </summary>
        [Test]
        public void PortalSearchBar()
        {
            #region Test_data_Utility
            // The child folder name is wrapped in double quotes and full of punctuation; both
            // names go to AddFolder, which creates the folder before the browser session starts.
            string apc_Parent = "FOLDER_WITH_SPECIAL_CHAR", apc_Child = "\"@Designer-Folder, __$pecial-Char.*+%(){}[]|;=~`^?!\"";
            // Server-side folder creation done outside the runner, so it exists for the whole
            // browser session.
            Folder test_folder = WebTestsHelper.AddFolder(apc_Child, apc_Parent);

            #endregion
            // The try wraps the whole browser run, so the folder is deleted even when RunTest
            // throws.
            try
            {
                WebTestRunner.RunTest(driver =>
                {
                    #region Test_Case_72003:_Top_Bar_-_Search_-_Initial_State
                    // Starts from a folder's List page and checks that its report grid loads
                    // before the search box is used.
                    HomePage homePage = new HomePage(driver, "43a5b706-3f49-11e4-bee1-902b3460db21", "List");
                    homePage.WaitForPortalSpinner();

                    var reportPart = homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
                    reportPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    FrameworkUnitTestAssertion.Assert(reportPart.ReportViewer.IsReportViewerPartLoaded(), " Report viewer does not loaded report not loaded");
                    FrameworkUnitTestAssertion.Assert(reportPart.ReportViewer.GridView.IsViewLoaded(), "Report not loaded with Grid View");


                    // 52484. Check the search field is present in the top navigation area and the search field is empty.
                    SearchBox searchBox = homePage.TopBar.Header.SearchBar;
                    // Before the box is focused, its watermark is expected to be empty.
                    FrameworkUnitTestAssertion.Assert(searchBox.Watermark == String.Empty,
                        $"No watermark is expected when search box is not active but getting: '{searchBox.Watermark}'.");
                    // The first Enter() is on an empty box; the assertions after it expect the box
                    // to be active and to show the Press Enter to Search watermark.
                    searchBox.Enter();

                    // 52485. Check if the search field is focused after clicking on it, 'Press Enter to Search' watermark is displayed.
                    FrameworkUnitTestAssertion.Assert(searchBox.IsActiveWithWait(), "Fail: Search box is not active.");
                    FrameworkUnitTestAssertion.Assert(searchBox.Watermark == "Press Enter to Search",
                        $"Watermark is not displayed when search box is empty. Expected watermark: 'Press Enter to Search' but getting: '{searchBox.Watermark}'.");
                    #endregion
                    #region Test_Case_72004:_Top_Bar_-_Search_-_Query_with_Results
                    // 57109. Check a suggestion list from a valid search query.
                    searchBox.Text = "Report";
                    // Text alone does not open suggestions (checked later in the reset section);
                    // Enter() runs the search.
                    searchBox.Enter();

                    // 57111. Check for the individual share suggestion list only.
                    FrameworkUnitTestAssertion.Assert(searchBox.SuggestionList.IsSuggestionListOpen, "Fail: Suggestion list does not displayed, when clicked on search icon.");
                    // Waits for the search to finish loading before checking that the listed items
                    // match the query, so an empty list seen mid-load does not count as a result.
                    searchBox.SuggestionList.WaitForSearchLoading();
                    searchBox.SuggestionList.AssertSuggetionListItems("Report");

                    #endregion
                    #region Test_Case_72005:_Top_Bar_-_Search_-_Choose_a_Designer
                    // Remove() clears the box between queries, so each search starts from empty
                    // text.
                    searchBox.Remove();

                    // 57112. Choose a designer from the suggestion list
                    searchBox.Text = "CompactMergeEditor";
                    // The item is then opened by right-click: ContextClickOnListItem opens a
                    // ContextMenu, and its Create Flow action should open the matching dialog.
                    searchBox.Enter();
                    FrameworkUnitTestAssertion.Assert(searchBox.SuggestionList.IsSuggestionListOpen,
                        "Fail: Suggestion list does not displayed, when clicked on search icon.");
                    FrameworkUnitTestAssertion.Assert(searchBox.SuggestionList.HasItemInList("CompactMergeEditor"),
                        "Fail: Suggestion list does not displayed with 'CompactMergeEditor' item, when searching for CompactMergeEditor text.");
                    searchBox.SuggestionList.ContextClickOnListItem("CompactMergeEditor");
                    var actionMenu = new ContextMenu(driver);
                    FrameworkUnitTestAssertion.Assert(actionMenu.IsVisibleWithWait(5), "Fail: action menu is not displayed, when context click on CompactMergeEditor item.");
                    actionMenu.ClickOnAction("Create Flow");
                    homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(10));
                    // The Create Flow dialog is only checked for appearing and is then closed
                    // without submitting, so the test does not go on to fill in the form.
                    var dialog = new PropertyGridDialog(homePage, "Create Flow",true, true);
                    dialog.Close();

                    #endregion
                    #region Test_Case_72006:_Top_Bar_-_Search_-_Query_with_No_Results
                    // 57113. Search a query with no results
                    searchBox.Text = "abc123";
                    // The value is read back before searching, to confirm the text was typed into
                    // the box unchanged.
                    FrameworkUnitTestAssertion.Assert(searchBox.Text == "abc123", $"Fail: Search box value does not matched, Expected 'abc123', but getting '{searchBox.Text}'.");
                    searchBox.Enter();
                    FrameworkUnitTestAssertion.Assert(searchBox.SuggestionList.IsSuggestionListOpen, "Fail: Suggestion list does not displayed, when clicked on search icon.");
                    FrameworkUnitTestAssertion.Assert(searchBox.SuggestionList.IsNoResultFoundDisplayed(),
                        "Fail: Suggestion list does not displayed with 'No Result Found' item, when searching for invalid text.");

                    #endregion
                    #region Test_Cases_72008_72014:_Front_End_Login_-_Top_Bar_-_Search_and_72007_-_Portal_Bar_-_Search_-_Query_with_Folder_Results
                    // 57239. Clear search box, on the home page.
                    searchBox.Remove();
                    // Clearing is checked here because every later section expects to start from
                    // an empty box.
                    FrameworkUnitTestAssertion.Assert(searchBox.Text == String.Empty, $"Fail: Search box value does not get cleared. Expected empty value getting '{searchBox.Text}'");
                    #region "Test 1 - Listeners for link click"
                    // Check users go to different locations when they click on different confirmed tentative search
                    #region Select_view_tab_which_doesnt_have_any_relevant_listener
                    // 57241. Assign the appropriate listeners, and check the redirect locations

                    // Click on the (view) tab,and check value
                    {
                        // Search the text and get the searched value.
                        searchBox.Text = "CompactMergeEditor";
                        // This section searches with a raw Enter keystroke (SendKey with the
                        // Selenium Keys.Enter key) instead of the Enter() helper, then opens the
                        // suggestion by a plain click.
                        FrameworkUnitTestAssertion.Assert(searchBox.Text == "CompactMergeEditor", $"Fail: Search box value does not matched, Expected 'CompactMergeEditor', but getting '{searchBox.Text}'.");
                        searchBox.SendKey(Keys.Enter);
                        FrameworkUnitTestAssertion.Assert(searchBox.SuggestionList.IsSuggestionListOpen, "Fail: Suggestion tool tip does not visible after searching the text.");

                        // A left click on the suggestion navigates to the matching item's
                        // location; the report viewer there is re-queried and its first Name cell
                        // is compared below.
                        searchBox.SuggestionList.ClickOnListItem("CompactMergeEditor");

                        homePage.WaitUntilSpinnerGone();

                        reportPart = homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
                        reportPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                        FrameworkUnitTestAssertion.Assert(reportPart.ReportViewer.IsReportViewerPartLoaded(), " Report viewer does not loaded report not loaded");
                        FrameworkUnitTestAssertion.Assert(reportPart.ReportViewer.GridView.IsViewLoaded(), "Report not loaded with Grid View");
                        // The row index is passed as the string "0" and the first grid page as 0;
                        // the expected first Name is BasicTestFlow.
                        FrameworkUnitTestAssertion.Assert(reportPart.ReportViewer.GridView.GetCellValue("0", "Name", 0, true) == "BasicTestFlow",
                            $"Fail: Expected value for Name Column does not match, Expected: 'Basic Flow' but Getting: '{ reportPart.ReportViewer.GridView.GetCellValue("0", "Name", 0, true)}'");


                    }
                    #endregion
                    #region Chick_on_Navigation_to_Folder_Via_Search_Box
                    {
                        searchBox.Remove();
                        FrameworkUnitTestAssertion.Assert(searchBox.Text == String.Empty, $"Fail: Search box value does not get cleared. Expected empty value getting '{searchBox.Text}'");
                        searchBox.Text = "Administration";
                        FrameworkUnitTestAssertion.Assert(searchBox.Text == "Administration", $"Fail: Search box value does not matched, Expected 'Administration', but getting '{searchBox.Text}'.");
                        searchBox.SendKey(Keys.Enter);
                        FrameworkUnitTestAssertion.Assert(searchBox.SuggestionList.IsSuggestionListOpen, "Fail: Suggestion tool tip does not visible after searching the text.");
                        // Choosing a folder suggestion should open that folder; the checks after
                        // it confirm the breadcrumb, the folder tree node and the report viewer of
                        // the opened folder.
                        searchBox.SuggestionList.ClickOnListItem("Administration");

                        homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));

                        // Validate whether the record follows the requested route.
                        reportPart = homePage.GetComponentByID<ReportViewerPart>("00614712-c614-4e46-91b8-61118e56033a");
                        reportPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                        FrameworkUnitTestAssertion.Assert(reportPart.ReportViewer.IsReportViewerPartLoaded(), " Report viewer does not loaded report not loaded");
                        FrameworkUnitTestAssertion.Assert(reportPart.ReportViewer.GridView.IsViewLoaded(), "Report not loaded with Grid View");


                        #region "Validate folder and data after traversing folder from search box."
                        {
                            // verify the folder on the bread crumb.
                            string expectedPath = "System>Administration";
                            //  DecisionsIssue: #52543-After Clicking on Search Tooltip, Breadcrumb is not updated-Edge- Project Default , Other Default folders
                            homePage.TopBar.NavigationBar.AssertBreadCrumbPath(expectedPath, "Correct Path is not displayed on BreadCrumb, when navigating on 'Administration' folder.");

                            // verify the left panel
                            FrameworkUnitTestAssertion.Assert(homePage.LeftPanel.FolderTree.IsNodeVisible("Administration", true), " 'Administration' folder is not visible after click on it.");

                            // Select node on the folder tree
                            FrameworkUnitTestAssertion.Assert(homePage.LeftPanel.FolderTree.SelectedNode == "Administration",
                                "Fail: Selected node value does not matched. Expected is 'Administration', Actual is " + homePage.LeftPanel.FolderTree.SelectedNode);
                        }
                        #endregion
                    }
                    #endregion
                    #region Check_If_search_box_automatically_resets
                    {
                        // Reset check: the box is cleared and filled with a long item name before
                        // an outside click is made.
                        searchBox.Remove();
                        FrameworkUnitTestAssertion.Assert(searchBox.Text == String.Empty, $"Fail: Search box value does not get cleared. Expected empty value getting '{searchBox.Text}'");

                        string searchText = "ReportWithSpecificSortValuesUsingCSVDataSource-NestedSorting";
                        searchBox.Text = searchText;
                        FrameworkUnitTestAssertion.Assert(searchBox.Text == searchText, $"Fail: Search box value does not matched, Expected '{searchText}', but getting '{searchBox.Text}'.");
                        // Typing alone must not open the suggestion list; only the following
                        // Enter() should open it.
                        FrameworkUnitTestAssertion.Assert(!searchBox.SuggestionList.IsSuggestionListOpen, "Fail: Suggestion list is displayed when providing value on it even when Enter key was not pressed.");
                        searchBox.Enter();
                        FrameworkUnitTestAssertion.Assert(searchBox.SuggestionList.IsSuggestionListOpen, "Fail: Suggestion list does not displayed, when clicked on search icon.");

                        // Reset the search box.
                        homePage.TopBar.Header.ClickOnTheLogo();
                        // Clicking the header logo counts as a click outside the box: both the
                        // text and the open suggestion list are expected to be cleared.
                        FrameworkUnitTestAssertion.Assert(searchBox.Text == String.Empty, $"Fail: Search box value does not get cleared when searching on the box and clicking outside. Expected empty value getting '{searchBox.Text}'");
                        FrameworkUnitTestAssertion.Assert(!searchBox.SuggestionList.IsSuggestionListOpen, $"Fail: Suggestion list is still displayed even after clicking outside of the portal search box.");
                    }
                    #endregion
                    #endregion
                    #endregion

                });
            }
            finally
            {
                // Delete child and parent after execution.
                WebTestsHelper.DeleteFolderById(apc_Parent);
            }


        }

        /// <summary>
        /// 47383. Verify change Password under Person/Settings menu
        /// 1. Navigate to User Portal.
        /// 2. Click on account icon which is present at far right of top black bar.
        /// 3. Click on Change Password link/  Check if Popup appears with Change Password options. and check the functioning of change password.
        /// 4. Log out and login to the portal from User portal with new password.
        /// 5. Switch to studio portal and check the functioning of change password on studio portal.
        /// </summary>
        [Test]
        public void ChangePasswordActionTest()
        {
            // Changes a new administrator's password twice: first on the user portal under the
            // current password policy, then on the studio portal after a stricter policy is saved,
            // logging out and back in after each change to prove the old password is refused.
            WebTestRunner.RunTest(driver =>
            {
                #region Test_data_Utility
                // Create new account(means new user) and add it to 'ADMINISTRATORS'.
                Account acc = Helpers.GetNewAccount();
                // The current user context is used both to look up the ADMINISTRATORS group and to
                // add the new account to it.
                AbstractUserContext aum = UserContextHolder.GetCurrent();
                Group group = GroupService.Instance.GetByGroupName(aum, "ADMINISTRATORS");
                AccountService.Instance.AddAccountToGroups(aum, acc.AccountID, new string[] { group.GroupId });

                // Get portal settings.
                var portalSetting = ModuleSettingsAccessor<PortalSettings>.GetSettings();
                // Save the original value.
                int minPasswordChars = portalSetting.MinPasswordChars;
                // The original policy values are captured before the try, so the finally block can
                // always restore them, even though the test saves a stricter policy mid-run.
                bool upperLowerCase = portalSetting.IsUpperLowerCase;
                bool symbole = portalSetting.IsSymbole;
                bool number = portalSetting.IsNumber;
                #endregion
                try
                {
                    // Get Test user account details.
                    string userName = acc.EmailAddress;
                    // The account's current password, used both to log in and as the correct Old
                    // Password in the first dialog.
                    string currentPassword = acc.GetPassword(acc);

                    // Navigate to User Portal.
                    HomePage homePage = new HomePage(driver, new HomePageOptions { UserId = userName, Password = currentPassword, IsUserPortal = true });
                    homePage.WaitForPortalSpinner();

                    // The options set IsUserPortal, so the title here is expected to be the
                    // user-portal one and not the studio one.
                    homePage.TopBar.Header.AssertTitle("DECISIONS", "Fail: Not navigated to User Portal", 10);
                    // Open action menu by clicking on the account icon on the user portal.
                    homePage.TopBar.Header.ClickOnAccountIcon();
                    var portalActionsMenu = new PortalActionsMenu(driver);

                    FrameworkUnitTestAssertion.Assert(portalActionsMenu.IsVisibleWithWait(2),
                       "Fail: Portal action menu is not displayed after clicking on the Account icon on the user portal.");
                    // Check user name
                    string user = portalActionsMenu.UserName;
                    // The account menu shows the signed-in user's name, which must match the new
                    // account's email address.
                    FrameworkUnitTestAssertion.Assert(user == userName, $"Fail: Correct user name is not displayed on the portal action menu on user portal, expected '{userName}', but getting '{user}'.");

                    // Check action presence.
                    FrameworkUnitTestAssertion.Assert(portalActionsMenu.HasActionPresent("Change Password"), "Fail: 'Change Password' action is not present on the portal action menu on user portal");

                    // Click on action.
                    portalActionsMenu.ClickOnAction("Change Password");
                    // The dialog is opened by its title; IsColumnPropertyEditorDialog is set
                    // before any editor lookup on its property grid.
                    PropertyGridDialog dialog = new PropertyGridDialog(homePage, "Change Password", true, true);
                    dialog.IsColumnPropertyEditorDialog = true;
                    // Check category is not displayed, When panel itself has only one category.
                    FrameworkUnitTestAssertion.Assert(!dialog.PropertyGrid.HasEditorByPath("[Change Password]"), "Fail: 'Change Password' category is displayed on the 'Change Password' property grid dialog on User Portal, when the whole property grid panel has only one category.");


                    // Editors are looked up by their visible label, so renaming a field label in
                    // the dialog breaks these lookups.
                    PasswordTextModeEditor textModeEditor = dialog.PropertyGrid.GetEditorByDataLabel<PasswordTextModeEditor>("Old Password");

                    // Check, Invalid old password validation.
                    textModeEditor.Text = "BCA";
                    // Old Password is checked against the real password, so an arbitrary value
                    // should raise the Invalid Old Password message; the field is cleared before
                    // the real value is typed.
                    FrameworkUnitTestAssertion.Assert(textModeEditor.Validation.HasValidationWithMessage("Invalid Old Password"),
                        "Fail: Correct validation is not displayed on the 'Old Password' field when entering wrong password.");
                    textModeEditor.Clear();

                    // Check, Valid old password, should remove old password validation from the 'Old Password' field.
                    textModeEditor.Text = currentPassword;
                    // Entering the real password should remove the earlier validation; the check
                    // waits up to five seconds for it to disappear.
                    FrameworkUnitTestAssertion.Assert(textModeEditor.Validation.WaitUntilAllValidationsGone(5), "Fail: After entering correct old password, 'Old Password' field still has validation.");


                    PasswordTextModeEditor newPasswordEditor = dialog.PropertyGrid.GetEditorByDataLabel<PasswordTextModeEditor>("New Password");
                    // The new password is only the short value "abc", and the check expects no
                    // validation under the policy saved at this point.
                    newPasswordEditor.Text = "abc";
                    FrameworkUnitTestAssertion.Assert(newPasswordEditor.Validation.WaitUntilAllValidationsGone(5), "Fail: After entering value, 'New Password' field still has validation.");


                    PasswordTextModeEditor reenterPasswordEditor = dialog.PropertyGrid.GetEditorByDataLabel<PasswordTextModeEditor>("Re-Enter Password");
                    // A differing re-entry should raise the mismatch message on the Re-Enter
                    // Password field.
                    reenterPasswordEditor.Text = "abc123";
                    FrameworkUnitTestAssertion.Assert(reenterPasswordEditor.Validation.HasValidationWithMessage("New Password don't match"),
                        "Fail: Correct validation is not displayed on the 'Re-Enter Password' field  when entering wrong value .");

                    // Check, After entering correct value, validation got removed.
                    reenterPasswordEditor.Clear();
                    // The field is cleared before typing the matching value, and Tabout moves
                    // focus away so the check runs before the wait for the message to disappear.
                    reenterPasswordEditor.Text = "abc";
                    reenterPasswordEditor.Tabout();
                    FrameworkUnitTestAssertion.Assert(reenterPasswordEditor.Validation.WaitUntilAllValidationsGone(5),
                        "Fail: After entering correct value, 'Re-Enter Password' field still has validation.");

                    // Submitting changes the password to "abc"; the dialog closing is the sign
                    // that the change was accepted.
                    dialog.SubmitValueOnPropertyGrid();
                    // Check whether clicking on submit button closes the dialog or not.
                    FrameworkUnitTestAssertion.Assert(dialog.IsDialogClosed(), "Fail: 'Change Password' dialog does not get closed after clicking on 'Change Password' button.");

                    // Log out
                    homePage.TopBar.Header.ClickOnAccountIcon();
                    portalActionsMenu = new PortalActionsMenu(driver);
                    FrameworkUnitTestAssertion.Assert(portalActionsMenu.IsVisibleWithWait(2), "Fail: Portal action menu is not displayed after clicking on the Account icon on the user portal.");
                    portalActionsMenu.ClickOnAction("Logout");
                    LoginPage loginPage = new LoginPage(homePage);
                    FrameworkUnitTestAssertion.Assert(loginPage.IsPageDisplayed(5), "Fail : Login page is not displayed, when clicked on 'logout' portal action on the user portal.");

                    // Login with old password.
                    loginPage.UserName = userName;
                    // After the change, the original password should be refused with the Invalid
                    // Username or Password message.
                    loginPage.Password = currentPassword;
                    loginPage.Login();

                    // Check whether we get Invalid Username or Password, after login with wrong password.
                    FrameworkUnitTestAssertion.Assert(loginPage.GetValidationMessage() == "Invalid Username or Password",
                        "Fail : Not getting expected validation message,when providing old password on login page for user whose password is changed.");

                    // Login with new password.
                    loginPage.Password = "abc";
                    // "abc" is now the valid password and should log the user back in.
                    loginPage.Login();

                    homePage.WaitForPortalSpinner();

                    // The stricter policy is saved only after the first change and login, so it
                    // applies to the studio-portal change that follows: at least five characters,
                    // mixed case, a symbol and a number.
                    portalSetting.MinPasswordChars = 5;
                    portalSetting.IsUpperLowerCase = true;
                    portalSetting.IsSymbole = true;
                    portalSetting.IsNumber = true;
                    ModuleSettingsAccessor<PortalSettings>.SaveSettings();

                    // The same session is switched to the studio portal, where the Change Password
                    // action is checked again.
                    homePage = WebTestsHelper.SwitchToStudioPortal(homePage, driver);

                    // Open action menu by clicking on the account icon on the user portal.
                    homePage.TopBar.Header.ClickOnAccountIcon();
                    portalActionsMenu = new PortalActionsMenu(driver);
                    FrameworkUnitTestAssertion.Assert(portalActionsMenu.IsVisibleWithWait(2), "Fail: Portal action menu is not displayed after clicking on the Account icon on the studio portal.");

                    // Check user name
                    user = portalActionsMenu.UserName;
                    FrameworkUnitTestAssertion.Assert(user == userName, $"Fail: Correct user name is not displayed on the portal action menu on studio portal, expected '{userName}', but getting '{user}'.");

                    // Check action presence.
                    FrameworkUnitTestAssertion.Assert(portalActionsMenu.HasActionPresent("Change Password"), "Fail: 'Change Password' action is not present on the portal action menu on studio portal");

                    // Click on action.
                    portalActionsMenu.ClickOnAction("Change Password");

                    dialog = new PropertyGridDialog(homePage, "Change Password", true, true);
                    dialog.IsColumnPropertyEditorDialog = true;
                    // Check category is not displayed, When panel itself has only one category.
                    FrameworkUnitTestAssertion.Assert(!dialog.PropertyGrid.HasEditorByPath("[Change Password]"), "Fail: 'Change Password' category is displayed on the 'Change Password' property grid dialog on studio Portal, when the whole property grid panel has only one category.");

                    textModeEditor = dialog.PropertyGrid.GetEditorByDataLabel<PasswordTextModeEditor>("Old Password");
                    // Check, Invalid old password validation.
                    textModeEditor.Text = currentPassword;
                    // The original password is now stale because it was changed to "abc", so
                    // entering it should raise Invalid Old Password; "abc" is then the correct old
                    // value.
                    FrameworkUnitTestAssertion.Assert(textModeEditor.Validation.HasValidationWithMessage("Invalid Old Password"),
                        "Fail: Correct validation is not displayed on the 'Old Password' field when entering wrong password.");
                    textModeEditor.Clear();
                    // Check, Valid old password, should remove old password validation from the 'Old Password' field.
                    textModeEditor.Text = "abc";
                    FrameworkUnitTestAssertion.Assert(textModeEditor.Validation.WaitUntilAllValidationsGone(5),
                        "Fail: After entering correct old password, 'Old Password' field still has validation.");

                    // Check, Regex validation.
                    newPasswordEditor = dialog.PropertyGrid.GetEditorByDataLabel<PasswordTextModeEditor>("New Password");
                    // A single "a" breaks all four rules at once, so four separate messages are
                    // expected: no number, fewer than 5 characters, no upper-case letter, no
                    // symbol.
                    newPasswordEditor.Text = "a";

                    FrameworkUnitTestAssertion.Assert(newPasswordEditor.Validation.HasValidationWithMessage("Password must Contain number"),
                        "Fail: 'New Password' field does not has expected validation after entering value as 'a', when 'Require Numbers' setting is set To true.");
                    FrameworkUnitTestAssertion.Assert(newPasswordEditor.Validation.HasValidationWithMessage("Password must be at least 5 characters"),
                        "Fail: 'New Password' field does not has expected validation after entering value as 'a', when 'Min Password Chars' setting is set To 5.");
                    FrameworkUnitTestAssertion.Assert(newPasswordEditor.Validation.HasValidationWithMessage("Password must Contain Upper and Lower case"),
                        "Fail: 'New Password' field does not has expected validation after entering value as 'a', when 'Require Upper And Lower Case' setting is set To true.");
                    FrameworkUnitTestAssertion.Assert(newPasswordEditor.Validation.HasValidationWithMessage("Password must Contain Symbol"),
                        "Fail: 'New Password' field does not has expected validation after entering value as 'a', when 'Require Symbols' setting is set To true.");

                    newPasswordEditor.Clear();

                    // Check, After entering correct value, no validation present on new password field.
                    newPasswordEditor.Text = "Sa30@";
                    // "Sa30@" meets every rule: 5 characters, upper-case S, lower-case a, the
                    // digits 3 and 0, and the symbol @, so no validation should remain.
                    FrameworkUnitTestAssertion.Assert(newPasswordEditor.Validation.WaitUntilAllValidationsGone(5), "Fail: After entering correct value, 'New Password' field still has validation.");


                    reenterPasswordEditor = dialog.PropertyGrid.GetEditorByDataLabel<PasswordTextModeEditor>("Re-Enter Password");
                    // "Sa30" is one character short of the new password, so the mismatch message
                    // is expected.
                    reenterPasswordEditor.Text = "Sa30";
                    // Check validation, on the 'Re-Enter Password' field when password and reenter password does not matched.
                    FrameworkUnitTestAssertion.Assert(reenterPasswordEditor.Validation.HasValidationWithMessage("New Password don't match"),
                        "Fail: Correct validation is not displayed on the 'Re-Enter Password' field  when entering wrong value.");

                    // The check after tab-out expects the mismatch message to be gone, which
                    // requires the field to end up equal to the new password.
                    reenterPasswordEditor.Text = "@";
                    reenterPasswordEditor.Tabout();
                    FrameworkUnitTestAssertion.Assert(reenterPasswordEditor.Validation.WaitUntilAllValidationsGone(5),
                        "Fail: After entering correct value, 'Re-Enter Password' field still has validation.");


                    dialog.SubmitValueOnPropertyGrid();
                    // Check whether clicking on submit button closes the dialog or not.
                    FrameworkUnitTestAssertion.Assert(dialog.IsDialogClosed(), "Fail: 'Change Password' dialog does not get closed after clicking on 'Change Password' button.");

                    // Log out
                    homePage.TopBar.Header.ClickOnAccountIcon();
                    portalActionsMenu = new PortalActionsMenu(driver);
                    FrameworkUnitTestAssertion.Assert(portalActionsMenu.IsVisibleWithWait(2), "Fail: Portal action menu is not displayed after clicking on the Account icon on the studio portal.");
                    portalActionsMenu.ClickOnAction("Logout");
                    loginPage = new LoginPage(homePage);
                    FrameworkUnitTestAssertion.Assert(loginPage.IsPageDisplayed(5), "Fail : Login page is not displayed, when clicked on 'logout' portal action on the studio portal.");

                    // Login with old password.
                    loginPage.UserName = userName;
                    // "abc" is now the old password and should be refused, just as the original
                    // one was after the first change.
                    loginPage.Password = "abc";
                    loginPage.Login();

                    // Check whether we get Invalid Username or Password, after login with wrong password.
                    FrameworkUnitTestAssertion.Assert(loginPage.GetValidationMessage() == "Invalid Username or Password",
                        "Fail : Not getting expected validation message,when providing old password on login page for user whose password is changed.");

                    // Login with new password.
                    loginPage.Password = "Sa30@";
                    loginPage.Login();

                    homePage.WaitForPortalSpinner();

                    // Logging in with "Sa30@" should succeed, and the title check confirms the
                    // session lands on the studio portal.
                    homePage.TopBar.Header.AssertTitle("DECISIONS STUDIO", "Fail: Not navigated to studio portal after entering correct password", 10);
                }
                finally
                {
                    // Restores the four policy values saved before the test and permanently
                    // deletes the account, whether or not the steps above passed.
                    portalSetting.MinPasswordChars = minPasswordChars;
                    portalSetting.IsUpperLowerCase = upperLowerCase;
                    portalSetting.IsSymbole = symbole;
                    portalSetting.IsNumber = number;

                    ModuleSettingsAccessor<PortalSettings>.SaveSettings();
                    new ORM<Account>().Delete(acc, permanent: true);
                }
            });
        }

        /// <summary>
        /// Test Case : #30593 - Top Bar - Pin.
        /// 1. Open the 'List' page of 'Designer Page Filter Test' folder, and check portal action bar is displayed and pinned.
        /// 2. Click on the 'pin' icon, and check that action bar is hidden.
        /// 3. Click on the 'Portal Action' Bar, and check that action bar is displayed and unpinned.
        /// 4. Click on the other folder, and check that portal action bar is displayed and pinned.
        /// 
        /// Test Case : #30602 - Top Bar - Pin - URL
        /// 1. Open the 'List' page of 'Designer Page Filter Test' folder, and check portal action bar is displayed and pinned.
        /// 2. Unpin action bar
        /// 3. Navigate to 'Designer Page Filter Test' folder.
        /// 4. Check action bar not displayed , check portal action is unpinned.
        /// 5. Toggle action bar , by clicking on menu toggle icon
        /// 6. Check portal action bar is displayed and unpinned.
        /// 7. Pin the portal action bar.
        /// 8. Refresh the browser
        /// 9. Check the action bar is still displayed.
        /// </summary>
        [Test]
        public void PinPortalActionBarTest()
        {
            // Checks pinning of the portal action bar: pinned by default, hidden when unpinned,
            // shown unpinned by the toggle, pinned again on another folder, remembered as unpinned
            // on return, and still pinned after a browser refresh.
            WebTestRunner.RunTest(driver =>
            {
                // Go to 'Designer Page Filter Test' designer folder.
                HomePage homePage = new HomePage(driver, folderId: DESIGNER_PAGE_FILTER_TEST_FOLDER_ID, pageName: "List");
                homePage.WaitForPortalSpinner();

                // By default the action bar is expected to be both shown and pinned on this
                // folder.
                var portalActionBar = new PortalActionsBar(homePage);
                FrameworkUnitTestAssertion.Assert(portalActionBar.IsDisplayed(), "Fail: Portal action bar is not displayed when navigating on the 'Designer Page Filter Test' designer folder.");
                FrameworkUnitTestAssertion.Assert(portalActionBar.IsPinned(), "Fail: Portal action bar is not pinned by default when navigating on the 'Designer Page Filter Test' designer folder.");

                // Unpinning should hide the bar; IsDisplayed is given a shorter value here than in
                // the default call.
                portalActionBar.ClickOnPinAction();
                FrameworkUnitTestAssertion.Assert(!portalActionBar.IsDisplayed(2), "Fail: Portal action bar is displayed after unpinning it by clicking on pin action.");

                // Click on toggle action bar action
                homePage.TopBar.TogglePortalActionBar();

                // After the top-bar toggle the bar should show again but stay unpinned.
                FrameworkUnitTestAssertion.Assert(portalActionBar.IsDisplayed(), "Fail: Portal action bar is not displayed after clicking on toggle action bar action.");
                FrameworkUnitTestAssertion.Assert(!portalActionBar.IsPinned(2), "Fail: Portal action bar does not get unpinned when clicked on pin action.");

                // Navigate to another designer folder via folder tree.
                homePage.LeftPanel.FolderTree.Click("Designer Folder Filter Part");
                homePage.WaitUntilSpinnerGone();
                // Check breadcrumb
                homePage.TopBar.NavigationBar.AssertBreadCrumbPath("Unit Tests>UI Testing>Page Controls>Designer Folder Filter Part",
                    "Correct Path is not displayed on breadCrumb after navigating to 'Designer Folder Filter Part' designer folder via folder tree");
                // A new wrapper is made after moving to another folder; that folder's bar is
                // expected shown and pinned, so unpinning on the first folder did not carry over.
                portalActionBar = new PortalActionsBar(homePage);
                FrameworkUnitTestAssertion.Assert(portalActionBar.IsDisplayed(), "Fail: Portal action bar is not displayed when navigating on the 'Designer Folder Filter Part' designer folder after unpinning action bar on the 'Designer Page Filter Test' designer folder.");
                FrameworkUnitTestAssertion.Assert(portalActionBar.IsPinned(), "Fail: Portal action bar is not pinned when navigating on the 'Designer Folder Filter Part' designer folder after unpinning action bar on the 'Designer Page Filter Test' designer folder.");

                homePage.LeftPanel.FolderTree.Click("Designer Page Filter Test");
                homePage.WaitUntilSpinnerGone();
                // Check breadcrumb
                homePage.TopBar.NavigationBar.AssertBreadCrumbPath("Unit Tests>UI Testing>Page Controls>Designer Page Filter Test",
                    "Correct Path is not displayed on breadCrumb after navigating to 'Designer Page Filter Test' designer folder via folder tree");
                // Back on the first folder, the bar is expected hidden again, so the unpinned
                // state is kept for this folder.
                portalActionBar = new PortalActionsBar(homePage);
                FrameworkUnitTestAssertion.Assert(!portalActionBar.IsDisplayed(), "Fail: Portal action bar is displayed when navigating on the 'Designer Page Filter Test' designer folder after unpinning its action bar.");

                // Click on toggle action bar action
                homePage.TopBar.TogglePortalActionBar();

                // The toggle shows the bar unpinned once more; the pin click after it is what this
                // test relies on to keep the bar after a refresh.
                FrameworkUnitTestAssertion.Assert(portalActionBar.IsDisplayed(), "Fail: Portal action bar is not displayed after clicking on toggle action bar action.");
                FrameworkUnitTestAssertion.Assert(!portalActionBar.IsPinned(2), "Fail: Portal action bar does not get unpinned when clicked on pin action.");

                portalActionBar.ClickOnPinAction();
                FrameworkUnitTestAssertion.Assert(portalActionBar.IsPinned(), "Fail: Portal action bar does not get pinned when clicked on pin action.");

                // Refresh browser and check portal action bar is pinned.
                homePage.RefreshBrowser();
                // After the refresh the old HomePage refers to the page before reload, so a new
                // one is built from the driver and waited on.
                homePage = new HomePage(driver);
                homePage.WaitForPortalSpinner();

                // The last check expects the bar shown and pinned after reload, proving the pin
                // set just before the refresh was kept.
                portalActionBar = new PortalActionsBar(homePage);
                FrameworkUnitTestAssertion.Assert(portalActionBar.IsDisplayed(), "Fail: Portal action bar is not displayed after clicking on toggle action bar action.");
                FrameworkUnitTestAssertion.Assert(portalActionBar.IsPinned(), "Fail: Portal action bar does not get pinned when clicked on pin action and refreshing browser tab.");

            });
        }
    }
}
