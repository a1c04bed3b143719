/*
 * Static helpers that build, extend and read zip archives, either in memory as FileData (a name
 * plus byte contents) or between files and folders on disk. All of them use SharpZipLib streams
 * except ZipFilesFramework. In-memory archives are written to a MemoryStream and returned as
 * FileData. Adding files rebuilds the archive: every existing entry is copied into a fresh stream
 * and the new files are appended after them. Extraction to disk resolves each entry path through
 * GetEntryPath, which refuses entries that would land outside the target folder. Several methods
 * share a name, and the number of arguments passed decides which overload runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using TorveNor.Data;
using TorveNor.ServiceLayer.Services.FileReference;
using ICSharpCode.SharpZipLib.Zip;
using TorveNor.Utilities;
using TorveNor.Data.DataTypes;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.Utilities.Data;
using Path = System.IO.Path;
using SeekOrigin = System.IO.SeekOrigin;

namespace TorveNor
{
    /// <summary>
    /// A utility class for working with zipped folders.
    /// Use this to unzip and zip directions in memory.
    /// </summary>
    [EmbeddedElement]
    [ShapeImageAndColorProvider(null, "flow step images|file.svg")]
    [AutoRegisterMethodsOnClass(true, new string[]{"File Management", "Compression"})]
    public class ZipUtilities
    {
        // Passing three arguments picks the three-parameter ZipDirectoryExcludingExtensions, which
        // zips straight from the source folder without a temporary copy.
        [ExcludeMethodOnAutoRegister]
        public static void ZipDirectory(FileInfo zipFileInfo, DirectoryInfo directory)
        {
            ZipDirectoryExcludingExtensions(zipFileInfo, directory, null);
        }

        // Zips a copy of directory, not the folder itself. The tree is copied into a fresh temp
        // folder and walked breadth first, and the copy is deleted in finally whether or not
        // zipping succeeds. includeSubDirectory is used only by the copy step, so the walk
        // includes whatever the copy produced.
        [ExcludeMethodOnAutoRegister]
        public static void ZipDirectoryExcludingExtensions(FileInfo zipFileInfo, DirectoryInfo directory, string[] excludeExtensions, bool includeSubDirectory = true)
        {
            FileInfo zipFile = zipFileInfo;

            ZipOutputStream s = null;
            // Temp folder name combines a random name with the current tick count; tick suffix
            // keeps two calls in the same process apart.
            string tempDirectory = Path.Combine(Path.GetTempPath(), string.Format("{0}{1}", Path.GetRandomFileName(), DateTime.Now.Ticks));
            if (Directory.Exists(tempDirectory))
            {
                Directory.Delete(tempDirectory);
            }
            Directory.CreateDirectory(tempDirectory);
            // From here on only the copy is read.
            FileUtilities.DirectoryCopy(directory.FullName, tempDirectory, includeSubDirectory);
            // directory now points at the copy, so the Substring in each entry name strips the
            // temp folder path.
            directory = new DirectoryInfo(tempDirectory);
            try
            {
                s = new ZipOutputStream(File.Create(zipFile.FullName));
                s.UseZip64 = UseZip64.Off;
                // The list works as a queue. Items are taken from the front and each folder's
                // contents are appended at the back, with subfolders queued before files.
                ArrayList dirs = new ArrayList();
                dirs.Add(directory);
                while (dirs.Count != 0)
                {
                    object o = dirs[0];
                    dirs.Remove(o);

                    if (o is DirectoryInfo)
                    {
                        DirectoryInfo dir = (DirectoryInfo)o;

                        foreach (DirectoryInfo childDir in dir.GetDirectories())
                        {
                            dirs.Add(childDir);
                        }

                        foreach (FileInfo file in dir.GetFiles())
                        {
                            dirs.Add(file);
                        }
                    }
                    else
                    {
                        FileInfo file = (FileInfo)o;

                        // Exclusions are plain suffixes of the full path. ".tmp" skips "a.tmp",
                        // and "log" without a dot would also skip "catalog".
                        if (excludeExtensions is not null)
                        {
                            bool shouldExclude = false;
                            foreach (var extension in excludeExtensions)
                            {
                                if (file.FullName.EndsWith(extension))
                                {
                                    shouldExclude = true;
                                    break;
                                }
                            }

                            if (shouldExclude)
                            {
                                continue;
                            }
                        }

                        FileStream fstream = new FileStream(file.FullName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                        // Example: with temp folder "T\abc" and file "T\abc\sub\a.txt", the entry
                        // name is "sub\a.txt". The +1 drops the separator.
                        ZipEntry ent = new ZipEntry(file.FullName.Substring(directory.FullName.Length + 1));
                        ent.Size = file.Length;
                        // Flags the entry name as Unicode, so non-ASCII file names are stored as
                        // such.
                        ent.IsUnicodeText = true;
                        s.PutNextEntry(ent);

                        s.SetLevel(6);

                        // Read in 1K bytes at a time and write it to the zip
                        byte[] b = new byte[1024];
                        // The first read happens before the loop, which then runs until the
                        // running total reaches the file length. An empty file writes a
                        // zero-length block and skips the loop.
                        int count = fstream.Read(b, 0, b.Length);
                        s.Write(b, 0, count);
                        while (count < fstream.Length)
                        {
                            int readBytes = fstream.Read(b, 0, b.Length);
                            s.Write(b, 0, readBytes);
                            count += readBytes;
                        }

                        fstream.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors raised inside the try surface as a LoggedException that wraps the cause.
                // The temp copy is still removed in finally.
                throw new LoggedException("Unable to archive Zip Directory".Translate(), ex);
            }
            finally
            {
                if (s != null)
                {
                    // Finish writes the central directory before the file is closed. It also runs
                    // after an error, and the zip file is not deleted here.
                    s.Finish();
                    s.Close();
                }
                if (Directory.Exists(tempDirectory))
                {
                    Directory.Delete(tempDirectory, true);
                }
            }
        }

        // Uses System.IO.Compression at Optimal level with no password. The archive is disposed
        // before ToArray because disposing writes the central directory. leaveOpen set to true
        // keeps outStream usable for that read.
        public static FileData ZipFilesFramework(string name, FileData[] filesToInclude)
        {
            using (var outStream = new MemoryStream())
            {
                using (var archive = new System.IO.Compression.ZipArchive(outStream, System.IO.Compression.ZipArchiveMode.Create, true))
                {
                    foreach (var file in filesToInclude)
                    {
                        // Each entry stream is closed before the next entry is created, because an
                        // archive in Create mode allows only one open entry at a time.
                        var entryStream = archive.CreateEntry(file.FileName, System.IO.Compression.CompressionLevel.Optimal).Open();
                        entryStream.Write(file.Contents, 0, file.Contents.Length);
                        entryStream.Close();
                    }
                }

                return new FileData()
                {
                    FileName = name,
                    Contents = outStream.ToArray()
                };
            }
        }
        
        // The call below passes null as the password with three arguments, so it resolves to the
        // three-parameter ZipFiles, not the one with aesKeySize.
        public static FileData ZipFiles(string name, params FileData[] filesToInclude)
        {
            return ZipFiles(name, filesToInclude, null);
        }

        // ZipStep's four-argument call lands here. Every entry gets the same aesKeySize, while the
        // password is set once for the whole stream.
        internal static FileData ZipFiles(string name, FileData[] filesToInclude, string password, int aesKeySize = 0/*128, 256 or 0 = off*/)
        {
            using (MemoryStream tempZipFile = new MemoryStream())
            {
                ZipOutputStream zipFile = new ZipOutputStream(tempZipFile);
                zipFile.UseZip64 = UseZip64.Off;
                zipFile.Password = password;
                foreach (FileData fileData in filesToInclude)
                {
                    var newEntry = new ZipEntry(fileData.FileName);
                    newEntry.AESKeySize = aesKeySize;
                    zipFile.PutNextEntry(newEntry);
                    // Level 6 applies to the data written after this entry header.
                    zipFile.SetLevel(6);
                    zipFile.Write(fileData.Contents, 0, fileData.Contents.Length);
                }

                // Close writes the central directory. ToArray below stays valid even if the
                // MemoryStream has been closed along with the zip stream.
                zipFile.Flush();
                zipFile.Close();

                return new FileData()
                {
                    FileName = name,
                    Contents = tempZipFile.ToArray()
                };
            }
        }

        [ExcludeMethodOnAutoRegister]
        public static FileData ZipArray(byte[] data)
        {
            // Both the single entry and the archive are named "zip.zip".
            FileData fileData = new FileData("zip.zip", data);

            return ZipFiles("zip.zip", new FileData[] {fileData});
        }

        public static FileData ZipArray(FileData fileData)
        {
            // Example: "report.csv" becomes archive "report.zip" holding one entry, "report.csv".
            return ZipFiles(Path.GetFileNameWithoutExtension(fileData.FileName) + ".zip", new FileData[] { fileData });
        }

        public static FileData AddFileToZip(FileData zipFile, FileData fileToAdd)
        {
            // Passing three arguments resolves to the three-parameter AddFilesToZip, which applies
            // no AES key size.
            return AddFilesToZip(zipFile, new FileData[]{ fileToAdd }, null);
        }

        // Rebuilds the archive. Every entry of zipFile is decompressed and written as a new entry
        // into a fresh stream, then filesToAdd are appended. Finally zipFile's Contents are
        // replaced and the same object is returned. One password both decrypts the old entries and
        // encrypts the new archive.
        internal static FileData AddFilesToZip(FileData zipFile, FileData[] filesToAdd, string password, int aesKeySize = 0/*128, 256 or 0 = off*/)
        {
            using (MemoryStream tempZipFile = new MemoryStream())
            {
                ZipOutputStream zipOutputStream = new ZipOutputStream(tempZipFile);
                zipOutputStream.UseZip64 = UseZip64.Off;
                zipOutputStream.Password = password;

                ZipInputStream zipInputStream = new ZipInputStream(new MemoryStream( zipFile.Contents ));
                zipInputStream.Password = password;
                try
                {
                    ZipEntry theEntry;
                    while ((theEntry = zipInputStream.GetNextEntry()) != null)
                    {

                        int size = 2048;
                        byte[] data = new byte[2048];
                        bool writeBackThisFile = true;
                        // An entry that has the archive's own file name is read but dropped, so it
                        // is not copied into the result.
                        if (theEntry.Name == zipFile.FileName)
                        {
                            writeBackThisFile = false;
                        }
                        if (writeBackThisFile)
                        {
                            var newEntry = new ZipEntry(theEntry.Name);
                            newEntry.AESKeySize = aesKeySize;
                            zipOutputStream.PutNextEntry(newEntry);
                        }
                        // Read in 2K bytes at a time and write it to the zip
                        if (theEntry.CompressedSize > 0 || (theEntry.Flags & 8) == 8)
                        {
                            // Reached when the entry has compressed data or bit value 8 marks its
                            // sizes as following the data. A dropped entry is still read through
                            // so the stream moves past it. Entries that fail both tests are
                            // rewritten empty.
                            while (true)
                            {
                                size = zipInputStream.Read(data, 0, data.Length);
                                if (size <= 0)
                                {
                                    break;
                                }
                                if (writeBackThisFile)
                                {
                                    zipOutputStream.Write(data, 0, size);
                                }
                            }
                        }
                    }

                    foreach (FileData fileData in filesToAdd)
                    {
                        // Appended entries use the same AES setting as copied entries. A name
                        // already present yields a duplicate entry.
                        zipOutputStream.PutNextEntry(new ZipEntry(fileData.FileName) { AESKeySize = aesKeySize });
                        zipOutputStream.Write(fileData.Contents, 0, fileData.Contents.Length);
                    }
                }
                catch (Exception ex)
                {
                    // Reading and writing errors are rethrown as a LoggedException. Both streams
                    // close in finally either way, and Contents is replaced only on success.
                    throw new LoggedException("Unable to extract Zip File".Translate(), ex);
                }
                finally
                {
                    zipInputStream.Close();
                    zipOutputStream.Flush();
                    zipOutputStream.Close();
                }

                zipFile.Contents = tempZipFile.ToArray();
                return zipFile;
            }
        }

        // Builds a one-entry archive with no password and no explicit level. The result is named
        // zipFileName, and the entry keeps fileToAdd's name.
        public static FileData CreateZipFile(string zipFileName, FileData fileToAdd)
        {
            using (MemoryStream tempZipFile = new MemoryStream())
            {
                ZipOutputStream zipOutputStream = new ZipOutputStream(tempZipFile);
                zipOutputStream.UseZip64 = UseZip64.Off;

                try
                {
                    var newEntry = new ZipEntry(fileToAdd.FileName);
                    zipOutputStream.PutNextEntry(newEntry);
                    zipOutputStream.Write(fileToAdd.Contents, 0, fileToAdd.Contents.Length);
                }
                catch (Exception ex)
                {
                    throw new LoggedException("Unable to extract Zip File".Translate(), ex);
                }
                finally
                {
                    zipOutputStream.Flush();
                    zipOutputStream.Close();
                }

                return new FileData()
                {
                    FileName = zipFileName,
                    Contents = tempZipFile.ToArray()
                };
            }
        }


        // Passing null as the action extracts every file.
        [ExcludeMethodOnAutoRegister]
        public static void UnzipFile(FileInfo zipFileInfo, DirectoryInfo directory)
        {
            UnzipFileWithAction(zipFileInfo, directory, null);
        }
        
        [ExcludeMethodOnAutoRegister]
        public static void UnzipFileWithAction(FileInfo zipFileInfo, DirectoryInfo directory, ZipFileAction acceptFile)
        {
            // UnzipStream closes this FileStream in its finally.
            UnzipStream(new FileStream(zipFileInfo.FullName, FileMode.Open, FileAccess.Read), directory, acceptFile);
        }

        [ExcludeMethodOnAutoRegister]
        public static void UnzipStream (Stream compressedStream, DirectoryInfo directory)
        {
            UnzipStream(compressedStream, directory, null);
        }


        // This overload is an instance method, unlike the others, and reads without a password.
        public FileData[] UnzipFiles(FileData zipFile)
        {
            return UnzipFiles(zipFile, null);
        }

        // Reads every entry into a FileData named after the entry, directory entries included. An
        // entry whose data is absent comes back with an empty array. zipFile.Contents is read, not
        // changed.
        internal static FileData[] UnzipFiles(FileData zipFile, string password)
        {
            List<FileData> result = new List<FileData>();

            using (Stream compressedStream = new MemoryStream(zipFile.Contents))
            {
                ZipInputStream zipInputStream = new  ZipInputStream(compressedStream);
                zipInputStream.Password = password;
                try
                {
                    ZipEntry theEntry;
                    while ((theEntry = zipInputStream.GetNextEntry()) != null)
                    {
                        int size = 2048;
                        byte[] data = new byte[2048];

                        using (var fileMemory = new MemoryStream())
                        {
                            if (theEntry.CompressedSize > 0 || (theEntry.Flags & 8) == 8)
                            {
                                while (true)
                                {
                                    size = zipInputStream.Read(data, 0, data.Length);
                                    if (size <= 0)
                                    {
                                        break;
                                    }
                                    fileMemory.Write(data, 0, size);
                                }
                            }
                            result.Add(new FileData(theEntry.Name, fileMemory.ToArray()));
                            fileMemory.Close();
                        }
                    }
                }
                catch (Exception ex)
                {
                    throw new LoggedException("Unable to extract Zip File".Translate(), ex);
                }
                finally
                {
                    zipInputStream.Close();
                    compressedStream.Close();
                }
            }

            return result.ToArray();
        }

        // Writes entries to disk one at a time. Directory entries become folders. File entries go
        // to their resolved path, with parent folders created as needed. acceptFile, when given,
        // sees each file's metadata before anything is written, and files it refuses are never
        // read because GetNextEntry moves past them.
        [ExcludeMethodOnAutoRegister]
        public static void UnzipStream(Stream compressedStream, DirectoryInfo directory, ZipFileAction acceptFile)
        {
            ZipInputStream zipInputStream = new ZipInputStream(compressedStream);
            try
            {
                ZipEntry theEntry;
                while ((theEntry = zipInputStream.GetNextEntry()) != null)
                {
                    if (theEntry.IsDirectory)
                    {
                        // If it is a directory, create the directory and move to the next entry
                        Directory.CreateDirectory(GetEntryPath(directory, theEntry.Name));
                    }
                    else if (acceptFile == null || acceptFile(GetFileInfo(theEntry)))
                    {
                        int size = 2048;
                        byte[] data = new byte[2048];
                        string filePath = GetEntryPath(directory, theEntry.Name);
                        string directoryName = System.IO.Path.GetDirectoryName(filePath);

                        if( !Directory.Exists( directoryName ))
                            Directory.CreateDirectory( directoryName );

                        // FileMode.Create overwrites any existing file at that path.
                        FileStream outputStream = new FileStream(filePath, System.IO.FileMode.Create);

                        // Read in 2K bytes at a time and write it to the file
                        if (theEntry.CompressedSize > 0 || (theEntry.Flags & 8) == 8)
                        {
                            while (true)
                            {
                                size = zipInputStream.Read(data, 0, data.Length);
                                if (size <= 0)
                                {
                                    break;
                                }
                                outputStream.Write(data, 0, size);
                            }
                        }
                        outputStream.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                // The IOException that GetEntryPath throws for an entry outside directory is also
                // wrapped here. Files already extracted stay on disk.
                throw new LoggedException("Unable to extract Zip File".Translate(), ex);
            }
            finally
            {
                zipInputStream.Close();
                // Both streams are closed here, including a stream the caller passed in.
                compressedStream.Close();
            }
        }

        // Resolves entryName against directory and requires the result to stay inside it. With
        // base "C:\out\", entry "a/b.txt" gives "C:\out\a\b.txt" and passes, while "../x.txt"
        // gives "C:\x.txt" and throws. The second test accepts a result equal to the folder path
        // without its trailing separator.
        private static string GetEntryPath(DirectoryInfo directory, string entryName)
        {
            string basePath = Path.GetFullPath(directory.FullName);
            // The trailing separator makes the prefix test match whole folder names, so
            // "C:\out2\f" is not taken as inside "C:\out".
            if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                basePath += Path.DirectorySeparatorChar;
            }
            string fullPath = Path.GetFullPath(Path.Combine(basePath, entryName));
            if (!fullPath.StartsWith(basePath, StringComparison.Ordinal)
                && !string.Equals(fullPath + Path.DirectorySeparatorChar, basePath, StringComparison.Ordinal))
            {
                throw new IOException("Zip entry is outside of the target directory: " + entryName);
            }
            return fullPath;
        }

        // Carries only the name, timestamp and uncompressed size, so acceptFile can decide on
        // nothing else.
        private static FileInfoData GetFileInfo(ZipEntry entry)
        {
            return new FileInfoData()
            {
                CreationTime = entry.DateTime,
                FileName = entry.Name,
                Length = entry.Size
            };
        }

        // Rejects null data or an empty path before touching the disk, creates the folder if
        // needed, then extracts through UnzipStream, which closes the memory stream.
        public void UnzipToDirectory(FileData fileData, string directoryPath)
        {
            if (fileData == null || fileData.Contents == null)
            {
                throw new LoggedException("File Data cannot be null or empty");
            }

            if (String.IsNullOrEmpty(directoryPath))
            {
                throw new LoggedException("Directory Path must be provided");
            }

            if (!Directory.Exists(directoryPath))
            {
                Directory.CreateDirectory(directoryPath);
            }

            MemoryStream memStream = new MemoryStream(fileData.Contents);
            DirectoryInfo directory = new DirectoryInfo(directoryPath);
            UnzipStream(memStream, directory);
        }

        // Builds the zip in a tick-named folder under FileReferenceService.TempPath, reads it back
        // into memory, and removes that folder with all its contents in finally. The four-argument
        // call picks the overload that first copies the source into a system temp folder.
        // zipFileName names both the file on disk and the returned FileData.
        [AutoRegisterMethod("Zip Directory", false)]
        public static FileData ZipDirectoryPath(string pathToZip, string zipFileName, bool includeSubDirectroy)
        {
            var  path = FileReferenceService.TempPath;
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }

            var tempDir = Path.Combine(path, $"{DateTime.Now.Ticks}");

            try
            {

                if (!Directory.Exists(tempDir))
                {
                    Directory.CreateDirectory(tempDir);
                }
                var zipFilePath = Path.Combine(tempDir, zipFileName);

                ZipDirectoryExcludingExtensions(new FileInfo(zipFilePath), new DirectoryInfo(pathToZip), null,
                    includeSubDirectroy);

                return new FileData(zipFileName, File.ReadAllBytes(zipFilePath));
            }
            finally
            {
                if (Directory.Exists(tempDir))
                {
                    Directory.Delete(tempDir,  true);
                }
            }

        }

        // AddFileToZip reaches this three-parameter variant. It does the same rebuild as the
        // four-parameter version, with three differences: no AES key size on any entry, data
        // copied whenever CompressedSize is not zero regardless of the flags, and errors rethrown
        // as a plain Exception. localHeaderOffset holds the number of bytes read, and
        // localHeaderEntity is the copy buffer.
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
                        // As in the other overload, an entry with the archive's own name is read
                        // but not written back.
                        if (current.Name == zipFile.FileName)
                            shouldWrite = false;

                        if (shouldWrite)
                            zipOutputStream.PutNextEntry(new ZipEntry(current.Name));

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

                // Changes and returns the FileData that was passed in.
                zipFile.Contents = outputMemStream.ToArray();

                return zipFile;
            }
        }

        // Zips directly from directory without a temporary copy and always includes subfolders.
        // Errors are rethrown as a plain Exception with a translated message.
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

                        // Example: "C:\data\" trims to "C:\data" (7 characters), so
                        // "C:\data\sub\a.txt" becomes "sub\a.txt".
                        ZipEntry ent = new ZipEntry(singleFile.FullName.Substring(directory.FullName.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar).Length + 1));
                        ent.Size = singleFile.Length;
                        ent.IsUnicodeText = true; // make filename unicode

                        zipOutStream.PutNextEntry(ent);
                        zipOutStream.SetLevel(6);

                        byte[] dataBuffer = new byte[1024];
                        // The first chunk is read before the loop, and the rest until the running
                        // total reaches the file length.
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
                    zipOutStream.Finish();
                    zipOutStream.Close();
                }
            }
        }

        /// <summary>
        /// Creates a password protected FileData from a set of files.
        /// </summary>
        /// <param name="name">Name of resulting file</param>
        /// <param name="password">Password required for opening the zip file</param>
        internal static FileData ZipFiles(string name, FileData[] filesToInclude, string password)
        {
            // The params ZipFiles overload reaches this one with a null password. The password
            // covers every entry, and no AES key size is set.
            using (System.IO.MemoryStream outputMemStream = new System.IO.MemoryStream())
            {
                ZipOutputStream zipOutStream = new ZipOutputStream(outputMemStream);
                zipOutStream.UseZip64 = UseZip64.Off;
                zipOutStream.Password = password;
                foreach (var fileToInclude in filesToInclude)
                {
                    zipOutStream.PutNextEntry(new ZipEntry(fileToInclude.FileName));
                    zipOutStream.SetLevel(6);
                    zipOutStream.Write(fileToInclude.Contents, 0, fileToInclude.Contents.Length);
                }


                zipOutStream.Flush();
                zipOutStream.Close();



                FileData outFile = new FileData();
                outFile.FileName = name;
                outFile.Contents = outputMemStream.ToArray();

                return outFile;
            }
        }
    }
}
