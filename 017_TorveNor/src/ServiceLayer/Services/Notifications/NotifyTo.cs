/*
 * Models who receives a notification. NotifyTo is the abstract persisted and serializable base,
 * keyed by NotifyToID; its subclasses turn a notification and a set of delivery modes into
 * handlers and supply the actions that add or edit recipients. The KnownType list lets the data
 * contract serializer handle the listed subclasses. NotifyToAccount targets a single account: it
 * builds email, pop-up, SMS and flow handlers for that account. Its actions change the
 * notification's NotifyToList and then save the whole notification through
 * NotificationService.AddNotification.
 */
using TorveNor.ServiceLayer.Services.Folder;
using System.Runtime.Serialization;
using System.Collections.Generic;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Actions;
using System.Web;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Design.Properties;
using System.Linq;
using TorveNor.Utilities;

namespace TorveNor.ServiceLayer.Services.Notifications
{
    [ORMEntity]
    [DataContract]
    [Writable]
    [KnownType(typeof(NotifyToAssignmentRole))]
    [KnownType(typeof(NotifyToAccount))]
    [KnownType(typeof(NotifyToAssigned))]
    [KnownType(typeof(NotifyToGroup))]
    [KnownType(typeof(NotifyToCommentor))]
    [KnownType(typeof(NotifyToFolderPermission))]
    [KnownType(typeof(NotifyToCreatedBy))]
    [KnownType(typeof(NotifyToOwner))]
    [ServiceLayer.Utilities.Exportable]
    public abstract class NotifyTo : BaseORMEntity
    {
        [DataMember]
        [PropertyHidden(false)]
        public string NotifyToID
        {
            get { return notifyToID; }
            set { notifyToID = value; }
        }

        /// <summary>
        /// Primary key of the persisted row; DeleteNotifyToAccount matches list entries against
        /// this value and deletes by it.
        /// </summary>
        [ORMPrimaryKeyField]
        [WritableValue]
        string notifyToID;

        //map the data to notification modes
        public abstract INotificationHandler[] GetNotificationHandlers(AbstractUserContext userContext, string entityID, string entityFolderID, NotificationMode[] notificationModes, Notification notification);

        public abstract TorveNor.ServiceLayer.Actions.BaseActionType[] GetCreateActions(AbstractUserContext userContext, Notification notification);
        public abstract BaseActionType[] GetEditActions(Notification notification);
    }

    [DataContract]
    [Writable]
    [ValidationRules]
    [TorveNor.ServiceLayer.Utilities.Exportable]
    public class NotifyToAccount : NotifyTo
    {
        /// <summary>
        /// Identifier of the target account, persisted and edited through AccountID.
        /// </summary>
        [ORMField]
        [WritableValue]
        string accountID;

        public NotifyToAccount()
        {

        }

        /// <summary>
        /// AddNotifyToAccount uses this to create one recipient for each newly selected account.
        /// </summary>
        public NotifyToAccount(string accountID)
        {
            this.accountID = accountID;
        }

        [PropertyClassification(new string[] { "Account Information" }, "Account Name", 0)]
        [DataMember]
        [SelectAccountEditor]
        [RequiredProperty("Please select a account")]
        public string AccountID
        {
            get
            {
                return accountID;
            }
            set
            {
                accountID = value;
            }
        }

        [PropertyHidden(false)]
        public string AccountName
        {
            // Looks the account up with a system context on every read and shows its email
            // address, or "Not Found" when no account matches.
            get
            {
                Account account = AccountService.Instance.GetByID(new SystemUserContext(), accountID);

                if (account != null)
                    return account.EmailAddress;
                return "Not Found";
            }
        }

