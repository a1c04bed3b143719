using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Service.Debugging;
using TorveNor.Design.Flow.Service.Debugging.DebugData;
using TorveNor.Design.Flow.Service.Debugging.Events;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.ServiceLayer.Services.ClientEvents;
using TorveNor.ServiceLayer.Services.Comment;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;

namespace TorveNor.Design.Flow
{
    /// <summary>
    /// Tracking data of one running flow: the steps it is running, the flows it called, the data it
    /// holds and its result. The top-level flow is tracked by a PrimaryFlowTrackingData, each flow
    /// called from it by a ChildFlowTrackingData under its caller.
    /// </summary>
    [Writable]
    public abstract class AbstractFlowTrackingData : IWritable, IReadComplete, IObjectSizeSubObject
    {
        protected static Log log = new Log("Flow Engine");

        [WritableValue]
        private string flowId;

        /// <summary>
        /// The id of this run of the flow; a child's full id is its parent's full id, a dot and
        /// this id.
        /// </summary>
        [WritableValue]
        protected internal string flowTrackingID;

        /// <summary>
        /// The id of the debug data node this run is shown under, when it is debugged.
        /// </summary>
        [WritableValue]
        protected internal string debuggingId;

        [WritableValue]
        internal string processId;

        [WritableValue]
        internal AbstractResultState result;

        [WritableValue]
        private FlowStateData lastFlowStateData;

        [WritableValue]
        private string statusDescription;

        private List<RunningStepData> stepRunData = new List<RunningStepData>();
        private List<ChildFlowTrackingData> childTrackingData = new List<ChildFlowTrackingData>();

        /// <summary>
        /// Steps that were queued for this flow when it was stored on its own; the top-level
        /// tracking data takes them into its queue when it is read.
        /// </summary>
        internal List<PendingStepData> stepsToBeRun;

        private Stack<PendingStepData> pausedSteps = new Stack<PendingStepData>();

        /// <summary>
        /// Null until first asked, then whether this run is debugged.
        /// </summary>
        private bool? debugFlow;

        protected AbstractFlowTrackingData()
        {
        }

        protected AbstractFlowTrackingData(string flowId, string flowTrackingId)
        {
            this.flowId = flowId;
            this.flowTrackingID = flowTrackingId;
        }

        #region Identity

        public string FlowId
        {
            get { return flowId; }
        }

        public string FlowTrackingID
        {
            get { return flowTrackingID; }
        }

        /// <summary>
        /// The id of this run including the ids of all the flows that called it.
        /// </summary>
        public abstract string FullFlowTrackingID { get; }

        /// <summary>
        /// For a debugged run, the debug data node registered for its tracking id, found once.
        /// </summary>
        public virtual string DebuggingId
        {
            get
            {
                if (string.IsNullOrWhiteSpace(debuggingId))
                {
                    string registeredId;
                    if (DebugDataStorage.IsTrackingIdRegistered(flowTrackingID, out registeredId))
                    {
                        debuggingId = registeredId;
                    }
                }
                return debuggingId;
            }
        }

        /// <summary>
        /// Id of the process this flow runs for; set by the process steps and kept as a delta.
        /// </summary>
        public string ProcessId
        {
            get { return processId; }
            set
            {
                processId = value;
                if (HasBeenStoredInDeltaStructure)
                {
                    GetTopTrackingData().AddDeltaObject(new SetProcesIdDelta { Data = value, ActionFlowTrackingId = FullFlowTrackingID });
                }
            }
        }

        public Flow GetFlow()
        {
            return FlowEngine.GetFlow(flowId);
        }

        public abstract PrimaryFlowTrackingData GetTopTrackingData();

        #endregion

        #region State

        public abstract string Status { get; set; }

        public abstract int PercentComplete { get; set; }

        public abstract DateTime StartTime { get; }

        public abstract DateTime EndTime { get; }

        public abstract bool IsPersistent { get; }

        public abstract string PersistentFolderId { get; }

        public abstract void SetFlowPersistenceFolder(string folderID, bool autoRecordStatusChanges = true);

        /// <summary>
        /// Whether the top-level data has had a full save in the delta storage, after which each
        /// change is also kept as a delta.
        /// </summary>
        protected internal abstract bool HasBeenStoredInDeltaStructure { get; }

