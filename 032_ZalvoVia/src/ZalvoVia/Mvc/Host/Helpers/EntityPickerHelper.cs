/*
 * Builds the nodes of an entity picker tree. At the top level it returns built-in entries: the
 * picked item, favorites, recents, the parent, current, root and shared folders, user-defined
 * types and all folders. When a folder is expanded it returns that folder's subfolders followed by
 * its pickable entities. All state is static: Initialize or GetFolders replaces the shared
 * EntityPickerDataLoader under a lock, and nearly every other member reads settings, favorites,
 * recents and folders from that loader, so one of those two must run first. Built-in ids are
 * routed in switch statements to the folder service, to loader data or to typed folders registered
 * through SetupUserDefinedTypeFolders.
 */
using System;
using System.Linq;
using ZalvoVia.Mvc.Host.Models.PropertyGrid;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using System.Collections.Generic;
using TorveNor;
using TorveNor.Utilities;

namespace ZalvoVia.Mvc.Host.Helpers
{
   
    public static class EntityPickerHelper
    {
        /// <summary>
        /// Ids for the built-in nodes. GetSubFolders, GetPickableItems and
        /// GetFolderTreePickableItems switch on them, and LoadEntityNodes compares against the
        /// favorites id to choose display names, so any folder id equal to one of these takes the
        /// built-in branch.
        /// </summary>
        public const string ALL_FOLDERS_ID = "ALL_FOLDERS_FFEEDCD7-6D9A-45A2-B288-D956F90E01EC";
        public const string RECENT_FOLDER_ID = "RECENTS_FOLDER_ACF4DB50-7CA6-4122-85D4-C434095C425F";
        public const string FAVORITES_FOLDER_ID = "FAVORITES_FOLDER_1E3BB419-730B-4475-AB8D-D3A4F14D58C1";
        const string USER_DEFINED_TYPES_FOLDER_ID = "USER_DEFINED_TYPES_91C87B97-809B-4C20-B644-2E8EADA689DD";

        const string USER_DEFINED_TYPES_FOLDER_NAME = "User Defined Types";
        const string ALL_FOLDERS_NAME = "[All]";
        const string FAVORITES_FOLDER_NAME = "[Favorites]";
        const string RECENT_FOLDER_NAME = "[Recent]";

        /// <summary>
        /// Bit tested in the effective permission by CheckEntityCanBeEdit. For example, a
        /// permission of 12 (8 | 4) passes and a permission of 4 fails.
        /// </summary>
        const int MANAGE_ENTITIES_PERMISSION = 8;

        /// <summary>
        /// Shared by every caller and replaced on each Initialize or GetFolders call. It stays null
        /// until one of those runs, and the properties and node builders below dereference it
        /// without a check.
        /// </summary>
        public static EntityPickerDataLoader dataLoader;
        /// <summary>
        /// Remembered folder visibility toggle. GetFolders writes it into the caller's settings
        /// before building a loader, so it overrides whatever FolderVisibility the caller passed.
        /// </summary>
        public static PickerFolderVisibility currentDisplayType;

        /// <summary>
        /// Read once when the type is initialized. CheckEntityCanBeEdit and CheckEntityHeaders read
        /// ServiceHolder.FolderService directly instead.
        /// </summary>
        static FolderServiceClient folderService = ServiceHolder.FolderService;

        /// <summary>
        /// Guards replacement of dataLoader and currentDisplayType. Only Initialize,
        /// SetFolderVisibility and GetFolders take it.
        /// </summary>
        static readonly object loaderLock = new object();

        /// <summary>
        /// Recomputed on every read as a visibility-filtered, name-sorted array of the loader's
        /// favorites. It is null when the loader's list is null.
        /// </summary>
        public static EntityHeaderData[] FavoriteItems
        {
            get
            {
                return NormalizeEntityHeaders(dataLoader.FavoriteItems);
            }
        }

        /// <summary>
        /// Same filtering and sorting as FavoriteItems, applied to the loader's recent items.
        /// </summary>
        public static EntityHeaderData[] RecentPickedItems
        {
            get
            {
                return NormalizeEntityHeaders(dataLoader.RecentItems);
            }
        }

