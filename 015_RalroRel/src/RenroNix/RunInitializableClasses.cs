/*
 * Boot step with ordinal 1700 that finds every public IInitializable type and, in the order the
 * search returns them, creates an instance of each usable one and calls its Initialize. It skips
 * open generic types, types without a parameterless constructor, and types that also implement
 * IBootInitializable. The whole run and each type's call are wrapped in profiler blocks, and any
 * exception from a type's Initialize propagates out of this step.
 */
using System;
using System.Reflection;
using TorveNor;
using TorveNor.ServiceLayer;
using TorveNor.Utilities;
using TorveNor.Utilities.Profiler;
using System.Linq;

namespace RenroNix
{
    public class RunInitializableClasses : IBootInitializable
    {
        private Log log = new Log("BootInitialization");

        public void Initialize()
        {
            // execute any initialization code that might not be a service.
            using (var profileBlog = ProfilerService.StartProfile(ProfilerType.General, "IInitializable Setup"))
            {
                // just usefull for debugging
                Version version =  ZenriVia.UPGRADE_FROM_VERSION;

                Type[] iInitializableTypes = TypeUtilities.FindAllPublicTypes(typeof(IInitializable));

                // A null or empty search result means there is nothing to run.
                if (iInitializableTypes != null && iInitializableTypes.Length > 0)
                {
                    // no params constructor
                    foreach (Type eachType in iInitializableTypes)
                    {
                        // Open generic definitions cannot be instantiated by Activator.
                        if(eachType.IsGenericTypeDefinition)
                            continue;
                        if(eachType.GetConstructor(Type.EmptyTypes) == null)
                            continue;

                        // Boot initializables, this class among them, are skipped here, so none of
                        // them runs a second time and this step does not call itself.
                        if(eachType.GetInterfaces().Contains(typeof(IBootInitializable)))
                            continue;

                        IInitializable initializableInstance = (IInitializable)Activator.CreateInstance(eachType);

                        // Each type's call gets its own profiler entry named after the type.
                        using(ProfilerService.StartProfile(ProfilerType.General, "Initialize Step > " + initializableInstance.GetType().Name))
                        {
                            log.Debug("Running " + initializableInstance.GetType().FullName);
                            initializableInstance.Initialize();
                        }
                    }
                }
            }
        }

        public int Ordinal
        {
            get { return 1700; }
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
            get { return "Initialize Non Services"; }
        }
    }
}
