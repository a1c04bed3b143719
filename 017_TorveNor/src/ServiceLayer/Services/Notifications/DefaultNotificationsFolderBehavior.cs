/*
 * Defines the folder behavior for the default notifications system folder. The folder inherits
 * permissions and may appear among recent folders. It accepts and releases only notifications,
 * folder access rights, element registrations and subfolders. It can't be unset, set by a user or
 * used as a root. Among the actions proposed for it, it promotes the notification-creating ones to
 * primary buttons.
 */
using System.Collections.Generic;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Services.Notifications
{
    public class DefaultNotificationsFolderBehavior : SystemFolderBehavior
    {
        public override FolderPermissionBehavior PermissionBehavior => FolderPermissionBehavior.InheritPermissions;
        
        public override bool CanBeRecent => true;

        public override bool CanRemoveEntity(AbstractFolderEntity folderEntity)
        {
            return folderEntity is Notification
                || folderEntity is AbstractFolderAccessRight
                || folderEntity is ElementRegistration
                || folderEntity is Folder.Folder;
        }

        /// <summary>
        /// Accepts the same four entity types as CanRemoveEntity; any other entity type is refused.
        /// </summary>
        public override bool CanAddEntity(AbstractFolderEntity folderEntity)
        {
            return folderEntity is Notification
                || folderEntity is AbstractFolderAccessRight
                || folderEntity is ElementRegistration
                || folderEntity is Folder.Folder;
        }
        
        public override bool CanBeUnset()
        {
            return false;
        }

        public override bool CanBeSetByUser()
        {
            return false;
        }

        public override bool? CanBeRootFolder()
        {
            return false;
        }

        public override BaseActionType[] GetFolderActions(Folder.Folder folder, BaseActionType[] proposedActions, EntityActionType[] types)
        {
            // Starts from the base behavior's actions; a null base result becomes an empty list so
            // the loop below can append to it.
            List<BaseActionType> actions = new List<BaseActionType>(base.GetFolderActions(folder, proposedActions, types) ?? new BaseActionType[0]);
            foreach (BaseActionType action in proposedActions)
            {
                // Every proposed action gets the owning-folder refresh scope, including actions
                // that are not added to the result.
                action.RefreshScope = ActionRefreshScope.OwningFolder;
                // Only actions named exactly "Notification" or "Notification To Me" are kept; they
                // are shown as primary and taken out of any sub-category.
                if (action.Name == "Notification" || action.Name == "Notification To Me")
                {
                    action.DisplayType = ActionDisplayType.Primary;
                    action.SubCategory = null;
                    actions.Add(action);
                }
            }
            return actions.ToArray();
        }
    }
}
