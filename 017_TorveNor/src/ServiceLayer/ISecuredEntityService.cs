/*
 * Generic WCF contract that reads and writes module rights of type MR for the calling user, for an
 * account or for a group, each call taking the user context; MR crosses the service boundary, so
 * it has to be serializable by WCF, and the open type parameter is fixed by whatever hosts the
 * contract.
 */
using System.ServiceModel;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer
{
    [ServiceContract]
    public interface ISecuredEntityService<MR>
    {
        [OperationContract]
        MR GetMyModuleRights(AbstractUserContext userContext);

        [OperationContract]
        MR GetAccountModuleRights(AbstractUserContext userContext, string accountID);

        [OperationContract]
        void SetAccountModuleRights(AbstractUserContext userContext, string accountID, MR moduleRights);

        [OperationContract]
        MR GetGroupModuleRights(AbstractUserContext userContext, string groupID);

        [OperationContract]
        void SetGroupModuleRights(AbstractUserContext userContext, string groupID, MR moduleRights);
    }
}
