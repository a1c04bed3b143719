/*
 * NotifyToCommentor is a notify-to rule that builds notification handlers for the people who
 * commented in the notification's folder. It also offers the actions that add this rule to a
 * Notification or delete it. GetNotificationHandlers reads the folder's comments and resolves each
 * author to an account. It then filters and de-duplicates those accounts and builds handlers per
 * mode. GetCreateActions offers an add action only while no NotifyToCommentor is on the
 * notification, and its callback reloads the notification, appends the rule and saves it through
 * AddNotification. GetEditActions offers a delete that drops this instance from the notification's
 * list, deletes its stored row and saves the notification again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.Comment;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Utilities;
using ORMapper = TorveNor.Data.ORMapper;

namespace TorveNor.ServiceLayer.Services.Notifications
{
    [DataContract]
    [Writable]
    [Exportable]
    public class NotifyToCommentor : NotifyTo
    {
        /// <summary>
        /// Comments that match no account, or whose account is in DoNotNotify, are skipped. No
        /// comments gives an empty array. Only Email and PopUp add handlers for each commenter. Flow
        /// adds handlers once for all commenters below, and other modes add nothing.
        /// </summary>
        public override INotificationHandler[] GetNotificationHandlers(AbstractUserContext userContext, string entityID, string entityFolderID, NotificationMode[] notificationModes, Notification notification)
        {
            // Get Comments
            List<INotificationHandler> notifications = new List<INotificationHandler>();
            // Comments are looked up by folder ID, not by entityID, so the author of any comment
            // in the folder counts as a commenter.
            Comment.Comment[] comments = CommentService.Instance.GetFolderComments(userContext, entityFolderID);
            if (comments.Length > 0)
            {
                // Keyed by AccountID, so each account gets one set of handlers however many
                // comments it wrote; the values also become the recipient list for the flow
                // handlers below.
                Dictionary<string, Account> userAccounts = new Dictionary<string, Account>();
                // Send Notification to Comment Adders
                foreach (Comment.Comment comment in comments)
                {
                    // CreatedBy is treated as an email address and resolved with a
                    // SystemUserContext, so the lookup does not depend on the caller's rights.
                    Account acc = AccountService.Instance.GetByEmail(new SystemUserContext(), comment.CreatedBy);
                    // DoNotNotify is matched against the account's EmailAddress, not against the
                    // raw CreatedBy text.
                    if (acc == null || notification.DoNotNotify.Contains(acc.EmailAddress))
                    {
                        continue;
                    }
                    // With no folder ID the CanUse check is skipped and every resolved commenter
                    // passes.
                    if (string.IsNullOrEmpty(entityFolderID) || FolderPermissionHelper.VerifyAccountPermission(entityFolderID, acc, FolderPermission.CanUse))
                    {
                        // The duplicate check runs after the permission check, so three comments
                        // by one person and one by another give two accounts.
                        if (userAccounts.ContainsKey(acc.AccountID))
                        {
                            continue;
                        }
                        userAccounts.Add(acc.AccountID, acc);
                        foreach (NotificationMode notificationMode in notificationModes)
                        {
                            if (notificationMode == NotificationMode.Email)
                            {
                                // The email handler gets the comment's CreatedBy value, while the
                                // pop-up handler gets the resolved account ID.
                                notifications.Add(new EmailNotificationHandler(comment.CreatedBy));
                            }
                            else if (notificationMode == NotificationMode.PopUp)
                            {
                                notifications.Add(new PopUpNotificationHandler { AccountId = acc.AccountID });
                            }
                        }
                    }
                }
                // Handle all flows that should be called with the notification if there are any commentors
                if (notificationModes.Contains(NotificationMode.Flow) && userAccounts.Count > 0)
                {
                    // Use the flow of the notification
                    if (!string.IsNullOrEmpty(notification.FlowId))
                    {
                        // If the notification has a FlowId and its type also has a sending flow,
                        // two flow handlers with the same recipients are added.
                        notifications.Add(new FlowNotificationHandler { EmailAddresses = userAccounts.Values.Select(a => a.EmailAddress).ToArray(), Users = userAccounts.Values.ToArray(), Groups = new Group[0], FlowId = notification.FlowId });
                    }
                    // Use the sending flow of the notification type
                    string typeSendingFlowID = NotificationType.GetSendingFlowId(notification.NotificationTypeID);
                    if (!string.IsNullOrEmpty(typeSendingFlowID))
                    {
                        notifications.Add(new FlowNotificationHandler { EmailAddresses = userAccounts.Values.Select(a => a.EmailAddress).ToArray(), Users = userAccounts.Values.ToArray(), Groups = new Group[0], FlowId = typeSendingFlowID});
                    }
                }
            }
            // Returns an empty array when no comment yields an account.
            return notifications.ToArray();           
        }

        /// <summary>
        /// Permission is checked for the current user from UserContextHolder, not for a context
        /// passed in.
        /// </summary>
        public override BaseActionType[] GetEditActions(Notification notification)
        {
            // Delete Notify To
            List<BaseActionType> actions = new List<BaseActionType>();
            if (FolderPermissionHelper.VerifyAccountPermission(notification.EntityFolderID, UserContextHolder.GetCurrent().GetAccount(), FolderPermission.CanDelete))
            {
                // The lambda captures this notification object, and the id argument is ignored, so
                // the delete works on the notification as it was when the actions were built.
                actions.Add(new OkCancelAction("Delete", "Deletes this notify to commentor", "Notify To Commentor", new InvokeServiceMethod(
                        (context, id) => DeleteNotifyToCommentor(context, id, notification)), "Delete Notify To Commentor", "Delete Notify To Commentor"));
            }
            return actions.ToArray();
        }

        public override BaseActionType[] GetCreateActions(AbstractUserContext userContext, Notification notification)
        {

            List<BaseActionType> actions = new List<BaseActionType>();
            List<NotifyToCommentor> notifyTo = new List<NotifyToCommentor>();
            if (notification.NotifyToList != null)
            {
                notifyTo.AddRange(notification.NotifyToList.OfType<NotifyToCommentor>());
            }
            // A null NotifyToList counts as having no commenter rule, so the add action is offered
            // if the caller has CanAdd.
            if (FolderPermissionHelper.VerifyAccountPermission(notification.EntityFolderID, userContext.GetAccount(), FolderPermission.CanAdd) && notifyTo.Count == 0)
            {
                actions.Add(new YesNoAction("Add Notify To Commentor", "Adds a notification to commentor",
                new InvokeServiceMethod(AddNotifyToComment), "Add Notify To Commentor", "Add Notify To Commentor"));
            }
            return actions.ToArray();
        }

        /// <summary>
        /// The list copy is built from NotifyToList, so that list must not be null here, because
        /// the List constructor throws on a null collection.
        /// </summary>
        private void DeleteNotifyToCommentor(AbstractUserContext usercontext, string entityid, Notification notification)
        {
            ORMapper.ORM<NotifyToCommentor> orm = new ORMapper.ORM<NotifyToCommentor>();
            List<NotifyTo> notifyToList = new List<NotifyTo>(notification.NotifyToList);
            // Only the first entry with this NotifyToID is removed, and the break stops the loop
            // before the enumerator of the changed list would throw.
            foreach (NotifyTo notifyToItem in notifyToList)
            {
                if (notifyToItem.NotifyToID == this.NotifyToID)
                {
                    notifyToList.Remove(notifyToItem);
                    break;
                }
            }
            // The stored row is deleted by ID even when no entry in the list matched.
            orm.Delete(NotifyToID);
            notification.NotifyToList = notifyToList.ToArray();
            // The changed notification is saved through AddNotification.
            NotificationService.Instance.AddNotification(usercontext, notification);
        }

        private void AddNotifyToComment(AbstractUserContext usercontext, string entityid)
        {
            List<NotifyTo> notifyToList = new List<NotifyTo>();
            bool exists = false;
            // The notification is reloaded by ID, and the existence check is repeated because the
            // list may have changed since the add action was offered.
            Notification notification = NotificationService.Instance.GetNotification(usercontext, entityid); 
            if (notification.NotifyToList != null)
            {
                notifyToList.AddRange(notification.NotifyToList);
                foreach (NotifyTo notifyToItem in notification.NotifyToList)
                {
                    if (notifyToItem is NotifyToCommentor)
                    {
                        exists = true;
                        break;
                    }
                }
            }
            if (!exists)
            {
                // The new rule is created with default field values, and saving the notification
                // stores it.
                notifyToList.Add(new NotifyToCommentor());
            }
            notification.NotifyToList = notifyToList.ToArray();
            NotificationService.Instance.AddNotification(usercontext, notification);
        }

        public override string ToString()
        {
            // This fixed label is what the rule shows as its display text.
            return "Notify To Commentor";
        }
    }
}
