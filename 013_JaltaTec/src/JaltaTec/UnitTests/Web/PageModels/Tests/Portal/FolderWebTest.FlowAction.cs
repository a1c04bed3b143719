/*
 * An end-to-end browser test that drives the portal through the whole life of a folder user action
 * that runs a flow. It adds the action from the folder's action menu and runs it. It then edits
 * the action's type, display type, flow and name, runs it again, deletes it, and checks the menus
 * after each step. Each UI step builds a fresh page model (context menu, dialog, report part) over
 * the same Selenium driver after the click that opens it, and each result is checked with
 * FrameworkUnitTestAssertion using a failure message. The local actionName carries the action's
 * current name through every stage, and the finally block uses it to delete the stored record
 * through the ORM whatever stage the run reached.
 */
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using System;
using OpenQA.Selenium;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;
using JaltaTec.UnitTests.Web.PageModels.PageControls;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.Report;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.Folder.FolderUserActions;
using TorveNor.Data.ORMapper;
using JaltaTec.UnitTests.Web.PageModels.Common.Action;
using EntityAction = JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors.EntityAction;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Portal
{
    partial class FolderWebTest : BaseUnitTest
    {
        /// <summary>
        /// NUnit entry point; the browser work runs inside WebTestRunner.RunTest, which hands the
        /// lambda the driver that every page model below is built on.
        /// </summary>
        [Test]
        public void AddFlowAsActionTest()
        {
            WebTestRunner.RunTest((driver) =>
            {
                // Starting name of the action. It is reassigned at the rename step, so the cleanup
                // in finally deletes "NewFlowAsAction" if the run stops before the rename and
                // "EditedFlowAsAction" if it stops after it.
                string actionName = "NewFlowAsAction";
                // try/finally so the stored action is removed even when an assertion throws
                // partway through the flow.
                try
                {
                    // Opens the home page on the folder with this identifier in List view, then
                    // waits for the portal spinner before the action bar is read.
                    HomePage home = new HomePage(driver, "43a5b706-3f49-11e4-bee1-902b3460db21", FolderViewName.List);
                    home.WaitForPortalSpinner(TimeSpan.FromSeconds(10));
                    PortalActionsBar actionsBar = new PortalActionsBar(home);

                    // Clicking the secondary "All" category opens the folder action menu. The
                    // context menu model is created only after the click, so it binds to the menu
                    // that has just appeared.
                    actionsBar.ActionBar.ClickOnActionByCategory(ActionCategory.Secondary, FolderActionCategory.All);
                    Action.ContextMenu actionMenu = new Action.ContextMenu(driver);

                    FrameworkUnitTestAssertion.Assert(actionMenu.IsVisibleWithWait(5), $"Fail: Action menu is not displayed after clicking on '{ FolderActionCategory.All}' action of designer project.");
                    FrameworkUnitTestAssertion.Assert(actionMenu.HasActionPresent(CategoryAction.Manage, 5), $"Fail: '{CategoryAction.Manage}' Action is not displayed after clicking on '{ FolderActionCategory.All}' action of designer project.");
                    // Add Flow As Action is nested two levels deep. Hovering Manage reveals
                    // Page/Dashboard, and hovering that reveals the subcategory. Each hover must
                    // come before the next presence check, because the nested entries are only
                    // shown on hover.
                    actionMenu.HoverOnAction(CategoryAction.Manage);
                    FrameworkUnitTestAssertion.Assert(actionMenu.HasSubActionPresent("Page/Dashboard"), $"Fail: 'Page/Dashboard' sub action is not displayed after hover on '{CategoryAction.Manage}' action of designer project.");
                    actionMenu.HoverOnSubAction("Page/Dashboard");
                    FrameworkUnitTestAssertion.Assert(actionMenu.HasSubCategoryActionPresent(CategoryAction.AddFlowAsAction), $"Fail: '{CategoryAction.AddFlowAsAction}' sub category action is not displayed after hover on '{CategoryAction.Manage}' action of designer project.");

                    actionMenu.ClickOnSubCategoryAction(CategoryAction.AddFlowAsAction);

                    // Model of the dialog opened by the subcategory click; the column-editor flag
                    // is set before any editor is looked up in its property grid.
                    PropertyGridDialog addNewUserActionDialog = new PropertyGridDialog(home,"Add New User Action",true,true);
                    addNewUserActionDialog.IsColumnPropertyEditorDialog = true;

                    ComboEditor actionTypeComboEditor = addNewUserActionDialog.PropertyGrid.GetEditorByDataLabel<ComboEditor>(ActionDefinitionLabel.ActionType);
                    // Opening the dialog through Add Flow As Action is expected to preselect Run
                    // Flow as the action type, so the test asserts the default instead of choosing
                    // it.
                    FrameworkUnitTestAssertion.Assert(actionTypeComboEditor.GetCurrentValue() == ActionDefinitionLabel.RunFlow, $"Fail: '{ActionDefinitionLabel.RunFlow}' is not selected by default on '{DialogWindowTitles.AddNewUserAction}' dialog opened after clicking on '{CategoryAction.AddFlowAsAction}' folder action, getting selected value as '{actionTypeComboEditor.GetCurrentValue()}'.");

                    StringEditor actionNameStringEditor = addNewUserActionDialog.PropertyGrid.GetEditorByDataLabel<StringEditor>(FolderUserActionLabel.ActionName);
                    actionNameStringEditor.Text = actionName;

                    // Picks the existing flow "TexboxFlow" through the element picker. The spinner
                    // wait lets the selection finish loading before the grid is submitted.
                    SelectElementRegistrationEditor selectRegistrationEditor = addNewUserActionDialog.PropertyGrid.GetEditorByDataLabel<SelectElementRegistrationEditor>(ActionDefinitionLabel.Flow);
                    selectRegistrationEditor.CreatePickOrEditEntity(EntityAction.Pick, ElementType.Flow, "TexboxFlow");
                    addNewUserActionDialog.WaitUntilSpinnerGone();
                    addNewUserActionDialog.SubmitValueOnPropertyGrid();
                    // The property grid closing after submit is what the test takes as the action
                    // being saved.
                    FrameworkUnitTestAssertion.Assert(addNewUserActionDialog.PropertyGrid.IsPropertyGridClosed(), $"Fail: '{DialogWindowTitles.AddNewUserAction}' property grid dialog does not get closed after clicking on '{CategoryAction.OK}' button");

                    // The arrow on the selected tree node opens the same folder menu by another
                    // route. The new action must appear there as primary, since its display type
                    // was left unchanged when it was added.
                    home.LeftPanel.FolderTree.ClickOnSelectedNodeArrow();
                    actionMenu = new Action.ContextMenu(driver);
                    FrameworkUnitTestAssertion.Assert(actionMenu.IsVisibleWithWait(5), $"Fail: Action menu is not displayed after clicking on arrow icon of selected designer project.");
                    FrameworkUnitTestAssertion.Assert(actionMenu.HasActionPresent(actionName, 5), $"Fail: '{actionName}' folder user action is not displayed on action menu after adding flow as action.");
                    FrameworkUnitTestAssertion.Assert(actionMenu.IsPrimaryAction(actionName), $"Fail: '{actionName}' folder user action is not displayed as primary on action menu after adding it as a primary action.");
                    
                    //run the newly created action 
                    actionMenu.ClickOnAction(actionName);
                    // Running the action opens the chosen flow's form in a dialog. Its text box
                    // and execute button are found by fixed component identifiers from that form.
                    home.WaitForPortalSpinner(TimeSpan.FromSeconds(10));
                    FormDialog formDialog = new FormDialog(home);
                    SilverTextBox textbox = formDialog.GetComponentByID<SilverTextBox>("dfb08354-96ac-41e9-bc5f-c49175c7bd66");
                    SilverButton executeButton = formDialog.GetComponentByID<SilverButton>("bf0925a2-0319-4029-bc84-62ea67b60316");
                    FrameworkUnitTestAssertion.Assert(textbox.IsLoaded, $"Fail: Textbox control is not loaded on the flow opened by clicking on action created by 'Flow As Action'.");
                    // Executing the flow is followed by a spinner wait, so the home page model
                    // rebuilt below reads the page after the run.
                    executeButton.Click();
                    home.WaitForPortalSpinner(TimeSpan.FromSeconds(5));

                    //Validate the Unit tests folder actions
                    home = new HomePage(driver);
                    // The report part is found by identifier and switched to Grid so rows can be
                    // looked up by entity name. IsRowPresent is given a wait of 10 because the
                    // list may still be loading.
                    ReportViewerPart reportViewerPart = home.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
                    reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsRowPresent(actionName, 10), $"Fail:'{actionName}' folder user action is not displayed on list page of 'Unit Tests' folder.");
                    // Right-clicking the action's row opens its entity context menu, which holds
                    // the Edit entry.
                    reportViewerPart.ReportViewer.GridView.ContextClickOnEntity(actionName);
                    actionMenu = new Action.ContextMenu(driver);
                    FrameworkUnitTestAssertion.Assert(actionMenu.IsVisibleWithWait(5), $"Fail: Action menu is not displayed after right clicking on  folder user action");
                    FrameworkUnitTestAssertion.Assert(actionMenu.HasActionPresent(DataActionLabel.EditAction, 5), $"Fail: '{DataActionLabel.EditAction}' Action is not displayed after right clicking on folder user action");
                    actionMenu.ClickOnAction(DataActionLabel.EditAction);

                    home.WaitForPortalSpinner(TimeSpan.FromSeconds(10));
                    // The Edit dialog is built only after the spinner clears and is flagged as a
                    // column editor dialog, the same as the add dialog.
                    PropertyGridDialog editFolderUserActionDialog = new PropertyGridDialog(home,DialogWindowTitles.EditFolderUserAction,true,true);
                    editFolderUserActionDialog.IsColumnPropertyEditorDialog = true;

                    // Switching the type to Open Folder should rebuild the grid with the FolderId
                    // and PageName editors. These are located by path with a wait because they
                    // appear only after the change.
                    actionTypeComboEditor = editFolderUserActionDialog.PropertyGrid.GetEditorByDataLabel<ComboEditor>(ActionDefinitionLabel.ActionType);
                    actionTypeComboEditor.ClickOnDropDownButton();
                    actionTypeComboEditor.SelectItem(ActionDefinitionLabel.OpenFolder);
                    string selectedValue = actionTypeComboEditor.Text;
                    FrameworkUnitTestAssertion.Assert(selectedValue == ActionDefinitionLabel.OpenFolder, $"Fail: '{ActionDefinitionLabel.OpenFolder}' is not selected as action type after selecting it from list, getting selected item as '{selectedValue}'");

                    FrameworkUnitTestAssertion.Assert(editFolderUserActionDialog.PropertyGrid.HasEditorByPathWithWait("[Action Definition,FolderId]"), $"Fail: '{ActionDefinitionLabel.Folder}' FolderPickerEditor is not displayed on '{DialogWindowTitles.EditFolderUserAction}' property grid dialog after selecting '{ActionDefinitionLabel.OpenFolder}' as action type.");
                    FrameworkUnitTestAssertion.Assert(editFolderUserActionDialog.PropertyGrid.HasEditorByPathWithWait("[Action Definition,PageName]"), $"Fail: 'Page' StringEditor is not displayed on '{DialogWindowTitles.EditFolderUserAction}' property grid dialog after selecting '{ActionDefinitionLabel.OpenFolder}' as action type.");
                    
                    // Switching back to Run Flow, with a spinner wait before Text is read, checks
                    // that the grid reacts in both directions: the Folder editor must then be
                    // gone.
                    actionTypeComboEditor.ClickOnDropDownButton();
                    actionTypeComboEditor.SelectItem(ActionDefinitionLabel.RunFlow);
                    editFolderUserActionDialog.WaitUntilSpinnerGone();

                    selectedValue = actionTypeComboEditor.Text;
                    FrameworkUnitTestAssertion.Assert(selectedValue == ActionDefinitionLabel.RunFlow, $"Fail: '{ActionDefinitionLabel.RunFlow}' is not selected as action type after selecting it from list, getting selected item as '{selectedValue}'");
                    FrameworkUnitTestAssertion.Assert(!editFolderUserActionDialog.PropertyGrid.HasEditorByDataLabel(ActionDefinitionLabel.Folder), $"Fail: '{ActionDefinitionLabel.Folder}' FolderPickerEditor is still displayed on '{DialogWindowTitles.EditFolderUserAction}' property grid dialog after selecting '{ActionDefinitionLabel.RunFlow}' as action type.");

                    // Display type is set to Secondary here; the menu check after saving expects
                    // IsPrimaryAction to be false as a result.
                    ComboEditor diplayTypeEditor = editFolderUserActionDialog.PropertyGrid.GetEditorByDataLabel<ComboEditor>(ActionDefinitionLabel.DisplayType);
                    diplayTypeEditor.ClickOnDropDownButton();
                    diplayTypeEditor.SelectItem("Secondary");
                    selectedValue = diplayTypeEditor.Text;
                    FrameworkUnitTestAssertion.Assert(selectedValue == "Secondary", $"Fail: 'Secondary' is not selected as display type after selecting it from list, getting selected item as '{selectedValue}'");

                    selectRegistrationEditor = editFolderUserActionDialog.PropertyGrid.GetEditorByDataLabel<SelectElementRegistrationEditor>(ActionDefinitionLabel.Flow);
                    // Picks a different flow, "Textbox Control Flow". The second run then checks
                    // for a date-time picker on the form, not the text box of the first flow.
                    selectRegistrationEditor.CreatePickOrEditEntity(EntityAction.Pick, ElementType.Flow, "Textbox Control Flow");
                    editFolderUserActionDialog.WaitUntilSpinnerGone();
                    // The name editor is cleared first so the new text replaces the old rather
                    // than appending to it. actionName is updated alongside, so the later checks
                    // and the cleanup use the new name.
                    actionNameStringEditor = editFolderUserActionDialog.PropertyGrid.GetEditorByDataLabel<StringEditor>(FolderUserActionLabel.ActionName);
                    actionNameStringEditor.Clear();
                    actionName = "EditedFlowAsAction";
                    actionNameStringEditor.Text = actionName;
                    editFolderUserActionDialog.SubmitValueOnPropertyGrid();
                    FrameworkUnitTestAssertion.Assert(editFolderUserActionDialog.PropertyGrid.IsPropertyGridClosed(), $"Fail: '{DialogWindowTitles.EditFolderUserAction}' property grid dialog does not get closed after clicking on '{CategoryAction.OK}' button");

                    // Reuses the action bar model from the start. The old name must be gone, the
                    // new one present, and the action no longer primary.
                    actionsBar.ActionBar.ClickOnActionByCategory(ActionCategory.Secondary, FolderActionCategory.All);
                    actionMenu = new Action.ContextMenu(driver);
                    FrameworkUnitTestAssertion.Assert(actionMenu.IsVisibleWithWait(5), $"Fail: Action menu is not displayed after clicking on all action of designer project.");
                    FrameworkUnitTestAssertion.Assert(!actionMenu.HasActionPresent("NewFlowAsAction", 5), $"Fail: 'NewFlowAsAction' folder user action still displayed on action menu after updating its name.");
                    FrameworkUnitTestAssertion.Assert(actionMenu.HasActionPresent(actionName, 5), $"Fail: '{actionName}' folder user action is not displayed on action menu after updating its name.");
                    FrameworkUnitTestAssertion.Assert(!actionMenu.IsPrimaryAction(actionName), $"Fail: '{actionName}' folder user action is not displayed as secondary on action menu after updating it as a secondary action.");

                    //run the newly created action
                    actionMenu.ClickOnAction(actionName);
                    home.WaitForPortalSpinner(TimeSpan.FromSeconds(10));
                    formDialog = new FormDialog(home);
                    // Date-time picker component identifier on the edited flow's form; the form is
                    // closed and the spinner awaited before the list is read again.
                    SilverDateTimePicker dateTimePicker = formDialog.GetComponentByID<SilverDateTimePicker>("88faa76c-8d13-47b6-b30e-323f3c6a34c4");
                    FrameworkUnitTestAssertion.Assert(dateTimePicker.IsLoaded, $"Fail: DateTimePicker is not loaded on the form when running it via flow page data.");
                    formDialog.Close();
                    home.WaitForPortalSpinner(TimeSpan.FromSeconds(10));

                    //delete the folder user action created
                    home = new HomePage(driver);
                    // Same report part identifier as before, looked up on a freshly built HomePage
                    // because the earlier model predates the dialogs.
                    reportViewerPart = home.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
                    reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsRowPresent(actionName, 10), $"Fail:'{actionName}' folder user action is not displayed on list page of 'Unit Tests' folder.");
                    reportViewerPart.ReportViewer.GridView.ContextClickOnEntity(actionName);
                    actionMenu = new Action.ContextMenu(driver);
                    FrameworkUnitTestAssertion.Assert(actionMenu.IsVisibleWithWait(5), $"Fail: Action menu is not displayed after right clicking on folder user action");
                    // The delete label is taken from the Report namespace's ActionLabel, written
                    // in full at each use.
                    FrameworkUnitTestAssertion.Assert(actionMenu.HasActionPresent(JaltaTec.UnitTests.Web.PageModels.Report.ActionLabel.DeleteFolderUserAction, 5), $"Fail: '{JaltaTec.UnitTests.Web.PageModels.Report.ActionLabel.DeleteFolderUserAction}' Action is not displayed after right clicking on folder user action");
                    actionMenu.ClickOnAction(JaltaTec.UnitTests.Web.PageModels.Report.ActionLabel.DeleteFolderUserAction);
                    
                    home.WaitForPortalSpinner(TimeSpan.FromSeconds(10));
                    // Deletion asks for confirmation. After Yes, the report part's spinner must
                    // clear before the row is checked as gone from the grid.
                    ConfirmBoxDialog confirmBoxDialog = new ConfirmBoxDialog(home, DialogWindowTitles.ConfirmDelete);
                    confirmBoxDialog.ClickYes();
                    reportViewerPart.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(!reportViewerPart.ReportViewer.GridView.IsRowPresent(actionName, 10), $"Fail:'{actionName}' folder user action is not deleted from list page of 'Unit Tests' folder.");

                    //Verify flow user action is deleted
                    actionsBar.ActionBar.ClickOnActionByCategory(ActionCategory.Secondary, FolderActionCategory.All);
                    // Final check from the folder menu side: the deleted action must no longer be
                    // listed there.
                    actionMenu = new Action.ContextMenu(driver);
                    FrameworkUnitTestAssertion.Assert(actionMenu.IsVisibleWithWait(5), $"Fail: Action menu is not displayed after clicking on all action of designer project.");
                    FrameworkUnitTestAssertion.Assert(!actionMenu.HasActionPresent(actionName, 5), $"Fail: '{actionName}' folder user action is displayed on action menu after deleting it.");
                }
                finally
                {
                    // Runs on every exit from the try. It deletes FolderUserAction records whose
                    // entity_name equals actionName directly through the ORM, so a run that fails
                    // after adding the action does not leave it behind for the next run. After a
                    // full run, the record has already been deleted through the UI.
                    ORM<FolderUserAction> ORM = new ORM<FolderUserAction>();
                    ORM.Delete(new FieldWhereCondition("entity_name", QueryMatchType.Equals, actionName));
                }
            });
        }
    }
}
