/*
 * Holds one contact entry that belongs to an owner through OwnerID and is keyed by its own
 * ContactInfoID. The ORM and writable attributes sit on the private fields, and the public
 * properties only read and write those fields. ContactPreferenceOrder starts at -1 until a caller
 * sets it.
 */
using System.Runtime.Serialization;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.Utilities.Data;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Properties;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Services.Organization
{
    /// <summary>
    /// DataContract serializes the DataMember properties below, and ORMEntity ties the class to
    /// "contact_info".
    /// </summary>
    [DataContract]
    [Writable]
    [TorveNor.Data.ORMapper.ORMEntity("contact_info")]
    [Exportable]
    public class ContactInfo : BaseORMEntity
    {
        /// <summary>
        /// Primary key, mapped to the contact_info_id column. Nothing here generates or checks it.
        /// </summary>
        [WritableValue]
        [ORMPrimaryKeyField("contact_info_id")]
        private string contactInfoID;

        /// <summary>
        /// Indexed as owner_id_INDEX and converted with KeyFieldConverter. Nothing in this class
        /// checks that it names an existing owner.
        /// </summary>
        [WritableValue]
        [ORMFieldIndex("owner_id_INDEX", false)]
        [ORMField(typeof(KeyFieldConverter))]
        private string ownerID;

        /// <summary>
        /// The enum value goes through EnumFieldConverter rather than being stored directly.
        /// </summary>
        [WritableValue]
        [ORMField(typeof(EnumFieldConverter))]
        private ContactInfoType contactInfoType;
        
        /// <summary>
        /// Starts at -1, which the property summary defines as "does not matter".
        /// </summary>
        [WritableValue]
        [ORMField]
        private int contactPreferenceOrder = -1;

        [DataMember]
        public string ContactInfoID
        {
            get { return contactInfoID; }
            set { this.contactInfoID = value; }
        }

        [DataMember]
        public string OwnerID
        {
            get { return ownerID; }
            set { this.ownerID = value; }
        }

        [DataMember]
        public ContactInfoType ContactInfoType
        {
            get { return contactInfoType; }
            set { this.contactInfoType = value; }
        }

        /// <summary>
        /// The order the ContactInfo will appear in suggestions. 
        /// -1 if does not matter.
        /// </summary>
        [DataMember]
        public int ContactPreferenceOrder
        {
            get { return contactPreferenceOrder; }
            set { this.contactPreferenceOrder = value; }
        }
    }
}
