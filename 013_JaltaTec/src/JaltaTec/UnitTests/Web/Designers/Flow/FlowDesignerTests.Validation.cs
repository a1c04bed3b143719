/*
 * Browser-driven checks of the flow designer. Each test runs inside WebTestRunner.RunTest, which
 * supplies a driver, and builds page models such as FlowDesignerPage, DesignerValidation and
 * property-grid editors from that one driver. Every test is a strict sequence of UI actions in
 * which each step depends on the state the previous step left: the rows added earlier, the step
 * currently selected, or the dialog currently open. Assertions go through
 * FrameworkUnitTestAssertion or the page models' own Assert helpers, which take an optional
 * failure message.
 */
using System;
using System.Drawing;
using System.Linq;
using JaltaTec.UnitTests.Web;
using JaltaTec.UnitTests.Web.Designers.Flow;
using JaltaTec.UnitTests.Web.Designers.Rule;
using JaltaTec.UnitTests.Web.PageModels.Designer.Helper;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;
using Decisions.UnitTests.Web.Designers.InputDataDesigner;
using Decisions.UnitTests.Web.PageModels.PropertyGrid.Editors;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;

namespace JaltaTec.UnitTests.Web.Designers.Flow
{
    [TestFixture]
    public partial class FlowDesignerTests : BaseUnitTest
    {
        
        

