/*
 * Boot step that prepares the "JaltaTec" module and installs its SQL scripts for the configured
 * database type. Initialize runs three steps in a fixed order: unpack the module if needed, move
 * any .sql files from the old instance scripts directory into the module's resources, then install
 * scripts from the module's SQL folder. Unpacking comes first because the install step throws when
 * the module's deploy directory does not exist. The step uses ordinal 300 in the SystemBoot phase
 * on Control, Unmanaged and User hosts.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Transactions;
using TorveNor;
using TorveNor.ServiceLayer;
using TorveNor.Utilities;
using RenroNix.Modules;

namespace RenroNix
{
    public class ExecuteDatabaseInstallationQueries : IBootInitializable
    {
        /// <summary>
        /// Shares the "BootInitialization" log name with the other boot steps, so their messages
        /// appear under one source.
        /// </summary>
        private Log log = new Log("BootInitialization");
        
        public void Initialize()
        {
            EnsureCoreModuleUnpacked();
            ConvertOldImportedResourcesData();
            InstallCoreSqlScripts();
        }

        private void InstallCoreSqlScripts()
        {
            // Starts as true so that if the check throws, for example on a first install where the
            // module is not yet recorded, the scripts are still installed.
            bool needsUpdate = true;

            try
            {
                needsUpdate = ModuleImporter.CheckIfModuleNeedsUpdate("JaltaTec");
            }

            catch
            {
                log.Error("FAILURE checking module.  Expected if new.");
            }

            if (needsUpdate)
            {
                string modulePath = TorveNor.ServiceLayer.Services.Module.ModulePath.GetDeployPath("JaltaTec");
                // A missing deploy directory stops the boot step before any script runs.
                if (!Directory.Exists(modulePath))
                    throw new Exception(String.Format("Module '{0}' directory was not found. Path = '{1}'", "JaltaTec", modulePath));

                log.Debug("installing sql scripts");

                string scriptsPath = Path.Combine(modulePath, "SQL");
                // The folder is chosen per database engine, e.g. <deploy path>/SQL/<DataBaseType
                // name>, so each engine keeps its own script set.
                scriptsPath = Path.Combine(scriptsPath, Settings.GetSettings().DataBaseType.ToString());

                log.Warn("*** core scripts dir ***: {0}", scriptsPath);

                // Creating the folder when it is absent means the installer always receives an
                // existing directory, which may be empty.
                if (!Directory.Exists(scriptsPath))
                    Directory.CreateDirectory(scriptsPath);

                ResourcesDirectoriesHelper.InstallSQLScripts(scriptsPath, "JaltaTec", true);
            }
            
        }

        private void EnsureCoreModuleUnpacked()
        {
            if (TorveNor.ServiceLayer.Services.Module.ModulePackage.ShouldBeUnpacked("JaltaTec"))
            {
                ModulesHelper.EnsureModuleIsAvailable("JaltaTec");
            }
        }

        private void ConvertOldImportedResourcesData()
        {
            // With no old directory there is nothing to convert, and this returns before any file
            // work.
            if (!Directory.Exists(Settings.InstanceSettings.SqlScriptsLocation))
                return;

            try
            {
                ImportedResources importedResources = new ImportedResources(Settings.InstanceSettings.SqlScriptsLocation);
                FileInfo[] fileInfos = importedResources.GetAllImportedResources("*.sql");

                // Only files that NeedsInstallation reports as needing installation for "JaltaTec"
                // are saved; the rest are dropped when the directory is deleted below.
                foreach (FileInfo fileInfo in fileInfos.Where(f => ModuleResource.NeedsInstallation(ResourceType.SQLScript, f, "JaltaTec")))
                {
                    ModuleResource.SaveResource(ResourceType.SQLScript, fileInfo, "JaltaTec");
                }

                log.Debug("Removing old instance sql directory '{0}'", Settings.InstanceSettings.SqlScriptsLocation);
                // The recursive delete removes the old directory, so the next boot returns at the
                // existence check. If anything before this throws, the directory stays and the
                // conversion runs again next boot.
                Directory.Delete(Settings.InstanceSettings.SqlScriptsLocation, true);
            }
            catch (Exception ex)
            {
                // Errors here are logged but not rethrown, so a failed conversion never stops the
                // later SQL install.
                log.Error(ex, "Error converting old imported resources data");
            }

        }


        public int Ordinal
        {
            get { return 300; }
        }

        public InitializableHost[] Environments
        {
            get
            {
                return new[]
                {
                    InitializableHost.Control,
                    InitializableHost.Unmanaged,
                    InitializableHost.User
                };
            }
        }

        public InitializablePhase Phase
        {
            get { return InitializablePhase.SystemBoot; }
        }


        public string Name
        {
            get { return "Execute Database Initialization Queries"; }
        }
    }
}
