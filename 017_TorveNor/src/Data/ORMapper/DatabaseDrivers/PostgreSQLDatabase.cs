/*
 * Adapts the ORM's generic database layer to PostgreSQL through Npgsql. It names the Npgsql
 * connection, command, parameter and reader types, quotes and shortens identifiers, builds and
 * parses connection strings, and translates between the ORM's field types, PostgreSQL type names
 * and .NET types. A type table filled by the constructors backs GetTypeMatching,
 * SetupParameterType and GetAvailableDBTypes. Schema-reading methods run catalog queries, mostly
 * taken from the script storage, on a ServerInfo from GetDatabase. They turn the rows into column,
 * table, parameter, procedure and index descriptions, and GetSize appends a length or precision
 * suffix to each type name.
 */
namespace TorveNor.Data.ORMapper.DatabaseDrivers
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.Common;
    using System.Diagnostics;
    using System.Linq;
    using System.Text.RegularExpressions;
    using Data;
    using DataTypes;
    using Npgsql;
    using NpgsqlTypes;
    using TorveNor.Utilities;
    using TorveNor.Utilities.Data;
    using LogConstants = ServiceLayer.LogConstants;

    /// <summary>
    /// Also implements IRunScriptAfterCreate, whose GetScriptToRun at the end of the class hands
    /// back the initialization script to run after a database is created.
    /// </summary>
    public class PostgreSqlDatabase : AbstractDatabaseInterface, IRunScriptAfterCreate
    {
        /// <summary>
        /// Shared by every instance; GetColumnInfos writes its start and elapsed-time debug
        /// messages through it.
        /// </summary>
        private static Log log = new Log("Postgres Database");

        /// <summary>
        /// Holds the one instance that GetInstance hands out. It is built with the parameterless
        /// constructor, so it has no connection string holder.
        /// </summary>
        private static PostgreSqlDatabase _driver;

        /// <summary>
        /// Cap for field and index names. Table names use the tighter limit of 48 passed to
        /// EnsureIdentifierLength in several places below.
        /// </summary>
        private const int MaxPostgresLengthIdentifier = 63;

        /// <summary>
        /// Requires a first character that is a letter, underscore, @ or #, then up to 63 word
        /// characters, @, $ or #. A matching name is therefore at most 64 characters long.
        /// </summary>
        internal const string POSGRESQL_IDENTIFIER_REGEXP = "^[a-zA-Z_@#]{1}[\\w@$#]{0,63}$";

        /// <summary>
        /// Source of the catalog queries and DDL scripts that the schema methods run; the
        /// ScriptStorage property exposes this same object.
        /// </summary>
        private PostgreSQLScriptStorage scriptStorage = new PostgreSQLScriptStorage();

        /// <summary>
        /// Maps each ORM field type to a TypeMatching holding the PostgreSQL type name, the .NET
        /// type and the NpgsqlDbType used for parameters. InitTypeMapping is the only method that
        /// fills it.
        /// </summary>
        private SyncDictionary<DataBaseFieldType, TypeMatching<NpgsqlDbType>> typeMap = new SyncDictionary<DataBaseFieldType, TypeMatching<NpgsqlDbType>>();

        /// <summary>
        /// Both constructors fill the type table, so every instance can answer type and parameter
        /// questions as soon as it exists.
        /// </summary>
        public PostgreSqlDatabase()
        {
            this.InitTypeMapping();
        }

        /// <summary>
        /// The connection string holder goes to the base class; type setup is the same as in the
        /// parameterless constructor.
        /// </summary>
        public PostgreSqlDatabase(IConnectionStringHolder connectionStringHolder) : base(connectionStringHolder)
        {
            this.InitTypeMapping();
        }

        /// <summary>
        /// The first call creates the instance and caches it in _driver; every later call returns
        /// that same object.
        /// </summary>
        public static PostgreSqlDatabase GetInstance()
        {
            if (_driver != null)
            {
                return _driver;
            }
            return _driver ?? (_driver = new PostgreSqlDatabase());
        }

        public override ServiceLayer.DataBaseTypeEnum DatabaseType => ServiceLayer.DataBaseTypeEnum.POSTGRES;

        /// <summary>
        /// These Type properties name the Npgsql classes that stand for connection, command,
        /// parameter, reader and parameter-type enum in this driver.
        /// </summary>
        public override Type ConnectionType => typeof(NpgsqlConnection);

        public override Type CommandType => typeof(NpgsqlCommand);

        public override Type ParameterType => typeof(NpgsqlParameter);

        public override Type ReaderType => typeof(NpgsqlDataReader);

        public override Type EnumDbType => typeof(NpgsqlDbType);

        public override bool CanBeSavedByMerge => true;

        /// <summary>
        /// Each call returns a new, empty builder, so callers can fill it without touching shared
        /// state.
        /// </summary>
        public override DbConnectionStringBuilder CreateConnectionStringBuilder()
        {
            return new NpgsqlConnectionStringBuilder();
        }

        /// <summary>
        /// Field condition operations come from the PostgreSQL factory singleton, keyed by the ORM
        /// field type.
        /// </summary>
        public override IFieldConditionOperations GetFieldOperations(DataBaseFieldType type)
        {
            return PGSqlFieldOperationterFactory.GetInstance().GetFieldOperations(type);
        }

        /// <summary>
        /// Splits a full connection string into the database name and a server-level string that
        /// still holds every other setting. CopyDatabase and RestoreDatabaseWithNewName need that
        /// split so their commands run on the server rather than inside the database they act on.
        /// </summary>
        public override void ParseConnectionString(string connectionString, out string dbName, out string serverConnectionString)
        {
            try
            {
                NpgsqlConnectionStringBuilder connectionStringBuilder = new NpgsqlConnectionStringBuilder(connectionString);
                dbName = connectionStringBuilder.Database;
                // Removing the database key leaves the host, user and the other options in
                // serverConnectionString.
                connectionStringBuilder.Remove("database");
                serverConnectionString = connectionStringBuilder.ConnectionString;
            }
            catch (KeyNotFoundException innerException)
            {
                // Only KeyNotFoundException is wrapped in a LoggedException; any other exception
                // from the builder reaches the caller unchanged.
                throw new LoggedException("error parsing connection string ", innerException);
            }
        }

        /// <summary>
        /// Strips every leading and trailing double quote; isQuoted is not read. For example,
        /// "\"Orders\"" becomes Orders. A null or empty name throws before any trimming.
        /// </summary>
        public override string GetSafeParameterName(string tableName, bool isQuoted = false)
        {
            if (string.IsNullOrEmpty(tableName))
            {
                throw new LoggedException("Table name cannot be empty");
            }
            return tableName.TrimStart(this.QuotePrefix.ToCharArray()).TrimEnd(this.QuotePrefix.ToCharArray());
        }

        /// <summary>
        /// Quotes a field name when the caller asks for it or when the name has upper-case letters,
        /// then caps each quoted part at 63 characters.
        /// </summary>
        public override string GetSafeFieldName(string fieldName, bool isQuoted = false)
        {
            if (string.IsNullOrEmpty(fieldName))
            {
                throw new LoggedException("Field name cannot be empty");
            }
            // PostgreSQL folds unquoted names to lower case, so a name that differs from its
            // lower-case form is quoted even when the caller did not ask for it. For example,
            // orderid stays bare but OrderId becomes "\"OrderId\"".
            isQuoted = !isQuoted ? !fieldName.Equals(fieldName.ToLower()) : isQuoted;
            // Names that begin with the @ parameter prefix, and lower-case names nobody asked to
            // quote, are only shortened and never wrapped in quotes.
            if (fieldName.StartsWith(this.ParameterPrefix) || !isQuoted)
            {
                return this.EnsureIdentifierLength(fieldName, MaxPostgresLengthIdentifier);
            }
            // A qualified name such as schema.column is quoted one part at a time. Each part is
            // then shortened on its own, so the identifier limit applies per part, not to the
            // whole name.
            if (fieldName.Contains("."))
            {
                string[] parts = fieldName.Split('.');
                for (int i = 0; i < parts.Length; i++)
                {
                    // A part already wrapped in quotes is kept as it is. Otherwise any stray quote
                    // characters are trimmed off and the part is wrapped again, so dbo.Orders
                    // becomes "\"dbo\".\"Orders\"".
                    if (!parts[i].StartsWith(this.QuotePrefix) || !parts[i].EndsWith(this.QuoteSuffix))
                    {
                        parts[i] = this.QuotePrefix + parts[i].Trim(this.QuotePrefix.ToCharArray().Concat(this.QuoteSuffix.ToCharArray()).ToArray()) + this.QuoteSuffix;
                    }
                    parts[i] = this.EnsureIdentifierLength(parts[i], MaxPostgresLengthIdentifier);
                }
                return string.Join(".", parts);
            }
            // Trimming before wrapping means an already quoted name such as "\"X\"" ends up as
            // "\"X\"" again, not with doubled quotes.
            fieldName = this.QuotePrefix + fieldName.Trim(this.QuotePrefix.ToCharArray().Concat(this.QuoteSuffix.ToCharArray()).ToArray()) + this.QuoteSuffix;
            // EnsureIdentifierLength allows for the two quote characters when it checks a quoted
            // name, so the 63-character limit applies to the text between the quotes.
            fieldName = this.EnsureIdentifierLength(fieldName, MaxPostgresLengthIdentifier);
            return fieldName;
        }

        /// <summary>
        /// Asks the base class to quote the name unless it already starts with a double quote, then
        /// caps the result at 48 characters. An empty or null name fails at tableName[0] before the
        /// base class is called.
        /// </summary>
        public override string GetSafeTableName(string tableName, bool isQuoted = false)
        {
            string safeTableName = base.GetSafeTableName(tableName, isQuoted || (tableName[0] != '"'));
            return this.EnsureIdentifierLength(safeTableName, 48);
        }

        /// <summary>
        /// The index name produced by the base class is capped at 63 characters in the same way as
        /// field names.
        /// </summary>
        protected override string GetIndexName(string tableName, TableStructure.TableIndex index)
        {
            string indexName = base.GetIndexName(tableName, index);
            return this.EnsureIdentifierLength(indexName, MaxPostgresLengthIdentifier);
        }

        /// <summary>
        /// Same 63-character cap as GetIndexName, applied to a name the caller supplies.
        /// </summary>
        public override string GetSafeIndexName(string indexName)
        {
            return this.EnsureIdentifierLength(indexName, MaxPostgresLengthIdentifier);
        }

        /// <summary>
        /// Replaces a leading digit with an underscore and keeps the length the same, so 1abc
        /// becomes _abc. char.IsNumber also counts other Unicode numerals. An empty string would
        /// throw, but EnsureIdentifierLength only calls this with names longer than its limit.
        /// </summary>
        private string TrimNumberFromStart(string name)
        {
            if (char.IsNumber(name[0]))
            {
                return "_" + name.Substring(1, name.Length - 1);
            }
            return name;
        }

        /// <summary>
        /// Shortens a name to the limit by dropping characters from its start, and may replace a
        /// leading digit. Names within the limit, null and empty are returned untouched, with no
        /// digit replacement at all.
        /// </summary>
        private string EnsureIdentifierLength(string name, int maxAllowedLength = 48)
        {
            // MaxLengthIndetifier is int.MaxValue in this driver, so the limit is always the
            // maxAllowedLength the caller passes (48 by default).
            int maxLength = Math.Min(maxAllowedLength, this.MaxLengthIndetifier);
            if (string.IsNullOrEmpty(name) || name.Length <= maxLength)
            {
                return name;
            }
            if (name.StartsWith(this.QuotePrefix) && name.EndsWith(this.QuoteSuffix))
            {
                // A quoted name may be longer by the combined length of the two quote strings.
                // With limit 63 that allows 65 characters in total.
                int maxQuotedLength = maxLength + this.TableCloseQuote.Length + this.TableOpenQuote.Length;
                if (name.Length <= maxQuotedLength)
                {
                    return this.TrimNumberFromStart(name);
                }
                // Removes the surplus right after the opening quote and keeps both quotes and the
                // end of the name. For example, a 70-character quoted name with limit 63 has
                // maxQuotedLength 65 and count 5, so characters 1 to 5 go and 65 remain.
                int count = name.Length - maxQuotedLength;
                return this.TrimNumberFromStart(name.Remove(1, count));
            }
            // For an unquoted name, only the last maxLength characters are kept. For example, a
            // 60-character name with a limit of 48 loses its first 12 characters, and the kept
            // tail may then start with a digit.
            return this.TrimNumberFromStart(name.Substring(name.Length - maxLength));
        }

        /// <summary>
        /// Parses the same way as ParseConnectionString, and also reports the user name and host.
        /// The host becomes DataSource.
        /// </summary>
        public override ConnectionStringInfo GetConnectionStringInfo(string connectionString)
        {
            try
            {
                var result = new ConnectionStringInfo();
                NpgsqlConnectionStringBuilder connectionStringBuilder = new NpgsqlConnectionStringBuilder(connectionString);
                result.DatabaseName = connectionStringBuilder.Database;
                result.UserID = connectionStringBuilder.Username;
                result.DataSource = connectionStringBuilder.Host;
                connectionStringBuilder.Remove("database");
                result.ServerConnectionString = connectionStringBuilder.ConnectionString;
                return result;
            }
            catch (KeyNotFoundException innerException)
            {
                throw new LoggedException("error parsing connection string ", innerException);
            }
        }

        /// <summary>
        /// Builds an Npgsql connection string from a dictionary of named settings. A null or empty
        /// dictionary gives an empty string. Otherwise the keys Initial Catalog, Data Source,
        /// Integrated Security and UseSSL must be present with string or bool values, or the
        /// indexer or cast throws.
        /// </summary>
        public override string CreateConnectionString(Dictionary<string, object> parameters)
        {
            if (parameters == null || parameters.Count<KeyValuePair<string, object>>() == 0)
            {
                return string.Empty;
            }
            NpgsqlConnectionStringBuilder npgsqlConnectionStringBuilder = new NpgsqlConnectionStringBuilder();
            npgsqlConnectionStringBuilder.Database = (string)parameters["Initial Catalog"];
            npgsqlConnectionStringBuilder.Host = (string)parameters["Data Source"];
            // When this flag is true, the User Name and Password entries are not read at all, so
            // they may be missing from the dictionary.
            if ((bool)parameters["Integrated Security"])
            {
                // Npgsql signs in with Kerberos/GSS itself when no password is given.
            }
            else
            {
                npgsqlConnectionStringBuilder.Username = (string)parameters["User Name"];
                npgsqlConnectionStringBuilder.Password = (string)parameters["Password"];
            }
            // Turning SSL on sets Require first. A non-empty SSLMode entry then overrides it: the
            // entry is parsed case-insensitively, so prefer gives SslMode.Prefer, and an unknown
            // name throws from Enum.Parse. With UseSSL false, SslMode keeps the builder's default
            // and SSLMode is not read.
            if ((bool)parameters["UseSSL"])
            {
                npgsqlConnectionStringBuilder.SslMode = SslMode.Require;
                string mode = (string)parameters["SSLMode"];
                if (!string.IsNullOrEmpty(mode))
                {
                    SslMode sslMode = (SslMode)Enum.Parse(typeof(SslMode), mode, true);
                    npgsqlConnectionStringBuilder.SslMode = sslMode;
                }
            }
            return npgsqlConnectionStringBuilder.ConnectionString;
        }

        /// <summary>
        /// NpgsqlDataAdapter only accepts an NpgsqlCommand, so a DBCommandLoggin wrapper is first
        /// unwrapped to its native command. The new adapter is wrapped in DBAdapterLoggin again.
        /// Any other command type throws.
        /// </summary>
        public override IDataAdapter CreateAdapter(IDbCommand cmd)
        {
            IDbCommand dbCommand;
            if (cmd is DBCommandLoggin)
            {
                dbCommand = ((DBCommandLoggin)cmd).GetNativeCommand();
            }
            else
            {
                dbCommand =  cmd;
            }
            NpgsqlCommand npgsqlCommand = dbCommand as NpgsqlCommand;
            if (npgsqlCommand != null)
            {
                return new DBAdapterLoggin(new NpgsqlDataAdapter(npgsqlCommand));
            }
            throw new LoggedException("Unknown command type.");
        }

        /// <summary>
        /// Gives an adapter with no command; the caller sets its commands afterwards.
        /// </summary>
        public override IDataAdapter CreateAdapter()
        {
            return new DBAdapterLoggin(new NpgsqlDataAdapter());
        }

        /// <summary>
        /// Reporting int.MaxValue makes the Math.Min in EnsureIdentifierLength always choose the
        /// limit the caller passed.
        /// </summary>
        public override int MaxLengthIndetifier => int.MaxValue;

        public override int MaxSizeOfStringParameter => 10000000;

        public override string TableOpenQuote => "\"";

        public override string TableCloseQuote => "\"";

        public override string FieldOpenQuote => "\"";

        public override string FieldCloseQuote => "\"";

        /// <summary>
        /// QuotePrefix and QuoteSuffix are the characters the name helpers above trim and add. All
        /// six quote properties give the same double-quote character.
        /// </summary>
        public override string QuotePrefix => "\"";

        public override string QuoteSuffix => "\"";

        /// <summary>
        /// Returns the procedure name alone, or an empty string for null. The command is marked as
        /// a stored-procedure call through GetStoredProcedureCommandType below.
        /// </summary>
        public override string FormatProcedureCommand(string storedProcedureName, ICollection<ProcedureParam> procParameters)
        {
            string text = string.Empty;
            if (procParameters != null && procParameters.Count > 0)
            {
                string.Join(", ", procParameters.Select(x => "@" + x.Name));
            }
            return storedProcedureName ?? "";
        }

        public override System.Data.CommandType GetStoredProcedureCommandType()
        {
            return System.Data.CommandType.StoredProcedure;
        }

        /// <summary>
        /// Returns null when the identifier is acceptable and a message otherwise. The name is
        /// first cut to 48 characters, then checked by the base rules and finally by the regular
        /// expression. For example, 2order is at most 48 long, so it is not changed and fails the
        /// regex on its leading digit. A 60-character name starting with a digit is cut and has
        /// that digit replaced, so it can pass.
        /// </summary>
        public override string ValidateIdentifier(string identifier)
        {
            identifier = this.EnsureIdentifierLength(identifier, 48);
            string validationMessage = base.ValidateIdentifier(identifier);
            if (!string.IsNullOrEmpty(validationMessage))
            {
                return validationMessage;
            }
            // The expression object is built anew on each call.
            if (!new Regex(PostgreSqlDatabase.POSGRESQL_IDENTIFIER_REGEXP).Match(identifier).Success)
            {
                return "The identifier does not match the MSSQL identifiers rules";
            }
            return null;
        }

        /// <summary>
        /// Boolean defaults become the lower-case text true or false, ready to go straight into a
        /// SET DEFAULT clause. A null default converts to false. Values of every other type are
        /// returned unchanged.
        /// </summary>
        public override object GetDefaultColumnValueForType(Type fieldType, object defaultValue)
        {
            if (fieldType == typeof(bool))
            {
                return Convert.ToBoolean(defaultValue).ToString().ToLower();
            }
            return defaultValue;
        }

        /// <summary>
        /// Enum values are passed as their names, through ToString, not as their numbers. Null
        /// stays null.
        /// </summary>
        public override object ConvertEnumParameterValue(object enumValue)
        {
            if (enumValue == null)
            {
                return null;
            }
            return enumValue.ToString();
        }

        /// <summary>
        /// Concatenates the parts with no separators of its own, so Distinct must carry its own
        /// trailing space and Where its own leading space. For example, fields a and b, table t,
        /// Where " where x=1", empty grouping and ordering, and Top 5 give "select a, b from t
        /// where x=1" followed by two spaces and " limit 5 ". A null definition gives an empty
        /// string.
        /// </summary>
        public override string GetSelectStatement(SelectStatementDefinition selectDefinition)
        {
            if (selectDefinition == null)
            {
                return string.Empty;
            }
            string query = string.Empty;
            // With no fields listed, every column is selected with *.
            if (selectDefinition.Fields.Length == 0)
            {
                query = "select " + selectDefinition.Distinct + "* from " + selectDefinition.TableSource + selectDefinition.Where;
            }
            else
            {
                query = "select " + selectDefinition.Distinct + string.Join(", ", selectDefinition.Fields) + " from " + selectDefinition.TableSource + selectDefinition.Where;
            }
            // GroupBy and OrderBy are each preceded by a space even when they are empty, so the
            // text may end in extra spaces.
            query = query + " " + selectDefinition.GroupBy;
            query = query + " " + selectDefinition.OrderBy;
            if (selectDefinition.ForUpdate)
            {
                query += " for update";
            }
            // A limit clause is added only when Top has a value, and always last, after any for
            // update.
            string limitClause = selectDefinition.Top.HasValue ? $" limit {selectDefinition.Top.Value} " : "";
            return query + limitClause;
        }

        /// <summary>
        /// Lines equal to GO or go split a script into separate commands. A new array is returned
        /// on each read.
        /// </summary>
        public override string[] CommandDelimiters => new string[]
        {
            "GO",
            "go"
        };

        public override string AliasTableDelimiter => "AS";

        public override bool DoesSupportDistinct => true;

        public override bool DoesSupportMerge => false;

        /// <summary>
        /// Because this is true, GetTableOrViewInfos looks up the identity column of every table it
        /// returns.
        /// </summary>
        public override bool DoesSupportIdentityColumn => true;

        public override bool DoesSupportOrderByInSubqueryWithoutLimitRows => true;

        public override bool DoesSuportOutputParameterAndDataSet => false;

        /// <summary>
        /// Gives the same PostgreSQLScriptStorage instance that the schema methods use directly.
        /// </summary>
        public override IScriptStorage ScriptStorage => this.scriptStorage;

        /// <summary>
        /// Value converters for .NET types come from the PostgreSQL converter factory.
        /// </summary>
        public override IORMFieldConverter GetMappingConverter(Type t)
        {
            return PostgreConverterFactory.GetInstance().GetTypeConverter(t);
        }

        /// <summary>
        /// Builds an interval addition. For example, column d with Days and 3 gives d + interval '3
        /// days'. A negative value, such as -3, moves the date back.
        /// </summary>
        public override string GetDateAddExpression(string columnName, DatePartForSQLDate part, int value)
        {
            string unit = null;
            switch (part)
            {
            case DatePartForSQLDate.Years:
                unit = "years";
                break;
            case DatePartForSQLDate.Quarters:
                unit = "quarters";
                break;
            case DatePartForSQLDate.Months:
                unit = "months";
                break;
            case DatePartForSQLDate.Weeks:
                unit = "weeks";
                break;
            case DatePartForSQLDate.Days:
                unit = "days";
                break;
            case DatePartForSQLDate.Hours:
                unit = "hours";
                break;
            case DatePartForSQLDate.Minutes:
                unit = "minutes";
                break;
            case DatePartForSQLDate.Seconds:
                unit = "seconds";
                break;
            case DatePartForSQLDate.Millis:
                unit = "milliseconds";
                break;
            }
            return string.Format("{0} + interval '{1} {2}'", columnName, value, unit);
        }

        /// <summary>
        /// Looks the ORM type up in the table built by InitTypeMapping. Any type without an entry
        /// throws a LoggedException naming the type.
        /// </summary>
        public override ITypeMatching GetTypeMatching(DataBaseFieldType type)
        {
            TypeMatching<NpgsqlDbType> result;
            if (!this.typeMap.TryGetValue(type, out result))
            {
                throw new LoggedException(string.Format("Type {0} is not supported.", type));
            }
            return result;
        }

        /// <summary>
        /// Apart from bit(8), only the part before "(" is matched, in lower case. For example, "numeric(10,2)" is
        /// matched as numeric and gives decimal. Unknown names give object. This throws on a null
        /// name.
        /// </summary>
        public override Type ConvertDBTypeToNetType(string dbTypeName)
        {
            // bit(8) is checked on the whole name first, because the split below would cut it down
            // to bit, which maps to bool.
            if (dbTypeName.ToLower() == "bit(8)")
            {
                return typeof(byte);
            }
            // Only the text before the first "(" is compared, in lower case, so size suffixes
            // added by GetSize do not affect the result.
            switch (dbTypeName.Split(new char[]
            {
                '('
            })[0].ToLower())
            {
            case "int":
            case "int8":
            case "bigint":
                return typeof(long);
            case "int4":
            case "integer":
                return typeof(int);
            case "int2":
            case "smallint":
                return typeof(short);
            case "double precision":
            case "float8":
                return typeof(double);
            case "serial":
                return typeof(uint);
            case "real":
            case "float4":
                return typeof(float);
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
            case "image":
            case "bytea":
                return typeof(byte[]);
            case "datetime":
            case "date":
                return typeof(DateTime);
            case "char":
            case "character":
            case "character varying":
            case "varchar":
            case "nvarchar":
            case "text":
                return typeof(string);
            // All time-of-day and timestamp names, with or without time zone, map to DateTime.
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
                return typeof(System.Net.IPAddress);
            case "uuid":
                return typeof(Guid);
            case "array":
                return typeof(Array);
            default:
                return typeof(object);
            }
        }

        /// <summary>
        /// Clears any existing entries first, so a second call rebuilds the table instead of adding
        /// to it.
        /// </summary>
        private void InitTypeMapping()
        {
            if (this.typeMap.Count != 0)
            {
                this.typeMap.Clear();
            }
            // Each entry holds the PostgreSQL type name used in DDL, the .NET type, and the
            // NpgsqlDbType set on parameters by SetupParameterType.
            this.typeMap.Add(DataBaseFieldType.t_bool, new TypeMatching<NpgsqlDbType>("boolean", typeof(bool), NpgsqlDbType.Boolean));
            this.typeMap.Add(DataBaseFieldType.t_byte, new TypeMatching<NpgsqlDbType>("bit(8)", typeof(byte), NpgsqlDbType.Bit));
            this.typeMap.Add(DataBaseFieldType.t_char, new TypeMatching<NpgsqlDbType>("char", typeof(char), NpgsqlDbType.Char));
            this.typeMap.Add(DataBaseFieldType.t_DateTime, new TypeMatching<NpgsqlDbType>("timestamp", typeof(DateTime), NpgsqlDbType.Timestamp));
            // TimeSpan values are stored as bigint, both here and for the nullable form further
            // down.
            this.typeMap.Add(DataBaseFieldType.t_TimeSpan, new TypeMatching<NpgsqlDbType>("bigint", typeof(TimeSpan), NpgsqlDbType.Bigint));
            this.typeMap.Add(DataBaseFieldType.t_decimal, new TypeMatching<NpgsqlDbType>("numeric", typeof(decimal), NpgsqlDbType.Numeric));
            this.typeMap.Add(DataBaseFieldType.t_double, new TypeMatching<NpgsqlDbType>("double precision", typeof(double), NpgsqlDbType.Double));
            this.typeMap.Add(DataBaseFieldType.t_Int16, new TypeMatching<NpgsqlDbType>("smallint", typeof(short), NpgsqlDbType.Smallint));
            this.typeMap.Add(DataBaseFieldType.t_Int32, new TypeMatching<NpgsqlDbType>("integer", typeof(int), NpgsqlDbType.Integer));
            this.typeMap.Add(DataBaseFieldType.t_Int64, new TypeMatching<NpgsqlDbType>("bigint", typeof(long), NpgsqlDbType.Bigint));
            // Signed bytes and unsigned types are widened to a larger PostgreSQL type: SByte and
            // UInt16 to integer, UInt32 to bigint, and UInt64 to numeric.
            this.typeMap.Add(DataBaseFieldType.t_SByte, new TypeMatching<NpgsqlDbType>("integer", typeof(sbyte), NpgsqlDbType.Integer));
            this.typeMap.Add(DataBaseFieldType.t_Single, new TypeMatching<NpgsqlDbType>("real", typeof(float), NpgsqlDbType.Real));
            this.typeMap.Add(DataBaseFieldType.t_String, new TypeMatching<NpgsqlDbType>("character varying", typeof(string), NpgsqlDbType.Varchar));
            this.typeMap.Add(DataBaseFieldType.t_NonUnicode_String, new TypeMatching<NpgsqlDbType>("character varying", typeof(string), NpgsqlDbType.Varchar));
            // Enum fields are mapped to an integer column.
            this.typeMap.Add(DataBaseFieldType.t_Enum, new TypeMatching<NpgsqlDbType>("integer", typeof(Enum), NpgsqlDbType.Integer));
            this.typeMap.Add(DataBaseFieldType.t_UInt16, new TypeMatching<NpgsqlDbType>("integer", typeof(ushort), NpgsqlDbType.Integer));
            this.typeMap.Add(DataBaseFieldType.t_UInt32, new TypeMatching<NpgsqlDbType>("bigint", typeof(uint), NpgsqlDbType.Bigint));
            this.typeMap.Add(DataBaseFieldType.t_UInt64, new TypeMatching<NpgsqlDbType>("decimal", typeof(ulong), NpgsqlDbType.Numeric));
            this.typeMap.Add(DataBaseFieldType.t_Guid, new TypeMatching<NpgsqlDbType>("uuid", typeof(Guid), NpgsqlDbType.Uuid));
            this.typeMap.Add(DataBaseFieldType.t_byteArray, new TypeMatching<NpgsqlDbType>("bytea", typeof(byte[]), NpgsqlDbType.Bytea));
            this.typeMap.Add(DataBaseFieldType.t_binary, new TypeMatching<NpgsqlDbType>("bytea", typeof(byte[]), NpgsqlDbType.Bytea));
            this.typeMap.Add(DataBaseFieldType.t_Text, new TypeMatching<NpgsqlDbType>("text", typeof(string), NpgsqlDbType.Text));
            this.typeMap.Add(DataBaseFieldType.t_Date, new TypeMatching<NpgsqlDbType>("date", typeof(DataTypes.Date), NpgsqlDbType.Date));
            // Primary key fields of this kind are stored as character varying.
            this.typeMap.Add(DataBaseFieldType.t_PK_Field, new TypeMatching<NpgsqlDbType>("character varying", typeof(string), NpgsqlDbType.Varchar));
            this.typeMap.Add(DataBaseFieldType.t_Nullable_bool, new TypeMatching<NpgsqlDbType>("boolean", typeof(bool?), NpgsqlDbType.Boolean));
            this.typeMap.Add(DataBaseFieldType.t_Nullable_byte, new TypeMatching<NpgsqlDbType>("bit(8)", typeof(byte?), NpgsqlDbType.Bit));
            this.typeMap.Add(DataBaseFieldType.t_Nullable_char, new TypeMatching<NpgsqlDbType>("char", typeof(char?), NpgsqlDbType.Char));
            this.typeMap.Add(DataBaseFieldType.t_Nullable_DateTime, new TypeMatching<NpgsqlDbType>("timestamp", typeof(DateTime?), NpgsqlDbType.Timestamp));
            this.typeMap.Add(DataBaseFieldType.t_Nullable_TimeSpan, new TypeMatching<NpgsqlDbType>("bigint", typeof(TimeSpan?), NpgsqlDbType.Bigint));
            this.typeMap.Add(DataBaseFieldType.t_Nullable_decimal, new TypeMatching<NpgsqlDbType>("numeric", typeof(decimal?), NpgsqlDbType.Numeric));
            this.typeMap.Add(DataBaseFieldType.t_Nullable_double, new TypeMatching<NpgsqlDbType>("double precision", typeof(double?), NpgsqlDbType.Double));
            this.typeMap.Add(DataBaseFieldType.t_Nullable_Int16, new TypeMatching<NpgsqlDbType>("smallint", typeof(short?), NpgsqlDbType.Smallint));
            this.typeMap.Add(DataBaseFieldType.t_Nullable_Int32, new TypeMatching<NpgsqlDbType>("integer", typeof(int?), NpgsqlDbType.Integer));
            this.typeMap.Add(DataBaseFieldType.t_Nullable_Int64, new TypeMatching<NpgsqlDbType>("bigint", typeof(long?), NpgsqlDbType.Bigint));
            this.typeMap.Add(DataBaseFieldType.t_Nullable_SByte, new TypeMatching<NpgsqlDbType>("integer", typeof(sbyte?), NpgsqlDbType.Integer));
            this.typeMap.Add(DataBaseFieldType.t_Nullable_Single, new TypeMatching<NpgsqlDbType>("real", typeof(float?), NpgsqlDbType.Real));
            this.typeMap.Add(DataBaseFieldType.t_Nullable_UInt16, new TypeMatching<NpgsqlDbType>("integer", typeof(ushort?), NpgsqlDbType.Integer));
            this.typeMap.Add(DataBaseFieldType.t_Nullable_UInt32, new TypeMatching<NpgsqlDbType>("bigint", typeof(uint?), NpgsqlDbType.Bigint));
            this.typeMap.Add(DataBaseFieldType.t_Nullable_UInt64, new TypeMatching<NpgsqlDbType>("decimal", typeof(ulong?), NpgsqlDbType.Numeric));
            this.typeMap.Add(DataBaseFieldType.t_Nullable_Guid, new TypeMatching<NpgsqlDbType>("uuid", typeof(Guid?), NpgsqlDbType.Uuid));
        }

        /// <summary>
        /// Compares case-insensitively for exact equality first, then applies one-way prefix rules
        /// chosen by type1. For example, ("integer", "integer(32,0)") and ("numeric",
        /// "decimal(10,2)") are synonyms, and timestamp matches only timestamp without time zone.
        /// The rules run only from type1 to type2, so ("character varying", "varchar") is false. A
        /// null argument throws at ToLower.
        /// </summary>
        public override bool DBTypesAreSynonim(string type1, string type2)
        {
            string lowerType1 = type1.ToLower();
            if (lowerType1 == type2.ToLower())
            {
                return true;
            }
            if (lowerType1 != null)
            {
                if (!(lowerType1 == "integer"))
                {
                    if (!(lowerType1 == "bigint"))
                    {
                        if (!(lowerType1 == "timestamp"))
                        {
                            if (!(lowerType1 == "double precision"))
                            {
                                if (!(lowerType1 == "numeric"))
                                {
                                    if (lowerType1 == "decimal")
                                    {
                                        return type2.ToLower().StartsWith("numeric");
                                    }
                                }
                                else
                                {
                                    return type2.ToLower().StartsWith("decimal");
                                }
                            }
                            else
                            {
                                return type2.ToLower().StartsWith("double precision");
                            }
                        }
                        else
                        {
                            return type2.ToLower() == "timestamp without time zone";
                        }
                    }
                    else
                    {
                        return type2.ToLower().StartsWith("bigint");
                    }
                }
                else
                {
                    return type2.ToLower().StartsWith("integer");
                }
            }
            // Any other type1 counts as a synonym only when it starts with varchar and type2
            // starts with character varying. For example, ("varchar(50)", "character varying(50)")
            // is true.
            return lowerType1.StartsWith("varchar") && type2.ToLower().StartsWith("character varying");
        }

        /// <summary>
        /// Parameters are named with @, which is also why GetSafeFieldName leaves names starting
        /// with @ unquoted.
        /// </summary>
        public override string ParameterPrefix => "@";

        public override bool PrimaryKeyRequired => true;

        /// <summary>
        /// Sets the parameter's NpgsqlDbType from the type table, where an unmapped field type
        /// throws, and sets its nullability. Precision, scale and size are applied only when a
        /// value is given. Anything that is not an NpgsqlParameter is refused.
        /// </summary>
        public override void SetupParameterType(IDataParameter parameter, DataBaseFieldType fieldType, byte? precision, byte? scale, int? size, bool isNullable)
        {
            if (!(parameter is NpgsqlParameter))
            {
                throw new LoggedException("Unknown parameter type.");
            }
            NpgsqlParameter npgsqlParameter = parameter as NpgsqlParameter;
            npgsqlParameter.NpgsqlDbType = (this.GetTypeMatching(fieldType) as TypeMatching<NpgsqlDbType>).DBType;
            npgsqlParameter.IsNullable = isNullable;
            if (precision.HasValue)
            {
                npgsqlParameter.Precision = precision.Value;
            }
            if (scale.HasValue)
            {
                npgsqlParameter.Scale = scale.Value;
            }
            if (size.HasValue)
            {
                int? requestedSize = size;
                // Only a positive size is applied. Zero or a negative size, such as -1, leaves the
                // parameter's Size as it was.
                if ((requestedSize.GetValueOrDefault() > 0) & requestedSize.HasValue)
                {
                    npgsqlParameter.Size = size.Value;
                }
            }
        }

        /// <summary>
        /// Reads the value straight from the Npgsql parameter; any other parameter type throws.
        /// </summary>
        public override object GetParameterValue(IDataParameter parameter)
        {
            if (!(parameter is NpgsqlParameter))
            {
                throw new LoggedException("Unknown parameter type.");
            }
            return (parameter as NpgsqlParameter).Value;
        }

        /// <summary>
        /// Builds four example strings from one builder: with a user name and password, without
        /// them, with a connection lifetime of 20 added, and a local example set up after Clear.
        /// </summary>
        public override string[] GetTemplateConnectionStrings()
        {
            List<string> connectionStrings = new List<string>();
            NpgsqlConnectionStringBuilder npgsqlConnectionStringBuilder = new NpgsqlConnectionStringBuilder();
            npgsqlConnectionStringBuilder.Database = "myServerAddress";
            npgsqlConnectionStringBuilder.Host = "myDataBase";
            npgsqlConnectionStringBuilder.Username = "myUsername";
            npgsqlConnectionStringBuilder.Password = "myPassword";
            connectionStrings.Add(npgsqlConnectionStringBuilder.ConnectionString);
            // Entries are removed by key name, so the second and later examples keep only what
            // remains of the first one's settings.
            npgsqlConnectionStringBuilder.Remove("User Id");
            npgsqlConnectionStringBuilder.Remove("Password");
            connectionStrings.Add(npgsqlConnectionStringBuilder.ConnectionString);
            npgsqlConnectionStringBuilder.ConnectionLifetime = 20;
            connectionStrings.Add(npgsqlConnectionStringBuilder.ConnectionString);
            // Clear empties the builder so the last example starts from no settings.
            npgsqlConnectionStringBuilder.Clear();
            npgsqlConnectionStringBuilder.Database = "test_dat";
            npgsqlConnectionStringBuilder.Host = "localhost";
            npgsqlConnectionStringBuilder.Username = "postgres";
            npgsqlConnectionStringBuilder.Password = "admin";
            connectionStrings.Add(npgsqlConnectionStringBuilder.ConnectionString);
            return connectionStrings.ToArray();
        }

        /// <summary>
        /// Maps each column name of one table to its data type plus the GetSize suffix, such as
        /// character varying(50). Dictionary.Add throws if the query returns the same column name
        /// twice.
        /// </summary>
        public override Dictionary<string, string> GetColumnsWithType(string connectionString, string tableName, string schemaName)
        {
            ServerInfo database = this.GetDatabase(connectionString);
            string columns = this.ScriptStorage.GetColumns(tableName, schemaName);
            DataSet dataSet = database.ExecuteWithResults(columns);
            Dictionary<string, string> columnTypes = new Dictionary<string, string>();
            foreach (DataRow dataRow in dataSet.Tables[0].Rows)
            {
                string dataType = (string)dataRow["DATA_TYPE"];
                string size = this.GetSize(dataRow);
                columnTypes.Add((string)dataRow["COLUMN_NAME"], dataType + size);
            }
            return columnTypes;
        }

        /// <summary>
        /// Returns one DBColumnInfo per row of the script storage's column query and logs how long
        /// the query took. The ServerInfo is disposed when the using block ends.
        /// </summary>
        public override DBColumnInfo[] GetColumnInfos(string connectionString, string tableName, string schemaName)
        {
            DateTime oldTime = DateUtilities.Now();
            log.Debug("Start GetColumnInfos tableName = {0}, schemaName = {1}", tableName, schemaName);
            string command = this.ScriptStorage.GetColumns(tableName, schemaName);
            DBColumnInfo[] result;
            using (ServerInfo serverInfo = this.GetDatabase(connectionString))
            {
                // is_nullable is compared with YES exactly. Defaults pass through
                // ProcessDefaultValue, and the .NET type name comes from ConvertDBTypeToNetType on
                // the type with its size suffix.
                result = (from DataRow row in serverInfo.ExecuteWithResults(command).Tables[0].Rows
                            select new DBColumnInfo
                            {
                                Name = (string)row["COLUMN_NAME"],
                                DBType = (string)row["DATA_TYPE"] + this.GetSize(row),
                                IsNullable = ((string)row["is_nullable"] == "YES"),
                                DefaultValue = this.ProcessDefaultValue((row["column_default"] != null && row["column_default"] != DBNull.Value) ? row["column_default"] : null),
                                Type = this.ConvertDBTypeToNetType((string)row["DATA_TYPE"] + this.GetSize(row)).FullName
                            }).ToArray<DBColumnInfo>();
                log.Debug(string.Format("Completed Driver GetColumnInfos tableName = {0}, schemaName = {1}. It  took: {2}", tableName, schemaName, DateUtilities.Now().Subtract(oldTime)));
            }
            return result;
        }

        /// <summary>
        /// PostgreSQL reports literal defaults with a cast, such as 'abc'::character varying. The
        /// text before the first :: is kept with its single quotes trimmed, so that example gives
        /// abc. Text without :: and non-string values come back unchanged.
        /// </summary>
        private object ProcessDefaultValue(object o)
        {
            string defaultText = o as string;
            if (defaultText != null && defaultText.Contains("::"))
            {
                return defaultText.Split(new string[]
                {
                    "::"
                }, StringSplitOptions.None)[0].Trim('\'').TrimEnd('\'');
            }
            return o;
        }

        /// <summary>
        /// Describes the parameters of one procedure from the script storage's parameter query, in
        /// the order the rows arrive. An empty connection string throws ArgumentNullException.
        /// </summary>
        public override DBParameterInfo[] GetParameters(string connectionString, string procedureName, string schemaName)
        {
            if (string.IsNullOrEmpty(connectionString))
            {
                throw new ArgumentNullException("connectionString");
            }
            if (string.IsNullOrEmpty(connectionString))
            {
                throw new ArgumentNullException("procedureName");
            }
            // The query comes from the scriptStorage field directly, which is the same object the
            // ScriptStorage property returns.
            DataSet dataSet = this.GetDatabase(connectionString).ExecuteWithResults(this.scriptStorage.GetParameters(procedureName, schemaName));
            List<DBParameterInfo> parameters = new List<DBParameterInfo>();
            foreach (object rowObject in dataSet.Tables[0].Rows)
            {
                DataRow dataRow = (DataRow)rowObject;
                string parameterName = (dataRow["PARAMETER_NAME"] != null && dataRow["PARAMETER_NAME"] != DBNull.Value) ? ((string)dataRow["PARAMETER_NAME"]) : string.Empty;
                string dataType = (string)dataRow["DATA_TYPE"];
                string parameterMode = (string)dataRow["PARAMETER_MODE"];
                int ordinalPosition = (int)dataRow["ORDINAL_POSITION"];
                string size = this.GetSize(dataRow);
                ParameterDirection direction = ParameterDirection.Input;
                // INOUT maps to InputOutput and OUT to Output. IN and every other mode stay Input.
                if (parameterMode == "INOUT")
                {
                    direction = ParameterDirection.InputOutput;
                }
                else if (parameterMode == "OUT")
                {
                    direction = ParameterDirection.Output;
                }
                // Unnamed parameters get positional names, so the parameter at ordinal position 2
                // becomes $2.
                if (string.IsNullOrEmpty(parameterName))
                {
                    parameterName = string.Format("${0}", ordinalPosition);
                }
                // The size suffix is removed again inside ConvertDBTypeToNetType, which, apart from
                // bit(8), only looks at the text before "(".
                string netDataType = this.ConvertDBTypeToNetType(dataType + size).FullName;
                parameters.Add(new DBParameterInfo(parameterName, dataType + size, netDataType, direction));
            }
            return parameters.ToArray();
        }

        /// <summary>
        /// Groups every column in the database by table, keyed by catalog, schema and name through
        /// DBTableInfoComparer. A missing catalog counts as an empty string.
        /// </summary>
        public override Dictionary<DBTableInfo, Dictionary<string, string>> GetAllColumnsWithType(string connectionString)
        {
            ServerInfo database = this.GetDatabase(connectionString);
            string columns = this.ScriptStorage.GetColumns();
            DataSet dataSet = database.ExecuteWithResults(columns);
            Dictionary<DBTableInfo, Dictionary<string, string>> columnsByTable = new Dictionary<DBTableInfo, Dictionary<string, string>>(new DBTableInfoComparer());
            foreach (DataRow dataRow in dataSet.Tables[0].Rows)
            {
                string tableName = (string)dataRow["TABLE_NAME"];
                string schemaName = (string)dataRow["TABLE_SCHEMA"];
                string catalogName = (dataRow["TABLE_CATALOG"] != null && dataRow["TABLE_CATALOG"] != DBNull.Value) ? ((string)dataRow["TABLE_CATALOG"]) : string.Empty;
                string columnName = (string)dataRow["COLUMN_NAME"];
                string dataType = (string)dataRow["DATA_TYPE"];
                string size = this.GetSize(dataRow);
                DBTableInfo dbtableInfo = new DBTableInfo(catalogName, schemaName, tableName);
                // The first row seen for a table creates its inner dictionary, and later rows add
                // to it. A column name that repeats within one table throws from Add.
                if (columnsByTable.Keys.Contains(dbtableInfo))
                {
                    columnsByTable[dbtableInfo].Add(columnName, dataType + size);
                }
                else
                {
                    Dictionary<string, string> columnTypes = new Dictionary<string, string>();
                    columnTypes.Add(columnName, dataType + size);
                    columnsByTable.Add(dbtableInfo, columnTypes);
                }
            }
            return columnsByTable;
        }

        /// <summary>
        /// BASE TABLE and VIEW are the TABLE_TYPE values of INFORMATION_SCHEMA.TABLES that pick
        /// tables or views.
        /// </summary>
        public override DBFullTableInfo[] GetTableInfos(string connectionString)
        {
            return this.GetTableOrViewInfos(connectionString, "BASE TABLE");
        }

        public override DBFullTableInfo[] GetViewInfos(string connectionString)
        {
            return this.GetTableOrViewInfos(connectionString, "VIEW");
        }

        /// <summary>
        /// Builds a full description of each table or view. Primary keys are fetched once for all
        /// tables at the start, then a single query returns every column of the chosen table type.
        /// Tables in information_schema and in schemas whose names start with pg_ are left out.
        /// </summary>
        private DBFullTableInfo[] GetTableOrViewInfos(string connectionString, string tableType)
        {
            Dictionary<DBTableInfo, string[]> allPrimaryKeys = this.GetAllPrimaryKeys(connectionString);
            ServerInfo database = this.GetDatabase(connectionString);
            // tableType is put straight into the query text; the two callers pass only the fixed
            // literals BASE TABLE and VIEW.
            string command = string.Format("SELECT * FROM INFORMATION_SCHEMA.COLUMNS cl inner join (SELECT * from INFORMATION_SCHEMA.TABLES where TABLE_TYPE = '{0}') t  on  t.TABLE_NAME = cl.TABLE_NAME and t.TABLE_SCHEMA = cl.TABLE_SCHEMA  WHERE t.TABLE_SCHEMA <> 'information_schema' and t.TABLE_SCHEMA !~ E'^pg_'", tableType);
            DataSet dataSet = database.ExecuteWithResults(command);
            List<DBFullTableInfo> tableInfos = new List<DBFullTableInfo>();
            foreach (DataRow dataRow in dataSet.Tables[0].Rows)
            {
                // Unlike GetColumnInfos, the default value here is the raw column_default text,
                // cast suffix included.
                DBColumnInfo column = new DBColumnInfo
                {
                    Name = (string)dataRow["column_name"],
                    DBType = (string)dataRow["data_type"] + this.GetSize(dataRow),
                    IsNullable = ((string)dataRow["is_nullable"] == "YES"),
                    DefaultValue = ((dataRow["column_default"] != null && dataRow["column_default"] != DBNull.Value) ? dataRow["column_default"] : null),
                    Type = this.ConvertDBTypeToNetType((string)dataRow["data_type"] + this.GetSize(dataRow)).FullName
                };
                string tableName = (string)dataRow["TABLE_NAME"];
                string schemaName = (string)dataRow["TABLE_SCHEMA"];
                string catalog = (dataRow["TABLE_CATALOG"] != null && dataRow["TABLE_CATALOG"] != DBNull.Value) ? ((string)dataRow["TABLE_CATALOG"]) : string.Empty;
                // Rows are grouped by table name and schema. Each further column is appended by
                // building a new array, so columns keep the order in which the query returns them.
                if (tableInfos.Exists((DBFullTableInfo t) => t.TableName == tableName && t.SchemaName == schemaName))
                {
                    tableInfos.First((DBFullTableInfo t) => t.TableName == tableName && t.SchemaName == schemaName).ColumnInfo = tableInfos.First((DBFullTableInfo t) => t.TableName == tableName && t.SchemaName == schemaName).ColumnInfo.Concat(new DBColumnInfo[]
                    {
                        column
                    }).ToArray<DBColumnInfo>();
                }
                else
                {
                    DBFullTableInfo tableInfo = new DBFullTableInfo(catalog, schemaName, tableName);
                    tableInfo.ColumnInfo = new DBColumnInfo[]
                    {
                        column
                    };
                    // PrimaryKeys is null for a table with no entry in the keys fetched at the
                    // start.
                    tableInfo.PrimaryKeys = (allPrimaryKeys.ContainsKey(new DBTableInfo(catalog, schemaName, tableName)) ? allPrimaryKeys[new DBTableInfo(catalog, schemaName, tableName)] : null);
                    // The identity column is looked up once per table, when its first row is seen,
                    // so each table costs one extra query.
                    tableInfo.IdentityColumn = (this.DoesSupportIdentityColumn ? this.GetIdentityColumn(connectionString, tableName, schemaName) : string.Empty);
                    tableInfos.Add(tableInfo);
                }
            }
            return tableInfos.ToArray();
        }

        /// <summary>
        /// Lists routines from the script storage query. SPECIFIC_NAME is kept because it tells
        /// apart overloads that share a routine name.
        /// </summary>
        public override DBProcedureInfo[] GetProcedures(string connectionString)
        {
            ServerInfo database = this.GetDatabase(connectionString);
            string procedures = this.ScriptStorage.GetProcedures();
            DataSet dataSet = database.ExecuteWithResults(procedures);
            List<DBProcedureInfo> procedureInfos = new List<DBProcedureInfo>();
            foreach (DataRow dataRow in dataSet.Tables[0].Rows)
            {
                string procedureName = (string)dataRow["ROUTINE_NAME"];
                string schemaName = (string)dataRow["ROUTINE_SCHEMA"];
                string catalog = (dataRow["ROUTINE_CATALOG"] != null && dataRow["ROUTINE_CATALOG"] != DBNull.Value) ? ((string)dataRow["ROUTINE_CATALOG"]) : string.Empty;
                string specificName = (string)dataRow["SPECIFIC_NAME"];
                DBProcedureInfo procedureInfo = new DBProcedureInfo(catalog, schemaName, procedureName);
                procedureInfo.SpecificName = specificName;
                procedureInfos.Add(procedureInfo);
            }
            return procedureInfos.ToArray();
        }

        /// <summary>
        /// Builds the size suffix of a catalog row. A character length gives (n), or (max) for -1.
        /// Otherwise numeric precision gives (p,s) or (p). If neither is present the suffix is
        /// empty. For example, varchar 50 gives (50), numeric 10,2 gives (10,2), and integer,
        /// reported with precision 32 and scale 0, gives (32,0).
        /// </summary>
        private string GetSize(DataRow row)
        {
            string sizeSuffix = "";
            if (row["CHARACTER_MAXIMUM_LENGTH"] != null && row["CHARACTER_MAXIMUM_LENGTH"] != DBNull.Value)
            {
                int maxLength = (int)row["CHARACTER_MAXIMUM_LENGTH"];
                if (maxLength != -1)
                {
                    sizeSuffix = string.Format("({0})", maxLength);
                }
                else
                {
                    sizeSuffix = "(max)";
                }
            }
            else if (row["NUMERIC_PRECISION"] != null && row["NUMERIC_PRECISION"] != DBNull.Value)
            {
                int precision = (int)row["NUMERIC_PRECISION"];
                if (row["NUMERIC_SCALE"] != null && row["NUMERIC_SCALE"] != DBNull.Value)
                {
                    int scale = (int)row["NUMERIC_SCALE"];
                    sizeSuffix = string.Format("({0},{1})", precision, scale);
                }
                else
                {
                    sizeSuffix = string.Format("({0})", precision);
                }
            }
            return sizeSuffix;
        }

        /// <summary>
        /// Reads the last value of the table's serial sequence, named table_column_seq as
        /// PostgreSQL names serial sequences by default; table orders with identity column id gives
        /// orders_id_seq. CURRVAL reports the value produced in the current session, so it fails if
        /// the sequence has not been used in the session of the connection GetDatabase gives.
        /// </summary>
        public override object GetLastInsertedID(string connectionString, string tableName, string schemaName)
        {
            ServerInfo database = this.GetDatabase(connectionString);
            string sequenceName = string.Format("{0}_{1}_seq", tableName, this.GetIdentityColumn(connectionString, tableName, schemaName));
            string query = string.Format("SELECT CURRVAL('{0}') AS LastValue", sequenceName);
            DataRow dataRow = database.ExecuteWithResults(query).Tables[0].Rows[0];
            if (dataRow == null || dataRow["LastValue"] == null || dataRow["LastValue"] == DBNull.Value)
            {
                return null;
            }
            return dataRow["LastValue"];
        }

        /// <summary>
        /// Reads the indexes of one ordinary table, with relkind r, from pg_class, pg_index and
        /// pg_attribute, one row per indexed column. The table name is cut to 48 characters, as
        /// GetSafeTableName does, so it matches the name the table was created with.
        /// </summary>
        protected override List<TableStructure.TableIndex> GetIndexFromDataBase(string connectionString, string tableName)
        {
            ServerInfo database = this.GetDatabase(connectionString);
            tableName = this.EnsureIdentifierLength(tableName, 48);
            List<TableStructure.TableIndex> indexes = new List<TableStructure.TableIndex>();
            string commandText = "select i.relname as index_name, a.attname as column_name, ix.indisprimary as is_primary_key, ix.indisunique as is_unique, t.relname as table_name, '' as type_desc \r\n                from \r\n                    pg_class t,\r\n                    pg_class i,\r\n                    pg_index ix,\r\n                    pg_attribute a\r\n                where\r\n                    t.oid = ix.indrelid\r\n                    and i.oid = ix.indexrelid\r\n                    and a.attrelid = t.oid\r\n                    and a.attnum = ANY(ix.indkey)\r\n                    and t.relkind = 'r'\r\n                    and t.relname = @tableName";
            // The table name is passed as a bound parameter rather than written into the query
            // text.
            CommandParam param = new CommandParam("@tableName", tableName);
            foreach (object rowObject in database.ExecuteWithResultsWithParams(commandText, new CommandParam[]
            {
                param
            }, this).Tables[0].Rows)
            {
                DataRow dataRow = (DataRow)rowObject;
                string keyName = dataRow["index_name"] as string;
                bool isUnique = (bool)dataRow["is_unique"];
                string columnName = dataRow["column_name"] as string;
                bool isPrimary = (bool)dataRow["is_primary_key"];
                // Rows are merged by index name, ignoring case. Columns are appended in the order
                // the rows arrive, and the query has no ORDER BY, so that order is not fixed.
                // Uniqueness and the primary flag come from the first row of each index.
                TableStructure.TableIndex tableIndex = indexes.Find((TableStructure.TableIndex x) => x.IndexName.Equals(keyName, StringComparison.OrdinalIgnoreCase));
                if (tableIndex != null)
                {
                    List<string> fields = tableIndex.Fields.ToList<string>();
                    fields.Add(columnName);
                    tableIndex.Fields = fields.ToArray();
                }
                else
                {
                    TableStructure.TableIndex newIndex = new TableStructure.TableIndex(keyName, new string[]
                    {
                        columnName
                    }, isUnique)
                    {
                        IndexIsPrimary = isPrimary
                    };
                    indexes.Add(newIndex);
                }
            }
            return indexes;
        }

        /// <summary>
        /// Changes the type, nullability and default of a column whose name is the same in both
        /// versions; when the names differ nothing happens here.
        /// </summary>
        protected override void AlterColumn(string connectionString, TableStructure table, TableStructure.TableFieldStructure oldColumn, TableStructure.TableFieldStructure newColumn, bool areTypesEqual)
        {
            if (oldColumn.Name != newColumn.Name)
            {
                return;
            }
            ServerInfo database = this.GetDatabase(connectionString);
            string shortenedTableName = this.EnsureIdentifierLength(table.TableName, 48);
            // These two warnings record the column's old and new settings and the current call
            // stack before anything is changed.
            LogConstants.ORM.Warn("HSO table : {0}, colname = {1}, oldtype = {2}, newtype = {3}, default new: [{4}], default old [{5}]", new object[]
            {
                shortenedTableName,
                oldColumn.Name,
                oldColumn.FieldDBType,
                newColumn.FieldDBType,
                newColumn.DefaultValue,
                oldColumn.DefaultValue
            });
            LogConstants.ORM.Warn("HSO FIX init : {0}", new object[]
            {
                new StackTrace().ToString()
            });
            // The type is rewritten when the types differ or when nullability changes. It runs
            // before the nullability step, so both run in that order when both apply.
            if (!areTypesEqual || oldColumn.Nullable != newColumn.Nullable)
            {
                string commandText = string.Format("ALTER TABLE \"{0}\" ALTER COLUMN \"{1}\" TYPE {2}", shortenedTableName, newColumn.Name, newColumn.FieldDBType);
                database.ExecuteNonQuery(commandText, 0);
            }
            if (oldColumn.Nullable != newColumn.Nullable)
            {
                // SET NOT NULL fails in PostgreSQL if the column already holds nulls, and the
                // exception reaches the caller.
                string nullabilityClause = newColumn.Nullable ? "DROP NOT NULL" : "SET NOT NULL";
                string commandText = "ALTER TABLE \"" + shortenedTableName + "\" ALTER COLUMN \"" + newColumn.Name + "\" " + nullabilityClause;
                database.ExecuteNonQuery(commandText, 0);
            }
            // The new default is written whenever it differs from the old one.
            if (newColumn.DefaultValue != oldColumn.DefaultValue)
            {
                this.AddDefaultConstraint(database, shortenedTableName, newColumn.Name, newColumn.DefaultValue);
            }
        }

        /// <summary>
        /// The default value is written into the SQL text as it is. String defaults must already
        /// carry their SQL quoting, while the true or false text from GetDefaultColumnValueForType
        /// can be used directly.
        /// </summary>
        private void AddDefaultConstraint(ServerInfo database, string tableName, string columnName, object defaultValue)
        {
            string commandText = string.Format("ALTER TABLE \"{0}\" ALTER COLUMN \"{1}\" SET DEFAULT {2};", tableName, columnName, defaultValue);
            database.ExecuteNonQuery(commandText, -1);
        }

        /// <summary>
        /// Lists each PostgreSQL type name from the type table once. For example, bigint appears a
        /// single time although several entries use it.
        /// </summary>
        public override string[] GetAvailableDBTypes()
        {
            return this.typeMap.Values.Select(t => t.DataBaseType).Distinct().ToArray();
        }

        /// <summary>
        /// Copies the database by creating the new one from it as a template, on a connection to
        /// the server; nobody else may be connected to the database meanwhile.
        /// </summary>
        public override void CopyDatabase(string connectionString, string newDatabaseName)
        {
            // The source database name is split off so that the copy command runs on a
            // server-level connection, not inside the database being copied.
            string dbName, serverConnectionString;
            this.ParseConnectionString(connectionString, out dbName, out serverConnectionString);
            using (ServerInfo database = this.GetDatabase(serverConnectionString))
            {
                database.ExecuteNonQuery(this.ScriptStorage.GetCopyDatabaseScript(null, newDatabaseName, dbName, null), 0);
            }
        }

        /// <summary>
        /// PostgreSQL restores backup files with its pg_restore program, not with SQL; the script
        /// storage gives no script and the restore is refused.
        /// </summary>
        public override void RestoreDatabaseWithNewName(string connectionString, string backupFilePath, string newDatabaseName)
        {
            string dbName, serverConnectionString;
            this.ParseConnectionString(connectionString, out dbName, out serverConnectionString);
            string script = this.ScriptStorage.GetRestoreDatabaseWithNewNameScript(backupFilePath, newDatabaseName, dbName, null);
            // An empty or blank script throws NotSupportedException before any connection is
            // opened.
            if (string.IsNullOrWhiteSpace(script))
            {
                throw new NotSupportedException("Restore database is not supported by the PostgreSQL database driver");
            }
            using (ServerInfo database = this.GetDatabase(serverConnectionString))
            {
                database.ExecuteNonQuery(script, 0);
            }
        }

        /// <summary>
        /// CURRENT_TIMESTAMP is PostgreSQL's SQL expression for the current date and time.
        /// </summary>
        public override string GetDateTimeFunction()
        {
            return "CURRENT_TIMESTAMP";
        }

        /// <summary>
        /// RETURNING * makes an UPDATE return every column of the rows it changed.
        /// </summary>
        public override string GetUpdateWithReturnClause()
        {
            return " RETURNING * ";
        }

        /// <summary>
        /// The update target is the expression's primary table, passed through GetSafeTableName
        /// with quoting requested.
        /// </summary>
        public override string GetTableExpressionUpdateTargetTableName(CommonTableExpression tableExpression)
        {
            return this.GetSafeTableName(tableExpression.GetPrimaryTableName(), false);
        }

        /// <summary>
        /// Joins the update target to the table expression on the primary key, in the form FROM
        /// expression where target.key = expression.key. The table names in the condition go
        /// through GetSafeTableName, while the name after FROM and the key field names are used as
        /// they are.
        /// </summary>
        public override string GetUpdateWithTableExpressionBeforeReturnClause(CommonTableExpression tableExpression)
        {
            return " FROM " + tableExpression.ExpressionName + " where " + this.GetSafeTableName(tableExpression.GetPrimaryTableName(), false) + "." + tableExpression.GetPrimaryKeyFieldName() + " = " + this.GetSafeTableName(tableExpression.ExpressionName, false) + "." + tableExpression.GetPrimaryKeyFieldName();
        }

        /// <summary>
        /// Supplies the initialization script from PostgreSQLScriptStorage for the
        /// IRunScriptAfterCreate contract; this instance's state is not involved.
        /// </summary>
        public string GetScriptToRun()
        {
            return PostgreSQLScriptStorage.GetPostDBCreatedInitializationScript();
        }

    }
}
