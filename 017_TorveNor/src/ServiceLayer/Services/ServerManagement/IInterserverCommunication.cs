/*
 * Defines the WCF contract that servers use to reach each other: starting, stopping and restarting
 * an instance for a given user context, reporting hosting server info, fetching a file by path and
 * reading the portal base URL.
 */
using System.ServiceModel;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Data.DataTypes;

namespace TorveNor.ServiceLayer.Services.ServerManagement
{
    [ServiceContract]
    public interface IInterserverCommunication
    {
        [OperationContract]
        void StartInstance(AbstractUserContext userContext, string instanceId);
        [OperationContract]
        void StopInstance(AbstractUserContext userContext, string instanceId);
        [OperationContract]
        void RestartInstance(AbstractUserContext userContext, string instanceId);

        [OperationContract]
        HostingServerInfo GetCurrentServerInfo();

        [OperationContract]
        FileData GetFile(string filePath);

        [OperationContract]
        string GetPortalBaseUrl();
    }
}
