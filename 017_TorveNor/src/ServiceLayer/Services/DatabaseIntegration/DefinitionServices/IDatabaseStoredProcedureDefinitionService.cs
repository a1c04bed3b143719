/*
 * A WCF contract for stored procedure definitions kept under a database id. It adds the async
 * service contract to the shared entity and activation contracts.
 */
using System;
using System.ServiceModel;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Services.Folder;

namespace TorveNor.ServiceLayer.Services.DatabaseIntegration.DefinitionServices
{
    [ServiceContract]
    public interface IDatabaseStoredProcedureDefinitionService : IBaseEntityService<DatabaseStoredProcedureDefinition>, IBaseEntityActivationService, IAsyncService
    {
        [OperationContract]
        void AddProcedure(AbstractUserContext context, String databaseId, DatabaseStoredProcedureDefinition procedure);
        [OperationContract]
        void EditProcedure(AbstractUserContext context, String databaseId, DatabaseStoredProcedureDefinition procedure);
        [OperationContract]
        DatabaseStoredProcedureDefinition[] GetProcedures(AbstractUserContext context, String databaseId);
        /// <summary>
        /// Deletes by an array of ids in one call; the parameter is named Ids.
        /// </summary>
        [OperationContract]
        void DeleteProcedures(AbstractUserContext context, String databaseId, String[] Ids);

        [OperationContract]
        bool DoesDBProcedureExist(AbstractUserContext context, String databaseId, String procedureId);

        /// <summary>
        /// Checks by name with an excludedDefinitionId, whereas DoesDBProcedureExist takes a
        /// procedure id.
        /// </summary>
        [OperationContract]
        bool ExistsProcedure(AbstractUserContext context, String databaseId, String name, String excludedDefinitionId);
    }
}
