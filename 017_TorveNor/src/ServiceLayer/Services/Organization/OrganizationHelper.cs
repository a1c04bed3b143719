/*
 * Stores and looks up an owner's contact records (email addresses, postal addresses, phone
 * numbers, instant messenger addresses and other contacts), each through its own ORM and tied to
 * the owner by an owner ID. Add methods stamp the given id onto the record before storing it.
 * Lookups filter on owner_id through a KeyFieldConverter. The primary lookups also require
 * is_primary to be true and return the first match or null. Setting a primary gives a record the
 * highest contact priority ID from ContactPriorityService: email goes through EmailAddressService,
 * an address updates an existing record, and a phone is stored as a new record.
 */
using System;
using System.Linq;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;


namespace TorveNor.ServiceLayer.Services.Organization
{
    public class OrganizationHelper : AuthenticatedService,  IBaseDemographicService
    {   

        #region Get Stored Objects
        /// <summary>
        /// Each call builds a fresh ORM&lt;T&gt;. No mapper instance is kept in a field, so every
        /// operation works on its own instance.
        /// </summary>
        static ORM<EmailAddress> GetEmailORM()
        {
            return  new ORM<EmailAddress> ( );
        }
        static ORM<Address> GetAddressORM()
        {
            return new ORM<Address>( );
        }
        static ORM<Phone> GetPhoneORM()
        {
            return new ORM<Phone>( );
        }
        static ORM<InstantMessengerAddress> GetIMAddressORM()
        {
            return new ORM<InstantMessengerAddress>( );
        }
        static ORM<OtherContact> GetOtherContactORM()
        {
            return new ORM<OtherContact>( );
        }
        #endregion





        #region IBaseDemographicService Members

        /// <summary>
        /// Builds a new EmailAddress carrying the highest contact priority ID for the context and
        /// hands it, with the owner ID, to EmailAddressService rather than to GetEmailORM. Email
        /// records the owner already has are not looked up or changed here.
        /// </summary>
        public void SetPrimaryEmailAddress(AbstractUserContext context, string ownerId, string emailAddress)
        {
            EmailAddress email = new EmailAddress();
            email.Address = emailAddress;
            email.ContactPriorityID = ContactPriorityService.Instance.GetHighestContactPriorityID(context);
            email.OwnerID = ownerId;

            EmailAddressService.Instance.AddEmailAddress(context, email, ownerId);
        }


        /// <summary>
        /// Replaces whatever OwnerID the caller set with id, so the passed object is changed in
        /// place before it is stored.
        /// </summary>
        public void AddEmailAddress(AbstractUserContext context, string id, EmailAddress emailAddress)
        {
            emailAddress.OwnerID = id;
            GetEmailORM().Store(emailAddress);
        }

        public void RemoveEmailAddress(AbstractUserContext context, string id, string emailAddress)
        {
            // The string passed is used directly as the key for Delete, and id plays no part in
            // the call.
            GetEmailORM().Delete (emailAddress);
        }

        public EmailAddress GetPrimaryEmailAddress(AbstractUserContext context, string id)
        {
            // Both conditions must hold: owner_id equals id, converted by KeyFieldConverter, and
            // is_primary is true. When several rows match, the first element of the fetched array
            // is returned; when none match, the result is null.
            var addresses = GetEmailORM().Fetch(                    new FieldWhereCondition("owner_id", QueryMatchType.Equals, id) { FieldConverter = new KeyFieldConverter() },
                                                                     new FieldWhereCondition("is_primary", QueryMatchType.Equals, true));

            if (addresses.Length > 0)
                return addresses[0];

            return null;
        }

        public EmailAddress[] GetAllEmailAddresses(AbstractUserContext context, string id)
        {
            // Only the owner condition is applied, so primary and non-primary records come back
            // together.
            return GetEmailORM().Fetch(new FieldWhereCondition("owner_id", QueryMatchType.Equals, id) { FieldConverter = new KeyFieldConverter() });
        }

        public void AddAddress(AbstractUserContext context, string id, Address address)
        {
            address.OwnerID = id;
            GetAddressORM().Store(address);
        }

        public void SetPrimaryAddress(AbstractUserContext context, string id, string addressId)
        {
            // If nothing exists under addressId, the method returns without any change or error.
            // Otherwise the stored address is fetched, given the highest contact priority ID and
            // stored again. The address's owner is not compared with id.
            var store = GetAddressORM();
            if (store.Exists(addressId))
            {
                var existingAddress = store.Fetch ( addressId );
                existingAddress.ContactPriorityID = ContactPriorityService.Instance.GetHighestContactPriorityID(context);
                store.Store(existingAddress);
            }
        }

        public Address GetPrimaryAddress(AbstractUserContext context, string id)
        {
            // Same pattern as GetPrimaryEmailAddress: it filters by owner and is_primary true,
            // then returns the first match or null.
            var addresses = GetAddressORM().Fetch(new FieldWhereCondition ( "owner_id", QueryMatchType.Equals, id) { FieldConverter = new KeyFieldConverter() },
                                                  new FieldWhereCondition("is_primary", QueryMatchType.Equals, true));

            if (addresses.Length > 0)
                return addresses[0];

            return null;
        }

