/*
 * Selenium-driven NUnit tests for the rule set designer. Each test passes a lambda to
 * WebTestRunner.RunTest, which supplies the remote WebDriver. Inside, the test builds page objects
 * such as RuleSetPage, HomePage and dialogs over that driver, clicks through the portal, and
 * checks results with FrameworkUnitTestAssertion. The rule sets, folders and sample sets are
 * opened by fixed IDs or names and persist between tests, so many tests delete what they create or
 * reset settings before they end. A few steps bypass the UI and call ConfigurationStorageService
 * or FolderService directly with the current user context.
 */
using JaltaTec.UnitTests.Web.Designers.Flow;
using JaltaTec.UnitTests.Web.Designers.Rule;
using JaltaTec.UnitTests.Tests.Utilities;
using JaltaTec.UnitTests.Web.PageModels;
using JaltaTec.UnitTests.Web.PageModels.Action;
using JaltaTec.UnitTests.Web.PageModels.Common.Action;
using JaltaTec.UnitTests.Web.PageModels.Designer.Helper;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.Portal.LeftPanel;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;
using JaltaTec.UnitTests.Web.PageModels.Report;
using JaltaTec.UnitTests.Web.PageModels.Report.Views;
using Decisions.UnitTests.Web.Designers.InputDataDesigner;
using JaltaTec.UnitTests.Web.PageModels.Sliders;
using Decisions.UnitTests.Web;
using Decisions.UnitTests.Web.PageModels.Dialogs;
using TorveNor.Design.Flow.Service.Debugging;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using NUnit.Framework;
using OpenQA.Selenium.Remote;
using System;
using System.Linq;
using TorveNor.Design.Flow;
using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests.Web.PageModels.PageControls;
using Decisions.UnitTests.Web.Designers.Rule.Pages;
using EntityAction = JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors.EntityAction;


namespace JaltaTec.UnitTests.Web.Designers.RuleSet
{
    /// <summary>
    /// FrameworkUnitTestCategory puts every test here in the "Designer" / "Rule Designer" category.
    /// TestFixture makes NUnit discover the class.
    /// </summary>
    [FrameworkUnitTestCategory("Designer", "Rule Designer")]
    [TestFixture]
    public class RuleSetWebTests
    {
        /// <summary>
        /// Folder IDs that RuleSetPage opens directly. EMPTY_RULE_SET_ID is shared by many tests
        /// below. Those tests add and then delete their rules, flows, instances and usages, because
        /// a leftover entity would change default names such as "EvaluationRule 1" and break the
        /// entity checks in the next test.
        /// </summary>
        public const string RULE_SET_ID = "68fa70bb-673e-4886-9759-befd53ff91b5";
        public const string RULE_SET_SAMPLE_SET_ID = "bce35f35-8ff6-4a27-bb3f-6c558d0476bc";
        public const string RULE_SET_SETUP_ID = "42d162f6-5984-40f6-9da4-74c64a8a732e";
        public const string RULE_SET_EDITING_ID = "bea4880a-653c-4bfb-a251-918eb30db9f8";
        public const string EMPTY_RULE_SET_ID = "5ba2f93b-dced-46d9-9f7f-a51cbdc398d1";

        public const string SAMPLESET_ID = "cfd8c1ac-d629-11e8-ae2e-9cb6d0e0433e";
        /// <summary>
        /// The sample set is chosen by display name, not ID, in PickSampleset, EvaluateSampleTest,
        /// DebugSampleData and SaveSampleDataAsUnitTest. The integer passed next to it in those
        /// calls is a row index within this set.
        /// </summary>
        private const string SAMPLESET_NAME = "500rows.csv";

        /// <summary>
        /// Covers the portal action bar: it starts hidden, the top-bar toggle reveals it, its
        /// primary action creates an evaluation rule, the rule is deleted from its context menu,
        /// and the secondary action opens the setup dialog.
        /// </summary>
        [Test]
        public void BasicTest()
        {
            WebTestRunner.RunTest((driver) =>
            {
                // Create Root RuleSet
                RuleSetPage ruleSetPage = new RuleSetPage(driver, EMPTY_RULE_SET_ID, true);
                HomePage homePage = new HomePage(driver);
                // The bar wrapper is built once and reused for every visibility check and action
                // click below, including after the second toggle.
                PortalActionsBar portalActionBar = new PortalActionsBar(ruleSetPage);

                // The bar must be hidden on first load. The order matters: checking after the
                // toggle on the next line would invert the expectation.
                FrameworkUnitTestAssertion.Assert(!portalActionBar.IsDisplayed(5),
                    "Fail: Portal action bar is expected to be displayed as hidden but it is visible.");

                // Toggling is what makes the bar visible. The second toggle further down expects
                // the bar to show again, so the create-and-delete steps in between must leave it
                // hidden.
                homePage.TopBar.TogglePortalActionBar();

                FrameworkUnitTestAssertion.Assert(portalActionBar.IsDisplayed(5),
                    "Fail: Portal action bar is expected to be displayed when clicked on the portal top bar toggle action icon.");

                // The check takes a category, so it confirms the action sits in the Primary group,
                // not just that it is somewhere on the bar. Setup Rule Set is checked in the
                // Secondary group the same way.
                bool actionPresent = portalActionBar.ActionBar.HasActionByCategory(ActionCategory.Primary, "Add Evaluation Rule");
                FrameworkUnitTestAssertion.Assert(actionPresent, "Add Evaluation Rule action is not displayed on portal actions bar in rule set folder");

                actionPresent = portalActionBar.ActionBar.HasActionByCategory(ActionCategory.Secondary, "Setup Rule Set");
                FrameworkUnitTestAssertion.Assert(actionPresent, "Setup Rule Set action is not displayed on portal actions bar in rule set folder");

                portalActionBar.ActionBar.ClickOnActionByCategory(ActionCategory.Primary, "Add Evaluation Rule");
                // The dialog is found by its title, so this must match the text the Add Evaluation
                // Rule action opens. A wrong title leaves the test without a dialog to submit.
                var propertyGridDialog = new PropertyGridDialog(ruleSetPage, "Create Evaluation Rule", true, true);
                // Every dialog submit in this file sets IsColumnPropertyEditorDialog to true
                // before SubmitValueOnPropertyGrid, and the later Edit Unit Test dialog is handled
                // the same way.
                propertyGridDialog.IsColumnPropertyEditorDialog = true;
                propertyGridDialog.SubmitValueOnPropertyGrid();
                ruleSetPage.WaitUntilSpinnerGone();

                // Submitting the dialog opens the rule designer on the new rule. The literal name
                // relies on the rule set being empty, so that the first new evaluation rule gets
                // the default "EvaluationRule 1". The presence, creator and menu lookups below all
                // reuse the same literal.
                var ruleDesignerPage = new RuleDesignerPage(driver, "EvaluationRule 1");
                ruleDesignerPage.WaitForPortalSpinner();
                ruleDesignerPage.Header.ClickOnCloseIcon();
                ruleDesignerPage.WaitUntilDesignerClosed();

                // Closing the designer has to finish before this check, which is why
                // WaitUntilDesignerClosed runs first. Otherwise the rule list may not be refreshed
                // yet.
                FrameworkUnitTestAssertion.Assert(ruleSetPage.HasEntityPresent("Rule", "EvaluationRule 1"),
                    "After creating a evaluation rule, it does not displayed in rule set designer");
                // Checks the creator column for the rule against the account the test session logs
                // in with.
                ruleSetPage.AssertCreatedBy("Rule", "EvaluationRule 1", "admin@portal.example");

                // Expand all rules
                ruleSetPage.ExpandOrCollapseAll("Rule");
                // Expand All is expected to open a preview panel for the Rule entities. The
                // context menu lookup comes after this step, so it runs against the expanded list.
                FrameworkUnitTestAssertion.Assert(ruleSetPage.IsPreviewPanelDisplayed("Rule"), "After clicking on Expand All button, preview panel does not displayed");

                // The menu is found by entity type and display name. It is asserted visible before
                // clicking Delete Rule, so a slow menu fails with a clear message rather than a
                // missing-element error.
                ContextMenu ruleContextMenu = ruleSetPage.ClickOnMenuIcon("Rule", "EvaluationRule 1");
                FrameworkUnitTestAssertion.Assert(ruleContextMenu.IsVisibleWithWait(5), "Menu container does not displayed after clicking  on menu icon");

                ruleContextMenu.ClickOnAction("Delete Rule");

                // Deleting asks for confirmation in a dialog titled "Confirm Delete". ClickYes
                // commits the delete, and the spinner wait stops the presence check from reading
                // the list before the server removes the rule.
                var confirmBox = new ConfirmBoxDialog(ruleSetPage, "Confirm Delete");
                confirmBox.ClickYes();
                ruleSetPage.WaitUntilSpinnerGone();

                // The trailing false reverses the check. The failure message reports the rule as
                // still displayed, so a true result here means the rule is gone.
                FrameworkUnitTestAssertion.Assert(ruleSetPage.HasEntityPresent("Rule", "EvaluationRule 1", false),
                    "After deleting a evaluation rule, it is still displayed in rule set designer");

                // The second toggle must show the bar again, which confirms the rule creation and
                // deletion above left it hidden.
                homePage.TopBar.TogglePortalActionBar();

                FrameworkUnitTestAssertion.Assert(portalActionBar.IsDisplayed(5),
                    "Fail: Portal action bar is expected to be displayed when clicked on the portal top bar toggle action icon.");

                // Setup rule set
                portalActionBar.ActionBar.ClickOnActionByCategory(ActionCategory.Secondary, "Setup Rule Set");
                // The variable is reused for the setup dialog. Only its visibility is asserted,
                // and it is not closed before the lambda returns.
                propertyGridDialog = new PropertyGridDialog(ruleSetPage, "Setup Rule Set", true, true);
                propertyGridDialog.IsColumnPropertyEditorDialog = true;
                FrameworkUnitTestAssertion.Assert(propertyGridDialog.IsDialogDisplayed(), "After clicking on Setup Rule Set action, 'Setup Rule Set' dailog is not displayed ");
            });
        }

