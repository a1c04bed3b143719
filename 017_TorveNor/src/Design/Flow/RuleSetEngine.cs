/*
 * Runs a configured rule set as a flow step. RunRuleSet resolves the step and its options, loads
 * the set's configuration, seeds a working set with the step's data and walks the subset tree
 * through RunRuleSubset. RunRuleSubset runs an optional inclusion rule and augmentation flow, then
 * flows before rules, truth tables and matrix rules. Each runner adds an AbstractFlowSetReturn
 * built by a GetReturn overload and reports whether the run mode lets the walk go on. The
 * collected returns pick the outcome path, feed ProcessOutcomeData and ComputeScoring, and may be
 * stored as result details; an intercepted run is stored and left pending until RunRuleSetForItem
 * reruns it against the same result record.
 */
using Decisions.FlowSets;
using TorveNor;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.RuleSet;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.Design.Flow.Service.TruthTable;
using TorveNor.Design.Report;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Services.ClientEvents;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;
using TorveNor.Utilities.Profiler;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
namespace TorveNor.Design.Flow
{
	public static class RuleSetEngine
	{
		/// <summary>
		/// Orders elements by the Order of the flow or rule they point at, loading each through
		/// FlowEngine or RuleEngine on every comparison. Null elements sort first, and elements
		/// whose order cannot be found sort before those that have one; two such elements compare
		/// equal.
		/// </summary>
		internal class FlowSetFlowRuleComparer : IComparer<RuleSetElementToRun>
		{
			public int Compare(RuleSetElementToRun x, RuleSetElementToRun y)
			{
				if(x == null && y == null)
				{
					return 0;
				}else if(x == null)
				{
					return -1;
				}else if(y == null)
				{
					return 1;
				}

				var ordX = this.GetOrdFor(x);
				var ordY = this.GetOrdFor(y);
				
				if(!ordX.HasValue && !ordY.HasValue)
				{
					return 0;
				}else if(!ordX.HasValue)
				{
					return -1;
				}else if(!ordY.HasValue)
				{
					return 1;
				}else
				{
					return ordX.Value.CompareTo(ordY.Value);
				}
			}

			/// <summary>
			/// Flows are looked up by id, while rules and truth tables share the rule loader; any
			/// other execution type yields no order and so sorts first.
			/// </summary>
			private int? GetOrdFor(RuleSetElementToRun x)
			{
				if(x.ExecutionType == RuleSetExecutionType.Flow)
				{
					var flow = FlowEngine.GetFlow(x.ExecutionItemId);
					return flow == null ? default(int?) : flow.Order;
				}else if(x.ExecutionType == RuleSetExecutionType.Rule || x.ExecutionType == RuleSetExecutionType.TruthTable)
				{
					var rule = RuleEngine.LoadRuleByID(x.ExecutionItemId, false, true, false);
					return rule == null ? default(int?) : rule.Order;
				}
				return default(int?);
			}
		}

		/// <summary>
		/// Per-thread flag; when set, RunRuleSet keeps loaded configurations in cachedConfigData
		/// instead of reloading them on each run on this thread.
		/// </summary>
		[ThreadStatic]
		public static bool IsSampling = false;

		/// <summary>
		/// Per-thread cache of rule set configurations keyed by rule set id; it is created lazily
		/// on the first sampling run and filled only while IsSampling is set.
		/// </summary>
		[ThreadStatic]
		private static Dictionary<string, RuleSetConfigurationData> cachedConfigData = null;

		/// <summary>
		/// Drops one entry from the calling thread's cache only; caches on other threads keep their
		/// copy until cleared there.
		/// </summary>
		public static void ClearCachedConfigData(string ruleSetId)
		{
			if (cachedConfigData != null)
			{
				cachedConfigData.Remove(ruleSetId);
			}
		}

