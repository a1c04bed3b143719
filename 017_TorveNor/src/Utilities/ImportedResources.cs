using TorveNor;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer;
using static TorveNor.ServiceLayer.Settings;
using TorveNor.ServiceLayer.Utilities;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Xml.Serialization;

namespace TorveNor.Utilities
{
    /// <summary>
    /// Utility class for fetching, modifying, adding and removing resources that are already imported to the system.
    /// </summary>
    public class ImportedResources
    {
        private static Log log = new Log("Server");

        private string importFileName;
        private string directoryPath;
        private Dictionary<string, ImportedResourceData> resourceByFileName = new Dictionary<string, ImportedResourceData>();

        /// <summary>
        /// Creates an instance of ImportedResources
        /// </summary>
        /// <param name="directoryPath">Directory where the imported resources reside.</param>
        public ImportedResources(string directoryPath) : this(directoryPath, null)
        {
        }

        /// <summary>
        /// Creates an instance of ImportedResources
        /// </summary>
        /// <param name="directoryPath">Directory where the imported resources reside.</param>
        /// <param name="importFileName">Filename that hold info on all imported resources. If null, then 
        /// the configured imported resource file name will be used.</param>
        public ImportedResources(string directoryPath, string importFileName)
        {
            if (directoryPath == null)
                throw new ArgumentNullException(nameof(directoryPath));
            // When importFileName is null, the configured name is used. The directory and this
            // name together form the path that keys the database rows.
            this.importFileName = importFileName ?? InstanceSettings.ImportedResourceFileName;
            this.directoryPath = directoryPath;
            log.Debug("reading all imported resources data");
            // The constructor touches the database, and possibly the XML file, so it can throw
            // LoggedException.
            Read();
        }

        /// <summary>
        /// Checks whether a resource exists and hasn't been modified. 
        /// </summary>
        /// <param name="fileInfo">File to check.</param>
        /// <returns>Returns whether the resource exists and hasn't been modified.</returns>
        public bool ContainsResource(FileInfo fileInfo)
        {
            log.Debug("looking for imported resource {0}", ImportedResourceData.Create(fileInfo));
            // A file counts as imported only if its lower-cased name is known and its name, size
            // and last write time still match the stored entry. A file that was changed after
            // import reports false here and is listed again as non-imported.
            return resourceByFileName.ContainsKey(fileInfo.Name.ToLower()) && resourceByFileName[fileInfo.Name.ToLower()].Equals(fileInfo);
        }

        /// <summary>
        /// Checks whether a resource exists. 
        /// </summary>
        /// <param name="filename">File to check.</param>
        /// <returns>Returns whether the resource exists.</returns>
        public bool ContainsResource(string filename)
        {
            // This overload checks only the name, so it returns true even if the file has changed
            // since it was recorded.
            return resourceByFileName.ContainsKey(filename.ToLower());
        }

        /// <summary>
        /// Add an existing resource. It becomes an imported resource. Note : the resource won't be added if there's already 
        /// a resource with the same filename in the imported resources.
        /// </summary>
        /// <param name="fileInfo">File to add.</param>
        public void AddResource(FileInfo fileInfo)
        {
            if (fileInfo == null)
                throw new ArgumentNullException(nameof(fileInfo));
            ImportedResourceData data = ImportedResourceData.Create(fileInfo);
            // The key is the lower-cased name, so adding a name that differs only in case from an
            // existing entry is rejected.
            if (resourceByFileName.ContainsKey(data.FileName.ToLower()))
                throw new LoggedException("imported resource filename already exists. filename : " + data.FileName);
            resourceByFileName.Add(data.FileName.ToLower(), data);
            // Every change writes the whole set back and then reloads it, so the in-memory state
            // always reflects what was stored.
            SaveAndRead();
        }

