/*
 * WCF service contract with a single ServiceAlive operation taking a user context, an id and a
 * url.
 */
using System.ServiceModel;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Containers
{
    [ServiceContract]
    public interface IContainerHost
    {
        [OperationContract]
        void ServiceAlive(AbstractUserContext context, string id, string url);
    }
}
