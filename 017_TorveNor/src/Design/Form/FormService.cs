/*
 * Handles the server calls behind form screens. It starts flows that show forms and returns the
 * data a paused form step needs. It takes a submitted outcome back into the flow engine and
 * answers per-control requests (rules, files, images, grids, CSV editors, sub-dialog flows)
 * against a live form session. Form sessions are FormSessionInfo objects in a process-wide cache
 * keyed by session id, and GetFormSessionInfo is the one lookup: it falls back to the shared
 * "FormSessions" store and refreshes LastTouch. A sweeper job queued by Initialize drops sessions
 * idle for fifteen minutes, and RemoveFormSession flags a session inactive, then finishes the
 * removal in a job two seconds later. ProcessForm locks the step's run data, converts client
 * values to server values, calls FlowEngine.Done and returns the next instruction, setting and
 * resetting thread-level flags around the call.
 */
using CyroTec.Data.DataStore;
using TorveNor;
using TorveNor.ComponentData;
using TorveNor.CoreUtilities;
using TorveNor.Data.ORMapper;
using TorveNor.Data.DataTypes;
using TorveNor.Design;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Service.Debugging;
using TorveNor.Design.Flow.Service.Debugging.DebugData;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.Design.Form;
using TorveNor.Design.Form.RuleHandlers;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.Image;
using TorveNor.ServiceLayer.Services.Document;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Statistics;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Services.Assignments;
using System.IO;
using Welnotec.Components;
using Welnotec.Designers.Flows.Executioner;
using System.Net.Mime;
using System.Collections.Concurrent;
using System;
using TorveNor.Design.Flow.CoreSteps;
using System.Linq;
using System.Collections.Generic;
using System.Web;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services;
using System.IO.Compression;
using Newtonsoft.Json;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;
using Welnotec.Components;
using TorveNor.Design.Flow.Service.Execution;
using System.Reflection;
using TorveNor.Utilities.Data;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.ServiceLayer.Services.ClientEvents;
using TorveNor.Utilities.FrameworkUnitTests;
using TorveNor.Design.Form.ComponentData;
using TorveNor.ServiceLayer.Services.PeerCache;
using TorveNor.ServiceLayer.Services.Replay;
using TorveNor.ServiceLayer.Services.Portal;
using TorveNor.Utilities.Threading;
using NorbeTix.UI.Forms;
using System.Threading;
using TorveNor.Design.Flow.Service.Debugging.Events;

namespace TorveNor.Design.Form
{
	/// <summary>
	/// All session state lives in static fields, so every instance handed out through Instance
	/// shares the same form session cache and in-progress submission set; the only per-instance
	/// field is the log.
	/// </summary>
	[RegisterUser]
	[AutoRegisterService("FormService", typeof(IFormService))]
	[AddFlowSetupData]
	[RecordReplay]
	[HoldEvents]
	[LogCallStart]
	[LogCallEnd]
	[SetFormTimestampId]
	public sealed class FormService : AuthenticatedService, IFormService
	{
		/// <summary>
		/// Resolves the service through ServicesHolder, passing a factory that builds a new
		/// FormService; how often that factory runs is up to ServicesHolder.
		/// </summary>
		public static IFormService Instance
		{
			get
			{
				return ServicesHolder.GetService<IFormService>(
					()=>new FormService());
			}
		}

		/// <summary>
		/// Names of DataPairs read by StartFlowWithFormAndData; when the folder id, page name and
		/// execution context id are all present, earlier runs for that page are cancelled before
		/// the start and the new run is recorded after it.
		/// </summary>
		public static string FORM_PAGE_NAME = "PageName";
		public static string FORM_FOLDER_ID = "FolderId";
		/// <summary>
		/// Name under which the caller's client event session id is appended to the start data,
		/// unless the caller already passed a pair with this name.
		/// </summary>
		public static string FORM_CLIENT_SESSION = "__FORM_CLIENT_SESSION_ID__";
		public static string FLOW_EXECUTION_CONTEXTID = "__FLOW_EXECUTION_CONTEXTID__";
		
		/// <summary>
		/// Set by ProcessForm for the length of one submission and cleared in its inner finally;
		/// being thread-static, each request thread sees only the ids of the form it is itself
		/// processing.
		/// </summary>
		[ThreadStatic]
		internal static string CurrentFlowTrackingId;
		[ThreadStatic]
		internal static string CurrentStepTrackingId;
		/// <summary>
		/// Holds keys of the form "flowTrackingId|stepTrackingId" for submissions in progress on
		/// this server, across all threads; ProcessForm refuses a second submission whose key is
		/// already present.
		/// </summary>
		private static ConcurrentDictionary<string, string> currentlyProcessing = new ConcurrentDictionary<string, string>();

		private Log log = new Log("Forms");

		/// <summary>
		/// Periodic sweeper for the form session cache: each run removes sessions whose LastTouch
		/// is more than fifteen minutes old, then queues itself again 120 seconds later. The
		/// re-queue sits in finally, so an exception during a sweep does not end the cycle.
		/// </summary>
		private class CleanFormSessionInfoThreadJob : IThreadJob
		{
			public string Id
			{
				get { return "Clean Stale FormSessionInfos"; }
			}

			public void Run()
			{
				try
				{
					// RemoveFormSession only flags the session here and changes the cache in a job
					// queued two seconds later, so this enumeration is not disturbed by the
					// removals it triggers.
					foreach (KeyValuePair<string, FormSessionInfo> pair in FormService.GetFormInfoCache())
					{
						// Example: a session last touched at 09:00 qualifies once FastNow passes
						// 09:15. Any GetFormSessionInfo call, including the one in KeepFormAlive,
						// moves LastTouch forward, so forms that keep talking to the server are
						// not swept.
						if (pair.Value.LastTouch.AddMinutes(15) < DateUtilities.FastNow())
						{
							RemoveFormSession(pair.Key);
						}
					}
				}
				finally
				{
					ThreadJobService.AddToPriorityQueue(DateUtilities.Now().AddSeconds(120), this);
				}
			}
		}

		/// <summary>
		/// Process-wide cache of live form sessions keyed by FormSessionInfoID; always read through
		/// GetFormInfoCache, which creates it on first use.
		/// </summary>
		private static SyncDictionary<string, FormSessionInfo> formInfoCache;
		internal static SyncDictionary<string, FormSessionInfo> GetFormInfoCache()
		{
			if (formInfoCache == null)
			{
				formInfoCache = new SyncDictionary<string, FormSessionInfo>();
			}

			return formInfoCache;
		}

		public FormService()
		{

		}

		/// <summary>
		/// Queues the first sweep two minutes out; the job reschedules itself from then on, so each
		/// call to this method starts another independent sweep cycle.
		/// </summary>
		public void Initialize()
		{
			ThreadJobService.AddToPriorityQueue(DateUtilities.Now().AddSeconds(120), new CleanFormSessionInfoThreadJob());
		}

		#region form execution

		/// <summary>
		/// Marks the calling thread as a foreground instruction thread before the start, then
		/// returns whatever instruction FlowExecutionService produces for the new flow (often the
		/// first form to show).
		/// </summary>
		public FlowExecutionStateInstruction StartFlowWithForm(AbstractUserContext userContext, string flowID)
		{
			// this is imporatant because the UI will call this thread to wait
			InstructionStack.IsBackground = false;
			return FlowExecutionService.Instance.StartFlow(userContext, flowID);				
		}

		/// <summary>
		/// Starts a flow with input data. When the data carries a folder id, page name and
		/// execution context id, prior runs for that page in this client session are cancelled
		/// before the start and the new run's tracking id is recorded after it.
		/// </summary>
		public FlowExecutionStateInstruction StartFlowWithFormAndData(AbstractUserContext userContext, string flowID, DataPair[] data)
		{
			// check to see if we're in studio
			if (data?.FirstOrDefault(d => d.Name == FORM_FOLDER_ID) != null &&
				data?.FirstOrDefault(d => d.Name == FORM_PAGE_NAME) != null &&
				data?.FirstOrDefault(d => d.Name == FLOW_EXECUTION_CONTEXTID) != null)
			{
				// All three values are read from OutputValue with an "as string" cast, so a
				// non-string value reaches CancelPriorExecutions as null.
				FlowEngine.CancelPriorExecutions(
					userContext.ClientEventSessionId,
					flowID,
					data.FirstOrDefault(d => d.Name == FORM_FOLDER_ID)?.OutputValue as string,
					data.FirstOrDefault(d => d.Name == FORM_PAGE_NAME)?.OutputValue as string,
					data.FirstOrDefault(d => d.Name == FLOW_EXECUTION_CONTEXTID)?.OutputValue as string);
			}

			// The client event session id is added only when the context has one and the caller
			// did not already pass that pair, so a caller-supplied value wins. A null data array
			// becomes a one-element array here.
			if (userContext.ClientEventSessionId != null && 
			    data?.FirstOrDefault(d => d.Name == FORM_CLIENT_SESSION) == null)
			{
				//set the client session event session id
				data = (data ?? new DataPair[0]).Concat(new DataPair[]
				{
					new DataPair(FORM_CLIENT_SESSION, userContext.ClientEventSessionId)
				}).ToArray();
			}
			
			// this is imporatant because the UI will call this thread to wait
			InstructionStack.IsBackground = false;
			// The returned instruction may be null; in that case RecordPriorExecution below
			// receives a null flow tracking id.
			FlowExecutionStateInstruction instruction = FlowExecutionService.Instance.StartFlowWithData(userContext, flowID, data);

			// in studio, remember this run so the next start for the same page cancels it
			if (data?.FirstOrDefault(d => d.Name == FORM_FOLDER_ID) != null &&
				data?.FirstOrDefault(d => d.Name == FORM_PAGE_NAME) != null &&
				data?.FirstOrDefault(d => d.Name == FLOW_EXECUTION_CONTEXTID) != null)
			{
				FlowEngine.RecordPriorExecution(
					userContext.ClientEventSessionId,
					flowID,
					data.FirstOrDefault(d => d.Name == FORM_FOLDER_ID)?.OutputValue as string,
					data.FirstOrDefault(d => d.Name == FORM_PAGE_NAME)?.OutputValue as string,
					data.FirstOrDefault(d => d.Name == FLOW_EXECUTION_CONTEXTID)?.OutputValue as string,
					instruction?.FlowTrackingId);
			}
			return instruction;
		}

		/// <summary>
		/// Returns the values a paused form step started with. A pending instruction on the
		/// InstructionStack that carries its own FormData is returned as is. Otherwise each
		/// StepStartData pair is copied into a new DataPair, AbstractDataReference values are
		/// resolved through GetValue, and with the flag set each value goes through
		/// ConvertToClientData. GetFormData passes true;
		/// ConvertInstructionToNextFormInSessionInstruction passes false.
		/// </summary>
		private DataPair[] GetFormDataInternal(string flowTrackingId, string stepTrackingId, bool convertStepStartDataToClientData)
		{
			FlowExecutionStateInstruction instruction = InstructionStack.GetInstructionsById(flowTrackingId, stepTrackingId);
			if (instruction != null && instruction is IFormInstructionWithData)
				return (instruction as IFormInstructionWithData).FormData;

			// Throws LoggedException when the flow or step is still missing after a reload of the
			// engine.
			RunningStepData runData = GetRunningStepDataForFormRunData(flowTrackingId, stepTrackingId);

			List<DataPair> dataPairs = new List<DataPair>();
			foreach (DataPair dp in runData.StepStartData)
			{
				DataPair newPair = new DataPair(dp.Name, dp.OutputValue);
				// if it is an AbstractDataReference, call GetValue() to get the actual value
				if (newPair.OutputValue is AbstractDataReference)
					newPair.OutputValue = (newPair.OutputValue as AbstractDataReference).GetValue();
				
				if (convertStepStartDataToClientData)
				{
					newPair.OutputValue = ConvertToClientData(newPair.OutputValue);
				}
				
				dataPairs.Add(newPair);
			}

			return dataPairs.ToArray();
		}

