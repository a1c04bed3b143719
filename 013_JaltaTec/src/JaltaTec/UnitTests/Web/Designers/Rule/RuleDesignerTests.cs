/*
 * Runs browser tests of the rule designer: every test hands its steps to WebTestRunner.RunTest as
 * a lambda that receives a Selenium driver. Each lambda opens a stored rule through
 * RuleDesignerPage by id and name, then drives it through page models for input data, debugger,
 * samples, dialogs and property grids, asserting on what the page reports. The constants pair
 * stored rule ids with their names, and several tests open the same rule. Tests that edit a shared
 * rule undo their edits before finishing, by removing added conditions, reverting a checkpoint or
 * declining to save, so other tests find the rule as they expect. Many tests also pass a predicate
 * that is false for firefox and internet explorer.
 */
using System;
using System.IO;
using System.Threading;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;
using JaltaTec.UnitTests.Web.PageModels;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;
using JaltaTec.UnitTests.Web;
using Decisions.UnitTests.Web.Designers;
using Decisions.UnitTests.Web.Designers.InputDataDesigner;
using Decisions.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.Designer;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.Designers.Flow;
using Decisions.UnitTests.Web.PageModels.Tests.Portal;
using JaltaTec.UnitTests.Tests;
using JaltaTec.UnitTests.Tests.Utilities;
using JaltaTec.UnitTests.Web.PageModels.Designer.Helper;
using TorveNor.Design.Flow;
using TorveNor.Design.Properties.Attributes;
using OpenQA.Selenium.Support.UI;
using SelectElementRegistrationEditor = JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors.SelectElementRegistrationEditor;


namespace JaltaTec.UnitTests.Web.Designers.Rule
{
    /// <summary>
    /// Registers the fixture under the "Designer" and "Rule Designer" category through
    /// FrameworkUnitTestCategory, alongside the NUnit TestFixture attribute; the class derives from
    /// BaseUnitTest.
    /// </summary>
    [FrameworkUnitTestCategory("Designer", "Rule Designer")]
    [TestFixture]
    public class RuleDesignerTests : BaseUnitTest
    {
        /// <summary>
        /// The only public constant in the fixture, so code outside this class can read the folder
        /// id; the remaining ids and names are private to these tests.
        /// </summary>
        public const string RULE_DESIGNER_FOLDER_ID = "00df329c-d928-11e4-addb-002713cdf0f6";
        /// <summary>
        /// Each *_NAME constant belongs with the *_ID constant of the same prefix, and tests pass
        /// both to RuleDesignerPage; the name is also what later checks compare against, such as
        /// the designer header text in ConfigureIntegrationSettingsTest.
        /// </summary>
        private const string EMPTY_RULE_NAME = "EmptyRule";
        private const string EMPTY_RULE_ID = "06552adb-3819-493c-9179-17c4a341dcae";
        /// <summary>
        /// Rule opened by EvaluateWithNot, which expects it to start with the Not flag set and sets
        /// it back to that value before it saves.
        /// </summary>
        private const string NOT_RULE_NAME = "EvaluateWithNotRule";
        private const string NOT_RULE_ID = "60a4ea78-fcb7-46b8-b9c2-cbd87c876a8c";
        /// <summary>
        /// Rule opened by ContainerRule, whose step at layer (1, 0) has its verb switched between
        /// "Contains All" and "Contains Any".
        /// </summary>
        private const string CONTAINER_RULE_NAME = "ContainerRule";
        private const string CONTAINER_RULE_ID = "1a9d6569-969a-4c43-a8c8-17d6de2d84d2";
        /// <summary>
        /// Shared by BuildLogicalRule, AnchorVariableSearch and TestSelectRuleInputFromFlow; the
        /// first two expect it to start with no conditions, which is why BuildLogicalRule removes
        /// its condition again before saving.
        /// </summary>
        private const string LOGICAL_RULE_NAME = "LogicalRule";
        private const string LOGICAL_RULE_ID = "a8e3e7a3-147f-4768-b08d-e63aee3182f2";
        /// <summary>
        /// Opened by BuildSingleDataReturnRule, RunMissingDataRule and CopyPasteRuleStep;
        /// RunMissingDataRule turns "Show Missing Result" back off so the other tests see the
        /// setting it started with.
        /// </summary>
        private const string SINGLE_DATA_RETURN_RULE_NAME = "SingleDataReturnRule";
        private const string SINGLE_DATA_RETURN_RULE_ID = "5bf24abf-952d-4200-b730-2a785451ec4f";
        private const string MULTIPLE_DATA_RETURN_RULE_NAME = "MultipleDataReturnRule";
        private const string MULTIPLE_DATA_RETURN_RULE_ID = "9f9e2168-57ad-48e4-aa72-461753c15ac2";
        /// <summary>
        /// The two copy rules are opened by MultipleDesigners: first each on its own run, then Copy
        /// Rule 2 as the similar rule opened from inside Copy Rule 1's designer.
        /// </summary>
        private const string COPY_RULE_1_NAME = "Copy Rule 1";
        private const string COPY_RULE_1_RULE_ID = "c93ac17b-5135-11e9-9e8e-2016d8b5209f";
        private const string COPY_RULE_2_NAME = "Copy Rule 2";
        private const string COPY_RULE_2_RULE_ID = "dc854321-5135-11e9-9e8e-2016d8b5209f";
        private const string ACTION_RULE_ID = "c7ac505c-6cf5-4b00-959f-763d1ed6fe8f";
        private const string ACTION_RULE_NAME = "ActionRule";
        private const string EITHER_GROUP_RULE_ID = "7eda1433-808b-4368-8fcb-b54397734437";
        private const string EITHER_GROUP_RULE_NAME = "EitherGroup";
        /// <summary>
        /// Rule opened by PickSampleSet together with the sample set named by SAMPLESET_NAME.
        /// </summary>
        private const string RUN_SAMPLE_SET_RULE_ID = "d904efa7-40c6-11e9-9e8a-2016d8b5209f";
        private const string RUN_SAMPLE_SET_RULE_NAME = "Run Sample Set";
        private const string SAMPLESET_ID = "cfd8c1ac-d629-11e8-ae2e-9cb6d0e0433e";
        /// <summary>
        /// Sample set name chosen from the tile list by PickSampleSet and RunBrokenRuleSampleSet;
        /// the tests locate it by this name, not by SAMPLESET_ID.
        /// </summary>
        private const string SAMPLESET_NAME = "500rows.csv";
        private const string SETUP_INPUT_DATA_RULE_ID = "c4b24df2-40e8-11e9-9e8a-2016d8b5209f";
        private const string SETUP_INPUT_DATA_RULE_NAME = "Setup Input Data Rule";
        /// <summary>
        /// Rule that RunBrokenRuleSampleSet breaks with BreakRule before picking the sample set.
        /// </summary>
        private const string RUN_SAMPLE_SET_BROKEN_RULE_ID = "3ff3edc3-40fd-11e9-9e8a-2016d8b5209f";
        private const string RUN_SAMPLE_SET_BROKEN_RULE_NAME = "Run Sample Set Broken Rule";
        private const string RULE_MISSING_RESULT_ID = "9849cd6a-4bb6-11e9-9e8e-2016d8b5209f";
        private const string RULE_MISSING_RESULT_NAME = "Missing Result Rule";
        /// <summary>
        /// Both the rule name and the label of the checkbox that SpecifyDefaultInputs clears in the
        /// "Input" group of the sidebar.
        /// </summary>
        private const string RULE_SPECIFY_DEFAULT_INPUTS_ID = "e9f725a6-4ca2-11e9-9e8e-2016d8b5209f";
        private const string RULE_SPECIFY_DEFAULT_INPUTS_NAME = "Specify Default Inputs";
        /// <summary>
        /// Rule whose sample policy CheckVisibilitySyncMessageWhenDataPolicyIsChanged cycles
        /// through four values.
        /// </summary>
        private const string RULE_SYNC_SAMPLE_POLICY_ID = "93d357a3-513b-11e9-9e8e-2016d8b5209f";
        private const string RULE_SYNC_SAMPLE_POLICY_NAME = "Sync Sample Policy Rule";
        /// <summary>
        /// Shared by every undo/redo test, CreateCheckpoint and EmptyLayout; UnDoReDoCondition
        /// expects it to start with no conditions, so CreateCheckpoint reverts to the checkpoint it
        /// took before adding its condition.
        /// </summary>
        private const string RULE_UNDO_REDO_ID = "ee22723d-5b91-11e9-9e90-08606edaf372";
        private const string RULE_UNDO_REDO_NAME = "UnDo ReDo Rule";
        /// <summary>
        /// Rule with inputs input1, input2 and input3 that ExcludingInputsInDebugger uses.
        /// </summary>
        private const string RULE_EXCLUDING_INPUTS_ID = "434bb97a-a2fe-11e9-b276-f8633fd1a537";
        private const string RULE_EXCLUDING_INPUTS_NAME = "ExcludingInputsInDebugger";
        private const string RULE_OPEN_SEQUENTIAL_DIALOG_ID = "16edbc2e-d2d9-11e9-b29e-f8633fd1a537";
        private const string RULE_OPEN_SEQUENTIAL_DIALOG_NAME = "OpenSequentialDialogRule";
        private const string input_name = "input";

        /// <summary>
        /// Opens the empty rule, checks its no-conditions message, adds one condition and expects
        /// exactly two fatal validations afterwards.
        /// </summary>
        [Test]
        public void AddCondition()
        {
            // The second argument to RunTest is a predicate on the browser capabilities that is
            // true only when the browser name is neither "firefox" nor "internet explorer"; the
            // same predicate recurs in many tests below.
            WebTestRunner.RunTest(remoteDriver =>
            {
                var rulePage = new RuleDesignerPage(remoteDriver, EMPTY_RULE_ID, EMPTY_RULE_NAME);
                rulePage.CheckNoConditionsMessage();
                WebDriverWait waitableDriver = WebTestsHelper.GetWaitableDriver(remoteDriver);
                rulePage.AddCondition().GetRuleBuilderLayer(3);
                // The count is taken after the rule builder layer for the new condition has been
                // requested, so the new, still-empty step is part of what is validated.
                rulePage.Validation.AssertFatalValidationCount(2);
            }, caps => CapabilitiesHandling.GetBrowserName(caps) != "firefox" && CapabilitiesHandling.GetBrowserName(caps) != "internet explorer");
        }

        /// <summary>
        /// Picks the 500-row sample set on a rule with no fatal validations, evaluates its first
        /// five rows, then reloads the surface around a second pick of the same set.
        /// </summary>
        [Test]
        public void PickSampleSet()
        {
            WebTestRunner.RunTest(remoteDriver =>
            {
                // CSS class selector for the rows of the tile list from which PickSampleset
                // chooses the set by name.
                string listTileClassForSampleSetSelection = ".dp-flextiles-row";
                var rulePage = new RuleDesignerPage(remoteDriver, RUN_SAMPLE_SET_RULE_ID, RUN_SAMPLE_SET_RULE_NAME);
                rulePage.Validation.AssertFatalValidationCount(0);
                rulePage.PickSampleset(SAMPLESET_NAME, listTileClassForSampleSetSelection);
                // Reloads the designer surface after the pick, so the row evaluations below run
                // against the reloaded designer.
                rulePage.TestSurfaceReloading();
                // Rows 0 to 4 are evaluated in order with the booleans false, false, true, false,
                // true; only rows 2 and 4 are given true.
                rulePage.EvaluateSampleTest(SAMPLESET_NAME, 0, false);
                rulePage.EvaluateSampleTest(SAMPLESET_NAME, 1, false);
                rulePage.EvaluateSampleTest(SAMPLESET_NAME, 2, true);
                rulePage.EvaluateSampleTest(SAMPLESET_NAME, 3, false);
                rulePage.EvaluateSampleTest(SAMPLESET_NAME, 4, true);

                // A second pick of the already picked set, with reloads before and after it,
                // exercises the designer when the chosen set does not change.
                rulePage.TestSurfaceReloading();
                rulePage.PickSampleset(SAMPLESET_NAME, listTileClassForSampleSetSelection);
                rulePage.TestSurfaceReloading();
            });
        }

