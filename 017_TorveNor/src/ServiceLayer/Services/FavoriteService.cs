/*
 * Records favorites. Each public method checks its arguments, looks up the referenced element,
 * folder or entity to get its display name, fills a FavoriteReturn and hands it to
 * FavoritesManager.SetFavorite. The four methods differ only in how they look the target up and in
 * which reference type and reference id type they set. The class is registered as the
 * IFavoriteService implementation and is reached through Instance.
 */
using System;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.Utilities;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Services
{
    [AutoRegisterService("FavoriteService", typeof(IFavoriteService))]
    [RegisterUser]
    public class FavoriteService : AuthenticatedService, IFavoriteService
    {
        private readonly Log log = new Log(typeof(FavoriteService));

        /// <summary>
        /// Returns the service held by ServicesHolder, passing a factory that builds a new
        /// FavoriteService when one is needed.
        /// </summary>
        public static IFavoriteService Instance
        {
            get
            {
                return ServicesHolder.GetService<IFavoriteService>(() => new FavoriteService());
            }
        }

        /// <summary>
        /// The caller picks the reference type, while ReferenceIdType, OrderNum and ShowOnMobile
        /// stay at their defaults (null, 0, false). Fetch is called with both flags false, and its
        /// EntityName becomes the favorite's name.
        /// </summary>
        public void SetFavoriteByReferenceType(AbstractUserContext userContext, string referenceId, FavoriteReferenceType favoriteReferenceType, FavoriteType favoriteType)
        {
            referenceId.AssertArgument(nameof(referenceId));
            favoriteType.AssertArgument(nameof(favoriteType));
            ElementRegistration elementRegistration = ElementRegistrationUtils.Fetch(referenceId, false, false);

            FavoritesManager.SetFavorite(
                new FavoriteReturn()
                {
                    ReferenceId = referenceId,
                    Name = elementRegistration.EntityName,
                    FavoriteType = favoriteType,
                    TypeOfFavorite = favoriteReferenceType
                }
            );
        }

        public void SetFlowStepFavorite(AbstractUserContext userContext, string flowSessionId, string referenceId, FavoriteType favoriteType)
        {
            referenceId.AssertArgument(nameof(referenceId));
            flowSessionId.AssertArgument(nameof(flowSessionId));
            favoriteType.AssertArgument(nameof(favoriteType));
            // The flow is loaded from the editing session only so that
            // GetReferenceIdTypeForFlowStep can derive the reference id type from the step's
            // registration and its flow.
            Design.Flow.Flow flow = Design.Flow.Service.BaseEditService<Design.Flow.Flow, Design.Flow.FlowStep>.GetFlowFromSession(flowSessionId, true);
            ElementRegistration elementRegistration = ElementRegistrationUtils.Fetch(referenceId, false, false);

            FavoritesManager.SetFavorite(
                new FavoriteReturn()
                {
                    ReferenceId = referenceId,
                    Name = elementRegistration.EntityName,
                    FavoriteType = favoriteType,
                    TypeOfFavorite = FavoriteReferenceType.Step,
                    ReferenceIdType = FavoritesManager.GetReferenceIdTypeForFlowStep(elementRegistration, flow)
                }
            );
        }

        public void SetFolderFavorite(AbstractUserContext userContext, string folderId, FavoriteType favoriteType)
        {
            folderId.AssertArgument("folderId");
            favoriteType.AssertArgument(nameof(favoriteType));
            Folder.Folder folder = FolderUtilities.Fetch(folderId, false, false);
            // When the folder has a non-empty EntityFolderID, the subfolder cache for that id is
            // cleared before the favorite is stored.
            if (!String.IsNullOrEmpty(folder.EntityFolderID))
            {
                FolderService.ClearSubFoldersCache(folder.EntityFolderID);
            }
            FavoritesManager.SetFavorite(
                new FavoriteReturn()
                {
                    ReferenceId = folderId,
                    Name = folder.EntityName,
                    FavoriteType = favoriteType,
                    TypeOfFavorite = FavoriteReferenceType.Folder
                }
            );
        }

        public void SetEntityFavorite(AbstractUserContext userContext, string entityId, FavoriteType favoriteType)
        {
            entityId.AssertArgument("entityId");
            favoriteType.AssertArgument(nameof(favoriteType));
            // Unlike the other setters, the lookup here goes through FolderService and uses
            // userContext. The returned header supplies both the name and the reference id type.
            Data.ORMapper.EntityHeaderData entityHeaderData = FolderService.Instance.GetEntityByID(userContext, entityId);
            string referenceIdType = FavoritesManager.GetReferenceIdTypeForEntity(entityHeaderData);
            FavoritesManager.SetFavorite(
                new FavoriteReturn()
                {
                    ReferenceId = entityId,
                    Name = entityHeaderData.EntityName,
                    FavoriteType = favoriteType,
                    TypeOfFavorite = FavoriteReferenceType.Entity,
                    ReferenceIdType = referenceIdType
                }
            );
        }
    }
}
