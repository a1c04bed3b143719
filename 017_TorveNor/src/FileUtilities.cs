using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security;
using System.Security.Policy;
using System.ServiceModel;
using System.Web;
using System.Threading;
using TorveNor.ServiceLayer.Services.FileReference;
using TorveNor.Utilities;
using TorveNor.Data.DataTypes;

namespace TorveNor {
    /// <summary>
    /// A set of utilities for interacting with files on the disk.
    /// </summary>
    public static class FileUtilities {

        /// <summary>
        /// Gets the file data regardless if it contains the contents or just the reference path.
        /// For FileDataWithReferencePath, this converts it to the server value and then gets the contents.
        /// Other FileData types should just return the contents
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static byte[] GetFileDataContents(this FileData data) 
        {
            // A null input gives an empty array rather than null, so callers can always read
            // Length.
            if (data == null)
                return new byte[0];
            if (data is FileDataWithReferencePath) {
                // Reference-path data holds no bytes of its own. The contents only exist on the
                // server-side value, and if that conversion does not yield a FileData, an empty
                // array is returned.
                FileData serverSidedFile = ((FileDataWithReferencePath)data).ConvertToServerValue() as FileData;
                if (serverSidedFile != null)
                    return serverSidedFile.Contents;
                else {
                    return new byte[0];
                }
            }
            else {
                return data.Contents;
            }
        }

        /// <summary>
        /// This will copy a copy to the file name.1.extension
        /// if a copy to backups file exists with equivalent contents, it will not copy it again
        /// it will also push other file backups to the right (1 to 2, 2 to 3, etc)
        /// keeping up to 5 backups.
        /// </summary>
        /// <param name="origional"></param>
        public static void BackupFile(FileInfo origional) {
            BackupFile(origional, 5);
        }

        /// <summary>
        /// Copies files and renames them with the adjusted extensions so it can trail off to N files.
        /// </summary>
        /// <param name="original"></param>
        /// <param name="max"></param>
        public static void BackupFile(FileInfo original, int max) {

            if (original.Exists) {
                int indexStart = max;
                string directory = Path.GetDirectoryName(original.FullName);
                string fileNameWithoutExtension = Path.GetFileNameWithoutExtension(original.FullName);
                string extension = Path.GetExtension(original.FullName);
                string equivalentBackup = Path.Combine(directory, fileNameWithoutExtension + ".1" + extension);
                // Backups are skipped when name.1.ext already has the same bytes as the original.
                // This keeps repeated backups of an unchanged file from pushing the older copies
                // along.
                if (File.Exists(equivalentBackup) && AreFilesTheSame(original.FullName, equivalentBackup, false)) { //they are equivalent, dont renameFiles
                    return;
                } else {
                    // An extension-less file gets "bak" appended straight after the index number.
                    if (String.IsNullOrEmpty(extension)) {
                        extension = "bak";
                    }

                    // The loop counts down from max-1 to 0, so each slot is moved up before the
                    // slot below it is moved into it. With max 5, name.4.ext goes to .5, then .3
                    // to .4, and so on down to .0 to .1. Copying with overwrite and then deleting
                    // the source frees each slot for the next step down.
                    while (indexStart > 0) {
                        indexStart--;
                        FileInfo backup = new FileInfo(Path.Combine(directory, fileNameWithoutExtension + "." + indexStart.ToString() + extension));
                        if (indexStart == max) {
                            if (backup.Exists)
                                backup.Delete();
                        } else {
                            if (backup.Exists) {
                                backup.CopyTo(Path.Combine(directory, fileNameWithoutExtension + "." + (indexStart + 1).ToString() + extension), true);
                                backup.Delete();
                            }
                        }

                    }
                    // The original is copied, never moved, so it stays in place. It always becomes
                    // the .1 backup.
                    original.CopyTo(Path.Combine(directory, fileNameWithoutExtension + ".1" + extension), true);
                }
            }
        }

        public static void SafeMove(string actualFileName, string archiveFileName) {
            try {
                //delete file before copying the new one over top of it if it exists
                if (File.Exists(archiveFileName)) {
                    File.Delete(archiveFileName);
                }

                // The creation time is stamped before the move, so the archived file carries the
                // archive moment as its creation time.
                File.SetCreationTime(actualFileName, DateUtilities.Now());
                File.Move(actualFileName, archiveFileName);
            } catch (IOException) {
                // If the delete or move fails, the GUID is appended to the very end of the name,
                // after any extension. For example "a.log" becomes "a.log" followed by the GUID
                // text. If that move also fails, the file is left where it was and no exception is
                // raised.
                archiveFileName += Guid.NewGuid().ToString();
                try {
                    File.Move(actualFileName, archiveFileName);
                } catch (IOException) {
                    //dont try to archive it
                }
            }
        }