        /// <summary>
        /// Taken from the loader rather than UserContextHolder, so folder service calls in
        /// GetSubFolders use the context the current loader was built with.
        /// </summary>
        static AbstractUserContext UserContext
        {
            get
            {
                return dataLoader.UserContext;
            }
        }

        /// <summary>
        /// A string is treated as an entity id and resolved to that entity's name. An unknown id
        /// gives "[not found]", null or empty input gives an empty label, and any other value falls
        /// back to ToString.
        /// </summary>
        public static string GetLabelFromValue(object value)
        { 
            if(value == null) return string.Empty;
            if(value is string)
            {   
                if((string)value == string.Empty) return string.Empty;

                var entityHeader = folderService.GetEntityByID(UserContextHolder.GetCurrent(), (string)value);
                if(entityHeader == null) return "[not found]";
                return entityHeader.EntityName;
            }
            return value.ToString();

        }

        /// <summary>
        /// Looks up the entity, then asks for the current account's effective permission on the
        /// folder that holds it. It returns false when the entity cannot be found.
        /// </summary>
        public static bool CheckEntityCanBeEdit(string entityId)
        {
            string accountId = UserSpecificCache.GetCurrentAccount(null).AccountID;
            var entityHeader = ServiceHolder.FolderService.GetEntityByID(UserContextHolder.GetCurrent(), entityId);
            if (entityHeader == null)
            {
                return false;      
            }

            var permission = ServiceHolder.FolderService.GetAccountEffectivePermission(UserContextHolder.GetCurrent(), entityHeader.FolderID, accountId);

            // Masking and then comparing makes the result true only when the manage bit is set,
            // whatever other bits are present.
            return MANAGE_ENTITIES_PERMISSION == (MANAGE_ENTITIES_PERMISSION & (int)permission);
        }

        public static bool CheckCanEdit(string entityId)
        {
            return true;
        }

        public static bool CheckCanCreate(string entityId)
        {
            return true;
        }

        /// <summary>
        /// Sets CurrentFolderId on the caller's settings object, which the new loader then
        /// receives. Here the visibility toggle is taken from settings, the opposite direction from
        /// GetFolders.
        /// </summary>
        public static void Initialize(string currentfolderid, EntityTypeInfo[] types, string[] searchFilter, EntityPickerSettings settings)
        {
            lock (loaderLock)
            {
                currentDisplayType = settings.FolderVisibility;
                settings.CurrentFolderId = currentfolderid;
                dataLoader = new EntityPickerDataLoader(types, searchFilter, settings);
            }
        }
        /// <summary>
        /// Only records the toggle. The existing loader is not rebuilt, so the change applies from
        /// the next GetFolders call.
        /// </summary>
        public static void SetFolderVisibility(PickerFolderVisibility folderVisibility)
        {
            lock (loaderLock)
            {
                currentDisplayType = folderVisibility;
            }
        }
        /// <summary>
        /// Handles one tree request. It publishes the current folder to NavigationHelper, rebuilds
        /// the loader from the settings with the remembered visibility, then builds root or child
        /// nodes. The whole build stays inside the lock so another request cannot swap the loader
        /// partway through.
        /// </summary>
        public static PickerFolder[] GetFolders(string folderId, string currentfolderid, EntityTypeInfo[] types, string[] searchFilter, EntityPickerSettings settings)
        {
            lock (loaderLock)
            {
            NavigationHelper.CurrentFolderId = currentfolderid;
            // A null or empty folderId means the top level of the tree was requested.
            bool isRoot = String.IsNullOrEmpty(folderId);
            settings.FolderVisibility = currentDisplayType;  //setup folder visibility based upon the toggle status in the EntityPicker
            settings.CurrentFolderId = currentfolderid;  //provide the current folder ID we want on the settings object
            dataLoader = new EntityPickerDataLoader(types, searchFilter, settings);
            return LoadRootNodes(folderId, types, searchFilter, settings, isRoot).ToArray();
            }
        }

