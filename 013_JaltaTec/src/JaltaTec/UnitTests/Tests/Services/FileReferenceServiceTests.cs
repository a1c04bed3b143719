/*
 * Exercises FileReferenceService end to end against real storage. Each test stores a four-byte
 * ASCII "test" payload through one of the service's write paths: chunked upload, fixed-name
 * upload, direct write, entity-associated write, expiring write or temp write. It then reads the
 * payload back and asserts on length, contents, metadata or location on disk. Uploads always call
 * StartUpload or StartUploadWithFixedFileName first, then one UploadChunk carrying the whole
 * content, then FinishUpload, and only then read. Stored files get a side file named after them
 * plus ".info", which holds entity associations and cleanup dates. The private helpers poll up to
 * ten seconds for that file to become readable, appear or vanish.
 */
using System;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using TorveNor.Data.DataTypes;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Flow;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Assignments;
using TorveNor.Utilities.FrameworkUnitTests;
using TorveNor.ServiceLayer.Services.Email;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.FileReference;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Services.Document;
using TorveNor;
using TorveNor.Utilities;
using DocumentFormat.OpenXml.Spreadsheet;

namespace JaltaTec.UnitTests.Tests.Services
{
    /// <summary>
    /// Test class implementing IUnitTest. Where names must not collide, a test builds them from a
    /// fresh GUID, and the shared polling and cleanup logic sits in the private helpers at the end.
    /// </summary>
    public class FileReferenceServiceTests : IUnitTest
    {

        /// <summary>
        /// Converts a minimal one-paragraph HTML page. It checks only that the result carries the
        /// fixed name htmlToWordDoc.doc and has a non-zero length; the converted bytes are not
        /// inspected, and the test deletes nothing afterwards.
        /// </summary>
        public void TestConvertHtmlToDocFile()
        {
            // The using block keeps the SystemUserContext registration in scope for every
            // GetCurrent() call inside it, and disposes the registration when the block ends.
            using (UserContextHolder.Register(new SystemUserContext()))
            {
                string html = "<!DOCTYPE html> <html> <head> <title>Example</title> </head> <body><p>This is an example of a simple HTML page with one paragraph.</p> </body> </html>";
                FileData convertedFile = FileReferenceService.Instance.ConvertHTMLToDocFile(UserContextHolder.GetCurrent(), html);
                FrameworkUnitTestAssertion.Assert(convertedFile.FileName == "htmlToWordDoc.doc", "Expected created file name: htmlToWordDoc.doc");
                FrameworkUnitTestAssertion.Assert(convertedFile.Length > 0, "File length needs to be greater than 0");
            }
            
        }

        /// <summary>
        /// Round-trips a four-byte upload under a reference the service creates. The read-back key
        /// is the composite Id + "_" + FileName rather than the Id alone; for example, an Id of abc
        /// and name test.txt give abc_test.txt.
        /// </summary>
        public void TestUpload()
        {
            using (UserContextHolder.Register(new SystemUserContext()))
            {
                byte[] chunkContent = Encoding.ASCII.GetBytes("test");
                FileData fileCreate = new FileData("test.txt", chunkContent);
                // These three calls must run in this order. StartUpload creates the reference
                // whose Id the other two use, UploadChunk sends the entire payload as a single
                // chunk, and FinishUpload closes the upload before any read.
                FileReference fr = FileReferenceService.Instance.StartUpload(UserContextHolder.GetCurrent(), fileCreate.FileName, fileCreate.Length, DateUtilities.FastNow());
                FileReferenceService.Instance.UploadChunk(UserContextHolder.GetCurrent(), fr.Id, fileCreate.Contents);
                FileReferenceService.Instance.FinishUpload(UserContextHolder.GetCurrent(), fr.Id);
                FileData fileSearch = FileReferenceService.Instance.GetFileData(UserContextHolder.GetCurrent(), fr.Id + "_" + fr.FileName);
                // Both length and decoded text are compared. ASCII decoding matches the ASCII
                // encoding used to build the payload, so "test" must come back as the same four
                // bytes.
                FrameworkUnitTestAssertion.Assert(fileCreate.Length == fileSearch.Length, "Expected created file and searched file to have same content length.");
                string contents = Encoding.ASCII.GetString(fileSearch.Contents);
                FrameworkUnitTestAssertion.Assert("test" == contents, "Expected created file and searched file to have same contents.");
                // Waits for the .info side file, deletes the upload through the service and checks
                // that both files are gone, so the store holds nothing from this test afterwards.
                VerifyInfoFileAndCleanup(fr);
            }
        }

