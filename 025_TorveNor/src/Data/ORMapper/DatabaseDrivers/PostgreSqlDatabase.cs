using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using Npgsql;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;
using TorveNor.ServiceLayer;
using NpgsqlTypes;
using System.Text.RegularExpressions;
using System.Linq;
using System.Net;
using System.Collections;
using System.Data.Common;
using System.Net.Sockets;
using System.Security.Cryptography;
using TorveNor.Data.DataTypes;

namespace TorveNor.Data.ORMapper.DatabaseDrivers
{
    /// <summary>
    /// Driver for Postgre database
    /// </summary>
    public class PostgreSqlDatabase : AbstractDatabaseInterface
    {
        /// <summary>
        /// First character must be a letter, underscore, @ or #, followed by at most 63 word
        /// characters, @, $ or #, so a match is 1 to 64 characters long, the same limit that
        /// MaxLengthIndetifier returns.
        /// </summary>
        internal const string POSGRESQL_IDENTIFIER_REGEXP = "^[a-zA-Z_@#]{1}[\\w@$#]{0,63}$";

        // An instance of the driver
        private static PostgreSqlDatabase _driver;

        private static Log log = new Log("Postgres Database");

        private PostgreSQLScriptStorage scriptStorage = new PostgreSQLScriptStorage();

        /// <summary>
        /// Types map: DataBaseFieldType , TypeMatching(database type name, NetType, DbDataType property)
        /// </summary>
        private SyncDictionary<DataBaseFieldType, TypeMatching<NpgsqlDbType>> typeMap = new SyncDictionary<DataBaseFieldType ,TypeMatching<NpgsqlDbType>>();

        /// <summary>
        /// Creates new instance of PostgreSqlDatabase
        /// </summary>
        public PostgreSqlDatabase()
        {
            // Each instance fills its own type map, so GetTypeMatching works right after
            // construction.
            InitTypeMapping();
        }

        /// <summary>
        /// Creates new instance of PostgreSqlDatabase
        /// </summary>
        /// <param name="connectionStringHolder"></param>
        public PostgreSqlDatabase(IConnectionStringHolder connectionStringHolder)
            :base(connectionStringHolder)
        {
            InitTypeMapping();
        }

        /// <summary>
        /// Gets an instance of the driver
        /// </summary>
        /// <returns></returns>
        public static PostgreSqlDatabase GetInstance()
        {
            // The shared driver is created on the first call and returned on every later call.
            if (_driver != null)
                return _driver;

            return _driver ?? (_driver = new PostgreSqlDatabase());
        }

        /// <summary>
        /// Returns the database type to which this driver is associated
        /// </summary>
        public override DataBaseTypeEnum DatabaseType
        {
            get { return DataBaseTypeEnum.POSTGRES; }
        }

        /// <summary>
        /// Gets Connection type
        /// </summary>
        public override Type ConnectionType
        {
            get { return typeof(NpgsqlConnection); }
        }

        /// <summary>
        /// Gets Command type
        /// </summary>
        public override Type CommandType
        {
            get { return typeof(NpgsqlCommand); }
        }

        /// <summary>
        /// Gets Parameter type
        /// </summary>
        public override Type ParameterType
        {
            get { return typeof(NpgsqlParameter); }
        }

        /// <summary>
        /// Gets DataReader type
        /// </summary>
        public override Type ReaderType
        {
            get { return typeof(NpgsqlDataReader); }
        }

        /// <summary>
        /// Gets database Type enum name
        /// </summary>
        public override Type EnumDbType
        {
            get { return typeof(NpgsqlTypes.NpgsqlDbType); }
        }

        /// <summary>
        /// Returns a string builder for creating access strings for this driver
        /// </summary>
        /// <returns></returns>
        public override DbConnectionStringBuilder CreateConnectionStringBuilder()
        {
            return new NpgsqlConnectionStringBuilder();
        }


        /// <summary>
        /// Converts a connection string into a databasename and a connection string to the server
        /// (= connection string without the databasename)
        /// </summary>
        public override void ParseConnectionString(string connectionString, out string dbName, out string serverConnectionString)
        {
            try
            {
                NpgsqlConnectionStringBuilder sb = new NpgsqlConnectionStringBuilder(connectionString);
                dbName = sb.Database;
                // Removing the database key leaves a connection string that reaches the server
                // itself rather than one database. The name is read before it is removed.
                sb.Remove("database");
                serverConnectionString = sb.ConnectionString;
            }
            catch (KeyNotFoundException ex)
            {
                if (log.IsErrorEnabled)
                    log.Error(ex, "error parsing connection string ");
                throw new Exception("error parsing connection string ", ex);
            }
        }

