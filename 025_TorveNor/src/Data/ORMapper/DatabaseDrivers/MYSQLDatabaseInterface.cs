/*
 * Implements the MySQL driver for the ORM layer. It supplies the connector's command, parameter,
 * reader and enum types, backtick quoting, identifier validation, and a table mapping the
 * framework's DataBaseFieldType values to MySQL column text and MySqlDbType. It also turns MySQL
 * type strings back into .NET types. Schema metadata for columns, indexes, tables, views and
 * procedure parameters is read by running queries through ServerInfo objects from GetDatabase, and
 * the result rows become the framework's info objects. Column changes are emitted as ALTER TABLE
 * statements. Each constructor fills the type map, which GetTypeMatching, SetupParameterType and
 * GetAvailableDBTypes read, and GetInstance hands out one lazily created shared instance.
 */
using MySql.Data.MySqlClient;

using TorveNor.Data.ORMapper;
using TorveNor;
using TorveNor.Data;
using TorveNor.Data.DataTypes;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Text.RegularExpressions;
using System.Data.OleDb;

using System.Linq;

namespace TorveNor.Data.ORMapper.DatabaseDrivers
{
	/// <summary>
	/// MySQL-specific overrides of AbstractDatabaseInterface; the base class decides when these
	/// members are called.
	/// </summary>
	public class MYSQLDatabaseInterface : AbstractDatabaseInterface
	{
		/// <summary>
		/// Shared instance created on the first GetInstance call; objects built with the public
		/// constructors are separate from it.
		/// </summary>
		private static MYSQLDatabaseInterface _driver = null;
		/// <summary>
		/// The first character must be an ASCII letter or digit, followed by up to 63 word
		/// characters or '$', so 1 to 64 characters in all, matching MaxLengthIndetifier; e.g.
		/// "order_2" passes, while "_tmp" (leading underscore) and "a-b" (hyphen) fail.
		/// </summary>
		internal const string MYSQL_IDENTIFIER_REGEXP = @"^[a-zA-Z0-9]{1}[\w$]{0,63}$";

		/// <summary>
		/// Returned unchanged by CommandDelimiters: the MySQL client lines that switch the
		/// statement delimiter to $$ and back, plus the $$ terminator itself.
		/// </summary>
		private string[] commandDelimiters = new string[] {
			"DELIMITER $$",
			"$$",
			"DELIMITER ;"
		};
		private static Log log = new Log("Database");


/// <summary>
/// Per-instance map, rebuilt by InitTypeMapping in both constructors; each value pairs the MySQL
/// column type text with a .NET type and a MySqlDbType.
/// </summary>
private SyncDictionary<DataBaseFieldType, TypeMatching<MySqlDbType>> typeMap = new SyncDictionary<DataBaseFieldType, TypeMatching<MySqlDbType>>();
		/// <summary>
		/// Static, so every instance returns the same script storage through ScriptStorage and
		/// GetParameters.
		/// </summary>
		private static IScriptStorage scriptStorage = new MYSQLScriptStorage();
		
		/// <summary>
		/// Both constructors build the type map before returning, so lookups work on any new
		/// instance.
		/// </summary>
		public MYSQLDatabaseInterface()
		{
			this.InitTypeMapping();
		}

		/// <summary>
		/// Same as the default constructor, but hands the connection string holder to the base
		/// class.
		/// </summary>
		public MYSQLDatabaseInterface(IConnectionStringHolder connectionStringHolder) : base(connectionStringHolder)
		{
			this.InitTypeMapping();
		}
		/// <summary>
		/// Returns the cached instance. If construction throws FileNotFoundException, as happens
		/// when the MySql.Data assembly cannot be loaded, the error is logged and rethrown as a
		/// BusinessRuleException asking for the connector to be installed.
		/// </summary>
		public static MYSQLDatabaseInterface GetInstance()
		{
			if (_driver != null)
				return _driver;

						try
						{
							_driver = new MYSQLDatabaseInterface();
						}
						catch (System.IO.FileNotFoundException e)
						{
							log.Error(e);
							throw new BusinessRuleException("MySQL.Data Connector.Net is not included as part of our Distribution. Please install 'MySQL Connector/NET 6.10.8' from your Oracle Contract or the Internet.");
						}
			return _driver;
		}
		
		#region Base Abstract Props

		public override DataBaseTypeEnum DatabaseType
		{
			get
			{
				return DataBaseTypeEnum.MYSQL;
			}
		}


		public override Type ConnectionType
		{
			get
			{
				// The connection type is ZALVOVEXMySqlConnection, while the command, parameter and
				// reader types below are the connector's own classes.
				return typeof(ZALVOVEXMySqlConnection);
			}
		}

		public override Type CommandType
		{
			get
			{
				return typeof(MySqlCommand);
			}
		}

		public override Type ParameterType
		{
			get
			{
				return typeof(MySqlParameter);
			}
		}


		public override Type ReaderType
		{
			get
			{
				return typeof(MySqlDataReader);
			}
		}


		public override Type EnumDbType
		{
			get
			{
				return typeof(MySqlDbType);
			}
		}
		#endregion
		/// <summary>
		/// Lets the connector's builder parse the string, reads Database, then removes the database
		/// key so serverConnectionString reaches the server without selecting a schema. E.g.
		/// "Server=h;Database=shop;Uid=u" yields dbName "shop" and a string that keeps only the
		/// server and user settings.
		/// </summary>
		public override void ParseConnectionString(string connectionString, out string dbName, out string serverConnectionString)
		{
			try
			{
				MySqlConnectionStringBuilder sb = new MySqlConnectionStringBuilder(connectionString);

				dbName = sb.Database;

				sb.Remove("database");

				serverConnectionString = sb.ConnectionString;
			}
			catch (KeyNotFoundException ex)
			{
				if (log.IsErrorEnabled)
					log.Error(ex, "error parsing connection string " + connectionString);

				throw new Exception("error parsing connection string " + connectionString, ex);
			}
		}

