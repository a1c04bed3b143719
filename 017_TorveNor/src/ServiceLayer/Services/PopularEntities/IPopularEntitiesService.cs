using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Utilities;
using System.ServiceModel;

namespace TorveNor.ServiceLayer.Services.PopularEntities
{
    /// <summary>
    /// Tracks entities the user uses often, keyed by entity id and entity type name.
    /// </summary>
    [ServiceContract(Namespace = ServiceLayerServicesCommon.DecisionsNamespace)]
    public interface IPopularEntitiesService : IAuthenticatedService, TorveNor.ServiceLayer.Utilities.IInitializableService
    {
        /// <summary>
        /// Add to popular entities
        /// </summary>
        /// <param name="userContext">user context</param>
        /// <param name="entiyId">entity id</param>
        /// <param name="entityType">entity type</param>
        [OperationContract]
        void AddToPopularEntities(TorveNor.ServiceLayer.Utilities.AbstractUserContext userContext, string entiyId, string entityType);
        /// <summary>
        /// Get popular entities by type
        /// </summary>
        /// <param name="userContext">user context</param>
        /// <param name="entityType">entity type</param>
        /// <param name="folderId">folder id</param>
        /// <returns>entity header data</returns>
        [OperationContract]
        TorveNor.Data.ORMapper.EntityHeaderData[] GetPopularEntitiesByType(TorveNor.ServiceLayer.Utilities.AbstractUserContext userContext, string entityType, string folderId);
    }
}
