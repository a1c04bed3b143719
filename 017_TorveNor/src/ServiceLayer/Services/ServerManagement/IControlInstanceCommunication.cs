/*
 * Defines the WCF contract that the control instance offers to the instances it manages: object
 * syncing, account checks and account sync, module lists and module assignment, restarts, admin
 * email lookup and instance status reports. ControlInstanceCommunicationProxy calls it over basic
 * HTTP and passes the current instance's id wherever an instanceId is asked for.
 */
using System.ServiceModel;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Services.ServerManagement
{
    [ServiceContract]
    public interface IControlInstanceCommunication
    {
        /// <summary>
        /// Asks the control instance to sync a given decisions object to all the instances managed by the control instance
        /// </summary>
        /// <param name="data">the contents of the physical storage file which holds the decisions object</param>
        [OperationContract]
        void SyncObject(byte[] data, Sync.SyncOptions options);

        [OperationContract]
        bool AccountExistsByEmail(string emailAddress);

        /// <summary>
        /// Through the proxy this is called with the current instance's
        /// InstanceSettings.InstanceId, and it answers with module names as plain strings.
        /// </summary>
        [OperationContract]
        string[] GetModulesForInstance(string instanceId);

        [OperationContract]
        string[] GetInstallableModulesForInstance(string instanceId);

        [OperationContract]
        void AssignModuleToInstance(string moduleName, string instanceId);

        [OperationContract]
        void RestartUserInstance(string instanceId);

        [OperationContract]
        string GetInfrastructureAdminEmail();

        [OperationContract]
        AccountInfo[] GetAccountsForInstance(string instanceId);

        [OperationContract]
        void SyncAccounts(string instanceId, AccountSync[] accounts);

        [OperationContract]
        void UpdateServerInstanceStatus(string serverName, string instanceId, InstanceStatus status);

        [OperationContract]
        void NotifyUserInstanceStarted(string instanceId);
    }
}
