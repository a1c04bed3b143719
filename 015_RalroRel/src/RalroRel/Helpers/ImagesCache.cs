/*
 * Holds image bytes in one static TimeBoundCache that every instance shares, under string keys
 * with a "Thumb_" or "PreviewImg_" prefix. GetValue adds the prefix to an entity id and, on a
 * miss, loads the bytes from the configuration storage service for the current user context.
 * StoreValue writes the key exactly as given, so callers must add the prefix themselves.
 * GetDefaultImageCacheKey derives an MD5-based key from an ImageInfo, which ImageInfoExtension
 * uses when no id is supplied.
 */
using TorveNor;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Image;
using RalroRel.Utilities;
using System;
using System.Linq;

namespace RalroRel.Helpers
    {
    public class ImagesCache
        {
        private readonly ContextHolder contextHolder;
        private readonly ConfigurationStorageService configurationStorageService;

        public const string THUMBNAIL_IMAGE_PREFIX = "Thumb_";
        public const string PREVIEW_IMAGE_PREFIX = "PreviewImg_";

        /// <summary>
        /// Static, so entries outlive each instance; both TimeSpan arguments are two hours.
        /// </summary>
        private static TimeBoundCache<string, byte[]> imagesCache = new TimeBoundCache<string, byte[]>(TimeSpan.FromHours(2), TimeSpan.FromHours(2));

        public ImagesCache(ContextHolder contextHolder, ConfigurationStorageService configurationStorageService)
            {
            this.contextHolder = contextHolder;
            this.configurationStorageService = configurationStorageService;
            }

        /// <summary>
        /// Builds a key from the image type and its identifying fields and hashes it with
        /// CreateMD5. Returns null for Url images, for a null imageInfo, for missing fields and
        /// when an exception is logged.
        /// </summary>
        public static string GetDefaultImageCacheKey(ImageInfo imageInfo)
            {
            string cacheId = null;
            try
                {
                if (imageInfo != null)
                    {
                    switch (imageInfo.ImageType)
                        {
                        case ImageInfoType.RawData:
                            if (imageInfo.RawData != null && !string.IsNullOrWhiteSpace(imageInfo.ImageName))
                                {
                                string key = imageInfo.ImageType.ToString();
                                key += imageInfo.ImageName;
                                // Only the byte length enters the key, not the bytes. For example,
                                // RawData named "a.png" with 500 bytes and no file reference
                                // hashes "RawDataa.png500".
                                key += imageInfo.RawData.Length.ToString();

                                if (!string.IsNullOrWhiteSpace(imageInfo.ImageFileReferenceId))
                                    {
                                    key += imageInfo.ImageFileReferenceId;
                                    }
                                cacheId = HtmlHelperExtensions.CreateMD5(key);
                                }
                            break;
                        case ImageInfoType.StoredImage:
                            if (!String.IsNullOrWhiteSpace(imageInfo.ImageId))
                                {
                                cacheId = HtmlHelperExtensions.CreateMD5(imageInfo.ImageType.ToString() + imageInfo.ImageId);
                                }
                            break;
                        case ImageInfoType.Document:
                            if (!String.IsNullOrWhiteSpace(imageInfo.DocumentId))
                                {
                                cacheId = HtmlHelperExtensions.CreateMD5(imageInfo.ImageType.ToString() + imageInfo.DocumentId);
                                }
                            break;
                        }
                    }
                }
            catch (Exception e)
                {
                new Log("ImagesCache").Error(e, "Error getting image cache kay");
                return null;
                }
            return cacheId;
            }

        //Method for getting images from cache, if not there will fetch the image from storage
        public byte[] GetValue(string key,bool isThumbnail = false)
            {
            string cacheKey = isThumbnail ? THUMBNAIL_IMAGE_PREFIX + key : PREVIEW_IMAGE_PREFIX + key;
            // A miss is detected by the indexer returning null; if storage also returns null, the
            // lookup runs again on the next call.
            if (imagesCache[cacheKey] == null)
                {
                // The prefixed key is stored, but the loader gets the bare entity id.
                StoreValue(cacheKey, isThumbnail?GetThumbnailImage(key):GetPreviewImage(key));
                }
            return imagesCache[cacheKey];
            }

        //Simple set image to cache method
        public bool StoreValue(string key, byte[] data)
            {
            imagesCache[key] = data;
            return true;
            }

        private byte[] GetThumbnailImage(string entityId)
           {
           return configurationStorageService.GetThumbnail(contextHolder.GetCurrentUserContext(),entityId);
           }

        private byte[] GetPreviewImage(string entityId)
            {
            return configurationStorageService.GetPreviewImage(contextHolder.GetCurrentUserContext(),entityId);
            }

        public void Remove(string key)
            {
            // Removes the entry only when the key is listed in AllKeys.
            if(imagesCache.AllKeys.Contains(key))
                {
                imagesCache.Remove(key);
                }
            }

        /// <summary>
        /// Clears both the thumbnail entry and the preview entry for one entity id.
        /// </summary>
        public void RemoveImage(string key)
            {
            Remove(THUMBNAIL_IMAGE_PREFIX + key);
            Remove(PREVIEW_IMAGE_PREFIX + key);
            }
        }
    }
