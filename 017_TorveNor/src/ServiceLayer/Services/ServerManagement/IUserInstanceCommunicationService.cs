/*
 * Declares a service contract whose operations take only a user context and no instance
 * identifier. It syncs objects, reports client statistics and instance status, reads and applies
 * platform server settings, receives distributed settings and extra flow constants, and installs
 * modules.
 */
using System.ServiceModel;
using TorveNor.Design.Flow.SystemConstants;
using TorveNor.ServiceLayer.Services.ServerManagement.Sync;
using TorveNor.ServiceLayer.Services.Statistics;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Services.ServerManagement
{
	[ServiceContract]
	public interface IUserInstanceCommunicationService
	{
		/// <summary>
		/// Syncs a object to the local instance
		/// </summary>
		[OperationContract]
		void SyncObject(AbstractUserContext userContext, byte[] data, SyncOptions options);
		
		/// <summary>
		/// Returns ClientStatistic entries, the same type the inter-server contract returns for a
		/// named instance.
		/// </summary>
		[OperationContract]
		ClientStatistic[] GetClientStatistics(AbstractUserContext userContext);

		[OperationContract]
		void SetupPlatformServer(AbstractUserContext userContext, PlatformServerSettings platformServerSettings);
		
		[OperationContract]
		void DistributeSettings(AbstractUserContext userContext, DistributedInstanceSettings settings);

		[OperationContract]
		PlatformServerSettings GetPlatformServerSettings(AbstractUserContext userContext);
		
		[OperationContract]
		void SetExtraConstants(AbstractUserContext userContext, FlowConstant[] constants);

		[OperationContract]
		InstanceStatus GetInstanceStatus(AbstractUserContext userContext);
		
		[OperationContract]
		void InstallModule(AbstractUserContext userContext, string moduleName);
	}
}