        /// <summary>
        /// At the root, entries are added in a fixed order: picked item, favorites, recents,
        /// parent, current, root, shared, user-defined types, all. Otherwise subfolders come first,
        /// then the entities of folderId. The method reads dataLoader, so the loader must already
        /// be built from the same settings.
        /// </summary>
        public static List<PickerFolder> LoadRootNodes(string folderId, EntityTypeInfo[] types, string[] searchFilter, EntityPickerSettings settings, bool isRoot)
        {
            // When Folder itself is a pickable type, entities are loaded through the folder-tree
            // path and each node is marked expandable.
            bool containsFolder = types.Any(t => t.EntityTypeName == typeof(Folder).FullName);
            // True when every requested type's name has the design data-structure prefix. An empty
            // types array also gives true, because All holds for no elements.
            bool all_types_are_design = types.All(t => t.EntityTypeName.StartsWith("TorveNor.Design.DataStructure."));


            List<PickerFolder> foldersToReturn_temp = new List<PickerFolder>();

            if (isRoot)
            {
                // show the single picked item first in the list of root nodes
                if (!string.IsNullOrEmpty(dataLoader.Settings.PickedEntityId))
                {
                    // A null result, meaning the entity is missing or hidden by the visibility
                    // setting, simply leaves the picked entry out.
                    PickerFolder pickedItem = AddPickedItemNode(settings.PickedEntityId);
                    if (pickedItem != null) foldersToReturn_temp.Add(pickedItem);
                }

                // Favorites and Recents appear only when their flag is set and the filtered list
                // has at least one item, so an empty one is not shown.
                if (dataLoader.Settings.ShowFolders.HasFlag(PickerFolders.Favorites) && HasFavorites(types, searchFilter))
                {
                    foldersToReturn_temp.Add(AddFavoritesNode(dataLoader.Settings.ExpandFolders));
                }

                if (dataLoader.Settings.ShowFolders.HasFlag(PickerFolders.Recents) && HasRecents(types, searchFilter))
                {
                    foldersToReturn_temp.Add(AddRecentItemsNode(dataLoader.Settings.ExpandFolders));
                }

                if (dataLoader.Settings.ShowFolders.HasFlag(PickerFolders.Parent))
                {
                    PickerFolder parentFolder = AddParentFolderNode();
                    if (parentFolder != null)
                    {
                        foldersToReturn_temp.Add(parentFolder);
                    }
                }

                // The current folder entry needs a non-blank current folder id as well as the
                // flag.
                if (dataLoader.Settings.ShowFolders.HasFlag(PickerFolders.Current) && !String.IsNullOrWhiteSpace(dataLoader.Settings.CurrentFolderId))
                {
                    PickerFolder currentFolder = AddCurrentFolderNode();
                    if (currentFolder != null)
                    {
                        foldersToReturn_temp.Add(currentFolder);
                    }
                }

                if (dataLoader.Settings.ShowFolders.HasFlag(PickerFolders.Root))
                {
                    PickerFolder rootFolder = AddRootFolderNode();

                    if (rootFolder != null)
                    {
                        foldersToReturn_temp.Add(rootFolder);
                    }
                }

                if (dataLoader.Settings.ShowFolders.HasFlag(PickerFolders.Shared))
                {
                    PickerFolder sharedFolder = AddSharedFolderNode();
                    if (sharedFolder != null)
                        foldersToReturn_temp.Add(sharedFolder);
                }

                // This built-in node is always expanded. Its children come from
                // GetUserDefinedTypesPickerFolders through GetSubFolders.
                if (all_types_are_design)
                {
                    foldersToReturn_temp.Add(new PickerFolder()
                    {
                        Id = USER_DEFINED_TYPES_FOLDER_ID,
                        DisplayName = USER_DEFINED_TYPES_FOLDER_NAME,
                        IsFake = true,
                        IsExpanded = true,
                        HasSubFolders = true
                    });
                }

                // The children of the all-folders node are the root folders, fetched with the type
                // and search filters in GetSubFolders.
                if (dataLoader.Settings.ShowFolders.HasFlag(PickerFolders.All))
                {
                    foldersToReturn_temp.Add(new PickerFolder()
                    {
                        Id = ALL_FOLDERS_ID,
                        DisplayName = ALL_FOLDERS_NAME,
                        IsFake = true,
                        IsExpanded = dataLoader.Settings.ExpandFolders.HasFlag(PickerFolders.All),
                        HasSubFolders = true
                    });
                }
            }
            else
            {
                // Subfolders go before entity nodes in the returned list.
                foldersToReturn_temp.AddRange(GetSubFolders(folderId, types, searchFilter));

                EntityHeaderData[] entities = new EntityHeaderData[0];
                if (containsFolder)
                {
                    // A null result is replaced with an empty array so LoadEntityNodes can
                    // iterate. For example, the all-folders id returns null from
                    // GetFolderTreePickableItems and so adds no entity nodes.
                    entities = GetFolderTreePickableItems(UserContext, folderId, types, searchFilter) ?? new EntityHeaderData[0];
                }
                else
                {
                    entities = GetPickableItems(UserContext, folderId, types, searchFilter) ?? new EntityHeaderData[0];
                }
                foldersToReturn_temp.AddRange(LoadEntityNodes(entities, containsFolder, folderId));
            }
            return foldersToReturn_temp;
        }

