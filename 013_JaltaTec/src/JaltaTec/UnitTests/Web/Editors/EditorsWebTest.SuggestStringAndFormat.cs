/*
 * Drives a browser through editor widgets in flow, form and report designers and in property-grid
 * dialogs, and asserts what each widget shows after it is used. Each test hands a lambda to
 * WebTestRunner.RunTest, which supplies the Selenium driver that every page model is built on.
 * Page-model objects wrap one rendered dialog or editor, so the tests build new ones or look
 * editors up again after any step that opens, closes or reloads a dialog. The suggest-string and
 * string-format tests create stored records and remove them in finally blocks, which run whether
 * or not an assertion fails. The other two tests open existing designer entities by id strings.
 */
using JaltaTec.UnitTests.Web.Designers.Flow;
using JaltaTec.UnitTests.Web.PageModels;
using JaltaTec.UnitTests.Web.PageModels.Designer;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;
using Decisions.UnitTests.Web.Designers.InputDataDesigner;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Flow.SystemConstants;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;
using OpenQA.Selenium.Support.UI;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using EntityAction = JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors.EntityAction;

namespace JaltaTec.UnitTests.Web.Editors
{
    public partial class EditorsWebTest : BaseUnitTest
    {
        #region Workflow Flow Editors

        /// <summary>
        /// Goes through the whole life of a suggestion list on a constant-mapped flow input: define
        /// a list, pick values from it, add a typed value to it, replace its values, unhook it,
        /// pick it again, then save the flow and check that the chosen constant is still there
        /// after reopening.
        /// </summary>
        [Test]
        public void SuggestStringEditorTest()
        {
            // Both ids are declared outside the try so the finally block can use them for cleanup.
            // Each stays null until the step that creates its record has run.
            string flowId = null;
            string suggestionListId = null;
            // One ORM instance serves the lookup of the new list's id after Define and the
            // deletion in the finally block.
            ORM<SuggestedValueList> valueListORM = new ORM<SuggestedValueList>();
            WebTestRunner.RunTest(driver =>
            {
                try
                {
                    // Creates and opens a new flow. The flowId it returns is used to reopen the
                    // flow after saving and to delete it at the end.
                    CreateNewFlowAndOpenItsDesigner(driver, "d97880f6-7f36-11e6-89d2-a9a21ea24109", "SuggestStringEditorTestFlow", out flowId, out HomePage homePage,
                        out FlowDesignerPage flowDesignerPage);
                    DataDesignerPage dataDesignerPage = flowDesignerPage.OpenInputDataDesigner();
                    // Adds one input row. Later steps find its editors by the data label "Suggest
                    // String Editor Test" and read its mapping as row 0.
                    dataDesignerPage.ListView.AddRow("SuggestStringEditorTest");

                    // Select constant mapping type for input on input data definitions dialog
                    PropertyGridDialog propertyGridDialog = dataDesignerPage.ListView.EditInputMapping();
                    // Set on this dialog before the first wait, and set again when the dialog is
                    // rebuilt after the flow is reopened.
                    propertyGridDialog.IsColumnPropertyEditorDialog = true;
                    propertyGridDialog.WaitUntilSpinnerGone();
                    MappingTypeSelectorEditor mappingTypeSelectorEditor = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<MappingTypeSelectorEditor>("Suggest String Editor Test");
                    mappingTypeSelectorEditor.SelectMappingType(MappingType.Constant);
                    // Waits for the grid to settle after the mapping change, so the read-back and
                    // the editor lookups below see the Constant state.
                    propertyGridDialog.WaitUntilSpinnerGone();
                    string selectedMappingType = mappingTypeSelectorEditor.SelectedMappingType;
                    FrameworkUnitTestAssertion.Assert(selectedMappingType == "Constant", $"Fail: Not getting 'Constant' as selected mapping type for input on" +
                        $" 'MappingTypeSelector' Editor after selecting it, getting selected mapping type as '{selectedMappingType}'.");
                    // The suggest-string editor is checked only after Constant is chosen, because
                    // the assertion message ties its display to that mapping type.
                    FrameworkUnitTestAssertion.Assert(propertyGridDialog.PropertyGrid.HasEditorByDataLabel("Suggest String Editor Test"),
                        "Fail: 'SuggestString' editor is not displayed on InputPopLayer after selecting 'Constant' as mapping type.");
                    SuggestStringEditor suggestStringEditor = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<SuggestStringEditor>("Suggest String Editor Test");

                    // Testing selecting suggestion list for editor
                    suggestStringEditor.AddSuggestionList();
                    // AddSuggestionList opens the Pick Or Define dialog, so the page model is
                    // built only after that call.
                    PickOrDefineDialog pickOrDefineDialog = new PickOrDefineDialog(homePage);
                    StringArrayEditor stringArrayEditor = pickOrDefineDialog.Define.PropertyGrid.GetEditorByDataLabel<StringArrayEditor>("Values");
                    string[] suggestionValues = new string[] { "Low", "Medium", "High" };
                    // Writes the array and reads it back. SequenceEqual checks that the order is
                    // kept as well as the values.
                    stringArrayEditor.Text = suggestionValues;
                    string[] availableValues = stringArrayEditor.Text;
                    FrameworkUnitTestAssertion.Assert(availableValues.SequenceEqual(suggestionValues), "Fail: 'Values' string array editor does not has " +
                        $"entered value in sequence, expected values as '{string.Join(", ", suggestionValues)}' but getting '{string.Join(", ", availableValues)}'.");

                    StringEditor stringEditor = pickOrDefineDialog.Define.PropertyGrid.GetEditorByDataLabel<StringEditor>("Attach To List");
                    // "TestList" is the key used later: it is matched against entity_name to find
                    // the stored list, it appears in the add-to-list prompt, and it is the entry
                    // chosen in the Pick tab.
                    stringEditor.Text = "TestList";
                    BoolEditor validateEditor = pickOrDefineDialog.Define.PropertyGrid.GetEditorByDataLabel<BoolEditor>("Suggest Add New Value");
                    // Turning Suggest Add New Value on is what makes the add-to-list prompt appear
                    // once a value outside the list is typed.
                    validateEditor.Value = true;
                    pickOrDefineDialog.Define.ClickOnDefineButton();
                    FrameworkUnitTestAssertion.Assert(pickOrDefineDialog.IsDialogClosed(), "Fail: 'Pick Or Define' dialog doesn't get closed when clicked on 'Define' button.");
                    propertyGridDialog.WaitUntilSpinnerGone();
                    // The list exists in the database only after Define, so its id is looked up
                    // here by name for the cleanup in the finally block.
                    suggestionListId = valueListORM.Fetch(new FieldWhereCondition("entity_name", QueryMatchType.Equals, "TestList")).FirstOrDefault().GetEntityId();
                    // The editor is looked up again because defining a list changes the grid, and
                    // the earlier reference belongs to the old render.
                    suggestStringEditor = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<SuggestStringEditor>("Suggest String Editor Test");
                    suggestStringEditor.ComboBox.ClickOnArrowIcon();
                    FrameworkUnitTestAssertion.Assert(suggestStringEditor.ComboBox.IsListDisplayed(5), "Fail: suggestion list doesn't get open after" +
                        " clicking on its cross icon on SuggestStringEditor.");
                    int count = suggestStringEditor.ComboBox.ItemCount;
                    // Three items are expected, matching the three values Low, Medium and High
                    // defined above.
                    FrameworkUnitTestAssertion.Assert(count == 3, $"Fail: Suggestion list does not have expected number of values on SuggestStringEditor, expected '3' but getting '{count}'");
                    FrameworkUnitTestAssertion.Assert(suggestStringEditor.ComboBox.HasItem("Medium"), "Fail: 'Medium' is not present under opened suggestion list on SuggestStringEditor.");
                    suggestStringEditor.ComboBox.SelectItem("Medium");
                    string selectedValue = suggestStringEditor.ComboBox.Value;
                    FrameworkUnitTestAssertion.Assert(selectedValue == "Medium", $"Fail: Not getting 'Medium' as selected on 'SuggestStringEditor' after selecting it from suggestion list, " +
                        $"getting selected item as '{selectedValue}'");
                    // Clears the selection before typing a value that is not in the list. That
                    // value drives the add-to-list prompt tested next.
                    suggestStringEditor.ComboBox.ClickOnCrossIcon();
                    suggestStringEditor.ComboBox.Value = "Urgent";
                    selectedValue = suggestStringEditor.ComboBox.Value;
                    FrameworkUnitTestAssertion.Assert(suggestStringEditor.ComboBox.Value == "Urgent", "Fail: Not getting expected value under suggestStringEditor input when after entering it, " +
                        $"expected value as 'Urgent' but getting '{selectedValue}'.");

                    // Testing suggest add new value
                    mappingTypeSelectorEditor = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<MappingTypeSelectorEditor>("Suggest String Editor Test");
                    // Opening the list after typing "Urgent" should bring up the prompt. The
                    // argument true tells IsAddValueToListDialogDisplayed to expect the dialog to
                    // be shown.
                    suggestStringEditor.ComboBox.ClickOnArrowIcon();
                    FrameworkUnitTestAssertion.Assert(suggestStringEditor.IsAddValueToListDialogDisplayed(true), "Fail: 'Suggestion' dialog for adding value to list is not displayed on suggestStringEditor, after passing values as true to 'Suggest Add New Value' property.");
                    ButtonConfirmationDialog addToListConfirmationDialog = new ButtonConfirmationDialog(homePage, "Add To List", null, "Suggestion");
                    // The expected text combines the typed value "Urgent" with the list name
                    // "TestList".
                    string addToListMessage = "Do you want to add 'Urgent' to the 'TestList' List?";
                    FrameworkUnitTestAssertion.Assert(addToListConfirmationDialog.GetMessage() == addToListMessage, $"Fail: 'Suggestion' dialog does not has expected message, " +
                        $"expected message as '{addToListMessage}' but getting '{addToListConfirmationDialog.GetMessage()}'.");
                    addToListConfirmationDialog.ClickYes();
                    FrameworkUnitTestAssertion.Assert(addToListConfirmationDialog.IsDialogClosed(), "Fail: 'Suggestion' dialog for adding value to list" +
                        " doesn't get closed when clicked on its 'Add To List' button.");
                    suggestStringEditor.ComboBox.ClickOnArrowIcon();
                    FrameworkUnitTestAssertion.Assert(suggestStringEditor.ComboBox.IsListDisplayed(5), "Fail: suggestion list doesn't get open after clicking on its cross icon on SuggestStringEditor.");
                    // Four items means the three defined values plus "Urgent", which was added by
                    // answering Yes.
                    suggestStringEditor.ComboBox.AssertListItemsCount(4, "Fail: Suggestion list does not have expected number of values on SuggestStringEditor after adding a value via 'Suggest Add Value To List' property.");
                    // A second click on the arrow closes the open list before the edit dialog is
                    // opened.
                    suggestStringEditor.ComboBox.ClickOnArrowIcon();

                    // Testing edit existing suggestion list
                    suggestStringEditor.EditSuggestionList();
                    EditSuggestionsDialog editSuggestionsDialog = new EditSuggestionsDialog(homePage);
                    // The old values are cleared first, so the list is replaced rather than
                    // extended. The new-value prompt is also switched off for this edit.
                    editSuggestionsDialog.Values.Clear();
                    editSuggestionsDialog.SuggestAddNewValue.Value = false;
                    // "01" keeps its leading zero so that a later HasItem check shows the values
                    // are kept as text.
                    string[] values = new string[] { "12", "54", "01" };
                    editSuggestionsDialog.Values.Text = values;
                    string[] valuesText = editSuggestionsDialog.Values.Text;
                    FrameworkUnitTestAssertion.Assert(valuesText.SequenceEqual(values), "Fail: 'Values' string array editor does not has entered new values in sequence, expected values as " +
                        $"'{string.Join(", ", values)}' but getting '{string.Join(", ", valuesText)}'.");
                    FrameworkUnitTestAssertion.Assert(editSuggestionsDialog.ListName.Value == "TestList", "Fail: Correct list name is not displayed on 'Edit' suggestions dialog, " +
                        $"expected list name as 'TestList' but getting '{editSuggestionsDialog.ListName.Value}'.");
                    editSuggestionsDialog.Save();
                    FrameworkUnitTestAssertion.Assert(editSuggestionsDialog.IsDialogClosed(), "Fail: 'Edit' suggestions dialog doesn't get closed when clicked on its 'Save' button.");
                    // "97" is not in the new list. With the prompt now off, opening the list must
                    // not show the add-to-list dialog, which the false argument asserts.
                    suggestStringEditor.ComboBox.Clear();
                    suggestStringEditor.ComboBox.Value = "97";
                    selectedValue = suggestStringEditor.ComboBox.Value;
                    FrameworkUnitTestAssertion.Assert(selectedValue == "97", "Fail: Not getting expected value under suggestStringEditor input when after entering it, " +
                        $"expected value as '97' but getting '{selectedValue}'.");
                    suggestStringEditor.ComboBox.ClickOnArrowIcon();
                    FrameworkUnitTestAssertion.Assert(suggestStringEditor.IsAddValueToListDialogDisplayed(false), "Fail: 'Suggestion' dialog for adding value to list is " +
                        "displayed on suggestStringEditor, after passing values as false to 'Suggest Add New Value' property.");
                    FrameworkUnitTestAssertion.Assert(suggestStringEditor.ComboBox.IsListDisplayed(5), "Fail: suggestion list doesn't get open after clicking on its arrow icon on SuggestStringEditor.");
                    count = suggestStringEditor.ComboBox.ItemCount;
                    // Three items again: the saved edit replaced all four earlier entries,
                    // "Urgent" included, with 12, 54 and 01.
                    FrameworkUnitTestAssertion.Assert(count == 3, $"Fail: Suggestion list does not have expected number of values on SuggestStringEditor after editing suggestion list, " +
                        $"expected '3' but getting '{count}'");
                    FrameworkUnitTestAssertion.Assert(suggestStringEditor.ComboBox.HasItem("01"), "Fail: '01' is not present under opened list of SuggestStringEditor after editing and adding new values under list.");
                    suggestStringEditor.ComboBox.ClickOnArrowIcon();

                    // Test unhook list and edit list button
                    suggestStringEditor.EditSuggestionList();
                    editSuggestionsDialog = new EditSuggestionsDialog(homePage);
                    FrameworkUnitTestAssertion.Assert(editSuggestionsDialog.ListName.Value == "TestList", "Fail: Correct list name is not displayed on 'Edit' suggestions dialog, " +
                     $"expected list name as 'TestList' but getting '{editSuggestionsDialog.ListName.Value}'.");
                    // Unhooking detaches the list from the editor. The later Pick step still finds
                    // "TestList" with its three values, so the stored list stays in place.
                    editSuggestionsDialog.UnHook();
                    FrameworkUnitTestAssertion.Assert(editSuggestionsDialog.IsDialogClosed(), "Fail: 'Edit' suggestions dialog doesn't get closed when clicked on its 'UnHook' button.");
                    // Looked up again after the dialog closes. HasEditListIcon is used here as the
                    // sign that a list is attached.
                    suggestStringEditor = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<SuggestStringEditor>("Suggest String Editor Test");
                    FrameworkUnitTestAssertion.Assert(!suggestStringEditor.HasEditListIcon(), "Fail: Suggestion list is not removed from suggestStringEditor after removing it from 'Edit' suggestions dialog.");

                    // Test pick suggestion list
                    suggestStringEditor.AddSuggestionList();
                    // A new Pick Or Define page model is needed because AddSuggestionList opened a
                    // new dialog.
                    pickOrDefineDialog = new PickOrDefineDialog(homePage);
                    FrameworkUnitTestAssertion.Assert(pickOrDefineDialog.Pick.HasValue("TestList"), "Fail: Not getting 'TestList' suggestion list on 'Pick or Define' dialog of suggestion list");
                    pickOrDefineDialog.Pick.SelectValue("TestList");
                    FrameworkUnitTestAssertion.Assert(pickOrDefineDialog.Pick.IsValueSelected("TestList"), "Fail:  'TestList' suggestion list is not selected after clicking on it on 'Pick or Define' dialog of suggestion list");
                    pickOrDefineDialog.Pick.ClickOnPickButton();
                    FrameworkUnitTestAssertion.Assert(pickOrDefineDialog.IsDialogClosed(), "Fail: 'Pick or Define' dialog for suggestion list doesn't get" +
                        " closed when clicked on its 'Pick' button.");
                    // Waits for the grid to update before checking that the picked list is
                    // attached.
                    propertyGridDialog.WaitUntilSpinnerGone();
                    suggestStringEditor = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<SuggestStringEditor>("Suggest String Editor Test");
                    FrameworkUnitTestAssertion.Assert(suggestStringEditor.HasEditListIcon(), "Fail: Suggestion list is not picked from 'Pick or Define' dialog for suggestion list.");
                    suggestStringEditor.ComboBox.ClickOnArrowIcon();
                    FrameworkUnitTestAssertion.Assert(suggestStringEditor.ComboBox.IsListDisplayed(5), "Fail: suggestion list doesn't get open after clicking on its cross icon on SuggestStringEditor.");
                    count = suggestStringEditor.ComboBox.ItemCount;
                    // Three items shows that the picked list is the edited one (12, 54, 01), not
                    // the original Low, Medium, High.
                    FrameworkUnitTestAssertion.Assert(count == 3, $"Fail: Suggestion list does not have expected number of values on SuggestStringEditor, expected '3' but getting '{count}'");
                    FrameworkUnitTestAssertion.Assert(suggestStringEditor.ComboBox.HasItem("54"), "Fail: '54' is not present under opened list of" +
                        " SuggestStringEditor after picking suggestion list.");
                    suggestStringEditor.ComboBox.SelectItem("54");
                    // Choosing an item is expected to close the list, so the negated
                    // IsListDisplayed check must hold before the value is read.
                    FrameworkUnitTestAssertion.Assert(!suggestStringEditor.ComboBox.IsListDisplayed(2), "Suggestion list should get closed after selecting value from list");
                    selectedValue = suggestStringEditor.ComboBox.Value;
                    FrameworkUnitTestAssertion.Assert(selectedValue == "54", $"Fail: Not getting '54' as selected on 'SuggestStringEditor' after selecting it from picked suggestion list, " +
                        $"getting selected item as '{selectedValue}'");

                    // Submitting writes the constant "54" back to the input row. The dialog must
                    // close before the data designer is read again.
                    propertyGridDialog.SubmitValueOnPropertyGrid();
                    FrameworkUnitTestAssertion.Assert(propertyGridDialog.PropertyGrid.IsPropertyGridClosed(), "Fail: InputPopLayer does not get closed after clicking on its 'Close' button");
                    // A fresh DataDesignerPage is built because the earlier page model was tied to
                    // the state before the property grid closed.
                    dataDesignerPage = dataDesignerPage = new DataDesignerPage(driver);
                    // Row 0 is the single input added at the start, and its constant mapping path
                    // should now show "54".
                    FrameworkUnitTestAssertion.Assert(dataDesignerPage.ListView.MatchSelectedMappingPathValue(0, MappingType.Constant, "54"), "Fail: Not getting correct selected path value for input on 'Data Definitions' dialog when selecting constant mapping type, " +
                        $"expected selected path as '54' but getting '{dataDesignerPage.ListView.GetSelectedMappingPath(0, MappingType.Constant)}'.");
                    dataDesignerPage.SaveAndClose();

                    // Test saved input property value after reopening the flow
                    flowDesignerPage = new FlowDesignerPage(driver, "SuggestStringEditorTestFlow", 0);
                    // Closing the designer brings up the Save Flow dialog. Saving is what stores
                    // the input mapping, so the reopened flow can show "54".
                    flowDesignerPage.Header.ClickOnCloseIcon();
                    ElementRegistrationDialog elementRegistrationDialog = new ElementRegistrationDialog(flowDesignerPage, "Save Flow");
                    elementRegistrationDialog.Save();
                    flowDesignerPage.WaitUntilDesignerClosed();
                    // Reopens the same flow through the flowId returned at creation, which proves
                    // the value came from storage and not from the open page.
                    flowDesignerPage = new FlowDesignerPage(driver, "d97880f6-7f36-11e6-89d2-a9a21ea24109", flowId);
                    flowDesignerPage.WaitUntilSpinnerGone();
                    dataDesignerPage = flowDesignerPage.OpenInputDataDesigner();
                    // EditInputMapping opens the property-grid layer again. Its page model is
                    // built below from the layer's CSS selector, and its return value is not used.
                    dataDesignerPage.ListView.EditInputMapping();
                    FrameworkUnitTestAssertion.Assert(dataDesignerPage.ListView.GetSelectedMappingPath(0, MappingType.Constant) == "54", "Fail: Not getting correct selected path value for input on 'Data Definitions' dialog when editing create entity, " +
                        $"expected selected path as '54' but getting '{dataDesignerPage.ListView.GetSelectedMappingPath(0, MappingType.Constant)}'.");
                    propertyGridDialog = new PropertyGridDialog(".dp-property-grid-layer", homePage);
                    propertyGridDialog.IsColumnPropertyEditorDialog = true;
                    propertyGridDialog.WaitUntilSpinnerGone();
                    mappingTypeSelectorEditor = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<MappingTypeSelectorEditor>("Suggest String Editor Test");
                    // After reopening, the mapping type must still be Constant and the
                    // suggest-string editor must hold "54".
                    selectedMappingType = mappingTypeSelectorEditor.SelectedMappingType;
                    FrameworkUnitTestAssertion.Assert(selectedMappingType == "Constant", $"Fail: Not getting 'Constant' as selected mapping type for input on" +
                        $" 'MappingTypeSelector' Editor when editing created flow, getting selected mapping type as '{selectedMappingType}'.");
                    suggestStringEditor = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<SuggestStringEditor>("Suggest String Editor Test");
                    selectedValue = suggestStringEditor.ComboBox.Value;
                    FrameworkUnitTestAssertion.Assert(selectedValue == "54", $"Fail: Not getting '54' as selected on 'SuggestStringEditor' after editing created value, " +
                        $"getting selected item as '{selectedValue}'");
                }
                finally
                {
                    //delete selected flow
                    new ORM<ElementRegistration>().Delete(flowId);
                    //delete suggestion list
                    valueListORM.Delete(suggestionListId);
                }
            });
        }
        #endregion