        public override ConnectionStringInfo GetConnectionStringInfo(string connectionString)
        {
            try
            {
                ConnectionStringInfo cs = new ConnectionStringInfo();
                NpgsqlConnectionStringBuilder sb = new NpgsqlConnectionStringBuilder(connectionString);
                cs.DatabaseName = sb.Database;
                cs.UserID = sb.UserName;
                cs.DataSource = sb.Host;
                // Name, user and host are copied before the database key is removed from the
                // builder.
                sb.Remove("database");
                cs.ServerConnectionString = sb.ConnectionString;
                return cs;

            }
            catch (KeyNotFoundException ex)
            {
                if (log.IsErrorEnabled)
                    log.Error(ex, "error parsing connection string ");
                throw new Exception("error parsing connection string ", ex);
            }
        }
        /// <summary>
        /// Create a connectionString using the parameters dictionary
        /// </summary>
        /// <param name="parameters"></param>
        /// <returns></returns>
        public override string CreateConnectionString(Dictionary<string, object> parameters)
        {
            // A null or empty dictionary yields an empty string. Otherwise every key read below
            // must be present, or the indexer throws KeyNotFoundException, and each value must
            // have the cast type.
            if (parameters == null || parameters.Count() == 0)
                return string.Empty;

            NpgsqlConnectionStringBuilder access = new NpgsqlConnectionStringBuilder();
            access.Database = (string)parameters["Initial Catalog"];
            access.Host = (string)parameters["Data Source"];
            bool integratedSecurity = (bool)parameters["Integrated Security"];
            // With integrated security, the user name and password entries are not read at all.
            if (integratedSecurity)
                access.IntegratedSecurity = true;
            else
            {
                access.UserName = (string)parameters["User Name"];
                access.Password = (string)parameters["Password"];
            }
            bool useSSL = (bool) parameters["UseSSL"];
            // SSLMode is only read when UseSSL is true.
            if (useSSL)
            {
                access.SSL = true;
                string sslMode = (string) parameters["SSLMode"];
                if (!String.IsNullOrEmpty(sslMode))
                {
                    // Parsing ignores case. An unrecognised mode name throws instead of falling
                    // back to the default.
                    SslMode mode = (SslMode) Enum.Parse(typeof(SslMode), sslMode, true);
                    access.SslMode = mode;
                }
                // else just use the default
            }
            return access.ConnectionString;
        }

        /// <summary>
        /// Creates an adapter for low-level handling, used by the relational persistence tools
        /// </summary>
        /// <param name="cmd"></param>
        /// <returns></returns>
        public override IDataAdapter CreateAdapter(IDbCommand cmd)
        {
            IDbCommand innerCommand;
            // The logging wrapper is unwrapped because NpgsqlDataAdapter needs the native
            // NpgsqlCommand. The adapter returned is wrapped for logging again.
            if (cmd is DBCommandLoggin)
                innerCommand = ((DBCommandLoggin)cmd).GetNativeCommand();
            else
                innerCommand = cmd;
            
            if(innerCommand is NpgsqlCommand)
                return new DBAdapterLoggin(new NpgsqlDataAdapter((NpgsqlCommand) innerCommand));
            else
                throw new Exception("Unknown command type.");

        }
        public override IDataAdapter CreateAdapter()
        {
            return new DBAdapterLoggin(new NpgsqlDataAdapter());
        }
        /// <summary>
        /// Checks the tablestructure to see if every field in my object exists in my table, 
        /// and that the field-property of every field in my object map to the correct
        /// type in the database field
        /// </summary>
        /// <param name="connectionString"></param>
        /// <param name="t"></param>
        /// <param name="fix">Should be alters be committed?</param>
        public override void CheckTableStructure(string connectionString, TableStructure t, bool fix)
        {
        }
        /// <summary>
        /// returns the max number of characters that
        /// can be used in a table/field name
        /// </summary>
        public override int MaxLengthIndetifier { get { return 64; } }
        /// <summary>
        /// returns the max number of characters that
        /// can be used for a string parameter
        /// </summary>
        public override int MaxSizeOfStringParameter { get { return 10000000; } }

        /// <summary>
        /// returns the quote char to use before a table in query
        /// </summary>
        public override string TableOpenQuote { get { return "\""; } }

        /// <summary>
        /// returns the quote char to use after table in query
        /// </summary>
        public override string TableCloseQuote { get { return "\""; } }

        /// <summary>
        /// returns the quote char to use before a field in query
        /// </summary>
        public override string FieldOpenQuote { get { return "\""; } }

        /// <summary>
        /// returns the quote char to use after field in query
        /// </summary>
        public override string FieldCloseQuote { get { return "\""; } }

        /// <summary>
        /// checks if an identifier (INCLUDE BRACKETS!)
        /// is valid and if not returns a message explaining why not
        /// otherwise returns null
        /// </summary>
        public override string ValidateIdentifier(string identifier)
        {
            Match match = new Regex(POSGRESQL_IDENTIFIER_REGEXP).Match(identifier);
            if (!match.Success)
                return "The identifier does not match the MSSQL identifiers rules";
            return null;
        }