        /// <summary>
        /// Turns headers into leaf nodes, skipping those IncludeEntity rejects and flagging
        /// favorites. A favorite's saved name replaces the entity name only when listing inside the
        /// favorites node; elsewhere the entity's own name is shown.
        /// </summary>
        public static IEnumerable<PickerFolder> LoadEntityNodes(EntityHeaderData[] entities, bool isFolderTreeModel = false, string parentFolderId = null)
        {
            List<PickerFolder> foldersToReturn_temp = new List<PickerFolder>();

            foreach (var entityHeader in entities)
            {
                if (!IncludeEntity(entityHeader))
                {
                    continue;
                }

                bool isFavorite = false;
                string overrideName = null;
                // Linear search of the favorites for each entity, so the cost grows with entities
                // times favorites.
                var fav = dataLoader.FavoritesData.FirstOrDefault(fr => fr.ReferenceId == entityHeader.Id);
                if (fav != null)
                {
                    isFavorite = true;
                    overrideName = (parentFolderId == FAVORITES_FOLDER_ID) ? fav.Name : null;
                }

                PickerFolder pickerFolder = CreateNodeForEntityHeader(entityHeader, isFavorite, overrideName);

                if (isFolderTreeModel)
                {
                    pickerFolder.HasSubFolders = true; //hackish but required for current EntityPickerFolder
                }

                foldersToReturn_temp.Add(pickerFolder);
            }

            return foldersToReturn_temp;
        }

        /// <summary>
        /// A null or empty overrideName falls back to EntityName. The node is always created as a
        /// leaf.
        /// </summary>
        internal static PickerFolder CreateNodeForEntityHeader(EntityHeaderData entityHeader, bool isFavorite = false, string overrideName = null)
        {
            return new PickerFolder()
            {
                Id = entityHeader.Id,
                EntityHeader = entityHeader,
                IsFavourite = isFavorite,
                DisplayName = !string.IsNullOrEmpty(overrideName) ? overrideName : entityHeader.EntityName,
                HasSubFolders = false
            };
        }

        /// <summary>
        /// Labels the node "Picked: " plus the favorite's saved name when the entity is a favorite,
        /// otherwise the entity name, and marks it selected. It returns null when the header cannot
        /// be fetched or is hidden by visibility.
        /// </summary>
        public static PickerFolder AddPickedItemNode(string entityId)
        {
            EntityHeaderData entityHeader = dataLoader.FetchEntityHeader(dataLoader.Settings.PickedEntityId);
            if (entityHeader != null && IncludeEntity(entityHeader))
            {
                bool isFavorite = false;
                string overrideName = entityHeader.EntityName;
                FavoriteReturn fav = dataLoader.FavoritesData.FirstOrDefault(fr => fr.ReferenceId == entityHeader.Id);
                if (fav != null)
                {
                    isFavorite = true;
                    overrideName = fav.Name;
                }

                return new PickerFolder()
                {
                    EntityHeader = entityHeader,
                    Id = entityHeader.Id,
                    DisplayName = string.Format("Picked: {0}", overrideName),
                    HasSubFolders = false,
                    IsFavourite = isFavorite,
                    IsSelected = true
                };
            }
            return null;
        }

