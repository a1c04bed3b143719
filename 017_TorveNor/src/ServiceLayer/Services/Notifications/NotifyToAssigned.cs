/*
 * Picks a notification's recipients by the state of their assignments. The three flags choose
 * which states count ("Current", "Pending State Change", "Completed"), and GetNotificationHandlers
 * turns the accounts on matching assignments into email, pop-up, SMS and flow handlers. If the
 * entity ID resolves to an assignment, only that one is used; otherwise every assignment of the
 * entity folder is examined. The action builders offer create, edit and delete operations gated on
 * folder permissions, and each writes the notification's NotifyToList back through
 * NotificationService.AddNotification. GetValidationIssues requires at least one flag to be set.
 */
#region Using Directives

using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.Assignments;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.Utilities.validation;
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

#endregion

namespace TorveNor.ServiceLayer.Services.Notifications
{
	[DataContract]
	[Writable]
	[Exportable]
	public class NotifyToAssigned : NotifyTo, IValidationSource,INotifyPropertyChanged
	{
		private static Log log = new Log("Notification");

		/// <summary>
		/// Persisted flag that selects assignments whose State is exactly "Current"; the next two
		/// flags do the same for the other two states.
		/// </summary>
		[ORMField]
		[WritableValue]
		bool currentlyAssigned = false;

		[ORMField]
		[WritableValue]
		bool pendingAssigned = false;

		[ORMField]
		[WritableValue]
		bool completedAssigned = false;

		[DataMember]
		[PropertyClassification(new string[] { " Assigned To Information" }, "Currently Assigned", 0)]
		public bool CurrentlyAssigned
		{
			get
			{
				return currentlyAssigned;
			}
			set
			{
				currentlyAssigned = value;
				OnPropertyChanged("CompletedAssigned");
			}
		}

		[DataMember]
		[PropertyClassification(new string[] { " Assigned To Information" }, "Pending Assigned", 1)]
		public bool PendingAssigned
		{
			get
			{
				return pendingAssigned;
			}
			set
			{
				pendingAssigned = value;
				OnPropertyChanged("CompletedAssigned");
			}
		}

		[DataMember]
		[PropertyClassification(new string[] { " Assigned To Information" }, "Completed Assigned", 2)]
		public bool CompletedAssigned
		{
			get
			{
				return completedAssigned;
			}
			set
			{
				completedAssigned = value;
				OnPropertyChanged("CompletedAssigned");
			}
		}

