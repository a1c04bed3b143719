using System;
using System.Drawing;
using System.Linq;

using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium;
using OpenQA.Selenium.Interactions;
using JaltaTec.UnitTests.Web.PageModels.Designer.Helper;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;
using JaltaTec.UnitTests.Web.PageModels.Designer;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using OpenQA.Selenium.Remote;
using JaltaTec.UnitTests.Tests.Utilities;
using Decisions.UnitTests.Web.Designers.InputDataDesigner;
using Decisions.UnitTests.Web.Designers;

namespace JaltaTec.UnitTests.Web.Designers.Flow
{
    [FrameworkUnitTestCategory("Designer", "Flow Designer")]
    [TestFixture]
    public partial class FlowDesignerTests : BaseUnitTest
    {
        #region Constants

        private const string MAPPING_TYPE_TESTFLOW = "a296952c-57ae-11e9-9e90-08606edaf372";

        private const string TEST_DESIGNER_FLOW_ID = "d47fdf10-c25f-11e9-9eb6-902b34b80ee3";
        private const string FLOW_DESIGNER_TEST_FOLDER_ID = "c2c16337-c25f-11e9-9eb6-902b34b80ee3";
        private const string EMPTY_FLOW_ID = "58cf330a-9e74-11eb-aa99-408d5c973c5c";
        #endregion

        #region Private Fields

        private TorveNor.ServiceLayer.Utilities.SessionUserContext adminUserContext;

        #endregion

        #region Setup

        [OneTimeSetUp]
        public override void Init()
        {
            base.Init();
            this.adminUserContext = Helpers.LoginAndGetSessionUserContext();
        }

        #endregion

        #region Public Methods

