/*
 * Maps a contact_owner record, keyed by owner ID, whose flags tell which kinds of contact data the
 * owner has: address, instant messenger, email, phone and other. ContactOwnerCreater names the SQL
 * script for the table and lists the ORM contact types tied to it.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer.Services.Folder;
using System;


namespace TorveNor.ServiceLayer.Services.Organization
{
    [ORMEntity("contact_owner")]    
    public class OwnerContactInfoData : BaseORMEntity
    {
        [ORMPrimaryKeyField]
        string ownerId;

        public string OwnerId
        {
            get { return ownerId; }
            set { ownerId = value; }
        }

        [ORMField]
        bool hasAddress;

        public bool HasAddress
        {
            get { return hasAddress; }
            set { hasAddress = value; }
        }

        /// <summary>
        /// The column is named explicitly as has_im, while the other flags use ORMField without a
        /// name.
        /// </summary>
        [ORMField("has_im")]
        bool hasIM;

        public bool HasIm
        {
            get { return hasIM; }
            set { hasIM = value; }
        }

        [ORMField]
        bool hasEmail;

        public bool HasEmail
        {
            get { return hasEmail; }
            set { hasEmail = value; }
        }


        [ORMField]
        bool hasPhone;

        public bool HasPhone
        {
            get { return hasPhone; }
            set { hasPhone = value; }
        }

        [ORMField]
        bool hasOther;

        public bool HasOther
        {
            get { return hasOther; }
            set { hasOther = value; }
        }
    }

    /// <summary>
    /// Database object descriptor pairing the creation script name with the contact entity types.
    /// </summary>
    public class ContactOwnerCreater : ORMDatabaseObject
    {
        public override string SqlScriptName { get { return "contact_owner_table.sql"; } }

        public override Type[] ORMBacisTypes
		{
			get
			{
				// Builds a new array on every read, so callers cannot change a shared list.
				return new System.Type[] { 
					typeof(Phone),
					typeof(EmailAddress), 
					typeof(Address), 
					typeof(InstantMessengerAddress),
					typeof(InstantMessengerAddress)
				};
			}
		}
	}
}
