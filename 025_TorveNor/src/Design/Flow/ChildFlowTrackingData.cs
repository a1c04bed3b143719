/*
 * Tracks one run of a child flow started from a parent flow, linking it to the parent's tracking
 * data and to the parent step that receives its result. Until a persistence folder is set on the
 * child itself, Status, PercentComplete, StartTime, EndTime and PersistentFolderId are read from
 * and written to the parent; after that the child keeps its own values. Changes are recorded as
 * delta objects on the top-level PrimaryFlowTrackingData, which is found through FlowEngine and
 * cached, but only once that top data has been stored in the delta structure. Setting the run
 * result reports it to the engine against the parent's full id and the callback step id.
 */
using System;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Utilities;

namespace TorveNor.Design.Flow
{
    [Writable]
    public class ChildFlowTrackingData : AbstractFlowTrackingData
    {
        /// <summary>
        /// Not a WritableValue, so after loading it is set only if the stream holds it; otherwise
        /// ParentTrackingData finds the parent through parentTrackingDataID.
        /// </summary>
        AbstractFlowTrackingData parentTrackingData;

        /// <summary>
        /// Id of the step in the parent flow that FlowEngine.Done is told about when this child
        /// finishes.
        /// </summary>
        [WritableValue]
        internal string callbackStepTrackingId;

        public override void Read(ReadStream stream)
        {
            base.Read(stream);
            // The parent is optional in stored data; when present its id is refreshed from the
            // loaded parent's FullFlowTrackingID.
            if (stream.ContainsValue("parentTrackingData")) 
            {
                parentTrackingData = stream.GetValue<AbstractFlowTrackingData>("parentTrackingData");
                parentTrackingDataID = parentTrackingData.FullFlowTrackingID;
            }
        }

        public override void Save(WriteStream stream)
        {
            base.Save(stream);
        }

        /// <summary>
        /// Persisted key for FlowEngine.GetFlowTrackingData when no parent reference is held.
        /// </summary>
        [WritableValue]
        string parentTrackingDataID;

        /// <summary>
        /// Built on first use and then persisted, so a loaded child keeps its id without asking its
        /// parent again.
        /// </summary>
        [WritableValue]
        string fullTrackingID;

        /// <summary>
        /// Not persisted; it is resolved from FullFlowTrackingID on first use and then kept.
        /// </summary>
        string topTrackingId;

        PrimaryFlowTrackingData topData;

        /// <summary>
        /// Used only while locally persistent; otherwise the parent's status applies.
        /// </summary>
        [WritableValue]
        string status = "Started";

        [WritableValue]
        int percentComplete = 0;

        [WritableValue]
        string persistentFolderId;

        /// <summary>
        /// Taken when the object is created, and reported only while locally persistent.
        /// </summary>
        [WritableValue]
        DateTime startTime = DateUtilities.Now();

        [WritableValue]
        DateTime endTime;

        /// <summary>
        /// Every delta write in this class depends on this flag, so nothing is recorded while no
        /// top data can be found.
        /// </summary>
        protected internal override bool HasBeenStoredInDeltaStructure
        {
            get
            {
                if (GetTopTrackingData() == null)
                    return false;
                return GetTopTrackingData().HasBeenStoredInDeltaStructure;
            }
        }
        
        public ChildFlowTrackingData()
        {
        }

        /// <summary>
        /// The parent must not be null, because its FullFlowTrackingID is read here at once.
        /// </summary>
        public ChildFlowTrackingData(AbstractFlowTrackingData parentTrackingData, String callbackStepTrackingID, String childFlowID, String childFlowTrackingID)
            : base(childFlowID, childFlowTrackingID)
        {
            this.parentTrackingData = parentTrackingData;
            this.parentTrackingDataID = parentTrackingData.FullFlowTrackingID;
            this.callbackStepTrackingId = callbackStepTrackingID;

            Log.ActivityLogForExceptions("Creating child tracking data {0}", childFlowTrackingID);
        }

        /// <summary>
        /// A lookup that finds nothing leaves topData null, so the next call queries FlowEngine
        /// again, reusing the cached topTrackingId.
        /// </summary>
        public override PrimaryFlowTrackingData GetTopTrackingData()
        {
            if (topData != null)
                return topData;

            if (topTrackingId == null)
            {
                topTrackingId = FlowEngine.GetTopFlowTrackingId(FullFlowTrackingID);
            }

            topData = FlowEngine.GetTopFlowTrackingData(topTrackingId);

            return topData;
        }

        /// <summary>
        /// Worked example: a parent full id of "A.B" and a flowTrackingID of "C" give "A.B.C".
        /// </summary>
        public override String FullFlowTrackingID
        {
            get
            {
                if (fullTrackingID == null)
                    fullTrackingID = ParentTrackingData.FullFlowTrackingID + "." + flowTrackingID;

                return fullTrackingID;
            }
        }

        public String CallbackStepTrackingId
        {
            get
            {
                return callbackStepTrackingId;
            }
        }

