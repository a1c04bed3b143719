using TorveNor.Utilities.Notification;

namespace TorveNor.ServiceLayer
{
    /// <summary>
    /// The mail part of Settings.xml: the SMTP server the platform sends through, or none when
    /// sending is bypassed.
    /// </summary>
    public class MailSettings
    {
        /// <summary>
        /// When on, mail is not handed to an SMTP server.
        /// </summary>
        public bool ByPassSmtpServer { get; set; }

        public SmtpServerSettings SmtpServer { get; set; }
    }
}
