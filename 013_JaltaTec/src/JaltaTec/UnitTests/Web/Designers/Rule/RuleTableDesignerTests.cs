/*
 * Browser-driven NUnit tests for the rule table designer, run entirely through page-model objects.
 * Each test hands a lambda to WebTestRunner.RunTest, which supplies the driver. The lambda opens a
 * RuleTableDesignerPage for a stored rule by id and name, changes it through page-model calls
 * (input data, columns, rows, phrases, outputs), then checks the resulting state with
 * Ensure/Assert calls. Debugging is driven through DebugDialog, and its results are read from a
 * separate TruthTableDebuggerPage. The expected counts and texts depend on the starting layout of
 * the stored rules named by the constants below, or, for the DMN test, on a rule table imported
 * from a resource file before the browser session starts.
 */
using TorveNor;
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests.Web.PageModels;
using JaltaTec.UnitTests.Web.PageModels.Common.Action;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.PageControls;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;
using Decisions.UnitTests.Web.Designers.InputDataDesigner;
using Decisions.UnitTests.Web.PageModels.Dialogs;
using NUnit.Framework;
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;
using OpenQA.Selenium.Support.UI;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Tuple = System.Tuple;
using Decisions.UnitTests.Web.Designers.Rule.Pages;

namespace JaltaTec.UnitTests.Web.Designers.Rule
{
    /// <summary>
    /// The category attribute files every test in this fixture under Designer / Rule Designer.
    /// </summary>
    [FrameworkUnitTestCategory("Designer", "Rule Designer")]
    [TestFixture]
    class RuleTableDesignerTests : BaseUnitTest
    {
        /// <summary>
        /// Always opened together with SINGLE_DATA_RETURN_RULETABLE_NAME; the fixed row, column and
        /// output counts asserted in the tests that use this pair depend on how this stored rule is
        /// laid out.
        /// </summary>
        public const string RULE_ID = "c7a0bf9d-de39-11ea-8752-283a4d1f53ae";
        /// <summary>
        /// Paired with EMPTY_RULE_NAME for tests that start from an unconfigured table: the first
        /// debug run is expected to report "Rule is not configured", and the first validation check
        /// expects a missing header mapping.
        /// </summary>
        public const string EMPTY_RULE_ID = "7f63cf95-11cc-11eb-aa72-408d5c973c5c";
        public const string EMPTY_RULE_NAME = "EmptyRuleTable";
        /// <summary>
        /// Used, together with PAGE_NAME, only by CreateRuleTableFromGallery to open the folder
        /// view where new rules are created.
        /// </summary>
        public const string GALLERY_FOLDER_ID = "d97880f6-7f36-11e6-89d2-a9a21ea24109";
        public const string PAGE_NAME = "List";
        public const string SINGLE_DATA_RETURN_RULETABLE_NAME = "ValidationRuleTable";


