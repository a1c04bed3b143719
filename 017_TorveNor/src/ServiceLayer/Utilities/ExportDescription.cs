/*
 * Describes one exported object for data-contract serialization and locates export files on disk.
 * Instances carry identity, folder placement, dependencies and import flags. The static helpers
 * resolve the local Export base and a timestamped History folder, list every import directory, and
 * find a .decObj file by its bracketed id. They cache what each directory scan sees in fileMap for
 * 60 seconds.
 */
using TorveNor.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Data;
using System.IO;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.Folder;

namespace TorveNor.ServiceLayer.Utilities
{
    [DataContract]
    public class ExportDescription
    {
        [DataMember]
        public String Name { get; set; }
        [DataMember]
        public String ParentFolderId { get; set; }
        [DataMember]
        public String ParentFolderPath { get; set; }
        [DataMember]
        public String TypeName { get; set; }
        [DataMember]
        public String ShortTypeName { get; set; }
        [DataMember]
        public String Id { get; set; }
        [DataMember]
        public String ExportedBy { get; set; }
        [DataMember]
        public DateTime ExportedOn { get; set; }
        [DataMember]
        public string PlatformVersion { get; set; }
        [DataMember]
        public ExportDependency[] DependsOn { get; set; }
        [DataMember]
        public ExportAssemblyDependency[] DependsOnAssemblies { get; set; }
        [DataMember]
        public bool StructureImport { get; set; }
        [DataMember]
        public bool DependsOnStructures { get; set; }
        [DataMember]
        public long Size { get; set; }
        /// <summary>
        /// Not a DataMember, like RelatedData below, so these bytes are dropped when the
        /// description goes through the data contract serializer.
        /// </summary>
        public byte[] Data { get; set; }
        public byte[] RelatedData { get; set; }
        [DataMember]
        public bool RequiresApproval { get; set; }
        [DataMember]
        public bool OverridingImport { get; set; }
        [DataMember]
        public string ModuleName { get; set; }
        [DataMember]
        public int ImportOrder { get; set; }
        [DataMember]
        public DateTime? ModifiedOn { get; set; }
        [DataMember]
        public string BehaviorTypeName { get; set; }
        [DataMember]
        public ExportValidationData[] ValidationData { get; set; }
        [DataMember]
        public string AllTagsData { get; set; }
        [DataMember]
        public string RelatedIds { get; set; }
        [DataMember]
        public ServiceLayer.Services.Tagging.TagData[] TagData { get; set; }


        /// <summary>
        /// Creates the Export folder under Settings.InstanceSettings.BaseDirectory on demand, so
        /// callers can rely on it existing.
        /// </summary>
        public static DirectoryInfo GetLocalExportDirectoryBase()
        {
            DirectoryInfo baseDir = new DirectoryInfo(Path.Combine(Settings.InstanceSettings.BaseDirectory, "Export"));
            if (!baseDir.Exists)
            {
                baseDir.Create();
            }

            return baseDir;
        }

        public static DirectoryInfo GetHistoryFolderDirectory()
        {
            DateTime now = DateUtilities.Now();
            // The folder name is two-digit month and day, then the year, then two-digit hour,
            // minute and second, joined by hyphens; calls within the same second get the same
            // existing folder back.
            string format = string.Format("{0:d2}-{1:d2}-{2}-{3:d2}-{4:d2}-{5:d2}", now.Month, now.Day, now.Year, now.Hour, now.Minute, now.Second);
            // A backslash is appended literally before History, and building the base through
            // GetLocalExportDirectoryBase also creates Export if it is missing.
            string importHistoryFolder = Path.Combine(GetLocalExportDirectoryBase().FullName + "\\History", format);
            if (System.IO.Directory.Exists(importHistoryFolder))
            {
                return new DirectoryInfo(importHistoryFolder);
            }
            else
            {
                return System.IO.Directory.CreateDirectory(importHistoryFolder);
            }
        }

        /// <summary>
        /// Shared cache of scope+id or folder+id to FileInfo, with a 60 second time bound. Entries are
        /// filled for every scanned file, not only the one sought.
        /// </summary>
        internal static TimeBoundCache<string, object> fileMap = new TimeBoundCache<string, object>(TimeSpan.FromSeconds(60), TimeSpan.FromSeconds(60));

