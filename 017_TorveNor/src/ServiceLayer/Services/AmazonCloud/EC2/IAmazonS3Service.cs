/*
 * WCF contract that AmazonS3Service implements. Unlike the EC2 and SES contracts, its operations
 * take no user context, because the implementation reads credentials from module settings in
 * GetClient.
 */
using TorveNor.Data.DataTypes;
using TorveNor.ServiceLayer.Services.AmazonCloud.S3;
using TorveNor.ServiceLayer.Utilities;
namespace TorveNor.ServiceLayer.Services.AmazonCloud.EC2
{
	[System.ServiceModel.ServiceContract]
	public interface IAmazonS3Service : IAuthenticatedService
	{
		[System.ServiceModel.OperationContract]
		S3ObjectData[] ListObjects(string bucketName);

		[System.ServiceModel.OperationContract]
		S3ObjectData[] ListObjectswithTextPrefix(string bucketName, string prefix);

		[System.ServiceModel.OperationContract]
		void CreateFolder(string bucket, string folder);

		[System.ServiceModel.OperationContract]
		void GetFileFromS3AndStoreAt(string bucketName, string fileName, string localFileToStore);

		/// <summary>
		/// Returns the whole object as bytes, going through a temporary file on the service's
		/// machine.
		/// </summary>
		[System.ServiceModel.OperationContract]
		byte[] GetFileContents(string bucketName, string fileName);

		[System.ServiceModel.OperationContract]
		void DeleteFileFromS3(string bucketName, string key);

        [System.ServiceModel.OperationContract]
        string PutFileInS3(string BucketName, string FileNameToStore, FileData File);

        /// <summary>
        /// The path is read on the machine running the service, not on the caller's.
        /// </summary>
        [System.ServiceModel.OperationContract]
        string PutFileInS3FromFileLocation(string BucketName, string FileNameToStore, string PathToFileOnWorkflowServer);
	}
}