        /// <summary>
        /// given a selectDefinition that defines a select statment, return the actual select script
        /// to be run in the db server
        /// </summary>
        /// <param name="selectDefinition"></param>
        /// <returns></returns>
        public override string GetSelectStatement(SelectStatementDefinition selectDefinition)
        {
            // A null definition yields an empty string rather than an exception.
            if (selectDefinition == null)
                return string.Empty;
            // Where is appended right after TableSource with no separator, so it must carry its
            // own leading space when it is not empty.
            string result = "";
            // An empty field list selects every column with "*".
            if (selectDefinition.Fields.Length == 0)
            {
                result = "select " + selectDefinition.Distinct + "* from " + selectDefinition.TableSource + selectDefinition.Where;
            }
            else
            {
                result = "select " + selectDefinition.Distinct + string.Join(", ", selectDefinition.Fields) + " from " + selectDefinition.TableSource + selectDefinition.Where;
            }
            // GroupBy and OrderBy are always appended after a space, so empty values leave only
            // trailing blanks.
            result += " " + selectDefinition.GroupBy;
            result += " " + selectDefinition.OrderBy;

            // Top = 10 appends " limit 10 ". With no Top, no limit is added.
            string limit = selectDefinition.Top.HasValue ? $" limit {selectDefinition.Top.Value} " : ""; 
            result+= limit;
            return result;
        }


        /// <summary>
        /// Gets an array of strings that separates each command in a multicommand text (for updates etc)
        /// </summary>
        public override string[] CommandDelimiters
        {
            // No delimiters are returned, so multi-command text is never split by this driver.
            get { return new string[0]; }
        }

        /// <summary>
        /// Gets the delimiter that is added after a table name but before the alias
        /// </summary>
        public override string AliasTableDelimiter
        {
            get { return "AS"; }
        }
        /// <summary>
        /// Returns whether the database supports "DISTINCT" in queries
        /// </summary>
        public override bool DoesSupportDistinct
        {
            get { return true; }
        }

        /// <summary>
        /// Gets whether this driver creates an identity column on table creation
        /// </summary>
        public override bool DoesSupportIdentityColumn
        {
            // Reported as true because this driver creates the identity column itself. Table reads
            // therefore query the identity column for every table.
            get { return true; } // because this driver creates the column
        }
        public override bool DoesSupportOrderByInSubqueryWithoutLimitRows
        {
            get { return true; }
        }

