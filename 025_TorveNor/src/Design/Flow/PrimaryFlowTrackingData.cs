/*
 * Holds the run state of a top-level flow: status, percent done, timestamps, execution and output
 * data, the queue of pending steps and the step history grouped by flow id. It is also the root
 * that child tracking data hangs off. Most mutators change the in-memory value and, once a delta
 * save has happened and storage is not snapshot mode, also append a matching delta action to
 * deltaObjects so storage can replay the change. Read keeps raw arrays that ReadComplete later
 * folds into the dictionaries and history, and Save flattens them back. RollbackToStep ties
 * history, child tracking data, callbacks and the queue together to undo executed steps.
 */
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace TorveNor.Design.Flow
{
    [Writable]
    public class PrimaryFlowTrackingData : AbstractFlowTrackingData, IReadComplete, IBeforeWrite
    {
        /// <summary>
        /// Delta actions not yet saved. Once the list is in use, its first entry is always a
        /// StoreDeltaHeaderData for this flow, added either by AddDeltaObject or by AfterDeltaSave.
        /// </summary>
        internal List<object> deltaObjects = new List<object>();
        /// <summary>
        /// Storage policy taken from the flow when it is built, or read back from the stream.
        /// Snapshot mode turns off delta recording entirely.
        /// </summary>
        internal FlowStorageType dataSavedIn;
        internal object storageLock = new object();

        // all pending queued data
        internal List<PendingStepData> allQueuedSteps = new List<PendingStepData>();

        public static object lastExtensionData = null;
        /// <summary>
        /// Cached answer to "does any queued step implement IOrderedExecutionStep". Null means
        /// unknown, and GetAllQueuedSteps recomputes it. Code that may make the cache stale sets it
        /// back to null.
        /// </summary>
        internal bool? hasOrderedStep;

        // Primary Only, stored elsewhere if no primary tracking
        [WritableValue] internal long totalStepCount = 0;

        /// <summary>
        /// When true and the flow has a persistence folder, changes to percent done and status are
        /// also recorded as comments.
        /// </summary>
        [WritableValue] internal bool autoRecordStatusChangesAsComments = true;
        [WritableValue] internal int percentComplete = 0;
        [WritableValue] internal string status = "Started";
        [WritableValue] internal string persistentFolderId;
        /// <summary>
        /// Set when the object is created, so a reloaded instance is given the stored value only if
        /// the field is read back.
        /// </summary>
        [WritableValue] private DateTime startTime = DateUtilities.Now();
        [WritableValue] internal DateTime endTime;
        /// <summary>
        /// Not marked as a writable value; Save writes it as the "executionData" array, and
        /// ReadComplete rebuilds it from that array.
        /// </summary>
        internal Dictionary<string, object> executionData = new Dictionary<string, object>();
        [WritableValue] private string initiatingAccountId;
        internal Dictionary<string, object> flowOutputData = new Dictionary<string, object>();
        /// <summary>
        /// History of finished steps, keyed first by flow tracking id and then by step tracking id.
        /// Steps with no flow id are stored under "Unknown".
        /// </summary>
        internal ConcurrentDictionary<string, ConcurrentDictionary<string, RunningStepData>> historicalStepsByFlow = new ConcurrentDictionary<string, ConcurrentDictionary<string, RunningStepData>>();

        /// <summary>
        /// These three arrays hold what Read found until ReadComplete copies them into the live
        /// dictionaries and history.
        /// </summary>
        private FlowExecutionData[] deserializedFlowOutputData;
        private FlowExecutionData[] deserializedExecutionData;
        private RunningStepData[] deserializedStepData;
        /// <summary>
        /// Becomes true only in AfterDeltaSave. Until then HasBeenStoredInDeltaStructure is false,
        /// so no delta actions are recorded.
        /// </summary>
        private bool hasBeenStoredInDeltaStructure = false;

        // flow serializability state management stuff
        [WritableValue] private bool hasBeenStored;

        [WritableValue] private bool unitTesting;
        [WritableValue] private bool startedViaRunFlowAction;

        [WritableValue] internal int subProcessCurrentIndex = 0;

        /// <summary>
        /// Cache of the last four tracking datas returned by GetFlowTrackingData, newest in child1.
        /// It lets repeated lookups skip the dotted-path walk.
        /// </summary>
        internal AbstractFlowTrackingData child1, child2, child3, child4;

        /// <summary>
        /// Per-step timing totals gathered by RecordStat and printed by OutputStats.
        /// </summary>
        internal Dictionary<FlowStep, FlowStepRunData> runStats = new Dictionary<FlowStep, FlowStepRunData>();

        // enumerator extension...
        private Queue<IFlowExecutionAction> actions;
        /// <summary>
        /// Records a delta action for later storage. It does nothing in snapshot mode and before
        /// the first delta save. If the list is empty, a header for this flow is added first so the
        /// header always comes before the actions.
        /// </summary>
        internal void AddDeltaObject(IFlowDeltaAction o)
        {
            if (dataSavedIn == FlowStorageType.Snapshot) return;
            if (!HasBeenStoredInDeltaStructure) return;
            if (this.deltaObjects.Count == 0) this.deltaObjects.Add(new StoreDeltaHeaderData(FullFlowTrackingID));
            deltaObjects.Add(o);
        }

        /// <summary>
        /// Called after a delta save has written the pending actions. It marks the object as
        /// stored, switches delta recording on, and starts a fresh list that holds only the header.
        /// </summary>
        internal void AfterDeltaSave()
        {
            this.hasBeenStored = true;
            deltaObjects.Clear();
            this.hasBeenStoredInDeltaStructure = true;
            deltaObjects.Add(new StoreDeltaHeaderData(FullFlowTrackingID));
        }

        internal DateTime? UpdateLeaseTime { get; set; }

        public override object[] GetSubObjects()
        {
            // The base sub-objects, followed by two more entries: the array of execution data
            // values and the array of queued steps. Each array is added as a single element.
            return
                base.GetSubObjects().Concat(new object[]
                {
                    this.executionData.Values.ToArray(),
                    this.allQueuedSteps.ToArray()
                }).ToArray();
        }

        /// <summary>
        /// Returns a copy of the queue. It is sorted only when there are two or more entries and at
        /// least one is an ordered step. Otherwise insertion order is kept.
        /// </summary>
        public PendingStepData[] GetAllQueuedSteps()
        {
            var ret = this.allQueuedSteps.ToArray();

            if (ret.Length > 1)
            {
                // The answer is computed lazily here and reused until AddQueuedStep,
                // RemoveQueuedData, Read, Save or ReadComplete changes or clears it.
                if (!this.hasOrderedStep.HasValue) { this.hasOrderedStep = ret.Any(ss => ss.Step.WrappedStep is IOrderedExecutionStep); }
                if (this.hasOrderedStep.Value)
                {
                    // Array.Sort is not stable, so two entries the comparer treats as equal can
                    // come out in either order.
                    Array.Sort(ret, (d1,
                               d2) =>
                                    {
                                        // A step without an execution order counts as -1. With
                                        // orders 5, none and 2, the result is none (-1), then 2,
                                        // then 5.
                                        var i1 = (d1.Step.WrappedStep as IOrderedExecutionStep)?.ExecutionOrder ?? -1;
                                        var i2 = (d2.Step.WrappedStep as IOrderedExecutionStep)?.ExecutionOrder ?? -1;

                                        // Two unordered steps that both have tracking ids are
                                        // compared by id. This gives them a fixed relative order
                                        // instead of the tie that -1 versus -1 would produce.
                                        if (i1 == -1 && i2 == -1 && !string.IsNullOrEmpty(d1.StepTrackingId) && !string.IsNullOrEmpty(d2.StepTrackingId))
                                        {
                                            return d1.StepTrackingId.CompareTo(d2.StepTrackingId);
                                        }

                                        return i1.CompareTo(i2);
                                    });
                }
            }

            return ret;
        }

        /// <summary>
        /// Appends a step to the queue and updates the ordered-step cache without rescanning. An
        /// ordered step sets it to true; any other step sets it to false only if it was unknown, so
        /// an existing true is kept.
        /// </summary>
        public void AddQueuedStep(PendingStepData pendingStep)
        {
            allQueuedSteps.Add(pendingStep);
            if (pendingStep.Step.WrappedStep is IOrderedExecutionStep) this.hasOrderedStep = true;
            if (!this.hasOrderedStep.HasValue) this.hasOrderedStep = false;
        }

        /// <summary>
        /// Removes every queued entry with this tracking id. If storeDelta is set and delta
        /// recording is on, the removal is also reflected in the top tracking data's pending
        /// deltas.
        /// </summary>
        public void RemoveQueuedData(string trackingId, bool storeDelta = false)
        {
            if (this.hasOrderedStep.HasValue)
            {
                // Removing an ordered step may leave no ordered steps behind, so the cache is
                // reset to unknown instead of being guessed.
                if (this.allQueuedSteps.Any(s => s.StepTrackingId == trackingId && s.Step.WrappedStep is IOrderedExecutionStep)) { this.hasOrderedStep = null; }
            }

            allQueuedSteps.RemoveAll(s => s.StepTrackingId == trackingId);

            if (storeDelta)
            {
                if (this.HasBeenStoredInDeltaStructure)
                {
                    // deltaObjs is a lazy query over the delta list. It is turned into an array
                    // before anything is removed, so the list is not changed while it is being
                    // enumerated.
                    var deltaObjs = GetTopTrackingData().deltaObjects.OfType<PendingStepData>().Where(d => d.StepTrackingId == trackingId);
                    if (deltaObjs.Count() != 0)
                    {
                        // The step was queued after the last save, so its pending add and this
                        // removal cancel out, and nothing needs to be stored.
                        Array.ForEach(deltaObjs.ToArray(), dob => GetTopTrackingData().deltaObjects.Remove(dob));
                    }
                    else
                    {
                        // The step was already stored, so a removal action must be recorded for
                        // storage to drop it.
                        GetTopTrackingData().AddDeltaObject(new RemovePendingStep() { Data = trackingId, ActionFlowTrackingId = FullFlowTrackingID });
                    }
                }
            }
        }

        /// <summary>
        /// Returns the history bucket for a flow, creating an empty one the first time. A null or
        /// empty id maps to the "Unknown" bucket.
        /// </summary>
        internal ConcurrentDictionary<string, RunningStepData> GetHistoricalDataForFlow(string forFlowId)
        {
            ConcurrentDictionary<string, RunningStepData> ret = null;
            if (string.IsNullOrEmpty(forFlowId)) forFlowId = "Unknown";
            if (!historicalStepsByFlow.TryGetValue(forFlowId, out ret))
            {
                ret = new ConcurrentDictionary<string, RunningStepData>();
                historicalStepsByFlow[forFlowId] = ret;
            }
            return ret;
        }

        /// <summary>
        /// Puts a step into its flow's bucket without recording a delta. A step already stored
        /// under the same step tracking id is replaced. Steps flagged excludeFromHistory are
        /// skipped, although a missing flow id is still set to "Unknown" on them first.
        /// </summary>
        internal void AddHistoricalStepInternal(RunningStepData data)
        {
            // hope this doesn't happen anymore...
            if (string.IsNullOrEmpty(data.FlowTrackingId)) data.FlowTrackingId = "Unknown";

            if (data.excludeFromHistory) return;
            GetHistoricalDataForFlow(data.FlowTrackingId)[data.StepTrackingId] = data;
        }

        /// <summary>
        /// Removes a step from history and, when asked and delta recording is on, keeps the delta
        /// list consistent with that removal.
        /// </summary>
        internal void RemoveHistoricalStep(string flowTrackingId, string stepTrackingId, bool updateDeltaStructure = true)
        {
            var whereDeletedFrom = this.RemoveHistoricalStepInternal(flowTrackingId, stepTrackingId);
            if (updateDeltaStructure && this.HasBeenStoredInDeltaStructure && (whereDeletedFrom != WhenHistoricalStepAdded.NotFound))
            {
                var deltaObjs = GetTopTrackingData().deltaObjects.OfType<AddHistoricalStep>().Where(d => d.Data.StepTrackingId == stepTrackingId);
                // A removal action is written only when there is no pending add for the step and
                // the step was read in from storage (Historical).
                if (deltaObjs.Count() == 0 && whereDeletedFrom != WhenHistoricalStepAdded.Current)
                {
                    GetTopTrackingData().AddDeltaObject
                    (new RemoveHistoricaSteps()
                    {
                        ActionFlowTrackingId = flowTrackingId,
                        Data = new string[] { stepTrackingId }
                    }
                    );
                }
                else
                {
                    // This branch runs when a pending add exists, or when the step was added
                    // during this run. Pending adds are dropped so the step is not stored; with
                    // none pending, nothing is recorded.
                    Array.ForEach(deltaObjs.ToArray(), dob => GetTopTrackingData().deltaObjects.Remove(dob));
                }
            }
        }

        internal void RemoveHistoricalStep(RunningStepData data)
        {
            RemoveHistoricalStep(data.FlowTrackingId, data.StepTrackingId);
        }

        /// <summary>
        /// Removes a step from its flow bucket and reports where it came from. Historical means it
        /// was loaded from storage (wasReadIn). Current means it was added during this run.
        /// NotFound covers a missing flow bucket or a missing step id.
        /// </summary>
        internal WhenHistoricalStepAdded RemoveHistoricalStepInternal(string flowTrackingId, string stepTrackingId)
        {
            ConcurrentDictionary<string, RunningStepData> data = null;
            if (historicalStepsByFlow.TryGetValue(flowTrackingId, out data))
            {
                RunningStepData ret = null;
                if (data.TryRemove(stepTrackingId, out ret))
                {
                    if (ret.wasReadIn)
                    {
                        return WhenHistoricalStepAdded.Historical;
                    }
                    else
                    {
                        return WhenHistoricalStepAdded.Current;
                    }
                }
            }
            return WhenHistoricalStepAdded.NotFound;
        }

        internal WhenHistoricalStepAdded RemoveHistoricalStepInternal(RunningStepData data)
        {
            return this.RemoveHistoricalStepInternal(data.FlowTrackingId, data.StepTrackingId);
        }

        /// <summary>
        /// Builds a new array on each read. It takes a copy of every bucket and sorts the combined
        /// list with RunningStepData's own comparison.
        /// </summary>
        internal RunningStepData[] allHistoricalSteps
        {
            get
            {
                var tempAllHistory = new List<RunningStepData>();
                foreach (var flowid in historicalStepsByFlow.Values.ToArray())
                {
                    tempAllHistory.AddRange(flowid.Values.ToArray());
                }
                tempAllHistory.Sort();
                return tempAllHistory.ToArray();
            }
        }

        /// <summary>
        /// Overrides the base flag with this object's own state, so child tracking data that asks
        /// its top tracking data gets the answer from here.
        /// </summary>
        protected internal override bool HasBeenStoredInDeltaStructure
        {
            get { return this.hasBeenStoredInDeltaStructure; }
        }

        /// <summary>
        /// Reads the stored fields. The execution data, output data and history arrays are only
        /// stashed here; ReadComplete applies them once every object has been read.
        /// </summary>
        public override void Read(ReadStream stream)
        {
            base.Read(stream);
            if (stream.ContainsValue("queuedStepData"))
            {
                // A null stored array is treated as empty. Queued steps are appended to any
                // entries already in the list, not swapped in.
                allQueuedSteps.AddRange(stream.GetValue<PendingStepData[]>("queuedStepData") ??
                                        new PendingStepData[0]);
                this.hasOrderedStep = null;
            }
            if (stream.ContainsValue("executionData"))
            {
                deserializedExecutionData = stream.GetValue<FlowExecutionData[]>("executionData") ?? new FlowExecutionData[0];
            }
            if (stream.ContainsValue("flowOutputData"))
            {
                deserializedFlowOutputData = stream.GetValue<FlowExecutionData[]>("flowOutputData") ?? new FlowExecutionData[0];
            }
            if (stream.ContainsValue("historySteps"))
            {
                deserializedStepData = stream.GetValue<RunningStepData[]>("historySteps");
            }
            if (stream.ContainsValue("dataSavedIn"))
            {
                dataSavedIn = stream.GetValue<FlowStorageType>("dataSavedIn");
            }
        }

        /// <summary>
        /// Writes both dictionaries as arrays of key/value objects, because Read and ReadComplete
        /// rebuild them from those arrays. History is written in the sorted order of
        /// allHistoricalSteps.
        /// </summary>
        public override void Save(WriteStream stream)
        {
            base.Save(stream);
            var execData = new List<FlowExecutionData>();
            foreach (var item in ExecutionData)
            {
                execData.Add(new FlowExecutionData() { Key = item.Key, Value = item.Value });
            }
            stream.Add("executionData", execData.ToArray());
            var flowOData = new List<FlowExecutionData>();
            foreach (var item in FlowOutputData)
            {
                flowOData.Add(new FlowExecutionData() { Key = item.Key, Value = item.Value });
            }
            stream.Add("flowOutputData", flowOData.ToArray());
            stream.Add("historySteps", this.allHistoricalSteps);
            stream.Add("dataSavedIn", dataSavedIn);
            stream.Add("queuedStepData", allQueuedSteps.ToArray());
            // The cache is reset on save, so the next GetAllQueuedSteps rescans the queue.
            this.hasOrderedStep = null;
        }

        /// <summary>
        /// Finishes loading. It drops any instructions still stacked for this flow, marks the
        /// object as stored, copies the stashed key/value arrays into the dictionaries, rebuilds
        /// history, and pulls queued steps from unfinished children.
        /// </summary>
        public override void ReadComplete()
        {
            base.ReadComplete();

            // clear instruction stack
            InstructionStack.RemoveInstructionsForFlow(FlowTrackingID);
            this.hasBeenStored = true;
            if (deserializedExecutionData != null)
            {
                foreach (var item in deserializedExecutionData)
                {
                    // The indexer is used, so a key that appears more than once ends up with its
                    // last value instead of throwing.
                    ExecutionData[item.Key] = item.Value;
                }
            }
            if (deserializedFlowOutputData != null)
            {
                foreach (var item in deserializedFlowOutputData)
                {
                    FlowOutputData[item.Key] = item.Value;
                }
            }
            this.deserializedExecutionData = null;
            if (deserializedStepData != null)
            {
                foreach (var data in deserializedStepData)
                {
                    // AddHistoricalStepInternal is used so that loading records no delta actions.
                    AddHistoricalStepInternal(data);
                }
            }
            this.deserializedStepData = null;

            // add in queued steps from child tracking data - this was added for 6.9 because data for child process stored seperately
            // but queued step data needs to be primary tracking (whatever "primary" means in 6.9) so it can pull ahead in the queue
            foreach (var ctd in this.NonCompletedChildTrackingData)
            {
                // Steps waiting in unfinished child tracking data are added to this queue so they
                // are ordered together with the primary steps.
                if (ctd.stepsToBeRun != null)
                {
                    this.allQueuedSteps.AddRange(ctd.stepsToBeRun);
                }
                this.hasOrderedStep = null;
            }

            // NOTE: no more "FlowCompleted" children
        }

        #region Primary Only

        /// <summary>
        /// Parameterless form used when the object is built from storage. The unit-testing flag
        /// only ever moves from false to true here, so a stored true value is kept.
        /// </summary>
        public PrimaryFlowTrackingData()
        {
            if (!this.unitTesting && FlowEngine.IsUnitTesting()) this.unitTesting = true;
        }

        /// <summary>
        /// Starts a new run of the flow with this id. It sets up the start data and copies the
        /// flow's storage policy, which decides whether deltas are recorded.
        /// </summary>
        public PrimaryFlowTrackingData(string flowId,
                                       string flowTrackingRunId)
            : base(flowId,
                   flowTrackingRunId)
        {
            if (!this.unitTesting && FlowEngine.IsUnitTesting()) this.unitTesting = true;
            SetupStartFlowData();
            this.dataSavedIn = FlowEngine.GetFlow(flowId).StoragePolicy;
        }

        /// <summary>
        /// For a flow that is given rather than loaded by its id, such as the flow built for a
        /// matrix rule.
        /// </summary>
        public PrimaryFlowTrackingData(Flow flow,
                                       string flowTrackingRunId)
            : base(flow.Id,
                   flowTrackingRunId)
        {
            if (!this.unitTesting && FlowEngine.IsUnitTesting()) this.unitTesting = true;
            SetupStartFlowData();
            this.dataSavedIn = flow.StoragePolicy;
        }

        /// <summary>
        /// Setting the value records a SetPercentageComplete delta, adds a comment when the flow is
        /// persistent and auto-recording is on, and then sends the debug and data events in that
        /// order.
        /// </summary>
        public override int PercentComplete
        {
            get
            {
                return percentComplete;
            }
            set
            {
                percentComplete = value;

                if (HasBeenStoredInDeltaStructure) GetTopTrackingData().AddDeltaObject(new SetPercentageComplete()
                {
                    Data = value,
                    ActionFlowTrackingId = FullFlowTrackingID
                }
                                                                                      );

                if (IsPersistent && autoRecordStatusChangesAsComments)
                {
                    AddPercentDoneComment(value);
                }
                SendDebugDataEventProxy();
                SendDataEvent();
            }
        }

        public override string Status
        {
            get
            {
                return status;
            }
            set
            {
                SetStateValue(value);
            }
        }

        /// <summary>
        /// Sets the status and records it. forceStateChange adds a status comment on a persistent
        /// flow even when AutoRecordStatusChanges is off, and the flag is also passed to
        /// AddStatusComment.
        /// </summary>
        internal void SetStateValue(string value, bool forceStateChange = false)
        {
            status = value;
            if (HasBeenStoredInDeltaStructure) GetTopTrackingData().AddDeltaObject(new SetStatus()
            {
                Data = value,
                ActionFlowTrackingId = FullFlowTrackingID
            }
                                                                                     );
            if (IsPersistent && (forceStateChange || AutoRecordStatusChanges))
            {
                AddStatusComment(value, forceStateChange);
            }

            SendDebugDataEventProxy();
            SendDataEvent();
            if (HasBeenStoredInDeltaStructure)
            {
                GetTopTrackingData().AddDeltaObject(new SetStatus()
                {
                    Data = value,
                    ActionFlowTrackingId = FullFlowTrackingID
                }
                                                   );
            }
        }

        public bool HasBeenStored { get { return hasBeenStored; } }

        /// <summary>
        /// Kept as a writable value, so the flag set at construction survives a save and reload.
        /// </summary>
        public bool UnitTesting
        {
            get
            {
                return unitTesting;
            }
            set
            {
                unitTesting = value;
            }
        }

        public bool StartedViaRunFlowAction
        {
            get
            {
                return startedViaRunFlowAction;
            }
            set
            {
                startedViaRunFlowAction = value;
            }
        }

        /// <summary>
        /// The counter is incremented before it is read, so the first child process gets index 1.
        /// Each new value is stored as a delta, so a reload does not hand out the same index twice.
        /// </summary>
        internal int GetNextSubProcessIndex()
        {
            subProcessCurrentIndex++;
            int ret = subProcessCurrentIndex;
            // HACK - will need to be tested since this was value is currently primary only!
            if (HasBeenStoredInDeltaStructure)
            {
                this.AddDeltaObject
                    (
                     new SetChildProcesIndexDelta()
                     {
                         ActionFlowTrackingId = this.FullFlowTrackingID,
                         Data = ret
                     }
                    );
            }
            return ret;
        }

        /// <summary>
        /// Setting a non-null folder id makes IsPersistent true. The flag passed in replaces
        /// autoRecordStatusChangesAsComments for later percent and status changes.
        /// </summary>
        public override void SetFlowPersistenceFolder(string folderID, Boolean autoRecordStatusChanges)
        {
            persistentFolderId = folderID;
            autoRecordStatusChangesAsComments = autoRecordStatusChanges;
            if (HasBeenStoredInDeltaStructure) GetTopTrackingData().AddDeltaObject(new SetPersistenceFolder()
            {
                Data = folderID,
                ActionFlowTrackingId = FullFlowTrackingID
            }
                                                                                  );
            SendDebugDataEventProxy();
            SendDataEvent();
        }

        public override bool IsPersistent
        {
            get
            {
                return (PersistentFolderId != null);
            }
        }

        public bool AutoRecordStatusChanges
        {
            get
            {
                return autoRecordStatusChangesAsComments;
            }
        }

        public override String PersistentFolderId
        {
            get
            {
                return persistentFolderId;
            }
        }

        /// <summary>
        /// Builds and sorts the full history array just to count it, so every step in every flow
        /// bucket is included.
        /// </summary>
        public int GetNumberOfSteps()
        {
            return this.allHistoricalSteps.Length;
        }

        /// <summary>
        /// Breadth-first walk from this object over ChildTrackingData, with this object first in
        /// the result. When completed data is excluded, a finished child is skipped along with all
        /// of its descendants, and a finished top flow gives an empty array.
        /// </summary>
        internal AbstractFlowTrackingData[] GetAllTrackingDatas(bool includeCompleted)
        {
            if (!includeCompleted && (this.Result != null))
            {
                return new AbstractFlowTrackingData[0];
            }
            else
            {
                var ret = new List<AbstractFlowTrackingData>();
                ret.Add(this);
                var toBe = new Queue<AbstractFlowTrackingData>();
                AbstractFlowTrackingData cur = this;
                while (cur != null)
                {
                    foreach (var item in cur.ChildTrackingData)
                    {
                        if (!includeCompleted && (item.Result != null))
                        {
                            continue;
                        }
                        ret.Add(item);
                        toBe.Enqueue(item);
                    }
                    if (toBe.Count == 0)
                    {
                        cur = null;
                    }
                    else
                    {
                        cur = toBe.Dequeue();
                    }
                }
                return ret.ToArray();
            }
        }

        /// <summary>
        /// Finds tracking data by its dotted id by walking one child level per segment, with a
        /// four-entry cache in front. With "A.B.C" and this id "A", the first segment is skipped,
        /// then child B is found under this object, then child C under B.
        /// </summary>
        internal AbstractFlowTrackingData GetFlowTrackingData(string flowTrackingID)
        {
            if (flowTrackingID == this.flowTrackingID) return this;
            // The cache fields are copied into locals first, so the checks below and the shift at
            // the end work from one consistent snapshot of them.
            AbstractFlowTrackingData c1 = child1;
            AbstractFlowTrackingData c2 = child2;
            AbstractFlowTrackingData c3 = child3;
            AbstractFlowTrackingData c4 = child4;
            if ((c1 != null) && (c1.FlowTrackingID == flowTrackingID)) return c1;
            if ((c2 != null) && (c2.FlowTrackingID == flowTrackingID)) return c2;
            if ((c3 != null) && (c3.FlowTrackingID == flowTrackingID)) return c3;
            if ((c4 != null) && (c4.FlowTrackingID == flowTrackingID)) return c4;
            string[] splits = flowTrackingID.Split(new char[] { '.' });
            AbstractFlowTrackingData current = null;
            foreach (var item in splits)
            {
                if (current == null)
                {
                    current = this;
                }

                // A segment equal to the current node's own id is skipped, which lets the path
                // begin with this flow's id.
                if (current.FlowTrackingID == item) continue;

                current = current.GetChildFlowTrackingData(item);
                if (current == null)
                {
                    // A missing segment throws instead of returning null, so callers can rely on a
                    // non-null result.
                    throw new Exception
                        (
                         "Could not find tracking data "
                         + flowTrackingID
                         + ".  This can happen if this process was rolled back.  Contact System Administrator."
                        );
                }
            }
            // Moves the found entry to the front of the cache and drops the oldest one. A hit on
            // the direct id match or on a cache entry returns early and leaves the cache order
            // unchanged.
            child4 = c3;
            child3 = c2;
            child2 = c1;
            child1 = current;
            return current;
        }

        /// <summary>
        /// Adds one run of a step to its totals. The first call for a step also records the top
        /// flow's name, tracking id and start time. Runs of 30 ms and 45 ms give count 2 and time
        /// 75.
        /// </summary>
        internal void RecordStat(FlowStep fs, AbstractFlowTrackingData data, int milliseconds)
        {
            FlowStepRunData run = null;
            if (!runStats.TryGetValue(fs, out run))
            {
                run = new FlowStepRunData();
                run.FlowStep = fs;
                run.primaryFlowName = data.GetTopTrackingData().GetFlow().Name;
                run.primaryFlowTrackingId = data.GetTopTrackingData().FlowTrackingID;
                run.flowRunDate = data.GetTopTrackingData().StartTime;
                runStats[fs] = run;
            }
            run.count++;
            run.time += milliseconds;
        }

        /// <summary>
        /// One comma-separated line per step: flow name, step name, total milliseconds, then run
        /// count, sorted by FlowStepRunData's own comparison.
        /// </summary>
        internal string OutputStats()
        {
            var array = runStats.Values.ToArray();
            Array.Sort(array);

            var result = new System.Text.StringBuilder();
            foreach (var data in array)
            {
                result.Append(data.FlowStep.Flow.Name).Append(",");
                result.Append(data.FlowStep.Name).Append(",");
                result.Append(data.time).Append(",");
                result.Append(data.count);
                result.AppendLine();
            }
            return result.ToString();
        }

        /// <summary>
        /// Resolves the flow by its dotted id first, which throws if the flow is not found, and
        /// then asks that flow for the step. throwExceptionOnMissing applies only to the step
        /// lookup.
        /// </summary>
        public RunningStepData GetFlowStepRunData(string stepFlowTrackingID, string stepTrackingID, bool throwExceptionOnMissing = true)
        {
            return GetFlowTrackingData(stepFlowTrackingID).GetFlowStepRunData(stepTrackingID, throwExceptionOnMissing);
        }

        /// <summary>
        /// Collects steps that have no result yet from every tracking data in the tree that has not
        /// finished.
        /// </summary>
        public RunningStepData[] GetCurrentSteps()
        {
            var allTracking = GetAllTrackingDatas(false);
            if (allTracking == null) return null;
            var list = new List<RunningStepData>();
            foreach (var item in allTracking)
            {
                if (item.Result == null)
                {
                    foreach (var step in item.StepRunData)
                    {
                        if (step.Result == null)
                        {
                            list.Add(step);
                        }
                    }
                }
            }
            return list.ToArray();
        }

        public override PrimaryFlowTrackingData GetTopTrackingData()
        {
            return this;
        }

        public override string FullFlowTrackingID
        {
            get { return FlowTrackingID; }
        }

        public override DateTime StartTime
        {
            get
            {
                return startTime;
            }
        }

        public override DateTime EndTime
        {
            get
            {
                return endTime;
            }
        }

        /// <summary>
        /// Set once. A later assignment is ignored while a non-empty value is already stored.
        /// </summary>
        public string InitiatingAccountId
        {
            get { return this.initiatingAccountId; }
            internal set
            {
                if (string.IsNullOrEmpty(this.initiatingAccountId))
                {
                    this.initiatingAccountId = value;
                }
            }
        }

        [WritableValue]
        public string InitiatingUserOS { get; set; }
        [WritableValue]
        public string InitiatingUserMachineName { get; set; }

        /// <summary>
        /// Skipped for synchronous runs unless all history is captured. Otherwise the step moves from the flow's running
        /// list into history, and a delta is recorded in delta mode.
        /// </summary>
        internal void AddHistoricalStep(RunningStepData data, AbstractFlowTrackingData flowdata)
        {
            // Synchronous runs keep no history unless CaptureAllHistory is on. In that case the
            // step also stays in its flow's running list.
            if (this.IsRunningSync && !this.CaptureAllHistory) return;

            // 1) add to queue
            this.AddHistoricalStepInternal(data);
            // 2) remove from local queue
            flowdata.RemoveStepRunData(data, false, true);

            if (this.HasBeenStoredInDeltaStructure)
            {
                GetTopTrackingData().AddDeltaObject(new AddHistoricalStep()
                {
                    Data = data,
                    ActionFlowTrackingId = FullFlowTrackingID
                });
            }
        }

        /// <summary>
        /// Rolls back history to the given step and returns the earliest removed step, or the step
        /// just after the target when rollbackToAfter is true. Steps are walked newest first, so
        /// everything started after the target is removed. If the target is the newest step and
        /// rollbackToAfter is true, ret stays null and the callback walk below is skipped.
        /// </summary>
        internal RunningStepData RollbackToStep(string flowTrackingId, string stepTrackingId, bool rollbackToAfter = false)
        {
            // Sorted newest first by ReverseSort, so the loop below removes steps from the end of
            // the run backwards until it reaches the target.
            var allSteps = new List<RunningStepData>(this.allHistoricalSteps);
            allSteps.Sort(new ReverseSort());

            var removed = new List<RunningStepData>();

            // To keep track of callbacks during removal
            var needsCallbacksRemoved = new List<ChildFlowTrackingData>();

            // Removes all of the steps after a specific step, this includes all of the child steps
            RunningStepData ret = null;
            // With history s1 to s5 (oldest to newest) and target s3, steps s5, s4 and s3 are
            // removed and ret is s3. With rollbackToAfter, s5 and s4 are removed and ret is s4. If
            // the target is not found, all history is removed.
            foreach (var item in allSteps)
            {
                if (item.StepTrackingId == stepTrackingId)
                {
                    if (!rollbackToAfter)
                    {
                        removed.Add(item);
                        ret = item;
                    }
                    break;
                }
                else
                {
                    ret = item;

                    removed.Add(item);
                    // A removed start step means its child flow began after the target. That child
                    // tracking data is collected so it can be detached once the steps are gone.
                    if ((item.GetFlowStep(false).WrappedStep is StartStep))
                    {
                        var trackingData = GetFlowTrackingData(item.FlowTrackingId);
                        if (trackingData is ChildFlowTrackingData) needsCallbacksRemoved.Add(trackingData as ChildFlowTrackingData);
                    }

                }
            }

            var ids = new List<string>();
            foreach (var item in removed)
            {
                // Each step is removed from history, which records deltas as needed, and from its
                // flow's running data.
                RemoveHistoricalStep(item);
                GetFlowTrackingData(item.FlowTrackingId).RemoveStepRunData(item, true);
                ids.Add(item.StepTrackingId);
            }

            // make a set of callback ids incase the step wasn't removed in this rollback (find it in the global set)
            // this is really only necessarry if we're rolling back to the before of the step
            AbstractFlowTrackingData cursor = ret == null ? null : GetFlowTrackingData(ret.FlowTrackingId);
            // Walks upward from the flow of the earliest removed step through each child-to-parent
            // link. It clears each child's result and reopens the callback step in the parent that
            // waits on that child.
            while (cursor is ChildFlowTrackingData)
            {
                if (cursor.Result != null)
                {
                    cursor.Result = null;
                }

                var parent = ((ChildFlowTrackingData)cursor).ParentTrackingData;

                var callbackStepId = removed.FirstOrDefault(s => s.StepTrackingId == ((ChildFlowTrackingData)cursor).CallbackStepTrackingId);
                // The callback step survived the rollback, so it is still in the parent. If it has
                // already finished, its result is cleared, it is taken out of history and it is
                // added back as running.
                if (callbackStepId == null) // didn't remove the callback step
                {
                    // so we need to find it then fail it
                    var runningStepData = parent.GetFlowStepRunData(((ChildFlowTrackingData)cursor).CallbackStepTrackingId, false);
                    if (runningStepData == null)
                    {
                        // um, this should be in the list of removed steps
                        if (removed.FirstOrDefault(cc => (cc.StepTrackingId == ((ChildFlowTrackingData)cursor).CallbackStepTrackingId)) != null)
                        {
                            // Both throws mean the callback step could not be found in the
                            // parent's running data. The message tells whether it was among the
                            // steps removed here.
                            throw new Exception("could not find callback step id - but *was* removed in this rollback");
                        }

                        throw new Exception("could not find callback step id - but was not removed in this rollback");
                    }
                    else
                    {
                        if (runningStepData.Result != null)
                        {
                            runningStepData.Result = null;
                            this.GetFlowTrackingData(runningStepData.FlowTrackingId).GetTopTrackingData().RemoveHistoricalStep(runningStepData);
                            this.GetFlowTrackingData(runningStepData.FlowTrackingId).AddStepRunData(runningStepData, true);
                        }
                    }
                }
                cursor = parent;
            }

            // Children whose start step was removed are detached only after the callback walk,
            // because that walk still looks them up through GetFlowTrackingData.
            foreach (var item in needsCallbacksRemoved)
            {
                item.ParentTrackingData.RemoveChildTrackingData(item, true);
            }

            // Every queued step is dropped after a rollback. Each one is removed through its own
            // top tracking data, and no delta is recorded.
            Array.ForEach(GetAllQueuedSteps(), s => FlowEngine.GetTopFlowTrackingData(s.FlowTrackingId).RemoveQueuedData(s.StepTrackingId, false));

            return ret;
        }

        public RunningStepData[] GetAllExecutedSteps()
        {
            return allHistoricalSteps;
        }

        /// <summary>
        /// A missing key returns null, which cannot be told apart from a key stored with a null
        /// value.
        /// </summary>
        public object GetExecutionData(string name)
        {
            if (executionData.ContainsKey(name)) return executionData[name];
            return null;
        }

        /// <summary>
        /// The delta is recorded before the value is stored. Replaying it later writes the same key
        /// into the top tracking data's executionData.
        /// </summary>
        public void SetExecutionData(string name, object value)
        {
            if (HasBeenStoredInDeltaStructure) GetTopTrackingData().AddDeltaObject(new FlowExecutionData()
            {
                ActionFlowTrackingId = FullFlowTrackingID,
                Key = name,
                Value = value
            }
                                                                                 );
            executionData[name] = value;
        }

        public Dictionary<string, object> ExecutionData
        {
            get { return executionData; }
        }

        public object GetFlowOutputData(string name)
        {
            if (flowOutputData.ContainsKey(name)) return flowOutputData[name];
            return null;
        }

        public void SetFlowOutputData(string name, object value)
        {
            if (HasBeenStoredInDeltaStructure) GetTopTrackingData().AddDeltaObject(new FlowOutputDataDelta()
            {
                ActionFlowTrackingId = FullFlowTrackingID,
                Key = name,
                Value = value
            }
                                                                                 );
            flowOutputData[name] = value;
        }

        public Dictionary<string, object> FlowOutputData
        {
            get { return flowOutputData; }
        }

        /// <summary>
        /// Shared empty result. SetFlowRunResult checks for this exact instance to tell
        /// PushInstruction that there are no data pairs.
        /// </summary>
        static DataPair[] emptyDP = new DataPair[0];
        /// <summary>
        /// Completes the flow. It collects the result's named values, pushes a
        /// FlowCompletedInstruction for the calling flow, stamps the end time, and may turn an
        /// untouched status into Completed.
        /// </summary>
        public override void SetFlowRunResult(string stepTrackingId, ResultData flowRunResult)
        {
            base.SetFlowRunResult(stepTrackingId, flowRunResult);

            // Need to store them temporarily so different methods can access (undesireable)
            List<DataPair> retDP = null;

            // Note if we ever needed/wanted to implement a directly connected form session with the client (ASP.NET, Java) we 
            //  have all of the data here that you might want to send back to return.
            if ((flowRunResult.DataNames != null) &&
                (flowRunResult.DataNames.Length != 0))
            {
                retDP = new List<DataPair>();
                foreach (var item in flowRunResult.DataNames)
                {
                    // Values are read through the result's indexer in the order of DataNames.
                    retDP.Add(new DataPair(item, flowRunResult[item]));
                }
            }

            var dataPairs = retDP == null ? emptyDP : retDP.ToArray();

            // To pass back to previous flow
            this.PushInstruction(new FlowCompletedInstruction(FlowTrackingID, flowRunResult.ResultPath, dataPairs), dataPairs == emptyDP);

            endTime = DateUtilities.Now();
            this.SetEndTime(endTime);

            // if status is untouched at end of flow - then set it to complete - this previously was done on the client side but that doesn't include server calls nor orch console or RestAPI
            if ((this.GetExecutionData(DO_NOT_AUTO_SET_COMPLETED_STATE_WHEN_UNSET) != null) && (this.Status == "Started")) this.Status = "Completed";

            if (HasBeenStoredInDeltaStructure)
            {
                GetTopTrackingData().AddDeltaObject(new SetEndTime()
                {
                    Data = endTime,
                    ActionFlowTrackingId = FullFlowTrackingID
                }
                                                   );
            }

        }

        /// <summary>
        /// Sends the stop event to the debug proxy and then to listeners, each with its own new
        /// instruction. It then stamps the end time and applies the same completed-status rule as
        /// SetFlowRunResult.
        /// </summary>
        public override void SetFlowStopped()
        {
            base.SetFlowStopped();

            SendDebugStopEventProxy(new FlowStoppedInstruction());
            SendStopEvent(new FlowStoppedInstruction());

            endTime = DateUtilities.Now();

            // if status is untouched at end of flow - then set it to complete
            if ((this.GetExecutionData(DO_NOT_AUTO_SET_COMPLETED_STATE_WHEN_UNSET) != null) && (this.Status == "Started")) this.Status = "Completed";
        }

        public override AbstractResultState Result
        {
            get
            {
                return base.Result;
            }
            // The flow behavior is notified before the base result is replaced, so OnFlowEnded can
            // still read the previous result. This happens on every assignment, including a null
            // one.
            internal set
            {
                if (GetFlow() != null && GetFlow().GetFlowBehavior() != null) GetFlow().GetFlowBehavior().OnFlowEnded(GetFlow(), this, value);
                base.Result = value;
            }
        }

        public bool IsRunningSync { get; set; }

        /// <summary>
        /// Keeps the history of a synchronous run too, for example while a rule audit is captured.
        /// </summary>
        public bool CaptureAllHistory { get; set; }

        /// <summary>
        /// How many deltas, and how many bytes of them, were stored after the last full save.
        /// </summary>
        public int DeltaCount { get; set; }
        public long DeltaSize { get; set; }

        /// <summary>
        /// Writes the dictionaries of the engine's current top tracking data, which is not
        /// necessarily this instance. The section header is repeated before every key.
        /// </summary>
        public void WriteTopLevelData(StringWriter sw,
                                      bool outputType,
                                      bool outputValue)
        {
            foreach (var data in FlowEngine.CurrentEngine.GetTopFlowTrackingData().ExecutionData.Keys)
            {
                sw.WriteLine("");
                sw.WriteLine("------------ TOP LEVEL DATA -----------------");
                sw.WriteLine("");
                sw.Write(data);

                var item = FlowEngine.CurrentEngine.GetTopFlowTrackingData().ExecutionData[data];

                if (outputType)
                {
                    sw.Write("  [" + item.GetType().Name + "]");
                }
                // A failure while writing a value is written into the output in place of the
                // value, so one bad entry does not stop the listing.
                try
                {
                    if (outputValue)
                    {
                        StringUtils.OutputValues(sw, item);
                    }
                }
                catch (Exception ex)
                {
                    sw.Write(" (could not get value: " + ex.Message + ")");
                }
                sw.WriteLine("");
            }
            foreach (var data in FlowEngine.CurrentEngine.GetTopFlowTrackingData().FlowOutputData.Keys)
            {
                sw.WriteLine("");
                sw.WriteLine("------------ FLOW OUTPUT DATA -----------------");
                sw.WriteLine("");
                sw.Write(data);

                var item = FlowEngine.CurrentEngine.GetTopFlowTrackingData().FlowOutputData[data];

                if (outputType)
                {
                    sw.Write("  [" + item.GetType().Name + "]");
                }
                try
                {
                    if (outputValue)
                    {
                        StringUtils.OutputValues(sw, item);
                    }
                }
                catch (Exception ex)
                {
                    sw.Write(" (could not get value: " + ex.Message + ")");
                }
                sw.WriteLine("");
            }
        }

        /// <summary>
        /// Dictionary.Remove does nothing when the key is missing, but the removal delta is still
        /// recorded when delta recording is on.
        /// </summary>
        public void RemoveExecutionData(string name)
        {
            executionData.Remove(name);

            if (HasBeenStoredInDeltaStructure)
            {
                GetTopTrackingData().AddDeltaObject(new RemoveExecutionData()
                {
                    Data = name,
                    ActionFlowTrackingId = FullFlowTrackingID
                }
                                                   );
            }
        }

        /// <summary>
        /// Marks the object as stored just before it is written, so the saved and in-memory copies
        /// both report HasBeenStored.
        /// </summary>
        public virtual void BeforeWrite()
        {
            this.hasBeenStored = true;
        }

        /// <summary>
        /// The queue is created on first use; a null queue means there are no actions.
        /// </summary>
        public void AddExecutionAction(IFlowExecutionAction action)
        {
            if (actions == null)
            {
                this.actions = new Queue<IFlowExecutionAction>();
            }
            this.actions.Enqueue(action);
        }

        /// <summary>
        /// Rebuilds the queue without the given instance, keeping the other entries in their order.
        /// The match is by reference, so an equal but separate object is kept.
        /// </summary>
        public void RemoveExecutionAction(IFlowExecutionAction action)
        {
            if (this.actions != null)
            {
                var orig = this.actions;
                this.actions = new Queue<IFlowExecutionAction>();
                orig.Reverse();
                while (orig.Count != 0)
                {
                    var current = orig.Dequeue();
                    if (!ReferenceEquals(current, action)) this.actions.Enqueue(current);
                }
            }
        }

        public IFlowExecutionAction[] GetExecutionActions()
        {
            return this.actions == null ? new IFlowExecutionAction[0] : this.actions.ToArray();
        }

        /// <summary>
        /// Runs every queued action once for this action type. Actions that return Keep are queued
        /// again in their original order. If none return Keep, the field goes back to null so later
        /// calls return at once.
        /// </summary>
        public void RunActions(ActionType actionType)
        {
            if (this.actions == null) return;
            Queue<IFlowExecutionAction> tempActions = null;
            while (this.actions.Count != 0)
            {
                var current = this.actions.Dequeue();
                if (current.Run(actionType) == ActionResult.Keep)
                {
                    if (tempActions == null) tempActions = new Queue<IFlowExecutionAction>();
                    tempActions.Enqueue(current);
                }
            }

            if ((tempActions == null) || (tempActions.Count == 0)) this.actions = null;
            else this.actions = tempActions;
        }

        /// <summary>
        /// Clears the stacked instruction for the step, using this object's own flow tracking id.
        /// </summary>
        public void ClearInstructions(string flowTrackingId, string stepTrackingId)
        {
            InstructionStack.RemoveInstructionById(flowTrackingID, stepTrackingId);
        }

        /// <summary>
        /// A single execution data entry. It serves both as an element of the saved "executionData"
        /// array and as the delta that sets one key.
        /// </summary>
        private class FlowExecutionData : IWritable, IFlowDeltaAction, IReadComplete
        {
            public string Key { get; set; }
            public object Value { get; set; }

            private DataPair dataToUnpack;

            /// <summary>
            /// Accepts two layouts. One has a key, a ValueType full type name and a Value, and
            /// throws if the type name is empty or cannot be resolved. The other has a single
            /// "data" pair, which ReadComplete unpacks.
            /// </summary>
            public void Read(ReadStream stream)
            {
                if (stream.ContainsValue("key"))
                {
                    this.Key = stream.GetValue<string>("key");
                    if (stream.ContainsValue("ValueType") && stream.ContainsValue("Value"))
                    {
                        string type = stream.GetValue<string>("ValueType");
                        if (String.IsNullOrEmpty(type))
                            throw new Exception("ValueType value cannot be null nor empty");
                        Type v = TypeUtilities.FindTypeByFullName(type, true);
                        if (v == null)
                            throw new Exception(String.Format("ExecutionData type not found '{0}'", type));
                        this.Value = stream.GetValue("Value", v);
                    }
                }
                else
                {
                    dataToUnpack =
                        stream.GetValue<DataPair>("data");
                }
            }

            public void Save(WriteStream stream)
            {
                // Always written as a single "data" pair, the layout that ReadComplete unpacks.
                stream.Add("data", new DataPair(Key, Value));
            }

            public void ProcessFlowAction(AbstractFlowTrackingData data)
            {
                // NOTE: This is flow tracking data sent to this system - but the result is SET on the top level
                //  which is primary - HOWEVER - before we get there - we can alter it (in th constructor)
                data.GetTopTrackingData().executionData[Key] = this.Value;
            }

            public void PreSave(PrimaryFlowTrackingData data)
            {
            }

            [WritableValue]
            public string ActionFlowTrackingId { get; set; }

            public void ReadComplete()
            {
                if (this.dataToUnpack != null)
                {
                    this.Key = dataToUnpack.Name;
                    this.Value = dataToUnpack.OutputValue;
                }
            }
        }

        /// <summary>
        /// Same layouts and replay as FlowExecutionData, but the value is applied to the top
        /// tracking data's flow output dictionary.
        /// </summary>
        private class FlowOutputDataDelta : IWritable, IFlowDeltaAction, IReadComplete
        {
            public string Key { get; set; }
            public object Value { get; set; }

            private DataPair dataToUnpack;

            public void Read(ReadStream stream)
            {
                if (stream.ContainsValue("key"))
                {
                    this.Key = stream.GetValue<string>("key");
                    if (stream.ContainsValue("ValueType") && stream.ContainsValue("Value"))
                    {
                        string type = stream.GetValue<string>("ValueType");
                        if (String.IsNullOrEmpty(type))
                            throw new Exception("ValueType value cannot be null nor empty");
                        Type v = TypeUtilities.FindTypeByFullName(type, true);
                        if (v == null)
                            throw new Exception(String.Format("ExecutionData type not found '{0}'", type));
                        this.Value = stream.GetValue("Value", v);
                    }
                }
                else
                {
                    dataToUnpack =
                        stream.GetValue<DataPair>("data");
                }
            }

            public void Save(WriteStream stream)
            {
                stream.Add("data", new DataPair(Key, Value));
            }

            public void ProcessFlowAction(AbstractFlowTrackingData data)
            {
                data.GetTopTrackingData().flowOutputData[Key] = this.Value;
            }

            public void PreSave(PrimaryFlowTrackingData data)
            {
            }

            [WritableValue]
            public string ActionFlowTrackingId { get; set; }

            public void ReadComplete()
            {
                if (this.dataToUnpack != null)
                {
                    this.Key = dataToUnpack.Name;
                    this.Value = dataToUnpack.OutputValue;
                }
            }
        }

        /// <summary>
        /// Name of the execution data key whose presence lets SetFlowRunResult and SetFlowStopped
        /// turn a "Started" status into "Completed".
        /// </summary>
        public static string DO_NOT_AUTO_SET_COMPLETED_STATE_WHEN_UNSET = "AUTO_SET_COMPLETE";

        /// <summary>
        /// Where a removed history step came from. Historical was loaded from storage, Current was
        /// added during this run, and NotFound was not in history.
        /// </summary>
        internal enum WhenHistoricalStepAdded
        {
            Historical,
            Current,
            NotFound
        }

        /// <summary>
        /// Three states: null means debugging was never set, otherwise it holds the last value
        /// passed to SetDebugging.
        /// </summary>
        private bool? debugging = null;
        /// <summary>
        /// Orders steps newest first. It compares by sequence id when both steps sort by sequence,
        /// and by start time otherwise.
        /// </summary>
        internal class ReverseSort : IComparer<RunningStepData>
        {
            public int Compare(RunningStepData x,
                               RunningStepData y)
            {
                if (!x.sortBySequence || !y.sortBySequence)
                {
                    return y.StartDateTime.CompareTo(x.StartDateTime);
                }
                return y.StepSequenceId.CompareTo(x.StepSequenceId);
            }
        }

        public bool? IsDebugging()
        {
            return debugging;
        }

        public void SetDebugging(bool debug)
        {
            this.debugging = debug;
        }

        private FlowExecutionStateInstruction lastInstruction;

        public FlowExecutionStateInstruction GetLastInstruction()
        {
            return this.lastInstruction;
        }

        /// <summary>
        /// Once a close-form or flow-completed instruction is stored, another instruction of either
        /// kind does not replace it. Any other instruction always replaces the stored one.
        /// </summary>
        public void SetLastInstruction(FlowExecutionStateInstruction inst)
        {
            if (inst is CloseFormSessionInstruction || inst is FlowCompletedInstruction)
            {
                if (this.lastInstruction is CloseFormSessionInstruction || this.lastInstruction is FlowCompletedInstruction) return;
            }
            this.lastInstruction = inst;
        }

        #endregion

    }
}