        /// <summary>
        /// A free text telling what the flow is doing, stored with the tracking header.
        /// </summary>
        public string StatusDescription
        {
            get { return statusDescription; }
            set
            {
                statusDescription = value;
                SendDataEvent();
            }
        }

        /// <summary>
        /// The result of the whole flow run: null while it runs.
        /// </summary>
        public virtual AbstractResultState Result
        {
            get { return result; }
            internal set
            {
                result = value;
                if (HasBeenStoredInDeltaStructure)
                {
                    GetTopTrackingData().AddDeltaObject(new SetFlowResult { Data = value, ActionFlowTrackingId = FullFlowTrackingID });
                }
            }
        }

        /// <summary>
        /// The flow ended through the outcome of its end step.
        /// </summary>
        public virtual void SetFlowRunResult(string stepTrackingId, ResultData flowRunResult)
        {
            this.Result = new CompletedResult(new ResultData[] { flowRunResult }) { FlowOutputValues = flowRunResult.ToDataPairs() };
        }

        /// <summary>
        /// The flow was stopped before it ended.
        /// </summary>
        public virtual void SetFlowStopped()
        {
            this.Result = new StoppedResult();
        }

        /// <summary>
        /// Records the end time in the stored header of a stored flow.
        /// </summary>
        protected void SetEndTime(DateTime endTime)
        {
            StoreTrackingHeaderData(TrackingDataType.EndTime);
        }

        /// <summary>
        /// Writes the status, percent done, folder and end of the flow to its stored row, when the
        /// top-level flow has been stored. The type says which of them changed.
        /// </summary>
        public void StoreTrackingHeaderData(TrackingDataType type)
        {
            PrimaryFlowTrackingData top = GetTopTrackingData();
            if (top == null || !top.HasBeenStored)
                return;

            ORM<FlowStateStorageData> orm = new ORM<FlowStateStorageData>();
            FlowStateStorageData storage = orm.Fetch(top.FlowTrackingID, false, false);
            if (storage == null)
                return;

            if (type == TrackingDataType.All || type == TrackingDataType.State || type == TrackingDataType.StateReason)
            {
                storage.State = top.Status;
            }
            if (type == TrackingDataType.All || type == TrackingDataType.Percent)
            {
                storage.PercentComplete = top.PercentComplete;
            }
            if (type == TrackingDataType.All || type == TrackingDataType.EndTime)
            {
                if (top.EndTime != default(DateTime))
                {
                    storage.Completed = true;
                    storage.CompletedDateTime = top.EndTime;
                }
            }
            if (type == TrackingDataType.All)
            {
                storage.PrimaryFlowId = top.FlowId;
                storage.StartDate = top.StartTime;
            }
            orm.Store(storage, false, false);
        }

        /// <summary>
        /// Adds a comment telling the new status to the folder of a stored flow. Unless forced, only
        /// when the flow records its status changes as comments.
        /// </summary>
        protected internal void AddStatusComment(string status, bool force)
        {
            AddFolderComment("Status Changed", "Status changed to " + status, force);
        }

        /// <summary>
        /// Adds a comment telling the new percent done to the folder of a stored flow.
        /// </summary>
        protected internal void AddPercentDoneComment(int percentDone, bool force = false)
        {
            AddFolderComment("Progress", percentDone + "% complete", force);
        }

        private void AddFolderComment(string title, string text, bool force)
        {
            if (!IsPersistent)
                return;
            if (!force && !GetTopTrackingData().AutoRecordStatusChanges)
                return;

            AbstractUserContext context = UserContextHolder.GetRootUserContext() ?? new SystemUserContext();
            CommentService.Instance.AddSystemComment(context, PersistentFolderId, new Comment()
            {
                CommentName = title,
                CommentDescription = text
            });
        }

        #endregion

        #region Flow data

        /// <summary>
        /// The flow data as it was when the last step of this flow started.
        /// </summary>
        public FlowStateData LastFlowStateData
        {
            get { return lastFlowStateData; }
            set { lastFlowStateData = value; }
        }

