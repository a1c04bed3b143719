/*
 * WCF contract letting another process report a client's disconnection by id.
 */
using System.ServiceModel;

namespace TorveNor.ServiceLayer.Services.ClientEvents
{
    [ServiceContract]
    public interface IClientEventManagerService
    {
        [OperationContract]
        void Disconnected(string clientId);
    }
}
