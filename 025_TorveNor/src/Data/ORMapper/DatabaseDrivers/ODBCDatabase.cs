/*
 * Acts as the ORM's ODBC database driver. It supplies the ODBC connection, command, parameter and
 * adapter types, builds SELECT text, and binds DataBaseFieldType values to OdbcType. When built
 * from a non-empty connection string, it opens a connection and reads the driver's
 * DataSourceInformation and DataTypes schemas to learn the parameter marker, identifier quoting,
 * the identifier pattern and the driver's type names. Table, view and procedure metadata is not
 * read from the driver: a flow named by flowId is run with the connection string as input, and its
 * "Procedures", "Tables" and "Views" outputs are kept in static caches keyed by connection string.
 * Those caches are shared by every instance and are served until eviction or until
 * ClearDatabaseObjectsCaches is called.
 */
using System;
using TorveNor.Utilities.Data;
using TorveNor;
using TorveNor.Data.ORMapper;
using TorveNor.Data.ORMapper.QueryProviders;
using TorveNor.ServiceLayer;
using TorveNor.Utilities;
using System.Collections.Generic;
using System.Data;
using System.Data.Odbc;
using System.Data.OleDb;
using System.Linq;
using TorveNor.Data.ORMapper.Typeconverters;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using System.Data.Common;
using TorveNor.Data.ORMapper.DatabaseDrivers;
using System.Xml;
using System.Text.RegularExpressions;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Data.DataTypes;

namespace TorveNor.Data.ORMapper.DatabaseDrivers
{
    /// <summary>
    /// Some state belongs to each instance: quote strings, parameter prefix, identifier pattern,
    /// DataTypes and typeMap, all set during construction. The metadata and provider-type caches
    /// are static, so every instance using the same connection string shares them.
    /// </summary>
    public class ODBCDatabase : AbstractDatabaseInterface, IDatabaseMetadataFromFlow
    {
        /// <summary>
        /// Created in both constructors after InitTypeMapping, so the factory is built on an
        /// instance whose typeMap is already filled. GetMappingConverter(Type) delegates to it.
        /// </summary>
        ODBCConverterFactory ODBCTypeFactory;

        #region Constructors

        /// <summary>
        /// FillDataSourceInformation opens a real connection here, so an unreachable or malformed
        /// non-empty connection string makes construction throw. An empty or null string skips it
        /// and keeps the defaults: prefix "?", empty quotes, no identifier pattern and an empty
        /// DataTypes.
        /// </summary>
        public ODBCDatabase(string connectionString, string databaseFolderId)
        {
            FillDataSourceInformation(connectionString);
            InitTypeMapping();
            ODBCTypeFactory = new ODBCConverterFactory(this);

            if (!string.IsNullOrEmpty(databaseFolderId))
            {
                SetODBCParameters(databaseFolderId);
            }

        }

        /// <summary>
        /// This constructor never calls FillDataSourceInformation, so the instance keeps the
        /// defaults: prefix "?", empty quote strings, null marker and identifier patterns, and an
        /// empty DataTypes. As a result, DoesSupportNamedParameter reports true and
        /// ValidateIdentifier applies only the base checks.
        /// </summary>
        public ODBCDatabase(IConnectionStringHolder connectionStringHolder)
            : base(connectionStringHolder)
        {
            InitTypeMapping();
            ODBCTypeFactory = new ODBCConverterFactory(this);
        }

        #endregion

        #region AbstractDatabase Implementation
        public override DataBaseTypeEnum DatabaseType { get { return DataBaseTypeEnum.ODBC; } }
        public override Type ConnectionType { get { return typeof(OdbcConnection); } }
        public override Type CommandType { get { return typeof(OdbcCommand); } }
        public override Type ParameterType { get { return typeof(OdbcParameter); } }
        public override Type ReaderType { get { return typeof(OdbcDataReader); } }
        public override Type EnumDbType { get { return typeof(OdbcType); } }

        public override DbConnectionStringBuilder CreateConnectionStringBuilder()
        {
            return new OdbcConnectionStringBuilder();
        }

        /// <summary>
        /// Parses the connection string
        /// </summary>
        /// <param name="connectionString">The connection string</param>
        /// <param name="dbName">Out parameter. The database name</param>
        /// <param name="serverConnectionString">Out parameter. The server Name connection string.</param>
        public override void ParseConnectionString(string connectionString, out string dbName, out string serverConnectionString)
        {
            try
            {
                // dbName is the DSN value and serverConnectionString is the builder's full
                // normalized string with the DSN still in it; for "DSN=sales;UID=u", dbName is
                // "sales". Only KeyNotFoundException is caught and rewrapped, and any other
                // exception from the builder propagates unchanged.
                var builder = new OdbcConnectionStringBuilder(connectionString);
                dbName = builder.Dsn;
                serverConnectionString = builder.ConnectionString;
            }
            catch (KeyNotFoundException knfe)
            {
                if (log.IsErrorEnabled)
                    log.Error(knfe, "error parsing connection string " + connectionString);
                throw new Exception("error parsing connection string " + connectionString, knfe);
            }
        }

        public override ConnectionStringInfo GetConnectionStringInfo(string connectionString)
        {
            try
            {
                ConnectionStringInfo info = new ConnectionStringInfo();

                OdbcConnectionStringBuilder builder = new OdbcConnectionStringBuilder(connectionString);
                info.DatabaseName = builder.Dsn;

                // Unlike ParseConnectionString, this drops a "database" key from the server string
                // while the DSN stays. Remove returns false when the key is absent, so strings
                // without it pass through as they are.
                builder.Remove("database");
                info.ServerConnectionString = builder.ConnectionString;

                return info;
            }
            catch (KeyNotFoundException knfe)
            {
                if (log.IsErrorEnabled)
                    log.Error(knfe, "error parsing connection string ");
                throw new Exception("error parsing connection string ", knfe);
            }
        }