		/// <summary>
		/// Same parsing as ParseConnectionString, and it also reports the user ID and server in the
		/// returned info.
		/// </summary>
		public override ConnectionStringInfo GetConnectionStringInfo(string connectionString)
		{
			try
			{
				var result = new ConnectionStringInfo();

				MySqlConnectionStringBuilder sb = new MySqlConnectionStringBuilder(connectionString);

				result.DatabaseName = sb.Database;
				result.UserID = sb.UserID;
				result.DataSource = sb.Server;

				sb.Remove("database");

				result.ServerConnectionString = sb.ConnectionString;

				return result;
			}
			catch (KeyNotFoundException ex)
			{
				if (log.IsErrorEnabled)
					log.Error(ex, "error parsing connection string " + connectionString);

				throw new Exception("error parsing connection string " + connectionString, ex);
			}
		}

		public override DbConnectionStringBuilder CreateConnectionStringBuilder()
		{
			return new MySqlConnectionStringBuilder();
		}
		#region Adapter
		/// <summary>
		/// A DBCommandLoggin wrapper is unwrapped first, because MySqlDataAdapter only accepts a
		/// MySqlCommand. The adapter is then wrapped in DBAdapterLoggin, and any other command type
		/// throws.
		/// </summary>
		public override IDataAdapter CreateAdapter(IDbCommand cmd)
		{
			IDbCommand nativeCmd;
			if (cmd is DBCommandLoggin)
				nativeCmd = (cmd as DBCommandLoggin).GetNativeCommand();
			else
				nativeCmd = cmd;

			if (nativeCmd is MySqlCommand)
				return new DBAdapterLoggin(new MySqlDataAdapter(nativeCmd as MySqlCommand));
			else
				throw new Exception("Unknown command type.");
		}

		public override IDataAdapter CreateAdapter()
		{
			return new DBAdapterLoggin(new MySqlDataAdapter());
		}

		#endregion

		/// <summary>
		/// Doubles backslashes, then single quotes, so the value can sit inside '...' in SQL; e.g.
		/// O'Neil\x becomes O''Neil\\x. Used for DEFAULT literals in AlterColumn.
		/// </summary>
		private static string EscapeLiteral(string value)
		{
			return value.Replace("\\", "\\\\").Replace("'", "''");
		}

		/// <summary>
		/// A renamed column is left untouched here. A type or nullability change rewrites the
		/// column with MODIFY COLUMN. Default-value changes are then applied separately with ALTER
		/// COLUMN SET/DROP DEFAULT.
		/// </summary>
		protected override void AlterColumn(string connectionString, TableStructure table, TableStructure.TableFieldStructure oldColumn, TableStructure.TableFieldStructure newColumn, bool areTypesEqual)
		{
			if (oldColumn.Name != newColumn.Name)
				// just drop and create the column
				return;

			ServerInfo db = GetDatabase(connectionString);
			// The old default as text, or null when there is none; defaults are compared as
			// strings below.
			string defaultValue = oldColumn.DefaultValue == null ? null : oldColumn.DefaultValue.ToString();

			if (!areTypesEqual || oldColumn.Nullable != newColumn.Nullable)
			{
				// MODIFY COLUMN replaces the whole column definition, and this statement carries
				// no DEFAULT clause. E.g. column qty, type int, not nullable, not identity gives
				// "... MODIFY COLUMN <qty> int NOT NULL " with a trailing space from the empty
				// identity slot.
				string sql = String.Format("ALTER TABLE {0} MODIFY COLUMN {1} {2} {3} {4}",
					GetSafeTableName(table.TableName), GetSafeFieldName(newColumn.Name), 
					newColumn.FieldDBType, newColumn.Nullable ? "NULL" : "NOT NULL", newColumn.IsIdentity ? "AUTO_INCREMENT" : "");

				db.ExecuteNonQuery(sql);


				// Puts the old default back, because the MODIFY above dropped it; a changed
				// default is applied afterwards by the block below.
				if (!string.IsNullOrEmpty(defaultValue))
				{
					// Uses the old name, which equals the new one at this point because renamed
					// columns returned earlier.
					sql = String.Format("ALTER TABLE {0} ALTER COLUMN {1} SET DEFAULT {2}", GetSafeTableName(table.TableName), GetSafeFieldName(oldColumn.Name), string.Format("'{0}'", EscapeLiteral(defaultValue)));
					db.ExecuteNonQuery(sql);
				}
			}

			string newDefaultValue = newColumn.DefaultValue == null ? null : newColumn.DefaultValue.ToString();
			// Defaults are always written as quoted string literals. E.g. old '0', new '1' gives
			// SET DEFAULT '1'; old '0', new null gives DROP DEFAULT; both null does nothing.
			if (!string.IsNullOrEmpty(newDefaultValue) && defaultValue != newDefaultValue)
			{
				newDefaultValue = string.Format("'{0}'", EscapeLiteral(newDefaultValue));
				string sql = String.Format("ALTER TABLE {0} ALTER COLUMN {1} SET DEFAULT {2}", GetSafeTableName(table.TableName), GetSafeFieldName(newColumn.Name), newDefaultValue);
				db.ExecuteNonQuery(sql);
			}
			else if (string.IsNullOrEmpty(newDefaultValue) && !string.IsNullOrEmpty(defaultValue))
			{
				// remove set default clausule
				string sql = String.Format("ALTER TABLE {0} ALTER COLUMN {1} DROP DEFAULT", GetSafeTableName(table.TableName), GetSafeFieldName(newColumn.Name));
				db.ExecuteNonQuery(sql);
			}

		}