		/// <summary>
		/// Runs the rule set for the step named by data, records results, and completes the step
		/// unless the run is intercepted without an explicit path. With resolveToDonePath true the
		/// done path is used. currentResult lets a rerun update an existing result record, and
		/// complete false returns the path without calling Done on the engine.
		/// </summary>
		public static void RunRuleSet(string ruleSetId, bool resolveToDonePath, StepStartData data, out Dictionary<string, object> outputValues, out string path, RuleSetResultData currentResult = null, bool complete = true)
		{
			bool sampling = IsSampling;
			path = null;
			// The tracking data, the step run data and the wrapped RunFlowSetStep must all exist;
			// each missing piece throws with the ids involved.
			var currentEngineForFlow = FlowEngine.GetFlowTrackingData(data.FlowTrackingID);
			if (currentEngineForFlow == null)
			{
				throw new Exception("Could not find tracking data to run rule set: " + data.FlowTrackingID);
			}
			var currentS = currentEngineForFlow.GetFlowStepRunData(data.StepTrackingID, false);
			if(currentS == null)
			{
				throw new Exception("Could not find step data to run rule set: " + data.FlowTrackingID + " / " + data.StepTrackingID);
			}
			var step = currentS.GetFlowStep(false).WrappedStep as RunFlowSetStep;
			if(step == null)
			{
				throw new Exception("Flow step not found or wrong type: " + data.FlowTrackingID + " / " + data.StepTrackingID);
			}
			// Options come from the step's input data; the run mode defaults to RunAll and the
			// active-date test defaults to now when the value is absent or null.
			bool showMessages = (bool)data["Show Messages for Skipped Rules and Flows"];
			var runMode = FlowSetRunMode.RunAll;
			if(data.ContainsKey("Flow and Rule Set Run Mode"))
			{
				runMode = (FlowSetRunMode)data["Flow and Rule Set Run Mode"];
			}
			var keyDateToUse = DateUtilities.FastNow();
			if (data.ContainsKey("Date to Test for Rule Active Date") && data["Date to Test for Rule Active Date"] != null)
			{
				keyDateToUse = (DateTime)data["Date to Test for Rule Active Date"];
			}
			Dictionary<string, object> allValues = new Dictionary<string, object>();
			// With auto-mapping, every value of the flow's last state is copied into the step
			// data, overwriting same-named inputs, before the working set is seeded below.
			if(step.AutoMapData)
			{
				foreach(DataPair cd in FlowEngine.GetFlowTrackingData(data.FlowTrackingID).LastFlowStateData.ToDataPairs())
				{
					data.Data[cd.Name] = cd.OutputValue;
				}
			}
			RuleSetConfigurationData d = null;
			RuleSetConfigurationData localCached = null;

			// The cache is only touched while sampling; otherwise the configuration is read fresh
			// and never cached.
			if (sampling && cachedConfigData == null)
			{
				cachedConfigData = new Dictionary<string, RuleSetConfigurationData>();
			}
			
			// A cached null is treated as a miss, so the configuration is reloaded and the cache
			// entry replaced.
			if(sampling && cachedConfigData.TryGetValue(ruleSetId, out localCached) && localCached != null)
			{
				d = localCached;
			}
			else
			{
				d = RuleSetUtility.GetData(ruleSetId);
				if(d == null)
				{
					throw new Exception("Cannot find rule set data for step");
				}
				if (sampling)
					cachedConfigData[ruleSetId] = d;
			}
			
			
			// The working set starts with every step input; rules and flows read and update
			// CurrentData as the walk proceeds.
			var output = new RuleSetResultWorkingSet();
			Array.ForEach(data.ToDataPairArray(), dd => { output.CurrentData[dd.Name] = dd.OutputValue; });
			// Both scopes close before the outcome is resolved, so profiling and debug capture
			// cover only the subset walk.
			using(ProfilerService.StartProfile(ProfilerType.FlowRuleSet, ruleSetId))
			using(FlowSetDebugEntityContext.CreateFlowSetDebugEntityContext(data.FlowTrackingID, d.Name ?? "[rule set]", ruleSetId))
			{
				// A parameterized set runs just one direct child of the root; otherwise the whole
				// root subset runs together with its children.
				if (d.FlowSetType == FlowSetTemplateType.Parameterized)
				{
					string subsetToRun = data.Data["RuleFlowSetId"] as string;
					// When the step gives no subset id and auto-mapping is on, the id is taken
					// from the flow's last state.
					if (string.IsNullOrEmpty(subsetToRun) && step.AutoMapData)
					{
						var prevData = FlowEngine.GetFlowTrackingData(data.FlowTrackingID);
						if(prevData != null && prevData.LastFlowStateData != null && FlowEngine.GetFlowTrackingData(data.FlowTrackingID).LastFlowStateData.ContainsKey("RuleFlowSetId"))
						{
							subsetToRun = FlowEngine.GetEngine(data.FlowTrackingID).CurrentTrackingData.LastFlowStateData["RuleFlowSetId"] as string;
						}
					}
					if (String.IsNullOrEmpty(subsetToRun))
					{
						throw new Exception("Missing data on which subset to run " + subsetToRun);
					}
					// Only direct children of the root are searched, and the first match by
					// SubsetId or Name wins.
					var runSet = d.RootExecutionUnit.Children.FirstOrDefault(c => c.SubsetId == subsetToRun || c.Name == subsetToRun);
					if (runSet == null)
					{
						throw new Exception("Could not find subset of rules " + subsetToRun);
					}
					RunRuleSubset(runSet, output, step, showMessages, runMode, keyDateToUse, allValues, d);

				}
				else
				{
					RunRuleSubset(d.RootExecutionUnit, output, step, showMessages, runMode, keyDateToUse, allValues, d);
				}
			}
			//Figure out the outcome path.
			//1 - was it explicit set.
			string resultPath = d.DonePathName ?? "Done";
			if (!resolveToDonePath)
			{
				var explicitResult = output.Results.FirstOrDefault(r => !string.IsNullOrEmpty(r.ResultPath));
				if (explicitResult != null)
				{
					resultPath = explicitResult.ResultPath;
				}
				else
				{
					if(d.AllTruePath)
					{
						if(output.Results.Count > 0 && output.Results.All(r => !r.RuleResult.HasValue || r.RuleResult.Value == true))
						{
							resultPath = RunFlowSetStep.ALL_TRUE_PATH;
						}
					}
					if(d.AllFalsePath)
					{
						if(output.Results.Count > 0 && output.Results.All(r => !r.RuleResult.HasValue || r.RuleResult.Value == false))
						{
							resultPath = RunFlowSetStep.ALL_FALSE_PATH;
						}
					}
				}
			}
			// Outcome lists and the score are built from the final results; with data-change flows
			// or interceptor rules, every passed-along data value is then copied in, replacing any
			// outcome key of the same name.
			outputValues = ProcessOutcomeData(d, output.Results.ToArray());
			if(d.DataChangeFlows || d.InterceptorRules)
			{
				foreach(var allValue in allValues.Keys)
				{
					outputValues[allValue] = allValues[allValue];
				}
			}
			// Intercept is set by interceptor rules and by matrix rules in interceptor sets; one
			// such return makes the whole run intercepted.
			var interceptedState = output.Results.Any(r => r.Intercept);
			RuleSetResultData storable = null;
			// A result record is built when the run is intercepted or the set stores details; a
			// passed-in record is reused so a rerun overwrites the same record, whose Id is the
			// flow tracking id.
			if (interceptedState || d.ResultDetailStorage != RunResultDetails.None)
			{
				storable = currentResult ?? new RuleSetResultData();
				storable.Id = data.FlowTrackingID;
				storable.IsInterceptedState = interceptedState;
				storable.FlowTrackingId = data.FlowTrackingID;
				storable.StepTrackingId = data.StepTrackingID;
				storable.RuleSetId = ruleSetId;
				// The start data and all returns are serialized into the record, which is what
				// RunRuleSetForItem later reads back to replay the run.
				storable.StartData = WritableHelper.Write(data);
				storable.BreakData = WritableHelper.Write((new RuleSetResults(output.Results.ToArray())));
				storable.EntityFolderID = GetResultsFolderId(ruleSetId);
				storable.EntityName = data["RuleSetRunName"] as string;
				storable.EntityDescription = data["RuleSetRunDescription"] as string;
				storable.BreakText = RuleSetUtility.CreateBreakText(output.Results);
				storable.ExtensionData = data[RunFlowSetStep.RESULT_DATA_EXTENSION] as AbstractEntityExtensionData;
				AbstractFlowSetReturn[] toStore = null;
				// Chooses which returns become detail rows. The None setting reaches the default
				// case only when intercepted, storing just the intercepting returns; NotRun
				// entries are dropped unless StoreNotRun is set.
				switch (d.ResultDetailStorage)
				{
					case RunResultDetails.HeaderWithAllFalse:
						toStore = output.Results.Where(b => b.RuleResult.HasValue && !b.RuleResult.Value).ToArray();
						break;
					case RunResultDetails.HeaderWithAllTrue:
						toStore = output.Results.Where(b => b.RuleResult.HasValue && b.RuleResult.Value).ToArray();
						break;
					case RunResultDetails.All:
						toStore = output.Results.ToArray();
						break;
					default:
						toStore = output.Results.Where(s => s.Intercept).ToArray();
						break;
				}
				if (!d.StoreNotRun)
				{
					toStore = toStore.Where(b => !b.NotRun).ToArray();
				}
				// Earlier detail rows for this run id are deleted before inserting, so a rerun
				// replaces rather than adds to them.
				var orm = new DynamicORM();
				orm.Delete(typeof(RuleSetResultDetails), new FieldWhereCondition("rule_set_run_id", QueryMatchType.Equals, data.FlowTrackingID));
				// Rows are queued through batched insert with a 500 millisecond window rather than
				// written one by one.
				Array.ForEach(toStore, s => { orm.AutoBatchInsert(s.ToStorableData(data.FlowTrackingID), TimeSpan.FromMilliseconds(500)); });
			}
			// With no explicit path on any result, an intercepted run keeps the flow open: the
			// record is stored, the flow is saved, Done is not called and path stays null. An
			// explicit path overrides interception.
			if (!output.Results.Any(r => !string.IsNullOrEmpty(r.ResultPath)) && interceptedState)
			{
				storable.IsInterceptedState = true;
				if (storable != null)
					storable.Store();
				FlowEngine.GetEngine(data.FlowTrackingID).StoreFlow(true);
			}
			else
			{
				// A normal finish stores any record and, when complete is set, hands resultPath
				// and outputValues to the engine to advance the flow.
				if (storable != null)
					storable.Store();
				path = resultPath;
				if (complete)
					FlowEngine.GetEngine(data.FlowTrackingID).Done(data.FlowTrackingID, data.StepTrackingID, new ResultData(resultPath, outputValues));
			}
			// The folder id always ends with the results-folder suffix, so this refresh event goes
			// out whenever a result record was built.
			if(storable != null && !string.IsNullOrWhiteSpace(storable.EntityFolderID))
			{
				ClientEventsService.SendEvent(RefreshReportMessage.ReportRefreshEventId, new RefreshReportByFolderMessage
				{
					FolderId = storable.EntityFolderID
				});
			}
		}

