/*
 * Extension methods that turn an ImageInfo, according to its ImageType, into raw bytes or into the
 * source of an Image control. Loading from a buffer decodes it into a BitmapImage. Empty input or
 * a failed decode marks the image with a placeholder string held in an attached property, and each
 * placeholder change is reported to any ISilverImageContainer provided for the image.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Controls;
using System.IO;
using TorveNor.Utilities;
using System.Xml.Serialization;
using System.IO.IsolatedStorage;
using TorveNor;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Services.Image;
using NorbeTix.UI.Providers;

namespace NorbeTix.UI
{
    public static partial class ImageExtenders
    {
        /// <summary>
        /// Raw data is returned as held. Document, stored-image and URL types each make a service
        /// call with the current context. A null info or any other type gives null.
        /// </summary>
        public static byte[] GetBytes( this ImageInfo info )
        {
            if (info == null)
                return null;

            if (info.ImageType == ImageInfoType.RawData)
                return info.RawData;
            if (info.ImageType == ImageInfoType.Document)
                return SilverServices.ImageService.GetImageFromDocument(SilverServices.Context, info.DocumentId);
            if (info.ImageType == ImageInfoType.StoredImage)
                return SilverServices.ImageService.GetStoredImageById(SilverServices.Context, info.ImageId);
            if (info.ImageType == ImageInfoType.Url)
                return SilverServices.ImageService.GetImageFromUrl(SilverServices.Context, info.ImageUrl);
            return null;
        }

        /// <summary>
        /// Sets an image's source to a <see cref="TorveNor.ServiceLayer.Services.Image.ImageInfo"/>.
        /// </summary>
        /// <param name="image"></param>
        /// <param name="info"></param>
        public static void SetSource( this Image image, ImageInfo info )
        {
            if (image == null)
                return;

            // A null info is handled like an empty buffer, so the image shows the missing
            // placeholder rather than keeping its previous source.
            if (info == null)
            {
                image.SetSourceFromBuffer(null);
                return;
            }

            // An ImageType that matches none of these branches leaves the image's current source
            // unchanged.
            if (info.ImageType == ImageInfoType.Document)
                image.SetSourceFromDocument(info.DocumentId);
            else if (info.ImageType == ImageInfoType.RawData)
                image.SetSourceFromBuffer(info.RawData);
            else if (info.ImageType == ImageInfoType.StoredImage)
                image.SetSourceFromStoredImage(info.ImageId);
            else if (info.ImageType == ImageInfoType.Url)
                image.SetSourceFromUrl(info.ImageUrl);
        }
        /// <summary>
        /// Sets an image's source to a <see cref="System.Uri"/>
        /// </summary>
        /// <param name="image"></param>
        /// <param name="url"></param>
        public static void SetSourceFromUrl( this Image image, Uri url )
        {
            // A null Uri goes down the empty-buffer path, which shows the missing placeholder.
            if (url == null)
            {
                image.SetSourceFromBuffer(null);
                return;
            }
                
            image.SetSourceFromUrl(url.ToString());
        } 
        /// <summary>
        /// Sets an image's source to a byte[].
        /// </summary>
        /// <param name="image"></param>
        /// <param name="buffer"></param>
        public static void SetSourceFromBuffer( this Image image, byte[] buffer )
        {
            if (image == null)
                return;

            // Null and zero-length buffers both count as missing data, and no BitmapImage is
            // created.
            if ((buffer == null) || (buffer.Length == 0))
            {
                SetMissingPlaceholder(image);
                return;
            }

            var src = new BitmapImage();
            src.SetSource(new MemoryStream(buffer, false));
            // Clearing the placeholder tells the container the image loaded before the decode is
            // known to succeed. A later DecodeFailed switches the image to the error placeholder.
            SetImagePlaceholderProperty(image, null);
            image.Stretch = System.Windows.Media.Stretch.Uniform;
            src.DecodeFailed += (s, args) =>
            {
                SetErrorPlaceholder(image);
            };

            image.Source = src;
        }
        private static void SetImagePlaceholderProperty(this Image target, string value)
        {
            if (string.IsNullOrWhiteSpace(value))
                target.ClearValue(ImagePlaceholderProperty);
            else
                target.SetValue(ImagePlaceholderProperty, value);
            
            ISilverImageContainer container = target.GetProvidedStuff<ISilverImageContainer>();

            // Only null or whitespace, "missing" and "error" notify the container. Any other
            // string is stored without a notification.
            if (container != null)
            {
                if (string.IsNullOrWhiteSpace(value))
                    container.ImageLoaded();
                else if (value == "missing")
                    container.ImageNotFound();
                else if (value == "error")
                    container.ErrorLoadingImage();
            }
        }

        /// <summary>
        /// An attached string property registered on Image with no metadata. Its value records
        /// which placeholder state the image is in.
        /// </summary>
        static DependencyProperty ImagePlaceholderProperty = DependencyProperty.RegisterAttached("ImagePlaceholder", typeof(string), typeof(Image), null);
    }
}