        public Address[] GetAddresses(AbstractUserContext context, string id)
        {
            // Returns every address for the owner regardless of its primary flag.
            return GetAddressORM().Fetch(new FieldWhereCondition("owner_id", QueryMatchType.Equals, id) { FieldConverter = new KeyFieldConverter() });
        }

        public void RemoveAddress(AbstractUserContext context, string id, string addressID)
        {
            // Deletes by addressID alone, and id is not consulted.
            GetAddressORM().Delete ( addressID ) ;
        }

        
        public void SetPrimaryPhoneNumber(AbstractUserContext context, string id, string phoneNumber)
        {
            // Creates and stores a new Phone with the given number, owner and highest priority ID
            // instead of updating a phone that is already stored.
            var store = GetPhoneORM();
            Phone newPrimaryPhone = new Phone();
            newPrimaryPhone.PhoneNumber = phoneNumber;
            newPrimaryPhone.ContactPriorityID = ContactPriorityService.Instance.GetHighestContactPriorityID(context);
            newPrimaryPhone.OwnerID = id;
            store.Store(newPrimaryPhone);
        }


        public void AddPhoneNumber(AbstractUserContext context, string id, Phone phoneNumber)
        {
            // The caller's OwnerID is overwritten with id before storing.
            phoneNumber.OwnerID = id;
            GetPhoneORM().Store(phoneNumber);
        }

        public void RemovePhoneNumber(AbstractUserContext context, string id, string phoneNumber)
        {
            // The phoneNumber argument is treated as the record key for Delete, not matched
            // against the phone_number column.
            GetPhoneORM().Delete ( phoneNumber ) ;
        }

        public Phone GetPrimaryPhoneNumber(AbstractUserContext context, string id)
        {
            // Owner plus is_primary true; the first match wins, and null is returned when no row
            // matches.
            var phones = GetPhoneORM().Fetch(new FieldWhereCondition("owner_id", QueryMatchType.Equals, id) { FieldConverter = new KeyFieldConverter() },
                                             new FieldWhereCondition("is_primary", QueryMatchType.Equals, true));

            if (phones.Length > 0)
                return phones[0];

            return null;

        }

        public Phone[] GetAllPhoneNumbers(AbstractUserContext context, string id)
        {
            return GetPhoneORM().Fetch(new FieldWhereCondition("owner_id", QueryMatchType.Equals, id) { FieldConverter = new KeyFieldConverter() });
        }

        public void AddInstantMessengerAddress(AbstractUserContext context, string id, InstantMessengerAddress imAddress)
        {
            // Sets the owner on the given object, then stores it.
            imAddress.OwnerID = id;
            GetIMAddressORM().Store(imAddress);
        }

        public void RemoveInstantMessengerAddress(AbstractUserContext context, string id, string imAddress)
        {
            // Deletes by the given key, and id is unused by the call.
            GetIMAddressORM().Delete(imAddress);
        }

        public InstantMessengerAddress[] GetInstantMessengerAddresses(AbstractUserContext context, string id)
        {
            return GetIMAddressORM().Fetch(new FieldWhereCondition("owner_id", QueryMatchType.Equals, id) { FieldConverter = new KeyFieldConverter() });
        }
        
        /// <summary>
        /// Sets the owner on the given object, then stores it.
        /// </summary>
        public void AddOtherContact(AbstractUserContext context, string id, OtherContact otherContact)
        {
            otherContact.OwnerID = id;
            GetOtherContactORM().Store(otherContact);
        }

        public void RemoveOtherContact(AbstractUserContext context, string id, string otherContact)
        {
            GetOtherContactORM().Delete(otherContact);
        }

        public OtherContact[] GetOtherContacts(AbstractUserContext context, string id)
        {
            return GetOtherContactORM().Fetch(new FieldWhereCondition("owner_id", QueryMatchType.Equals, id) { FieldConverter = new KeyFieldConverter() });
        }

        /// <summary>
        /// Matches the owner and the exact email_address value. FirstOrDefault yields null when no
        /// row matches and the first row when several do.
        /// </summary>
        public EmailAddress GetEmailByEmailAddress(AbstractUserContext context, string id, string emailAddress)
        {
            return GetEmailORM().Fetch(new FieldWhereCondition("owner_id", QueryMatchType.Equals, id) { FieldConverter = new KeyFieldConverter() },
                                                                     new FieldWhereCondition("email_address", QueryMatchType.Equals, emailAddress)).FirstOrDefault();
        }

        /// <summary>
        /// Filters on owner_id, like the other lookups.
        /// </summary>
        public Phone GetPhoneByPhoneNumber(AbstractUserContext context, string ownerId, string phoneNumber)
        {
            // The number is compared as given with Equals; no formatting or normalization is
            // applied before the query, and null is returned when nothing matches.
            return GetPhoneORM().Fetch(new FieldWhereCondition("owner_id", QueryMatchType.Equals, ownerId) { FieldConverter = new KeyFieldConverter() },
                                    new FieldWhereCondition("phone_number", QueryMatchType.Equals, phoneNumber)).FirstOrDefault();
        }

        #endregion
    }
}
