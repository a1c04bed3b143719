/*
 * Runs a scheduled job that sends one HTML email built from stored sender, recipient, subject and
 * body values. The four values are set through the constructor or the properties and are marked
 * WritableValue for storage. They carry the same required-field rules as the email job data.
 * Unlike that data class, the setters raise no change events. RunScheduledItem logs the attempt
 * and hands the values to MailHelper in one call.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Utilities.Notification;
using TorveNor.Utilities.validation.Rules;
using System.CodeDom;

namespace TorveNor.ServiceLayer.Services.ScheduledJob.Jobs
{
    [ValidationRules]
    [Writable]
    public class SendEmailJob : IScheduledItem
    {        
        private Log log = new Log("Scheduled Job");
        
        /// <summary>
        /// The arguments are in the order to, from, subject, body. MailHelper receives the sender
        /// first, so keep the two orders apart when editing.
        /// </summary>
        public SendEmailJob(string emailTo, string emailFrom, string emailSubject, string emailBody)
        {
            this.emailTo = emailTo;
            this.emailFrom = emailFrom;
            this.emailSubject = emailSubject;
            this.emailBody = emailBody;
        }

        public SendEmailJob()
        {}

        public override string ToString()
        {
            return string.Format("CallSendEmailJob");
        }

        [WritableValue]
        private string emailTo;
        [PropertyClassification(new string[] { "Email Job Information" }, "Email To", 0)]
        [RequiredProperty("EmailTo is Required Field")]
        [EmptyStringRule("Please Enter EmailTo")]
        public string EmailTo
        {
            get
            {
                return emailTo;
            }
            set
            {
                emailTo = value;
            }
        }


        [WritableValue]
        private string emailFrom;

        [PropertyClassification(new string[] { "Email Job Information" }, "Email From", 1)]
        [RequiredProperty("EmailFrom is Required Field")]
        [EmptyStringRule("Please Enter EmailFrom")]
        public string EmailFrom
        {
            get
            {
                return emailFrom;
            }
            set
            {
                emailFrom = value;
            }
        }

        [WritableValue]
        private string emailSubject;

        [PropertyClassification(new string[] { "Email Job Information" }, "Subject", 2)]
        [RequiredProperty("Subject is Required Field")]
        public string EmailSubject
        {
            get
            {
                return emailSubject;
            }
            set
            {
                emailSubject = value;
            }
        }

        [WritableValue]
        private string emailBody;
        /// <summary>
        /// Edited with the rich text editor and passed unchanged as the body of the HTML send in
        /// RunScheduledItem.
        /// </summary>
        [PropertyClassification(new string[] { "Email Job Information" }, "Body", 3)]
        [RichTextInputEditor]
        [RequiredProperty("Body is Required Field")]
        public string EmailBody
        {
            get
            {
                return emailBody;
            }
            set
            {
                emailBody = value;
            }
        }

        /// <summary>
        /// Any exception from MailHelper is not caught here, so it propagates to whatever runs the
        /// item.
        /// </summary>
        public void RunScheduledItem()
        {
            log.Debug("Invoking send email {0}", emailTo, emailFrom, emailSubject, emailBody);
            MailHelper.SendHtmlMail(emailFrom, emailTo, emailSubject, emailBody, null);           
        }
        /// <summary>
        /// Fixed label for the job type; IsHidden below always returns false.
        /// </summary>
        public string ShortTypeName { get { return "Email Job"; } }

        public bool IsHidden { get { return false; } }
    }
}
