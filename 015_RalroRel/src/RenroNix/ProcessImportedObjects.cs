/*
 * Boot step with ordinal 2200 that completes the object import and then updates module
 * dependencies.
 */
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Utilities;
using RenroNix.Modules;

namespace RenroNix
{
    public class ProcessImportedObjects : IBootInitializable
    {
        public void Initialize()
        {
            // Relies on the ObjectsImporter that ImportModules (ordinal 1400) created and started;
            // if it were null this call would throw.
            ResourcesDirectoriesHelper.ObjectsImporter.FinishImport();

            // Runs after FinishImport so dependencies are updated against the completed import.
            ModuleImporter.UpdateDependencies();
        }

        public int Ordinal
        {
            get { return 2200; }
        }

        public InitializableHost[] Environments
        {
            get
            {
                return new[]
                {
                    InitializableHost.Control,
                    InitializableHost.Unmanaged,
                    InitializableHost.User,

                };
            }
        }

        public InitializablePhase Phase
        {
            get { return InitializablePhase.SystemBoot; }
        }
        
        public string Name
        {
            get { return "Process Imported Objects"; }
        }
    }
}
