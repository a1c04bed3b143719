using System.Collections.Generic;
using System.Data;
using System.Linq;
using TorveNor;
using TorveNor.Data.ORMapper;
using TorveNor.Data.ORMapper.DatabaseDrivers;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.DatabaseIntegration;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.Report.Service;
using TorveNor.Design.Report.Service.Comunication;
using TorveNor.Design.ConfigurationStorage.Attributes;


namespace TorveNor.Design.Report
{
    /// <summary>
    /// This data source stays raw SQL data source because of the current connection possibility.
    /// It allows us to retreive data from the same database that platform is running on
    /// </summary>
    [Writable]
    [AutoRegisterReportElement("Raw Data Source", new string[] { "Infrastructure/Advanced" })]
    [CategoryClassification(0, new string[] { "General" })]
    [CategoryClassification(1, new string[] { "Settings" })]
    [CategoryClassification(2, new string[] { "Connection Settings" })]
    [CategoryClassification(3, new string[] { "SQL Query" })]
    [CategoryClassification(4, new string[] { "Return Fields" })]
    [ValidationRules]
    public class RawSQLReportDataSource : AbstractCustomDataSource, ISQLCustomReportDataSource, IValidationSource
    {
        #region Configuration
        // Field descriptors that define the report columns; setting them through the property
        // notifies the report.
        [WritableValue]
        PlaceholderData[] filedsToReturn = null;
        [WritableValue]
        bool useCurrentConnection = false;
        [WritableValue]
        DataBaseTypeEnum databaseType;
        [WritableValue]
        string connectionString = null;
        [WritableValue]
        string databaseData = null;
        [WritableValue]
        bool useExternalDatabase = false;

        /// <summary>
        /// Fields types to return
        /// </summary>
        [PropertyClassification(1, "Fields", new[] { "Return Fields" })]
        public PlaceholderData[] FieldsToReturn
        {
            get { return filedsToReturn; }
            set
            {
                filedsToReturn = value;
                RefreshReportFields();
            }
        }

        /// <summary>
        /// SQL query
        /// </summary>
        [WritableValue]
        [PropertyClassification(0, "SQL query", new[] { "SQL Query" })]
        [LongTextPropertyEditor]
        public string Query { get; set; }

        /// <summary>
        /// Does report use current database
        /// </summary>
        [PropertyClassification(0, "Use current connection", new[] { "Connection Settings" })]
        [PropertyHiddenByValue("UseExternalDatabase", true)]
        public bool UseCurrentConnection
        {
            get { return useCurrentConnection; }
            set
            {
                // Runs only on a real change; switching off clears the connection string, so a
                // fresh one must be entered.
                if(useCurrentConnection != value)
                {
                    useCurrentConnection = value;
                    if(useCurrentConnection)
                    {
                        SetCurrentConnectionProperties();
                    }
                    else
                    {
                        ConnectionString = "";
                    }
                }
            }
        }

        /// <summary>
        /// Database type to connect to
        /// </summary>
        [PropertyClassification(1, "Database type", new[] { "Connection Settings" })]
        [PropertyHiddenByValue("UseCurrentConnection", true)]
        [PropertyHiddenByValue("UseExternalDatabase", true)]
        public DataBaseTypeEnum DatabaseType
        {
            get { return databaseType; }
            set { databaseType = value; }
        }

        /// <summary>
        /// Connection string to connect according to previously chosen database type
        /// </summary>
        [PropertyClassification(2, "Connection string", new[] { "Connection Settings" })]
        [PropertyHiddenByValue("UseCurrentConnection", true)]
        [PropertyHiddenByValue("UseExternalDatabase", true)]
        public string ConnectionString
        {
            get { return connectionString; }
            set { connectionString = value; }
        }

        /// <summary>
        /// External database as a source of reoprt data
        /// </summary>
        [FolderPickerEditor("TorveNor.ServiceLayer.Services.DatabaseIntegration.DatabaseData", "DATABASES FOLDER", "External Database", TorveNor.Design.Properties.Attributes.PickerFolderVisibility.Visible)]
        [PropertyClassification(4, "External Database", new[] { "Connection Settings" })]
        [PropertyHiddenByValue("UseExternalDatabase", true, false)]
        public string DatabaseData
        {
            get { return databaseData; }
            set { databaseData = value; }
        }

        /// <summary>
        /// Defines if report should get data from the platform database or from external database
        /// </summary>
        [PropertyClassification(3, "Use External Database", new[] { "Connection Settings" })]
        public bool UseExternalDatabase
        {
            get { return useExternalDatabase; }
            set { useExternalDatabase = value; }
        }
        #endregion Configuration

        #region ParameterizedReport implemented members