        public override string CreateConnectionString(Dictionary<string, object> parameters)
        {
            // A null or empty dictionary yields an empty string. Otherwise only the "Data Source"
            // entry is used, and it becomes the DSN. The dictionary indexer throws
            // KeyNotFoundException when that key is missing, and the cast throws when the value is
            // not a string.
            if (parameters == null || parameters.Count() == 0)
                return string.Empty;

            OdbcConnectionStringBuilder builder = new OdbcConnectionStringBuilder();

            builder.Dsn = (string)parameters["Data Source"];
            return builder.ConnectionString;
        }

        /// <summary>
        /// Creates a DataAdapter using the supplied command.
        /// </summary>
        /// <param name="cmd">The command with which to create the adapter.</param>
        /// <returns>The DataAdapter object.</returns>
        /// <exception cref="Exception">unknown command type</exception>
        public override System.Data.IDataAdapter CreateAdapter(IDbCommand cmd)
        {
            // Logging wrappers hide the native command, so the command is unwrapped first to let
            // the OdbcCommand check see the real type. The adapter built from it is then wrapped
            // again in DBAdapterLoggin, so adapter activity goes through that wrapper just as the
            // command did.
            IDbCommand newCmd;
            if (cmd is DBCommandLoggin)
                newCmd = ((DBCommandLoggin)cmd).GetNativeCommand();
            else
                newCmd = cmd;
            if (newCmd is OdbcCommand)
                return new DBAdapterLoggin(new OdbcDataAdapter((OdbcCommand)newCmd));

            // Reached for any command that is not an OdbcCommand after unwrapping, including a
            // logging wrapper around a non-ODBC command.
            throw new Exception("Unknown command type.");
        }

        /// <summary>
        /// Creates a new Adapter object.
        /// </summary>
        /// <returns>The new DataAdapter.</returns>
        public override System.Data.IDataAdapter CreateAdapter()
        {
            // The parameterless adapter has no select command yet; the caller must assign commands
            // before filling.
            return new DBAdapterLoggin(new OdbcDataAdapter());
        }

        public override void CheckTableStructure(string connectionString, TableStructure t, bool fix)
        {
            // nothing
            return;
        }

        /// <summary>
        /// A fixed limit of 64 characters, not read from the driver.
        /// </summary>
        public override int MaxLengthIndetifier
        {
            get { return 64; }
        }

        public override int MaxSizeOfStringParameter
        {
            get { return 10000000; }
        }

        /// <summary>
        /// _quotePrefix and _quoteSuffix stay empty unless FillDataSourceInformation finds quoting
        /// characters, so identifiers are emitted unquoted by default.
        /// </summary>
        private string _quotePrefix = "";

        public override string QuotePrefix { get
            {
                return _quotePrefix;
            }
        }

        private string _quoteSuffix = "";

        public override string QuoteSuffix { get
            {
                return _quoteSuffix;
            }
        }

        /// <summary>
        /// Base rules run first and their message wins. The driver pattern is checked only when one
        /// was read. A null result means valid. Regex.Match is unanchored, so an identifier passes
        /// when any part of it matches, unless the pattern itself carries anchors. A new Regex is
        /// built on every call.
        /// </summary>
        public override string ValidateIdentifier(string identifier)
        {
            string message = base.ValidateIdentifier(identifier);
            if (!string.IsNullOrEmpty(message))
                return message;
            if (string.IsNullOrEmpty(_identifierPattern))
                return null;
            Regex reg = new Regex(_identifierPattern);
            Match m = reg.Match(identifier);
            return m.Success ? null : "The identifier does not match the ODBC identifiers rules";
        }

        #region NotSupported Or Implemented Functions
        /// <summary>
        /// The pieces are joined raw, so Distinct, Where, GroupBy and OrderBy must already carry
        /// their own keywords and spacing. Where is appended with no separator after the table
        /// source. For example, Top 5 with DoesSupportTOP set, Fields {"a","b"}, TableSource "T"
        /// and empty other parts gives "select  top 5 a, b from T" followed by two trailing spaces.
        /// </summary>
        public override string GetSelectStatement(SelectStatementDefinition selectDefinition)
        {
            if (selectDefinition == null)
                return string.Empty;

            string statement = string.Empty;

            string top = string.Empty;

            // TOP is emitted only when a caller has set DoesSupportTOP, which defaults to false,
            // and Top has a value; otherwise the SQL carries no row limit.
            if (DoesSupportTOP && selectDefinition.Top != null)
            {
                top = string.Format(" top {0} ", selectDefinition.Top.Value);
            }

            // An empty field list selects every column with "*".
            if (selectDefinition.Fields.Length == 0)
            {
                    statement = "select " + selectDefinition.Distinct + top + "* from " + selectDefinition.TableSource + selectDefinition.Where;
            }
            else
            {
                statement = "select " + selectDefinition.Distinct + top + string.Join(", ", selectDefinition.Fields) + " from " + selectDefinition.TableSource + selectDefinition.Where;
            }

            // GroupBy and OrderBy are each preceded by one space even when empty, which leaves
            // trailing spaces harmless to the SQL.
            statement = statement + " " + selectDefinition.GroupBy;
            statement = statement + " " + selectDefinition.OrderBy;

            return statement;
        }