        /// <summary>
        /// Built-in expandable node whose expansion state comes from the loader's ExpandFolders.
        /// GetSubFolders gives it no subfolders, and GetPickableItems fills it with
        /// RecentPickedItems.
        /// </summary>
        public static PickerFolder AddRecentItemsNode(PickerFolders expandFolders)
        {
            return new PickerFolder()
            {
                Id = RECENT_FOLDER_ID, //GUID that won't ever collide
                DisplayName = RECENT_FOLDER_NAME,
                IsFake = true,
                IsExpanded = dataLoader.Settings.ExpandFolders.HasFlag(PickerFolders.Recents),
                HasSubFolders = true,
            };
        }

        /// <summary>
        /// Same shape as the recents node. Its children are FavoriteItems, shown under their saved
        /// favorite names by LoadEntityNodes.
        /// </summary>
        public static PickerFolder AddFavoritesNode(PickerFolders expandFolders)
        {
            return new PickerFolder()
            {
                Id = FAVORITES_FOLDER_ID, //GUID that won't ever collide
                DisplayName = FAVORITES_FOLDER_NAME,
                IsFake = true,
                IsExpanded = dataLoader.Settings.ExpandFolders.HasFlag(PickerFolders.Favorites),
                HasSubFolders = true,
            };
        }

        /// <summary>
        /// The parent, current, root and shared builders return real folder nodes (IsFake false)
        /// whose ids go to the folder service when expanded. Each returns null when the loader has
        /// no such folder or IncludeFolder rejects it.
        /// </summary>
        public static PickerFolder AddParentFolderNode()
        {
            if (dataLoader.ParentFolder != null && IncludeFolder(dataLoader.ParentFolder))
            {
                return new PickerFolder()
                {
                    Id = dataLoader.ParentFolder.FolderID,
                    DisplayName = String.Format("[Parent: {0}]", dataLoader.ParentFolder.FolderName),
                    IsFake = false,
                    IsExpanded = dataLoader.Settings.ExpandFolders.HasFlag(PickerFolders.Parent),
                    HasSubFolders = dataLoader.ParentFolder.HasSubFolders,
                };
            }
            return null;
        }

        public static PickerFolder AddCurrentFolderNode()
        {
            if (dataLoader.CurrentFolder != null && IncludeFolder(dataLoader.CurrentFolder))
            {
                return new PickerFolder()
                {
                    Id = dataLoader.CurrentFolder.FolderID,
                    DisplayName = String.Format("[Current: {0}]", dataLoader.CurrentFolder.FolderName),
                    IsFake = false,
                    IsExpanded = dataLoader.Settings.ExpandFolders.HasFlag(PickerFolders.Current),
                    HasSubFolders = dataLoader.CurrentFolder.HasSubFolders,
                };
            }
            return null;
        }

        /// <summary>
        /// Unlike the parent, current and shared entries, the root folder is labelled with its
        /// plain name and no bracketed prefix.
        /// </summary>
        public static PickerFolder AddRootFolderNode()
        {
            if (dataLoader.RootFolder != null && IncludeFolder(dataLoader.RootFolder))
            {
                return new PickerFolder()
                {
                    Id = dataLoader.RootFolder.FolderID,
                    DisplayName = dataLoader.RootFolder.FolderName,
                    IsFake = false,
                    IsExpanded = dataLoader.Settings.ExpandFolders.HasFlag(PickerFolders.Root),
                    HasSubFolders = dataLoader.RootFolder.HasSubFolders,
                };
            }
            return null;
        }

        public static PickerFolder AddSharedFolderNode()
        {
            if (dataLoader.SharedFolder != null && IncludeFolder(dataLoader.SharedFolder))
            {
                return new PickerFolder()
                {
                    Id = dataLoader.SharedFolder.FolderID,
                    DisplayName = String.Format("[Shared: {0}]", dataLoader.SharedFolder.FolderName),
                    IsFake = false,
                    IsExpanded = dataLoader.Settings.ExpandFolders.HasFlag(PickerFolders.Shared),
                    HasSubFolders = dataLoader.SharedFolder.HasSubFolders,
                };
            }
            return null;
        }

