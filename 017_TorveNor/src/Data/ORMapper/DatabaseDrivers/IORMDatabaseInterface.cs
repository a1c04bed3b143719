/*
 * Defines the single contract an ORM database driver implements. A driver reports its provider's
 * ADO.NET types and creates connections, adapters and connection-string builders. It fits names
 * into quoted, length-limited identifiers and maps field types to converters and parameter
 * settings. It also reads schema metadata, runs database administration and supplies dialect
 * pieces such as select text, date arithmetic and update-with-return clauses. The metadata and
 * administration methods take a connection string on each call, so one driver instance can serve
 * several databases, while ScriptStorage yields the raw SQL texts. The contract extends
 * IDisposable, so whoever holds a driver disposes it when done.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using TorveNor.Data.DataTypes;
using TorveNor.ServiceLayer;
using TorveNor.Utilities.Data;
using TorveNor.Utilities.Threading;

namespace TorveNor.Data.ORMapper.DatabaseDrivers
{
    public interface IORMDatabaseInterface : IDisposable, IAsyncResettable
    {
        DataBaseTypeEnum DatabaseType { get; }

        /// <summary>
        /// The provider's connection, command, parameter and reader types are exposed as
        /// System.Type values, so callers can check whether an object belongs to this provider, for
        /// example by comparing a command's GetType() with CommandType.
        /// </summary>
        Type ConnectionType { get; }

        Type CommandType { get; }

        Type ParameterType { get; }

        Type ReaderType { get; }

        Type EnumDbType { get; }

        IDbConnection CreateConnection();

        IDbConnection CreateConnection(string connectionString);

        DbConnectionStringBuilder CreateConnectionStringBuilder();

        /// <summary>
        /// Splits a full connection string into the database name and a server-level string;
        /// CheckDatabaseConnection and CheckDatabaseExists take that server string, the latter
        /// together with the name.
        /// </summary>
        void ParseConnectionString(string connectionString, out string dbName, out string serverConnectionString);

        string CreateConnectionString(Dictionary<string, object> parameters);

        /// <summary>
        /// The Try form returns a bool and puts the result in an out parameter, the usual .NET
        /// shape for parsing that may fail.
        /// </summary>
        ConnectionStringInfo GetConnectionStringInfo(string connectionString);

        bool TryGetConnectionStringInfo(string connectionString, out ConnectionStringInfo connectionInfo);

        IDataAdapter CreateAdapter(IDbCommand cmd);

        IDataAdapter CreateAdapter();

        bool CheckDatabaseConnection(string serverConnectionString);

        bool CheckDatabaseExists(string serverConnectionString, string databaseName);

        /// <summary>
        /// The fix flag is passed alongside the expected TableStructure; CanModifySchema separately
        /// reports whether this driver may change schema at all.
        /// </summary>
        void CheckTableStructure(string connectionString, TableStructure t, bool fix);

        /// <summary>
        /// Limits are per provider, so code that builds names or string parameters reads them from
        /// the driver rather than from fixed numbers.
        /// </summary>
        int MaxLengthIndetifier { get; }

        int MaxSizeOfStringParameter { get; }

        /// <summary>
        /// These four properties carry Obsolete without the error flag, so uses still compile but
        /// raise warnings; QuotePrefix and QuoteSuffix are the replacements.
        /// </summary>
        [Obsolete("TableOpenQuote is deprecated, please use QuotePrefix instead.")]
        string TableOpenQuote { get; }

        [Obsolete("TableOpenQuote is deprecated, please use QuoteSuffix instead.")]
        string TableCloseQuote { get; }

        [Obsolete("FieldOpenQuote is deprecated, please use QuotePrefix instead.")]
        string FieldOpenQuote { get; }

        [Obsolete("FieldCloseQuote is deprecated, please use QuoteSuffix instead.")]
        string FieldCloseQuote { get; }

        string QuotePrefix { get; }

        string QuoteSuffix { get; }

        /// <summary>
        /// Each GetSafe method takes a flag saying whether the input is already quoted; the
        /// table-qualified overload takes one flag for the table and one for the field.
        /// </summary>
        string GetSafeParameterName(string fieldName, bool isQuoted = false);

        string GetSafeFieldName(string fieldName, bool isQuoted = false);

        string GetSafeTableName(string tableName, bool isQuoted = false);

        string GetSafeFieldName(string tableName, string fieldName, bool isTableQuoted = false, bool isFieldQueted = false);

        string ValidateIdentifier(string identifier);

        object GetDefaultColumnValueForType(Type fieldType, object defaultValue);

        object ConvertEnumParameterValue(object enumValue);

        string GetSelectStatement(SelectStatementDefinition selectDefinition);

        /// <summary>
        /// An array, so a provider can declare more than one delimiter string.
        /// </summary>
        string[] CommandDelimiters { get; }

        string AliasTableDelimiter { get; }

        /// <summary>
        /// These capability flags let shared SQL builders branch on what the provider can do.
        /// </summary>
        bool DoesSupportDistinct { get; }

        bool DoesSupportIdentityColumn { get; }

        bool DoesSupportMerge { get; }

        bool DoesSupportOrderByInSubqueryWithoutLimitRows { get; }

        bool DoesSupportReadUncommited { get; }

        bool DoesSupportTableHint { get; }

        bool DoesSuportOutputParameterAndDataSet { get; }

        /// <summary>
        /// Supplies the provider's SQL texts as declared in IScriptStorage; those methods only
        /// return text, while methods on this interface take a connection string.
        /// </summary>
        IScriptStorage ScriptStorage { get; }

        /// <summary>
        /// A converter can be looked up by .NET Type or by a type name; the IORMFieldConverter then
        /// supplies the SQL type, parameter setup and condition builders for that type.
        /// </summary>
        IORMFieldConverter GetMappingConverter(Type t);

        IORMFieldConverter GetMappingConverter(string t);

        ITypeMatching GetTypeMatching(DataBaseFieldType type);

        Type ConvertDBTypeToNetType(string dbTypeName);

        string[] GetAvailableDBTypes();

        IFieldConditionOperations GetFieldOperations(DataBaseFieldType type);

        bool DBTypesAreSynonim(string type1, string type2);

        string ParameterPrefix { get; }

        bool DoesSupportNamedParameter { get; }

        /// <summary>
        /// Takes the same nullable precision, scale and size as IDbTypeConverter.GetProviderType,
        /// applied here to a live IDataParameter together with a DataBaseFieldType and nullability.
        /// </summary>
        void SetupParameterType(IDataParameter parameter, DataBaseFieldType fieldType, byte? precision, byte? scale, int? size, bool isNullable);

        object GetParameterValue(IDataParameter parameter);

        /// <summary>
        /// This method and the two Modify methods let a provider adjust stored-procedure calls on
        /// the way in and the returned output on the way out; FormatProcedureCommand and
        /// GetStoredProcedureCommandType give the command text and CommandType.
        /// </summary>
        void AddOutCursorToStorageProc(IDbCommand command);

        List<ProcedureParam> ModifyParamsForStoredProc(List<ProcedureParam> parameters);

        Dictionary<string, object> ModifyOutputForStoredProc(Dictionary<string, object> output);

        string[] GetTemplateConnectionStrings();

        DBTableInfo[] GetTables(string connectionString);

        DBTableInfo[] GetViews(string connectionString);

        DBTableInfo[] GetTables(string connectionString, bool includeViews);

        string[] GetColumns(string connectionString, string tableName, string schemaName);

        /// <summary>
        /// The obsolete members return type names as strings inside dictionaries; their
        /// replacements return DBColumnInfo and DBFullTableInfo arrays.
        /// </summary>
        [Obsolete("GetColumnsWithType is deprecated, please use GetColumnInfos instead.")]
        Dictionary<string, string> GetColumnsWithType(string connectionString, string tableName, string schemaName);

        DBColumnInfo[] GetColumnInfos(string connectionString, string tableName, string schemaName);

        DBProcedureInfo[] GetProcedures(string connectionString);

        DBParameterInfo[] GetParameters(string connectionString, string procedureName, string schemaName);

        string[] GetPrimaryKeys(string connectionString, string tableName, string schemaName);

        [Obsolete("GetAllColumnsWithType is deprecated, please use GetTableInfos and GetViewInfos instead.")]
        Dictionary<DBTableInfo, Dictionary<string, string>> GetAllColumnsWithType(string connectionString);

        DBFullTableInfo[] GetTableInfos(string connectionString);

        DBFullTableInfo[] GetViewInfos(string connectionString);

        /// <summary>
        /// The result is keyed by DBTableInfo, so lookups depend on how that type implements
        /// equality and hashing.
        /// </summary>
        Dictionary<DBTableInfo, string[]> GetAllPrimaryKeys(string connectionString);

        string GetIdentityColumn(string connectionString, string tableName, string schemaName);

        /// <summary>
        /// Returns object because the key's .NET type varies from table to table.
        /// </summary>
        object GetLastInsertedID(string connectionString, string tableName, string schemaName);

        string GetCurrentSchema(string connectionString);

        /// <summary>
        /// DoesTableExist and DoesViewExist take no schema, while the InSchema variants name one;
        /// GetCurrentSchema reports the current schema for a connection string.
        /// </summary>
        bool DoesTableExist(string connectionString, string tableName);

        bool DoesTableExistInSchema(string connectionString, string tableName, string schemaName);

        bool DoesViewExist(string connectionString, string tableName);

        bool DoesViewExistInSchema(string connectionString, string tableName, string schemaName);

        void SetDatabaseRecoveryModel(string connectionString, DatabaseRecoveryModelEnum model);

        /// <summary>
        /// Both sizeMbs here and GetDatabaseSizeMb use whole megabytes as int.
        /// </summary>
        void ShrinkDatabaseLogFile(string connectionString, int sizeMbs);

        int GetDatabaseSizeMb(string connectionString);

        void BackupDatabaseToFile(string databaseConnectionString, string fileName);

        void RenameDatabase(string connectionString, string oldDatabaseName, string newDatabaseName);

        void DropDataBase(string connectionString, string databaseName);

        void CopyDatabase(string connectionString, string newDatabaseName);

        void RestoreDatabaseWithNewName(string connectionString, string backupFilePath, string newDatabaseName);

        /// <summary>
        /// Returns SQL text rather than a value; for example, a column name with Days and -30
        /// yields a dialect-specific expression that a caller embeds in a query.
        /// </summary>
        string GetDateAddExpression(string columnName, DatePartForSQLDate part, int value);

        void DeleteTable(string connectionString, string tableName);

        void DeleteTableInSchema(string connectionString, string tableName, string schemaName);

        /// <summary>
        /// The only settable member of this interface, so an error handler can be attached after
        /// the driver is constructed.
        /// </summary>
        IDatabaseFailureErrorHandler DatabaseErrorHandler { get; set; }

        string[] RESERVED_KEYWORDS { get; }

        bool CanModifySchema();

        string FormatProcedureCommand(string storedProcedureName, ICollection<ProcedureParam> procParameters);

        System.Data.CommandType GetStoredProcedureCommandType();

        string GetDateTimeFunction();

        string GetUpdateWithReturnClause();

        string GetTableExpressionUpdateTargetTableName(CommonTableExpression tableExpression);

        string GetUpdateWithTableExpressionBeforeReturnClause(CommonTableExpression tableExpression);

        /// <summary>
        /// Returns void and receives tstruct, so the structure is filled in place from the table
        /// and key names, the member accessors and the ORM type; the entity attribute is optional.
        /// </summary>
        void BuildTableStructure(TableStructure tstruct, string tableName, string pkName, DataMemberAccessor[] infos, Type ormType, ORMEntityAttribute ormEntityAttribute = null);

        bool CanBeSavedByMerge { get; }

        string GetSafeIndexName(string indexName);

        DateTime MinDate { get; }
    }
}
