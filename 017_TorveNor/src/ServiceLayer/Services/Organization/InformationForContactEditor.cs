/*
 * Converts between domain contact records (Address, EmailAddress, InstantMessengerAddress) and
 * flat data-contract editor models, with one class per kind and a static method for each
 * direction. Data goes from the domain record into the editor model, is edited through its
 * properties, and comes back through the reverse method. The reverse method builds a new domain
 * record rather than updating an existing one. Tags and Priority exist only on the editor side and
 * no method reads or writes them, so they keep their defaults through every conversion.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;
using TorveNor.Design.Properties;

namespace TorveNor.ServiceLayer.Services.Organization
{
    /// <summary>
    /// Editor view of one postal address: the three address lines collapse into the single Address
    /// string. The PropertyClassification order argument runs 0 to 9 in declaration order under the
    /// one "Address Info" group.
    /// </summary>
    [DataContract]
    public class AddressForContactEditor
    {
        [DataMember]
        [PropertyHidden]
        public String AddressId { get; set; }

        [DataMember]
        [PropertyClassification(new string[] { "Address Info" }, "Address", 0)]
        public String Address { get; set; }

        [DataMember]
        [PropertyClassification(new string[] { "Address Info" }, "City", 1)]
        public String City { get; set; }

        [DataMember]
        [PropertyClassification(new string[] { "Address Info" }, "County", 2)]
        public String County { get; set; }

        [DataMember]
        [PropertyClassification(new string[] { "Address Info" }, "State", 3)]
        public String State { get; set; }

        [DataMember]
        [PropertyClassification(new string[] { "Address Info" }, "Zip", 4)]
        public String Zip { get; set; }

        [DataMember]
        [PropertyClassification(new string[] { "Address Info" }, "Country", 5)]
        public String Country { get; set; }

        [DataMember]
        [PropertyClassification(new string[] { "Address Info" }, "Label", 6)]
        public AddressType AddressLabel { get; set; }

        [DataMember]
        [PropertyClassification(new string[] { "Address Info" }, "Preferred Address", 7)]
        public bool IsPreferredAddress { get; set; }

        [DataMember]
        [PropertyClassification(new string[] { "Address Info" }, "Tags", 8)]
        public String Tags { get; set; }

        [DataMember]
        [PropertyClassification(new string[] { "Address Info" }, "Priority", 9)]
        public ContactInfoPriorityType Priority { get; set; }

        /// <summary>
        /// Joins the address lines that are not null or empty with ", ", e.g. "12 High St".
        /// Tags and Priority are not set and keep their defaults.
        /// </summary>
        public static AddressForContactEditor ParseAddress(Address address)
        {
            AddressForContactEditor AddressForContactEditor = new AddressForContactEditor();
            // The address argument must not be null, since its members are read directly. With all
            // three lines null or empty the join yields "", not null.
            AddressForContactEditor.Address = String.Join(", ", new[] { address.AddressLine1, address.AddressLine2, address.AddressLine3 }.Where(line => !String.IsNullOrEmpty(line)));
            AddressForContactEditor.AddressId = address.AddressId;
            // Names differ between the two shapes: TypeOfAddress becomes AddressLabel, IsPrimary
            // becomes IsPreferredAddress and PostalCode becomes Zip, and the reverse method maps
            // the same pairs back.
            AddressForContactEditor.AddressLabel = address.TypeOfAddress;
            AddressForContactEditor.City = address.City;
            AddressForContactEditor.Country = address.Country;
            AddressForContactEditor.County = address.County;
            AddressForContactEditor.IsPreferredAddress = address.IsPrimary;
            AddressForContactEditor.State = address.State;
            AddressForContactEditor.Zip = address.PostalCode;

            return AddressForContactEditor;
        }

        /// <summary>
        /// The joined Address text is split on ", " into at most three parts, which go into
        /// AddressLine1, AddressLine2 and AddressLine3; missing parts stay unset.
        /// Tags and Priority are not copied to the domain record.
        /// </summary>
        public static Address ParseAddressForContactEditor(AddressForContactEditor addressForContactEditor)
        {
            Address address = new Address();
            address.AddressId = addressForContactEditor.AddressId;
            // The limit of 3 means the last part keeps any further separators, so "A, B, C, D"
            // gives "A", "B" and "C, D". Empty lines were dropped when joining, so a record with
            // AddressLine1 "Unit 4" and AddressLine3 "Dock Rd" comes back with "Dock Rd" in
            // AddressLine2. A null Address yields an empty array, so all three lines become null.
            string[] lines = addressForContactEditor.Address == null ? new string[0] : addressForContactEditor.Address.Split(new[] { ", " }, 3, StringSplitOptions.None);
            // An Address of "" splits into one empty part, so AddressLine1 becomes "" rather than
            // null.
            address.AddressLine1 = lines.Length > 0 ? lines[0] : null;
            address.AddressLine2 = lines.Length > 1 ? lines[1] : null;
            address.AddressLine3 = lines.Length > 2 ? lines[2] : null;
            address.City = addressForContactEditor.City;
            address.Country = addressForContactEditor.Country;
            address.County = addressForContactEditor.County;
            address.IsPrimary = addressForContactEditor.IsPreferredAddress;
            address.PostalCode = addressForContactEditor.Zip;
            address.State = addressForContactEditor.State;
            address.TypeOfAddress = addressForContactEditor.AddressLabel;

            return address;
        }
    }

    /// <summary>
    /// Editor view of an email address; only EmailId and EmailAddress map to the domain record.
    /// </summary>
    [DataContract]
    public class EmailForContactEditor
    {
        [DataMember]
        [PropertyHidden]
        public string EmailId { get; set; }

        [DataMember]
        [PropertyClassification(new string[] { "Email Info" }, "Email", 0)]
        public String EmailAddress { get; set; }

        [DataMember]
        [PropertyClassification(new string[] { "Email Info" }, "Tags", 1)]
        public String Tags { get; set; }

        [DataMember]
        [PropertyClassification(new string[] { "Email Info" }, "Priority", 2)]
        public ContactInfoPriorityType Priority { get; set; }

        public static EmailForContactEditor ParseEmail(EmailAddress emailAddress)
        {
            EmailForContactEditor EmailForContactEditor = new EmailForContactEditor();
            // Only the id and the address text are copied from the domain record, so Tags on the
            // result stays null.
            EmailForContactEditor.EmailId = emailAddress.EmailId;
            EmailForContactEditor.EmailAddress = emailAddress.Address;

            return EmailForContactEditor;
        }

        public static EmailAddress ParseEmailForContactEditor(EmailForContactEditor emailForContactEditor)
        {
            // Because a new record is built, any other EmailAddress members keep their constructor
            // defaults instead of values from the record that was edited.
            EmailAddress emailAddress = new EmailAddress();
            emailAddress.EmailId = emailForContactEditor.EmailId;
            emailAddress.Address = emailForContactEditor.EmailAddress;

            return emailAddress;
        }
    }

    /// <summary>
    /// Editor view of an instant messenger account. The network type is marked PropertyHidden like
    /// the id, and it is still carried through both conversions.
    /// </summary>
    [DataContract]
    public class InstantMessengerForContactEditor
    {
        [DataMember]
        [PropertyHidden]
        public String InstantMessengerId { get; set; }

        [DataMember]
        [PropertyHidden]
        public InstantMessengerNetwork InstantMessengerType { get; set; }

        [DataMember]
        [PropertyClassification(new string[] { "Instant Messenger Info" }, "ID", 0)]
        public String InstantMessengerUserName { get; set; }

        [DataMember]
        [PropertyClassification(new string[] { "Instant Messenger Info" }, "Tags", 1)]
        public String Tags { get; set; }

        [DataMember]
        [PropertyClassification(new string[] { "Instant Messenger Info" }, "Priority", 2)]
        public ContactInfoPriorityType Priority { get; set; }

        public static InstantMessengerForContactEditor ParseIM(InstantMessengerAddress imAddress)
        {
            InstantMessengerForContactEditor IMFormContactEditor = new InstantMessengerForContactEditor();
            IMFormContactEditor.InstantMessengerId = imAddress.InstantMessengerId;
            IMFormContactEditor.InstantMessengerUserName = imAddress.InstantMessengerUserName;
            // Network is named InstantMessengerType on the editor side and is copied back
            // unchanged by ParseIMForContactEditor.
            IMFormContactEditor.InstantMessengerType = imAddress.Network;

            return IMFormContactEditor;
        }

        public static InstantMessengerAddress ParseIMForContactEditor(InstantMessengerForContactEditor imForContactEditor)
        {
            // Like the email and address converters, this returns a fresh record holding only the
            // id, user name and network.
            InstantMessengerAddress instantMessengerAddress = new InstantMessengerAddress();
            instantMessengerAddress.InstantMessengerId = imForContactEditor.InstantMessengerId;
            instantMessengerAddress.InstantMessengerUserName = imForContactEditor.InstantMessengerUserName;
            instantMessengerAddress.Network = imForContactEditor.InstantMessengerType;

            return instantMessengerAddress;
        }
    }
}
