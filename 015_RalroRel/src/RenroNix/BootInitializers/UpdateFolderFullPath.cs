/*
 * Upgrade step at application boot on all hosts that leaves all of its work to
 * SystemFolders.UpdateFoldersPath.
 */
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Utilities;
using System;

namespace RenroNix.BootInitializers
{
    public class UpdateFolderFullPath : IBootInitializable, IInitializeUpgrade
    {
        public void Initialize()
        {
            SystemFolders.UpdateFoldersPath();
        }

        /// <summary>
        /// Ordinal 950 is just below PopulateMissingRuleFlowBehavior's 951 in the same phase.
        /// </summary>
        public int Ordinal { get { return 950; } }
        public InitializableHost[] Environments
        {
            get
            {
                return new InitializableHost[]
                {
                    InitializableHost.User,
                    InitializableHost.Control,
                    InitializableHost.Unmanaged
                };
            }
        }

        public InitializablePhase Phase
        {
            get
            {
                return InitializablePhase.ApplicationBoot;
            }
        }

        public string Name
        {
            get
            {
                return "Update Folders Full Path";
            }
        }

        /// <summary>
        /// This is the version that the upgrade check compares against to decide whether the step
        /// runs.
        /// </summary>
        public Version OnlyRunIfUpgradingFrom => new Version("2.6.0.13309");
    }
}
