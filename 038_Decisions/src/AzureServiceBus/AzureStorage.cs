/*
 * Provides two workflow steps that download and upload Azure Storage blobs. Each step declares its
 * named inputs and its outcome paths, and its Run reads the inputs from data.Data under those same
 * names. Run builds a blob reference from the connection string, container and blob name, then
 * blocks on the async storage call. Any exception is caught and turned into the Error path with
 * its message, so the workflow branches instead of faulting. The upload step also keeps a stored
 * setting that makes it refuse to overwrite an existing blob.
 */
using System;
using System.Collections.Generic;
using System.IO;

using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Data.DataTypes;

using Microsoft.WindowsAzure.Storage;
using Microsoft.WindowsAzure.Storage.Blob;
using TorveNor.Design.Properties;

namespace Decisions.AzureServiceBus
{
	[AutoRegisterStep("Get Azure Storage Blob", "Integration", "Azure Storage")]
	[Writable]
	public class GetAzureStorageBlobStep : ISyncStep, IDataConsumer, IDataProducer
	{
		#region Step IO

		private const string PATH_SUCCESS = "Success";
		private const string PATH_ERROR = "Error";

		#region Inputs

		private const string CONNECTION_STRING_INPUT = "Connection String";
		private const string CONTAINER_NAME_INPUT = "Container Name";
		private const string BLOB_NAME_INPUT = "Blob Name";

		/// <summary>
		/// These names are the keys Run looks up in data.Data, so renaming one here without
		/// changing Run makes the lookup fail at run time.
		/// </summary>
		public DataDescription[] InputData
		{
			get => new[]
			{
				new DataDescription(new QuameVex(typeof(string)), CONNECTION_STRING_INPUT),
				new DataDescription(new QuameVex(typeof(string)), CONTAINER_NAME_INPUT),
				new DataDescription(new QuameVex(typeof(string)), BLOB_NAME_INPUT),
			};
		}

		#endregion Inputs

		#region Outputs

		private const string BLOB_FILE_DATA_OUTPUT = "Blob File Data";
		private const string ERROR_MESSAGE_OUTPUT = "Error Message";

		/// <summary>
		/// Success carries the downloaded file as FileData, and Error carries only the exception or
		/// validation message.
		/// </summary>
		public OutcomeScenarioData[] OutcomeScenarios
		{
			get => new[]
			{
				new OutcomeScenarioData(
					PATH_SUCCESS,
					new[]
					{
						new DataDescription(
							new QuameVex(typeof(FileData)),
							BLOB_FILE_DATA_OUTPUT)
					}),
				new OutcomeScenarioData(
					PATH_ERROR,
					new[] {
						new DataDescription(
							typeof(string), ERROR_MESSAGE_OUTPUT)
					})
			};
		}

		#endregion Outputs

		#endregion Step IO

		public ResultData Run(StepStartData data)
		{
			// Casting failures, a malformed connection string and download errors all land in the
			// catch below and leave through the Error path.
			try
			{
				var strConnectionString = (string)data.Data[CONNECTION_STRING_INPUT];
				var strContainerName = (string)data.Data[CONTAINER_NAME_INPUT];
				var strBlobName = (string)data.Data[BLOB_NAME_INPUT];

				var account = CloudStorageAccount.Parse(strConnectionString);
				var serviceClient = account.CreateCloudBlobClient();
				var blobContainer = serviceClient.GetContainerReference(strContainerName);
				// Building references makes no network call; the first request to storage happens
				// at the download.
				var blob = blobContainer.GetBlobReference(strBlobName);

                // The returned file keeps only the last path segment, for example
                // "reports/q1/a.pdf" splits into reports, q1 and a.pdf and gives "a.pdf", while
                // "dir/" gives "dir" because empty entries are dropped.
                string fileName = strBlobName;
                if (fileName.Contains("/") || fileName.Contains("\\"))
                {
                    string[] resList = fileName.Split(new[] { '/', '\\' }, StringSplitOptions.RemoveEmptyEntries);
                    fileName = resList[resList.Length - 1];
                }

                using (var ms = new MemoryStream())
				{
					// The whole blob is buffered in memory, and ToArray copies it out before the
					// stream is disposed.
					blob.DownloadToStreamAsync(ms).GetAwaiter().GetResult();
					return new ResultData(
						PATH_SUCCESS,
						new[] { new KeyValuePair<string, object>(BLOB_FILE_DATA_OUTPUT,
                            new FileData(fileName, ms.ToArray())) });
				}
			}
			catch (Exception ex)
			{
				var msg = ex.Message;
				return new ResultData(
					PATH_ERROR,
					new[] { new KeyValuePair<string, object>(ERROR_MESSAGE_OUTPUT, msg) });
			}
		}
	}

