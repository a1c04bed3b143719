using TorveNor.ServiceLayer.Services.Image;

namespace TorveNor.ServiceLayer
{
    /// <summary>
    /// The images shown for platform entities: an entity's own images when it provides them,
    /// else the stored icons of the platform, referred to by name ("entity icons|name.svg").
    /// </summary>
    public static class PlatformEntityImageProvision
    {
        private const string ENTITY_ICONS_FOLDER = "entity icons";
        private const string DEFAULT_ENTITY_IMAGE_ID = "flow step images|general.svg";

        /// <summary>
        /// The stored icon of this name, e.g. "folder" or "document".
        /// </summary>
        public static ImageInfo GetEntityIcon(string iconName)
        {
            return new ImageInfo { ImageType = ImageInfoType.StoredImage, ImageId = ENTITY_ICONS_FOLDER + "|" + iconName + ".svg" };
        }

        /// <summary>
        /// Shown for an element that has no preview.
        /// </summary>
        public static ImageInfo GetNoPreviewIcon()
        {
            return GetEntityIcon("no-preview");
        }

        /// <summary>
        /// Shown for an entity that gives no image of its own, whatever the kind of image asked for.
        /// </summary>
        public static ImageInfo GetDefaultEntityImage(EntityImageType imageType = EntityImageType.Icon)
        {
            return new ImageInfo { ImageType = ImageInfoType.StoredImage, ImageId = DEFAULT_ENTITY_IMAGE_ID };
        }

        /// <summary>
        /// The provider's image of the kind asked for; null when it has none.
        /// </summary>
        public static ImageInfo GetFromImageProvider(IPlatformEntityImageProvider imageProvider, EntityImageType imageType)
        {
            switch (imageType)
            {
                case EntityImageType.Thumbnail:
                    return imageProvider.GetThumbnailImage();
                case EntityImageType.FullImage:
                    return imageProvider.GetFullImage();
                default:
                    return imageProvider.GetIcon();
            }
        }
    }
}
