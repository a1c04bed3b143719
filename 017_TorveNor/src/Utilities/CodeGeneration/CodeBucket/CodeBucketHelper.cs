using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text;
using TorveNor;
using TorveNor.Data.DataTypes;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.DataStructure;
using TorveNor.Design.ToolboxFilter;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.CodeBucket;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Notifications;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.Utilities.CodeGeneration;
using TorveNor.Utilities.Data;
using TorveNor.Utilities.FrameworkUnitTests;
using Microsoft.CSharp;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Newtonsoft.Json;
using NVelocity;
using static TorveNor.ServiceLayer.Settings;
using RenroNix;
using ZenreLia;

namespace TorveNor.Utilities.CodeGeneration.CodeBucket
{
    /// <summary>
    /// Every member is static, so all fields below are process-wide, except
    /// ForceCompileAndLoadAssemblyInSync, which is per thread.
    /// </summary>
    public static class CodeBucketHelper
    {
        /// <summary>
        /// Invoked by the queued reload job after a successful install and then reset to null, so
        /// each assignment fires at most once. The inline install path in
        /// BuildAndCompileAllCodeBuckets does not call it.
        /// </summary>
        internal static SimpleDelegate OnCodeCompileCompleted;

        /// <summary>
        /// Each thread has its own copy, which starts false. When true,
        /// BuildAndCompileAllCodeBuckets ignores the DoNotCompileCodeBuckets shortcut and compiles
        /// and installs on the calling thread instead of queueing a job.
        /// </summary>
        [ThreadStatic]
        public static bool ForceCompileAndLoadAssemblyInSync;

        /// <summary>
        /// Used both for the target path under CodeBucketsAssembliesDirectory and, by its name
        /// without extension, to drop reference paths that point at a copy of this same assembly.
        /// </summary>
        public static string CODE_BUCKETS_ASSEMBLY_FILE_NAME
        {
            get
            {
                return "GeneratedCodeBuckets.dll";
            }
        }

        private static Log log = new Log(typeof(CodeBucketHelper));
        /// <summary>
        /// Serializes WriteCodeBucketFiles, so two callers cannot compare and rewrite bucket
        /// directories at the same time.
        /// </summary>
        private static readonly object lockObject = new object();
        /// <summary>
        /// Guards only the backup of the existing assembly file in BuildAndCompileAllCodeBuckets.
        /// </summary>
        private static readonly object fileBackuplockObject = new object();

        private static string loadError;
        /// <summary>
        /// The setter refreshes system validation issues only when the value actually changes, so
        /// setting the same text repeatedly costs nothing. Setting null clears the issue.
        /// </summary>
        public static string LoadError
        {
            get
            {
                return CodeBucketHelper.loadError;
            }
            set
            {
                if (CodeBucketHelper.loadError != value)
                {
                    CodeBucketHelper.loadError = value;
                    TorveNor.ServiceLayer.Utilities.SystemValidation.SystemValidationIssues.Update();
                }
            }
        }

        private static string compileError;
        /// <summary>
        /// Set to the warning-free error text when Compile finds compile errors, and set to null
        /// when BuildAndCompileAllCodeBuckets has nothing to compile. Like LoadError, it refreshes
        /// validation issues only on change.
        /// </summary>
        internal static string CompileErrors 
        {
            get
            {
                return CodeBucketHelper.compileError;
            }
            set
            {
                if (CodeBucketHelper.compileError != value)
                {
                    CodeBucketHelper.compileError = value;
                    TorveNor.ServiceLayer.Utilities.SystemValidation.SystemValidationIssues.Update();
                }
            }
        }

