/*
 * Contract a database driver fulfils for the ORM. It creates connections, adapters and connection
 * strings, describes its SQL dialect (quoting, identifier limits, parameter prefix, supported
 * features), hands out field converters and condition builders per field type, reads schema
 * metadata, and performs maintenance such as backup, restore, rename, copy and table drops.
 * ScriptStorage exposes an IScriptStorage whose script getters line up with many of the metadata
 * and maintenance calls here. The interface extends IDisposable and IThreadDisposable, so an
 * instance is disposed when no longer needed.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using TorveNor.Data.DataTypes;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer;

namespace TorveNor.Data.ORMapper.DatabaseDrivers
{
    public interface IORMDatabaseInterface : IDisposable, IThreadDisposable
    {
        /// <summary>
        /// Engine this driver serves, as a DataBaseTypeEnum value.
        /// </summary>
        DataBaseTypeEnum DatabaseType { get; }

        /// <summary>
        /// Runtime types of the provider's connection, command, parameter and reader classes.
        /// </summary>
        Type ConnectionType { get; }
        Type CommandType { get; }
        Type ParameterType { get; }
        Type ReaderType { get; }
        Type EnumDbType { get; }

        #region Connection
        IDbConnection CreateConnection();
        IDbConnection CreateConnection(string connectionString);

        /// <summary>
        /// A connection string can be assembled from a name-value dictionary or through the
        /// provider's own DbConnectionStringBuilder.
        /// </summary>
        DbConnectionStringBuilder CreateConnectionStringBuilder();
        /// <summary>
        /// Its out values, a database name and a server-level connection string, match the
        /// arguments that CheckDatabaseConnection and CheckDatabaseExists take.
        /// </summary>
        void ParseConnectionString( string connectionString, out string dbName, out string serverConnectionString );
        string CreateConnectionString(Dictionary<string, object> parameters );
        ConnectionStringInfo GetConnectionStringInfo(string connectionString);
        /// <summary>
        /// Try form of GetConnectionStringInfo: success comes back as a bool and the info through
        /// the out parameter.
        /// </summary>
        bool TryGetConnectionStringInfo(string connectionString, out ConnectionStringInfo connectionInfo);
        #endregion

        #region DataAdapter
        IDataAdapter CreateAdapter(IDbCommand cmd);
        IDataAdapter CreateAdapter();
        #endregion

        #region Maintenance
        bool CheckDatabaseConnection(string serverConnectionString);
        bool CheckDatabaseExists(string serverConnectionString, string databaseName);
        void CheckTableStructure(string connectionString, TableStructure t, bool fix);
        #endregion

        #region Base Server Properties
        /// <summary>
        /// Server limits on identifier length and on the size of a string parameter.
        /// </summary>
        int MaxLengthIndetifier { get; }
        int MaxSizeOfStringParameter { get; }
        [Obsolete("TableOpenQuote is deprecated, please use QuotePrefix instead.")]
        string TableOpenQuote { get; }
        [Obsolete("TableOpenQuote is deprecated, please use QuoteSuffix instead.")]
        string TableCloseQuote { get; }
        [Obsolete("FieldOpenQuote is deprecated, please use QuotePrefix instead.")]
        string FieldOpenQuote { get; }
        [Obsolete("FieldCloseQuote is deprecated, please use QuoteSuffix instead.")]
        string FieldCloseQuote { get; }

        /// <summary>
        /// Quote characters for identifiers, replacing the four obsolete table and field quote
        /// properties above.
        /// </summary>
        string QuotePrefix { get; }
        string QuoteSuffix { get; }
        string GetSafeFieldName(string fieldName, bool isQuoted = false);

        string GetSafeTableName(string tableName, bool isQuoted = false);

        /// <summary>
        /// Overload for a qualified name, with separate quoting flags for the table and the field.
        /// </summary>
        string GetSafeFieldName(string tableName, string fieldName, bool isTableQuoted = false, bool isFieldQueted = false);

        string ValidateIdentifier(string identifier);
        string GetSelectStatement(SelectStatementDefinition selectDefinition);

        string[] CommandDelimiters { get; }

        string AliasTableDelimiter { get; }

        /// <summary>
        /// Capability flags to check before emitting DISTINCT, identity columns, ORDER BY in a
        /// subquery without a row limit, READ UNCOMMITTED or table hints.
        /// </summary>
        bool DoesSupportDistinct { get; }
        bool DoesSupportIdentityColumn { get; }
        bool DoesSupportOrderByInSubqueryWithoutLimitRows { get; }
        bool DoesSupportReadUncommited { get; }
        bool DoesSupportTableHint { get; }
        #endregion

        /// <summary>
        /// Whether one command can return output parameters and a DataSet together.
        /// </summary>
        bool DoesSuportOutputParameterAndDataSet { get; }

        IScriptStorage ScriptStorage { get; }

        /// <summary>
        /// Converters are looked up by .NET Type or by type name, while GetTypeMatching and
        /// GetFieldOperations below key on DataBaseFieldType.
        /// </summary>
        IORMFieldConverter GetMappingConverter(Type t);
        IORMFieldConverter GetMappingConverter(string t);
        ITypeMatching GetTypeMatching(DataBaseFieldType type);
        /// <summary>
        /// Maps a native type name to a .NET Type; GetAvailableDBTypes lists the names, and
        /// DBTypesAreSynonim compares two of them.
        /// </summary>
        Type ConvertDBTypeToNetType(string dbTypeName);
        string[] GetAvailableDBTypes();
        IFieldConditionOperations GetFieldOperations( DataBaseFieldType type );
        bool DBTypesAreSynonim(string type1, string type2);
        /// <summary>
        /// Parameter prefix and named-parameter support together shape how parameters are written
        /// into SQL text.
        /// </summary>
        string ParameterPrefix { get; }
        bool DoesSupportNamedParameter { get; }
        /// <summary>
        /// precision, scale and size are nullable, so callers can leave any of them unset for types
        /// that have none.
        /// </summary>
        void SetupParameterType(IDataParameter parameter, DataBaseFieldType fieldType, byte? precision, byte? scale, int? size, bool isNullable);
        object GetParameterValue(IDataParameter parameter);

        void AddOutCursorToStorageProc(IDbCommand command);

        string[] GetTemplateConnectionStrings();

        /// <summary>
        /// Same metadata reads as IDatabaseMetadataFromFlow, minus the flow id; several here, such
        /// as GetColumns and GetLastInsertedID, have no counterpart there.
        /// </summary>
        DBTableInfo[] GetTables(string connectionString);
        DBTableInfo[] GetViews(string connectionString);
        DBTableInfo[] GetTables(string connectionString, bool includeViews); //for consistency
        string[] GetColumns(string connectionString, string tableName, string schemaName);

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
        /// Keyed by DBTableInfo, so lookups depend on how DBTableInfo defines equality and hashing.
        /// </summary>
        Dictionary<DBTableInfo, string[]> GetAllPrimaryKeys(string connectionString);

        string GetIdentityColumn(string connectionString, string tableName, string schemaName);
        object GetLastInsertedID(string connectionString, string tableName, string schemaName);

        string GetCurrentSchema(string connectionString);


        /// <summary>
        /// Each existence check comes in a plain form and an InSchema form that names the schema.
        /// </summary>
        bool DoesTableExist(string connectionString, string tableName);
        bool DoesTableExistInSchema(string connectionString, string tableName, string schemaName);
        bool DoesViewExist(string connectionString, string tableName);
        bool DoesViewExistInSchema(string connectionString, string tableName, string schemaName);

        /// <summary>
        /// Most maintenance calls from here on have a script getter on IScriptStorage, such as
        /// GetSetDatabaseRecoveryModelScript or GetDropTableScript.
        /// </summary>
        void SetDatabaseRecoveryModel(string connectionString, DatabaseRecoveryModelEnum model);

        /// <summary>
        /// Truncates the database log file only.
        /// </summary>
        /// <param name="connectionString">The database connection string.</param>
        /// <param name="sizeMbs">The log file maximum size to allocate in MBytes.</param>
        void ShrinkDatabaseLogFile(string connectionString, int sizeMbs);

        /// <summary>
        /// Size is in whole megabytes, the same unit ShrinkDatabaseLogFile takes.
        /// </summary>
        int GetDatabaseSizeMb(string connectionString);

        void BackupDatabaseToFile(string databaseConnectionString, string fileName);
        void RenameDatabase(string connectionString, string oldDatabaseName, string newDatabaseName);
        void CopyDatabase(string connectionString, string newDatabaseName);
        void RestoreDatabaseWithNewName(string connectionString, string backupFilePath, string newDatabaseName);

        void DeleteTable(string connectionString, string tableName);
        void DeleteTableInSchema(string connectionString, string tableName, string schemaName);

        /// <summary>
        /// Settable slot for the handler that records column type-check and startup failures.
        /// </summary>
        IDatabaseFailureErrorHandler DatabaseErrorHandler { get; set; }

        /// <summary>
        /// Reserved words of the server's SQL dialect.
        /// </summary>
        string[] RESERVED_KEYWORDS { get; }
        bool CanModifySchema();
    }
}
