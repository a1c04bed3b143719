/*
 * A flow step that sends through an SMTP server supplied as an input. InputData adds High Priority
 * and an SmtpServerSettings input to the usual address, subject, body and attachment inputs, and
 * GetDataDescriptionInfo groups and orders them. Run builds the Rebex MailMessage with the
 * inherited CreateEmail, casts the SMTP Server input and passes both to
 * MailHelper.SendEmailMessage. It then returns OUTCOME_PATH.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Mapping.InputImpl;
using TorveNor.Design.Flow.Service;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.Utilities.Notification;
using TorveNor.Data.DataTypes;
using Rebex.Mail;
using TorveNor.Utilities.Data;
using TorveNor.ServiceLayer.Services.Notifications;
using TorveNor.Design.Properties;

namespace TorveNor.Design.Flow.CoreSteps
{
    [AutoRegisterStep("Send Email with Custom Server", "Communication", "Email")]
    [Writable]
    [ValidationRules]
    [ShapeImageAndColorProvider(null, "flow step images|email.svg")]
    public class SendEmailWithCustomServer : SendEmailStep
    {
        /// <summary>
        /// Hidden from the property grid because Run takes its server from the SMTP Server input.
        /// The setter still stores the value and raises a change notification.
        /// </summary>
        [PropertyHidden(true)]
        [PropertyClassification(new string[] { "SMTP Settings" }, "Use Default SMTP Settings", 0, true)]
        public override bool UseDefaultSMTPServer
        {
            get
            {
                return useDefaultSmtp;
            }
            set
            {
                useDefaultSmtp = value;
                // The string must match the property name so bound listeners refresh.
                OnPropertyChanged("UseDefaultSMTPServer");
            }
        }

        public override DataDescription[] InputData
        {
            get
            {
                return new DataDescription[]{
                    new DataDescription(new QuameVex(typeof(string)), "From"),
                    new DataDescription(new QuameVex(typeof(string)), "To", true, false),
                    new DataDescription(new QuameVex(typeof(string)), "Reply To", true, true),
                    new DataDescription(new QuameVex(typeof(string)), "CC", true, true),
                    new DataDescription(new QuameVex(typeof(string)), "BCC", true, true),
                    new DataDescription(new QuameVex(typeof(bool)), "High Priority", false, true),
                    new DataDescription(new QuameVex(typeof(string)), "Subject", false, true),
                    new DataDescription(new QuameVex(typeof(string)), "Body", false, true),
                    new DataDescription(new QuameVex(typeof(bool)), "Send as Html", false, true),
                    new DataDescription(new QuameVex(typeof(FileData)), "Attachments", true, true),
                    new DataDescription(typeof(SmtpServerSettings), "SMTP Server")
                };
            }
        }
        public override ResultData Run(StepStartData data)
        {
            MailMessage message = CreateEmail(data);
            // A direct cast: a null value gives a null server, and a value of another type throws
            // InvalidCastException.
            SmtpServerSettings server = (SmtpServerSettings)data.Data["SMTP Server"];
            
            // Any exception from sending propagates out of Run; no separate failure outcome is
            // returned.
            MailHelper.SendEmailMessage(message, server);

            // Reached only after the send call returns.
            return new ResultData(OUTCOME_PATH);
        }

        /// <summary>
        /// To, From, Subject and Body start as null constants. Send as Html and High Priority
        /// default to false, the other optional inputs start empty, and SMTP Server gets no
        /// default.
        /// </summary>
        public override IInputMapping[] DefaultInputs
        {
            get
            {
                return new IInputMapping[]
                {
                    new ConstantInputMapping{InputDataName = "To", Value = null},
                    new ConstantInputMapping{InputDataName = "From", Value = null},
                    new ConstantInputMapping{InputDataName = "Subject", Value = null},
                    new ConstantInputMapping{InputDataName = "Body", Value = null},
                    new ConstantInputMapping{InputDataName = "Send as Html", Value = false },
                    new ConstantInputMapping{InputDataName = "High Priority", Value = false },
                    new NullInputMapping{InputDataName = "Reply To"},
                    new NullInputMapping{InputDataName = "CC"},
                    new NullInputMapping{InputDataName = "BCC"},
                    new NullInputMapping{InputDataName = "Attachments"}
                };
            }
        }

        /// <summary>
        /// Returns a group name and a position value for each input. Unknown names return null
        /// rather than deferring to the base, so any other input gets no description.
        /// </summary>
        public override DataDescriptionInformation GetDataDescriptionInfo(DataDescription data)
        {
            switch (data.Name)
            {
                case "From":
                    return new DataDescriptionInformation(new string[] { "Email" }, 0);
                case "To":
                    return new DataDescriptionInformation(new string[] { "Email" }, 1);
                case "Reply To":
                    return new DataDescriptionInformation(new string[] { "Email - Addressing" }, 2);
                case "CC":
                    return new DataDescriptionInformation(new string[] { "Email - Addressing" }, 3);
                case "BCC":
                    return new DataDescriptionInformation(new string[] { "Email - Addressing" }, 4);
                case "Subject":
                    return new DataDescriptionInformation(new string[] { "Email" }, 6);
                case "High Priority":
                    // High Priority (5) sits between BCC (4) and Subject (6), so these values do
                    // not follow the InputData order.
                    return new DataDescriptionInformation(new string[] { "Email" }, 5);  
                case "Send as Html":
                    // Send as Html is the only input in the "Settings - Contents" group.
                    return new DataDescriptionInformation(new string[] { "Settings - Contents" }, 9); 
                case "Body":
                    return new DataDescriptionInformation(new string[] { "Email" }, 7);                 
                case "Attachments":
                    return new DataDescriptionInformation(new string[] { "Email" }, 8);
                case "SMTP Server":
                    return new DataDescriptionInformation(new string[] { "Email" }, 9);                
            }
            return null;
        }
    }
}
