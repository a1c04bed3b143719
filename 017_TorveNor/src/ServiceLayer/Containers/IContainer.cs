/*
 * WCF contract for controlling a container: picking the message queues it listens to, with a count
 * and optionally a flow id, switching inbound requests on or off, shutting it down, reading its
 * state and errors, and running work by id.
 */
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ContextData;
using System.Dynamic;
using System.ServiceModel;

namespace TorveNor.ServiceLayer.Containers
{
	[ServiceContract]
	public interface IContainer
	{
		[OperationContract]
		void StartListeningToQueue(string queueName, int number);

		[OperationContract]
		void StopListeningToAllQueues();

		[OperationContract]
		void StopListeningToQueue(string queueName);

		[OperationContract]
		void Shutdown(bool force);

		[OperationContract]
		bool IsWorking();

		[OperationContract]
		string[] GetQueues();

		/// <summary>
		/// Both the input data and the result are DynamicObject, so the contract does not fix their
		/// shape.
		/// </summary>
		[OperationContract]
		DynamicObject Run(string id, DynamicObject data);

		[OperationContract]
		void StartTakingInboundRequests();

		[OperationContract]
		void StopTakingInboundRequests();

		[OperationContract]
		ContainerErrors[] GetContainerErrors();

		[OperationContract]
		void StartListeningToQueue(string queueName, int number, string flowId);
    }
}