		/// <summary>
		/// Returns false, without throwing, if the server connection fails, the check script fails,
		/// or the script returns no rows. It returns true when the first result table has at least
		/// one row, and failures are logged.
		/// </summary>
		public override bool CheckDatabaseExists(string serverConnectionString, string databaseName)
		{
			bool connected = false;
			ServerInfo conn = null;
			try
			{
				conn = GetDatabase(serverConnectionString);
				connected = true;
			}
			catch (Exception ex)
			{
				log.Error(ex, "Connection is not established while checking if database exists");
				connected = false;
			}

			if (!connected || conn == null)
				return false;

			bool exists = false;
			try
			{
				var ds = conn.ExecuteWithResults(ScriptStorage.GetCheckDataBaseScript(databaseName));
				if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
					exists = true;
			}
			catch (Exception ex)
			{
				log.Error(ex, "The database script to check if database exists could not be executed");
				exists = false;
			}
			return exists;
		}

		/// <summary>
		/// Primary keys are named PRIMARY, the name SHOW INDEX reports and GetIndexFromDataBase
		/// tests. Other indexes get table + "_" + first field, e.g. "Orders_CustomerId", passed
		/// through GetSafeNameIdentifier; only the first field contributes to the name.
		/// </summary>
		protected override string GetIndexName(string tableName, TableStructure.TableIndex index)
		{
			if(index.IndexIsPrimary)
			{
				return "PRIMARY";
			}
			else
			{
				return this.GetSafeNameIdentifier(tableName + "_" + index.Fields[0], "Index");
			}
		}

		/// <summary>
		/// Same 64-character limit as MYSQL_IDENTIFIER_REGEXP.
		/// </summary>
		public override int MaxLengthIndetifier
		{
			get
			{
				return 64;
			}
		}

        public override int MaxSizeOfStringParameter
        {
            get
            {
                return 65535;
            }
        }

        /// <summary>
        /// The backtick is used for table names, field names and the generic quote prefix/suffix
        /// alike.
        /// </summary>
        public override string TableOpenQuote
		{
			get
			{
				return "`";
			}
		}

		public override string TableCloseQuote
		{
			get
			{
				return "`";
			}
		}

		public override string FieldOpenQuote
		{
			get
			{
				return "`";
			}
		}

		public override string FieldCloseQuote
		{
			get
			{
				return "`";
			}
		}

		public override string QuotePrefix
		{
			get
			{
				return "`";
			}
		}

		public override string QuoteSuffix
		{
			get
			{
				return "`";
			}
		}

		/// <summary>
		/// Returns null when the identifier is valid, otherwise a message. The base class checks
		/// run first and their message wins, then the MySQL regex, then a check against the
		/// platform's invalid file-name characters. The Regex is rebuilt on every call.
		/// </summary>
		public override string ValidateIdentifier(string identifier)
		{
			string validation = base.ValidateIdentifier(identifier);
			if(!string.IsNullOrEmpty(validation))
				return validation;

			Match match = new Regex(MYSQL_IDENTIFIER_REGEXP).Match(identifier);
			if (!match.Success)
				return "The identifier does not match the MySQL identifiers rules";

			if (identifier.IndexOfAny(Path.GetInvalidFileNameChars()) != -1)
			{
				return "The identifier contains invalid chars";
			}

			return null;
		}

		public override IScriptStorage ScriptStorage
		{
			get
			{
				return MYSQLDatabaseInterface.scriptStorage;
			}
		}
		#region Query Building


		/// <summary>
		/// Concatenates the definition's parts as given, so each part carries its own keyword and
		/// leading space; a null definition yields an empty string. E.g. Fields {a,b}, TableSource
		/// "t", Where " where a&gt;1", GroupBy "", OrderBy "order by a", Top 10 gives "select a, b
		/// from t where a&gt;1  order by a limit 10 ".
		/// </summary>
		public override string GetSelectStatement(SelectStatementDefinition selectDefinition)
		{
			if(selectDefinition == null)
				return string.Empty;

            string select = "";
			// Top becomes a trailing limit clause, e.g. Top 10 gives " limit 10 "; without Top, no
			// limit is added.
			string limit = selectDefinition.Top.HasValue ? string.Format(" limit {0} ", selectDefinition.Top.Value): "";

            // With no fields listed, the query selects *.
            if (selectDefinition.Fields == null || selectDefinition.Fields.Length == 0)
            {
                select = "select " + selectDefinition.Distinct + "* from " + selectDefinition.TableSource + selectDefinition.Where;
            }
            else
            {
                select = "select " + selectDefinition.Distinct + String.Join(", ", selectDefinition.Fields) + " from " + selectDefinition.TableSource + selectDefinition.Where;
            }
            select += " " + selectDefinition.GroupBy;
            select += " " + selectDefinition.OrderBy;

			select += limit;

            return select;
        }
		#endregion

		public override string[] CommandDelimiters
		{
			get
			{
				return commandDelimiters;
			}
		}

		/// <summary>
		/// Type converters come from the shared MYSQLORMConverterFactory instance.
		/// </summary>
		public override IORMFieldConverter GetMappingConverter(Type t)
		{
			return MYSQLORMConverterFactory.GetInstance().GetTypeConverter(t);
		}

		/// <summary>
		/// Unmapped field types are logged and then raised as exceptions; callers such as
		/// SetupParameterType get no fallback.
		/// </summary>
		public override ITypeMatching GetTypeMatching(DataBaseFieldType type)
		{
			TypeMatching <MySqlDbType> toReturn;
			bool success = typeMap.TryGetValue(type, out toReturn);
			if(!success)
			{
				log.Error(string.Format("Type {0} is not supported.", type));
				throw new Exception(string.Format("Type {0} is not supported.", type));
			}
			return toReturn;
		}