        /// <summary>
        /// No command delimiters are declared, so scripts are not split into separate commands by
        /// this driver.
        /// </summary>
        public override string[] CommandDelimiters
        {
            get { return new string[0]; }
        }

        public override string AliasTableDelimiter
        {
            get { return "AS"; }
        }

        /// <summary>
        /// A settable auto-property that defaults to false; nothing in this class sets it, so
        /// GetSelectStatement adds TOP only after external configuration.
        /// </summary>
        public bool DoesSupportTOP { get; set; }

        public override bool DoesSupportDistinct
        {
            get { return true; }
        }

        public override bool DoesSupportIdentityColumn
        {
            get { return false; }
        }

        public override bool DoesSupportOrderByInSubqueryWithoutLimitRows
        {
            get { return true; }
        }


        public override IScriptStorage ScriptStorage
        {
            get { return null; }
        }

        /// <summary>
        /// _identifierPattern and _parameterMarkerPattern are read from the DataSourceInformation
        /// schema and stay null for instances that skip it. _parameterPrefix starts as "?", the
        /// ODBC positional marker, and is replaced only when the driver's marker format matches its
        /// pattern.
        /// </summary>
        private string _identifierPattern;
        private string _parameterMarkerPattern;
        private string _parameterPrefix = "?";

        public override string ParameterPrefix
        {
            get { return _parameterPrefix; }
        }


        /// <summary>
        /// Requires an OdbcParameter. The OdbcType comes from typeMap through GetTypeMatching,
        /// which throws for unmapped field types. Precision and scale are set only when supplied,
        /// and size only when positive, so 0 or a negative size leaves the parameter's default. For
        /// example, t_decimal with precision 18 and scale 2 gives OdbcType.Double, Precision 18,
        /// Scale 2.
        /// </summary>
        public override void SetupParameterType(IDataParameter parameter, DataBaseFieldType fieldType, byte? precision, byte? scale, int? size, bool isNullable)
        {
            if (!(parameter is OdbcParameter))
                throw new Exception("Unknown parameter type.");

            var odbcParameter = parameter as OdbcParameter;

            odbcParameter.OdbcType = (GetTypeMatching(fieldType) as TypeMatching<OdbcType>).DBType;
            odbcParameter.IsNullable = isNullable;

            if (precision != null)
                odbcParameter.Precision = precision.Value;

            if (scale != null)
                odbcParameter.Scale = scale.Value;

            if (size != null && size > 0)
                odbcParameter.Size = size.Value;
        }

        public override object GetParameterValue(IDataParameter parameter)
        {
            if (!(parameter is OdbcParameter))
                throw new Exception("Unknown parameter type.");

            var odbcParameter = parameter as OdbcParameter;

            return odbcParameter.Value;
        }

        public override bool DoesSupportNamedParameter
        {
            get
            {
                // Named parameters are assumed unless the driver's marker pattern is exactly "\?"
                // or "?". An empty pattern (DBNull in the schema) or a null pattern (schema never
                // read) therefore counts as named.
                return _parameterMarkerPattern != @"\?" && _parameterMarkerPattern != @"?";
            }
        }

        /// <summary>
        /// Returns five fixed sample strings with placeholder values, in a fixed order; nothing
        /// here reads the driver.
        /// </summary>
        public override string[] GetTemplateConnectionStrings()
        {
            List<string> TemplateStrings = new List<string>();
            TemplateStrings.Add("Driver={SQL Server};Server=myServerAddress;Database=myDataBase;Trusted_Connection=Yes");
            TemplateStrings.Add("Data Source=MyOracleDB;User Id=myUsername;Password=myPassword;Integrated Security=no");
            TemplateStrings.Add("DSN=myDSN;HOST=myServerAddress;DB=myDataBase;UID=myUsername;PWD=myPassword;PORT=2055");
            TemplateStrings.Add("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=c:\\txtFilesFolder\\;Extended Properties=\"text;HDR=Yes;FMT=Fixed\"");
            TemplateStrings.Add("Provider=Microsoft.ACE.OLEDB.12.0;Data Source=c:\\myFolder\\myExcel2007file.xlsx;Extended Properties=\"Excel 12.0 Xml;HDR=YES\" ");
            
            return TemplateStrings.ToArray();
        }

        /// <summary>
        /// These connection-string-only metadata overrides return null. The flowId overloads
        /// further down are the ones that supply metadata, by running a flow.
        /// </summary>
        public override Dictionary<string, string> GetColumnsWithType(string connectionString, string tableName, string schemaName)
        {
            return null;
        }

        public override DBColumnInfo[] GetColumnInfos(string connectionString, string tableName, string schemaName)
        {
            return null;
        }

        public override DBParameterInfo[] GetParameters(string connectionString, string procedureName, string schemaName)
        {
            return null;
        }

        public override Dictionary<DataTypes.DBTableInfo, Dictionary<string, string>> GetAllColumnsWithType(string connectionString)
        {
            return null;
        }

        public override DBFullTableInfo[] GetTableInfos(string connectionString)
        {
            return null;
        }

        public override DBFullTableInfo[] GetViewInfos(string connectionString)
        {
            return null;
        }

        public override DBProcedureInfo[] GetProcedures(string connectionString)
        {
            return null;
        }

        public override object GetLastInsertedID(string connectionString, string tableName, string schemaName)
        {
            return null;
        }

        protected override List<TableStructure.TableIndex> GetIndexFromDataBase(string connectionString, string tableName)
        {
            throw new NotImplementedException();
        }

