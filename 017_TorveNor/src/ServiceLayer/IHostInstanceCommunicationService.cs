/*
 * WCF contract with three one-way calls to restart a control instance or to report its restart or
 * start; callers wait for no reply and get no fault back.
 */
using System.ServiceModel;

namespace TorveNor.ServiceLayer
{
    [ServiceContract]
    public interface IHostInstanceCommunicationService
    {
        [OperationContract(IsOneWay = true)]
        void RestartControlInstance();
        [OperationContract(IsOneWay = true)]
        void NotifyToRestartControlInstance();
        [OperationContract(IsOneWay = true)]
        void NotifyControlInstanceStarted();
    }
}