        /// <summary>
        /// Same round trip as TestUpload, except the caller fixes the stored name up front as a
        /// fresh GUID + "_test.txt". The read uses that exact name instead of building Id + "_" +
        /// FileName.
        /// </summary>
        public void TestUploadWithFixedFileName()
        {
            using (UserContextHolder.Register(new SystemUserContext()))
            {
                byte[] chunkContent = Encoding.ASCII.GetBytes("test");
                // A new GUID per run keeps the fixed name unique, so repeated runs, or leftovers
                // from a run that failed before cleanup, don't clash.
                string referenceIdString = Guid.NewGuid().ToString();
                string fixedFileName = referenceIdString + "_" + "test.txt";
                FileData fileCreate = new FileData(fixedFileName, chunkContent);
                FileReference fr = FileReferenceService.Instance.StartUploadWithFixedFileName(UserContextHolder.GetCurrent(), fileCreate.FileName, fileCreate.Length, DateUtilities.FastNow());
                FileReferenceService.Instance.UploadChunk(UserContextHolder.GetCurrent(), fr.Id, fileCreate.Contents);
                FileReferenceService.Instance.FinishUpload(UserContextHolder.GetCurrent(), fr.Id);
                FileData fileSearch = FileReferenceService.Instance.GetFileData(UserContextHolder.GetCurrent(), fixedFileName);
                FrameworkUnitTestAssertion.Assert(fileCreate.Length == fileSearch.Length, "Expected created file and searched file to have same content length.");
                string contents = Encoding.ASCII.GetString(fileSearch.Contents);
                FrameworkUnitTestAssertion.Assert("test" == contents, "Expected created file and searched file to have same contents.");
                VerifyInfoFileAndCleanup(fr);
            }
        }

        /// <summary>
        /// Uploads under a fixed name, then opens the stored bytes through DownloadFile, which
        /// takes the Id and file name but no user context. Only a non-null stream is asserted; its
        /// content is not read.
        /// </summary>
        public void TestDownloadFile()
        {
            using (UserContextHolder.Register(new SystemUserContext()))
            {
                byte[] chunkContent = Encoding.ASCII.GetBytes("test");
                string referenceIdString = Guid.NewGuid().ToString();
                string fixedFileName = referenceIdString + "_" + "test.txt";
                // This FileData overload also receives the GUID string as a third argument. The
                // upload calls below use only its FileName, Length and Contents.
                FileData fileCreate = new FileData(fixedFileName, chunkContent, referenceIdString);
                FileReference fr = FileReferenceService.Instance.StartUploadWithFixedFileName(UserContextHolder.GetCurrent(), fileCreate.FileName, fileCreate.Length, DateUtilities.FastNow());
                FileReferenceService.Instance.UploadChunk(UserContextHolder.GetCurrent(), fr.Id, fileCreate.Contents);
                FileReferenceService.Instance.FinishUpload(UserContextHolder.GetCurrent(), fr.Id);
                // The stream is disposed when this inner block ends, before
                // VerifyInfoFileAndCleanup deletes the file, so this test no longer holds it open
                // at that point.
                using (Stream s = FileReferenceService.Instance.DownloadFile(fr.Id, fr.FileName))
                {
                    FrameworkUnitTestAssertion.Assert(s != null, "Expected the file to be found and downloaded.");
                }
                VerifyInfoFileAndCleanup(fr);
            }
        }

        /// <summary>
        /// Stores a FileReferenceEntity directly through the ORM, with ReferenceId set to the
        /// upload's Id. It then checks that the service finds the entity by that ReferenceId, which
        /// tests the lookup apart from CreateEntityFromFileReference.
        /// </summary>
        public void TestGetFileReferenceEntityByReferenceId()
        {
            // The ORM and the empty entity are created before the user-context block. The upload
            // calls and the Store call happen inside it.
            ORM<FileReferenceEntity> frEntityOrm = new ORM<FileReferenceEntity>();
            FileReferenceEntity fileReferenceEntity = new FileReferenceEntity();
            using (UserContextHolder.Register(new SystemUserContext()))
            {
                byte[] chunkContent = Encoding.ASCII.GetBytes("test");
                FileData fileCreate = new FileData("test.txt", chunkContent);
                FileReference fr = FileReferenceService.Instance.StartUpload(UserContextHolder.GetCurrent(), fileCreate.FileName, fileCreate.Length, DateUtilities.FastNow());
                FileReferenceService.Instance.UploadChunk(UserContextHolder.GetCurrent(), fr.Id, fileCreate.Contents);
                FileReferenceService.Instance.FinishUpload(UserContextHolder.GetCurrent(), fr.Id);

                fileReferenceEntity.FileReference = fr;
                fileReferenceEntity.ReferenceId = fr.Id;
                frEntityOrm.Store(fileReferenceEntity);

                FileReferenceEntity searchedEntity = FileReferenceService.Instance.GetFileReferenceEntityByReferenceId(UserContextHolder.GetCurrent(), fileReferenceEntity.ReferenceId);
                FrameworkUnitTestAssertion.Assert(searchedEntity != null, "Expected the file reference entity to be fetched.");
                // Cleanup
                frEntityOrm.Delete(searchedEntity.FileReferenceId);
                // The delete used the fetched entity's FileReferenceId, while this Fetch uses the
                // stored entity's key. The null assertion therefore relies on both referring to
                // the same row.
                searchedEntity = frEntityOrm.Fetch(fileReferenceEntity.FileReferenceId);
                FrameworkUnitTestAssertion.Assert(searchedEntity == null, "Expected the file reference entity to have been deleted.");
                VerifyInfoFileAndCleanup(fr);
            }
        }

