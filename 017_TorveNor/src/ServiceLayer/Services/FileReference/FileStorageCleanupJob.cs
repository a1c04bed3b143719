using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TorveNor.Data.DataTypes;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.ServiceLayer.Services.Assignments;
using TorveNor.Utilities;
namespace TorveNor.ServiceLayer.Services.FileReference
{
    /// <summary>
    /// Sweeps the file storage tree once a day: deletes empty folders and orphaned .info files,
    /// archives files whose linked records are finished or deleted, and moves unlinked files to the
    /// files-to-check area.
    /// </summary>
    public class FileStorageCleanupJob : IThreadJob
    {
        public string Id => "File Storage Cleanup";

        public void Initialize()
        {
            // The first run is queued for midnight two days after startup; Run re-queues itself,
            // so each run schedules only the one after it.
            var nextRun = DateUtilities.FastNow();
            nextRun = nextRun.AddDays(2);
            ThreadJobService.AddToQueue(nextRun.Date, this, "Low Priority Queue");
        }

        public void Run()
        {
            try
            {
                // Every name is gathered before the disk walk, so a file counts as referenced if its
                // name appears in the entity list or in the in-flight or completed reorganisation
                // mappings.
                List<string> fileReferenceEntityNames =
                    GetFileReferenceNamesFromEntities(GetFileReferencesFromEntities());
                List<string> fileDataNames =
                    GetFileNamesFromFlowToFileMapping(FileStorageReorganizationJob.InFlightFileDataPathTuples);
                List<string> fileReferenceNames =
                    GetFileNamesFromFlowToFileMapping(FileStorageReorganizationJob.InFlightFileRefPathTuples);
                // Data and reference names from completed reorganisation moves are appended to the
                // in-flight ones, so both kinds keep a file out of cleanup.
                fileDataNames.AddRange(
                    GetFileNamesFromFlowToFileMapping(FileStorageReorganizationJob.CompletedFileDataPathTuples));
                fileReferenceNames.AddRange(
                    GetFileNamesFromFlowToFileMapping(FileStorageReorganizationJob.CompletedFileRefPathTuples));

                // then run through the file system, starting at all the directories in the file storage location directory.
                var filesToCheck = CleanupFilesAndReturnFilesToCheck(fileReferenceEntityNames, fileDataNames, fileReferenceNames);
                // Nothing needs moving, but the finally block still runs, so empty folders are
                // pruned and the next run is queued.
                if (filesToCheck.Count == 0)
                    return;

                MoveFilesToFilesToCheck(filesToCheck);
            }
            catch (Exception e)
            {
                LogConstants.FILE_MAINTENANCE.Error(e, "There was an error running the file data cleanup thread job.");
            }
            finally
            {
                // This runs even after an exception, so a failed sweep never stops the job from
                // being scheduled again.
                FileStorageReorganizationJob.DeleteEmptyDirectories();
                var nextRun = DateUtilities.FastNow();
                // Using .Date sets the next run to midnight of the following day, not 24 hours
                // after this run ended.
                nextRun = nextRun.AddDays(1);
                ThreadJobService.AddToQueue(nextRun.Date, this, "Low Priority Queue");
            }
        }

