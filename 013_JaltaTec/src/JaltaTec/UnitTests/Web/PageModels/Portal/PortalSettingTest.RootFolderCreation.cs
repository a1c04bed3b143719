/*
 * Browser tests that check how four portal settings change the web portal: the automatic paging
 * threshold for report viewers, the Add Root Folder button, whether any user may create root
 * folders, and which groups may create them. Each test reads the settings through
 * ModuleSettingsAccessor, keeps the original value, and runs its browser steps inside
 * WebTestRunner.RunTest. It first checks the portal with the original value, then changes a
 * property on the settings object and calls SaveSettings. It then refreshes the browser, rebuilds
 * the page model and checks that the portal changed. A finally block restores and saves the
 * original value, and in two tests deletes a temporary account in the DESIGNERS group.
 */
using Decisions.UnitTests.Web;
using Decisions.UnitTests.Web.PageModels.Report;
using System;
using OpenQA.Selenium.Remote;
using NUnit.Framework;
using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests.Web.PageModels.Report;
using Decisions.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.Common.Action;
using JaltaTec.UnitTests.Web.PageModels.PageControls;
using JaltaTec.UnitTests.Tests.Utilities;
using TorveNor.Utilities;
using TorveNor.ServiceLayer.Services.Portal;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.Groups;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Data.ORMapper;