        [Test]
        public void AddConditionAndDebugTest()
        {
            // Debugs the empty rule first, then adds inputs, three condition columns and two rows,
            // and finally debugs again with real inputs to check each phrase's evaluation.
            WebTestRunner.RunTest((driver) =>
            {
                // Debugging starts before anything is configured, so the first debugger run is
                // expected to fail with a configuration error.
                RuleTableDesignerPage ruleTableDesignerPage = new RuleTableDesignerPage(driver, EMPTY_RULE_ID, EMPTY_RULE_NAME);
                ruleTableDesignerPage.Header.Debug();

                DebugDialog debugDialog = new DebugDialog(ruleTableDesignerPage);
                debugDialog.StartDebugging();

                // The debugger page is built from the driver rather than from the designer page,
                // so it is read as its own page after StartDebugging.
                TruthTableDebuggerPage debuggerPage = new TruthTableDebuggerPage(driver);

                //Ensure Error message to configure
                debuggerPage.EnsureErrorMessage("Rule is not configured");
                // The debugger must be closed before the designer underneath can be used again.
                debuggerPage.Close();

                //Configure input data
                var inputDataDesignerPage = ruleTableDesignerPage.OpenInputDataDesigner();
                // Declares two inputs, a String named Name and a PersonDetails named Person; the
                // extra boolean arguments on the second row are passed through to the list view as
                // given.
                inputDataDesignerPage.ListView.AddRow("Name", "String");
                inputDataDesignerPage.ListView.AddRow("Person", "PersonDetails", false, false, true);
                inputDataDesignerPage.SaveAndClose();
                ruleTableDesignerPage.CheckPromptShowsInputs("Name", "Person");
                // Saving the input data is expected to create one header column per input, two in
                // all.
                ruleTableDesignerPage.EnsureSyncInputDataToHeaderColumns(2, "Name", "Person");

                //Configure Design
                ruleTableDesignerPage.AddColumn();
                // The new column is at index 2 and is bound to the Archived member of Person, so
                // the header phrase texts become Name, Person and Person.Archived.
                ruleTableDesignerPage.SelectDataElement(2, "Person", "Archived");

                ruleTableDesignerPage.EnsureHeaderPhraseCount(3);
                ruleTableDesignerPage.EnsureHeaderPhraseColumn("Name", "Person", "Person.Archived");

                // Two Contains phrases go into the same cell (row 0, column 0). Their order
                // matters: the debugger checks later address "john" as phrase 0 and "j" as phrase
                // 1.
                ruleTableDesignerPage.AddPhrase(0, 0, "Contains",
                    new RuleBuilderInput
                    {
                        DataLabel = "value",
                        Value = "john",
                        Type = typeof(string)
                    });

                ruleTableDesignerPage.AddPhrase(0, 0, "Contains",
                    new RuleBuilderInput
                    {
                        DataLabel = "value",
                        Value = "j",
                        Type = typeof(string)
                    });
                // The Person column gets Exists and the Person.Archived column gets Is False, so
                // row 0 needs an existing Person that is not archived.
                ruleTableDesignerPage.AddPhrase(0, 1, "Exists", null);
                ruleTableDesignerPage.AddPhrase(0, 2, "Is False", null);

                // Row 1 repeats the pattern with Contains "admin" on Name and Is True on
                // Person.Archived.
                ruleTableDesignerPage.AddRow();
                ruleTableDesignerPage.AddPhrase(1, 0, "Contains",
                    new RuleBuilderInput
                    {
                        DataLabel = "value",
                        Value = "admin",
                        Type = typeof(string)
                    });
                ruleTableDesignerPage.AddPhrase(1, 1, "Exists", null);
                ruleTableDesignerPage.AddPhrase(1, 2, "Is True", null);

                // Setting result outputs
                ruleTableDesignerPage.SetBoolConstantToCell(0, 4, true);
                // Both rows output the constant true in cell column 4, so a row's result only
                // shows whether its conditions matched.
                ruleTableDesignerPage.SetBoolConstantToCell(1, 4, true);

                //Debug again
                ruleTableDesignerPage.Header.Debug();
                // A fresh DebugDialog is created for the second run instead of reusing the one
                // from the first run.
                debugDialog = new DebugDialog(ruleTableDesignerPage);
                debugDialog.UnitTestsRunnerPage.InputTextField("Name", "john");

                //Set Person
                var personEditor = debugDialog.UnitTestsRunnerPage.InputsPropertyGrid.GetEditorByDataLabel<GridPopupEditor>("Person");
                // Person is filled in through a popup property grid, and only its Name is set, to
                // "test"; Archived is left as the editor starts it.
                personEditor.PickValue();
                var dialog = new PropertyGridDialog(debugDialog, "Edit", true, true);
                var stringEditor = dialog.PropertyGrid.GetEditorByDataLabel<StringEditor>("Name");
                stringEditor.Text = "test";
                dialog.SubmitValueOnPropertyGrid();
                // Waits for the spinner so that debugging is not started while the submitted
                // Person value is still being applied.
                debugDialog.WaitUntilSpinnerGone();

                debugDialog.StartDebugging();

                debuggerPage = new TruthTableDebuggerPage(driver);
                // Traced with Name = "john": row 0 matches because "john" contains both "john" and
                // "j", while row 1 fails on its first phrase, "john Contains admin". The
                // per-phrase checks below use (row, column, text, result, phrase index).
                debuggerPage.EnsureDebugResult(true, false);
                debuggerPage.EnsureRuleStepEval(0, 0, "john Contains john", true, 0);
                debuggerPage.EnsureRuleStepEval(0, 0, "john Contains j", true, 1);
                debuggerPage.EnsureRuleStepEval(1, 0, "john Contains admin", false, 0);
                debuggerPage.Close();
            });
        }

