/*
 * Runs flows under debugging, sampling and profiling, and manages per-user breakpoints and flow
 * unit tests. The Start* overrides and the private StarFlowDebug routines set a thread-static
 * debugging flag around each run and always reset it in finally. The flow engine can then look up
 * per-session FlowDebugInfo through IsDebugged and GetFlowDebuggingInfo. StartFlowDebug,
 * StartFlowSampling and ProfileFlowRun validate their input on the caller's thread, then queue the
 * run as a background thread job and return an id at once. Pause, resume and ignore requests only
 * change the shared FlowDebugInfo kept per session id, while breakpoints and unit tests are stored
 * through ORM objects.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using TorveNor.Data.ORMapper;
using TorveNor.Utilities.Data;
using TorveNor.ServiceLayer.Services;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.UnitTesting;

using TorveNor.Design.Properties;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.Design.Flow.Service.Debugging;
using TorveNor.Design.Flow.Service.Debugging.DebugData;
using TorveNor.Design.Flow.Service.Debugging.Samples;

using TorveNor.Utilities;
using TorveNor.ServiceLayer.Services.Folder;


namespace TorveNor.Design.Flow.Service.Debugging
{
	/// <exclude/>
	[AutoRegisterService("FlowDebugService", typeof(IFlowDebugService))]
	public class FlowDebugService : FlowExecutionService, IFlowDebugService
	{
        /// <summary>
        /// Logger scoped to this type.
        /// </summary>
        private Log log = new Log(typeof(FlowDebugService));

		/// <summary>
		/// orm for breakpoints
		/// </summary>
		/// <remarks>
		/// break points includes breakpoints that are always on and these are not cleared when not paused.
		/// So they can be stored in the database for when the debugger is back.
		/// </remarks>
		private ORM<FlowBreakpoint> bpORM = new ORM<FlowBreakpoint>();

        /// <summary>
        /// Does nothing beyond the base constructor; the shared instance is the static service
        /// field below.
        /// </summary>
        public FlowDebugService()
            : base()
        {
        }

        /// <summary>
        /// Gets a debugging helper object.
        /// </summary>
        /// <value>The instance.</value>
        new public static FlowDebugService Instance { get { return service; } }
        /// <summary>
        /// Single shared instance created when the class is first used and returned by Instance,
        /// which hides the base class Instance.
        /// </summary>
        static FlowDebugService service = new FlowDebugService();

		/// <summary>
		/// Debug state keyed by flow session or tracking id and shared by all threads. Entries are
		/// created on demand by GetFlowDebuggingInfo and removed only by StopDebugging.
		/// </summary>
		static SyncDictionary<string, FlowDebugInfo> debuggingInfo = new SyncDictionary<string, FlowDebugInfo>();

        /// <summary>
        /// Per-thread flag, so a debug run on one worker thread does not mark flows running on
        /// other threads as debugged.
        /// </summary>
        [ThreadStatic]
        static bool _debuggingOnThread = false;

		/// <summary>
		/// Parameters of the debug run active on this thread; GetFlowDebuggingInfo copies them into
		/// each FlowDebugInfo it creates.
		/// </summary>
		[ThreadStatic]
		internal static DebugParameters DebuggingParameters;

        // allow DebuggingOnThread to be overridden when a flow or sub flow must be debugged in a Global Debugging session.
        internal static bool DebuggingOnThread
        {
            // True when global debugging is on, even if this thread never set its own flag.
            get
            {
                // Because of this OR, setting the property to false does not turn debugging off
                // while DebugDataStorage.GlobalDebugging is true.
                return DebugDataStorage.GlobalDebugging || _debuggingOnThread;
            }
            // Writes only the thread-local part; the global switch is never changed here.
            set
            {
                _debuggingOnThread = value;
            }
        }
        /// <summary>
        /// Will check if the flow is being debugged.
        /// </summary>
        /// <param name="flowTrackingID">the flow id</param>
        /// <returns>returns true if the flow id or the current thread are being debugged</returns>
        public static new bool IsDebugged(string flowTrackingID)
        {
            // A session that already has debug info counts as debugged whatever thread asks.
            if (debuggingInfo.ContainsKey(flowTrackingID))
            {
                return true;
            }
            // When this thread is debugging, an unknown id is registered on the spot. Later
            // lookups from any thread then find it through the dictionary check above.
            if (DebuggingOnThread)
            {
                // Called only for its side effect of creating the entry; the returned info is
                // discarded.
                FlowDebugService.GetFlowDebuggingInfo(flowTrackingID);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Will check if the flow was paused.
        /// </summary>
        /// <param name="flowSessionId">the flow id</param>
        /// <returns>returns true if the flow id is currently paused</returns>
        public static bool IsPaused(string flowSessionId)
        {
            // Creates an empty entry for unknown ids, so an unknown session reads as not paused
            // rather than failing.
            FlowDebugInfo info = GetFlowDebuggingInfo(flowSessionId);
            // Reads the PauseNow request flag, which differs from the instance IsPaused that tests
            // whether PauseInfo has entries.
            return info.PauseNow;
        }

		/// <summary>
		/// returns debugging info or creates it if necessary
		/// </summary>
		/// <param name="flowDebugSessionID"></param>
		/// <returns></returns>
		internal static FlowDebugInfo GetFlowDebuggingInfo(string flowDebugSessionID)
		{

            // Lazily creates the entry. The new info takes this thread's DebuggingParameters,
            // which is null outside a StarFlowDebug run.
            if (!debuggingInfo.ContainsKey(flowDebugSessionID))
            {
                FlowDebugInfo fdi = new FlowDebugInfo();
                fdi.Parameters = DebuggingParameters;

                // Stored before being returned, so later calls for the same id get the same
                // object.
                debuggingInfo[flowDebugSessionID] =  fdi;
            }
            // Returns the dictionary's copy, which is the one just added or an earlier one.
            return debuggingInfo[flowDebugSessionID];
		}

        /// <summary>
        /// Starts the flow execution service
        /// </summary>
        /// <returns>Flow Execution State Instruction</returns>
        /// <param name="context">User Context</param>
        /// <param name="flowID">Flow ID</param>
        public override FlowExecutionStateInstruction StartFlow(AbstractUserContext context, string flowID )
        {
            // Marks this thread as debugging only for this call, so the base start logic and the
            // engine treat the flow as debugged.
            DebuggingOnThread = true;
            try
            {
                // The base call runs on this thread while the flag is set.
                return base.StartFlow(context, flowID);
            }
            finally
            {
                // Reset in finally so an exception does not leave a reused thread marked as
                // debugging. The flag returns to false, not to its earlier value.
                DebuggingOnThread = false;
            }
        }

        /// <summary>
        /// Starts the flow execution service
        /// </summary>
        /// <returns>Flow Execution State Instruction</returns>
        /// <param name="context">User Context</param>
        /// <param name="flowID">Flow ID</param>
        /// <param name="data">Data.</param>
        public override FlowExecutionStateInstruction StartFlowWithData(AbstractUserContext context, string flowID, DataPair[] data)
        {
            // Same wrapping as StartFlow, with the given input data passed through.
            DebuggingOnThread = true;
            try
            {
                return base.StartFlowWithData(context, flowID, data);
            }
            finally
            {
                DebuggingOnThread = false;
            }
        }

        /// <summary>
        /// Starts the flow execution service
        /// </summary>
        /// <returns>Flow Execution State Instruction</returns>
        /// <param name="context">User Context</param>
        /// <param name="flowID">Flow ID</param>
        /// <param name="data">Data.</param>
        /// <param name="flowTrackingId">Flow Tracking ID</param>
        public override FlowExecutionStateInstruction StartFlowWithDataAndTrackingId(AbstractUserContext context, string flowID, DataPair[] data, String flowTrackingId)
        {
            // Captured so the flag can be reset in finally before the value is returned.
            FlowExecutionStateInstruction retVal;
            DebuggingOnThread = true;
            try
            {
                // Goes to the static five-argument FlowExecutionService.StartFlowWithData overload
                // with the caller's tracking id, not to the base override.
                retVal = FlowExecutionService.StartFlowWithData(context, flowID, data, flowTrackingId, false);
            }
            finally
            {
                DebuggingOnThread = false;
            }

            return retVal;
        }

        /// <summary>
        /// Starts the flow execution service
        /// </summary>
        /// <returns>Flow Execution State Instruction</returns>
        /// <param name="context">User Context</param>
        /// <param name="flowID">Flow ID</param>
        /// <param name="contextId">Context identifier.</param>
        /// <param name="flowTrackingId">Flow Tracking ID</param>
		public override FlowExecutionStateInstruction StartFlowWithEditingDataAndTrackingId(AbstractUserContext context, string flowID, string contextId, string flowTrackingId)
		{
			FlowExecutionStateInstruction retVal;

			// The cast needs a DynamicObjectContextProvider; any other registered provider type
			// fails here, before the null check.
			DynamicObjectContextProvider provider = (DynamicObjectContextProvider)ContextProviderRegistration.Get(contextId, true, true);

			if (provider == null)
				throw new LoggedException(String.Format("provider not found for context '{0}'", contextId));

			if (provider.Target == null)
				throw new LoggedException("Target object is null");

			// The provider is unregistered before the run starts, so the context id cannot be used
			// again even if the flow then fails. Its Target.Data has already been read above.
			ContextProviderRegistration.UnregisterProvider(contextId);

			DebuggingOnThread = true;
			try
			{
				// The edited object's Data is passed directly as the flow input pairs.
				retVal = FlowExecutionService.StartFlowWithData(context, flowID, provider.Target.Data, flowTrackingId, false);
			}
			finally
			{
				DebuggingOnThread = false;
			}

			return retVal;
		}

		/// <summary>
		/// Starts the e flow execution service
		/// </summary>
		/// <returns>The flow execution.</returns>
		/// <param name="context">Context.</param>
		/// <param name="flowID">Flow I.</param>
		/// <param name="flowTrackingId">Flow tracking identifier.</param>
		public override FlowExecutionStateInstruction StartFlowWithTrackingId(AbstractUserContext context, string flowID, string flowTrackingId)
        {
            // Same pattern as StartFlowWithDataAndTrackingId, with no input data.
            FlowExecutionStateInstruction retVal;
            DebuggingOnThread = true;
            try
            {
                // An empty array is passed rather than null.
                retVal = FlowExecutionService.StartFlowWithData(context, flowID,
                                                                new DataPair[0], flowTrackingId, false);
            }
            finally
            {
                DebuggingOnThread = false;
            }

            return retVal;
        }


        /// <summary>
        /// Start Executing a Flow using unit test data
        /// </summary>
        /// <param name="context">User Context</param>
        /// <param name="flowId">Flow ID</param>
        /// <param name="unitTestId">Unit Test ID</param>
        /// <param name="flowTrackingId">Tracking ID to use for flow</param>
		/// <returns></returns>
		public FlowExecutionStateInstruction RunFlowWithUnitTestAndTrackingId(AbstractUserContext context, string flowId, string unitTestId, string flowTrackingId)
		{
			// Only the flow id is checked here; a null unitTestId is left to UnitTestHelper.
			if (flowId == null)
				throw new ArgumentNullException("flowId");

			// Reads the FlowUnitTestData extension attached to the unit test and fails if there is
			// none.
			FlowUnitTestData data = UnitTestHelper.GetUnitTestExtensionData<FlowUnitTestData>( unitTestId , true);

			if (data == null)
				throw new LoggedException("there's no FlowUnitTestData attached to UnitTest " + unitTestId);

            // Runs on the CloneUnitTestData result instead of handing data.Inputs to the flow
            // directly.
            DataPair[] inputData = UnitTestHelper.CloneUnitTestData(data.Inputs);

			// Calls the virtual override in this class, so the run has DebuggingOnThread set.
			// ToArray makes a further array copy.
			return StartFlowWithDataAndTrackingId(context, flowId, inputData.ToArray(), flowTrackingId);
		}


		/// <summary>
		/// Starts the flow execution, updating input data with values from contextId
		/// </summary>
		/// <param name="context">Context.</param>
		/// <param name="flowId">Flow identifier.</param>
		/// <param name="contextId">Context identifier.</param>
		/// <param name="flowTrackingId">Flow tracking identifier.</param>
		public FlowExecutionStateInstruction RunFlowWithEditingDataAndTrackingId(
			AbstractUserContext context, string flowId, string contextId, string flowTrackingId)
		{
			// Same provider lookup and checks as StartFlowWithEditingDataAndTrackingId, but the
			// provider stays registered here.
			DynamicObjectContextProvider provider = (DynamicObjectContextProvider)ContextProviderRegistration.Get(contextId, true, true);

			if (provider == null)
				throw new LoggedException(String.Format("provider not found for context '{0}'", contextId));

			if (provider.Target == null)
				throw new LoggedException("Target object is null");

			// The edited object's data goes through GetInputsFromUnitTestDynamicObjData first,
			// unlike StartFlowWithEditingDataAndTrackingId, which passes Target.Data as it is.
			DataPair[] dataPairs = UnitTestHelper.GetInputsFromUnitTestDynamicObjData(provider.Target.Data);

			return StartFlowWithDataAndTrackingId(context, flowId, dataPairs, flowTrackingId);
		}

		/// <summary>
		/// Starts executing a rule flow using the debugging information in the <paramref name="parameters"/>, creating tracking requests
		/// having the tracking ids specified in the <paramref name="parameters">parameters</paramref> (the required parameters are the
		/// last two; they identify the tracking ID that will be used to gather debugging information for the top level flow (and all of
		/// the rules within; this is the "debugging info")) and the individual tracking id that will be used to gather the tracking
		/// information for the target flow only and return basic debugging info (sane as the debug info for the top level flow if the
		/// target is also the top level flow). This includes a debugging info id, that can be used to get the debugging info for
		/// during and after the debugging has started.
		/// </summary>
		/// <param name="context"></param>
		/// <param name="parameters">Parameters for the debugging; takes both the id of the process model to debug and the "debugging info" id needed to collect the debugging information.</param>
		/// <returns>The "debugging info" info on this debugging session, including an debugging info id to track completion status and gather debugging info afer the session is completed (allows this service consumer to remain stateless).</returns>
		public DebugDataInfo StartFlowDebug(AbstractUserContext context, DebugParameters parameters)
        {
			// All validation and input gathering happen on the caller's thread, so bad ids or
			// missing unit test data raise errors to the caller before any job is queued.
			if (parameters == null)
				throw new BusinessRuleException("No parameters sent.");

			string flowID = parameters.FlowOrRuleId;
			if (string.IsNullOrWhiteSpace(flowID))
				throw new BusinessRuleException("'FlowOrRuleId' not specified.");

			// Loaded once here and captured by the queued job, so the job runs against this Flow
			// object without reloading it.
			Flow theFlow = FlowEngine.LoadFlowByID(flowID);
			FlowExecutionService.CheckFlowPermission(context, theFlow);

			if (theFlow == null)
				throw new BusinessRuleException("A flow with id '" + flowID + "' was not found.");

			// Merged inputs from explicit data, context, unit test and sample; see
			// GetFlowInputsFromDebugParameters for the order in which later sources win.
			Dictionary<string, object> inputs = GetFlowInputsFromDebugParameters(parameters, theFlow);

			// When the caller gives no top tracking id, a new GUID is used and returned in
			// DebugDataInfo so the caller can follow the run.
			string topTrackingId = parameters.TopTrackingId;
			if (string.IsNullOrWhiteSpace(topTrackingId))
				topTrackingId = Guid.NewGuid().ToString();

			// The same object is returned to the caller and passed to the job. The DebugDataId it
			// holds is what the caller later uses to read debug data without keeping state.
			DebugDataInfo debugDataInfo = new DebugDataInfo()
			{
				DebugDataId = string.IsNullOrWhiteSpace(parameters.DebuggingId) ? Guid.NewGuid().ToString() : parameters.DebuggingId,
				EntityType = DebugDataRootType.Flow,
				TrackingId = topTrackingId,
				EntityId = flowID
			};

			// The run happens on a worker thread, so the user context must be registered there as
			// root and removed again afterward.
			IThreadJob job = new DefaultThreadJob(() =>
			{
				UserContextHolder.RegisterAsRoot(context);

				try
				{
					// The merged dictionary becomes DataPair[] only inside the job, after all
					// input sources are applied.
					this.StarFlowDebug(theFlow, debugDataInfo, parameters, inputs.ToDataPairArray());
				}
				finally
				{
					UserContextHolder.UnRegisterAsRoot(context);
				}
			});

			// Queued to run as of now. The method returns before the flow starts, so callers must
			// poll using the returned ids.
			ThreadJobService.AddToQueue(DateUtilities.Now(), job, "Flow Debugging - " + topTrackingId);

			return debugDataInfo;
		}

		/// <summary>
		/// Overload for callers that hold only the DebugDataInfo; it loads the flow by EntityId and
		/// delegates.
		/// </summary>
		void StarFlowDebug(DebugDataInfo ddi, DebugParameters parameters, DataPair[] data)
		{
			Flow theFlow = FlowEngine.LoadFlowByID(ddi.EntityId);
			this.StarFlowDebug(theFlow, ddi, parameters, data);
		}

		/// <summary>
		/// Sets up thread and rule-engine debugging state, registers the debug data, runs the flow
		/// or unit test, and in finally undoes every setting in matching order.
		/// </summary>
		void StarFlowDebug(Flow flow, DebugDataInfo ddi, DebugParameters parameters, DataPair[] data)
		{
			// Both the thread flag and parameters must be set before Register and before any
			// engine call, because GetFlowDebuggingInfo copies DebuggingParameters into new
			// entries.
			DebuggingOnThread = true;
			DebuggingParameters = parameters;

			// The RuleEngine flags are set alongside the thread flags and cleared in the same
			// finally block.
			RuleEngine.IsDebugging = true;
			RuleEngine.DebuggingParams = parameters;

			// The id returned by Register is used only for the profiler lookup below; the push,
			// pop and end-date code use ddi.DebugDataId.
			string debuggingID = DebugDataStorage.Register(ddi, parameters);

			if (!String.IsNullOrWhiteSpace(ddi.DebugDataId))
			{
				// Pushed only when an id exists; the finally block pops with the same condition so
				// push and pop stay paired.
				DebugDataStorage.PushDebuggingId(ddi.DebugDataId);
			}
			// ProfileFlowRun adds the RUN_FLOW_PROFILER input, so its presence in InputData marks
			// the stored FlowDebugData as profiling. A null InputData gives null, and the == true
			// test treats that as false.
			if (parameters.InputData?.Any(p => p.Name == FlowEngine.RUN_FLOW_PROFILER) == true)
			{
				var debugData = DebugDataStorage.Retrieve(debuggingID, false) as FlowDebugData;
				if (debugData != null)
				{
					debugData.IsProfiling = true;
				}
			}
			// The checks below sit inside try so the finally cleanup runs even when they throw.
			try
			{
				// The run is marked as foreground for InstructionStack on this worker thread.
				InstructionStack.IsBackground = false;

				// Checked after registration, so a blank EntityId still goes through the cleanup
				// in finally.
				if (string.IsNullOrEmpty(ddi.EntityId))
					throw new ArgumentException("flowID cannot be null nor empty", "flowID");


				FlowExecutionStateInstruction resultInstruction;

				// With a unit test id the unit test path runs the flow and returns the resulting
				// instruction through the out parameter; otherwise the inherited data-start
				// overload runs it with the tracking id.
				if (!String.IsNullOrEmpty(parameters.UnitTestId))
				{
					UnitTestHelper.EvaluateUnitTestForFlow(parameters.UnitTestId, flow, out resultInstruction, true, true, ddi.TrackingId);
				}
				else
				{
					resultInstruction = StartFlowWithData(data, ddi.TrackingId, false, flow);
				}

				// When the flow ends in an exception result, the time of that instruction becomes
				// the debug data's End.
				if (resultInstruction is ExceptionResultInstruction exceptionResult)
				{
					// Need to mark the end date on the debug data, but only if the debugging wasn't stopped externally.
					if (DebugDataStorage.IsTrackingIdRegistered(ddi.TrackingId, out string _) && DebugDataStorage.Retrieve(ddi.DebugDataId, false) is FlowDebugData debugData)
					{
						// Set only when the tracking id is still registered and the stored data is
						// FlowDebugData, so a session stopped from outside keeps its own end
						// state.
						debugData.End = exceptionResult.InstructionDateTime;
					}
				}
			}
			finally
			{
				// Cleared to null and false, not to earlier values, so the worker thread carries
				// no debug state into its next job.
				DebuggingOnThread = false;
				DebuggingParameters = null;

				RuleEngine.IsDebugging = false;
				RuleEngine.DebuggingParams = null;

				if (!String.IsNullOrWhiteSpace(ddi.DebugDataId))
				{
					DebugDataStorage.PopDebuggingId(ddi.DebugDataId);
				}
			}
		}

        /// <summary>
        /// Starts a flow that will execute to collect sampling points.
        /// </summary>
        /// <param name="flowId">the root flow being sampled.</param>
        /// <param name="ddi">The debug data info. This method does not use the debugDataId but for backwards compatibility it stays.</param>
        /// <returns>A tracking id to track the flow.</returns>
        public DebugDataInfo StartFlowSampling(AbstractUserContext context, string flowId, DataPair[] sampleData, DebugDataInfo ddi)
		{
			// All DebugParameters are built inside the job from ddi and sampleData, and the type
			// is Sampling.
			IThreadJob job = new DefaultThreadJob(() =>
			{
				var debugParameters = new DebugParameters
				{
					FlowOrRuleId = ddi.EntityId,
					TopTrackingId = ddi.TrackingId,
					DebuggingId =ddi.DebugDataId,
					InputData = sampleData,
					FlowDebugType = FlowDebugType.Sampling,
					SendFlowExecutionStateInstruction = true
				};

				UserContextHolder.RegisterAsRoot(context);

				try
				{
					// Goes through the DebugDataInfo overload, which reloads the flow from
					// ddi.EntityId on the worker thread. Any missing flow therefore shows up only
					// there.
					this.StarFlowDebug(ddi, debugParameters, sampleData);
				}
				finally
				{
					UserContextHolder.UnRegisterAsRoot(context);
				}
			});

			ThreadJobService.AddToQueue(DateUtilities.Now(), job, "Flow Debugging - " + ddi.TrackingId);

			// The same ddi object is returned without change.
			return ddi;
		}

		/// <summary>
		/// Run the flow returning tracking debugging information.
		/// </summary>
		/// <param name="parameters">Parameters for the debugging; takes both the id of the process model to debug and the "debugging info" id needed to collect the debugging information.</param>
		/// <returns></returns>
		public string ProfileFlowRun(AbstractUserContext context, DebugParameters parameters)
		{
			// Same checks as StartFlowDebug, but here the permission check runs after the null
			// test.
			if (parameters == null)
				throw new BusinessRuleException("No parameters sent.");

			string flowId = parameters.FlowOrRuleId;
			if (string.IsNullOrWhiteSpace(flowId))
				throw new BusinessRuleException("'FlowOrRuleId' not specified.");

			Flow theFlow = FlowEngine.LoadFlowByID(flowId);

			if (theFlow == null)
				throw new BusinessRuleException("A flow with id '" + flowId + "' was not found.");

			FlowExecutionService.CheckFlowPermission(context, theFlow);

			Dictionary<string, object> inputs = GetFlowInputsFromDebugParameters(parameters, theFlow);

			string topTrackingId = parameters.TopTrackingId;
			if (string.IsNullOrWhiteSpace(topTrackingId))
				topTrackingId = Guid.NewGuid().ToString();

			// The run is a plain execution with the profiler flag, not a debug session. The job
			// therefore clears any debugging state left on the worker thread first.
			IThreadJob job = new DefaultThreadJob(() =>
			{
				UserContextHolder.RegisterAsRoot(context);

				// Only the thread part is cleared; DebugDataStorage.GlobalDebugging can still make
				// DebuggingOnThread read true.
				DebuggingOnThread = false;
				DebuggingParameters = null;

				try
				{
					InstructionStack.IsBackground = false;

					// Dictionary.Add throws ArgumentException if the merged inputs already hold a
					// RUN_FLOW_PROFILER key. This exception happens inside the job, not for the
					// caller.
					inputs.Add(FlowEngine.RUN_FLOW_PROFILER, FlowEngine.RUN_FLOW_PROFILER);

					// Calls the base method, skipping this class's override that would set
					// DebuggingOnThread.
					base.StartFlowWithDataAndTrackingId(context, flowId, inputs.ToDataPairArray(), topTrackingId);
				}
				finally
				{
					UserContextHolder.UnRegisterAsRoot(context);
				}
			});

			ThreadJobService.AddToQueue(DateUtilities.Now(), job, "Flow Profiling - " + topTrackingId);

			// The returned tracking id is the only handle the caller gets for finding the
			// profiling results.
			return topTrackingId;
		}

		/// <summary>
		/// Gets the input data from the debug parameters, the unit test and the sample.
		/// </summary>
		private static Dictionary<string, object> GetFlowInputsFromDebugParameters(DebugParameters parameters, Flow flow)
		{
			// here goes data pair from debug parameters
			Dictionary<string, object> inputs = (parameters.InputData ?? new DataPair[0]).ToDictionary();

			// Context data is applied in place to the inputs dictionary, checked against the
			// flow's declared inputs.
			if (!string.IsNullOrWhiteSpace(parameters.InputsContextId))
				DebugParametersUtil.ProcessInputDataFromContext(inputs, parameters.InputsContextId, flow.GetFlowInputs());

			// Unit test values overwrite earlier keys with the same name.
			if (!string.IsNullOrWhiteSpace(parameters.UnitTestId))
			{
				FlowUnitTestData data = UnitTestHelper.GetUnitTestExtensionData<FlowUnitTestData>(parameters.UnitTestId, true);

				// A unit test id with no FlowUnitTestData is an error, but a sample id with no
				// data is skipped quietly below.
				if (data == null)
					throw new BusinessRuleException("Provided unit test doesn't have any data.");

				var unitTestFlowData = UnitTestHelper.CloneUnitTestData( data.Inputs );
				foreach (DataPair pair in unitTestFlowData)
				{
					// Example: InputData {A=1}, unit test {A=2, B=3}, sample {B=4} gives A=2 after
					// this loop and B=4 after the sample loop.
					inputs[pair.Name] = pair.OutputValue;
				}
			}

			// Sample data is applied last, so it wins over both explicit inputs and the unit test.
			if (!string.IsNullOrWhiteSpace(parameters.SampleId))
			{
				var samplingDataData = SamplingDataHelper.GetSamplingData(parameters.SampleId, flow);

				if (samplingDataData != null)
				{
					// Sample pairs go through the same CloneUnitTestData step as unit test inputs
					// before being applied.
					var unitTestFlowData = UnitTestHelper.CloneUnitTestData( samplingDataData );
					foreach (DataPair pair in unitTestFlowData)
					{
						inputs[pair.Name] = pair.OutputValue;
					}
				}
			}

			return inputs;
		}


		#region IFlowDebugService Members

		/// <summary>
		/// Sets the debug options.
		/// </summary>
		/// <param name="flowSessionId">Flow session id.</param>
		/// <param name="options">Options.</param>
		public void SetDebugOptions(AbstractUserContext context, string flowSessionId, FlowDebugOptions[] options)
        {
            // Creates the session entry if it is missing, so options can be set before the flow
            // registers itself.
            FlowDebugInfo info = FlowDebugService.GetFlowDebuggingInfo(flowSessionId);
            // Replaces the whole options array; nothing is merged.
            info.Options = options;
        }
		/// <summary>
		/// Gets the current data description.
		/// </summary>
		/// <returns>The current data description.</returns>
		/// <param name="flowSessionId">Flow session id.</param>
		/// <param name="flowTrackingID">Flow tracking I.</param>
		public DataDescriptionDisplay[] GetCurrentDataDescription(AbstractUserContext context, string flowSessionId, string flowTrackingID)
        {
            return null;
        }
		/// <summary>
		/// Gets all contained data description.
		/// </summary>
		/// <returns>The all contained data description.</returns>
		/// <param name="flowSessionId">Flow session identifier.</param>
		/// <param name="flowTrackingID">Flow tracking I.</param>
		/// <param name="name">Name.</param>
		public DataDescriptionDisplay[] GetAllContainedDataDescription(AbstractUserContext context, string flowSessionId, string flowTrackingID, string name)
        {
            return null;
        }

		/// <summary>
		/// Gets the contained data description.
		/// </summary>
		/// <returns>The contained data description.</returns>
		/// <param name="flowSessionId">Flow session identifier.</param>
		/// <param name="flowTrackingID">Flow tracking I.</param>
		/// <param name="name">Name.</param>
		/// <param name="index">Index.</param>
		public DataDescriptionDisplay[] GetContainedDataDescription(AbstractUserContext context, string flowSessionId, string flowTrackingID, string name, int index)
        {
            return null;
        }

		/// <summary>
		/// Stops the debugging.
		/// </summary>
		/// <param name="flowSessionId">Flow session identifier.</param>
		public void StopDebugging(AbstractUserContext context, string flowSessionId)
        {
            // Blank ids are ignored, and an unknown id only triggers the engine stop call.
            if (!String.IsNullOrWhiteSpace(flowSessionId))
            {
                FlowDebugInfo _info = null;
                // The debug info is removed first, so IsDebugged stops reporting the session even
                // if stopping the engine fails.
                debuggingInfo.TryRemove(flowSessionId, out _info);
                try
                {
                    // Any exception from stopping the engine is swallowed, so stopping a session
                    // that has already ended does not fail.
                    FlowEngine.StopFlowExecution(flowSessionId);
                }
                catch { }
            }
        }

		/// <summary>
		/// Stops the debug sessions.
		/// </summary>
		/// <param name="sessionIds">The flow session ids</param>
		public void StopDebugSessions(AbstractUserContext context, string[] sessionIds)
		{
			// A null array is treated as an empty list of sessions.
			if(sessionIds == null)
			{
				sessionIds = new string[0];
			}
			foreach (var sessionId in sessionIds)
            {
                // Each id goes through StopDebugging, so blank entries are skipped and one engine
                // failure does not stop the rest.
                this.StopDebugging(context, sessionId);
            }
		}

		/// <summary>
		/// Pauses the execution of the Flow.
		/// </summary>
		/// <param name="flowSessionId">Flow session identifier.</param>
		public void PauseExecution(AbstractUserContext context, string flowSessionId)
        {
            // Only sets the request flag that the engine reads through IsPaused; it does not wait
            // for the flow to stop.
            FlowDebugInfo info = FlowDebugService.GetFlowDebuggingInfo(flowSessionId);
            info.PauseNow = true;
        }

		/// <summary>
		/// Starts to resume a Flow execution from where it paused.
		/// </summary>
		/// <param name="flowSessionId">Flow session identifier.</param>
		/// <param name="flowStateDataContextId">Optional flow state context id; to apply data saved in context to flow execution after resuming</param>
		public void ResumeExecution(AbstractUserContext context, string flowSessionId, string flowStateDataContextId)
        {
            // Clearing the flag lets the engine carry on. If no entry existed, a new one is
            // created in the unpaused state.
            FlowDebugInfo info = FlowDebugService.GetFlowDebuggingInfo(flowSessionId);
            info.PauseNow = false;

            // Only with a context id is the engine resumed with state data read from that context,
            // so edits made while paused are applied.
            if (!string.IsNullOrEmpty(flowStateDataContextId))
            {
	            FlowStateData flowStateData = FlowPausedEvent.GetFlowStateDataFromContext( flowStateDataContextId );
	            FlowEngine.Resume( flowSessionId, flowStateData );
            }
        }

		/// <summary>
		/// Executes one step of the Flow.
		/// </summary>
		/// <param name="flowSessionId">Flow session id.</param>
		public void ExecuteOneStep(AbstractUserContext context, string flowSessionId)
        {
            // Sets the same PauseNow flag that PauseExecution sets.
            FlowDebugInfo info = FlowDebugService.GetFlowDebuggingInfo(flowSessionId);
            info.PauseNow = true;
        }

		/// <summary>
		/// Determines whether the flow is paused or not.
		/// </summary>
		/// <returns><c>true</c> if this instance is paused the specified flowSessionId; otherwise, <c>false</c>.</returns>
		/// <param name="flowSessionId">Flow session id.</param>
		public bool IsPaused(AbstractUserContext context, string flowSessionId)
        {
            // Reports paused only when the engine has recorded PauseInfo entries. An unknown id
            // gets a new empty entry as a side effect.
            return (FlowDebugService.GetFlowDebuggingInfo(flowSessionId).PauseInfo != null
                && FlowDebugService.GetFlowDebuggingInfo(flowSessionId).PauseInfo.Length > 0);
        }

		/// <summary>
		/// Gets the pause information.
		/// </summary>
		/// <returns>The pause information.</returns>
		/// <param name="flowSessionId">Flow session id.</param>
		public FlowPauseInfo[] GetPauseInformation(AbstractUserContext context, string flowSessionId)
        {
            // Returns the stored array as it is, which may be null. Unknown ids create an entry.
            return FlowDebugService.GetFlowDebuggingInfo(flowSessionId).PauseInfo;
        }
		/// <summary>
		/// Gets the flow debug info.
		/// </summary>
		/// <returns>The flow debug info.</returns>
		/// <param name="flowSessionId">The Flow session id</param>
		public FlowDebugInfo GetFlowDebugInfo(AbstractUserContext context, string flowSessionId)
        {
            // IsDebugged may itself create the entry when this thread is debugging; otherwise
            // unknown ids give null instead of a new entry.
            if (FlowDebugService.IsDebugged(flowSessionId))
            {
                return FlowDebugService.GetFlowDebuggingInfo(flowSessionId);
            }
            return null;
        }

		/// <summary>
		/// Ignores all breakpoints in Session.
		/// </summary>
		/// <param name="flowSessionId">Flow session id.</param>
		public void IgnoreBreakpointsInSession(AbstractUserContext context, string flowSessionId)
        {
            // Sets a session-wide switch; the stored breakpoints themselves stay in place.
            FlowDebugService.GetFlowDebuggingInfo(flowSessionId).AllBreakpointsDisabled = true;
        }

		/// <summary>
		/// Ignores all breakpoints in session for a specific flow.
		/// </summary>
		/// <param name="flowSessionId">Flow session identifier.</param>
		/// <param name="flowID">Flow I.</param>
		public void IgnoreBreakpointsInSessionForFlow(AbstractUserContext context, string flowSessionId, string flowID)
        {
            // Builds a new array instead of changing the old one, so code already holding the old
            // array is unaffected.
            FlowDebugInfo info = FlowDebugService.GetFlowDebuggingInfo(flowSessionId);
            List<string> flowsIgnored = new List<string>();
            if (info.FlowsWithBreakpointsIgnored != null)
            {
                flowsIgnored.AddRange(info.FlowsWithBreakpointsIgnored);
            }
            // Keeps flow ids unique, so repeated calls add nothing more.
            if (!flowsIgnored.Contains(flowID))
            {
                flowsIgnored.Add(flowID);
            }
            info.FlowsWithBreakpointsIgnored = flowsIgnored.ToArray();
        }

		/// <summary>
		/// Ignores individual breakpoint in Session.
		/// </summary>
		/// <param name="flowSessionId">Flow session id.</param>
		public void IgnoreBreakpointsInSessionForFlowStep(AbstractUserContext context, string flowSessionId, string flowID, string flowStepID)
        {
            // Only a breakpoint the current account actually stored for this flow step can be
            // ignored; otherwise the call does nothing.
            FlowBreakpoint bp = this.GetMyBreakpointsForFlowStep(context, flowID, flowStepID);
            if (bp != null)
            {
                FlowDebugInfo info = FlowDebugService.GetFlowDebuggingInfo(flowSessionId);
                List<FlowBreakpoint> bpsIgnored = new List<FlowBreakpoint>();
                if (info.BreakpointsIgnored != null)
                {
                    bpsIgnored.AddRange(info.BreakpointsIgnored);
                }
                // Duplicates are checked with List.Contains on FlowBreakpoint objects, and the
                // result is assigned back as a new array.
                if (!bpsIgnored.Contains(bp))
                {
                    bpsIgnored.Add(bp);
                }
                info.BreakpointsIgnored = bpsIgnored.ToArray();
            }
        }

		/// <summary>
		/// Gets my breakpoints.
		/// </summary>
		/// <returns>The breakpoints.</returns>
		/// <param name="context">User context.</param>
		public FlowBreakpoint[] GetMyBreakpoints(AbstractUserContext context)
        {
			// Breakpoints belong to an account; only rows for the caller's account id are
			// returned.
			return this.bpORM.Fetch(new FieldWhereCondition("account_id", QueryMatchType.Equals, context.GetAccount().AccountID){ FieldConverter = new KeyFieldConverter() });
		}

		/// <summary>
		/// Gets my breakpoints for flow.
		/// </summary>
		/// <returns>The flow breakpoints.</returns>
		/// <param name="context">User context.</param>
		/// <param name="flowID">Flow I.</param>
		public FlowBreakpoint[] GetMyBreakpointsForFlow(AbstractUserContext context, string flowID)
        {
			// Filters on account and flow; each condition uses KeyFieldConverter, as in the other
			// fetches.
			return this.bpORM.Fetch(
				new FieldWhereCondition("account_id", QueryMatchType.Equals, context.GetAccount().AccountID){ FieldConverter = new KeyFieldConverter() }, 
				new FieldWhereCondition("flow_id", QueryMatchType.Equals, flowID){ FieldConverter = new KeyFieldConverter() });
		}

		/// <summary>
		/// Gets my breakpoints for a flow step.
		/// </summary>
		/// <returns>The flow breakpoints for flow sate.</returns>
		/// <param name="context">User context.</param>
		/// <param name="flowID">Flow I.</param>
		/// <param name="flowStepID">Flow step I.</param>
		public FlowBreakpoint GetMyBreakpointsForFlowStep(AbstractUserContext context, string flowID, string flowStepID)
        {
            // Filters on account, flow and step; only the first matching row is used.
            FlowBreakpoint[] bps = this.bpORM.Fetch(
				new FieldWhereCondition("account_id", QueryMatchType.Equals, context.GetAccount().AccountID){ FieldConverter = new KeyFieldConverter() },
				new FieldWhereCondition("flow_id", QueryMatchType.Equals, flowID){ FieldConverter = new KeyFieldConverter() },
				new FieldWhereCondition("flow_step_id", QueryMatchType.Equals, flowStepID){ FieldConverter = new KeyFieldConverter() });

            // Returns null when nothing matches. When duplicates exist the first row returned by
            // Fetch is used.
            if (bps != null && bps.Length > 0)
    			return bps[0];
            else
                return null;
        }

		/// <summary>
		/// Adds a breakpoint to a flow step.
		/// </summary>
		/// <param name="context">User context.</param>
		/// <param name="flowId">Flow identifier.</param>
		/// <param name="flowStepID">Flow step I.</param>
		public void AddBreakpoint(AbstractUserContext context, string flowId, string flowStepID)
        {
			// Stores a new record without looking for an existing one for the same account, flow
			// and step.
			bpORM.Store( new FlowBreakpoint()
			{
				AccountID = context.GetAccount().AccountID,
				FlowID = flowId,
				FlowStepID = flowStepID
			});
		}

		/// <summary>
		/// Clears all breakpoints.
		/// </summary>
		/// <param name="context">User context.</param>
		public void ClearAllBreakpoints(AbstractUserContext context)
        {
			// Removes every breakpoint of the current account in every flow. These delete
			// conditions set no FieldConverter.
			this.bpORM.Delete(new FieldWhereCondition("account_id", QueryMatchType.Equals, context.GetAccount().AccountID));
		}

		/// <summary>
		/// Clears a Breakpoint.
		/// </summary>
		/// <param name="context">User context.</param>
		/// <param name="flowID">Flow I.</param>
		/// <param name="stepID">Step I.</param>
		public void ClearBreakpoint(AbstractUserContext context, string flowID, string stepID)
        {
			// Deletes only the rows matching account, flow and step.
			this.bpORM.Delete(
				new FieldWhereCondition("account_id", QueryMatchType.Equals, context.GetAccount().AccountID),
				new FieldWhereCondition("flow_id", QueryMatchType.Equals, flowID),
				new FieldWhereCondition("flow_step_id", QueryMatchType.Equals, stepID));
		}

		/// <summary>
		/// Clears the breakpoints in a flow.
		/// </summary>
		/// <param name="context">User context.</param>
		/// <param name="flowID">Flow I.</param>
		public void ClearBreakpointsInFlow(AbstractUserContext context, string flowID)
		{
			// Deletes the account's breakpoints for one flow and leaves other flows alone.
			this.bpORM.Delete(
				new FieldWhereCondition("account_id", QueryMatchType.Equals, context.GetAccount().AccountID),
				new FieldWhereCondition("flow_id", QueryMatchType.Equals, flowID));
		}

		/// <summary>
		/// Runs the flow (rule) given a a unit test.
		/// </summary>
		/// <param name="flowId">the flow to run.</param>
		public UnitTestResult EvaluateUnitTestForFlow(AbstractUserContext context, string flowId, string unitTestId)
		{
			// Runs outside any debug session, because this path does not set DebuggingOnThread.
			return UnitTestHelper.EvaluateUnitTestForFlow( unitTestId , FlowEngine.GetFlow( flowId ) );
		}


		/// <summary>
		/// Adds a unit test to a flow.
		/// </summary>
		/// <param name="flowId">a flow id</param>
		/// <param name="contextProvider">the context provider returned by CreateContextForAddUnitTest</param>
		/// <returns></returns>
		public string AddUnitTestFromContext(AbstractUserContext context, string flowId, DynamicObjectContextProvider contextProvider)
		{
			UnitTestInfo unitTestInfo;
			// The unit test name, inputs and related ids are read from the provider's edited
			// object through the out parameter.
			UnitTestHelper.GetUnitTestInfo(contextProvider.Target.Data, out unitTestInfo);

			return this.AddUnitTest(context, flowId, unitTestInfo);
		}

		/// <summary>
		/// Save unit test using provider to get all relevant info
		/// </summary>
		/// <param name="unitTestId"></param>
		/// <param name="contextProvider"></param>
		public void SaveUnitTestFromContext(string unitTestId, DynamicObjectContextProvider contextProvider)
		{
			UnitTestInfo unitTestInfo;
			UnitTestHelper.GetUnitTestInfo(contextProvider.Target.Data, out unitTestInfo);

			this.SaveUnitTest(unitTestId, unitTestInfo);
		}

		/// <summary>
		/// Adds a unit test data.
		/// </summary>
		/// <returns>The unit test data.</returns>
		/// <param name="flowId">Flow identifier.</param>
		/// <param name="unitTestInfo">Unit test info.</param>
		public string AddUnitTest(AbstractUserContext context, string flowId, UnitTestInfo unitTestInfo)
		{
			// Gets the flow's unit test folder id, passing true for the second argument.
			string unitTestFolderId = UnitTestHelper.GetUnitTestFolderId(flowId, true);

			UnitTest unitTest = new UnitTest();

			// The display name and entity name both come from the same name.
			unitTest.DisplayName = unitTestInfo.Name;
			unitTest.EntityName = unitTestInfo.Name;
			unitTest.ForElementRegistrationId = flowId;
			unitTest.EntityFolderID = unitTestFolderId;

			// Links the new unit test to the flow through ForElementRegistrationId and stores the
			// flow-specific data as its extension data.
			unitTest.ExtensionData = new FlowUnitTestData()
			{
				Inputs = unitTestInfo.Inputs,
				RunUnitTestRuleId = unitTestInfo.ResultEvalRuleId, //Note: can be null here - it'll be filled when unit test is run
                InputDataSource = unitTestInfo.InputDataSource,
                FlowAsDataSourceId = unitTestInfo.FlowAsDataSourceId
            };

			ORM<UnitTest> orm = new ORM<UnitTest>();
			orm.Store(unitTest);

			// The Id is read after Store, so it is the id of the saved record.
			return unitTest.Id;
		}

		private void SaveUnitTest(string unitTestId, UnitTestInfo unitTestInfo)
		{
			ORM<UnitTest> orm = new ORM<UnitTest>();
			// Updates an existing record; an unknown id throws and nothing is stored.
			UnitTest existingUnitTest = orm.Fetch(unitTestId);

			if (existingUnitTest == null)
				throw new LoggedException($"UnitTest not found with Id: {unitTestId}");

			existingUnitTest.DisplayName = unitTestInfo.Name;
			existingUnitTest.EntityName = unitTestInfo.Name;

			// Extension data of another type is replaced by a new FlowUnitTestData; nothing is
			// merged into the old object.
			FlowUnitTestData existingData = existingUnitTest.ExtensionData as FlowUnitTestData;

			if (existingData == null)
			{
				existingData = new FlowUnitTestData();
				existingUnitTest.ExtensionData = existingData;
			}

			// Inputs and InputDataSource are always overwritten, even with null values.
			existingData.Inputs = unitTestInfo.Inputs;
			existingData.InputDataSource = unitTestInfo.InputDataSource;
            // An empty rule id or data-source flow id leaves the stored value unchanged, so these
            // fields cannot be cleared through this method.
            if (!string.IsNullOrEmpty(unitTestInfo.ResultEvalRuleId))
            {
                existingData.RunUnitTestRuleId = unitTestInfo.ResultEvalRuleId;
            }
            if (!string.IsNullOrEmpty(unitTestInfo.FlowAsDataSourceId))
            {
                existingData.FlowAsDataSourceId = unitTestInfo.FlowAsDataSourceId;
            }
			orm.Store(existingUnitTest);
		}

		/// <summary>
		/// Adds a unit test data.
		/// </summary>
		/// <returns>The unit test data.</returns>
		/// <param name="flowId">Flow identifier.</param>
        /// <param name="contextId">The id of the context provider with additional data</param>
		public UnitTest AddUnitTestFromContextId(AbstractUserContext context, string flowId, string contextId)
		{
			// The context id must name a BlenderContextProvider whose first inner provider holds
			// the edited unit test.
			BlenderContextProvider blender = ContextProviderRegistration.Get(contextId, true, true) as BlenderContextProvider;
            // Only the first inner provider is used, and it is cast to
            // DynamicObjectContextProvider.
            DynamicObjectContextProvider dynContextProvider = (DynamicObjectContextProvider)blender.GetProviders().FirstOrDefault();

			string ID = AddUnitTestFromContext(context, flowId, dynContextProvider);
			// The context edit is completed as Saved after the unit test is stored.
			ContextProviderService.Instance.EditComplete(context, contextId, EditCompleteType.Saved);

			// The stored unit test is fetched again by id and returned; a null id returns null.
			if (ID != null)
			{
				ORM<UnitTest> orm = new ORM<UnitTest>();
				return orm.Fetch(ID);
			}

			return null;
		}

		/// <summary>
		/// Updates an existing unit test
		/// </summary>
		/// <param name="unitTestId">Id of the unit test that we editting</param>
		/// <param name="contextId">Context Id</param>
		public void SaveUnitTestFromContextId(AbstractUserContext context, string unitTestId, string contextId)
		{
			// An empty id is rejected here, before any context lookup.
			if (string.IsNullOrEmpty(unitTestId))
				throw new ArgumentNullException(nameof(unitTestId));

			BlenderContextProvider blender = ContextProviderRegistration.Get(contextId, true, true) as BlenderContextProvider;
			// Uses the same blender-first-provider lookup as AddUnitTestFromContextId, but here
			// the edit context is not completed.
			DynamicObjectContextProvider dynContextProvider = (DynamicObjectContextProvider)blender.GetProviders().FirstOrDefault();
			SaveUnitTestFromContext(unitTestId, dynContextProvider);
		}

		/// <summary>
		/// Creates the context for add unit test.
		/// </summary>
		/// <returns>The context for add unit test.</returns>
		/// <param name="flowId">Flow identifier.</param>
		public DynamicObjectContextProvider CreateContextForAddUnitTest( AbstractUserContext context, string flowId)
        {
            // The flow is loaded with FlowEngine.GetFlow and passed to UnitTestService to build
            // the provider.
            var contextProvider = UnitTestService.CreateContextProviderToAddUnitTestForFlow(FlowEngine.GetFlow(flowId));

            // Hooks up unit test validation, so issues are reported while the user edits the new
            // unit test.
            contextProvider.GetValidationIssuesEvent += UnitTestService.GetUnitTestValidationIssues;

            return contextProvider;
        }


        /// <summary>
        /// Gets the unit tests for flow.
        /// </summary>
        /// <returns>The unit tests for flow.</returns>
        /// <param name="flowId">Flow identifier.</param>
        public UnitTest[] GetUnitTestsForFlow(AbstractUserContext context, string flowId)
        {
            // Returns whatever UnitTestHelper.GetFlowUnitTests finds for the flow id.
            return UnitTestHelper.GetFlowUnitTests(flowId);
        }

		/// <summary>
		/// Deletes the unit test.
		/// </summary>
		/// <param name="unitTestId">Unit test identifier.</param>
		public void DeleteUnitTest(AbstractUserContext userContext, string unitTestId)
        {
			// Passes straight to UnitTestHelper.DeleteUnitTest; there is no check here.
			UnitTestHelper.DeleteUnitTest(unitTestId);
		}

		/// <summary>
		/// Gets the edited unit test dynamic object.
		/// </summary>
		/// <returns>The edited unit test dynamic object.</returns>
		/// <param name="userContext">User context.</param>
		/// <param name="contextId">Context identifier.</param>
		public DynamicObject GetEditedUnitTestDynamicObject( AbstractUserContext userContext, string contextId)
        {
            // Looks up the edit context; a missing provider gives null instead of an error.
            DynamicObjectContextProvider ddp = (DynamicObjectContextProvider)ContextProviderRegistration.Get(contextId, true, true);
            if (ddp != null)
			{
				// The edited object goes through SelveNo.EnsureClientSideData before being
				// returned.
				return SelveNo.EnsureClientSideData(ddp.Target);
			}
            return null;
        }

		/// <summary>
		/// Gets the name of the override debug UIC lass.
		/// </summary>
		/// <returns>The override debug UIC lass name.</returns>
		/// <param name="context">Context.</param>
		/// <param name="flowId">Flow identifier.</param>
		public string GetOverrideDebugUIClassName(AbstractUserContext context, string flowId)
		{
			// Reads the stored registration; an unknown id throws EntityNotFoundException with the
			// type and id filled in.
			ElementRegistration registreedFlow = ConfigurationStorageService.GetInternal( context, flowId);
			if (registreedFlow == null)
				throw new EntityNotFoundException($"Flow {flowId} was not found")
				{
					EntityTypeName = typeof(ElementRegistration).FullName,
					EntityID = flowId
				};

			Flow flow = registreedFlow.CreateObject<Flow>();

			// A class name set in the flow's behavior takes priority over the fixed name returned
			// below.
			string overrideClass = flow.GetFlowBehavior().OverrideDebugUIClassName;
			if (!string.IsNullOrEmpty(overrideClass))
				return overrideClass;

			// Without an override, this method always returns the same fixed class name.
			if (!registreedFlow.Outputs.IsEmpty())
			{
				if (registreedFlow.Outputs.Where(p => !p.DataOutputs.IsEmpty()).Count() > 0)
				{
					return "Silverdark.Designers.Flows.UnitTestFlowDebugger";
				}
			}
			return "Silverdark.Designers.Flows.UnitTestFlowDebugger";
		}

		/// <summary>
		/// Gets Flow inputs to ues in the UI for debug.
		/// </summary>
		/// <returns>The flow inputs for debug.</returns>
		/// <param name="context">Context.</param>
		/// <param name="flowId">Flow identifier.</param>
		public DataDescription[] GetFlowInputsForDebug(AbstractUserContext context, string flowId)
		{
			// Returns the flow's processed declared inputs for the debug input form.
			Flow flow = FlowEngine.LoadFlowByID(flowId);

			return flow.GetProcessedDeclaredInputData();
		}

		/// <summary>
		/// Flows the has inputs for debug.
		/// </summary>
		/// <returns><c>true</c>, if has inputs for debug was flowed, <c>false</c> otherwise.</returns>
		/// <param name="context">Context.</param>
		/// <param name="flowId">Flow identifier.</param>
		public bool FlowHasInputsForDebug(AbstractUserContext context, string flowId)
		{
			// True only when GetFlowInputsForDebug finds at least one declared input.
			return GetFlowInputsForDebug(context, flowId).IsNotEmpty();
		}

		/// <summary>
		/// Deletes the give unit test provider
		/// </summary>
		/// <param name="contextId"></param>
		public void UnRegisterContextForUnitTest(AbstractUserContext context, string contextId)
		{
			// A null id is rejected before the provider is unregistered.
			if (contextId == null)
				throw new ArgumentNullException(nameof(contextId));

			// Removes the unit test edit context from the registry.
			ContextProviderRegistration.UnregisterProvider(contextId);
		}

        /// <summary>
        /// Gets any necessary data for the debugger.
        /// </summary>
        /// <param name="context"></param>
        /// <param name="flowId"></param>
        /// <returns></returns>
        public InitializeDebugStartData GetDataForDebugger(AbstractUserContext context, string flowId)
        {
            // Loads the flow to read its behavior for the reply.
            Flow flow = FlowEngine.LoadFlowByID(flowId);
            // The option is shown only when the designer setting is on and the flow behavior
            // includes the flow in recent results. A null behavior counts as false.
            return new InitializeDebugStartData()
            {
                ShowRememberToRecents = DesignerSettings.Instance.RememberToRecent && flow.GetFlowBehavior()?.IncludeInRecentResults == true
            };
        }

		void BeforeProviderEditCompleted(IContextProvider sender, ContextProviderEditCompleteEventArgs args)
		{
			DynamicObjectContextProvider provider = sender as DynamicObjectContextProvider;

			if (!(sender is DynamicObjectContextProvider))
				throw new ArgumentException("DynamicObjectContextProvider must be passed in on sender", nameof(sender));
			// Unregister this context from the registry
			ContextProviderRegistration.UnregisterProvider(provider.ContextID);
		}

		#endregion
	}
}
