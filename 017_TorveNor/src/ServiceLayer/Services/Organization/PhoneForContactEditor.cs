/*
 * Holds a phone's fields in a data-contract form for a contact editor and converts them to and
 * from the domain Phone. The classification attributes group the visible fields under "Phone Info"
 * in order 0 to 6. The hidden-by attributes tie visibility to PhoneType or HasExtension. The two
 * static methods mirror each other over the same five fields.
 */
using TorveNor.Design.Properties;
using System.Runtime.Serialization;
using System.Web;

namespace TorveNor.ServiceLayer.Services.Organization
{
    [DataContract]
    public class PhoneForContactEditor
    {
        [DataMember]
        [PropertyHidden]
        public string PhoneId { get; set; }

        [DataMember]
        [PropertyHidden]
        public PhoneType PhoneType { get; set; }

        [DataMember]
        [PropertyClassification(new[] { "Phone Info" }, "Number", 0)]
        public string Number { get; set; }

        /// <summary>
        /// Visibility depends on whether PhoneType equals Mobile; HasExtension below uses the same
        /// rule.
        /// </summary>
        [DataMember]
        [PropertyClassification(new[] { "Phone Info" }, "SMS Capable", 1)]
        [PropertyHiddenByValue("PhoneType", PhoneType.Mobile, false)]
        public bool IsSMSCapable { get; set; }

        [DataMember]
        [PropertyClassification(new[] { "Phone Info" }, "Has Extension", 2)]
        [PropertyHiddenByValue("PhoneType", PhoneType.Mobile, false)]
        public bool HasExtension { get; set; }

        /// <summary>
        /// Visibility follows the HasExtension flag above.
        /// </summary>
        [DataMember]
        [PropertyClassification(new[] { "Phone Info" }, "Extension", 3)]
        [BooleanPropertyHidden("HasExtension", false)]
        public string Extension { get; set; }

        [DataMember]
        [PropertyClassification(new[] { "Phone Info" }, "Preferred Voice Contact", 4)]
        public bool IsPreferredVoiceContact { get; set; }

        [DataMember]
        [PropertyClassification(new[] { "Phone Info" }, "Tags", 5)]
        public string Tags { get; set; }

        [DataMember]
        [PropertyClassification(new[] { "Phone Info" }, "Priority", 6)]
        public ContactInfoPriorityType Priority { get; set; }

        /// <summary>
        /// Copies only PhoneId, number, SMS flag, primary flag and type, so HasExtension,
        /// Extension, Tags and Priority keep their defaults (false, null, null and the enum's zero
        /// value). A null phone throws NullReferenceException at the first member read.
        /// </summary>
        public static PhoneForContactEditor ParsePhone(Phone phone)
        {
            PhoneForContactEditor phoneContactEditor = new PhoneForContactEditor
            {
                PhoneId = phone.PhoneId,
                Number = phone.PhoneNumber,
                IsSMSCapable = phone.AcceptSMS,
                IsPreferredVoiceContact = phone.IsPrimary,
                PhoneType = phone.TypeOfPhone
            };

            return phoneContactEditor;
        }

        /// <summary>
        /// Inverse of ParsePhone over the same five fields, so values set in HasExtension,
        /// Extension, Tags or Priority are not carried into the returned Phone.
        /// </summary>
        public static Phone ParsePhoneForContactEditor(PhoneForContactEditor phoneForContactEditor)
        {
            Phone phone = new Phone
            {
                PhoneId = phoneForContactEditor.PhoneId,
                PhoneNumber = phoneForContactEditor.Number,
                AcceptSMS = phoneForContactEditor.IsSMSCapable,
                IsPrimary = phoneForContactEditor.IsPreferredVoiceContact,
                TypeOfPhone = phoneForContactEditor.PhoneType
            };

            return phone;
        }
    }
}