        [Test]
        public void UndoRedoTest()
        {
            WebTestRunner.RunTest((driver) =>
            {
                // Same input setup as the debug test, used here as the change that undo and redo
                // must reverse.
                RuleTableDesignerPage ruleTableDesignerPage = new RuleTableDesignerPage(driver, EMPTY_RULE_ID, EMPTY_RULE_NAME);
                var inputDataDesignerPage = ruleTableDesignerPage.OpenInputDataDesigner();
                inputDataDesignerPage.ListView.AddRow("Name", "String");
                inputDataDesignerPage.ListView.AddRow("Person", "PersonDetails", false, false, true);
                inputDataDesignerPage.SaveAndClose();
                ruleTableDesignerPage.CheckPromptShowsInputs("Name", "Person");
                ruleTableDesignerPage.EnsureSyncInputDataToHeaderColumns(2, "Name", "Person");

                // Two undo steps are expected to bring back the initial state: a single header
                // column showing the placeholder, and no inputs in the prompt.
                ruleTableDesignerPage.ClickUnDo().ClickUnDo();

                ruleTableDesignerPage.EnsureSyncInputDataToHeaderColumns(1, "[Select Data Element]");
                ruleTableDesignerPage.CheckPromptDoesNotShowInputs();


                // Two redo steps must restore both inputs in the prompt and both synced header
                // columns.
                ruleTableDesignerPage.ClickReDo().ClickReDo();
                ruleTableDesignerPage.CheckPromptShowsInputs("Name", "Person");
                ruleTableDesignerPage.EnsureSyncInputDataToHeaderColumns(2, "Name", "Person");
            });
        }

