/*
 * Adds a notification recipient rule that sends to a single account: the account whose ID arrives
 * as the second argument of GetNotificationHandlers. The rule has no settings of its own. The
 * handler method checks the notification's DoNotNotify list before building email, pop-up and flow
 * handlers. The create and delete actions are gated on folder permissions, rebuild the
 * notification's NotifyToList and save it, and keep at most one rule of this type per
 * notification.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Utilities;
using System.Runtime.Serialization;
using TorveNor.Utilities;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Actions.Common;


namespace TorveNor.ServiceLayer.Services.Notifications
{
    [DataContract]
    [Writable]
    [Exportable]
    public class NotifyToFolderShared : NotifyTo
    {
        /// <summary>
        /// The account is read through the caller's userContext. If its email address is in
        /// DoNotNotify, the method returns an empty array before any mode is considered, so flow
        /// handlers are suppressed as well. Sms mode produces no handler in this method.
        /// </summary>
        public override INotificationHandler[] GetNotificationHandlers(AbstractUserContext userContext, string accountId, string folderId,
            NotificationMode[] notificationModes, Notification notification)
        {
            List<INotificationHandler> handlers = new List<INotificationHandler>();
            Account account = AccountService.Instance.GetByID(userContext, accountId);

            if (notification.DoNotNotify.Contains(account.EmailAddress))
            {
                return new INotificationHandler[0];
            }

            foreach (NotificationMode notificationMode in notificationModes)
            {
                if (notificationMode == NotificationMode.Email)
                {
                    // This email handler carries the notification's template ID and names its
                    // response link View Folder.
                    handlers.Add(new EmailNotificationHandler(account.EmailAddress)
                    {
                        EmailTemplateId = notification.EmailTemplateId,
                        ResponseUrlLinkName = "View Folder"
                    });
                }
                else if (notificationMode == NotificationMode.PopUp)
                {
                    handlers.Add(new PopUpNotificationHandler()
                    {
                        AccountId = account.AccountID
                    });
                }
            }

            // With Flow requested, the account can receive two flow handlers: one for the
            // notification's own FlowId and one for the notification type's sending flow. Each
            // handler holds only this account and its address.
            if (notificationModes.Contains(NotificationMode.Flow))
            {
                if (!string.IsNullOrEmpty(notification.FlowId))
                {
                    handlers.Add(new FlowNotificationHandler()
                    {
                        EmailAddresses = new[] { account.EmailAddress },
                        Users = new[] { account },
                        Groups = new Group[0],
                        FlowId = notification.FlowId
                    });
                }

                string flowId = NotificationType.GetSendingFlowId(notification.NotificationTypeID);
                if (!string.IsNullOrEmpty(flowId))
                {
                    handlers.Add(new FlowNotificationHandler()
                    {
                        EmailAddresses = new[] { account.EmailAddress },
                        Users = new[] { account },
                        Groups = new Group[0],
                        FlowId = flowId
                    });
                }
            }

            return handlers.ToArray();
        }

        /// <summary>
        /// Only a delete action is offered. It appears only when the current account from
        /// UserContextHolder holds CanDelete on the notification's folder.
        /// </summary>
        public override BaseActionType[] GetEditActions(Notification notification)
        {
            List<BaseActionType> actions = new List<BaseActionType>();
            if (FolderPermissionHelper.VerifyAccountPermission(notification.EntityFolderID,
                UserContextHolder.GetCurrent().GetAccount(), FolderPermission.CanDelete))
            {
                actions.Add(new OkCancelAction("Delete", "Deletes this notify to Folder Shared", "Notify To Folder Shared", (context, id) => DeleteNotifyTo(context, id, notification), "Delete Notify To Folder Shared", "Delete Notify To Folder Shared"));
            }

            return actions.ToArray();
        }

        public override BaseActionType[] GetCreateActions(AbstractUserContext userContext, Notification notification)
        {
            List<BaseActionType> actions = new List<BaseActionType>();

            List<NotifyToFolderShared> notifyToFolderSharedList = new List<NotifyToFolderShared>();
            if (notification.NotifyToList != null)
            {
                notifyToFolderSharedList.AddRange(notification.NotifyToList.OfType<NotifyToFolderShared>());
            }

            // The add action appears only for accounts with CanAdd on the folder, and only while
            // no NotifyToFolderShared is present; a null list counts as empty. It is a yes/no
            // confirmation whose callback receives an ID and looks up the notification itself,
            // rather than using the one passed here.
            if (FolderPermissionHelper.VerifyAccountPermission(notification.EntityFolderID,
                userContext.GetAccount(), FolderPermission.CanAdd) && notifyToFolderSharedList.Count == 0)
                actions.Add(new YesNoAction("Add Notify To Folder Shared", "Adds a notification to Folder Shared", AddNotifyTo, "Add Notify To Folder Shared", "Add Notify To Folder Shared"));

            return actions.ToArray();
        }

        /// <summary>
        /// Removes the first entry with this instance's NotifyToID from a copied list, breaking at
        /// once so the changed list is not enumerated further. It then deletes the stored row and
        /// saves the notification.
        /// </summary>
        private void DeleteNotifyTo(AbstractUserContext usercontext, string entityid, Notification notification)
        {
            ORM<NotifyToFolderShared> orm = new ORM<NotifyToFolderShared>();

            List<NotifyTo> notifyToList = new List<NotifyTo>(notification.NotifyToList);
            // ORM Delete does not remove the object from the notification.
            foreach (NotifyTo notifyTo in notifyToList)
            {
                if (notifyTo.NotifyToID == NotifyToID)
                {
                    notifyToList.Remove(notifyTo);
                    break;
                }
            }

            orm.Delete(NotifyToID);
            notification.NotifyToList = notifyToList.ToArray();
            NotificationService.Instance.AddNotification(usercontext, notification);
        }

        /// <summary>
        /// The notification is fetched again by the ID the action supplies, so the add works from
        /// stored state. A new rule with default values is appended only if none of this type
        /// exists. Otherwise the notification is saved again with the same entries.
        /// </summary>
        private void AddNotifyTo(AbstractUserContext usercontext, string entityid)
        {
            List<NotifyTo> notifyToList = new List<NotifyTo>();
            bool exist = false;
            Notification notification = NotificationService.Instance.GetNotification(usercontext, entityid);
            if (notification.NotifyToList != null)
            {
                notifyToList.AddRange(notification.NotifyToList);
                foreach (NotifyTo notTo in notification.NotifyToList)
                {
                    if (notTo is NotifyToFolderShared)
                    {
                        exist = true;
                        break;
                    }
                }
            }

            if (!exist)
            {
                notifyToList.Add(new NotifyToFolderShared());
            }
            notification.NotifyToList = notifyToList.ToArray();
            NotificationService.Instance.AddNotification(usercontext, notification);
        }
        public override string ToString()
        {
            return "Notify To Folder Shared";
        }
    }
}
