/*
 * Browser-driven NUnit tests exercise the unit test runner of the rule and flow designers: adding,
 * editing, running, copying, saving, resetting and deleting unit tests, and saving inputs as data
 * samples. Each test hands WebTestRunner.RunTest a lambda that receives a remote Selenium driver.
 * The lambda opens a designer page for a fixed rule or flow id and reaches the runner page either
 * through OpenUnitTestsPage or through the header's Debug action. Page objects return one another
 * fluently, and after a chain ending in Close the tests reopen the runner before using it again.
 * The tests share stored rules and flows, so most of them end by deleting the unit tests they
 * created, and several assert on counts that assume the stored tests are otherwise unchanged.
 */
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using System;
using JaltaTec.UnitTests.Web.Designers.Flow;
using JaltaTec.UnitTests.Web.Designers.Rule;
using JaltaTec.UnitTests.Web.PageModels;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;
using Decisions.UnitTests.Web.PageModels.Dialogs;
using NUnit.Framework;
using OpenQA.Selenium.Remote;
using TorveNor.Utilities.FrameworkUnitTests;

namespace JaltaTec.UnitTests.Web.Designers.UnitTests
{
	/// <summary>
	/// Places the fixture under the Designer / Unit Tests category, while TestFixture lets NUnit
	/// discover it.
	/// </summary>
	[FrameworkUnitTestCategory("Designer", "Unit Tests")]
	[TestFixture]
	public class UnitTestRunnerTests : BaseUnitTest
	{
		/// <summary>
		/// Id and name of the stored rule that most tests open. The input data below give it a
		/// string input named result and a bool input named check.
		/// </summary>
		private const string UNITTESTS_RULE_ID = "581efc77-d1c3-41ad-9cb9-444c0cb96563";
		private const string UNITTESTS_RULE_NAME = "UnitTests";
		
		[Test]
		public void RunWithout()
		{
			// RunTest receives the scenario and, as its second argument, a predicate over the
			// driver capabilities that returns false when the browser name is firefox or internet
			// explorer.
			WebTestRunner.RunTest(remoteDriver =>
			{
				RuleDesignerPage ruleDesignerPage = new RuleDesignerPage(remoteDriver, UNITTESTS_RULE_ID, UNITTESTS_RULE_NAME);
				ruleDesignerPage.WaitForPortalSpinner();
				UnitTestsRunnerPage unitTestRunnerPage;
				// Inputs are matched to the rule's inputs by Name. With result set to unittests
				// and check set to true, the run below is expected to give a logical true.
				UnitTestInputData[] withoutInput = {
					new UnitTestInputData
					{
						Name = "result",
						Value = "unittests",
						Type = typeof(string)
					},
					new UnitTestInputData
					{
						Name = "check",
						Value = true,
						Type = typeof(bool)
					}
				};
				//withoutInput
				unitTestRunnerPage = ruleDesignerPage.OpenUnitTestsPage();
				// The temporary test is run through RunRule, its logical result is checked, and
				// the result view is closed, which is why the runner is reopened before the next
				// test is added.
				unitTestRunnerPage.AddTempUnitTest("temp", withoutInput)
					.RunRule("temp")
					.EnsureLogicalResult(true)
					.Close();
				// Same shape as above with only the result text changed, and the assertion below
				// expects false, so the rule's outcome depends on that text.
				UnitTestInputData[] withoutInput1 = {
					new UnitTestInputData
					{
						Name = "result",
						Value = "makesFalseResult",
						Type = typeof(string)
					},
					new UnitTestInputData
					{
						Name = "check",
						Value = true,
						Type = typeof(bool)
					}
				};
				//withoutInputAlsoFalse
				unitTestRunnerPage = ruleDesignerPage.OpenUnitTestsPage();
				unitTestRunnerPage.AddTempUnitTest("temp1", withoutInput1)
					.RunRule("temp1")
					.EnsureLogicalResult(false)
					.Close();
				// cleaning
				unitTestRunnerPage = ruleDesignerPage.OpenUnitTestsPage();
				// Both temporary tests are removed so that later runs against the same stored rule
				// start from the same set.
				unitTestRunnerPage.DeleteUnitTest("temp");
				unitTestRunnerPage.DeleteUnitTest("temp1");
			}, caps => CapabilitiesHandling.GetBrowserName(caps) != "firefox" && CapabilitiesHandling.GetBrowserName(caps) != "internet explorer");
		}

