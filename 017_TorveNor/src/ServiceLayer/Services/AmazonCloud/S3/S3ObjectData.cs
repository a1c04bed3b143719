/*
 * Copies one S3 listing entry into a plain data-contract object, so results can be serialized
 * without the SDK types.
 */
using System;
using System.Runtime.Serialization;
using Amazon.S3.Model;

namespace TorveNor.ServiceLayer.Services.AmazonCloud.S3
{
    /// <summary>
    /// One object of an S3 bucket listing, as the S3 service hands it to flows and clients.
    /// </summary>
    [DataContract]
    public class S3ObjectData
    {
        [DataMember]
        public string BucketName { get; set; }

        [DataMember]
        public string Key { get; set; }

        [DataMember]
        public string ETag { get; set; }

        [DataMember]
        public long Size { get; set; }

        [DataMember]
        public DateTime? LastModified { get; set; }

        [DataMember]
        public string StorageClass { get; set; }

        public static S3ObjectData Create(S3Object s3Object)
        {
            // A null entry maps to null rather than to an empty object.
            if (s3Object == null)
                return null;

            return new S3ObjectData
            {
                BucketName = s3Object.BucketName,
                Key = s3Object.Key,
                ETag = s3Object.ETag,
                Size = s3Object.Size ?? 0,
                LastModified = s3Object.LastModified,
                StorageClass = s3Object.StorageClass?.Value
            };
        }
    }
}