        public override bool DoesSuportOutputParameterAndDataSet
        {
            get { return false; }
        }
        public override IScriptStorage ScriptStorage
        {
            get { return scriptStorage; }
        }
        public override IORMFieldConverter GetMappingConverter(Type t)
        {
            return PostgreConverterFactory.GetInstance().GetTypeConverter(t);
        }
        /// <summary>
        /// Get a type mapping for a specific DataBaseFieldType enum
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public override ITypeMatching GetTypeMatching(DataBaseFieldType type)
        {
            TypeMatching<NpgsqlDbType> result;
            bool success = this.typeMap.TryGetValue(type, out result);

            if (!success)
            {
                log.Error(string.Format("Type {0} is not supported.", type));
                throw new Exception(string.Format("Type {0} is not supported.", type));
            }

            return result;
        }
        /// <summary>
        /// Convert the cell type in DB to .Net Type
        /// </summary>
        /// <param name="dbTypeName"></param>
        /// <returns></returns>
        public override Type ConvertDBTypeToNetType(string dbTypeName)
        {
            // Any size suffix other than that of "bit(8)" is cut off before matching, so
            // "numeric(10,2)" and "character varying(50)" are looked up as "numeric" and
            // "character varying". Callers may pass the type with or without its size.
            string name = dbTypeName.ToLower() == "bit(8)" ? dbTypeName : dbTypeName.Split('(')[0];
            // Matching ignores case. A name that is not listed maps to object rather than
            // throwing.
            switch (name.ToLower())
            {
                // igeneric integers
                case "int8":
                case "bigint":
                    return typeof(long);
                case "int4":
                case "integer":
                    return typeof(int);
                case "int2":
                case "smallint":
                    return typeof(short);
                // generic floating points
                case "double precision": // please refer to http://www.postgresql.org/docs/9.5/static/datatype-numeric.html
                case "float8":
                    return typeof(double);
                case "serial":
                    return typeof(uint);
                case "real": // please refer to http://www.postgresql.org/docs/9.5/static/datatype-numeric.html
                case "float4":
                    return typeof(float);
                // decimal and money
                case "numeric":
                case "money":
                case "decimal":
                    return typeof(decimal);
                case "bool":
                case "boolean":
                    return typeof(bool);
                case "bit": 
                    return typeof(bool);
                case "bit(8)":
                    return typeof(byte);
                case "bytea":
                    return typeof(byte[]);
                case "date":
                    return typeof(DateTime);
                case "char":
                case "character":
                case "character varying":
                case "varchar":
                case "text":
                    return typeof(string);
                case "time":
                case "timetz":
                case "timestamp":
                case "timestamptz":
                case "timestamp with time zone":
                case "timestamp without time zone":
                    return typeof(DateTime);
                case "interval":
                    return typeof(TimeSpan);
                case "inet":
                    return typeof(IPAddress);
                case "uuid":
                    return typeof(Guid);
                case "array":
                    return typeof(Array);
                default:
                    return typeof(object);
            }
        }
        private void InitTypeMapping()
        {
            // Clearing first lets the Add calls below start from an empty map.
            if (this.typeMap.Count != 0)
                typeMap.Clear();

            typeMap.Add(DataBaseFieldType.t_bool, new TypeMatching<NpgsqlDbType>("boolean", typeof(bool), NpgsqlDbType.Boolean));
            typeMap.Add(DataBaseFieldType.t_byte, new TypeMatching<NpgsqlDbType>("bit(8)", typeof(byte), NpgsqlDbType.Bit)); // we don't really have bit for one byte
            typeMap.Add(DataBaseFieldType.t_char, new TypeMatching<NpgsqlDbType>("char", typeof(char), NpgsqlDbType.Char));
            typeMap.Add(DataBaseFieldType.t_DateTime, new TypeMatching<NpgsqlDbType>("timestamp", typeof(DateTime), NpgsqlDbType.Timestamp)); 
            // TimeSpan values are stored as a 64-bit integer column.
            typeMap.Add(DataBaseFieldType.t_TimeSpan, new TypeMatching<NpgsqlDbType>("bigint", typeof(TimeSpan), NpgsqlDbType.Bigint)); // therefore we keep it as 64bit uint 
            typeMap.Add(DataBaseFieldType.t_decimal, new TypeMatching<NpgsqlDbType>("decimal", typeof(decimal), NpgsqlDbType.Numeric));
            typeMap.Add(DataBaseFieldType.t_double, new TypeMatching<NpgsqlDbType>("double precision", typeof(double), NpgsqlDbType.Double));
            typeMap.Add(DataBaseFieldType.t_Int16, new TypeMatching<NpgsqlDbType>("smallint", typeof(short), NpgsqlDbType.Smallint));
            typeMap.Add(DataBaseFieldType.t_Int32, new TypeMatching<NpgsqlDbType>("integer", typeof(int), NpgsqlDbType.Integer));
            typeMap.Add(DataBaseFieldType.t_Int64, new TypeMatching<NpgsqlDbType>("bigint", typeof(long), NpgsqlDbType.Bigint));
            typeMap.Add(DataBaseFieldType.t_SByte, new TypeMatching<NpgsqlDbType>("integer", typeof(sbyte), NpgsqlDbType.Integer)); // convert to integer
            typeMap.Add(DataBaseFieldType.t_Single, new TypeMatching<NpgsqlDbType>("real", typeof(float), NpgsqlDbType.Real));
            // Unicode and non-Unicode strings map to the same column type.
            typeMap.Add(DataBaseFieldType.t_String, new TypeMatching<NpgsqlDbType>("character varying", typeof(string), NpgsqlDbType.Varchar));
            typeMap.Add(DataBaseFieldType.t_NonUnicode_String, new TypeMatching<NpgsqlDbType>("character varying", typeof(string), NpgsqlDbType.Varchar));
            // Enum values are stored by their integer value.
            typeMap.Add(DataBaseFieldType.t_Enum, new TypeMatching<NpgsqlDbType>("integer", typeof(Enum), NpgsqlDbType.Integer)); // convert to integer
            // ushort goes up to 65535, which is more than smallint's 32767, so it needs integer.
            typeMap.Add(DataBaseFieldType.t_UInt16, new TypeMatching<NpgsqlDbType>("integer", typeof(ushort), NpgsqlDbType.Integer));  // convert to integer
            // uint goes up to 4294967295, which is more than integer's 2147483647, so it needs
            // bigint.
            typeMap.Add(DataBaseFieldType.t_UInt32, new TypeMatching<NpgsqlDbType>("bigint", typeof(uint), NpgsqlDbType.Bigint));  // convert to big int
            // ulong goes up to 18446744073709551615, which is more than bigint's maximum, so it is
            // stored as decimal.
            typeMap.Add(DataBaseFieldType.t_UInt64, new TypeMatching<NpgsqlDbType>("decimal", typeof(ulong), NpgsqlDbType.Numeric));
            typeMap.Add(DataBaseFieldType.t_Guid, new TypeMatching<NpgsqlDbType>("uuid", typeof(Guid), NpgsqlDbType.Uuid));
            typeMap.Add(DataBaseFieldType.t_byteArray, new TypeMatching<NpgsqlDbType>("bytea", typeof(byte[]), NpgsqlDbType.Bytea));
            typeMap.Add(DataBaseFieldType.t_binary, new TypeMatching<NpgsqlDbType>("bytea", typeof(byte[]), NpgsqlDbType.Bytea));
            typeMap.Add(DataBaseFieldType.t_Text, new TypeMatching<NpgsqlDbType>("text", typeof(string), NpgsqlDbType.Text));
            typeMap.Add(DataBaseFieldType.t_Date, new TypeMatching<NpgsqlDbType>("date", typeof(Data.DataTypes.Date), NpgsqlDbType.Date));

            // nullable
            typeMap.Add(DataBaseFieldType.t_Nullable_bool, new TypeMatching<NpgsqlDbType>("boolean", typeof(bool?), NpgsqlDbType.Boolean));
            typeMap.Add(DataBaseFieldType.t_Nullable_byte, new TypeMatching<NpgsqlDbType>("bit(8)", typeof(byte?), NpgsqlDbType.Bit));
            typeMap.Add(DataBaseFieldType.t_Nullable_char, new TypeMatching<NpgsqlDbType>("char", typeof(char?), NpgsqlDbType.Char));
            typeMap.Add(DataBaseFieldType.t_Nullable_DateTime, new TypeMatching<NpgsqlDbType>("timestamp", typeof(DateTime?), NpgsqlDbType.Timestamp));
            typeMap.Add(DataBaseFieldType.t_Nullable_TimeSpan, new TypeMatching<NpgsqlDbType>("bigint", typeof(TimeSpan?), NpgsqlDbType.Bigint));
            typeMap.Add(DataBaseFieldType.t_Nullable_decimal, new TypeMatching<NpgsqlDbType>("decimal", typeof(decimal?), NpgsqlDbType.Numeric));
            typeMap.Add(DataBaseFieldType.t_Nullable_double, new TypeMatching<NpgsqlDbType>("double precision", typeof(double?), NpgsqlDbType.Double));
            typeMap.Add(DataBaseFieldType.t_Nullable_Int16, new TypeMatching<NpgsqlDbType>("smallint", typeof(short?), NpgsqlDbType.Smallint));
            typeMap.Add(DataBaseFieldType.t_Nullable_Int32, new TypeMatching<NpgsqlDbType>("integer", typeof(int?), NpgsqlDbType.Integer));
            typeMap.Add(DataBaseFieldType.t_Nullable_Int64, new TypeMatching<NpgsqlDbType>("bigint", typeof(long?), NpgsqlDbType.Bigint));
            typeMap.Add(DataBaseFieldType.t_Nullable_SByte, new TypeMatching<NpgsqlDbType>("integer", typeof(sbyte?), NpgsqlDbType.Integer));
            typeMap.Add(DataBaseFieldType.t_Nullable_Single, new TypeMatching<NpgsqlDbType>("real", typeof(float?), NpgsqlDbType.Real));
            typeMap.Add(DataBaseFieldType.t_Nullable_UInt16, new TypeMatching<NpgsqlDbType>("integer", typeof(ushort?), NpgsqlDbType.Integer));
            typeMap.Add(DataBaseFieldType.t_Nullable_UInt32, new TypeMatching<NpgsqlDbType>("bigint", typeof(uint?), NpgsqlDbType.Bigint));
            typeMap.Add(DataBaseFieldType.t_Nullable_UInt64, new TypeMatching<NpgsqlDbType>("decimal", typeof(ulong?), NpgsqlDbType.Numeric));
            typeMap.Add(DataBaseFieldType.t_Nullable_Guid, new TypeMatching<NpgsqlDbType>("uuid", typeof(Guid?), NpgsqlDbType.Uuid));
        }
        public override bool DBTypesAreSynonim(string type1, string type2)
        {
            // Comparison ignores case. Apart from exact matches, the only pair treated as equal is
            // "integer" against "integer(32,0)", and only with "integer" as the first argument.
            if (type1.ToLower() == type2.ToLower())
                return true;
            else
            {
                switch (type1.ToLower())
                {
                    case "integer":
                        return type2.ToLower() == "integer(32,0)";
                }
                return false;
            }
        }
        /// <summary>
        /// Gets the prefix to use for parameters in SQL query
        /// </summary>
        public override string ParameterPrefix { get { return "@"; } }
        /// <summary>
        /// sets up a parameter for a specific driver
        /// </summary>
        /// <param name="parameter"></param>
        /// <param name="fieldType"></param>
        /// <param name="precision"></param>
        /// <param name="scale"></param>
        /// <param name="size"></param>
        public override void SetupParameterType(IDataParameter parameter, DataBaseFieldType fieldType, byte? precision, byte? scale, int? size, bool isNullable)
        {
            if (!(parameter is NpgsqlParameter))
                throw new Exception("Unknown parameter type.");

            NpgsqlParameter p = parameter as NpgsqlParameter;
            // set
            p.NpgsqlDbType = ((this.GetTypeMatching(fieldType)) as TypeMatching<NpgsqlDbType>).DBType;
            p.IsNullable = isNullable;
            // Precision and scale are set only when given, so the provider's own values stay in
            // place otherwise.
            if (precision.HasValue)
                p.Precision = precision.Value;
            if (scale.HasValue)
                p.Scale = scale.Value;

            // A size of zero, a negative size or no size at all leaves Size unset.
            if (size != null && size > 0)
                p.Size = size.Value;
        }
        /// <summary>
        /// gets the value of a parameter
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns></returns>
        public override object GetParameterValue(IDataParameter parameter)
        {
            if (!(parameter is NpgsqlParameter))
                throw new Exception("Unknown parameter type.");

            NpgsqlParameter p = parameter as NpgsqlParameter;
            return p.Value;
        }
        /// <summary>
        /// Gets an array of common connection string formats
        /// </summary>
        /// <returns></returns>
        public override string[] GetTemplateConnectionStrings()
        {
            // The templates are built one after another on a single builder, so each one starts
            // from the state the previous one left behind.
            List<string> results = new List<string>();
            // bane password
            NpgsqlConnectionStringBuilder conn = new NpgsqlConnectionStringBuilder();
            conn.Database = "myDataBase";
            conn.Host = "myServerAddress";
            conn.UserName = "myUsername";
            conn.Password = "myPassword";
            results.Add(conn.ConnectionString);
            // integrated security
            conn.Remove("User Id");
            conn.Remove("Password");
            conn.IntegratedSecurity = true;
            results.Add(conn.ConnectionString);
            // with timeout
            conn.ConnectionLifeTime = 20;
            results.Add(conn.ConnectionString);
            // local server templates
            conn.Clear();
            conn.Database = "test_dat";
            conn.Host = "localhost";
            conn.UserName = "postgres";
            conn.Password = "admin";
            results.Add(conn.ConnectionString);

            return results.ToArray();
        }