        /// <summary>
        /// Repeats the fixed-name round trip, then asks GetFileState for the upload's Id and
        /// expects FileState.Exists once FinishUpload has returned.
        /// </summary>
        public void TestGetFileState()
        {
            using (UserContextHolder.Register(new SystemUserContext()))
            {
                byte[] chunkContent = Encoding.ASCII.GetBytes("test");
                string referenceIdString = Guid.NewGuid().ToString();
                string fixedFileName = referenceIdString + "_" + "test.txt";
                FileData fileCreate = new FileData(fixedFileName, chunkContent, referenceIdString);
                FileReference fr = FileReferenceService.Instance.StartUploadWithFixedFileName(UserContextHolder.GetCurrent(), fileCreate.FileName, fileCreate.Length, DateUtilities.FastNow());
                FileReferenceService.Instance.UploadChunk(UserContextHolder.GetCurrent(), fr.Id, fileCreate.Contents);
                FileReferenceService.Instance.FinishUpload(UserContextHolder.GetCurrent(), fr.Id);
                FileData fileSearch = FileReferenceService.Instance.GetFileData(UserContextHolder.GetCurrent(), fixedFileName);
                FrameworkUnitTestAssertion.Assert(fileCreate.Length == fileSearch.Length, "Expected created file and searched file to have same content length.");
                string contents = Encoding.ASCII.GetString(fileSearch.Contents);
                FrameworkUnitTestAssertion.Assert("test" == contents, "Expected created file and searched file to have same contents.");

                FileState fileState = FileReferenceService.Instance.GetFileState(UserContextHolder.GetCurrent(), fr.Id);
                FrameworkUnitTestAssertion.Assert(fileState == FileState.Exists, "Expected created file and searched file to have same contents.");
                VerifyInfoFileAndCleanup(fr);
            }
        }

        /// <summary>
        /// After a fixed-name upload, creates a root folder and has the service build a
        /// FileReferenceEntity inside it. It reads the entity back by ReferenceId and checks its
        /// EntityFolderID. Cleanup runs in reverse order: entity row, then folder, then file.
        /// </summary>
        public void TestCreateEntityFromFileReference()
        {
            using (UserContextHolder.Register(new SystemUserContext()))
            {
                ORM<FileReferenceEntity> frEntityOrm = new ORM<FileReferenceEntity>();
                byte[] chunkContent = Encoding.ASCII.GetBytes("test");
                string referenceIdString = Guid.NewGuid().ToString();
                string fixedFileName = referenceIdString + "_" + "test.txt";
                FileData fileCreate = new FileData(fixedFileName, chunkContent);
                FileReference fr = FileReferenceService.Instance.StartUploadWithFixedFileName(UserContextHolder.GetCurrent(), fileCreate.FileName, fileCreate.Length, DateUtilities.FastNow());
                FileReferenceService.Instance.UploadChunk(UserContextHolder.GetCurrent(), fr.Id, fileCreate.Contents);
                FileReferenceService.Instance.FinishUpload(UserContextHolder.GetCurrent(), fr.Id);
                FileData fileSearch = FileReferenceService.Instance.GetFileData(UserContextHolder.GetCurrent(), fixedFileName);
                FrameworkUnitTestAssertion.Assert(fileCreate.Length == fileSearch.Length, "Expected created file and searched file to have same content length.");
                string contents = Encoding.ASCII.GetString(fileSearch.Contents);
                FrameworkUnitTestAssertion.Assert("test" == contents, "Expected created file and searched file to have same contents.");

                // Create root folder to create entity in
                string folderId = FolderService.Instance.CreateRootFolder(UserContextHolder.GetCurrent(), "FILE_REFERENCE_SERVICE_TESTS", "File Reference Service Tests", new DefaultFolderBehavior().FolderBehaviorName);
                // The folder goes in as the id CreateRootFolder returned. The assertion below
                // expects that id to equal the first CreateRootFolder argument,
                // FILE_REFERENCE_SERVICE_TESTS; the second argument is the display name that
                // GetRootFolderByName searches for later.
                FileReferenceEntity fre = FileReferenceService.Instance.CreateEntityFromFileReference(UserContextHolder.GetCurrent(), fr, folderId);
                FileReferenceEntity entity = FileReferenceService.Instance.GetFileReferenceEntityByReferenceId(UserContextHolder.GetCurrent(), fre.ReferenceId);
                FrameworkUnitTestAssertion.Assert(entity != null, "Expected the file reference entity to be fetched.");
                FrameworkUnitTestAssertion.Assert(entity.EntityFolderID == "FILE_REFERENCE_SERVICE_TESTS", "Expected the file reference entity to be created in the correct folder.");
                
                // Cleanup
                frEntityOrm.Delete(entity.FileReferenceId);
                // Fetching by the created entity's FileReferenceId after deleting the fetched
                // one's must yield null, which shows the row is gone before the folder and file
                // are removed.
                entity = frEntityOrm.Fetch(fre.FileReferenceId);
                FrameworkUnitTestAssertion.Assert(entity == null, "Expected the file reference entity to have been deleted.");

                // The folder is deleted by its id with preserveSubFolders: true. The next line
                // then confirms by display name, not by id, that no root folder resolves any more.
                FolderService.Instance.DeleteFolder(UserContextHolder.GetCurrent(), "FILE_REFERENCE_SERVICE_TESTS", preserveSubFolders: true);
                FrameworkUnitTestAssertion.Assert(FolderService.Instance.GetRootFolderByName(UserContextHolder.GetCurrent(), "File Reference Service Tests") == null, "Expected the folder to have been deleted.");
                VerifyInfoFileAndCleanup(fr);
            }
        }