		/// <summary>
		/// Finds a step's run data in up to two tries. Empty ids throw ArgumentNullException. A
		/// missing flow or step on the first try raises FlowDataNotFoundException, which is caught:
		/// the engine for the top-level flow is cleared and async-local state reset, then the
		/// lookup is repeated, and a miss on that second try throws LoggedException naming the id.
		/// </summary>
		private static RunningStepData GetRunningStepDataForFormRunData(string flowTrackingId, string stepTrackingId)
		{
			RunningStepData runData;
			try
			{
				if (string.IsNullOrEmpty(flowTrackingId))
					throw new ArgumentNullException(nameof(flowTrackingId));
				if (string.IsNullOrEmpty(stepTrackingId))
					throw new ArgumentNullException(nameof(stepTrackingId));

				PrimaryFlowTrackingData topTrackingData = FlowEngine.GetTopFlowTrackingData(flowTrackingId);
				if (topTrackingData == null)
				{
					throw new FlowDataNotFoundException();
				}

				runData = topTrackingData.GetFlowStepRunData(stepTrackingId, false);
				if (runData == null)
					throw new FlowDataNotFoundException($"FlowStepData not found with stepTrackingId={stepTrackingId}");
			}
			catch (FlowDataNotFoundException)
			{
				// if the flow data is no longer in the store, clear it from the engine and try again.
				FlowEngine.ClearEngine(FlowEngine.GetTopFlowTrackingId(flowTrackingId), true);
				AsyncLocalManager.Clear();

				PrimaryFlowTrackingData topTrackingData =  FlowEngine.GetTopFlowTrackingData(flowTrackingId);
				if (topTrackingData == null)
				{
					throw new LoggedException($"flow not found with flowTrackingId={flowTrackingId}");
				}

				runData = topTrackingData.GetFlowStepRunData(stepTrackingId, false);
				if (runData == null)
					throw new LoggedException($"FlowStepData not found with stepTrackingId={stepTrackingId}");
			}

			return runData;
		}

		/// <summary>
		/// UI-facing variant: every value is converted to its client form before it is returned.
		/// </summary>
		public DataPair[] GetFormData(AbstractUserContext userContext, string flowTrackingId, string stepTrackingId)
		{
			return GetFormDataInternal(flowTrackingId, stepTrackingId, true);
		}

		/// <summary>
		/// Called by the UI to process a form.
		/// </summary>
		/// <param name="flowTrackingId"></param>
		/// <param name="stepTrackingId"></param>
		/// <param name="resultName"></param>
		/// <param name="resultData"></param>
		/// <returns></returns>
		public FlowExecutionStateInstruction ProcessForm(AbstractUserContext userContext, string flowTrackingId, string stepTrackingId, 
			string resultName, DataPair[] resultData)
		{
			// Takes a submitted outcome for a paused form step and advances the flow, returning
			// the next instruction (another form or the end of the flow). ExpectingResult is set
			// first and reset in the outermost finally, so it is false again even when the
			// duplicate check or argument validation throws.
			InstructionStack.ExpectingResult = true;
			// this is imporatant because the UI will call this thread to wait
			InstructionStack.IsBackground = false;
			try
			{
				// prevent the same form from being processed twice.
				string removeValue = null;
				// Example: flow "F1" and step "S3" give the key "F1|S3"; a second call for the
				// same pair while the first is still running fails TryAdd and throws "Currently
				// Processing Form".
				string thisFlowStep = flowTrackingId + "|" + stepTrackingId;
				if (!currentlyProcessing.TryAdd(thisFlowStep, removeValue))
				{
					throw new LoggedException("Currently Processing Form");
				}
				currentlyProcessing.TryAdd(thisFlowStep, thisFlowStep);

				try
				{
					// These checks run after the key is registered, so a failing check still
					// reaches the inner finally that removes the key again.
					if (String.IsNullOrEmpty(flowTrackingId))
						throw new ArgumentException("flowTrackingId cannot be null nor empty", nameof(flowTrackingId));
					if (String.IsNullOrEmpty(stepTrackingId))
						throw new ArgumentException("stepTrackingId cannot be null nor empty", nameof(stepTrackingId));
					if (resultName == null)
						throw new ArgumentNullException(nameof(resultName));
					if (resultData == null)
						throw new ArgumentNullException(nameof(resultData));

					RunningStepData stepData = null;
					// Set before the lookup and engine call so code running inside this submission
					// can read which flow and step are being processed; both are cleared in the
					// inner finally.
					CurrentFlowTrackingId = flowTrackingId;
					CurrentStepTrackingId = stepTrackingId;

					// Any lookup failure, including the LoggedException from the retry, is
					// rewrapped as a BusinessRuleException with the original as its inner
					// exception.
					try
					{
						stepData = GetRunningStepDataForFormRunData(flowTrackingId, stepTrackingId);
					}
					catch (Exception ex)
					{
						throw new BusinessRuleException("Invalid Flow or Step Tracking ID: Could not process form.  Possibly form is no longer assigned.", ex);
					}
					if (stepData == null)
						throw new BusinessRuleException("No Flow Data.  Invalid Flow or Step Tracking ID: Could not process form.  Possibly form is no longer assigned.");

					// lock the step, this way only one request will run through at a time even if the user somehow manages
					// to hit submit twice.
					lock (stepData)
					{
						try
						{
							if (stepData.Result != null)
							{
								// We are in the case where the form has been submitted before and it is being resubmitted.
								// We do not want to error in this case but we do wanrt to save the form data in case it is
								// different.  So clear the old result and let it be processed below.

								// Make sure form is in fact still current.
								AbstractFlowTrackingData flowData = FlowEngine.GetFlowTrackingData(flowTrackingId);
								// The step counts as current when the top-level flow reports no
								// current steps at all, or when its current steps include this
								// step tracking id; only a non-empty list that lacks it rejects
								// the resubmission.
								if (flowData.GetTopTrackingData().GetCurrentSteps().Length != 0 && flowData.GetTopTrackingData().GetCurrentSteps().FirstOrDefault(s => s.StepTrackingId == stepTrackingId) == null)
									throw new LoggedException("Form Being Processed Is Not A Current Step");

								stepData.Result = null;
								// An exception result left on the flow by the earlier run is
								// cleared as well, so the resubmitted result is handled as a
								// normal outcome.
								if (flowData.Result is ExceptionResult)
									flowData.Result = null;
							}

							// Captured from the run data before the engine runs; this is the id
							// passed to Done and StepBack and written in the debug log lines.
							string originalStepTrackingId = stepData.StepTrackingId;

							if (ClientStatisticsSettings.Instance.FormRunSummary)
								RecordStatThreadJob.FormRunSummary++;

							FlowStep flowStep = stepData.GetFlowStep(false);
							if (ClientStatisticsSettings.Instance.FormRun)
								ClientStatisticService.QueueClientStats(UserContextHolder.GetRootUserContext(), new ClientStatistic()
								{
									ActionName = "Run Form",
									DateTime = DateUtilities.Now(),
									ApplicationName = flowStep?.Name,
									EmailAddress = UserContextHolder.GetRootUserContext()?.GetAccount().EmailAddress,
									SessionId = UserContextHolder.GetRootUserContext()?.SessionId,
									UserId = UserContextHolder.GetRootUserContext()?.GetAccount()?.AccountID,
									SectionName = stepData.GetFlowStep(false).Name
								});
							// Adding "Mobile - " if the display type is mobile but only if mobile form is set.
							if (flowStep.WrappedStep is BaseFormStep && userContext.DisplayType == DisplayType.HtmlMobile && (flowStep.WrappedStep as BaseFormStep).MobileFormId != null)
								resultName = "Mobile - " + resultName;
							if (flowStep.WrappedStep is BaseFormStep && userContext.DisplayType == DisplayType.HtmlTablet && (flowStep.WrappedStep as BaseFormStep).TabletFormId != null)
								resultName = "Tablet - " + resultName;

							// Dotted result names such as "Order.Total" are written into parent
							// objects here; those objects are added to the ResultData after the
							// plain pairs.
							DataPair[] complexData = MapDataIntoComplexStructure(flowStep, stepData, resultData);

							// check if outcome accepts IList
							OutcomeScenarioData outcomeScenarioData = (flowStep.OutcomeScenarios ?? Array.Empty<OutcomeScenarioData>()).FirstOrDefault(os => os != null && os.ExitPointName == resultName);
							if (outcomeScenarioData != null && outcomeScenarioData.OutputData != null && outcomeScenarioData.OutputData.Length > 0)
							{
								foreach (DataDescription outcomeData in outcomeScenarioData.OutputData.Where(od => od != null && od.IsList))
								{
									DataPair resultDataPair = resultData.FirstOrDefault(dp => dp != null && dp.Name == outcomeData.Name);
									if (resultDataPair == null || resultDataPair.OutputValue == null)
									{
										var value = DataUtilities.CreateInstance(outcomeData.Type, true);
										if (resultDataPair == null)
											resultData = resultData.Concat(new DataPair[] {new DataPair(outcomeData.Name, value)})
												.ToArray();
										else resultDataPair.OutputValue = value;
									}
								}
							}
							// Steps with their own outcome handling receive the raw resultData,
							// without client-to-server conversion and without the complex objects
							// built above; this flow's engine is made current before the call.
							if (flowStep != null && flowStep.WrappedStep is IAsyncStepWithCustomOutcomeHandling)
							{
								FlowEngine.CurrentEngine = FlowEngine.GetEngine(flowTrackingId, true);
								((IAsyncStepWithCustomOutcomeHandling) flowStep.WrappedStep).HandleCustomOutcome(stepData,
									resultName, resultData);
							}
							else
							{
								// The ResultData is filled in two passes: first each submitted
								// pair converted to its server value, then the complex parent
								// objects from MapDataIntoComplexStructure.
								ResultData fullResultObject = new ResultData(resultName);

								// convert the given data values from their client types into their server types
								if (resultData != null && resultData.Length > 0)
								{
									foreach (DataPair pair in resultData)
									{
										fullResultObject.Add(pair.Name, ConvertFromClientData(pair.OutputValue));
									}
								}
								
								// add the complex name values.
								if (complexData != null)
								{
									foreach (DataPair dp in complexData)
									{
										fullResultObject.Add(dp.Name,
											dp.OutputValue);
									}
								}

								// Any outcome name ending in GO_TO_PRIOR_STEP, including a
								// prefixed one such as "Mobile - ...GO_TO_PRIOR_STEP", rewinds the
								// flow to the previous form step instead of completing this step.
								if (!String.IsNullOrEmpty(resultName) && resultName.EndsWith("GO_TO_PRIOR_STEP"))
								{
									log.Debug($"going back from FlowTrackingId : {flowTrackingId}, FlowStepTrackingId : {originalStepTrackingId}");
									StepBack(flowTrackingId, originalStepTrackingId, fullResultObject);
								}
								else
								{
									log.Debug($"running flow in InSession mode. FlowTrackingId : {flowTrackingId}, FlowStepTrackingId : {originalStepTrackingId}");

									// The flow's own engine is made current for the Done call, and
									// whichever engine was current before is restored in finally,
									// even when Done throws.
									FlowEngine runningEngine = FlowEngine.GetEngine(flowTrackingId, true);
									FlowEngine currentEngine = FlowEngine.GetCurrentEngine(false);
									try
									{
										FlowEngine.CurrentEngine = runningEngine;
										runningEngine.Done(flowTrackingId, originalStepTrackingId, fullResultObject);
									}
									finally
									{
										FlowEngine.CurrentEngine = currentEngine;
									}
								}
							}
							
							// The pending instruction for this step is taken off the
							// InstructionStack. Its form session is removed as completed when it
							// names one; otherwise every cached session on this flow and step is
							// removed.
							FlowExecutionStateInstruction results = InstructionStack.RemoveInstructionById(flowTrackingId, stepTrackingId);
							if (results is IFormSessionInfoBasedInstruction && (results as IFormSessionInfoBasedInstruction).FormSessionId != null)
								RemoveFormSession((results as IFormSessionInfoBasedInstruction).FormSessionId, true);
							else
								RemoveFormSessionForFlowStep(flowTrackingId, stepTrackingId, true);

							log.Debug("flow stopped. Evaluating flow for state instruction");

							// now, evaluate to see what the flow wants us to do.  It will either be a redirect (end of flow) or
							// another form.
							FlowExecutionStateInstruction flowInstr = FlowEngine.GetInstructionForCurrentUser(flowTrackingId);

							log.Debug($"instruction = '{flowInstr}'");

							return flowInstr;
						}
						catch (Exception ex)
						{
							// Any failure inside the locked block is logged and returned to the UI
							// as an ExceptionResultInstruction instead of being thrown; failures
							// from the checks and lookup before the lock still propagate to the
							// caller.
							log.Warn(ex, "Error processing form");

							// When the flow is being debugged, the exception is also recorded in
							// its debug data; errors while doing that are swallowed, so the UI
							// still receives the original exception.
							try
							{
								string debugId = FlowEngine.GetFlowTrackingData(flowTrackingId).DebuggingId;
								if (!string.IsNullOrWhiteSpace(debugId))
								{ 
									FlowDebugData debugFlowData = DebugDataStorage.Retrieve(debugId, false) as FlowDebugData;
									if (debugFlowData != null)
									{
										debugFlowData.AddLegacyException(new ExceptionEvent(flowTrackingId, stepData.FlowStepId, ex.Message, ex.GetType().Name, ex.StackTrace));
									}
								}
							}
							catch { }

							return new ExceptionResultInstruction(flowTrackingId, stepTrackingId, ex);
						}
					}
				}
				finally
				{
					// Runs on every exit path, so the thread-static ids and the
					// duplicate-submission key never outlive this call.
					CurrentFlowTrackingId = null;
					CurrentStepTrackingId = null;
					currentlyProcessing.TryRemove(thisFlowStep, out removeValue);
				}
			}
			finally
			{
				InstructionStack.ExpectingResult = false;
			}
		}

