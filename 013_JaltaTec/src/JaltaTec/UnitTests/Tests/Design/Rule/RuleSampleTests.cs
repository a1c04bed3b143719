/*
 * Integration tests that run stored rules against stored samples and sample sets, then check the
 * results the services return. Most tests fetch the current user from UserContextHolder and pass
 * it to service singletons. Some tests go through a rule edit session, opened with RuleEditService
 * or RuleAssertion.OpenRuleEditSession; that session's id is what later sampling, syncing and
 * display calls take. Tests that change a rule's default sample provider reset its data
 * descriptions to an empty array in a finally block. This keeps the shared stored rule in a known
 * empty state for the next test that opens it.
 */
using Decisions.UnitTests.Tests;
using Decisions.UnitTests.Tests.Design.InputData;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Service;
using TorveNor.Design.Flow.Service.Debugging;
using TorveNor.Design.Flow.Service.Debugging.DebugData;
using TorveNor.Design.Flow.Service.Debugging.Events;
using TorveNor.Design.Flow.Service.Debugging.Samples;
using TorveNor.Design.Flow.Service.Edit.InputData;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.Design.Flow.Service.TruthTable;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;
using System;
using System.Linq;


namespace JaltaTec.UnitTests.Tests.Design.Rule
{
	[FrameworkUnitTestCategory("Rule Core")]
	internal class RuleSampleTests : AuthenticatedTest
	{
		/// <summary>
		/// Fixed identifiers of stored rules, samples and reports that the services look up; each
		/// must exist in the data the tests run against.
		/// </summary>
		public const string SUCCESS_SAMPLE_ID = "fd4ab5ad-46ce-413b-a50d-ce009ba8e7b0";
		public const string SAMPLING_RULE_ID = "db47d664-86b7-4e39-a207-f0e69ca87175";
		public const string SAMPLING_RULE_NAME = "sampling";
		private const string LIST_WITH_INNER_NOT_RULE_ID = "8fbd01ce-347e-469c-a686-1babb6c940ae";
		private const string EMPTY_RULE_ID = "54c6d39d-288b-11e9-ae5d-9cb6d0e0433e";
		private const string REPORT_WITH_NULLABLE_FIELDS = "0f5e3c0e-6faf-11eb-9469-f8633fdc1c65";
        public const string CALIFORNIA_HOUSING_REPORT_ID = "edd1f39b-2888-11e9-ae5d-9cb6d0e0433e";
		private const string TEST_RULE_WITH_INPUT_DATA_FROM_BEHAVIOR_ID = "d32ef3c3-2e4c-11eb-a464-3c58c293eedb";
		private const string TEST_SAMPLE_WITH_INPUT_DATA_FROM_BEHAVIOR_ID = "cf71f575-fb1f-463a-a8c6-503d0bc779a3";

		public RuleSampleTests() : base(true)
		{
		}

		public void RunUnitTest()
		{
			// Debugs by rule id plus a unit test id, with no edit session; the returned
			// DebugDataId is the only link to the recorded progress fetched next.
			DebugParameters debugParams = new DebugParameters();
			debugParams.FlowOrRuleId = SAMPLING_RULE_ID;
			debugParams.UnitTestId = "3d3b6789-eb6a-11e5-9c28-002713cdf0f6";
			DebugDataInfo debugDataSet = RuleDebugService.Instance.StartRuleDebug(UserContextHolder.GetCurrent(), debugParams);
			RuleProgressDataHolder debugData = DebugDataService.Instance.GetRuleProgress(UserContextHolder.GetCurrent(), debugDataSet.DebugDataId, false);

			// Expects a successful run, with 3 as the count argument checked by RuleAssertion.
			RuleAssertion.AssertRuleProgress(debugData, RuleExecutionResult.Success, 3);
		}

		public void RunSample()
		{
			// StartSampling works on an open edit session, so the rule is opened first and its
			// RuleSessionId is passed instead of the rule id.
			RuleEditSession ruleSession = RuleEditService.Instance.OpenRuleForEditing(UserContextHolder.GetCurrent(), SAMPLING_RULE_ID);

			RuleProgressDataHolder debugData = RuleEditService.Instance.StartSampling(UserContextHolder.GetCurrent(), ruleSession.RuleSessionId, SUCCESS_SAMPLE_ID);
			RuleAssertion.AssertRuleProgress(debugData, RuleExecutionResult.Success, 5);
		}

