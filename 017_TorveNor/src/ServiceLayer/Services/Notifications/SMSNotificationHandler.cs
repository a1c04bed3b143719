using System;
using System.Linq;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.Organization;
using TorveNor.ServiceLayer.Services.Portal;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.Notification;

namespace TorveNor.ServiceLayer.Services.Notifications
{
    /// <summary>
    /// Delivers a notification as a text message to every phone of the account that accepts SMS,
    /// through the carrier's email gateway (number@carrier suffix). Handlers for the same account
    /// are equal.
    /// </summary>
    public class SMSNotificationHandler : INotificationHandler
    {
        public SMSNotificationHandler(Account account)
        {
            Account = account;
        }

        public Account Account { get; private set; }

        private string AccountId
        {
            get { return Account == null ? null : Account.AccountID; }
        }

        /// <summary>
        /// Text messages go out after emails.
        /// </summary>
        public int DeliveryOrder
        {
            get { return 2; }
        }

        /// <summary>
        /// Phones without a known carrier are skipped; the text is the subject and the message
        /// text, without markup.
        /// </summary>
        public void DoNotification(NotificationMessage message)
        {
            if (Account == null)
                return;

            Phone[] phones = PhoneService.Instance.GetAllPhoneForOwner(new SystemUserContext(), Account.AccountID) ?? new Phone[0];
            SMSCarrier[] carriers = new ORM<SMSCarrier>().Fetch(false, false) ?? new SMSCarrier[0];
            string from = PortalSettingsService.GetInternalPortalSettings().DefaultEmailAddress;
            string plainText = System.Text.RegularExpressions.Regex.Replace(message.Text ?? string.Empty, "<[^>]*>", string.Empty);

            foreach (Phone phone in phones.Where(p => p.AcceptSMS && !string.IsNullOrEmpty(p.PhoneNumber)))
            {
                SMSCarrier carrier = carriers.FirstOrDefault(c => c.EntityName == phone.SmsCarrier);
                if (carrier == null || string.IsNullOrEmpty(carrier.EmailSuffix))
                    continue;
                string number = new string(phone.PhoneNumber.Where(char.IsDigit).ToArray());
                MailHelper.SendMail(from, number + "@" + carrier.EmailSuffix, message.Subject, plainText);
            }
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
            SMSNotificationHandler other = obj as SMSNotificationHandler;
            return other != null && string.Equals(AccountId, other.AccountId);
        }

        public override int GetHashCode()
        {
            return (AccountId ?? string.Empty).GetHashCode();
        }

        public override string ToString()
        {
            return "SMS: " + AccountId;
        }
    }
}
