/*
 * WCF contract for an entity picker: browsing root folders and subfolders, listing or searching
 * entities in a folder, fetching one entity, testing filters, and reading picker settings, plus
 * the recent and favorite lists. Most calls take EntityTypeInfo[] to limit the types and string[]
 * filter names to narrow the results. IsNeedToPickBlindly and GetBlindPickEntityHeader form a
 * separate pair for the blind-pick case.
 */
using System.ServiceModel;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Flow.Service;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Services
{
    [ServiceContract]
    public interface IEntityPickerService : IAuthenticatedService
    {
        /// <summary>
        /// Entity is created and attached to the ElementId in the MappingContext. Then we update the mappingcontext for the template
        /// </summary>
        [OperationContract]
        void AttachEntityToProject(AbstractUserContext userContext, MappingContext mappingContext, string elementId);

        /// <summary>
        /// loadIcon defaults to false, and C# compiles optional-parameter defaults into the caller,
        /// so a caller using this interface that leaves it out sends false.
        /// </summary>
        [OperationContract]
        EntityPickerItem[] SearchEntitiesWithFilters(AbstractUserContext userContext, EntityTypeInfo[] types, string folderId, string textToSearch, string[] filterNames, bool loadIcon = false);

        [OperationContract]
        EntityPickerItem GetEntityWithFilters(AbstractUserContext userContext, string entityId, string[] filterNames, bool loadIcon = false);

        [OperationContract]
        EntityPickerItem[] GetEntitiesWithFilters(AbstractUserContext userContext, EntityTypeInfo[] types, string folderId, string[] filterNames, bool loadIcon = false);

        [OperationContract]
        EntityPickerFolder[] GetRootFoldersWithFilters(AbstractUserContext userContext, EntityTypeInfo[] types, string[] filterNames, bool loadIcon = false);

        [OperationContract]
        EntityPickerFolder[] GetSubFoldersWithFilters(AbstractUserContext userContext, EntityTypeInfo[] types, string folderId, string[] filterNames, bool loadIcon = false);

        /// <summary>
        /// Returns a single bool for one entity checked against the named filters, not a filtered
        /// list like the methods above.
        /// </summary>
        [OperationContract]
        bool FilterEntity(AbstractUserContext userContext, string entityId, string[] filterNames);

        /// <summary>
        /// Unlike the other lookups, GetBlindPickEntityHeader below takes a name instead of an
        /// entity id or folder id.
        /// </summary>
        [OperationContract]
        bool IsNeedToPickBlindly(AbstractUserContext userContext, EntityTypeInfo[] types, string folderId);

        [OperationContract]
        EntityPickerItem GetBlindPickEntityHeader(AbstractUserContext userContext, EntityTypeInfo[] types, string[] filters, string name);

        [OperationContract]
        EntityPickerSettings GetEntityPickerSettingsForType(AbstractUserContext userContext, string typeName);

        [OperationContract]
        DecisionsTypePickerSettings GetDecisionsTypePickerSettings(AbstractUserContext userContext, string[] filterNames);

        [OperationContract]
        ElementRegistrationPickerSettings GetElementRegistrationPickerSettings(AbstractUserContext userContext, ElementType[] elementTypes, string subElementType, bool includeEmptySubElementType, string behaviorTypeName);

        /// <summary>
        /// Takes loadedCount and loadCount as plain integers and returns an EnitytPickerItemsResult
        /// instead of an array.
        /// </summary>
        [OperationContract]
        EnitytPickerItemsResult GetEntitiesInModuleForRegistration(AbstractUserContext userContext, string forRegistrationId, string[] filterNames, int loadedCount, int loadCount);

        /// <summary>
        /// Adds loadThumbnail as a required flag next to the optional loadIcon, while
        /// GetMyFavoriteEntities below takes only loadIcon.
        /// </summary>
        [OperationContract]
        EntityPickerItem[] GetMyRecentPickedEntities(AbstractUserContext userContext, EntityTypeInfo[] types, string[] filterNames, bool loadThumbnail, bool loadIcon = false);

        [OperationContract]
        EntityPickerItem[] GetMyFavoriteEntities(AbstractUserContext userContext, EntityTypeInfo[] types, string[] filterNames, bool loadIcon = false);

        [OperationContract]
        EntityPickerFolder GetEntityPickerFolderById(AbstractUserContext userContext, string folderId, bool loadIcon = false);

    }
}