		/// <summary>
		/// Picks a converter from a MySQL type string, and a null or empty string throws. Exact
		/// text or longtext, in any letter case, gets a TextFieldConverter. varchar with a parsed
		/// size gets a fixed-length converter. Everything else, including varchar without a size,
		/// goes to the base class.
		/// </summary>
		public override IORMFieldConverter GetMappingConverter(string dbType)
		{
			if (string.IsNullOrEmpty(dbType))
				throw new ArgumentNullException("type");

			if (dbType.Equals("text", StringComparison.OrdinalIgnoreCase) ||
				dbType.Equals("longtext", StringComparison.OrdinalIgnoreCase)
			)
				return new TextFieldConverter(this, true);

			// The type name is the part before '('; e.g. "varchar(255)" gives "varchar", and
			// GetTypeSize supplies the "255".
			string type = dbType.Split('(')[0];
			string size = null;
			int? precition, scale;
			precition = null;
			GetTypeSize(dbType, out size, out precition, out scale);

			if (type.Equals("varchar", StringComparison.OrdinalIgnoreCase))
			{
				if(!string.IsNullOrWhiteSpace(size))
				{
					// Throws if the parsed size is not an integer.
					int sizeAsI = Convert.ToInt32(size);
					FixedLengthStringFieldConverter converter = new FixedLengthStringFieldConverter(this);
					converter.SetSize(sizeAsI);
					return converter;
				}
			}

			return base.GetMappingConverter(dbType);
		}

		/// <summary>
		/// Lower-cases the text, then checks two exact strings before looking at the base name.
		/// tinyint(1) means bool, and the Guid text matches the t_Guid entry in the type map.
		/// </summary>
		public override Type ConvertDBTypeToNetType(string dbType)
		{
			dbType = dbType.ToLower();

			if (dbType.Equals("tinyint(1)"))
				return typeof(bool);

			if (dbType.Equals("char(36)ascii binary"))
				return typeof(Guid);

			// "unsigned" may appear anywhere in the text; e.g. "int(10) unsigned" splits to "int"
			// and maps to uint. tinyint maps to sbyte whether or not it is unsigned.
			bool isUnsigned = dbType.Contains("unsigned");
			string type = dbType.Split('(')[0];
			switch (type)
			{
				case "bit":
					return typeof(byte);
				case "tinyint":
					return typeof(sbyte);
				case "smallint":
					return isUnsigned ? typeof(ushort) : typeof(short);
				case "int":
				case "integer":
				case "mediumint":
					return isUnsigned ? typeof(uint) : typeof(int);
				case "bigint":
					return isUnsigned ? typeof(ulong) : typeof(long);
				case "decimal":
				case "numeric":
					return typeof(decimal);
				case "float":
					return typeof(float);
				case "double":
					return typeof(double);
				case "bool":
				case "boolean":
					return typeof(bool);
				case "date":
				case "datetime":
				case "timestamp":
				case "year":
					return typeof(DateTime);
				case "time":
					return typeof(TimeSpan);
				case "char":
				case "varchar":
				case "text":
				case "tinytext":
				case "mediumtext":
				case "longtext":
					return typeof(string);
				case "tinyblob":
				case "blob":
				case "mediumblob":
				case "longblob":
					return typeof(byte[]);
				case "enum":
					return typeof(string);
				case "set":
					return typeof(string);
				// Unrecognised names, e.g. "json", map to object.
				default:
					return typeof(object);
			}
		}

