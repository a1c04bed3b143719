/*
 * Configures the system folder that holds notification types. The folder inherits permissions, can
 * appear as recent, accepts only notification types and folder access rights, and cannot be unset,
 * set by a user or made a root folder. For accounts that may administrate the folder, it adds an
 * Add Notification Type dialog to the folder actions. The dialog's callback stores the new type
 * unless a type with the same name, compared without regard to case, already exists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Data.Messaging;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.Utilities;

namespace TorveNor.ServiceLayer.Services.Notifications
{
    /// <summary>
    /// Defines the holder folder for notification type
    /// </summary>
    public class NotificationTypeFolderBehavior : SystemFolderBehavior
    {
        public override FolderPermissionBehavior PermissionBehavior
        {
            get
            {
                return FolderPermissionBehavior.InheritPermissions;
            }
        }

        public override bool CanBeRecent
        {
            get
            {
                return true;
            }
        }


        /// <summary>
        /// Override can store this object in folder
        /// </summary>
        /// <param name="folderEntity">object being stored</param>
        /// <returns>can be stored or not</returns>
        public override bool CanAddEntity(AbstractFolderEntity folderEntity)
        {
            // Any other entity type is refused, so only notification types and access-right
            // entries can live in this folder.
            return (folderEntity is NotificationType || folderEntity is AbstractFolderAccessRight);
            
        }

        /// <summary>
        /// Override can remove this from the folder
        /// </summary>
        /// <param name="folderEntity">object being removed</param>
        /// <returns>yes</returns>
        public override bool CanRemoveEntity(AbstractFolderEntity folderEntity)
        {
            return true;
        }

        /// <summary>
        /// Override can be unset, it cannot
        /// </summary>
        /// <returns>no</returns>
        public override bool CanBeUnset()
        {
            return false;
        }

        public override bool CanBeSetByUser()
        {
            return false;
        }

        /// <summary>
        /// Override(Could Be Root Folder), cannot be a root folder
        /// </summary>
        /// <returns>no</returns>
        public override bool? CanBeRootFolder()
        {
            return false;
        }

        // Folder Actions
        public override BaseActionType[] GetFolderActions(Folder.Folder folder, BaseActionType[] proposedActions, EntityActionType[] types)
        {
            // The base actions are kept and a null result from the base is treated as an empty
            // list, so the add action can always be appended.
            List<BaseActionType> actionsList = new List<BaseActionType>(base.GetFolderActions(folder, proposedActions, types) ?? new BaseActionType[0]);

            // Permission is checked for the account from UserContextHolder.GetCurrent(), not from
            // a context passed in, and must include CanAdministrate.
            if (FolderPermissionHelper.VerifyAccountPermission(folder.FolderID, UserContextHolder.GetCurrent().GetAccount(), FolderPermission.CanAdministrate))
            {
                // The dialog edits a fresh NotificationType created when the actions are built;
                // AddNotificationType receives that object back on SAVE.
                actionsList.Add(new EditObjectAction(typeof(NotificationType)
                        , "Add Notification Type", "Adds a notification type", null, "Add NotificationType", new NotificationType(), new SetValueDelegate(AddNotificationType))
                { DisplayType = ActionDisplayType.Primary, OkActionName = "SAVE", CancelActionName = null }
                );
            }

            return actionsList.ToArray();
        }
			
        private void AddNotificationType(AbstractUserContext userContext, object notificationTypeData)
        {
            ORM<NotificationType> typeORM = new ORM<NotificationType>();
            NotificationType data = (NotificationType) notificationTypeData;

            bool alreadyExists = false;
            // The duplicate check covers the types GetNotificationTypes returns for userContext
            // and ignores case; for example, "Alerts" matches an existing "ALERTS", Compare
            // returns 0 and the loop stops.
            foreach (NotificationType t in NotificationService.Instance.GetNotificationTypes(userContext))
            {
                if(string.Compare(data.EntityName, t.EntityName, true) == 0)
                {
                    alreadyExists = true;
                    break;
                }
            }

            // A duplicate name is dropped without any error or message to the user.
            if (!alreadyExists)
            {
                typeORM.Store(data);
            }
        }

    }
}