		public void RunSampleOnListWithInnerNotRule()
		{
			// Runs the same sample twice, first through edit-session sampling and then through the
			// debug service, so both execution paths are covered.
			RuleEditSession ruleSession = RuleEditService.Instance.OpenRuleForEditing(UserContextHolder.GetCurrent(), LIST_WITH_INNER_NOT_RULE_ID);
			RuleProgressDataHolder debugData = RuleEditService.Instance.StartSampling(UserContextHolder.GetCurrent(), ruleSession.RuleSessionId, "2c5cf8f1-4186-42c9-846e-229f907e6b1f");

			// The two paths check different counts for the same sample: 10 here for edit-session
			// sampling, 4 below for the debug run.
			RuleAssertion.AssertRuleProgress(debugData, RuleExecutionResult.Success, 10);

			DebugParameters debugParams = new DebugParameters();
			debugParams.FlowOrRuleId = LIST_WITH_INNER_NOT_RULE_ID;
			debugParams.SampleId = "2c5cf8f1-4186-42c9-846e-229f907e6b1f";
			DebugDataInfo debugDataSet = RuleDebugService.Instance.StartRuleDebug(UserContextHolder.GetCurrent(), debugParams);
			debugData = DebugDataService.Instance.GetRuleProgress(UserContextHolder.GetCurrent(), debugDataSet.DebugDataId, false);

			RuleAssertion.AssertRuleProgress(debugData, RuleExecutionResult.Success, 4);
		}

		public void RuleHasAppliableSamples()
		{
			// Asks for the samples that apply in a Rule mapping context built from the rule id
			// alone; no session is needed.
			SampleForTree[] samples = SampleService.Instance.GetSamples(UserContextHolder.GetCurrent(), new MappingContext()
			{
				ElementId = SAMPLING_RULE_ID,
				Type = MappingContextType.Rule
			});

			// Passes when any returned sample has the stored success sample's id, regardless of
			// how many others come back.
			bool expected = samples.Any(s => s.Id == SUCCESS_SAMPLE_ID);
			FrameworkUnitTestAssertion.Assert(expected, "Rule has no expected sample");
		}

		public void RunSampleSet5()
		{
			// NestedRulesThird - simple condition rule (return true when input is True) 
			const string RULE_ID = "c8c4a844-cafb-11e8-ae29-9cb6d0e0433e";  // NestedRulesThird
			const string SAMPLE_SET_ID = "8454dfb0-5a25-4119-8dee-ceb0a831e2c4";
			// RunSampleSet evaluates the rule once per sample in the set and returns tallies of
			// true and false results.
			RuleSampleSetEvaluation ruleSampleSetEvaluation = RuleExecutionService.Instance.RunSampleSet(
				UserContextHolder.GetCurrent(), RULE_ID, SAMPLE_SET_ID
			);

			FrameworkUnitTestAssertion.AssertNotNull(ruleSampleSetEvaluation,"No execution statistics received");
			// Both tallies are checked, so 2 true plus 3 false accounts for a sample set of 5.
			FrameworkUnitTestAssertion.Assert(
				ruleSampleSetEvaluation.TrueNumber == 2 && ruleSampleSetEvaluation.FalseNumber == 3,
				"Execution Statistics is wrong"
			);
		}

		public void RunSampleSet500()
		{
			// NestedRulesThird - simple condition rule (return true when input is True) 
			const string RULE_ID = "c8c4a844-cafb-11e8-ae29-9cb6d0e0433e"; 

			// NestedRulesThirdSampleSet500
			const string SAMPLE_SET_ID = "cfd8c1ac-d629-11e8-ae2e-9cb6d0e0433e"; 
			RuleSampleSetEvaluation ruleSampleSetEvaluation = RuleExecutionService.Instance.RunSampleSet(
				UserContextHolder.GetCurrent(), RULE_ID, SAMPLE_SET_ID
			);
			FrameworkUnitTestAssertion.AssertNotNull(ruleSampleSetEvaluation,"No execution statistics received");
			// Same rule with a larger set: 200 true plus 300 false is 500, the same 40/60 split as
			// the set of 5.
			FrameworkUnitTestAssertion.Assert(
				ruleSampleSetEvaluation.TrueNumber == 200 && ruleSampleSetEvaluation.FalseNumber == 300,
				"Execution Statistics is wrong"
			);
		}
		public void RunSampleSet10000()
		{
			// NestedRulesThird - simple condition rule (return true when input is True) 
			const string RULE_ID = "c8c4a844-cafb-11e8-ae29-9cb6d0e0433e"; 
			const string SAMPLE_SET_ID = "73ecf98c-f2d3-4659-abf2-0e19797df156"; // NestedRulesThirdSampleSet10000

			RuleSampleSetEvaluation ruleSampleSetEvaluation = RuleExecutionService.Instance.RunSampleSet(
				UserContextHolder.GetCurrent(), RULE_ID, SAMPLE_SET_ID
			);

			FrameworkUnitTestAssertion.AssertNotNull(ruleSampleSetEvaluation, "No execution statistics received");
			// 4000 true plus 6000 false is 10000, again a 40/60 split.
			FrameworkUnitTestAssertion.Assert(
				ruleSampleSetEvaluation.TrueNumber == 4000 && ruleSampleSetEvaluation.FalseNumber == 6000,
				"Execution Statistics is wrong"
			);
		}