        // May end up deleting an order file seen on current run of reorg and there by add it to files to check, shouldn't matter though.
        internal static List<string> CleanupFilesAndReturnFilesToCheck(List<string> fileReferenceEntityNames,
            List<string> fileDataNames, List<string> fileReferenceNames)
        {
            // The tree is walked depth-first with an explicit stack, so deep folder trees cannot
            // overflow the call stack.
            var filesToCheck = new List<string>();

            var stack = new Stack<DirectoryInfo>();
            stack.Push(new DirectoryInfo(Settings.GetSettings().FileStorageLocation));

            while (stack.Count != 0)
            {
                var current = stack.Pop();
                var directories = current.GetDirectories();

                // Below the storage root every subfolder is walked; at the root only this
                // instance's folder and folders matching the date pattern are entered, so other
                // instances' folders are never touched.
                foreach (var dir in directories)
                    if (current.FullName != new DirectoryInfo(Settings.GetSettings().FileStorageLocation).FullName ||
                        dir.FullName.Contains(Settings.InstanceSettings.AppDomainName) ||
                        FileStorageReorganizationJob.DateDirRegex.IsMatch(dir.FullName))
                        stack.Push(dir);

                // Delete any empty directories.
                if (directories.Length == 0 && current.GetFiles().Length == 0 &&
                    !FileStorageReorganizationJob.LetterNumDirRegex.IsMatch(current.Name) &&
                    !string.Equals(current.FullName, new DirectoryInfo(FileReferenceService.FilesToCheckPath).FullName))
                {
                    // Only leaf folders with no files are deleted. Letter and number folders and
                    // the files-to-check folder are kept because later moves expect them to exist.
                    current.Delete();
                    // A deleted folder has no files, so the file checks are skipped.
                    continue;
                }

                //skip the archive folder and any persisted folders
                if (current.FullName.Contains("archive") || current.FullName.Contains("DataStore") ||
                    current.FullName.Contains("persistent") || current.FullName.Contains("deleted"))
                    continue;
                // Go through all the files in the current directory that is not running or in in flight data paths, 
                // check if they are referenced by in flight flows or entities. If they don't the file and its .info get deleted,
                // If it gets through all those then send up any associations it finds and archive it moving it to the cold storage.
                // If it doesn't get cleaned up from that and has no associations, is not in flight or doesn't have a cleanup date it will
                // get pushed into the filesToCheck list.
                filesToCheck.AddRange(CheckFilesInCurrentDirectory(current, fileReferenceEntityNames, fileDataNames,
                    fileReferenceNames));
            }

            return filesToCheck;
        }