        /// <summary>
        /// Returns true when the bucket directory was created or rewritten, and false when the
        /// directory already existed and nothing differs. A first pass decides whether anything
        /// changed: the file counts must match, and each file on disk needs a new file under the
        /// same length-fixed name with equal bytes. Code files whose data structure or dependencies
        /// have vanished also count as changed. A second pass writes, deletes or stubs each file,
        /// then removes files on disk that have no entry. The caller uses the result to decide
        /// whether a compile is needed.
        /// </summary>
        private static bool WriteCodeBucketFiles(string bucketName, FileData[] codeFiles)
        {
            lock (lockObject)
            {
                // Checked inside the lock, so a bad name throws ArgumentException before any disk
                // access.
                if (string.IsNullOrEmpty(bucketName))
                    throw new System.ArgumentException("bucketName cannot be null nor empty", "bucketName");

                // Each bucket has its own subdirectory named after the bucket under
                // CodeBucketsDirectory.
                DirectoryInfo codeDir = new DirectoryInfo(Path.Combine(InstanceSettings.CodeBucketsDirectory, bucketName));

                // A directory that did not exist skips the comparison entirely, so this call
                // always ends by writing and returning true.
                if (!codeDir.Exists)
                {
                    codeDir.Create();
                }
                else
                {
                    // first check to see whether the files are the same, so we can save from recompiling
                    bool codeChanged = false;
                    FileData[] currentFiles = FileUtilities.LoadFiles(codeDir.FullName);
                    // Example: three files on disk against two new files counts as a change at
                    // once, with no per-file comparison.
                    if (currentFiles.Length != codeFiles.Length)
                        codeChanged = true;
                    else
                    {
                        foreach (FileData file in currentFiles)
                        {
                            // Names on disk are compared with the length-fixed form of the new
                            // names, because files with long paths were saved under a shortened name.
                            FileData newFileData = codeFiles.FirstOrDefault(cf => FixFileNameForLength(codeDir.FullName, cf.FileName) == file.FileName);
                            if (newFileData == null)
                            {
                                codeChanged = true;
                                break;
                            }

                            #region unusedCodebucketConstructors

                            // Equal bytes are not enough for files generated from a data
                            // structure. If the structure's type no longer resolves, its record no
                            // longer exists, or a dependency is missing, the write pass below will
                            // treat the file differently, so the bucket must be rewritten even
                            // when the contents match.
                            if(newFileData is CodeFileData codeFileData)
                            {
                                //need to clean the codebucket name from the Id of the file data
                                string dataTypeId = codeFileData.Id;

                                // Strips the bucket prefix from the Id. For example, bucket
                                // "Flows" with Id "Flows|abc" gives "abc". Replace removes every
                                // occurrence of the prefix text, not only the leading one.
                                if ((dataTypeId != null) && dataTypeId.StartsWith(bucketName + "|"))
                                {
                                    dataTypeId = dataTypeId.Replace(bucketName + "|", ""); //take the id without codebucket name
                                }

                                //check if the data structure still exists
                                if (dataTypeId != null && codeFileData.TypeName != null)
                                {
                                    // A TypeName that no longer resolves to a type forces a
                                    // rewrite, and the write pass then deletes this file.
                                    Type dataStructureType = TypeUtilities.FindTypeByFullName(codeFileData.TypeName, true);
                                    if (dataStructureType == null)
                                    {
                                        codeChanged = true;
                                        break;
                                    }
                                    //only check if the data structure is deleted if the type that was generated was actually a data structure
                                    if (dataStructureType != null && !(new DynamicORM()).Exists(dataStructureType, dataTypeId, false, false))
                                    {
                                        codeChanged = true;
                                        break;
                                    }
                                }
                  
                                //check if all the dependencies still exist:
                                if (codeFileData.DependsOn != null && codeFileData.DependsOn.Length > 0)
                                {
                                    // GetMissingTypes never returns null. Any name it lists means
                                    // the file will be replaced by a comment stub.
                                    List<string> missingTypes = GetMissingTypes(codeFileData.DependsOn);
                                    if (missingTypes != null && missingTypes.Count > 0)
                                    {
                                        codeChanged = true;
                                        break;
                                    }
                                }

                            }
                            #endregion


                            // The final check is a byte comparison. The loop stops at the first
                            // difference because one change is enough to rewrite the bucket.
                            if (!FileUtilities.CompareByteArrays(newFileData.Contents, file.Contents))
                            {
                                codeChanged = true;
                                break;
                            }
                        }
                    }

                    // Nothing differs, so no file is touched and the caller does not mark code as
                    // generated for this bucket.
                    if (!codeChanged)
                        return false;
                }
                log.Debug("copying bucket code files to directory '{0}'", codeDir.FullName);
                // A null codeFiles is treated as an empty array here and in the cleanup pass
                // below.
                foreach (FileData file in codeFiles ?? new FileData[0])
                {
                    // Recreates the directory if it has disappeared between iterations, so the
                    // writes below have a target.
                    if (!codeDir.Exists)
                        codeDir.Create();

                    // Writes under the length-fixed name, the same form the comparison and cleanup
                    // passes match against.
                    FileInfo destFile = new FileInfo(Path.Combine(codeDir.FullName, FixFileNameForLength(codeDir.FullName, file.FileName)));

                    // Empty contents mean the file should be removed rather than written as an
                    // empty file.
                    if (ArrayUtilities.IsEmpty(file.Contents))
                    {
                        if (destFile.Exists)
                            destFile.Delete();
                    }
                    else
                    {
                        #region unusedCodebucketConstructors

                        // The same checks as the comparison pass, but here they decide what is
                        // written. A missing type, a missing record or an INVALID state deletes
                        // the file and skips it. Missing dependencies replace the file with a
                        // comment-only stub.
                        if (file is CodeFileData codeFileData)
                        {
                            //need to clean the codebucket name from the Id of the file data
                            string dataTypeId = codeFileData.Id;

                            if ((dataTypeId != null) && dataTypeId.StartsWith(bucketName + "|"))
                            {
                                dataTypeId = dataTypeId.Replace(bucketName + "|", ""); //take the id without codebucket name
                            }

                            //check if the data structure still exists
                            if (codeFileData.Id != null && codeFileData.TypeName != null)
                            {
                                // An unresolvable TypeName deletes any existing file and skips the
                                // write.
                                Type dataStructureType = TypeUtilities.FindTypeByFullName(codeFileData.TypeName, true);
                                if (dataStructureType == null)
                                {
                                    if (destFile.Exists)
                                        destFile.Delete();
                                    continue;
                                }

                                if (dataStructureType != null)
                                {
                                    // The record is fetched rather than only checked for
                                    // existence, because its State is read below. A result that is
                                    // null or not an IORMEntity deletes the file.
                                    var dataStructure = (new DynamicORM()).Fetch(dataStructureType, dataTypeId, false, false) as IORMEntity;
                                    if (dataStructure == null)
                                    {
                                        if (destFile.Exists)
                                            destFile.Delete();
                                        continue;
                                    }

                                    //also delete if the type is flagged as invalid by this point, since its not capable of being compiled due to chnages etc:
                                    if (dataStructure is AbstractDataType && (dataStructure as AbstractDataType).State == AbstractDataType.INVALID)
                                    {
                                        // MarkDataStructureFailures sets this state for structures
                                        // named in compile errors, so deleting the file here keeps
                                        // the next compile from failing on the same code.
                                        if (destFile.Exists)
                                            destFile.Delete();
                                        continue;
                                    }
                                }

                                //check if all the dependencies still exist:
                                if (codeFileData.DependsOn != null && codeFileData.DependsOn.Length > 0)
                                {
                                    List<string> missingTypes = GetMissingTypes(codeFileData.DependsOn);
                                    // When any dependency is missing, the file is replaced rather
                                    // than dropped, so its name stays on disk with a note about
                                    // what was missing.
                                    if (missingTypes.Count > 0)
                                    {
                                        if (destFile.Exists)
                                            destFile.Delete();

                                        //still generate the file, but let them know its not valid:
                                        StringBuilder sb = new StringBuilder();
                                        // The stub keeps the file name but holds only comment
                                        // lines: this header and one line per missing type name.
                                        // It therefore compiles to nothing.
                                        sb.AppendLine("// could not output because missing types");
                                        Array.ForEach(missingTypes.ToArray(), i => sb.AppendLine("//  " + i));

                                        File.WriteAllText(destFile.FullName, sb.ToString());
                                        continue;
                                    }
                                }
                            }
                        }
                        #endregion


                        // Deletes an existing file without a .cs ending first. The write below
                        // recreates it from the new contents.
                        if (!destFile.FullName.EndsWith(".cs") && destFile.Exists)
                            destFile.Delete();

                        //Log when code files is going to be changed(but it won't - just a log):
                        try
                        {
                            // This comparison only feeds a debug log line. Any exception from
                            // reading the old file is swallowed so that it can never stop the
                            // write.
                            if (File.Exists(destFile.FullName) &&
                                !ArrayUtilities.AreArraysEqualWithSorting(File.ReadAllBytes(destFile.FullName), file.Contents, true))
                            {
                                log.Debug($"Code File Changed: {destFile.FullName}");
                            }
                        }
                        catch 
                        {
                            //Just logging/ignoring errors:
                        }

                        // The file is always rewritten, even when the logged comparison found it
                        // unchanged.
                        File.WriteAllBytes(destFile.FullName, file.Contents);
                    }
                }
                // Any file on disk with no entry in codeFiles is deleted. Names are compared in
                // their FixFileNameForLength form, so a shortened file matches its long name here.
                string[] filesInDirectory = Directory.GetFiles(codeDir.FullName);
                // Files skipped above with continue still have an entry in codeFiles, so this pass
                // leaves them alone. Their deletion, if any, already happened at the skip.
                foreach (string file in filesInDirectory)
                {
                    if ((codeFiles ?? new FileData[0]).FirstOrDefault(p => FixFileNameForLength(codeDir.FullName, p.FileName) == Path.GetFileName(file)) == null)
                        File.Delete(file);
                }
                // Returns true even when every file was deleted or stubbed, because the directory
                // contents did change.
                return true;
            }
        }

