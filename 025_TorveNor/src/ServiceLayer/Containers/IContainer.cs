/*
 * WCF service contract for a container. It can start listening to a named queue with a number and
 * a flow ID, stop listening, list its queues, and shut down with or without force.
 */
using System.ServiceModel;

namespace TorveNor.ServiceLayer.Containers
{
    [ServiceContract]
    public interface IContainer
    {
        [OperationContract]
        void StartListeningToQueue(string queueName, int number, string flowId);

        [OperationContract]
        void StopListeningToQueue(string queueName);

        [OperationContract]
        void Shutdown(bool force);

        [OperationContract]
        string[] GetQueues();
    }
}
