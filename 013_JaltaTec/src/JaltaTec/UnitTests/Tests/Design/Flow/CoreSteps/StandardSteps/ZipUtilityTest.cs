/*
 * Builds a text file of the numbers 0 to 999 in the temp folder, zips it through ZipUtilities in
 * three ways and checks that each archive is smaller than the raw bytes it holds. The create and
 * add tests share CreateZipFile, which writes the file and reports its raw length through an out
 * parameter; the add test then adds a second file with the same content. Any exception becomes a
 * failed assertion, and finally blocks remove the temp text files. A last test starts a stored
 * flow and checks that it unzipped two named files into a fixed directory, which it clears before
 * and after.
 */
using TorveNor.ServiceLayer;
using TorveNor.Utilities.FrameworkUnitTests;
using System;
using System.Linq;
using TorveNor.ServiceLayer.Utilities;
using System.IO;
using TorveNor;
using TorveNor.Data.DataTypes;
using TorveNor.Design.Flow;

namespace JaltaTec.UnitTests.Tests.Design.Flow.CoreSteps.StandardSteps
{
    [FrameworkUnitTestCategory("Flow Steps")]
    public class ZipUtilityTest : IUnitTest
    {
        public void CreateZipFileTest()
        {
            string tempFiledirectory = string.Empty;
            string uncompressedFilePath = string.Empty;
            long unzipFileDataLength = 0;
            FileData uncompressedFileData = null;
            try
            {
                tempFiledirectory = System.IO.Path.GetTempPath();
                uncompressedFilePath = Path.Combine(tempFiledirectory, "UnCompressedFile.txt");
                // Despite the variable's name this holds the zipped result, while
                // unzipFileDataLength receives the raw length of 2890 bytes.
                uncompressedFileData = this.CreateZipFile(uncompressedFilePath, "NewZip.zip", out unzipFileDataLength);
                // Passes only if the archive is below 2890 bytes.
                FrameworkUnitTestAssertion.Assert(uncompressedFileData.Contents.Length < unzipFileDataLength, "Fail : Zip file '{0}' not properly compressed.", uncompressedFileData.FileName);
            }
            catch (Exception e)
            {
                // Only the message is kept, so a failure reports no stack trace.
                FrameworkUnitTestAssertion.AssertAlways(e.Message);
            }
            finally
            {
                if (File.Exists(uncompressedFilePath))
                    File.Delete(uncompressedFilePath);
            }
        }

        private FileData CreateZipFile(string fileName, string zipFileName, out long unzipFileDataLength)
        {
            // Creating and closing empties any file left by an earlier run, so the appending
            // writer below starts from zero bytes.
            using (FileStream fs = File.Create(fileName))
            {
               fs.Close();
            }

            TextWriter tw = new StreamWriter(fileName, true);
            // Writing 0 to 999 without separators gives 10 one-digit, 90 two-digit and 900
            // three-digit numbers: 10 + 180 + 2700 = 2890 characters, stored as 2890 bytes by the
            // writer's UTF-8 encoding.
            for (int i = 0; i < 1000; i++)
            {
                tw.Write(i.ToString());
            }

            tw.Close();
            // The FileData is named with the full temp path and holds the bytes read back after
            // the writer was closed.
            FileData uncompressedFileData = new FileData(fileName, File.ReadAllBytes(fileName));
            unzipFileDataLength = uncompressedFileData.Contents.Length;
            FileData compressedFileData = ZipUtilities.CreateZipFile(zipFileName, uncompressedFileData);
            return compressedFileData;
        }