		/// <summary>
		/// Turns dotted result names into values set on parent objects. The part before the first
		/// dot picks the parent: one already built in this call, else a non-null StepStartData
		/// value with that name, else a new instance made from the step's InputData description.
		/// Pairs whose parent cannot be found are skipped. Returns null when resultData is null or
		/// has no dotted names.
		/// </summary>
		private DataPair[] MapDataIntoComplexStructure(FlowStep step, RunningStepData runData, DataPair[] resultData )
		{
			if (resultData == null)
				return null;

			// get the result datapairs that are complex
			DataPair[] complexPairs = resultData.Where(rd => rd.Name.Contains(".")).ToArray();

			// iterate through the complex values in the result data.
			List<DataPair> newData = null;
			foreach (DataPair complexPair in complexPairs)
			{
				// splice out the firstPart of the expression
				string firstPart = complexPair.Name.Split('.').FirstOrDefault();
				if (newData == null)
					newData = new List<DataPair>();

				// try to locate it in the new data collection
				DataPair complexTarget = newData.FirstOrDefault(d => d.Name == firstPart);

				// if not in the new data, try to find it in the original data.
				if (complexTarget == null)
				{
					if (runData.StepStartData != null)
					{
						// The DataPair found in StepStartData is added to newData itself, not a
						// copy, and SetValue below writes into its OutputValue.
						complexTarget = runData.StepStartData.FirstOrDefault(d => d.Name == firstPart);
						if (complexTarget == null || complexTarget.OutputValue == null)
							complexTarget = null;
						else
							newData.Add(complexTarget);
					}
				}

				// if we still don't have it, look in the step's inputdata description.
				if (complexTarget == null)
				{
					if (step.InputData != null)
					{
						DataDescription desc = step.InputData.FirstOrDefault(d => d.Name == firstPart);
						if (desc != null)
						{
							complexTarget = new DataPair(firstPart,
								DataUtilities.CreateInstance(desc.Type, desc.IsList));
							newData.Add(complexTarget);
						}
					}
				}

				// if we found the target complex object
				if (complexTarget != null)
				{
					// if the form control has submitted a DynamicObject, Convert DynamicObject to DecisionsType to make it understandable by the framework.
					if (complexPair.OutputValue != null)
					{
						// Only values whose runtime type is exactly DynamicObject, or an array
						// whose element type is exactly DynamicObject, are converted; any other
						// value is set as submitted.
						if (complexPair.OutputValue.GetType() == typeof(DynamicObject) || (complexPair.OutputValue.GetType().IsArray && complexPair.OutputValue.GetType().GetElementType() == typeof(DynamicObject)))
						{
							complexPair.OutputValue = ConvertFromClientData(complexPair.OutputValue);
						}
					}

					// populate the output value on the target empty label with the output value of proper name.
					DataUtilities.SetValue(complexTarget.OutputValue,
						complexPair.Name.Substring(firstPart.Length + 1), complexPair.OutputValue);
				}

			}

			return newData?.ToArray();
		}
		
		/// <summary>
		/// Asks the engine for the instruction the current user should see for that flow; the
		/// userContext argument is not passed on.
		/// </summary>
		public FlowExecutionStateInstruction GetCurrentInstructions(AbstractUserContext userContext, string flowTrackingId)
		{
			return FlowEngine.GetInstructionForCurrentUser(flowTrackingId);
		}

		/// <summary>
		/// Saves the form the flow is paused on as a restore point assigned to the calling user.
		/// </summary>
		public void SaveInProcessFormSession(AbstractUserContext userContext, string flowTrackingId, string notes)
		{
			// Assigns the restore point to the caller's own account, identified by AccountID.
			SaveAndAssignInProcessFormSession(userContext, flowTrackingId, userContext.GetAccount().AccountID, UserIdentifierType.AccountID, notes);
		}

		/// <summary>
		/// Saves the form the flow is paused on as a restore point and assigns it to the given user.
		/// </summary>
		public void SaveAndAssignInProcessFormSession(AbstractUserContext userContext, string flowTrackingId, string userIdentifer, UserIdentifierType userIDType, string notes)
		{
			// The flow must be handing the user an instruction that carries a step tracking id,
			// and that step must wrap a BaseAssignmentStep; a miss on either gives the same
			// BusinessRuleException.
			FlowExecutionStateInstruction instruction = FlowEngine.GetInstructionForCurrentUser(flowTrackingId);
			IFormInstructionWithStepTrackingId withStepTrackingId = instruction as IFormInstructionWithStepTrackingId;
			if (withStepTrackingId == null)
				throw new BusinessRuleException("The flow is not paused on a form.");

			RunningStepData stepData = FlowEngine.GetFlowTrackingData(flowTrackingId)?.GetFlowStepRunData(withStepTrackingId.StepTrackingId, false);
			BaseAssignmentStep step = stepData?.GetFlowStep(false)?.WrappedStep as BaseAssignmentStep;
			if (step == null)
				throw new BusinessRuleException("The flow is not paused on a form.");

			// The restore point expires when the flow ends. It is saved before the user link is
			// added, and both calls go by its AssignmentId.
			Assignment assignment = step.CreateRestorePointAssignment(instruction, null, AutoExpireType.EndFlow);
			assignment.Notes = notes;
			AssignmentService.Instance.Save(userContext, assignment);
			AssignmentService.Instance.AddAssignmentForUser(userContext, assignment.AssignmentId, userIdentifer, userIDType);

			// The assignment id is kept in the step custom data so the assignment is cleaned up
			// when the step goes on.
			FormWrapperStepData customData = stepData.GetStepCustomData<FormWrapperStepData>() ?? new FormWrapperStepData();
			customData.AssignmentId = assignment.AssignmentId;
			stepData.SetStepCustomData(customData);
			FlowEngine.GetEngine(flowTrackingId, true).StoreFlow(true);
		}

		/// <summary>
		/// Hands the form the flow is paused on to the given user as an assignment.
		/// </summary>
		public void AssignForm(AbstractUserContext userContext, string flowTrackingId, string userIdentifer, UserIdentifierType userIDType, string notes)
		{
			// Same behaviour as SaveAndAssignInProcessFormSession; this method adds nothing of its
			// own.
			SaveAndAssignInProcessFormSession(userContext, flowTrackingId, userIdentifer, userIDType, notes);
		}
		
		/// <summary>
		/// Not ready for use
		/// </summary>
		/// <param name="userContext"></param>
		/// <param name="flowId"></param>
		/// <returns></returns>
		public string[] GetOfflineFormSurfacesForFlow(AbstractUserContext userContext, string flowId)
		{
			// Starts the flow with no input to get the surface JSON of its first form, then
			// cancels the run. The cast requires the first instruction to be a
			// BaseFormInSessionInstruction. A missing session id only logs a warning and returns
			// an empty array, and any exception is logged and rethrown.
			try
			{
				FlowExecutionStateInstruction instruction = FlowEngine.Start(flowId, new DataPair[0]);

				string strFlowTrackingID = instruction.FlowTrackingId;
				string sessionFormID = ((BaseFormInSessionInstruction)instruction).FormSessionId ?? string.Empty;
				if (String.IsNullOrEmpty(sessionFormID))
				{
					LogConstants.SERVICE_LAYER.Warn("First flow step was not a form step " + flowId);
					return new string[] { };
				}
				
				string json = GetFormSessionSurfaceJson(userContext, sessionFormID);
				FlowEngine.CancelFlowExecution(strFlowTrackingID);
				return new string[] { json };
			}
			catch (Exception ex)
			{
				LogConstants.SERVICE_LAYER.Error(ex, $"Error running flow to get form {ex}");
				throw;
			}
		}

		public EventsReturn SubmitOfflineForms(AbstractUserContext userContext, String flowId, OfflineFormSubmission[] formSubmissions)
		{
			try
			{
				// Starts a fresh run of the flow and applies the first entry of formSubmissions to
				// its first form through SelectPath, with an empty rule list. An empty array
				// throws IndexOutOfRangeException, which is logged and rethrown.
				FlowExecutionStateInstruction instruction = FlowEngine.Start(flowId, new DataPair[0]);
				string sessionFormID = ((BaseFormInSessionInstruction)instruction).FormSessionId ?? string.Empty;
				if (String.IsNullOrEmpty(sessionFormID))
				{
					LogConstants.SERVICE_LAYER.Warn("First flow step was not a form step " + flowId);
					return null;
				}

				OfflineFormSubmission formSubmission = formSubmissions[0];
				string outcomeName = formSubmission.OutcomeName;
				
				RunRuleSessionInfo[] rulesToRun = new RunRuleSessionInfo[] { };
				DataPair[] controlsData = formSubmission.ControlsData;
				
				return SelectPath(userContext, sessionFormID, outcomeName, controlsData, rulesToRun);
			}
			catch (Exception ex)
			{
				LogConstants.SERVICE_LAYER.Error(ex, $"Error running flow to get form {ex}");
				throw;
			}
		}
		#endregion form execution

		internal static void ProcessStepInBackgroundAsync(AbstractUserContext userContext, string flowTrackingId, string stepTrackingId,
			string resultName, DataPair[] resultData, string unitTestId = null)
		{
			// Checks the same arguments as ProcessForm on the caller's thread, then queues
			// ProcessFormStepInBackground to run at once on another thread under the
			// "FORMS-BACKGROUND" name. The caller returns without waiting and never sees the
			// result or any error.
			if (String.IsNullOrEmpty(flowTrackingId))
				throw new ArgumentException("flowTrackingId cannot be null nor empty", nameof(flowTrackingId));
			if (String.IsNullOrEmpty(stepTrackingId))
				throw new ArgumentException("stepTrackingId cannot be null nor empty", nameof(stepTrackingId));
			if (resultName == null)
				throw new ArgumentNullException(nameof(resultName));
			if (resultData == null)
				throw new ArgumentNullException(nameof(resultData));

			// immediately create a thread job to run this off of another thread.
			ThreadJobService.AddToQueue(DateUtilities.Now(), new DefaultThreadJob( new SimpleDelegate(delegate
			{
			    InstructionStack.IsBackground = true; //special case to let background engines wait for a head of them to complete and hand out work
				// When a unit test id is given, that test's context is set again on the worker
				// thread, so the background run works in the same test context as the caller.
				if (!string.IsNullOrEmpty(unitTestId))
				{ //restore unit test context, if applicable
					var testContext = UnitTestController.GetContextById(unitTestId);
					if (testContext != null)
						UnitTestController.Context = testContext;
				}
                ProcessFormStepInBackground(userContext, flowTrackingId, stepTrackingId,
					resultName, resultData);
            })), "FORMS-BACKGROUND");
		}

		/// <summary>
		/// Completes a step on the current thread with no round trip to the UI. The user context is
		/// registered for the thread, each result value is converted to its server form into a
		/// dictionary (a later pair with the same name overwrites an earlier one), and the flow's
		/// engine is told the step is Done. Every exception is logged and swallowed.
		/// </summary>
		internal static void ProcessFormStepInBackground(AbstractUserContext userContext, string flowTrackingId, string stepTrackingId,
			string resultName, DataPair[] resultData)
		{
			InstructionStack.IsBackground = true;
			Thread.Yield(); // jump to back of thread queue, to minimize the impact on the UX thread

			// we don't want to send this back to the UI, instead do it asynchronously ourselves here.
			try
			{
				//make sure the thread is registered
				UserContextHolder.Register(userContext);
				try
				{
					Dictionary<string, object> resultDictionary = new Dictionary<string, object>();
					foreach (DataPair dataPair in resultData)
					{
						resultDictionary[dataPair.Name] = ConvertFromClientData(dataPair.OutputValue);
					}

					FlowEngine.GetEngine(flowTrackingId, true)
						.Done(flowTrackingId, stepTrackingId, new ResultData(resultName, resultDictionary));
				}
				finally
				{
					// Always unregistered, even when Done throws, so the thread does not keep this
					// user context.
					UserContextHolder.UnRegister(userContext, true);
				}
			}
			catch (Exception ex)
			{
				new Log("Flow Engine").Warn(ex, $"error running flow in background.  Tracking id: {flowTrackingId}");
			}
		}

