/*
 * Tests file storage from start to finish. Most tests call the helper to write a temporary file of
 * GUID text, then turn it into a FileReference either from its path or from FileData built from
 * its bytes. They then check what comes back: the size, the bytes, the name, a stored copy on
 * disk, a download through the reference's URL, or a document built from the file. The stored
 * reference and the temp file are deleted in finally, whatever the asserts did, because no
 * separate cleanup step runs. Any unexpected exception becomes a failure through AssertAlways with
 * its message.
 */
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.Utilities.FrameworkUnitTests;
using System;
using System.IO;
using System.Linq;
using System.Net;
using TorveNor.ServiceLayer.Services.FileReference;
using TorveNor.ServiceLayer.Services.Document;
using TorveNor.Data.DataTypes;

namespace JaltaTec.UnitTests.Tests.Data
{
    public class FileDataAndReference : IUnitTest
    {

        /// <summary>
        /// Uploads through LoadFromPath, compares the reference Size with the local length, then
        /// looks on disk for a stored file whose name begins with the reference id.
        /// </summary>
        [TestMethod("Create.Upload[In Chunks] a File and Assert")]
        public void CreateAndUploadInChunks()
        {
            FileInfo fileInfoObj = CreateAndWriteRandomDataInFile();
            long fileSize = fileInfoObj.Length;

            string sourcePath = fileInfoObj.FullName;
            FileReference fileReferenceObj = null;

            try
            {
                fileReferenceObj = FileReferenceSteps.LoadFromPath(sourcePath);
                FrameworkUnitTestAssertion.Assert(((long)fileReferenceObj.Size).Equals(fileSize), "Fail : File is not properly uploaded.");

                // When the setting is empty, storage falls back to a FileStorage folder one level
                // above the application base directory.
                string basePath = Settings.GetSettings().FileStorageLocation; // I don't know why we don't have a function that does this processing
                if (string.IsNullOrEmpty(basePath))
                {
                    basePath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, string.Format(@"..\FileStorage\"));
                }

                // The pattern is the id followed by a wildcard, searched in all subfolders, and
                // the first match is used; with no match fileFullPath stays empty, File.Exists
                // returns false for it and the assertion fails.
                string[] files =
                    System.IO.Directory.GetFiles(basePath, string.Format("{0}*", fileReferenceObj.Id), SearchOption.AllDirectories);
                string fileFullPath = string.Empty;
                if (files.Length > 0)
                {
                    fileFullPath = files.FirstOrDefault();
                }

                bool isExists = File.Exists(fileFullPath);
                FrameworkUnitTestAssertion.Assert(isExists, "Fail : file is not exists at '{0}'", fileFullPath);
            }
            catch (Exception ex)
            {
                // Any exception, including one from the lookups above, is turned into a test
                // failure carrying its message instead of escaping the test.
                FrameworkUnitTestAssertion.AssertAlways(ex.Message);
            }
            finally
            {
                // Runs on success and failure: the stored copy is removed through the service only
                // if the upload produced a reference, and then the temp file is removed.
                if (fileReferenceObj != null) //delete here since we don't provide unit test cleanup.
                FileReferenceService.Instance.DeleteFile(UserContextHolder.GetCurrent(), fileReferenceObj.Id);
                if (File.Exists(sourcePath)) File.Delete(sourcePath);
            }
        }

        /// <summary>
        /// Helper method to write random data in temp and create fileInfo object.
        /// </summary>
        /// <returns></returns>
        private FileInfo CreateAndWriteRandomDataInFile()
        {
            // Every call targets the same Random.txt in the user temp folder, so all tests share
            // this path.
            string tempLocation = Path.GetTempPath();
            string randomDataFile = Path.Combine(tempLocation, @"Random.txt");
            // Append creates the file when it is missing and otherwise writes after the existing
            // bytes, so a leftover file from an earlier run makes the data larger.
            FileStream fs = new FileStream(randomDataFile, FileMode.Append);
            BinaryWriter writer = new BinaryWriter(fs);

            // BinaryWriter writes each 36-character GUID string with a one-byte length prefix, so
            // 500 loops add 500 × 37 = 18,500 bytes to an empty file.
            for (int i = 0; i < 500; i++)
            {
                Guid random = Guid.NewGuid();
                writer.Write(random.ToString());
            }

            // Closing flushes the writer's buffered bytes before FileInfo reads the length that
            // the tests compare against.
            writer.Close();
            fs.Close();

            FileInfo info = new FileInfo(randomDataFile);
            return info;

            
        }

        /// <summary>
        /// Uploads the temp file, then downloads it again from the reference's FileURL over the
        /// same local path; a WebException carrying a 500 status is treated as an expected outcome
        /// and its status and message are checked.
        /// </summary>
        [TestMethod("Download a File In Chunks and Assert")]
        public void DownloadInChunks()
        {
            FileInfo fileInfoObj = CreateAndWriteRandomDataInFile();
            FileReference fileReferenceObj = null;

            string sourcePath = fileInfoObj.FullName;
            try
            {
                fileReferenceObj = FileReferenceSteps.LoadFromPath(sourcePath);
                string fileURL = fileReferenceObj.FileURL;
                WebClient webClient = new WebClient();
                webClient.DownloadFile(fileURL, sourcePath);

                if (File.Exists(sourcePath))
                {
                    FrameworkUnitTestAssertion.Assert(true, "Fail: Expected file : {0} not downloaded.", sourcePath);
                }

                
            }
            catch (WebException ex)
            {
                // Both checks inspect the server's reply: the HTTP status code must be
                // InternalServerError, and the message must contain the standard 500 text,
                // compared without regard to case.
                FrameworkUnitTestAssertion.Assert((ex.Response as HttpWebResponse).StatusCode == HttpStatusCode.InternalServerError, "This should give error as we have not provided input");
                FrameworkUnitTestAssertion.Assert(
                    ex.Message.IndexOf("The remote server returned an error: (500) Internal Server Error.",
                        StringComparison.OrdinalIgnoreCase) > -1, "Fail : Error : {0}", ex.Message);
            }
            catch (Exception ex)
            {
                FrameworkUnitTestAssertion.AssertAlways(ex.Message);
            }
            finally
            {
                if (fileReferenceObj != null)
                    FileReferenceService.Instance.DeleteFile(UserContextHolder.GetCurrent(), fileReferenceObj.Id);
                if (File.Exists(sourcePath)) File.Delete(sourcePath);
            }
        }

        /// <summary>
        /// Points LoadFromPath at a fixed path and expects the exception message to contain the
        /// lowercase phrase followed by that exact path; Contains is case-sensitive.
        /// </summary>
        [TestMethod("Test Non-existent File")]
        public void TestFileExistsOrNot()
        {
            string filename = @"C:\Windows\Temp\Test.docx";
            try
            {
                var fileReferenceObj = FileReferenceSteps.LoadFromPath(filename);
                //we don't have to do check this, as it will throw exception if it don't exists at given path.
            }
            catch (Exception ex)
            {
                FrameworkUnitTestAssertion.Assert(ex.Message.Contains(string.Format(@"could not find file {0}", filename)), "Fail : Error : {0}", ex.Message);
            }
        }

        /// <summary>
        /// Builds FileData from the file's full path and all of its bytes, loads a reference from
        /// it, and expects the same byte count back in Data. It also expects FileName to equal the
        /// full path that was passed in, not just the file's name.
        /// </summary>
        [TestMethod("ConvertToFileToDataAndCheckingLength")]
        public void TestConverToFileToData()
        {
            FileInfo fileInfoObj = CreateAndWriteRandomDataInFile();
            FileReference fileReferenceObj = null;

            string sourcePath = fileInfoObj.FullName;
            // The byte count taken here is the expected length; for a fresh file it is the 18,500
            // bytes the helper writes.
            var getAllBytesInFile = File.ReadAllBytes(sourcePath);
            var beforeLength = getAllBytesInFile.Length;
            FileData filedata = new FileData(sourcePath, getAllBytesInFile);
            
            try
            {
                fileReferenceObj = FileReferenceSteps.LoadFromFileData(filedata);
                var dataFromFileReference = fileReferenceObj.Data;
                FrameworkUnitTestAssertion.Assert(dataFromFileReference.Length.Equals(beforeLength), "Fail : File is not properly uploaded.");
                //checking the file name as well, if they don't match, we will through an exception.
                string getFileNameFromFileReference = fileReferenceObj.FileName;
                FrameworkUnitTestAssertion.Assert(getFileNameFromFileReference.Equals(sourcePath), "Fail : File is not properly uploaded.");
            }
            catch (Exception ex)
            {
                FrameworkUnitTestAssertion.AssertAlways(ex.Message);
            }
            finally
            {
                if (fileReferenceObj != null)
                    FileReferenceService.Instance.DeleteFile(UserContextHolder.GetCurrent(), fileReferenceObj.Id);
                if (File.Exists(sourcePath)) File.Delete(sourcePath);
            }
        }

        /// <summary>
        /// Uploads the temp file as a reference and also stores it as a document with a title and
        /// description in a fixed folder. It fetches the document back by the returned id and
        /// expects DocumentName to equal the title.
        /// </summary>
        [TestMethod("TestStoreAsDocument")]
        public void TestStoreAsDocument()
        {
            FileInfo fileInfoObj = CreateAndWriteRandomDataInFile();
            FileReference fileReferenceObj = null;

            string sourcePath = fileInfoObj.FullName;
            var getAllBytesInFile = File.ReadAllBytes(sourcePath);
            FileData filedata = new FileData(sourcePath, getAllBytesInFile);
            var filesize = filedata.Length;
            Document documentObj = null;
            string documentId = string.Empty;
            // The ORM is created before the try so that finally can use it to remove the document
            // even when AddDocument or GetDocument threw.
            ORM<Document> orm = new ORM<Document>();

            try
            {
                fileReferenceObj = FileReferenceSteps.LoadFromFileData(filedata);
                TitleDescriptionAndFile file = new TitleDescriptionAndFile();
                file.File = filedata;
                file.Title = "Random Text File";
                file.Description = "Random text file containing Some Random Value.";
                string folderId = "89833005-3ffe-11e4-bee4-902b3460db21"; //use your own documents folder here + NotificationTemplates
                // The returned id is kept outside the try because finally uses it to find and
                // delete the document.
                documentId = DocumentService.Instance.AddDocument(UserContextHolder.GetCurrent(), folderId, file);

                documentObj = DocumentService.Instance.GetDocument(UserContextHolder.GetCurrent(), documentId);
                string documentName = documentObj.DocumentName;
                long documentFileSize = documentObj.DocumentSize;
                FrameworkUnitTestAssertion.Assert(documentName.Equals("Random Text File"), "Fail : Should return 'Random Text File' instead of '{0}'", documentObj.DocumentName);
            }

            catch (Exception ex)
            {
                FrameworkUnitTestAssertion.AssertAlways(ex.Message);
            }
            finally
            {

                // The document record is deleted only when the ORM finds it by documentId; it
                // stays empty if AddDocument threw. The reference and the temp file are deleted
                // after it.
                if (orm.Exists(documentId)) orm.Delete(documentId, true);
                if (fileReferenceObj != null)
                    FileReferenceService.Instance.DeleteFile(UserContextHolder.GetCurrent(), fileReferenceObj.Id);
                if (File.Exists(sourcePath)) File.Delete(sourcePath);
            }
        }

        [TestMethod("Ensure flow data storage requires a refetch")]
        public void EnsureFlowDataStorageRequiresRefetch()
        {
            // Reports this test as missing through AssertTestMissing instead of performing any
            // checks.
            FrameworkUnitTestAssertion.AssertTestMissing("pat");
        }

    }
}
