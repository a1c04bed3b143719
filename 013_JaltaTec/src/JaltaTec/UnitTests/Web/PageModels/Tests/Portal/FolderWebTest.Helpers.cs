/*
 * Drives the portal's folder dialogs and action menus through page models for browser-based folder
 * tests, and asserts each UI step as it goes. It also changes folder records directly through the
 * ORM for setup and cleanup. The action handlers open a context-menu entry and then pass control
 * to dialog-filling helpers, which choose between two dialog flavours based on their flags. Most
 * steps wait for the spinner to disappear before touching the next element, so lookups don't run
 * against a page that is still loading. After all tests in the fixture have run, the one-time
 * teardown deletes the folder whose id is FOLDER_ID.
 */
using System;
using JaltaTec.UnitTests.Web.PageModels;
using JaltaTec.UnitTests.Web.PageModels.Action;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.PageControls.Action;
using JaltaTec.UnitTests.Web.PageModels.PageControls.Data;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;
using JaltaTec.UnitTests.Web.PageModels.Report;
using Torsanix.UnitTests.Web.PageModels.Dialogs;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium;
using OpenQA.Selenium.Interactions;
using OpenQA.Selenium.Remote;
using OpenQA.Selenium.Support.Extensions;
using Decisions.UnitTests.Web.PageModels.Dialogs;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Portal
{
    partial class FolderWebTest : BaseUnitTest
    {
        [OneTimeTearDown]
        public void TeardownMethod()
        {
            // Cleanup deletes the record through data access and not the browser, so it does not
            // depend on what state the UI was left in.
            ORM<Folder> orm = new ORM<Folder>();
            orm.Delete(FOLDER_ID);
        }

        /// <summary>
        /// Adds new folder using the add folder dialog
        /// </summary>
        private void FillAndSubmitAddFolderDialog(HomePage homePage, string folderName, bool isRoot, bool isAddingDesignerFolder, bool isAddingFromDesignerFolder = true)
        {
            homePage.WaitUntilSpinnerGone();

            // This label only matters in the either-or branch. For example, isAddingDesignerFolder
            // true picks "Create Designer Project" in the chooser, and false picks "Create
            // Folder".
            string addEitherOrAction = isAddingDesignerFolder ? "Create Designer Project" : "Create Folder";

            // When isAddingFromDesignerFolder is true (the default), the either-or chooser leads
            // to a CreateFolderDialog. Otherwise a property grid dialog titled "Add Folder" or
            // "Add Designer Project" is filled in.
            if (isAddingFromDesignerFolder)
            {
                // The chooser is always found by the title "Create Folder", even when the
                // designer-project option is then picked from it.
                EitherOrDialog eitherOrDialog = new EitherOrDialog(homePage, "Create Folder");

                CreateFolderDialog createFolderDialog = eitherOrDialog.Create<CreateFolderDialog>(addEitherOrAction);
                createFolderDialog.Name = folderName;
                createFolderDialog.AddToRoot = isRoot;

                createFolderDialog.ClickOnCreateButton();
            }
            else
            {
                string addTitle = isAddingDesignerFolder ? "Add Designer Project" : "Add Folder";

                PropertyGridDialog addFolderDialog = new PropertyGridDialog(homePage, addTitle);
                addFolderDialog.IsColumnPropertyEditorDialog = true;

                // Both editors are located by their data labels in the grid, so the label text
                // here has to match what the dialog shows.
                StringEditor folderNameEditor = addFolderDialog.PropertyGrid.GetEditorByDataLabel<StringEditor>("Folder Name");
                BoolEditor addAtRootEditior = addFolderDialog.PropertyGrid.GetEditorByDataLabel<BoolEditor>("Add At Root");

                folderNameEditor.Text = folderName;
                addAtRootEditior.Value = isRoot;
                // Before submitting, waits with a timeout argument of 5 for the name editor's
                // validation messages to clear.
                var validationFixed = folderNameEditor.Validation.WaitUntilAllValidationsGone(5);

                addFolderDialog.SubmitValueOnPropertyGrid();
                // If the dialog is still open after submit, the test fails with this message.
                FrameworkUnitTestAssertion.Assert(addFolderDialog.IsDialogClosed(), $"Fail: Dialog is not closing after clicking on submit");
            }

            // Waits again so that callers start from a settled page.
            homePage.WaitUntilSpinnerGone();
        }

        /// <summary>
        /// Update keepContentFolder with folder path of folder where you want to move the contents, only if deleteOption is MoveContentsToFolder, otherwise keep it empty.
        /// </summary> 
        private void HandleDeleteFolderDialog(HomePage homePage, DeleteOptions deleteOption, string keepContentFolder = "")
        {
            homePage.WaitUntilSpinnerGone();

            // The dialog is found by the title "Delete". The assertion below then waits up to 10
            // for the "DELETE FOLDER" button, which confirms that this dialog is the one that
            // opened.
            PropertyGridDialog deleteFolderDialog = new PropertyGridDialog(homePage, "Delete");
            deleteFolderDialog.IsColumnPropertyEditorDialog = true;

            FrameworkUnitTestAssertion.Assert(deleteFolderDialog.HasButtonWithText("DELETE FOLDER", 10), "Fail: On 'Delete' property grid dialog not getting button with text as 'DELETE FOLDER'.");

            ComboEditor deleteOptionsComboEditor = deleteFolderDialog.PropertyGrid.GetEditorByDataLabel<ComboEditor>("Delete Options");
            deleteOptionsComboEditor.ClickOnDropDownButton();

            // Only DeleteOptions.Complete is checked explicitly. Any other value takes the
            // KeepContents route, where keepContentFolder decides where the contents go.
            if (deleteOption == DeleteOptions.Complete)
            {
                deleteOptionsComboEditor.SelectItem("Complete");
            }
            else
            {
                deleteOptionsComboEditor.SelectItem("KeepContents");

                // After KeepContents is selected, this waits for the spinner before looking up the
                // "Keep Options" editor.
                deleteFolderDialog.WaitUntilSpinnerGone();
                ComboEditor keepContentsOptionEditor = deleteFolderDialog.PropertyGrid.GetEditorByDataLabel<ComboEditor>("Keep Options");
                keepContentsOptionEditor.ClickOnDropDownButton();

                // An empty path (the default) selects MoveToParent. A non-empty path such as
                // "Archive" selects MoveToFolder, and that name is then searched for and picked in
                // the entity picker.
                if (keepContentFolder == string.Empty)
                {
                    keepContentsOptionEditor.SelectItem("MoveToParent");
                }
                else
                {
                    keepContentsOptionEditor.SelectItem("MoveToFolder");

                    deleteFolderDialog.WaitUntilSpinnerGone();

                    EntityPickerEditor entityPickerEditor = deleteFolderDialog.PropertyGrid.GetEditorByDataLabel<EntityPickerEditor>("Move Contents To Folder");

                    entityPickerEditor.ClickOnPickButton();

                    PickEntityDialog pickEntityDialog = new PickEntityDialog(homePage, "Select Folder");

                    // The search text and the tree node label are the same string. So the folder
                    // name passed in must be the label shown in the picker's tree.
                    pickEntityDialog.Searchbox.Text = keepContentFolder;

                    pickEntityDialog.Searchbox.Submit();

                    FrameworkUnitTestAssertion.Assert(
                        pickEntityDialog.TreeView.IsNodeVisible(keepContentFolder, timeout: 5),
                        $"Fail: '{keepContentFolder}' is not visible after searching for '{keepContentFolder}' on pick entity dialog. ");

                    // The node must be visible within 5 before this click. After the click it must
                    // also be reported as the selected node before Pick is pressed.
                    pickEntityDialog.TreeView.Click(keepContentFolder);

                    FrameworkUnitTestAssertion.Assert(
                        pickEntityDialog.TreeView.SelectedNode == keepContentFolder,
                        $"Fail: Not getting expected entity as selected on pick entity dialog, after clicking on it, expected '{keepContentFolder}' as selcected but getting '{pickEntityDialog.TreeView.SelectedNode}'.");

                    pickEntityDialog.ClickOnPickButton();
                    // Waits on the home page's spinner before checking that the picker closed.
                    homePage.WaitUntilSpinnerGone();

                    FrameworkUnitTestAssertion.Assert(
                     pickEntityDialog.IsDialogClosed(),
                     "Fail: After clicking on sumbit button PickEntityDialog does not get closed");
                }
            }
            // Submit runs for all three outcomes: complete delete, move to parent, and move to
            // folder.
            deleteFolderDialog.SubmitValueOnPropertyGrid();
            FrameworkUnitTestAssertion.Assert(deleteFolderDialog.IsDialogClosed(), $"Fail: Dialog is not closing after clicking on submit");
        }

        /// <summary>
        /// Handles delete folder action using the action drop down of current artifact
        /// </summary> 
        private void HandleDeleteFolderAction(RemoteWebDriver driver, HomePage homePage)
        {
            // The menu is only found through the driver. Nothing here opens it, so the caller must
            // already have the action menu showing.
            ContextMenu actionMenu = new ContextMenu(driver);
            actionMenu.HoverOnAction("Manage");

            FrameworkUnitTestAssertion.Assert(
                actionMenu.HasSubActionPresent("Delete Folder"),
                "Fail: Sub action 'Delete Folder' is not present under 'Manage' action");

            actionMenu.ClickOnSubAction("Delete Folder");

            // This path always deletes completely and never keeps contents.
            HandleDeleteFolderDialog(homePage, DeleteOptions.Complete);
        }

        /// <summary>
        /// Adds folder from applications folder's action drop down of right panel
        /// </summary> 
        private void HandleAddFolderAction(RemoteWebDriver driver, HomePage homePage, string folderName, bool isAtRoot, bool isAddingFromDesignerFolder)
        {
            // Same precondition as the delete handler: the action menu must already be open.
            ContextMenu addActionMenu = new ContextMenu(driver);

            // The designer-folder path clicks the top-level "Create Folder" action. The other path
            // hovers "Add" and clicks its "Folder" sub-action.
            if (isAddingFromDesignerFolder)
            {
                addActionMenu.ClickOnAction("Create Folder");
            }
            else
            {
                addActionMenu.HoverOnAction("Add");

                FrameworkUnitTestAssertion.Assert(
                    addActionMenu.HasSubActionPresent("Folder"),
                    "Fail: Sub action 'Folder' is not present under 'Add' action");

                addActionMenu.ClickOnSubAction("Folder");
            }
            // Passes false for isAddingDesignerFolder, so this handler always creates plain
            // folders. isAddingFromDesignerFolder picks both the menu route and the dialog
            // flavour.
            FillAndSubmitAddFolderDialog(homePage, folderName, isAtRoot, false, isAddingFromDesignerFolder);
        }

        private void SetFolderOrder(string folderId, int expectedFolderOrder)
        {
            // Reads the folder, changes FolderOrder and stores it back. This sets up ordering
            // directly in storage without using the UI.
            Folder folder = orm.Fetch(folderId, false, false);
            folder.FolderOrder = expectedFolderOrder;
            orm.Store(folder);
        }

        private void CheckFolderThumbnail(HomePage homePage, string folderName, string thumbnailSource, string thumbnailBackgroundColor, bool isRelativeSource)
        {
            // Selects "My Apps" first and then navigates to the App Store. The second assertion
            // checks that the selection survived the navigation.
            homePage.LeftPanel.FolderTree.Click("My Apps");
            homePage.WaitUntilSpinnerGone();

            FrameworkUnitTestAssertion.Assert(
               homePage.LeftPanel.FolderTree.SelectedNode == "My Apps",
               "Fail: Folder with name: My Apps not selected after click on it");

            homePage.TopBar.NavigationBar.ClickOnPage("App Store");

            homePage.WaitUntilSpinnerGone();

            FrameworkUnitTestAssertion.Assert(
               homePage.LeftPanel.FolderTree.SelectedNode == "My Apps",
               $"Fail: 'My Apps' folder is not selected on portal's folder tree when navigating on it. getting selected folder as '{homePage.LeftPanel.FolderTree.SelectedNode}'");

            // The App Store part is looked up by a fixed component id, not by title.
            AppStorePart appStorePage = homePage.GetComponentByID<AppStorePart>("a744b7cb-e040-4b9b-ad1b-226662cc3f0b");

            // Waits up to 10 for the entry to appear. The inline ToLower makes the message read
            // "designer project".
            FrameworkUnitTestAssertion.Assert(
                appStorePage.HasAppOrModule(folderName, 10),
               $"Fail: '{folderName}' {"Designer Project".ToLower()} is not present on my apps app store.");

            // isRelativeSource is passed through to the thumbnail comparison against
            // thumbnailSource.
            FrameworkUnitTestAssertion.Assert(
                appStorePage.HasThumbnail(folderName, thumbnailSource, isRelativeSource),
                "Fail:'Testing Designer Project Look And Feel' designer folder does not displayed with given thumbnail on my apps appstore");
        }

        private static void OpenManageFolderPermissionsDialog(RemoteWebDriver driver, HomePage homePage, out PropertyGridDialog managePermissionsDialog)
        {
            // Right-clicks whichever tree node is currently selected, so the caller must select
            // the target folder before calling.
            homePage.LeftPanel.FolderTree.ContextClickOnSelectedNode();

            ContextMenu actionMenu = new ContextMenu(driver);

            FrameworkUnitTestAssertion.Assert(
                actionMenu.IsVisibleWithWait(5),
                $"Fail: Action menu is not displayed after right clicking on the selected folder.");

            actionMenu.HoverOnAction("Manage");
            actionMenu.ClickOnSubAction("Manage Permissions");

            // The dialog is handed back through the out parameter, built from its title. Whether
            // it is open is left for the caller to assert.
            managePermissionsDialog = new PropertyGridDialog(homePage, "Manage Folder Permissions");
        }

        private static void ChangeFolderViewReportToHidden(ReportViewerPart reportViewer)
        {
            // Opens the report header dialog from the configuration icon and asserts it is
            // displayed before the change-report link is used.
            reportViewer.ReportViewer.ReportHeader.ClickOnConfigurationIcon();

            FrameworkUnitTestAssertion.Assert(
                reportViewer.ReportViewer.ReportHeader.IsReportHeaderDialogDisplayedWithWait(true),
                $"Fail : Report header dialog is not displayed when clicked on the configuration icon of report viewer.");

            reportViewer.ReportViewer.ReportHeader.ClickChangeReportLink();
            // Waits for the report viewer's spinner so the change-report tree is loaded before the
            // nodes are checked.
            reportViewer.ReportViewer.WaitUntilSpinnerGone();

            FrameworkUnitTestAssertion.Assert(
                 reportViewer.ReportViewer.ReportHeader.ChangeReport().IsNodeVisible("Folder Entities", timeout: 5),
                 $"Fail: 'Folder Entities' node  is not displayed on 'Change Report' dialog of unit tests folder.");

            // "Folder Entities" must be expanded before its child report can be found. Each node
            // is checked for visibility within 5 before it is used.
            reportViewer.ReportViewer.ReportHeader.ChangeReport().Expand("Folder Entities");

            FrameworkUnitTestAssertion.Assert(
                reportViewer.ReportViewer.ReportHeader.ChangeReport().IsNodeVisible("All Folder Items (with Hidden)", timeout: 5),
                $"Fail: 'All Folder Items (with Hidden)' report is not displayed on 'Change Report' dialog of unit tests folder.");

            reportViewer.ReportViewer.ReportHeader.ChangeReport().Click("All Folder Items (with Hidden)");
            reportViewer.ReportViewer.ReportHeader.SubmitChangeReportDialog();
            // After the change is submitted, waits for the spinner on the report viewer part so
            // callers read the new report only once it has loaded.
            reportViewer.WaitUntilSpinnerGone();
        }
    }
}