        [Test]
        public void MappingTypeSelectorTests()
        {
            WebTestRunner.RunTest(remoteDriver =>
            {
                var designer = new FlowDesignerPage(remoteDriver, "730b116e-57ae-11e9-9e90-08606edaf372", MAPPING_TYPE_TESTFLOW); 

                designer.WaitForPortalSpinner();

                // Confirms the intended flow loaded before any canvas clicks rely on its layout.
                FrameworkUnitTestAssertion.Assert(designer.Header.DesignerEntityName == "MappingTypeTest",
                    $"Fail: Correct flow name is not displayed on flow designer header, expected 'MappingTypeTest' but getting '{designer.Header.DesignerEntityName}'");

                // The point picks the form step by canvas position, so moving steps in the test
                // flow breaks every later check.
                designer.Canvas.SelectCanvasElementByPoint(new Point(70, 70));
                designer.WaitUntilSpinnerGone();

                ComboEditor assignmentTypeEditor = designer.RightSideBar.Properties.GetEditorByDataLabel<ComboEditor>("Assignment Type");
                string assignTypeValue = assignmentTypeEditor.GetCurrentValue();

                //Checks default assignment type.
                FrameworkUnitTestAssertion.Assert(assignTypeValue == "InSession", $"Fail: 'InSession' is not selected as default for 'Assignment Type'.");

                assignmentTypeEditor.ClickOnDropDownButton();
                // Exactly four assignment types are expected; each of them is selected below.
                assignmentTypeEditor.AssertListItemsCount(4, $"Fail: NOt getting correct count of types under 'Assignment Type'.", 5);

                assignmentTypeEditor.SelectItem("Assigned");
                // The property grid is rebuilt after each type change, so values are read only
                // after loading ends.
                designer.RightSideBar.WaitForLoading();
                assignTypeValue = assignmentTypeEditor.GetCurrentValue();

                FrameworkUnitTestAssertion.Assert(assignTypeValue == "Assigned", $"Fail: 'Assigned' is not selected as 'Assignment Type' after selecting it.");
                FrameworkUnitTestAssertion.Assert(designer.RightSideBar.Properties.HasEditorByDataLabelWithWait("Assign To"),
                    ($"Fail: 'Assign To' property is not displayed after selecting 'Assigned' as assignment type."));

                assignmentTypeEditor.ClickOnDropDownButton();
                assignmentTypeEditor.SelectItem("InSession");
                designer.RightSideBar.WaitForLoading();
                assignTypeValue = assignmentTypeEditor.GetCurrentValue();

                FrameworkUnitTestAssertion.Assert(assignTypeValue == "InSession", $"Fail: 'InSession' is not selected as 'Assignment Type' after selecting it.");
                // This check has no wait, unlike the ones for shown editors, because the editor
                // should already be gone once loading ends.
                FrameworkUnitTestAssertion.Assert(designer.RightSideBar.Properties.HasEditorByDataLabel("Assign To") == false,
                    ($"Fail: 'Assign To' property is displayed after selecting 'InSession' as assignment type."));

                assignmentTypeEditor.ClickOnDropDownButton();
                assignmentTypeEditor.SelectItem("AssignedToGuest");
                designer.RightSideBar.WaitForLoading();
                assignTypeValue = assignmentTypeEditor.GetCurrentValue();

                FrameworkUnitTestAssertion.Assert(assignTypeValue == "AssignedToGuest", $"Fail: 'AssignedToGuest' is not selected as 'Assignment Type' after selecting it.");
                FrameworkUnitTestAssertion.Assert(designer.RightSideBar.Properties.HasEditorByDataLabelWithWait("Assignment Name"),
                    ($"Fail: 'Assignment Name' property is not displayed after selecting 'AssignedToGuest' as assignment type."));

                assignmentTypeEditor.ClickOnDropDownButton();
                assignmentTypeEditor.SelectItem("AssignedToNamedSession");
                designer.RightSideBar.WaitForLoading();
                assignTypeValue = assignmentTypeEditor.GetCurrentValue();

                FrameworkUnitTestAssertion.Assert(assignTypeValue == "AssignedToNamedSession", $"Fail: 'AssignedToNamedSession' is not selected as 'Assignment Type' after selecting it.");
                FrameworkUnitTestAssertion.Assert(designer.RightSideBar.Properties.HasEditorByDataLabelWithWait("Named Session"),
                    ($"Fail: 'Named Session' property is not displayed after selecting 'AssignedToNamedSession' as assignment type."));

                // The type is set back to Assigned so the Assign To editor exists for the assignee
                // checks that follow.
                designer.SetUpAssignmentType("Assigned");
                designer.WaitUntilSpinnerGone();

                AssigneeListEditor assignListEditor = designer.RightSideBar.Properties.GetEditorByDataLabel<AssigneeListEditor>("Assign To");
                assignListEditor.AssigneeList.AddAssignee("admin@vendor.example");
                designer.WaitUntilSpinnerGone();

                designer.SetUpAssignmentParameter("Assignment Name", "Ok");
                designer.SetUpAssignmentParameter("Assignment Action Name", "Ok");

                // Removing the only assignee leaves the list empty, which must raise the assignee
                // validation below.
                assignListEditor.AssigneeList.RemoveAssignee("admin@vendor.example");
                assignListEditor.AssigneeList.AssertInputText(string.Empty, $"Fail: NOt getting expected text under the 'Assign To' field, after adding admin accounts on the 'Assignment Setup' dialog", 10);

                FrameworkUnitTestAssertion.Assert(assignListEditor.Validation.HasValidationWithMessage("At least one assignee must be specified."),
                        $"Fail: Correct validation is not displayed for the 'Assign To' field when it's assignee is removed.");

                // Open 'Assignment Setup' dialog and set assignees from the 'Accounts and Groups'.

                PropertyGridDialog dialog = designer.RightSideBar.Properties.Edit("Assignment Setup");
                dialog.IsColumnPropertyEditorDialog = true;
                MappingTypeSelectorEditor mappingSelector = dialog.PropertyGrid.GetEditorByDataLabel<MappingTypeSelectorEditor>("Accounts and Groups");
                // The constant mapping type has to be chosen before the string array editor for
                // the same label can be fetched.
                mappingSelector.SelectMappingType(MappingType.Constant);

                StringArrayEditor assignmentStringEditor = dialog.PropertyGrid.GetEditorByDataLabel<StringArrayEditor>("Accounts and Groups");
                string[] strings = new string[] { "admin@vendor.example" };
                assignmentStringEditor.Text = strings;

                // The values are read back from the editor, not taken from the input, so a dropped
                // entry fails the comparison.
                string[] newStrings = assignmentStringEditor.Text;

                FrameworkUnitTestAssertion.Assert(newStrings.SequenceEqual(strings),
                    $"Fail: 'Accounts and Groups' input does not has entered value on the 'Assignment Setup' dialog, expected '{string.Join(", ", strings)}' but getting '{string.Join(", ", newStrings)}'.");

                // The dialog must close on submit; otherwise the step explorer clicks below would
                // hit an open dialog.
                dialog.SubmitValueOnPropertyGrid();

                FrameworkUnitTestAssertion.Assert(dialog.IsDialogClosed(), $"Fail: 'Assignment Setup' dialog does not gets closed after clicking on 'Done'.");

                // Open other steps and come back to 'Show Form' step, to check if the entered data on the 'Assignment Setup' dialog is still there.

                designer.LeftSideBar.Toggle(LeftSideToggler.StepsExplorer);
                designer.LeftSideBar.StepExplorer.NodeTree.Click("StartStep");
                designer.RightSideBar.WaitForLoading();
                // Switching to another step and back makes the property grid reload from the saved
                // step, not from the editor state in the page.
                designer.LeftSideBar.StepExplorer.NodeTree.Click("Show Form");
                designer.RightSideBar.WaitForLoading();

                // The round trip is repeated to check that the values survive more than one
                // reload.
                designer.LeftSideBar.StepExplorer.NodeTree.Click("StartStep");
                designer.RightSideBar.WaitForLoading();
                designer.LeftSideBar.StepExplorer.NodeTree.Click("Show Form");
                designer.RightSideBar.WaitForLoading();

                // The editor is fetched again because the grid was rebuilt and the old element
                // references no longer point at the shown page.
                assignListEditor = designer.RightSideBar.Properties.GetEditorByDataLabel<AssigneeListEditor>("Assign To");

                // Assign To stays empty because the assignees now come from Assignment Setup; the
                // validation must still clear.
                assignListEditor.AssigneeList.AssertInputText(string.Empty, $"Fail: Not getting expected text under the 'Assign To' field, after adding admin accounts on the 'Assignment Setup' dialog", 10);
                FrameworkUnitTestAssertion.Assert(assignListEditor.Validation.WaitUntilAllValidationsGone(10),
                    $"Fail: Validation is still displayed for the 'Assign To' field when adding admin accounts on the 'Assignment Setup' dialog under 'Accounts and Groups'.");

                // Open 'Assignment Setup' dialog and remove assignees from the 'Accounts and Groups'.

                dialog = designer.RightSideBar.Properties.Edit("Assignment Setup");
                dialog.IsColumnPropertyEditorDialog = true;

                assignmentStringEditor = dialog.PropertyGrid.GetEditorByDataLabel<StringArrayEditor>("Accounts and Groups");
                // Clearing every account should bring back the same validation that an empty
                // Assign To list gave.
                assignmentStringEditor.Clear();

                dialog.SubmitValueOnPropertyGrid();
                FrameworkUnitTestAssertion.Assert(dialog.IsDialogClosed(), $"Fail: 'Assignment Setup' dialog does not gets closed after clicking on 'Done'.");

                designer.LeftSideBar.StepExplorer.NodeTree.Click("StartStep");
                designer.RightSideBar.WaitForLoading();
                designer.LeftSideBar.StepExplorer.NodeTree.Click("Show Form");
                designer.RightSideBar.WaitForLoading();

                assignListEditor = designer.RightSideBar.Properties.GetEditorByDataLabel<AssigneeListEditor>("Assign To");

                FrameworkUnitTestAssertion.Assert(assignListEditor.Validation.HasValidationWithMessage("At least one assignee must be specified."),
                        $"Fail: Correct validation is not displayed for the 'Assign To' field when removing accounts from the 'Assignment Setup' dialog under 'Accounts and Groups'.");

                // Exactly two fatal validations are expected for the flow as left by this test.
                designer.Validation.AssertFatalValidationCount(2);
            });
        }

