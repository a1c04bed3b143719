using TorveNor.ServiceLayer.Utilities;
using System;
using System.Linq;
using System.ServiceModel;
using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Services.Relations
{
    /// <summary>
    /// Relation definitions and the relations created from them, for accounts and groups; the known
    /// types let Relation and ViewRelationsAction cross the wire as declared.
    /// </summary>
    [ServiceContract(Namespace = ServiceLayerServicesCommon.DecisionsNamespace)]
    [ServiceKnownType(typeof(Relation))]
    [ServiceKnownType(typeof(Relations.ViewRelationsAction))]
    public interface IRelationService : IBaseEntityService<RelationInfo>, IBaseEntityActivationService, IAuthenticatedService, IInitializableService
    {
        /// <summary>
        /// desiredCount limits how many results the search asks for.
        /// </summary>
        [OperationContract]
        RelationSearchReturn SearchRelations(AbstractUserContext userContext, string searchText, int desiredCount);

        //Single RelationInfo object, -not- single relation for an account.
        [OperationContract]
        RelationInfo GetRelationByName(AbstractUserContext userContext, string relationName);

        /// <param name="includeFromGroups">Should only find 'direct' relations, or also include relations through the groups you are a part of</param>
        [OperationContract]
        Relation[] GetRelationsForAccount(AbstractUserContext userContext, string accountId, bool includeFromGroups);

        /// <summary>
        /// Returns only the relations made directly to the given group.
        /// </summary>
        [OperationContract]
        Relation[] GetRelationsForGroup(AbstractUserContext userContext, string groupId);

        /// <param name="relationInfoId">all reltions created from relations infos</param>
        [OperationContract]
        Relation[] GetRelationsByRelationInfoId(AbstractUserContext userContext, string relationInfoId);
    }

    /// <summary>
    /// Different ways to specify a Relation-- there might be a better, more descriptive term for this called "Path", but it's too late now. 
    /// This is also open to being used as a "query type" enum to find out if you are relating to a "group" or an "account", etc.
    /// </summary>
    [DataContract(Namespace = ServiceLayerServicesCommon.DecisionsContractNamespace)]
    public enum RelationType
    {
        /// <summary>
        /// To group values
        /// </summary>
        [EnumMember]
        [System.ComponentModel.Description("To a Group")]
        ToGroup = 0,
        /// <summary>
        /// To account value
        /// </summary>
        [EnumMember]
        [System.ComponentModel.Description("To an Account")]
        ToAccount
    }

    /// <summary>
    /// Says which id a relations view is opened for; numbering starts at 1, so the default value 0
    /// matches no member.
    /// </summary>
    [DataContract(Namespace = ServiceLayerServicesCommon.DecisionsContractNamespace)]
    public enum ViewRelationsActionSourceType
    {
        /// <summary>
        /// "1" - id of the Relation we are viewing, no need to specify sourceId 
        /// </summary>
        [EnumMember]
        Account = 1,
        /// <summary>
        /// "2" - specify group id as SourceId
        /// </summary>
        [EnumMember]
        Group,
        /// <summary>
        /// "3" - id of the Relation we are viewing, no need to specify sourceId 
        /// </summary>
        [EnumMember]
        Relation,
    }
}