        /// <summary>
        /// Builds the handlers for one account across the requested modes. The account is looked up
        /// on the first of the four known modes, and a failed lookup is retried on later modes;
        /// without an account no handler is made. The account is skipped when its email address is
        /// in the notification's do-not-notify list, or when a folder is given and the account
        /// lacks use permission on it. Flow mode can add two handlers: one for the notification's
        /// own flow and one for the sending flow of its notification type.
        /// </summary>
        public override INotificationHandler[] GetNotificationHandlers(AbstractUserContext userContext, string entityID, string entityFolderID, NotificationMode[] notificationModes, Notification notification)
        {
            List<INotificationHandler> handlers = new List<INotificationHandler>();
            Account account = null;
            foreach (NotificationMode mode in notificationModes)
            {
                if (account == null)
                {
                    if (mode == NotificationMode.Email || mode == NotificationMode.PopUp || mode == NotificationMode.Sms || mode == NotificationMode.Flow)
                    {
                        account = AccountService.Instance.GetByID(new SystemUserContext(), accountID);
                    }
                }
                if (account != null)
                {
                    if (notification.DoNotNotify == null || notification.DoNotNotify.Contains(account.EmailAddress) == false)
                    {
                        // An empty entity folder ID skips the permission check, so handlers are
                        // made without it.
                        if (string.IsNullOrEmpty(entityFolderID) || FolderPermissionHelper.VerifyAccountPermission(entityFolderID, account, FolderPermission.CanUse))
                        {
                            if (mode == NotificationMode.Email)
                            {
                                handlers.Add(new EmailNotificationHandler(account != null ? account.EmailAddress : null));
                            }
                            else if (mode == NotificationMode.PopUp)
                            {
                                handlers.Add(new PopUpNotificationHandler()
                                {
                                    AccountId = account != null ? account.AccountID : null,
                                });
                            }
                            else if (mode == NotificationMode.Sms)
                            {
                                handlers.Add(new SMSNotificationHandler(account));
                            }
                            else if (mode == NotificationMode.Flow)
                            {
                                if (!string.IsNullOrEmpty(notification.FlowId))
                                {
                                    handlers.Add(new FlowNotificationHandler()
                                    {
                                        EmailAddresses = new string[] { account.EmailAddress },
                                        Users = new Account[] { account },
                                        Groups = new Group[] { },
                                        FlowId = notification.FlowId
                                    });
                                }
                                // Checked whether or not the notification has its own flow; if
                                // neither flow is set, flow mode adds no handler.
                                var contextFlowId = NotificationType.GetSendingFlowId(notification.NotificationTypeID);
                                if (!string.IsNullOrEmpty(contextFlowId))
                                {
                                    handlers.Add(new FlowNotificationHandler()
                                    {
                                        EmailAddresses = new string[] { account.EmailAddress },
                                        Users = new Account[] { account },
                                        Groups = new Group[] { },
                                        FlowId = contextFlowId
                                    });
                                }
                            }
                        }
                    }
                }
            }

            return handlers.ToArray();
        }

        public override BaseActionType[] GetCreateActions(AbstractUserContext userContext, Notification notification)
        {
            List<BaseActionType> actions = new List<BaseActionType>();

            // Collects the account IDs already on the notification, so the current user isn't
            // offered to add themself twice.
            var accountsAdded = new List<string>();

            if (notification.NotifyToList != null)
            {
                foreach (NotifyTo notifyTo in notification.NotifyToList)
                {
                    if (notifyTo is NotifyToAccount)
                    {
                        NotifyToAccount account = (NotifyToAccount)notifyTo;
                        accountsAdded.Add(account.AccountID);
                    }
                }
            }
            string entityFolderID = notification.EntityFolderID;
            // Returns no actions unless the notification has an entity folder and the current
            // account may add to it.
            if (!string.IsNullOrEmpty(entityFolderID) && FolderPermissionHelper.VerifyAccountPermission(entityFolderID, userContext.GetAccount(), FolderPermission.CanAdd))
            {
                if (accountsAdded.Contains(userContext.GetAccount().AccountID) == false)
                {
                    //Only add 'Add notification to me' if the user hasn't already added himself as a NotifyTo account.
                    actions.Add(new OkCancelAction("Add Notification To Me", "Adds a notification to account", new InvokeServiceMethod(delegate (AbstractUserContext context, string id)
                    {

                        // The delegate captures notification, and AddNotifyToMe works on that
                        // captured instance.
                        AddNotifyToMe(context, id, notification);
                    }), "Add Notification To Me", "Add Notification to Me"));
                }
                // Selecting accounts is offered whoever is already listed; AddNotifyToAccount
                // filters out accounts already present.
                actions.Add(new SelectAccountsAction("Add Notification to Account", "Adds a notification to account", null, new InvokeServiceParamMethod<Account[]>(delegate (AbstractUserContext context, string id, Account[] accounts)
                {
                    AddNotifyToAccount(context, id, accounts, notification);
                })));
            }
            return actions.ToArray();
        }