        /// <summary>
        /// Adds four input rows of different types, then removes them in reverse order. This leaves
        /// the input list of RULE_SET_ID as it was, so the test can run repeatedly against the same
        /// folder.
        /// </summary>
        [Test]
        public void SetupInputData()
        {
            WebTestRunner.RunTest((remoteDriver) =>
            {
                RuleSetPage ruleSetPage = new RuleSetPage(remoteDriver, RULE_SET_ID);

                // Input Setup
                var inputDesigner = ruleSetPage.OpenInputDataDesigner();

                // Inputs
                inputDesigner.ListView.AddRow("Row 1", "Boolean", true, true);
                inputDesigner.ListView.AddRow("Row 2", "Int32", true, true);
                inputDesigner.ListView.AddRow("Row 3", "Decimal", true, true);
                inputDesigner.ListView.AddRow("Row 4", "Date Time", true, true);
                // Removal goes from the last row added to the first. Whether the list started
                // empty or not, the net change to the stored inputs is zero.
                inputDesigner.ListView.RemoveRow("Row 4");
                inputDesigner.ListView.RemoveRow("Row 3");
                inputDesigner.ListView.RemoveRow("Row 2");
                inputDesigner.ListView.RemoveRow("Row 1");
            });
        }

        /// <summary>
        /// Opens and closes setup, then evaluates the sample set and switches between two named
        /// instances on the RULE_SET_SETUP_ID folder.
        /// </summary>
        [Test]
        public void SetUpRuleSet()
        {
            WebTestRunner.RunTest((remoteDriver) =>
            {
                RuleSetPage ruleSetPage = new RuleSetPage(remoteDriver, RULE_SET_SETUP_ID);

                // Setup Rule set
                ruleSetPage.OpenSetup();
                ruleSetPage.CloseSetup();

                // Closing setup reloads the designer. Waiting here keeps PickSampleset from acting
                // on the page before the reload ends.
                DesignerTestHelper.WaitReloading(remoteDriver);

                ruleSetPage.PickSampleset(SAMPLESET_NAME);
                ruleSetPage.EvaluateSampleSet(null, 500);

                // The boolean is the expected evaluation result for that row. Row 0 is expected to
                // be false here, matching PickSampleSet and DebugSampleDataTest, where row 0
                // evaluates "1 Equals 2".
                ruleSetPage.EvaluateSampleTest(SAMPLESET_NAME, 0, false);

                // The sample set is picked a second time after evaluating, before the instance
                // switches.
                ruleSetPage.PickSampleset(SAMPLESET_NAME);

                ruleSetPage.ChangeInstance("Instance 1", "EvaluationRule Instance 1");
                ruleSetPage.ChangeInstance("Instance 2", "EvaluationRule Instance 2");
            });
        }

        /// <summary>
        /// Builds up RULE_SET_EDITING_ID with one rule of each of six kinds, three flows, and three
        /// uniquely named instances. Nothing is deleted afterwards, which is why every flow and
        /// instance name is made unique.
        /// </summary>
        [Test]
        public void RuleSetEditing()
        {
            WebTestRunner.RunTest((remoteDriver) =>
            {
                RuleSetPage ruleSetPage = new RuleSetPage(remoteDriver, RULE_SET_EDITING_ID);

                ruleSetPage.AddRule("Evaluation");
                ruleSetPage.AddRule("Matrix");
                ruleSetPage.AddRule("Tree");
                ruleSetPage.AddRule("Truth Table");
                ruleSetPage.AddRule("Rule Table");
                ruleSetPage.AddRule("Action");

                // GetUniqueText gives each flow a fresh name on every run. Flows from earlier runs
                // stay in this rule set, so fixed names would collide.
                ruleSetPage.AddFlow("Evaluation", WebTestsHelper.GetUniqueText("Evaluation"));
                ruleSetPage.AddFlow("Evaluation/Data Addition", WebTestsHelper.GetUniqueText("Evaluation/Data Addition"));
                ruleSetPage.AddFlow("Transform Data", WebTestsHelper.GetUniqueText("Transform Data"));

                // Format "N" gives the GUID as 32 hex digits with no hyphens. That string is used
                // as the instance name, so each run creates a new instance.
                var instanceName = Guid.NewGuid().ToString("N");

                // Adding and Deleting Rules from Instance
                ruleSetPage.AddIntance(instanceName);
                // The instance must be selected so that the next AddRule lands inside it.
                // CloseInstance then returns to the parent before the next instance is added.
                // Without it, the second AddIntance would run inside the first instance.
                ruleSetPage.SelectInstance(instanceName);
                ruleSetPage.AddRule("Evaluation");
                ruleSetPage.CloseInstance();
                instanceName = Guid.NewGuid().ToString("N");
                ruleSetPage.AddIntance(instanceName);
                ruleSetPage.SelectInstance(instanceName);
                ruleSetPage.AddRule("Matrix");
                ruleSetPage.CloseInstance();
                // The third instance is only added, not selected, so it stays empty.
                ruleSetPage.AddIntance(Guid.NewGuid().ToString("N"));
            });
        }

