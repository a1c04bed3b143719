/*
 * Header of an email: its addresses, date, subject, unique id and status flags, stored through the
 * Writable attributes and, for most members, data-contract serialization. The Display properties
 * are read-only views computed on each get from the stored addresses and date. Their setters are
 * empty, so serializers can assign them without changing any state. The Is flags at the end carry
 * no DataMember, so they are absent from data-contract output.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Utilities;

namespace TorveNor.Design.Flow.CoreSteps.EMail
{
    [Writable]
    [DataContract]
    public class EmailHeader
    {
        [WritableValue]
        [DataMember]
        public EmailAddress[] CC { get; set; }
		[WritableValue]
		[DataMember]
		public EmailDateTime Date { get; set; }
        /// <summary>
        /// Local time of Date, or DateTime.MinValue when no date is set; the empty setter drops any
        /// assigned value.
        /// </summary>
        [DataMember]
        public DateTime DisplayDate
        {
            get
            {
                if (Date != null)
                {
                    return Date.LocalTime;
                }
                return DateTime.MinValue;
            }
            set { }
        }
        [WritableValue]
        [DataMember]
        public EmailAddress[] From { get; set; }
        [WritableValue]
        [DataMember]
        public EmailAddress[] ReplyTo { get; set; }
        [WritableValue]
        [DataMember]
        public EmailAddress Sender { get; set; }
        [WritableValue]
        [DataMember]
        public string UniqueId { get; set; }
        [WritableValue]
        [DataMember]
        public string Subject { get; set; }
        [WritableValue]
        [DataMember]
        public EmailAddress[] To { get; set; }
        [WritableValue]
        [DataMember]
        public bool HasAttachments { get; set; }

        //for the Email UI
        [DataMember]
        public string DisplayTo
        {
            get
            {
                return BuildAddressDisplay(this.To);
            }
            set { }
        }
        [DataMember]
        public string DisplayCC
        {
            get
            {
                return BuildAddressDisplay(this.CC);
            }
            set { }
        }
        [DataMember]
        public string DisplaySender
        {
            // A single Sender, so this bypasses BuildAddressDisplay but keeps the same "None"
            // placeholder when it is absent.
            get
            {
                if (Sender == null)
                {
                    return "None";
                }
                return Sender.Address;
            }
            set { }
        }
        [DataMember]
        public string DisplayFrom
        {
            get
            {
                return BuildAddressDisplay(this.From);
            }
            set { }
        }
        [DataMember]
        public string DisplayReplyTo
        {
            get
            {
                return BuildAddressDisplay(this.ReplyTo);
            }
            set { }
        }

        /// <summary>
        /// Joins the Address of each entry with commas and no spaces, in array order, leaving
        /// display names out. A null or empty array gives "None", while [a@x, b@y] gives "a@x,b@y".
        /// </summary>
        private string BuildAddressDisplay(EmailAddress[] addresses)
        {
            if (addresses == null || addresses.Length == 0)
                return "None";
            List<string> displayString = new List<string>();
            foreach (EmailAddress address in addresses)
            {
                displayString.Add(address.Address);
            }
            return String.Join(",", displayString.ToArray());
        }

        [WritableValue]
        public bool IsDeleted { get; set; }
        [WritableValue]
        public bool IsDraft { get; set; }
        [WritableValue]
        public bool IsFlagged { get; set; }
        [WritableValue]
        public bool IsRecent { get; set; }
        [WritableValue]
        public bool IsSeen { get; set; }
        [WritableValue]
        public bool IsSignedOrEncrypted { get; set; }
    }
}
