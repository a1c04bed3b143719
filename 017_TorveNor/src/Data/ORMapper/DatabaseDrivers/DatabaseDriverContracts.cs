/*
 * Defines the contracts a database driver layer builds on. Wrappers expose the underlying ADO.NET
 * connection and command objects. Other contracts cover bulk copy with a pre-check,
 * connection-string handling with a recovery-mode switch, schema metadata queries that carry a
 * flow id, conversion from a DbType to a provider type name, and SQL condition fragments per
 * field. IBulkCopy pairs a check with an action that take the same target and options, so
 * CanApplyBulkCopy can be asked before BulkCopy. IConnectionStringHolder likewise pairs
 * CanUseBackupConnectionString with SwitchToRecoveryMode, and IsDisasterRecoveryMode reports the
 * resulting mode.
 */
using System.Data;
using TorveNor.Data.DataTypes;

namespace TorveNor.Data.ORMapper.DatabaseDrivers
{
    /// <summary>
    /// Gives code that holds a wrapper object access to the System.Data IDbConnection inside it,
    /// for calls that need the provider-level connection.
    /// </summary>
    public interface DBConnectionWrapper
    {
        IDbConnection GetNativeConnection();
    }

    public interface IBulkCopy
    {
        /// <summary>
        /// The connection string is passed on each call rather than held, so one implementation can
        /// write into different databases; the whole source DataTable goes in at once.
        /// </summary>
        void BulkCopy(string connectionString, string destinationTableName, DataTable sourceTable, BulkCopyOptions options);

        /// <summary>
        /// Takes the same connection string, table name and options as BulkCopy but no data, so its
        /// answer can depend only on the target and the options, never on the rows.
        /// </summary>
        bool CanApplyBulkCopy(string connectionString, string destinationTableName, BulkCopyOptions options);
    }

    public interface IConnectionStringHolder
    {
        string GetCurrentConnectionString();

        string GetConnectionStringKey();

        bool CanUseBackupConnectionString();

        bool IsDisasterRecoveryMode();

        void SwitchToRecoveryMode();
    }

    public interface IDBCommandWrapper
    {
        IDbCommand GetNativeCommand();
    }

    public interface IDatabaseFailureErrorHandler
    {
        /// <summary>
        /// Receives one CheckTypeColumnErrorInfo per reported column-type problem; the startup
        /// variant below takes no argument, so whatever it records comes from the implementation's
        /// own state.
        /// </summary>
        void CreateCheckTypeFailureErrorAssignment(CheckTypeColumnErrorInfo errorInfo);

        void CreateDatabaseStartupFailureErrorAssignments();
    }

    /// <summary>
    /// Every method except GetFullProcedures has a counterpart on IORMDatabaseInterface with the
    /// same leading parameters and return type; the versions here add a trailing flowId.
    /// </summary>
    public interface IDatabaseMetadataFromFlow
    {
        DBTableInfo[] GetTables(string connectionString, string flowId);

        DBTableInfo[] GetViews(string connectionString, string flowId);

        DBTableInfo[] GetTables(string connectionString, bool includeViews, string flowId);

        DBFullProcedureInfo[] GetFullProcedures(string connectionString, string flowId);

        DBProcedureInfo[] GetProcedures(string connectionString, string flowId);

        DBParameterInfo[] GetParameters(string connectionString, string procedureName, string schemaName, string flowId);

        DBFullTableInfo[] GetTableInfos(string connectionString, string flowId);

        DBFullTableInfo[] GetViewInfos(string connectionString, string flowId);

        string[] GetPrimaryKeys(string connectionString, string tableName, string schemaName, string flowId);

        bool DoesTableExistInSchema(string connectionString, string tableName, string schemaName, string flowId);

        bool DoesViewExistInSchema(string connectionString, string tableName, string schemaName, string flowId);

        DBColumnInfo[] GetColumnInfos(string connectionString, string tableName, string schemaName, string flowId);

        string GetIdentityColumn(string connectionString, string tableName, string schemaName, string flowId);
    }

    public interface IDbTypeConverter
    {
        /// <summary>
        /// Precision, scale and size are nullable, so any of them can be left out for types where
        /// they don't apply; the result is the provider's type name as text.
        /// </summary>
        string GetProviderType(DbType dbType, byte? precision, byte? scale, int? size);

        bool SupportDbTypeConvertion { get; }
    }

    public interface IFieldConditionOperations
    {
        string GetEqualsCondition(string fieldName, string paramName);

        string GetEqualsWithoutCaseCondition(string fieldName, string paramName);

        /// <summary>
        /// The pattern methods take the value by ref, so an implementation can replace the value
        /// the caller will bind; callers must bind the value as it is after the call, not the one
        /// they passed in.
        /// </summary>
        string GetContainsCondition(string fieldName, string paramName, ref object value);

        string GetContainsWithoutCaseCondition(string fieldName, string paramName, ref object value);

        string GetStartsWithCondition(string fieldName, string paramName, ref object value);

        string GetEndsWithCondition(string fieldName, string paramName, ref object value);

        string GetDoesNotEqualCondition(string fieldName, string paramName);

        /// <summary>
        /// The null checks still take a parameter name like every other method, so callers can
        /// invoke all of them the same way.
        /// </summary>
        string GetIsNullCondition(string fieldName, string paramName);

        string GetIsNotNullCondition(string fieldName, string paramName);

        string GetGreaterThanOrEqualToCondition(string fieldName, string paramName);

        string GetLessThanOrEqualToCondition(string fieldName, string paramName);

        string GetGreaterThanCondition(string fieldName, string paramName);

        string GetLessThanCondition(string fieldName, string paramName);

        /// <summary>
        /// The negated pattern methods spell their arguments fieldname and parameter; positional
        /// calls are unaffected, but calls with named arguments must use these spellings.
        /// </summary>
        string GetDoesnotContainsCondition(string fieldname, string parameter, ref object value);

        string GetDoesNotStartWithCondition(string fieldname, string parameter, ref object value);

        string GetDoesNotEndWithCondition(string fieldname, string parameter, ref object value);
    }

    public interface IRunScriptAfterCreate
    {
        /// <summary>
        /// Takes no arguments, so the script text is fixed by the implementing object rather than
        /// chosen per call.
        /// </summary>
        string GetScriptToRun();
    }

    public interface ITypeMatching
    {
        /// <summary>
        /// Pairs a database type name, held as text, with a .NET System.Type;
        /// IORMDatabaseInterface.GetTypeMatching returns one of these for each DataBaseFieldType.
        /// </summary>
        string DataBaseType { get; }

        System.Type ObjectType { get; }
    }
}