		/// <summary>
		/// Adds a "Score" output only for scoring sets. Every non-action result's Value must be a
		/// boxed decimal, since the cast unboxes it; an empty value list throws.
		/// </summary>
		public static void ComputeScoring(RuleSetConfigurationData d, AbstractFlowSetReturn[] results, Dictionary<string, object> outputValues)
		{
			if(d.UsageType == FlowSetTemplateUsage.Scoring)
			{
				List<decimal> values = new List<decimal>();
				foreach(AbstractFlowSetReturn s in results)
				{
					if(s.RuleType != RulesSetRuleType.ActionRule)
					{
						values.Add((decimal)s.Value);
					}
				}
				if(values.Count == 0)
				{
					throw new Exception("No Values Computed For Score");
				}
				decimal score = 0m;
				switch(d.ScoringStrategy)
				{
					// Example: values [2, 4, 9] total 15, and 15 / 3 gives a score of 5.
					case FlowSetTemplateScoringStrategy.Avg:
						decimal runningTotal = 0m;
						Array.ForEach(values.ToArray(), curd => { runningTotal += curd; });
						score = runningTotal / values.Count;
						break;
					// The custom scoring flow receives the values and all results, and its first
					// result value, which must be a decimal, becomes the score; an exception
					// instruction or a completion with no results throws.
					case FlowSetTemplateScoringStrategy.Custom:
						if(string.IsNullOrEmpty(d.CustomScoringFlow))
						{
							throw new Exception("No Custom Scoring Flow Configured");
						}
						FlowStateData customData = new FlowStateData();
						customData["AllValues"] = values.ToArray();
						customData["AllResults"] = results.ToArray();
						var outInst = FlowEngine.Start(FlowEngine.GetFlow(d.CustomScoringFlow), customData, false, SequentialGuid.NewGuid().ToString());
						var lastInst = outInst.GetInstructionForCurrentUser();
						if (lastInst is ExceptionResultInstruction)
						{
							throw new Exception("Exception running scoring custom rule ", (lastInst as ExceptionResultInstruction).ExceptionValue);
						}
						if(!(lastInst is FlowCompletedInstruction)|| (lastInst as FlowCompletedInstruction).ResultData == null || (lastInst as FlowCompletedInstruction).ResultData.Length == 0)
						{
							throw new Exception("Result of computation rule must be a single value");
						}
						score = (decimal)(lastInst as FlowCompletedInstruction).ResultData[0].OutputValue;
						break;
					// Starts from decimal.MinValue so any value replaces it; the list is non-empty
					// here, so the seed never survives.
					case FlowSetTemplateScoringStrategy.High:
						decimal h = decimal.MinValue;
						foreach(decimal vd in values)
						{
							if(vd > h)
							{
								h = vd;
							}
						}
						score = h;
						break;
					// Mirror of the high case, seeded with decimal.MaxValue.
					case FlowSetTemplateScoringStrategy.Low:
						decimal l = decimal.MaxValue;
						foreach(decimal vd in values)
						{
							if(vd < l)
							{
								l = vd;
							}
						}
						score = l;
						break;
					// The index uses integer division before rounding: 5 sorted values give index
					// 2, the middle one; 4 values also give index 2, the upper of the two middle
					// values.
					case FlowSetTemplateScoringStrategy.Median:
						values.Sort();
						int medI = (int)Math.Round((decimal)(values.Count / 2));
						score = values[medI];
						break;
					case FlowSetTemplateScoringStrategy.Sum:
						decimal runningTotal2 = 0m;
						Array.ForEach(values.ToArray(), curd => { runningTotal2 += curd; });
						score = runningTotal2;
						break;
				}
				outputValues["Score"] = score;
			}
		}

