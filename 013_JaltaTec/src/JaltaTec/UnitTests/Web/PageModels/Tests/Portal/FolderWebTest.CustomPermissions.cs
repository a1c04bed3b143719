/*
 * UI tests for portal folder features, each run through WebTestRunner.RunTest, which hands a
 * browser driver to a lambda that drives page-model objects. The first test writes two custom
 * permission labels into the custom permissions setting, checks that they appear as editors when
 * adding group and account permissions on a folder, and checks that they disappear once cleared.
 * The second opens folders and pages in a new window from the folder context menu and compares the
 * exact URL and report rows. The third builds a three-level folder chain through FolderService,
 * moves and deletes folders in the tree, and checks that the remaining nodes can still be
 * selected. The first and third tests undo their server-side changes in finally blocks: the
 * settings are written back and the created folders are deleted through the ORM.
 */
using JaltaTec.UnitTests.Tests.Utilities;
using JaltaTec.UnitTests.Web.PageModels.Action;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.Portal.LeftPanel;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;
using JaltaTec.UnitTests.Web.PageModels.Report;
using TorveNor.Data.ORMapper;
using TorveNor.Design;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using System;
using Folder = TorveNor.ServiceLayer.Services.Folder.Folder;
using EntityAction = JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors.EntityAction;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Portal
{
    [TestFixture]
    partial class FolderWebTest : BaseUnitTest
    {
        /// <summary>
        /// Runs a full round trip in four stages: set labels in slots 1 and 3, grant a group
        /// CanView and confirm it persisted, grant an account both custom permissions and confirm
        /// it persisted, then clear the labels and confirm they vanish from the dialog. Each grant
        /// is removed again so the folder's permission lists end up empty.
        /// </summary>
        [Test]
        public void AddCustomPermissionsTest()
        {
            // The setting values are read before the browser touches them, so the finally block
            // can write back what slots 1 and 3 held before the test ran.
            var customPermissions = ModuleSettingsAccessor<CustomPermissionsSetting>.GetSettings();
            var firstCustomPermission = customPermissions.CustomPermission1;
            // This reads slot 3, not slot 2, because the UI steps below edit the "Custom
            // Permission [3]" field.
            var secondCustomPermission = customPermissions.CustomPermission3;
            WebTestRunner.RunTest(driver =>
            {
                var homePage = new HomePage(driver, "SETTINGS_SYSTEM_FOLDER", "Settings Page");
                homePage.WaitForPortalSpinner();
                // The settings page holds the report listing setting rows; the part is found by
                // its fixed component id.
                ReportViewerPart reportViewerPart = homePage.GetComponentByID<ReportViewerPart>("11a0bcc1-8573-4f67-a8cc-d2307152bb6a");
                // Grid mode is selected before use because ExecuteActionForRow works on grid rows.
                // IsViewLoaded is asserted first so that a failed load stops the test here and not
                // at the row lookup.
                reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsViewLoaded(),
                    "Fail: Grid view is not loaded on report viewer.");
                // Everything that changes settings runs inside try, so the original labels are
                // restored even when an assertion fails partway through.
                try
                {
                    reportViewerPart.ReportViewer.GridView.ExecuteActionForRow("Custom Permissions Setting", "Edit");
                    PropertyGridDialog propertyGridDialog = new PropertyGridDialog(homePage, "Edit Custom Permissions Setting", true, true);
                    StringEditor firstPermissionField = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<StringEditor>("Custom Permission [1]");
                    // These texts are reused later as data labels. The permission dialogs render
                    // each configured custom permission as an editor captioned with its text, so
                    // the same strings both set and locate those editors.
                    var firstPermission = "First CP";
                    firstPermissionField.Text = firstPermission;
                    StringEditor thirdPermissionField = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<StringEditor>("Custom Permission [3]");
                    var secondPermission = "Second CP";
                    thirdPermissionField.Text = secondPermission;
                    // Submitting saves the setting. The closed-dialog assertion confirms the save
                    // went through before the permission dialogs are checked.
                    propertyGridDialog.SubmitValueOnPropertyGrid();
                    FrameworkUnitTestAssertion.Assert(propertyGridDialog.IsDialogClosed(),
                        "Fail: 'Edit Custom Permissions Setting' dialog does not get closed after clicking on its 'Save' button");

                    PropertyGridDialog manageFolderPermissionsDialog;
                    // The helper returns the dialog through the out parameter. Each later call
                    // replaces this variable, so editors taken from an earlier instance are
                    // fetched again after every reopening.
                    this.OpenManageFolderPermissionsDialog(driver, homePage, out manageFolderPermissionsDialog);
                    LinkArrayEditor groupsInformationField = manageFolderPermissionsDialog.PropertyGrid.GetEditorByDataLabel<LinkArrayEditor>("Groups Information");
                    // Add opens a nested "Add Groups Information" dialog; the page model for it is
                    // built against homePage with the title it should carry.
                    groupsInformationField.Add();
                    PropertyGridDialog addGroupsInformationDialog = new PropertyGridDialog(homePage, "Add Groups Information", true, true);
                    // The presence of both label-named editors proves the setting change reached
                    // the permission form. The assertions at 139 and 141 check the reverse after
                    // the labels are cleared.
                    FrameworkUnitTestAssertion.Assert(addGroupsInformationDialog.PropertyGrid.HasEditorByDataLabel(firstPermission),
                        "Fail: Added first custom permission is not displayed on the 'Add Groups Information' dialog of 'Manage Permission'.");
                    FrameworkUnitTestAssertion.Assert(addGroupsInformationDialog.PropertyGrid.HasEditorByDataLabel(secondPermission),
                        "Fail: Added second custom permission is not displayed on the 'Add Groups Information' dialog of 'Manage Permission'.");
                    EntityPickerEditor groupEditor = addGroupsInformationDialog.PropertyGrid.GetEditorByDataLabel<EntityPickerEditor>("Group");
                    // The Pick action opens a "Pick Entity" dialog owned by the add dialog. A tree
                    // node is chosen by its visible text and confirmed with the pick button.
                    groupEditor.ClickOnEntityAction(EntityAction.Pick);
                    PickEntityDialog pickEntityDialog = new PickEntityDialog(addGroupsInformationDialog, "Pick Entity");
                    pickEntityDialog.TreeView.Click("Designers");
                    pickEntityDialog.ClickOnPickButton();
                    FrameworkUnitTestAssertion.Assert(pickEntityDialog.IsDialogClosed(), "Fail: After clicking on pick button 'Pick Entity' dialog does not get closed.");
                    BoolEditor canView = addGroupsInformationDialog.PropertyGrid.GetEditorByDataLabel<BoolEditor>("CanView");
                    canView.Value = true;
                    // IsValueMatchedWithWait polls until the checkbox reports true, which covers
                    // the delay between the click and the UI update.
                    FrameworkUnitTestAssertion.Assert(canView.IsValueMatchedWithWait(true), "Fail: 'Can View' permission is not selected after clicking on it.");
                    addGroupsInformationDialog.SubmitValueOnPropertyGrid();
                    FrameworkUnitTestAssertion.Assert(addGroupsInformationDialog.IsDialogClosed(),
                        "Fail: 'Add Accounts Information' dialog does not get closed after clicking on its 'OK' button");
                    // This checks only that the row is staged in the manage dialog. Persistence is
                    // checked after saving and reopening at 79.
                    groupsInformationField.AssertItemAdded("Designers",
                        "Fail: Group permission is not added on the 'Manage Folder Permissions' dialog.");
                    manageFolderPermissionsDialog.SubmitValueOnPropertyGrid();
                    FrameworkUnitTestAssertion.Assert(manageFolderPermissionsDialog.IsDialogClosed(),
                        "Fail: 'Manage Folder Permissions' dialog does not get closed after clicking on 'Save Permission'.");

                    // The dialog is reopened from scratch so the check at 81 reads saved server
                    // state rather than the list staged before submit.
                    OpenManageFolderPermissionsDialog(driver, homePage, out manageFolderPermissionsDialog);
                    groupsInformationField = manageFolderPermissionsDialog.PropertyGrid.GetEditorByDataLabel<LinkArrayEditor>("Groups Information");
                    groupsInformationField.AssertItemAdded("Designers",
                        "Fail: Group permission is not added on the 'Manage Folder Permissions' dialog.");
                    // The group entry is removed so the folder does not keep extra permissions.
                    // The account section below is then used in the same open dialog.
                    groupsInformationField.RemoveAllListItems();
                    groupsInformationField.WaitUntilSpinnerGone();
                    // MatchItemCountWithWait(0) waits for the list to empty. The message reads
                    // GetItemCount at failure time, so it reports how many rows were still left.
                    FrameworkUnitTestAssertion.Assert(groupsInformationField.MatchItemCountWithWait(0),
                        $"Fail: Group permission does not gets removed, expected added group count as '0' but getting '{groupsInformationField.GetItemCount()}'.");

                    // The account flow mirrors the group flow. The group removal above is staged
                    // in this same dialog and is saved together with the account by the submit at
                    // 110.
                    LinkArrayEditor accountsInformationField = manageFolderPermissionsDialog.PropertyGrid.GetEditorByDataLabel<LinkArrayEditor>("Accounts Information");
                    accountsInformationField.Add();
                    PropertyGridDialog addAccountsInformationDialog = new PropertyGridDialog(homePage, "Add Accounts Information", true, true);
                    EntityPickerEditor accountEditor = addAccountsInformationDialog.PropertyGrid.GetEditorByDataLabel<EntityPickerEditor>("Account");
                    accountEditor.ClickOnEntityAction(EntityAction.Pick);
                    pickEntityDialog = new PickEntityDialog(addAccountsInformationDialog, "Pick Entity");
                    pickEntityDialog.TreeView.Click("admin@portal.example");
                    pickEntityDialog.ClickOnPickButton();
                    FrameworkUnitTestAssertion.Assert(pickEntityDialog.IsDialogClosed(), "Fail: After clicking on pick button 'Pick Entity' dialog does not get closed.");

                    // The editors are looked up by the label texts written into the setting at 44
                    // and 47. This lookup only succeeds while those labels are configured.
                    BoolEditor firstCustomPermissionSelect = addAccountsInformationDialog.PropertyGrid.GetEditorByDataLabel<BoolEditor>(firstPermission);
                    firstCustomPermissionSelect.Value = true;
                    FrameworkUnitTestAssertion.Assert(firstCustomPermissionSelect.IsValueMatchedWithWait(true), "Fail: Added first custom permission is not selected after clicking on it.");
                    BoolEditor secondCustomPermissionSelect = addAccountsInformationDialog.PropertyGrid.GetEditorByDataLabel<BoolEditor>(secondPermission);
                    secondCustomPermissionSelect.Value = true;
                    FrameworkUnitTestAssertion.Assert(secondCustomPermissionSelect.IsValueMatchedWithWait(true), "Fail: Added second custom permission is not selected after clicking on it.");

                    addAccountsInformationDialog.SubmitValueOnPropertyGrid();
                    FrameworkUnitTestAssertion.Assert(addAccountsInformationDialog.IsDialogClosed(),
                        "Fail: 'Add Accounts Information' dialog does not get closed after clicking on its 'OK' button");
                    // As with groups, this checks the staged row; reopening at 114 confirms it
                    // persisted.
                    accountsInformationField.AssertItemAdded("admin@portal.example",
                        "Fail: Account permission is not added on the 'Manage Folder Permissions' dialog.");
                    manageFolderPermissionsDialog.SubmitValueOnPropertyGrid();
                    FrameworkUnitTestAssertion.Assert(manageFolderPermissionsDialog.IsDialogClosed(),
                        "Fail: 'Manage Folder Permissions' dialog does not get closed after clicking on 'Save Permission'.");

                    OpenManageFolderPermissionsDialog(driver, homePage, out manageFolderPermissionsDialog);
                    accountsInformationField = manageFolderPermissionsDialog.PropertyGrid.GetEditorByDataLabel<LinkArrayEditor>("Accounts Information");
                    accountsInformationField.AssertItemAdded("admin@portal.example",
                        "Fail: Account permission is not added on the 'Manage Folder Permissions' dialog.");
                    // The account entry is removed the same way as the group entry, with the same
                    // wait-for-zero check.
                    accountsInformationField.RemoveAllListItems();
                    accountsInformationField.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(accountsInformationField.MatchItemCountWithWait(0),
                        $"Fail: Account permission does not gets removed, expected added account count as '0' but getting '{accountsInformationField.GetItemCount()}'.");
                    // The dialog is dismissed with its cross icon rather than submitted, and
                    // closure is asserted before the settings report is used again.
                    manageFolderPermissionsDialog.Close();
                    FrameworkUnitTestAssertion.Assert(manageFolderPermissionsDialog.IsDialogClosed(),
                        "Fail: 'Manage Folder Permissions' dialog does not get closed after clicking on its cross icon.");
                    // The same setting row is edited a second time, now to clear both slots, so
                    // the reverse of the check at 57 can be made.
                    reportViewerPart.ReportViewer.GridView.ExecuteActionForRow("Custom Permissions Setting", "Edit");
                    propertyGridDialog = new PropertyGridDialog( homePage,"Edit Custom Permissions Setting", true, true);
                    firstPermissionField = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<StringEditor>("Custom Permission [1]");
                    // Clear empties the text fields; the test expects an empty slot to produce no
                    // editor in the permission dialog.
                    firstPermissionField.Clear();
                    thirdPermissionField = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<StringEditor>("Custom Permission [3]");
                    thirdPermissionField.Clear();
                    propertyGridDialog.SubmitValueOnPropertyGrid();
                    FrameworkUnitTestAssertion.Assert(propertyGridDialog.IsDialogClosed(),
                        "Fail: 'Edit Custom Permissions Setting' dialog does not get closed after clicking on its 'Save' button");

                    // A fresh manage dialog and add dialog are opened so the form is built from
                    // the cleared setting.
                    OpenManageFolderPermissionsDialog(driver, homePage, out manageFolderPermissionsDialog);
                    accountsInformationField = manageFolderPermissionsDialog.PropertyGrid.GetEditorByDataLabel<LinkArrayEditor>("Accounts Information");
                    accountsInformationField.Add();
                    addAccountsInformationDialog = new PropertyGridDialog(homePage, "Add Accounts Information", true, true);
                    // The negated HasEditorByDataLabel checks that neither former label is
                    // rendered any more.
                    FrameworkUnitTestAssertion.Assert(!addAccountsInformationDialog.PropertyGrid.HasEditorByDataLabel(firstPermission),
                        "Fail: Added first custom permission is displayed on the 'Add Accounts Information' dialog of 'Manage Permission' after removing it.");
                    FrameworkUnitTestAssertion.Assert(!addAccountsInformationDialog.PropertyGrid.HasEditorByDataLabel(secondPermission),
                        "Fail: Added second custom permission is displayed on the 'Add Accounts Information' dialog of 'Manage Permission' after removing it.");
                    // The add dialog is only opened for inspection, so it is closed without
                    // submitting and no account entry is created.
                    addAccountsInformationDialog.Close();
                    FrameworkUnitTestAssertion.Assert(addAccountsInformationDialog.IsDialogClosed(),
                        "Fail: 'Add Accounts Information' dialog does not get closed after clicking on its cross icon.");
                }
                finally
                {
                    // Whether the try block finished or threw, the values captured at 28 and 29
                    // are put back and saved. This keeps later tests from seeing the test labels.
                    customPermissions.CustomPermission1 = firstCustomPermission;
                    customPermissions.CustomPermission3 = secondCustomPermission;
                    ModuleSettingsAccessor<CustomPermissionsSetting>.SaveSettings();
                }
            });
        }

        /// <summary>
        /// Covers two context-menu cases. A non-designer folder offers one "Open Folder"
        /// sub-action, and a designer folder offers one sub-action per page. In each case a
        /// sub-action opens a new window, and the test checks its URL and report contents.
        /// </summary>
        [Test]
        public void OpenFolderInNewWindowTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                // The home page is opened directly on a folder id with the "List" page, so the
                // tree starts with that folder selected.
                var homePage = new HomePage(driver, "93a0b2d6-6887-11e7-9c06-902b34b80ee3", "List");
                homePage.WaitForPortalSpinner();
                FrameworkUnitTestAssertion.Assert(homePage.LeftPanel.FolderTree.IsFolderSelected("Parent Root Folder", 5),
                    "Fail: 'Parent Root Folder' is not selected in the folder tree after navigating on it.");
                // The context click targets whichever node is selected, so the selection assertion
                // just above must pass first.
                homePage.LeftPanel.FolderTree.ContextClickOnSelectedNode();
                ContextMenu contextMenu = new ContextMenu(driver);
                FrameworkUnitTestAssertion.Assert(contextMenu.IsVisibleWithWait(5),
                    "Fail: Action menu is not displayed after right clicking on the selected folder.");
                FrameworkUnitTestAssertion.Assert(contextMenu.HasActionPresent("Open", 5),
                    "Fail: 'Open' action is not present on the action menu of a non designer folder.");
                // Hovering over "Open" expands its sub-actions; they can't be checked or clicked
                // before this.
                contextMenu.HoverOnAction("Open");
                FrameworkUnitTestAssertion.Assert(contextMenu.HasSubActionPresent("[New Tab] Open Folder : Parent Root Folder"),
                    "Fail: '[New Tab] Open Folder : Parent Root Folder' sub action is not present on the action menu of the 'Parent Root Folder'.");
                contextMenu.ClickOnSubAction("[New Tab] Open Folder : Parent Root Folder");
                // SwitchToNextWindow returns a page object bound to the newly opened window. The
                // driver stays on that window until SwitchBack at 188.
                var newWindowPage = homePage.SwitchToNextWindow();
                newWindowPage.WaitForPortalSpinner();
                string expectedURL = $"{Helpers.GetBaseUrl()}/Primary/StudioH/?FolderId=93a0b2d6-6887-11e7-9c06-902b34b80ee3&pageName=Folder%20View&Chrome=Off";
                string actualURL = newWindowPage.GetCurrentURL();
                FrameworkUnitTestAssertion.Assert(actualURL == expectedURL, $"Fail: After clicking on the '[New Tab] Open Folder : Parent Root Folder' sub action folder is not opened in a new window, expected URL as '{expectedURL}' but getting '{actualURL}'.");
                // The component id belongs to the report on the folder view page opened in the new
                // window.
                ReportViewerPart reportViewerPart = newWindowPage.GetComponentByID<ReportViewerPart>("00614712-c614-4e46-91b8-61118e56033a");
                reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsViewLoaded(), "Report not loaded with Grid View");
                // The timed row checks confirm that the sub-folders of the opened folder are
                // listed, showing that the right folder was loaded.
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsRowPresent("First Sub Folder", 10),
                    "Fail: 'First Sub Folder' entity is not displayed in the new window when clicked on the '[New Tab] Open Folder : Parent Root Folder' sub action.");
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsRowPresent("Second Sub Folder", 10),
                    "Fail: 'Second Sub Folder' entity is not displayed in the new window when clicked on the '[New Tab] Open Folder : Parent Root Folder' sub action.");
                // The new window is closed and the driver is switched back before the original
                // window is driven again.
                newWindowPage.Close();
                homePage.SwitchBack();
                //Navigate to designer folder
                homePage = new HomePage(driver);
                homePage.LeftPanel.FolderTree.Click("BreadCrumb Testing");
                homePage.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(homePage.LeftPanel.FolderTree.IsFolderSelected("BreadCrumb Testing", 5),
                    "Fail: 'BreadCrumb Testing' is not selected in the folder tree after clicking on it.");
                homePage.LeftPanel.FolderTree.ContextClickOnSelectedNode();
                contextMenu = new ContextMenu(driver);
                FrameworkUnitTestAssertion.Assert(contextMenu.IsVisibleWithWait(5),
                    "Fail: Action menu is not displayed after right clicking on the selected designer folder.");
                FrameworkUnitTestAssertion.Assert(contextMenu.HasActionPresent("Open", 5),
                    $"Fail: 'Open' action is not present on the action menu of a designer folder.");
                contextMenu.HoverOnAction("Open");
                // A designer folder lists one "[New Tab] Open" entry per page. The expected set
                // includes pages named with negative, zero and large numbers, so ordering or
                // filtering by those names would show up here.
                var expectedNewWindowActions = new[] { "[New Tab] Open Columns", "[New Tab] Open Folder View", "[New Tab] Open List",
                "[New Tab] Open Page(-1)", "[New Tab] Open Page(0)", "[New Tab] Open Page(101)", "[New Tab] Open Page(90)", "[New Tab] Open Unit Test Results" };
                // The whole set is compared at once; the trailing 2 is passed through to the page
                // model as it stands.
                contextMenu.AssertExpectedSubActions(expectedNewWindowActions,
                    "Fail: Not getting expected actions under the 'Open' action of 'BreadCrumb Testing' designer folder", 2);
                //Open new tab from designer folder
                var homePageOptions = new HomePageOptions() { FolderId = "efed01ea-b460-11e5-892c-902b34cd2d01", PageName = "List" };
                homePage = new HomePage(driver, homePageOptions);
                homePage.WaitForPortalSpinner();
                FrameworkUnitTestAssertion.Assert(homePage.LeftPanel.FolderTree.IsFolderSelected("Page Controls", 5),
                    "Fail: 'Page Controls' designer folder is not selected in the folder tree after navigating on it.");
                homePage.LeftPanel.FolderTree.ContextClickOnSelectedNode();
                contextMenu = new ContextMenu(driver);
                contextMenu.HoverOnAction("Open");
                // Here a page of the designer folder is opened, so the expected URL below carries
                // that page's name instead of "Folder View".
                contextMenu.ClickOnSubAction("[New Tab] Open TestPageDataName");
                newWindowPage = homePage.SwitchToNextWindow();
                newWindowPage.WaitForPortalSpinner();
                // The same exact-match rule as 177 applies; only the folder id and pageName
                // differ.
                expectedURL = $"{Helpers.GetBaseUrl()}/Primary/StudioH/?FolderId=efed01ea-b460-11e5-892c-902b34cd2d01&pageName=TestPageDataName&Chrome=Off";
                actualURL = newWindowPage.GetCurrentURL();
                FrameworkUnitTestAssertion.Assert(actualURL == expectedURL, $"Fail: After clicking on the '[New Tab] Open TestPageDataName' sub action page is not opened in a new window, expected URL as '{expectedURL}' but getting '{actualURL}'.");
                reportViewerPart = newWindowPage.GetComponentByID<ReportViewerPart>("2a8d626f-eced-43f7-b011-08e6ebabda66");
                reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsViewLoaded(), "Report not loaded with Grid View");
                // Exactly 4 data rows must appear within five seconds. The message rereads the
                // count at failure time.
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.MatchDataRowsCountWithWait(4, TimeSpan.FromSeconds(5)),
                    $"Fail: Not getting expected number of rows on report after clicking on the '[New Tab] Open TestPageDataName' sub action, expected '4' but getting '{reportViewerPart.ReportViewer.GridView.GetDataRowsCount()}'.");
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsRowPresent("Kawasaki", 10),
                    "Fail: 'Kawasaki' entity is not displayed on the report viewer in the new window when clicked on the '[New Tab] Open Folder : Parent Root Folder' sub action.");
            });
        }

        /// <summary>
        /// Creates three nested designer project folders through FolderService: A at the root, B
        /// under A, and C under B. The test then moves B to the root, deletes A, and checks that B
        /// and C can still be navigated to before deleting them through the tree.
        /// </summary>
        [Test]
        public void NavigateToSubFolderWhenItIsMovedToRootAndParentFolderIsDeleted()
        {
            // Each folder gets a fresh Guid string as its id, so repeated runs never collide. The
            // returned ids drive navigation and the cleanup in finally.
            var parentFolderId = FolderService.Instance.CreateRootFolder(UserContextHolder.GetCurrent(), 
                Guid.NewGuid().ToString(), "ParentFolder_A", typeof(DesignerProjectFolder).FullName);
            // Each create call takes the id returned by the previous one as its parent, which
            // forms the A, B, C chain.
            var childFolderId_B = FolderService.Instance.CreateSubFolder(UserContextHolder.GetCurrent(), Guid.NewGuid().ToString(), 
                "ChildFolder_B", typeof(DesignerProjectFolder).FullName, parentFolderId);
            var childFolderId_C = FolderService.Instance.CreateSubFolder(UserContextHolder.GetCurrent(), 
                Guid.NewGuid().ToString(), "ChildFolder_C", typeof(DesignerProjectFolder).FullName, childFolderId_B);
            // The folders are created outside RunTest, so the finally block can clean them up even
            // if the browser session fails.
            try
            {
                WebTestRunner.RunTest(driver =>
                {
                    var homePage = new HomePage(driver, parentFolderId, "List");
                    homePage.WaitForPortalSpinner();
                    // A single FolderTree reference is reused for every step, and each click is
                    // followed by WaitUntilSpinnerGone so the next action sees a settled tree.
                    FolderTree folderTree = homePage.LeftPanel.FolderTree;
                    //Select folder 'ChildFolder_B' and move it to root
                    folderTree.Click("ChildFolder_B");
                    folderTree.WaitUntilSpinnerGone();
                    // MoveFolderToRoot acts on the selected node, so B must be clicked first.
                    folderTree.MoveFolderToRoot();
                    // After the move, selection is expected to fall back to A; the trailing 10 is
                    // passed to the page model unchanged.
                    folderTree.AssertSelectedNode("ParentFolder_A", "After moving selected folder to root, parent folder should get selected", 10);
                    //Select folder 'ChildFolder_B' and assert it gets selected
                    folderTree.Click("ChildFolder_B");
                    folderTree.WaitUntilSpinnerGone();
                    folderTree.AssertSelectedNode("ChildFolder_B", "Folder does not get selected after click on it", 10);
                    //Select folder 'ChildFolder_C' and assert it gets selected
                    folderTree.Click("ChildFolder_C");
                    folderTree.WaitUntilSpinnerGone();
                    folderTree.AssertSelectedNode("ChildFolder_C", "Folder does not get selected after click on it", 10);
                    //Select parent folder 'ParentFolder_A' and delete it
                    folderTree.Click("ParentFolder_A");
                    folderTree.WaitUntilSpinnerGone();
                    // With A selected, DeleteFolder is called with null. The later call with a
                    // folder name shows the method also takes a target name.
                    folderTree.DeleteFolder(null);
                    //Select folder 'ChildFolder_B' and assert it gets selected
                    folderTree.Click("ChildFolder_B");
                    folderTree.WaitUntilSpinnerGone();
                    folderTree.AssertSelectedNode("ChildFolder_B", "Folder does not get selected after click on it", 10);
                    //Select folder 'ChildFolder_C' and assert it gets selected
                    folderTree.Click("ChildFolder_C");
                    folderTree.WaitUntilSpinnerGone();
                    folderTree.AssertSelectedNode("ChildFolder_C", "Folder does not get selected after click on it", 10);
                    //Delete folder 'ChildFolder_C'
                    folderTree.DeleteFolder(null);
                    //Delete folder 'ChildFolder_B'
                    folderTree.DeleteFolder("ChildFolder_B");
                });
            }
            finally
            {
                //Ensures that the created folders get deleted if any UI level deletion gets failed
                ORM<Folder> folderORM = new ORM<Folder>();
                // All three ids are deleted through the ORM, including folders already removed in
                // the browser, so none are left behind when the test stops early.
                Array.ForEach(new[] { parentFolderId, childFolderId_B, childFolderId_C }, folderId =>
                {
                    folderORM.Delete(folderId);
                });
            }
        }
    }
}
