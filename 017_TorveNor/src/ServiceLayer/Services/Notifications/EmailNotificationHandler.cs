using System;
using System.Net;
using TorveNor.ServiceLayer.Services.Email.EmailTemplates;
using TorveNor.ServiceLayer.Services.Portal;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.Notification;

namespace TorveNor.ServiceLayer.Services.Notifications
{
    /// <summary>
    /// Delivers a notification as an HTML email to one address, from the portal's default email
    /// address. Two handlers for the same address (case ignored) are equal, so the address gets
    /// one email.
    /// </summary>
    public class EmailNotificationHandler : INotificationHandler
    {
        public EmailNotificationHandler(string emailAddress)
        {
            EmailAddress = emailAddress;
        }

        public string EmailAddress { get; private set; }

        /// <summary>
        /// When set, the message text is put into this email template.
        /// </summary>
        public string EmailTemplateId { get; set; }

        /// <summary>
        /// Text of the link to the message's response URL; the message's own name for it is used
        /// when this is not set.
        /// </summary>
        public string ResponseUrlLinkName { get; set; }

        /// <summary>
        /// Emails go out after pop-ups.
        /// </summary>
        public int DeliveryOrder
        {
            get { return 1; }
        }

        /// <summary>
        /// A handler without an address sends nothing.
        /// </summary>
        public void DoNotification(NotificationMessage message)
        {
            if (string.IsNullOrEmpty(EmailAddress))
                return;

            string body = message.Text ?? string.Empty;
            if (!string.IsNullOrEmpty(message.ResponseUrl))
            {
                string linkName = ResponseUrlLinkName ?? message.ResponseUrlName ?? message.ResponseUrl;
                body += string.Format("<br/><a href=\"{0}\">{1}</a>", WebUtility.HtmlEncode(message.ResponseUrl), WebUtility.HtmlEncode(linkName));
            }
            if (message.IncludeMachineName)
            {
                body += "<br/>" + WebUtility.HtmlEncode(Environment.MachineName);
            }
            if (!string.IsNullOrEmpty(EmailTemplateId))
            {
                body = EmailTemplateService.Instance.GetTemplatedBody(new SystemUserContext(), EmailTemplateId, body);
            }

            string from = string.IsNullOrEmpty(message.From) ? PortalSettingsService.GetInternalPortalSettings().DefaultEmailAddress : message.From;
            MailHelper.SendHtmlMail(from, EmailAddress, message.Subject, body, message.Attachments);
        }

        public int CompareTo(object obj)
        {
            INotificationHandler other = obj as INotificationHandler;
            if (other == null)
                throw new ArgumentException("object is not an INotificationHandler");
            int result = DeliveryOrder.CompareTo(other.DeliveryOrder);
            return result != 0 ? result : string.CompareOrdinal(ToString(), other.ToString());
        }

        public override bool Equals(object obj)
        {
            EmailNotificationHandler other = obj as EmailNotificationHandler;
            return other != null && string.Equals(EmailAddress, other.EmailAddress, StringComparison.OrdinalIgnoreCase);
        }

        public override int GetHashCode()
        {
            return (EmailAddress ?? string.Empty).ToLowerInvariant().GetHashCode();
        }

        public override string ToString()
        {
            return "Email: " + EmailAddress;
        }
    }
}