		/// <summary>
		/// Shared log for messages about skipped elements.
		/// </summary>
		static Log log = new Log("Rule Set");
		/// <summary>
		/// Runs one subset and then its children, appending returns to outputData and copying
		/// CurrentData into allPassedAlongValues after each element that lets the run continue.
		/// Order is inclusion rule, augmentation flow, flows, then rules, truth tables and matrix
		/// rules, each group in ElementsToRun order.
		/// </summary>
		private static void RunRuleSubset(RuleSetSubsetData runSet, RuleSetResultWorkingSet outputData, RunFlowSetStep flowStep, bool includeExpiredDisabledMessages, FlowSetRunMode runMode, DateTime keyDateForEffectiveRulesFlows, Dictionary<string, object> allPassedAlongValues, RuleSetConfigurationData ruleSetConfigurationData)
		{
			bool keepRunning = true;
			// Only an inclusion result that is exactly boolean false skips the subset, children
			// included; null or non-boolean results let it run.
			if (!string.IsNullOrEmpty(runSet.InclusionRule))
			{
				var results = RuleEngine.RunRule(runSet.InclusionRule, outputData.CurrentData.ToDataPairArray());
				if (results != null && results is bool && (bool)results == false)
				{
					return;
				}
			}
			
			// The augmentation flow runs synchronously on the current data, and each of its
			// results overwrites or adds a CurrentData value seen by every later element.
			if(!string.IsNullOrEmpty(runSet.DataAugmentationFlow))
			{
				var augmentData = FlowEngine.StartSyncFlow(FlowEngine.LoadFlowByID(runSet.DataAugmentationFlow, false, true, false), new FlowStateData(outputData.CurrentData.ToDataPairArray()));
				if(augmentData.ResultData != null)
				{
					foreach(var sad in augmentData.ResultData)
					{
						outputData.CurrentData[sad.Name] = sad.OutputValue;
					}
				}
			}
			//Do The Flows, Stop if result is a stop
			foreach (var toRun in runSet.ElementsToRun.Where(f => f.ExecutionType == RuleSetExecutionType.Flow)) 
			{
				if(toRun.ExecutionType == RuleSetExecutionType.Flow)
				{
					keepRunning = RunFlow(ruleSetConfigurationData, flowStep.AbortOnException, toRun, outputData, includeExpiredDisabledMessages, runMode, keyDateForEffectiveRulesFlows);
				}
				// A flow that meets the stop condition ends the flow loop and, through
				// keepRunning, skips every rule in this subset and all its children; its data
				// changes are not copied into allPassedAlongValues here.
				if (!keepRunning)
				{
					break;
				}
				foreach (var pair in outputData.CurrentData)
				{
					allPassedAlongValues[pair.Key] = pair.Value;
				}
			}
			// Truth tables never stop the walk; rules and matrix rules return false when the run
			// mode's stop condition is met, ending this subset.
			if (keepRunning)
			{
				//Do The Rules, quit if we've found a stopper of a true.
				foreach (var toRun in runSet.ElementsToRun.Where(f => f.ExecutionType != RuleSetExecutionType.Flow))
				{
					if(toRun.ExecutionType == RuleSetExecutionType.TruthTable)
					{
						RunTruthTable(ruleSetConfigurationData, flowStep.AbortOnException, toRun, outputData, includeExpiredDisabledMessages, keyDateForEffectiveRulesFlows);
					}else if(toRun.ExecutionType == RuleSetExecutionType.Rule)
					{
						keepRunning = RunRule(ruleSetConfigurationData, flowStep.AbortOnException, toRun, outputData, includeExpiredDisabledMessages, runMode, keyDateForEffectiveRulesFlows);
					}else
					{
						// Any other non-flow type runs as a matrix rule, marked for interception
						// when the set uses interceptor rules.
						keepRunning = RunMatrixRule(ruleSetConfigurationData, flowStep.AbortOnException, toRun, outputData, includeExpiredDisabledMessages, runMode, keyDateForEffectiveRulesFlows, ruleSetConfigurationData.InterceptorRules);
					}
					if (!keepRunning)
					{
						break;
					}
					foreach (var pair in outputData.CurrentData)
					{
						allPassedAlongValues[pair.Key] = pair.Value;
					}
				}
			}
			// Children run only if nothing in this subset stopped; keepRunning is local, so a stop
			// inside one child does not prevent its siblings from running.
			if (keepRunning && runSet.Children != null)
			{
				foreach (var child in runSet.Children)
				{
					RunRuleSubset(child, outputData, flowStep, includeExpiredDisabledMessages, runMode, keyDateForEffectiveRulesFlows, allPassedAlongValues, ruleSetConfigurationData);
				}
			}
		}

		
		/// <summary>
		/// The results folder id is the rule set id plus a fixed suffix, so "abc" becomes
		/// "abc.results_folder".
		/// </summary>
		private static string GetResultsFolderId(string templateId)
		{
			return templateId + ".results_folder";
		}
		/// <summary>
		/// Builds the step's output values: the full result array in every case, each optional list
		/// when enabled, and the score. The no-result list holds returns that ran without exception
		/// but have no RuleResult, such as action rules and evaluation flows.
		/// </summary>
		internal static Dictionary<string, object> ProcessOutcomeData(RuleSetConfigurationData d, AbstractFlowSetReturn[] allResults)
		{
			Dictionary<string, object> output = new Dictionary<string, object>();
			
			//always pass
			output["FlowRuleSetResult"] = allResults;

			if (d.OutputFalseList)
			{
				output[RunFlowSetStep.FALSE_LIST_NAME] = allResults.Where(r => r.RuleResult.HasValue && r.RuleResult.Value == false).ToArray();
			}
			if (d.OutputTrueList)
			{
				output[RunFlowSetStep.TRUE_LIST_NAME] = allResults.Where(r => r.RuleResult.HasValue && r.RuleResult.Value == true).ToArray();
			}
			if (d.OutputErrorList)
			{
				output[RunFlowSetStep.ERROR_LIST_NAME] = allResults.Where(r => r.EndedInException).ToArray();
			}
			if (d.OutputNoResultList)
			{
				output[RunFlowSetStep.NORESULT_LIST_NAME] = allResults.Where(r => !r.NotRun && !r.EndedInException && !r.RuleResult.HasValue).ToArray();
			}
			if (d.OutputNotRunList)
			{
				output[RunFlowSetStep.NOT_RUN_LIST_NAME] = allResults.Where(r => r.NotRun).ToArray();
			}
			ComputeScoring(d, allResults, output);
			return output;
		}

		/// <summary>
		/// Builds a flow's return using the set's configured return type; the instance is cast with
		/// as, so that type must derive from AbstractFlowSetReturn. A null result for a value-type
		/// return becomes its default. Exception details mark EndedInException only when the flow
		/// ran, so skipped-flow messages are not counted as errors. RuleResult is never set here.
		/// </summary>
		private static AbstractFlowSetReturn GetReturn(RuleSetConfigurationData configData, Flow flow, object result, bool wasRun, TimeSpan executionTime, string exceptionDetails, string[] tags, string path)
		{
			var returnType = configData.ReturnType;
			if(returnType == null)
			{
				throw new Exception("No return type from flow set, check to make sure code buckets is able to be compiled.");
			}
			if(returnType.IsValueType && result == null)
			{
				result = returnType.GetDefaultValue();
			}
			AbstractFlowSetReturn output = Activator.CreateInstance(returnType) as AbstractFlowSetReturn;
			output.Name = flow.Name;
			output.Id = flow.Id;
			output.ExecutionTime = executionTime;
			// Classifies the flow by its behavior; if none matches, RuleType is left unset here,
			// and the runners call SetFlowType afterwards.
			if(flow.GetFlowBehavior() is FlowSetPassthroughFlowBehavior || flow.GetFlowBehavior() is FlowSetPassthroughTemplateFlowBehavior)
			{
				output.RuleType = RulesSetRuleType.PassThroughFlow;
			}
			else if(flow.GetFlowBehavior() is FlowSetChangeDataFlowBehavior || flow.GetFlowBehavior() is FlowSetTemplateChangeDataFlowBehavior)
			{
				output.RuleType = RulesSetRuleType.ChangeDataFlow;
			}
			else if(flow.GetFlowBehavior() is FlowSetDataReturnRuleFlowBehavior || flow.GetFlowBehavior() is FlowSetDataReturnRuleTemplateFlowBehavior)
			{
				output.RuleType = RulesSetRuleType.EvaluationFlow;
			}
				
			output.NotRun = !wasRun;
			output.Attributes = tags;
			if(result != null)
			{
				output.Value = result;
			}
			if(!string.IsNullOrEmpty(exceptionDetails))
			{
				if(wasRun)
				{
					output.EndedInException = true;
				}
				output.ExceptionDetails = exceptionDetails;
			}
			// The path is recorded only for flows that have a Source.
			if(flow.Source != null)
			{
				output.Path = path;
			}
			return output;
		}