        /// <summary>
        /// Walks the rule set types on EMPTY_RULE_SET_ID: header and debug, input setup,
        /// Conditional with a child "Con1", TemplateInstances with a child "TestIns", free-form
        /// rule types, and Instance. It then deletes both child folders so the shared rule set is
        /// back to having none.
        /// </summary>
        [Test]
        public void HeaderAndSetupTest()
        {
            WebTestRunner.RunTest((driver) =>
            {
                // Create Root RuleSet
                RuleSetPage ruleSetPage = new RuleSetPage(driver, EMPTY_RULE_SET_ID);
                // The header shows the folder name, so this confirms EMPTY_RULE_SET_ID still opens
                // the folder named "Empty Rule Set".
                ruleSetPage.Header.AssertEntityName("Empty Rule Set", "Rule set name does not displayed on header");

                // Add Evaluation rule from rule set designer

                ruleSetPage.AddEvaluationRule("Age Evaluation rule");
                FrameworkUnitTestAssertion.Assert(ruleSetPage.HasEntityPresent("Rule", "Age Evaluation rule"), "After add evaluation rule, it does not displayed in rule set designer");

                // Check debug functionality
                ruleSetPage.Header.Debug();
                // Header.Debug on the rule set page returns nothing here, so the dialog is wrapped
                // separately. It is closed and the spinner waited out before setup changes, so the
                // dialog cannot block later clicks.
                var debugDialog = new DebugDialog(ruleSetPage);
                FrameworkUnitTestAssertion.Assert(debugDialog.IsDialogDisplayed(), "After clicking on Debug button, Debug Dailog is not displayed");
                debugDialog.Close();
                ruleSetPage.WaitUntilSpinnerGone();

                // Setup Rule set
                ruleSetPage.AddInputFromSetup("Name");
                // CheckInputPromptIsVisible returns an object that can chain
                // CheckPromptShowsInputs. Clearing the input right after returns the prompt to
                // showing no inputs, leaving no inputs on the shared rule set.
                ruleSetPage.CheckInputPromptIsVisible()
                    .CheckPromptShowsInputs("Name");
                ruleSetPage.ClearInputFromSetup();
                ruleSetPage.CheckPromptDoesNotShowInputs();

                // Rule type: Conditional

                ruleSetPage.SetRuleSetType(RuleSetType.Conditional);
                // Creates a child rule set named Con1 under the current one. The folder tree is
                // expected to select it, and HeaderAndSetupTest later deletes it by clicking the
                // same name.
                ruleSetPage.CreateConditionalRuleSet("Con1");

                HomePage homePage = new HomePage(driver);
                FrameworkUnitTestAssertion.Assert(homePage.LeftPanel.FolderTree.IsFolderSelected("Con1", 5),
                    "After creating Rule Set (Conditional) it does not refresh in the folder tree");

                // A RuleSetPage built without an ID wraps whatever designer is currently open. The
                // old object still points at the parent, so a new wrapper is made after every
                // navigation below, at Con1, back to the parent, and at TestIns.
                ruleSetPage = new RuleSetPage(driver);

                // The parent's rule being absent is used as the sign that Con1's designer is
                // showing, not the parent's.
                FrameworkUnitTestAssertion.Assert(ruleSetPage.HasEntityPresent("Rule", "Age Evaluation rule", false), "Instace Con1 does not get selected");
                // A conditional rule set gets a "[Set Control]" rule and flow made for it. Both
                // must be present before the header name is checked.
                FrameworkUnitTestAssertion.Assert(ruleSetPage.HasEntityPresent("Rule", "[Set Control] Run Set Rule"), "Conditional rule should be displayed for conditional rule set");
                FrameworkUnitTestAssertion.Assert(ruleSetPage.HasEntityPresent("Flow", "[Set Control] Data Extension Flow"), " Data Extension Flow should be displayed for conditional rule set");
                ruleSetPage.Header.AssertEntityName("Con1", "Rule set name does not displayed on header");

                // SelectInstance is used here to move back to the parent folder by name, after
                // which the page is wrapped again.
                ruleSetPage.SelectInstance("Empty Rule Set");
                ruleSetPage = new RuleSetPage(driver);

                // A second Con1 is attempted under the same parent.
                // CreateConditionalRuleSetWithDublicateName handles the duplicate, so the test
                // goes on with only one Con1.
                ruleSetPage.CreateConditionalRuleSetWithDublicateName("Con1");

                // Rule type: Instance

                ruleSetPage.SetRuleSetType(RuleSetType.TemplateInstances);
                // Once the type is TemplateInstances, the conditional create action must disappear
                // from the header. Negative header checks in this test pass 1 where positive ones
                // pass 10.
                FrameworkUnitTestAssertion.Assert(!ruleSetPage.HasActionOnHeader("Create Rule Set [Conditional]", 1),
                    "There is Create Rule Set [Conditional] action present on header");
                // The new instance must appear in the left folder tree before it is selected. It
                // is deleted by name in the cleanup at the end of the test.
                ruleSetPage.AddIntance("TestIns");

                FrameworkUnitTestAssertion.Assert(homePage.LeftPanel.FolderTree.IsNodeVisible("TestIns"),
                    "After creating Instance, it does not refresh in the folder tree");

                // A freshly added instance holds none of the parent's rules, so its designer shows
                // the no-data state.
                ruleSetPage.SelectInstance("TestIns");
                ruleSetPage = new RuleSetPage(driver);
                ruleSetPage.AssertNoDataToDisplay();

                // Rule Set Based On: Complete Free Form

                ruleSetPage.SelectInstance("Empty Rule Set");
                // The parent is re-wrapped before rule types are changed, because the previous
                // wrapper belonged to TestIns.
                ruleSetPage = new RuleSetPage(driver);

                // Turning on this list of rule types is what adds the ADD RULE, ADD FLOW and ADD
                // TRUTH TABLE header actions. The same list is passed with false further down to
                // remove them again.
                ruleSetPage.SetRuleTypes(new string[] { "Flows - Evaluation", "Flows - Evaluation/Data Addition", "Action Rules", "Truth Tables", "Matrix Rules", "Tree Rules" });

                FrameworkUnitTestAssertion.Assert(ruleSetPage.HasActionOnHeader("ADD RULE", 10),
                    "There is no ADD RULE action present on header");
                FrameworkUnitTestAssertion.Assert(ruleSetPage.HasActionOnHeader("ADD FLOW", 10),
                    "There is no ADD FLOW action present on header");
                FrameworkUnitTestAssertion.Assert(ruleSetPage.HasActionOnHeader("ADD TRUTH TABLE", 10),
                    "There is no ADD TRUTH TABLE action present on header");

                // The first argument names the flow kind, which must be one of the enabled types
                // ("Flows - Evaluation"). EvalFlow is deleted a few steps later.
                ruleSetPage.AddFlow("Evaluation", "EvalFlow");
                ContextMenu ruleContextMenu = ruleSetPage.ClickOnMenuIcon("Rule", "Age Evaluation rule");
                FrameworkUnitTestAssertion.Assert(ruleContextMenu.IsVisibleWithWait(5), "Menu container does not displayed after clicking  on menu icon");

                ruleContextMenu.ClickOnAction("Delete Rule");
                var confirmBox = new ConfirmBoxDialog(ruleSetPage, "Confirm Delete");
                confirmBox.ClickYes();
                ruleSetPage.WaitUntilSpinnerGone();

                FrameworkUnitTestAssertion.Assert(ruleSetPage.HasEntityPresent("Rule", "Age Evaluation rule", false),
                    "After deleting a evaluation rule, it is still displayed in rule set designer");

                ContextMenu flowContextMenu = ruleSetPage.ClickOnMenuIcon("Flow", "EvalFlow");
                FrameworkUnitTestAssertion.Assert(flowContextMenu.IsVisibleWithWait(5), "Menu container does not displayed after clicking  on menu icon");

                flowContextMenu.ClickOnAction("Delete Flow");
                confirmBox = new ConfirmBoxDialog(ruleSetPage, "Confirm Delete");
                confirmBox.ClickYes();
                ruleSetPage.WaitUntilSpinnerGone();

                FrameworkUnitTestAssertion.Assert(ruleSetPage.HasEntityPresent("Flow", "EvalFlow", false),
                    "After deleting a evaluation flow, it is still displayed in rule set designer");

                // Passing the same six types with false turns them off. The three header actions
                // must then be absent, which returns the shared rule set to its earlier state.
                ruleSetPage.SetRuleTypes(new string[] { "Flows - Evaluation", "Flows - Evaluation/Data Addition", "Action Rules", "Truth Tables", "Matrix Rules", "Tree Rules" }, false);

                FrameworkUnitTestAssertion.Assert(!ruleSetPage.HasActionOnHeader("ADD RULE", 1),
                    "There is ADD RULE action present on header");
                FrameworkUnitTestAssertion.Assert(!ruleSetPage.HasActionOnHeader("ADD FLOW", 1),
                    "There is ADD FLOW action present on header");
                FrameworkUnitTestAssertion.Assert(!ruleSetPage.HasActionOnHeader("ADD TRUTH TABLE", 1),
                    "There is ADD TRUTH TABLE action present on header");

                // Rule Set Type: Instance
                ruleSetPage.SetRuleSetType(RuleSetType.Instance);
                // A rule set of type Instance must not offer the add-instance button.
                FrameworkUnitTestAssertion.Assert(!ruleSetPage.IsAddInstanceButtonDisplayed, "Add instance button should not be displayed");

                // Delete folders
                FolderTree folderTree = homePage.LeftPanel.FolderTree;
                // The child folders are deleted by clicking each one, waiting, then calling
                // DeleteFolder with no name, which acts on the selected folder. After each delete
                // the parent must become selected, so the second click starts from the parent.
                folderTree.Click("TestIns");
                homePage.WaitForPortalSpinner();
                folderTree.DeleteFolder();
                FrameworkUnitTestAssertion.Assert(folderTree.IsFolderSelected("Empty Rule Set", 5), "After deleting selected child folder, parent folder does not get selected");

                folderTree.Click("Con1");
                homePage.WaitForPortalSpinner();
                folderTree.DeleteFolder();
                FrameworkUnitTestAssertion.Assert(folderTree.IsFolderSelected("Empty Rule Set", 5), "After deleting selected child folder, parent folder does not get selected");

                // GetErrorDialog waits up to three seconds and gives null when no error dialog
                // appears. AssertIsNull then passes, and the message ties any error to deleting
                // the conditional rule set after the instance folder.
                var errorDialog = ruleSetPage.GetErrorDialog(TimeSpan.FromSeconds(3));
                FrameworkUnitTestAssertion.AssertIsNull(errorDialog, "An error dialog is displayed when deleting rule set(conditional) after deleting Template w/ Instances");
            });
        }

