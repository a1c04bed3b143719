/*
 * Works out which modules an instance should have, stages their package files on disk, and exports
 * folder contents into a module. GetModulesToSync builds the wanted list for an instance type, and
 * DeleteOldModuleInstallations removes installed module folders that are not in a given list.
 * EnsureModuleIsAvailable decides whether MakeModuleAvailable must run; that method checks licence
 * and dependencies, then copies the zip found by LocateModuleToInstall into the deploy location
 * and unpacks it. SortModules reorders names using each deployed Module.xml, and GetModuleInfos
 * merges the manifest, custom modules and installed folders with the server's support data. The
 * static path fields and the MODULES_MADE_AVAILABLE_DURING_SETUP list are shared state that every
 * caller sees.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using TorveNor;
using TorveNor.Data.ORMapper;
using TorveNor.LicensingCore;
using TorveNor.Modules;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.AuditService;
using TorveNor.ServiceLayer.Services.ClientEvents;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.ImportExport;
using TorveNor.ServiceLayer.Services.Module;
using TorveNor.ServiceLayer.Services.Modules;
using TorveNor.ServiceLayer.Services.Notifications;
using TorveNor.ServiceLayer.Services.ServerManagement.Communication;
using TorveNor.ServiceLayer.Services.Support;
using TorveNor.ServiceLayer.Services.UnitTesting;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;

namespace RenroNix.Modules
{
    /// <summary>
    /// Stateless apart from the static fields below, so every method can be called on its own; the
    /// only required order is that dependencies must already be installed before
    /// MakeModuleAvailable runs for a module that needs them.
    /// </summary>
    public static class ModulesHelper
    {        
        /// <summary>
        /// One logger shared by every method; EnsureModuleIsAvailable, MakeModuleAvailable and
        /// DeleteOldModuleInstallations write debug, warning and fatal entries through it.
        /// </summary>
        private static Log log = new Log("ModulesHelper");

        /// <summary>
        /// GetModulesToSync appends these names after every instance-type branch, so they are in
        /// its result whatever the mode, and DeleteOldModuleInstallations then keeps them when it
        /// is given that result.
        /// </summary>
        public static string[] AlwaysInstalledModules = new string[] { "JaltaTec", };
        /// <summary>
        /// GetModuleInfos leaves these names out when it lists installed folders that appear
        /// neither in the manifest nor among custom modules.
        /// </summary>
        public static string[] HiddenFromUserModules = new string[] { "Decisions.Local", "JaltaTec", "Decisions.Hosting" };
        //Modules in this list will be evaluated to determine if their entities should be copied over to the framework directory
        public static string[] ModulesMovedToFramework = new string[] { "Decisions.FlowSets"};

        /// <summary>
        /// Read from the base directory by the Unmanaged and Control branches of GetModulesToSync,
        /// one module name per line; the HostedInstance branch never reads it.
        /// </summary>
        public const string MODULE_STARTUP_FILE_NAME = "ModulesToInstallOnStartup.txt";

        /// <summary>
        /// Both paths are computed once, when the class is first used, from the deploy path of the
        /// local module; LocateModuleToInstall looks in the available folder first and in the
        /// licensed folder second.
        /// </summary>
        public static string AVAILABLE_MODULES_PATH = Path.Combine(ModulePath.GetDeployPath("Decisions.Local", false), "AvailableModules");
        public static string LICENCED_MODULE_PATH = Path.Combine(ModulePath.GetDeployPath("Decisions.Local", false), "LicensedModules");

        /// <summary>
        /// EnsureModuleIsAvailable appends a name every time it stages or unpacks that module;
        /// nothing here removes entries or checks for duplicates, so repeated calls for one name
        /// add it again.
        /// </summary>
        public static List<string> MODULES_MADE_AVAILABLE_DURING_SETUP = new List<string>();

        /// <summary>
        /// Appends names in a fixed order and checks Contains before every add, so the result has
        /// no exact duplicates, although the comparison is case-sensitive. Example: an Unmanaged
        /// repository server with installed folders A and B and a startup file holding "# note", an
        /// empty line and "C" returns A, B, the designer repository module, C and the
        /// always-installed module. An instance type not handled by the switch returns only the
        /// always-installed modules.
        /// </summary>
        public static string[] GetModulesToSync(InstanceType instanceType)
        {
            List<string> retList = new List<string>();

            switch (instanceType)
            {
                case InstanceType.Unmanaged:
                    {
                        // Every module folder except the all-services one contributes its entity
                        // name, so this branch starts from whatever is already installed.
                        retList.AddRange(ModuleInstallationService.GetAllModulesFolders().Where(mf => mf.FolderID != Constants.ALL_SERVICES_FOLDER_ID).Select(mf => mf.EntityName).ToArray());

                        // Application mode...
                        if (Settings.GetSettings().GetServerType() == ServerType.Repository && (!retList.Contains("Decisions.DesignerRepository")))
                        {
                            retList.Add("Decisions.DesignerRepository");
                        }

                        // Names from the startup file come after the built-in additions, and a
                        // name already present keeps its earlier place in the list.
                        string filename = Path.Combine(BaseDirectoryConstant.BaseDirectory, MODULE_STARTUP_FILE_NAME);
                        if (File.Exists(filename))
                        {
                            string[] toInstall = File.ReadAllLines(filename);
                            foreach (string moduleName in toInstall)
                            {
                                // Only empty lines and lines whose first non-space character is #
                                // are skipped; every other line is used exactly as read,
                                // surrounding spaces included, so it has to match module names
                                // character for character.
                                if (!string.IsNullOrEmpty(moduleName) && !moduleName.TrimStart().StartsWith("#"))
                                {
                                    if (!retList.Contains(moduleName))
                                    {
                                        retList.Add(moduleName);
                                    }
                                }
                            }
                        }
                        break;

                    }
                // Additions run in this order: installed folders, the hosting module, the cloud
                // module on hosted servers, the startup file, then the development modules on
                // development servers.
                case InstanceType.Control:
                    {
                        // Control mode...
                        retList.AddRange(ModuleInstallationService.GetAllModulesFolders().Where(mf => mf.FolderID != Constants.ALL_SERVICES_FOLDER_ID).Select(mf => mf.EntityName).ToArray());

                        if (!retList.Contains("Decisions.Hosting"))
                        {
                            retList.Add("Decisions.Hosting");
                        }

                        if (Settings.GetSettings().GetServerType() == ServerType.Hosted && !retList.Contains("Decisions.AWS"))
                        {
                            retList.Add("Decisions.AWS");
                        }

                        string filename = Path.Combine(BaseDirectoryConstant.BaseDirectory, MODULE_STARTUP_FILE_NAME);
                        if (File.Exists(filename))
                        {
                            string[] toInstall = File.ReadAllLines(filename);
                            foreach (string moduleName in toInstall)
                            {
                                if (!string.IsNullOrEmpty(moduleName) && !moduleName.TrimStart().StartsWith("#"))
                                {
                                    if (!retList.Contains(moduleName))
                                    {
                                        retList.Add(moduleName);
                                    }
                                }
                            }
                        }

                        // Runs after the startup file is read, so names listed in the file keep
                        // the earlier positions when the list is later used in order.
                        if (Settings.GetSettings().GetServerType() == ServerType.Development)
                        {
                            if (!retList.Contains("Decisions.DevelopmentServer"))
                            {
                                retList.Add("Decisions.DevelopmentServer");
                            }

                            if (!retList.Contains("Decisions.DesignerRepository"))
                            {
                                retList.Add("Decisions.DesignerRepository");
                            }
                        }

                        break;
                    }
                case InstanceType.HostedInstance:
                    {
                        // In HostedInstance Mode, we first need to contact the parent instance to find out what modules to install.
                        // Normally we'd just have the UI send down the list of modules to install that make sense,
                        // but this doesn't work if the user has manually configured the settings via appsettings.config
                        // We validate this through to a central instance here...
                        retList.AddRange(ControlInstanceCommunicationProxy.GetUserInstanceModules(Settings.InstanceSettings.InstanceId) ?? new string[0]);

                        if (!retList.Contains("Decisions.Hosting"))
                        {
                            retList.Add("Decisions.Hosting");
                        }                        
                        if (!retList.Contains("Decisions.AWS"))
                        {
                            retList.Add("Decisions.AWS");
                        }
                        // Unlike the Control branch, only the development server module is added
                        // here, not the designer repository module.
                        if (Settings.GetSettings().GetServerType() == ServerType.Development)
                        {
                            if (!retList.Contains("Decisions.DevelopmentServer"))
                            {
                                retList.Add("Decisions.DevelopmentServer");
                            }
                        }
                        break;
                    }
            }

            // Ensure builtin modules are always installed.
            foreach (string neededModule in AlwaysInstalledModules)
            {
                if (!retList.Contains(neededModule))
                {
                    retList.Add(neededModule);
                }
            }

            // Names come back in insertion order, not by dependency; SortModules exists for that
            // reordering.
            return retList.ToArray();
        }

        /// <summary>
        /// Deletes every installed module folder whose entity name is not in currentModules, using
        /// exact, case-sensitive matching. The local module and the all-services folder are never
        /// deleted, whatever the list holds, and an empty list therefore deletes every other module
        /// folder.
        /// </summary>
        public static void DeleteOldModuleInstallations(string[] currentModules)
        {
            var installedModules = ModuleInstallationService.GetAllModulesFolders();

            foreach (var installedModule in installedModules)
            {
                // Skip Built-in modules, and other one-off module lists
                if (installedModule.EntityName == "Decisions.Local" || installedModule.FolderID == Constants.ALL_SERVICES_FOLDER_ID)
                {
                    continue;
                }

                // delete...
                if (!currentModules.Contains(installedModule.EntityName))
                {
                    log.Debug("Module '{0}' is no longer available for this instance. Deleting module...", installedModule.EntityName);
                    // Deletion goes by folder id and runs under the current user context, so it
                    // follows that user's permissions.
                    ModuleInstallationService.Instance.Delete(UserContextHolder.GetCurrent(), installedModule.FolderID);
                }
            }
        }
        /// <summary> 
        /// Get a list of modules Module [moduleName] depends on
        /// </summary> 
        /// <param name="moduleName"></param> 
        /// <returns>Array of strings that contain module names [moduleName] depends on</returns> 
        public static string[] GetModuleDependencies(string moduleName)
        {
            // Only the deployed folder is read, so a module that exists only as a staged zip
            // reports no dependencies.
            var moduleInfoFile = Path.Combine(ModulePath.GetDeployPath(moduleName, false), "Module.xml");

            // if the module is not not installed, the Module.xml file won't exist to read
            if (!File.Exists(moduleInfoFile))
            {
                // return empty string[]
                return new string[0];
            }

            var moduleInfo = ModuleInfo.Read(moduleInfoFile);

            return moduleInfo.DependsOn;
        }
        /// <summary>
        /// Goes through three stages in order: find module info in the local manifest, or build it
        /// from the server's installation record and download its assets; enforce the licence and
        /// the installed-dependency rules, which throw BusinessRuleException; then locate the zip,
        /// copy it to the deploy zip path and unpack it when the package requires that. Throwing at
        /// the second stage leaves files downloaded at the first stage in place.
        /// </summary>
        internal static void MakeModuleAvailable(string moduleName)
        {

            // Used to check for the Module.xml file, but with split install this changes to a manifest file. Less disk access too.
            var modFileInfo = ModuleInfoManifest.INSTANCE?.AllModuleInfos?.FirstOrDefault(x=> x.ModuleName == moduleName);
            if (modFileInfo == null)
            {
                // The name match is case-sensitive, and only the first matching installation's
                // version is used to request assets.
                List<ModuleInstallation> installations = ModuleInstallationService.GetDecisionsModules(new SystemUserContext()).Where(mod => mod.ModuleName.Equals(moduleName)).ToList();

                if (installations.Count > 0)
                {
                    // In case it is on the main site, but we can't find the ModuleInfo in the manifest (which sits locally)
                    modFileInfo = new ModuleInfo()
                    {
                        ModuleName = moduleName,
                        Version = installations[0].Version
                    };

                    byte[] downloaded = null;
                    // One client is reused for every asset URL and released when the method
                    // returns, because this is a using declaration.
                    using var client = new WebClient();

                    foreach (var assetURL in ModuleInstallationHelper.GetAssetURLs(new SystemUserContext(), moduleName, modFileInfo.Version))
                    {
                        // The file name is the text after the last '/', e.g. ".../pkg/Mod.zip"
                        // gives "Mod.zip"; a URL with no '/' gives -1 + 1 = 0, so the whole string
                        // becomes the name.
                        string assetFileName = assetURL.Substring(assetURL.LastIndexOf("/") + 1);
                        downloaded = client.DownloadData(assetURL);

                        // If data was downloaded, write it to the available modules folder
                        if (downloaded != null)
                        {
                            // Existing files are overwritten. The available modules folder is the
                            // first place LocateModuleToInstall looks, so an asset named
                            // moduleName + ".zip" is picked up later in this same call.
                            File.WriteAllBytes(Path.Combine(ModulesHelper.AVAILABLE_MODULES_PATH, assetFileName), downloaded);
                        }
                    }
                }
            }

            if (modFileInfo != null)
            {
                // dependency check? Although the ModuleDependency handler _should_ handle this.
                if (LicensePolicyRegistry.GetLicensePolicy().IsAllowed(LicenseActions.InstallModules))
                {
                    if (modFileInfo.RequiresLicense)
                    {
                        try
                        {
                            LicensePolicyRegistry.GetLicensePolicy().OnModuleInstall(modFileInfo.ModuleName, TorveNor.ServiceLayer.Settings.InstanceSettings.BaseDirectory);
                        }
                        catch
                        {
                            throw new BusinessRuleException(modFileInfo.ModuleName + " requires a license that you do not currently have.  Please contact support.");
                        }
                    }
                }
                else
                {
                    throw new BusinessRuleException("Your current license does not allow the installation of modules.");
                }

                if (modFileInfo != null && modFileInfo.DependsOn != null && modFileInfo.DependsOn.Length > 0)
                {
                    // Every stored installation record is fetched and each listed dependency is
                    // looked up by exact name; the first missing one throws, so modules have to be
                    // installed dependencies-first, e.g. in the order SortModules returns.
                    ModuleInstallation[] installedModules = (TorveNor.ServiceLayer.Services.Modules.ModuleInstallation[])new DynamicORM().Fetch(typeof(ModuleInstallation), false, false);

                    // Ensure that the modules this one depends on are already present.
                    foreach (string dependsModule in modFileInfo.DependsOn)
                    {
                        if (installedModules.FirstOrDefault(x => x.ModuleName == dependsModule) == null)
                        {
                            throw new BusinessRuleException($"In order to install {moduleName} you must first install {dependsModule}");
                        }
                    }
                }
            }
            else
            {
                // With neither manifest info nor a server record, the licence and dependency
                // checks are skipped entirely, but the method still goes on to locate, copy and
                // unpack the package.
                log.Warn($"Trying to install a module that has no manifest ({moduleName}), so dependencies CANNOT be tested.");
            }

            string locatedModule = LocateModuleToInstall(moduleName);
            // A missing package only produces a log entry; no exception is thrown, and nothing is
            // copied or unpacked.
            if (!File.Exists(locatedModule))
            {
                log.Fatal(String.Format("{0} could not be located. Copy the file to {1} and restart Service Host Manager", moduleName + ".zip", @".\CustomModules"));
            }
            else
            {
                // The comparison below is plain string equality of the two paths, so copying is
                // skipped only when the located path is written exactly like the target path.
                string targetModuleZipFile = ModulePath.GetZipFilePath(moduleName, false, false);

                // Only copy the module to the deployment location, if it's coming from somewhere other than that.
                // It could actually be in the deployment area for some reason.
                // We don't want to copy from the source to dest in that case.
                if (locatedModule != targetModuleZipFile)
                {
                    log.Debug("Copying the Module from {0} to {1}", locatedModule, targetModuleZipFile);
                    // Overwrite is set to true, so an older deployed zip is replaced by the
                    // located one.
                    File.Copy(locatedModule, targetModuleZipFile, true);
                }

                // Unpacking runs whether or not a copy happened, so a zip already sitting at the
                // target path still gets unpacked when the package requires it.
                if (ModulePackage.ShouldBeUnpacked(moduleName))
                {
                    ModulePackage.Unpack(moduleName);
                }
            }
        }

        /// <summary>
        /// Checks four places in order and returns the first existing file. For "Foo":
        /// AvailableModules/Foo.zip, LicensedModules/Foo.zip, then ./CustomModules/Foo.zip,
        /// resolved against the process's current working directory. If none of them exists, the
        /// deploy zip path is returned without checking it, so callers must test File.Exists on the
        /// result.
        /// </summary>
        public static string LocateModuleToInstall(string moduleName)
        {
            string deployedPath = Path.Combine(AVAILABLE_MODULES_PATH, moduleName + ".zip");
            if (!File.Exists(deployedPath))
            {
                // LicensePolicy passed, check the LicensedModules folder
                deployedPath = Path.Combine(LICENCED_MODULE_PATH, moduleName + ".zip");

                if (!File.Exists(deployedPath))
                {
                    // Otherwise, see if the module is somewhere in /ProcessHub/CustomModules
                    deployedPath = Path.Combine("./CustomModules", moduleName + ".zip");

                    // If still not found, go with the installation path, hopefully the module is zipped there
                    if (!File.Exists(deployedPath))
                    {
                        deployedPath = ModulePath.GetZipFilePath(moduleName, false, true);
                    }
                }
            }

            return deployedPath;
        }

        /// <summary>
        /// Ends in one of three ways: the zip or the deploy folder is missing, so the module is
        /// made available; a newer file is located, so it is made available again; or, when nothing
        /// needs copying, it is only unpacked if its package requires that. Every way that stages
        /// or unpacks records the name in MODULES_MADE_AVAILABLE_DURING_SETUP.
        /// </summary>
        public static void EnsureModuleIsAvailable(string moduleName)
        {
            // First look for the zip file...
            string zipFilePath = ModulePath.GetZipFilePath(moduleName, false, true);
            // Both the zip and the deploy folder must exist for the module to count as present;
            // either one missing triggers a full MakeModuleAvailable.
            if (!File.Exists((zipFilePath)) || !Directory.Exists(ModulePath.GetDeployPath(moduleName, false)))
            {
                MakeModuleAvailable(moduleName);
                MODULES_MADE_AVAILABLE_DURING_SETUP.Add(moduleName);
            }
            else
            {
                // If the zip file exists, it may exist in the wrong place.
                // Let's do some due-diligence here...
                
                bool copyFromAvailable = false;
                
                // Check if there's a newer copy of the file in either the server locations or the available module dir
                string availableFile = LocateModuleToInstall(moduleName);
                if (!string.IsNullOrEmpty(availableFile))
                {
                    // FileInfo on a path that does not exist reports a far-past default write
                    // time, so a missing located file never counts as newer. When the located path
                    // is the local zip itself, both times are equal and no copy is made.
                    FileInfo availableInfo = new FileInfo(availableFile);
                    FileInfo localInfo = new FileInfo(zipFilePath);
                    if (availableInfo.LastWriteTime > localInfo.LastWriteTime)
                    {
                        copyFromAvailable = true;
                    }
                }

                // If a newer copy of the zip file is available...
                if (copyFromAvailable)
                {
                    // Just call make available again...
                    MakeModuleAvailable(moduleName);
                    // MakeModuleAvailable already unpacks when needed, so returning here skips the
                    // unpack branch below and avoids running it twice.
                    MODULES_MADE_AVAILABLE_DURING_SETUP.Add(moduleName);
                    return;
                }
                else
                {
                    log.Debug("Module {0} is already available.", moduleName);
                    if (ModulePackage.ShouldBeUnpacked(moduleName))
                    {
                        ModulePackage.Unpack(moduleName);
                        MODULES_MADE_AVAILABLE_DURING_SETUP.Add(moduleName);
                    }
                }
            }
        }

        /// <summary>
        /// Maps each name to the set of names listed in its deployed Module.xml and passes that
        /// graph to GraphUtilities.GetTopologicalOrder; a module without a Module.xml gets an empty
        /// set. Names in that order are mapped back to the caller's own spelling. Example: input
        /// ["B", "A"], where B depends on "a", yields the input entry "A" for "a", while any name
        /// with no case-insensitive match in the input is dropped.
        /// </summary>
        public static string[] SortModules(string[] modulesNames)
        {
            if (modulesNames == null)
            {
                // Null is rejected outright, while an empty array returns an empty array without
                // reading any files.
                throw new ArgumentNullException(nameof(modulesNames));
            }

            if (modulesNames.Length == 0)
            {
                return new string[0];
            }

            var modsGraph = new Dictionary<string, HashSet<string>>();

            foreach (var mName in modulesNames)
            {
                var modXmlPath = Path.Combine(ModulePath.GetDeployPath(mName, false), "Module.xml");

                if (!File.Exists(modXmlPath))
                {
                    // Dictionary.Add throws ArgumentException when the input holds the same name
                    // twice, so callers must pass distinct names.
                    modsGraph.Add(mName, new HashSet<string>());
                    continue;
                }

                var modInfo = ModuleInfo.Read(modXmlPath);

                modsGraph.Add(mName, new HashSet<string>(modInfo.DependsOn ?? new string[0]));
            }

            var result = new HashSet<string>();

            var sortedMods = GraphUtilities.GetTopologicalOrder(modsGraph);

            foreach (var sortedModName in sortedMods)
            {
                // We do case-insensitive match here, whereas the dependents may use names with different case
                var originalModule = modulesNames.FirstOrDefault(y => string.Compare(sortedModName, y, true) == 0);

                // The result set stores only the caller's spellings, so two graph names that
                // differ only in case collapse to one entry.
                if (originalModule == null || result.Contains(originalModule))
                {
                    continue;
                }

                result.Add(originalModule);
            }

            return result.ToArray();
        }

        /// <summary>
        /// Runs the same export and discards the returned value.
        /// </summary>
        public static void ExportFolder(ExportFolderData data)
        {
            ExportFolderReturningExportFolder(data);
        }
        /// <summary>
        /// Walks the folder tree depth-first with an explicit stack, gathers entity ids from every
        /// visited folder, tags each module resource that has no module name yet, and exports the
        /// ids under the system user. The root folder is always visited, even when hidden or a
        /// history folder. The return value is the export service's result, or null when no ids
        /// were collected.
        /// </summary>
        public static string ExportFolderReturningExportFolder(ExportFolderData data)
        {
            // get all folders recursively (depending on includeSubFolders flag).
            Stack<Folder> ancestorStack = new Stack<Folder>();
            ancestorStack.Push(data.Folder);
            List<Folder> allSubFolders = new List<Folder>();
            ORM<Folder> foldersOfFolder = new ORM<Folder>();

            while (ancestorStack.Count != 0)
            {
                Folder ancestor = ancestorStack.Pop();

                allSubFolders.Add(ancestor);

                if (data.IncludeSubFolders)
                {
                    // Children are the folders whose entity_folder_id equals the current folder's
                    // id, fetched only when subfolders are requested, so otherwise the loop ends
                    // after the root.
                    Folder[] folders = foldersOfFolder.Fetch(new WhereCondition[] { new FieldWhereCondition("entity_folder_id", QueryMatchType.Equals, ancestor.FolderID) { FieldConverter = new KeyFieldConverter() } }, false, false);
                    if (folders != null)
                    {
                        foreach (var child in folders)
                        {
                            // only export/include history/unittesting if turned on
                            // only export/include hidden items if turned on
                            // always include non-history and non-hidden
                            bool isHistoryOrUnitTesting = false;
                            // Rules for children: history folders are dropped when
                            // ExcludeHistoryFolders is set; history and unit test folders ignore
                            // the Hidden flag; any other hidden folder needs IncludeHiddenItems.
                            // For example, a hidden unit test folder is still walked with
                            // IncludeHiddenItems false.
                            if (child.GetFolderBehavior() is HistoryFolderBehavior)
                            {
                                isHistoryOrUnitTesting = true;
                                if (data.ExcludeHistoryFolders)
                                {
                                    continue;
                                }
                            }
                            if (child.GetFolderBehavior() is UnitTestFolder)
                            {
                                isHistoryOrUnitTesting = true;
                            }
                            if (!isHistoryOrUnitTesting && child.Hidden)
                            {
                                if (!data.IncludeHiddenItems)
                                    continue;
                            }
                            ancestorStack.Push(child);
                        }
                    }
                }
            }

            List<string> idList = new List<string>();
            // gather all entities
            ORM<EntityHeaderData> entityHead = new ORM<EntityHeaderData>();

            foreach (Folder f in allSubFolders)
            {
                EntityHeaderData[] entityHeaders = entityHead.Fetch(new WhereCondition[] { new FieldWhereCondition("entity_folder_id", QueryMatchType.Equals, f.FolderID) { FieldConverter = new KeyFieldConverter() } }, false, false);
                // A header for the folder itself is appended so that the folder entity is exported
                // together with its contents.
                entityHeaders = entityHeaders.Concat(new EntityHeaderData[] { new EntityHeaderData(f) }).ToArray();
                // add all the folder ids
                if (entityHeaders != null)
                {
                    foreach (EntityHeaderData entry in entityHeaders)
                    {
                        // Hidden entities are skipped here when IncludeHiddenItems is false,
                        // independently of the folder rules above.
                        if (entry.Hidden && !data.IncludeHiddenItems)
                        {
                            continue;
                        }
                        AbstractEntity lakeEntity = AbstractEntity.GetEntityById(entry.Id);
                        if (lakeEntity != null)
                        {
                            // This history check also covers the root folder, which the traversal
                            // itself never filters.
                            if (lakeEntity is Folder && (lakeEntity as Folder).GetFolderBehavior() is HistoryFolderBehavior && data.ExcludeHistoryFolders)
                            {
                                continue;
                            }
                            // Without subfolders, every folder entity, the root included, is
                            // skipped, so only the non-folder entities directly in the root are
                            // exported.
                            if (!data.IncludeSubFolders)
                            {
                                if (lakeEntity is Folder)
                                {
                                    continue;
                                }
                            }

                            // some objects already have a module name (i.e. flowsubworkflows)
                            ModuleResource modRes = ModuleResource.GetModuleResources(ORMPrimaryKeyFieldAttribute.GetKeyOnObject(lakeEntity, true), lakeEntity.GetType().FullName);
                            if (modRes != null)
                            {
                                // if it has a module name, don't overwrite.
                                if (String.IsNullOrEmpty(modRes.ModuleName))
                                {
                                    // if not given a module, dont overwrite
                                    if (!String.IsNullOrEmpty(data.PutItemsInModuleName))
                                    {
                                        modRes.ModuleName = data.PutItemsInModuleName;
                                        new DynamicORM().Store(modRes);
                                    }
                                }
                            }

                            // Ids are not deduplicated, so an entity reached both directly and as
                            // a dependency appears more than once.
                            idList.Add(entry.Id);



                            if (data.IncludeDependencies)
                            {
                                // Dependencies get the same module-name tagging, but none of the
                                // hidden or history filters applied to folder contents.
                                ExportModuleData[] dependencies = ImportExportSteps.GetDependenciesForEntity(lakeEntity, data.PutItemsInModuleName, true);
                                if (!ArrayUtilities.IsEmpty(dependencies))
                                {
                                    foreach (ExportModuleData ed in dependencies)
                                    {
                                        ModuleResource modRes2 = ModuleResource.GetModuleResources(ed.Id, ed.ClassName);
                                        if (modRes2 != null)
                                        {
                                            // if it has a module name, don't overwrite.
                                            if (String.IsNullOrEmpty(modRes2.ModuleName))
                                            {
                                                // if not given a module, dont overwrite
                                                if (!String.IsNullOrEmpty(data.PutItemsInModuleName))
                                                {
                                                    modRes2.ModuleName = data.PutItemsInModuleName;
                                                    new DynamicORM().Store(modRes2);
                                                }
                                            }
                                        }

                                        idList.Add(ed.Id);
                                    }
                                }
                            }
                        }

                    }
                }
            }
            // Null is returned, for example, for an empty folder exported without subfolders,
            // since its own header is skipped as a folder entity.
            if (idList.Count == 0)
                return null;
            return ImportExportService.Instance.ExportEntitiesToServer(new SystemUserContext(), idList.ToArray(), false, data.PutItemsInModuleName, false, false);
        }
        /// <summary>
        /// Builds one regex character class from the platform's invalid file name and path
        /// characters, escaped, and deletes every match. On Windows, "re:port?.txt" becomes
        /// "report.txt"; a name made only of such characters becomes an empty string.
        /// </summary>
        public static string RemoveReservedFileChars(string filename)
        {
            string invalid = new string(Path.GetInvalidFileNameChars()) + new string(Path.GetInvalidPathChars());

            Regex r = new Regex(string.Format("[{0}]", Regex.Escape(invalid)));
            return r.Replace(filename, "");
        }
        /// <summary>
        /// Returns null when either the support data or its module list is null, and otherwise the
        /// first entry whose name matches exactly.
        /// </summary>
        private static SupportModuleData GetSupportModuleData(SupportData supportData, string moduleName)
        {
            if (supportData != null && supportData.Modules != null )
            {
                return supportData.Modules.FirstOrDefault(s => s.ModuleName == moduleName);
            }
            return null;
        }

        /// <summary>
        /// Any modules calling this method must be using the installed module folder name in their client calls.
        /// This is done on the client side of the explorer, and takes the id based on this string
        /// ex: "DecisionsModule:ModuleManagement-{folder.ModuleName}-145"
        /// If you want to use the display name, use .Replace("Decisions.", String.Empty) instead
        /// </summary>
        /// <param name="moduleName"></param>
        /// <returns></returns>
        public static string CleanDecisionsFromModuleName(string moduleName)
        {
            if (moduleName != null)
            {
                // Replace removes every occurrence of the text anywhere in the name, not only a
                // leading one.
                return moduleName.Replace("Decisions.", String.Empty);
            }
            return moduleName;
        }

        // DO NOT MOVE OR RENAME THIS METHOD -  An extension method in
        // Decisions.ServiceContainer.HServiceLayers relies on this precise
        // method for updating modules on the ServiceContainer screen, and
        // renaming and moving this method will cause this operation to
        // break.
        public static ModuleInfo[] GetModuleInfos()
        {
            // Fetched once and reused for every lookup below, so all entries reflect the same
            // snapshot of server data.
            SupportData supportData = SupportService.GetSupportDataFromServer();          
            var listReturn = new List<ModuleInfo>();
            foreach (var item in ModuleInfoManifest.INSTANCE.AllModuleInfos)
            {
                SupportModuleData thisModData = GetSupportModuleData(supportData, item.ModuleName);
                // Fresh objects are built instead of returning the manifest entries, so changes to
                // the result do not touch the manifest.
                listReturn.Add(new ModuleInfo() { Description = item.Description, ModuleName = item.ModuleName, Installed = thisModData != null, InstalledVersion=thisModData?.ModuleVersion, Version = item.Version, RequiresLicense=false, DependsOn=item.DependsOn, ImagePath=item.ImagePath });
            }
            
            //Now look for custom modules
            string[] customModules = ModuleInstallationService.GetAllCustomModules();
           
            //custom modules that may not have a module.xml (online, but not installed)
            foreach (var moduleName in customModules)
            {
                if (!ModuleInfoManifest.INSTANCE.AllModuleInfos.Any(mm => mm.ModuleName == moduleName))
                {
                    SupportModuleData supportModData = GetSupportModuleData(supportData, moduleName);
                    bool installed = supportModData != null;
                    // Entries without manifest data get a placeholder description, and their
                    // InstalledVersion is an empty string when the server does not report them.
                    listReturn.Add(new ModuleInfo() { Description = "Custom Module", ModuleName = moduleName, Installed = installed, InstalledVersion = supportModData == null ? "" : supportModData.ModuleVersion, RequiresLicense = false });
                }
            }

            //check for custom modules that aren't available online anymore
            foreach (var moduleName in ModuleInstallationService.GetAllModulesFolders().Where(mf => mf.FolderID != Constants.ALL_SERVICES_FOLDER_ID).Select(mf => mf.EntityName)) //get all modules
            {
                // Catches modules that are installed locally but appear neither in the manifest
                // nor in the custom module list, so they can still be shown.
                if (//not standard
                    !ModuleInfoManifest.INSTANCE.AllModuleInfos.Any(mm => mm.ModuleName == moduleName)
                    //not listed as a custom module (packed server-side)
                    && !customModules.Any(s=>s==moduleName)
                    //not hidden
                    && !HiddenFromUserModules.Any(s=>s==moduleName))
                {
                    SupportModuleData supportModData = GetSupportModuleData(supportData, moduleName);
                    bool installed = supportModData != null;
                    listReturn.Add(new ModuleInfo() { Description = "Custom Module", ModuleName = moduleName, Installed = installed, InstalledVersion = supportModData == null ? "" : supportModData.ModuleVersion, RequiresLicense = false });
                }
            }

            return listReturn.ToArray();
        }

        /// <summary>
        /// Installs the module given, audits the installation, notifies the user and signals clients that the features changed.
        /// </summary>
        /// <param name="moduleName"></param>
        public static void InstallModule(AbstractUserContext userContext, string entityID, string moduleName)
        {            
            string resultMessage = ModuleInstallationHelper.InstallModule(userContext, entityID, moduleName, true);

            if (ModuleSettingsAccessor<DefaultAuditSettings>.GetSettings().ImportEntities)
            {                
                AuditSteps.PostAuditMessageWithEntityName(typeof(AvailableModule).FullName, entityID, moduleName, ChangeType.Activity, "Installed Feature: " + moduleName);
            }            
            NotificationService.Instance.SendNotificationToAccount(userContext, userContext.GetAccount().AccountID, UserIdentifierType.AccountID, NotificationCommunicationType.PopUp, new NotificationMessage(string.Format("{0} Installed", moduleName), resultMessage));

            // Call Entity Controller and modules folder changed so that studio can be updated
            var eventType = "FeaturesChanged";
            var evt = new FolderEntitiesChangedMessage();
            evt.EntityIds = new[] { moduleName };
            evt.FolderId = "MODULES FOLDER"; // This matches the id of the folder in Studio, so that it gets refreshed in the UI.
            ClientEventsService.SendEvent(eventType, evt);
        }
    }
}
