/*
 * Declares the server-to-server service contract for instances on a server. It reads server info,
 * the portal base URL, log and usage files, instance status and client statistics. It also
 * controls instance lifecycle and pushes synced objects, platform settings, distributed settings,
 * constants and modules. Lifecycle operations take an instance id, while the other operations that
 * target one instance take an instance name.
 */
using System.ServiceModel;
using TorveNor.Design.Flow.SystemConstants;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Data.DataTypes;
using TorveNor.ServiceLayer.Services.ServerManagement.Sync;
using TorveNor.ServiceLayer.Services.Statistics;

namespace TorveNor.ServiceLayer.Services.ServerManagement {
	[ServiceContract]
    public interface IInterServerCommunicationService {
	    [
		    OperationContract
	    ]
	    HostingServerInfo GetCurrentServerInfo(AbstractUserContext userContext);
	    
	    [
		    OperationContract
	    ]
	    FileData GetLogFile(AbstractUserContext userContext, string instanceName);

	    [
		    OperationContract
	    ]
	    FileData GetUsageFile(AbstractUserContext userContext, string instanceName);
	      
	    [
		    OperationContract
	    ]
	    string GetPortalBaseUrl(AbstractUserContext userContext);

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
	    void RestartInstance(AbstractUserContext userContext, string instanceId);

	    [
		    OperationContract
	    ]
	    void UninstallInstance(AbstractUserContext userContext, string instanceId);

	    /// <summary>
	    /// Returns a plain, non-nullable InstanceStatus, so an implementation must produce a value
	    /// or fail for any instance name it receives.
	    /// </summary>
	    [
		    OperationContract
	    ]
	    InstanceStatus GetInstanceStatus(AbstractUserContext userContext, string instanceName);

	    [
		    OperationContract
	    ]
	    ClientStatistic[] GetInstanceClientStatistics(AbstractUserContext userContext, string instanceName);

	    /// <summary>
	    /// Each operation from here on matches an operation of the user instance communication
	    /// contract, with the same remaining parameters plus the leading instance name. The matches
	    /// are SyncObject, GetPlatformServerSettings, SetupPlatformServer, DistributeSettings,
	    /// SetExtraConstants and InstallModule.
	    /// </summary>
	    [
		    OperationContract
	    ]
	    void SyncObjectToInstance(AbstractUserContext userContext, string instanceName, byte[] data, SyncOptions options);
	    
	    [
		    OperationContract
	    ]
	    PlatformServerSettings GetInstancePlatformServerSettings(AbstractUserContext userContext, string instanceName);

	    [
		    OperationContract
	    ]
	    void SetupPlatformServerToInstance(AbstractUserContext userContext, string instanceName,
		    PlatformServerSettings platformServerSettings);

	    [
		    OperationContract
	    ]
	    void DistributeSettingsToInstance(AbstractUserContext userContext, string instanceName,
		    DistributedInstanceSettings settings);
	    
	    [
		    OperationContract
	    ]
	    void SetConstants(AbstractUserContext userContext, string instanceName, FlowConstant[] constants);
	    
	    [
		    OperationContract
	    ]
	    void InstallModuleToInstance(AbstractUserContext userContext, string instanceName, string moduleName);
    }
}
