/*
 * Browser-driven NUnit tests that drive the form designer through page-model objects and check the
 * result after each action. Each test runs inside WebTestRunner.RunTest, which supplies a Selenium
 * driver. It opens a FormDesigner by folder id and form id and then alternates UI steps (drag and
 * drop, quick add panel, property grid editors, explorer and Data trees, dialogs) with waits and
 * FrameworkUnitTestAssertion checks. The tests cover outcome scenarios driven by buttons, form
 * input data edited through the data designer, and the single-input rule of a data repeater form.
 * Page models such as the property grid, explorer and data panel are fetched again after UI
 * changes rather than reused, so that later steps act on current elements.
 */
using System;
using System.Linq;
using JaltaTec.UnitTests.Web.Designers;
using JaltaTec.UnitTests.Web.PageModels.Action;
using JaltaTec.UnitTests.Web.PageModels.Controls.Layouts;
using JaltaTec.UnitTests.Web.PageModels.Designer;
using JaltaTec.UnitTests.Web.PageModels.Designer.Helper;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;
using Decisions.UnitTests.Web.Designers.InputDataDesigner;
using Decisions.UnitTests.Web.PageModels.PropertyGrid.Editors;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium.Remote;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Designer
{
    /// <summary>
    /// Represents the tests for the form designer. It tests the form designer by performing
    /// some actions on the page and assert the result.
    /// </summary>
    [TestFixture]
    public partial class FormDesignerWebTest : BaseUnitTest
    {
        /// <summary>
        /// Id of the form opened by AddRemoveInputData; it is passed as the form id to FormDesigner
        /// together with FORM_DESIGNER_FOLDER_ID.
        /// </summary>
        private const string FORM_ID_INPUT_DATA = "2491f581-e6f2-11e9-b10c-9078415702be";

        /// <summary>
        /// Builds a form with a text box and two buttons. It checks that the text box's Outcome
        /// Scenarios editor has one outcome per button, follows changes to outcome types and button
        /// text, and reports a validation once both buttons are deleted.
        /// </summary>
        [Test]
        public void OutcomeScenarioValidationTest()
        {
            // ReSharper disable once UnusedVariable
            WebTestRunner.RunTest(driver =>
            {
                var formDesigner = new PageModels.Designer.FormDesigner(driver, FORM_DESIGNER_FOLDER_ID, FORM_ID);
                // The spinner must be gone before the grid is looked up and used as a drop target.
                formDesigner.WaitUntilSpinnerGone();

                // Adding a button on the grid, and fill all the data into the quick add panel
                var grid = formDesigner.GetContainerById<SilverGrid>(GRID_ROOT_CONTAINER_ID);
                // Cell (7, 1) of the root grid receives the first button; AssertControlPosition is
                // given the same coordinate, so the drop is verified where it was aimed.
                var buttonCoordinate = grid.GetCellCoordinates(7, 1);
                formDesigner.LeftSideBar.ToolBox.DragAndDrop("Button", grid, buttonCoordinate);
                grid.AssertControlPosition("Button", buttonCoordinate);

                // Data name quick add panel
                var quickAddPanel = formDesigner.QuickAddPanel;
                // Dropping a control opens the quick add panel for its data name. The text entered
                // before DoEnter ("Done") later appears as an outcome name in the text box's
                // Outcome Scenarios editor.
                FrameworkUnitTestAssertion.Assert(quickAddPanel.IsLoaded(),
                    "Fail: 'Set Data Name' quick add panel does not loaded after adding button control.");
                quickAddPanel.Text = "Done";
                formDesigner.QuickAddPanel.DoEnter();

                // Change the display name from the property grid.
                var propertyGrid = formDesigner.RightSideBar.Properties;
                // ComponentName "DoneButton" is the name the explorer shows later as "DoneButton
                // [Button]".
                var button = propertyGrid.GetEditorByDataPath<StringEditor>("Common Properties", "ComponentName");
                button.Clear();
                button.Text = "DoneButton";

                // Adding a textbox on the grid, and fill all the data into the quick add panel
                buttonCoordinate = grid.GetCellCoordinates(2, 1);
                formDesigner.LeftSideBar.ToolBox.DragAndDrop("Text Box", grid, buttonCoordinate);
                grid.AssertControlPosition("Text Box", buttonCoordinate);

                // Data name quick add panel
                FrameworkUnitTestAssertion.Assert(formDesigner.QuickAddPanel.IsLoaded(),
                    "Fail: 'Set Data Name' quick add panel does not loaded after adding textbox control.");
                // DoEnter accepts the default data name. WaitForLoading lets the property grid
                // switch to the text box before its editors are read.
                formDesigner.QuickAddPanel.DoEnter();
                formDesigner.RightSideBar.WaitForLoading();
                
                // Change the data name from the property grid.
                propertyGrid = formDesigner.RightSideBar.Properties;
                // Setting the data name to "txtbox" produces the explorer node "txtbox [TextBox]"
                // that is clicked later.
                var textbox = propertyGrid.GetEditorByDataLabel<StringEditor>("Data Name");
                textbox.Text = "txtbox";

                // Set the outcome count to 1 on the outcome scenario editor.
                var outcomeEditor = propertyGrid.GetEditorByDataLabel<OutcomeScenariosEditor>("Outcome Scenarios");
                // With only the Done button on the form, the text box is expected to offer exactly
                // one outcome at this point.
                outcomeEditor.EnsureOutcomeCount(1);

                // Get instance of grid control, so that we can add one more button control on it.
                grid = formDesigner.GetContainerById<SilverGrid>(GRID_ROOT_CONTAINER_ID);
                buttonCoordinate = grid.GetCellCoordinates(8, 2);
                formDesigner.LeftSideBar.ToolBox.DragAndDrop("Button", grid, buttonCoordinate);
                grid.AssertControlPosition("Button", buttonCoordinate);
                
                // Data name quick add panel
                quickAddPanel = formDesigner.QuickAddPanel;
                FrameworkUnitTestAssertion.Assert(quickAddPanel.IsLoaded(),
                    "Fail: 'Set Data Name' quick add panel does not loaded after adding second button control.");
                quickAddPanel.Text = "Cancel";
                formDesigner.QuickAddPanel.DoEnter();
                
                // Change the display name of the button control.
                propertyGrid = formDesigner.RightSideBar.Properties;
                button = propertyGrid.GetEditorByDataPath<StringEditor>("Common Properties", "ComponentName");
                button.Clear();
                button.Text = "CancelButton";

                // The Explorer tab is opened so controls can be selected by name; clicking the
                // text box node moves the property grid back to it.
                formDesigner.LeftSideBar.Toggle(LeftSideToggler.Explorer);
                var explorer = formDesigner.LeftSideBar.Explorer;
                explorer.NodeTree.Click("txtbox [TextBox]");
                formDesigner.RightSideBar.WaitForLoading();

                // 'Outcome Scenario' must be present for the textbox control.
                propertyGrid = formDesigner.RightSideBar.Properties;
                outcomeEditor = propertyGrid.GetEditorByDataLabel<OutcomeScenariosEditor>("Outcome Scenarios");
                // After the Cancel button is added, the count must be 2, one outcome per button.
                outcomeEditor.EnsureOutcomeCount(2);
                
                // Set both the outcome paths to 'Optional', Fatal validation will be displayed.
                outcomeEditor.SetOutcomeType("Done", OutcomeType.Optional);
                outcomeEditor.SetOutcomeType("Cancel", OutcomeType.Optional);

                // The message is read from the outcome editor's own validation area, right after
                // both outcomes were set to Optional.
                var validation = outcomeEditor.Validation;
                FrameworkUnitTestAssertion.Assert(
                    validation.HasValidationWithMessage(
                        "You have to select at least one path as Required or Optional."),
                    "Fail: Fatal validation with message does not appear on the property grid.");

                // Update outcome options to Required & Optional
                outcomeEditor.SetOutcomeType("Done", OutcomeType.Required);
                // Only Done was changed, so the pair of checks confirms that Done became Required
                // and Cancel stayed Optional.
                outcomeEditor.EnsureOutcomeType("Done", OutcomeType.Required);
                outcomeEditor.EnsureOutcomeType("Cancel", OutcomeType.Optional);

                // Update outcome options to Disabled & Optional
                outcomeEditor.SetOutcomeType("Done", OutcomeType.Disabled);
                // Disabled plus Optional is checked in the same way. Done stays Disabled for the
                // rename checks that follow.
                outcomeEditor.EnsureOutcomeType("Done", OutcomeType.Disabled);
                outcomeEditor.EnsureOutcomeType("Cancel", OutcomeType.Optional);

                explorer = formDesigner.LeftSideBar.Explorer;
                FrameworkUnitTestAssertion.Assert(explorer.NodeTree.IsNodeVisible("DoneButton [Button]"),
                    $"Fail: 'DoneButton [Button]' control is not present on the explorer tab");

                // Change the text of the button from the property grid.
                explorer.NodeTree.Click("DoneButton [Button]");
                // The waits and the selection check must come before the Text editor is looked up;
                // otherwise the editor could still belong to the previously selected text box.
                formDesigner.LeftSideBar.Explorer.NodeTree.WaitForTreeLoading();
                formDesigner.RightSideBar.WaitForLoading();
                formDesigner.LeftSideBar.Explorer.NodeTree.AssertSelectedNode("DoneButton [Button]","Fail: 'DoneButton [Button]' control is not selected on explorer tab after clicking on it");
                propertyGrid = formDesigner.RightSideBar.Properties;
                var btnText = propertyGrid.GetEditorByDataPath<StringEditor>("Common Properties", "Text");
                btnText.Clear();
                // The button's Text changes from Done to "Save"; the text box's outcome is
                // expected to follow this text.
                btnText.Text = "Save";

                // Validate again for the 'Outcome Scenario' from the property grid.
                explorer = formDesigner.LeftSideBar.Explorer;
                explorer.NodeTree.Click("txtbox [TextBox]");

                formDesigner.RightSideBar.WaitForLoading();

                propertyGrid = formDesigner.RightSideBar.Properties;
                outcomeEditor = propertyGrid.GetEditorByDataLabel<OutcomeScenariosEditor>("Outcome Scenarios");
                // The outcome first entered as Done is now expected under the name "Save" with its
                // Disabled type kept, so the type survives the rename.
                outcomeEditor.EnsureHasOutcome("Save");
                outcomeEditor.EnsureOutcomeType("Save", OutcomeType.Disabled);

                // Delete 'Cancel' button control
                // DONT CHAIN THE STATEMENTS ON THE SAME LINE BECAUSE THE ELEMENT MIGHT CHANGE IN LIFE, AND TESTS WILL MESS UP WITH STALE REFERENCED!!
                explorer = formDesigner.LeftSideBar.Explorer;
                // A new ContextMenu is built right after each click, so no element from an earlier
                // menu is reused.
                explorer.NodeTree.Click("CancelButton [Button]");
                var contextMenu = new ContextMenu(driver);
                contextMenu.ClickOnAction("Delete");

                // Delete 'Done' button
                explorer = formDesigner.LeftSideBar.Explorer;
                explorer.NodeTree.Click("DoneButton [Button]");
                contextMenu = new ContextMenu(driver);
                contextMenu.ClickOnAction("Delete");

                // Validation link should be displayed
                var validations = formDesigner.Validation;
                FrameworkUnitTestAssertion.Assert(validations.IsValidationDisplayed(),
                    "Fail: Group validation icon does not visible on the form designer");

                // Open validation dialog
                validations.ClickOnFatalValidationIcon();
               
                // SequenceEqual requires exactly this one message in this order; any other
                // validation on the text box also fails the test.
                var btnValidations = validations.GetValidationsOnControl("txtbox [TextBox]");
                var expectedValidations = new[] { "No Outcome paths to select" };

                FrameworkUnitTestAssertion.Assert(btnValidations.SequenceEqual(expectedValidations),
                    $"Fail: Textbox validations does not matched. Expected are '{string.Join(",", expectedValidations)}' and actual are '{string.Join(",", btnValidations)}' ");
            }, executeOnDefaultPage: false);
        }


        /// <summary>
        /// Adds, removes and re-adds form input data through the data designer, opened both from
        /// the designer and from the left Data panel. After each save it checks the prompt inputs
        /// and the Data tree. It ends by adding a user-defined type and expanding it.
        /// </summary>
        [Test]
        public void AddRemoveInputData()
        {
            var testContactContext = UserContextHolder.GetCurrent();
            // ReSharper disable once UnusedVariable
            WebTestRunner.RunTest(driver =>
            {
                // Opens the form identified by FORM_ID_INPUT_DATA instead of the form used by the
                // outcome test.
                var formDesigner = new PageModels.Designer.FormDesigner(driver, FORM_DESIGNER_FOLDER_ID, FORM_ID_INPUT_DATA);
                formDesigner.WaitForPortalSpinner();

                // Open the Data Designer
                var formInputDataDesigner = formDesigner.OpenInputDataDesigner();
                // Row 0 is removed by index first. AddRow takes a name and an optional type, and
                // "SecondRow" is added without one.
                formInputDataDesigner.ListView.RemoveRow(0);
                formInputDataDesigner.ListView.AddRow("FirstRow", "String");
                formInputDataDesigner.ListView.AddRow("SecondRow");
                formInputDataDesigner.SaveAndClose();

                // CheckPromptShowsInputs receives the raw row names. The Data tree below shows
                // them with words split, for example "FirstRow" becomes "First Row".
                formDesigner.CheckPromptShowsInputs("FirstRow","SecondRow");
                
                formDesigner.LeftSideBar.Toggle(LeftSideToggler.Data);
                var data = formDesigner.LeftSideBar.Data;
                FrameworkUnitTestAssertion.Assert(data.NodeTree.IsNodeVisible("First Row"),
                    "Fail: Form input data does not displayed in Data window");
                FrameworkUnitTestAssertion.Assert(data.NodeTree.IsNodeVisible("Second Row"),
                    "Fail: Form input data does not displayed in Data window");

                // Delete the input data
                formInputDataDesigner = formDesigner.OpenInputDataDesigner();
                // This time the row is removed by name, so afterwards only SecondRow is expected
                // in the prompt.
                formInputDataDesigner.ListView.RemoveRow("FirstRow");
                formInputDataDesigner.SaveAndClose();
                
                formDesigner.CheckPromptShowsInputs("SecondRow");
                
                data = formDesigner.LeftSideBar.Data;
                // EditFormInputData opens the data designer from the Data panel instead of through
                // OpenInputDataDesigner, so a new DataDesignerPage is built on the driver to reach
                // it.
                data.EditFormInputData();
                formInputDataDesigner = new DataDesignerPage(driver);
                // AddRow returns an object that takes another AddRow, so both rows are added in
                // one chained statement.
                formInputDataDesigner.ListView.AddRow("NewRow", "String")
                    .AddRow("ThirdRow");
                formInputDataDesigner.SaveAndClose(); // The designer will be saved, and again opens from the left data panel.
                
                // The designer spinner must be gone before the Data panel is read again after the
                // save.
                formDesigner.WaitUntilSpinnerGone();
                data = formDesigner.LeftSideBar.Data;
                FrameworkUnitTestAssertion.Assert(data.NodeTree.IsNodeVisible("New Row"),
                    "Fail: Form input data does not displayed in Data window after adding data from EditFormInputData");
                FrameworkUnitTestAssertion.Assert(data.NodeTree.IsNodeVisible("Third Row"),
                    "Fail: Form input data does not displayed in Data window after adding data from EditFormInputData");

                formDesigner.CheckPromptShowsInputs("SecondRow","NewRow","ThirdRow");

                data.EditFormInputData();
                formInputDataDesigner = new DataDesignerPage(driver);
                // RemoveRow chains like AddRow; all three remaining rows are removed, so the
                // prompt is expected to show no inputs.
                formInputDataDesigner.ListView.RemoveRow("SecondRow")
                    .RemoveRow("NewRow").RemoveRow("ThirdRow");
                formInputDataDesigner.SaveAndClose(); // The designer will be saved, and again opens from the left data panel.
                formDesigner.CheckPromptDoesNotShowInputs();

                // With every input removed, the Data tab is expected to be absent from the left
                // side bar.
                FrameworkUnitTestAssertion.Assert(
                    !formDesigner.LeftSideBar.HasTab(LeftSideToggler.Data, 2),
                    "Fail: 'Data' tab is present under the left panel even when form does not has any input.");

                // Add the user defined type
                formInputDataDesigner = formDesigner.OpenInputDataDesigner();
                // The row's type is the user-defined "TestCaseEntityFolder", added with
                // searchForExisting: true instead of a plain system type such as "String".
                formInputDataDesigner.ListView.AddRow("CaseEntity", "TestCaseEntityFolder", searchForExisting: true);
                formInputDataDesigner.SaveAndClose();

                formDesigner.CheckPromptShowsInputs("CaseEntity");

                // The data tab icon color will be overriden with a color. So passing the equivalent hex color as index 10.
                FrameworkUnitTestAssertion.Assert(
                    formDesigner.LeftSideBar.HasTab(LeftSideToggler.Data, 10),
                    "Fail: 'Data' tab is not present under the left panel when added input for the form.");

                // Toggling the tab starts a load, so the left side bar spinner must be gone before
                // the "Case Entity" node is checked.
                formDesigner.LeftSideBar.Toggle(LeftSideToggler.Data);
                formDesigner.LeftSideBar.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(
                    formDesigner.LeftSideBar.Data.NodeTree.IsNodeVisible("Case Entity"),
                    "Fail: Added 'User Defined Case Entity' type input is not displayed under the 'Data' tab");

                // Expanding the user-defined input is expected to show its member node "Extended_
                // Folder", which confirms that the type's structure is listed.
                formDesigner.LeftSideBar.Data.NodeTree.Expand("Case Entity");
                FrameworkUnitTestAssertion.Assert(formDesigner.LeftSideBar.Data.NodeTree.IsExpanded("Case Entity"),
                    "Fail: 'CaseEntity' input node does not get expanded.");
                FrameworkUnitTestAssertion.Assert(formDesigner.LeftSideBar.Data.NodeTree.IsNodeVisible("Extended_ Folder"),
                    "Fail: 'Extended_ Folder' node is not displayed after expanding 'CaseEntity' input node.");
            }, executeOnDefaultPage: false);
        }

        /// <summary>
        /// Opens a form whose Form Data has a single input type, clears it and picks String again.
        /// It then adds a second input, checks that saving is refused with a warning, and removes
        /// the extra input.
        /// </summary>
        [Test]
        public void DataRepeaterAddRemoveInputData()
        {
            WebTestRunner.RunTest(driver =>
            {
                var formDesigner = new PageModels.Designer.FormDesigner(driver, FORM_DESIGNER_FOLDER_ID, "16da910d-10ba-11eb-9cf3-902b34b3f4ae");
                formDesigner.WaitForPortalSpinner();

                // Clear the single input type
                var propertyGrid = formDesigner.RightSideBar.Properties;
                propertyGrid.WaitUntilSpinnerGone();

                propertyGrid = formDesigner.RightSideBar.Properties;
                // The editor is found by group "Form Data" and data path SingleInputTypeId. Its
                // display text, "String   [System]", is compared with the spacing exactly as
                // written.
                var singleInputType =
                    propertyGrid.GetEditorByDataPath<EntityPickerEditor>("Form Data", "SingleInputTypeId");
                FrameworkUnitTestAssertion.Assert(singleInputType.MatchSelectedEntityWithWait("String   [System]"),
                    $"Fail: Not getting expected type as selected, Expected selected entity as 'String   [System]' but getting '{singleInputType.SelectedEntity}'.");

                // After the cross is clicked, the editor is looked up again and must read exactly
                // string.Empty.
                singleInputType.RemoveSelectedEntity();
                propertyGrid.WaitUntilSpinnerGone();
                singleInputType = propertyGrid.GetEditorByDataPath<EntityPickerEditor>("Form Data", "SingleInputTypeId");
                FrameworkUnitTestAssertion.Assert(singleInputType.SelectedEntity == string.Empty,
                    $"Fail: Selected entity is not removed after clicking on its cross icon. Getting selected entity as '{singleInputType.SelectedEntity}'.");

                // Again defined the removed input type
                singleInputType.ClickOnPickButton();
                // The portal spinner must be gone before the Pick Entity dialog is built on the
                // formDesigner page.
                formDesigner.WaitForPortalSpinner();

                var pickEntityDialog = new PickEntityDialog(formDesigner, "Pick Entity");
                pickEntityDialog.Searchbox.Text = "String";
                pickEntityDialog.Searchbox.Submit();
                // The search must bring up the String node before it can be clicked and picked.
                FrameworkUnitTestAssertion.Assert(pickEntityDialog.TreeView.IsNodeVisible("String", true, 10),
                    $"Fail: 'String' is not displayed after searching for it on pick entity dialog.");
                pickEntityDialog.TreeView.Click("String");
                pickEntityDialog.ClickOnPickButton();
                FrameworkUnitTestAssertion.Assert(pickEntityDialog.IsDialogClosed(),
                    $"Fail: 'Pick Entity' dialog does not get closed when clicked on its 'Pick' button.");

                propertyGrid.WaitUntilSpinnerGone();
                // Picking String restores the selection checked at the start, so the form is back
                // to one input before the second one is added.
                FrameworkUnitTestAssertion.Assert(singleInputType.MatchSelectedEntityWithWait("String   [System]"),
                    $"Fail: Not getting expected type as selected, Expected selected entity as 'String   [System]' but getting '{singleInputType.SelectedEntity}'.");

                // Add another input data
                formDesigner.LeftSideBar.Toggle(LeftSideToggler.Data);
                var data = formDesigner.LeftSideBar.Data;
                data.EditFormInputData();

                var formInputDataDesigner = new DataDesignerPage(driver);
                formInputDataDesigner.ListView.AddRow("Sample", "String");
                formInputDataDesigner.SaveAndClose(); // The designer will NOT be saved and get break with a warning message. But will be again opened from the left data panel.

                // Verify the added input data
                FrameworkUnitTestAssertion.Assert(data.NodeTree.IsNodeVisible("Sample"),
                    "Fail: Form input data does not displayed in Data window");


                // Saving through the header opens the Save Form dialog. Confirming it with two
                // inputs is expected to raise a Warning dialog whose message must match exactly
                // and name both inputs.
                formDesigner.Header.Save();
                var saveFormDialog = new ElementRegistrationDialog(formDesigner, "Save Form");
                FrameworkUnitTestAssertion.Assert(saveFormDialog.IsDialogDisplayed(),
                    $"Fail: Save Form dialog is not displayed when clicked on the Save button.");
                
                saveFormDialog.Save();
                var warningDialog = new ErrorDialog(formDesigner, "Warning");
                FrameworkUnitTestAssertion.Assert(warningDialog.IsDialogDisplayed(),
                    $"Fail: Warning error dialog is not displayed when data repeater form has multiple form input data.");
                var actualWarningMessage = "This form can only have a single piece of input data. Data = ($Form Data, Sample)";
                FrameworkUnitTestAssertion.Assert(warningDialog.GetErrorMessage() == actualWarningMessage,
                    $" Correct warning message is not displayed when data repeater form has two form input data. Expected: '{actualWarningMessage}' but getting: '{warningDialog.GetErrorMessage()}'.");
                warningDialog.ClickOnAction("DISMISS");

                // Dismissing the warning is expected to close the Save Form dialog as well.
                FrameworkUnitTestAssertion.Assert(saveFormDialog.IsDialogClosed(),
                    $"Fail: Warning error dialog is still displayed even after clicking on the Dismiss button.");


                data.EditFormInputData();
                formInputDataDesigner = new DataDesignerPage(driver);
                // Index 1 is the second row, the "Sample" input added above; it is removed with
                // updateSelection: true.
                formInputDataDesigner.ListView.RemoveRow(1, updateSelection: true);
                formInputDataDesigner.SaveAndClose();

                // After the save, "Sample" is expected to be gone from the Data tree, leaving the
                // form with its single String input.
                FrameworkUnitTestAssertion.Assert(data.NodeTree.IsNodeVisible("Sample", false),
                    $"Fail: Sample is displayed of the left panel even after deleting it");
            }, executeOnDefaultPage: false);
        }
    }
}
