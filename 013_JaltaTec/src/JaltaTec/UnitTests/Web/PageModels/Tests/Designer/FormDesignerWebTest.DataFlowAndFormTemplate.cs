/*
 * Drives browser tests of the form designer through page-object wrappers around a Selenium
 * RemoteWebDriver that WebTestRunner.RunTest supplies. One test adds and removes data flows on a
 * form through nested property-grid dialogs, first without and then with mapped flow inputs.
 * Another test turns a form into a template, creates and edits a new form from it, removes the
 * template marker, and then checks stored data. Before each assertion the tests wait for a spinner
 * to clear or use a wait-based matcher, because the portal updates the page asynchronously. A
 * private helper checks on a running flow page that start-up data flows and rules took effect, and
 * then that typed input triggers further rules.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using JaltaTec.UnitTests.Web.PageModels.Action;
using JaltaTec.UnitTests.Web.PageModels.Common.Action;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests.Web.PageModels.Controls.Layouts;
using JaltaTec.UnitTests.Web.PageModels.Designer;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.PageControls;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;
using JaltaTec.UnitTests.Web.PageModels.Report;
using Decisions.UnitTests.Web.PageModels.Dialogs;
using NUnit.Framework;
using OpenQA.Selenium.Remote;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.Utilities.FrameworkUnitTests;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Designer
{
    [FrameworkUnitTestCategory("Designer", "Form Designer")]
    [TestFixture]
    public partial class FormDesignerWebTest : BaseUnitTest
    {
        /// <summary>
        /// Folder identifier passed to both FormDesigner and HomePage; FormAsTemplate also uses it
        /// to look up the new form's ID by name, so that form must be created in this folder.
        /// </summary>
        private const string FORM_DESIGNER_FOLDER_ID = "a86011e7-82e0-11e9-9eac-902b34b80ee3";
        /// <summary>
        /// Form opened by AddRemoveDataFlowTest. The count assertions there expect exactly 1 item
        /// after one add and 0 after its removal, so the form's Data Flows list must start empty.
        /// </summary>
        private const string FORM_SURFACE_PROPERTIES_TEST_FORM_ID = "1bf3e124-c58f-11e9-9eb7-902b34b80ee3";

        /// <summary>
        /// Runs two add/remove cycles on the Data Flows list. The first saves a flow without
        /// touching its inputs. The second runs Update Input, maps the one generated input in a
        /// nested dialog, and then saves. Each cycle ends by removing its item, so the list is back
        /// to the empty state it started in.
        /// </summary>
        [Test]
        public void AddRemoveDataFlowTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                FormDesigner designer = new FormDesigner(driver, FORM_DESIGNER_FOLDER_ID, FORM_SURFACE_PROPERTIES_TEST_FORM_ID);
                // Waits until the portal has finished loading, so the right sidebar's property
                // grid can be read.
                designer.WaitForPortalSpinner();
                var properties = designer.RightSideBar.Properties;
                // Expands these two categories, because the Data Flows editor is looked up by its
                // label afterwards.
                properties.Expand(new[] { "Form Rules", "Legacy" });

                LinkArrayEditor dataFlow = properties.GetEditorByDataLabel<LinkArrayEditor>("Data Flows");

                // Add opens a dialog that the PropertyGridDialog wrapper finds by its exact title,
                // "Add Data Flows".
                dataFlow.Add();
                PropertyGridDialog dialog = new PropertyGridDialog(designer, "Add Data Flows");
                FrameworkUnitTestAssertion.Assert(dialog.IsDialogDisplayed(), "Fail: Add Data Flows dialog is not displayed.");

                StringEditor dataFlowName = dialog.PropertyGrid.GetEditorByDataPath<StringEditor>("Flow Data", "FlowName");
                dataFlowName.Text = "SampleDF";
                // Setting a name should clear that field's validation. The helper waits a bounded
                // time, passed as 5, before the assertion fails.
                FrameworkUnitTestAssertion.Assert(dataFlowName.Validation.WaitUntilAllValidationsGone(5),
                    "Fail: Validation does not remove from the data flow name property.");

                SelectElementRegistrationEditor dataFlowEditor = dialog.PropertyGrid.GetEditorByDataPath<SelectElementRegistrationEditor>("Flow Data", "FlowId");
                // Hovering the FlowId editor brings up its validation message. No flow has been
                // picked yet, so "must be supplied" is expected here.
                dataFlowEditor.HoverOnEditor();
                FrameworkUnitTestAssertion.Assert(dataFlowEditor.Validation.HasValidationWithMessage("Property FlowId must be supplied"),
                    "Validation is not displayed when flow/rule is not picked.");
                // Picks an existing flow by name through the entity picker, which fills FlowId and
                // should clear the message checked above.
                dataFlowEditor.CreatePickOrEditEntity(
                    EntityAction.Pick,
                    ElementType.Flow,
                    "DataFlow-SendConstantStringAsHello");
                FrameworkUnitTestAssertion.Assert(dataFlowEditor.MatchSelectedEntityWithWait("DataFlow-SendConstantStringAsHello"),
                    "Fail: Not getting expected data flow as selected, expected selected data flow as 'DataFlow-SendConstantStringAsHello' getting " +
                    "selected data flow as '" + dataFlowEditor.SelectedEntity + "'.");

                // Submits the outer dialog. The same wrapper is used afterwards to confirm its
                // property grid has closed before the list is counted.
                dialog.SubmitValueOnPropertyGrid();
                designer.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(dialog.PropertyGrid.IsPropertyGridClosed(),
                    "Fail: '" + "Edit Flow Input" + "' " + "dialog does not get closed, after clicking on its OK button. ");
                // MatchItemCountWithWait polls until the list shows exactly one item. GetItemCount
                // is read again only to build the failure message.
                FrameworkUnitTestAssertion.Assert(dataFlow.MatchItemCountWithWait(1),
                    "Fail: Data flow does not added. Expected count is '" + 1 + "' and actual is '" + dataFlow.GetItemCount() + "'.");

                // Removes the entry by the name given above. The count must drop back to 0, which
                // covers removal of a data flow whose inputs were never updated.
                dataFlow.RemoveListItems("SampleDF");
                FrameworkUnitTestAssertion.Assert(dataFlow.MatchItemCountWithWait(0),
                    "Fail: Data flow count does not match after removing one data flow when flow input was not updated. Expected count is '" + 0 + "' and actual is '" + dataFlow.GetItemCount() + "'.");

                // The editor is looked up again from the sidebar for the second cycle, instead of
                // reusing the earlier reference, before the add is repeated with a new name and
                // flow.
                dataFlow = properties.GetEditorByDataLabel<LinkArrayEditor>("Data Flows");
                dataFlow.Add();
                dialog = new PropertyGridDialog(designer, "Add Data Flows");
                FrameworkUnitTestAssertion.Assert(dialog.IsDialogDisplayed(), "Fail: Add Data Flows dialog is not displayed.");

                dataFlowName = dialog.PropertyGrid.GetEditorByDataPath<StringEditor>("Flow Data", "FlowName");
                dataFlowName.Text = "SampleDataFlow";
                FrameworkUnitTestAssertion.Assert(dataFlowName.Validation.WaitUntilAllValidationsGone(5),
                    "Fail: Validation does not remove from the data flow name property.");

                dataFlowEditor = dialog.PropertyGrid.GetEditorByDataPath<SelectElementRegistrationEditor>("Flow Data", "FlowId");
                dataFlowEditor.HoverOnEditor();
                FrameworkUnitTestAssertion.Assert(dataFlowEditor.Validation.HasValidationWithMessage("Property FlowId must be supplied"),
                    "Validation is not displayed when flow/rule is not picked.");
                dataFlowEditor.CreatePickOrEditEntity(
                    EntityAction.Pick,
                    ElementType.Flow,
                    "StringToStringDataFlow");
                FrameworkUnitTestAssertion.Assert(dataFlowEditor.MatchSelectedEntityWithWait("StringToStringDataFlow"),
                    "Fail: Not getting expected data flow as selected, expected selected data flow as 'StringToStringDataFlow' getting " +
                    "selected data flow as '" + dataFlowEditor.SelectedEntity + "'.");

                // Update Input fills the FlowInputs list from the flow picked just above. The next
                // assertion expects exactly one generated input.
                UpdateRuleDataTriggerEditor dataTrigger = dialog.PropertyGrid.GetEditorByDataPath<UpdateRuleDataTriggerEditor>("Flow Data", "UpdateRuleDataTrigger");
                dataTrigger.UpdateInput();

                LinkArrayEditor flowInputEditor = dialog.PropertyGrid.GetEditorByDataPath<LinkArrayEditor>("Flow Data", "FlowInputs");
                FrameworkUnitTestAssertion.Assert(flowInputEditor.MatchItemCountWithWait(1),
                    "Fail: Data flow input does not updated after click on the update input link. Expected count: '1' and actual: " + flowInputEditor.GetItemCount());

                // Edit(0) opens the first and only input in a second dialog titled "Edit Flow
                // Inputs" while the Add Data Flows dialog stays open underneath.
                flowInputEditor.Edit(0);
                designer.WaitUntilSpinnerGone();
                PropertyGridDialog inputDialog = new PropertyGridDialog(designer, "Edit Flow Inputs");
                FrameworkUnitTestAssertion.Assert(inputDialog.IsDialogDisplayed(),
                    "Fail: 'Edit Flow Inputs' is not displayed when clicked on the Update Input link");

                ComboEditor dropdownEditor = inputDialog.PropertyGrid.GetEditorByDataPath<ComboEditor>("Input Data", "InputTypeForHTMLPortal");
                // Only the input-type dropdown is opened; the test then fills the form input name,
                // the field whose validation must clear before the inner dialog can be submitted.
                dropdownEditor.ClickOnDropDownButton();
                StringEditor stringEditor = inputDialog.PropertyGrid.GetEditorByDataPath<StringEditor>("Input Data", "FormInputName");
                stringEditor.Text = "InputTextbox";
                FrameworkUnitTestAssertion.Assert(stringEditor.Validation.WaitUntilAllValidationsGone(5),
                    "Fail: Validation is still displayed on 'Form Input Name' editor after passing value to it.");
                // The inner dialog must be submitted and closed first, because the outer dialog is
                // only submitted after that.
                inputDialog.SubmitValueOnPropertyGrid();
                designer.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(inputDialog.PropertyGrid.IsPropertyGridClosed(),
                    "Fail: '" + "Edit Flow Input" + "' " + "dialog does not get closed, after clicking on its OK button. ");

                // With the input mapped, the outer grid's global validations are expected to
                // disappear. The test waits for this before submitting, so the OK click is not
                // made while those validations are still shown.
                dialog.PropertyGrid.WaitUntilAllGlobalValidationsGone();
                dialog.SubmitValueOnPropertyGrid();
                designer.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(dialog.PropertyGrid.IsPropertyGridClosed(),
                    "Fail: '" + "Edit Flow Input" + "' " + "dialog does not get closed, after clicking on its OK button. ");
                // The list is checked against 1 again, because the first cycle left it empty.
                FrameworkUnitTestAssertion.Assert(dataFlow.MatchItemCountWithWait(1),
                    "Fail: Data flow does not added. Expected count is '" + 1 + "' and actual is '" + dataFlow.GetItemCount() + "'.");

                // Removing the entry after its inputs were updated must also bring the count back
                // to 0, leaving the list empty as it was at the start.
                dataFlow.RemoveListItems("SampleDataFlow");
                FrameworkUnitTestAssertion.Assert(dataFlow.MatchItemCountWithWait(0),
                    "Fail: Data flow count does not match after removing one data flow when flow input was updated. Expected count is '" + 0 + "' and actual is '" + dataFlow.GetItemCount() + "'.");
            });
        }

        /// <summary>
        /// Opens a run-flow page by a fixed ID and binds six controls by their fixed component IDs.
        /// It checks the start-up effects first, because the later typing changes the values those
        /// rules evaluate; it then types values and checks the effects of each change in turn.
        /// </summary>
        private void AssertDataFlowAndRulesExecution(RemoteWebDriver driver)
        {
            RunFlowPage flowPage = new RunFlowPage(driver, "350c7b11-c8c4-11e9-9eb7-902b34b80ee3");
            SilverTextBox visibilityTriggerTextbox = flowPage.GetComponentByID<SilverTextBox>("d1093f61-13a0-4446-a9eb-3e3ebcb30c8b");
            SilverTextBox validationTextbox = flowPage.GetComponentByID<SilverTextBox>("fe927cef-c2aa-4dfd-88e5-2c62c35c7290");
            SilverTextBox visibilityTextbox = flowPage.GetComponentByID<SilverTextBox>("0ce8ceee-dc9a-42c4-8c95-df72e79a63ea");
            SilverLabel dataFlowLabel = flowPage.GetComponentByID<SilverLabel>("73cc338b-2683-4e1c-ba0f-47492f2126be");
            SilverLabel ruleVisibilityLabel = flowPage.GetComponentByID<SilverLabel>("f9853d34-d483-4bd5-a92d-b4ff4e87fa19");
            SilverButton ruleButton = flowPage.GetComponentByID<SilverButton>("f84d7fa3-df61-4b5d-ad9e-059a4da4a416");

            // The label's text must come to match "Decisions", set by a data flow when the page
            // starts; AssertUntilTextMatch retries until the text matches.
            dataFlowLabel.AssertUntilTextMatch("Decisions", "Value does not update on label via data flow (run at start-up).");

            FrameworkUnitTestAssertion.Assert(ruleVisibilityLabel.IsVisibleWithWait(),
                "Fail: Label does not visible via visibility rule (run at start-up) for correct value.");

            // At start-up the validation textbox holds a value that breaks its rule, so the
            // broken-rule message must be present.
            FrameworkUnitTestAssertion.Assert(validationTextbox.HasValidationWithMessage("Validation Rule Broken"),
                "Fail: Validation does not appear on the validationTextbox control via validation rule (run at start-up) for incorrect value.");
            // Checks the broken-rule styling: an underline outline, an icon display, and two
            // colours given as rgba strings in the form the browser reports them.
            validationTextbox.AssertCustomValidation(ValidationOutline.Underline, ValidationDisplay.Icon, "rgba(255, 0, 0, 1)", "rgba(152, 186, 255, 1)");

            // Appending the single key "g" is expected to fire a key trigger that moves focus to
            // the button, checked through IsActive.
            visibilityTriggerTextbox.AppendText("g");
            FrameworkUnitTestAssertion.Assert(ruleButton.IsActive(),
                "Fail: Button control does not get focused after key triggered 'G' from visibiltyTextbox.");

            // Typing "admin" satisfies the validation rule. The message must clear, and the
            // styling is then checked against a second pair of colours.
            validationTextbox.Text = "admin";
            FrameworkUnitTestAssertion.Assert(validationTextbox.WaitUntilAllValidationsGone(),
                "Fail: Validation still appear on the validationTextbox control even validation rule execute with correct value.");
            validationTextbox.AssertCustomValidation(ValidationOutline.Underline, ValidationDisplay.Icon, "rgba(0, 132, 60, 1)", "rgba(255, 255, 0, 1)");

            // Typing "admin" here starts rule processing that shows a spinner. The label below is
            // looked up only after the spinner clears, because it belongs to the page shown
            // afterwards.
            visibilityTextbox.Text = "admin";
            flowPage.WaitUntilSpinnerGone();

            SilverLabel ruleLabel = flowPage.GetComponentByID<SilverLabel>("9bdc6367-d444-42a6-b57b-a7c6bba95eda");
            ruleLabel.AssertUntilTextMatch("Outcome Rule Executed Successfully", "Next form label value does not matched.");
        }

        /// <summary>
        /// Marks an existing form as a template and creates "Form With Template" from it. The test
        /// then adds an Event Button and saves, removes the template marker, confirms the template
        /// is no longer offered, and checks in stored data that the new form has 3 controls.
        /// </summary>
        [Test]
        public void FormAsTemplate()
        {
            WebTestRunner.RunTest(driver =>
            {
                const string templateForm = "Form Template Testing";
                // Holds the new form's ID for cleanup. It stays null if a step fails before the
                // lookup that follows creation.
                String formInTemplateIsOperation = null;

                // The finally block deletes the new form and clears the template flag even when an
                // assertion throws partway through.
                try
                {
                    // Opens the designer folder in list view and waits up to 10 seconds for the
                    // portal to load.
                    HomePage page = new HomePage(driver, FORM_DESIGNER_FOLDER_ID, "List");
                    page.WaitForPortalSpinner(TimeSpan.FromSeconds(10));

                    ReportViewerPart reportViewer = page.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
                    // Switches the viewer to grid mode, whose GridView is used for all the row
                    // checks and context clicks that follow.
                    reportViewer.ReportViewer.ReportViewMode = ReportViewMode.Grid;

                    FrameworkUnitTestAssertion.Assert(reportViewer.ReportViewer.GridView.IsViewLoaded(),
                        "Fail: Report viewer is not loaded.");

                    FrameworkUnitTestAssertion.Assert(
                        reportViewer.ReportViewer.GridView.IsRowPresent(templateForm),
                        "Fail: '" + templateForm + "' form is not present under 'Form Designer' " +
                        "Designer Project".ToLower() +
                        ".");

                    // Walks the context menu Edit, then Advanced, then Make Template. Each level
                    // is asserted to be present before the test hovers or clicks further.
                    reportViewer.ReportViewer.GridView.ContextClickOnEntity(templateForm);
                    ContextMenu menu = new ContextMenu(driver);
                    FrameworkUnitTestAssertion.Assert(menu.IsVisibleWithWait(),
                        "Fail: Action menu is not displayed after right clicking on " + templateForm + " form");
                    menu.HoverOnAction("Edit");

                    FrameworkUnitTestAssertion.Assert(menu.HasSubActionPresent("Advanced"),
                        "Fail: 'Advanced' Action is not displayed after hovering on 'Edit' action of form.");
                    menu.HoverOnSubAction("Advanced");

                    FrameworkUnitTestAssertion.Assert(menu.HasSubCategoryActionPresent("Make Template"),
                        "Fail: 'Make Template' Action is not displayed after hovering on 'Advanced' action of form.");

                    menu.ClickOnSubCategoryAction("Make Template");
                    page.WaitForPortalSpinner();

                    // The confirm box is matched by its exact title, so a different dialog
                    // appearing here fails the test instead of being confirmed.
                    var confirmBox = new ConfirmBoxDialog(page);
                    FrameworkUnitTestAssertion.Assert(confirmBox.GetTitle() == "Make current item a template",
                        "Fail: Correct confirmation dialog is not displayed after clicking on " +
                        "'Make Template' action, expected dialog title as 'Make current item a template', but getting '" + confirmBox.GetTitle() + "'");
                    confirmBox.ClickYes();

                    // Waits for the viewer to refresh after the template change, before the Create
                    // Form flow reads template lists.
                    reportViewer.WaitUntilSpinnerGone();

                    //Create form usinf template
                    PortalActionsBar actionBar = new PortalActionsBar(page);
                    // The secondary "All" action opens the menu that holds Create Form.
                    actionBar.ActionBar.ClickOnActionByCategory(ActionCategory.Secondary, "All");
                    menu = new ContextMenu(driver);
                    FrameworkUnitTestAssertion.Assert(menu.IsVisibleWithWait(),
                        "Fail: Action menu is not displayed after clicking on 'All' action designer portal.");
                    FrameworkUnitTestAssertion.Assert(menu.HasActionPresent("Create Form"),
                        "Fail: 'Create Form' Action is not displayed after clicking on 'All' action designer portal.");
                    menu.ClickOnAction("Create Form");

                    EitherOrDialog createFormDialog = new EitherOrDialog(page, "Create Form");
                    // Chooses "Create New" in the either/or dialog, which yields the entity dialog
                    // with its categories and templates.
                    CreateEntityDialog createEntityDialog = createFormDialog.Create<CreateEntityDialog>("Create New");
                    FrameworkUnitTestAssertion.Assert(createEntityDialog.IsCategoryDisplayed("Normal Form"),
                        "Fail: On 'Create Form' dialog 'Normal Form' entity category is not displayed.");
                    FrameworkUnitTestAssertion.Assert(createEntityDialog.GetActiveCategory() == "Normal Form",
                        "Fail: On 'Create Form' dialog 'Normal Form' entity category is not selected by default, getting " +
                        "selected entity category as '" + createEntityDialog.GetActiveCategory() + "'");

                    // Now that the form is a template, its name must be listed, and selecting it
                    // opens the naming dialog titled "Create Normal Form".
                    createEntityDialog.AssertTemplateNames(templateForm);
                    createEntityDialog.SelectTemplate(templateForm);
                    CreateEntityNameDialog saveFormDialog = new CreateEntityNameDialog(page, "Create Normal Form");
                    FrameworkUnitTestAssertion.Assert(saveFormDialog.NameHasFocus,
                        "Fail: Name field does not has focus on create form entity name dialog.");
                    String formWithTemplateName = "Form With Template";
                    saveFormDialog.Name = formWithTemplateName;
                    saveFormDialog.Create();
                    page.WaitForPortalSpinner();
                    // Looks up the ID by name in the folder right after creation, so that cleanup
                    // and the final control count can use it.
                    formInTemplateIsOperation = DataFormHelper.GetEntityIDByName(FORM_DESIGNER_FOLDER_ID, formWithTemplateName);

                    //Designer page
                    FormDesigner designer = new FormDesigner(driver, 0);
                    // The designer opened for the new form must show the chosen name in its
                    // header.
                    FrameworkUnitTestAssertion.Assert(designer.Header.DesignerEntityName  == formWithTemplateName,
                        "Fail: Correct form name is not displayed on designer header, expected '" + formWithTemplateName + "' " +
                        "but getting '" + designer.Header.DesignerEntityName + "'");

                    //Asert Is controls are loaded on the form which is created using template, and also testing some events on it.
                    SilverGrid gridControl = designer.GetComponentByID<SilverGrid>("1539d085-9b9e-4805-b2ad-c02dd6d87290");
                    // The new form's label and button are found under the same fixed component IDs
                    // used here for the template's controls, and both must be loaded.
                    SilverLabel labelControl = designer.GetComponentByID<SilverLabel>("5ed06dd1-eaa0-4054-bff9-b8fc54a55e47");
                    SilverButton buttonControl = designer.GetComponentByID<SilverButton>("8f18aeae-2e6d-4e5a-bc9b-b02057d92c5f");

                    FrameworkUnitTestAssertion.Assert(labelControl.IsLoaded, "Fail: Label control is not loaded on the form which is created using template.");
                    FrameworkUnitTestAssertion.Assert(buttonControl.IsLoaded, "Fail: Button control is not loaded on the form which is created using template.");

                    // Takes the screen point of grid cell (3, 1), drops an Event Button from the
                    // toolbox there, and then asserts it sits at that point.
                    Point labelControlRightPoint = gridControl.GetCellCoordinates(3, 1);
                    designer.LeftSideBar.ToolBox.DragAndDrop("Event Button", gridControl, labelControlRightPoint, true);
                    gridControl.AssertControlPosition("Event Button", labelControlRightPoint);

                    // Closing the designer brings up a Save Form dialog. Saving it returns to the
                    // folder's report viewer.
                    designer.Header.ClickOnCloseIcon();
                    ElementRegistrationDialog dialog = new ElementRegistrationDialog(designer, "Save Form");
                    dialog.Save();
                    reportViewer.WaitUntilSpinnerGone();

                    FrameworkUnitTestAssertion.Assert(reportViewer.ReportViewer.GridView.IsViewLoaded(),
                        "Fail: Report viewer is not loaded.");

                    // The saved form must now appear as a row in the folder.
                    FrameworkUnitTestAssertion.Assert(
                        reportViewer.ReportViewer.GridView.IsRowPresent(formWithTemplateName),
                        "Fail: " + formWithTemplateName + " form is not created under 'Form Designer' " +
                        "Designer Project".ToLower() +
                        ".");


                    //Assert form as template operaiton
                    //Assert Remove template operation
                    reportViewer.ReportViewer.GridView.ContextClickOnEntity(templateForm);
                    // Repeats the Edit, Advanced menu walk on the template form, this time
                    // expecting "Remove Template Marker", which is offered because the form is now
                    // a template.
                    menu = new ContextMenu(driver);
                    FrameworkUnitTestAssertion.Assert(menu.IsVisibleWithWait(),
                        "Fail: Action menu is not displayed after right clicking on " + templateForm + " form");
                    menu.HoverOnAction("Edit");

                    FrameworkUnitTestAssertion.Assert(menu.HasSubActionPresent("Advanced"),
                        "Fail: 'Advanced' Action is not displayed after hovering on 'Edit' action of form.");
                    menu.HoverOnSubAction("Advanced");

                    FrameworkUnitTestAssertion.Assert(menu.HasSubCategoryActionPresent("Remove Template Marker"),
                        "Fail: 'Remove Template Marker' Action is not displayed after hovering on 'Advanced' action of template form.");

                    menu.ClickOnSubCategoryAction("Remove Template Marker");
                    // Waits up to 10 seconds for the portal before reading the confirm box.
                    page.WaitForPortalSpinner(TimeSpan.FromSeconds(10));

                    confirmBox = new ConfirmBoxDialog(page);
                    // The confirm box title for this action is "Remove template marker", which
                    // differs from the Make Template title checked earlier.
                    FrameworkUnitTestAssertion.Assert(confirmBox.GetTitle() == "Remove template marker",
                        "Fail: Correct confirmation dialog is not displayed after clicking on " +
                        "'Remove template marker' action, expected 'Remove template marker', but getting '" + confirmBox.GetTitle() + "'");
                    confirmBox.ClickYes();
                    reportViewer.WaitUntilSpinnerGone();

                    //Assert template marker is removed.
                    actionBar = new PortalActionsBar(page);
                    // Opens Create Form again only to prove that the former template is no longer
                    // listed. The dialog is then closed without creating anything.
                    actionBar.ActionBar.ClickOnActionByCategory(ActionCategory.Secondary, "All");
                    menu = new ContextMenu(driver);
                    FrameworkUnitTestAssertion.Assert(menu.IsVisibleWithWait(),
                        "Fail: Action menu is not displayed after clicking on 'All' action designer portal.");
                    FrameworkUnitTestAssertion.Assert(menu.HasActionPresent("Create Form"),
                        "Fail: 'Create Form' Action is not displayed after clicking on 'All' action designer portal.");
                    menu.ClickOnAction("Create Form");

                    createFormDialog = new EitherOrDialog(page, "Create Form");
                    createEntityDialog = createFormDialog.Create<CreateEntityDialog>("Create New");
                    FrameworkUnitTestAssertion.Assert(createEntityDialog.IsCategoryDisplayed("Normal Form"),
                        "Fail: On 'Create Form' dialog 'Normal Form' entity category is not displayed.");
                    FrameworkUnitTestAssertion.Assert(createEntityDialog.GetActiveCategory() == "Normal Form",
                        "Fail: On 'Create Form' dialog 'Normal Form' entity list is not selected by default, getting " +
                        "selected entity list as '" + createEntityDialog.GetActiveCategory() + "'");
                    // The former template must be absent from the template list once its marker is
                    // removed.
                    FrameworkUnitTestAssertion.Assert(!createEntityDialog.HasTemplate(templateForm),
                        "Fail: After removing '" + templateForm + "' from template, '" + templateForm + "' is still displayed under " +
                         " 'Create Entity' dialog.");

                    // Closes the entity dialog through its cross icon and confirms the viewer is
                    // shown again with the new form still present.
                    createEntityDialog.Close();
                    FrameworkUnitTestAssertion.Assert(createEntityDialog.IsDialogClosed(),
                        "Fail: 'Create Entity' dialog doesn't get closed after clicking on its cross icon.");
                    FrameworkUnitTestAssertion.Assert(reportViewer.ReportViewer.GridView.IsViewLoaded(),
                        "Fail: Report viewer is not loaded.");
                    FrameworkUnitTestAssertion.Assert(
                        reportViewer.ReportViewer.GridView.IsRowPresent(formWithTemplateName),
                        "Fail: " + formWithTemplateName + " form is not present under 'Form Designer' " +
                        "Designer Project".ToLower() +
                        ".");


                    //Assert the created form controls count
                    int controlsCount = DataFormHelper.GetAllControlsOfTheForm(formInTemplateIsOperation).Count();
                    // The count comes from stored form data through DataFormHelper, not from the
                    // UI, and must be exactly 3.
                    FrameworkUnitTestAssertion.Assert(controlsCount == 3,string.Format("Fail: Created form doesn't have expected count of controls, expected '3' but getting '{0}'", controlsCount));
                }
                finally
                {
                    //Clean up code
                    new ORM<ElementRegistration>().Delete(formInTemplateIsOperation);
                    // Runs after the new form is deleted through the ORM. Resets is_template by
                    // form name, so that a failure between Make Template and Remove Template
                    // Marker still leaves the template form unmarked for later runs.
                    new DynamicORM().RunQuery("update element_registration set is_template = '0' where entity_name = '" + templateForm + "'");
                }
            });
        }
    }
}
