/*
 * Keeps the local module folder and the less style sheets in step with copies stored as
 * RuntimeResource rows. Each sync compares the newest file write time on disk with the stored
 * LastModifiedDate. When the files on disk are newer they are zipped and stored; when the stored
 * copy is newer, or the folder is empty, it is unzipped back onto disk. Temporary folders from
 * FileUtilities hold the copies while zipping or unzipping.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Data.ORMapper;
using System.IO;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Data.Messaging;
using System.Data;
using System.Data.SqlClient;
using TorveNor.Data;

namespace TorveNor.ServiceLayer.Utilities
{
    /// <summary>
    /// There is one stored resource per fixed Id. Contents holds the zipped folder, stored together
    /// with its size, its checksum and the newest source write time.
    /// </summary>
    [ORMEntity]
    public class RuntimeResource : BaseORMEntity
    {
        [ORMPrimaryKeyField()]
        public string Id { get; set; }

        [ORMField()]
        public string Name { get; set; }

        [ORMField(typeof(EnumFieldConverter))]
        public RuntimeResourceType Type { get; set; }

        [ORMField()]
        public string FileName { get; set; }

        /// <summary>
        /// This is the write time of the newest source file, not the time the row was stored; the
        /// sync methods compare it with the files on disk to decide which way to copy.
        /// </summary>
        [ORMField()]
        public DateTime LastModifiedDate { get; set; }

        [ORMField()]
        public long FileSize { get; set; }

        [ORMField()]
        public string CheckSum { get; set; }

        [ORMField()]
        public byte[] Contents { get; set; }
    }

    public static class RuntimeResourceUtilities
    {
        private const string LOCAL_MODULE_ID = "Decisions.Local";
        private const string LESS_STYLES_ID = "LessStyles";

        /// <summary>
        /// Checks the local modules directory for new files, if found they are zipped into a runtimeResource, and stored in the db.
        /// </summary>
        public static void SyncLocalModule()
        {
            var orm = new ORM<RuntimeResource>();
            // Paths that contain any of these fragments are left out of both the change check and
            // the copy.
            string[] directoriesToIgnore = { "\\AvailableModules", "\\LicensedModules", "\\ServicesDlls\\Temp" };

            string localModuleDirectoryPath = Path.Combine("./Modules", LOCAL_MODULE_ID);
            var localModule = orm.Fetch(LOCAL_MODULE_ID);

            var filesOfLocalModule =
                Directory.EnumerateFiles(localModuleDirectoryPath, "*.*", SearchOption.AllDirectories)
                .Where(s => !s.ContainsAny(directoriesToIgnore));

            if (filesOfLocalModule.Any())
            {
                // Only write times count, so a deleted file does not raise the maximum, and
                // deleting files alone does not trigger a new store.
                DateTime maxTimeOfFile =
                    filesOfLocalModule.Max(s => new FileInfo(s).LastWriteTime);

                // For example, with a stored time of 10:00 and a newest file at 11:00, the folder
                // is zipped again and stored; with a newest file at 09:00, the stored copy is
                // unzipped to disk; equal times do nothing.
                if (localModule == null || localModule.LastModifiedDate < maxTimeOfFile)
                {
                    //something changed in local modules folder
                    DirectoryInfo tempDirectory = FileUtilities.CreateTempDirectory();
                    // Only top-level subfolders are copied, so loose files lying directly in the
                    // local module folder do not go into the zip.
                    IEnumerable<string> moduleDirectories = Directory.EnumerateDirectories(localModuleDirectoryPath, "*.*", SearchOption.TopDirectoryOnly);
                    moduleDirectories = moduleDirectories.Where(s => !s.ContainsAny(directoriesToIgnore));

                    foreach (var dir in moduleDirectories)
                    {
                        // Strips the module root so each folder keeps its relative name; for
                        // example, "./Modules\Decisions.Local\Foo" becomes "Foo" under the temp
                        // directory.
                        string destinationPath = Path.Combine(tempDirectory.FullName, dir.Replace(localModuleDirectoryPath + Path.DirectorySeparatorChar, "")); //remove local modules folder from the path
                        FileUtilities.DirectoryCopy(dir, destinationPath, true);
                    }

                    // Path.GetTempFileName creates an empty file and returns its absolute path, so
                    // Path.Combine returns that path unchanged. The zip is therefore written in
                    // the system temp folder, outside the folder being zipped.
                    var tempFileName = Path.GetTempFileName();
                    var fullTempFilePath = Path.Combine(tempDirectory.FullName, tempFileName);
                    ZipUtilities.ZipDirectory(new FileInfo(fullTempFilePath), tempDirectory);

                    var fileBinaryData = File.ReadAllBytes(fullTempFilePath);

                    var runtimeResource = new RuntimeResource();
                    runtimeResource.Id = LOCAL_MODULE_ID;
                    runtimeResource.LastModifiedDate = maxTimeOfFile;
                    runtimeResource.Name = LOCAL_MODULE_ID;
                    runtimeResource.Type = RuntimeResourceType.LocalModule;
                    runtimeResource.Contents = fileBinaryData;
                    runtimeResource.CheckSum = RenroNix.ModuleResource.CalculateCheckSum(fullTempFilePath);
                    runtimeResource.FileSize = fileBinaryData.Length;
                    orm.Store(runtimeResource);

                    // Failures during cleanup are ignored, because the resource has already been
                    // stored.
                    try
                    {
                        Directory.Delete(tempDirectory.FullName, true);
                    }
                    catch { }

                }
                else if (maxTimeOfFile < localModule.LastModifiedDate)
                {
                    WriteLocalModuleRuntimeResourceToDisk(localModule, localModuleDirectoryPath);
                }
            }
            else
            {
                // There are no files on disk but a stored copy exists, so the folder is rebuilt
                // from that copy.
                if (localModule != null)
                {
                    WriteLocalModuleRuntimeResourceToDisk(localModule, localModuleDirectoryPath);
                }
            } 
        }

        /// <summary>
        /// Writes the stored zip to a temp file and unzips it over the module folder. Because
        /// tempFileName is already an absolute path, deleting it removes the zip that was written,
        /// and the temp folder stays empty for the non-recursive delete.
        /// </summary>
        private static void WriteLocalModuleRuntimeResourceToDisk(RuntimeResource localModule, string localModuleDirectoryPath)
        {
            var tempFolder = FileUtilities.CreateTempDirectory();
            var tempFileName = Path.GetTempFileName();
            var tempFilePath = Path.Combine(tempFolder.FullName, tempFileName);
            File.WriteAllBytes(tempFilePath, localModule.Contents);
            ZipUtilities.UnzipFile(new FileInfo(tempFilePath), new DirectoryInfo(localModuleDirectoryPath));
            File.Delete(tempFileName);
            Directory.Delete(tempFolder.FullName);
        }

        public static void SyncLessStyles()
        {
            var orm = new ORM<RuntimeResource>();
            var lessStylesResource = orm.Fetch(LESS_STYLES_ID);

            var lessStylesDirectoryPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../", "ZalvoVia Host", "HUI", "styles", "less");
            // Takes the newest write time among the top-level files only; Max throws
            // InvalidOperationException when the folder has no files.
            var lastModifiedDate = Directory.EnumerateFiles(lessStylesDirectoryPath).Max(s => new FileInfo(s).LastWriteTime);

            // The stored copy is refreshed only when an edited file differs from its default copy
            // and the files on disk are newer; otherwise any stored copy is unpacked over the
            // folder.
            if (HaveLessStylesBeenModified(lessStylesDirectoryPath))
            {
                if (lessStylesResource == null || lessStylesResource.LastModifiedDate < lastModifiedDate)
                {
                    CreateAndStoreLessStylesRuntimeResource(lessStylesDirectoryPath, lastModifiedDate);
                }
            }
            else
            {
                if (lessStylesResource != null)
                {
                    var tempFolder = FileUtilities.CreateTempDirectory();
                    var tempFileName = Path.GetTempFileName();
                    var tempFilePath = Path.Combine(tempFolder.FullName, tempFileName);
                    File.WriteAllBytes(tempFilePath, lessStylesResource.Contents);
                    ZipUtilities.UnzipFile(new FileInfo(tempFilePath), new DirectoryInfo(lessStylesDirectoryPath));
                }
            }
        }

        private static void CreateAndStoreLessStylesRuntimeResource(string lessFileDirectory, DateTime lastModifiedDate)
        {
            var tempFolder = FileUtilities.CreateTempDirectory();
            var tempFileName = Path.GetTempFileName();
            var tempFilePath = Path.Combine(tempFolder.FullName, tempFileName);

            // The "-Default.less" reference copies are kept out of the zip; only the other files
            // are stored.
            var lessFiles = Directory.EnumerateFiles(lessFileDirectory).Where(s => !s.Contains("-Default.less"));

            foreach (var file in lessFiles)
            {
                File.Copy(file, Path.Combine(tempFolder.FullName, Path.GetFileName(file)));
            }

            // The zip path is absolute and lies in the system temp folder, so the zip does not
            // include itself.
            ZipUtilities.ZipDirectory(new FileInfo(tempFilePath), tempFolder);

            var fileBinaryData = File.ReadAllBytes(tempFilePath);

            var runtimeResource = new RuntimeResource();
            runtimeResource.Id = LESS_STYLES_ID;
            runtimeResource.LastModifiedDate = lastModifiedDate;
            runtimeResource.Name = LESS_STYLES_ID;
            runtimeResource.Type = RuntimeResourceType.LessStyles;
            runtimeResource.Contents = fileBinaryData;
            runtimeResource.CheckSum = RenroNix.ModuleResource.CalculateCheckSum(tempFilePath);
            runtimeResource.FileSize = fileBinaryData.Length;
            var orm = new ORM<RuntimeResource>();
            orm.Store(runtimeResource);

            File.Delete(tempFilePath);
            Directory.Delete(tempFolder.FullName, true);
        }

        /// <summary>
        /// Returns true when any "*-Default.less" file differs from its counterpart without the
        /// suffix, for example "site-Default.less" compared with "site.less". All pairs are
        /// compared, even after a difference has been found.
        /// </summary>
        private static bool HaveLessStylesBeenModified(string lessFilesDirectoryPath)
        {
            var cloneFiles = Directory.GetFiles(lessFilesDirectoryPath, "*-Default.less");
            bool modified = false;

            foreach (var file in cloneFiles)
            {
                var originalFile = file.Replace("-Default", "");

                if (!FileUtilities.AreFilesTheSame(file, originalFile, false))
                {
                    modified = true;
                }
            }

            return modified;
        }
    }
}
