using System;
using System.Linq;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Service.Debugging.DebugData;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities;

namespace TorveNor.Design.Flow
{
    /// <summary>
    /// Tracking information for a Flow that was called from within another Flow.
    /// </summary>
    [Writable]
    public class ChildFlowTrackingData : AbstractFlowTrackingData
    {
        /// <summary>
        /// The AbstractFlowTrackingData for the parent Flow.
        /// </summary>
        private AbstractFlowTrackingData parentTrackingData;

        /// <summary>
        /// The tracking ID of the step in the parent Flow that kicked off this flow.
        /// </summary>
        [WritableValue]
        internal string callbackStepTrackingId;

        /// <summary>
        /// The GUID of the parent Flow's FlowTrackingData object.
        /// </summary>
        [WritableValue]
        private string parentTrackingDataID;

        /// <summary>
        /// The full tracking ID of this flow, including the parent's tracking ID.
        /// </summary>
        [WritableValue]
        private string fullTrackingID;

        /// <summary>
        /// The top-most object in the tracking obj encapsulation for this flow stack frame.
        /// </summary>
        private string topTrackingId;

        /// <summary>
        /// The top-most object in the tracking obj encapsulation for this flow stack frame.
        /// </summary>
        private PrimaryFlowTrackingData topData;

        /// <summary>
        /// The folder in which this flow is locally persisted.
        /// </summary>
        [WritableValue]
        private string persistentFolderId;

        /// <summary>
        /// The percent complete of this flow when locally persisted.
        /// </summary>
        [WritableValue]
        private int percentComplete;

        /// <summary>
        /// Created lazily only when the parent is being debugged. The child debug node sits under
        /// the parent's node, and it is created once, after which the stored id is returned.
        /// </summary>
        public override string DebuggingId
        {
            get
            {
                if (string.IsNullOrWhiteSpace(base.debuggingId) && parentTrackingData != null && !string.IsNullOrWhiteSpace(parentTrackingData.DebuggingId))
                {
                    debuggingId = DebugDataStorage.CreateChild(parentTrackingData.DebuggingId, new DebugDataInfo()
                    {
                        EntityType = DebugDataRootType.Flow,
                        EntityId = FlowId,
                        TrackingId = flowTrackingID,
                    }, false, null, false);
                }
                return base.DebuggingId;
            }
        }

        /// <inheritdoc />
        protected internal override bool HasBeenStoredInDeltaStructure
        {
            get
            {
                // A child never holds its own delta structure; it reports whatever its top-level
                // tracking data reports, or false when there is none.
                if (GetTopTrackingData() == null) return false;
                return GetTopTrackingData().HasBeenStoredInDeltaStructure;
            }
        }

        #region Serialization

        /// <inheritdoc />
        public override void Read(ReadStream stream)
        {
            base.Read(stream);
            if (stream.ContainsValue("parentTrackingData"))
            {
                this.parentTrackingData = stream.GetValue<AbstractFlowTrackingData>("parentTrackingData");

                // Stores the parent's FullFlowTrackingID here, the same form the constructor
                // stores.
                this.parentTrackingDataID = this.parentTrackingData.FullFlowTrackingID;
            }
        }

        /// <inheritdoc />
        public override void Save(WriteStream stream)
        {
            base.Save(stream);
        }

        /// <summary>
        /// Overall data readout for this particular Flow call
        /// </summary>
        [WritableValue]
        private string status = "Started";

        /// <summary>
        /// When did this particular flow start
        /// </summary>
        [WritableValue]
        private DateTime startTime = DateUtilities.Now();

        #endregion

        /// <summary>
        /// Create Empty child tracking ata
        /// </summary>
        public ChildFlowTrackingData() : base()
        {

        }