        protected override void AlterColumn(string connectionString, TableStructure table, TableStructure.TableFieldStructure oldColumn, TableStructure.TableFieldStructure newColumn,  bool areTypesEqual)
        {
            throw new NotImplementedException();
        }

        public override void CopyDatabase(string connectionString, string newDatabaseName)
        {
            throw new NotImplementedException();
        }

        public override void RestoreDatabaseWithNewName(string connectionString, string backupFilePath, string newDatabaseName)
        {
            throw new NotImplementedException();
        }

		/// <summary>
		/// Maps the full table records to slim DBTableInfo values (name, database, schema). This
		/// runs the metadata flow only when the tables cache has no entry for the connection
		/// string.
		/// </summary>
		public DBTableInfo[] GetTables(string connectionString, string flowId)
        {
            return GetTableInfos(connectionString, flowId).Select(table => new DBTableInfo
            {
                TableName = table.TableName,
                DatabaseName = table.DatabaseName,
                SchemaName = table.SchemaName
            }).ToArray();
        }

		public DBTableInfo[] GetViews(string connectionString, string flowId)
        {
            return GetViewInfos(connectionString, flowId).Select(table => new DBTableInfo
            {
                TableName = table.TableName,
                DatabaseName = table.DatabaseName,
                SchemaName = table.SchemaName
            }).ToArray();
        }

		/// <summary>
		/// Tables come first and views are appended after them, each in the order the flow
		/// returned; no duplicates are removed.
		/// </summary>
		public DBTableInfo[] GetTables(string connectionString, bool includeViews, string flowId)
        {
            var result = new List<DBTableInfo>(GetTableInfos(connectionString, flowId).Select(table => new DBTableInfo
            {
                TableName = table.TableName,
                DatabaseName = table.DatabaseName,
                SchemaName = table.SchemaName
            }).ToArray());
            if (includeViews)
                result.AddRange(GetViewInfos(connectionString, flowId).Select(table => new DBTableInfo
                {
                    TableName = table.TableName,
                    DatabaseName = table.DatabaseName,
                    SchemaName = table.SchemaName
                }).ToArray());
            return result.ToArray();
        }

		/// <summary>
		/// Runs the metadata flow synchronously and fills all three caches for this connection
		/// string. The flow must end with a FlowCompletedInstruction whose result data holds
		/// "Procedures", "Tables" and "Views".
		/// </summary>
		private void RunMetaDataFlow(string connectionString, string flowId)
        {
            // Callers reach this only on a cache miss, so flowId is validated only when the flow
            // actually has to run.
            if (flowId == null)
                throw new ArgumentNullException(nameof(flowId));

            Flow flow = FlowEngine.GetFlow(flowId);
            if (flow == null)
                throw new Exception("Flow with id = " + flowId + "is not found");

            Dictionary<string, object> inputValues = new Dictionary<string, object>();
            inputValues["Connection String"] = connectionString;
            // The flow receives a single input, "Connection String", and each run gets a new
            // sequential GUID string as its identifier.
            PrimaryFlowTrackingData trackingData = FlowEngine.Start(flow, new FlowStateData(inputValues), false, Utilities.SequentialGuid.NewGuid().ToString());

            FlowExecutionStateInstruction instruction = trackingData.GetInstructionForCurrentUser();
            if (instruction == null)
                throw new Exception(string.Format("no instruction was returned executing flow '{0}'", flow.Id));

            // A flow that ended in an exception is rethrown as an Exception carrying the flow's
            // message and the original exception as inner exception.
            if (instruction is ExceptionResultInstruction)
            {
                throw new Exception("Error running flow - " + ((ExceptionResultInstruction)instruction).ExceptionMessage, ((ExceptionResultInstruction)instruction).ExceptionValue);
            }

            if (!(instruction is FlowCompletedInstruction))
                throw new Exception(string.Format("instruction returned executing flow '{0}' is not a FlowCompletedInstruction", flow.Id));

            FlowCompletedInstruction completedInstruction = (FlowCompletedInstruction) instruction;
            DBFullProcedureInfo[] resultProcedures = new DBFullProcedureInfo[0];
            // Each output is checked and stored right after its own check. A flow missing "Tables"
            // therefore still leaves Procedures cached before the throw, and one missing "Views"
            // leaves Procedures and Tables cached.
            if (ArrayUtilities.IsEmpty(completedInstruction.ResultData)
                || !completedInstruction.ResultData.Any(p => p.Name == "Procedures"))
                throw new Exception("invalid flow return data. Flow must have \"Procedures\" as output data.");

            DataPair resultProceduresPair = completedInstruction.ResultData.FirstOrDefault(p => p.Name == "Procedures");
            // The as cast turns an output of another type into null, and that null is what gets
            // cached.
            if (resultProceduresPair != null)
                resultProcedures = resultProceduresPair.OutputValue as DBFullProcedureInfo[];

            // The key is the connection string alone; flowId is not part of it. A later call with
            // the same connection string but a different flowId gets this result until eviction or
            // ClearDatabaseObjectsCaches.
            ProviderProcedures[connectionString] = resultProcedures;

            if (ArrayUtilities.IsEmpty(completedInstruction.ResultData)
                || !completedInstruction.ResultData.Any(p => p.Name == "Tables"))
                throw new Exception("invalid flow return data. Flow must have \"Tables\" as output data.");

            var resultPair = completedInstruction.ResultData.FirstOrDefault(p => p.Name == "Tables");
            DBFullTableInfo[] resultTables = resultPair != null ? resultPair.OutputValue as DBFullTableInfo[] : new DBFullTableInfo[0];

            ProviderTables[connectionString] = resultTables;

            if (ArrayUtilities.IsEmpty(completedInstruction.ResultData)
                || !completedInstruction.ResultData.Any(p => p.Name == "Views"))
                throw new Exception("invalid flow return data. Flow must have \"Views\" as output data.");

            resultPair = completedInstruction.ResultData.FirstOrDefault(p => p.Name == "Views");
            DBFullTableInfo[] resultViews = resultPair != null ? resultPair.OutputValue as DBFullTableInfo[] : new DBFullTableInfo[0];

            ProviderViews[connectionString] = resultViews;
        }

