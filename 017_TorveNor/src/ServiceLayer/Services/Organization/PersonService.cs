using System;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Design.Properties;
using System.Linq;
using System.Security.Cryptography;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.ClientEvents;
using TorveNor.Design.Flow;
using TorveNor.Data.DataTypes;
using TorveNor.ServiceLayer.Services.Portal;
using TorveNor.Utilities;

namespace TorveNor.ServiceLayer.Services.Organization
{
    /// <summary>
    /// Person services class
    /// </summary>
	[AutoRegisterService("PersonService", typeof(IPersonService))]
    public class PersonService: AuthenticatedService, IPersonService
    {        
		/// <summary>
		/// The current person service
		/// </summary>
		public static IPersonService Instance
		{
			get
			{
				// The holder's factory runs only when no IPersonService is registered, so a
				// registered implementation takes precedence over a new PersonService.
				return TorveNor.Utilities.ServicesHolder.GetService<IPersonService>(() => new PersonService());
			}
		}

        /// <summary>
        /// Person operations log under the "Account" category, the same as the phone service.
        /// </summary>
        private static Log log = new Log("Account");
		/// <summary>
		/// One shared helper serves every call, so this class only checks its arguments and logs
		/// before passing the work on.
		/// </summary>
		private static OrganizationHelper helper = new OrganizationHelper();

        /// <summary>
        /// Sets the primary email addresss to the person data
        /// </summary>
        /// <param name="context">User Context</param>
        /// <param name="ownerId">OrganizationId or PersonId</param>
        /// <param name="emailAddressId">Id of the email address to be set as primary</param>
        public void SetPrimaryEmailAddress(AbstractUserContext context, string ownerId, string emailAddressId)
        {
            log.Debug("Set email address primary for the person having id {0}", ownerId);
            // Both ids are checked before the helper is called, so a null argument raises
            // ArgumentNullException and nothing is written.
            if (ownerId == null)
                throw new System.ArgumentNullException("ownerId");
            if (emailAddressId == null)
                throw new System.ArgumentNullException("emailAddressId");

		    helper.SetPrimaryEmailAddress(context, ownerId, emailAddressId);
        }

        /// <summary>
        /// Add email address to the person 
        /// </summary>
        /// <param name="context">User Context</param>
        /// <param name="id">Person id</param>
        /// <param name="emailAddress">Email Address to be added</param>
        public void AddEmailAddress(AbstractUserContext context, string id, EmailAddress emailAddress)
        {
            log.Debug("Adding new email address to the person with id {0}", id);
            if (id == null)
                throw new System.ArgumentNullException("id");
            if (emailAddress == null)
                throw new System.ArgumentNullException("emailAddress");

            // Storing the address and linking it to the owner are both done by the helper.
            helper.AddEmailAddress(context, id, emailAddress);
        }

        /// <summary>
        /// Removes email address from the person
        /// </summary>
        /// <param name="context">User Context</param>
        /// <param name="id">Person id</param>
        /// <param name="emailAddress">Email Address to be removed</param>
        public void RemoveEmailAddress(AbstractUserContext context, string id, string emailAddress)
        {
            log.Debug("Removes email address from the person having id {0}", id);
            if (id == null)
                throw new System.ArgumentNullException("id");
            if (emailAddress == null)
                throw new System.ArgumentNullException("emailAddress");

		    helper.RemoveEmailAddress(context, id, emailAddress);
        }

        /// <summary>
        /// Get primary email address for the person
        /// </summary>
        /// <param name="context">User Context</param>
        /// <param name="id">Person id</param>
        /// <returns>Primary email Address</returns>
        public EmailAddress GetPrimaryEmailAddress(AbstractUserContext context, string id)
        {
            log.Debug("Get primary email address for the person having id {0}", id);
            if (id == null)
                throw new System.ArgumentNullException("id");

            return helper.GetPrimaryEmailAddress(context, id);
        }

        /// <summary>
        /// Gets the email address for the person
        /// </summary>
        /// <param name="context">User Context</param>
        /// <param name="id">Person id</param>
        /// <returns>Email Addresses</returns>
        public EmailAddress[] GetAllEmailAddresses(AbstractUserContext context, string id)
        {
            log.Debug("Get email addresses for the person having id {0}", id);
            if (id == null)
                throw new System.ArgumentNullException("id");

            return helper.GetAllEmailAddresses(context, id);
        }

        /// <summary>
        /// Add address to the person data
        /// </summary>
        /// <param name="context">User Context</param>
        /// <param name="id">Person Id</param>
        /// <param name="address">Address</param>
        public void AddAddress(AbstractUserContext context, string id, Address address)
        {
            log.Debug("Adding new address to the person having id {0}", id);
            // Only the address is checked here; the person id goes to the helper as given.
            if (address == null)
                throw new System.ArgumentNullException("address");

            helper.AddAddress(context, id, address);
        }