        /// <summary>
        /// A parent found through FlowEngine is not cached, so each read without a held reference
        /// performs a new lookup.
        /// </summary>
        public AbstractFlowTrackingData ParentTrackingData
        {
            get
            {
                if (parentTrackingData != null)
                    return parentTrackingData;

                return FlowEngine.GetFlowTrackingData(parentTrackingDataID);
            }
        }

        /// <summary>
        /// Order matters: the engine is told of the result before the end time is set and before
        /// the status changes.
        /// </summary>
        public override void SetFlowRunResult(string stepTrackingId, ResultData flowRunResult)
        {
            base.SetFlowRunResult(stepTrackingId, flowRunResult);
            FlowEngine.CurrentEngine.Done(ParentTrackingData.FullFlowTrackingID, CallbackStepTrackingId, flowRunResult);
            endTime = DateUtilities.Now();
            this.SetEndTime(endTime);
            // Only a locally persistent child that is still "Started" is moved to "Completed"; any
            // other status is kept. This setter also records its own delta.
            if (IsLocallyPersistent && Status == "Started")
            {
                Status = "Completed";
            }
            // set the end time, child flow is done
            if (HasBeenStoredInDeltaStructure)
            {
                GetTopTrackingData().AddDeltaObject(
                    new SetEndTime()
                {
                    Data = endTime,
                    ActionFlowTrackingId = FullFlowTrackingID
                });
            }
        }

        /// <summary>
        /// True when this child or any ancestor has a folder, because PersistentFolderId walks up
        /// through the parents.
        /// </summary>
        public override Boolean IsPersistent
        {
            get
            {
                return PersistentFolderId != null;
            }
        }

        public override string PersistentFolderId
        {
            get
            {
                if (persistentFolderId != null)
                {
                    return persistentFolderId;
                }
                else
                {
                    return ParentTrackingData.PersistentFolderId;
                }
            }
        }

        /// <summary>
        /// If the parent is not persistent, the folder is set on the parent, and this child
        /// inherits it without becoming locally persistent. Otherwise the child takes its own
        /// folder, unless it matches the parent's folder.
        /// </summary>
        public override void SetFlowPersistenceFolder(string folderID, bool autoRecordStatusChanges = true)
        {
            if (!ParentTrackingData.IsPersistent)
            {
                ParentTrackingData.SetFlowPersistenceFolder(folderID, autoRecordStatusChanges);
            }
            else
            {
                if (string.Equals(folderID, ParentTrackingData.PersistentFolderId)) 
                {
                    // if it's the exact same folder, no need to do all this again

                    return;
                }
                
                // From here on IsLocallyPersistent is true, so Status, PercentComplete and the
                // times switch to this object's fields.
                persistentFolderId = folderID;
                if (HasBeenStoredInDeltaStructure)
                    GetTopTrackingData().AddDeltaObject(new SetPersistenceFolder()
                {
                    Data = folderID,
                    ActionFlowTrackingId = FullFlowTrackingID
                });

                SendDebugDataEventProxy();
                SendDataEvent();
            }
        }

        /// <summary>
        /// Switches the status, progress and time members between this object's fields and the
        /// parent's.
        /// </summary>
        public Boolean IsLocallyPersistent
        {
            get
            {
                return persistentFolderId != null;
            }
        }

        public override string Status
        {
            get
            {
                if (IsLocallyPersistent)
                    return status;
                return ParentTrackingData.Status;
            }
            set
            {
                // A locally persistent child records a status comment, sends data events and adds
                // a SetStatus delta; otherwise the value goes to the parent, which may pass it
                // further up.
                if (IsLocallyPersistent)
                {
                    status = value;
                    AddStatusComment(value, false);
                    SendDebugDataEventProxy();
                    SendDataEvent();
                    if (HasBeenStoredInDeltaStructure)
                    {
                        GetTopTrackingData().AddDeltaObject(new SetStatus()
                        {
                            Data = value,
                            ActionFlowTrackingId = FullFlowTrackingID
                        });
                    }
                }
                else 
                {
                    ParentTrackingData.Status = value;
                }
            }
        }

        public override int PercentComplete
        {
            get
            {
                if (IsLocallyPersistent)
                    return percentComplete;
                return ParentTrackingData.PercentComplete;
            }
            set
            {
                // Unlike the Status setter, this branch sends no data events.
                if (IsLocallyPersistent)
                {
                    percentComplete = value;
                    percentComplete = value;
                    if (HasBeenStoredInDeltaStructure)
                        GetTopTrackingData().AddDeltaObject(new SetPercentageComplete()
                    {
                        Data = value,
                        ActionFlowTrackingId = FullFlowTrackingID
                    });
                    AddPercentDoneComment(value, false);
                }
                else
                {
                    ParentTrackingData.PercentComplete = value;
                }
            }
        }

        public override DateTime StartTime
        {
            get
            {
                if (IsLocallyPersistent)
                    return startTime;
                return ParentTrackingData.StartTime;
            }
        }

        public override DateTime EndTime
        {
            get
            {
                if (IsLocallyPersistent)
                    return endTime;
                return ParentTrackingData.EndTime;
            }
        }

        public override String ToString()
        {
            // Shows the short FlowTrackingID, not the dotted full id.
            return "Child Tracking Data: " + this.FlowTrackingID;
        }

    }
}
