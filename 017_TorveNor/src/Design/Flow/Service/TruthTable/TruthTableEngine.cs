/*
 * Executes a truth-table rule against input data pairs and returns one result per matching row.
 * After validating the rule and inputs, it builds flow state data and expects a root AllGroup
 * whose first child is an AnyGroup holding one AllGroup step per row. Every row is evaluated
 * first; then each passing row gets its actions run and its outputs built into a result, or a
 * single no-match result is built when none passed. A behavior implementing delegated execution
 * takes over once audit capture has started. Any exception is rethrown after an optional debug
 * event.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using TorveNor;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;
using TorveNor.Utilities.Profiler;
using TorveNor.Utilities.Profiler.Heartbeat;
using NVelocity;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.Design.Flow.Service.TruthTable
{
	public static class TruthTableEngine
	{
		private static Log log = new Log("Rule Engine");

		/// <summary>
		/// Flattens results to their values; a null result array becomes empty and a null entry
		/// becomes a null slot, so two matching rows give a two-element array.
		/// </summary>
		public static object[] RunTruthTableForMultipleResults(String ruleId, DataPair[] inputData, string ruleTrackingId)
		{
			object[] results =
					(RunTruthTable(ruleId, inputData, ruleTrackingId) ?? new TruthTableResult[] { }).Select(
							r => (r != null) ? r.Value : null)
							.ToArray();

			return results;
		}
		/// <summary>
		/// Same flattening as the id overload, for an already loaded rule.
		/// </summary>
		public static object[] RunTruthTableForMultipleResults(Rule rule, DataPair[] inputData, string ruleTrackingId)
		{
			object[] results =
					(RunTruthTable(rule, inputData, ruleTrackingId) ?? new TruthTableResult[] { }).Select(
							r => (r != null) ? r.Value : null)
							.ToArray();

			return results;
		}

		public static TruthTableResult[] RunTruthTable(string ruleId, DataPair[] inputData, string ruleTrackingId)
		{
			Rule rule = RuleEngine.LoadRuleByID(ruleId, false, true, false);
			return RunTruthTable(rule, inputData, ruleTrackingId);
		}

		public static TruthTableResult[] RunTruthTable(Rule rule, DataPair[] inputData, string ruleTrackingId = null)
		{
			try
			{
				// Logged before the null check, so rule?.Name keeps a null rule from throwing
				// here.
				log.Info("[Starting Truth Table] " + rule?.Name);

				if (rule == null || rule.IsTruthTable == false)
				{
					throw new LoggedException("Not a truth table");
				}

				RuleEngine.ValidateBeforeRun(rule);

				// Inputs flagged as duplicates abort the run before any state is built, with their
				// names joined by commas in the message.
				string[] duplicateNames = DataUtilities.GetDuplicateValues(inputData);
				if (duplicateNames.Length > 0)
				{
					throw new BusinessRuleException("Duplicate values in rule execution: " + String.Join(", ", duplicateNames));
				}

				// The profiler scope covers the rest of the evaluation, including the delegated
				// and early-return paths, and is disposed on return or throw.
				using (var profileHeartbeat = ProfilerService.StartProfile(ProfilerType.Rule, rule.Name))
				{
					// Counts this run in the current heartbeat capture data.
					CaptureHeartbeat.CurrentCaptureData.NumberOfRuleExecutions++;


					// The tracking id may be replaced here; the returned one is used by every
					// later call and by the debug event in the catch block.
					ruleTrackingId = RuleEngine.RuleStarted(rule, ruleTrackingId);

					// Actually execute truth table.

					// Create base rule state data, which we'll pass around to all the steps	
					FlowStateData flowStateData = new FlowStateData(inputData ?? new DataPair[] { });

					// Add flow constants
					flowStateData.Add("Flow Data", RuleEngine.GetRuleConstantData());

					// Runs after the constants are added and before the behavior processes inputs,
					// so the behavior sees both in the state.
					RuleEngine.AddInitialData(flowStateData, ruleTrackingId);

					IRuleBehavior behavior = rule.GetRuleBehavior();
					if (behavior != null)
					{
						behavior.ProcessInputValues(rule, flowStateData);
					}

					// Root step should be an AllGroup
					RuleStep rootStep = rule.GetRootStep();
					if (rootStep == null || rootStep.StepType != RuleStepType.AllGroup)
					{
						throw new System.InvalidOperationException("No root step found.");
					}

					// Only the root's first child is examined; it must be an AnyGroup whose
					// AllGroup children are the table rows.
					RuleStep parentColumnsStep = rule.GetStepsByParentId(rootStep.Id).FirstOrDefault();
					if (parentColumnsStep == null || parentColumnsStep.StepType != RuleStepType.AnyGroup)
					{
						throw new System.InvalidOperationException("Invalid rule structure.");
					}

					// Audit capture starts only while a capture is active, and it happens before
					// delegation, so it also covers delegated runs.
					if (RuleAuditCapture.CurrentCapture != null)
					{
						RuleAuditCapture.StartRuleCapture(
							rule.Id,
							rule.Name,
							"Truth Table",
							flowStateData.ToDataPairs());
					}

					// A delegating behavior returns its own results, skipping row evaluation, the
					// no-match path and result building below.
					if (behavior is IDelegatedExecutionTruthTableBehavior)
					{
						return ((IDelegatedExecutionTruthTableBehavior)behavior).Execute(
							rule,
							flowStateData,
							ruleTrackingId);
					}

					List<RuleStep> validRowSteps = new List<RuleStep>();
					// Every row is evaluated against the same flow state before any actions run,
					// so actions from one matching row cannot change whether another row matches.
					foreach (RuleStep step in rule.GetStepsByParentId(parentColumnsStep.Id, RuleStepType.AllGroup))
					{
						RuleStep outStep;
						bool result =
							RuleEngine.RunAllStep(
								rule,
								step,
								rule.Id,
								ruleTrackingId,
								flowStateData,
								out outStep);

						// Only the boolean matters; the out step is not used.
						if (result == true)
						{
							validRowSteps.Add(step);
						}
					}

					List<TruthTableResult> results = new List<TruthTableResult>();

					//Check for No Match Outcome
					if (validRowSteps.Count == 0)
					{
						// With no matching row, a result is built only if the rule defines a
						// no-match outcome; otherwise the empty array is returned.
						if (rule.HasNoMatchOutcome)
						{
							DataPair[] ruleActionResults = null;

							// When the rule does not allow actions, null action results go to the
							// builder.
							if (rule.CanRunActions())
							{
								ruleActionResults = RuleEngine.RunRuleActionsForRule(
									rule,
									ruleTrackingId,
									flowStateData,
									RuleOutputPath.False);
							}

							// Outputs come from the rule's False outcome path rather than from a
							// row step, and the result carries Result set to false.
							DataPair[] mappedOutputValueForEndStep = rule.GetResultsForOutcomePath(flowStateData, RuleOutputPath.False);

							object result = rule.BuildResultOutputData(
								mappedOutputValueForEndStep,
								ruleActionResults,
								new[] { new DataPair("Result", false) },
								RuleOutputPath.False);

							// The no-match audit is recorded against the root step id.
							rule.CaptureTruthTableRuleAudit(
								rootStep.Id,
								flowStateData,
								mappedOutputValueForEndStep);

							// A null built result is dropped, so the array can be empty even when
							// a no-match outcome exists.
							if (result != null)
							{
								results.Add(new TruthTableResult { Value = result });
							}
						}
					}
					else
					{
						// Rows are handled in evaluation order; e.g. if rows 2 and 5 of five
						// match, two results come back, row 2's first.
						foreach (RuleStep step in validRowSteps)
						{
							DataPair[] ruleActionResults = null;

							if (rule.CanRunActions())
							{
								// Actions run per row on the True path, with the row step passed
								// in.
								ruleActionResults = RuleEngine.RunRuleActionsForTruthTable(rule, ruleTrackingId,
									flowStateData, RuleOutputPath.True, step);
							}

							DataPair[] mappedOutputValueForEndStep = step.GetMappedOutputValueForEndStep(flowStateData);

							object result = rule.BuildResultOutputData(
								mappedOutputValueForEndStep,
								ruleActionResults,
								new[] { new DataPair("Result", true) },
								RuleOutputPath.True);

							rule.CaptureTruthTableRuleAudit(
								step.Id,
								flowStateData,
								mappedOutputValueForEndStep);

							// Each result records its row step id, unlike the no-match result.
							if (result != null)
								results.Add(new TruthTableResult { RowStepId = step.Id, Value = result });
						}
					}
					return results.ToArray();
				}
			}
			catch (System.Exception e)
			{
				// The debug event is sent only while debugging and only when a rule is present;
				// the original exception is then rethrown with its stack intact.
				if (RuleEngine.IsDebugging && rule != null)
				{
					RuleEngine.SendRuleExceptionEvent(rule.Id, ruleTrackingId, e);
				}
				throw;
			}
		}
	}
}
