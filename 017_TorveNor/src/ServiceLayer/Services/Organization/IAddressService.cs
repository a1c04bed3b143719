using System;
using System.ServiceModel;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Services.Organization
{
    /// <summary>
    /// This service is used for the address binder designer control. It is used for getting/saving all addresses associated with a user.
    /// </summary>
    [ServiceContract]
    public interface IAddressService : IAuthenticatedService
    {
        /// <summary>
        /// Gets an address by its ID
        /// </summary>
        /// <param name="userContext"></param>
        /// <param name="addressID"></param>
        /// <returns></returns>
        [OperationContract]
        Address GetByID(AbstractUserContext userContext, string addressID);

        /// <summary>
        /// Retrieves all the <see cref="Address"/> associates with the specified owner.
        /// </summary>
        /// <param name="userContext"></param>
        /// <param name="ownerId"></param>
        /// <returns></returns>
        [OperationContract]
        Address[] GetAllAddressesForOwner(AbstractUserContext userContext, string ownerId);

        /// <summary>
        /// Gets all the addresses associated with an owner by parsing a security policy.
        /// </summary>
        /// <param name="userContext">the contextual user that is requesting the permission tree</param>
        /// <param name="ownerID">The account/group that this tree will represent</param>
        /// <param name="isReadonlyMode">Indicates if user is requesting write permissions. If user is locked out of "WRITE", "DENIED" status, then they can see only what they are allowed to view but no more.</param>
        /// <returns></returns>
        [OperationContract]
        Address[] GetPermittedAddressesForOwner(AbstractUserContext userContext, string ownerID, bool isReadonlyMode);


        /// <summary>
        /// Saves the address
        /// </summary>
        /// <param name="userContext"></param>
        /// <param name="address"></param>
        [OperationContract]
        void Save(AbstractUserContext userContext, Address address);

        /// <summary>
        /// Gets the address for contact info.
        /// </summary>
        /// <param name="userContext"></param>
        /// <param name="contactInfoId">The contact info id.</param>
        /// <returns></returns>
        [OperationContract]
        Address GetAddressForContactInfo(AbstractUserContext userContext, string contactInfoId);

        /// <summary>
        /// Adds the address and associates it with the given owner ID.
        /// </summary>
        [OperationContract]
        void AddAddress(AbstractUserContext userContext, Address address, string ownerId);

        /// <summary>
        /// Variant of AddAddress that goes through an auto-add check before adding. The signature
        /// is identical, so callers choose the behaviour only by the method name.
        /// </summary>
        [OperationContract]
        void AddAddressCheckAutoAdd(AbstractUserContext userContext, Address address, string ownerId);

        /// <summary>
        /// Updates the address.
        /// </summary>
        /// <param name="userContext">The user context.</param>
        /// <param name="address">The address.</param>
        /// <param name="ownerId">The owner id.</param>
        [OperationContract]
        void UpdateAddress(AbstractUserContext userContext, Address address, string ownerId);

        /// <summary>
        /// Adds an address entity via it's editor
        /// </summary>
        /// <param name="userContext"></param>
        /// <param name="editorID"></param>
        /// <param name="ownerID"></param>
        [OperationContract]
        Address AddAddressFromEditorContext(AbstractUserContext userContext, String editorID, string ownerID);

        /// <summary>
        /// Deletes address without raising any events
        /// This method is used within model runner and SHOULD NOT BE USED IN YOUR FLOWS AND SUBFLOWS
        /// </summary>
        /// <param name="address"></param>
        [OperationContract]
        void DeleteAddress(AbstractUserContext userContext, Address address);

        /// <summary>
        /// Delete all address for owner without raising any events
        /// This method is used within model runner and SHOULD NOT BE USED IN YOUR FLOWS AND SUBFLOWS
        /// </summary>
        /// <param name="ownerId"></param>
        [OperationContract]
        void DeleteAllAddressForOwner(AbstractUserContext userContext, string ownerId);

        /// <summary>
        /// Gets an owner's primary address
        /// </summary>
        /// <param name="ownerId"></param>
        /// <returns></returns>
        [OperationContract]
        Address GetPrimaryAddressForOwner(AbstractUserContext userContext, string ownerId);

        /// <summary>
        /// Gets an owner's primary address. If does not exist grabs the first one.
        /// </summary>
        /// <param name="ownerId"></param>
        /// <returns></returns>
        [OperationContract]
        Address GetPrimaryOrFirstAddressForOwner(AbstractUserContext userContext, string ownerId);
        
        /// <summary>
        /// Gets the address detail lists.
        /// </summary>
        /// <param name="userContext"></param>
        /// <returns></returns>
        [OperationContract]
        AddressDetailOwner GetAddressDetailLists(AbstractUserContext userContext);
    }
}
