/*
 * Adapts the MSSQL driver to Azure Synapse. It keeps its own map from ORM field types to SQL type
 * names, CLR types and SqlDbType values. It reads column metadata from sys.tables and sys.views,
 * and it adds a size suffix such as "(50)" or "(max)" to each type name. Identity columns are
 * reported as none, and database copy and restore throw NotImplementedException.
 */
using TorveNor.Utilities.Data;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using TorveNor.ServiceLayer;
using TorveNor.Utilities;
using TorveNor.Data.DataTypes;

namespace TorveNor.Data.ORMapper.DatabaseDrivers
{
    public class SynapseDatabaseInterface : MSSQLDatabaseInterface, IBulkCopy
    {
        /// <summary>
        /// Created on the first GetInstance call with the parameterless constructor and reused
        /// afterwards.
        /// </summary>
        private static SynapseDatabaseInterface _driver;
        /// <summary>
        /// Built per instance by InitTypeMapping; each entry pairs a SQL type name with a CLR type
        /// and a SqlDbType.
        /// </summary>
        private readonly SyncDictionary<DataBaseFieldType, TypeMatching<SqlDbType>> typeMap =
            new SyncDictionary<DataBaseFieldType, TypeMatching<SqlDbType>>();

        public SynapseDatabaseInterface()
        {
            InitTypeMapping();
        }

        /// <summary>
        /// Passes the connection string holder to the MSSQL base, then builds the type map just as
        /// the parameterless constructor does.
        /// </summary>
        public SynapseDatabaseInterface(IConnectionStringHolder connectionStringHolder)
            : base(connectionStringHolder)
        {
            InitTypeMapping();
        }

        public static SynapseDatabaseInterface GetInstance()
        {
            if (_driver != null)
            {
                return _driver;
            }

            return _driver ?? (_driver = new SynapseDatabaseInterface());
        }

        /// <summary>
        /// Clears the map first, so a repeated call rebuilds it instead of adding to old entries.
        /// </summary>
        private void InitTypeMapping()
        {
            if (this.typeMap.Count != 0)
                this.typeMap.Clear();
            this.typeMap.Add(DataBaseFieldType.t_bool, new TypeMatching<SqlDbType>("bit", typeof(bool), SqlDbType.Bit));
            this.typeMap.Add(DataBaseFieldType.t_byte, new TypeMatching<SqlDbType>("tinyint", typeof(byte), SqlDbType.TinyInt));
            this.typeMap.Add(DataBaseFieldType.t_char, new TypeMatching<SqlDbType>("nchar", typeof(char), SqlDbType.NChar));
            this.typeMap.Add(DataBaseFieldType.t_DateTime, new TypeMatching<SqlDbType>("datetime", typeof(DateTime), SqlDbType.DateTime));
            this.typeMap.Add(DataBaseFieldType.t_Time, new TypeMatching<SqlDbType>("time", typeof(TimeSpan), SqlDbType.Time));
            // A TimeSpan field is stored as a bigint, while t_Time uses the SQL time type.
            this.typeMap.Add(DataBaseFieldType.t_TimeSpan, new TypeMatching<SqlDbType>("bigint", typeof(TimeSpan), SqlDbType.BigInt));
            this.typeMap.Add(DataBaseFieldType.t_decimal, new TypeMatching<SqlDbType>("decimal", typeof(Decimal), SqlDbType.Decimal));
            this.typeMap.Add(DataBaseFieldType.t_double, new TypeMatching<SqlDbType>("float", typeof(double), SqlDbType.Float));
            this.typeMap.Add(DataBaseFieldType.t_Int16, new TypeMatching<SqlDbType>("smallint", typeof(short), SqlDbType.SmallInt));
            this.typeMap.Add(DataBaseFieldType.t_Int32, new TypeMatching<SqlDbType>("int", typeof(int), SqlDbType.Int));
            this.typeMap.Add(DataBaseFieldType.t_Int64, new TypeMatching<SqlDbType>("bigint", typeof(long), SqlDbType.BigInt));
            // SQL tinyint is unsigned (0 to 255), so sbyte is widened to int to hold negative
            // values.
            this.typeMap.Add(DataBaseFieldType.t_SByte, new TypeMatching<SqlDbType>("int", typeof(sbyte), SqlDbType.Int));
            this.typeMap.Add(DataBaseFieldType.t_Single, new TypeMatching<SqlDbType>("real", typeof(float), SqlDbType.Real));
            this.typeMap.Add(DataBaseFieldType.t_String, new TypeMatching<SqlDbType>("nvarchar", typeof(string), SqlDbType.NVarChar));
            this.typeMap.Add(DataBaseFieldType.t_Enum, new TypeMatching<SqlDbType>("int", typeof(Enum), SqlDbType.Int));
            // Unsigned types widen to the next larger signed SQL type so their full range fits.
            // Example: uint's maximum 4294967295 exceeds int but fits bigint, and ulong needs
            // decimal.
            this.typeMap.Add(DataBaseFieldType.t_UInt16, new TypeMatching<SqlDbType>("int", typeof(ushort), SqlDbType.Int));
            this.typeMap.Add(DataBaseFieldType.t_UInt32, new TypeMatching<SqlDbType>("bigint", typeof(uint), SqlDbType.BigInt));
            this.typeMap.Add(DataBaseFieldType.t_UInt64, new TypeMatching<SqlDbType>("decimal", typeof(ulong), SqlDbType.Decimal));
            this.typeMap.Add(DataBaseFieldType.t_Guid, new TypeMatching<SqlDbType>("uniqueidentifier", typeof(Guid), SqlDbType.UniqueIdentifier));
            // Both byte array field types map to varbinary(max).
            this.typeMap.Add(DataBaseFieldType.t_byteArray, new TypeMatching<SqlDbType>("varbinary(max)", typeof(byte[]), SqlDbType.VarBinary));
            this.typeMap.Add(DataBaseFieldType.t_binary, new TypeMatching<SqlDbType>("varbinary(max)", typeof(byte[]), SqlDbType.VarBinary));
            this.typeMap.Add(DataBaseFieldType.t_Text, new TypeMatching<SqlDbType>("nvarchar(max)", typeof(string), SqlDbType.NVarChar));
            this.typeMap.Add(DataBaseFieldType.t_Date, new TypeMatching<SqlDbType>("date", typeof(Date), SqlDbType.Date));
            this.typeMap.Add(DataBaseFieldType.t_XML, new TypeMatching<SqlDbType>("xml", typeof(string), SqlDbType.Xml));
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
            // Primary key fields and non-Unicode strings use varchar; other strings use nvarchar.
            this.typeMap.Add(DataBaseFieldType.t_PK_Field, new TypeMatching<SqlDbType>("varchar", typeof(string), SqlDbType.VarChar));
            this.typeMap.Add(DataBaseFieldType.t_NonUnicode_String, new TypeMatching<SqlDbType>("varchar", typeof(string), SqlDbType.VarChar));
        }

