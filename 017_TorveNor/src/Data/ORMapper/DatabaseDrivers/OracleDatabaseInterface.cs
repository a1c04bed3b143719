/*
 * Oracle implementation of the ORM's database driver. Built on the managed Oracle client. A type
 * map filled by the constructors links each field type to an Oracle column type, a .NET type and
 * an OracleDbType. GetTypeMatching, SetupParameterType and GetAvailableDBTypes read from that map,
 * and ConvertDBTypeToNetType maps type names the other way. Connection strings are read with
 * OracleConnectionStringBuilder, and the user name stands for the database. Metadata methods run
 * scripts from the script storage, or inline SQL, through a ServerInfo from GetDatabase, disposed
 * after each call. Results are read from the first table of the returned DataSet.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Text.RegularExpressions;
using Oracle.ManagedDataAccess.Client;
using TorveNor.Data.DataTypes;
using TorveNor.ServiceLayer;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;

namespace TorveNor.Data.ORMapper.DatabaseDrivers
{
    /// <summary>
    /// Database driver for Oracle, through the managed Oracle client. Its scripts come from
    /// OracleScriptStorage. Oracle has no database inside a server connection: the "database" of a
    /// connection string is the schema of its user. Identifiers are at most 30 characters,
    /// parameters are prefixed with ':', and stored procedures hand back their rows through an
    /// output cursor.
    /// </summary>
    public class OracleDatabaseInterface : AbstractDatabaseInterface
    {
        private static Log log = new Log("Oracle Database");

        /// <summary>
        /// Cached instance handed out by GetInstance.
        /// </summary>
        private static OracleDatabaseInterface _driver;

        /// <summary>
        /// One letter followed by 0 to 29 word characters, '$' or '#', so 1 to 30 characters in
        /// all. For example, "1ABC" fails, "ORDER_LINES$1" passes, and a 31-character name fails.
        /// </summary>
        internal const string ORACLE_IDENTIFIER_REGEXP = "^[a-zA-Z]{1}[\\w$#]{0,29}$";

        /// <summary>
        /// Name of the ref cursor output parameter. AddOutCursorToStorageProc looks it up by this
        /// name so it is never added twice.
        /// </summary>
        private const string OutCursorParameterName = "out_cursor";

        private IScriptStorage scriptStorage = new OracleScriptStorage();

        /// <summary>
        /// Per-instance map from field type to Oracle column type, .NET type and parameter type. It
        /// is filled by InitTypeMapping.
        /// </summary>
        private readonly SyncDictionary<DataBaseFieldType, TypeMatching<OracleDbType>> typeMap = new SyncDictionary<DataBaseFieldType, TypeMatching<OracleDbType>>();

        public OracleDatabaseInterface()
        {
            // The map must be filled before GetTypeMatching or SetupParameterType is called. Both
            // constructors do this.
            InitTypeMapping();
        }

        public OracleDatabaseInterface(IConnectionStringHolder connectionStringHolder) : base(connectionStringHolder)
        {
            InitTypeMapping();
        }

        /// <summary>
        /// Returns a shared instance that is created on first use.
        /// </summary>
        public static OracleDatabaseInterface GetInstance()
        {
            // The instance created here uses the parameterless constructor, not one with a
            // connection string holder.
            if (_driver != null)
            {
                return _driver;
            }
            return _driver ?? (_driver = new OracleDatabaseInterface());
        }

        private void InitTypeMapping()
        {
            // Clearing first lets the method run again without adding keys a second time.
            if (this.typeMap.Count != 0)
                this.typeMap.Clear();
            // bool is stored as NUMBER(1) and bound as Int16. ConvertDBTypeToNetType turns
            // NUMBER(1) back into bool.
            this.typeMap.Add(DataBaseFieldType.t_bool, new TypeMatching<OracleDbType>("NUMBER(1)", typeof(bool), OracleDbType.Int16));
            this.typeMap.Add(DataBaseFieldType.t_byte, new TypeMatching<OracleDbType>("NUMBER(3)", typeof(byte), OracleDbType.Byte));
            this.typeMap.Add(DataBaseFieldType.t_char, new TypeMatching<OracleDbType>("NCHAR(1)", typeof(char), OracleDbType.NChar));
            this.typeMap.Add(DataBaseFieldType.t_DateTime, new TypeMatching<OracleDbType>("TIMESTAMP", typeof(DateTime), OracleDbType.TimeStamp));
            // t_Time uses an interval column. t_TimeSpan below is stored as NUMBER(19) through
            // Int64, which ConvertDBTypeToNetType reads back as long.
            this.typeMap.Add(DataBaseFieldType.t_Time, new TypeMatching<OracleDbType>("INTERVAL DAY TO SECOND", typeof(TimeSpan), OracleDbType.IntervalDS));
            this.typeMap.Add(DataBaseFieldType.t_TimeSpan, new TypeMatching<OracleDbType>("NUMBER(19)", typeof(TimeSpan), OracleDbType.Int64));
            this.typeMap.Add(DataBaseFieldType.t_decimal, new TypeMatching<OracleDbType>("NUMBER", typeof(Decimal), OracleDbType.Decimal));
            this.typeMap.Add(DataBaseFieldType.t_double, new TypeMatching<OracleDbType>("BINARY_DOUBLE", typeof(double), OracleDbType.BinaryDouble));
            this.typeMap.Add(DataBaseFieldType.t_Int16, new TypeMatching<OracleDbType>("NUMBER(5)", typeof(short), OracleDbType.Int16));
            this.typeMap.Add(DataBaseFieldType.t_Int32, new TypeMatching<OracleDbType>("NUMBER(10)", typeof(int), OracleDbType.Int32));
            this.typeMap.Add(DataBaseFieldType.t_Int64, new TypeMatching<OracleDbType>("NUMBER(19)", typeof(long), OracleDbType.Int64));
            // sbyte is bound as Int16, which holds its whole range of -128 to 127.
            this.typeMap.Add(DataBaseFieldType.t_SByte, new TypeMatching<OracleDbType>("NUMBER(3)", typeof(sbyte), OracleDbType.Int16));
            this.typeMap.Add(DataBaseFieldType.t_Single, new TypeMatching<OracleDbType>("BINARY_FLOAT", typeof(float), OracleDbType.BinaryFloat));
            this.typeMap.Add(DataBaseFieldType.t_String, new TypeMatching<OracleDbType>("NVARCHAR2", typeof(string), OracleDbType.NVarchar2));
            // Enums are stored as text in NVARCHAR2, like plain strings.
            this.typeMap.Add(DataBaseFieldType.t_Enum, new TypeMatching<OracleDbType>("NVARCHAR2", typeof(Enum), OracleDbType.NVarchar2));
            // Each unsigned type is bound as the next wider signed type so its maximum fits.
            // ushort 65535 goes through Int32, and uint 4294967295 goes through Int64. ulong
            // 18446744073709551615 has 20 digits, hence NUMBER(20) and Decimal.
            this.typeMap.Add(DataBaseFieldType.t_UInt16, new TypeMatching<OracleDbType>("NUMBER(5)", typeof(ushort), OracleDbType.Int32));
            this.typeMap.Add(DataBaseFieldType.t_UInt32, new TypeMatching<OracleDbType>("NUMBER(10)", typeof(uint), OracleDbType.Int64));
            this.typeMap.Add(DataBaseFieldType.t_UInt64, new TypeMatching<OracleDbType>("NUMBER(20)", typeof(ulong), OracleDbType.Decimal));
            // A Guid is 16 bytes of RAW. Only the exact type name "RAW(16)" is read back as Guid.
            this.typeMap.Add(DataBaseFieldType.t_Guid, new TypeMatching<OracleDbType>("RAW(16)", typeof(Guid), OracleDbType.Raw));
            this.typeMap.Add(DataBaseFieldType.t_byteArray, new TypeMatching<OracleDbType>("BLOB", typeof(byte[]), OracleDbType.Blob));
            this.typeMap.Add(DataBaseFieldType.t_binary, new TypeMatching<OracleDbType>("BLOB", typeof(byte[]), OracleDbType.Blob));
            this.typeMap.Add(DataBaseFieldType.t_Text, new TypeMatching<OracleDbType>("NCLOB", typeof(string), OracleDbType.NClob));
            this.typeMap.Add(DataBaseFieldType.t_Date, new TypeMatching<OracleDbType>("DATE", typeof(Date), OracleDbType.Date));
            this.typeMap.Add(DataBaseFieldType.t_XML, new TypeMatching<OracleDbType>("XMLTYPE", typeof(string), OracleDbType.XmlType));
            this.typeMap.Add(DataBaseFieldType.t_Nullable_bool, new TypeMatching<OracleDbType>("NUMBER(1)", typeof(bool?), OracleDbType.Int16));
            this.typeMap.Add(DataBaseFieldType.t_Nullable_byte, new TypeMatching<OracleDbType>("NUMBER(3)", typeof(byte?), OracleDbType.Byte));
            this.typeMap.Add(DataBaseFieldType.t_Nullable_char, new TypeMatching<OracleDbType>("NCHAR(1)", typeof(char?), OracleDbType.NChar));
            this.typeMap.Add(DataBaseFieldType.t_Nullable_DateTime, new TypeMatching<OracleDbType>("TIMESTAMP", typeof(DateTime?), OracleDbType.TimeStamp));
            this.typeMap.Add(DataBaseFieldType.t_Nullable_TimeSpan, new TypeMatching<OracleDbType>("NUMBER(19)", typeof(TimeSpan?), OracleDbType.Int64));
            this.typeMap.Add(DataBaseFieldType.t_Nullable_decimal, new TypeMatching<OracleDbType>("NUMBER", typeof(Decimal?), OracleDbType.Decimal));
            this.typeMap.Add(DataBaseFieldType.t_Nullable_double, new TypeMatching<OracleDbType>("BINARY_DOUBLE", typeof(double?), OracleDbType.BinaryDouble));
            this.typeMap.Add(DataBaseFieldType.t_Nullable_Int16, new TypeMatching<OracleDbType>("NUMBER(5)", typeof(short?), OracleDbType.Int16));
            this.typeMap.Add(DataBaseFieldType.t_Nullable_Int32, new TypeMatching<OracleDbType>("NUMBER(10)", typeof(int?), OracleDbType.Int32));
            this.typeMap.Add(DataBaseFieldType.t_Nullable_Int64, new TypeMatching<OracleDbType>("NUMBER(19)", typeof(long?), OracleDbType.Int64));
            this.typeMap.Add(DataBaseFieldType.t_Nullable_SByte, new TypeMatching<OracleDbType>("NUMBER(3)", typeof(sbyte?), OracleDbType.Int16));
            this.typeMap.Add(DataBaseFieldType.t_Nullable_Single, new TypeMatching<OracleDbType>("BINARY_FLOAT", typeof(float?), OracleDbType.BinaryFloat));
            this.typeMap.Add(DataBaseFieldType.t_Nullable_UInt16, new TypeMatching<OracleDbType>("NUMBER(5)", typeof(ushort?), OracleDbType.Int32));
            this.typeMap.Add(DataBaseFieldType.t_Nullable_UInt32, new TypeMatching<OracleDbType>("NUMBER(10)", typeof(uint?), OracleDbType.Int64));
            this.typeMap.Add(DataBaseFieldType.t_Nullable_UInt64, new TypeMatching<OracleDbType>("NUMBER(20)", typeof(ulong?), OracleDbType.Decimal));
            this.typeMap.Add(DataBaseFieldType.t_Nullable_Guid, new TypeMatching<OracleDbType>("RAW(16)", typeof(Guid?), OracleDbType.Raw));
            this.typeMap.Add(DataBaseFieldType.t_PK_Field, new TypeMatching<OracleDbType>("NVARCHAR2", typeof(string), OracleDbType.NVarchar2));
            // The only mapping to VARCHAR2. Every other string type uses a national character
            // type.
            this.typeMap.Add(DataBaseFieldType.t_NonUnicode_String, new TypeMatching<OracleDbType>("VARCHAR2", typeof(string), OracleDbType.Varchar2));
        }

        public override DataBaseTypeEnum DatabaseType => DataBaseTypeEnum.ORACLE;

        /// <summary>
        /// Connections are wrapped so that their commands are Oracle commands bound by name.
        /// </summary>
        public override Type ConnectionType => typeof(ZALVOVEXOracleConnection);

        public override Type CommandType => typeof(OracleCommand);

        public override Type ParameterType => typeof(OracleParameter);

        public override Type ReaderType => typeof(OracleDataReader);

        public override Type EnumDbType => typeof(OracleDbType);

        public override IScriptStorage ScriptStorage => this.scriptStorage;

        /// <summary>
        /// Matches the 30-character limit in ORACLE_IDENTIFIER_REGEXP.
        /// </summary>
        public override int MaxLengthIndetifier => 30;

        public override int MaxSizeOfStringParameter => 2000;

        /// <summary>
        /// Parameter names in SQL text start with ':', as in GetIndexFromDataBase.
        /// </summary>
        public override string ParameterPrefix => ":";

        public override string AliasTableDelimiter => " ";

        /// <summary>
        /// Table infos built here always get an empty IdentityColumn.
        /// </summary>
        public override bool DoesSupportIdentityColumn => false;

        public override bool DoesSupportMerge => true;

        public override bool DoesSuportOutputParameterAndDataSet => false;

        public override string[] CommandDelimiters => new string[] { "/" };

        /// <summary>
        /// Schema changes are always allowed for this driver.
        /// </summary>
        public override bool CanModifySchema()
        {
            return true;
        }

        public override IFieldConditionOperations GetFieldOperations(DataBaseFieldType type)
        {
            return OracleFieldOperationterFactory.GetInstance().GetFieldOperations(type);
        }

        public override DbConnectionStringBuilder CreateConnectionStringBuilder()
        {
            return new OracleConnectionStringBuilder();
        }

        /// <summary>
        /// The database of an Oracle connection is the schema of its user, and the server
        /// connection string is the connection string itself.
        /// </summary>
        public override void ParseConnectionString(string connectionString, out string dbName, out string serverConnectionString)
        {
            try
            {
                // The builder throws KeyNotFoundException or ArgumentException for unknown
                // keywords or malformed text. Both are caught below.
                OracleConnectionStringBuilder builder = new OracleConnectionStringBuilder(connectionString);
                // The user name serves as the database name. For example, "User Id=app;Data
                // Source=db" gives dbName "app".
                dbName = builder.UserID;
                // The builder's form of the whole input is returned unchanged, with user and
                // password kept.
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
                OracleConnectionStringBuilder builder = new OracleConnectionStringBuilder(connectionString);
                ConnectionStringInfo result = new ConnectionStringInfo();
                // Database name and user ID are the same value, because the schema belongs to the
                // user.
                result.DatabaseName = builder.UserID;
                result.UserID = builder.UserID;
                result.DataSource = builder.DataSource;
                result.ServerConnectionString = builder.ConnectionString;
                return result;
            }
            catch (Exception innerException) when (innerException is KeyNotFoundException || innerException is ArgumentException)
            {
                throw new LoggedException("error parsing connection string ", innerException);
            }
        }

        /// <summary>
        /// Returns an empty string for a null or empty dictionary. Data Source is required; User
        /// Name and Password when integrated security is off (then the OS user connects, "/").
        /// </summary>
        public override string CreateConnectionString(Dictionary<string, object> parameters)
        {
            if (parameters == null || parameters.Count == 0)
            {
                return string.Empty;
            }
            OracleConnectionStringBuilder builder = new OracleConnectionStringBuilder();
            // A missing "Data Source" key throws KeyNotFoundException, and a non-string value
            // throws InvalidCastException. Neither is wrapped here.
            builder.DataSource = (string)parameters["Data Source"];
            object integratedSecurity;
            // Only a boxed bool true selects integrated security. A string "true" or a missing key
            // falls to the user name and password path.
            if (parameters.TryGetValue("Integrated Security", out integratedSecurity) && integratedSecurity is bool && (bool)integratedSecurity)
            {
                builder.UserID = "/";
            }
            else
            {
                // In this path both "User Name" and "Password" must be present as strings, or the
                // indexer or cast throws.
                builder.UserID = (string)parameters["User Name"];
                builder.Password = (string)parameters["Password"];
            }
            return builder.ConnectionString;
        }

        /// <summary>
        /// A wrapped command is unwrapped first, because OracleDataAdapter needs the native
        /// OracleCommand. Any other command type throws.
        /// </summary>
        public override IDataAdapter CreateAdapter(IDbCommand cmd)
        {
            // The same unwrapping as AddOutCursorToStorageProc. A command that is neither a
            // wrapper nor an OracleCommand ends in the throw below.
            IDbCommand dbCommand = cmd is IDBCommandWrapper ? ((IDBCommandWrapper)cmd).GetNativeCommand() : cmd;
            OracleCommand oracleCommand = dbCommand as OracleCommand;
            if (oracleCommand != null)
            {
                // Wrapped in DBAdapterLoggin, like the adapter from the parameterless overload.
                return new DBAdapterLoggin(new OracleDataAdapter(oracleCommand));
            }
            throw new LoggedException("Unknown command type.");
        }

        public override IDataAdapter CreateAdapter()
        {
            return new DBAdapterLoggin(new OracleDataAdapter());
        }

        public override IORMFieldConverter GetMappingConverter(Type t)
        {
            return OracleORMConverterFactory.GetInstance().GetTypeConverter(t);
        }

        public override ITypeMatching GetTypeMatching(DataBaseFieldType type)
        {
            TypeMatching<OracleDbType> result;
            // A field type missing from the map is an error, not a fallback. SetupParameterType
            // fails the same way.
            if (!this.typeMap.TryGetValue(type, out result))
            {
                throw new LoggedException(string.Format("Type {0} is not supported.", type));
            }
            return result;
        }

        /// <summary>
        /// Only the part before "(" is matched, ignoring case. NUMBER gives decimal unless a
        /// precision without scale says it fits a smaller integer: NUMBER(1) gives bool, NUMBER(5)
        /// short, NUMBER(10) int, NUMBER(19) long. Unknown names give object.
        /// </summary>
        public override Type ConvertDBTypeToNetType(string dbTypeName)
        {
            // Upper-casing makes the match case-insensitive. A null name is not accepted, because
            // Trim is called on it.
            string typeName = dbTypeName.Trim().ToUpper();
            // The base name drops any size: "NUMBER(10,0)" gives "NUMBER" and "TIMESTAMP(6)" gives
            // "TIMESTAMP".
            string baseName = typeName.Split('(')[0].Trim();
            // Checked with StartsWith because names such as "TIMESTAMP WITH TIME ZONE" have no "("
            // and keep their full text as base name.
            if (baseName.StartsWith("TIMESTAMP"))
            {
                return typeof(DateTime);
            }
            // "INTERVAL DAY(2) TO SECOND(6)" has the base "INTERVAL DAY". "INTERVAL YEAR TO MONTH"
            // has no case and gives object.
            if (baseName.StartsWith("INTERVAL DAY"))
            {
                return typeof(TimeSpan);
            }
            switch (baseName)
            {
                case "NUMBER":
                    // Only a precision with no scale, or with scale 0, passes. For example,
                    // NUMBER(8,0) gives int. NUMBER(10,2), a bare NUMBER and NUMBER(20) all end at
                    // decimal. NUMBER(3), used for byte and sbyte in the map, reads back as short.
                    Match precision = Regex.Match(typeName, @"^NUMBER\s*\(\s*(\d+)\s*(,\s*0\s*)?\)$");
                    if (precision.Success)
                    {
                        int digits = int.Parse(precision.Groups[1].Value);
                        if (digits == 1)
                            return typeof(bool);
                        if (digits <= 5)
                            return typeof(short);
                        if (digits <= 10)
                            return typeof(int);
                        if (digits <= 19)
                            return typeof(long);
                    }
                    return typeof(decimal);
                // These names give int whatever their declared size.
                case "INTEGER":
                case "INT":
                case "SMALLINT":
                    return typeof(int);
                // FLOAT has no single-precision meaning here and gives double, like BINARY_DOUBLE.
                case "FLOAT":
                case "BINARY_DOUBLE":
                    return typeof(double);
                case "BINARY_FLOAT":
                    return typeof(float);
                // Oracle DATE also holds a time of day, so it maps to DateTime.
                case "DATE":
                    return typeof(DateTime);
                case "CHAR":
                case "NCHAR":
                case "VARCHAR":
                case "VARCHAR2":
                case "NVARCHAR2":
                case "CLOB":
                case "NCLOB":
                case "LONG":
                case "XMLTYPE":
                case "ROWID":
                    return typeof(string);
                case "RAW":
                    // The comparison uses the trimmed, upper-cased full name. "RAW(16)" gives
                    // Guid, but "RAW( 16 )" or "RAW(32)" gives byte[].
                    return typeName == "RAW(16)" ? typeof(Guid) : typeof(byte[]);
                case "BLOB":
                case "LONG RAW":
                case "BFILE":
                    return typeof(byte[]);
                default:
                    return typeof(object);
            }
        }

        public override string[] GetAvailableDBTypes()
        {
            // Names shared by several field types appear once. For example, NUMBER(19) is used by
            // Int64, TimeSpan and their nullable forms.
            return this.typeMap.Values.Select(t => t.DataBaseType).Distinct().ToArray();
        }

        /// <summary>
        /// Names match ignoring case and a size only one of them has; INTEGER is NUMBER(38).
        /// </summary>
        public override bool DBTypesAreSynonim(string type1, string type2)
        {
            // Two nulls count as the same type, and one null against text does not.
            if (type1 == null || type2 == null)
            {
                return type1 == type2;
            }
            // Case and runs of whitespace are normalized, so "interval  day" equals "INTERVAL
            // DAY".
            string first = Regex.Replace(type1.Trim().ToUpper(), @"\s+", " ");
            string second = Regex.Replace(type2.Trim().ToUpper(), @"\s+", " ");
            if (first == "INTEGER") first = "NUMBER(38)";
            if (second == "INTEGER") second = "NUMBER(38)";
            if (first == second)
            {
                return true;
            }
            string firstBase = first.Split('(')[0].Trim();
            string secondBase = second.Split('(')[0].Trim();
            // Base names must match, and at least one side must have no size. For example,
            // "NVARCHAR2" and "NVARCHAR2(100)" match, and "NUMBER" and "NUMBER(10,2)" match, but
            // "NUMBER(10)" and "NUMBER(5)" do not.
            return firstBase == secondBase && (first.IndexOf('(') < 0 || second.IndexOf('(') < 0);
        }

        /// <summary>
        /// Parts are joined as given. Top keeps the first rows of the ordered result by ROWNUM
        /// around it; ForUpdate locks the rows read.
        /// </summary>
        public override string GetSelectStatement(SelectStatementDefinition selectDefinition)
        {
            if (selectDefinition == null)
            {
                return string.Empty;
            }
            // An empty field list selects every column.
            string fields = selectDefinition.Fields.Length == 0 ? "*" : string.Join(", ", selectDefinition.Fields);
            // Where is appended right after the table source with no separator, so it must carry
            // its own leading space and keyword. The same holds for Distinct before the fields.
            string sql = "select " + selectDefinition.Distinct + fields + " from " + selectDefinition.TableSource + selectDefinition.Where;
            sql = sql + " " + selectDefinition.GroupBy;
            sql = sql + " " + selectDefinition.OrderBy;
            if (selectDefinition.Top.HasValue)
            {
                // The ordered query is wrapped, so ROWNUM counts rows after ordering. For example,
                // Top 10 gives "select * from (… order by x) where ROWNUM <= 10".
                sql = string.Format("select * from ({0}) where ROWNUM <= {1}", sql, selectDefinition.Top.Value);
            }
            if (selectDefinition.ForUpdate)
            {
                // Appended after any Top wrapping, so it ends the outer statement.
                sql += " for update";
            }
            return sql;
        }

        public override string GetSafeIndexName(string indexName)
        {
            return GetSafeNameIdentifier(indexName, string.Empty);
        }

        /// <summary>
        /// The identifier must be a regular Oracle identifier of at most 30 characters. A null
        /// return means the identifier is valid.
        /// </summary>
        public override string ValidateIdentifier(string identifier)
        {
            // A message from the base validation is returned as is, and the Oracle pattern is
            // checked only after it passes.
            string validationError = base.ValidateIdentifier(identifier);
            if (!string.IsNullOrEmpty(validationError))
            {
                return validationError;
            }
            if (!new Regex(ORACLE_IDENTIFIER_REGEXP).Match(identifier).Success)
            {
                return "The identifier does not match the Oracle identifiers rules";
            }
            return null;
        }

        /// <summary>
        /// Adds value units of part to the column: months and years (and quarters) with
        /// ADD_MONTHS, the others as a day-to-second interval.
        /// </summary>
        public override string GetDateAddExpression(string columnName, DatePartForSQLDate part, int value)
        {
            switch (part)
            {
                case DatePartForSQLDate.Years:
                    // Years become months: a value of 2 gives ADD_MONTHS(col, 24). Quarters use 3
                    // months each.
                    return string.Format("ADD_MONTHS({0}, {1})", columnName, value * 12);
                case DatePartForSQLDate.Quarters:
                    return string.Format("ADD_MONTHS({0}, {1})", columnName, value * 3);
                case DatePartForSQLDate.Months:
                    return string.Format("ADD_MONTHS({0}, {1})", columnName, value);
                case DatePartForSQLDate.Weeks:
                    // Weeks become days: a value of 2 adds a 14-day interval.
                    return string.Format("{0} + NUMTODSINTERVAL({1}, 'DAY')", columnName, value * 7);
                case DatePartForSQLDate.Days:
                    return string.Format("{0} + NUMTODSINTERVAL({1}, 'DAY')", columnName, value);
                case DatePartForSQLDate.Hours:
                    return string.Format("{0} + NUMTODSINTERVAL({1}, 'HOUR')", columnName, value);
                case DatePartForSQLDate.Minutes:
                    return string.Format("{0} + NUMTODSINTERVAL({1}, 'MINUTE')", columnName, value);
                case DatePartForSQLDate.Seconds:
                    return string.Format("{0} + NUMTODSINTERVAL({1}, 'SECOND')", columnName, value);
                default:
                    // Any other part treats the value as thousandths of a second. For example,
                    // 1500 gives 1.5 seconds, formatted with the invariant culture so the decimal
                    // point is always '.'.
                    return string.Format("{0} + NUMTODSINTERVAL({1}, 'SECOND')", columnName, (value / 1000.0).ToString(System.Globalization.CultureInfo.InvariantCulture));
            }
        }

        public override string GetDateTimeFunction()
        {
            // SYSTIMESTAMP is the database server's current timestamp with time zone.
            return "SYSTIMESTAMP";
        }

        /// <summary>
        /// Oracle returns updated rows only into variables, so an update returns none.
        /// </summary>
        public override string GetUpdateWithReturnClause()
        {
            return string.Empty;
        }

        /// <summary>
        /// Stored procedures return their rows through an output cursor, which is added last.
        /// </summary>
        public override void AddOutCursorToStorageProc(IDbCommand command)
        {
            // A wrapped command is unwrapped first, because only the native OracleCommand can take
            // the cursor parameter.
            IDbCommand nativeCommand = command is IDBCommandWrapper ? ((IDBCommandWrapper)command).GetNativeCommand() : command;
            OracleCommand oracleCommand = nativeCommand as OracleCommand;
            // Commands that are not Oracle commands are left alone without error. A command that
            // already has the cursor does not get a second one.
            if (oracleCommand == null || oracleCommand.Parameters.Contains(OutCursorParameterName))
            {
                return;
            }
            // Added after any parameters already on the command, so it ends up last.
            oracleCommand.Parameters.Add(new OracleParameter(OutCursorParameterName, OracleDbType.RefCursor, ParameterDirection.Output));
        }

        public override void SetupParameterType(IDataParameter parameter, DataBaseFieldType fieldType, byte? precision, byte? scale, int? size, bool isNullable)
        {
            // Only OracleParameter instances can be given an OracleDbType, so any other parameter
            // type throws.
            OracleParameter oracleParameter = parameter as OracleParameter;
            if (oracleParameter == null)
            {
                throw new LoggedException("Unknown parameter type.");
            }
            // GetTypeMatching throws for an unmapped field type before any property of the
            // parameter is set.
            oracleParameter.OracleDbType = (this.GetTypeMatching(fieldType) as TypeMatching<OracleDbType>).DBType;
            oracleParameter.IsNullable = isNullable;
            if (precision.HasValue)
            {
                oracleParameter.Precision = precision.Value;
            }
            if (scale.HasValue)
            {
                oracleParameter.Scale = scale.Value;
            }
            // A size of 0 or less, or no size, leaves the parameter's size unset.
            if (size.HasValue && size.Value > 0)
            {
                oracleParameter.Size = size.Value;
            }
        }

        public override object GetParameterValue(IDataParameter parameter)
        {
            OracleParameter oracleParameter = parameter as OracleParameter;
            if (oracleParameter == null)
            {
                throw new LoggedException("Unknown parameter type.");
            }
            return oracleParameter.Value;
        }

        /// <summary>
        /// Three sample forms: host:port/service, a full connect descriptor, and a local XE
        /// service.
        /// </summary>
        public override string[] GetTemplateConnectionStrings()
        {
            List<string> list = new List<string>();
            OracleConnectionStringBuilder builder = new OracleConnectionStringBuilder();
            builder.DataSource = "myServerAddress:1521/myServiceName";
            builder.UserID = "myUsername";
            builder.Password = "myPassword";
            list.Add(builder.ConnectionString);
            // Clearing between samples keeps values from one template out of the next.
            builder.Clear();
            builder.DataSource = "(DESCRIPTION=(ADDRESS=(PROTOCOL=TCP)(HOST=myServerAddress)(PORT=1521))(CONNECT_DATA=(SERVICE_NAME=myServiceName)))";
            builder.UserID = "myUsername";
            builder.Password = "myPassword";
            list.Add(builder.ConnectionString);
            builder.Clear();
            builder.DataSource = "localhost:1521/XE";
            builder.UserID = "system";
            builder.Password = "admin";
            list.Add(builder.ConnectionString);
            return list.ToArray();
        }

        public override Dictionary<string, string> GetColumnsWithType(string connectionString, string tableName, string schemaName)
        {
            // Keyed by column name, with the type name and size as value, taken from
            // GetColumnInfos.
            return GetColumnInfos(connectionString, tableName, schemaName).ToDictionary(c => c.Name, c => c.DBType);
        }

        public override DBColumnInfo[] GetColumnInfos(string connectionString, string tableName, string schemaName)
        {
            using (ServerInfo database = this.GetDatabase(connectionString))
            {
                // One column info per row of the first result table of the column script.
                return (from DataRow row in database.ExecuteWithResults(this.ScriptStorage.GetColumns(tableName, schemaName)).Tables[0].Rows
                        select ToColumnInfo(row)).ToArray();
            }
        }

        private DBColumnInfo ToColumnInfo(DataRow row)
        {
            // The type name gets its size appended. For example, NUMBER with precision 10 and
            // scale 0 becomes "NUMBER(10)", which ConvertDBTypeToNetType then turns into int.
            string dbType = (string)row["DATA_TYPE"] + GetSize(row);
            return new DBColumnInfo
            {
                Name = (string)row["COLUMN_NAME"],
                DBType = dbType,
                IsNullable = (string)row["NULLABLE"] == "Y",
                DefaultValue = row.Table.Columns.Contains("DATA_DEFAULT") && row["DATA_DEFAULT"] != DBNull.Value ? ProcessDefaultValue(row["DATA_DEFAULT"]) : null,
                Type = this.ConvertDBTypeToNetType(dbType).FullName
            };
        }

        /// <summary>
        /// Defaults are read back as SQL text: quotes around strings are removed.
        /// </summary>
        private object ProcessDefaultValue(object o)
        {
            // A value that is not a string is returned unchanged.
            string defaultText = (o as string)?.Trim();
            if (defaultText == null)
            {
                return o;
            }
            if (defaultText.Length >= 2 && defaultText.StartsWith("'") && defaultText.EndsWith("'"))
            {
                // A quoted literal loses its outer quotes and doubled quotes collapse. For
                // example, "'it''s'" gives "it's". The length check keeps a lone "'" out of this
                // branch.
                return defaultText.Substring(1, defaultText.Length - 2).Replace("''", "'");
            }
            // Other default text, such as "0" or "SYSTIMESTAMP", is returned trimmed but otherwise
            // as written.
            return defaultText;
        }

        /// <summary>
        /// Size suffix of a type name: "(n)" for character and raw lengths, "(p)" or "(p,s)" for
        /// numbers with a precision, and an empty string otherwise.
        /// </summary>
        private string GetSize(DataRow row)
        {
            string dataType = ((string)row["DATA_TYPE"]).ToUpper();
            if (dataType == "NUMBER")
            {
                if (row.Table.Columns.Contains("DATA_PRECISION") && row["DATA_PRECISION"] != DBNull.Value)
                {
                    // A missing scale counts as 0, so only the precision is shown.
                    int scale = row.Table.Columns.Contains("DATA_SCALE") && row["DATA_SCALE"] != DBNull.Value ? Convert.ToInt32(row["DATA_SCALE"]) : 0;
                    int precision = Convert.ToInt32(row["DATA_PRECISION"]);
                    // For example, precision 10 and scale 2 give "(10,2)", and precision 10 and
                    // scale 0 give "(10)".
                    return scale == 0 ? string.Format("({0})", precision) : string.Format("({0},{1})", precision, scale);
                }
                return string.Empty;
            }
            // EndsWith("CHAR") covers CHAR, NCHAR and VARCHAR, and EndsWith("CHAR2") covers
            // VARCHAR2 and NVARCHAR2.
            if (dataType.EndsWith("CHAR") || dataType.EndsWith("CHAR2") || dataType == "RAW")
            {
                // Character types use the length in characters when it is present and above 0.
                // RAW, or a missing CHAR_LENGTH, falls back to DATA_LENGTH. For example,
                // CHAR_LENGTH 50 gives "(50)" whatever DATA_LENGTH holds.
                string lengthColumn = row.Table.Columns.Contains("CHAR_LENGTH") && row["CHAR_LENGTH"] != DBNull.Value && Convert.ToInt32(row["CHAR_LENGTH"]) > 0 && dataType != "RAW" ? "CHAR_LENGTH" : "DATA_LENGTH";
                if (row.Table.Columns.Contains(lengthColumn) && row[lengthColumn] != DBNull.Value)
                {
                    return string.Format("({0})", Convert.ToInt32(row[lengthColumn]));
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Reads the arguments of a procedure; position 0 (a function's result) is left out.
        /// </summary>
        public override DBParameterInfo[] GetParameters(string connectionString, string procedureName, string schemaName)
        {
            // Empty strings are rejected the same way as null.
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
                List<DBParameterInfo> list = new List<DBParameterInfo>();
                foreach (DataRow dataRow in dataSet.Tables[0].Rows)
                {
                    // A row with a null POSITION is kept. Only an explicit 0 is skipped.
                    if (dataRow["POSITION"] != DBNull.Value && Convert.ToInt32(dataRow["POSITION"]) == 0)
                    {
                        continue;
                    }
                    // An unnamed argument gets an empty name instead of null.
                    string name = dataRow["ARGUMENT_NAME"] != DBNull.Value ? (string)dataRow["ARGUMENT_NAME"] : string.Empty;
                    string dataType = dataRow["DATA_TYPE"] != DBNull.Value ? (string)dataRow["DATA_TYPE"] : string.Empty;
                    // A missing mode counts as IN. "OUT" becomes Output, "IN/OUT" becomes
                    // InputOutput, and any other text becomes Input.
                    string mode = dataRow["IN_OUT"] != DBNull.Value ? (string)dataRow["IN_OUT"] : "IN";
                    ParameterDirection direction = mode == "OUT" ? ParameterDirection.Output : mode == "IN/OUT" ? ParameterDirection.InputOutput : ParameterDirection.Input;
                    list.Add(new DBParameterInfo(name, dataType, this.ConvertDBTypeToNetType(dataType).FullName, direction));
                }
                return list.ToArray();
            }
        }

        public override Dictionary<DBTableInfo, Dictionary<string, string>> GetAllColumnsWithType(string connectionString)
        {
            using (ServerInfo database = this.GetDatabase(connectionString))
            {
                DataSet dataSet = database.ExecuteWithResults(this.ScriptStorage.GetColumns());
                // Rows of one table are gathered into one inner dictionary, with keys compared by
                // DBTableInfoComparer.
                Dictionary<DBTableInfo, Dictionary<string, string>> dictionary = new Dictionary<DBTableInfo, Dictionary<string, string>>(new DBTableInfoComparer());
                foreach (DataRow dataRow in dataSet.Tables[0].Rows)
                {
                    string catalog = dataRow["TABLE_CATALOG"] != DBNull.Value ? (string)dataRow["TABLE_CATALOG"] : string.Empty;
                    DBTableInfo tableInfo = new DBTableInfo(catalog, (string)dataRow["TABLE_SCHEMA"], (string)dataRow["TABLE_NAME"]);
                    Dictionary<string, string> columns;
                    if (!dictionary.TryGetValue(tableInfo, out columns))
                    {
                        columns = new Dictionary<string, string>();
                        dictionary.Add(tableInfo, columns);
                    }
                    // A later row with the same column name in the same table overwrites the
                    // earlier type.
                    columns[(string)dataRow["COLUMN_NAME"]] = (string)dataRow["DATA_TYPE"] + GetSize(dataRow);
                }
                return dictionary;
            }
        }

        public override DBFullTableInfo[] GetTableInfos(string connectionString)
        {
            return GetFullInfos(connectionString, this.ScriptStorage.GetTables());
        }

        public override DBFullTableInfo[] GetViewInfos(string connectionString)
        {
            return GetFullInfos(connectionString, this.ScriptStorage.GetViews());
        }

        /// <summary>
        /// Tables (or views) from the listing script, each with its columns and primary keys.
        /// </summary>
        private DBFullTableInfo[] GetFullInfos(string connectionString, string listingScript)
        {
            // Primary keys are read once for all tables before the loop. Columns are read again
            // per table through GetColumnInfos, which opens its own connection each time.
            Dictionary<DBTableInfo, string[]> allPrimaryKeys = this.GetAllPrimaryKeys(connectionString);
            Dictionary<DBTableInfo, Dictionary<string, string>> allColumns = null;
            List<DBFullTableInfo> list = new List<DBFullTableInfo>();
            using (ServerInfo database = this.GetDatabase(connectionString))
            {
                DataSet tables = database.ExecuteWithResults(listingScript);
                foreach (DataRow row in tables.Tables[0].Rows)
                {
                    string tableName = (string)row["TABLE_NAME"];
                    // Schema and catalog columns are optional in the listing. A missing schema is
                    // null and a missing catalog is empty.
                    string schemaName = row.Table.Columns.Contains("TABLE_SCHEMA") && row["TABLE_SCHEMA"] != DBNull.Value ? (string)row["TABLE_SCHEMA"] : null;
                    string catalog = row.Table.Columns.Contains("TABLE_CATALOG") && row["TABLE_CATALOG"] != DBNull.Value ? (string)row["TABLE_CATALOG"] : string.Empty;
                    DBTableInfo key = new DBTableInfo(catalog, schemaName, tableName);
                    DBFullTableInfo table = new DBFullTableInfo(catalog, schemaName, tableName);
                    table.ColumnInfo = GetColumnInfos(connectionString, tableName, schemaName);
                    // The key is built from the same catalog, schema and name as the lookup in
                    // GetAllPrimaryKeys' result. A table with no keys found gets null.
                    table.PrimaryKeys = allPrimaryKeys.ContainsKey(key) ? allPrimaryKeys[key] : null;
                    table.IdentityColumn = string.Empty;
                    list.Add(table);
                }
            }
            return list.ToArray();
        }

        /// <summary>
        /// Index names with the columns they cover, read from USER_INDEXES; an index that backs
        /// the primary key constraint is marked primary.
        /// </summary>
        protected override List<TableStructure.TableIndex> GetIndexFromDataBase(string connectionString, string tableName)
        {
            List<TableStructure.TableIndex> list = new List<TableStructure.TableIndex>();
            using (ServerInfo database = this.GetDatabase(connectionString))
            {
                // Rows are ordered by index and then column position, so each index's Fields end
                // up in key order. The table name is compared in lower case. is_primary counts
                // primary key constraints that use the index. Only the current user's indexes are
                // read.
                string commandText = "select i.index_name, c.column_name, i.uniqueness, " +
                                     "(select count(*) from user_constraints uc where uc.index_name = i.index_name and uc.constraint_type = 'P') as is_primary " +
                                     "from user_indexes i inner join user_ind_columns c on c.index_name = i.index_name " +
                                     "where lower(i.table_name) = lower(:tableName) order by i.index_name, c.column_position";
                // The table name is sent as a bound parameter, not put into the SQL text.
                DataSet dataSet = database.ExecuteWithResultsWithParams(commandText, new CommandParam[] { new CommandParam(":tableName", tableName) }, this);
                foreach (DataRow dataRow in dataSet.Tables[0].Rows)
                {
                    string indexName = (string)dataRow["INDEX_NAME"];
                    string columnName = (string)dataRow["COLUMN_NAME"];
                    // The first row of an index creates it, with its uniqueness and primary flag.
                    // Later rows only append their column.
                    TableStructure.TableIndex index = list.Find(x => x.IndexName.Equals(indexName, StringComparison.OrdinalIgnoreCase));
                    if (index != null)
                    {
                        // Concat builds a new array, so Fields is replaced, not changed in place.
                        index.Fields = index.Fields.Concat(new string[] { columnName }).ToArray();
                    }
                    else
                    {
                        list.Add(new TableStructure.TableIndex(indexName, new string[] { columnName }, (string)dataRow["UNIQUENESS"] == "UNIQUE")
                        {
                            IndexIsPrimary = Convert.ToInt32(dataRow["IS_PRIMARY"]) > 0
                        });
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// Changes type, nullability and default of a column of the same name with MODIFY.
        /// </summary>
        protected override void AlterColumn(string connectionString, TableStructure table, TableStructure.TableFieldStructure oldColumn, TableStructure.TableFieldStructure newColumn, bool areTypesEqual)
        {
            // Columns whose names differ are left untouched, so a rename is never done here.
            if (oldColumn.Name != newColumn.Name)
            {
                return;
            }
            using (ServerInfo database = this.GetDatabase(connectionString))
            {
                // Type, nullability and default are changed by separate ALTER statements, each run
                // only when that part differs.
                if (!areTypesEqual)
                {
                    database.ExecuteNonQuery(string.Format("ALTER TABLE {0} MODIFY ({1} {2})", table.TableName, newColumn.Name, newColumn.FieldDBType), 0);
                }
                if (oldColumn.Nullable != newColumn.Nullable)
                {
                    // Runs only when nullability changed, since Oracle rejects setting a column to
                    // the nullability it already has.
                    database.ExecuteNonQuery(string.Format("ALTER TABLE {0} MODIFY ({1} {2})", table.TableName, newColumn.Name, newColumn.Nullable ? "NULL" : "NOT NULL"), 0);
                }
                // Defaults are compared by their text. For example, an int 0 and a string "0"
                // count as equal and cause no change.
                if (!object.Equals(newColumn.DefaultValue?.ToString(), oldColumn.DefaultValue?.ToString()))
                {
                    // Strings are quoted with inner quotes doubled, so "it's" becomes 'it''s'.
                    // Other values use ToString, and a null default becomes DEFAULT NULL.
                    string defaultValue = newColumn.DefaultValue == null
                        ? "NULL"
                        : newColumn.DefaultValue is string ? "'" + ((string)newColumn.DefaultValue).Replace("'", "''") + "'" : newColumn.DefaultValue.ToString();
                    database.ExecuteNonQuery(string.Format("ALTER TABLE {0} MODIFY ({1} DEFAULT {2})", table.TableName, newColumn.Name, defaultValue), 0);
                }
            }
        }

        /// <summary>
        /// Oracle has no database copy; the script storage gives none, and the copy is refused.
        /// </summary>
        public override void CopyDatabase(string connectionString, string newDatabaseName)
        {
            string dbName, serverConnectionString;
            ParseConnectionString(connectionString, out dbName, out serverConnectionString);
            // An empty or whitespace script makes the copy fail with NotSupportedException before
            // any connection is opened.
            string script = this.ScriptStorage.GetCopyDatabaseScript(null, newDatabaseName, dbName, null);
            if (string.IsNullOrWhiteSpace(script))
            {
                throw new NotSupportedException("Copy database is not supported by the Oracle database driver");
            }
            using (ServerInfo database = this.GetDatabase(connectionString))
            {
                database.ExecuteNonQuery(script, 0);
            }
        }

        public override void RestoreDatabaseWithNewName(string connectionString, string backupFilePath, string newDatabaseName)
        {
            string dbName, serverConnectionString;
            ParseConnectionString(connectionString, out dbName, out serverConnectionString);
            // Same rule as CopyDatabase: without a script from the storage the restore is refused
            // before connecting.
            string script = this.ScriptStorage.GetRestoreDatabaseWithNewNameScript(backupFilePath, newDatabaseName, dbName, null);
            if (string.IsNullOrWhiteSpace(script))
            {
                throw new NotSupportedException("Restore database is not supported by the Oracle database driver");
            }
            using (ServerInfo database = this.GetDatabase(connectionString))
            {
                database.ExecuteNonQuery(script, 0);
            }
        }
    }
}