		[Test]
		public void Save()
		{
			WebTestRunner.RunTest(remoteDriver =>
			{
				RuleDesignerPage ruleDesignerPage = new RuleDesignerPage(remoteDriver, UNITTESTS_RULE_ID, UNITTESTS_RULE_NAME);
				ruleDesignerPage.WaitForPortalSpinner();
				UnitTestsRunnerPage unitTestRunnerPage;
				UnitTestInputData[] withoutInput = {
					new UnitTestInputData
					{
						Name = "result",
						Value = "unittests",
						Type = typeof(string)
					},
					new UnitTestInputData
					{
						Name = "check",
						Value = true,
						Type = typeof(bool)
					}
				};
				//withoutInput
				unitTestRunnerPage = ruleDesignerPage.OpenUnitTestsPage()
					.AddTempUnitTest("temp", withoutInput);
				unitTestRunnerPage.RunRule("temp")
					.EnsureLogicalResult(true)
					.Close();
				// Reopened because the previous chain ended with Close.
				unitTestRunnerPage = ruleDesignerPage.OpenUnitTestsPage();
				unitTestRunnerPage.SelectUnitTest("temp");
				// The count is read before Save so the check below can confirm that saving an
				// already selected test adds no entry; for example, 3 tests before Save must still
				// be 3 after.
				int count = unitTestRunnerPage.UnitTestCount();
				unitTestRunnerPage.Save();
				// Waits for the save to finish so the count is read from the refreshed list.
				unitTestRunnerPage.WaitUntilSpinnerGone();
				unitTestRunnerPage.EnsureUnitTestCount(count);
				// cleaning
				unitTestRunnerPage.DeleteUnitTest("temp");
			}, caps => CapabilitiesHandling.GetBrowserName(caps) != "firefox" && CapabilitiesHandling.GetBrowserName(caps) != "internet explorer");
		}

		[Test]
		public void Add()
		{
			WebTestRunner.RunTest(remoteDriver =>
			{
				RuleDesignerPage ruleDesignerPage = new RuleDesignerPage(remoteDriver, UNITTESTS_RULE_ID, UNITTESTS_RULE_NAME);
				ruleDesignerPage.WaitForPortalSpinner();
				UnitTestInputData[] unitTestInputData = {
					new UnitTestInputData
					{
						Name = "result",
						Value = "unittests",
						Type = typeof(string)
					},
					new UnitTestInputData
					{
						Name = "check",
						Value = true,
						Type = typeof(bool)
					}
				};
				UnitTestsRunnerPage unitTestsRunnerPage = ruleDesignerPage.OpenUnitTestsPage();
				string testName = "temp";
				unitTestsRunnerPage.AddTempUnitTest(testName, unitTestInputData);
				unitTestsRunnerPage.RunAll();
				unitTestsRunnerPage.WaitUntilSpinnerGone();
				// Right after creation, before its evaluation rule has a condition, the test is
				// expected to fail on RunAll.
				unitTestsRunnerPage.AssertUnitTestsResult(testName, false);
				// Opens the test's evaluation rule in a rule designer, passing the full type name
				// of the behavior class used for rule unit tests.
				RuleDesignerPage ruleUnitTestEvaluationRuleDesignerPage
					= unitTestsRunnerPage.EditUnitTestEvaluationRule(testName,
						typeof(TorveNor.Design.Flow.RuleUnitTestRuleBehavior).FullName);
				// Fails if the evaluation rule designer offers adding input data.
				FrameworkUnitTestAssertion.Assert(!ruleUnitTestEvaluationRuleDesignerPage.CanAddInputData, FormattableString.Invariant($"Unit Test: Evaluation Rule: User is able to add Input data"));
				// An Is True condition over Rule Run Result makes the test pass whenever the
				// tested rule returns true, which the runs in RunWithout showed for these inputs.
				ruleUnitTestEvaluationRuleDesignerPage.BuildCondition("Is True", null, new[] { "Rule Run Result" });
				// Closing the designer brings up the Save Rule dialog, so Save is clicked and the
				// header is waited on before the runner is used again.
				ruleUnitTestEvaluationRuleDesignerPage.Header.ClickOnCloseIcon();
				new ElementRegistrationDialog(ruleUnitTestEvaluationRuleDesignerPage, "Save Rule").Save();
				ruleUnitTestEvaluationRuleDesignerPage.Header.WaitForSaving();
				// Go back to unit tests page and check that test passes
				unitTestsRunnerPage = new UnitTestsRunnerPage(remoteDriver);
				unitTestsRunnerPage.WaitUntilSpinnerGone();
				unitTestsRunnerPage.RunAll();
				unitTestsRunnerPage.WaitUntilSpinnerGone();
				unitTestsRunnerPage.AssertUnitTestsResult(testName, true);
				// Run the rule
				unitTestsRunnerPage.RunRule(testName).EnsureLogicalResult(true).Close();
				// cleaning
				unitTestsRunnerPage = ruleDesignerPage.OpenUnitTestsPage();
				unitTestsRunnerPage.DeleteUnitTest(testName);
			}, caps => CapabilitiesHandling.GetBrowserName(caps) != "firefox" && CapabilitiesHandling.GetBrowserName(caps) != "internet explorer");
		}