        [Test]
        public void AddRemoveInputDataViaPrompt()
        {
            WebTestRunner.RunTest(remoteDriver =>
            {
                var designer = new FlowDesignerPage(remoteDriver, FLOW_DESIGNER_TEST_FOLDER_ID, TEST_DESIGNER_FLOW_ID);
                // #1 - Check adding and removing inputs using data definition dialog

                DataDesignerPage dataDesigner = designer.OpenInputDataDesigner();
                // The first open is cancelled to check that a cancelled dialog does not block
                // opening it again.
                dataDesigner.CloseDesigner(false); // Cancel

                dataDesigner = designer.OpenInputDataDesigner();
                dataDesigner.ListView.AddRow("q", "String")
                    .AddRow("z", null);
                // Three rows means both added rows are there, together with any row the list held
                // before.
                dataDesigner.ListView.AssertRowsCount(3);
                dataDesigner
                    .ClickUnDo()
                    .ClickUnDo();
                // Two undos are expected to leave two rows.
                dataDesigner.ListView.AssertRowsCount(2);
                dataDesigner
                    .ClickReDo()
                    .ClickReDo();
                // Two redos must bring the count back to three, the same as before the undos.
                dataDesigner.ListView.AssertRowsCount(3);
                // Index 0 is removed twice because the rows shift up after each removal.
                dataDesigner.ListView.RemoveRow(0);
                dataDesigner.ListView.RemoveRow(0);
                dataDesigner.ListView.AssertRowsCount(1);
                dataDesigner.SaveAndClose();

                // Null within three seconds means no error dialog appeared after saving.
                ErrorDialog errorDialog = designer.GetErrorDialog(TimeSpan.FromSeconds(3));
                FrameworkUnitTestAssertion.AssertIsNull(errorDialog, "Error dialog is displayed when closing data definition dialog after removing input");

                //#2 - Check adding and removing inputs, and cancelling, using data diagram designer
                OpenDiagramDataDesigner(designer, ref dataDesigner);

                // The diagram view must show the one input left by the list view edits.
                dataDesigner.DiagramView.AssertDataBoxCount(1);

                dataDesigner
                    .ClickUnDo()
                    .ClickUnDo()
                    .ClickUnDo();
                // Three undos are expected to leave no data boxes.
                dataDesigner.DiagramView.AssertDataBoxCount(0);
                dataDesigner
                    .ClickReDo()
                    .ClickReDo();
                // Two redos are expected to bring back one box.
                dataDesigner.DiagramView.AssertDataBoxCount(1);

                dataDesigner.DiagramView.DeleteDataBox(0);
                dataDesigner.DiagramView.AssertDataBoxCount(0);

                dataDesigner.SaveAndClose();
                // Reopening and saving with no changes must not fail after the last box was
                // deleted.
                OpenDiagramDataDesigner(designer, ref dataDesigner);
                dataDesigner.SaveAndClose();

                //#3 - Check flow prompt adding, updating and removing of inputs
                designer.CheckInputPromptIsVisible()
                    .CheckPromptShowsInputs("My Integer Data");

                dataDesigner = designer.OpenInputDataDesigner();
                dataDesigner.SwitchToView(DataDesignerViews.ListView);
                // The list view is shown explicitly because the data designer was last left in
                // diagram view.
                dataDesigner.ListView.AssertRowsCount(2);
                dataDesigner.ListView.RemoveRow("My Integer Data");
                dataDesigner.ListView.AssertRowsCount(1);
                dataDesigner.SaveAndClose();

                dataDesigner = designer.OpenInputDataDesigner();
                dataDesigner.ListView.AddRow("q", "String");

                dataDesigner.SaveAndClose();
                designer.CheckInputPromptIsVisible()
                    .CheckPromptShowsInputs("q");

                dataDesigner = designer.OpenInputDataDesigner();
                // Removal here goes by row object rather than index or name, covering the third
                // overload.
                dataDesigner.ListView.RemoveRow(dataDesigner.ListView.GetRow(0));
                dataDesigner.SaveAndClose();

                // With every input removed, the prompt must still open and list nothing.
                designer.CheckInputPromptIsVisible()
                    .CheckPromptDoesNotShowInputs();

                // No fatal validations are expected once all inputs are removed.
                designer.Validation.AssertFatalValidationCount(0);

                dataDesigner = designer.OpenInputDataDesigner();
                dataDesigner.ListView.AddRow("StrData", "String");
                dataDesigner.ListView.AddRow("IntData", "Int32");
                dataDesigner.SwitchToView(DataDesignerViews.DiagramView);
                dataDesigner.LeftSideBar.Toggle(LeftSideToggler.Toolbox);
                // The decimal input is added by dragging from the toolbox, so inputs from the list
                // view and the diagram view are mixed.
                dataDesigner.LeftSideBar.ToolBox.DragAndDropOnInputDataDesigner("Decimal [Number]", new Point(200, 100));
                // The dropped input is named and marked required from the input layer.
                dataDesigner.DiagramView.SetInputFromInputLayer("DecimalData", required: true);
                dataDesigner.SaveAndClose();

                designer.RightSideBar.Toggle(PropertyGridToggler.Properties);
                designer.RightSideBar.WaitForLoading();
                var propEditor = designer.RightSideBar.Properties.GetEditorByDataLabel<DataDefinitionsPropertyEditor>("Flow Input Data");
                // Order matters: the two list rows come first, then the diagram input.
                propEditor.AssertAddedData(new[] { "StrData", "IntData", "DecimalData" });
                designer.CheckInputPromptIsVisible()
                     .CheckPromptShowsInputs(new[] { "StrData", "IntData", "DecimalData" });

                // Removing through the property editor must update the prompt with no trip through
                // the data designer.
                propEditor.RemoveAddedData(new[] { "StrData" });
                designer.CheckInputPromptIsVisible()
                     .CheckPromptShowsInputs(new[] { "IntData", "DecimalData" });
                propEditor.ShowEditor();

                // A new page object wraps the dialog opened by ShowEditor, since the earlier one
                // belonged to a dialog that was closed.
                dataDesigner = new DataDesignerPage(remoteDriver);
                dataDesigner.ListView.AssertHasRows(new[] { "IntData", "DecimalData" });
            });
        }

