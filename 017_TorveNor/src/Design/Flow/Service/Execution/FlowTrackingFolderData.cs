/*
 * Persists flow-tracking state as an extension record attached to a folder entity: progress,
 * completion, the current assignment, timing, and the names of the flow and the process type.
 * Plain fields are mapped through ORMField attributes, while a lazily loaded relationship holds a
 * separate execution extension record whose lifecycle is driven by this record's hooks. BeforeSave
 * links the extension by giving it this record's primary key, delete and undelete carry over to
 * it, and IsDirty includes its changes. AfterRead fills in missing start and completion times on
 * the folder's completed states.
 */
using TorveNor;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using System;
using System.Data;
using System.Linq;
using System.Runtime.Serialization;
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer.Services.ContextData;

namespace TorveNor.Design.Flow.Service.Execution
{
    [DataContract]
    [Writable]
    [ExtensionForType(typeof(Folder))]
    [Exportable]
    [IgnoreClientData]
    public class FlowTrackingFolderData : AbstractEntityExtensionData
    {
        [DataMember]
        public AbstractFlowExecutionExtensionData ExtensionData
        {
            get { return extensionData.Value; }
            set { extensionData.Value = value; }
        }

        /// <summary>
        /// The extension is keyed by the "flow_tracking_ex_id" column and loads only when first
        /// read. FetchDeleted is set, so a deleted extension can still be loaded, which lets
        /// AfterUndelete reach an extension that AfterDelete marked deleted.
        /// </summary>
        ORMRelationship<AbstractFlowExecutionExtensionData> extensionData = new ORMRelationship<AbstractFlowExecutionExtensionData>
            ("flow_tracking_ex_id", ORMRelationshipType.KeyContained, true) { Lazy = true, FetchDeleted = true };

        public Folder ProcessFolder
        {
            get
            {
                // The record can be attached to any entity, so a non-folder entity yields null
                // here, and the ProcessFolder-based properties below then also return null.
                var entity = GetEntity();
                var folder = entity as Folder;
                if (folder != null)
                {
                    return folder;
                }
                return null;
            }
        }

        [WritableValue]
        [ORMField]
        private int percentComplete;
        [DataMember]
        public int PercentComplete
        {
            get { return percentComplete; }
            set { percentComplete = value; }
        }

        [WritableValue]
        [ORMField]
        private bool isComplete;
        [DataMember]
        public bool IsComplete
        {
            get { return isComplete; }
            set { isComplete = value; }
        }

        [WritableValue]
        [ORMField]
        private string flowID;
        [DataMember]
        public string FlowId
        {
            get { return flowID; }
            set { flowID = value; }
        }

        [WritableValue]
        [ORMField("flow_tracking_id")]
        private string flowTrackingID;
        [DataMember]
        public string FlowTrackingId
        {
            get { return flowTrackingID; }
            set { flowTrackingID = value; }
        }

        [WritableValue]
        [ORMField]
        private string viewPageID;
        [DataMember]
        public string ViewPageId
        {
            get { return viewPageID; }
            set { viewPageID = value; }
        }

        [WritableValue]
        [ORMField]
        private string viewPageName = "Process View";
        [DataMember]
        public string ViewPageName
        {
            get { return viewPageName; }
            set { viewPageName = value; }
        }

        [WritableValue]
        [ORMField]
        private string flowName;
        [DataMember]
        public string FlowName
        {
            get { return flowName; }
            set
            {
                flowName = value;
                // ProcessTypeName follows the first flow name only: setting FlowName to "A" on a
                // fresh instance also sets ProcessTypeName to "A", but a later FlowName of "B"
                // leaves it at "A".
                if (ProcessTypeName == null)
                {
                    ProcessTypeName = value;
                }
            }
        }

        [WritableValue]
        [ORMField]
        private string processTypeName;

        [DataMember]
        public string ProcessTypeName
        {
            get { return processTypeName; }
            set { processTypeName = value; }
        }

        [WritableValue]
        [ORMField]
        private string subProcessTypeName;

        [DataMember]
        public string SubProcessTypeName
        {
            get { return subProcessTypeName; }
            set { subProcessTypeName = value; }
        }

        [WritableValue]
        [ORMField(500, typeof(FixedLengthStringFieldConverter), true)]
        private string currentAssignedUser;
        [DataMember]
        public string CurrentAssignedUser
        {
            get { return currentAssignedUser; }
            set { currentAssignedUser = value; }
        }

        [WritableValue]
        [ORMField]
        private DateTime? currentAssignedDate;
        [DataMember]
        public DateTime? CurrentAssignedDate
        {
            get { return currentAssignedDate; }
            set { currentAssignedDate = value; }
        }

        [WritableValue]
        [ORMField]
        private DateTime? nextAssignmentMilestoneDate;
        [DataMember]
        public DateTime? NextAssignmentMilestoneDate
        {
            get { return nextAssignmentMilestoneDate; }
            set { nextAssignmentMilestoneDate = value; }
        }

        [WritableValue]
        [ORMField(500, typeof(FixedLengthStringFieldConverter))]
        private string currentAssignmentName;
        [DataMember]
        public string CurrentAssignmentName
        {
            get { return currentAssignmentName; }
            set { currentAssignmentName = value; }
        }

        [WritableValue]
        [ORMField]
        private string statusReason;
        [DataMember]
        public string StatusReason
        {
            get
            {
                return statusReason;
            }
            set
            {
                statusReason = value;
            }
        }

        public override bool IsUserSettable
        {
            get
            {
                return false;
            }
        }

