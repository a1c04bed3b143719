/*
 * Declares a service contract for reading, adding, updating and deleting OtherContact records that
 * hang off an owner id, with each operation taking an AbstractUserContext first. It also inherits
 * IInitializableService, so implementations go through that interface's initialization as well as
 * authentication.
 */
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Utilities;
using System.ServiceModel;
using System.Xml.Serialization;

namespace TorveNor.ServiceLayer.Services.Organization
{
    [ServiceContract(Namespace = ServiceLayerServicesCommon.DecisionsNamespace)]
    public interface IOtherContactService : IAuthenticatedService, IInitializableService
    {
        [OperationContract]
        OtherContact GetByID(AbstractUserContext userContext, string otherContactID);

        [OperationContract]
        OtherContact[] GetAllOtherContactsForOwner(AbstractUserContext userContext, string ownerId);

        /// <summary>
        /// Takes a read-only flag that GetAllOtherContactsForOwner lacks, and is the variant to
        /// call when the caller's permissions should shape the returned array.
        /// </summary>
        [OperationContract]
        OtherContact[] GetPermittedOtherContactsForOwner(AbstractUserContext userContext, string ownerID, bool isReadonlyMode);
        [OperationContract]
        void Save(AbstractUserContext userContext, OtherContact otherContact);

        /// <summary>
        /// The owner id travels beside the contact rather than inside it, and Save takes no owner
        /// id at all.
        /// </summary>
        [OperationContract]
        void AddOtherContact(AbstractUserContext userContext, OtherContact otherContact, string ownerId);

        [OperationContract]
        OtherContact GetOtherContactForContactInfo(AbstractUserContext userContext, string contactInfoId);

        [OperationContract]
        void UpdateOtherContact(AbstractUserContext userContext, OtherContact otherContact, string ownerId);

        [OperationContract]
        void DeleteOtherContact(AbstractUserContext userContext, OtherContact otherContact);

        /// <summary>
        /// Works on the owner id alone, so callers need not load the contacts first.
        /// </summary>
        [OperationContract]
        void DeleteAllOtherContactForOwner(AbstractUserContext userContext, string ownerId);

        [OperationContract]
        OtherContact GetTwitterOtherContactForOwner(AbstractUserContext userContext, string ownerId);

        /// <summary>
        /// Builds the contact from an editor id instead of an OtherContact argument, and returns
        /// the resulting record to the caller.
        /// </summary>
        [OperationContract]
        OtherContact AddOtherContactFromEditorContext(AbstractUserContext userContext, string editorID, string ownerID);

    }
}