        public void AddFileToZipTest()
        {
            string tempFiledirectory = string.Empty;
            string uncompressedFilePath = string.Empty;
            long unzipFileDataLength = 0;
            FileData compressedFileData = null;
            string textToWriteFilePath = string.Empty;
            try
            {
                tempFiledirectory = Path.GetTempPath();
                uncompressedFilePath = Path.Combine(tempFiledirectory, "UnCompressedFile.txt");
                compressedFileData = this.CreateZipFile(uncompressedFilePath, "NewZip.zip", out unzipFileDataLength);

                // create text file
                textToWriteFilePath = Path.Combine(tempFiledirectory, "NewFile.txt");
                using (FileStream fs = File.Create(textToWriteFilePath))
                {
                    fs.Close();
                }

                TextWriter tw = new StreamWriter(textToWriteFilePath, true);
                for (int i = 0; i < 1000; i++)
                {
                    tw.Write(i.ToString());
                }

                tw.Close();
                FileData fileDataToWriteInZip = new FileData(textToWriteFilePath, File.ReadAllBytes(textToWriteFilePath));
                long textFileLength = fileDataToWriteInZip.Contents.Length;
                // Both files hold 2890 bytes, so the archive with the second file added must stay
                // under 5780 bytes.
                long totalLength = textFileLength + unzipFileDataLength;

                // The existing archive's data goes in and the combined archive comes back as a new
                // FileData, whose length is compared.
                var zipresult = ZipUtilities.AddFileToZip(compressedFileData, fileDataToWriteInZip);
                var compressedFileDataAfterSingleFileWrite = zipresult.Contents.Length;
                FrameworkUnitTestAssertion.Assert((compressedFileDataAfterSingleFileWrite < totalLength), "Fail : Either file '{0}' not get properly added or previous zip file '{1}' not properly compressed.", fileDataToWriteInZip.FileName, compressedFileData.FileName);
            }
            catch (Exception e)
            {
                FrameworkUnitTestAssertion.AssertAlways(e.Message);
            }
            finally
            {
                if (File.Exists(uncompressedFilePath))
                    File.Delete(uncompressedFilePath);
                if (File.Exists(textToWriteFilePath))
                    File.Delete(textToWriteFilePath);
            }
        }

       public void ZipFileTest()
       {
           string tempFiledirectory = string.Empty;
           string uncompressedFilePath = string.Empty;
           try
           {
               tempFiledirectory = System.IO.Path.GetTempPath();
               uncompressedFilePath = Path.Combine(tempFiledirectory, "UnCompressedFile.txt");
               using (FileStream fs = File.Create(uncompressedFilePath))
               {
                   fs.Close();
               }
               TextWriter tw = new StreamWriter(uncompressedFilePath, true);
               for (int i = 0; i < 1000; i++)
               {
                   tw.Write(i.ToString());
               }
               tw.Close();
               FileData uncompressedFileData = new FileData(uncompressedFilePath, File.ReadAllBytes(uncompressedFilePath));
               long unzipFileDataLength = uncompressedFileData.Contents.Length;
               // ZipFiles takes an array, here holding the single file, and its result must again
               // be under 2890 bytes.
               var compressedFileData = ZipUtilities.ZipFiles("NewZip.zip", new FileData[] { uncompressedFileData }); 
               FrameworkUnitTestAssertion.Assert(compressedFileData.Contents.Length < unzipFileDataLength, "Fail : File not properly compressed.");
           }
           catch (Exception e)
           {
               FrameworkUnitTestAssertion.AssertAlways(e.Message);
           }
           finally
           {
               if (File.Exists(uncompressedFilePath))
                   File.Delete(uncompressedFilePath);
           }
       }

       public void UnzipFileToDirectoryTest()
       {
           string flowGuid = "ec8648b4-0f22-11e9-a390-902b34bb47a3";
            // The directory is fixed on drive C rather than the temp folder the other tests use.
            string path = Path.Combine(@"C:\temp", "Resources", "Unzip");
           string textFileLocation1 = Path.Combine(path, "TestFile1.txt");
           string textFileLocation2 = Path.Combine(path, "TestFile2.txt");

           // if directory is already present delete the directory.
           if (Directory.Exists(path))
           {
               Directory.Delete(path, true);
           }

        
        // The assertions run straight after Start returns, so they expect the files to be on disk
        // by then.
        FlowEngine.Start(flowGuid);
        try
        {
            //Check directory is created
            FrameworkUnitTestAssertion.Assert(Directory.Exists(path), "Fail : Unzip file is not exits into the directory");

            //Check files are created
            string[] files = Directory.GetFiles(path);
            // GetFiles returns paths prefixed with the directory as given, so they compare
            // directly with the Path.Combine results.
            FrameworkUnitTestAssertion.Assert(files.Contains(textFileLocation1), "Fail : Unzip file does not contain TestFile1");
            FrameworkUnitTestAssertion.Assert(files.Contains(textFileLocation2), "Fail : Unzip file does not contain TestFile2");
        }
        finally
        {
            // Clean Up Files and Directory
            if (Directory.Exists(path))
            {
                // Deletion in finally clears the directory even when an assertion fails.
                Directory.Delete(path, true);
            }
        }
       }
    }
}
