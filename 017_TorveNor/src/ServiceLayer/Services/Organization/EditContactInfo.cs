/*
 * Bundles one owner's contact details into a single serializable object: the OwnerId plus arrays
 * of addresses, phones, email addresses, instant messenger addresses and other contacts. Every
 * property reads and writes its field directly, with no copying or validation. Any array stays
 * null until it is assigned.
 */
using TorveNor.Design.Properties;
using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Services.Organization
{
    [DataContract]
    public class EditContactInfo
    {
        private string ownerId;

        /// <summary>
        /// Marked PropertyHidden but still a DataMember, so it is serialized even though the
        /// property attributes hide it.
        /// </summary>
        [PropertyHidden]
        [DataMember]
        public string OwnerId
        {
            get { return ownerId; }
            set { this.ownerId = value; }
        }

        /// <summary>
        /// Null until assigned. Callers must handle both a null array and an empty one.
        /// </summary>
        private Address[] addresses;

        /// <summary>
        /// Each list gets the same "Contact Info" path, its own label and a number. Across the five
        /// lists the numbers are 0, 1, 2, 4 and 5.
        /// </summary>
        [PropertyClassification(new string[]{"Contact Info"}, "Addresses", 0)]
        [DataMember]
        public Address[] Addresses
        {
            get { return addresses; }
            set { this.addresses = value; }
        }

        private Phone[] phones;

        [PropertyClassification(new string[] { "Contact Info" }, "Phones", 1)]
        [DataMember]
        public Phone[] Phones
        {
            get { return phones; }
            set { this.phones = value; }
        }

        private EmailAddress[] emailAddresses;

        [PropertyClassification(new string[] { "Contact Info" }, "Email Addresses", 2)]
        [DataMember]
        public EmailAddress[] EmailAddresses
        {
            get { return emailAddresses; }
            set { this.emailAddresses = value; }
        }

        private InstantMessengerAddress[] instantMessengerAddresses;

        /// <summary>
        /// Numbered 4, directly after the email addresses at 2.
        /// </summary>
        [PropertyClassification(new string[] { "Contact Info" }, "Instant Messenger Addresses", 4)]
        [DataMember]
        public InstantMessengerAddress[] InstantMessengerAddresses
        {
            get { return instantMessengerAddresses; }
            set { this.instantMessengerAddresses = value; }
        }

        private OtherContact[] otherContacts;

        [PropertyClassification(new string[] { "Contact Info" }, "Other Contacts", 5)]
        [DataMember]
        public OtherContact[] OtherContacts
        {
            get { return otherContacts; }
            set { otherContacts = value; }
        }
    }
}