        /// <summary>
        /// Creates two unit tests on a fixed rule set and deletes the first at once. It edits the
        /// second's result rule, checks it in the Unit Test Results report, runs and deletes it
        /// from the debugger, then confirms both the report and the sidebar no longer list it.
        /// </summary>
        [Test]
        public void AddUnitTest()
        {
            WebTestRunner.RunTest((driver) =>
            {
                RuleSetPage ruleSetPage = new RuleSetPage(driver, "f6d496ec-beb8-4d20-a1f0-f8583e34fbfe");
                // The samples-and-unit-tests panel must be open before DataSamples is used, since
                // AddNew works through its node tree.
                ruleSetPage.LeftSideBar.Toggle(LeftSideToggler.SamplesAndUnitTests);

                DataSamples dataSamples = ruleSetPage.LeftSideBar.DataSamples;
                // AddNew takes the tree node and the menu action. The name editor is cleared
                // before typing so the default name is not kept in front of the new text.
                PropertyGridDialog editor1 = dataSamples.AddNew("Unit Tests", "New Unit Test");
                StringEditor testNameEditor = editor1.PropertyGrid.GetEditorByDataLabel<StringEditor>("Test Name");
                testNameEditor.Clear();
                // string.Format with a GUID gives "test_" followed by the 36-character hyphenated
                // form. This keeps the name unique across runs.
                var oldTestName = string.Format("test_{0}", Guid.NewGuid());
                testNameEditor.Text = oldTestName;
                editor1.IsColumnPropertyEditorDialog = true;
                editor1.SubmitValueOnPropertyGrid();
                ruleSetPage.WaitUntilSpinnerGone();

                // The new test must appear as a child of the "Unit Tests" node. It is deleted at
                // once so that only the second test remains for the count check later.
                FrameworkUnitTestAssertion.Assert(dataSamples.NodeTree.HasChildNode("Unit Tests", oldTestName),
                    "Fail: After adding unit test from rule set desginer it does't get added");

                dataSamples.DeleteUnitTest(oldTestName);

                // The second test is created the same way as the first. It is the one run,
                // reported and deleted in the steps below.
                PropertyGridDialog editor5 = dataSamples.AddNew("Unit Tests", "New Unit Test");
                StringEditor testName1 = editor5.PropertyGrid.GetEditorByDataLabel<StringEditor>("Test Name");
                testName1.Clear();
                string testName = string.Format("test_{0}", Guid.NewGuid());
                testName1.Text = testName;
                editor5.IsColumnPropertyEditorDialog = true;
                editor5.SubmitValueOnPropertyGrid();
                ruleSetPage.WaitUntilSpinnerGone();

                // The Edit action on the "Test Result Evaluation Rule" editor opens the rule made
                // for this test. The Edit Unit Test dialog stays open underneath and is closed
                // after the rule is saved.
                PropertyGridDialog editor2 = dataSamples.EditUnitTest(testName);
                SelectElementRegistrationEditor testResultRegistrationEditor =
                    editor2.PropertyGrid.GetEditorByDataLabel<SelectElementRegistrationEditor>("Test Result Evaluation Rule");
                testResultRegistrationEditor.ClickOnEntityAction(EntityAction.Edit);
                ruleSetPage.WaitUntilSpinnerGone();

                // The rule designer needs the rule's registration ID, which the UI does not
                // expose. The test asks configuration storage, on the server side, for every
                // configuration with the unit-test-rule behaviour, using the current user context.
                var pageList = ConfigurationStorageService.Instance.FindConfigurationsByBehaviour(UserContextHolder.GetCurrent(),
                                   typeof(FlowUnitTestRuleBehavior).FullName);
                // The result rule is named after the test plus " Unit Test Rule". If no entry
                // matches, FirstOrDefault yields null and the next line throws a
                // NullReferenceException when it reads ComponentRegistrationId.
                var pageItem = pageList.FirstOrDefault(s => s.EntityName == testName + " Unit Test Rule");

                // The designer is opened by the registration ID found above and the expected rule
                // name.
                RuleDesignerPage ruleDesigner = new RuleDesignerPage(driver, pageItem.ComponentRegistrationId, testName + " Unit Test Rule");

                // Builds an Equals condition with an int input labelled value2 set to 10. The
                // string array is the path of names through the rule's data tree to the value
                // being compared.
                ruleDesigner.BuildCondition("Equals", new RuleBuilderInput()
                {
                    DataLabel = "value2",
                    Type = typeof(int),
                    Value = 10,
                },
                    new[] { "Outcome_ Done_ Flow Rule Set Result", "First", "RuleResultData" });

                // Closing an edited rule shows a "Save Rule" dialog. It is saved and the header
                // waits for saving before the still-open Edit Unit Test dialog is closed, so the
                // close does not interrupt the save.
                ruleDesigner.Header.ClickOnCloseIcon();
                new ElementRegistrationDialog(ruleSetPage, "Save Rule").Save();
                ruleDesigner.Header.WaitForSaving();
                new PropertyGridDialog(ruleSetPage, "Edit Unit Test", true, true).Close();

                HomePage homePage = new HomePage(driver);
                homePage.TopBar.NavigationBar.ClickOnPage("Unit Test Results");
                homePage.WaitUntilSpinnerGone();

                // The report part is found by its fixed component ID and switched to grid mode,
                // because IsRowPresent works on the grid view.
                ReportViewerPart reportViewerPart = homePage.GetComponentByID<ReportViewerPart>("58a8ca77-61e6-494b-b051-c29258f5676e")
                    .SetMode(ReportViewMode.Grid);
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsRowPresent(testName),
                    "Unit test with name " + testName + " is not displayed");

                // The result is checked with a null expected value before the tests are run from
                // the debugger.
                reportViewerPart.ReportViewer.GridView.AssertUnitTestResult(testName, null);

                homePage.TopBar.NavigationBar.ClickOnPage("Flow/Rule Set Visualization");
                homePage.WaitUntilSpinnerGone();
                ruleSetPage = new RuleSetPage(driver);
                // Debug on the rule set header saves first, so the test waits for saving and the
                // spinner before wrapping the debug dialog.
                ruleSetPage.Header.Debug();
                ruleSetPage.Header.WaitForSaving();
                ruleSetPage.WaitUntilSpinnerGone();
                var debugDialog = new DebugDialog(ruleSetPage);
                var unitTestRunnerPage = debugDialog.UnitTestsRunnerPage;

                // RunAll must finish before the result is read. The count must then reach zero,
                // which needs both tests gone: the first deleted from the sidebar earlier, the
                // second here.
                unitTestRunnerPage.RunAll();
                unitTestRunnerPage.WaitUntilSpinnerGone();
                unitTestRunnerPage.AssertUnitTestsResult(testName);
                unitTestRunnerPage.DeleteUnitTest(testName);

                FrameworkUnitTestAssertion.Assert(unitTestRunnerPage.UnitTestCountWithWait(0),
                    $"Added unit tests is not get deleted after deleting it, Expected unit tests after deleting one is: '0' but getting: {unitTestRunnerPage.UnitTestCount()}");
                debugDialog.Close();
                ruleSetPage.WaitUntilSpinnerGone();

                // The deletion from the debugger must also drop the row from the report. The page
                // is reopened and the report part rebuilt rather than reusing the earlier wrapper.
                homePage.TopBar.NavigationBar.ClickOnPage("Unit Test Results");
                homePage.WaitUntilSpinnerGone();
                reportViewerPart = homePage.GetComponentByID<ReportViewerPart>("58a8ca77-61e6-494b-b051-c29258f5676e")
                    .SetMode(ReportViewMode.Grid);
                FrameworkUnitTestAssertion.Assert(!reportViewerPart.ReportViewer.GridView.IsRowPresent(testName),
                    "Unit test with name " + testName + " should not be displayed");

                // The rule set page is wrapped again after navigating back. The samples tab is
                // reopened because the sidebar state from before the navigation is not reused.
                homePage.TopBar.NavigationBar.ClickOnPage("Flow/Rule Set Visualization");
                homePage.WaitUntilSpinnerGone();
                ruleSetPage = new RuleSetPage(driver);
                ruleSetPage.OpenSamplesAndUnitTestsTab();
                dataSamples = ruleSetPage.LeftSideBar.DataSamples;

                FrameworkUnitTestAssertion.Assert(!dataSamples.NodeTree.HasChildNode("Unit Tests", testName),
                    "Fail: After deleting unit test from debugger it is still displaying in flow desginer");
            });
        }

