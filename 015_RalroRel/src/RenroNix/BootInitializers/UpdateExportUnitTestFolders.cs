/*
 * Upgrade step at application boot on all hosts that sets DesignerSettings.ExportUnitTests to true
 * and saves the settings, whatever the value was before.
 */
using TorveNor.Design;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Utilities;
using System;

namespace RenroNix.BootInitializers
{
    public class UpdateExportUnitTestFolders : IBootInitializable, IInitializeUpgrade
    {
        public void Initialize()
        {
            // The property is set on the object GetSettings returns; the save on the next line
            // depends on that being the accessor's own instance.
            ModuleSettingsAccessor<DesignerSettings>.GetSettings().ExportUnitTests = true;
            ModuleSettingsAccessor<DesignerSettings>.SaveSettings();
        }

        /// <summary>
        /// Ordinal 970 sits among the other ApplicationBoot steps here, such as 950 and 951.
        /// </summary>
        public int Ordinal { get { return 970; } }

        public TorveNor.ServiceLayer.InitializableHost[] Environments
        {
            get
            {
                return new TorveNor.ServiceLayer.InitializableHost[]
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
                return "Update Export Unit Tests Setting";
            }
        }

        public Version OnlyRunIfUpgradingFrom => new Version("4.0.0.37297");
    }
}
