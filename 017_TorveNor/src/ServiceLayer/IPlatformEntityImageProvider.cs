/*
 * Supplies an entity's thumbnail, full image and icon, each as an ImageInfo.
 */
using TorveNor.ServiceLayer.Services.Image;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer {
    public interface IPlatformEntityImageProvider {

        ImageInfo GetThumbnailImage();

        ImageInfo GetFullImage();

        ImageInfo GetIcon();
    }
}