		/// <summary>
		/// Rewinds a flow from an assignment step to the previous form step. The current step is
		/// completed with no results so its assignments are cleared, the previous step's saved flow
		/// state is cloned, the rewind result is mapped onto it when the step defines that outcome,
		/// then the flow is rolled back and the previous step is run again.
		/// </summary>
		private void StepBack(string flowTrackingID, string stepTrackingID, ResultData resultData)
		{
			try
			{
				// The value is discarded; this call only checks whether the run data can be
				// loaded. On a miss the engine is cleared and the load tried once more, and a
				// second miss is ignored so the lookups below decide.
				FlowEngine.GetEngine(flowTrackingID, true).GetTrackingDataForFlowID(flowTrackingID).GetFlowStepRunData(stepTrackingID, false);
			}
			catch (FlowDataNotFoundException)
			{
				//try to find the run data again in case the flow data is not in cache
				try
				{
					FlowEngine.ClearEngine(flowTrackingID, true);
					FlowEngine.GetEngine(flowTrackingID, true).GetTrackingDataForFlowID(flowTrackingID).GetFlowStepRunData(stepTrackingID, false);
				}
				catch (FlowDataNotFoundException)
				{
				}
			}
			
			FlowEngine engine = FlowEngine.GetEngine(flowTrackingID, true);
			FlowStep flowStep = engine.GetFlowStep(flowTrackingID, stepTrackingID);
			// check and make sure it is Assignment Step or Basic Form Step
			if (!(flowStep.WrappedStep is BaseAssignmentStep))
				throw new LoggedException("current step is not a step that can be starting point for a rollback");

			// remove all future instructions for this flow.
			InstructionStack.RemoveInstructionsForFlow(FlowEngine.GetTopFlowTrackingId(flowTrackingID));
			RunningStepData currentAssignmentStepData = engine.GetTrackingDataForFlowID(flowTrackingID)
				.GetFlowStepRunData(stepTrackingID, false);

			//call OnComplete() so that we can clear the assignments
			flowStep.OnComplete(currentAssignmentStepData, Array.Empty<ResultData>());

			// Throws when no earlier form step exists, so a rewind from the first form of a flow
			// fails here, after OnComplete has already run.
			PreviousStepToRun prevStepInfo = (flowStep.WrappedStep as BaseAssignmentStep).FindPreviousFormStep(flowTrackingID, stepTrackingID);
			if (prevStepInfo == null)
				throw new LoggedException("There is no previous form step");
			
			AbstractFlowTrackingData relativeStepFlowData = engine.GetTopFlowTrackingData().GetFlowTrackingData(prevStepInfo.FlowTrackingId);
			// Takes the flow state saved when the previous step started, else the flow's last
			// state, else a new empty state.
			FlowStateData flowDataAtBeginning = relativeStepFlowData.GetFlowStepRunData(prevStepInfo.StepTrackingId, false).FlowDataAtStepStart ??
				relativeStepFlowData.LastFlowStateData;
			if (flowDataAtBeginning == null)
				flowDataAtBeginning = new FlowStateData();
			
			// The rewind result is recorded under the current step's tracking id, through the flow
			// tracking data that holds the previous step.
			relativeStepFlowData.SetStepRunResult(stepTrackingID, new ResultData[] { resultData });

			FlowStateData resultFlowData = (FlowStateData)flowDataAtBeginning.Clone();

			// Mapping happens only when the step has an outcome named exactly
			// resultData.ResultPath; without one, the previous step reruns with the state it
			// started with.
			if (flowStep.GetOutcomeScenarioByName(resultData.ResultPath) != null)
				flowStep.MapResultData(resultFlowData, resultData, flowStep.Flow.Id, flowStep.Id,
					currentAssignmentStepData.StepStartData, null);

			relativeStepFlowData.GetTopTrackingData().RollbackToStep(prevStepInfo.FlowTrackingId, 
				prevStepInfo.StepTrackingId, false);

			engine.RunStep(prevStepInfo.FlowTrackingId, prevStepInfo.Step, resultFlowData, relativeStepFlowData);
		}

		/// <summary>
		/// Turns a server value into what the client receives. Null stays null; context-provider
		/// values are swapped first; then the value is wrapped in a one-pair array so
		/// SelveNo.EnsureClientSideData can process it. If that call does not return exactly one
		/// pair, the value from the first step is returned.
		/// </summary>
		public static object ConvertToClientData(object obj)
		{
			if (obj == null)
				return obj;
			obj = ContextProviderCheckAndChangeValueHelper.ChangeToClientValue(obj);
			var edittedDataPair = SelveNo.EnsureClientSideData(new []{ new DataPair("dumy", obj) });
			if (edittedDataPair != null && edittedDataPair.Length == 1)
				return edittedDataPair[0].OutputValue;
			return obj;
		}

		/// <summary>
		/// Reverse of ConvertToClientData. A DynamicObject has its property values converted and is
		/// changed to the DecisionsType it names. Any other value only goes through the
		/// context-provider check.
		/// </summary>
		public static object ConvertFromClientData(object obj)
		{
			if (obj is DynamicObject)
			{
				DynamicObject dyno = obj as DynamicObject;
				ConvertDynamicObjectPropertiesToServerValue(dyno);
				return SelveNo.ChangeType(dyno, ((DecisionsType)dyno.Type));
			}
			else if (obj is DynamicObject[])
			{
				// Example: the array [null, {Type: T}, {Type: U}] is converted as a list of T,
				// taken from the first non-null element with a Type; an empty array, or one whose
				// elements are all null or untyped, becomes an empty object[].
				DynamicObject[] dyno = obj as DynamicObject[];
				foreach (var obje in dyno)
				{
					ConvertDynamicObjectPropertiesToServerValue(obje);
				}
				if (dyno.Length == 0 || (dyno.All(a => a == null || a.Type == null)))
					return new object[0];
				return SelveNo.ChangeType(dyno, new DataDescription(dyno.FirstOrDefault(a => a != null && a.Type != null).Type, "data", true));	
			}
			obj = ContextProviderCheckAndChangeValueHelper.ChangeToServerValue(obj);
			return obj;
		}

		/// <summary>
		/// Converts each property value in place; a null object or null Data is skipped.
		/// </summary>
		private static void ConvertDynamicObjectPropertiesToServerValue(DynamicObject obj)
		{
			if (obj != null && obj.Data != null)
			{
				foreach (DataPair dp in obj.Data)
				{
					dp.OutputValue = ContextProviderCheckAndChangeValueHelper.ChangeToServerValue(dp.OutputValue);
				}
			}
		}

		/// <summary>
		/// Reduces RunComplexRuleOrFlow to a yes or no. The result must be exactly one pair holding
		/// a bool: a rule always yields one pair named "result", so it fails only when that value
		/// is not a bool, while a flow fails unless it returns a single bool output.
		/// </summary>
		public bool RunRuleOrFlow(AbstractUserContext userContext, string flowTrackingId, string flowStepTrackingId, string ruleOrFlowId,
			DataPair[] inputData)
		{
			DataPair[] resultData = RunComplexRuleOrFlow(userContext, flowTrackingId, flowStepTrackingId,
				ruleOrFlowId, inputData);

			if (resultData == null || resultData.Length != 1 || !(resultData[0].OutputValue is bool))
				throw new InvalidOperationException("Flow or rule didn't have a boolean result.");

			return (bool) resultData[0].OutputValue;
		}

		public DataPair[] RunComplexRuleOrFlow(AbstractUserContext userContext, string flowTrackingId, string stepTrackingId, string ruleOrFlowId,
			DataPair[] inputData)
		{
			// Runs a rule or a sync flow by registration id and returns its output pairs. The
			// registration's ElementAttribute decides the path: Flow is checked before Rule, a
			// flow not also marked Sync is rejected, and a registration with neither throws. Each
			// run gets a fresh GUID as its top tracking id.
			if (string.IsNullOrWhiteSpace(ruleOrFlowId))
				throw new ArgumentNullException(nameof(ruleOrFlowId));

			ElementRegistration registration = ConfigurationStorageService.GetInternal(userContext, ruleOrFlowId, false);
			if (registration == null)
				throw new ArgumentException("Element registration not found.", nameof(ruleOrFlowId));

			string debuggingId;
			// An unregistered flow tracking id leaves debuggingId empty, which turns debugging off
			// for the run below.
			if (!DebugDataStorage.IsTrackingIdRegistered(flowTrackingId, out debuggingId))
			{
				debuggingId = string.Empty;
			}

			if ((registration.ElementAttribute ?? new ElementType[0]).Contains(ElementType.Flow))
			{
				if (!(registration.ElementAttribute ?? new ElementType[0]).Contains(ElementType.Sync))
					throw new InvalidOperationException("Can only run sync flows.");

				string topTrackingId = Guid.NewGuid().ToString();
				IDisposable debugContext = null;
				if (!string.IsNullOrWhiteSpace(debuggingId))
				{
					debugContext = DebugFormContext.CreateDebugContext(flowTrackingId, stepTrackingId);
				}

				try
				{
					// Anything other than a completed instruction is an error: an exception result
					// throws with its exception as the inner exception, and any other instruction,
					// such as one waiting on a form, throws naming its type.
					FlowExecutionStateInstruction instruction = FlowExecutionService.StartFlowWithData(ruleOrFlowId,
						inputData ?? new DataPair[0], topTrackingId, false);

					if (instruction is FlowCompletedInstruction)
						return ((FlowCompletedInstruction) instruction).ResultData;
					if (instruction is ExceptionResultInstruction)
						throw new LoggedException("Exception executing flow",
							((ExceptionResultInstruction) instruction).ExceptionValue);

					throw new LoggedException("Expected a FlowCompletedInstruction but got a " +
						instruction.GetType().Name);
				}
				finally
				{
					// The thread's debug flags are reset after every flow run, debugged or not,
					// and before the debug context is disposed.
					FlowDebugService.DebuggingOnThread = false;
					FlowDebugService.DebuggingParameters = null;

					if (debugContext != null)
					{
						debugContext.Dispose();
					}
				}
			}

			if ((registration.ElementAttribute ?? new ElementType[0]).Contains(ElementType.Rule))
			{
				string topTrackingId = Guid.NewGuid().ToString();
				if (!string.IsNullOrWhiteSpace(debuggingId))
				{
					// Debug settings go on static RuleEngine properties and are reset in finally.
					// The child debug entry links this rule run to the form flow's debug data
					// under the new top tracking id.
					RuleEngine.IsDebugging = true;
					RuleEngine.DebuggingParams = new DebugParameters()
					{
						TopTrackingId = topTrackingId,
						DebuggingId = DebugDataStorage.CreateChild(debuggingId,
							new DebugDataInfo()
							{
								EntityId = ruleOrFlowId,
								EntityType = DebugDataRootType.Rule,
								TrackingId = topTrackingId
							})
					};
				}
				try
				{
					
					// A rule's output is always wrapped as a single pair named "result", whatever
					// its type.
					object result = RuleEngine.RunRule(ruleOrFlowId, inputData ?? new DataPair[0], topTrackingId);
					DataPair resultPair = new DataPair("result", result);
					return new DataPair[] { resultPair };
				}finally
				{
					RuleEngine.IsDebugging = false;
					RuleEngine.DebuggingParams = null;
				}
			}

			throw new InvalidOperationException("Unknown element registration type.");
		}
		
		/// <summary>
		/// Runs each entry on its own, in order. A failure is logged and returned as an entry with
		/// EndedInException set and the exception message, so one failing rule does not stop the
		/// rest. The output has one entry per input in the same order, each echoing Id and
		/// HandlerId.
		/// </summary>
		public RuleOrFlowReturn[] RunComplexRulesOrFlows(AbstractUserContext userContext, string flowTrackingId, string flowStepTrackingId, RuleRunInfo[] ruleRunInfo)
		{
			List<RuleOrFlowReturn> returns = new List<RuleOrFlowReturn>();
			foreach (RuleRunInfo info in ruleRunInfo)
			{
				try
				{
					DataPair[] result = RunComplexRuleOrFlow(userContext, flowTrackingId, flowStepTrackingId, info.Id, info.InputData);

					RuleOrFlowReturn r = new RuleOrFlowReturn();
					r.EndedInException = false;
					r.Id = info.Id;
					r.HandlerId = info.HandlerId;
					r.Results = result;
					returns.Add(r);
				}
				catch (Exception ex)
				{
					// no need to show these to the console, they will end up being handled by the control internally.
					this.log.Warn(ex, $"Error running rule for form: {info.Id}");

					RuleOrFlowReturn r = new RuleOrFlowReturn();
					r.EndedInException = true;
					r.Id = info.Id;
					r.HandlerId = info.HandlerId;
					r.ExceptionMessage = ex.Message;
					returns.Add(r);
				}
			}
			return returns.ToArray();
		}

		public BaseFormInSessionInstruction GetInstructionFromAssignment(AbstractUserContext userContext, string assignmentId)
		{
			// Narrows GetAnyInstructionFromAssignment to form-in-session instructions and throws
			// for anything else.
			BaseFormInSessionInstruction ins = GetAnyInstructionFromAssignment(userContext, assignmentId) as BaseFormInSessionInstruction;
			if (ins == null)
			{
				throw new InvalidOperationException("Assignment not linked to a form.");
			}
			return ins;
		}

