/*
 * Persists the state of one running flow, keyed by its tracking id, together with restart flags,
 * progress columns, audit fields and archive and logical delete markers. The flow's live object
 * graph is read lazily through PrimaryFlowData. It comes either from the older single blob column
 * or, when that is null, from replaying the delta rows stored under the same tracking id onto the
 * latest full snapshot among them. The loaded graph is cached on the instance, and BeforeSave
 * reads only that cache, so saving never triggers a load. Saving copies folder and status from a
 * loaded graph and stamps the generation counter and audit fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using static TorveNor.Design.ConfigurationStorage.DataGraph;
using TorveNor.Design.Report;
using TorveNor.Design.Report.Service.ORMFilters;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.Session;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;

namespace TorveNor.Design.Flow.Service.Execution
{
    
	/// <summary>
	/// Supplies the delete trigger that removes this flow's delta storage rows when its row is
	/// deleted.
	/// </summary>
	[StorageDataTrigger]
    [ORMEntity("flow_state_storage_data", ORMCachePolicy.DoNotCache, ORMCacheUpdatePolicy.DoNotCache, OldName="entity_flow_state_storage_data")]
    public class FlowStateStorageData : BaseORMEntity, IArchivedEntity, ILogicalDeleteEntity
    {
        //Used to uniquely identify the running instance
        [ORMPrimaryKeyField]
        private string flowTrackingID;

        //Old storage method.  The data indicating the state of the running process
        [ORMField]
        private byte[] flowDataStorage;

        /// <summary>
        /// This is the data that IStoredFlowResult is restore by.  IStoredFlowResult is the interface that indicates data was completed
        /// in a storage step, and data should be applied when the session restores. 
        /// </summary>
        [ORMField]
        private byte[] autoRestoreResultData;

        //Indicates that the running flow should be reloaded and processed.
        [ORMField("auto_restart")]
        private bool autoRestoreFlow;

        //If a session if locked, waits for a scheduled time before restarting.
        [ORMField("auto_restart_date_time")]
        private DateTime? autoRestartDateTime;

        //If true, the FlowMonitorService will not attempt to restart the flow.  Only dashboard admins can clear this condition.
        [ORMField("auto_restart_failed")]
        private bool autoRestoreFailed;

        //Used for optimized processing of 
        [ORMField]
        private int storeGeneration;

        //Used to indicate that the running process has stopped.
        [ORMField]
        private bool completed;

        //Used to show when a process completed.
        [ORMField]
        private DateTime completedDateTime;

        //Used to show what account completed the process.
        [ORMField]
        private string completedBy;

        //Indicates the server the last processed the request.  If this is null it indicates the data was completed on the designer.
        [ORMField("last_active_server")]
        private string lastActiveServer;

        [ORMField("last_active_date_time")]
        private DateTime? lastActiveDateTime;


        /// <summary>
        /// The loaded graph cache; it has no ORMField attribute, so it is filled only by the
        /// PrimaryFlowData getter or setter, and NonSerialized keeps it out of serialized copies of
        /// the entity.
        /// </summary>
        [NonSerialized]
        private PrimaryFlowTrackingData _primaryFlowData;

        /// <summary>
        /// This is the internal storage field. Field was originally GUID, and changed to KeyField.  Need
        /// MigratorFieldConverter.New<KeyFieldConverter>() when saving and  <see cref="PlatformSchemaMigration.GetGuidConverter()"/> when reading  
        /// </summary>
        [ORMField("entity_folder_id", typeof(KeyFieldConverter))]
        private string entityFolderId;

        [ORMField("state")]
        private string state;

        /// <summary>
        /// Archive and delete dates default to tick zero in UTC instead of null, as these fields
        /// are non-nullable.
        /// </summary>
        [ORMField]
        private DateTime archivedDate = new DateTime(0, DateTimeKind.Utc);
        [ORMField]
        private DateTime deletedOn = new DateTime(0, DateTimeKind.Utc);
        [ORMField]
        private DateTime? _autoExpireOn;

        /// <summary>
        /// Static, so every instance shares one accessor for the delta rows.
        /// </summary>
        private static ORM<FlowDataDeltaStorage> deltaORM = new ORM<FlowDataDeltaStorage>();
        /// <summary>
        /// Holds the actions gathered by the most recent delta load of any instance, since the
        /// field is static.
        /// </summary>
        private static IFlowDeltaAction[] lastActions;
       
        private static Log log = new Log("Flow Engine");

        public FlowStateStorageData()
        {
        }

        public string FlowTrackingId
        {
            get { return flowTrackingID; }
            set { flowTrackingID = value; }
        }
       
        public int StoreGeneration
        {
            get { return storeGeneration; }
            set { storeGeneration = value; }
        }

        public byte[] AutoRestoreResultData
        {
            get { return this.autoRestoreResultData; }
            set { autoRestoreResultData = value; }
        }

        public bool AutoRestoreFlow
        {
            get { return autoRestoreFlow; }
            set { autoRestoreFlow = value; }
        }

        public DateTime? AutoRestartDateTime
        {
            get { return autoRestartDateTime; }
            set { autoRestartDateTime = value; }
        }

        public bool AutoRestoreFailed
        {
            get { return autoRestoreFailed; }
            set { autoRestoreFailed = value; }
        }

		public bool Completed
        {
            get { return completed; }
            set { completed = value; }
        }

        public string LastActiveServer
        {
            get { return lastActiveServer; }
            set { lastActiveServer = value; }
        }

        public DateTime? LastActiveDateTime
        {
            get { return lastActiveDateTime; }
            set { lastActiveDateTime = value; }
        }

        public DateTime CompletedDateTime
        {
            get { return completedDateTime; }
            set { completedDateTime = value; }
        }

        public string CompletedBy
        {
            get { return completedBy; }
            set { completedBy = value; }
        }
        #region IArchivedEntity Members

        [ORMField]
        public bool Archived { get; set; }

        [ORMField]
        public string ArchivedBy { get; set; }

        public DateTime ArchivedDate
        {
            get { return archivedDate; }
            set { archivedDate = value; }
        }

        #endregion

        #region ILogicalDeleteEntity Members

        [ORMField]
        public bool Deleted { get; set; }

        [ORMField]
        public string DeletedBy { get; set; }

        public DateTime DeletedOn
        {
            get { return deletedOn; }
            set { deletedOn = value; }
        }

        #endregion

        #region ILogicalDeleteEntity Members

        public void AfterUndelete()
        {
        }

        #endregion

        public string EntityFolderID
        {
            get { return entityFolderId; }
            set { entityFolderId = value; }
        } 

        public string State
        {
            get { return state; }
            set { state = value; }
        }
        [ORMField("ended_in_exception")]
        public bool EndedInException { get; set; }

        [ORMField("exception_details", typeof(TextFieldConverter))]
        public string ExceptionDetails { get; set; }

        [ORMField("primary_flow_name")]
        public String PrimaryFlowName { get; set; }

        [ORMField("primary_flow_id", typeof(KeyFieldConverter))]
        public String PrimaryFlowId { get; set; }

        [ORMField("current_flow_name")]
        public String CurrentFlowName { get; set; }

        [ORMField("current_flow_id", typeof(KeyFieldConverter))]
        public String CurrentFlowId { get; set; }

        [ORMField("current_step_name")]
        public String CurrentStepName { get; set; }

        [ORMField("current_step_id", typeof(KeyFieldConverter))]
        public String CurrentStepId { get; set; }

        [ORMField("current_tracking_id", typeof(KeyFieldConverter))]
        public String CurrentFlowTrackingId { get; set; }

        [ORMField("current_step_tracking_id", typeof(KeyFieldConverter))]
        public String CurrentStepTrackingId { get; set; }

        [ORMField("percent_complete")]
        public int PercentComplete { get; set; }

        [ORMField("start_date")]
        public DateTime StartDate { get; set; }

        [ORMField("last_update_date")]
        public DateTime LastUpdateDate { get; set; }

        [ORMField]
        public String LastUpdateBy { get; set; }

        [ORMField]
        public DateTime CreatedOnDate { get; set; }
        
        [ORMField]
        public String CreatedBy { get; set; }

        /// <summary>
        /// Returns the cached graph or null, without the delta replay or blob read that the
        /// PrimaryFlowData getter would start.
        /// </summary>
        public PrimaryFlowTrackingData GetDataWithoutCreate()
        {
            return _primaryFlowData;
        }

        [ExcludeInDescription]
        public PrimaryFlowTrackingData PrimaryFlowData
        {
            get
            {
                // Once set, the cache is returned as is; nothing here reloads it when storage
                // changes.
                if (_primaryFlowData != null)
                {
                    return _primaryFlowData;
                }
                // attempt to load delta storage
                else
                {
                    // A null legacy blob means the state lives in delta rows instead.
                    if (flowDataStorage == null)
                    {
                    
                        // Records a FlowDataRead token with UnitTestController each time the delta
                        // path runs, but not when the cache or the blob is used.
                        UnitTestController.AddToken("FlowDataRead", null);

                        // Fetches up to 100000 rows for this tracking id, oldest delta_time_stamp
                        // first, so replay follows write order.
                        FlowDataDeltaStorage[] storage =  deltaORM.Fetch(new WhereCondition[] { new FieldWhereCondition("primary_flow_tracking_id", QueryMatchType.Equals, this.flowTrackingID) { FieldConverter = new KeyFieldConverter() } }, 100000, "delta_time_stamp", ORMResultOrder.Ascending, false, false);

                        List<IFlowDeltaAction> actions = new List<IFlowDeltaAction>();
                        int deltaCount = 0;
                        long deltaSize = 0;
                        PrimaryFlowTrackingData primaryFlowData = null;
                        foreach (FlowDataDeltaStorage storageData in storage)
                        {
                            var data = WritableHelper.Read(storageData.DeltaData, ReferenceUpdatePolicy.ForceUpdate);

                            // A full snapshot row restarts the replay, and actions and counters
                            // gathered before it are dropped. With rows snapshot, delta (2
                            // actions), snapshot, delta (3 actions), only the last 3 actions are
                            // replayed and DeltaCount ends at 1.
                            if (data is PrimaryFlowTrackingData)
                            {
                                primaryFlowData = data as PrimaryFlowTrackingData;
                                actions.Clear();
                                deltaCount = 0;
                                deltaSize = 0;
                            }
                            else
                            {
                                FlowDataDelta delta = data as FlowDataDelta;
                                // Any row that is neither a snapshot nor a FlowDataDelta stops the
                                // load with an exception.
                                if (delta == null)
                                    throw new LoggedException("Data corrupted in flow delta storage");

                                if (delta.DeltaObjects != null)
                                    foreach (IFlowDeltaAction item in delta.DeltaObjects)
                                        actions.Add(item);

                                deltaCount++;
                                // DeltaSize sums the stored DataSize of delta rows after the last
                                // snapshot; snapshot rows are not counted.
                                deltaSize += storageData.DataSize;
                            }
                        }

                        // The snapshot is registered with FlowEngine before any delta is applied
                        // to it.
                        FlowEngine.RegisterFlowEngine(primaryFlowData);


                        // Actions are filtered lazily, and this query is enumerated again for each
                        // action in the loop below.
                        var removedItems = actions.Where(a => a is FlowRemovedDeltaAction);

                        Array.ForEach(removedItems.ToArray(), i => log.Debug("flows removed ... " + i.ActionFlowTrackingId));

                        lastActions = actions.ToArray();
                        foreach (IFlowDeltaAction action in actions)
                        {
                            log.Debug("about to run action " + action.ToString());
                            // Any action whose flow tracking id matches a removal action is
                            // skipped, the removal action itself included, since its own id
                            // matches.
                            if(removedItems.Count() > 0 && removedItems.Any(ig => ig.ActionFlowTrackingId == action.ActionFlowTrackingId))
                            {
                                log.Debug("action is for removed data " + action.ToString());
                                continue;
                            }

                            // A missing flow or a failing action stops the whole load with a
                            // LoggedException that wraps the cause.
                            try
                            {
                                log.Debug("processing " + action.ToString());
                                AbstractFlowTrackingData flow = primaryFlowData.GetFlowTrackingData(action.ActionFlowTrackingId);
                                action.ProcessFlowAction(flow);
                            }
                            catch (Exception ex)
                            {
                                log.Debug("could not find data for action " + action.ToString());
                                throw new LoggedException("could not process flow delta action " + action?.ToString(), ex);
                            }
                        }

                        if (primaryFlowData != null)
                        {
                            primaryFlowData.AfterDeltaSave();

                            // The counts stored here cover only the delta rows after the last
                            // snapshot.
                            primaryFlowData.DeltaCount = deltaCount;
                            primaryFlowData.DeltaSize = deltaSize;
                        }
                        // Cached only once every record is read and replayed, so a failed load is
                        // not returned by a later read.
                        this._primaryFlowData = primaryFlowData;

                    }
                    else
                    {
                        // Legacy path: the whole graph is deserialized from the single blob, and
                        // no delta rows are read.
                        this._primaryFlowData = (PrimaryFlowTrackingData)ObjectGraphSerializer.Deserialize(flowDataStorage, ReferenceUpdatePolicy.ForceUpdate);
                    }

                    return this._primaryFlowData;
                }
            }
            set
            {
                // Assigning replaces the cache directly, so the next get returns this value
                // without reading storage.
                _primaryFlowData = value;
            }
        }
        
        public DateTime? AutoExpireOn
        {
            get { return _autoExpireOn; }
            set { _autoExpireOn = value; }
        }

        /// <summary>
        /// Runs before each save. It bumps storeGeneration once per save and copies folder and
        /// state only when a graph is already loaded, so an unloaded entity keeps its stored
        /// values.
        /// </summary>
        public override void BeforeSave()
        {
            base.BeforeSave();
            storeGeneration++;

            if (this.GetDataWithoutCreate() != null)
            {
                if (this.GetDataWithoutCreate().PersistentFolderId != null)
                {
                    this.EntityFolderID = this.GetDataWithoutCreate().PersistentFolderId;
                }
                else
                {
                    // A loaded graph without a persistent folder is filed under this fixed folder
                    // id.
                    this.EntityFolderID = "FLOW DATA FOLDER";
                }
                this.State = this.GetDataWithoutCreate().Status;
            }
            
			// Audit fields use the root user context from UserContextHolder, falling back to the
			// system user context when there is none.
			AbstractUserContext context = UserContextHolder.GetRootUserContext() ?? SessionService.GetInstance().GetSystemUserContext();
			

            Account account = context.GetAccount();
            // A context without an account throws here, before any audit field is set.
            if (account == null)
            {
                throw new LoggedException("null account gotten from current UserContext");
            }

            // Creator fields are set only on the first save, while CreatedBy is still empty; the
            // last-update fields change on every save.
            if (string.IsNullOrEmpty(this.CreatedBy))
            {
                this.CreatedBy = account.AccountID;
                this.CreatedOnDate = DateUtilities.Now();
            }
            
            this.LastUpdateBy = account.AccountID;
            this.LastUpdateDate = DateUtilities.Now();
        }

    }
}
