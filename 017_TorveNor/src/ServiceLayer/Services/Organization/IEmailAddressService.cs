using System;
using System.ServiceModel;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Services.Organization
{
    /// <summary>
    /// This service is used for the email address binder designer control. It is used for getting/saving all email addresses associated with a user.
    /// </summary>
    [ServiceContract]
    public interface IEmailAddressService : IAuthenticatedService, IInitializableService
    {
        /// <summary>
        /// Gets an email address by its ID
        /// </summary>
        /// <param name="userContext"></param>
        /// <param name="emailAddressID"></param>
        /// <returns></returns>
        [OperationContract]
        EmailAddress GetByID(AbstractUserContext userContext, string emailAddressID);

        /// <summary>
        /// Retrieves all the <see cref="EmailAddress"/> records for the specified owner
        /// </summary>
        /// <param name="userContext"></param>
        /// <param name="ownerId"></param>
        /// <returns></returns>
        [OperationContract]
        EmailAddress[] GetAllEmailForOwner(AbstractUserContext userContext, string ownerId);

        /// <summary>
        /// Gets all the email rights associated with a owner by parsing a security policy.
        /// </summary>
        /// <param name="userContext">the contextual user that is requesting the permission tree</param>
        /// <param name="ownerID">The account/group that this tree will represent</param>
        /// <param name="isReadonlyMode">Indicates if user is requesting write permissions. If user is locked out of "WRITE", "DENIED" status, then they can see only what they are allowed to view but no more.</param>
        /// <returns></returns>
        [OperationContract]
        EmailAddress[] GetPermittedEmailAddressesForOwner(AbstractUserContext userContext, string ownerID, bool isReadonlyMode);

        /// <summary>
        /// Adds an email address
        /// </summary>
        /// <param name="userContext"></param>
        /// <param name="emailAddress"></param>
        [OperationContract]
        void AddEmailAddress(AbstractUserContext userContext, EmailAddress emailAddress, string ownerId);

        /// <summary>
        /// Gets the email address for contact info.
        /// </summary>
        /// <param name="userContext"></param>
        /// <param name="contactInfoId">The contact info id.</param>
        /// <returns></returns>
        [OperationContract]
        EmailAddress GetEmailAddressForContactInfo(AbstractUserContext userContext, string contactInfoId);
        
        /// <summary>
        /// Saves the email address.
        /// </summary>
        /// <param name="address">The address.</param>
        [OperationContract]
        void Save(AbstractUserContext userContext, EmailAddress address);

        /// <summary>
        /// Updates the email address.
        /// </summary>
        /// <param name="userContext">The user context.</param>
        /// <param name="emailAddress">The email address.</param>
        /// <param name="ownerId">The owner id.</param>
        [OperationContract]
        void UpdateEmailAddress(AbstractUserContext userContext, EmailAddress emailAddress, string ownerId);

        /// <summary>
        /// Adds an email address entity via it's editor
        /// </summary>
        /// <param name="userContext"></param>
        /// <param name="editorID"></param>
        /// <param name="ownerID"></param>
        [OperationContract]
        EmailAddress AddEmailAddressFromEditorContext(AbstractUserContext userContext, String editorID, string ownerID);

        /// <summary>
        /// Gets the account that owns an email address
        /// </summary>
        /// <param name="userContext"></param>
        /// <param name="emailAddress">Email address to find by</param>
        [OperationContract]
        Account GetAccountOwnerOfEmail(AbstractUserContext userContext, string emailAddress);

        /// <summary>
        /// Deletes email without raising any events
        /// This method is used within model runner and SHOULD NOT BE USED IN YOUR FLOWS AND SUBFLOWS
        /// </summary>
        /// <param name="emailAddress"></param>
        [OperationContract]
        void DeleteEmailAddress(AbstractUserContext userContext, EmailAddress emailAddress);

        /// <summary>
        /// Deletes all email addresses for an owner
        /// This method is used within model runner and SHOULD NOT BE USED IN YOUR FLOWS AND SUBFLOWS
        /// </summary>
        /// <param name="ownerId"></param>
        [OperationContract]
        void DeleteAllEmailAddressForOwner(AbstractUserContext userContext, string ownerId);

        /// <summary>
        /// Gets an account owner's primary email address
        /// </summary>
        /// <param name="ownerId"></param>
        /// <returns></returns>
        [OperationContract]
        EmailAddress GetPrimaryEmailAddressForOwner(AbstractUserContext userContext, string ownerId);

        /// <summary>
        /// Gets an account owner's primary email. If does not exists, grabs the first email
        /// </summary>
        /// <param name="ownerId"></param>
        /// <returns></returns>
        [OperationContract]
        EmailAddress GetPrimaryOrFirstEmailAddressForOwner(AbstractUserContext userContext, string ownerId);
    }
}