		/// <summary>
		/// gets session information from assignment
		/// </summary>
		/// <param name="userContext"></param>
		/// <param name="assignmentId"></param>
		/// <returns></returns>
		public FlowExecutionStateInstruction GetAnyInstructionFromAssignment(AbstractUserContext userContext, string assignmentId)
		{
			// Looked up with the current thread's user context, not the userContext argument; a
			// blank id skips the lookup and leads to the exception below.
			Assignment assignment = string.IsNullOrWhiteSpace(assignmentId) ? null : AssignmentService.Instance.GetByID(UserContextHolder.GetCurrent(), assignmentId, false);
			
			if (assignment == null 
				|| string.IsNullOrWhiteSpace(assignment.FlowTrackingId))
			{
				throw new InvalidOperationException("Assignment not found or not linked to an executing flow.");
			}

			FlowExecutionStateInstruction instruction = null;
			// A completed assignment is shown read-only from its saved view instructions, not from
			// the live flow.
			if (assignment != null && assignment.Completed)
			{

				instruction = GetViewOnlyFormInstruction(userContext, assignmentId);
			}
			else
			{
				// Otherwise the instruction comes from the assignment's handler, which must be an
				// IFormAssignmentHandler holding a FlowExecutionStateInstruction.
				IFormAssignmentHandler handler = assignment.Handler as IFormAssignmentHandler;
				instruction = (handler == null ? null : handler.Instruction as FlowExecutionStateInstruction);
				if (instruction == null)
				{
					throw new InvalidOperationException("Assignment not linked to a form.");
				}

				// A caller who is not effectively assigned gets a read-only copy of the
				// instruction with its own form session. An assigned caller gets a new
				// NextFormInSessionInstruction built from current step data when the instruction
				// is an in-session form, or the handler's instruction unchanged otherwise.
				if (!AssignmentService.Instance.IsAccountEffectivelyAssignedTo(userContext,
					userContext.GetAccount().AccountID, assignmentId))
				{
					ReadOnlyFormInstruction newInstruction = new ReadOnlyFormInstruction();
					DataUtilities.CopyProperties(instruction,
						newInstruction, false, false);
					instruction = newInstruction;
					BaseFormStep.InitalizeFormSessionInfo(instruction as IFormSessionInfoBasedInstruction);
				}
				else if (instruction is BaseFormInSessionInstruction)
				{
					instruction = ConvertInstructionToNextFormInSessionInstruction(userContext,
						instruction as BaseFormInSessionInstruction);
				}
			}
			return instruction;
		}
		#region FormSessionInfo

		/// <summary>
		/// Called when a form is closed.  Note that this will be unneeded in the near future as the work
		/// becomes available to detect forms being left abandoned.  This is a very edge-case situation so we're skipping over it for now.
		/// </summary>
		/// <param name="userContext"></param>
		/// <param name="formCloseData"></param>
		public void FormClosed(AbstractUserContext userContext, FormCloseData formCloseData)
		{
			if (!string.IsNullOrEmpty(formCloseData.FlowTrackingId))
			{
				//if the form was never submitted, tell the flow step that form was not submitted - so the step can take appropriate action
				AbstractFlowTrackingData engineFlowData = FlowEngine.GetFlowTrackingData(formCloseData.FlowTrackingId);
				// Only steps wrapped in a FormWrapperStep are told about the close; the second
				// argument is true unless the client asked to keep the form session temporary.
				if (engineFlowData != null && !String.IsNullOrEmpty(formCloseData.StepTrackingId))
				{
					RunningStepData stepData = engineFlowData.GetFlowStepRunData(formCloseData.StepTrackingId, false);
					if (stepData != null && stepData.GetFlowStep(false).WrappedStep is FormWrapperStep)
					{
						(stepData.GetFlowStep(false).WrappedStep as FormWrapperStep).FormClosed(stepData, !formCloseData.KeepFormSessionTemporary);
					}
				}
			}
			
			// Also removes the sessions of stand-alone forms whose execution data carries this
			// page context id.
			if (!string.IsNullOrEmpty(formCloseData.PageContextid))
			{
				ClearFormSessionByPageContextId(formCloseData.PageContextid);
			}
		}

		public void LockAssignedForm(AbstractUserContext userContext, string assigmentId)
		{
			// Interaction is marked as started only when the assignment exists, but the object
			// lock for the configured initial lease time is taken in either case.
			Assignment assignment = new ORM<Assignment>().Fetch(assigmentId);
			if (assignment != null)
				assignment.SetAssignmentInteractionStarted();
			ServiceLayer.Services.ObjectLockService.ObjectLockService.Instance.LockObject(userContext, assigmentId, AssignmentSettings.GetSettings().InitialLeaseTime);
		}


		/// <summary>
		/// Makes the form stay alive as long as this is being periodically called
		/// </summary>
		/// <param name="formSessionInfoId"></param>
		/// <returns></returns>
		public bool KeepFormAlive(AbstractUserContext userContext, string formSessionInfoId)
		{
			// An unknown session id throws from GetFormSessionInfo, which also refreshes the
			// session's LastTouch. A session tied to a flow whose engine is no longer loaded
			// returns false; otherwise the engine is touched as well.
			FormSessionInfo info = GetFormSessionInfo(formSessionInfoId);
			if (info == null)
				return false;

			if (info.CurrentInstruction != null && !string.IsNullOrEmpty(info.CurrentInstruction.FlowTrackingId))
			{
				FlowEngine engine =
					FlowEngine.GetFlowEngineWithoutCreate(info.CurrentInstruction.FlowTrackingId);
				if (engine == null)
					return false;
				engine.Touch();
			}

			return true;
		}
		public FlowCompletedInstruction GetSubDialogData(AbstractUserContext userContext, string flowTrackingId)
		{
			AbstractResultState ins;
			// The entry is taken out of SubDialogDataCache, so a second call for the same flow
			// returns null. Only a CompletedResult becomes an instruction, built from its first
			// branch result and flagged BeingProcessed.
			SubDialogDataFlowBehaviour.SubDialogDataCache.TryGetValue(flowTrackingId, out ins);
			SubDialogDataFlowBehaviour.SubDialogDataCache.Remove(flowTrackingId);
			if (ins is CompletedResult)
			{
				BranchResult branchResult = (ins as CompletedResult).Results[0];
				return new FlowCompletedInstruction(flowTrackingId, branchResult.ResultPath, branchResult.ResultData) { BeingProcessed = true };
			}
			return null;
		}

		/// <summary>
		/// Not sure this is needed
		/// </summary>
		/// <param name="instruction"></param>
		/// <returns></returns>
		public static FormSessionInfoData RegisterFormSession(FlowExecutionStateInstruction instruction)
		{
			// Builds the session object for an instruction (StandAloneFormSessionInfo for
			// stand-alone forms), caches it under its generated id, and returns only its
			// SessionData, never the live FormSessionInfo.
			FormSessionInfo session;
			if (instruction is StandAloneFormInstruction)
			{
				session = new StandAloneFormSessionInfo(instruction);
			}
			else
			{
				session = new FormSessionInfo(instruction);
			}
			GetFormInfoCache().Add(session.FormSessionInfoID, session);

			return session.SessionData;
		}

		public FormSessionInfoData RegisterFormSession(AbstractUserContext userContext, string formId)
		{
			// userContext is not passed on, and sessions registered this way are never in design
			// mode.
			return RegisterFormSession(formId, false);
		}
		internal static FormSessionInfoData RegisterFormSession(string formId, bool isInDesignMode)
		{
			FormSessionInfo session = new FormSessionInfo(formId);
			session.IsInDesignMode = isInDesignMode;
			GetFormInfoCache().Add(session.FormSessionInfoID, session);
			return session.SessionData;
		}

		public ViewOnlyFormInstruction GetViewOnlyFormInstruction(AbstractUserContext userContext, string assignmentId)
		{
            // Rebuilds the read-only view of a completed assignment from its saved
            // ViewInstructions. The form id is resolved to the registration active at the
            // completion time, so the view uses that version of the form; with no completion time,
            // DateTime.MinValue is used. The saved instruction object itself gets the new FormID
            // and has its session initialised.
            Assignment assignment = new ORM<Assignment>().Fetch(assignmentId);
            if (assignment == null)
                throw new LoggedException("Assignment not found");
            if (!assignment.Completed)
                throw new BusinessRuleException("View Instructions are available only for Completed Assignments");

            if (assignment.ViewInstructions == null)
                throw new BusinessRuleException("View Instructions were not saved for this Assignment");
			
            ViewOnlyFormInstruction ins = assignment.ViewInstructions;

            ElementRegistration registration = ElementRegistrationBackup.GetElementRegistrationByActiveDate(ins.FormID, assignment.CompletedDateTime.HasValue ? assignment.CompletedDateTime.Value : DateTime.MinValue);
            if (registration == null)
                throw new LoggedException("Form not found to view completed form, it might be deleted.");
            ins.FormID = registration.ComponentRegistrationId;
            BaseFormStep.InitalizeFormSessionInfo(ins);
            return ins;
        }

		public NextFormInSessionInstruction GetNextFormInInstructionForRunFlowWithFormInstruction(AbstractUserContext context, RunFlowWithFormInstruction instruction)
		{
			return ConvertInstructionToNextFormInSessionInstruction(context, instruction);
		}
		
		public NextFormInSessionInstruction GetNextFormInSessionInstruction(AbstractUserContext context, string flowTrackingId, string stepTrackingId)
		{
			// Returns null when the step's instruction is not an in-session form instruction.
			FlowExecutionStateInstruction instruction = GetInstruction(flowTrackingId, stepTrackingId);
			if (instruction is BaseFormInSessionInstruction)
			{
				return ConvertInstructionToNextFormInSessionInstruction(context, instruction as BaseFormInSessionInstruction);
			}
			return null;
		}

		public NextFormInSessionInstruction ConvertInstructionToNextFormInSessionInstruction(AbstractUserContext context, BaseFormInSessionInstruction ins)
		{
			// Copies the window, dialog and title settings into a new
			// NextFormInSessionInstruction, loads the step's form data without client conversion,
			// and initialises a form session for the new instruction through
			// BaseFormStep.InitalizeFormSessionInfo; the instruction passed in is not changed.
			BaseFormInSessionInstruction instruction = (BaseFormInSessionInstruction)ins;
			NextFormInSessionInstruction nextFormInSessionInstruction = new NextFormInSessionInstruction()
			{
				FlowTrackingId = instruction.FlowTrackingId,
				StepTrackingId = instruction.StepTrackingId,
				FormID = instruction.FormID,
				OwnWindowSetSizeOnlyIfNotSpecified = instruction.OwnWindowSetSizeOnlyIfNotSpecified,
				SizeTypeInOwnWindow = instruction.SizeTypeInOwnWindow,
				OwnWindowWidth = instruction.OwnWindowWidth,
				OwnWindowHeight = instruction.OwnWindowHeight,
				FormTitle = instruction.FormTitle,
				OverrideFormTitle = instruction.OverrideFormTitle,
				SubDialogSetSizeOnlyIfNotSpecified = instruction.SubDialogSetSizeOnlyIfNotSpecified,
				SizeTypeInSubDialog = instruction.SizeTypeInSubDialog,
				SubDialogWidth = instruction.SubDialogWidth,
				SubDialogHeight = instruction.SubDialogHeight,
				DoNotAllowResize = instruction.DoNotAllowResize,
				FormData = GetFormDataInternal(instruction.FlowTrackingId, instruction.StepTrackingId, false),
				HideTitleBar = instruction.HideTitleBar
			};
			BaseFormStep.InitalizeFormSessionInfo(nextFormInSessionInstruction);
			return nextFormInSessionInstruction;
		}

		private FlowExecutionStateInstruction GetInstruction(string flowTrackingId, string stepTrackingId)
		{
			// Prefers a pending instruction on the InstructionStack. Otherwise it reads
			// Instructions from the step's run data, and when the flow data is missing it clears
			// the engine for this flow tracking id and tries once more, throwing LoggedException
			// if the flow is still not found.
			FlowExecutionStateInstruction instruction =
				InstructionStack.GetInstructionsById(flowTrackingId, stepTrackingId);
			if (instruction != null)
				return instruction;

			try
			{
				if (string.IsNullOrEmpty(flowTrackingId))
					throw new ArgumentNullException(nameof(flowTrackingId));
				if (string.IsNullOrEmpty(stepTrackingId))
					throw new ArgumentNullException(nameof(stepTrackingId));

				PrimaryFlowTrackingData topTrackingData = FlowEngine.GetTopFlowTrackingData(flowTrackingId);
				if (topTrackingData == null)
				{
					throw new FlowDataNotFoundException();
				}

				instruction = topTrackingData.GetFlowStepRunData(stepTrackingId, false).Instructions;
			}
			catch (FlowDataNotFoundException)
			{
				// if the flow data is no longer in the store, clear it from the engine and try again.
				FlowEngine.ClearEngine(flowTrackingId, true);

				PrimaryFlowTrackingData topTrackingData = FlowEngine.GetTopFlowTrackingData(flowTrackingId);
				if (topTrackingData == null)
				{
					throw new LoggedException($"flow not found with flowTrackingId={flowTrackingId}");
				}

				instruction = topTrackingData.GetFlowStepRunData(stepTrackingId, false).Instructions;
			}
			return instruction;
		}