		[Test]
		public void Edit()
		{
			WebTestRunner.RunTest(remoteDriver =>
			{
				RuleDesignerPage ruleDesignerPage = new RuleDesignerPage(remoteDriver, UNITTESTS_RULE_ID, UNITTESTS_RULE_NAME);
				ruleDesignerPage.WaitForPortalSpinner();
				UnitTestsRunnerPage unitTestsRunnerPage = ruleDesignerPage.OpenUnitTestsPage();
				UnitTestInputData[] unitTestInputData = {
					new UnitTestInputData
					{
						Name = "result",
						Value = "unittests",
						Type = typeof(string)
					},
					new UnitTestInputData
					{
						Name = "check",
						Value = true,
						Type = typeof(bool)
					}
				};
				unitTestsRunnerPage.AddTempUnitTest("temp", unitTestInputData);

				UnitTestInputData[] unitTestInputData2 = {
					new UnitTestInputData
					{
						Name = "result",
						Value = "tempModified",
						Type = typeof(string)
					},
					new UnitTestInputData
					{
						Name = "check",
						Value = true,
						Type = typeof(bool)
					}
				};
				// Renames temp to tempModified and replaces its inputs. Only the new name is
				// deleted afterwards, so cleanup depends on the rename having taken effect.
				unitTestsRunnerPage.EditTempUnitTest("temp", "tempModified", unitTestInputData2);
				unitTestsRunnerPage.DeleteUnitTest("tempModified");
			}, caps => CapabilitiesHandling.GetBrowserName(caps) != "firefox" && CapabilitiesHandling.GetBrowserName(caps) != "internet explorer");
		}

		[Test]
		public void RunAll()
		{
			WebTestRunner.RunTest(remoteDriver =>
			{
				RuleDesignerPage ruleDesignerPage = new RuleDesignerPage(remoteDriver, UNITTESTS_RULE_ID, UNITTESTS_RULE_NAME);
				ruleDesignerPage.WaitForPortalSpinner();
				UnitTestsRunnerPage unitTestsRunnerPage = ruleDesignerPage.OpenUnitTestsPage();
				// Clears every existing unit test of the rule so the counts asserted below start
				// from zero.
				unitTestsRunnerPage.DeleteAllUnitTests();
				// UnitTestCountWithWait takes the expected count and yields a bool that Assert
				// checks.
				FrameworkUnitTestAssertion.Assert(unitTestsRunnerPage.UnitTestCountWithWait(0), "Previously added unit tests are found");
				UnitTestInputData[] unitTestInputData = {
					new UnitTestInputData
					{
						Name = "result",
						Value = "unittests",
						Type = typeof(string)
					},
					new UnitTestInputData
					{
						Name = "check",
						Value = true,
						Type = typeof(bool)
					}
				};
				// The same input array is reused for all three tests, and only the names differ.
				unitTestsRunnerPage.AddTempUnitTest("temp1", unitTestInputData);
				unitTestsRunnerPage.AddTempUnitTest("temp2", unitTestInputData);
				unitTestsRunnerPage.AddTempUnitTest("temp3", unitTestInputData);
				// The run results are not asserted here, only the counts after each deletion: 3 to
				// 2, to 1, to 0.
				unitTestsRunnerPage.RunAll();
				unitTestsRunnerPage.DeleteUnitTest("temp1");
				// The interpolated count in the message is evaluated before Assert is called, so
				// it reports the list as it stands at that moment.
				FrameworkUnitTestAssertion.Assert(unitTestsRunnerPage.UnitTestCountWithWait(2), $"Added unit tests is not get deleted after deleting it, Expected unit tests after deleting one is: '2' but getting: {unitTestsRunnerPage.UnitTestCount()}");
				unitTestsRunnerPage.DeleteUnitTest("temp2");
				FrameworkUnitTestAssertion.Assert(unitTestsRunnerPage.UnitTestCountWithWait(1), $"Added unit tests is not get deleted after deleting it, Expected unit tests after deleting another one is: '1' but getting: {unitTestsRunnerPage.UnitTestCount()}");
				unitTestsRunnerPage.DeleteUnitTest("temp3");
				FrameworkUnitTestAssertion.Assert(unitTestsRunnerPage.UnitTestCountWithWait(0), $"Added unit tests is not get deleted after deleting it, Expected unit tests after deleting all is: '0' but getting: {unitTestsRunnerPage.UnitTestCount()}");
			});
		}