		/// <summary>
		/// Lists each MySQL type text once, even when several field types share it. E.g. bigint
		/// appears once although t_TimeSpan and t_Int64 both use it.
		/// </summary>
		public override string[] GetAvailableDBTypes()
		{
			List<string> results = new List<string>();
			foreach (TypeMatching<MySqlDbType> matching in typeMap.Values)
			{
				string dataType = matching.DataBaseType;
				if(!results.Contains(dataType))
				{
					results.Add(dataType);
				}
			}
			return results.ToArray();
		}

		
		/// <summary>
		/// Clears the map first so it holds exactly the entries below. Several framework types
		/// share a column type: both string kinds use varchar, both byte-array kinds use longblob,
		/// and TimeSpan is stored as bigint.
		/// </summary>
		private void InitTypeMapping()
		{
			if(this.typeMap.Count != 0)
				this.typeMap.Clear();
			this.typeMap.Add(DataBaseFieldType.t_bool,              new TypeMatching<MySqlDbType>("bool",               typeof(bool),                                                   MySqlDbType.UByte));
			this.typeMap.Add(DataBaseFieldType.t_byte,              new TypeMatching<MySqlDbType>("tinyint unsigned",   typeof(byte),                                                   MySqlDbType.UByte));
			this.typeMap.Add(DataBaseFieldType.t_char,              new TypeMatching<MySqlDbType>("char",               typeof(char),                                                   MySqlDbType.VarChar));
			this.typeMap.Add(DataBaseFieldType.t_DateTime,          new TypeMatching<MySqlDbType>("datetime",           typeof(DateTime),                                               MySqlDbType.DateTime));
			// TimeSpan values are stored in a 64-bit integer column; the conversion is left to the
			// field converters.
			this.typeMap.Add(DataBaseFieldType.t_TimeSpan,          new TypeMatching<MySqlDbType>("bigint",             typeof(TimeSpan),                                                MySqlDbType.Int64));
			this.typeMap.Add(DataBaseFieldType.t_Text,              new TypeMatching<MySqlDbType>("longtext",           typeof(string),                                                 MySqlDbType.LongText));
			this.typeMap.Add(DataBaseFieldType.t_decimal,           new TypeMatching<MySqlDbType>("decimal",            typeof(decimal),                                                MySqlDbType.Decimal));
			this.typeMap.Add(DataBaseFieldType.t_double,            new TypeMatching<MySqlDbType>("double",             typeof(double),                                                 MySqlDbType.Double));
			this.typeMap.Add(DataBaseFieldType.t_Int16,             new TypeMatching<MySqlDbType>("smallint",           typeof(Int16),                                                  MySqlDbType.Int16));
			this.typeMap.Add(DataBaseFieldType.t_Int32,             new TypeMatching<MySqlDbType>("int",                typeof(Int32),                                                  MySqlDbType.Int32));
			this.typeMap.Add(DataBaseFieldType.t_Int64,             new TypeMatching<MySqlDbType>("bigint",             typeof(Int64),                                                  MySqlDbType.Int64));
			this.typeMap.Add(DataBaseFieldType.t_SByte,             new TypeMatching<MySqlDbType>("tinyint",            typeof(sbyte),                                                  MySqlDbType.Byte));
			this.typeMap.Add(DataBaseFieldType.t_Single,            new TypeMatching<MySqlDbType>("float",              typeof(Single),                                                 MySqlDbType.Float));
			this.typeMap.Add(DataBaseFieldType.t_String,            new TypeMatching<MySqlDbType>("varchar",            typeof(string),                                                 MySqlDbType.VarChar));
			this.typeMap.Add(DataBaseFieldType.t_NonUnicode_String, new TypeMatching<MySqlDbType>("varchar",            typeof(string),                                                 MySqlDbType.VarChar));
			this.typeMap.Add(DataBaseFieldType.t_Enum,              new TypeMatching<MySqlDbType>("enum",               typeof(Enum),                                                   MySqlDbType.Enum));
			this.typeMap.Add(DataBaseFieldType.t_UInt16,            new TypeMatching<MySqlDbType>("smallint unsigned",  typeof(UInt16),                                                 MySqlDbType.UInt16));
			this.typeMap.Add(DataBaseFieldType.t_UInt32,            new TypeMatching<MySqlDbType>("int unsigned",       typeof(UInt32),                                                 MySqlDbType.UInt32));
			this.typeMap.Add(DataBaseFieldType.t_UInt64,            new TypeMatching<MySqlDbType>("bigint unsigned",    typeof(UInt64),                                                 MySqlDbType.UInt64));
			// This column text is the exact string ConvertDBTypeToNetType recognises as Guid.
			this.typeMap.Add(DataBaseFieldType.t_Guid,              new TypeMatching<MySqlDbType>("char(36)ascii binary", typeof(Guid),                                             MySqlDbType.Guid));
			this.typeMap.Add(DataBaseFieldType.t_byteArray,  new TypeMatching<MySqlDbType>("longblob", typeof(byte[]), MySqlDbType.LongBlob));
			this.typeMap.Add(DataBaseFieldType.t_binary,  new TypeMatching<MySqlDbType>("longblob", typeof(byte[]), MySqlDbType.LongBlob));
			this.typeMap.Add(DataBaseFieldType.t_Date,				new TypeMatching<MySqlDbType>("date",						typeof(Date),																	MySqlDbType.Date));


			// The nullable variants reuse the column text of their non-nullable counterparts.
			// Nullable bool is bound as MySqlDbType.Bit, while plain bool uses UByte.
			this.typeMap.Add(DataBaseFieldType.t_Nullable_bool,              new TypeMatching<MySqlDbType>("bool",               typeof(bool?),                                                   MySqlDbType.Bit));
			this.typeMap.Add(DataBaseFieldType.t_Nullable_byte,              new TypeMatching<MySqlDbType>("tinyint unsigned",   typeof(byte?),                                                   MySqlDbType.UByte));
			this.typeMap.Add(DataBaseFieldType.t_Nullable_char,              new TypeMatching<MySqlDbType>("char",               typeof(char?),                                                   MySqlDbType.VarChar));
			this.typeMap.Add(DataBaseFieldType.t_Nullable_DateTime,          new TypeMatching<MySqlDbType>("datetime",           typeof(DateTime?),                                               MySqlDbType.DateTime));
			this.typeMap.Add(DataBaseFieldType.t_Nullable_TimeSpan,          new TypeMatching<MySqlDbType>("bigint",             typeof(TimeSpan?),                                                MySqlDbType.Int64));
			this.typeMap.Add(DataBaseFieldType.t_Nullable_decimal,           new TypeMatching<MySqlDbType>("decimal",            typeof(decimal?),                                                MySqlDbType.Decimal));
			this.typeMap.Add(DataBaseFieldType.t_Nullable_double,            new TypeMatching<MySqlDbType>("double",             typeof(double?),                                                 MySqlDbType.Double));
			this.typeMap.Add(DataBaseFieldType.t_Nullable_Int16,             new TypeMatching<MySqlDbType>("smallint",           typeof(Int16?),                                                  MySqlDbType.Int16));
			this.typeMap.Add(DataBaseFieldType.t_Nullable_Int32,             new TypeMatching<MySqlDbType>("int",                typeof(Int32?),                                                  MySqlDbType.Int32));
			this.typeMap.Add(DataBaseFieldType.t_Nullable_Int64,             new TypeMatching<MySqlDbType>("bigint",             typeof(Int64?),                                                  MySqlDbType.Int64));
			this.typeMap.Add(DataBaseFieldType.t_Nullable_SByte,             new TypeMatching<MySqlDbType>("tinyint",            typeof(sbyte?),                                                  MySqlDbType.Byte));
			this.typeMap.Add(DataBaseFieldType.t_Nullable_Single,            new TypeMatching<MySqlDbType>("float",              typeof(Single?),                                                 MySqlDbType.Float));
			this.typeMap.Add(DataBaseFieldType.t_Nullable_UInt16,            new TypeMatching<MySqlDbType>("smallint unsigned",  typeof(UInt16?),                                                 MySqlDbType.UInt16));
			this.typeMap.Add(DataBaseFieldType.t_Nullable_UInt32,            new TypeMatching<MySqlDbType>("int unsigned",       typeof(UInt32?),                                                 MySqlDbType.UInt32));
			this.typeMap.Add(DataBaseFieldType.t_Nullable_UInt64,            new TypeMatching<MySqlDbType>("bigint unsigned",    typeof(UInt64?),                                                 MySqlDbType.UInt64));
			this.typeMap.Add(DataBaseFieldType.t_Nullable_Guid,              new TypeMatching<MySqlDbType>("char(36) ascii binary", typeof(Guid?),                                              MySqlDbType.Guid));

		}


