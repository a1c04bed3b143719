/*
 * Two Selenium-driven portal tests in the FolderWebTest fixture, each run inside
 * WebTestRunner.RunTest, which supplies the browser driver to a lambda. The first creates a
 * navigate-as folder user action from the folder's "All" menu and follows it to its target folder.
 * It then edits the action's type, display type, folder, page and name, and follows it again
 * before deleting it from the folder's list page. The second adds a page to a folder as the
 * current user and checks its grid. It then opens the same folder with a newly created account
 * that was given owner permission, and checks that designer actions are missing from the menu.
 * After each navigation the tests build a new HomePage or ContextMenu before reading from the
 * screen. Each test has a finally block that removes the rows it created through ORM deletes,
 * whether the test passed or failed.
 */
using System;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using OpenQA.Selenium.Remote;
using TorveNor.ServiceLayer.Services.Folder.FolderUserActions;
using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests.Web.PageModels.Action;
using JaltaTec.UnitTests.Web.PageModels.Common.Action;
using JaltaTec.UnitTests.Web.PageModels.PageControls;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;
using JaltaTec.UnitTests.Web.PageModels.Report;
using NUnit.Framework;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Portal
{
    [TestFixture]
    partial class FolderWebTest : BaseUnitTest
    {
        /// <summary>
        /// Test to verify Designer and Portal folder action <see cref="FolderUserAction"/> work flow like adding, editing and deleting.
        /// </summary>
        [Test]
        public void AddNavigateAsActionTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                // Declared outside the try so the finally block can see it. It is reassigned to
                // the edited name once the edit step runs, so cleanup deletes whichever name the
                // action had when the test stopped.
                string actionName = "NewNavigateAsAction";
                try
                {
                    // Opens the "Unit Tests" folder by id on its List page, as the later
                    // breadcrumb check shows. The same id and page are opened again before the
                    // delete step.
                    HomePage portal = new HomePage(driver, "43a5b706-3f49-11e4-bee1-902b3460db21",
                        "List");

                    // Waits up to 10 seconds for the portal spinner before the action bar is
                    // touched.
                    portal.WaitForPortalSpinner(TimeSpan.FromSeconds(10));

                    PortalActionsBar portalActionBar = new PortalActionsBar(portal);
                    // The "All" action in the Secondary category opens the action menu. The
                    // ContextMenu model is built only after this click, when the menu exists.
                    portalActionBar.ActionBar.ClickOnActionByCategory(ActionCategory.Secondary, "All");
                    ContextMenu contextMenu = new ContextMenu(driver);
                    FrameworkUnitTestAssertion.Assert(contextMenu.IsVisibleWithWait(5),
                        "Fail: Action menu is not displayed after clicking on 'All' action of designer project.");

                    // The numeric argument of the presence checks is passed as a wait bound, so a
                    // slow menu does not fail at once.
                    FrameworkUnitTestAssertion.Assert(contextMenu.HasActionPresent("Manage", 5), "Fail: 'Manage' Action is not displayed after clicking on 'All' action of designer project.");

                    // Each submenu level is reached by hovering its parent, so the hover must come
                    // before the presence check of the next level.
                    contextMenu.HoverOnAction("Manage");
                    FrameworkUnitTestAssertion.Assert(contextMenu.HasSubActionPresent("Page/Dashboard"), "Fail: 'Page/Dashboard' sub action is not displayed after hover on 'Manage' action of designer project.");

                    contextMenu.HoverOnSubAction("Page/Dashboard");
                    FrameworkUnitTestAssertion.Assert(contextMenu.HasSubCategoryActionPresent("Add Navigate As Action"), "Fail: 'Add Navigate As Action' sub category action is not displayed after hover on 'Manage' action of designer project.");
                    contextMenu.ClickOnSubCategoryAction("Add Navigate As Action");

                    // The add dialog is found by its title "Add New User Action". The edit dialog
                    // further down uses a different title, so the two page models are not
                    // interchangeable.
                    PropertyGridDialog propertyGridDialog = new PropertyGridDialog(portal, "Add New User Action") { IsColumnPropertyEditorDialog = true };
                    ComboEditor actionTypeEditor = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<ComboEditor>("Action Type");
                    // The add flow never sets Action Type. The test depends on OpenFolder being
                    // the default, which this assertion confirms.
                    FrameworkUnitTestAssertion.Assert(actionTypeEditor.GetCurrentValue() == "OpenFolder", $"Fail: 'OpenFolder' is not selected by default on 'Add New User Action' dialog opened after clicking on 'Add Navigate As Action' folder action, getting selected value as '{actionTypeEditor.GetCurrentValue()}'.");

                    StringEditor actionNameEditor = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<StringEditor>("Action Name");
                    actionNameEditor.Text = actionName;
                    FolderPickerEditor folderEditor = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<FolderPickerEditor>("Folder");
                    // Opens the "Select Folder" pick dialog. The property grid's spinner is given
                    // 5 seconds before that dialog is modelled.
                    folderEditor.ClickOnPickButton();
                    propertyGridDialog.WaitForPortalSpinner(TimeSpan.FromSeconds(5));

                    PickEntityDialog pickFolderDialog = new PickEntityDialog(portal, "Select Folder");
                    // Searching first narrows the tree, so the "UI Testing" node can be found
                    // without expanding parents by hand.
                    pickFolderDialog.Searchbox.Text = "UI Testing";
                    pickFolderDialog.Searchbox.Submit();

                    FrameworkUnitTestAssertion.Assert(pickFolderDialog.TreeView.IsNodeVisible("UI Testing", true, 5), "Fail: 'UI Testing' folder is not displayed after searching for it on pick entity dialog of 'Add Navigate As Action' action.");
                    pickFolderDialog.TreeView.Click("UI Testing");
                    pickFolderDialog.ClickOnPickButton();
                    // The pick dialog must close and the spinner must clear before OK is pressed.
                    // Otherwise the chosen folder may not yet be in the Folder editor.
                    FrameworkUnitTestAssertion.Assert(pickFolderDialog.IsDialogClosed(), "Fail: 'Pick Entity' dialog does not get closed when clicked on its 'Pick' button.");
                    propertyGridDialog.WaitUntilSpinnerGone();

                    propertyGridDialog.SubmitValueOnPropertyGrid();
                    FrameworkUnitTestAssertion.Assert(propertyGridDialog.PropertyGrid.IsPropertyGridClosed(), "Fail: 'Add New User Action' property grid dialog does not get closed after clicking on 'OK' button");
                    // The arrow on the selected node in the left folder tree opens the same action
                    // menu, now expected to list the new action.
                    portal.LeftPanel.FolderTree.ClickOnSelectedNodeArrow();

                    contextMenu = new ContextMenu(driver);
                    FrameworkUnitTestAssertion.Assert(contextMenu.IsVisibleWithWait(5), "Fail: Action menu is not displayed after clicking on arrow icon of selected designer project.");
                    FrameworkUnitTestAssertion.Assert(contextMenu.HasActionPresent(actionName, 5), $"Fail: '{actionName}' folder user action is not displayed on action menu after adding flow as action.");
                    // No display type was set when adding, so the action is expected to show as
                    // primary. The edit step later switches it to Secondary and checks the
                    // reverse.
                    FrameworkUnitTestAssertion.Assert(contextMenu.IsPrimaryAction(actionName), $"Fail: '{actionName}' folder user action is not displayed as primary on action menu after adding it as a primary action.");

                    contextMenu.ClickOnAction(actionName);
                    portal.WaitForPortalSpinner(TimeSpan.FromSeconds(10));

                    // Clicking the action loads another folder, so a fresh HomePage is built
                    // before the breadcrumb and active page are read.
                    portal = new HomePage(driver);
                    portal.TopBar.NavigationBar.AssertBreadCrumbPath("Unit Tests>UI Testing", "Fail: After clicking on 'Add Navigate As Action' it not navigates to expected folder.");
                    // No page was set on the action, so it should land on the folder's default
                    // page. The navigation bar reports that page in upper case as "LIST".
                    FrameworkUnitTestAssertion.Assert(portal.TopBar.NavigationBar.ActivePage == "LIST", $"Fail: Not navigating to default page of folder after clicking on 'Add Navigate As Action' when no page is passed, expected active page as 'List' bit getting '{portal.TopBar.NavigationBar.ActivePage}'.");

                    // Looks up the report viewer by component id and switches it to Grid before
                    // row checks. The same component id is used on each list page in this test.
                    ReportViewerPart reportViewerPart = portal.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
                    reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsRowPresent("Page Controls", 10), "Fail:'Page Controls' folder is not displayed on list page of 'UI Testing' folder, when navigating on it via 'Add Navigate As Action'.");

                    // Returns to "Unit Tests" through the breadcrumb. The new action is listed
                    // there as a row, and its edit and delete menus are reached from that row.
                    portal.TopBar.NavigationBar.ClickOnFolder("Unit Tests");
                    portal.WaitForPortalSpinner(TimeSpan.FromSeconds(10));

                    portal = new HomePage(driver);
                    reportViewerPart = portal.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
                    reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsRowPresent(actionName, 10), $"Fail:'{actionName}' folder user action is not displayed on list page of 'Unit Tests' folder.");

                    // Right-clicking the action's row opens its entity menu, which holds "Edit
                    // Action" and, later, "Delete Action".
                    reportViewerPart.ReportViewer.GridView.ContextClickOnEntity(actionName);
                    contextMenu = new ContextMenu(driver);
                    FrameworkUnitTestAssertion.Assert(contextMenu.IsVisibleWithWait(5), "Fail: Action menu is not displayed after right clicking on  folder user action");
                    FrameworkUnitTestAssertion.Assert(contextMenu.HasActionPresent("Edit Action", 5), "Fail: 'Edit Action' Action is not displayed after right clicking on folder user action");

                    contextMenu.ClickOnAction("Edit Action");
                    portal.WaitForPortalSpinner(TimeSpan.FromSeconds(10));

                    PropertyGridDialog editPropertyGridDialog = new PropertyGridDialog(portal, "Edit Folder User Action") { IsColumnPropertyEditorDialog = true };
                    actionTypeEditor = editPropertyGridDialog.PropertyGrid.GetEditorByDataLabel<ComboEditor>("Action Type");
                    // Switching the type to RunFlow should add a flow editor at path "[Action
                    // Definition,FlowId]". HasEditorByPathWithWait gives it up to 5 time units to
                    // appear.
                    actionTypeEditor.ClickOnDropDownButton();
                    actionTypeEditor.SelectItem("RunFlow");
                    string selectedValue = actionTypeEditor.Text;
                    FrameworkUnitTestAssertion.Assert(selectedValue == "RunFlow", $"Fail: 'RunFlow' is not selected as action type after selecting it from list, getting selected item as '{selectedValue}'");

                    FrameworkUnitTestAssertion.Assert(editPropertyGridDialog.PropertyGrid.HasEditorByPathWithWait("[Action Definition,FlowId]", 5), "Fail: 'Flow' SelectElementRegistrationEditor is not displayed on 'Edit Folder User Action' property grid dialog after selecting 'RunFlow' as action type.");

                    actionTypeEditor.ClickOnDropDownButton();
                    // Switching back to OpenFolder should remove the Flow editor again. The
                    // spinner wait comes before reading the text and checking that the editor is
                    // gone.
                    actionTypeEditor.SelectItem("OpenFolder");
                    editPropertyGridDialog.WaitUntilSpinnerGone();
                    selectedValue = actionTypeEditor.Text;
                    FrameworkUnitTestAssertion.Assert(selectedValue == "OpenFolder", $"Fail: 'OpenFolder' is not selected as action type after selecting it from list, getting selected item as '{selectedValue}'");

                    // The editor is checked by data label here, while its appearance was checked
                    // by path above.
                    FrameworkUnitTestAssertion.Assert(!editPropertyGridDialog.PropertyGrid.HasEditorByDataLabel("Flow"), "Fail: 'Flow' SelectElementRegistrationEditor is still displayed on 'Edit Folder User Action' property grid dialog after selecting 'OpenFolder' as action type.");

                    ComboEditor displayType = editPropertyGridDialog.PropertyGrid.GetEditorByDataLabel<ComboEditor>("Display Type");
                    displayType.ClickOnDropDownButton();
                    // Secondary is selected here so the later menu check can confirm that the
                    // action is no longer primary.
                    displayType.SelectItem("Secondary");
                    selectedValue = displayType.Text;
                    FrameworkUnitTestAssertion.Assert(selectedValue == "Secondary", $"Fail: 'Secondary' is not selected as display type after selecting it from list, getting selected item as '{selectedValue}'");

                    folderEditor = editPropertyGridDialog.PropertyGrid.GetEditorByDataLabel<FolderPickerEditor>("Folder");
                    folderEditor.ClickOnPickButton();
                    editPropertyGridDialog.WaitForPortalSpinner(TimeSpan.FromSeconds(5));

                    pickFolderDialog = new PickEntityDialog(portal, "Select Folder");
                    // Same pick sequence as in the add flow, now aiming at "Framework Unit Tests"
                    // so the edited target differs from the original.
                    pickFolderDialog.Searchbox.Text = "Framework Unit Tests";
                    pickFolderDialog.Searchbox.Submit();

                    FrameworkUnitTestAssertion.Assert(pickFolderDialog.TreeView.IsNodeVisible("Framework Unit Tests", true, 5), "Fail: 'Framework Unit Tests' folder is not displayed after searching for it on pick entity dialog of 'Add Navigate As Action' action.");
                    pickFolderDialog.TreeView.Click("Framework Unit Tests");

                    pickFolderDialog.ClickOnPickButton();
                    FrameworkUnitTestAssertion.Assert(pickFolderDialog.IsDialogClosed(), "Fail: 'Pick Entity' dialog does not get closed when clicked on its 'Pick' button.");
                    editPropertyGridDialog.WaitUntilSpinnerGone();

                    StringEditor pageNameEditor = editPropertyGridDialog.PropertyGrid.GetEditorByDataLabel<StringEditor>("Page");
                    // Sets a page name, so the edited action should open that page instead of the
                    // folder's default page.
                    pageNameEditor.Text = "All Unit Tests";
                    actionNameEditor = editPropertyGridDialog.PropertyGrid.GetEditorByDataLabel<StringEditor>("Action Name");
                    // The name field is cleared before typing. The variable is updated first, so
                    // the later assertions and the cleanup use the new name.
                    actionNameEditor.Clear();
                    actionName = "EditedNavigateAsAction";
                    actionNameEditor.Text = actionName;

                    editPropertyGridDialog.SubmitValueOnPropertyGrid();
                    FrameworkUnitTestAssertion.Assert(editPropertyGridDialog.PropertyGrid.IsPropertyGridClosed(), "Fail: 'Edit Folder User Action' property grid dialog does not get closed after clicking on 'OK' button");

                    // The action bar built at the start of the test is reused to open the "All"
                    // menu again after the edit.
                    portalActionBar.ActionBar.ClickOnActionByCategory(ActionCategory.Secondary, "All");
                    contextMenu = new ContextMenu(driver);
                    FrameworkUnitTestAssertion.Assert(contextMenu.IsVisibleWithWait(5), "Fail: Action menu is not displayed after clicking on all action of designer project.");

                    // The old name is written as a literal because actionName now holds the new
                    // name.
                    FrameworkUnitTestAssertion.Assert(!contextMenu.HasActionPresent($"NewNavigateAsAction", 5), $"Fail: 'NewNavigateAsAction' folder user action still displayed on action menu after updating its name.");
                    FrameworkUnitTestAssertion.Assert(contextMenu.HasActionPresent(actionName, 5), $"Fail: '{actionName}' folder user action is not displayed on action menu after updating its name.");
                    // A non-primary result is taken as proof that the Secondary display type was
                    // saved.
                    FrameworkUnitTestAssertion.Assert(!contextMenu.IsPrimaryAction(actionName), $"Fail: '{actionName}' folder user action is not displayed as secondary on action menu after updating it as a secondary action.");

                    contextMenu.ClickOnAction(actionName);
                    portal.WaitForPortalSpinner(TimeSpan.FromSeconds(10));

                    portal = new HomePage(driver);
                    // The edited target sits under System>Administration>System Tools, so the full
                    // breadcrumb differs from the first navigation.
                    portal.TopBar.NavigationBar.AssertBreadCrumbPath("System>Administration>System Tools>Framework Unit Tests", "Fail: After clicking on 'Add Navigate As Action' it not navigates to expected folder.");
                    // The active page is compared against the upper-case form of "All Unit Tests",
                    // the page name entered in the edit dialog.
                    FrameworkUnitTestAssertion.Assert(portal.TopBar.NavigationBar.ActivePage == "ALL UNIT TESTS", $"Fail: Not navigating to given page of folder after clicking on 'Add Navigate As Action', expected active page as 'ALL UNIT TESTS' bit getting '{portal.TopBar.NavigationBar.ActivePage}'.");

                    // Goes straight back to the "Unit Tests" List page by folder id, because the
                    // current folder is now a different one.
                    portal = new HomePage(driver, "43a5b706-3f49-11e4-bee1-902b3460db21",
                        "List");
                    reportViewerPart = portal.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
                    reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsRowPresent(actionName, 10), $"Fail:'{actionName}' folder user action is not displayed on list page of 'Unit Tests' folder.");

                    reportViewerPart.ReportViewer.GridView.ContextClickOnEntity(actionName);
                    contextMenu = new ContextMenu(driver);
                    FrameworkUnitTestAssertion.Assert(contextMenu.IsVisibleWithWait(5), "Fail: Action menu is not displayed after right clicking on folder user action");
                    FrameworkUnitTestAssertion.Assert(contextMenu.HasActionPresent("Delete Action", 5), "Fail: 'Delete Action' Action is not displayed after right clicking on folder user action");

                    // Delete asks for confirmation. The row is checked only after Yes is clicked
                    // and the report viewer's spinner has cleared.
                    contextMenu.ClickOnAction("Delete Action");
                    portal.WaitForPortalSpinner(TimeSpan.FromSeconds(10));

                    ConfirmBoxDialog confirmBoxDialog = new ConfirmBoxDialog(portal, "Delete Action");
                    confirmBoxDialog.ClickYes();
                    reportViewerPart.WaitUntilSpinnerGone();
                    // The row check is negated, so this assertion passes only when the deleted
                    // action's row is not found within the wait.
                    FrameworkUnitTestAssertion.Assert(!reportViewerPart.ReportViewer.GridView.IsRowPresent(actionName, 10), $"Fail:'{actionName}' folder user action is not deleted from list page of 'Unit Tests' folder.");

                    // A new action bar is built for the HomePage created above. It is used to
                    // confirm that the action is also gone from the menu.
                    portalActionBar = new PortalActionsBar(portal);
                    portalActionBar.ActionBar.ClickOnActionByCategory(ActionCategory.Secondary, "All");
                    contextMenu = new ContextMenu(driver);
                    FrameworkUnitTestAssertion.Assert(contextMenu.IsVisibleWithWait(5), "Fail: Action menu is not displayed after clicking on all action of designer project.");

                    FrameworkUnitTestAssertion.Assert(!contextMenu.HasActionPresent(actionName, 5), $"Fail: '{actionName}' folder user action is displayed on action menu after deleting it.");
                }
                finally
                {
                    // Runs even if an assertion failed part-way. It deletes any folder user action
                    // whose entity_name equals the current actionName.
                    ORM<FolderUserAction> foldersActionORM = new ORM<FolderUserAction>();
                    foldersActionORM.Delete(new FieldWhereCondition("entity_name", QueryMatchType.Equals, actionName));
                }
            });
        }

        /// <summary>
        /// Test to verify 'Designer Actions' are not displayed on User Portal.
        /// </summary>
        [Test]
        public void DesignerActionOnUserPortalTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                // The same name is used to pick the page in the dialog, to find it in the
                // navigation bar and to delete it in cleanup.
                string pageName = "TableRelationTestPage";
                // The account is created and given OwnerGrant on the folder before the try. Its
                // cleanup in finally therefore applies only once these two calls have succeeded.
                var account = JaltaTec.UnitTests.Tests.Utilities.Helpers.GetNewAccount();
                FolderService.Instance.AddAccountPermission(UserContextHolder.GetCurrent(), "70381b25-c2cd-11e7-9c12-902b34b80ee3",account.AccountID, FolderPermission.OwnerGrant);
                try
                {
                    // Opens the folder on its "AccountPage" page as the current test user, before
                    // any switch to the new account.
                    HomePage portal = new HomePage(driver, "70381b25-c2cd-11e7-9c12-902b34b80ee3", "AccountPage");
                    portal.WaitForPortalSpinner(TimeSpan.FromSeconds(10));

                    PortalActionsBar portalActionBar = new PortalActionsBar(portal);
                    portalActionBar.ActionBar.ClickOnActionByCategory(ActionCategory.Secondary, "All");
                    ContextMenu contextMenu = new ContextMenu(driver);
                    FrameworkUnitTestAssertion.Assert(contextMenu.IsVisibleWithWait(5), "Fail: Action menu is not displayed after clicking on 'All' action of designer project.");

                    // Unlike the first test, the hover path to "Add Page/Dashboard" is taken
                    // without presence checks at each level.
                    contextMenu.HoverOnAction("Manage");
                    contextMenu.HoverOnSubAction("Page/Dashboard");

                    contextMenu.ClickOnSubCategoryAction("Add Page/Dashboard");
                    PropertyGridDialog propertyGridDialog = new PropertyGridDialog(portal, "Add Page/Dashboard");

                    SelectElementRegistrationEditor pageEditor =
                        propertyGridDialog.PropertyGrid.GetEditorByDataLabel<SelectElementRegistrationEditor>("Page");
                    // Picks an existing page element by name. The page data saved by OK is what
                    // the finally block later removes.
                    pageEditor.PickEntity(ElementType.Page, pageName);
                    propertyGridDialog.SubmitValueOnPropertyGrid();
                    FrameworkUnitTestAssertion.Assert(propertyGridDialog.PropertyGrid.IsPropertyGridClosed(), "Fail: 'Add Page/Dashboard' property grid dialog does not get closed after clicking on 'OK' button");

                    FrameworkUnitTestAssertion.Assert(portal.TopBar.NavigationBar.IsPagePresent(pageName), "Fail: After adding page/dashboard, page name is not displayed on breadcrumb.");

                    // The name is upper-cased to match the upper-case page names the navigation
                    // bar reports in this fixture.
                    portal.TopBar.NavigationBar.ClickOnPage(pageName.ToUpper());
                    portal.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
                    ReportViewerPart reportViewer = portal.GetComponentByID<ReportViewerPart>("402f693c-7335-40d4-b2cd-5a5ebdfe5307");
                    reportViewer.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    // Waits up to 10 seconds for exactly 2 data rows. The failure message reads
                    // the count again to show the actual value.
                    FrameworkUnitTestAssertion.Assert(reportViewer.ReportViewer.GridView.MatchDataRowsCountWithWait(2, TimeSpan.FromSeconds(10)),
                        $"Fail: Not getting expected number of rows on added page/dashboard of 'User Test Folder' folder, expected row count as 2 but getting: '{reportViewer.ReportViewer.GridView.GetDataRowsCount()}'");
                    // The grid must show these six column names, including the three TABLERELATION
                    // BIKE columns.
                    reportViewer.ReportViewer.GridView.AssertExpectedColumnNames(new[] { "NAME", "MODEL", "COLOR", "TABLERELATION BIKE NAME", "TABLERELATION BIKE MODEL", "TABLERELATION BIKE COLOR"}, "Fail:  Not getting expected columns on added page/dashboard of 'User Test Folder' folder");

                    // Reopens the same folder and page with the created account's email and
                    // password, with IsClearSession set.
                    HomePageOptions homePageOptions = new HomePageOptions
                    {
                        UserId = account.EmailAddress,
                        Password = account.GetPassword(account),
                        FolderId = "70381b25-c2cd-11e7-9c12-902b34b80ee3",
                        PageName = pageName,
                        IsClearSession = true
                    };
                    portal = new HomePage(driver, homePageOptions);
                    portal.WaitForPortalSpinner(TimeSpan.FromSeconds(10));
                    string activePage = portal.TopBar.NavigationBar.ActivePage;
                    // The options carry the page name in its original mixed case, so the active
                    // page is compared ignoring case.
                    FrameworkUnitTestAssertion.Assert(string.Equals(activePage, pageName, StringComparison.OrdinalIgnoreCase), $"Fail: Not getting '{pageName}' as active after navigating to it using created account's credential, getting active page as '{activePage}'.");

                    string currentURL = portal.GetCurrentURL();
                    // The test tells the user portal apart by the "/H/?FolderId=" fragment in the
                    // current URL.
                    FrameworkUnitTestAssertion.Assert(currentURL.Contains("/H/?FolderId="), "Fail: Not navigated to User Portal when navigation to folder using account's credential which is only added to 'All Users' group.");

                    portalActionBar = new PortalActionsBar(portal);
                    portalActionBar.ActionBar.ClickOnActionByCategory(ActionCategory.Secondary, "All");
                    contextMenu = new ContextMenu(driver);
                    FrameworkUnitTestAssertion.Assert(contextMenu.IsVisibleWithWait(5), "Fail: Action menu is not displayed after clicking on 'All' action of designer project.");
                    // Each of these four designer actions must be missing from the "All" menu that
                    // the new account sees.
                    FrameworkUnitTestAssertion.Assert(!contextMenu.HasActionPresent("Edit Page Data", 5), "Fail: 'Edit Page Data' Action is displayed after clicking on 'All' action for page data on User Portal.");
                    FrameworkUnitTestAssertion.Assert(!contextMenu.HasActionPresent("Delete Page Data", 5), "Fail: 'Delete Page Data' Action is displayed after clicking on 'All' action for page data on User Portal.");
                    FrameworkUnitTestAssertion.Assert(!contextMenu.HasActionPresent("Import/Export", 5), "Fail: 'Import/Export' Action is displayed after clicking on 'All' action for page data on User Portal.");
                    FrameworkUnitTestAssertion.Assert(!contextMenu.HasActionPresent("Dependencies", 5), "Fail: 'Dependencies' Action is displayed after clicking on 'All' action for page data on User Portal.");
                }
                finally
                {
                    // The delete is filtered by both page name and folder id, so only this
                    // folder's TableRelationTestPage entry is targeted.
                    var folderPageDataORM = new ORM<PageData>();
                    folderPageDataORM.Delete(new FieldWhereCondition("entity_name", QueryMatchType.Equals, pageName),
                        new FieldWhereCondition("entity_folder_id", QueryMatchType.Equals, "70381b25-c2cd-11e7-9c12-902b34b80ee3"));

                    var accountORM = new ORM<Account>();
                    // Removes the account created for this test, passing true as the second
                    // argument.
                    accountORM.Delete(account, true);
                }
            });
        }
    }
}