		public void UpdateFormSessionData(AbstractUserContext userContext, string formSessionInfoId, DataPair[] values)
		{
			// Throws when the session is unknown, like every lookup here that uses the default
			// throwIfSessionNotFound.
			FormSessionInfo info = GetFormSessionInfo(formSessionInfoId);
			info.UpdateFormData(values);
		}

		public EventsReturn SyncContolsWithSameDataName(AbstractUserContext userContext, string formSessionInfoId, string componentId, DataPair[] values)
		{
			FormSessionInfo info = GetFormSessionInfo(formSessionInfoId);
			return info.SyncContolsWithSameDataName(componentId, values);
		}

		/// <summary>
		/// Returning FormSessionInfo can expose internals which can affect references to the object.  You should
		/// always call it in a way which lets it send back a nice FormSessionInfoData object.  That way changes
		/// to the internals won't cause your method to go out of scope.  YOU DO NOT EXPOSE ANY INTERNALS TO THE UI!
		///
		/// If throwIfSessionNotFound is false, this may return null.  That's ok, it just indicates
		/// that the session no longer exists.  This is legitimate in a case where say, the UI calls
		/// to get data on an element whose's form has not yet been registered.  Actually probably
		/// should never happen but its a possibility.  You'll need to throw your own exception in 
		/// this case.
		/// </summary>
		/// <param name="formSessionInfoId"></param>
		/// <returns></returns>
		public static FormSessionInfo GetFormSessionInfo(string formSessionInfoId, bool throwIfSessionNotFound = true)
		{
			if (string.IsNullOrWhiteSpace(formSessionInfoId))
				throw new ArgumentNullException(formSessionInfoId);
			
			FormSessionInfo formInfo;
			// On a cache miss, the shared "FormSessions" store is tried; RemoveFormSession parks
			// sessions there for an hour, and a hit is put back in the cache.
			if (!GetFormInfoCache().TryGetValue(formSessionInfoId, out formInfo))
			{
				DataStore<FormSessionInfo> dataStore = DataStore<FormSessionInfo>.GetShared("FormSessions");
				if (dataStore != null)
				{
					formInfo = dataStore.Fetch(formSessionInfoId);
					if (formInfo != null)
					{
						GetFormInfoCache().Add(formSessionInfoId, formInfo);
					}
				}
			}
			if (formInfo == null && throwIfSessionNotFound)
				throw new LoggedException("Form Session not found. ID: " + formSessionInfoId);
			
			// Every successful lookup reactivates the session and resets its idle time. A removal
			// job still waiting out its two seconds then leaves the session alone, because it
			// checks IsSessionActive on the same object.
			if (formInfo != null)
			{
				formInfo.IsSessionActive = true;
				formInfo.LastTouch = DateUtilities.FastNow();
			}

			return formInfo;
		}

		public bool IsFormSessionInfoOwner(AbstractUserContext userContext, string formSessionInfoId)
		{
			// Ownership here means only that the session is in this server's cache; the shared
			// store is not consulted.
			return GetFormInfoCache().ContainsKey(formSessionInfoId);
		}

		public bool RemoveFormSessionInfoOwner(AbstractUserContext userContext, string formSessionInfoId)
		{
			// Called by other servers from RemoveFormSession to drop this server's record of the
			// session's owner; the result is always true.
			if (FormSessionInfoCacheOwnerProvider.formSessionInfoCacheOwner.ContainsKey(formSessionInfoId))
			{
				FormSessionInfoCacheOwnerProvider.formSessionInfoCacheOwner.Remove(formSessionInfoId);
			}
			return true;
		}
		public static void RemoveFormSession(string formSessionInfoId, bool formCompleted = false)
		{
			// Two-phase removal: the cached session is flagged inactive now, and a job two seconds
			// later removes it only if nothing has reactivated it in the meantime. That job stores
			// the session in "FormSessions" with deletion scheduled an hour later and asks every
			// other server to drop its owner entry.
			FormSessionInfo formSessionInfo = null;
			if (GetFormInfoCache().TryGetValue(formSessionInfoId, out formSessionInfo))
			{
				formSessionInfo.IsSessionActive = false;
			}

			// Example: a session flagged at 12:00:00 that the UI reads at 12:00:01 is active
			// again, so the job at 12:00:02 leaves it in the cache.
			ThreadJobService.AddToQueue(DateUtilities.Now().AddSeconds(2), new DefaultThreadJob(delegate
			{
				try
				{
					// When the id was not in the cache, formSessionInfo is null and the job does
					// nothing.
					if (formSessionInfo != null && !formSessionInfo.IsSessionActive)
					{
						GetFormInfoCache().Remove(formSessionInfoId);

						try
						{
							DataStore<FormSessionInfo> fsStore = DataStore<FormSessionInfo>.GetShared("FormSessions");
							fsStore.Store(formSessionInfoId, formSessionInfo);
							// Kept in the store for an hour after removal, so a later
							// GetFormSessionInfo for this id can still load it from the store.
							fsStore.SetFutureStorageState(formSessionInfoId, StorageState.Deleted,
								DateUtilities.FastNow().AddHours(1));
                        }
						catch (Exception ex)
						{
							Log log = new Log("FormService");
							log.Warn(ex, "Error while storing FormSessionInfo in the DataStore");
						}


						// Each server is contacted separately; a failure is logged for that server
						// and the others are still notified.
						foreach (PlatformServer nodes in NotifyClusterHelper.GetServersToBeNotified())
						{
							try
							{
								FormSessionInfoCacheOwnerProvider.GetFormServiceClient(NotifyClusterHelper.GetServerPortalBaseURL(nodes, null))
									.RemoveFormSessionInfoOwner(UserContextHolder.GetCurrent(), formSessionInfoId);
							}
							catch (Exception ex)
							{
								Log log = new Log("FormService");
								log.Warn(ex, "Error while clearing the FormInfoOwner Cache from " + nodes.IpAddress);
							}

						}
					}
				}
				catch (Exception ex)
				{
					Log log = new Log("FormService");
					log.Warn(ex, "Error while clearing the formSession");
				}
			})
			{
				Id = $"Remove-{formSessionInfoId}"
			}, "RemoveFormSessionInfoOwnerCache");
		}

		public static void RemoveAllFormSessionsForFlow(string flowTrackingId, PrimaryFlowTrackingData trackingData)
		{
			// Works on a snapshot of the cache. The completed flag passed on is false only for a
			// KeepSessionAlive session when the flow has a result and the session's step is still
			// among the current steps; every other case passes true.
			KeyValuePair<string, FormSessionInfo>[] formSessions = GetFormInfoCache().ToArray();
			for (int i = 0; i < formSessions.Length; i++)
			{
				KeyValuePair<string, FormSessionInfo> formSession = formSessions[i];
				if (formSession.Value.FlowTrackingId == flowTrackingId)
				{
					RemoveFormSession(formSession.Key,
						!formSession.Value.KeepSessionAlive || trackingData.Result == null || trackingData
							.GetCurrentSteps().FirstOrDefault(sd => sd.StepTrackingId == formSession.Value.StepTrackingId) ==
						null);
				}
			}
		}

		public static void RemoveFormSessionForFlowStep(string flowTrackingId, string stepTrackingId,
			bool formCompleted = false)
		{
			// The snapshot lets RemoveFormSession run while looping; every session on the same
			// flow and step is removed, not just the first.
			KeyValuePair<string, FormSessionInfo>[] formSessions = GetFormInfoCache().ToArray();
			for (int i = 0; i < formSessions.Length; i++)
			{
				KeyValuePair<string, FormSessionInfo> formSession = formSessions[i];
				if (formSession.Value.FlowTrackingId == flowTrackingId && formSession.Value.StepTrackingId == stepTrackingId)
				{
					RemoveFormSession(formSession.Key, formCompleted);
				}
			}
		}

		#endregion

		public byte[] GetFormSessionSurface(AbstractUserContext userContext, string formSessionInfoId)
		{
			FormSessionInfo info = GetFormSessionInfo(formSessionInfoId);

			return info.GetSerializedSurface();
		}

		public string GetFormSessionSurfaceJson(AbstractUserContext userContext, string formSessionInfoId)
		{
			// Serializes the whole session to JSON for the client. A session found neither in this
			// server's cache nor in the store is fetched from its owning server's
			// FormServiceClient.
			FormSessionInfo info = GetFormSessionInfo(formSessionInfoId, false);
			if (info == null)
			{
				FormSessionInfoCacheOwnerProvider provider = new FormSessionInfoCacheOwnerProvider();
				return (provider.GetOwnerClient(formSessionInfoId) as FormServiceClient).GetFormSessionSurfaceJson(userContext, formSessionInfoId);
			}
			// execute beforeSerializing method of components, which need to perform some actions on components before serialization.
			foreach (IBeforeFormSessionSurfaceSerializing beforeSerializingComponent in info.GetAllComponents().OfType<IBeforeFormSessionSurfaceSerializing>())
				beforeSerializingComponent.BeforeSerializing();
			// special.  So we can set the window surface height
			var rootContainer = info.FormSurface.RootContainer;
			// The designer width and height are copied onto the root container only when they are
			// finite numbers; NaN or infinite values leave the container's requested size
			// unchanged.
			if (rootContainer != null && !double.IsNaN(info.FormSurface.DesignerWidth) && !double.IsInfinity(info.FormSurface.DesignerWidth))
				rootContainer.RequestedWidth = info.FormSurface.DesignerWidth;
			if (rootContainer != null && !double.IsNaN(info.FormSurface.DesignerHeight) && !double.IsInfinity(info.FormSurface.DesignerHeight))
				rootContainer.RequestedHeight = info.FormSurface.DesignerHeight;
			// A $type name is written for every object, null members are left out, the contract
			// resolver is chosen by IsInDesignMode, and ImageInfo values go through
			// ImageInfoConverter.
			JsonSerializerSettings settings = new JsonSerializerSettings()
			{
				TypeNameHandling = TypeNameHandling.Objects,
				Formatting = Formatting.None,
				ContractResolver = FormSessionInfoContractResolver.GetInstance(info.IsInDesignMode),
				NullValueHandling = NullValueHandling.Ignore
			};
			settings.Converters.Add(new ImageInfoConverter());
			return JsonConvert.SerializeObject(info, settings);
		}

		public byte[] GetFormSessionBackgroundSurface(AbstractUserContext userContext, string formSessionInfoId, string backgroundFormId)
		{
			FormSessionInfo info = GetFormSessionInfo(formSessionInfoId);

			return info.GetSerializedBackgroundSurface(backgroundFormId);
		}

		public EventsReturn SelectPath(AbstractUserContext userContext, string formSessionInfoId, string outcomeName, DataPair[] controlsData, RunRuleSessionInfo[] ruleSessionInfos)
		{
			// Applies an outcome picked on the client. The controls' data is stored first, then
			// any given rules run; if their events include a validation change, only those events
			// are returned and the outcome is not applied. Otherwise rule events come first,
			// followed by the outcome's events.
			FormSessionInfo formSessionInfo = GetFormSessionInfo(formSessionInfoId);
			formSessionInfo.UpdateFormData(controlsData, true);
			
			List<DataPair> dataPairs = new List<DataPair>();
			
			if (ruleSessionInfos != null && ruleSessionInfos.Any()) {
				EventsReturn ruleResults = RunRulesForSurfaces(formSessionInfo, ruleSessionInfos);
				if (FormSessionInfo.EventsReturnHasEvent<ValidationChangedEvent>(ruleResults))
				{
					//the rules made the sections valid or invalid, we should not evaluate and apply the next step now
					//leave it up to the client to decide what and when to evaluate next step
					return ruleResults;
				}
				dataPairs.AddRange(ruleResults.Events);
			}
			
			EventsReturn selectPathEvents = formSessionInfo.SelectPath(outcomeName);
			dataPairs.AddRange(selectPathEvents.Events);
			
			return new EventsReturn(dataPairs.ToArray());
		}

		public EventsReturn RunRulesForSurfaces(AbstractUserContext userContext, 
			string formSessionInfoId, RunRuleSessionInfo[] ruleSessionInfos, DataPair[] controlsData)
		{
			FormSessionInfo formInfo = GetFormSessionInfo(formSessionInfoId);
			formInfo.UpdateFormData(controlsData, false);

			return RunRulesForSurfaces(formInfo, ruleSessionInfos);
		}