        /// <summary>
        /// Returns the entries of dependsOn that DefinedDataStructure.IsValidType rejects, in their
        /// original order. The list is empty when all are valid and is never null. Callers check
        /// dependsOn for null and emptiness before calling.
        /// </summary>
        private static List<string> GetMissingTypes(string[] dependsOn)
        {
            List<string> missingFiles = new List<string>();

            foreach (var dependType in dependsOn)
            {
                var type = DefinedDataStructure.IsValidType(dependType);
                if (!type)
                {
                    missingFiles.Add(dependType);
                }
            }


            return missingFiles;
        }

        /// <summary>
        /// Returns fileName unchanged when directory plus file name fits in 255 characters, and
        /// otherwise a shortened name from StringUtils.CreateShortVariableName. Example: a
        /// 200-character directory and a 70-character name combine to 271 characters, which is 16
        /// over, so the shortened name may be at most 54 characters.
        /// </summary>
        public static string FixFileNameForLength(string directoryName, string fileName)
        {
            string filePath = Path.Combine(directoryName, fileName);

            // A combined path of exactly 255 characters is still accepted unchanged.
            if (filePath.Length <= 255) //max file path length is always 255, unless we turn long file allowance on
                return fileName;

            // Measured on the combined path, because the directory part takes from the same limit
            // as the name.
            int numberOfCharsOver = filePath.Length - 255;
            //since the code compiler has start with max 64 chars, lets allow for that
            return StringUtils.CreateShortVariableName(
                fileName, //need to calculate full file path since this could be adding multiple subdirectories
                fileName.Length - numberOfCharsOver, //maxlength is the length until you get to the 255 chars
                10,
                -1,
                true);
        }

        /// <summary>
        /// Returns the names of the CodeBucketHeader records that match the current flavour
        /// conditions, in the order the fetch yields them. BuildAndCompileAllCodeBuckets uses these
        /// names to keep and process bucket directories.
        /// </summary>
        private static string[] GetSortedBucketsTree()
        {
            ORM<CodeBucketHeader> codebucketHeaderORM = new ORM<CodeBucketHeader>();
            
            CodeBucketHeader[] headers = codebucketHeaderORM.Fetch(CodeBucketService.GetFlavourConditions(null), false, false);
            //Id is the name
            return headers.Select((CodeBucketHeader h) => h.Name).ToArray();
        }

        /// <summary>
        /// Subscribers receive the revision id first, then the source code path.
        /// </summary>
        public static event Action<string, string> CodeBucketsCompiled;

        internal static void InvokeCodeBucketsCompiled(string revisionId, string sourceCodePath)
        {
            // With no subscribers, the null-conditional call makes this a no-op.
            CodeBucketsCompiled?.Invoke(revisionId, sourceCodePath);
        }

        /// <summary>
        /// Throws BusinessRuleException when the service/method pair is already taken. That happens
        /// if another non-archived registration that generates a service uses the same service and
        /// method names, or if a hosted service has this name under a different interface name. The
        /// registration with registrationId itself is excluded, so saving the same flow again
        /// passes.
        /// </summary>
        public static void CheckNameReserved(string registrationId, string serviceName, string methodName)
        {
            //check for a service with the same name with a differnt method:
            var existingRegistration = EntityCache<ElementRegistration>.GetCache("WithServices", (er) => er.ShouldGenerateService && !er.ElementAttribute.Contains(ElementType.Archive),
                new FieldWhereCondition("should_generate_service", QueryMatchType.Equals, true),
                new FieldWhereCondition("is_archive", QueryMatchType.Equals, false))
                .AllEntities.FirstOrDefault(er => er.GeneratedServiceMethod == methodName &&
                er.GeneratedServiceName == serviceName &&
                er.ComponentRegistrationId != registrationId &&
                !er.ElementAttribute.Contains(ElementType.Archive));
            if (existingRegistration != null)
            {
                throw new BusinessRuleException(
                    $"There is a conflict with {existingRegistration.EntityName} in folder [{existingRegistration.GetFolder()?.FullPath}].  Both flows have the same service name/method name.  Service names must be unique.");
            }

            //now check the wcf service host:
            string designationInterfaceName = "Decisions.API.I" + serviceName;

            // A hosted service with this name and exactly the expected interface name is this
            // flow's own service, so it is allowed. Only a different interface name is a conflict.
            var existingServiceInfo = ServicesHelper.AllServices.FirstOrDefault(service => service.ServiceName == serviceName && service.ServiceInterfaceName != designationInterfaceName);
            if (existingServiceInfo != null)
            {
                throw new BusinessRuleException("Service with name " + serviceName + " already exists.  You cannot host a different service with the same name.");
            }
        }

        /// <summary>
        /// This will merge the 2 lists of files together.  If the same file exists in both lists, the one in newList will override the one in the currentList
        /// </summary>
        /// <param name="currentList"></param>
        /// <param name="newList"></param>
        /// <returns></returns>
        internal static FileData[] MergeCodeFiles(FileData[] currentList, FileData[] newList)
        {
            // Keyed by FileName, and later writes win. Example: current {A.cs v1, B.cs} merged
            // with new {A.cs v2} gives {A.cs v2, B.cs}. Duplicate names within one list also keep
            // the last one.
            Dictionary<string, FileData> fileDataMap = new Dictionary<string, FileData>();

            foreach (FileData fileData in currentList)
            {
                fileDataMap[fileData.FileName] = fileData;
            }
            foreach (FileData fileData in newList)
            {
                fileDataMap[fileData.FileName] = fileData;
            }

            return fileDataMap.Values.ToArray();
        }
        