		[Test]
		public void CopyUnitTestForRule()
		{
			WebTestRunner.RunTest(remoteDriver =>
			{
				// This test uses a different stored rule, which already holds a test named passes.
				const string ruleId = "0e224566-1ccc-11ea-b10b-9078415702be";
				const string ruleName = "MultipleOutputRuleReturnsSingleValue";
				RuleDesignerPage ruleDesignerPage = new RuleDesignerPage(remoteDriver, ruleId, ruleName);
				ruleDesignerPage.WaitForPortalSpinner();
				UnitTestsRunnerPage unitTestsRunnerPage = ruleDesignerPage.OpenUnitTestsPage();

				const string testName = "passes";
				const string copiedTestName = "passescopy";
				// Copies passes under a new name; the copy must then be listed and pass on RunAll
				// just like its source.
				unitTestsRunnerPage.CopyUnitTest(testName, copiedTestName);
				FrameworkUnitTestAssertion.Assert(unitTestsRunnerPage.IsUnitTestPresent(copiedTestName), "Unit test does not get copied");
				unitTestsRunnerPage.RunAll();
				unitTestsRunnerPage.WaitUntilSpinnerGone();
				unitTestsRunnerPage.AssertUnitTestsResult(copiedTestName, true);
				unitTestsRunnerPage.DeleteUnitTest(copiedTestName);
				// Passing false as the second argument of IsUnitTestPresent is how this file
				// asserts that a test is absent.
				FrameworkUnitTestAssertion.Assert(unitTestsRunnerPage.IsUnitTestPresent(copiedTestName, false), $"Added unit tests is not get deleted after deleting it, Expected unit tests after deleting one is: '5' but getting: {unitTestsRunnerPage.UnitTestCount()}");
				// Second half: starts a copy, types a name, then cancels. Nothing named copy123
				// may appear, and the source must remain selected.
				unitTestsRunnerPage.SelectUnitTest(testName);
				unitTestsRunnerPage.Copy();
				StringEditor testNameEditor = unitTestsRunnerPage.InputsPropertyGrid.GetEditorByDataLabel<StringEditor>("Test Name");
				testNameEditor.Text = "copy123";
				// Tabout moves focus out of the editor after typing, so the name is entered as a
				// user would before Cancel.
				testNameEditor.Tabout();
				unitTestsRunnerPage.Cancel();
				unitTestsRunnerPage.WaitUntilSpinnerGone();
				FrameworkUnitTestAssertion.Assert(unitTestsRunnerPage.IsUnitTestPresent("copy123", false), "Unit test gets copied after clicking on cancel button.");
				unitTestsRunnerPage.AssertSelectedUnitTestName(testName);
			});
		}


