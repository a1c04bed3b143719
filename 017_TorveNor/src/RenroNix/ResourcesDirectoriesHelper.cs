/*
 * Creates the configured library and install directories when missing, orders resource files from
 * a Dependencies.xml graph, and installs a directory's SQL scripts and .cli scripts. Both install
 * methods call SortFiles first when the dependencies file is present, then run each file in the
 * resulting order. With onlyIfNewer they use ModuleResource.NeedsInstallation to skip files and
 * SaveResource to record each file after it runs. The .cli scripts run inside one session, either
 * opened and closed by InitializationHelper or taken from the system account. ImportInfo is a
 * plain data holder used as the value type of the shared PostProcessList map.
 */
using TorveNor;
using TorveNor.Utilities;
using TorveNor.Data.ORMapper;
using System;
using System.Diagnostics;
using System.Linq;
using System.Xml.Linq;
using System.IO;
using System.Collections.Generic;
using TorveNor.Utilities.Data;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Session;
using TorveNor.ServiceLayer.Utilities;
using System.Xml.Serialization;
using System.Collections.Concurrent;

namespace RenroNix
{
    /// <summary>
    /// Static helper whose state is process-wide, except ObjectsImporter, which holds a separate
    /// value on each thread.
    /// </summary>
    public static class ResourcesDirectoriesHelper
    {
        
        /// <summary>
        /// Both install methods look for this name inside the scanned directory, and its presence
        /// is what triggers SortFiles; it matches neither the *.sql nor the *.cli pattern, so it is
        /// never executed itself.
        /// </summary>
        public const string DEPENDENCIES_FILE_NAME = "Dependencies.xml";
        private static Log log = new Log("Server");

        /// <summary>
        /// Because of ThreadStatic, each thread sees its own importer; a value set on one thread is
        /// invisible to the others, and every thread starts with null.
        /// </summary>
        [ThreadStatic]
        public static ObjectsImporter ObjectsImporter = null;

        /// <summary>
        /// Shared by all threads and keyed by entity, so several threads can add or read entries
        /// concurrently without extra locking.
        /// </summary>
        internal static ConcurrentDictionary<IORMEntity, ImportInfo> PostProcessList = 
            new ConcurrentDictionary<IORMEntity, ImportInfo>();

        /// <summary>
        /// Creates the directories in Settings, if they dont exist
        /// </summary>
        public static void InitializeLibDirectories()
        {
            // Any failure in creating any directory is wrapped in a LoggedException; directories
            // already created before the failure stay on disk.
            try
            {
                // CreateDirectory also builds missing parent folders; the Exists check mainly
                // keeps the debug message from being logged for folders that are already present.
                if (!Directory.Exists(Settings.GetSettings().ServiceDLLLocation))
                {
                    log.Debug("Creating Services Assemblies directory");
                    Directory.CreateDirectory(Settings.GetSettings().ServiceDLLLocation);
                }
                if (!Directory.Exists(Settings.GetSettings().ServiceClientDLLLocation))
                {
                    log.Debug("Creating Services Clients Assemblies directory");
                    Directory.CreateDirectory(Settings.GetSettings().ServiceClientDLLLocation);
                }
                if (!Directory.Exists(Settings.GetSettings().WinLibsLocation))
                {
                    log.Debug("Creating Windows Assemblies directory");
                    Directory.CreateDirectory(Settings.GetSettings().WinLibsLocation);
                }
                if (!Directory.Exists(Settings.GetSettings().WebPagesLocation))
                {
                    log.Debug("Creating Web Pages directory");
                    Directory.CreateDirectory(Settings.GetSettings().WebPagesLocation);
                }
                if (!Directory.Exists(Settings.GetSettings().SLLibsLocation))
                {
                    log.Debug("Creating SL Libraries directory");
                    Directory.CreateDirectory(Settings.GetSettings().SLLibsLocation);
                }
                if (!Directory.Exists(Settings.GetSettings().WebLibsLocation))
                {
                    log.Debug("Creating Web Host directory");
                    Directory.CreateDirectory(Settings.GetSettings().WebLibsLocation);
                }
                if (!Directory.Exists(Settings.GetSettings().CliLibsLocation))
                {
                    log.Debug("Creating CLI Assemblies directory");
                    Directory.CreateDirectory(Settings.GetSettings().CliLibsLocation);
                }
            }
            catch (Exception e)
            {
                throw new LoggedException("Error initializing libs directories", e);
            }
        }