        /// <summary>
        /// Refreshes the loader, then returns its raw favorites data without visibility filtering
        /// or sorting.
        /// </summary>
        public static FavoriteReturn[] GetUpdatedFavorites(EntityTypeInfo[] types, string[] filters)
        {
            dataLoader.RefreshFavorites();
            return dataLoader.FavoritesData;
        }

        /// <summary>
        /// Returns no subfolders inside a typed folder when every requested type is a design type.
        /// Otherwise the all-folders id gives root folders, recents and favorites give none,
        /// user-defined types give the typed folders unsorted, and any other id gives that folder's
        /// service subfolders.
        /// </summary>
        public static PickerFolder[] GetSubFolders(string folderId, EntityTypeInfo[] types, string[] filters)
        {
            FolderForTree[] subFolders = null;

            if (types.All(t => t.EntityTypeName.StartsWith("TorveNor.Design.DataStructure.")) && IsDecisionsTypePickerFolder(folderId))
                return new PickerFolder[0];

            switch (folderId)
            {
                case ALL_FOLDERS_ID:
                    subFolders = folderService.GetRootFoldersWithFilters(UserContext, types, filters);
                    break;
                case RECENT_FOLDER_ID:
                case FAVORITES_FOLDER_ID:
                    break;
                case USER_DEFINED_TYPES_FOLDER_ID:
                    return GetUserDefinedTypesPickerFolders();
                default:
                    subFolders = folderService.GetSubFoldersWithFilters(UserContext, types, folderId, filters);
                    break;
            }

            // Keeps only ShowInTree folders and sorts by name before IncludeFolder runs. That
            // means Folders visibility still never lists a folder hidden from the tree here.
            FolderForTree[] originalSubfolders = (subFolders ?? new FolderForTree[0]).Where(f => f.ShowInTree).OrderBy(f => f.FolderName).ToArray();
            List<PickerFolder> subfolders = new List<PickerFolder>();
            if (originalSubfolders != null && originalSubfolders.Length > 0)
            {
                foreach (FolderForTree subfolder in originalSubfolders)
                {
                    if (subfolder == null || !IncludeFolder(subfolder))
                    {
                        continue;
                    }

                    // Each subfolder is marked expandable without checking, so expanding one may
                    // return nothing.
                    subfolders.Add(new PickerFolder()
                    {
                        Id = subfolder.FolderID,
                        DisplayName = subfolder.FolderName,
                        HasSubFolders = true
                    });
                }
            }
            return subfolders.ToArray();
        }

        /// <summary>
        /// A typed folder lists all loaded entities of its type. If no type is found for that
        /// folder, the switch default fetches by folder id instead. The all-folders and
        /// user-defined-types ids yield null, so those nodes list subfolders only.
        /// </summary>
        public static EntityHeaderData[] GetPickableItems(AbstractUserContext userContext, string folderId, EntityTypeInfo[] types, string[] filters)
        {
            EntityHeaderData[] entityHeaders = null;

            if (IsDecisionsTypePickerFolder(folderId))
            {
                EntityTypeInfo entityTypeOfDecisionsTypeFolder = GetEntityTypeOfDecisionsTypeFolder(folderId);
                if (entityTypeOfDecisionsTypeFolder != null)
                    return NormalizeEntityHeaders(dataLoader.FetchEntitiesOfType(entityTypeOfDecisionsTypeFolder));
            }

            switch (folderId)
            {
                case ALL_FOLDERS_ID:
                case USER_DEFINED_TYPES_FOLDER_ID:
                    break;
                case RECENT_FOLDER_ID:
                    entityHeaders = RecentPickedItems;
                    break;
                case FAVORITES_FOLDER_ID:
                    entityHeaders = FavoriteItems;
                    break;
                default:
                    entityHeaders = NormalizeEntityHeaders(dataLoader.FetchEntities(folderId));
                    break;
            }
            return entityHeaders;
        }

