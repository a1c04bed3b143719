/*
 * Boot step with ordinal 1200 that loads the services libraries of the modules chosen for this
 * instance type. It selects modules with the same GetModulesToSync call that ImportModules uses.
 */
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Utilities;
using RenroNix.Modules;

namespace RenroNix
{
    public class LoadServicesLibraries : IBootInitializable, IInstanceAware
    {
        public void Initialize()
        {
            var modules = ModulesHelper.GetModulesToSync(InstanceType);
            // The module list is passed unsorted, unlike in ImportModules.
            ServicesHelper.LoadServicesLibraries(modules);
        }

        public int Ordinal
        {
            get { return 1200; }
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
            get { return "Load Services Libraries"; }
        }

        public InstanceType InstanceType { get; set; }
    }
}
