/*
 * Two flow steps that turn one contact into recipients under the To key and then hand off to the
 * inherited send. SendEmailToContactStep uses every address in the contact's EmailAddresses.
 * SendSmsEmailToContactStep builds email-to-SMS addresses from each SMS-enabled phone and its
 * carrier's email suffix. If the contact, or its address or phone array, is missing, either step
 * logs a warning and returns OUTCOME_PATH without sending.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.Notifications;
using TorveNor.ServiceLayer.Services.Organization;
using TorveNor.ServiceLayer.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TorveNor.Design.Flow.CoreSteps
{
    [AutoRegisterStep("Send Email To Contact", "Communication", "Email")]
    [Writable]
    [ValidationRules]
    [ShapeImageAndColorProvider(null, "flow step images|email.svg")]
    public class SendEmailToContactStep
        : BaseSendEmailToContactStep
    {
        public override ResultData Run(StepStartData data)
        {
            ContactInfoOwner contactInfoOwner = data.Data["ContactInfo"] as ContactInfoOwner;
            // A null contact, a null array or an empty array skips sending, but the step still
            // returns OUTCOME_PATH so the flow continues.
            if(contactInfoOwner != null && contactInfoOwner.EmailAddresses != null && contactInfoOwner.EmailAddresses.Length > 0)
            {
                List<string> mailTo = new List<string>();
                foreach(EmailAddress emailAddress in contactInfoOwner.EmailAddresses)
                {
                    // Addresses are taken as stored, in order; duplicates are kept.
                    mailTo.Add(emailAddress.Address);
                }

                // Overwrites any existing To value before the inherited Run is called with this
                // data.
                data.Data["To"] = mailTo.ToArray();

                return base.Run(data);
            }
            else
            {
                Log log = new Log(typeof(SendEmailToContactStep));
                log.Warn("No Email address found to send email");
                return new ResultData(OUTCOME_PATH);
            }
        }
    }
    [AutoRegisterStep("Send SMS To Contact", "Communication", "Notification")]
    [Writable]
    [ValidationRules]
    public class SendSmsEmailToContactStep
        : BaseSendEmailToContactStep
    {
        public override ResultData Run(StepStartData data)
        {
            ContactInfoOwner contactInfoOwner = data.Data["ContactInfo"] as ContactInfoOwner;
            // Unlike the email step, an empty Phones array passes this check and reaches base.Run
            // with no recipients.
            if(contactInfoOwner != null && contactInfoOwner.Phones != null)
            {
                List<string> mailTo = new List<string>();
                foreach(Phone phone in contactInfoOwner.Phones)
                {
                    // A phone counts only if it has a number, has AcceptSMS set and has a carrier
                    // name that is not blank.
                    if(!String.IsNullOrEmpty(phone.PhoneNumber) && phone.AcceptSMS && !String.IsNullOrWhiteSpace(phone.SmsCarrier))
                    {
                        SMSCarrier selectedCarrier= NotificationService.Instance.GetSMSCarrierByName(new SystemUserContext(), phone.SmsCarrier);
                        // Keeps digits only, so "(555) 123-4567" becomes "5551234567".
                        string cleanPhoneNumber = new String(phone.PhoneNumber.AsEnumerable().Where(char.IsDigit).ToArray());
                        // If the service finds no carrier by that name, the phone is skipped
                        // without a warning.
                        if(selectedCarrier != null)
                        {
                            // For example, digits 5551234567 and EmailSuffix S give
                            // "5551234567@S".
                            mailTo.Add(string.Format("{0}@{1}",cleanPhoneNumber, selectedCarrier.EmailSuffix));
                        }
                    }
                }

                // This is an empty array when no phone qualified; base.Run is still called.
                data.Data["To"] = mailTo.ToArray();

                return base.Run(data);
            }
            else
            {
                Log log = new Log(typeof(SendEmailToContactStep));
                log.Warn("No Email address found to send email");
                return new ResultData(OUTCOME_PATH);
            }
        }
    }
}