        /// <summary>
        /// Begin searching for a file with the specified id. Includes the path with the potential to narrow down the search if known.
        /// </summary>
        /// <param name="id">The object id to search for.</param>
        /// <param name="includeLocal">Whether the local Export directory is searched when no directory is given.</param>
        /// <param name="directoryName">(optional) Directory to search in. If not specified, all import directories are searched.</param>
        /// <returns>file handle for the specified id [if search succeeds]</returns>
        public static FileInfo GetObjectFileById(string id, bool includeLocal, string directoryName)
        {
            if (id == null)
            {
                return null;
            }

            // Normalises the id to the same bracketed form that is cut from file names below, so
            // cache keys and comparisons line up.
            id = GetFileId(id);
            if (directoryName == null)
            {
                // Separate key prefixes keep searches with and without the local directory from
                // sharing cache entries, since their directory sets differ.
                string scopePrefix = includeLocal ? "|local|" : "|";
                object result = fileMap[scopePrefix + id];
                // A null from the cache counts as a miss and triggers a full scan of every import
                // directory.
                if (result == null)
                {
                    DirectoryInfo[] di = GetAllImportDirectories(includeLocal);

                    foreach (DirectoryInfo d in di)
                    {
                        FileInfo[] files = d.GetFiles();
                        foreach (FileInfo fi in files)
                        {
                            if (fi.FullName.EndsWith(".decObj"))
                            {
                                // Splitting the full path on both brackets with empty parts
                                // removed puts the id second; e.g. C:\Export\Order [abc-123]
                                // v2.decObj yields "C:\Export\Order ", "abc-123" and " v2.decObj",
                                // so fileId is "[abc-123]". Names with fewer than three parts are
                                // skipped.
                                string[] split = fi.FullName.Split(new string[] { "[", "]" }, StringSplitOptions.RemoveEmptyEntries);
                                if (split.Length >= 3)
                                {
                                    string fileId = "[" + split[1] + "]";
                                    // Each scanned file is cached before the match test, so one
                                    // scan warms the cache for later ids; files after the match
                                    // are not reached.
                                    fileMap[scopePrefix + fileId] = fi;
                                    if (fileId == id) return fi;
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Only FileInfo values are returned; any other cached object yields null.
                    if (result is FileInfo)
                    {
                        return (FileInfo)result;
                    }
                    return null;
                }
            }
            else
            {
                // The key is the directory string followed by the id, so the same id in different
                // directories is cached separately.
                object result = fileMap[directoryName + id];
                if (result == null)
                {
                    // A missing directory yields null without caching anything.
                    if (System.IO.Directory.Exists(directoryName))
                    {
                        DirectoryInfo d = new DirectoryInfo(directoryName);
                        FileInfo[] files = d.GetFiles();
                        foreach (FileInfo fi in files)
                        {
                            if (fi.FullName.EndsWith(".decObj"))
                            {
                                string[] split = fi.FullName.Split(new string[] { "[", "]" }, StringSplitOptions.RemoveEmptyEntries);
                                if (split.Length >= 3)
                                {
                                    string fileId = "[" + split[1] + "]";
                                    fileMap[directoryName + fileId] = fi;
                                    if (fileId == id) return fi;
                                }
                            }
                        }
                    }
                }
                else
                {
                    if (result is FileInfo)
                    {

                        return (FileInfo)result;
                    }
                    return null;
                }
            }
            // Reached when no file matched; nothing is cached for the id, so each later lookup for
            // it rescans.
            return null;
        }

		/// <summary>
		/// Result order is the local Export base, then its direct subfolders except History, then
		/// each module's ImportedObjects and ImportedObjects.Expanded folders when present. Only
		/// one level below the local base is included, and the Modules folder under
		/// BaseDirectoryConstant.BaseDirectory is created if absent.
		/// </summary>
		public static DirectoryInfo[] GetAllImportDirectories(bool includeLocalDir)
		{
			List<DirectoryInfo> directories = new List<DirectoryInfo>();
			if (includeLocalDir)
	        {
	            DirectoryInfo baseDir = GetLocalExportDirectoryBase();
	            directories.Add(baseDir);
	            if (baseDir.GetDirectories() != null && baseDir.GetDirectories().Length > 0)
	            {
	                directories.AddRange(baseDir.GetDirectories().Where(di => di.Name != "History") );
	            }
	        }

			DirectoryInfo moduledDirectories = new DirectoryInfo(Path.Combine(BaseDirectoryConstant.BaseDirectory, "Modules"));
			if (!moduledDirectories.Exists)
			{
				System.IO.Directory.CreateDirectory(moduledDirectories.FullName);
			}

			// Now find the 'ImportedObjects' directories of all modules
			foreach (DirectoryInfo moduleDir in moduledDirectories.GetDirectories())
			{
				if (System.IO.Directory.Exists(Path.Combine(moduleDir.FullName, "ImportedObjects")))
				{
					directories.Add(new DirectoryInfo( Path.Combine(moduleDir.FullName, "ImportedObjects") ));
				}
                if (System.IO.Directory.Exists(Path.Combine(moduleDir.FullName, "ImportedObjects.Expanded")))
                {
                    directories.Add(new DirectoryInfo(Path.Combine(moduleDir.FullName, "ImportedObjects.Expanded")));
                }
			}

			return directories.ToArray();
		}

        /// <summary>
        /// Strips characters via StringUtils.StripInvalidCharactersFromLanguageName and wraps the
        /// result in square brackets; e.g. abc becomes [abc] when nothing is stripped.
        /// </summary>
        public static string GetFileId(string id)
        {
           return "[" + StringUtils.StripInvalidCharactersFromLanguageName(id) + "]";
        }
        
    }

    /// <summary>
    /// Data-contract entry for one entity an export depends on, identified by id, name and type
    /// names; IsDeclaredDependency flags the entries marked as declared.
    /// </summary>
    [DataContract]
    public class ExportDependency
    {
        [DataMember]
        public string Id { get; set; }
        [DataMember]
        public string Name { get; set; }
        [DataMember]
        public string TypeName { get; set; }
        [DataMember]
        public string ShortTypeName { get; set; }
        [DataMember]
        public string BehaviorTypeName { get; set; }
        [DataMember]
        public bool IsDeclaredDependency { get; set; }
    }
}
