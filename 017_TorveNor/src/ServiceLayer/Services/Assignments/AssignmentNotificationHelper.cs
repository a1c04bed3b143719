/*
 * Turns an assignment into a queued "Notify To Assigned" notification addressed to accounts,
 * groups, a role or permission holders. Every Send method first honours the assignment's
 * DoNotSendDefaultNotification flag. When the assignment has exclusions, each then removes
 * excluded recipients through ExcludeAssignmentHelper and reduces those left to one "assigned to"
 * string. QueueNotification builds the message with GetNotificationMessage, then either queues it
 * at once or, inside an open DynamicORM transaction, hands it to a completion trigger. The group
 * and role paths fall back to the account path when exclusions force delivery to individual
 * accounts.
 */
using System;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Report;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.Assignments.Exclude;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.Notifications;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;

namespace TorveNor.ServiceLayer.Services.Assignments
{
	internal class AssignmentNotificationHelper
	{
		/// <summary>
		/// Sends a notification about the assignment to a account
		/// </summary>
		/// <param name="assignment">The assignment</param>
		/// <param name="accounts">The account that is assigned to</param>
		internal static void SendNotificationToAccounts(Assignment assignment, Account[] accounts, bool ignoreExclusion = false)
		{
			// do not send notification for this assignment
			if (assignment.DoNotSendDefaultNotification)
			{
				return;
			}

			AbstractUserContext systemContext = UserContextHolder.GetCurrent();

			// If this assignment has any exclusion, we need to process and exclude the accounts that are 
			// supposed to be excluded.
			if (assignment.HasAnyExclusion())
			{
				// Filtering happens before the email lookup, so excluded accounts never appear in
				// the recipient string. If every account is excluded, the array is empty,
				// assignedTo becomes an empty string and the notification is still queued, just
				// without an "Assigned to" line.
				accounts = accounts
					.Where(acc => !ExcludeAssignmentHelper.IsAccountExcluded(assignment, acc))
					.ToArray();
			}

			// The account IDs are mapped to email addresses and joined with a comma and no space,
			// so two accounts yield their two addresses separated by a single ",".
			string assignedTo =
				String.Join(",",
					AccountUtility.GetEmailAddresses(accounts.Select(acc => acc.AccountID).ToArray()));

			QueueNotification(assignment, assignedTo);
		}

		/// <summary>
		/// Sends a notification about the assignment to a group
		/// </summary>
		/// <param name="assignment">The assignment</param>
		/// <param name="groupID">The group id</param>
		internal static void SendNotificationToGroup(Assignment assignment, string groupID)
		{
			// do not send notification for this assignment
			if (assignment.DoNotSendDefaultNotification)
			{
				return;
			}

			AbstractUserContext systemContext = UserContextHolder.GetCurrent();

			Group group = GroupUtility.GetById(groupID, true);

			Account[] accs = group.GetAccountsForCurrentGroup();
			
			if (assignment.HasAnyExclusion())
			{
				// If any account of the assigned group is excluded, the notification is sent
				// to the remaining accounts of the group individually instead of to the group.
				bool any = accs.Any(acc => ExcludeAssignmentHelper.IsAccountExcluded(assignment, acc));
				if (any)
				{
					// Returning here keeps the group name from also being queued below.
					// SendNotificationToAccounts checks exclusion again on these accounts, which
					// leaves the same set.
					var accounts = accs.Where(a => !ExcludeAssignmentHelper.IsAccountExcluded(assignment, a)).ToArray();
					SendNotificationToAccounts(assignment, accounts);
					return;
				}
			}

			QueueNotification(assignment, group.EntityName);
		}

		/// <summary>
		/// Sends a notification to the groups
		/// </summary>
		/// <param name="assignment">The assignment</param>
		/// <param name="groups">The groups</param>
		internal static void SendNotificationToGroups(Assignment assignment, Group[] groups)
		{
			if (assignment.HasAnyExclusion())
			{
				// Excluded groups are dropped whole; each remaining group then goes through
				// SendNotificationToGroup, which repeats the DoNotSendDefaultNotification check
				// and applies account-level exclusion itself, so one notification is queued per
				// group.
				groups = groups.Where(g => g!=null && !ExcludeAssignmentHelper.IsGroupExcluded(assignment, g)).ToArray();
			}

			Array.ForEach(groups, g => SendNotificationToGroup(assignment, g.GroupId));
		}