        /// <summary>
        /// Updates an imported resource. Fails if the resource doesn't exist yet.
        /// </summary>
        /// <param name="fileInfo">File to update.</param>
        public void UpdateResource(FileInfo fileInfo)
        {
            if (fileInfo == null)
                throw new ArgumentNullException(nameof(fileInfo));
            ImportedResourceData data = ImportedResourceData.Create(fileInfo);
            if (resourceByFileName.ContainsKey(data.FileName.ToLower()))
            {
                // This replaces the stored size and time with the file's current values, so the
                // file counts as imported again.
                resourceByFileName[data.FileName.ToLower()] = data;
                log.Debug("saving imported resources data changes");
                SaveAndRead();
            }
            else
                throw new LoggedException("imported resource filename does not exist. filename : " + data.FileName);
        }

        /// <summary>
        /// Removes an imported resource. The resource is not deleted, but it will be unknown to the system providing the list of imported resources.
        /// </summary>
        /// <param name="filename">Filename to remove (extension included).</param>
        public void RemoveResource(string filename)
        {
            if (filename == null)
                throw new ArgumentNullException(nameof(filename));
            if (!resourceByFileName.ContainsKey(filename.ToLower()))
                throw new LoggedException("resource " + filename + " was not found");
            log.Debug("removing resource {0}", filename);
            // Only the record is removed; the file on disk is left untouched.
            resourceByFileName.Remove(filename.ToLower());
            SaveAndRead();
        }

        /// <summary>
        /// Gets an array of all unimported resources
        /// </summary>
        /// <returns>Array of all unimported resources</returns>
        public FileInfo[] GetAllNonImportedResources()
        {
            return GetAllNonImportedResources(null);
        }

        /// <summary>
        /// Gets an array of all unimported resources
        /// </summary>
        /// <param name="pattern">Filter pattern. If null, "*.*" will be used.</param>
        /// <returns>Array of all unimported resources</returns>
        public FileInfo[] GetAllNonImportedResources(string pattern)
        {
            // By default every *.xml file is excluded, not only the import file. The import file
            // itself is excluded only when exclude is passed as null explicitly.
            return GetAllNonImportedResources(pattern, "*.xml");
        }

        /// <summary>
        /// Gets an array of all unimported resources
        /// </summary>
        /// <param name="pattern">Filter pattern. If null, "*.*" will be used.</param>
        /// <param name="exclude">Pattern to exclude. If null it will be importFileName value.</param>
        /// <returns>Array of all unimported resources</returns>
        public FileInfo[] GetAllNonImportedResources(string pattern, string exclude)
        {
            if (pattern == null)
                pattern = "*.*";
            log.Debug("iterating files in directory {0} matching pattern {1}", directoryPath, pattern);
            if (exclude == null)
                exclude = importFileName;
            // Excluded files are matched by their full path strings from the same directory
            // listing, so the comparison is exact and ignores case differences only if the file
            // system returns identical strings.
            string[] excludedFiles = Directory.GetFiles(directoryPath, exclude);
            List<FileInfo> resources = new List<FileInfo>();
            // Checks for any new files modified after the last save, and adds them to the list of returned files
            foreach (string file in Directory.GetFiles(directoryPath, pattern))
            {
                FileInfo fileInfo = new FileInfo(file);

                if (!excludedFiles.Contains(file))
                {
                    // if file was not already imported :
                    if (!ContainsResource(fileInfo))
                    {
                        log.Debug("resource {0} is not imported", ImportedResourceData.Create(fileInfo));
                        resources.Add(fileInfo);
                    }
                    else
                        log.Debug("resource {0} is already imported", ImportedResourceData.Create(fileInfo));
                }
            }
            return resources.ToArray();
        }

        /// <summary>
        /// Gets an array of all imported resources
        /// </summary>
        /// <returns>Array of all imported resources</returns>
        public FileInfo[] GetAllImportedResources()
        {
            return GetAllImportedResources(null);
        }

        /// <summary>
        /// Gets an array of all imported resources
        /// </summary>
        /// <param name="pattern">Filter pattern. If null, "*.*" will be used.</param>
        /// <returns>Array of all imported resources</returns>
        public FileInfo[] GetAllImportedResources(string pattern)
        {
            // By default every *.xml file is excluded, the same as in GetAllNonImportedResources.
            return GetAllImportedResources(pattern, "*.xml");
        }

