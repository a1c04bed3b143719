// Silverlight's BitmapImage.SetSource(Stream) on WPF, and the image setters and placeholders that ImageExtenders calls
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
            image.SetSourceFromService(() => SilverServices.ImageService.GetImageFromDocument(SilverServices.Context, documentId));
        }

        public static void SetSourceFromStoredImage(this Image image, string imageId)
        {
            image.SetSourceFromService(() => SilverServices.ImageService.GetStoredImageById(SilverServices.Context, imageId));
        }

        /// <summary>
        /// The image service fetches the picture at the address; an empty address shows the missing placeholder.
        /// </summary>
        public static void SetSourceFromUrl(this Image image, string url)
        {
            if (string.IsNullOrWhiteSpace(url))
            {
                image.SetSourceFromBuffer(null);
                return;
            }
            image.SetSourceFromService(() => SilverServices.ImageService.GetImageFromUrl(SilverServices.Context, url));
        }

        /// <summary>
        /// A service that fails shows the error placeholder; no picture shows the missing one.
        /// </summary>
        private static void SetSourceFromService(this Image image, Func<byte[]> load)
        {
            byte[] buffer;
            try
            {
                buffer = load();
            }
            catch (Exception)
            {
                SetErrorPlaceholder(image);
                return;
            }
            image.SetSourceFromBuffer(buffer);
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
