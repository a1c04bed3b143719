/*
 * A WCF contract for view definitions under a database id, parallel to the table definition
 * contract.
 */
using System;
using System.ServiceModel;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Services.Folder;

namespace TorveNor.ServiceLayer.Services.DatabaseIntegration.DefinitionServices
{
    [ServiceContract]
    public interface IDatabaseViewDefinitionService : IBaseEntityService<DatabaseViewDefinition>, IBaseEntityActivationService
    {
        [OperationContract]
        DatabaseViewDefinition[] GetViews(AbstractUserContext context, string databaseId);
        [OperationContract]
        void AddView(AbstractUserContext context, String databaseId, DatabaseViewDefinition view);
        [OperationContract]
        void UpdateView(AbstractUserContext context, DatabaseViewDefinition view);

        /// <summary>
        /// The view id parameter keeps the name tableId.
        /// </summary>
        [OperationContract]
        bool DoesDBViewExist(AbstractUserContext context, String databaseId, String tableId);
        /// <summary>
        /// Matches by view name, connection name and definition id, where DoesDBViewExist uses
        /// database and view ids.
        /// </summary>
        [OperationContract]
        bool DoesViewExist(AbstractUserContext context, String viewName, String connectionName, String definitionId);
    }
}