		private static EventsReturn RunRulesForSurfaces(FormSessionInfo formSessionInfo, RunRuleSessionInfo[] ruleSessionInfos)
		{
			// Runs each rule request in order and collects all events into one list, merging where
			// events allow it.
			List<DataPair> dataPairs = new List<DataPair>();
			foreach (RunRuleSessionInfo ruleSessionInfo in ruleSessionInfos)
			{
				EventsReturn ruleResults = formSessionInfo.RunRules(ruleSessionInfo);

				List<DataPair> myEvents = new List<DataPair>();

				foreach (DataPair eventz in ruleResults.Events)
				{

					bool eventMerged = false;
					// A mergeable event is folded into the first earlier event that accepts it and
					// is not added itself. Only events from earlier requests are candidates,
					// because dataPairs grows after each request's loop. Example: request 1 yields
					// event A, request 2 yields B that can merge into A, and the output holds only
					// A with B merged in.
					if (eventz?.OutputValue is IMergeableEvent eventToMerge)
					{
						foreach (IMergeableEvent mergeTarget in dataPairs.Select(d => d.OutputValue).OfType<IMergeableEvent>())
						{
							if (eventToMerge.CanMergeInto(mergeTarget))
							{
								eventToMerge.MergeInto(mergeTarget);
								eventMerged = true;
								break;
							}
						}
					}

					if (!eventMerged)
					{
						myEvents.Add(eventz);
					}
				}

				if (myEvents.Any())
				{
					dataPairs.AddRange(myEvents);
				}

				if (!string.IsNullOrEmpty(ruleSessionInfo.ComponentId))
				{
					//if no rule on the component is run, run startup rules for all the components whose rule was triggered by this component
					//these were the components deferred from running their start up rules by Form Rule Handler
					if (ruleSessionInfos.All(s => s.TriggeredByComponentId != ruleSessionInfo.ComponentId) && FormSessionInfo.EventsReturnHasEvent<NewFormDataEvent>(ruleResults))
					{
						// Runs only for a request tied to a component, when no request in this
						// batch was triggered by that component and its rules produced new form
						// data. The component's current server data is replayed as a value change
						// so dependent rules run, and the events they raise are caught by the sink
						// and added.
						using (ThreadEventSink sink = ClientEventsService.GetThreadEventSink())
						{
							IFormComponent formComponent = formSessionInfo.GetControlByComponentId<IFormComponent>(ruleSessionInfo.ComponentId);
							formSessionInfo.CheckRulesToBeRun(formSessionInfo, new ControlValueChangedEventArgs[] { 
							new ControlValueChangedEventArgs(formComponent, new IDecisionsControlServerEvent[]{ new DataChangedServerEvent(((IControlDataToClientDataConverter)formComponent).GetServerData().ToDataPairArray())})});
							dataPairs.AddRange(sink.GetEvents());
						}
					}
				}
			}
			return new EventsReturn(dataPairs.ToArray());
		}

		public EventsReturn RunRulesOrFlows(AbstractUserContext userContext, string formSessionInfoId, RunRuleSessionInfo ruleSessionInfo, string triggeredBy, DataPair[] controlsData)
		{
			// Unlike most session calls here, a missing session is only logged at debug level and
			// null returned instead of throwing.
			FormSessionInfo formInfo = GetFormSessionInfo(formSessionInfoId, false);
			if (formInfo == null)
			{
				log.Debug($"Could not process Rules '{string.Join(", ", ruleSessionInfo?.RuleIds ?? new string[0])}', FormSession '{formSessionInfoId}' no longer available");
				return null;
			}

			formInfo.UpdateFormData(controlsData, false);
			return formInfo.RunRules(ruleSessionInfo);
		}

		public EventsReturn RunStartupValidations(AbstractUserContext userContext, string formSessionInfoId, RunRuleSessionInfo ruleSessionInfo)
		{
			FormSessionInfo formInfo = GetFormSessionInfo(formSessionInfoId);

			return formInfo.RunStartupValidations(ruleSessionInfo);
		}

		public string GetContextForAddEditDataGridRow(AbstractUserContext userContext, string formSessionInfoId,
			string componentId, string rowId, DataPair[] data)
		{
			// Finds the grid among all nested components, applies any submitted data to it first,
			// then registers the grid's add/edit context for the row and returns what the
			// registration returns.
			FormSessionInfo formInfo = GetFormSessionInfo(formSessionInfoId);
			IDataGrid gridComponent =
				formInfo.GetFlattenedComponents().FirstOrDefault(s => s.ComponentId == componentId) as IDataGrid;
			if (gridComponent == null)
				throw new LoggedException("Grid not found. ID: " + componentId);

			if (data != null)
				formInfo.UpdateControlData(gridComponent, data);

			return ContextProviderRegistration.RegisterContext(
				gridComponent.GetAddEditRowContext(formSessionInfoId, rowId));
		}

		/// <summary>
		/// Starts flows triggered by the sub dialogs which expect data back
		/// </summary>
		/// <param name="userContext"></param>
		/// <param name="formSessionInfoId"></param>
		/// <param name="surfaceComponentInfo"></param>
		/// <returns></returns>
		public FlowExecutionStateInstruction StartSubDataFlow(AbstractUserContext userContext, string formSessionInfoId, SurfaceComponentInfo surfaceComponentInfo)
		{
			FormSessionInfo formSessionInfo = GetFormSessionInfo(formSessionInfoId);
			IFormComponent subDialogControl = null;
			IFormSessionSurface surface = null;

			// A component inside a child surface is addressed by its provider control plus
			// SurfaceId; otherwise it is looked up on the form itself, and the form session serves
			// as the surface.
			if (!string.IsNullOrEmpty(surfaceComponentInfo.ComponentProviderId))
			{
				IChildSurfaceProvider surfaceProviderControl = formSessionInfo.GetControlByComponentId<IFormComponent>(surfaceComponentInfo.ComponentProviderId) as IChildSurfaceProvider;
				if (surfaceProviderControl != null)
				{
					surface = surfaceProviderControl.GetSurface(surfaceComponentInfo.SurfaceId);
					subDialogControl = surface.FormSurface.FilterChildren(s => s != null).FirstOrDefault(s => s.ComponentId == surfaceComponentInfo.ComponentId);
				}
			}
			else
			{
				subDialogControl = formSessionInfo.GetControlByComponentId<IFormComponent>(surfaceComponentInfo.ComponentId);
				surface = formSessionInfo;
			}

			if (subDialogControl is ISubDataFlowControl)
			{
				ISubDataFlowControl subDialog = (ISubDataFlowControl)subDialogControl;

				string flowId = null;
				DataPair[] inputData = null;
				// Legacy controls start FlowId with inputs mapped from the surface by their
				// FlowInputs settings; others start FormFlowId with fixed inputs naming the
				// session, the surface and the clicked component.
				if (subDialog.UseLegacy)
				{
					flowId = subDialog.FlowId;
					inputData = BaseFormRuleHandler.GetInputData(surface, subDialog.FlowInputs);
				}
				else
				{
					flowId = subDialog.FormFlowId;
					inputData = new DataPair[]
					{
						new DataPair("FromSessionInfoId", formSessionInfoId),
						new DataPair("Surface", surface),
						new DataPair("TriggerComponentType", FormTriggerType.Click),
						new DataPair("TriggerComponentId", subDialogControl.ComponentId)
					};
				}

				FlowExecutionStateInstruction instruction = null;
                // The sub flow starts inside a debug context created for the form's own flow
                // tracking id.
                using (DebugFlowContext.CreateDebugContext(formSessionInfo.FlowTrackingId, false))
				{
                    instruction = FlowExecutionService.Instance.StartFlowWithData(userContext, flowId, inputData);
				}
				return instruction;
			}
			throw new LoggedException("Sub dialog button not found. ID: " + surfaceComponentInfo.ComponentId);
		}

		public EventsReturn ProcessSubFlowData(AbstractUserContext userContext, string formSessionInfoId, SurfaceComponentInfo surfaceComponentInfo, string flowTrackingId)
		{
			// Second half of StartSubDataFlow: once that flow completes, its cached result is
			// taken through GetSubDialogData and applied to the control. Events raised while
			// applying are gathered by the thread sink and returned, and a top-level control uses
			// the form session itself as its surface.
			FormSessionInfo formSessionInfo = GetFormSessionInfo(formSessionInfoId);
			IFormComponent subDialogControl = null;
			IFormSessionSurface surface = null;
			if(!string.IsNullOrEmpty(surfaceComponentInfo.ComponentProviderId))
			{
				IChildSurfaceProvider surfaceProviderControl = formSessionInfo.GetControlByComponentId<IFormComponent>(surfaceComponentInfo.ComponentProviderId) as IChildSurfaceProvider;
				if (surfaceProviderControl != null)
				{
					surface = surfaceProviderControl.GetSurface(surfaceComponentInfo.SurfaceId);
					subDialogControl = surface.FormSurface.FilterChildren(s => s != null).FirstOrDefault(s => s.ComponentId == surfaceComponentInfo.ComponentId);
				}
			}
			else
			{
				subDialogControl = formSessionInfo.GetControlByComponentId<IFormComponent>(surfaceComponentInfo.ComponentId);
			}

			if (subDialogControl is ISubDataFlowControl)
			{
				FlowCompletedInstruction completedInstruction = GetSubDialogData(userContext, flowTrackingId);

				using (ThreadEventSink results = ClientEventsService.GetThreadEventSink())
				{
					SubDataFlowHelper.ProcessResult((ISubDataFlowControl)subDialogControl, surface ?? formSessionInfo, completedInstruction.ResultData, formSessionInfo);
					return new EventsReturn(results.GetEvents());
				}
			}
			throw new LoggedException("Sub dialog button not found. ID: " + surfaceComponentInfo.ComponentId);
		}

		public Stream GetFileStream(string formSessionInfoId, string componentId, string fileId, bool downloadFile)
		{
			// Serves a file from a component implementing IGetFileInfo, running under a system
			// user context, and returns null for any other component. The file id arrives
			// URL-encoded and is decoded first.
			using (new DisposableUserContext(new SystemUserContext()))
			{
				FormSessionInfo formSessionInfo = GetFormSessionInfo(formSessionInfoId);
				IFormComponent component =
					formSessionInfo.GetFlattenedComponents().FirstOrDefault(s => s.ComponentId == componentId);
				if (component is IGetFileInfo)
				{
					try
					{
						fileId = HttpUtility.UrlDecode(fileId);
						IGetFileInfo siteFilesUploader = ((IGetFileInfo)component);

						Stream contents = siteFilesUploader.GetFile(fileId);
						if (contents == null)
							throw new System.IO.FileNotFoundException();

						string fileName = siteFilesUploader.GetFileName(fileId);
						string type = null;
						if (!downloadFile)
						{
							// Example: "report.PDF" with downloadFile false looks up the MIME type
							// for "pdf" and is sent inline; a name without an extension, or a type
							// not found, falls back to "attachment" and is sent as
							// application/octet-stream.
							string ext = System.IO.Path.GetExtension(fileName);
							if (!string.IsNullOrEmpty(ext))
								type = DocumentType.GetMimeType(ext.Substring(1).ToLower());
						}

						if (string.IsNullOrEmpty(type))
							type = "attachment";

						string encodedFileName = HttpUtility.UrlPathEncode(fileName);

						ContentDisposition contentDisposition = new ContentDisposition
						{
							FileName = encodedFileName,
							DispositionType = downloadFile || type == "attachment" ? "attachment" : "inline"
						};

						// Headers are set only when an HTTP response is available; the stream is
						// returned either way.
						var response = HttpContextProxy.Proxy?.Context?.Response;
						if (response != null)
						{
							response.ContentType = downloadFile || type == "attachment" ? "application/octet-stream" : type;
							response.Headers.Add("Content-Disposition", contentDisposition.ToString());
						}

						return contents;
					}
					catch (System.IO.FileNotFoundException)
					{
						// A missing file surfaces as a BusinessRuleException; any other failure is
						// logged and reported with a general download message.
						throw new BusinessRuleException("File not found.");
					}
					catch (Exception ex)
					{
						LogConstants.FILE_MAINTENANCE.Error(ex, "There was an error getting the file stream for " + fileId);
						throw new BusinessRuleException("Error while downloading file.");
					}
				}
				return null;
			}
		}

		public Stream GetFileForCSVEditor(string formSessionInfoId, string componentId)
		{
			// Returns the CSV editor's whole file as a download, or null when the component is not
			// a SilverCSVEditor or its file has no contents.
			using (UserContextHolder.Register(new SystemUserContext()))
			{
				FormSessionInfo formSessionInfo = GetFormSessionInfo(formSessionInfoId);
				SilverCSVEditor csvComponent =
					formSessionInfo.GetFlattenedComponents().FirstOrDefault(s => s.ComponentId == componentId) as
						SilverCSVEditor;
				if (csvComponent != null)
				{
					FileData file = csvComponent.GetFile();
					if (file != null && file.Contents != null)
					{
						string encodedFileName = HttpUtility.UrlPathEncode(file.FileName);

						ContentDisposition contentDisposition = new ContentDisposition
						{
							FileName = encodedFileName,
							DispositionType = "attachment"
						};

						var response = HttpContextProxy.Proxy?.Context?.Response;
						if (response != null)
						{
							response.ContentType = "application/octet-stream";
							response.Headers.Add("Content-Disposition", contentDisposition.ToString());
						}

						return new MemoryStream(file.Contents);
					}
				}
				return null;
			}
		}

