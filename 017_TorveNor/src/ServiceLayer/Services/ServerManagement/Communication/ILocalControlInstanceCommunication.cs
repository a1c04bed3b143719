/*
 * Declares a WCF service contract whose three operations push an event as a DataPair, look up
 * parameters by instance name, and report an instance status.
 */
using TorveNor.ServiceLayer.Services.ContextData;
using System.ServiceModel;

namespace TorveNor.ServiceLayer.Services.ServerManagement.Communication
{
    [ServiceContract]
    public interface ILocalControlInstanceCommunication
    {
        [OperationContract]
		void SendEvent(DataPair eventData);

        [OperationContract]
        InstanceParameters GetInstanceParameters(string instanceName);

        [OperationContract]
        void SetUserInstanceStatus(string instanceId, InstanceStatus status, string message);
    }
}
