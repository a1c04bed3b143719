/*
 * Module settings entry, shown as "Add Platform Features", whose single action is a default grid
 * action that navigates to the modules folder. Initialize loads the settings through
 * ModuleSettingsAccessor and then saves them, so the stored settings exist after the first
 * initialization.
 */
using System.Collections.Generic;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Services.Module
{
    public class FeaturesSettings : AbstractModuleSettings, IInitializable
    {
        public FeaturesSettings() : base()
        {
            EntityName = "Add Platform Features";
        }
        public override BaseActionType[] GetActions(AbstractUserContext userContext, EntityActionType[] types)
        {
            return new List<BaseActionType>()
            {
                new NavigateToFolderAction("Add Features", "Add Features and check feature versions for current installs.", null, "MODULES FOLDER")
                {
                    // Marking the action as the grid default makes it the one used for the row's
                    // default action.
                    IsDefaultGridAction = true
                }
            }.ToArray();
        }
        public void Initialize()
        {
            ModuleSettingsAccessor<FeaturesSettings>.GetSettings();
            ModuleSettingsAccessor<FeaturesSettings>.SaveSettings();
        }
    }
}
