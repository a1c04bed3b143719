/*
 * Implements the SQL Server side of the ORM's database interface. The constructors fill typeMap,
 * which ties each DataBaseFieldType to a SQL type name, a .NET type and an SqlDbType;
 * GetTypeMatching, SetupParameterType and GetAvailableDBTypes all read from it. Connection strings
 * are parsed and built with SqlConnectionStringBuilder, and schema information is read from
 * INFORMATION_SCHEMA and sys views through ServerInfo connections from GetDatabase. Column changes
 * run as ALTER TABLE statements, copies and restores run MSSQLScriptStorage scripts on the
 * server-level connection, and BulkCopy loads DataTables through SqlBulkCopy.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using TorveNor.Data.DataTypes;
using TorveNor.ServiceLayer;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;

namespace TorveNor.Data.ORMapper.DatabaseDrivers
{
    /// <summary>
    /// Database driver for Microsoft SQL Server. Its scripts come from MSSQLScriptStorage; names
    /// are quoted with square brackets, and bulk loads go through SqlBulkCopy.
    /// </summary>
    public class MSSQLDatabaseInterface : AbstractDatabaseInterface, IBulkCopy
    {
        private static Log log = new Log("MSSQL Database");

        /// <summary>
        /// Shared instance returned by GetInstance; it is built with the parameterless constructor,
        /// so it has no connection string holder.
        /// </summary>
        private static MSSQLDatabaseInterface _driver;

        /// <summary>
        /// The first character is a letter, underscore, @ or #, followed by up to 127 word
        /// characters, @, $ or #, so 128 characters at most. Example: Order_1 matches; 1Order and
        /// Order-1 do not.
        /// </summary>
        internal const string MSSQL_IDENTIFIER_REGEXP = "^[a-zA-Z_@#]{1}[\\w@$#]{0,127}$";

        /// <summary>
        /// Source of the column, parameter, copy and restore scripts this driver runs.
        /// </summary>
        private IScriptStorage scriptStorage = new MSSQLScriptStorage();

        /// <summary>
        /// Maps each field type to a SQL type name, a .NET type and an SqlDbType.
        /// </summary>
        private readonly SyncDictionary<DataBaseFieldType, TypeMatching<SqlDbType>> typeMap = new SyncDictionary<DataBaseFieldType, TypeMatching<SqlDbType>>();

        /// <summary>
        /// Exposed through RESERVED_KEYWORDS. The entries are upper case, and one of them, WITHIN
        /// GROUP, is two words.
        /// </summary>
        private static readonly string[] reservedKeywords = new string[]
        {
            "ADD", "ALL", "ALTER", "AND", "ANY", "AS", "ASC", "AUTHORIZATION", "BACKUP", "BEGIN", "BETWEEN", "BREAK", "BROWSE", "BULK", "BY",
            "CASCADE", "CASE", "CHECK", "CHECKPOINT", "CLOSE", "CLUSTERED", "COALESCE", "COLLATE", "COLUMN", "COMMIT", "COMPUTE", "CONSTRAINT",
            "CONTAINS", "CONTAINSTABLE", "CONTINUE", "CONVERT", "CREATE", "CROSS", "CURRENT", "CURRENT_DATE", "CURRENT_TIME", "CURRENT_TIMESTAMP",
            "CURRENT_USER", "CURSOR", "DATABASE", "DBCC", "DEALLOCATE", "DECLARE", "DEFAULT", "DELETE", "DENY", "DESC", "DISK", "DISTINCT",
            "DISTRIBUTED", "DOUBLE", "DROP", "DUMP", "ELSE", "END", "ERRLVL", "ESCAPE", "EXCEPT", "EXEC", "EXECUTE", "EXISTS", "EXIT", "EXTERNAL",
            "FETCH", "FILE", "FILLFACTOR", "FOR", "FOREIGN", "FREETEXT", "FREETEXTTABLE", "FROM", "FULL", "FUNCTION", "GOTO", "GRANT", "GROUP",
            "HAVING", "HOLDLOCK", "IDENTITY", "IDENTITY_INSERT", "IDENTITYCOL", "IF", "IN", "INDEX", "INNER", "INSERT", "INTERSECT", "INTO", "IS",
            "JOIN", "KEY", "KILL", "LEFT", "LIKE", "LINENO", "LOAD", "MERGE", "NATIONAL", "NOCHECK", "NONCLUSTERED", "NOT", "NULL", "NULLIF",
            "OF", "OFF", "OFFSETS", "ON", "OPEN", "OPENDATASOURCE", "OPENQUERY", "OPENROWSET", "OPENXML", "OPTION", "OR", "ORDER", "OUTER", "OVER",
            "PERCENT", "PIVOT", "PLAN", "PRECISION", "PRIMARY", "PRINT", "PROC", "PROCEDURE", "PUBLIC", "RAISERROR", "READ", "READTEXT",
            "RECONFIGURE", "REFERENCES", "REPLICATION", "RESTORE", "RESTRICT", "RETURN", "REVERT", "REVOKE", "RIGHT", "ROLLBACK", "ROWCOUNT",
            "ROWGUIDCOL", "RULE", "SAVE", "SCHEMA", "SECURITYAUDIT", "SELECT", "SEMANTICKEYPHRASETABLE", "SEMANTICSIMILARITYDETAILSTABLE",
            "SEMANTICSIMILARITYTABLE", "SESSION_USER", "SET", "SETUSER", "SHUTDOWN", "SOME", "STATISTICS", "SYSTEM_USER", "TABLE", "TABLESAMPLE",
            "TEXTSIZE", "THEN", "TO", "TOP", "TRAN", "TRANSACTION", "TRIGGER", "TRUNCATE", "TRY_CONVERT", "TSEQUAL", "UNION", "UNIQUE", "UNPIVOT",
            "UPDATE", "UPDATETEXT", "USE", "USER", "VALUES", "VARYING", "VIEW", "WAITFOR", "WHEN", "WHERE", "WHILE", "WITH", "WITHIN GROUP",
            "WRITETEXT"
        };

        /// <summary>
        /// Both constructors fill the type map; without it every GetTypeMatching call would throw.
        /// </summary>
        public MSSQLDatabaseInterface()
        {
            InitTypeMapping();
        }

        /// <summary>
        /// Hands the connection string holder to the base class; the type map is filled the same
        /// way.
        /// </summary>
        public MSSQLDatabaseInterface(IConnectionStringHolder connectionStringHolder) : base(connectionStringHolder)
        {
            InitTypeMapping();
        }

        /// <summary>
        /// Returns a shared instance that is created on first use.
        /// </summary>
        public static MSSQLDatabaseInterface GetInstance()
        {
            // Later calls return the instance made by the first one.
            if (_driver != null)
            {
                return _driver;
            }
            return _driver ?? (_driver = new MSSQLDatabaseInterface());
        }

        private void InitTypeMapping()
        {
            // Clearing first means a repeated run leaves exactly one entry per field type.
            if (this.typeMap.Count != 0)
                this.typeMap.Clear();
            // Each entry holds the SQL type name, the .NET type and the SqlDbType. Several field
            // types share a SQL name, such as bigint for Int64, UInt32 and TimeSpan.
            this.typeMap.Add(DataBaseFieldType.t_bool, new TypeMatching<SqlDbType>("bit", typeof(bool), SqlDbType.Bit));
            this.typeMap.Add(DataBaseFieldType.t_byte, new TypeMatching<SqlDbType>("tinyint", typeof(byte), SqlDbType.TinyInt));
            this.typeMap.Add(DataBaseFieldType.t_char, new TypeMatching<SqlDbType>("nchar", typeof(char), SqlDbType.NChar));
            this.typeMap.Add(DataBaseFieldType.t_DateTime, new TypeMatching<SqlDbType>("datetime", typeof(DateTime), SqlDbType.DateTime));
            // TimeSpan has two mappings: t_Time uses the SQL time type and t_TimeSpan a bigint
            // column.
            this.typeMap.Add(DataBaseFieldType.t_Time, new TypeMatching<SqlDbType>("time", typeof(TimeSpan), SqlDbType.Time));
            this.typeMap.Add(DataBaseFieldType.t_TimeSpan, new TypeMatching<SqlDbType>("bigint", typeof(TimeSpan), SqlDbType.BigInt));
            this.typeMap.Add(DataBaseFieldType.t_decimal, new TypeMatching<SqlDbType>("decimal", typeof(Decimal), SqlDbType.Decimal));
            this.typeMap.Add(DataBaseFieldType.t_double, new TypeMatching<SqlDbType>("float", typeof(double), SqlDbType.Float));
            this.typeMap.Add(DataBaseFieldType.t_Int16, new TypeMatching<SqlDbType>("smallint", typeof(short), SqlDbType.SmallInt));
            this.typeMap.Add(DataBaseFieldType.t_Int32, new TypeMatching<SqlDbType>("int", typeof(int), SqlDbType.Int));
            this.typeMap.Add(DataBaseFieldType.t_Int64, new TypeMatching<SqlDbType>("bigint", typeof(long), SqlDbType.BigInt));
            // Types without an SQL counterpart take a wider type: sbyte and ushort use int, uint
            // uses bigint and ulong uses decimal.
            this.typeMap.Add(DataBaseFieldType.t_SByte, new TypeMatching<SqlDbType>("int", typeof(sbyte), SqlDbType.Int));
            this.typeMap.Add(DataBaseFieldType.t_Single, new TypeMatching<SqlDbType>("real", typeof(float), SqlDbType.Real));
            this.typeMap.Add(DataBaseFieldType.t_String, new TypeMatching<SqlDbType>("nvarchar", typeof(string), SqlDbType.NVarChar));
            // Enums map to nvarchar, with Enum as the .NET type.
            this.typeMap.Add(DataBaseFieldType.t_Enum, new TypeMatching<SqlDbType>("nvarchar", typeof(Enum), SqlDbType.NVarChar));
            this.typeMap.Add(DataBaseFieldType.t_UInt16, new TypeMatching<SqlDbType>("int", typeof(ushort), SqlDbType.Int));
            this.typeMap.Add(DataBaseFieldType.t_UInt32, new TypeMatching<SqlDbType>("bigint", typeof(uint), SqlDbType.BigInt));
            this.typeMap.Add(DataBaseFieldType.t_UInt64, new TypeMatching<SqlDbType>("decimal", typeof(ulong), SqlDbType.Decimal));
            this.typeMap.Add(DataBaseFieldType.t_Guid, new TypeMatching<SqlDbType>("uniqueidentifier", typeof(Guid), SqlDbType.UniqueIdentifier));
            // t_byteArray and t_binary are the same mapping, varbinary(max).
            this.typeMap.Add(DataBaseFieldType.t_byteArray, new TypeMatching<SqlDbType>("varbinary(max)", typeof(byte[]), SqlDbType.VarBinary));
            this.typeMap.Add(DataBaseFieldType.t_binary, new TypeMatching<SqlDbType>("varbinary(max)", typeof(byte[]), SqlDbType.VarBinary));
            // t_Text gets nvarchar(max), while t_String's nvarchar name carries no size of its
            // own.
            this.typeMap.Add(DataBaseFieldType.t_Text, new TypeMatching<SqlDbType>("nvarchar(max)", typeof(string), SqlDbType.NVarChar));
            // t_Date uses the Date type here, whereas ConvertDBTypeToNetType turns a date column
            // into DateTime.
            this.typeMap.Add(DataBaseFieldType.t_Date, new TypeMatching<SqlDbType>("date", typeof(Date), SqlDbType.Date));
            this.typeMap.Add(DataBaseFieldType.t_XML, new TypeMatching<SqlDbType>("xml", typeof(string), SqlDbType.Xml));
            // The nullable entries repeat the SQL name and SqlDbType of their non-nullable forms;
            // only the .NET type differs.
            this.typeMap.Add(DataBaseFieldType.t_Nullable_bool, new TypeMatching<SqlDbType>("bit", typeof(bool?), SqlDbType.Bit));
            this.typeMap.Add(DataBaseFieldType.t_Nullable_byte, new TypeMatching<SqlDbType>("tinyint", typeof(byte?), SqlDbType.TinyInt));
            this.typeMap.Add(DataBaseFieldType.t_Nullable_char, new TypeMatching<SqlDbType>("nchar", typeof(char?), SqlDbType.NChar));
            this.typeMap.Add(DataBaseFieldType.t_Nullable_DateTime, new TypeMatching<SqlDbType>("datetime", typeof(DateTime?), SqlDbType.DateTime));
            this.typeMap.Add(DataBaseFieldType.t_Nullable_TimeSpan, new TypeMatching<SqlDbType>("bigint", typeof(TimeSpan?), SqlDbType.BigInt));
            this.typeMap.Add(DataBaseFieldType.t_Nullable_decimal, new TypeMatching<SqlDbType>("decimal", typeof(Decimal?), SqlDbType.Decimal));
            this.typeMap.Add(DataBaseFieldType.t_Nullable_double, new TypeMatching<SqlDbType>("float", typeof(double?), SqlDbType.Float));
            this.typeMap.Add(DataBaseFieldType.t_Nullable_Int16, new TypeMatching<SqlDbType>("smallint", typeof(short?), SqlDbType.SmallInt));
            this.typeMap.Add(DataBaseFieldType.t_Nullable_Int32, new TypeMatching<SqlDbType>("int", typeof(int?), SqlDbType.Int));
            this.typeMap.Add(DataBaseFieldType.t_Nullable_Int64, new TypeMatching<SqlDbType>("bigint", typeof(long?), SqlDbType.BigInt));
            this.typeMap.Add(DataBaseFieldType.t_Nullable_SByte, new TypeMatching<SqlDbType>("int", typeof(sbyte?), SqlDbType.Int));
            this.typeMap.Add(DataBaseFieldType.t_Nullable_Single, new TypeMatching<SqlDbType>("real", typeof(float?), SqlDbType.Real));
            this.typeMap.Add(DataBaseFieldType.t_Nullable_UInt16, new TypeMatching<SqlDbType>("int", typeof(ushort?), SqlDbType.Int));
            this.typeMap.Add(DataBaseFieldType.t_Nullable_UInt32, new TypeMatching<SqlDbType>("bigint", typeof(uint?), SqlDbType.BigInt));
            this.typeMap.Add(DataBaseFieldType.t_Nullable_UInt64, new TypeMatching<SqlDbType>("decimal", typeof(ulong?), SqlDbType.Decimal));
            this.typeMap.Add(DataBaseFieldType.t_Nullable_Guid, new TypeMatching<SqlDbType>("uniqueidentifier", typeof(Guid?), SqlDbType.UniqueIdentifier));
            // Primary key fields are nvarchar strings.
            this.typeMap.Add(DataBaseFieldType.t_PK_Field, new TypeMatching<SqlDbType>("nvarchar", typeof(string), SqlDbType.NVarChar));
            // The only varchar mapping; every other string field type is Unicode.
            this.typeMap.Add(DataBaseFieldType.t_NonUnicode_String, new TypeMatching<SqlDbType>("varchar", typeof(string), SqlDbType.VarChar));
        }

        public override DataBaseTypeEnum DatabaseType => DataBaseTypeEnum.MSSQL;

        /// <summary>
        /// Connections, commands, parameters and readers are the SqlClient provider types.
        /// </summary>
        public override Type ConnectionType => typeof(SqlConnection);

        public override Type CommandType => typeof(SqlCommand);

        public override Type ParameterType => typeof(SqlParameter);

        public override Type ReaderType => typeof(SqlDataReader);

        public override Type EnumDbType => typeof(SqlDbType);

        public override IScriptStorage ScriptStorage => this.scriptStorage;

        /// <summary>
        /// Matches the 128 characters that MSSQL_IDENTIFIER_REGEXP allows.
        /// </summary>
        public override int MaxLengthIndetifier => 128;

        /// <summary>
        /// 4000 is the largest size an nvarchar parameter can declare without (max).
        /// </summary>
        public override int MaxSizeOfStringParameter => 4000;

        /// <summary>
        /// The earliest value SqlDateTime, and so the SQL datetime type, can hold.
        /// </summary>
        public override DateTime MinDate => SqlDateTime.MinValue.Value;

        /// <summary>
        /// Tables, fields and general quoting all use square brackets.
        /// </summary>
        public override string TableOpenQuote => "[";

        public override string TableCloseQuote => "]";

        public override string FieldOpenQuote => "[";

        public override string FieldCloseQuote => "]";

        public override string QuotePrefix => "[";

        public override string QuoteSuffix => "]";

        /// <summary>
        /// Merge statements, saving by merge, read uncommitted and table hints are all reported as
        /// available for this server.
        /// </summary>
        public override bool DoesSupportMerge => true;

        public override bool CanBeSavedByMerge => true;

        public override bool DoesSupportReadUncommited => true;

        public override bool DoesSupportTableHint => true;

        /// <summary>
        /// Only GO and go act as batch separators; other casings such as Go are not listed.
        /// </summary>
        public override string[] CommandDelimiters => new string[] { "GO", "go" };

        public override string[] RESERVED_KEYWORDS => reservedKeywords;

        /// <summary>
        /// Schema changes are always allowed for this driver.
        /// </summary>
        public override bool CanModifySchema()
        {
            return true;
        }

        public override DbConnectionStringBuilder CreateConnectionStringBuilder()
        {
            return new SqlConnectionStringBuilder();
        }

        /// <summary>
        /// Returns the database name, plus the same connection string without it, which addresses
        /// the server alone (to create or drop the database, for example).
        /// </summary>
        public override void ParseConnectionString(string connectionString, out string dbName, out string serverConnectionString)
        {
            // Example: Data Source=srv;Initial Catalog=shop;User ID=u gives dbName shop and the
            // server string Data Source=srv;User ID=u.
            try
            {
                SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder(connectionString);
                dbName = builder.InitialCatalog;
                builder.Remove("Initial Catalog");
                serverConnectionString = builder.ConnectionString;
            }
            catch (Exception innerException) when (innerException is KeyNotFoundException || innerException is ArgumentException)
            {
                throw new LoggedException("error parsing connection string ", innerException);
            }
        }

        public override ConnectionStringInfo GetConnectionStringInfo(string connectionString)
        {
            try
            {
                // Reads database, user and data source first, then removes the catalog to build
                // the server string, as ParseConnectionString does.
                SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder(connectionString);
                ConnectionStringInfo result = new ConnectionStringInfo();
                result.DatabaseName = builder.InitialCatalog;
                result.UserID = builder.UserID;
                result.DataSource = builder.DataSource;
                builder.Remove("Initial Catalog");
                result.ServerConnectionString = builder.ConnectionString;
                return result;
            }
            catch (Exception innerException) when (innerException is KeyNotFoundException || innerException is ArgumentException)
            {
                throw new LoggedException("error parsing connection string ", innerException);
            }
        }

        /// <summary>
        /// Returns an empty string for a null or empty dictionary. Otherwise the keys Initial
        /// Catalog, Data Source and Integrated Security must be present, with User Name and Password
        /// also needed when integrated security is off; UseSSL turns on encryption.
        /// </summary>
        public override string CreateConnectionString(Dictionary<string, object> parameters)
        {
            if (parameters == null || parameters.Count == 0)
            {
                return string.Empty;
            }
            SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder();
            // The required keys are read by indexer, so a missing one throws KeyNotFoundException
            // and a value of another type throws InvalidCastException.
            builder.InitialCatalog = (string)parameters["Initial Catalog"];
            builder.DataSource = (string)parameters["Data Source"];
            // With integrated security the User Name and Password keys are not read at all.
            if ((bool)parameters["Integrated Security"])
            {
                builder.IntegratedSecurity = true;
            }
            else
            {
                builder.UserID = (string)parameters["User Name"];
                builder.Password = (string)parameters["Password"];
            }
            object useSsl;
            // UseSSL is optional and counts only as a boolean true; a string "true" is ignored.
            if (parameters.TryGetValue("UseSSL", out useSsl) && useSsl is bool && (bool)useSsl)
            {
                builder.Encrypt = true;
            }
            return builder.ConnectionString;
        }

        /// <summary>
        /// A logging command wrapper is unwrapped first, because SqlDataAdapter needs the native
        /// SqlCommand. Any other command type throws.
        /// </summary>
        public override IDataAdapter CreateAdapter(IDbCommand cmd)
        {
            // GetNativeCommand yields the command a wrapper holds, so wrapped and plain commands
            // both reach the SqlCommand check.
            IDbCommand dbCommand = cmd is IDBCommandWrapper ? ((IDBCommandWrapper)cmd).GetNativeCommand() : cmd;
            SqlCommand sqlCommand = dbCommand as SqlCommand;
            if (sqlCommand != null)
            {
                // Both CreateAdapter overloads wrap the adapter in DBAdapterLoggin.
                return new DBAdapterLoggin(new SqlDataAdapter(sqlCommand));
            }
            throw new LoggedException("Unknown command type.");
        }

        public override IDataAdapter CreateAdapter()
        {
            return new DBAdapterLoggin(new SqlDataAdapter());
        }

        public override IORMFieldConverter GetMappingConverter(Type t)
        {
            // Field converters come from the shared MSSQLORMConverterFactory.
            return MSSQLORMConverterFactory.GetInstance().GetTypeConverter(t);
        }

        public override ITypeMatching GetTypeMatching(DataBaseFieldType type)
        {
            TypeMatching<SqlDbType> result;
            // A field type missing from typeMap throws LoggedException instead of returning null,
            // so callers can use the result directly.
            if (!this.typeMap.TryGetValue(type, out result))
            {
                throw new LoggedException(string.Format("Type {0} is not supported.", type));
            }
            return result;
        }

        /// <summary>
        /// Only the part before "(" is matched, in lower case: "decimal(10,2)" gives decimal.
        /// Unknown names give object.
        /// </summary>
        public override Type ConvertDBTypeToNetType(string dbTypeName)
        {
            // Example: " NVARCHAR(max) " splits to " NVARCHAR", then trims and lowers to nvarchar,
            // giving string.
            switch (dbTypeName.Split('(')[0].Trim().ToLower())
            {
                case "bit":
                    return typeof(bool);
                case "tinyint":
                    return typeof(byte);
                case "smallint":
                    return typeof(short);
                case "int":
                    return typeof(int);
                case "bigint":
                    return typeof(long);
                case "decimal":
                case "numeric":
                case "money":
                case "smallmoney":
                    return typeof(decimal);
                case "float":
                    return typeof(double);
                case "real":
                    return typeof(float);
                // date columns map to DateTime here, although typeMap gives t_Date the Date type.
                case "date":
                case "datetime":
                case "datetime2":
                case "smalldatetime":
                    return typeof(DateTime);
                case "datetimeoffset":
                    return typeof(DateTimeOffset);
                case "time":
                    return typeof(TimeSpan);
                case "uniqueidentifier":
                    return typeof(Guid);
                case "char":
                case "nchar":
                case "varchar":
                case "nvarchar":
                case "text":
                case "ntext":
                case "xml":
                case "sysname":
                    return typeof(string);
                case "binary":
                case "varbinary":
                case "image":
                // timestamp and rowversion read as byte arrays, like the binary types.
                case "timestamp":
                case "rowversion":
                    return typeof(byte[]);
                default:
                    // Unlisted names, such as sql_variant, give object.
                    return typeof(object);
            }
        }

        public override string[] GetAvailableDBTypes()
        {
            // Each SQL name appears once even when several field types share it, so bigint, int
            // and nvarchar are listed once each.
            return this.typeMap.Values.Select(t => t.DataBaseType).Distinct().ToArray();
        }

        /// <summary>
        /// Type names match ignoring case and a "(max)" or size suffix that only one of them has,
        /// and the synonyms numeric/decimal, rowversion/timestamp and sysname/nvarchar(128).
        /// </summary>
        public override bool DBTypesAreSynonim(string type1, string type2)
        {
            // Two nulls are synonyms; a null and a non-null never are.
            if (type1 == null || type2 == null)
            {
                return type1 == type2;
            }
            string first = type1.Trim().ToLower();
            string second = type2.Trim().ToLower();
            if (first == second)
            {
                return true;
            }
            // sysname matches only nvarchar(128) written out in full; sysname against plain
            // nvarchar gives false further down.
            if ((first == "sysname" && second == "nvarchar(128)") || (first == "nvarchar(128)" && second == "sysname"))
            {
                return true;
            }
            string firstBase = first.Split('(')[0];
            string secondBase = second.Split('(')[0];
            // numeric and decimal are treated as one base, but sizes still count: numeric(10,2)
            // and decimal(10,2) match, numeric(10,2) and decimal(12,2) do not.
            if ((firstBase == "numeric" && secondBase == "decimal") || (firstBase == "decimal" && secondBase == "numeric"))
            {
                firstBase = secondBase;
            }
            // rowversion and timestamp match whatever sizes are written.
            if ((firstBase == "rowversion" && secondBase == "timestamp") || (firstBase == "timestamp" && secondBase == "rowversion"))
            {
                return true;
            }
            // The bases must be equal, and either one side has no size or both have the same size
            // text. Examples: nvarchar and nvarchar(50) match; nvarchar(50) and nvarchar(max) do
            // not.
            return firstBase == secondBase && (first.IndexOf('(') < 0 || second.IndexOf('(') < 0 || first.Substring(first.IndexOf('(')) == second.Substring(second.IndexOf('(')));
        }

        /// <summary>
        /// Parts are joined as given, so Distinct, Where, GroupBy and OrderBy carry their own
        /// keywords. Top becomes "TOP n" and ForUpdate the UPDLOCK table hint.
        /// </summary>
        public override string GetSelectStatement(SelectStatementDefinition selectDefinition)
        {
            // A null definition gives an empty string, not a statement.
            if (selectDefinition == null)
            {
                return string.Empty;
            }
            // Example: Top 10 gives "TOP 10 " with a trailing space that separates it from the
            // field list.
            string top = selectDefinition.Top.HasValue ? string.Format("TOP {0} ", selectDefinition.Top.Value) : string.Empty;
            // No fields selects *; otherwise the names are joined with a comma and a space.
            string fields = selectDefinition.Fields.Length == 0 ? "*" : string.Join(", ", selectDefinition.Fields);
            // ForUpdate puts UPDLOCK and ROWLOCK on the table source, so the rows read stay locked
            // for update until the transaction ends.
            string tableSource = selectDefinition.TableSource + (selectDefinition.ForUpdate ? " WITH (UPDLOCK, ROWLOCK)" : string.Empty);
            // Example: Distinct "distinct ", Top 5, fields a and b, table t and Where " where x =
            // 1" give "select distinct TOP 5 a, b from t where x = 1".
            string statement = "select " + selectDefinition.Distinct + top + fields + " from " + tableSource + selectDefinition.Where;
            // GroupBy and OrderBy always get a leading space, so empty ones leave only trailing
            // spaces.
            statement = statement + " " + selectDefinition.GroupBy;
            statement = statement + " " + selectDefinition.OrderBy;
            return statement;
        }

        /// <summary>
        /// The identifier must be a regular T-SQL identifier of at most 128 characters. A null
        /// return means the identifier is valid.
        /// </summary>
        public override string ValidateIdentifier(string identifier)
        {
            // The base class checks run first and their message wins; the T-SQL pattern is tested
            // only once they pass.
            string error = base.ValidateIdentifier(identifier);
            if (!string.IsNullOrEmpty(error))
            {
                return error;
            }
            // The pattern is anchored at both ends, so the whole identifier must match.
            if (!new Regex(MSSQL_IDENTIFIER_REGEXP).Match(identifier).Success)
            {
                return "The identifier does not match the MSSQL identifiers rules";
            }
            return null;
        }

        public override void SetupParameterType(IDataParameter parameter, DataBaseFieldType fieldType, byte? precision, byte? scale, int? size, bool isNullable)
        {
            // Only SqlParameter is accepted; a parameter of any other type throws.
            SqlParameter sqlParameter = parameter as SqlParameter;
            if (sqlParameter == null)
            {
                throw new LoggedException("Unknown parameter type.");
            }
            // The SqlDbType comes from typeMap; an unmapped field type throws in GetTypeMatching
            // before the parameter is changed.
            sqlParameter.SqlDbType = (this.GetTypeMatching(fieldType) as TypeMatching<SqlDbType>).DBType;
            sqlParameter.IsNullable = isNullable;
            // Precision and scale are set only when given, leaving the parameter's defaults
            // otherwise.
            if (precision.HasValue)
            {
                sqlParameter.Precision = precision.Value;
            }
            if (scale.HasValue)
            {
                sqlParameter.Scale = scale.Value;
            }
            // -1 stands for (max).
            if (size.HasValue && (size.Value > 0 || size.Value == -1))
            {
                // Zero and negative sizes other than -1 leave Size untouched. Example: 50 gives
                // nvarchar(50) for an NVarChar parameter and -1 gives nvarchar(max).
                sqlParameter.Size = size.Value;
            }
        }

        public override object GetParameterValue(IDataParameter parameter)
        {
            // Like SetupParameterType, this rejects parameters that are not SqlParameter.
            SqlParameter sqlParameter = parameter as SqlParameter;
            if (sqlParameter == null)
            {
                throw new LoggedException("Unknown parameter type.");
            }
            return sqlParameter.Value;
        }

        /// <summary>
        /// Sample connection strings: with a user, with integrated security, with a connection
        /// lifetime, and a local server one.
        /// </summary>
        public override string[] GetTemplateConnectionStrings()
        {
            // The samples build on one builder: the first has a user and password, the second
            // drops them for integrated security, the third adds a load balance timeout of 20, and
            // the fourth starts from a cleared builder with a local server.
            List<string> connectionStrings = new List<string>();
            SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder();
            builder.DataSource = "myServerAddress";
            builder.InitialCatalog = "myDataBase";
            builder.UserID = "myUsername";
            builder.Password = "myPassword";
            connectionStrings.Add(builder.ConnectionString);
            builder.Remove("User ID");
            builder.Remove("Password");
            builder.IntegratedSecurity = true;
            connectionStrings.Add(builder.ConnectionString);
            builder.LoadBalanceTimeout = 20;
            connectionStrings.Add(builder.ConnectionString);
            builder.Clear();
            builder.DataSource = "localhost";
            builder.InitialCatalog = "test_dat";
            builder.IntegratedSecurity = true;
            connectionStrings.Add(builder.ConnectionString);
            return connectionStrings.ToArray();
        }

        public override Dictionary<string, string> GetColumnsWithType(string connectionString, string tableName, string schemaName)
        {
            // One query from ScriptStorage.GetColumns; each column maps to its type name plus the
            // GetSize suffix, such as nvarchar(50) or decimal(18,2).
            using (ServerInfo database = this.GetDatabase(connectionString))
            {
                DataSet dataSet = database.ExecuteWithResults(this.ScriptStorage.GetColumns(tableName, schemaName));
                Dictionary<string, string> columnTypes = new Dictionary<string, string>();
                foreach (DataRow dataRow in dataSet.Tables[0].Rows)
                {
                    columnTypes.Add((string)dataRow["COLUMN_NAME"], (string)dataRow["DATA_TYPE"] + GetSize(dataRow));
                }
                return columnTypes;
            }
        }

        public override DBColumnInfo[] GetColumnInfos(string connectionString, string tableName, string schemaName)
        {
            using (ServerInfo database = this.GetDatabase(connectionString))
            {
                // Same rows as GetColumnsWithType, kept as DBColumnInfo; the .NET type is derived
                // from DATA_TYPE without the size suffix.
                return (from DataRow row in database.ExecuteWithResults(this.ScriptStorage.GetColumns(tableName, schemaName)).Tables[0].Rows
                        select new DBColumnInfo
                        {
                            // A DBNull default becomes null before ProcessDefaultValue, which then
                            // returns it unchanged.
                            Name = (string)row["COLUMN_NAME"],
                            DBType = (string)row["DATA_TYPE"] + GetSize(row),
                            IsNullable = (string)row["IS_NULLABLE"] == "YES",
                            DefaultValue = ProcessDefaultValue(row["COLUMN_DEFAULT"] != DBNull.Value ? row["COLUMN_DEFAULT"] : null),
                            Type = this.ConvertDBTypeToNetType((string)row["DATA_TYPE"]).FullName
                        }).ToArray();
            }
        }

        /// <summary>
        /// Column defaults are read back wrapped in brackets and quotes, e.g. ((0)) or (N'abc');
        /// they are returned without them.
        /// </summary>
        private object ProcessDefaultValue(object o)
        {
            // Non-string values, null included, are returned unchanged.
            string defaultText = o as string;
            if (defaultText == null)
            {
                return o;
            }
            // Outer brackets are removed while the text both starts with ( and ends with ).
            // Example: ((0)) becomes (0) and then 0.
            while (defaultText.Length >= 2 && defaultText.StartsWith("(") && defaultText.EndsWith(")"))
            {
                defaultText = defaultText.Substring(1, defaultText.Length - 2);
            }
            // The N prefix of a Unicode literal is dropped, so N'abc' becomes 'abc'.
            if (defaultText.StartsWith("N'") && defaultText.EndsWith("'"))
            {
                defaultText = defaultText.Substring(1);
            }
            if (defaultText.Length >= 2 && defaultText.StartsWith("'") && defaultText.EndsWith("'"))
            {
                // The outer quotes go and doubled quotes inside become single: 'it''s' becomes
                // it's, and (N'abc') ends as abc.
                defaultText = defaultText.Substring(1, defaultText.Length - 2).Replace("''", "'");
            }
            return defaultText;
        }

        /// <summary>
        /// Reads a procedure's parameters; the return value (ordinal 0) is left out. INOUT and OUT
        /// modes become InputOutput (T-SQL output parameters can be read and written).
        /// </summary>
        public override DBParameterInfo[] GetParameters(string connectionString, string procedureName, string schemaName)
        {
            // Both the connection string and the procedure name are required; an empty string
            // throws just as null does.
            if (string.IsNullOrEmpty(connectionString))
            {
                throw new ArgumentNullException("connectionString");
            }
            if (string.IsNullOrEmpty(procedureName))
            {
                throw new ArgumentNullException("procedureName");
            }
            using (ServerInfo database = this.GetDatabase(connectionString))
            {
                DataSet dataSet = database.ExecuteWithResults(this.ScriptStorage.GetParameters(procedureName, schemaName));
                List<DBParameterInfo> parameters = new List<DBParameterInfo>();
                foreach (DataRow dataRow in dataSet.Tables[0].Rows)
                {
                    if (Convert.ToInt32(dataRow["ORDINAL_POSITION"]) == 0)
                    {
                        continue;
                    }
                    // A missing parameter name becomes an empty string.
                    string name = dataRow["PARAMETER_NAME"] != DBNull.Value ? (string)dataRow["PARAMETER_NAME"] : string.Empty;
                    string dataType = (string)dataRow["DATA_TYPE"] + GetSize(dataRow);
                    // A missing mode counts as IN.
                    string mode = dataRow["PARAMETER_MODE"] != DBNull.Value ? (string)dataRow["PARAMETER_MODE"] : "IN";
                    ParameterDirection direction = mode == "IN" ? ParameterDirection.Input : ParameterDirection.InputOutput;
                    // The .NET type is read from the type name with its size suffix, which
                    // ConvertDBTypeToNetType strips.
                    parameters.Add(new DBParameterInfo(name, dataType, this.ConvertDBTypeToNetType(dataType).FullName, direction));
                }
                return parameters.ToArray();
            }
        }

        public override Dictionary<DBTableInfo, Dictionary<string, string>> GetAllColumnsWithType(string connectionString)
        {
            using (ServerInfo database = this.GetDatabase(connectionString))
            {
                DataSet dataSet = database.ExecuteWithResults(this.ScriptStorage.GetColumns());
                // DBTableInfoComparer decides which rows belong to the same table, so the rows of
                // one table gather in one inner dictionary whatever their order.
                Dictionary<DBTableInfo, Dictionary<string, string>> columnsByTable = new Dictionary<DBTableInfo, Dictionary<string, string>>(new DBTableInfoComparer());
                foreach (DataRow dataRow in dataSet.Tables[0].Rows)
                {
                    // A null catalog becomes an empty string so the table key can still be built.
                    string catalog = dataRow["TABLE_CATALOG"] != DBNull.Value ? (string)dataRow["TABLE_CATALOG"] : string.Empty;
                    DBTableInfo tableInfo = new DBTableInfo(catalog, (string)dataRow["TABLE_SCHEMA"], (string)dataRow["TABLE_NAME"]);
                    Dictionary<string, string> columns;
                    if (!columnsByTable.TryGetValue(tableInfo, out columns))
                    {
                        columns = new Dictionary<string, string>();
                        columnsByTable.Add(tableInfo, columns);
                    }
                    columns.Add((string)dataRow["COLUMN_NAME"], (string)dataRow["DATA_TYPE"] + GetSize(dataRow));
                }
                return columnsByTable;
            }
        }

        public override DBFullTableInfo[] GetTableInfos(string connectionString)
        {
            // BASE TABLE and VIEW are the INFORMATION_SCHEMA.TABLES values for tables and views.
            return GetTableOrViewInfos(connectionString, "BASE TABLE");
        }

        public override DBFullTableInfo[] GetViewInfos(string connectionString)
        {
            return GetTableOrViewInfos(connectionString, "VIEW");
        }

        /// <summary>
        /// tableType is an INFORMATION_SCHEMA.TABLES table type, such as BASE TABLE or VIEW; the
        /// system schemas are left out.
        /// </summary>
        private DBFullTableInfo[] GetTableOrViewInfos(string connectionString, string tableType)
        {
            // Primary keys of all tables are read once, before the column query, and looked up per
            // table below.
            Dictionary<DBTableInfo, string[]> allPrimaryKeys = this.GetAllPrimaryKeys(connectionString);
            List<DBFullTableInfo> tables = new List<DBFullTableInfo>();
            using (ServerInfo database = this.GetDatabase(connectionString))
            {
                // Joining TABLES filters by type; ordering by schema, table and ordinal position
                // keeps each table's columns in their defined order.
                string command = "SELECT cl.* FROM INFORMATION_SCHEMA.COLUMNS cl inner join INFORMATION_SCHEMA.TABLES t on t.TABLE_NAME = cl.TABLE_NAME and t.TABLE_SCHEMA = cl.TABLE_SCHEMA " +
                                 "WHERE t.TABLE_TYPE = @tableType and t.TABLE_SCHEMA not in ('sys', 'INFORMATION_SCHEMA') ORDER BY cl.TABLE_SCHEMA, cl.TABLE_NAME, cl.ORDINAL_POSITION";
                // The table type goes in as a parameter instead of being pasted into the SQL.
                DataSet dataSet = database.ExecuteWithResultsWithParams(command, new CommandParam[] { new CommandParam("@tableType", tableType) }, this);
                foreach (DataRow dataRow in dataSet.Tables[0].Rows)
                {
                    // Unlike GetColumnInfos, the default is kept exactly as the server returns it,
                    // brackets and quotes included.
                    DBColumnInfo column = new DBColumnInfo
                    {
                        Name = (string)dataRow["COLUMN_NAME"],
                        DBType = (string)dataRow["DATA_TYPE"] + GetSize(dataRow),
                        IsNullable = (string)dataRow["IS_NULLABLE"] == "YES",
                        DefaultValue = dataRow["COLUMN_DEFAULT"] != DBNull.Value ? dataRow["COLUMN_DEFAULT"] : null,
                        Type = this.ConvertDBTypeToNetType((string)dataRow["DATA_TYPE"]).FullName
                    };
                    string tableName = (string)dataRow["TABLE_NAME"];
                    string schemaName = (string)dataRow["TABLE_SCHEMA"];
                    string catalog = dataRow["TABLE_CATALOG"] != DBNull.Value ? (string)dataRow["TABLE_CATALOG"] : string.Empty;
                    // Tables are matched by name and schema only; every column searches the list
                    // again, so the cost grows with the number of tables.
                    DBFullTableInfo table = tables.FirstOrDefault(t => t.TableName == tableName && t.SchemaName == schemaName);
                    if (table != null)
                    {
                        // Concat and ToArray make a new array for each added column, keeping
                        // ColumnInfo an array.
                        table.ColumnInfo = table.ColumnInfo.Concat(new DBColumnInfo[] { column }).ToArray();
                    }
                    else
                    {
                        DBTableInfo key = new DBTableInfo(catalog, schemaName, tableName);
                        table = new DBFullTableInfo(catalog, schemaName, tableName);
                        table.ColumnInfo = new DBColumnInfo[] { column };
                        // A table without a primary key gets null, not an empty array.
                        table.PrimaryKeys = allPrimaryKeys.ContainsKey(key) ? allPrimaryKeys[key] : null;
                        // The identity column is queried once per table, only when the driver
                        // reports identity support, and is an empty string otherwise.
                        table.IdentityColumn = this.DoesSupportIdentityColumn ? this.GetIdentityColumn(connectionString, tableName, schemaName) : string.Empty;
                        tables.Add(table);
                    }
                }
            }
            return tables.ToArray();
        }

        /// <summary>
        /// Size suffix of a type name: "(n)" for a character or binary length, "(max)" for -1,
        /// "(p,s)" for decimal and numeric, and an empty string otherwise.
        /// </summary>
        private string GetSize(DataRow row)
        {
            // Character and binary lengths come first: nvarchar with length 50 gives (50) and
            // varbinary with -1 gives (max). text, ntext, image and xml report a length but take
            // no size, so they get none.
            if (row.Table.Columns.Contains("CHARACTER_MAXIMUM_LENGTH") && row["CHARACTER_MAXIMUM_LENGTH"] != DBNull.Value)
            {
                int length = Convert.ToInt32(row["CHARACTER_MAXIMUM_LENGTH"]);
                string dataType = ((string)row["DATA_TYPE"]).ToLower();
                if (dataType == "text" || dataType == "ntext" || dataType == "image" || dataType == "xml")
                {
                    return string.Empty;
                }
                return length == -1 ? "(max)" : string.Format("({0})", length);
            }
            // Numeric precision counts only for decimal and numeric: precision 18 and scale 2 give
            // (18,2), a missing scale counts as 0, and int, which also reports a precision, gets
            // no suffix.
            if (row.Table.Columns.Contains("NUMERIC_PRECISION") && row["NUMERIC_PRECISION"] != DBNull.Value)
            {
                string dataType = ((string)row["DATA_TYPE"]).ToLower();
                if (dataType == "decimal" || dataType == "numeric")
                {
                    int scale = row["NUMERIC_SCALE"] != DBNull.Value ? Convert.ToInt32(row["NUMERIC_SCALE"]) : 0;
                    return string.Format("({0},{1})", Convert.ToInt32(row["NUMERIC_PRECISION"]), scale);
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// The identity value last made in the table by any session (IDENT_CURRENT).
        /// </summary>
        public override object GetLastInsertedID(string connectionString, string tableName, string schemaName)
        {
            using (ServerInfo database = this.GetDatabase(connectionString))
            {
                // Schema and table are joined with a dot and no brackets: dbo and Orders give
                // dbo.Orders.
                string fullName = string.IsNullOrEmpty(schemaName) ? tableName : schemaName + "." + tableName;
                // The name goes to IDENT_CURRENT as a parameter; a table without an identity
                // column gives NULL, returned as null.
                DataSet dataSet = database.ExecuteWithResultsWithParams("SELECT IDENT_CURRENT(@tableName) AS LastValue", new CommandParam[] { new CommandParam("@tableName", fullName) }, this);
                if (dataSet.Tables.Count == 0 || dataSet.Tables[0].Rows.Count == 0 || dataSet.Tables[0].Rows[0]["LastValue"] == DBNull.Value)
                {
                    return null;
                }
                return dataSet.Tables[0].Rows[0]["LastValue"];
            }
        }

        /// <summary>
        /// One row per indexed column; rows of one index are merged into one TableIndex.
        /// </summary>
        protected override List<TableStructure.TableIndex> GetIndexFromDataBase(string connectionString, string tableName)
        {
            List<TableStructure.TableIndex> indexes = new List<TableStructure.TableIndex>();
            using (ServerInfo database = this.GetDatabase(connectionString))
            {
                // Rows come ordered by index name and then by key position, so each index lists
                // its columns in key order; unnamed heap entries are filtered out.
                string commandText = "select i.name as index_name, c.name as column_name, i.is_primary_key, i.is_unique " +
                                     "from sys.indexes i " +
                                     "inner join sys.index_columns ic on ic.object_id = i.object_id and ic.index_id = i.index_id " +
                                     "inner join sys.columns c on c.object_id = ic.object_id and c.column_id = ic.column_id " +
                                     "where i.object_id = OBJECT_ID(@tableName) and i.name is not null " +
                                     "order by i.name, ic.key_ordinal";
                DataSet dataSet = database.ExecuteWithResultsWithParams(commandText, new CommandParam[] { new CommandParam("@tableName", tableName) }, this);
                foreach (DataRow dataRow in dataSet.Tables[0].Rows)
                {
                    string indexName = (string)dataRow["index_name"];
                    string columnName = (string)dataRow["column_name"];
                    // A row of an index already seen adds its column to that index's fields; index
                    // names match ignoring case.
                    TableStructure.TableIndex index = indexes.Find(x => x.IndexName.Equals(indexName, StringComparison.OrdinalIgnoreCase));
                    if (index != null)
                    {
                        index.Fields = index.Fields.Concat(new string[] { columnName }).ToArray();
                    }
                    else
                    {
                        // Uniqueness and the primary key flag are taken from the index's first
                        // row.
                        indexes.Add(new TableStructure.TableIndex(indexName, new string[] { columnName }, (bool)dataRow["is_unique"])
                        {
                            IndexIsPrimary = (bool)dataRow["is_primary_key"]
                        });
                    }
                }
            }
            return indexes;
        }

        /// <summary>
        /// Changes type and nullability of a column of the same name in one ALTER COLUMN, then its
        /// default: the old default constraint is dropped and the new one added.
        /// </summary>
        protected override void AlterColumn(string connectionString, TableStructure table, TableStructure.TableFieldStructure oldColumn, TableStructure.TableFieldStructure newColumn, bool areTypesEqual)
        {
            // Columns whose names differ are left unchanged by this method.
            if (oldColumn.Name != newColumn.Name)
            {
                return;
            }
            using (ServerInfo database = this.GetDatabase(connectionString))
            {
                // Type and nullability change together in one ALTER COLUMN, which runs only when
                // one of them differs.
                if (!areTypesEqual || oldColumn.Nullable != newColumn.Nullable)
                {
                    // Example: column Amount of type decimal(18,2), not nullable, on table Orders
                    // runs ALTER TABLE [Orders] ALTER COLUMN [Amount] decimal(18,2) NOT NULL.
                    database.ExecuteNonQuery(string.Format("ALTER TABLE [{0}] ALTER COLUMN [{1}] {2} {3}", table.TableName, newColumn.Name, newColumn.FieldDBType, newColumn.Nullable ? "NULL" : "NOT NULL"), 0);
                }
                // Defaults count as changed only when they differ both as objects and as text, so
                // 0 and "0" are treated as equal.
                if (!object.Equals(newColumn.DefaultValue, oldColumn.DefaultValue) && !object.Equals(newColumn.DefaultValue?.ToString(), oldColumn.DefaultValue?.ToString()))
                {
                    // The column's default constraints are found by table and column name through
                    // sys.default_constraints.
                    DataSet constraints = database.ExecuteWithResultsWithParams(
                        "select dc.name from sys.default_constraints dc inner join sys.columns c on c.object_id = dc.parent_object_id and c.column_id = dc.parent_column_id " +
                        "where dc.parent_object_id = OBJECT_ID(@tableName) and c.name = @columnName",
                        new CommandParam[] { new CommandParam("@tableName", table.TableName), new CommandParam("@columnName", newColumn.Name) }, this);
                    foreach (DataRow row in constraints.Tables[0].Rows)
                    {
                        // Every default constraint found is dropped before a new one is added, as
                        // a column holds only one default.
                        database.ExecuteNonQuery(string.Format("ALTER TABLE [{0}] DROP CONSTRAINT [{1}]", table.TableName, row[0]), 0);
                    }
                    // A null or empty-string new default leaves the column with no default after
                    // the drop.
                    if (newColumn.DefaultValue != null && !(newColumn.DefaultValue is string && (string)newColumn.DefaultValue == string.Empty))
                    {
                        // Strings are quoted with inner quotes doubled; other values use ToString
                        // as they are. Example: O'Neil gives 'O''Neil' and 5 gives 5.
                        string defaultValue = newColumn.DefaultValue is string ? "'" + ((string)newColumn.DefaultValue).Replace("'", "''") + "'" : newColumn.DefaultValue.ToString();
                        // Format argument 2 is the default and 1 the column, giving ALTER TABLE
                        // [t] ADD DEFAULT 'x' FOR [c].
                        database.ExecuteNonQuery(string.Format("ALTER TABLE [{0}] ADD DEFAULT {2} FOR [{1}]", table.TableName, newColumn.Name, defaultValue), 0);
                    }
                }
            }
        }

        /// <summary>
        /// Copies the database by a backup into the server's backup folder and a restore under the
        /// new name into its data folder.
        /// </summary>
        public override void CopyDatabase(string connectionString, string newDatabaseName)
        {
            string dbName, serverConnectionString;
            // Splits off the database name and the server-level connection string that the script
            // runs on.
            ParseConnectionString(connectionString, out dbName, out serverConnectionString);
            // The backup file is named from the source database, _copy_, the current time as
            // yyyyMMddHHmmss and .bak, in the server's default backup folder, so copies made in
            // different seconds get different files.
            string backupPath = Path.Combine(GetBackupDirectoryPath(connectionString), dbName + "_copy_" + DateUtilities.Now().ToString("yyyyMMddHHmmss") + ".bak");
            // The server's data folder is passed to the script with a trailing separator.
            string restorePath = EnsureTrailingSeparator(GetDefaultDataDirectoryPath(connectionString));
            // The script runs on the server-level connection, not on the database being copied.
            using (ServerInfo database = this.GetDatabase(serverConnectionString))
            {
                database.ExecuteNonQuery(this.ScriptStorage.GetCopyDatabaseScript(backupPath, newDatabaseName, dbName, restorePath), 0);
            }
        }

        public override void RestoreDatabaseWithNewName(string connectionString, string backupFilePath, string newDatabaseName)
        {
            string dbName, serverConnectionString;
            ParseConnectionString(connectionString, out dbName, out serverConnectionString);
            // Same data folder handling as CopyDatabase; here the caller supplies the backup file.
            string restorePath = EnsureTrailingSeparator(GetDefaultDataDirectoryPath(connectionString));
            using (ServerInfo database = this.GetDatabase(serverConnectionString))
            {
                database.ExecuteNonQuery(this.ScriptStorage.GetRestoreDatabaseWithNewNameScript(backupFilePath, newDatabaseName, dbName, restorePath), 0);
            }
        }

        private static string EnsureTrailingSeparator(string path)
        {
            // Null, empty and already terminated paths come back unchanged.
            if (string.IsNullOrEmpty(path) || path.EndsWith("\\") || path.EndsWith("/"))
            {
                return path;
            }
            // A forward slash is added only when the path has slashes and no backslashes:
            // /var/opt/data gets a slash, D:\Data a backslash.
            return path + (path.Contains("/") && !path.Contains("\\") ? "/" : "\\");
        }

        /// <summary>
        /// The server's default backup folder.
        /// </summary>
        public string GetBackupDirectoryPath(string connectionString)
        {
            return GetServerProperty(connectionString, "InstanceDefaultBackupPath");
        }

        /// <summary>
        /// The server's default folder for data files.
        /// </summary>
        public string GetDefaultDataDirectoryPath(string connectionString)
        {
            return GetServerProperty(connectionString, "InstanceDefaultDataPath");
        }

        private string GetServerProperty(string connectionString, string propertyName)
        {
            using (ServerInfo database = this.GetDatabase(connectionString))
            {
                // The property name goes to SERVERPROPERTY as a parameter, and the value is cast
                // to nvarchar so it reads as a string.
                DataSet dataSet = database.ExecuteWithResultsWithParams("SELECT CAST(SERVERPROPERTY(@propertyName) AS nvarchar(4000)) AS value", new CommandParam[] { new CommandParam("@propertyName", propertyName) }, this);
                // An unknown property yields NULL, which is returned as null.
                if (dataSet.Tables.Count == 0 || dataSet.Tables[0].Rows.Count == 0 || dataSet.Tables[0].Rows[0][0] == DBNull.Value)
                {
                    return null;
                }
                return (string)dataSet.Tables[0].Rows[0][0];
            }
        }

        /// <summary>
        /// Amazon RDS servers have the rdsadmin database.
        /// </summary>
        public bool IsAmazonRDS(string connectionString)
        {
            using (ServerInfo database = this.GetDatabase(connectionString))
            {
                // Counts databases named rdsadmin in sys.databases; any count above zero gives
                // true.
                return database.RunQueryForCount("SELECT COUNT(*) FROM sys.databases WHERE name = 'rdsadmin'") > 0;
            }
        }

        /// <summary>
        /// A bulk load can go to an existing table.
        /// </summary>
        public virtual bool CanApplyBulkCopy(string connectionString, string destinationTableName, BulkCopyOptions options)
        {
            // The options are not consulted; a missing table name or a table that does not exist
            // rules out a bulk copy.
            return !string.IsNullOrEmpty(destinationTableName) && this.DoesTableExist(connectionString, destinationTableName);
        }

        /// <summary>
        /// Loads the rows of sourceTable into the table with SqlBulkCopy; columns are matched by
        /// name, and with SkipMissingColumns source columns that the table lacks are left out.
        /// </summary>
        public virtual void BulkCopy(string connectionString, string destinationTableName, DataTable sourceTable, BulkCopyOptions options)
        {
            // Null options fall back to BulkCopyOptions.Default.
            options = options ?? BulkCopyOptions.Default;
            // With SkipMissingColumns the table's column names are read once and compared ignoring
            // case; otherwise the set stays null and every source column is mapped.
            HashSet<string> tableColumns = options.SkipMissingColumns
                ? new HashSet<string>(this.GetColumns(connectionString, destinationTableName, null), StringComparer.OrdinalIgnoreCase)
                : null;

            // FireTriggers is the only flag passed on; without it SqlBulkCopy does not fire insert
            // triggers.
            SqlBulkCopyOptions copyOptions = options.FireTriggers ? SqlBulkCopyOptions.FireTriggers : SqlBulkCopyOptions.Default;
            using (SqlBulkCopy bulkCopy = new SqlBulkCopy(connectionString, copyOptions))
            {
                // The destination name goes through GetSafeTableName before SqlBulkCopy sees it.
                bulkCopy.DestinationTableName = this.GetSafeTableName(destinationTableName);
                // Batch size and timeout come straight from the options.
                bulkCopy.BatchSize = options.BatchSize;
                bulkCopy.BulkCopyTimeout = options.BulkCopyTimeout;
                foreach (DataColumn column in sourceTable.Columns)
                {
                    if (tableColumns == null || tableColumns.Contains(column.ColumnName))
                    {
                        // Each kept column maps to the destination column of the same name, so the
                        // order of the source columns does not matter.
                        bulkCopy.ColumnMappings.Add(column.ColumnName, column.ColumnName);
                    }
                }
                // All rows go in one WriteToServer call, which SqlBulkCopy splits into batches of
                // BatchSize.
                bulkCopy.WriteToServer(sourceTable);
            }
        }
    }
}