        /// <summary>
        /// Gets an array of all imported resources
        /// </summary>
        /// <param name="pattern">Filter pattern. If null, "*.*" will be used.</param>
        /// <param name="exclude">Pattern to exclude. If null it will be importFileName value.</param>
        /// <returns>Array of all imported resources</returns>
        public FileInfo[] GetAllImportedResources(string pattern, string exclude)
        {
            if (pattern == null)
                pattern = "*.*";
            log.Debug("iterating files in directory {0} matching pattern {1}", directoryPath, pattern);
            if (exclude == null)
                exclude = importFileName;
            string[] excludedFiles = Directory.GetFiles(directoryPath, exclude);
            List<FileInfo> resources = new List<FileInfo>();
            // Finds the files that are already imported and unchanged, and adds them to the list of returned files
            foreach (string file in Directory.GetFiles(directoryPath, pattern))
            {
                FileInfo fileInfo = new FileInfo(file);
                if (!excludedFiles.Contains(file))
                {
                    // if file is already imported :
                    if (!ContainsResource(fileInfo))
                    {
                        log.Debug("resource {0} is not imported", ImportedResourceData.Create(fileInfo));
                    }
                    else
                    {
                        log.Debug("resource {0} is already imported", ImportedResourceData.Create(fileInfo));
                        resources.Add(fileInfo);
                    }
                }
            }
            return resources.ToArray();
        }

        //STATIC METHODS:
        private static bool ensureImportedResourcesTableStructureRun = false;

        /// <summary>
        /// Ensures the importedresourcesdata SQL table exists.
        /// </summary>
        private static void EnsureImportedResourcesTableStructure()
        {
            // This static flag skips the schema check after the first success in the process. It
            // is set only after CheckTableStructure succeeds, so a failed check is tried again on
            // the next call. The flag has no lock, so concurrent first calls may both run the
            // check.
            if (ensureImportedResourcesTableStructureRun)
                return;
            try
            {
                TableStructure tableStructure = new TableStructure
                {
                    TableName = "importedresourcesdata",
                    Fields =
                    {
                        new TableStructure.TableFieldStructure("imported_resource_id", typeof(string), (new KeyFieldConverter()).GetSqlDataType(), false, null),
                        new TableStructure.TableFieldStructure("path", typeof(string), (new TextFieldConverter()).GetSqlDataType(), true, null),
                        new TableStructure.TableFieldStructure("filename", typeof(string), false, null),
                        new TableStructure.TableFieldStructure("file_size", typeof(long), false, null)
                        {
                            RenamedFromName = "size"
                        },
                        new TableStructure.TableFieldStructure("lastmodified",  typeof(DateTime), false, null)
                    },
                    Indexes =
                    {
                        new TableStructure.TableIndex("PK_imported_resource_id", new string[]{ "imported_resource_id" }, true) { IndexIsPrimary = true }
                    }
                };

                DynamicORM.DatabaseDriver.CheckTableStructure(DynamicORM.ConnectionString, tableStructure, true);
            }
            catch (Exception ex)
            {
                throw new LoggedException("Error creating 'importedresourcesdata' table", ex);
            }
            ensureImportedResourcesTableStructureRun = true;
        }

        /// <summary>
        /// Gets an imported resource data (filename, size, and last modified date) in the database corresponding to this path
        /// and fileName (if set)
        /// </summary>
        /// <param name="path">The file path</param>
        /// <param name="fileName">optional - the file name, if null any imported resource 
        /// for this path may be returned.</param>
        /// <returns>The first matching imported resource, or null if there is none.</returns>
        public static ImportedResourceData GetImportedDataSourceForPathAndFileName(string path, string fileName)
        {
            List<ImportedResourceData> results = GetImportedDataSourcesForPath(path, fileName);
            if (results != null && results.Count > 0)
            {
                // The database query has no ordering, so "first" is whatever order the database
                // returns.
                return results[0];
            }
            return null;
        }