		/// <summary>
		/// A null read from the cache is treated as a miss. One flow run fills the procedures,
		/// tables and views caches together, so later table or view lookups for the same connection
		/// string hit the cache. The result is read back from the cache after the run.
		/// </summary>
		public DBFullProcedureInfo[] GetFullProcedures(string connectionString, string flowId)
        {
            DBFullProcedureInfo[] procedures = ProviderProcedures[connectionString];
            if (procedures != null)
                return procedures;

            RunMetaDataFlow(connectionString, flowId);
            return ProviderProcedures[connectionString];
        }

		public DBProcedureInfo[] GetProcedures(string connectionString, string flowId)
        {
            var fullProcedures = GetFullProcedures(connectionString, flowId);
            // Null or empty procedure data, as judged by ArrayUtilities.IsEmpty, yields an empty
            // array rather than null.
            if (ArrayUtilities.IsEmpty(fullProcedures))
                return new DBProcedureInfo[0];

            return fullProcedures.Select(pr => new DBProcedureInfo
            {
                DatabaseName = pr.DatabaseName,
                ProcedureName = pr.ProcedureName,
                SchemaName = pr.SchemaName,
                SpecificName = pr.SpecificName
            }).ToArray();
        }

		/// <summary>
		/// Matches schema and procedure name with exact, case-sensitive equality and takes the
		/// first match. It returns an empty array when there are no procedures or no match;
		/// otherwise it returns the stored Parameters array itself.
		/// </summary>
		public DBParameterInfo[] GetParameters(string connectionString, string procedureName, string schemaName, string flowId)
        {
            DBFullProcedureInfo[] fullProcedures = GetFullProcedures(connectionString, flowId);
            if (fullProcedures == null || fullProcedures.Length == 0)
                return new DBParameterInfo[0];
        	DBFullProcedureInfo procedures = fullProcedures.FirstOrDefault(pr => pr.SchemaName == schemaName && pr.ProcedureName == procedureName);

            return procedures == null ? new DBParameterInfo[0] : procedures.Parameters;
        }

		public DBFullTableInfo[] GetTableInfos(string connectionString, string flowId)
        {
            DBFullTableInfo[] tables = ProviderTables[connectionString];
			if (tables != null)
				return tables;

            RunMetaDataFlow(connectionString, flowId);
            return ProviderTables[connectionString];
        }

		public DBFullTableInfo[] GetViewInfos(string connectionString, string flowId)
        {
            DBFullTableInfo[] views = ProviderViews[connectionString];
			if (views != null)
				return views;

            RunMetaDataFlow(connectionString, flowId);
            return ProviderViews[connectionString];
        }

        /// <summary>
        /// Exact, case-sensitive match on table and schema name. An unknown table yields an empty
        /// array, and only tables are searched, not views.
        /// </summary>
        public string[] GetPrimaryKeys(string connectionString, string tableName, string schemaName, string flowId)
        {
            DBFullTableInfo[] tables = GetTableInfos(connectionString, flowId);
            DBFullTableInfo table = tables.FirstOrDefault(t => t.TableName == tableName && t.SchemaName == schemaName);
            return table != null ? table.PrimaryKeys : new string[0];
        }

		public bool DoesTableExistInSchema(string connectionString, string tableName, string schemaName, string flowId)
        {
            DBFullTableInfo[] tables = GetTableInfos(connectionString, flowId);
            return tables.Any(t => t.TableName == tableName && t.SchemaName == schemaName);
        }

		public bool DoesViewExistInSchema(string connectionString, string tableName, string schemaName, string flowId)
        {
            DBFullTableInfo[] views = GetViewInfos(connectionString, flowId);
            return views.Any(v => v.TableName == tableName && v.SchemaName == schemaName);
        }

		/// <summary>
		/// Tables are searched before views, so a table and a view with the same name and schema
		/// return the table's columns. If neither matches, the result is an empty array.
		/// </summary>
		public DBColumnInfo[] GetColumnInfos(string connectionString, string tableName, string schemaName, string flowId)
        {
            DBFullTableInfo[] tables = GetTableInfos(connectionString, flowId);
            if (tables.Any(t => t.TableName == tableName && t.SchemaName == schemaName))
                return tables.First(t => t.TableName == tableName && t.SchemaName == schemaName).ColumnInfo;

            DBFullTableInfo[] views = GetViewInfos(connectionString, flowId);
            if (views.Any(t => t.TableName == tableName && t.SchemaName == schemaName))
                return views.First(t => t.TableName == tableName && t.SchemaName == schemaName).ColumnInfo;

            return new DBColumnInfo[0];
        }
        #endregion