        /// <summary>
        /// This will merge the 2 lists of references together.  If the same reference exists in both lists, the one in newList will override the one in the currentList
        /// </summary>
        /// <param name="currentList"></param>
        /// <param name="newList"></param>
        /// <returns></returns>
        internal static AbstractAssemblyReference[] MergeReferences(AbstractAssemblyReference[] currentList, AbstractAssemblyReference[] newList)
        {
            // Union yields distinct references in order, all of currentList first and then the
            // newList entries not already seen, using the reference type's own equality.
            return currentList.Union(newList).ToArray();
        }


        /// <summary>
        /// Removes, through the service, every file of the bucket whose text contains id anywhere,
        /// then deletes the bucket directory if it has no entries left. It does nothing when the
        /// bucket or its files cannot be found.
        /// </summary>
        public static void RemoveCodeBucketWithId(string codeBucketName, string id)
        {
            if (CodeBucketService.Instance.GetCodeBucket(new SystemUserContext(), codeBucketName) == null)
                return;

            FileData[] codeBucket = CodeBucketService.Instance.GetCodeBucketCodeFiles(new SystemUserContext(), codeBucketName);
            if (codeBucket == null)
                return;

            foreach (FileData file in codeBucket)
            {
                // Contents are decoded as UTF-8 and matched as a plain substring, so any file that
                // mentions the id is removed, one call per file.
                if (Encoding.UTF8.GetString(file.Contents).Contains(id))
                    CodeBucketService.Instance.RemoveCodeBucketCodeFiles(new SystemUserContext(), codeBucketName, new string[] { file.FileName});
            }

            string path = Path.Combine(InstanceSettings.CodeBucketsDirectory, codeBucketName);
            if (Directory.Exists(path))
            {
                //checking if the folder is empty, if its empty then it has no usage, therefore delete the folder:
                if (!Directory.EnumerateFileSystemEntries(path).Any())
                {
                    FileUtilities.DirectoryDelete(path, false); //deletes the entire codeBucket
                }
            }
        }

