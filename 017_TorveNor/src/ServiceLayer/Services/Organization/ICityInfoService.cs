/*
 * WCF contract for CityInfo entities, adding county and name lookups to the generic entity,
 * activation and authentication operations.
 */
using System.ServiceModel;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Services.Organization
{
    [ServiceContract()]
    public interface ICityInfoService : IBaseEntityService<CityInfo>, IBaseEntityActivationService, IAuthenticatedService
    {
        [OperationContract]
        CityInfo[] GetCitiesByCounty(AbstractUserContext userContext, string countyName);

        [OperationContract]
        CityInfo GetCityByName(AbstractUserContext userContext, string cityName);
    }
}
