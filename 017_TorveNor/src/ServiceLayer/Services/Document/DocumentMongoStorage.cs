/*
 * Keeps document and thumbnail file bytes in Mongo and reads them back for the document storage
 * layer. DocumentDataMongoStorage and DocumentThumbnailDataMongoStorage are the stored records,
 * keyed by the ID inherited from MongoBaseEntity. ThumbnailMongoStorage and DocumentMongoStorage
 * hold only that key as a string, and on each GetFileData or GetFileInfo call they open a new
 * MongoHelper inside a using block, find the record whose _id equals the key, and copy out its
 * name and bytes or byte count. Any failure, a missing record included, is logged under the
 * Document category and rethrown wrapped in a plain Exception with the same message.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;
using MongoDB.Bson.Serialization.Attributes;
using MongoDB.Bson;
using MongoDB.Driver;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Data.MongoDataAccess;
using TorveNor.Data.ORMapper;
using TorveNor.Data.DataTypes;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Services.Document
{
    /// <summary>
    /// Stored document record holding the file name, the full contents and a DocumentId string,
    /// with the key in the inherited ID.
    /// </summary>
    [DataContract]
    public class DocumentDataMongoStorage
         : MongoBaseEntity
    {
        [DataMember]
        public Byte[] DocumentData { get; set; }

        [DataMember]
        public String FileName { get; set; }

        [DataMember]
        public String DocumentId { get; set; }

        public DocumentDataMongoStorage ()
        {
        }
    }

    /// <summary>
    /// Same shape as the document record but holding thumbnail bytes; the two types are read
    /// through separate lookups.
    /// </summary>
    [DataContract]
    public class DocumentThumbnailDataMongoStorage
         : MongoBaseEntity
    {
        [DataMember]
        public Byte[] ThumbnailData { get; set; }

        [DataMember]
        public String FileName { get; set; }

        [DataMember]
        public String DocumentId { get; set; }

        public DocumentThumbnailDataMongoStorage()
        {
        }
    }

    [ORMEntity]
    public class ThumbnailMongoStorage
        : AbstractDocumentThumbnailStorage
    {
        /// <summary>
        /// Key of the thumbnail record; GetFileData and GetFileInfo match it against _id, so it
        /// must equal the stored record's ID.
        /// </summary>
        [ORMField]
        public String ThumbnailMongoStorageID { get; set; }
        static Log log = new Log("Document");

        public override FileData GetFileData()
        {
            MongoHelper driver = null;
            try
            {
                using (driver = new MongoHelper())
                {

                    // Find the stored thumbnail data by its id
                    MongoDB.Driver.IFindFluent<DocumentThumbnailDataMongoStorage, DocumentThumbnailDataMongoStorage> documentDataList = driver.Find<DocumentThumbnailDataMongoStorage>(Builders<DocumentThumbnailDataMongoStorage>.Filter.And(
                                                                                                                                                                    Builders<DocumentThumbnailDataMongoStorage>.Filter.Eq("_id", BsonValue.Create(this.ThumbnailMongoStorageID))));
                    // Each FirstOrDefault call runs the find again, so name and bytes come from
                    // two reads; when no record matches, FirstOrDefault returns null and the
                    // property access throws, which the catch below logs and wraps.
                    String TFileName = documentDataList.FirstOrDefault().FileName;
                    Byte[] TThumbnailData = documentDataList.FirstOrDefault().ThumbnailData;

                    FileData TfileData = new FileData();
                    TfileData.FileName = TFileName;
                    TfileData.Contents = TThumbnailData;

                    return TfileData;
                }
            }
            catch (Exception e)
            {
                log.LogError(null, e, "error getting Thumbnail Data from Mongo");
                // The original exception is kept as InnerException; callers see only the generic
                // message at the top level.
                throw new Exception("error getting Thumbnail Data from Mongo", e);
            }
        }

        public override FileInfoData GetFileInfo()
        {
            MongoHelper driver = null;
            try
            {
                using (driver = new MongoHelper())
                {

                    // Find the stored thumbnail data by its id
                    MongoDB.Driver.IFindFluent<DocumentThumbnailDataMongoStorage, DocumentThumbnailDataMongoStorage> documentDataList = driver.Find<DocumentThumbnailDataMongoStorage>(Builders<DocumentThumbnailDataMongoStorage>.Filter.And(
                                                                                                                                                                    Builders<DocumentThumbnailDataMongoStorage>.Filter.Eq("_id", BsonValue.Create(this.ThumbnailMongoStorageID))));
                    String TFileName = documentDataList.FirstOrDefault().FileName;
                    Byte[] TThumbnailData = documentDataList.FirstOrDefault().ThumbnailData;

                    FileInfoData TfileInfoData = new FileInfoData();
                    TfileInfoData.FileName = TFileName;
                    // Length is the byte count of the stored thumbnail, so 2048 stored bytes give
                    // 2048; null ThumbnailData makes this line throw and ends in the wrapped
                    // exception.
                    TfileInfoData.Length = TThumbnailData.Length;

                    return TfileInfoData;
                }
            }
            catch (Exception e)
            {
                log.LogError(null, e, "error getting Thumbnail Data from Mongo");
                throw new Exception("error getting Thumbnail Data from Mongo", e);
            }
        }
    }

    /// <summary>
    /// Document storage that persists only the record key, marked both as an ORM field and as a
    /// writable value.
    /// </summary>
    [Writable]
    [ServiceLayer.Utilities.Exportable]
    public class DocumentMongoStorage
        : AbstractDocumentStorage
    {
        [ORMField]
        [WritableValue]
        public String DocumentMongoStorageID { get; set; }
        static Log log = new Log("Document");

        /// <summary>
        /// Returns the name and full contents of the matching record, working as the thumbnail
        /// version does, including the two reads and the null case.
        /// </summary>
        public override FileData GetFileData()
        {
            MongoHelper driver = null;
            try
            {
                using (driver = new MongoHelper())
                {

                    // Find the stored document data by its id
                    MongoDB.Driver.IFindFluent<DocumentDataMongoStorage, DocumentDataMongoStorage> documentDataList = driver.Find<DocumentDataMongoStorage>(Builders<DocumentDataMongoStorage>.Filter.And(
                                                                                                                                                                    Builders<DocumentDataMongoStorage>.Filter.Eq("_id", BsonValue.Create(this.DocumentMongoStorageID))));
                    String TFileName = documentDataList.FirstOrDefault().FileName;
                    Byte[] TDocumentData = documentDataList.FirstOrDefault().DocumentData;

                    FileData TfileData = new FileData();
                    TfileData.FileName = TFileName;
                    TfileData.Contents = TDocumentData;

                    return TfileData;
                }
            }
            catch (Exception e)
            {
                log.LogError(null, e, "error getting Document Data from Mongo");
                throw new Exception("error getting Document Data from Mongo", e);
            }
        }

        /// <summary>
        /// Reports the name and byte count without returning the bytes, though the whole record is
        /// still fetched from the server.
        /// </summary>
        public override FileInfoData GetFileInfo()
        {
            MongoHelper driver = null;
            try
            {
                using (driver = new MongoHelper())
                {

                    // Find the stored document data by its id
                    MongoDB.Driver.IFindFluent<DocumentDataMongoStorage, DocumentDataMongoStorage> documentDataList = driver.Find<DocumentDataMongoStorage>(Builders<DocumentDataMongoStorage>.Filter.And(
                                                                                                                                                                    Builders<DocumentDataMongoStorage>.Filter.Eq("_id", BsonValue.Create(this.DocumentMongoStorageID))));
                    String TFileName = documentDataList.FirstOrDefault().FileName;
                    Byte[] TDocumentData = documentDataList.FirstOrDefault().DocumentData;

                    FileInfoData TfileInfoData = new FileInfoData();
                    TfileInfoData.FileName = TFileName;
                    // A 10,000-byte document gives Length 10000; null DocumentData throws
                    // NullReferenceException here, which is then rethrown wrapped.
                    TfileInfoData.Length = TDocumentData.Length;

                    return TfileInfoData;
                }
            }
            catch (Exception e)
            {
                log.LogError(null, e, "error getting Document Data from Mongo");
                throw new Exception("error getting Document Data from Mongo", e);
            }
        }
    }
}
