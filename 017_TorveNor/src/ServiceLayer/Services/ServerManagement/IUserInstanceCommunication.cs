/*
 * Declares a WCF service contract for configuring and querying an instance: it takes synced object
 * bytes and accounts, platform, distributed and constant settings, and returns statistics, status,
 * a session string and password checks.
 */
using System.ServiceModel;
using TorveNor.ServiceLayer.Services.Statistics;
using TorveNor.Design.Flow.SystemConstants;
using TorveNor.ServiceLayer.Services.ServerManagement.Sync;

namespace TorveNor.ServiceLayer.Services.ServerManagement
{
	[ServiceContract]
	public interface IUserInstanceCommunication
	{
		/// <summary>
		/// Object data travels as a raw byte array, with SyncOptions passed alongside it.
		/// </summary>
		[OperationContract]
		void SyncObject(byte[] data, SyncOptions options);

		[OperationContract]
		ClientStatistic[] LoadAllClientStatistics();

		[OperationContract]
		void SetupPlatformServer(PlatformServerSettings platformServerSettings);

		[OperationContract]
		void SetupDistributedSettings(DistributedInstanceSettings settings);

		/// <summary>
		/// Counterpart to SetupPlatformServer, returning the same PlatformServerSettings type.
		/// </summary>
		[OperationContract]
		PlatformServerSettings GetPlatformServerSettings();

		[OperationContract]
		void SetConstants(FlowConstant[] constants);

		[OperationContract]
		string GetInfrastructureAdminSession();

		[OperationContract]
		bool ValidateUserPassword(string userId, string password);

		[OperationContract]
		InstanceStatus GetInstanceStatus();

		[OperationContract]
		void SyncAccounts(AccountSync[] accounts);

		[OperationContract]
		void ManageStatisticalTracking(bool trackStat);

		[OperationContract]
		void ManageClustering(bool enableCluster);
	}
}
