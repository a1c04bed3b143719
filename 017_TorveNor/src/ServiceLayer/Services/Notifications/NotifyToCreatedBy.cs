/*
 * NotifyToCreatedBy is a notify-to rule that targets the single account that created the entity.
 * GetNotificationHandlers reads the entity's header by entityID and resolves its CreatedBy value
 * to an account. It then checks the do-not-notify list and the folder permission, and builds
 * handlers for the email, pop-up, SMS and flow modes. The add and delete actions follow the same
 * pattern as the other notify-to rules: add is offered only while the rule is absent, and its
 * callback reloads, appends and saves the notification. The delete permission is read as a bitmask
 * of the account's effective folder permission.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Utilities;
using ORMapper = TorveNor.Data.ORMapper;

namespace TorveNor.ServiceLayer.Services.Notifications
{
    [DataContract]
    [Writable]
    [Exportable]
    public class NotifyToCreatedBy : NotifyTo, INotifyPropertyChanged
    {

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The event is raised only when it has subscribers, and the null check avoids calling an
        /// empty delegate.
        /// </summary>
        protected void OnPropertyChanged(String propertyName)
        {
            if (PropertyChanged != null)
            { 
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public override INotificationHandler[] GetNotificationHandlers(AbstractUserContext userContext, string entityID, string entityFolderID, NotificationMode[] notificationModes, Notification notification)
        {
            //Get the created by field
            ORMapper.DynamicORM orm = new ORMapper.DynamicORM();
            // The `as` cast turns a missing header, or a header of another type, into null, and
            // that case is treated as having no creator.
            ORMapper.EntityHeaderData headerData = orm.Fetch(typeof(ORMapper.EntityHeaderData), entityID) as ORMapper.EntityHeaderData;
                
            List<INotificationHandler> notifications = new List<INotificationHandler>();

            // Each filter below returns an empty array instead of throwing, so an entity with no
            // usable creator simply yields no handlers.
            if (headerData == null || string.IsNullOrEmpty(headerData.CreatedBy))
            {
                return notifications.ToArray();
            }
            
            // The account is resolved with a SystemUserContext, so the lookup does not depend on
            // the caller's rights.
            Account acc = AccountService.Instance.GetByEmail(new SystemUserContext(), headerData.CreatedBy);
            if (acc == null)
            {
                return notifications.ToArray();
            }
            // DoNotNotify is compared with the account's EmailAddress.
            if (notification.DoNotNotify.Contains(acc.EmailAddress))
            {
                return notifications.ToArray();
            }
            // An empty folder ID skips the CanUse check, the same rule the commenter rule uses.
            if (!string.IsNullOrEmpty(entityFolderID) && !FolderPermissionHelper.VerifyAccountPermission(entityFolderID, acc, FolderPermission.CanUse) )
            {
                return notifications.ToArray();
            }            
            // Each entry in the modes array adds its handlers, so a mode listed twice adds them
            // twice.
            foreach (NotificationMode notificationMode in notificationModes)
            {
                if (notificationMode == NotificationMode.Email)
                {
                    notifications.Add(new EmailNotificationHandler(acc.EmailAddress));
                }
                else if (notificationMode == NotificationMode.PopUp)
                {
                    notifications.Add(new PopUpNotificationHandler { AccountId = acc.AccountID});
                }
                else if (notificationMode == NotificationMode.Sms)
                {
                    // The SMS handler takes the whole account rather than an address.
                    notifications.Add(new SMSNotificationHandler(acc));
                }
                else if (notificationMode == NotificationMode.Flow)
                {
                    // Use the flow of the notification
                    if (!string.IsNullOrEmpty(notification.FlowId))
                    {
                        // Each flow handler targets only the creator and an empty group list.
                        notifications.Add(new FlowNotificationHandler { EmailAddresses = new string[] { acc.EmailAddress }, Users = new Account[] { acc }, Groups = new Group[0], FlowId = notification.FlowId });
                    }
                    // Use the sending flow of the notification type
                    string typeSendingFlowID = NotificationType.GetSendingFlowId(notification.NotificationTypeID);
                    // When both flows are set, two flow handlers are added for the same account.
                    if (!string.IsNullOrEmpty(typeSendingFlowID))
                    {
                        notifications.Add(new FlowNotificationHandler { EmailAddresses = new string[] { acc.EmailAddress }, Users = new Account[] { acc }, Groups = new Group[0], FlowId = typeSendingFlowID });
                    }
                }
            }
            return notifications.ToArray();
        }

        public override BaseActionType[] GetCreateActions(AbstractUserContext userContext, Notification notification)
        {
            List<BaseActionType> actions = new List<BaseActionType>();
            List<NotifyToCreatedBy> notifyTo = new List<NotifyToCreatedBy>();
            if (notification.NotifyToList != null)
            {
                notifyTo.AddRange(notification.NotifyToList.OfType<NotifyToCreatedBy>());
            }
            // The add action needs CanAdd on the folder and no NotifyToCreatedBy already on the
            // notification; a null list counts as none.
            if (FolderPermissionHelper.VerifyAccountPermission(notification.EntityFolderID, userContext.GetAccount(), FolderPermission.CanAdd) && notifyTo.Count == 0)
            {
                actions.Add(new YesNoAction("Add Notify To Created By", "Adds a notification to created by",
                new InvokeServiceMethod(AddNotifyToCreatedBy), "Add Notify To Created By", "Add Notify To Created By"));
            }
            return actions.ToArray();
        }

        private void AddNotifyToCreatedBy(AbstractUserContext usercontext, string entityid)
        {
            List<NotifyTo> notifyToList = new List<NotifyTo>();
            bool exists = false;
            // The notification is reloaded by ID, so the check below sees its stored state and not
            // the copy the action was offered for.
            Notification notification = NotificationService.Instance.GetNotification(usercontext, entityid); 
            if (notification.NotifyToList != null)
            {
                notifyToList.AddRange(notification.NotifyToList);
                foreach (NotifyTo notifyToItem in notification.NotifyToList)
                {
                    if (notifyToItem is NotifyToCreatedBy)
                    {
                        exists = true;
                        break;
                    }
                }
            }
            if (!exists)
            {
                notifyToList.Add(new NotifyToCreatedBy());
            }
            notification.NotifyToList = notifyToList.ToArray();
            NotificationService.Instance.AddNotification(usercontext, notification);
        }

        public override BaseActionType[] GetEditActions(Notification notification)
        {
            // Delete Notify To
            List<BaseActionType> actions = new List<BaseActionType>();
            string threadGuid = notification.EntityFolderID;
            // The effective permission is computed under a SystemUserContext for the current
            // user's AccountID.
            FolderPermission permission = FolderService.GetAccountEffectivePermissionInternal(new SystemUserContext(), threadGuid, UserContextHolder.GetCurrent().GetAccount().AccountID);
            // Tests bit 32 of the permission value; for example 33 & 32 = 32 passes, while 31 & 32
            // = 0 hides the action.
            if (32 == (32 & (int)permission))
            {
                // The lambda captures this notification object and ignores its id argument.
                actions.Add(new OkCancelAction("Delete", "Deletes this notify to created by", "Notify To CreatedBy", new InvokeServiceMethod(
                        (context, id) => DeleteNotifyToCreatedBy(context, id, notification)), "Delete Notify To CreatedBy", "Delete Notify To CreatedBy"));
            }
            return actions.ToArray();
        }

        private void DeleteNotifyToCreatedBy(AbstractUserContext usercontext, string id, Notification notification)
        {
            ORMapper.ORM<NotifyToCreatedBy> orm = new ORMapper.ORM<NotifyToCreatedBy>();
            // Requires a non-null NotifyToList, because the List constructor throws on null.
            List<NotifyTo> notifyToList = new List<NotifyTo>(notification.NotifyToList);
            foreach (NotifyTo notifyToItem in notifyToList)
            {
                if (notifyToItem.NotifyToID == this.NotifyToID)
                {
                    // Only the first match is removed, and the break stops the loop before the
                    // enumerator of the changed list would throw.
                    notifyToList.Remove(notifyToItem);
                    break;
                }
            }
            // The stored row is deleted by NotifyToID whether or not a list entry matched.
            orm.Delete(NotifyToID);
            notification.NotifyToList = notifyToList.ToArray();
            // Saving through AddNotification writes back the list without this rule.
            NotificationService.Instance.AddNotification(usercontext, notification);
        }

        public override string ToString()
        {
            // This fixed label is what the rule shows as its display text.
            return "Notify To CreatedBy";
        }
    }
}