        /// <summary>
        /// Loads file data.
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public static byte[] LoadFile(string fileName) {
            return File.ReadAllBytes(fileName);
        }

        /// <summary>
        /// Loads part of a file.
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="startPosition"></param>
        /// <param name="length"></param>
        /// <returns></returns>
        public static byte[] LoadFile(string fileName, int startPosition, int length) {
            FileInfo info = new FileInfo(fileName);
            // The buffer is always exactly length bytes. A single Read can return fewer bytes, for
            // example near the end of the file, and any unfilled bytes stay zero.
            byte[] buffer = new byte[length];
            using (FileStream stream = info.OpenRead()) {
                stream.Position = startPosition;
                stream.Read(buffer, 0, buffer.Length);
            }
            return buffer;
        }

        public static byte[] LoadLockedFile(string filePath) {
            // http://blogs.msdn.com/bclteam/archive/2006/05/03/589467.aspx            
            FileStream fs = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            byte[] buf;

            try {
                int len = (int)fs.Length;
                buf = new byte[len];

                int readBytes;
                int alreadyRead = 0;

                // Read may return fewer bytes than asked for. The loop keeps reading until Read
                // returns 0, so the buffer is filled up to the length measured at open.
                while ((readBytes = fs.Read(buf, alreadyRead, len - alreadyRead)) > 0) {
                    alreadyRead += readBytes;
                }

            } finally {
                // The stream is closed in finally, so the handle is released even if a read
                // throws.
                fs.Close();
            }

            return buf;
        }

        public static void WriteFile(FileInfo file, byte[] buffer) {
            try {
                // Write the file.
                File.WriteAllBytes(file.FullName, buffer);
            } catch (IOException) {
                // A single retry after a short pause is made on IOException, for the case where
                // another process briefly holds the file. A second failure is thrown to the
                // caller.
                Thread.Sleep(100);
                // Try to Write the file again.
                File.WriteAllBytes(file.FullName, buffer);
            }
        }

        /// <summary>
        /// Resets the read only attribute of the files in a given directory.
        /// </summary>
        /// <param name="path"></param>
        public static void ResetReadOnlyAttribute(string path, bool recursive) {
            DirectoryInfo directory = new DirectoryInfo(path);
            if (!directory.Exists) {
                throw new ArgumentException("directory doesn't exist.");
            }
            // A missing root directory is reported as an error. The worker itself is only ever
            // given directories that were just enumerated.
            ResetReadOnlyAttributeWorker(directory, recursive);
        }

        static void ResetReadOnlyAttributeWorker(DirectoryInfo directory, bool recursive) {
            foreach (FileInfo file in directory.GetFiles()) {
                file.IsReadOnly = false;
            }
            if (recursive) {
                foreach (DirectoryInfo innerDirectory in directory.GetDirectories()) {
                    ResetReadOnlyAttributeWorker(innerDirectory, recursive);
                }
            }
        }

        public static DirectoryInfo CreateTempDirectory() {
            // WARNING! This might not create a directory if the directory already exists.
            string dirName = Guid.NewGuid().GetHashCode().ToString();
            // GetTempFileName creates an empty file to reserve a unique name. That file is
            // deleted, and the name with the hash text appended is used as the directory path.
            string tempFilePath = Path.GetTempFileName();
            File.Delete(tempFilePath);
            DirectoryInfo directory = new DirectoryInfo(tempFilePath + dirName);
            directory.Create();
            return directory;
        }

        #region directory utilities

        /// <summary>
        /// Returns true if the zone of the file is the local intranet, trusted sites or my computer.
        /// Returns false otherwise.
        /// </summary>
        /// <param name="dir"></param>
        /// <returns></returns>
        public static bool IsTrusted(String dir) {
            // The zone is taken from the path as a URL. Only these three zones count as true, and
            // any other zone, Internet included, gives false.
            Zone zone = Zone.CreateFromUrl(dir);
            return (zone.SecurityZone == SecurityZone.Intranet) ||
                    (zone.SecurityZone == SecurityZone.Trusted) ||
                    (zone.SecurityZone == SecurityZone.MyComputer);
        }

