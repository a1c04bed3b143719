/*
 * WCF contract for CountryInfo entities, adding lookup of a country by name to the generic entity
 * operations.
 */
using System.ServiceModel;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Services.Organization
{
    [ServiceContractAttribute]
    public interface ICountryInfoService : IBaseEntityService<CountryInfo>, IBaseEntityActivationService, IAuthenticatedService
    {
        [OperationContract]
        CountryInfo GetCountryByName(AbstractUserContext userContext, string countryName);
    }
}
