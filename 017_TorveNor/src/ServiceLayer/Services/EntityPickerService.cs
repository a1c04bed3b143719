/*
 * Serves the entity picker: it builds picker settings for a type, for user-defined types and for
 * element registrations, and returns picker items, folders, recent and favorite entities by
 * delegating to folder, search and ORM helpers, then wrapping each EntityHeaderData or folder in
 * an EntityPickerItem or EntityPickerFolder. Filter names from callers are applied through
 * EntitySearchHelper, either to fetched header arrays or by entity id. Types listed in
 * blindPickingTypes can be looked up by exact entity name, and IsNeedToPickBlindly reports when
 * that applies because the user lacks view permission on the folder. One static ORM for
 * EntityHeaderData is shared by instances and the static overload.
 */
using System;
using System.Collections.Generic;
using TorveNor.Utilities;
using System.Linq;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Design.DataStructure;
using TorveNor.ServiceLayer.Services.Assignments;
using TorveNor.Design;
using TorveNor.Design.Flow.Service;
using TorveNor.ServiceLayer.Services.ImportExport;
using TorveNor.ServiceLayer.Services.SearchFilters;

namespace TorveNor.ServiceLayer.Services
{
    [AutoRegisterService("EntityPickerService", typeof(IEntityPickerService))]
    [RegisterUser]
    public class EntityPickerService : AuthenticatedService, IEntityPickerService
    {
        private readonly Log log = new Log(typeof(EntityPickerService));
        /// <summary>
        /// Full names of Account, Group and AssignmentRoleType; IsBlindlyPickingType matches the
        /// single requested type against this list by exact string.
        /// </summary>
        private readonly string[] blindPickingTypes = new string[] { typeof(Account).FullName, typeof(Group).FullName, typeof(AssignmentRoleType).FullName };

        /// <summary>
        /// Returns the service held by ServicesHolder, passing a factory that creates a new
        /// EntityPickerService when the holder needs one.
        /// </summary>
        public static IEntityPickerService Instance
        {
            get
            {
                return ServicesHolder.GetService<IEntityPickerService>(() => new EntityPickerService());
            }
        }

        /// <summary>
        /// Does nothing when no mapping context is given; otherwise the created entity id is
        /// attached to that context's project.
        /// </summary>
        public void AttachEntityToProject(AbstractUserContext userContext, Design.Flow.Service.MappingContext mappingContext, string createdEntityId)
        {
            if (mappingContext != null)
                mappingContext.AttachToProject(createdEntityId);
        }

        /// <summary>
        /// Starts from the registry's default settings for the type name and always overwrites
        /// Types with that single name. Only when the default leaves RootFolderId null or empty is
        /// the type resolved, and if it carries RestrictEntityFolderAttribute, directly or
        /// inherited since inherit is true, that attribute's FolderID becomes the root folder.
        /// </summary>
        public EntityPickerSettings GetEntityPickerSettingsForType(AbstractUserContext userContext, string typeName)
        {
            EntityPickerSettings settings = EntityPickerSettingsRegistry.GetDefault(typeName);
            settings.Types = new EntityTypeInfo[] { new EntityTypeInfo { EntityTypeName = typeName } };
            if (string.IsNullOrEmpty(settings.RootFolderId))
            {
                // A type that cannot be found leaves RootFolderId as the registry default.
                Type targetType = TypeUtilities.FindTypeByFullName(typeName, true);
                if (targetType != null)
                {
                    object[] attrs = targetType.GetCustomAttributes(typeof(RestrictEntityFolderAttribute), true);
                    if (ArrayUtilities.IsNotEmpty(attrs))
                    {
                        // Only the first matching attribute is used.
                        RestrictEntityFolderAttribute attr = attrs[0] as RestrictEntityFolderAttribute;
                        if (attr != null)
                            settings.RootFolderId = attr.FolderID;
                    }
                }
            }
            return settings;
        }

