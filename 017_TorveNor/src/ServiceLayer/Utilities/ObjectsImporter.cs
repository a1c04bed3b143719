/*
 * Runs one import of exported objects, each described by an ExportDescription read from a .decObj
 * file. Files given as bytes or zip entries are first written into a per-session temporary
 * directory; files in a directory are read where they lie. Descriptions are kept one per object id
 * until EvaluateCurrentImport turns them into ImportSessionEntity records with their issues,
 * carrying over the skip marks and resolutions kept in this object. FinishImport evaluates once
 * more, stores the objects that are not skipped under the thread-wide import flag and ends the
 * session, so StartImport must run before any further Add call.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using TorveNor.Data.DataTypes;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.ImportExport;
using TorveNor.Utilities;

namespace TorveNor.ServiceLayer.Utilities
{
    /// <summary>
    /// One import session of exported objects (.decObj files, alone or in a zip): StartImport,
    /// then any number of Add calls, then FinishImport, which stores the objects. In between,
    /// EvaluateCurrentImport lists each object with its issues (missing folder or dependency), and
    /// the issues can be resolved or the objects skipped.
    /// </summary>
    public class ObjectsImporter
    {
        private const string OBJECT_FILE_EXTENSION = ".decObj";

        private static Log log = new Log(typeof(ObjectsImporter));

        /// <summary>
        /// Each thread sees its own flag, starting false, so an import on one thread does not
        /// change how saves behave on others.
        /// </summary>
        [ThreadStatic]
        private static bool isInImportSession;

        /// <summary>
        /// True on the thread that is storing imported objects, so save hooks can tell an import
        /// from an ordinary save.
        /// </summary>
        public static bool IsInImportSession
        {
            get { return isInImportSession; }
            set { isInImportSession = value; }
        }

        /// <summary>
        /// One entry per object id, in the order added; every evaluation starts from this list.
        /// </summary>
        private readonly List<ExportDescriptionInfo> descriptions = new List<ExportDescriptionInfo>();
        /// <summary>
        /// Object ids, not session ids, so the marks survive re-evaluation, which rebuilds all
        /// ImportSessionEntity records.
        /// </summary>
        private readonly HashSet<string> skippedIds = new HashSet<string>();
        /// <summary>
        /// Keyed by ResolutionKey(object id, missing item id); FillIssue puts these back on the
        /// freshly built issues at each evaluation.
        /// </summary>
        private readonly Dictionary<string, ImportSessionResolution> resolutions = new Dictionary<string, ImportSessionResolution>();
        /// <summary>
        /// The result of the last evaluation, empty until one runs; FindEntity and the skip and
        /// resolution methods look here, so session ids are known only after an evaluation.
        /// </summary>
        private ImportSessionEntity[] sessionEntities = new ImportSessionEntity[0];
        /// <summary>
        /// Set by StartImport and cleared when FinishImport ends; Add, evaluation and finish calls
        /// throw without it.
        /// </summary>
        private bool started;

        public ObjectsImporter()
        {
            // A new id per importer; it names the temporary directory, and StartImport keeps it,
            // so one importer always uses the same directory.
            ImportSessionId = Guid.NewGuid().ToString();
            ErrorMessageList = new List<string>();
        }

        public string ImportSessionId { get; set; }

        /// <summary>
        /// The folder that objects whose parent is missing go into (see ImportOptions).
        /// </summary>
        public string ParentFolderId { get; set; }

        public ImportOptions ImportOptions { get; set; }

        /// <summary>
        /// Told about every object that fails to be stored.
        /// </summary>
        public IImportExceptionHandler ImportHandler { get; set; }

        /// <summary>
        /// Cleared by StartImport; collects unreadable files, unresolved issues and store failures.
        /// </summary>
        public List<string> ErrorMessageList { get; private set; }

        #region directories

        /// <summary>
        /// The Import folder under the instance base directory, created on first use.
        /// </summary>
        public static DirectoryInfo GetLocalImportDirectoryBase()
        {
            DirectoryInfo baseDir = new DirectoryInfo(Path.Combine(Settings.InstanceSettings.BaseDirectory, "Import"));
            if (!baseDir.Exists)
            {
                baseDir.Create();
            }
            return baseDir;
        }

        /// <summary>
        /// Where the files added to this session are kept until it finishes.
        /// </summary>
        public DirectoryInfo GetCurrentImportDirectory()
        {
            // Named by ImportSessionId under the temporary import directory, so concurrent
            // sessions keep their files apart; FinishImport deletes it.
            DirectoryInfo dir = new DirectoryInfo(Path.Combine(EntitySerializer.GetLocalTempImportDirectory().FullName, ImportSessionId));
            if (!dir.Exists)
            {
                dir.Create();
            }
            return dir;
        }

        #endregion

        #region session

        public void StartImport()
        {
            // Clears all state of an earlier session, including skip marks, resolutions and
            // messages, so a reused importer starts empty.
            descriptions.Clear();
            skippedIds.Clear();
            resolutions.Clear();
            sessionEntities = new ImportSessionEntity[0];
            ErrorMessageList.Clear();
            // Creates the session directory ahead of the first file.
            GetCurrentImportDirectory();
            started = true;
        }

        private void EnsureStarted()
        {
            if (!started)
                throw new LoggedException("Import is not started. Call StartImport first.");
        }

        public void AddObjectsFromFileData(FileData fileData, string moduleName = null)
        {
            if (fileData == null)
                throw new ArgumentNullException("fileData");
            // Only the file name decides: a name ending in .zip in any letter case is unpacked,
            // anything else, a null name included, is one object file.
            if (fileData.FileName != null && fileData.FileName.EndsWith(".zip", StringComparison.OrdinalIgnoreCase))
                AddObjectsFromZip(fileData.Contents, moduleName);
            else
                AddObjectsFile(fileData.FileName, fileData.Contents, moduleName);
        }

        public void AddObjectsFromFileData(byte[] data, string moduleName = null)
        {
            // Raw bytes are always one object file, never a zip; the saved copy gets a generated
            // name.
            AddObjectsFile(null, data, moduleName);
        }

        public void AddObjectsFromZip(FileData fileData, string moduleName = null)
        {
            if (fileData == null)
                throw new ArgumentNullException("fileData");
            AddObjectsFromZip(fileData.Contents, moduleName);
        }

        /// <summary>
        /// Every .decObj entry of the zip is added; other entries are ignored.
        /// </summary>
        public void AddObjectsFromZip(byte[] data, string moduleName = null)
        {
            EnsureStarted();
            if (data == null)
                throw new ArgumentNullException("data");
            using (ZipArchive zip = new ZipArchive(new MemoryStream(data), ZipArchiveMode.Read))
            {
                // Name is the entry's file name without its folder path, so .decObj files in zip
                // subfolders are found too; the match ignores case.
                foreach (ZipArchiveEntry entry in zip.Entries.Where(e => e.Name.EndsWith(OBJECT_FILE_EXTENSION, StringComparison.OrdinalIgnoreCase)))
                {
                    using (Stream stream = entry.Open())
                    using (MemoryStream buffer = new MemoryStream())
                    {
                        // Copied into memory because AddObjectsFile takes a byte array.
                        stream.CopyTo(buffer);
                        AddObjectsFile(entry.Name, buffer.ToArray(), moduleName);
                    }
                }
            }
        }

        /// <summary>
        /// Every .decObj file under the directory (subdirectories included) is added; a missing
        /// directory adds nothing.
        /// </summary>
        public void AddObjectsFromDirectory(string directory, string moduleName)
        {
            EnsureStarted();
            // Files here are described in place and not copied into the session directory; a given
            // moduleName replaces each object's own.
            if (!Directory.Exists(directory))
                return;
            foreach (string file in Directory.GetFiles(directory, "*" + OBJECT_FILE_EXTENSION, SearchOption.AllDirectories))
            {
                AddDescription(file, moduleName);
            }
        }

        private void AddObjectsFile(string fileName, byte[] data, string moduleName)
        {
            EnsureStarted();
            // Empty data is refused before anything is written.
            if (data == null || data.Length == 0)
                throw new ArgumentException("No data to import");
            // Path.GetFileName keeps only the last part of the given name, for example
            // 'exports/a.decObj' becomes 'a.decObj'; with no name a GUID plus the extension is
            // used.
            string name = Path.GetFileName(string.IsNullOrEmpty(fileName) ? Guid.NewGuid().ToString() + OBJECT_FILE_EXTENSION : fileName);
            // A fresh 32-digit GUID prefix keeps two files of the same name apart, so two
            // 'a.decObj' become '<guid1>_a.decObj' and '<guid2>_a.decObj'.
            string path = Path.Combine(GetCurrentImportDirectory().FullName, Guid.NewGuid().ToString("N") + "_" + name);
            File.WriteAllBytes(path, data);
            // The copy stays in the session directory until FinishImport removes it.
            AddDescription(path, moduleName);
        }

        /// <summary>
        /// A file that holds no readable description is reported in ErrorMessageList. A later
        /// file with the same object id replaces the earlier one.
        /// </summary>
        private void AddDescription(string path, string moduleName)
        {
            ExportDescription description = EntitySerializer.GetDescription(path);
            // A file that cannot be described adds nothing and does not throw, so the rest of a
            // batch goes on.
            if (description == null || string.IsNullOrEmpty(description.Id))
            {
                ErrorMessageList.Add("File '" + Path.GetFileName(path) + "' is not an exported object");
                return;
            }
            if (!string.IsNullOrEmpty(moduleName))
            {
                // A given moduleName overrides the one recorded in the file.
                description.ModuleName = moduleName;
            }
            // The replaced entry's position is lost: adding X (id 1), Y (id 2), then X' (id 1)
            // leaves [Y, X'].
            descriptions.RemoveAll(d => d.ExportDescription.Id == description.Id);
            descriptions.Add(new ExportDescriptionInfo { FileName = path, FileLength = new FileInfo(path).Length, ExportDescription = description });
        }

        /// <summary>
        /// Objects chosen elsewhere (for example from another session) join this one.
        /// </summary>
        public void AddExtraSessionEntities(ImportSessionEntity[] entities)
        {
            EnsureStarted();
            foreach (ImportSessionEntity entity in entities ?? new ImportSessionEntity[0])
            {
                // Null entries and entries without a description are passed over.
                if (entity == null || entity.DescriptionInfo == null || entity.DescriptionInfo.ExportDescription == null)
                    continue;
                string id = entity.DescriptionInfo.ExportDescription.Id;
                // Unlike AddDescription, an object already in the session is kept and the extra
                // one dropped; only the description is taken, not the entity's issues or skip
                // state.
                if (!descriptions.Any(d => d.ExportDescription.Id == id))
                {
                    descriptions.Add(entity.DescriptionInfo);
                }
            }
        }

        #endregion

        #region evaluation

        /// <summary>
        /// Lists every object of the session with its issues: a parent folder that is neither
        /// stored nor imported (unless ParentFolderId is there to take it in), and dependencies
        /// that are neither stored nor imported. Resolutions given earlier stay on their issues.
        /// </summary>
        public void EvaluateCurrentImport()
        {
            EnsureStarted();
            // Every object in the session counts as present, skipped ones included, so a
            // dependency on a skipped object raises no issue.
            HashSet<string> importedIds = new HashSet<string>(descriptions.Select(d => d.ExportDescription.Id));
            // Handed to the folder issues so they know whether the session brings folders of its
            // own.
            bool hasImportFolders = descriptions.Any(d => d.ExportDescription.TypeName == typeof(Folder).FullName);
            // Fetches dependencies by a type known only at run time.
            DynamicORM orm = new DynamicORM();
            List<ImportSessionEntity> entities = new List<ImportSessionEntity>();

            foreach (ExportDescriptionInfo info in descriptions)
            {
                ExportDescription description = info.ExportDescription;
                List<ImportValidationIssue> issues = new List<ImportValidationIssue>();
                bool isFolder = description.TypeName == typeof(Folder).FullName;

                // A parent is an issue only when it is neither in the session, nor stored, nor
                // placeable by PlaceInFolder; with ParentFolderId set, for example, no object gets
                // a missing-parent issue.
                if (!string.IsNullOrEmpty(description.ParentFolderId)
                    && !importedIds.Contains(description.ParentFolderId)
                    && !new ORM<Folder>().Exists(description.ParentFolderId, false)
                    && !CanPlaceInParentFolder())
                {
                    // Folders and other objects get different issue types for the same cause.
                    ImportValidationIssue issue = isFolder
                        ? (ImportValidationIssue)new FolderMissingForFolderIssue { HasImportFolders = hasImportFolders }
                        : new FolderMissingForEntityIssue { HasImportFolders = hasImportFolders };
                    FillIssue(issue, description, description.ParentFolderId, description.ParentFolderPath, typeof(Folder).FullName,
                        "Parent folder '" + (description.ParentFolderPath ?? description.ParentFolderId) + "' is missing");
                    issues.Add(issue);
                }

                foreach (ExportDependency dependency in description.DependsOn ?? new ExportDependency[0])
                {
                    // Dependencies without an id, or that are part of the session, need no check.
                    if (string.IsNullOrEmpty(dependency.Id) || importedIds.Contains(dependency.Id))
                        continue;
                    // A type name that cannot be resolved leaves dependencyType null, so the
                    // dependency is reported missing even if it is stored.
                    Type dependencyType = string.IsNullOrEmpty(dependency.TypeName) ? null : TypeUtilities.FindTypeByFullName(dependency.TypeName, false);
                    if (dependencyType != null && orm.Fetch(dependencyType, dependency.Id) != null)
                        continue;
                    ImportValidationIssue issue = new CommonImportValidationIssue();
                    FillIssue(issue, description, dependency.Id, dependency.Name, dependency.TypeName,
                        "Depends on '" + (dependency.Name ?? dependency.Id) + "' which is missing");
                    issues.Add(issue);
                }

                ImportSessionEntity entity = new ImportSessionEntity(ImportSessionId, info, issues.ToArray());
                // Skip marks come from skippedIds because the entity object is built anew each
                // time.
                if (skippedIds.Contains(description.Id))
                {
                    entity.SkipResolution = new SkipImportResolution();
                }
                entity.UpdateProperties();
                entities.Add(entity);
            }
            // The array is replaced, not changed, so arrays returned earlier by
            // GetCurrentImportSessionEntities keep the old state.
            sessionEntities = entities.ToArray();
        }

        private bool CanPlaceInParentFolder()
        {
            // True when PlaceInFolder can take in an object with a missing parent: a
            // ParentFolderId is set, or the root option is chosen.
            return !string.IsNullOrEmpty(ParentFolderId) || ImportOptions == ImportOptions.ImportInRootFolderIfParentMissing;
        }

        private void FillIssue(ImportValidationIssue issue, ExportDescription description, string missingId, string missingName, string missingTypeName, string reason)
        {
            issue.Id = description.Id;
            issue.EntityName = description.Name;
            issue.TypeName = description.TypeName;
            issue.ShortTypeName = description.ShortTypeName;
            issue.ModuleName = description.ModuleName;
            issue.MissingItemId = missingId;
            issue.MissingItemName = missingName;
            issue.MissingItemTypeName = missingTypeName;
            issue.Reason = reason;
            ImportSessionResolution resolution;
            // Restores a resolution chosen earlier for this object and missing item, so
            // re-evaluation does not lose it.
            if (resolutions.TryGetValue(ResolutionKey(description.Id, missingId), out resolution))
            {
                issue.ErrorResolution = resolution;
            }
        }

        private static string ResolutionKey(string entityId, string missingEntityId)
        {
            // For example object 'A' missing folder 'F' gives 'A|F'.
            return entityId + "|" + missingEntityId;
        }

        public ImportSessionEntity[] GetCurrentImportSessionEntities()
        {
            return sessionEntities;
        }

        /// <summary>
        /// Finds the object by its session id (sessionId_objectId) or its own id.
        /// </summary>
        private ImportSessionEntity FindEntity(string entityId)
        {
            return sessionEntities.FirstOrDefault(e => e.ImportEntityId == entityId || e.DescriptionInfo.ExportDescription.Id == entityId);
        }

        private string GetObjectId(string entityId)
        {
            ImportSessionEntity entity = FindEntity(entityId);
            // An id that matches nothing is passed through, so marks by object id work even before
            // an evaluation.
            return entity == null ? entityId : entity.DescriptionInfo.ExportDescription.Id;
        }

        public void SkipImportEntity(string entityId)
        {
            // Takes effect on the next evaluation, which FinishImport always runs.
            skippedIds.Add(GetObjectId(entityId));
        }

        public void DontSkipImportEntity(string entityId)
        {
            skippedIds.Remove(GetObjectId(entityId));
        }

        /// <summary>
        /// Skips every object that has an issue about the given missing item.
        /// </summary>
        public void SkipImportEntitiesWithSameIssue(string entityId, string missingEntityId)
        {
            // Uses the last evaluation and picks objects by missing item id alone; the given
            // entity is marked too, even without such an issue.
            foreach (ImportSessionEntity entity in sessionEntities.Where(e => (e.Issues ?? new ImportValidationIssue[0]).Any(i => i.MissingItemId == missingEntityId)))
            {
                skippedIds.Add(entity.DescriptionInfo.ExportDescription.Id);
            }
            if (!string.IsNullOrEmpty(entityId))
            {
                skippedIds.Add(GetObjectId(entityId));
            }
        }

        public string[] AvailibleResolutionDescriptions(string entityId, string missingEntityId)
        {
            ImportSessionEntity entity = FindEntity(entityId);
            ImportValidationIssue issue = entity == null ? null : (entity.Issues ?? new ImportValidationIssue[0]).FirstOrDefault(i => i.MissingItemId == missingEntityId);
            // An unknown object, or one without that issue, gives an empty array.
            return issue == null ? new string[0] : issue.AvailiableResolutionsDescription();
        }

        /// <summary>
        /// With applyForSimilar the resolution goes to every issue about the same missing item.
        /// </summary>
        public ImportSessionEntity SetIssueResolution(string entityId, string missingEntityId, ImportSessionResolution resolution, bool applyForSimilar)
        {
            string objectId = GetObjectId(entityId);
            // Stored under the object id, whichever form of id was passed.
            resolutions[ResolutionKey(objectId, missingEntityId)] = resolution;
            if (applyForSimilar)
            {
                foreach (ImportSessionEntity entity in sessionEntities)
                {
                    foreach (ImportValidationIssue issue in (entity.Issues ?? new ImportValidationIssue[0]).Where(i => i.MissingItemId == missingEntityId))
                    {
                        // issue.Id is the object id FillIssue set, so this key matches the one
                        // FillIssue looks up.
                        resolutions[ResolutionKey(issue.Id, missingEntityId)] = resolution;
                    }
                }
            }
            // Re-evaluates so the issues carry the new resolutions before the refreshed entity is
            // returned.
            EvaluateCurrentImport();
            return FindEntity(objectId);
        }

        public ImportSessionEntity IgnoreAllIssues(string entityId)
        {
            ImportSessionEntity entity = FindEntity(entityId);
            // Null when the entity is not in the last evaluation.
            if (entity == null)
                return null;
            foreach (ImportValidationIssue issue in entity.Issues ?? new ImportValidationIssue[0])
            {
                // Every current issue of the object gets an IgnoreImportResolution; issues that
                // appear later are not covered.
                resolutions[ResolutionKey(issue.Id, issue.MissingItemId)] = new IgnoreImportResolution();
            }
            EvaluateCurrentImport();
            return FindEntity(entityId);
        }

        #endregion

        #region finish

        /// <summary>
        /// Stores every object that is not skipped: folders first, then by import order. Resolved
        /// issues are applied to the object; an object whose parent is missing goes to
        /// ParentFolderId (or becomes a root folder), as ImportOptions says; an object with an
        /// unresolved issue is not stored and its issue goes to ErrorMessageList, as does any
        /// failure to store.
        /// </summary>
        public void FinishImport()
        {
            EnsureStarted();
            // Evaluates again so skips, resolutions and objects stored since the last evaluation
            // are taken into account.
            EvaluateCurrentImport();

            // Set before any store and cleared in finally, so save hooks on this thread see it
            // only while objects are stored.
            IsInImportSession = true;
            try
            {
                // Folders go first, then shorter parent paths, then ImportOrder; OrderBy is
                // stable, so ties keep session order. Example: a folder whose parent path is '/A'
                // comes before one under '/A/B', so a parent is stored before its children when
                // the path grows with depth.
                IEnumerable<ImportSessionEntity> ordered = sessionEntities
                    .Where(e => !e.IsSkipped)
                    .OrderBy(e => e.DescriptionInfo.ExportDescription.TypeName == typeof(Folder).FullName ? 0 : 1)
                    .ThenBy(e => (e.DescriptionInfo.ExportDescription.ParentFolderPath ?? string.Empty).Length)
                    .ThenBy(e => e.DescriptionInfo.ExportDescription.ImportOrder);

                DynamicORM orm = new DynamicORM();
                foreach (ImportSessionEntity sessionEntity in ordered)
                {
                    ExportDescription description = sessionEntity.DescriptionInfo.ExportDescription;
                    IORMEntity entity = null;
                    try
                    {
                        // Built from the description's serialized data, not from the file.
                        EntitySerializer.Data data = EntitySerializer.ImportEntities(description.Data);
                        entity = data.TopObject;
                        // An export with no top object is passed over without a message.
                        if (entity == null)
                            continue;

                        // Resolutions may change the entity here; a skip or an unresolved issue
                        // leaves it unstored.
                        if (!ApplyIssues(sessionEntity, entity))
                            continue;

                        // Placed before storing so the changed folder id is saved; since folders
                        // come first, a parent imported earlier in this loop already exists for
                        // the check in PlaceInFolder.
                        PlaceInFolder(description, entity);

                        // The export's other entities are stored before the top object, which is
                        // left out here and stored last.
                        foreach (IORMEntity child in (data.Entities ?? new IORMEntity[0]).Where(c => c != null && c != entity))
                        {
                            orm.Store(child);
                        }
                        orm.Store(entity);

                        // Related data is restored only after the entity is stored.
                        if (entity is IExportRelatedData && description.RelatedData != null)
                        {
                            (entity as IExportRelatedData).RestoreRelatedData(description.RelatedData);
                        }
                    }
                    catch (Exception ex)
                    {
                        // One failure is logged and reported and the loop moves on to the next
                        // object.
                        log.Warn(ex, "Error importing '{0}' ({1})", description.Name, description.Id);
                        ErrorMessageList.Add(string.Format("Error importing '{0}': {1}", description.Name ?? description.Id, ex.Message));
                        if (ImportHandler != null)
                        {
                            // entity is still null here when deserialization failed.
                            ImportHandler.HandleImportException(ex, ParentFolderId, entity);
                        }
                    }
                }
            }
            finally
            {
                IsInImportSession = false;
                // The session ends even on failure, so a new StartImport is needed before adding
                // more.
                started = false;
                try
                {
                    // GetCurrentImportDirectory recreates the directory if it is gone before it is
                    // deleted with its files; a failure is only logged.
                    Directory.Delete(GetCurrentImportDirectory().FullName, true);
                }
                catch (Exception ex)
                {
                    log.Warn(ex, "Could not remove import directory of session {0}", ImportSessionId);
                }
            }
        }

        /// <summary>
        /// False when a resolution skips the object or an issue has no resolution (then it is
        /// reported).
        /// </summary>
        private bool ApplyIssues(ImportSessionEntity sessionEntity, IORMEntity entity)
        {
            foreach (ImportValidationIssue issue in sessionEntity.Issues ?? new ImportValidationIssue[0])
            {
                // The first unresolved issue stops the object and only its reason is reported.
                if (issue.ErrorResolution == null)
                {
                    ErrorMessageList.Add(string.Format("'{0}' is not imported: {1}", issue.EntityName ?? issue.Id, issue.Reason));
                    return false;
                }
                // Resolutions run in issue order and may change the entity; a Skip result drops
                // the object without a message.
                if (issue.ErrorResolution.ProcessEntity(entity) == ImportProcessResult.Skip)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// ImportAllInCurrentFolder puts every top object in ParentFolderId; otherwise only objects
        /// whose parent folder does not exist are moved there, or made root folders with
        /// ImportInRootFolderIfParentMissing.
        /// </summary>
        private void PlaceInFolder(ExportDescription description, IORMEntity entity)
        {
            AbstractFolderEntity folderEntity = entity as AbstractFolderEntity;
            // Entities that are not folder entities keep their placement.
            if (folderEntity == null)
                return;

            // Without a ParentFolderId this option falls through to the missing-parent handling
            // below.
            if (ImportOptions == ImportOptions.ImportAllInCurrentFolder && !string.IsNullOrEmpty(ParentFolderId))
            {
                folderEntity.EntityFolderID = ParentFolderId;
                return;
            }

            string parentId = folderEntity.EntityFolderID;
            // A parent that exists, one stored earlier in this run included, is kept, and so is an
            // empty parent id.
            if (string.IsNullOrEmpty(parentId) || new ORM<Folder>().Exists(parentId, false))
                return;

            if (ImportOptions == ImportOptions.ImportInRootFolderIfParentMissing)
            {
                // A folder becomes top-level with no parent; any other entity goes into the root
                // folder.
                folderEntity.EntityFolderID = entity is Folder ? null : Constants.ROOT_FOLDER_ID;
            }
            else if (!string.IsNullOrEmpty(ParentFolderId))
            {
                // Otherwise ParentFolderId takes in the object; with none set, the missing parent
                // id stays as it is.
                folderEntity.EntityFolderID = ParentFolderId;
            }
        }

        #endregion
    }
}
