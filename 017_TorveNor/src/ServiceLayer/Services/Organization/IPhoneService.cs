/*
 * Declares a service contract for the phone numbers of an owner, with lookups, add, update and
 * delete operations, plus three single-phone selectors. Each operation takes an
 * AbstractUserContext first. Unlike the other-contact contract, it inherits only
 * IAuthenticatedService. The PhoneType enum declared alongside is a data contract, and each of its
 * members carries EnumMember, so its values serialize as arguments of AddPhoneFromEditorContext.
 */
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Utilities;
using System.ServiceModel;
using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Services.Organization
{
    [ServiceContract(Namespace = ServiceLayerServicesCommon.DecisionsNamespace)]
    public interface IPhoneService : IAuthenticatedService
    {
        [OperationContract]
        Phone GetByID(AbstractUserContext userContext, string phoneNumberID);

        [OperationContract]
        Phone[] GetAllPhoneForOwner(AbstractUserContext userContext, string ownerId);

        /// <summary>
        /// The read-only flag is the only difference in signature from GetAllPhoneForOwner.
        /// </summary>
        [OperationContract]
        Phone[] GetPermittedPhonesForOwner(AbstractUserContext userContext, string ownerID, bool isReadonlyMode);
        [OperationContract]
        void Save(AbstractUserContext userContext, Phone phone);

        [OperationContract]
        void AddPhone(AbstractUserContext userContext, Phone phone, string ownerId);

        [OperationContract]
        Phone GetPhoneForContactInfo(AbstractUserContext userContext, string contactInfoId);

        /// <summary>
        /// Takes the owner id next to the phone, as AddPhone does, while Save takes only the phone.
        /// </summary>
        [OperationContract]
        void UpdatePhone(AbstractUserContext userContext, Phone phone, string ownerId);

        /// <summary>
        /// The type and the isValidPhoneType flag are passed as separate arguments, so a caller can
        /// supply a PhoneType while marking it as not meaningful. The newly built Phone is
        /// returned.
        /// </summary>
        [OperationContract]
        Phone AddPhoneFromEditorContext(AbstractUserContext userContext, string editorID, string ownerID, PhoneType type, bool isValidPhoneType);

        [OperationContract]
        void DeletePhone(AbstractUserContext userContext, Phone phone);

        [OperationContract]
        void DeleteAllPhoneForOwner(AbstractUserContext userContext, string ownerId);

        /// <summary>
        /// Each of the three selectors returns one Phone for an owner rather than an array. This
        /// one is keyed on the primary phone alone.
        /// </summary>
        [OperationContract]
        Phone GetPrimaryPhoneForOwner(AbstractUserContext userContext, string ownerId);

        /// <summary>
        /// This selector differs from GetPrimaryPhoneForOwner by falling back to the first phone.
        /// </summary>
        [OperationContract]
        Phone GetPrimaryOrFirstPhoneForOwner(AbstractUserContext userContext, string ownerId);

        /// <summary>
        /// This selector narrows the fallback of GetPrimaryOrFirstPhoneForOwner to mobile phones.
        /// </summary>
        [OperationContract]
        Phone GetPrimaryOrFirstMobilePhoneForOwner(AbstractUserContext userContext, string ownerId);
        
    }

    /// <summary>
    /// Phone type enum
    /// </summary>
    [DataContract(Namespace = ServiceLayerServicesCommon.DecisionsContractNamespace)]
    public enum PhoneType
    {
        /// <summary>
        /// Mobile type
        /// </summary>
        [EnumMember]
        Mobile,
        /// <summary>
        /// Office type
        /// </summary>
        [EnumMember]
        Office,
        /// <summary>
        /// Home type
        /// </summary>
        [EnumMember]
        Home,
        /// <summary>
        /// Fax type
        /// </summary>
        [EnumMember]
        Fax,
        /// <summary>
        /// Other type
        /// </summary>
        [EnumMember]
        Other,
        /// <summary>
        /// Pager type
        /// </summary>
        [EnumMember]
        Pager,
        /// <summary>
        /// IP Phone type
        /// </summary>
        [EnumMember]
        IpPhone
    }
}
