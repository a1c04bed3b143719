/*
 * Runs browser tests that save a configured form control as a reusable template in the form
 * designer, then drop that template onto the same form, check that it carries the saved settings,
 * save the form and open it at runtime. Each test runs inside WebTestRunner.RunTest and drives
 * page-model objects (designer, side bars, property editors, dialogs, report viewer grid) in a
 * fixed order. Between UI steps it reads stored configuration through services to get the
 * template's id and the saved form surface. templateId and surface are declared before the try
 * block so that the finally block can delete the template registration and clear the form surface
 * when a step throws. Both tests use the same form id, root container id and report viewer part
 * id, so they act on one shared form.
 */
using System;
using System.Drawing;
using System.Linq;
using JaltaTec.UnitTests.Web.PageModels.Action;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests.Web.PageModels.Controls.Layouts;
using JaltaTec.UnitTests.Web.PageModels.Controls.UserControls;
using JaltaTec.UnitTests.Web.PageModels.Designer;
using JaltaTec.UnitTests.Web.PageModels.Designer.Helper;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;
using JaltaTec.UnitTests.Web.PageModels.Report;
using TorveNor.ComponentData;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using EntityAction = JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors.EntityAction;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Designer
{
    [TestFixture]
    public partial class FormDesignerWebTest: BaseUnitTest
    {

        /// <summary>
        /// Beyond the steps listed below, this test also shows that an unsaved edit made after the
        /// form was saved does not change what the form shows when it runs.
        /// </summary>
        [Test]
        public void RadioButtonControlAsTemplate()
        {
            WebTestRunner.RunTest((driver) =>
            {
                // Stays null until the saved form has been read back from storage, and the finally
                // block hands whatever value it holds to ClearFormSurface.
                FormSurface surface = null;
                AbstractUserContext userContext = UserContextHolder.GetCurrent();
                // Assigned only after the template registration has been looked up, so a failure
                // before that point reaches the finally block with null.
                string templateId = null;

                /* Open the Project in Designer Mode
                 * Drag And Drop Radio Button List Control in Designer
                 * Change Its Items
                 * Change Name
                 * Change Its Default Value 
                 * Save As Template
                 * Go To Tool Box
                 * Close Form Without Saving
                 * Go To Report
                 * Edit Form
                 * Drag And Drop Template Control
                 * Verify Its Name, Items And Default Value
                 * Save Form
                 * Edit Form
                 * Change Template Control's Items
                 * Close Form Without Saving
                 * Run Form And Verify Template Control
                 */

                FormDesigner designer = new FormDesigner(driver, FORM_DESIGNER_FOLDER_ID, "ab263526-1c04-11ea-97e3-902b34399dbf", "formId", "admin@testsite.example", "ADMIN_PASSWORD");

                // Waits up to ten seconds for the portal spinner before the designer is touched,
                // so the first lookup does not race the page load.
                designer.WaitForPortalSpinner(TimeSpan.FromSeconds(10));

                try
                {
                    // The root container is found by its fixed component id, and this same object
                    // is used again after the designer is reopened to compute the drop point.
                    SilverGrid rootContainer = designer.GetComponentByID<SilverGrid>("1539d085-9b9e-4805-b2ad-c02dd6d87290");

                    // Cell (3, 1) is the drop target; the same cell is used when the template is
                    // dropped later, so both controls land in the same place.
                    Point destination = rootContainer.GetCellCoordinates(3, 1);
                    // The property reads that follow assume the dropped control is the one
                    // selected, which the explorer check below confirms by its node text.
                    designer.LeftSideBar.ToolBox.DragAndDrop("Radio Button List", rootContainer, destination, true);

                    // Static list items are switched on before List Items is set, so the entered
                    // strings become the control's fixed item list.
                    BoolEditor staticListItem = designer.RightSideBar.Properties.GetEditorByDataLabel<BoolEditor>("Static List Items");
                    staticListItem.Value = true;

                    StringArrayEditor listItems = designer.RightSideBar.Properties.GetEditorByDataLabel<StringArrayEditor>("List Items");
                    // These items are also the expected value, both when the template is dropped
                    // back onto the form and at runtime.
                    string[] expItems = new[]
                    {
                        "Wave",
                        "Info",
                        "Tech"
                    };
                    listItems.Text = expItems;

                    StringEditor nameEditor = designer.RightSideBar.Properties.GetEditorByDataLabel<StringEditor>("Name");
                    string controlTemplateName = "Radio Button List Template";
                    // Clearing first makes the typed name replace the control's default name
                    // instead of being appended to it.
                    nameEditor.Clear();
                    nameEditor.Text = controlTemplateName;

                    // Static default item(s) is switched on so that Default Item picks from the
                    // static list; "Info" must be one of expItems for the selection to exist.
                    BoolEditor staticDefaultValue = designer.RightSideBar.Properties.GetEditorByDataLabel<BoolEditor>("Static Default Item(s)");
                    staticDefaultValue.Value = true;

                    ComboEditor defaultItemEditor = designer.RightSideBar.Properties.GetEditorByDataLabel<ComboEditor>("Default Item");
                    defaultItemEditor.ClickOnDropDownButton().SelectItem("Info");

                    // Explorer nodes read "<name> [<type>]", so this check shows both that the
                    // rename took effect and that the new control is selected.
                    designer.LeftSideBar.Toggle(LeftSideToggler.Explorer);
                    string selectedNode = designer.LeftSideBar.Explorer.NodeTree.SelectedNode;
                    FrameworkUnitTestAssertion.Assert(selectedNode == controlTemplateName + " [SilverRadioButtonList]",
                        "Fail: Expected control is not selected on explorer tab, expect selected control as '" + controlTemplateName + " [SilverRadioButtonList]' but getting '" + selectedNode + "'");

                    // Selecting the root container and then the control again gives the control a
                    // fresh selection, after which its action menu is expected to appear.
                    designer.LeftSideBar.Explorer.NodeTree.Click("Root Container [SilverGrid]");
                    designer.LeftSideBar.Explorer.NodeTree.WaitForTreeLoading();
                    selectedNode = designer.LeftSideBar.Explorer.NodeTree.SelectedNode;
                    designer.LeftSideBar.Explorer.NodeTree.AssertSelectedNode("Root Container [SilverGrid]", "Fail: Expected control is not selected on explorer tab after clicking on it.", 10);


                    designer.LeftSideBar.Explorer.NodeTree.Click(controlTemplateName + " [SilverRadioButtonList]");
                    designer.LeftSideBar.Explorer.NodeTree.AssertSelectedNode(controlTemplateName + " [SilverRadioButtonList]", "Fail: Expected control is not selected on explorer tab after clicking on it.", 10);

                    // The context menu is built only after the control is reselected; the checks
                    // below allow up to five seconds for the menu and its Save as Template action
                    // to show.
                    ContextMenu actionMenu = new ContextMenu(driver);

                    FrameworkUnitTestAssertion.Assert(actionMenu.IsVisibleWithWait(5), "Fail: Action menu is not displayed for radio button list control after selecting it on explorer tab.");
                    FrameworkUnitTestAssertion.Assert(actionMenu.HasActionPresent("Save as Template", 5), "Fail: 'Save as Template' action is not present on action menu of radio button list control.");

                    actionMenu.ClickOnAction("Save as Template");
                    // The spinner wait comes before the save dialog is looked up by its title.
                    designer.WaitForPortalSpinner();

                    PropertyGridDialog dialog = new PropertyGridDialog(designer, "Save Component as Template", true, true);
                    dialog.IsColumnPropertyEditorDialog = true;
                    StringEditor templateNameEditor = dialog.PropertyGrid.GetEditorByDataLabel<StringEditor>("Template Name");
                    // The template name differs from the control name; the toolbox entry and
                    // stored registration use this name, while a control dropped from the template
                    // should keep controlTemplateName.
                    templateNameEditor.Text = "Radio Button List As Template";
                    dialog.SubmitValueOnPropertyGrid();

                    FrameworkUnitTestAssertion.Assert(dialog.PropertyGrid.IsPropertyGridClosed(), "Fail: After clicking on 'Save Template' button 'Save Component as Template' dialog doesn't get closed.");

                    // The stored template is found by name in the Templates folder under the
                    // components folder, and its entity id is kept so the finally block can delete
                    // it.
                    string templateFolderId = FolderService.Instance.GetFolderByParentIDAndName(userContext, "COMPONENTS FOLDER", "Templates").FolderID;
                    ElementRegistration[] templates = ConfigurationStorageService.Instance.FindConfigurationsInFolderByName(userContext, templateFolderId, "Radio Button List As Template");
                    templateId = templates.FirstOrDefault().GetEntityId();

                    designer.LeftSideBar.Toggle(LeftSideToggler.Toolbox);
                    ToolBox toolbox = designer.LeftSideBar.ToolBox;
                    // Clearing the toolbox search box lets the Templates category show in the tree
                    // before it is checked.
                    designer.LeftSideBar.ToolBox.SearchBox.Remove();

                    FrameworkUnitTestAssertion.Assert(designer.LeftSideBar.ToolBox.NodeTree.IsNodeVisible("Templates", true, 5), "Fail: 'Templates' category is not displayed under toolbox, after creating a control as template.");
                    designer.LeftSideBar.ToolBox.NodeTree.Click("Templates");
                    FrameworkUnitTestAssertion.Assert(designer.LeftSideBar.ToolBox.NodeTree.IsNodeVisible("Radio Button List As Template", true, 5), "Fail: '" + "Radio Button List As Template" + "' control is not present under 'Template' category on tool box.");


                    // Closing without saving drops the original control, so the form returns to
                    // its stored state and only the template-based control added later is saved.
                    designer.Header.ClickOnCloseIcon();
                    ElementRegistrationDialog elementRegistrationDialog = new ElementRegistrationDialog(designer, "Save Form");
                    elementRegistrationDialog.DontSave();
                    designer.WaitUntilSpinnerGone();


                    HomePage homePage = new HomePage(driver);
                    // The report viewer part is found by id and switched to grid mode so that row
                    // actions can be run by the form's row name.
                    ReportViewerPart reportViewerPart = homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
                    reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;

                    reportViewerPart.ReportViewer.GridView.ExecuteActionForRow("FormForControlTemplateTesting", "Edit Form");
                    designer.WaitUntilSpinnerGone();

                    // A new FormDesigner page object wraps the designer opened by Edit Form; the
                    // earlier object belongs to the closed session.
                    designer = new FormDesigner(driver, 0);

                    // Same cell as the first drop, now filled from the template entry in the
                    // toolbox.
                    destination = rootContainer.GetCellCoordinates(3, 1);
                    designer.LeftSideBar.ToolBox.DragAndDrop("Radio Button List As Template", rootContainer, destination, true);

                    // Editors are fetched again from the new designer's property panel and
                    // compared against the name, items and default item set before saving the
                    // template.
                    nameEditor = designer.RightSideBar.Properties.GetEditorByDataLabel<StringEditor>("Name");
                    FrameworkUnitTestAssertion.Assert(nameEditor.Text == controlTemplateName,
                        "Fail: Radio Button List Template doesn't has given name when picked it on the form, expected '" + controlTemplateName + "' but getting '" + nameEditor.Text + "'");

                    listItems = designer.RightSideBar.Properties.GetEditorByDataLabel<StringArrayEditor>("List Items");
                    FrameworkUnitTestAssertion.Assert(listItems.Text.SequenceEqual(expItems),
                        "Fail: Radio Button List Template doesn't has given static list items when picked it on the form, Expected static items are '" + String.Join(", ", expItems) + "' but getting '" + String.Join(", ", listItems.Text) + "'.");
                    defaultItemEditor = designer.RightSideBar.Properties.GetEditorByDataLabel<ComboEditor>("Default Item");
                    FrameworkUnitTestAssertion.Assert(defaultItemEditor.GetCurrentValue() == "Info",
                        "Fail: Radio Button List Template doesn't has given static default item when picked it on the form, Expected default item as '" + "Info" + "' but getting '" + defaultItemEditor.GetCurrentValue() + "'.");

                    // This time the form is saved, so it stores the control created from the
                    // template; WaitForSaving comes before storage is read.
                    designer.Header.ClickOnCloseIcon();
                    elementRegistrationDialog = new ElementRegistrationDialog(designer, "Save Form");
                    elementRegistrationDialog.Save();
                    designer.Header.WaitForSaving();


                    // The saved form's bytes are read from configuration storage and parsed into a
                    // surface, which is used to find the control's id and for cleanup.
                    byte[] formBytes = ConfigurationStorageService.Instance.GetConfigurationData(userContext, "ab263526-1c04-11ea-97e3-902b34399dbf");
                    surface = FormSurfaceHelpers.ReadSurface(formBytes, "ab263526-1c04-11ea-97e3-902b34399dbf", false, false);

                    // The report part is fetched again and put back into grid mode before Edit
                    // Form is run a second time.
                    reportViewerPart.WaitUntilSpinnerGone();
                    reportViewerPart = homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
                    reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;

                    reportViewerPart.ReportViewer.GridView.ExecuteActionForRow("FormForControlTemplateTesting", "Edit Form");
                    designer.WaitUntilSpinnerGone();

                    designer = new FormDesigner(driver, 0);
                    designer.LeftSideBar.Toggle(LeftSideToggler.Explorer);
                    FrameworkUnitTestAssertion.Assert(designer.LeftSideBar.Explorer.NodeTree.IsNodeVisible(controlTemplateName + " [SilverRadioButtonList]", true, 5), "Fail: '" + controlTemplateName + "' node is not present under 'Explorer' tab.");
                    designer.LeftSideBar.Explorer.NodeTree.Click(controlTemplateName + " [SilverRadioButtonList]");
                    designer.RightSideBar.WaitForLoading();

                    listItems = designer.RightSideBar.Properties.GetEditorByDataLabel<StringArrayEditor>("List Items");
                    // Differs from expItems only in its first entry, so a runtime list that
                    // matches expItems shows this discarded edit was not applied.
                    string[] changedItems = new[]
                    {
                        "Wave1",
                        "Info",
                        "Tech",
                    };
                    // Clearing first makes the new strings replace the existing list instead of
                    // adding to it.
                    listItems.Clear();
                    listItems.Text = changedItems;

                    designer.Header.ClickOnCloseIcon();
                    elementRegistrationDialog = new ElementRegistrationDialog(designer, "Save Form");
                    // Closing without saving discards the changed items, leaving the saved form as
                    // it was read into surface.
                    elementRegistrationDialog.DontSave();

                    reportViewerPart.WaitUntilSpinnerGone();

                    string[] allControlIds = FormSurfaceHelpers.GetAllControls(surface, false, true);
                    // The control is searched for only among the root container's direct children,
                    // by name; if none matches, the null-conditional gives a null id.
                    string controlTemplateId = surface.RootContainer.Children.FirstOrDefault(s => s.ComponentName == controlTemplateName)?.ComponentId;

                    // Run Form opens the form in a dialog, where the control is found by the
                    // component id taken from the saved surface.
                    reportViewerPart.ReportViewer.GridView.ExecuteActionForRow("FormForControlTemplateTesting", "Run Form");
                    FormDialog formDialog = new FormDialog(homePage);

                    SilverRadioButtonList radioControl = formDialog.GetComponentByID<SilverRadioButtonList>(controlTemplateId);

                    FrameworkUnitTestAssertion.Assert(radioControl.IsLoaded, "Fail: Radio button list control as template is not loaded on the form.");
                    // Checks the runtime items against expItems, not changedItems, because the
                    // later edit was never saved.
                    FrameworkUnitTestAssertion.Assert(radioControl.HasItems(expItems), "Fail: Radio Button List Template control doesn't has given static list items, Expected static items are '" + String.Join(", ", expItems) + "' but getting '" + String.Join(", ", radioControl.Items) + "'.");
                    FrameworkUnitTestAssertion.Assert(radioControl.SelectedItem == "Info",
                        "Fail: Given default selected item is selected on radio button list template control, Expected selected item as '" + "Info" + "' but getting '" + radioControl.SelectedItem + "'.");

                }
                finally
                {
                    // Runs after both success and failure: deletes the stored template
                    // registration by id and clears the form surface so later tests start from the
                    // same form.
                    new ORM<ElementRegistration>().Delete(templateId);
                    designer.ClearFormSurface(surface);
                }

            });
        }

        /// <summary>
        /// Repeats the template round trip for a mixed type repeater. Here the saved setting is a
        /// picked user-control source, and the final check uses Preview Runtime Form.
        /// </summary>
        [Test]
        public void MixedTypeRepeaterControlAsTemplate()
        {
            WebTestRunner.RunTest((driver) =>
            {
                FormSurface surface = null;
                AbstractUserContext userContext = UserContextHolder.GetCurrent();
                string templateId = null;

                /* Open the Project in Designer Mode
                 * Drag And Drop Mixed Type Repeater Control in Designer
                 * Change Name
                 * Add Source
                 * Save As Template
                 * Go To Tool Box
                 * Close Form Without Saving
                 * Go To Report
                 * Edit Form
                 * Drag And Drop Template Control
                 * Verify Its Name And Source
                 * Save Form
                 * Preview Form And Verify Template Control
                 */

                FormDesigner designer = new FormDesigner(driver, FORM_DESIGNER_FOLDER_ID, "ab263526-1c04-11ea-97e3-902b34399dbf", "formId", "admin@testsite.example", "ADMIN_PASSWORD");

                // Uses the designer's default spinner wait, unlike the explicit ten-second wait in
                // the radio button test.
                designer.WaitForPortalSpinner();

                try
                {
                    // Same fixed root container id as the other test, because both act on the same
                    // form.
                    SilverGrid rootContainer = designer.GetComponentByID<SilverGrid>("1539d085-9b9e-4805-b2ad-c02dd6d87290");

                    Point destination = rootContainer.GetCellCoordinates(3, 1);
                    designer.LeftSideBar.ToolBox.DragAndDrop("Mixed Type Repeater Control", rootContainer, destination, true);

                    StringEditor nameEditor = designer.RightSideBar.Properties.GetEditorByDataLabel<StringEditor>("Name");
                    string controlTemplateName = "Mixed Type Repeater Control Template";
                    nameEditor.Clear();
                    nameEditor.Text = controlTemplateName;

                    // Add on the Sources editor opens the "Add Sources" dialog, which the next
                    // step looks up by title.
                    LinkArrayEditor sources = designer.RightSideBar.Properties.GetEditorByDataLabel<LinkArrayEditor>("Sources");
                    sources.Add();

                    PropertyGridDialog dialog = new PropertyGridDialog(designer, "Add Sources", true, true);
                    dialog.IsColumnPropertyEditorDialog = true;
                    SelectElementRegistrationEditor selectElementEditor = dialog.PropertyGrid.GetEditorByDataLabel<SelectElementRegistrationEditor>("Source");
                    // Picks an existing user control by name as the repeater's source, rather than
                    // creating or editing one.
                    selectElementEditor.CreatePickOrEditEntity(EntityAction.Pick, ElementType.UserControl, "User Control With Simple Types");
                    // Allows up to five seconds for the pick to show as the selected entity before
                    // the dialog is submitted.
                    FrameworkUnitTestAssertion.Assert(selectElementEditor.MatchSelectedEntityWithWait("User Control With Simple Types", 5), "Fail: Not getting expected entity as selected on selectElementRegistration editor, expected '" + "User Control With Simple Types" + "' as selected but getting '" + selectElementEditor.SelectedEntity + "'.");

                    dialog.SubmitValueOnPropertyGrid();
                    FrameworkUnitTestAssertion.Assert(dialog.PropertyGrid.IsPropertyGridClosed(), "Fail: After clicking on 'OK' button 'Add Sources' dialog doesn't get closed.");
                    // The Sources editor is fetched again after the dialog closes, so the check
                    // reads the updated panel and not a reference taken before the pick.
                    sources = designer.RightSideBar.Properties.GetEditorByDataLabel<LinkArrayEditor>("Sources");
                    sources.AssertItems(new string[] { "User Control With Simple Types" }, "Fail: Picked source is not displayed under 'Sources' editor");

                    designer.LeftSideBar.Toggle(LeftSideToggler.Explorer);
                    string selectedNode = designer.LeftSideBar.Explorer.NodeTree.SelectedNode;
                    // A repeater shows in the explorer with the type tag UserControlListContainer,
                    // which is also the page-object type used at runtime.
                    FrameworkUnitTestAssertion.Assert(selectedNode == controlTemplateName + " [UserControlListContainer]",
                        "Fail: Expected control is not selected on explorer tab, expect selected control as '" + controlTemplateName + " [UserControlListContainer]' but getting '" + selectedNode + "'");

                    // Reselecting through the root container brings up the repeater's action menu;
                    // unlike the radio test, selection is read straight from SelectedNode without
                    // a timed wait.
                    designer.LeftSideBar.Explorer.NodeTree.Click("Root Container [SilverGrid]");
                    selectedNode = designer.LeftSideBar.Explorer.NodeTree.SelectedNode;
                    FrameworkUnitTestAssertion.Assert(selectedNode == "Root Container [SilverGrid]",
                        "Fail: 'Root Container [SilverGrid]' control is not selected on explorer tab after clicking on it, getting selected control as '" + selectedNode + "'");

                    designer.LeftSideBar.Explorer.NodeTree.Click(controlTemplateName + " [UserControlListContainer]");
                    selectedNode = designer.LeftSideBar.Explorer.NodeTree.SelectedNode;
                    FrameworkUnitTestAssertion.Assert(selectedNode == controlTemplateName + " [UserControlListContainer]", "Fail: Mixed type repeater control is not selected on explorer tab after clicking on it, getting selected control as '" + selectedNode + "'");

                    ContextMenu actionMenu = new ContextMenu(driver);

                    FrameworkUnitTestAssertion.Assert(actionMenu.IsVisibleWithWait(5), "Fail: Action menu is not displayed for mixed type repeater control after selecting it on explorer tab.");
                    FrameworkUnitTestAssertion.Assert(actionMenu.HasActionPresent("Save as Template", 5), "Fail: 'Save as Template' action is not present on action menu of mixed type repeater control.");

                    actionMenu.ClickOnAction("Save as Template");

                    designer.WaitForPortalSpinner();

                    // The dialog variable is reused for the save-as-template dialog, which is
                    // matched by its own title.
                    dialog = new PropertyGridDialog(designer, "Save Component as Template", true, true);
                    dialog.IsColumnPropertyEditorDialog = true;
                    StringEditor templateNameEditor = dialog.PropertyGrid.GetEditorByDataLabel<StringEditor>("Template Name");
                    templateNameEditor.Text = "Mixed Type Repeater Control As Template";
                    dialog.SubmitValueOnPropertyGrid();

                    FrameworkUnitTestAssertion.Assert(dialog.PropertyGrid.IsPropertyGridClosed(), "Fail: After clicking on 'Save Template' button 'Save Component as Template' dialog doesn't get closed.");

                    string templateFolderId = FolderService.Instance.GetFolderByParentIDAndName(userContext, "COMPONENTS FOLDER", "Templates").FolderID;
                    ElementRegistration[] templates = ConfigurationStorageService.Instance.FindConfigurationsInFolderByName(userContext, templateFolderId, "Mixed Type Repeater Control As Template");
                    // Keeps the stored template's entity id for deletion in the finally block.
                    templateId = templates.FirstOrDefault().GetEntityId();

                    designer.LeftSideBar.Toggle(LeftSideToggler.Toolbox);
                    ToolBox toolbox = designer.LeftSideBar.ToolBox;
                    designer.LeftSideBar.ToolBox.SearchBox.Remove();

                    FrameworkUnitTestAssertion.Assert(designer.LeftSideBar.ToolBox.NodeTree.IsNodeVisible("Templates", true, 5), "Fail: 'Templates' category is not displayed under toolbox, after creating a control as template.");
                    designer.LeftSideBar.ToolBox.NodeTree.Click("Templates");
                    FrameworkUnitTestAssertion.Assert(designer.LeftSideBar.ToolBox.NodeTree.IsNodeVisible("Mixed Type Repeater Control As Template", true, 5), "Fail: '" + "Mixed Type Repeater Control As Template" + "' control is not present under 'Template' category on tool box.");

                    // Closing without saving discards the hand-built repeater, so only the control
                    // dropped from the template is saved later.
                    designer.Header.ClickOnCloseIcon();
                    ElementRegistrationDialog elementRegistrationDialog = new ElementRegistrationDialog(designer, "Save Form");
                    elementRegistrationDialog.DontSave();
                    designer.WaitUntilSpinnerGone();


                    HomePage homePage = new HomePage(driver);
                    ReportViewerPart reportViewerPart = homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
                    reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;

                    reportViewerPart.ReportViewer.GridView.ExecuteActionForRow("FormForControlTemplateTesting", "Edit Form");
                    designer.WaitUntilSpinnerGone();

                    // The reopened designer needs a new page object before the template is dropped
                    // onto it.
                    designer = new FormDesigner(driver, 0);

                    destination = rootContainer.GetCellCoordinates(3, 1);
                    designer.LeftSideBar.ToolBox.DragAndDrop("Mixed Type Repeater Control As Template", rootContainer, destination, true);

                    nameEditor = designer.RightSideBar.Properties.GetEditorByDataLabel<StringEditor>("Name");
                    FrameworkUnitTestAssertion.Assert(nameEditor.Text == controlTemplateName, "Fail: Mixed Type Repeater Control Template doesn't has given name when picked it on the form, expected '" + controlTemplateName + "' but getting '" + nameEditor.Text + "'");

                    sources = designer.RightSideBar.Properties.GetEditorByDataLabel<LinkArrayEditor>("Sources");
                    // The source picked earlier must come back through the template when it is
                    // dropped onto the form.
                    sources.AssertItems(new string[] { "User Control With Simple Types" }, "Fail: Mixed Type Repeater Control Template doesn't has given source when picked it on the form");

                    // Saving closes the designer; the wait is on the report part's spinner instead
                    // of the header's saving indicator.
                    designer.Header.ClickOnCloseIcon();
                    elementRegistrationDialog = new ElementRegistrationDialog(designer, "Save Form");
                    elementRegistrationDialog.Save();

                    reportViewerPart.WaitUntilSpinnerGone();

                    // Reads the saved form back to find the repeater's component id by its name
                    // among the root container's children.
                    byte[] formBytes = ConfigurationStorageService.Instance.GetConfigurationData(userContext, "ab263526-1c04-11ea-97e3-902b34399dbf");
                    surface = FormSurfaceHelpers.ReadSurface(formBytes, "ab263526-1c04-11ea-97e3-902b34399dbf", false, false);
                    string[] allControlIds = FormSurfaceHelpers.GetAllControls(surface, false, true);
                    string controlTemplateId = surface.RootContainer.Children.FirstOrDefault(s => s.ComponentName == controlTemplateName)?.ComponentId;

                    // Allows up to ten seconds for the form's row to appear in the grid before its
                    // row action is run.
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsRowPresent("FormForControlTemplateTesting", 10), "Fail: '" + "FormForControlTemplateTesting" + "' is not displayed on report viewer of 'Form Designer'. " + "Designer Project".ToLower());

                    // Preview Runtime Form opens the form dialog in which the repeater is looked
                    // up by id.
                    reportViewerPart.ReportViewer.GridView.ExecuteActionForRow("FormForControlTemplateTesting", "Preview Runtime Form");
                    FormDialog formDialog = new FormDialog(homePage);

                    UserControlListContainer dynamicListContainer = formDialog.GetComponentByID<UserControlListContainer>(controlTemplateId);
                    // Only checks that the control loads at runtime; its source was already
                    // checked in the designer.
                    FrameworkUnitTestAssertion.Assert(dynamicListContainer.IsLoaded, "Fail: Mixed type repeater control as template is not loaded on the form.");
                }
                finally
                {
                    // Deletes the template registration and clears the form surface whether or not
                    // the test's steps succeeded.
                    new ORM<ElementRegistration>().Delete(templateId);
                    designer.ClearFormSurface(surface);
                }

            });
        }
    }
}