		/// <summary>
		/// Builds a rule's return the same way as the flow overload, also setting RuleResult. A
		/// true or false result picks the rule's configured true or false outcome path, if present,
		/// as ResultPath, which RunRuleSet treats as an explicit step outcome; a null RuleResult
		/// leaves ResultPath unset.
		/// </summary>
		private static AbstractFlowSetReturn GetReturn(RuleSetConfigurationData configData, Rule rule, object result, bool? resultPath, bool wasRun, TimeSpan executionTime, string[] tags, string path, string exceptionDetails = null)
		{
			var returnType = configData.ReturnType;
			if (returnType == null)
			{
				throw new Exception("No return type from flow set, check to make sure code buckets is able to be compiled.");
			}
			if (returnType.IsValueType && result == null)
			{
				result = returnType.GetDefaultValue();
			}
			AbstractFlowSetReturn output = Activator.CreateInstance(returnType) as AbstractFlowSetReturn;
			output.RuleResult = resultPath;
			output.Name = rule.Name;
			output.Id = rule.Id;
			output.ExecutionTime = executionTime;
			output.NotRun = !wasRun;
			output.Attributes = tags;
			if (result != null)
			{
				output.Value = result;
			}
			if (!string.IsNullOrEmpty(exceptionDetails))
			{
				if (wasRun)
				{
					output.EndedInException = true;
				}
				output.ExceptionDetails = exceptionDetails;
			}
			if(output.RuleResult == true)
			{
				if(rule.GetExtraData(OutcomePathData.TRUE_PATH_KEY) != null)
					output.ResultPath = rule.GetExtraData(OutcomePathData.TRUE_PATH_KEY) as string;
			}else if(output.RuleResult == false)
			{
				if(rule.GetExtraData(OutcomePathData.FALSE_PATH_KEY) != null)
					output.ResultPath = rule.GetExtraData(OutcomePathData.FALSE_PATH_KEY) as string;
			}
			output.Path = path;
			return output;
		}

		/// <summary>
		/// Same as the rule overload, using the matrix rule's name, id and outcome path data.
		/// RunMatrixRule passes a null RuleResult in each call, so ResultPath stays unset for
		/// matrix returns.
		/// </summary>
		private static AbstractFlowSetReturn GetReturn(RuleSetConfigurationData configData, MatrixRule rule, object result, bool? resultPath, bool wasRun, TimeSpan executionTime, string[] tags, string path, string exceptionDetails = null)
		{
			var returnType = configData.ReturnType;
			if (returnType == null)
			{
				throw new Exception("No return type from flow set, check to make sure code buckets is able to be compiled.");
			}
			if (returnType.IsValueType && result == null)
			{
				result = returnType.GetDefaultValue();
			}
			AbstractFlowSetReturn output = Activator.CreateInstance(returnType) as AbstractFlowSetReturn;
			output.RuleResult = resultPath;
			output.Name = rule.RuleName;
			output.Id = rule.MatrixRuleId;
			output.ExecutionTime = executionTime;
			output.NotRun = !wasRun;
			output.Attributes = tags;
			if (result != null)
			{
				output.Value = result;
			}
			if (!string.IsNullOrEmpty(exceptionDetails))
			{
				if (wasRun)
				{
					output.EndedInException = true;
				}
				output.ExceptionDetails = exceptionDetails;
			}
			if(output.RuleResult == true)
			{
				if(rule.GetExtraData(OutcomePathData.TRUE_PATH_KEY) != null)
					output.ResultPath = rule.GetExtraData(OutcomePathData.TRUE_PATH_KEY) as string;
			}else if(output.RuleResult == false)
			{
				if(rule.GetExtraData(OutcomePathData.FALSE_PATH_KEY) != null)
					output.ResultPath = rule.GetExtraData(OutcomePathData.FALSE_PATH_KEY) as string;
			}
			output.Path = path;
			return output;
		}