	[AutoRegisterStep("Upload Azure Storage Blob", "Integration", "Azure Storage")]
	[Writable]
	public class UploadAzureStorageBlobStep : ISyncStep, IDataConsumer, IDataProducer
	{
		#region Step IO

		private const string PATH_SUCCESS = "Success";
		private const string PATH_ERROR = "Error";

		#region Inputs

		private const string CONNECTION_STRING_INPUT = "Connection String";
		private const string CONTAINER_NAME_INPUT = "Container Name";
		private const string BLOB_NAME_INPUT = "Blob Name";
		private const string BLOB_DATA_INPUT = "Blob Data";

		public DataDescription[] InputData
		{
			get => new[]
			{
				new DataDescription(new QuameVex(typeof(string)), CONNECTION_STRING_INPUT),
				new DataDescription(new QuameVex(typeof(string)), CONTAINER_NAME_INPUT),
				new DataDescription(new QuameVex(typeof(string)), BLOB_NAME_INPUT),
				new DataDescription(new QuameVex(typeof(byte)), BLOB_DATA_INPUT, true)
			};
		}

		#endregion Inputs

		#region Outputs

		private const string ERROR_MESSAGE_OUTPUT = "Error Message";

		public OutcomeScenarioData[] OutcomeScenarios
		{
			get => new[]
			{
				new OutcomeScenarioData(PATH_SUCCESS),
				new OutcomeScenarioData(PATH_ERROR, new[] { new DataDescription(typeof(string), ERROR_MESSAGE_OUTPUT) })
			};
		}

		#endregion Outputs

		#region Others
        /// <summary>
        /// This is stored with the step's settings; left false, an upload replaces any blob of the
        /// same name.
        /// </summary>
        [WritableValue]
        private bool errorIfBlobAlreadyExists = false;

        [PropertyClassification(0, "Error if Blob Already Exists", new string[] { "Settings" })]
        public bool ErrorIfBlobAlreadyExists
        {
            get { return errorIfBlobAlreadyExists; }
            set { errorIfBlobAlreadyExists = value; }
        }
        #endregion Others

        #endregion Step IO

        public ResultData Run(StepStartData data)
		{
			try
			{
				var strConnectionString = (string)data.Data[CONNECTION_STRING_INPUT];
				var strContainerName = (string)data.Data[CONTAINER_NAME_INPUT];
				var strBlobName = (string)data.Data[BLOB_NAME_INPUT];
				var data_array = (byte[])data.Data[BLOB_DATA_INPUT];

				var account = CloudStorageAccount.Parse(strConnectionString);
				var serviceClient = account.CreateCloudBlobClient();
				var blobContainer = serviceClient.GetContainerReference(strContainerName);
				// A block blob reference is used so that UploadFromStreamAsync writes a block
				// blob.
				var blob = blobContainer.GetBlockBlobReference(strBlobName);

                // The existence check costs an extra request and runs only when the setting is on;
                // a found blob returns Error before any upload.
                if (errorIfBlobAlreadyExists && blob.ExistsAsync(null, null).GetAwaiter().GetResult())
                    return new ResultData(
                        PATH_ERROR,
                        new[] { new KeyValuePair<string, object>(ERROR_MESSAGE_OUTPUT,
                            $"A blob named '{strBlobName}' already exists in container '{strContainerName}'.") });


                // A null data array makes the MemoryStream constructor throw, which the catch
                // reports as Error.
                using (var ms = new MemoryStream(data_array))
					blob.UploadFromStreamAsync(ms).GetAwaiter().GetResult();

				// Success carries no output data.
				return new ResultData(PATH_SUCCESS);
			}
			catch (Exception ex)
			{
				var msg = ex.Message;
				return new ResultData(
					PATH_ERROR,
					new[] { new KeyValuePair<string, object>(ERROR_MESSAGE_OUTPUT, msg) });
			}
		}
	}
}
