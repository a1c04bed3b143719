/*
 * Supplies toolbox categories and search results for flow steps that are ORM entities kept in
 * folders. A category path is an array of folder names. GetRootCategories and GetSubCategories
 * walk these paths, and each name they return is stored in cachedFolderIds with its folder id, so
 * that a later GetSubCategories call for the deeper path knows which folder to list. When a path
 * equals RootFolderName, entries for the current, parent and root folder may be put in front of
 * the real folders. Each of these is switched by a constructor argument or, when that argument is
 * null, by designer settings. SearchSteps merges an ORM name match with a folder-service search,
 * then gives each result a node path built by walking up its parent folders. Subclasses supply the
 * root names, the sub-folder listing and the toolbox info for each entity.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Data.ORMapper;
using TorveNor.Utilities;

namespace TorveNor.Design.Flow.Service.StepFactories
{
    /// <summary>
    /// Subclasses fix EntityType and supply RootFolderName, GetSubFolders(string) and
    /// GetInfoForEntity; the rest of the category and search logic is shared here.
    /// </summary>
    public abstract class AbstractORMEntityFactory<EntityType>: BaseFlowEntityFactory
        where EntityType : BaseORMEntity
    {
        public AbstractORMEntityFactory(string rootFolderId)
        {
            this.rootFolderId = rootFolderId;
            // The comparer makes cache lookups compare paths element by element, ignoring case,
            // instead of by reference; without it, each freshly built path array would miss the
            // cache.
            this.cachedFolderIds = new Dictionary<string[], string>(new StringArrayComparer());
            
        }

        /// <summary>
        /// A null flag leaves the matching Include* property to fall back to DesignerSettings; a
        /// true or false value overrides the setting.
        /// </summary>
        public AbstractORMEntityFactory(string rootFolderId, bool? includeCurrentFolder, bool? showParentFolder, bool? showRootFolder)
            :this(rootFolderId)
        {
            this.includeCurrentFolder = includeCurrentFolder;
            this.showParentFolder = showParentFolder;
            this.showRootFolder = showRootFolder;
        }

        private ORM<EntityType> orm = new ORM<EntityType>();
        protected abstract string[] RootFolderName { get; }
        private string rootFolderId;
        protected virtual string RootFolderId { get { return this.rootFolderId; } }
        protected virtual bool CanSearch { get { return true; } }
        /// <summary>
        /// Maps a category path to the folder id it stands for. AddCachedPath fills it and
        /// GetSubFolders(path, ...) reads it; a path never cached lists no sub-folders.
        /// </summary>
        protected Dictionary<string[], string> cachedFolderIds;
        private bool? includeCurrentFolder;
        /// <summary>
        /// Example: built with includeCurrentFolder false, this returns false whatever the settings
        /// say; built with null, ShowCurrentFolderInPickers is read again on every access.
        /// </summary>
        protected virtual bool IncludeCurrentFolder 
        { 
            get
            {
                if (this.includeCurrentFolder.HasValue)
                {
                    return this.includeCurrentFolder.Value;
                }
                return TorveNor.ServiceLayer.ModuleSettingsAccessor<DesignerSettings>.GetSettings().ShowCurrentFolderInPickers;
            } 
        }
        private bool? showParentFolder;
        protected virtual bool IncludeParentFolder
        {
            get
            {
                if (this.showParentFolder.HasValue)
                {
                    return this.showParentFolder.Value;
                }
                return TorveNor.ServiceLayer.ModuleSettingsAccessor<DesignerSettings>.GetSettings().ShowParentFolderInPickers;
            }
        }
        private bool? showRootFolder;
        protected virtual bool IncludeRootFolder 
        {
            get
            {
                if (this.showRootFolder.HasValue)
                {
                    return this.showRootFolder.Value;
                }
                return TorveNor.ServiceLayer.ModuleSettingsAccessor<DesignerSettings>.GetSettings().ShowRootFolderInPickers;
            } 
        }
        protected const string PARENT_FOLDER_NAME = "[Parent Folder]";
        protected const string CURRENT_FOLDER_NAME = "[Current Folder]";
        protected const string ROOT_FOLDER_NAME = "[Root Folder]";

        /// <summary>
        /// With no RootFolderName, the roots are the sub-folders of RootFolderId. Otherwise the
        /// whole RootFolderName path is mapped to RootFolderId and only its first name is returned.
        /// Example: RootFolderName {"A","B"} caches {"A","B"} to the root id and returns {"A"}.
        /// </summary>
        public override string[] GetRootCategories(string flowId, string folderId)
        {
            var newArray = RootFolderName;
            if (newArray == null || newArray.Length == 0) return this.GetSubCategories(new string[0], flowId, folderId); //get root folders
            
            //if you specify a root array, we'll assume the root folder IS the x folders. All folders in that folder are categories.
            this.AddCachedPath(newArray, this.RootFolderId); 
            return new string[] { newArray[0] };
        }
        public override string[] GetSubCategories(string[] nodes, string flowId, string folderId)
        {
            return this.GetSubCategories(nodes, flowId, folderId, false);
        }

        protected abstract TorveNor.Utilities.Storage<string, string>[] GetSubFolders(string folderId);

        private string[] GetSubCategories(string[] nodes, string flowId, string folderId, bool forSearch)
        {
            if (nodes == null) nodes = new string[0];
            string[] rootName = this.RootFolderName;
            // A path that fails the ArraysStartSame check against RootFolderName gets no
            // categories.
            if (rootName != null && !nodes.ToArray().ArraysStartSame(rootName)) return new string[0];

            // While the path is shorter than RootFolderName, the next fixed name is the only
            // child. Example: rootName {"A","B"} with nodes {} gives {"A"}, and with nodes {"A"}
            // gives {"B"}.
            if (rootName != null && rootName.Length != 0 && nodes.Length < rootName.Length)
                return new string[] { rootName[nodes.Length] };

            // Only once the path has reached the end of the fixed names are real folders listed.
            Storage<string, string>[] subFolders = this.GetSubFolders(nodes, folderId, forSearch);
            if (subFolders == null || subFolders.Length == 0) return new string[0];
            List<string> returnList = new List<string>();
            foreach (Storage<string, string> folder in subFolders)
            {
                // First is the name shown and Second the folder id; caching the extended path is
                // what lets the next GetSubCategories call, one level deeper, resolve that folder.
                this.AddCachedPath(nodes.Concat(new string[] { folder.First }).ToArray(), folder.Second);
                returnList.Add(folder.First);
            }
            return returnList.ToArray();
        }

        protected virtual EntityType[] SearchSteps(string searchString)
        {
            // By default a search is a case-insensitive substring match on the entity_name field.
            return orm.Fetch(new FieldWhereCondition("entity_name", QueryMatchType.ContainsWithoutCase, searchString));
        }

        public override FlowStepToolboxInformation[] SearchSteps(string flowId, string folderId, string searchString, int maxRecords)
        {
            // Subclasses turn search off by overriding CanSearch.
            if (!this.CanSearch)
            {
                return  new FlowStepToolboxInformation[0];
            }

            EntityType[] stepsFromORM = this.SearchSteps(searchString);
            // Folder entities flagged Hidden are dropped; entities that are not folder entities
            // always pass.
            stepsFromORM = stepsFromORM.Where((entity) => {
                return !(entity is AbstractFolderEntity) || !((entity as AbstractFolderEntity).Hidden);
            }).ToArray();

            var searchTypes = new EntityTypeInfo[] { new EntityTypeInfo() { EntityTypeName = typeof(EntityType).FullName } };
             
            // A second search through the folder service, limited to EntityType's full name. Its
            // hits whose id matches no primary key among the ORM results are fetched one by one
            // and added.
            var resultEntityHeaderData = FolderService.Instance.SearchEntities(UserContextHolder.GetCurrent(), searchString, searchTypes, true, false, null, null, false, false, null, null, new string[0], null, null);
            List<EntityType> addedEntitiesFromSearch = new List<EntityType>();
            foreach (EntityHeaderData ent in resultEntityHeaderData)
            {
                if (!stepsFromORM.Any((e) => { return e.GetPrimaryKeyValue(false).Equals(ent.Id); }))
                {
                    addedEntitiesFromSearch.Add(orm.Fetch(ent.Id));
                }
            }

            if (addedEntitiesFromSearch.Count > 0)
            {
                // Union merges the two lists and leaves out duplicates.
                stepsFromORM = stepsFromORM.Union(addedEntitiesFromSearch).ToArray();
            }
            
            List<FlowStepToolboxInformation> returnInformation = new List<FlowStepToolboxInformation>();

            foreach (EntityType ent in stepsFromORM)
            {
                // An entity for which GetInfoForEntity gives null or an empty array is left out of
                // the results.
                FlowStepToolboxInformation[] info = this.GetInfoForEntity(ent, new string[0], flowId);
                if (info != null && info.Length > 0)
                {
                    List<string> nodes = new List<string>();
                    // Folder names are collected upward from the entity's folder until there is no
                    // parent or a folder named "Catalog" is reached. They are then reversed so the
                    // path reads from the top. Example: an entity in X, under Y, under Catalog
                    // gives {"Y","X"}.
                    if (ent is AbstractFolderEntity && (ent as AbstractFolderEntity).EntityFolderID != null)
                    {
                        Folder curFolder = (ent as AbstractFolderEntity).GetFolder();
                        while (curFolder != null && curFolder.FolderName != "Catalog")
                        {
                            nodes.Add(curFolder.FolderName);
                            curFolder = curFolder.GetFolder();
                        }
                    }
                    nodes.Reverse();
                    string[] nodesArray = nodes.ToArray();

                    foreach (FlowStepToolboxInformation toolboxInfo in info)
                    {
                        // Every info item for this entity gets the same node path.
                        toolboxInfo.StepNode = nodesArray;
                    }

                    returnInformation.AddRange(info);
                }
            }
            return returnInformation.ToArray();
        }

        protected abstract FlowStepToolboxInformation[] GetInfoForEntity(EntityType entity, string[] nodes, string designerEntityId);
        
        /// <summary>
        /// A null path is ignored; caching the same path again replaces the earlier folder id.
        /// </summary>
        protected void AddCachedPath(string[] path, string folderId)
        {
            if(path != null)
            {
                this.cachedFolderIds[path] = folderId;
            }
        }

        /// <summary>
        /// An empty path lists RootFolderId's children directly, with no added entries and no
        /// lookup of currentFolderId; any other path must already be cached.
        /// </summary>
        protected Storage<string, string>[] GetSubFolders(string[] path, string currentFolderId, bool forSearch)
        {
            if (path == null || path.Length == 0)
            {
                return GetSubFolders(this.RootFolderId);
            }

            if (!this.cachedFolderIds.ContainsKey(path))
            {
                return new Storage<string, string>[0];
            }

            StorageList<string, string> folders = new StorageList<string, string>();

            // If the current folder lookup gives null, the result is empty, real sub-folders
            // included.
            var curFolder = EntityServiceHelper.GetByID<Folder>(FolderService.Instance, UserContextHolder.GetCurrent(), currentFolderId);

            if (curFolder == null)
            {
                return folders.ToArray();
            }
            
            // Real sub-folders go in first. The added entries are each inserted at index 0
            // afterwards, so with all three on, the order is root, parent, current, then real
            // folders.
            folders.AddRange(this.GetSubFolders(this.cachedFolderIds[path]) ?? new Storage<string, string>[0]);

            // The current folder is offered only at exactly the RootFolderName level, and only
            // when none of its parent folders has the id RootFolderId. A FolderNotFoundException
            // just skips the entry.
            if (this.IncludeCurrentFolder && path.AreEqual<string>(RootFolderName) && !string.IsNullOrEmpty(currentFolderId))
            {
                try
                {
                    if ((FolderService.GetParentFolders(UserContextHolder.GetCurrent(), curFolder)).FirstOrDefault((ParentFolderData p) => p.FolderId == RootFolderId) == null)
                    {
                        folders.Insert(0, new Storage<string, string>(CURRENT_FOLDER_NAME, curFolder.FolderID));
                    }
                }
                catch (FolderNotFoundException)
                {
                     
                }
            }

            // Left out during search. EntityFolderID is the current folder's parent; path.Length
            // >= 1 also means this needs a non-empty RootFolderName.
            if (this.IncludeParentFolder && !forSearch && path.Length >= 1 && path.AreEqual<string>(RootFolderName) && curFolder != null && !string.IsNullOrWhiteSpace(curFolder.EntityFolderID))
            {
                String entityFolderId = curFolder.EntityFolderID;
                if (!String.IsNullOrWhiteSpace(entityFolderId))
                {
                    try
                    {
                        // Permissions are read through a SystemUserContext for the current user's
                        // account; the entry needs the CanUse bit set.
                        var effectivePerm = FolderService.GetAccountEffectivePermissionInternal(new SystemUserContext(), entityFolderId, UserContextHolder.GetCurrent().GetAccount().AccountID);
                        //checking for read permissions to see parent folder.
                        if ((FolderPermission.CanUse & effectivePerm) == FolderPermission.CanUse)
                        {
                            var parentFolder = FolderService.Instance.GetByID(UserContextHolder.GetCurrent(), entityFolderId);
                            // If the parent itself has a parent, CanUse is also required on that
                            // folder; a parent with no parent of its own is added without that
                            // second check.
                            if (parentFolder != null && !String.IsNullOrWhiteSpace(parentFolder.EntityFolderID))
                            {
                                var parentFolderEffectivePerm = FolderService.GetAccountEffectivePermissionInternal(new SystemUserContext(), parentFolder.EntityFolderID, UserContextHolder.GetCurrent().GetAccount().AccountID);
                                //checking for read permissions to see parent folder.
                                if ((FolderPermission.CanUse & parentFolderEffectivePerm) == FolderPermission.CanUse)
                                {
                                    folders.Insert(0, new Storage<string, string>(PARENT_FOLDER_NAME, entityFolderId));
                                }
                            }
                            else
                            {
                                folders.Insert(0, new Storage<string, string>(PARENT_FOLDER_NAME, entityFolderId));
                            }
                        }
                    }
                    catch (FolderNotFoundException)
                    {
                    }
                }
            }

            if (this.IncludeRootFolder && path.AreEqual<string>(RootFolderName))
            {
                // The root entry carries an empty folder id, not RootFolderId.
                folders.Insert(0, new Storage<string, string>(ROOT_FOLDER_NAME, String.Empty));
            }

            return folders.ToArray();
        }

        /// <summary>
        /// This factory never offers favorite steps.
        /// </summary>
        public override FlowStepToolboxInformation[] GetFavoriteSteps(string flowId, string folderId)
        {
            return new FlowStepToolboxInformation[0];
        }

        private sealed class StringArrayComparer : IEqualityComparer<string[]>
        {
            public bool Equals(string[] x, string[] y)
            {
                // Two null arrays are equal; otherwise the lengths must match and each pair of
                // elements must match, ignoring case under the invariant culture.
                if (x == null && y == null) return true;
                else if (x == null || y == null || x.Length != y.Length) return false;
                else
                {
                    for (int i = 0; i < x.Length; i++)
                    {
                        if (!String.Equals(x[i], y[i], StringComparison.InvariantCultureIgnoreCase)) return false;
                    }
                    return true;
                }
            }

            public int GetHashCode(string[] array)
            {
                if (array == null || array.Length == 0) return 0;
                int hashCode = 0;
                for (int i = 0; i < array.Length; i++)
                {
                    // The hash XORs the element hashes, with null or empty elements counting as 0.
                    // Order does not matter here, so {"a","b"} and {"b","a"} hash the same while
                    // Equals still tells them apart.
                    hashCode ^= String.IsNullOrEmpty(array[i]) ? 0 : array[i].GetHashCode();
                }
                return hashCode;
            }
        }   
    }
}
