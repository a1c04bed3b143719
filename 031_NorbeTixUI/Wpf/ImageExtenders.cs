// Silverlight's BitmapImage.SetSource(Stream) on WPF
using System.IO;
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
    }
}