        /// <summary>
        /// Adds and removes input data through the input data designer and checks the input prompt
        /// after each save: no error dialog, then 'q' shown, then no inputs shown, and finally zero
        /// fatal validations.
        /// </summary>
        [Test]
        public void AddRemoveInputDataViaPrompt()
        {
            WebTestRunner.RunTest(remoteDriver =>
            {
                var rulePage = new RuleDesignerPage(remoteDriver, SETUP_INPUT_DATA_RULE_ID, SETUP_INPUT_DATA_RULE_NAME);

                // Adding input 'q' then removing the only existing input and saving the data definition with error on
                var inputData = rulePage.OpenInputDataDesigner();
                inputData.ListView.AddRow("q", "String");
                // Waiting here lets the list finish applying the added row before the next edit
                // targets row 0.
                inputData.WaitUntilSpinnerGone();
                // Row 0 is the input the rule already had, so after this remove only the newly
                // added 'q' is left.
                inputData.ListView.RemoveRow(inputData.ListView.GetRow(0));
                inputData.WaitUntilSpinnerGone();
                // Expects exactly one row, the 'q' added above, before the designer is saved.
                inputData.ListView.AssertRowsCount(1, 5);
                inputData.SaveAndClose();
                
                // While saving data definition with removing the input then there should not be any error displayed
                var fatalErrorDialog = rulePage.GetErrorDialog(TimeSpan.FromSeconds(5));
                // GetErrorDialog was given a five-second span, and the assert requires null, so an
                // error dialog found in that span fails the test with this message.
                FrameworkUnitTestAssertion.AssertIsNull(fatalErrorDialog, "Error dialog is displayed when closing data definition dialog after removing input");
                
                // Adding input 'q' and saving the data definition successfully
                inputData = rulePage.OpenInputDataDesigner();
                inputData.ListView.AddRow("q", "String");
                inputData.SaveAndClose();
                
                // Success: Input prompt should show input 'q'
                rulePage.CheckInputPromptIsVisible().CheckPromptShowsInputs(new string[] {"q"});
                
                // Removing the input 'q' then prompt should be hidden
                inputData = rulePage.OpenInputDataDesigner();
                // At this point 'q' is the rule's only input, so row 0 is 'q' and the rule is
                // saved with no inputs.
                inputData.ListView.RemoveRow(inputData.ListView.GetRow(0));
                inputData.SaveAndClose();
                
                // With no inputs left, the prompt is still expected to be visible but to list no
                // inputs.
                rulePage.CheckInputPromptIsVisible().CheckPromptDoesNotShowInputs();
                
                // Validation should not show any validation
                rulePage.Validation.AssertFatalValidationCount(0);

            });
        }

        /// <summary>
        /// Adds and removes a row in the input data designer, checks validation while that designer
        /// is still open, saves and closes it, then reloads the surface without trying to save.
        /// </summary>
        [Test]
        public void ReloadDesignerSurface()
        {
            WebTestRunner.RunTest(remoteDriver =>
            {
                var rulePage = new RuleDesignerPage(remoteDriver, SETUP_INPUT_DATA_RULE_ID, SETUP_INPUT_DATA_RULE_NAME);

                var inputData = rulePage.OpenInputDataDesigner();
                inputData.ListView.AddRow("Test");
                inputData.ListView.RemoveRow(inputData.ListView.GetRow(0));
                // The fatal validation check runs before SaveAndClose, while the add-then-remove
                // is still unsaved in the open input data designer.
                rulePage.Validation.AssertFatalValidationCount(0);
                inputData.SaveAndClose();
                
                // Passing trySaving: false reloads the surface without attempting a save.
                rulePage.TestSurfaceReloading(trySaving: false);
            });
        }

        /// <summary>
        /// Breaks the rule first and only then picks the sample set, so the broken-set checks and
        /// the check of row 0 run against the broken rule.
        /// </summary>
        [Test]
        public void RunBrokenRuleSampleSet()
        {
            WebTestRunner.RunTest(remoteDriver =>
            {
                string listTileClassForSampleSetSelection = ".dp-flextiles-row";
                var rulePage = new RuleDesignerPage(remoteDriver, RUN_SAMPLE_SET_BROKEN_RULE_ID, RUN_SAMPLE_SET_BROKEN_RULE_NAME);
                rulePage.BreakRule();
                rulePage.PickSampleset(SAMPLESET_NAME, listTileClassForSampleSetSelection);
                rulePage.TestBrokenSamleSet();
                rulePage.TestBrokenSample(SAMPLESET_NAME, 0);
            });
        }

        /// <summary>
        /// Turns the "Show Missing Result" checkbox in the "Output" group on, checks the missing
        /// outcome is shown and that a debugger run without inputs reports "Missing Data", then
        /// turns it off and checks the outcome is hidden.
        /// </summary>
        [Test]
        public void RunMissingDataRule()
        {
            WebTestRunner.RunTest(remoteDriver =>
            {
                var rulePage = new RuleDesignerPage(remoteDriver, SINGLE_DATA_RETURN_RULE_ID, SINGLE_DATA_RETURN_RULE_NAME);
                // CheckPropertyEditorCheckBox receives the driver, a new waitable driver and the
                // sidebar panel, plus the label, the wanted state and the group name; true is the
                // state set here.
                WebElementHelper.CheckPropertyEditorCheckBox(remoteDriver, WebTestsHelper.GetWaitableDriver(remoteDriver), rulePage.GetSideBarPanel(), "Show Missing Result", true, "Output");
                rulePage.CheckMissingOutcomeVisible();
                rulePage.RunDebuggerWithoutInputs().EnsureOutputValueInfo("Missing Data").Close();
                // Setting the box back to false returns the shared single-data-return rule to its
                // starting setting before the final validation check.
                WebElementHelper.CheckPropertyEditorCheckBox(remoteDriver, WebTestsHelper.GetWaitableDriver(remoteDriver), rulePage.GetSideBarPanel(), "Show Missing Result", false, "Output");
                rulePage.CheckMissingOutcomeHidden();
                rulePage.Validation.AssertFatalValidationCount(0);                
            });
        }

        /// <summary>
        /// Flips the rule's Enabled setting, waits, closes the designer and chooses not to save, so
        /// the toggle is discarded.
        /// </summary>
        [Test]
        public void SideBarChange()
        {
            WebTestRunner.RunTest(remoteDriver =>
            {
                var rulePage = new RuleDesignerPage(remoteDriver, EMPTY_RULE_ID, EMPTY_RULE_NAME);
                rulePage.CheckNoConditionsMessage();
                WebDriverWait waitableDriver = WebTestsHelper.GetWaitableDriver(remoteDriver);

                // Expand opens the "Settings" then "Enabled" sections before the editor is looked
                // up by the data path Settings, Enabled, Enabled.
                BoolEditor enabledEditor = rulePage.RightSideBar.Properties.Expand(new[] { "Settings", "Enabled" }).GetEditorByDataPath<BoolEditor>("Settings", "Enabled", "Enabled");
                bool isEnabled = enabledEditor.Value;
                // Negating the value read just before guarantees a change whatever state the rule
                // was stored in, which is what makes the save prompt appear on close.
                enabledEditor.Value = !isEnabled;
                Thread.Sleep(2000); // wait until validation is processed

                rulePage.ClickClose();
                // The "Save Rule" dialog is answered with DontSave, so the flipped Enabled value
                // is not stored.
                new ElementRegistrationDialog(rulePage, "Save Rule").DontSave();
            }, caps => CapabilitiesHandling.GetBrowserName(caps) != "firefox" && CapabilitiesHandling.GetBrowserName(caps) != "internet explorer");
        }

        /// <summary>
        /// Builds an Equals condition comparing "text Input" with the constant "test", debugs with
        /// textInput set to "test" expecting true, then removes the condition and saves.
        /// </summary>
        [Test]
        public void BuildLogicalRule()
        {
            WebTestRunner.RunTest(remoteDriver =>
            {
                var rulePage = new RuleDesignerPage(remoteDriver, LOGICAL_RULE_ID, LOGICAL_RULE_NAME);
                rulePage.CheckNoConditionsMessage();
                rulePage.BuildCondition("Equals", new RuleBuilderInput(typeof(string), "value", "test"), new string[] {"text Input"});
                rulePage.Validation.AssertFatalValidationCount(0);
                // The debugger input is addressed as "textInput" while the builder and picker use
                // the label "text Input"; with the value "test" the Equals condition built above
                // is expected to give true.
                rulePage.RunDebuggerWithStringInput("textInput", "test").EnsureLogicalResult(true).Close();
                rulePage.Validation.AssertFatalValidationCount(0);
                // Removing condition 0 from layer (0, 0) before Save stores the rule with no
                // conditions again, the state AnchorVariableSearch and this test check at their
                // start.
                rulePage.OpenRuleBuilderLayer(0, 0).RemoveCondition(0).Save();
            }, caps => CapabilitiesHandling.GetBrowserName(caps) != "firefox" && CapabilitiesHandling.GetBrowserName(caps) != "internet explorer");
        }

        /// <summary>
        /// Debugs the stored rule twice without editing it: textInput "test" is expected to return
        /// "True" and "anything" to return "False", with no fatal validations after either run.
        /// </summary>
        [Test]
        public void BuildSingleDataReturnRule()
        {
            WebTestRunner.RunTest(remoteDriver =>
            {
                var rulePage = new RuleDesignerPage(remoteDriver, SINGLE_DATA_RETURN_RULE_ID, SINGLE_DATA_RETURN_RULE_NAME);
                rulePage.RunDebuggerWithStringInput("textInput", "test").EnsureOutputValueInfo("True").Close();
                rulePage.Validation.AssertFatalValidationCount(0);
                rulePage.RunDebuggerWithStringInput("textInput", "anything").EnsureOutputValueInfo("False").Close();
                rulePage.Validation.AssertFatalValidationCount(0);
            }, caps => CapabilitiesHandling.GetBrowserName(caps) != "firefox" && CapabilitiesHandling.GetBrowserName(caps) != "internet explorer");
        }
        
        /// <summary>
        /// Adds a String output named Output1, sets its true and false return values and checks
        /// each shows at index 0, then deletes Output1 so the stored rule keeps its original
        /// outputs.
        /// </summary>
        [Test]
        public void BuildMultipleDataReturnRule()
        {
            WebTestRunner.RunTest(remoteDriver =>
            {
                RuleDesignerPage rulePage = new RuleDesignerPage(remoteDriver, MULTIPLE_DATA_RETURN_RULE_ID, MULTIPLE_DATA_RETURN_RULE_NAME);
                rulePage.AddOutputData("Output1", "String");
                rulePage
                    .SpecifyTrueOutputValue("Output1", "o1_true")
                    .EnsureTrueReturnInfoHasText(0, "o1_true")
                    .SpecifyFalseOutputValue("Output1", "o1_false")
                    .EnsureFalseReturnInfoHasText(0, "o1_false");
                // The layer is closed only if it is still open after the chained value edits, so
                // the validation count below is read from the designer surface.
                rulePage.CloseRuleBuilderLayerIfOpened();
                rulePage.Validation.AssertFatalValidationCount(0);
                rulePage.DeleteOutputData("Output1");
            }, caps => CapabilitiesHandling.GetBrowserName(caps) != "firefox" && CapabilitiesHandling.GetBrowserName(caps) != "internet explorer");
        }
        