		/// <summary>
		/// Runs one rule element and returns false when the run mode says to stop. A disabled or
		/// out-of-date rule adds an optional not-run entry and lets the walk continue; interceptor
		/// rules and logical rules run on the current data, and a rule of any other behavior adds
		/// nothing.
		/// </summary>
		private static bool RunRule(RuleSetConfigurationData ruleSetConfigurationData, bool abortOnException, RuleSetElementToRun toRun, RuleSetResultWorkingSet outputData, bool includeExpiredDisabledMessages, FlowSetRunMode logicalRuleSetRunMode, DateTime keyDateForEffectiveRulesFlows)
		{
			var allRunning = true;
			var rule = RuleEngine.LoadRuleByID(toRun.ExecutionItemId, false, true, false);
			// The measured execution time starts here, so it includes the enabled check and, for
			// skipped rules, only that check.
			var startTime = DateTime.UtcNow;
			try
			{
				// The enabled check uses the run's key date, so date windows are tested against
				// the configured test date rather than the clock.
				if (!rule.IsEnabledAllRules(new FlowStateData(outputData.CurrentData), keyDateForEffectiveRulesFlows))
				{
					log.Info("not running rule because it is not enabled or not valid per dates");
					if (includeExpiredDisabledMessages)
					{
						var failS = GetReturn(ruleSetConfigurationData, rule, null, null, false, (DateTime.UtcNow.Subtract(startTime)), toRun.Tags, toRun.Path, "Is disabled or not in date range");
						SetRuleType(rule, failS);
						outputData.Results.Add(failS);
					}
					return allRunning;
				}
				if(rule.GetRuleBehavior() is FlowSetInterceptorRule || rule.GetRuleBehavior() is FlowSetTemplateInterceptRule)
				{
					// Interceptor rules get the current data only, without the element's constant
					// parameters.
					List<DataPair> interceptPairs = new List<DataPair>();
					foreach(string key in outputData.CurrentData.Keys)
					{
						interceptPairs.Add(new DataPair(key, outputData.CurrentData[key]));
					}
					var interceptResult = RuleEngine.RunRuleWithOutcomeAndRuleEvaluation(rule, interceptPairs.ToArray(), Guid.NewGuid().ToString());
					if(interceptResult.OutputPath == RuleOutputPath.True && logicalRuleSetRunMode == FlowSetRunMode.StopOnFirstTrue)
					{
						allRunning = false;
					}
					else if (interceptResult.OutputPath == RuleOutputPath.False && logicalRuleSetRunMode == FlowSetRunMode.StopOnFirstFalse)
					{
						allRunning = false;
					}
					var intercept = GetReturn(ruleSetConfigurationData, rule, interceptResult.OutputData, null, true, (DateTime.UtcNow.Subtract(startTime)), toRun.Tags, toRun.Path);
					// The return is flagged as intercepting only when the rule's output is boolean
					// true; RuleResult stays null, so it never joins the true or false lists.
					intercept.Intercept = intercept.Value is bool && (bool)intercept.Value == true;
					intercept.RuleType = RulesSetRuleType.InterceptRule;
					outputData.Results.Add(intercept);
				}else if(rule.GetRuleBehavior() is FlowSetRuleBehavior || rule.GetRuleBehavior() is FlowSetTemplateLogicalRuleBehavior)
				{
					// Constant parameters overwrite same-named current values for this rule only;
					// CurrentData itself is unchanged.
					Dictionary<string, object> rpair = new Dictionary<string, object>();
					foreach (var pair in outputData.CurrentData)
					{
						rpair[pair.Key] = pair.Value;
					}
					if (toRun.FlowConstantParameters != null)
					{
						Array.ForEach(toRun.FlowConstantParameters, d => { rpair[d.Name] = d.OutputValue; });
					}
					var result = RuleEngine.RunRuleWithOutcomeAndRuleEvaluation(rule, rpair.Select(v => new DataPair(v.Key, v.Value)).ToArray(), Guid.NewGuid().ToString());
					// Example: under StopOnFirstFalse a rule on the false path returns false here,
					// and RunRuleSubset skips the remaining rules and the children.
					if (result.OutputPath == RuleOutputPath.True && logicalRuleSetRunMode == FlowSetRunMode.StopOnFirstTrue)
					{
						allRunning = false;
					}
					else if (result.OutputPath == RuleOutputPath.False && logicalRuleSetRunMode == FlowSetRunMode.StopOnFirstFalse)
					{
						allRunning = false;
					}

					// Action rules record their output with a null RuleResult; other logical rules
					// record true only for the True path, so any other path counts as false.
					if (rule.GetRuleBehavior() is FlowSetActionRuleBehavior || rule.GetRuleBehavior() is FlowSetTemplateActionRuleBehavior)
					{
						var action = GetReturn(ruleSetConfigurationData, rule, result.OutputData, null, true, (DateTime.UtcNow.Subtract(startTime)), toRun.Tags, toRun.Path);
						SetRuleType(rule, action);
						outputData.Results.Add(action);
					}
					else
					{
						var val = GetReturn(ruleSetConfigurationData, rule, result.OutputData, result.OutputPath == RuleOutputPath.True, true, (DateTime.UtcNow.Subtract(startTime)), toRun.Tags, toRun.Path);
						SetRuleType(rule, val);
						outputData.Results.Add(val);
					}
				}

			}
			catch (Exception ex)
			{
				// With abortOnException the exception escapes RunRuleSet; otherwise it becomes an
				// error return marked as run, and the walk continues unless the stop flag was
				// already set.
				if (abortOnException)
				{
					throw;
				}
				outputData.Results.Add(GetReturn(ruleSetConfigurationData, rule, null, null, true, (DateTime.UtcNow.Subtract(startTime)), toRun.Tags, toRun.Path, ex.ToString()));
			}
			return allRunning;
		}
		/// <summary>
		/// Runs one matrix rule like RunRule, taking the stop decision from the raw result when it
		/// is a boolean. isInterceptSet comes from the set's InterceptorRules option and lets a
		/// true result mark the run intercepted.
		/// </summary>
		private static bool RunMatrixRule(RuleSetConfigurationData ruleSetConfigurationData, bool abortOnException, RuleSetElementToRun toRun, RuleSetResultWorkingSet outputData, bool includeExpiredDisabledMessages, FlowSetRunMode logicalRuleSetRunMode, DateTime keyDateForEffectiveRulesFlows, bool isInterceptSet)
		{
			var allRunning = true;
			var rule = MatrixRuleEngine.GetMatrixRuleById(toRun.ExecutionItemId, true, false, false);
			var startTime = DateTime.UtcNow;
			try
			{
				AbstractFlowSetReturn val = null;
				if(!rule.IsEnabledAllRules(new FlowStateData(outputData.CurrentData.Select(v => new DataPair(v.Key, v.Value)).ToArray()), keyDateForEffectiveRulesFlows))
				{
					log.Info("not running rule because it is not enabled or not valid per dates");
					if(includeExpiredDisabledMessages)
					{
						AbstractFlowSetReturn failS = GetReturn(ruleSetConfigurationData, rule, null, null, false, (DateTime.UtcNow.Subtract(startTime)), toRun.Tags, toRun.Path, "Is disabled or not in date range");
						failS.RuleType = RulesSetRuleType.MatrixRule;
						outputData.Results.Add(failS);
					}
					return allRunning;
				}
				Dictionary<string, object> rpair = new Dictionary<string, object>();
				foreach (var pair in outputData.CurrentData)
				{
					rpair[pair.Key] = pair.Value;
				}
				if (toRun.FlowConstantParameters != null)
				{
					Array.ForEach(toRun.FlowConstantParameters, d => { rpair[d.Name] = d.OutputValue; });
				}
				var result = MatrixRuleEngine.RunMatrixRule(toRun.ExecutionItemId, rpair.Select(v => new DataPair(v.Key, v.Value)).ToArray(), Guid.NewGuid().ToString());
				// For an object, this test passes for any boxed bool; a null or non-boolean result
				// never stops the run.
				if (result is bool?)
				{
					bool? rresult = result as bool?;
					if(rresult.HasValue)
					{
						if (rresult.Value && logicalRuleSetRunMode == FlowSetRunMode.StopOnFirstTrue)
						{
							allRunning = false;
						}
						else if (rresult.Value == false && logicalRuleSetRunMode == FlowSetRunMode.StopOnFirstFalse)
						{
							allRunning = false;
						}
					}
				}

				val = GetReturn(ruleSetConfigurationData, rule, result, null, true, (DateTime.UtcNow.Subtract(startTime)), toRun.Tags, toRun.Path);
				val.RuleType = RulesSetRuleType.MatrixRule;
				if (isInterceptSet)
				{
					val.Intercept = val.Value is bool && (bool)val.Value == true;
				}
				outputData.Results.Add(val);
			}
			catch (Exception ex)
			{
				if (abortOnException)
				{
					throw;
				}
				outputData.Results.Add(GetReturn(ruleSetConfigurationData, rule, null, null, true, (DateTime.UtcNow.Subtract(startTime)), toRun.Tags, toRun.Path, ex.ToString()));
			}
			return allRunning;
		}