        /// <summary>
        /// Checks that GetFile, given only the Id, returns a FileReference with the same Id and
        /// Size as the one StartUploadWithFixedFileName returned.
        /// </summary>
        public void TestGetFile()
        {            
            using (UserContextHolder.Register(new SystemUserContext()))
            {
                byte[] chunkContent = Encoding.ASCII.GetBytes("test");
                string referenceIdString = Guid.NewGuid().ToString();
                string fixedFileName = referenceIdString + "_" + "test.txt";
                FileData fileCreate = new FileData(fixedFileName, chunkContent);
                FileReference fr = FileReferenceService.Instance.StartUploadWithFixedFileName(UserContextHolder.GetCurrent(), fileCreate.FileName, fileCreate.Length, DateUtilities.FastNow());
                FileReferenceService.Instance.UploadChunk(UserContextHolder.GetCurrent(), fr.Id, fileCreate.Contents);
                FileReferenceService.Instance.FinishUpload(UserContextHolder.GetCurrent(), fr.Id);

                FileReference searchedFile = FileReferenceService.Instance.GetFile(UserContextHolder.GetCurrent(), fr.Id);
                FrameworkUnitTestAssertion.Assert(fr.Id == searchedFile.Id, "Expected created file and searched file to have the same Id.");
                FrameworkUnitTestAssertion.Assert(fr.Size == searchedFile.Size, "Expected created file and searched file to have the same Name.");
                VerifyInfoFileAndCleanup(fr);
            }
        }

