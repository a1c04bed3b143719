/*
 * Builds and unpacks gzip data for FileData values, in memory where possible and through a
 * temporary directory where the tar archiver or file reading needs real files. GZipFiles writes
 * the inputs to a temp directory and tars that directory into a gzip stream; UnGzipTarFiles turns
 * such an archive back into a FileData array. GZipFileWithoutTar and UnGzipFile handle a single
 * gzip-compressed file with no tar layer. Where a temp directory is used, it is deleted once the
 * result is in memory.
 */
using System;
using System.IO;
using System.Collections.Generic;
using TorveNor.Data.DataTypes;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.ServiceLayer;
using ICSharpCode.SharpZipLib.Core;
using ICSharpCode.SharpZipLib.GZip;
using ICSharpCode.SharpZipLib.Tar;

namespace TorveNor.Utilities.Data
{
    [ShapeImageAndColorProvider(null, "flow step images|file.svg")]
    [AutoRegisterMethodsOnClass(true, "File Management", "Compression")]
    public class GZipUtilities
    {
        public static FileData GZipFiles(string name, FileData[] filesToInclude)
        {
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentNullException("name");
            }
            if (filesToInclude == null || filesToInclude.Length == 0)
            {
                throw new ArgumentNullException("filesToInclude");
            }
            // Each input is written under its own file name, so two inputs with the same name
            // leave only the later one's bytes.
            DirectoryInfo tempDir = FileUtilities.CreateTempDirectory();
            foreach (FileData currFile in filesToInclude)
            {
                File.WriteAllBytes(GetPathInDirectory(tempDir, currFile.FileName), currFile.Contents);
            }

            using (MemoryStream memoryStream = new MemoryStream())
            {
                Stream gzoStream = new GZipOutputStream(memoryStream);
                TarArchive tarArchive = TarArchive.CreateOutputTarArchive(gzoStream);
                // Setting the root to the temp directory makes entry names relative to it.
                tarArchive.RootPath = tempDir.FullName.Replace('\\', '/');

                // The RootPath must use forward slashes and must not end with a slash,
                // otherwise the first char of each filename is cut off
                if (tarArchive.RootPath.EndsWith("/"))
                    tarArchive.RootPath = tarArchive.RootPath.Remove(tarArchive.RootPath.Length - 1);
                // The entry is the directory itself, and WriteEntry with recursion on adds every
                // file written above.
                TarEntry tarEntry = TarEntry.CreateEntryFromFile(tempDir.FullName);
                tarArchive.WriteEntry(tarEntry, true);

                // The archive and gzip stream are closed before ToArray so the tar end blocks and
                // gzip trailer reach the buffer. MemoryStream.ToArray still returns the data after
                // the stream is closed.
                tarArchive.Close();
                gzoStream.Flush();
                gzoStream.Close();
                FileData returnFile = new FileData(name, memoryStream.ToArray());
                Directory.Delete(tempDir.FullName, true);
                return returnFile;
            }
        }

        /// <summary>
        /// Returns the full path of fileName inside directory, or throws if the name resolves
        /// elsewhere. The base gets a trailing separator so that a sibling such as "/tmp/abc2"
        /// cannot pass the prefix check against "/tmp/abc". A name like "../x.txt", or a rooted
        /// name (which Path.Combine returns unchanged), resolves outside the directory and throws.
        /// </summary>
        private static string GetPathInDirectory(DirectoryInfo directory, string fileName)
        {
            string basePath = Path.GetFullPath(directory.FullName);
            if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                basePath += Path.DirectorySeparatorChar;
            }
            string fullPath = Path.GetFullPath(Path.Combine(basePath, fileName));
            if (!fullPath.StartsWith(basePath, StringComparison.Ordinal))
            {
                throw new ArgumentException($"File name does not resolve inside the target directory: {fileName}", "filesToInclude");
            }
            return fullPath;
        }

        /// <summary>
        /// Compresses one file's bytes as a plain gzip stream, with no tar layer, so the result
        /// holds a single file's data.
        /// </summary>
        public static FileData GZipFileWithoutTar(string name, FileData fileToInclude)
        {
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentNullException("name");
            }
            if (fileToInclude?.Contents == null)
            {
                throw new ArgumentNullException("fileToInclude");
            }
            using (MemoryStream originalDataStream = new MemoryStream(fileToInclude.Contents))
            {
                using (MemoryStream outputStream = new MemoryStream())
                {
                    using (Stream gzoStream = new GZipOutputStream(outputStream))
                    {
                        byte[] buffer = new byte[4096];
                        StreamUtils.Copy(originalDataStream, gzoStream, buffer);
                    }
                    // The using block has already disposed the gzip stream, which writes the
                    // trailer, so ToArray returns complete gzip data.
                    return new FileData(name, outputStream.ToArray());
                }
            }
        }

        public static FileData UnGzipFile(FileData compressedFile)
        {
            if (compressedFile == null)
            {
                throw new ArgumentNullException("compressedFile");
            }
            DirectoryInfo tempDir = FileUtilities.CreateTempDirectory();
            // The output name drops the last extension, so "report.csv.gz" is written and read
            // back as "report.csv".
            string outPath = Path.Combine(tempDir.ToString(), Path.GetFileNameWithoutExtension(compressedFile.FileName));
            byte[] data = new byte[4096];
            using (MemoryStream memoryStream = new MemoryStream(compressedFile.Contents))
            {
                using (Stream gzoStream = new GZipInputStream(memoryStream))
                {
                    using (FileStream streamWriter = File.Create(outPath))
                    {
                        StreamUtils.Copy(gzoStream, streamWriter, data);
                    }
                }
            }
            
            // The decompressed file is read back into memory before the temp directory is deleted.
            FileData returnValue = FileData.ReadFileData(outPath);
            Directory.Delete(tempDir.FullName, true);
            return returnValue;

        }

        public static FileData[] UnGzipTarFiles(FileData compressedFile)
        {
            if (compressedFile == null)
            {
                throw new ArgumentNullException("compressedFile");
            }
            DirectoryInfo tempDir = FileUtilities.CreateTempDirectory();

            using (MemoryStream memoryStream = new MemoryStream(compressedFile.Contents))
            {
                Stream gzoStream = new GZipInputStream(memoryStream);
                TarArchive tarArchive = TarArchive.CreateInputTarArchive(gzoStream);
                tarArchive.ExtractContents(tempDir.FullName);
                tarArchive.Close();
                gzoStream.Close();
                memoryStream.Close();
            }
            // GetFiles lists only the top level of the directory, so files the archive placed in
            // subdirectories are not returned. An archive with no top-level files gives an empty
            // array.
            FileInfo[] files = tempDir.GetFiles();
            List<FileData> zippedFiles = new List<FileData>();
            foreach (FileInfo extractedFile in files)
            {
                FileData extractedFileData = FileData.ReadFileData(extractedFile.FullName);
                zippedFiles.Add(extractedFileData);
            }
            Directory.Delete(tempDir.FullName, true);
            return zippedFiles.ToArray();
        }
    }
}
