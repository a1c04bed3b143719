/*
 * Holds the editable fields of an email job for the property grid. It derives from
 * AbstractJobData, so it shares the base's Provider and change notification. Each setter stores
 * its value and then raises a change under the property's own name, so that string must stay equal
 * to the property name for bindings to see the edit. EmailTo and EmailFrom must be present and
 * non-empty, while subject and body are only required. The two failure flags reuse the base values
 * under this group.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Utilities.validation.Rules;
using System;

namespace TorveNor.ServiceLayer.Services.ScheduledJob.Jobs
{
    [ValidationRules]
    public class CallEmailData : AbstractJobData
    {
        public CallEmailData() { }
        /// <summary>
        /// Lets the caller attach the composite context provider at construction; the parameterless
        /// constructor does not assign Provider here.
        /// </summary>
        public CallEmailData(CompositeContextProvider provider)
        {
            this.Provider = provider;
        }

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
                OnPropertyChanged("EmailTo");
            }
        }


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
                OnPropertyChanged("EmailFrom");
            }
        }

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
                OnPropertyChanged("EmailSubject");
            }
        }

        /// <summary>
        /// The body is edited with the long text editor, whereas the send email job uses a rich
        /// text editor for the same field.
        /// </summary>
        private string emailBody;
        [PropertyClassification(new string[] { "Email Job Information" }, "Body", 3)]
        [LongTextPropertyEditor(200)]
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
                OnPropertyChanged("EmailBody");
            }
        }

        /// <summary>
        /// This override and the next exist only to show the inherited flags in the email group;
        /// the values are kept by the base class.
        /// </summary>
        [PropertyClassification(new string[] { "Email Job Information" }, "Requeue Failed Action", 4)]
        public override bool RequeueFailedAction
        {
            get
            {
                return base.RequeueFailedAction;
            }
            set
            {
                base.RequeueFailedAction = value;
            }
        }

        [PropertyClassification(new string[] { "Email Job Information" }, "Create Task On Job Failure", 4)]
        public override bool CreateTaskOnJobFailure
        {
            get
            {
                return base.CreateTaskOnJobFailure;
            }
            set
            {
                base.CreateTaskOnJobFailure = value;
            }
        }
    }
}
