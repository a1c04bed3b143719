/*
 * Builds the folder path from the application base directory and the MovedDLLLocation setting;
 * Path.Combine returns a rooted setting unchanged. The delete is recursive, and the folder is
 * created even when it was missing to begin with.
 */
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Utilities;
using System.IO;

namespace RenroNix
{
    /// <summary>
    /// Empties the moved-DLL folder on every boot by deleting and recreating it. This runs only on
    /// the Unmanaged host.
    /// </summary>
    public class EnsureCleanMovedUpDllDirectoryExists : IBootInitializable
    {
        TorveNor.Log log = new TorveNor.Log("BootInitialization");
        public void Initialize()
        {
            log.Debug("creating moved dlls directory");
            DirectoryInfo di = new DirectoryInfo(Path.Combine(BaseDirectoryConstant.BaseDirectory, Settings.GetSettings().MovedDLLLocation));
            if (di.Exists) 
            {
                // need to clean it
                TorveNor.FileUtilities.DirectoryDelete(di.FullName, true);
            }
            // DirectoryInfo caches Exists. Without Refresh it would still report the deleted
            // folder, and Create would be skipped.
            di.Refresh();

            if (!di.Exists) 
            {
                di.Create();
            }
        }

        public int Ordinal
        {
            get { return 200; }
        }

        public InitializableHost[] Environments
        {
            get
            {
                return new InitializableHost[]
                {
                    InitializableHost.Unmanaged
                };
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
                return "Ensure Clean Moved Dlls Directories Exist";
            }
        }
    }
}