        /// <summary>
        /// The current flow data; an empty set when no step has run yet.
        /// </summary>
        public FlowStateData GetFlowStateData()
        {
            if (lastFlowStateData == null)
            {
                lastFlowStateData = new FlowStateData();
            }
            return lastFlowStateData;
        }

        /// <summary>
        /// Sets what a new run starts with: whether it is debugged and, under a debug session,
        /// the debug node it is shown under.
        /// </summary>
        protected void SetupStartFlowData()
        {
            this.debugFlow = FlowDebugService.IsDebugged(flowTrackingID);
            if (this.debugFlow.Value && string.IsNullOrWhiteSpace(debuggingId))
            {
                debuggingId = DebugDataStorage.PeekDebuggingId();
            }
        }

        #endregion

        #region Steps

        /// <summary>
        /// The steps of this flow that are running.
        /// </summary>
        public RunningStepData[] StepRunData
        {
            get
            {
                lock (stepRunData)
                {
                    return stepRunData.ToArray();
                }
            }
        }

        /// <summary>
        /// Steps taken out of the queue to be resumed later.
        /// </summary>
        public Stack<PendingStepData> PausedSteps
        {
            get { return pausedSteps; }
        }

        public RunningStepData GetFlowStepRunData(string stepTrackingID, bool throwExceptionOnMissing = true)
        {
            RunningStepData found;
            lock (stepRunData)
            {
                found = stepRunData.FirstOrDefault(s => s.StepTrackingId == stepTrackingID);
            }
            if (found == null && throwExceptionOnMissing)
            {
                throw new FlowDataNotFoundException("No running step " + stepTrackingID + " in flow " + FullFlowTrackingID);
            }
            return found;
        }

        /// <summary>
        /// Adds or replaces the run data of a step; with storeDelta the change is kept as a delta.
        /// </summary>
        public void AddStepRunData(RunningStepData data, bool storeDelta)
        {
            lock (stepRunData)
            {
                stepRunData.Remove(data);
                stepRunData.Add(data);
            }
            if (data.TrackingData == null)
            {
                data.TrackingData = this;
            }
            if (storeDelta && HasBeenStoredInDeltaStructure)
            {
                GetTopTrackingData().AddDeltaObject(new AddRunningStepData { Data = data, ActionFlowTrackingId = FullFlowTrackingID });
            }
        }

        /// <summary>
        /// Removes the run data of a step. With removeFromDelta an add of the step not yet saved is
        /// dropped from the deltas, else a removal is kept as a delta. With sendClientMessage the
        /// watchers of the flow are told.
        /// </summary>
        public void RemoveStepRunData(RunningStepData data, bool removeFromDelta, bool sendClientMessage = true)
        {
            lock (stepRunData)
            {
                stepRunData.Remove(data);
            }
            if (removeFromDelta && HasBeenStoredInDeltaStructure)
            {
                PrimaryFlowTrackingData top = GetTopTrackingData();
                var pending = top.deltaObjects.OfType<AddRunningStepData>().Where(d => d.Data.StepTrackingId == data.StepTrackingId).ToArray();
                if (pending.Length != 0)
                {
                    Array.ForEach(pending, d => top.deltaObjects.Remove(d));
                }
                else
                {
                    top.AddDeltaObject(new RemoveRunningStep { Data = data.StepTrackingId, ActionFlowTrackingId = FullFlowTrackingID });
                }
            }
            if (sendClientMessage)
            {
                SendDataEvent();
            }
        }

        /// <summary>
        /// Takes a queued step out of the queue and makes it a running step of this flow. A
        /// tracking id already used by a running step gets a new id.
        /// </summary>
        public RunningStepData StartRunningStep(string stepTrackingId, PendingStepData pendingStep)
        {
            PrimaryFlowTrackingData top = GetTopTrackingData();
            top.RemoveQueuedData(pendingStep.StepTrackingId, true);

            if (GetFlowStepRunData(stepTrackingId, false) != null)
            {
                stepTrackingId = Guid.NewGuid().ToString();
            }

            RunningStepData data = new RunningStepData(pendingStep.Flow, pendingStep.Step, FullFlowTrackingID, stepTrackingId, pendingStep.StepId, pendingStep.Data, top.totalStepCount++, this);
            AddStepRunData(data, true);
            return data;
        }