        [Test]
        public void ValidationTest()
        {
            WebTestRunner.RunTest((driver) =>
            {
                RuleTableDesignerPage ruleTableDesignerPage = new RuleTableDesignerPage(driver, EMPTY_RULE_ID, EMPTY_RULE_NAME);

                // Message expected on a header column that has no input data mapped to it.
                string expectedValidation = "Mapping is not selected";
                //Header validation
                ruleTableDesignerPage.EnsureHeaderValidation(0, expectedValidation);
                // At the start the header mapping is the only validation issue counted.
                ruleTableDesignerPage.CheckValidationIssues(1);

                //Ensure validation for expected input
                ruleTableDesignerPage.EnsureExpectedValueValidation(0, 0, BreakLevel.Fatal, "No rule step selected");

                // Configure inputs
                var inputDataDesignerPage = ruleTableDesignerPage.OpenInputDataDesigner();
                inputDataDesignerPage.ListView.AddRow("Name", "String");
                // Once the Name input exists, header column 0 gets mapped and its message is
                // expected to go away.
                inputDataDesignerPage.SaveAndClose();

                // Header validation should be successfull now
                ruleTableDesignerPage.EnsureNoHeaderValidation(0);

                // The empty string is the point of this phrase: the test expects an empty value to
                // be reported as a null property value.
                ruleTableDesignerPage.AddPhrase(0, 0, "Contains",
                    new RuleBuilderInput
                    {
                        DataLabel = "value",
                        Value = string.Empty,
                        Type = typeof(string)
                    });

                // The count stays at 1 because the header issue is gone and the null-value issue
                // has taken its place.
                ruleTableDesignerPage.CheckValidationIssues(1);
                ruleTableDesignerPage.EnsureExpectedValueValidation(0, 0, BreakLevel.Fatal, "Property value can't be null.");

                // Opening the fatal validation icon lists the same single issue in the global
                // validation list.
                ruleTableDesignerPage.Validation.ClickOnFatalValidationIcon();
                ruleTableDesignerPage.Validation.AssertFatalValidationCount(1);
                FrameworkUnitTestAssertion.Assert(ruleTableDesignerPage.Validation.HasValidations("Property value can't be null."),
                    "Global validations should contain 'Property value can't be null.'");

                // Enter value in UI
                ruleTableDesignerPage.SetIntersectionValue(0, 0, "john", "john");

                // Ensure that "Expected value" validation success now
                ruleTableDesignerPage.EnsureNoExpectedValueValidation(0, 0);
                ruleTableDesignerPage.CheckValidationIssues(0);
                // Baseline of one output column, which the cancelled add below must leave
                // unchanged.
                ruleTableDesignerPage.EnsureHeaderOutputCount(1);

                // Cancel output configuration dialog
                ruleTableDesignerPage.ClickOnAddOutputIcon();
                // The Add Output Data dialog is closed without submitting, so no output may be
                // added.
                var dialog = new PropertyGridDialog(ruleTableDesignerPage, "Add Output Data", true, true);
                dialog.Close();
                ruleTableDesignerPage.WaitUntilSpinnerGone();
                // And check that no output added
                ruleTableDesignerPage.EnsureHeaderOutputCount(1);

                // Add output data but leave output data name empty
                ruleTableDesignerPage.AddOutputData("New Output 1", "String");

                // The new output adds two fatal issues: the result cell (0, 1) and the default
                // (no-match) result for output 1. Setting the cell clears one, leaving 1, and
                // clearing the cell again brings the count back to 2.
                ruleTableDesignerPage.CheckValidationIssues(2);
                ruleTableDesignerPage.EnsureResultValidation(0, 1, BreakLevel.Fatal, "Property Specified New Output 1 can't be null.");
                ruleTableDesignerPage.SetInlineResultValue(0, 1, "text result", "text result");
                //Ensure that no Specified New Output 1 validation
                ruleTableDesignerPage.EnsureNoResultValidation(0, 1);
                ruleTableDesignerPage.CheckValidationIssues(1);

                //Set result data
                ruleTableDesignerPage.SetInlineResultValue(0, 1, string.Empty, string.Empty);
                ruleTableDesignerPage.CheckValidationIssues(2);
                ruleTableDesignerPage.EnsureResultValidation(0, 1, BreakLevel.Fatal, "Property Specified New Output 1 can't be null.");
                ruleTableDesignerPage.Validation.ClickOnFatalValidationIcon();
                FrameworkUnitTestAssertion.Assert(ruleTableDesignerPage.Validation.HasValidations("Property Specified New Output 1 can't be null."),
                    "Global validations should contain 'Property Specified New Output 1 can't be null.'");

                //Set result data
                ruleTableDesignerPage.SetInlineResultValue(0, 1, "text result", "text result");
                // With the cell value restored, the single remaining issue is the default result
                // for the new output, checked next.
                ruleTableDesignerPage.EnsureNoResultValidation(0, 1);
                ruleTableDesignerPage.CheckValidationIssues(1);

                ruleTableDesignerPage.EnsureDefaultResultValidation(1, BreakLevel.Fatal, "Property New Output 1 can't be null.");
                // Switch off validation
                ruleTableDesignerPage.ToggleNoMatchOutcome();

                ruleTableDesignerPage.EnsureNoDefaultResultValidation(1);
                ruleTableDesignerPage.CheckValidationIssues(0);
                // Turn on validation
                ruleTableDesignerPage.ToggleNoMatchOutcome();
                ruleTableDesignerPage.EnsureDefaultResultValidation(1, BreakLevel.Fatal, "Property New Output 1 can't be null.");

                // Set default result value
                ruleTableDesignerPage.SetInlineDefaultResultValue(1, "default text result", "default text result");
                ruleTableDesignerPage.EnsureNoDefaultResultValidation(1);
                ruleTableDesignerPage.CheckValidationIssues(0);
                    
                // Add new element
                inputDataDesignerPage = ruleTableDesignerPage.OpenInputDataDesigner();
                // Adds an input of type Object so that an Is phrase is placed on an element the
                // designer cannot construct.
                inputDataDesignerPage.ListView.AddRow("object", "Object", false, false, true);
                inputDataDesignerPage.SaveAndClose();
                ruleTableDesignerPage.WaitUntilSpinnerGone();


                ruleTableDesignerPage.AddPhrase(0, 1, "Is", null);
                // The phrase layer is closed before the validation counts are read.
                ruleTableDesignerPage.CloseLayer();

                // The one-argument check still finds no issues, while the NoBreak-level check
                // finds one, so the Object warning is not counted at the level the earlier checks
                // used.
                ruleTableDesignerPage.CheckValidationIssues(0);
                // Select element of type "Object"
                ruleTableDesignerPage.CheckValidationIssues(1, BreakLevel.NoBreak);
                ruleTableDesignerPage.EnsureExpectedValueValidation(0, 1, BreakLevel.NoBreak, "Object cannot be picked, parameterless constructor not found");

                // Uncheck input data element
                inputDataDesignerPage = ruleTableDesignerPage.OpenInputDataDesigner();
                // Row 0 is the Name input, so removing it leaves header column 0 pointing at a
                // path that no longer exists.
                inputDataDesignerPage.ListView.RemoveRow(0);
                inputDataDesignerPage.SaveAndClose();
                ruleTableDesignerPage.EnsureHeaderValidation(0, "Selected path is not valid");
            });
        }

        /// <summary>
        /// Two inputs, Age as int and Name as string; SyncInputDataToHeaders fills them in and
        /// expects exactly inputData.Length (2) header columns back, in this order.
        /// </summary>
        public DataDescription[] inputData = new[] { new DataDescription(new QuameVex(typeof(int)), "Age"), new DataDescription(new QuameVex(typeof(string)), "Name") };
        [Test]
        public void SyncInputDataToHeaders()
        {
            WebTestRunner.RunTest((remoteDriver) =>
            {
                RuleTableDesignerPage ruleTableDesignerPage = new RuleTableDesignerPage(remoteDriver, RULE_ID, SINGLE_DATA_RETURN_RULETABLE_NAME);

                // Waits for the portal spinner before typing, so the input data designer is not
                // driven while the page is still loading.
                ruleTableDesignerPage.WaitForPortalSpinner();
                ruleTableDesignerPage.FillInputData(remoteDriver, inputData);
                ruleTableDesignerPage.EnsureSyncInputDataToHeaderColumns(inputData.Length, inputData);
            });
        }


