/*
 * Wraps S3 bucket work (listing, folder creation, download, upload and delete) behind the
 * IAmazonS3Service contract. Every method builds a fresh client through GetClient, which reads
 * credentials and region from the module settings. Each SDK async call is blocked on with
 * GetAwaiter().GetResult(), so every operation is synchronous and SDK exceptions surface directly
 * to the caller. ListObjects delegates to the prefix variant with null, and GetFileContents chains
 * through GetFileFromS3AndStoreAt, with a temporary file standing between them.
 */
using System;
using System.Linq;
using Amazon.S3;
using Amazon.S3.Model;
using Amazon.Runtime;
using TorveNor.ServiceLayer.Services.AmazonCloud.S3;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Services.AmazonCloud.EC2
{
	[AutoRegisterService("AmazonS3Service", typeof(IAmazonS3Service))]
    [Replay.RecordReplay]
    [ClientEvents.HoldEvents]
    [RegisterUser]
	public class AmazonS3Service : AuthenticatedService, IAmazonS3Service
	{
        /// <summary>
        /// Static logger shared by all instances; only GetFileContents writes to it.
        /// </summary>
        private static Log MY_LOG = new Log("Service Layer");

        public S3ObjectData[] ListObjects(string bucketName)
        {
            return ListObjectswithTextPrefix(bucketName, null);
        }

        /// <summary>
        /// One list request is sent, and its response alone is mapped, one S3ObjectData per object.
        /// </summary>
        public S3ObjectData[] ListObjectswithTextPrefix(string bucketName, string prefix)
        {
            AmazonS3Client client = GetClient();
            ListObjectsRequest request = new ListObjectsRequest();
            request.BucketName = bucketName;
            // Null and empty prefixes behave the same, listing the whole bucket.
            if (!String.IsNullOrEmpty(prefix))
            {
                request.Prefix = prefix;
            }

            ListObjectsResponse response = client.ListObjectsAsync(request).GetAwaiter().GetResult();

            // A response whose S3Objects is null yields an empty array instead of throwing.
            return (response.S3Objects ?? new System.Collections.Generic.List<S3Object>()).Select(o => S3ObjectData.Create(o)).ToArray();
        }

        public void CreateFolder(string bucket, string folder)
        {
            // the end "/" is what actually creates a folder instead of an empty file with the folder name
            string folderName = string.Format("{0}/", folder);

            // For folder "a/b" the key becomes "a/b/"; only that one object is written, so no
            // separate "a/" object is created.
            PutObjectRequest putObjectRequest = new PutObjectRequest();
            putObjectRequest.BucketName = bucket;
            putObjectRequest.Key = folderName;
            // An empty stream gives the folder object a zero-length body.
            putObjectRequest.InputStream = new System.IO.MemoryStream();
            GetClient().PutObjectAsync(putObjectRequest).GetAwaiter().GetResult();
        }

        public void GetFileFromS3AndStoreAt(string bucketName, string fileName, string localFileToStore)
        {
            GetObjectRequest request = new GetObjectRequest();
            request.BucketName = bucketName;
            request.Key = fileName;
            GetObjectResponse response = GetClient().GetObjectAsync(request).GetAwaiter().GetResult();
            // Passing false for append overwrites any existing file at localFileToStore.
            response.WriteResponseStreamToFileAsync(localFileToStore, false, System.Threading.CancellationToken.None).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Uploads the bytes of File.Contents under the key FileNameToStore and returns the ETag
        /// that S3 reports.
        /// </summary>
        public string PutFileInS3(string BucketName, string FileNameToStore, TorveNor.Data.DataTypes.FileData File)
        {
            PutObjectRequest request = new PutObjectRequest();
            request.BucketName = BucketName;
            using (System.IO.MemoryStream stream = new System.IO.MemoryStream(File.Contents))
            {
                request.InputStream = stream;
                request.Key = FileNameToStore;
                // The blocking wait happens inside the using block, so the stream is still open
                // while the SDK reads it.
                PutObjectResponse response = GetClient().PutObjectAsync(request).GetAwaiter().GetResult();
                return response.ETag;
            }
        }

        /// <summary>
        /// The SDK reads the upload from FilePath, a path on the machine running this service,
        /// instead of from a stream.
        /// </summary>
        public string PutFileInS3FromFileLocation(string BucketName, string FileNameToStore, string PathToFileOnWorkflowServer)
        {
            PutObjectRequest request = new PutObjectRequest();
            request.BucketName = BucketName;
            request.Key = FileNameToStore;
            request.FilePath = PathToFileOnWorkflowServer;
            PutObjectResponse response = GetClient().PutObjectAsync(request).GetAwaiter().GetResult();
            return response.ETag;
        }
        
        public void DeleteFileFromS3(string bucketName, string key)
        {
            AmazonS3Client client = GetClient();
            DeleteObjectRequest req = new DeleteObjectRequest();
            req.BucketName = bucketName;
            req.Key = key;
            client.DeleteObjectAsync(req).GetAwaiter().GetResult();
        }

        public byte[] GetFileContents(string bucketName, string fileName)
        {
            // GetTempFileName creates an empty file with a unique name; it is deleted at once so
            // the download writes a fresh file, and a failed delete is only logged.
            string tempFile = System.IO.Path.GetTempFileName();
            try
            {
                //In the case where the file didn't get cleaned up somehow.
                System.IO.File.Delete(tempFile);
            }
            catch (System.Exception)
            {
                MY_LOG.Debug("Could not delete temp file in case it already existed.");
            }
            
            // The object is written to the temp file, read fully into memory, and then the temp
            // file is deleted before the bytes are returned.
            GetFileFromS3AndStoreAt(bucketName, fileName, tempFile);
            byte[] contents = System.IO.File.ReadAllBytes(tempFile);
            System.IO.File.Delete(tempFile);
            return contents;
        }
#region Initialization
		/// <summary>
		/// Builds a new client on every call and throws before building one if the access key or
		/// the secret key setting is empty.
		/// </summary>
		public static AmazonS3Client GetClient()
		{
			var settings = ModuleSettingsAccessor<AmazonEC2PortalSettings>.GetSettings();

            if (string.IsNullOrEmpty(settings.KeyName) || string.IsNullOrEmpty(settings.SecretKeyName))
                throw new Exception("Please setup your amazon credentials in System/Settings");

			AmazonS3Config config = new AmazonS3Config();
            // The endpoint is the SDK region whose DisplayName equals the name EnumUtility gives
            // for settings.Region; FirstOrDefault leaves it null when none matches.
            config.RegionEndpoint = Amazon.RegionEndpoint.EnumerableAllRegions.FirstOrDefault(x => x.DisplayName == TorveNor.Utilities.EnumUtility.GetName(typeof(AmazonEC2RegionEnum), settings.Region));

            if (string.IsNullOrEmpty(settings.KeyName) || string.IsNullOrEmpty(settings.SecretKeyName))
                throw new Exception("You must setup your amazon settings in System/Settings");

			return new AmazonS3Client(settings.KeyName, settings.SecretKeyName, config);
		}
#endregion

	}
}
