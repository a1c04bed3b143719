/*
 * WCF contract for managing the contact data of one entity, chosen by the id argument: email
 * addresses, postal addresses, phone numbers, instant messenger addresses and other contacts. Each
 * operation takes the caller's AbstractUserContext first and the entity id second, and the
 * contract extends IAuthenticatedService. Adds take whole objects, while removals and primary
 * choices take strings.
 */
using System.ServiceModel;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Services.Organization
{
    /// <summary>
    /// This is the interface for a service that handles demographic information which enhaces entities with addresses
    /// </summary>
    [ServiceContract]
    public interface IBaseDemographicService : IAuthenticatedService
    {
        /// <summary>
        /// The primary is chosen by the email text itself, not by an entity id.
        /// </summary>
        [OperationContract]
        void SetPrimaryEmailAddress(AbstractUserContext context, string id, string emailAddress);

        [OperationContract]
        void AddEmailAddress(AbstractUserContext context, string id, EmailAddress emailAddress);

        /// <summary>
        /// Removal also matches on the email text.
        /// </summary>
        [OperationContract]
        void RemoveEmailAddress(AbstractUserContext context, string id, string emailAddress);

        [OperationContract]
        EmailAddress GetPrimaryEmailAddress(AbstractUserContext context, string id);

        [OperationContract]
        EmailAddress[] GetAllEmailAddresses(AbstractUserContext context, string id);

        [OperationContract]
        EmailAddress GetEmailByEmailAddress(AbstractUserContext context, string id, string emailAddress);

        /// <summary>
        /// Addresses differ from email and phone: the primary is set and removal is done by address
        /// id.
        /// </summary>
        [OperationContract]
        void AddAddress(AbstractUserContext context, string id, Address address);

        [OperationContract]
        void SetPrimaryAddress(AbstractUserContext context, string id, string addressId);

        [OperationContract]
        Address GetPrimaryAddress(AbstractUserContext context, string id);

        [OperationContract]
        Address[] GetAddresses(AbstractUserContext context, string id);

        [OperationContract]
        void RemoveAddress(AbstractUserContext context, string id, string addressID);

        /// <summary>
        /// As with email, the primary is chosen by the phone number text.
        /// </summary>
        [OperationContract]
        void SetPrimaryPhoneNumber(AbstractUserContext context, string id, string phoneNumber);

        [OperationContract]
        void AddPhoneNumber(AbstractUserContext context, string id, Phone phoneNumber);

        [OperationContract]
        void RemovePhoneNumber(AbstractUserContext context, string id, string phoneNumber);

        [OperationContract]
        Phone GetPrimaryPhoneNumber(AbstractUserContext context, string id);

        [OperationContract]
        Phone[] GetAllPhoneNumbers(AbstractUserContext context, string id);

        [OperationContract]
        Phone GetPhoneByPhoneNumber(AbstractUserContext context, string id, string phoneNumber);

        /// <summary>
        /// Instant messenger addresses have no primary slot and no single-item lookup, only add,
        /// remove and list.
        /// </summary>
        [OperationContract]
        void AddInstantMessengerAddress(AbstractUserContext context, string id, InstantMessengerAddress imAddress);

        [OperationContract]
        void RemoveInstantMessengerAddress(AbstractUserContext context, string id, string imAddress);

        [OperationContract]
        InstantMessengerAddress[] GetInstantMessengerAddresses(AbstractUserContext context, string id);

        /// <summary>
        /// Other contacts follow the same add, remove and list pattern, removed by a string value.
        /// </summary>
        [OperationContract]
        void AddOtherContact(AbstractUserContext context, string id, OtherContact otherContact);

        [OperationContract]
        void RemoveOtherContact(AbstractUserContext context, string id, string otherContact);

        [OperationContract]
        OtherContact[] GetOtherContacts(AbstractUserContext context, string id);
    }
}