        #region Designer Editors

        /// <summary>
        /// Opens an existing form designer, starts creating a form background from a template
        /// picked by search, and checks that the template preview shows the picked entity. The
        /// Create dialog is not submitted in these steps.
        /// </summary>
        [Test]
        public void DesignerElementViewEditorTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                // Opens the designer for an existing form by its id strings. The header check
                // below confirms that the intended form loaded.
                FormDesigner formDesigner = new FormDesigner(driver, "d97880f6-7f36-11e6-89d2-a9a21ea24109", "d6ae6cd2-c050-44eb-ba98-a5db8cb68d69", "formId");
                formDesigner.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(formDesigner.Header.DesignerEntityName == "Testing Form For Editors", "Fail: Correct form name is not displayed on designer header, expected " +
                    $"'Testing Form For Editors' but getting '{formDesigner.Header.DesignerEntityName}'");
                SelectElementRegistrationEditor selectElementRegistrationEditor = formDesigner.RightSideBar.Properties.GetEditorByDataLabel<SelectElementRegistrationEditor>("Pick Form Background");
                selectElementRegistrationEditor.ClickOnEntityAction(EntityAction.Create);
                // Waits up to ten seconds for the portal spinner that follows the Create action,
                // before the Create dialog is wrapped.
                formDesigner.WaitForPortalSpinner(TimeSpan.FromSeconds(10));
                PropertyGridDialog propertyGridDialog = new PropertyGridDialog(formDesigner, "Create New FormBackground", true, true);

