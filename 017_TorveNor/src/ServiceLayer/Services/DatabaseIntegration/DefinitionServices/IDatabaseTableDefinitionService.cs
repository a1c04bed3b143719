/*
 * A WCF contract for table definitions grouped under a database id, built on the shared entity and
 * activation contracts.
 */
using System;
using System.ServiceModel;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Services.Folder;

namespace TorveNor.ServiceLayer.Services.DatabaseIntegration.DefinitionServices
{
    [ServiceContract]
    public interface IDatabaseTableDefinitionService : IBaseEntityService<DatabaseTableDefinition>, IBaseEntityActivationService
    {
        [OperationContract]
        DatabaseTableDefinition[] GetTables(AbstractUserContext context, string databaseId);
        [OperationContract]
        void AddTable(AbstractUserContext context, String databaseId, DatabaseTableDefinition table);
        /// <summary>
        /// Takes no databaseId, unlike AddTable.
        /// </summary>
        [OperationContract]
        void UpdateTable(AbstractUserContext context, DatabaseTableDefinition table);

        [OperationContract]
        bool DoesDBTableExist(AbstractUserContext context, String databaseId, String tableId);

        /// <summary>
        /// Identifies the table by its name, a connection name and a definition id, rather than by
        /// the database and table ids that DoesDBTableExist uses.
        /// </summary>
        [OperationContract]
        bool DoesTableExist(AbstractUserContext context, String tableName, String connectionName, String definitionId);
    }
}