        [Test]
        public void MoveInputDataUp()
        {
            WebTestRunner.RunTest(remoteDriver =>
            {
                var designer = new FlowDesignerPage(remoteDriver, FLOW_DESIGNER_TEST_FOLDER_ID, TEST_DESIGNER_FLOW_ID);
                designer.WaitForPortalSpinner();

                DataDesignerPage dataDesigner = designer.OpenInputDataDesigner();
                dataDesigner.ListView.AddRow("a", "String")
                  .AddRow("b", null)
                  .AddRow("c", null)
                  .AddRow("d", null);

                dataDesigner.SaveAndClose();
                // The order a, b, c, d is the baseline for the index arithmetic in the move steps.
                designer.CheckInputPromptIsVisible().CheckPromptShowsInputs("a", "b", "c", "d");

                dataDesigner = designer.OpenInputDataDesigner();

                // Index 3 is the last of the four rows, so only its up action should exist.
                FrameworkUnitTestAssertion.Assert(!dataDesigner.ListView.CanRowMoveDown(3), "Fail: Last row should not have move DOWN action icon");
                FrameworkUnitTestAssertion.Assert(dataDesigner.ListView.CanRowMoveUp(3), "Fail: Last row should have move UP action icon");

                // a,b,c,d: moving index 2 up gives a,c,b,d; moving index 1 up then gives c,a,b,d.
                dataDesigner.ListView.MoveUp(2)
                                     .MoveUp(1);
                dataDesigner.SaveAndClose();

                designer.CheckInputPromptIsVisible().CheckPromptShowsInputs("c", "a", "b", "d");

                dataDesigner = designer.OpenInputDataDesigner();
                // Row 3 (d) moved up two places by key: c,a,b,d becomes c,d,a,b.
                dataDesigner.ListView.MoveUpByKey(3, 2);
                dataDesigner.SaveAndClose();

                designer.CheckInputPromptIsVisible().CheckPromptShowsInputs("c", "d", "a", "b");

                // No fatal validations are expected after the reordering.
                designer.Validation.AssertFatalValidationCount(0);
            });
        }