		/// <summary>
		/// Sends a notification to a role
		/// </summary>
		/// <param name="userContext">The user context</param>
		/// <param name="assignment">The assignment</param>
		/// <param name="roleName">The role name</param>
		internal static void SendNotificationToRole(AbstractUserContext userContext, Assignment assignment, string roleName)
		{
			if (assignment.DoNotSendDefaultNotification)
			{
				return;
			}

			AssignmentRoleType roleType = AssignmentService.Instance
				.GetAssignmentRoleTypeByNameOrId(UserContextHolder.GetCurrent(), roleName);

			// With exclusions, the role is expanded into its assigned accounts and groups so each
			// can be filtered, and a role with both produces separate notifications for its
			// accounts and for each of its groups. Without exclusions, a single notification names
			// the role itself.
			if (assignment.HasAnyExclusion())
			{
				if (roleType.AssignedAccounts.Any())
				{
					SendNotificationToAccounts(assignment, roleType.AssignedAccounts);
				}

				if (roleType.AssignedGroups.Any())
				{
					SendNotificationToGroups(assignment, roleType.AssignedGroups);
				}
			}
			else
			{
				QueueNotification(assignment, roleName);
			}
		}

		/// <summary>
		/// Sends a notification to users with permission
		/// </summary>
		/// <param name="userContext">The user context</param>
		/// <param name="assignment">The assignment</param>
		/// <param name="rights">The rights</param>
		internal static void SendNotificationToUsersWithPermission(AbstractUserContext userContext, Assignment assignment, AssignmentFolderRights[] rights)
		{
			if (assignment.DoNotSendDefaultNotification)
			{
				return;
			}

			// msgBody ends up as "Users With Permission - " followed by the right names joined
			// with "|", e.g. two rights A and B give "Users With Permission - A|B". With an empty
			// rights array the loop never runs and msgBody stays empty.
			string[] rightArray = rights.Select(r => r.ToString()).ToArray();
			string msgBody = string.Empty;

			foreach (AssignmentFolderRights right in rights)
			{
				msgBody = String.Format("Users With Permission - {0}", String.Join("|", rightArray));
			}

			QueueNotification(assignment, msgBody);
		}

		/// <summary>
		/// Does nothing when no notification type named "Notify To Assigned" exists. The message is
		/// built before the transaction check, so the deferred and the immediate path carry
		/// identical content.
		/// </summary>
		internal static void QueueNotification(Assignment assignment, string assignedTo = null)
		{
			// Get the notification type
			NotificationType notificationType = NotificationService.Instance
				.GetNotificationTypeByName(new SystemUserContext(), "Notify To Assigned");

			if (notificationType != null)
			{
				// get the notification message
				NotificationMessage msg = GetNotificationMessage(assignment, assignedTo);

				// Check for transactions
				DynamicORM orm = new DynamicORM();
				// Inside a transaction the notification is not queued now; its type ID, message
				// and assignment are attached to the current transaction as an on-complete
				// trigger.
				if (orm.InTransaction())
				{
					SendNotificationTrasactionCompleteAction sendNotificationTrasactionCompleteAction =
						new SendNotificationTrasactionCompleteAction();
					sendNotificationTrasactionCompleteAction.NotificationTypeID = notificationType.NotificationTypeID;
					sendNotificationTrasactionCompleteAction.Message = msg;
					sendNotificationTrasactionCompleteAction.Assignment = assignment;

					orm.GetCurrentTransaction()
						.AddOnCompleteTrigger(sendNotificationTrasactionCompleteAction);
				}
				else
				{
					// The last argument sets when to send. A start date already past gives null,
					// meaning no delay, and a future start date delays delivery until then. A
					// missing StartDate also ends up null, because the comparison is false and the
					// null StartDate itself is passed.
					NotificationService.Instance.QueueNotification(
						UserContextHolder.GetCurrent(),
						notificationType.NotificationTypeID,
						assignment.AssignmentId,
						assignment.EntityFolderID,
						msg,
						assignment.StartDate < DateUtilities.Now() ? null : assignment.StartDate);
				}
			}

		}

