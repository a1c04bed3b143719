/*
 * Exercises the FileUtilities and ZipUtilities helpers against real files under the system temp
 * folder. Init, the setup method, builds a scratch folder Temp1234Dir holding test.txt with one
 * line of text and an empty test2.txt, and records their paths in fields that the tests read;
 * TearDown deletes that folder recursively. Each test wraps its call in try/catch: success cases
 * turn any exception into a failed assertion, while empty-path and out-of-range cases check that
 * the caught exception's message contains an expected phrase. Several tests rely on test.txt and
 * test2.txt having different contents. Files and folders made outside the scratch folder, such as
 * Temp1234Dir2 and temp zip files, are removed by the tests that create them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using TorveNor;

using TorveNor.Utilities.FrameworkUnitTests;
using TorveNor.Utilities;
using TorveNor.Data.ORMapper;

namespace JaltaTec.UnitTests.Tests.Utilities
{
    public class FileUtilitiesTest : IUnitTest
    {

        /// <summary>
        /// Full path of test.txt inside the scratch folder, set by Init and read by most tests.
        /// </summary>
        private string filePath;
        /// <summary>
        /// Full path of the scratch folder Temp1234Dir as given by DirectoryInfo.FullName, with no
        /// trailing separator, so child names are appended with a leading separator.
        /// </summary>
        private string directoryPath;
        /// <summary>
        /// The system temp folder as returned by GetTempPath, which ends with a separator;
        /// CreateZip and the DeleteIfFileExists test build their folders from it.
        /// </summary>
        private string directory;
        [UnitTestSetupMethod]
        public void Init()
        {
            string tempDirectoryPath = Path.GetTempPath();
            directory = tempDirectoryPath;
            // The folder is created only when missing, so one left over from an earlier run is
            // reused rather than causing an error.
            DirectoryInfo d = new DirectoryInfo(tempDirectoryPath + string.Format("{0}Temp1234Dir", Path.DirectorySeparatorChar));
            if (!d.Exists)
                d.Create();
            // FileMode.Create truncates any existing file, so after Init test2.txt is empty and
            // test.txt holds only the line appended below.
            FileStream fStream = new FileStream(d.FullName + string.Format("{0}test.txt", Path.DirectorySeparatorChar), FileMode.Create);
            fStream.Close();
            // test2File already starts with a separator, so it is appended to FullName directly.
            fStream = new FileStream(d.FullName + test2File, FileMode.Create);
            fStream.Close();
            // FullName has no trailing separator, so the file name is added with one, e.g.
            // ".../Temp1234Dir" plus "/test.txt".
            filePath = d.FullName + string.Format("{0}test.txt", Path.DirectorySeparatorChar);
            directoryPath = d.FullName;

            // Append mode on the freshly truncated file leaves test.txt with exactly one line; the
            // tests that compare test.txt with the empty test2.txt depend on this difference.
            TextWriter tw = new StreamWriter(filePath, true);
            tw.WriteLine("This is a sample test file created to test the file related operation.");
            tw.Close();
        }
        [UnitTestTeardownMethod]
        public void TearDown()
        {
            // The recursive delete removes everything tests create beneath the scratch folder,
            // including Temp2, My directory, ZipDir, UnZipDir and Comparable.txt.
            DirectoryInfo d = new DirectoryInfo(directoryPath);
            d.Delete(true);
        }

        #region BackupFile
        /// <summary>
        /// Being static, this is initialized before any instance exists, so Init can use it
        /// although it is declared further down; the leading separator lets it be concatenated
        /// straight onto a folder path.
        /// </summary>
        private static readonly string test2File = string.Format("{0}test2.txt", Path.DirectorySeparatorChar);

        /// <summary>
        /// Backs up test.txt and expects the original to remain alongside a copy with ".1" before
        /// the extension, e.g. test.txt beside test.1.txt in the same folder.
        /// </summary>
        public void TestBackupFileForValidFilePath()
        {
            try
            {
                FileInfo fileInfo = new FileInfo(filePath);
                FileUtilities.BackupFile(fileInfo);
                FrameworkUnitTestAssertion.Assert(File.Exists(filePath)
                        && File.Exists(directoryPath + string.Format("{0}test.1.txt", Path.DirectorySeparatorChar)),
                        "Fail. Expected filepath : {0} and/or filepath : {1} doesnot exist", filePath,
                        (directoryPath + string.Format("{0}test.1.txt", Path.DirectorySeparatorChar)));
            }
            catch (Exception e)
            {
                FrameworkUnitTestAssertion.Assert(false, "Fail. {0}", e.Message);
            }
        }

        #endregion

        #region LoadFile
        /// <summary>
        /// Loads the whole of test.txt; the result should not be empty because Init wrote a line
        /// into it.
        /// </summary>
        public void TestLoadFileForValidFilePath()
        {
            try
            {
                byte[] fileBytes = FileUtilities.LoadFile(filePath);
                FrameworkUnitTestAssertion.AssertNotEmpty(fileBytes, "Fail. Unable to load file from file path {0}",
                        filePath);
            }
            catch (Exception e)
            {
                FrameworkUnitTestAssertion.Assert(false, "Fail. {0}", e.Message);
            }
        }

        /// <summary>
        /// An empty path is expected to raise an exception; the assertion sits in the catch block
        /// and matches the message by substring.
        /// </summary>
        public void TestLoadFileForInvalidFilePath()
        {
            try
            {
                byte[] fileBytes = FileUtilities.LoadFile("");
            }
            catch (Exception e)
            {
                FrameworkUnitTestAssertion.Assert(e.Message.Contains("Empty path name is not legal"),
                        "Fail. Excepted exception should be 'Empty path name is not legal', Recevied {0}",
                        e.Message.ToString());
            }
        }

        /// <summary>
        /// Reads from offset 0 with length 10; the sample line is much longer than 10 bytes, so
        /// exactly 10 bytes are expected back.
        /// </summary>
        public void TestLoadFileForValidFilePathValidStartPositionAndValidLength()
        {
            try
            {
                byte[] fileBytes = FileUtilities.LoadFile(filePath, 0, 10);
                FrameworkUnitTestAssertion.Assert((fileBytes.Length == 10), "Fail. Expected fileBytes.Length is 10 , Received {0}", fileBytes.Length);
            }
            catch (Exception e)
            {
                FrameworkUnitTestAssertion.Assert(false, "Fail. {0}", e.Message);
            }
        }

        /// <summary>
        /// Zero length at offset 0 should return an empty array rather than throw.
        /// </summary>
        public void TestLoadFileForValidFilePathZeroPositionZeroLength()
        {
            try
            {
                byte[] fileBytes = FileUtilities.LoadFile(filePath, 0, 0);
                FrameworkUnitTestAssertion.Assert((fileBytes.Length == 0), "Fail. Expected fileBytes.length is 0, Received {0}", fileBytes.Length);
            }
            catch (Exception e)
            {
                FrameworkUnitTestAssertion.Assert(false, "Fail. {0}", e.Message);
            }
        }

        /// <summary>
        /// Offset 1000 lies past the end of the one-line file, so even with length 0 an
        /// out-of-bounds exception is expected, matched on the start of its message.
        /// </summary>
        public void TestLoadFileForValidFilePathInvalidPositionValidLength()
        {
            try
            {
                byte[] fileBytes = FileUtilities.LoadFile(filePath, 1000, 0);
            }
            catch (Exception e)
            {
                FrameworkUnitTestAssertion.Assert(e.Message.Contains("Offset and length were out of bounds for the array"),
                        "Fail. Excepted exception should be 'Offset and length were out of bounds for the array or count is greater than the number of elements from index to the end of the source collection', Recevied {0}",
                        e.Message);
            }
        }

        /// <summary>
        /// Offset 0 is valid but length 1000 exceeds the file size; the test expects a non-empty
        /// result here, not an exception.
        /// </summary>
        public void TestLoadFileForValidFilePathValidPositionInvalidLength()
        {
            try
            {
                byte[] fileBytes = FileUtilities.LoadFile(filePath, 0, 1000);
                FrameworkUnitTestAssertion.AssertNotEmpty(fileBytes, "Fail. File with path {0} is empty Received {1} ", filePath,
                            fileBytes);
            }
            catch (Exception e)
            {
                FrameworkUnitTestAssertion.Assert(false, "Fail. {0}", e.Message);
            }
        }

        /// <summary>
        /// Both offset and length exceed the file size; the full out-of-bounds message is expected.
        /// </summary>
        public void TestLoadFileForValidFilePathInvalidPositionInvalidLength()
        {
            try
            {
                byte[] fileBytes = FileUtilities.LoadFile(filePath, 1000, 1000);
            }
            catch (Exception e)
            {
                FrameworkUnitTestAssertion.Assert(
                    e.Message.Contains("Offset and length were out of bounds for the array or count is greater than the number of elements from index to the end of the source collection"),
                        "Fail. Expectd exception should be 'Received Offset and length were out of bounds for the array or count is greater than the number of elements from index to the end of the source collection' Received {0}",
                        e.Message);
            }
        }

        #endregion

        #region WriteFile
        /// <summary>
        /// Writes the ASCII bytes of "TempDataForTesting", 18 bytes, into test2.txt, then reads
        /// back the first 10 bytes to confirm the data reached disk.
        /// </summary>
        public void TestWriteFileForValidPathValidBuffer()
        {
            // Declared outside the try so the catch can report it; this local hides the field of
            // the same name, so in this method filePath means test2.txt.
            string filePath = null;
            byte[] byteArray = null;
            try
            {
                filePath = directoryPath + test2File;
                FileInfo fileInfo = new FileInfo(filePath);
                byteArray = UTF8Encoding.ASCII.GetBytes("TempDataForTesting");
                FileUtilities.WriteFile(fileInfo, byteArray);
                byte[] fileBytes = FileUtilities.LoadFile(filePath, 0, 10);
                FrameworkUnitTestAssertion.AssertNotEmpty(fileBytes, "Fail. File {0} is empty", filePath);
            }
            catch (Exception e)
            {
                FrameworkUnitTestAssertion.Assert(false, "Fail. Unable to create a file with path {0} due to {1}",
                                                   filePath, e.Message);
            }
        }

        /// <summary>
        /// A null buffer is expected to raise an exception whose message contains "Value cannot be
        /// null", the opening text of an ArgumentNullException message.
        /// </summary>
        public void TestWriteFileForValidPathNullBuffer()
        {
            try
            {
                string filePath = directoryPath + test2File;
                FileInfo fileInfo = new FileInfo(filePath);
                FileUtilities.WriteFile(fileInfo, null);
            }
            catch (Exception e)
            {
                FrameworkUnitTestAssertion.Assert(e.Message.Contains("Value cannot be null"),
                        "Fail. Expected exception is 'Value cannot be null' Received {0}", e.Message);
            }
        }

        #endregion

        #region ResetReadOnlyAttribute
        /// <summary>
        /// Marks both test.txt and test2.txt read-only, calls ResetReadOnlyAttribute on the scratch
        /// folder with false, then reads the flags back through the same FileInfo objects.
        /// </summary>
        public void TestResetReadOnlyAttributeForValidPath()
        {
            try
            {
                string filePath2 = directoryPath + test2File;
                FileInfo fileInfo = new FileInfo(filePath);
                fileInfo.IsReadOnly = true;
                FileInfo file2Info = new FileInfo(filePath2);
                file2Info.IsReadOnly = true;
                FileUtilities.ResetReadOnlyAttribute(directoryPath, false);
                FrameworkUnitTestAssertion.Assert(
                        ((fileInfo.IsReadOnly == false) || (file2Info.IsReadOnly == false)),
                        "Fail. Expectd files with path {0} and {1} must have readonly property as true", filePath,
                        filePath2);
            }
            catch (Exception e)
            {
                FrameworkUnitTestAssertion.Assert(false, "Fail. {0}", e.Message);
            }
        }

        /// <summary>
        /// An empty folder path is expected to produce the message returned by
        /// GetExceptionMessageForEmptyPath.
        /// </summary>
        public void TestResetReadOnlyAttributeForInvalidPath()
        {
            try
            {
                FileUtilities.ResetReadOnlyAttribute("", false);
            }
            catch (Exception e)
            {
                FrameworkUnitTestAssertion.Assert(e.Message.Contains(GetExceptionMessageForEmptyPath()),
                        String.Format("Fail. Expectd exception should be '{0}' Received {1}", 
                                              GetExceptionMessageForEmptyPath(), 0),
                        e.Message);
            }
        }

        /// <summary>
        /// Passes the path of test.txt, a file rather than a folder, and expects a message saying
        /// the directory doesn't exist.
        /// </summary>
        public void TestResetReadOnlyAttributeForInvalidDirPath()
        {
            try
            {
                FileUtilities.ResetReadOnlyAttribute(filePath, false);
            }
            catch (Exception e)
            {
                FrameworkUnitTestAssertion.Assert(e.Message.Contains("directory doesn't exist"),
                        "Fail. Expectd exception should be 'directory doesn't exist' Received {0}",
                        e.Message);
            }
        }

        #endregion

        #region IsTrusted
        public void TestIsTrustedValidDirPath()
        {
            FrameworkUnitTestAssertion.AssertTestMissing("IsTrusted can be tested only in FIPsMode");
        }

        public void TestIsTrustedEmptyDirPath()
        {
            FrameworkUnitTestAssertion.AssertTestMissing("IsTrusted can be tested only in FIPsMode");
        }
        #endregion

        #region DirectoryCopy
        /// <summary>
        /// Copies the scratch folder into its own child Temp2 with a third argument of false and
        /// checks only that the destination folder exists afterwards.
        /// </summary>
        public void TestDirectoryCopyForValidDir1ValidDir2()
        {
            try
            {
                string temp1Path = string.Format("{0}Temp2", Path.DirectorySeparatorChar);
                FileUtilities.DirectoryCopy(directoryPath, directoryPath + temp1Path, false);
                DirectoryInfo directory = new DirectoryInfo(directoryPath + temp1Path);
                FrameworkUnitTestAssertion.Assert((directory.Exists),
                        "Fail. Dirictory does not exist.The expected dirictory {0} doesnot exist",
                        directoryPath + temp1Path);
            }
            catch (Exception e)
            {
                FrameworkUnitTestAssertion.Assert(false, "Fail. {0}", e.Message);
            }
        }

        /// <summary>
        /// An empty source path is expected to produce the empty-path message.
        /// </summary>
        public void TestDirectoryCopyForInvalidDir1ValidDir2()
        {
            try
            {
                string temp1Path = string.Format("{0}Temp2", Path.DirectorySeparatorChar);
                FileUtilities.DirectoryCopy("", directoryPath + temp1Path, false);
            }
            catch (Exception e)
            {
                FrameworkUnitTestAssertion.Assert(e.Message.Contains(GetExceptionMessageForEmptyPath()),
                        String.Format("Fail. Expectd exception should be '{0}' Received {1}", 
                                               GetExceptionMessageForEmptyPath(), 0),
                        e.Message);
            }
        }

        /// <summary>
        /// An empty destination is expected to produce different text from the empty-source case.
        /// </summary>
        public void TestDirectoryCopyForValidDir1InvalidDir2()
        {
            try
            {
                FileUtilities.DirectoryCopy(directoryPath, "", false);
            }
            catch (Exception e)
            {
                FrameworkUnitTestAssertion.Assert(
                        e.Message.Contains("Path cannot be the empty string or all whitespace"),
                        "Fail. Expectd exception should be 'Path cannot be the empty string or all whitespace' Received {0}",
                        e.Message);
            }
        }
        #endregion

        #region DirectoryDelete

        /// <summary>
        /// Creates Temp2 itself, removes it through DirectoryDelete with true, then asserts that
        /// Exists is false.
        /// </summary>
        public void TestDirectoryDeleteForValidDirPath()
        {
            try
            {
                string temp1Path = string.Format("{0}Temp2", Path.DirectorySeparatorChar);
                // This local hides the field named directory, so inside this method it refers to
                // Temp2.
                string directory = directoryPath + temp1Path;
                DirectoryInfo directoryInfo = new DirectoryInfo(directory);
                directoryInfo.Create();
                FileUtilities.DirectoryDelete(directory, true);
                FrameworkUnitTestAssertion.Assert((directoryInfo.Exists == false),
                        "Fail. Dirictory should not exist.The expected dirictory {0} should not exist. Received DirictoryExist value is: {1}",
                        directory, directoryInfo.Exists);
            }
            catch (Exception e)
            {
                FrameworkUnitTestAssertion.Assert(false, "Fail. {0}", e.Message);
            }
        }

        /// <summary>
        /// An empty path is expected to report that the directory doesn't exist rather than give
        /// the empty-path message.
        /// </summary>
        public void TestDirectoryDeleteForInvalidDirPath()
        {
            try
            {
                FileUtilities.DirectoryDelete("", true);
            }
            catch (Exception e)
            {
                FrameworkUnitTestAssertion.Assert(e.Message.Contains("directory doesn't exist"),
                        "Fail. Expectd exception should be 'directory doesn't exist' Received {0}",
                        e.Message);
            }
        }

        #endregion

        #region ShortPathName
        public void TestShortPathNameForValidFilePath()
        {
            FrameworkUnitTestAssertion.AssertTestMissing("ShortPathName test is not available");
        }

        public void TestShortPathNameForEmptyFilePath()
        {
            FrameworkUnitTestAssertion.AssertTestMissing("TestShortPathNameForEmptyFilePath test is not available");
        }

        #endregion

        #region LongPathName
        public void TestLongPathNameForValidFilePath()
        {
            FrameworkUnitTestAssertion.AssertTestMissing("TestLongPathNameForValidFilePath test is not available");
        }

        public void TestLongPathNameForEmptyFilePath()
        {
            FrameworkUnitTestAssertion.AssertTestMissing("TestLongPathNameForEmptyFilePath test is not available");
        }
        #endregion

        #region AreFilesTheSame
        /// <summary>
        /// Copies test.txt to Comparable.txt in the same folder so both hold identical bytes and
        /// expects true; CopyTo without overwrite throws if Comparable.txt already exists, and the
        /// catch turns that into a failure.
        /// </summary>
        public void TestAreFilesTheSameValidPath1ValidPath2()
        {
            try
            {
                string newFilePath = directoryPath + string.Format("{0}Comparable.txt", Path.DirectorySeparatorChar);
                FileInfo fileInfo = new FileInfo(filePath);
                fileInfo.CopyTo(newFilePath);
                bool areSame = FileUtilities.AreFilesTheSame(filePath, newFilePath, false);
                FrameworkUnitTestAssertion.Assert((areSame == true),
                        "Fail. File with path {0} and {1} are not same expected value of 'areSame' is True. Received : {2}",
                        filePath, newFilePath, areSame);
            }
            catch (Exception e)
            {
                FrameworkUnitTestAssertion.Assert(false, "Fail. {0}", e.Message);
            }
        }

        /// <summary>
        /// An empty second path is expected to produce the empty-path message.
        /// </summary>
        public void TestAreFilesTheSameValidPath1EmptyPath2()
        {
            try
            {
                FileUtilities.AreFilesTheSame(filePath, "", false);
            }
            catch (Exception e)
            {
                FrameworkUnitTestAssertion.Assert(e.Message.Contains(GetExceptionMessageForEmptyPath()),
                        String.Format("Fail. Expectd exception should be '{0}' Received {1}",
                                               GetExceptionMessageForEmptyPath(), 0), e.Message);
            }
        }

        /// <summary>
        /// An empty first path is expected to produce the same empty-path message.
        /// </summary>
        public void TestAreFilesTheSameEmptyPath1ValidPath2()
        {
            try
            {
                FileUtilities.AreFilesTheSame("", filePath, false);
            }
            catch (Exception e)
            {
                FrameworkUnitTestAssertion.Assert(e.Message.Contains(GetExceptionMessageForEmptyPath()),
                        String.Format("Fail. Expectd exception should be '{0}' Received {1}",
                                               GetExceptionMessageForEmptyPath(), 0), e.Message);
            }
        }

        /// <summary>
        /// test.txt holds a line while Init left test2.txt empty, so the two files are expected to
        /// differ.
        /// </summary>
        public void TestAreFilesTheSameValidPath1ValidPath2DifferentFiles()
        {
            try
            {
                string newFilePath = directoryPath + test2File;
                bool areSame = FileUtilities.AreFilesTheSame(filePath, newFilePath, false);
                FrameworkUnitTestAssertion.Assert((areSame == false),
                        "Fail. file with path {0} and path {1} are same. Expected value of 'areSame' is false. Received : {2}",
                        filePath, newFilePath, areSame);
            }
            catch (Exception e)
            {
                FrameworkUnitTestAssertion.Assert(false, "Fail. {0}", e.Message);
            }
        }
        #endregion

        #region CompareByteArrays
        /// <summary>
        /// Loads test.txt twice into two separate arrays with equal content and expects the
        /// comparison to report them the same.
        /// </summary>
        public void TestCompareByteArraysForValidArray1ValidArray2SameFiles()
        {
            try
            {
                byte[] bytes1 = FileUtilities.LoadFile(filePath);
                byte[] bytes2 = FileUtilities.LoadFile(filePath);
                bool areSame = FileUtilities.CompareByteArrays(bytes1, bytes2);
                FrameworkUnitTestAssertion.Assert((areSame == true),
                        "Fail. Byte Arrays of file with path {0} and {1} are different. Expected value of 'areSame' is true. Received : {2}",
                        filePath, filePath, areSame);
            }
            catch (Exception e)
            {
                FrameworkUnitTestAssertion.Assert(false, "Fail. {0}", e.Message);
            }
        }

        /// <summary>
        /// test.txt yields the sample line while test2.txt, emptied by Init, yields no bytes, so
        /// the lengths differ and false is expected.
        /// </summary>
        public void TestCompareByteArraysForValidArray1ValidArray2DifferentFiles()
        {
            try
            {
                byte[] bytes1 = FileUtilities.LoadFile(filePath);
                byte[] bytes2 = FileUtilities.LoadFile(directoryPath + test2File);
                bool areSame = FileUtilities.CompareByteArrays(bytes1, bytes2);
                FrameworkUnitTestAssertion.Assert((areSame == false),
                        "Fail. Byte Arrays of file with path {0} and {1} are Same. Expected value of 'areSame' is false. Received : {2}",
                        filePath, (directoryPath + test2File), areSame);
            }
            catch (Exception e)
            {
                FrameworkUnitTestAssertion.Assert(false, "Fail. {0}", e.Message);
            }
        }
        #endregion

        #region DeleteIfFileExists
        /// <summary>
        /// Works in a sibling folder Temp1234Dir2 directly under the temp folder, outside the
        /// scratch folder, so TearDown would not remove it and the test cleans up itself.
        /// </summary>
        public void TestDeleteIfFileExistsForValidFilePath()
        {
            try
            {
                DirectoryInfo d = new DirectoryInfo(directory + string.Format("{0}Temp1234Dir2", Path.DirectorySeparatorChar));
                if (!d.Exists)
                    d.Create();
                string localFilePath = d.FullName + string.Format("{0}test.txt", Path.DirectorySeparatorChar);
                FileStream fStream = new FileStream(d.FullName + string.Format("{0}test.txt", Path.DirectorySeparatorChar), FileMode.Create);
                fStream.Close();
                FileUtilities.DeleteIfFileExists(localFilePath);
                FrameworkUnitTestAssertion.Assert((File.Exists(localFilePath) == false),
                        "Unable to delete existing file with path {0}. Expected value of 'File.Exists(filePath)' is false, Received {1}",
                        localFilePath, File.Exists(localFilePath));
                // A non-recursive Delete needs an empty folder, which holds once the file is gone;
                // any IOException lands in the catch as a failure.
                d.Delete();
            }
            catch (Exception e)
            {
                FrameworkUnitTestAssertion.Assert(false, "Fail. {0}", e.Message);
            }
        }
        #endregion

        #region CheckExistsAndCreateDir
        /// <summary>
        /// Uses a folder name containing a space, then checks its existence through a fresh
        /// DirectoryInfo after the call.
        /// </summary>
        public void TestCheckExistsAndCreateDirForValidDirectoryPath()
        {
            try
            {
                FileUtilities.CheckExistsAndCreateDir(directoryPath + string.Format("{0}My directory", Path.DirectorySeparatorChar));
                DirectoryInfo result = new DirectoryInfo(directoryPath + string.Format("{0}My directory", Path.DirectorySeparatorChar));
                FrameworkUnitTestAssertion.Assert((result.Exists == true),
                        "Unable to Validate Existing dirictory and/or creating Directory for valid Path {0}. Expected value of 'dirictoryInfo.Exist' is true. Received : {1}.",
                        (directoryPath + string.Format("{0}My directory", Path.DirectorySeparatorChar)), result.Exists);
            }
            catch (Exception e)
            {
                FrameworkUnitTestAssertion.Assert(false, "Fail. {0}", e.Message);
            }
        }

        /// <summary>
        /// An empty path is expected to produce the whitespace-path message, not the empty-path
        /// one.
        /// </summary>
        public void TestCheckExistsAndCreateDirForInvalidDirectoryPath()
        {
            try
            {
                FileUtilities.CheckExistsAndCreateDir("");
            }
            catch (Exception e)
            {
                FrameworkUnitTestAssertion.Assert(
                    e.Message.Contains("Path cannot be the empty string or all whitespace"),
                    "Fail. Expectd exception should be 'Path cannot be the empty string or all whitespace' Received {0}",
                    e.Message);
            }
        }
        #endregion

        #region UnzipFile
        /// <summary>
        /// CreateZip fills ZipDir and zips it into a temp file. This test zips ZipDir into that
        /// same file again, keeps the original bytes of FileToZip.txt, unzips into UnZipDir and
        /// compares only the lengths, e.g. 100 lines "0" to "99" give 290 bytes with "\n" line ends
        /// or 390 with "\r\n".
        /// </summary>
        public void TestUnzipFile()
        {
            FileInfo zipFileInfo = null;
            try
            {
                zipFileInfo = CreateZip();
                string zipDir = directory + string.Format("Temp1234Dir{0}ZipDir", Path.DirectorySeparatorChar);
                string unzipDir = directory + string.Format("Temp1234Dir{0}UnZipDir", Path.DirectorySeparatorChar);
                DirectoryInfo unzipDirectoryInfo = new DirectoryInfo(unzipDir);
                if (!unzipDirectoryInfo.Exists)
                    unzipDirectoryInfo.Create();
                DirectoryInfo zipDirectoryInfo = new DirectoryInfo(zipDir);
                ZipUtilities.ZipDirectory(zipFileInfo, zipDirectoryInfo);
                byte[] zippedBytes = File.ReadAllBytes(zipDir + string.Format("{0}FileToZip.txt", Path.DirectorySeparatorChar));
                ZipUtilities.UnzipFile(zipFileInfo, unzipDirectoryInfo);
                byte[] unzippedBytes = File.ReadAllBytes(unzipDir + string.Format("{0}FileToZip.txt", Path.DirectorySeparatorChar));
                FrameworkUnitTestAssertion.Assert(zippedBytes.Length == unzippedBytes.Length, "Fails. File length before zip and after unzip are different. Expected: {0}, received {1}", zippedBytes.Length, unzippedBytes.Length);
            }
            catch (Exception e)
            {
                FrameworkUnitTestAssertion.Assert(false, "Fails. Exception {0}", e);
            }
            // The zip file comes from GetTempFileName and lies outside the scratch folder, so
            // TearDown would not remove it and the test deletes it here.
            if (zipFileInfo != null && zipFileInfo.Exists)
                zipFileInfo.Delete();
        }
        #endregion

        #region Zip
        /// <summary>
        /// The temp file starts with zero bytes, so non-empty content shows that ZipDirectory wrote
        /// an archive into it.
        /// </summary>
        public void TestZipFile()
        {
            FileInfo zipFileInfo = null;
            try
            {
                zipFileInfo = CreateZip();
                byte[] zippedBytes = File.ReadAllBytes(zipFileInfo.FullName);
                FrameworkUnitTestAssertion.AssertNotEmpty(zippedBytes, "Fail. Unable to create zip.");
            }
            catch (Exception e)
            {
                FrameworkUnitTestAssertion.Assert(false, "Fails. Exception {0}", e);
            }
            if (zipFileInfo != null && zipFileInfo.Exists)
                zipFileInfo.Delete();
        }
        #endregion

        #region Private Functions
        /// <summary>
        /// Ensures ZipDir exists under the scratch folder, writes FileToZip.txt into it and zips
        /// the folder into a new temp file whose FileInfo is returned; the caller must delete that
        /// file.
        /// </summary>
        private FileInfo CreateZip()
        {
            string zipDir = directory + string.Format("Temp1234Dir{0}ZipDir", Path.DirectorySeparatorChar);
            DirectoryInfo zipDirectoryInfo = new DirectoryInfo(zipDir);
            if (!zipDirectoryInfo.Exists)
                zipDirectoryInfo.Create();
            // GetTempFileName creates a zero-byte file with a unique name and returns its path, so
            // the zip target already exists before ZipDirectory runs.
            string tempFile = Path.GetTempFileName();
            FileInfo zipFileInfo = new FileInfo(tempFile);
            string fileToZipPath = zipDir + Path.DirectorySeparatorChar + "FileToZip.txt";
            // FileMode.Create truncates a leftover file from an earlier test, so the append writer
            // below starts from empty.
            FileStream fStream = new FileStream(fileToZipPath, FileMode.Create);
            fStream.Close();
            TextWriter tw = new StreamWriter(fileToZipPath, true);
            // Writes the numbers 0 to 99, one per line: 10 one-digit lines and 90 two-digit lines.
            for (int index = 0; index < 100; index++)
                tw.WriteLine(index.ToString());
            tw.Close();
            ZipUtilities.ZipDirectory(zipFileInfo, zipDirectoryInfo);
            return zipFileInfo;
        }
        #endregion

        /// <summary>
        /// Expected substring for empty-path exceptions, in the ArgumentException form of message
        /// followed by the parameter name in parentheses; tests match it with Contains, so the text
        /// must match exactly.
        /// </summary>
        private string GetExceptionMessageForEmptyPath()
        { 
            return "The path is empty. (Parameter 'path')";
        }

    }
}
