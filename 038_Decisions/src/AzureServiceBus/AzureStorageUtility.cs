/*
 * Wraps Azure Blob Storage operations as static helpers. Each one builds a fresh BlobServiceClient
 * from the supplied connection string, performs synchronous SDK calls, and returns plain values
 * such as file data, name arrays or a created flag. No client or state is kept between calls.
 * Every method logs the exception message as a warning and rethrows it unchanged, so callers
 * decide how failures become outcomes. Directory handling treats '/' as the separator: uploads and
 * moves join directory and file with '/', and directory listing uses '/' as the hierarchy
 * delimiter.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Azure;
using Azure.Storage.Blobs;
using Azure.Storage.Blobs.Models;
using Azure.Storage.Blobs.Specialized;
using TorveNor;
using TorveNor.Data.DataTypes;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;

namespace Decisions.AzureServiceBus
{
    internal static class AzureStorageUtility
    {
        private static Log log = new Log("AzureStorageUtility");


        //Get File
        public static FileData GetAzureStorageBlob(string connectionString,
            string containerName,
            string blobName)
        {
            try
            {
                BlobClient blob = new BlobServiceClient(connectionString)
                    .GetBlobContainerClient(containerName)
                    .GetBlobClient(blobName);

                // Download returns the blob's content stream, which is copied fully into memory
                // below, so the whole blob is held in RAM.
                Azure.Storage.Blobs.Models.BlobDownloadInfo b = blob.Download();

                string fileName = blobName;

                // Keeps only the last path segment as the file name, so "reports/q1/a.pdf" becomes
                // "a.pdf". Both separators are accepted, and empty segments are dropped, so
                // "dir/a.pdf/" also yields "a.pdf".
                if (fileName.Contains("/") || fileName.Contains(@"\"))
                {
                    string[] directories = fileName.Split(new char[] { '/', '\\' }, StringSplitOptions.RemoveEmptyEntries);
                    fileName = directories[directories.Length - 1];
                }

                using (MemoryStream memoryStream = new MemoryStream())
                {
                    // Copies the whole download stream before ToArray, so the returned FileData
                    // holds the complete content.
                    b.Content.CopyTo(memoryStream);

                    return new FileData(fileName, memoryStream.ToArray());
                }
            }
            catch (Exception ex)
            {
                log.Warn(ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Uploads blobData under the exact blobName given, with no directory joining. The
        /// existence check and the upload are separate service calls.
        /// </summary>
        public static void UploadAzureStorageBlobStep(string connectionString,
                string containerName,
                bool errorIfBlobAlreadyExists,
                string blobName,
                byte[] blobData
                )
        {
            try
            {
                BlobClient blob = new BlobServiceClient(connectionString)
                    .GetBlobContainerClient(containerName)
                    .GetBlobClient(blobName);

                // The existence failure is a plain Exception naming the blob and container; it is
                // caught below, logged and rethrown like any SDK error.
                if (errorIfBlobAlreadyExists)
                {
                    if (blob.Exists())
                    {
                        throw new Exception("A blob named '" + blobName + "' already exists in container '" + containerName + "'.");
                    }
                }
                // Wraps the byte array in a stream for Upload; the stream is disposed after the
                // call.
                using (MemoryStream memoryStream = new MemoryStream(blobData))
                {
                    blob.Upload(memoryStream);
                }

            }
            catch (Exception ex)
            {
                log.Warn(ex.Message);
                throw;
            }

        }

        /// <summary>
        /// The blob name is directoryName + "/" + fileName, so "in" and "a.txt" give "in/a.txt",
        /// and an empty directoryName gives "/a.txt".
        /// </summary>
        public static void UploadFileToAzureStorageBlobWithDirectory(
                   string connectionString,
                   string toContainer,
                   string directoryName,
                   bool errorIfBlobAlreadyExists,
                   string fileName,
                   byte[] blobData
                   )
        {
            try
            {
                BlobClient blob = new BlobServiceClient(connectionString)
                    .GetBlobContainerClient(toContainer)
                    .GetBlobClient(directoryName + "/" + fileName);

                if (errorIfBlobAlreadyExists)
                {
                    if (blob.Exists())
                    {
                        throw new Exception("A blob named '" + fileName + "' already exists in directory '" + directoryName + "'.");
                    }
                }

                using (Stream stream = new MemoryStream(blobData))
                {
                    blob.Upload(stream);
                }
            }
            catch (Exception ex)
            {
                log.Warn(ex.Message);
                throw;
            }
        }
        /// <summary>
        /// Returns true when this call created the container, and false only when it already
        /// existed and errorIfAlreadyExists is false.
        /// </summary>
        public static bool CreateAzureBlobContainer(string connectionString,
                string containerName,
                bool errorIfAlreadyExists
            )
        {
            try
            {
                BlobServiceClient client = new BlobServiceClient(connectionString);
                var created = true;


                // With the flag set, creation is attempted directly, and the service's
                // already-exists failure propagates as a RequestFailedException. Otherwise Exists
                // is checked first.
                if (errorIfAlreadyExists)
                {
                    client.CreateBlobContainer(containerName);
                }
                else
                {
                    if (!client.GetBlobContainerClient(containerName).Exists())
                    {
                        client.CreateBlobContainer(containerName);
                    }
                    else
                    {
                        created = false;
                    }
                }

                return created;
            }
            catch (Exception ex)
            {
                log.Warn(ex.Message);
                throw;
            }
        }
        /// <summary>
        /// With no directory, every blob in the container is listed, including nested ones. With a
        /// directory, it is passed as a prefix with no delimiter, so every blob whose name starts
        /// with it is returned, such as prefix "in" matching "inbox/x". Names are full blob names,
        /// prefix included.
        /// </summary>
        public static string[] ListFilesFromAzureStorageBlob(
                string connectionString,
                string containerName,
                string directory
                )
        {
            try
            {
                BlobContainerClient container =
                        new BlobServiceClient(connectionString)
                        .GetBlobContainerClient(containerName);

                List<string> AllBlobs = new List<string>();

                IEnumerable<BlobItem> resultSegment;

                if (string.IsNullOrEmpty(directory))
                {
                    resultSegment = container.GetBlobs();
                }
                else
                {
                    resultSegment = container.GetBlobsByHierarchy(BlobTraits.None, BlobStates.None, null, directory).Select(b => b.Blob);
                }

                return resultSegment.Select(b => b.Name).ToList().ToArray();
            }
            catch (Exception ex)
            {
                log.Warn(ex.Message);
                throw;
            }
        }
        /// <summary>
        /// Lists only top-level virtual directories: with '/' as delimiter and an empty prefix,
        /// prefix items like "in/" are returned and trimmed to "in".
        /// </summary>
        public static string[] ListDirectoriesFromAzureStorageBlob(
                    string connectionString,
                    string containerName
            )
        {
            try
            {
                BlobContainerClient container =
                    new BlobServiceClient(connectionString)
                        .GetBlobContainerClient(containerName);

                Pageable<BlobHierarchyItem> resultSegment = container.GetBlobsByHierarchy(BlobTraits.None, BlobStates.None, "/", "");

                List<string> directoryNamesList = new List<string>();

                // The IsPrefix filter drops blobs stored at the container root, leaving only
                // directory prefixes.
                directoryNamesList = resultSegment.Where(a => a.IsPrefix).Select(b => b.Prefix).ToList();

                List<string> trimmedDir = new List<string>();
                if (directoryNamesList.Count > 0)
                {
                    foreach (string directoryPrefix in directoryNamesList)
                    {
                        trimmedDir.Add(directoryPrefix.TrimEnd('/'));
                    }
                }

                return trimmedDir.ToArray();

            }
            catch (Exception ex)
            {
                log.Warn(ex.Message);
                throw;
            }
        }
        /// <summary>
        /// Deletes the named blob if it is present; a missing blob is not an error.
        /// </summary>
        public static void DeleteFileFromAzureStorageBlob(
                    string connectionString,
                    string containerName,
                    string fileName
            )
        {
            try
            {
                BlobContainerClient container =
                    new BlobServiceClient(connectionString)
                    .GetBlobContainerClient(containerName);

                BlobClient blockBlob = container.GetBlobClient(fileName);

                container.DeleteBlobIfExists(fileName);
            }
            catch (Exception ex)
            {
                log.Warn(ex.Message);
                throw;
            }
        }
        public static void MoveFileFromAzureStorageBlob(
                    string connectionString,
                    string fromContainerName,
                    string fromDirectory,
                    string toContainerName,
                    string toDirectory,
                    string fileName
                    )
        {
            try
            {
                // A trailing '/' is added only to non-empty directories, so "in" and "a.txt" give
                // "in/a.txt", while an empty directory means the container root.
                if (!string.IsNullOrEmpty(fromDirectory))
                {
                    fromDirectory = fromDirectory + "/";
                }
                if (!string.IsNullOrEmpty(toDirectory))
                {
                    toDirectory = toDirectory + "/";
                }

                // Source and destination containers are reached through the same connection
                // string, so both must be in one storage account.
                BlobServiceClient customBlobClient = new BlobServiceClient(connectionString);
                var container = customBlobClient.GetBlobContainerClient(fromContainerName);
                // Get the destination container
                var container2 = customBlobClient.GetBlobContainerClient(toContainerName);
                // Get the block blobs
                var blob = container.GetBlobClient(fromDirectory + fileName);
                var blob2 = container2.GetBlobClient(toDirectory + fileName);

                // Starts a server-side copy from the source blob's URI into the destination, then
                // deletes the source.
                blob2.StartCopyFromUri(blob.Uri);
                blob.Delete();
            }
            catch (Exception ex)
            {
                log.Warn(ex.Message);
                throw;
            }
        }
        public static void DeleteContainerFromAzureStorage(
                    string connectionString,
                    string containerName
            )
        {
            try
            {
                BlobContainerClient container =
                    new BlobServiceClient(connectionString).GetBlobContainerClient(containerName);

                // Blocks on the async delete; a missing container is not an error.
                container.DeleteIfExistsAsync().Wait();
            }
            catch (Exception ex)
            {
                log.Warn(ex.Message);
                throw;
            }
        }
        public static string[] GetContainersFromAzureStorage(
                    string connectionString
            )
        {
            try
            {
                BlobServiceClient client = new BlobServiceClient(connectionString);

                // Enumerating the pageable listing fetches every page, so all container names in
                // the account are returned.
                return client.GetBlobContainers().Select(c => c.Name).ToList().ToArray();
            }
            catch (Exception ex)
            {
                log.Warn(ex.Message);
                throw;
            }
        }
    }
}