		/// <summary>
		/// A custom subject or text on the assignment replaces the generated one. The generated
		/// HTML body lists name, description, priority, recipients, tags, dates and creator,
		/// HTML-encoding the name, priority, recipients, tags and creator email.
		/// </summary>
		internal static NotificationMessage GetNotificationMessage(Assignment assignment, string assignedTo)
		{
			NotificationMessage msg = new NotificationMessage();

			if (String.IsNullOrEmpty(assignment.NotificationSubject))
			{
				msg.Subject = String.Format("'{0}' has been assigned to you", assignment.EntityName);
			}
			else
			{
				msg.Subject = assignment.NotificationSubject;
			}

			if (String.IsNullOrEmpty(assignment.NotificationMessage))
			{
				StringBuilder sb = new StringBuilder();
				sb.AppendLine("<html><body>");
				sb.AppendFormat("<p>Task Name: <span style=\"font-weight:bold\">{0}</span></p>", WebUtility.HtmlEncode(assignment.EntityName));
				if (!String.IsNullOrEmpty(assignment.EntityDescription))
				{
					sb.Append("<p>Description: <br/>");
                    // Descriptions that are full HTML documents are cut down to their body
                    // content, so a second html/body pair is not nested inside the message.
                    if(assignment.EntityDescription.Contains("<body>"))
                        sb.Append(StringUtils.GetBodyInnerHtml(assignment.EntityDescription));
                    else
                        sb.Append(assignment.EntityDescription);
                }
				if (!String.IsNullOrEmpty(assignment.Priority))
				{
					sb.Append("<p>Priority: <span style=\"font-weight:bold\">");
					sb.Append(WebUtility.HtmlEncode(assignment.Priority));
					sb.Append("</span></p>");
				}
				
				if (!String.IsNullOrEmpty(assignedTo)) sb.AppendFormat("<p>Assigned to: <span style=\"font-weight:bold\">{0}</span></p>", WebUtility.HtmlEncode(assignedTo));
				if (!String.IsNullOrWhiteSpace(assignment.AllTagsData))
				{
					sb.Append("<p>Tags: <span style=\"font-weight:bold\">");
					sb.Append(WebUtility.HtmlEncode(assignment.AllTagsData));
					sb.Append("</span></p>");
				}

              
				// The start date is shown only when it lies more than five minutes ahead: with the
				// current time at 10:00, a start of 10:03 is left out and one at 10:06 is shown.
				if (assignment.StartDate.HasValue && assignment.StartDate > DateUtilities.FastNow().AddMinutes(5))
				{
					sb.Append("<p>Start on: <span style=\"font-weight:bold\">");
					sb.Append(assignment.StartDate);
					sb.Append("</span></p>");
				}

				if (assignment.WarnDate.HasValue)
				{
					sb.Append("<p>Warn on: <span style=\"font-weight:bold\">");
					sb.Append(assignment.WarnDate);
					sb.Append("</span></p>");
				}

				if (assignment.LateDate.HasValue)
				{
					sb.Append("<p>Late on: <span style=\"font-weight:bold\">");
					sb.Append(assignment.LateDate);
					sb.Append("</span></p>");
				}

				if (assignment.ExpirationDate.HasValue)
				{
					sb.Append("<p>Expires on: <span style=\"font-weight:bold\">");
					sb.Append(assignment.ExpirationDate);
					sb.Append("</span></p>");
				}

				sb.Append("<p>Created by: <span style=\"font-weight:bold\">");
				// This is the email of the account in the current user context, the one building
				// the message.
				sb.Append(WebUtility.HtmlEncode(UserContextHolder.GetCurrent().GetAccount().EmailAddress));
				sb.Append("</span></p>");

				sb.Append("</body></html>");
				msg.Text = sb.ToString();
			}
			else
			{
				msg.Text = assignment.NotificationMessage;
			}


			msg.FolderId = assignment.EntityFolderID;
			// The folder is looked up with a new SystemUserContext. If it is not found, FolderPath
			// stays unset while FolderId is still filled.
			if (assignment.EntityFolderID != null)
			{
				Folder.Folder currentFolder = FolderService.Instance.GetByID(new SystemUserContext(), assignment.EntityFolderID);
				if (currentFolder != null)
				{
					msg.FolderPath = currentFolder.FullPath;
				}

			}
			// The single action entity ties the message back to this assignment by its ID.
			msg.ActionEntities = new[]
			{
				new EntityReportAction(typeof (Assignment), assignment.AssignmentId)
			};

			msg.ResponseUrl = assignment.URL;
			msg.ResponseUrlName = assignment.EntityName;

			// This will include the machine name of the environment in the subject of the notification email messages.
			msg.IncludeMachineName = true;

			return msg;
		}
	}
}