		/// <summary>
		/// Requires a MySqlParameter. The DB type comes from the type map, and an unmapped type
		/// throws. Precision and scale are set only when supplied, and size only when positive, so
		/// 0 leaves the connector's own size in place.
		/// </summary>
		public override void SetupParameterType(IDataParameter parameter, DataBaseFieldType type, byte? precision, byte? scale, int? size, bool isNullable)
		{
			if (!(parameter is MySqlParameter))
				throw new Exception("Unknown parameter type.");

			MySqlParameter SqlParam = (parameter as MySqlParameter);
			SqlParam.MySqlDbType = (this.GetTypeMatching(type) as TypeMatching<MySqlDbType>).DBType;
			SqlParam.IsNullable = isNullable;

			// precision
			if (precision.HasValue)
				SqlParam.Precision = precision.Value;
			if (scale.HasValue)
				SqlParam.Scale = scale.Value;
			if (size.HasValue && size > 0)
				SqlParam.Size = size.Value;

		}

		/// <summary>
		/// Returns the raw Value of a MySqlParameter and throws for any other parameter class.
		/// </summary>
		public override object GetParameterValue(IDataParameter parameter)
		{
			if (!(parameter is MySqlParameter))
				throw new Exception("Unknown parameter type.");
			MySqlParameter cmdParameter = (parameter as MySqlParameter);
			return cmdParameter.Value;
		}

		/// <summary>
		/// SHOW INDEX returns one row per column of each index. Rows with the same Key_name
		/// (case-insensitive) merge into one TableIndex, with columns appended in row order. E.g.
		/// rows (ix_ab, a) and (ix_ab, b) give ix_ab with Fields [a, b].
		/// </summary>
		protected override List<TableStructure.TableIndex> GetIndexFromDataBase(string connectionString, string tableName)
        {
        ServerInfo db = GetDatabase(connectionString);
			
			List<TableStructure.TableIndex> indexes = new List<TableStructure.TableIndex>();
			DataSet ds = db.ExecuteWithResults(string.Format("SHOW INDEX FROM {0}", GetSafeTableName(tableName)));
			foreach (DataRow index in ds.Tables[0].Rows)
			{
				string keyName = index["Key_name"] as string;
				// Non_unique is read as a long; 1 means duplicates are allowed, so its negation
				// becomes the unique flag passed at index creation.
				bool isDUnique = ((long)index["Non_unique"]) == 1;
				string columnName = index["Column_Name"] as string;
				TableStructure.TableIndex newIndex = indexes.Find(x => x.IndexName.Equals(keyName, StringComparison.OrdinalIgnoreCase));
				if (newIndex != null)
				{
					List<string> indexItems = newIndex.Fields.ToList();
					indexItems.Add(columnName);
					newIndex.Fields = indexItems.ToArray();
				}
				else
				{
					newIndex = new TableStructure.TableIndex(keyName, new string[] { columnName }, !isDUnique);
					newIndex.IndexIsPrimary = keyName == "PRIMARY";
					indexes.Add(newIndex);
				}
			}

			return indexes;
		}

		/// <summary>
		/// Case-insensitive equality matches first. Otherwise a few short forms match the
		/// width-qualified text the server reports, e.g. "bigint unsigned" matches "bigint(20)
		/// unsigned". The check is one-way: fieldType must be the short form, and unlisted pairs
		/// such as smallint/smallint(6) return false.
		/// </summary>
		public override bool DBTypesAreSynonim(string fieldType, string dbType)
		{
			if (fieldType.ToLower().Equals(dbType.ToLower()))
				return true;

			switch (fieldType.ToLower())
			{
				case "int":
					return dbType.ToLower() == "int(11)";
				case "bool":
					return dbType.ToLower() == "boolean" || dbType.ToLower() == "tinyint(1)";
				case "bit":
					return (dbType.ToLower() == "bit(1)");
				case "bigint":
					return dbType.ToLower() == "bigint(20)";
				case "bigint unsigned":
					return dbType.ToLower() == "bigint(20) unsigned";
				case "tinyint unsigned":
					return dbType.ToLower() == "tinyint(3) unsigned";
			}

			return false;
		}

		/// <summary>
		/// Builds five sample strings from one base of server, database, user and password. The
		/// base is added alone, then with only the port, the command timeout, the connect timeout,
		/// or the pipe protocol added; each option is removed before the next one is set.
		/// </summary>
		public override string[] GetTemplateConnectionStrings()
		{
			List<string> strings = new List<string>();

			MySqlConnectionStringBuilder sb = new MySqlConnectionStringBuilder();
			sb.Server = "myServerAddress";
			sb.Database = "myDataBase";
			sb.UserID = "myUsername";
			sb.Password = "myPassword";
			strings.Add(sb.ConnectionString);
			sb.Port = 3306;
			strings.Add(sb.ConnectionString);
			sb.Remove("Port");
			sb.DefaultCommandTimeout = 20;
			strings.Add(sb.ConnectionString);
			sb.Remove("default command timeout");
			sb.ConnectionTimeout = 5;
			strings.Add(sb.ConnectionString);
			sb.Remove("Connect Timeout");
			sb.ConnectionProtocol = MySqlConnectionProtocol.Pipe;
			strings.Add(sb.ConnectionString);
			return strings.ToArray();
		}

		/// <summary>
		/// Expects the keys "Data Source", "Initial Catalog", "User Name" and "Password" with
		/// string values. A missing key throws KeyNotFoundException, and a null or empty dictionary
		/// gives an empty string.
		/// </summary>
		public override string CreateConnectionString(Dictionary<string, object> parameters)
		{
			if (parameters == null || parameters.Count() == 0)
				return string.Empty;
			MySqlConnectionStringBuilder sb = new MySqlConnectionStringBuilder();
			sb.Server = (string)parameters["Data Source"];
			sb.Database = (string)parameters["Initial Catalog"];
			sb.UserID = (string)parameters["User Name"];
			sb.Password = (string)parameters["Password"];
			return sb.ConnectionString;
		}