        /// <summary>
        /// Adds a true and a false action flow, checks validation after each, debugs with "test"
        /// expecting "True", then deletes both flows and saves.
        /// </summary>
        [Test]
        public void BuildActionRule()
        {
            WebTestRunner.RunTest(remoteDriver =>
            {
                var rulePage = new RuleDesignerPage(remoteDriver, ACTION_RULE_ID, ACTION_RULE_NAME);
                rulePage.AddActionFlow(true, "True Action Flow");
                rulePage.Validation.AssertFatalValidationCount(0);

                rulePage.AddActionFlow(false, "False Action Flow");
                rulePage.Validation.AssertFatalValidationCount(0);

                rulePage.RunDebuggerWithStringInput("textInput", "test").EnsureOutputValueInfo("True").Close();
                rulePage.DeleteOutputAction("True Action Flow");
                rulePage.DeleteOutputAction("False Action Flow");
                rulePage.Validation.AssertFatalValidationCount(0);
                // The save runs after both action flows were deleted, so the rule is stored
                // without them.
                rulePage.Save();
            }, caps => CapabilitiesHandling.GetBrowserName(caps) != "firefox" && CapabilitiesHandling.GetBrowserName(caps) != "internet explorer");
        }
        
        /// <summary>
        /// Requires the logical rule to start with no conditions, then searches the data element
        /// picker for "text" and expects "text Input" of type String to be found.
        /// </summary>
        [Test]
        public void AnchorVariableSearch()
        {
            WebTestRunner.RunTest(remoteDriver =>
            {
                var rulePage = new RuleDesignerPage(remoteDriver, LOGICAL_RULE_ID, LOGICAL_RULE_NAME);
                rulePage.CheckNoConditionsMessage();
                rulePage.ClickSelectDataElement().SearchVariable("text", "text Input", true, "String");
            }, caps => CapabilitiesHandling.GetBrowserName(caps) != "firefox" && CapabilitiesHandling.GetBrowserName(caps) != "internet explorer");
        }

        /// <summary>
        /// Starts from a stored Not flag of true: the debugger result is expected true, then with
        /// Not cleared it is expected false, and the flag is set back to true before saving.
        /// </summary>
        [Test]
        public void EvaluateWithNot()
        {
            WebTestRunner.RunTest(remoteDriver =>
            {
                var rulePage = new RuleDesignerPage(remoteDriver, NOT_RULE_ID, NOT_RULE_NAME);
                rulePage.EnsureEvaluationWithNot(true);
                rulePage.Validation.AssertFatalValidationCount(0);
                rulePage.RunDebuggerWithoutInputs().EnsureLogicalResult(true).Close();
                // SetEvaluationWithNot(false) is made inside layer (0, 0); closing the layer first
                // is what lets EnsureEvaluationWithNot read the new state from the designer.
                rulePage.OpenRuleBuilderLayer(0, 0).SetEvaluationWithNot(false).CloseRuleBuilderLayer().EnsureEvaluationWithNot(false);
                rulePage.RunDebuggerWithoutInputs().EnsureLogicalResult(false).Close();
                rulePage.Validation.AssertFatalValidationCount(0);
                // Restoring the flag to true before Save leaves the stored rule in the state this
                // test checks at its start.
                rulePage.OpenRuleBuilderLayer(0, 0).SetEvaluationWithNot(true).CloseRuleBuilderLayer().Save();
            }, caps => CapabilitiesHandling.GetBrowserName(caps) != "firefox" && CapabilitiesHandling.GetBrowserName(caps) != "internet explorer");
        }

        /// <summary>
        /// Feeds the lines "a", "test", "b" into the unit test text area three times: the stored
        /// rule is expected true, then false after switching step (1, 0) to "Contains All", then
        /// true with "Contains Any".
        /// </summary>
        [Test]
        public void ContainerRule()
        {
            WebTestRunner.RunTest(remoteDriver =>
            {
                var rulePage = new RuleDesignerPage(remoteDriver, CONTAINER_RULE_ID, CONTAINER_RULE_NAME);
                // The three strings go into a text area, giving the rule a list of three items to
                // check.
                UnitTestsRunnerPage unitTestPage = rulePage.OpenUnitTestsPage().InputTextArea("a", "test", "b");
                unitTestPage.RunRule().EnsureLogicalResult(true).Close();
                rulePage.OpenRuleBuilderLayer(1, 0).SelectVerb("List Container Rules", "Contains All").CloseRuleBuilderLayer();
                rulePage.Validation.AssertFatalValidationCount(0);
                // The unit tests page is reopened and the same three lines entered again after
                // each verb change, so each run uses the rule as just edited.
                unitTestPage = rulePage.OpenUnitTestsPage().InputTextArea("a", "test", "b");
                unitTestPage.RunRule().EnsureLogicalResult(false).Close();
                rulePage.OpenRuleBuilderLayer(1, 0).SelectVerb("List Container Rules", "Contains Any").CloseRuleBuilderLayer();
                rulePage.Validation.AssertFatalValidationCount(0);
                unitTestPage = rulePage.OpenUnitTestsPage().InputTextArea("a", "test", "b");
                unitTestPage.RunRule().EnsureLogicalResult(true).Close();
            }, caps => CapabilitiesHandling.GetBrowserName(caps) != "firefox" && CapabilitiesHandling.GetBrowserName(caps) != "internet explorer");
        }

        /// <summary>
        /// Makes three separate RunTest calls: the first two open and save each copy rule on its
        /// own, and the third works with both in one session.
        /// </summary>
        [Test]
        public void MultipleDesigners()
        {
            WebTestRunner.RunTest(remoteDriver =>
            {
                // Opening Copy Rule 1 designer and saving it
                var rulePage = new RuleDesignerPage(remoteDriver, COPY_RULE_1_RULE_ID, COPY_RULE_1_NAME);
                // Saving without edits stores Copy Rule 1 as it was opened.
                rulePage.Save();
            });
            
            WebTestRunner.RunTest(remoteDriver =>
            {
                // Opening Copy Rule 2 designer and saving it
                var rulePage = new RuleDesignerPage(remoteDriver, COPY_RULE_2_RULE_ID, COPY_RULE_2_NAME);
                rulePage.Save();
            });

            WebTestRunner.RunTest(remoteDriver =>
            {
                // Opening Copy Rule 1 designer, making a change, saving it, and performing a similar rule action
                // Verify after performing similar rule action the actual designer is updated instead of Copy Rule 1 designer
                var rulePage = new RuleDesignerPage(remoteDriver, COPY_RULE_1_RULE_ID, COPY_RULE_1_NAME);

                WebDriverWait waitableDriver = WebTestsHelper.GetWaitableDriver(remoteDriver);

                // The Enabled flip gives Copy Rule 1 an unsaved change before ClickSave opens the
                // save dialog.
                BoolEditor enabledEditor = rulePage.RightSideBar.Properties.Expand(new[] { "Settings", "Enabled" }).GetEditorByDataPath<BoolEditor>("Settings", "Enabled", "Enabled");
                bool isEnabled = enabledEditor.Value;
                enabledEditor.Value = !isEnabled;

                rulePage.ClickSave();
                var saveDialogWindow = WebElementHelper.GetDialogByTitle(waitableDriver, "Save Rule");
                // OpenSimilarRule is given Copy Rule 2's id and name and returns a second designer
                // page; that page is closed and the header check is then run on rulePage.
                var ruleDesigner = rulePage.OpenSimilarRule(COPY_RULE_2_RULE_ID, COPY_RULE_2_NAME);
                ruleDesigner.ClickClose();
                rulePage.WaitUntilSpinnerGone();
                // CheckDesignerHeader runs on rulePage after the similar rule's designer was
                // closed and the spinner has gone.
                rulePage.CheckDesignerHeader();
            }, caps => CapabilitiesHandling.GetBrowserName(caps) != "firefox" && CapabilitiesHandling.GetBrowserName(caps) != "internet explorer");
        }

        /// <summary>
        /// Copies step (0, 0), pastes it through the Add menu, then pastes again after step (1, 0);
        /// phrases 0, 1 and 2 are expected in turn, giving three steps.
        /// </summary>
        [Test]
        public void CopyPasteRuleStep()
        {
            WebTestRunner.RunTest(remoteDriver =>
            {
                var rulePage = new RuleDesignerPage(remoteDriver, SINGLE_DATA_RETURN_RULE_ID, SINGLE_DATA_RETURN_RULE_NAME);
                rulePage.EnsureRulePhrase(0);
                rulePage.RightClickOnStep(0, 0).ClickMenuItem("Copy");
                rulePage.ClickAdd().ClickMenuItem("Paste");
                rulePage.EnsureRulePhrase(1);
                // Waiting after the first paste lets the surface settle before step (1, 0) is
                // right-clicked.
                rulePage.WaitUntilSpinnerGone();
                rulePage.RightClickOnStep(1, 0).ClickMenuItem("Paste After");
                rulePage.EnsureRulePhrase(2);
            }, caps => CapabilitiesHandling.GetBrowserName(caps) != "firefox" && CapabilitiesHandling.GetBrowserName(caps) != "internet explorer");
        }

        /// <summary>
        /// Uses the three-argument constructor, passing a second id after the rule name, and
        /// expects the data return to show "Premier".
        /// </summary>
        [Test]
        public void OpenWithSample()
        {
            WebTestRunner.RunTest(remoteDriver =>
            {
                var rulePage = new RuleDesignerPage(remoteDriver, "db47d664-86b7-4e39-a207-f0e69ca87175", "sampling", "fd4ab5ad-46ce-413b-a50d-ce009ba8e7b0");
                rulePage.EnsureDataReturn("Premier");
            }, caps => CapabilitiesHandling.GetBrowserName(caps) != "firefox" && CapabilitiesHandling.GetBrowserName(caps) != "internet explorer");
        }

        /// <summary>
        /// Adds an either group and two Or branches, then deletes the Or branches one at a time and
        /// finally the group.
        /// </summary>
        [Test]
        public void EitherGroup()
        {
            WebTestRunner.RunTest(remoteDriver =>
            {
                var rulePage = new RuleDesignerPage(remoteDriver, EITHER_GROUP_RULE_ID, EITHER_GROUP_RULE_NAME);
                // ShouldHaveEitherGroup receives 1 as its first argument every time and a second
                // argument that rises 1, 2, 3 with each AddOr and falls 2, 1, 0 with each
                // DeleteLastOr below.
                rulePage.AddEitherGroup().ShouldHaveEitherGroup(1, 1);
                rulePage.AddOr().ShouldHaveEitherGroup(1, 2);
                rulePage.AddOr().ShouldHaveEitherGroup(1, 3);

                rulePage.Validation.AssertFatalValidationCount(0);

                rulePage.DeleteLastOr().ShouldHaveEitherGroup(1, 2);
                rulePage.DeleteLastOr().ShouldHaveEitherGroup(1, 1);
                rulePage.DeleteLastOr().ShouldHaveEitherGroup(1, 0);

                rulePage.Validation.AssertFatalValidationCount(0);

                // After the last Or is deleted the group itself is removed, and the rule is
                // expected to have no either group at all.
                rulePage.DeleteEitherGroup().ShouldNotHaveEitherGroup();
            }, caps => CapabilitiesHandling.GetBrowserName(caps) != "firefox" && CapabilitiesHandling.GetBrowserName(caps) != "internet explorer");
        }