        /// <summary>
        /// Sorts the files of one folder. It deletes orphaned .info files and expired files,
        /// archives processed files, and returns the paths that need a manual check.
        /// </summary>
        private static List<string> CheckFilesInCurrentDirectory(DirectoryInfo current,
            List<string> fileReferenceEntityNames, List<string> fileDataNames, List<string> fileReferenceNames)
        {
            var filesToCheck = new List<string>();

            var files = current.GetFiles();

            foreach (var file in files)
            {
                // Make sure the file being checked isn't a .Connected file and its not currently running reorg, it also has to have a file path that can be deserialized. 
                if (file.Name.EndsWith(".Connected") || string.Equals(file.Name, FileStorageReorganizationJob.RunningFile) ||
                    FileReferenceService.GetFileIdFromPath(file.FullName) == null)
                    continue;

                var infoPath = file.FullName + ".info";

                if (file.Name.EndsWith(".info"))
                {
                    // Dropping the 5 characters of ".info" gives the data file's path; an .info
                    // file whose data file is gone is deleted.
                    if (!File.Exists(file.FullName.Substring(0, file.FullName.Length - 5)))
                        FileReferenceService.Instance.DeleteFileByPath(file.FullName, true);
                    continue;
                }

                // An unreferenced file with no .info is added here and again by the check below,
                // so it can appear twice in the returned list.
                if (!IsFileSafeToDelete(file.Name, fileReferenceEntityNames, fileDataNames, fileReferenceNames) &&
                    !File.Exists(infoPath))
                    filesToCheck.Add(file.FullName);

                if (!File.Exists(infoPath))
                {
                    // The running marker was already skipped above, so this test always passes
                    // here.
                    if (!string.Equals(file.Name, FileStorageReorganizationJob.RunningFile))
                        filesToCheck.Add(file.FullName);
                    continue;
                }

                // If information exists about a file we not only want to make sure it isn't in flight, but we also want
                // to check if there is a cleanup date, or typeId,typeName associations or a component location associated
                // with it. If its in flight we move on immediately on to the next file. If it has a cleanup date and it has passed, delete
                // it and the file info.
                try
                {
                    // The info file may be read at any point of the reorganization, so a failed read is caught here.
                    FileDataInformation refInfo;
                    try
                    {
                        refInfo = FileReferenceService.ReadFileDataInfo(infoPath);
                    }
                    catch (InvalidOperationException e)
                    {
                        LogConstants.FILE_MAINTENANCE.Warn(e, $"There was an issue reading {infoPath}");
                        // The pair is moved straight to files-to-check, not returned, so an
                        // unreadable .info never reaches the later steps.
                        MoveFilesToFilesToCheck(new List<string> { file.FullName, infoPath });
                        continue;
                    }

                    // A cleanup date takes priority over associations. Until the date passes the
                    // file is left where it is, and it is not archived.
                    if (refInfo.CleanUpDate != null)
                    {
                        if (DateUtilities.FastNow() > refInfo.CleanUpDate)
                            FileReferenceService.Instance.DeleteFileByPath(file.FullName, true);
                        continue;
                    }

                    // process files that have their new format.
                    if (refInfo.EntityAssociations != null)
                    {
                        ProcessFile(file, refInfo, infoPath);
                        continue;
                    }

                    // convert files with their old format if they have a type and its not a db log.
                    if (refInfo.TypeId != null && refInfo.TypeName != null)
                    {
                        var id = refInfo.TypeId;
                        refInfo = FileReferenceService.Instance.ConvertFileInfoToNewFormat(infoPath, refInfo);
                        var assOrm = new ORM<Assignment>();
                        var assignments = assOrm.Fetch(new FieldWhereCondition(
                            "flow_tracking_id", QueryMatchType.Equals, id));
                        foreach (var ass in assignments)
                        {
                            DateTime? completedTime = null;
                            string assId = null;
                            // Fetch results are checked for null, and a null entry still writes an
                            // association with no id or completion time.
                            if (ass != null)
                            {
                                completedTime = ass.CompletedDateTime;
                                assId = ass.AssignmentId;
                            }

                            FileReferenceService.WriteFileInfo(infoPath, typeof(Assignment).FullName!, assId, null, null,
                                completedTime, true);
                        }

                        ProcessFile(file, refInfo, infoPath);
                        continue;
                    }

                    // Disregard files with no associations that are not in flight
                    LogConstants.FILE_MAINTENANCE.Info("FILE WITH .INFO BUT NO TYPENAME AND TYPEID: " + file.FullName);
                    filesToCheck.Add(file.FullName);
                }
                catch (Exception e)
                {
                    LogConstants.FILE_MAINTENANCE.Warn(e, $"Failed to read file info at {infoPath}");
                    // Move to archive to be rechecked again later.
                    MoveFileToArchiveDirectory(file, infoPath, false);
                }
            }

            return filesToCheck;
        }

        /// <summary>
        /// Returns false when a name contains a known name or is contained by one, so short names
        /// can match many files. An empty string in any list matches every file.
        /// </summary>
        private static bool IsFileSafeToDelete(string fileName, List<string> fileReferenceEntityNames,
            List<string> fileDataNames, List<string> fileReferenceNames)
        {
            foreach (var name in fileDataNames)
                if (fileName.Contains(name) || name.Contains(fileName) || string.Equals(fileName, name))
                    return false;

            foreach (var name in fileReferenceNames)
                if (fileName.Contains(name) || name.Contains(fileName) || string.Equals(fileName, name))
                    return false;

            foreach (var name in fileReferenceEntityNames)
                if (fileName.Contains(name) || name.Contains(fileName) || string.Equals(fileName, name))
                    return false;

            // An exact match has already returned false in the loop above, so this line only
            // returns true.
            return !fileReferenceEntityNames.Contains(fileName);
        }