        /// <summary>
        /// Sets Primary address to the person data
        /// </summary>
        /// <param name="context">User Context</param>
        /// <param name="id">Person id</param>
        /// <param name="addressId">Id of the address to be set as primary</param>
        public void SetPrimaryAddress(AbstractUserContext context, string id, string addressId)
        {
            log.Debug("Set address primary for the person having id {0}", id);
            if (id == null)
                throw new System.ArgumentNullException("id");
            if (addressId == null)
                throw new System.ArgumentNullException("addressId");

            helper.SetPrimaryAddress(context, id, addressId);
        }

        /// <summary>
        /// Get primary address for a person
        /// </summary>
        /// <param name="context">User Context</param>
        /// <param name="id">Person id</param>
        /// <returns>Address</returns>
        public Address GetPrimaryAddress(AbstractUserContext context, string id)
        {
            log.Debug("Get primary address for the person having id {0}", id);
            if (id == null)
                throw new System.ArgumentNullException("id");

            return helper.GetPrimaryAddress(context, id);
        }

        /// <summary>
        /// Get address for a person
        /// </summary>
        /// <param name="context">User Context</param>
        /// <param name="id">Person id</param>
        /// <returns>Addresses</returns>
        public Address[] GetAddresses(AbstractUserContext context, string id)
        {
            log.Debug("Get Addresses for the person having id {0}", id);
            if (id == null)
                throw new System.ArgumentNullException("id");

            return helper.GetAddresses(context, id);
        }

        /// <summary>
        /// Set Primary PhoneNumber for the person
        /// </summary>
        /// <param name="context">User Context</param>
        /// <param name="id">Person id</param>
        /// <param name="phoneNumberID">Phone Number ID</param>
        public void SetPrimaryPhoneNumber(AbstractUserContext context, string id, string phoneNumberID)
        {
            log.Debug("Set phonenumber primary for the organization having id {0}", id);
            if (id == null)
                throw new System.ArgumentNullException("id");
            if (phoneNumberID == null)
                throw new System.ArgumentNullException("phoneNumberID");

            // Which entry counts as primary is decided by the helper; this method only checks that
            // both ids are present.
            helper.SetPrimaryPhoneNumber(context, id, phoneNumberID);
        }

        /// <summary>
        /// Add PhoneNumber for the person
        /// </summary>
        /// <param name="context">User Context</param>
        /// <param name="id">Person id</param>
        /// <param name="phoneNumber">Phone Number</param>
        public void AddPhoneNumber(AbstractUserContext context, string id, Phone phoneNumber)
        {
            log.Debug("Adding new phone number for the person having id {0}", id);
            if (id == null)
                throw new System.ArgumentNullException("id");
            if (id == null)
                throw new System.ArgumentNullException("phoneNumber");

            helper.AddPhoneNumber(context, id, phoneNumber);
        }

        /// <summary>
        /// Removes Phone Number from the person
        /// </summary>
        /// <param name="context">User Context</param>
        /// <param name="id">Person id</param>
        /// <param name="phoneNumber">Phone Number</param>
        public void RemovePhoneNumber(AbstractUserContext context, string id, string phoneNumber)
        {
            log.Debug("Removes phone Number from the person having id {0}", id);
            if (id == null)
                throw new System.ArgumentNullException("id");
            if (phoneNumber == null)
                throw new System.ArgumentNullException("phoneNumber");


		    // phoneNumber is passed as a string, and the helper decides which stored entry it
		    // matches.
		    helper.RemovePhoneNumber(context, id, phoneNumber);
        }

        /// <summary>
        /// Get primary phone number for a person
        /// </summary>
        /// <param name="context">User Context</param>
        /// <param name="id">Person id</param>
        /// <returns>Primary phone number</returns>
        public Phone GetPrimaryPhoneNumber(AbstractUserContext context, string id)
        {
            log.Debug("Get primary phone number for the person having id {0}", id);
            if (id == null)
                throw new System.ArgumentNullException("id");

            // The result may be null when the person has no phone that qualifies as primary.
            return helper.GetPrimaryPhoneNumber(context, id);
        }

        /// <summary>
        /// Get phonenumber for a person
        /// </summary>
        /// <param name="context">User Context</param>
        /// <param name="id">Person id</param>
        /// <returns>Phone Numbers</returns>
        public Phone[] GetAllPhoneNumbers(AbstractUserContext context, string id)
        {
            log.Debug("Get phonenumbers for the person having id {0}", id);
            if (id == null)
                throw new System.ArgumentNullException("id");

            return helper.GetAllPhoneNumbers(context, id);
        }

        /// <summary>
        /// Add InstantMessenger Address for the person
        /// </summary>
        /// <param name="context">User Context</param>
        /// <param name="id">Person id</param>
        /// <param name="imaddress">InstantMessenger Address</param>
        public void AddInstantMessengerAddress(AbstractUserContext context, string id, InstantMessengerAddress imaddress)
        {
            log.Debug("Adding new IM address to the person having id {0}", id);
            // Only the IM address is checked here; the person id goes to the helper as given.
            if (imaddress == null)
                throw new System.ArgumentNullException("imaddress");

            helper.AddInstantMessengerAddress(context, id, imaddress);
        }

