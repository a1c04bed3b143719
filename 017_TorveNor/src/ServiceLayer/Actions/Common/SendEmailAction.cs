/*
 * Describes an action that sends one email from a fixed sender address and then calls an optional
 * callback. The constructors check the sender and store a default subject, body and attachment for
 * the client. ProcessEmailSentAction later builds a mail message from a SimpleEmail, attaches its
 * files, sends it through MailHelper and only then calls AfterEmailSent.
 */
using System;
using System.Runtime.Serialization;
using TorveNor;
using TorveNor.Data.DataTypes;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Actions.Handlers;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.Notification;

namespace TorveNor.ServiceLayer.Actions.Common
{
    [DataContract]
    public class SendEmailAction : BaseActionType
    {
        /// <summary>
        /// Called with the user context, entity id and email after a send that didn't throw; it
        /// stays null when not supplied.
        /// </summary>
        public AfterEmailSentDelegate AfterEmailSent;

        private string fromAddress;
        public SendEmailAction(string name, string description, string category, string fromAddress) 
            : this(name, description, category, fromAddress, null, null, null, null)
        {
        }

        public SendEmailAction(string name, string description, string category, string fromAddress, FileData attachment, string subject, string body) 
            : this(name, description, category, fromAddress, attachment, subject, body, null)
        {
        }

        public SendEmailAction(string name, string description, string category, string fromAddress, FileData attachment, string subject, string body, AfterEmailSentDelegate afterEmailSent)
            :base(name, description, category)
        {
            // The sender is required up front because ProcessEmailSentAction adds it as the From
            // address on every message.
            if (String.IsNullOrEmpty(fromAddress))
            {
                throw new ArgumentException("fromAddress cannot be null nor empty", "fromAddress");
            }

            this.fromAddress = fromAddress;
            this.Subject = subject;
            this.Body = body;
            this.Attachment = attachment;
            this.AfterEmailSent = afterEmailSent;

           SilverLightActionHandler = SilverLightActionHandler.GetDefaultTypeAssemblyQualifiedName("SendEmailActionHandler");

           WebFormActionHandler = new WebFormActionHandler("ZalvoVia.Host.Actions.Handlers.Concrete.SendEmailActionHandler");
        }

        [DataMember]
        public string To { get; set; }

        [DataMember]
        public string Subject { get; set; }

        [DataMember]
        public string Body { get; set; }

        [DataMember]
        public FileData Attachment { get; set; }

        /// <summary>
        /// The recipient, subject, bodies and attachments all come from the email argument; the
        /// action's own Subject, Body and Attachment properties are not read here.
        /// </summary>
        internal void ProcessEmailSentAction(AbstractUserContext userContext, string entityId, SimpleEmail email)
        {
            // fill in extra details
            Rebex.Mail.MailMessage msg = new Rebex.Mail.MailMessage();

            // fill in the email info here.
            if (String.IsNullOrEmpty(email.To))
            {
                // Thrown before anything is sent, so no message goes out without a recipient.
                throw new LoggedException("<To> Address must be specified");
            }

            msg.From.Add(fromAddress);
            msg.To.Add(email.To);
            msg.Subject = email.Subject;
            msg.BodyHtml = email.HtmlBody;
            msg.BodyText = email.TextBody;


            // add in any attachments
            foreach (FileData attachmentFile in email.Attachments ?? new FileData[0])
            {
                // A null attachment list counts as empty. A missing file name stops the whole
                // send, even when earlier attachments were already added.
                if (String.IsNullOrEmpty(attachmentFile.FileName))
                {
                    throw new LoggedException("attachment file name was not specified");
                }

                msg.Attachments.Add(new Rebex.Mail.Attachment(new System.IO.MemoryStream(attachmentFile.Contents), attachmentFile.FileName));
            }
            MailHelper.SendEmailMessage(msg);

            // Runs only when SendEmailMessage returns without throwing.
            if (AfterEmailSent != null)
            {
                AfterEmailSent(userContext, entityId, email);
            }
        }
    }

}