        // If we know that all the entities in the .info file are not in flight and have completed or don't exist then move the .info and file to the archive directory.
        private static void ProcessFile(FileInfo file, FileDataInformation refInfo, string infoPath)
        {
            var cleanUp = true;
            try
            {
                var flowOrm = new ORM<FlowStateStorageData>();
                foreach (var entityAssociation in refInfo.EntityAssociations)
                {
                    if (entityAssociation.TypeName == TypeUtilities.GetFullTypeName(typeof(FlowStateStorageData)))
                    {
                        if (entityAssociation.TypeId == null)
                            continue;
                        //Completed FlowStateStorageData.
                        if (flowOrm.Exists(entityAssociation.TypeId))
                        {
                            var storage = flowOrm.Fetch(entityAssociation.TypeId);
                            if (storage != null && storage.Completed)
                            {
                                FileReferenceService.WriteFileInfo(infoPath, entityAssociation.TypeName,
                                    entityAssociation.TypeId, null, null, storage.CompletedDateTime, true);
                                continue;
                            }

                            // Active FlowStateStorageData(or one that fails preceding checks), set up for delete as per usual for Assignments and other entities 
                            cleanUp = false;
                            continue;
                        }

                        // The flow record no longer exists, so the association is stamped complete
                        // as of now.
                        FileReferenceService.WriteFileInfo(infoPath, entityAssociation.TypeName,
                            entityAssociation.TypeId, null, null, DateUtilities.FastNow(), true);
                        continue;
                    }

                    // An association already marked complete needs no lookup.
                    if (entityAssociation.CompletedDate != null)
                        continue;

                    var assignmentOrm = new ORM<Assignment>();
                    // Assignments
                    if (entityAssociation.TypeName == TypeUtilities.GetFullTypeName(typeof(Assignment)))
                    {
                        if (entityAssociation.TypeId == null)
                            continue;

                        // A missing assignment leaves cleanUp unchanged, so it does not block
                        // archiving.
                        if (!assignmentOrm.Exists(entityAssociation.TypeId))
                            continue;

                        var assignment = assignmentOrm.Fetch(entityAssociation.TypeId);
                        if (assignment != null && assignment.Completed)
                        {
                            FileReferenceService.WriteFileInfo(infoPath, entityAssociation.TypeName,
                                entityAssociation.TypeId, null, null, assignment.CompletedDateTime, true);
                            continue;
                        }

                        // Active assignment, don't do anything.
                        cleanUp = false;
                        continue;
                    }

                    // all other association types.
                    var type = TypeUtilities.FindTypeByFullName(entityAssociation.TypeName, true);
                    // Every row of the type is fetched and scanned in memory for the key, so the
                    // cost grows with the table size.
                    if (typeof(IORMEntity).IsAssignableFrom(type))
                    {
                        // see if an instance of a persistent class referenced by the file exists
                        var entity = new DynamicORM()
                            .Fetch(type)
                            .FirstOrDefault(r => r.GetPrimaryKeyValue() == entityAssociation.TypeId);
                        if (entity != null)
                        {
                            var entityInstance = Convert.ChangeType(entity, type);
                            var deleted = type.GetProperty("Deleted")?.GetMethod?.Invoke(entityInstance, null);
                            // A Deleted property that is missing or not a bool gives an
                            // undecidable state, and the file is kept.
                            if (deleted is bool)
                            {
                                var del = (bool)deleted;
                                if (del)
                                {
                                    FileReferenceService.WriteFileInfo(infoPath, entityAssociation.TypeName,
                                        entityAssociation.TypeId, null, null,
                                        DateUtilities.FastNow(), true);
                                    continue;
                                }

                                // Active entity, don't do anything.
                                cleanUp = false;
                                continue;
                            }

                            // can't figure out if the thing has been deleted or not, leave it alone.
                            cleanUp = false;
                        }
                    }
                }

                if (cleanUp)
                    MoveFileToArchiveDirectory(file, infoPath, false);
            }
            catch (Exception e)
            {
                LogConstants.FILE_MAINTENANCE.Error(e, $@"There was an issue moving: {file.FullName} with info file {file.FullName}.info");
                // error getting files and throwing them away, keep them just in case we messed up..
                MoveFileToArchiveDirectory(file, infoPath, true);
            }
        }