        /// <summary>
        /// Copies a designer folder that holds a conditional rule set and checks the copy keeps its
        /// inputs, instances and rule behaviour. It then deletes the copy and expects no error
        /// dialog.
        /// </summary>
        [Test]
        public void CopyDesignerFolderWithRuleSetTest()
        {
            WebTestRunner.RunTest((driver) =>
            {
                HomePage homePage = new HomePage(driver, "a795320d-ebfb-11e8-9359-f8633fdc1c65", "List");
                homePage.WaitForPortalSpinner();
                // Format "N" gives a 32-character hex name, so each run's copy is a new folder and
                // the source folder is left as is.
                string copyFolderName = Guid.NewGuid().ToString("N");
                homePage.LeftPanel.FolderTree.CopyDesignerFolder(copyFolderName);

                FrameworkUnitTestAssertion.Assert(homePage.LeftPanel.FolderTree.IsFolderSelected(copyFolderName, 5), "After copying folder, copied folder does not get selected");
                homePage.WaitForPortalSpinner();

                //Here we are copying folder containing a rule set so now checking a behaviour of copied rule set folder
                ReportViewerPart gvFolderItems = homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e")
                    .SetMode(ReportViewMode.Grid);
                gvFolderItems.WaitUntilSpinnerGone();
                // Opens the copied conditional rule set through the folder list's default action.
                // The wait and new RuleSetPage wrap the designer that opens.
                gvFolderItems.ReportViewer.GridView.RunDefaultActionByName("Rule Set Conditional");

                homePage.WaitUntilSpinnerGone();
                RuleSetPage rulesetPage = new RuleSetPage(driver);
                // The copy must keep the PetType input and the Cat and Dog instances of the source
                // rule set.
                rulesetPage.CheckPromptShowsInputs("PetType");
                rulesetPage.AssertHasInstances(new[] { "Cat", "Dog" });

                rulesetPage.ClickOnPenIcon("Rule", "EvaluationRule");
                RuleDesignerPage ruleDesignerPage = new RuleDesignerPage(driver, "EvaluationRule");
                // A rule inside a rule set must not allow adding its own input data.
                FrameworkUnitTestAssertion.Assert(!ruleDesignerPage.CanAddInputData,
                 "Rule Set: Evaluation Rule: User is able to add Input data");
                ruleDesignerPage.WaitForPortalSpinner();

                // The rule designer is closed before deleting the folder, so the delete covers a
                // rule set that was opened and left.
                ruleDesignerPage.Header.ClickOnCloseIcon();

                //Deleting folder containing rule set which opened and checking for any error is not thrown while doing so
                homePage.LeftPanel.FolderTree.DeleteFolder(copyFolderName);
                homePage.WaitForPortalSpinner();

                // The null-conditional call lets the message be built even when no dialog
                // appeared. Only a non-null dialog adds its details.
                ErrorDialog ruleSetErrorDialog = homePage.GetErrorDialog(TimeSpan.FromSeconds(3));
                FrameworkUnitTestAssertion.AssertIsNull(ruleSetErrorDialog, "An error dialog is displayed when deleting designer folder with RuleSet, Error: " + ruleSetErrorDialog?.GetErrorDetails());
            });
        }

        /// <summary>
        /// Switches the default page of "Empty Rule Set" to List and back, checking each one
        /// applies when the folder is re-entered. The finally block restores the default even if an
        /// assertion fails.
        /// </summary>
        [Test]
        public void SetDefaultPageTest()
        {
            WebTestRunner.RunTest((driver) =>
            {
                // Create Root RuleSet
                RuleSetPage ruleSetPage = new RuleSetPage(driver, EMPTY_RULE_SET_ID);
                HomePage homePage = new HomePage(driver);

                homePage.TopBar.NavigationBar.AssertActivePage("Flow/Rule Set Visualization");

                // The default page is stored for the folder, so a failure between the two
                // SetDefaultPage calls would leave later tests on EMPTY_RULE_SET_ID landing on the
                // List page. The finally block prevents that.
                try
                {
                    // A new default takes effect only on entering the folder, so the test clicks
                    // away to "Rule Set" and back to "Empty Rule Set" before checking the active
                    // page.
                    homePage.LeftPanel.FolderTree.SetDefaultPage("List");
                    homePage.LeftPanel.FolderTree.Click("Rule Set");
                    homePage.WaitForPortalSpinner();
                    homePage.LeftPanel.FolderTree.Click("Empty Rule Set");
                    homePage.WaitForPortalSpinner();

                    homePage.TopBar.NavigationBar.AssertActivePage("List");

                    homePage.LeftPanel.FolderTree.SetDefaultPage("Flow/Rule Set Visualization");
                    homePage.LeftPanel.FolderTree.Click("Rule Set");
                    homePage.WaitForPortalSpinner();
                    homePage.LeftPanel.FolderTree.Click("Empty Rule Set");
                    homePage.WaitForPortalSpinner();

                    homePage.TopBar.NavigationBar.AssertActivePage("Flow/Rule Set Visualization");
                }
                finally
                {
                    // Resets the default through FolderService with the current user context, not
                    // through the UI. This also works when the failure left the page in an unknown
                    // state.
                    FolderService.Instance.SetDefaultPage(UserContextHolder.GetCurrent(), EMPTY_RULE_SET_ID, "Flow/Rule Set Visualization");
                }
            });
        }

        /// <summary>
        /// Creates a rule set from the gallery with a unique name, checks it opens, gives it one
        /// input, then deletes the folder and expects no error dialog.
        /// </summary>
        [Test]
        public void CreateRuleSetFromGallery()
        {
            WebTestRunner.RunTest((driver) =>
            {
                // Create Root RuleSet
                HomePage homePage = new HomePage(driver, "fe34b744-43d2-11e9-9e8a-2016d8b5209f", "List");
                homePage.WaitForPortalSpinner();
                var pageName = Guid.NewGuid().ToString("N");
                // After creation the new rule set's designer opens. The unwrapped RuleSetPage on
                // the next line binds to it, and its header must show the generated name.
                homePage.CreateElementRegistrationFromGallery(ElementType.RuleSet, "Rule Set", "Rule Set", pageName);
                
                // A RuleSetPage made without an ID wraps the designer that is currently open.
                var ruleSetPage = new RuleSetPage(driver);
                ruleSetPage.Header.AssertEntityName(pageName, "Rule Set Name does not matched");
                
                bool isFolderSelected = homePage.LeftPanel.FolderTree.IsFolderSelected(pageName, 10);
                FrameworkUnitTestAssertion.Assert(isFolderSelected, 
                    "After creating a Rule Set, Rule Set designer does not get open by default");
                
                var inputDesigner = ruleSetPage.OpenInputDataDesigner();
                inputDesigner.ListView.AddRow("Row 1", "Boolean", true, true);
                inputDesigner.SaveAndClose();
                ruleSetPage.WaitUntilSpinnerGone();
                ruleSetPage.CheckPromptShowsInputs("Row 1");

                // DeleteFolder with no name acts on the selected folder. The earlier assertion
                // that the new folder is selected is what makes this delete hit it.
                homePage.LeftPanel.FolderTree.DeleteFolder();
                // With false, IsNodeVisible waits up to the given time for the node to go away. A
                // true result here means the deleted folder is gone from the tree.
                var isVisible = homePage.LeftPanel.FolderTree.IsNodeVisible(pageName, false, maxWaitTime: 60);
                FrameworkUnitTestAssertion.Assert(isVisible, "After deleting rule set folder, it is still displayed in folder tree");

                // Called without a timeout, unlike the other error-dialog checks in this file.
                var errorDialog = homePage.GetErrorDialog();
                FrameworkUnitTestAssertion.AssertIsNull(errorDialog, "An error dialog is displayed when deleting rule set");
            });
        }

        /// <summary>
        /// Starts a debug session with input a set to 2, then checks in the flow debugger that
        /// EvaluationRule came out true. The first step shows "2 Equals 2", so the rule compares a
        /// with 2.
        /// </summary>
        [Test]
        public void DebugTest()
        {
            WebTestRunner.RunTest((remoteDriver) =>
            {
                RuleSetPage ruleSetPage = new RuleSetPage(remoteDriver, RULE_SET_SAMPLE_SET_ID);
                ruleSetPage.Header.Debug();
                var debugDialog = new DebugDialog(ruleSetPage);

                var inputPropertyGrid = debugDialog.UnitTestsRunnerPage.InputsPropertyGrid;
                // The input editor is found by its data label. ValueAsInt sets the number the rule
                // compares, and 2 is the value that makes it pass.
                DigitsEditor numberOne = inputPropertyGrid.GetEditorByDataLabel<DigitsEditor>("a");
                numberOne.ValueAsInt = 2;
                debugDialog.StartDebugging(null, true, false);

                var flowDebuggerPage = new FlowDebuggerPage(remoteDriver);
                flowDebuggerPage.SelectTreeNode("EvaluationRule");
                flowDebuggerPage.EnsureLogicalResult();
                // The step text is built from the input and the rule's constant. For example, a =
                // 2 gives "2 Equals 2", which is the true result asserted above.
                flowDebuggerPage.EnsureRuleStepEval(0, "2 Equals 2");
                flowDebuggerPage.Close();
            });
        }

