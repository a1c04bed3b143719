/*
 * Sets up and sends the pop-up notifications that announce instance lifecycle changes.
 * EnsureDefaultNotifications creates a notification record for each of the seven lifecycle types
 * if it is missing. Send looks up a notification type by name and builds an HTML message for the
 * server instance. It then queues the message under a system user context. The type names Send
 * looks up are the same names EnsureDefaultNotifications registers. For Started and Failed, the
 * message also carries an action entity, so the recipient gets the actions of
 * InstanceStartedNotification or InstanceFailedNotification.
 */
using System;
using System.Text;
using TorveNor.Design.Report;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.Notifications;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Services.ServerManagement
{
    public class HostingNotificationSender
    {
        static Log log = new Log(typeof (HostingNotificationSender));

        /// <summary>
        /// Can be called again at any time: each call adds only the records whose ids are missing.
        /// </summary>
        internal static void EnsureDefaultNotifications()
        {
            EnsureNotificationExists("STARTING_NOTIFICATION_ID", "52F81B14-46D6-4A5F-9F33-BCE39D289A08", "Instance Starting");
            EnsureNotificationExists("STARTED_NOTIFICATION_ID", "14ADD6D1-DFFF-4881-B31D-9F114C5501E5", "Instance Started");
            EnsureNotificationExists("STOPPING_NOTIFICATION_ID", "027FEA75-C0AC-4180-87B2-FD48DAFF406D", "Instance Stopping");
            EnsureNotificationExists("STOPPED_NOTIFICATION_ID", "4A156C0F-E367-488B-8BC7-BCDE08C1E7C2", "Instance Stopped");
            EnsureNotificationExists("FAILED_NOTIFICATION_ID", "3580D603-267B-46AD-A99C-6A1233D601EF", "Instance Failed");
            EnsureNotificationExists("DISABLING_NOTIFICATION_ID", "F9E37BDB-7561-407D-9BAC-54560C0061F4", "Instance Disabling");
            EnsureNotificationExists("DISABLED_NOTIFICATION_ID", "7C89CFF9-949B-4C57-A2F9-D536F402657F", "Instance Disabled");
        }

        /// <summary>
        /// Looks the record up by id and, only when none exists, adds one in the default
        /// notification folder that pops up for the administrators group. An existing record is
        /// left as is, even if its type or recipients differ.
        /// </summary>
        private static void EnsureNotificationExists(string id, string typeId, string typeName)
        {
            Notification notificationRecord = NotificationService.Instance.GetNotification(UserContextHolder.GetCurrent(), id);

            if (notificationRecord == null)
            {
                notificationRecord = new Notification("DEFAULT NOTIFICATION FOLDER")
                {
                    NotificationID = id,
                    NotificationTypeName = typeName,
                    NotificationTypeID = typeId,
                    NotificationModes = new[] {NotificationMode.PopUp.ToString()},
                    NotifyToList = new NotifyTo[] {new NotifyToGroup("ADMINISTRATORS GROUP")}
                };
                NotificationService.Instance.AddNotification(UserContextHolder.GetCurrent(), notificationRecord);
            }
        }

        internal static void Send(HostingNotificationType hostingNotificationType, ServerInstance serverInstance)
        {
            try
            {
                NotificationType notificationType;
                NotificationMessage notificationMessage;

                switch (hostingNotificationType)
                {
                    case HostingNotificationType.Starting:
                        // Each case pairs a type name with the verb used in the message; for
                        // example, Stopping gives the subject suffix "Stopping" and the body text
                        // "is stopping at server".
                        notificationType = NotificationService.Instance.GetNotificationTypeByName(new SystemUserContext(), "Instance Starting");
                        notificationMessage = CreateNotificationMessage(serverInstance, "Starting");
                        break;
                    case HostingNotificationType.Started:
                        notificationType = NotificationService.Instance.GetNotificationTypeByName(new SystemUserContext(), "Instance Started");
                        // Passing the notification entity type attaches an EntityReportAction for
                        // the host instance, so this notification offers instance-started actions.
                        notificationMessage = CreateNotificationMessage(serverInstance, "Started",typeof(InstanceStartedNotification));

                        break;
                    case HostingNotificationType.Stopping:
                        notificationType = NotificationService.Instance.GetNotificationTypeByName(new SystemUserContext(), "Instance Stopping");
                        notificationMessage = CreateNotificationMessage(serverInstance, "Stopping");
                        break;
                    case HostingNotificationType.Stopped:
                        notificationType = NotificationService.Instance.GetNotificationTypeByName(new SystemUserContext(), "Instance Stopped");
                        notificationMessage = CreateNotificationMessage(serverInstance, "Stopped");
                        break;
                    case HostingNotificationType.Failed:
                        notificationType = NotificationService.Instance.GetNotificationTypeByName(new SystemUserContext(), "Instance Failed");
                        notificationMessage = CreateNotificationMessage(serverInstance, "Failed",typeof(InstanceFailedNotification));
                        break;
                    case HostingNotificationType.Disabling:
                        notificationType = NotificationService.Instance.GetNotificationTypeByName(new SystemUserContext(), "Instance Disabling");
                        notificationMessage = CreateNotificationMessage(serverInstance, "Disabling");
                        break;
                    case HostingNotificationType.Disabled:
                        notificationType = NotificationService.Instance.GetNotificationTypeByName(new SystemUserContext(), "Instance Disabled");
                        notificationMessage = CreateNotificationMessage(serverInstance, "Disabled");
                        break;
                    default:
                        // This throw happens inside the try, so it is caught below and only
                        // logged.
                        throw new LoggedException("Unknown hosting notification type encountered - " + hostingNotificationType);
                }

                // A null notification type from the lookup makes this line throw, and that too
                // ends in the catch below.
                NotificationService.Instance.QueueNotification(
                    new SystemUserContext(),
                    notificationType.NotificationTypeID,
                    serverInstance.ServerInstanceId,
                    serverInstance.EntityFolderID,
                    notificationMessage);
            }
            catch (Exception ex)
            {
                // Send never throws to its caller; every failure, including lookup,
                // message-building and queueing errors, is reduced to a warning here.
                log.Warn(ex, $"Error while sending hosting notification '{hostingNotificationType}'");
            }
        }

        /// <summary>
        /// The subject keeps the action's casing, while the body uses it in lower case. The folder
        /// fields all point at the host instance.
        /// </summary>
        private static NotificationMessage CreateNotificationMessage(ServerInstance serverInstance, string action, Type actionType = null)
        {
            NotificationMessage notificationMessage = new NotificationMessage();
            notificationMessage.Subject = $"Instance '{serverInstance.InstanceName}' {action} At '{serverInstance.Server}";
            StringBuilder bodyContent = new StringBuilder();
            bodyContent.AppendLine("<html><body>");
            bodyContent.Append($@"<p><span>Instance </span>");
            bodyContent.Append(@"<span style=""font-weight:bold"">" + serverInstance.InstanceName + "</span>");
            bodyContent.Append($@"<span> is {action.ToLower()} at server </span>");
            bodyContent.Append(@"<span style=""font-weight:bold"">" + serverInstance.Server + "</span>");
            bodyContent.Append("</p>");
            bodyContent.Append(@"</body></html>");

            notificationMessage.FolderId = serverInstance.HostInstanceId;
            // GetByID returning null makes the FullPath access throw, and Send's catch then
            // swallows it.
            notificationMessage.FolderPath = FolderService.Instance.GetByID(new SystemUserContext(), serverInstance.HostInstanceId).FullPath;
            notificationMessage.ResponseUrl = FolderService.Instance.GetFolderUrl(new SystemUserContext(), serverInstance.HostInstanceId);

            notificationMessage.Text = bodyContent.ToString();
            // Only the Started and Failed cases supply a type, so only they get action entities.
            if (actionType != null)
            {
                notificationMessage.ActionEntities = new EntityReportAction[] { new EntityReportAction(actionType, serverInstance.HostInstanceId) };
            }
            return notificationMessage;
        }

    }
}
