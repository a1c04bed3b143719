/*
 * WCF contract for temporary and persistent files tracked by FileReference, plus
 * FileReferenceEntity records built from them. There are three ways to start an upload: plain,
 * persistent and with a fixed file name. Chunk and finish calls then follow, keyed by a string id,
 * and a Stream variant accepts a chunk as a raw stream. The contract also covers chunked reads,
 * direct download URLs, and writing files under relative directories, optionally tied to an entity
 * or a clean-up date. It adds raw path reads and writes, plus JMeter or Postman downloads for a
 * component registration. Three members lack OperationContract and are reachable only in-process.
 */
using System;
using System.IO;
using System.ServiceModel;
using TorveNor.Data.DataTypes;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;

namespace TorveNor.ServiceLayer.Services.FileReference
{
    /// <summary>
    /// Extends the generic entity and activation contracts over FileReferenceEntity, while many
    /// operations here return FileReference instead.
    /// </summary>
    [ServiceContract]
    public interface IFileReferenceService : IBaseEntityService<FileReferenceEntity>, IBaseEntityActivationService
    {
        [OperationContract]
        FileReference StartUpload(AbstractUserContext user, string fileName, int size, DateTime fileDateTime);

        /// <summary>
        /// By name, persistent uploads pair with FinishPersistentUpload rather than FinishUpload.
        /// </summary>
        [OperationContract]
        FileReference StartPersistentUpload(AbstractUserContext user, string fileName, int size, DateTime fileDateTime);

        [OperationContract]
        FileReference StartUploadWithFixedFileName(AbstractUserContext user, string fileName, int size, DateTime fileDateTime);

        /// <summary>
        /// Takes no user context and returns a Stream, which WCF can send as a streamed body.
        /// </summary>
        [OperationContract]
        Stream DownloadFile(string id, string filename);

        [OperationContract]
        void UploadChunk(AbstractUserContext user, string id, byte[] chunk);

        /// <summary>
        /// Takes a Stream as its sole parameter, as WCF streamed operations require, and returns a
        /// string.
        /// </summary>
        [OperationContract]
        String UploadChunkInStream(Stream stream);

        [OperationContract]
        void FinishUpload(AbstractUserContext user, string id);

        [OperationContract]
        void FinishPersistentUpload(AbstractUserContext user, string id);

        /// <summary>
        /// Reads chunkSize bytes of the referenced file starting at offset.
        /// </summary>
        [OperationContract]
        FileData GetData(AbstractUserContext user, FileReference fileReference, int offset, int chunkSize);

        [OperationContract]
        FileState GetFileState(AbstractUserContext user, string id);

        [OperationContract]
        void DeleteFile(AbstractUserContext user, string id);

        /// <summary>
        /// Not an OperationContract, so only in-process callers reach it; deleteInfoFile defaults
        /// to true when omitted.
        /// </summary>
        void DeleteFileByPath(string fileFullName, bool deleteInfoFile = true);

        /// <summary>
        /// Variant of GetDirectDownloadURL that takes the base URL from the caller.
        /// </summary>
        [OperationContract]
        string GetDirectDownloadURLFromBase(AbstractUserContext user, String id, string baseURL);

        [OperationContract]
        string GetDirectDownloadURL(AbstractUserContext user, String id);

        // -------------------
        //
        // methods for working with file reference entities
        //
        //--------------------

        [OperationContract]
        FileReferenceEntity CreateEntityFromFileReference(AbstractUserContext user, FileReference reference, string folderId);

        /// <summary>
        /// Gets a file reference entity by looking up based on reference id rather than id.
        /// </summary>
        /// <param name="id">Reference id</param>
        /// <returns>Matching file reference entity</returns>
        [OperationContract]
        FileReferenceEntity GetFileReferenceEntityByReferenceId(AbstractUserContext user, String id);

