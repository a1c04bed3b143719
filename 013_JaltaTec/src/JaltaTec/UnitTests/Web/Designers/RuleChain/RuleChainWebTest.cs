/*
 * Runs NUnit browser tests against the rule chain designer, each inside WebTestRunner.RunTest with
 * a remote driver. Most tests open a fixed rule chain, expand the Rule Chaining [DMN] toolbox
 * category, drop steps on the canvas and work through the property grid, the validation panel,
 * nested rule designers or the debuggers. Where a step's rule is edited, the test reads the rule
 * name from the Rule editor, opens that rule's designer and changes it. It then closes the
 * designer and saves through the Save Rule dialog before going back to the chain. Each test
 * depends on server-side entities identified by fixed ids.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using JaltaTec.UnitTests.Web.Designers.Flow;
using JaltaTec.UnitTests.Web.Designers.Rule;
using JaltaTec.UnitTests.Web.PageModels.Designer.Helper;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;
using TorveNor.Utilities.FrameworkUnitTests;
using Decisions.UnitTests.Web.PageModels.Dialogs;
using NUnit.Framework;
using OpenQA.Selenium.Remote;
using Decisions.UnitTests.Web.Designers.Rule.Pages;

namespace JaltaTec.UnitTests.Web.Designers.RuleChain
{
    [FrameworkUnitTestCategory("Designer", "RuleChain Designer")]
    [TestFixture]
    public class RuleChainWebTest : BaseUnitTest
    {
        /// <summary>
        /// Starting chain for most tests; the drag test's count of 10 after ten drops assumes it
        /// holds no steps.
        /// </summary>
        private const string EMPTY_RULE_CHAIN_ID = "e64b5492-12b5-11eb-aa72-408d5c973c5c";

        [Test]
        public void UnitTestsTest()
        {
            WebTestRunner.RunTest(remoteDriver =>
            {
                // Opens a chain whose unit tests named True, False and Empty are checked below.
                var designerPage = new RuleChainDesignerPage(remoteDriver, "e0932cf6-d8b8-11ea-9424-f8633fdc1c65");
                designerPage.WaitForPortalSpinner();

                var utPage = designerPage.OpenUnitTestsPage();

                // Runs only the False unit test and inspects its debugger: the rule under tree
                // node 0 must evaluate to false.
                var ruleDebugger = utPage.RunFlowUnitTest("False");
                ruleDebugger.SelectTreeNode("False Unit Test Rule", 0);
                ruleDebugger.EnsureLogicalResult(false);
                ruleDebugger.EnsureRuleStepEval(0, "not okay is okay");
                // Create a new session first before running all Unit Tests.
                ruleDebugger.CreateNewSession();

                // After a full run, only True is expected to pass; Empty and False are expected to
                // fail.
                utPage.RunAll();
                utPage.WaitUntilSpinnerGone();
                utPage.AssertUnitTestsResult("True", true);
                utPage.AssertUnitTestsResult("Empty", false);
                utPage.AssertUnitTestsResult("False", false);

                // Reruns True; its rule appears as tree node index 1 and must evaluate to true.
                ruleDebugger = utPage.RunFlowUnitTest("True");
                ruleDebugger.SelectTreeNode("True Unit Test Rule", 1);
                ruleDebugger.EnsureLogicalResult(true);
                ruleDebugger.EnsureRuleStepEval(0, "okay is okay");
            });
        }

        [Test]
        public void DragAndDropStepsTest()
        {
            WebTestRunner.RunTest(remoteDriver =>
            {
                var designerPage = new RuleChainDesignerPage(remoteDriver, EMPTY_RULE_CHAIN_ID);

                // Ten points, one per step name in the same order, laid out as three columns at y
                // 100, 250 and 400 plus a tenth point at (550, 100).
                List<Point> dropPoints = new List<Point>()
                {
                    new Point(100, 100),
                    new Point(100, 250),
                    new Point(100, 400),
                    new Point(300, 100),
                    new Point(300, 250),
                    new Point(300, 400),
                    new Point(450, 100),
                    new Point(450, 250),
                    new Point(450, 400),
                    new Point(550, 100)
                };

                // Toolbox entry names exactly as shown under the Rule Chaining [DMN] category.
                List<string> draggedStepNames = new List<string>();
                draggedStepNames.Add("Business Knowledge");
                draggedStepNames.Add("Input Data");
                draggedStepNames.Add("Knowledge Source");
                draggedStepNames.Add("Matrix Rule [Decision]");
                draggedStepNames.Add("Rule Table [Decision]");
                draggedStepNames.Add("Sequential Rule [Decision]");
                draggedStepNames.Add("Should Continue [Flow Control]");
                draggedStepNames.Add("Statement Rule [Decision]");
                draggedStepNames.Add("True-False Rule [Flow Control]");
                draggedStepNames.Add("Truth Table [Decision]");

                var toBeAddedSteps = draggedStepNames.ToArray();

                var toolbox = designerPage.LeftSideBar.ToolBox;
                // The category must be expanded so that its step entries are available to drag.
                toolbox.NodeTree.Expand("Rule Chaining [DMN]");

                // Indexes both lists together, so adding a name without a matching point makes
                // dropPoints[index] throw.
                for (int index = 0; index < draggedStepNames.Count; index++)
                {
                    toolbox.DragAndDropOnCanvas(toBeAddedSteps[index], dropPoints[index]);
                }

                // Ten equals the number of drops, so each drop must have created exactly one step.
                designerPage.Canvas.AssertTotalStepsOnCanvas(10);
            });
        }

        [Test]
        public void ValidationTest()
        {
            WebTestRunner.RunTest(remoteDriver =>
            {
                var designerPage = new RuleChainDesignerPage(remoteDriver, EMPTY_RULE_CHAIN_ID);
                var toolbox = designerPage.LeftSideBar.ToolBox;
                toolbox.NodeTree.Expand("Rule Chaining [DMN]");

                // A new Statement Rule step alone yields one fatal validation, the missing output
                // data message.
                var statementRuleStepId = toolbox.DragAndDropOnCanvas("Statement Rule [Decision]", new Point(100, 100));
                designerPage.Validation.AssertFatalValidationCount(1);
                // The icon is clicked once to open the validation list and once more to close it
                // again.
                designerPage.Validation.ClickOnFatalValidationIcon();
                FrameworkUnitTestAssertion.Assert(designerPage.Validation.HasValidations("Rule has to have at least one output data"), "Global validations should contain 'Rule has to have at least one output data'");
                designerPage.Validation.ClickOnFatalValidationIcon();

                // Adding the True-False step raises the fatal count to 4.
                var trueFalseRuleStepId = toolbox.DragAndDropOnCanvas("True-False Rule [Flow Control]", new Point(100, 250));
                designerPage.Validation.AssertFatalValidationCount(4);

                toolbox.DragAndDropOnCanvas("Truth Table [Decision]", new Point(100, 400));
                // Selecting the statement step loads its properties, whose Rule editor leads to
                // the nested rule.
                designerPage.Canvas.SelectStep(statementRuleStepId);

                designerPage.RightSideBar.WaitForLoading();
                BasePropertyGrid properties = designerPage.RightSideBar.Properties;
                SelectElementRegistrationEditor statementRuleEditor = properties.GetEditorByDataLabel<SelectElementRegistrationEditor>("Rule");
                string statementRuleName = statementRuleEditor.GetEntityNameFromEditButton;
                statementRuleEditor.ClickOnEntityAction(EntityAction.Edit);
                var statementRuleDesigner = new RuleDesignerPage(remoteDriver, statementRuleName, 1);
                // Giving the rule a String output with a true value removes its missing-output
                // validation.
                statementRuleDesigner.AddOutputData("Name", "String");
                statementRuleDesigner.SpecifyTrueOutputValue("Name", "john");
                statementRuleDesigner.Header.ClickOnCloseIcon();

                var dialog = new ElementRegistrationDialog(statementRuleDesigner, "Save Rule");
                dialog.Save();
                statementRuleDesigner.Header.WaitForSaving();

                // Back on the chain after saving, three fatal validations remain.
                designerPage.Validation.AssertFatalValidationCount(3);

                designerPage.Canvas.DeleteStep(trueFalseRuleStepId);
                // Zero here means every remaining fatal validation cleared when the True-False
                // step was removed.
                designerPage.Validation.AssertFatalValidationCount(0);
            });
        }

        [Test]
        public void RuleTableStepTest()
        {
            WebTestRunner.RunTest(remoteDriver =>
            {
                var designerPage = new RuleChainDesignerPage(remoteDriver, EMPTY_RULE_CHAIN_ID);
                var toolbox = designerPage.LeftSideBar.ToolBox;
                toolbox.NodeTree.Expand("Rule Chaining [DMN]");

                // The dropped step becomes the selection, so the property grid shows its Rule
                // editor without an explicit select.
                designerPage.LeftSideBar.ToolBox.DragAndDropOnCanvas("Rule Table [Decision]", new Point(100, 100));
                designerPage.RightSideBar.WaitForLoading();

                BasePropertyGrid properties = designerPage.RightSideBar.Properties;
                SelectElementRegistrationEditor ruleTableEditor = properties.GetEditorByDataLabel<SelectElementRegistrationEditor>("Rule");
                string ruleTableName = ruleTableEditor.GetEntityNameFromEditButton;
                ruleTableEditor.ClickOnEntityAction(EntityAction.Edit);
                var ruleTableDesigner = new RuleTableDesignerPage(remoteDriver, ruleTableName, 1);

                // Builds a single condition on the InitiatingUserEmail flow data using the
                // Contains verb.
                ruleTableDesigner.SelectDataElement(0, "Flow Data", "InitiatingUserEmail");
                ruleTableDesigner.PickVerb(0, 0, 0, "Contains", new RuleBuilderInput { DataLabel = "value", Value = "admin@example.com", Type = typeof(string) });
                ruleTableDesigner.Header.ClickOnCloseIcon();

                var dialog = new ElementRegistrationDialog(ruleTableDesigner, "Save Rule");
                dialog.Save();
                ruleTableDesigner.Header.WaitForSaving();

                // Debugging the chain runs the nested rule table; the result is checked as true,
                // so the debug run's initiating user email must contain the given value.
                designerPage.Header.Debug();
                designerPage.WaitUntilSpinnerGone();

                var debugDialog = new DebugDialog(designerPage);
                debugDialog.StartDebugging(waitUntilFetched: true);
                var flowDebuggerPage = new FlowDebuggerPage(remoteDriver);
                // Tree node 0 under the rule table name holds the evaluation whose result is
                // checked.
                flowDebuggerPage.SelectTreeNode(ruleTableName, 0);
                var truthTableDebuggerPage = new TruthTableDebuggerPage(remoteDriver);
                truthTableDebuggerPage.EnsureDebugResult(true);
                flowDebuggerPage.Close();
            });
        }

        [Test]
        public void AdvancedCategoryTest()
        {
            WebTestRunner.RunTest(remoteDriver =>
            {
                var designerPage = new RuleChainDesignerPage(remoteDriver, EMPTY_RULE_CHAIN_ID);

                // Sets a hex colour and expects the browser to report it in rgba form.
                designerPage.SetDesignerBackgroundColor("#FF0000");
                designerPage.AssertDesignerBackgroundColor("rgba(255, 0, 0, 1)");

                // Clearing the colour is expected to fall back to white.
                designerPage.SetDesignerBackgroundColor(null);
                designerPage.AssertDesignerBackgroundColor("rgba(255, 255, 255, 1)");
            });
        }

        [Test]
        public void RunRuleChainStepTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                const string flowId = "fe1726d9-b29a-11e8-ae23-9cb6d0e0433e";
                const string stepId = "8f145976-fd32-11e8-ae45-9cb6d0e0433e";
                // Opens an existing flow with one of its steps, rather than a rule chain designer
                // page.
                var page = new FlowDesignerPage(driver, flowId, stepId);

                // select a step using left tool box side
                page.LeftSideBar.Toggle(LeftSideToggler.StepsExplorer);
                var treeView = page.LeftSideBar.StepExplorer.NodeTree;
                treeView.Click("Run Rule Chain 1");

                // wait for the property grid in the right side bar to be loaded.
                page.RightSideBar.WaitForLoading();

                // get  property grid
                var propertyGrid = page.RightSideBar.Properties;
                // assert right side property grid loaded
                var ruleChainEditor = propertyGrid.GetEditorByDataLabel<SelectElementRegistrationEditor>("Rule Chain");
                FrameworkUnitTestAssertion.Assert(ruleChainEditor.IsLoaded(), "Fail: Right side property grid does not displayed after clicking on Run Rule Chain step");

                // change for facts property
                var checkList = propertyGrid.GetEditorByDataLabel<CheckListEditor>("For Facts");
                // Toggling this item makes the designer recompute chain settings, which is where
                // an error dialog could appear.
                checkList.ToggleSelectionOfItem("NotSuppliedInputs");

                // if test failed on chainSettings it means an error dialog appeared to said that there is a cyclic dependencies or
                // unable to determine required facts.
                var errorDialog = page.GetErrorDialog(TimeSpan.FromSeconds(3));
                // GetErrorDialog waits up to three seconds; null means no dialog appeared in that
                // time.
                FrameworkUnitTestAssertion.AssertIsNull(errorDialog, "An error is displayed when changing Chain Settings.");
            });
        }

        [Test]
        public void StatementRuleStepTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                var designerPage = new RuleChainDesignerPage(driver, EMPTY_RULE_CHAIN_ID);
                var toolbox = designerPage.LeftSideBar.ToolBox;
                toolbox.NodeTree.Expand("Rule Chaining [DMN]");

                // Unlike the other tests, this one reads the property grid without waiting for the
                // right side bar to load first.
                designerPage.LeftSideBar.ToolBox.DragAndDropOnCanvas("Statement Rule [Decision]", new Point(100, 100));

                BasePropertyGrid properties = designerPage.RightSideBar.Properties;
                SelectElementRegistrationEditor statementRuleEditor = properties.GetEditorByDataLabel<SelectElementRegistrationEditor>("Rule");
                string statementRuleName = statementRuleEditor.GetEntityNameFromEditButton;
                statementRuleEditor.ClickOnEntityAction(EntityAction.Edit);
                var statementRuleDesigner = new RuleDesignerPage(driver, statementRuleName, 1);

                // Adds an output named Test, then renames it to Test1 while keeping the String
                // type.
                statementRuleDesigner.AddOutputData("Test", "String");
                statementRuleDesigner.EditOutputData("Test", "Test1", "String");

                // The test passes if closing the designer and saving through the dialog complete
                // without an error.
                statementRuleDesigner.Header.ClickOnCloseIcon();
                var dialog = new ElementRegistrationDialog(statementRuleDesigner, "Save Rule");
                dialog.Save();
            });
        }
    }
}