        [Test]
        public void MoveInputDataDown()
        {
            WebTestRunner.RunTest(remoteDriver =>
            {
                var designer = new FlowDesignerPage(remoteDriver, FLOW_DESIGNER_TEST_FOLDER_ID, TEST_DESIGNER_FLOW_ID);
                designer.WaitForPortalSpinner();

                DataDesignerPage dataDesigner = designer.OpenInputDataDesigner();
                dataDesigner.ListView.AddRow("a", "String")
                  .AddRow("b", null)
                  .AddRow("c", null)
                  .AddRow("d", null);

                dataDesigner.SaveAndClose();
                designer.CheckInputPromptIsVisible().CheckPromptShowsInputs("a", "b", "c", "d");

                dataDesigner = designer.OpenInputDataDesigner();

                // Index 0 is the first row, so only its down action should exist.
                FrameworkUnitTestAssertion.Assert(!dataDesigner.ListView.CanRowMoveUp(0), "Fail: First row should not have move UP action icon");
                FrameworkUnitTestAssertion.Assert(dataDesigner.ListView.CanRowMoveDown(0), "Fail: First row should have move DOWN action icon");

                // a,b,c,d: moving index 0 down gives b,a,c,d; moving index 1 down then gives
                // b,c,a,d.
                dataDesigner.ListView.MoveDown(0)
                                     .MoveDown(1);
                dataDesigner.SaveAndClose();

                designer.CheckInputPromptIsVisible().CheckPromptShowsInputs("b", "c", "a", "d");

                dataDesigner = designer.OpenInputDataDesigner();
                // Row 0 (b) moved down two places by key: b,c,a,d becomes c,a,b,d.
                dataDesigner.ListView.MoveDownByKey(0, 2);
                dataDesigner.SaveAndClose();

                designer.CheckInputPromptIsVisible().CheckPromptShowsInputs("c", "a", "b", "d");

                // No fatal validations are expected after the reordering.
                designer.Validation.AssertFatalValidationCount(0);
            });
        }

        #endregion
    }
}
