/*
 * Drives the form designer in a browser, through WebTestRunner, to add a data flow, a visibility
 * rule, a validation rule, an outcome rule and a key trigger to a test form, set its validation
 * styling and bind a label to data from the flow. Each rule follows the same order: open the Add
 * dialog from a link array in the right side bar, name the item, pick the flow or rule, refresh
 * its inputs, map the single input to a form control, submit, then read the side bar again and
 * check that the list holds one item. After closing and saving the form, the stored surface is
 * read back from configuration storage and the driver is passed to
 * AssertDataFlowAndRulesExecution. The try and finally blocks share formSurface: the finally block
 * writes the surface back with four lists cleared, but only when the read-back succeeded.
 */
using System;
using JaltaTec.UnitTests.Web.PageModels.Designer;
using JaltaTec.UnitTests.Web.PageModels.Designer.Helper;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;
using JaltaTec.UnitTests.Web.Designers.Flow;
using Decisions.UnitTests.Web.PageModels.Dialogs;
using TorveNor;
using TorveNor.ComponentData;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium;
using OpenQA.Selenium.Interactions;
using NorbeTix.UI.Forms;
using OpenQA.Selenium.Remote;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Designer
{
    public partial class FormDesignerWebTest : BaseUnitTest
    {
        #region Form Designer Web Tests
        /// <summary>
        /// Runs the whole scenario in one browser session opened by WebTestRunner.RunTest. The
        /// steps build on each other, because each dialog is reached from the state the previous
        /// step left the designer in, so their order cannot be changed freely.
        /// </summary>
        [Test]
        public void AddDataFlowAndRules()
        {
            // The user context is taken here, outside the driver callback, and is used only after
            // the form is saved, to read the stored surface from ConfigurationStorageService.
            AbstractUserContext userContext = UserContextHolder.GetCurrent();
            // Declared outside the try block so the finally block can see it. It stays null until
            // the saved surface has been read back, so a failure before that point skips the
            // reset.
            FormSurface formSurface = null;
            // The explicit cast fixes the lambda's delegate type as Action<RemoteWebDriver>. The
            // whole test, including its cleanup, runs inside this callback with the driver that
            // RunTest supplies.
            WebTestRunner.RunTest((Action<RemoteWebDriver>)(driver =>
            {
                // Opens the designer for form FORM_SURFACE_PROPERTIES_TEST_FORM_ID in folder
                // FORM_DESIGNER_FOLDER_ID and signs in with the given account. The local variable
                // has the same name as its type, so every later use of FormDesigner in this lambda
                // refers to this instance.
                FormDesigner FormDesigner = new FormDesigner(driver, FORM_DESIGNER_FOLDER_ID, FORM_SURFACE_PROPERTIES_TEST_FORM_ID, "formId", "admin@vendor.example", "<password>");
                // Waits for the portal spinner before reading the side bar, so the editor lookups
                // that follow see the loaded designer.
                FormDesigner.WaitForPortalSpinner();
                var rightSideBarProperty = FormDesigner.RightSideBar.Properties;
                try
                {
                    // The 'Legacy' node under 'Form Rules' must start collapsed. The bracketed
                    // string is that category path, checked with a wait argument of 5. The 'Data
                    // Flows' editor is looked up only after the node has been expanded and
                    // confirmed open.
                    FrameworkUnitTestAssertion.Assert(rightSideBarProperty.IsCategoryNodeCollapsedWithWait("[Form Rules,Legacy]", 5), "Fail: 'Legacy' category node is not collapsed on form designer load.");

                    rightSideBarProperty.Expand(new string[] { "Form Rules", "Legacy" });

                    FrameworkUnitTestAssertion.Assert(rightSideBarProperty.IsCategoryNodeExpanedWithWait("[Form Rules,Legacy]", 5), "Fail: 'Legacy' category node is not expanded after expanding it.");
                    // Add on the 'Data Flows' link array opens the 'Add Data Flows' dialog, which
                    // the next line wraps by its title.
                    var linkedArray = rightSideBarProperty.GetEditorByDataLabel<LinkArrayEditor>("Data Flows");
                    linkedArray.Add();
                    var gridDialog = new PropertyGridDialog(FormDesigner, "Add Data Flows", true, true);
                    // Editors inside a dialog are found by category and property path, here 'Flow
                    // Data' and 'FlowName'. Setting the name must clear every validation on that
                    // editor within the wait of 5.
                    var stringEditor = gridDialog.PropertyGrid.GetEditorByDataPath<StringEditor>("Flow Data", "FlowName");
                    stringEditor.Text = "Test Data Flow";

                    FrameworkUnitTestAssertion.Assert(stringEditor.Validation.WaitUntilAllValidationsGone(5), "Fail: Validation does not remove from the data flow name property.");

                    // While 'Auto Run' keeps its default of false, the 'Auto Run Time' editor must
                    // not appear. The check waits with an argument of 2 and passes only if the
                    // editor stays absent.
                    FrameworkUnitTestAssertion.Assert(!gridDialog.PropertyGrid.HasEditorByDataLabelWithWait("Auto Run Time", 2, true), "Fail: 'Auto Run Time' property is displayed ever after setting 'Auto Run' property has default value i.e. false.");

                    // Walks the timer through its validation states. Turning 'Auto Run' on shows
                    // 'Auto Run Time' with a zero value, which gives exactly one fatal validation.
                    // A value of 2 seconds gives one warning that the time is too short, and 10
                    // seconds gives none. 'Auto Run' is then switched back off.
                    var editorByLabel = gridDialog.PropertyGrid.GetEditorByDataPath<BoolEditor>("Advanced", "AutoRun");
                    editorByLabel.Value = true;
                    FrameworkUnitTestAssertion.Assert(editorByLabel.IsValueMatchedWithWait(true, 10), "Fail: 'Auto Run' property is not set to true.");
                    var timespanEditor = gridDialog.PropertyGrid.GetEditorByDataLabel<TimespanEditor>("Auto Run Time");
                    timespanEditor.Validation.AssertFatalValidationsCount(1, "Fail: Not getting expected validation count for the 'Auto Run Time' property when it has default value.");
                    FrameworkUnitTestAssertion.Assert(timespanEditor.Validation.HasValidationWithMessage("Auto run time cannot be zero."), "Fail: Not getting expected validation for the 'Auto Run Time' property when it has default value.");
                    // Only the seconds part is set. With 2 seconds, exactly one warning is
                    // expected in place of the fatal zero-time validation.
                    timespanEditor.TimeSpan.Seconds = 2;
                    timespanEditor.Validation.AssertWarningValidationsCount(1, "Fail: Not getting expected warning validation count for the 'Auto Run Time' property when given value as 2 second.");
                    FrameworkUnitTestAssertion.Assert(timespanEditor.Validation.HasValidationWithMessage("The auto run time is too short. A short timer can impact performance"), "Fail: Not getting expected validation for the 'Auto Run Time' property when given value as 2 second.");
                    // A value of 10 seconds is expected to leave no validation of either kind; the
                    // check waits with an argument of 5.
                    timespanEditor.TimeSpan.Seconds = 10;
                    FrameworkUnitTestAssertion.Assert(timespanEditor.Validation.WaitUntilAllValidationsGone(5), "Fail: Validation is still displayed for the 'Auto Run Time' property when given value as 10 second.");
                    editorByLabel.Value = false;
                    FrameworkUnitTestAssertion.Assert(editorByLabel.IsValueMatchedWithWait(false, 10), "Fail: 'Auto Run' property is not set to false.");
                    // Waiting for this editor's spinner after switching 'Auto Run' off lets the
                    // grid settle before the next editor is fetched.
                    editorByLabel.WaitUntilSpinnerGone();

                    // 'Run At Startup' sits under 'Advanced'. The editor is hovered before its
                    // value is set, and the new value is then confirmed with a wait of 10.
                    var editorByLabel1 = gridDialog.PropertyGrid.GetEditorByDataPath<BoolEditor>("Advanced", "RunAtStartup");
                    editorByLabel1.HoverOnEditor();
                    editorByLabel1.Value = true;
                    FrameworkUnitTestAssertion.Assert(editorByLabel1.IsValueMatchedWithWait(true, 10), "Run At Startup value does not matched expected true but getting false");
                    // 'FlowId' is still empty at this point, so the required-value validation is
                    // expected on it before any flow is chosen.
                    var selectElementRegistrationEditor = gridDialog.PropertyGrid.GetEditorByDataPath<SelectElementRegistrationEditor>("Flow Data", "FlowId");
                    selectElementRegistrationEditor.HoverOnEditor();
                    FrameworkUnitTestAssertion.Assert(selectElementRegistrationEditor.Validation.HasValidationWithMessage("Property FlowId must be supplied"), "Validation is not displayed when flow/rule is not picked.");
                    // Create new dataflow
                    var createdDataFlowName = String.Format("Flow_{0}", Guid.NewGuid());
                    // Create makes a new flow with the 'Form Data Flow' argument and the
                    // GUID-based name. The name is unique for each run, so the later search finds
                    // this flow alone. Creating the flow leaves the browser in the flow designer,
                    // and its header close icon returns to the form designer.
                    selectElementRegistrationEditor.CreatePickOrEditEntity(EntityAction.Create, ElementType.Flow, createdDataFlowName, "Form Data Flow");
                    var flowDesigner = new FlowDesignerPage(driver, createdDataFlowName);
                    flowDesigner.Header.ClickOnCloseIcon();
                    // open add data flow and verifies the created Invalid dataflow existence in pick dialog
                    gridDialog = new PropertyGridDialog(FormDesigner, "Add Data Flows", true, true);
                    // The editor is looked up again through the new dialog wrapper; the earlier
                    // editor object belongs to the wrapper created before the flow designer
                    // opened.
                    selectElementRegistrationEditor = gridDialog.PropertyGrid.GetEditorByDataPath<SelectElementRegistrationEditor>("Flow Data", "FlowId");
                    // After creation, the new flow must be the selected value of 'FlowId'.
                    // Arguments are evaluated left to right, so SelectedEntity in the message is
                    // read after the wait has finished, whether the check passes or fails.
                    FrameworkUnitTestAssertion.Assert(selectElementRegistrationEditor.MatchSelectedEntityWithWait(createdDataFlowName), "Fail: Not getting created data flow as selected, expected selected data flow as '" + createdDataFlowName + "' getting selected data flow as '" + selectElementRegistrationEditor.SelectedEntity + "'.");
                    // click on tree to invoke validation
                    new Actions(driver).MoveByOffset(0, 0).Perform();
                    // The flow created above was closed straight away with nothing added to it,
                    // and after the pointer move the editor must flag it as 'Selected Data Flow is
                    // invalid.'.
                    FrameworkUnitTestAssertion.Assert(selectElementRegistrationEditor.Validation.HasValidationWithMessage("Selected Data Flow is invalid."), "Fail: 'Selected Data Flow is invalid.' validation is not displayed when creating a invalid data flow (Whose steps are not connected.)");
                    // pick invalid data flow using pick dialog
                    const string invalidDataflowName = "FlowToGetException (Start & End Steps are not connected)";
                    // Picking a stored flow whose start and end steps are not connected must both
                    // select that flow and show the same invalid message. The selection is then
                    // removed, so the pick dialog below starts from an empty value.
                    selectElementRegistrationEditor.CreatePickOrEditEntity(EntityAction.Pick, ElementType.Flow, invalidDataflowName);
                    FrameworkUnitTestAssertion.Assert(selectElementRegistrationEditor.MatchSelectedEntityWithWait(invalidDataflowName), "Fail: Not getting expected data flow as selected, expected selected data flow as '" + invalidDataflowName + "' getting selected data flow as '" + selectElementRegistrationEditor.SelectedEntity + "'.");
                    FrameworkUnitTestAssertion.Assert(selectElementRegistrationEditor.Validation.HasValidationWithMessage("Selected Data Flow is invalid."), "Fail: 'Selected Data Flow is invalid.' validation is not displayed when picking a invalid data flow (Whose steps are not connected.)");
                    // clean up the invalid dataflow pick.
                    selectElementRegistrationEditor.RemoveSelectedEntity();
                    // Test Pick dialog search functionality and pick a valid dataflow.
                    selectElementRegistrationEditor.ClickOnEntityAction(EntityAction.Pick);
                    // Here the pick dialog is driven step by step instead of through
                    // CreatePickOrEditEntity, so its search box and tree can be checked. The flow
                    // created above must be found by search with a wait of 20. Then
                    // 'StringToStringDataFlow' is searched for, clicked, confirmed as the selected
                    // node and picked.
                    var eitherOrDialog = new EitherOrDialog(FormDesigner, "Create or Pick Flow");
                    var pickdialog = eitherOrDialog.Pick<PickElementRegistrationDialog>("Pick Existing");
                    pickdialog.All.Search(createdDataFlowName);
                    FrameworkUnitTestAssertion.Assert(pickdialog.All.TreeView.IsNodeVisible(createdDataFlowName, true, 20), "Fail: Newly created flow of 'Form Data Flow Behavior' is not visible after searching for it on pick entity dialog. ");
                    pickdialog.WaitUntilSpinnerGone();
                    const string dataflowName = "StringToStringDataFlow";
                    pickdialog.All.Search(dataflowName);
                    FrameworkUnitTestAssertion.Assert(pickdialog.All.TreeView.IsNodeVisible(dataflowName, true, 5), "Fail: 'StringToStringDataFlow' is not visible after searching for 'StringToStringDataFlow' on pick entity dialog. ");
                    pickdialog.All.TreeView.Click(dataflowName);
                    FrameworkUnitTestAssertion.Assert(pickdialog.All.TreeView.SelectedNode == dataflowName, "Fail: Not getting expected entity as selected on pick entity dialog, after clicking on it, expected 'StringToStringDataFlow' as selcected but getting '" + pickdialog.All.TreeView.SelectedNode + "'.");
                    // After Pick, the chosen flow must show in the 'FlowId' editor. With a valid
                    // flow in place, every validation on that editor must clear within the wait of
                    // 5.
                    pickdialog.Pick();
                    FrameworkUnitTestAssertion.Assert(selectElementRegistrationEditor.MatchSelectedEntityWithWait(dataflowName), "Fail: Not getting expected entity as selected on selectElementRegistration editor, expected 'StringToStringDataFlow' as selected but getting '" + selectElementRegistrationEditor.SelectedEntity + "'.");
                    pickdialog.WaitUntilSpinnerGone();

                    FrameworkUnitTestAssertion.Assert(selectElementRegistrationEditor.Validation.WaitUntilAllValidationsGone(5), "It keeps showing validation on the SelectElementRegistrationEditor even when picking up the valid data flow after invalid data flow.");

                    // UpdateInput on 'UpdateRuleDataTrigger' is expected to fill the 'FlowInputs'
                    // list from the picked flow. For 'StringToStringDataFlow', exactly one input
                    // must appear.
                    var updateRuleDataTriggerEditor = gridDialog.PropertyGrid.GetEditorByDataPath<UpdateRuleDataTriggerEditor>("Flow Data", "UpdateRuleDataTrigger");
                    updateRuleDataTriggerEditor.UpdateInput();
                    var linkArrayEditorFlowInput = gridDialog.PropertyGrid.GetEditorByDataPath<LinkArrayEditor>("Flow Data", "FlowInputs");

                    // isInputUpdated is written inside the polling lambda, so the result of the
                    // last poll is still available after WaitUntil returns. If the count never
                    // reaches 1, the flag holds false and the assertion fails. The same flag is
                    // reused for the three rule inputs below.
                    bool isInputUpdated = false;
                    FormDesigner.WaitUntil(() =>
                    {
                        isInputUpdated = linkArrayEditorFlowInput.GetItemCount() == 1;
                        return isInputUpdated;
                    });
                    FrameworkUnitTestAssertion.Assert(isInputUpdated, "Fail: Data flow input does not updated after click on the update input link");

                    // Edits input 0, the only item. The input type is set to 'Form Component'
                    // first. Only then is the 'Form Data Name' editor fetched, and it must show
                    // its required-value validation until the 'InputTextbox' control is chosen.
                    linkArrayEditorFlowInput.Edit(0);
                    FormDesigner.WaitUntilSpinnerGone();
                    var editDialog = new PropertyGridDialog(FormDesigner, "Edit Flow Inputs", true, true);
                    var comboEditor = editDialog.PropertyGrid.GetEditorByDataPath<ComboEditor>("Input Data", "InputTypeForHTMLPortal");
                    comboEditor.ClickOnDropDownButton();
                    comboEditor.SelectItem("Form Component");
                    var comboEditor1 = editDialog.PropertyGrid.GetEditorByDataPath<ComboEditor>("Input Data", "FormDataNameForHtmlPortal");
                    FrameworkUnitTestAssertion.Assert(comboEditor1.Validation.HasValidationWithMessage("Form Data Name must be supplied"), "Fail: Expected validation is not displayed on 'Form Data Name' editor when adding data flow and no value is selected.");
                    comboEditor1.ClickOnDropDownButton();
                    comboEditor1.SelectItem("InputTextbox");

                    FrameworkUnitTestAssertion.Assert(comboEditor1.Validation.WaitUntilAllValidationsGone(5), "Fail: Validation is still displayed on 'Form Data Name' editor after passing value to it when adding data flow.");
                    // Close 'Edit Flow Input' dialog
                    editDialog.IsColumnPropertyEditorDialog = true;
                    editDialog.SubmitValueOnPropertyGrid();
                    FrameworkUnitTestAssertion.Assert(editDialog.PropertyGrid.IsPropertyGridClosed(), "Fail: 'Edit Flow Input' dialog does not get closed, after clicking on its OK button. ");
                    // Once the input dialog is closed, the outer 'Add Data Flows' dialog must have
                    // no grid-wide validations left before it is submitted.
                    gridDialog.PropertyGrid.WaitUntilAllGlobalValidationsGone();
                    // Close 'Add Data Flow' dialog.
                    gridDialog.IsColumnPropertyEditorDialog = true;
                    gridDialog.SubmitValueOnPropertyGrid();
                    FrameworkUnitTestAssertion.Assert(gridDialog.PropertyGrid.IsPropertyGridClosed(), "Fail: 'Edit Flow Input' dialog does not get closed, after clicking on its OK button. ");
                    // The side bar properties and the 'Data Flows' editor are fetched again after
                    // the dialog closes, and the list must reach one item.
                    rightSideBarProperty = FormDesigner.RightSideBar.Properties;
                    linkedArray = rightSideBarProperty.GetEditorByDataLabel<LinkArrayEditor>("Data Flows");
                    FrameworkUnitTestAssertion.Assert(linkedArray.MatchItemCountWithWait(1), String.Format("Fail: Data flow does not added. Expected count is '1' and actual is '{0}'.", linkedArray.GetItemCount()));
                    // The visibility rule repeats the data-flow pattern under 'Rule Data' and
                    // 'Behavior': set the name, switch 'Run At Startup' on, pick the rule, refresh
                    // the inputs, map the single input to 'VisibilityRuleTextbox', then choose the
                    // controls the rule applies to.
                    var linkArrayEditor = rightSideBarProperty.GetEditorByDataLabel<LinkArrayEditor>("Visibility Rules");
                    linkArrayEditor.Add();

                    gridDialog = new PropertyGridDialog(FormDesigner, "Add Visibility Rules", true, true);
                    var stringEditor1 = gridDialog.PropertyGrid.GetEditorByDataPath<StringEditor>("Rule Data", "RuleName");
                    stringEditor1.Text = "Test Visibility Rule";

                    FrameworkUnitTestAssertion.Assert(stringEditor1.Validation.WaitUntilAllValidationsGone(5), "Fail: Validation does not remove from the rule name property.");
                    // editorByLabel1 is reused for the 'RunAtStartup' editor in this new dialog.
                    // Unlike in the data flow, its value is set without a wait-and-check.
                    editorByLabel1 = gridDialog.PropertyGrid.GetEditorByDataPath<BoolEditor>("Behavior", "RunAtStartup");
                    editorByLabel1.HoverOnEditor();
                    editorByLabel1.Value = true;
                    var selectElementRegistrationEditor1 = gridDialog.PropertyGrid.GetEditorByDataPath<SelectElementRegistrationEditor>("Rule Data", "RuleId");
                    selectElementRegistrationEditor1.HoverOnEditor();
                    // Pick visibility rule data flow using pick dialog
                    const string visibilityRuleName = "Validation Rule for Text Box";
                    // The same rule is picked for the visibility, validation and outcome rules, so
                    // it must exist on the server as a rule.
                    selectElementRegistrationEditor1.CreatePickOrEditEntity(EntityAction.Pick, ElementType.Rule, visibilityRuleName);

                    // Picking the existing rule must leave the 'RuleId' editor with no validation
                    // within the wait of 5.
                    FrameworkUnitTestAssertion.Assert(selectElementRegistrationEditor1.Validation.WaitUntilAllValidationsGone(5), "It keeps showing validation on the SelectElementRegistrationEditor even after picking up the valid visibility rule.");

                    // UpdateInput here fills 'RuleInputs'. The wait lambda again stores its last
                    // count check in isInputUpdated and expects exactly one input.
                    updateRuleDataTriggerEditor = gridDialog.PropertyGrid.GetEditorByDataPath<UpdateRuleDataTriggerEditor>("Rule Data", "UpdateRuleDataTrigger");
                    updateRuleDataTriggerEditor.UpdateInput();
                    var linkArrayEditorVisibilityRuleInput = gridDialog.PropertyGrid.GetEditorByDataPath<LinkArrayEditor>("Rule Data", "RuleInputs");

                    FormDesigner.WaitUntil(() =>
                    {
                        isInputUpdated = linkArrayEditorVisibilityRuleInput.GetItemCount() == 1;
                        return isInputUpdated;
                    });
                    FrameworkUnitTestAssertion.Assert(isInputUpdated, "Fail: Visibility rule input does not updated after click on the update input link");

                    linkArrayEditorVisibilityRuleInput.Edit(0);
                    FormDesigner.WaitUntilSpinnerGone();
                    // The rule input dialog is titled 'Edit Rule Inputs' and uses the same 'Input
                    // Data' editors as the flow input. The control mapped here is
                    // 'VisibilityRuleTextbox'.
                    editDialog = new PropertyGridDialog(FormDesigner, "Edit Rule Inputs", true, true);
                    comboEditor = editDialog.PropertyGrid.GetEditorByDataPath<ComboEditor>("Input Data", "InputTypeForHTMLPortal");
                    comboEditor.ClickOnDropDownButton();
                    comboEditor.SelectItem("Form Component");
                    comboEditor1 = editDialog.PropertyGrid.GetEditorByDataPath<ComboEditor>("Input Data", "FormDataNameForHtmlPortal");
                    FrameworkUnitTestAssertion.Assert(comboEditor1.Validation.HasValidationWithMessage("Form Data Name must be supplied"), "Fail: Expected validation is not displayed on 'Form Data Name' editor when adding visibility rule and no value is selected.");
                    comboEditor1.ClickOnDropDownButton();
                    comboEditor1.SelectItem("VisibilityRuleTextbox");
                    FrameworkUnitTestAssertion.Assert(comboEditor1.Validation.WaitUntilAllValidationsGone(5), "Fail: Validation is still displayed on 'Form Data Name' editor after passing value to it when adding visibility rule.");
                    // Close 'Edit Rule Inputs' dialog
                    editDialog.IsColumnPropertyEditorDialog = true;
                    editDialog.SubmitValueOnPropertyGrid();
                    FrameworkUnitTestAssertion.Assert(editDialog.PropertyGrid.IsPropertyGridClosed(), "Fail: 'Edit Flow Input' dialog does not get closed, after clicking on its OK button. ");

                    // 'ApplyToControlsForHTMLPortal' is a check list. Toggling 'VisibiltyLabel'
                    // once selects it, and the selection is then compared with a one-item list.
                    var checkListEditor = gridDialog.PropertyGrid.GetEditorByDataPath<CheckListEditor>("Behavior", "ApplyToControlsForHTMLPortal");
                    checkListEditor.ToggleSelectionOfItem("VisibiltyLabel");
                    checkListEditor.AssertSelectedItems(new[] { "VisibiltyLabel" });
                    gridDialog.IsColumnPropertyEditorDialog = true;
                    gridDialog.SubmitValueOnPropertyGrid();
                    FrameworkUnitTestAssertion.Assert(gridDialog.PropertyGrid.IsPropertyGridClosed(), "Fail: 'Edit Flow Input' dialog does not get closed, after clicking on its OK button.");
                    // After the submit, 'Visibility Rules' is read through a fresh side-bar lookup
                    // and must hold one item.
                    rightSideBarProperty = FormDesigner.RightSideBar.Properties;
                    linkArrayEditor = rightSideBarProperty.GetEditorByDataLabel<LinkArrayEditor>("Visibility Rules");
                    FrameworkUnitTestAssertion.Assert(linkArrayEditor.MatchItemCountWithWait(1), String.Format("Fail: Visibility rules does not added. Expected count is '1' and actual is '{0}'.", linkArrayEditor.GetItemCount()));
                    // The validation rule uses different category names: 'Validation Setup' for
                    // the name, the rule and the inputs, 'Rule Execution' for 'ProcessOnFormShow',
                    // and 'Rule Data' for the controls it applies to. It picks the same rule as
                    // the visibility rule.
                    var linkArrayEditor1 = rightSideBarProperty.GetEditorByDataLabel<LinkArrayEditor>("Validation Rules");
                    linkArrayEditor1.Add();

                    gridDialog = new PropertyGridDialog(FormDesigner, "Add Validation Rules", true, true);
                    var stringEditor2 = gridDialog.PropertyGrid.GetEditorByDataPath<StringEditor>("Validation Setup", "RuleName");
                    stringEditor2.Text = "Test Validation Rule";

                    FrameworkUnitTestAssertion.Assert(stringEditor2.Validation.WaitUntilAllValidationsGone(5), "Fail: Validation does not remove from the rule name property.");
                    editorByLabel1 = gridDialog.PropertyGrid.GetEditorByDataPath<BoolEditor>("Rule Execution", "ProcessOnFormShow");
                    editorByLabel1.HoverOnEditor();
                    editorByLabel1.Value = true;
                    selectElementRegistrationEditor1 = gridDialog.PropertyGrid.GetEditorByDataPath<SelectElementRegistrationEditor>("Validation Setup", "RuleId");
                    selectElementRegistrationEditor1.HoverOnEditor();
                    // Pick validation rule flow using pick dialog
                    selectElementRegistrationEditor1.CreatePickOrEditEntity(EntityAction.Pick, ElementType.Rule, visibilityRuleName);
                    // The pick is confirmed by the rule's display name, the same text held in
                    // visibilityRuleName.
                    FrameworkUnitTestAssertion.Assert(selectElementRegistrationEditor1.MatchSelectedEntityWithWait("Validation Rule for Text Box"), "Fail: Not getting expected entity as selected on selectElementRegistration editor, expected '" + visibilityRuleName + "' as selected but getting '" + selectElementRegistrationEditor1.SelectedEntity + "'.");
                    updateRuleDataTriggerEditor.WaitUntilSpinnerGone();

                    FrameworkUnitTestAssertion.Assert(selectElementRegistrationEditor1.Validation.WaitUntilAllValidationsGone(5), "It keeps showing validation on the SelectElementRegistrationEditor even after picking up the valid validation rule.");

                    // Rule inputs here live under 'Inputs' rather than 'RuleInputs'. After
                    // UpdateInput exactly one input is expected, and it is mapped to
                    // 'ValidationRuleTextbox'.
                    updateRuleDataTriggerEditor = gridDialog.PropertyGrid.GetEditorByDataPath<UpdateRuleDataTriggerEditor>("Validation Setup", "UpdateRuleDataTrigger");
                    updateRuleDataTriggerEditor.UpdateInput();
                    var linkArrayEditorValidationRuleInput = gridDialog.PropertyGrid.GetEditorByDataPath<LinkArrayEditor>("Validation Setup", "Inputs");
                    FormDesigner.WaitUntil(() =>
                    {
                        isInputUpdated = linkArrayEditorValidationRuleInput.GetItemCount() == 1;
                        return isInputUpdated;
                    });
                    FrameworkUnitTestAssertion.Assert(isInputUpdated, "Fail: Validation rule input does not updated after click on the update input link");

                    linkArrayEditorValidationRuleInput.Edit(0);
                    FormDesigner.WaitUntilSpinnerGone();
                    editDialog = new PropertyGridDialog(FormDesigner, "Edit Rule Inputs", true, true);
                    comboEditor = editDialog.PropertyGrid.GetEditorByDataPath<ComboEditor>("Input Data", "InputTypeForHTMLPortal");
                    comboEditor.ClickOnDropDownButton();
                    comboEditor.SelectItem("Form Component");
                    comboEditor1 = editDialog.PropertyGrid.GetEditorByDataPath<ComboEditor>("Input Data", "FormDataNameForHtmlPortal");
                    FrameworkUnitTestAssertion.Assert(comboEditor1.Validation.HasValidationWithMessage("Form Data Name must be supplied"), "Fail: Expected validation is not displayed on 'Form Data Name' editor when adding validation rule and no value is selected.");
                    comboEditor1.ClickOnDropDownButton();
                    comboEditor1.SelectItem("ValidationRuleTextbox");
                    FrameworkUnitTestAssertion.Assert(comboEditor1.Validation.WaitUntilAllValidationsGone(5), "Fail: Validation is still displayed on 'Form Data Name' editor after passing value to it when adding validation rule.");
                    // Close 'Edit Rule Inputs' dialog
                    editDialog.IsColumnPropertyEditorDialog = true;
                    editDialog.SubmitValueOnPropertyGrid();
                    FrameworkUnitTestAssertion.Assert(editDialog.PropertyGrid.IsPropertyGridClosed(), "Fail: 'Edit Rule Input' dialog does not get closed, after clicking on its ok button. ");

                    checkListEditor = gridDialog.PropertyGrid.GetEditorByDataPath<CheckListEditor>("Rule Data", "ApplyToControlsForHTMLPortal");
                    checkListEditor.HoverOnEditor();
                    // Check-list items for this rule carry the control type in brackets, so the
                    // item text is 'ValidationRuleTextbox [TextBox]' and not the bare name used in
                    // the input combo.
                    checkListEditor.ToggleSelectionOfItem("ValidationRuleTextbox [TextBox]");
                    checkListEditor.AssertSelectedItems(new[] { "ValidationRuleTextbox [TextBox]" });
                    // Close 'Add Validation Rule' dialog.
                    gridDialog.IsColumnPropertyEditorDialog = true;
                    gridDialog.SubmitValueOnPropertyGrid();
                    FrameworkUnitTestAssertion.Assert(gridDialog.PropertyGrid.IsPropertyGridClosed(), "Fail: 'Edit Flow Input' dialog does not get closed, after clicking on its OK button. ");
                    rightSideBarProperty = FormDesigner.RightSideBar.Properties;
                    linkArrayEditor1 = rightSideBarProperty.GetEditorByDataLabel<LinkArrayEditor>("Validation Rules");

                    FrameworkUnitTestAssertion.Assert(linkArrayEditor1.MatchItemCountWithWait(1), String.Format("Fail: Validation rule does not added. Expected count is '1' and actual is '{0}'.", linkArrayEditor1.GetItemCount()));

                    // The outcome rule is two levels deep. 'Add Outcome Rules' takes a group name
                    // and an outcome path, and its 'Rules' link array opens a second dialog, 'Add
                    // Rules', where the rule itself is picked and its input mapped. The inner
                    // dialog is submitted before the outer dialog's triggers are set.
                    var linkArrayEditor2 = rightSideBarProperty.GetEditorByDataLabel<LinkArrayEditor>("Outcome Rules");
                    linkArrayEditor2.HoverOnEditor();
                    linkArrayEditor2.Add();

                    gridDialog = new PropertyGridDialog(FormDesigner, "Add Outcome Rules", true, true);
                    var stringEditor3 = gridDialog.PropertyGrid.GetEditorByDataPath<StringEditor>("Rule Data", "GroupName");
                    stringEditor3.Text = "Test Outcome Rule";

                    FrameworkUnitTestAssertion.Assert(stringEditor3.Validation.WaitUntilAllValidationsGone(5), "Fail: Validation does not remove from the outcome rule name property.");
                    // 'OutcomePath' is set to 'Button'. Like the group name, it must be free of
                    // validation within the wait of 5.
                    var stringEditor4 = gridDialog.PropertyGrid.GetEditorByDataPath<StringEditor>("Rule Data", "OutcomePath");
                    stringEditor4.Text = "Button";
                    FrameworkUnitTestAssertion.Assert(stringEditor4.Validation.WaitUntilAllValidationsGone(5), "Fail: Validation does not remove from the outcome path property.");
                    var linkArrayEditor3 = gridDialog.PropertyGrid.GetEditorByDataPath<LinkArrayEditor>("Rule Data", "Rules");
                    linkArrayEditor3.HoverOnEditor();
                    linkArrayEditor3.Add();

                    // propertyGridDialog wraps the inner 'Add Rules' dialog. gridDialog still
                    // refers to the outer outcome-rule dialog and is used again once the inner
                    // dialog is closed.
                    var propertyGridDialog = new PropertyGridDialog(FormDesigner, "Add Rules", true, true);
                    var stringEditor5 = propertyGridDialog.PropertyGrid.GetEditorByDataPath<StringEditor>("Rule Data", "RuleName");
                    stringEditor5.Text = "Test Outcome Rule";

                    FrameworkUnitTestAssertion.Assert(stringEditor5.Validation.WaitUntilAllValidationsGone(5), "Fail: Validation does not remove from the outcome rule name property.");
                    // Pick outcome rule data flow using pick dialog
                    selectElementRegistrationEditor = propertyGridDialog.PropertyGrid.GetEditorByDataPath<SelectElementRegistrationEditor>("Rule Data", "RuleId");
                    // The same rule is picked a third time. The inner dialog then refreshes its
                    // 'Inputs' list and expects exactly one item.
                    selectElementRegistrationEditor.CreatePickOrEditEntity(EntityAction.Pick, ElementType.Rule, visibilityRuleName);
                    FrameworkUnitTestAssertion.Assert(selectElementRegistrationEditor.MatchSelectedEntityWithWait("Validation Rule for Text Box"), "Fail: Not getting expected entity as selected on selectElementRegistration editor, expected '" + visibilityRuleName + "' as selected but getting '" + selectElementRegistrationEditor.SelectedEntity + "'.");
                    updateRuleDataTriggerEditor.WaitUntilSpinnerGone();
                    updateRuleDataTriggerEditor = propertyGridDialog.PropertyGrid.GetEditorByDataPath<UpdateRuleDataTriggerEditor>("Rule Data", "UpdateRuleDataTrigger");
                    updateRuleDataTriggerEditor.UpdateInput();
                    var linkArrayEditorOutcomeRuleInput = propertyGridDialog.PropertyGrid.GetEditorByDataPath<LinkArrayEditor>("Rule Data", "Inputs");
                    FormDesigner.WaitUntil(() =>
                    {
                        isInputUpdated = linkArrayEditorOutcomeRuleInput.GetItemCount() == 1;
                        return isInputUpdated;
                    });
                    FrameworkUnitTestAssertion.Assert(isInputUpdated, "Fail: Outcome rule input does not updated after click on the update input link");

                    linkArrayEditorOutcomeRuleInput.Edit(0);
                    FormDesigner.WaitUntilSpinnerGone();
                    // The input dialog here is titled 'Edit Inputs', and its single input is
                    // mapped to 'OutcomeRuleTextbox'.
                    var editDialog1 = new PropertyGridDialog(FormDesigner, "Edit Inputs", true, true);
                    comboEditor = editDialog1.PropertyGrid.GetEditorByDataPath<ComboEditor>("Input Data", "InputTypeForHTMLPortal");
                    comboEditor.ClickOnDropDownButton();
                    comboEditor.SelectItem("Form Component");
                    comboEditor1 = editDialog1.PropertyGrid.GetEditorByDataPath<ComboEditor>("Input Data", "FormDataNameForHtmlPortal");

                    FrameworkUnitTestAssertion.Assert(comboEditor1.Validation.HasValidationWithMessage("Form Data Name must be supplied"), "Fail: Expected validation is not displayed on 'Form Data Name' editor when adding outcome rule no value is selected.");
                    comboEditor1.ClickOnDropDownButton();
                    comboEditor1.SelectItem("OutcomeRuleTextbox");
                    FrameworkUnitTestAssertion.Assert(comboEditor1.Validation.WaitUntilAllValidationsGone(5), "Fail: Validation is still displayed on 'Form Data Name' editor after passing value to it when adding outcome rule.");
                    editDialog1.IsColumnPropertyEditorDialog = true;
                    editDialog1.SubmitValueOnPropertyGrid();
                    FrameworkUnitTestAssertion.Assert(editDialog1.PropertyGrid.IsPropertyGridClosed(), "Fail: 'Edit Input' dialog does not get closed, after clicking on its OK button. ");
                    // After the input dialog closes, the inner dialog's 'Inputs' link array must
                    // have no validations left.
                    FrameworkUnitTestAssertion.Assert(linkArrayEditorOutcomeRuleInput.Validation.WaitUntilAllValidationsGone(5), "Fail: Validation is still displayed on 'outcomeRuleInput'");


                    propertyGridDialog.IsColumnPropertyEditorDialog = true;
                    propertyGridDialog.SubmitValueOnPropertyGrid();
                    FrameworkUnitTestAssertion.Assert(propertyGridDialog.PropertyGrid.IsPropertyGridClosed(), "Fail: 'Edit Rule' dialog does not get closed, after clicking on its OK button. ");

                    // Triggers are chosen on the outer dialog. Each item pairs a control with an
                    // event, here the value change of 'OutcomeRuleTextbox'.
                    var checkListEditor1 = gridDialog.PropertyGrid.GetEditorByDataPath<CheckListEditor>("Rule Data", "TriggersForHTMLPortal");
                    checkListEditor1.HoverOnEditor();
                    checkListEditor1.ToggleSelectionOfItem("OutcomeRuleTextbox [TextBox] : Value Changed");
                    checkListEditor1.AssertSelectedItems(new[] { "OutcomeRuleTextbox [TextBox] : Value Changed" });
                    gridDialog.IsColumnPropertyEditorDialog = true;
                    gridDialog.SubmitValueOnPropertyGrid();
                    FrameworkUnitTestAssertion.Assert(gridDialog.PropertyGrid.IsPropertyGridClosed(), "Fail: 'Add Outcome Rule' dialog does not get closed, after clicking on its OK button. ");
                    FrameworkUnitTestAssertion.Assert(gridDialog.PropertyGrid.IsPropertyGridClosed(), "Fail: 'Outcome Rule Dialog' dialog does not get closed, after clicking on its OK button. ");
                    rightSideBarProperty = FormDesigner.RightSideBar.Properties;
                    linkArrayEditor2 = rightSideBarProperty.GetEditorByDataLabel<LinkArrayEditor>("Outcome Rules");
                    FrameworkUnitTestAssertion.Assert(linkArrayEditor2.MatchItemCountWithWait(1), String.Format("Fail: Outcome rule does not added. Expected count is '1' and actual is '{0}'.", linkArrayEditor2.GetItemCount()));
                    // A key trigger is added from 'KeyTriggers' under 'Triggers', with type
                    // 'GoToControl', shortcut key 'g' and 'Button' as the control to focus.
                    // ClickOnDropDownButton returns an object with SelectItem, so the two calls
                    // are chained.
                    var linkArrayEditor6 = rightSideBarProperty.GetEditorByDataPath<LinkArrayEditor>("Triggers", "KeyTriggers");
                    linkArrayEditor6.HoverOnEditor();
                    linkArrayEditor6.Add();

                    var propertyGridDialog1 = new PropertyGridDialog(FormDesigner, "Add Key Triggers", true, true);
                    var comboEditor2 = propertyGridDialog1.PropertyGrid.GetEditorByDataPath<ComboEditor>("[Settings]", "TriggerType");
                    comboEditor2.ClickOnDropDownButton().SelectItem("GoToControl");
                    var shortcutEditor = propertyGridDialog1.PropertyGrid.GetEditorByDataPath<ShortcutEditor>("[Settings]", "ShortcutKey");
                    shortcutEditor.Text = "g";
                    var comboEditor3 = propertyGridDialog1.PropertyGrid.GetEditorByDataPath<ComboEditor>("[Settings]", "ControlToFocus");
                    comboEditor3.ClickOnDropDownButton().SelectItem("Button");
                    propertyGridDialog1.IsColumnPropertyEditorDialog = true;
                    propertyGridDialog1.SubmitValueOnPropertyGrid();
                    propertyGridDialog1.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(propertyGridDialog1.PropertyGrid.IsPropertyGridClosed(), "Fail: 'Add Key Triggers' dialog does not get closed, after clicking on its OK button.");
                    // OverrideValidationsSettings is switched on first. The 'Validation Style'
                    // editors are reached by a three-part path, and the side bar's spinner is
                    // waited for after each combo change.
                    var boolEditor2 = rightSideBarProperty.GetEditorByDataPath<BoolEditor>("Form Validations", "OverrideValidationsSettings");
                    boolEditor2.Value = true;
                    var comboEditor4 = rightSideBarProperty.GetEditorByDataPath<ComboEditor>("Form Validations", "Validation Style", "OutlineType");
                    comboEditor4.ClickOnDropDownButton().SelectItem("Underline");
                    rightSideBarProperty.WaitUntilSpinnerGone();
                    var comboEditor5 = rightSideBarProperty.GetEditorByDataPath<ComboEditor>("Form Validations", "Validation Style", "DisplayType");
                    comboEditor5.ClickOnDropDownButton().SelectItem("Icon");
                    rightSideBarProperty.WaitUntilSpinnerGone();

                    // Each of the six colours goes through the same steps: open the editor's
                    // picker, wrap the 'Pick Color' dialog, enter a hex value, check that the
                    // dialog shows it as rgba, then pick it. The expected value is a plain
                    // hex-to-decimal conversion; for example, #98BAFF gives 0x98 = 152, 0xBA = 186
                    // and 0xFF = 255, with an alpha of 1.
                    var colorEditor1 = rightSideBarProperty.GetEditorByDataPath<ColorEditor>("Form Validations", "Break", "BreakBackgroundColor");
                    colorEditor1.Pick();
                    var colorPickerDialog2 = new ColorPickerDialog(FormDesigner, "Pick Color");
                    colorPickerDialog2.PickColor("#98BAFF");
                    colorPickerDialog2.AssertCurrentColor("rgba(152, 186, 255, 1)");
                    colorPickerDialog2.Pick();
                    colorPickerDialog2.WaitUntilSpinnerGone();
                    var colorEditor2 = rightSideBarProperty.GetEditorByDataPath<ColorEditor>("Form Validations", "Break", "BreakBorderColor");
                    colorEditor2.Pick();
                    var colorPickerDialog3 = new ColorPickerDialog(FormDesigner, "Pick Color");
                    colorPickerDialog3.PickColor("#FF0000");
                    colorPickerDialog3.AssertCurrentColor("rgba(255, 0, 0, 1)");
                    colorPickerDialog3.Pick();
                    colorPickerDialog3.WaitUntilSpinnerGone();

                    var colorEditor3 = rightSideBarProperty.GetEditorByDataPath<ColorEditor>("Form Validations", "Warning", "WarningBackgroundColor");
                    colorEditor3.Pick();
                    var colorPickerDialog4 = new ColorPickerDialog(FormDesigner, "Pick Color");
                    colorPickerDialog4.PickColor("#FFFFCC");
                    colorPickerDialog4.AssertCurrentColor("rgba(255, 255, 204, 1)");
                    colorPickerDialog4.Pick();
                    colorPickerDialog4.WaitUntilSpinnerGone();
                    var colorEditor4 = rightSideBarProperty.GetEditorByDataPath<ColorEditor>("Form Validations", "Warning", "WarningBorderColor");
                    colorEditor4.Pick();
                    var colorPickerDialog5 = new ColorPickerDialog(FormDesigner, "Pick Color");
                    colorPickerDialog5.PickColor("#AB74D5");
                    colorPickerDialog5.AssertCurrentColor("rgba(171, 116, 213, 1)");
                    colorPickerDialog5.Pick();
                    colorPickerDialog5.WaitUntilSpinnerGone();

                    // DisplayNoIssueValidation is switched on before the two 'No Issue' colours
                    // are picked.
                    var boolEditor3 = rightSideBarProperty.GetEditorByDataPath<BoolEditor>("Form Validations", "No Issue", "DisplayNoIssueValidation");
                    boolEditor3.Value = true;
                    var colorEditor5 = rightSideBarProperty.GetEditorByDataPath<ColorEditor>("Form Validations", "No Issue", "NoIssueBackgroundColor");
                    colorEditor5.Pick();
                    var colorPickerDialog6 = new ColorPickerDialog(FormDesigner, "Pick Color");
                    colorPickerDialog6.PickColor("#FFFF00");
                    colorPickerDialog6.AssertCurrentColor("rgba(255, 255, 0, 1)");
                    colorPickerDialog6.Pick();
                    colorPickerDialog6.WaitUntilSpinnerGone();
                    var colorEditor6 = rightSideBarProperty.GetEditorByDataPath<ColorEditor>("Form Validations", "No Issue", "NoIssueBorderColor");
                    colorEditor6.Pick();
                    var colorPickerDialog7 = new ColorPickerDialog(FormDesigner, "Pick Color");
                    colorPickerDialog7.PickColor("#00843C");
                    colorPickerDialog7.AssertCurrentColor("rgba(0, 132, 60, 1)");
                    colorPickerDialog7.Pick();
                    colorPickerDialog7.WaitUntilSpinnerGone();

                    // Opens the Explorer in the left side bar and selects the 'Label' node. The
                    // right side bar then loads that control's properties, and the code waits for
                    // the load before reading them.
                    FormDesigner.LeftSideBar.Toggle(LeftSideToggler.Explorer);
                    Explorer explorer = FormDesigner.LeftSideBar.Explorer;
                    explorer.NodeTree.Click("Label");
                    FormDesigner.RightSideBar.WaitForLoading();
                    // The label's 'Data Name' editor must offer 'Pick From Data'. In the dialog
                    // that opens, the 'Flow: out' node is picked, and the dialog must close
                    // afterwards.
                    var editor = FormDesigner.RightSideBar.Properties.GetEditorByDataLabel<FormDataPickerEditor>("Data Name");
                    FrameworkUnitTestAssertion.Assert(editor.HasPickFromData, "Fail: 'Pick From Data' is not displayed for the 'Label'");
                    editor.ClickOnPickFromData();
                    var pickFromDataDialog = new PickFromDataDialog(FormDesigner);
                    pickFromDataDialog.TreeView.Click("Flow: out");
                    pickFromDataDialog.Pick();
                    FrameworkUnitTestAssertion.Assert(pickFromDataDialog.IsDialogClosed(), "Fail: 'Pick Data' dialog does not get closed when clicked on its 'Pick' button.");
                    FormDesigner.RightSideBar.WaitForLoading();
                    // Closing the designer header brings up the 'Save Form' dialog. The save and
                    // the spinner wait both happen before the stored configuration is read, so the
                    // read sees the saved form.
                    FormDesigner.Header.Close();
                    // Save form
                    var relativeFormDialog = new ElementRegistrationDialog(FormDesigner, "Save Form");
                    relativeFormDialog.Save();
                    FormDesigner.WaitUntilSpinnerGone();
                    // The form's stored bytes are fetched by FORM_SURFACE_PROPERTIES_TEST_FORM_ID
                    // with the user context taken at the start, then parsed into a FormSurface.
                    // From this point on, the finally block resets that surface.
                    var formSurfaceBytes = ConfigurationStorageService.Instance.GetConfigurationData(userContext, FORM_SURFACE_PROPERTIES_TEST_FORM_ID);
                    formSurface = FormSurfaceHelpers.ReadSurface(formSurfaceBytes, FORM_SURFACE_PROPERTIES_TEST_FORM_ID);

                    // AssertDataFlowAndRulesExecution runs on the same driver after formSurface
                    // has been set, so a failure inside it still leads to the reset below.
                    AssertDataFlowAndRulesExecution(driver);
                }
                finally
                {
                    // Runs whether the scenario passed or failed, but only once the saved surface
                    // has been read. An earlier failure leaves formSurface null, and nothing is
                    // written back.
                    if (formSurface != null)
                    {
                        // Reset formsurface properties
                        formSurface.DataFlows = null;
                        // The four lists are set to null together: data flows, custom rules,
                        // visibility rules and outcome rule groups.
                        formSurface.CustomRules = null;
                        formSurface.VisibilityRules = null;
                        formSurface.OutcomeRuleGroups = null;
                        // The form's ElementRegistration is fetched through the ORM by the
                        // surface's RegistrationId, and SaveSurface then writes the cleared
                        // surface back under that registration.
                        ElementRegistration relativeForm = new ORM<ElementRegistration>().Fetch(formSurface.RegistrationId);
                        FormSurfaceHelpers.SaveSurface(formSurface, relativeForm);
                    }
                }
            }));
        }
        #endregion
    }
}
