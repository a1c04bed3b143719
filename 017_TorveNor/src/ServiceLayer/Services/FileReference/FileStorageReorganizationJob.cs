using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using TorveNor.ServiceLayer;
using TorveNor.Data.DataTypes;
using TorveNor.Data.ORMapper;
using TorveNor.Design.DataStructure;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.ServiceLayer.Services.Assignments;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.ServerManagement;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;

namespace TorveNor.ServiceLayer.Services.FileReference
{
    public class FileStorageReorganizationJob : IThreadJob
    {
        /// <summary>
        /// Matches a path segment of two digits, two digits and four digits after a backslash, plus
        /// anything after it. It is tested against full directory paths, so a date folder anywhere
        /// above a file makes that file count as being in the old layout. The pattern only matches
        /// backslash separators.
        /// </summary>
        private static readonly string DateDirMatchString = @"\\[0-9]{2}-[0-9]{2}-[0-9]{4}.*";
        internal static readonly Regex DateDirRegex = new Regex(DateDirMatchString, RegexOptions.Compiled);

        /// <summary>
        /// Matches a folder name that is exactly one lowercase letter or digit, such as "a" or "7".
        /// These single-character folders form the new layout and are skipped during scanning and
        /// never deleted as empty.
        /// </summary>
        private static readonly string LetterNumDirMatchString = @"^[0-9a-z]$";
        internal static readonly Regex LetterNumDirRegex = new Regex(LetterNumDirMatchString, RegexOptions.Compiled);

        /// <summary>
        /// These four static sets hold (flow tracking id, file name) pairs. Because they are static
        /// and never cleared here, their contents carry over between runs in the same process.
        /// HashSet keeps each pair only once.
        /// </summary>
        internal static HashSet<Tuple<string, string>> InFlightFileDataPathTuples = new HashSet<Tuple<string, string>>();
        internal static HashSet<Tuple<string, string>> InFlightFileRefPathTuples = new HashSet<Tuple<string, string>>();
        internal static HashSet<Tuple<string, string>> CompletedFileDataPathTuples = new HashSet<Tuple<string, string>>();
        internal static HashSet<Tuple<string, string>> CompletedFileRefPathTuples = new HashSet<Tuple<string, string>>();
        /// <summary>
        /// The name of the marker file in the instance path. While this file exists, a second run
        /// will return immediately.
        /// </summary>
        internal static readonly string RunningFile = "running";

        public string Id => "File Storage Reorganization";

        /// <summary>
        /// The marker file lives under the instance path and not under file storage, so the
        /// directory scans and empty-folder deletion never reach it.
        /// </summary>
        private static string RunningFilePath => Path.Combine(FileReferenceService.InstancePath, RunningFile);
        //Run the file storage reorganization job
        public void Run()
        {
            // This thread job should only run for control instances.
            if (Settings.InstanceSettings.TypeOfInstance != InstanceType.Control && Settings.InstanceSettings.TypeOfInstance != InstanceType.Unmanaged)
            {
                // Only control and unmanaged instances reorganize storage. Any other instance type
                // returns before the marker file is created, so it cannot block those instances.
                return;
            }

            //Check if the file storage reorg is currently running.
            if (File.Exists(RunningFilePath))
            {
                //Don't run if already running
                return;
            }

            // The marker file is created inside the try block, so the finally block removes it on
            // both success and failure. If the process ends abruptly, the file stays behind and
            // every later run is skipped until someone deletes it.
            try
            {
                //Create a file to indicate that the job is currently running
                using (File.Create(RunningFilePath))
                {
                    //Check if there are files in the old file structure - if not, no reorg needed
                    if (CheckForOldDirectories())
                    {
                        //First, move all files currently in root directory and other dirs to the temp dir
                        MoveFilesToNewDirectoryStructure();

                        //Go through all DefinedDataTypes that have file references and make sure entities are linked to file references correctly
                        AssociateFilesWithOtherEntityTypes();

                        //Build a mapping of all of the files used from flows in element data and element storage data.
                        //Please note - the path of a file in flow state can change in the middle of processing a flow. If that happens,
                        //its possible to not be able to locate a file associated with a flow running at the time.
                        //So far, the only way the path can change is if the file is pulled from registry to completed directory and the flow
                        //is reloaded. That wouldn't be a problem on its own for a flow hop, but in the middle of a flow, the flow loads from
                        //element data - which is an older version anyway, since the directory will have been changed. The recent version is
                        //flow state storage data.
                        BuildFileUsageInFlowState(true); //in flight flows
                        // In-flight flows are read before completed ones, but each state goes into
                        // its own pair of sets. The order only decides which flows are read first
                        // if the database changes during the run.
                        BuildFileUsageInFlowState(false); //completed flows

                        //Get all of the referenceIDs and filenames of files which are common - but not necessarily linked to each other
                        FileReferenceEntity[] fileReferencesFromEntities = FileStorageCleanupJob.GetFileReferencesFromEntities();
                        // Names from entities and from flows are gathered only after files are
                        // moved and entities are linked, so the cleanup compares against the new
                        // locations.
                        List<string> fileReferenceNamesFromEntities = FileStorageCleanupJob.GetFileReferenceNamesFromEntities(fileReferencesFromEntities);
                        List<string> fileNamesFromDataFlow = FileStorageCleanupJob.GetFileNamesFromFlowToFileMapping(InFlightFileDataPathTuples);
                        List<string> fileNamesFromRefFlow = FileStorageCleanupJob.GetFileNamesFromFlowToFileMapping(InFlightFileRefPathTuples);
                        // Names from completed flows are appended to the in-flight lists, so the
                        // cleanup treats a file as used if any flow, running or finished, refers
                        // to it.
                        fileNamesFromDataFlow.AddRange(FileStorageCleanupJob.GetFileNamesFromFlowToFileMapping(CompletedFileDataPathTuples));
                        fileNamesFromRefFlow.AddRange(FileStorageCleanupJob.GetFileNamesFromFlowToFileMapping(CompletedFileRefPathTuples));

                        //Cleanup the obvious stuff first - anything that is in an FileReference entity or a currently running flow will get cleaned up now.
                        List<string> filesToCheck = FileStorageCleanupJob.CleanupFilesAndReturnFilesToCheck(fileReferenceNamesFromEntities, fileNamesFromDataFlow, fileNamesFromRefFlow);

                        //Return if the files have been cleaned up and there are no files in the .filesTocheck folder
                        if (filesToCheck.Count == 0)
                        {
                            // This empty-folder sweep also runs again in the finally block.
                            // Running it twice is harmless because the second pass finds nothing
                            // left to delete.
                            DeleteEmptyDirectories();
                            return;
                        }

                        //Build file infos and move older files to files to check
                        filesToCheck = BuildFileInfos(filesToCheck, fileReferencesFromEntities,
                            InFlightFileDataPathTuples, InFlightFileRefPathTuples,
                            CompletedFileDataPathTuples, CompletedFileRefPathTuples);
                        // Only files still unmatched after the entity, in-flight and
                        // completed-flow passes reach this call. Files matched to completed flows
                        // have already been archived.
                        FileStorageCleanupJob.MoveFilesToFilesToCheck(filesToCheck);
                    }
                }
            }
            catch (Exception e)
            {
                // Any failure stops the rest of the run. The finally block still prunes empty
                // folders and removes the marker file, so the next scheduled run can try again.
                LogConstants.FILE_MAINTENANCE.Error(e, "There was an error running the file storage reorganization thread job.");
            }
            finally
            {
                DeleteEmptyDirectories();
                // The marker file is deleted after the using block has closed its handle. Deleting
                // it while the handle is open could fail.
                File.Delete(RunningFilePath);
            }
        }