        public string ProcessFolderId
        {
            get
            {
                return this.ProcessFolder?.FolderID;
            }
        }

        public string ProcessFolderName
        {
            get
            {
                return this.ProcessFolder?.EntityName;
            }
        }

        public string ProcessFolderDescription
        {
            get
            {
                return this.ProcessFolder?.State;
            }
        }

        public string ProcessState
        {
            get
            {
                return this.ProcessFolder?.State;
            }
        }

        [WritableValue]
        [ORMField]
        private string flowRunId;
        [DataMember]
        public string FlowRunId
        {
            get
            {
                return flowRunId;
            }
            set
            {
                flowRunId = value;
            }
        }

        /// <summary>
        /// Shares the flowRunId field with FlowRunId, so setting either property changes both.
        /// </summary>
        [DataMember]
        public string UniqueProcessId
        {
            get
            {
                return flowRunId;
            }
            set
            {
                flowRunId = value;
            }
        }

        [WritableValue]
        [ORMField]
        private DateTime? anticipatedFlowEndTime;
        [DataMember]
        public DateTime? AnticipatedFlowEndTime
        {
            get
            {
                return anticipatedFlowEndTime;
            }
            set
            {
                anticipatedFlowEndTime = value;
            }
        }

        [WritableValue]
        [ORMField]
        private DateTime? endTime;
        [DataMember]
        public DateTime? EndTime
        {
            get
            {
                return endTime;
            }
            set
            {
                endTime = value;
            }
        }

        [WritableValue]
        [ORMField(typeof(ORMXmlSerializedFieldConverter))]
        private string[] expectedStates;
        public string[] ExpectedStates
        {
            get
            {
                // Live FolderState entities in the folder take precedence; the stored array is
                // returned only when the folder has none.
                var states = Folder.GetEntitiesInFolder<FolderState>(this.EntityId);
                if (ArrayUtilities.IsNotEmpty(states))
                {
                    // Orders the states by their default comparison before projecting their names,
                    // so the array follows that order rather than retrieval order.
                    Array.Sort(states);
                    return states.Select(s => s.EntityName).ToArray();
                }
                return expectedStates;
            }
            set { expectedStates = value; }
        }

        public FlowTrackingFolderData()
        {

        }

        /// <summary>
        /// Assigns fields directly instead of going through FlowName, so ProcessTypeName is set to
        /// flowName even if it had been set already.
        /// </summary>
        public FlowTrackingFolderData(string flowId, string flowName, string flowTrackingId)
        {
            this.flowID = flowId;
            this.flowTrackingID = flowTrackingId;
            this.flowName = flowName;
            processTypeName = flowName;
        }

        public override bool IsDirty()
        {
            if (base.IsDirty()) 
            {
                return true;
            }
            // The extension is checked only if it has already been fetched, so an unloaded lazy
            // relationship counts as clean and the check does not load it. Either a changed
            // relationship or a changed extension record makes this record dirty.
            return extensionData.WasFetched() && extensionData.Value != null && (extensionData.IsDirty() || extensionData.Value.IsDirty());
        }

        public override void BeforeSave()
        {
            base.BeforeSave();
            // An extension without an id takes this record's primary key, which ties the two
            // records together before they are stored.
            if (extensionData.Value != null && String.IsNullOrEmpty(extensionData.Value.ExtensionId))
            {
                extensionData.Value.ExtensionId = GetPrimaryKeyValue(true);
            }
        }

        public override void AfterDelete()
        {
            base.AfterDelete();
            if (this.ExtensionData != null)
            {
                // Deleting the extension keeps it from surviving after its owning record is
                // deleted.
                this.ExtensionData.Delete();
            }
        }

        public override void AfterUndelete()
        {
            base.AfterUndelete();
            if (ExtensionData != null)
            {
                // Clears the deletion markers, then writes only the three deletion columns, so
                // other unsaved changes on the extension are not stored here.
                ExtensionData.Deleted = false;
                ExtensionData.DeletedBy = null;
                ExtensionData.DeletedOn = DateTime.MinValue;

                DynamicORM orm = new DynamicORM();
                orm.Store(ExtensionData, false, false, "deleted", "deleted_by", "deleted_on");
            }
        }

        public override void AfterRead()
        {
            base.AfterRead();
            if (this.GetEntity() is Folder folder && !string.IsNullOrEmpty(folder.State))
            {
                var states = Folder.GetEntitiesInFolder<FolderState>(this.EntityId);
                if (ArrayUtilities.IsNotEmpty(states))
                {
                    // Only completed states that were never given a start time are backfilled.
                    // Each one is stored, so a later read filters it out and does not rewrite it.
                    states = states.Where(fs => fs.Completed && fs.StartedDateTime == null).ToArray();
                    if (ArrayUtilities.IsNotEmpty(states))
                    {
                        // Sorted by ascending Order and walked in reverse, so `last` is the state
                        // with the next-higher Order. With Orders 1, 2 and 3, state 3 gets only a
                        // start time (its creation date), state 2 gets its start plus a completion
                        // equal to state 3's start, and state 1 gets a completion equal to state
                        // 2's start.
                        Array.Sort(states, (state, folderState) => state.Order.CompareTo(folderState.Order));
                        FolderState last = null;
                        foreach (var state in states.Reverse())
                        {
                            if (state.Completed)
                            {
                                state.StartedDateTime = state.CreatedOnDate;
                                if (last != null)
                                {
                                    state.CompletedDateTime = last.StartedDateTime;
                                }
                                state.Store();
                            }
                            last = state;
                        }
                    }
                }
            }
        }
    }
}
