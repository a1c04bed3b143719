/*
 * A WCF contract for table relationship definitions, built on the shared entity and activation
 * contracts. It offers a name check within a folder and a list per database id.
 */
using TorveNor.ServiceLayer.Utilities;
using System;
using System.ServiceModel;
using TorveNor.ServiceLayer.Services.DatabaseIntegration.IntegrationDefinitions;

namespace TorveNor.ServiceLayer.Services.DatabaseIntegration.DefinitionServices
{
    [ServiceContract]
    public interface ITableRelationshipService: IBaseEntityService<TableRelationshipDefinition>, IBaseEntityActivationService
    {
        [OperationContract]
        bool ExistsRelationship(AbstractUserContext context, String folderId, String name);
        [OperationContract]
        TableRelationshipDefinition[] GetRelationships(AbstractUserContext context, string databaseId);
    }
}