		public void RunSocialNetworkTruthTable()
		{
			const string RULE_ID = "321fa643-e735-11e8-ae34-9cb6d0e0433e"; // SocialNetworkTruthTable
			const string SAMPLE_SET_ID = "3f36307e-e28f-11e8-ae32-9cb6d0e0433e"; //Social Network Execution Statistics
			// Truth-table rules go through TruthTableService, which returns coverage entries per
			// key and an overall Size rather than true and false counts.
			SampleSetDataCoverage stats = TruthTableService.Instance.RunSampleSet(UserContextHolder.GetCurrent(), RULE_ID, SAMPLE_SET_ID);
			FrameworkUnitTestAssertion.AssertNotNull(stats, "No execution statistics received");
			// Requires exactly four coverage entries, and exactly one of them must have the key
			// "NoMatch".
			FrameworkUnitTestAssertion.Assert(stats.Coverage.Count() == 4 &&
				stats.Coverage.Where(p => p.Key == "NoMatch").Count() == 1,
				"Execution Statistics is wrong");
			FrameworkUnitTestAssertion.Assert(stats.Size == 202, "Output Size is wrong");
			// Indexes Coverage by position, so the check depends on the order the service returns.
			// The int cast truncates, so any Percent from 22.0 up to just under 23.0 passes; 46 of
			// 202 is about 22.8.
			FrameworkUnitTestAssertion.Assert(stats.Coverage[1].Count == 46 && (int)stats.Coverage[1].Percent == 22, "Execution Statistics is wrong");
		}
		public void RunSocialNetworkAllMatches()
		{
			const string RULE_ID = "321fa643-e735-11e8-ae34-9cb6d0e0433e"; // SocialNetworkTruthTable
			const string SAMPLE_SET_ID = "da90e56d-f929-11e8-ae42-9cb6d0e0433e"; // SocialNetworkAllMatches
			SampleSetDataCoverage stats = TruthTableService.Instance.RunSampleSet(UserContextHolder.GetCurrent(), RULE_ID, SAMPLE_SET_ID);
			FrameworkUnitTestAssertion.AssertNotNull(stats, "No execution statistics received");
			// A sample set of 10 rows split over two coverage entries, 4 and 6, which add up to
			// the Size of 10.
			FrameworkUnitTestAssertion.Assert(stats.Size == 10, "Output Size is wrong");
			FrameworkUnitTestAssertion.Assert(stats.Coverage.Count() == 2, "Execution Statistics has a wrong number of coverages");
			FrameworkUnitTestAssertion.Assert(stats.Coverage[0].Count == 4 && stats.Coverage[1].Count == 6, "Coverage is wrong");
		}

		public void RunTruthTableSampleSetExternalData()
		{
			//  TruthTable - entire sample set is missing that includes truth table 
			const string RULE_ID = "d45b6bab-e97f-11e8-ae37-9cb6d0e0433e";
			// Reuses the sample set id from RunSampleSet5 with a different rule, run through the
			// truth-table service.
			const string SAMPLE_SET_ID = "8454dfb0-5a25-4119-8dee-ceb0a831e2c4"; 

			SampleSetDataCoverage stats = TruthTableService.Instance.RunSampleSet(UserContextHolder.GetCurrent(), RULE_ID, SAMPLE_SET_ID);
			FrameworkUnitTestAssertion.AssertNotNull(stats, "No execution statistics received");
			FrameworkUnitTestAssertion.Assert(stats.Size == 5 && stats.Coverage.Count() == 2, "Output Size is wrong");			
			// Checks entries by position: index 0 must be keyed "True" and index 1 "False".
			FrameworkUnitTestAssertion.Assert(stats.Coverage[0].Count == 10000 && stats.Coverage[0].Key == "True", "Execution Statistics is wrong");
			FrameworkUnitTestAssertion.Assert(stats.Coverage[1].Count == 8000 && stats.Coverage[1].Key == "False", "Execution Statistics is wrong");
		}