        /// <summary>
        /// Debugs rows 0 and 1 of the sample set and then a manual session with a = 5. Each run is
        /// checked against its step text: rows give "1 Equals 2" (false) and "2 Equals 2" (true),
        /// and the manual run gives "5 Equals 2" (false).
        /// </summary>
        [Test]
        public void DebugSampleDataTest()
        {
            WebTestRunner.RunTest((remoteDriver) =>
            {
                RuleSetPage ruleSetPage = new RuleSetPage(remoteDriver, RULE_SET_SAMPLE_SET_ID);
                // DebugSampleData starts a debug run from the chosen row. The row index decides
                // the input value seen in the step text.
                ruleSetPage.DebugSampleData(SAMPLESET_NAME, 0);
                var flowDebuggerPage = new FlowDebuggerPage(remoteDriver);
                flowDebuggerPage.SelectTreeNode("EvaluationRule");
                flowDebuggerPage.EnsureLogicalResult(false);
                // Row 0 supplies 1 for a, so the comparison reads "1 Equals 2" and the logical
                // result is false.
                flowDebuggerPage.EnsureRuleStepEval(0, "1 Equals 2");
                flowDebuggerPage.Close();

                ruleSetPage.WaitUntilSpinnerGone();
                // The debugger is closed and the spinner waited out before the next row is
                // debugged, so the second session does not reuse the first window.
                ruleSetPage.DebugSampleData(SAMPLESET_NAME, 1);
                flowDebuggerPage = new FlowDebuggerPage(remoteDriver);
                flowDebuggerPage.SelectTreeNode("EvaluationRule");
                flowDebuggerPage.EnsureLogicalResult();
                flowDebuggerPage.EnsureRuleStepEval(0, "2 Equals 2");
                // CreateNewSession returns a debug dialog where a is typed as text, unlike
                // DebugTest, which sets an int editor.
                var debugDialog = flowDebuggerPage.CreateNewSession();
                debugDialog.UnitTestsRunnerPage.InputTextField("a", "5");
                debugDialog.StartDebugging(null, false, false);

                flowDebuggerPage = new FlowDebuggerPage(remoteDriver);
                // The extra index 1 picks a different EvaluationRule node than earlier calls. The
                // expected "5 Equals 2" shows it must be the node from the new session.
                flowDebuggerPage.SelectTreeNode("EvaluationRule", 1);
                flowDebuggerPage.EnsureLogicalResult(false);
                flowDebuggerPage.EnsureRuleStepEval(0, "5 Equals 2");
                flowDebuggerPage.Close();
            });
        }

        /// <summary>
        /// Switches EMPTY_RULE_SET_ID to Custom scoring, which adds a Compute Scoring flow. The
        /// test deletes that flow, refreshes to check for errors, then switches back to Logical and
        /// deletes the flow again so the shared rule set ends without it.
        /// </summary>
        [Test]
        public void TestChangeUsagesToCustomScoringStrategy()
        {
            WebTestRunner.RunTest((driver) =>
            {
                RuleSetPage ruleSetPage = new RuleSetPage(driver, EMPTY_RULE_SET_ID);
                // Custom scoring must create a Compute Scoring flow in the designer.
                ruleSetPage.SetUsage("Scoring", "Custom");
                FrameworkUnitTestAssertion.Assert(ruleSetPage.HasEntityPresent("Flow", "Compute Scoring"),
                    "After changing Scoring Strategy to Custom, Compute Scoring flow is not displayed in rule set designer");

                ruleSetPage.ClickOnPenIcon("Flow", "Compute Scoring");
                // The flow designer's title is the flow name followed by the rule set name.
                var flowDesigner = new FlowDesignerPage(driver, "Compute Scoring Empty Rule Set");
                flowDesigner.CloseDesigner();
                ContextMenu ruleContextMenu = ruleSetPage.ClickOnMenuIcon("Flow", "Compute Scoring");
                FrameworkUnitTestAssertion.Assert(ruleContextMenu.IsVisibleWithWait(5), "Menu container does not displayed after clicking on menu icon");

                ruleContextMenu.ClickOnAction("Delete Flow");
                var confirmBox = new ConfirmBoxDialog(ruleSetPage, "Confirm Delete");
                confirmBox.ClickYes();
                ruleSetPage.WaitUntilSpinnerGone();

                HomePage homePage = new HomePage(driver);
                // The refresh reloads the designer after the flow was deleted while the usage was
                // still Custom. The error check then confirms that state loads without an error.
                homePage.TopBar.NavigationBar.ClickOnRefreshIcon();
                DesignerTestHelper.WaitReloading(driver);
                var errorDialog = homePage.GetErrorDialog(TimeSpan.FromSeconds(3));
                FrameworkUnitTestAssertion.AssertIsNull(errorDialog, "An error dialog is displayed when deleting the Compute Scoring flow and refreshing the page");

                // Returning to Logical happens before the second delete. That delete needs a
                // Compute Scoring flow present again, and the final assertion checks it is gone.
                ruleSetPage.SetUsage("Logical", null);
                ruleContextMenu = ruleSetPage.ClickOnMenuIcon("Flow", "Compute Scoring");
                ruleContextMenu.ClickOnAction("Delete Flow");
                confirmBox = new ConfirmBoxDialog(ruleSetPage, "Confirm Delete");
                confirmBox.ClickYes();
                ruleSetPage.WaitUntilSpinnerGone();

                // The false argument reverses the check, so success means the flow is absent.
                FrameworkUnitTestAssertion.Assert(ruleSetPage.HasEntityPresent("Flow", "Compute Scoring", false),
                    "After deleting Compute Scoring flow, it is still displayed in rule set designer");
            });
        }

        /// <summary>
        /// Adds a uniquely named evaluation rule, switches usage to Sum scoring, opens and closes
        /// the rule, deletes it, then resets usage to Logical.
        /// </summary>
        [Test]
        public void TestChangeUsageFromLogicalToScoring()
        {
            WebTestRunner.RunTest((driver) =>
            {
                RuleSetPage ruleSetPage = new RuleSetPage(driver, EMPTY_RULE_SET_ID);
                var ruleName = WebTestsHelper.GetUniqueText("rule");
                ruleSetPage.AddEvaluationRule(ruleName);

                // The usage is changed while the rule exists, so the rule designer is opened after
                // the switch.
                ruleSetPage.SetUsage("Scoring", "Sum");
                ruleSetPage.ClickOnPenIcon("Rule", ruleName);
                var ruleDesigner = new RuleDesignerPage(driver, ruleName);
                ruleDesigner.CloseDesigner();

                ContextMenu ruleContextMenu = ruleSetPage.ClickOnMenuIcon("Rule", ruleName);
                FrameworkUnitTestAssertion.Assert(ruleContextMenu.IsVisibleWithWait(5), "Menu container does not displayed after clicking on menu icon");

                ruleContextMenu.ClickOnAction("Delete Rule");
                var confirmBox = new ConfirmBoxDialog(ruleSetPage, "Confirm Delete");
                confirmBox.ClickYes();
                ruleSetPage.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(ruleSetPage.HasEntityPresent("Rule", ruleName, false),
                    "After deleting evaluation rule, it is still displayed in rule set designer");
                // Resets usage so other tests on EMPTY_RULE_SET_ID start from Logical.
                ruleSetPage.SetUsage("Logical", null);
            });
        }