        /// <summary>
        /// Same create-if-missing pattern as InitializeLibDirectories, applied to the six install
        /// locations, with failures wrapped in a LoggedException.
        /// </summary>
        public static void InitializeInstallDirectories()
        {
            try
            {   //Install
                if (!Directory.Exists(Settings.GetSettings().InstallServiceDLLLocation))
                {
                    log.Debug("Creating Install Services Assemblies directory");
                    Directory.CreateDirectory(Settings.GetSettings().InstallServiceDLLLocation);
                }
                if (!Directory.Exists(Settings.GetSettings().InstallWindowsDLLLocation))
                {
                    log.Debug("Creating Install Windows Assemblies directory");
                    Directory.CreateDirectory(Settings.GetSettings().InstallWindowsDLLLocation);
                }
                if (!Directory.Exists(Settings.GetSettings().InstallWebPagesLocation))
                {
                    log.Debug("Creating Install Web Pages directory");
                    Directory.CreateDirectory(Settings.GetSettings().InstallWebPagesLocation);
                }
                if (!Directory.Exists(Settings.GetSettings().InstallSilverLightLibsLocation))
                {
                    log.Debug("Creating Install SL Libraries directory");
                    Directory.CreateDirectory(Settings.GetSettings().InstallSilverLightLibsLocation);
                }
                if (!Directory.Exists(Settings.GetSettings().InstallWebHostFileLocation))
                {
                    log.Debug("Creating Install Web Host directory");
                    Directory.CreateDirectory(Settings.GetSettings().InstallWebHostFileLocation);
                }
                if (!Directory.Exists(Settings.GetSettings().InstallCliDLLLocation))
                {
                    log.Debug("Creating Install CLI Host directory");
                    Directory.CreateDirectory(Settings.GetSettings().InstallCliDLLLocation);
                }
            }
            catch (Exception e)
            {
                throw new LoggedException("Error initializing install directories",e);
            }
        }

