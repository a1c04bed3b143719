/*
 * Serves the inter-server contract on this machine by passing each call to the local instance,
 * server, file and settings services. It keeps no state apart from its logger.
 */
using System.ServiceModel;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Data.DataTypes;
using System.IO;

namespace TorveNor.ServiceLayer.Services.ServerManagement
{
    /// <summary>
    /// With this behavior, exception details from these methods are included in the SOAP faults
    /// sent back to the calling server.
    /// </summary>
    [ServiceBehavior(IncludeExceptionDetailInFaults=true)]
    class InterServerCommunication : IInterserverCommunication
    {
        private Log log = new Log(typeof(InterServerCommunication));

        public void StartInstance(AbstractUserContext userContext, string instanceId)
        {
            InstanceService.Instance.StartInstance(userContext, instanceId);
        }
        public void StopInstance(AbstractUserContext userContext, string instanceId)
        {
            InstanceService.Instance.StopInstance(userContext, instanceId);
        }
        public void RestartInstance(AbstractUserContext userContext, string instanceId)
        {
            InstanceService.Instance.RestartInstance(userContext, instanceId);
        }

        public HostingServerInfo GetCurrentServerInfo()
        {
            return ServersService.Instance.GetCurrentHostingServerInfo();
        }

        /// <summary>
        /// Returns the file's name and its bytes as loaded by FileUtilities.LoadLockedFile. Any
        /// failure is logged together with the path and turned into a null result, so callers must
        /// handle null.
        /// </summary>
        public FileData GetFile(string filePath)
        {
            try
            {
                return new FileData
                {
                    FileName = Path.GetFileName(filePath),
                    Contents = FileUtilities.LoadLockedFile(filePath)
                };
            }
            catch
            {
                log.LogError(this, "Error reading file by path: " + filePath);
                return null;
            }
        }

        public string GetPortalBaseUrl()
        {
            return Settings.GetSettings().PortalBaseUrl;
        }
    }
}
