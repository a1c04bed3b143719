/*
 * Upgrade step at application boot on all hosts that changes
 * DesignerSettings.DefaultFormBackgroundTemplate from one fixed template id to another and saves
 * the settings. Any other value, including null, is left as it is and nothing is saved.
 */
using TorveNor.Design;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Theme;
using TorveNor.ServiceLayer.Utilities;
using System;

namespace RenroNix.BootInitializers
{
    public class UpdateDefaultBackgroundTemplate : IBootInitializable, IInitializeUpgrade
    {
        public void Initialize()
        {
            DesignerSettings settings = ModuleSettingsAccessor<DesignerSettings>.GetSettings();
            // Only an exact match on the first id is replaced; a template chosen by a user stays
            // as it is.
            if (settings.DefaultFormBackgroundTemplate != null && settings.DefaultFormBackgroundTemplate == "8cbd76d7-199b-4747-be0b-88cfe0c96370")
            {
                settings.DefaultFormBackgroundTemplate = "ffff929b-4af5-11eb-8426-00155d641900";
                // SaveSettings takes no argument, so the change made on the object from
                // GetSettings has to be on the instance the accessor saves.
                ModuleSettingsAccessor<DesignerSettings>.SaveSettings();
            }
        }

        public int Ordinal { get { return 1500; } }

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
                return "Update Default Background Template";
            }
        }

        public Version OnlyRunIfUpgradingFrom => new Version("7.0.0.68860");
    }
}
