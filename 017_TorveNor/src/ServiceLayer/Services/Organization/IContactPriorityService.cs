/*
 * WCF contract for ContactPriority entities that adds initialization and finds a priority by name
 * or the highest one.
 */
using System.ServiceModel;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Services.Organization
{
    [ServiceContractAttribute]
    public interface IContactPriorityService : IBaseEntityService<ContactPriority>, IBaseEntityActivationService, IAuthenticatedService, IInitializableService
    {

        [OperationContract]
        ContactPriority GetContactPriorityByName(AbstractUserContext userContext, string entityName);

        [OperationContract]
        ContactPriority GetHighestContactPriority(AbstractUserContext userContext);

        /// <summary>
        /// Same lookup as GetHighestContactPriority but returns only the ID string.
        /// </summary>
        [OperationContract]
        string GetHighestContactPriorityID(AbstractUserContext userContext);
    }
}