        /// <summary>
        /// onComplete receives null when the work is skipped, nothing needs loading, the install
        /// succeeds or the reload job finishes, and the exception when loading fails. A non-null
        /// canidateCodeBucket is written first from its own files, and its stored copy is skipped
        /// in the main loop.
        /// </summary>
        public static void BuildAndCompileAllCodeBuckets(CodeBucketData canidateCodeBucket = null, bool hostServices = true, Action<Exception> onComplete = null)
        {
            // With a deployment lock enabled, nothing is written or compiled, but the callback
            // still fires so that callers waiting on it continue.
            if (Settings.GetSettings().DeploymentLockEnabled)
            {
                onComplete?.Invoke(null);
                return;
            }

            // Skipped unless this thread forces a synchronous compile. The callback still receives
            // null.
            if (ResourcesDirectoriesHelper.DoNotCompileCodeBuckets && !ForceCompileAndLoadAssemblyInSync)
            {
                // it will be forcefully loaded in management service
                onComplete?.Invoke(null);
                return;
            }
        
            //create the directory for the op history if it doesn't exist
            if (!Directory.Exists(InstanceSettings.CodeBucketsHistoryDirectory))
            {
                // The first time the history directory is created, the existing bucket sources are
                // zipped as an initial backup named with the code version.
                Directory.CreateDirectory(InstanceSettings.CodeBucketsHistoryDirectory);

                //Keep an initial backup of the existing code bucket files
                if(Directory.Exists(InstanceSettings.CodeBucketsDirectory))
                    ZipUtilities.ZipDirectory(new FileInfo(Path.Combine(InstanceSettings.CodeBucketsHistoryDirectory, ($"{ZenriVia.CODE_VERSION}-Initial.zip"))), new DirectoryInfo(InstanceSettings.CodeBucketsDirectory));
           
            }
            // Each subfolder of the load directory becomes a bucket of the same name with
            // Override. An existing bucket keeps its references and a new one gets none. The
            // folder is then renamed by appending "ed-" and a sortable timestamp with colons
            // replaced by dots, so the same folder is not imported again on the next run.
            if (Directory.Exists(InstanceSettings.CodeBucketsLoadDirectory))
            {
                DirectoryInfo[] codeDirectoryList = new DirectoryInfo(InstanceSettings.CodeBucketsLoadDirectory).GetDirectories();
                foreach (DirectoryInfo codeDirectory in codeDirectoryList)
                {
                    var currentCodeBucket = CodeBucketService.Instance.GetCodeBucket(new SystemUserContext(), codeDirectory.Name);
                    if (currentCodeBucket != null) //already have code bucket in registry
                    {                        
                        CodeBucketService.UpdateCodeBucketData(codeDirectory.Name, FileUtilities.LoadFiles(codeDirectory.FullName), currentCodeBucket.References, BucketUpdateType.Override, true);
                    }
                    else //new codebucket
                    {
                        CodeBucketService.UpdateCodeBucketData(codeDirectory.Name, FileUtilities.LoadFiles(codeDirectory.FullName), new AbstractAssemblyReference[0], BucketUpdateType.Override, true);
                    }
                }

                // now we want to move the old code bucket load directory
                Directory.Move(InstanceSettings.CodeBucketsLoadDirectory, InstanceSettings.CodeBucketsLoadDirectory + "ed-" + DateUtilities.Now().ToString("s").Replace(":", "."));
            }

            ORM<CodeBucketHeader> headerORM = new ORM<CodeBucketHeader>();

            //sync
            log.Debug("synchronizing code bucket assemblies");
            FileInfo codeBucketsAssemblyFileInfo = new FileInfo(Path.Combine(InstanceSettings.CodeBucketsAssembliesDirectory, CODE_BUCKETS_ASSEMBLY_FILE_NAME));

            // The check is repeated inside the lock, so the backup runs only if the file still
            // exists once the lock is held.
            if (File.Exists(codeBucketsAssemblyFileInfo.FullName))
            {
                //save the record of the file that becomes active
                lock (fileBackuplockObject)
                {
                    if (File.Exists(codeBucketsAssemblyFileInfo.FullName))
                    {
                        FileUtilities.BackupFile(codeBucketsAssemblyFileInfo, 20);
                    }
                }
            }

            // now sort the buckets by references
            // the first element in the result will be the code bucket with the head of the tree
            // there is a bucket both for the design time and runtime, this takes in the bucket name and shows only
            // the strucures in the tree for that bucket flavour
            log.Debug("sorting code buckets by references");
            string[] sortedBucketsTree = GetSortedBucketsTree();
            // Guards against a null result, so the cleanup and loop below can run on an empty
            // list.
            sortedBucketsTree = sortedBucketsTree != null ? sortedBucketsTree : new string[0];

            // Cleanup old buckets.
            if(Directory.Exists(InstanceSettings.CodeBucketsDirectory)) {
                foreach(var directory in Directory.GetDirectories(InstanceSettings.CodeBucketsDirectory)){
                    // Any bucket directory whose last path segment is not among the header names
                    // is deleted with its contents.
                    if(!sortedBucketsTree.Contains(directory.Split(Path.DirectorySeparatorChar).Last())) {
                        if(Directory.Exists(directory)) {
                            FileUtilities.DirectoryDelete(directory, false);
                        }
                    }
                }
            }   

            // Becomes true once any WriteCodeBucketFiles call reports a change, or when the
            // assembly file is missing while headers exist. Only then is a compile delegate built.
            bool codeGenerated = false;
            CodeBucketHeader bucket = null;
            List<AbstractAssemblyReference> references = new List<AbstractAssemblyReference>();

            // The candidate is written from its in-memory files before the stored buckets, and its
            // header is looked up by its flavoured name to pick up its references.
            if (canidateCodeBucket != null)
            {
                if(WriteCodeBucketFiles(canidateCodeBucket.CodeBucketName, canidateCodeBucket.CodeFiles))
                    codeGenerated = true;

                bucket = headerORM.Fetch(CodeBucketService.GetFlavouredName(canidateCodeBucket.CodeBucketName));
                if (bucket != null)
                    references.AddRange(bucket.References);
            }

            foreach (string name in sortedBucketsTree)
            {
                bucket = headerORM.Fetch(name);

                // Skips the candidate so its stored, possibly older, data does not overwrite the
                // files written just above.
                if (canidateCodeBucket != null && canidateCodeBucket.CodeBucketName == name)
                    continue;

                if (bucket == null)
                    continue;

                CodeBucketData[] caches = EntityCache<CodeBucketData>.GetCache().AllEntities.Where(cbd => cbd.CodeBucketName == bucket.Name).ToArray();

                CodeBucketData codeBucketData = null;
                // With several cached entries, the one with the latest StoredDateTime wins.
                // Example: dates T1, T3, T2 select T3. An entry without a date neither replaces
                // the current pick nor is replaced by a later one.
                if (caches.Length > 1)
                {
                    log.Info("more than one active code bucket in " + name);
                    foreach (CodeBucketData tempData in caches)
                    {
                        if (codeBucketData == null)
                            codeBucketData = tempData;

                        if (tempData.StoredDateTime.HasValue && tempData.StoredDateTime.HasValue && codeBucketData.StoredDateTime.HasValue && codeBucketData.StoredDateTime.HasValue && codeBucketData.StoredDateTime.Value < tempData.StoredDateTime.Value)
                            codeBucketData = tempData;
                    }
                }
                else if (caches.Length == 1)
                {
                    codeBucketData = caches[0];
                }
                else
                {
                    //delete the directory if empty and doesn't exist in ORM:
                    var directoryInfo = new DirectoryInfo(Path.Combine(InstanceSettings.CodeBucketsDirectory, name));
                    // No cached data at all: the bucket's directory is removed and the bucket is
                    // left out of the compile.
                    if (directoryInfo.Exists)
                        FileUtilities.DirectoryDelete(Path.Combine(InstanceSettings.CodeBucketsDirectory, name), false);

                    continue;
                }

                if (codeBucketData == null)
                    throw new LoggedException(string.Format("CodeBucketData '{0}' does not exist", bucket.BucketDataId));

                // A bucket with no code files loses its directory and contributes no references.
                if (ArrayUtilities.IsEmpty(codeBucketData.CodeFiles))
                {
                    log.Info(string.Format("bucket '{0}' has no code files", bucket.Name));
                    //delete no longer used code files
                    if (new DirectoryInfo(Path.Combine(InstanceSettings.CodeBucketsDirectory, name)).Exists)
                        FileUtilities.DirectoryDelete(Path.Combine(InstanceSettings.CodeBucketsDirectory, name), false);

                    continue;
                }
                if (WriteCodeBucketFiles(name, codeBucketData.CodeFiles))
                    codeGenerated = true;

                // Only buckets that reach this point, meaning those with code files, add their
                // references to the compile.
                references.AddRange(bucket.References);
            }

            //if the file does not exist in the path and there are buckets in the registry... we generate the assembly
            if (!File.Exists(codeBucketsAssemblyFileInfo.FullName) && headerORM.GetCount() > 0)
                codeGenerated = true;

            // Stays null when nothing changed. The load steps below then only install an existing
            // assembly.
            Func<AbstractUserContext, FileInfo> codeCompileAction = null;
            if (codeGenerated)
            {
                // The backup zip name combines the code version, a sortable timestamp and the
                // current millisecond, so two backups taken within the same second usually get
                // different names.
                string backupFileName = Path.Combine(InstanceSettings.CodeBucketsHistoryDirectory, ($"{ZenriVia.CODE_VERSION}-{DateUtilities.Now().ToString("s").Replace(":", ".")}.{DateUtilities.Now().Millisecond}.zip"));

                if (!Directory.Exists(InstanceSettings.CodeBucketsHistoryDirectory))
                    Directory.CreateDirectory(InstanceSettings.CodeBucketsHistoryDirectory);

                //back up the current directory:
                ZipUtilities.ZipDirectory(new FileInfo(backupFileName), new DirectoryInfo(InstanceSettings.CodeBucketsDirectory));

                List<string> referencePaths = new List<string>();
                // now get references
                foreach (AbstractAssemblyReference reference in references)
                {
                    // A null result from ResolveAssemblies is treated as no assemblies.
                    foreach (string assemblyPath in reference.ResolveAssemblies() ?? new string[0])
                    {
                        // Skips any path whose file name starts with the generated assembly's name
                        // without extension, so the new assembly never references an older build
                        // of itself.
                        if (Path.GetFileNameWithoutExtension(assemblyPath).StartsWith(Path.GetFileNameWithoutExtension(CODE_BUCKETS_ASSEMBLY_FILE_NAME)))
                            continue;
                        if (!referencePaths.Contains(assemblyPath))
                            referencePaths.Add(assemblyPath);
                    }
                }

                // add some system references
                referencePaths.Add(typeof(DataContractAttribute).Assembly.Location);
                referencePaths.Add(typeof(string).Assembly.Location);

                //More dependencies that were not in ondemand:
                referencePaths.Add(typeof(AutoRegisterServiceAttribute).Assembly.Location);

                // Adds every loaded assembly except dynamic ones, the svcutil library, those under
                // the code bucket assemblies directory, unloaded ones and those without a
                // location.
                foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies().Where(a => (!a.IsDynamic && (!(a.FullName?.Contains("dotnet-svcutil-lib") ?? false)) && !a.Location.StartsWith(InstanceSettings.CodeBucketsAssembliesDirectory) && !TypeUtilities.IsUnloadedAssembly(a)) && !string.IsNullOrEmpty(a.Location)))
                {
                    referencePaths.Add(assembly.Location);
                }

                // Duplicates from the steps above are removed, and the list is sorted so the
                // compiler receives the same order regardless of assembly load order.
                string[] distinctReferencePaths = referencePaths.Distinct().ToArray();

                Array.Sort(distinctReferencePaths);

                // The closure captures the target file, backup name and reference list. It runs
                // later, either inline below or inside the queued reload job.
                codeCompileAction = (userContext) => Compile(userContext, codeBucketsAssemblyFileInfo, backupFileName, distinctReferencePaths);
            } else
            {
                // Nothing was compiled this time, so any earlier compile error text is cleared.
                CompileErrors = null;
            }

