/*
 * Collects every non-folder entity under a folder tree and returns them in the order produced by
 * DependencySort. LoadAllFolderEntities fetches the folder and checks CanDelete. It then loads the
 * EntityHeaderData rows filed under that folder and recurses into each subfolder the account can
 * delete, accumulating into this instance's lists. GetSortedEntityHeaderData runs one load,
 * converts the entities to EntitySortInfo, sorts them and maps the result back to the loaded
 * objects, keeping the sorter's Errors.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;

namespace TorveNor.ServiceLayer
{
    public class FolderEntityInfo
    {
        private static Log log = new Log(typeof(FolderEntityInfo));

        public FolderEntityInfo()
        {
            this.EntityHeaderData = new List<EntityHeaderData>();
            this.FolderIds = new List<string>();
            this.SortedEntityHeaderData = new List<EntityHeaderData>();
            this.Errors = new List<string>();
        }

        public List<EntityHeaderData> EntityHeaderData { get; set; }
        public List<string> FolderIds { get; set; }
        public List<EntityHeaderData> SortedEntityHeaderData { get; set; }
        public List<string> Errors { get; set; }

        /// <summary>
        /// Results accumulate across recursive calls on one instance. Subfolder ids are added
        /// before recursing and the starting folder last, so root R with child C and grandchild G
        /// gives FolderIds C, G, R.
        /// </summary>
        public void LoadAllFolderEntities(AbstractUserContext userContext, ORM<Folder> folderOrm, string folderId)
        {
            if (String.IsNullOrEmpty(folderId)) throw new ArgumentNullException("folderId");
            if (userContext == null) throw new ArgumentNullException("userContext");

            Folder folder;
            try
            {
                folder = folderOrm.Fetch(folderId);
            }
            catch (Exception e)
            {
                // A failed fetch is wrapped here, while a null result is reported separately as
                // FolderNotFoundException carrying the id.
                throw new LoggedException("error fetching folder '" + folderId + "'", e);
            }

            if (folder == null)
            {
                FolderNotFoundException ex = new FolderNotFoundException("folder '" + folderId + "' was not found");
                ex.FolderID = folderId;
                throw ex;
            }

            log.Debug("ensuring that user have 'CanDelete' permission to folder '" + folderId + "'");
            // This also runs on each recursive call, so every subfolder is checked again after
            // VerifyAccountPermission passed for it.
            FolderService.EnsureUserContextPermissions(userContext, folderId, FolderPermission.CanDelete);
            
            EntityHeaderData[] entities = (EntityHeaderData[]) folderOrm.Fetch(typeof (EntityHeaderData),
                new WhereCondition[] {
                    new FieldWhereCondition(
                        "entity_folder_id",
                        QueryMatchType.Equals,
                        folderId)
                    {
                        FieldConverter = new KeyFieldConverter()
                    }
                }, false, false, false);

            if (entities != null && entities.Length > 0)
            {
                foreach (var entity in entities)
                {
                    if (entity.TypeName != typeof(Folder).FullName)
                    {
                        if (!EntityHeaderData.Any(t => t.Id == entity.Id))
                            EntityHeaderData.Add(entity);
                    }
                    else
                    {
                        // Checking FolderIds before recursing stops any folder being walked twice,
                        // which also ends the walk when a folder is reached again through a loop.
                        if (!FolderIds.Any(t => t == entity.Id ))
                        {
                            Account account = userContext.GetAccount();
                            bool canDelete = FolderPermissionHelper.VerifyAccountPermission(entity.Id, account, FolderPermission.CanDelete);
                            // Subfolders without CanDelete are skipped without error, so their
                            // contents are left out of EntityHeaderData.
                            if (canDelete)
                            {
                                FolderIds.Add(entity.Id);
                                LoadAllFolderEntities(userContext, folderOrm, entity.Id);
                            }
                        }
                    }
                }
            }
            
            if (!FolderIds.Any(t => t == folderId))
            {
                FolderIds.Add(folderId);
            }
        }

        public static FolderEntityInfo GetSortedEntityHeaderData(AbstractUserContext userContext, ORM<Folder> folderOrm, string folderId)
        {
            FolderEntityInfo folderEntityInfo = new FolderEntityInfo();
            folderEntityInfo.LoadAllFolderEntities(userContext, folderOrm, folderId);

            // With nothing loaded the sort is skipped, and SortedEntityHeaderData and Errors stay
            // the empty lists from the constructor.
            if (folderEntityInfo.EntityHeaderData?.Count() > 0)
            {
                DependencySort sortUtility = new DependencySort(folderEntityInfo.ConvertToEntitySortInfo());
                List<EntitySortInfo> entitySorts = sortUtility.GetSortedEntities();
                folderEntityInfo.SortedEntityHeaderData = folderEntityInfo.ConvertToEntityHeaderData(entitySorts);
                folderEntityInfo.Errors = sortUtility.Errors;
            }

            return folderEntityInfo;
        }

        private List<EntitySortInfo> ConvertToEntitySortInfo()
        {
            List<EntitySortInfo> list = new List<EntitySortInfo>();
            foreach (var entity in this.EntityHeaderData)
            {
                list.Add(new EntitySortInfo(entity?.Id, entity?.TypeName));
            }

            return list;
        }

        /// <summary>
        /// Rebuilds the sorted order from the loaded objects; sorted ids with no loaded match are
        /// dropped.
        /// </summary>
        private List<EntityHeaderData> ConvertToEntityHeaderData(List<EntitySortInfo> entitySortsInfo)
        {
            List<EntityHeaderData> list = new List<EntityHeaderData>();
            foreach (var entity in entitySortsInfo)
            {
                var entityData = this.EntityHeaderData?.FirstOrDefault(t => t.Id == entity.Id);
                if (entityData != null)
                {
                    list.Add(entityData);
                }
            }

            return list;
        }
    }
}
