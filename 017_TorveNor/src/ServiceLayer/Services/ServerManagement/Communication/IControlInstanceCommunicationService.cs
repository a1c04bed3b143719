/*
 * Declares the service contract for calls to the control server. It covers sending events, reading
 * instance parameters and modules, and setting instance status. It also syncs serialized objects,
 * restarts user instances and manages the application names of a folder. Every operation takes the
 * caller's user context as its first argument.
 */
using System.ServiceModel;
using TorveNor.ServiceLayer.Services.ServerManagement.Sync;
using TorveNor.ServiceLayer.Utilities;
using  TorveNor.ServiceLayer.Services.ContextData;

namespace  TorveNor.ServiceLayer.Services.ServerManagement.Communication
{
	[ServiceContract]
	public interface IControlInstanceCommunicationService
	{
		/// <summary>
		/// Sends events to control server
		/// </summary>
		[OperationContract]
		void SendEvent(AbstractUserContext userContext, DataPair eventData);

		[OperationContract]
		InstanceParameters GetInstanceParameters(AbstractUserContext userContext, string instanceName);

		[OperationContract]
		void SetUserInstanceStatus(AbstractUserContext userContext, string instanceId, InstanceStatus status,
			string message);

		[OperationContract]
		string[] GetUserInstanceModules(AbstractUserContext userContext, string instanceId);
		
		[OperationContract]
		bool CheckAccountExistsByEmail(AbstractUserContext userContext, string emailAddress);

		/// <summary>
		/// The object arrives as a raw byte array, so sender and receiver must agree on its
		/// encoding; SyncOptions travels alongside it.
		/// </summary>
		[OperationContract]
		void SyncObject(AbstractUserContext userContext, byte[] data, SyncOptions options);
		
		[OperationContract]
		void RestartUserInstance(AbstractUserContext userContext, string instanceId);
		
		[OperationContract]
		byte[] GetCoreCIData(AbstractUserContext userContext);

		[OperationContract]
		string[] GetAllApplications(AbstractUserContext userContext);

		[OperationContract]
		string[] GetExistingApplications(AbstractUserContext userContext, string folderID);

		/// <summary>
		/// Pairs with GetExistingApplications, which reads the application names for the same
		/// folder id.
		/// </summary>
		[OperationContract]
		void SetContractApplications(AbstractUserContext userContext, string folderID, string[] appNames);

		[OperationContract]
		void AssignModuleToUserInstance(AbstractUserContext userContext, string instanceId, string moduleName);
	}
}