		public string GetCSVEditorRows(AbstractUserContext userContext, string formSessionInfoId, string componentId, int pageIndex)
		{
			// Returns the serialized rows of one page, or null when the component is not a
			// SilverCSVEditor.
			FormSessionInfo formSessionInfo = GetFormSessionInfo(formSessionInfoId);
			SilverCSVEditor csvComponent =
				formSessionInfo.GetFlattenedComponents().FirstOrDefault(s => s.ComponentId == componentId) as
					SilverCSVEditor;
			if (csvComponent != null)
				return csvComponent.GetSerializedRows(csvComponent.GetRows(pageIndex));

			return null;
		}

		public Stream DownloadFilesAsZip(string formSessionInfoId, string componentId, string fileIds, string zipName)
		{
			// fileIds is comma-separated: "a,b,c" gives three ids, each fetched from the control
			// with GetFileData before zipping. All four arguments must be non-empty.
			if (String.IsNullOrEmpty(fileIds))
				throw new ArgumentNullException(nameof(fileIds));
			if (String.IsNullOrEmpty(zipName))
				throw new ArgumentNullException(nameof(zipName));
			if (String.IsNullOrEmpty(componentId))
				throw new ArgumentNullException(nameof(componentId));
			if (String.IsNullOrEmpty(formSessionInfoId))
				throw new ArgumentNullException(nameof(formSessionInfoId));

			FormSessionInfo formSessionInfo = GetFormSessionInfo(formSessionInfoId);
			string[] fileIdArray = fileIds.Split(',');

			string fileName = string.Empty;

			// Example: "Files" becomes "Files.zip", while "Files.ZIP" is kept as given because the
			// check ignores case; ZipUtilities receives zipName unchanged.
			if (zipName.ToLower().EndsWith(".zip"))
			{
				fileName = zipName;
			}
			else
			{
				fileName = zipName + ".zip";
			}

			IFormComponent control = formSessionInfo.GetControlByComponentId<IFormComponent>(componentId);
			if (!(control is IGetFileDetails))
			{
				throw new BusinessRuleException($"{control.GetType().Name} does not implement interface 'IGetFileDetails'.");
			}
			try
			{				
				IGetFileDetails downloader = (control as IGetFileDetails);

				// add selected files to the list
				List<FileData> selectedFiles = new List<FileData>();
				foreach (string id in fileIdArray)
				{
					selectedFiles.Add(downloader.GetFileData(id));
				}

				// generate the zip
				FileData zipFiles = ZipUtilities.ZipFiles(zipName, selectedFiles.ToArray());

				if (zipFiles == null || zipFiles.Contents == null)
					throw new System.IO.FileNotFoundException();
				if (HttpContextProxy.Context != null)
				{
					HttpContextProxy.Context.Response.ContentType = "application/octet-stream";
					var contentDisposition = new Microsoft.Net.Http.Headers.ContentDispositionHeaderValue("attachment");
					contentDisposition.SetHttpFileName(fileName);
					HttpContextProxy.Context.Response.Headers.Add("Content-Disposition", contentDisposition.ToString());
				}

				return new MemoryStream(zipFiles.Contents);
			}
			catch (System.IO.FileNotFoundException)
			{
				throw new BusinessRuleException("File not found.");
			}
			catch (Exception)
			{
				// Any other failure, including those raised by the control or ZipUtilities,
				// becomes the same general BusinessRuleException.
				throw new BusinessRuleException("Error while downloading file.");
			}
		}

		public string UpdateAndGetCSVEditorRows(AbstractUserContext userContext, string formSessionInfoId, string componentName, string componentId, CSVEditorRow[] rows, int lastPageIndex, int currentPageIndex)
		{
			// Saves the edited rows of the page the user left, finding the editor by component
			// name, then returns the page now shown, finding it by component id.
			FormSessionInfo formSessionInfo = GetFormSessionInfo(formSessionInfoId);
			UpdateCSVEditorRows(userContext, formSessionInfoId, componentName, rows, lastPageIndex);
			return GetCSVEditorRows(userContext, formSessionInfoId, componentId, currentPageIndex);
		}

		public void UpdateCSVEditorRows(AbstractUserContext userContext, string formSessionInfoId, string componentName,
			CSVEditorRow[] rows, int pageIndex)
		{
			FormSessionInfo formSessionInfo = GetFormSessionInfo(formSessionInfoId);
			SilverCSVEditor csvComponent = formSessionInfo.GetControl<SilverCSVEditor>(componentName);
			// A null rows array is passed to the editor as an empty array.
			if (csvComponent != null)
				csvComponent.UpdateData((rows as object[])?.Cast<CSVEditorRow>()?.ToArray() ?? new CSVEditorRow[0],
					pageIndex);
		}

		public CSVEditorFileData GetCSVEditorRowsFromFile(AbstractUserContext userContext, string formSessionInfoId, string componentId, string fileId)
		{
			FormSessionInfo formSessionInfo = GetFormSessionInfo(formSessionInfoId);
			SilverCSVEditor csvComponent = formSessionInfo.GetControl<SilverCSVEditor>(componentId);
			if (csvComponent != null)
				return csvComponent.GetCSVEditorFileData(fileId);
			return null;
		}

		public void UpdateDataDependentControlsData(AbstractUserContext userContext, string formSessionInfoId, DataPair[] formData, string[] controlsToUpdate)
		{
			// The new form data is applied before the listed controls are refreshed, so they
			// update from the new values.
			FormSessionInfo formSessionInfo = GetFormSessionInfo(formSessionInfoId);
			formSessionInfo.UpdateFormData(formData);
			formSessionInfo.UpdateDataDependentDataControlsData(controlsToUpdate);
		}

		public DataPair[] AddImagesForImageGallery(AbstractUserContext userContext, string formSessionId, string componentId, string[] fileIds)
		{
			// Returns an empty array when the component is not a SilverImageGallery.
			FormSessionInfo formSessionInfo = GetFormSessionInfo(formSessionId);
			SilverImageGallery imageGallery = formSessionInfo.GetControlByComponentId<SilverImageGallery>(componentId);
			if (imageGallery != null)
			{
				return imageGallery.AddFiles(fileIds);
			}
			return new DataPair[] { };
		}

		public void RemoveImageForImageGallery(AbstractUserContext userContext, string formSessionId, string componentId, string fileId)
		{
			FormSessionInfo formSessionInfo = GetFormSessionInfo(formSessionId);
			SilverImageGallery imageGallery = formSessionInfo.GetControlByComponentId<SilverImageGallery>(componentId);
			if (imageGallery != null)
			{
				imageGallery.RemoveFile(fileId);
			}
		}
		
		public EventsReturn FormLoadComplete(AbstractUserContext userContext, string formSessionInfoId)
		{
			// Runs the startup rules once the client reports the form loaded, then returns the
			// startup events gathered for the session.
			FormSessionInfo formSessionInfo = GetFormSessionInfo(formSessionInfoId);
			formSessionInfo.RunStartupRules(false);
			return formSessionInfo.GetStartUpEvents();
		}
		public bool DeleteAdvancedDataGridRow(AbstractUserContext userContext, string formSessionInfoId, string componentId, string[] rowIds)
		{
			FormSessionInfo formSessionInfo = GetFormSessionInfo(formSessionInfoId);
			var grid = formSessionInfo.GetControlByComponentId<SilverAdvancedDataGrid>(componentId);
			return grid.DeleteRow(rowIds);
		}

		public DataDescription[] GetFormDataDescriptions(AbstractUserContext userContext, string formSessionInfoId, string componentId, string path)
		{
			// With no path, returns all readable descriptions for the component; with a path,
			// returns the descriptions under it, or an empty array when the path does not resolve.
			FormSessionInfo formSessionInfo = GetFormSessionInfo(formSessionInfoId);
			DataDescription[] descriptions = formSessionInfo.FormSurface.GetDataDescriptionsForStep(componentId, DataDescriptionType.Read);
			if (String.IsNullOrEmpty(path))
				return descriptions;
			if (DataUtilities.GetDataDescription(descriptions, path, DataDescriptionType.Read) == null)
				return new DataDescription[0];
			return DataUtilities.GetDataDescriptions(descriptions, path, DataDescriptionType.Read) ?? new DataDescription[0];
		}
				
		public StandAloneFormInstruction ExecuteForm(AbstractUserContext userContext, FormExecutionData executionData)
		{
			// Runs a form without a flow: the instruction carries the execution data and gets a
			// session from InitalizeFormSessionInfo, and such sessions are later removed by page
			// context id.
			StandAloneFormInstruction instruction = new StandAloneFormInstruction() { FormID = executionData.FormId, ExecutionData = executionData };
			BaseFormStep.InitalizeFormSessionInfo(instruction);
			return instruction;
		}

		public Stream GetImageForFormControl(string formSessionInfoId, string componentId, string propertyName)
		{
			// propertyName is a dotted path walked by reflection from the control. Example:
			// "Style.Background" reads Style, then Background on that value. The image bytes come
			// from raw data, the image store or a PNG rendering of a document, depending on
			// ImageType; an empty id or empty data returns null.
			if (string.IsNullOrEmpty(formSessionInfoId))
				throw new ArgumentNullException("formInfoSessionId");
			
			FormSessionInfo formSessionInfo = GetFormSessionInfo(formSessionInfoId);
			object formObject = FindFormControl(formSessionInfo.FormSurface, componentId);
			foreach (string part in propertyName.Split(new[] { "." }, StringSplitOptions.RemoveEmptyEntries))
			{
				formObject = formObject.GetType().GetProperty(part).GetValue(formObject);
			}
			if (formObject != null && formObject is ImageInfo)
			{
				ImageInfo imageInfo = formObject as ImageInfo;
				if (imageInfo != null)
				{
					if (HttpContextProxy.Context != null)
					{
						HttpContextProxy.Context.Response.ContentType = "image/jpeg";
						HttpContextProxy.Context.Response.Headers.Add("Content-Disposition",
							$"inline; filename=\"{componentId}{propertyName}\"");
					}
					// Image and document lookups run under a system user context.
					using (new DisposableUserContext(new SystemUserContext()))
					{
						switch (imageInfo.ImageType)
						{
							case ImageInfoType.RawData:
								if (imageInfo.RawData != null && imageInfo.RawData.Length > 0)
								{
									return new MemoryStream(imageInfo.RawData);
								}
								break;
							case ImageInfoType.StoredImage:
								if (!string.IsNullOrWhiteSpace(imageInfo.ImageId))
								{
									return new MemoryStream(ImageService.Instance.GetStoredImageById(UserContextHolder.GetCurrent(), imageInfo.ImageId));
								}
								break;
							case ImageInfoType.Document:
								if (!string.IsNullOrWhiteSpace(imageInfo.DocumentId))
								{
									return new MemoryStream(DocumentService.Instance.GetDocumentDataAsPng(UserContextHolder.GetCurrent(), imageInfo.DocumentId).Contents);
								}
								break;
						}
					}
				}
			}
			return null;
		}

		/// <summary>
		/// An empty componentId means the surface itself. When a control is not found on a surface,
		/// its background surface is searched the same way, recursively, so every nested background
		/// is tried before null is returned.
		/// </summary>
		private object FindFormControl(FormSurface formSurface, string componentId)
		{
			object formObject = null;
			//formContainerprovider will have componentid as blank
			if (String.IsNullOrEmpty(componentId))
			{
				formObject = formSurface;
			}
			else
			{
				formObject = formSurface.FilterChildren(x => x.ComponentId == componentId).FirstOrDefault();
			}
			//componentId might be in background form
			if (formObject == null && formSurface.BackgroundSurface != null)
			{
				formObject = FindFormControl(formSurface.BackgroundSurface, componentId);
			}
			return formObject;
		}

		internal static void ClearFormSessionByPageContextId(string pagecontextId)
		{
			// Only stand-alone form sessions are matched. The live cache is enumerated directly,
			// since RemoveFormSession changes it only in a job queued two seconds later.
			foreach (KeyValuePair<string, FormSessionInfo> formSession in GetFormInfoCache())
			{
                if (formSession.Value.CurrentInstruction is StandAloneFormInstruction formInstruction)
				{
					if (formInstruction.ExecutionData.PageContextid == pagecontextId)
						RemoveFormSession(formSession.Key);
				}
            }
		}
	}
}