        public override DBColumnInfo[] GetColumnInfos(string connectionString, string tableName, string schemaName)
        {
            var requestStartTime = DateUtilities.Now();

            LogConstants.ORM.Debug("Start GetColumnInfos tableName = {0}, schemaName = {1}", tableName, schemaName);

            // The server connection is disposed once the rows have been read.
            using (ServerInfo ServerInfo = GetDatabase(connectionString))
            {
                // With no schema given, the query matches the session's default schema through
                // SCHEMA_NAME(). Only the placeholder text goes into the SQL; the schema value
                // itself stays a bound parameter.
                string paramSchemaName = !string.IsNullOrEmpty(schemaName) ? "@schemaName" : "SCHEMA_NAME()";
                // The query unions tables and views, so a view's columns are found as well, and
                // UNION drops duplicate rows. column_default and NUMERIC_SCALE come back as
                // constant nulls, so DefaultValue is always null and decimal types get a
                // precision-only suffix such as "(18)".
                string getColumnsQuerySql = @"select schema_name(tab.schema_id) as schema_name,
                               tab.name as table_name,
                                col.column_id,
                                col.name as column_name,
                                t.name as data_type,
                                col.max_length as CHARACTER_MAXIMUM_LENGTH,
                                col.is_nullable,
	                            null as column_default,
	                            col.precision as NUMERIC_PRECISION,
	                            null as NUMERIC_SCALE
                        from sys.tables as tab
                            inner join sys.columns as col
                                on tab.object_id = col.object_id
                            left join sys.types as t
                            on col.user_type_id = t.user_type_id
                        where tab.name = @tableName and SCHEMA_NAME(tab.schema_id) = {0}
                        UNION
                        select schema_name(tab.schema_id) as schema_name,
                               tab.name as table_name,
                                col.column_id,
                                col.name as column_name,
                                t.name as data_type,
                                col.max_length as CHARACTER_MAXIMUM_LENGTH,
                                col.is_nullable,
	                            null as column_default,
	                            col.precision as NUMERIC_PRECISION,
	                            null as NUMERIC_SCALE
                        from sys.views as tab
                            inner join sys.columns as col
                                on tab.object_id = col.object_id
                            left join sys.types as t
                            on col.user_type_id = t.user_type_id
                        where tab.name = @tableName and SCHEMA_NAME(tab.schema_id) = {0}";

                // Fills both {0} slots, one in each half of the union.
                getColumnsQuerySql = string.Format(getColumnsQuerySql, paramSchemaName);

                List<CommandParam> paramList = new List<CommandParam>();
                paramList.Add(new CommandParam("@tableName", tableName));
                if (!string.IsNullOrEmpty(schemaName))
                {
                    paramList.Add(new CommandParam("@schemaName", schemaName));
                }
                var results = ServerInfo.ExecuteWithResultsWithParams(getColumnsQuerySql, paramList.ToArray(), this);

                // Each row becomes one DBColumnInfo. The .NET type is taken from the bare
                // data_type, without the size suffix that DBType carries.
                var returnValue = results
                    .Tables[0].Rows.Cast<DataRow>()
                    .Select(row => new DBColumnInfo
                    {
                        Name = (string)row["column_name"],
                        DBType = (string)row["data_type"] + GetSize(row),
                        IsNullable = (bool)row["is_nullable"],
                        DefaultValue = (row["column_default"] != null && row["column_default"] != DBNull.Value) ? row["column_default"] : null,
                        Type = ConvertDBTypeToNetType((string)row["data_type"]).FullName
                    })
                    .ToArray();

                // Logs the elapsed time measured from requestStartTime.
                LogConstants.ORM.Debug($"Completed Driver GetColumnInfos tableName = {tableName}, schemaName = {schemaName}. It  took: {DateUtilities.Now().Subtract(requestStartTime)}");
                return returnValue;
            }
        }

