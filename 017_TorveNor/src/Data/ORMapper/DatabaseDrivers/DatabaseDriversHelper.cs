/*
 * Static entry points that take a database type and a connection string, get a driver, and run one
 * operation with it. The operations list tables, views, procedures, columns, keys and identity
 * columns, count rows, run SQL with or without results, and insert a row and read back its
 * identity. Most public calls get a driver through GetDriver and dispose it with a using block.
 * Metadata calls use the flow-based lookup when the driver implements IDatabaseMetadataFromFlow
 * and a flowId is given. Query calls wrap the driver in an ExternalDatabaseServer, build
 * parameters through CreateParameter, and ConvertToQueryPreview turns DataSet results into
 * QueryPreview objects.
 */
using System;
using System.Collections.Generic;
using System.Data;
using TorveNor.Data.DataTypes;
using System.Linq;
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer;
using TorveNor.Utilities;
using TorveNor.ServiceLayer.Services.ContextData;

namespace TorveNor.Data.ORMapper.DatabaseDrivers
{
    public static class DatabaseDriversHelper
    {
        /// <summary>
        /// Shared by the methods here for their start and completion debug lines; the SQL of a
        /// failed identity insert goes to LogConstants.ORM instead.
        /// </summary>
        private static Log log = new Log("Database");

        /// <summary>
        /// Builds one entry per value returned by Enum.GetValues, keyed by the value and holding
        /// its declared name; if two enum members shared a value, that value would appear twice and
        /// Dictionary.Add would throw.
        /// </summary>
        public static Dictionary<DataBaseTypeEnum, string> GetDatabaseTypeNames()
        {
            Dictionary<DataBaseTypeEnum, string> typeNames = new Dictionary<DataBaseTypeEnum, string>();
            Array values = Enum.GetValues(typeof(DataBaseTypeEnum));
            foreach (DataBaseTypeEnum dbType in values)
            {
                typeNames.Add(dbType, Enum.GetName(typeof(DataBaseTypeEnum), dbType));
            }
            return typeNames;
        }

        /// <summary>
        /// Central driver lookup for every method here that takes a database type. A null from
        /// DatabaseDriversInfo becomes a LoggedException naming the type, so callers never receive
        /// a null driver. Most callers here dispose the driver through a using block.
        /// </summary>
        internal static IORMDatabaseInterface GetDriver(DataBaseTypeEnum dbType, string connectionString, string databaseFolderId = null)
        {
            IORMDatabaseInterface driver = DatabaseDriversInfo.GetDriver(dbType, connectionString, databaseFolderId);
            if (driver == null)
                throw new LoggedException($"error create IORMDatabaseInterface for database type = {dbType}");
            return driver;
        }


        /// <summary>
        /// Either returns quietly or throws. The driver builds a connection from the same
        /// connection string, and the connection is opened and closed at once. Any failure to open
        /// propagates to the caller before the completion line is logged.
        /// </summary>
        public static void TestConnection(DataBaseTypeEnum type, string connectionString, string databaseFolderId = null)
        {
            IDbConnection conn = GetDriver(type, connectionString, databaseFolderId).CreateConnection(connectionString);
            // Elapsed time is Now minus this stamp, written into the completion line as a
            // TimeSpan; the other timed methods below use the same pattern.
            DateTime dt = DateUtilities.Now();
            log.Debug("Start TestConnection");
            conn.Open();
            conn.Close();
            log.Debug($"Completed TestConnection. It  took: {DateUtilities.Now().Subtract(dt)}");
        }



        /// <summary>
        /// On the driver path the result is never null, because a null from driver.GetTables
        /// becomes an empty array. On the flow path the driver's answer is returned as is, and no
        /// elapsed time is logged.
        /// </summary>
        public static DBTableInfo[] GetAllTableInfo(DataBaseTypeEnum type, string connectionString, string flowId, string databaseFolderId = null)
        {
            // Only null is rejected here, so an empty string still reaches the driver;
            // GetTableCount and the query methods use IsNullOrEmpty instead.
            if (connectionString == null)
            {
                throw new ArgumentNullException("connectionString");
            }
            DateTime dt = DateUtilities.Now();
            log.Debug("Start GetAllTableInfo");
            // The driver is disposed when the using block ends, which includes the early return
            // from the flow branch.
            using (IORMDatabaseInterface driver = GetDriver(type, connectionString, databaseFolderId))
            {
                // The flow lookup runs only when the driver implements IDatabaseMetadataFromFlow
                // and flowId is non-null; otherwise the plain driver call runs, even if a flowId
                // was supplied.
                IDatabaseMetadataFromFlow fromFlowDriver = driver as IDatabaseMetadataFromFlow;
                if (fromFlowDriver != null && flowId != null)
                    return  ((IDatabaseMetadataFromFlow) driver).GetTables(connectionString, flowId);

                DBTableInfo[] tables = driver.GetTables(connectionString);
                if (tables == null)
                {
                    tables = new DBTableInfo[]
                    {
                    };
                }
                log.Debug($"Completed GetAllTableInfo. It  took: {DateUtilities.Now().Subtract(dt)}");
                return tables;
            }
        }

