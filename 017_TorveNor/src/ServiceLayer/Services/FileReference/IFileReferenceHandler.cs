/*
 * WCF contract for file transfer that takes no user context. An upload starts with a name, size
 * and timestamp and returns a FileReference. Chunk upload, finishing, state and deletion are then
 * keyed by a string id. Reads fetch data from a FileReference by offset and chunk size.
 */
using System;
using System.ServiceModel;
using TorveNor.Data.DataTypes;

namespace TorveNor.ServiceLayer.Services.FileReference
{
    [ServiceContract]
    public interface IFileReferenceHandler
    {
        [OperationContract]
        FileReference StartUpload(string fileName, int size, DateTime fileDateTime, bool isFixedFileName);

        [OperationContract]
        FileReference StartPersistentUpload(string fileName, int size, DateTime fileDateTime);

        [OperationContract]
        void UploadChunk(string id, byte[] chunk);

        [OperationContract]
        void FinishUpload(string id);

        [OperationContract]
        void FinishUpload(string id, bool isPersistent);

        [OperationContract]
        FileData GetData(FileReference fileReference, int offset, int chunkSize);

        [OperationContract]
        FileState GetFileState(string id);

        [OperationContract]
        void DeleteFile(string id);
    }
}
