// Silverlight's BitmapImage.SetSource(Stream) on WPF, and the image extenders that load a document, stored image or address into an Image
using System;
using System.IO;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace NorbeTix.UI
{
    public static partial class ImageExtenders
    {
        /// <summary>
        /// Decodes the image from the stream, which it reads at once.
        /// </summary>
        public static void SetSource(this BitmapImage image, Stream stream)
        {
            image.BeginInit();
            image.CacheOption = BitmapCacheOption.OnLoad;
            image.StreamSource = stream;
            image.EndInit();
        }

        public static void SetSourceFromDocument(this Image image, string documentId)
        {
            image.SetSourceFromBuffer(SilverServices.ImageService.GetImageFromDocument(SilverServices.Context, documentId));
        }

        public static void SetSourceFromStoredImage(this Image image, string imageId)
        {
            image.SetSourceFromBuffer(SilverServices.ImageService.GetStoredImageById(SilverServices.Context, imageId));
        }

        /// <summary>
        /// Loads the picture at the address; an empty address shows the missing placeholder, one
        /// that cannot be downloaded or decoded the error placeholder.
        /// </summary>
        public static void SetSourceFromUrl(this Image image, string url)
        {
            if (image == null)
                return;
            if (string.IsNullOrWhiteSpace(url))
            {
                SetMissingPlaceholder(image);
                return;
            }
            var src = new BitmapImage(new Uri(url, UriKind.RelativeOrAbsolute));
            SetImagePlaceholderProperty(image, null);
            src.DownloadFailed += (s, args) => SetErrorPlaceholder(image);
            src.DecodeFailed += (s, args) => SetErrorPlaceholder(image);
            image.Source = src;
        }

        private static void SetMissingPlaceholder(Image image)
        {
            image.Source = null;
            SetImagePlaceholderProperty(image, "missing");
        }

        private static void SetErrorPlaceholder(Image image)
        {
            image.Source = null;
            SetImagePlaceholderProperty(image, "error");
        }
    }
}