        public static void DirectoryCopy(string srcdir, string destdir, bool recursive) {

            // Get the subdirectories for the specified directory.
            DirectoryInfo dir = new DirectoryInfo(srcdir);

            if (!dir.Exists) {
                throw new ArgumentException("source dir doesn't exist -> " + srcdir);
            }

            // If the destination directory doesn't exist, create it. 
            if (!Directory.Exists(destdir)) {
                // Missing destination folders are created at each recursion level, so the target
                // tree mirrors the source.
                Directory.CreateDirectory(destdir);
            }

            // Get the files in the directory and copy them to the new location.
            FileInfo[] files = dir.GetFiles();
            foreach (FileInfo file in files) {
                string temppath = Path.Combine(destdir, file.Name);
                // Existing files at the destination are overwritten.
                file.CopyTo(temppath, true);

                // make the copy writable
                FileInfo tempFile = new FileInfo(temppath);
                // The read-only flag is cleared so that later overwrites or deletes of the copy do
                // not fail.
                tempFile.IsReadOnly = false;
            }

            if (recursive == false)
                return;

            // If copying subdirectories, copy them and their contents to new location. 
            DirectoryInfo[] subDirs = dir.GetDirectories();
            foreach (DirectoryInfo dirInfo in subDirs) {
                DirectoryCopy(dirInfo.FullName, Path.Combine(destdir, dirInfo.Name), recursive);
            }
        }

        /// <summary>
        /// Deletes the directory with all its files and subdirectories, keeping going past failures.
        /// </summary>
        /// <param name="path"></param>
        /// <param name="forceDeleteReadOnlyFiles"></param>
        public static void DirectoryDelete(string path, bool forceDeleteReadOnlyFiles) {
            // Delete all the directories and files under the given path
            if (!Directory.Exists(path)) {
                throw new ArgumentException("directory doesn't exist.");
            }

            // Subfolders are emptied first, because Directory.Delete without recursion only
            // removes an empty folder.
            foreach (string directory in Directory.GetDirectories(path)) {
                DirectoryDelete(directory, forceDeleteReadOnlyFiles);
            }

            foreach (string file in Directory.GetFiles(path)) {
                FileInfo info = new FileInfo(file);
                if (forceDeleteReadOnlyFiles) {
                    try {
                        // The read-only flag is cleared first, because deleting a read-only file
                        // throws.
                        info.IsReadOnly = false;
                    } catch {
                        //in certain cases this could fail for some reason
                    }
                }
                try {
                    info.Delete();
                } catch {
                    // we want as many to be deleted as possible, but keep going
                }
            }
            try {
                // If any file inside could not be deleted, this delete fails quietly and the
                // folder remains.
                Directory.Delete(path);
            } catch {
                // we want as many to be deleted as possible, but keep going
            }
        }

        #region Path Manipulators

        /// <summary>
        /// Returns the full path for the given name.
        /// </summary>
        /// <param name="longName"></param>
        /// <returns></returns>
        public static string ToShortPathName(string longName) {
            return Path.GetFullPath(longName);
        }

        /// <summary>
        /// Returns the full path for the given name.
        /// </summary>
        /// <param name="shortName"></param>
        /// <returns></returns>
        public static string ToLongPathName(string shortName) {
            return Path.GetFullPath(shortName);
        }
        #endregion

        #region file manipulators

        public static bool AreFilesTheSame(string file1, string file2, bool zipFile) {
            FileInfo file1Info = new FileInfo(file1);
            FileInfo file2Info = new FileInfo(file2);
            // A missing file on either side, or differing lengths, means not the same. The length
            // check also avoids reading contents needlessly.
            if (!File.Exists(file1) || !File.Exists(file2) || file1Info.Length != file2Info.Length)
                return false;

            // Two empty files are treated as equal without being opened. This also matters for the
            // zip branch, where an empty file is not a readable archive.
            if (File.Exists(file1) && File.Exists(file2) && file1Info.Length == 0 && file2Info.Length == 0) // both are 0 length files
                return true;

            // check the contents of the file
            if (!zipFile) {
                byte[] file1data = File.ReadAllBytes(file1);
                byte[] file2data = File.ReadAllBytes(file2);
                return CompareByteArrays(file1data, file2data);
            }

            // Zip comparison looks at the unpacked entry contents rather than the raw archive
            // bytes. Two archives can therefore match even when their compressed bytes differ.
            ZipArchiveMap file1zip = new ZipArchiveMap(file1Info);
            ZipArchiveMap file2zip = new ZipArchiveMap(file2Info);
            if (file1zip.Names.Length != file2zip.Names.Length) {
                return false;
            }

            // Because the entry counts are equal, every name in the first archive being present
            // with equal bytes in the second means both archives hold the same entries.
            foreach (string name in file1zip.Names) {
                byte[] file1data = file1zip.Get(name);
                byte[] file2data = file2zip.Get(name);
                if (file2data == null) {
                    return false;
                }

                if (!CompareByteArrays(file1data, file2data)) {
                    return false;
                }
            }
            return true;
        }