        /// <summary>
        /// Gets a list of imported resources for this path from the database, returning null
        /// if there are no imported resources.
        /// </summary>
        /// <param name="path">The file path</param>
        /// <param name="fileName">optional - the file name, if null all imported resources 
        /// for this path will be returned.</param>
        /// <returns>A list of Imported resources.</returns>
        public static List<ImportedResourceData> GetImportedDataSourcesForPath(string path, string fileName = null)
        {
            EnsureImportedResourcesTableStructure();

            DynamicORM get = new DynamicORM();

            // Backslashes are normalised the same way in store, query and delete, so a path
            // written with either separator matches the same rows.
            if (!String.IsNullOrEmpty(path))
                path = path.Replace('\\', '/');

            SimpleSelectStatement select = new SimpleSelectStatement("importedresourcesdata");
            // With no file name, every row for the path is returned. A name is compared exactly as
            // given, with no lower-casing.
            if (!String.IsNullOrEmpty(fileName))
            {
                select.WhereSets.Add(new AndWhereSet(
                         new FieldWhereCondition("path", QueryMatchType.Equals, path)
                         {
                             FieldConverter = new TextFieldConverter()
                         },
                         new FieldWhereCondition("filename", QueryMatchType.Equals, fileName)
                    ));
            }
            else
            {
                select.WhereSets.Add(new AndWhereSet(
                         new FieldWhereCondition("path", QueryMatchType.Equals, path)
                         {
                             FieldConverter = new TextFieldConverter()
                         }
                    ));
            }
            DataSet result = get.RunQuery(select);

            if (result != null && result.Tables.Count > 0 && result.Tables[0].Rows != null && result.Tables[0].Rows.Count > 0)
            {
                List<ImportedResourceData> resultList = new List<ImportedResourceData>();
                foreach (DataRow row in result.Tables[0].Rows)
                {
                    ImportedResourceData dr = new ImportedResourceData();
                    dr.FileName = row.Field<string>("filename");
                    // A null file_size reads back as 0. The value is converted through ChangeType
                    // because the database driver may return an integer type other than long.
                    dr.Size = row.IsNull("file_size") ? 0 : (long)Convert.ChangeType(row["file_size"], typeof(long));
                    dr.LastModified = row.Field<DateTime>("lastmodified");
                    resultList.Add(dr);
                }

                return resultList;
            }
            else
            {
                // This returns null rather than an empty list when nothing matches. Read relies on
                // that to fall back to the XML file.
                return null;
            }
        }

        /// <summary>
        /// Reads the imported resource data from the database, falling back to the associated configuration file.
        /// </summary>
        private void Read()
        {
            EnsureImportedResourcesTableStructure();
            // Clearing first means a failed read leaves the set empty, not partly stale.
            resourceByFileName.Clear();
            // Rows are keyed by the full path of the import file, with backslashes turned into
            // forward slashes when stored. Two instances share data only if directory and import
            // file name combine to the same path.
            string path = Path.Combine(directoryPath, importFileName);

            log.Debug("fetching all imported resources data from {0}", path);

            // A null result means the table has no rows for this path. In that case the older XML
            // list is used. An empty XML list also gives an empty set, so the first Save moves the
            // data into the database.
            List<ImportedResourceData> list = GetImportedDataSourcesForPath(path);

            // Adds imported resources
            if (list == null)
            {
                if (File.Exists(path))
                {
                    // The stream is closed in finally, and a close failure is only logged so that
                    // it does not hide the deserialise result or error.
                    Stream stream = File.OpenRead(path);
                    try
                    {
                        XmlSerializer serializer = XmlSerializerFactory.GetSerializerForType(typeof(List<ImportedResourceData>));
                        log.Debug("deserializing List<ImportedServiceData>");
                        list = (List<ImportedResourceData>)serializer.Deserialize(stream);
                        // Deserialize can return null for an empty root, which is treated as an
                        // empty list.
                        if (list == null)
                        {
                            log.Warn("deserialized object is null");
                            list = new List<ImportedResourceData>();
                        }
                    }
                    catch (Exception ex)
                    {
                        throw new LoggedException("error fetching imported resources data", ex);
                    }
                    finally
                    {
                        try
                        {
                            stream.Close();
                        }
                        catch (Exception ex)
                        {
                            log.Error(ex, "error closing imported resources file " + path);
                        }
                    }
                }
                else
                {
                    log.Warn("imported resources file does not exist");
                    list = new List<ImportedResourceData>();
                }
            }

            // Keys are lower-cased names, so entries that differ only in case collapse into one,
            // and the last one read wins.
            foreach (ImportedResourceData resourceData in list)
            {
                log.Debug("imported resource : {0}", resourceData);
                // A null name cannot be lower-cased into a key, so it aborts the whole read and
                // the in-memory set stays cleared.
                if (resourceData.FileName == null)
                    throw new LoggedException("invalid imported resources file. Filename cannot be null");
                // A duplicate is logged rather than thrown, so a list with repeated names still
                // loads.
                if (!resourceByFileName.ContainsKey(resourceData.FileName.ToLower()))
                {
                    resourceByFileName.Add(resourceData.FileName.ToLower(), resourceData);
                }
                else
                {
                    log.Debug("invalid imported resources file. Duplicated resource filename '" + resourceData.FileName + "'");
                    resourceByFileName[resourceData.FileName.ToLower()] = resourceData;
                }
            }
        }