		public void SetSampleSetProviderOnEmptyRule()
		{
			// Attaches a report as the rule's sample set provider before running. The same report
			// id is then passed as the sample set id.
			RuleExecutionService.Instance.SetReportSampleSetProvider(UserContextHolder.GetCurrent(), EMPTY_RULE_ID, CALIFORNIA_HOUSING_REPORT_ID);
			RuleSampleSetEvaluation ruleSampleSetEvaluation = RuleExecutionService.Instance.RunSampleSet(
				UserContextHolder.GetCurrent(), EMPTY_RULE_ID, CALIFORNIA_HOUSING_REPORT_ID
			);
			FrameworkUnitTestAssertion.AssertNotNull(ruleSampleSetEvaluation, "No execution statistics received");
			// Only the true tally is checked for this rule.
			FrameworkUnitTestAssertion.Assert(ruleSampleSetEvaluation.TrueNumber == 17000, "Execution Statistics is wrong");
		}

		public void CreatesInputDataFromNullableColumns()
		{
			// Pointing the rule at a report makes the rule's inputs come from the report's
			// columns, which is what GetRuleInputs is then checked against.
			RuleExecutionService.Instance.SetReportSampleSetProvider(UserContextHolder.GetCurrent(), EMPTY_RULE_ID, REPORT_WITH_NULLABLE_FIELDS);
			DataDescription[] inputDatas = RuleExecutionService.Instance.GetRuleInputs(UserContextHolder.GetCurrent(), EMPTY_RULE_ID);
			
			// Four inputs are expected, three of them nullable.
			FrameworkUnitTestAssertion.Assert(inputDatas.Length == 4, "Expecting 4 input data");
			FrameworkUnitTestAssertion.Assert(inputDatas.Where(i => i.CanBeNull).Count() == 3, "Expecting 3 Nullable input data");
			// The order is checked too: "Age Less Than" must come first and "Interest Rate" at
			// index 3.
			FrameworkUnitTestAssertion.Assert(inputDatas[0].Name == "Age Less Than" && inputDatas[3].Name == "Interest Rate", "Wrong input data");
		}

		public void ResolveAllMissingInputs()
		{
			var user = UserContextHolder.GetCurrent();
			const string ruleWithMissingInputId = "dbb73d08-1432-11eb-aa8a-f8633fd1a537"; // FindSampleDataSource
			RuleEditSession session = RuleEditService.Instance.OpenRuleForEditing(user, ruleWithMissingInputId);
			// Takes the rule object held by the edit session, so the checks before and after the
			// sync read the same in-session rule.
			TorveNor.Design.Flow.Rule rule = BaseEditService<TorveNor.Design.Flow.Rule, RuleStep>.GetFlowFromSession(session.RuleSessionId, true);
			var missingSampleData = SamplingDataHelper.GetMissingSampleData(rule);
			var missingInputs = SamplingDataHelper.GetMissingInputData(rule);
			// Precondition: the stored rule starts with three missing sample data items and three
			// missing inputs. Otherwise the later zero counts would prove nothing.
			FrameworkUnitTestAssertion.AssertEqual(missingSampleData.Count(), 3);
			FrameworkUnitTestAssertion.AssertEqual(missingInputs.Count(), 3);
			try
			{

				// Syncs inside the rule's edit session, identified by SessionId together with the
				// element id and the Rule type.
				SampleService.Instance.SyncAllData(user, new MappingContext
				{
					SessionId = session.RuleSessionId, 
					ElementId = ruleWithMissingInputId, 
					Type = MappingContextType.Rule
				});
				var missingSampleData2 = SamplingDataHelper.GetMissingSampleData(rule);
				var missingInputs2 = SamplingDataHelper.GetMissingInputData(rule);
				FrameworkUnitTestAssertion.AssertEqual(missingSampleData2.Count(), 0);
				FrameworkUnitTestAssertion.AssertEqual(missingInputs2.Count(), 0);
			}
			catch (Exception ex)
			{
				// Any exception from the sync or the checks becomes a test failure carrying the
				// exception message.
				FrameworkUnitTestAssertion.AssertAlways(ex.Message);
			}
			finally
			{
				// Runs whether the test passes or fails. It cancels the session and clears the
				// default provider's data descriptions, undoing what the sync may have written to
				// the stored rule.
				RuleEditService.Instance.CancelRuleEdit(user, session.RuleSessionId);
				var sampleProvider = SampleSetHelper.GetDefaultProvider(rule);
				sampleProvider.SetDataDescriptions(new DataDescription[0]);
			}
		}