        public static bool CompareByteArrays(byte[] file1data, byte[] file2data) {
            // This throws if either array is null.
            if (file1data.Length != file2data.Length) {
                return false;
            }
            for (int i = 0; i < file1data.Length; i++) {
                if (file1data[i] != file2data[i]) {
                    return false;
                }
            }
            return true;
        }

        public static void DeleteIfFileExists(string filePath) {
            if (File.Exists(filePath)) {
                File.Delete(filePath);
            }
        }
        #endregion
        #endregion

        #region temp files/directories
        public static FileStream GetTempFileStream() {
            string fileName;
            Guid tempFileGuid;
            FileStream stream;
            while (true) {
                string tempDirectory = Path.GetTempPath();
                tempFileGuid = Guid.NewGuid();
                // create a new file
                fileName = Path.Combine(tempDirectory, tempFileGuid.ToString() + ".tmp");
                try {
                    // CreateNew throws IOException if the name already exists. In that case the
                    // loop tries again with a new GUID, and FileShare.None keeps the file
                    // exclusive to the returned stream.
                    stream = new FileStream(fileName, FileMode.CreateNew, FileAccess.ReadWrite, FileShare.None);

                } catch (IOException) { // occurs if you gen files faster than ms, off chance but occoured once, making self resolving
                    if (!File.Exists(fileName))
                        throw;
                    continue;
                }
                break;
            }
            return stream;
        }
        #endregion

        #region Makes sure it Exists/MakeUniqueFilename
        public static void CheckExistsAndCreateDir(string path) {
            ////////////////////////
            //// Make sure it exists
            if (!Directory.Exists(path))
                Directory.CreateDirectory(path);
        }
        /// <summary>
        /// This method is used for modules... It will check if the filename passed in exists.
        /// if it does, it will add a .1 etc to the filename until file name is unique.
        /// </summary>
        /// <param name="startingName"></param>
        /// <returns></returns>
        public static string MakeUniqueFileName(string startingName) {
            // Numbering always starts at .1, even when startingName itself is free. For example,
            // test.bin with test.1.bin already present returns test.2.bin.
            int index = 1;
            FileInfo info = new FileInfo(startingName);
            // Makes the file name point to module_folder/ modulename .1.bin
            // example:  services_module/resources/test.1.bin
            string _fileName = Path.Combine(info.Directory.FullName, Path.GetFileNameWithoutExtension(startingName) + "." + index.ToString() + Path.GetExtension(startingName));
            // Appends filenames while its not unique
            while (File.Exists(_fileName)) {
                index++;
                _fileName = Path.Combine(info.Directory.FullName, Path.GetFileNameWithoutExtension(startingName) + "." + index.ToString() + Path.GetExtension(startingName));
            }
            return _fileName;
        }
        #endregion

        public static FileData[] LoadFiles(string directoryName) {
            List<FileData> fileData = new List<FileData>();
            foreach (string fileName in Directory.GetFiles(directoryName)) {
                // Each entry keeps only the file name, without its folder. Whole file contents are
                // held in memory, and subfolders are not included.
                fileData.Add(new FileData(Path.GetFileName(fileName), LoadFile(fileName)));
            }
            return fileData.ToArray();
        }

        #region Build Path
        public static string BuildDirectoryPath(string[] dir) {
            // Each part is joined beneath the instance path. A rooted part makes Path.Combine
            // discard everything built before it.
            string path = FileReferenceService.InstancePath;
            foreach (string s in dir) {
                path = Path.Combine(path, s);
            }
            if (!Directory.Exists(path)) {
                Directory.CreateDirectory(path);
            }
            return path;
        }
        #endregion
    }
}