		/// <summary>
		/// Filters assignments by the state flags, then drops accounts on the DoNotNotify list and,
		/// when a folder ID is given, accounts without CanUse on that folder. Accounts are
		/// de-duplicated by AccountID. If nothing resolves, the result is an empty array, not null.
		/// </summary>
		public override INotificationHandler[] GetNotificationHandlers(AbstractUserContext userContext, string entityID, string entityFolderID, NotificationMode[] notificationModes, Notification notification)
		{
            Assignment[] assignmentsForFolder = null;
            // A resolvable entity ID takes precedence over the folder; if GetByID returns null,
            // the lookup falls back to the folder below.
            if (!string.IsNullOrEmpty(entityID))
            {
                Assignment assignment = AssignmentService.Instance.GetByID(userContext, entityID);
                if (assignment != null)
                {
                    assignmentsForFolder = new Assignment[] { assignment };
                }
            }
            if (assignmentsForFolder == null)
            {
                // With neither a resolvable entity nor a folder ID, this stays null and no
                // handlers are built.
                assignmentsForFolder = entityFolderID == null ? null : AssignmentService.Instance.GetAssignmentsForFolder(userContext, entityFolderID);
            }
            List<INotificationHandler> handlers = new List<INotificationHandler>();
			if (assignmentsForFolder != null)
			{
				Dictionary<string, Account> accountsList = new Dictionary<string, Account>();

				foreach (Assignment assignment in assignmentsForFolder)
				{
					// States are compared as exact strings. For example, with only pendingAssigned
					// true, an assignment in state "Current" is skipped and its accounts are never
					// looked up.
					if ((currentlyAssigned && assignment.State == "Current") || ((pendingAssigned && assignment.State == "Pending State Change")) || (completedAssigned && assignment.State == "Completed"))
					{
                        Account[] assignedAccounts = AssignmentService.Instance.GetAccountsWithAssignment(userContext, assignment.AssignmentId);
                        
                        if (assignedAccounts != null)
						{
							foreach (Account account in assignedAccounts)
							{
								// The DoNotNotify check comes before the permission check, so an
								// excluded address is logged only at info level and never reaches
								// the permission warning.
								if (notification.DoNotNotify.Contains(account.EmailAddress))
								{
									log.Info("Nofification - Do Not Notify " + account.EmailAddress);
								}
								else if (!String.IsNullOrEmpty(entityFolderID) && !FolderPermissionHelper.VerifyAccountPermission(entityFolderID, account, FolderPermission.CanUse))
								{
									log.Warn("Notification for Assignment '{0}' not sent to '{1}' as the User has No Permissions to the Parent Folder", assignment.EntityName, account.EmailAddress);
								}
								else
								{
									// An account reached through several matching assignments is
									// stored once here for the flow handlers, and its per-mode
									// handlers below are added only the first time it is reached.
									if (accountsList.ContainsKey(account.AccountID))
									{
										continue;
									}
									accountsList.Add(account.AccountID, account);

									// Each listed mode adds one handler per account, and other
									// modes add nothing here. For example, modes {Email, Sms} with
									// two accounts give four handlers. Flow is handled once after
									// the loop.
									foreach (NotificationMode mode in notificationModes)
									{
										if (mode == NotificationMode.Email)
										{
											handlers.Add(new EmailNotificationHandler(account.EmailAddress) { EmailTemplateId = notification.EmailTemplateId });
										}
										else if (mode == NotificationMode.PopUp)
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
					}
				}
				// Flow handlers cover all collected accounts in one handler. Up to two are added,
				// one for the notification's own FlowId and one for the notification type's
				// sending flow, and both are added when both IDs are set. Groups is always empty.
				if (notificationModes.Contains(NotificationMode.Flow) && accountsList.Count > 0)
				{
					if (!String.IsNullOrEmpty(notification.FlowId))
					{
						handlers.Add(new FlowNotificationHandler()
						{
							EmailAddresses = accountsList.Values.Select(a => a.EmailAddress).ToArray(),
							Users = accountsList.Values.ToArray(),
							Groups = new Group[] { },
							FlowId = notification.FlowId
						});
					}

					string notificationTypeFlowId = NotificationType.GetSendingFlowId(notification.NotificationTypeID);
					if (!String.IsNullOrEmpty(notificationTypeFlowId))
					{
						handlers.Add(new FlowNotificationHandler()
						{
							EmailAddresses = accountsList.Values.Select(a => a.EmailAddress).ToArray(),
							Users = accountsList.Values.ToArray(),
							Groups = new Group[] { },
							FlowId = notificationTypeFlowId
						});
					}
				}
			}
			// string.Join formats each handler with its ToString.
			log.Info("Notficiation - Handlers Added " + string.Join(",",handlers));
			return handlers.ToArray();
		}

		/// <summary>
		/// The folder permission is read under a system context for the current account. CanEdit
		/// and CanDelete are tested as independent bit flags, so zero, one or two actions result.
		/// </summary>
		public override BaseActionType[] GetEditActions(Notification notification)
		{
			List<BaseActionType> actions = new List<BaseActionType>();
			// we failed to find a good way to get the user's effective permission for not existing resources (Assignment)
			// so we try to evaluate the folder permission
			string folderId = notification.EntityFolderID;
			FolderPermission folderPermission = FolderService.GetAccountEffectivePermissionInternal(new SystemUserContext(), folderId, UserContextHolder.GetCurrent().GetAccount().AccountID);
			if ((folderPermission & Services.Folder.FolderPermission.CanEdit) == Services.Folder.FolderPermission.CanEdit)
			{
				// The edit form works on this instance; saving replaces the list entry that has
				// the same NotifyToID.
				actions.Add(new EditObjectAction(typeof(NotifyToAssigned),
					"Edit",
					"Edits a notification to assigned",
					"Notify To Assigned",
					"Edit NotifyToAssigned",
					this,
					(context, obj) => { },
					(context, obj) => {
						EditNotifyToAssigned(context, obj, notification);
					})
				{ OkActionName = "SAVE", CancelActionName = null });
			}
			if ((folderPermission & Services.Folder.FolderPermission.CanDelete) == Services.Folder.FolderPermission.CanDelete)
			{
				actions.Add(new OkCancelAction(
						"Delete",
						"Deletes a notification to assigned",
						"Notify To Assigned",
						(context, id) =>
						{
							DeleteNotifyToAssigned(context, id, notification);
						},
						"Delete Notify To Assigned",
						"Delete Notify To Assigned"));
			}
			return actions.ToArray();

		}

		/// <summary>
		/// Offered only when the user has CanAdd on the folder and the notification has no
		/// NotifyToAssigned yet, so a notification gets at most one through this path. The new
		/// object starts with all three flags false.
		/// </summary>
		public override BaseActionType[] GetCreateActions(AbstractUserContext userContext, Notification notification)
		{
			List<BaseActionType> actions = new List<BaseActionType>();
			List<NotifyToAssigned> notifyToAssignedList = new List<NotifyToAssigned>();
			if (notification.NotifyToList != null)
				notifyToAssignedList.AddRange(notification.NotifyToList.OfType<NotifyToAssigned>());

            if (FolderPermissionHelper.VerifyAccountPermission(notification.EntityFolderID, userContext.GetAccount(), FolderPermission.CanAdd)
				&& notifyToAssignedList.Count == 0)
			{
                actions.Add(new EditObjectAction(typeof(NotifyToAssigned),
					"Add Notification to Assigned",
					"Adds a notification to assigned to",
					"Add NotifyToAssigned",
					new NotifyToAssigned(),
					(context, obj) => { },
					(context, obj) => {
						AddNotifyToAssigned(context, obj, notification);
					})
				{ OkActionName = "SAVE", CancelActionName = null });
			}

			return actions.ToArray();

		}

		/// <summary>
		/// Rebuilds the list with the edited object in place of the entry that has the same
		/// NotifyToID (the edited object goes at the end), or simply appends it if no entry
		/// matches. The whole notification is then saved.
		/// </summary>
		private void EditNotifyToAssigned(AbstractUserContext context, object notifyToAssignedData, Notification notification)
		{
			NotifyToAssigned notifyToAssigned = (NotifyToAssigned)notifyToAssignedData;
			List<NotifyTo> newNotifyToList = new List<NotifyTo>();

			if (notification.NotifyToList != null)
			{
				newNotifyToList.AddRange(notification.NotifyToList);

				foreach (NotifyTo notifyTo in newNotifyToList)
				{
					if (notifyTo.NotifyToID == notifyToAssigned.NotifyToID)
					{
						newNotifyToList.Remove(notifyTo);
						// Leaving the loop right after Remove keeps the foreach from continuing
						// over a list it has just changed.
						break;
					}
				}
			}

			newNotifyToList.Add(notifyToAssigned);
			notification.NotifyToList = newNotifyToList.ToArray();

			NotificationService.Instance.AddNotification(context, notification);
		}

		/// <summary>
		/// Uses this instance's NotifyToID, not the entityid argument. The row is deleted through
		/// the ORM first, then the notification is saved without the entry.
		/// </summary>
		private void DeleteNotifyToAssigned(AbstractUserContext usercontext, string entityid, Notification notification)
		{
			ORM<NotifyToAssigned> orm = new ORM<NotifyToAssigned>();

			List<NotifyTo> newNotifyToList = new List<NotifyTo>(notification.NotifyToList);
			foreach (NotifyTo notifyTo in newNotifyToList)
			{
				if (notifyTo.NotifyToID == NotifyToID)
				{
					newNotifyToList.Remove(notifyTo);
					break;
				}
			}
			orm.Delete(NotifyToID);
			notification.NotifyToList = newNotifyToList.ToArray();
			NotificationService.Instance.AddNotification(usercontext, notification);
		}

		/// <summary>
		/// Appends the new object only when no NotifyToAssigned is already in the list. The
		/// notification is saved either way, unchanged if one exists.
		/// </summary>
		private void AddNotifyToAssigned(AbstractUserContext userContext, object notifyToAssignedData, Notification notification)
		{
			NotifyToAssigned notifyToAssigned = (NotifyToAssigned)notifyToAssignedData;
			List<NotifyTo> newNotifyToList = new List<NotifyTo>();
			bool AssignedTorecordFound = false;

			if (notification.NotifyToList != null)
			{
				newNotifyToList.AddRange(notification.NotifyToList);
				foreach (NotifyTo notifyTo in notification.NotifyToList)
				{
					if (notifyTo is NotifyToAssigned)
					{
						AssignedTorecordFound = true;
						break;
					}
				}
			}

			if (!AssignedTorecordFound)
			{
				newNotifyToList.Add(notifyToAssigned);
			}
			notification.NotifyToList = newNotifyToList.ToArray();
			Services.Notifications.NotificationService.Instance.AddNotification(userContext, notification);
		}

		public override string ToString()
		{
			return "Notify To Assigned";
		}

		/// <summary>
		/// Reports a Fatal issue, attached to the CompletedAssigned property, when all three flags
		/// are false.
		/// </summary>
		public ValidationIssue[] GetValidationIssues()
		{
			List<ValidationIssue> issues = new List<ValidationIssue>();

			if (!CurrentlyAssigned && !PendingAssigned && !CompletedAssigned)
				issues.Add(new ValidationIssue(this, "Select any Assigned To", null, BreakLevel.Fatal, "CompletedAssigned"));

			return issues.ToArray();
		}

		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// The null-conditional invoke makes raising the event a no-op when nothing is subscribed.
		/// </summary>
		protected void OnPropertyChanged(string propertyName)
		{
			this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}
	}
}
