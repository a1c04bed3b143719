/*
 * Exposes four static send methods, registered through the class attributes under the
 * Communication and Notification categories. Each method finds a notification type by exact name
 * in the EntityCache and throws BusinessRuleException when none matches. Each then calls
 * NotificationService.SendNotification with the root user context, a null entity ID and the given
 * folder. They differ only in what they put on the NotificationMessage.
 */
using System.Linq;

using System.Net.Mail;
using TorveNor.ServiceLayer.Services.Notifications;
using TorveNor.Data.Utilities;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Services.ScheduledJob;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.Utilities;

using TorveNor.Data.DataTypes;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using TorveNor.Design.Flow.StepImplementations;

namespace TorveNor.ServiceLayer.Services.Notifications
{
	[AutoRegisterMethodsOnClass(true, "Communication", "Notification")]
	[ShapeImageAndColorProvider(null, "material-design|notifications-bell-button.svg")]
    public static class SendNotificationSteps
	{
		/// <summary>
		/// The message type defaults to Information when the caller omits msgtype.
		/// </summary>
		public static void SendNotification(string folderId, string notificationTypeName, string subject, string message, NotificationMessageType msgtype = NotificationMessageType.Information) 
		{
			// The name test uses ==, so it is case-sensitive: "alerts" does not find "Alerts",
			// although the folder's add dialog treats those as duplicates. If several types share
			// a name, the first in the cache wins.
			NotificationType nt=EntityCache<NotificationType>.GetCache().AllEntities.FirstOrDefault(n => n.EntityName == notificationTypeName);
			if (nt == null)
			{
				throw new BusinessRuleException("Could not find notification type named " + notificationTypeName);
			}
			// Runs under the root user context rather than the caller's, with no entity ID.
			NotificationService.Instance.SendNotification(UserContextHolder.GetRootUserContext(), nt.NotificationTypeID
				, null, folderId, new NotificationMessage(subject, message) {  NotificationMessageType = msgtype});
		}
		/// <summary>
		/// Same lookup and send as SendNotification, with files set as the message attachments.
		/// </summary>
		public static void SendNotificationWithFiles(string folderId, string notificationTypeName, string subject, string message, FileData[] files, NotificationMessageType msgtype = NotificationMessageType.Information)
		{
			NotificationType nt = EntityCache<NotificationType>.GetCache().AllEntities.FirstOrDefault(n => n.EntityName == notificationTypeName);
			if (nt == null)
			{
				throw new BusinessRuleException("Could not find notification type named " + notificationTypeName);
			}
			NotificationService.Instance.SendNotification(UserContextHolder.GetRootUserContext(), nt.NotificationTypeID
				, null, folderId, new NotificationMessage(subject, message) {  Attachments = files, NotificationMessageType = msgtype });
		}
		/// <summary>
		/// Same lookup and send, with the URL and its display name set on the message.
		/// </summary>
		public static void SendNotificationWithUrl(string folderId, string notificationTypeName, string subject, string message, string url, string urlName, NotificationMessageType msgtype = NotificationMessageType.Information)
		{
			NotificationType nt = EntityCache<NotificationType>.GetCache().AllEntities.FirstOrDefault(n => n.EntityName == notificationTypeName);
			if (nt == null)
			{
				throw new BusinessRuleException("Could not find notification type named " + notificationTypeName);
			}
			NotificationService.Instance.SendNotification(UserContextHolder.GetRootUserContext(), nt.NotificationTypeID
				, null, folderId, new NotificationMessage(subject, message) { ResponseUrl = url, ResponseUrlName = urlName, NotificationMessageType = msgtype});
		}

		/// <summary>
		/// The message is passed through unchanged, so its type and any attachments or URL are
		/// whatever the caller set.
		/// </summary>
		[AutoRegisterMethod("Send Notification (Advanced)", false)]
		public static void SendNotificationMessage(string folderId, string notificationTypeName, NotificationMessage message)
		{
			NotificationType nt = EntityCache<NotificationType>.GetCache().AllEntities.FirstOrDefault(n => n.EntityName == notificationTypeName);
			if (nt == null)
			{
				throw new BusinessRuleException("Could not find notification type named " + notificationTypeName);
			}
			NotificationService.Instance.SendNotification(UserContextHolder.GetRootUserContext(), nt.NotificationTypeID
				, null, folderId, message);
		}
    }
}
