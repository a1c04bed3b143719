/*
 * Collects queue-related actions in one static list shared by every instance and, when a folder's
 * actions are built, offers them to callers with enough rights alongside the folder-navigation
 * actions. An action must be registered before GetFolderActions runs to appear in the result. Both
 * register methods mark the action Primary, and control actions are also filed under the Control
 * category.
 */
using System.Collections.Generic;
using System.Linq;
using TorveNor.Data.Messaging;
using TorveNor.Design;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.Administration;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.Data.Messaging
{

    public class MessageQueueFolderBehavior : DesignerProjectFolder
    {
        /// <summary>
        /// Static, so registrations from anywhere accumulate for all folders; List.Add keeps
        /// duplicates, so registering the same action twice lists it twice.
        /// </summary>
        private static List<BaseActionType> messageQueueActions = new List<BaseActionType>();
        public static void RegisterMessageQueueCreateAction(BaseActionType createAction)
        {
            createAction.DisplayType = ActionDisplayType.Primary;
            messageQueueActions.Add(createAction);
        }
        public static void RegisterMessageQueueControlAction(BaseActionType createAction, string subcategory)
        {
            // A null or empty subcategory is filed as Other, e.g. (action, "") ends up under
            // Control/Other.
            if (string.IsNullOrEmpty(subcategory))
                subcategory = "Other";
            createAction.DisplayType = ActionDisplayType.Primary;
            createAction.Category = "Control";
            createAction.SubCategory = subcategory;            
            messageQueueActions.Add(createAction);
        }
        public override bool CanBeSetByUser()
        {
            return false;
        }
        /// <summary>
        /// The output holds the registered queue actions first, then only those proposed actions
        /// that are NavigateToFolderAction; every other proposed action is dropped from the result.
        /// </summary>
        public override BaseActionType[] GetFolderActions(Folder folder, BaseActionType[] proposedActions, EntityActionType[] types)
        {
            var outActions = new List<BaseActionType>();

            var account = UserContextHolder.GetCurrent().GetAccount();
            var accountPerm = FolderService.GetAccountEffectivePermissionInternal(new SystemUserContext(), folder.FolderID, account.AccountID);
            // Queue actions are offered only with CanAdd permission on this folder,
            // portal administrator rights or full administrator status. The folder permission is
            // read under a system context so the check itself is not blocked by the caller's own
            // rights.
            if ((accountPerm & FolderPermission.CanAdd) == FolderPermission.CanAdd ||
                account.GetUserRights<PortalAdministratorModuleRight>() != null ||
                account.IsAdministrator())
            {
                outActions.AddRange(messageQueueActions);
            }

            outActions.AddRange(proposedActions.Where(a => a is NavigateToFolderAction));
            return outActions.ToArray();
        }
    }
}
