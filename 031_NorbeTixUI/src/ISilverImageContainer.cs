/*
 * Told the outcome of an image load: loaded, failed, or not found.
 */
namespace NorbeTix.UI
{
    public interface ISilverImageContainer
    {
        void ImageLoaded();
        void ErrorLoadingImage();
        void ImageNotFound();
    }
}