            // Nothing changed and an assembly is already loaded, so there is nothing to compile or
            // install.
            if (codeGenerated == false && TypeUtilities.CurrentGeneratedAssembly != null)
            {
                onComplete?.Invoke(null);
                return;
            }
           

            log.Debug("loading bucket assembly '{0}'", codeBucketsAssemblyFileInfo);
            // The work runs inline when there is no loaded assembly, no root user context or
            // client event session, a unit test is running, or this thread forces sync. Otherwise
            // it is queued as a job.
            try
            {
                // the reload is only done synchronously when there isn't a current assembly, e.g. it failed to load
                if (TypeUtilities.CurrentGeneratedAssembly == null ||
                    UserContextHolder.GetRootUserContext() == null ||
                    UserContextHolder.GetRootUserContext().ClientEventSessionId == null ||
                    UnitTestController.IsRunningTest ||
                    ForceCompileAndLoadAssemblyInSync)
                {
                    if (codeCompileAction != null)
                    {
                        // The returned file is ignored. A failed compile throws, and the catch
                        // below reports it.
                        codeCompileAction(UserContextHolder.GetRootUserContext());
                    }

                    if (!File.Exists(codeBucketsAssemblyFileInfo.FullName))
                    {
                        //nothing found... return gracefully
                        //This would be the case if codeGenerated==false, and there is no assembly file.
                        return;
                    }
                    
                    // Installs whatever assembly file is present, freshly compiled or left from
                    // before.
                    InstallCodeBucketAssembly(codeBucketsAssemblyFileInfo.FullName);
                    onComplete?.Invoke(null);
                }
                else
                {
                    SetupReloadAssemblyJob(UserContextHolder.GetRootUserContext(), codeCompileAction, onComplete);
                }
            }
            catch (Exception ex)
            {
                // Failures notify the root user when there is one and are passed to onComplete. A
                // BusinessRuleException is rethrown unchanged, and anything else is wrapped in a
                // LoggedException that names the assembly path.
                var rootUserContext = UserContextHolder.GetRootUserContext();
                if (rootUserContext != null)
                    NotifyOnError(rootUserContext, ex);
                onComplete?.Invoke(ex);
                if (ex is BusinessRuleException)
                    throw;
                throw new LoggedException($"Error loading bucket assembly '{codeBucketsAssemblyFileInfo}'.", ex);
            }
        }
        
        /// <summary>
        /// A non-administrator gets a personal popup, and the administrators group always gets one.
        /// An administrator who triggered the compile is reached only through the group.
        /// </summary>
        private static void NotifyOnError(AbstractUserContext userContext, Exception ex)
        {
            NotificationMessage notificationMessage = new NotificationMessage("Code Compile Failed.", ex.Message);
            if (!userContext.GetAccount().IsAdministrator())
                NotificationService.Instance.SendPopupNotificationToAccount(new SystemUserContext(), userContext.GetAccount().AccountID, UserIdentifierType.AccountID, notificationMessage);

            //send to admin group
            NotificationService.Instance.SendPopupNotificationToGroup(userContext, "ADMINISTRATORS GROUP", GroupIdentifierType.GroupID, notificationMessage);
        }