        /// <summary>
        /// Returns the FileReference for an id, the same type that the upload start operations
        /// return.
        /// </summary>
        [OperationContract]
        FileReference GetFile(AbstractUserContext user, string id);

        /// <summary>
        /// Converts an HTML string into FileData for a document file.
        /// </summary>
        [OperationContract]
        FileData ConvertHTMLToDocFile(AbstractUserContext userContext,  string html);

        /// <summary>
        /// Returns file data together with its reference path in one FileDataWithReferencePath.
        /// </summary>
        [OperationContract]
        FileDataWithReferencePath GetFileDataWithPath(AbstractUserContext userContext, String fileReferenceId);

        /// <summary>
        /// The directory is passed as an array of strings under a relative root, not as one path
        /// string, and the result is a FileReference for the written file.
        /// </summary>
        [OperationContract]
        FileReference WriteFile(AbstractUserContext userContext, String fileName, String[] relativeDirectory, Byte[] fileData);

        /// <summary>
        /// Not an OperationContract; takes an info file path and a FileDataInformation and returns
        /// a FileDataInformation.
        /// </summary>
        FileDataInformation ConvertFileInfoToNewFormat(string infoPath, FileDataInformation fileDataInformation);

        /// <summary>
        /// This and WriteToFile work on a raw file path and take no user context.
        /// </summary>
        [OperationContract]
        Byte[] ReadFileBytes(String filePath);

        [OperationContract]
        void WriteToFile(String filePath, Byte[] bytes);

        [OperationContract]
        string AddEntityAssociations(string filePath, string fileId, Byte[] fileContents);

        /// <summary>
        /// Names the entity for the association with a System.Type plus type id and id strings.
        /// </summary>
        [OperationContract]
        string MoveFileAndAssociateToEntity(String filePath, String[] relativeDirectory, Type type, string typeId, string id);

        /// <summary>
        /// Not an OperationContract; takes only the current file path.
        /// </summary>
        void AssociateWithAssignments(string currentFilePath);
        /// <summary>
        /// Like WriteFile, plus a type name and type id for an entity association; compare
        /// MoveFileAndAssociateToEntity, which takes a Type object instead of a name.
        /// </summary>
        [OperationContract]
        FileReference WriteFileAssociatedToEntity(AbstractUserContext userContext, String fileName, String[] relativeDirectory, Byte[] fileData, String typeName, string typeId);

        /// <summary>
        /// Like WriteFile, plus a cleanUpDate.
        /// </summary>
        [OperationContract]
        FileReference WriteExpiringFile(AbstractUserContext userContext, String fileName, String[] relativeDirectory, Byte[] fileData, DateTime cleanUpDate);

        /// <summary>
        /// Unlike WriteFile, takes no relative directory; isFullFilePath tells how fileName is to
        /// be read.
        /// </summary>
        [OperationContract]
        FileReference WriteTempFile(AbstractUserContext userContext, String fileName, DateTime fileDateTime, Byte[] fileData, bool isFullFilePath);

        [OperationContract]
        FileReference WritePersistentFile(AbstractUserContext userContext, String fileName, Byte[] fileData);

        [OperationContract]
        string ReWriteTempFile(String filePath, Byte[] contents);

        [OperationContract]
        FileData GetFileData(AbstractUserContext user, string fileName);

        /// <summary>
        /// Adds directory path segments to the file-name lookup that GetFileData does.
        /// </summary>
        [OperationContract]
        FileData GetFileDataFromPath(AbstractUserContext user, String[] path, string fileName);

        /// <summary>
        /// This and DownloadPostmanCollection take the same component registration id, post URL and
        /// post data, differing only in the format named.
        /// </summary>
        [OperationContract]
        FileData DownloadJmeterScript(AbstractUserContext userContext, string componentRegistrationId, string postUrl, string postData);

        [OperationContract]
        FileData DownloadPostmanCollection(AbstractUserContext userContext, string componentRegistrationId, string postUrl, string postData);
    }
}