		[Test]
		public void AddUnitTestForFlow()
		{
			// Ids of the stored flow and its folder; the other flow tests use the same pair.
			const string flowId = "7706d14b-c5a7-11ea-aa42-408d5c973c5c";
			const string folderId = "aae4451b-8871-11ea-81b3-9cb6d0e0433d";
			WebTestRunner.RunTest(driver =>
            {
				FlowDesignerPage flowDesignerPage = new FlowDesignerPage(driver, folderId, flowId);
				flowDesignerPage.WaitForPortalSpinner();
				// Debug on the flow designer header brings up the unit test runner, which is then
				// wrapped in a page object over the same driver.
				flowDesignerPage.Header.Debug();
				flowDesignerPage.Header.WaitForSaving();
				flowDesignerPage.WaitUntilSpinnerGone();
				UnitTestsRunnerPage unitTestsRunnerPage = new UnitTestsRunnerPage(driver);
				UnitTestInputData[] unitTestInputData = {
					new UnitTestInputData
					{
						Name = "number",
						Value = 12,
						Type = typeof(int)
					}
				};
				// A Guid suffix gives each run a distinct test name, so a test left over from an
				// earlier run can't collide with it.
				string testName = $"testing1_{Guid.NewGuid()}";
				unitTestsRunnerPage.AddTempUnitTest(testName, unitTestInputData);
				// Six tests are expected after adding one, and five after deleting it at the end,
				// so the stored flow is assumed to hold five tests of its own.
				FrameworkUnitTestAssertion.Assert(unitTestsRunnerPage.UnitTestCountWithWait(6), "Unit test does not get added");
				unitTestsRunnerPage.RunAll();
				unitTestsRunnerPage.WaitUntilSpinnerGone();
				unitTestsRunnerPage.AssertUnitTestsResult(testName, false);
				RuleDesignerPage ruleUnitTestEvaluationRuleDesignerPage = unitTestsRunnerPage.EditUnitTestEvaluationRule(testName,
					typeof(TorveNor.Design.Flow.FlowUnitTestRuleBehavior).FullName);
				// Builds an Equals condition between Outcome_ Done_ Num Out and the integer 22
				// entered as value2. With the input number 12, the test is then expected to pass.
				ruleUnitTestEvaluationRuleDesignerPage.BuildCondition("Equals", new RuleBuilderInput { Type = typeof(int), DataLabel = "value2", Value = 22 }, new[] { "Outcome_ Done_ Num Out" });
				ruleUnitTestEvaluationRuleDesignerPage.Header.ClickOnCloseIcon();
				new ElementRegistrationDialog(ruleUnitTestEvaluationRuleDesignerPage, "Save Rule").Save();
				ruleUnitTestEvaluationRuleDesignerPage.Header.WaitForSaving();
				// Go back to unit tests page and check that test passes
				unitTestsRunnerPage = new UnitTestsRunnerPage(driver);
				unitTestsRunnerPage.WaitUntilSpinnerGone();
				unitTestsRunnerPage.RunAll();
				unitTestsRunnerPage.WaitUntilSpinnerGone();
				unitTestsRunnerPage.AssertUnitTestsResult(testName, true);
				// cleaning
				unitTestsRunnerPage.DeleteUnitTest(testName);
				FrameworkUnitTestAssertion.Assert(unitTestsRunnerPage.UnitTestCountWithWait(5), $"Added unit tests is not get deleted after deleting it, Expected unit tests after deleting one is: '5' but getting: {unitTestsRunnerPage.UnitTestCount()}");
			});
		}

		[Test]
		public void CopyUnitTestForFlow()
		{
			const string flowId = "7706d14b-c5a7-11ea-aa42-408d5c973c5c";
			const string folderId = "aae4451b-8871-11ea-81b3-9cb6d0e0433d";
			WebTestRunner.RunTest(driver =>
            {
				FlowDesignerPage flowDesignerPage = new FlowDesignerPage(driver, folderId, flowId);
				flowDesignerPage.WaitForPortalSpinner();
				flowDesignerPage.Header.Debug();
				flowDesignerPage.Header.WaitForSaving();
				flowDesignerPage.WaitUntilSpinnerGone();
				UnitTestsRunnerPage unitTestsRunnerPage = new UnitTestsRunnerPage(driver);
				const string copiedTestName = "Copy1";
				// Copies the flow's stored AssertInput test; the count goes from five to six, then
				// back to five after the copy is deleted.
				unitTestsRunnerPage.CopyUnitTest("AssertInput", copiedTestName);
				FrameworkUnitTestAssertion.Assert(unitTestsRunnerPage.UnitTestCountWithWait(6), "Unit test does not get copied");
				unitTestsRunnerPage.RunAll();
				unitTestsRunnerPage.WaitUntilSpinnerGone();
				unitTestsRunnerPage.AssertUnitTestsResult(copiedTestName, true);
				unitTestsRunnerPage.DeleteUnitTest(copiedTestName);
				FrameworkUnitTestAssertion.Assert(unitTestsRunnerPage.UnitTestCountWithWait(5), $"Added unit tests is not get deleted after deleting it, Expected unit tests after deleting one is: '5' but getting: {unitTestsRunnerPage.UnitTestCount()}");
				// The same copy-then-cancel check as in the rule test, applied to AssertInput.
				unitTestsRunnerPage.SelectUnitTest("AssertInput");
				unitTestsRunnerPage.Copy();
				StringEditor testNameEditor = unitTestsRunnerPage.InputsPropertyGrid.GetEditorByDataLabel<StringEditor>("Test Name");
				testNameEditor.Text = "copy123";
				testNameEditor.Tabout();
				unitTestsRunnerPage.Cancel();
				unitTestsRunnerPage.WaitUntilSpinnerGone();
				FrameworkUnitTestAssertion.Assert(unitTestsRunnerPage.IsUnitTestPresent("copy123", false), "Unit test gets copied after clicking on cancel button.");
				unitTestsRunnerPage.AssertSelectedUnitTestName("AssertInput");
			});
		}