        [Test]
        public void AddAndRemoveOutput()
        {
            // Number of outputs added and then removed again.
            int colsCount = 3;
            WebTestRunner.RunTest((remoteDriver) =>
            {
                RuleTableDesignerPage ruleTableDesignerPage = new RuleTableDesignerPage(remoteDriver, RULE_ID, SINGLE_DATA_RETURN_RULETABLE_NAME);
                // The stored rule starts with one output column, so after adding output i there
                // are i + 1 outputs and i DPC icons; for example, i = 1 gives 2 outputs and 1
                // icon.
                for (int i = 1; i <= colsCount; i++)
                {
                    ruleTableDesignerPage.AddOutputData("output head" + i);
                    ruleTableDesignerPage.EnsureHeaderOutputCount(i + 1);
                    ruleTableDesignerPage.EnsureDpcIconCount(i);
                }

                // Outputs are removed from the highest index down. i = 3 leaves 3 outputs and 2
                // icons, and the loop ends at 1 output and 0 icons, back at the starting layout.
                for (int i = colsCount; i > 0; i--)
                {
                    ruleTableDesignerPage.RemoveOutput(i);
                    ruleTableDesignerPage.EnsureHeaderOutputCount(i);
                    ruleTableDesignerPage.EnsureDpcIconCount(i - 1);
                }
            });
        }
        
        [Test]
        public void AddAndRemoveColumn()
        {
            int colsCount = 3;

            WebTestRunner.RunTest((remoteDriver) =>
            {
                RuleTableDesignerPage ruleTableDesignerPage = new RuleTableDesignerPage(remoteDriver, RULE_ID, SINGLE_DATA_RETURN_RULETABLE_NAME);

                // Binds a new column at index 2 to Name so the designer differs from its saved
                // state before the close is attempted.
                ruleTableDesignerPage.AddColumn();
                ruleTableDesignerPage.SelectDataElement(2, "Name");

                ruleTableDesignerPage.Header.ClickOnCloseIcon();
                // Should be a Save Dialog because in this state current designer is different from the latest save
                SaveDialog saveDialog = new SaveDialog(ruleTableDesignerPage, "Save Rule");
                FrameworkUnitTestAssertion.Assert(saveDialog.IsDialogDisplayed(TimeSpan.FromSeconds(5)),
                    "Save dialog is not displayed when closing desiger after adding colomn");
                // Closing the save dialog leaves the designer open and the change unsaved, so the
                // column removals below still act on this page.
                saveDialog.Close();
                ruleTableDesignerPage.WaitUntilSpinnerGone();

                // Removing columns 2 and then 1 leaves a single input column, which the loop's
                // expected count of 1 + i relies on.
                ruleTableDesignerPage.RemoveColumn(2);

                ruleTableDesignerPage.RemoveColumn(1);

                // Each added column is unbound and brings one warning icon, so after i additions
                // there are 1 + i input columns and i warnings.
                for (int i = 1; i <= colsCount; i++)
                {
                    ruleTableDesignerPage.AddColumn();
                    ruleTableDesignerPage.AssertInputColumnCount(1 + i);
                    ruleTableDesignerPage.EnsureWarnIconCount(i);
                }

                // Removal goes from the highest index down; for example, i = 3 leaves 3 columns
                // and 2 warnings, and the loop ends at 1 column with no warnings.
                for (int i = colsCount; i > 0; i--)
                {
                    ruleTableDesignerPage.RemoveColumn(i);
                    ruleTableDesignerPage.AssertInputColumnCount(i);
                    ruleTableDesignerPage.EnsureWarnIconCount(i - 1);
                }
            });
        }

