/*
 * WCF contract for CountyInfo entities, adding lookups by state, by name, or by both.
 */
using System.ServiceModel;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Services.Organization
{
    [ServiceContract()]
    public interface ICountyInfoService : IBaseEntityService<CountyInfo>, IBaseEntityActivationService, IAuthenticatedService
    {
        [OperationContract]
        CountyInfo[] GetCountiesByState(AbstractUserContext userContext, string stateName);

        [OperationContract]
        CountyInfo GetCountyByName(AbstractUserContext userContext, string countyName);

        /// <summary>
        /// Narrows the name lookup by state, unlike GetCountyByName, which takes the name alone.
        /// </summary>
        [OperationContract]
        CountyInfo GetCountyByStateAndName(AbstractUserContext userContext, string stateName, string countyName);
    }
}