namespace JaltaTec.UnitTests.Web.PageModels.Portal
{
    public partial class PortalSettingTest : BaseUnitTest
    {
        /// <summary>
        /// Checks two reports. One has pagination turned on and one has it turned off. After the
        /// threshold is lowered to 2, the report without pagination gains a pagination bar, and the
        /// report with pagination keeps its own paging.
        /// </summary>
        [Test]
        public void AutomaticPagingThresholdValue()
        {
            // The test changes properties on this instance and then calls SaveSettings, which
            // takes no argument. The restore in the finally block follows the same pattern.
            PortalSettings portal = ModuleSettingsAccessor<PortalSettings>.GetSettings();
            // Read before any browser step so that the finally block can put back the exact
            // earlier value, including null.
            int? threshold = portal.ReportAutoPagingThreshold;
            WebTestRunner.RunTest(driver =>
            {
                // The setting is saved on the server, so the finally block restores it even when
                // an assertion throws. Without this, later tests could run with a threshold of 2.
                try
                {
                    // Opens the page by folder id and page name, using the overload without
                    // credentials.
                    HomePage homePage = new HomePage(driver, 
                        "f0081ce6-5a9d-11e8-9bf8-902b34b816c8", "PaginationTestPage");
                    // Component lookups and view checks run only after the portal spinner has
                    // finished.
                    homePage.WaitForPortalSpinner();
                    var reportComp = homePage.GetComponentByID<ReportViewerPart>("c79379f8-80f4-473f-bbb1-bcfd62d18def");
                    // Switches to the text view so that the following checks target TextView
                    // rather than GridView.
                    reportComp.ReportViewer.ReportViewMode = ReportViewMode.Text;
                    FrameworkUnitTestAssertion.Assert(reportComp.ReportViewer.TextView.IsViewLoaded(),
                        "Fail: Report viewer is not loaded with default text view.");
                    // Baseline for the report with pagination on: a bar is shown, and page 1
                    // covers rows 1-3 of 33.
                    FrameworkUnitTestAssertion.Assert(reportComp.ReportViewer.TextView.Pagination.IsPaginationBarDisaplyed(true),
                        "Fail: Pagination bar is not displayed on report viewer with Pagination as " +
                        "True when 'Automatic Paging Threshold Value' setting has default value.");
                    reportComp.ReportViewer.TextView.Pagination.AssertPaginationTextWithWait("Showing 1-3  of 33",
                        "Fail: Expected pagination text is not showing on page 1 of pagination bar when " +
                        "'Automatic Paging Threshold Value' setting has default value.");
                    //setting Automatic Paging Threshold Value value less than data rows count
                    homePage = new HomePage(driver, new HomePageOptions
                    {
                        FolderId = "cc56be08-c2b3-11ea-ac3a-0c9d9266b5e4",
                        PageName = "PageWithReportWithPaginationAsFalse"
                    });
                    // Second report, which has pagination off. It is checked in grid view.
                    homePage.WaitForPortalSpinner();
                    reportComp = homePage.GetComponentByID<ReportViewerPart>("acd9cc62-0851-479a-b2c9-297738543404");
                    reportComp.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    FrameworkUnitTestAssertion.Assert(reportComp.ReportViewer.GridView.IsViewLoaded(),
                        "Fail: Report viewer is not loaded with default grid view.");
                    // With the default threshold, this report shows no pagination bar at all.
                    FrameworkUnitTestAssertion.Assert(!reportComp.ReportViewer.GridView.Pagination.IsPaginationBarLoaded(),
                        "Fail: Pagination bar is displayed on report viewer with Pagination as " +
                        "False when 'Automatic Paging Threshold Value' setting has default value.");
                    // A threshold of 2 is below the 4 rows that this report returns, as the next
                    // assertion confirms.
                    portal.ReportAutoPagingThreshold = 2;
                    ModuleSettingsAccessor<PortalSettings>.SaveSettings();
                    // Still on the page loaded before the save, all 4 rows are expected within 10
                    // seconds. The interpolated failure message is built before Assert runs, so
                    // its row count is read before that wait.
                    FrameworkUnitTestAssertion.Assert(reportComp.ReportViewer.GridView.MatchDataRowsCountWithWait(4, TimeSpan.FromSeconds(10)),
                        $"Fail: Not getting expected number of rows on report viewer, expected number of rows as '4' but getting '{reportComp.ReportViewer.GridView.GetDataRowsCount()}'.");
                    // Refreshing the browser makes the saved threshold take effect. The earlier
                    // page model refers to the page before the refresh, so a new HomePage is built
                    // on the same browser location.
                    homePage.RefreshBrowser();
                    homePage = new HomePage(driver);
                    homePage.WaitForPortalSpinner();
                    // The report component is looked up again by id on the refreshed page, and the
                    // grid view is selected again.
                    reportComp = homePage.GetComponentByID<ReportViewerPart>("acd9cc62-0851-479a-b2c9-297738543404");
                    reportComp.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    FrameworkUnitTestAssertion.Assert(reportComp.ReportViewer.GridView.IsViewLoaded(),
                        "Fail: Report viewer is not loaded with default grid view.");
                    // Now that the 4 rows exceed the threshold of 2, the report with pagination
                    // off is expected to show a bar.
                    FrameworkUnitTestAssertion.Assert(reportComp.ReportViewer.GridView.Pagination.IsPaginationBarDisaplyed(true),
                        "Fail: Pagination bar is not displayed on report viewer with Pagination as " +
                        "False when 'Automatic Paging Threshold Value' setting has value as 2.");
                    // Page 1 shows rows 1-2 of 4, so the first page holds 2 rows, the same as the
                    // threshold.
                    reportComp.ReportViewer.GridView.Pagination.AssertPaginationTextWithWait("Showing 1-2 of 4",
                        "Fail: Expected pagination text is not showing on page 1 of pagination bar when " +
                        "'Automatic Paging Threshold Value' setting has value as 2.");
                    // Returns to the first report to check that the lower threshold leaves a
                    // report with its own pagination unchanged.
                    homePage = new HomePage(driver, new HomePageOptions
                    {
                        FolderId = "f0081ce6-5a9d-11e8-9bf8-902b34b816c8",
                        PageName = "PaginationTestPage"
                    });
                    homePage.WaitForPortalSpinner();
                    reportComp = homePage.GetComponentByID<ReportViewerPart>("c79379f8-80f4-473f-bbb1-bcfd62d18def");
                    reportComp.ReportViewer.ReportViewMode = ReportViewMode.Text;
                    FrameworkUnitTestAssertion.Assert(reportComp.ReportViewer.TextView.IsViewLoaded(),
                        "Fail: Report viewer is not loaded with default text view.");
                    FrameworkUnitTestAssertion.Assert(reportComp.ReportViewer.TextView.Pagination.IsPaginationBarDisaplyed(true),
                        "Fail: Pagination bar is not displayed on report viewer with Pagination as " +
                        "True when 'Automatic Paging Threshold Value' setting has value as 2.");
                    // Same text as the baseline: rows 1-3 of 33. The report's page size of 3 is
                    // not replaced by the threshold of 2.
                    reportComp.ReportViewer.TextView.Pagination.AssertPaginationTextWithWait("Showing 1-3  of 33",
                        "Fail: Expected pagination text is not showing on page 1 of pagination bar when " +
                        "'Automatic Paging Threshold Value' setting has value as 2.");
                }
                finally
                {
                    //resetting portal setting
                    portal.ReportAutoPagingThreshold = threshold;
                    // Persists the restored threshold. This also runs when the try block failed
                    // partway.
                    ModuleSettingsAccessor<PortalSettings>.SaveSettings();
                }
            });
        }

