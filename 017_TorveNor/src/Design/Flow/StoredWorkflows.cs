/*
 * Presents stored flow state records both as platform entities and as a report. StoredFlows copies
 * one FlowStateStorageData record and offers actions to open the flow inspector or to end the flow
 * and clear its data. StoredFlowsDataSource fills a DataTable from the vwStoredWorkflows view,
 * with one column per StoredFlows data member. StoredWorkflowsView supplies that view's name and
 * SQL script. Report rows link back to StoredFlows entities through their PrimaryFlowTrackingId
 * column.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.Design.Report;
using TorveNor.Data.ORMapper;
using TorveNor.Utilities.Data;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.ClientEvents;

namespace TorveNor.Design.Flow
{
    public class StoredFlows: IPlatformEntity
    {
       /// <summary>
       /// Copies the record field by field. PrimaryFlowTrackingId comes from the record's
       /// FlowTrackingId, and SizeDataStorage is set to 0 rather than read from the record.
       /// </summary>
       public StoredFlows(FlowStateStorageData data)
       {
            this.CurrentFlowTrackingId = data.CurrentFlowTrackingId;
            this.CurrentStepTrackingId = data.CurrentStepTrackingId;
            this.PrimaryFlowTrackingId = data.FlowTrackingId;
            this.PrimaryFlowName = data.PrimaryFlowName;
            this.PrimaryFlowId = data.PrimaryFlowId;
            this.CurrentFlowName = data.CurrentFlowName;
            this.CurrentFlowId = data.CurrentFlowId;
            this.CurrentStepName = data.CurrentStepName;
            this.CurrentStepId = data.CurrentStepId;
            this.SizeDataStorage = 0;
            this.LastModifiedDate = data.LastUpdateDate;
            this.LastModifiedUserId = data.LastUpdateBy;
            this.CreatedDate = data.CreatedOnDate;
            this.CreatedByUserId = data.CreatedBy;

       }

        #region IPlatformEntity implementation
        public string GetEntityShortName()
        {
            // PrimaryFlowName "Onboarding" gives "[Flow] Onboarding". A null name gives "[Flow] "
            // because concatenation treats null as empty.
            return "[Flow] " + PrimaryFlowName;
        }

        public string GetEntityDescription()
        {
            return "";
        }

        /// <summary>
        /// Builds the same two actions on every call: a navigation to the flow step browser page,
        /// then a confirmed delete that invokes DeleteFlowData.
        /// </summary>
        public BaseActionType[] GetEntityActions(AbstractUserContext userContext, EntityActionType[] types)
        {
           
			List<BaseActionType> theReturn = new List<BaseActionType>();
	
            // actions is the same list as theReturn, so both Add calls end up in the returned
            // array.
            List<BaseActionType> actions = theReturn;

            // allow viewing flow details
            NavigateToFolderAction navFolder = new NavigateToFolderAction("Go to Flow Details", 
                                                                "Goes to new page to examine and explore executing flow details.",
                                                                null,
                                                                Constants.FLOW_STEP_BROWSER_ID,
                                                                true,
                                                                "Flow Inspector");
            // The inspector page receives the current flow's tracking id, not the primary one, as
            // its FilterName.Value parameter.
            navFolder.PageParameters = new[]{
                new DataPair("FilterName.Value", CurrentFlowTrackingId)
            };
            actions.Add(navFolder);

            // Deletion only runs behind a confirmation prompt, with DeleteFlowData passed as the
            // service method to invoke.
            theReturn.Add(new ConfirmAction("End Flow/Clear Flow Data", "", new InvokeServiceMethod(DeleteFlowData), "Delete Flow Data", "Deleting flow data is not reversable.  Are you sure?"));
            
            return theReturn.ToArray();
        }

        /// <summary>
        /// When an engine exists for the id, its top tracking data is set to 100 percent and
        /// "Canceled" and its header is stored before ClearStorage removes the saved state. Clients
        /// then get a folder-changed message for that id. With no engine, only the clear and the
        /// message run.
        /// </summary>
        private void DeleteFlowData(AbstractUserContext usercontext, string entityid)
        {
            FlowEngine engine = FlowEngine.GetEngine(entityid, true);
            if (engine != null)
            {
                engine.GetTopFlowTrackingData().PercentComplete = 100;
                engine.GetTopFlowTrackingData().Status = "Canceled";
                engine.GetTopFlowTrackingData().StoreTrackingHeaderData(TrackingDataType.All);
            }
            FlowEngine.ClearStorage(entityid,true);
            ClientEventsService.SendFolderChangedMessage(entityid);
        }
        #endregion

        public string CurrentFlowTrackingId { get; set; }

        public string CurrentStepTrackingId { get; set; }

        public string PrimaryFlowTrackingId { get; set; }

        public string PrimaryFlowName { get; set; }

        public string PrimaryFlowId { get; set; }

        public string CurrentFlowName { get; set; }

        public string CurrentFlowId { get; set; }

        public string CurrentStepName { get; set; }

        public string CurrentStepId { get; set; }

        public DateTime CreatedDate { get; set; }

        public DateTime LastModifiedDate { get; set; }

        public long SizeDataStorage { get; set; }

        public string CreatedByUserId { get; set; }

        public string LastModifiedUserId { get; set; }
    }

    [AutoRegisterReportElement("Stored Flows", new string[] { "Infrastructure" })]
    public class StoredFlowsDataSource : ObjectCustomDataSource<StoredFlows>, IReportFilterActionProvider
    {
        #region implements CustomDataSource, which is the basis of all report classes
        // Runs one query over the whole view, then copies each result row into a table shaped like
        // StoredFlows and returns it.
        public override DataTable GetData(DataTable table, IReportFilter[] filters, int? limitCount,int pageIndex)
        {
            //call vwStoredWorkflows view in database, similar to "SELECT * FROM vwStoredWorkflow"
            DynamicORM view = new DynamicORM();
            DataSet resultData = view.RunQuery(new SimpleSelectStatement(StoredWorkflowsView.Name));

            DataTable resultTable = new DataTable(typeof(StoredFlows).Name);
            // Each data member of StoredFlows becomes a column. Nullable types are reduced to
            // their underlying type because DataColumn does not accept Nullable<T>.
            DataMemberAccessor[] propertiesStoredFlows = DataUtilities.GetDataMemberAccessorsForClass(typeof(StoredFlows), true, true);
            
            //add columns in accessor property to set columns
            foreach (DataMemberAccessor field in propertiesStoredFlows)
            {
                Type type = AbstractCustomDataSource.GetTypeFromTypeOrNullableType(field.DataType);
                resultTable.Columns.Add(new DataColumn(field.Name, type));
            }

            //foreach row in resultData fill in table with propertiesStoredFlows
            foreach (DataRow row in resultData.Tables[0].Rows) 
            {
                DataRow newrow = resultTable.NewRow();
                //newrow will correspond to the current row of table, same thing as StoredFlows obj
                foreach (DataMemberAccessor field in propertiesStoredFlows)
                {
                    object getvalue = null;
                    //get correct field name
                    string dataField = StringUtils.GetDataBaseFieldNameFromPropertyName(field.Name);
                    //if Table has the right value fill with correct newrow
                    if (resultData.Tables[0].Columns.Contains(dataField))
                    {
                        getvalue = row[dataField];      
                    }
                    // A view column that holds NULL already yields DBNull.Value. The ?? only
                    // matters when the view lacks the column and getvalue stays null.
                    newrow[field.Name] = getvalue ?? DBNull.Value;
                }
                //add completed rows to resultTable
                resultTable.Rows.Add(newrow);
            }
            return resultTable;
        }

        // option to use this or getdata with table object
        public override object[] GetObjectsForReport()
        {
            return new object[] { };
        }

        public override bool FlattenRelatedObjects
        {
            get { return false; }
        }
        #endregion

        #region implementing IReportFilterActionProvider to add ability to open FlowInspector Page
        public EntityReportAction[] GetEntities(DataRow data)
        {
            //data object passed to this function is data in table passed to getData, find corresponding entityId
            return new EntityReportAction[] { new EntityReportAction(typeof(StoredFlows), data["PrimaryFlowTrackingId"] as string)};
        }

        public string[] GetKeyFields()
        {
            // Must match the column read in GetEntities and the property name used as a column in
            // GetData.
            return new string[] { "PrimaryFlowTrackingId" };
        }
        #endregion


    }

    /// <summary>
    /// Name is the view GetData selects from. The overrides give ORMDatabaseObject the script name
    /// and the two storage types tied to this view.
    /// </summary>
    public class StoredWorkflowsView : ORMDatabaseObject
    {
        public static string Name
        {
            get
            {
                return "vwStoredWorkflows";
            }
        }

        public override string SqlScriptName
        {
            get
            {
                return "view_StoredWorkFlows.sql";
            }
        }

        public override Type[] ORMBacisTypes
        {
            get
            {
                return new Type[] { typeof(FlowStateStorageData), typeof(FlowDataDeltaStorage) };
            }
        }
    }
}