        /// <summary>
        /// A step ended with the given outcomes: it gets its result and moves to the history.
        /// </summary>
        public void SetStepRunResult(string stepTrackingId, ResultData[] resultData)
        {
            RunningStepData data = GetFlowStepRunData(stepTrackingId);
            data.Result = new CompletedResult(resultData);
            GetTopTrackingData().AddHistoricalStep(data, this);
            RemoveStepRunData(data, true, true);
        }

        /// <summary>
        /// A step ended in an exception that nothing handled: it keeps the exception as its
        /// result.
        /// </summary>
        public void SetStepException(string stepTrackingId, Exception ex)
        {
            RunningStepData data = GetFlowStepRunData(stepTrackingId, false);
            if (data == null)
                return;
            data.Result = new ExceptionResult(ex);
            if (HasBeenStoredInDeltaStructure)
            {
                GetTopTrackingData().AddDeltaObject(new UpdateRunningStepData { Data = data, ActionFlowTrackingId = FullFlowTrackingID });
            }
            if (!string.IsNullOrWhiteSpace(DebuggingId) && DebugDataStorage.Retrieve(DebuggingId, false) is FlowDebugData flowDebugData)
            {
                flowDebugData.AddChild(new FlowDebugExceptionItem(flowDebugData, data.FlowStepId, stepTrackingId, ex));
            }
        }

        /// <summary>
        /// A step was paused before it ran: the flow keeps the data it was paused with.
        /// </summary>
        public void SetStepPaused(string stepTrackingId, FlowStateData data)
        {
            this.LastFlowStateData = data;
            RunningStepData step = GetFlowStepRunData(stepTrackingId, false);
            if (step != null)
            {
                step.FlowDataAtStepStart = data;
                if (HasBeenStoredInDeltaStructure)
                {
                    GetTopTrackingData().AddDeltaObject(new UpdateRunningStepData { Data = step, ActionFlowTrackingId = FullFlowTrackingID });
                }
            }
            SendDebugDataEventProxy();
        }

        #endregion

        #region Child flows

        /// <summary>
        /// The flows this flow called.
        /// </summary>
        public ChildFlowTrackingData[] ChildTrackingData
        {
            get
            {
                lock (childTrackingData)
                {
                    return childTrackingData.ToArray();
                }
            }
        }

        /// <summary>
        /// The called flows that have no result yet.
        /// </summary>
        public ChildFlowTrackingData[] NonCompletedChildTrackingData
        {
            get { return ChildTrackingData.Where(c => c.Result == null).ToArray(); }
        }

        public AbstractFlowTrackingData GetChildFlowTrackingData(string childFlowTrackingID)
        {
            return ChildTrackingData.FirstOrDefault(c => c.FlowTrackingID == childFlowTrackingID);
        }

        public void AddChildTrackingData(ChildFlowTrackingData child, bool storeDelta)
        {
            lock (childTrackingData)
            {
                if (!childTrackingData.Contains(child))
                {
                    childTrackingData.Add(child);
                }
            }
            if (storeDelta && HasBeenStoredInDeltaStructure)
            {
                GetTopTrackingData().AddDeltaObject(new AddChildTrackingData { Data = child, ActionFlowTrackingId = FullFlowTrackingID });
            }
        }

        /// <summary>
        /// Removes a called flow from the flow that called it (a child may be given its own data).
        /// With removeFromDelta an add not yet saved is dropped from the deltas; with storeDelta
        /// the removal is kept as a delta when no such add was dropped.
        /// </summary>
        public void RemoveChildTrackingData(AbstractFlowTrackingData child, bool removeFromDelta, bool storeDelta = true)
        {
            ChildFlowTrackingData childData = child as ChildFlowTrackingData;
            if (childData == null)
                return;

            AbstractFlowTrackingData owner = ChildTrackingData.Contains(childData) ? this : childData.ParentTrackingData;
            lock (owner.childTrackingData)
            {
                owner.childTrackingData.Remove(childData);
            }

            if (HasBeenStoredInDeltaStructure)
            {
                PrimaryFlowTrackingData top = GetTopTrackingData();
                bool dropped = false;
                if (removeFromDelta)
                {
                    var pending = top.deltaObjects.OfType<AddChildTrackingData>().Where(d => d.Data == childData).ToArray();
                    Array.ForEach(pending, d => top.deltaObjects.Remove(d));
                    dropped = pending.Length != 0;
                }
                if (storeDelta && !dropped)
                {
                    top.AddDeltaObject(new RemoveChildTrackingData { ActionFlowTrackingId = childData.FullFlowTrackingID });
                }
            }
        }

