using System;
using System.ServiceModel;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Services.Organization
{
    /// <summary>
    /// Allows retrieval of and control over a directory.
    /// </summary>
    [ServiceContract]
    public interface IContactInfoService : IAuthenticatedService, IInitializableService
    {
        /// <summary>
        /// Gets all <see cref="AbstractContactEntity"/> associated with a group
        /// </summary>
        /// <param name="userContext"></param>
        /// <returns></returns>
        [OperationContract]
        AbstractContactEntity[] GetAllContactInfoForOwner(AbstractUserContext userContext, string ownerId);

        /// <summary>
        /// Creates a new contact info record
        /// </summary>
        /// <param name="userContext"></param>
        /// <param name="contactInfoEntity"></param>
        [OperationContract]
        void AddContactInfoEntity(AbstractUserContext userContext, ContactInfoEntity contactInfoEntity);

        /// <summary>
        /// Deletes an contact info entity
        /// </summary>
        /// <param name="userContext"></param>
        /// <param name="contactInfoEntity"></param>
        [OperationContract]
        void DeleteContactInfoEntity(AbstractUserContext userContext, string contactInfoEntityId);

        /// <summary>
        /// Gets an entity by its ID
        /// </summary>
        /// <param name="userContext"></param>
        /// <param name="contactInfoEntityId"></param>
        /// <returns></returns>
        [OperationContract]
        ContactInfoEntity GetContactInfoEntityById(AbstractUserContext userContext, string contactInfoEntityId);

        /// <summary>
        /// Gets an associated contact info owner with a given folder
        /// </summary>
        /// <param name="userContext"></param>
        /// <param name="folderID"></param>
        /// <returns></returns>
        [OperationContract]
        string GetContactInfoOwnerForFolder(AbstractUserContext userContext, string folderID);

        /// <summary>
        /// Gets an associated contact info owner id with a given folder
        /// </summary>
        /// <param name="userContext"></param>
        /// <param name="folderID"></param>
        /// <returns></returns>
        [OperationContract]
        string GetContactInfoOwnerIdForFolder(AbstractUserContext userContext, string folderID);

        /// <summary>
        /// Gets an associated contact info owner id with a given folder. If it does not exist then 
        /// it can be optionally created 
        /// </summary>
        /// <param name="userContext"></param>
        /// <param name="folderID"></param>
        /// <returns></returns>
        [OperationContract]
        string GetOrCreateContactInfoOwnerIdForFolder(AbstractUserContext userContext, string folderID, bool createIfDoesNotExist);

        /// <summary>
        /// Adds an address to a contact info in folder
        /// </summary>
        /// <param name="userContext"></param>
        /// <param name="folderID"></param>
        /// <param name="address"></param>
        [OperationContract]
        void AddAddressToContactInfoInFolder(AbstractUserContext userContext, string folderID, Address address);

        /// <summary>
        /// Adds a phone to a contact info in folder
        /// </summary>
        /// <param name="userContext"></param>
        /// <param name="folderID"></param>
        /// <param name="phone"></param>
        [OperationContract]
        void AddPhoneToContactInfoInFolder(AbstractUserContext userContext, string folderID, Phone phone);

        /// <summary>
        /// Adds an email to a contact info in folder
        /// </summary>
        /// <param name="userContext"></param>
        /// <param name="folderID"></param>
        /// <param name="email"></param>
        [OperationContract]
        void AddEmailToContactInfoInFolder(AbstractUserContext userContext, string folderID, EmailAddress email);

        /// <summary>
        /// Gets all the contact info for an owner. This includes entities bound by this owner
        /// and fields that this owner exposes. This method is meant to be used outside of the
        /// ContactInfo added by the owner (i.e. ContactInfoBinder Designer control).
        /// </summary>
        /// <param name="userContext">the context of the current logged in user</param>
        /// <param name="ownerID">the account/group ID that needs to be fetched based on its security</param>
        /// <returns></returns>
        [OperationContract]
        ContactInfoOwner GetContactInfoForOwner(AbstractUserContext userContext, string ownerID);

        /// <summary>
        /// Returns a rights-aware ContactInfoOwner. Which means it only has the rights that the specified 
        /// user-editable or user-runtime indicated at time of request. 
        /// </summary>
        /// <param name="userContext">the context of the current logged in user</param>
        /// <param name="ownerID">the account/group ID that needs to be fetched based on its security</param>
        /// <returns></returns>
        [OperationContract]
        ContactInfoOwner GetSecuredContactInfoForOwner(AbstractUserContext userContext, string ownerID, bool isReadonlyMode);

        /// <summary>
        /// Gets the entities by entity priority
        /// </summary>
        /// <param name="?"></param>
        /// <param name="ownerID"></param>
        /// <returns></returns>
        [OperationContract]
        AbstractContactEntity[] GetContactInfoByPreferenceOrder(AbstractUserContext userContext, string ownerID);

        /// <summary>
        /// Gets an arrays of contact details based on their preference
        /// </summary>
        /// <param name="?"></param>
        /// <param name="ownerID"></param>
        /// <returns></returns> 
        [OperationContract]
        String[] GetContactSummariesByPreferenceOrder(AbstractUserContext userContext, string ownerID);

        /// <summary>
        /// Gets a contact info object by ID
        /// </summary>
        /// <param name="userContext"></param>
        /// <param name="ownerID"></param>
        /// <returns></returns>
        [OperationContract]
        AbstractContactEntity GetContactEntityByContactInfoID(AbstractUserContext userContext, string contactInfoID);

        /// <summary>
        /// Gets the contact info settings object
        /// </summary>
        /// <param name="userContext"></param>
        /// <returns></returns>
        [OperationContract]
        ContactInfoSettings GetContactInfoSettings(AbstractUserContext userContext);
    }
}