        /// <summary>
        /// Returns a Hashtable that holds information of the table columns
        /// Hashmap for column name and type
        /// </summary>
        /// <param name="connectionString"></param>
        /// <param name="tableName"></param>
		public override Dictionary<string, string> GetColumnsWithType(string connectionString, string tableName, string schemaName)
        {
            ServerInfo server = GetDatabase(connectionString);
            string query = ScriptStorage.GetColumns(tableName, schemaName);
            DataSet ds = server.ExecuteWithResults(query);
            Dictionary<string, string> columns = new Dictionary<string, string>();
            // Add throws if the query returns the same column name twice.
            foreach (DataRow row in ds.Tables[0].Rows)
            {
                string type = (string)row["DATA_TYPE"];
                string size = GetSize(row);
                columns.Add(
                    (string)row["COLUMN_NAME"],
                    type + size);
            }
            return columns;
        }

		public override DBColumnInfo[] GetColumnInfos(string connectionString, string tableName, string schemaName)
		{
			DateTime start = DateUtilities.Now();
			if(log.IsDebugEnabled)
				log.Debug("Start GetColumnInfos tableName = {0}, schemaName = {1}", tableName, schemaName);
			
			string query = ScriptStorage.GetColumns(tableName, schemaName);
			// The server object is disposed when the column read finishes.
			using (ServerInfo server = GetDatabase(connectionString))
			{
				DataSet ds = server.ExecuteWithResults(query);

				// DBType keeps the size suffix, and Type is resolved from DATA_TYPE with it too.
				DBColumnInfo[] result = ds.Tables[0].Rows.Cast<DataRow>().Select(row =>
					new DBColumnInfo
					{
						Name = (string)row["COLUMN_NAME"],
						DBType = ((string)row["DATA_TYPE"]) + GetSize(row),
						IsNullable = (string)row["is_nullable"] == "YES",
						DefaultValue = row["column_default"] != null && row["column_default"] != DBNull.Value ? row["column_default"] : null,
						Type = ConvertDBTypeToNetType((string)row["DATA_TYPE"] + GetSize(row)).FullName
					}).ToArray();
				if(log.IsDebugEnabled)
					log.Debug(String.Format("Completed Driver GetColumnInfos tableName = {0}, schemaName = {1}. It  took: {2}" ,tableName ,schemaName,DateUtilities.Now().Subtract(start)));
				return result;
			}
		}

