using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TorveNor;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.Module;
using TorveNor.ServiceLayer.Services.Modules;
using TorveNor.ServiceLayer.Utilities;

namespace RenroNix.Modules
{
    /// <summary>
    /// Brings the deployed modules into the platform: unpacks a changed package, installs its SQL
    /// scripts, hands its exported objects to the import session and keeps the module's
    /// installation record in step with the package.
    /// </summary>
    public static class ModuleImporter
    {
        private static Log log = new Log("ModuleImporter");

        public const string LOCAL_MODULE_NAME = "Decisions.Local";

        /// <summary>
        /// Syncs a module into the running import session (the boot's session when there is one,
        /// otherwise a session of its own that is finished here).
        /// </summary>
        public static void SyncModule(string moduleName)
        {
            if (string.IsNullOrEmpty(moduleName))
            {
                throw new ArgumentException("moduleName cannot be null nor empty", nameof(moduleName));
            }

            ObjectsImporter importer = ResourcesDirectoriesHelper.ObjectsImporter;
            if (importer != null)
            {
                SyncModule(moduleName, importer, true);
                return;
            }

            importer = new ObjectsImporter();
            importer.StartImport();
            SyncModule(moduleName, importer, true);
            importer.FinishImport();
            foreach (string error in importer.ErrorMessageList)
            {
                log.Warn("Module {0}: {1}", moduleName, error);
            }
        }

        /// <summary>
        /// Syncs the local module, which has no package: only its deploy folder is read.
        /// </summary>
        public static void SyncLocalModule()
        {
            string deployPath = ModulePath.GetDeployPath(LOCAL_MODULE_NAME);
            if (!Directory.Exists(deployPath))
            {
                Directory.CreateDirectory(deployPath);
            }

            ObjectsImporter importer = ResourcesDirectoriesHelper.ObjectsImporter;
            bool ownSession = importer == null;
            if (ownSession)
            {
                importer = new ObjectsImporter();
                importer.StartImport();
            }

            SyncModule(LOCAL_MODULE_NAME, importer, false);

            if (ownSession)
            {
                importer.FinishImport();
            }
        }

        internal static void SyncModule(string moduleName, ObjectsImporter importer, bool hasPackage)
        {
            if (hasPackage && File.Exists(ModulePath.GetZipFilePath(moduleName, false, true)) && ModulePackage.ShouldBeUnpacked(moduleName))
            {
                log.Debug("Unpacking module '{0}'", moduleName);
                ModulePackage.Unpack(moduleName);
            }

            string deployPath = ModulePath.GetDeployPath(moduleName);
            if (!Directory.Exists(deployPath))
            {
                log.Warn("Module '{0}' is not deployed (no folder '{1}'), it is not synced.", moduleName, deployPath);
                return;
            }

            // Scripts are kept per database type, in <deploy path>/SQL/<DataBaseType>; only new or
            // changed scripts run.
            string scriptsPath = Path.Combine(deployPath, "SQL", Settings.GetSettings().DataBaseType.ToString());
            if (Directory.Exists(scriptsPath))
            {
                ResourcesDirectoriesHelper.InstallSQLScripts(scriptsPath, moduleName, true);
            }

            string objectsPath = Path.Combine(deployPath, "ImportedObjects");
            if (Directory.Exists(objectsPath))
            {
                importer.AddObjectsFromDirectory(objectsPath, moduleName);
            }

            UpdateModuleInstallation(moduleName, deployPath);

            if (hasPackage && File.Exists(ModulePath.GetZipFilePath(moduleName, false, true)))
            {
                ModuleMarker.Write(moduleName);
            }
        }

        /// <summary>
        /// True when the module has no installation record yet, or when its record does not match
        /// the deployed package (version, package size or date).
        /// </summary>
        public static bool CheckIfModuleNeedsUpdate(string moduleName)
        {
            Folder moduleFolder = ModuleInstallationService.GetModuleFolder(moduleName);
            if (moduleFolder == null)
            {
                return true;
            }

            ModuleInstallation installation = moduleFolder.GetExtensionData<ModuleInstallation>();
            if (installation == null || !installation.IsInstalled)
            {
                return true;
            }

            ModuleInfo info = ReadModuleInfo(ModulePath.GetDeployPath(moduleName));
            if (info != null && info.Version != installation.Version)
            {
                return true;
            }

            FileInfo zipFile = ModulePath.GetZipFile(moduleName);
            if (zipFile != null && zipFile.Exists)
            {
                return zipFile.Length != installation.PackageSize || zipFile.LastWriteTime != installation.PackageLastModified;
            }

            return false;
        }

        /// <summary>
        /// Records the objects the import session stored for the modules as module resources and
        /// brings their dependencies up to date.
        /// </summary>
        public static void UpdateDependencies()
        {
            foreach (KeyValuePair<IORMEntity, ImportInfo> imported in ResourcesDirectoriesHelper.PostProcessList.ToArray())
            {
                IORMEntity entity = imported.Key;
                ImportInfo info = imported.Value;
                try
                {
                    string entityId = ORMPrimaryKeyFieldAttribute.GetKeyOnObject(entity, true);
                    FileInfo file = string.IsNullOrEmpty(info?.ExpandedFileName) ? null : new FileInfo(info.ExpandedFileName);
                    ModuleResource.SaveResource(ResourceType.ImportObject, file != null && file.Exists ? file : null, info?.ModuleName,
                        entityId, entity.GetType().FullName, (entity as AbstractEntity)?.EntityName, entity.GetType().Name);

                    if (entity is IExportable)
                    {
                        ModuleResourceDependency.UpdateDependenciesForEntity((IExportable)entity);
                    }
                }
                catch (Exception ex)
                {
                    log.Error(ex, string.Format("Error updating the dependencies of an imported object of module {0}", info?.ModuleName));
                }

                ImportInfo removed;
                ResourcesDirectoriesHelper.PostProcessList.TryRemove(entity, out removed);
            }
        }