        /// <summary>
        /// Checks that the Add Root Folder icon appears in both the Studio Portal and the User
        /// Portal by default, and that it disappears from both after the setting is saved as false.
        /// </summary>
        [Test]
        public void ShowAddRootFolderButton()
        {
            PortalSettings portal = ModuleSettingsAccessor<PortalSettings>.GetSettings();
            // The original flag is kept for the finally block.
            bool show = portal.ShowCreateRootFolder;
            WebTestRunner.RunTest(driver =>
            {
                try
                {
                    // Opens the list page of the folder given by this id string. This test passes
                    // no credentials, unlike the later tests, which log in as a new account.
                    HomePage homePage = new HomePage(driver,
                        "MY__DESIGNS__FOLDER__ID", "List");
                    homePage.WaitForPortalSpinner();
                    FrameworkUnitTestAssertion.Assert(homePage.LeftPanel.FolderTree.HasRootFolderIcon,
                        "Fail: 'Add Root Folder' icon is not displayed on left folder tree of Studio Portal when " +
                        "'Show Add Root Folder Button' setting has default value(i.e. True).");
                    // SwitchToUserPortal returns a new page model, which replaces the reference.
                    // All later checks use the returned object.
                    homePage = WebTestsHelper.SwitchToUserPortal(homePage, driver);
                    FrameworkUnitTestAssertion.Assert(homePage.LeftPanel.FolderTree.HasRootFolderIcon,
                        "Fail: 'Add Root Folder' icon is not displayed on left folder tree of User Portal when " +
                        "'Show Add Root Folder Button' setting has default value(i.e. True).");
                    // Saved while the User Portal page is open. The change is checked only after
                    // the refresh below.
                    portal.ShowCreateRootFolder = false;
                    ModuleSettingsAccessor<PortalSettings>.SaveSettings();
                    // Checked on the page as it was loaded before the save. The refresh that
                    // follows reloads this same location, so the next assertion applies to the
                    // User Portal.
                    homePage.TopBar.NavigationBar.AssertBreadCrumbPath("Users>admin@test.example Home",
                        "Correct path is not displayed on the breadcrumb of Studio Portal after setting " +
                        "'Show User's Home Folder' setting as false.");
                    // Reloads the page and builds a new page model on it, so that the left panel
                    // reflects the saved setting.
                    homePage.RefreshBrowser();
                    homePage = new HomePage(driver);
                    homePage.WaitForPortalSpinner();
                    FrameworkUnitTestAssertion.Assert(!homePage.LeftPanel.FolderTree.HasRootFolderIcon,
                        "Fail: 'Add Root Folder' icon is displayed on left folder tree of User Portal when " +
                        $"'Show Add Root Folder Button' setting has value as False.");
                    // The same absence is then checked after switching to the Studio Portal.
                    homePage = homePage = WebTestsHelper.SwitchToStudioPortal(homePage, driver);
                    FrameworkUnitTestAssertion.Assert(!homePage.LeftPanel.FolderTree.HasRootFolderIcon,
                        "Fail: 'Add Root Folder' icon is displayed on left folder tree of Studio Portal when " +
                        "'Show Add Root Folder Button' setting has value as False.");
                }
                finally
                {
                    // Restores and saves the original flag whether or not the assertions passed.
                    portal.ShowCreateRootFolder = show;
                    ModuleSettingsAccessor<PortalSettings>.SaveSettings();
                }
            });
        }