		public override DBParameterInfo[] GetParameters(string connectionString, string procedureName, string schemaName)
		{
			if (String.IsNullOrEmpty(connectionString))
				throw new ArgumentNullException("connectionString");
			if (String.IsNullOrEmpty(connectionString))
				throw new ArgumentNullException("procedureName");

			ServerInfo server = GetDatabase(connectionString);

			DataSet ds = server.ExecuteWithResults(scriptStorage.GetParameters(procedureName,schemaName));

			List<DBParameterInfo> result = new List<DBParameterInfo>();
			foreach (DataRow row in ds.Tables[0].Rows)
			{
				// Unnamed parameters come back as null or DBNull and are treated as an empty name.
				string name = row["PARAMETER_NAME"] != null && row["PARAMETER_NAME"] !=  DBNull.Value? (string)row["PARAMETER_NAME"] : String.Empty;
				string type = (string)row["DATA_TYPE"];
				
				string parameterMode = (string) row["PARAMETER_MODE"];
				int ordinalPosition = (int)row["ORDINAL_POSITION"];


				string size = GetSize(row);
				// Any mode other than "INOUT" or "OUT", including "IN", is treated as input.
				ParameterDirection direction = ParameterDirection.Input;
				if (parameterMode == "INOUT")
					direction = ParameterDirection.InputOutput;
				else if (parameterMode == "OUT")
					direction = ParameterDirection.Output;

				// A parameter without a name is named by its position, so ordinal 2 becomes "$2".
				if (String.IsNullOrEmpty(name))
					name = string.Format("${0}", ordinalPosition);
				// The type with its size is passed to the conversion, which strips the size again
				// before lookup.
				result.Add(new DBParameterInfo(name, type + size, ConvertDBTypeToNetType(type + size).FullName, direction));
			}
			return result.ToArray();
		}