        /// <summary>
        /// Removes a module that is no longer shipped: its installation folder, its package, its
        /// deploy folder and its resource records.
        /// </summary>
        public static void CleanupModule(string moduleName)
        {
            Folder moduleFolder = ModuleInstallationService.GetModuleFolder(moduleName);
            if (moduleFolder != null)
            {
                log.Debug("Removing module '{0}'", moduleName);
                ModuleInstallationService.Instance.Delete(new SystemUserContext(), moduleFolder.FolderID);
            }

            string zipFilePath = ModulePath.GetZipFilePath(moduleName, false, true);
            if (!string.IsNullOrEmpty(zipFilePath))
            {
                FileUtilities.DeleteIfFileExists(zipFilePath);
            }

            string deployPath = ModulePath.GetDeployPath(moduleName);
            if (Directory.Exists(deployPath))
            {
                FileUtilities.DirectoryDelete(deployPath, true);
            }

            ORM<ModuleResource> orm = new ORM<ModuleResource>();
            foreach (ModuleResource resource in ModuleResource.GetAllModuleResources(moduleName) ?? new ModuleResource[0])
            {
                orm.Delete(resource);
            }
        }

        /// <summary>
        /// Removes the script and file resource records of modules that are no longer installed,
        /// so that such a module installs its scripts again when it comes back.
        /// </summary>
        public static void CleanupModuleResources()
        {
            HashSet<string> installedModules = new HashSet<string>(
                ModuleInstallationService.GetAllModulesFolders().Select(f => f.EntityName).Where(n => !string.IsNullOrEmpty(n)),
                StringComparer.OrdinalIgnoreCase);
            installedModules.UnionWith(ModulesHelper.AlwaysInstalledModules);
            installedModules.Add(LOCAL_MODULE_NAME);

            ORM<ModuleResource> orm = new ORM<ModuleResource>();
            foreach (string moduleName in ModuleResource.AllModuleNames.Where(m => !installedModules.Contains(m)))
            {
                foreach (ModuleResource resource in ModuleResource.GetAllModuleResources(moduleName) ?? new ModuleResource[0])
                {
                    if (resource.Type != ResourceType.ImportObject)
                    {
                        orm.Delete(resource);
                    }
                }
            }
        }

        /// <summary>
        /// Copies an assembly into the moved-dlls folder (emptied at each boot) and returns the
        /// copy's path, so the assembly is loaded without locking the module's own file.
        /// </summary>
        public static string GetLoadFileName(string assemblyPath)
        {
            string sourcePath = Path.IsPathRooted(assemblyPath) ? assemblyPath : Path.GetFullPath(Path.Combine(BaseDirectoryConstant.BaseDirectory, assemblyPath));
            string shadowDirectory = Path.Combine(BaseDirectoryConstant.BaseDirectory, Settings.GetSettings().MovedDLLLocation, Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(shadowDirectory);

            string shadowPath = Path.Combine(shadowDirectory, Path.GetFileName(sourcePath));
            File.Copy(sourcePath, shadowPath, true);

            string symbolsPath = Path.ChangeExtension(sourcePath, ".pdb");
            if (File.Exists(symbolsPath))
            {
                File.Copy(symbolsPath, Path.Combine(shadowDirectory, Path.GetFileName(symbolsPath)), true);
            }

            return shadowPath;
        }

        private static ModuleInfo ReadModuleInfo(string deployPath)
        {
            string moduleInfoFile = Path.Combine(deployPath, "Module.xml");
            return File.Exists(moduleInfoFile) ? ModuleInfo.Read(moduleInfoFile) : null;
        }

        /// <summary>
        /// Creates the module's installation folder when it has none and stores the package's
        /// version, size and date on it.
        /// </summary>
        private static void UpdateModuleInstallation(string moduleName, string deployPath)
        {
            Folder moduleFolder = ModuleInstallationService.GetModuleFolder(moduleName);
            if (moduleFolder == null)
            {
                // CreateModule's licence check is an aspect, which a direct call does not run, so it
                // is made here. The local module and the always-installed core modules come with the
                // installation itself: they are recorded as installed without the InstallModules check.
                if (moduleName != LOCAL_MODULE_NAME && !ModulesHelper.AlwaysInstalledModules.Contains(moduleName))
                    new TorveNor.Utilities.LicenseLevelCheckAttribute(TorveNor.LicensingCore.LicenseActions.InstallModules).BeforeInvoke(null);
                string folderId = ModuleInstallationService.Instance.CreateModule(new SystemUserContext(), moduleName, true);
                moduleFolder = new ORM<Folder>().Fetch(folderId, false, false);
            }

            ModuleInstallation installation = moduleFolder?.GetExtensionData<ModuleInstallation>();
            if (installation == null)
            {
                return;
            }

            ModuleInfo info = ReadModuleInfo(deployPath);
            FileInfo zipFile = ModulePath.GetZipFile(moduleName);

            installation.IsInstalled = true;
            if (info != null)
            {
                installation.Version = info.Version;
                installation.ModuleDesc = info.Description;
                installation.ModuleCompiledOnDate = info.CompiledOnDate;
                installation.ModuleCompiledOnServer = info.CompiledOnServer;
            }
            if (zipFile != null && zipFile.Exists)
            {
                installation.PackageSize = zipFile.Length;
                installation.PackageLastModified = zipFile.LastWriteTime;
            }
            new ORM<ModuleInstallation>().Store(installation);
        }
    }
}
