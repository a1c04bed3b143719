/*
 * Targets a single account given by ID at send time, and holds the per-account handler builder
 * that NotifyToOwner also uses. GetNotificationHandlers resolves the account through
 * AccountService and passes it to GetHandlersForAccount. That method turns the requested modes
 * into email, pop-up and flow handlers unless the account's email is on the notification's
 * do-not-notify list. Its edit and create actions mirror NotifyToOwner: delete requires CanDelete
 * on the folder, and add requires CanAdd and is offered only while no such target exists.
 */
#nullable enable
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Services.Notifications
{
    [DataContract]
    [Writable]
    [Exportable]
    public class NotifyToProcessViewPermissionAssigned : NotifyTo
    {
        #region Manage notification methods

        public override INotificationHandler[] GetNotificationHandlers(AbstractUserContext userContext, string? accountId, string? folderId, NotificationMode[] notificationModes, Notification notification)
        {
            var handlers = new List<INotificationHandler>();

            // Here the second parameter is an account ID, not an entity ID; it is passed straight
            // to AccountService.GetByID.
            var commentor = AccountService.Instance.GetByID(userContext, accountId);

            return GetHandlersForAccount(notificationModes, notification, handlers, commentor);
        }

        /// <summary>
        /// Appends to the caller's list and returns it as an array, so handlers the caller put in
        /// beforehand are included in the result.
        /// </summary>
        internal static INotificationHandler[] GetHandlersForAccount(NotificationMode[] notificationModes, Notification notification, List<INotificationHandler> handlers, Account account)
        {
            // An excluded account returns a new empty array, discarding anything already in the
            // caller's list.
            if (notification.DoNotNotify.Contains(account.EmailAddress))
            {
                return new INotificationHandler[0];
            }

            // Only Email and PopUp produce per-mode handlers in this loop; Sms and other modes add
            // nothing here. Email handlers carry the notification's template ID and a response
            // link named "View".
            foreach (var mode in notificationModes)
            {
                if (mode == NotificationMode.Email)
                    handlers.Add(new EmailNotificationHandler(account.EmailAddress)
                    {
                        EmailTemplateId = notification.EmailTemplateId,
                        ResponseUrlLinkName = "View",
                    });
                else if (mode == NotificationMode.PopUp)
                    handlers.Add(new PopUpNotificationHandler { AccountId = account.AccountID });
            }

            // Flow handlers target just this account, with an empty group list. Example: modes
            // Email and Flow, with both a FlowId and a sending flow for the type, give three
            // handlers: one email and two flow.
            if (notificationModes.Contains(NotificationMode.Flow))
            {
                // Notification.FlowId
                if (!string.IsNullOrEmpty(notification.FlowId))
                {
                    handlers.Add(new FlowNotificationHandler
                    {
                        EmailAddresses = new[] { account.EmailAddress },
                        Users = new[] { account },
                        Groups = new Group[0],
                        FlowId = notification.FlowId
                    });
                }

                // Sending Flow

                var sendingFlowId = NotificationType.GetSendingFlowId(notification.NotificationTypeID);
                if (!string.IsNullOrEmpty(sendingFlowId))
                {
                    handlers.Add(new FlowNotificationHandler
                    {
                        EmailAddresses = new[] { account.EmailAddress },
                        Users = new[] { account },
                        Groups = new Group[0],
                        FlowId = sendingFlowId
                    });
                }
            }

            return handlers.ToArray();
        }


        public override BaseActionType[] GetEditActions(Notification notification)
        {
            var editActions = new List<BaseActionType>();

            if (FolderPermissionHelper.VerifyAccountPermission(notification.EntityFolderID, UserContextHolder.GetCurrent().GetAccount(), FolderPermission.CanDelete))
                editActions.Add(new OkCancelAction("Delete", "Deletes this notify to commentor", "Notify To Commentor", (AbstractUserContext context, string id) =>
                {
                    DeleteNotifyToCommentor(context, id, notification);
                }, "Delete Notify To Commentor", "Delete Notify To Commentor"));

            return editActions.ToArray();
        }

        public override BaseActionType[] GetCreateActions(AbstractUserContext userContext, Notification notification)
        {
            var createActions = new List<BaseActionType>();
            // Existing targets of this type; the add action appears only when there are none.
            var notifyToCommentors = new List<NotifyToProcessViewPermissionAssigned>();

            if (notification.NotifyToList != null)
                notifyToCommentors.AddRange(notification.NotifyToList.OfType<NotifyToProcessViewPermissionAssigned>());

            if (FolderPermissionHelper.VerifyAccountPermission(notification.EntityFolderID!, userContext.GetAccount(), FolderPermission.CanAdd) && notifyToCommentors.Count == 0)
                createActions.Add(new YesNoAction("Add Notify To Commentor", "Adds a notification to commentor", AddNotifyToComment, "Add Notify To Commentor", "Add Notify To Commentor"));

            return createActions.ToArray();
        }

        /// <summary>
        /// Deletes a NotifyToProcessViewPermissionAssigned object and keeps the notification updated.
        /// </summary>
        /// <param name="usercontext"></param>
        /// <param name="entityid"></param>
        private void DeleteNotifyToCommentor(AbstractUserContext usercontext, string entityid, Notification notification)
        {
            var orm = new ORM<NotifyToProcessViewPermissionAssigned>();
            var notifyToListNew = new List<NotifyTo>(notification.NotifyToList);

            // The break right after Remove prevents the foreach from continuing over the modified
            // list, which would throw; only the first matching entry is removed.
            foreach (var notifyTo in notifyToListNew)
            {
                if (notifyTo.NotifyToID == NotifyToID)
                {
                    notifyToListNew.Remove(notifyTo);
                    break;
                }
            }

            // Deletes the stored row by this instance's ID, then saves the notification with the
            // trimmed list.
            orm.Delete(NotifyToID);
            notification.NotifyToList = notifyToListNew.ToArray();

            NotificationService.Instance.AddNotification(usercontext, notification);
        }

        private void AddNotifyToComment(AbstractUserContext usercontext, string entityid)
        {
            var notifyToListNow = new List<NotifyTo>();
            bool exists = false;

            // The notification is reloaded by ID rather than captured, and a new target is
            // appended only if none of this type exists, so repeated confirmations keep one.
            Notification notification = NotificationService.Instance.GetNotification(usercontext, entityid);
            if (notification.NotifyToList != null)
            {
                notifyToListNow.AddRange(notification.NotifyToList);

                foreach (NotifyTo notify in notification.NotifyToList)
                {
                    if (notify is NotifyToProcessViewPermissionAssigned)
                    {
                        exists = true;
                        break;
                    }
                }
            }

            if (!exists)
                notifyToListNow.Add(new NotifyToProcessViewPermissionAssigned());

            notification.NotifyToList = notifyToListNow.ToArray();

            NotificationService.Instance.AddNotification(usercontext, notification);
        }

        public override string ToString()
        {
            return "Notify To Process View Permission Assigned";
        }
        #endregion
    }
}
