/*
 * Collects every entity header under a folder tree and puts them into an order, gathering
 * dependency problems as error strings. LoadAllFolderEntities first checks CanDelete permission on
 * the folder, then reads its direct children. It descends into each subfolder the account may
 * delete and records every folder id it visits in FolderIds. GetSortedFolderEntities calls it and
 * asks one instance per type name for an import order. It groups the entities by that order,
 * highest first. SortDependiencies then walks each group and places in-group users of an entity
 * ahead of the entity. It records cycles and users outside the loaded set in Errors.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Design.Properties;
using TorveNor.Utilities;
using RenroNix;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer
{
    public class SortedFolderEntityInfo
    { 
        private static Log log = new Log(typeof(SortedFolderEntityInfo));
        
        /// <summary>
        /// Starts empty and is replaced as a whole by GetSortedFolderEntities with the final
        /// ordering.
        /// </summary>
        public List<EntitySortInfo> SortedEntityInfos = new List<EntitySortInfo>();
        public SortedFolderEntityInfo()
        {
            this.FolderIds = new List<string>();
            this.Errors = new List<string>();
        }
        
        public List<string> FolderIds {get; set;}
        public List<string> Errors {get; set;}

        /// <summary>
        /// Instance method because each recursive call adds to this object's FolderIds. Each call
        /// returns the headers of its own folder plus those of permitted subfolders. The folder's
        /// own header is not included.
        /// </summary>
        public EntityHeaderData[] LoadAllFolderEntities(AbstractUserContext userContext, ORM<Folder> folderOrm, string folderId)
        {
            List<EntityHeaderData> entities = new List<EntityHeaderData>();
            if (string.IsNullOrEmpty(folderId))
            {
                // The folderId check comes before the userContext check, so a call with both
                // missing reports folderId.
                throw new ArgumentNullException($"folderId");
            }
            if (userContext == null)
            {
                throw new ArgumentNullException($"userContext");
            }

            Folder folder;
            try
            {
                folder = folderOrm.Fetch(folderId, false);
            }
            catch (Exception e)
            {
                // Any failure from the ORM is wrapped, so callers see LoggedException rather than
                // the original exception type.
                throw new LoggedException($"error fetching folder '{folderId}'", e);
            }
            if (folder == null)
            {
                throw new FolderNotFoundException($"folder '{folderId}' was not found")
                {
                    FolderID = folderId
                };
            }
            
            log.Debug($"ensuring that user have 'CanDelete' permission to folder '{folderId}'");
            // Runs for every folder visited, including each recursive call, so every descended
            // folder needs CanDelete.
            FolderService.EnsureUserContextPermissions(userContext, folderId, FolderPermission.CanDelete);
            
            var folderChildren = folderOrm.Fetch(typeof(EntityHeaderData), new WhereCondition[] { new FieldWhereCondition("entity_folder_id", QueryMatchType.Equals, folderId) { FieldConverter = new KeyFieldConverter() } }) as EntityHeaderData[];
            if (folderChildren != null && folderChildren.Any()) {
                foreach(var entity in folderChildren) {      
                    // Skips a child already collected in this call, including one that came back
                    // from an earlier subfolder; the lists returned by recursion are appended
                    // without this check.
                    if (!entities.Any(t => t.Id == entity.Id)) {
                        entities.Add(entity);
                    }
                    // A subfolder's header is kept even when the account lacks CanDelete on it,
                    // but its contents are not loaded and its id is not added to FolderIds.
                    if (entity.TypeName == typeof(Folder).FullName) { 
                        var account = userContext.GetAccount();
                        if (FolderPermissionHelper.VerifyAccountPermission(entity.Id, account, FolderPermission.CanDelete)) {
                            this.FolderIds.Add(entity.Id);
                            entities.AddRange(LoadAllFolderEntities(userContext, folderOrm, entity.Id) ?? new EntityHeaderData[0]);
                        }
                    }
                }
            }
            // Subfolder ids are added before recursing, so this adds each folder after its
            // descendants. For root R containing S, which contains U, FolderIds ends as S, U, R.
            if (!this.FolderIds.Any(t => t == folderId)) {
                this.FolderIds.Add(folderId);
            }
            return entities.ToArray();
        } 

        public static SortedFolderEntityInfo GetSortedFolderEntities(AbstractUserContext userContext, ORM<Folder> folderOrm, string folderId)
        {
            var folderEntityInfo = new SortedFolderEntityInfo();
            var entities = folderEntityInfo.LoadAllFolderEntities(userContext, folderOrm, folderId);

            // Caches one instance per type name so GetImportOrder is asked of a single object per
            // type. A type name that cannot be resolved or instantiated throws and ends the whole
            // sort.
            Dictionary<string, IORMEntity> entityTypeInstances = new Dictionary<string, IORMEntity>();

            List<EntitySortInfo> allEntities = new List<EntitySortInfo>();

            if (entities != null && entities.Count() > 0)
            {            
                var dynamicOrm = new DynamicORM();
                foreach (var entity in entities)
                {
                    if (!entityTypeInstances.ContainsKey(entity.TypeName))
                        entityTypeInstances[entity.TypeName] = null;

                    IORMEntity entityInstance = entityTypeInstances[entity.TypeName];
                    if (entityInstance == null)
                    {
                        Type entityType = TypeUtilities.FindTypeByFullName(entity.TypeName);
                        entityInstance = entityTypeInstances[entity.TypeName] = Activator.CreateInstance(entityType) as IORMEntity;
                    }
                    var entitySortInfo = new EntitySortInfo(entity.Id, entity.TypeName)
                    {
                        EntityName = entity.EntityName,
                        Order = entityInstance.GetImportOrder(),
                        EntityHeaderData = entity
                    };
                    allEntities.Add(entitySortInfo);
                }
            }
            
            // Groups keep the order of allEntities inside them. For example, orders 3, 1, 3 give a
            // group of the two order-3 entities first, then the order-1 entity.
            var orderedEntities = from x in allEntities
                group x by x.Order into s
                orderby s.Key descending
                select s;

            // Both lists are shared across all groups, so an entity placed or marked while one
            // group is handled stays so for later groups.
            var sortedEntities = new List<EntitySortInfo>();
            var dependentEntities = new List<EntitySortInfo>();
            
            foreach (var g in orderedEntities)
            {
                var itemsInGroup = g.ToArray();
                SortDependiencies(folderEntityInfo, sortedEntities, allEntities, dependentEntities, itemsInGroup);
            }
            
            folderEntityInfo.SortedEntityInfos = sortedEntities;

            return folderEntityInfo;
        }

        /// <summary>
        /// Places each item of itemsInGroup into sortedEntities unless it is already there. Before
        /// that, it recursively places the items of the same group that depend on it, so users come
        /// before what they use. dependentEntities marks entities whose dependencies are being
        /// handled, which lets the method detect cycles.
        /// </summary>
        static void SortDependiencies(SortedFolderEntityInfo folderEntityInfo, List<EntitySortInfo> sortedEntities, List<EntitySortInfo> allEntities,
            List<EntitySortInfo> dependentEntities, EntitySortInfo[] itemsInGroup)
        {
            foreach (var entity in itemsInGroup)
            {
                ModuleResourceDependency[] dependencies = ModuleResourceDependency.GetDependenciesToObject(entity.TypeName, entity.Id);
                
                if(dependencies?.Length > 0) 
                {
                    // An entity that is already marked but not yet placed has been reached again
                    // through its own users. For example, with A and B using each other in one
                    // group, the walk goes A, then B, then A, and records this error.
                    if (dependentEntities.Any(t => t.Id == entity.Id) && !sortedEntities.Any(t => t.Id == entity.Id))
                    {
                        folderEntityInfo.Errors.Add($"Recurssive dependencies found for entity '{dependencies[0].ToEntityName}'");
                    }
                    
                    // Marking the entity before recursing ends the recursion on a cycle: the
                    // second visit skips this block and only places the entity.
                    if (!dependentEntities.Any(t => t.Id == entity.Id))
                    {
                        dependentEntities.Add(entity);
                        List<EntitySortInfo> list = itemsInGroup.Where(t => dependencies.Select(d => d.FromEntityId).Contains(t.Id))
                            .ToList();
                        
                        // The recursion runs whenever any dependency points to an item in this
                        // same group, so those in-group users are sorted first.
                        if (list != null && list.Count() > 0) {
                            SortDependiencies(folderEntityInfo, sortedEntities, allEntities, dependentEntities, list.ToArray());
                        }
                        {
                            // Collects dependencies whose user is not among the loaded entities.
                            // For example, an entity used by X and Y when only X is in the folder
                            // tree gives "<name> is used by Y." This block runs whether or not
                            // in-group users were found.
                            var allDependenciesToDelete = dependencies.Where(p => allEntities.All(p2 => p2.Id != p.FromEntityId));
                            if (allDependenciesToDelete.Count() > 0) {
                                folderEntityInfo.Errors.Add(dependencies[0].ToEntityName + " is used by " + string.Join(", ", allDependenciesToDelete.Select(t => t.FromEntityName).ToArray()) + ".");
                            }
                        }
                    }
                }
                // The check keeps an entity from being placed twice when it was already added
                // while handling an entity that uses it.
                if (!sortedEntities.Any(t => t.Id == entity.Id))
                {
                    sortedEntities.Add(entity);
                }
            }
        }
    }
}