        /// <summary>
        /// Removes im address from the person
        /// </summary>
        /// <param name="context">User Context</param>
        /// <param name="id">Person id</param>
        /// <param name="imAddress">InstantMessenger Address</param>
        public void RemoveInstantMessengerAddress(AbstractUserContext context, string id, string imAddress)
        {
            log.Debug("Removes im address from the person having id {0}", id);
            if (id == null)
                throw new System.ArgumentNullException("id");
            if (imAddress == null)
                throw new System.ArgumentNullException("imAddress");

		    helper.RemoveInstantMessengerAddress(context, id, imAddress);
        }

        /// <summary>
        /// Get InstantMessenger Address for the person
        /// </summary>
        /// <param name="context">User Context</param>
        /// <param name="id">Person id</param>
        /// <returns>InstantMessenger Addresses</returns>
        public InstantMessengerAddress[] GetInstantMessengerAddresses(AbstractUserContext context, string id)
        {
            log.Debug("Get IM addresses for the person having id {0}", id);
            if (id == null)
                throw new System.ArgumentNullException("id");

            return helper.GetInstantMessengerAddresses(context, id);
        }

        /// <summary>
        /// Add OtherContact for the person
        /// </summary>
        /// <param name="context">User Context</param>
        /// <param name="id">Person id</param>
        /// <param name="otherContact">Other Contact</param>
        public void AddOtherContact(AbstractUserContext context, string id, OtherContact otherContact)
        {
            log.Debug("Adding new other contact to the person having id {0}", id);
            // Only the contact is checked here; the person id goes to the helper as given.
            if (otherContact == null)
                throw new System.ArgumentNullException("otherContact");

            helper.AddOtherContact(context, id, otherContact);
        }

        /// <summary>
        /// Removes other contact from the person
        /// </summary>
        /// <param name="context">User Context</param>
        /// <param name="id">Person id</param>
        /// <param name="otherContact">Other Contact</param>
        public void RemoveOtherContact(AbstractUserContext context, string id, string otherContact)
        {
            log.Debug("Removes other contact from the person having id {0}", id);
            if (id == null)
                throw new System.ArgumentNullException("id");
            if (otherContact == null)
                throw new System.ArgumentNullException("otherContact");

            helper.RemoveOtherContact(context, id, otherContact);
        }

        /// <summary>
        /// Get OtherContact for the person
        /// </summary>
        /// <param name="context">User Context</param>
        /// <param name="id">Person id</param>
        /// <returns>Other Contacts</returns>
        public OtherContact[] GetOtherContacts(AbstractUserContext context, string id)
        {
            log.Debug("Get other contacts for the person having id {0}", id);
            if (id == null)
                throw new System.ArgumentNullException("id");

            return helper.GetOtherContacts(context, id);
        }

		/// <summary>
		/// Removes address from the person
		/// </summary>
		/// <param name="context">User Context</param>
		/// <param name="id">Person id</param>
		/// <param name="addressID">Address ID</param>
		public void RemoveAddress(AbstractUserContext context, string id, string addressID)
		{
			log.Debug("Removes address from the person having id {0}", id);
			if (id == null)
				throw new System.ArgumentNullException("id");
			if (addressID == null)
				throw new System.ArgumentNullException("addressID");
			
			helper.RemoveAddress(context, id, addressID);
		}

        /// <summary>
        /// Returns the email address
        /// </summary>
        /// <param name="context">User Context</param>
        /// <param name="id">Person id</param>
        /// <param name="emailAddress">Email Address</param>
        /// <returns>Email Address</returns>
		public EmailAddress GetEmailByEmailAddress(AbstractUserContext context, string id, string emailAddress)
		{
			log.Debug("Get email address for the person having id {0} and email address {1}", id, emailAddress);
			if (id == null)
				throw new System.ArgumentNullException("id");
			if (emailAddress == null)
				throw new System.ArgumentNullException("emailAddress");

			// Looks up by the address text rather than by its id, so the caller must pass the
			// exact stored address.
			return helper.GetEmailByEmailAddress(context, id, emailAddress);
        }

        /// <summary>
		/// Returns the phone number
		/// </summary>
		/// <param name="context">User Context</param>
		/// <param name="ownerId">Owner Id</param>
        /// <param name="phoneNumber">Phone Number</param>
		/// <returns>Phone</returns>
		public Phone GetPhoneByPhoneNumber(AbstractUserContext context, string ownerId, string phoneNumber)
		{
			log.Debug("Get phone number for the person having id {0} and phone number {1}", ownerId, phoneNumber);
			if (ownerId == null)
				throw new System.ArgumentNullException("ownerId");
			if (phoneNumber == null)
				throw new System.ArgumentNullException("phoneNumber");

			// Looks up by the number text rather than by its id, so the caller must pass the
			// number in the form it was stored.
			return helper.GetPhoneByPhoneNumber(context, ownerId, phoneNumber);
		}
    }
}