        /// <summary>
        /// Mirror of GetAllTableInfo for views: the same flow-or-driver choice, and the same
        /// null-to-empty rule on the driver path only.
        /// </summary>
        public static DBTableInfo[] GetAllViewInfo(DataBaseTypeEnum type, string connectionString, string flowId, string databaseFolderId = null)
        {
            if (connectionString == null)
            {
                throw new ArgumentNullException("connectionString");
            }
            DateTime dt = DateUtilities.Now();
            log.Debug("Start GetAllViewInfo");
            using (IORMDatabaseInterface driver = GetDriver(type, connectionString, databaseFolderId))
            {
                IDatabaseMetadataFromFlow fromFlowDriver = driver as IDatabaseMetadataFromFlow;
                if (fromFlowDriver != null && flowId != null)
                    return ((IDatabaseMetadataFromFlow)driver).GetViews(connectionString, flowId);

                DBTableInfo[] views = driver.GetViews(connectionString);
                if (views == null)
                {
                    views = new DBTableInfo[]
                    {
                    };
                }
                log.Debug($"Completed GetAllViewInfo. It  took: {DateUtilities.Now().Subtract(dt)}");
                return views;
            }
        }

        /// <summary>
        /// Neither path here replaces a null result with an empty array; whatever the driver
        /// returns, null included, goes straight to the caller.
        /// </summary>
        public static DBFullTableInfo[] GetAllFullTableInfo(DataBaseTypeEnum type, string connectionString, string flowId, string databaseFolderId = null)
        {
            if (connectionString == null)
            {
                throw new ArgumentNullException("connectionString");
            }
            DateTime dt = DateUtilities.Now();
            log.Debug("Start GetAllFullTableInfo");
            using (IORMDatabaseInterface driver = GetDriver(type, connectionString, databaseFolderId))
            {
                IDatabaseMetadataFromFlow fromFlowDriver = driver as IDatabaseMetadataFromFlow;
                if (fromFlowDriver != null && flowId != null)
                    return ((IDatabaseMetadataFromFlow)driver).GetTableInfos(connectionString, flowId);

                DBFullTableInfo[] tables = driver.GetTableInfos(connectionString);
                log.Debug($"Completed GetAllFullTableInfo. It  took: {DateUtilities.Now().Subtract(dt)}");
                return tables;
            }
        }

        /// <summary>
        /// Same flow-or-driver choice as GetAllFullTableInfo, applied to views, and the result is
        /// likewise passed through unchanged.
        /// </summary>
        public static DBFullTableInfo[] GetAllFullViewInfo(DataBaseTypeEnum type, string connectionString, string flowId, string databaseFolderId = null)
        {
            if (connectionString == null)
            {
                throw new ArgumentNullException("connectionString");
            }
            DateTime dt = DateUtilities.Now();
            log.Debug("Start GetAllFullViewInfo");
            using (IORMDatabaseInterface driver = GetDriver(type, connectionString, databaseFolderId))
            {
                IDatabaseMetadataFromFlow fromFlowDriver = driver as IDatabaseMetadataFromFlow;
                if (fromFlowDriver != null && flowId != null)
                    return ((IDatabaseMetadataFromFlow)driver).GetViewInfos(connectionString, flowId);

                DBFullTableInfo[] views = driver.GetViewInfos(connectionString);
                log.Debug($"Completed GetAllFullViewInfo. It  took: {DateUtilities.Now().Subtract(dt)}");
                return views;
            }
        }

