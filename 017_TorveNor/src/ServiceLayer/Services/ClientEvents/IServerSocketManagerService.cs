/*
 * WCF contract for waking clients over sockets. SendWakeupOneWay returns without waiting for the
 * service, whereas SendWakeup is request-reply and blocks until it completes.
 */
using System.ServiceModel;
using TorveNor.ServiceLayer;

namespace TorveNor.ServiceLayer.Services.ClientEvents
{
    [ServiceContract()]
    public interface IServerSocketManagerService
    {
        [OperationContract(IsOneWay = true)]
        void SendWakeupOneWay(string[] toClients);

        [OperationContract()]
        void SendWakeup(string[] toClients);

        [OperationContract()]
        int GetSocketPort();

        [OperationContract()]
        void TurnOnDiagnosticMode();
    }
}
