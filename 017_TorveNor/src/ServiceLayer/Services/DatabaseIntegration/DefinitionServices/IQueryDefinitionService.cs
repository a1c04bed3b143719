/*
 * A WCF contract for saved query definitions and for running SQL against a connection. Six run
 * kinds each come in three forms: a Sync operation that returns the result, a Start operation that
 * returns a string, and a Get...Result operation that takes a requestId string. Every run call
 * takes the database type, connection string, agent id and database folder id rather than a stored
 * definition. A QueryPreview can be saved with a definition, and a string context id can be
 * executed for a preview.
 */
using System;
using System.ServiceModel;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Data.ORMapper;
using TorveNor.Data.DataTypes;
using TorveNor.Data.ORMapper.DatabaseDrivers;
using System.Drawing.Design;
using TorveNor.Utilities;
using TorveNor.ServiceLayer.Actions;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.DatabaseIntegration.IntegrationDefinitions;

namespace TorveNor.ServiceLayer.Services.DatabaseIntegration.DefinitionServices
{
    [ServiceContract]
    public interface IQueryDefinitionService : IBaseEntityService<DatabaseQueryDefinition>, IBaseEntityActivationService, IAsyncService
    {
        [OperationContract]
        DatabaseQueryDefinition[] GetQueries(AbstractUserContext context, string databaseId);

        /// <summary>
        /// Adds under a folderId, while GetQueries lists by databaseId. A QueryPreview is sent
        /// along with the definition, and UpdateQuery does the same.
        /// </summary>
        [OperationContract]
        void AddQuery(AbstractUserContext context, string folderId, DatabaseQueryDefinition query, QueryPreview preview);


        [OperationContract]
        void UpdateQuery(AbstractUserContext context, DatabaseQueryDefinition query, QueryPreview preview);

        /// <summary>
        /// The query, count and results runs take raw SQL text plus DataPair parameters. The
        /// statement runs further down take typed statement objects instead.
        /// </summary>
        [OperationContract]
        long RunQuerySync(AbstractUserContext context, 
            DataBaseTypeEnum type, string connectionString, 
            String query, DataPair[] parameters, 
            string agentId, string databaseFolderId);

        [OperationContract]
        string StartRunQuery(AbstractUserContext context, 
            DataBaseTypeEnum type, string connectionString, 
            String query,
            DataPair[] parameters,
            string agentId, string databaseFolderId);

        [OperationContract]
        long GetRunQueryResult(AbstractUserContext context, string requestId);

        [OperationContract]
        long RunQueryForCountSync(AbstractUserContext context, 
            DataBaseTypeEnum type, string connectionString, 
            String query, DataPair[] parameters, 
            string agentId, string databaseFolderId);
        [OperationContract]
        string StartRunQueryForCount(AbstractUserContext context, 
            DataBaseTypeEnum type, string connectionString, 
            String query, DataPair[] parameters,
            string agentId, string databaseFolderId);
        [OperationContract]
        long GetRunQueryForCountResult(AbstractUserContext context, string requestId);

        /// <summary>
        /// limit is a nullable int here, but a double in ExecuteQueryByContextId.
        /// </summary>
        [OperationContract]
        QueryPreview RunQueryForResultsSync(AbstractUserContext context, 
            DataBaseTypeEnum type, string connectionString, 
            String query, DataPair[] parameters, 
            int? limit, string agentId, string databaseFolderId);
        [OperationContract]
        string StartRunQueryForResults(AbstractUserContext context, 
            DataBaseTypeEnum type, string connectionString, 
            String query, DataPair[] parameters, 
            int? limit, string agentId, string databaseFolderId);
        /// <summary>
        /// Each Get...Result member takes only the requestId. The connection details and SQL are
        /// given once, to the matching Start call.
        /// </summary>
        [OperationContract]
        QueryPreview GetRunQueryForResultsResult(AbstractUserContext context, string requestId);

        [OperationContract]
        long RunNoReturnSqlStatementSync(AbstractUserContext context, 
            DataBaseTypeEnum type, string connectionString, NoReturnSqlStatement statement, 
            string agentId, string databaseFolderId);
        [OperationContract]
        string StartRunNoReturnSqlStatement(AbstractUserContext context, 
            DataBaseTypeEnum type, string connectionString, NoReturnSqlStatement statement, 
            string agentId, string databaseFolderId);
        [OperationContract]
        long GetRunNoReturnSqlStatementResult(AbstractUserContext context, string requestId);

        [OperationContract]
        QueryPreview RunReturnSetSQLStatementSync(AbstractUserContext context, 
            DataBaseTypeEnum type, string connectionString, ReturnSetSQLStatement statement, 
            string agentId, string databaseFolderId);
        [OperationContract]
        string StartRunReturnSetSQLStatement(
            AbstractUserContext context, 
            DataBaseTypeEnum type, string connectionString, ReturnSetSQLStatement statement, 
            string agentId, string databaseFolderId);
        [OperationContract]
        QueryPreview GetRunReturnSetSQLStatementResult(AbstractUserContext context, string requestId);

        /// <summary>
        /// Takes a ReturnSetSQLStatement, the same statement type as the return-set run, but
        /// returns a long.
        /// </summary>
        [OperationContract]
        long RunReturnCountSQLStatementSync(AbstractUserContext context, 
            DataBaseTypeEnum type, string connectionString, ReturnSetSQLStatement statement, 
            string agentId, string databaseFolderId);
        [OperationContract]
        string StartRunReturnCountSQLStatement(AbstractUserContext context, 
            DataBaseTypeEnum type, string connectionString, ReturnSetSQLStatement statement, 
            string agentId, string databaseFolderId);
        [OperationContract]
        long GetRunReturnCountSQLStatementResult(AbstractUserContext context, string requestId);

        /// <summary>
        /// Synchronous only: there is no Start or Get...Result form. It takes an insert
        /// NoReturnSqlStatement and a separate SqlStatementCommand and returns a long.
        /// </summary>
        [OperationContract]
        long RunInsertAndGetLastId(AbstractUserContext context, DataBaseTypeEnum dbType, string connectionString, NoReturnSqlStatement insertStatement, SqlStatementCommand getLastId, string agentId, string databaseFolderId);

        [OperationContract]
        string GetPrefixVariable(AbstractUserContext context, String databaseId);

        [OperationContract]
        QueryResultsForPreview ExecuteQueryByContextId(AbstractUserContext context, string contextId, double limit);

        /// <summary>
        /// Returns a string context id for a database id; ExecuteQueryByContextId takes a contextId
        /// string.
        /// </summary>
        [OperationContract]
        String GetQueryContextId(AbstractUserContext context, string databaseId);

    }
}