        /// <summary>
        /// Returns the files reordered by the topological order of the dependency graph in
        /// dependenciesFile. Files the graph does not name come after the ordered ones, and graph
        /// names with no matching file are dropped from the ordering.
        /// </summary>
        public static FileInfo[] SortFiles(FileInfo[] files, FileInfo dependenciesFile)
        {
            if (files == null)
                throw new ArgumentNullException("files");

            // An empty array is returned at once, without opening or parsing the dependencies
            // file.
            if (files.Length == 0)
                return files;

            // The XML is expected to have a Dependencies root element holding serialized
            // FileDependency entries.
            var xmlSerializer = TorveNor.XmlSerializerFactory.GetSerializerForTypeWithRoot(typeof(FileDependency[]),
                new XmlRootAttribute("Dependencies"));
            
            // read the dependencies file
            FileDependency[] fileDeps;
            using (var stream = dependenciesFile.OpenRead())
            {
                fileDeps = (FileDependency[])xmlSerializer.Deserialize(stream);
            }

            // prepare the graph
            var allNodesSet = new HashSet<string>();
            // Maps each file name to the set of names it depends on; if two entries share a
            // FileName, the later entry replaces the earlier set.
            var graph = new Dictionary<string, HashSet<string>>();
            foreach (var fileDep in fileDeps)
            {
                // An entry with no DependsOn list becomes a node with no edges, so it is still
                // included in the ordering.
                if (fileDep.DependsOn == null)
                    graph[fileDep.FileName] = new HashSet<string>();
                else
                {
                    // Collects every name that appears as a dependency; rebuilding the HashSet
                    // each time removes duplicates.
                    allNodesSet = new HashSet<string>(allNodesSet.Concat(fileDep.DependsOn));
                    graph[fileDep.FileName] = new HashSet<string>(fileDep.DependsOn);
                }
            }

            // An XML file with no entries produces an empty graph, and the input order is kept.
            if (graph.Count == 0)
                return files;

            // Gives each dependency that has no entry of its own an empty edge set, so every edge
            // target is also a key. Example: A depends on {B, C} and B has no list, giving
            // {A:{B,C}, B:{}}; C is then added as C:{}.
            foreach (var node in allNodesSet)
            {
                if (!graph.ContainsKey(node))
                    graph[node] = new HashSet<string>();
            }

            // build the order of the filenames
            var fileNamesOrder = GraphUtilities.GetTopologicalOrder(graph);

            // sort the file info according to the order files
            Dictionary<string, FileInfo> filesDictionary = new Dictionary<string, FileInfo>();
            foreach (FileInfo fileInfo in files)
            {
                // Keyed by Name, the file name without its directory, so it matches the FileName
                // values in the XML; a repeated name keeps only the last FileInfo.
                filesDictionary[fileInfo.Name] = fileInfo;
            }
            var filesList = new List<FileInfo>();
            // Walks the computed order, picking each file that exists on disk. Removing it from
            // the dictionary leaves only the files the graph does not name.
            foreach (string fileName in fileNamesOrder)
            {
                if (filesDictionary.ContainsKey(fileName))
                {
                    filesList.Add(filesDictionary[fileName]);
                    filesDictionary.Remove(fileName);
                }
            }

            // Example: files x.sql, a.sql, b.sql with order [b.sql, a.sql, c.sql] give [b.sql,
            // a.sql, x.sql]; c.sql has no file, and x.sql is appended.
            return filesList.Concat(filesDictionary.Values).ToArray();
        }

        /// <summary>
        /// Runs every *.sql file directly in path, in dependency order when Dependencies.xml
        /// exists. Any read or execution error throws and stops the loop, so later files do not
        /// run, and the failing file is not recorded through SaveResource.
        /// </summary>
        public static void InstallSQLScripts(string path, string moduleName, bool onlyIfNewer)
        {
            var orm = new DynamicORM();
            
            log.Debug("looking for new/modified sql script files");

            var files = new DirectoryInfo(path).GetFiles("*.sql");

            // check if there is a dependencies file, and sort the SQL script files accordingly 
            FileInfo dependenciesFile =
                new FileInfo(Path.Combine(path, DEPENDENCIES_FILE_NAME));
            if (dependenciesFile.Exists)
            {
                log.Debug("sorting sql script files by order (in '{0}')", dependenciesFile);
                files = ResourcesDirectoriesHelper.SortFiles(files, dependenciesFile);
            }

            ORMDatabaseObjects.CleanCache();

            foreach (FileInfo file in files)
            {
                if (onlyIfNewer &&
                    !ModuleResource.NeedsInstallation(ResourceType.SQLScript, file, moduleName))
                {
                    log.Debug("sql script '{0}' is up to date", file.Name);
                    continue;
                }

                log.Debug("found sql scripts to install : {0}", file.Name);

                //This is added to run ORM Check for Basic types. This way when using Optional Features, the ORM table exist at the time the table gets created.
                var ormobj = ORMDatabaseObjects.GetORMDatabaseObjectByFileName(file.Name);
                // If no ORM object matches the file name, the script still runs; only the
                // basic-type check is skipped.
                if (ormobj != null)
                    ormobj.CheckBasicTypes();

                //sql script file name = entity name + ".sql"
                string sqlScript;
                try
                {
                    sqlScript = File.ReadAllText(file.FullName);
                }
                catch (Exception e)
                {
                    throw new LoggedException("error reading sql script file : " + file.FullName, e);
                }

                log.Debug("executing sql script");

                // By default the whole file is one command. If the driver defines delimiters, the
                // text is split on them and empty pieces are dropped; for example, "A;;B" split on
                // ";" gives "A" and "B".
                string[] commands = new string[] { sqlScript };
                if (DynamicORM.DatabaseDriver.CommandDelimiters != null)
                    commands = sqlScript.Split(DynamicORM.DatabaseDriver.CommandDelimiters, StringSplitOptions.RemoveEmptyEntries);

                foreach (string command in commands)
                {
                    // Pieces that are only whitespace, such as the text after the last delimiter,
                    // are skipped; TrimEnd reduces an all-whitespace piece to empty.
                    if (string.IsNullOrEmpty(command.TrimEnd()))
                        continue;

                    log.Debug("runnning sql statement :\r\n{0}", command);
                    try
                    {
                        // Each piece is sent as its own command; an exception from any one of them
                        // is wrapped with the file path and ends the whole install.
                        orm.RunCommand(new SqlStatementQuery(command, false) { CommandTimeout = 0 });
                    }
                    catch (Exception e)
                    {
                        throw new LoggedException("error executing sql script from file : " + file.FullName, e);
                    }
                }
                log.Debug("sql script file '{0}' installed successfully", file.FullName);

                // The resource is recorded only after every command in the file has run without
                // throwing.
                if (onlyIfNewer)
                    ModuleResource.SaveResource(ResourceType.SQLScript, file, moduleName);
            }
        }

