/*
 * Declares one WCF contract and two plain provider interfaces. IEntityDetailsService returns
 * details, validation issues, properties as DataPair entries, and a DTO for an entity, each
 * addressed by an entity id plus a type name string. The provider interfaces carry no
 * ServiceContract and their methods take no arguments.
 */
using System.ServiceModel;
using TorveNor.Data.DataTypes;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.Design.Flow.CoreSteps;
using System.Security.Principal;
using TorveNor.Utilities.Extensions;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.Flow;
using TorveNor.ServiceLayer.Services.Folder;
using System.Security.Claims;
using TorveNor.ServiceLayer.Services.Document;
using TorveNor.ServiceLayer.Services.Image;

namespace TorveNor.ServiceLayer.Services.EntityDetails
{
    [ServiceContract]
    public interface IEntityDetailsService
    {
        [OperationContract]
        PlatformEntityDetails GetDetailsForEntity(AbstractUserContext userContext, string entityId, string typeName);

        [OperationContract]
        ValidationIssue[] GetValidationIssuesForEntity(AbstractUserContext userContext, string entityId, string typeName);

        [OperationContract]
        DataPair[] GetEntityProperties(AbstractUserContext userContext, string entityId, string typeName);

        [OperationContract]
        EntityDetailsDto GetEntityDetailsDto(AbstractUserContext userContext, string entityId, string typeName);

    }

    /// <summary>
    /// Its GetDetails returns the same PlatformEntityDetails type that GetDetailsForEntity returns.
    /// </summary>
    public interface IPlatformEntityDetailsProvider
    {
        PlatformEntityDetails GetDetails();
    }

    public interface IPlatformEntityDetailsViewProvider
    {
        EntityDetailsViewData GetViewData();
    }
}