        /// <summary>
        /// Type nodes come from the user-defined types picker info, kept only for type names that
        /// currently have visible entities. When filterNames contains the full name of
        /// BaseORMEntityTypesFilter, both the pickable types and these nodes are narrowed to those
        /// DataStructureService reports as database-storable; other filter names, or none, give the
        /// unnarrowed lists.
        /// </summary>
        public DecisionsTypePickerSettings GetDecisionsTypePickerSettings(AbstractUserContext userContext, string[] filterNames)
        {
            // Materialized into an array once, because the Where below calls Contains on it for
            // every candidate type.
            string[] typesWithEntities = EntityPickerHelper.GetTypeNamesOfVisibleEntities().ToArray();
            // The query is lazy and only runs when one of the returns below calls ToArray on it.
            IEnumerable<KeyValuePair<string, string>> typeNodes = Constants.USER_DEFINED_TYPES_PICKER_INFO.Where(t => typesWithEntities.Contains(t.Key));

            if (ArrayUtilities.IsNotEmpty(filterNames))
            {
                if (filterNames.Any(f => string.Equals(f, typeof(BaseORMEntityTypesFilter).FullName)))
                {
                    return new DecisionsTypePickerSettings
                    {
                        Types = Constants.ALL_PICKABLE_TYPES.Where(p => DataStructureService.IsDatabaseStorableDataStructure(p.EntityTypeName)).ToArray(),
                        TypeNodesInfo = typeNodes
                                                .Where(kp => DataStructureService.IsDatabaseStorableDataStructure(kp.Key))
                                                .Select(p => new DataPair(p.Key, p.Value))
                                                .ToArray()
                    };
                }
            }

            return new DecisionsTypePickerSettings
            {
                Types = Constants.ALL_PICKABLE_TYPES,
                TypeNodesInfo = typeNodes.Select(pair => new DataPair(pair.Key, pair.Value)).ToArray(),
            };
        }

        /// <summary>
        /// Only forwards the arguments; the returned settings derive their Types and FilterNames
        /// from them when read.
        /// </summary>
        public ElementRegistrationPickerSettings GetElementRegistrationPickerSettings(AbstractUserContext userContext, ElementType[] elementTypes, string subElementType, bool includeEmptySubElementType, string behaviorTypeName)
        {
            return new ElementRegistrationPickerSettings(elementTypes, subElementType, includeEmptySubElementType, behaviorTypeName);
        }

        public EntityPickerItem[] GetMyRecentPickedEntities(AbstractUserContext userContext, EntityTypeInfo[] types, string[] filterNames, bool loadThumbnail, bool loadIcon = false)
        {
            // Filtering by types and filter names is done by RecentPickedEntityService; here each
            // result is only wrapped, honoring the thumbnail and icon flags.
            return RecentPickedEntityService.Instance.GetMyRecentPickedEntities(userContext, types, filterNames)
                    .Select(e => new EntityPickerItem(e, loadThumbnail, loadIcon)).ToArray();
        }
        public EntityPickerItem[] SearchEntitiesWithFilters(AbstractUserContext userContext, EntityTypeInfo[] types, string folderId, string textToSearch, string[] filterNames, bool loadIcon = false)
        {
            // Searches the folder together with all its subfolders for the text; thumbnails are
            // never loaded here.
            return EntityPickerHelper.SearchEntitiesWithFilters(types, folderId, textToSearch, filterNames, FolderSearchType.FolderAndSubFolders)
                .Select(e => new EntityPickerItem(e, false, loadIcon)).ToArray();
        }

        /// <summary>
        /// Search entities with filter for the current user.
        /// </summary>
        public EntityPickerItem[] GetEntitiesWithFilters(AbstractUserContext userContext, EntityTypeInfo[] types, string folderId, string[] filterNames, bool loadIcon = false)
        {
            // Delegates to the static overload, which takes the current user from
            // UserContextHolder rather than from userContext.
            return GetEntitiesWithFilters(types, folderId, filterNames)
                .Select(e => new EntityPickerItem(e, false, loadIcon)).ToArray();
        }

        /// <summary>
        /// Search entities with filter for the current user.
        /// </summary>
        public static EntityHeaderData[] GetEntitiesWithFilters(EntityTypeInfo[] types, string folderId, string[] filterNames)
        {
            // optimize for folder search
            if (ArrayUtilities.IsEmpty(filterNames) && types.Length == 1 && types[0].EntityTypeName == typeof(Folder.Folder).FullName && string.IsNullOrEmpty(types[0].ExtensionTypeName))
            {
                // Fast path, taken only when no filters are given and the request is for plain
                // Folder with no extension type: a null or empty folderId yields the root folders,
                // otherwise the subfolders of folderId, both for the current user.
                Folder.Folder[] folders = string.IsNullOrEmpty(folderId) ? FolderService.Instance.GetRootFolders(UserContextHolder.GetCurrent()) : FolderService.Instance.GetSubFolders(UserContextHolder.GetCurrent(), folderId);
                List<EntityHeaderData> returnList = new List<EntityHeaderData>();
                for (int i = 0; i < folders.Length; i++)
                {
                    // Each folder's header row is fetched by its FolderID; folders without a
                    // header are skipped instead of being added as null.
                    EntityHeaderData data = headerORM.Fetch(folders[i].FolderID);
                    if (data != null)
                        returnList.Add(data);
                }
                return returnList.ToArray();
            }

            // General path: searches only the given folder, not its subfolders, with empty search
            // text; the same filterNames are passed to the search and applied again to its result
            // by FilterEntities.
            return EntitySearchHelper.FilterEntities(FolderService.SearchEntities(UserContextHolder.GetCurrent(),
                                        string.Empty, types, true, false, null, null,
                                        false, false, null, null, null, folderId, FolderSearchType.FolderOnly, filterNames), filterNames);
        }

