/*
 * WCF contract for ContactOrderPreference entities: the generic entity and activation operations,
 * plus lookup of one preference by name.
 */
using System.ServiceModel;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Services.Organization
{
    [ServiceContractAttribute]
    public interface IContactOrderPreferenceService : IBaseEntityService<ContactOrderPreference>, IBaseEntityActivationService, IAuthenticatedService
    {
        [OperationContract]
        ContactOrderPreference GetContactOrderPreferenceByName(AbstractUserContext userContext, string entityName);
    }
}