        /// <summary>
        /// Moves one flow through several states: four non-nullable inputs mapped to constant Null
        /// give four fatals, an Object output on EndStep adds one warning, making the inputs
        /// nullable clears the fatals, and a dropped Create Data step adds two fatals that deleting
        /// it removes. A second flow then checks that a private email flow cannot be changed.
        /// </summary>
        [Test]
        public void ValidationTest()
        {
            // The whole test body lives in this lambda, so every page model below shares the same
            // browser session.
            WebTestRunner.RunTest(driver =>
            {
                FlowDesignerPage designerPage = new FlowDesignerPage(driver, FLOW_DESIGNER_TEST_FOLDER_ID, TEST_DESIGNER_FLOW_ID);
                
                
                // checking fatal validations generated only the input data not mapped on the steps
                designerPage.WaitForPortalSpinner();
                // This page model is reassigned later, when the input data designer is reopened to
                // make the inputs nullable.
                var dataDesignerPage = designerPage.OpenInputDataDesigner();
                // Row order matters: later calls address rows by index, so 0 is Name, 1 is Age, 2
                // is IsMarried and 3 is PhoneNumbers.
                dataDesignerPage.ListView
                    .AddRow("Name", "String")
                    .AddRow("Age", "Int32")
                    .AddRow("IsMarried", "Boolean")
                    .AddRow("PhoneNumbers", typeIsList:true);
                // Mapping a not-yet-nullable input to constant Null is what raises a fatal, so
                // four rows mapped this way give the fatal count of 4 asserted below.
                dataDesignerPage.ListView.SetMapping(0, MappingType.Null); 
                dataDesignerPage.ListView.SetMapping(1,MappingType.Null); 
                dataDesignerPage.ListView.SetMapping(2, MappingType.Null); 
                dataDesignerPage.ListView.SetMapping(3, MappingType.Null); 
                dataDesignerPage.SaveAndClose();
                // Waiting for the spinner lets validation recompute from the saved definition
                // before the counts are read.
                designerPage.WaitUntilSpinnerGone();
                DesignerValidation designerValidation = designerPage.Validation;
                FrameworkUnitTestAssertion.Assert(designerValidation.IsValidationDisplayed(),
                    "Fail: Group validation icon does not visible on the flow designer");
                // Expected state at this point: 4 fatal validations and 0 warnings.
                designerValidation.AssertFatalValidationCount(4);
                designerValidation.AssertWarningValidationCount(0);
                
                // checking warning when input mapped as a null on the flow step
                designerPage.LeftSideBar.Toggle(LeftSideToggler.StepsExplorer);
                // The visibility check comes before the click so that a missing node fails with a
                // clear message rather than a failed click.
                FrameworkUnitTestAssertion.Assert(designerPage.LeftSideBar.StepExplorer.NodeTree.IsNodeVisible("EndStep"), "Fail: EndStep step is not displayed on the steps explorer.");
                designerPage.LeftSideBar.StepExplorer.NodeTree.Click("EndStep");
                // The property grid must finish loading for EndStep before the "Output" editor can
                // be found by its label.
                designerPage.RightSideBar.WaitForLoading();
                DataDesignerEditor dataDesignerEditor = designerPage.RightSideBar.Properties.GetEditorByDataLabel<DataDesignerEditor>("Output");
                var outputDesignerPage = dataDesignerEditor.OpenDataDesigner();
                outputDesignerPage.ListView
                    .AddRow("Out", "Object [System]", isNullMappingAllowed:true);
                outputDesignerPage.SaveAndClose();
                designerPage.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(designerValidation.IsValidationDisplayed(),
                    "Fail: Group validation icon does not visible on the flow designer");
                // Only the warning count is checked here; the four input fatals are still present.
                designerValidation.AssertWarningValidationCount(1);
                designerValidation.ClickOnFatalValidationIcon();
                FrameworkUnitTestAssertion.Assert(designerValidation.IsFatalValidationLayerDisplayed(),
                    "Fail: Fatal validation layer is not displayed after clicking on fatal validation icon.");
                
                // The input-null fatals are grouped under the control label "[StartStep]",
                // brackets included, not under each input.
                var startStepValidations = designerValidation.GetValidationsOnControl("[StartStep]");
                string[] expectedValidations = {
                    $"Flow Input Name cannot be null but has a constant Null mapped as input",
                    $"Flow Input Age cannot be null but has a constant Null mapped as input",
                    $"Flow Input IsMarried cannot be null but has a constant Null mapped as input",
                    $"Flow Input PhoneNumbers cannot be null but has a constant Null mapped as input"

                };
                // SequenceEqual compares both order and count, so the expected messages must
                // follow the row order in which the inputs were added.
                FrameworkUnitTestAssertion.Assert(startStepValidations.SequenceEqual(expectedValidations),
                    $"Fail: StartStep validations does not matched. Expected are '{String.Join(",", expectedValidations)}' and actual are '{String.Join(",", startStepValidations)}' ");
                
                designerValidation.ClickOnWarningValidationIcon();
                FrameworkUnitTestAssertion.Assert(designerValidation.IsWarningValidationLayerDisplayed(),
                    "Fail: Warning validation layer is not displayed after clicking on warning validation icon.");
                // The warning and fatal layers are expected to be exclusive: opening the warning
                // layer must leave the fatal layer hidden.
                FrameworkUnitTestAssertion.Assert(!designerValidation.IsFatalValidationLayerDisplayed(2),
                    "Fail: Fatal validation layer is displayed after clicking on warning validation icon.");
                FrameworkUnitTestAssertion.Assert(designerValidation.HasValidations("Output of Out cannot be of type Object"), "Fail: Not getting correct warning validation");
                
                // checking validation when map unmapped Input
                dataDesignerPage = designerPage.OpenInputDataDesigner();
                // Toggling CanBeNull on each of the four rows makes the constant Null mappings
                // legal, which should remove all four fatals.
                dataDesignerPage.ListView.SelectRow(0).ClickCanBeNull();
                dataDesignerPage.ListView.SelectRow(1).ClickCanBeNull();
                dataDesignerPage.ListView.SelectRow(2).ClickCanBeNull();
                dataDesignerPage.ListView.SelectRow(3).ClickCanBeNull();
                dataDesignerPage.SaveAndClose();
                designerPage.WaitUntilSpinnerGone();
                // EndStep is still selected, so the "Out" mapping editor is taken from its
                // properties; setting it to Null keeps the single Object-type warning.
                MappingTypeSelectorEditor mappingTypeEditor= designerPage.RightSideBar.Properties.GetEditorByDataLabel<MappingTypeSelectorEditor>("Out");
                mappingTypeEditor.SelectMappingType(MappingType.Null);
                designerPage.WaitUntilSpinnerGone();
                
                // checking fatal and warning validation globally on onto the flow designer
                designerPage.Canvas.SelectCanvasElementByPoint(new Point(50, 70));
                // Validation is read again after the selection change instead of reusing the
                // earlier object.
                designerValidation = designerPage.Validation;
                // Worked state: the 4 fatals are gone after the inputs became nullable, and 1
                // warning remains from the Object output.
                designerValidation.AssertWarningValidationCount(1);
                designerValidation.AssertFatalValidationCount(0);
                
                // checking automatic fatal validations properly generated in data mismatch error
                designerPage.LeftSideBar.Toggle(LeftSideToggler.Toolbox);
                designerPage.LeftSideBar.ToolBox.NodeTree.WaitForTreeLoading();
                // The dropped step is named "Create Data 1". Having no connections, it raises two
                // fatals: an unconnected 'Done' outcome and missing input connections.
                designerPage.LeftSideBar.ToolBox.DragAndDropOnCanvas("Create Data", new Point(100, 150));
                designerValidation.AssertFatalValidationCount(2, "Not getting expected validation count after taking 'Create Data' step on the flow designer.");
                designerValidation.ClickOnFatalValidationIcon();
                FrameworkUnitTestAssertion.Assert(designerValidation.IsFatalValidationLayerDisplayed(),
                    "Fail: Fatal validation layer is not displayed after clicking on fatal validation icon.");
                var createDataStepValidations = designerValidation.GetValidationsOnControl("Create Data 1");
                expectedValidations = new string[]
                {
                    "Outcome scenario 'Done' is not connected.",
                    "Step has no input connections"
                };
                FrameworkUnitTestAssertion.Assert(createDataStepValidations.SequenceEqual(expectedValidations), $"Fail: Does not getting expected validation for the 'Create Data' step after taking it on the flow designer, expected '{String.Join(",", expectedValidations)}' but getting '{String.Join(",", createDataStepValidations)}' ");
                // The step action layer acts on the step just dropped, which is still selected;
                // deleting it should bring the fatal count back to 0.
                designerPage.Canvas.StepActionLayer.SelectActionOnStep( "Delete");
                designerPage.WaitUntilSpinnerGone();
                designerValidation.AssertFatalValidationCount(0, "Not getting expected validation count after deleting 'Create Data' step from the flow designer.");
                
                // validating email flows on data flow designer
                FlowDesignerPage eDesignerPage = new FlowDesignerPage(driver, "730b116e-57ae-11e9-9e90-08606edaf372", "ccbd8239-c2b8-11ea-aa42-408d5c973c5c");
                eDesignerPage.WaitForPortalSpinner();
                // Selecting the canvas shows the flow-level properties, where the Email group
                // lives.
                eDesignerPage.Canvas.SelectCanvasElementByPoint(new Point(100, 70));
                eDesignerPage.WaitUntilSpinnerGone();
                BasePropertyGrid basePropertyGrid = eDesignerPage.RightSideBar.Properties;
                // The Email and Email Processing Flow groups must be expanded before the "Process
                // Email Response Flow" editor can be found.
                basePropertyGrid.Expand(new string[] {"Email", "Email Processing Flow"});
                SelectElementRegistrationEditor flowEditor= basePropertyGrid.GetEditorByDataLabel<SelectElementRegistrationEditor>("Process Email Response Flow");
                // Removing the selected flow is expected to be refused with a "Warning" dialog
                // rather than applied.
                flowEditor.RemoveSelectedEntity();
                eDesignerPage.WaitUntilSpinnerGone();
                ErrorDialog errorDialog = new ErrorDialog(eDesignerPage, "Warning");
                FrameworkUnitTestAssertion.Assert(errorDialog.GetErrorMessage()
                    .Contains("Email flows cannot be changed when they are 'private'"),
                    "Warning message should be displayed when changing email flows ");
                // Dismissing the dialog leaves no modal open when the test ends.
                errorDialog.ClickOnAction("DISMISS");
            });
        }
        