        /// <summary>
        /// Counts rows by building a SimpleSelectStatement for the table and schema and letting
        /// ExternalDatabaseServer run it as a count query. schemaName may be null or empty, because
        /// only connectionString and tableName are checked.
        /// </summary>
        public static long GetTableCount(DataBaseTypeEnum type, string connectionString, string tableName, string schemaName, string databaseFolderId = null)
        {
            if (string.IsNullOrEmpty(connectionString))
            {
                throw new ArgumentNullException("connectionString");
            }
            if (string.IsNullOrEmpty(tableName))
            {
                throw new ArgumentNullException("tableName");
            }
            DateTime dt = DateUtilities.Now();
            log.Debug("Start GetTableCount");
            using (IORMDatabaseInterface driver = GetDriver(type, connectionString, databaseFolderId))
            {
                ExternalDatabaseServer dbServer = new ExternalDatabaseServer(driver, connectionString);
                SimpleSelectStatement s = new SimpleSelectStatement(tableName, schemaName);
                var count = dbServer.RunQueryForCount(s);
                log.Debug($"Completed GetTableCount. It  took: {DateUtilities.Now().Subtract(dt)}");
                return count;
            }
        }


        /// <summary>
        /// Plain driver listing: there is no flow branch, no timing log and no null replacement.
        /// </summary>
        public static DBProcedureInfo[] GetAllProcedureInfo(DataBaseTypeEnum type, string connectionString, string databaseFolderId = null)
        {
            if (connectionString == null)
            {
                throw new ArgumentNullException("connectionString");
            }
            using (IORMDatabaseInterface driver = GetDriver(type, connectionString, databaseFolderId))
            {
                DBProcedureInfo[] procedures = driver.GetProcedures(connectionString);
                return procedures;
            }
        }

        /// <summary>
        /// Parameter order differs from the metadata methods above: databaseFolderId is required,
        /// and flowId is the optional last argument.
        /// </summary>
        public static DBFullProcedureInfo[] GetAllFullProcedureInfo(DataBaseTypeEnum type, string connectionString, string databaseFolderId , string flowId = null)
        {
            if (connectionString == null)
            {
                throw new ArgumentNullException("connectionString");
            }
            using (IORMDatabaseInterface driver = GetDriver(type, connectionString, databaseFolderId))
            {
                IDatabaseMetadataFromFlow fromFlowDriver = driver as IDatabaseMetadataFromFlow;

                if (fromFlowDriver != null && flowId != null)
                    return fromFlowDriver.GetFullProcedures(connectionString, flowId);

                // On the driver path this costs one GetProcedures call, plus one GetParameters
                // call for each procedure returned.
                DBProcedureInfo[] procedures = driver.GetProcedures(connectionString);

                // When ArrayUtilities.IsEmpty reports the list empty, an empty array is returned
                // without any parameter lookups.
                if (ArrayUtilities.IsEmpty(procedures))
                    return new DBFullProcedureInfo[0];

                List<DBFullProcedureInfo> fullProcedures = new List<DBFullProcedureInfo>();

                foreach (DBProcedureInfo procedure in procedures)
                {
                    // Parameters are looked up by SpecificName when it is set and by ProcedureName
                    // otherwise, and a null parameter list becomes an empty array. For example, a
                    // procedure with an empty SpecificName and ProcedureName Load is queried as
                    // Load.
                    fullProcedures.Add(new DBFullProcedureInfo(procedure.DatabaseName, procedure.SchemaName,
                        procedure.ProcedureName, procedure.SpecificName, driver.GetParameters(connectionString,
                            string.IsNullOrEmpty(procedure.SpecificName) ? procedure.ProcedureName : procedure.SpecificName,
                            procedure.SchemaName) ?? new DBParameterInfo[0]));
                }

                return fullProcedures.ToArray();
            }
        }

        /// <summary>
        /// Fetches the full procedure list and looks for an exact match on both name and schema;
        /// the flow lookup is never used here. String == is ordinal and case-sensitive, so dbo does
        /// not match DBO, and a null schemaName matches only procedures whose SchemaName is null.
        /// </summary>
        public static bool DoesProcedureExit(DataBaseTypeEnum type, string connectionString, string procedureName, string schemaName, string databaseFolderId = null)
        {
            if (String.IsNullOrEmpty(connectionString))
            {
                throw new ArgumentNullException("connectionString");
            }
            if (String.IsNullOrEmpty(procedureName))
            {
                throw new ArgumentNullException("procedureName");
            }
            using (IORMDatabaseInterface driver = GetDriver(type, connectionString, databaseFolderId))
            {
                DBProcedureInfo[] procedures = driver.GetProcedures(connectionString);
                if (ArrayUtilities.IsEmpty(procedures))
                    return false;

                return !ArrayUtilities.IsEmpty(procedures.Where(p => p.ProcedureName == procedureName && p.SchemaName == schemaName).ToArray());
            }
        }


