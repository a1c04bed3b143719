/*
 * WCF contract for setting a FavoriteType on an item, with one method for each kind of target: a
 * flow step within a flow session, a folder, an entity, or any reference described by a
 * FavoriteReferenceType.
 */
using System.ServiceModel;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Services
{
    [ServiceContract]	
	public interface IFavoriteService : IAuthenticatedService
    {

        [OperationContract]
        void SetFlowStepFavorite(AbstractUserContext userContext, string flowSessionId, string referenceId,
            FavoriteType favoriteType);

        [OperationContract]
        void SetFolderFavorite(AbstractUserContext userContext, string folderId, FavoriteType favoriteType);

        [OperationContract]
        void SetFavoriteByReferenceType(AbstractUserContext userContext, string referenceId, FavoriteReferenceType favoriteReferenceType, FavoriteType favoriteType);

        [OperationContract]
        void SetEntityFavorite(AbstractUserContext userContext, string entityId, FavoriteType favoriteType);
    }

    /// <summary>
    /// Members have no explicit values, so they are numbered from 0 in order: Folder is 0, None is
    /// 11 and Subelement is 12. Inserting a member shifts every number after it.
    /// </summary>
    public enum FavoriteReferenceType
    {
        Folder,
        Action,
        DataSource,
        Step,
        RuleStep,
        FormControl,
        PageControl,
        Entity,
        Report,
        NewRegistrationTemplate,
        Element,
        None,
        Subelement
    }
}
