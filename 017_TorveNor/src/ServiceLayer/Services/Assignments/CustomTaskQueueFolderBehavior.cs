/*
 * Folder behavior for task view folders that cuts down the actions the base behavior proposes.
 * Navigation actions are kept for everyone. Users in the studio portal who can administrate the
 * folder also get the Manage-category actions, with "Add Flow As Action" moved out of its category
 * into a secondary action.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Services.Assignments
{
    public class CustomTaskQueueFolderBehavior : DefaultFolderBehavior
    {
        public override BaseActionType[] GetFolderActions(TorveNor.ServiceLayer.Services.Folder.Folder folder, BaseActionType[] proposedActions, EntityActionType[] types)
        {
            List<BaseActionType> actionsList = new List<BaseActionType>();
            // Navigation actions are kept whatever the user's permissions.
            actionsList.AddRange(base.GetFolderActions(folder, proposedActions, types).Where(a => a is NavigateToFolderAction));
            // Both conditions must hold: the current user is in the studio portal and has
            // CanAdministrate on this folder.
            if (UserContextHolder.GetCurrent().StudioPortal && FolderService.Instance.VerifyIHavePermissionToFolder(UserContextHolder.GetCurrent(), folder.FolderID, FolderPermission.CanAdministrate))
            {
                actionsList.AddRange(base.GetFolderActions(folder, proposedActions, types).Where(a => a.Category == "Manage" || a is NavigateToFolderAction));

                // Only the first action with this name is changed, and nothing changes when none
                // of the kept actions has it.
                var addFlowActionAction = actionsList.FirstOrDefault(a => a.Name == "Add Flow As Action");
                if (addFlowActionAction != null)
                {
                    //remove category and show as a secondary action
                    addFlowActionAction.Category = null;
                    addFlowActionAction.SubCategory = null;
                    addFlowActionAction.DisplayType = ActionDisplayType.Secondary;
                }
            }
            return actionsList.ToArray();
        }

        /// <summary>
        /// Every folder with this behavior reports the same short type name, whatever its contents.
        /// </summary>
        public override string GetFolderShortTypeName(TorveNor.ServiceLayer.Services.Folder.Folder f)
        {
            return "Task View";
        }
    }
}
