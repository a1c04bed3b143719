/*
 * Adds a notification recipient rule that targets the accounts holding chosen permissions on the
 * notified entity's folder. It also supplies the create, edit and delete actions that maintain
 * this rule inside a notification's NotifyToList. GetNotificationHandlers turns the six persisted
 * flags into folder-permission lookups, merges the accounts by AccountID, and emits one handler
 * per account and requested mode plus shared flow handlers. The action callbacks capture the
 * notification, rebuild NotifyToList and save the whole notification through
 * NotificationService.AddNotification. GetCreateActions and AddNotifyToFolderPermission both keep
 * at most one rule of this type per notification.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;

namespace TorveNor.ServiceLayer.Services.Notifications
{
    [DataContract]
    [Writable]
    [Exportable]
    public class NotifyToFolderPermission : NotifyTo, IValidationSource, INotifyPropertyChanged
    {
        #region Notification Folder Permission properties: CanAdd, CanView, CanEdit, CanDelete, CanOpen, CanUse
        [ORMField]
        [WritableValue]
        private bool canAdd;
        [DataMember]
        [PropertyClassification(new[] { " Folder Permission Information" }, "Can Add", 4)]
        public bool CanAdd
        {
            get { return canAdd; }
            // Like every flag setter in this class, this raises PropertyChanged with the name
            // CanDelete, the same member name that GetValidationIssues attaches its issue to.
            // Listeners therefore see that one property name whichever flag changed.
            set { canAdd = value; OnPropertyChanged("CanDelete"); }
        }

        [ORMField]
        [WritableValue]
        private bool canView;
        [DataMember]
        [PropertyClassification(new[] { " Folder Permission Information" }, "Can View", 2)]
        public bool CanView
        {
            get { return canView; }
            set { canView = value; OnPropertyChanged("CanDelete"); }
        }

        [ORMField]
        [WritableValue]
        private bool canEdit;
        [DataMember]
        [PropertyClassification(new[] { " Folder Permission Information" }, "Can Edit", 3)]
        public bool CanEdit
        {
            get { return canEdit; }
            set { canEdit = value; OnPropertyChanged("CanDelete"); }
        }

        [ORMField]
        [WritableValue]
        private bool canDelete;
        [DataMember]
        [PropertyClassification(new[] { " Folder Permission Information" }, "Can Delete", 5)]
        public bool CanDelete
        {
            get { return canDelete; }
            set { canDelete = value; OnPropertyChanged("CanDelete"); }
        }

        [ORMField]
        [WritableValue]
        private bool canOpen;
        [DataMember]
        [PropertyClassification(new[] { " Folder Permission Information" }, "Can Open", 1)]
        public bool CanOpen
        {
            get { return canOpen; }
            set { canOpen= value; OnPropertyChanged("CanDelete"); }
        }

        [ORMField]
        [WritableValue]
        private bool canUse;
        [DataMember]
        [PropertyClassification(new[] { " Folder Permission Information" }, "Can Use", 0)]
        public bool CanUse
        {
            get { return canUse; }
            set { canUse = value; OnPropertyChanged("CanDelete"); }
        }
        #endregion

        /// <summary>
        /// Each set flag runs a separate GetAllUsersWithAccess query for entityFolderID under a new
        /// SystemUserContext rather than the caller's userContext. With no flag set, users stays
        /// empty and an empty array is returned. An account matching several selected permissions
        /// is added once per query, and the grouping step keeps the first one seen. Example:
        /// canView and canEdit are set, account A has both permissions and B has only view. The
        /// list holds A, B, A and collapses to A, B.
        /// </summary>
        public override INotificationHandler[] GetNotificationHandlers(AbstractUserContext userContext, string entityID,
            string entityFolderID, NotificationMode[] notificationModes, Notification notification)
        {
            List<INotificationHandler> handlers = new List<INotificationHandler>();

            List<Account> users = new List<Account>();

            if (canView)
            {
                Account[] viewUsers = FolderService.Instance.GetAllUsersWithAccess(new SystemUserContext(), entityFolderID, FolderPermission.CanView);
                users.AddRange(viewUsers);
            }

            if (canAdd)
            {
                Account[] addUsers = FolderService.Instance.GetAllUsersWithAccess(new SystemUserContext(), entityFolderID, FolderPermission.CanAdd);
                users.AddRange(addUsers);
            }

            if (canEdit)
            {
                Account[] editUsers = FolderService.Instance.GetAllUsersWithAccess(new SystemUserContext(), entityFolderID, FolderPermission.CanEdit);
                users.AddRange(editUsers);
            }

            if (canDelete)
            {
                Account[] deleteUsers = FolderService.Instance.GetAllUsersWithAccess(new SystemUserContext(), entityFolderID, FolderPermission.CanDelete);
                users.AddRange(deleteUsers);
            }

            if (canOpen)
            {
                Account[] openUsers = FolderService.Instance.GetAllUsersWithAccess(new SystemUserContext(), entityFolderID, FolderPermission.CanOpen);
                users.AddRange(openUsers);
            }

            if (canUse)
            {
                Account[] useUsers = FolderService.Instance.GetAllUsersWithAccess(new SystemUserContext(), entityFolderID, FolderPermission.CanUse);
                users.AddRange(useUsers);
            }

            // Remove duplicates from the list
            users = users.GroupBy(u => u.AccountID).Select(g => g.First()).ToList();

            // Handlers are built per account and per mode, so two accounts with modes Sms and
            // Email yield four handlers. Modes other than Sms, Email and PopUp, Flow included, add
            // nothing in this loop.
            foreach (Account user in users)
            {
                foreach (NotificationMode notificationMode in notificationModes)
                {
                    if (notificationMode == NotificationMode.Sms)
                    {
                        handlers.Add(new SMSNotificationHandler(user));
                    }
                    else if (notificationMode == NotificationMode.Email)
                    {
                        // This email handler receives only the address, without the template and
                        // link name that NotifyToFolderShared sets on its email handler.
                        handlers.Add(new EmailNotificationHandler(user.EmailAddress));
                    }
                    else if (notificationMode == NotificationMode.PopUp)
                    {
                        handlers.Add(new PopUpNotificationHandler()
                                         {
                                            AccountId = user.AccountID
                                         });
                    }
                }
            }
            // Flow handlers are shared by all matched accounts rather than built per account. They
            // are skipped entirely when no account matched, even if Flow was requested.
            if (notificationModes.Contains(NotificationMode.Flow) && users.Count > 0)
            {
                // Keyed by AccountID, so each account reaches the flow once.
                Dictionary<string, Account> flowUsers = new Dictionary<string, Account>();

                foreach (Account user in users)
                {
                    if (!flowUsers.ContainsKey(user.AccountID))
                    {
                        flowUsers.Add(user.AccountID, user);
                    }
                }

                // Up to two flow handlers can be added: one for the flow set on this notification
                // and one for the sending flow of its notification type. When both IDs are
                // non-empty, both handlers are added, each with the same user and email arrays and
                // an empty group list.
                if (!string.IsNullOrEmpty(notification.FlowId))
                {
                    handlers.Add(new FlowNotificationHandler()
                    {
                        EmailAddresses = flowUsers.Values.Select((a) => a.EmailAddress).ToArray(),
                        Users = flowUsers.Values.ToArray(),
                        Groups = new Group[0],
                        FlowId = notification.FlowId
                    });
                }

                string flowId = NotificationType.GetSendingFlowId(notification.NotificationTypeID);
                if (!string.IsNullOrEmpty(flowId))
                {
                    handlers.Add(new FlowNotificationHandler()
                                     {
                                         EmailAddresses = flowUsers.Values.Select((a) => a.EmailAddress).ToArray(),
                                         Users = flowUsers.Values.ToArray(),
                                         Groups = new Group[0],
                                         FlowId = flowId
                                     });
                }
            }

            return handlers.ToArray();
        }

        /// <summary>
        /// Offers actions only for what the current account may do on the notification's folder.
        /// That account comes from UserContextHolder, not a parameter, and its effective permission
        /// is read under a system context. The mask tests require every bit of CanEdit or CanDelete
        /// to be present. For example, an effective permission of CanView|CanEdit passes the edit
        /// test and fails the delete test, giving one action.
        /// </summary>
        public override BaseActionType[] GetEditActions(Notification notification)
        {
            List<BaseActionType> actions = new List<BaseActionType>();
            string folderId = notification.EntityFolderID;

            //Get Account's permissions
            FolderPermission perm = FolderService.GetAccountEffectivePermissionInternal(new SystemUserContext(), folderId, UserContextHolder.GetCurrent().GetAccount().AccountID);
            //Check for Edit
            if (FolderPermission.CanEdit == (FolderPermission.CanEdit & perm))
                actions.Add(new EditObjectAction(typeof(NotifyToFolderPermission), "Edit", "Edits a notification to folder permission", "Notify To Folder Permission", "Edit NotifyToFolderPermission", this, (a, b) => { }, (context, obj) => EditNotifyToFolderPermission(context, obj, notification))
                {
                    // SAVE labels the confirming action and CancelActionName is left null. The
                    // edited object is passed to EditNotifyToFolderPermission together with the
                    // notification captured when this action was built.
                    OkActionName = "SAVE",
                    CancelActionName = null

                });
            //Check for Delete
            if (FolderPermission.CanDelete == (FolderPermission.CanDelete & perm))
            {
                // The callback removes the entry whose NotifyToID matches this instance from the
                // notification captured here.
                actions.Add(new OkCancelAction("Delete", "Deletes a notification to folder permission", "Notify To Folder Permission", (context, id) => DeleteNotifyToFolderPermission(context, id, notification), "Delete Notify To Folder Permission", "Delete Notify To Folder Permission"));
            }
            return actions.ToArray();
        }
        /// <summary>
        /// Works on a copy of the notification's list: the matching entry is taken out, its stored
        /// row is deleted, and then the notification is saved with the shortened list.
        /// </summary>
        private void DeleteNotifyToFolderPermission(AbstractUserContext usercontext, string entityid, Notification notification)
        {
            ORM<NotifyToFolderPermission> orm = new ORM<NotifyToFolderPermission>();

            List<NotifyTo> notifyToList = new List<NotifyTo>(notification.NotifyToList);
            // ORM Delete does not remove the object from the notification.
            foreach (NotifyTo notifyTo in notifyToList)
            {
                if (notifyTo.NotifyToID == NotifyToID)
                {
                    // Breaking right after Remove is needed, because continuing the foreach over a
                    // list that was just changed would throw InvalidOperationException. Only the
                    // first entry with this NotifyToID is removed.
                    notifyToList.Remove(notifyTo);
                    break;
                }
            }

            // The stored row is deleted before the notification is saved with a list that no
            // longer contains the entry.
            orm.Delete(NotifyToID);
            notification.NotifyToList = notifyToList.ToArray();
            NotificationService.Instance.AddNotification(usercontext, notification);
        }

        /// <summary>
        /// The add action is offered only when the user holds CanAdd on the folder and the
        /// notification has no NotifyToFolderPermission yet; a null NotifyToList counts as none.
        /// The action edits a fresh instance whose six flags all start false, which is the state
        /// GetValidationIssues reports as fatal.
        /// </summary>
        public override BaseActionType[] GetCreateActions(AbstractUserContext userContext, Notification notification)
        {
            List<BaseActionType> actions = new List<BaseActionType>();

            List<NotifyToFolderPermission> notifyToFolderPermission = new List<NotifyToFolderPermission>();
            if (notification.NotifyToList != null)
            {
                notifyToFolderPermission.AddRange(notification.NotifyToList.OfType<NotifyToFolderPermission>());
            }

            if (FolderPermissionHelper.VerifyAccountPermission(notification.EntityFolderID,
                userContext.GetAccount(), FolderPermission.CanAdd) && notifyToFolderPermission.Count == 0)
                actions.Add(new EditObjectAction(typeof(NotifyToFolderPermission), "Add Notification to Folder Permissions", "Adds a notification to folder permissions", "Add NotifyToFolderPermission", new NotifyToFolderPermission(), (a, b) => { }, (context, obj) => AddNotifyToFolderPermission(context, obj, notification))
                {
                    OkActionName = "SAVE",
                    CancelActionName = null

                });

            return actions.ToArray();
        }
        /// <summary>
        /// The cast throws InvalidCastException if the edited object is not a
        /// NotifyToFolderPermission. Because the edited entry is appended after the old one is
        /// removed, it moves to the end. For example, editing P in [X, P, Y] gives [X, Y, P']. If
        /// nothing matches, or the list was null, the edited object is simply added.
        /// </summary>
        private void EditNotifyToFolderPermission(AbstractUserContext userContext, object notifyToFolderPermData, Notification notification)
        {
            NotifyToFolderPermission notifyToFolderPerm = (NotifyToFolderPermission)notifyToFolderPermData;

            List<NotifyTo> notifyToList = new List<NotifyTo>();
            if (notification.NotifyToList != null)
            {
                notifyToList.AddRange(notification.NotifyToList);

                // ORM Save does not update existing NotifyTo in the notification object,
                // remove the NotifyTo first and then add it.
                foreach (NotifyTo notifyTo in notifyToList)
                {
                    if (notifyTo.NotifyToID == notifyToFolderPerm.NotifyToID)
                    {
                        // As in the delete path, stopping right after Remove keeps the foreach
                        // from continuing over a modified list.
                        notifyToList.Remove(notifyTo);
                        break;
                    }
                }
            }

            notifyToList.Add(notifyToFolderPerm);
            notification.NotifyToList = notifyToList.ToArray();
            NotificationService.Instance.AddNotification(userContext, notification);
        }

        /// <summary>
        /// The new rule is appended only if no rule of this type exists yet. When one already
        /// exists, the incoming object is dropped, but the notification is still saved with a list
        /// holding the same entries.
        /// </summary>
        private void AddNotifyToFolderPermission(AbstractUserContext userContext, object notifyToFolderPermData,
            Notification notification)
        {
            NotifyToFolderPermission notifyToFolderPerm = (NotifyToFolderPermission)notifyToFolderPermData;

            List<NotifyTo> notifyToList = new List<NotifyTo>();
            bool exist = false;
            if (notification.NotifyToList != null)
            {
                notifyToList.AddRange(notification.NotifyToList);
                foreach(NotifyTo notTo in notification.NotifyToList)
                {
                    if (notTo is NotifyToFolderPermission)
                    {
                        exist = true;
                        break;
                    }
                }
            }

            if (!exist)
            {
                notifyToList.Add(notifyToFolderPerm);
            }
            notification.NotifyToList = notifyToList.ToArray();
            NotificationService.Instance.AddNotification(userContext, notification);
        }

        /// <summary>
        /// This fixed text serves as the display name for every instance, whichever flags are set.
        /// </summary>
        public override string ToString()
        {
            return "Notify To Folder Permission";
        }

        #region IValidationSource Members
        /// <summary>
        /// Returns one fatal issue, attached to the CanDelete member, when all six flags are false.
        /// If any single flag is set, the array is empty.
        /// </summary>
        public ValidationIssue[] GetValidationIssues()
        {
            List<ValidationIssue> issues = new List<ValidationIssue>();
            if (!CanAdd && !CanDelete && !CanEdit && !CanView && !CanOpen && !CanUse)
            {
                issues.Add(new ValidationIssue(this, "Select any Folder Permission", null, BreakLevel.Fatal, "CanDelete"));
            }
            return issues.ToArray();
        }
        #endregion

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The null check covers the case where nothing has subscribed to PropertyChanged.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
    }
}
