/*
 * Turns an ImageInfo into a URL that a page can load, and can download the bytes behind that URL.
 * For raw data, stored images and documents, the bytes go into the shared ImagesCache under
 * "PreviewImg_" plus a reference id, and the URL points at the LoadImageControlImage action with
 * that id. URL images pass through unchanged, and raw data with only a file reference becomes a
 * download URL on the portal API. The request comes from the injected IHttpContextAccessor, so
 * GetImage needs an active HTTP request.
 */
using RalroRel;
using TorveNor;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Document;
using TorveNor.ServiceLayer.Services.Image;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Extensions;
using System;
using System.Net;
using System.Web;

namespace RalroRel.Helpers
    {
    public class ImageInfoExtension
        {
        private readonly ContextHolder contextHolder;
        private readonly ImageService imageService;
        private readonly DocumentService documentService;
        private readonly ImagesCache imageCache;

        private readonly IHttpContextAccessor contextAccessor;

        public ImageInfoExtension(ContextHolder contextHolder, ImageService imageService, DocumentService documentService, ImagesCache imageCache, IHttpContextAccessor contextAccessor)
            {
            this.contextHolder = contextHolder;
            this.imageService = imageService;
            this.documentService = documentService;
            this.imageCache = imageCache;
            this.contextAccessor = contextAccessor;
            }

        /// <summary>
        /// Relative URLs get the request's scheme and host put in front; GetVirtualPath has already
        /// put the path base into cache URLs, so only the origin is missing. The download is
        /// synchronous.
        /// </summary>
        internal byte[] LoadImage(HttpRequest request,ImageInfo imageInfo, string imageid = null)
            {
            string image = GetImage(imageInfo, imageid);
            WebClient client = new WebClient();
            if (!image.StartsWith("http:") && !image.StartsWith("https:"))
                {
                image = string.Format("{0}://{1}{2}", request.Scheme, request.Host, image);
                }
            return client.DownloadData(image);
            }

        public string GetImage(ImageInfo imageInfo, string imageid = null)
            {
            string image = string.Empty;
            if (imageInfo != null)
                {
                // The sanitized image name is appended to a caller-given id, so one id used with
                // different image names yields different cache keys.
                if (!string.IsNullOrEmpty(imageid) && !string.IsNullOrEmpty(imageInfo.ImageName))
                    {
                    imageid = imageid + StringUtils.StripInvalidCharactersFromVariableName(imageInfo.ImageName);
                    }
                // With no id, the hash key from ImagesCache is used. That key can still be null,
                // and GenerateControllerImageLoaderUrl then makes a random one.
                if (string.IsNullOrEmpty(imageid))
                    {
                    imageid = ImagesCache.GetDefaultImageCacheKey(imageInfo);
                    }
                switch (imageInfo.ImageType)
                    {
                    case ImageInfoType.RawData:
                        // Inline bytes take precedence over a file reference when both are
                        // present.
                        if (imageInfo.RawData != null && imageInfo.RawData.Length != 0)
                            {
                            return GenerateControllerImageLoaderUrl(imageInfo.RawData, imageid);
                            }
                        else if (!string.IsNullOrEmpty(imageInfo.ImageFileReferenceId))
                            {
                            // The name is URL-path-encoded before it becomes the fileName query
                            // value.
                            string imageName = HttpUtility.UrlPathEncode(imageInfo.ImageName);
                            return contextAccessor.HttpContext.Request.GetPortalApiUrl() + "FileReferenceService/JS/DownloadFile?id=" + imageInfo.ImageFileReferenceId + "&fileName=" + imageName;
                            }
                        break;
                    case ImageInfoType.Url:
                        if (!String.IsNullOrWhiteSpace(imageInfo.ImageUrl))
                            {
                            return imageInfo.ImageUrl;
                            }
                        break;
                    case ImageInfoType.StoredImage:
                        if (!String.IsNullOrWhiteSpace(imageInfo.ImageId))
                            {
                            // Stored image bytes are fetched from the service on every call and
                            // stored in the cache again.
                            var data = imageService.GetStoredImageById(contextHolder.GetCurrentUserContext(), imageInfo.ImageId);
                            return GenerateControllerImageLoaderUrl(data, imageid);
                            }
                        break;
                    case ImageInfoType.Document:
                        if (!String.IsNullOrWhiteSpace(imageInfo.DocumentId))
                            {
                            var data = documentService.GetDocumentDataAsPng(contextHolder.GetCurrentUserContext(), imageInfo.DocumentId).Contents;
                            return GenerateControllerImageLoaderUrl(data, imageid);
                            }
                        break;
                    }
                }
            // Returns an empty string when imageInfo is null or the chosen type lacks its required
            // field.
            return image;
            }

        private string GenerateControllerImageLoaderUrl(byte[] imageByteArr, String controlId = null)
            {
            // With no id, a GUID without dashes (32 hex characters) becomes the reference id.
            string referenceId = controlId ?? Guid.NewGuid().ToString().Replace("-", "");
            string url = "";
            // The prefix equals ImagesCache.PREVIEW_IMAGE_PREFIX, so
            // ImagesCache.GetValue(referenceId) finds this entry without going to storage.
            imageCache.StoreValue("PreviewImg_" + referenceId, imageByteArr);
            url = String.Format("{0}/Action/LoadImageControlImage/?id={1}", contextAccessor.HttpContext.Request.GetVirtualPath(), referenceId);
            return url;
            }
        }
    }
