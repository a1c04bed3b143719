/*
 * Declares the control-restricted service contract over Server entities and also inherits the
 * initializable service contract. It adds server registration, reading and setting the current
 * server's type, and lookup by name. It also covers hosting and database server info, updating
 * info for all servers and creating server groups.
 */
using System.ServiceModel;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Services.ServerManagement {
    
    [RestrictServerType(InstanceType.Control)]
    [ServiceContract]
	public interface IServersService : IBaseEntityService<Server>, IInitializableService
	{
		[OperationContract]
		void RegisterServer(AbstractUserContext context, Server server);

		[OperationContract]
		ServerType GetCurrentServerType(AbstractUserContext userContext);

		[OperationContract]
		void SetCurrentServerType(AbstractUserContext userContext, ServerType serverType);
		
		[OperationContract]
		Server GetCurrentServer(AbstractUserContext userContext);

		[OperationContract]
		Server GetServerByName(AbstractUserContext userContext, string serverName);

		/// <summary>
		/// The only operation in this contract without a user context parameter.
		/// </summary>
		[OperationContract]
		HostingServerInfo GetCurrentHostingServerInfo();

		[OperationContract]
		string GetCurrentDatabaseServerName(AbstractUserContext user);

		[OperationContract]
		void UpdateInfoForAllServers(AbstractUserContext user);
		
		[OperationContract]
		void CreateServerGroup(AbstractUserContext user, ServerGroupInfo serverGroupInfo);
		
	}
}