		/// <summary>
		/// Runs one truth table element; a rule without truth table behavior is skipped with no
		/// return, and a truth table never affects the stop flag.
		/// </summary>
		private static void RunTruthTable(RuleSetConfigurationData ruleSetConfigurationData, bool abortOnException, RuleSetElementToRun toRun, RuleSetResultWorkingSet outputData, bool includeExpiredDisabledMessages, DateTime keyDateForEffectiveRulesFlows)
		{
			var rule = RuleEngine.LoadRuleByID(toRun.ExecutionItemId, false, true, false);
			var startTime = DateTime.UtcNow;
			if(rule.GetRuleBehavior() is FlowSetTruthTableBehavior || rule.GetRuleBehavior() is FlowSetTemplateTruthTableBehavior)
			{
				// A disabled or out-of-date table adds an optional not-run entry typed as a truth
				// table, then returns.
				if (!rule.IsEnabledAllRules(new FlowStateData(outputData.CurrentData.Select(v => new DataPair(v.Key, v.Value)).ToArray()), keyDateForEffectiveRulesFlows))
				{
					log.Info("not running rule {0} because it is not enabled or not valid per dates", rule.Name);
					if (includeExpiredDisabledMessages)
					{
						var fail = GetReturn(ruleSetConfigurationData, rule, null, null, false, (DateTime.UtcNow.Subtract(startTime)), toRun.Tags, toRun.Path, "Is disabled or not in date range");
						fail.RuleType = RulesSetRuleType.TruthTable;
						outputData.Results.Add(fail);
					}
					return;
				}
				try
				{
					Dictionary<string, object> rpair = new Dictionary<string, object>();
					foreach (var pair in outputData.CurrentData)
					{
						rpair[pair.Key] = pair.Value;
					}
					if (toRun.FlowConstantParameters != null)
					{
						Array.ForEach(toRun.FlowConstantParameters, d => { rpair[d.Name] = d.OutputValue; });
					}
					TruthTableResult[] results = null;
					// The rule is loaded again to read its first-true setting; when set, the table
					// runs as a plain rule and its single value is wrapped as one result.
					var firstResultConfig = new FirstTrueOutcomeData(RuleEngine.LoadRuleByID(rule.Id, false, true, false));
					if (firstResultConfig.ReturnFirstTrueResult)
					{
						results = new TruthTableResult[] { new TruthTableResult { Value = RuleEngine.RunRule(rule.Id, rpair.Select(v => new DataPair(v.Key, v.Value)).ToArray(), Guid.NewGuid().ToString()) } };
					}
					else
					{
						results = TruthTableEngine.RunTruthTable(rule.Id, rpair.Select(v => new DataPair(v.Key, v.Value)).ToArray(), Guid.NewGuid().ToString());
					}
					// Each returned row becomes its own return with RuleResult true, so three
					// matching rows add three returns; no rows yield one return with a null value
					// and RuleResult false.
					if(results != null && results.Length > 0)
					{
						foreach(TruthTableResult result in results)
						{
							var val = GetReturn(ruleSetConfigurationData, rule, result.Value, true, true, (DateTime.UtcNow.Subtract(startTime)), toRun.Tags, toRun.Path);
							val.RuleType = RulesSetRuleType.TruthTable;
							outputData.Results.Add(val);
						}
					}else
					{
						var val = GetReturn(ruleSetConfigurationData, rule, null, false, true, (DateTime.UtcNow.Subtract(startTime)), toRun.Tags, toRun.Path);
						val.RuleType = RulesSetRuleType.TruthTable;
						outputData.Results.Add(val);
					}
				}
				catch (Exception ex)
				{
					if (abortOnException)
					{
						throw;
					}
					outputData.Results.Add(GetReturn(ruleSetConfigurationData, rule, null, null, true, (DateTime.UtcNow.Subtract(startTime)), toRun.Tags, toRun.Path, ex.ToString()));
				}
			}
		}
		/// <summary>
		/// Runs one flow element on a copy of the current data plus constant parameters and returns
		/// false when a boolean result meets the stop mode. Only flows whose behavior passes the
		/// is-test for FlowSetFlowBehavior or FlowSetTemplateFlowBehavior are started; for others
		/// nothing is recorded.
		/// </summary>
		private static bool RunFlow(RuleSetConfigurationData ruleSetConfigurationData, bool abortOnException, RuleSetElementToRun toRun, RuleSetResultWorkingSet outputData, bool includeExpiredDisabledMessages, FlowSetRunMode logicalRuleSetRunMode, DateTime keyDateForEffectiveCheck)
		{
			var allRunning = true;
			// Keys present before the flow runs; only these are written back from the flow's final
			// state, so new state variables do not enter the working data that way.
			var initialNames = outputData.CurrentData.Keys.ToArray();
			var flow = FlowEngine.GetFlow(toRun.ExecutionItemId);
			var startTime = DateTime.UtcNow;
			if(!flow.IsEnabledAllRules(new FlowStateData(outputData.CurrentData.Select(v => new DataPair(v.Key, v.Value)).ToArray()), keyDateForEffectiveCheck))
			{
				log.Info("not running rule {0} because it is not enabled or not valid per dates");
				if(includeExpiredDisabledMessages)
				{
					var failed = GetReturn(ruleSetConfigurationData, flow, null, false, (DateTime.UtcNow.Subtract(startTime)), "Is disabled or not in date range", toRun.Tags, toRun.Path);
					SetFlowType(flow, failed);
					failed.RuleType = RulesSetRuleType.TruthTable;
					outputData.Results.Add(failed);
				}
				return allRunning;
			}
			try
			{
				FlowStateData startdata = new FlowStateData();
				foreach (var name in outputData.CurrentData.Keys)
				{
					startdata[name] = outputData.CurrentData[name];
				}
				if(toRun.FlowConstantParameters != null)
				{
					Array.ForEach(toRun.FlowConstantParameters, d => { startdata[d.Name] = d.OutputValue; });
				}
				if(flow.GetFlowBehavior() is FlowSetTemplateFlowBehavior ||flow.GetFlowBehavior() is FlowSetFlowBehavior)
				{
					var output = FlowEngine.Start(flow, startdata, false, Guid.NewGuid().ToString());
					var lastInst = output.GetLastInstruction();
					// Any last instruction other than completion throws, and is then recorded as
					// an error return or rethrown by the handler below.
					if (lastInst is FlowCompletedInstruction)
					{
						var cmp = lastInst as FlowCompletedInstruction;
						if (output.LastFlowStateData != null)
						{
							// Null values from the final state are skipped, so a flow cannot clear
							// an existing value this way.
							foreach (var name in initialNames)
							{
								var val = output.LastFlowStateData[name];
								if (val != null)
								{
									outputData.CurrentData[name] = val;
								}
							}
						}
						if (cmp.ResultData != null && cmp.ResultData.Length != 0)
						{
							// The evaluation result is the output named "ResultData"; change-data
							// flows record no return here, and a missing "ResultData" records an
							// empty one.
							var outputRes = cmp.ResultData.FirstOrDefault(rd => rd.Name == "ResultData");
							if(!(flow.GetFlowBehavior() is FlowSetChangeDataFlowBehavior) && !(flow.GetFlowBehavior() is FlowSetTemplateChangeDataFlowBehavior))
							{
								if(outputRes == null)
								{
									var empty = GetReturn(ruleSetConfigurationData, flow, null, true, (DateTime.UtcNow.Subtract(startTime)), null, toRun.Tags, toRun.Path);
									SetFlowType(flow, empty);
									outputData.Results.Add(empty);
								}else
								{
									var val = GetReturn(ruleSetConfigurationData, flow, outputRes.OutputValue, true, (DateTime.UtcNow.Subtract(startTime)), null, toRun.Tags, toRun.Path);
									SetFlowType(flow, val);
									outputData.Results.Add(val);
									// Example: under StopOnFirstTrue a flow whose "ResultData" is
									// boolean true stops the subset.
									bool? outputBool = val.Value as bool?;
									if(outputBool.HasValue)
									{
										if (outputBool.Value && logicalRuleSetRunMode == FlowSetRunMode.StopOnFirstTrue)
										{
											allRunning = false;
										}
										else if (outputBool.Value == false && logicalRuleSetRunMode == FlowSetRunMode.StopOnFirstFalse)
										{
											allRunning = false;
										}
									}
								}
							}	
						}
						// Passthrough flows also push every other non-null output into
						// CurrentData, adding new keys as well as overwriting existing ones.
						if ((flow.GetFlowBehavior() is FlowSetPassthroughTemplateFlowBehavior || flow.GetFlowBehavior() is FlowSetPassthroughFlowBehavior) && cmp.ResultData != null)
						{
							foreach (var pair in cmp.ResultData)
							{
								if(pair.Name != "ResultData" && pair.OutputValue != null)
								{
									outputData.CurrentData[pair.Name] = pair.OutputValue;
								}
							}
						}
					}else
					{
						throw new Exception("rule " + flow.Name + " did not return data to match the rule/rule set");
					}
				}
				
			}
			catch (Exception ex)
			{
				if (abortOnException)
				{
					throw;
				}
				var rt = GetReturn(ruleSetConfigurationData, flow, null, true, (DateTime.UtcNow.Subtract(startTime)), ex.ToString(), toRun.Tags, toRun.Path);
				SetFlowType(flow, rt);
				outputData.Results.Add(rt);
			}
			return allRunning;
		}


