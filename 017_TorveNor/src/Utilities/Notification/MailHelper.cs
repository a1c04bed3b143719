using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using Rebex.Mail;
using Rebex.Net;
using TorveNor.Data.DataTypes;
using TorveNor.ServiceLayer;

namespace TorveNor.Utilities.Notification
{
    /// <summary>
    /// Sends mail through an SMTP server: the platform's default one from Settings.xml, or one the
    /// caller names.
    /// </summary>
    public static class MailHelper
    {
        private static readonly Log log = new Log("Mail");

        /// <summary>
        /// Images embedded in an HTML body as data URIs, e.g. src="data:image/png;base64,...".
        /// </summary>
        private static readonly Regex embeddedImageRegex = new Regex("src\\s*=\\s*([\"'])data:image/(?<type>[a-zA-Z0-9.+-]+);base64,(?<data>[^\"']+)\\1", RegexOptions.IgnoreCase | RegexOptions.Compiled);

        /// <summary>
        /// Sends the message through the default SMTP server. While the settings bypass the SMTP
        /// server, the message is only logged.
        /// </summary>
        public static void SendEmailMessage(MailMessage message)
        {
            MailSettings mail = Settings.GetSettings().Mail;
            if (mail != null && mail.ByPassSmtpServer)
            {
                log.Info("SMTP server bypassed, mail not sent: '{0}' to {1}", message.Subject, message.To);
                return;
            }
            if (mail == null || mail.SmtpServer == null || string.IsNullOrEmpty(mail.SmtpServer.ServerAddress))
            {
                throw new LoggedException("No SMTP server is set in the server's settings, so mail cannot be sent.");
            }
            SendEmailMessage(message, mail.SmtpServer);
        }

        /// <summary>
        /// Sends the message through the given SMTP server.
        /// </summary>
        public static void SendEmailMessage(MailMessage message, SmtpServerSettings server)
        {
            if (server == null)
            {
                SendEmailMessage(message);
                return;
            }
            using (Smtp smtp = new Smtp())
            {
                SslMode security = SslMode.None;
                if (server.UseSSL)
                {
                    security = server.Port == 465 ? SslMode.Implicit : SslMode.Explicit;
                }
                smtp.Connect(server.ServerAddress, server.Port, security);
                if (server.RequiresAuthentication)
                {
                    smtp.Login(server.Username, server.Password);
                }
                smtp.Send(message);
                smtp.Disconnect();
            }
        }

        /// <summary>
        /// Sends a plain text mail through the default SMTP server.
        /// </summary>
        public static void SendMail(string from, string to, string subject, string body)
        {
            MailMessage message = new MailMessage();
            message.From.Add(from);
            message.To.Add(to);
            message.Subject = subject;
            message.BodyText = body;
            SendEmailMessage(message);
        }

        /// <summary>
        /// Sends an HTML mail with the given attachments (none when null) through the default SMTP
        /// server.
        /// </summary>
        public static void SendHtmlMail(string from, string to, string subject, string body, FileData[] attachments)
        {
            MailMessage message = new MailMessage();
            message.From.Add(from);
            message.To.Add(to);
            message.Subject = subject;
            message.BodyHtml = body;
            if (attachments != null)
            {
                foreach (FileData attachment in attachments)
                {
                    if (attachment != null && attachment.Contents != null)
                    {
                        message.Attachments.Add(new Attachment(new MemoryStream(attachment.Contents), attachment.FileName));
                    }
                }
            }
            SendEmailMessage(message);
        }

        /// <summary>
        /// Takes the images embedded in the HTML body as data URIs out of it: each becomes a file
        /// whose name is the content id the returned body refers to ("cid:" plus the name).
        /// </summary>
        public static string BuildImageContents(string body, out FileData[] images)
        {
            List<FileData> found = new List<FileData>();
            if (string.IsNullOrEmpty(body))
            {
                images = found.ToArray();
                return body;
            }
            string result = embeddedImageRegex.Replace(body, match =>
            {
                string fileName = "image" + (found.Count + 1) + "." + match.Groups["type"].Value.ToLowerInvariant();
                found.Add(new FileData(fileName, Convert.FromBase64String(match.Groups["data"].Value)));
                string quote = match.Groups[1].Value;
                return "src=" + quote + "cid:" + fileName + quote;
            });
            images = found.ToArray();
            return result;
        }
    }
}
