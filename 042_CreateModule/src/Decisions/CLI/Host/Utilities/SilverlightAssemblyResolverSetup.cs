/*
 * Registers the reference directories with CreateModule.AssemblyHandling so their assemblies can
 * be found by name. This happens at most once per process: later calls return at once, even when
 * they pass other directories.
 */
using TorveNor;
using TorveNor.Utilities;
using TorveNor.Design.Form;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Service;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions.Common;

using TorveNor.ServiceLayer.Services;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Statistics;

namespace Decisions.CLI.Host.Utilities
{
    class SilverlightAssemblyResolverSetup
    {
        private static bool resolverSetupDone = false;

        public static void SetupResolver(string[] referencesDirectories)
        {
            if (resolverSetupDone)
                return;

            if (referencesDirectories != null)
                foreach (var dir in referencesDirectories)
                    CreateModule.AssemblyHandling.AddCustomDirectory(dir);

            // The flag is set even when null was passed, so a later call with real directories
            // adds nothing.
            resolverSetupDone = true;
        }
    }
}