        [Test]
        public void AddAndRemoveRow()
        {
            // Rows added on top of the one row the stored rule already has, giving 8 rows.
            int rowsCount = 7;

            WebTestRunner.RunTest((remoteDriver) =>
            {
                RuleTableDesignerPage ruleTableDesignerPage = new RuleTableDesignerPage(remoteDriver, RULE_ID, SINGLE_DATA_RETURN_RULETABLE_NAME);

                ruleTableDesignerPage.AddRows(rowsCount);
                ruleTableDesignerPage.WaitUntilSpinnerGone();
                ruleTableDesignerPage.EnsureRowCount(rowsCount + 1);
                // The table is expected to have 6 columns, so 8 rows give 8 * 6 = 48 cells.
                ruleTableDesignerPage.AssertColumnCount(6);
                ruleTableDesignerPage.AssertTableCellCount(8 * 6);

                // Rows are removed from index 7 down to 1, and row 0 is kept. After removing row
                // i, i rows and 6 * i cells remain; for example, 7 rows and 42 cells after the
                // first pass, and 1 row and 6 cells at the end.
                for (int i = rowsCount; i > 0; i--)
                {
                    ruleTableDesignerPage.RemoveRow(i);
                    ruleTableDesignerPage.EnsureRowCount(i);
                    ruleTableDesignerPage.AssertColumnCount(6);
                    ruleTableDesignerPage.AssertTableCellCount(6 * i);
                }
            });
        }

        [Test]
        public void AddAndRemoveRulesIntoCell()
        {
            int rowIndex = 0;
            int colIndex = 0;
            /*
                tuple.Item1 -> Rule name
                tuple.Item2 -> Right hand side value
            */
            List<Tuple<string, int>> rulesData = new List<Tuple<string, int>>()  {
                Tuple.Create("Greater Than", 18),
                Tuple.Create("Less Than", 60),
            };

            // Adds two int comparisons into cell (0, 0), edits their values, then removes them
            // from the last to the first, checking the phrase count after each step.
            WebTestRunner.RunTest((remoteDriver) =>
            {

                RuleTableDesignerPage ruleTableDesignerPage = new RuleTableDesignerPage(remoteDriver, RULE_ID, SINGLE_DATA_RETURN_RULETABLE_NAME);
                ruleTableDesignerPage.WaitForPortalSpinner();

                string ruleName;
                int rhsValue;
                RuleBuilderInput input;
                // Add rule configurations
                for (int i = 0; i < rulesData.Count; i++)
                {

                    (ruleName, rhsValue) = rulesData[i];
                    // The comparison's right-hand value is entered through the "value2" data label
                    // as an int.
                    input = new RuleBuilderInput { DataLabel = "value2", Type = typeof(int), Value = rhsValue };

                    ruleTableDesignerPage.AddPhrase(rowIndex, colIndex, ruleName, input);
                    // A fixed two-second pause lets the cell update before its phrase count is
                    // read.
                    Thread.Sleep(2000);
                    ruleTableDesignerPage.EnsureConditionsCount(rowIndex, colIndex, (i + 1));
                    // Phrase text is the verb joined directly to the value with no space, for
                    // example "Greater Than18".
                    ruleTableDesignerPage.AssertPhraseInCell(rowIndex, colIndex, i, ruleName + rhsValue.ToString());
                }

                // Edit rule values
                var rhsNewValues = new List<int>() { 34, 56 };
                for (int i = 0; i < rulesData.Count; i++)
                {
                    (ruleName, rhsValue) = rulesData[i];
                    // Editing changes only the value, so the count stays at 2 and the text
                    // becomes, for example, "Less Than56".
                    ruleTableDesignerPage.EditPhrase(rowIndex, colIndex, i, new RuleBuilderInput { Type = typeof(int), DataLabel = "value2", Value = rhsNewValues[i] });
                    ruleTableDesignerPage.EnsureConditionsCount(rowIndex, colIndex, 2);
                    ruleTableDesignerPage.AssertPhraseInCell(rowIndex, colIndex, i, ruleName + rhsNewValues[i].ToString());
                }
                // Remove rules
                for (int i = rulesData.Count; i > 0; i--)
                {
                    (ruleName, rhsValue) = rulesData[i - 1];
                    // Removes the last phrase first: i = 2 removes index 1 and leaves 1, then i =
                    // 1 removes index 0 and leaves 0.
                    ruleTableDesignerPage.RemovePhrase(rowIndex, colIndex, (i - 1));
                    Thread.Sleep(2000);
                    ruleTableDesignerPage.EnsureConditionsCount(rowIndex, colIndex, (i - 1));
                }
            });
        }

