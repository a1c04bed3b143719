/*
 * Notifies the accounts that hold one assignment role in the entity folder.
 * GetNotificationHandlers gets those accounts from AssignmentService, drops addresses on the
 * DoNotNotify list and accounts without CanEdit on the folder, then builds per-mode handlers and
 * up to two flow handlers. Create and delete actions are offered only to users with
 * CanAdministrate on the notification's folder. Both rewrite NotifyToList and save through
 * NotificationService.AddNotification.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.Assignments;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.Utilities.validation.Rules;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using TorveNor.Utilities.validation;
using TorveNor.Annotations;

namespace TorveNor.ServiceLayer.Services.Notifications
{
	[DataContract]
	[Writable]
	[Exportable]
	public class NotifyToAssignmentRole : NotifyTo, INotifyPropertyChanged
	{
		/// <summary>
		/// Persisted ID of the assignment role type chosen in the picker; it is passed as the role
		/// to the account lookup.
		/// </summary>
		[WritableValue]
		[ORMField]
		string assignmentRoleId;

		[PropertyClassification("Setup")]
		[NullRule]
		[EntityPickerEditor(new Type[]{typeof(AssignmentRoleType)}, "ASSIGNMENT ROLE TYPES FOLDER", "Pick Assignment Role", true, false, true)]
		public string AssignmentRoleId { 
			get { 
				return assignmentRoleId; 
			} 
			set { 
				this.assignmentRoleId = value; 
			} 
		}

		/// <summary>
		/// The permission needed here is CanEdit, and it is checked only when a folder ID is given.
		/// Email handlers are created without an email template ID.
		/// </summary>
		public override INotificationHandler[] GetNotificationHandlers(AbstractUserContext userContext, string entityID, string entityFolderID, NotificationMode[] notificationModes, Notification notification)
		{
			List<INotificationHandler> handlers = new List<INotificationHandler>();
			Account[] usersAssigned = AssignmentService.Instance.GetAccountsForAssignmentRoleForFolder(userContext, entityFolderID, assignmentRoleId);
			Dictionary<string, Account> addedAccounts = new Dictionary<string, Account>();
			foreach (Account account in usersAssigned)
            {
                if (!notification.DoNotNotify.Contains(account.EmailAddress))
                {
                    if (string.IsNullOrEmpty(entityFolderID) || FolderPermissionHelper.VerifyAccountPermission(entityFolderID, account, FolderPermission.CanEdit))
					{
						// Recipients are collected by AccountID so the flow handlers below can
						// address them all at once.
						addedAccounts.Add(account.AccountID, account);
						foreach (NotificationMode mode in notificationModes)
						{
							if (mode == NotificationMode.Email)
							{
								handlers.Add(new EmailNotificationHandler(account.EmailAddress));
							}
							else if(mode == NotificationMode.PopUp)
							{
								handlers.Add(new PopUpNotificationHandler() { AccountId = account.AccountID });
							}
                            else if (mode == NotificationMode.Sms)
                            {
                                handlers.Add(new SMSNotificationHandler(account));
                            }
						}
					}
                }
            }
			// As with the per-account modes, Flow yields one handler for the notification's FlowId
			// and one for the notification type's sending flow, each added only when its ID is
			// non-empty.
			if (notificationModes.Contains(NotificationMode.Flow) && addedAccounts.Count > 0)
			{
				if (!String.IsNullOrEmpty(notification.FlowId))
				{
					handlers.Add(new FlowNotificationHandler()
					{
						EmailAddresses = addedAccounts.Values.Select(a => a.EmailAddress).ToArray(),
						Users = addedAccounts.Values.ToArray(),
						Groups = new Group[] { },
						FlowId = notification.FlowId
					});
				}

				string notificationTypeFlowId = NotificationType.GetSendingFlowId(notification.NotificationTypeID);
				if (!String.IsNullOrEmpty(notificationTypeFlowId))
				{
					handlers.Add(new FlowNotificationHandler()
					{
						EmailAddresses = addedAccounts.Values.Select(a => a.EmailAddress).ToArray(),
						Users = addedAccounts.Values.ToArray(),
						Groups = new Group[] { },
						FlowId = notificationTypeFlowId
					});
				}
			}
            return handlers.ToArray();
        }

        

		public override BaseActionType[] GetEditActions(Notification notification)
		{
			List<BaseActionType> actions = new List<BaseActionType>();
			if (CanAdministrate(notification))
			{
				actions.Add(new OkCancelAction(
						"Delete",
						"Deletes this notify to group",
						"[Notify To Assignment Role]",
						(context, id) =>
						{
							DeleteNotifyToGroup(context, id, notification);
						},
						"Delete Notify To Assignment Role",
						"Delete Notify To Assignment Role"));
			}
			return actions.ToArray();
		}

		/// <summary>
		/// Checks CanAdministrate for the current user on the notification's folder. A null or
		/// empty folder ID returns false, so notifications without a folder get no create or delete
		/// actions.
		/// </summary>
		private static bool CanAdministrate(Notification notification)
		{
			// we failed to find a good way to get the user's effective permission for not existing resources (Assignment)
			// so we try to evaluate the folder permission
			string folderId = notification.EntityFolderID;
			if (!String.IsNullOrEmpty(folderId) && FolderPermissionHelper.VerifyAccountPermission(folderId, UserContextHolder.GetCurrent().GetAccount(), FolderPermission.CanAdministrate))
			{
				return true;
			}
			return false;
		}

		public override BaseActionType[] GetCreateActions(AbstractUserContext userContext, Notification notification)
		{
			List<BaseActionType> actions = new List<BaseActionType>();
			if (CanAdministrate(notification))
			{
				// The user picks a role type from the role types folder, and the callback receives
				// the selected ID as roleId.
				actions.Add(new SelectEntityAction("Add Notification to Assignment Role",
					"",
					null,
					new string[] { typeof(AssignmentRoleType).FullName },
					"ASSIGNMENT ROLE TYPES FOLDER",
					(context, id, roleId) =>
					{
						AddNotifyToGroup(context, id, roleId, notification);
					}));
			}
			return actions.ToArray();
		}

		/// <summary>
		/// Appends a new role entry with the chosen ID to a copy of the existing list and saves the
		/// whole notification. No existing entry is checked for the same role.
		/// </summary>
		private void AddNotifyToGroup(AbstractUserContext userContext, string entityId, string roleId, Notification notification)
		{
            List<NotifyTo> newNotifyToList = new List<NotifyTo>();
            HashSet<string> accountsAlreadyAddedAsGroup = new HashSet<string>();
            if (notification.NotifyToList != null)
			{
				newNotifyToList.AddRange(notification.NotifyToList);
				foreach (NotifyTo groupTo in notification.NotifyToList)
				{
					if (groupTo is NotifyToGroup)
					{
                        NotifyToGroup notifyToGroup = (NotifyToGroup)groupTo;
                        accountsAlreadyAddedAsGroup.Add(notifyToGroup.GroupID);
					}
				}
			}

            NotifyToAssignmentRole newRole = new NotifyToAssignmentRole();
			newRole.assignmentRoleId = roleId;

			newNotifyToList.Add(newRole);
			notification.NotifyToList = newNotifyToList.ToArray();

			NotificationService.Instance.AddNotification(userContext, notification);
		}

		/// <summary>
		/// Removes the entry whose NotifyToID matches this instance, deletes that row through the
		/// ORM, then saves the notification. The entityID argument is not used.
		/// </summary>
		private void DeleteNotifyToGroup(AbstractUserContext userContext, string entityID, Notification notification)
		{
			ORM<NotifyToAssignmentRole> orm = new ORM<NotifyToAssignmentRole>();

			List<NotifyTo>  newNotifyToList = new List<NotifyTo>(notification.NotifyToList);
			foreach (NotifyTo notifyTo in newNotifyToList)
			{
				if (notifyTo.NotifyToID == this.NotifyToID)
				{
					newNotifyToList.Remove(notifyTo);
					break;
				}
			}
			orm.Delete(this.NotifyToID);
			notification.NotifyToList = newNotifyToList.ToArray();
			NotificationService.Instance.AddNotification(userContext, notification);
		}

		public override string ToString()
		{
			return "Notify To Assignment Role";
		}

		public event PropertyChangedEventHandler PropertyChanged;

		[NotifyPropertyChangedInvocator]
		protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
		{
			PropertyChangedEventHandler handler = PropertyChanged;
			handler?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}
	}
}