        /// <summary>
        /// Deletes imported resources by path (optionally - fileName, if not set all resources at that path
        /// will be deleted.)
        /// </summary>
        public static void DeleteImportedResources(string path, string fileName = null)
        {
            DynamicORM get = new DynamicORM();
            if (!String.IsNullOrEmpty(path))
                path = path.Replace('\\', '/');

            DeleteStatement updateQuery = new DeleteStatement
            {
                TableName = "importedresourcesdata",
            };
            if (!String.IsNullOrEmpty(fileName))
            {
                updateQuery.WhereSets.Add(new AndWhereSet(
                    new FieldWhereCondition("path", QueryMatchType.Equals, path)
                    {
                        FieldConverter = new TextFieldConverter()
                    },
                    new FieldWhereCondition("filename", QueryMatchType.Equals, fileName)
                ));
            }
            else
            {
                updateQuery.WhereSets.Add(new AndWhereSet(
                    new FieldWhereCondition("path", QueryMatchType.Equals, path)
                    {
                        FieldConverter = new TextFieldConverter()
                    }
                 ));
            }
            get.RunCommand(new NoResultStatementQuery(updateQuery));
        }

        /// <summary>
        /// Saves all imported resources to the database under the path defined by importFileName.
        /// </summary>
        private void Save()
        {
            EnsureImportedResourcesTableStructure();
            string path = Path.Combine(directoryPath, importFileName);
            log.Debug("storing all imported resources data to {0}", path);
            List<ImportedResourceData> list = new List<ImportedResourceData>();
            foreach (string name in resourceByFileName.Keys)
            {
                list.Add(resourceByFileName[name]);
            }
            try
            {

                // First delete the ones that all there
                ImportedResources.DeleteImportedResources(path);

                // Now add the new ones back
                foreach (ImportedResourceData importedResourceData in list)
                {
                    ImportedResources.StoreImportedDataResource(path, importedResourceData);
                }

                // With no rows left, Read falls back to the older XML list, so that list is emptied too
                if (list.Count == 0 && File.Exists(path))
                {
                    using (Stream stream = File.Create(path))
                        XmlSerializerFactory.GetSerializerForType(typeof(List<ImportedResourceData>)).Serialize(stream, list);
                }
            }
            catch (Exception ex)
            {
                throw new LoggedException("error storing imported resources data", ex);
            }
        }

        public static void StoreImportedDataResource(string path, ImportedResourceData importedResourceData)
        {
            if (!String.IsNullOrEmpty(path))
                path = path.Replace('\\', '/');

            DynamicORM get = new DynamicORM();
            InsertStatement insertImport = new InsertStatement("importedresourcesdata");
            // Each insert gets a fresh GUID key. Storing the same file twice therefore creates two
            // rows rather than replacing one.
            insertImport.Values.Add(new FieldSetValue("imported_resource_id", Guid.NewGuid().ToString(), ORMHelper.GetKeyFieldConverter()));
            insertImport.Values.Add(new FieldSetValue("path", path));
            insertImport.Values.Add(new FieldSetValue("filename", importedResourceData.FileName));
            insertImport.Values.Add(new FieldSetValue("file_size", importedResourceData.Size));
            insertImport.Values.Add(new FieldSetValue("lastmodified", importedResourceData.LastModified));
            get.RunUpdateQuery(insertImport);
        }