		public override DBParameterInfo[] GetParameters(string connectionString, string procedureName, string schemaName)
		{
			if (string.IsNullOrEmpty(connectionString))
				throw new ArgumentNullException("connectionString");
			if (string.IsNullOrEmpty(connectionString))
				throw new ArgumentNullException("procedureName");

			ServerInfo db = GetDatabase(connectionString);
			// The script comes from the static scriptStorage, the same object ScriptStorage
			// returns.
			DataSet ds = db.ExecuteWithResults(scriptStorage.GetParameters(procedureName, schemaName));
			
			// Starts empty, so no result rows give an empty list. With several rows, the loop
			// keeps the last row's param_list.
			byte[] x = new byte[0];
			foreach(var row in ds.Tables[0].Rows.Cast<DataRow>())
			{
				x = (byte[]) row["param_list"];
			}
			// The byte column is decoded as ASCII, so any non-ASCII byte becomes '?' before
			// parsing.
			string param_list = System.Text.Encoding.ASCII.GetString(x);

			return ParceParamList(param_list);	
		}

		/// <summary>
		/// Splits the parameter text on commas and matches each trimmed piece. The piece may start
		/// with IN, OUT or INOUT, then has a name, a type word, an optional "(n)" size and an
		/// optional trailing comment. E.g. "INOUT qty int(11)" gives InputOutput, name qty, type
		/// "int(11)", .NET type System.Int32.
		/// </summary>
		private DBParameterInfo[] ParceParamList(string param_list)
		{
			string[] paramDefinitions = param_list.Split(',');
			List<DBParameterInfo> paramDefinitionsResult = new List<DBParameterInfo>();
			// In the direction group, IN\s+ cannot match "INOUT" because it needs whitespace after
			// IN, so INOUT falls through to its own alternative.
			string paramDefinitionPattern = @"^(?<outputType>(?i:IN\s+)|(?i:OUT\s+)|(?i:INOUT\s+))?\s*(?<paramName>\w+)\s+(?<typeName>\w+)\s*(?<size>[(]\s*\d+\s*[)])?\s*(?<comment>[--|/\*].*$)?";
			Regex paramRegex = new Regex(paramDefinitionPattern);
			foreach (var paramDefinition in paramDefinitions)
			{
				var matches = paramRegex.Matches(paramDefinition.Trim());
				foreach (Match match in matches)
				{
					// A missing or IN direction stays Input.
					ParameterDirection paramOutputType = ParameterDirection.Input;

					if (match.Groups["outputType"].Value.Trim().Equals("OUT", StringComparison.OrdinalIgnoreCase))
						paramOutputType = ParameterDirection.Output;
					else if (match.Groups["outputType"].Value.Trim().Equals("INOUT", StringComparison.OrdinalIgnoreCase))
						paramOutputType = ParameterDirection.InputOutput;

					string paramName = match.Groups["paramName"].Value;
					string paramType = match.Groups["typeName"].Value;
					string paramSize = match.Groups["size"].Value;
					// The size text keeps its parentheses, e.g. "varchar" + "(20)" gives
					// "varchar(20)", which ConvertDBTypeToNetType still splits at '('.
					if (!string.IsNullOrEmpty(paramSize))
						paramType += paramSize;

					if (!string.IsNullOrEmpty(paramName) && !string.IsNullOrEmpty(paramType))
					{
						var p = new DBParameterInfo(paramName, paramType, ConvertDBTypeToNetType(paramType).FullName, paramOutputType);
						p.IsQuoted = false;
						paramDefinitionsResult.Add(p);
					} 

				}
			}
			return paramDefinitionsResult.ToArray();
		}

		/// <summary>
		/// Maps each column name of one table to its full COLUMN_TYPE text, e.g. "int(11)
		/// unsigned".
		/// </summary>
		public override Dictionary<string, string> GetColumnsWithType(string connectionString, string tableName, string schemaName)
		{

			ServerInfo db = GetDatabase(connectionString);
			string sql = ScriptStorage.GetColumns(tableName, schemaName);
			DataSet ds = db.ExecuteWithResults(sql);
			Dictionary<string, string> typeMap = new Dictionary<string, string>();
			foreach (DataRow dr in ds.Tables[0].Rows)
			{
				typeMap.Add((string)dr["COLUMN_NAME"], (string)dr["COLUMN_TYPE"]);
			}
			return typeMap;
		}

		/// <summary>
		/// Same column query as GetColumnsWithType, but builds full DBColumnInfo objects. This
		/// method disposes its ServerInfo through using and logs the elapsed time at debug level.
		/// </summary>
		public override DBColumnInfo[] GetColumnInfos(string connectionString, string tableName, string schemaName)
		{
            DateTime startProcessing = DateUtilities.Now();

            if (log.IsDebugEnabled)
                log.Debug("Start GetColumnInfos tableName = {0}, schemaName = {1}", tableName, schemaName);

			string sql = ScriptStorage.GetColumns(tableName, schemaName);
            using (ServerInfo db = GetDatabase(connectionString))
            {
                DataSet ds = db.ExecuteWithResults(sql);
                // IS_NULLABLE "YES" means nullable, a DBNull default becomes null, and only an
                // EXTRA value of exactly "auto_increment" marks an identity column.
                DBColumnInfo[] columns = ds.Tables[0].Rows.Cast<DataRow>().Select(
                    row => new DBColumnInfo()
                    {
                        Name = (string)row["COLUMN_NAME"],
                        DBType = (string)row["COLUMN_TYPE"],
                        IsNullable = (string)row["IS_NULLABLE"] == "YES",
                        DefaultValue = !(row["COLUMN_DEFAULT"] == null || row["COLUMN_DEFAULT"] == DBNull.Value) ? row["COLUMN_DEFAULT"] : null,
                        Type = ConvertDBTypeToNetType((string)row["COLUMN_TYPE"]).FullName,
                        IsIdentity = row["EXTRA"] != DBNull.Value && ((string)row["EXTRA"]) == "auto_increment"
            }).ToArray();

                if (log.IsDebugEnabled)
                    log.Debug(string.Format("Completed Driver GetColumnInfos tableName = {0}, schemaName = {1}. It  took: {2}", tableName, schemaName, DateUtilities.Now().Subtract(startProcessing)));

                return columns;
            }
		}

