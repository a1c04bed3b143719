/*
 * Manages ServerInstance records, each tying one hosted instance to one server with a stored
 * status, and drives instances through them. Every lookup starts from GetAll and filters in
 * memory, comparing server ids without regard to case. The assignment methods build on
 * AssignInstanceToServer and UnassignInstanceFromServer, and SetInstanceToServers reconciles the
 * records to an exact set. The control methods go through InstanceService when the record is on
 * the current server and through InterServerCommunicationProxy otherwise.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Data.DataTypes;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;

namespace TorveNor.ServiceLayer.Services.ServerManagement
{
	/// <summary>
	/// Keeps which instance is assigned to which server (ServerInstance) and controls the
	/// instances through them: work for the current server is done here, work for another server
	/// is handed to that server.
	/// </summary>
	[AutoRegisterService("ServerInstanceService", typeof(IServerInstanceService))]
	[RegisterUser]
	public class ServerInstanceService : BaseEntityService<ServerInstance>, IServerInstanceService
	{
		private static Log log = new Log(typeof(ServerInstanceService));

		public static IServerInstanceService Instance
		{
			// A delegate that creates a ServerInstanceService is passed to
			// ServicesHolder.GetService; the static helpers below also reach the service through
			// this property.
			get { return ServicesHolder.GetService<IServerInstanceService>(delegate { return new ServerInstanceService(); }); }
		}

		#region lookups

		public ServerInstance[] GetServerInstancesByStatus(AbstractUserContext userContext, InstanceStatus status)
		{
			return GetAll(userContext).Where(si => si.Status == status).ToArray();
		}

		public Server[] GetServersAssignedToInstance(AbstractUserContext userContext, string instanceID)
		{
			// Assignments whose Server is null are dropped.
			return GetByInstance(userContext, instanceID).Select(si => si.Server).Where(s => s != null).ToArray();
		}

		/// <summary>
		/// Null when the instance is not assigned to the server.
		/// </summary>
		public ServerInstance GetServerInstance(AbstractUserContext userContext, string serverId, string instanceId)
		{
			// The server id is compared without regard to case, so "WEB01" and "web01" match.
			// AssignInstanceToServer passes a server name here, so its already-assigned check
			// relies on ServerId holding that name.
			return GetByInstance(userContext, instanceId).FirstOrDefault(si => string.Equals(si.ServerId, serverId, StringComparison.OrdinalIgnoreCase));
		}

		public Server[] GetServersHostingInstanceByName(AbstractUserContext userContext, string instanceName)
		{
			InstanceData instanceData = InstanceData.GetByName(instanceName);
			if (instanceData == null)
				return new Server[0];
			return GetServersAssignedToInstance(userContext, instanceData.EntityId);
		}

		public ServerInstance[] GetByInstance(AbstractUserContext userContext, string instanceId)
		{
			// Instance ids are compared exactly, unlike server ids.
			return GetAll(userContext).Where(si => si.HostInstanceId == instanceId).ToArray();
		}

		public ServerInstance[] GetStartedServerInstances(AbstractUserContext userContext, string instanceId)
		{
			return GetByInstance(userContext, instanceId).Where(si => si.Status == InstanceStatus.Started).ToArray();
		}

		public ServerInstance[] GetByServer(AbstractUserContext userContext, string serverId)
		{
			return GetAll(userContext).Where(si => string.Equals(si.ServerId, serverId, StringComparison.OrdinalIgnoreCase)).ToArray();
		}

		/// <summary>
		/// The assignments of every instance the account (by email) is a user of.
		/// </summary>
		public ServerInstance[] GetServerIntancesForUser(AbstractUserContext userContext, string email)
		{
			InstanceData[] instances = InstanceService.Instance.GetUserInstances(userContext, email) ?? new InstanceData[0];
			// A null instance list counts as none. The result joins the assignments of all the
			// user's instances, so two instances on three servers each give six records.
			return instances.SelectMany(i => GetByInstance(userContext, i.EntityId)).ToArray();
		}

		#endregion

		#region assignment

		/// <summary>
		/// Does nothing when the instance is already assigned to the server. A new assignment
		/// starts as Stopped.
		/// </summary>
		public void AssignInstanceToServer(AbstractUserContext userContext, string serverName, string instanceId)
		{
			// Null or empty arguments fail before any lookup. An existing assignment returns
			// early, so calling this twice leaves one record.
			if (string.IsNullOrEmpty(serverName))
				throw new ArgumentNullException("serverName");
			if (string.IsNullOrEmpty(instanceId))
				throw new ArgumentNullException("instanceId");

			if (GetServerInstance(userContext, serverName, instanceId) != null)
				return;

			Server server = ServersService.Instance.GetServerByName(userContext, serverName);
			if (server == null)
				throw new LoggedException("Server is not found by name: " + serverName);
			Folder.Folder instance = InstanceService.Instance.GetByID(userContext, instanceId);
			if (instance == null)
				throw new LoggedException("Instance is not found by id: " + instanceId);

			ServerInstance serverInstance = new ServerInstance(server, instance) { Status = InstanceStatus.Stopped };
			Save(userContext, serverInstance);

			// Runs only after Save and only when the folder has InstanceData. A failure here comes
			// after the assignment is already stored.
			InstanceData instanceData = InstanceData.GetFromFolder(instance);
			if (instanceData != null)
			{
				instanceData.UpdateNumberOfServers();
				instanceData.Store();
			}
		}

		/// <summary>
		/// A started instance has to be stopped before it is taken off a server.
		/// </summary>
		public void UnassignInstanceFromServer(AbstractUserContext userContext, string serverName, string instanceId)
		{
			ServerInstance serverInstance = GetServerInstance(userContext, serverName, instanceId);
			if (serverInstance == null)
				return;
			// Starting counts as running too. Any other status lets the record be deleted, and a
			// missing assignment returns quietly.
			if (serverInstance.Status == InstanceStatus.Started || serverInstance.Status == InstanceStatus.Starting)
				throw new LoggedException(string.Format("Instance {0} has to be stopped before it is unassigned", serverInstance));
			Delete(userContext, serverInstance.ServerInstanceId);
		}

		/// <summary>
		/// After this the instance is assigned to exactly the given servers.
		/// </summary>
		public void SetInstanceToServers(AbstractUserContext userContext, string instanceId, string[] servers)
		{
			// A null list means no servers, so every assignment of the instance is removed.
			servers = servers ?? new string[0];
			// Removals come first. An assignment whose ServerId is not in the list, ignoring case,
			// is unassigned, and if that assignment is Started or Starting the throw ends the
			// whole call. For example, with the instance on A and B and a list of [B, C], A is
			// removed, B is kept by the early return in AssignInstanceToServer, and C is added.
			foreach (ServerInstance serverInstance in GetByInstance(userContext, instanceId))
			{
				if (!servers.Contains(serverInstance.ServerId, StringComparer.OrdinalIgnoreCase))
					UnassignInstanceFromServer(userContext, serverInstance.ServerId, instanceId);
			}
			foreach (string server in servers)
			{
				AssignInstanceToServer(userContext, server, instanceId);
			}
		}

		public void SetInstanceToServer(AbstractUserContext userContext, string instanceId, string serverId)
		{
			// Reassigns the instance to this one server and removes all others.
			SetInstanceToServers(userContext, instanceId, new string[] { serverId });
		}

		public void AssignCurrentServerToInstance(AbstractUserContext userContext, string instanceId)
		{
			AssignInstanceToServer(userContext, Settings.GetSettings().ServerName, instanceId);
		}

		public void UnassignInstanceFromCurrentServer(AbstractUserContext userContext, string instanceId)
		{
			UnassignInstanceFromServer(userContext, Settings.GetSettings().ServerName, instanceId);
		}

		public void AssignAndStartInstanceOnServer(AbstractUserContext userContext, string instanceId, string serverId)
		{
			AssignInstanceToServer(userContext, serverId, instanceId);
			// The record is looked up again because AssignInstanceToServer returns nothing. An
			// instance that was already assigned is started as well.
			StartServerInstance(userContext, GetServerInstance(userContext, serverId, instanceId));
		}

		/// <summary>
		/// Assigns the instance to every server of the named group, and to no other server.
		/// </summary>
		public static void AssignInstanceToServerGroup(AbstractUserContext userContext, string instanceId, string groupName)
		{
			ServerGroupData group = ServerGroupData.GetByName(groupName);
			if (group == null)
				throw new LoggedException("Server group is not found by name: " + groupName);
			// A server belongs to the group when its EntityFolderID equals the group's EntityId.
			// An empty group unassigns the instance from every server.
			string[] servers = ServersService.Instance.GetAll(userContext).Where(s => s.EntityFolderID == group.EntityId).Select(s => s.ServerName).ToArray();
			Instance.SetInstanceToServers(userContext, instanceId, servers);
		}

		/// <summary>
		/// Removes every assignment of the instance, whatever its status.
		/// </summary>
		internal static void DeleteByInstance(string instanceId)
		{
			// Uses a SystemUserContext, so callers need no context of their own.
			SystemUserContext userContext = new SystemUserContext();
			foreach (ServerInstance serverInstance in Instance.GetByInstance(userContext, instanceId))
			{
				Instance.Delete(userContext, serverInstance.ServerInstanceId);
			}
		}

		#endregion

		#region control

		public void StartServerInstance(AbstractUserContext userContext, ServerInstance serverInstance)
		{
			if (serverInstance == null)
				throw new ArgumentNullException("serverInstance");
			// IsOnCurrentServer picks the route. Locally the call goes to InstanceService with the
			// instance id; otherwise the ServerInstance is handed to the proxy. Stop, uninstall
			// and restart below follow the same pattern.
			if (serverInstance.IsOnCurrentServer())
				InstanceService.Instance.StartInstance(userContext, serverInstance.HostInstanceId);
			else
				InterServerCommunicationProxy.StartInstance(serverInstance);
		}

		public void StopServerInstance(AbstractUserContext userContext, ServerInstance serverInstance)
		{
			if (serverInstance == null)
				throw new ArgumentNullException("serverInstance");
			if (serverInstance.IsOnCurrentServer())
				InstanceService.Instance.StopInstance(userContext, serverInstance.HostInstanceId);
			else
				InterServerCommunicationProxy.StopInstance(serverInstance);
		}

		public void UninstallServerInstance(AbstractUserContext userContext, ServerInstance serverInstance)
		{
			if (serverInstance == null)
				throw new ArgumentNullException("serverInstance");
			if (serverInstance.IsOnCurrentServer())
				InstanceService.Instance.UninstallInstance(userContext, serverInstance.HostInstanceId);
			else
				InterServerCommunicationProxy.UninstallInstance(serverInstance);
		}

		public void RestartServerInstance(AbstractUserContext userContext, ServerInstance serverInstance)
		{
			if (serverInstance == null)
				throw new ArgumentNullException("serverInstance");
			if (serverInstance.IsOnCurrentServer())
				InstanceService.Instance.RestartInstance(userContext, serverInstance.HostInstanceId);
			else
				InterServerCommunicationProxy.RestartInstance(serverInstance);
		}

		/// <summary>
		/// The stored status, as the instance last reported it.
		/// </summary>
		public InstanceStatus GetServerInstanceStatus(AbstractUserContext userContext, string serverInstanceId)
		{
			ServerInstance serverInstance = GetByID(userContext, serverInstanceId);
			if (serverInstance == null)
				throw new LoggedException("Server instance is not found by id: " + serverInstanceId);
			return serverInstance.Status;
		}

		/// <summary>
		/// Asks the instance for its status and stores it when it changed.
		/// </summary>
		public void RefreshServerInstanceStatus(AbstractUserContext userContext, string serverInstanceId)
		{
			ServerInstance serverInstance = GetByID(userContext, serverInstanceId);
			if (serverInstance == null)
				throw new LoggedException("Server instance is not found by id: " + serverInstanceId);

			// The local status is requested by instance name; the remote one is requested by
			// passing the whole record to the proxy.
			InstanceStatus status = serverInstance.IsOnCurrentServer()
				? UserInstanceCommunicationProxy.GetInstanceStatus(serverInstance.InstanceName)
				: InterServerCommunicationProxy.GetInstanceStatus(serverInstance);
			if (status != serverInstance.Status)
			{
				log.Info("status of '{0}' refreshed from {1} to {2}", serverInstance, serverInstance.Status, status);
				// SetStatus is called only when the reported status differs, so an unchanged
				// status is neither logged nor set.
				serverInstance.SetStatus(status);
			}
		}

		#endregion

		#region files

		public FileData RequestLogFile(AbstractUserContext userContext, string serverInstanceId)
		{
			ServerInstance serverInstance = GetByID(userContext, serverInstanceId);
			if (serverInstance == null)
				throw new LoggedException("Server instance is not found by id: " + serverInstanceId);
			// This always goes through InterServerCommunicationProxy with the record's Server and
			// instance name, even when that server is the current one.
			return InterServerCommunicationProxy.GetLogFile(serverInstance.Server, serverInstance.InstanceName);
		}

		public FileData RequestUsageFile(AbstractUserContext userContext, string serverInstanceId)
		{
			ServerInstance serverInstance = GetByID(userContext, serverInstanceId);
			if (serverInstance == null)
				throw new LoggedException("Server instance is not found by id: " + serverInstanceId);
			return InterServerCommunicationProxy.GetUsageFile(serverInstance.Server, serverInstance.InstanceName);
		}

		#endregion
	}
}