        /// <summary>
        /// Saves all imported resources, then reads them back to refresh the in-memory data.
        /// </summary>
        private void SaveAndRead()
        {
            try
            {
                Save();
            }
            catch (Exception ex)
            {
                // Save and Read failures are wrapped separately, so the message shows which phase
                // failed. After a save failure, memory holds changes the database may lack.
                throw new LoggedException("error saving imported resources data changes", ex);
            }
            log.Debug("refreshing imported resources data changes");
            try
            {
                Read();
            }
            catch (Exception ex)
            {
                throw new LoggedException("error reading imported resources data changes", ex);
            }
        }
    }

    /// <summary>
    /// Data needed to resist referencing to already imported resources utility class.
    /// </summary>
    [Serializable]
    public class ImportedResourceData
    {
        private DateTime lastModified;
        private long size;
        private string fileName;

        /// <summary>
        /// FileName
        /// </summary>
        public string FileName
        {
            get
            {
                return fileName;
            }
            set
            {
                fileName = value;
            }
        }

        /// <summary>
        /// Date the file was last modified
        /// </summary>
        public DateTime LastModified
        {
            get
            {
                return lastModified;
            }
            set
            {
                lastModified = value;
            }
        }

        /// <summary>
        /// File size
        /// </summary>
        public long Size
        {
            get { return size; }
            set { size = value; }
        }

        /// <summary>
        /// Checks whether this ImportedResourceData equals another ImportedResourceData.
        /// </summary>
        /// <param name="obj">Object to compare to.</param>
        /// <returns>Returns whether the two objects are equal.</returns>
        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;
            if (!(obj is ImportedResourceData))
                return false;
            // Equality ignores case on the file name and compares times through
            // DateUtilities.IsFileTimeEqualToDBTime rather than exactly, so a time read back from
            // the database can still match the file's LastWriteTime. Size must match exactly.
            return (string.Equals((obj as ImportedResourceData).fileName,
                fileName, StringComparison.CurrentCultureIgnoreCase) &&
                DateUtilities.IsFileTimeEqualToDBTime((obj as ImportedResourceData).lastModified, lastModified) &&
                (obj as ImportedResourceData).size == size);
        }

        /// <summary>
        /// Checks whether this ImportedResourceData equals the data of a file.
        /// </summary>
        /// <param name="fileInfo">FileInfo to compare to.</param>
        /// <returns>Returns whether the two objects are equal.</returns>
        public bool Equals(FileInfo fileInfo)
        {
            if (fileInfo == null)
                throw new ArgumentNullException(nameof(fileInfo));
            // This builds a snapshot of the file and uses the loose name and time comparison in
            // the object overload.
            return (Create(fileInfo)).Equals(this);
        }

        /// <summary>
        /// Creates an ImportedResourceData from a FileInfo object.
        /// </summary>
        /// <param name="fileInfo">FileInfo to use.</param>
        /// <returns>Returns the ImportedResourceData equivalent.</returns>
        public static ImportedResourceData Create(FileInfo fileInfo)
        {
            return new ImportedResourceData
            {
                Size = fileInfo.Length,
                LastModified = fileInfo.LastWriteTime,
                FileName = fileInfo.Name
            };
        }

        /// <summary>
        /// converts this into a string.
        /// </summary>
        /// <returns>Returns this represented as a string</returns>
        public override string ToString()
        {
            return String.Format("{0}, {1}, last modified {2}", fileName == null ? "(NULL)" : fileName, size, lastModified);
        }

        /// <summary>
        /// Gets the hash code of this.
        /// </summary>
        /// <returns>returns ToString().GetHashCode()</returns>
        public override int GetHashCode()
        {
            // The hash comes from ToString, which uses the exact name case and exact time, while
            // Equals ignores case and compares times loosely. Two equal instances can therefore
            // hash differently, so keying a hashed collection on this type needs care.
            return (ToString()).GetHashCode();
        }
    }
}