		public void SampleSetDataAreSynced_Policy_AllDataMatch()
		{
			var user = UserContextHolder.GetCurrent();
			const string ruleRequiredInputFromOutputDataId = "2e569804-5585-11eb-aabd-f8633fd1a537"; // SyncSampleDataPolicyRuleRequiredFromOutput
			// The helper opens an edit session on the rule and passes the session and rule to the
			// callback. The next three tests use this same rule and vary only the sync policy.
			RuleAssertion.OpenRuleEditSession(user, ruleRequiredInputFromOutputDataId, (session, rule) =>
			{
				var sampleSet = SampleSetHelper.GetDefaultProvider(rule);
				try
				{
					rule.SyncSamplePolicy = SyncSampleDataPolicy.AllDataMatch;
					var requiredOutput = new DataDescription[]
					{
						new DataDescription(typeof(string), "FirstName"),
						new DataDescription(typeof(string), "LastName"),
					};

					// The assertion below passes only if assigning InputData under AllDataMatch
					// pushes the same descriptions into the default sample provider.
					rule.InputData = requiredOutput;

					FrameworkUnitTestAssertion.AssertEqual(sampleSet.GetDataDescriptions(), requiredOutput);
				}
				finally
				{
					// Clearing the provider's descriptions returns the shared rule to the empty
					// state the other policy tests expect.
					sampleSet.SetDataDescriptions(new DataDescription[0]);
				}
			});
		}

		public void SampleSetDataAreSynced_Policy_InputDataRequired()
		{
			var user = UserContextHolder.GetCurrent();
			const string ruleRequiredInputFromOutputDataId = "2e569804-5585-11eb-aabd-f8633fd1a537"; // SyncSampleDataPolicyRuleRequiredFromOutput
			RuleAssertion.OpenRuleEditSession(user, ruleRequiredInputFromOutputDataId, (session, rule) =>
			{
				var sampleSet = SampleSetHelper.GetDefaultProvider(rule);
				try
				{
					rule.SyncSamplePolicy = SyncSampleDataPolicy.InputDataRequired;
					var requiredOutput = new DataDescription[]
					{
						new DataDescription(typeof(string), "FirstName"),
						new DataDescription(typeof(string), "LastName"),
					};

					// InputDataRequired is expected to behave like AllDataMatch here: assigning
					// inputs copies them to the provider.
					rule.InputData = requiredOutput;

					FrameworkUnitTestAssertion.AssertEqual(sampleSet.GetDataDescriptions(), requiredOutput);
				}
				finally
				{
					sampleSet.SetDataDescriptions(new DataDescription[0]);
				}
			});
		}

		public void SampleSetDataAreNotSynced_Policy_None()
		{
			var user = UserContextHolder.GetCurrent();
			const string ruleRequiredInputFromOutputDataId = "2e569804-5585-11eb-aabd-f8633fd1a537"; // SyncSampleDataPolicyRuleRequiredFromOutput
			RuleAssertion.OpenRuleEditSession(user, ruleRequiredInputFromOutputDataId, (session, rule) =>
			{
				var sampleSet = SampleSetHelper.GetDefaultProvider(rule);
				try
				{
					rule.SyncSamplePolicy = SyncSampleDataPolicy.None;
					var requiredOutput = new DataDescription[]
					{
						new DataDescription(typeof(string), "FirstName"),
						new DataDescription(typeof(string), "LastName"),
					};

					// Under None, assigning inputs must leave the provider's descriptions
					// untouched, so they stay empty.
					rule.InputData = requiredOutput;

					FrameworkUnitTestAssertion.AssertEqual(sampleSet.GetDataDescriptions(), new DataDescription[0]);
				}
				finally
				{
					sampleSet.SetDataDescriptions(new DataDescription[0]);
				}
			});
		}

