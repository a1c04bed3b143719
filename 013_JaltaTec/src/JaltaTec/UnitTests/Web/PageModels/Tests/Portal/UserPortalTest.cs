using JaltaTec.UnitTests.Tests.Utilities;
using JaltaTec.UnitTests.Web.PageModels.Action;
using JaltaTec.UnitTests.Web.PageModels.Common.Action;
using JaltaTec.UnitTests.Web.PageModels.PageControls;
using Decisions.UnitTests.Web.PageModels.Dialogs;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.Groups;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Portal
{
    /// <summary>
    /// The tests run through WebTestRunner in a browser. The admin and designer cases expect the
    /// same folder actions, while the plain-account case expects fewer.
    /// </summary>
    [FrameworkUnitTestCategory("User Portal")]
    [TestFixture]
    public class UserPortalTest : BaseUnitTest
    {
        /// <summary>
        /// The context is captured when the fixture is constructed. It is used for server-side
        /// setup calls, not for the browser login, which uses each test's own credentials.
        /// </summary>
        AbstractUserContext userContext = UserContextHolder.GetCurrent();

        [Test]
        public void AdminUserOnUserPortalTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                // The admin test logs in with fixed credentials and creates no temporary account,
                // so it has no cleanup step.
                HomePageOptions homePageOptions = new HomePageOptions
                {
                    FolderId = "INBOX_FOLDER_ID",
                    PageName = "My Task List",
                    UserId = "admin@portal.example",
                    Password = "admin",
                    IsUserPortal = true
                };
                // Constructing the page model logs in with the given options and opens the inbox
                // task list on the user portal.
                HomePage homePage = new HomePage(driver, homePageOptions);

                //Go to the user portal
                homePage.TopBar.Header.AssertTitle("DECISIONS", "Fail: Not navigated to the User Portal.");

                //Non designer folder should be displayed under the folder tree
                FrameworkUnitTestAssertion.Assert(homePage.LeftPanel.FolderTree.IsNodeVisible("User Test Folder", true), "Fail: 'User Test Folder' non designer folder is not visible on user portal.");

                //Designer folder should not be displayed under the folder tree
                FrameworkUnitTestAssertion.Assert(homePage.LeftPanel.FolderTree.IsNodeVisible("Unit Tests", false, 2), "Fail: 'Unit Tests' designer folder is visible on user portal for admin user.");

                //Search for the designer folder directly and navigating to it
                homePage.TopBar.Header.SearchBar.Text = "Designer Page Filter Test";
                // Enter opens the suggestion list rather than navigating, so the item still has to
                // be clicked.
                homePage.TopBar.Header.SearchBar.Enter();
                FrameworkUnitTestAssertion.Assert(homePage.TopBar.Header.SearchBar.SuggestionList.HasItemInList("Designer Page Filter Test"), "Fail: 'Designer Page Filter Test' is not present under suggestion list when searching for it on the user portal.");
                homePage.TopBar.Header.SearchBar.SuggestionList.ClickOnListItem("Designer Page Filter Test");

                //Wait for the page content should be loaded after navigating on the designer folder
                homePage.WaitForPortalSpinner();

                //Breadcrumb path should be changed according to the designer folder
                homePage.TopBar.NavigationBar.AssertBreadCrumbPath("Unit Tests>UI Testing>Page Controls>Designer Page Filter Test", "Fail: Not getting expected breadcrumb path when navigating on the designer folder via search on the user portal.");

                //Designer folder should be displayed under the folder tree without entity filter when navigating on it
                FrameworkUnitTestAssertion.Assert(homePage.LeftPanel.FolderTree.IsNodeVisible("Designer Page Filter Test", false, 2), "Fail: 'Designer Page Filter Test' designer folder displayed under the folder tree when navigating on it.");

                //Portal data rows should be changed according to the folder navigated
                FrameworkUnitTestAssertion.Assert(homePage.ListPageGridView.MatchDataRowsCountWithWait(11, TimeSpan.FromSeconds(5)),
                    $"Fail: Not getting correct data on the 'Designer Page Filter Test' after navigating to it via search on the user portal, expected number of rows as '11' but getting '{homePage.ListPageGridView.GetDataRowsCount()}'.");

                //Verify for the portal action bar should be loaded when navigating on the designer folder
                PortalActionsBar portalActionsBar = new PortalActionsBar(homePage);
                FrameworkUnitTestAssertion.Assert(portalActionsBar.IsDisplayed(), "Fail: After navigating to the designer folder portal action bar is not loaded.");

                //Verify the portal action bar has proper primary action
                portalActionsBar.ActionBar.AssertActionsByCategory(ActionCategory.Primary, new string[]
                {
                    "CREATE DESIGN PATTERN"
                }, "Fail : Expected primary action is not shown on navigated on the designer folder.");

                //Verify the portal action bar has proper secondary actions by clicking on the 'All' secondary action
                portalActionsBar.ActionBar.ClickOnActionByCategory(ActionCategory.Secondary, "All");
                ContextMenu contextMenu = new ContextMenu(driver);
                // The 'All' secondary action opens a context menu rather than a dialog, so the
                // menu has to be visible before its entries are read.
                FrameworkUnitTestAssertion.Assert(contextMenu.IsVisibleWithWait(), "Fail: Action menu is not displayed after clicking on 'All' action of designer folder.");
                string[] expectedActions = new string[]
                {
                    "Create Design Pattern",
                    "Create Folder",
                    "Add",
                    "Global Debugger",
                    "Import/Export",
                    "Manage",
                    "Other",
                    "Unit Test"
                };
                contextMenu.AssertExpectedActions(expectedActions, "Fail: Not getting expected actions under 'All' secondary action of designer folder.");

                //Perform the normal 'Create Folder' action from the portal action bar of the designer folder
                contextMenu.ClickOnAction("Create Folder");
                // The dialog is located by its title, which must match the text of the action
                // clicked.
                CreateFolderDialog createFolderDialog = new CreateFolderDialog(homePage, "Create Folder");
                createFolderDialog.AssertIsNameFieldDisplayed();
                createFolderDialog.Close();
                // Closing via the cross icon must dismiss the dialog without creating a folder, so
                // the folder contents stay unchanged for the next steps.
                FrameworkUnitTestAssertion.Assert(createFolderDialog.IsDialogClosed(), "Fail: 'Create Folder' dialog does not get closed after clicking on the cross icon.");

                //Performing context click on the entities of designer folder opened
                homePage.ListPageGridView.ContextClickOnEntity("Simple Test Flow");
                ContextMenu entityContextMenu = new ContextMenu(driver);
                // The entity menu is given 20 seconds, longer than the default wait used for the
                // action-bar menu.
                FrameworkUnitTestAssertion.Assert(entityContextMenu.IsVisibleWithWait(20), "Fail: Action menu is not displayed after context clicking on a entity on user portal.");
                expectedActions = new string[]
                {
                    "Run Flow",
                    "Delete Flow",
                    "Show Preview",
                    "Add",
                    "Compare",
                    "Dependencies",
                    "History/Documentation Actions",
                    "Manage",
                    "Run [Advanced]"
                };
                contextMenu.AssertExpectedActions(expectedActions, "Fail: Not getting expected actions for the flow entity on the user portal.");
            });
        }

        [Test]
        public void DesignerUserOnUserPortalTest()
        {
            // The account is created before WebTestRunner.RunTest starts, so the lambda captures
            // it for both the login and the cleanup in finally.
            Account newAccount = Helpers.GetNewAccount();
            // Group membership is set before the browser logs in, so the first portal session
            // already carries designer rights.
            var designerGroup = GroupService.Instance.GetByGroupName(userContext, "DESIGNERS");
            // Only designer group membership is given at this point, with no folder permission.
            // The search below expects no result for a folder this account has not been granted.
            AccountService.Instance.AddAccountToGroups(userContext, newAccount.AccountID, new string[] { designerGroup.GroupId });
            WebTestRunner.RunTest(driver =>
            {
                try
                {
                    // The login uses the temporary account's credentials, so the portal reflects
                    // only the designer group's rights.
                    HomePageOptions homePageOptions = new HomePageOptions
                    {
                        FolderId = "INBOX_FOLDER_ID",
                        PageName = "My Task List",
                        UserId = newAccount.EmailAddress,
                        Password = newAccount.GetPassword(newAccount),
                        IsUserPortal = true
                    };
                    HomePage homePage = new HomePage(driver, homePageOptions);

                    //Go to the user portal
                    homePage.TopBar.Header.AssertTitle("DECISIONS", "Fail: Not navigated to the User Portal.");

                    //Search for the designer folder directly, where user has not given permission
                    homePage.TopBar.Header.SearchBar.Text = "FlowInputData";
                    homePage.TopBar.Header.SearchBar.Enter();
                    FrameworkUnitTestAssertion.Assert(homePage.TopBar.Header.SearchBar.SuggestionList.IsSuggestionListOpen, "Fail: Suggestion list does not displayed, when clicked on search icon.");
                    // The list has to be open and show the no-result entry. An empty but closed
                    // list would fail the assertion before this one.
                    FrameworkUnitTestAssertion.Assert(homePage.TopBar.Header.SearchBar.SuggestionList.IsNoResultFoundDisplayed(), "Fail: Suggestion list does not displayed with 'No Result Found' item, when searching for designer folder on user portal of which user does not has permission.");

                    //Adding designer folder permission to user
                    FolderService.Instance.AddAccountPermission(userContext, "1fca010b-022c-11ea-9ca2-902b34b3f4ae", newAccount.AccountID, FolderPermission.All);

                    //Refreshing the page
                    homePage.RefreshBrowser();
                    homePage.WaitForPortalSpinner();

                    //Searching for the designer folder after giving user the permission
                    homePage.TopBar.Header.SearchBar.Text = "FlowInputData";
                    homePage.TopBar.Header.SearchBar.Enter();

                    //Assert that in suggestion list, designer folder and one flow object should present
                    homePage.TopBar.Header.SearchBar.SuggestionList.AssertListItemsCount(2, "Fail: Not getting expected items under the suggestion list when searching for designer folder on user portal of which user has the permission.");

                    //Open the containing folder of designer folder flow object
                    homePage.TopBar.Header.SearchBar.SuggestionList.ContextClickOnListItem("FlowStructureWithMemberOfAllTypes [UnitTests.UITesting.FormControls.Miscellaneous.]");
                    ContextMenu contextMenu = new ContextMenu(driver);
                    // "Open Containing Folder" sits in the Manage submenu, so hovering must come
                    // first to expose it.
                    contextMenu.HoverOnAction("Manage");
                    contextMenu.ClickOnSubAction("Open Containing Folder");

                    //Wait for the page content should be loaded after navigating on the designer folder
                    homePage.WaitForPortalSpinner();

                    //Breadcrumb path should be changed according to the designer folder
                    homePage.TopBar.NavigationBar.AssertBreadCrumbPath("FlowInputData", "Fail: Not getting expected breadcrumb path when navigating on the designer folder via 'Open Containing Folder' action on the user portal.");

                    //Designer folder should be displayed under the folder tree without entity filter when navigating on it
                    FrameworkUnitTestAssertion.Assert(homePage.LeftPanel.FolderTree.IsNodeVisible("FlowInputData", false, 2), "Fail: 'FlowInputData' designer folder displayed under the folder tree when navigating on it.");

                    //Verify for the portal action bar should be loaded when navigating on the designer folder
                    PortalActionsBar portalActionsBar = new PortalActionsBar(homePage);
                    FrameworkUnitTestAssertion.Assert(portalActionsBar.IsDisplayed(), "Fail: After navigating to the designer folder portal action bar is not loaded.");

                    //Verify the portal action bar has proper primary action
                    portalActionsBar.ActionBar.AssertActionsByCategory(ActionCategory.Primary, new string[]
                    {
                        "CREATE DESIGN PATTERN"
                    }, "Fail : Expected primary action is not shown on navigated on the designer folder.");

                    //Verify the portal action bar has proper secondary actions by clicking on the 'All' secondary action
                    portalActionsBar.ActionBar.ClickOnActionByCategory(ActionCategory.Secondary, "All");
                    ContextMenu allActionsMenu = new ContextMenu(driver);
                    FrameworkUnitTestAssertion.Assert(allActionsMenu.IsVisibleWithWait(), "Fail: Action menu is not displayed after clicking on 'All' action of designer folder.");
                    string[] expectedActions = new string[]
                    {
                        "Create Design Pattern",
                        "Create Folder",
                        "Add",
                        "Global Debugger",
                        "Import/Export",
                        "Manage",
                        "Other",
                        "Unit Test"
                    };
                    allActionsMenu.AssertExpectedActions(expectedActions, "Fail: Not getting expected actions under 'All' secondary action of designer folder.");

                    //Perform the normal 'Create Folder' action from the portal action bar of the designer folder
                    allActionsMenu.ClickOnAction("Create Folder");
                    CreateFolderDialog createFolderDialog = new CreateFolderDialog(homePage, "Create Folder");
                    createFolderDialog.AssertIsNameFieldDisplayed();
                    createFolderDialog.Close();
                    FrameworkUnitTestAssertion.Assert(createFolderDialog.IsDialogClosed(), "Fail: 'Create Folder' dialog does not get closed after clicking on the cross icon.");

                    //Performing context click on the entities of designer folder opened
                    homePage.ListPageGridView.ContextClickOnEntity("FlowExecutionExtensionWithMemberOfAllTypes [UnitTests.UITesting.FormControls.Miscellaneous.FlowInputData]");
                    contextMenu = new ContextMenu(driver);
                    expectedActions = new string[]
                    {
                        "Delete Defined Data Structure",
                        "Generate Data Form",
                        "Go to Extension Folder",
                        "View Serialization Info",
                        "Add",
                        "Dependencies",
                        "Edit",
                        "Manage",
                        "Retry"
                    };
                    allActionsMenu.AssertExpectedActions(expectedActions, "Fail: Not getting expected actions for the data structure entity on the user portal.");

                    //Perform the 'Go to Extension Folder' action of data structure entity
                    allActionsMenu.ClickOnAction("Go to Extension Folder");
                    homePage.WaitForPortalSpinner();
                    // The extension folder opens as a child of FlowInputData. The breadcrumb click
                    // that follows returns to the parent so the flow entity can be found in the
                    // grid.
                    homePage.TopBar.NavigationBar.AssertBreadCrumbPath("FlowInputData>FlowExecutionExtensionWithMemberOfAllTypes Configuration", "Fail: Not navigated to the expected folder after clicking on the 'Go to Extension Folder' action on the user portal.");
                    // The step returns to the parent folder through the breadcrumb, and the
                    // spinner wait lets the grid reload before the next context click.
                    homePage.TopBar.NavigationBar.ClickOnFolder("FlowInputData");
                    homePage.WaitForPortalSpinner();

                    //Performing context click on the flow entity of designer folder opened
                    homePage.ListPageGridView.ContextClickOnEntity("FlowHavingFormWithAllDataTypesOfControls");
                    contextMenu = new ContextMenu(driver);
                    expectedActions = new string[]
                    {
                        "Run Flow",
                        "Delete Flow",
                        "Show Preview",
                        "Add",
                        "Compare",
                        "Dependencies",
                        "History/Documentation Actions",
                        "Manage",
                        "Run [Advanced]"
                    };
                    allActionsMenu.AssertExpectedActions(expectedActions, "Fail: Not getting expected actions for the flow entity on the user portal.");

                }
                finally
                {
                    // The account is deleted in a finally block so the temporary designer account
                    // does not outlive the test, whether the steps above pass or an assertion
                    // throws. The true flag is passed through to the ORM delete unchanged.
                    new ORM<Account>().Delete(newAccount, true);
                }
            });
        }

        [Test]
        public void NonAdminNonDesignerUserOnUserPortalTest()
        {
            Account newAccount = Helpers.GetNewAccount();
            WebTestRunner.RunTest(driver =>
            {
                try
                {
                    // The temporary account belongs to no extra group, representing an ordinary
                    // user.
                    HomePageOptions homePageOptions = new HomePageOptions
                    {
                        FolderId = "INBOX_FOLDER_ID",
                        PageName = "My Task List",
                        UserId = newAccount.EmailAddress,
                        Password = newAccount.GetPassword(newAccount),
                        IsUserPortal = true
                    };
                    HomePage homePage = new HomePage(driver, homePageOptions);

                    //Go to the user portal
                    homePage.TopBar.Header.AssertTitle("DECISIONS", "Fail: Not navigated to the User Portal.");

                    //Search for the designer folder directly, where user has not given permission
                    homePage.TopBar.Header.SearchBar.Text = "FlowInputData";
                    homePage.TopBar.Header.SearchBar.Enter();
                    FrameworkUnitTestAssertion.Assert(homePage.TopBar.Header.SearchBar.SuggestionList.IsSuggestionListOpen, "Fail: Suggestion list does not displayed, when clicked on search icon.");
                    // Same check as the designer test: without a folder grant, search must show
                    // the no-result entry instead of the folder.
                    FrameworkUnitTestAssertion.Assert(homePage.TopBar.Header.SearchBar.SuggestionList.IsNoResultFoundDisplayed(), "Fail: Suggestion list does not displayed with 'No Result Found' item, when searching for designer folder on user portal of which user does not has permission.");

                    //Adding designer folder permission to user
                    FolderService.Instance.AddAccountPermission(userContext, "1fca010b-022c-11ea-9ca2-902b34b3f4ae", newAccount.AccountID, FolderPermission.All);

                    //Refreshing the page
                    homePage.RefreshBrowser();
                    homePage.WaitForPortalSpinner();

                    //Searching for the designer folder after giving user the permission
                    homePage.TopBar.Header.SearchBar.Text = "FlowInputData";
                    homePage.TopBar.Header.SearchBar.Enter();

                    //Assert that in suggestion list, designer folder and one flow object should present
                    homePage.TopBar.Header.SearchBar.SuggestionList.AssertListItemsCount(2, "Fail: Not getting expected items under the suggestion list when searching for designer folder on user portal of which user has the permission.");

                    //Open the containing folder of designer folder flow object
                    homePage.TopBar.Header.SearchBar.SuggestionList.ContextClickOnListItem("FlowStructureWithMemberOfAllTypes [UnitTests.UITesting.FormControls.Miscellaneous.]");
                    ContextMenu contextMenu = new ContextMenu(driver);
                    // The submenu has to be opened by hover before its item can be clicked.
                    contextMenu.HoverOnAction("Manage");
                    contextMenu.ClickOnSubAction("Open Containing Folder");

                    //Wait for the page content should be loaded after navigating on the designer folder
                    homePage.WaitForPortalSpinner();

                    //Breadcrumb path should be changed according to the designer folder
                    homePage.TopBar.NavigationBar.AssertBreadCrumbPath("FlowInputData", "Fail: Not getting expected breadcrumb path when navigating on the designer folder via 'Open Containing Folder' action on the user portal.");

                    //Designer folder should be displayed under the folder tree without entity filter when navigating on it
                    FrameworkUnitTestAssertion.Assert(homePage.LeftPanel.FolderTree.IsNodeVisible("FlowInputData", false, 2), "Fail: 'FlowInputData' designer folder displayed under the folder tree when navigating on it.");

                    //Verify for the portal action bar should be loaded when navigating on the designer folder
                    PortalActionsBar portalActionsBar = new PortalActionsBar(homePage);
                    FrameworkUnitTestAssertion.Assert(portalActionsBar.IsDisplayed(), "Fail: After navigating to the designer folder portal action bar is not loaded.");

                    //Verify the portal action bar should not have the primary action defined
                    var primaryActionCount = portalActionsBar.ActionBar.GetActionCountByCategory(ActionCategory.Primary);
                    FrameworkUnitTestAssertion.Assert(primaryActionCount == 0,
                        $"Fail : Not getting expected count of primary action on designer folder whose non designer user has the permission. Expected count as '0', but getting '{primaryActionCount}'");

                    //Verify the portal action bar has proper secondary actions by clicking on the 'All' secondary action
                    portalActionsBar.ActionBar.ClickOnActionByCategory(ActionCategory.Secondary, "All");
                    ContextMenu allActionsMenu = new ContextMenu(driver);
                    FrameworkUnitTestAssertion.Assert(allActionsMenu.IsVisibleWithWait(), "Fail: Action menu is not displayed after clicking on 'All' action of designer folder.");
                    // This list has no "Create Design Pattern" or "Other" entry, unlike the
                    // designer and admin lists. Those two entries are what separates a plain
                    // account from a designer on the same folder.
                    string[] expectedActions = new string[]
                    {
                        "Create Folder",
                        "Add",
                        "Global Debugger",
                        "Import/Export",
                        "Manage",
                        "Unit Test"
                    };
                    allActionsMenu.AssertExpectedActions(expectedActions, "Fail: Not getting expected actions under 'All' secondary action of designer folder.");

                    //Perform the normal 'Create Folder' action from the portal action bar of the designer folder
                    allActionsMenu.ClickOnAction("Create Folder");
                    CreateFolderDialog createFolderDialog = new CreateFolderDialog(homePage, "Create Folder");
                    createFolderDialog.AssertIsNameFieldDisplayed();
                    createFolderDialog.Close();
                    FrameworkUnitTestAssertion.Assert(createFolderDialog.IsDialogClosed(), "Fail: 'Create Folder' dialog does not get closed after clicking on the cross icon.");

                    //Performing context click on the entities of designer folder opened
                    homePage.ListPageGridView.ContextClickOnEntity("FlowExecutionExtensionWithMemberOfAllTypes [UnitTests.UITesting.FormControls.Miscellaneous.FlowInputData]");
                    contextMenu = new ContextMenu(driver);
                    expectedActions = new string[]
                    {
                        "Delete Defined Data Structure",
                        "Generate Data Form",
                        "Go to Extension Folder",
                        "View Serialization Info",
                        "Add",
                        "Dependencies",
                        "Edit",
                        "Manage",
                        "Retry"
                    };
                    allActionsMenu.AssertExpectedActions(expectedActions, "Fail: Not getting expected actions for the data structure entity on the user portal.");

                    //Perform the 'Go to Extension Folder' action of data structure entity
                    allActionsMenu.ClickOnAction("Go to Extension Folder");
                    homePage.WaitForPortalSpinner();
                    homePage.TopBar.NavigationBar.AssertBreadCrumbPath("FlowInputData>FlowExecutionExtensionWithMemberOfAllTypes Configuration", "Fail: Not navigated to the expected folder after clicking on the 'Go to Extension Folder' action on the user portal.");
                    // The step returns to FlowInputData through the breadcrumb, and the wait lets
                    // the grid reload before the flow entity is clicked.
                    homePage.TopBar.NavigationBar.ClickOnFolder("FlowInputData");
                    homePage.WaitForPortalSpinner();

                    //Performing context click on the flow entity of designer folder opened
                    homePage.ListPageGridView.ContextClickOnEntity("FlowHavingFormWithAllDataTypesOfControls");
                    contextMenu = new ContextMenu(driver);
                    // "Delete Flow" is absent here, while the designer and admin lists include it.
                    // Everything else matches the designer's flow menu.
                    expectedActions = new string[]
                    {
                        "Run Flow",
                        "Show Preview",
                        "Add",
                        "Compare",
                        "Dependencies",
                        "History/Documentation Actions",
                        "Manage",
                        "Run [Advanced]"
                    };
                    allActionsMenu.AssertExpectedActions(expectedActions, "Fail: Not getting expected actions for the flow entity on the user portal.");

                }
                finally
                {
                    // The temporary account is deleted in a finally block so it is removed whether
                    // the steps pass or an assertion fails. Later runs create a fresh account
                    // through Helpers.GetNewAccount rather than reusing this one.
                    new ORM<Account>().Delete(newAccount, true);
                }
            });
        }
    }
}