        /// <summary>
        /// Starts from a flow with no validations, sets the batch begin date to today and the end
        /// date to yesterday, expects one fatal on the Flow entity, then moves the end date to
        /// tomorrow and expects none.
        /// </summary>
        [Test]
        public void FlowSurfaceValidationTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                FlowDesignerPage designerPage = new FlowDesignerPage(driver, 
                    FLOW_DESIGNER_TEST_FOLDER_ID, TEST_DESIGNER_FLOW_ID);
                designerPage.WaitForPortalSpinner();
                DesignerValidation designerValidation = designerPage.Validation;
                FrameworkUnitTestAssertion.Assert(designerValidation.IsValidationDisplayed(), "Fail: Group validation icon does not visible on the flow designer");
                designerValidation.AssertFatalValidationCount(0);
                designerValidation.AssertWarningValidationCount(0);
                // Toggling the right sidebar to Properties and waiting for it to load is needed
                // before the Settings > Enabled group can be expanded.
                designerPage.RightSideBar.Toggle(PropertyGridToggler.Properties);
                designerPage.RightSideBar.WaitForLoading();
                designerPage.RightSideBar.Properties.Expand(new string[] {"Settings", "Enabled"}, true);
                // The begin and end editors are located by data path under Settings > Enabled, not
                // by label.
                DateAndTimeEditor beginBatchEditor = designerPage.RightSideBar.Properties.GetEditorByDataPath<DateAndTimeEditor>(new string[]{"Settings", "Enabled","BeginDate"});
                DateAndTimeEditor endBatchEditor= designerPage.RightSideBar.Properties.GetEditorByDataPath<DateAndTimeEditor>(new string[]{"Settings", "Enabled","EndDate"});
                beginBatchEditor.SelectDateTimeFromCalendar(DateTime.Today);
                // Worked case: begin = today and end = today - 1 puts the end before the begin,
                // which yields exactly one fatal.
                endBatchEditor.SelectDateTimeFromCalendar(DateTime.Today.AddDays(-1));
                designerValidation.AssertFatalValidationCount(1);
                designerValidation.ClickOnFatalValidationIcon();
                FrameworkUnitTestAssertion.Assert(designerValidation.IsFatalValidationLayerDisplayed(),"Fail: Fatal validation layer is not displayed after clicking on fatal validation icon.");
                // The fatal is attached to the "Flow" entity itself rather than to a step.
                designerValidation.AssertValidationOnEntity("Flow", new string[]{ "End Date should be higher than Begin Date"});
                designerValidation.ClickOnFatalValidationIcon();
                // After the panel is toggled and reloaded, the end date editor is looked up again,
                // chained onto Expand, instead of reusing the earlier editor object.
                designerPage.RightSideBar.Toggle(PropertyGridToggler.Properties);
                designerPage.RightSideBar.WaitForLoading();
                endBatchEditor = designerPage.RightSideBar.Properties.Expand(new string[] { "Settings", "Enabled" }, true).GetEditorByDataPath<DateAndTimeEditor>(new string[]{"Settings", "Enabled","EndDate"});
                // End = today + 1 is later than begin = today, so the fatal clears and the count
                // returns to 0.
                endBatchEditor.SelectDateTimeFromCalendar(DateTime.Today.AddDays(1));
                designerValidation.AssertFatalValidationCount(0);
            });
        }

        /// <summary>
        /// Edits the "Data to Create" definition of an existing Create Data step. It adds and
        /// removes rows, adds a duplicate name that is saved with a "1" suffix, and checks that the
        /// input and output mapping editors follow row names through a rename.
        /// </summary>
        [Test]
        public void CreateDataStepTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                FlowDesignerPage designerPage = new FlowDesignerPage(driver, "1443eeeb-e422-11e9-9c41-e0d55e923878", 
                    "857622d6-7408-11ea-aa18-408d5c973c5c");
                designerPage.WaitForPortalSpinner();
                designerPage.LeftSideBar.Toggle(LeftSideToggler.StepsExplorer);
                StepExplorer stepExplorer = designerPage.LeftSideBar.StepExplorer;
                // The Create Data step is selected through the steps explorer so that its editors
                // show in the right sidebar.
                stepExplorer.NodeTree.Click("Create Data");
                designerPage.RightSideBar.WaitForLoading();
                BasePropertyGrid propertiesPanel = designerPage.RightSideBar.Properties;
                DataDesignerEditor dataToCreateEditor = propertiesPanel.GetEditorByDataLabel<DataDesignerEditor>("Data to Create");
                DataDesignerPage dataToCreatePage = dataToCreateEditor.OpenDataDesigner();
                dataToCreatePage.ListView.AddRow("FirstRow", "Date Time");
                dataToCreatePage.ListView.AddRow("SecondRow");
                dataToCreatePage.SaveAndClose();
                // After saving, the editor should list both rows, FirstRow and SecondRow.
                dataToCreateEditor.AssertItemCounts(2, "Form Input Data is not added",5);
                dataToCreateEditor.AssertAddedData("FirstRow", "SecondRow");
                // Rows can be removed straight from the editor without reopening the designer; one
                // row, SecondRow, remains.
                dataToCreateEditor.RemoveAddedData("FirstRow");
                dataToCreateEditor.AssertItemCounts(1, "Added input data does not get removed");
                dataToCreateEditor.AssertAddedData("SecondRow");
               
                
                /* if we added same field twice then design should append '1' on the
                field name and show fatal validation */
                
                // adding same field again
                propertiesPanel = designerPage.RightSideBar.Properties;
                // The properties panel and editor are fetched again after the removal before the
                // designer is reopened.
                dataToCreateEditor = propertiesPanel.GetEditorByDataLabel<DataDesignerEditor>("Data to Create");
                dataToCreatePage = dataToCreateEditor.OpenDataDesigner();
                // Adding "SecondRow" while a row with that name exists raises a "Duplicated name"
                // fatal inside the designer; once saved, the new row is kept as "SecondRow1".
                dataToCreatePage.ListView.AddRow("SecondRow");
                dataToCreatePage.Validation.AssertHasFatalValidations("Duplicated name 'SecondRow'");
                dataToCreatePage.SaveAndClose();
                dataToCreateEditor.AssertItemCounts(2, "Form Input Data is not added");
                dataToCreateEditor.AssertAddedData("SecondRow","SecondRow1");
                // After the save the two rows have distinct names, so the editor itself must show
                // no validation.
                FrameworkUnitTestAssertion.Assert(!dataToCreateEditor.HasValidation(),"Validation should not be displayed on DataDefinitionEditor because two row added with the same name");
                // Removing the original "SecondRow" leaves only the renamed "SecondRow1".
                dataToCreateEditor.RemoveAddedData("SecondRow");
                dataToCreateEditor.AssertItemCounts(1, "Added input data does not get removed");
                dataToCreateEditor.AssertAddedData( "SecondRow1");
                
                // validating mapped inputs and output for the added input
                MappingTypeSelectorEditor inputMappingEditor =
                    propertiesPanel.GetEditorByDataPath<MappingTypeSelectorEditor>("[Inputs,Second Row1]");
                MappingTypeSelectorEditor outputMappingEditor =
                    propertiesPanel.GetEditorByDataPath<MappingTypeSelectorEditor>("[Outputs,Done,Second Row1]");
                FrameworkUnitTestAssertion.Assert(inputMappingEditor.IsLoaded(),"Mapping editor is not displayed form inputs");
                FrameworkUnitTestAssertion.Assert(outputMappingEditor.IsLoaded(), "Mapping editor is not displayed form outputs");
                
                // editing given row name
                dataToCreateEditor = propertiesPanel.GetEditorByDataLabel<DataDesignerEditor>("Data to Create");
                dataToCreatePage = dataToCreateEditor.OpenDataDesigner();
                // Row 0 is the only row left, SecondRow1, and it is renamed to SecondRow2.
                dataToCreatePage.ListView.SelectRow(0);
                dataToCreatePage.ListView.SetRowName("SecondRow2");
                dataToCreatePage.SaveAndClose();
                designerPage.RightSideBar.WaitUntilSpinnerGone();
                // A rename must not add a row, so the count stays at 1.
                dataToCreateEditor.AssertItemCounts(1, "Given Input Data is not added");
                // After the rename the old "Second Row1" paths must be gone and the new "Second
                // Row2" paths must be present. This shows the mapping editors are renamed, not
                // duplicated.
                inputMappingEditor =  propertiesPanel.GetEditorByDataPath<MappingTypeSelectorEditor>("[Inputs,Second Row1]");
                outputMappingEditor =
                    propertiesPanel.GetEditorByDataPath<MappingTypeSelectorEditor>("[Outputs,Done,Second Row1]");
                FrameworkUnitTestAssertion.Assert(!inputMappingEditor.IsLoaded(),"Multiple inputs are displayed when editing the input data name");
                FrameworkUnitTestAssertion.Assert(!outputMappingEditor.IsLoaded(), "Multiple outputs are displayed when editing the input data name");
                inputMappingEditor =  propertiesPanel.GetEditorByDataPath<MappingTypeSelectorEditor>("[Inputs,Second Row2]");
                outputMappingEditor =
                     propertiesPanel.GetEditorByDataPath<MappingTypeSelectorEditor>("[Outputs,Done,Second Row2]");
                FrameworkUnitTestAssertion.Assert(inputMappingEditor.IsLoaded(),"Mapping editor is not displayed form inputs");
                FrameworkUnitTestAssertion.Assert(outputMappingEditor.IsLoaded(), "Mapping editor is not displayed form outputs");
            });
        }

        /// <summary>
        /// Adds a unit test through the flow designer with one int input and an evaluation rule,
        /// saves the rule, runs all unit tests in the debugger, checks the results, deletes the new
        /// test, and confirms that it leaves both the runner and the Data Samples tree.
        /// </summary>
        [Test]
        public void AddUnitTest()
        {
            string flowId = "7706d14b-c5a7-11ea-aa42-408d5c973c5c";
            string folderId = "aae4451b-8871-11ea-81b3-9cb6d0e0433d";
            WebTestRunner.RunTest(driver => {
                FlowDesignerPage designerPage = new FlowDesignerPage(driver, folderId, flowId);
                designerPage.WaitForPortalSpinner();
                // The GUID suffix gives each run a unique rule name, so results and deletion
                // target only this run's test.
                string ruleName = $"test_{Guid.NewGuid()}";
                // The single unit test input is "number", of type int, with the value 12.
                RuleDesignerPage ruleDesignerPage = designerPage.AddUnitTestAndEditEvaluationRule(ruleName, new UnitTestInputData[]
                {
                    new UnitTestInputData()
                    {
                        Name = "number",
                        Value = 12,
                        Type = typeof(int)
                    }
                });
                // The condition uses the Equals operator on the "value2" input set to 22, built
                // against the "Outcome_ Done_ Num Out" data label.
                ruleDesignerPage.BuildCondition(operatorCode: "Equals", new RuleBuilderInput()
                {
                    Type = typeof(int),
                    DataLabel = "value2",
                    Value = 22
                }, "Outcome_ Done_ Num Out");
                // Closing the rule designer brings up a "Save Rule" registration dialog, and the
                // test waits for saving after confirming it.
                ruleDesignerPage.Header.ClickOnCloseIcon();
                ElementRegistrationDialog registrationDialog = new ElementRegistrationDialog(ruleDesignerPage, "Save Rule");
                registrationDialog.Save();
                ruleDesignerPage.Header.WaitForSaving();
                designerPage = new FlowDesignerPage(driver, "AddInputs", 0); //the flow is not loaded we are not seeing the flow so passing invalid flow and folder
                // The "Edit Unit Test" dialog is found by its title and closed to get back to the
                // designer.
                PropertyGridDialog gridDialog = new PropertyGridDialog(designerPage, "Edit Unit Test");
                gridDialog.Close();
                designerPage.WaitUntilSpinnerGone();
                // Debug opens the unit test runner, which is modelled as a separate page on the
                // same driver.
                designerPage.Header.Debug();
                designerPage.Header.WaitForSaving();
                var unitTestRunnerPage = new UnitTestsRunnerPage(driver);
                unitTestRunnerPage.RunAll();
                unitTestRunnerPage.WaitUntilSpinnerGone();
                // Three tests must pass: the new rule test plus the "AssertInput" and
                // "AssertStepOutput" tests.
                unitTestRunnerPage.AssertUnitTestsResult(ruleName, true);
                unitTestRunnerPage.AssertUnitTestsResult("AssertInput", true);
                unitTestRunnerPage.AssertUnitTestsResult("AssertStepOutput", true);
                // deleting after completion to don't mess other tests
                unitTestRunnerPage.DeleteUnitTest(ruleName);
                // UnitTestCountWithWait polls for up to 5 seconds until 5 tests remain after the
                // deletion; the message reports the actual UnitTestCount if it does not.
                FrameworkUnitTestAssertion.Assert(unitTestRunnerPage.UnitTestCountWithWait(timeout:5, expectedUnitTest:5), $"Added unit tests is not get deleted after deleting it, Expected unit tests after deleting one is: '5' but getting: {unitTestRunnerPage.UnitTestCount()}");
                // The debugger dialog is titled after the flow, "Debugging: AddInputs", and
                // closing it returns to the designer.
                PropertyGridDialog debuggerDialog = new PropertyGridDialog(unitTestRunnerPage, "Debugging: AddInputs");
                debuggerDialog.Close();
                designerPage.WaitUntilSpinnerGone();
                designerPage = new FlowDesignerPage(driver, "AddInputs", 0);
                DataSamples dataSamples = designerPage.LeftSideBar.DataSamples;
                // Under the "Unit Tests" node of Data Samples, the deleted rule name must no
                // longer appear as a child.
                FrameworkUnitTestAssertion.Assert(!dataSamples.NodeTree.HasChildNode("Unit Tests", ruleName),"Fail: After deleting unit test from debugger it is still displaying in flow desginer");
            });
        }
    }
}
