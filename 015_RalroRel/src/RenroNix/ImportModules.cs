/*
 * Boot step with ordinal 1400 that makes sure a shared ObjectsImporter exists and has started,
 * then synchronizes each module chosen for this instance type in sorted order. The local module is
 * synchronized last through its own call. The importer it leaves in ResourcesDirectoriesHelper is
 * the one ProcessImportedObjects later finishes.
 */
using System.Collections.Generic;
using System.Linq;
using TorveNor;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using RenroNix.Modules;

namespace RenroNix
{
    public class ImportModules :  IBootInitializable, IInstanceAware
    {
        private Log log = new Log("BootInitialization");

        public void Initialize()
        {
            // The importer is created and started only once; if one already exists it is reused
            // without another StartImport.
            if (ResourcesDirectoriesHelper.ObjectsImporter == null)
            {
                ResourcesDirectoriesHelper.ObjectsImporter = new ObjectsImporter();
                ResourcesDirectoriesHelper.ObjectsImporter.StartImport();
            }

            string[] modulesToSync = ModulesHelper.SortModules(ModulesHelper.GetModulesToSync(InstanceType).ToArray());

            foreach (string module in modulesToSync)
            {
                // "Decisions.Local" is skipped here because SyncLocalModule handles it after the
                // loop.
                if(module == "Decisions.Local")
                    continue;

                log.Debug("Synchronizing module '{0}'", module);
                ModuleImporter.SyncModule(module);
            }

            log.Debug("Synchronizing local module");
            ModuleImporter.SyncLocalModule();
        }

        public int Ordinal
        {
            get { return 1400; }
        }

        public InitializableHost[] Environments
        {
            get
            {
                return new[]
                {
                    InitializableHost.Control,
                    InitializableHost.User,
                    InitializableHost.Unmanaged,

                };
            }
        }

        public InitializablePhase Phase
        {
            get { return InitializablePhase.SystemBoot; }
        }

        public string Name
        {
            get { return "Import Modules"; }
        }

        /// <summary>
        /// Read by Initialize to choose the modules to sync; this class never assigns it itself.
        /// </summary>
        public InstanceType InstanceType { get; set; }
    }
}