		/// <summary>
		/// Returns a <see cref="Dictionary{TKey,TValue}"/> where the key is 
		/// set with a <see cref="string"/>
		/// The string holds : databasename,tablename
		/// </summary>
		/// <param name="connectionString">it can be "parent" connection string (without the specific database </param>
		/// <returns></returns>
		public override Dictionary<DBTableInfo, Dictionary<string, string>> GetAllColumnsWithType(string connectionString)
		{
			ServerInfo server = GetDatabase(connectionString);
			string query = ScriptStorage.GetColumns();
			DataSet ds = server.ExecuteWithResults(query);
			// The comparer decides when two DBTableInfo keys count as the same table, so the
			// Contains check below relies on it to group the rows.
			Dictionary<DBTableInfo, Dictionary<string, string>> tables = new Dictionary<DBTableInfo, Dictionary<string, string>>(new DBTableInfoComparer());
			foreach (DataRow row in ds.Tables[0].Rows)
			{
				string tableName = (string)row["TABLE_NAME"];
				string sName = (string)row["TABLE_SCHEMA"];
				// A null catalog is stored as an empty string so that it still forms a valid table
				// key.
				string database = row["TABLE_CATALOG"] != null && row["TABLE_CATALOG"] != DBNull.Value ? (string)row["TABLE_CATALOG"] : String.Empty;
				string columnName = (string)row["COLUMN_NAME"];
				string type = (string)row["DATA_TYPE"];
				string size = GetSize(row);
				DBTableInfo info = new DBTableInfo(database, sName, tableName);
				// The first row of a table creates its column map, and later rows add to it. A
				// repeated column name within one table makes Add throw.
				bool alreadyHaveTable = tables.Keys.Contains(info);
				if (alreadyHaveTable)
				{
					tables[info].Add(columnName, type + size);
				}
				else
				{
					Dictionary<string, string> columns = new Dictionary<string, string>();
					columns.Add(columnName, type + size);
					tables.Add(info, columns);
				}
			}
			return tables;
		}
        /// <summary>
        /// Returns a hashtable with all the tables in it
        /// Only the tables are returned no other object such
        /// as views etc. are not returned
        /// Hashmap for table(ex. zdcUser) and Type(ex. model)
        /// </summary>		
        /// <param name="connectionString"></param>
        public override DBFullTableInfo[] GetTableInfos(string connectionString)
        {
            // "BASE TABLE" and "VIEW" are the TABLE_TYPE values used by INFORMATION_SCHEMA.TABLES.
            return GetTableOrViewInfos(connectionString, "BASE TABLE");
        }

        /// <summary>
        /// Returns a hashtable with all the Views in it
        /// Only the Views are returned no other object such
        /// as tables etc. are not returned
        /// Hashmap for table(ex. zdcUser) and Type(ex. model)
        /// </summary>		
        /// <param name="connectionString"></param>
        public override DBFullTableInfo[] GetViewInfos(string connectionString)
        {
            return GetTableOrViewInfos(connectionString, "VIEW");
        }

        private DBFullTableInfo[] GetTableOrViewInfos(string connectionString, string tableType)
        {
            // Primary keys for all tables are read once, up front, and then looked up per table in
            // the loop instead of being queried each time.
            var primaryKeysInfo = GetAllPrimaryKeys(connectionString);

            ServerInfo server = GetDatabase(connectionString);
            // tableType is formatted straight into the SQL text. The schemata join drops
            // information_schema and every schema whose name starts with pg_. One row comes back
            // per column, so the loop below groups the rows by table.
            string query = string.Format(
                @"SELECT * FROM INFORMATION_SCHEMA.COLUMNS cl inner join (SELECT * from INFORMATION_SCHEMA.TABLES where TABLE_TYPE = '{0}') t "+
                @" on  t.TABLE_NAME = cl.TABLE_NAME and t.TABLE_SCHEMA = cl.TABLE_SCHEMA "+ 
                 @" inner join (select schema_name from information_schema.schemata where schema_name <> 'information_schema' and schema_name !~ E'^pg_') sh on t.TABLE_SCHEMA = sh.schema_name" , tableType);
            DataSet ds = server.ExecuteWithResults(query);
            var result = new List<DBFullTableInfo>();
            foreach (DataRow row in ds.Tables[0].Rows)
            {
                var column = new DBColumnInfo()
                {
                    Name = (string)row["column_name"],
                    DBType = ((string)row["data_type"]) + GetSize(row),
                    IsNullable = (string)row["is_nullable"] == "YES",
                    DefaultValue = row["column_default"] != null && row["column_default"] != DBNull.Value ? row["column_default"] : null,
                    Type = ConvertDBTypeToNetType((string)row["data_type"] + GetSize(row)).FullName
                };

                string tableName = (string)row["TABLE_NAME"];
                string sName = (string)row["TABLE_SCHEMA"];

                string catalog = row["TABLE_CATALOG"] != null && row["TABLE_CATALOG"] != DBNull.Value ? (string)row["TABLE_CATALOG"] : String.Empty;
                // Tables are matched on name and schema only. The catalog is not part of the
                // match, so later rows for the same table just add a column to the first entry.
                if (result.Exists(t => t.TableName == tableName && t.SchemaName == sName))
                {
                    // The column array is rebuilt on every extra column, so column order follows
                    // the order of rows in the result set.
                    result.First(t => t.TableName == tableName  && t.SchemaName == sName).ColumnInfo =
                        result.First(t => t.TableName == tableName && t.SchemaName == sName).ColumnInfo.Concat(
                        new[] { column }).ToArray();
                }
                else
                {
                    result.Add(new DBFullTableInfo(catalog, sName, tableName){
                        ColumnInfo = new[] { column },
                        PrimaryKeys = primaryKeysInfo.ContainsKey(new DBTableInfo(catalog,sName,tableName)) ?primaryKeysInfo[new DBTableInfo(catalog,sName,tableName)] : null,
						IdentityColumn = DoesSupportIdentityColumn ? GetIdentityColumn(connectionString, tableName, sName) : String.Empty
                    });
                }
            }
            var resultArray =  result.ToArray();
            return resultArray;
        }