        [Test]
        public void CreateRuleTableFromGallery()
        {
            // Gererate random name for the new rule
            string id = Guid.NewGuid().ToString().Replace("{", "").Replace("}", "").Replace("-", "");
            // The Guid's default text form with hyphens removed is 32 hex characters, giving a new
            // rule name on every run.
            string ruleName = "R_" + id;

            string actionName = "Create Rule";
            string categoryName = "Truth Table";
            string templateName = "Rule Table";

            WebTestRunner.RunTest((remoteDriver) =>
            {
                var wait = new WebDriverWait(remoteDriver, System.TimeSpan.FromSeconds(60));
                HomePage galleryPage = new HomePage(remoteDriver, GALLERY_FOLDER_ID, PAGE_NAME);
                galleryPage.WaitForPortalSpinner();
                galleryPage.WaitForPortalSpinner();

                PortalActionsBar actionsBar = new PortalActionsBar(galleryPage);
                actionsBar.ActionBar.ClickOnActionByCategory(ActionCategory.Primary, actionName);
                // In the either-or dialog titled "Create Rule", the "Create New" choice yields the
                // dialog where the category and template are picked.
                CreateEntityDialog createEntityDialog = new EitherOrDialog(galleryPage, "Create Rule").Create<CreateEntityDialog>("Create New");

                createEntityDialog.SelectCategory(categoryName);
                createEntityDialog.SelectTemplate(templateName);
                // Picking the Rule Table template leads to a name dialog titled "Create Truth
                // Table", where the generated name is entered.
                CreateEntityNameDialog createEntityNameDialog = new CreateEntityNameDialog(galleryPage, "Create Truth Table");
                createEntityNameDialog.Name = ruleName;
                createEntityNameDialog.Create();

                galleryPage.WaitForPortalSpinner();

                // The new rule is opened by name, since its id is not known here; closing the
                // unchanged new designer is expected to close it.
                RuleTableDesignerPage ruleTableDesignerPage = new RuleTableDesignerPage(remoteDriver, ruleName, 0);
                ruleTableDesignerPage.Header.ClickOnCloseIcon();
                FrameworkUnitTestAssertion.Assert(ruleTableDesignerPage.IsDesignerGetsClosed(10),
                "RuleTableDesigner does not get closed after clicking on close designer button");
            });
        }


        [Test]
        public void EvaluateUnitTest()
        {
            // The expected evaluation texts below are built from these values, so they must match
            // what unit test UT1 supplies for Age and Name.
            string inputAge = "25";
            string inputName = "name-first";

            WebTestRunner.RunTest((remoteDriver) =>
            {
                // Cell (0, 0) gets two Age comparisons and cell (0, 1) gets a Name check, so all
                // three phrases in row 0 can be evaluated by UT1.
                RuleTableDesignerPage ruleTableDesignerPage = new RuleTableDesignerPage(remoteDriver, RULE_ID, SINGLE_DATA_RETURN_RULETABLE_NAME);

                // Row=0; Col=0; Age>18
                ruleTableDesignerPage.AddPhrase(0, 0, "Greater Than", new RuleBuilderInput
                {
                    DataLabel = "value2",
                    Type = typeof(int),
                    Value = 18,
                });
                // Row=0; Col=0; Age<65
                ruleTableDesignerPage.AddPhrase(0, 0, "Less Than", new RuleBuilderInput
                {
                    DataLabel = "value2",
                    Type = typeof(int),
                    Value = 65,
                });
                // Row=0; Col=1; Name contains first            
                ruleTableDesignerPage.AddPhrase(0, 1, "Contains", new RuleBuilderInput
                {
                    DataLabel = "value",
                    Type = typeof(string),
                    Value = "first",
                });

                ruleTableDesignerPage.PickUnitTest("UT1");
                // A fixed two-second pause gives the picked unit test's evaluation time to appear
                // on the cells.
                Thread.Sleep(2000);
                // Traced: 25 > 18 and 25 < 65 both hold, and "name-first" contains "first", so all
                // three phrases are expected to be true.
                ruleTableDesignerPage.EnsureRuleStepEval(0, 0, $"{inputAge}Greater Than18", true, 0);
                ruleTableDesignerPage.EnsureRuleStepEval(0, 0, $"{inputAge}Less Than65", true, 1);
                ruleTableDesignerPage.EnsureRuleStepEval(0, 1, $"{inputName}Containsfirst", true, 0);
            });
        }

