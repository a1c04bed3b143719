/*
 * Collects zip helpers for flow steps and code: building archives from a directory tree or from
 * in-memory FileData, appending files to an existing archive, and extracting archives into
 * FileData arrays or onto disk. Writing goes through SharpZipLib's ZipOutputStream with Zip64
 * turned off, except in ZipFilesFramework, which uses System.IO.Compression. Every extraction path
 * reads each entry in 2048-byte chunks until Read returns 0 and wraps any failure in a translated
 * exception that keeps the original as its inner exception. Extraction to disk funnels through
 * UnzipStream, which resolves each entry with GetExtractionPath so nothing lands outside the
 * target folder.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.IO.Compression;
using System.Linq;
using TorveNor.Data.DataTypes;
using TorveNor.Design.Flow;
using TorveNor.Utilities;
using ICSharpCode.SharpZipLib.Zip;

namespace TorveNor
{
    [Design.Flow.StepImplementations.ShapeImageAndColorProvider(null, "flow step images|file.svg")]
    [EmbeddedElement]
    [AutoRegisterMethodsOnClass(true, "Integration", "File", "Zip")]
    public class ZipUtilities
    {
        [ExcludeMethodOnAutoRegister]
        static public void ZipDirectory(System.IO.FileInfo zipFileInfo, System.IO.DirectoryInfo directory)
        {            
            // Passing null as the exclusion list puts every file in the tree into the archive.
            ZipDirectoryExcludingExtensions(zipFileInfo, directory, null);
        }

		[ExcludeMethodOnAutoRegister]
        static public void ZipDirectoryExcludingExtensions(System.IO.FileInfo zipFileInfo, System.IO.DirectoryInfo directory, string[] excludeExtensions)
        {
            FileInfo newZipFile = zipFileInfo;

            FileStream fileStreamOut = null;
            ZipOutputStream zipOutStream = null;
            try
            {
                fileStreamOut = File.Create(newZipFile.FullName);
                zipOutStream = new ZipOutputStream(fileStreamOut);                
                zipOutStream.UseZip64 = UseZip64.Off;
                // Used as a queue: items are taken from index 0 and children are appended at the
                // end, so the tree is walked breadth-first. Only files produce entries, so empty
                // folders leave nothing in the archive.
                ArrayList filesOrDirectories = new ArrayList();
                filesOrDirectories.Add(directory);

                while (filesOrDirectories.Count != 0)
                {
                    object fd = filesOrDirectories[0];
                    filesOrDirectories.Remove(fd);

                    if (fd is System.IO.DirectoryInfo)
                    {
                        System.IO.DirectoryInfo currDirectory = (System.IO.DirectoryInfo)fd;

                        // paths are adding in this for loop
                        foreach (System.IO.DirectoryInfo childDirectory in currDirectory.GetDirectories())
                            filesOrDirectories.Add(childDirectory);

                        foreach (System.IO.FileInfo file in currDirectory.GetFiles())
                            filesOrDirectories.Add(file);
                    }
                    else // this is a file load it and add it to list.
                    {
                        System.IO.FileInfo singleFile = (System.IO.FileInfo)fd;


                        if (excludeExtensions != null)
                        {
                            bool exclude = false;
                            foreach (string exclusion in excludeExtensions)
                            {
                                // Each exclusion is a plain suffix test on the full path, so
                                // ".log" skips "C:\data\app.log", and "log" would also skip
                                // "catalog".
                                if (singleFile.FullName.EndsWith(exclusion))
                                {
                                    exclude = true;
                                    break;
                                }
                            }

                            if (exclude)
                                continue;

                        }

                        FileStream streamReader = new FileStream(singleFile.FullName, FileMode.Open, FileAccess.Read);

                        // The entry name is the path relative to the root. For the root
                        // "C:\data\", the trim gives "C:\data" (7 characters), and skipping 8
                        // characters turns "C:\data\sub\a.txt" into "sub\a.txt". The trim makes
                        // this work whether or not the root path ends in a separator.
                        ZipEntry ent = new ZipEntry(singleFile.FullName.Substring(directory.FullName.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar).Length + 1));
                        ent.Size = singleFile.Length;
                        ent.IsUnicodeText = true; // make filename unicode

                        zipOutStream.PutNextEntry(ent);
                        zipOutStream.SetLevel(6);

                        byte[] dataBuffer = new byte[1024];
                        // The first chunk is read outside the loop. The loop then keeps reading
                        // 1024 bytes at a time until the running total reaches the file length, so
                        // an empty file writes one zero-length chunk and never enters the loop.
                        int readBytes = streamReader.Read(dataBuffer, 0, dataBuffer.Length);

                        zipOutStream.Write(dataBuffer, 0, readBytes);


                        while (readBytes < streamReader.Length)
                        {
                            int bytesRead;
                            bytesRead = streamReader.Read(dataBuffer, 0, dataBuffer.Length);
                            zipOutStream.Write(dataBuffer, 0, bytesRead);
                            readBytes += bytesRead;
                        }
                        streamReader.Close();

                    }


                }
            }
            catch (Exception e)
            {
                throw new Exception(Translation.Translate("Unable to archive Zip Directory"), e);
            }
            finally
            {
                if (zipOutStream != null)
                {
                    // Finish writes the central directory; Finish and Close run on the failure
                    // path as well as on success.
                    zipOutStream.Finish();
                    zipOutStream.Close();
                }
            }
        }

        /// <summary>
        /// Creates a zipped FileData from a set of files.
        /// </summary>
        /// <param name="name">Name of resulting file</param>
        static public FileData ZipFilesFramework(string name, FileData[] filesToInclude)
        {
            using (System.IO.MemoryStream outputMemStream = new System.IO.MemoryStream())
            {
                // leaveOpen is true so the memory stream survives the archive's disposal. The
                // archive writes its central directory only when it is disposed, so the bytes are
                // copied out after this using block ends, never inside it.
                using (var archive = new System.IO.Compression.ZipArchive(outputMemStream, ZipArchiveMode.Create, true))
                {
                    foreach (var fileToInclude in filesToInclude)
                    {
                        // Names come straight from FileName, so two inputs with the same name
                        // become two entries with that name.
                        ZipArchiveEntry entry = archive.CreateEntry(fileToInclude.FileName, CompressionLevel.Optimal);
                        using (System.IO.Stream stream = entry.Open())
                        {
                            stream.Write(fileToInclude.Contents, 0, fileToInclude.Contents.Length);
                        }
                        
                    }
                }

                FileData outFile = new FileData();
                outFile.FileName = name;
                outFile.Contents = outputMemStream.ToArray();

                return outFile;
            }
        }

        /// <summary>
        /// Creates a zipped FileData from a set of files.
        /// </summary>
        /// <param name="name">Name of resulting file</param>
        static public FileData ZipFiles(string name, FileData[] filesToInclude)
        {
            // Forwards with no password, giving an unencrypted archive.
            return ZipFiles(name, filesToInclude, null);
        }

        /// <summary>
        /// Creates a password protected FileData from a set of files.
        /// </summary>
        /// <param name="name">Name of resulting file</param>
        /// <param name="password">Password required for opening the zip file</param>
        internal static FileData ZipFiles(string name, FileData[] filesToInclude, string password)
        {
            using (System.IO.MemoryStream outputMemStream = new System.IO.MemoryStream())
            {
                ZipOutputStream zipOutStream = new ZipOutputStream(outputMemStream);
                zipOutStream.UseZip64 = UseZip64.Off;
                // A null password leaves entries unencrypted; a set password encrypts every entry
                // written after this point.
                zipOutStream.Password = password;
                foreach (var fileToInclude in filesToInclude)
                {
                    zipOutStream.PutNextEntry(new ZipEntry(fileToInclude.FileName));
                    zipOutStream.SetLevel(6);
                    zipOutStream.Write(fileToInclude.Contents, 0, fileToInclude.Contents.Length);
                }


                zipOutStream.Flush();
                // Close completes the archive, so the ToArray below must come after it;
                // MemoryStream.ToArray still works once the stream is closed.
                zipOutStream.Close();



                FileData outFile = new FileData();
                outFile.FileName = name;
                outFile.Contents = outputMemStream.ToArray();

                return outFile;
            }
        }

        [ExcludeMethodOnAutoRegister]
        static public FileData ZipArray(byte[] data)
        {
            // Both the archive and its only entry are named "zip.zip".
            return ZipFiles("zip.zip", new FileData[] { new FileData("zip.zip", data) });
        }

        static public FileData ZipArray(FileData fileData)
        {
            // The archive takes the input's name with its extension replaced: "report.csv" is
            // wrapped as "report.zip", holding one entry named "report.csv".
            return ZipFiles(Path.GetFileNameWithoutExtension(fileData.FileName) + ".zip", new FileData[] { fileData });
        }

        static public FileData AddFileToZip(FileData zipFile, FileData fileToAdd)
        {
            return AddFilesToZip(zipFile, new FileData[] { fileToAdd }, null);
        }

        /// <summary>
        /// Rebuilds the archive by decompressing each existing entry and writing it again under the
        /// same name, then appending every new file. The same password is used to read the old
        /// entries and to write all entries. New files are added after the old ones without a name
        /// check, so a name already present ends up in the archive twice.
        /// </summary>
        internal static FileData AddFilesToZip(FileData zipFile, FileData[] filesToAdd, string password)
        {
            using (System.IO.MemoryStream outputMemStream = new System.IO.MemoryStream())
            {

                ZipOutputStream zipOutputStream = new ZipOutputStream(outputMemStream);
                zipOutputStream.UseZip64 = UseZip64.Off;
                zipOutputStream.Password = password;

                ZipInputStream zipInputStream = new ZipInputStream(new System.IO.MemoryStream(zipFile.Contents));
                zipInputStream.Password = password;

                try
                {
                    ZipEntry current;
                    while ((current = zipInputStream.GetNextEntry()) != null)
                    {
                        int localHeaderOffset = 2048;
                        byte[] localHeaderEntity = new byte[2048];

                        bool shouldWrite = true;
                        // An entry whose name equals the archive's own file name is read through
                        // but not copied, so that entry is dropped from the result.
                        if (current.Name == zipFile.FileName)
                            shouldWrite = false;

                        if (shouldWrite)
                            zipOutputStream.PutNextEntry(new ZipEntry(current.Name));

                        // When the header reports a compressed size of 0, the entry is copied with
                        // no data and no read is made.
                        if (current.CompressedSize != 0L)
                        {
                            while (true)
                            {
                                localHeaderOffset = zipInputStream.Read(localHeaderEntity, 0, localHeaderEntity.Length);
                                if (localHeaderOffset > 0)
                                {
                                    if (shouldWrite)
                                        zipOutputStream.Write(localHeaderEntity, 0, localHeaderOffset);
                                }
                                else
                                {
                                    break;
                                }
                            }
                        }
                    }

                    foreach (var fileToAdd in filesToAdd)
                    {
                        zipOutputStream.PutNextEntry(new ZipEntry(fileToAdd.FileName));
                        zipOutputStream.Write(fileToAdd.Contents, 0, fileToAdd.Contents.Length);
                    }
                }
                catch (Exception exception)
                {
                    throw new Exception(Translation.Translate("Unable to extract Zip File"), exception);
                }
                finally
                {
                    zipInputStream.Close();
                    zipOutputStream.Flush();
                    zipOutputStream.Close();
                }

                // The caller's FileData is changed in place: its Contents become the rebuilt
                // archive while its FileName stays as it was.
                zipFile.Contents = outputMemStream.ToArray();

                return zipFile;
            }
        }

        /// <summary>
        /// Wraps a single file into a new unencrypted archive named zipFileName, at the stream's
        /// default compression level, since SetLevel is never called.
        /// </summary>
        static public FileData CreateZipFile(string zipFileName, FileData fileToAdd)
        {
            using (System.IO.MemoryStream outputMemStream = new System.IO.MemoryStream())
            {
                ZipOutputStream zipOutputStream = new ZipOutputStream(outputMemStream);
                zipOutputStream.UseZip64 = UseZip64.Off;

                try
                {
                    zipOutputStream.PutNextEntry(new ZipEntry(fileToAdd.FileName));
                    zipOutputStream.Write(fileToAdd.Contents, 0, fileToAdd.Contents.Length);

                }
                catch (Exception exception)
                {
                    throw new Exception(Translation.Translate("Unable to extract Zip File"), exception);
                }
                finally
                {
                    zipOutputStream.Flush();
                    zipOutputStream.Close();
                }

                var zipFile = new FileData();
                zipFile.FileName = zipFileName;
                zipFile.Contents = outputMemStream.ToArray();

                return zipFile;
            }
        }

        [ExcludeMethodOnAutoRegister]
        static public void UnzipFile(FileInfo zipFileInfo, DirectoryInfo directory)
        {                    
            UnzipFileWithAction(zipFileInfo, directory, null);                    
        }

        [ExcludeMethodOnAutoRegister]
        public static void UnzipFileWithAction(FileInfo zipFileInfo, DirectoryInfo directory, ZipFileAction acceptFile)
        {
            // UnzipStream closes the stream opened here in its finally block; a missing file
            // throws from this constructor before that point.
            FileStream fileStream = new FileStream(zipFileInfo.FullName, FileMode.Open, FileAccess.Read);
            UnzipStream(fileStream, directory, acceptFile);            
        }

        [ExcludeMethodOnAutoRegister]
        static public void UnzipStream(Stream compressedStream, DirectoryInfo directory)
        {
            UnzipStream(compressedStream, directory, null);
        }

        /// <summary>
        /// This will extract multiple files from a single zip file
        /// </summary>
        public FileData[] UnzipFiles(FileData zipFile)
        {
            // Forwards with no password.
            return UnzipFiles(zipFile, null);
        }

        /// <summary>
        /// This will extract multiple files from a single zip file
        /// </summary>
        internal static FileData[] UnzipFiles(FileData zipFile, string password)
        {
            // Each entry, including folder entries, becomes one FileData named by its full path
            // inside the archive, such as "sub/a.txt". Entries whose header reports a compressed
            // size of 0 come back with empty contents.
            List<FileData> filesExtracted = new List<FileData>();

            using (Stream compressedStream = new MemoryStream(zipFile.Contents))
            {
                ZipInputStream zipInputStream = new ZipInputStream(compressedStream);
                zipInputStream.Password = password;
                try
                {
                    ZipEntry current;
                    while ((current = zipInputStream.GetNextEntry()) != null)
                    {
                        int localHeaderOffset = 2048;
                        byte[] localHeaderEntity = new byte[2048];
                        using (System.IO.MemoryStream memStreamResult = new System.IO.MemoryStream())
                        {

                            if (current.CompressedSize != 0L)
                            {
                                while (true)
                                {
                                    localHeaderOffset = zipInputStream.Read(localHeaderEntity, 0, localHeaderEntity.Length);

                                    if (localHeaderOffset > 0)
                                    {
                                        memStreamResult.Write(localHeaderEntity, 0, localHeaderOffset);
                                    }
                                    else
                                    {
                                        break;
                                    }

                                }
                            }

                            filesExtracted.Add(new FileData(current.Name, memStreamResult.ToArray()));
                            memStreamResult.Close();
                        }
                    }
                }
                catch (Exception exception)
                {
                    // Any failure while reading entries comes out as this translated exception,
                    // with the original as its inner exception.
                    throw new Exception(Translation.Translate("Unable to extract Zip File"), exception);
                }
                finally
                {
                    zipInputStream.Close();
                    compressedStream.Close();
                }
            }

            return filesExtracted.ToArray();
        }

        [ExcludeMethodOnAutoRegister]
        static public void UnzipStream(Stream compressedStream, DirectoryInfo directory, ZipFileAction acceptFile)
        {
            ZipInputStream zipInputStream = new ZipInputStream(compressedStream);            
            try
            {
                ZipEntry current;
                while ((current = zipInputStream.GetNextEntry()) != null)
                {
                    // Folder entries only create the folder; the filter below applies to file
                    // entries alone.
                    if (current.IsDirectory)
                    {
                        Directory.CreateDirectory(GetExtractionPath(directory, current.Name));
                    }
                    else
                    {
                        // When a filter is given, it receives a FileInfoData built from the
                        // entry's header, and a false result skips the entry without extracting
                        // it.
                        if (acceptFile != null && !acceptFile(GetFileInfo(current)))
                            continue;

                        int localHeaderOffset = 2048;
                        byte[] localHeaderEntity = new byte[2048];

                        string filePath = GetExtractionPath(directory, current.Name);

                        // check directory
                        string directoryName = Path.GetDirectoryName(filePath);
                        // Parent folders are created on demand because an archive may list a file
                        // without a preceding entry for its folder.
                        if (!Directory.Exists(directoryName))
                        {
                            Directory.CreateDirectory(directoryName);
                        }

                        // FileMode.Create overwrites an existing file with the same name.
                        FileStream fileStream = new FileStream(filePath, FileMode.Create);

                        if (current.CompressedSize != 0L)
                        {
                            while (true)
                            {
                                localHeaderOffset = zipInputStream.Read(localHeaderEntity, 0, localHeaderEntity.Length);

                                if (localHeaderOffset > 0)
                                {
                                    fileStream.Write(localHeaderEntity, 0, localHeaderOffset);
                                }
                                else
                                {
                                    break;
                                }
                                
                            }
                        }
                        fileStream.Close();
                    }
                }                
            }
            catch (Exception exception)
            {
                throw new Exception(Translation.Translate("Unable to extract Zip File"), exception);
            }
            finally
            {
                zipInputStream.Close();
                // The caller's stream is closed here on both success and failure, so callers hand
                // over ownership of it.
                compressedStream.Close();
            }
        }


        /// <summary>
        /// Resolves an entry name against the target folder and rejects names that leave it. The
        /// separator is appended first so the prefix test covers a whole folder. With the base
        /// "C:\out\", the entry "../x.txt" resolves to "C:\x.txt" and is refused, and a sibling
        /// path like "C:\output\x.txt" cannot pass as being inside "C:\out".
        /// </summary>
        static private string GetExtractionPath(DirectoryInfo directory, string entryName)
        {
            string basePath = Path.GetFullPath(directory.FullName);
            if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString()))
                basePath += Path.DirectorySeparatorChar;

            string fullPath = Path.GetFullPath(Path.Combine(basePath, entryName));
            // The comparison ignores case, and the thrown IOException reaches callers wrapped by
            // UnzipStream's catch.
            if (!fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase))
                throw new IOException("Zip entry '" + entryName + "' is outside the target directory");

            return fullPath;
        }

        /// <summary>
        /// Builds the header-only description passed to the acceptFile filter; no entry data is
        /// read for it.
        /// </summary>
        static private FileInfoData GetFileInfo(ZipEntry entry)
        {
            return new FileInfoData()
            {
                CreationTime = entry.DateTime,
                FileName = entry.Name,
                Length = entry.Size
            };
        }

        public void UnzipToDirectory(FileData fileData, string directoryPath)
        {
            // Contents must be non-null; an empty array passes this check and goes on to the
            // extractor.
            if (fileData == null || fileData.Contents == null)
                throw new Exception("File Data cannot be null or empty");

            if (String.IsNullOrEmpty(directoryPath))
                throw new Exception("Directory Path must be provided");
            
            // The target folder is created up front, including any missing parents, and
            // UnzipStream closes the memory stream when it finishes.
            if (!Directory.Exists(directoryPath))
                Directory.CreateDirectory(directoryPath);

            var sourceStream = new MemoryStream(fileData.Contents);
            var destinationDirectory = new DirectoryInfo(directoryPath);
            ZipUtilities.UnzipStream(sourceStream, destinationDirectory);

        }
    }
}