        /// <summary>
        /// Clears the "Specify Default Inputs" checkbox in the sidebar "Input" group, then opens
        /// the input data designer and expects default input specification to be disabled there.
        /// </summary>
        [Test]
        public void SpecifyDefaultInputs()
        {
            WebTestRunner.RunTest(remoteDriver =>
            {
                var rulePage = new RuleDesignerPage(remoteDriver, RULE_SPECIFY_DEFAULT_INPUTS_ID, RULE_SPECIFY_DEFAULT_INPUTS_NAME);
                WebElementHelper.CheckPropertyEditorCheckBox(remoteDriver, WebTestsHelper.GetWaitableDriver(remoteDriver), rulePage.GetSideBarPanel(), RULE_SPECIFY_DEFAULT_INPUTS_NAME, false, "Input");
                var inputData = rulePage.OpenInputDataDesigner();
                inputData.ListView.CheckDefaultInputSpecifyDisabled();
            }, caps => CapabilitiesHandling.GetBrowserName(caps) != "firefox" && CapabilitiesHandling.GetBrowserName(caps) != "internet explorer");
        }

        /// <summary>
        /// Calls PickOrCreateSampleSet three times: picks "5rows.csv" from the All tab, creates a
        /// new set from the "Employee Info" data source, and picks a set from the Project tab.
        /// </summary>
        [Test]
        public void PickAndCreateSampleSetFromInputDialog()
        {
            WebTestRunner.RunTest(remoteDriver =>
            {
                var ruleDesignerPage = new RuleDesignerPage(remoteDriver, RULE_SPECIFY_DEFAULT_INPUTS_ID, RULE_SPECIFY_DEFAULT_INPUTS_NAME);
                DataDesignerPage dataDesignerPage = ruleDesignerPage.OpenInputDataDesigner();
                //Pick existing SetName
                dataDesignerPage.ListView.PickOrCreateSampleSet(new SampleSetOptions
                {
                    SampleSetName = "5rows.csv",
                    UseSampleSet = UseSampleSet.Pick,
                    PickFromTab = Tabs.All,
                    ExpectedInputCount = 6
                });
                // Saving and closing the input data designer is what the default sample set name
                // check below reads.
                dataDesignerPage.SaveAndClose();
                ruleDesignerPage.EnsureDefaultSampleSetName("5rows.csv");

                // Create new sample set from scratch
                dataDesignerPage = ruleDesignerPage.OpenInputDataDesigner();
                // GetUniqueText builds the new set's name from "Employee", so each run creates a
                // set under a name of its own.
                var dataSetName = WebTestsHelper.GetUniqueText("Employee");
                // Creating from "Employee Info" with three data fields is expected to give four
                // inputs, as ExpectedInputCount states.
                dataDesignerPage.ListView.PickOrCreateSampleSet(new SampleSetOptions
                {
                    SampleSetName = dataSetName,
                    UseSampleSet = UseSampleSet.Create,
                    ExpectedInputCount = 4,
                    DataSourceName = "Employee Info",
                    DataFields = new[] { "Address", "Email Address", "Salary" }
                });
                dataDesignerPage.SaveAndClose();
                ruleDesignerPage.EnsureDefaultSampleSetName(dataSetName);
                
                // Check auto select use sample set is correctly set
                DataDesignerPage inputDataDesigner = ruleDesignerPage.OpenInputDataDesigner();
                // The third pick is not saved; the test only checks the options it was given,
                // including its expected input count of three.
                inputDataDesigner.ListView.PickOrCreateSampleSet(new SampleSetOptions
                {
                    SampleSetName = "Report With Override Action For Table",
                    UseSampleSet = UseSampleSet.Pick,
                    ExpectedInputCount = 3,
                    PickFromTab = Tabs.Project
                });
            }, caps => CapabilitiesHandling.GetBrowserName(caps) != "firefox" && CapabilitiesHandling.GetBrowserName(caps) != "internet explorer");
        }


        /// <summary>
        /// Cycles the sample policy: the sync message is expected with "Input Data Required", not
        /// with "Input Data Equal to Sample Data" or "None"; the edit input button is hidden under
        /// the second and visible under the third.
        /// </summary>
        [Test]
        public void CheckVisibilitySyncMessageWhenDataPolicyIsChanged()
        {
            WebTestRunner.RunTest(remoteDriver =>
            {
                var rulePage = new RuleDesignerPage(remoteDriver, RULE_SYNC_SAMPLE_POLICY_ID, RULE_SYNC_SAMPLE_POLICY_NAME);
                rulePage.SetUpSamplePolicy("Input Data Required");
                rulePage.CheckSyncInputDataMessage(true, 3);
                rulePage.SetUpSamplePolicy("Input Data Equal to Sample Data");
                rulePage.CheckSyncInputDataMessage(false, 3);
                rulePage.CheckEditInputButtonIsHidden();
                rulePage.SetUpSamplePolicy("None");
                rulePage.CheckSyncInputDataMessage(false, 3);
                rulePage.CheckEditInputButtonIsVisible();
                rulePage.WaitUntilSpinnerGone();
               // The last policy set is "All Data Match", and no check follows it.
               rulePage.SetUpSamplePolicy("All Data Match");

            }, caps => CapabilitiesHandling.GetBrowserName(caps) != "firefox" && CapabilitiesHandling.GetBrowserName(caps) != "internet explorer");
        }


        /// <summary>
        /// Builds two base URL conditions, undoes twice through the header and redoes three times,
        /// checking conditions and the first resolvable data after each stage.
        /// </summary>
        [Test]
        public void UnDoReDoCondition()
        {
            WebTestRunner.RunTest(remoteDriver =>
            {
                var rulePage = new RuleDesignerPage(remoteDriver, RULE_UNDO_REDO_ID, RULE_UNDO_REDO_NAME);
                // Check no conditions message
                rulePage.CheckNoConditionsMessage();

                // Build Base URL Condition
                rulePage.BuildBaseUrlCondition();

                // we need to wait till spinner gone after building base condition because after building base url condition its children properties are getting added for validation (which works only with server call)
                rulePage.WaitUntilSpinnerGone();

                // Check no validation messages
                rulePage.Validation.AssertFatalValidationCount(0);

                // Adding another same condition
                rulePage.AddCondition();
                rulePage.BuildBaseUrlCondition();

                // Check for two inputs with base url 
                rulePage.CheckNoConditionsMessageHidden();
                // After two conditions are built, the first resolvable data is expected to hold
                // the base URL from Helpers.GetBaseUrl, and the condition count to be 2.
                rulePage.CheckFirstResovableData(true, Helpers.GetBaseUrl());
                rulePage.CheckConditionsDataCount(2);

                // we need to wait till spinner gone after building another base condition because after building base url condition its children properties are getting added for validation (which works only with server call)
                rulePage.WaitUntilSpinnerGone();
                // Check no validation messages
                rulePage.Validation.AssertFatalValidationCount(0);
                
                //  Click on Undo
                rulePage.Header.Undo();
                // Check for validation message after undo
                rulePage.Validation.AssertFatalValidationCount(1);

                // Click on Undo second time
                rulePage.Header.Undo();
                // verify no condition and no base url input
                rulePage.CheckNoConditionsMessage();
                rulePage.CheckFirstResovableData(false, "");
                
                // Click on Redo 3 times
                rulePage.ClickReDo();
                rulePage.ClickReDo();
                rulePage.ClickReDo();
                
                // verify yes condition and yes base url input
                rulePage.CheckNoConditionsMessageHidden();
                rulePage.CheckFirstResovableData(true, Helpers.GetBaseUrl());
                rulePage.CheckConditionsDataCount(2);

            }, caps => CapabilitiesHandling.GetBrowserName(caps) != "firefox" && CapabilitiesHandling.GetBrowserName(caps) != "internet explorer");
        }

        /// <summary>
        /// Saves a checkpoint named with a new GUID, adds and saves an "Is" condition, reverts the
        /// rule to that checkpoint from the List page and reopens it, expecting no conditions.
        /// </summary>
        [Test]
        public void CreateCheckpoint()
        {
            WebTestRunner.RunTest(remoteDriver =>
            {
                var rulePage = new RuleDesignerPage(remoteDriver, RULE_UNDO_REDO_ID, RULE_UNDO_REDO_NAME);
                // A new GUID gives a checkpoint name no earlier run used, so RevertToVersion below
                // picks the checkpoint made in this run.
                string checkpointName = Guid.NewGuid().ToString();
               
                rulePage.SaveCheckpoint(checkpointName);

                rulePage.BuildCondition("Is", new RuleBuilderInput(typeof(string), "text Input", "test"),
                    new[] { "text Input" });
                rulePage.Header.ClickOnCloseIcon();
                
                // Closing with a change raises the "Save Rule" dialog; saving there stores the
                // condition that the revert below must remove.
                new SaveDialog(rulePage, "Save Rule").Save();
                rulePage.Header.WaitForSaving();
                
                // Open rule checkpoint selector
                var homePage = new HomePage(remoteDriver);
                homePage.TopBar.NavigationBar.ClickOnPage("List");
                homePage.WaitUntilSpinnerGone();
                
                // RevertToVersion is given the list page, the rule name and the checkpoint name.
                WebElementHelper.RevertToVersion(homePage, RULE_UNDO_REDO_NAME, checkpointName);
                homePage.ListPageGridView.ClickOnDefaultRowAction(RULE_UNDO_REDO_NAME);
            
                // This overload takes the rule name and an integer instead of an id, and is used
                // where the designer is opened from the row action rather than by this
                // constructor.
                rulePage = new RuleDesignerPage(remoteDriver, RULE_UNDO_REDO_NAME, 0);
                // Expecting no conditions here shows the revert removed the condition saved above,
                // leaving the shared rule as UnDoReDoCondition expects it.
                rulePage.CheckNoConditionsMessage();
                

            }, caps => CapabilitiesHandling.GetBrowserName(caps) != "firefox" && CapabilitiesHandling.GetBrowserName(caps) != "internet explorer");
        }

        /// <summary>
        /// Picks "5rows.csv" as default sample set, undoes once and reloads without saving, then
        /// redoes twice and reloads, checking the designer after each stage.
        /// </summary>
        [Test]
        public void UnDoReDoSampleSet()
        {
            WebTestRunner.RunTest(remoteDriver =>
            {
                var rulePage = new RuleDesignerPage(remoteDriver, RULE_UNDO_REDO_ID, RULE_UNDO_REDO_NAME);

                // Add Sample 
                rulePage.PickDefaultSampleSet("5rows.csv");
                rulePage.TestSurfaceReloading();

                //click undo then verify no sample
                rulePage.ClickUnDo();
                rulePage.TestSurfaceReloading(trySaving: false);

                // click redo 2 times then verify yes sample  
                rulePage.ClickReDo();
                rulePage.ClickReDo();
                rulePage.TestSurfaceReloading();
            });
        }

        /// <summary>
        /// Adds a Boolean row, saves and closes, undoes twice, and expects two rows when the input
        /// data designer is reopened.
        /// </summary>
        [Test]
        public void UnDoReDoInputData()
        {
            WebTestRunner.RunTest(remoteDriver =>
            {
                var rulePage = new RuleDesignerPage(remoteDriver, RULE_UNDO_REDO_ID, RULE_UNDO_REDO_NAME);

                // Add Row
                var inputData = rulePage.OpenInputDataDesigner();
                inputData.ListView.AddRow("FirstRow", "Boolean", true, true);
                inputData.SaveAndClose();

                // Undo Row and verify row is not saved
                rulePage.ClickUnDo().ClickUnDo();
                inputData = rulePage.OpenInputDataDesigner();
                inputData.ListView.AssertRowsCount(2, 5);
                // CloseDesigner(false) is passed false, closing the input data designer after the
                // count check.
                inputData.CloseDesigner(false);
            });
        }

