/*
 * Declares the control-restricted service contract for managing instances: creating, cloning and
 * deleting them, and starting, stopping and moving them across servers. It also checks instance
 * databases and assigns accounts and admins. It extends the generic folder service for
 * InstanceData, so those inherited members come with it. Instances are addressed mostly by
 * instanceId, but also by name or folder id, and accounts by either email or account id. This
 * gives several paired operations that differ only in that key.
 */
using System.ServiceModel;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Services.ServerManagement
{
	/// <summary>
	/// Marks the contract with InstanceType.Control; the server and server-instance contracts carry
	/// the same marker.
	/// </summary>
	[RestrictServerType(InstanceType.Control)]
	[ServiceContract]
	public interface IInstanceService : IExtensibleFolderService<InstanceData>
	{
		[OperationContract]
		InstanceData[] GetAllInstances(AbstractUserContext userContext);

		[OperationContract]
		InstanceData GetInstanceByName(AbstractUserContext userContext, string instanceName);

		/// <summary>
		/// AddInstance and AddInstanceFromHostingConfiguration share the same leading parameters,
		/// and the second adds only a hosting configuration id. Both return a string, while
		/// CreateInstance returns a Folder.Folder instead.
		/// </summary>
		[
			OperationContract
		]
		string AddInstance(AbstractUserContext context, string folderId, string instanceName, string dbName,
			string dbServerName, string description);

		[
			OperationContract
		]
		string AddInstanceFromHostingConfiguration(AbstractUserContext context, string folderId, string instanceName,
			string dbName, string dbServerName, string description, string hostingConfigurationId);

		[
			OperationContract
		]
		Folder.Folder CreateInstance(AbstractUserContext context, string instanceId, string parentFolderId,
			string instanceName, string dbName, string dbServerName, string description);

		[
			OperationContract
		]
		void CloneInstance(AbstractUserContext userContext, string instanceId, string newInstanceName,
			string newDatabaseName, string instanceBaseUrl);

		/// <summary>
		/// Takes the same instance name, database name and database server name as AddInstance and
		/// answers with a bool.
		/// </summary>
		[
			OperationContract
		]
		bool CanCreateInstance(AbstractUserContext userContext, string instanceName, string dbName,
			string dbServerName);

		[
			OperationContract
		]
		InstanceData GetInstanceDataByFolderId(AbstractUserContext user, string instanceId);

		[
			OperationContract
		]
		InstanceData[] GetUserInstances(AbstractUserContext userContext, string email);

		[
			OperationContract
		]
		InstanceData[] GetInstancesInFolder(AbstractUserContext context, string folderId);

		/// <summary>
		/// Start, stop, restart and uninstall each act on one instance id, while StopAllInstances
		/// and StartAllInstances take only the user context.
		/// </summary>
		[
			OperationContract
		]
		void StartInstance(AbstractUserContext userContext, string instanceId);

		[
			OperationContract
		]
		void StopInstance(AbstractUserContext userContext, string instanceId);

		[
			OperationContract
		]
		void UninstallInstance(AbstractUserContext userContext, string instanceId);

		[
			OperationContract
		]
		void StopAllInstances(AbstractUserContext userContext);

		[
			OperationContract
		]
		void RestartInstance(AbstractUserContext userContext, string instanceId);

		[
			OperationContract
		]
		void StartAllInstances(AbstractUserContext userContext);

		[
			OperationContract
		]
		void MoveInstanceToServer(AbstractUserContext userContext, string instanceId, string serverId);

		[
			OperationContract
		]
		void StopInstanceOnAllServers(AbstractUserContext userContext, string instanceId);

		/// <summary>
		/// Unlike the status operations that return InstanceStatus directly, this one is nullable
		/// and can return no status at all.
		/// </summary>
		[
			OperationContract
		]
		InstanceStatus? GetInstanceStatusOnCurrentServer(AbstractUserContext userContext, string instanceId);

		[
			OperationContract
		]
		void TestInstanceDatabaseConnection(AbstractUserContext userContext, string instanceId, bool serverOnly);

		/// <summary>
		/// DeleteInstance and DeleteInstanceWithDatabase share one signature, so the method chosen
		/// is the only difference a caller controls.
		/// </summary>
		[
			OperationContract
		]
		void DeleteInstance(AbstractUserContext userContext, string instanceId);

		[
			OperationContract
		]
		void DeleteInstanceWithDatabase(AbstractUserContext userContext, string instanceId);

		[
			OperationContract
		]
		bool CheckInstanceDatabaseExists(AbstractUserContext userContext, string dbServerName, string dbName);

		[
			OperationContract
		]
		void SetupInstancePlatformServer(AbstractUserContext userContext, string instanceId,
			PlatformServerSettings platformServerSettings);

		[
			OperationContract
		]
		void SyncAccounts(AbstractUserContext userContext, string instanceId);

		[
			OperationContract
		]
		void ActivateInstanceAccounts(AbstractUserContext userContext, string instanceId);

		[
			OperationContract
		]
		void DeactivateInstanceAccounts(AbstractUserContext userContext, string instanceId);

		[
			OperationContract
		]
		string[] GetInstanceAccountEmails(AbstractUserContext abstractUserContext, string instanceId);

		[
			OperationContract
		]
		void SetInstanceAccounts(AbstractUserContext userContext, string instanceId, string[] accountEmails);

		/// <summary>
		/// Account assignment comes in pairs keyed by email or by account id.
		/// AssignAccountToInstanceAndSetAdmin adds an isAdmin flag, and the unassign operations
		/// follow the same email or id split.
		/// </summary>
		[
			OperationContract
		]
		void AssignAccountToInstanceByEmail(AbstractUserContext userContext, string instanceId, string accountEmail);

		[
			OperationContract
		]
		void AssignAccountToInstance(AbstractUserContext userContext, string instanceId, string accountId);

		[
			OperationContract
		]
		void AssignAccountToInstanceAndSetAdmin(AbstractUserContext userContext, string instanceId, string accountId,
			bool isAdmin);

		[
			OperationContract
		]
		void UnassignAccountFromInstanceByEmail(AbstractUserContext userContext, string instanceId, string accountEmail);

		[
			OperationContract
		]
		void UnassignAccountFromInstance(AbstractUserContext userContext, string instanceId, string accountId);

		[
			OperationContract
		]
		string[] GetAccountInstances(AbstractUserContext abstractUserContext, string accountID);

		/// <summary>
		/// Admin accounts are set and unset only by email, unlike assignment, which also accepts an
		/// account id.
		/// </summary>
		[
			OperationContract
		]
		void SetInstanceAdminAccount(AbstractUserContext userContext, string instanceId, string adminAccountEmail);

		[
			OperationContract
		]
		void UnSetInstanceAdminAccount(AbstractUserContext userContext, string instanceId, string adminAccountEmail);

		[
			OperationContract
		]
		void BackupInstanceDatabaseToFile(AbstractUserContext userContext, string instanceId, bool makeUniqueFileName);

		[
			OperationContract
		]
		bool AccountIsInstanceUser(AbstractUserContext userContext, string userEmail);

		[
			OperationContract
		]
		void ChangeInstanceOwner(AbstractUserContext userContext, string instanceId, string accountId);
		
		/// <summary>
		/// Takes one account and many instance ids, the reverse shape of SetInstanceAccounts, which
		/// takes one instance and many account emails.
		/// </summary>
		[
			OperationContract
		]
		void SetAccountToInstances(AbstractUserContext userContext, string accountId, string[] instanceIds);

		[
			OperationContract
		]
		EntityHeaderData[] GetContractAccounts(AbstractUserContext userContext, string contractFolderId);
		
	}
}