                // Fill template value for create new form background
                RadioListEditor radioListEditor = propertyGridDialog.PropertyGrid.GetEditorByDataPath<RadioListEditor>("[Create New,BasedOn]");
                radioListEditor.SelectOption("Template");
                radioListEditor.AssertSelectedOption("Template");
                SelectElementRegistrationEditor sourceRegistrationEditor = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<SelectElementRegistrationEditor>("Template");
                sourceRegistrationEditor.ClickOnEntityAction(EntityAction.Pick);
                PickEntityDialog pickEntityDialog = new PickEntityDialog(formDesigner, "Pick Entity");
                // The search is submitted so the tree is filtered before the node's visibility is
                // checked and the node is clicked.
                pickEntityDialog.Searchbox.Text = "Base Form Background";
                pickEntityDialog.Searchbox.Submit();
                FrameworkUnitTestAssertion.Assert(pickEntityDialog.TreeView.IsNodeVisible("Base Form Background"), "Fail: 'Base Form Background' source is not displayed after" +
                    " searching for 'Base Form Background' on 'Pick Entity' dialog of 'Create New FormBackground' property grid dialog.");
                pickEntityDialog.TreeView.Click("Base Form Background");
                pickEntityDialog.ClickOnPickButton();
                FrameworkUnitTestAssertion.Assert(pickEntityDialog.IsDialogClosed(), "Fail: 'Pick Entity' dialog does not get closed when clicked on its 'Pick' button.");
                // Waits after the pick so that the Template Preview editor holds the picked
                // template when it is checked.
                pickEntityDialog.WaitUntilSpinnerGone();
                DesignerElementViewEditor designerElementViewEditor = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<DesignerElementViewEditor>("Template Preview");
                // The preview is checked against a fixed entity id string given to the assertion
                // helper.
                designerElementViewEditor.AssertCorrectEntityPreviewDisplayed("8cbd76d7-199b-4747-be0b-88cfe0c96370", "Fail: Correct background form template entity's preview is not " +
                    "displayed on DesignerElementViewEditor.");
            });
        }
        #endregion

        #region Other Editors

        /// <summary>
        /// Selects a format in the string format editor, saves the sample entity, reopens it, and
        /// checks that the selection was kept and can still be changed.
        /// </summary>
        [Test]
        public void StringFormatEditorTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                // The label locates the editor on both dialogs and also tells DeleteCreatedEntity
                // which sample entity to remove.
                string editorLabel = "StringFormatEditor";
                try
                {
                    // Opens the editor test dialog and returns the home page with it. The home
                    // page is later passed to the save-and-edit helper.
                    PropertyGridDialog editorDialog = OpenEditorTestDialog(driver, out HomePage homePage, editorLabel);

                    //Test Selecting Item In String Format Editor
                    StringFormatEditor stringFormatEditor = editorDialog.PropertyGrid.GetEditorByDataLabel<StringFormatEditor>(editorLabel);
                    stringFormatEditor.ClickOnDropDownButton();
                    // Opening the drop-down should list exactly two formats, and "Percent" and
                    // "None" are the two this test selects.
                    stringFormatEditor.AssertListItemsCount(2, "Fail: Not getting expected count of items on list when clicking on " +
                        "arrow icon of string format editor");
                    stringFormatEditor.SelectItem("Percent");
                    string selectedItem = stringFormatEditor.Text;
                    FrameworkUnitTestAssertion.Assert(selectedItem == "Percent", "Fail: Not getting expected item as selected, expected selected item as 'Percent' but getting" +
                        $" '{selectedItem}'");

                    // Saves the entity and reopens it, returning a new dialog. The editor must be
                    // looked up again on that dialog.
                    PropertyGridDialog editorSampleEntityDialog = SaveAndEditCreatedEntity(driver, editorDialog, homePage, editorLabel);
                    stringFormatEditor = editorSampleEntityDialog.PropertyGrid.GetEditorByDataLabel<StringFormatEditor>(editorLabel);
                    selectedItem = stringFormatEditor.Text;
                    FrameworkUnitTestAssertion.Assert(selectedItem == "Percent", "Fail: Not getting expected item as selected when editing created entity, expected selected item as 'Percent' but getting" +
                        $" '{selectedItem}'");
                    stringFormatEditor.ClickOnDropDownButton();
                    // Switching to "None" after the reload checks that the stored value does not
                    // lock the editor. This change is not saved.
                    stringFormatEditor.SelectItem("None");
                    selectedItem = stringFormatEditor.Text;
                    FrameworkUnitTestAssertion.Assert(selectedItem == "None", "Fail: Not getting expected item as selected when selecting a item after editing created entity, expected selected item as 'None' but getting" +
                        $" '{selectedItem}'");
                }
                finally
                {
                    // Runs on both success and failure, so the saved sample entity does not
                    // remain.
                    DeleteCreatedEntity(editorLabel);
                }
            });
        }
        #endregion

        #region Report Designer Editors

        /// <summary>
        /// Replaces a report field's display text with the merge text editor and checks that the
        /// grid preview and the editor both show the new text.
        /// </summary>
        [Test]
        public void ReportMergeTextEditor()
        {
            WebTestRunner.RunTest(driver =>
            {
                WebDriverWait wait = WebTestsHelper.GetWaitableDriver(driver, 60);
                // Opens an existing report by its id strings. The header check below confirms the
                // expected report loaded.
                ReportDesigner reportDesignerPage = new ReportDesigner(driver, "d97880f6-7f36-11e6-89d2-a9a21ea24109", "2b41706d-cd1a-4f21-8052-a9c69162e660");
                reportDesignerPage.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(reportDesignerPage.Header.DesignerEntityName == "ReportForEditorTest", "Fail: Correct report" +
                    " name is not displayed on designer header, expected " +
                    $"'ReportForEditorTest' but getting '{reportDesignerPage.Header.DesignerEntityName}'");
                // Records the starting text of the field's cell in row 0, so the later change can
                // be seen against it.
                reportDesignerPage.GridView.AssertCellValue(0, "open_urlinline_field", 2, "Current Folder Link");

                //Test Merge Editor
                reportDesignerPage.SelectDataField("open_urlinline_field");
                reportDesignerPage.RightSideBar.WaitForLoading();
                MergeTextEditor mergeTextEditor = reportDesignerPage.RightSideBar.Properties.GetEditorByDataLabel<MergeTextEditor>("Display Text");
                mergeTextEditor.ShowEditor();
                // ShowEditor opens the merge dialog, so the page model for it is built only after
                // that call.
                MergeEditorDialog mergerEditor = new MergeEditorDialog(reportDesignerPage);
                FrameworkUnitTestAssertion.Assert(mergerEditor.Text == "Current Folder Link",
                    $"Fail: Expected text is not displayed on merger editor of MergeTextEditor, expected 'Current Folder Link' but getting" +
                        $" '{mergerEditor.Text}'.");
                mergerEditor.Text = "Automation Testing";
                // After saving, the dialog must close and the preview must reload before the grid
                // cells are checked.
                mergerEditor.Save();
                FrameworkUnitTestAssertion.Assert(mergerEditor.IsDialogClosed(), "Fail: Merger editor dialog does not get closed after clicking on its 'Save' button.");
                reportDesignerPage.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(reportDesignerPage.GridView.IsViewLoaded(), "Fail: Grid view is not loaded under preview when data view is selected on report designer.");
                // Rows 0 and 2 both show the new text, which shows that the display text applies
                // across the field's rows and not to a single cell.
                reportDesignerPage.GridView.AssertCellValue(0, "open_urlinline_field", 2, "Automation Testing");
                reportDesignerPage.GridView.AssertCellValue(2, "open_urlinline_field", 2, "Automation Testing");
                // The editor is looked up and opened again to confirm that the saved text became
                // the property's value, not only the preview's.
                mergeTextEditor = reportDesignerPage.RightSideBar.Properties.GetEditorByDataLabel<MergeTextEditor>("Display Text");
                mergeTextEditor.ShowEditor();
                mergerEditor = new MergeEditorDialog(reportDesignerPage);
                FrameworkUnitTestAssertion.Assert(mergerEditor.Text == "Automation Testing",
                    $"Fail: Expected text is not displayed on merger editor of MergeTextEditor, expected 'Automation Testing' but getting" +
                        $" '{mergerEditor.Text}'.");
            });
        }
        #endregion
    }
}
