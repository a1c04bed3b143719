/*
 * Declares the control-restricted service contract for links between servers and instances, stored
 * as ServerInstance entities through the inherited base entity service. It queries those links by
 * status, server, instance, user email or both ids, and assigns and unassigns instances to
 * servers. It also drives the lifecycle of one link and requests its status, log and usage files.
 */
using System.ServiceModel;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Data.DataTypes;

namespace TorveNor.ServiceLayer.Services.ServerManagement
{
	[RestrictServerType(InstanceType.Control)]
	[ServiceContract]
	public interface IServerInstanceService : IBaseEntityService<ServerInstance>
	{
		[OperationContract]
		ServerInstance[] GetServerInstancesByStatus(AbstractUserContext userContext, InstanceStatus status);

		[OperationContract]
		Server[] GetServersAssignedToInstance(AbstractUserContext userContext, string instanceID);

		/// <summary>
		/// Assign and unassign identify the server by name, while GetServerInstance and
		/// SetInstanceToServer take a server id, so callers must pass the matching kind of key.
		/// </summary>
		[OperationContract]
		void AssignInstanceToServer(AbstractUserContext userContext, string serverName, string instanceId);

		[OperationContract]
		void UnassignInstanceFromServer(AbstractUserContext userContext, string serverName, string instanceId);

		/// <summary>
		/// Takes many servers for one instance, whereas SetInstanceToServer takes a single server
		/// id.
		/// </summary>
		[OperationContract]
		void SetInstanceToServers(AbstractUserContext userContext, string instanceId, string[] servers);

		[OperationContract]
		void AssignCurrentServerToInstance(AbstractUserContext userContext, string instanceId);

		[OperationContract]
		void UnassignInstanceFromCurrentServer(AbstractUserContext userContext, string instanceId);

		[OperationContract]
		ServerInstance GetServerInstance(AbstractUserContext userContext, string serverId, string instanceId);

		[OperationContract]
		Server[] GetServersHostingInstanceByName(AbstractUserContext userContext, string instanceName);

		[OperationContract]
		ServerInstance[] GetByInstance(AbstractUserContext userContext, string instanceId);

		[OperationContract]
		ServerInstance[] GetStartedServerInstances(AbstractUserContext userContext, string instanceId);

		[OperationContract]
		ServerInstance[] GetByServer(AbstractUserContext userContext, string serverId);

		/// <summary>
		/// Lifecycle operations take a whole ServerInstance, while the status, refresh and file
		/// requests take only its id.
		/// </summary>
		[OperationContract]
		void StartServerInstance(AbstractUserContext userContext, ServerInstance serverInstance);

		[OperationContract]
		void StopServerInstance(AbstractUserContext userContext, ServerInstance serverInstance);

		[OperationContract]
		void UninstallServerInstance(AbstractUserContext userContext, ServerInstance serverInstance);

		[OperationContract]
		void RestartServerInstance(AbstractUserContext userContext, ServerInstance serverInstance);

		[OperationContract]
		InstanceStatus GetServerInstanceStatus(AbstractUserContext userContext, string serverInstanceId);

		[OperationContract]
		void RefreshServerInstanceStatus(AbstractUserContext userContext, string serverInstanceId);

		[OperationContract]
		ServerInstance[] GetServerIntancesForUser(AbstractUserContext userContext, string email);

		[OperationContract]
		void SetInstanceToServer(AbstractUserContext userContext, string instanceId, string serverId);

		/// <summary>
		/// Keyed by a server-instance id, whereas the inter-server contract's GetLogFile and
		/// GetUsageFile are keyed by instance name and also return FileData.
		/// </summary>
		[OperationContract]
		FileData RequestLogFile(AbstractUserContext userContext, string serverInstanceId);

		[OperationContract]
		FileData RequestUsageFile(AbstractUserContext userContext, string serverInstanceId);

		[OperationContract]
		void AssignAndStartInstanceOnServer(AbstractUserContext userContext, string instanceId, string serverId);
	}
}