        [Test]
        public void DMNRuleTypeBasicTest()
        {
            string filepath = Path.Combine(UnitTestConstants.RESOURCES_FOLDER_PATH, "DishSampleDMNRuleTable.dmn");
            string fileContent = File.ReadAllText(filepath);
            string folderId = "0e6a6787-de4a-11ea-8752-283a4d1f53ae";
            // Imports the DMN rule tables into the given folder before the browser session starts;
            // only the first returned id is opened below.
            string[] ruleTableIds = ProjectConversionService.Instance.ImportRuleTablesFromDmn(UserContextHolder.GetCurrent(), folderId, fileContent);

            WebTestRunner.RunTest((driver) =>
            {
                RuleTableDesignerPage ruleTableDesignerPage = new RuleTableDesignerPage(driver, ruleTableIds[0], "DishSampleDMNRuleTable");
                ruleTableDesignerPage.WaitUntilSpinnerGone();

                // Ensure DMN Truth Table data
                ruleTableDesignerPage.AssertPhraseInCell(0, 0, 0, "isFall");
                ruleTableDesignerPage.AssertPhraseInCell(1, 0, 0, "isWinter");
                ruleTableDesignerPage.AssertPhraseInCell(2, 0, 0, "isSpring");
                ruleTableDesignerPage.AssertPhraseInCell(3, 0, 0, "In ListFall, Winter, Spring");
                ruleTableDesignerPage.AssertPhraseInCell(4, 0, 0, "NOTFall, Winter, Spring, Summer");

                ruleTableDesignerPage.AssertPhraseInCell(0, 1, 0, "Less Than Or Equal To8");
                ruleTableDesignerPage.AssertPhraseInCell(1, 1, 0, "Less Than8");
                ruleTableDesignerPage.AssertPhraseInCell(2, 1, 0, "is in between5 and 8");
                ruleTableDesignerPage.AssertPhraseInCell(3, 1, 0, "Greater Than8");
                ruleTableDesignerPage.AssertPhraseInCell(4, 1, 0, "Greater Than Or Equal To0");

                // Change Rule
                ruleTableDesignerPage.PickVerb(0, 1, 0, "Equals", new RuleBuilderInput
                {
                    Type = typeof(int),
                    DataLabel = "value2",
                    Value = 10
                });
                ruleTableDesignerPage.AssertPhraseInCell(0, 1, 0, "Equals10");

                // Change RHS value
                ruleTableDesignerPage.EditPhrase(0, 0, 0, new RuleBuilderInput
                {
                    Type = typeof(string),
                    DataLabel = "Value",
                    Value = "Summer",
                });
                // Only the value of the season phrase changed, so its verb stays "is".
                ruleTableDesignerPage.AssertPhraseInCell(0, 0, 0, "isSummer");

                // Remove rule
                ruleTableDesignerPage.RemovePhrase(0, 1, 0);
                // Cell (0, 1) is left empty and then refilled with the original "Less Than Or
                // Equal To" 8 condition.
                ruleTableDesignerPage.EnsureConditionsCount(0, 1, 0);

                // Add new rule
                ruleTableDesignerPage.AddPhrase(0, 1, "Less Than Or Equal To", new RuleBuilderInput
                {
                    Type = typeof(int),
                    DataLabel = "value2",
                    Value = 8
                });
                ruleTableDesignerPage.AssertPhraseInCell(0, 1, 0, "Less Than Or Equal To8");

                // Add second rule
                ruleTableDesignerPage.AddPhrase(0, 0, "Is", new RuleBuilderInput
                {
                    Type = typeof(string),
                    DataLabel = "Value",
                    Value = "Fall",
                });

                // Cell (0, 0) now holds "isSummer" as phrase 0 and "Is Fall" as phrase 1. Removing
                // index 0 leaves just the Fall condition, so row 0 reads season is Fall and guest
                // count at most 8.
                ruleTableDesignerPage.EnsureConditionsCount(0, 0, 2);
                ruleTableDesignerPage.RemovePhrase(0, 0, 0);
                ruleTableDesignerPage.EnsureConditionsCount(0, 0, 1);

                // Debug current state
                ruleTableDesignerPage.Header.Debug();
                ruleTableDesignerPage.WaitForPortalSpinner();
                DebugDialog debugDialog = new DebugDialog(ruleTableDesignerPage);
                ruleTableDesignerPage.WaitUntilSpinnerGone();

                // Set inputs
                var propertyGrid = debugDialog.UnitTestsRunnerPage.InputsPropertyGrid;
                DigitsEditor digitsEditor = propertyGrid.GetEditorByDataLabel<DigitsEditor>("guest Count");
                // The debug inputs are guest count 6 and season Spring.
                digitsEditor.ValueAsInt = 6;

                var stringEditor = propertyGrid.GetEditorByDataLabel<StringEditor>("season");
                stringEditor.Text = "Spring";

                // Start debug
                debugDialog.StartDebugging();

                // Check tesults
                TruthTableDebuggerPage debuggerPage = new TruthTableDebuggerPage(driver);
                // One flag per row, traced: row 0 needs Fall and row 1 needs Winter, so both are
                // false. Row 2 is Spring with 6 between 5 and 8, so it is true. Row 3 needs more
                // than 8 guests, so it is false. Row 4 excludes all four seasons, so it is false.
                debuggerPage.EnsureDebugResult(false, false, true, false, false);
            });
        }

    }
}
