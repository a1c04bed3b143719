using System;
using System.ComponentModel;
using System.Linq;
using System.ServiceModel;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Services.Image
{
    /// <summary>
    /// This interface should implement all read-only functions.
    /// </summary>
    [ServiceContract]
    public interface IImageService : IAuthenticatedService
    {
        /// <summary>
        /// This function returns the raw image content from the server via a URL
        /// </summary>
        /// <param name="uri"></param>
        /// <returns></returns>
        [OperationContract]
        byte[] GetImageFromUrl(AbstractUserContext userContext, string uri);

        /// <summary>
        /// This function returns the raw image content of the given document
        /// </summary>
        /// <param name="documentId"></param>
        /// <returns></returns>
        [OperationContract]
        byte[] GetImageFromDocument(AbstractUserContext userContext, String documentId);

        /// <summary>
        /// This function is to get the image params from the given image id.
        /// </summary>
        /// <param name="imageId"></param>
        /// <returns></returns>
        [OperationContract]
        ImageParams GetImageParamsFromImageId(string imageId);

        /// <summary>
        /// Gets the image
        /// </summary>
        /// <param name="imageFolderId">Document folder id.</param>
        /// <param name="imageName">Name or ID of the image.</param>
        /// <returns></returns>
        [OperationContract]
        byte[] GetStoredImage(AbstractUserContext userContext, string imageFolderId, string imageName);

        /// <summary>
        /// Gets the image given the specific stored image id
        /// </summary>
        /// <param name="storedImageId"></param>
        /// <returns></returns>
        [OperationContract]
        byte[] GetStoredImageById(AbstractUserContext userContext, string storedImageId);

        /// <summary>
        /// Gets the image with specific width and height
        /// </summary>
        /// <param name="imageFolderId">Document folder id.</param>
        /// <param name="imageName">Name or ID of the image.</param>
        /// <param name="width">Desired width.</param>
        /// <param name="height">Desired height.</param>
        /// <returns></returns>
        [OperationContract]
        byte[] GetStoredImageWithSize(AbstractUserContext userContext, string imageFolderId, string imageName, int width, int height, String colorName);

        /// <summary>
        /// Gets the image with specific width and height
        /// </summary>
        /// <param name="storedImageId">ID of the stored image.</param>
        /// <param name="width">Desired width.</param>
        /// <param name="height">Desired height.</param>
        /// <returns></returns>
        [OperationContract]
        byte[] GetStoredImageByIdWithSize(AbstractUserContext userContext, string storedImageId, int width, int height);


        /// <summary>
        /// Gets the image with specific width and height
        /// </summary>
        /// <param name="storedImageId">ID of the stored image.</param>
        /// <param name="width">Desired width.</param>
        /// <param name="height">Desired height.</param>
        /// <returns></returns>
        [OperationContract]
        byte[] GetStoredImageByIdWithSizeAndColor(AbstractUserContext userContext, string storedImageId, int width, int height, string colorName);

        /// <summary>
        /// Gets a stored svg image contents in string format
        /// </summary>
        /// <param name="userContext"></param>
        /// <param name="storedImageId">Name or ID of the image.</param>
        /// <returns></returns>
        [OperationContract]
        string GetStoredSvgImageById(AbstractUserContext userContext, string storedImageId);

        /// <summary>
        /// Gets the images for the given folder
        /// </summary>
        /// <param name="imageFolderId">Document folder id.</param>
        /// <returns></returns>
        [OperationContract]
        ImageDocument[] GetStoredImages(AbstractUserContext userContext, string imageFolderId);

        /// <summary>
        /// Searches the shared images
        /// </summary>
        /// <param name="fileToSearch">Text to search for.</param>
        /// <returns></returns>
        [OperationContract]
        ImageDocument[] SearchSharedImages(AbstractUserContext userContext, string fileToSearch);

        /// <summary>
        /// Searches the shared images
        /// </summary>
        /// <param name="fileToSearch">Text to search for.</param>
        /// <returns></returns>
        [OperationContract]
        ImageDocument[] SearchSharedImagesWithIds(AbstractUserContext userContext, string fileToSearch);

        /// <summary>
        /// Get the image of an entity
        /// </summary>
        /// <param name="userContext"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        [OperationContract]
        byte[] GetEntityImage(AbstractUserContext userContext, string id);

        /// <summary>
        /// Resolves the given color name to a known color name.
        /// </summary>
        [OperationContract]
        string GetKnownColorName(AbstractUserContext userContext, string colorName);
    }

    /// <summary>
    /// The Image Info Type to be shown in the designer dropdown
    /// </summary>
    public enum ImageInfoType
    {
        /// <summary>
        /// The descriptions are display text only. Renaming them does not change the stored value.
        /// </summary>
        [Description("File")]
        RawData,
        /// <summary>
        /// Shown as URL.
        /// </summary>
        [Description("URL")]
        Url,
        /// <summary>
        /// Shown as Stored Image.
        /// </summary>
        [Description("Stored Image")]
        StoredImage,
        /// <summary>
        /// Shown as Document.
        /// </summary>
        [Description("Document")]
        Document
    }
}