		[Test]
		public void ResetUnitTestData()
		{
			const string flowId = "7706d14b-c5a7-11ea-aa42-408d5c973c5c";
            const string folderId = "aae4451b-8871-11ea-81b3-9cb6d0e0433d";
			WebTestRunner.RunTest(driver =>
			{
				FlowDesignerPage flowDesignerPage = new FlowDesignerPage(driver, folderId, flowId);
				flowDesignerPage.WaitForPortalSpinner();
				flowDesignerPage.Header.Debug();
				flowDesignerPage.Header.WaitForSaving();
				flowDesignerPage.WaitUntilSpinnerGone();
				UnitTestsRunnerPage unitTestsRunnerPage = new UnitTestsRunnerPage(driver);
				// Edits the stored AssertInput test's name and number input without saving; Reset
				// must then restore the stored values.
				unitTestsRunnerPage.SelectUnitTest("AssertInput");
				StringEditor testNameEditor = unitTestsRunnerPage.InputsPropertyGrid.GetEditorByDataLabel<StringEditor>("Test Name");
				// The original values are captured before editing so they can be compared after
				// Reset.
				string oldName = testNameEditor.Text;
				testNameEditor.Clear();
				testNameEditor.Text = "Reset_Test";
				DigitsEditor numberEditor = unitTestsRunnerPage.InputsPropertyGrid.GetEditorByDataLabel<DigitsEditor>("number");
				// ValueAsInt is read into a long, and the comparison below is numeric.
				long oldValue = numberEditor.ValueAsInt;
				numberEditor.Clear();
				numberEditor.ValueAsInt = 43;
				unitTestsRunnerPage.WaitUntilSpinnerGone();
				unitTestsRunnerPage.Reset();
				unitTestsRunnerPage.WaitUntilSpinnerGone();
				// The editors are looked up again after Reset instead of reusing the earlier
				// references, so the assertions read the grid as shown after the reset.
				testNameEditor = unitTestsRunnerPage.InputsPropertyGrid.GetEditorByDataLabel<StringEditor>("Test Name");
				numberEditor = unitTestsRunnerPage.InputsPropertyGrid.GetEditorByDataLabel<DigitsEditor>("number");
				SelectElementRegistrationEditor evaluationRuleEditor = unitTestsRunnerPage.InputsPropertyGrid.GetEditorByDataLabel<SelectElementRegistrationEditor>("Test Result Evaluation Rule");
				FrameworkUnitTestAssertion.Assert(
					testNameEditor.MatchTextWithWait(oldName),
					"Value does not get reset");
				FrameworkUnitTestAssertion.Assert(
					numberEditor.ValueAsInt == oldValue,
					"Value does not get reset");
				// The evaluation rule reference is also checked, through the entity name on its
				// edit button.
				FrameworkUnitTestAssertion.Assert(
					evaluationRuleEditor.MatchEntityNameFromEditButton("AssertInput Unit Test Rule"),
					"Value does not get reset");
			});
		}