        public override BaseActionType[] GetEditActions(Notification notification)
        {
            List<BaseActionType> actions = new List<BaseActionType>();
            string entityFolderID = notification.EntityFolderID;
            // Permission is checked for the current account from UserContextHolder; delete is
            // offered only with delete permission on the entity folder.
            Account currentAccount = UserContextHolder.GetCurrent().GetAccount();
            if (FolderPermissionHelper.VerifyAccountPermission(entityFolderID, currentAccount, FolderPermission.CanDelete))
            {
                actions.Add(new OkCancelAction("Delete", "Deletes this notify to account", "[Notify To Account]" + this.AccountName, new InvokeServiceMethod(delegate (AbstractUserContext context, string id)
                {
                    DeleteNotifyToAccount(context, id, notification);
                }), "Delete Notify To Account", "Delete Notify To Account: " + this.AccountName));
            }
            return actions.ToArray();
        }

        void AddNotifyToMe(AbstractUserContext userContext, string notificationID, Notification notification)
        {
            List<NotifyTo> tos = new List<NotifyTo>(notification.NotifyToList ?? new NotifyTo[0]);
            // Reuses this instance as the new recipient: it is pointed at the calling account and
            // appended to a copy of the list, which then replaces the notification's list before
            // the notification is saved.
            this.AccountID = userContext.GetAccount().AccountID;
            tos.Add(this);
            notification.NotifyToList = tos.ToArray();
            NotificationService.Instance.AddNotification(userContext, notification);
        }

        void AddNotifyToAccount(AbstractUserContext userContext, string entityID, Account[] accounts, Notification notification)
        {
            HashSet<string> accountIds;
            var notifyTos = GetNotifyTos(out accountIds, notification);

            foreach (Account account in accounts)
            {
                // Accounts already on the notification are skipped; each of the others gets a new
                // NotifyToAccount.
                if (accountIds.Contains(account.AccountID) == false)
                {
                    notifyTos.Add(new NotifyToAccount(account.AccountID));
                }
            }
            notification.NotifyToList = notifyTos.ToArray();
            NotificationService.Instance.AddNotification(userContext, notification);
        }

        /// <summary>
        /// Returns a copy of the notification's recipients, empty when there are none, and through
        /// accountIds the IDs of those that are account recipients.
        /// </summary>
        private List<NotifyTo> GetNotifyTos(out HashSet<string> accountIds, Notification notification)
        {
            var result = new List<NotifyTo>();
            accountIds = new HashSet<string>();

            if (notification.NotifyToList != null)
            {
                result.AddRange(notification.NotifyToList);
                foreach (NotifyTo notifyTo in notification.NotifyToList)
                {
                    if (notifyTo is NotifyToAccount)
                    {
                        NotifyToAccount account = (NotifyToAccount)notifyTo;
                        accountIds.Add(account.AccountID);
                    }
                }
            }
            return result;
        }

        void DeleteNotifyToAccount(AbstractUserContext userContext, string entityID, Notification notification)
        {
            ORM<NotifyToAccount> mapper = new ORM<NotifyToAccount>();
            // Copies the list so an entry can be removed before the array is replaced.
            List<NotifyTo> notifyTo = new List<NotifyTo>(notification.NotifyToList);
            // Only the first entry with this NotifyToID is removed; the break also ends the loop
            // before the changed list is enumerated again, which would throw.
            foreach (NotifyTo to in notifyTo)
            {
                if (to.NotifyToID == this.NotifyToID)
                {
                    notifyTo.Remove(to);
                    break;
                }
            }
            // Deletes the persisted row by ID, then stores the shortened list on the notification
            // and saves the notification.
            mapper.Delete(this.NotifyToID);
            notification.NotifyToList = notifyTo.ToArray();
            NotificationService.Instance.AddNotification(userContext, notification);
        }

        public override string ToString()
        {
            // Returns a fixed label rather than the account's details.
            return "NotifyToAccount";
        }
    }
}