        /// <summary>
        /// Walks the storage tree depth-first with an explicit stack and moves each file from the
        /// old layout into &lt;base&gt;/&lt;relative parts&gt;/&lt;name&gt;. The base is chosen by
        /// which folder name appears in the file's current path. The folder parts come from the
        /// file name.
        /// </summary>
        private void MoveFilesToNewDirectoryStructure()
        {
            // Instance names are matched by substring against directory paths. The first match
            // wins, so an instance name that is contained in another name can pick the wrong
            // install folder.
            var searchableInstanceNamesArr = InstanceData.GetAll().Select(id => id.InstanceName).ToArray();

            Stack<DirectoryInfo> stack = new Stack<DirectoryInfo>();
            stack.Push(new DirectoryInfo(Settings.GetSettings().FileStorageLocation));
            while (stack.Count != 0)
            {
                DirectoryInfo directory = stack.Pop();

                //Skip directories with 0-9, a-z as the directory.
                foreach(DirectoryInfo parentDir in directory.GetDirectories())
                {
                    // Single-character folders are already in the new layout, so their contents
                    // are never revisited. This also stops moved files from being found and moved
                    // again on this pass.
                    if (!LetterNumDirRegex.IsMatch(parentDir.Name))
                    {
                        stack.Push(parentDir);
                    }
                }

                // GetFiles is called before any file is moved, so files moved in this loop do not
                // change the set being walked.
                foreach (FileInfo file in directory.GetFiles())
                {
                    //Do not attempt to move files that have already been moved from a previous Storage Reorg Thread Job
                    //Also do not attempt to move .Connected files - those are instance-specific, associated with elements based on Project ID.
                    if (file?.Name != null && file.DirectoryName != null && !file.Name.Contains(".Connected"))
                    {
                        //Only move files that are not stored in the new directory format
                        if (DateDirRegex.IsMatch(file.DirectoryName) || file.Directory?.Name == FileReferenceService.FilesToCheckDir)
                        {
                            // The target subfolders depend only on the file name, so the same file
                            // always lands in the same place.
                            var relativeDir = FileReferenceService.GetRelativeDirForFile(file.Name);
                            string path = string.Empty;
                            var directoryName = file.DirectoryName;

                            // In case the file is in Control or Node we want to figure out which install folder it is a part of
                            var backingStorageForInstance = searchableInstanceNamesArr.FirstOrDefault(name => directoryName.Contains(name));

                            //Determine what string the file.Directory.Name contains to determine where to put the file now
                            if (file.DirectoryName.Contains(FileReferenceService.TempDir))
                            {
                                // If the path contains the temp folder name but no instance name,
                                // the file goes to the shared temp path.
                                if (string.IsNullOrEmpty(backingStorageForInstance))
                                {
                                    //Generated in Unmanaged instance (presumably)
                                    path = CombinePathAndRelativePath(FileReferenceService.TempPath, relativeDir, file.Name);
                                }
                                else if (directoryName.Contains(backingStorageForInstance))
                                {
                                    //Generated in Control
                                    path = CombinePathAndRelativePath(Path.Combine(Settings.GetSettings().FileStorageLocation,
                                        backingStorageForInstance, FileReferenceService.TempDir), relativeDir, file.Name);
                                }
                                
                            }
                            else if (file.DirectoryName.Contains(FileReferenceService.ArchiveDir))
                            {
                                //Keep .filesToCheck directory in archive dir - don't go further down
                                if (file.DirectoryName.Contains(FileReferenceService.FilesToCheckDir))
                                {
                                    // The ?? "" only guards the existence check and the folder
                                    // creation. The Path.Combine in the next statement uses
                                    // ArchivePath without this guard.
                                    if (!Directory.Exists(Path.Combine(FileReferenceService.ArchivePath ?? "", FileReferenceService.FilesToCheckDir)))
                                    {
                                        Directory.CreateDirectory(Path.Combine(FileReferenceService.ArchivePath ?? "", FileReferenceService.FilesToCheckDir));
                                    }
                                    // Files under the files-to-check folder inside the archive
                                    // keep that extra folder level, so archived files waiting for
                                    // a check stay apart from the rest.
                                    path = CombinePathAndRelativePath(Path.Combine(FileReferenceService.ArchivePath, FileReferenceService.FilesToCheckDir), relativeDir, file.Name);
                                }
                                else
                                {
                                    path = CombinePathAndRelativePath(FileReferenceService.ArchivePath, relativeDir, file.Name);
                                }
                            }
                            //Should there be other types of files in System, at this point they will 
                            //not be moved out of the original directory and the original location will
                            //be retained
                            else if (file.DirectoryName.Contains(FileReferenceService.FlowDataDir))
                            {
                                // This follows the same instance choice as the temp branch. A file
                                // in a flow-data folder with no instance name goes to the shared
                                // flow-data path.
                                if (string.IsNullOrEmpty(backingStorageForInstance))
                                {
                                    path = CombinePathAndRelativePath(FileReferenceService.FlowDataPath, relativeDir, file.Name);
                                }
                                else if (directoryName.Contains(backingStorageForInstance))
                                {
                                    // Example: an instance named Node1 with a file in
                                    // …\Node1\FlowData\… goes to
                                    // <storage>\Node1\FlowData\<relative parts>\<name>.
                                    path = CombinePathAndRelativePath(Path.Combine(
                                                Settings.GetSettings().FileStorageLocation, backingStorageForInstance,
                                                FileReferenceService.FlowDataDir), relativeDir, file.Name);
                                }
                            }
                            else if (DateDirRegex.IsMatch(file.DirectoryName))
                            {
                                //Move temp files to the new directory structure
                                path = CombinePathAndRelativePath(FileReferenceService.TempPath, relativeDir, file.Name);
                            }

                            //Finally finish moving files
                            if (path != string.Empty)
                            {
                                // If path is still empty, nothing matched and the file stays where
                                // it is.
                                FileInfo fileInfo = new FileInfo(path);
                                if(fileInfo.Directory != null)
                                {
                                    if (!fileInfo.Directory.Exists)
                                    {
                                        fileInfo.Directory.Create();
                                    }

                                    // An existing file at the target is deleted first, so a copy
                                    // already in the new layout is replaced by the file from the
                                    // old layout. FileInfo.MoveTo without overwrite would
                                    // otherwise throw.
                                    if (fileInfo.Exists)
                                    {
                                        fileInfo.Delete();
                                    }

                                    try
                                    {
                                        // Only a missing directory is caught here. Any other IO
                                        // error leaves this method and ends the whole run through
                                        // the outer catch.
                                        file.MoveTo(path);
                                    }
                                    catch (DirectoryNotFoundException dirNotFound)
                                    {
                                        LogConstants.FILE_MAINTENANCE.Error(dirNotFound, $"There was an issue moving {file.FullName} to {path}");
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        //Associate any linked entities with old directories
        private void AssociateFilesWithOtherEntityTypes()
        {
            // Finds every data member whose related type contains "FileReference" in any case. The
            // % signs are passed inside the pattern for ContainsWithoutCase.
            ORM<DefinedDataTypeDataMember> mOrm = new ORM<DefinedDataTypeDataMember>();
            DefinedDataTypeDataMember[] definedDataTypeDataMembers = mOrm.Fetch(new FieldWhereCondition("related_to_data_type", QueryMatchType.ContainsWithoutCase , "%FileReference%"));
            
                foreach (DefinedDataTypeDataMember dataMember in definedDataTypeDataMembers)
                {
                    DefinedDataStructure parent = dataMember.Parent;
                    if (parent?.DataTypeFullName != null)
                    {
                        // FindTypeByFullName can return a type that is then stored in the shared
                        // registry. A null type can reach the later type checks.
                        Type type = TypeUtilities.FindTypeByFullName(parent.DataTypeFullName);
                        Tuple<string, Type> tuple = new Tuple<string, Type>(dataMember.RelationshipName, type);
                        // The Contains check keeps the shared list free of duplicates, since this
                        // runs on every reorganization pass.
                        if (!FileReferenceService.DataFieldsToTypes.Contains(tuple))
                        {
                            FileReferenceService.DataFieldsToTypes.Add(tuple);
                        }
                    }
                }

                // This loops over all registered field/type pairs, including ones that were added
                // somewhere other than this job.
                foreach (Tuple<string, Type> tuple in FileReferenceService.DataFieldsToTypes)
                {
                    Type type = tuple.Item2;

                    if (!FileReferenceService.TypesWithFileReferenceProperties.Contains(type))
                    {
                        FileReferenceService.TypesWithFileReferenceProperties.Add(type);
                    }

                    // Only ORM entity types can be fetched and checked. Other types are only
                    // recorded in the registry. Every row of the type is loaded, so the cost grows
                    // with table size.
                    if (typeof(IORMEntity).IsAssignableFrom(type))
                    {
                        DynamicORM dOrm = new DynamicORM();
                        IORMEntity[] ormEntities = dOrm.Fetch(type);
                        foreach (IORMEntity ormEntity in ormEntities)
                        {
                            FileReferenceService.CheckFileReferenceProperties(ormEntity, type, tuple, ormEntity.GetPrimaryKeyValue());
                        }
                    }
                }
        }

        //Check if there are files in the old file structure - if not, no reorg needed
        private bool CheckForOldDirectories()
        {
            // Returns true as soon as it finds any folder outside the known set. It does not check
            // whether that folder holds files, so an empty stray folder also starts a full
            // reorganization.
            Stack<DirectoryInfo> stack = new Stack<DirectoryInfo>();
            stack.Push(new DirectoryInfo(Settings.GetSettings().FileStorageLocation));
            while (stack.Count != 0)
            {
                DirectoryInfo directory = stack.Pop();
                if (new DirectoryInfo(directory.FullName).Exists)
                {
                    //Ignore the DataStore directory and anything in there - contains ".filesToCheck", etc.
                    //Ignore the CookieDataProduction directory - this is the service tenants key directory for the encryption of Cookie Data
                    foreach (DirectoryInfo childDir in directory.GetDirectories())
                    {
                        // The DataStore and CookieDataProduction folders, and anything below them,
                        // are never walked, so they can never start a reorganization.
                        if (!childDir.Name.Contains("DataStore") && !childDir.Name.Contains("CookieDataProduction"))
                        {
                            stack.Push(childDir);
                        }
                    }
                    // A folder is known only if its own name is Archive, Temp, FlowData, the app
                    // domain name or a single character, or if it is the files-to-check folder or
                    // the storage root. Folders below those names, such as date folders, still
                    // count as old.
                    if (directory.Name != FileReferenceService.ArchiveDir &&
                        directory.Name != FileReferenceService.TempDir &&
                        directory.Name != FileReferenceService.FlowDataDir &&
                        directory.Name != Settings.InstanceSettings.AppDomainName &&
                        directory.FullName != new DirectoryInfo(FileReferenceService.FilesToCheckPath).FullName &&
                        directory.FullName != new DirectoryInfo(Settings.GetSettings().FileStorageLocation).FullName &&
                        !LetterNumDirRegex.IsMatch(directory.Name))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        //Build file usage from flow state
        private void BuildFileUsageInFlowState(bool inFlight)
        {
            //Go through all flow state and flow result data to find file references (or lists)
            try
            {
                //In-flight flows have no completed value; completed flows have one
                QueryMatchType queryMatchType = inFlight ? QueryMatchType.IsNull : QueryMatchType.IsNotNull;

                // The completed column splits the two passes. An empty value means in flight and a
                // set value means completed.
                ORM<FlowStateStorageData> fOrm = new ORM<FlowStateStorageData>();
                foreach (FlowStateStorageData historyData in fOrm.Fetch(new FieldWhereCondition("completed", queryMatchType)))
                {
                    try
                    {

                        PrimaryFlowTrackingData primaryFlowData = null;
                        FlowStateData lastFlowStateData = null;
                        try
                        {
                            // Reading the tracking data can fail for one flow. That is logged at
                            // Info level and the flow is skipped, so one bad record cannot stop
                            // the scan.
                            primaryFlowData = historyData.PrimaryFlowData;
                            lastFlowStateData = primaryFlowData.LastFlowStateData;
                        }
                        catch (Exception e)
                        {
                            LogConstants.FILE_MAINTENANCE.Info(e, $"There was an issue accessing primary flow data for {historyData.FlowTrackingId}");
                        }


                        if (lastFlowStateData == null)
                        {
                            continue;
                        }
                        // The same data list is scanned twice: first for FileReference values
                        // stored as id_name, then for FileData values stored as bare file names.
                        // The results go to separate sets.
                        IEnumerable<string> relevantFilePathsFromDataList = GetRelevantFilePathsFromDataList(lastFlowStateData.GetDataValues(), false);

                        AddFilesToListsForFlowData(inFlight, false, relevantFilePathsFromDataList, primaryFlowData);

                        IEnumerable<string> relevantFilePathsFromFileDatas = GetRelevantFilePathsFromDataList(lastFlowStateData.GetDataValues(), true);

                        AddFilesToListsForFlowData(inFlight, true, relevantFilePathsFromFileDatas, primaryFlowData);

                        AbstractFlowTrackingData[] trackingDatas = primaryFlowData.GetAllTrackingDatas(true);
                        // A failure while reading child step data is caught apart from the rest,
                        // so the last-state files already added for this flow are kept.
                        try
                        {
                            foreach (AbstractFlowTrackingData trackingData in trackingDatas)
                            {
                                foreach (RunningStepData stepData in trackingData.GetTopTrackingData().GetCurrentSteps())
                                {
                                    if (stepData.StepStartData != null)
                                    {
                                        IEnumerable<string>
                                            relevantFilesFromStepStartData =
                                                GetRelevantFilePathsFromDataPairs(stepData.StepStartData, false);

                                        AddFilesToListsForFlowData(inFlight, false, relevantFilesFromStepStartData,
                                            primaryFlowData);

                                        IEnumerable<string>
                                            relevantFilesFromStepStartFileData =
                                                GetRelevantFilePathsFromDataPairs(stepData.StepStartData, true);

                                        AddFilesToListsForFlowData(inFlight, true, relevantFilesFromStepStartFileData,
                                            primaryFlowData);
                                    }
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            LogConstants.FILE_MAINTENANCE.Error(e, $"There was an issue processing the File References from the Child Flow State Storage Data: {historyData.FlowTrackingId}");
                        }
                    }
                    catch (Exception e)
                    {
                        LogConstants.FILE_MAINTENANCE.Error(e, $"There was an issue processing the File References from the Flow State Storage Data: {historyData.FlowTrackingId}");
                    }
                }
            }
            catch (Exception e)
            {
                LogConstants.FILE_MAINTENANCE.Error(e, "There was an issue processing the File References from the Flow State Data");
            }
        }

        //Pairs the file paths with the containing flows
        private void AddFilesToListsForFlowData(bool inFlight, bool isFileData, IEnumerable<string> listToAdd, PrimaryFlowTrackingData primaryData)
        {
            if (inFlight)
            {
                if (isFileData)
                {
                    // Each path is paired with the full tracking id, so later passes can record
                    // which flow uses the file.
                    InFlightFileDataPathTuples.UnionWith(listToAdd.Select(d => new Tuple<string, string>(primaryData.FullFlowTrackingID, d)));
                }
                else
                {
                    InFlightFileRefPathTuples.UnionWith(listToAdd.Select(d => new Tuple<string, string>(primaryData.FullFlowTrackingID, d)));
                }
            }
            else
            {
                if (isFileData)
                {
                    CompletedFileDataPathTuples.UnionWith(listToAdd.Select(d => new Tuple<string, string>(primaryData.FullFlowTrackingID, d)));
                }
                else
                {
                    CompletedFileRefPathTuples.UnionWith(listToAdd.Select(d => new Tuple<string, string>(primaryData.FullFlowTrackingID, d)));
                }
            }
        }

        //Returns a list of file paths found in the Data Pair list
        private static IEnumerable<string> GetRelevantFilePathsFromDataPairs(IEnumerable<DataPair> dataPairs, bool isFileData)
        {
            List<string> relevantFilePaths = new List<string>();

            foreach (DataPair datapair in dataPairs)
            {
                if (datapair.OutputValue != null)
                {
                    // The types are compared exactly. Subclasses of these types are not collected.
                    Type valueType = datapair.OutputValue.GetType();
                    // If the value type is a file reference and the isFileData setting is not enabled, we add the file reference path
                    if (datapair.OutputValue.GetType() == typeof(FileReference) && !isFileData)
                    {
                        FileReference fileReference = (FileReference)datapair.OutputValue;
                        // FileReference values are stored as "<Id>_<FileName>". Example: id 42
                        // with report.pdf gives "42_report.pdf". Later matching uses Contains
                        // against full paths.
                        relevantFilePaths.Add(fileReference.Id + "_" + fileReference.FileName);
                    }

                    //If the value type is an array of file references and the isFileData setting is not enabled, we add the file reference paths
                    else if (valueType == typeof(FileReference[]) && !isFileData)
                    {

                        foreach (FileReference fileReference in (FileReference[])datapair.OutputValue)
                        {
                            relevantFilePaths.Add(fileReference.Id + "_" + fileReference.FileName);
                        }

                    }
                    // If the value type is a fileDataWithoutReferencePath and the setting isFileData is enabled, we add the file path
                    else if (valueType == typeof(FileDataWithReferencePath) & isFileData)
                    {
                        FileDataWithReferencePath fileData = (FileDataWithReferencePath)datapair.OutputValue;
                        if (fileData != null)
                        {
                            System.IO.FileInfo fileInfo = new System.IO.FileInfo(fileData.FilePath);
                            // Only the last path segment is kept, so the name can match the file
                            // after it has moved.
                            relevantFilePaths.Add(fileInfo.Name);
                        }
                    }

                    // If the value type is an array of fileDataWithoutReferencePath and the setting isFileData is enabled, we add the file paths
                    else if (valueType == typeof(FileDataWithReferencePath[]) & isFileData)
                    {
                        // Elements are typed as FileData but cast back to
                        // FileDataWithReferencePath, which works because the array holds that
                        // type.
                        FileData[] arrayFileData = (FileDataWithReferencePath[])datapair.OutputValue;
                        foreach (FileData fileData in arrayFileData)
                        {
                            if (fileData != null)
                            {
                                FileDataWithReferencePath castFileData = (FileDataWithReferencePath)fileData;
                                FileInfo fileInfo = new FileInfo(castFileData.FilePath);
                                relevantFilePaths.Add(fileInfo.Name);
                            }
                        }
                    }
                    // If the value type is a normal fileData and the setting is isFileData is enabled, we add the filename
                    else if (valueType == typeof(FileData) & isFileData)
                    {
                        FileData fileData = (FileData)datapair.OutputValue;
                        if (fileData.FileName != null)
                        {
                            relevantFilePaths.Add(fileData.FileName);
                        }
                    }
                    // If the value type is an array of normal fileData and the setting isFileData is enabled, we add the filenames
                    else if (valueType == typeof(FileData[]) & isFileData)
                    {
                        FileData[] arrayFileData = (FileData[])datapair.OutputValue;
                        foreach (FileData fileData in arrayFileData)
                        {
                            if (fileData.FileName != null)
                            {
                                relevantFilePaths.Add(fileData.FileName);
                            }
                        }
                    }
                }
            }
            return relevantFilePaths;
        }

        //Returns a list of file paths found in the data list
        private static IEnumerable<string> GetRelevantFilePathsFromDataList(IEnumerable<KeyValuePairDataStructure> dataList, bool isFileData)
        {
            List<string> relevantFilePaths = new List<string>();

            foreach (KeyValuePairDataStructure dataStructure in dataList)
            {
                object value = dataStructure?.GetValueWithoutPreprocessing();
                if (value != null)
                {
                    if (value.GetType() == typeof(DataReference))
                    {
                        DataReference dataReference = (DataReference)value;
                        Type dataReferenceType = null;
                        try
                        {
                            // The real type is resolved before reading the value. If it cannot be
                            // resolved, the error is logged at Info level and the entry is
                            // skipped.
                            dataReferenceType = dataReference.GetValue()?.GetType();
                        }
                        catch (LoggedException ex)
                        {
                            LogConstants.FILE_MAINTENANCE.Info(ex);
                        }

                        if (dataReferenceType != null)
                        {
                            // If the value type is a file reference and the isFileData setting is not enabled, we add the file reference path
                            if (dataReferenceType == typeof(FileReference) && !isFileData)
                            {
                                FileReference fileReference = (FileReference)dataReference.GetValue();
                                relevantFilePaths.Add(fileReference.Id + "_" + fileReference.FileName);
                            }

                            //If the value type is an array of file references and the isFileData setting is not enabled, we add the file reference paths
                            else if (dataReferenceType == typeof(FileReference[]) && !isFileData)
                            {

                                foreach (FileReference fileReference in (FileReference[])dataReference.GetValue())
                                {
                                    relevantFilePaths.Add(fileReference.Id + "_" + fileReference.FileName);
                                }

                            }
                            // If the value type is a fileDataWithoutReferencePath and the setting isFileData is enabled, we add the file path
                            else if (dataReferenceType == typeof(FileDataWithReferencePath) & isFileData)
                            {
                                FileInfo fileInfo = new FileInfo(((FileDataWithReferencePath)dataReference.GetValue()).FilePath);
                                relevantFilePaths.Add(fileInfo.Name);
                            }

                            // If the value type is an array of fileDataWithoutReferencePath and the setting isFileData is enabled, we add the file paths
                            else if (dataReferenceType == typeof(FileDataWithReferencePath[]) & isFileData)
                            {
                                FileData[] arrayFileData = (FileDataWithReferencePath[])dataReference.GetValue();
                                foreach (FileData fileData in arrayFileData)
                                {
                                    if (fileData != null)
                                    {
                                        FileDataWithReferencePath castFileData = (FileDataWithReferencePath)fileData;
                                        FileInfo fileInfo = new FileInfo(castFileData.FilePath);
                                        relevantFilePaths.Add(fileInfo.Name);
                                    }

                                }
                            }
                            // If the value type is a normal fileData and the setting is isFileData is enabled, we add the filename
                            else if (dataReferenceType == typeof(FileData) & isFileData)
                            {
                                FileData fileData = (FileData)dataReference.GetValue();
                                if (fileData.FileName != null)
                                {
                                    relevantFilePaths.Add(fileData.FileName);
                                }
                            }
                            // If the value type is an array of normal fileData and the setting isFileData is enabled, we add the filenames
                            else if (dataReferenceType == typeof(FileData[]) & isFileData)
                            {
                                FileData[] arrayFileData = (FileData[])dataReference.GetValue();
                                foreach (FileData fileData in arrayFileData)
                                {
                                    if (fileData.FileName != null)
                                    {
                                        relevantFilePaths.Add(fileData.FileName);
                                    }
                                }
                            }
                        }
                    }

                }
            }
            return relevantFilePaths;
        }

        /// <summary>
        /// Passes run in a fixed order: entities, then in-flight flows, then completed flows, then
        /// orphans. Each pass removes the files it matched, so a file is recorded only by the first
        /// pass that finds it.
        /// </summary>
        private static List<string> BuildFileInfos(List<string> filesToCheck, FileReferenceEntity[] fileReferenceEntities,
            HashSet<Tuple<string, string>> inFlightFileDataPaths, HashSet<Tuple<string, string>> inFlightFileRefPaths,
            HashSet<Tuple<string, string>> completedFileDataPaths, HashSet<Tuple<string, string>> completedFileRefPaths)
        {
            //Build file infos by going through files that were left after cleanup and telling where it might be used
            //The DateTime "now" is when we know this file still in flowstate, so we know it was here.
            filesToCheck = BuildFileInfosForFileReferenceEntities(filesToCheck, fileReferenceEntities);

            //Concat into a single larger list while preserving flow tracking ids
            List<Tuple<string, string>> inFlightList = new List<Tuple<string, string>>();
            inFlightList.AddRange(inFlightFileDataPaths);
            inFlightList.AddRange(inFlightFileRefPaths);

            //Now concat the two dictionaries together so we can look for both in flight and completed flows as 1 list.
            filesToCheck = BuildFileInfosForInFlightFlows(filesToCheck, inFlightList);

            //Concat into a single larger list while preserving flow tracking ids
            List<Tuple<string, string>> completedList = new List<Tuple<string, string>>();
            completedList.AddRange(completedFileDataPaths);
            completedList.AddRange(completedFileRefPaths);

            //Now concat the two dictionaries together so we can look for both in flight and completed flows as 1 list.
            filesToCheck = BuildFileInfosForCompletedFlows(filesToCheck, completedList);

            //Files that haven't been detected by stopping points including FileStorage
            //These files are orphans at this point.  Write the basic output to move forward
            foreach (string file in filesToCheck)
            {
                // Orphans are marked with no owner, created now and a date 7 days from now.
                // Example: a run on day 10 gives day 17.
                FileReferenceService.WriteFileInfo(file, null, null, DateUtilities.FastNow(), DateUtilities.FastNow().Add(TimeSpan.FromDays(7)));
            }

            return filesToCheck;
        }

        //Builds out the file info for any FileReference Entities that are found in .filesToCheck
        private static List<string> BuildFileInfosForFileReferenceEntities(List<string> filesToCheck, FileReferenceEntity[] fileReferenceEntities)
        {
            foreach (var fileReferenceEntity in fileReferenceEntities)
            {
                string path = "";
                foreach (var file in filesToCheck)
                {
                    // Matching is by substring, so a reference id that is contained in another
                    // file's name can claim the wrong file. Only the first match per entity is
                    // taken.
                    if (file.Contains(fileReferenceEntity.ReferenceId))
                    {
                        path = file;
                        break;
                    }
                }

                if (!string.IsNullOrEmpty(path))
                {
                    DateTime? deleteDate = null;
                    // A deleted entity gets the current time as its delete date. Live entities get
                    // null.
                    if (fileReferenceEntity.Deleted)
                    {
                        deleteDate = DateUtilities.FastNow();
                    }
                    FileReferenceService.WriteFileInfo(path, fileReferenceEntity.GetType().Name, fileReferenceEntity.GetEntityId(), fileReferenceEntity.CreatedOnDate, deleteDate, deleteDate);
                    // Removing items inside the outer foreach is allowed here because the inner
                    // loop has already ended with break.
                    filesToCheck.Remove(path);
                }
            }

            return filesToCheck;
        }

        //Builds out the file info for any FileData or FileReferences that are found to be part of active flows by .filesToCheck
        private static List<string> BuildFileInfosForInFlightFlows(List<string> filesToCheck, List<Tuple<string, string>> inFlightFilePaths)
        {
            foreach (Tuple<string, string> tuple in inFlightFilePaths)
            {
                string path = "";
                foreach (var file in filesToCheck)
                {
                    // Item2 is either "<id>_<name>" or a bare name, matched by substring against
                    // the full path. A short bare name can match other files.
                    if (file.Contains(tuple.Item2))
                    {
                        path = file;
                        break;
                    }

                }

                if (!string.IsNullOrEmpty(path))
                {
                    string fullyQualifiedName = typeof (FlowStateStorageData).FullName;
                    FileReferenceService.WriteFileInfo(path, fullyQualifiedName, tuple.Item1);
                    filesToCheck.Remove(path);
                }
            }

            return filesToCheck;
        }

        //Builds out the file info for any FileData or FileReferences that are found to be part of completed flows by .filesToCheck
        private static List<string> BuildFileInfosForCompletedFlows(List<string> filesToCheck, List<Tuple<string, string>> completedFilePaths)
        {
            ORM<FlowStateStorageData> flowOrm = new ORM<FlowStateStorageData>();
            ORM<Assignment> assignmentOrm = new ORM<Assignment>();
            foreach (Tuple<string, string> tuple in completedFilePaths)
            {
                string path = "";
                foreach (var file in filesToCheck)
                {
                    if (file.Contains(tuple.Item2))
                    {
                        path = file;
                        break;
                    }

                }

                if (!string.IsNullOrEmpty(path))
                {
                    // Item1 is the full tracking id and is used as the primary key. A missing row
                    // leaves the completion date null.
                    FlowStateStorageData storageData = flowOrm.Fetch(tuple.Item1);
                    DateTime? dateTime = null;
                    if (storageData != null)
                    {
                        dateTime = storageData.CompletedDateTime;
                    }
                    // One record is written for the flow and one for each assignment on it, so the
                    // file carries every owner found.
                    FileReferenceService.WriteFileInfo(path, typeof(FlowStateStorageData).FullName, tuple.Item1, null, null, dateTime);
                    //Iterate through all assignments associated to this Flow Tracking ID
                    foreach (Assignment assignment in assignmentOrm.Fetch(new FieldWhereCondition("flow_tracking_id", QueryMatchType.Equals, tuple.Item1)))
                    {
                        DateTime? completedDateTime = null;
                        var assignmentId = default(string);
                        if (assignment != null)
                        {
                            completedDateTime = assignment.CompletedDateTime;
                            assignmentId = assignment.AssignmentId;
                        }
                        FileReferenceService.WriteFileInfo(path, typeof(Assignment).FullName, assignmentId, null, null, completedDateTime);
                    }
                    

                    //move the files to the archive directory
                    try
                    {
                        // The file is removed from the list whether or not the move succeeds, so a
                        // failed archive does not also mark the file as an orphan.
                        FileStorageCleanupJob.MoveFileToArchiveDirectory(new FileInfo(path), path + ".info", false);
                        filesToCheck.Remove(path);
                    }
                    catch (Exception e)
                    {
                        LogConstants.FILE_MAINTENANCE.Warn(e, "There was a problem moving " + path + " into the archive directory. The file may have already been moved.");
                        filesToCheck.Remove(path);
                    }


                }
            }
            return filesToCheck;
        }

        //Delete any empty directories in the file storage directory except for the files to check directory
        internal static void DeleteEmptyDirectories()
        {
            // Walks the tree depth-first and deletes folders as they are popped. Parents are
            // checked before their children, so a parent that empties only after its children are
            // removed stays until the next pass.
            Stack<DirectoryInfo> stack = new Stack<DirectoryInfo>();
            stack.Push(new DirectoryInfo(Settings.GetSettings().FileStorageLocation));
            while (stack.Count != 0)
            {
                DirectoryInfo directory = stack.Pop();
                // The files-to-check folder is never deleted or walked, even when empty.
                if (!string.Equals(directory.FullName, new DirectoryInfo(FileReferenceService.FilesToCheckPath).FullName) && new DirectoryInfo(directory.FullName).Exists)
                {
                    //Ignore the DataStore directory and anything in there - contains ".filesToCheck", etc.
                    //Ignore the CookieDataProduction directory - this is the service tenants key directory for the encryption of Cookie Data
                    foreach (DirectoryInfo childDir in directory.GetDirectories())
                    {
                        if (!childDir.Name.Contains("DataStore") && !childDir.Name.Contains("CookieDataProduction"))
                        {
                            stack.Push(childDir);
                        }
                    }

                    // An archive folder whose only child is an empty files-to-check is deleted
                    // recursively, along with any files it holds directly. The child has already
                    // been pushed, so its later Exists check skips it.
                    if (directory.FullName.Contains(FileReferenceService.ArchiveDir) && directory.GetDirectories().Length == 1 && directory.GetDirectories()[0].Name == FileReferenceService.FilesToCheckDir && directory.GetDirectories()[0].GetFileSystemInfos().Length == 0)
                    {
                        //Delete all date directories within the archive directory eventually
                        directory.Delete(true);
                    }
                    else if (directory.GetDirectories().Length == 0 && directory.GetFiles().Length == 0 && !LetterNumDirRegex.IsMatch(directory.Name))
                    //Skip directories with 0-9, a-z as the directory.
                    {
                        // A single-character folder is kept even when empty, so the new layout
                        // stays in place.
                        directory.Delete();
                    }
                }

            }
        }

        //Combine multi-level relative directories into the path, and add the file name to the end.
        private string CombinePathAndRelativePath(string path, string[] relativeDir, string fileName)
        {
            // Example: a base of "Temp" with parts {"a","b"} and the name f.txt gives
            // Temp\a\b\f.txt.
            foreach (string relDir in relativeDir)
            {
                path = Path.Combine(path, relDir);
            }
            return Path.Combine(path, fileName);
        }
    }
}