        /// <summary>
        /// The object must exist as a table or a view in the schema before its columns are read,
        /// otherwise a LoggedException is thrown. The existence check and the column read both go
        /// through the same source, flow or driver.
        /// </summary>
        public static DBColumnInfo[] GetAllTableColumns(DataBaseTypeEnum type, string connectionString, string tableName, string schemaName, string flowId, string databaseFolderId = null)
        {
            if (String.IsNullOrEmpty(connectionString))
            {
                throw new ArgumentNullException("connectionString");
            }
            if (String.IsNullOrEmpty(tableName))
            {
                throw new ArgumentNullException("tableName");
            }
            DateTime dt = DateUtilities.Now();
            log.Debug("Start GetAllTableColumns tableName ={0}, schemaName= {1}", tableName, schemaName);
            DBColumnInfo[] cols;
            using (IORMDatabaseInterface driver = GetDriver(type, connectionString, databaseFolderId))
            {
                IDatabaseMetadataFromFlow fromFlowDriver = driver as IDatabaseMetadataFromFlow;
                if (fromFlowDriver != null && flowId != null)
                {
                    if(!fromFlowDriver.DoesTableExistInSchema(connectionString, tableName, schemaName, flowId) && !fromFlowDriver.DoesViewExistInSchema(connectionString, tableName, schemaName, flowId))
                        throw new LoggedException(string.Format("Object {0} does not exist in database schema {1}.", tableName, schemaName));

                    cols = fromFlowDriver.GetColumnInfos(connectionString, tableName, schemaName, flowId);
                }
                else
                {
                    if (!driver.DoesTableExistInSchema(connectionString, tableName, schemaName) && !driver.DoesViewExistInSchema(connectionString, tableName, schemaName))
                        throw new LoggedException(string.Format("Object {0} does not exist in database schema {1}.", tableName, schemaName));

                    cols = driver.GetColumnInfos(connectionString, tableName, schemaName);
                }
            }
            // Logged after the using block, so the elapsed time includes driver disposal; cols is
            // a plain array and stays usable after the driver is gone.
            log.Debug($"Completed GetAllTableColumns tableName ={tableName}, schemaName= {schemaName}. It  took: {DateUtilities.Now().Subtract(dt)}");
            return cols;
        }
        /// <summary>
        /// Same flow-or-driver choice as the listings above; only the driver path logs its elapsed
        /// time.
        /// </summary>
        public static string[] GetAllKeyFieldNames(DataBaseTypeEnum type, string connectionString, string tableName, string schemaName, string flowId, string databaseFolderId = null)
        {
            if (String.IsNullOrEmpty(connectionString))
            {
                throw new ArgumentNullException("connectionString");
            }
            if (String.IsNullOrEmpty(tableName))
            {
                throw new ArgumentNullException("tableName");
            }

            DateTime dt = DateUtilities.Now();
            log.Debug("Start GetAllKeyFieldNames tableName ={0}, schemaName= {1}", tableName, schemaName);
            using (IORMDatabaseInterface driver = GetDriver(type, connectionString, databaseFolderId))
            {
                IDatabaseMetadataFromFlow fromFlowDriver = driver as IDatabaseMetadataFromFlow;
                if (fromFlowDriver != null && flowId != null)
                        return fromFlowDriver.GetPrimaryKeys(connectionString, tableName, schemaName, flowId);

                string[] primaryKeys = driver.GetPrimaryKeys(connectionString, tableName, schemaName);
                log.Debug($"Completed GetAllKeyFieldNames. tableName ={tableName}, schemaName= {schemaName}. It  took: {DateUtilities.Now().Subtract(dt)}");
                return primaryKeys;
            }
        }

        /// <summary>
        /// databaseFolderId is positional here and flowId is optional, the same order as in
        /// GetAllFullProcedureInfo.
        /// </summary>
        public static string GetIdentityColumn(DataBaseTypeEnum type, string connectionString, string tableName, string schemaName, string databaseFolderId, string flowId = null)
        {
            if (String.IsNullOrEmpty(connectionString))
            {
                throw new ArgumentNullException("connectionString");
            }
            if (String.IsNullOrEmpty(tableName))
            {
                throw new ArgumentNullException("tableName");
            }
            DateTime dt = DateUtilities.Now();
            log.Debug("Start GetIdentityColumn tableName = {0}, schemaName = {1}", tableName, schemaName);
            using (IORMDatabaseInterface driver = GetDriver(type, connectionString, databaseFolderId))
            {
                // Checked before the flow branch, so a driver without identity support yields an
                // empty string on both paths.
                if (!driver.DoesSupportIdentityColumn)
                {
                    return String.Empty;
                }

                IDatabaseMetadataFromFlow fromFlowDriver = driver as IDatabaseMetadataFromFlow;
                if (fromFlowDriver != null && flowId != null)
                    return fromFlowDriver.GetIdentityColumn(connectionString, tableName, schemaName, flowId);

                string identityColumn = driver.GetIdentityColumn(connectionString, tableName, schemaName);
                log.Debug($"Completed GetIdentityColumn. tableName ={tableName}, schemaName= {schemaName}. It  took: {DateUtilities.Now().Subtract(dt)}");
                return identityColumn;
            }
        }