        /// <summary>
        /// Runs the *.cli files in path, ordered as in InstallSQLScripts, under one session ID. If
        /// closeInitializationHelperWhenDone is false, the method uses the system account's session
        /// and does not turn it off.
        /// </summary>
        public static void InstallScriptsFromDirectory(string path, string moduleName, bool onlyIfNewer,
            bool closeInitializationHelperWhenDone = true)
        {
            if (path == null)
                throw new ArgumentNullException("path");

            var files = new DirectoryInfo(path).GetFiles("*.cli");
            // Returns before the dependencies file is read or any session is opened.
            if (files.Length == 0) // nothing to do
                return;

            // check if there is a dependencies file, and sort the script files accordingly 
            FileInfo dependenciesFile = new FileInfo(Path.Combine(path, DEPENDENCIES_FILE_NAME));
            if (dependenciesFile.Exists)
            {
                log.Debug("sorting script files by order (in '{0}')", dependenciesFile);
                files = ResourcesDirectoriesHelper.SortFiles(files, dependenciesFile);
            }

            // just check if there is a new/modified file - decide if to turn on initialization or not
            bool saveInitializationMode = false;
            // The pre-scan opens a session only if at least one file needs installation; each file
            // is checked again inside the loop below.
            if (onlyIfNewer)
            {
                foreach (var file in files)
                {
                    if (ModuleResource.NeedsInstallation(ResourceType.CLIScript, file, moduleName))
                    {
                        saveInitializationMode = true;
                        break;
                    }
                }
            }
            else
                saveInitializationMode = true;

            if (saveInitializationMode)
            {
                log.Debug("turning on initialization mode");

                string sessionId = null;
                // When true, InitializationHelper provides the session and the finally block turns
                // it off. Otherwise a session for "SYSTEM ACCOUNT" is fetched or created and left
                // open.
                if (closeInitializationHelperWhenDone)
                    sessionId = InitializationHelper.TurnOn();
                else
                {
                    try
                    {
                        sessionId = SessionService.GetInstance().GetOrCreateSessionForAccount("SYSTEM ACCOUNT");
                        //Do NOT care about time translation - for perfomance sake we translate once and store in DB
                        SessionService.GetInstance().MarkSessionAsNoTimeTranslate(sessionId);
                    }
                    catch (Exception ex)
                    {
                        throw new LoggedException("error getting session for SYSTEM account", ex);
                    }
                }


                // This check covers both branches, even though the message names only TurnOn.
                if (sessionId == null)
                    throw new LoggedException("session id returned by InitializationHelper.TurnOn is null");

                // Because of the finally block, TurnOff runs even when a script throws, so a
                // failing script does not leave the helper on; the exception still propagates.
                try
                {
                    foreach (var file in files)
                    {
                        if (onlyIfNewer && !ModuleResource.NeedsInstallation(ResourceType.CLIScript, file, moduleName))
                        {
                            log.Debug("script '{0}' is up to date", file.Name);
                            continue;
                        }
                        log.Debug("installing script '{0}'", file.Name);
                        // Every script runs with the same session ID obtained above.
                        InitializationHelper.ExecuteScriptFile(file.FullName, sessionId);
                        // A script is recorded only after ExecuteScriptFile returns, so a script
                        // that throws is not saved and later scripts do not run.
                        if (onlyIfNewer)
                            ModuleResource.SaveResource(ResourceType.CLIScript, file, moduleName);
                    }
                }
                finally
                {
                    log.Debug("turning off initialization mode");
                    if (closeInitializationHelperWhenDone)
                        InitializationHelper.TurnOff(sessionId);
                }
            }
        }

