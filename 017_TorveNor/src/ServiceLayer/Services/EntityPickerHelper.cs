/*
 * Supplies the data behind an entity picker tree: the names of visible entity types, the root
 * folders and subfolders that lead to matching entities, and whether an entity may be edited. For
 * root-level requests, every root folder of the user is searched, and each hit's folder is walked
 * up its parent links to a root folder. For subfolder requests, each hit is walked up until it
 * reaches a direct child of the requested folder. When Folder is the only requested type, both
 * paths list folders directly instead. The visible type list is kept in a static cache, and folder
 * loads are reused within a single call.
 */
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.SearchFilters;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace TorveNor.ServiceLayer.Services
{
    public static class EntityPickerHelper
    {
        /// <summary>
        /// Static, so one list is shared by every caller; it is built with a 60-minute span, and a
        /// new query only runs when the cached value is null or empty.
        /// </summary>
        internal static TimeBoundVariable<IEnumerable<string>> TypeNamesOfVisibleEntitiesCache = new TimeBoundVariable<IEnumerable<string>>(TimeSpan.FromMinutes(60));

        private static ORM<Folder.Folder> folderORM = new ORM<Folder.Folder>();

        private static ORM<EntityHeaderData> headerORM = new ORM<EntityHeaderData>();

        internal static IEnumerable<string> GetTypeNamesOfVisibleEntities()
        {
            // this method and cache exists because there is very little chance that set of types is changed frequently,
            // so we don't need such information to be reloaded in realtime.
            if (TypeNamesOfVisibleEntitiesCache.Value != null && TypeNamesOfVisibleEntitiesCache.Value.Count() > 0)
            {
                return TypeNamesOfVisibleEntitiesCache.Value;
            }

            string entityTypeNameField = "entity_type_name";
            SimpleSelectStatement selectVisibleTypes = new SimpleSelectStatement("entity_header_data");
            // Distinct makes each type name appear once, even though many header rows share the
            // same type.
            selectVisibleTypes.Distinct = true;
            selectVisibleTypes.Fields.Add(entityTypeNameField);

            AndWhereSet whereSet = new AndWhereSet();
            // Only headers that are both not deleted and not hidden make their type count as
            // visible.
            whereSet.WhereConditions.Add(new FieldWhereCondition("deleted", QueryMatchType.Equals, false));
            whereSet.WhereConditions.Add(new FieldWhereCondition("hidden", QueryMatchType.Equals, false));
            selectVisibleTypes.WhereSets.Add(whereSet);

            DataSet dataSet = headerORM.RunQuery(selectVisibleTypes);
            List<string> visibleTypes = new List<string>();
            if (dataSet != null)
            {
                // When the query returns no DataSet, the empty list is cached, which the check
                // above treats as a miss next time.
                foreach (DataRow row in dataSet.Tables[0].Rows)
                {
                    // Rows with a null type name are skipped so the string cast cannot fail.
                    if (!row.IsNull(entityTypeNameField))
                    {
                        visibleTypes.Add((string)row[entityTypeNameField]);
                    }
                }
            }
            TypeNamesOfVisibleEntitiesCache.Value = visibleTypes;
            return visibleTypes;
        }

        internal static Folder.FolderForTree[] GetRootFoldersWithFilters(AbstractUserContext userContext, Folder.EntityTypeInfo[] types, string[] filterNames)
        {
            if (ArrayUtilities.IsEmpty(types))
            {
                throw new LoggedException("At least one EntityTypeInfo must be provided");
            }
            // Folder picker mode: the user's root folders are returned directly, keeping only
            // those the root user context's account can view. This does not depend on the folders
            // holding any matching entity.
            if (IsFolderPicker(types))
            {
                return Services.Folder.FolderService
                    .Instance
                    .GetMyRootFoldersForTree(userContext)
                    .Where(folder => FolderPermissionHelper.VerifyAccountPermission(folder.FolderID, UserContextHolder.GetRootUserContext().GetAccount(), FolderPermission.CanView, false))
                    .Select(folder => folder)
                    .ToArray();
            }

            // Entity mode: each of the user's root folders is searched with empty search text, and
            // a root folder is returned only if at least one matching entity was found under it.
            List<string> validRootFolders = Services.Folder.FolderService.Instance.GetMyRootFoldersForTree(userContext)
                .Select(p => p.FolderID)
                .ToList();

            var foundEntities = new List<EntityPickerItem>();

            validRootFolders.ForEach(folderId =>
            {
                // A null filterNames is replaced by an empty array before searching. Each hit also
                // builds an EntityPickerItem, which looks up its favorite type.
                foundEntities.AddRange(SearchEntitiesWithFilters(types, folderId, string.Empty, filterNames ?? new string[0]).Select(e => new EntityPickerItem(e)));
            });

            return GetRootFoldersForEntities(foundEntities.ToArray());
        }

        /// <summary>
        /// Is folder picker mode ?
        /// </summary>
        /// <param name="types"></param>
        /// <returns></returns>
        internal static bool IsFolderPicker(EntityTypeInfo[] types)
        {
            // Only a single requested type equal to Folder's full type name counts as folder
            // picker mode; Folder mixed with other types uses entity mode.
            return types.Length == 1 && types[0].EntityTypeName == typeof(Folder.Folder).FullName;
        }

        internal static FolderForTree[] GetRootFoldersForEntities(EntityPickerItem[] foundEntities)
        {
            // Dictionary<folderId, parentFolderId>
            var parentIdCache = new Dictionary<string, string>();
            // Dictionary<folderId, rootFolderId>
            var rootFolderCache = new Dictionary<string, string>();

            var rootFolderIds = new HashSet<string>();
            var rootFolders = new List<FolderForTree>();
            foreach (var entity in foundEntities)
            {
                // Entities without a folder cannot lead to a root and are ignored.
                if (entity.FolderId == null)
                    continue;

                // Entities sharing a folder resolve that folder's root only once; ten hits in one
                // folder cost one walk.
                if (rootFolderCache.ContainsKey(entity.FolderId))
                    continue;

                var rootFolderId = GetRootFolderId(entity.FolderId, parentIdCache);

                rootFolderCache.Add(entity.FolderId, rootFolderId);
                // Different folders under the same root fetch that root only once. For example,
                // hits in A/B and A/C both resolve to A, and A is returned once.
                if (rootFolderIds.Contains(rootFolderId))
                    continue;

                rootFolderIds.Add(rootFolderId);
                var rootFolder = (Folder.Folder)folderORM.Fetch(typeof(Folder.Folder), rootFolderId);
                // Roots that fail to load or lack CanView for the root context's account are
                // dropped, but they stay in rootFolderIds, so they are not fetched again.
                if (rootFolder != null && FolderPermissionHelper.VerifyAccountPermission(rootFolder.FolderID, UserContextHolder.GetRootUserContext().GetAccount(), FolderPermission.CanView, false))
                {
                    var ff = new FolderForTree(rootFolder);
                    rootFolders.Add(ff);
                }

            }

            return rootFolders.ToArray();
        }

        /// <summary>
        /// gets entities below the given folder that match the search criteria and filters passed in
        /// </summary>
        /// <returns></returns>
        internal static EntityHeaderData[] SearchEntitiesWithFilters(EntityTypeInfo[] types, string folderId, string textToSearch, string[] filterNames, FolderSearchType folderSearchType = FolderSearchType.FolderAndSubFolders)
        {
            // The search runs under the current user context, not a context passed in by the
            // caller. By default it covers the folder and all its subfolders.
            var searchResult = FolderService.SearchEntities(UserContextHolder.GetCurrent(), textToSearch, types, true, false, null, null, false, false, null, null, null, folderId, folderSearchType, filterNames);
            // Search results are passed through the same filter names again before they are
            // returned.
            return EntitySearchHelper.FilterEntities(searchResult, filterNames);
        }

        internal static FolderForTree[] GetSubFoldersWithFilters(EntityTypeInfo[] types, string folderId, string[] filterNames)
        {
            // An empty string is rejected here as well as null.
            if (string.IsNullOrEmpty(folderId))
            {
                throw new ArgumentNullException("folderId");
            }
            if (ArrayUtilities.IsEmpty(types))
            {
                throw new LoggedException("At least one EntityTypeInfo must be provided");
            }

            string[] attributesFilters = filterNames ?? new string[0];

            // Folder picker mode searches only directly inside folderId, so hits are the folder
            // entities themselves; otherwise the whole subtree is searched, and each hit is mapped
            // to the child of folderId that contains it.
            var entities = SearchEntitiesWithFilters(types, folderId, string.Empty, attributesFilters, IsFolderPicker(types) ? FolderSearchType.FolderOnly : FolderSearchType.FolderAndSubFolders).ToArray();

            if (IsFolderPicker(types))
            {
                return GetFolderForTreeForFolders(entities);
            }

            return GetSubFoldersForEntities(entities, folderId);
        }

        /// <summary>
        /// retrieves all folders, matching criteria and which are visible in treeview
        /// </summary>
        /// <param name="entities"></param>
        /// <returns></returns>
        private static FolderForTree[] GetFolderForTreeForFolders(IEnumerable<EntityHeaderData> entities)
        {
            var loadedFolders = new List<Folder.Folder>();

            foreach (var f in entities)
            {
                // The header Id is used as the folder's key, because in this mode the hits are
                // folders.
                var folder = folderORM.Fetch(f.Id);
                // Duplicates are removed with a linear scan over the folders already loaded, and
                // folders the root context's account cannot view are left out.
                if (folder != null && loadedFolders.All(loadedFolder => loadedFolder.FolderID != folder.FolderID) &&
                    FolderPermissionHelper.VerifyAccountPermission(folder.FolderID, UserContextHolder.GetRootUserContext().GetAccount(), FolderPermission.CanView, false))
                {
                    loadedFolders.Add(folder);
                }
            }

            // Of the folders kept, only those FolderUtilities reports as visible in the tree view
            // are returned.
            var folders = loadedFolders
               .Where(f => FolderUtilities.IsVisibleInTreeView(f))
               .Select(f => new FolderForTree(f))
               .ToArray();
            return folders;
        }

        /// <summary>
        /// gets unique subfolders to sub-folder requested
        /// so if requested attribute is ProcessAttribute, and this attribute
        /// exists in check/ReverseCheckb folders, they would appear as child folders as well
        /// </summary>
        /// <param name="entities"></param>
        /// <param name="parentFolderId"></param>
        /// <returns></returns>
        private static FolderForTree[] GetSubFoldersForEntities(IEnumerable<EntityHeaderData> entities, string parentFolderId)
        {
            var foundFolders = new List<FolderForTree>();
            var parentToSubFolder = new HashSet<string>();
            var foldersById = new Dictionary<string, Folder.Folder>();

            foreach (var entity in entities)
            {
                if (string.IsNullOrEmpty(entity.FolderID))
                    continue;

                Folder.Folder currentFolder = null;
                // This climbs from the entity's folder until the current folder's parent is
                // parentFolderId, there is no parent, or a load fails. For example, with parent P
                // and an entity in P/A/B, it loads B (parent A), then A (parent P), and stops at
                // A.
                do
                {
                    currentFolder = LoadFolder(currentFolder == null ? entity.FolderID : currentFolder.EntityFolderID, foldersById);
                }
                while (currentFolder != null && !string.IsNullOrEmpty(currentFolder.EntityFolderID) && currentFolder.EntityFolderID != parentFolderId);

                if (currentFolder == null)
                    continue;
                // Several entities under the same child folder yield that child once.
                if (parentToSubFolder.Contains(currentFolder.FolderID))
                    continue;
                // The walk reached the top without meeting parentFolderId. This includes entities
                // stored directly in parentFolderId, because their walk starts at that folder and
                // climbs past it.
                if (currentFolder.EntityFolderID != parentFolderId)
                    continue;

                parentToSubFolder.Add(currentFolder.FolderID);

                foundFolders.Add(new FolderForTree(currentFolder));
            }
            return foundFolders.ToArray();
        }

        private static Folder.Folder LoadFolder(string folderId, Dictionary<string, Folder.Folder> knownFolders)
        {
            // The cache is filled under the FolderID of the loaded folder, and null results are
            // not stored, so a missing folder is fetched again each time it is asked for.
            if (knownFolders.ContainsKey(folderId))
            {
                return knownFolders[folderId];
            }
            else
            {
                Folder.Folder folder = (Folder.Folder)folderORM.Fetch(typeof(Folder.Folder), folderId);
                if (folder == null)
                {
                    return null;
                }
                else
                {
                    knownFolders[folder.FolderID] = folder;
                    return folder;
                }
            }
        }

        private static string GetRootFolderId(string folderId, Dictionary<string, string> parentCache)
        {
            // Each pass keeps the current id, looks up its parent, and returns the current id once
            // no parent is found. For example, x→B→A with no parent above A runs three passes and
            // returns A.
            if (folderId == null) throw new ArgumentNullException("folderId");
            if (parentCache == null) throw new ArgumentNullException("parentCache");

            while (true)
            {
                // Keeps the folder being examined, because folderId is overwritten with its parent
                // below.
                var id = folderId;  // prev

                // try from cache
                if (parentCache.ContainsKey(folderId))
                {
                    folderId = parentCache[folderId];
                }
                else
                {
                    var ds = RunGetParentFolderQuery(folderId);
                    // A missing or logically deleted folder row gives no parent, so that folder is
                    // treated as the root.
                    if (ds == null || ds.Tables.Count == 0 || ds.Tables[0].Rows.Count == 0)
                    {
                        folderId = null;
                    }
                    else
                    {
                        folderId = ds.Tables[0].Rows[0].IsNull("entity_folder_id") ? null : (string)ds.Tables[0].Rows[0]["entity_folder_id"];
                    }
                }

                // folderId is null = current folder is root = exit
                if (folderId == null)
                    return id;
            }
        }

        private static DataSet RunGetParentFolderQuery(string folderId)
        {
            // Selects the parent id (entity_folder_id) of the given folder_id, with the key run
            // through KeyFieldConverter and the logical-delete condition added to the same AND
            // set.
            return folderORM.RunQuery(new SimpleSelectStatement("entity_folder",
                new AbstractWhereSet[]
                    {
                        new AndWhereSet(
                            new FieldWhereCondition("folder_id", QueryMatchType.Equals, folderId) { FieldConverter = new KeyFieldConverter() },
                            LogicalDeleteHelper.GetDeletedWhere(null)
                            )
                    },
                new List<string>(new string[] { "entity_folder_id" })));
        }

        /// <summary>
        /// Returns false when the current user cannot fetch the entity; otherwise returns whether
        /// that user has CanEdit on the entity's folder.
        /// </summary>
        internal static bool CheckEntityCanBeEdit(string entityId)
        {
            AbstractUserContext userContext = UserContextHolder.GetCurrent();
            EntityHeaderData entity = FolderService.Instance.GetEntityByID(userContext, entityId);
            if (entity == null)
            {
                return false;
            }
            return AccountUtility.HasPermissionToFolder(userContext, entity.FolderID, FolderPermission.CanEdit);
        }
    }
}