		public void RuleInputsAreSyncedWithSampleSet_Policy_Force()
		{
			var user = UserContextHolder.GetCurrent();
			const string ruleRequiredInputFromOutputDataId = "2e569804-5585-11eb-aabd-f8633fd1a537"; // SyncSampleDataPolicyRuleRequiredFromOutput
			RuleAssertion.OpenRuleEditSession(user, ruleRequiredInputFromOutputDataId, (session, rule) =>
			{
				var sampleSet = SampleSetHelper.GetDefaultProvider(rule);
				try
				{
					// initial state 
					FrameworkUnitTestAssertion.AssertEqual(rule.InputData, new DataDescription[0]);

					var dataFromSampleSet = new DataDescription[]
					{
						new DataDescription(typeof(string), "FirstName"),
						new DataDescription(typeof(string), "LastName"),
					};

					// This sync runs the other way. The descriptions go into the sample provider
					// first, and then setting the policy to Force is expected to copy them into
					// the rule's inputs.
					sampleSet.SetDataDescriptions(dataFromSampleSet);
					rule.SyncSamplePolicy = SyncSampleDataPolicy.Force;

					FrameworkUnitTestAssertion.AssertEqual(rule.InputData, dataFromSampleSet);
				}
				finally
				{
					sampleSet.SetDataDescriptions(new DataDescription[0]);
				}
			});
		}

		public void ContextToAddSampleShouldHaveInputDataFromBehavior()
		{
			// Loads the rule's stored registration directly through the ORM and builds a mapping
			// context from it, so the context carries the registration's data.
			ElementRegistration registration = new ORM<ElementRegistration>().Fetch(TEST_RULE_WITH_INPUT_DATA_FROM_BEHAVIOR_ID, false, false);
			var user = UserContextHolder.GetCurrent();
			MappingContext context = MappingContext.CreateFromRegistration(registration);
			// Registering returns a key, and the assertion looks the context up by that key.
			string contextKey = SampleService.Instance.RegisterContextToAddSample(user, context);
			SampleDataAssertion.AssertContextHasRegistrationInputData(contextKey, registration);
		}

		public void ContextToEditSampleShouldHaveInputDataFromBehavior()
		{
			ElementRegistration registration = new ORM<ElementRegistration>().Fetch(TEST_RULE_WITH_INPUT_DATA_FROM_BEHAVIOR_ID, false, false);
			var user = UserContextHolder.GetCurrent();
			MappingContext context = MappingContext.CreateFromRegistration(registration);
			// Same as the add case, but registers the context for editing an existing sample.
			string contextKey = SampleService.Instance.RegisterContextToEditSample(user, context, TEST_SAMPLE_WITH_INPUT_DATA_FROM_BEHAVIOR_ID);
			SampleDataAssertion.AssertContextHasRegistrationInputData(contextKey, registration);
		}

		public void PickSampleWithNullableColumns_ThereNoMissingInputs()
		{
			var user = UserContextHolder.GetCurrent();
			const string ruleRequiredInputFromOutputDataId = "a95a9120-72c0-11eb-aa8c-408d5c973c5c";
			RuleAssertion.OpenRuleEditSession(user, ruleRequiredInputFromOutputDataId, (session, rule) =>
			{
				// Picks the sample set from within a data designer session on the rule's inputs.
				// The callback receives that session's id.
				DataDesignerAssert.EditRuleInputData(session.RuleSessionId, (dataDesignerSession, _) =>
				{
					DataDesignerService.Instance.PickSampleSet(user, dataDesignerSession.SessionId, "60090aa5-72c0-11eb-aa8c-408d5c973c5c");
					return true;
				});
				// Builds the display data from the rule session after the pick, so it reflects the
				// inputs as changed by the pick.
				var sampleDisplay = SampleDisplayData.CreateForRule(session.RuleSessionId);
				// On failure the message joins the missing input names with commas.
				FrameworkUnitTestAssertion.AssertIsEmpty(sampleDisplay.MissingInputData, "Missing inputs: " + string.Join(',', sampleDisplay.MissingInputData));
				FrameworkUnitTestAssertion.AssertIsEmpty(sampleDisplay.MissingSampleData, "Missing sample data: " + string.Join(',', sampleDisplay.MissingSampleData));

			});
		}
	}
}
