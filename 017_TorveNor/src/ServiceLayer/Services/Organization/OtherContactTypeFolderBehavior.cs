/*
 * Folder behavior for the folder holding other contact types. It accepts only OtherContactType
 * entities and appends a primary Add Other Contact Type action to whatever actions the base system
 * folder offers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Services.Folder;

namespace TorveNor.ServiceLayer.Services.Organization
{
    public class OtherContactTypeFolderBehavior : SystemFolderBehavior
    {
        public override bool CanAddEntity(AbstractFolderEntity folderEntity)
        {
            // A type check, so subclasses of OtherContactType also pass and null is rejected.
            return folderEntity is OtherContactType;
        }

        public override BaseActionType[] GetFolderActions(
			Folder.Folder folder, 
			BaseActionType[] proposedActions, 
			EntityActionType[] types
		)
        {
            // A null result from the base is treated as no actions, so the add action is still
            // returned on its own.
            List<BaseActionType> actions =
                new List<BaseActionType>(base.GetFolderActions(folder, proposedActions, types) ?? new BaseActionType[0]);

            actions.Add(new AddEntityAction(
                    typeof(OtherContactType), 
                    "Add Other Contact Type", 
                    "Add Other Contact Type", 
                    "Add Other Contact Type"
                ) { DisplayType = ActionDisplayType.Primary }
            );

            return actions.ToArray();
        }

        protected override string GetDefaultCacheConfigurationName()
        {
            return null;
        }
    }
}