        /// <summary>
        /// Builds an ExternalDatabaseServer over a new driver and delegates to the overload below;
        /// the driver is disposed after that overload has committed or rolled back.
        /// </summary>
        public static object InsertAndReturnIdentity(DataBaseTypeEnum type, string connectionString, NoReturnSqlStatement insertQuery, SqlStatementCommand getIdentityCommand, string databaseFolderId = null)
        {
            using (IORMDatabaseInterface driver = GetDriver(type, connectionString, databaseFolderId))
            {
                IDatabaseServer dbInterface = new ExternalDatabaseServer(driver, connectionString);
                return InsertAndReturnIdentity(dbInterface, driver, insertQuery, getIdentityCommand, databaseFolderId);
            }
        }

        /// <summary>
        /// Runs the insert and the identity query inside one ReadCommitted transaction from
        /// StartTransaction, then commits and returns the identity as a long. The same transaction
        /// name is passed to StartTransaction, Commit and Rollback.
        /// </summary>
        public static object InsertAndReturnIdentity(IDatabaseServer server, IORMDatabaseInterface driver, NoReturnSqlStatement insertQuery, SqlStatementCommand getIdentityCommand, string databaseFolderId = null)
        {
            ConnectionInfo info = server.StartTransaction(IsolationLevel.ReadCommitted, "InsertAndReturnIdentity");
            try
            {
                // The insert runs before the identity command, and both use info.ReadConnection;
                // the insert also receives the transaction.
                insertQuery.Execute(info.ReadConnection, info.Transaction, driver);
                long identity = 0;
                using (IDataReader reader = getIdentityCommand.GetQueryResult(info.ReadConnection, driver))
                {
                    DataSet ds = new DataSet();
                    ds.Load(reader, LoadOption.OverwriteChanges, new string[1]);
                    // Only the first row of the first table is read; if there are no rows, the
                    // identity stays 0.
                    if (ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                    {
                        DataRow row = ds.Tables[0].Rows[0];
                        // Reads the LastValue column. DBNull gives 0, and any other value goes
                        // through Convert.ChangeType, so a decimal 42 or an int 42 both become
                        // 42L.
                        identity = (row["LastValue"] == DBNull.Value) ? 0 : ((long)Convert.ChangeType(row["LastValue"], typeof(long)));
                    }
                }
                server.Commit("InsertAndReturnIdentity");
                return identity;
            }
            catch (Exception exception)
            {
                // Any failure, including one thrown by Commit, leads to a rollback and is rethrown
                // as a LoggedException that holds the original exception as its inner exception.
                // The message leaves out the SQL, which is written to the log only when ORM debug
                // logging is enabled.
                string message = "Error running update query: " + exception.Message + ". See Debug log for full query.";
                if (LogConstants.ORM.IsDebugEnabled)
                {
                    LogConstants.ORM.Debug(insertQuery.GetSql(driver));
                }
                server.Rollback("InsertAndReturnIdentity");
                throw new LoggedException(message, exception);
            }
        }

