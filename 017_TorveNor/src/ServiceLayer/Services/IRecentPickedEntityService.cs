/*
 * WCF contract for recording the entities an account has picked and reading them back as
 * EntityHeaderData arrays. Adds and reads exist for the current user context, for a given account
 * ID, and for a named list. Reads are narrowed by entity types and filter names, and in the
 * Limited variants also by a count.
 */
using System.ServiceModel;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Services
{
    /// <summary>
    /// ServiceKnownType lets WCF's data contract serializer accept RecentPickedEntityServiceEvent
    /// where a message declares a base type.
    /// </summary>
    [ServiceContract]	
	[ServiceKnownType(typeof(RecentPickedEntityServiceEvent))]
	public interface IRecentPickedEntityService : IAuthenticatedService	
    {        
        [OperationContract]
        void AddMyRecentPickedEntity(AbstractUserContext userContext, string entityId);

        [OperationContract]
        void AddRecentPickedEntity(AbstractUserContext userContext, string entityId, string accountId);

        [OperationContract]
        void AddRecentPickedEntityForList(AbstractUserContext userContext, string entityId, string accountId, string listName);

        [OperationContract]
        EntityHeaderData[] GetMyRecentPickedEntities(AbstractUserContext userContext, EntityTypeInfo[] types, string[] filterNames);

        /// <summary>
        /// Same inputs as GetMyRecentPickedEntities plus an int limit; the contract sets no range
        /// for it.
        /// </summary>
        [OperationContract]
        EntityHeaderData[] GetMyRecentPickedEntitiesLimited(AbstractUserContext userContext, EntityTypeInfo[] types, string[] filterNames, int limit);

        [OperationContract]
        EntityHeaderData[] GetRecentPickedEntitiesForAccount(AbstractUserContext userContext, string accountId, EntityTypeInfo[] types, string[] filterNames);

        [OperationContract]
        EntityHeaderData[] GetMyRecentPickedEntitiesForList(AbstractUserContext userContext, EntityTypeInfo[] types, string[] filterNames, string listName);

        [OperationContract]
        EntityHeaderData[] GetMyRecentPickedEntitiesLimitedForList(AbstractUserContext userContext, EntityTypeInfo[] types, string[] filterNames, int limit, string listName);

        [OperationContract]
        EntityHeaderData[] GetRecentPickedEntitiesForAccountForList(AbstractUserContext userContext, string accountId, EntityTypeInfo[] types, string[] filterNames, string listName);
    }

}
