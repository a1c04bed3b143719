/*
 * Adapts the ORM layer to ODBC data sources by probing a live connection's DataSourceInformation
 * and DataTypes schemas for the parameter marker, quote characters, identifier pattern and
 * provider type names, and by mapping each DataBaseFieldType to a fixed OdbcType. SQL text, date
 * arithmetic and command parameters are then built from those probed values and from per-database
 * folder settings, which decide whether TOP is emitted. Table, view and procedure metadata is not
 * read from the driver; it comes from running a flow named by a flowId, whose outputs land in
 * static time-bound caches keyed by connection string and shared by every instance. The
 * connection-string constructor must probe before quoting, prefix or type lookups are used; the
 * holder-based constructor skips probing, so the defaults stay in force.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Data.Common;
using System.Data.Odbc;
using System.Drawing;
using System.Text.RegularExpressions;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;
using System.Security.Principal;
using System.Security;
using TorveNor.Data.DataTypes;
using TorveNor.Data.ORMapper.DatabaseDrivers.Converters;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.DatabaseIntegration;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.Data.ORMapper.DatabaseDrivers
{
    /// <summary>
    /// Supplies ORMapper with a functionality for handling ODBC based database.
    /// For description of properties and methods see IDatabaseInterface comments.
    /// </summary>
    public class ODBCDatabase : AbstractDatabaseInterface, IDatabaseMetadataFromFlow
    {
        /// <summary>
        /// Built from this instance in both constructors.
        /// </summary>
        private ODBCConverterFactory ODBCTypeFactory;
        
        private static Log log = new Log("ODBC Database");
        /// <summary>
        /// Static cache keyed by connection string, mapping each provider type name to a .NET full
        /// type name, or to null when the driver reported no DataType; it is built with a one-day
        /// and a ten-minute span and shared by all instances and by the static GetDataTypeName.
        /// </summary>
        private static readonly TimeBoundCache<string, Dictionary<string, string>> ProviderTypes = new TimeBoundCache<string, Dictionary<string, string>>(TimeSpan.FromDays(1), TimeSpan.FromMinutes(10));
        /// <summary>
        /// Tables, views and procedures are written together by RunMetaDataFlow for one connection
        /// string, but each cache is read and can be removed on its own.
        /// </summary>
        private static readonly TimeBoundCache<string, DBFullTableInfo[]> ProviderTables = new TimeBoundCache<string, DBFullTableInfo[]>(TimeSpan.FromDays(1), TimeSpan.FromMinutes(10));
        private static readonly TimeBoundCache<string, DBFullTableInfo[]> ProviderViews = new TimeBoundCache<string, DBFullTableInfo[]>(TimeSpan.FromDays(1), TimeSpan.FromMinutes(10));
        private static readonly TimeBoundCache<string, DBFullProcedureInfo[]> ProviderProcedures = new TimeBoundCache<string, DBFullProcedureInfo[]>(TimeSpan.FromDays(1), TimeSpan.FromMinutes(10));

        /// <summary>
        /// Empty quote strings and the "?" prefix are the values kept when no connection string is
        /// probed or when the probe finds nothing better.
        /// </summary>
        private string _quotePrefix = "";
        private string _quoteSuffix = "";
        private string _parameterPrefix = "?";
        /// <summary>
        /// Replaced in FillDataSourceInformation by the cached dictionary for the connection, so it
        /// is the same object as the ProviderTypes entry; without probing it stays empty and every
        /// name lookup falls back to object.
        /// </summary>
        private Dictionary<string, string> DataTypes = new Dictionary<string, string>();
        /// <summary>
        /// Filled by InitTypeMapping in both constructors; GetTypeMatching and SetupParameterType
        /// read only this map.
        /// </summary>
        SyncDictionary<DataBaseFieldType, TypeMatching<OdbcType>> typeMap = new SyncDictionary<DataBaseFieldType, TypeMatching<OdbcType>>();
        
        /// <summary>
        /// Regex read from DataSourceInformation; when empty ValidateIdentifier accepts any
        /// identifier that passed the base check.
        /// </summary>
        private string _identifierPattern;
        /// <summary>
        /// Drives both the parameter prefix extraction and DoesSupportNamedParameter; without
        /// probing it stays null, and DoesSupportNamedParameter then reports true because null
        /// equals neither marker string.
        /// </summary>
        private string _parameterMarkerPattern;

        /// <summary>
        /// Looks the folder up under a system user context, so the caller's own rights do not
        /// affect it; a missing folder throws FolderNotFoundException, and extension data of
        /// another type leaves DoesSupportTOP at its previous value, false for a new instance.
        /// </summary>
        private void SetODBCParameters(string databaseFolderId)
        {
            SystemUserContext userContext = new SystemUserContext();
            TorveNor.ServiceLayer.Services.Folder.Folder databaseFolder = TorveNor.ServiceLayer.Services.Folder.FolderService.Instance.GetByID(userContext, databaseFolderId);
            if (databaseFolder == null)
            {
                throw new FolderNotFoundException { FolderID = databaseFolderId };
            }
            DatabaseData databaseData = databaseFolder.ExtensionData as DatabaseData;
            if (databaseData != null)
            {
                DoesSupportTOP = databaseData.ODBCSupportsTOP;
            }
        }

        #region .ctors

        /// <summary>
        /// Steps run in this order: the connection is probed (an empty string skips it, a failed
        /// open propagates out of the constructor), the type map is built, the converter factory
        /// receives this instance, and only a non-empty folder id triggers the folder lookup that
        /// sets TOP support.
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
        /// This path does no driver probing; the type map and converter factory are still built.
        /// </summary>
        public ODBCDatabase(IConnectionStringHolder connectionStringHolder)
            : base(connectionStringHolder)
        {
            InitTypeMapping();
            ODBCTypeFactory = new ODBCConverterFactory(this);
        }

        #endregion


        public override DataBaseTypeEnum DatabaseType => DataBaseTypeEnum.ODBC;

        public override Type ConnectionType => typeof(OdbcConnection);

        public override Type CommandType => typeof(OdbcCommand);

        public override Type ParameterType => typeof(OdbcParameter);

        public override Type ReaderType => typeof(OdbcDataReader);

        public override Type EnumDbType => typeof(OdbcType);

        public override DbConnectionStringBuilder CreateConnectionStringBuilder()
        {
            return new OdbcConnectionStringBuilder();
        }


        /// <summary>
        /// dbName receives the DSN and serverConnectionString the whole normalized string, DSN
        /// included; only a KeyNotFoundException is wrapped in LoggedException, and any other
        /// exception from the builder propagates unchanged.
        /// </summary>
        public override void ParseConnectionString(string connectionString, out string dbName, out string serverConnectionString)
        {
            try
            {
                OdbcConnectionStringBuilder builder = new OdbcConnectionStringBuilder(connectionString);

                dbName = builder.Dsn;

                serverConnectionString = builder.ConnectionString;
            }
            catch (KeyNotFoundException e)
            {
                throw new LoggedException("error parsing connection string ", e);
            }
        }

        /// <summary>
        /// Removing the "database" key makes the server string differ from the input only in that
        /// key, while the DSN stays in it and is also reported as the database name.
        /// </summary>
        public override ConnectionStringInfo GetConnectionStringInfo(string connectionString)
        {
            try
            {
                ConnectionStringInfo csi = new ConnectionStringInfo();
                OdbcConnectionStringBuilder builder = new OdbcConnectionStringBuilder(connectionString);
                csi.DatabaseName = builder.Dsn;
                builder.Remove("database");
                csi.ServerConnectionString = builder.ConnectionString;
                return csi;
            }
            catch (KeyNotFoundException e)
            {
                throw new LoggedException("error parsing connection string ", e);
            }
        }

        /// <summary>
        /// Only the "Data Source" entry is used, and it becomes the DSN; a dictionary without that
        /// key throws KeyNotFoundException and a non-string value throws InvalidCastException. For
        /// example {"Data Source": "Sales"} yields a string holding only the DSN Sales, and any
        /// other entries are dropped.
        /// </summary>
        public override string CreateConnectionString(Dictionary<string, object> parameters)
        {
            if (parameters == null || parameters.Count() == 0)
            {
                return string.Empty;
            }

            return new OdbcConnectionStringBuilder
            {
                //ODBC Connection string
                Dsn = (string)parameters["Data Source"]
            }.ConnectionString;
        }


        /// <summary>
        /// A logging wrapper is unwrapped to its native command first, so both wrapped and bare
        /// OdbcCommand instances are accepted; any other command type throws, and the new adapter
        /// is itself wrapped for logging.
        /// </summary>
        public override IDataAdapter CreateAdapter(IDbCommand cmd)
        {
            IDbCommand command;

            if (cmd is DBCommandLoggin)
            {
                command = ((DBCommandLoggin)cmd).GetNativeCommand();
            }
            else
            {
                command = cmd;
            }

            if (command is OdbcCommand)
            {
                return new DBAdapterLoggin(new OdbcDataAdapter((OdbcCommand)command));
            }
            else
            {
                throw new LoggedException("Unknown command type.");
            }
        }

        public override IDataAdapter CreateAdapter()
        {
            return new DBAdapterLoggin(new OdbcDataAdapter());
        }

        public override void CheckTableStructure(string connectionString, TableStructure t, bool fix)
        {
            //nothing special with ODBC object.
            return;
        }

        /// <summary>
        /// Fixed limit of 64 characters, independent of what the probed driver allows.
        /// </summary>
        public override int MaxLengthIndetifier
        {
            get { return 64; }
        }

        public override int MaxSizeOfStringParameter
        {
            get { return 10000000; }
        }

        public override string QuotePrefix
        {
            get { return _quotePrefix; }
        }

        public override string QuoteSuffix
        {
            get { return _quoteSuffix; }
        }

        /// <summary>
        /// The base class check runs first and its message wins; the provider regex is then applied
        /// unanchored, so a pattern without ^ and $ accepts an identifier when any part of it
        /// matches. Null means valid, any string is the error text.
        /// </summary>
        public override string ValidateIdentifier(string identifier)
        {
            string validation = base.ValidateIdentifier(identifier);
            if (!String.IsNullOrEmpty(validation))
            {
                return validation;
            }

            if (string.IsNullOrEmpty(_identifierPattern))
            {
                return null; //don't know if identifier is valid or not (provider didn't give us the pattern) - so accept it.
            }
            Regex r = new Regex(_identifierPattern);
            if (r.Match(identifier).Success)
            {
                return null;
            }

            return "The identifier does not match the ODBC identifiers rules";
        }

        /// <summary>
        /// Pieces are concatenated verbatim, so Distinct, Where, GroupBy and OrderBy must carry
        /// their own keywords and leading spaces, and Fields must be non-null. With DoesSupportTOP
        /// set, Top 5, Fields ["a","b"], TableSource "t" and the rest empty, the result is "select
        /// top 5 a, b from t" followed by two spaces; without TOP support Top is silently ignored.
        /// </summary>
        public override string GetSelectStatement(SelectStatementDefinition selectDefinition)
        {
            if (selectDefinition == null)
            {
                return string.Empty;
            }

            string selectStatement = string.Empty;
            string topStatement = string.Empty;
            if (DoesSupportTOP)
            {

                if (selectDefinition.Top.HasValue)
                {
                    topStatement = string.Format(" top {0} ", selectDefinition.Top.Value);
                }
            }
            //SELECT[DISTINCT] [TOP(N)] fields
            //FROM tables
            //           [JOINS]  
            //           [WHERE "conditions"]
            //           [GROUP BY fields]
            //           [HAVING "conditions"]
            //           [ORDER BY fields]
            if (selectDefinition.Fields.Length == 0)
            {
                selectStatement = "select " + selectDefinition.Distinct + topStatement + "* from " + selectDefinition.TableSource + selectDefinition.Where;
            }
            else
            {
                selectStatement = "select " + selectDefinition.Distinct + topStatement + string.Join(", ", selectDefinition.Fields) + " from " + selectDefinition.TableSource + selectDefinition.Where;
            }
            selectStatement = selectStatement + " " + selectDefinition.GroupBy;
            selectStatement = selectStatement + " " + selectDefinition.OrderBy;

            return selectStatement;
        }

        /// <summary>
        /// An empty array means no statement separator is recognised for this provider; a new array
        /// is returned on each call.
        /// </summary>
        public override string[] CommandDelimiters
        {
            get { return new string[] { }; }
        }

        public override string AliasTableDelimiter
        {
            get
            {
                return "AS";
            }
        }
        
        /// <summary>
        /// Flag indicating the top statement should be passed in the select query.
        /// </summary>
        public bool DoesSupportTOP { get;  set; }
        
        public override bool DoesSupportDistinct
        {
            get { return true; }
        }

        public override bool DoesSupportIdentityColumn
        {
            get
            {
                // If this property is True, the DB field would show it as being the identity 
                // column, and then it cannot be inserted into. 
                // ODBC databases do not actually support an identity column concept as far as we can tell
                // so it means we should not supply it to the ORMA interface.
                return false;
            }
        }

        public override bool DoesSupportOrderByInSubqueryWithoutLimitRows
        {
            get { return true; }
        }

        public override IScriptStorage ScriptStorage { get { return null; } }

        public override string ParameterPrefix
        {
            get { return _parameterPrefix; }
        }

        /// <summary>
        /// The OdbcType comes from typeMap, so an unmapped field type throws from GetTypeMatching
        /// before any property is set; precision and scale are applied only when given, and size
        /// only when it is greater than zero, leaving the driver's default otherwise.
        /// </summary>
        public override void SetupParameterType(IDataParameter parameter, DataBaseFieldType fieldType, byte? precision, byte? scale, int? size, bool isNullable)
        {
            if (!(parameter is OdbcParameter))
            {
                throw new LoggedException("Unknown parameter type.");
            }
            else
            {
                OdbcParameter p = parameter as OdbcParameter;
                p.OdbcType = (GetTypeMatching(fieldType) as TypeMatching<OdbcType>).DBType;
                p.IsNullable = isNullable;
                if (precision.HasValue)
                {
                    p.Precision = precision.Value;
                }
                if (scale.HasValue)
                {
                    p.Scale = scale.Value;
                }
                if (size != null && size > 0)
                {
                    p.Size = size.Value;
                }
            }
        }

        /// <summary>
        /// Non-ODBC parameters throw rather than returning null, so a null result always means the
        /// parameter's own Value is null.
        /// </summary>
        public override object GetParameterValue(IDataParameter parameter)
        {
            if (!(parameter is OdbcParameter))
            {
                throw new LoggedException("Unknown parameter type.");
            }
            else
            {
                return (parameter as OdbcParameter).Value;
            }
        }

        /// <summary>
        /// Named parameters are assumed unless the probed marker pattern is exactly "\?" or "?"; a
        /// pattern such as "@[a-z]+" therefore reports true.
        /// </summary>
        public override bool DoesSupportNamedParameter
        {
            get
            {
               return  _parameterMarkerPattern != @"\?" && _parameterMarkerPattern != "?";
            }
        }

        public override string[] GetTemplateConnectionStrings()
        {
            return (new List<string>{
			    "Driver={SQL Server};Server=myServerAddress;Database=myDataBase;Trusted_Connection=Yes",
			    "Data Source=MyOracleDB;User Id=myUsername;Password=myPassword;Integrated Security=no",
			    "DSN=myDSN;HOST=myServerAddress;DB=myDataBase;UID=myUsername;PWD=myPassword;PORT=2055",
			    "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=c:\\txtFilesFolder\\;Extended Properties=\"text;HDR=Yes;FMT=Fixed\"",
			    "Provider=Microsoft.ACE.OLEDB.12.0;Data Source=c:\\myFolder\\myExcel2007file.xlsx;Extended Properties=\"Excel 12.0 Xml;HDR=YES\" "
		    }).ToArray();
        }

        public override Dictionary<string, string> GetColumnsWithType(String connectionString, string tableName, string schemaName)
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

        public override Dictionary<DBTableInfo, Dictionary<string, string>> GetAllColumnsWithType(String connectionString)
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

        protected override void AlterColumn(String connectionString, TableStructure table, TableStructure.TableFieldStructure oldColumn, TableStructure.TableFieldStructure newColumn, bool areTypesEqual)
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
        /// Adds value units of part to the column with the ODBC TIMESTAMPADD escape; milliseconds
        /// are given in SQL_TSI_FRAC_SECOND, which counts billionths of a second.
        /// </summary>
        public override string GetDateAddExpression(string columnName, DatePartForSQLDate part, int value)
        {
            // The default branch covers milliseconds and any other part, scaling by one million
            // into a long before formatting, so 250 becomes 250000000 without int overflow;
            // columnName is inserted as given, with no quoting.
            switch (part)
            {
                case DatePartForSQLDate.Years:
                    return string.Format("{{fn TIMESTAMPADD(SQL_TSI_YEAR, {0}, {1})}}", value, columnName);
                case DatePartForSQLDate.Quarters:
                    return string.Format("{{fn TIMESTAMPADD(SQL_TSI_QUARTER, {0}, {1})}}", value, columnName);
                case DatePartForSQLDate.Months:
                    return string.Format("{{fn TIMESTAMPADD(SQL_TSI_MONTH, {0}, {1})}}", value, columnName);
                case DatePartForSQLDate.Weeks:
                    return string.Format("{{fn TIMESTAMPADD(SQL_TSI_WEEK, {0}, {1})}}", value, columnName);
                case DatePartForSQLDate.Days:
                    return string.Format("{{fn TIMESTAMPADD(SQL_TSI_DAY, {0}, {1})}}", value, columnName);
                case DatePartForSQLDate.Hours:
                    return string.Format("{{fn TIMESTAMPADD(SQL_TSI_HOUR, {0}, {1})}}", value, columnName);
                case DatePartForSQLDate.Minutes:
                    return string.Format("{{fn TIMESTAMPADD(SQL_TSI_MINUTE, {0}, {1})}}", value, columnName);
                case DatePartForSQLDate.Seconds:
                    return string.Format("{{fn TIMESTAMPADD(SQL_TSI_SECOND, {0}, {1})}}", value, columnName);
                default:
                    return string.Format("{{fn TIMESTAMPADD(SQL_TSI_FRAC_SECOND, {0}, {1})}}", value * 1000000L, columnName);
            }
        }
        
        /// <summary>
        /// Projects the cached full table records to their name, schema and database only; a cache
        /// miss runs the metadata flow, which refills tables, views and procedures at once.
        /// </summary>
        public DBTableInfo[] GetTables(string connectionString, string flowId)
        {
            return
                GetTableInfos(connectionString, flowId)
                    .Select(table => new DBTableInfo
                    {
                        TableName = table.TableName,
                        DatabaseName = table.DatabaseName,
                        SchemaName = table.SchemaName
                    })
                    .ToArray();
        }

        public DBTableInfo[] GetViews(string connectionString, string flowId)
        {
            return
                GetViewInfos(connectionString, flowId)
                    .Select(table => new DBTableInfo
                    {
                        TableName = table.TableName,
                        DatabaseName = table.DatabaseName,
                        SchemaName = table.SchemaName
                    })
                    .ToArray();
        }

        /// <summary>
        /// Tables come first and views are appended after them, so a caller sees the two groups in
        /// that order; with includeViews false, views are never requested.
        /// </summary>
        public DBTableInfo[] GetTables(string connectionString, bool includeViews, string flowId)
        {
            List<DBTableInfo> tableInfos = new List<DBTableInfo>(
                GetTableInfos(connectionString, flowId)
                    .Select(table => new DBTableInfo
                    {
                        TableName = table.TableName,
                        DatabaseName = table.DatabaseName,
                        SchemaName = table.SchemaName
                    })
                    .ToArray());

            if (includeViews)
            {
                tableInfos.AddRange(
                    GetViewInfos(connectionString, flowId)
                        .Select(table => new DBTableInfo
                        {
                            TableName = table.TableName,
                            DatabaseName = table.DatabaseName,
                            SchemaName = table.SchemaName
                        })
                        .ToArray());
            }

            return tableInfos.ToArray();
        }

        /// <summary>
        /// Runs the flow with the connection string as its only input, accepts only a
        /// FlowCompletedInstruction, and requires "Procedures", "Tables" and "Views" outputs. Each
        /// cache is written before the next output is checked, so a flow lacking Tables still
        /// leaves its procedures cached. An output of the wrong type becomes null through the as
        /// cast and is stored, so later lookups see a miss and run the flow again.
        /// </summary>
        private void RunMetaDataFlow(string connectionString, string flowId)
        {
            if (flowId == null)
            {
                throw new ArgumentNullException("flowId");
            }

            Flow flow = FlowEngine.GetFlow(flowId);

            if (flow == null)
            {
                throw new LoggedException("Flow with id = " + flowId + "is not found");
            }

            FlowStateData inputFlowStateData = new FlowStateData();
            inputFlowStateData["Connection String"] = connectionString;

            // Each run gets a fresh sequential GUID as its identifier, and the instruction
            // returned for the current user is the one inspected.
            var executionResult = FlowEngine.Start(flow, inputFlowStateData, false, SequentialGuid.NewGuid().ToString()).GetInstructionForCurrentUser();

            if (executionResult == null)
            {
                throw new LoggedException($"no instruction was returned executing flow '{flow.Id}'");
            }

            // An exception result is rethrown with the flow's message and original exception
            // attached, so the cause is not lost.
            if (executionResult is ExceptionResultInstruction)
            {
                throw new LoggedException(
                    $"Error running flow - {(executionResult as ExceptionResultInstruction).ExceptionMessage}",
                    (executionResult as ExceptionResultInstruction).ExceptionValue);
            }

            if (!(executionResult is FlowCompletedInstruction))
            {
                throw new LoggedException($"instruction returned executing flow '{flow.Id}' is not a FlowCompletedInstruction");
            }

            FlowCompletedInstruction flowCompletedInstruction = (FlowCompletedInstruction)executionResult;

            DBFullProcedureInfo[] procedures = new DBFullProcedureInfo[0];

            // This presence check guarantees the lookup below finds a pair, so procedures is only
            // left as the empty array when the ResultData check itself is bypassed.
            if (flowCompletedInstruction.ResultData.IsEmpty() || !flowCompletedInstruction.ResultData.Any(p => p.Name == "Procedures"))
            {
                throw new LoggedException("invalid flow return data. Flow must have \"Procedures\" as output data.");
            }

            var dataPair = flowCompletedInstruction.ResultData.FirstOrDefault(p => p.Name == "Procedures");

            if (dataPair != null)
            {
                procedures = dataPair.OutputValue as DBFullProcedureInfo[];
            }

            ProviderProcedures[connectionString] = procedures;

            if (flowCompletedInstruction.ResultData.IsEmpty() || !flowCompletedInstruction.ResultData.Any(p => p.Name == "Tables"))
            {
                throw new LoggedException("invalid flow return data. Flow must have \"Tables\" as output data.");
            }

            dataPair = flowCompletedInstruction.ResultData.FirstOrDefault(p => p.Name == "Tables");

            DBFullTableInfo[] tables = dataPair != null ? dataPair.OutputValue as DBFullTableInfo[] : new DBFullTableInfo[0];

            ProviderTables[connectionString] = tables;

            if (flowCompletedInstruction.ResultData.IsEmpty() || !flowCompletedInstruction.ResultData.Any(p => p.Name == "Views"))
            {
                throw new LoggedException("invalid flow return data. Flow must have \"Views\" as output data.");
            }

            dataPair = flowCompletedInstruction.ResultData.FirstOrDefault(p => p.Name == "Views");

            DBFullTableInfo[] views = dataPair != null ? dataPair.OutputValue as DBFullTableInfo[] : new DBFullTableInfo[0];

            ProviderViews[connectionString] = views;
        }

        /// <summary>
        /// Cache first; on a miss the whole metadata flow runs and the cache is read again, so the
        /// result can still be null when the flow stored a null output.
        /// </summary>
        public DBFullProcedureInfo[] GetFullProcedures(string connectionString, string flowId)
        {
            var procedures = ProviderProcedures[connectionString];
            if (procedures != null)
            {
                return procedures;
            }
            RunMetaDataFlow(connectionString, flowId);
            return ProviderProcedures[connectionString];
        }

        /// <summary>
        /// Strips the parameter lists, keeping name, schema, database and specific name for each
        /// procedure.
        /// </summary>
        public DBProcedureInfo[] GetProcedures(string connectionString, string flowId) 
        {
            var procedures = GetFullProcedures(connectionString, flowId);

            if (procedures.IsEmpty())
            {
                return new DBProcedureInfo[0];
            }

            return 
                procedures
                    .Select(pr => new DBProcedureInfo
                    {
                        DatabaseName = pr.DatabaseName,
                        ProcedureName = pr.ProcedureName,
                        SchemaName = pr.SchemaName,
                        SpecificName = pr.SpecificName
                    })
                    .ToArray();
        }

        /// <summary>
        /// Matching uses ordinal, case-sensitive equality on schema and name and takes the first
        /// hit, so with overloaded procedures sharing a name only the first one's parameters are
        /// returned; no match gives an empty array, not null.
        /// </summary>
        public DBParameterInfo[] GetParameters(string connectionString, string procedureName, string schemaName, string flowId)
        {
            var procedures = GetFullProcedures(connectionString, flowId);

            if (procedures.IsEmpty())
            {
                return new DBParameterInfo[0];
            }

            var procedure = procedures.FirstOrDefault(pr => pr.SchemaName == schemaName && pr.ProcedureName == procedureName);

            if (procedure == null)
            {
                return new DBParameterInfo[0];
            }

            return procedure.Parameters;
        }

        /// <summary>
        /// Same cache-then-flow pattern as GetFullProcedures; a miss here also refreshes the view
        /// and procedure caches.
        /// </summary>
        public DBFullTableInfo[] GetTableInfos(string connectionString, string flowId)
        {
            var tables = ProviderTables[connectionString];
            if (tables != null)
            {
                return tables;
            }

            RunMetaDataFlow(connectionString, flowId);
			
            return ProviderTables[connectionString];
        }

        /// <summary>
        /// Same cache-then-flow pattern; a miss here also refreshes the table and procedure caches.
        /// </summary>
        public DBFullTableInfo[] GetViewInfos(string connectionString, string flowId)
        {
            var views = ProviderViews[connectionString];
            if (views != null)
            {
                return views;
            }

            RunMetaDataFlow(connectionString, flowId);

            return ProviderViews[connectionString];
        }

        /// <summary>
        /// Only tables are searched, never views, with case-sensitive matching; an unknown table
        /// gives an empty array.
        /// </summary>
        public string[] GetPrimaryKeys(string connectionString, string tableName, string schemaName, string flowId)
        {
            var tables = GetTableInfos(connectionString, flowId);

            var table = tables.FirstOrDefault(t => t.TableName == tableName && t.SchemaName == schemaName);

            if (table == null)
            {
                return new string[0];
            }

            return table.PrimaryKeys;
        }

        /// <summary>
        /// Case-sensitive match on both name and schema, so "Orders" in schema "dbo" does not match
        /// "orders".
        /// </summary>
        public bool DoesTableExistInSchema(string connectionString, string tableName, string schemaName, string flowId)
        {
            return
                GetTableInfos(connectionString, flowId).Any(t => t.TableName == tableName && t.SchemaName == schemaName);
        }

        public bool DoesViewExistInSchema(string connectionString, string tableName, string schemaName, string flowId)
        {
            return
                GetViewInfos(connectionString, flowId).Any(v => v.TableName == tableName && v.SchemaName == schemaName);
        }

        /// <summary>
        /// Tables are searched before views, so when a table and a view share a schema and name the
        /// table's columns are returned; neither found gives an empty array.
        /// </summary>
        public DBColumnInfo[] GetColumnInfos(string connectionString, string tableName, string schemaName, string flowId)
        {
            var tables = GetTableInfos(connectionString, flowId);

            if (tables.Any(t => t.TableName == tableName && t.SchemaName == schemaName))
            {
                return
                    tables.First(t => t.TableName == tableName && t.SchemaName == schemaName).ColumnInfo;
            }

            var views = GetViewInfos(connectionString, flowId);

            if (!views.Any(t => t.TableName == tableName && t.SchemaName == schemaName))
            {
                return new DBColumnInfo[0];
            }

            return 
                views.First(t => t.TableName == tableName && t.SchemaName == schemaName)
                    .ColumnInfo;
        }
        
        #region Type Convertor

        /// <summary>
        /// Types are loaded from the driver only when the connection string is not yet a cache key;
        /// an unknown type name yields "System.Object", and a type whose DataType was DBNull yields
        /// null.
        /// </summary>
        public static string GetDataTypeName(string connectionString, string typeName)
        {
            if (ProviderTypes.AllKeys.All(k => k != connectionString))
                GetProviderTypes(connectionString);

            if (!ProviderTypes[connectionString].ContainsKey(typeName))
                return typeof(object).FullName;

            return ProviderTypes[connectionString][typeName];
        }

        /// <summary>
        /// Opens a new connection, reads the DataTypes schema and keeps the first row for each
        /// TypeName, ignoring later duplicates; a DBNull DataType is stored as null, and the result
        /// replaces any cached entry before the connection is closed.
        /// </summary>
        private static void GetProviderTypes(string connectionString)
        {
            OdbcConnection conn = new OdbcConnection(connectionString);
            conn.Open();
            DataTable dt = conn.GetSchema("DataTypes");

            Dictionary<string, string> providerTypeToType = new Dictionary<string, string>();

            foreach (DataRow row in dt.Rows)
            {
                var tName = (string)row["TypeName"];

                if (!providerTypeToType.ContainsKey(tName))
                {
                    if (row["DataType"] != DBNull.Value)
                    {
                        providerTypeToType.Add(tName, (string)row["DataType"]);
                    }
                    else
                    {
                        providerTypeToType.Add(tName, null);
                    }
                }
            }

            ProviderTypes[connectionString] = providerTypeToType;

            conn.Close();
        }

        /// <summary>
        /// Reads only the first row of DataSourceInformation. The prefix is the part of
        /// ParameterMarkerFormat matched by ParameterMarkerPattern: format "?" with pattern "\?"
        /// gives "?", while format "@{0}" with pattern "@[a-z]+" does not match, so the "?" default
        /// stays. Quote characters and the identifier pattern follow, and the provider types are
        /// reloaded.
        /// </summary>
        private void FillDataSourceInformation(String connectionString)
        {
            if (string.IsNullOrEmpty(connectionString))
            {
                return;
            }

            using (OdbcConnection conn = new OdbcConnection(connectionString))
            {
                conn.Open();

                DataTable dt = conn.GetSchema("DataSourceInformation");

                _parameterMarkerPattern = dt.Rows[0]["ParameterMarkerPattern"] != DBNull.Value ? (string)dt.Rows[0]["ParameterMarkerPattern"] : "";
                var parameterMarkerFormat = dt.Rows[0]["ParameterMarkerFormat"] != DBNull.Value ? (string)dt.Rows[0]["ParameterMarkerFormat"] : "";
                if (!string.IsNullOrEmpty(parameterMarkerFormat) && !string.IsNullOrEmpty(_parameterMarkerPattern))
                {
                    Match match = Regex.Match(parameterMarkerFormat, _parameterMarkerPattern);
                    if (match.Success)
                    {
                        _parameterPrefix = match.Value;
                    }
                }

                // Reset before probing, so a failed factory or builder lookup leaves the quotes
                // empty rather than stale.
                _quotePrefix = "";
                _quoteSuffix = "";
                DbProviderFactory factory = DbProviderFactories.GetFactory(conn);
                if (factory != null)
                {
                    DbCommandBuilder builder = factory.CreateCommandBuilder();
                    if (builder != null)
                    {
                        _quotePrefix = builder.QuotePrefix;
                        _quoteSuffix = builder.QuoteSuffix;
                    }
                }
                else
                {
                    // Without a provider factory, derive the quote characters from a quoted sample identifier.
                    var temp = new OdbcCommandBuilder().QuoteIdentifier("a", conn);
                    // Quoting the sample "a" shows where the identifier sits: "[a]" gives index 1,
                    // prefix "[" and suffix "]"; an index of 0 means no quoting and both stay
                    // empty.
                    int index = temp.IndexOf("a", StringComparison.OrdinalIgnoreCase);
                    if (index != 0)
                    {
                        _quotePrefix = temp.Substring(0, index);
                        _quoteSuffix = temp.Substring(index + 1, temp.Length - (index + 1));
                    }
                }

                _identifierPattern = dt.Rows[0]["IdentifierPattern"] != DBNull.Value ? (string)dt.Rows[0]["IdentifierPattern"] : "";

                // Always reloads from the driver rather than the cache, so each probing
                // constructor refreshes the shared entry before this instance takes a reference to
                // it.
                GetProviderTypes(connectionString);
                DataTypes = ProviderTypes[connectionString];
            }
        }

        /// <summary>
        /// Returns C# type matching DB data type name.
        /// Implementation depends on provider.
        /// </summary>
        /// <param name="dbTypeName">DB type name.</param>
        /// <returns>C# type matching DB data type name.</returns>
        public override Type ConvertDBTypeToNetType(string dbTypeName)
        {
            // Unknown names map to object's full name; the name is resolved through TypeUtilities,
            // so the result depends on that lookup finding the type.
            return TypeUtilities.FindTypeByFullName(DataTypes.ContainsKey(dbTypeName) ? DataTypes[dbTypeName] : typeof(object).FullName, true);
        }

        /// <summary>
        /// Notifies if two DB types names are considered synonim.
        /// </summary>
        /// <param name="type1">First type name.</param>
        /// <param name="type2">Second type name.</param>
        /// <returns></returns>
        public override bool DBTypesAreSynonim(string type1, string type2)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Returns converter for C# type.
        /// </summary>
        /// <param name="t">Type of source field.</param>
        /// <returns>Converter that can do convertion from standart type to target db type.</returns>
        public override IORMFieldConverter GetMappingConverter(Type t)
        {
            // Delegates to the factory built in the constructor with this instance.
            return ODBCTypeFactory.GetTypeConverter(t);
        }

        /// <summary>
        /// Returns converter for DB type.
        /// </summary>
        /// <param name="dbType">DB type name.</param>
        /// <returns>Converter that can do convertion from standart type to target db type.</returns>
        public override IORMFieldConverter GetMappingConverter(string dbType)
        {
            // No ODBC-specific handling; the base class decides converters by database type name.
            return base.GetMappingConverter(dbType);
        }

        /// <summary>
        /// Throws LoggedException for a field type missing from typeMap instead of returning null,
        /// so callers never receive an empty matching.
        /// </summary>
        public override ITypeMatching GetTypeMatching(DataBaseFieldType type)
        {
            TypeMatching<OdbcType> tm;
            if (!typeMap.TryGetValue(type, out tm))
            {
                throw new LoggedException(string.Format("Type {0} is not supported.", type));
            }

            return tm;
        }

        /// <summary>
        /// Reverse lookup from .NET type to provider type name; when several provider types map to
        /// the same .NET type, the first one the dictionary enumerates wins, and null means none
        /// maps to it.
        /// </summary>
        string GetDBTypeNameForNetType(Type type)
        {
            if (DataTypes.ContainsValue(type.FullName))
            {
                var item = DataTypes.FirstOrDefault(x => x.Value == type.FullName);
                return item.Key;
            }
            return null;
        }

        /// <summary>
        /// Clearing first lets the map be rebuilt without Add throwing on duplicate keys.
        /// </summary>
        private void InitTypeMapping()
        {
            if (typeMap.Count != 0)
            {
                typeMap.Clear();
            }

            // Unsigned and SByte field types below are paired with a signed CLR type and an
            // OdbcType of equal or greater width, and decimal shares OdbcType.Double with double.
            typeMap.Add(DataBaseFieldType.t_bool, new TypeMatching<OdbcType>(typeof(bool), OdbcType.Bit));
            typeMap.Add(DataBaseFieldType.t_String, new TypeMatching<OdbcType>(typeof(string), OdbcType.NVarChar));
            typeMap.Add(DataBaseFieldType.t_byte, new TypeMatching<OdbcType>(typeof(byte), OdbcType.TinyInt));
            typeMap.Add(DataBaseFieldType.t_char, new TypeMatching<OdbcType>(typeof(char), OdbcType.NChar));
            typeMap.Add(DataBaseFieldType.t_DateTime, new TypeMatching<OdbcType>(typeof(DateTime), OdbcType.DateTime));
            typeMap.Add(DataBaseFieldType.t_Int16, new TypeMatching<OdbcType>(typeof(Int16), OdbcType.SmallInt));
            typeMap.Add(DataBaseFieldType.t_Int32, new TypeMatching<OdbcType>(typeof(Int32), OdbcType.Int));
            typeMap.Add(DataBaseFieldType.t_Int64, new TypeMatching<OdbcType>(typeof(Int64), OdbcType.BigInt));
            typeMap.Add(DataBaseFieldType.t_binary, new TypeMatching<OdbcType>(typeof(byte[]), OdbcType.VarBinary));
            typeMap.Add(DataBaseFieldType.t_decimal, new TypeMatching<OdbcType>(typeof(decimal), OdbcType.Double));
            typeMap.Add(DataBaseFieldType.t_double, new TypeMatching<OdbcType>(typeof(double), OdbcType.Double));
            typeMap.Add(DataBaseFieldType.t_Guid, new TypeMatching<OdbcType>(typeof(Guid), OdbcType.UniqueIdentifier));
            typeMap.Add(DataBaseFieldType.t_Text, new TypeMatching<OdbcType>(typeof(string), OdbcType.NText));
            typeMap.Add(DataBaseFieldType.t_Single, new TypeMatching<OdbcType>(typeof(float), OdbcType.Real));
            typeMap.Add(DataBaseFieldType.t_SByte, new TypeMatching<OdbcType>(typeof(sbyte), OdbcType.Int));
            typeMap.Add(DataBaseFieldType.t_UInt16, new TypeMatching<OdbcType>(typeof(Int16), OdbcType.SmallInt));
            typeMap.Add(DataBaseFieldType.t_UInt32, new TypeMatching<OdbcType>(typeof(Int32), OdbcType.Int));
            typeMap.Add(DataBaseFieldType.t_UInt64, new TypeMatching<OdbcType>(typeof(Int64), OdbcType.BigInt));
            typeMap.Add(DataBaseFieldType.t_byteArray, new TypeMatching<OdbcType>(typeof(byte[]), OdbcType.Image));

            typeMap.Add(DataBaseFieldType.t_Nullable_bool, new TypeMatching<OdbcType>(typeof(Nullable<bool>), OdbcType.Bit));
            typeMap.Add(DataBaseFieldType.t_Nullable_byte, new TypeMatching<OdbcType>(typeof(Nullable<byte>), OdbcType.TinyInt));
            typeMap.Add(DataBaseFieldType.t_Nullable_char, new TypeMatching<OdbcType>(typeof(Nullable<char>), OdbcType.NChar));
            typeMap.Add(DataBaseFieldType.t_Nullable_DateTime, new TypeMatching<OdbcType>(typeof(Nullable<DateTime>), OdbcType.DateTime));
            typeMap.Add(DataBaseFieldType.t_Nullable_Int16, new TypeMatching<OdbcType>(typeof(Nullable<Int16>), OdbcType.SmallInt));
            typeMap.Add(DataBaseFieldType.t_Nullable_Int32, new TypeMatching<OdbcType>(typeof(Nullable<Int32>), OdbcType.Int));
            typeMap.Add(DataBaseFieldType.t_Nullable_Int64, new TypeMatching<OdbcType>(typeof(Nullable<Int64>), OdbcType.BigInt));
            typeMap.Add(DataBaseFieldType.t_Nullable_decimal, new TypeMatching<OdbcType>(typeof(Nullable<decimal>), OdbcType.Double));
            typeMap.Add(DataBaseFieldType.t_Nullable_double, new TypeMatching<OdbcType>(typeof(Nullable<double>), OdbcType.Double));
            typeMap.Add(DataBaseFieldType.t_Nullable_Single, new TypeMatching<OdbcType>(typeof(Nullable<Single>), OdbcType.Real));
            // TimeSpan values are stored as their ticks.
            typeMap.Add(DataBaseFieldType.t_TimeSpan, new TypeMatching<OdbcType>(typeof(TimeSpan), OdbcType.BigInt));
            typeMap.Add(DataBaseFieldType.t_Nullable_TimeSpan, new TypeMatching<OdbcType>(typeof(Nullable<TimeSpan>), OdbcType.BigInt));
            typeMap.Add(DataBaseFieldType.t_Nullable_Guid, new TypeMatching<OdbcType>(typeof(Nullable<Guid>), OdbcType.UniqueIdentifier));
            typeMap.Add(DataBaseFieldType.t_Nullable_SByte, new TypeMatching<OdbcType>(typeof(Nullable<sbyte>), OdbcType.Int));
            typeMap.Add(DataBaseFieldType.t_Nullable_UInt16, new TypeMatching<OdbcType>(typeof(Nullable<Int16>), OdbcType.SmallInt));
            typeMap.Add(DataBaseFieldType.t_Nullable_UInt32, new TypeMatching<OdbcType>(typeof(Nullable<Int32>), OdbcType.Int));
            typeMap.Add(DataBaseFieldType.t_Nullable_UInt64, new TypeMatching<OdbcType>(typeof(Nullable<Int64>), OdbcType.BigInt));
        }

        /// <summary>
        /// Returns all available db type names for all supported types.
        /// </summary>
        /// <returns>All available db type names for all supported types.</returns>
        public override string[] GetAvailableDBTypes()
        {
            // DataTypes starts as an empty dictionary, so an unprobed instance returns an empty
            // array here as well.
            if (DataTypes == null)
            {
                return new string[0];
            }

            return DataTypes.Keys.ToArray();
        }

        public override IFieldConditionOperations GetFieldOperations(DataBaseFieldType type)
        {
            // Condition operations come from the MSSQL factory singleton, so ODBC sources share
            // its per-type operation sets.
            return MSSQLFieldOperationterFactory.GetInstance().GetFieldOperations(type);
        }

        /// <summary>
        /// Drops the table, view and procedure entries for one connection string so the next
        /// metadata request reruns the flow; the provider type cache is left untouched.
        /// </summary>
        public static void ClearDatabaseObjectsCaches(string connectionString)
        {
            ProviderTables.Remove(connectionString);
            ProviderViews.Remove(connectionString);
            ProviderProcedures.Remove(connectionString);
        }


        public string GetIdentityColumn(string connectionString, string tableName, string schemaName, string flowId)
        {
            return null;
        }
        #endregion Type Converter
    }
}