        /// <summary>
        /// Logs in as a new account in the DESIGNERS group. With the default value false, the test
        /// checks that neither portal offers a root folder icon or an 'Add At Root' property. After
        /// saving true, it checks that both portals offer them.
        /// </summary>
        [Test]
        public void AllowAnyUserToCreateRootFolder()
        {
            PortalSettings portal = ModuleSettingsAccessor<PortalSettings>.GetSettings(); 
            // The original value is kept for the finally block.
            bool allowAnyUser = portal.AnyUserCreateRootFolder;
            // The account is created and added to the DESIGNERS group through the service layer,
            // under the test process's current user context, before the browser starts.
            Account account = Helpers.GetNewAccount();
            Group mygroup = GroupService.Instance.GetByGroupName(UserContextHolder.GetCurrent(), "DESIGNERS");
            AccountService.Instance.AddAccountToGroups(UserContextHolder.GetCurrent(), account.AccountID, new string[] { mygroup.GroupId });
            WebTestRunner.RunTest(driver =>
            {
                try
                {
                    // This overload logs in with the new account's email and password, so every
                    // check reflects that user's rights.
                    HomePage homePage = new HomePage(driver,
                        "MY__DESIGNS__FOLDER__ID", "List", account.EmailAddress, account.GetPassword(account));
                    homePage.WaitForPortalSpinner();
                    FrameworkUnitTestAssertion.Assert(!homePage.LeftPanel.FolderTree.HasRootFolderIcon,
                        "Fail: 'Add Root Folder' icon is displayed on left folder tree of Studio Portal when " +
                        "logging with new designer user and 'Allow Any User To Create Root Folder' setting has " +
                        "default value(i.e. false).");
                    // The action bar wraps a specific page model. It is built again each time
                    // homePage is replaced by a portal switch or a refresh.
                    PortalActionsBar portalActionsBar = new PortalActionsBar(homePage);
                    FrameworkUnitTestAssertion.Assert(portalActionsBar.ActionBar.IsActionBarLoadedWithWait(),
                        "Fail: Portal action bar not loaded on 'My Apps' " + "Designer Project".ToLower() +
                        " when logging with new designer user");
                    // Opens Create Folder from the 'All' group in the secondary actions.
                    portalActionsBar.ActionBar.ClickOnAction(ActionCategory.Secondary, "All",
                        "Create Folder");
                    // In the Studio Portal, Create Folder first opens a choice dialog. Create
                    // picks 'Create Designer Project' and returns the property grid dialog that
                    // follows. In the User Portal, the CreateFolderDialog opens directly.
                    EitherOrDialog eitherOrDialog = new EitherOrDialog(homePage, "Create Folder");
                    CreateFolderDialog dialog = eitherOrDialog.Create<CreateFolderDialog>(
                        "Create Designer Project");
                    // With the default setting, a plain designer must not see the at-root
                    // property.
                    FrameworkUnitTestAssertion.Assert(!dialog.IsAtRootPresent,
                        "Fail: 'Add At Root' property is displayed on 'Add Designer Project' property grid dialog " +
                        "on Studio Portal when logging with new designer user and " +
                        "'Allow Any User To Create Root Folder' setting has default value(i.e. false).");
                    // The dialog is closed before switching portals, so that the switch runs on
                    // the portal page and not on the open dialog.
                    dialog.Close();
                    homePage = WebTestsHelper.SwitchToUserPortal(homePage, driver);
                    FrameworkUnitTestAssertion.Assert(!homePage.LeftPanel.FolderTree.HasRootFolderIcon,
                        "Fail: 'Add Root Folder' icon is displayed on left folder tree of User Portal when " +
                        "logging with new designer user and 'Allow Any User To Create Root Folder' setting has " +
                        "default value(i.e. false).");
                    portalActionsBar = new PortalActionsBar(homePage);
                    FrameworkUnitTestAssertion.Assert(portalActionsBar.ActionBar.IsActionBarLoadedWithWait(),
                        "Fail: Portal action bar not loaded on User Portal 'My Documents' " + "Designer Project".ToLower() +
                        " when logging with new designer user");
                    portalActionsBar.ActionBar.ClickOnAction(ActionCategory.Secondary, "All",
                        "Create Folder");
                    // The User Portal path: the dialog is built directly over the form titled
                    // 'Create Folder', with no choice step.
                    dialog = new CreateFolderDialog(homePage, "Create Folder");
                    FrameworkUnitTestAssertion.Assert(!dialog.IsAtRootPresent,
                        "Fail: 'Add At Root' property is displayed on 'Create Folder' property grid dialog on " +
                        "User Portal when logging with new designer user and " +
                        "'Allow Any User To Create Root Folder' setting has default value(i.e. false).");
                    // The setting is saved while the dialog is still open. It is checked only
                    // after the refresh below, so the open dialog is expected to keep its earlier
                    // state.
                    portal.AnyUserCreateRootFolder = true;
                    ModuleSettingsAccessor<PortalSettings>.SaveSettings();
                    dialog.Close();
                    // The User Portal is expected to sit on the account's own Home folder, which
                    // the refresh then reloads.
                    homePage.TopBar.NavigationBar.AssertBreadCrumbPath(account.EmailAddress + " Home",
                        "Correct Path is not displayed on breadCrumb after navigating to 'My Documents' folder via folder tree");
                    homePage.RefreshBrowser();
                    homePage = new HomePage(driver);
                    homePage.WaitForPortalSpinner();
                    // After the refresh, the User Portal is expected to show the icon for this
                    // non-admin user.
                    FrameworkUnitTestAssertion.Assert(homePage.LeftPanel.FolderTree.HasRootFolderIcon,
                        "Fail: 'Add Root Folder' icon is not displayed on left folder tree of User Portal when " +
                        "logging with new designer user and " +
                        "'Allow Any User To Create Root Folder' setting has value as true.");
                    portalActionsBar = new PortalActionsBar(homePage);
                    FrameworkUnitTestAssertion.Assert(portalActionsBar.ActionBar.IsActionBarLoadedWithWait(),
                        "Fail: Portal action bar not loaded on User Portal 'My Documents' " + "Designer Project".ToLower() +
                        " when logging with new designer user");
                    portalActionsBar.ActionBar.ClickOnAction(ActionCategory.Secondary, "All",
                        "Create Folder");
                    // The dialog is opened again on the refreshed page. This time the at-root
                    // property is expected.
                    dialog = new CreateFolderDialog(homePage, "Create Folder");
                    FrameworkUnitTestAssertion.Assert(dialog.IsAtRootPresent,
                        "Fail: 'Add At Root' property is not displayed on 'Create Folder' property grid dialog on " +
                        "User Portal when logging with new designer " +
                        "user and 'Allow Any User To Create Root Folder' setting has value as true.");
                    dialog.Close();
                    // The same checks are repeated in the Studio Portal, going through the choice
                    // dialog again.
                    homePage = homePage = WebTestsHelper.SwitchToStudioPortal(homePage, driver);
                    FrameworkUnitTestAssertion.Assert(homePage.LeftPanel.FolderTree.HasRootFolderIcon,
                        "Fail: 'Add Root Folder' icon is not displayed on left folder tree of Studio Portal when " +
                        "logging with new designer user and " +
                        "'Allow Any User To Create Root Folder' setting has value as true.");
                    portalActionsBar = new PortalActionsBar(homePage);
                    FrameworkUnitTestAssertion.Assert(portalActionsBar.ActionBar.IsActionBarLoadedWithWait(),
                        "Fail: Portal action bar not loaded on 'My Apps' " + "Designer Project".ToLower() +
                        " when logging with new designer user");
                    portalActionsBar.ActionBar.ClickOnAction(ActionCategory.Secondary, "All",
                        "Create Folder");
                    eitherOrDialog = new EitherOrDialog(homePage, "Create Folder");
                    dialog = eitherOrDialog.Create<CreateFolderDialog>(
                        "Create Designer Project");
                    FrameworkUnitTestAssertion.Assert(dialog.IsAtRootPresent,
                        "Fail: 'Add At Root' property is not displayed on 'Add Designer Project' property grid " +
                        "dialog on Studio Portal when logging with new designer user " +
                        "and 'Allow Any User To Create Root Folder' setting has value as true.");
                }
                finally
                {
                    // Restores the setting first, then deletes the temporary account. Both steps
                    // run even after a failed assertion.
                    portal.AnyUserCreateRootFolder = allowAnyUser;
                    ModuleSettingsAccessor<PortalSettings>.SaveSettings();
                    new ORM<Account>().Delete(account, true);
                }
            });
        }