        /// <summary>
        /// ProviderTypes maps a connection string to the driver's type names, each paired with a
        /// .NET type full name, which may be null. All four static caches are built with a one-day
        /// and a ten-minute span. ClearDatabaseObjectsCaches does not touch this one.
        /// </summary>
        private static readonly TimeBoundCache<string, Dictionary<string, string>> ProviderTypes = new TimeBoundCache<string, Dictionary<string, string>>(new TimeSpan(1, 0, 0, 0), new TimeSpan(0, 0, 10, 0));

        private static readonly TimeBoundCache<string, DBFullTableInfo[]> ProviderTables = new TimeBoundCache<string, DBFullTableInfo[]>(new TimeSpan(1, 0, 0, 0), new TimeSpan(0, 0, 10, 0));
        private static readonly TimeBoundCache<string, DBFullTableInfo[]> ProviderViews = new TimeBoundCache<string, DBFullTableInfo[]>(new TimeSpan(1, 0, 0, 0), new TimeSpan(0, 0, 10, 0));
        private static readonly TimeBoundCache<string, DBFullProcedureInfo[]> ProviderProcedures = new TimeBoundCache<string, DBFullProcedureInfo[]>(new TimeSpan(1, 0, 0, 0), new TimeSpan(0, 0, 10, 0));


        /// <summary>
        /// After this, the next metadata lookup for the connection string reruns the flow. Cached
        /// provider types are kept.
        /// </summary>
        public static void ClearDatabaseObjectsCaches(string connectionString)
        {
            ProviderTables.Remove(connectionString);
            ProviderViews.Remove(connectionString);
            ProviderProcedures.Remove(connectionString);
        }

        /// <summary>
        /// Always null, which matches DoesSupportIdentityColumn reporting false.
        /// </summary>
        public string GetIdentityColumn(string connectionString, string tableName, string schemaName, string flowId)
        {
            return null;
        }


        /// <summary>
        /// Static, so no driver instance is needed. The first call for a connection string opens a
        /// connection to load its types. An unknown type name yields "System.Object"; a known name
        /// whose DataType was DBNull yields null.
        /// </summary>
        public static string GetDataTypeName(string connectionString, string typeName)
        {
            if (ProviderTypes.AllKeys.All(k => k != connectionString))
                GetProviderTypes(connectionString);
            return ProviderTypes[connectionString].ContainsKey(typeName) ? ProviderTypes[connectionString][typeName] : typeof(object).FullName;
        }

        /// <summary>
        /// Reads the standard DataTypes schema, whose DataType column holds the .NET type name, and
        /// stores a fresh dictionary for the connection string, replacing any earlier entry. Each
        /// call opens a new connection.
        /// </summary>
        private static void GetProviderTypes(string connectionString)
        {
            OdbcConnection conn = new OdbcConnection(connectionString);
            conn.Open();

            // ODBC doesnt have the same DB types .NET uses so the enum doesnt exist
            DataTable schemaTable = conn.GetSchema("DataTypes");
            Dictionary<string, string> dbTypes = new Dictionary<string, string>();
            foreach (DataRow row in schemaTable.Rows)
            {
                string typeName = (string)row["TypeName"];
                // When the driver reports several rows with the same TypeName, the first row wins
                // and the rest are ignored.
                if (!dbTypes.ContainsKey(typeName))
                {
                    if (row["DataType"] != DBNull.Value)
                    {
                        dbTypes.Add(typeName, (string)row["DataType"]);
                    }
                    else
                    {
                        dbTypes.Add(typeName, null);
                    }
                }
            }

            ProviderTypes[connectionString] = dbTypes;
            conn.Close();
        }

        /// <summary>
        /// Reads the data source information schema
        /// </summary>
        /// <param name="connectionString"></param>
        private void FillDataSourceInformation(string connectionString)
        {
            // An empty connection string leaves every default in place, which is how the first
            // constructor can run without a database.
            if (string.IsNullOrEmpty(connectionString))
                return;
            using (OdbcConnection conn = new OdbcConnection(connectionString))
            {
                conn.Open();
                DataTable schemaTable = conn.GetSchema("DataSourceInformation");
                // Only the first row of DataSourceInformation is read; a DBNull column becomes "".
                _parameterMarkerPattern = schemaTable.Rows[0]["ParameterMarkerPattern"] != DBNull.Value ? (string)schemaTable.Rows[0]["ParameterMarkerPattern"] : "";
                string paramSample = schemaTable.Rows[0]["ParameterMarkerFormat"] != DBNull.Value ? (string)schemaTable.Rows[0]["ParameterMarkerFormat"] : "";

                // The prefix is the part of the marker format that the marker pattern matches. For
                // example, format "?" with pattern "\?" matches "?" and keeps the prefix "?". If
                // either value is empty or nothing matches, the "?" default stays.
                if (!string.IsNullOrEmpty(paramSample) && !string.IsNullOrEmpty(_parameterMarkerPattern))
                {
                    var match = Regex.Match(paramSample, _parameterMarkerPattern);

                    if (match.Success)
                        _parameterPrefix = match.Value;

                }

                // Reset before detection so that no branch below can leave values from elsewhere.
                _quotePrefix = "";
                _quoteSuffix = "";

                // Two ways to learn quoting: a provider factory's command builder if one is found,
                // otherwise quoting a sample identifier directly.
                var factory = DbProviderFactories.GetFactory(conn);

                if (factory != null)
                {
                    DbCommandBuilder cmdBuilder = factory.CreateCommandBuilder();

                    if (cmdBuilder != null)
                    {
                        _quotePrefix = cmdBuilder.QuotePrefix;
                        _quoteSuffix = cmdBuilder.QuoteSuffix;
                    }
                }
                else
                {

                    // Quotes the sample name "a" and splits the result around it. "[a]" gives
                    // prefixIdx 1, prefix "[" and suffix "]". If "a" comes back unquoted, the
                    // index is 0 and both strings stay empty.
                    OdbcCommandBuilder odbcCmdBuilder = new OdbcCommandBuilder();
                    string quote = odbcCmdBuilder.QuoteIdentifier("a", conn);
                    var prefixIdx = quote.IndexOf("a", StringComparison.OrdinalIgnoreCase);

                    if (prefixIdx != 0)
                    {
                        _quotePrefix = quote.Substring(0, prefixIdx);
                        _quoteSuffix = quote.Substring(prefixIdx + 1, quote.Length - (prefixIdx + 1));
                    }
                }
                
                // An empty pattern makes ValidateIdentifier skip its regex step.
                _identifierPattern = schemaTable.Rows[0]["IdentifierPattern"] != DBNull.Value ? (string)schemaTable.Rows[0]["IdentifierPattern"] : "";

                // ODBC doesnt have the same DB types .NET uses so the enum doesnt exist
                // so we have to build our own
                GetProviderTypes(connectionString);
                // DataTypes now refers to the same dictionary object as the cache entry, and it is
                // refreshed from the driver on every construction with a connection string.
                DataTypes = ProviderTypes[connectionString];
            }
        }