        /// <summary>
        /// Pages through element registrations exported in the same module as forRegistrationId. A
        /// registration with no export module gives an empty page with HasNext false. The query
        /// joins entity_header_data to module_resource on entity id and keeps visible
        /// ElementRegistration rows of that module; filters run in memory, then loadedCount items
        /// are skipped and loadCount taken. Example: 25 filtered rows, loadedCount 20, loadCount 10
        /// gives items 21 to 25 and HasNext false, since 25 is not greater than 30.
        /// </summary>
        public EnitytPickerItemsResult GetEntitiesInModuleForRegistration(AbstractUserContext userContext, string forRegistrationId, string[] filterNames, int loadedCount, int loadCount)
        {
            if (string.IsNullOrEmpty(forRegistrationId))
                throw new ArgumentNullException(nameof(forRegistrationId));
            string moduleName = ImportExportSteps.GetExportModuleForEntity(forRegistrationId);
            if (string.IsNullOrEmpty(moduleName))
                return new EnitytPickerItemsResult { Items = new EntityPickerItem[0], HasNext = false};

            CompositeSelectStatement compositeSelect = new CompositeSelectStatement(new CompositeSelectStatement.TableDefinition("entity_header_data") { AllFields = true });
            CompositeSelectStatement.JoinDefinition join = new CompositeSelectStatement.JoinDefinition(CompositeSelectStatement.JoinType.InnerJoin,
                new CompositeSelectStatement.TableDefinition("module_resource"), new AndWhereSet(
                    new FieldToFieldWhereCondition("module_resource.entity_id", "entity_header_data.id", QueryMatchType.Equals)));
            compositeSelect.JoinList.Add(join);
            compositeSelect.WhereConditions.WhereConditions.Add(new FieldWhereCondition("type_name", QueryMatchType.Equals, typeof(ElementRegistration).FullName));
            compositeSelect.WhereConditions.WhereConditions.Add(new FieldWhereCondition("module_name", QueryMatchType.Equals, moduleName));
            // Rows whose hidden column is null count as visible, so the two conditions are
            // combined with OR.
            compositeSelect.WhereConditions.WhereConditions.Add(new OrWhereSet(
                    new FieldWhereCondition("hidden", QueryMatchType.Equals, false),
                    new FieldWhereCondition("hidden", QueryMatchType.IsNull, true)
                ));
            // Filtering happens before paging, so page contents and HasNext reflect filtered
            // counts, and each call fetches every matching row of the module.
            var filtered = EntitySearchHelper.FilterEntities(headerORM.Fetch(compositeSelect).ToArray(), filterNames);
            return new EnitytPickerItemsResult
            {
                Items = filtered.Skip(loadedCount).Take(loadCount).Select(e => new EntityPickerItem(e, true, false)).ToArray(),
                HasNext = filtered.Length > (loadedCount + loadCount),
            };
        }

        /// <summary>
        /// Shared by all instances and by the static GetEntitiesWithFilters overload.
        /// </summary>
        static ORM<EntityHeaderData> headerORM = new ORM<EntityHeaderData>();
        public EntityPickerItem GetEntityWithFilters(AbstractUserContext userContext, string entityId, string[] filterNames, bool loadIcon = false)
        {
            if (string.IsNullOrEmpty(entityId))
                throw new ArgumentNullException(nameof(entityId));

            // Returns null when the entity fails the filters; the header is fetched only after the
            // check passes.
            if (!(EntitySearchHelper.FilterEntityById(entityId, filterNames)))
                return null;
            
            return new EntityPickerItem(headerORM.Fetch(entityId), false, loadIcon);
        }

        public bool FilterEntity(AbstractUserContext userContext, string entityId, string[] filterNames)
        {
            if (string.IsNullOrEmpty(entityId))
                throw new ArgumentNullException(nameof(entityId));

            // Same id check as GetEntityWithFilters, but only reports whether the entity passes
            // filterNames without building a picker item.
            return EntitySearchHelper.FilterEntityById(entityId, filterNames);
        }

