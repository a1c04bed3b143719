/*
 * Extends the generic entity service for StateInfo with activation and authentication, and adds
 * three lookups.
 */
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Utilities;
using System.ServiceModel;

namespace TorveNor.ServiceLayer.Services.Organization
{
    [ServiceContract(Namespace = ServiceLayerServicesCommon.DecisionsNamespace)]
    public interface IStateInfoService : IBaseEntityService<StateInfo>, IBaseEntityActivationService, IAuthenticatedService
    {
        /// <summary>
        /// A country name can match several states, so this returns an array, while lookup by name
        /// or code returns one StateInfo.
        /// </summary>
        [OperationContract]
        StateInfo[] GetStatesByCountry(AbstractUserContext userContext, string countryName);

        [OperationContract]
        StateInfo GetStateByName(AbstractUserContext userContext, string stateName);

        [OperationContract]
        StateInfo GetStateByCode(AbstractUserContext userContext, string stateCode);
    }
}