        /// <summary>
        /// Combines a sample set pick and two base URL conditions, then undoes twice; one fatal
        /// validation is expected after the first undo and no conditions after the second.
        /// </summary>
        [Test]
        public void UnDoReDoMultipleChanges()
        {
            WebTestRunner.RunTest(remoteDriver =>
            {
                var rulePage = new RuleDesignerPage(remoteDriver, RULE_UNDO_REDO_ID, RULE_UNDO_REDO_NAME);

                // Add Sample 
                rulePage.PickDefaultSampleSet("5rows.csv");
                rulePage.TestSurfaceReloading();

                // Check no conditions message
                rulePage.CheckNoConditionsMessage();

                // Build Base URL Condition
                rulePage.BuildBaseUrlCondition();

                // Adding another same condition
                rulePage.AddCondition();
                rulePage.BuildBaseUrlCondition();

                // Check for two inputs with base url 
                rulePage.CheckNoConditionsMessageHidden();
                rulePage.CheckFirstResovableData(true, Helpers.GetBaseUrl());
                rulePage.CheckConditionsDataCount(2);

                rulePage.TestSurfaceReloading();

                // Making sure the server call ends
                rulePage.WaitUntilSpinnerGone();

                // Click on Undo
                rulePage.ClickUnDo();
                // Check for validation message after undo
                rulePage.CheckValidationIssues(1, TorveNor.BreakLevel.Fatal);

                // Click on Undo second time
                rulePage.ClickUnDo();
                // verify no condition and no base url input
                rulePage.CheckNoConditionsMessage();
                rulePage.CheckFirstResovableData(false, "");

                // The final reload passes trySaving: false after the two undos.
                rulePage.TestSurfaceReloading(trySaving: false);
            });
        }
        
        /// <summary>
        /// Clicks undo 30 times through ClickUnDoFast on a freshly opened rule, then reloads the
        /// surface without trying to save; the loop count itself is not checked.
        /// </summary>
        [Test]
        public void UnDoReDoFastClicks()
        {
            WebTestRunner.RunTest(remoteDriver =>
            {
                var rulePage = new RuleDesignerPage(remoteDriver, RULE_UNDO_REDO_ID, RULE_UNDO_REDO_NAME);

                for (int i = 0; i < 30; i++)
                {
                    rulePage.ClickUnDoFast();
                }

                rulePage.TestSurfaceReloading(trySaving: false);
            });
        }

        /// <summary>
        /// Opens the debugger, checks no input is excluded by default, excludes input1 and input2,
        /// checks input3 still has an editor, and expects true from the run.
        /// </summary>
        [Test]
        public void ExcludingInputsInDebugger()
        {
            WebTestRunner.RunTest(remoteDriver =>
            {
                var rulePage = new RuleDesignerPage(remoteDriver, RULE_EXCLUDING_INPUTS_ID, RULE_EXCLUDING_INPUTS_NAME);

                // Open debugger of simple rule
                DebugDialog debugDialog = rulePage.Header.Debug();
                UnitTestsRunnerPage unitTestsRunnerPage = debugDialog.UnitTestsRunnerPage;
                // Inputs by default should not be excluded
                FrameworkUnitTestAssertion.Assert(unitTestsRunnerPage.NoExcludedInputs(), "Shouldn't has excluded inputs");
                // Exclude 'input1','input2' in the debugger 
                unitTestsRunnerPage.ExcludeInputs("input1", "input2");
                // Waiting here lets the exclusion finish before IsExcluded and the editor checks
                // read the grid.
                unitTestsRunnerPage.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(unitTestsRunnerPage.IsExcluded("input1", "input2"), "Inputs input1, input2 should be excluded");
                // Input 1, Input 2 must be excluded
                FrameworkUnitTestAssertion.Assert(!unitTestsRunnerPage.InputsPropertyGrid.HasEditorByDataLabel("input1"), "input1 should be excluded");
                FrameworkUnitTestAssertion.Assert(!unitTestsRunnerPage.InputsPropertyGrid.HasEditorByDataLabel("input2"), "input2 should be excluded");
                // Input 3 must be included
                FrameworkUnitTestAssertion.Assert(unitTestsRunnerPage.InputsPropertyGrid.HasEditorByDataLabel("input3"), "input3 should not be excluded");

                // Starts debugging and the debugger should ignore inputForDebuggerOnly since it's excluded
                debugDialog.StartDebugging();

                // The result should be Yes - means the debugger ignores input
                RuleDebuggerPage ruleDebuggerPage = new RuleDebuggerPage(remoteDriver);
                // The RuleDebuggerPage is built from the driver after StartDebugging.
                ruleDebuggerPage.EnsureLogicalResult(true);
            });
        }

        /// <summary>
        /// Opens the undo/redo rule and runs the page's layout check on it.
        /// </summary>
        [Test]
        public void EmptyLayout()
        {
            WebTestRunner.RunTest(remoteDriver =>
            {
                var rulePage = new RuleDesignerPage(remoteDriver, RULE_UNDO_REDO_ID, RULE_UNDO_REDO_NAME);
                // TestLayout is the only check this test makes.
                rulePage.TestLayout();
            });
        }

        [Test]
        public void ValidationTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                var rulePage = new RuleDesignerPage(driver, EMPTY_RULE_ID, EMPTY_RULE_NAME);

                // Step 0 Starts in invalid State because it is missing a verb
                rulePage.AssertStepValidation(0, isValid: false);
                // Step 0 becomes valid when a verb is added
                rulePage.ClickSelectDataElement();
                rulePage.AssertStepValidation(0, isValid: true);
                // Step 0 becomes invalid when the 'x' button is clicked
                rulePage.CloseRuleBuilderLayer();
                // The step is checked for the exact message after the layer's 'x' closes it.
                rulePage.AssertStepValidationWithMessage(0, "No rule step selected");

                // Step 0 asks for a value when a property and a verb are selected
                rulePage
                    .OpenRuleBuilderLayer(0, 0)
                    .SelectSequence("Flow Data", "BaseUrlToPortal")
                    .ClickLayerButton("Next")
                    .SelectVerb("Equals");
                rulePage.CloseRuleBuilderLayer();
                // After the Flow Data, BaseUrlToPortal sequence and the Equals verb are chosen,
                // closing the layer leaves the step with this message.
                rulePage.AssertStepValidationWithMessage(0, "Property value can't be null");
                
                // Step 0 becomes invalid when mapped property is removed
                rulePage.RemoveCondition(0);
                rulePage.AssertStepValidation(0,isValid: false);
                
                // Step 0 becomes valid when its property mapping are valid
                rulePage.BuildCondition("Equals", new RuleBuilderInput(typeof(string), "value","abc"),"Flow Data", "BaseUrlToPortal");
                rulePage.WaitUntilSpinnerGone();
                
                // Step 0 becomes invalid when its input value is invalid
                rulePage.AddConstantInput(0, new RuleBuilderInput(typeof(string), "value", ""));
                rulePage.AssertStepValidationWithMessage(0, "Property value can't be null");
                rulePage.Validation.AssertFatalValidationCount(1);
                // Step 0 becomes valid when its input value is valid
                rulePage.AddConstantInput(0, new RuleBuilderInput(typeof(string), "value", "test"));
                rulePage.Validation.AssertFatalValidationCount(0);
                