        /// <summary>
        /// The number of flows called from this flow, at any depth.
        /// </summary>
        public int GetNumberOfSubFlows()
        {
            return ChildTrackingData.Sum(c => 1 + c.GetNumberOfSubFlows());
        }

        #endregion

        #region Instructions

        /// <summary>
        /// Hands an instruction to the user the flow runs for. A short instruction carries no data
        /// and is also sent to a debugger that only asks for short instructions.
        /// </summary>
        public void PushInstruction(FlowExecutionStateInstruction instruction, bool shortInstruction)
        {
            PrimaryFlowTrackingData top = GetTopTrackingData();
            if (string.IsNullOrEmpty(instruction.FlowTrackingId))
            {
                instruction.FlowTrackingId = FullFlowTrackingID;
            }
            instruction.TopFlowTrackingId = top.FlowTrackingID;
            if (string.IsNullOrEmpty(instruction.InstructionForUser))
            {
                AbstractUserContext root = UserContextHolder.GetRootUserContext();
                instruction.InstructionForUser = root != null ? root.GetAccount().AccountID : top.InitiatingAccountId;
            }

            InstructionStack.Push(instruction);
            top.SetLastInstruction(instruction);
            (instruction as BaseFormInSessionInstruction)?.InstructionPushed(this);

            if (DebugFlow)
            {
                DebugParameters parameters = FlowDebugService.GetFlowDebuggingInfo(top.FlowTrackingID).Parameters;
                if (parameters == null || parameters.SendFlowExecutionStateInstruction || (shortInstruction && parameters.SendShortInstructionEvents))
                {
                    ClientEventsService.SendEvent(top.FlowTrackingID, new InstructionWaitingEvent(instruction.FlowTrackingId));
                }
            }
        }

        /// <summary>
        /// The next instruction of this flow for the current user, or null.
        /// </summary>
        public FlowExecutionStateInstruction GetInstructionForCurrentUser()
        {
            AbstractUserContext root = UserContextHolder.GetRootUserContext();
            string userId = root != null ? root.GetAccount().AccountID : GetTopTrackingData().InitiatingAccountId;
            return InstructionStack.Pop(userId, FlowTrackingID);
        }

        #endregion

        #region Debugging and events

        /// <summary>
        /// Whether this run is debugged; found when first asked.
        /// </summary>
        public bool DebugFlow
        {
            get
            {
                if (!debugFlow.HasValue)
                {
                    debugFlow = FlowDebugService.IsDebugged(GetTopTrackingData()?.FlowTrackingID ?? flowTrackingID);
                }
                return debugFlow.Value;
            }
            set { debugFlow = value; }
        }

        /// <summary>
        /// Forgets whether this run is debugged, so it is found again when next asked.
        /// </summary>
        public void ResetDebugFlow()
        {
            debugFlow = null;
        }

        /// <summary>
        /// Tells the watchers of the flow that its status, progress or folder changed.
        /// </summary>
        public void SendDataEvent()
        {
            // The event tells the watchers who is running the flow, so it needs a root user.
            if (string.IsNullOrEmpty(flowTrackingID) || UserContextHolder.GetRootUserContext() == null)
                return;
            ClientEventsService.SendEvent(FullFlowTrackingID, new FlowDataUpdateEvent(FullFlowTrackingID));
        }

