/*
 * Runs flows step by step on the calling thread. Static Start overloads build a
 * PrimaryFlowTrackingData, register a FlowEngine for it in a time-bound cache keyed by tracking
 * id, and queue the start step. RunStep puts a PendingStepData on the top tracking data's queue
 * and, if the engine is idle, enters RunEngine, which keeps taking the first queued step and
 * calling its Start until the queue is empty or the run ends. A finished step reports back through
 * Done, which maps its results and queues the steps on the chosen path; unmatched paths go to
 * HandleNoResult and failures go to Error. A thread-static current engine is set while a run is
 * active, so the static lookups and the restart, rerun and rollback helpers resolve to the engine
 * already running on that thread.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.Design.Form;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;
using TorveNor.Utilities.Profiler;
using TorveNor.Utilities.Profiler.Heartbeat;
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Utilities.Extensions;

#pragma warning disable 1591
#pragma warning disable 1573

namespace TorveNor.Design.Flow
{
	public class FlowEngine
	{
		#region Members
		/// <summary>
		/// Live engines keyed by top-level flow tracking id, held in a time-bound cache built with
		/// two 120-second spans. Start adds with TryAdd, so a second start under the same id fails.
		/// RegisterFlowEngine overwrites an entry, and ClearStorage or ClearMemoryStorage removes
		/// it.
		/// </summary>
		private static TimeBoundCache<string, FlowEngineDataStorage> flowEngines = new TimeBoundCache<string, FlowEngineDataStorage>(TimeSpan.FromSeconds(120), TimeSpan.FromSeconds(120));
		/// <summary>
		/// Flow loaders, asked in the order they were added. LoadFlowByID takes the first non-null
		/// flow any of them returns.
		/// </summary>
		private static List<IFlowEngineImplementation> implementation = new List<IFlowEngineImplementation>();
		private static Log log = new Log("Flow Engine");
		/// <summary>
		/// Finished and failed runs, kept as FlowRunResult under the top tracking id. FlowDone and
		/// Error fill it when the flow behavior or the thread's override asks for it, and
		/// RecentResults returns them all.
		/// </summary>
		internal static TimeBoundCache<string, FlowRunResult> recentResults = new TimeBoundCache<string, FlowRunResult>(TimeSpan.FromMinutes(30), TimeSpan.FromMinutes(30));
		/// <summary>
		/// Set to the local time by NotifyStepStarted each time the loop begins a step; null until
		/// the first step starts.
		/// </summary>
		internal DateTime? lastStepTime = null;
		internal static IFlowExecutionAction ExecutionActionForAllFlows;
		/// <summary>
		/// Per-thread marker: StartUnitTesting sets it, EndUnitTesting clears it, and IsUnitTesting
		/// checks for non-null, so each thread has its own setting.
		/// </summary>
		[ThreadStatic]
		internal static object UnitTesting;

		/// <summary>
		/// While set, says for the flows run on this thread whether their results are kept in the
		/// recent results, whatever their behavior says.
		/// </summary>
		[ThreadStatic]
		private static bool? rememberToRecentResults;

		/// <summary>
		/// Result path that makes Done queue the same step again, using the freshly mapped data,
		/// instead of looking up the next steps.
		/// </summary>
		public const string LOOP_BACK_PATH = "Loop Back to Form";
		/// <summary>
		/// HandleCatchPath adds this name and the next two to a catch step's result, carrying the
		/// source step's id, name and result path.
		/// </summary>
		public const string PREVIOUS_STEPID_NAME = "PreviousStepID";
		public const string PREVIOUS_STEPNAME_NAME = "PreviousStepName";
		public const string PREVIOUS_STEPPATH_NAME = "PreviousStepPath";
		public const string GO_BACK_PATH = "GO_TO_PRIOR_STEP";
		/// <summary>
		/// Name (and value) of the start data that asks for the run to be profiled.
		/// </summary>
		public const string RUN_FLOW_PROFILER = "RunFlowProfiler";

		/// <summary>
		/// Start-data key. When present, Start reads its value as a string folder id and turns on
		/// flow persistence for that folder.
		/// </summary>
		internal static string PERSISTENT_FOLDER_ID_NAME = "___PERSISTENT__FOLDER__ID__DATA__NAME___";
		/// <summary>
		/// Optional start-data flag read next to the folder id. It is unboxed with a cast, so its
		/// value must be a bool.
		/// </summary>
		internal static string AUTO_RECORD_STATE_CHANGES_NAME = "___AUTO__RECORD_STATE_CHANGES__NAME___";
		#endregion
		#region Static Methods

		/// <summary>
		/// The engine whose run loop is active on this thread. RunEngine and the main Start
		/// overload save the previous value and restore it, so nested runs put the outer engine
		/// back. The lookups check this engine before the cache.
		/// </summary>
		[ThreadStatic]
		private static FlowEngine _current;

		internal static Flow GetFlowFromCache(string flowId)
		{
			return null; 
		}

		private static void PutFlowInCache(string flowId, Flow flow)
		{
		}

		public static void FlowStarted(Flow flow, bool debug)
		{
		}

		public static void AddInitialData(Flow flow, FlowStateData data, AbstractFlowTrackingData tracking = null)
		{
		}

		private static void SetupFlowStartAction(Flow flow, PrimaryFlowTrackingData trackingData)
		{
		}

		/// <summary>
		/// Kept for older callers. The getter returns the first registered loader, but the setter
		/// appends, so each assignment adds another loader rather than replacing one.
		/// </summary>
		[Obsolete]
		public static IFlowEngineImplementation Implementation
		{
			// keeping it for backwards compatibility
			get => implementation.FirstOrDefault();
			set => implementation.Add(value);
		}

		public static void AddFlowEngineLoader(IFlowEngineImplementation engine) => implementation.Add(engine);

		/// <summary>
		/// Rejects a blank id, and refuses a true flag with an ArgumentException. It asks each
		/// registered loader in turn, then falls back to the configuration-storage element under a
		/// system user context. If nothing yields a flow it throws, so a successful return is never
		/// null.
		/// </summary>
		public static Flow LoadFlowByID(string flowID, bool returnNewOnEmptyConfiguration)
		{
			if (string.IsNullOrWhiteSpace(flowID)) throw new ArgumentNullException("flowID");
			if (returnNewOnEmptyConfiguration) throw new ArgumentException("The 'returnNewOnEmptyConfiguration' parameter must be set to 'false'.", "returnNewOnEmptyConfiguration");

			foreach(var eng in implementation)
            {
				var flow = eng.LoadFlowById(flowID);
				if (flow != null) return flow;
            }
			// No loader holds it: the flow is the one its element in the configuration storage keeps.
			ElementRegistration element = ConfigurationStorageService.GetInternal(new TorveNor.ServiceLayer.Utilities.SystemUserContext(), flowID, false);
			// Only an element that exists and carries configuration data can be turned into a
			// Flow; otherwise the lookup ends in the "Flow not found" exception.
			if (element != null && element.HasConfiguratonData) return element.CreateObject<Flow>();
			throw new Exception("Flow not found " + flowID);
		}

		public static Flow LoadFlowByID(string flowID)
		{
			return LoadFlowByID(flowID, false);
		}

		public static Flow LoadFlowByID(FlowLoadParameters parameters)
		{
			// The filter lets any exception from the four-argument overload through unchanged when
			// ThrowErrorIfNotFound is true, including the argument checks. When it is false, every
			// such exception becomes a null return.
			try
			{
				return LoadFlowByID(parameters.FlowId, parameters.ReturnNewOnEmptyConfiguration, parameters.UseCached, parameters.ReturnIamEditing);
			}
			catch (Exception) when (!parameters.ThrowErrorIfNotFound)
			{
				// A flow that no loader finds gives null instead of failing.
				return null;
			}
		}

		public static Flow LoadFlowByID(string flowID, bool returnNewOnEmptyConfiguration, bool useCached, bool returnIamEditing = false)
		{
			// Lookup order: the flow being edited (when asked for), then the cache (when
			// useCached), then the full load. A freshly loaded flow is put in the cache only when
			// useCached is set.
			if (returnIamEditing)
			{
				Flow currentlyEditingFlow = TorveNor.Design.Flow.Service.BaseEditService<Flow, FlowStep>.GetFlowIAmEditing(flowID);
				if (currentlyEditingFlow != null) return currentlyEditingFlow;
			}
			Flow flow = useCached ? GetFlowFromCache(flowID) : null;
			if (flow != null) return flow;
			flow = LoadFlowByID(flowID, returnNewOnEmptyConfiguration);
			if (useCached) PutFlowInCache(flowID, flow);
			return flow;
		}

		public bool HasStorage()
		{
			return false;
		}

		public static void ClearMemoryStorage(string flowTrackingID)
		{
			// Drops only the engine entry. A later GetEngine for this id from a thread not already
			// running it must rebuild the engine through the tracking-data lookup.
			flowEngines.Remove(flowTrackingID);
		}

		public void StoreFlowException(string exceptionDetails)
		{
		}

		/// <summary>
		/// The engine keeps its flows in memory: storing a flow runs the actions waiting for its
		/// save (completing the assignments answered since).
		/// </summary>
		public void StoreFlow(bool stillExecuting, ResultData autoRestartResultData = null, DateTime? autoRestoreDateTime = null, DateTime? autoExpireDate = null)
		{
			GetTopFlowTrackingData().RunActions(ActionType.Save);
		}

		private void UpdateStorageWithLastRunning()
		{
		}


		public void ResetAutoStart()
		{
		}
		public void CheckpointFlowState(string checkpointName, string notes)
		{
		}

		public string[] GetCheckpointNames()
		{
			return new string[0];
		}

		public FlowRunningMode RunningMode
		{
			get { return FlowRunningMode.InBackground; }
		}

		/// <summary>
		/// The thread's current engine is cleared first, so later lookups on this thread no longer
		/// short-circuit to it. Then the cache entry is removed.
		/// </summary>
		public static void ClearEngine(string flowTrackingId, bool forcedEnd = false)
		{
            CurrentEngine = null;
            ClearStorage(flowTrackingId, forcedEnd); 
		}

		public void ClearStorage()
		{
			ClearStorage(FlowTrackingID);
		}

		public static FlowEngine[] GetFlowEngines(bool onlyRunning)
		{
			var engines = new List<FlowEngine>();
			// The cache is copied to an array before projecting, and every cached engine is
			// returned.
			engines.AddRange(flowEngines.ToArray().Select(r => r.Value.Engine));
			return engines.ToArray();
		}

		public static void ClearStorage(string flowTrackingId, bool forcedEnd = false)
		{
			flowEngines.Remove(flowTrackingId);
		}

		/// <summary>
		/// Packs the flow data: the stored states of completed flows are deleted.
		/// </summary>
		public static void PackAllFlows()
		{
			// Fetches the stored states whose completed field equals true and deletes them one at
			// a time.
			ORM<FlowStateStorageData> orm = new ORM<FlowStateStorageData>();
			foreach (FlowStateStorageData storage in orm.Fetch(new FieldWhereCondition("completed", QueryMatchType.Equals, true)))
			{
				storage.Delete();
			}
		}

		public static PrimaryFlowTrackingData GetStoredTopFlowTrackingData(string flowTrackingID, bool returnNullIfNotFound = false)
		{
			// Anything after the first colon is dropped, so "top:child" looks up "top".
			if (flowTrackingID.Contains(":"))
				flowTrackingID = flowTrackingID.Split(new string[] { ":" }, StringSplitOptions.RemoveEmptyEntries)[0];

			// There is no engine for the id in the cache and none running on this thread, so this
			// throws instead of returning null.
			if (GetFlowEngineWithoutCreate(flowTrackingID, true) == null)
				throw new Exception(string.Format("flow tracking data '{0}' was not found", flowTrackingID)); 
			
			return GetFlowEngineWithoutCreate(flowTrackingID, true).GetTopFlowTrackingData();
			
		}

		public static FlowExecutionStateInstruction GetInstructionForCurrentUser(string trackingId, bool removeIfEmpty = false)
		{
			return null;
		}

		private static void ValidateFlow(Flow flow, string flowTrackingId)
		{
		}

		#endregion

		#region Instance Methods and Constructors

		/// <summary>
		/// True while RunEngine's loop is active. Pause and Stop clear it, and
		/// RunStepWithTrackingId reads it to decide whether to start the loop.
		/// </summary>
		private bool isRunning = false;
		/// <summary>
		/// Set once by Stop and never cleared, so Start on a stopped engine does nothing and the
		/// loop exits at its next check.
		/// </summary>
		private bool isStopped = false;
		/// <summary>
		/// Set when an EndStep is queued and waited on for up to 500 ms while async steps wait. The
		/// set cuts that wait short.
		/// </summary>
		private ManualResetEvent waitHandle = new ManualResetEvent(false);

		public FlowEngine(PrimaryFlowTrackingData trackingData)
        {
            this.trackingData = trackingData;
        }


		/// <summary>
		/// Colons become dots. The step's run data comes from the top tracking data, and its step
		/// id is resolved in the flow that tracking entry belongs to. If the flow no longer
		/// contains that step, it throws ErrorRunningFlow.
		/// </summary>
		public FlowStep GetFlowStep(string flowTrackingID, string stepTrackingID)
		{
			flowTrackingID = flowTrackingID.Replace(':', '.');
			AbstractFlowTrackingData current = GetTrackingDataForFlowID(flowTrackingID);
			Flow flow = current.GetFlow();

			string flowStepId = trackingData.GetFlowStepRunData(flowTrackingID, stepTrackingID, true).FlowStepId;
			FlowStep step = flow.GetStepById(flowStepId);

			if (step == null)
			{
				string uniqueIdentifier = "";
				string errorTitle = string.Format("Flow step {0} not found in flow {1}/{2}.  ", flowStepId, flow.Id, flow.Name, uniqueIdentifier);
				throw new ErrorRunningFlow(errorTitle, flow.Id);
			}

			return step;
		}

		public PrimaryFlowTrackingData GetTopFlowTrackingData()
		{
			return trackingData;
		}

		public AbstractFlowTrackingData GetTrackingDataForFlowID(string flowTrackingID)
		{
			return GetFlowTrackingData(flowTrackingID);
		}

		public string FlowTrackingID
		{
			get { return trackingData.FullFlowTrackingID; }
		}

		/// <summary>
		/// Reads currentTrackingData, which is only set once RunStepWithTrackingId has queued a
		/// step on this engine.
		/// </summary>
		public string CurrentFlowTrackingID
		{
			get { return currentTrackingData.FullFlowTrackingID; }
		}

		public AbstractFlowTrackingData CurrentTrackingData
		{
			get { return currentTrackingData; }
		}

		public string FlowFolderID
		{
			get
			{
				return trackingData.PersistentFolderId;
			}
		}

		PrimaryFlowTrackingData trackingData;
		AbstractFlowTrackingData currentTrackingData;

		public void RunStepWithTrackingId(string flowTrackingID, FlowStep fs, FlowStateData data, string stepTrackingId)
		{
			RunStepWithTrackingId(flowTrackingID, fs, data, stepTrackingId, null);
		}

		/// <summary>
		/// Runs the top tracking data's RunStep actions, resolves the tracking entry, records it as
		/// current, and queues the step. If no loop is active it starts one on this thread.
		/// RunEngine runs synchronously, so a call from outside a run returns only after the queue
		/// drains or the flow waits. A call made from inside a running step just queues.
		/// </summary>
		public void RunStepWithTrackingId(string flowTrackingID, FlowStep fs, FlowStateData data, string stepTrackingId, AbstractFlowTrackingData trackingData) 
		{
			this.GetTopFlowTrackingData().RunActions(ActionType.RunStep);

			AbstractFlowTrackingData current = null;
			if (trackingData == null) 
            {
                // Only ids that already contain a dot have their colons replaced: "a.b:c" becomes
                // "a.b.c", while "a:b" stays as it is.
                flowTrackingID = flowTrackingID.Contains(".") ? flowTrackingID.Replace(':', '.') : flowTrackingID;
				current = GetFlowTrackingData(flowTrackingID);
			}
			else
			{
				current = trackingData;
				flowTrackingID = current.FullFlowTrackingID;
			}
			currentTrackingData = current;

			FlowEngine engine = GetFlowEngineWithoutCreate(current.GetTopTrackingData().FlowTrackingID);

			FlowStateData dataForStep = data;
			// Steps marked ICloneDataStep get their own copy of the state data, so their changes
			// are not visible to branches that share the original object.
			if (fs.WrappedStep is ICloneDataStep)
				dataForStep = (FlowStateData) data.Clone();

			PendingStepData pendingData = new PendingStepData(fs.Flow, fs, flowTrackingID, dataForStep, current) { StepTrackingId = stepTrackingId };
			current.GetTopTrackingData().AddQueuedStep(pendingData);

			// Wakes a loop that is sleeping while async steps wait, so a queued end step runs
			// without waiting out the 500 ms.
			if (fs.WrappedStep is TorveNor.Design.Flow.StepImplementations.EndStep)
				waitHandle.Set();

			// isRunning is read without a lock. The barrier and the second check inside lock(this)
			// keep two callers from both starting the loop, and RunEngine takes the same lock.
			Thread.MemoryBarrier();
			if (!IsRunning())
			{
				lock (this)
				{
					if (!IsRunning())
						this.Start();
				}
			}
		}

		public void RunStep(string flowTrackingID, FlowStep fs, FlowStateData data)
		{
			RunStep(flowTrackingID, fs, data, null);
		}

		/// <summary>
		/// Every call gets a fresh unique step tracking id.
		/// </summary>
		public void RunStep(string flowTrackingID, FlowStep fs, FlowStateData data, AbstractFlowTrackingData trackingData)
		{
			RunStepWithTrackingId(flowTrackingID, fs, data, DataUtilities.GetUniqueString(), trackingData);
		}

		/// <summary>
		/// Keeps the engine in the cache of running flows, as its flow is still in use.
		/// </summary>
		public void Touch()
		{
			FlowEngineDataStorage storage;
			// Writing the found entry back under the same key is how the engine's time in the
			// cache is renewed.
			if (flowEngines.TryGetValue(FlowTrackingID, out storage))
			{
				flowEngines[FlowTrackingID] = storage;
			}
		}

		public bool IsRunning()
		{
			return isRunning;
		}

		public bool IsStopped()
		{
			return isStopped;
		}

		/// <summary>
		/// Does nothing when a loop is already active or the engine was stopped. Otherwise it runs
		/// the loop on the calling thread until it ends.
		/// </summary>
		public void Start()
		{
			if (isRunning || isStopped)
				return;
			RunEngine();
		}

		/// <summary>
		/// Clearing isRunning ends the loop at its next check. The pending step goes on the top
		/// tracking data's PausedSteps stack with a clone of its data, and Resume later pops the
		/// most recently paused step first.
		/// </summary>
		public void Pause(string flowTrackingID, PendingStepData pendingStep, FlowStateData data)
		{
			PrimaryFlowTrackingData top = GetTopFlowTrackingData(GetTopFlowTrackingId(flowTrackingID));
			isRunning = false;

			top.PausedSteps.Push(pendingStep);
			top.SetStepPaused(pendingStep.StepTrackingId, (FlowStateData)data.Clone());
		}

		/// <summary>
		/// The loop sees isStopped at the start of its next pass and returns; the top tracking data
		/// is marked as stopped.
		/// </summary>
		public void Stop()
		{
			isRunning = false;
			isStopped = true;

			trackingData.SetFlowStopped();

		}

		/// <summary>
		/// Holds lock(this) and a profiler scope named after the flow for the whole loop. Each pass
		/// takes the first queued step, starts it, and checks whether to go on. The thread's
		/// previous current engine is restored in the finally block whether the loop ends normally
		/// or by an exception.
		/// </summary>
		private void RunEngine()
		{
			Log.ActivityLogForExceptions("Flow Engine Started");
			lock (this)
			{
				using (var profile = ProfilerService.StartProfile(ProfilerType.Flow, GetTopFlowTrackingData().GetFlow().Name))
				{
					// A second check under the lock, because Start checks isRunning without it.
					if (isRunning)
							return;
					DateTime intervalDate = DateTime.UtcNow;

                    FlowEngine prev = _current; 

					isRunning = true;
					RunningStepData currentStep = null;

					try
					{
                        CurrentEngine = this;  
						while (isRunning)
						{

							if (isStopped) return; //don't keep going if we have been stopped.

							PendingStepData[] queuedSteps = GetTopFlowTrackingData().GetAllQueuedSteps();

							// When the queue is empty after at least one step has run, volunteer
							// steps get a chance to queue themselves before the loop decides it is
							// finished.
							if (queuedSteps.IsEmpty() && currentStep != null)
							{
								ProcessVolunteerSteps(currentStep.GetFlow(), currentStep.TrackingData);
								queuedSteps = GetTopFlowTrackingData().GetAllQueuedSteps();
							}



							if (queuedSteps.Length == 0)
							{
								// If there are no queued steps it may just be that a step is async-waiting on something
								// for which WaitForCompletion should wait a bit and hope something else gets queued up
								RunningStepData[] currentSteps = GetTopFlowTrackingData().GetCurrentSteps();
								if (currentSteps != null && currentSteps.Length > 0)
								{
									var waitingSteps = currentSteps.Where(cs => cs.GetFlowStep(false).WrappedStep is IAsyncStepWait);
									if (waitingSteps != null && waitingSteps.Count() > 0)
									{
										// Waits only if at least one waiting async step asks for
										// it through WaitForCompletion. The handle is reset first,
										// so an earlier Set does not end the wait at once. It then
										// waits up to 500 ms and goes back to the top of the loop
										// to read the queue again.
										if(waitingSteps.FirstOrDefault(ms => (ms.GetFlowStep(false).WrappedStep as IAsyncStepWait).WaitForCompletion()) != null)
                                        {
											waitHandle.Reset();
											waitHandle.WaitOne(500);
											continue;
										}
									}
								}
							}
							if (queuedSteps.Length == 0)
							{
								// isRunning is cleared before the queue is read a second time. A
								// thread that queued a step meanwhile either sees the loop running
								// or blocks on lock(this) and starts its own run after this one
								// ends. A step that slipped in is picked up here by setting
								// isRunning back and continuing.
								isRunning = false;
								Thread.MemoryBarrier();
								if (GetTopFlowTrackingData().GetAllQueuedSteps().Length == 0)
									break;  //stop running since there is nothing left to run.
								isRunning = true;
								continue;
							}


							// intervalDate starts at the loop's start time and is pushed three
							// minutes ahead each time this block runs.
							if (DateTime.UtcNow < intervalDate)
							{
								if (GetTopFlowTrackingData().HasBeenStored)
								{
									UpdateStorageWithLastRunning();
								}
								intervalDate = DateTime.UtcNow.AddMinutes(3);
							}

							// Steps are always taken from the head of the queue. A pending step
							// without a tracking id is given a new Guid before it is started.
							PendingStepData pendingStep = queuedSteps[0];
							if (string.IsNullOrEmpty(pendingStep.StepTrackingId))
								pendingStep.StepTrackingId = Guid.NewGuid().ToString();

							string stepTrackingId = pendingStep.StepTrackingId;

							AbstractFlowTrackingData data = pendingStep.GetTrackingData();

							if (log.IsDebugEnabled)
								log.Debug(Thread.CurrentThread.ManagedThreadId + " : step tracking id " + pendingStep.FlowTrackingId + "/" + stepTrackingId);
							try
							{
								if (log.IsDebugEnabled)
									log.Debug("before StartRunningStep, flowTrackingId = {0}, stepTrackingId = {1}, pendingStep.StepId = {2}", pendingStep.FlowTrackingId, stepTrackingId, pendingStep.StepId);
								// The running data is created from the pending step. Its tracking
								// id is read back, and that id is the one used for logging and
								// error reporting from here on.
								currentStep = data.StartRunningStep(stepTrackingId, pendingStep);
								NotifyStepStarted(currentStep);
								stepTrackingId = currentStep.StepTrackingId;

								// These fields back the static CurrentFlow and CurrentFlowStep, so
								// code run by the step can see which flow and step are executing.
								currentFlowStep = pendingStep.Step;
								currentFlow = pendingStep.Flow;

								if (log.IsDebugEnabled)
									log.Debug(Thread.CurrentThread.ManagedThreadId + " : before running step " + pendingStep.FlowTrackingId + "/" + stepTrackingId);

								data.LastFlowStateData = pendingStep.Data;
								if (pendingStep.Data != null)
								{
									data.LastFlowStateData = pendingStep.Data;
								}
								// The step receives its pending data, or the tracking entry's last
								// state when the pending data is null.
								pendingStep.Step.Start(pendingStep.FlowTrackingId, stepTrackingId, pendingStep.Data ?? data.LastFlowStateData, data, currentStep);
								if (log.IsDebugEnabled)
									log.Debug(Thread.CurrentThread.ManagedThreadId + " : after running step " + pendingStep.FlowTrackingId + "/" + stepTrackingId);
							}
							catch (Exception ex)
							{
								// Order of handling: a stopped or paused engine leaves the loop
								// quietly. ErrorRunningFlowStep and NonCatchableFlowException are
								// rethrown out of RunEngine. Any other exception goes to Error
								// with a readable step type: the method name for an
								// InvokeMethodStep, otherwise the wrapped step's type name.
								if (log.IsDebugEnabled)
									log.Debug(Thread.CurrentThread.ManagedThreadId + " : exception running step " + pendingStep.FlowTrackingId + "/" + stepTrackingId + " " + ex.ToString());

								//if we were stopped, there is no reason to go any further
								if (!isRunning || isStopped) break;



								if (ex is ErrorRunningFlowStep)
									throw;

								string stepName = null;
								if (pendingStep.Step.WrappedStep != null &&
									pendingStep.Step.WrappedStep is TorveNor.Design.Flow.StepImplementations.InvokeMethodStep)
								{
									stepName = (pendingStep.Step.WrappedStep as InvokeMethodStep).MethodName;
								}
								else
								{
									stepName = pendingStep.Step.WrappedStep == null ? "no step" : pendingStep.Step.WrappedStep.GetType().Name;
								}

								if (ex is NonCatchableFlowException)
									throw;

								this.Error(pendingStep.FlowTrackingId, stepTrackingId, ex, pendingStep.Step.Name, pendingStep.Step.Flow.Name, stepName, pendingStep.Step, currentStep);

							}
							// The loop also ends when the thread has no current engine any more
							// (ClearEngine during the step clears it) or when the step ended with
							// an ExceptionResult.
							if (GetCurrentEngine(false) == null || currentStep.Result is TorveNor.Design.Flow.Service.Execution.ExceptionResult)
							{
								break;
							}
						}

						PrimaryFlowTrackingData td = GetTopFlowTrackingData();
						// A flow left waiting is stored.
						if (td.Result == null && !isStopped)
							StoreFlow(true);
						// A flow whose behavior is ISyncFlowBehavior must finish in one run.
						// Reaching here without a result means a step left it waiting, so this
						// throws with the last running step in the message.
						if (td.Result == null && td.GetFlow().GetFlowBehavior() is ISyncFlowBehavior)
						{
							throw new ErrorRunningFlow("The behavior of the flow states that it will run synchronously, but this flow had steps that were not sync.  Last step to run: " + currentStep, td.FlowId);
						}
					}
					finally
					{
						// Restoring the saved engine matters for nested runs: a flow started from
						// a step of another flow hands the thread back to the outer engine.
						// isRunning is also cleared on the exception path.
						CurrentEngine = prev;
						isRunning = false;
					}
				}
				Log.ActivityLogForExceptions("Flow Engine Exiting");
			}
		}

		/// <summary>
		/// Unwraps reflection wrapper exceptions first, then passes the full trace, message, stack
		/// and type name under CatchExceptionStep's names on the "On Exception" path. Completing
		/// the failed step through Done this way makes the flow carry on along that path.
		/// </summary>
		internal static void RunExceptionPath(string flowTrackingID, string stepTrackingID, Exception e)
		{
			flowTrackingID = flowTrackingID.Replace(':', '.');
			if (log.IsDebugEnabled)
				log.Debug(Thread.CurrentThread.ManagedThreadId + " : running exception path " + flowTrackingID + "/" + stepTrackingID + " " + e.ToString());
			Dictionary<string, object> outData = new Dictionary<string, object>();
			e = ExceptionUtilities.GetFirstNonReflectionException(e);

			outData.Add(CatchExceptionStep.EXCEPTION_FULL_TRACE, e.ToString());
			outData.Add(CatchExceptionStep.EXCEPTION_MESSAGE_NAME, e.Message);
			outData.Add(CatchExceptionStep.EXCEPTION_STACK_NAME, e.StackTrace);
			outData.Add(CatchExceptionStep.EXCEPTION_TYPE_NAME, e.GetType().FullName);
			FlowEngine.GetEngine(flowTrackingID).Done(flowTrackingID, stepTrackingID, new ResultData("On Exception", outData));
		}

		public void Done(string flowTrackingID, string stepTrackingID, params ResultData[] resultData)
		{
			Done(flowTrackingID, stepTrackingID, null, null, resultData);
		}

		public void Done(string flowTrackingID, string stepTrackingID, Flow f, FlowStep fs, params ResultData[] resultData)
		{
			Done(flowTrackingID, stepTrackingID, null, null, null, resultData);
		}

		/// <summary>
		/// Validates the ids and results, then normalises colons to dots. It finds the step's
		/// running data; if that data belongs to another tracking entry (a child flow), it switches
		/// to that entry and its full id. Only then are the results converted, recorded, timed,
		/// mapped and routed to the next steps.
		/// </summary>
		public void Done(string flowTrackingID, string stepTrackingID, Flow f, FlowStep fs, AbstractFlowTrackingData trackingData, params ResultData[] resultData)
		{
			if (string.IsNullOrWhiteSpace(flowTrackingID)) throw new ArgumentNullException("flowTrackingID");
			if (string.IsNullOrWhiteSpace(stepTrackingID)) throw new ArgumentNullException("stepTrackingID");
			if (resultData == null) throw new ArgumentNullException("resultData");

			flowTrackingID = flowTrackingID.Replace(':', '.');

			log.Debug("FlowEngine.Done flowTrackingId = {0}, stepTrackingID = {1}", flowTrackingID, stepTrackingID);

			if (trackingData == null)
				trackingData = GetTrackingDataForFlowID(flowTrackingID);

			if (trackingData == null)
				throw new ArgumentException(
					"Could not find tracking data for the specified flow tracking ID.", "flowTrackingID");

			//Get the Running step detail for this step
			RunningStepData runningStep = trackingData.GetFlowStepRunData(stepTrackingID, false);
			if (runningStep == null)
			{
				throw new Exception("could not find running step data for step " + stepTrackingID);
			}

			// Example: Done is called with the parent's id, but the step ran in child "top.child".
			// The child's tracking data and full id are used from here on.
			if (trackingData.FullFlowTrackingID != runningStep.FlowTrackingId)
			{
				trackingData = GetFlowTrackingData(runningStep.FlowTrackingId);
				if (trackingData == null)
					throw new ArgumentException(
						"Could not find tracking data for the specified flow tracking ID.", runningStep.FlowTrackingId);
				flowTrackingID = trackingData.FullFlowTrackingID;
			}

			Flow flow = f ?? trackingData.GetFlow();
			if (flow == null)
				throw new InvalidOperationException("Flow not found.");

			// An explicit step wins; otherwise the step is looked up in the flow by the running
			// data's step id. If it is missing, Done throws just below, after logging.
			FlowStep wrappingStep = fs ?? flow.GetStepById(runningStep.FlowStepId);

			if (log.IsInfoEnabled)
			{
				foreach (ResultData result in resultData)
				{
					log.Info("[Flow Step Complete] " + wrappingStep.Name + " [on path] " + result.ResultPath);
					if (log.IsDebugEnabled)
					{
						log.Debug(Thread.CurrentThread.ManagedThreadId + " : step complete " + flowTrackingID + "/" + stepTrackingID + " result path: " + result.ResultPath);
						foreach (var dat in result)
						{
							try
							{
								log.Debug(dat.Key + " = " + (dat.Value == null ? "null" : dat.Value.ToString()));
							}
							catch { }
						}
					}
				}
			}
			if (wrappingStep == null)
			{
				throw new Exception("Could not find callback flow step, this might be because the flow structure changed and the subflow was removed.");
			}

			//get the running data and mark it as done.
			wrappingStep.OnComplete(runningStep, resultData);

			//try to handle the case where if there is only one path and that path has no data. 
			if (resultData.Length == 1 && wrappingStep.AddPathForNoData)
			{
				// When one result comes back and its path declares a non-nullable output that is
				// missing or null, the result is replaced by a single empty NO_DATA_PATH_NAME
				// result, as long as the step also allows that path as an outcome. Example: path
				// "Found" declares a non-nullable "Customer", and the result lacks it.
				OutcomeScenarioData oScen = wrappingStep.GetOutcomeScenarioByName(resultData[0].ResultPath);
				bool addNoDataPath = false;
				if (oScen.OutputData != null && oScen.OutputData.Length > 0)
				{
					foreach (DataDescription oData in oScen.OutputData)
					{
						if (oData.CanBeNull)
							continue;

						if (!resultData[0].ContainsValue(oData.Name) || resultData[0][oData.Name] == null)
						{
							addNoDataPath = true;
							break;
						}
					}
				}
				if (addNoDataPath && wrappingStep.AddPathForNoData && wrappingStep.AllowPathNoDataAsOutcome)
				{
					resultData = new ResultData[] { new ResultData(FlowStep.NO_DATA_PATH_NAME) };
				}
			}

			if (wrappingStep.ShowAsRule && resultData.Length == 1 && resultData[0].DataNames != null && resultData[0].DataNames.Length == 1 && resultData[0].Values != null && resultData[0].Values.Count == 1 && 
				((resultData[0].Values.FirstOrDefault() == null && wrappingStep.GetOutcomeScenarioByName("Not Specified") != null) ||
				 (resultData[0].Values.FirstOrDefault() != null && wrappingStep.GetOutcomeScenarioByName(resultData[0].Values.FirstOrDefault().ToString()) != null)))
				// if we have one return value and that return value has nothing specified (not even not specified in the data)
				// OR there is only one result and we have a path named after the return value.
			{
				if (resultData.Length != 1)
					throw new ErrorRunningFlowStep("More than one result was returned", null, stepTrackingID, flowTrackingID, null);
				// Converts the single return value into a path name. Null becomes "Not Specified"
				// (that path must exist). A bool becomes "True" or "False". An enum becomes its
				// name, so Color.Red picks path "Red". Any other type throws.
				Object returnData = resultData[0][resultData[0].DataNames[0]];
				if (returnData == null)
				{
					if (wrappingStep.GetOutcomeScenarioByName("Not Specified") == null)
					{
						throw new ErrorRunningFlowStep("In a step that is exposed as a rule, if the return type is null, we must have a not specified path.  If this path is not present, this error will show up", null, stepTrackingID, flowTrackingID, null);
					}
					resultData = new ResultData[] { new ResultData("Not Specified") };
				}
				else if (returnData is bool || returnData is bool?)
				{
					resultData = new ResultData[] { new ResultData(true.Equals(returnData) ? "True" : "False") };
				}
				else if (returnData is Enum)
				{
					resultData = new ResultData[] { new ResultData(returnData.ToString()) };
				}
				else
				{
					throw new ErrorRunningFlowStep("Return value was not enum or bool, but to expose as rule, it must be one or the other", null, stepTrackingID, flowTrackingID, null);
				}
			}

			// The data mapped into is the state captured when the step started, or the tracking
			// entry's last state if none was captured.
			FlowStateData currentData = runningStep.FlowDataAtStepStart;
			if (currentData == null)
				currentData = trackingData.LastFlowStateData;

			if (runningStep.Result == null)  //So we can call done multiple times in some cases...
			{
				trackingData.SetStepRunResult(stepTrackingID, resultData);
			}


			// With a recorded result, the step's own run time is used. Otherwise the time since
			// its start is recorded, so a step started 250 ms ago records 250.
			if (runningStep.Result != null)
			{
				trackingData.GetTopTrackingData().RecordStat(wrappingStep, trackingData, (int)runningStep.StepRunTime.Value.TotalMilliseconds);
			}
			else
			{
				double timeSpend = DateUtilities.Now().Subtract(runningStep.StartDateTime).TotalMilliseconds;
				trackingData.GetTopTrackingData().RecordStat(wrappingStep, trackingData, (int)timeSpend);
			}

			foreach (ResultData result in resultData)
			{
				// When the step outputs its outcome name and the result lacks that entry, the
				// result path is added under OUTCOME_NAME.
				if (wrappingStep.OutputOutcomeName && !result.DataNames.Any(dn => dn == FlowStep.OUTCOME_NAME))
				{
					result.Add(FlowStep.OUTCOME_NAME, result.ResultPath);
				}

				FlowStateData dataToRun = currentData;
				// With several results, each one maps into its own copy so the branches do not see
				// each other's values. With a single result, the start data object itself is
				// mapped into and passed on.
				if (resultData.Length > 1 || wrappingStep.WrappedStep is ICloneDataStep)
					dataToRun = (FlowStateData)currentData.Clone();

				wrappingStep.MapResultData(dataToRun, result, runningStep.GetFlow().Id, runningStep.FlowStepId, runningStep.StepStartData, runningStep);

				// Loop back re-queues this same step with the data just mapped, rather than
				// following a connector.
				if (!string.IsNullOrEmpty(result.ResultPath) && String.Equals(result.ResultPath, LOOP_BACK_PATH)) // Loop Back and Run Again
				{
					this.RunStep(flowTrackingID, wrappingStep, dataToRun, trackingData);
				}
				else
				{
					// Each connected step on the path is queued with the same data object. A path
					// with no connected steps goes to HandleNoResult, which throws if no catch
					// step takes it.
					FlowStep[] nextSteps = flow.GetNextSteps(wrappingStep, result.ResultPath);
					if (nextSteps.IsEmpty())
					{
						HandleNoResult(flowTrackingID, stepTrackingID, wrappingStep, result);
					} 
					else 
					{
                        foreach (FlowStep s in nextSteps)
                        {
                            this.RunStep(flowTrackingID, s, dataToRun, trackingData);
                        }
                    }
				}				
			}
		}

		public void FlowDone(string flowTrackingID, string stepTrackingID, ResultData result)
		{
			// Records the result and stores the header data. A top-level flow then may be saved to
			// the recent results, runs its Complete actions, and has this engine dropped from the
			// cache. A child flow is instead removed from its parent's tracking data.
			log.Debug("FlowDone, flowTrackingID = {0}, stepTrackingID = {1}", flowTrackingID, stepTrackingID);
			flowTrackingID = flowTrackingID.Replace(':', '.');
			AbstractFlowTrackingData trackingData = GetTrackingDataForFlowID(flowTrackingID);
			trackingData.SetFlowRunResult(stepTrackingID, result);
			trackingData.StoreTrackingHeaderData (TrackingDataType.All);
			if (trackingData is PrimaryFlowTrackingData)
			{
				//If the flow behavior is set to include the flow in the recent results, the FlowRunResult is stored in the static
				//recentResults dictionary and can be retrieved later via the webservice (when the flow instance is already gone)
				if(rememberToRecentResults ?? (trackingData.GetTopTrackingData().GetFlow().GetFlowBehavior() != null
                    && trackingData.GetTopTrackingData().GetFlow().GetFlowBehavior().IncludeInRecentResults))
				{
					var trackingDataTop = trackingData.GetTopTrackingData();
					var flowResult = new FlowRunResult();
					flowResult.FlowEnd = DateUtilities.Now();
					flowResult.FlowStart = trackingDataTop.StartTime;
					flowResult.StartedByUser = trackingDataTop.InitiatingAccountId;
					flowResult.FlowTrackingId = trackingDataTop.FlowTrackingID;
					flowResult.FlowName = trackingDataTop.GetFlow().Name;
					flowResult.SetResultState(trackingDataTop.Result);
					var inputs = trackingDataTop.GetFlow().GetFlowBehavior().ProcessInputDeclaration(trackingDataTop.GetFlow(), trackingDataTop.GetFlow().InputData ?? new DataDescription[0]);
					// Only state entries whose names are among the inputs declared by the behavior
					// are kept as the run's input data.
					flowResult.InputData = trackingDataTop.LastFlowStateData?.ToDataPairs().Where(dp => inputs.Any(fd => fd.Name == dp.Name)).ToArray();
					AddToRecentResults(flowResult);
				}

				// Actions waiting for the flow's completion (completing its assignments) run now.
				((PrimaryFlowTrackingData)trackingData).RunActions(ActionType.Complete);

				// Clears this engine's own top-level id, which is the id of the top flow that just
				// completed.
				ClearStorage(FlowTrackingID, true);
			}
			else
			{
				trackingData.RemoveChildTrackingData(trackingData, false, true);
			}
		}

		internal static void TouchRecentResult(string flowTrackingId)
        {
			var val = recentResults[flowTrackingId];
        }
		private static void AddToRecentResults(FlowRunResult frr)
        {
			recentResults[frr.FlowTrackingId] = frr;
        }
		public static FlowRunResult[] RecentResults => recentResults.GetAllRaw();

		public void NotifyStepStarted(RunningStepData data)
		{
			lastStepTime = new DateTime?(DateTime.Now);
		}

		#endregion

		/// <summary>
		/// Looks for a catch step in four passes of falling priority. The first three only consider
		/// catch steps that name paths, and each pass accepts one outcome type. The last pass
		/// accepts any catch step. The first step whose HandlesOutcome accepts the path runs, and
		/// later ones are skipped. Example: a step catching only "Timeout" by path name wins over a
		/// catch-all for result "Timeout".
		/// </summary>
		public void HandleNoResult(string flowTrackingID, string stepTrackingID, FlowStep sourceStep, ResultData data)
		{
			flowTrackingID = flowTrackingID.Replace(':', '.');
			AbstractFlowTrackingData current = GetTrackingDataForFlowID(flowTrackingID);
			bool handled = false;
			// Flows without catch steps skip the search and go straight to the error below.
			if (current.GetFlow().HasStepsOfType(typeof(ICatchOutcomeStep))) //if there are no catch steps then don't bother to search the tree
			{
				FlowStep[] hadSteps = GetTrackingDataForFlowID(flowTrackingID).GetFlow().GetStepsOfType(typeof(ICatchOutcomeStep));
				

				//First path out, will be on the specific named path and with data napping
				foreach (FlowStep step in hadSteps)
				{
					if (step.WrappedStep is ICatchOutcomeStep &&
						((ICatchOutcomeStep) step.WrappedStep).OutcomeType == CatchOutcomeType.SpecifiedPathAndData &&
						(((ICatchOutcomeStep) step.WrappedStep).OnlyPathsNamed != null && ((ICatchOutcomeStep) step.WrappedStep).OnlyPathsNamed.Length > 0))
					{
						if (!handled && ((ICatchOutcomeStep) step.WrappedStep).HandlesOutcome(step, data.ResultPath, sourceStep.GetOutcomeScenarioByName(data.ResultPath).OutputData))
						{
							handled = HandleCatchPath(flowTrackingID, stepTrackingID, sourceStep, data, current, step);
						}
					}
				}

				//Second path out, will be on the specific named path and no data napping
				if (!handled)
				{
					foreach (FlowStep step in hadSteps)
					{
						if (step.WrappedStep is ICatchOutcomeStep &&
						    ((ICatchOutcomeStep) step.WrappedStep).OutcomeType == CatchOutcomeType.ContainingData &&
						    (((ICatchOutcomeStep) step.WrappedStep).OnlyPathsNamed != null && ((ICatchOutcomeStep) step.WrappedStep).OnlyPathsNamed.Length > 0))
						{
							if (!handled && ((ICatchOutcomeStep) step.WrappedStep).HandlesOutcome(step, data.ResultPath, sourceStep.GetOutcomeScenarioByName(data.ResultPath).OutputData))
							{
								handled = HandleCatchPath(flowTrackingID, stepTrackingID, sourceStep, data, current, step);
							}
						}
					}
				}

				//third loop to see if there is a catch step which catches the specific paths but ignoring data.
				if (!handled)
				{

					foreach (FlowStep step in hadSteps)
					{
						if (step.WrappedStep is ICatchOutcomeStep &&
							((ICatchOutcomeStep) step.WrappedStep).OutcomeType == CatchOutcomeType.SpecifiedPaths &&
							(((ICatchOutcomeStep) step.WrappedStep).OnlyPathsNamed != null && ((ICatchOutcomeStep) step.WrappedStep).OnlyPathsNamed.Length > 0))
						{
							if (!handled && ((ICatchOutcomeStep) step.WrappedStep).HandlesOutcome(step, data.ResultPath, sourceStep.GetOutcomeScenarioByName(data.ResultPath).OutputData))
							{
								handled = HandleCatchPath(flowTrackingID, stepTrackingID, sourceStep, data, current, step);
							}
						}
					}

				}

				//forth and final loop for catching any remaining path that wasn't handled in the first three passes.
				if (!handled)
				{
					// The final pass ignores OutcomeType and OnlyPathsNamed, so any catch step,
					// including a catch-all, can take a path the first three passes left.
					foreach (FlowStep step in hadSteps)
					{
						if (!handled && ((ICatchOutcomeStep) step.WrappedStep).HandlesOutcome(step, data.ResultPath, sourceStep.GetOutcomeScenarioByName(data.ResultPath).OutputData))
						{
							handled = HandleCatchPath(flowTrackingID, stepTrackingID, sourceStep, data, current, step);
						}
					}
				}

			}


			// An outcome nobody handles ends the step with ErrorRunningFlowStep, naming the path
			// and the step.
			if (!handled)
			{
				throw new ErrorRunningFlowStep("No result path defined for outcome ["+data.ResultPath+"] in "+(sourceStep.Name ?? sourceStep.ToString()), null, stepTrackingID, flowTrackingID, "No result path defined for outcome ["+data.ResultPath+"] ");
			}
		}

		/// <summary>
		/// returns true if it HANDLED the path
		/// </summary>
		private bool HandleCatchPath(string flowTrackingID, string stepTrackingID, FlowStep sourceStep, ResultData data, AbstractFlowTrackingData current, FlowStep fs)
		{
			bool handled = true;

			// The catch step gets a new tracking id. It is queued and started as running right
			// away, so the Done call below finds running data for that id.
			string stepTrackingId = Guid.NewGuid().ToString();
			PendingStepData pendingData = new PendingStepData(current.GetFlow(), fs, current.FullFlowTrackingID, current.LastFlowStateData, current) { StepTrackingId = stepTrackingId };
			current.GetTopTrackingData().AddQueuedStep(pendingData);
			current.StartRunningStep(stepTrackingId, pendingData);
			ResultData result = (fs.WrappedStep as ICatchOutcomeStep).GetOutcomeData(flowTrackingID, stepTrackingID, sourceStep, sourceStep.GetOutcomeScenarioByName(data.ResultPath), data);

			// The catch step's result carries where the unhandled outcome came from: the source
			// step's id, its name and the path it took.
			result.Add(PREVIOUS_STEPID_NAME, sourceStep.Id);
			result.Add(PREVIOUS_STEPNAME_NAME, sourceStep.Name);
			result.Add(PREVIOUS_STEPPATH_NAME, data.ResultPath);


			fs.SendDebugEventProxy(flowTrackingID, current, new StepStartData(result, flowTrackingID, stepTrackingId));
			// Completing the catch step here routes its result onward at once, so its next steps
			// are queued before this returns true.
			Done(current.FullFlowTrackingID, stepTrackingId, result);
			return handled;
		}

		/// <summary>
		/// Handles a failure in one of three ways, tried in order: the step's own exception path;
		/// an exception-evaluating step found in this flow or any parent flow; otherwise recording
		/// the error on the flow and, unless debugging, logging and throwing it.
		/// </summary>
		public void Error(string flowTrackingID, string stepTrackingID, Exception ex, string stepName = null,
			string flowName = null, string stepType = null, FlowStep step = null, RunningStepData stepData = null)
		{

			Log.ActivityLogForExceptions("Step Error {0} in Step [{1}] in Flow [{2}]", ex.Message, stepName, flowName);


			flowTrackingID = flowTrackingID.Replace(':', '.');
			// A step with its own exception path handles its own failure through "On Exception",
			// and no search takes place.
			if (step != null && step.AddPathForException)
			{
				RunExceptionPath(flowTrackingID, stepTrackingID, ex);
			}
			else
			{
				AbstractFlowTrackingData origTrackingData = GetTrackingDataForFlowID(flowTrackingID);
				AbstractFlowTrackingData current = origTrackingData;
				if(stepData == null)
					stepData = origTrackingData.GetFlowStepRunData(stepTrackingID, false);
				if (!(ex is NonCatchableFlowException))
				{

					// Walks from the failing flow up through parent flows. The walk stops when a
					// handler is found, when a calling step in a parent has its own exception
					// path, or when the top flow has been checked.
					while (current != null) //at some point, we want to stop
					{
						if (current.GetFlow().HasStepsOfType(typeof(IExceptionEvaluatedStep))) //if there are no exception steps
							// then don't bother to search the tree
						{
							FlowStep[] exceptionSteps = current.GetFlow().GetStepsOfType(typeof(IExceptionEvaluatedStep));
							FlowStep exceptionHandlingStep = null; ;

							// Candidates are ordered by EvaluationOrder. Steps that are not
							// IExceptionEvaluatedStep compare as equal.
							Array.Sort(exceptionSteps, (flowStep, step1) =>
							{
								IExceptionEvaluatedStep evaluatedStep = flowStep.WrappedStep as IExceptionEvaluatedStep;
								IExceptionEvaluatedStep compareStep = step1.WrappedStep as IExceptionEvaluatedStep;
								if (evaluatedStep == null || compareStep == null)
									return 0;

								return evaluatedStep.EvaluationOrder.CompareTo(compareStep.EvaluationOrder);
							});


							if (exceptionSteps != null && exceptionSteps.Length > 0)
							{
								// Every candidate is checked, and a later match replaces an
								// earlier one, so the match with the highest EvaluationOrder wins.
								// Example: orders 1 and 2 both accept, and order 2 runs. The
								// failed step itself is skipped, and nothing matches when the
								// failing step is unknown.
								foreach (FlowStep exec in exceptionSteps)
								{
									if (step != null)
									{
										if (step.Id == exec.Id) continue;

										if (exec.WrappedStep is IExceptionEvaluatedStep)
										{
											if ((exec.WrappedStep as IExceptionEvaluatedStep).IsHandled(step, ex))
											{
												exceptionHandlingStep = exec;
											}
										}
									}
								}
							}

							// The handler runs as a new step: it gets running data with the next
							// step count and its instructions for the failed step. The current
							// flow state is merged into its result for keys it does not set. The
							// failed step goes to history, and the handler is completed through
							// Done.
							if (exceptionHandlingStep != null)
							{
								string st = Guid.NewGuid().ToString();
								current.AddStepRunData(new RunningStepData(current.GetFlow(),
									exceptionHandlingStep, current.FullFlowTrackingID, st, exceptionHandlingStep.Id,
									current.LastFlowStateData, current.GetTopTrackingData().totalStepCount++, current), false);
								ResultData rData =
									((IExceptionEvaluatedStep) exceptionHandlingStep.WrappedStep).GetExceptionStepRunInstructions(
										(stepData ?? GetTrackingDataForFlowID(flowTrackingID).GetFlowStepRunData(stepTrackingID, false)).GetFlowStep(false), GetTrackingDataForFlowID(flowTrackingID).GetFlowStateData(),
										ex);

								exceptionHandlingStep.SendDebugEventProxy(current.FlowTrackingID, current, new StepStartData(new DataPair[0], current.FlowTrackingID, st));
								
								IDictionary<string, Object> curData = GetTrackingDataForFlowID(flowTrackingID).GetFlowStateData();
								foreach (string k in curData.Keys)
								{
									if (!rData.ContainsValue(k))
										rData.Add(k, curData[k]);
								}

								if (stepData != null)
								{
									origTrackingData.GetTopTrackingData().AddHistoricalStep(stepData, origTrackingData);
								}
								this.Done(current.FullFlowTrackingID, st, rData);
								return;
							}
						}

						// A child flow without a handler is marked with an ExceptionResult, and
						// the search moves to its parent. If the step in the parent that called
						// the child has an exception path, that path runs and the search ends.
						if (current is ChildFlowTrackingData)
						{
							current.Result = new TorveNor.Design.Flow.Service.Execution.ExceptionResult(ex);
							string callbackStepTracking = ((ChildFlowTrackingData) current).CallbackStepTrackingId;
							current = ((ChildFlowTrackingData) current).ParentTrackingData;

							FlowStep mon = current.GetFlowStepRunData(callbackStepTracking, false)?.GetFlowStep(false);
							if (mon != null && mon.AddPathForException)
							{
								RunExceptionPath(current.FullFlowTrackingID, callbackStepTracking, ex);
								return;
							}
							
						}
						else
						{
							current = null;
						}
					}
				}
				// No handler was found, so the exception is recorded on the step and on both the
				// flow's and the top flow's results, and the top status becomes "Exception".
				GetTrackingDataForFlowID(flowTrackingID).SetStepException(stepTrackingID, ex);
				GetTrackingDataForFlowID(flowTrackingID).GetTopTrackingData().Status = "Exception";
				GetTrackingDataForFlowID(flowTrackingID).GetTopTrackingData().Result = new TorveNor.Design.Flow.Service.Execution.ExceptionResult(ex);
				GetTrackingDataForFlowID(flowTrackingID).Result = new TorveNor.Design.Flow.Service.Execution.ExceptionResult(ex);
				PrimaryFlowTrackingData tr = GetTrackingDataForFlowID(flowTrackingID).GetTopTrackingData();
				if (GetTrackingDataForFlowID(flowTrackingID).GetTopTrackingData().HasBeenStored)
				{
					StoreFlowException(ex.ToString());
				}
				
				//If the flow behavior is set to include the flow in the recent results, the FlowRunResult is stored in the static
				//recentResults dictionary and can be retrieved later via the webservice (when the flow instance is already gone)
				if (rememberToRecentResults ?? (tr.GetFlow().GetFlowBehavior() != null
					&& tr.GetFlow().GetFlowBehavior().IncludeInRecentResults))
				{
					var flowResult = new FlowRunResult();
					flowResult.FlowEnd = DateUtilities.Now();
					flowResult.FlowStart = tr.StartTime;
					flowResult.StartedByUser = tr.GetTopTrackingData().InitiatingAccountId;
					flowResult.FlowTrackingId = tr.FlowTrackingID;
					flowResult.FlowName = tr.GetFlow().Name;
					flowResult.SetResultState(tr.Result);
					flowResult.InputData = tr.LastFlowStateData?.ToDataPairs().Where(dp => tr.GetFlow().InputData.Any(fd => fd.Name == dp.Name)).ToArray();
					AddToRecentResults(flowResult);
				}

				// In debug runs the error goes to the user as an instruction and nothing is
				// thrown.
				if (tr.DebugFlow)
				{
					tr.PushInstruction(new ExceptionResultInstruction(tr.FlowTrackingID, stepTrackingID, ex), true);
				}
				else
				{
					// A NullReferenceException from a known step is wrapped in a message naming
					// the step and its type as missing configuration data.
					if (ex is NullReferenceException && step != null)
					{
						ex = new Exception(step.Name + " " + step.FlowStepType + "Configuration Data Missing", ex);
					}
					if (stepName != null && flowName != null)
					{
						if (ex is ErrorRunningFlowStep)
						{
							log.LogException(this, ex, ex.Message);
						}
						else
						{
							log.LogException(this, ex, "Error running step {0} [{3}] in flow [{1}]: {2}", stepName, flowName, ex.Message, stepType);
						}
					}
					else
					{
						log.LogException(this, ex);
					}
					if (stepData != null)
					{
						origTrackingData.GetTopTrackingData().AddHistoricalStep(stepData, origTrackingData);
					}
					// These three types are rethrown as they are; any other exception is wrapped
					// in ErrorRunningFlowStep with the step, type and flow named.
					if (ex is ErrorRunningFlowStep || ex is BusinessRuleException || ex is APIException)
                        throw ex;
                    throw new ErrorRunningFlowStep(
						$"Error running step {stepName} [{stepType}] in flow [{flowName}]: {ex.Message}",
						ex, stepTrackingID, flowTrackingID, ex.Message);
				}
			}
		}

		/// <summary>
		/// Loads the flow when none is given. A disabled flow or one outside its date range only
		/// logs a warning and still runs. It needs a StartStep, adds the "Flow Data" entry with the
		/// child's full id, and fills the state either from initialData or through AddInitialData.
		/// It then queues the first start step on the child's tracking data.
		/// </summary>
		public void StartChildFlow(ChildFlowTrackingData flowdata, FlowStateData data, Flow flow = null, DataPair[] initialData = null)
		{
			if (flow == null) flow = LoadFlowByID(flowdata.FlowId, false);
			if (flow == null) 
				throw new ErrorRunningFlowStep(string.Format("Flow is empty. FlowId = {0}", flowdata.FlowId), null, flowdata.CallbackStepTrackingId, flowdata.ParentTrackingData.FullFlowTrackingID, null);
			if (flow.disabled) log.Warn("Flow {0} is disabled but is still being called", flow.Name);
			if (!flow.IsValidPerDates(DateUtilities.FastNow())) log.Warn("Flow {0} is not valid because it is out of date range", flow.Name);

			FlowStep[] start = flow.GetStepsOfType(typeof(StartStep));
			if (start == null || start.Length == 0)
				throw new ErrorRunningFlow("Could not find start step", flowdata.FlowId);
			data.Add("Flow Data", new FlowConstantData(flowdata.FullFlowTrackingID));
			if (initialData != null)
			{
				Array.ForEach(initialData, d => data.Add(d.Name, d.OutputValue));
			}
			else
			{
				AddInitialData(flow, data, flowdata);
			}

			flow.GetFlowBehavior().ProcessInputValues(flow, data);

			RunStep(flowdata.FullFlowTrackingID, start[0], data, flowdata);
		}

		public static FlowExecutionStateInstruction RestartAfterStep(string flowTrackingId, string stepTrackingId, ResultData resultData)
		{
			try
			{
				if (string.IsNullOrEmpty(flowTrackingId))
					throw new ArgumentException("flowTrackingId cannot be null nor empty", "flowTrackingId");
				flowTrackingId = flowTrackingId.Replace(':', '.');
				// Setting the thread's current engine makes the lookups in the rollback below
				// resolve to this engine.
				CurrentEngine = FlowEngine.GetEngine(flowTrackingId);
				PrimaryFlowTrackingData topData = GetEngine(flowTrackingId).GetTopFlowTrackingData();

				// The last current step's run data is removed before the rollback. The given step
				// is then completed with the supplied result, as if it had just returned it.
				RunningStepData lastData = topData.GetCurrentSteps().LastOrDefault();
				if (lastData != null)
				{
					GetFlowTrackingData(flowTrackingId).RemoveStepRunData(lastData, true, true);
				}
				
				topData.RollbackToStep(flowTrackingId, stepTrackingId, true);
				GetEngine(flowTrackingId).Done(flowTrackingId, stepTrackingId, resultData);
				FlowExecutionStateInstruction instr = topData.GetInstructionForCurrentUser();

				log.Debug(string.Format("instruction = '{0}'", instr));
				return instr;
			}
			catch (Exception err)
			{
				log.Error(err);
				return new ExceptionResultInstruction(flowTrackingId, stepTrackingId, err);
			}
		}

		/// <summary>
		/// The step must be one of the top flow's current steps. Its run data is removed and it is
		/// queued again under the same tracking id with its start data. Argument and lookup
		/// failures throw; only the instruction lookup's failure becomes an
		/// ExceptionResultInstruction.
		/// </summary>
		public static FlowExecutionStateInstruction RerunStep(string flowTrackingId, string stepTrackingId)
		{
			if (string.IsNullOrEmpty(flowTrackingId))
				throw new ArgumentException("flowTrackingId cannot be null nor empty", "flowTrackingId");
			flowTrackingId = flowTrackingId.Replace(':', '.');
			CurrentEngine = FlowEngine.GetEngine(flowTrackingId);
			PrimaryFlowTrackingData pt = GetTopFlowTrackingData(flowTrackingId);
			AbstractFlowTrackingData td = GetFlowTrackingData(flowTrackingId);

			RunningStepData data = pt.GetCurrentSteps().FirstOrDefault(s => s.StepTrackingId == stepTrackingId);
			if (data == null)
				throw new Exception("Step data not found");

			td.RemoveStepRunData(data, true, true);
			GetEngine(flowTrackingId).RunStepWithTrackingId(flowTrackingId, data.GetFlowStep(false), data.FlowDataAtStepStart ?? td.LastFlowStateData, stepTrackingId, td);

			try
			{
				FlowExecutionStateInstruction instr = pt.GetInstructionForCurrentUser();
				log.Debug(string.Format("instruction = '{0}'", instr));
				return instr;

			}
			catch (Exception err)
			{
				log.Error(err);
				return new ExceptionResultInstruction(flowTrackingId, stepTrackingId, err);
			}
		}

		/// <summary>
		/// Resets the top result, then takes the step to go back from: the last current step, or
		/// else the last historical one. It optionally refuses to leave an active assignment,
		/// completes that step, and can move further back to the newest step of a given type.
		/// RollbackToStep then re-queues the target step. With popInstructions false it returns
		/// null instead of an instruction.
		/// </summary>
		public static FlowExecutionStateInstruction RestartAtStep(string flowTrackingId, string stepTrackingId, Type onlyRollbackToType = null, bool throwException = false, bool checkForAssigned = false, bool popInstructions = true)
		{
			if (string.IsNullOrEmpty(flowTrackingId))
				throw new ContinueNotAllowedException("flowTrackingId cannot be null nor empty");

			flowTrackingId = flowTrackingId.Replace(':', '.');

			PrimaryFlowTrackingData pt = GetTopFlowTrackingData(flowTrackingId);
			if (pt == null)
				throw new ContinueNotAllowedException("Flow data not found " + flowTrackingId);
			PrimaryFlowTrackingData eng = GetEngine(flowTrackingId).GetTopFlowTrackingData();
			eng.Result = null;  // reset the result in this case since were going back to the beginning.
			CurrentEngine = GetEngine(flowTrackingId);

			RunningStepData lastData = eng.GetCurrentSteps().LastOrDefault();
			if (lastData == null)
			{
				lastData = eng.allHistoricalSteps.LastOrDefault();
			}
			if (lastData == null)
			{
				throw new ContinueNotAllowedException(string.Format("There is no current step in flowTrackingId = {0}", eng.FlowTrackingID));
			}

			// prevent continue if this step has an assignment, because we want to preserve the active assignment
			if (checkForAssigned)
			{
				var customStepData = lastData.GetStepCustomData<FormWrapperStepData>();
				if (customStepData != null && customStepData.AssignmentId != null)
				{
					// A step holding a form assignment may only be restarted at that same step;
					// any other target throws ContinueNotAllowedException.
					if (lastData.FlowTrackingId != flowTrackingId || lastData.StepTrackingId != stepTrackingId)
					{
						throw new ContinueNotAllowedException("You cannot restart a flow that has a current assignment");
					}
				}
			}

			lastData.GetFlowStep(false).OnComplete(lastData);

			if (onlyRollbackToType != null)
			{
				if (!onlyRollbackToType.IsAssignableFrom(lastData.GetFlowStep(false).WrappedStep.GetType()))
				{
					// History is searched newest first, and the first step whose wrapped type is
					// assignable to the requested type becomes the step to roll back from.
					IEnumerable<RunningStepData> rsdEnu = eng.allHistoricalSteps.ToArray().Reverse();
					foreach (RunningStepData d in rsdEnu)
					{
						if (onlyRollbackToType.IsAssignableFrom(d.GetFlowStep(false).WrappedStep.GetType()))
						{
							lastData = d;
							break;
						}
					}
					lastData.GetFlowStep(false).OnComplete(lastData);
				}
			}

			// Without a target step, the flow goes back to the step chosen above, under that
			// step's own flow id.
			if (string.IsNullOrEmpty(stepTrackingId))
			{
				stepTrackingId = lastData.StepTrackingId;
				flowTrackingId = lastData.FlowTrackingId;
			}
			RollbackToStep(lastData.FlowTrackingId, lastData.StepTrackingId, flowTrackingId, stepTrackingId, onlyRollbackToType);

			if(!popInstructions)
				return null;

			log.Debug("flow stopped. Evaluating flow for state instruction");


			try
			{
				FlowExecutionStateInstruction instr = eng.GetInstructionForCurrentUser();
				log.Debug(string.Format("instruction = '{0}'", instr));
				return instr;
            }
			catch (Exception err)
			{
				if (throwException)
				{
					throw new Exception("Error getting instructions for user", err);
				}
				return new ExceptionResultInstruction(flowTrackingId, stepTrackingId, err);
			}
		}

		/// <summary>
		/// Finds the step to roll back from; a failure there is only logged. With a type filter, it
		/// searches the executed steps in ReverseSort order for the first step of that type. It
		/// then decides which step runs again, removes the current step's run data, picks the data
		/// to give it, and queues it under its original tracking id.
		/// </summary>
		static void RollbackToStep(string flowTrackingID, string stepTrackingID, string prevFlowTrackingId, string prevStepTrackingId, Type onlyRollbackToType = null)
		{
			prevFlowTrackingId = prevFlowTrackingId.Replace(':', '.');
			flowTrackingID = flowTrackingID.Replace(':', '.');
			FlowEngine engine = GetEngine(flowTrackingID);

			CurrentEngine = engine;

			FlowStep priorStep = null;
			try
			{
				priorStep = engine.GetFlowStep(flowTrackingID, stepTrackingID);
			}
			catch (Exception err)
			{
				log.Error("could not find prior step: loading from history " + err.ToString()); 
			}

			if (onlyRollbackToType != null)
			{
				if (priorStep == null || !onlyRollbackToType.IsAssignableFrom(priorStep.WrappedStep.GetType()))
				{
					log.Debug("trying to any step to start with in terms of rollback");
					var ge = new List<RunningStepData>(engine.GetTopFlowTrackingData().GetAllExecutedSteps());
					ge.Sort(new PrimaryFlowTrackingData.ReverseSort());
					foreach (var d in ge)
					{
						try
						{
							priorStep = engine.GetFlowStep(d.FlowTrackingId, d.StepTrackingId);
						}
						catch { }
						if (priorStep != null && onlyRollbackToType.IsAssignableFrom(priorStep.WrappedStep.GetType()))
						{
							flowTrackingID = d.FlowTrackingId;
							stepTrackingID = d.StepTrackingId;
							break;
						}
					}
				}
			}
			
			if (priorStep == null)
			{
				throw new ContinueNotAllowedException("No historical step found");
			}

			
			PreviousStepToRun prev = null;
			// When both id pairs match, the same step runs again. A step that is IFindPriorStep
			// decides for itself what ran before it. Otherwise the step recorded under the earlier
			// ids is used.
			if (flowTrackingID == prevFlowTrackingId && stepTrackingID == prevStepTrackingId)
			{
				prev = new PreviousStepToRun() { FlowTrackingId = flowTrackingID, Step = priorStep, StepTrackingId = stepTrackingID };
				
			}
			else if (priorStep.WrappedStep is IFindPriorStep)
			{
				prev = ((IFindPriorStep)priorStep.WrappedStep).FindPreviousFormStep(flowTrackingID, stepTrackingID, prevFlowTrackingId, prevStepTrackingId);
			}
			else
			{
				// get the flow to run
				RunningStepData sd = engine.GetTopFlowTrackingData().GetFlowStepRunData(prevFlowTrackingId, prevStepTrackingId, true);
				prev = new PreviousStepToRun() { FlowTrackingId = prevFlowTrackingId, Step = sd.GetFlowStep(false), StepTrackingId = prevStepTrackingId };
			}

			if (prev == null) throw new ContinueNotAllowedException("There is no previous step");
			FlowStateData data = null;
			AbstractFlowTrackingData td = GetFlowTrackingData(flowTrackingID);
			RunningStepData curData = td.GetFlowStepRunData(stepTrackingID, false);
			data = curData.FlowDataAtStepStart;
			// Data comes from the step's start state, or the tracking entry's last state. When a
			// different earlier step is chosen, that step's own start state replaces it if it has
			// one.
			if (data == null)
				data = td.LastFlowStateData;
			td.RemoveStepRunData(curData, false, true);
			
			if (curData.StepTrackingId == prev.StepTrackingId && curData.FlowTrackingId == prev.FlowTrackingId)
			{
				if(curData.FlowDataAtStepStart != null)
					data = curData.FlowDataAtStepStart;
			}
			else
			{
				RunningStepData old = td.GetTopTrackingData().RollbackToStep(prev.FlowTrackingId, prev.StepTrackingId, false);
				if (old.FlowDataAtStepStart != null)
					data = old.FlowDataAtStepStart;
			}
			engine.RunStepWithTrackingId(prev.FlowTrackingId, prev.Step, data, prev.StepTrackingId);
		}

		/// <summary>
		/// Pops the most recently paused step and runs it on the top flow with the supplied data.
		/// It throws when nothing is paused.
		/// </summary>
		public static void Resume(string flowTrackingID, FlowStateData data)
		{
			FlowEngine engine = GetEngine(flowTrackingID);
			if (engine == null)
				throw new Exception(string.Format("Flow engine is not found by flow tracking id: {0}", flowTrackingID));
			PrimaryFlowTrackingData top = GetTopFlowTrackingData(GetTopFlowTrackingId(flowTrackingID));
			if (top.PausedSteps.Count == 0) throw new Exception("There are no flow steps to resume");
			PendingStepData pendingStep = top.PausedSteps.Pop();
			if (pendingStep == null) throw new Exception("The flow step to resume on is not set");
			engine.RunStep(top.FullFlowTrackingID, pendingStep.Step, data);
		}

		public static string Start(Flow flow, FlowStateData data, bool debug)
		{
			// The new Guid is passed as the flow tracking id, so the string returned is the new
			// run's flow tracking id. If the run ends in an ExceptionResult, this throws with its
			// message instead.
			var stepTrackingID = Guid.NewGuid().ToString();
			var trackingData = Start(flow, data, debug, stepTrackingID);

			if (trackingData.Result != null
                && typeof(TorveNor.Design.Flow.Service.Execution.ExceptionResult).IsAssignableFrom(trackingData.Result.GetType()))
				throw new Exception("Error Running Flow " + ((trackingData.Result as Service.Execution.ExceptionResult).ExceptionMessage),
						(trackingData.result as Service.Execution.ExceptionResult).ExceptionObject);
			return stepTrackingID;
		}

		public static PrimaryFlowTrackingData Start(Flow flow, FlowStateData data, bool debug, string flowTrackingId)
		{
			return Start(flow, data, debug, flowTrackingId, null);
		}
		public static PrimaryFlowTrackingData Start(Flow flow, FlowStateData data, bool debug, string flowTrackingId, string workQueueName, bool startedViaRunFlowAction)
		{
			return Start(flow, data, debug, flowTrackingId, workQueueName, startedViaRunFlowAction, null, null);
		}
		/// <summary>
		/// The main start path. It builds or reuses the tracking data, adds execution data and
		/// start data, registers the engine, sets up persistence and queues volunteer steps. A flow
		/// with a StartStep then runs synchronously through RunStep. A flow without one runs
		/// whatever volunteered, or completes at once, and otherwise throws.
		/// </summary>
		public static PrimaryFlowTrackingData Start(Flow flow, FlowStateData data, bool debug, string flowTrackingId, string workQueueName, bool startedViaRunFlowAction, DataPair[] executionData, PrimaryFlowTrackingData trackingData = null)
		{
            FlowEngine prev = _current;
            try
            {
                // When no id is given, a sequential Guid is used; colons in any id are then turned
                // into dots.
                if (flowTrackingId == null)
                    flowTrackingId = SequentialGuid.NewGuid().ToString();

                CaptureHeartbeat.CurrentCaptureData.AddFlowStartCall(flow.Name);

                if (log.IsInfoEnabled)
                {
                    if (debug) log.Info("[Debugging Flow] " + flow.Name);
                    else log.Info("[Starting Flow] " + flow.Name);
                }

                if (flow.InvalidWhenLoaded)
                    log.WarnFilteredForDuplicates("Flow: {0} is invalid when being executed", flow.Name);
                if (flow.disabled)
                    log.WarnFilteredForDuplicates("Flow {0} is disabled but is still being called", flow.Name);
                if (!flow.IsValidPerDates(DateUtilities.FastNow()))
                    log.WarnFilteredForDuplicates("Flow {0} is not valid because it is out of date range", flow.Name);
                FlowStarted(flow, debug);

                flowTrackingId = flowTrackingId.Replace(':', '.');
                if (trackingData == null)
                    trackingData = new PrimaryFlowTrackingData(flow.Id, flowTrackingId);

                if (executionData != null)
                {
                    Array.ForEach(executionData, d => trackingData.SetExecutionData(d.Name, d.OutputValue));
                }

                if (!string.IsNullOrEmpty(workQueueName))
                {
                    trackingData.SetExecutionData("WORK_QUEUE", workQueueName);
                }

                trackingData.StartedViaRunFlowAction = startedViaRunFlowAction;

                // The "Flow Data" entry carries the run's tracking id, and it is added before the
                // initial data and the behavior's input processing.
                data.Add("Flow Data", new FlowConstantData(flowTrackingId));

                AddInitialData(flow, data, trackingData);

                flow.GetFlowBehavior().ProcessInputValues(flow, data);
                FlowEngine flowEngine = new FlowEngine(trackingData);
                // TryAdd makes a second start with an existing tracking id fail with
                // ErrorRunningFlow, instead of replacing the running engine.
                if (!flowEngines.TryAdd(trackingData.FullFlowTrackingID, new FlowEngineDataStorage(flowEngine)))
                {
                    throw new ErrorRunningFlow("A flow with tracking id " + flowTrackingId + " already exists.", flow.Id);
                }
                ValidateFlow(flow, flowTrackingId);
                SetupFlowStartAction(flow, trackingData);

                if (data.ContainsValue(PERSISTENT_FOLDER_ID_NAME))
                {
                    bool autoRecordStateChanges = false;
                    if (data.ContainsValue(AUTO_RECORD_STATE_CHANGES_NAME))
                        autoRecordStateChanges = (bool)data[AUTO_RECORD_STATE_CHANGES_NAME];
                    trackingData.SetFlowPersistenceFolder(data[PERSISTENT_FOLDER_ID_NAME] as string, autoRecordStateChanges);
                    // When state changes are not recorded automatically, the top tracking data is
                    // told not to set a completed state by itself.
                    if (!autoRecordStateChanges)
                    {
                        trackingData.GetTopTrackingData().SetExecutionData(PrimaryFlowTrackingData.DO_NOT_AUTO_SET_COMPLETED_STATE_WHEN_UNSET, true);
                    }
                }

                // The volunteer checks and the first step both work from this state, so it must be
                // set before ProcessVolunteerSteps.
                trackingData.LastFlowStateData = data;
                ProcessVolunteerSteps(flow, trackingData);
                FlowStep[] stepRunning = flow.GetStepsOfType(typeof(StartStep));

                if (stepRunning == null || stepRunning.Length == 0)
                {
                    if (ArrayUtilities.IsNotEmpty(trackingData.GetAllQueuedSteps()))
                    {
                        if (!flowEngine.IsRunning())
                        {
                            lock (flowEngine)
                            {
                                // Without a StartStep, the result is built from the final state
                                // minus the declared inputs. Example: inputs "A" and state {A, B,
                                // C, Flow Data} give a "Done" result with B, C and Flow Data.
                                string[] dataAtStart = flow.InputData.Select(ld => ld.Name).ToArray();

                                if (!flowEngine.IsRunning())
                                    flowEngine.Start();

                                // Set flow result with input and output data only:
                                trackingData.Result = new Service.Execution.CompletedResult(new[] { new ResultData("Done", trackingData.LastFlowStateData.Where(ldd => !dataAtStart.Contains(ldd.Key)).ToArray()) });
                            }
                        }
                    }
                    else
                    {
                        // A flow that has neither a start step nor any volunteer step type cannot
                        // run at all and throws.
                        if (flow.GetStepsOfType(typeof(IVolunteerToRunStep)).IsEmpty())
                        {
                            throw new ErrorRunningFlow("Could not find start step", flow.Id);
                        }
                        string[] dataAtStart = flow.InputData.Select(ld => ld.Name).ToArray();
                        // Set flow result with input and output data only:
                        trackingData.Result = new Service.Execution.CompletedResult(new[] { new ResultData("Done", trackingData.LastFlowStateData.Where(ldd => !dataAtStart.Contains(ldd.Key)).ToArray()) });
                    }
                }
                else
                {
                    flowEngine.RunStep(trackingData.FullFlowTrackingID, stepRunning[0], data, trackingData);
                }
                return trackingData;
            }
            finally
            {
                // Puts back the engine that was current when Start was called, so a flow started
                // from inside another flow's step leaves the outer engine current.
                _current = prev;
            }

        }

        /// <summary>
        /// Queues volunteer steps that want to run. The candidates come from a
        /// VolunteerToRunStepsToCheck entry in the state data when one exists, otherwise from every
        /// volunteer step in the flow. Each candidate is given a fresh tracking id and the flow's
        /// last state.
        /// </summary>
        static void ProcessVolunteerSteps(Flow f, AbstractFlowTrackingData data)
		{
			if (!f.HasVolunteerSteps)
				return;

			FlowStep[] stepsToCheck = null;
			object dataMemberAsObject = null;
			if (data.LastFlowStateData != null && data.LastFlowStateData.TryGetValue(VolunteerToRunStepsToCheck.DATA_MEMBER_NAME, out dataMemberAsObject))
            {
				stepsToCheck = (dataMemberAsObject as VolunteerToRunStepsToCheck).Steps;
			}
            else
            {
				stepsToCheck = f.GetStepsOfType(typeof(IVolunteerToRunStep));
            }

			if (stepsToCheck.IsEmpty())
				return;

			foreach (FlowStep fs in stepsToCheck)
			{
				// queue it if the step specifies that it can run multiple times - or if it isn't already running in the current flow tracking id
				// and when it is already queued, we skip it
				if (!(fs.WrappedStep as IVolunteerToRunStep).CanRunMultipleTimes(data) &&
				    ((data.GetTopTrackingData().GetHistoricalDataForFlow(data.FullFlowTrackingID).Values.Any(v => v.GetFlowStep(false).Id == fs.Id) ||
				      data.GetTopTrackingData().GetCurrentSteps().Any(v => v.GetFlowStep(false).Id == fs.Id)) ||
				     data.GetTopTrackingData().GetAllQueuedSteps().Any(v => v.StepId == fs.Id)))
				{
					continue;
				}
				if ((fs.WrappedStep as IVolunteerToRunStep).ShouldRun(data))
				{
					PendingStepData pendingData = new PendingStepData(f, fs, data.FullFlowTrackingID, data.LastFlowStateData, data) { StepTrackingId = Guid.NewGuid().ToString() };
					data.GetTopTrackingData().AddQueuedStep(pendingData);
				}
			}
		}

		public static PrimaryFlowTrackingData Start(Flow flow, FlowStateData data, bool debug, string flowTrackingId, string workQueueName)
		{
			return Start(flow, data, debug, flowTrackingId, workQueueName, false);
		}

		public static string Start(Flow flow, FlowStateData data)
		{
			return Start(flow, data, false);
		}

		public static FlowExecutionStateInstruction Start(string flowId, params DataPair[] data)
		{
			// Any name given twice is rejected, and the error lists the duplicated values.
			if (DataUtilities.GetDuplicateValues(data).Length > 0)
			{
				throw new ErrorRunningFlow("Duplicate values in flow start: " + String.Join(", ", DataUtilities.GetDuplicateValues(data)), flowId);
			}

			// Convert old datapair to new dictionary.
			var constantData = new FlowStateData();
			if (data != null)
				Array.ForEach(data, dataValue => constantData.Add(dataValue.Name, dataValue.OutputValue));
			// The flow is resolved through GetFlow and started under a new sequential Guid, and
			// the caller receives the instruction for the current user.
			PrimaryFlowTrackingData trackingData = Start(GetFlow(flowId), constantData, false, SequentialGuid.NewGuid().ToString());
			FlowExecutionStateInstruction ins = trackingData.GetInstructionForCurrentUser();
			return ins;
		}

		public static FlowCompletedInstruction StartSyncFlow(string flowId, params DataPair[] data)
		{
			return StartSyncFlow(LoadFlowByID(flowId, false), new FlowStateData(data));
		}
		
		/// <summary>
		/// Runs a flow that must finish in one call. Background mode is set for the run and both
		/// instruction-stack flags are restored afterwards. The tracking data is built up front
		/// with IsRunningSync. The last instruction must be a completion: an exception instruction
		/// is rethrown wrapped, and anything else, such as a form, throws.
		/// </summary>
		public static FlowCompletedInstruction StartSyncFlow(Flow flow, FlowStateData data)
		{
			bool oldIsBackground = InstructionStack.IsBackground;
			bool oldExcpectingResult = InstructionStack.ExpectingResult;
			InstructionStack.IsBackground = true;
			try
			{
				PrimaryFlowTrackingData trackingData = new PrimaryFlowTrackingData(flow.Id, Guid.NewGuid().ToString());
				trackingData.IsRunningSync = true;
				PrimaryFlowTrackingData stackTrackData = Start(flow, data, false, trackingData.FlowTrackingID,null,false, new DataPair[0], trackingData);

				FlowExecutionStateInstruction ins = stackTrackData.GetLastInstruction();
				if (typeof (FlowCompletedInstruction).IsAssignableFrom(ins.GetType()))
				{
					return (FlowCompletedInstruction) ins;
				}

				if (typeof (ExceptionResultInstruction).IsAssignableFrom(ins.GetType()))
				{
					throw new Exception("Exception executing flow", (ins as ExceptionResultInstruction).ExceptionValue);
				}
				throw new Exception(
					"Flow must not have any async steps (like forms). Expected a FlowCompletedInstruction but got a " + ins.GetType().Name);
			}
			finally
			{
				InstructionStack.IsBackground = oldIsBackground;
				InstructionStack.ExpectingResult = oldExcpectingResult;
			}
		}

		public static FlowEngine GetEngine(string flowTrackingID)
		{
			// Resolves the top-level id, returns the engine found for it, or rebuilds and
			// registers one from the top tracking data; it throws if there is no tracking data.
			flowTrackingID = GetTopFlowTrackingId(flowTrackingID);

			FlowEngine eng = GetFlowEngineWithoutCreate(flowTrackingID);
			if (eng != null)
			{
				return eng;
			}
			PrimaryFlowTrackingData RunData = GetTopFlowTrackingData(flowTrackingID);
			if (RunData == null)
				throw new Exception("Could not find flow data " + flowTrackingID);
			return FlowEngine.RegisterFlowEngine(RunData);
		}

		public static FlowEngine GetEngine(string flowTrackingID, bool assumeFlowIsRunning)
		{
			return GetFlowEngineWithoutCreate(flowTrackingID, assumeFlowIsRunning) ?? GetEngine(flowTrackingID);
		}

		public static FlowEngine GetFlowEngineWithoutCreate(string flowTrackingID, bool assumeFlowIsRunning = true)
		{
			flowTrackingID = GetTopFlowTrackingId(flowTrackingID);
			// The engine running on this thread is checked first, so it is found even if its cache
			// entry is gone.
			FlowEngine cur = _current;
			if (cur != null && cur.FlowTrackingID == flowTrackingID) return cur;
            FlowEngineDataStorage dat = null;
			if (flowEngines.TryGetValue(flowTrackingID, out dat))
			{
				return dat.Engine;
			}
			return null;
			
		}

		/// <summary>
		/// Indexer assignment replaces any engine already stored under the id, unlike the TryAdd in
		/// Start.
		/// </summary>
		public static FlowEngine RegisterFlowEngine(PrimaryFlowTrackingData data)
		{
			FlowEngine eng = new FlowEngine(data); 
			flowEngines[data.FlowTrackingID] = new FlowEngineDataStorage(eng) ; 
			return eng;
		}

		public static PrimaryFlowTrackingData GetTopFlowTrackingData(string flowTrackingId)
		{
			return GetFlowTrackingData(GetTopFlowTrackingId(flowTrackingId)) as PrimaryFlowTrackingData;
		}

		public static AbstractFlowTrackingData GetFlowTrackingData(string flowTrackingID)
		{
			// When this thread is running the same top flow, its tracking data is used directly;
			// otherwise the tracking data is fetched through the cached engine.
			FlowEngine eng = GetCurrentEngine(false);
			if (eng != null && eng.FlowTrackingID == GetTopFlowTrackingId(flowTrackingID))
				return eng.GetTopFlowTrackingData().GetFlowTrackingData(flowTrackingID);

			PrimaryFlowTrackingData top = GetStoredTopFlowTrackingData(flowTrackingID, true);
			if (top == null)
			{
				return null;
			}
			AbstractFlowTrackingData flowData = top.GetFlowTrackingData(flowTrackingID);
			return flowData;
		}

		/// <summary>
		/// Top-level ids are 36-character Guid strings. Anything up to 36 characters is returned as
		/// it is, and a dot or colon at index 36 cuts the id there. Longer ids have colons turned
		/// into dots and are cut at the first dot, except ids starting with "agentFlow", which are
		/// kept whole.
		/// </summary>
		public static string GetTopFlowTrackingId(string flowTrackingID)
		{
			if (flowTrackingID.Length <= 36) return flowTrackingID;
			if (flowTrackingID[36] == '.') return flowTrackingID.Substring(0, 36);
			if (flowTrackingID[36] == ':') return flowTrackingID.Substring(0, 36);
            flowTrackingID = flowTrackingID.Replace(':', '.');
            if (flowTrackingID.Contains(".") && !flowTrackingID.StartsWith("agentFlow"))
			{
				// might be a modification of the FTID for agents, which cannot be split
				flowTrackingID = flowTrackingID.Split(new string[] { "." }, StringSplitOptions.RemoveEmptyEntries)[0];
			}
			return flowTrackingID;
		}

        public static FlowEngine CurrentEngine 
        { 
            // Throws when no engine is running on this thread; use GetCurrentEngine(false) or
            // EngineRunningOnThread to test first.
            get => GetCurrentEngine(true);
            internal set => _current = value;    
        }

		public static FlowEngine GetCurrentEngine(bool throwErrorIfNull)
		{
			if (_current == null && throwErrorIfNull) throw new Exception("Current engine is not set. Not running.");
            return _current;
		}

		public static bool EngineRunningOnThread { get => _current != null; }

		public static Flow CurrentFlow 
		{
			// The flow of the step most recently started by this thread's engine; throws when no
			// engine is running here.
			get { return CurrentEngine.currentFlow;  }
		}

		public static FlowStep CurrentFlowStep
		{
			get { return CurrentEngine.currentFlowStep; }
		}

		private Flow currentFlow; 

		private FlowStep currentFlowStep;

		/// <summary>
		/// Each current step that supports cancelling is cancelled with the reason "Cancel Flow
		/// Execution" before the engine is stopped. Its cache entry is kept unless
		/// CancelFlowExecution removes it.
		/// </summary>
		public static void StopFlowExecution(string flowTrackingID)
		{
			var engine = FlowEngine.GetEngine(flowTrackingID);
			PrimaryFlowTrackingData top = engine.GetTopFlowTrackingData();
			RunningStepData[] currentSteps = top.GetCurrentSteps();
			if (currentSteps != null)
			{
				foreach (RunningStepData currentStep in currentSteps)
				{
					if (currentStep.GetFlowStep(false).WrappedStep is IAsyncStepCancel)
					{
						((IAsyncStepCancel)currentStep.GetFlowStep(false).WrappedStep).Cancel(currentStep, "Cancel Flow Execution");
					}
				}
			}
			engine.Stop();
		}

		public static void CancelFlowExecution(string flowTrackingID)
		{
			StopFlowExecution(flowTrackingID);
			ClearStorage(flowTrackingID);
		}

		/// <summary>
		/// Maps a client event session id to the tracking id of the last run of each flow started
		/// for a page (flow id, folder id, page name and context id); an entry is dropped after 60
		/// minutes.
		/// </summary>
		private static TimeBoundCache<string, ConcurrentDictionary<string, string>> priorPageExecutions = new TimeBoundCache<string, ConcurrentDictionary<string, string>>(TimeSpan.FromMinutes(60), TimeSpan.FromMinutes(60));

		private static string GetPriorExecutionKey(string flowId, string folderId, string pageName, string contextId)
		{
			// Example: ("f1", "d2", "Home", null) gives "f1|d2|Home|", since string.Join writes
			// null parts as empty.
			return string.Join("|", flowId, folderId, pageName, contextId);
		}

		/// <summary>
		/// Cancels the earlier run of the flow that the same client session started for the same
		/// folder, page and context, as recorded by RecordPriorExecution.
		/// </summary>
		public static void CancelPriorExecutions(string clientEventSessionId, string flowId, string folderId, string pageName, string contextId)
		{
			// Nothing is done without a session id or a flow id.
			if (string.IsNullOrEmpty(clientEventSessionId) || string.IsNullOrEmpty(flowId))
			{
				return;
			}

			ConcurrentDictionary<string, string> priors = priorPageExecutions[clientEventSessionId];
			string flowTrackingId;
			// TryRemove takes the entry out as it is read, so each recorded run is cancelled at
			// most once.
			if (priors != null && priors.TryRemove(GetPriorExecutionKey(flowId, folderId, pageName, contextId), out flowTrackingId) && !string.IsNullOrEmpty(flowTrackingId))
			{
				CancelFlowExecution(flowTrackingId);
			}
		}

		/// <summary>
		/// Records the run just started for a page, so the next start of the same flow for the same
		/// folder, page and context cancels it.
		/// </summary>
		public static void RecordPriorExecution(string clientEventSessionId, string flowId, string folderId, string pageName, string contextId, string flowTrackingId)
		{
			if (string.IsNullOrEmpty(clientEventSessionId) || string.IsNullOrEmpty(flowId) || string.IsNullOrEmpty(flowTrackingId))
			{
				return;
			}

			// The per-session dictionary is created on the first record. A later run for the same
			// flow, folder, page and context overwrites the tracking id kept for that key.
			ConcurrentDictionary<string, string> priors = priorPageExecutions[clientEventSessionId];
			if (priors == null)
			{
				priors = new ConcurrentDictionary<string, string>();
				priorPageExecutions[clientEventSessionId] = priors;
			}
			priors[GetPriorExecutionKey(flowId, folderId, pageName, contextId)] = flowTrackingId;
		}

		internal static void StartUnitTesting()
		{
			UnitTesting = true;
		}

		internal static void EndUnitTesting()
		{
			UnitTesting = null;
		}

		internal static bool IsUnitTesting()
		{
			return UnitTesting != null;
		}

		/// <summary>
		/// Runs the action with the results of the flows it runs on this thread kept in, or left
		/// out of, the recent results.
		/// </summary>
		public static void RememberToRecentResult(bool remember, Action action)
		{
			// The previous value is restored in the finally block, so nested calls work. Example:
			// an outer false with an inner true returns to false once the inner action ends, even
			// if it throws.
			bool? previous = rememberToRecentResults;
			rememberToRecentResults = remember;
			try
			{
				action();
			}
			finally
			{
				rememberToRecentResults = previous;
			}
		}

		/// <summary>
		/// Copies onto a loaded flow what its registration holds about it.
		/// </summary>
		internal static void SetupFlow(Flow flow, ElementRegistration element)
		{
			flow.Name = element.Name;
			flow.InvalidWhenLoaded = element.ElementAttribute.Contains(ElementType.IsInvalid);
			flow.Id = element.ComponentRegistrationId;
			flow.beginDate = element.beginDate;
			flow.endDate = element.endDate;
			flow.disabled = !element.Enabled;
			flow.FolderId = element.EntityFolderID;
			flow.Source = element;
			flow.HasBreakingIssues = element.ElementAttribute.Contains(ElementType.HasBreakingIssues);

			// LoadComplete is called only after every registration field has been copied onto the
			// flow.
			flow.LoadComplete();
		}

		/// <summary>
		/// How the browser shows that the flow started.
		/// </summary>
		public static FlowRunUIBehavior GetFlowStartUIBehavior(Flow flow)
		{
			return flow.FlowRunUIBehavior;
		}

		public static Flow GetFlow(string flowID)
		{
			Flow flow = FlowEngine.GetFlowFromCache(flowID);
			if (flow == null)
			{
				// LoadFlowByID throws when no flow is found, so a null flow is never put in the
				// cache.
				flow = LoadFlowByID(flowID, false);
				FlowEngine.PutFlowInCache(flowID, flow);
			}
			return flow;
		}

		public static void RefreshFlow(Flow f)
		{
			// A null flow, or one without an id, is ignored.
			if (f == null || f.Id == null) return;
			PutFlowInCache(f.Id, f);
		}
	}
}