		[Test]
		public void SaveAsUnitTest()
		{
			WebTestRunner.RunTest(remoteDriver =>
			{
				RuleDesignerPage ruleDesignerPage = new RuleDesignerPage(remoteDriver, UNITTESTS_RULE_ID, UNITTESTS_RULE_NAME);
				ruleDesignerPage.WaitForPortalSpinner();
                UnitTestsRunnerPage unitTestsRunnerPage = ruleDesignerPage.OpenUnitTestsPage();
				// Fills the runner's inputs before Save As Unit Test is clicked.
				unitTestsRunnerPage.InputsPropertyGrid.GetEditorByDataLabel<StringEditor>("result").Text = "unittests";
				unitTestsRunnerPage.InputsPropertyGrid.GetEditorByDataLabel<BoolEditor>("check").Value = true;
				unitTestsRunnerPage.SaveAsUnitTest();
				string testName1 = "Temp3";
				// Names the test Temp3 through AddUnitTest, after which it must be listed.
				unitTestsRunnerPage.AddUnitTest(testName1);
				FrameworkUnitTestAssertion.Assert(unitTestsRunnerPage.IsUnitTestPresent(testName1), "Unit test is not adding after clicking on Save As Unit Test button");
				string copyName = "Temp3copy";
				// Copies the newly saved test; both the source and the copy are deleted at the
				// end.
				unitTestsRunnerPage.CopyUnitTest(testName1, copyName);
				FrameworkUnitTestAssertion.Assert(unitTestsRunnerPage.IsUnitTestPresent(copyName), "Unit test does not get copied");
				unitTestsRunnerPage.DeleteUnitTest(testName1);
				unitTestsRunnerPage.DeleteUnitTest(copyName);
			});
		}

		[Test]
		public void SaveAsDataSample()
		{
			WebTestRunner.RunTest(remoteDriver =>
			{
				RuleDesignerPage ruleDesignerPage = new RuleDesignerPage(remoteDriver, UNITTESTS_RULE_ID, UNITTESTS_RULE_NAME);
				ruleDesignerPage.WaitForPortalSpinner();
				// The runner is taken from the Debug dialog here rather than from
				// OpenUnitTestsPage, so the dialog can be closed before the designer is used
				// again.
				DebugDialog debugDialog = ruleDesignerPage.Header.Debug();
				UnitTestsRunnerPage unitTestsRunnerPage = debugDialog.UnitTestsRunnerPage;
				unitTestsRunnerPage.InputsPropertyGrid.GetEditorByDataLabel<StringEditor>("result").Text = "unittests";
				unitTestsRunnerPage.InputsPropertyGrid.GetEditorByDataLabel<BoolEditor>("check").Value = true;
				unitTestsRunnerPage.SaveAsDataSample();
				// Create Sample Type set to true with New Type Name test requests a new sample
				// type named test holding a sample named 1; the tree checks below expect test
				// under Sample Data and 1 under test.
				unitTestsRunnerPage.InputsPropertyGrid.GetEditorByDataLabel<BoolEditor>("Create Sample Type").Value = true;
				unitTestsRunnerPage.InputsPropertyGrid.GetEditorByDataLabel<StringEditor>("New Type Name").Text = "test";
                unitTestsRunnerPage.InputsPropertyGrid.GetEditorByDataLabel<StringEditor>("Name").Text = "1";
                // The try block lets the finally delete the sample folder even when a page step or
                // an assertion throws.
                try
                {
					unitTestsRunnerPage.Save();
					FrameworkUnitTestAssertion.Assert(unitTestsRunnerPage.SampleTree.HasChildNode("Sample Data", "test"), "Sample Data is not adding after clicking on Save As Data Sample button");
					FrameworkUnitTestAssertion.Assert(unitTestsRunnerPage.SampleTree.HasChildNode("test", "1", true), "Sample Data is not adding after clicking on Save As Data Sample button");
					debugDialog.Close();
                    // Evaluates the saved sample in the rule designer, then removes sample 1 from
                    // the left sidebar.
                    ruleDesignerPage.EvaluateSampleTest("test", 0, true);
                    ruleDesignerPage.LeftSideBar.DataSamples.RemoveSampleData("1");
                }
                finally
                {
                    // Delete test data sample folder
                    Folder folder = FolderService.Instance.GetFolderByParentIDAndName(
                        UserContextHolder.GetCurrent(), "TOOLBOX_DATA_SAMPLES_FOLDER_ID", "test");
                    // The null-conditional call skips deletion when no folder named test exists
                    // under the data samples folder, for example when Save threw before creating
                    // one.
                    folder?.Delete();
                }
			});
		}
	}
}
