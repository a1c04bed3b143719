/*
 * A flow step that emails arrays of contacts in three roles. The To, CC and BCC contact inputs are
 * each flattened into a string array of addresses under the plain To, CC and BCC keys, and then
 * the inherited SendEmailStep.Run sends. A boolean input limits every role to addresses whose
 * ContactPriorityOrder is 0. Run sends only when at least one To contact has a usable address
 * under that rule; otherwise it returns OUTCOME_PATH without sending.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.Utilities.Data;
using TorveNor.Data.DataTypes;
using TorveNor.Design.Flow.Mapping.InputImpl;
using TorveNor.ServiceLayer.Services.Organization;
using System;
using System.Linq;
using System.Collections.Generic;

namespace TorveNor.Design.Flow.CoreSteps
{
    [AutoRegisterStep("Send Email To Multiple Contacts", "Communication", "Email")]
    [Writable]
    [ValidationRules]
    [ShapeImageAndColorProvider(null, "flow step images|email.svg")]
    public class SendEmailToMultipleContacts : SendEmailStep
    {
        /// <summary>
        /// These input names are also keys into data.Data. They differ from the To, CC and BCC keys
        /// that PopulateEmailsForContacts writes, so the contact arrays and address arrays coexist.
        /// </summary>
        private const string SEND_EMAIL_TO_PRIMARY_ADDRESS_ONLY = "Send Email To Primary Email Address Only";
        private const string TO_CONTACT_INFOS = "To Contacts";
        private const string CC_CONTACT_INFOS = "CC Contacts";
        private const string BCC_CONTACT_INFOS = "Bcc Contacts";

        public override DataDescriptionInformation GetDataDescriptionInfo(DataDescription data)
        {
            // All four custom inputs go in the Email group with the same value 1; other inputs
            // defer to the base.
            if (data.Name == TO_CONTACT_INFOS || data.Name == CC_CONTACT_INFOS || data.Name == BCC_CONTACT_INFOS || data.Name == SEND_EMAIL_TO_PRIMARY_ADDRESS_ONLY)
            {
                return new DataDescriptionInformation(new string[] { "Email" }, 1);
            }
            return base.GetDataDescriptionInfo(data);
        }

        public override DataDescription[] InputData
        {
            get
            {
                // Run reads each contact input with an as-cast to ContactInfoOwner[]. Any other
                // value becomes null and produces an empty address list.
                return new DataDescription[]{
                    new DataDescription(new QuameVex(typeof(string)), "From"),
                    new DataDescription(new QuameVex(typeof(ContactInfoOwner)), TO_CONTACT_INFOS, true, false),
                    new DataDescription(new QuameVex(typeof(string)), "Reply To", true, true),
                    new DataDescription(new QuameVex(typeof(ContactInfoOwner)), CC_CONTACT_INFOS, true, false),
                    new DataDescription(new QuameVex(typeof(ContactInfoOwner)), BCC_CONTACT_INFOS, true, false),
                    new DataDescription(new QuameVex(typeof(string)), "Subject", false, true),
                    new DataDescription(new QuameVex(typeof(bool)), "Send as Html"),
                    new DataDescription(new QuameVex(typeof(string)), "Body", false, true),
                    new DataDescription(new QuameVex(typeof(FileData)), "Attachments", true, true),
                    new DataDescription(new QuameVex(typeof(bool)),SEND_EMAIL_TO_PRIMARY_ADDRESS_ONLY)
                };
            }
        }

        public override ResultData Run(StepStartData data)
        {
            // All three roles are filled before the send check, so CC and BCC are written even
            // when the step does not send.
            ContactInfoOwner[] contactInfoOwner = data.Data[TO_CONTACT_INFOS] as ContactInfoOwner[];
            PopulateEmailsForContacts(data, contactInfoOwner, "To");

            ContactInfoOwner[] ccContactInfoOwner = data.Data[CC_CONTACT_INFOS] as ContactInfoOwner[];
            PopulateEmailsForContacts(data, ccContactInfoOwner, "CC");

            ContactInfoOwner[] bccContactInfoOwner = data.Data[BCC_CONTACT_INFOS] as ContactInfoOwner[];
            PopulateEmailsForContacts(data, bccContactInfoOwner, "BCC");

            // Gives one true entry per To contact that has at least one address. For example,
            // three contacts where one has none give two entries.
            var toAddress = (contactInfoOwner ?? new ContactInfoOwner[] {}).Select(a => (a.EmailAddresses ?? new EmailAddress[] {}).Any()).Where(s => s);
            // Convert.ToBoolean(null) is false, so when the flag is unset all addresses count.
            if (Convert.ToBoolean(data.Data[SEND_EMAIL_TO_PRIMARY_ADDRESS_ONLY]))
                toAddress = (contactInfoOwner ?? new ContactInfoOwner[] { }).Select(a => (a.EmailAddresses ?? new EmailAddress[] { }).Any(s => s.ContactPriorityOrder == 0)).Where(s => s);

            // The non-short-circuit & evaluates both sides. toAddress already handles a null
            // array, so a null To array simply makes this false.
            if ((contactInfoOwner != null) & (toAddress.Any()))
            {
                return base.Run(data);
            }
            else
                return new ResultData(OUTCOME_PATH);

        }

        /// <summary>
        /// Gathers the addresses of all contacts, in order, into data.Data[dataValue]. A null array
        /// yields an empty array, so each role key is always set.
        /// </summary>
        private void PopulateEmailsForContacts(StepStartData data, ContactInfoOwner[] contactInfoOwner, string dataValue)
        {
           List<string> contactInfoList = new List<string>();
            foreach (ContactInfoOwner contactInfo in contactInfoOwner ?? new ContactInfoOwner[] { })
            {
                // A contact with null EmailAddresses counts as having none: a warning is logged
                // and nothing is added.
                EmailAddress[] emailAddresses = contactInfo.EmailAddresses ?? new EmailAddress[] { };
                if (Convert.ToBoolean(data.Data[SEND_EMAIL_TO_PRIMARY_ADDRESS_ONLY]))
                {
                    emailAddresses = emailAddresses.Where(c => c.ContactPriorityOrder == 0).ToArray() ;
                }
                // Inside the loop contactInfoOwner is already non-null, so only the filtered
                // address count decides.
                if (contactInfoOwner != null && emailAddresses.Length > 0)
                {
                    contactInfoList.AddRange(emailAddresses.Select(emailAddress => emailAddress.Address));
                }
                else
                {
                    Log log = new Log(typeof(SendEmailToContactStep));
                    log.Warn("No Email address found to send email");
                }
            }
            // Duplicates within and across roles are kept.
            data.Data[dataValue] = contactInfoList.ToArray();
        }

        /// <summary>
        /// Subject is merged as plain text and Body as HTML, and Send as Html defaults to true to
        /// match. CC, BCC, Reply To and Attachments start empty, the primary-only flag starts
        /// false, and From and To get no default here.
        /// </summary>
        public override IInputMapping[] DefaultInputs
        {
            get
            {
                return new IInputMapping[]
                {
                    new MergeStringInputMapping{InputDataName = "Subject", MergeResultType = MergeDataType.PlainText},
                    new MergeStringInputMapping{InputDataName = "Body", MergeResultType = MergeDataType.Html},
                    new NullInputMapping{InputDataName = "Reply To"},
                    new NullInputMapping{InputDataName = CC_CONTACT_INFOS},
                    new NullInputMapping{InputDataName = BCC_CONTACT_INFOS},
                    new NullInputMapping{InputDataName = "Attachments"},
                    new ConstantInputMapping{InputDataName = "Send as Html", Value = true },
                    new ConstantInputMapping{InputDataName = SEND_EMAIL_TO_PRIMARY_ADDRESS_ONLY, Value = false }
                };
            }
        }
    }
}
