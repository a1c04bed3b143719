/*
 * End-to-end browser tests for the portal's folder handling: setting and clearing a root folder's
 * colour and icon, moving a form into a new folder, and showing or hiding folders and actions
 * according to folder permissions. Each test passes a lambda to WebTestRunner.RunTest and gets a
 * driver from it. Test data is created through the service layer before the browser pages are
 * opened. Assertions run against page-model objects that wrap the portal UI. A finally block
 * removes or restores server-side data whether the assertions pass or fail.
 */
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium.Remote;
using System;
using System.Linq;
using JaltaTec.UnitTests.Web.PageModels.Action;
using JaltaTec.UnitTests.Web.PageModels.ActionHandler.Controls;
using JaltaTec.UnitTests.Web.PageModels.Common.Action;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.PageControls;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;
using JaltaTec.UnitTests.Web.PageModels.Report;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Portal
{
    [FrameworkUnitTestCategory("Folders Action Test")]
    [TestFixture]
    partial class FolderWebTest : BaseUnitTest
    {
        /// <summary>
        /// Covers a full cycle of the look-and-feel settings. It sets a colour and a library icon
        /// through the folder's context menu, checks that both show in the folder tree, then clears
        /// both and checks that the tree falls back.
        /// </summary>
        [Test]
        public void ApplyLookAndFeelTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                // Declared outside the try so the finally block can reach it. It stays null if
                // creation or lookup throws, and then the null-conditional Delete skips cleanup.
                Folder createdRootDesignerFolder = null;
                try
                {
                    // Unique id and name keep the folder apart from folders left by other runs, so
                    // HasRootNode and ContextClick match only this one.
                    var createdRootDesignerFolderId = WebTestsHelper.GetUniqueText("Id");
                    var createdRootDesignerFolderName = WebTestsHelper.GetUniqueText("Name");
                    // The folder is created server-side with the designer project folder type
                    // name. It is then read back by name, because the create call's result is not
                    // used here.
                    FolderService.Instance.CreateRootFolder(UserContextHolder.GetCurrent(), createdRootDesignerFolderId, createdRootDesignerFolderName, typeof(TorveNor.Design.DesignerProjectFolder).FullName);
                    createdRootDesignerFolder = FolderService.Instance.GetRootFolderByName(UserContextHolder.GetCurrent(), createdRootDesignerFolderName);

                    // Opens the list page of the MY__DESIGNS__FOLDER__ID folder. The portal
                    // spinner must be gone before the folder tree is queried.
                    var homePage = new HomePage(driver, "MY__DESIGNS__FOLDER__ID", "List");
                    homePage.WaitForPortalSpinner();
                    FrameworkUnitTestAssertion.Assert(homePage.LeftPanel.FolderTree.HasRootNode(createdRootDesignerFolderName), $"Fail: '{createdRootDesignerFolderName}' root designer folder is not present under the folder tree.");

                    // The context menu must be visible before hovering "Manage". The sub action
                    // only shows after that hover, so the order of these steps matters.
                    var contextMenu = homePage.LeftPanel.FolderTree.ContextClick(createdRootDesignerFolderName);
                    FrameworkUnitTestAssertion.Assert(contextMenu.IsVisibleWithWait(), "Fail: Action menu is not displayed after context clicking on the root designer folder");

                    contextMenu.HoverOnAction("Manage");

                    FrameworkUnitTestAssertion.Assert(contextMenu.HasSubActionPresent("Set Look and Feel"), "Fail: 'Set Look and Feel' sub action is not displayed under the action menu of root designer folder after hover on 'Manage' action.");

                    contextMenu.ClickOnSubAction("Set Look and Feel");

                    // The dialog is located by its title. Each editor inside it is found by its
                    // data label.
                    var propertyGridDialog = new PropertyGridDialog(homePage, "Set Look and Feel");
                    var colorPicker = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<ColorEditor>("Color");
                    colorPicker.Pick();
                    // Opening the colour editor's picker can take a while, so this waits up to ten
                    // seconds before the "Pick Color" dialog is looked up.
                    homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(10));

                    var colorPickerDialog = new ColorPickerDialog(homePage, "Pick Color");
                    colorPickerDialog.PickColor("#FF0000");
                    // The hex input #FF0000 gives red 255, green 0 and blue 0 at full opacity. The
                    // dialog is therefore expected to report rgba(255, 0, 0, 1).
                    colorPickerDialog.AssertCurrentColor("rgba(255, 0, 0, 1)");
                    colorPickerDialog.Pick();
                    colorPickerDialog.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(colorPickerDialog.IsDialogClosed(), "Fail: 'Pick Color' dialog does not get closed after clicking on 'Pick' button");

                    // Waits until the colour dialog's spinner has cleared before the icon editor
                    // in the still-open property grid is touched.
                    homePage.WaitUntilSpinnerGone();
                    var imagePicker = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<ImagePickerEditor>("Icon");
                    imagePicker.PickValue();
                    homePage.WaitForPortalSpinner();

                    var imagePickerDialog = new ImagePickerDialog(homePage, "Pick Image");
                    // The icon comes from the library source and is found by search text before
                    // Pick closes the dialog.
                    imagePickerDialog.SelectSource(ImageSource.Library);
                    imagePickerDialog.SearchAndselectIcon("youtube-logo");
                    imagePickerDialog.ClickOnPickButton();
                    FrameworkUnitTestAssertion.Assert(imagePickerDialog.IsDialogClosed(), "Fail: 'Pick Image' dialog does not get closed after clicking on 'Pick' button.");

                    // Nothing is saved until the property grid is submitted. The tree is only
                    // checked after the grid has closed.
                    propertyGridDialog.SubmitValueOnPropertyGrid();
                    FrameworkUnitTestAssertion.Assert(propertyGridDialog.PropertyGrid.IsPropertyGridClosed(), "Fail: 'Set Look and Feel' property grid dialog does not get closed after clicking on 'Save' button");

                    // The applied icon is checked by the image URL the tree renders, not by the
                    // search term used to pick it.
                    var expectedImageIcon = $"Action/LoadImageControlImage/?id=E92F1FEC2B99874C2C954E09C8EBCE18";
                    FrameworkUnitTestAssertion.Assert(homePage.LeftPanel.FolderTree.AssertIconImage(createdRootDesignerFolderName, expectedImageIcon), "Fail: given image icon is not applied on the root designer folder.");
                    homePage.LeftPanel.FolderTree.AssertColor(createdRootDesignerFolderName, "rgba(255, 0, 0, 1)");

                    // Second pass: the menu is opened again on the same folder, this time to clear
                    // both settings.
                    contextMenu = homePage.LeftPanel.FolderTree.ContextClick(createdRootDesignerFolderName);
                    FrameworkUnitTestAssertion.Assert(contextMenu.IsVisibleWithWait(), "Fail: Action menu is not displayed after context clicking on the root designer folder");

                    contextMenu.HoverOnAction("Manage");

                    FrameworkUnitTestAssertion.Assert(contextMenu.HasSubActionPresent("Set Look and Feel"), "Fail: 'Set Look and Feel' sub action is not displayed under the action menu of root designer folder after hover on 'Manage' action.");

                    contextMenu.ClickOnSubAction("Set Look and Feel");

                    // A new dialog and editor objects are built for the reopened grid, rather than
                    // reusing those from the first pass.
                    propertyGridDialog = new PropertyGridDialog(homePage, "Set Look and Feel");
                    colorPicker = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<ColorEditor>("Color");
                    colorPicker.Clear();
                    // A cleared colour previews as fully transparent, alpha 0 in rgba(0, 0, 0, 0).
                    colorPicker.AssertSolidColorPreview("rgba(0, 0, 0, 0)", "when removing color.");
                    imagePicker = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<ImagePickerEditor>("Icon");
                    imagePicker.Clear();
                    // After Clear, the image editor shows "n/a" as the selected title.
                    imagePicker.AssertSelectedImageTitle("n/a", "Fail: Image title is not matching on image picker editor when removing the selected image.");
                    propertyGridDialog.SubmitValueOnPropertyGrid();
                    FrameworkUnitTestAssertion.Assert(propertyGridDialog.PropertyGrid.IsPropertyGridClosed(), "Fail: 'Set Look and Feel' property grid dialog does not get closed after clicking on 'Save' button");

                    // With the colour removed, the tree is expected to show rgba(15, 98, 153, 1)
                    // for this folder, not the transparent preview value. Any icon image is
                    // expected to be gone.
                    homePage.LeftPanel.FolderTree.AssertColor(createdRootDesignerFolderName, "rgba(15, 98, 153, 1)");
                    FrameworkUnitTestAssertion.Assert(!homePage.LeftPanel.FolderTree.HasIconImage(createdRootDesignerFolderName), "Fail: image icon is still displayed on the root designer folder, even after removing it.");
                }
                finally
                {
                    // Removes the test folder even when an assertion above has failed.
                    createdRootDesignerFolder?.Delete();
                }
            });
        }

        /// <summary>
        /// Creates a form in the designs folder and a new root folder server-side. It then moves
        /// the form through the grid's "Move To" action and checks the form has left the source
        /// list and appears in the target folder.
        /// </summary>
        [Test]
        public void MovingEntityToNewelyCreatedFolder()
        {
            WebTestRunner.RunTest(driver =>
            {
                var user = UserContextHolder.GetCurrent();
                var formName = WebTestsHelper.GetUniqueText("Form");
                // The returned element ID is kept only so the finally block can delete the form.
                var createdConfigElementID = ConfigurationStorageService.Instance.CreateForm(user, "MY__DESIGNS__FOLDER__ID", formName);

                var createdRootDesignerFolderId = WebTestsHelper.GetUniqueText("Id");
                var createdRootDesignerFolderName = WebTestsHelper.GetUniqueText("Folder");
                FolderService.Instance.CreateRootFolder(user, createdRootDesignerFolderId, createdRootDesignerFolderName, typeof(TorveNor.Design.DesignerProjectFolder).FullName);
                // The folder and form are created before the try. Cleanup in finally deletes the
                // folder by the generated id, so no folder lookup is needed.
                try
                {
                    var homePage = new HomePage(driver, "MY__DESIGNS__FOLDER__ID", "List");
                    homePage.WaitForPortalSpinner();
                    FrameworkUnitTestAssertion.Assert(homePage.LeftPanel.FolderTree.HasRootNode(createdRootDesignerFolderName), $"Fail: '{createdRootDesignerFolderName}' root designer folder is not present under the folder tree.");

                    // The report viewer part is found by a fixed component ID and switched to grid
                    // mode before rows are checked by form name.
                    var gridViewer = homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
                    gridViewer.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    FrameworkUnitTestAssertion.Assert(gridViewer.ReportViewer.GridView.IsViewLoaded(), "Report viewer is not loaded with grid view");
                    FrameworkUnitTestAssertion.Assert(gridViewer.ReportViewer.GridView.IsRowPresent(formName), $"Fail: '{formName}' form is not created under the 'My Apps' designer folder.");

                    gridViewer.ReportViewer.GridView.ContextClickOnEntity(formName);
                    // The context menu comes from the driver after the grid's right click. It must
                    // be visible before "Manage" is hovered and "Move To" chosen.
                    var contextMenu = new ContextMenu(driver);
                    FrameworkUnitTestAssertion.Assert(contextMenu.IsVisibleWithWait(), "Fail: Action menu is not displayed after right clicking on the created entity.");
                    contextMenu.HoverOnAction("Manage");

                    contextMenu.ClickOnSubAction("Move To");
                    var selectFolder = new SelectFolderActionHandler(homePage, "Move To");
                    selectFolder.PickEntityDialog.TreeView.Expand("All");
                    FrameworkUnitTestAssertion.Assert(selectFolder.PickEntityDialog.TreeView.IsExpanded("All", true), "Fail: 'All' category in not expanded on the 'Move To' dialog after clicking on it.");
                    // The "All" category is expected to list these fixed folders plus the newly
                    // created one. The dialog's children are compared against this array.
                    var expectedFolders = new[] { "Inbox", "My Apps", "System", "Unit Tests", $"{createdRootDesignerFolderName}", "User Test Folder" };
                    FrameworkUnitTestAssertion.Assert(selectFolder.PickEntityDialog.TreeView.HasChildrenNodes("All", expectedFolders), $"Fail: Not getting expected folders under 'All' category on the 'Move To' dialog, expected {string.Join(", ", expectedFolders)}.");
                    selectFolder.PickEntityDialog.TreeView.Click($"{createdRootDesignerFolderName}");
                    selectFolder.ClickOnOkButton();

                    homePage.WaitUntilSpinnerGone();
                    // After the move and spinner, the form must no longer be listed in the
                    // original folder's grid.
                    FrameworkUnitTestAssertion.Assert(!gridViewer.ReportViewer.GridView.IsRowPresent(formName, 2), $"Fail: '{formName}' form is still present under 'My Apps' designer folder, after moving it to the newly created designer folder.");

                    // Clicking the new folder changes the page. The breadcrumb confirms the
                    // navigation, then the viewer is looked up again and set back to grid mode
                    // before the row check.
                    homePage.LeftPanel.FolderTree.Click($"{createdRootDesignerFolderName}");
                    homePage.TopBar.NavigationBar.AssertBreadCrumbPath($"{createdRootDesignerFolderName}", $"Fail: BreadCrumb path is not matching after click on {createdRootDesignerFolderName} folder.");
                    gridViewer = homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
                    gridViewer.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    FrameworkUnitTestAssertion.Assert(gridViewer.ReportViewer.GridView.IsViewLoaded(), "Report viewer is not loaded with grid view");
                    FrameworkUnitTestAssertion.Assert(gridViewer.ReportViewer.GridView.IsRowPresent(formName), $"Fail: '{formName}' form is not present under the newly created root designer folder, after moving to it.");
                }
                finally
                {
                    // The folder is deleted through the ORM by its generated id. The form is then
                    // deleted by the ID returned at creation.
                    new TorveNor.Data.ORMapper.ORM<Folder>().Delete(createdRootDesignerFolderId);
                    ConfigurationStorageService.Instance.Delete(user, createdConfigElementID);
                }
            });
        }

        /// <summary>
        /// Checks folder visibility and actions across two accounts. A generated account without
        /// permissions first cannot see the folder, then gains view, add and edit permissions step
        /// by step, and finally loses edit again.
        /// </summary>
        [Test]
        public void FolderPermissionsTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                // Starts empty so the finally block can tell whether an account was generated and
                // needs deleting.
                var username = string.Empty;
                // The folder under test is fetched by a fixed ID. Its FolderID and FolderName
                // drive every later step.
                var folder = FolderService.Instance.GetByID(UserContextHolder.GetCurrent(), "cbc29262-66b7-11eb-96f1-1c1b0d5450bd");
                try
                {
                    var flow_FolderPermissionsUsernameGenerator = FlowEngine.StartSyncFlow("2b1fc273-66bc-11eb-96f1-1c1b0d5450bd");
                    // The username is the output value of the flow's first result, cast to string.
                    // Until this assignment succeeds, username stays empty and the finally block
                    // skips account deletion.
                    username = (string)flow_FolderPermissionsUsernameGenerator.ResultData.FirstOrDefault().OutputValue;

                    // Both option sets set IsClearSession, and the test builds a new HomePage from
                    // them each time it switches account.
                    var usernamePasswordNoPermissions = new HomePageOptions()
                    {
                        UserId = username,
                        Password = "admin",
                        PageName = "List",
                        FolderId = "MY__DESIGNS__FOLDER__ID",
                        IsClearSession = true
                    };

                    var usernamePasswordWithPermissions = new HomePageOptions()
                    {
                        UserId = "admin@vendor.example",
                        Password = "admin",
                        PageName = "List",
                        FolderId = "MY__DESIGNS__FOLDER__ID",
                        IsClearSession = true
                    };

                    // The folder is made a root folder so that HasRootNode can check it directly
                    // in each account's tree.
                    FolderService.Instance.MoveAsRootFolder(UserContextHolder.GetCurrent(), folder.FolderID);

                    // Order matters: the account without permissions looks first, then the second
                    // account checks that it can see the folder before granting view access
                    // through the tree.
                    var homePage = new HomePage(driver, usernamePasswordNoPermissions);
                    homePage.WaitForPortalSpinner();
                    FrameworkUnitTestAssertion.Assert(!homePage.LeftPanel.FolderTree.HasRootNode(folder.FolderName), $"Fail: '{folder.FolderName}', should not be visible in folder tree as this account does not have permission");

                    homePage = new HomePage(driver, usernamePasswordWithPermissions);
                    homePage.WaitForPortalSpinner();
                    FrameworkUnitTestAssertion.Assert(homePage.LeftPanel.FolderTree.HasRootNode(folder.FolderName), $"Fail: '{folder.FolderName}', should be visible in folder tree as this is admin account and it does have permission");

                    // View permission is granted through the UI. The next page load as the first
                    // account expects the folder to appear.
                    homePage.LeftPanel.FolderTree.SetFolderPermissionForAccount("permissions@qa.example", folder.FolderName, FolderPermission.CanView);

                    homePage = new HomePage(driver, usernamePasswordNoPermissions);
                    homePage.WaitForPortalSpinner();
                    FrameworkUnitTestAssertion.Assert(homePage.LeftPanel.FolderTree.HasRootNode(folder.FolderName), $"Fail: '{folder.FolderName}', should be visible in folder tree as this account now have permission");

                    // Having view only, the account must not get "Create Flow" in the primary
                    // actions bar for this folder.
                    homePage.LeftPanel.FolderTree.Click(folder.FolderName);
                    homePage.WaitUntilSpinnerGone();
                    var primaryActionBar = new PortalActionsBar(homePage);
                    FrameworkUnitTestAssertion.Assert(
                        !primaryActionBar.ActionBar.HasActionByCategory(ActionCategory.Primary, "Create Flow"),
                        $"Fail: Add action should not be available for {folder.FolderName} folder as this account does not have '{FolderPermission.CanAdd}' permission"
                    );

                    // Add permission is granted through the service rather than the UI.
                    var folderPermission = FolderPermission.CanAdd;
                    FolderService.Instance.AddAccountPermission(UserContextHolder.GetCurrent(), folder.FolderID, username, folderPermission);

                    // This changes the shared options object, so this and every later page for the
                    // first account opens directly in the test folder.
                    usernamePasswordNoPermissions.FolderId = folder.FolderID;
                    homePage = new HomePage(driver, usernamePasswordNoPermissions);
                    homePage.WaitForPortalSpinner();
                    primaryActionBar = new PortalActionsBar(homePage);
                    FrameworkUnitTestAssertion.Assert(
                        primaryActionBar.ActionBar.HasActionByCategory(ActionCategory.Primary, "Create Flow"),
                        $"Fail: Add action should be available for {folder.FolderName} folder as this account now have '{FolderPermission.CanAdd}' permission"
                    );

                    // Opens the context menu on the grid row identified by "0". With add but no
                    // edit permission, "Edit Flow" must be absent.
                    homePage.ListPageGridView.ContextClickOnRow("0");
                    var contextMenu = new ContextMenu(driver);
                    FrameworkUnitTestAssertion.Assert(
                        !contextMenu.HasActionPresent("Edit Flow"),
                        $"Fail: Add action should not be available on any entity of {folder.FolderName} folder as this account now have '{FolderPermission.CanEdit}' permission"
                    );

                    // The flags are combined, CanAdd | CanEdit, so the account keeps add while
                    // gaining edit. The result is passed to SetAccountPermission, where the first
                    // grant used AddAccountPermission.
                    folderPermission = folderPermission | FolderPermission.CanEdit;
                    FolderService.Instance.SetAccountPermission(UserContextHolder.GetCurrent(), folder.FolderID, username, folderPermission);

                    homePage = new HomePage(driver, usernamePasswordNoPermissions);
                    homePage.WaitForPortalSpinner();
                    // Both spinner waits run before the row context click, so the grid is loaded
                    // when the menu is checked.
                    homePage.WaitUntilSpinnerGone();
                    homePage.ListPageGridView.ContextClickOnRow("0");
                    contextMenu = new ContextMenu(driver);
                    FrameworkUnitTestAssertion.Assert(
                        contextMenu.HasActionPresent("Edit Flow"),
                        $"Fail: Add action should be available on any entity of {folder.FolderName} folder as this account now have '{FolderPermission.CanEdit}' permission"
                    );

                    var homePageWithPermissions = new HomePage(driver, usernamePasswordWithPermissions);
                    homePageWithPermissions.WaitForPortalSpinner();
                    // The second account turns CanEdit off through the tree by passing false. The
                    // next page for the first account expects "Edit Flow" to be gone again.
                    homePageWithPermissions.LeftPanel.FolderTree.SetFolderPermissionForAccount("permissions@qa.example", folder.FolderName, FolderPermission.CanEdit, false);

                    homePage = new HomePage(driver, usernamePasswordNoPermissions);
                    homePage.WaitForPortalSpinner();
                    homePage.WaitUntilSpinnerGone();
                    homePage.ListPageGridView.ContextClickOnRow("0");
                    contextMenu = new ContextMenu(driver);
                    FrameworkUnitTestAssertion.Assert(
                        !contextMenu.HasActionPresent("Edit Flow"),
                        $"Fail: Add action should not be available on any entity of {folder.FolderName} folder as '{FolderPermission.CanEdit}' permission of this account is revoked"
                    );
                }
                finally
                {
                    // Deletes the generated account only if the flow produced a username.
                    if (!string.IsNullOrEmpty(username))
                        AccountService.Instance.Delete(UserContextHolder.GetCurrent(), username);

                    // Whatever the outcome, the folder is moved back under a fixed folder ID,
                    // undoing the earlier move to root.
                    FolderService.Instance.MoveToFolder(
                        UserContextHolder.GetCurrent(),
                        typeof(Folder).FullName,
                        folder.FolderID,
                        "43a5b706-3f49-11e4-bee1-902b3460db21"
                    );
                }
            });
        }
    }
}
