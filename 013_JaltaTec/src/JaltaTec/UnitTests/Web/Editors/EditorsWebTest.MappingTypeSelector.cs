/*
 * Drives a browser through one flow's input data designer to check how the mapping type selector
 * editor chooses, shows and stores each kind of input mapping. The test creates a flow and adds a
 * string input. It then loops through a fixed sequence for each mapping type: open the input's
 * property grid dialog, wait for the spinner, read or change the selected type, submit, and read
 * the path the data designer's list shows for row 0. It then saves and closes the flow, reopens it
 * by id to confirm the last mapping survived, and adds a date input to check the two date mapping
 * types. The flow id is shared between the test body and the finally block, which deletes the
 * created flow whether or not an assertion fails.
 */
using Decisions.UnitTests.Web.Designers.InputDataDesigner;
using TorveNor.Utilities.FrameworkUnitTests;
using System;
using JaltaTec.UnitTests.Web.PageModels;
using NUnit.Framework;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using JaltaTec.UnitTests.Web.Designers.Flow;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;
using OpenQA.Selenium.Remote;
using TorveNor.Data.ORMapper;

namespace JaltaTec.UnitTests.Web.Editors
{
    public partial class EditorsWebTest : BaseUnitTest
    {
        /// <summary>
        /// Test case for MappingTypeSelector Editor
        /// </summary>
        [Test]
        public void MappingTypeSelectorEditorTest()
        {
            // Declared outside the delegate so the finally block can read it; it stays null until
            // CreateNewFlowAndOpenItsDesigner assigns it through its out parameter.
            string flowId = null;
            // RunTest hands a RemoteWebDriver to this delegate, and every page object below is
            // built on that driver or on pages derived from it.
            WebTestRunner.RunTest(delegate (RemoteWebDriver driver)
            {
                // The try/finally wraps the whole UI sequence, so any failed assertion still
                // reaches the cleanup that deletes the flow created here.
                try
                {
                    // Creates a flow named MappingTypeSelectorEditorTestFlow under the given
                    // identifier and opens its designer. It returns the flow id plus the home page
                    // and flow designer page objects that later dialogs are built from. The same
                    // identifier string is passed again when the flow is reopened further down.
                    CreateNewFlowAndOpenItsDesigner(driver, "d97880f6-7f36-11e6-89d2-a9a21ea24109", "MappingTypeSelectorEditorTestFlow", out flowId,
                        out HomePage homePage, out FlowDesignerPage flowDesignerPage);
                    // The input data designer holds the list of flow inputs whose mappings this
                    // test edits.
                    DataDesignerPage dataDesignerPage = flowDesignerPage.OpenInputDataDesigner();
                    // Adds an input named MappingTypeSelectorEditor with a null type argument. The
                    // assertion further down expects the type "String [System]", so a null type
                    // here ends up as a string input. The new input becomes row 0, which every
                    // EditInputMapping(0) and GetSelectedMappingPath(0, ...) call below refers to.
                    dataDesignerPage.ListView.AddRow("MappingTypeSelectorEditor", null);
                    // The return value is ignored here, so the dialog is wrapped by hand on the
                    // next line. Later rounds use the dialog that EditInputMapping returns
                    // instead.
                    dataDesignerPage.ListView.EditInputMapping(0);
                    // The dialog is located by the CSS class selector of the property grid layer
                    // and scoped under the home page object.
                    PropertyGridDialog inputPopLayer = new PropertyGridDialog(".dp-property-grid-layer", homePage);
                    // Set on every reopen of the dialog in this test before any editor is read, so
                    // the grid is always handled as a column property editor.
                    inputPopLayer.IsColumnPropertyEditorDialog = true;
                    // Waiting for the spinner before reading editors keeps the test from querying
                    // a grid that is still loading.
                    inputPopLayer.WaitUntilSpinnerGone();
                    // Editors are found by their data label. In this test the label is the input
                    // name split into words: MappingTypeSelectorEditor becomes "Mapping Type
                    // Selector Editor", and DateInput later becomes "Date Input".
                    var mappingTypeSelectorEditor = inputPopLayer.PropertyGrid.GetEditorByDataLabel<MappingTypeSelectorEditor>("Mapping Type Selector Editor");

                    mappingTypeSelectorEditor.AssertInputName("Mapping Type Selector Editor", "Fail: Not getting expected input name on 'MappingTypeSelector' editor");
                    string actualInputTypeName = mappingTypeSelectorEditor.InputType;
                    // The type text includes the bracketed namespace, so the comparison is against
                    // the full "String [System]" string.
                    FrameworkUnitTestAssertion.Assert(actualInputTypeName == "String [System]", $"Fail: Not getting expected input type name on 'MappingTypeSelector' Editor, " +
                  $"expected input type name as 'String [System]' but getting '{actualInputTypeName}'.");

                    // A freshly added input is expected to start on the Ignore mapping type before
                    // anything is selected.
                    string actualSelectedMappingType = mappingTypeSelectorEditor.SelectedMappingType;
                    FrameworkUnitTestAssertion.Assert(actualSelectedMappingType == "Ignore", $"Fail: Not getting expected default selected mapping type for input on 'MappingTypeSelector' Editor, " +
                   $"expected default selected mapping type as 'Ignore' but getting '{actualSelectedMappingType}'.");

                    // Selection uses the MappingType enum, while reads return display text.
                    // RunConverter is expected to read back as "Run Converter", and the later
                    // cases map Clear to "Unknown" and MergeHTMLText to "Merge HTML Text".
                    mappingTypeSelectorEditor.SelectMappingType(MappingType.RunConverter);
                    // Changing the type can reload the grid, so the test waits for the spinner
                    // before reading the selection again.
                    inputPopLayer.WaitUntilSpinnerGone();
                    actualSelectedMappingType = mappingTypeSelectorEditor.SelectedMappingType;
                    FrameworkUnitTestAssertion.Assert(actualSelectedMappingType == "Run Converter", $"Fail: Not getting 'Run Converter' as selected mapping type for input on 'MappingTypeSelector' Editor after " +
                  $"selecting it, getting selected mapping type as '{actualSelectedMappingType}'.");

                    // The Converter editor only appears after Run Converter is chosen, so this
                    // uses the waiting lookup rather than an immediate check.
                    FrameworkUnitTestAssertion.Assert(inputPopLayer.PropertyGrid.HasEditorByDataLabelWithWait("Converter",5,true), $"Fail: 'SelectElementRegistration' editor is not displayed " +
                      "on InputPopLayer after selecting 'Run Converter' as mapping type.");

                    var selectElementRegistrationEditor = inputPopLayer.PropertyGrid.GetEditorByDataLabel<SelectElementRegistrationEditor>("Converter");
                    // Picks an existing flow registration named TemplateFlowForTests as the
                    // converter. That element must already exist in the environment for this step
                    // to succeed.
                    selectElementRegistrationEditor.CreatePickOrEditEntity(EntityAction.Pick, ElementType.Flow, "TemplateFlowForTests");

                    // Submitting commits the mapping and closes the dialog. The next assertion
                    // checks the closing, and the mapping is then read from the list rather than
                    // from the grid.
                    inputPopLayer.SubmitValueOnPropertyGrid();
                    FrameworkUnitTestAssertion.Assert(inputPopLayer.PropertyGrid.IsPropertyGridClosed(), $"Fail: InputPopLayer does not get closed after clicking on " +
                     "its 'Close' button");

                    // A new page object is built after the dialog closes, so the list is read from
                    // the designer as it currently stands rather than through the earlier object.
                    dataDesignerPage = new DataDesignerPage(driver);
                    // For a Run Converter mapping, the list's path column is expected to show the
                    // picked converter's name. The path is fetched a second time inside the
                    // failure message, so the message reports a fresh read.
                    FrameworkUnitTestAssertion.Assert(dataDesignerPage.ListView.GetSelectedMappingPath(0, MappingType.RunConverter) == "TemplateFlowForTests", $"Fail: Not getting correct selected path value for 'MappingTypeSelectorEditor' input " +
                  $"on 'Data Definitions' dialog when selecting run converter mapping type, expected selected path as 'TemplateFlowForTests' but getting '{dataDesignerPage.ListView.GetSelectedMappingPath(0,MappingType.RunConverter)}'.");

                    // Reopening the same row checks that the submitted Run Converter mapping is
                    // what the editor shows on the next edit.
                    dataDesignerPage.ListView.EditInputMapping(0);
                    inputPopLayer = new PropertyGridDialog(".dp-property-grid-layer", homePage);
                    inputPopLayer.IsColumnPropertyEditorDialog = true;
                    inputPopLayer.WaitUntilSpinnerGone();
                    mappingTypeSelectorEditor = inputPopLayer.PropertyGrid.GetEditorByDataLabel<MappingTypeSelectorEditor>("Mapping Type Selector Editor");
                    actualSelectedMappingType = mappingTypeSelectorEditor.SelectedMappingType;
                    FrameworkUnitTestAssertion.Assert(actualSelectedMappingType == "Run Converter", $"Fail: Not getting 'Run Converter' as selected mapping type for input on 'MappingTypeSelector' Editor when " +
                   $"editing input's mapping, getting selected mapping type as '{actualSelectedMappingType}'.");
                    // Clear resets the selection to "Unknown" and brings up the interactive text
                    // box. The next three rounds each start from this cleared state before
                    // entering a new mapping.
                    mappingTypeSelectorEditor.SelectMappingType(MappingType.Clear);
                    inputPopLayer.WaitUntilSpinnerGone();
                    actualSelectedMappingType = mappingTypeSelectorEditor.SelectedMappingType;
                    FrameworkUnitTestAssertion.Assert(actualSelectedMappingType == "Unknown", $"Fail: Not getting 'Unknown' as selected mapping type for input on 'MappingTypeSelector' Editor after " +
                  $"selecting 'Clear' as mapping type, getting selected mapping type as '{actualSelectedMappingType}'.");
                    FrameworkUnitTestAssertion.Assert(mappingTypeSelectorEditor.IsInteractiveBoxDispalyed(), $"Fail: Interactive box is not displayed on " +
                     $"'MappingTypeSelector' Editor after selecting 'Clear' as mapping type.");
                    // Typing into the interactive box is what triggers the suggestion list checked
                    // on the next line.
                    mappingTypeSelectorEditor.EnterText("Flow Data");
                    FrameworkUnitTestAssertion.Assert(mappingTypeSelectorEditor.IsSuggestionListDisplayed(), $"Fail: Suggestion list is not displayed after entering text as 'Flow Data' " +
                     $"under interactive text box of 'MappingTypeSelector' Editor.");
                    // HasPickValue looks for a flow data pick entry in the suggestions. Choosing
                    // it is expected to switch the mapping type to "Select From Flow", whereas the
                    // plain value chosen through HasValue/SelectValue in the next round produces
                    // "Constant".
                    FrameworkUnitTestAssertion.Assert(mappingTypeSelectorEditor.HasPickValue("Flow Data"), $"Fail: 'Flow Data' pick value is not present under suggestion list after entering " +
               $"text as 'Flow Data' under interactive text box of 'MappingTypeSelector' Editor.");

                    mappingTypeSelectorEditor.SelectPickValue("Flow Data");
                    inputPopLayer.WaitUntilSpinnerGone();
                    actualSelectedMappingType = mappingTypeSelectorEditor.SelectedMappingType;
                    FrameworkUnitTestAssertion.Assert(actualSelectedMappingType == "Select From Flow", $"Fail: Not getting 'Select From Flow' as selected mapping type for input on 'MappingTypeSelector' Editor after " +
                  $"selecting pick value from interactive box, getting selected mapping type as '{actualSelectedMappingType}'.");

                    // This round follows the same order as the first: submit, confirm the dialog
                    // closed, rebuild the designer page, then read the path.
                    inputPopLayer.SubmitValueOnPropertyGrid();
                    FrameworkUnitTestAssertion.Assert(inputPopLayer.PropertyGrid.IsPropertyGridClosed(), $"Fail: InputPopLayer does not get closed after clicking on " +
                     "its 'Close' button");

                    dataDesignerPage = new DataDesignerPage(driver);
                    // With Select From Flow, the path column shows the chosen pick value, "Flow
                    // Data".
                    FrameworkUnitTestAssertion.Assert(dataDesignerPage.ListView.GetSelectedMappingPath(0, MappingType.SelectFromFlow) == "Flow Data", $"Fail: Not getting correct selected path value for 'MappingTypeSelectorEditor' input " +
                  $"on 'Data Definitions' dialog when selecting select from flow mapping type, expected selected path as 'Flow Data' but getting '{dataDesignerPage.ListView.GetSelectedMappingPath(0,MappingType.SelectFromFlow)}'.");

                    // Here the dialog object comes from EditInputMapping's return value instead of
                    // a new PropertyGridDialog. It still gets the column editor flag and the
                    // spinner wait before use.
                    inputPopLayer = dataDesignerPage.ListView.EditInputMapping(0);
                    inputPopLayer.IsColumnPropertyEditorDialog = true;
                    inputPopLayer.WaitUntilSpinnerGone();
                    mappingTypeSelectorEditor = inputPopLayer.PropertyGrid.GetEditorByDataLabel<MappingTypeSelectorEditor>("Mapping Type Selector Editor");
                    actualSelectedMappingType = mappingTypeSelectorEditor.SelectedMappingType;
                    FrameworkUnitTestAssertion.Assert(actualSelectedMappingType == "Select From Flow", $"Fail: Not getting 'Select From Flow' as selected mapping type for input on 'MappingTypeSelector' Editor when " +
                  $"editing input's mapping, getting selected mapping type as '{actualSelectedMappingType}'.");
                    mappingTypeSelectorEditor.SelectMappingType(MappingType.Clear);
                    inputPopLayer.WaitUntilSpinnerGone();
                    actualSelectedMappingType = mappingTypeSelectorEditor.SelectedMappingType;
                    FrameworkUnitTestAssertion.Assert(actualSelectedMappingType == "Unknown", $"Fail: Not getting 'Unknown' as selected mapping type for input on 'MappingTypeSelector' Editor after " +
                   $"selecting 'Clear' as mapping type, getting selected mapping type as '{actualSelectedMappingType}'.");
                    FrameworkUnitTestAssertion.Assert(mappingTypeSelectorEditor.IsInteractiveBoxDispalyed(), $"Fail: Interactive box is not displayed on " +
                     $"'MappingTypeSelector' Editor after selecting 'Clear' as mapping type.");
                    // Same cleared state as the previous round, but the text "Mapping" is used as
                    // a literal value rather than a flow pick.
                    mappingTypeSelectorEditor.EnterText("Mapping");
                    FrameworkUnitTestAssertion.Assert(mappingTypeSelectorEditor.IsSuggestionListDisplayed(), $"Fail: Suggestion list is not displayed after entering text as 'Mapping' " +
                     $"under interactive text box of 'MappingTypeSelector' Editor.");
                    // HasValue checks for a typed literal entry in the suggestions, as opposed to
                    // HasPickValue above. Selecting it is expected to yield the Constant mapping
                    // type.
                    FrameworkUnitTestAssertion.Assert(mappingTypeSelectorEditor.HasValue("Mapping"), $"Fail: 'mapping' value is not present under suggestion list after entering " +
                    $"text as 'Mapping' under interactive text box of 'MappingTypeSelector' Editor.");

                    mappingTypeSelectorEditor.SelectValue("Mapping");
                    inputPopLayer.WaitUntilSpinnerGone();
                    actualSelectedMappingType = mappingTypeSelectorEditor.SelectedMappingType;
                    FrameworkUnitTestAssertion.Assert(actualSelectedMappingType == "Constant", $"Fail: Not getting 'Constant' as selected mapping type for input on 'MappingTypeSelector' Editor after " +
               $"selecting value from interactive box, getting selected mapping type as '{actualSelectedMappingType}'.");

                    inputPopLayer.SubmitValueOnPropertyGrid();
                    FrameworkUnitTestAssertion.Assert(inputPopLayer.PropertyGrid.IsPropertyGridClosed(), $"Fail: InputPopLayer does not get closed after clicking on " +
                     "its 'Close' button");

                    dataDesignerPage = new DataDesignerPage(driver);
                    // For a Constant mapping the path column shows the literal text, so typing
                    // "Mapping" is expected to give the path "Mapping".
                    FrameworkUnitTestAssertion.Assert(dataDesignerPage.ListView.GetSelectedMappingPath(0, MappingType.Constant) == "Mapping", $"Fail: Not getting correct selected path value for 'MappingTypeSelectorEditor' input " +
                  $"on 'Data Definitions' dialog when selecting constant mapping type, expected selected path as 'Mapping' but getting '{dataDesignerPage.ListView.GetSelectedMappingPath(0,MappingType.Constant)}'.");

                    inputPopLayer = dataDesignerPage.ListView.EditInputMapping(0);
                    inputPopLayer.IsColumnPropertyEditorDialog = true;
                    inputPopLayer.WaitUntilSpinnerGone();
                    mappingTypeSelectorEditor = inputPopLayer.PropertyGrid.GetEditorByDataLabel<MappingTypeSelectorEditor>("Mapping Type Selector Editor");
                    actualSelectedMappingType = mappingTypeSelectorEditor.SelectedMappingType;
                    FrameworkUnitTestAssertion.Assert(actualSelectedMappingType == "Constant", $"Fail: Not getting 'Constant' as selected mapping type for input on 'MappingTypeSelector' Editor when " +
                 $"editing input's mapping, getting selected mapping type as '{actualSelectedMappingType}'.");
                    mappingTypeSelectorEditor.SelectMappingType(MappingType.Clear);
                    inputPopLayer.WaitUntilSpinnerGone();
                    actualSelectedMappingType = mappingTypeSelectorEditor.SelectedMappingType;
                    FrameworkUnitTestAssertion.Assert(actualSelectedMappingType == "Unknown", $"Fail: Not getting 'Unknown' as selected mapping type for input on 'MappingTypeSelector' Editor after " +
                  $"selecting 'Clear' as mapping type, getting selected mapping type as '{actualSelectedMappingType}'.");
                    FrameworkUnitTestAssertion.Assert(mappingTypeSelectorEditor.IsInteractiveBoxDispalyed(), $"Fail: Interactive box is not displayed on " +
                     $"'MappingTypeSelector' Editor after selecting 'Clear' as mapping type.");
                    // After clearing, the Pick link opens the Pick Data For Input dialog for the
                    // input named MappingTypeSelectorEditor, which is the name passed to the
                    // dialog object next.
                    mappingTypeSelectorEditor.ClickOnPick();
                    PickDataForInputDialog pickDataForInputDialog = new PickDataForInputDialog(homePage, "MappingTypeSelectorEditor");
                    // The pick dialog is closed with its cross icon without choosing anything.
                    pickDataForInputDialog.Close();
                    FrameworkUnitTestAssertion.Assert(pickDataForInputDialog.IsDialogClosed(), $"Fail: 'Pick Data For Input' dialog does not get closed when " +
                     $"clicking on its cross icon.");
                    // The property grid dialog is wrapped again after the pick dialog closes, and
                    // it gets the same flag and spinner wait before the editor is looked up anew.
                    inputPopLayer = new PropertyGridDialog(".dp-property-grid-layer", homePage);
                    inputPopLayer.IsColumnPropertyEditorDialog = true;
                    inputPopLayer.WaitUntilSpinnerGone();
                    mappingTypeSelectorEditor = inputPopLayer.PropertyGrid.GetEditorByDataLabel<MappingTypeSelectorEditor>("Mapping Type Selector Editor");
                    actualSelectedMappingType = mappingTypeSelectorEditor.SelectedMappingType;
                    // Even though the pick dialog was closed without a choice, clicking Pick alone
                    // is expected to leave the type on "Select From Flow".
                    FrameworkUnitTestAssertion.Assert(actualSelectedMappingType == "Select From Flow", $"Fail: Not getting 'Select From Flow' as selected mapping type for input on 'MappingTypeSelector' Editor when " +
                   $"clicking on Pick' link present under interactive box , getting selected mapping type as '{actualSelectedMappingType}'.");

                    // Returning to Ignore from Select From Flow checks that a type can be set
                    // directly without going through Clear.
                    mappingTypeSelectorEditor.SelectMappingType(MappingType.Ignore);
                    inputPopLayer.WaitUntilSpinnerGone();
                    actualSelectedMappingType = mappingTypeSelectorEditor.SelectedMappingType;
                    FrameworkUnitTestAssertion.Assert(actualSelectedMappingType == "Ignore", $"Fail: Not getting 'Ignore' as selected mapping type for input on 'MappingTypeSelector' Editor after " +
               $"selecting it, getting selected mapping type as '{actualSelectedMappingType}'.");

                    inputPopLayer.SubmitValueOnPropertyGrid();
                    FrameworkUnitTestAssertion.Assert(inputPopLayer.PropertyGrid.IsPropertyGridClosed(), $"Fail: InputPopLayer does not get closed after clicking on " +
                     "its 'Close' button");

                    dataDesignerPage = new DataDesignerPage(driver);
                    // For Ignore the path column shows the lowercase word "ignore" rather than a
                    // path.
                    FrameworkUnitTestAssertion.Assert(dataDesignerPage.ListView.GetSelectedMappingPath(0, MappingType.Ignore) == "ignore", $"Fail: Not getting correct selected path value for 'MappingTypeSelectorEditor' input " +
                 $"on 'Data Definitions' dialog when selecting ignore mapping type, expected selected path as 'ignore' but getting '{dataDesignerPage.ListView.GetSelectedMappingPath(0,MappingType.Ignore)}'.");

                    inputPopLayer = dataDesignerPage.ListView.EditInputMapping(0);
                    inputPopLayer.IsColumnPropertyEditorDialog = true;
                    inputPopLayer.WaitUntilSpinnerGone();
                    mappingTypeSelectorEditor = inputPopLayer.PropertyGrid.GetEditorByDataLabel<MappingTypeSelectorEditor>("Mapping Type Selector Editor");
                    actualSelectedMappingType = mappingTypeSelectorEditor.SelectedMappingType;
                    FrameworkUnitTestAssertion.Assert(actualSelectedMappingType == "Ignore", $"Fail: Not getting 'Ignore' as selected mapping type for input on 'MappingTypeSelector' Editor when " +
                  $"editing input's mapping, getting selected mapping type as '{actualSelectedMappingType}'.");
                    // Merge HTML Text adds a "Merged text" editor to the grid. This check uses the
                    // immediate lookup and runs before the spinner wait, unlike the Merge Plain
                    // Text case below.
                    mappingTypeSelectorEditor.SelectMappingType(MappingType.MergeHTMLText);
                    FrameworkUnitTestAssertion.Assert(inputPopLayer.PropertyGrid.HasEditorByDataLabel("Merged text"), $"Fail: 'MergeTextEditor' editor is not displayed " +
                      $"on InputPopLayer after selecting 'Merge HTML Text' as mapping type.");

                    inputPopLayer.WaitUntilSpinnerGone();
                    actualSelectedMappingType = mappingTypeSelectorEditor.SelectedMappingType;
                    FrameworkUnitTestAssertion.Assert(actualSelectedMappingType == "Merge HTML Text", $"Fail: Not getting 'Merge HTML Text' as selected mapping type for input on 'MappingTypeSelector' Editor after " +
               $"selecting it, getting selected mapping type as '{actualSelectedMappingType}'.");
                    inputPopLayer.SubmitValueOnPropertyGrid();
                    FrameworkUnitTestAssertion.Assert(inputPopLayer.PropertyGrid.IsPropertyGridClosed(), $"Fail: InputPopLayer does not get closed after clicking on " +
                     "its 'Close' button");

                    dataDesignerPage = new DataDesignerPage(driver);
                    // The list shows the lowercase word "merged" for this mapping type, and the
                    // Merge Plain Text case below is expected to show the same word.
                    FrameworkUnitTestAssertion.Assert(dataDesignerPage.ListView.GetSelectedMappingPath(0, MappingType.MergeHTMLText) == "merged", $"Fail: Not getting correct selected path value for 'MappingTypeSelectorEditor' input " +
                 $"on 'Data Definitions' dialog when selecting merge HTML text mapping type, expected selected path as 'merged' but getting '{dataDesignerPage.ListView.GetSelectedMappingPath(0,MappingType.MergeHTMLText)}'.");

                    inputPopLayer = dataDesignerPage.ListView.EditInputMapping(0);
                    inputPopLayer.IsColumnPropertyEditorDialog = true;
                    inputPopLayer.WaitUntilSpinnerGone();
                    mappingTypeSelectorEditor = inputPopLayer.PropertyGrid.GetEditorByDataLabel<MappingTypeSelectorEditor>("Mapping Type Selector Editor");
                    actualSelectedMappingType = mappingTypeSelectorEditor.SelectedMappingType;
                    FrameworkUnitTestAssertion.Assert(actualSelectedMappingType == "Merge HTML Text", $"Fail: Not getting 'Merge HTML Text' as selected mapping type for input on 'MappingTypeSelector' Editor when " +
                 $"editing input's mapping, getting selected mapping type as '{actualSelectedMappingType}'.");
                    // Null is chosen directly from Merge HTML Text, and the following assertions
                    // expect the label "Null" in the editor and "null" in the path column.
                    mappingTypeSelectorEditor.SelectMappingType(MappingType.Null);
                    inputPopLayer.WaitUntilSpinnerGone();
                    actualSelectedMappingType = mappingTypeSelectorEditor.SelectedMappingType;
                    FrameworkUnitTestAssertion.Assert(actualSelectedMappingType == "Null", $"Fail: Not getting 'Null' as selected mapping type for input on 'MappingTypeSelector' Editor after " +
                   $"selecting it, getting selected mapping type as '{actualSelectedMappingType}'.");

                    inputPopLayer.SubmitValueOnPropertyGrid();
                    FrameworkUnitTestAssertion.Assert(inputPopLayer.PropertyGrid.IsPropertyGridClosed(), $"Fail: InputPopLayer does not get closed after clicking on " +
                     "its 'Close' button");

                    dataDesignerPage = new DataDesignerPage(driver);
                    FrameworkUnitTestAssertion.Assert(dataDesignerPage.ListView.GetSelectedMappingPath(0, MappingType.Null) == "null", $"Fail: Not getting correct selected path value for 'MappingTypeSelectorEditor' input " +
                  $"on 'Data Definitions' dialog when selecting null mapping type, expected selected path as 'null' but getting '{dataDesignerPage.ListView.GetSelectedMappingPath(0,MappingType.Null)}'.");

                    inputPopLayer = dataDesignerPage.ListView.EditInputMapping(0);
                    inputPopLayer.IsColumnPropertyEditorDialog = true;
                    inputPopLayer.WaitUntilSpinnerGone();
                    mappingTypeSelectorEditor = inputPopLayer.PropertyGrid.GetEditorByDataLabel<MappingTypeSelectorEditor>("Mapping Type Selector Editor");
                    actualSelectedMappingType = mappingTypeSelectorEditor.SelectedMappingType;
                    FrameworkUnitTestAssertion.Assert(actualSelectedMappingType == "Null", $"Fail: Not getting 'Null' as selected mapping type for input on 'MappingTypeSelector' Editor when " +
                  $"editing input's mapping, getting selected mapping type as '{actualSelectedMappingType}'.");
                    // Switching from Null to Merge Plain Text must bring back the "Merged text"
                    // editor. This check uses the waiting lookup with a larger argument than the
                    // Converter check, and runs before the spinner wait.
                    mappingTypeSelectorEditor.SelectMappingType(MappingType.MergePlainText);
                    FrameworkUnitTestAssertion.Assert(inputPopLayer.PropertyGrid.HasEditorByDataLabelWithWait("Merged text", 10, true), $"Fail: 'MergeTextEditor' editor is not displayed " +
                      $"on InputPopLayer after selecting 'Merge Plain Text' as mapping type.");

                    inputPopLayer.WaitUntilSpinnerGone();
                    actualSelectedMappingType = mappingTypeSelectorEditor.SelectedMappingType;
                    FrameworkUnitTestAssertion.Assert(actualSelectedMappingType == "Merge Plain Text", $"Fail: Not getting 'Merge Plain Text' as selected mapping type for input on 'MappingTypeSelector' Editor after " +
                 $"selecting it, getting selected mapping type as '{actualSelectedMappingType}'.");
                    // This is the last mapping set on row 0 before the flow is saved. Merge Plain
                    // Text is therefore the value the reopened flow is later expected to show.
                    inputPopLayer.SubmitValueOnPropertyGrid();
                    FrameworkUnitTestAssertion.Assert(inputPopLayer.PropertyGrid.IsPropertyGridClosed(), $"Fail: InputPopLayer does not get closed after clicking on " +
                    "its 'Close' button");

                    dataDesignerPage = new DataDesignerPage(driver);
                    FrameworkUnitTestAssertion.Assert(dataDesignerPage.ListView.GetSelectedMappingPath(0, MappingType.MergePlainText) == "merged", $"Fail: Not getting correct selected path value for 'MappingTypeSelectorEditor' input " +
                 $"on 'Data Definitions' dialog when selecting merge plain text mapping type, expected selected path as 'merged' but getting '{dataDesignerPage.ListView.GetSelectedMappingPath(0,MappingType.MergePlainText)}'.");

                    // The sequence is: save and close the data designer, close the flow designer
                    // through its header icon, then save in the resulting Save Flow dialog. After
                    // that the flow can be reopened from storage.
                    dataDesignerPage.SaveAndClose();
                    // The designer is re-wrapped by flow name with 0 as its last argument, because
                    // the earlier page object may no longer match the page after the data designer
                    // closed.
                    flowDesignerPage = new FlowDesignerPage(driver, "MappingTypeSelectorEditorTestFlow", 0);
                    flowDesignerPage.Header.ClickOnCloseIcon();
                    ElementRegistrationDialog elementRegistrationDialog = new ElementRegistrationDialog(flowDesignerPage, "Save Flow");
                    elementRegistrationDialog.Save();

                    // Reopens the saved flow by the identifier used at creation and the flow id
                    // returned then. The checks that follow read state reloaded from storage
                    // rather than state left in the browser session.
                    flowDesignerPage = new FlowDesignerPage(driver, "d97880f6-7f36-11e6-89d2-a9a21ea24109", flowId);
                    flowDesignerPage.WaitUntilSpinnerGone();
                    dataDesignerPage = flowDesignerPage.OpenInputDataDesigner();
                    inputPopLayer = dataDesignerPage.ListView.EditInputMapping(0);
                    inputPopLayer.IsColumnPropertyEditorDialog = true;
                    inputPopLayer.WaitUntilSpinnerGone();
                    mappingTypeSelectorEditor = inputPopLayer.PropertyGrid.GetEditorByDataLabel<MappingTypeSelectorEditor>("Mapping Type Selector Editor");
                    actualSelectedMappingType = mappingTypeSelectorEditor.SelectedMappingType;
                    // Confirms that Merge Plain Text, the last mapping chosen before saving,
                    // survived the save and reload.
                    FrameworkUnitTestAssertion.Assert(actualSelectedMappingType == "Merge Plain Text", $"Fail: Not getting 'Merge Plain Text' as selected mapping type for input on 'MappingTypeSelector' Editor when " +
                  $"editing created flow, getting selected mapping type as '{actualSelectedMappingType}'.");
                    // The dialog is submitted without changes only to close it before the second
                    // input is added.
                    inputPopLayer.SubmitValueOnPropertyGrid();
                    FrameworkUnitTestAssertion.Assert(inputPopLayer.PropertyGrid.IsPropertyGridClosed(), $"Fail: InputPopLayer does not get closed after clicking on " +
                     "its 'Close' button");

                    dataDesignerPage = new DataDesignerPage(driver);
                    // Adds a second input of type Date Time, which becomes row 1. The remaining
                    // checks use index 1 and the data label "Date Input".
                    dataDesignerPage.ListView.AddRow("DateInput", "Date Time");
                    inputPopLayer = dataDesignerPage.ListView.EditInputMapping(1);
                    inputPopLayer.IsColumnPropertyEditorDialog = true;
                    inputPopLayer.WaitUntilSpinnerGone();
                    mappingTypeSelectorEditor = inputPopLayer.PropertyGrid.GetEditorByDataLabel<MappingTypeSelectorEditor>("Date Input");
                    // Date mapping types are offered on the date input. Compute Date is expected
                    // to add "Start" and "Offset" editors to the grid.
                    mappingTypeSelectorEditor.SelectMappingType(MappingType.ComputeDate);
                    inputPopLayer.WaitUntilSpinnerGone();
                    actualSelectedMappingType = mappingTypeSelectorEditor.SelectedMappingType;
                    FrameworkUnitTestAssertion.Assert(actualSelectedMappingType == "Compute Date",
                        $"Fail: Not getting 'Compute Date' as selected mapping type for input on 'Date Input' Editor after " +
                    $"selecting it, getting selected mapping type as '{actualSelectedMappingType}'.");
                    FrameworkUnitTestAssertion.Assert(inputPopLayer.PropertyGrid.HasEditorByDataLabel("Start"), $"Fail: 'Start' editor is not displayed " +
                      $"on InputPopLayer after selecting 'Compute Date' as mapping type.");
                    FrameworkUnitTestAssertion.Assert(inputPopLayer.PropertyGrid.HasEditorByDataLabel("Offset"), $"Fail: 'Offset' editor is not displayed " +
                     $"on InputPopLayer after selecting 'Compute Date' as mapping type.");
                    inputPopLayer.SubmitValueOnPropertyGrid();
                    FrameworkUnitTestAssertion.Assert(inputPopLayer.PropertyGrid.IsPropertyGridClosed(), $"Fail: InputPopLayer does not get closed after clicking on " +
                     "its 'Close' button");

                    dataDesignerPage = new DataDesignerPage(driver);
                    // For Compute Date the path column is expected to read "computed future date"
                    // exactly.
                    string acctualPath= dataDesignerPage.ListView.GetSelectedMappingPath(1, MappingType.ComputeDate);
                    FrameworkUnitTestAssertion.Assert(acctualPath == "computed future date", $"Fail: Not getting correct selected path value for DateInput " +
                 $"on 'Data Definitions' dialog when selecting 'Compute Type' mapping type, expected selected path as '[computed future date]' but getting '{acctualPath}'.");

                    inputPopLayer = dataDesignerPage.ListView.EditInputMapping(1);
                    inputPopLayer.IsColumnPropertyEditorDialog = true;
                    inputPopLayer.WaitUntilSpinnerGone();
                    mappingTypeSelectorEditor = inputPopLayer.PropertyGrid.GetEditorByDataLabel<MappingTypeSelectorEditor>("Date Input");
                    // Switching the same date input to Constant Date and Time replaces the Compute
                    // Date mapping before the path is read again.
                    mappingTypeSelectorEditor.SelectMappingType(MappingType.ConstantDateAndTime);
                    inputPopLayer.WaitUntilSpinnerGone();
                    actualSelectedMappingType = mappingTypeSelectorEditor.SelectedMappingType;
                    FrameworkUnitTestAssertion.Assert(actualSelectedMappingType == "Constant Date and Time",
                        $"Fail: Not getting 'Constant Date and Time' as selected mapping type for input on 'Date Input' Editor after " +
                     $"selecting it, getting selected mapping type as '{actualSelectedMappingType}'.");
                    inputPopLayer.SubmitValueOnPropertyGrid();
                    FrameworkUnitTestAssertion.Assert(inputPopLayer.PropertyGrid.IsPropertyGridClosed(), $"Fail: InputPopLayer does not get closed after clicking on " +
                     "its 'Close' button");

                    dataDesignerPage = new DataDesignerPage(driver);
                    // Builds the expected date text from the current local time with the "d"
                    // format argument and the en-US culture, which in .NET name the month/day/year
                    // short date pattern.
                    string dateTimeValue = WebTestsHelper.ConvertDateTimeToDifferentFormat(DateTime.Now, "d", new System.Globalization.CultureInfo("en-US"));
                    string actualValue= dataDesignerPage.ListView.GetSelectedMappingPath(1, MappingType.ConstantDateAndTime);
                    // Contains is used rather than equality, so extra text around the date in the
                    // displayed value does not fail the check.
                    FrameworkUnitTestAssertion.Assert(actualValue.Contains(dateTimeValue), $"Fail: Not getting correct selected path value for input " +
                 $"on 'Data Definitions' dialog when selecting 'Constant Date and Time' mapping type, expected selected path as '{dateTimeValue}' but getting '{actualValue}'.");
                }
                finally
                {
                    //Cleanup
                    new ORM<ElementRegistration>().Delete(flowId);
                }
            });
        }
    }
}
