/*
 * Starts flows for callers and reports on running ones, acting as the service layer over
 * FlowEngine. The public entry points differ only in where the input data comes from and which
 * tracking id is used. Data can be empty, passed as pairs, passed as positional pairs renamed to
 * the declared inputs, taken from a registered editing context, loaded from stored input data, or
 * taken from an HTTP request. All of them end in the static StartFlowWithData overloads, which
 * check the caller's Can Use folder permission, convert client values and pass a FlowStateData to
 * FlowEngine.Start. Other members read tracking state, return per-step instructions after an
 * ownership check, register input-editing context providers and convert instruction data back to
 * client form. InstructionStack.ExpectingResult is shared static state that is set around each
 * start and cleared in finally blocks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.Logging;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.Data;
using TorveNor.Data.ORMapper;
using static TorveNor.Utilities.Data.Extenders;
using TorveNor.Utilities.Logging;
using TorveNor.Design.Flow.Service.Debugging;
using TorveNor.Utilities;

namespace TorveNor.Design.Flow.Service.Execution
{
    /// <summary>
    /// Instance members mostly delegate to the static overloads, so the same start logic serves
    /// both callers that hold the registered service and code that calls the class statically.
    /// </summary>
    [AutoRegisterService("FlowExecutionService", typeof(IFlowExecutionService))]
    [AddFlowSetupData]
    [Design.Form.SetFormTimestampId]
    public class FlowExecutionService : BaseExtensibleFolderService<FlowTrackingFolderData, FlowTrackingFolderBehavior>, IFlowExecutionService
    {
        /// <summary>
        /// Category given to input descriptions that have none, so editors built from them group
        /// the fields under one heading.
        /// </summary>
        protected const string INPUTS_CATEGORY = "Input Data";
        private static Log log = new Log("Flow Engine");
        private static ORM<ElementRegistration> erOrm = new ORM<ElementRegistration>();

        #region Public Methods

        #region Execution Methods

        /// <summary>
        /// Same as StartFlowWithData with empty data and a fresh GUID tracking id, except that
        /// startedViaRunFlowAction is passed as true to FlowEngine.Start.
        /// </summary>
        public FlowExecutionStateInstruction StartFlowViaRunFlowAction(AbstractUserContext context, string flowID)
        {
            return FlowExecutionService.StartFlowWithData(context, flowID, new DataPair[0], Guid.NewGuid().ToString(), true);
        }
        public virtual FlowExecutionStateInstruction StartFlow(AbstractUserContext context, string flowID)
        {
            return StartFlowWithData(context, flowID, new DataPair[0]);
        }
        public virtual FlowExecutionStateInstruction StartFlowWithData(AbstractUserContext context, String flowID, DataPair[] data)
        {
            return FlowExecutionService.StartFlowWithData(context, flowID, data, Guid.NewGuid().ToString());
        }
        /// <summary>
        /// If the flow declares inputs and no data was sent, nothing is started and the declared
        /// inputs are returned so the client can ask for them. Data sent to a flow without declared
        /// inputs is passed through unchanged.
        /// </summary>
        public FlowExecutionStateInstruction StartFlowWithDataAndParameterCheck(AbstractUserContext context, String flowID, DataPair[] data)
        {
            var flow = FlowEngine.GetFlow(flowID);
            if (flow == null)
            {
                throw new LoggedException($"Flow {flowID}  is not found");
            }
            if (flow.InputData.IsNotEmpty())
            {
                if (data == null || data.Length == 0)
                {
                    return new FlowParametersRequiredInstruction() { InputData = flow.InputData };
                }
            }
            return StartFlowWithData(context, flowID, data);
        }
        public virtual FlowExecutionStateInstruction StartFlowWithEditingData(AbstractUserContext context, String flowID, String contextId)
        {
            return StartFlowWithEditingDataAndTrackingId(context, flowID, contextId, Guid.NewGuid().ToString());
        }

        /// <summary>
        /// The registered editing context is used once: its provider is unregistered before the
        /// flow starts. Its data is copied, and an extra pair whose name and value are both
        /// FlowEngine.RUN_FLOW_PROFILER is added. An empty tracking id is replaced by a new GUID.
        /// </summary>
        public FlowExecutionStateInstruction ProfileFlowWithEditingDataAndTrackingId(AbstractUserContext context, String flowID, String contextId, string flowTrackingId)
        {
            var provider = (DynamicObjectContextProvider)ContextProviderRegistration.Get(contextId, true, true, false);
            if (provider == null)
            {
                throw new LoggedException(string.Format("provider not found for context '{0}'", contextId));
            }

            if (provider.Target == null)
            {
                throw new LoggedException("Target object is null");
            }
            ContextProviderRegistration.UnregisterProvider(contextId);
            List<DataPair> list = new List<DataPair>(provider.Target.Data);
            list.Add(new DataPair(FlowEngine.RUN_FLOW_PROFILER, FlowEngine.RUN_FLOW_PROFILER));
            return StartFlowWithData(context, flowID, list.ToArray(), string.IsNullOrEmpty(flowTrackingId) ? Guid.NewGuid().ToString() : flowTrackingId);
        }

        public FlowExecutionStateInstruction StartFlowWithPositionalData(AbstractUserContext context, String flowID, DataPair[] data)
        {
            return StartFlowWithPositionalDataAndExternalID(context, flowID, data, Guid.NewGuid().ToString());
        }
        public FlowExecutionStateInstruction StartFlowWithExternalID(AbstractUserContext context, String flowID, String flowTrackingID)
        {
            return FlowExecutionService.StartFlowWithData(context, flowID, new DataPair[0], flowTrackingID);
        }
        public FlowExecutionStateInstruction StartFlowWithDataAndExternalID(AbstractUserContext context, String flowID, DataPair[] data, String flowTrackingID)
        {
            return FlowExecutionService.StartFlowWithData(context, flowID, data, flowTrackingID);
        }
        /// <summary>
        /// The sent pairs are first run through GetFlowInputs, so input processing may add, drop or
        /// change pairs before they are renamed.
        /// </summary>
        public FlowExecutionStateInstruction StartFlowWithPositionalDataAndExternalID(AbstractUserContext context, String flowID, DataPair[] data, String flowTrackingID)
        {
            DataPair[] processedData;
            DataDescription[] inputs = GetFlowInputs(context, flowID, data, out processedData);
            // processedData is null when input processing threw, so that case ends here as well.
            if (processedData == null || processedData.Length == 0 || inputs == null)
            {
                throw new LoggedException("This method can only be used if there is data and flow inputs. Flow ID: " + flowID);
            }
            // There must be at least as many pairs as declared inputs. Extra pairs past the last
            // input keep their original names.
            if (processedData.Length < inputs.Length)
            {
                throw new LoggedException("Additional data required  (sent): " + string.Join(", ", processedData.Select(pd => pd.Name).ToArray()) + " (required):" + string.Join(", ", inputs.Select(pd => pd.Name).ToArray()));
            }
            // Pairs are renamed by position. With inputs [Name, Age] and pairs [p1="Ann", p2=30,
            // p3=x], the result is Name="Ann", Age=30, and p3 unchanged.
            int index = 0;
            foreach (var input in inputs)
            {
                processedData[index].Name = input.Name;
                index++;
            }
            return FlowExecutionService.StartFlowWithData(context, flowID, processedData, flowTrackingID);
        }
        /// <summary>
        /// Main permission-checked entry point. Every exception, including the argument checks
        /// below, is turned into an ExceptionResultInstruction carrying the tracking id, so callers
        /// receive a result instead of a throw.
        /// </summary>
        public static FlowExecutionStateInstruction StartFlowWithData(AbstractUserContext context, String flowID, DataPair[] data, String flowTrackingId, bool startedViaRunFlowAction = false)
        {
            try
            {
                if (String.IsNullOrEmpty(flowID))
                {
                    throw new ArgumentException("flowID cannot be null nor empty", "flowID");
                }
                if (String.IsNullOrEmpty(flowTrackingId))
                {
                    throw new ArgumentException("flowTrackingId cannot be null nor empty", "flowTrackingId");
                }

                // The flow is loaded here only for the permission check. The internal overload
                // loads it again by id with different load options.
                Flow flow = FlowEngine.LoadFlowByID(flowID);
                CheckFlowPermission(context, flow);
                return FlowExecutionService.StartFlowWithData(flowID, data, flowTrackingId, startedViaRunFlowAction);
            }
            catch (Exception ex)
            {
                // ErrorRunningFlowStep is not logged again here and is only wrapped.
                if (!(ex is ErrorRunningFlowStep))
                {
                    log.Warn(ex, "Error running flow step");
                }
                return new ExceptionResultInstruction(flowTrackingId, ex);
            }
        }

        /// <summary>
        /// Variant for callers that already hold a Flow object. It has no flow id check, and a null
        /// flow fails inside CheckFlowPermission and becomes an ExceptionResultInstruction.
        /// </summary>
        public static FlowExecutionStateInstruction StartFlowWithData(AbstractUserContext context, Flow flow, DataPair[] data, String flowTrackingId, bool startedViaRunFlowAction = false)
        {
            try
            {
                if (String.IsNullOrEmpty(flowTrackingId))
                {
                    throw new ArgumentException("flowTrackingId cannot be null nor empty", "flowTrackingId");
                }
                CheckFlowPermission(context, flow);
                return FlowExecutionService.StartFlowWithData(data, flowTrackingId, startedViaRunFlowAction, flow);
            }
            catch (Exception ex)
            {
                if (!(ex is ErrorRunningFlowStep))
                {
                    log.Warn(ex, "Error running flow step");
                }
                return new ExceptionResultInstruction(flowTrackingId, ex);
            }
        }

        /// <summary>
        /// Internal overload with no permission check, for callers that have already authorised the
        /// start. The finally block clears ExpectingResult even if loading or starting throws.
        /// </summary>
        internal static FlowExecutionStateInstruction StartFlowWithData(String flowID, DataPair[] data, String flowTrackingId, bool startedViaRunFlowAction = false)
        {
            InstructionStack.ExpectingResult = true;
            try
            {
                Flow flow = FlowEngine.LoadFlowByID(flowID, false, true, true);
                return FlowExecutionService.StartFlowWithData(data, flowTrackingId, startedViaRunFlowAction, flow);
            }
            finally
            {
                InstructionStack.ExpectingResult = false;
            }
        }
        /// <summary>
        /// The engine returns tracking data that may hold instructions for several users. Only the
        /// current user's instruction is returned; if there is none, the client is told to close
        /// its form session.
        /// </summary>
        internal static FlowExecutionStateInstruction StartFlowWithData(DataPair[] data, String flowTrackingId, bool startedViaRunFlowAction, Flow flow)
        {
            if (flow == null)
            {
                throw new InvalidOperationException("Could not load flow.");
            }
            var instructionsDic = StartFlowAndGetPrimaryFlowTrackingData(flow, data, flowTrackingId, startedViaRunFlowAction);

            var instructions = instructionsDic.GetInstructionForCurrentUser();
            if (instructions != null)
            {
                // The instruction is marked as being processed before it goes back to the caller.
                instructions.BeingProcessed = true;
            }
            return instructions ?? new CloseFormSessionInstruction(flowTrackingId, null);
        }
        /// <summary>
        /// The flag is a plain boolean, not a counter, so this finally sets it to false even when a
        /// caller further up had set it.
        /// </summary>
        internal static PrimaryFlowTrackingData StartFlowAndGetPrimaryFlowTrackingData(Flow flow, DataPair[] data, String flowTrackingId, bool startedViaRunFlowAction, bool isDebugging = false)
        {
            InstructionStack.ExpectingResult = true;
            try
            {
                // Converts the pairs into a name-to-value map, turning client-form values into
                // server objects. A null data array starts the flow with an empty map.
                Dictionary<string, object> dataAsObject = new Dictionary<string, object>();
                if (data != null)
                {
                    foreach (var item in data)
                    {
                        // For duplicate names the later pair wins; the earlier value is
                        // overwritten after the warning is logged.
                        if (dataAsObject.ContainsKey(item.Name))
                        {
                            log.Warn("duplicate data being passed to flow start: " + item.Name + "  Flow: " + flow.Name);
                        }
                        dataAsObject[item.Name] = Design.Form.FormService.ConvertFromClientData(item.OutputValue);
                    }
                }
                return FlowEngine.Start(flow, new FlowStateData(dataAsObject), isDebugging, flowTrackingId, null, startedViaRunFlowAction);
            }
            finally
            {
                InstructionStack.ExpectingResult = false;
            }
        }
        /// <summary>
        /// Clearing flow data means cancelling the tracked execution; it behaves the same as
        /// CancelFlow.
        /// </summary>
        public void ClearFlowData(AbstractUserContext context, string flowTrackingID)
        {
            FlowEngine.CancelFlowExecution(flowTrackingID);
        }
        #endregion
        #region Synchronous Methods

        /// <summary>
        /// Goes through the permission-checked start, so any failure comes back as an
        /// ExceptionResultInstruction and is thrown again here with the original exception as
        /// inner. A flow that stops to wait, for example at a form, gives some other instruction
        /// type and is reported as unexpected.
        /// </summary>
        public FlowCompletedInstruction RunSyncFlow(AbstractUserContext context, string flowID)
        {
            FlowExecutionStateInstruction instruction = StartFlow(context, flowID);
            if (instruction is FlowCompletedInstruction)
            {
                return instruction as FlowCompletedInstruction;
            } else if (instruction is ExceptionResultInstruction)
            {
				throw new LoggedException("Exception executing flow", (instruction as ExceptionResultInstruction).ExceptionValue);
            } else {
				throw new LoggedException("Expected a FlowCompletedInstruction but got a " + instruction.GetType().Name);
			}
        }
        public FlowCompletedInstruction RunSyncFlowWithData(AbstractUserContext context, string flowID, DataPair[] data)
        {
            return ExecuteSyncFlowWithData(context, flowID, data);
        }

        /// <summary>
        /// Unlike StartFlowWithData, there is no try/catch here, so load, permission and engine
        /// exceptions go straight to the caller.
        /// </summary>
        public static FlowCompletedInstruction ExecuteSyncFlowWithData(AbstractUserContext context, string flowID, DataPair[] data)
        {
            if (String.IsNullOrEmpty(flowID))
            {
                throw new ArgumentException("flowID cannot be null nor empty", "flowID");
            }

            var flow = FlowEngine.LoadFlowByID(flowID);
            CheckFlowPermission(context, flow);
            return FlowEngine.StartSyncFlow(flow, new FlowStateData(data));
        }
        #endregion
        #endregion

        /// <summary>
        /// The permission lookup runs under a new system context so the lookup itself is not
        /// blocked. It evaluates the calling account against the folder that holds the flow's
        /// source.
        /// </summary>
        protected static void CheckFlowPermission(AbstractUserContext context, Flow flow)
        {
            var source = flow.Source;
            if (source == null)
            {
                throw new LoggedException("Flow " + flow.Id + "  is not found");
            }
            SystemUserContext sysContext = new SystemUserContext();
            FolderPermission fp = FolderService.GetAccountEffectivePermissionInternal(sysContext, source.EntityFolderID, context.GetAccount().AccountID);
            // Only the CanUse bit is tested, so any other permission flags the account has neither
            // grant nor block execution.
            if ((fp & FolderPermission.CanUse) != FolderPermission.CanUse)
            {
                throw new BusinessRuleException("Must have 'Can Use' permission to execute Flow: " + source.EntityName);
            }
        }

        #region Flow Asynchronous Methods

        #region Flow Data Methods

        /// <summary>
        /// Returns the literal "NotFound" when there is no top-level tracking data for the id or
        /// its status is null.
        /// </summary>
        public string GetFlowState(AbstractUserContext context, string flowTrackingId)
        {
            string state = FlowEngine.GetTopFlowTrackingData(flowTrackingId)?.Status;
            return state == null ? "NotFound" : state;
        }

        /// <summary>
        /// Reads straight from the top-level tracking data for the id. GetResult below uses the
        /// same lookup.
        /// </summary>
        public int GetFlowPercentageComplete(AbstractUserContext context, string flowTrackingId)
        {
            return FlowEngine.GetTopFlowTrackingData(flowTrackingId).PercentComplete;
        }

        public AbstractResultState GetResult(AbstractUserContext context, string flowTrackingId)
        {
            return FlowEngine.GetTopFlowTrackingData(flowTrackingId).Result;
        }

        public virtual void CancelFlow(AbstractUserContext context, string flowTrackingId)
        {
            FlowEngine.CancelFlowExecution(flowTrackingId);
        }
        #endregion
        #endregion
        #region Flow Data Methods

        /// <summary>
        /// Returns the flow's raw InputData. The GetFlowInputs overloads return the processed
        /// declared inputs instead.
        /// </summary>
        public DataDescription[] GetFlowInputsOnly(AbstractUserContext context, String flowId)
        {
            return FlowEngine.LoadFlowByID(flowId, false, true, true).InputData;
        }

        public DataDescription[] GetFlowInputs(AbstractUserContext context, String flowId)
        {
            return GetFlowInputs(context, flowId, null, out _);
        }
        /// <summary>
        /// Declared inputs are always returned. processedData shows what the flow's input
        /// processing does to the supplied pairs (none means an empty set); callers use it to see
        /// whether the values will survive processing.
        /// </summary>
        public DataDescription[] GetFlowInputs(AbstractUserContext context, String flowId, DataPair[] inputData, out DataPair[] processedData)
        {
            if (String.IsNullOrEmpty(flowId))
            {
                throw new ArgumentException("flowId cannot be null nor empty", "flowId");
            }
            Flow flow = FlowEngine.LoadFlowByID(flowId, false, true, true);
            if (flow == null)
            {
                throw new InvalidOperationException("Could not load flow.");
            }
            // Inputs are read before processing runs, so an exception during processing does not
            // affect the returned descriptions.
            var inputs = GetFlowInputs(flow);
            try
            {
                //check the datatype editors to make sure they will work.  If processing removes the parameter they won't work
                FlowStateData data = new FlowStateData(inputData ?? new DataPair[0]);
                flow.GetFlowBehavior().ProcessInputValues(flow, data);
                processedData = data.ToDataPairArray();
            }
            catch (Exception ex)
            {
                // A processing failure is only logged at debug level and reported through a null
                // processedData.
                log.Debug(ex);
                processedData = null;
            }
            return inputs;
        }

        public static DataDescription[] GetFlowInputs(Flow flow)
        {
            return flow.GetProcessedDeclaredInputData();
        }

        public static DynamicObjectContextProvider CreateContextProviderForInputsInDebugger(string flowId, IEnumerable<DataPair> inputData = null, string[] excludeInputs = null)
        {
            if (string.IsNullOrEmpty(flowId))
            {
                throw new ArgumentException("flowId cannot be null nor empty", "flowId");
            }
            Flow flow = FlowEngine.LoadFlowByID(flowId, false, true, false);
            if (flow == null)
            {
                throw new InvalidOperationException("Could not load flow.");
            }
            return CreateContextProviderForInputsInDebugger(flow, inputData, excludeInputs);
        }

        /// <summary>
        /// Builds an editable provider over the flow's processed inputs, prefilled with inputData
        /// when given. Excluded names are removed from both inputs and data. The data is only
        /// filtered when there is an exclusion list.
        /// </summary>
        private static DynamicObjectContextProvider CreateContextProviderForInputsInDebugger(Flow flow, IEnumerable<DataPair> inputData = null, string[] excludeInputs = null)
        {
            var inputs = GetFlowInputs(flow);

            if (excludeInputs != null && excludeInputs.Any())
            {
                inputs = DebugParametersUtil.Exclude(inputs, excludeInputs).ToArray();
                if (inputData != null && inputData.Any())
                {
                    inputData = DebugParametersUtil.Exclude(inputData, excludeInputs).ToArray();
                }
            }
            foreach (var dataDescription in inputs)
            {
                // Descriptions without categories are given the default one in place on the
                // objects that GetFlowInputs returned.
                if (dataDescription.Categories == null)
                {
                    dataDescription.Categories = new string[] { INPUTS_CATEGORY };
                }
            }
            var contextProvider = SelveNo.GetEditableDynamicObjectContextProvider(inputs, inputData != null ? inputData.ToArray() : null, true);
            // The handler removes the provider's registration once editing completes, so debugger
            // input contexts do not stay registered.
            contextProvider.AfterEditComplete += Provider_AfterEditComplete;
            return contextProvider;
        }

        /// <summary>
        /// Runs once per provider: it unregisters the context if it is still registered and then
        /// unsubscribes itself. A provider with a blank ContextID is only unsubscribed.
        /// </summary>
        private static void Provider_AfterEditComplete(IContextProvider sender, ContextProviderEditCompleteEventArgs args)
        {
            if (sender == null)
            {
                return;
            }
            if (!string.IsNullOrWhiteSpace(sender.ContextID))
            {
                if (ContextProviderRegistration.IsRegistered(sender.ContextID))
                {
                    ContextProviderRegistration.UnregisterProvider(sender.ContextID);
                }
            }
            sender.AfterEditComplete -= Provider_AfterEditComplete;
        }

        /// <summary>
        /// Prefills the new provider with a copy of the values from an existing editing context,
        /// minus the excluded parameters, and returns the new context id.
        /// </summary>
        public static string RegisterContextProviderForInputsWithExclude(string editingContextId, Flow flow, string[] excludedParameters)
        {
            var inputData = DebugParametersUtil.GetCloneInputDataFromEditingContext(editingContextId, excludedParameters);
            var provider = CreateContextProviderForInputsInDebugger(flow, inputData, excludedParameters);
            return ContextProviderRegistration.RegisterContext(provider);
        }

        /// <summary>
        /// Unlike the static overload, this one uses FlowEngine.GetFlow and the raw InputData, and
        /// attaches no AfterEditComplete handler, so the registration stays until
        /// UnRegisterContextProviderForInputs is called. An unknown flow id gives an editor with no
        /// fields.
        /// </summary>
        public string RegisterContextProviderForInputs(AbstractUserContext context, string flowId)
        {
            Flow flow = FlowEngine.GetFlow(flowId);
            DataDescription[] inputs = flow?.InputData ?? new DataDescription[0];
            foreach (var dataDescription in inputs)
            {
                if (dataDescription.Categories == null)
                {
                    dataDescription.Categories = new string[] { INPUTS_CATEGORY };
                }
            }
            return ContextProviderRegistration.RegisterContext(SelveNo.GetEditableDynamicObjectContextProvider(inputs));
        }

        public static string RegisterContextProviderForInputs(Flow flow)
        {
            return ContextProviderRegistration.RegisterContext(CreateContextProviderForInputsInDebugger(flow));
        }
        public void UnRegisterContextProviderForInputs(AbstractUserContext userContext, string contextId)
        {
            if (contextId == null)
            {
                throw new ArgumentNullException("contextId");
            }
            ContextProviderRegistration.UnregisterProvider(contextId);
        }

        #endregion

        /// <summary>
        /// Restarts the tracked flow at the given step and passes typeof(BaseAssignmentStep) to the
        /// engine.
        /// </summary>
        public FlowExecutionStateInstruction RestartAtStep(AbstractUserContext context, String flowTrackingId, string stepTrackingId)
        {
            return FlowEngine.RestartAtStep(flowTrackingId, stepTrackingId, typeof(BaseAssignmentStep));
        }

        /// <summary>
        /// Looks in the flow's running step data first. When the flow or the step is missing there,
        /// it falls back to the instruction stack, and it throws only if the stack has nothing
        /// either.
        /// </summary>
        public FlowExecutionStateInstruction GetInstructionsForStep(AbstractUserContext context, string flowTrackingId, string stepTrackingId)
        {
            AbstractFlowTrackingData flow = FlowEngine.GetFlowTrackingData(flowTrackingId);
            if (flow == null)
            {
                //instruction stack might have it
                FlowExecutionStateInstruction instruction = GetInstructionForStackEvaluatingUser(context, flowTrackingId, stepTrackingId);
                if (instruction != null)
                {
                    return instruction;
                }
                throw new BusinessRuleException("Could not find flow " + flowTrackingId);
            }

            RunningStepData runningStepData = flow.GetFlowStepRunData(stepTrackingId);
            if (runningStepData == null)
            {
                //stack might have it
                FlowExecutionStateInstruction instruction = GetInstructionForStackEvaluatingUser(context, flowTrackingId, stepTrackingId);
                if (instruction != null)
                {
                    return instruction;
                }
                throw new BusinessRuleException("Could not find step data " + stepTrackingId);
            }
            // A step with no initiating user can be read by any caller. Otherwise only the account
            // that initiated the step gets its instructions.
            if (!String.IsNullOrEmpty(runningStepData.StepInitiatedByUserID) && context.GetAccount().AccountID != runningStepData.StepInitiatedByUserID)
            {
                throw new BusinessRuleException("Invalid Access: This Flow Step has been initiated by '" + runningStepData.StepInitiatedByUserID + "'");
            }

            return runningStepData.Instructions;
        }

        /// <summary>
        /// Returns null when the stack holds nothing for the pair of ids. An instruction with no
        /// InstructionForUser is returned to any caller, and otherwise the caller's account must
        /// match.
        /// </summary>
        private static FlowExecutionStateInstruction GetInstructionForStackEvaluatingUser(AbstractUserContext context, string flowTrackingId, string stepTrackingId)
        {
            FlowExecutionStateInstruction instruction = InstructionStack.GetInstructionsById(flowTrackingId, stepTrackingId);
            if (instruction != null && instruction.InstructionForUser != null)
            {
                if (context.GetAccount().AccountID != instruction.InstructionForUser)
                {
                    throw new BusinessRuleException("Invalid Access: This Flow Step has been initiated by '" + instruction.InstructionForUser + "'");
                }
            }
            return instruction;
        }

        /// <summary>
        /// Entry point for anonymous HTTP calls. Every check runs under a system context registered
        /// for the duration of the using block, and the flow itself runs as the named session or
        /// impersonated account set on the flow's PostToFlowExtensionData.
        /// </summary>
        public FlowExecutionStateInstruction StartFlowWithIdAndPostData(string flowId, HttpPostData postData)
        {
            using (var systemContext = UserContextHolder.Register(new SystemUserContext()))
            {
                ElementRegistration registration = ConfigurationStorageService.GetInternal(systemContext, flowId);
                if (registration == null)
                {
                    throw new LoggedException("Invalid Flow Id");
                }
                if (registration.ExtensionData == null || !(registration.ExtensionData is PostToFlowExtensionData))
                {
                    throw new LoggedException("Only flows marked with PostToFlowExtension can be called via this method");
                }
                PostToFlowExtensionData data = registration.ExtensionData as PostToFlowExtensionData;
                if (postData.WasPost && !data.AllowPost)
                {
                    throw new LoggedException("You cannot call this flow via HttpPost");
                }
                if (!postData.WasPost && !data.AllowGet)
                {
                    throw new LoggedException("You cannot call this flow via HttpGet");
                }
                // A local-host caller is never checked against the IP allow list, but it needs
                // AllowLocalUsage. A remote caller is only blocked when RestrictByIPAddress is set
                // and its address is not listed.
                bool isLocalNetwork = IPVerifier.IPIsLocalHost(postData.UserHostAddress);

                if (isLocalNetwork && !data.AllowLocalUsage)
                {
                    throw new LoggedException(String.Format("You cannot run this flow from {0}", postData.UserHostAddress));
                }
                if (!isLocalNetwork && data.RestrictByIPAddress && !data.IpsAllowed.Contains(postData.UserHostAddress))
                {
                    throw new LoggedException(String.Format("You cannot run this flow from {0}", postData.UserHostAddress));
                }

                // Either a named session id or an account id must be configured, depending on
                // UseNamedSession, before any context is built.
                if (data.UseNamedSession)
                {
                    if (string.IsNullOrEmpty(data.NamedSessionId))
                    {
                        throw new LoggedException("Please select the Named Session to run the flow as in Post Data Settings");
                    }
                }
                else
                {
                    if (string.IsNullOrEmpty(data.UseFlowAsAccountID))
                    {
                        throw new LoggedException("Please select the Account to run the flow as in Post Data Settings");
                    }
                }
                log.Debug("Executing Flow: {0} via Post. {1}", registration.EntityName, postData);
                AbstractUserContext context;
                if (data.UseNamedSession)
                {
                    string session = NamedSessionService.Instance.GetSessionIdByNamedSessionId(systemContext, data.NamedSessionId);
                    context = new SessionUserContext { SessionValue = session };
                }
                else
                {
                    context = new LocalImpersonationContext(data.UseFlowAsAccountID);
                }
                // The request is passed as a single positional pair, so it is renamed to the
                // flow's first declared input. If input processing leaves fewer pairs than
                // declared inputs, the positional start throws and the exception reaches the HTTP
                // caller.
                FlowExecutionStateInstruction instruction = StartFlowWithPositionalData(context, registration.ComponentRegistrationId, new DataPair[] {
                    new DataPair("CallData", postData)
                });
                // JSON repacking applies only to completed flows. Form or exception instructions
                // are returned unchanged.
                if (data.ResultsAsJSON)
                {
                    FlowCompletedInstruction instructionCompleted = instruction as FlowCompletedInstruction;
                    if (instructionCompleted != null)
                    {
                        instructionCompleted.ResultData = RepackResultsAsJSON(instructionCompleted.ResultData);
                    }
                }
                return instruction;
            }

        }

        /// <summary>
        /// Replaces all result pairs with one "JSON Result" pair holding their compact JSON. A null
        /// or empty result is returned as it is.
        /// </summary>
        private DataPair[] RepackResultsAsJSON(DataPair[] resultData)
        {
            if (resultData == null || resultData.Length == 0)
            {
                return resultData;
            }
            return new DataPair[] { new DataPair("JSON Result", StringUtils.DataPairsToCompactJSON(resultData)) };
        }

        /// <summary>
        /// Resolves the flow by folder path and name under a system context and takes the first
        /// registration in that folder whose attributes include Flow. It then applies the same HTTP
        /// checks as StartFlowWithIdAndPostData.
        /// </summary>
        public FlowExecutionStateInstruction StartFlowWithPostData(string folderPath, string flowName, HttpPostData postData)
        {
            Folder folder = FolderService.Instance.GetFolderByPath(new SystemUserContext(), folderPath);
            if (folder == null)
            {
                throw new LoggedException("Invalid Folder Path");
            }
            ElementRegistration flowRegistration = ConfigurationStorageService.Instance.FindConfigurationsInFolderByName(new SystemUserContext(), folder.FolderID, flowName).FirstOrDefault(s => s.ElementAttribute.Any(p => p == ElementType.Flow));
            if (flowRegistration == null)
            {
                throw new LoggedException("Invalid Flow Name");
            }

            return StartFlowWithIdAndPostData(flowRegistration.ComponentRegistrationId, postData);
        }

        /// <summary>
        /// Resolved through ServicesHolder each time it is read. The factory creates a plain
        /// FlowExecutionService when no registered service is supplied.
        /// </summary>
        public static IFlowExecutionService Instance
        {
            get
            {
                return ServicesHolder.GetService<IFlowExecutionService>(() => new FlowExecutionService());
            }
        }

        /// <summary>
        /// Builds a relative URL with the id URL-encoded; for example "a b" becomes "a+b" in the
        /// query string.
        /// </summary>
        public static string GetFlowRunUrl(string flowId)
        {
            return "FlowRun.aspx?flowId=" + HttpUtility.UrlEncode(flowId);
        }

        /// <summary>
        /// Loads a stored InputData element, checks that its related entity is a registered Flow
        /// visible through the caller's context, and starts that flow with the stored pairs.
        /// Missing pairs count as empty data.
        /// </summary>
        public FlowExecutionStateInstruction StartFlowFromStoredData(AbstractUserContext context, string flowInputDataId)
        {
            if (String.IsNullOrEmpty(flowInputDataId))
            {
                throw new ArgumentException("flowInputDataId cannot be null nor empty", "flowInputDataId");
            }
            ElementRegistration flowInputDataRegistration = (ElementRegistration)orm.Fetch(typeof(ElementRegistration), flowInputDataId, false, false);

            if (flowInputDataRegistration == null)
            {
                throw new EntityNotFoundException(string.Format("InputData ElementRegistration '{0}' was not found", flowInputDataId) ) { EntityTypeName = typeof(ElementRegistration).FullName, EntityID = flowInputDataId };
            }            

            // The registration's stored content is materialised as an InputData object; a null
            // result means there is nothing to run.
            InputData.InputData inputData = flowInputDataRegistration.CreateObject<InputData.InputData>();
            if (inputData == null)
            {
                throw new LoggedException($"ElementRegistration '{flowInputDataId}' has no data associated with it.");
            }
            if (String.IsNullOrEmpty(inputData.RelatedEntityId))
            {
                throw new LoggedException("InputData has no flow associated.");
            }

            ElementRegistration flowElementRegistraiton = ConfigurationStorageService.GetInternal(context, inputData.RelatedEntityId);
            if (flowElementRegistraiton == null)
            {
                throw new EntityNotFoundException(string.Format("Flow ElementRegistration '{0}' associated to input '{1}' was not found", inputData.RelatedEntityId, flowInputDataId)) { EntityTypeName = typeof(ElementRegistration).FullName, EntityID = inputData.RelatedEntityId };
            }

            if (flowElementRegistraiton.ElementAttribute == null || !flowElementRegistraiton.ElementAttribute.Contains(ElementType.Flow))
            {
                throw new LoggedException("ElementRegistration related with input is not a Flow");
            }

            log.Debug("InputData successfully fetched. ({0}) name/value pairs", (inputData.Data ?? new DataPair[0]).Length);

            return StartFlowWithData(context, inputData.RelatedEntityId, inputData.Data ?? new DataPair[0]);
        }

        /// <summary>
        /// Only completed-flow results and custom-form data are converted. If no value changes, the
        /// same instance is returned.
        /// </summary>
        internal static FlowExecutionStateInstruction ConvertInstructionDataToClient(FlowExecutionStateInstruction instruction)
        {
            DataPair[] data;
            if (instruction is FlowCompletedInstruction)
            {
                data = (instruction as FlowCompletedInstruction).ResultData;
            } else if (instruction is CustomFormInstruction)
            {
                data = (instruction as CustomFormInstruction).FormData;
            } else {
                return instruction;
            }
            (DataPair[] newData, bool transformed) = ConvertDataPairToClientData(data);
            if (!transformed)
            {
                return instruction;
            }
            // When something was converted, a new instance of the same runtime type is built and
            // every property except the two data arrays is copied. The converted array is then set
            // on the copy, so the original instruction is never modified.
            var newInstruction = Activator.CreateInstance(instruction.GetType()) as FlowExecutionStateInstruction;
            DataUtilities.CopyProperties(instruction, newInstruction, false, false, new Dictionary<string, string>(), new string[] { "FormData", "ResultData" } );
            instruction = newInstruction;
            if (instruction is FlowCompletedInstruction)
            {
                (instruction as FlowCompletedInstruction).ResultData = newData;
            } else if (instruction is CustomFormInstruction)
            {
                (instruction as CustomFormInstruction).FormData = newData;
            }
            return instruction;
        }

        /// <summary>
        /// Builds a parallel array in the same order. transformed becomes true as soon as one value
        /// converts to a different object reference. For example, with three pairs where only the
        /// second converts, the result is three pairs with a new second pair and transformed true.
        /// A null input gives an empty array and false.
        /// </summary>
        internal static (DataPair[] newData, bool transformed) ConvertDataPairToClientData(DataPair[] dataPairs)
        {
            List<DataPair> newData = new List<DataPair>();
            bool transformed = false;
            foreach (var pair in dataPairs ?? new DataPair[0])
            {
                // Null values and values that convert to the same reference keep their original
                // DataPair object.
                if (pair.OutputValue == null)
                {
                    newData.Add(pair);
                } else {
                    object converted = Design.Form.FormService.ConvertToClientData(pair.OutputValue);
                    if (pair.OutputValue != converted)
                    {
                        transformed = true;
                        newData.Add(new DataPair(pair.Name, converted));
                    } else {
                        newData.Add(pair);
                    }
                }
            }
            return (newData.ToArray(), transformed);
        }

        #region IFlowExecutionService Members

        #region FlowDebuggingService

        public virtual FlowExecutionStateInstruction StartFlowWithTrackingId(AbstractUserContext context, String flowID, string flowTrackingID)
        {
            return StartFlowWithData(context, flowID, new DataPair[0], flowTrackingID);
        }

        /// <summary>
        /// The editing context is single-use: its provider is unregistered before the flow starts
        /// with the provider target's data under the given tracking id.
        /// </summary>
        public virtual FlowExecutionStateInstruction StartFlowWithEditingDataAndTrackingId(AbstractUserContext context, String flowID, String contextId, string flowTrackingID)
        {
            var provider = (DynamicObjectContextProvider)ContextProviderRegistration.Get(contextId, true, true, false);
            if (provider == null)
            {
                throw new LoggedException(string.Format("provider not found for context '{0}'", contextId));
            }

            if (provider.Target == null)
            {
                throw new LoggedException("Target object is null");
            }
            ContextProviderRegistration.UnregisterProvider(contextId);
            return StartFlowWithData(context, flowID, provider.Target.Data, flowTrackingID);
        }
        public virtual FlowExecutionStateInstruction StartFlowWithDataAndTrackingId(AbstractUserContext context, String flowID, DataPair[] data, string flowTrackingID)
        {
            return StartFlowWithData(context, flowID, data, flowTrackingID);
        }
        #endregion

        /// <summary>
        /// Loads the flow with the same options as the internal start path and asks the engine how
        /// the start UI should behave for it.
        /// </summary>
        public FlowRunUIBehavior GetFlowRunUIBehavior(AbstractUserContext context, string flowID)
        {
            return FlowEngine.GetFlowStartUIBehavior(FlowEngine.LoadFlowByID(flowID, false, true, true));
        }

        /// <summary>
        /// Reads the flow's configured completion message from the loaded flow definition.
        /// </summary>
        public string GetFlowCompletedMessage(AbstractUserContext context, string flowID)
        {
            return FlowEngine.LoadFlowByID(flowID, false, true, true).FlowCompletedMessage;
        }
        #endregion
    }
}