        /// <summary>
        /// Starts empty and is replaced only by FillDataSourceInformation. ConvertDBTypeToNetType,
        /// GetDBTypeNameForNetType and GetAvailableDBTypes read it.
        /// </summary>
        private Dictionary<string, string> DataTypes = new Dictionary<string, string>();

        /// <summary>
        /// An unknown driver type name falls back to System.Object's full name. If the driver had
        /// reported "INTEGER" as "System.Int32", the call would resolve typeof(int) through
        /// TypeUtilities.FindTypeByFullName.
        /// </summary>
        public override Type ConvertDBTypeToNetType(string dbTypeName)
        {
            string dataType = DataTypes.ContainsKey(dbTypeName) ? DataTypes[dbTypeName] : typeof(object).FullName;
            return TypeUtilities.FindTypeByFullName(dataType, true);
        }

        public override bool DBTypesAreSynonim(string type1, string type2)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Type-based converters come from ODBCTypeFactory; name-based lookups use the base
        /// implementation.
        /// </summary>
        public override IORMFieldConverter GetMappingConverter(Type t)
        {
            return ODBCTypeFactory.GetTypeConverter(t);
        }

        public override IORMFieldConverter GetMappingConverter(string dbType)
        {
            return base.GetMappingConverter(dbType);
        }

        /// <summary>
        /// Each instance has its own map, filled by InitTypeMapping from the constructors.
        /// </summary>
        private SyncDictionary<DataBaseFieldType, TypeMatching<OdbcType>> typeMap = new SyncDictionary<DataBaseFieldType, TypeMatching<OdbcType>>();

        /// <summary>
        /// Any DataBaseFieldType not added in InitTypeMapping is logged and raised as an Exception
        /// instead of defaulting.
        /// </summary>
        public override ITypeMatching GetTypeMatching(DataBaseFieldType type)
        {
            TypeMatching<OdbcType> matching;
            bool gotIt = typeMap.TryGetValue(type, out matching);
            if (!gotIt)
            {
                log.Error($"Type {type} is not supported.");
                throw new Exception($"Type {type} is not supported.");
            }
            return matching;
        }

        /// <summary>
        /// A reverse lookup that returns the first driver type name whose .NET type full name
        /// matches, or null when none does. When several names map to the same type, the one
        /// returned depends on the dictionary's enumeration order.
        /// </summary>
        private string GetDBTypeNameForNetType(Type type)
        {
            if (!DataTypes.ContainsValue(type.FullName))
                return null;
            return DataTypes.FirstOrDefault(x => x.Value == type.FullName).Key;
        }