        /// <summary>
        /// Tells the debugger of a debugged run that its data or folder changed.
        /// </summary>
        public void SendDebugDataEventProxy()
        {
            if (!DebugFlow || UserContextHolder.GetRootUserContext() == null)
                return;
            string topTrackingId = GetTopTrackingData().FlowTrackingID;
            DebugParameters parameters = FlowDebugService.GetFlowDebuggingInfo(topTrackingId).Parameters;
            if (parameters == null || parameters.SendFlowDataUpdateEvent)
            {
                ClientEventsService.SendEvent(topTrackingId, new FlowDataUpdateEvent(FullFlowTrackingID));
            }
            if (PersistentFolderId != null && (parameters == null || parameters.SendFlowPersistenceFolderEvent))
            {
                ClientEventsService.SendEvent(topTrackingId, new FlowPersistenceFolderEvent(FullFlowTrackingID, PersistentFolderId));
            }
        }

        /// <summary>
        /// Records in the debug data of a debugged run that a step started.
        /// </summary>
        public void SendDebugStartRunningEventProxy(string stepId, string stepName, string stepType, StepStartData stepStartData, bool restarted)
        {
            string id = DebuggingId;
            if (string.IsNullOrWhiteSpace(id))
                return;
            FlowDebugData flowDebugData = DebugDataStorage.Retrieve(id, false) as FlowDebugData;
            if (flowDebugData == null)
                return;

            string name = restarted ? stepName + " (restarted)" : stepName;
            flowDebugData.AddChild(new FlowDebugStepItem(name, flowDebugData, DateUtilities.Now(), stepId, stepStartData.StepTrackingID)
            {
                StepType = stepType,
                InputValues = stepStartData.ToDataPairArray()
            });
        }

        /// <summary>
        /// Ends the debug data of a debugged run that was stopped.
        /// </summary>
        public void SendDebugStopEventProxy(FlowStoppedInstruction instruction)
        {
            string id = DebuggingId;
            if (string.IsNullOrWhiteSpace(id))
                return;
            AbstractDebugEntity entity = DebugDataStorage.Retrieve(id, false);
            if (entity != null && !entity.End.HasValue)
            {
                entity.End = instruction.InstructionDateTime;
            }
        }

        /// <summary>
        /// Tells the user waiting on the flow that it was stopped.
        /// </summary>
        public void SendStopEvent(FlowStoppedInstruction instruction)
        {
            PushInstruction(instruction, true);
        }

        /// <summary>
        /// Lists data as HTML lines of name and value, for the debugger's detail views.
        /// </summary>
        public static string BuildDataDescription(DataPair[] data)
        {
            if (data == null || data.Length == 0)
                return "-- No Data --";

            var description = new StringBuilder();
            foreach (DataPair pair in data)
            {
                if (pair == null)
                    continue;
                string value;
                try
                {
                    if (pair.OutputValue is Array array && !(pair.OutputValue is byte[]))
                        value = "List of " + array.Length;
                    else if (pair.OutputValue is byte[] bytes)
                        value = "byte[" + bytes.Length + "]";
                    else
                        value = pair.OutputValue == null ? "null" : pair.OutputValue.ToString();
                }
                catch (Exception ex)
                {
                    value = "(could not get value: " + ex.Message + ")";
                }
                description.AppendFormat("<b>{0}</b>: {1}<BR/>", pair.Name, value);
            }
            return description.ToString();
        }

        #endregion

        #region Serialization

        public virtual void Read(ReadStream stream)
        {
            if (stream.ContainsValue("stepRunData"))
            {
                stepRunData.AddRange(stream.GetValue<RunningStepData[]>("stepRunData") ?? new RunningStepData[0]);
            }
            if (stream.ContainsValue("childTrackingData"))
            {
                childTrackingData.AddRange(stream.GetValue<ChildFlowTrackingData[]>("childTrackingData") ?? new ChildFlowTrackingData[0]);
            }
            if (stream.ContainsValue("stepsToBeRun"))
            {
                stepsToBeRun = new List<PendingStepData>(stream.GetValue<PendingStepData[]>("stepsToBeRun") ?? new PendingStepData[0]);
            }
        }

        public virtual void Save(WriteStream stream)
        {
            stream.Add("stepRunData", StepRunData);
            stream.Add("childTrackingData", ChildTrackingData);
        }

        public virtual void ReadComplete()
        {
            foreach (RunningStepData data in StepRunData)
            {
                data.TrackingData = this;
            }
        }

        public virtual object[] GetSubObjects()
        {
            return new object[] { lastFlowStateData, result, StepRunData, ChildTrackingData };
        }

        #endregion
    }
}