        /// <summary>
        /// Creates a new FlowTrackingData.
        /// </summary>
        /// <param name="parentTrackingData">The AbstractFlowTrackingData object for the parent Flow.</param>
        /// <param name="callbackStepTrackingID">The trackingID of the step within the parentTrackingData that kicked off this flow.</param>
        /// <param name="childFlowID">The GUID of the Flow to which this instance is associated.</param>
        /// <param name="childFlowTrackingID">The GUID of this instance or Flow running.</param>
        public ChildFlowTrackingData(AbstractFlowTrackingData parentTrackingData, string callbackStepTrackingID, string childFlowID, string childFlowTrackingID)
            : base(childFlowID, childFlowTrackingID)
        {
            this.parentTrackingData = parentTrackingData;
            // Only the id is serialized. After a reload the parent is looked up again through
            // ParentTrackingData.
            this.parentTrackingDataID = parentTrackingData.FullFlowTrackingID;
            this.callbackStepTrackingId = callbackStepTrackingID;

            Log.ActivityLogForExceptions("Creating child tracking data {0}", childFlowTrackingID);
        }

        /// <inheritdoc />
        public override PrimaryFlowTrackingData GetTopTrackingData()
        {
            // Both the top id and the top data are cached and not serialized. After a reload they
            // are resolved again from the full tracking id.
            if (topData != null)
                return topData;
            if (topTrackingId == null)
            {
                topTrackingId = FlowEngine.GetTopFlowTrackingId(this.FullFlowTrackingID);
            }
            topData = FlowEngine.GetTopFlowTrackingData(topTrackingId);
            return topData;
        }

        /// <inheritdoc />
        public override string FullFlowTrackingID
        {
            get
            {
                if (fullTrackingID == null)
                {
                    // Builds a dotted path from the root, for example a parent "A.B" and this id
                    // "C" give "A.B.C". It is computed once and then serialized.
                    fullTrackingID = ParentTrackingData.FullFlowTrackingID + "." + flowTrackingID;
                }

                return fullTrackingID;
            }
        }

        /// <summary>
        /// The trackingID of the step within the parentTrackingData that kicked off this flow.
        /// </summary>
        public string CallbackStepTrackingId
        {
            get { return callbackStepTrackingId; }
        }

        /// <summary>
        /// The tracking data for the Flow that called this particular FlowRun
        /// </summary>
        public AbstractFlowTrackingData ParentTrackingData
        {
            get
            {
                if (this.parentTrackingData != null)
                    return this.parentTrackingData;

                return FlowEngine.GetFlowTrackingData(this.parentTrackingDataID);
            }

        }

        /// <inheritdoc />
        public override void SetFlowRunResult(string stepTrackingId, ResultData flowRunResult)
        {
            base.SetFlowRunResult(stepTrackingId, flowRunResult);
            var result = new ResultData[] { flowRunResult  };

            // The parent's callback step is notified to resume before the end time and status are
            // recorded here.
            FlowEngine.CurrentEngine.Done(this.ParentTrackingData.FullFlowTrackingID, this.CallbackStepTrackingId, result);
            SendDebuggerFlowEndEvent(flowRunResult);

            endTime = DateUtilities.Now();
            this.SetEndTime(endTime);
            
            // Only a locally persisted child that is still "Started" is marked "Completed", so a
            // status set earlier, such as a failure, is not overwritten.
            if (IsLocallyPersistent && Status == "Started")
            {
                this.Status = "Completed";
            }
            if (HasBeenStoredInDeltaStructure)
            {
                GetTopTrackingData().AddDeltaObject(new SetEndTime { Data = endTime, ActionFlowTrackingId = FullFlowTrackingID });
            }
        }

        private void SendDebuggerFlowEndEvent(ResultData flowRunResult)
        {
            var debuggingId = this.DebuggingId;
            if (!string.IsNullOrWhiteSpace(debuggingId))
            {
                // The debug node is only updated when it can still be found; a missing node is
                // skipped without an error.
                var debugEntity = DebugDataStorage.Retrieve(debuggingId, false);
                if(debugEntity != null)
                {
                    debugEntity.End = DateUtilities.Now();
                    if (debugEntity is AbstractDebugData)
                    {
                        var entityData = debugEntity as AbstractDebugData;
                        entityData.OutputValues = new Tuple<string, DataPair[]>[] { new Tuple<string, DataPair[]>(flowRunResult.ResultPath, flowRunResult.ToDataPairs().ToArray()) };
                    }
                }
            }
        }