        public override DBProcedureInfo[] GetProcedures(string connectionString)
        {
            ServerInfo server = GetDatabase(connectionString);
            string query = ScriptStorage.GetProcedures();
            DataSet ds = server.ExecuteWithResults(query);
            var result = new List<DBProcedureInfo>();
            foreach (DataRow row in ds.Tables[0].Rows)
            {
                string name = (string)row["ROUTINE_NAME"];
                string schemaName = (string)row["ROUTINE_SCHEMA"];
                // A null catalog becomes an empty string. SpecificName is kept because overloaded
                // routines share a name but differ in specific name.
                string catalog = row["ROUTINE_CATALOG"] != null && row["ROUTINE_CATALOG"] != DBNull.Value ? (string)row["ROUTINE_CATALOG"] : String.Empty;
                string specificName = (string)row["SPECIFIC_NAME"];
                var proc = new DBProcedureInfo(catalog, schemaName, name);
                proc.SpecificName = specificName;
                result.Add(proc);
            }
            return result.ToArray();
        }

        /// <summary>
        /// Builds the size suffix that is appended to a type name. For example, a length of 50
        /// gives "(50)", a length of -1 gives "(max)", precision 10 with scale 2 gives "(10,2)",
        /// and precision 32 with no scale gives "(32)". A row with neither a length nor a precision
        /// gives "".
        /// </summary>
        private string GetSize(DataRow row)
        {
            string size = "";
            // Length is checked before precision, so a row carrying both only gets the length
            // suffix.
            if ((row["CHARACTER_MAXIMUM_LENGTH"] != null && (row["CHARACTER_MAXIMUM_LENGTH"] != DBNull.Value)))
            {
                int maxLength = (int)row["CHARACTER_MAXIMUM_LENGTH"];
                if (maxLength != -1)
                    size = string.Format("({0})", maxLength);
                else
                    size = "(max)";
            }
            else if (row["NUMERIC_PRECISION"] != null && (row["NUMERIC_PRECISION"] != DBNull.Value))
            {
                int precision = (int)row["NUMERIC_PRECISION"];
                // An integer column with precision 32 and scale 0 comes out as "integer(32,0)",
                // which is the form DBTypesAreSynonim accepts as equal to "integer".
                if (row["NUMERIC_SCALE"] != null && (row["NUMERIC_SCALE"] != DBNull.Value))
                {
                    int scale = (int)row["NUMERIC_SCALE"];
                    size = string.Format("({0},{1})", precision, scale);

                }
                else
                {
                    size = string.Format("({0})", precision);
                }
            }
            return size;
        }

        public override object GetLastInsertedID(string connectionString, string tableName, string schemaName)
        {
            ServerInfo server = GetDatabase(connectionString);
            // The sequence name is built as table_column_seq; for table orders with identity
            // column id this gives orders_id_seq. Single quotes are doubled because the name is
            // placed inside a SQL string literal below.
            var identityName = $"{tableName}_{GetIdentityColumn(connectionString,tableName, schemaName)}_seq".Replace("'", "''");
            // CURRVAL returns the value that nextval last produced for this sequence in the
            // current session, so the insert must have run on the same session as this query.
            string query = $"SELECT CURRVAL('{identityName}') AS LastValue";
            DataSet ds = server.ExecuteWithResults(query);

            // The query returns exactly one row, so Rows[0] is read without checking the row
            // count.
            DataRow row = ds.Tables[0].Rows[0];
            if (row != null && row["LastValue"] != null && row["LastValue"] != DBNull.Value)
                return row["LastValue"];

            return null;
        }
	}
}
