/*
 * Creates two directories at boot when they are missing: the base module deploy path from
 * ModulePath, and a CustomModules folder under the application base directory. Existing
 * directories are left alone. Creation errors are not caught, so they propagate out of Initialize.
 */
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Module;
using TorveNor.ServiceLayer.Utilities;
using System.IO;

namespace RenroNix
{
    /// <summary>
    /// Creates Modules directories
    /// </summary>
    public class EnsureModuleDirectories : IBootInitializable
    {
        private readonly TorveNor.Log log = new TorveNor.Log("BootInitialization");

        public void Initialize()
        {
            string baseModulePath = ModulePath.GetBaseDeployPath(false);

            if (!Directory.Exists(baseModulePath))
            {
                log.Debug("Creating modules directory '" + baseModulePath + "'.");
                Directory.CreateDirectory(baseModulePath);
            }
            else
            {
                log.Debug("Modules directory already exist");
            }

            // The ./ prefix stays in the combined string and resolves to the base directory
            // itself, giving BaseDirectory/CustomModules.
            var directoryPath = Path.Combine(BaseDirectoryConstant.BaseDirectory, "./CustomModules");
            if (!Directory.Exists(directoryPath))
            {
                log.Debug("creating custom modules directory");
                Directory.CreateDirectory(directoryPath);
            }
        }

        public int Ordinal
        {
            get { return 800; }
        }

        public InitializableHost[] Environments
        {
            get
            {
                return new InitializableHost[] { InitializableHost.User, InitializableHost.Unmanaged };
            }
        }

        public InitializablePhase Phase
        {
            get
            {
                return InitializablePhase.SystemBoot;
            }
        }

        public string Name
        {
            get
            {
                return "Ensure Module Directories";
            }
        }
    }
}
