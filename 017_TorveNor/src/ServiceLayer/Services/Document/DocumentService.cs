/*
 * Declares the WCF contract for document entities, together with two enums. IDocumentService
 * builds on the generic entity and activation contracts. It adds operations to add, read, update,
 * rename, archive and delete documents, addressed by folder id, folder path or document id. Most
 * operations take an AbstractUserContext, but the two public-document reads take only an id.
 * DocumentExistsBehavior is a parameter of two of the add operations, while updates take a plain
 * archive flag instead.
 */
using System.Dynamic;
using System.ServiceModel;
using TorveNor.Data.DataTypes;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.FileReference;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.Image;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;

namespace TorveNor.ServiceLayer.Services.Document
{
    /// <summary>
    /// Values are set explicitly, so the numbers stay 0, 1 and 2 even if members are reordered;
    /// Error, as 0, is also the value of an unset field.
    /// </summary>
    public enum DocumentExistsBehavior
    {
        Error = 0,
        UpdateAndArchive = 1,
        UpdateDontArchive = 2
    }

    /// <summary>
    /// Extends IBaseEntityService closed over Document, and IBaseEntityActivationService, so an
    /// implementation has to satisfy those contracts as well.
    /// </summary>
    [ServiceContract]
    public interface IDocumentService : IBaseEntityService<TorveNor.ServiceLayer.Services.Document.Document>, IBaseEntityActivationService
    {
        /// <summary>
        /// Takes title, description and file together in one TitleDescriptionAndFile, whereas
        /// AddDocumentInFolder takes a Document object and its FileData separately.
        /// </summary>
        [OperationContract]
        string AddDocument(AbstractUserContext userContext, string folderId, TitleDescriptionAndFile fileData);

        [OperationContract]
        string AddDocumentInFolder(AbstractUserContext userContext, TorveNor.ServiceLayer.Services.Document.Document d, FileData data);

        /// <summary>
        /// Only this URL variant and AddDocumentInFolderPath accept a DocumentExistsBehavior; the
        /// add operations addressed by folder id take none.
        /// </summary>
        [OperationContract]
        string AddDocumentFromUrlToPath(
            AbstractUserContext userContext, 
            string path, 
            TitleAndDescription titleAndDescription, 
            string urlToHttpGetFrom,
            DocumentExistsBehavior documentExistsBehavior);

        [OperationContract]
        string AddDocumentFromUrlToFolder(
            AbstractUserContext userContext,
            string folderId,
            TitleAndDescription titleAndDescription,
            string urlToHttpGetFrom);

        /// <summary>
        /// Takes a file reference id and a folder id instead of file contents.
        /// </summary>
        [OperationContract]
        string AddFileAsDocument(AbstractUserContext userContext, string fileReferenceId, string folderId);

        [OperationContract]
        TorveNor.ServiceLayer.Services.Document.Document GetDocument(AbstractUserContext userContext, string documentID);

        [OperationContract]
        void DeleteDocument(AbstractUserContext userContext, string documentID);

        [OperationContract]
        string AddDocumentInFolderPath(
            AbstractUserContext userContext,
            string path,
            TitleDescriptionAndFile documentInfo,
            DocumentExistsBehavior existsBehavior);

        [OperationContract]
        void AddThumbnailToDocument(AbstractUserContext usercontext, string documentID, FileData fileData);

        [OperationContract]
        void RenameDocument(AbstractUserContext usercontext, string documentID, string newDocumentName);

        [OperationContract]
        Document[] GetDocumentsWithTumbnailsByFolderId(AbstractUserContext userContext, string folderId);

        /// <summary>
        /// This and GetPublicDocumentData take only a document id and no AbstractUserContext,
        /// unlike the other read operations.
        /// </summary>
        [OperationContract]
        FileInfoData GetPublicDocumentFileInfo(string documentId);

        [OperationContract]
        FileData GetPublicDocumentData(string documentId);

        /// <summary>
        /// The boolean archive flag here and in UpdateDocumentByReference is chosen per call,
        /// whereas the path-based add encodes the same choice in DocumentExistsBehavior.
        /// </summary>
        [OperationContract]
        void UpdateDocument(AbstractUserContext userContext, string documentID, FileData fileData, bool archive);

        [OperationContract]
        FileData GetDocumentData(AbstractUserContext userContext, string documentID);

        /// <summary>
        /// Takes the same inputs as GetDocumentData and returns the same FileData wrapper, but is
        /// named for a PNG result.
        /// </summary>
        [OperationContract]
        FileData GetDocumentDataAsPng(AbstractUserContext userContext, string documentID);

        [OperationContract]
        FileData GetDocumentThumbnailData(AbstractUserContext userContext, string documentID);

        /// <summary>
        /// The host comes from the caller, so the returned URL string depends on the value passed
        /// in.
        /// </summary>
        [OperationContract]
        string GetDocumentDataURL(AbstractUserContext userContext, string documentID, string host);

        [OperationContract]
        FileInfoData GetDocumentFileInfo(AbstractUserContext userContext, string documentID);

        /// <summary>
        /// Despite its name, this returns Document entities for the given id rather than FileData.
        /// </summary>
        [OperationContract]
        Document[] GetArchivedDocumentData(AbstractUserContext userContext, string documentID);

        [OperationContract]
        void UnArchive(AbstractUserContext userContext, string documentID, string documentName);

        /// <summary>
        /// Filters by an extension string; this and GetDocumentsByType differ only in addressing
        /// the folder by path or by id.
        /// </summary>
        [OperationContract]
        Document[] GetDocumentsByTypeAndPath(AbstractUserContext userContext, string folderPath, string ext);

        [OperationContract]
        Document[] GetDocumentsByType(AbstractUserContext userContext, string folderId, string ext);

        [OperationContract]
        DocumentType GetDocumentTypeByExtension(AbstractUserContext user, string extension);

        [OperationContract]
        Document[] GetDocumentsByFolderId(AbstractUserContext userContext, string folderId);

        /// <summary>
        /// Takes a persistent folder id and a file name and returns a single Document rather than
        /// an array.
        /// </summary>
        [OperationContract]
        Document GetDocumentByFolderIdAndName(AbstractUserContext userContext, string persistentFolderId, string fileName);

        /// <summary>
        /// Counterpart of UpdateDocument that takes a file reference id instead of FileData.
        /// </summary>
        [OperationContract]
        void UpdateDocumentByReference(AbstractUserContext userContext, string documentId, string fileReferenceId, bool archive);
    }


    /// <summary>
    /// Database has value 0, so it is the default for an unset StorageType.
    /// </summary>
    public enum StorageType
    {
        Database,
        FileSystem
    }
}
