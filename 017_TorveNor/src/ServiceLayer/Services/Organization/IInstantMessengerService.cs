using System;
using System.ServiceModel;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Services.Organization
{
    /// <summary>
    /// This service is used for the InstantMessengerAddress binder designer control. It is used for getting/saving all InstantMessengerAddress associated with a user.
    /// </summary>
    [ServiceContract]
    public interface IInstantMessengerService : IInitializableService, IAuthenticatedService
    {
        /// <summary>
        /// Gets a specific instant messenger entity by its unique ID.
        /// </summary>
        /// <param name="userContext"></param>
        /// <param name="messengerID"></param>
        /// <returns></returns>
        [OperationContract]
        InstantMessengerAddress GetByID(AbstractUserContext userContext, string messengerID);

        /// <summary>
        /// Gets all the instant messengers associated with a user
        /// </summary>
        /// <param name="userContext"></param>
        /// <param name="contactInfoId"></param>
        /// <returns></returns>
        [OperationContract]
        InstantMessengerAddress[] GetAllInstantMessengerForOwner(AbstractUserContext userContext, string contactInfoId);

        /// <summary>
        /// Gets all the instant messenger associated with an owner by parsing a security policy.
        /// </summary>
        /// <param name="userContext">the contextual user that is requesting the permission tree</param>
        /// <param name="ownerID">The account/group that this tree will represent</param>
        /// <param name="isReadonlyMode">Indicates if user is requesting write permissions. If user is locked out of "WRITE", "DENIED" status, then they can see only what they are allowed to view but no more.</param>
        /// <returns></returns>
        [OperationContract]
        InstantMessengerAddress[] GetPermittedInstantMessengerAddressesForOwner(AbstractUserContext userContext,string ownerID,bool isReadonlyMode);

        /// <summary>
        /// Adds an instant messenger address
        /// </summary>
        /// <param name="userContext"></param>
        /// <param name="instantMessengerAddress"></param>
        [OperationContract]
        void AddInstantMessengerAddress(AbstractUserContext userContext, InstantMessengerAddress instantMessengerAddress, string ownerId);

        /// <summary>
        /// Gets the instant messenger address for contact info.
        /// </summary>
        /// <param name="userContext"></param>
        /// <param name="contactInfoId">The contact info id.</param>
        /// <returns></returns>
        [OperationContract]
        InstantMessengerAddress GetInstantMessengerAddressForContactInfo(AbstractUserContext userContext, string contactInfoId);
 

        /// <summary>
        /// Saves the instant messenger address.
        /// </summary>
        /// <param name="address">The address.</param>
        [OperationContract]
        void Save(AbstractUserContext userContext, InstantMessengerAddress instantMessengerAddress);

        /// <summary>
        /// Updates the instant messenger address.
        /// </summary>
        /// <param name="userContext">The user context.</param>
        /// <param name="instantMessengerAddress">The instant messenger address.</param>
        /// <param name="ownerId">The owner id.</param>
        [OperationContract]
        void UpdateInstantMessengerAddress(AbstractUserContext userContext, InstantMessengerAddress instantMessenger, string ownerId);

        /// <summary>
        /// Adds an instant messenger entity via it's editor
        /// </summary>
        /// <param name="userContext"></param>
        /// <param name="editorID"></param>
        /// <param name="ownerID"></param>
        [OperationContract]
        InstantMessengerAddress AddInstantMessengerFromEditorContext(AbstractUserContext userContext, String editorID, string ownerID);

        /// <summary>
        /// Deletes instant messenger without raising any events
        /// This method is used within model runner and SHOULD NOT BE USED IN YOUR FLOWS AND SUBFLOWS 
        /// </summary>
        /// <param name="instantMessenger"></param>
        [OperationContract]
        void DeleteInstantMessengerAddress(AbstractUserContext userContext, InstantMessengerAddress instantMessenger);

        /// <summary>
        /// Delete all instant messengers for owner without raising any events
        /// This method is used within model runner and SHOULD NOT BE USED IN YOUR FLOWS AND SUBFLOWS 
        /// </summary>
        /// <param name="ownerId"></param>
        [OperationContract]
        void DeleteAllInstantMessengerForOwner(AbstractUserContext userContext, string ownerId);
    }
}