        /// <summary>
        /// Writes the compile parameters to a file, runs the external compiler with that file's
        /// path, then reads a JSON CompileResult from the result path. On success it copies the
        /// output over the target assembly and returns it. It returns null when there are no errors
        /// and no output path, and throws BusinessRuleException on any other failure. The history
        /// record is stored in every case.
        /// </summary>
        private static FileInfo Compile(AbstractUserContext userContext, FileInfo codeBucketsAssemblyFileInfo, string backupFileName, string[] distinctReferencePaths)
        {
            CompileParameters compileParameters = new CompileParameters(
                                                                        InstanceSettings.CodeBucketsDirectory,
                                                                        codeBucketsAssemblyFileInfo.FullName,
                                                                        false,
                                                                        distinctReferencePaths,
                                                                        null);
            
            // now we generate the code in the bucket, in a separate compiler process
            var startInfo = new ProcessStartInfo();
            startInfo.CreateNoWindow = false;
            startInfo.UseShellExecute = false;
            startInfo.FileName = Path.Combine(TorveNor.ServiceLayer.BaseDirectoryConstant.BinariesRootDirectory, "SHMCBC.exe");
            startInfo.WindowStyle = ProcessWindowStyle.Hidden;
            startInfo.RedirectStandardOutput = startInfo.RedirectStandardError = true;
            // The parameter file path is wrapped in quotes so that a path with spaces reaches the
            // compiler as a single argument.
            startInfo.Arguments = "\"" + compileParameters.WriteInputArgumentsAndGetPath() + "\"";

            CodeCompileResult operationHistoryItem = new CodeCompileResult();
            operationHistoryItem.CompileStartTime = DateUtilities.Now();

            try
            {
                CompileResult result = null;
                using (var process = Process.Start(startInfo))
                {
                    int timeOut = 1000 * 60 * 5;
                    // Both streams are read asynchronously before waiting, so the child cannot
                    // block on a full output pipe while this thread waits for it to exit.
                    var errorTask = process.StandardError.ReadToEndAsync();
                    var outputTask = process.StandardOutput.ReadToEndAsync();
                    // 1000 * 60 * 5 = 300000 ms, which is five minutes.
                    process.WaitForExit(timeOut);
                    if (!process.HasExited)
                    {
                        log.Error("Compilation process timed out.");
                        // A process that times out is killed, but the result file is still checked
                        // below.
                        process.Kill();
                    }

                    // Blocks until the error stream closes, which happens once the process has
                    // exited or been killed.
                    string errors = errorTask.Result;
                    string resultPath = compileParameters.GetResultPath();

                    // A missing result file is recorded in the history and thrown before the
                    // output is inspected.
                    if (!File.Exists(resultPath))
                    {
                        operationHistoryItem.HasError = true;
                        operationHistoryItem.Errors = "Could not find result file at path:" + resultPath;
                        throw new BusinessRuleException("Error compiling generated code. See log for full details. " + operationHistoryItem.Errors);
                    }

                    var jsonResult = File.ReadAllText(resultPath);
                    operationHistoryItem.CompileEndTime = DateUtilities.Now();

                    // Any text at all on standard error counts as a failure, even when a result
                    // file was written.
                    if (!string.IsNullOrEmpty(errors))
                    {
                        operationHistoryItem.HasError = true;
                        operationHistoryItem.Errors = errors;
                        throw new BusinessRuleException("Error compiling generated code. See log for full details. " + errors);

                    }

                    if (!String.IsNullOrWhiteSpace(jsonResult))
                    {
                        result = JsonConvert.DeserializeObject<CompileResult>(jsonResult);
                    }
                                           
                }
                // An empty or whitespace-only result file leaves result null and ends up here.
                if (result == null)
                {
                    operationHistoryItem.HasError = true;
                    operationHistoryItem.Errors = "Could not recive result from compiler";
                    throw new BusinessRuleException("Error compiling generated code. See log for full details. Could not recive result from compiler");
                }
                operationHistoryItem.CompileId = result.Id;
                // CompileErrors gets only the errors without warnings. The log and a details file
                // beside the backup zip (its name plus ".details.txt") get the full text followed
                // by every reference path.
                if (result != null && result.CompileError?.HasErrors == true)
                {
                    operationHistoryItem.HasError = true;
                    StringBuilder sb = new StringBuilder(result.CompileError.Errors);
                    CompileErrors = result.CompileError.ErrorsWithoutWarnings;
                    operationHistoryItem.Errors = CodeBucketHelper.CompileErrors;

                    Array.ForEach(distinctReferencePaths, ar => sb.AppendLine("assembly: " + ar));
                    log.Error($"Error compiling generated code.   {Environment.NewLine}{Environment.NewLine}{ sb.ToString()}");
                    File.WriteAllText(backupFileName + ".details.txt", sb.ToString());
                    operationHistoryItem.BackupFileName = backupFileName;
                    // The names of failing files, without extension, are tried as data structure
                    // names. Matches are marked INVALID, so the next WriteCodeBucketFiles leaves
                    // them out.
                    if (result.CompileError.Files != null)
                        MarkDataStructureFailures(result.CompileError.Files.Select<string, string>(new Func<string, string>(Path.GetFileNameWithoutExtension)));

                    //notify the admin user:
                    NotificationService.Instance.SendPopupNotificationToAccount(new SystemUserContext(), userContext.GetAccount().AccountID, UserIdentifierType.AccountID, new NotificationMessage("Code Compile", "Code Compile Failed.  See Logs for details."));

                    // The message includes at most the first 1000 characters of the details. For
                    // example, 2500 characters are cut to 1000 and followed by dots.
                    throw new BusinessRuleException("Error compiling generated code. See log for full details. " + Environment.NewLine + sb.ToString().Substring(0, Math.Min(1000, sb.Length)) + "...............");
                }

                if (!string.IsNullOrEmpty(result?.OutputAssemblyPath))
                {
                    // success in compiling the code, copy the file
                    operationHistoryItem.AssemblyPath =result.OutputAssemblyPath;
                    // Overwrites the target assembly with the compiler's output before it is
                    // committed.
                    File.Copy(new FileInfo(result.OutputAssemblyPath).FullName, codeBucketsAssemblyFileInfo.FullName, true);
                    // commit it
                    
                    ServerResourcesUtilitites.CommitCodeBucketsAssembly();

                    return codeBucketsAssemblyFileInfo;

                }
                // Reached when the compiler reported no errors but gave no output path. This is
                // recorded as an error and returns null.
                operationHistoryItem.HasError = true;
                operationHistoryItem.Errors = "Unexpected error occured";
                return null;
            }
            finally
            {
                // Runs on success, failure and exceptions alike, so every attempt leaves a history
                // record, possibly without an end time.
                var operationHistoryORM = new ORM<CodeCompileResult>();
                operationHistoryORM.Store(operationHistoryItem);
            }
        }

        /// <summary>
        /// Names with no matching data structure are skipped. For matches, only the "state" field
        /// is stored.
        /// </summary>
        private static void MarkDataStructureFailures(IEnumerable<string> potentialDataStructureNames)
        {
            DynamicORM orm = new DynamicORM();
            foreach (string name in potentialDataStructureNames)
            {
                AbstractDataType dataType = DataStructureService.GetDataStructureByName(name);
                if (dataType != null)
                {
                    dataType.State = AbstractDataType.INVALID;
                    orm.Store(dataType, false, false, "state");
                }
            }
        }