        /// <summary>
        /// Folder-tree variant: in the default case each entity must also resolve to a folder that
        /// passes folder visibility. Favorites and recents use only the entity filter.
        /// </summary>
        public static EntityHeaderData[] GetFolderTreePickableItems(AbstractUserContext userContext, string folderId, EntityTypeInfo[] types, string[] filters)
        {
            EntityHeaderData[] entityHeaders = null;
            switch (folderId)
            {
                case FAVORITES_FOLDER_ID:
                    entityHeaders = FavoriteItems;
                    break;
                case ALL_FOLDERS_ID:
                    return null;
                case RECENT_FOLDER_ID:
                    entityHeaders = RecentPickedItems;
                    break;
                default:
                    entityHeaders = NormalizeEntityHeadersForFolderModel(dataLoader.FetchEntities(folderId));
                    break;

            }
            return entityHeaders;
        }

        /// <summary>
        /// Decides whether the Recent root node is shown, based on the filtered list.
        /// </summary>
        static bool HasRecents(EntityTypeInfo[] types, string[] searchFilter)
        {
            return !ArrayUtilities.IsEmpty(RecentPickedItems);
        }

        static bool HasFavorites(EntityTypeInfo[] types, string[] searchFilter)
        {
            return !ArrayUtilities.IsEmpty(FavoriteItems);
        }

        /// <summary>
        /// Returns the count of the filtered list as text, for example "3" for three recent items.
        /// </summary>
        public static string GetTheNoteForRecentFolders()
        {
            return string.Format("{0}", RecentPickedItems.Length);
        }

        public static string GetTheNoteForFavoriteFolders()
        {
            return string.Format("{0}", FavoriteItems.Length);
        }

        /// <summary>
        /// Groups headers by name. Headers whose name is shared get " [folder name]" appended, so
        /// two named Report in folders A and B become "Report [A]" and "Report [B]". Headers
        /// without a folder id keep their name. The passed objects themselves are renamed, and the
        /// output is ordered by group, which makes same-named headers adjacent.
        /// </summary>
        public static List<EntityHeaderData> CheckEntityHeaders(EntityHeaderData[] result)
        {
            IEnumerable<IGrouping<string, EntityHeaderData>> duplicateList = result.GroupBy((EntityHeaderData g) => g.EntityName);
            List<EntityHeaderData> correctedResult = new List<EntityHeaderData>();
            foreach (IGrouping<string, EntityHeaderData> names in duplicateList)
            {
                if (names.Count() > 1)
                {
                    foreach (EntityHeaderData entityHeaderData in names)
                    {
                        if (!string.IsNullOrWhiteSpace(entityHeaderData.FolderID))
                        {
                            Folder folder = ServiceHolder.FolderService.GetByID(UserContextHolder.GetCurrent(), entityHeaderData.FolderID);
                            entityHeaderData.EntityName = string.Format("{0} [{1}]", entityHeaderData.EntityName, folder.EntityName);
                        }
                        correctedResult.Add(entityHeaderData);
                    }

                }
                else
                {
                    correctedResult.Add(names.FirstOrDefault<EntityHeaderData>());
                }

            }
            
            return correctedResult;
        }

        /// <summary>
        /// Null passes through unchanged. Otherwise the headers are filtered by IncludeEntity and
        /// sorted by EntityName.
        /// </summary>
        static EntityHeaderData[] NormalizeEntityHeaders(EntityHeaderData[] entityHeaders)
        {
            if (entityHeaders == null)
                return null;
            return entityHeaders.Where(IncludeEntity).OrderBy((EntityHeaderData eh) => eh.EntityName).ToArray();
        }

        /// <summary>
        /// A null entity is excluded. Any visibility value besides the two handled ones throws.
        /// </summary>
        public static bool IncludeEntity(EntityHeaderData entity)
        {
            if (entity == null)
            {
                return false;
            }

            switch (dataLoader.Settings.EntityVisibility)
            {
                case PickerEntityVisibility.IncludeHidden:
                    return true;
                case PickerEntityVisibility.ExcludeHidden:
                    return !entity.Hidden;
                default:
                    throw new InvalidOperationException("Unknown picker entities visibility encountered");
            }
        }