        /// <summary>
        /// Follows the same flow as the previous test. Here the right comes from adding 'Designers'
        /// to the list of groups allowed to create root folders, instead of from the any-user flag.
        /// </summary>
        [Test]
        public void GroupsAllowedToCreateRootFolder()
        {
            PortalSettings portal = ModuleSettingsAccessor<PortalSettings>.GetSettings();
            // The original array reference is kept. The test assigns a new array rather than
            // changing this one, so assigning the reference back restores the original contents.
            string[] groups = portal.GroupsAllowedToCreateRootFolder;
            // Same setup as the previous test: a fresh account is added to the group found by the
            // name DESIGNERS.
            Account account = Helpers.GetNewAccount();
            Group mygroup = GroupService.Instance.GetByGroupName(UserContextHolder.GetCurrent(), "DESIGNERS");
            AccountService.Instance.AddAccountToGroups(UserContextHolder.GetCurrent(), account.AccountID, new string[] { mygroup.GroupId });
            WebTestRunner.RunTest(driver =>
            {
                try
                {
                    HomePage homePage = new HomePage(driver,
                        "MY__DESIGNS__FOLDER__ID", "List", account.EmailAddress, account.GetPassword(account));
                    homePage.WaitForPortalSpinner();
                    FrameworkUnitTestAssertion.Assert(!homePage.LeftPanel.FolderTree.HasRootFolderIcon,
                        "Fail: 'Add Root Folder' icon is displayed on left folder tree of Studio Portal when " +
                        "logging with new designer user and 'Groups Allowed To Create Root Folder' setting " +
                        "has default value(i.e. Administrator).");
                    PortalActionsBar portalActionsBar = new PortalActionsBar(homePage);
                    FrameworkUnitTestAssertion.Assert(portalActionsBar.ActionBar.IsActionBarLoadedWithWait(),
                        "Fail: Portal action bar not loaded on 'My Apps' " + "Designer Project".ToLower() +
                        " when logging with new designer user");
                    portalActionsBar.ActionBar.ClickOnAction(ActionCategory.Secondary, "All",
                        "Create Folder");
                    // In the Studio Portal, the test waits for the spinner to clear before reading
                    // the choice dialog. The same wait is used again after the refresh.
                    homePage.WaitUntilSpinnerGone();
                    EitherOrDialog eitherOrDialog = new EitherOrDialog(homePage, "Create Folder");
                    CreateFolderDialog dialog = eitherOrDialog.Create<CreateFolderDialog>(
                        "Create Designer Project");
                    FrameworkUnitTestAssertion.Assert(!dialog.IsAtRootPresent,
                        "Fail: 'Add At Root' property is displayed on 'Add Designer Project' property grid dialog on" +
                        " Studio Portal when logging with new designer user and 'Groups Allowed To Create Root Folder' " +
                        "setting has default value(i.e. Administrator).");
                    dialog.Close();
                    homePage = WebTestsHelper.SwitchToUserPortal(homePage, driver);
                    FrameworkUnitTestAssertion.Assert(!homePage.LeftPanel.FolderTree.HasRootFolderIcon,
                        "Fail: 'Add Root Folder' icon is displayed on left folder tree of User Portal when " +
                        "logging with new designer user and 'Groups Allowed To Create Root Folder' setting has " +
                        "default value(i.e. Administrator).");
                    portalActionsBar = new PortalActionsBar(homePage);
                    FrameworkUnitTestAssertion.Assert(portalActionsBar.ActionBar.IsActionBarLoadedWithWait(),
                        "Fail: Portal action bar not loaded on User Portal 'My Documents' " + "Designer Project".ToLower() +
                        " when logging with new designer user");
                    portalActionsBar.ActionBar.ClickOnAction(ActionCategory.Secondary, "All",
                        "Create Folder");
                    dialog = new CreateFolderDialog(homePage, "Create Folder");
                    // With the default group list, the at-root property is expected to be absent
                    // in the User Portal as well.
                    FrameworkUnitTestAssertion.Assert(!dialog.IsAtRootPresent,
                        "Fail: 'Add At Root' property is displayed on 'Create Folder' property grid dialog on U" +
                        "ser Portal when logging with new designer user and 'Groups Allowed To Create Root Folder' " +
                        "setting has default value(i.e. Administrator).");
                    // The test expects this entry to give the account root folder rights, since
                    // the account was added to the group looked up as DESIGNERS.
                    portal.GroupsAllowedToCreateRootFolder = new string[] { "Designers" };
                    ModuleSettingsAccessor<PortalSettings>.SaveSettings();
                    dialog.Close();
                    // The breadcrumb is checked on the page loaded before the save. The refresh
                    // that follows reloads this location.
                    homePage.TopBar.NavigationBar.AssertBreadCrumbPath(account.EmailAddress + " Home",
                        "Correct Path is not displayed on breadCrumb after navigating to 'My Documents' folder via folder tree");
                    homePage.RefreshBrowser();
                    homePage = new HomePage(driver);
                    homePage.WaitForPortalSpinner();
                    // After the refresh, the User Portal is expected to show the icon because the
                    // account belongs to an allowed group.
                    FrameworkUnitTestAssertion.Assert(homePage.LeftPanel.FolderTree.HasRootFolderIcon,
                        "Fail: 'Add Root Folder' icon is not displayed on left folder tree of User" +
                        " Portal when logging with new designer user and added 'Designers' " +
                        "group under 'Groups Allowed To Create Root Folder' setting");
                    portalActionsBar = new PortalActionsBar(homePage);
                    FrameworkUnitTestAssertion.Assert(portalActionsBar.ActionBar.IsActionBarLoadedWithWait(),
                        "Fail: Portal action bar not loaded on User Portal 'My Documents' " + "Designer Project".ToLower() +
                        " when logging with new designer user");
                    // Here the secondary 'All' category is clicked on its own before Create Folder
                    // is clicked in that same category and group.
                    portalActionsBar.ActionBar.ClickOnActionByCategory(ActionCategory.Secondary, "All");
                    portalActionsBar.ActionBar.ClickOnAction(ActionCategory.Secondary, "All",
                        "Create Folder");
                    dialog = new CreateFolderDialog(homePage, "Create Folder");
                    FrameworkUnitTestAssertion.Assert(dialog.IsAtRootPresent,
                        "Fail: 'Add At Root' property is not displayed on 'Create Folder' property grid dialog on " +
                        "User Portal when logging with new designer user " +
                        "and added 'Designers' group under 'Groups Allowed To Create Root Folder' setting");
                    dialog.Close();
                    // The Studio Portal is checked last, through the choice dialog, again waiting
                    // for the spinner first.
                    homePage = homePage = WebTestsHelper.SwitchToStudioPortal(homePage, driver);
                    FrameworkUnitTestAssertion.Assert(homePage.LeftPanel.FolderTree.HasRootFolderIcon,
                        "Fail: 'Add Root Folder' icon is not displayed on left folder tree of Studio" +
                        " Portal when logging with new designer user and added 'Designers' " + 
                        "group under 'Groups Allowed To Create Root Folder' setting");
                    portalActionsBar = new PortalActionsBar(homePage);
                    FrameworkUnitTestAssertion.Assert(portalActionsBar.ActionBar.IsActionBarLoadedWithWait(),
                        "Fail: Portal action bar not loaded on 'My Apps' " + "Designer Project".ToLower() +
                        " when logging with new designer user");
                    portalActionsBar.ActionBar.ClickOnAction(ActionCategory.Secondary, "All",
                        "Create Folder");
                    homePage.WaitUntilSpinnerGone();
                    eitherOrDialog = new EitherOrDialog(homePage, "Create Folder");
                    dialog = eitherOrDialog.Create<CreateFolderDialog>(
                        "Create Designer Project");
                    // Confirms that the at-root property is also present in the Studio Portal
                    // dialog for a member of an allowed group.
                    FrameworkUnitTestAssertion.Assert(dialog.IsAtRootPresent,
                        "Fail: 'Add At Root' property is not displayed on 'Add Designer Project' property grid " +
                        "dialog on Studio Portal when logging with new designer user " +
                        "and added 'Designers' group under 'Groups Allowed To Create Root Folder' setting");
                }
                finally
                {
                    // Puts back the original group list, saves it, and then deletes the temporary
                    // account.
                    portal.GroupsAllowedToCreateRootFolder = groups;
                    ModuleSettingsAccessor<PortalSettings>.SaveSettings();
                    new ORM<Account>().Delete(account, true);
                }
            });
        }
    }
}