        /// <summary>
        /// Saves sample row 0 as a named unit test and checks it shows in the sidebar and the
        /// debugger's runner. It then runs the test, expects false, deletes it from the runner, and
        /// confirms the sidebar drops it.
        /// </summary>
        [Test]
        public void SaveSampleDataAsUnitTest()
        {
            WebTestRunner.RunTest((remoteDriver) =>
            {
                RuleSetPage ruleSetPage = new RuleSetPage(remoteDriver, RULE_SET_SAMPLE_SET_ID);
                var testName = WebTestsHelper.GetUniqueText("test");

                // The array names the inputs copied from the row into the test.
                ruleSetPage.SaveSampleDataAsUnitTest(SAMPLESET_NAME, 0, testName, new[] { "a", "b", "c", "d", "e" });
                bool isPresent = ruleSetPage.LeftSideBar.DataSamples.IsUnitTestPresent(testName);
                FrameworkUnitTestAssertion.Assert(isPresent, "Unit Test " + testName + " should have displayed");
                ruleSetPage.Header.Debug();
                var debugDialog = new DebugDialog(ruleSetPage);
                isPresent = debugDialog.UnitTestsRunnerPage.IsUnitTestPresent(testName);
                FrameworkUnitTestAssertion.Assert(isPresent, "Unit Test " + testName + " should have displayed on Unittestrunner page");

                debugDialog.UnitTestsRunnerPage.RunAll();
                // Row 0 evaluates to false in this rule set (see DebugSampleDataTest), so the
                // saved test's result is expected to be false.
                debugDialog.UnitTestsRunnerPage.AssertUnitTestsResult(testName, false);
                debugDialog.WaitUntilSpinnerGone();

                debugDialog.UnitTestsRunnerPage.DeleteUnitTest(testName);
                debugDialog.Close();
                ruleSetPage.WaitUntilSpinnerGone();

                // The false argument reverses the check. A true result means the deleted test no
                // longer shows in Data Samples.
                isPresent = ruleSetPage.LeftSideBar.DataSamples.IsUnitTestPresent(testName, false);
                FrameworkUnitTestAssertion.Assert(isPresent, "Unit Test " + testName + " deleted from UnitTestsRunnerPage is still displayed in Data Samples");
            });
        }

        /// <summary>
        /// Picks the sample set, evaluates it, and checks rows 0 to 3. Results alternate false,
        /// true, false, true, and row 0 and row 1 match the "1 Equals 2" and "2 Equals 2" steps in
        /// DebugSampleDataTest.
        /// </summary>
        [Test]
        public void PickSampleSet()
        {
            WebTestRunner.RunTest((remoteDriver) =>
            {
                RuleSetPage ruleSetPage = new RuleSetPage(remoteDriver, RULE_SET_SAMPLE_SET_ID);
                ruleSetPage.PickSampleset(SAMPLESET_NAME);
                ruleSetPage.EvaluateSampleSet(200, 300);
                // Each call takes the sample set name, the row index and the expected result.
                ruleSetPage.EvaluateSampleTest(SAMPLESET_NAME, 0, false);
                ruleSetPage.EvaluateSampleTest(SAMPLESET_NAME, 1, true);
                ruleSetPage.EvaluateSampleTest(SAMPLESET_NAME, 2, false);
                ruleSetPage.EvaluateSampleTest(SAMPLESET_NAME, 3, true);
                ruleSetPage.PickSampleset(SAMPLESET_NAME);
            });
        }

        /// <summary>
        /// Picks an existing sample set in the input data designer, checks the rows it brings in
        /// and runs row 0. It then removes the sample data and the added rows, leaving First Name,
        /// which CreateSampleDataFromDataDesigner also adds back at its end.
        /// </summary>
        [Test]
        public void PickSampleDataFromDataDesigner()
        {
            WebTestRunner.RunTest((driver) =>
            {
                var ruleSetPage = new RuleSetPage(driver, "900e4bcc-3983-4889-bc3e-5d6976f0db81");
                var inputDesigner = ruleSetPage.OpenInputDataDesigner();

                // Pick mode takes the sample set by name from the All tab. ExpectedInputCount
                // tells the helper how many inputs to expect from it.
                inputDesigner.ListView.PickOrCreateSampleSet(new SampleSetOptions
                {
                    SampleSetName = "PersonInfoReport",
                    UseSampleSet = UseSampleSet.Pick,
                    ExpectedInputCount = 5,
                    PickFromTab = Decisions.UnitTests.Web.PageModels.Dialogs.Tabs.All
                });
                // These rows come from the picked sample set and must be listed before the
                // designer is saved and closed.
                inputDesigner.ListView.AssertHasRows("Id", "First Name", "Last Name", "Created On Date");
                inputDesigner.SaveAndClose();

                ruleSetPage.OpenSamplesAndUnitTestsTab();
                DataSamples dataSamples = ruleSetPage.LeftSideBar.DataSamples;
                FrameworkUnitTestAssertion.Assert(dataSamples.NodeTree.IsNodeVisible("PersonInfoReport"),
                    "Data Sample with the name: PersonInfoReport is not displayed in Sample Data Tab");

                ruleSetPage.EvaluateSampleTest("PersonInfoReport", 0, true);

                // The sample data is removed before the rows, and RemoveRow returns the list view,
                // so the three removals chain.
                ruleSetPage.LeftSideBar.DataSamples.RemoveSampleData("PersonInfoReport");
                inputDesigner = ruleSetPage.OpenInputDataDesigner();
                inputDesigner.ListView
                    .RemoveRow("Id")
                    .RemoveRow("Last Name")
                    .RemoveRow("Created On Date");
                inputDesigner.SaveAndClose();
            });
        }

        /// <summary>
        /// Creates a new sample set from the "Employee Info" data source with two fields, checks
        /// the rows and the sidebar node, and runs row 0. It then removes the sample data, drops
        /// the two rows and adds First Name back.
        /// </summary>
        [Test]
        public void CreateSampleDataFromDataDesigner()
        {
            WebTestRunner.RunTest((driver) =>
            {
                var ruleSetPage = new RuleSetPage(driver, "900e4bcc-3983-4889-bc3e-5d6976f0db81");
                var inputDesigner = ruleSetPage.OpenInputDataDesigner();
                var listView = inputDesigner.ListView;

                DataSamples dataSamples;
                // Create mode builds the sample set from the named data source. DataFields sets
                // which fields become input rows, and both are asserted on the next lines.
                var options = new SampleSetOptions
                {
                    SampleSetName = "EmployeeSampleData", 
                    UseSampleSet = UseSampleSet.Create,
                    DataSourceName = "Employee Info", 
                    DataFields = new[] { "Address", "Email Address" }, 
                    ExpectedInputCount = 3
                };
                listView.PickOrCreateSampleSet(options);
                inputDesigner.ListView.AssertHasRows("Address", "Email Address");
                inputDesigner.SaveAndClose();

                ruleSetPage.OpenSamplesAndUnitTestsTab();
                dataSamples = ruleSetPage.LeftSideBar.DataSamples;
                FrameworkUnitTestAssertion.Assert(dataSamples.NodeTree.IsNodeVisible("EmployeeSampleData"),
                    "Data Sample with the name: EmployeeSampleData is not displayed in Sample Data Tab");
                // Row 0 of the created sample set is expected to evaluate to false.
                ruleSetPage.EvaluateSampleTest("EmployeeSampleData", 0, false);

                // Removing the sample data first and then editing rows leaves the input list with
                // First Name, as PickSampleDataFromDataDesigner also leaves it.
                ruleSetPage.LeftSideBar.DataSamples.RemoveSampleData("EmployeeSampleData");
                inputDesigner = ruleSetPage.OpenInputDataDesigner();
                inputDesigner.ListView
                    .RemoveRow("Address")
                    .RemoveRow("Email Address")
                    .AddRow("First Name");
                inputDesigner.SaveAndClose();
            });
        }

        /// <summary>
        /// Cycles the integration type of EMPTY_RULE_SET_ID through Webhook, API Service and None,
        /// closing the settings layer and checking the header after each. Ending on None returns
        /// the shared rule set to its default.
        /// </summary>
        [Test]
        public void ConfigureIntegrationSettingsTest()
        {
            WebTestRunner.RunTest((driver) =>
            {
                RuleSetPage ruleSetPage = new RuleSetPage(driver, EMPTY_RULE_SET_ID);
                // With no integration chosen, the header shows the "Configure Integration" label,
                // so that text stands for None here and at the end.
                ruleSetPage.AssertSelectedType("Configure Integration", "Fail: 'None' integration type is not selected by default.");

                // The selection helper comes from the flow designer tests and is passed the rule
                // set page.
                JaltaTec.UnitTests.Web.Designers.Flow.FlowDesignerTests.SelectIntegrationType(
                    ruleSetPage, "Webhook");
                ruleSetPage.CloseIntegrationSettingsLayer();
                ruleSetPage.WaitUntilSpinnerGone();
                ruleSetPage.AssertSelectedType("Webhook",
                    "Fail: 'Webhook' integration type is not selected as 'Integration Type'.");

                JaltaTec.UnitTests.Web.Designers.Flow.FlowDesignerTests.SelectIntegrationType(
                    ruleSetPage, "API Service");
                ruleSetPage.CloseIntegrationSettingsLayer();
                ruleSetPage.WaitUntilSpinnerGone();
                ruleSetPage.AssertSelectedType("API Service",
                    "Fail: 'API Service' integration type is not selected as 'Integration Type'.");

                // The layer must be closed and the spinner waited out before the check, as for the
                // other two types.
                JaltaTec.UnitTests.Web.Designers.Flow.FlowDesignerTests.SelectIntegrationType(ruleSetPage, "None");
                ruleSetPage.CloseIntegrationSettingsLayer();
                ruleSetPage.WaitUntilSpinnerGone();
                ruleSetPage.AssertSelectedType("Configure Integration",
                    "Fail: 'None' integration type is not selected as 'Integration Type'.");
            });
        }