        /// <summary>
        /// Uses the same transaction pattern as InsertAndReturnIdentity, but FillResult both runs
        /// the statement and returns the identity row, so there is no separate insert step.
        /// </summary>
        public static long RunInsertAndGetIdentityStatement(IDatabaseServer server, IORMDatabaseInterface driver, InsertAndGetIdentityStatement statement)
        {
            ConnectionInfo info = server.StartTransaction(IsolationLevel.ReadCommitted, "InsertAndReturnIdentity");
            try
            {
                long identity = 0;
                DataSet ds = statement.FillResult(info.ReadConnection, driver);
                if (ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                {
                    DataRow row = ds.Tables[0].Rows[0];
                    identity = (row["LastValue"] == DBNull.Value) ? 0 : ((long)Convert.ChangeType(row["LastValue"], typeof(long)));
                }
                server.Commit("InsertAndReturnIdentity");
                return identity;
            }
            catch (Exception exception)
            {
                string message = "Error running update query: " + exception.Message + ". See Debug log for full query.";
                if (LogConstants.ORM.IsDebugEnabled)
                {
                    LogConstants.ORM.Debug(statement.GetSql(driver));
                }
                server.Rollback("InsertAndReturnIdentity");
                throw new LoggedException(message, exception);
            }
        }

        /// <summary>
        /// Convenience overload with no parameters and a null command timeout.
        /// </summary>
        public static long ExecuteNonQuery(DataBaseTypeEnum type, string connectionString, string query, string databaseFolderId)
        {
            return ExecuteNonQuery(type, connectionString, query, new DataPair[0], databaseFolderId);
        }

        /// <summary>
        /// Returns what RunUpdateQuery reports for the built command; a null commandTimeout is
        /// passed through unchanged.
        /// </summary>
        public static long ExecuteNonQuery(DataBaseTypeEnum type, string connectionString, string query, DataPair[] parameters, string databaseFolderId, int? commandTimeout = null)
        {
            if (String.IsNullOrEmpty(connectionString))
            {
                throw new ArgumentNullException("connectionString");
            }
            if (String.IsNullOrEmpty(query))
            {
                throw new ArgumentNullException("query");
            }
            using (IORMDatabaseInterface driver = GetDriver(type, connectionString, databaseFolderId))
            {
                ExternalDatabaseServer dbServer = new ExternalDatabaseServer(driver, connectionString);
                CommandParam[] commandParameters = new CommandParam[0];
                if (parameters != null && parameters.Length > 0)
                {
                    // Each DataPair becomes a CommandParam whose type name is the runtime type of
                    // OutputValue, or an empty string when that value is null. For example, "abc"
                    // gives System.String and gets a string converter, while 5 gives System.Int32
                    // and null gives an empty name, and both get an untyped parameter. This
                    // four-argument call binds to the CreateParameter overload without maxSize,
                    // because C# prefers candidates that need no default arguments.
                    commandParameters = parameters.Select(p => CreateParameter(driver, p.Name, p.OutputValue != null ? p.OutputValue.GetType().FullName : "", p.OutputValue)).ToArray();
                }
                
                var sqlCommand = new SqlCommandWithParams(query, commandParameters) { CommandTimeout = commandTimeout};
                return dbServer.RunUpdateQuery(sqlCommand);
            }
        }

        /// <summary>
        /// Maps parameters the same way as ExecuteNonQuery, but runs the query through
        /// RunQueryForCount and returns that count.
        /// </summary>
        public static long GetQueryCount(DataBaseTypeEnum type, string connectionString, string query, DataPair[] parameters, string databaseFolderId, int? commandTimeout = null)
        {
            if (String.IsNullOrEmpty(connectionString))
            {
                throw new ArgumentNullException("connectionString");
            }
            if (String.IsNullOrEmpty(query))
            {
                throw new ArgumentNullException("query");
            }
            using (IORMDatabaseInterface driver = GetDriver(type, connectionString, databaseFolderId))
            {
                ExternalDatabaseServer dbServer = new ExternalDatabaseServer(driver, connectionString);
                CommandParam[] commandParameters = new CommandParam[0];
                if (parameters != null && parameters.Length > 0)
                {
                    commandParameters = parameters.Select(p => CreateParameter(driver, p.Name, p.OutputValue != null ? p.OutputValue.GetType().FullName : "", p.OutputValue)).ToArray();
                }
                var queryStatement = new SqlQueryWithParams(query, commandParameters) { CommandTimeout = commandTimeout};
                return dbServer.RunQueryForCount(queryStatement);
            }
        }

            /// <summary>
            /// Row capping through MaxResultSetSize applies only when limit is positive; null, 0 or
            /// a negative limit means no cap. The DataSet is converted after the driver is
            /// disposed, which works because the DataSet holds its rows in memory. The result is
            /// null if the query produced no table.
            /// </summary>
            public static QueryPreview ExecuteWithResults(DataBaseTypeEnum type, string connectionString, string query, DataPair[] parameters, int? limit, string databaseFolderId, int? commandTimeout = null)
        {
            if (String.IsNullOrEmpty(connectionString))
            {
                throw new ArgumentNullException("connectionString");
            }
            if (String.IsNullOrEmpty(query))
            {
                throw new ArgumentNullException("query");
            }
            DataSet ds = null;

            using (IORMDatabaseInterface driver = GetDriver(type, connectionString, databaseFolderId))
            {
                ExternalDatabaseServer dbServer = new ExternalDatabaseServer(driver, connectionString);
                CommandParam[] commandParameters = new CommandParam[0];
                if (parameters != null && parameters.Length > 0)
                {
                    commandParameters = parameters.Select(p => CreateParameter(driver, p.Name, p.OutputValue != null ? p.OutputValue.GetType().FullName : "", p.OutputValue)).ToArray();
                }
                
                var queryStatement = new SqlQueryWithParams(query, commandParameters) { CommandTimeout = commandTimeout};

                if (limit.HasValue && limit > 0)
                {
                    queryStatement.MaxResultSetSize = limit.Value;
                }

                ds = dbServer.RunQuery(queryStatement);
            }

            return ConvertToQueryPreview(ds);
        }

        /// <summary>
        /// Only the first table is flattened, and any further result sets are dropped. Returns null
        /// when there is no table or no column collection. Otherwise each row holds one DataPair
        /// per column, in column order.
        /// </summary>
        public static QueryPreview ConvertToQueryPreview(DataSet data)
        {
            if (data == null || data.Tables == null || data.Tables.Count == 0 || data.Tables[0] == null ||
                data.Tables[0].Columns == null) return null;

            QueryPreview returnValue = new QueryPreview();
            var cols = new List<ColumnInfo>();

            foreach (DataColumn column in data.Tables[0].Columns)
            {
                var type = column.DataType;
                if (type != null)
                {
                    // Value-type columns that allow DBNull are reported as Nullable<T>. For
                    // example, an Int32 column with AllowDBNull gets a FullTypeName starting
                    // System.Nullable`1 with System.Int32 inside, while a string column stays
                    // System.String.
                    if (type.IsPrimitive || type.IsValueType)
                    {
                        if (column.AllowDBNull)
                        {
                            type = typeof(Nullable<>).MakeGenericType(type);
                        }
                    }
                }
                cols.Add(new ColumnInfo()
                {
                    ColumnName = column.ColumnName,
                    FullTypeName = type.FullName,
                    AllowNull = column.AllowDBNull
                });
            }

            returnValue.Columns = cols.ToArray();

            var rows = new List<RowInfo>();
            foreach (DataRow dataRow in data.Tables[0].Rows)
            {
                List<DataPair> rowSettings = new List<DataPair>();
                foreach (DataColumn column in data.Tables[0].Columns)
                {
                    object value;
                    // DBNull cells become plain null, so the preview's consumers never see DBNull.
                    if (dataRow[column.ColumnName] is DBNull)
                    {
                        value = null;
                    }
                    else
                    {
                        value = dataRow[column.ColumnName];
                    }
                    rowSettings.Add(new DataPair(column.ColumnName, value));
                }
                rows.Add(new RowInfo()
                {
                    Data = rowSettings.ToArray()
                });
            }
            returnValue.Rows = rows.ToArray();
            return returnValue;
        }

        /// <summary>
        /// Runs a prebuilt statement on a new driver and returns RunUpdateQuery's result; the
        /// arguments are not checked for null or empty.
        /// </summary>
        public static long RunNoReturnSqlStatement(DataBaseTypeEnum dbType, string connectionString, NoReturnSqlStatement statement, string databaseFolderId = null)
        {
            using (IORMDatabaseInterface driver = GetDriver(dbType, connectionString, databaseFolderId))
            {
                ExternalDatabaseServer dbServer = new ExternalDatabaseServer(driver, connectionString);
                return dbServer.RunUpdateQuery(statement);
            }
        }

        /// <summary>
        /// Count counterpart of RunReturnSetSQLStatement: the same statement type, run through
        /// RunQueryForCount.
        /// </summary>
        public static long RunReturnCountSQLStatement(DataBaseTypeEnum dbType, string connectionString, ReturnSetSQLStatement statement, string databaseFolderId = null)
        {
            using (IORMDatabaseInterface driver = GetDriver(dbType, connectionString, databaseFolderId))
            {
                ExternalDatabaseServer dbServer = new ExternalDatabaseServer(driver, connectionString);
                return dbServer.RunQueryForCount(statement);
            }
        }
        
        /// <summary>
        /// Unlike in ExecuteWithResults, the conversion happens inside the using block; the
        /// QueryPreview has the same shape and the same null rule.
        /// </summary>
        public static QueryPreview RunReturnSetSQLStatement(DataBaseTypeEnum dbType, string connectionString, ReturnSetSQLStatement statement, string databaseFolderId = null)
        {
            using (IORMDatabaseInterface driver = GetDriver(dbType, connectionString, databaseFolderId))
            {
                ExternalDatabaseServer dbServer = new ExternalDatabaseServer(driver, connectionString);
                return ConvertToQueryPreview(dbServer.RunQuery(statement));
            }
        }
        
        #region CommandParam helper
        /// <summary>
        /// Chooses how a string parameter is bound. Null gets no converter. A string no longer than
        /// the driver's MaxSizeOfStringParameter gets a fixed-length converter, sized to maxSize
        /// when 0 &lt; maxSize &lt;= that limit and to the limit otherwise. A longer string gets a
        /// TextFieldConverter. With a limit of 4000: length 50 with maxSize 100 gives size 100,
        /// maxSize 0 gives 4000, and length 5000 gives a text converter.
        /// </summary>
        private static BaseConverter GetStringConverterForValue(IORMDatabaseInterface driver, object value, int maxSize = 0)
        {
            if (value == null) return null;
            if ((value as string).Length <= driver.MaxSizeOfStringParameter)
            {
                FixedLengthStringFieldConverter converter = new FixedLengthStringFieldConverter(driver);
                converter.SetSize((maxSize > 0 && maxSize <= driver.MaxSizeOfStringParameter) ? maxSize : driver.MaxSizeOfStringParameter);
                return converter;
            }
            return new TextFieldConverter(driver, true);
        }

        /// <summary>
        /// An ODBC driver gets an untyped parameter whose type is inferred from the value. Other
        /// non-string types carry the DecisionsType, and strings get the length-based converter
        /// with the requested maxSize.
        /// </summary>
        public static CommandParam CreateParameter(IORMDatabaseInterface driver, string name, DecisionsType type, object value, int maxSize=0)
        {
            if (driver is ODBCDatabase) return new CommandParam(name, value);
            if (type.GetTypeName() != typeof(string).FullName)
                return new CommandParam(name, value, type);
            return new CommandParam(name, value, GetStringConverterForValue(driver, value, maxSize));
        }

        /// <summary>
        /// Unlike the DecisionsType overload, a non-string type name produces an untyped
        /// CommandParam, so only strings carry binding information.
        /// </summary>
        public static CommandParam CreateParameter(IORMDatabaseInterface driver, string name, string typeName, object value, int maxSize = 0)
        {
            if (driver is ODBCDatabase) return new CommandParam(name, value);
            if (typeName != typeof(string).FullName)
                return new CommandParam(name, value);
            return new CommandParam(name, value, GetStringConverterForValue(driver, value, maxSize));
        }
        #endregion

        /// <summary>
        /// A four-argument call with a DecisionsType binds here rather than to the maxSize
        /// overload; the outcome is the same as that overload called with maxSize 0.
        /// </summary>
        public static CommandParam CreateParameter(IORMDatabaseInterface driver, string name, DecisionsType type, object value)
        {
            //if driver is ODBC driver -> don't provide type for the parameter -> type will be inferred from the value
            if (driver is ODBCDatabase)
            {
                return new CommandParam(name, value);
            }

            //String converter is required when value has size > of MaxSizeOfStringParameter for the driver
            if (type.GetTypeName() == typeof(string).FullName)
                return new CommandParam(name, value, GetStringConverterForValue(driver, value));
            return new CommandParam(name, value, type);
        }

        /// <summary>
        /// This is the overload that the four-argument calls in the query methods reach; it behaves
        /// like the maxSize overload with maxSize 0.
        /// </summary>
        public static CommandParam CreateParameter(IORMDatabaseInterface driver, string name, string typeName, object value)
        {
            //if driver is ODBC driver -> don't provide type for the parameter -> type will be inferred from the value
            if (driver is ODBCDatabase)
            {
                return new CommandParam(name, value);
            }

            //String converter is required when value has size > of MaxSizeOfStringParameter for the driver
            if (typeName == typeof(string).FullName)
                return new CommandParam(name, value, GetStringConverterForValue(driver, value));

            return new CommandParam(name, value);
        }

        /// <summary>
        /// Applies the same length rule as the maxSize version, but always sizes the fixed-length
        /// converter to the driver's full MaxSizeOfStringParameter.
        /// </summary>
        private static BaseConverter GetStringConverterForValue(IORMDatabaseInterface driver, object value)
        {
            if (value == null)
                return null;
            string stringValue = value as string;
            if (stringValue.Length <= driver.MaxSizeOfStringParameter)
            {
                var fixedLengthStringConverter = new FixedLengthStringFieldConverter(driver);
                fixedLengthStringConverter.SetSize(driver.MaxSizeOfStringParameter);
                return fixedLengthStringConverter;
            }
            else
                return new TextFieldConverter(driver, true);
        }
    }
}
