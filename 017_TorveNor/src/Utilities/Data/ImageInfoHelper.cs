/*
 * Turns an ImageInfo into image bytes, either taken straight from the info or fetched through
 * ImageService for the current user context. It also maps a stored image kept in a custom folder
 * to its Document through DocumentService.
 */
using System;

using TorveNor.ServiceLayer.Services.Document;
using TorveNor.ServiceLayer.Services.Image;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.Utilities.Data
{
    public static class ImageInfoHelper
    {
        
        public static byte[] GetByteDataFromImageInfo(ImageInfo info)
        {
            byte[] imageData = null;
            // info must not be null, because ImageType is read directly. An ImageType that matches
            // no case leaves imageData null, so the caller gets null.
            switch (info.ImageType)
            {
                case ImageInfoType.RawData:
                    imageData = info.RawData;
                    break;
                case ImageInfoType.StoredImage:
                    imageData = ImageService.Instance.GetStoredImageById(UserContextHolder.GetCurrent(),info.ImageId);
                    break;
                case ImageInfoType.Document:
                    imageData = ImageService.Instance.GetImageFromDocument(UserContextHolder.GetCurrent(),info.DocumentId);
                    break;
                case ImageInfoType.Url:
                    imageData = ImageService.Instance.GetImageFromUrl(UserContextHolder.GetCurrent(),info.ImageUrl);
                    break;
            }
            return imageData;
        }

        /// <summary>
        /// Standard data URI prefix for base64-encoded PNG content.
        /// </summary>
        public static string ImagePrefix { get; } = "data:image/png;base64,";

        public static Document GetExportEntityFromImageInfo(ImageInfo imageInfo)
        {
            // Only stored images whose id starts with the folder marker qualify. The id is
            // expected to be folder and name joined by '|': "CUSTOM IMAGES FOLDER|logo" splits
            // into two parts, and any other number of parts returns null.
            if (imageInfo?.ImageType == ImageInfoType.StoredImage && imageInfo?.ImageId.StartsWith("CUSTOM IMAGES FOLDER") == true)
            {
                string[] split = imageInfo.ImageId.Split('|');
                if (split.Length == 2)
                {
                    return DocumentService.Instance.GetDocumentByFolderIdAndName(UserContextHolder.GetCurrent(), split[0], split[1]);
                }
            }

            return null;
        }
    }
}