        /// <summary>
        /// Deletes every file that ImportedResources lists for resourcesDir. With failOnDeleteError
        /// false, a file that cannot be deleted is skipped silently. With true, the first failure
        /// throws, and the outer catch wraps that exception in a second LoggedException that names
        /// the directory. Errors from listing the resources are wrapped the same way.
        /// </summary>
        private static void RemoveImportedResources(string resourcesDir, bool failOnDeleteError)
        {
            if (resourcesDir == null)
                throw new ArgumentNullException("resourcesDir");

            log.Debug("looking for imported resources of in directory {0} to remove", resourcesDir);

            try
            {
                var importedResources = new ImportedResources(resourcesDir);
                var fileInfos = importedResources.GetAllImportedResources();
                foreach (var fileInfo in fileInfos)
                {
                    log.Debug("removing imported resource {0}", fileInfo.FullName);
                    try
                    {
                        fileInfo.Delete();
                    }
                    catch (Exception e)
                    {
                        if (failOnDeleteError)
                            throw new LoggedException("error removing imported resource " + fileInfo.FullName, e);
                    }
                }
            }
            catch (Exception e)
            {
                throw new LoggedException("error removing imported resources at directory " + resourcesDir, e);
            }
        }

        /// <summary>
        /// Process-wide mutable flag that defaults to false; unlike ObjectsImporter, it is not per
        /// thread.
        /// </summary>
        public static bool DoNotCompileCodeBuckets = false;
    }

    /// <summary>
    /// Mutable record of one imported file, used as the value type of PostProcessList; each
    /// property reads or writes its backing field without validation.
    /// </summary>
    public class ImportInfo
    {
        public ImportInfo()
        {

        }

        private string directoryName;

        /// <summary>
        /// The backing fields are declared at the end of the class, except directoryName, which is
        /// declared above.
        /// </summary>
        public string ExpandedFileName
        {
            get => expandedFileName;
            set => expandedFileName = value;
        }

        public int FileSize
        {
            get => fileSize;
            set => fileSize = value;
        }

        public string DirectoryName
        {
            get => directoryName;
            set => directoryName = value;
        }

        public bool InDatFile
        {
            get => inDatFile;
            set => inDatFile = value;
        }

        public string ModuleName
        {
            get => moduleName;
            set => moduleName = value;
        }

        public string FileName
        {
            get => fileName;
            set => fileName = value;
        }

        private bool inDatFile;
        private string moduleName;
        private string fileName;
        private int fileSize;
        private string expandedFileName;
    }
}
