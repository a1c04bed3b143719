/*
 * Browser-driven smoke tests for account and group administration in the web portal. Each test
 * first creates or changes server-side data, either through service-layer calls (AccountService,
 * GroupService, FolderService, ORM) or through test helpers. It then drives a Selenium WebDriver
 * inside a WebTestRunner callback, using page-model objects for the login page, home page, dialogs
 * and report viewers, and checks outcomes with FrameworkUnitTestAssertion. A finally block deletes
 * the created accounts and groups, or restores the shared records the test changed: the admin
 * group's default folder, portal settings, the admin account's impersonation list and the designer
 * account's user identifier. Page models are rebuilt after most logins, refreshes and navigations
 * instead of being reused.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.Flow;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.Groups;
using TorveNor.ServiceLayer.Services.Portal;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests.Tests;
using JaltaTec.UnitTests.Tests.Utilities;
using JaltaTec.UnitTests.Web.PageModels;
using JaltaTec.UnitTests.Web.PageModels.Action;
using JaltaTec.UnitTests.Web.PageModels.Common;
using JaltaTec.UnitTests.Web.PageModels.Common.Action;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.PageControls;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;
using JaltaTec.UnitTests.Web.PageModels.Report;
using Decisions.UnitTests.Web.PageModels;
using NUnit.Framework;
using OpenQA.Selenium.Remote;
using OpenQA.Selenium.Support.UI;
using System;
using System.Linq;
using JaltaTec.UnitTests.Web.PageModels.ActionHandler.Controls;

namespace JaltaTec.UnitTests.Web
{
    /// <summary>
    /// Puts the whole fixture under one category and sub-category pair, so a runner can select it
    /// with the other smoke tests.
    /// </summary>
    [FrameworkUnitTestCategoryAttribute("Smoke Test", "Accounts And Groups")]
    [TestFixture]
    public class AccountAndGroupWebTest : BaseUnitTest
    {
        /// <summary>
        /// Logs in as a new account that is in neither the administrator nor the designer group and
        /// checks the portal hides studio-only features. It then logs in as admin and opens that
        /// account's edit dialog to check that an email built from an ID with an apostrophe, dots
        /// and a hyphen raises no validation.
        /// </summary>
        [Test]
        public void NonAdminAndNonDesignerAccountTest()
        {
            // Every browser step runs inside this callback, which receives the WebDriver; the
            // finally block below also runs inside it.
            WebTestRunner.RunTest((driver) =>
            {
                // AddNewAccount appends the fixed domain to this ID and creates the account with
                // the shared test password. It is created before the try block, so a failure here
                // leaves nothing to clean up.
                var account = AddNewAccount("decisions", $"john's.x.ray.-nd");
                // This session context is used both to grant and to revoke the folder permissions,
                // so the revoke calls in finally act under the same identity as the grants.
                AbstractUserContext userContext = Helpers.LoginAndGetSessionUserContext();

                try
                {
                    // Grants full rights on one folder to the new account, and on the next line to
                    // the all-users group. The finally block revokes both in the same order before
                    // it deletes the account.
                    FolderService.Instance.AddAccountPermission(userContext, "43a5b706-3f49-11e4-bee1-902b3460db21", account.AccountID, FolderPermission.All);
                    FolderService.Instance.AddGroupPermission(userContext, "43a5b706-3f49-11e4-bee1-902b3460db21", "ALL USERS GROUP", FolderPermission.All);

                    var loginPage = new LoginPage(driver);
                    // DoLogin returns the home-page model for the session that just logged in;
                    // later steps use this model instead of building a new one.
                    var homePage = loginPage.DoLogin(account.EmailAddress, "decisions");

                    // Waits for the portal loading spinner, with a ten-second limit, before
                    // anything on the page is read.
                    homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(10));
                    // A URL containing the StudioH segment means the studio view opened; a user
                    // with no admin or designer rights must land on the user portal instead.
                    FrameworkUnitTestAssertion.Assert(!homePage.GetCurrentURL().Contains("StudioH"), $"Fail: Portal URL should not contain 'StudioH' when logged in with non admin and non designer account .");
                    FrameworkUnitTestAssertion.Assert(!homePage.LeftPanel.FolderTree.HasGoToStudioLink(), $"Fail: 'GoToStudio' Link is displayed on user portal for non admin user.");
                    // The second argument gives the visibility being checked for. With false, the
                    // check passes only when the node is absent, which matches the failure
                    // message.
                    FrameworkUnitTestAssertion.Assert(homePage.LeftPanel.FolderTree.IsNodeVisible("Unit Tests", false), $"Fail: 'Unit Tests' {"Designer Project".ToLower()} is displayed under folder tree for non designer account.");

                    //Opening inbox
                    homePage.LeftPanel.FolderTree.Click("Inbox");
                    //Wait until page loads
                    homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(10));
                    //Editreport icon should not be visible on portal for non-admin user.
                    var driver2 = WebTestsHelper.GetWaitableDriver(driver);
                    // The selector uses the :visible filter and the expected count is 0, so the
                    // check passes only when no edit-report icon is showing in any report viewer
                    // part.
                    WebElementHelper.CheckLengthOfTheElement(driver2, ".ReportViewerPart .report-actions-container .editReport:visible", 0, "Edit report icon is displayed on user portal for non-admin account");

                    //Checking for admin user
                    loginPage = new LoginPage(driver);
                    // Logging in again on the same driver switches the browser session to the
                    // built-in admin, who can edit accounts; the earlier home-page model now
                    // points to a replaced page.
                    homePage = loginPage.DoLogin("admin@decisions.com", "admin");
                    homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(10));

                    //Redirecting to a folder
                    homePage = new HomePage(driver, new HomePageOptions { FolderId = "ACCOUNTS FOLDER" });
                    // The page was rebuilt for the accounts folder, so the spinner must clear
                    // again before the report viewer part is looked up.
                    homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(10));
                    // Looks up the accounts report viewer by its component ID. Other tests use the
                    // same ID whenever they work with the accounts list.
                    var reportViewPart = homePage.GetComponentByID<ReportViewerPart>("11a0bcc1-8573-4f67-a8cc-d2307152bb6a");
                    // Switches to grid mode because row lookup and row actions go through
                    // GridView.
                    reportViewPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    reportViewPart.WaitUntilSpinnerGone();
                    // Finds the row whose text matches the new account's email and runs its Edit
                    // Account action, which opens the dialog titled Edit Entity.
                    reportViewPart.ReportViewer.GridView.ExecuteActionForRow(account.EmailAddress, "Edit Account");
                    // Waits for the action's spinner so the dialog exists before its model is
                    // built.
                    reportViewPart.WaitUntilSpinnerGone();
                    //Validation message for Email should not be displayed
                    var propertyGridDialog = new PropertyGridDialog(homePage, "Edit Entity");
                    // Despite its name, this variable holds the Email string editor; its
                    // Validation object is what the next assertion reads.
                    var usernameErrors = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<StringEditor>("Email");
                    // No validation on the field means the server accepted the special characters
                    // in the stored email address.
                    FrameworkUnitTestAssertion.Assert(!usernameErrors.Validation.HasValidations(), "Fail: Validation on Email address should not be displayed");
                }
                finally
                {
                    //Remove created account
                    FolderService.Instance.RevokeAccountPermission(userContext, "43a5b706-3f49-11e4-bee1-902b3460db21", account.AccountID);
                    FolderService.Instance.RevokeGroupPermission(userContext, "43a5b706-3f49-11e4-bee1-902b3460db21", "ALL USERS GROUP");
                    // The account is deleted only after both permissions are revoked, so no
                    // permission entry still refers to a missing account.
                    new ORM<Account>().Delete(account);
                }
            });
        }

        /// <summary>
        /// Adds a new account to the Administrators group through the service layer and checks in
        /// the browser that the System folder appears and that the user portal hides the
        /// edit-report icon, even for an administrator.
        /// </summary>
        [Test]
        public void AddAccountToAdministratorGroup()
        {
            // All steps, cleanup included, run in the driver callback.
            WebTestRunner.RunTest(driver =>
            {
                // Using a fresh GUID as the email's local part keeps the account unique across
                // runs, even if an earlier run left one behind.
                var testAccount = AddNewAccount("decisions", Guid.NewGuid().ToString());
                // The account exists before the try block, so the finally always has a valid
                // object to delete.
                try
                {
                    // Looks up the group by name with the test process's own user context, not the
                    // browser session.
                    var adminGroup = GroupService.Instance.GetByGroupName(UserContextHolder.GetCurrent(), "ADMINISTRATORS");
                    // Group membership is stored on the server before the first login, so the
                    // first page the account sees already reflects administrator rights.
                    AccountService.Instance.AddAccountToGroups(UserContextHolder.GetCurrent(), testAccount.AccountID, new[] { adminGroup.GroupId });

                    var loginPage = new LoginPage(driver);
                    var homePage = loginPage.DoLogin(testAccount.EmailAddress, "decisions");
                    // Waits up to ten seconds for the portal spinner so the folder tree is filled
                    // before it is queried.
                    homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(10));
                    // Here the check is for a visible node: an administrator must see the System
                    // root in the folder tree.
                    FrameworkUnitTestAssertion.Assert(homePage.LeftPanel.FolderTree.IsNodeVisible("System", true),
                        $"Fail: System folder is not present under the folder tree for the Administrator group's user.");

                    //Opening inbox
                    homePage.LeftPanel.FolderTree.Click("Inbox");
                    //Wait until page loads
                    homePage.WaitForPortalSpinner();

                    // SwitchToUserPortal returns a new home-page model; the old one is dropped
                    // because the portal view has changed.
                    homePage = WebTestsHelper.SwitchToUserPortal(homePage, driver);

                    //Editreport icon should not be visible on user portal for admin user.
                    var driver2 = WebTestsHelper.GetWaitableDriver(driver);
                    // Same zero-count check as in the non-admin test, which shows that the user
                    // portal hides the edit icon whatever the account's rights.
                    WebElementHelper.CheckLengthOfTheElement(driver2, ".ReportViewerPart .report-actions-container .editReport:visible", 0, "Edit report icon is displayed on user portal for admin account");
                }
                finally
                {
                    //Remove created account
                    new ORM<Account>().Delete(testAccount);
                }  
            });
        }

        /// <summary>
        /// Creates a designer account outside the browser callback and then checks four things:
        /// what a designer sees on landing, which actions the account menu offers, the error page
        /// shown for a folder without permission, and the way back to the portal from that error
        /// page.
        /// </summary>
        [Test]
        public void DesignerAccountTest()
        {
            // The account is created before RunTest starts; the deletion happens in the finally
            // block inside the callback.
            var designerAccount = WebElementHelper.CreateNewAccount(true, "decisions");
            var designerGroup = GroupService.Instance.GetByGroupName(UserContextHolder.GetCurrent(), "DESIGNERS");
            // Adds the account to the Designers group by ID, so it logs in with designer rights.
            AccountService.Instance.AddAccountToGroups(UserContextHolder.GetCurrent(), designerAccount.AccountID, new[] { designerGroup.GroupId });

            WebTestRunner.RunTest((driver) =>
            {
                try
                {
                    var loginPage = new LoginPage(driver);
                    loginPage.DoLogin(designerAccount.EmailAddress, "decisions");

                    //Login with designer and check
                    var homePage = new HomePage(driver);
                    // Waits for the spinner so the folder tree and its selected node are final
                    // before they are read.
                    homePage.WaitForPortalSpinner();
                    // False means the check passes only when System is missing, since designers
                    // are not administrators.
                    FrameworkUnitTestAssertion.Assert(homePage.LeftPanel.FolderTree.IsNodeVisible("System", false), $"Fail: System folder should not be present for non-administrator group.");
                    // A designer is expected to land with My Apps selected; the failure message
                    // shows whichever node was selected instead.
                    FrameworkUnitTestAssertion.Assert(homePage.LeftPanel.FolderTree.SelectedNode == "My Apps",
                        $"Fail: 'My Apps' folder is not displayed as selected on folder tree, when logged in with a designer account, selected folder is '{homePage.LeftPanel.FolderTree.SelectedNode}'");

                    //Actions related to account
                    homePage.TopBar.Header.ClickOnAccountIcon();
                    // The menu model is built after the account icon is clicked, so it finds the
                    // menu that opened.
                    var portalActionsMenu = new PortalActionsMenu(driver);
                    // Waits for the menu, with a limit of 5, before checking its contents.
                    FrameworkUnitTestAssertion.Assert(portalActionsMenu.IsVisibleWithWait(5), "Fail: Action menu is not displayed after clicking on account icon.");
                    // The complete set of account-menu actions a designer should see; Switch to
                    // Portal appears because a designer lands in the studio.
                    var expectedActions = new[]
                                        {
                                            "Lock Portal",
                                            "Submit Feedback",
                                            "Account Impersonation",
                                            "Change Password",
                                            "Switch to Portal",
                                            "My Account",
                                            "About",
                                            "Logout"
                                        };
                    // Compares the actions shown in the menu with the expected list.
                    portalActionsMenu.AssertExpectedActions(expectedActions, "Fail: Not getting expected actions on the action menu of Account icon of designer user", 10);

                    // Open folder the designer does not have access to
                    homePage = new HomePage(driver, new HomePageOptions { FolderId = "ACCOUNTS FOLDER", PageName = "Accounts Page" });
                    // The accounts folder is one the designer has no permission for, so the page
                    // that loads should be the error page, not a folder view.
                    homePage.WaitForPortalSpinner();
                    //Error page should get opened
                    var errorPage = new ErrorPage(driver);
                    // Reads the message shown by the error page.
                    var errorMessage = errorPage.ErrorMessage;
                    // The expected text is upper case, with a bracketed tag in front, and the
                    // comparison below is exact.
                    var expectedErrorMessage = "[BUSINESSRULE] USER DOES NOT HAVE PERMISSION TO ACCESS THIS FOLDER";
                    // Uses plain string equality, so any change in case or wording on the server
                    // fails the test.
                    FrameworkUnitTestAssertion.Assert(errorMessage == expectedErrorMessage, $"Fail: Correct error message is not displayed after navigating to a folder whose do not have permission to access, expected message '{expectedErrorMessage}' but getting '{errorMessage}'");

                    // OpenPortal moves from the error page back to the user portal.
                    errorPage.OpenPortal();
                    //Home folder view gets displayed with user portal loaded
                    homePage.WaitForPortalSpinner();
                    // A new model is built because the page changed after OpenPortal.
                    homePage = new HomePage(driver);
                    // The header title tells the user portal apart from the studio, whose title
                    // other tests check as a longer string.
                    homePage.TopBar.Header.AssertTitle("DECISIONS", "Fail: User Portal is not active after clicking on 'Open Portal' on the error page.");
                    // The breadcrumb of a user's home folder is the account email followed by "
                    // Home", so this confirms the user landed in their own home folder.
                    homePage.TopBar.NavigationBar.AssertBreadCrumbPath(designerAccount.EmailAddress + " Home", "Fail: Not navigated to the users home folder after clicking on 'Open Portal' on the error page.");

                    //Switch back to studio portal
                    WebTestsHelper.SwitchToStudioPortal(homePage, driver);
                }
                finally
                {
                    // Cleanup created user
                    new ORM<Account>().Delete(designerAccount);
                }
            });
        }

        /// <summary>
        /// Creates a group named TestG through the Create Group dialog, checks it appears in the
        /// groups report, deletes it through the row action and checks the row is gone.
        /// </summary>
        [Test]
        public void CreateDeleteGroup()
        {
            // Runs the whole create-and-delete sequence in one browser session.
            WebTestRunner.RunTest(driver =>
            {
                // The name is fixed, not unique, so the finally block searches for it by name to
                // remove any copy left over after a failure.
                var groupName = "TestG";
                // The finally block deletes the group if it still exists, whether the UI steps
                // succeed or fail.
                try
                {
                    // Open the default folder
                    var homePage = new HomePage(driver, "GROUPS FOLDER", "Folder View");
                    // Waits for the spinner so the folder's action bar is ready before it is
                    // clicked.
                    homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(10));

                    // Open the Creat Group form dialog
                    var portalActionBar = new PortalActionsBar(homePage);
                    // Create Group sits under the All entry of the secondary action category, so
                    // that path is clicked.
                    portalActionBar.ActionBar.ClickOnAction(ActionCategory.Secondary, "All", "Create Group");
                    // Waits for the spinner so the dialog exists before its model is built.
                    homePage.WaitUntilSpinnerGone();

                    // Fill in the group name in the create group form
                    var propertyGridDialog = new PropertyGridDialog(homePage, "Create Group");
                    // Finds the name field by its label in the dialog's property grid.
                    var groupNameEditor = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<StringEditor>("Group Name");
                    // Setting Text types the name into the field.
                    groupNameEditor.Text = groupName;
                    // Waits for every validation on the name field to clear before submitting, so
                    // a required-field message shown before typing does not block the submit.
                    groupNameEditor.Validation.WaitUntilAllValidationsGone();
                    // Submits the property grid, which creates the group on the server.
                    propertyGridDialog.SubmitValueOnPropertyGrid();
                    // Waits for the spinner so the result notification has appeared before it is
                    // checked.
                    homePage.WaitUntilSpinnerGone();
                    
                    // Check that the success notification appears and then close it
                    var notification = new NotificationBox(homePage);
                    // Checks that a notification appeared, then closes it so it cannot cover the
                    // report grid.
                    notification.CheckAndCloseNotification();

                    // Verify that the group name appears in the groups report viewer
                    var reportViewPart = homePage.GetComponentByID<ReportViewerPart>("00614712-c614-4e46-91b8-61118e56033a");
                    // Grid mode is needed for the IsRowPresent and row-action calls below.
                    reportViewPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    // Switching view mode reloads the report, so the spinner must clear before
                    // rows are read.
                    homePage.WaitUntilSpinnerGone();
                    // The new group must be listed in the groups report before the test deletes it
                    // through the UI.
                    FrameworkUnitTestAssertion.Assert(reportViewPart.ReportViewer.GridView.IsRowPresent(groupName), $"Fail: Group name is not displayed on report viewer of 'Groups' folder after creating it.");

                    // Delete the group
                    reportViewPart.ReportViewer.GridView.ExecuteActionForRow(groupName, "Delete Group");
                    // Delete Group asks for confirmation in a dialog titled Confirm Delete.
                    var confirmBoxDialog = new ConfirmBoxDialog(homePage, "Confirm Delete");
                    // Clicking Yes confirms, and the server then deletes the group.
                    confirmBoxDialog.ClickYes();
                    // Waits on the report part's own spinner, because deleting refreshes only that
                    // report.
                    reportViewPart.WaitUntilSpinnerGone();
                    // The row must be gone after the report refreshes; if it is still there, the
                    // finally block deletes the group instead.
                    FrameworkUnitTestAssertion.Assert(!reportViewPart.ReportViewer.GridView.IsRowPresent(groupName), $"Fail: Group name is still displayed on report viewer of 'Groups' folder after deleting it.");
                }
                finally
                {
                    // Delete the group if it still exists after test
                    new ORM<Group>().Fetch(new FieldWhereCondition("entity_name", QueryMatchType.Equals, groupName)).FirstOrDefault()?.Delete();
                }
            });
        }
        
        /// <summary>
        /// Checks that a group's default URL parameters are added to the portal URL of its members.
        /// Here Chrome=TopBarFolderTreeCollapsed keeps the left panel collapsed through navigation,
        /// a refresh and a switch between studio and portal. The test then changes the parameter to
        /// Chrome=off as admin and checks that all portal chrome is hidden at the next login.
        /// </summary>
        [Test]
        public void GroupWithDefaultUrlParameterTest()
        {
            // LoginUserAndRunTest is given the admin credentials as its last two arguments; the
            // body later logs out and back in as other users.
            WebTestRunner.LoginUserAndRunTest(driver =>
            {
                // LoginUserAfterLogout needs this waitable driver to log out and log back in.
                var driverWait = WebTestsHelper.GetWaitableDriver(driver);
                // The parameter has a Chrome key. Every check below reads the Chrome value from
                // the URL and compares it with the text after '=' in this string.
                var defaultURLParameter = "Chrome=TopBarFolderTreeCollapsed";

                //Creating new group with details
                var newGroup = WebElementHelper.CreateNewGroup("TestGroup", "MY__DESIGNS__FOLDER__ID", defaultURLParameter, null);
                //Creating new designer account and adding it to the new group
                var designerAccount = WebElementHelper.CreateNewAccount(true, "decisions");
                // The new account joins both the new group and Designers. The Designers group
                // gives it access to the folder set as the group's default, and the new group
                // gives it the URL parameter. Both the account and the group exist before the try
                // block, so the finally can always delete them.
                var designerGroup = GroupService.Instance.GetByGroupName(UserContextHolder.GetCurrent(), "DESIGNERS");
                // Add account to designers group for provided that user should have access to the group's default folder and youui definition
                AccountService.Instance.AddAccountToGroups(UserContextHolder.GetCurrent(), designerAccount.AccountID, new[] { newGroup.GroupId, designerGroup.GroupId });
                // The finally block deletes the account first and then the group.
                try
                {
                    //Login with the designer account having new created group also
                    WebElementHelper.LoginUserAfterLogout(driverWait, designerAccount.EmailAddress, "decisions", driver);
                    // A new model is built for the page that loads after the designer logs in.
                    var homePage = new HomePage(driver);
                    // Waits for the spinner so the final URL, after any redirect, is the one being
                    // read.
                    homePage.WaitUntilSpinnerGone();
                    // Pulls only the value of the Chrome parameter from the current URL. That way
                    // the check is not affected by the order of parameters or by other parameters
                    // in the URL.
                    var urlParameterValue = WebTestsHelper.GetUrlParameterValue(homePage.GetCurrentURL(), "Chrome");
                    // The value must be TopBarFolderTreeCollapsed, the text after '=' in
                    // defaultURLParameter.
                    FrameworkUnitTestAssertion.Assert(urlParameterValue.Equals("TopBarFolderTreeCollapsed"), "Fail : When logging with new created user then the url does not contains given default url parameter. Url = " + driver.Url + ", DefaultUrlParameter = " + defaultURLParameter);
                    // Confirms that the session belongs to the new designer and not to the admin
                    // who logged in at the start.
                    FrameworkUnitTestAssertion.Assert(homePage.TopBar.Header.UserName == designerAccount.EmailAddress, $"Fail: Username on portal header is not matching when logged in with new user, Expected '{designerAccount.EmailAddress}'but Getting '{homePage.TopBar.Header.UserName}'.");
                    // The parameter collapses the left panel, so it must be hidden right after
                    // login.
                    FrameworkUnitTestAssertion.Assert(!homePage.LeftPanel.IsDisplayed(), "Fail : When logging with new created user then expected left panel to be collapsed, but its not collapsed.");

                    // Expand the folder tree
                    homePage.ClickOnLeftPanelSwitchIcon();
                    // The switch icon expands the left panel even when the URL still asks for it
                    // to be collapsed.
                    FrameworkUnitTestAssertion.Assert(homePage.LeftPanel.IsDisplayed(), "Fail : Left panel is not expanded after clicking on the left panel switch icon.");

                    //Navigate to the next folder under the folder tree
                    homePage.LeftPanel.FolderTree.Click("Inbox");
                    // Reads the URL again after moving to Inbox; the app must carry the parameter
                    // into URLs produced by in-app navigation.
                    urlParameterValue = WebTestsHelper.GetUrlParameterValue(homePage.GetCurrentURL(), "Chrome");
                    // The value must survive moving to Inbox in the studio folder tree.
                    FrameworkUnitTestAssertion.Assert(urlParameterValue.Equals("TopBarFolderTreeCollapsed"), "Fail : Url does not contains given default url parameter when navigating to inbox folder present on studio's folder tree Url = " + driver.Url + ", DefaultUrlParameter = " + defaultURLParameter);

                    //Refresh the browser after navigating to the folder
                    driver.Navigate().Refresh();

                    //The page gets refreshed now the left panel and top bar gets collapsed apparently after updation
                    homePage = new HomePage(driver);
                    // The refresh replaced the page, so a new model is built and the spinner is
                    // awaited before the URL and panel are checked.
                    homePage.WaitForPortalSpinner();


                    // Reads the URL after the refresh, to check that the parameter is still there.
                    urlParameterValue = WebTestsHelper.GetUrlParameterValue(homePage.GetCurrentURL(), "Chrome");
                    // After a refresh the parameter must still be in the URL.
                    FrameworkUnitTestAssertion.Assert(urlParameterValue.Equals("TopBarFolderTreeCollapsed"), "Fail : Url does not contains given default url parameter when navigating to inbox folder and refrshing browser, Url = " + driver.Url + ", DefaultUrlParameter = " + defaultURLParameter);
                    FrameworkUnitTestAssertion.Assert(!homePage.LeftPanel.IsDisplayed(), "Fail : When refreshing browser after navigating to next folder, then expected left panel to be collapsed, but its not collapsed.");

                    //Expand the folder tree
                    homePage.ClickOnLeftPanelSwitchIcon();

                    //Navigate to the portal from the studio portal
                    homePage = WebTestsHelper.SwitchToUserPortal(homePage, driver);
                    // SwitchToUserPortal returns a new model, and the spinner must clear before
                    // the URL is read.
                    homePage.WaitUntilSpinnerGone();
                    // Reads the Chrome value from the user portal's URL.
                    urlParameterValue = WebTestsHelper.GetUrlParameterValue(homePage.GetCurrentURL(), "Chrome");
                    // The switch between the studio and the user portal must keep the parameter.
                    FrameworkUnitTestAssertion.Assert(urlParameterValue.Equals("TopBarFolderTreeCollapsed"), "Fail : When switching from studio to portal then the url does not contains given default url parameter. Url = " + driver.Url + ", DefaultUrlParameter = " + defaultURLParameter);
                    //After switching form studio to portal folder tree is not expanded apparently
                    FrameworkUnitTestAssertion.Assert(!homePage.LeftPanel.IsDisplayed(), "When switching from studio to portal then expected folder tree to be collapsed, but its not collapsed.");

                    //Expand the folder tree
                    homePage.ClickOnLeftPanelSwitchIcon();
                    // Expands the panel by hand again so that Inbox can be clicked in the user
                    // portal's folder tree.
                    FrameworkUnitTestAssertion.Assert(homePage.LeftPanel.IsDisplayed(), "Fail : Folder tree is not expanded after clicking on the left panel switch icon.");

                    //Navigate to the folder under user portal's folder tree
                    homePage.LeftPanel.FolderTree.Click("Inbox");
                    // Reads the URL after moving to Inbox in the user portal.
                    urlParameterValue = WebTestsHelper.GetUrlParameterValue(homePage.GetCurrentURL(), "Chrome");
                    FrameworkUnitTestAssertion.Assert(urlParameterValue.Equals("TopBarFolderTreeCollapsed"), "Fail : Url does not contains given default url parameter when navigating to inbox folder present on portal's folder tree. Url = " + driver.Url + ", DefaultUrlParameter = " + defaultURLParameter);

                    //Refresh the browser after navigating to the folder present on portal's folde rtree
                    driver.Navigate().Refresh();
                    // The refresh makes the old model stale, so a new one is built.
                    homePage = new HomePage(driver);
                    // Waits for the spinner before reading the URL and the panel state.
                    homePage.WaitUntilSpinnerGone();


                    // Reads the Chrome value once more after the refresh.
                    urlParameterValue = WebTestsHelper.GetUrlParameterValue(homePage.GetCurrentURL(), "Chrome");
                    // After a refresh in the user portal the parameter must still be in the URL.
                    FrameworkUnitTestAssertion.Assert(urlParameterValue.Equals("TopBarFolderTreeCollapsed"), "Fail : Url does not contains given default url parameter when navigating to inbox folder of portal and refrshing browser, Url = " + driver.Url + ", DefaultUrlParameter = " + defaultURLParameter);
                    // The panel must be collapsed again after the refresh, as it was in the
                    // studio.
                    FrameworkUnitTestAssertion.Assert(!homePage.LeftPanel.IsDisplayed(), "Fail : When refreshing browser after navigating to next folder present on portal's folder tree, then expected folder tree to be collapsed, but its not collapsed.");

                    // These options log in as admin with the session cleared first, then open the
                    // group accounts view. Only an admin session can edit the group.
                    var hpOptions = new HomePageOptions
                    {
                        FolderId = "GROUPS FOLDER",
                        PageName = "Group Accounts View",
                        UserId = "admin@decisions.com",
                        Password = "admin",
                        IsClearSession = true
                    };
                    // The constructor performs the login and navigation described by the options.
                    homePage = new HomePage(driver, hpOptions);
                    // Looks up the groups report in this view by its component ID; the same ID is
                    // used wherever the groups list is read.
                    var groupFolderReportViewPart = homePage.GetComponentByID<ReportViewerPart>("098fa42f-773b-447c-9c40-c0f9eb0a9220");
                    groupFolderReportViewPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    // Changing the view mode reloads the report, so the grid is confirmed loaded
                    // before its rows are searched.
                    FrameworkUnitTestAssertion.Assert(groupFolderReportViewPart.ReportViewer.GridView.IsViewLoaded(), $"Fail: Grid view is not loaded as default view on groups folder report viewer.");
                    // The row is found by the group's entity name; CreateNewGroup may store a name
                    // different from the one passed to it.
                    var newGroupEntityName = newGroup.EntityName;
                    FrameworkUnitTestAssertion.Assert(groupFolderReportViewPart.ReportViewer.GridView.IsRowPresent(newGroupEntityName), $"Fail: created '{newGroupEntityName}' group is not present on 'Groups' folder after creating it.");
                    // Edit Group opens a property-grid dialog with the same title.
                    groupFolderReportViewPart.ReportViewer.GridView.ExecuteActionForRow(newGroupEntityName, "Edit Group");
                    var propertyGridDialog = new PropertyGridDialog(homePage, "Edit Group");
                    // This field holds the parameter text given to CreateNewGroup.
                    var defaultURLParameterEditor = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<StringEditor>("Default Url Parameters");

                    //Asserting and updating defaulturlparameter
                    FrameworkUnitTestAssertion.Assert(defaultURLParameterEditor.MatchTextWithWait(defaultURLParameter), $"Fail: Not getting expected value under 'Default Url Parameters' field of created group, expected '{defaultURLParameter}' but getting '{defaultURLParameterEditor.Text}'");

                    //Updating the value of default url parameter
                    defaultURLParameterEditor.Clear();
                    defaultURLParameterEditor.Text = "&Chrome=off";
                    // Waits until the field shows the new text before submitting, so the submit
                    // carries the new value.
                    FrameworkUnitTestAssertion.Assert(defaultURLParameterEditor.MatchTextWithWait("&Chrome=off"), $"Fail: Not getting entered value under 'Default Url Parameters' field of created group, expected '&Chrome=off' but getting '{defaultURLParameterEditor.Text}'");

                    // Saving the group stores the new parameter on the server, where the next
                    // login picks it up.
                    propertyGridDialog.SubmitValueOnPropertyGrid();
                    // A closed dialog means the submit went through without a validation error.
                    FrameworkUnitTestAssertion.Assert(propertyGridDialog.IsDialogClosed(), $"Fail: 'Edit Group' dialog does nor gets closed after submitting its value.");

                    //Login with user that has now new default url parameter set for the new group it has
                    WebElementHelper.LoginUserAfterLogout(driverWait, designerAccount.EmailAddress, "decisions", driver);
                    // Builds a new model for the designer's new session.
                    homePage = new HomePage(driver);
                    // Waits for the spinner so the URL after redirects is the one being read.
                    homePage.WaitUntilSpinnerGone();

                    //Asserting if the page header and navigation bar is not displayed
                    urlParameterValue = WebTestsHelper.GetUrlParameterValue(homePage.GetCurrentURL(), "Chrome");
                    // The Chrome value is now off, taken from the updated group parameter.
                    FrameworkUnitTestAssertion.Assert(urlParameterValue.Equals("off"), "Fail: When logging with new created user then the url does not contains given default url parameter. Url = " + driver.Url + ", DefaultUrlParameter = off'");
                    // With Chrome set to off the header is hidden, and the next two checks expect
                    // the breadcrumb bar and the left panel to be hidden as well.
                    FrameworkUnitTestAssertion.Assert(!homePage.TopBar.Header.IsDisplayed(), $"Fail: After setting Default Url Parameters as '&Chrome=off', expected no top bar header.");
                    // The breadcrumb navigation bar must be hidden as well.
                    FrameworkUnitTestAssertion.Assert(!homePage.TopBar.NavigationBar.IsDisplayed(), $"Fail: After setting Default Url Parameters as '&Chrome=off', expected no top bar breadcrumb.");
                    // The left panel must be hidden too, so there is no folder tree to expand.
                    FrameworkUnitTestAssertion.Assert(!homePage.LeftPanel.IsDisplayed(), $"Fail: After setting Default Url Parameters as '&Chrome=off', expected no left panel.");

                    // The portal action bar is the last piece of chrome to check.
                    var portalActionBar = new PortalActionsBar(homePage);
                    // IsDisplayed is given a wait of 5 and must return false; the action bar must
                    // be hidden along with the rest of the chrome.
                    FrameworkUnitTestAssertion.Assert(!portalActionBar.IsDisplayed(5), $"Fail: After setting Default Url Parameters as '&Chrome=off', expected portal action bar to be hidden but it's visible.");
                }
                finally
                {
                    // Clean up created user
                    new ORM<Account>().Delete(designerAccount);
                    // Cleanup created group
                    new ORM<Group>().Delete(newGroup);
                }
            }, null, true, null, "admin@decisions.com", "admin");
        }


        /// <summary>
        /// Creates an account with the en-US language, checks English labels in the left panel,
        /// then sets the account's language to Russian through Edit Account. After a refresh it
        /// checks that the same labels show the expected translated strings.
        /// </summary>
        [Test]
        public void SetAccountLanguageTest()
        {
            // The account is created inside the callback, before the try block, so the finally
            // always has it to delete.
            WebTestRunner.RunTest(driver =>
            {
                // The first five characters of a GUID give a short, probably unique suffix for
                // both the account name and the email.
                string accountName = Guid.NewGuid().ToString().Substring(0, 5);
                // Creates the account in the Designers group with the en-US language. Designer
                // rights let it open the accounts folder and edit its own account.
                var account = AccountTestUtility.AddNewAccountInDesignerGroup("TRANSLATION_" + accountName, "translation." + accountName + "@decisions.com", "decisions", "en-US");
                try
                {
                    // This constructor logs in with the given credentials and opens the accounts
                    // page in one step.
                    var homePage = new HomePage(driver, "ACCOUNTS FOLDER", "Accounts Page", account.EmailAddress,
                account.GetPassword(account));
                    // Waits for the spinner so the left-panel labels have been rendered before
                    // they are read.
                    homePage.WaitUntilSpinnerGone();

                    //Check that the left panel text has the correct translation
                    homePage.LeftPanel.WorkflowCatalog.AssertTitle("START WORKFLOW");
                    // These English labels are the baseline; the same two controls are checked
                    // again after the language changes.
                    homePage.LeftPanel.FolderTree.AssertButtonText("FOLDERS");

                    //get edit account dialog
                    var reportViewerPart = homePage.GetComponentByID<ReportViewerPart>("11a0bcc1-8573-4f67-a8cc-d2307152bb6a");
                    // Grid mode is needed so the account's row can be context-clicked.
                    reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;

                    reportViewerPart.ReportViewer.GridView.ContextClickOnEntity("translation." + accountName + "@decisions.com");
                    var contextMenu = new ContextMenu(driver);
                    // Edit Account opens the same Edit Entity dialog used in the other tests.
                    contextMenu.ClickOnAction("Edit Account");


                    //Change the language of the entity for us to check after the change
                    var editPropertyGridDialog = new PropertyGridDialog(homePage, "Edit Entity")
                    {
                        IsColumnPropertyEditorDialog = true
                    };
                    // Language is a combo editor, so the value is picked from a drop-down list
                    // instead of typed.
                    var languageEditor = editPropertyGridDialog.PropertyGrid.GetEditorByDataLabel<ComboEditor>("Language");
                    // The list must be opened before an item can be selected.
                    languageEditor.ClickOnDropDownButton();
                    // Selects the item by its display text.
                    languageEditor.SelectItem("Russian");
                    // Submitting stores the new language on the account.
                    editPropertyGridDialog.SubmitValueOnPropertyGrid();
                    // Waits for the dialog to close; the return value is not checked here.
                    editPropertyGridDialog.IsDialogClosed();

                    // Reload the home page so the workflow catalogue updates
                    homePage.RefreshBrowser();
                    // The refresh reloads the page so that the server renders it in the new
                    // language.
                    homePage.WaitForPortalSpinner();

                    // The refresh made the old model stale, so a new one is built and the spinner
                    // awaited again.
                    homePage = new HomePage(driver);
                    // The labels must have been rendered again before they are read.
                    homePage.WaitForPortalSpinner();

                    //Check that the left panel text now has the correct translation
                    homePage.LeftPanel.WorkflowCatalog.AssertTitle("NACHAT' RABOTU", "After language translation");
                    // The expected labels are the literal strings given here; they are compared
                    // with the rendered title and button text, as in the baseline checks.
                    homePage.LeftPanel.FolderTree.AssertButtonText("PAPKI");
                }
                finally
                {
                    //Cleanup created account
                    new ORM<Account>().Delete(account);
                }
            });
        }

        /// <summary>
        /// Creates a designer account, changes its email through Edit Account (the new address adds
        /// a prefix to the old one), and checks three things. The header user name must follow the
        /// change after a refresh, the home folder breadcrumb must follow it too, and the account
        /// must still log in with the new address and the old password.
        /// </summary>
        [Test]
        public void UpdateAccountEmailAndLogIn()
        {
            // Everything runs in one browser session; the finally block deletes the account
            // whatever its email has become.
            WebTestRunner.RunTest(driver =>
            {
                //Check that the edited account can log in and the data entered is correct as the dynamic link is updated based on email
                //Email made unique to avoid any conflicts with other accounts
                var email = WebTestsHelper.GetUniqueText("test") + "@decisions.com";
                // Create first account
                string accountName = "TEST_" + email;

                // Creates the account in the Designers group, so it can open the accounts folder
                // and edit itself.
                var createdAccount = AccountTestUtility.AddNewAccountInDesignerGroup(accountName, email, "decisions", "en-US");

                // The password is read once, before the email changes, and reused for the login at
                // the end. The email change must not affect the password.
                var password = createdAccount.GetPassword(createdAccount);
                // The finally block deletes createdAccount, whose EmailAddress may by then hold
                // the updated address.
                try
                {
                    // This constructor logs in as the new account and opens the given folder in
                    // the Folder View page.
                    var homePage = new HomePage(driver, "4a35d377-4650-11ea-97fc-902b34399dbf", "Folder View", createdAccount.EmailAddress, password);

                    var expectedUsername = createdAccount.EmailAddress;
                    // The header shows the email of the logged-in account.
                    var actualUsername = homePage.TopBar.Header.UserName;
                    // Checks that the session belongs to the new account before anything is
                    // changed.
                    FrameworkUnitTestAssertion.Assert(actualUsername == createdAccount.EmailAddress, $"Fail: Current log in user name does not match, Expected:{expectedUsername}, "
                        + $"Actual:{actualUsername}");

                    // Verify that the home folder breadcrumb works
                    homePage.TopBar.NavigationBar.ClickOnHomeIcon();
                    // Wait until page loads
                    homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(2));
                    // The home folder breadcrumb is the Users folder, then the account email
                    // followed by " Home". This gives a baseline before the email changes.
                    homePage.TopBar.NavigationBar.AssertBreadCrumbPath($"Users>{createdAccount.EmailAddress} Home", "Fail: Email address on home page breadcrumb does not match");

                    // Edit account and change email as the same to check that the account is still able to log in
                    homePage = new HomePage(driver, "ACCOUNTS FOLDER", "Accounts Page");
                    // The page was rebuilt for the accounts folder, so the spinner must clear
                    // before the report viewer part is looked up.
                    homePage.WaitForPortalSpinner();

                    // The accounts report, found by the same component ID as in the other account
                    // tests.
                    var reportViewerPart = homePage.GetComponentByID<ReportViewerPart>("11a0bcc1-8573-4f67-a8cc-d2307152bb6a");
                    // Grid mode is needed so the account's row can be context-clicked.
                    reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;

                    // The row is still found by the old email, since the change has not been made
                    // yet.
                    reportViewerPart.ReportViewer.GridView.ContextClickOnEntity(createdAccount.EmailAddress);
                    var contextMenu = new ContextMenu(driver);
                    // Opens the Edit Entity dialog for this account.
                    contextMenu.ClickOnAction("Edit Account");
                    //Change email and checking
                    var editPropertyGridDialog = new PropertyGridDialog(homePage, "Edit Entity")
                    {
                        IsColumnPropertyEditorDialog = true
                    };
                    // Keeps the address from before the change.
                    var defaultAccountEmail = createdAccount.EmailAddress;
                    //Change the email
                    var userEmailEditor = editPropertyGridDialog.PropertyGrid.GetEditorByDataLabel<StringEditor>("Email");
                    // Clears the field so the new text replaces the old address instead of being
                    // added to it.
                    userEmailEditor.Clear();
                    // The new address is the old one with an "updated_" prefix. The assertions
                    // that follow use createdAccount.EmailAddress, which now holds the updated
                    // address.
                    createdAccount.EmailAddress = "updated_" + createdAccount.EmailAddress;
                    userEmailEditor.Text = createdAccount.EmailAddress;
                    // Submitting stores the new email on the server.
                    editPropertyGridDialog.SubmitValueOnPropertyGrid();
                    // Waits for the dialog to close before moving on.
                    editPropertyGridDialog.IsDialogClosed();

                    // Verify that the home folder breadcrumb works
                    homePage.LeftPanel.FolderTree.Click("Inbox");
                    // Wait until page loads
                    homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(2));
                    // Moving away to Inbox and then back through the home icon makes the
                    // breadcrumb reload from the server.
                    homePage.TopBar.NavigationBar.ClickOnHomeIcon();
                    // Wait until page loads
                    homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(2));
                    // The breadcrumb now shows the new address, so the home folder's displayed
                    // name follows the account email.
                    homePage.TopBar.NavigationBar.AssertBreadCrumbPath($"Users>{createdAccount.EmailAddress} Home", "Fail: Email address on home page breadcrumb does not match after updating account email");

                    // A full refresh forces the header to reload the user name from the server.
                    homePage.RefreshBrowser();
                    // The refresh made the old model stale, so a new one is built.
                    homePage = new HomePage(driver);
                    // Waits briefly for the spinner so the header is drawn before it is read.
                    homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(2));

                    // Both the expected and the actual value now refer to the updated address.
                    var expectedUserName = createdAccount.EmailAddress;
                    // The header shows the name of the logged-in account after the refresh.
                    var actualUserName = homePage.TopBar.Header.UserName;
                    // The header must show the new address after the refresh, with no new login
                    // needed.
                    FrameworkUnitTestAssertion.Assert(actualUserName == createdAccount.EmailAddress, $"Fail: Current log in user name is not updated after updating email and refreshing the browser match, Expected:{expectedUserName}, "
                        + $"Actual:{actualUserName}");

                    // Opens the account menu so the test can log out.
                    homePage.TopBar.Header.ClickOnAccountIcon();

                    //Actions related to account
                    var portalActionsMenu = new PortalActionsMenu(driver);
                    // After logout the browser is on the login page, where the next step logs in
                    // with the new address.
                    portalActionsMenu.ClickOnAction("Logout");

                    //Login with the newly created account
                    var loginPage = new LoginPage(homePage);
                    //Doing login
                    homePage = loginPage.DoLogin(createdAccount.EmailAddress, password);
                    // Wait until page loads
                    homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(2));
                    // Verify that the home folder breadcrumb works
                    homePage.TopBar.NavigationBar.ClickOnHomeIcon();
                    // Wait until page loads
                    homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(2));
                    // The last check: after a fresh login with the new address, the home folder
                    // breadcrumb still matches it.
                    homePage.TopBar.NavigationBar.AssertBreadCrumbPath($"Users>{createdAccount.EmailAddress} Home", "BreadCrumb path does not match");
                }
                finally
                {
                    // Cleanup created user
                    new ORM<Account>().Delete(createdAccount);
                }

            });
        }


        /// <summary>
        /// Adds a never-expiring impersonation grant through the account menu's Account
        /// Impersonation dialog, with a new account as the impersonation-from account. The test
        /// then logs in as that account, uses Login As to impersonate the admin, runs a flow whose
        /// output names both identities, and checks that logging out while impersonating returns to
        /// the login page.
        /// </summary>
        [Test]
        public void AccountImpersonationTest()
        {
            // Starts as null so the finally block can tell whether the account was ever created
            // before it cleans up.
            Account newAccount = null;
            // One ORM instance is shared by the cleanup calls that store the admin record and
            // delete the new account.
            var orm = new ORM<Account>();
            // The admin record is fetched before the test starts, so the finally block can remove
            // the grant from it and store it again.
            var adminAccount = AccountService.Instance.GetByEmail(UserContextHolder.GetCurrent(), "admin@decisions.com");
            
            try
            {
                // The account is created inside the try block, so the null check in finally covers
                // a failure here.
                newAccount = Helpers.GetNewAccount();

                WebTestRunner.RunTest(driver =>
                {
                    // Opens a folder in its List page in the default session; the account icon
                    // menu is used from there.
                    var homePage = new HomePage(driver, "43a5b706-3f49-11e4-bee1-902b3460db21", "List");
                    homePage.WaitForPortalSpinner();
                    // The account icon opens the menu that holds Account Impersonation.
                    homePage.TopBar.Header.ClickOnAccountIcon();

                    //Actions related to account
                    var portalActionsMenu = new PortalActionsMenu(driver);
                    // Waits for the menu, with a limit of 5, before clicking an action in it.
                    FrameworkUnitTestAssertion.Assert(portalActionsMenu.IsVisibleWithWait(5), "Fail: Action menu is not displayed after clicking on studio's account icon.");

                    portalActionsMenu.ClickOnAction("Account Impersonation");
                    // The outer dialog lists the allowed impersonations and is laid out as a
                    // column property editor.
                    PropertyGridDialog propertyGridDialog = new PropertyGridDialog(homePage, "Add Account Impersonation", true);
                    propertyGridDialog.IsColumnPropertyEditorDialog = true;

                    // Allowed Impersonations is a list editor; Add opens a nested dialog for one
                    // entry.
                    var allowedAccountImpersonations = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<LinkArrayEditor>("Allowed Impersonations");
                    allowedAccountImpersonations.Add();
                    // The nested dialog for a single grant has its own title and property grid.
                    PropertyGridDialog formDialog = new PropertyGridDialog(homePage, "Add Allowed Impersonations");
                    // Despite its name, this is the string editor for the account that will be
                    // allowed to impersonate.
                    var accountEmailId = formDialog.PropertyGrid.GetEditorByDataLabel<StringEditor>("Impersonation From Account");
                    // Before any input the field must show its Account is Required validation.
                    FrameworkUnitTestAssertion.Assert(accountEmailId.Validation.HasValidationWithMessage("Account is Required"), $"Fail: Required validation is not displayed for account");
                    // Entering the new account's email must clear that validation.
                    accountEmailId.Text = newAccount.EmailAddress;
                    // WaitUntilAllValidationsGone returns true once the field has no validation
                    // left.
                    FrameworkUnitTestAssertion.Assert(accountEmailId.Validation.WaitUntilAllValidationsGone(), $"Fail: Validation is still displayed even after providing correct value");
                    
                    // The grant has start and end date editors, each set by picking from a
                    // calendar.
                    DateAndTimeEditor startDateEditor = formDialog.PropertyGrid.GetEditorByDataLabel<DateAndTimeEditor>("Start Date");
                    // The end date editor, also set through the calendar.
                    DateAndTimeEditor endDateEditor = formDialog.PropertyGrid.GetEditorByDataLabel<DateAndTimeEditor>("End Date");

                    DateTime endDateValue = new DateTime(2020, 3, 3, 15, 25, 0); // 2020-03-03 15:25:00
                    DateTime startDateValue = new DateTime(2020, 1, 1, 5, 20, 0); // 2020-01-01 05:20:00
                    // Both values are picked from the calendar popups, the end date before the
                    // start date.
                    endDateEditor.SelectDateTimeFromCalendar(endDateValue);
                    startDateEditor.SelectDateTimeFromCalendar(startDateValue);

                    // HasDateTimeValue checks that the editor holds the exact date and time
                    // picked; the message prints both the expected and the stored value.
                    FrameworkUnitTestAssertion.Assert(endDateEditor.DateControl.HasDateTimeValue(endDateValue), $"DateTime value does not get saved when selecting using calendar for EndDate editor.Expected:'{endDateValue}' Getting:'{endDateEditor.DateControl.Value}'");
                    // The same check for the start date editor.
                    FrameworkUnitTestAssertion.Assert(startDateEditor.DateControl.HasDateTimeValue(startDateValue), $"DateTime value does not get saved when selecting using calendar for StartDate editor.Expected:'{startDateValue}' Getting:'{startDateEditor.DateControl.Value}'");

                    // With this editor set to true the grant never expires.
                    BoolEditor never_expire = formDialog.PropertyGrid.GetEditorByDataLabel<BoolEditor>("Set Impersonation To Never Expire");
                    // Setting Value ticks the box.
                    never_expire.Value = true;

                    // Waits for the nested dialog's spinner so the submit is not lost while the
                    // form is still updating.
                    formDialog.WaitUntilSpinnerGone();
                    // Submits the single grant and returns to the outer dialog.
                    formDialog.SubmitValueOnPropertyGrid();
                    // The outer list must now show an entry for the new account before the outer
                    // dialog is saved.
                    allowedAccountImpersonations.AssertItemAdded(newAccount.EmailAddress, "Added account is not displayed");
                    // Saving the outer dialog stores the grant on the server.
                    propertyGridDialog.SubmitValueOnPropertyGrid();
                    // Waits for the spinner so the save has finished before the session changes.
                    homePage.WaitUntilSpinnerGone();

                    // Check if new account has the privilege to impersonate admin
                    var hpOptions = new HomePageOptions
                    {
                        UserId = newAccount.EmailAddress,
                        Password = newAccount.GetPassword(newAccount),
                        FolderId = "43a5b706-3f49-11e4-bee1-902b3460db21",
                        PageName = "List",
                        IsClearSession = true
                    };
                    // Clears the session and logs in as the new account with the password saved
                    // when it was created.
                    homePage = new HomePage(driver, hpOptions);
                    // Waits for the spinner so the page is ready before the account icon is
                    // clicked.
                    homePage.WaitForPortalSpinner();
                    // Opens the new account's own menu, where the grant should add Login As.
                    homePage.TopBar.Header.ClickOnAccountIcon();

                    //Account Impersonation
                    portalActionsMenu = new PortalActionsMenu(driver);
                    // Waits for the menu, with a limit of 5.
                    FrameworkUnitTestAssertion.Assert(portalActionsMenu.IsVisibleWithWait(5), "Fail: Action menu is not displayed after clicking on studio's account icon.");
                    // Login As... appears only for an account that holds an impersonation grant,
                    // so this confirms the stored grant.
                    FrameworkUnitTestAssertion.Assert(portalActionsMenu.HasActionPresent("Login As...", 5), $"Fail : 'Login As...' action is not present on studio's account action menu.");
                    // Login As opens a dialog to pick which account to impersonate.
                    portalActionsMenu.ClickOnAction("Login As...");

                    var impersonateDialog = new ImpersonateDialog(homePage, "Login As");
                    // Picks the built-in admin account and starts impersonating it.
                    impersonateDialog.PickAccount("admin@decisions.com").Impersonate();
                    // The dialog must close once the impersonation starts.
                    FrameworkUnitTestAssertion.Assert(impersonateDialog.IsDialogClosed(), "Fail: ImpersonateDialog does not gets closed after click on Impersonate button");
                    // Waits for the portal to reload under the impersonated identity.
                    homePage.WaitForPortalSpinner();

                    //Execute flow to get actual Admin of the account
                    var flowGuid = "065e49ca-6d00-11ea-aa18-408d5c973c5c";

                    // While impersonating, the header shows an extra line naming the account being
                    // impersonated, with the exact prefix used here.
                    FrameworkUnitTestAssertion.Assert(homePage.TopBar.Header.ImpersonatingUserName == "Impersonating: admin@decisions.com", "Impersonating username doesn't matched that displaying on portal header");

                    // The header search box is used to find the flow by its ID.
                    SearchBox searchBox = homePage.TopBar.Header.SearchBar;
                    // Typing the flow ID brings up matching suggestions.
                    searchBox.Text = flowGuid;
                    // Enter runs the search so the suggestion list fills.
                    searchBox.Enter();
                    // The suggestion is found by its display text; a context click opens the menu
                    // with Run Flow.
                    searchBox.SuggestionList.ContextClickOnListItem("ImpersonationUserText");
                    // A new context-menu model is built for the menu that just opened.
                    var contextMenuForFlow = new ContextMenu(driver);
                    // Waits for the menu, with a limit of 5, before clicking Run Flow.
                    contextMenuForFlow.IsVisibleWithWait(5);
                    // Runs the flow, which reports the real user and the impersonated user.
                    contextMenuForFlow.ClickOnAction("Run Flow");
                    // Waits for the flow to finish so its result dialog is open.
                    homePage.WaitForPortalSpinner();

                    // The flow's result appears in a form dialog.
                    var flowResultDialog = new FormDialog(homePage);
                    // The label that shows the flow's output, found by its component ID.
                    SilverLabel message = flowResultDialog.GetComponentByID<SilverLabel>("f316c548-f50b-4f2d-bfe2-64a6ac8c7ee2");

                    // Get current logged in user and the Admin of the account from the flow
                    var s = newAccount.EmailAddress + " as " + adminAccount.EmailAddress;
                    // The expected text is the real user's email, then " as ", then the admin's
                    // email, which shows both identities are known while impersonating.
                    message.AssertUntilTextMatch(s, "ImpersonationUserText does not contains expected text");

                    //Close the dialog with flow result
                    flowResultDialog.Close();
                    // Closing the dialog shows the portal again, where the account icon can be
                    // clicked.
                    homePage.WaitUntilSpinnerGone();

                    // Log out while impersonating
                    homePage.TopBar.Header.ClickOnAccountIcon();
                    // Opens the account menu while still impersonating.
                    portalActionsMenu = new PortalActionsMenu(driver);
                    // Logs out while impersonating; the next check expects the login page.
                    portalActionsMenu.ClickOnAction("Logout");
                    // Waits for the logout to finish before the login page is checked.
                    homePage.WaitUntilSpinnerGone();

                    // Logging out should redirect to the login page
                    FrameworkUnitTestAssertion.Assert(new LoginPage(driver).IsPageDisplayed(5), " Logging out when impersonating an account doesn't redirect to login page");
                });
            }
            finally
            {
                // If the account was never created, no grant was saved for it, so there is nothing
                // to undo.
                if (newAccount != null)
                {
                    // The grant is stored on the admin account's record, so it is removed there
                    // and stored again before the account it names is deleted.
                    adminAccount.RemoveImpersonationAccount(newAccount.AccountID);
                    // Stores the updated admin record.
                    orm.Store(adminAccount);

                    // Cleanup created user
                    orm.Delete(newAccount);
                }
            }
        }


        /// <summary>
        /// Saves the same kind of impersonation grant by running a flow with the admin account and
        /// one never-expiring AllowedAccountImpersonations entry for a new account. In the browser
        /// it then checks Login As and the flow output, then the rule that the studio shows the
        /// admin's folders while impersonating. Last come the two answers to the Stop Impersonating
        /// prompt: No keeps the impersonation, Yes ends it and leaves the user on the user portal.
        /// </summary>
        [Test]
        public void AddImpersonationViaFlow()
        {
            // Created before the try block, so the finally block always has an account to clean
            // up.
            var newAccount = Helpers.GetNewAccount();
            // The admin record that receives the grant and that the finally block strips and
            // stores again.
            var adminAccount = AccountService.Instance.GetByEmail(UserContextHolder.GetCurrent(), "admin@decisions.com");

            // Flow inputs are passed by name: a one-entry array of grants and the account they are
            // added to.
            var flowParams = new[]
            {
                new DataPair("allowedAccountImpersonations",  new[] { new AllowedAccountImpersonations
                    {
                        // The property name is used exactly as the type declares it.
                        AllowedImpresionatonFromAccountEmail = newAccount.EmailAddress,
                        NeverExpires = true
                    }
                }),
                new DataPair("account", adminAccount),
            };

            // The ID of the flow that saves the grant.
            var FlowId = "ef304f3d-2353-11ea-b1e4-00155d380100";
            // The flow runs before any browser step, so the grant exists by the time the new
            // account logs in.
            var engineResults = FlowEngine.StartSyncFlow(FlowId, flowParams);
            // The finally block removes the grant and deletes the account even if a browser step
            // fails.
            try
            {
                WebTestRunner.RunTest(driver =>
                {
                    // Only credentials are given, so the account lands on its default page.
                    var hpOptions = new HomePageOptions
                    {
                        UserId = newAccount.EmailAddress,
                        Password = newAccount.GetPassword(newAccount)
                    };
                    // The constructor logs in as the new account.
                    var homePage = new HomePage(driver, hpOptions);
                    // Waits for the spinner before the account icon is clicked.
                    homePage.WaitForPortalSpinner();
                    // Opens the new account's menu to look for Login As.
                    homePage.TopBar.Header.ClickOnAccountIcon();

                    //Actions related to account
                    var portalActionsMenu = new PortalActionsMenu(driver);
                    // Waits for the menu, with a limit of 5.
                    FrameworkUnitTestAssertion.Assert(portalActionsMenu.IsVisibleWithWait(5), "Fail: Action menu is not displayed after clicking on studio's account icon.");
                    // Login As... present proves that the grant saved by the flow took effect.
                    FrameworkUnitTestAssertion.Assert(portalActionsMenu.HasActionPresent("Login As...", 5), $"Fail : 'Login As...' action is not present on portal's account action menu.");
                    // Opens the dialog for choosing the account to impersonate.
                    portalActionsMenu.ClickOnAction("Login As...");

                    // The dialog used to pick the account to impersonate.
                    var impersonateDialog = new ImpersonateDialog(homePage, "Login As");
                    // Picks the admin and starts impersonating.
                    impersonateDialog.PickAccount("admin@decisions.com").Impersonate();
                    // The dialog must close once the impersonation starts.
                    FrameworkUnitTestAssertion.Assert(impersonateDialog.IsDialogClosed(), "Fail: ImpersonateDialog does not gets closed after click on Impersonate button");
                    // Waits for the portal to reload under the admin identity.
                    homePage.WaitForPortalSpinner();

                    //Execute flow to get actual Admin of the account
                    var flowGuid = "065e49ca-6d00-11ea-aa18-408d5c973c5c";
                    // Impersonation reloaded the portal, so a new model is built.
                    homePage = new HomePage(driver);
                    // The header must show the impersonation line naming the admin.
                    FrameworkUnitTestAssertion.Assert(homePage.TopBar.Header.ImpersonatingUserName == "Impersonating: admin@decisions.com", "Impersonating username doesn't matched that displaying on portal header");

                    // The header search box is used to find the same reporting flow as in the
                    // other impersonation test.
                    SearchBox searchBox = homePage.TopBar.Header.SearchBar;
                    // Typing the flow ID brings up matching suggestions.
                    searchBox.Text = flowGuid;
                    // Enter runs the search so the suggestion list fills.
                    searchBox.Enter();
                    // A context click on the suggestion opens the menu with Run Flow.
                    searchBox.SuggestionList.ContextClickOnListItem("ImpersonationUserText");
                    // A new context-menu model is built for the menu that just opened.
                    var contextMenu = new ContextMenu(driver);
                    // Waits for the menu, with a limit of 5.
                    contextMenu.IsVisibleWithWait(5);
                    // Runs the flow.
                    contextMenu.ClickOnAction("Run Flow");
                    // Waits for the flow's result dialog to open.
                    homePage.WaitForPortalSpinner();
                    // The flow's output appears in a form dialog.
                    FormDialog dialog = new FormDialog(homePage);
                    // The result label, found by the same component ID as before.
                    SilverLabel message = dialog.GetComponentByID<SilverLabel>("f316c548-f50b-4f2d-bfe2-64a6ac8c7ee2");
                    // Get current logged in user and the Admin of the account from the flow
                    var s = newAccount.EmailAddress + " as " + adminAccount.EmailAddress;
                    // The label must read "<real email> as <admin email>".
                    message.AssertUntilTextMatch(s, "ImpersonationUserText does not contains expected text");

                    //Close the dialog with flow result
                    dialog.Close();
                    // Waits for the spinner after the dialog closes, before switching portals.
                    homePage.WaitUntilSpinnerGone();

                    // Switch to studio portal should continue impersonating
                    WebTestsHelper.SwitchToStudioPortal(homePage, driver);

                    // Assert that Admin's studio is displayed
                    FrameworkUnitTestAssertion.Assert(homePage.LeftPanel.FolderTree.HasRootNode("System"), "Fail: 'System' root folder is not displayed under the folder tree when navigated to Studio portal while impersonating admin user.");

                    // Stop impersonation
                    homePage.TopBar.Header.ClickOnAccountIcon();
                    // A new menu model is built each time the icon is clicked.
                    portalActionsMenu = new PortalActionsMenu(driver);
                    // Stop Impersonating asks for confirmation in a popup.
                    portalActionsMenu.ClickOnAction("Stop Impersonating");
                    // The confirmation popup for stopping impersonation.
                    var stopImpersonatingPopUp = new StopImpersonatingDialog(homePage);
                    // Answering No must leave the impersonation running, so the menu is opened
                    // again and the action repeated.
                    stopImpersonatingPopUp.ClickNo();

                    // Opens the account menu a second time for the real stop.
                    homePage.TopBar.Header.ClickOnAccountIcon();
                    // A new menu model for the menu that just opened.
                    portalActionsMenu = new PortalActionsMenu(driver);
                    // Asks again to stop impersonating.
                    portalActionsMenu.ClickOnAction("Stop Impersonating");
                    // A new popup model, since the earlier one was closed.
                    stopImpersonatingPopUp = new StopImpersonatingDialog(homePage);
                    // Yes ends the impersonation.
                    stopImpersonatingPopUp.ClickYes();
                    // Waits for the portal to reload under the new account's own identity.
                    homePage.WaitUntilSpinnerGone();
                    // EnsureImpersonationHeaderVisibility with false checks that the impersonation
                    // line has gone from the header.
                    homePage.TopBar.Header.EnsureImpersonationHeaderVisibility(false);

                    // A non-admin who stops impersonating while in the studio lands on the user
                    // portal, whose title is checked here.
                    homePage.TopBar.Header.AssertTitle("DECISIONS", "Fail: Not navigated to the User portal when a non admin user is on Studio portal and stops impersonating admin user.");
                    // HasRootNode is given a wait of 2 and must return false: without admin rights
                    // the System root must not appear.
                    FrameworkUnitTestAssertion.Assert(!homePage.LeftPanel.FolderTree.HasRootNode("System", 2), "Fail: 'System' root folder is displayed under the folder tree when navigated to User portal after stopping impersonating admin user.");

                });
            }
            finally
            {
                // Removes the grant from the admin record and stores it before deleting the
                // account the grant names.
                var orm = new ORM<Account>();
                // Takes the grant for the new account off the admin record.
                adminAccount.RemoveImpersonationAccount(newAccount.AccountID);
                // Stores the admin record without the grant.
                orm.Store(adminAccount);
                // Deletes the new account last.
                orm.Delete(newAccount);
            }

        }

        /// <summary>
        /// Puts a new account in the Administrators group and gives different default folders to
        /// the account, the group and the portal settings. After a login it opens the studio with
        /// an invalid FolderId and checks which default folder the portal falls back to, using a
        /// report that must contain a row named Jasmine Testing.
        /// </summary>
        [Test]
        public void DefaultFolderTestForAccount()
        {
            // Creates the test account.
            var newAccount = Helpers.GetNewAccount();

            //Set the administrator group's folder different then the default folder ID of the account
            var adminGroup = GroupService.Instance.GetByID(UserContextHolder.GetCurrent(), "ADMINISTRATORS GROUP");
            // SetGroups makes Administrators the account's only group.
            newAccount.SetGroups(new Group[] { adminGroup });
            // The account's own default folder, distinct from the group and portal defaults set
            // below.
            newAccount.DefaultFolderId = "43a5b706-3f49-11e4-bee1-902b3460db21";
            // Stores the account's group and default folder on the server.
            newAccount.Store();

            //Set the group default folder different then the account one
            var adminGroupDefaultFolderId = adminGroup.DefaultFolderId;
            // The original group default was saved first; the finally block puts it back, since
            // the Administrators group is shared by all tests.
            adminGroup.DefaultFolderId = "91567457-b4ed-11e8-9e88-a71bd90abfcc";
            // Stores the changed group default.
            adminGroup.Store();

            // Update portal settings
            var portalSettings = ModuleSettingsAccessor<PortalSettings>.GetSettings();
            // The portal-wide default is saved first and restored in finally; the comment there
            // says the designer login depends on it.
            var defaultFolderIdBackup = portalSettings.DefaultFolderId;
            // The portal-wide default, the third distinct value.
            portalSettings.DefaultFolderId = "MY__DESIGNS__FOLDER__ID";
            // Stores the changed portal settings.
            portalSettings.Store();

            // All three changes exist before the try block, so the finally always restores the
            // group and settings and deletes the account.
            try
            {
                // The browser part logs in as the new account and then tests the fallback.
                WebTestRunner.RunTest(driver =>
                {
                    //Log in with the user and go navigate to the URL unit tests folder
                    var homePage = new HomePage(driver, "ab87b38e-96c6-11e6-9bd2-902b34b80ee3", "List", newAccount.EmailAddress, newAccount.GetPassword(newAccount));
                    // Waits for the spinner after the login before navigating away.
                    homePage.WaitForPortalSpinner();
                    // An unknown FolderId in the studio URL makes the portal fall back to a
                    // default folder instead of opening the one asked for.
                    homePage.NavigateToURL(Helpers.GetBaseUrl() + "/Primary/StudioH/?FolderId=someInvalidFolder");
                    // Waits for the fallback page to load.
                    homePage.WaitForPortalSpinner();
                    // The navigation replaced the page, so a new model is built.
                    homePage = new HomePage(driver);
                    // SetMode switches to grid and returns the part, so the lookup and the mode
                    // change fit on one line.
                    var reportViewerPart = homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e").SetMode(ReportViewMode.Grid);
                    // Waits for the report to finish loading.
                    reportViewerPart.WaitUntilSpinnerGone();
                    // Which default folder opened is judged only by the presence of this row.
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsRowPresent("Jasmine Testing"), "User does not navigate on its default folder");
                });
            }
            finally
            {
                // Deletes the account first, then puts back the shared portal settings and the
                // group default folder.
                newAccount.Delete();
                // Update portal settings back to be able to login with designer
                portalSettings.DefaultFolderId = defaultFolderIdBackup;
                // Stores the restored portal settings.
                portalSettings.Store();
                // Puts back the group's original default folder.
                adminGroup.DefaultFolderId = adminGroupDefaultFolderId;
                // Stores the restored group.
                adminGroup.Store();
            }
        }

        /// <summary>
        /// Same sequence as DefaultFolderTestForAccount, except that the account has no default
        /// folder of its own. The Administrators group's default is set to the folder the other
        /// test gave the account, and the portal default stays different, so the fallback must come
        /// from the group.
        /// </summary>
        [Test]
        public void DefaultFolderTestForGroup()
        {
            // Creates the test account.
            var newAccount = Helpers.GetNewAccount();

            //Set the administrator group's folder different then that what the account has
            var adminGroup = GroupService.Instance.GetByID(UserContextHolder.GetCurrent(), "ADMINISTRATORS GROUP");
            // Administrators is made the account's only group.
            newAccount.SetGroups(new Group[] { adminGroup });
            // Only the group membership is stored; no default folder is set on the account.
            newAccount.Store();

            //Set the administrator group's folder different then the administrator one
            var adminGroupDefaultFolderId = adminGroup.DefaultFolderId;
            // The group default is now the only candidate apart from the portal default.
            adminGroup.DefaultFolderId = "43a5b706-3f49-11e4-bee1-902b3460db21";
            // Stores the changed group default; the original is restored in finally.
            adminGroup.Store();

            // Update portal settings
            var portalSettings = ModuleSettingsAccessor<PortalSettings>.GetSettings();
            // The portal default is saved first and restored in finally.
            var defaultFolderIdBackup = portalSettings.DefaultFolderId;
            // The portal-wide default, which must not be the folder that opens.
            portalSettings.DefaultFolderId = "MY__DESIGNS__FOLDER__ID";
            // Stores the changed portal settings.
            portalSettings.Store();

            // All the changes exist before the try block, so the finally always undoes them.
            try
            {
                // The browser part logs in as the new account and then tests the fallback.
                WebTestRunner.RunTest(driver =>
                {
                    //Log in with the user and go navigate to the URL unit tests folder
                    var homePage = new HomePage(driver, "ab87b38e-96c6-11e6-9bd2-902b34b80ee3", "List", newAccount.EmailAddress, newAccount.GetPassword(newAccount));
                    // Waits for the spinner after the login before navigating away.
                    homePage.WaitForPortalSpinner();
                    // The invalid FolderId makes the portal open a default folder.
                    homePage.NavigateToURL(Helpers.GetBaseUrl() + "/Primary/StudioH/?FolderId=someInvalidFolder");
                    // Waits for the fallback page to load.
                    homePage.WaitForPortalSpinner();
                    // The navigation replaced the page, so a new model is built.
                    homePage = new HomePage(driver);
                    // Switches to grid and keeps the returned part.
                    var reportViewerPart = homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e").SetMode(ReportViewMode.Grid);
                    // Waits for the report to finish loading.
                    reportViewerPart.WaitUntilSpinnerGone();
                    // The same row check as in the account test, reached this time through the
                    // group's default.
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsRowPresent("Jasmine Testing"), "User does not navigate on its default folder");
                });
            }
            finally
            {
                // Deletes the account and restores the shared settings and group, in the same
                // order as the account test.
                newAccount.Delete();
                // Update portal settings back to be able to login with designer
                portalSettings.DefaultFolderId = defaultFolderIdBackup;
                // Stores the restored portal settings.
                portalSettings.Store();
                // Puts back the group's original default folder.
                adminGroup.DefaultFolderId = adminGroupDefaultFolderId;
                // Stores the restored group.
                adminGroup.Store();
            }
        }

        /// <summary>
        /// Creates an account with the user identifier AB123 and then tries to give the built-in
        /// designer account the same identifier, which must raise a duplicate-identifier
        /// validation. It then saves a unique identifier and confirms the stored values. Finally it
        /// restores the designer's original identifier and deletes the created account.
        /// </summary>
        [Test]
        public void AccountUserIdentifierTest()
        {
            // The same test-process context is used to read the designer account now and to update
            // it and look up the created account in finally.
            var userContext = UserContextHolder.GetCurrent();
            // The designer account's current identifier, which may be empty, is saved next so that
            // the finally block can put it back.
            var designerAccount = AccountService.Instance.GetByEmail(userContext, "designer@decisions.com");

            //Store the user identifier if its present
            var userIdentifierBackup = designerAccount.UserIdentifier;

            // The finally block runs whether or not the browser steps fail.
            try
            {
                // The browser steps use the default session.
                WebTestRunner.RunTest(driver =>
                {
                    // Opens the accounts page, where Create Account is offered.
                    var homePage = new HomePage(driver, "ACCOUNTS FOLDER", "Accounts Page");
                    // Waits for the spinner so the action bar is ready.
                    homePage.WaitForPortalSpinner();

                    // The action bar holds the Create Account action.
                    var portalActionBar = new PortalActionsBar(homePage);
                    // Waits until the action bar has loaded before an action is clicked.
                    FrameworkUnitTestAssertion.Assert(portalActionBar.ActionBar.IsActionBarLoadedWithWait(), $"Fail: Portal action bar not loaded on 'Accounts Page' of 'Accounts' folder");
                    // Create Account sits under the All entry of the secondary category, the same
                    // path used for Create Group.
                    portalActionBar.ActionBar.ClickOnAction(ActionCategory.Secondary, "All", "Create Account");
                    // Waits for the Add Account dialog to open.
                    homePage.WaitForPortalSpinner();

                    // The dialog for a new account; its fields are found by their labels.
                    var propertyGridDialog = new PropertyGridDialog(homePage, "Add Account");
                    // Email field of the new account.
                    var userEmailEditor = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<StringEditor>("Email");
                    // A short throwaway address; the finally block looks the account up by it to
                    // delete it.
                    userEmailEditor.Text = "a@b.com";
                    // Both password fields use the password editor type and get the same value.
                    var userPasswordEditor = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<PasswordTextModeEditor>("Password");
                    // A short password for the new account.
                    userPasswordEditor.Text = "abc";
                    // The confirmation must match the password for the form to submit.
                    var userConfirmPasswordEditor = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<PasswordTextModeEditor>("Confirm Password");
                    userConfirmPasswordEditor.Text = "abc";
                    // The Department value is read back at the end of the test to check that it
                    // was stored.
                    var userDepartmentEditor = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<StringEditor>("Department");
                    userDepartmentEditor.Text = "IT";
                    // The identifier field, which must be unique among accounts.
                    var userIdentifierEditor = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<StringEditor>("User Identifier");
                    // The identifier given to the new account, which the designer account will
                    // then try to reuse.
                    userIdentifierEditor.Text = "AB123";

                    // Submits the form, which creates the account.
                    propertyGridDialog.SubmitValueOnPropertyGrid();
                    // The dialog closes only if the form was accepted.
                    FrameworkUnitTestAssertion.Assert(propertyGridDialog.IsDialogClosed(), $"Fail: 'Add Account' property grid dialog does not get closed after submitting its value");
                    // Waits for the accounts report to refresh.
                    homePage.WaitUntilSpinnerGone();

                    // The accounts report, found by its usual component ID.
                    var reportViewerPart = homePage.GetComponentByID<ReportViewerPart>("11a0bcc1-8573-4f67-a8cc-d2307152bb6a");
                    // Grid mode is needed for the row checks and actions below.
                    reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    // Checks that the grid has loaded before its rows are searched.
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsViewLoaded(), $"Fail: Grid view is not loaded as default view on report viewer of 'Accounts' folder or not.");
                    // The new account must be in the list.
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsRowPresent("a@b.com"), $"Fail: 'a@b.com' account is not present on 'Accounts Page' of 'Accounts' folder after creating it.");
                    // The designer account must also be listed, since the next steps edit it.
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsRowPresent("designer@decisions.com"), $"Fail: 'designer@decisions.com' account is not present on 'Accounts Page' of 'Accounts' folder.");

                    // Edit the designer account to give it a duplicate identifier
                    reportViewerPart.ReportViewer.GridView.ExecuteActionForRow("designer@decisions.com", "Edit Account");
                    //Validating that no validation is displayed before entering any value on the User Identifier field
                    propertyGridDialog = new PropertyGridDialog(homePage, "Edit Entity");
                    // A new dialog model is built for the designer account's edit dialog; it is
                    // then used to find the identifier field.
                    userIdentifierEditor = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<StringEditor>("User Identifier");
                    // No validation may show before the field is changed.
                    FrameworkUnitTestAssertion.Assert(!userIdentifierEditor.Validation.HasValidations(), $"Fail: Validation is displayed on 'User Identifier' field of designer account when editing it.");

                    //Giving designer account user identifier same as one of other account and validating the dispaly of error
                    userIdentifierEditor.Text = "AB123";
                    // The exact message for an identifier already held by another account,
                    // including the case where that account was deleted.
                    var expectedErrorMessage = "Account with the same identifier already exists. If the account was previously deleted, undelete this account first.";
                    // Typing the new account's identifier must raise this message on the
                    // designer's field.
                    FrameworkUnitTestAssertion.Assert(userIdentifierEditor.Validation.HasValidationWithMessage(expectedErrorMessage), $"Fail: Expected validation is not displayed on 'User Identifier' field of designer account when giving it identifier same as other account.");
                    // Clears the field before typing a new value.
                    userIdentifierEditor.Clear();
                    //Giving designer account unique user identifier and validating it
                    userIdentifierEditor.Text = "AB12";
                    // Once the identifier is unique, every validation must clear.
                    FrameworkUnitTestAssertion.Assert(userIdentifierEditor.Validation.WaitUntilAllValidationsGone(), $"Fail: Validation is still displayed on 'User Identifier' field of designer account after giving it unique identifier.");

                    // Saves the designer account with the new identifier.
                    propertyGridDialog.SubmitValueOnPropertyGrid();
                    // The dialog closes only if the edit was accepted.
                    FrameworkUnitTestAssertion.Assert(propertyGridDialog.IsDialogClosed(), $"Fail: 'Edit Entity' property grid dialog does not get closed after submitting its value");
                    // Waits for the accounts report to refresh.
                    homePage.WaitUntilSpinnerGone();

                    // The report reloads after the save, so the grid is checked before it is
                    // searched again.
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsViewLoaded(), $"Fail: Grid view is not loaded as default view on report viewer of 'Accounts' folder or not.");
                    // The designer row must still be present after the save.
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsRowPresent("designer@decisions.com"), $"Fail: 'designer@decisions.com' account is not present on 'Accounts Page' of 'Accounts' folder.");

                    // Edit the designer account again and verify that its user identifier got updated
                    reportViewerPart.ReportViewer.GridView.ExecuteActionForRow("designer@decisions.com", "Edit Account");
                    // Opens the edit dialog again to read the stored value back.
                    propertyGridDialog = new PropertyGridDialog(homePage, "Edit Entity");
                    // The identifier field, found again in the new dialog.
                    userIdentifierEditor = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<StringEditor>("User Identifier");
                    // The stored identifier must be AB12.
                    FrameworkUnitTestAssertion.Assert(userIdentifierEditor.MatchTextWithWait("AB12"), $"Fail: 'User Identifier' field does not has given value after editing it.");
                    // Submitting without changes closes the dialog.
                    propertyGridDialog.SubmitValueOnPropertyGrid();
                    // The dialog must close after the submit.
                    FrameworkUnitTestAssertion.Assert(propertyGridDialog.IsDialogClosed(), $"Fail: 'Edit Entity' property grid dialog does not get closed after submitting its value");
                    // Waits for the accounts report to refresh.
                    homePage.WaitUntilSpinnerGone();

                    // The report must be loaded again before the new account's row is searched.
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsViewLoaded(), $"Fail: Grid view is not loaded as default view on report viewer of 'Accounts' folder or not.");
                    // The new account must still be listed.
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsRowPresent("a@b.com"), $"Fail: 'a@b.com' account is not present on 'Accounts Page' of 'Accounts' folder.");
                    // Opens the new account's edit dialog to check a field given at creation.
                    reportViewerPart.ReportViewer.GridView.ExecuteActionForRow("a@b.com", "Edit Account");
                    // A new dialog model for the new account.
                    propertyGridDialog = new PropertyGridDialog(homePage, "Edit Entity");
                    // The Department field, found by its label.
                    userDepartmentEditor = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<StringEditor>("Department");
                    // Department must hold the value entered in the Add Account form.
                    FrameworkUnitTestAssertion.Assert(userDepartmentEditor.MatchTextWithWait("IT"), $"Fail: 'Department' field does not has given value after editing it.");
                }
                );
            }
            finally
            {
                // Cleanup created user
                designerAccount.UserIdentifier = userIdentifierBackup;
                // Writes the designer record back with its original identifier through the service
                // layer, not through the UI.
                AccountService.Instance.UpdateAccount(userContext, designerAccount);

                // The created account is found again by the address typed into the form.
                var accountA = AccountService.Instance.GetByEmail(userContext, "a@b.com");
                // Deletes the account created in the form.
                new ORM<Account>().Delete(accountA);
            }
        }

        /// <summary>
        /// Checks Add/Remove Groups for one account in both directions. A new account starts in All
        /// Users only; Designers is added through the selector, and the groups folder must then
        /// list the account under Designers. Designers is then removed through the same dialog, and
        /// the groups folder must no longer list the account under it.
        /// </summary>
        [Test]
        public void AddRemoveGroupsToAccountTest()
        {

            //Creating the new test account
            WebTestRunner.RunTest((driver) =>
            {
                // Created inside the callback and before the try block, so the finally always has
                // it to delete.
                var newAccount = Helpers.GetNewAccount();

                // The finally block deletes the account whatever happens in the UI.
                try
                {
                    // Opens the accounts page.
                    var homePage = new HomePage(driver, "ACCOUNTS FOLDER", "Accounts Page");
                    // Waits for the spinner so the report can be found.
                    homePage.WaitForPortalSpinner();

                    //Getting report viewer which gets loaded by fefault on the report
                    var reportViewPart = homePage.GetComponentByID<ReportViewerPart>("11a0bcc1-8573-4f67-a8cc-d2307152bb6a");
                    // Grid mode is needed for row checks and row actions.
                    reportViewPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    // Checks that the grid has loaded before its rows are searched.
                    FrameworkUnitTestAssertion.Assert(reportViewPart.ReportViewer.GridView.IsViewLoaded(), $"Fail: Grid view is not loaded as default view on report viewer of 'Accounts' folder or not.");
                    //Verifying that the created account exists under the folder
                    var newAccountEmail = newAccount.EmailAddress;
                    // The new account must be listed before its groups are edited.
                    FrameworkUnitTestAssertion.Assert(reportViewPart.ReportViewer.GridView.IsRowPresent(newAccountEmail), $"Fail: '{newAccountEmail}' account is not present on 'Accounts Page' of 'Accounts' folder after creating it.");

                    //Getting the add/remove accounts handler dialog
                    reportViewPart.ReportViewer.GridView.ExecuteActionForRow(newAccountEmail, "Add/Remove Groups");
                    // The dialog is found by its title and by the content selector, because the
                    // same title is used again for the group selector opened from it.
                    var addRemoveGroupsFormDialog = new FormDialog(homePage, "Add/Remove Groups", ".ui-dialog-content");

                    //Checking that the new account shows only 'All Users' group under the 'Add/Remove Groups' dialog as admin
                    var dataGrid = addRemoveGroupsFormDialog.GetComponentByID<SilverAdvancedDataGrid>("415dc92e-1d35-4d7d-b33c-3f00a686e810");
                    var addButton = addRemoveGroupsFormDialog.GetComponentByID<SilverButton>("628420aa-4167-44b2-a3ee-14a34d908674");
                    // A new account belongs only to All Users; the 0 passed to AssertColumnValues
                    // sits between the column name and the expected values.
                    dataGrid.AdvancedGridView.AssertColumnValues("EntityName", 0, new[] { "All Users" }, "Fail: Created new account is not only added to 'All Users' group.");
                    //Opening the group selector of the add/remove groups dialog
                    addButton.Click();
                    // Clicking Add opens a group selector with the same title, so a new dialog
                    // model and a different grid ID are used.
                    var addRemoveGroupsHandlerDialog = new FormDialog(homePage, "Add/Remove Groups", ".ui-dialog-content");
                    // The grid in the selector that lists the groups that can be picked.
                    dataGrid = addRemoveGroupsHandlerDialog.GetComponentByID<SilverAdvancedDataGrid>("007e3fea-258f-48e9-8f12-d16b4e96065d");
                    // The button with the shared ID, here in the selector.
                    addButton = addRemoveGroupsHandlerDialog.GetComponentByID<SilverButton>("628420aa-4167-44b2-a3ee-14a34d908674");

                    // Designers must be offered in the selector.
                    FrameworkUnitTestAssertion.Assert(dataGrid.AdvancedGridView.IsRowPresent("Designers"), "Fail: 'Designers' group is not present on 'Add/Remove Groups' form dialog.");
                    //Selecting Administrators group for the account
                    dataGrid.AdvancedGridView.ClickOnMultiSelectIconFromRowText("Administrators");
                    // The row's checkbox must be ticked after the click.
                    FrameworkUnitTestAssertion.Assert(dataGrid.AdvancedGridView.HasRowSelectIconChecked("Administrators"), $"Fail: 'Administrators' row's check box is not selected after clicking on it.");
                    // A context-menu model, used to check that no menu opened.
                    var contextMenu = new ContextMenu(driver);
                    // Ticking a checkbox must not open a row action menu; the check waits 2 before
                    // deciding.
                    FrameworkUnitTestAssertion.Assert(!contextMenu.IsVisibleWithWait(2), "Fail: Action menu is displayed clicking on check box of row's on the 'Add/Remove Groups' dialog.");

                    //Selecting Designers group for the account
                    dataGrid.AdvancedGridView.ClickOnMultiSelectIconFromRowText("Designers");
                    // The Designers row's checkbox must now be ticked.
                    FrameworkUnitTestAssertion.Assert(dataGrid.AdvancedGridView.HasRowSelectIconChecked("Designers"), $"Fail: 'Designers' row's check box is not selected after clicking on it.");

                    // A model for the menu that opens when several rows are selected.
                    var groupActions = new GroupActions(driver);
                    // Selecting rows in this grid must not open the group action menu either.
                    FrameworkUnitTestAssertion.Assert(!groupActions.IsVisibleWithWait(2), "Fail: Group action menu is displayed clicking on check box of row's on the 'Add/Remove Groups' dialog.");

                    //Unselecting Administrator group
                    dataGrid.AdvancedGridView.ClickOnMultiSelectIconFromRowText("Administrators");
                    // Passing false checks that the box is now unticked; only Designers stays
                    // selected.
                    FrameworkUnitTestAssertion.Assert(dataGrid.AdvancedGridView.HasRowSelectIconChecked("Administrators", false), $"Fail: 'Administrators' row's check box is not de-selected after clicking on it.");

                    // Confirms the selection, so only Designers is added.
                    addButton.Click();
                    // Waits for the spinner while the selector closes and the first dialog
                    // updates.
                    homePage.WaitUntilSpinnerGone();

                    // Back in the first dialog, found again by title and content selector.
                    addRemoveGroupsHandlerDialog = new FormDialog(homePage, "Add/Remove Groups", ".ui-dialog-content");
                    // The first dialog's grid, which lists the account's current groups.
                    dataGrid = addRemoveGroupsHandlerDialog.GetComponentByID<SilverAdvancedDataGrid>("415dc92e-1d35-4d7d-b33c-3f00a686e810");
                    var removeButton = addRemoveGroupsHandlerDialog.GetComponentByID<SilverButton>("ae662d28-37f0-4302-bd08-db67e776a817");
                    // The account's groups in the dialog must now be All Users and Designers.
                    dataGrid.AdvancedGridView.AssertColumnValues("EntityName", 0, new[] { "All Users", "Designers" }, "Fail: 'Designers' group is not added under group list after selecting it by clicking on Add button");
                    // Closing with this button applies the change to the account.
                    removeButton.Click();
                    //Asserting that after clicking on the OK button the form dialog closes
                    FrameworkUnitTestAssertion.Assert(addRemoveGroupsHandlerDialog.IsDialogClosed(),
                        $"Fail: 'Add/Remove Groups' form dialog does not get closed after clicked on the OK button.");

                    //Accounts In Selected Group gets loaded by clicking on Ok button
                    //Selecting Designers group
                    //Navigating to the groups folder
                    var hpOptions = new HomePageOptions
                    {
                        FolderId = "GROUPS FOLDER",
                        PageName = "Group Accounts View"
                    };
                    // The groups view, where selecting a group shows its accounts in a second
                    // report.
                    homePage = new HomePage(driver, hpOptions);
                    // The groups report, found by its usual component ID.
                    reportViewPart = homePage.GetComponentByID<ReportViewerPart>("098fa42f-773b-447c-9c40-c0f9eb0a9220");
                    // Grid mode is needed to select a row.
                    reportViewPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    // Checks that the grid has loaded before a row is selected.
                    FrameworkUnitTestAssertion.Assert(reportViewPart.ReportViewer.GridView.IsViewLoaded(), $"Fail: Grid view is not loaded as default view on groups in current folder report viewer.");
                    // Selecting the Designers row loads its members into the second report.
                    reportViewPart.ReportViewer.GridView.SelectRowByText("Designers");
                    //Groups List gets updated with the new account
                    var accountsInSelectedGroupReportViewPart = homePage.GetComponentByID<ReportViewerPart>("2908a18b-8fe5-4b93-b85a-9d2e1494ce0a");
                    // Grid mode is needed for the row check.
                    accountsInSelectedGroupReportViewPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    // The member report must have loaded.
                    FrameworkUnitTestAssertion.Assert(accountsInSelectedGroupReportViewPart.ReportViewer.GridView.IsViewLoaded(), $"Fail: Grid view is not loaded as default view on accounts in selected group report viewer.");
                    // The new account must now be a member of Designers.
                    FrameworkUnitTestAssertion.Assert(accountsInSelectedGroupReportViewPart.ReportViewer.GridView.IsRowPresent(newAccountEmail), $"Fail: '{newAccountEmail}' account is not present under the 'Designers' group on 'Accounts In Selected Group' report viewer after adding group for the account via 'Add/Remove Groups' action.");

                    //Navigating to the accounts folder
                    hpOptions = new HomePageOptions
                    {
                        FolderId = "ACCOUNTS FOLDER",
                        PageName = "Accounts Page"
                    };
                    // Returns to the accounts page to open Add/Remove Groups again.
                    homePage = new HomePage(driver, hpOptions);
                    // Waits for the spinner so the report can be found.
                    homePage.WaitUntilSpinnerGone();

                    //Verify that the account is still present on the accounts report and the group is present under the add/remove handler
                    reportViewPart = homePage.GetComponentByID<ReportViewerPart>("11a0bcc1-8573-4f67-a8cc-d2307152bb6a");
                    // Grid mode is needed for the row action.
                    reportViewPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    // The grid must have loaded before the row action runs.
                    FrameworkUnitTestAssertion.Assert(reportViewPart.ReportViewer.GridView.IsViewLoaded(), $"Fail: Grid view is not loaded as default view on report viewer of 'Accounts' folder or not.");
                    // Opens Add/Remove Groups for the new account again.
                    reportViewPart.ReportViewer.GridView.ExecuteActionForRow(newAccountEmail, "Add/Remove Groups");
                    // The dialog model, again found by title and content selector.
                    addRemoveGroupsHandlerDialog = new FormDialog(homePage, "Add/Remove Groups", ".ui-dialog-content");
                    // The account's current groups are in this grid.
                    dataGrid = addRemoveGroupsHandlerDialog.GetComponentByID<SilverAdvancedDataGrid>("415dc92e-1d35-4d7d-b33c-3f00a686e810");
                    // Verify that the account still has two groups
                    dataGrid.AdvancedGridView.AssertColumnValues("EntityName", 0, new[] { "All Users", "Designers" }, "Fail: Not getting correct groups for the new account after adding a group to it.");

                    //Now removing the group
                    dataGrid.AdvancedGridView.ClickOnMultiSelectIconFromRowText("Designers");
                    // Ticking Designers in the dialog's own grid marks it for removal.
                    FrameworkUnitTestAssertion.Assert(dataGrid.AdvancedGridView.HasRowSelectIconChecked("Designers"), $"Fail: 'Designers' row's check box is not selected after clicking on it.");
                    // A context-menu model, used to check that no menu opened.
                    contextMenu = new ContextMenu(driver);
                    // The checkbox click must not open a row action menu.
                    FrameworkUnitTestAssertion.Assert(!contextMenu.IsVisibleWithWait(2), "Fail: Action menu is displayed clicking on check box of row's on the 'Add/Remove Groups' dialog.");
                    // The removal button has a different component ID from the buttons that add
                    // and close.
                    removeButton = addRemoveGroupsHandlerDialog.GetComponentByID<SilverButton>("cf31c0bd-c136-49dc-a9cf-5d4b772bae24");
                    // Removes the ticked group.
                    removeButton.Click();
                    // Waits for the dialog's own spinner while the list is updated.
                    addRemoveGroupsHandlerDialog.WaitUntilSpinnerGone();
                    // The grid is looked up again, since the list was redrawn.
                    dataGrid = addRemoveGroupsHandlerDialog.GetComponentByID<SilverAdvancedDataGrid>("415dc92e-1d35-4d7d-b33c-3f00a686e810");
                    // Only All Users may remain.
                    dataGrid.AdvancedGridView.AssertColumnValues("EntityName", 0, new[] { "All Users" }, $"Fail: Group does not get removed from the list after selecting it and clicking on Remove button.");

                    //Closing the form dialog by clicking on its X icon
                    addRemoveGroupsHandlerDialog.CloseFormDialog();
                    // The X icon must close the dialog, the same as the button used earlier.
                    FrameworkUnitTestAssertion.Assert(addRemoveGroupsHandlerDialog.IsDialogClosed(), $"Fail: 'Add/Remove Groups' form dialog does not get closed after clicked on its cross icon.");


                    //Verifying if the groups and accounts data is updated after adding and removing the group
                    //Navigating to the groups folder
                    hpOptions = new HomePageOptions
                    {
                        FolderId = "GROUPS FOLDER",
                        PageName = "Group Accounts View"
                    };
                    // Opens the groups view again to check membership from the group side.
                    homePage = new HomePage(driver, hpOptions);
                    // The groups report, found by its usual component ID.
                    reportViewPart = homePage.GetComponentByID<ReportViewerPart>("098fa42f-773b-447c-9c40-c0f9eb0a9220");
                    // Grid mode is needed to select a row.
                    reportViewPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    // Checks that the grid has loaded before a row is selected.
                    FrameworkUnitTestAssertion.Assert(reportViewPart.ReportViewer.GridView.IsViewLoaded(), $"Fail: Grid view is not loaded as default view on groups in current folder report viewer.");
                    // Selecting Designers loads its members into the second report.
                    reportViewPart.ReportViewer.GridView.SelectRowByText("Designers");

                    //Group gets selected and accounts in selected group gets loaded
                    accountsInSelectedGroupReportViewPart = homePage.GetComponentByID<ReportViewerPart>("2908a18b-8fe5-4b93-b85a-9d2e1494ce0a");
                    // Grid mode is needed for the row check.
                    accountsInSelectedGroupReportViewPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    // The member report must have loaded.
                    FrameworkUnitTestAssertion.Assert(accountsInSelectedGroupReportViewPart.ReportViewer.GridView.IsViewLoaded(), $"Fail: Grid view is not loaded as default view on accounts in selected group report viewer.");
                    // The account must no longer be a member of Designers.
                    FrameworkUnitTestAssertion.Assert(!accountsInSelectedGroupReportViewPart.ReportViewer.GridView.IsRowPresent(newAccountEmail), $"Fail: '{newAccountEmail}' account is still present under the 'Designers' group on 'Accounts In Selected Group' report viewer after removing the same group for the account via 'Add/Remove Groups' action.");
                }
                finally
                {
                    // Cleanup created user
                    new ORM<Account>().Delete(newAccount);
                }
            }
           );

        }

        /// <summary>
        /// Checks Add/Remove Accounts for one group in both directions. A new group starts with no
        /// members; the built-in designer account is added, and it must then appear among the
        /// group's members and in that account's own groups. After it is removed, the group is
        /// empty again and the account no longer lists the group.
        /// </summary>
        [Test]
        public void AddRemoveAccountsFromGroupTest()
        {
            // The browser steps use the default session.
            WebTestRunner.RunTest((driver) =>
            {
                //Creating the new test group
                var newGroup = Helpers.CreateNewGroup("TestGroup");
                // The group is created before the try block, so the finally always deletes it.
                try
                {
                    // Opens the groups view with its two reports.
                    var homePage = new HomePage(driver, "GROUPS FOLDER", "Group Accounts View");
                    // Waits for the spinner so the reports can be found.
                    homePage.WaitForPortalSpinner();

                    //Getting report viewer which gets loaded by fefault on the report
                    var groupFolderReportViewPart = homePage.GetComponentByID<ReportViewerPart>("098fa42f-773b-447c-9c40-c0f9eb0a9220");
                    // Grid mode is needed for row checks, selection and row actions.
                    groupFolderReportViewPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    // Checks that the grid has loaded before its rows are searched.
                    FrameworkUnitTestAssertion.Assert(groupFolderReportViewPart.ReportViewer.GridView.IsViewLoaded(), $"Fail: Grid view is not loaded as default view on groups in current folder report viewer.");
                    // The row is found by the group's stored entity name, as in the URL parameter
                    // test.
                    var newGroupEntityName = newGroup.EntityName;
                    // The new group must be listed.
                    FrameworkUnitTestAssertion.Assert(groupFolderReportViewPart.ReportViewer.GridView.IsRowPresent(newGroupEntityName), $"Fail: '{newGroupEntityName}' group is not present on groups in current folder report viewer of 'Groups' folder after creating it.");
                    // Selecting the group loads its members into the second report.
                    groupFolderReportViewPart.ReportViewer.GridView.SelectRowByText(newGroupEntityName);

                    //Selecting newly created group by default the report is empty
                    var accountsInSelectedGroupReportViewPart = homePage.GetComponentByID<ReportViewerPart>("2908a18b-8fe5-4b93-b85a-9d2e1494ce0a");
                    // Grid mode is needed for the members report.
                    accountsInSelectedGroupReportViewPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    // Checks that the members report has loaded.
                    FrameworkUnitTestAssertion.Assert(accountsInSelectedGroupReportViewPart.ReportViewer.GridView.IsViewLoaded(), $"Fail: Grid view is not loaded as default view on accounts in selected group report viewer.");
                    // A new group has no members, so the report shows its no-data state.
                    FrameworkUnitTestAssertion.Assert(accountsInSelectedGroupReportViewPart.ReportViewer.GridView.HasNoDataWithWait(), $"Fail: No data to display message is not displayed on accounts in selected group report viewer after selecting newly created group.");

                    //Opening the add remove handler form dialog
                    groupFolderReportViewPart.ReportViewer.GridView.ExecuteActionForRow(newGroupEntityName, "Add/Remove Accounts");
                    // The dialog model, found by title and content selector.
                    var addRemoveAccountsFormDialog = new FormDialog(homePage, "Add/Remove Accounts", ".ui-dialog-content");
                    // The grid in this dialog lists the group's current members.
                    var dataGrid = addRemoveAccountsFormDialog.GetComponentByID<SilverAdvancedDataGrid>("70aa5a09-b1dd-4ede-a6f2-1923f2f6c673");
                    // Opens the account selector; the same component ID confirms the selector's
                    // choice below.
                    var addButton = addRemoveAccountsFormDialog.GetComponentByID<SilverButton>("628420aa-4167-44b2-a3ee-14a34d908674");

                    // The group starts empty, so this grid shows its no-data state too.
                    FrameworkUnitTestAssertion.Assert(dataGrid.AdvancedGridView.HasNoDataWithWait(), $"Fail: No data to display message is not displayed on advanced data grid of 'Add/Remove Accounts' form dialog of newly created group.");
                    // Opens the account selector.
                    addButton.Click();
                    //Re-opening the account selector dialog and selecting the designer account
                    addRemoveAccountsFormDialog = new FormDialog(homePage, "Add/Remove Accounts", ".ui-dialog-content");
                    // The selector has the same title, so a new model and a different grid ID are
                    // needed.
                    dataGrid = addRemoveAccountsFormDialog.GetComponentByID<SilverAdvancedDataGrid>("a87d8e4e-c2c9-4e36-b22b-028e5f3146e2");
                    // The button with the shared ID, here the one that confirms the selection.
                    addButton = addRemoveAccountsFormDialog.GetComponentByID<SilverButton>("628420aa-4167-44b2-a3ee-14a34d908674");

                    // The built-in designer account must be offered.
                    FrameworkUnitTestAssertion.Assert(dataGrid.AdvancedGridView.IsRowPresent("designer@decisions.com"), $"Fail: Designer account is not present on 'Add/Remove Accounts' form dialog.");
                    // The admin row is ticked and unticked below only to test the checkbox; it is
                    // never added.
                    dataGrid.AdvancedGridView.ClickOnMultiSelectIconFromRowText("admin@decisions.com");
                    // The admin row's checkbox must be ticked after the click.
                    FrameworkUnitTestAssertion.Assert(dataGrid.AdvancedGridView.HasRowSelectIconChecked("admin@decisions.com"), $"Fail: 'admin@decisions.com' row's check box is not selected after clicking on it.");
                    // A context-menu model, used to check that no menu opened.
                    var contextMenu = new ContextMenu(driver);
                    // A checkbox click must not open a row action menu.
                    FrameworkUnitTestAssertion.Assert(!contextMenu.IsVisibleWithWait(2), "Fail: Action menu is displayed clicking on check box of row's on the 'Add/Remove Accounts' dialog.");
                    // Ticks the designer account for adding.
                    dataGrid.AdvancedGridView.ClickOnMultiSelectIconFromRowText("designer@decisions.com");
                    // The designer row's checkbox must be ticked.
                    FrameworkUnitTestAssertion.Assert(dataGrid.AdvancedGridView.HasRowSelectIconChecked("designer@decisions.com"), $"Fail: 'designer@decisions.com' row's check box is not selected after clicking on it.");
                    // A model for the menu that opens when several rows are selected.
                    var groupActions = new GroupActions(driver);
                    // Selecting several rows must not open the group action menu either.
                    FrameworkUnitTestAssertion.Assert(!groupActions.IsVisibleWithWait(2), "Fail: Group action menu is displayed clicking on check box of row's on the 'Add/Remove Accounts' dialog.");

                    //Unselecting the admin account
                    dataGrid.AdvancedGridView.ClickOnMultiSelectIconFromRowText("admin@decisions.com");
                    // Passing false checks that the admin box is unticked again, so only the
                    // designer is added.
                    FrameworkUnitTestAssertion.Assert(dataGrid.AdvancedGridView.HasRowSelectIconChecked("admin@decisions.com", false), $"Fail: 'admin@decisions.com' row's check box is not de-selected after clicking on it.");

                    //Closing the dialog by the OK button
                    addButton.Click();
                    // Waits for the selector to close and the first dialog to update.
                    homePage.WaitUntilSpinnerGone();

                    //Verifying that after clicking on the OK button the accounts in selected group does not gets loaded again
                    addRemoveAccountsFormDialog = new FormDialog(homePage, "Add/Remove Accounts", ".ui-dialog-content");
                    // The first dialog's member grid, looked up again.
                    dataGrid = addRemoveAccountsFormDialog.GetComponentByID<SilverAdvancedDataGrid>("70aa5a09-b1dd-4ede-a6f2-1923f2f6c673");
                    // Despite its name, this button closes the dialog and applies the change.
                    var removeButton = addRemoveAccountsFormDialog.GetComponentByID<SilverButton>("ae662d28-37f0-4302-bd08-db67e776a817");
                    // Only the designer account is added.
                    dataGrid.AdvancedGridView.AssertColumnValues("EmailAddress", 0, new[] { "designer@decisions.com" }, "Fail: Designer account is not added under account list after selecting it by clicking on Add button");
                    // Closing applies the membership change.
                    removeButton.Click();
                    // Waits for the members report to refresh.
                    accountsInSelectedGroupReportViewPart.WaitUntilSpinnerGone();

                    //Verifying that after clicking on the OK button db get updated and report view of the account in selected group gets loaded
                    //and asserting the designer account has gets added
                    FrameworkUnitTestAssertion.Assert(!accountsInSelectedGroupReportViewPart.ReportViewer.GridView.HasNoDataWithWait(1), $"Fail: No data to display message is still displayed on accounts in selected group report viewer after adding a account.");
                    // The members report must list the designer; the 5 and false passed after the
                    // message are forwarded to AssertColumnValues.
                    accountsInSelectedGroupReportViewPart.ReportViewer.GridView.AssertColumnValues("Email Address", 0, new[] { "designer@decisions.com" }, "Fail: Added account is not displayed on the accounts in selected group report viewer after closing 'Add/Remove Accounts' form dialog.", 5, false);

                    // Verify that the added group is displayed on the add/remove groups handler dialog and its group assigned for the designer account
                    var hpOptions = new HomePageOptions
                    {
                        FolderId = "ACCOUNTS FOLDER",
                        PageName = "Accounts Page"
                    };
                    // Moves to the accounts page to check the membership from the account side.
                    homePage = new HomePage(driver, hpOptions);
                    // Waits for the spinner so the report can be found.
                    homePage.WaitUntilSpinnerGone();

                    // The accounts report, found by its usual component ID.
                    var reportViewPart = homePage.GetComponentByID<ReportViewerPart>("11a0bcc1-8573-4f67-a8cc-d2307152bb6a");
                    // Grid mode is needed for the row action.
                    reportViewPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    // The grid must have loaded before the row action runs.
                    FrameworkUnitTestAssertion.Assert(reportViewPart.ReportViewer.GridView.IsViewLoaded(), $"Fail: Grid view is not loaded as default view on report viewer of 'Accounts' folder or not.");
                    // Opens the designer account's Add/Remove Groups dialog.
                    reportViewPart.ReportViewer.GridView.ExecuteActionForRow("designer@decisions.com", "Add/Remove Groups");
                    // The dialog model, found by title and content selector.
                    var addRemoveGroupsFormDialog = new FormDialog(homePage, "Add/Remove Groups", ".ui-dialog-content");
                    // The grid of the designer account's current groups.
                    dataGrid = addRemoveGroupsFormDialog.GetComponentByID<SilverAdvancedDataGrid>("415dc92e-1d35-4d7d-b33c-3f00a686e810");
                    // The new group must be among the designer account's groups.
                    FrameworkUnitTestAssertion.Assert(dataGrid.AdvancedGridView.IsRowPresent(newGroupEntityName), $"Fail: '{newGroupEntityName}' new group is not present on 'Add/Remove Accounts' form dialog of Designer account after adding it to it.");

                    // Verify that the group is removed for the designer account when it gets removed via the add/remove accounts handler dialog for the group
                    hpOptions = new HomePageOptions
                    {
                        FolderId = "GROUPS FOLDER",
                        PageName = "Group Accounts View"
                    };
                    // Returns to the groups view to remove the membership.
                    homePage = new HomePage(driver, hpOptions);
                    // The groups report, found by its usual component ID.
                    groupFolderReportViewPart = homePage.GetComponentByID<ReportViewerPart>("098fa42f-773b-447c-9c40-c0f9eb0a9220");
                    // Grid mode is needed to select the group's row.
                    groupFolderReportViewPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    // Checks that the grid has loaded before a row is selected.
                    FrameworkUnitTestAssertion.Assert(groupFolderReportViewPart.ReportViewer.GridView.IsViewLoaded(), $"Fail: Grid view is not loaded as default view on groups in current folder report viewer.");
                    // Selecting the group loads its members into the second report.
                    groupFolderReportViewPart.ReportViewer.GridView.SelectRowByText(newGroupEntityName);
                    // A new model for the members report on the reloaded page.
                    accountsInSelectedGroupReportViewPart = homePage.GetComponentByID<ReportViewerPart>("2908a18b-8fe5-4b93-b85a-9d2e1494ce0a");
                    // Grid mode is needed for the column check.
                    accountsInSelectedGroupReportViewPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    // The members report must have loaded.
                    FrameworkUnitTestAssertion.Assert(accountsInSelectedGroupReportViewPart.ReportViewer.GridView.IsViewLoaded(), $"Fail: Grid view is not loaded as default view on accounts in selected group report viewer.");
                    // The membership must still be there after the page reload.
                    accountsInSelectedGroupReportViewPart.ReportViewer.GridView.AssertColumnValues("Email Address", 0, new[] { "designer@decisions.com" }, "Fail: Designer account is not added under account list after selecting it by clicking on Add button", 5, false);

                    // Open the account's add/remove handler form dialog again and remove the added user back
                    groupFolderReportViewPart.ReportViewer.GridView.ExecuteActionForRow(newGroupEntityName, "Add/Remove Accounts");
                    // Opens Add/Remove Accounts again to remove the designer.
                    addRemoveAccountsFormDialog = new FormDialog(homePage, "Add/Remove Accounts", ".ui-dialog-content");
                    // The group's member grid.
                    dataGrid = addRemoveAccountsFormDialog.GetComponentByID<SilverAdvancedDataGrid>("70aa5a09-b1dd-4ede-a6f2-1923f2f6c673");
                    var okButton = addRemoveAccountsFormDialog.GetComponentByID<SilverButton>("cf31c0bd-c136-49dc-a9cf-5d4b772bae24");   // The OK button is used now for removal
                    // The button that closes the dialog and applies the change.
                    removeButton = addRemoveAccountsFormDialog.GetComponentByID<SilverButton>("ae662d28-37f0-4302-bd08-db67e776a817");
                    // Ticks the designer account for removal.
                    dataGrid.AdvancedGridView.ClickOnMultiSelectIconFromRowText("designer@decisions.com");
                    // The designer row's checkbox must be ticked.
                    FrameworkUnitTestAssertion.Assert(dataGrid.AdvancedGridView.HasRowSelectIconChecked("designer@decisions.com"), $"Fail: 'designer@decisions.com' row's check box is not selected after clicking on it.");
                    // A context-menu model, used to check that no menu opened.
                    contextMenu = new ContextMenu(driver);
                    // The checkbox click must not open a row action menu.
                    FrameworkUnitTestAssertion.Assert(!contextMenu.IsVisibleWithWait(2), "Fail: Action menu is displayed clicking on check box of row's on the 'Add/Remove Accounts' dialog.");
                    // Removes the ticked account from the list.
                    okButton.Click();
                    // Waits for the dialog's own spinner.
                    addRemoveAccountsFormDialog.WaitUntilSpinnerGone();
                    // The grid is looked up again after it was redrawn.
                    dataGrid = addRemoveAccountsFormDialog.GetComponentByID<SilverAdvancedDataGrid>("70aa5a09-b1dd-4ede-a6f2-1923f2f6c673");
                    // The list must now be empty.
                    FrameworkUnitTestAssertion.Assert(dataGrid.AdvancedGridView.HasNoDataWithWait(), $"Fail: No data to display message is not displayed on advanced data grid after removing added account.");
                    // Closing applies the removal.
                    removeButton.Click();

                    //Verifying that after removing the account db gets updated now and the loaded report in accounts in selected group is updated
                    accountsInSelectedGroupReportViewPart.WaitUntilSpinnerGone();
                    // The members report must be empty again.
                    FrameworkUnitTestAssertion.Assert(accountsInSelectedGroupReportViewPart.ReportViewer.GridView.HasNoDataWithWait(), $"Fail: No data to display message is not displayed on accounts in selected group report viewer after removing the added account.");

                    // Open the account's add/remove handler form dialog again to check if the group is removed for the designer account
                    hpOptions = new HomePageOptions
                    {
                        FolderId = "ACCOUNTS FOLDER",
                        PageName = "Accounts Page"
                    };
                    // Checks the account side one last time.
                    homePage = new HomePage(driver, hpOptions);
                    // Waits for the spinner so the report can be found.
                    homePage.WaitUntilSpinnerGone();
                    // The accounts report, found by its usual component ID.
                    reportViewPart = homePage.GetComponentByID<ReportViewerPart>("11a0bcc1-8573-4f67-a8cc-d2307152bb6a");
                    // Grid mode is needed for the row action.
                    reportViewPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    // The grid must have loaded before the row action runs.
                    FrameworkUnitTestAssertion.Assert(reportViewPart.ReportViewer.GridView.IsViewLoaded(), $"Fail: Grid view is not loaded as default view on report viewer of 'Accounts' folder or not.");
                    // Opens the designer's groups dialog.
                    reportViewPart.ReportViewer.GridView.ExecuteActionForRow("designer@decisions.com", "Add/Remove Groups");
                    // The dialog model.
                    addRemoveGroupsFormDialog = new FormDialog(homePage, "Add/Remove Groups", ".ui-dialog-content");
                    // The grid of the designer's groups.
                    dataGrid = addRemoveGroupsFormDialog.GetComponentByID<SilverAdvancedDataGrid>("415dc92e-1d35-4d7d-b33c-3f00a686e810");
                    // The new group must no longer be listed for the designer.
                    FrameworkUnitTestAssertion.Assert(!dataGrid.AdvancedGridView.IsRowPresent(newGroupEntityName), $"Fail: '{newGroupEntityName}' new group is still present on 'Add/Remove Accounts' form dialog of Designer account after removing it.");
                }
                finally
                {
                    // Cleanup created group
                    new ORM<Group>().Delete(newGroup);
                }
            }
           );
        }

        /// <summary>
        /// Runs a new account through deactivate, activate and delete from its row's Manage
        /// submenu. Each step checks the confirmation text and the submenu that follows: Delete is
        /// offered only while the account is active.
        /// </summary>
        [Test]
        public void ActivateAndDeactivateUserTest()
        {
            // The browser steps use the default session.
            WebTestRunner.RunTest((driver) =>
            {
                //Creating the new test account and also adding designer group to it so that user will have accessibility to unit tests folder
                var newAccount = Helpers.GetNewAccount();
                // The test-process context, used for the group lookup and the membership change.
                AbstractUserContext userContext = UserContextHolder.GetCurrent();
                // The Designers group, found by name.
                var designerGroup = GroupService.Instance.GetByGroupName(userContext, "DESIGNERS");
                // Membership is stored before the browser steps; as the comment above says, it
                // gives the account access to the unit tests folder.
                AccountService.Instance.AddAccountToGroups(userContext, newAccount.AccountID, new[] { designerGroup.GroupId });

                // The finally block deletes the account again through the ORM, which also covers a
                // failure before the UI delete.
                try
                {
                    //Getting the report viewer
                    var homePage = new HomePage(driver, "ACCOUNTS FOLDER", "Accounts Page");
                    // Waits for the spinner so the report can be found.
                    homePage.WaitForPortalSpinner();
                    // The accounts report, found by its usual component ID.
                    var reportViewPart = homePage.GetComponentByID<ReportViewerPart>("11a0bcc1-8573-4f67-a8cc-d2307152bb6a");
                    // Grid mode is needed for row checks and context clicks.
                    reportViewPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    // Checks that the grid has loaded before its rows are searched.
                    FrameworkUnitTestAssertion.Assert(reportViewPart.ReportViewer.GridView.IsViewLoaded(), $"Fail: Grid view is not loaded as default view on report viewer of 'Accounts' folder or not.");
                    //Verifying that the created account exists under the folder
                    var newAccountEmail = newAccount.EmailAddress;
                    // The new account must be listed before its state is changed.
                    FrameworkUnitTestAssertion.Assert(reportViewPart.ReportViewer.GridView.IsRowPresent(newAccountEmail), $"Fail: Created account {newAccountEmail} is not present on 'Accounts Page' of 'Accounts' folder.");

                    //Context clicking for the new account so that a popup appears which has activate/deactivate etc options
                    reportViewPart.ReportViewer.GridView.ContextClickOnEntity(newAccountEmail);
                    // A model for the context menu that just opened.
                    var contextMenu = new ContextMenu(driver);
                    // The menu must appear after the context click.
                    FrameworkUnitTestAssertion.Assert(contextMenu.IsVisibleWithWait(), $"Fail: Action menu is not displayed after context clicking on account having email as '{newAccountEmail}'.");

                    //Asserting that Manage > Sub-menu > deactivate gets displayed on the popup
                    contextMenu.HoverOnAction("Manage");
                    // Sub-actions are labeled with the verb and the account email.
                    FrameworkUnitTestAssertion.Assert(contextMenu.HasSubActionPresent($"Deactivate {newAccountEmail}"), $"Fail: Deactivate action is not displayed under the action menu of the activated user");
                    // Delete is offered while the account is active.
                    FrameworkUnitTestAssertion.Assert(contextMenu.HasSubActionPresent($"Delete {newAccountEmail}"), $"Fail: Delete action is not displayed under the action menu of the activated user");

                    //Clicking on the deactivate action and the confirm dialog gets displayed asking for the confirmation
                    //Asserting and confirming to deactivate the account
                    contextMenu.ClickOnSubAction($"Deactivate {newAccountEmail}");
                    // Deactivation asks for confirmation in a dialog with this title.
                    var confirmActionHandler = new ConfirmActionHandler(homePage, "Confirm Deactivation");
                    // The exact confirmation text, which includes the email.
                    var expectedMessage = $"Do you really want to Deactivate Account {newAccountEmail}?";
                    // Reads the message shown in the dialog.
                    var actualMessage = confirmActionHandler.GetMessage();
                    // The text must match exactly.
                    FrameworkUnitTestAssertion.Assert(actualMessage == expectedMessage, $"Fail: NOt getting correct message on the 'Confirm Deactivation' dialog, expected '{expectedMessage}' but getting '{actualMessage}'.");
                    // OK confirms the deactivation.
                    confirmActionHandler.ClickOnOkButton();
                    // Waits for the report to refresh.
                    homePage.WaitUntilSpinnerGone();

                    //Asserting the new account exists
                    FrameworkUnitTestAssertion.Assert(reportViewPart.ReportViewer.GridView.IsViewLoaded(), $"Fail: Grid view is not loaded as default view on report viewer of 'Accounts' folder or not.");
                    // A deactivated account is still listed, so its row can be context-clicked
                    // again.
                    reportViewPart.ReportViewer.GridView.ContextClickOnEntity(newAccountEmail);
                    // A new menu model for the menu that just opened.
                    contextMenu = new ContextMenu(driver);
                    // The menu must appear again.
                    FrameworkUnitTestAssertion.Assert(contextMenu.IsVisibleWithWait(), $"Fail: Action menu is not displayed after context clicking on account having email as '{newAccountEmail}'.");

                    //Asserting that Manage > Sub-menu > activate gets displayed on the popup
                    contextMenu.HoverOnAction("Manage");
                    // After deactivation the submenu offers Activate instead.
                    FrameworkUnitTestAssertion.Assert(contextMenu.HasSubActionPresent($"Activate {newAccountEmail}"), $"Fail: Deactivate action is not displayed under the action menu of the activated user");
                    // Delete is not offered while the account is deactivated.
                    FrameworkUnitTestAssertion.Assert(!contextMenu.HasSubActionPresent($"Delete {newAccountEmail}"), $"Fail: Delete action is displayed under the action menu of the deactivated user");

                    //Clicking on the activate action and the activate confirmation dialog gets displayed
                    contextMenu.ClickOnSubAction($"Activate {newAccountEmail}");
                    // Activation has its own confirmation dialog title.
                    confirmActionHandler = new ConfirmActionHandler(homePage, "Confirm Activation");
                    // The activation text keeps the same pattern as the deactivation text.
                    expectedMessage = $"Do you really want to Activate Account {newAccountEmail}?";
                    // Reads the message shown in the dialog.
                    actualMessage = confirmActionHandler.GetMessage();
                    // The text must match exactly.
                    FrameworkUnitTestAssertion.Assert(actualMessage == expectedMessage, $"Fail: NOt getting correct message on the 'Confirm Activation' dialog, expected '{expectedMessage}' but getting '{actualMessage}'.");
                    // OK confirms the activation.
                    confirmActionHandler.ClickOnOkButton();
                    // Waits for the report to refresh.
                    homePage.WaitUntilSpinnerGone();

                    //Asserting the new account exists and its activated
                    FrameworkUnitTestAssertion.Assert(reportViewPart.ReportViewer.GridView.IsViewLoaded(), $"Fail: Grid view is not loaded as default view on report viewer of 'Accounts' folder or not.");
                    // Opens the row's menu once more.
                    reportViewPart.ReportViewer.GridView.ContextClickOnEntity(newAccountEmail);
                    // A new menu model for the menu that just opened.
                    contextMenu = new ContextMenu(driver);
                    // The menu must appear again.
                    FrameworkUnitTestAssertion.Assert(contextMenu.IsVisibleWithWait(), $"Fail: Action menu is not displayed after context clicking on account having email as '{newAccountEmail}'.");

                    //Asserting that Manage > Sub-menu > deactivate gets displayed again after activation on the popup
                    contextMenu.HoverOnAction("Manage");
                    // Once active again, the account offers Deactivate once more.
                    FrameworkUnitTestAssertion.Assert(contextMenu.HasSubActionPresent($"Deactivate {newAccountEmail}"), $"Fail: Deactivate action is not displayed under the action menu of the activated user");
                    // Delete is offered again.
                    FrameworkUnitTestAssertion.Assert(contextMenu.HasSubActionPresent($"Delete {newAccountEmail}"), $"Fail: Delete action is not displayed under the action menu of the activated user");

                    //Clicking on the delete action and the confirmation dialog gets displayed asking for the confirmation
                    //Asserting and confirming to delete the account
                    contextMenu.ClickOnSubAction($"Delete {newAccountEmail}");
                    // The delete confirmation has its own title.
                    confirmActionHandler = new ConfirmActionHandler(homePage, "Confirm Delete");
                    // In this message "delete" is lower case and the word "Account" is absent,
                    // unlike the other two messages.
                    expectedMessage = $"Do you really want to delete {newAccountEmail}?";
                    // Reads the message shown in the dialog.
                    actualMessage = confirmActionHandler.GetMessage();
                    // The text must match exactly.
                    FrameworkUnitTestAssertion.Assert(actualMessage == expectedMessage, $"Fail: NOt getting correct message on the 'Confirm Delete' dialog, expected '{expectedMessage}' but getting '{actualMessage}'.");
                    // OK confirms the deletion.
                    confirmActionHandler.ClickOnOkButton();
                    // Waits for the report to refresh.
                    homePage.WaitUntilSpinnerGone();

                    //Asserting the new account is deleted
                    FrameworkUnitTestAssertion.Assert(reportViewPart.ReportViewer.GridView.IsViewLoaded(), $"Fail: Grid view is not loaded as default view on report viewer of 'Accounts' folder or not.");
                    // The row must be gone after the deletion.
                    FrameworkUnitTestAssertion.Assert(!reportViewPart.ReportViewer.GridView.IsRowPresent(newAccountEmail), $"Fail: Deleted account {newAccountEmail} is still present on 'Accounts Page' of 'Accounts' folder.");

                }
                finally
                {
                    // Cleanup created user
                    new ORM<Account>().Delete(newAccount);
                }
            }
          );
        }

        /// <summary>
        /// Checks the row action menu of the built-in admin account against a fixed list, then
        /// turns on multi-select in the grid filter. With the admin and designer rows both
        /// selected, the group action menu must offer only Add, Dependencies and Manage.
        /// </summary>
        [Test]
        public void AccountsActionTest()
        {
            // Only reads from the UI and creates no data, so there is no cleanup.
            WebTestRunner.RunTest(driver =>
            {
                // Opens the accounts page.
                var homePage = new HomePage(driver, "ACCOUNTS FOLDER", "Accounts Page");
                // Waits for the spinner so the report can be found.
                homePage.WaitForPortalSpinner();

                //Getting report viewer which gets loaded by default on the report
                var reportViewPart = homePage.GetComponentByID<ReportViewerPart>("11a0bcc1-8573-4f67-a8cc-d2307152bb6a");
                // Grid mode is needed for the context click and multi-select.
                reportViewPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                // Checks that the grid has loaded before its rows are searched.
                FrameworkUnitTestAssertion.Assert(reportViewPart.ReportViewer.GridView.IsViewLoaded(), $"Fail: Grid view is not loaded as default view on report viewer of 'Accounts' folder or not.");
                //Verifying that the admin accounts exists under the folder
                var adminEmail = "admin@decisions.com";
                // The admin account must be listed.
                FrameworkUnitTestAssertion.Assert(reportViewPart.ReportViewer.GridView.IsRowPresent(adminEmail), $"Fail: Admin account {adminEmail} is not present on 'Accounts Page' of 'Accounts' folder.");

                // Opens the admin row's menu.
                reportViewPart.ReportViewer.GridView.ContextClickOnEntity(adminEmail);
                // A model for the context menu that just opened.
                var contextMenu = new ContextMenu(driver);
                // The menu must appear.
                FrameworkUnitTestAssertion.Assert(contextMenu.IsVisibleWithWait(), $"Fail: Action menu is not displayed after context clicking on account having email as '{adminEmail}'.");
                // The top-level actions expected for a single account.
                var expectedActions = new[] { "Add/Remove Groups", "Copy Account Configuration", "Edit Account", "Edit Contact Info", "Go To Home Folder", "Reset Password", "Add", "Dependencies", "Import/Export", "Manage", "Relations" };
                // Compares the menu's actions with the list.
                contextMenu.AssertExpectedActions(expectedActions, $"Fail: Not getting expected actions on the action menu of '{adminEmail}' account", 10);

                //Enable multi-select mode to test group action
                reportViewPart.ReportViewer.ReportHeader.ClickOnGridFilter().ToggleMultiSelect().Apply();
                // The report header must show that multi-select is on.
                FrameworkUnitTestAssertion.Assert(reportViewPart.ReportViewer.ReportHeader.IsMultiSelectModeEnabled, $"Fail: Multi select mode is not enable after enabling it.");
                // Multi-select admin and designer accounts
                reportViewPart.ReportViewer.GridView.ClickOnMultiSelectIconFromRowText(adminEmail);
                // With the admin row already selected, this second selection turns the selection
                // into a group of two.
                reportViewPart.ReportViewer.GridView.ClickOnMultiSelectIconFromRowText("designer@decisions.com");

                // Check that the group action menu appears
                var groupActions = new GroupActions(driver);
                // The group action menu must appear once two rows are selected.
                FrameworkUnitTestAssertion.Assert(groupActions.IsVisibleWithWait(), $"Fail: Group actions menu is not displayed after multi selecting accounts.");
                // The reduced action list expected for several accounts.
                expectedActions = new[] {"Add", "Dependencies", "Manage"};
                // Compares the group menu's actions with the list.
                groupActions.AssertExpectedActions(expectedActions, "Fail: Not getting expected actions on the Group actions menu after multi selecting accounts.", 10);
            });
        }
        
        /// <summary>
        /// Checks the Administrators group's row menu and that the OK button closes the Add/Remove
        /// Accounts dialog. With Administrators and Designers both selected in multi-select mode,
        /// the group action menu must show the reduced action list.
        /// </summary>
        [Test]
        public void GroupsActionTest()
        {
            // Only reads from the UI and changes no data, since the dialog is closed without
            // edits.
            WebTestRunner.RunTest(driver =>
            {
                //Get the home page
                var homePage = new HomePage(driver, "GROUPS FOLDER", "Group Accounts View");
                // Waits for the spinner so the report can be found.
                homePage.WaitForPortalSpinner();
                //Get the report viewer
                var reportViewPart = homePage.GetComponentByID<ReportViewerPart>("098fa42f-773b-447c-9c40-c0f9eb0a9220");
                // Grid mode is needed for context clicks and multi-select.
                reportViewPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                // Waits for the report to reload after the mode change.
                reportViewPart.WaitUntilSpinnerGone();
                //Verifying that the admin group is loaded under the grid view
                FrameworkUnitTestAssertion.Assert(reportViewPart.ReportViewer.GridView.IsViewLoaded(), $"Fail: Grid view is not loaded as default view on report viewer of 'Groups' folder or not.");
                // The Administrators row must be listed.
                FrameworkUnitTestAssertion.Assert(reportViewPart.ReportViewer.GridView.IsRowPresent("Administrators"), $"Fail: Administrators group 'Administrators' is not present on 'Groups Page' of 'Groups' folder.");

                //Context clicking on the Administrators group
                reportViewPart.ReportViewer.GridView.ContextClickOnEntity("Administrators");
                // A model for the context menu that just opened.
                var groupContextMenu = new ContextMenu(driver);
                // The menu must appear.
                FrameworkUnitTestAssertion.Assert(groupContextMenu.IsVisibleWithWait(), $"Fail: Action menu is not displayed after context clicking on 'Administrators' group.");
                // The expected actions for one group, compared next with the menu's actions.
                string[] expectedActions = new[] { "Add/Remove Accounts", "Edit Group", "Select Sync Group", "Add", "Import/Export", "Manage", "Portal Administrator Module Right", "Relations" };
                // Compares the menu's actions with the list.
                groupContextMenu.AssertExpectedActions(expectedActions, "Fail: Not getting expected actions on the action menu of 'Administrators' group", 10);

                //Clicking on the Add/Remove Accounts action and asserting ok button on form dialogg
                groupContextMenu.ClickOnAction("Add/Remove Accounts");
                // Waits for the dialog to open.
                homePage.WaitForPortalSpinner();
                // The dialog model, found by title and content selector.
                var formDialog = new FormDialog(homePage, "Add/Remove Accounts", ".ui-dialog-content");
                // The dialog must be displayed.
                FrameworkUnitTestAssertion.Assert(formDialog.IsDialogDisplayed(), $"Fail: 'Add/Remove Accounts' dialog is not displayed when we clicked on the 'Add/Remove Accounts' action.");
                // Waits for the dialog's contents to finish loading before the button is found.
                homePage.WaitUntilSpinnerGone();
                // The button with the same component ID closed the add/remove dialogs in the
                // account and group membership tests above.
                SilverButton okButton = formDialog.GetComponentByID<SilverButton>("ae662d28-37f0-4302-bd08-db67e776a817");
                // The button must have loaded before it is clicked.
                FrameworkUnitTestAssertion.Assert(okButton.IsLoaded, $"Fail: 'OK' button is not displayed on the 'Add/Remove Accounts' form dialog.");
                // Closes the dialog without changes.
                okButton.Click();

                //After clicking on the Ok button of the dialog
                //Asserting that the dialog closes by itself
                FrameworkUnitTestAssertion.Assert(formDialog.IsDialogClosed(), $"Fail: 'Add/Remove Accounts' form dialog not closed when clicked on the OK button.");
                // Waits for the report part after the dialog closes.
                reportViewPart.WaitUntilSpinnerGone();

                // Enable multi-select mode to test group action
                reportViewPart.ReportViewer.ReportHeader.ClickOnGridFilter();
                // Here the filter layer gets its own model, so the test can check that it is
                // displayed before multi-select is turned on.
                var filterLayer = new GridViewFilterLayer(driver);
                // The filter layer must open after the filter icon is clicked.
                FrameworkUnitTestAssertion.Assert(filterLayer.IsFilterLayerDisplayed(), $"Fail: Filter layer is not displayed when clicked on the filter icon.");
                // Turns on multi-select and applies the filter.
                filterLayer.ToggleMultiSelect().Apply();
                // Waits for the report to reload after the filter is applied.
                reportViewPart.WaitUntilSpinnerGone();
                // The header must show that multi-select is on.
                FrameworkUnitTestAssertion.Assert(reportViewPart.ReportViewer.ReportHeader.IsMultiSelectModeEnabled, $"Fail: Multi select mode is not enable after enabling it.");
                // Select the administrator and designer group
                reportViewPart.ReportViewer.GridView.ClickOnMultiSelectIconFromRowText("Administrators");
                // The second selection makes a group of two rows.
                reportViewPart.ReportViewer.GridView.ClickOnMultiSelectIconFromRowText("Designers");

                // Verify that the group action menu is displayed
                GroupActions multiGroupMenu = new GroupActions(driver);
                // The group action menu must appear once two rows are selected.
                FrameworkUnitTestAssertion.Assert(multiGroupMenu.IsVisibleWithWait(), $"Fail: Group actions menu is not displayed after multi selecting groups.");
                //Selecting the Add/Remove Accounts option is not available as multiple groups are already selected
                expectedActions = new[] { "Select Sync Group 2/2", "Add", "Manage", "Portal Administrator Module Right" };
                // The 2/2 suffix on Select Sync Group shows that the action applies to both
                // selected groups.
                multiGroupMenu.AssertExpectedActions(expectedActions, "Fail: Not getting expected actions on the Group actions menu after multi selecting groups.", 10);
            });
        }


        /// <summary>
        /// Creates a designer account whose email has plus, percent, underscore, apostrophe and
        /// hyphen characters and whose password is a long run of punctuation. The test then checks
        /// that the account can log in, that its name appears correctly in the account menu and
        /// header, and that it can unlock the portal after Lock Portal.
        /// </summary>
        [Test]
        public void UserIDAndPasswordWithSpecialCharacterTest()
        {
            // The account is created inside the callback, before the try block.
            WebTestRunner.RunTest(driver =>
            {
                // Create a user with special characters in the name and password
                string accountEmail = "Te+%_'-st@decisions.com";
                // The C# escapes mean that the password typed into the forms holds literal quotes
                // and backslashes, not the escape sequences.
                string password = "Pass\"`~!@#$%^&*(\")_+=-`{12}][\\|;:/?.'>,</*-+.~!@#$%^&*(\")_+=-`{0O}][\\|;:/?.'>,</*-+.";

                // The account name is made unique with GetUniqueText; the email is fixed, so the
                // finally block must delete the account for a second run to be able to create it
                // again.
                var specialCharAccount = AccountTestUtility.AddNewAccountInDesignerGroup(
                        WebTestsHelper.GetUniqueText("Account"),
                        accountEmail,
                        password,
                        "en-US");

                // The finally block deletes the account whatever happens.
                try
                {
                    // Log in with the account
                    var loginPage = new LoginPage(driver);
                    // The typed email and password must both survive form entry exactly as
                    // created.
                    var homePage = loginPage.DoLogin(accountEmail, password);
                    // Waits for the spinner before the header is read.
                    homePage.WaitForPortalSpinner();
                    // A designer lands in the studio, whose header title differs from the user
                    // portal's.
                    homePage.TopBar.Header.AssertTitle("DECISIONS STUDIO", "Fail: Studio Portal is not active after login with admin user.");

                    //Actions related to account
                    homePage.TopBar.Header.ClickOnAccountIcon();
                    // A model for the account menu that just opened.
                    var portalActionsMenu = new PortalActionsMenu(driver);
                    // Waits for the menu, with a limit of 5.
                    FrameworkUnitTestAssertion.Assert(portalActionsMenu.IsVisibleWithWait(5), "Fail: Action menu is not displayed after clicking on account icon.");

                    // The account menu shows the name of the logged-in account.
                    var userName = portalActionsMenu.UserName;
                    // The name shown must equal the special-character email exactly.
                    FrameworkUnitTestAssertion.Assert(userName == accountEmail, $"Fail: Not getting correct user name on the portal actions menu, expected '{accountEmail}' but getting '{userName}'.");

                    //From the actions menu, select lock portal and navigate to portal lock page and log in 
                    portalActionsMenu.ClickOnAction("Lock Portal");
                    // Lock Portal replaces the page with a lock screen that asks for the password
                    // again.
                    var portalLockLoginPage = new PortalLockLoginPage(homePage);
                    // The lock screen must appear.
                    FrameworkUnitTestAssertion.Assert(portalLockLoginPage.IsPageDisplayed(), $"Fail : Login page is not displayed,when clicked on 'Lock Portal' account action.");
                    // The lock screen shows the locked user's name, which must match the email.
                    portalLockLoginPage.AssertUserName(accountEmail, "Fail: Not getting expected user name on portal lock login page.");
                    // The same punctuation-heavy password must unlock the portal.
                    portalLockLoginPage.Password = password;
                    // Submits the password to unlock the portal.
                    portalLockLoginPage.Login();

                    // Waits for the spinner after unlocking.
                    homePage.WaitForPortalSpinner();
                    // The unlock reloads the page, so a new model is built.
                    homePage = new HomePage(driver);
                    // The unlock must return to the studio.
                    homePage.TopBar.Header.AssertTitle("DECISIONS STUDIO", "Fail: Studio Portal is not active after login with admin user after portal lock.");
                    // Reads the header's user name after the unlock.
                    var loggedInUserName = homePage.TopBar.Header.UserName;
                    // The header must still show the special-character email exactly.
                    FrameworkUnitTestAssertion.Assert(loggedInUserName == accountEmail, $"Fail: User name on portal header is not matching when logged in after portal lock, Expected '{accountEmail}' but Getting '{loggedInUserName}'.");
                }
                finally
                {
                    // Cleanup created user
                    new ORM<Account>().Delete(specialCharAccount);
                }
            });
        }

        /// <summary>
        /// Builds an account whose email is accountID plus a fixed domain, places it in the
        /// accounts folder with portal access and password login, and creates it through
        /// AccountService with a new SystemUserContext. It returns the same object, whose AccountID
        /// and EmailAddress the callers then use for login, permissions and deletion.
        /// </summary>
        private Account AddNewAccount(string password, string accountID)
        {
            // A new Account object, filled in field by field before it is sent to the service.
            var account = new Account();
            // The accountID parameter is only the part of the email before '@'.
            account.EmailAddress = accountID + "@decisions.com";
            // The account record is stored in the accounts folder, the folder whose report the
            // tests search.
            account.EntityFolderID = "ACCOUNTS FOLDER";
            // Without portal access the login steps in the tests could not reach the portal.
            account.CanUsePortal = true;
            // Password authentication lets the tests log in through the login form with the
            // password passed to this method.
            account.AuthenticationType = UserAuthenticationType.Password;
            // Uses a system context instead of the current user context, so creation does not
            // depend on who is logged in to the test process.
            AccountService.Instance.AddNewAccount(new SystemUserContext(), account, null, password);
            // Returns the object passed to AddNewAccount, so the callers read its AccountID and
            // EmailAddress from it.
            return account;
        }
    }
}