        public EntityPickerFolder[] GetRootFoldersWithFilters(AbstractUserContext userContext, EntityTypeInfo[] types, string[] filterNames, bool loadIcon = false)
        {
            // A null folder list from the helper becomes an empty array, so callers always receive
            // an array.
            return EntityPickerHelper.GetRootFoldersWithFilters(userContext, types, filterNames)?.Select(e => new EntityPickerFolder(e, false, loadIcon)).ToArray() ?? new EntityPickerFolder[0];
        }

        public EntityPickerFolder[] GetSubFoldersWithFilters(AbstractUserContext userContext, EntityTypeInfo[] types, string folderId, string[] filterNames, bool loadIcon = false)
        {
            // As with root folders, a null result from the helper becomes an empty array.
            return EntityPickerHelper.GetSubFoldersWithFilters(types, folderId, filterNames)?.Select(e => new EntityPickerFolder(e, false, loadIcon)).ToArray() ?? new EntityPickerFolder[0];
        }

        public bool IsNeedToPickBlindly(AbstractUserContext userContext, EntityTypeInfo[] types, string folderId)
        {
            // True only when the request is for exactly one blind-picking type and the account
            // lacks CanView on folderId; for any other type list the result is false and, because
            // && short-circuits, no permission check runs.
            return IsBlindlyPickingType(types) && (!FolderPermissionHelper.VerifyAccountPermission(folderId,
                                                     userContext.GetAccount(), FolderPermission.CanView));
        }

        private bool IsBlindlyPickingType(EntityTypeInfo[] types)
        {
            // A null list, an empty list or more than one type never counts, even when every
            // listed type is in blindPickingTypes.
            return types != null && types.Length == 1 && blindPickingTypes.Contains(types[0].EntityTypeName);
        }

        public EntityPickerFolder GetEntityPickerFolderById(AbstractUserContext userContext, string folderId, bool loadIcon = false)
        {
            FolderForTree folder = FolderService.Instance.GetFolderForTreeById(userContext, folderId);
            if (folder != null)
                return new EntityPickerFolder(folder, false, loadIcon);
            return null;
        }

        public EntityPickerItem GetBlindPickEntityHeader(AbstractUserContext userContext, EntityTypeInfo[] types, string[] filters, string name)
        {
            // Throws unless the request is a single blind-picking type; the later lookups return
            // null when no entity has that exact name, the entity has no primary key value, no
            // header exists for that key, or the filters reject it.
            if (!IsBlindlyPickingType(types))
                throw new LoggedException("This method is for blindly pick types only");

            Type targetType = TypeUtilities.FindTypeByFullName(types[0].EntityTypeName, true);
            if (targetType == null)
                throw new LoggedException("Type is not found by name: " + types[0].EntityTypeName);

            // Fetches by the runtime type; FirstOrDefault takes the first match when several
            // entities share the name, and the as cast gives null for a result that is not an
            // AbstractEntity.
            AbstractEntity target = new DynamicORM().Fetch(targetType, new WhereCondition[] { new FieldWhereCondition("entity_name", QueryMatchType.Equals, name) }).FirstOrDefault<IORMEntity>() as AbstractEntity;
            if (target == null)
                return null;

            string id = ORMPrimaryKeyFieldAttribute.GetKeyOnObject(target);
            if (string.IsNullOrEmpty(id))
                return null;

            // The entity's primary key value is used as the header id.
            EntityHeaderData result = new ORM<EntityHeaderData>().Fetch(id);
            if (result == null)
                return null;
            if (EntitySearchHelper.FilterEntity(result, filters))
                return new EntityPickerItem(result, false, false);
            return null;
        }

        public EntityPickerItem[] GetMyFavoriteEntities(AbstractUserContext userContext, EntityTypeInfo[] types, string[] filterNames, bool loadIcon = false)
        {
            // The folder service receives the types and filters; a null result from it becomes an
            // empty array below.
            var favorites = FolderService.Instance.GetMyFavoriteEntities(userContext, types, filterNames);
            return favorites?.Select(e =>
            {
                // Only the first requested type decides, and it applies to every favorite: Folder
                // makes each one an EntityPickerFolder, anything else a plain EntityPickerItem;
                // with null types the ?. gives null and all items are plain.
                if (types?[0].EntityTypeName == typeof(Folder.Folder).ToString())
                {
                    
                    return new EntityPickerFolder(e, false, loadIcon);
                }
                return new EntityPickerItem(e, false, loadIcon);
            }).ToArray() ?? new EntityPickerItem[0];
        }
    }
}