        /// <summary>
        /// Writes bytes straight through WriteFile, giving a name and a one-entry directory list.
        /// It then rebuilds the expected path from settings on its own and checks that the file
        /// exists there.
        /// </summary>
        public void TestWriteFile()
        {
            byte[] chunkContent = Encoding.ASCII.GetBytes("test");
            string referenceIdString = Guid.NewGuid().ToString();
            string fixedFileName = referenceIdString + "_" + "test.txt";
            FileReferenceService.Instance.WriteFile(UserContextHolder.GetCurrent(), fixedFileName, new string[] { "test" }, chunkContent);
            // The expected location is the storage root, with the "DaltaBex Manager\..\"
            // segment removed, then the app domain name, then each directory given to WriteFile
            // ("test" here).
            string basePath = Path.Combine(Settings.GetSettings().FileStorageLocation.Replace(@"DaltaBex Manager\..\", ""), Settings.InstanceSettings.AppDomainName);
            string subPath = Path.Combine(basePath, "test");
            string filePath = Path.Combine(subPath, fixedFileName);
            FileInfo fileInfo = new FileInfo(filePath);

            // Verify
            FrameworkUnitTestAssertion.Assert(fileInfo.Exists, "Expected file to be written.");

            // Cleanup
            fileInfo.Delete();
            // The file is deleted first because Directory.Delete without the recursive flag throws
            // on a non-empty directory. Only the "test" folder is removed; the AppDomain folder
            // above it stays.
            Directory.Delete(subPath);
        }

        /// <summary>
        /// Tests the lower-level WriteToFile, which takes a full path and raw bytes. The test must
        /// create the target directory itself, then checks that the file exists and removes both
        /// the file and the directory.
        /// </summary>
        public void TestWriteToFile()
        {
            byte[] chunkContent = Encoding.ASCII.GetBytes("test");
            string referenceIdString = Guid.NewGuid().ToString();
            string fixedFileName = referenceIdString + "_" + "test.txt";
            // Built the same way as in TestWriteFile: the storage root with the DaltaBex
            // Manager\..\ segment stripped, then the AppDomain name, then "test".
            string basePath = Path.Combine(Settings.GetSettings().FileStorageLocation.Replace(@"DaltaBex Manager\..\", ""), Settings.InstanceSettings.AppDomainName);
            string subPath = Path.Combine(basePath, "test");
            // Directory.CreateDirectory also succeeds when the folder already exists, for example
            // if one was left behind earlier. The returned DirectoryInfo is kept for cleanup.
            DirectoryInfo dirInfo = Directory.CreateDirectory(subPath);
            string filePath = Path.Combine(subPath, fixedFileName);
            FileReferenceService.Instance.WriteToFile(filePath, chunkContent);
            FileInfo fileInfo = new FileInfo(filePath);

            // Verify
            FrameworkUnitTestAssertion.Assert(fileInfo.Exists, "Expected file to be written.");
            
            // Cleanup
            fileInfo.Delete();
            // DirectoryInfo.Delete() is non-recursive, so it succeeds only after the file above is
            // gone.
            dirInfo.Delete();
        }

        /// <summary>
        /// Uploads a file and stores an Assignment row. It then moves the uploaded file into the
        /// flow-data area while recording that Assignment as an associated entity, and reads the
        /// moved file's .info data to check the association.
        /// </summary>
        public void TestMoveFileAndAssociateToEntity()
        {
            byte[] chunkContent = Encoding.ASCII.GetBytes("test");
            FileData fileCreate = new FileData("test.txt", chunkContent);
            FileReference fr = FileReferenceService.Instance.StartUpload(UserContextHolder.GetCurrent(), fileCreate.FileName, fileCreate.Length, DateUtilities.FastNow());
            FileReferenceService.Instance.UploadChunk(UserContextHolder.GetCurrent(), fr.Id, fileCreate.Contents);
            FileReferenceService.Instance.FinishUpload(UserContextHolder.GetCurrent(), fr.Id);
            FileData fileSearch = FileReferenceService.Instance.GetFileData(UserContextHolder.GetCurrent(), fr.Id + "_" + fr.FileName);
            FrameworkUnitTestAssertion.Assert(fileCreate.Length == fileSearch.Length, "Expected created file and searched file to have same content length.");
            string contents = Encoding.ASCII.GetString(fileSearch.Contents);
            FrameworkUnitTestAssertion.Assert("test" == contents, "Expected created file and searched file to have same contents.");
            
            // The current path on disk is resolved from the Id before the move, because
            // MoveFileAndAssociateToEntity takes the source path.
            string originalPath = FileReferenceService.GetFilePathFromIdOrName(fr.Id);
            
            // Create Entity to associate with
            ORM<Assignment> assignmentOrm = new ORM<Assignment>();
            string assignmentId = Guid.NewGuid().ToString();
            // Only AssignmentId is compared later; the row is deleted near the end of the test.
            Assignment assignment = new Assignment()
            {
                AssignmentId = assignmentId, 
                Completed = true,
                CompletedDateTime = DateUtilities.FastNow()
            };
            assignmentOrm.Store(assignment);

            // The target directory list is FlowDataDir followed by the relative directories that
            // GetRelativeDirForFile derives from the file Id. Putting FlowDataDir first is what
            // lets the Contains check on FlowDataPath below pass.
            string[] filePath = FileReferenceService.GetRelativeDirForFile(fr.Id);
            string[] percentDiffDirs = StringUtils.MergeStringArrays(new string[] { FileReferenceService.FlowDataDir }, filePath);
           
            // The association is passed as a Type plus that entity's key, along with the file Id.
            // The call returns the file's new full path, which the checks below use.
            string movedFile = FileReferenceService.Instance.MoveFileAndAssociateToEntity(originalPath, percentDiffDirs, typeof(Assignment), assignment.AssignmentId, fr.Id);

            string flowDataDirsPath = FileReferenceService.FlowDataPath;

            foreach (string s in filePath)
            {
                Path.Combine(flowDataDirsPath, s);
            }

            // Verify
            FrameworkUnitTestAssertion.Assert(movedFile.Contains(flowDataDirsPath), "Expected moved file path to contain FlowData and the first 2 letters of the File ID.");

            // Reads the info data in a loop for up to ten seconds, sleeping one second after each
            // exception. The first successful read stops the stopwatch and breaks out. If no read
            // succeeds in time, fileInfo stays null and indexing EntityAssociations throws, which
            // fails the test.
            FileDataInformation fileInfo = null;
            Stopwatch stopWatch = new Stopwatch();
            
            stopWatch.Start();
            while (stopWatch.ElapsedMilliseconds < 10000 && fileInfo == null)
            {
                try
                {
                    fileInfo = FileReferenceService.ReadFileDataInfo(movedFile);
                    stopWatch.Stop();
                    break;
                }
                catch (Exception)
                {
                    Thread.Sleep(1000);
                }
            }

            // Only the first association is checked. Its TypeName must be the full type name of
            // Assignment, and its TypeId the GUID stored above.
            FileDataInformation.EntityAssociation entityAssociation = fileInfo.EntityAssociations[0];
            FrameworkUnitTestAssertion.Assert(entityAssociation.TypeName == TypeUtilities.GetFullTypeName(typeof(Assignment)), "Expected Associated Entity Type Name to be Assignment.");
            FrameworkUnitTestAssertion.Assert(entityAssociation.TypeId == assignmentId, "Expected Associated Entity ID to match the ID specified.");

            // Cleanup
            assignmentOrm.Delete(assignment);

            // The Assignment row is removed first; the shared helper then cleans up the file
            // through the original reference.
            VerifyInfoFileAndCleanup(fr);
        }

        /// <summary>
        /// Writes a file directly into the flow-data area with an entity association in one call,
        /// instead of uploading and then moving it. It checks the content, the location and the
        /// association stored in the .info data. The associated Id is a fresh GUID with no stored
        /// Assignment behind it.
        /// </summary>
        public void TestWriteFileAssociatedToEntity()
        {

            byte[] chunkContent = Encoding.ASCII.GetBytes("test");
            string referenceIdString = Guid.NewGuid().ToString();
            string fileName = referenceIdString + "_" + "test.txt";
            string associatedEntityId = Guid.NewGuid().ToString();

            // The relative directories come from the same GUID that prefixes the file name, much
            // as the move test derives them from the upload Id.
            string[] filePath = FileReferenceService.GetRelativeDirForFile(referenceIdString);
            string[] directories = StringUtils.MergeStringArrays(new string[]{FileReferenceService.FlowDataDir}, filePath);
            // The entity type is passed here as a full type name string, whereas
            // MoveFileAndAssociateToEntity takes a Type.
            FileReference file = FileReferenceService.Instance.WriteFileAssociatedToEntity(UserContextHolder.GetCurrent(), fileName, directories, chunkContent, TypeUtilities.GetFullTypeName(typeof(Assignment)), associatedEntityId);
            FileData fileSearch = FileReferenceService.Instance.GetFileData(UserContextHolder.GetCurrent(), file.Id ?? "");
            FrameworkUnitTestAssertion.Assert(chunkContent.Length == fileSearch.Length, "Expected created file and searched file to have same content length.");
            string contents = Encoding.ASCII.GetString(fileSearch.Contents);
            FrameworkUnitTestAssertion.Assert("test" == contents, "Expected created file and searched file to have same contents.");

            string flowDataDirsPath = FileReferenceService.FlowDataPath;
            // The path on disk is resolved back from the returned Id. The Contains check below
            // then shows that the file sits under FlowDataPath.
            string movedFile = FileReferenceService.GetFilePathFromIdOrName(file.Id);

            foreach (string s in filePath)
            {
                Path.Combine(flowDataDirsPath, s);
            }

            // Verify
            FrameworkUnitTestAssertion.Assert(movedFile.Contains(flowDataDirsPath), "Expected moved file path to contain FlowData and the first 2 letters of the File ID.");

            // Polls up to ten seconds, as the move test does inline. A null result would make the
            // indexing below throw.
            FileDataInformation fileInfo = TryToReadInfoFile(movedFile);

            FileDataInformation.EntityAssociation entityAssociation = fileInfo.EntityAssociations[0];
            FrameworkUnitTestAssertion.Assert(entityAssociation.TypeName == TypeUtilities.GetFullTypeName(typeof(Assignment)), "Expected Associated Entity Type Name to be Assignment.");
            FrameworkUnitTestAssertion.Assert(entityAssociation.TypeId == associatedEntityId, "Expected Associated Entity ID to match the ID specified.");

            // Cleanup calls DeleteFile directly, without the helper's checks that the data and
            // .info files disappear.
            FileReferenceService.Instance.DeleteFile(UserContextHolder.GetCurrent(), file.Id);
        }

        /// <summary>
        /// Writes into the flow-data area with a cleanup date and checks that the exact date is
        /// recorded in the .info data.
        /// </summary>
        public void TestWriteExpiringFile()
        {
            
            byte[] chunkContent = Encoding.ASCII.GetBytes("test");
            string referenceIdString = Guid.NewGuid().ToString();
            string fileName = referenceIdString + "_" + "test.txt";
            DateTime expireDate = DateUtilities.FastNow();
            // expireDate serves only as the base; the cleanup date is five minutes later, so
            // 12:00:00 gives 12:05:00. The comparison below needs an exact DateTime match, ticks
            // included.
            DateTime cleanupDate = expireDate.Add(TimeSpan.FromMinutes(5));
            string[] filePath = FileReferenceService.GetRelativeDirForFile(referenceIdString); 
            string[] directories = StringUtils.MergeStringArrays(new string[] { FileReferenceService.FlowDataDir }, filePath);
            FileReference fr = FileReferenceService.Instance.WriteExpiringFile(UserContextHolder.GetCurrent(), fileName, directories, chunkContent, cleanupDate);
            FileData fileSearch = FileReferenceService.Instance.GetFileData(UserContextHolder.GetCurrent(), fr.Id ?? "");
            FrameworkUnitTestAssertion.Assert(chunkContent.Length == fileSearch.Length, "Expected created file and searched file to have same content length.");
            string contents = Encoding.ASCII.GetString(fileSearch.Contents);
            FrameworkUnitTestAssertion.Assert("test" == contents, "Expected created file and searched file to have same contents.");

            string flowDataDirsPath = FileReferenceService.FlowDataPath;
            string movedFile = FileReferenceService.GetFilePathFromIdOrName(fr.Id);
            foreach (string s in filePath)
            {
                Path.Combine(flowDataDirsPath, s);
            }

            // Verify
            FrameworkUnitTestAssertion.Assert(movedFile.Contains(flowDataDirsPath), "Expected moved file path to contain FlowData and the first 2 letters of the File ID.");

            FileDataInformation fileInfo = TryToReadInfoFile(movedFile);
            FrameworkUnitTestAssertion.Assert(fileInfo.CleanUpDate == cleanupDate, "Expected Clean Up Date to match the one set.");

            FileReferenceService.Instance.DeleteFile(UserContextHolder.GetCurrent(), fr.Id);
        }

        /// <summary>
        /// Writes a temp file with an expiry of now and expects the .info cleanup date to be
        /// exactly one day later.
        /// </summary>
        public void TestWriteTempFile()
        {
            byte[] chunkContent = Encoding.ASCII.GetBytes("test");
            string fixedFileName = Guid.NewGuid().ToString() + "_" + "test.txt";
            DateTime expire = DateUtilities.FastNow();
            // The expected value comes from a second FastNow() call. Equality therefore holds only
            // if that call returns the same instant as the one used for expire and the recorded
            // date is expire plus one day. For example, an expire of 09:30:00.000 needs a recorded
            // cleanup of 09:30:00.000 the next day.
            DateTime cleanupDate = DateUtilities.FastNow().AddDays(1);
            FileReference fr = FileReferenceService.Instance.WriteTempFile(UserContextHolder.GetCurrent(), fixedFileName, expire, chunkContent, false);           
            FileData fileSearch = FileReferenceService.Instance.GetFileData(UserContextHolder.GetCurrent(), fr.Id ?? "");
            FrameworkUnitTestAssertion.Assert(chunkContent.Length == fileSearch.Length, "Expected created file and searched file to have same content length.");
            string contents = Encoding.ASCII.GetString(fileSearch.Contents);
            FrameworkUnitTestAssertion.Assert("test" == contents, "Expected created file and searched file to have same contents.");

            string movedFile = FileReferenceService.GetFilePathFromIdOrName(fr.Id);
            FileDataInformation fileInfo = TryToReadInfoFile(movedFile);

            FrameworkUnitTestAssertion.Assert(fileInfo.CleanUpDate == cleanupDate, "Expected Clean Up Date to be 1 day in the future.");

            FileReferenceService.Instance.DeleteFile(UserContextHolder.GetCurrent(), fr.Id);
        }

        /// <summary>
        /// Creates a temp file, deletes both the data file and its .info file straight from disk,
        /// then calls ReWriteTempFile with the same path and bytes. It finally checks that the
        /// service reads the content back by the original Id.
        /// </summary>
        public void TestRewriteTempFile()
        {
            byte[] chunkContent = Encoding.ASCII.GetBytes("test");
            string fixedFileName = Guid.NewGuid().ToString() + "_" + "test.txt";
            DateTime expire = DateUtilities.FastNow();
            DateTime cleanupDate = DateUtilities.FastNow().AddDays(1);
            FileReference fr = FileReferenceService.Instance.WriteTempFile(UserContextHolder.GetCurrent(), fixedFileName, expire, chunkContent, false);
            FileData fileSearch = FileReferenceService.Instance.GetFileData(UserContextHolder.GetCurrent(), fr.Id ?? "");
            FrameworkUnitTestAssertion.Assert(chunkContent.Length == fileSearch.Length, "Expected created file and searched file to have same content length.");
            string contents = Encoding.ASCII.GetString(fileSearch.Contents);
            FrameworkUnitTestAssertion.Assert("test" == contents, "Expected created file and searched file to have same contents.");

            string movedFile = FileReferenceService.GetFilePathFromIdOrName(fr.Id);
            FileDataInformation fileInfo = TryToReadInfoFile(movedFile);
            
            FrameworkUnitTestAssertion.Assert(fileInfo.CleanUpDate == cleanupDate, "Expected Clean Up Date to be 1 day in the future.");
            // Both files are removed with File.Delete, bypassing DeleteFile, so the later read by
            // fr.Id can succeed only if ReWriteTempFile puts the bytes back at that path.
            // File.Delete does not throw for a missing file.
            File.Delete(movedFile);
            File.Delete(movedFile + ".info");
            // ReWriteTempFile takes the full path and bytes, with no Id or user context.
            FileReferenceService.Instance.ReWriteTempFile(movedFile, chunkContent);
            fileSearch = FileReferenceService.Instance.GetFileData(UserContextHolder.GetCurrent(), fr.Id ?? "");
            FrameworkUnitTestAssertion.Assert(chunkContent.Length == fileSearch.Length, "Expected created file and searched file to have same content length.");
            contents = Encoding.ASCII.GetString(fileSearch.Contents);
            FrameworkUnitTestAssertion.Assert("test" == contents, "Expected created file and searched file to have same contents.");
            // The rewritten file is then removed through the service.
            FileReferenceService.Instance.DeleteFile(UserContextHolder.GetCurrent(), fr.Id);
        }

        /// <summary>
        /// Sets FilePath to a fixed absolute Windows path ending in .info, under a date-named
        /// folder, and calls BeforeWrite. The test contains no assertion and creates or deletes no
        /// file itself.
        /// </summary>
        public void TestFileDataWithReferencePathBeforeWrite()
        {
            FileDataWithReferencePath fileData = new FileDataWithReferencePath();
            fileData.FilePath = @"C:\Program Files\Decisions\FileStorage\04-02-2019\8da4eeb8-6ac8-4b41-ae23-cef2c8b98339_california_housing_train.csv.info";
            // If no exceptions were thrown, test pass 
            fileData.BeforeWrite();
        }
        #region Private Helper Methods
        /// <summary>
        /// Retries ReadFileDataInfo on the given data-file path for up to ten seconds, sleeping one
        /// second after each exception. It returns the first non-null result, or null on timeout. A
        /// null returned without an exception is retried at once, without a sleep. The stopwatch is
        /// left running because the method returns right after the loop.
        /// </summary>
        private FileDataInformation TryToReadInfoFile(string filePath)
        {
            FileDataInformation fileInfo = null;

            Stopwatch stopWatch = new Stopwatch();
            stopWatch.Start();
            while (stopWatch.ElapsedMilliseconds < 10000 && fileInfo == null)
            {
                try
                {
                    fileInfo = FileReferenceService.ReadFileDataInfo(filePath);
                }
                catch (Exception)
                {
                    Thread.Sleep(1000);
                }
            }

            return fileInfo;
        }

        /// <summary>
        /// This method just makes sure the info file gets created, reads it and then deletes it
        /// It also deletes the associated file and verify it gets deleted
        /// </summary>
        /// <param name="fr"></param>
        private void VerifyInfoFileAndCleanup(FileReference fr)
        {
            // The same composite key fetches the FileData, whose Id drives the delete below, and
            // the path on disk. The .info file is expected beside it as path + ".info"; for
            // example, dir\abc_test.txt gives dir\abc_test.txt.info.
            FileData fileSearch = FileReferenceService.Instance.GetFileData(UserContextHolder.GetCurrent(), fr.Id + "_" + fr.FileName);
            FileDataWithReferencePath fdwrp = FileReferenceService.Instance.GetFileDataWithPath(UserContextHolder.GetCurrent(), fr.Id + "_" + fr.FileName);

            string infoFilePath = fdwrp.FilePath + ".info";

            Stopwatch stopWatch = new Stopwatch();
            stopWatch.Start();
            // Waits up to ten seconds in one-second steps for the .info file to appear, then
            // checks once more, so a slow writer gets time but a file that never appears still
            // fails.
            while (stopWatch.ElapsedMilliseconds < 10000 && !File.Exists(infoFilePath))
            {
                Thread.Sleep(1000);
            }

            FrameworkUnitTestAssertion.Assert(File.Exists(infoFilePath), "Expected a .info file to be created in the same directory as the file.");
            
            // Cleanup and Verify that the file gets deleted with the info file.
            FileReferenceService.Instance.DeleteFile(UserContextHolder.GetCurrent(), fileSearch.Id);
            // Restart zeroes the stopwatch, so the deletion wait gets its own full ten seconds.
            // Only the data file's disappearance is awaited; the .info check after it expects that
            // file to be gone by then too.
            stopWatch.Restart();
            while (stopWatch.ElapsedMilliseconds < 10000 && File.Exists(fdwrp.FilePath))
            {
                Thread.Sleep(1000);
            }

            FrameworkUnitTestAssertion.Assert(!File.Exists(fdwrp.FilePath), "Expected the file to be deleted.");
            FrameworkUnitTestAssertion.Assert(!File.Exists(infoFilePath), "Expected the .info file to be deleted.");
        }
        #endregion
    }
}