        /// <summary>
        /// Clears and refills so that repeated calls do not hit duplicate-key errors from Add.
        /// Unsigned field types pair with the signed CLR type and OdbcType of the same width
        /// (UInt16 with short and SmallInt, UInt64 with long and BigInt), and SByte pairs with
        /// sbyte and Int. t_binary binds as VarBinary and t_byteArray as Image.
        /// </summary>
        private void InitTypeMapping()
        {
            if (typeMap.Count != 0) typeMap.Clear();
            typeMap.Add(DataBaseFieldType.t_bool, new TypeMatching<OdbcType>(typeof(bool), OdbcType.Bit));
            typeMap.Add(DataBaseFieldType.t_String, new TypeMatching<OdbcType>(typeof(string), OdbcType.NVarChar));
            typeMap.Add(DataBaseFieldType.t_byte, new TypeMatching<OdbcType>(typeof(byte), OdbcType.TinyInt));
            typeMap.Add(DataBaseFieldType.t_char, new TypeMatching<OdbcType>(typeof(char), OdbcType.NChar));
            typeMap.Add(DataBaseFieldType.t_DateTime, new TypeMatching<OdbcType>(typeof(DateTime), OdbcType.DateTime));
            typeMap.Add(DataBaseFieldType.t_Int16, new TypeMatching<OdbcType>(typeof(short), OdbcType.SmallInt));
            typeMap.Add(DataBaseFieldType.t_Int32, new TypeMatching<OdbcType>(typeof(int), OdbcType.Int));
            typeMap.Add(DataBaseFieldType.t_Int64, new TypeMatching<OdbcType>(typeof(long), OdbcType.BigInt));
            typeMap.Add(DataBaseFieldType.t_binary, new TypeMatching<OdbcType>(typeof(byte[]), OdbcType.VarBinary));
            // Both decimal field types bind as OdbcType.Double, the same as double.
            typeMap.Add(DataBaseFieldType.t_decimal, new TypeMatching<OdbcType>(typeof(decimal), OdbcType.Double));
            typeMap.Add(DataBaseFieldType.t_double, new TypeMatching<OdbcType>(typeof(double), OdbcType.Double));
            typeMap.Add(DataBaseFieldType.t_Guid, new TypeMatching<OdbcType>(typeof(Guid), OdbcType.UniqueIdentifier));
            // t_String and t_Text share the CLR type string and differ only in OdbcType: NVarChar
            // versus NText.
            typeMap.Add(DataBaseFieldType.t_Text, new TypeMatching<OdbcType>(typeof(string), OdbcType.NText));
            typeMap.Add(DataBaseFieldType.t_Single, new TypeMatching<OdbcType>(typeof(float), OdbcType.Real));
            typeMap.Add(DataBaseFieldType.t_SByte, new TypeMatching<OdbcType>(typeof(sbyte), OdbcType.Int));
            typeMap.Add(DataBaseFieldType.t_UInt16, new TypeMatching<OdbcType>(typeof(short), OdbcType.SmallInt));
            typeMap.Add(DataBaseFieldType.t_UInt32, new TypeMatching<OdbcType>(typeof(int), OdbcType.Int));
            typeMap.Add(DataBaseFieldType.t_UInt64, new TypeMatching<OdbcType>(typeof(long), OdbcType.BigInt));
            typeMap.Add(DataBaseFieldType.t_byteArray, new TypeMatching<OdbcType>(typeof(byte[]), OdbcType.Image));
            typeMap.Add(DataBaseFieldType.t_Nullable_bool, new TypeMatching<OdbcType>(typeof(bool?), OdbcType.Bit));
            typeMap.Add(DataBaseFieldType.t_Nullable_byte, new TypeMatching<OdbcType>(typeof(byte?), OdbcType.TinyInt));
            typeMap.Add(DataBaseFieldType.t_Nullable_char, new TypeMatching<OdbcType>(typeof(char?), OdbcType.NChar));
            typeMap.Add(DataBaseFieldType.t_Nullable_DateTime, new TypeMatching<OdbcType>(typeof(DateTime?), OdbcType.DateTime));
            typeMap.Add(DataBaseFieldType.t_Nullable_Int16, new TypeMatching<OdbcType>(typeof(short?), OdbcType.SmallInt));
            typeMap.Add(DataBaseFieldType.t_Nullable_Int32, new TypeMatching<OdbcType>(typeof(int?), OdbcType.Int));
            typeMap.Add(DataBaseFieldType.t_Nullable_Int64, new TypeMatching<OdbcType>(typeof(long?), OdbcType.BigInt));
            typeMap.Add(DataBaseFieldType.t_Nullable_decimal, new TypeMatching<OdbcType>(typeof(decimal?), OdbcType.Double));
            typeMap.Add(DataBaseFieldType.t_Nullable_double, new TypeMatching<OdbcType>(typeof(double?), OdbcType.Double));
            typeMap.Add(DataBaseFieldType.t_Nullable_Single, new TypeMatching<OdbcType>(typeof(float?), OdbcType.Real));
            // TimeSpan values are stored as their ticks.
            typeMap.Add(DataBaseFieldType.t_TimeSpan, new TypeMatching<OdbcType>(typeof(TimeSpan), OdbcType.BigInt));
            typeMap.Add(DataBaseFieldType.t_Nullable_TimeSpan, new TypeMatching<OdbcType>(typeof(TimeSpan?), OdbcType.BigInt));
            typeMap.Add(DataBaseFieldType.t_Nullable_Guid, new TypeMatching<OdbcType>(typeof(Guid?), OdbcType.UniqueIdentifier));
            typeMap.Add(DataBaseFieldType.t_Nullable_SByte, new TypeMatching<OdbcType>(typeof(sbyte?), OdbcType.Int));
            typeMap.Add(DataBaseFieldType.t_Nullable_UInt16, new TypeMatching<OdbcType>(typeof(short?), OdbcType.SmallInt));
            typeMap.Add(DataBaseFieldType.t_Nullable_UInt32, new TypeMatching<OdbcType>(typeof(int?), OdbcType.Int));
            typeMap.Add(DataBaseFieldType.t_Nullable_UInt64, new TypeMatching<OdbcType>(typeof(long?), OdbcType.BigInt));
        }

        /// <summary>
        /// Returns the driver type names from the DataTypes schema; instances built without a
        /// connection string return an empty array.
        /// </summary>
        public override string[] GetAvailableDBTypes()
        {
            return DataTypes != null ? DataTypes.Keys.ToArray() : new string[0];
        }

        /// <summary>
        /// Field condition operations come from the shared MSSQLFieldOperationterFactory instance,
        /// so they are the same objects that factory hands out for each field type.
        /// </summary>
        public override IFieldConditionOperations GetFieldOperations(DataBaseFieldType type)
        {
            return MSSQLFieldOperationterFactory.GetInstance().GetFieldOperations(type);
        }
        #endregion

        /// <summary>
        /// A static logger named "ODBC Database", used by the connection-string parse errors and by
        /// GetTypeMatching.
        /// </summary>
        private static Log log = new Log("ODBC Database");

        private void SetODBCParameters(string databaseFolderId)
        {
        }
    }
}
