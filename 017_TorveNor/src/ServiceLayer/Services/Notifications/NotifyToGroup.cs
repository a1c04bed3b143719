/*
 * Turns a stored group reference into notification handlers for the group's members, and supplies
 * the actions that add or remove group targets on a notification. GetNotificationHandlers resolves
 * the group's accounts and drops anyone on the notification's do-not-notify list or lacking edit
 * rights on the entity's folder. It then builds one handler per requested mode for each remaining
 * account, plus flow handlers for the group as a whole. The create callback merges newly chosen
 * groups into the target list without repeating existing group IDs, and the delete callback
 * removes this instance's entry. Both callbacks then save the whole notification through
 * NotificationService.
 */
#nullable enable
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.Groups;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Services.Notifications
{
    [DataContract]
    [Writable]
    [ValidationRules]
    [Exportable]
    public class NotifyToGroup : NotifyTo
    {
        /// <summary>
        /// The group's ID is the only persisted state of this target; handlers and the display name
        /// are recomputed from it on each call.
        /// </summary>
        [ORMField]
        [WritableValue]
        string? groupID;

        public NotifyToGroup()
        {
        }

        public NotifyToGroup(string groupID)
            : base()
        {
            this.groupID = groupID;
        }

        [DataMember]
        [PropertyClassification(new string[] { "Group Information" }, "Group Name", 0)]
        [SelectGroupEditor]
        [RequiredProperty("Please select a group")]
        public string? GroupID { set => groupID = value; get => groupID; }

        /// <summary>
        /// Display-only name looked up by ID through a new SystemUserContext rather than any
        /// caller's context; the empty setter makes assignments, such as during deserialization,
        /// have no effect.
        /// </summary>
        [DataMember]
        [PropertyHidden]
        public string? GroupName
        {
            get => GroupService.Instance.GetByID(new SystemUserContext(), groupID).EntityName;
            set { }
        }

        #region Manage notifications methods

        public override INotificationHandler[] GetNotificationHandlers(AbstractUserContext userContext, string? entityID, string? entityFolderID, NotificationMode[] notificationModes, Notification notification)
        {
            var handlers = new List<INotificationHandler>();
            var accounts = GroupService.Instance.GetByID(userContext, groupID).GetAccountsForCurrentGroup();
            // Keyed by account ID; Dictionary.Add throws if the same account ID comes back twice
            // from the group.
            var filteredAccounts = new Dictionary<string, Account>();
            foreach (var account in accounts)
            {
                if (notification.DoNotNotify.Contains(account.EmailAddress))
                    continue;

                // An empty folder ID skips the permission check, so every member not excluded
                // qualifies. Example: three members, one on DoNotNotify and one without CanEdit on
                // the folder, with modes Email and Sms, yield two handlers, both for the remaining
                // member.
                if (string.IsNullOrEmpty(entityFolderID) || FolderPermissionHelper.VerifyAccountPermission(entityFolderID, account, FolderPermission.CanEdit))
                {
                    filteredAccounts.Add(account.AccountID, account);
                    // Flow is not handled per account here; it is handled once for the whole group
                    // below.
                    foreach (var mode in notificationModes)
                    {
                        if (mode == NotificationMode.Email)
                            handlers.Add(new EmailNotificationHandler(account.EmailAddress));
                        else if (mode == NotificationMode.PopUp)
                            handlers.Add(new PopUpNotificationHandler { AccountId = account.AccountID });
                        else if (mode == NotificationMode.Sms)
                            handlers.Add(new SMSNotificationHandler(account));
                    }
                }
            }

            // Up to two flow handlers are added: one for the notification's own FlowId and one for
            // the sending flow of its notification type. EmailAddresses carries only the filtered
            // members, while Users is the group's full account list.
            if (notificationModes.Contains(NotificationMode.Flow) && !ArrayUtilities.IsEmpty(accounts))
            {
                var group = GroupService.Instance.GetByID(userContext, groupID);
                // Notification.FlowId
                if (!string.IsNullOrEmpty(notification.FlowId))
                {
                    handlers.Add(new FlowNotificationHandler
                    {
                        EmailAddresses = filteredAccounts.Values.Select(a => a.EmailAddress).ToArray(),
                        Users = accounts,
                        Groups = new[] { group },
                        FlowId = notification.FlowId
                    });
                }

                // Sending Flow
                var sendingFlowId = NotificationType.GetSendingFlowId(notification.NotificationTypeID);
                if (!string.IsNullOrEmpty(sendingFlowId))
                {
                    handlers.Add(new FlowNotificationHandler
                    {
                        EmailAddresses = filteredAccounts.Values.Select(a => a.EmailAddress).ToArray(),
                        Users = accounts,
                        Groups = new[] { group },
                        FlowId = sendingFlowId
                    });
                }
            }

            return handlers.ToArray();
        }

        public override BaseActionType[] GetEditActions(Notification notification)
        {
            var editActions = new List<BaseActionType>();

            // The label and confirmation text embed GroupName, which triggers a group lookup when
            // the action is built.
            if (CanAdministrate(notification))
                editActions.Add(new OkCancelAction(
                    "Delete", 
                    "Deletes this notify to group", 
                    "[Notify To Group]" + GroupName, 
                    (AbstractUserContext context, string id ) => { DeleteNotifyToGroup(context, id, notification); }, 
                    "Delete Notify To Group", 
                    "Delete Notify To Group: " + GroupName
                ));

            return editActions.ToArray();
        }

        /// <summary>
        /// Checks the account of UserContextHolder.GetCurrent(), not a passed-in context; an empty
        /// folder ID always yields false, so notifications without a folder get no edit or create
        /// actions here.
        /// </summary>
        private static bool CanAdministrate(Notification notification)
        {
            string entityFolderID = notification.EntityFolderID;
            if (!string.IsNullOrEmpty(entityFolderID) && FolderPermissionHelper.VerifyAccountPermission(entityFolderID!, UserContextHolder.GetCurrent().GetAccount()!, FolderPermission.CanAdministrate))
                return true;
            return false;
        }

        public override BaseActionType[] GetCreateActions(AbstractUserContext userContext, Notification notification)
        {
            var createActions = new List<BaseActionType>();

            if (CanAdministrate(notification))
                createActions.Add(new SelectGroupsAction(
                    "Add Notification to Group", 
                    "Adds a notification to group", 
                    null, (AbstractUserContext context, string id, Group[] groups) => { AddNotifyToGroup(context, id, groups, notification); }));

            return createActions.ToArray();
        }

        private void AddNotifyToGroup(AbstractUserContext userContext, string entityId, Group[] groups, Notification notification)
        {
            var notifyToListNow = new List<NotifyTo>();

            // IDs of groups already targeted; a selected group whose ID is here is skipped.
            // Example: existing targets A, selection A and B adds only B. The set is not updated
            // inside the loop, so a group listed twice in the selection is appended twice.
            var currentGroups = new HashSet<string>();
            if (notification.NotifyToList != null)
            {
                notifyToListNow.AddRange(notification.NotifyToList);
                foreach (var notify in notification.NotifyToList)
                {
                    if (notify is NotifyToGroup)
                    {
                        var toGroup = (NotifyToGroup)notify;
                        currentGroups.Add(toGroup.GroupID!);
                    }
                }
            }

            foreach (var group in groups)
                if (!currentGroups.Contains(group.GroupId))
                    notifyToListNow.Add(new NotifyToGroup(group.GroupId));

            // The full list, old entries plus new ones, replaces the notification's list before it
            // is saved.
            notification.NotifyToList = notifyToListNow.ToArray();

            NotificationService.Instance.AddNotification(userContext, notification);
        }

        /// <summary>
        /// Deletes a NotifyToGroup object and keeps the notification updated.
        /// </summary>
        private void DeleteNotifyToGroup(AbstractUserContext userContext, string entityID, Notification notification)
        {
            var orm = new ORM<NotifyToGroup>();
            var notifyToListNew = new List<NotifyTo>(notification.NotifyToList);

            // Only the first entry with this instance's NotifyToID is removed; the break right
            // after Remove also keeps the foreach from advancing over a modified list, which would
            // throw.
            foreach (var notifyTo in notifyToListNew)
            {
                if (notifyTo.NotifyToID == NotifyToID)
                {
                    notifyToListNew.Remove(notifyTo);
                    break;
                }
            }

            // The stored row is deleted before the trimmed list is saved back on the notification.
            orm.Delete(NotifyToID!);
            notification.NotifyToList = notifyToListNew.ToArray();

            NotificationService.Instance.AddNotification(userContext, notification);
        }

        public override string ToString()
        {
            return "NotifyToGroup";
        }

        #endregion
    }
}