		/// <summary>
		/// Reruns a stored rule set result. If the top flow is gone or the stored step is no longer
		/// current, the record is cleared of its intercepted state and saved; otherwise the set
		/// reruns with outcome resolution and completion, updating the same record.
		/// </summary>
		public static void RunRuleSetForItem(RuleSetResultData ruleSetResultData)
		{
			var topEngine = FlowEngine.GetTopFlowTrackingData(ruleSetResultData.GetStartData().FlowTrackingID);
			if(topEngine == null)
			{
				ruleSetResultData.IsInterceptedState = false;
				ruleSetResultData.Store();
				return;
			}
			var validStep = topEngine.GetCurrentSteps().FirstOrDefault(s => s.StepTrackingId == ruleSetResultData.StepTrackingId);
			if(validStep == null)
			{
				ruleSetResultData.IsInterceptedState = false;
				ruleSetResultData.Store();
				return;
			}

			Dictionary<string, object> allvalues;
			string path = null;
			RunRuleSet(ruleSetResultData.RuleSetId, false, ruleSetResultData.GetStartData(), out allvalues, out path, ruleSetResultData, true);
		}

		/// <summary>
		/// Types a flow return by behavior; anything not change-data or passthrough counts as an
		/// evaluation flow.
		/// </summary>
		private static void SetFlowType(Flow flow, AbstractFlowSetReturn rv)
		{
			if(flow.GetFlowBehavior() is FlowSetChangeDataFlowBehavior || flow.GetFlowBehavior() is FlowSetTemplateChangeDataFlowBehavior)
			{
				rv.RuleType = RulesSetRuleType.ChangeDataFlow;
			}else if(flow.GetFlowBehavior() is FlowSetPassthroughTemplateFlowBehavior || flow.GetFlowBehavior() is FlowSetPassthroughFlowBehavior)
			{
				rv.RuleType = RulesSetRuleType.PassThroughFlow;
			}else
			{
				rv.RuleType = RulesSetRuleType.EvaluationFlow;
			}
		}

		/// <summary>
		/// Types a rule return by behavior; a rule matching none of these keeps whatever RuleType
		/// the return already had.
		/// </summary>
		private static void SetRuleType(Rule flow, AbstractFlowSetReturn rv)
		{
			if(flow.GetRuleBehavior() is FlowSetInterceptorRule || flow.GetRuleBehavior() is FlowSetTemplateInterceptRule)
			{
				rv.RuleType = RulesSetRuleType.InterceptRule;
			}else if(flow.GetRuleBehavior() is FlowSetActionRuleBehavior || flow.GetRuleBehavior() is FlowSetTemplateActionRuleBehavior)
			{
				rv.RuleType = RulesSetRuleType.ActionRule;
			}else if(flow.GetRuleBehavior() is FlowSetDataReturnRuleBehavior || flow.GetRuleBehavior() is FlowSetTemplateDataReturnRuleBehavior)
			{
				rv.RuleType = RulesSetRuleType.EvaluationRule;
			}
		}
	}
}