        /// <summary>
        /// Each failed move is logged and skipped, so one bad file does not stop the rest.
        /// </summary>
        internal static void MoveFilesToFilesToCheck(List<string> filesToCheck)
        {
            foreach (var filePath in filesToCheck)
            {
                var current = new FileInfo(filePath);
                try
                {
                    MoveFileToArchiveDirectory(current, current.FullName + ".info", true);

                }
                catch (Exception e)
                {
                    LogConstants.FILE_MAINTENANCE.Warn(e, "There was an issue moving " + filePath + " into the archive directory.");
                    continue;
                }
               
                LogConstants.FILE_MAINTENANCE.Info("FILE TO CHECK: " + filePath);
            }
        }

        /// <summary>
        /// Mirrors the file's relative letter/number folder under the archive, or under
        /// archive/files-to-check when flagged, and creates that folder if needed.
        /// </summary>
        internal static void MoveFileToArchiveDirectory(FileInfo file, string infoPath, bool doesFileNeedCheck)
        {
            var logPath = doesFileNeedCheck
                ? Path.Combine(FileReferenceService.ArchivePath, FileReferenceService.FilesToCheckDir)
                : FileReferenceService.ArchivePath;
            var fileDirPath = FileReferenceService.GetRelativeDirForFile(file.Name);
            foreach (var path in fileDirPath) logPath = Path.Combine(logPath, path);

            if (!Directory.Exists(logPath)) Directory.CreateDirectory(logPath);

            var id = FileReferenceService.GetFileIdFromPath(file.FullName);
            if (File.Exists(infoPath))
            {
                //add the path before archive in case the path is reassigned before file is 
                try
                {
                    var refInfo = FileReferenceService.ReadFileDataInfo(infoPath);
                    if (refInfo != null)
                    {
                        refInfo.PathBeforeArchive = file.FullName;
                        // The updated info is written against the data file path, not against
                        // infoPath.
                        FileReferenceService.WriteFileInfo(file.FullName, refInfo);
                    }
                }
                catch (Exception e)
                {
                    LogConstants.FILE_MAINTENANCE.Warn(e, $"There was an issue reading the info file at {infoPath}");
                }
            }

            // If a file with the same name is already archived, the source is deleted instead of
            // overwriting the archived copy.
            if (!File.Exists(Path.Combine(logPath, file.Name)))
            {
                file.MoveTo(Path.Combine(logPath, file.Name), true);
                // This is called only when infoPath exists or its file has already been checked;
                // moving a missing .info would throw to the caller.
                new FileInfo(infoPath).MoveTo(Path.Combine(logPath, file.Name + ".info"), true);
            }
            else
            {
                LogConstants.FILE_MAINTENANCE.Info(file.FullName + " already exists in the archive, deleting the file.");
                FileReferenceService.Instance.DeleteFileByPath(file.FullName, true);
            }
        }
        internal static FileReferenceEntity[] GetFileReferencesFromEntities()
        {
            var orm = new ORM<FileReferenceEntity>();
            return orm.Fetch(includeDeleted: false);
        }

        internal static List<string> GetFileReferenceNamesFromEntities(FileReferenceEntity[] fileReferenceEntities)
        {
            var fileNames = new List<string>();
            foreach (var entity in fileReferenceEntities)
            {
                // An id that already has an underscore is taken as a full file name. Otherwise the
                // file name is the id plus "_" plus the entity name, e.g. "42" and "Order" give
                // "42_Order".
                if (entity.ReferenceId.Contains("_"))
                    fileNames.Add(entity.ReferenceId);
                else
                    fileNames.Add(entity.ReferenceId + "_" + entity.EntityName);
            }

            return fileNames;
        }

        internal static List<string> GetFileNamesFromFlowToFileMapping(HashSet<Tuple<string, string>> flowsToFiles)
        {
            var dirs = new List<string>();
            foreach (var tup in flowsToFiles)
            {
                var filePath = tup.Item2;
                // Only backslash paths are split: "a\b\f.txt" gives "f.txt", and a path with no
                // backslash is kept whole.
                if (filePath.Contains(@"\"))
                    dirs.Add(filePath.Substring(filePath.LastIndexOf(@"\") + 1));
                else
                    dirs.Add(filePath);
            }

            return dirs;
        }
    }
}