        public override string GetIdentityColumn(string connectionString, string tableName, string schemaName)
        {
            //As Synapse is a DataWarehouse we will do partitional update to populate datatable columns 
            //based on select statement configured in MPPTable configurations. Primary key column may not be
            //just 1 column. Hence we are not suppoting identifier generation for now.
            return null;
        }

        /// <summary>
        /// Builds the size suffix for a column's type name, and returns an empty string when the
        /// type takes none.
        /// </summary>
        private string GetSize(DataRow row)
        {
            string size = "";
            // image, xml and int never take a suffix and return at once.
            if ((string)row["DATA_TYPE"] == "image" || (string)row["DATA_TYPE"] == "xml" || (string)row["DATA_TYPE"] == "int")
            {
                return "";
            }

            string dataType = (string)row["DATA_TYPE"];
            bool isUnicode = dataType == "nchar" || dataType == "nvarchar";
            // Only character and binary types count as having a length.
            bool hasLength = isUnicode || dataType == "char" || dataType == "varchar" || dataType == "binary" || dataType == "varbinary";

            // max_length is counted in bytes, so for nchar and nvarchar it is halved to give the
            // character count. A value of -1 means max and gives "(max)". Anything over 8000 gets
            // no suffix at all.
            if (hasLength && row["CHARACTER_MAXIMUM_LENGTH"] != null && row["CHARACTER_MAXIMUM_LENGTH"] != DBNull.Value)
            {
                // sys.columns.max_length is a smallint, hence the short cast.
                short len = (short)row["CHARACTER_MAXIMUM_LENGTH"];
                if (isUnicode && len != -1)
                {
                    // Example: nvarchar with max_length 100 bytes gives 50 characters and the
                    // suffix "(50)".
                    len = (short)(len / 2);
                }
                if (len > 8000)
                {
                    size = string.Empty;
                }
                else if (len != -1)
                {
                    size = string.Format("({0})", len);
                }
                else
                {
                    size = "(max)";
                }
            }
            else if ((dataType == "decimal" || dataType == "numeric") && row["NUMERIC_PRECISION"] != null && row["NUMERIC_PRECISION"] != DBNull.Value)
            {
                // Only decimal and numeric take a precision suffix; other fixed types get none.
                byte precision = (byte)row["NUMERIC_PRECISION"];
                if (row["NUMERIC_SCALE"] != null && row["NUMERIC_SCALE"] != DBNull.Value)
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

        /// <summary>
        /// Database copy is not offered for Synapse; callers get NotImplementedException.
        /// </summary>
        public override void CopyDatabase(string connectionString, string newDatabaseName)
        {
            throw new NotImplementedException("This is not supported for Azure Synapse.");
        }

        /// <summary>
        /// Restore under a new name is likewise unsupported and always throws.
        /// </summary>
        public override void RestoreDatabaseWithNewName(string connectionString, string backupFilePath, string newDatabaseName)
        {
            throw new NotImplementedException("This is not supported for Azure Synapse.");
        }
    }
}
