/*
 * Provides the shared base for the ORM's database drivers. Each concrete driver supplies the
 * engine types, the script storage and the engine-specific abstract members. This base runs the
 * metadata queries, the schema synchronization and the maintenance commands. Most database calls
 * go through GetDatabase, which keeps one opened connection per connection string in a time-bound
 * cache. That cache is held per thread and shared by every driver instance on the thread.
 * CheckTableStructure drives synchronization: it renames or creates the table, then
 * AlterTableByStructure renames, alters, backs up and recreates columns, and reconciles indexes
 * with the records kept through OrmTableIndex.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using TorveNor.Data.DataTypes;
using TorveNor.ServiceLayer;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;

namespace TorveNor.Data.ORMapper.DatabaseDrivers
{
    /// <summary>
    /// Disposal releases the connections cached for the calling thread. The cache is static, so
    /// disposing one driver instance also disposes entries opened by other driver instances on the
    /// same thread.
    /// </summary>
    public abstract class AbstractDatabaseInterface : IORMDatabaseInterface, IDisposable, IThreadDisposable
    {
        /// <summary>
        /// Names rejected by ValidateIdentifier. The check uses the default case-sensitive
        /// comparison, so only these exact lowercase spellings are rejected; Master, for example,
        /// passes.
        /// </summary>
        public static readonly string[] SYSTEM_DATA_BASES_NAMES = new string[] { "system", "master", "model", "msdb", "tempdb" };

        /// <summary>
        /// Null when the parameterless constructor is used. When set, CreateConnection returns
        /// connections that can switch connection strings and report the switch.
        /// </summary>
        private readonly IConnectionStringHolder _connectionStringHolder;
        private Log log = new Log("Database");

        /// <summary>
        /// Passed as the path argument to DBConnectionFileLoggin for every connection that
        /// GetDatabase opens.
        /// </summary>
        private static string FileLogginPath = "Database Alter Scripts";
        private static string FileFailoverConnectionInfoPath = "Failover Connection Info";

        /// <summary>
        /// One cache per thread, keyed by connection string. It is static, so all driver instances
        /// on a thread share it; the Servers property creates it on first use.
        /// </summary>
        private static ThreadVariable<TimeBoundCache<string, ServerInfo>> servers = new ThreadVariable<TimeBoundCache<string, ServerInfo>>("ServerConnection");

        public abstract DataBaseTypeEnum DatabaseType { get; }
        public abstract Type ConnectionType { get; }
        public abstract Type CommandType { get; }
        public abstract Type ParameterType { get; }
        public abstract Type ReaderType { get; }
        public abstract Type EnumDbType { get; }

        public abstract DbConnectionStringBuilder CreateConnectionStringBuilder();

        /// <summary>
        /// The maintenance methods below use only the database name from this split; the
        /// server-level string is ignored there.
        /// </summary>
        public abstract void ParseConnectionString(string connectionString, out string dbName, out string serverConnectionString);
        public abstract ConnectionStringInfo GetConnectionStringInfo(string connectionString);
        public abstract string CreateConnectionString(Dictionary<string, object> parameters);

        public abstract IDataAdapter CreateAdapter();
        public abstract IDataAdapter CreateAdapter(IDbCommand cmd);
        public abstract IORMFieldConverter GetMappingConverter(Type t);
        public abstract ITypeMatching GetTypeMatching(DataBaseFieldType type);
        /// <summary>
        /// The string overload of GetMappingConverter depends on this mapping from an engine type
        /// name to a .NET type.
        /// </summary>
        public abstract Type ConvertDBTypeToNetType(string dbTypeName);

        public abstract string[] GetAvailableDBTypes();
        /// <summary>
        /// AlterTableByStructure calls this with both names already lowercased, and only when they
        /// differ textually. Returning true suppresses an alter for that type difference.
        /// </summary>
        public abstract bool DBTypesAreSynonim(string type1, string type2);

        /// <summary>
        /// Upper bound used by ValidateIdentifier and by GetSafeNameIdentifier when it shortens
        /// generated names.
        /// </summary>
        public abstract int MaxLengthIndetifier { get; }
        public abstract int MaxSizeOfStringParameter { get; }
        public abstract string GetSelectStatement(SelectStatementDefinition selectDefinition);

        public abstract string[] CommandDelimiters { get; }

        /// <summary>
        /// Supplies almost all SQL run by this class. For the maintenance methods, a blank script
        /// means the engine has no such command, and the calling method throws
        /// NotImplementedException.
        /// </summary>
        public abstract IScriptStorage ScriptStorage { get; }

        /// <summary>
        /// Without a holder, CreateConnection returns plain logged connections and no
        /// connection-string change is tracked.
        /// </summary>
        public AbstractDatabaseInterface() { }
        
        public AbstractDatabaseInterface(IConnectionStringHolder connectionStringHolder)
        {
            _connectionStringHolder = connectionStringHolder;
        }

        /// <summary>
        /// Instantiates ConnectionType through its parameterless constructor and wraps it in
        /// DBConnectionLoggin. With a holder it adds a DoubleConnectionStringConnection layer. That
        /// layer's StringConnectionChanged event evicts the old string's entry from the thread
        /// cache.
        /// </summary>
        public virtual IDbConnection CreateConnection()
        {
            if (_connectionStringHolder != null)
            {
                DoubleConnectionStringConnection connection = new DoubleConnectionStringConnection(new DBConnectionLoggin((IDbConnection)Activator.CreateInstance(ConnectionType)), _connectionStringHolder);
                connection.StringConnectionChanged += OnStringConnectionChanged;
                return connection;
            }
            return new DBConnectionLoggin((IDbConnection)Activator.CreateInstance(ConnectionType));
        }

        /// <summary>
        /// Goes through the parameterless overload so the same wrapping and event hookup apply. It
        /// only sets the string; the connection is returned unopened.
        /// </summary>
        public virtual IDbConnection CreateConnection(string connectionString)
        {
            IDbConnection connection = CreateConnection();
            connection.ConnectionString = connectionString;
            return connection;
        }

        public abstract void SetupParameterType(IDataParameter parameter, DataBaseFieldType fieldType, byte? precision, byte? scale, int? size, bool isNullable);
        public abstract object GetParameterValue(IDataParameter parameter);

        /// <summary>
        /// Any exception from GetConnectionStringInfo becomes a false result with connectionInfo
        /// left null. The error message is logged only at debug level.
        /// </summary>
        public bool TryGetConnectionStringInfo(string connectionString, out ConnectionStringInfo connectionInfo)
        {
            connectionInfo = null;
            try
            {
                connectionInfo = this.GetConnectionStringInfo(connectionString);
                return true;
            }
            catch (Exception ex)
            {
                log.Debug("Connection string could not be parsed due to an error: {0}", ex.Message);
                return false;
            }
        }

        #region IORMDatabaseInterface Members
        public abstract string[] GetTemplateConnectionStrings();

        public abstract DBParameterInfo[] GetParameters(string connectionString,string procedureName, string schemaName);

        public abstract Dictionary<string, string> GetColumnsWithType(string connectionString, string tableName, string schemaName);

        public abstract Dictionary<DBTableInfo, Dictionary<string, string>> GetAllColumnsWithType(string connectionString);

        public abstract DBColumnInfo[] GetColumnInfos(string connectionString, string tableName, string schemaName);

        public abstract DBFullTableInfo[] GetTableInfos(string connectionString);

        public abstract DBFullTableInfo[] GetViewInfos(string connectionString);

        /// <summary>
        /// Chains ConvertDBTypeToNetType into the Type overload, so the converter chosen is the one
        /// for whatever .NET type the driver maps the name to.
        /// </summary>
        public virtual IORMFieldConverter GetMappingConverter(string t)
        {
            return GetMappingConverter(ConvertDBTypeToNetType(t));
        }

        /// <summary>
        /// Returns a new GeneralFieldOperations on every call, whatever the field type.
        /// </summary>
        public virtual IFieldConditionOperations GetFieldOperations(DataBaseFieldType type)
        {
            return new GeneralFieldOperations();
        }

        /// <summary>
        /// The table must exist before AlterTableByStructure runs, and CreateView runs last so the
        /// view is built over the final table. A missing table is first looked for under
        /// RenamedFromName. If found it is renamed and then altered; otherwise the table is created
        /// fresh.
        /// </summary>
        public virtual void CheckTableStructure(string connectionString, TableStructure t, bool fix)
        {
            // Registers the structure with CheckTypesLogger before any database work, so it is
            // recorded even if a later step throws.
            CheckTypesLogger.AddToCheckTypeDictionary(t);
            if (!DoesTableExist(connectionString, t.TableName))
            {
                bool wasRenamedFromOldStructure = TryRenameTable(connectionString, t);
                if (!wasRenamedFromOldStructure)
                    CreateTableByStructure(connectionString, t);
                else
                    AlterTableByStructure(connectionString, t);
            }
            else
            {
                AlterTableByStructure(connectionString, t);
            }

            CreateView(connectionString, t);
        }

        /// <summary>
        /// Returns false, changing nothing, unless RenamedFromName is set and a table of that name
        /// exists. In that case its triggers are dropped, it is renamed, and AlterView is called
        /// when a view is defined.
        /// </summary>
        protected virtual bool TryRenameTable(string connectionString, TableStructure t)
        {
            if (string.IsNullOrEmpty(t.RenamedFromName)) 
                return false;
            
            bool oldTableExists = DoesTableExist(connectionString, t.RenamedFromName);
            if (!oldTableExists) 
                return false;
            
            // Drops every trigger the script storage lists for the old table, looked up with an
            // empty schema name, before the rename runs.
            DeleteTableTriggers(connectionString, "", t.RenamedFromName);

            RenameTable(connectionString, t.RenamedFromName, t.TableName);
            
            //recreate view.
            if (!string.IsNullOrEmpty(t.ViewName))
                AlterView(connectionString, t);
            
            return true;
        }

        /// <summary>
        /// rename table
        /// </summary>
        /// <param name="connectionString">connection String</param>
        /// <param name="oldName">name of table</param>
        /// <param name="newName">new name of table</param>
        protected virtual void RenameTable(string connectionString, string oldName, string newName)
        {
            using (ServerInfo server = GetDatabase(connectionString))
            {
                server.ExecuteNonQuery(ScriptStorage.GetRenameTable("", oldName, newName), -1);
            }
        }

        /// <summary>
        /// rename column
        /// </summary>
        /// <param name="connectionString">connection String</param>
        /// <param name="tableName">table name</param>
        /// <param name="oldName">name of column</param>
        /// <param name="field">new edition of column</param>
        protected virtual void RenameColumn(string connectionString, string tableName, string oldName,
            TableStructure.TableFieldStructure field)
        {
            using (ServerInfo server = GetDatabase(connectionString))
            {
                server.ExecuteNonQuery(ScriptStorage.GetRenameField(tableName, oldName, field), -1);
            }
        }

        /// <summary>
        /// Does nothing when ViewName is empty or a view of that name already exists, so an
        /// existing view is never recreated here. The text is built directly: ViewName v_Orders
        /// over TableName Orders gives create view v_Orders as select * from Orders.
        /// </summary>
        protected virtual void CreateView(string connectionString, TableStructure t)
        {
            if (string.IsNullOrEmpty(t.ViewName) || DoesViewExist(connectionString, t.ViewName))
                return;

            using (var server = GetDatabase(connectionString))
            {
                server.ExecuteNonQuery(string.Format("create view {0} as select * from {1}", t.ViewName, t.TableName), -1);
            }
        }

        protected virtual void AlterView(string connectionString, TableStructure t)
        { }

    #region Quote
        /// <summary>
        /// Represent a Table Open Quote
        /// </summary>
        public virtual string TableOpenQuote { get {return  "\"";}}

        /// <summary>
        /// Represent a Table Close Quote
        /// </summary>
        public virtual string TableCloseQuote { get { return "\""; } }

        /// <summary>
        /// Represent a Field Open Quote
        /// </summary>
        public virtual string FieldOpenQuote { get { return "\""; } }

        /// <summary>
        /// Represent a Field Close Quote
        /// </summary>
        public virtual string FieldCloseQuote { get { return "\""; } }

        /// <summary>
        /// QuotePrefix and QuoteSuffix are what the GetSafe name methods test for and add. The
        /// table and field quote properties above are separate settings.
        /// </summary>
        public virtual string QuotePrefix { get { return "\""; } }

        public virtual string QuoteSuffix { get { return "\""; } }

        /// <summary>
        /// Empty names throw. A name starting with ParameterPrefix, and any name when isQuoted is
        /// false, comes back unchanged. Otherwise the trimmed name is wrapped unless it already
        /// both starts with QuotePrefix and ends with QuoteSuffix. With the default double quotes,
        /// " Name " becomes "Name", and "Name" stays as it is.
        /// </summary>
        public virtual string GetSafeFieldName(string fieldName, bool isQuoted = false)
        {
            

            if (string.IsNullOrEmpty(fieldName)) throw new Exception("Field name cannot be empty");

            if (fieldName.StartsWith(ParameterPrefix) || !isQuoted)
                return fieldName;
            

            if (!fieldName.StartsWith(QuotePrefix) || !fieldName.EndsWith(QuoteSuffix))
                fieldName = QuotePrefix + fieldName.Trim() + QuoteSuffix;


            return fieldName;
        }

        /// <summary>
        /// Same rule as GetSafeFieldName but without the parameter-prefix exception. Callers in
        /// this class pass no isQuoted, so their names pass through unchanged.
        /// </summary>
        public virtual string GetSafeTableName(string tableName, bool isQuoted = false)
        {
            if (string.IsNullOrEmpty(tableName)) throw new Exception("Table name cannot be empty");

            if (!isQuoted)
                return tableName;

            if (!tableName.StartsWith(QuotePrefix) || !tableName.EndsWith(QuoteSuffix))
                tableName = QuotePrefix + tableName.Trim() + QuoteSuffix;


            return tableName;
        }

        /// <summary>
        /// Adds the table part and a dot only when a table name is given. Orders and Id with both
        /// flags set give "Orders"."Id"; an empty table name gives just the field part.
        /// </summary>
        public virtual string GetSafeFieldName(string tableName, string fieldName, bool isTableQuoted = false, bool isFieldQueted = false)
        {
            var sb = new StringBuilder();
            if (!string.IsNullOrEmpty(tableName))
                sb.Append(GetSafeTableName(tableName, isTableQuoted)).Append(".");
            sb.Append(GetSafeFieldName(fieldName, isFieldQueted));

            return sb.ToString();
        }

        #endregion

        /// <summary>
        /// Returns an error message, or null when the identifier is acceptable. The checks run in
        /// order: empty, then length against MaxLengthIndetifier, then the system database names.
        /// </summary>
        public virtual string ValidateIdentifier(string identifier)
        {
            if (string.IsNullOrEmpty(identifier)) return "Identifier is not specified";
            if (identifier.Length > MaxLengthIndetifier) return "Identifier exceeds the maximum lentgh";
            if (SYSTEM_DATA_BASES_NAMES.Contains(identifier)) return "'" + identifier + "' is not a valid identifier";
            return null;
        }

        /// <summary>
        /// AS for Sql Server and blank space for oracle
        /// </summary>
        public virtual string AliasTableDelimiter { get { return " AS "; } }

        public virtual bool DoesSupportDistinct { get { return true; } }

        public virtual bool DoesSupportOrderByInSubqueryWithoutLimitRows { get { return true; } }

        public virtual bool DoesSupportIdentityColumn { get { return true; } }
        

        public virtual bool DoesSupportReadUncommited { get { return false; } }
        
        public virtual bool DoesSupportTableHint { get { return false; } }
        
        public virtual bool DoesSuportOutputParameterAndDataSet { get { return true; } }

        /// <summary>
        /// GetSafeFieldName treats a name starting with this prefix as a parameter and never quotes
        /// it.
        /// </summary>
        public virtual string ParameterPrefix { get { return "@"; } }
        public virtual bool DoesSupportNamedParameter { get { return true; } }

        /// <summary>
        /// Adds an out cursor parameter to storage procs. This will be ignored by non-cursor-supporting databases.
        /// </summary>
        /// <param name="command"></param>
        public virtual void AddOutCursorToStorageProc(IDbCommand command)
        {
            // by default do nothing
            return;
        }

        /// <summary>
        /// Lists tables only; views are excluded.
        /// </summary>
        public virtual DBTableInfo[] GetTables(string connectionString)
        {
            DBTableInfo[] tables;

            tables = GetTables(connectionString, false);

            return tables;
        }
        /// <summary>
        /// Picks the tables-only or the tables-and-views listing, and logs the elapsed time when
        /// debug logging is on.
        /// </summary>
        public virtual DBTableInfo[] GetTables(string connectionString, bool includeViews)
        {
            DateTime timeStarted = DateUtilities.Now();

            if (log.IsDebugEnabled) log.Debug("Start Driver GetTables");

            DBTableInfo[] tables = includeViews ? GetTablesAndViews(connectionString, TablesAndViews.TablesAndViews) : GetTablesAndViews(connectionString, TablesAndViews.Tables);

            if (log.IsDebugEnabled) log.Debug(string.Format("Completed Driver GetTables. It  took: {0}", DateUtilities.Now().Subtract(timeStarted)));

            return tables;
        }

        public virtual DBTableInfo[] GetViews(string connectionString)
        {
            DateTime timeStarted = DateUtilities.Now();

            if (log.IsDebugEnabled) log.Debug("Start Driver GetViews");

            DBTableInfo[] tables = GetTablesAndViews(connectionString, TablesAndViews.Views);

            if (log.IsDebugEnabled) log.Debug(string.Format("Completed Driver GetViews. It  took: {0}", DateUtilities.Now().Subtract(timeStarted)));

            return tables;
        }

        /// <summary>
        /// Selects which ScriptStorage listing script GetTablesAndViews runs.
        /// </summary>
        private enum TablesAndViews{
            Tables,
            Views,
            TablesAndViews
        }

        /// <summary>
        /// Expects the first result table to have TABLE_NAME, TABLE_SCHEMA and TABLE_CATALOG
        /// columns. Name and schema are read as strings; a null or DBNull catalog becomes an empty
        /// string.
        /// </summary>
        private DBTableInfo[] GetTablesAndViews(string connectionString, TablesAndViews option)
        {
            DateTime timeStarted = DateUtilities.Now();

            if (log.IsDebugEnabled) log.Debug("Start Driver GetTablesAndViews");

            using (ServerInfo server = GetDatabase(connectionString))
            {
                string script;
                if (option == TablesAndViews.Tables)
                {
                    script = ScriptStorage.GetTables();
                }
                else if (option == TablesAndViews.Views)
                {
                    script = ScriptStorage.GetViews();
                }
                else
                {
                    script = ScriptStorage.GetTablesAndViews();
                }

                DataSet result = server.ExecuteWithResults(script);
                List<DBTableInfo> list = new List<DBTableInfo>();
                foreach (DataRow row in result.Tables[0].Rows)
                {
                    string table = (string)row["TABLE_NAME"];
                    string schema = (String)row["TABLE_SCHEMA"];
                    string database = row["TABLE_CATALOG"] != null && row["TABLE_CATALOG"] != DBNull.Value ? (string)row["TABLE_CATALOG"] : String.Empty;

                    list.Add(new DBTableInfo
                    {
                        DatabaseName = database,
                        SchemaName = schema,
                        TableName = table
                    });
                }

                if (log.IsDebugEnabled) log.Debug(string.Format("Completed Driver GetTablesAndViews. It  took: {0}", DateUtilities.Now().Subtract(timeStarted)));
                return list.ToArray();
            }
        }

        /// <summary>
        /// Returns COLUMN_NAME from each row of the first result table, in the order the script
        /// returns them.
        /// </summary>
        public virtual string[] GetColumns(string connectionString, string tableName, string schemaName)
        {
            DateTime timeStarted = DateUtilities.Now();

            if (log.IsDebugEnabled) log.Debug("Start Driver GetColumns. Table Name = {0}, schema Name = {1}", tableName, schemaName);

            using (ServerInfo server = GetDatabase(connectionString))
            {
                string script = ScriptStorage.GetColumns(tableName, schemaName);

                DataSet result = server.ExecuteWithResults(script);
                List<string> list = new List<string>();
                foreach (DataRow row in result.Tables[0].Rows)
                {
                    list.Add((string)row["COLUMN_NAME"]);
                }

                if (log.IsDebugEnabled) log.Debug(string.Format("Completed Driver GetColumns. Table Name = {0}, schema Name = {1}. It  took: {2}", tableName, schemaName, DateUtilities.Now().Subtract(timeStarted)));
                return list.ToArray();
            }
        }

        /// <summary>
        /// Builds one DBProcedureInfo per row. A null schema or catalog becomes an empty string,
        /// while the routine name is read as a string.
        /// </summary>
        public virtual DBProcedureInfo[] GetProcedures(string connectionString)
        {
            DateTime timeStarted = DateUtilities.Now();

            if (log.IsDebugEnabled) log.Debug("Start Driver GetProcedures");

            using (ServerInfo server = GetDatabase(connectionString))
            {
                string script = ScriptStorage.GetProcedures();

                DataSet result = server.ExecuteWithResults(script);
                List<DBProcedureInfo> list = new List<DBProcedureInfo>();
                foreach (DataRow row in result.Tables[0].Rows)
                {
                    string procedureName = (string)row["ROUTINE_NAME"];
                    string schemaName = row["ROUTINE_SCHEMA"] != null && row["ROUTINE_SCHEMA"] != DBNull.Value ? (string)row["ROUTINE_SCHEMA"] : String.Empty;
                    string database = row["ROUTINE_CATALOG"] != null && row["ROUTINE_CATALOG"] != DBNull.Value ? (string)row["ROUTINE_CATALOG"] : String.Empty;

                    var info = new DBProcedureInfo(database, schemaName, procedureName);
                    list.Add(info);
                }

                if (log.IsDebugEnabled) log.Debug(string.Format("Completed Driver GetProcedures. It  took: {0}", DateUtilities.Now().Subtract(timeStarted)));
                return list.ToArray();
            }
        }

        public virtual string[] GetPrimaryKeys(string connectionString, string tableName, string schemaName)
        {
            DateTime timeStarted = DateUtilities.Now();

            if (log.IsDebugEnabled) log.Debug("Start Driver GetPrimaryKeys. Table Name = {0}, schema Name = {1}", tableName, schemaName);

            using (ServerInfo server = GetDatabase(connectionString))
            {
                string script = ScriptStorage.GetPrimaryKeys(tableName, schemaName);

                DataSet result = server.ExecuteWithResults(script);
                List<string> list = new List<string>();
                foreach (DataRow row in result.Tables[0].Rows)
                {
                    list.Add((string) row["COLUMN_NAME"]);
                }

                if (log.IsDebugEnabled) log.Debug(string.Format("Completed Driver GetPrimaryKeys. Table Name = {0}, schema Name = {1}. It  took: {2}", tableName, schemaName, DateUtilities.Now().Subtract(timeStarted)));
                return list.ToArray();
            }
        }

        /// <summary>
        /// Collects the key columns of every table from a single script. DBTableInfoComparer
        /// decides which rows belong to the same table, and Union appends without duplicates. Rows
        /// (dbo, Orders, Id), (dbo, Orders, LineNo) and (dbo, Orders, Id) give Orders with [Id,
        /// LineNo].
        /// </summary>
        public virtual Dictionary<DBTableInfo, string[]> GetAllPrimaryKeys(string connectionString)
        {
            DateTime timeStarted = DateUtilities.Now();

            if (log.IsDebugEnabled) log.Debug("Start Driver GetAllPrimaryKeys");

            using (ServerInfo server = GetDatabase(connectionString))
            {
                string script = ScriptStorage.GetPrimaryKeys();

                DataSet result = server.ExecuteWithResults(script);
                Dictionary<DBTableInfo, string[]> dictionary = new Dictionary<DBTableInfo, string[]>(new DBTableInfoComparer());
                foreach (DataRow row in result.Tables[0].Rows)
                {
                    string table = (string)row["TABLE_NAME"];
                    string schema = (String)row["TABLE_SCHEMA"];
                    string database = row["TABLE_CATALOG"] != null && row["TABLE_CATALOG"] != DBNull.Value ? (string)row["TABLE_CATALOG"] : String.Empty;
                    string column = (string)row["COLUMN_NAME"];
                    var keyTable = new DBTableInfo
                    {
                        DatabaseName = database, 
                        SchemaName = schema, 
                        TableName = table
                    };
                    // Look for the table in the dictionary
                    if (dictionary.ContainsKey(keyTable))
                    {
                        // Append the column if found
                        dictionary[keyTable] = dictionary[keyTable].Union(new string[] {column}).ToArray();
                    }
                    else
                    {
                        // Add new table if not found
                        dictionary.Add(keyTable, new string[] {column});
                    }
                }

                if (log.IsDebugEnabled) log.Debug(string.Format("Completed Driver GetAllPrimaryKeys. It  took: {0}", DateUtilities.Now().Subtract(timeStarted)));
                return dictionary;
            }
        }

        /// <summary>
        /// Reads only the first row. No rows, or a null COLUMN_NAME, give an empty string rather
        /// than null.
        /// </summary>
        public virtual string GetIdentityColumn(string connectionString, string tableName, string schemaName)
        {
            DateTime timeStarted = DateUtilities.Now();

            if (log.IsDebugEnabled) log.Debug("Start Driver GetIdentityColumn. Table Name = {0}, schema Name = {1}", tableName, schemaName);

            using (ServerInfo server = GetDatabase(connectionString))
            {
                string script = ScriptStorage.GetIdentityColumn(tableName, schemaName);

                DataSet result = server.ExecuteWithResults(script);

                if (result.Tables[0].Rows.Count == 0) return string.Empty;
                
                DataRow row = result.Tables[0].Rows[0];

                if (row == null) return string.Empty;

                string indetityName = row["COLUMN_NAME"] != null && row["COLUMN_NAME"] != DBNull.Value ? (string) row["COLUMN_NAME"] : string.Empty;

                if (log.IsDebugEnabled) log.Debug(string.Format("Completed Driver GetIdentityColumn. Table Name = {0}, schema Name = {1}. It  took: {2}", tableName, schemaName, DateUtilities.Now().Subtract(timeStarted)));
                return indetityName;
            }
        }

        /// <summary>
        /// Returns the LastValue column of the first result row, or null when that value is null or
        /// DBNull.
        /// </summary>
        public virtual object GetLastInsertedID(string connectionString, string tableName, string schemaName)
        {
            DateTime timeStarted = DateUtilities.Now();

            if (log.IsDebugEnabled) log.Debug("Start Driver GetLastInsertedID. Table Name = {0}, schema Name = {1}", tableName, schemaName);

            using (ServerInfo server = GetDatabase(connectionString))
            {
                string script = ScriptStorage.GetLastInsertedID(tableName, schemaName);

                DataSet result = server.ExecuteWithResults(script);

                DataRow row = result.Tables[0].Rows[0];

                if (row == null || row["LastValue"] == null || row["LastValue"] == DBNull.Value) return null;

                object lastInsertedId = row["LastValue"];

                if (log.IsDebugEnabled) log.Debug(string.Format("Completed Driver GetLastInsertedID. Table Name = {0}, schema Name = {1}. It  took: {2}", tableName, schemaName, DateUtilities.Now().Subtract(timeStarted)));
                return lastInsertedId;
            }
        }

        /// <summary>
        /// Reads SCHEMA_NAME from the first row; a null value becomes an empty string.
        /// </summary>
        public virtual string GetCurrentSchema(string connectionString)
        {
            DateTime timeStarted = DateUtilities.Now();

            if (log.IsDebugEnabled) log.Debug("Start Driver GetCurrentSchema");

            using (ServerInfo server = GetDatabase(connectionString))
            {
                string script = ScriptStorage.GetCurrentShema();

                DataSet result = server.ExecuteWithResults(script);

                DataRow row = result.Tables[0].Rows[0];

                string schemaName = row["SCHEMA_NAME"] != null && row["SCHEMA_NAME"] != DBNull.Value ? (string) row["SCHEMA_NAME"] : string.Empty;

                if (log.IsDebugEnabled) log.Debug(string.Format("Completed Driver GetCurrentSchema. It  took: {0}", DateUtilities.Now().Subtract(timeStarted)));
                return schemaName;
            }
        }
        #endregion

        /// <summary>
        /// Disposes every connection cached for the calling thread, whichever driver instance
        /// opened it. The entries stay in the cache; Reset also removes them.
        /// </summary>
        public void Dispose()
        {
            foreach (ServerInfo server in Servers.AllValues)
            {
                server.Dispose();
            }
        }

        /// <summary>
        /// Creates the calling thread's cache on first access. Both time spans are 25 minutes, and
        /// DisposeExpiredItems is turned on.
        /// </summary>
        private TimeBoundCache<string, ServerInfo> Servers
        {
            get
            {
                if (servers.Value == null) servers.Value = new TimeBoundCache<string, ServerInfo>(new TimeSpan(0, 0, 25, 0), new TimeSpan(0, 0, 25, 0)) {DisposeExpiredItems = true};
                return servers.Value;
            }
        }

        /// <summary>
        /// Reuses the cached ServerInfo for this thread and connection string only when its
        /// connection exists, is open and the entry is not expired. Otherwise any stale entry is
        /// removed and disposed, and a new connection is wrapped, opened and stored under the same
        /// key. The state check runs on every call, so an entry whose connection was closed is
        /// replaced rather than handed out.
        /// </summary>
        protected ServerInfo GetDatabase(string connectionString)
        {
            ServerInfo server;
            if (Servers.TryGetValue(connectionString, out server))
            {
                if (server != null)
                {
                    if (server.ServerConnection != null && !server.IsExpired && server.ServerConnection.State == ConnectionState.Open)
                        return server;
                    Servers.Remove(connectionString);
                    server.Dispose();
                    server = null;
                }
            }

            // wrap connection with DBConnectionFileLoggin
            var conn = new DBConnectionFileLoggin(CreateConnection(connectionString), FileLogginPath);

            // open connection
            conn.Open();

            // Server takes the database name reported by the opened connection; Database gets a
            // fresh adapter from CreateAdapter.
            ServerInfo newServer = new ServerInfo
                                   {
                                       ServerConnection = conn,
                                       Server = conn.Database,
                                       Database = CreateAdapter()
                                   };
            Servers[connectionString] = newServer;
            return newServer;
        }

        /// <summary>
        /// Rewrites stored numeric enum values as member names in one CASE update over all rows.
        /// For an enum Low = 0, High = 1 on column Level, the script is Update T set Level = CASE
        /// when Level = N'0' then N'Low' when Level = N'1' then N'High' else Level end. Values
        /// outside the enum are kept. Non-enum types and enums without members are skipped.
        /// </summary>
        protected void UpdateEnumValue(string tableName, string columnName, Type enumType, ServerInfo server)
        {
            if (!enumType.IsEnum) return;

            if (Enum.GetValues(enumType).Length == 0) return;

            string script = string.Format("Update {0} set {1} = CASE ", tableName, columnName);
            Type valueType = Enum.GetUnderlyingType(enumType);

            foreach (object enumValue in Enum.GetValues(enumType))
            {
                string name = Enum.GetName(enumType, enumValue);
                // Converting to the underlying type yields the number; formatting the enum value
                // itself would print its name.
                script += string.Format(" when {0} = N'{1}' then N'{2}' ", columnName, Convert.ChangeType(enumValue, valueType), name);
            }

            script += string.Format(" else {0} end", columnName);

            server.ExecuteNonQuery(script, -1);
        }
        /// <summary>
        /// Lists the table's triggers and drops each one by name with the given schema. A null
        /// result or one without tables means there is nothing to drop.
        /// </summary>
        private void DeleteTableTriggers(string connectionString, string schemaName, string tableName)
        {
            using (ServerInfo server = GetDatabase(connectionString))
            {
                string scriptTriggers = ScriptStorage.GetTriggers(tableName, schemaName);
                DataSet result = server.ExecuteWithResults(scriptTriggers);
                if (result == null || result.Tables.Count == 0) return;
                foreach (DataRow row in result.Tables[0].Rows)
                {
                    string triggerName = (string)row["TRIGGER_NAME"];
                    string dropTrigger = ScriptStorage.GetDropTrigger(schemaName, triggerName);
                    server.ExecuteNonQuery(dropTrigger,-1);
                }
            }
        }

        /// <summary>
        /// Checks under an empty schema name.
        /// </summary>
        public virtual bool DoesTableExist(string connectionString, string tableName)
        {
            return DoesTableExistInSchema(connectionString, tableName, "");
        }
        /// <summary>
        /// Reads the first cell of the first result row as a count. No result tables, no rows, null
        /// or zero all give false; any numeric type is accepted through conversion to long.
        /// </summary>
        public virtual bool DoesTableExistInSchema(string connectionString, string tableName, string schemaName)
        {
            using (ServerInfo server = GetDatabase(connectionString))
            {
                string script = ScriptStorage.DoesTableExist(tableName, schemaName);

                DataSet result = server.ExecuteWithResults(script);

                if (result.Tables.Count == 0 || result.Tables[0].Rows.Count == 0) return false;
                object count = result.Tables[0].Rows[0][0];

                bool res = count != null && count != DBNull.Value && (long)Convert.ChangeType(count, typeof(long)) > 0;

                return res;
            }
        }

        public virtual bool DoesViewExist(string connectionString, string viewName)
        {
            return DoesViewExistInSchema(connectionString, viewName, "");
        }

        /// <summary>
        /// Uses the same count rule as DoesTableExistInSchema but reads the first row directly, so
        /// the script has to return at least one row.
        /// </summary>
        public virtual bool DoesViewExistInSchema(string connectionString, string viewName, string schemaName)
        {
            DateTime timeStarted = DateUtilities.Now();

            if (log.IsDebugEnabled) log.Debug("Start Driver DoesViewExistInInSchema.Table Name = {0}, schema Name = {1}", viewName, schemaName);

            using (ServerInfo server = GetDatabase(connectionString))
            {
                string script = ScriptStorage.DoesViewExist(viewName, schemaName);

                DataSet result = server.ExecuteWithResults(script);
                object count = result.Tables[0].Rows[0][0];

                bool res = count != null && count != DBNull.Value && (long)Convert.ChangeType(count, typeof(long)) > 0;

                if (log.IsDebugEnabled) log.Debug(string.Format("Completed Driver DoesViewExistInInSchema. Table Name = {0}, schema Name = {1}. It  took: {2}", viewName, schemaName, DateUtilities.Now().Subtract(timeStarted)));
                return res;
            }
        }

        protected virtual bool ColumnExistsInCurrentSchema(string connectionString, string tableName, string columnName)
        {
            return ColumnExists(connectionString, tableName, "", columnName);
        }
        /// <summary>
        /// A column exists when the GetColumn script returns at least one row.
        /// </summary>
        protected virtual bool ColumnExists(string connectionString, string tableName, string schemaName, string columnName)
        {
            DateTime timeStarted = DateUtilities.Now();

            if (log.IsDebugEnabled) log.Debug("Start Driver ColumnExists. Table Name = {0}, schema Name = {1}, column Name = {2}", tableName, schemaName, columnName);

            using (ServerInfo server = GetDatabase(connectionString))
            {
                string script = ScriptStorage.GetColumn(columnName, tableName, schemaName);
                DataSet result = server.ExecuteWithResults(script);
                bool columnExists = result.Tables[0].Rows.Count > 0;

                if (log.IsDebugEnabled) log.Debug(string.Format("Completed Driver ColumnExists. Table Name = {0}, schema Name = {1}, column Name = {2}. It  took: {3}", tableName, schemaName, columnName, DateUtilities.Now().Subtract(timeStarted)));
                return columnExists;
            }
        }
        
        /// <summary>
        /// Runs the create script, then calls CreateIndexes with an empty list of known database
        /// indexes. Every index in the structure is therefore created and recorded.
        /// </summary>
        protected virtual void CreateTableByStructure(string connectionString, TableStructure t)
        {
            using (ServerInfo server = GetDatabase(connectionString))
            {
                string script = ScriptStorage.GetCreateTable(t);

                server.ExecuteNonQuery(script, -1);

                CreateIndexes(connectionString, t, new TableStructure.TableIndex[0]);
            }   
        }

        /// <summary>
        /// Syncs an existing table in stages: rename columns (primary key first, then
        /// RenamedFromName fields), alter changed columns and add missing ones. Columns that could
        /// not be altered are moved into backup tables and recreated empty; then indexes are
        /// reconciled and created, and failures are reported. Columns present in the database but
        /// absent from the structure are left in place.
        /// </summary>
        protected virtual void AlterTableByStructure(string connectionString, TableStructure t)
        {
            // Columns whose alter failed. Their data is copied out and the column dropped
            // (columnsToBackUp), then the column is added again with the structure's definition
            // (columnsToRecreate).
            List<TableStructure.TableFieldStructure> columnsToBackUp = new List<TableStructure.TableFieldStructure>();
            List<TableStructure.TableFieldStructure> columnsToRecreate = new List<TableStructure.TableFieldStructure>();
            // Failure details keyed by column name. Only the first failure per column is kept, and
            // the backup table name is filled in later.
            Dictionary<string, CheckTypeColumnErrorInfo> check = new Dictionary<string, CheckTypeColumnErrorInfo>();

            // Lowercased names of every column the database reports, used afterwards to find
            // structure fields that still need creating.
            StringCollection colNames = new StringCollection();

            List<TableStructure.TableIndex> indexesFromDB = GetIndexFromDataBase(connectionString, t.TableName);
            List<TableStructure.TableFieldStructure> columns = GetFieldsFromDataBase(connectionString, t.TableName);

            bool renamed = false;

            try
            {
                // check renaming primary key
                if (t.Indexes != null && t.Indexes.Count > 0 && indexesFromDB != null && indexesFromDB.Count > 0)
                {
                    TableStructure.TableIndex dbPrimaryKeyIdx = indexesFromDB.Any(i => i.IndexIsPrimary)
                        ? indexesFromDB.Where(i => i.IndexIsPrimary).FirstOrDefault()
                        : null;
                    TableStructure.TableIndex newPrimaryKeyIdx = t.Indexes.Any(i => i.IndexIsPrimary)
                        ? t.Indexes.Where(i => i.IndexIsPrimary).FirstOrDefault()
                        : null;

                    if (dbPrimaryKeyIdx!=null && newPrimaryKeyIdx!=null 
                        && !dbPrimaryKeyIdx.Fields[0].Equals(newPrimaryKeyIdx.Fields[0], StringComparison.OrdinalIgnoreCase))
                    {
                        string newPkField = newPrimaryKeyIdx.Fields[0];
                        string oldPkField = dbPrimaryKeyIdx.Fields[0];

                        bool renamedOldPkidx = !columns.Exists(f => f.Name.Equals(newPkField, StringComparison.OrdinalIgnoreCase));
                        if (renamedOldPkidx)
                        {
                            //rename pk column 
                            string script = ScriptStorage.GetRenameField(t.TableName, 
                                oldPkField, t.Fields.FirstOrDefault(f => f.Name == newPkField));
                            using (ServerInfo server = GetDatabase(connectionString))
                            {
                                server.ExecuteNonQuery(script, -1);
                            }
                            renamed = true;
                        }
                    }
                }
                
            }
            catch (Exception ex)
            {
                log.Error(ex);
                throw;
            }

            // Renames each field whose old name still exists as a column, matched with exact case.
            // A field whose old name is gone is left to the add-missing step.
            TableStructure.TableFieldStructure[] renamedFields = t.Fields.Where(fl => !string.IsNullOrEmpty(fl.RenamedFromName)).ToArray();
            if (!ArrayUtilities.IsEmpty(renamedFields))
            {
                foreach (var fl in renamedFields)
                {
                    if (columns.Exists(c => c.Name == fl.RenamedFromName))
                    {
                        RenameColumn(connectionString, t.TableName, fl.RenamedFromName, fl);
                        renamed = true;
                    }
                }
            }

            // Renames change column names, so the column list is read again before comparing.
            if (renamed)
            {
                //reselect columns info
                columns = GetFieldsFromDataBase(connectionString, t.TableName);
            }

            bool isAlterStructure = false;

            using (ServerInfo server = GetDatabase(connectionString))
            {
                foreach (TableStructure.TableFieldStructure column in columns)
                {
                    // Recorded for every database column, whether or not it matches a structure
                    // field.
                    colNames.Add(column.Name.ToLower());
                    //find column in table structure
                    TableStructure.TableFieldStructure structureColumn = t.Fields.Find(f => column.Name.Equals(f.Name, StringComparison.OrdinalIgnoreCase));
                    if (structureColumn != null)
                    {
                        try
                        {
                            // Types compare case-insensitively, and DBTypesAreSynonim covers
                            // different spellings of one type. A type, nullability or default
                            // mismatch triggers AlterColumn.
                            bool areTypesEqual =
                                structureColumn.FieldDBType.ToLower().Equals(column.FieldDBType.ToLower()) ||
                                DBTypesAreSynonim(structureColumn.FieldDBType.ToLower(), column.FieldDBType.ToLower());
                            if (!areTypesEqual || column.Nullable != structureColumn.Nullable ||
                                column.DefaultValue != structureColumn.DefaultValue)
                            {
                                AlterColumn(connectionString, t, column, structureColumn, areTypesEqual);
                                isAlterStructure = true;
                            }
                            // After an enum field changes type, stored numbers are rewritten as
                            // names, the same form ConvertEnumParameterValue writes for
                            // parameters.
                            if (!areTypesEqual && structureColumn.FieldType.IsEnum)
                                UpdateEnumValue(t.TableName, structureColumn.Name, structureColumn.FieldType, server);
                        }
                        catch (Exception ex)
                        {
                            // CheckTimeoutError returns false in this base class, so here every
                            // failure leads to backup and recreation. A driver that recognises a
                            // timeout rethrows it instead, which stops the whole alter.
                            if (CheckTimeoutError(ex))
                            {
                                log.Error(ex);
                                throw;
                            }
                            log.Warn(string.Format("Unable to modify column '{0}' for Table '{1}'. Creating a backup and dropping the column. Error Details: {2}", structureColumn.Name, t.TableName, ex));

                            if (!check.ContainsKey(structureColumn.Name))
                                check.Add(structureColumn.Name, new CheckTypeColumnErrorInfo
                                    {
                                        ColumnName = structureColumn.Name, 
                                        ErrorMessage = ex.Message, 
                                        StackTrace = ex.StackTrace, 
                                        TableName = t.TableName
                                    });
                            
                            columnsToBackUp.Add(structureColumn);
                            // A copy of the structure's definition, so the recreated column gets
                            // the wanted type, nullability and default.
                            var newField = new TableStructure.TableFieldStructure(structureColumn.Name, structureColumn.FieldType, structureColumn.FieldDBType, structureColumn.Nullable, structureColumn.DefaultValue);
                            columnsToRecreate.Add(newField);
                        }
                    }
                }

                // Fields not yet in the table are all added with one script, before the failed
                // columns are backed up and recreated.
                if (t.Fields.Any(f => !colNames.Contains(f.Name.ToLower())))
                {
                    server.ExecuteNonQuery(ScriptStorage.GetCreateColumns(t.Fields.Where(f => !colNames.Contains(f.Name.ToLower())).ToArray(), t.TableName), -1);
                }

                foreach (var col in columnsToBackUp)
                {
                    // BackUpColumn receives the database description of the column and drops the
                    // column after copying it. The backup table's name is recorded with the
                    // failure.
                    string backTable = BackUpColumn(connectionString, t, columns.First(c => c.Name.Equals(col.Name, StringComparison.OrdinalIgnoreCase)));
                    if (check.ContainsKey(col.Name)) check[col.Name].BackupTableName = backTable;
                }

                // Re-adds each dropped column with its new definition; its old data remains only
                // in the backup table.
                foreach (var col in columnsToRecreate)
                {
                    string script = ScriptStorage.GetCreateColumn(col, t.TableName);

                    server.ExecuteNonQuery(script, -1);
                }
            }

            // Column alters can change indexes, so the index list is read again.
            if (isAlterStructure) indexesFromDB = GetIndexFromDataBase(connectionString, t.TableName);

            //work with indexes

            //try alter and remove indexes
            using (ServerInfo server = GetDatabase(connectionString))
            {
                // Index records stored through OrmTableIndex for this table. The list is kept in
                // step with the drops below, so each name is handled once.
                List<OrmTableIndex> indexes = new List<OrmTableIndex>(OrmTableIndex.GetAll(server, t.TableName, this));

                foreach (TableStructure.TableIndex index in indexesFromDB)
                {
                    // A database index that matches no structure index is dropped, and its record
                    // deleted, only if every one of its fields is still a structure field and a
                    // record of that name exists. Indexes with no record are left alone.
                    if (!t.Indexes.Exists(i => i.IsStructureSame(index)))
                    {
                        bool columnsIntersected = true;
                        foreach (var flName in index.Fields) columnsIntersected = columnsIntersected && t.Fields.Exists(fl => fl.Name.Equals(flName, StringComparison.OrdinalIgnoreCase));

                        if (!columnsIntersected) continue;
                        var indexWithSameNameInDb = indexes.FirstOrDefault(i => i.IndexName.Equals(index.IndexName, StringComparison.OrdinalIgnoreCase));

                        if (indexWithSameNameInDb != null)
                        {
                            string script = ScriptStorage.GetDropIndexStatement(index, t.TableName);
                            server.ExecuteNonQuery(script, -1);
                            new OrmTableIndex(t.TableName, index.IndexName).Delete();
                            indexes.Remove(indexWithSameNameInDb);
                        }
                    }
                    else
                    {
                        // A matching index without a record gets one, so a later run can drop it
                        // once it stops matching.
                        var indexInfo = new OrmTableIndex(t.TableName, index.IndexName, String.Join(",", index.Fields));
                        if (indexes.All(i => !i.IndexName.Equals(index.IndexName, StringComparison.OrdinalIgnoreCase)))
                        {
                            indexInfo.Store();
                        }
                    }
                }
            }

            //try to create some indexes if nesessary
            CreateIndexes(connectionString, t, indexesFromDB.ToArray());

            // Failures are reported only when a handler is set; otherwise they appear only in the
            // warning log.
            if (DatabaseErrorHandler != null)
            {
                foreach (CheckTypeColumnErrorInfo item in check.Values.ToArray()) DatabaseErrorHandler.CreateCheckTypeFailureErrorAssignment(item);
            }
        }

        /// <summary>
        /// Copies one column into a new table, together with the table's key columns, then drops
        /// the column from the source table. Key columns come from the primary index, or else from
        /// the first unique index; with neither, the backup holds only the column. Returns the
        /// backup table name, or null when either argument is null.
        /// </summary>
        private string BackUpColumn(string connectionString, TableStructure table, TableStructure.TableFieldStructure column)
        {
            if (column == null || table == null) return null;

            TableStructure backTable = new TableStructure();
            // The name is the table name plus _old_ and a 14-digit timestamp, e.g. Orders_old__
            // followed by the digits. If that table exists, _1, _2 and so on are tried on the same
            // base.
            string tempColumnName = GetTempColumnName(table.TableName);
            string tbName = tempColumnName;
            int ind = 1;
            while (DoesTableExistInSchema(connectionString, tbName, string.Empty))
            {
                tbName = GetSafeNameIdentifier(tempColumnName, ind.ToString());
                ind++;
            }
            backTable.TableName = tbName;

            if (table.Indexes.Exists(i => i.IndexIsPrimary)) backTable.Fields.AddRange(table.Fields.Where(f => table.Indexes.FirstOrDefault(i => i.IndexIsPrimary).Fields.Contains(f.Name)));
            else if (table.Indexes.Exists(i => i.IndexIsUnique)) backTable.Fields.AddRange(table.Fields.Where(f => table.Indexes.FirstOrDefault(i => i.IndexIsUnique).Fields.Contains(f.Name)));

            if (!backTable.Fields.Any(cl => cl.Name.Equals(column.Name, StringComparison.OrdinalIgnoreCase))) backTable.Fields.Add(column);
            CreateTableByStructure(connectionString, backTable);
            
            using (ServerInfo server = GetDatabase(connectionString))
            {
                // Names go through GetSafeTableName and GetSafeFieldName with quoting off, so they
                // are used as given. With key Id and column Status this runs insert into
                // T(Id,Status) select Id,Status from Orders, then drops Status from Orders.
                string script = string.Format("insert into {0}({1}) select {1} from {2}",
                            GetSafeTableName(backTable.TableName), string.Join(",", backTable.Fields.Select(f => GetSafeFieldName(f.Name)).ToArray()), GetSafeTableName(table.TableName));

                server.RunUpdateQuery(script, -1);

                script = string.Format("alter table {0} drop column {1}",
                        GetSafeTableName(table.TableName), GetSafeFieldName(column.Name));

                server.ExecuteNonQuery(script, -1);

                return backTable.TableName;
            }
        }

        /// <summary>
        /// Creates each structure index that has no structurally equal index in the list. Its name
        /// is replaced by GetIndexName and made unique against the list with _1, _2 suffixes: table
        /// Orders with first field CustomerId gives OrdersCustomerId, or OrdersCustomerId_1 if that
        /// is taken. The structure's index object is renamed in place and a record is stored. The
        /// index then joins the list, so later indexes avoid its name.
        /// </summary>
        private void CreateIndexes(string connectionString, TableStructure table, TableStructure.TableIndex[] indexesFromDB)
        {
            using (ServerInfo server = GetDatabase(connectionString))
            {
                var indexes = new List<TableStructure.TableIndex>(indexesFromDB);
                foreach (TableStructure.TableIndex index in table.Indexes)
                {
                    if (indexes.Exists(i => i.IsStructureSame(index))) continue;
                    string name = GetIndexName(table.TableName, index);
                    int indNm = 1;
                    var tempName = name;
                    while (indexes.Exists(i => i.IndexName.Equals(tempName, StringComparison.OrdinalIgnoreCase)))
                    {
                        tempName = GetSafeNameIdentifier(name, indNm.ToString());
                        indNm++;
                    }
                    index.IndexName = tempName;
                    string script = ScriptStorage.GetCreateIndex(index, table.TableName);
                    server.ExecuteNonQuery(script, -1);

                    var indInfo = new OrmTableIndex(table.TableName, index.IndexName, String.Join(",", index.Fields));
                    indInfo.Store();

                    indexes.Add(index);
                }
            }
        }
        
        /// <summary>
        /// gets IndexName from using the table name and the index.
        /// Oracle Drivers have a different method for this, because they have a fixed max identifier size(30).
        /// </summary>
        /// <param name="tableName"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        protected virtual string GetIndexName(string tableName, TableStructure.TableIndex index)
        {
            // Only the first field is used, so two indexes that start with the same field differ
            // only by the suffix CreateIndexes adds.
            return tableName + index.Fields[0];
        }

        /// <summary>
        /// Appends _old_ and the current time as yyyyMMddHHmmss through GetSafeNameIdentifier. That
        /// call adds one more underscore and trims the result to MaxLengthIndetifier.
        /// </summary>
        protected virtual string GetTempColumnName(string columnName)
        {
            return GetSafeNameIdentifier(columnName + "_old_", DateUtilities.Now().ToString("yyyyMMddHHmmss"));
        }/// <summary>
        /// returns a safe name identifier.
        /// This method is for correcting a specific error that is occurring while adding a table in oracle.
        /// There is a length limitation concerned with identifiers (30 characters), and oracle is making the table anyway.
        /// </summary>
        /// <param name="name"></param>
        /// <param name="sufix"></param>
        /// <returns></returns>
        protected virtual string GetSafeNameIdentifier(string name, string sufix)
        {
            var safeName = name + "_" + sufix;
            if (safeName.Length <= MaxLengthIndetifier)
                return safeName;
 
            // When the name is too long, it is cut by the overflow plus one more character, and
            // the suffix is never shortened. With a limit of 30, a 28-character name and suffix 12
            // make 31 characters, so 2 are removed and the result has 26 + 1 + 2 = 29. The name
            // has to be longer than the overflow plus one for Remove to get a valid index.
            var trimmedChars = safeName.Length - MaxLengthIndetifier;
            safeName = name.Remove(name.Length - trimmedChars - 1) + "_" + sufix;
            return safeName; 
        }

        /// <summary>
        /// Maps the driver's column infos to field structures with no .NET type. Each keeps the
        /// database type, nullability, default and identity flag, which are the properties compared
        /// during alters.
        /// </summary>
        private List<TableStructure.TableFieldStructure> GetFieldsFromDataBase(string connectionString, string tableName)
        {
            var columns = GetColumnInfos(connectionString, tableName, "");

            return new List<TableStructure.TableFieldStructure>(
                columns.Select(c => new TableStructure.TableFieldStructure(c.Name, null, c.DBType, c.IsNullable, c.DefaultValue) { IsIdentity = c.IsIdentity })
                );
        }
        
        /// <summary>
        /// The base class treats no error as a timeout; see AlterTableByStructure for what a true
        /// result changes.
        /// </summary>
        protected virtual bool CheckTimeoutError(Exception ex)
        {
            return false;
        }

        /// <summary>
        /// AlterTableByStructure looks for IndexIsPrimary among these to detect a renamed key, and
        /// compares them with the structure's indexes.
        /// </summary>
        protected abstract List<TableStructure.TableIndex> GetIndexFromDataBase(string connectionString, string tableName);
        /// <summary>
        /// areTypesEqual true means only nullability or default differ. Any exception thrown here
        /// sends the column to backup and recreation, unless CheckTimeoutError says it is a
        /// timeout.
        /// </summary>
        protected abstract void AlterColumn(string connectionString, TableStructure table,
            TableStructure.TableFieldStructure oldColumn, TableStructure.TableFieldStructure newColumn, bool areTypesEqual);

        public abstract void CopyDatabase(string connectionString, string newDatabaseName);

        public abstract void RestoreDatabaseWithNewName(string connectionString, string backupFilePath, string newDatabaseName);

        /// <summary>
        /// Extracts the parenthesised part of a type name. varchar(100) gives size 100, and
        /// nvarchar(max) gives size max. decimal(18, 2) fails the single-value branch at the comma
        /// and matches the second, giving precision 18, scale 2 and an empty size. int gives an
        /// empty size and null precision and scale.
        /// </summary>
        protected void GetTypeSize(string dbType, out string size, out Int32? prec, out Int32? scale)
        { //character varying( 100 )
            if (string.IsNullOrEmpty(dbType)) throw new ArgumentNullException("dbType");

            const string regex = @"\s*[\(]\s*(?<size>\w+)\s*[\)]|\s*[\(]\s*(?<prec>\d+)\s*[,]\s*(?<scale>\d+)\s*[\)]";

            var match = Regex.Match(dbType, regex, RegexOptions.IgnoreCase);

            size = "";
            prec = null;
            scale = null;

            if (match.Success)
            {
                size = match.Groups["size"].Value.Trim();
                var precString = match.Groups["prec"].Value.Trim();
                prec = string.IsNullOrWhiteSpace(precString) ? (int?)null : Convert.ToInt32(precString);
                precString = match.Groups["scale"].Value.Trim();
                scale = string.IsNullOrWhiteSpace(precString) ? (int?)null : Convert.ToInt32(precString);
            }
        }

        /// <summary>
        /// Opens a fresh connection outside the thread cache just to test it. A failure is logged
        /// and gives false, and the connection is disposed either way.
        /// </summary>
        public virtual bool CheckDatabaseConnection(string connectionString)
        {
            IDbConnection connection = CreateConnection(connectionString);

            try
            {
                connection.Open();
                return true;
            }
            catch (Exception ex)
            {
                log.Error(ex, "Connection is not established");
                return false;
            }
            finally
            {
                connection.Dispose();
            }
        }

        /// <summary>
        /// Uses its own connection to the server-level string rather than the cache. Failures to
        /// connect or to run the check are logged and rethrown wrapped in Exception. The scalar is
        /// unboxed as int, so the script has to return an int; any value above zero means the
        /// database exists.
        /// </summary>
        public virtual bool CheckDatabaseExists(string serverConnectionString, string databaseName)
        {
            using (IDbConnection connection = CreateConnection(serverConnectionString))
            {
                try
                {
                    connection.Open();
                }
                catch (Exception ex)
                {
                    log.Error(ex, string.Format("Connection is not established while checking if database '{0}' exists", databaseName));
                    throw new Exception(string.Format("Connection is not established while checking if database '{0}' exists", databaseName), ex);
                }

                var bReturn = false;
                string script = ScriptStorage.GetCheckDataBaseScript(databaseName);

                try
                {
                    IDbCommand command = connection.CreateCommand();
                    command.CommandType = System.Data.CommandType.Text;
                    command.CommandText = script;
                    var res = (int) command.ExecuteScalar();
                    
                    if (res > 0)
                    {
                        bReturn = true;
                    }
                }
                catch (Exception ex)
                {
                    log.Error(ex, string.Format("The database script to check database '{0}' exists could not be executed", databaseName));
                    throw new Exception(string.Format("The database script to check if database '{0}' exists could not be executed", databaseName), ex);
                }

                return bReturn;
            }
        }

        /// <summary>
        /// Builds the script from the database name parsed out of the connection string, and runs
        /// it through the cached connection for that string.
        /// </summary>
        public void SetDatabaseRecoveryModel(string connectionString, DatabaseRecoveryModelEnum model)
        {
            using (ServerInfo server = GetDatabase(connectionString))
            {
                string dbName, serverConnectionString;
                ParseConnectionString(connectionString, out dbName, out serverConnectionString);

                string script = ScriptStorage.GetSetDatabaseRecoveryModelScript(dbName,model);

                if (string.IsNullOrWhiteSpace(script))
                {
                    throw new NotImplementedException("Set database recovery model is not implemented for current database driver");
                }

                server.ExecuteNonQuery(script, 0);
            }
        }

        /// <summary>
        /// Follows the same pattern as SetDatabaseRecoveryModel, passing the target size in
        /// megabytes to the script.
        /// </summary>
        public void ShrinkDatabaseLogFile(string connectionString, int sizeMbs)
        {
            using (ServerInfo server = GetDatabase(connectionString))
            {
                string dbName, serverConnectionString;
                ParseConnectionString(connectionString, out dbName, out serverConnectionString);

                string script = ScriptStorage.GetShrinkDatabaseLogFileScript(dbName,sizeMbs);

                if (string.IsNullOrWhiteSpace(script))
                    throw new NotImplementedException("Shrink database log file is not implemented for current database driver");

                server.ExecuteNonQuery(script, 0);
            }
        }

        public virtual int GetDatabaseSizeMb(string connectionString)
        {
            using (ServerInfo server = GetDatabase(connectionString))
            {
                string dbName, serverConnectionString;
                ParseConnectionString(connectionString, out dbName, out serverConnectionString);

                string script = ScriptStorage.GetDatabaseSizeScript(dbName);

                if (string.IsNullOrWhiteSpace(script))
                    throw new NotImplementedException("Get Database Size is not implemented for current database driver");

                DataSet result = server.ExecuteWithResults(script);


                try
                {
                    if (result.Tables.Count == 0)
                        return 0;
                    // Returns 0 when there is no result table or no rows. Otherwise the first cell
                    // must be an int; a failed read is logged with the database name and rethrown.
                    return result.Tables[0].Rows.Count == 0 ? 0 : (int)result.Tables[0].Rows[0][0];
                }
                catch (Exception ex)
                {
                    log.Error(ex, "Error getting size of database [" + dbName + "]");
                    throw;
                }

            }
        }

        /// <summary>
        /// The parsed database name must be non-empty. Errors, including NotImplementedException
        /// for a blank script, are logged and rethrown.
        /// </summary>
        public void BackupDatabaseToFile(string connectionString, string filePath)
        {
            string dbName, serverConnectionString;
            ParseConnectionString(connectionString, out dbName, out serverConnectionString);

            if (string.IsNullOrEmpty(dbName)) throw new ArgumentNullException("dbName");

            try
            {
                using (ServerInfo server = GetDatabase(connectionString))
                {
                    string script = ScriptStorage.GetBackupDatabaseToFileScript(dbName, filePath);

                    if (string.IsNullOrWhiteSpace(script))
                        throw new NotImplementedException("Backup database to file is not implemented for current database driver");

                    server.ExecuteNonQuery(script, 0);
                }
            }
            catch (Exception ex)
            {
                log.Error(ex, "Error to back up database '" + dbName + "'");
                throw;
            }
        }

        /// <summary>
        /// Both names must be non-empty. The rename runs through the cached connection for
        /// connectionString, and errors are logged and rethrown.
        /// </summary>
        public void RenameDatabase(string connectionString, string oldDatabaseName, string newDatabaseName)
        {
            if (string.IsNullOrEmpty(oldDatabaseName)) throw new ArgumentNullException("oldDatabaseName");
            if (string.IsNullOrEmpty(newDatabaseName)) throw new ArgumentNullException("newDatabaseName");

            try
            {
                using (ServerInfo server = GetDatabase(connectionString))
                {
                    string script = ScriptStorage.GetRenameDatabaseScript(oldDatabaseName, newDatabaseName);

                    if (string.IsNullOrWhiteSpace(script))
                        throw new NotImplementedException("Rename database is not implemented for current database driver");

                    server.ExecuteNonQuery(script, 0);
                }
            }
            catch (Exception ex)
            {
                log.Error(ex, "Error renaming database '" + oldDatabaseName + "'");
                throw;
            }
        }
        /// <summary>
        /// Passes a null schema on to the script storage.
        /// </summary>
        public void DeleteTable(string connectionString, string tableName)
        {
            DeleteTableInSchema(connectionString, tableName, null);
        }

        /// <summary>
        /// The connection string, the table name and the parsed database name must all be
        /// non-empty. The database name is used only in the error log.
        /// </summary>
        public void DeleteTableInSchema(string connectionString, string tableName, string schemaName)
        {
            if (string.IsNullOrEmpty(connectionString)) throw new ArgumentNullException("connectionString");
            if (string.IsNullOrEmpty(tableName)) throw new ArgumentNullException("tableName");

            string dbName, serverConnectionString;
            ParseConnectionString(connectionString, out dbName, out serverConnectionString);

            if (string.IsNullOrEmpty(dbName)) throw new ArgumentNullException("dbName");

            try
            {
                using (ServerInfo server = GetDatabase(connectionString))
                {
                    string script = ScriptStorage.GetDropTableScript(tableName, schemaName);

                    if (string.IsNullOrWhiteSpace(script))
                        throw new NotImplementedException("Drop Table script is not written for current database driver");

                    server.ExecuteNonQuery(script, 0);
                }
            }
            catch (Exception ex)
            {
                log.Error(ex, string.Format("Error to delete table '{0}' on database '{1}'", tableName, dbName));
                throw;
            }
        }

        /// <summary>
        /// Returns a new empty array on each call.
        /// </summary>
        public virtual string[] RESERVED_KEYWORDS{get{return new string[0];}}


        public virtual bool CanModifySchema()
        {
            return false;
        }

        /// <summary>
        /// Only evicts the entry for the old string, without disposing it, so the next GetDatabase
        /// call for that string opens a new connection.
        /// </summary>
        protected void OnStringConnectionChanged(string oldConnectionString, string newConnectionString)
        {
            Servers.Remove(oldConnectionString);
        }

        /// <summary>
        /// Receives the failed column alters at the end of AlterTableByStructure; when null,
        /// nothing is reported.
        /// </summary>
        public virtual IDatabaseFailureErrorHandler DatabaseErrorHandler {get;set;}

        #region Engine specifics

        /// <summary>
        /// Earliest date the engine can store; drivers of engines with a later first date override
        /// it.
        /// </summary>
        public virtual DateTime MinDate { get { return DateTime.MinValue; } }

        public virtual bool DoesSupportMerge { get { return true; } }

        /// <summary>
        /// Whether entities may be saved with one merge statement instead of a select followed by
        /// an insert or update.
        /// </summary>
        public virtual bool CanBeSavedByMerge { get { return false; } }

        public virtual bool PrimaryKeyRequired { get { return false; } }

        /// <summary>
        /// The name without the quotes around it, for use as a parameter name.
        /// </summary>
        public virtual string GetSafeParameterName(string fieldName, bool isQuoted = false)
        {
            if (string.IsNullOrEmpty(fieldName))
            {
                throw new LoggedException("Parameter name cannot be empty");
            }
            // Strips every leading QuotePrefix character and trailing QuoteSuffix character, so
            // "Name" gives Name; empty names raise LoggedException.
            return fieldName.TrimStart(QuotePrefix.ToCharArray()).TrimEnd(QuoteSuffix.ToCharArray());
        }

        public virtual string GetSafeIndexName(string indexName)
        {
            // With an empty suffix, GetSafeNameIdentifier still adds the underscore and trims to
            // MaxLengthIndetifier, so IX_Orders becomes IX_Orders_.
            return GetSafeNameIdentifier(indexName, string.Empty);
        }

        /// <summary>
        /// Booleans are stored as bits, so their default is 1 or 0; other values are returned as
        /// they are.
        /// </summary>
        public virtual object GetDefaultColumnValueForType(Type fieldType, object defaultValue)
        {
            if (fieldType == typeof(bool))
            {
                // Convert.ToBoolean(null) is false, so a null default for a bool gives 0; true
                // gives 1.
                return Convert.ToBoolean(defaultValue) ? 1 : 0;
            }
            return defaultValue;
        }

        /// <summary>
        /// Enum values are stored as their names.
        /// </summary>
        public virtual object ConvertEnumParameterValue(object enumValue)
        {
            if (enumValue == null)
            {
                return null;
            }
            // For a defined member, ToString gives its name, e.g. High. This is the form
            // UpdateEnumValue writes into existing rows.
            return enumValue.ToString();
        }

        public virtual List<ProcedureParam> ModifyParamsForStoredProc(List<ProcedureParam> parameters)
        {
            // Returned unchanged in the base class, like the output in ModifyOutputForStoredProc.
            return parameters;
        }

        public virtual Dictionary<string, object> ModifyOutputForStoredProc(Dictionary<string, object> output)
        {
            return output;
        }

        /// <summary>
        /// The procedure is run by name, with its parameters bound by name.
        /// </summary>
        public virtual string FormatProcedureCommand(string storedProcedureName, ICollection<ProcedureParam> procParameters)
        {
            // A null name gives empty command text.
            return storedProcedureName ?? string.Empty;
        }

        public virtual System.Data.CommandType GetStoredProcedureCommandType()
        {
            return System.Data.CommandType.StoredProcedure;
        }

        /// <summary>
        /// SQL expression that adds value units of part to the named column (T-SQL DATEADD).
        /// </summary>
        public virtual string GetDateAddExpression(string columnName, DatePartForSQLDate part, int value)
        {
            string datePart;
            // Days, 7 and Created give DATEADD(day, 7, Created). The default branch maps
            // Milliseconds and any other value to millisecond, and the column name is inserted as
            // given.
            switch (part)
            {
                case DatePartForSQLDate.Years:
                    datePart = "year";
                    break;
                case DatePartForSQLDate.Quarters:
                    datePart = "quarter";
                    break;
                case DatePartForSQLDate.Months:
                    datePart = "month";
                    break;
                case DatePartForSQLDate.Weeks:
                    datePart = "week";
                    break;
                case DatePartForSQLDate.Days:
                    datePart = "day";
                    break;
                case DatePartForSQLDate.Hours:
                    datePart = "hour";
                    break;
                case DatePartForSQLDate.Minutes:
                    datePart = "minute";
                    break;
                case DatePartForSQLDate.Seconds:
                    datePart = "second";
                    break;
                default:
                    datePart = "millisecond";
                    break;
            }
            return string.Format("DATEADD({0}, {1}, {2})", datePart, value, columnName);
        }

        public virtual string GetDateTimeFunction()
        {
            return "CURRENT_TIMESTAMP";
        }

        /// <summary>
        /// Clause placed after SET that returns the updated rows (T-SQL OUTPUT).
        /// </summary>
        public virtual string GetUpdateWithReturnClause()
        {
            return " OUTPUT INSERTED.* ";
        }

        /// <summary>
        /// An update through a table expression updates the expression itself.
        /// </summary>
        public virtual string GetTableExpressionUpdateTargetTableName(CommonTableExpression tableExpression)
        {
            return tableExpression.ExpressionName;
        }

        public virtual string GetUpdateWithTableExpressionBeforeReturnClause(CommonTableExpression tableExpression)
        {
            return string.Empty;
        }

        public virtual void DropDataBase(string connectionString, string databaseName)
        {
            // A database name is required. The drop runs through the cached connection for
            // connectionString, and errors are logged and rethrown.
            if (string.IsNullOrEmpty(databaseName)) throw new ArgumentNullException("databaseName");

            try
            {
                using (ServerInfo server = GetDatabase(connectionString))
                {
                    string script = ScriptStorage.GetDropDatabaseScript(databaseName);

                    if (string.IsNullOrWhiteSpace(script))
                        throw new NotImplementedException("Drop database is not implemented for current database driver");

                    server.ExecuteNonQuery(script, 0);
                }
            }
            catch (Exception ex)
            {
                log.Error(ex, "Error dropping database '" + databaseName + "'");
                throw;
            }
        }

        /// <summary>
        /// Fills tstruct with a column for each ORM field of the entity, its primary key and the
        /// indexes its fields ask for. The key column and boolean and number columns are not
        /// nullable (booleans and numbers default to false and 0); other columns are.
        /// </summary>
        public virtual void BuildTableStructure(TableStructure tstruct, string tableName, string pkName, DataMemberAccessor[] infos, Type ormType, ORMEntityAttribute ormEntityAttribute = null)
        {
            tstruct.TableName = tableName;

            foreach (DataMemberAccessor info in infos)
            {
                ORMFieldAttribute fieldAttribute = ORMFieldAttribute.Of(info);
                if (fieldAttribute == null)
                    continue;

                string fieldName = fieldAttribute.GetFieldName(info);
                // A field whose name is already present, ignoring case, is skipped, so the first
                // member with a given name wins.
                if (tstruct.Fields.Any(f => string.Equals(f.Name, fieldName, StringComparison.OrdinalIgnoreCase)))
                    continue;

                // A field is the key when it carries ORMPrimaryKeyFieldAttribute or its name
                // equals pkName, ignoring case.
                bool isKey = fieldAttribute is ORMPrimaryKeyFieldAttribute || string.Equals(fieldName, pkName, StringComparison.OrdinalIgnoreCase);
                Type fieldType = info.DataType;
                // Non-key bool, decimal and primitive types other than char get their zero value
                // as default: int gives 0, and bool gives false, stored as 0 through
                // GetDefaultColumnValueForType. Nullable<int> is not primitive, so it stays
                // nullable with no default.
                bool hasValueDefault = !isKey && (fieldType == typeof(bool) || (fieldType.IsPrimitive && fieldType != typeof(char)) || fieldType == typeof(decimal));
                object defaultValue = hasValueDefault ? GetDefaultColumnValueForType(fieldType, Activator.CreateInstance(fieldType)) : null;

                TableStructure.TableFieldStructure field = new TableStructure.TableFieldStructure(fieldName, fieldType, fieldAttribute.GetFieldSqlDataType(info), !isKey && !hasValueDefault, defaultValue);
                field.DeclaringType = info.DeclaringType;
                tstruct.Fields.Add(field);

                // Index attributes are read from Target when present. An unnamed index gets its
                // name later in CreateIndexes; a named one goes through GetSafeIndexName first.
                ORMFieldIndexAttribute indexAttribute = info.Target != null ? ORMFieldIndexAttribute.Of(info.Target) : null;
                if (indexAttribute != null)
                {
                    tstruct.Indexes.Add(string.IsNullOrEmpty(indexAttribute.IndexName)
                        ? new TableStructure.TableIndex(new string[] { fieldName }, indexAttribute.Unique)
                        : new TableStructure.TableIndex(GetSafeIndexName(indexAttribute.IndexName), new string[] { fieldName }, indexAttribute.Unique));
                }
            }

            // Adds a unique primary index on pkName whenever pkName is set, even if no member
            // produced that field. For table Orders it is named Orders_PK_INDEX_ after
            // GetSafeIndexName.
            if (!string.IsNullOrEmpty(pkName))
            {
                tstruct.Indexes.Add(new TableStructure.TableIndex(GetSafeIndexName(tableName + "_PK_INDEX"), new string[] { pkName }, true) { IndexIsPrimary = true });
            }
        }

        /// <summary>
        /// Drops the connections this thread keeps open.
        /// </summary>
        public virtual void Reset()
        {
            // Dispose runs first so the connections are released, then the entries are removed so
            // the next GetDatabase call opens new ones.
            Dispose();
            Servers.RemoveAll();
        }

        #endregion
    }
}