		/// <summary>
		/// Groups every column returned by the script under a (catalog, schema, table) key compared
		/// by DBTableInfoComparer. A NULL catalog becomes an empty string so keys stay comparable.
		/// </summary>
		public override Dictionary<DBTableInfo, Dictionary<string, string>> GetAllColumnsWithType(string connectionString)
		{
			ServerInfo db = GetDatabase(connectionString);
			string sql = ScriptStorage.GetColumns();
			DataSet ds = db.ExecuteWithResults(sql);
			Dictionary<DBTableInfo, Dictionary<string, string>> typeMap = new Dictionary<DBTableInfo, Dictionary<string, string>>(new DBTableInfoComparer());
			foreach (DataRow dr in ds.Tables[0].Rows)
			{
				string tableName = (string)dr["TABLE_NAME"];
				string sName = (string)dr["TABLE_SCHEMA"];
				string cName = dr["TABLE_CATALOG"] != null && dr["TABLE_CATALOG"] != DBNull.Value ? (string)dr["TABLE_CATALOG"] : string.Empty;
				string columnName = (string)dr["COLUMN_NAME"];
				string columnType = (string)dr["COLUMN_TYPE"];
				DBTableInfo tableInfo = new DBTableInfo(cName, sName, tableName);
				if (typeMap.ContainsKey(tableInfo))
				{
					typeMap[tableInfo].Add(columnName, columnType);
				}
				else
				{
					Dictionary<string, string> columns = new Dictionary<string, string>();
					columns.Add(columnName, columnType);
					typeMap.Add(tableInfo, columns);
				}
			}
			return typeMap;
		}

		public override DBFullTableInfo[] GetTableInfos(string connectionString)
		{
			return this.GetTableOrViewInfos(connectionString, "BASE TABLE");
		}

		public override DBFullTableInfo[] GetViewInfos(string connectionString)
		{
			return this.GetTableOrViewInfos(connectionString, "VIEW");
		}

		/// <summary>
		/// Loads primary keys first, then one row per column for tables of the given type in the
		/// current schema only (SCHEMA()). Rows are grouped into DBFullTableInfo by table and
		/// schema name. tableType is formatted into the SQL and comes from the two constants in
		/// GetTableInfos and GetViewInfos.
		/// </summary>
		private DBFullTableInfo[] GetTableOrViewInfos(string connectionString, string tableType)
		{
			var primaryKeys = GetAllPrimaryKeys(connectionString);
			
			ServerInfo db = GetDatabase(connectionString);			
			string sql = string.Format("SELECT * FROM INFORMATION_SCHEMA.COLUMNS cl inner join " +
					"(SELECT * from INFORMATION_SCHEMA.TABLES where TABLE_TYPE = '{0}') t " +
					" on " +
					" t.TABLE_NAME = cl.TABLE_NAME and t.TABLE_SCHEMA = cl.TABLE_SCHEMA and t.TABLE_SCHEMA = SCHEMA()", tableType);
			DataSet ds = db.ExecuteWithResults(sql);
			List <DBFullTableInfo> tableList = new List<DBFullTableInfo>();
			foreach (DataRow dr in ds.Tables[0].Rows)
			{
				DBColumnInfo column = new DBColumnInfo()
				{
					Name = (string)dr["COLUMN_NAME"],
					DBType = (string)dr["COLUMN_TYPE"],
					IsNullable = (string)dr["IS_NULLABLE"] == "YES",
					DefaultValue = dr["COLUMN_DEFAULT"] != null && dr["COLUMN_DEFAULT"] != DBNull.Value ? dr["COLUMN_DEFAULT"] : null,
					Type = ConvertDBTypeToNetType((string)dr["COLUMN_TYPE"]).FullName,
					IsIdentity = dr["EXTRA"] != DBNull.Value && ((string)dr["EXTRA"]) == "auto_increment"
				};
				string tableName = (string)dr["TABLE_NAME"];
				string sName = (string)dr["TABLE_SCHEMA"];
				string cName = dr["TABLE_CATALOG"] != null && dr["TABLE_CATALOG"] != DBNull.Value ? (string)dr["TABLE_CATALOG"] : string.Empty;
				// The lookup is a linear search, and each extra column rebuilds the ColumnInfo
				// array with one more element.
				if (tableList.Exists(t => t.TableName == tableName && t.SchemaName == sName))
				{
					tableList.First(t => t.TableName == tableName && t.SchemaName == sName).ColumnInfo =
						tableList.First(t => t.TableName == tableName && t.SchemaName == sName).ColumnInfo.Concat(new[] { column }).ToArray();
				}
				else
				{
					// Primary keys and the identity column are set only when a table is first
					// seen. When identity columns are supported, the identity column needs one
					// extra GetIdentityColumn query per table.
					tableList.Add(new DBFullTableInfo(cName, sName, tableName) { 
						ColumnInfo = new DBColumnInfo[] { column },
						PrimaryKeys = primaryKeys.ContainsKey(new DBTableInfo(cName, sName, tableName)) ? primaryKeys[new DBTableInfo(cName, sName, tableName)] : null,
						IdentityColumn = this.DoesSupportIdentityColumn? this.GetIdentityColumn(connectionString,tableName,sName) : string.Empty
					});
				}
			}
			return tableList.ToArray();
		}

		/// <summary>
		/// Copying a database is not offered by this driver, so the call always throws
		/// NotSupportedException.
		/// </summary>
		public override void CopyDatabase(string connectionString, string newDatabaseName)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// Restoring a backup under a new name is likewise not offered and always throws.
		/// </summary>
		public override void RestoreDatabaseWithNewName(string connectionString, string backupFilePath, string newDatabaseName)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// Reports that schema changes such as AlterColumn are allowed on MySQL.
		/// </summary>
		public override bool CanModifySchema()
		{
			return true;
		}
	}
}