                // Adding step 1
                rulePage.AddCondition();
                // Step 1 becomes invalid when the 'x' button is clicked
                rulePage.CloseRuleBuilderLayer();
                // The new step takes index 1 and gets the same message as step 0 once its layer is
                // closed.
                rulePage.AssertStepValidationWithMessage(1, "No rule step selected");

            });
        }

        /// <summary>
        /// Starts from four conditions, "a Exists" to "d Exists", and removes one at a time,
        /// checking count and phrases each time.
        /// </summary>
        [Test]
        public void RemoveAddConditionTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                var rulePage = new RuleDesignerPage(driver, "ad1f6e41-f8db-11ea-aa5f-408d5c973c5c", "RemoveAndConditionTest");

                // Verify elements
                rulePage.CheckConditionsDataCount(4);
                rulePage.AssertRulePhrase(0, "a Exists");
                rulePage.AssertRulePhrase(1, "b Exists");
                rulePage.AssertRulePhrase(2, "c Exists");
                rulePage.AssertRulePhrase(3, "d Exists");

                // Removing 3rd child and verify
                rulePage.RemoveCondition(2);
                // Removing index 2 takes out "c", so a, b, d remain; the two removals of index 0
                // below leave b, d and then only d.
                rulePage.WaitUntilSpinnerGone();
                rulePage.CheckConditionsDataCount(3);
                rulePage.AssertRulePhrase(0, "a Exists");
                rulePage.AssertRulePhrase(1, "b Exists");
                rulePage.AssertRulePhrase(2, "d Exists");
                
                // Removing 1st child and verify
                rulePage.RemoveCondition(0);
                rulePage.WaitUntilSpinnerGone();
                rulePage.CheckConditionsDataCount(2);
                rulePage.AssertRulePhrase(0, "b Exists");
                rulePage.AssertRulePhrase(1, "d Exists");

                // Removing 1st child and verify
                rulePage.RemoveCondition(0);
                rulePage.WaitUntilSpinnerGone();
                rulePage.CheckConditionsDataCount(1);
                // With one condition left, the last RemoveCondition(0) removes it, and no check
                // follows.
                rulePage.AssertRulePhrase(0, "d Exists");
                
                // Removing main condition and verify
                rulePage.RemoveCondition(0);
                
            });
        }

        /// <summary>
        /// Checks the designer header name and the help center with its documentation, tools and
        /// support chat icons on "SimpleTextboxRule".
        /// </summary>
        [Test]
        public void HelpCenterTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                // opening existing rule
                var rulePage = new RuleDesignerPage(driver, "03b475bb-caab-4cea-946c-24ffb3647b4e", "SimpleTextboxRule");   
                //Checking title in the designer header
                FrameworkUnitTestAssertion.Assert(rulePage.Header.DesignerEntityName == "SimpleTextboxRule", "Fail: Correct rule name is not displayed on designer header, expected 'SimpleTextboxRule' but getting '" + rulePage.Header.DesignerEntityName + "'");
                // Help center should be displayed
                FrameworkUnitTestAssertion.Assert(rulePage.HelpCenter.IsHelpCenterDisplayed(5), "Fail: Help center is not displayed on rule designer.");
                // documentation icon should be there
                FrameworkUnitTestAssertion.Assert(rulePage.HelpCenter.HasDocumentIcon, "Fail: Documentation icon is not displayed on the rule designer.");
                PortalHelpCenterTest.CheckDocumentationIconWorking(rulePage,rulePage.HelpCenter);              
                // SwitchBack follows each documentation and tools icon check, before the next
                // assertion on rulePage; the support chat check is the last step and no SwitchBack
                // follows it.
                rulePage.SwitchBack();
                // tools icon should be there
                FrameworkUnitTestAssertion.Assert(rulePage.HelpCenter.HasToolsIcon, "Fail: Tools icon is not displayed on the rule designer.");
                PortalHelpCenterTest.CheckToolsIconWorking(driver, rulePage, rulePage.HelpCenter);
                rulePage.SwitchBack();
                // support chat icon should be there
                FrameworkUnitTestAssertion.Assert(rulePage.HelpCenter.HasSupportChatIcon,"Fail: Support chat icon is not displayed on the rule designer.");
                PortalHelpCenterTest.CheckSupportChatIconWorking(driver, rulePage.HelpCenter, false);                

            });
        }

        /// <summary>
        /// Picks "Account" as default sample set, syncs inputs with it, then adds and removes
        /// "Account Type" in that set's report, checking the sync dialog rows and the prompt after
        /// each step.
        /// </summary>
        [Test]
        public void DefaultSampleSetTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                //opening existing rule
                var rulePage = new RuleDesignerPage(driver, EMPTY_RULE_ID, EMPTY_RULE_NAME);    

                // selecting existing sample data and check messages for inputs to sync
                rulePage.PickDefaultSampleSet("Account");
                rulePage.CheckSyncInputDataMessage(true, 10);                                          
                var resolveSampleDataMismatchDialog = rulePage.SyncWithSampleData();  
                
                // Verify specific rows related to default sample set
                FrameworkUnitTestAssertion.Assert(resolveSampleDataMismatchDialog.HasRows("Email Address", "Account Id"), "Wrong rule syncpanel rows are displayed");
                
                // add an input from sample data to our rule
                resolveSampleDataMismatchDialog.AddToRule("Email Address");
                rulePage.CheckPromptShowsInputs("Email Address");
                rulePage.WaitUntilSpinnerGone();
                
                //Validating that the "Email Address" row is no longer present
                FrameworkUnitTestAssertion.Assert(!resolveSampleDataMismatchDialog.HasRows("Email Address"), "Rows are still displayed in resolveDataMismatchDialog even after adding it to rule");
                FrameworkUnitTestAssertion.Assert(resolveSampleDataMismatchDialog.HasRows("Account Id"), "Wrong rule syncpanel rows are displayed");

                // resolving all matched
                resolveSampleDataMismatchDialog.ResolveAll();
                // waiting for applying new updates in rule data definition
                rulePage.WaitUntilSpinnerGone();
                // prompt should show new changes
                rulePage.CheckPromptShowsInputs("Email Address", "Account Id");
                rulePage.CheckSyncInputDataMessage(false, 3);
                
                // Edit Default sample and add new data
                ReportDesigner reportDesigner = rulePage.EditDefaultSampleSet();
                reportDesigner.AddDataFields("Account Type");
                reportDesigner.Header.ClickOnCloseIcon();
                // Closing the edited report raises "Save Report"; the report is saved before the
                // rule designer is reopened by name with the integer 0.
                new ElementRegistrationDialog(reportDesigner, "Save Report").Save();
                reportDesigner.Header.WaitForSaving();
                reportDesigner.WaitUntilDesignerClosed();
                rulePage = new RuleDesignerPage(driver, EMPTY_RULE_NAME, 0);
                // The saved report now has a field the rule lacks, so the sync message is expected
                // again and the dialog should list "Account Type".
                rulePage.CheckSyncInputDataMessage(true, 15);
                // resolve new sample data
                resolveSampleDataMismatchDialog = rulePage.SyncWithSampleData();
                FrameworkUnitTestAssertion.Assert(resolveSampleDataMismatchDialog.HasRows("Account Type"), "Wrong rule syncpanel rows are displayed");
                resolveSampleDataMismatchDialog.AddToRule("Account Type");
                rulePage.WaitUntilSpinnerGone();
                rulePage.CheckPromptShowsInputs("Email Address","Account Id", "Account Type");
                rulePage.CheckSyncInputDataMessage(false, 3);
                
                // remove newly added data field
                reportDesigner = rulePage.EditDefaultSampleSet();
                reportDesigner.RemoveDataField("Account Type");
                reportDesigner.Header.ClickOnCloseIcon();
                new ElementRegistrationDialog(reportDesigner, "Save Report").Save();
                reportDesigner.Header.WaitForSaving();

            });
        }

        /// <summary>
        /// Creates a default sample set named "TestingSampleData" on the empty rule, closes the
        /// report designer, adds input "Testing", and expects the report to require that field.
        /// </summary>
        [Test]
        public void ResolveSampleDataMismatchTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                // open rule without a sample data set
                var rulePage = new RuleDesignerPage(driver, EMPTY_RULE_ID, EMPTY_RULE_NAME);    
                
                //create Default sample and save it
                rulePage.CreateDefaultSampleSet("TestingSampleData");
                // go back to previous page
                var reportDesigner = new ReportDesigner(driver);  
                reportDesigner.Header.ClickOnCloseIcon();
                reportDesigner.WaitUntilSpinnerGone();

                // verify sample sync data message displayed
                var dataDesignerPage = rulePage.OpenInputDataDesigner();
                dataDesignerPage.ListView.AddRow("Testing");
                dataDesignerPage.SaveAndClose();
                rulePage.CheckSyncInputDataMessage(false, 10);
                // Edit default sample data
                reportDesigner = rulePage.EditDefaultSampleSet();
                // When the report is reopened, the required field message and the required field
                // "Testing" are expected, matching the input added to the rule.
                reportDesigner.IsRequiredFieldValidationMessageDisplayed();
                reportDesigner.AssertRequiredFields(new[] { "Testing" });
                // close the designer screen
                reportDesigner.Header.ClickOnCloseIcon();

            });
        }

        /// <summary>
        /// Builds an "Is True" condition on Flow Data, IsStudio with no constant input, expects the
        /// debugger to return true, then removes the condition and saves.
        /// </summary>
        [Test]
        public void TestUserIsInStudioPortal()
        {
            WebTestRunner.RunTest(remoteDriver =>
            {
                var rulePage = new RuleDesignerPage(remoteDriver, EMPTY_RULE_ID, EMPTY_RULE_NAME);
                // Passing null for the input leaves the condition with no constant value, which
                // "Is True" is given here.
                rulePage.BuildCondition("Is True",
                    null, 
                    "Flow Data", "IsStudio");
                rulePage.Header.Debug();
                DebugDialog debugDialog = new DebugDialog(rulePage);
                debugDialog.StartDebugging();
                var debugger = new RuleDebuggerPage(remoteDriver);
                debugger.EnsureLogicalResult(true);
                debugger.Close();
                // Removing condition 0 and saving returns the shared empty rule to having no
                // conditions.
                rulePage.RemoveCondition(0);
                rulePage.Save();
            });
        }

        /// <summary>
        /// Checks that "Create Composite Type" appears after an output is added, goes after it is
        /// deleted, and appears when it is added again.
        /// </summary>
        [Test]
        public void TestCreateCompositeTypeProperty()
        {
            WebTestRunner.RunTest(driver =>
            {
                var rulePage = new RuleDesignerPage(driver, EMPTY_RULE_ID, EMPTY_RULE_NAME);
                rulePage.AddOutputData("Test1", "String");
                var compositeTypePropertyExist = rulePage.RightSideBar.Properties.HasEditorByDataLabelWithWait("Create Composite Type",5);
                FrameworkUnitTestAssertion.Assert(compositeTypePropertyExist, "Create Composite Type property does not displayed even after adding multiple results");
                rulePage.DeleteOutputData("Test1");
                // Here the third argument is false and the result must still be true; the
                // assertion message states the property should by then be gone.
                compositeTypePropertyExist = rulePage.RightSideBar.Properties.HasEditorByDataLabelWithWait("Create Composite Type",5, false);
                FrameworkUnitTestAssertion.Assert(compositeTypePropertyExist, "Create Composite Type property is still displayed even after there is only one output data");
                rulePage.AddOutputData("Test1", "String");
                compositeTypePropertyExist = rulePage.RightSideBar.Properties.HasEditorByDataLabelWithWait("Create Composite Type", 5);
                FrameworkUnitTestAssertion.Assert(compositeTypePropertyExist, "Create Composite Type property does not displayed even after adding multiple results");
             
            });
        }

        /// <summary>
        /// Adds a "First Name" input with an "Is John" condition, adds sample "1" under a new
        /// sample type, edits it, checks the new sample dialog's validation, and removes the
        /// sample.
        /// </summary>
        [Test]
        public void CreateSampleTypeTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                var rulePage = new RuleDesignerPage(driver, EMPTY_RULE_ID, EMPTY_RULE_NAME);
                var inputDataPage = rulePage.OpenInputDataDesigner();
                inputDataPage.ListView.AddRow("First Name");
                inputDataPage.SaveAndClose();

                rulePage.BuildCondition("Is",
                    new RuleBuilderInput
                    {
                        DataLabel = "First Name",
                        Type = typeof(string),
                        Value = "John"
                    },
                    "First Name");
                // Add sample
                rulePage.LeftSideBar.Toggle(LeftSideToggler.SamplesAndUnitTests);
                DataSamples dataSamples = rulePage.LeftSideBar.DataSamples;
                var sampleTypeName = WebTestsHelper.GetUniqueText("Test");
                // The sample holds "John", matching the condition, so the logical result is
                // expected true; the unique type name comes from GetUniqueText("Test").
                dataSamples.AddNewSampleData(true,
                    "1",
                    new[]
                    {
                        new RuleBuilderInput
                        {
                            DataLabel = "First Name",
                            Type = typeof(string),
                            Value = "John"
                        }
                    },
                    sampleTypeName);
                rulePage.EnsureLogicalResult(true);

                // Edit the sample type value
                PropertyGridDialog sampledataPropertyGrid = dataSamples.EditSampleData("1");
                var firstNameEditor = sampledataPropertyGrid.PropertyGrid.GetEditorByDataLabel<StringEditor>("First Name");
                firstNameEditor.Clear();
                // Changing the value to "admin" is expected to flip the result to false, with step
                // 0 reading "admin is John".
                firstNameEditor.Text = "admin";
                sampledataPropertyGrid.SubmitValueOnPropertyGrid();
                rulePage.WaitUntilSpinnerGone();
                rulePage.EnsureLogicalResult(false);
                rulePage.EnsureRuleStepEvaluation(0, "admin is John");
                
                //Add New sample
                PropertyGridDialog addNewSampleDataDialog = dataSamples.AddNew("Sample Data", "New Sample");
                // The dialog is marked as a column property editor dialog before its editors are
                // looked up.
                addNewSampleDataDialog.IsColumnPropertyEditorDialog = true;
                var createSampleTypeEditor = addNewSampleDataDialog.PropertyGrid.GetEditorByDataLabel<BoolEditor>("Create Sample Type");
                // Clearing "Create Sample Type" is what brings up the "Select Sample Type" editor
                // checked below.
                createSampleTypeEditor.Value = false;
                // verify sample type name
                var selectSample = addNewSampleDataDialog.PropertyGrid.GetEditorByDataLabel<ComboEditor>("Select Sample Type");
                selectSample.ClickOnDropDownButton();
                FrameworkUnitTestAssertion.Assert(selectSample.HasItem(sampleTypeName),"Fail: Added new sample data is not present under the 'Select Sample Type'.");
                // The drop-down is opened to check the new type is listed and clicked again before
                // "2", a name not in the list, is typed.
                selectSample.ClickOnDropDownButton();
                selectSample.Text = "2";
                selectSample.Tabout();
                FrameworkUnitTestAssertion.Assert(selectSample.Validation.HasValidationWithMessage("Sample Type must be selected"),"Fail: Not getting correct validation for 'Select Sample Type' when entered not present sample type name.");
                addNewSampleDataDialog.SubmitValueOnPropertyGrid();
                var validationDialog = new ValidationDialog(rulePage);
                // Submitting with no sample name and an invalid type is expected to list both
                // messages, separated by a carriage return and line feed.
                validationDialog.AssertValidationMessage("Sample Name is required\r\nSample Type must be selected");
                validationDialog.ClickYes();
                selectSample.ClickOnDropDownButton();
                selectSample.SelectItem(sampleTypeName);
                // Selecting the existing type name is expected to remove the validation on the
                // editor.
                FrameworkUnitTestAssertion.Assert(selectSample.Validation.WaitUntilAllValidationsGone(),"Fail: Validation is still displayed for 'Select Sample Type' when entered correct/present sample type name.");
                addNewSampleDataDialog.Close();
                FrameworkUnitTestAssertion.Assert(addNewSampleDataDialog.IsDialogClosed(),"Fail: 'New Sample' dialog does not get closed after clicking on cross icon.");
                dataSamples.RemoveSampleData("1");
                // HasChildNode is asked for the type name under "Sample Data"; the assertion
                // requires it to be absent after sample "1" is removed.
                var hasChild = dataSamples.NodeTree.HasChildNode("Sample Data", sampleTypeName,true);
                FrameworkUnitTestAssertion.Assert(!hasChild,"Sample Data does not get removed");
            });
        }

        /// <summary>
        /// Adds an Int32 output named Age, enables its mapping for the Else result, then closes the
        /// designer and chooses not to save.
        /// </summary>
        [Test]
        public void AddOutputDataTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                var rulePage = new RuleDesignerPage(driver, EMPTY_RULE_ID, EMPTY_RULE_NAME);
                rulePage.AddOutputData("Age", "Int32");
                rulePage.EnableOutputMapping("Age", OutcomeRuleResult.Else);
                rulePage.Header.Close();
                new SaveDialog(rulePage, "Save Rule").DontSave();
            });
        }

        /// <summary>
        /// Configures integration on the empty rule, checks the values reach the sidebar, then
        /// configures its enabled rule; the finally block reverts to "EmptyRuleCheckPoint" whether
        /// or not an assertion throws.
        /// </summary>
        [Test]
        public void ConfigureIntegrationSettingsTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                //Opening/Creating empty rule
                var rulePage = new RuleDesignerPage(driver, EMPTY_RULE_ID, EMPTY_RULE_NAME);
                try
                {
                    //Checking title in the designer header
                    FrameworkUnitTestAssertion.Assert(rulePage.Header.DesignerEntityName == EMPTY_RULE_NAME, "Fail: Correct rule name is not displayed on designer header, expected 'EmptyRule' but getting '" + rulePage.Header.DesignerEntityName + "'");

                    //Open the Integration Settings Layer
                    rulePage.ClickOnConfigureIntegration();
                    // The integration settings layer must be displayed before its property grid
                    // can be read below.
                    FrameworkUnitTestAssertion.Assert(rulePage.IsIntegrationSettingsLayerDisplayed(), "Fail: Integration Settings Layer is not displayed after clicking on 'Configure Integration'.");

                    //Verify integration type by default should be API Service
                    rulePage.AssertSelectedType("API Service", "Fail: 'API Service' integration type is not selected by default.");

                    //Check the Data Format combo editor
                    ComboEditor comboEditor = rulePage.IntegrationSettingsPropertyGrid.GetEditorByDataLabel<ComboEditor>("Data Format");
                    string selectedText = comboEditor.Text;
                    //By default 'All' data format should be selected.
                    FrameworkUnitTestAssertion.Assert(selectedText == "All", "Fail: 'All' data format is not selected by default.");
                    //Click on the combo editor to open the list of items
                    comboEditor.ClickOnDropDownButton();
                    //Verify the list items
                    string[] listItems = { "All", "JSON", "Raw", "RawJson", "RawXml", "XML" };
                    comboEditor.AssertListItems(listItems);
                    //Select the JSON item
                    comboEditor.SelectItem("JSON");
                    selectedText = comboEditor.Text;
                    FrameworkUnitTestAssertion.Assert(selectedText == "JSON", "Fail: 'JSON' data format is not selected on list when clicking on it.");
                    //Now close the Integration Settings Layer
                    rulePage.CloseIntegrationSettingsLayer();

                    //Verify together setting of 'Integration Settings Layer and its properties on the designer'
                    //Verify View button is displayed in the right side of the designer
                    FrameworkUnitTestAssertion.Assert(rulePage.IsViewButtonDisplayed(), "Fail: 'View' button is not displayed when 'Webhook' integration type is selected.");
                    //Check the 'API Service' set is set against 'Integration Type' property
                    comboEditor = rulePage.RightSideBar.Properties.GetEditorByDataLabel<ComboEditor>("Integration Type");
                    selectedText = comboEditor.Text;
                    FrameworkUnitTestAssertion.Assert(selectedText == "API Service", "Fail: 'API Service' integration type is not selected for the 'Integration Type' property when selected it on integration setting layer.");
                    //Check the 'JSON' value is selected against the 'Data Format' property
                    comboEditor = rulePage.RightSideBar.Properties.GetEditorByDataLabel<ComboEditor>("Data Format");
                    selectedText = comboEditor.Text;
                    FrameworkUnitTestAssertion.Assert(selectedText == "JSON", "Fail: 'JSON' data format is not selected for the 'Data Format' property when selected it on integration setting layer.");
                    //Checking view icon working
                    FlowDesignerTests.ViewIntegrationPage(rulePage, EMPTY_RULE_NAME, "Rule");

                    //Now open enable rule designer and configure integration from there
                    rulePage.RightSideBar.Properties.Expand(new[] { "Settings (1)" }, false);
                    //Use enable rule
                    BoolEditor boolEditor = rulePage.RightSideBar.Properties.GetEditorByDataLabel<BoolEditor>("Use Enabled Rules");
                    boolEditor.Value = true;
                    //Now open enable rule designer to enable Configure Integration
                    //Expecting new integration settings on enable rule designer layers
                    SelectElementRegistrationEditor editor = rulePage.RightSideBar.Properties.GetEditorByDataLabel<SelectElementRegistrationEditor>("Enabled Rule");
                    editor.ClickOnEntityAction(EntityAction.Edit);
                    // Edit on the "Enabled Rule" editor opens the enabled rule's designer, found
                    // by the name "EmptyRule Enabled Rule" and the integer 1.
                    var enabledRuleDesignerPage = new RuleDesignerPage(driver, "EmptyRule Enabled Rule", 1);

                    //Open the Integration Settings Layer on the enabled rule designer
                    enabledRuleDesignerPage.ClickOnConfigureIntegration();
                    FrameworkUnitTestAssertion.Assert(enabledRuleDesignerPage.IsIntegrationSettingsLayerDisplayed(), "Fail: Integration Settings Layer is not displayed after clicking on 'Configure Integration'.");

                    //Now click on the 'Integration Type' combo editor to display the items
                    comboEditor = enabledRuleDesignerPage.IntegrationSettingsPropertyGrid.GetEditorByDataLabel<ComboEditor>("Integration Type");
                    comboEditor.ClickOnDropDownButton();
                    //Verify 'API Service' is displayed on the list with 'None' item
                    string[] items = { "API Service", "None" };
                    comboEditor.AssertListItems(items);
                    //Select the API Service from the list
                    comboEditor.SelectItem("API Service");
                    FrameworkUnitTestAssertion.Assert(comboEditor.Text == "API Service", "Fail: 'API Service' integration type is not selected on list when clicking on it.");

                    //Checking 'Override Service URL' on the enabled rule designer on Configure Integration layers
                    BoolEditor boolEditor2 = enabledRuleDesignerPage.IntegrationSettingsPropertyGrid.GetEditorByDataLabel<BoolEditor>("Override Service URL");
                    //Verify by default its value should be false
                    FrameworkUnitTestAssertion.Assert(boolEditor2.Value == false, "Fail: 'Override Service URL' property is not set to false by default on the enabled rule designer on the Configure Integration Layer.");
                    //Click on the text and verify its value is has been set to true.
                    boolEditor2.CheckByLabel();
                    FrameworkUnitTestAssertion.Assert(boolEditor2.IsValueMatchedWithWait(true), "Fail: 'Override Service URL' property is not set to true after clicking on its text on the enabled rule designer on the Configure Integration Layer.");
                    enabledRuleDesignerPage.WaitUntilSpinnerGone();
                    //Now verify the 'Service URL' property is visible now. 
                    FrameworkUnitTestAssertion.Assert(enabledRuleDesignerPage.RightSideBar.Properties.HasEditorByDataLabelWithWait("Service URL", 5), "Fail: 'Service URL' property is not displayed after setting 'Override Service URL' property to true.");

                    //Checking 'Configure HTTP Methods' on the enabled rule designer on Configure Integration layers
                    BoolEditor boolEditor3 = enabledRuleDesignerPage.IntegrationSettingsPropertyGrid.GetEditorByDataLabel<BoolEditor>("Configure HTTP Methods");
                    //Verify by default its value should be false
                    FrameworkUnitTestAssertion.Assert(boolEditor3.Value == false, "Fail: 'Configure HTTP Methods' property is not set to false by default on the enabled rule designer on the Configure Integration Layer.");
                    //Click on the text and verify its value is has been set to true.
                    boolEditor3.CheckByLabel();
                    FrameworkUnitTestAssertion.Assert(boolEditor3.IsValueMatchedWithWait(true), "Fail: 'Configure HTTP Methods' property is not set to true after clicking on its text on the enabled rule designer on the Configure Integration Layer.");

                    //Now close the Integration Settings Layer
                    enabledRuleDesignerPage.CloseIntegrationSettingsLayer();
                    enabledRuleDesignerPage.WaitUntilSpinnerGone();

                    //Checking if the selected value against 'Override Service URL' has distributed to the enabled rule designer under properties or not
                    boolEditor2 = enabledRuleDesignerPage.RightSideBar.Properties.GetEditorByDataLabel<BoolEditor>("Override Service URL");
                    //The value should be true
                    FrameworkUnitTestAssertion.Assert(boolEditor2.Value == true, "Fail: 'Override Service URL' property is not set to true under properties.");
                    //Now set its value to false by clicking on its text
                    boolEditor2.CheckByLabel();
                    FrameworkUnitTestAssertion.Assert(boolEditor2.IsValueMatchedWithWait(false), "Fail: 'Override Service URL' property is not set to false after clicking on its text on the enabled rule designer under properties.");
                    enabledRuleDesignerPage.WaitUntilSpinnerGone();
                    //Now verify the 'Service URL' is hidden
                    FrameworkUnitTestAssertion.Assert(enabledRuleDesignerPage.RightSideBar.Properties.HasEditorByDataLabel("Service URL") == false, "Fail: 'Service URL' property is displayed after setting 'Override Service URL' property to false.");

                    //Now check the 'Configure HTTP Methods' value under the properties in the enabled rule designer
                    boolEditor3 = enabledRuleDesignerPage.RightSideBar.Properties.GetEditorByDataLabel<BoolEditor>("Configure HTTP Methods");
                    FrameworkUnitTestAssertion.Assert(boolEditor3.Value == true, "Fail: 'Configure HTTP Methods' property is not set to true under properties.");
                    //Now set its value to false by clicking on its text
                    boolEditor3.CheckByLabel();
                    FrameworkUnitTestAssertion.Assert(boolEditor3.IsValueMatchedWithWait(false), "Fail: 'Configure HTTP Methods' property is not set to false after clicking on its text on the enabled rule designer under properties.");
                }
                finally
                {
                    // The revert runs in finally so the empty rule shared by many tests loses
                    // these integration settings even when a check fails.
                    rulePage.RevertToCheckPoint("EmptyRuleCheckPoint");
                }
            });
        }


        /// <summary>
        /// Debugs a toolbox visibility rule with name "button" and type "Form", using default
        /// inputs, and expects a true result.
        /// </summary>
        [Test]
        public void DebugToolboxRuleTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                var rulePage = new RuleDesignerPage(driver, "b99d3c40-3939-457b-9ef7-9f2f7d665e12", "ToolBoxVisibilityRule For 'Disable Filtering For Administrators' setting");
                DebugDialog debugDialog = rulePage.Header.Debug();
                BasePropertyGrid propertyGrid = debugDialog.UnitTestsRunnerPage.InputsPropertyGrid;
                StringEditor nameEditor = propertyGrid.GetEditorByDataLabel<StringEditor>("name");
                ComboEditor typeEditor = propertyGrid.GetEditorByDataLabel<ComboEditor>("type");
                nameEditor.Text = "button";
                typeEditor.ClickOnDropDownButton();
                typeEditor.SelectItem("Form");
                // ignoreDefaultInputs: false passes false for that option when debugging starts.
                debugDialog.StartDebugging(ignoreDefaultInputs:false);
                RuleDebuggerPage ruleDebuggerPage = new RuleDebuggerPage(driver);
                ruleDebuggerPage.EnsureLogicalResult(true);
            });
        }
        
        /// <summary>
        /// Maps the Equals value to flow data, picks "text Input", checks the Path shows
        /// "textInput", adds input "test", and removes "test" from input data afterwards.
        /// </summary>
        [Test]
        public void TestSelectRuleInputFromFlow()
        {
            WebTestRunner.RunTest(remoteDriver =>
            {
                var rulePage = new RuleDesignerPage(remoteDriver, LOGICAL_RULE_ID, LOGICAL_RULE_NAME);
                rulePage.ClickSelectDataElement()
                    .SelectSequence("text Input")
                    .ClickLayerButton("Next")
                    .SelectVerb("Equals")
                    .ClickLayerButton("Next");
                // The property grid is built over rule builder layer 3, reached after the two Next
                // clicks.
                var propGrid = new BasePropertyGrid(rulePage, rulePage.GetRuleBuilderLayer(3));
                var valueEditor =  propGrid.GetEditorByDataLabel<MappingTypeSelectorEditor>("value");
                valueEditor.SelectMappingType(MappingType.SelectFromFlow);
                var pickDataForInputDialog = new PickDataForInputDialog(rulePage, "value");
                pickDataForInputDialog.SelectProperty("text Input");
                pickDataForInputDialog.Done();
                var pathEditor = propGrid.GetEditorByDataLabel<DataDescriptionPathEditor>("Path");
                // The path editor holds the name "textInput" while the picker used the label "text
                // Input".
                FrameworkUnitTestAssertion.Assert(pathEditor.IsTextMatched("textInput"), "Select Value from Flow for rule inputs not updating");
                pathEditor.AddInput("test");
                FrameworkUnitTestAssertion.Assert(pathEditor.IsTextMatched("test"), "Select Value from Flow for rule inputs not updating");
                // AddInput("test") also adds a rule input, so the prompt is expected to show both;
                // removing the "test" row then saves the rule without it.
                rulePage.CheckPromptShowsInputs("textInput", "test");
                var inputData = rulePage.OpenInputDataDesigner();
                inputData.ListView.RemoveRow("test");
                inputData.SaveAndClose();

            });
        }
        
        
        /// <summary>
        /// Debugs a flow opened by two ids with default inputs and expects the debugger tree node
        /// "ConverterFlowInRuleResult" to have one child, as its message says the converter flow
        /// should run once.
        /// </summary>
        [Test]
        public void TestDebugRuleWithConvertFlowInRuleResult()
        {
            WebTestRunner.RunTest(driver =>
            {
                var flowPage = new FlowDesignerPage(driver, "e210621f-52d4-11e4-ac01-80393ac54958", "b0ff4712-819f-11eb-aa8f-408d5c973c5c");
                DebugDialog debug = flowPage.Header.Debug();
                debug.StartDebugging(ignoreDefaultInputs: false);
                FlowDebuggerPage flowDebugger = new FlowDebuggerPage(driver);
                flowDebugger.DebuggerTree.AssertChildNodeCount("ConverterFlowInRuleResult", 1, "Converter Flows Used In Rule Results should be run once");
            });
        }

        
        /// <summary>
        /// With the default policy, syncs the inputs from "Account Report", adds input "test",
        /// expects the report to require "test", and expects the requirement to go once "test" is
        /// removed.
        /// </summary>
        [Test]
        public void SampleSetDataAreSynced_Policy_AllDataMatch()
        {
            WebTestRunner.RunTest(driver =>
            {
                var rulePage = new RuleDesignerPage(driver, EMPTY_RULE_ID, EMPTY_RULE_NAME);
                rulePage.PickDefaultSampleSet("Account Report");
                rulePage.CheckSyncInputDataMessage(true, 3); 
                var resolveSampleDataMismatchDialog = rulePage.SyncWithSampleData();
                // ResolveAll brings in the three report fields listed in the prompt check that
                // follows.
                resolveSampleDataMismatchDialog.ResolveAll();
                rulePage.CheckPromptShowsInputs("Email Address", "Created By", "Account Id");
                var inputData = rulePage.OpenInputDataDesigner();
                inputData.ListView.AddRow("test");
                inputData.SaveAndClose();
                rulePage.CheckPromptShowsInputs("Email Address", "Created By", "Account Id", "test");
                rulePage.CheckSyncInputDataMessage(false, 2); 
                var reportDesigner = rulePage.EditDefaultSampleSet();
                FrameworkUnitTestAssertion.Assert(reportDesigner.HasRequiredFields("test"),"Newly added inputs are not displayed in 'Sample Data Report'");                                             
                // CloseDesigner(false) closes the report before the rule's input data is edited
                // again.
                reportDesigner.CloseDesigner(false);
                inputData = rulePage.OpenInputDataDesigner();
                inputData.ListView.RemoveRow("test");
                inputData.SaveAndClose();
                reportDesigner = rulePage.EditDefaultSampleSet();
                FrameworkUnitTestAssertion.Assert(!reportDesigner.IsRequiredFieldValidationMessageDisplayed(),"Required fields validation is not getting removed");
            });
        }
        
        /// <summary>
        /// Sets "Input Data Required": the sync message is not expected, yet a newly added input
        /// "test" is still expected among the report's required fields until it is removed.
        /// </summary>
        [Test]
        public void SampleSetDataAreSynced_Policy_InputDataRequired()
        {
            WebTestRunner.RunTest(driver =>
            {
                var rulePage = new RuleDesignerPage(driver, EMPTY_RULE_ID, EMPTY_RULE_NAME);
                rulePage.PickDefaultSampleSet("Account Report");
                rulePage.CheckSyncInputDataMessage(true, 3);
                rulePage.SetUpSamplePolicy("Input Data Required");
                rulePage.CheckSyncInputDataMessage(false, 3);
                var inputData = rulePage.OpenInputDataDesigner();
                inputData.ListView.AddRow("test");
                inputData.SaveAndClose();
                rulePage.CheckPromptShowsInputs("test");
                rulePage.CheckSyncInputDataMessage(false, 2);
                var reportDesigner = rulePage.EditDefaultSampleSet();
                FrameworkUnitTestAssertion.Assert(reportDesigner.HasRequiredFields("test"),"Newly added inputs are not displayed in 'Sample Data Report'");
                reportDesigner.CloseDesigner(false);
                inputData = rulePage.OpenInputDataDesigner();
                inputData.ListView.RemoveRow("test");
                inputData.SaveAndClose();
                reportDesigner = rulePage.EditDefaultSampleSet();
                FrameworkUnitTestAssertion.Assert(!reportDesigner.IsRequiredFieldValidationMessageDisplayed(),"Required fields validation is not getting removed");
            });
        }
        
        /// <summary>
        /// Sets "None": the sync message is not expected, and adding input "test" is expected not
        /// to make it a required report field.
        /// </summary>
        [Test]
        public void SampleSetDataAreNotSynced_Policy_None()
        {
            WebTestRunner.RunTest(driver =>
            {
                var rulePage = new RuleDesignerPage(driver, EMPTY_RULE_ID, EMPTY_RULE_NAME);
                rulePage.PickDefaultSampleSet("Account Report");
                rulePage.CheckSyncInputDataMessage(true, 3);
                rulePage.SetUpSamplePolicy("None");
                rulePage.CheckSyncInputDataMessage(false, 3);
                var inputData = rulePage.OpenInputDataDesigner();
                inputData.ListView.AddRow("test");
                inputData.SaveAndClose();
                rulePage.CheckPromptShowsInputs("test");
                rulePage.CheckSyncInputDataMessage(false, 2);
                var reportDesigner = rulePage.EditDefaultSampleSet();
                FrameworkUnitTestAssertion.Assert(!reportDesigner.IsRequiredFieldValidationMessageDisplayed(),"Required field validation is displayed in sample report even if sync policy set as None");
                reportDesigner.CloseDesigner(false);
                inputData = rulePage.OpenInputDataDesigner();
                inputData.ListView.RemoveRow("test");
                inputData.SaveAndClose();
                reportDesigner = rulePage.EditDefaultSampleSet();
                FrameworkUnitTestAssertion.Assert(!reportDesigner.IsRequiredFieldValidationMessageDisplayed(),"Required fields validation is not getting removed");
            });
        }
        
        
        /// <summary>
        /// Sets "Input Data Equal to Sample Data" and expects the edit input button hidden and the
        /// sequential picker to offer properties.
        /// </summary>
        [Test]
        public void RuleInputsAreSyncedWithSampleSet_Policy_Force()
        {
            WebTestRunner.RunTest(driver =>
            {
                var rulePage = new RuleDesignerPage(driver, EMPTY_RULE_ID, EMPTY_RULE_NAME);
                rulePage.PickDefaultSampleSet("Account Report");
                rulePage.CheckSyncInputDataMessage(true, 3);                
                rulePage.SetUpSamplePolicy("Input Data Equal to Sample Data");
                rulePage.CheckSyncInputDataMessage(false, 3);
                rulePage.CheckEditInputButtonIsHidden();
                rulePage.ClickSelectDataElement();
                rulePage.EnsureHasPropertiesInSequentialPicker();
            });
        }
        
        /// <summary>
        /// Debugs "Main Rule" with "My Test Bool" set true, expects the outer result true and step
        /// 0 "True Is True", then expects false after selecting the "Rule 2" node.
        /// </summary>
        [Test]
        public void CheckResultOfTheNestedRuleInRuleDebugger()
        {
            WebTestRunner.RunTest(driver =>
            {
                var rulePage = new RuleDesignerPage(driver, "dd497acc-d6d7-11e8-8110-080027672064", "Main Rule");
                var debugger = rulePage.Header.Debug();
                debugger.UnitTestsRunnerPage.InputCheckBox("My Test Bool", true);
                debugger.StartDebugging(ignoreDefaultInputs: false);
                var ruleDebuggerPage = new RuleDebuggerPage(driver);
                ruleDebuggerPage.EnsureLogicalResult(true);
                ruleDebuggerPage.EnsureRuleStepEval(0, "True Is True");
                // Selecting "Rule 2" changes which rule's result EnsureLogicalResult reads, so the
                // following false belongs to the nested rule, not to Main Rule.
                ruleDebuggerPage.SelectTreeNode("Rule 2",0);
                ruleDebuggerPage.EnsureLogicalResult(false);
            });
        }
        
    }
}
