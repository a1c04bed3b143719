/*
 * Schema metadata reads for a connection string, each also taking a flow id; apart from
 * GetFullProcedures, every method matches an IORMDatabaseInterface method with the same name and
 * the remaining arguments.
 */
using TorveNor.Data.DataTypes;

namespace TorveNor.Data.ORMapper.DatabaseDrivers
{
    public interface IDatabaseMetadataFromFlow
    {
        DBTableInfo[] GetTables(string connectionString, string flowId);
        DBTableInfo[] GetViews(string connectionString, string flowId);
        DBTableInfo[] GetTables(string connectionString, bool includeViews, string flowId); //for consistency

        /// <summary>
        /// Has no counterpart on IORMDatabaseInterface, and returns DBFullProcedureInfo rather than
        /// DBProcedureInfo.
        /// </summary>
        DBFullProcedureInfo[] GetFullProcedures(string connectionString, string flowId);
        DBProcedureInfo[] GetProcedures(string connectionString, string flowId);
        DBParameterInfo[] GetParameters(string connectionString, string procedureName, string schemaName, string flowId);

        DBFullTableInfo[] GetTableInfos(string connectionString, string flowId);

        DBFullTableInfo[] GetViewInfos(string connectionString, string flowId);

        /// <summary>
        /// Object lookups take table and schema names as separate strings, ahead of the flow id.
        /// </summary>
        string[] GetPrimaryKeys(string connectionString, string tableName, string schemaName, string flowId);
        bool DoesTableExistInSchema(string connectionString, string tableName, string schemaName, string flowId);
        bool DoesViewExistInSchema(string connectionString, string tableName, string schemaName, string flowId);

        DBColumnInfo[] GetColumnInfos(string connectionString, string tableName, string schemaName, string flowId);

        string GetIdentityColumn(string connectionString, string tableName, string schemaName, string flowId);
    }
}
