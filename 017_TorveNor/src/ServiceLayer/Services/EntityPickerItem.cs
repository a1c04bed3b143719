/*
 * Serializable picker entries for entities and favorites, a folder variant that also carries
 * HasSubFolders, and a result wrapper holding an item array with a HasNext flag. Constructors copy
 * identifying fields from headers, tree folders or favorites, can load an icon and thumbnail, and
 * set the favorite type.
 */
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using System;
using System.Runtime.Serialization;
using TorveNor.ServiceLayer.Services.Image;

namespace TorveNor.ServiceLayer.Services
{

    [DataContract]
    [KnownType(typeof(EntityPickerFolder))]
    public class EntityPickerItem
    {
        private static readonly Log log = new Log(typeof(EntityPickerItem));

        /// <summary>
        /// Leaves every property at its default value.
        /// </summary>
        public EntityPickerItem() { }

        public EntityPickerItem(EntityHeaderData entityHeaderData, bool loadThumbnail = false, bool loadIcon = false)
        {
            Id = entityHeaderData.Id;
            EntityName = entityHeaderData.EntityName;
            FolderId = entityHeaderData.FolderID;
            Hidden = entityHeaderData.Hidden;
            LoadImages(entityHeaderData.TypeName, entityHeaderData.Id, loadThumbnail, loadIcon);
            // The favorite type is looked up once for each item constructed, even when images are
            // not loaded.
            FavoriteType = FavoritesManager.GetFavoriteType(FavoriteReferenceType.Entity, Id);
        }

        /// <summary>
        /// Favorites carry no folder or hidden flag, so FolderId stays null and Hidden stays false.
        /// </summary>
        public EntityPickerItem(FavoriteReturn favorite, bool loadThumbnail = false, bool loadIcon = false)
        {
            Id = favorite.ReferenceId;
            EntityName = favorite.Name;
            LoadImages(favorite.ReferenceIdType, favorite.ReferenceId, loadThumbnail, loadIcon);
            FavoriteType = favorite.FavoriteType;
        }

        /// <summary>
        /// Load failures are logged and swallowed, so the item is still built. If the icon load
        /// throws, the thumbnail is not attempted, and both can stay null.
        /// </summary>
        protected void LoadImages(string typeName, string entityId, bool loadThumbnail, bool loadIcon = false)
        {
            try
            {
                if (loadIcon)
                {
                    Icon = FolderService.Instance.GetImageForAnyEntity(UserContextHolder.GetCurrent(), typeName, entityId, EntityImageType.Icon);
                }
                if (loadThumbnail)
                {
                    Thumbnail = FolderService.Instance.GetImageForAnyEntity(UserContextHolder.GetCurrent(), typeName, entityId, EntityImageType.Thumbnail);
                }
            }
            catch (Exception ex)
            {
                log.Error(ex, "Fail to load icon/thumbnail for entity");
            }
        }

        [DataMember]
        public string Id { get; set; }
        
        [DataMember]
        public string EntityName { get; set; }

        [DataMember]
        public string FolderId { get; set; }

        [DataMember]
        public bool Hidden { get; set; }

        [DataMember]
        public ImageInfo Icon { get; set; }

        [DataMember]
        public ImageInfo Thumbnail { get; set; }

        [DataMember]
        public FavoriteType FavoriteType { get; set; }
    }

    [DataContract]
    public class EntityPickerFolder : EntityPickerItem
    {
        public EntityPickerFolder()
        {
        }

        public EntityPickerFolder(FolderForTree folder, bool loadThumbnail = false, bool loadIcon = false)
        {
            Id = folder.FolderID;
            EntityName = folder.FolderName;
            // Type.ToString gives the full type name here, the same form IsFolderPicker compares
            // against.
            LoadImages(typeof(Folder.Folder).ToString(), folder.FolderID, loadThumbnail, loadIcon);
            FavoriteType = FavoritesManager.GetFavoriteType(FavoriteReferenceType.Entity, Id);
            // Only this constructor sets HasSubFolders; the favorite-based folder leaves it false.
            HasSubFolders = folder.HasSubFolders;
        }

        public EntityPickerFolder(FavoriteReturn favorite, bool loadThumbnail = false, bool loadIcon = false)
        {
            Id = favorite.ReferenceId;
            EntityName = favorite.Name;
            LoadImages(typeof (Folder.Folder).ToString(), favorite.ReferenceId, loadThumbnail, loadIcon);
            FavoriteType = favorite.FavoriteType;
        }

        [DataMember]
        public bool HasSubFolders { get; set; }
    }

    [DataContract]
    public class EnitytPickerItemsResult
    {
        [DataMember]
        public EntityPickerItem[] Items { get; set; }
        [DataMember]
        public bool HasNext { get; set; }
    }
}
