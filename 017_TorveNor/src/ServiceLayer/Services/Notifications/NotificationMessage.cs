using System.Runtime.Serialization;
using TorveNor.Data.DataTypes;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Report;
using TorveNor.ServiceLayer.Services.ClientEvents;

namespace TorveNor.ServiceLayer.Services.Notifications
{
    /// <summary>
    /// The content of a notification: what the handlers send by email, SMS, pop-up or flow. It
    /// carries no recipients; those come from the notification rules or from the caller.
    /// </summary>
    [DataContract]
    public class NotificationMessage : IPlatformEvent
    {
        public NotificationMessage()
        {
            NotificationMessageType = NotificationMessageType.Information;
        }

        public NotificationMessage(string subject, string text) : this()
        {
            Subject = subject;
            Text = text;
        }

        public NotificationMessage(string subject, string text, NotificationMessageType notificationMessageType) : this(subject, text)
        {
            NotificationMessageType = notificationMessageType;
        }

        /// <summary>
        /// The sender's address; when empty, email goes out from the portal's default address.
        /// </summary>
        [DataMember]
        public string From { get; set; }

        [DataMember]
        public string Subject { get; set; }

        /// <summary>
        /// The body; may hold HTML.
        /// </summary>
        [DataMember]
        public string Text { get; set; }

        [DataMember]
        public NotificationMessageType NotificationMessageType { get; set; }

        [DataMember]
        public string FolderId { get; set; }

        [DataMember]
        public string FolderPath { get; set; }

        [DataMember]
        public string ResponseUrl { get; set; }

        [DataMember]
        public string ResponseUrlName { get; set; }

        /// <summary>
        /// Entities whose actions are offered with the message.
        /// </summary>
        [DataMember]
        public EntityReportAction[] ActionEntities { get; set; }

        [DataMember]
        public FileData[] Attachments { get; set; }

        /// <summary>
        /// When set, the name of this machine is added to the subject of email notifications.
        /// </summary>
        [DataMember]
        public bool IncludeMachineName { get; set; }

        /// <summary>
        /// Where the pop-up of this message shows in the portal.
        /// </summary>
        [DataMember]
        public PopupLocation PopupLocation { get; set; }
    }
}