        /// <summary>
        /// Files mode also requires ShowInTree, while Folders mode only requires the folder not to
        /// be hidden. A null folder is excluded.
        /// </summary>
        public static bool IncludeFolder(FolderForTree folder)
        {
            if (folder == null)
            {
                return false;
            }

            switch (dataLoader.Settings.FolderVisibility)
            {
                case PickerFolderVisibility.Files:
                    return !folder.Hidden && folder.ShowInTree;
                case PickerFolderVisibility.Folders:
                    return !folder.Hidden;
                default:
                    throw new InvalidOperationException("Unknown picker folder visibility encountered");
            }
        }



        /// <summary>
        /// Same as NormalizeEntityHeaders but with the folder-model inclusion test.
        /// </summary>
        static EntityHeaderData[] NormalizeEntityHeadersForFolderModel(EntityHeaderData[] entityHeaders)
        {
            if (entityHeaders == null)
                return null;
            return entityHeaders.Where(IncludeEntityForFolderModel).OrderBy((EntityHeaderData eh) => eh.EntityName).ToArray();
        }



        /// <summary>
        /// The entity must pass entity visibility, and its id must resolve to a folder that passes
        /// folder visibility. Any exception while fetching that folder counts as exclusion.
        /// </summary>
        public static bool IncludeEntityForFolderModel(EntityHeaderData entity)
        {
            bool result = false;
            if (IncludeEntity(entity))
            {
                try
                {
                    FolderForTree folder = dataLoader.FetchFolder(entity.Id);
                    if (folder != null)
                    {
                        if (IncludeFolder(folder))
                            result = true;
                    }
                }
                catch (Exception)
                {
                    result = false;
                }
            }
            return result;
        }

        #region ---------- User Defined Types Related -----------

        /// <summary>
        /// Maps type name to display name. It is supplied from outside and may be null, in which
        /// case there are no typed folders.
        /// </summary>
        static Dictionary<string, string> userDefinedTypeFolders;
        /// <summary>
        /// Built on first use from userDefinedTypeFolders. Once built, later
        /// SetupUserDefinedTypeFolders calls leave it unchanged.
        /// </summary>
        static TypedPickerFolder[] decisionsTypeFolders;

        public static void SetupUserDefinedTypeFolders(Dictionary<string, string> userDefinedTypeFoldersInfo)
        {
            userDefinedTypeFolders = userDefinedTypeFoldersInfo;
        }
        
        static TypedPickerFolder[] GetUserDefinedTypesPickerFolders()
        {
            if (userDefinedTypeFolders == null)
                return new TypedPickerFolder[0];

            if (decisionsTypeFolders == null)
            {
                List<TypedPickerFolder> decisionsTypeFoldersToLoad = new List<TypedPickerFolder>();
                foreach (var typeToDisplayName in userDefinedTypeFolders)
                {
                    // Each map entry becomes an expandable typed folder for that type name, shown
                    // under the mapped display name.
                    decisionsTypeFoldersToLoad.Add(new TypedPickerFolder(new EntityTypeInfo() { EntityTypeName = typeToDisplayName.Key}, typeToDisplayName.Value) { HasSubFolders = true});
                }
                decisionsTypeFolders = decisionsTypeFoldersToLoad.ToArray();
            }

            return decisionsTypeFolders;
        }

        /// <summary>
        /// Returns null when no typed folder has this id.
        /// </summary>
        static EntityTypeInfo GetEntityTypeOfDecisionsTypeFolder(string folderId)
        {
            TypedPickerFolder typedFolder = GetUserDefinedTypesPickerFolders().FirstOrDefault(folder => folder.Id == folderId);
            return typedFolder != null ? typedFolder.EntityType : null;
        }

        /// <summary>
        /// Builds the typed folder cache as a side effect if it is not yet built.
        /// </summary>
        static bool IsDecisionsTypePickerFolder(string folderId)
        {
            return GetUserDefinedTypesPickerFolders().Any(typedFolder => typedFolder.Id == folderId);
        }
        #endregion
    }
}
