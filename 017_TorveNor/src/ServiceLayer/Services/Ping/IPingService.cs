using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.Data.ORMapper;
using System.Security.Principal;
using System.ServiceModel;

namespace TorveNor.ServiceLayer.Services.Ping
{
    /// <summary>
    /// Service contract for defining ping service
    /// </summary>
    [ServiceContract(Namespace = ServiceLayerServicesCommon.DecisionsNamespace)]
    public interface IPingService : IAuthenticatedService
    {
        /// <summary>
        /// Test connection
        /// </summary>
        [OperationContract]
        void TestConnection();

        /// <summary>
        /// Test call
        /// </summary>
        /// <param name="sleepSeconds">sleeps seconds</param>
        [OperationContract]
        void TestCall(int sleepSeconds);
    }
}
