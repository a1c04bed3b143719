/*
 * A WCF contract for database connection records, built on the folder services for DatabaseData.
 * Each schema read comes as a pair: a Start operation returns a string, and a Get...Result
 * operation of matching name takes a requestId string and returns the typed result. The other
 * operations create and look up DatabaseData records, check names, build connection strings from
 * templates and parameters, and return drivers and flow ids.
 */
using System;
using System.ServiceModel;
using System.Collections.Generic;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Data.ORMapper;
using TorveNor.Data.ORMapper.DatabaseDrivers;
using TorveNor.Data.DataTypes;
using TorveNor.ServiceLayer.Services.DatabaseIntegration.IntegrationDefinitions;

namespace TorveNor.ServiceLayer.Services.DatabaseIntegration.DefinitionServices
{
    [ServiceContract]
    public interface IDatabaseDataService : IExtensibleFolderService<DatabaseData>, IFolderService
    {
        [OperationContract]
        string StartTestConnection(
            AbstractUserContext context,
            DataBaseTypeEnum type,
            string connectionString,
            string agentId,
            bool useCurrentDatabase);

        /// <summary>
        /// The null default for flowId only helps callers compiled against this interface. A
        /// parameter default is not carried into a WCF operation's contract.
        /// </summary>
        [OperationContract]
        string StartGetAllTableDefinitions(
            AbstractUserContext context
            , DataBaseTypeEnum type
            , string connectionString
            , string agentId
            , bool useCurrentDatabase
            , string flowId = null);

        /// <summary>
        /// Takes only a requestId; the type, connection string and agent id are given to
        /// StartGetAllTableDefinitions instead.
        /// </summary>
        [OperationContract]
        DatabaseTableDefinition[] GetGetAllTableDefinitionsResult(AbstractUserContext context, string requestId);

        [OperationContract]
        string StartGetAllViewDefinitions(
            AbstractUserContext context,
            DataBaseTypeEnum type,
            string connectionString, 
            string agentId, 
            bool useCurrentDatabase, 
            string flowId = null);

        [OperationContract]
        DatabaseViewDefinition[] GetGetAllViewDefinitionsResult(AbstractUserContext context, string requestId);

        /// <summary>
        /// Unlike the definition Start calls, this takes a whole DatabaseData rather than a type, a
        /// connection string and an agent id.
        /// </summary>
        [OperationContract]
        string StartGetAllTableInfo(AbstractUserContext context, DatabaseData connectionInfo);
        [OperationContract]
        DBTableInfo[] GetGetAllTableInfoResult(AbstractUserContext context, string requestId);

        [OperationContract]
        string StartGetAllViewInfo(AbstractUserContext context, DatabaseData connectionInfo);
        [OperationContract]
        DBTableInfo[] GetGetAllViewInfoResult(AbstractUserContext context, string requestId);

        [OperationContract]
        string StartGetAllProcedureDefinitions(
            AbstractUserContext context,
            DataBaseTypeEnum type, 
            string connectionString, 
            string agentId,
            bool useCurrentDatabase,
            string flowId = null);
        [OperationContract]
        DatabaseStoredProcedureDefinition[] GetGetAllProcedureDefinitionsResult(AbstractUserContext context, string requestId);

        /// <summary>
        /// The ByConnection variant takes a DatabaseData where this one takes a databaseId.
        /// GetGetAllTableFieldsResult is the single result operation for both.
        /// </summary>
        [OperationContract]
        string StartGetAllTableFields(AbstractUserContext context, string tableName, string schemaName, string databaseId);
        [OperationContract]
        string StartGetAllTableFieldsByConnection(AbstractUserContext context, string tableName, string schemaName, DatabaseData connectionInfo);
        [OperationContract]
        ParameterDefinition[] GetGetAllTableFieldsResult(AbstractUserContext context, string requestId);

        [OperationContract]
        string StartGetAllKeyFieldNames(AbstractUserContext context, string tableName, string schemaName, string databaseId);
        [OperationContract]
        string StartGetAllKeyFieldNamesByConnection(AbstractUserContext context, string tableName, string schemaName, DatabaseData connectionInfo);
        [OperationContract]
        String[] GetGetAllKeyFieldNamesResult(AbstractUserContext context, string requestId);

        /// <summary>
        /// Returns the column name directly from a databaseId. StartGetIdentityColumn takes a
        /// DatabaseData instead, and GetIdentityColumnByRequest reads that result by requestId.
        /// </summary>
        [OperationContract]
        string GetIdentityColumn(AbstractUserContext context, string tableName, string schemaName, string databaseId);

        [OperationContract]
        string StartGetIdentityColumn(AbstractUserContext context, string tableName, string schemaName, DatabaseData connectionInfo);

        [OperationContract]
        string GetIdentityColumnByRequest(AbstractUserContext context, string requestId);

        /// <summary>
        /// Takes the same connection arguments as the Start calls, plus dbName. Here flowId has no
        /// default.
        /// </summary>
        [OperationContract]
        string CreateDatabaseData(AbstractUserContext context,
            DataBaseTypeEnum dbType, string connectionString,
            string dbName, string agentId, bool useCurrentDatabase, string flowId);

        [OperationContract]
        DatabaseData GetDataBaseData(AbstractUserContext context, string databaseId);

        [OperationContract]
        bool ExistsDatabaseByName(AbstractUserContext context, string databaseName);

        [OperationContract]
        string CheckDatabaseName(AbstractUserContext context, string databaseName);

        /// <summary>
        /// Keyed by DataBaseTypeEnum, so there is at most one name per database type. Like the two
        /// operations below, it takes no user context.
        /// </summary>
        [OperationContract]
        Dictionary<DataBaseTypeEnum, string> GetDatabaseTypeNames();

        [OperationContract]
        string[] GetConnectionStringTemplates(DataBaseTypeEnum type);

        /// <summary>
        /// Builds a connection string for the given type from name/value pairs.
        /// </summary>
        [OperationContract]
        string CreateConnectionString(DataBaseTypeEnum type, DataPair[] parameters);

        [OperationContract]
        IORMDatabaseInterface GetDriver(AbstractUserContext context, string databaseId);

        [OperationContract]
        string GetDynamicTypeName(AbstractUserContext context, string definitionId);

        /// <summary>
        /// A two-step lookup: a context id from a connection string, then a flow id from that
        /// context id, passed as the parameter named contectId.
        /// </summary>
        [OperationContract]
        string GetODBCMetadataFlowContextId(AbstractUserContext userContext, string connectionString);

        [OperationContract]
        string GetODBCMetadataFlowIdFromContextId(AbstractUserContext userContext, string contectId);
    }
}
