/*
 * Carries an Exchange contact as a serializable, writable data object. The constructor copies the
 * Id, the names and the first email slot from a Contact, and ContactSteps writes the same fields
 * back on update.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using Microsoft.Exchange.WebServices.Data;
using System;
using System.Linq;
using System.Runtime.Serialization;

namespace Decisions.Exchange
{
    [DataContract]
    [Writable]
    public class ExchangeContact
    {
        [DataMember]
        [WritableValue]
        public string Id { get; set; }
        [DataMember]
        [WritableValue]
        public string DisplayName { get; set; }
        [DataMember]
        [WritableValue]
        public string GivenName { get; set; }
        [DataMember]
        [WritableValue]
        public string Surname { get; set; }
        [DataMember]
        [WritableValue]
        public string EmailAddress { get; set; }

        public ExchangeContact()
        {
        }

        public ExchangeContact(Contact c)
        {
            // Id stays null when the contact has no UniqueId.
            if (c.Id != null && !string.IsNullOrEmpty(c.Id.UniqueId))
                Id = c.Id.UniqueId.ToString();
            DisplayName = c.DisplayName;
            GivenName = c.GivenName;
            Surname = c.Surname;
            // EmailAddress stays null when EmailAddress1 holds nothing; other email slots are
            // never copied.
            if (c.EmailAddresses.Contains(EmailAddressKey.EmailAddress1))
                EmailAddress = c.EmailAddresses[EmailAddressKey.EmailAddress1].Address;
        }
    }
}