        /// <inheritdoc />
        public override bool IsPersistent
        {
            // Counts as persistent when either this flow or any ancestor has a persistence folder.
            get { return this.PersistentFolderId != null; }
        }

        /// <inheritdoc />
        public override string PersistentFolderId
        {
            get
            {
                if (persistentFolderId != null)
                    return persistentFolderId;
                else
                    return ParentTrackingData.PersistentFolderId;
            }
        }

        /// <inheritdoc />
        public override void SetFlowPersistenceFolder(string folderID, bool autoRecordStatusChanges = true)
        {
            // When no ancestor persists yet, persistence is pushed up to the parent, so this child
            // stays non-local and keeps sharing the parent's status.
            if (!ParentTrackingData.IsPersistent)
            {
                ParentTrackingData.SetFlowPersistenceFolder(folderID, autoRecordStatusChanges);
            }
            else if (!Object.Equals(folderID, ParentTrackingData.PersistentFolderId))
            {
                this.persistentFolderId = folderID;
                if (this.HasBeenStoredInDeltaStructure)
                {
                    GetTopTrackingData()
                        .AddDeltaObject(new SetPersistenceFolder { Data = folderID, ActionFlowTrackingId = this.FullFlowTrackingID });
                }
                SendDebugDataEventProxy();
            }
        }

        /// <summary>
        ///     Indicates whether we are locally persistent
        /// </summary>
        public bool IsLocallyPersistent
        {
            get { return this.persistentFolderId != null; }
        }

        /// <summary>
        ///     The status of this flow if is Locally Persistent, else the parent's status.
        /// </summary>
        public override string Status
        {
            get
            {
                // A child without its own folder reads and writes its status through its parent,
                // so the whole non-persistent chain shares one status.
                if (this.IsLocallyPersistent)
                    return this.status;
                return this.ParentTrackingData.Status;
            }
            set
            {
                if (this.IsLocallyPersistent)
                {
                    this.status = value;
                    AddStatusComment(value, false);
                    SendDebugDataEventProxy();

                    // Changes are added to the delta structure only after the top data has been
                    // stored there; before that they exist only on this object.
                    if (this.HasBeenStoredInDeltaStructure)
                    {
                        GetTopTrackingData()
                            .AddDeltaObject(new SetStatus { Data = value, ActionFlowTrackingId = this.FullFlowTrackingID });
                    }
                }
                else
                {
                    this.ParentTrackingData.Status = value;
                }
            }
        }

        /// <summary>
        ///     The percent complete of this flow. [0-100] if is Locally Persistent else the parent's value.
        /// </summary>
        public override int PercentComplete
        {
            get
            {
                if (this.IsLocallyPersistent)
                    return this.percentComplete;
                return this.ParentTrackingData.PercentComplete;
            }
            set
            {
                if (this.IsLocallyPersistent)
                {
                    this.percentComplete = value;
                    this.percentComplete = value;
                    if (HasBeenStoredInDeltaStructure)
                    {
                        GetTopTrackingData()
                            .AddDeltaObject(new SetPercentageComplete
                                { Data = value, ActionFlowTrackingId = this.FullFlowTrackingID });
                    }
                    AddPercentDoneComment(value, false);
                }
                else
                {
                    this.ParentTrackingData.PercentComplete = value;
                }
            }
        }

        /// <summary>
        /// When the flow started running
        /// </summary>
        public override DateTime StartTime { 
            get
            {
                // Timing follows the same rule as status: local values only when locally
                // persisted, otherwise the parent's.
                if (IsLocallyPersistent)
                    return this.startTime;
	            return ParentTrackingData.StartTime;
            }
        }

        [WritableValue]
        private DateTime endTime;
        /// <summary>
        /// When the flow finished.
        /// (Or the time it was killed)
        /// </summary>
        public override DateTime EndTime { 
            get
            {
                if (IsLocallyPersistent)
                    return endTime;
                return ParentTrackingData.EndTime;
            } 
        }

        /// <inheritdoc />
        public override string ToString()
        {
            return "Child Tracking Data: " + this.FlowTrackingID;
        }
    }
}