        /// <summary>
        /// This methods defines if data source can be added to the current report or not
        /// Report is not must have any data sources or filters
        /// </summary>
        /// <param name="definition">Report definition</param>
        /// <returns>true if data source can be added to the report</returns>
        public override bool Applies(ReportDefinition definition)
        {
            // A null definition is accepted; otherwise the report must not already have data
            // sources or filters.
            return definition == null || !definition.HasDataSourcesOrFilters();
        }

        /// <summary>
        /// Table to be populated with data and returned to
        /// </summary>
        /// <param name="table">Table to be populated with data</param>
        /// <param name="filters"></param>
        /// <param name="limitCount"></param>
        /// <param name="pageIndex"></param>
        /// <returns>Populated table with data</returns>
        public override DataTable GetData(DataTable table, IReportFilter[] filters, int? limitCount, int pageIndex)
        {
            DataTable dataTable = new DataTable();
            // This table carries the configured columns and is returned when there is no
            // connection or the query yields no table.
            dataTable.Columns.AddRange(GetColumnsFromReportFields(ReportFields));

            // The current or external connection settings are reloaded on every run and overwrite
            // the stored type and connection string.
            if(UseExternalDatabase) // if should use chosen external database
            {
                SetExternalProperies();
            }
            else if (UseCurrentConnection) // if should use database that platform is running on then get appropriate connection information
            {
                SetCurrentConnectionProperties();
            }

            // An empty connection string returns the empty configured table instead of failing.
            if (string.IsNullOrEmpty(ConnectionString))
                return dataTable;


            using (IORMDatabaseInterface processDriver = DatabaseDriversHelper.GetDriver(DatabaseType, ConnectionString, null))
            {
                ExternalDatabaseServer extDatabase = new ExternalDatabaseServer(processDriver, ConnectionString);
                DataSet set = extDatabase.RunQuery(Query);
                if (set != null && set.Tables != null && set.Tables.Count > 0)
                {
                    // Only the first result table is returned, with the columns the query produced
                    // rather than the configured ones.
                    return set.Tables[0];
                }
                else
                {
                    return dataTable; 
                }
            }
        }

        private void SetCurrentConnectionProperties()
        {
            DatabaseType = Settings.GetSettings().DataBaseType;
            ConnectionString = DynamicORM.ConnectionString;
        }

        private void SetExternalProperies()
        {
            // When the chosen external database cannot be fetched, the stored connection settings
            // stay as they were.
            DatabaseData extDatabase = TorveNor.ServiceLayer.Services.DatabaseIntegration.DefinitionServices.DatabaseDataService.Instance.FetchData(UserContextHolder.GetCurrent(), databaseData);
            if (extDatabase != null)
            {
                ConnectionString = extDatabase.ConnectionString;
                DatabaseType = extDatabase.DBType;
            }
        }


        /// <summary>
        /// List of fields that report can return
        /// </summary>
        public override ReportFieldData[] ReportFields
        {
            get 
            {
                List<ReportFieldData> properties = new List<ReportFieldData>();

                if (FieldsToReturn != null)
                {
                    // Descriptors without a name or type are skipped, and a repeated name keeps
                    // only its first occurrence.
                    foreach (PlaceholderData @field in FieldsToReturn.Where(f => f != null && !string.IsNullOrEmpty(f.DataName) && f.DataType != null))
                    {
                        if (!properties.Exists(f => f.Name == @field.DataName))
                            properties.Add(new ReportFieldData(TABLENAME, @field.DataName, TypeUtilities.FindTypeByFullName(@field.DataType.GetTypeName(), true)));
                    }
                }

                return properties.ToArray(); 
            }
        }
        #endregion //ParameterizedReport implemented members

        /// <summary>
        /// Gets the SQL query for display in the UI.
        /// </summary>
        /// <returns>The SQL query.</returns>
        public string GetSql()
        {
            return Query;
        }

        private static string TABLENAME = "CUSTOMTABLE";

        // Tells the report's registered context that its fields have changed; when the report has
        // no registration, nothing is sent.
        private void  RefreshReportFields()
        {
 	        string id = InMemoryRegistration.GetRegistrationID(Report);
            if(id != null)
            {
                ReportService.SendReportEvent(id, new ReportReportFieldsUpdated { ReportContextId = id });
            }
        }


        // Without the current or an external connection, a connection string is required; external
        // mode requires a chosen database.
        public ValidationIssue[] GetValidationIssues()
        {
            List<ValidationIssue> issues = new List<ValidationIssue>();
            if (!UseCurrentConnection && !UseExternalDatabase && string.IsNullOrEmpty(ConnectionString))
                issues.Add(new ValidationIssue("Connection string cannot be empty"));
            if (UseExternalDatabase && DatabaseData == null)
                issues.Add(new ValidationIssue("External Database is not chosen"));

            return issues.ToArray();
        }
    }
}