        /// <summary>
        /// Queues a job that runs now under the given user context. It compiles, installs, reports
        /// hosting errors and newly hosted services, fires the one-shot callback and then
        /// onComplete. Exceptions are logged and sent to the user and administrators, and they are
        /// not rethrown from the job.
        /// </summary>
        private static void SetupReloadAssemblyJob(AbstractUserContext userContext, Func<AbstractUserContext, FileInfo> compileDeletgate, Action<Exception> onComplete = null)
        {
            var job = new DefaultThreadJob("ReloadJob", () =>
            {
                using (UserContextHolder.Register(userContext))
                {
                    try
                    {
                        FileInfo assemblyFile = compileDeletgate?.Invoke(userContext);
                        // A null delegate or a null compile result installs nothing and only
                        // reports completion.
                        if (assemblyFile == null)
                        {
                            onComplete?.Invoke(null);
                            //Go back to doing nothing:
                            return;
                        }

                        // A snapshot taken before install, so the services that are new can be
                        // found afterwards.
                        ServiceInfo[] oldServices = ServicesHelper.AllServices;

                        InstallCodeBucketAssembly(assemblyFile.FullName);

                        //Alert user if services are not able to Host after installing code bucket assembly
                        if (ServicesHelper.HostingErrorMessages.Value != null)
                        {
                            foreach (var message in ServicesHelper.HostingErrorMessages.Value)
                            {
                                NotificationService.Instance.SendPopupNotificationToAccount(new SystemUserContext(), userContext.GetAccount().AccountID, UserIdentifierType.AccountID, new NotificationMessage("Error Hosting Service", message));
                            }
                        }

                        foreach (ServiceInfo serviceInfo in ServicesHelper.AllServices)
                        {
                            // A service counts as new when no service in the snapshot has the same
                            // name. Each new one gets its own popup.
                            if (oldServices.FirstOrDefault(oldS => oldS.ServiceName == serviceInfo.ServiceName) == null)
                                NotificationService.Instance.SendPopupNotificationToAccount(new SystemUserContext(), userContext.GetAccount().AccountID, UserIdentifierType.AccountID, new NotificationMessage("Service Installed", "Service Name " + serviceInfo.ServiceName));
                        }

                        NotificationService.Instance.SendPopupNotificationToAccount(new SystemUserContext(), userContext.GetAccount().AccountID, UserIdentifierType.AccountID, new NotificationMessage("Code Compile", "New services and data types are now available"));

                        if (OnCodeCompileCompleted != null)
                        {
                            OnCodeCompileCompleted();
                            // Cleared after it runs, so a handler needs to be set again for the
                            // next reload.
                            OnCodeCompileCompleted = null;
                        }
                        onComplete?.Invoke(null);
                    }
                    catch (Exception ex)
                    {
                        log.Error(ex, "Error Loading Code Bucket Assembly");

                        NotifyOnError(userContext, ex);
                        onComplete?.Invoke(ex);
                    }
                }
            });

            ThreadJobService.AddToQueue(DateUtilities.Now(), job, "ReloadAssembly");
        }   

        /// <summary>
        /// Does nothing when the file is missing or matches the currently loaded generated
        /// assembly. Otherwise it clears data caches, installs the assembly, stamps every flavoured
        /// header with the file's write time and size, updates native types from the loaded
        /// assembly and refreshes data rules.
        /// </summary>
        public static void InstallCodeBucketAssembly(string codeBucketsAssemblyFilePath)
        {
            var codeBucketsAssemblyFileInfo = new FileInfo(codeBucketsAssemblyFilePath);

            if (!codeBucketsAssemblyFileInfo.Exists)
                return;

            // The file comparison avoids reinstalling the same build and clearing caches for
            // nothing.
            if (TypeUtilities.CurrentGeneratedAssembly != null && FileUtilities.AreFilesTheSame(TypeUtilities.CurrentGeneratedAssembly.Location, codeBucketsAssemblyFilePath, false))
                return;

            DataUtilities.ClearCaches();

            // If the generated code has changed since we have to install a new version of code.
            CodeBucketService.InstallBucketAssembly(codeBucketsAssemblyFilePath);
                
            // let the buckets know they should get their assembly from here and update the last modified date / size
            FileInfo generatedAssembly = new FileInfo(codeBucketsAssemblyFilePath);
            ORM<CodeBucketHeader> headerORM = new ORM<CodeBucketHeader>();

            // Every header matching the flavour conditions gets the same timestamp and size,
            // because all buckets share one assembly.
            foreach (CodeBucketHeader header in headerORM.Fetch(CodeBucketService.GetFlavourConditions(null), false, false))
            {
                header.AssemblyLastModified = generatedAssembly.LastWriteTime;
                header.AssemblySize = generatedAssembly.Length;
                headerORM.Store(header);
            }

            if (TypeUtilities.CurrentGeneratedAssembly != null) {
                TypeUtilities.UpdateNativeTypesInAssembly(TypeUtilities.CurrentGeneratedAssembly);
            }
            
            DataRulesLoader.Refresh();
        }

        /// <summary>
        /// Renders the shared API template with TemplateName set to serviceName and adds the result
        /// as "{serviceName}.cs" to the "SharedService" bucket. It adds the file only when the
        /// bucket is missing or has no file of that name, so an existing file is never replaced
        /// even if the template output differs.
        /// </summary>
        public static void EnsureSharedService(string serviceName)
        {
            VelocityContext context = new VelocityContext();
            context.Put("TemplateName", serviceName);

            string data = TemplateGenerator.GetCodeFromTemplate(context, "TorveNor.Design.Flow.Template.SharedAPITemplate.vm");
            FileData mainFile = new FileData($"{serviceName}.cs", Encoding.UTF8.GetBytes(data));
            var sharedServiceBucket = CodeBucketService.Instance.GetCodeBucket(new SystemUserContext(), "SharedService");

            if (sharedServiceBucket == null) {
                CodeBucketService.Instance.AddOrUpdateCodeBucket(new SystemUserContext(), "SharedService", new FileData[] { mainFile }, new AbstractAssemblyReference[0]);
            } else {
                var codeFiles = CodeBucketService.Instance.GetCodeBucketCodeFiles(new SystemUserContext(), "SharedService");

                if (codeFiles == null || codeFiles.Length == 0 || !codeFiles.Any(cf => cf.FileName == $"{serviceName}.cs")) {
                    CodeBucketService.Instance.AddOrUpdateCodeBucket(new SystemUserContext(), "SharedService", new FileData[] { mainFile }, new AbstractAssemblyReference[0]);
                }
            }
        }

        /// <summary>
        /// Removes "{serviceName}.cs" from the "SharedService" bucket when both the bucket header
        /// and that file exist. Otherwise it does nothing.
        /// </summary>
        public static void RemoveSharedService(string serviceName)
        {
            if (BaseORMEntity.Fetch<CodeBucketHeader>("SharedService") != null)
            {
                var codeFiles = CodeBucketService.Instance.GetCodeBucketCodeFiles(new SystemUserContext(), "SharedService");

                if (codeFiles != null && codeFiles.Length != 0 && codeFiles.Any(cf => cf.FileName == $"{serviceName}.cs")) {
                    CodeBucketService.Instance.RemoveCodeBucketCodeFiles(new SystemUserContext(), "SharedService", new string[] { $"{serviceName}.cs" });
                }
            }
        }
    }
}