        /// <summary>
        /// Runs a flow from a list page with Age 12 and a unique pet type. It then checks the Rule
        /// Set Results report captured a row built from those inputs.
        /// </summary>
        [Test]
        public void InterceptorRulesTest()
        {
            WebTestRunner.RunTest((driver) =>
            {
                var homePage = new HomePage(driver, "2df61264-4549-11eb-894e-00155d0af008", "List");
                homePage.WaitForPortalSpinner();
                // The run action opens a slider whose property grid holds the flow's inputs.
                homePage.ListPageGridView.ExecuteActionForRow("Run Pet Insurance Rule Set", "Run Flow");
                var slider = new Slider(homePage);
                // For example, Age 12 and pet type "X" must produce the report row "12 years old
                // X". The unique pet type keeps rows from earlier runs from matching.
                slider.PropertyGrid.GetEditorByDataLabel<DigitsEditor>("Age").ValueAsInt=12;
                var petType = WebTestsHelper.GetUniqueText("Pet Type");
                slider.PropertyGrid.GetEditorByDataLabel<StringEditor>("Pet Type").Text = petType;
                slider.Run();
                homePage.WaitUntilSpinnerGone();
                
                homePage.LeftPanel.FolderTree.Expand("Pet Insurance");
                homePage.LeftPanel.FolderTree.ClickOnChildNode("Pet Insurance", "Rule Set Results",
                    isSelectPage:false);
                homePage.WaitForPortalSpinner();
                GridView gridView = homePage.GetComponentByID<ReportViewerPart>("99332f42-180c-40e1-9db4-fa6c4eb4cc61")
                    .SetMode(ReportViewMode.Grid).ReportViewer.GridView;
                // The report part is found by fixed component ID and read in grid mode.
                FrameworkUnitTestAssertion.Assert(gridView.IsRowPresent("12 years old " + petType),
                    "Intercepted Results Report Is Not Capturing Run Results");
                
                gridView = homePage.GetComponentByID<ReportViewerPart>("387eaea3-961c-430f-b39a-e7fcd0b584f0")
                    .SetMode(ReportViewMode.Grid).ReportViewer.GridView;
            });
        }
        /// <summary>
        /// Turns on Rule Tables and creates conditional child con12. It adds a rule table comparing
        /// the portal base URL with "http", reopens it to check the stored phrase, then deletes the
        /// table and the folder and resets the rule types and set type.
        /// </summary>
        [Test]
        public void TestRuleTableInConditionalRuleSet()
        {
            WebTestRunner.RunTest((remoteDriver) =>
            {
                RuleSetPage ruleSetPage = new RuleSetPage(remoteDriver, EMPTY_RULE_SET_ID);
                
                // Rule Tables must be enabled before AddRule("Rule Table") can add one in the
                // conditional child.
                ruleSetPage.SetRuleTypes(new [] { "Rule Tables" }, true);
                
                ruleSetPage.SetRuleSetType(RuleSetType.Conditional);
                ruleSetPage.CreateConditionalRuleSet("con12");
                // AddRule returns the generated name, which is the only handle for the table in
                // the lookups below.
                var ruleName =ruleSetPage.AddRule("Rule Table");
                
                // A rule table is listed under the "Truth Table" entity type, so both the pen icon
                // and the menu look it up there.
                ruleSetPage.ClickOnPenIcon("Truth Table", ruleName);
                RuleTableDesignerPage rulePage = new RuleTableDesignerPage(remoteDriver, ruleName);
                rulePage.SelectDataElement(0,"Flow Data","BaseUrlToPortal");
                rulePage.PickVerb(0,0,0, "Contains", new RuleBuilderInput(typeof(string), "value", "http"));
                // The designer is closed and the page waits for it before reopening, so the
                // reopened designer reads the saved table.
                rulePage.CloseDesigner(true);
                ruleSetPage.WaitUntilDesignerClosed();
                ruleSetPage.ClickOnPenIcon("Truth Table", ruleName);
                
                
                rulePage = new RuleTableDesignerPage(remoteDriver, ruleName);
                // The header phrase must contain the data path and the base URL of the running
                // portal, read from Helpers.GetBaseUrl() so it matches any test host.
                rulePage.EnsureHeaderPhraseColumn(new [] { "Flow Data.BaseUrlToPortal " + Helpers.GetBaseUrl() });
                rulePage.CloseDesigner();
                ruleSetPage.ClickOnMenuIcon("Truth Table", ruleName).ClickOnAction("Delete Rule Table");
                new ConfirmBoxDialog(ruleSetPage, "Confirm Delete").ClickYes();
                
                var homePage = new HomePage(remoteDriver);
                // DeleteFolder with no name deletes the selected folder, which is con12, since
                // creating a conditional child selects it.
                homePage.LeftPanel.FolderTree.DeleteFolder();
                ruleSetPage.SetRuleTypes(new [] { "Rule Tables" }, false);
                
                // Rule Tables are turned off and the type is set to TemplateInstances, as
                // HeaderAndSetupTest also leaves EMPTY_RULE_SET_ID.
                ruleSetPage.SetRuleSetType(RuleSetType.TemplateInstances);
            });
        }

        /// <summary>
        /// Runs the unit tests of an evaluation rule from its designer's debugger and checks one
        /// fails and one passes. It then debugs the failing one and checks its step reads "False Is
        /// True".
        /// </summary>
        [Test]
        public void DebugUnitTestOfEvaluationRule()
        {
            WebTestRunner.RunTest((remoteDriver) =>
            {
                var ruleSetPage = new RuleSetPage(remoteDriver, "33e8577b-f63c-4555-9f59-83c97f69089e");
                ruleSetPage.ClickOnPenIcon("Rule", "AgeEvaluationRule");
                var designerPage = new RuleDesignerPage(remoteDriver, "AgeEvaluationRule", 0);
                // On the rule designer, Header.Debug returns the debugger, so its runner page is
                // used directly.
                var debugger=designerPage.Header.Debug();
                debugger.UnitTestsRunnerPage.RunAll();
                debugger.UnitTestsRunnerPage.AssertUnitTestsResult("should fail", false);
                debugger.UnitTestsRunnerPage.AssertUnitTestsResult("should pass");
                debugger.UnitTestsRunnerPage.RunTest("should fail");
                // RunTest opens a rule debugger session for that single test.
                var debuggerPage = new RuleDebuggerPage(remoteDriver);
                // The tree node is the test name plus " Unit Test Rule", the same naming
                // AddUnitTest looks up in configuration storage.
                debuggerPage.SelectTreeNode("should fail Unit Test Rule");
                debuggerPage.EnsureLogicalResult(false);
                debuggerPage.EnsureRuleStepEval(0, "False Is True");
            });
        }

        /// <summary>
        /// Same as the test above but opened from an evaluation flow's designer. This time it
        /// debugs the passing test, whose step reads "True Is True".
        /// </summary>
        [Test]
        public void DebugUnitTestOfEvaluationFlow()
        {
            WebTestRunner.RunTest((remoteDriver) =>
            {
                var ruleSetPage = new RuleSetPage(remoteDriver, "2f37c951-a90f-4b98-878f-fa0b5d7adc28");
                ruleSetPage.ClickOnPenIcon("Flow", "EvaluationFlow 1");
                var flowDesignerPage = new FlowDesignerPage(remoteDriver, "EvaluationFlow 1");
                // The flow designer's header debug also returns the debugger, and its runner holds
                // the flow's unit tests.
                var debugger=flowDesignerPage.Header.Debug();
                debugger.UnitTestsRunnerPage.RunAll();
                debugger.UnitTestsRunnerPage.AssertUnitTestsResult("shouldFalse", false);
                debugger.UnitTestsRunnerPage.AssertUnitTestsResult("shouldPass");
                debugger.UnitTestsRunnerPage.RunTest("shouldPass");
                // A rule debugger page is used even though the test started from a flow, because
                // the node checked is the test's result rule.
                var debuggerPage = new RuleDebuggerPage(remoteDriver);
                debuggerPage.SelectTreeNode("shouldPass Unit Test Rule");
                debuggerPage.EnsureLogicalResult();
                debuggerPage.EnsureRuleStepEval(0, "True Is True");
            });
        }
    }
}
