/*
 * Implements the inter-server service endpoint that the proxy calls. It is registered under the
 * name InterServerCommunicationService and puts exception details into faults. Instance control
 * goes to InstanceService; per-instance data and settings calls go to
 * UserInstanceCommunicationProxy by instance name. Log and usage requests read files from this
 * server's disk. Most methods ignore the received userContext: start, stop and restart use the
 * context from UserContextHolder, and only uninstall passes the received one on.
 */
using System;
using System.IO;
using System.ServiceModel;
using TorveNor.Design.Flow.SystemConstants;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.ServerManagement.Sync;
using TorveNor.ServiceLayer.Services.Statistics;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Data.DataTypes;

namespace TorveNor.ServiceLayer.Services.ServerManagement
{
    [ServiceBehavior(IncludeExceptionDetailInFaults = true)]
    [RegisterUser()]
    [AutoRegisterService("InterServerCommunicationService", typeof(IInterServerCommunicationService))]
    public class InterServerCommunicationService : IInterServerCommunicationService
    {
        private Log log = new Log(typeof(InterServerCommunicationService));

        static InterServerCommunicationService _instance;

        /// <summary>
        /// Created on first read and reused after that.
        /// </summary>
        internal static InterServerCommunicationService Instance => _instance ?? (_instance = new InterServerCommunicationService());

        public HostingServerInfo GetCurrentServerInfo(AbstractUserContext userContext)
        {
            return ServersService.Instance.GetCurrentHostingServerInfo();
        }

        public FileData GetLogFile(AbstractUserContext userContext, string instanceName)
        {
            string logsDirectory = Settings.GetSettings().LogsDirectory;
            // The caller supplies the instance name, which is joined into the path. The check
            // below decides whether the file may be read, so a name with parent-directory segments
            // that climbs out of the directory returns null.
            string logFile = Path.Combine(logsDirectory, $"{instanceName}.log");
            if (!IsInsideDirectory(logsDirectory, logFile))
            {
                log.Warn("Error reading file by path: " + logFile);
                return null;
            }
            return GetFile(userContext, logFile);
        }

        public FileData GetUsageFile(AbstractUserContext userContext, string instanceName)
        {
            // Usage files are read from a Logs folder under the base directory, which may not be
            // the configured LogsDirectory.
            string usageDirectory = Path.Combine(BaseDirectoryConstant.BaseDirectory, "Logs");
            string usageFile = Path.Combine(usageDirectory, $"{instanceName}.Usage.csv");
            if (!IsInsideDirectory(usageDirectory, usageFile))
            {
                log.Warn("Error reading file by path: " + usageFile);
                return null;
            }
            return GetFile(userContext, usageFile);
        }

        /// <summary>
        /// Turns both paths into full paths and checks that the file lies under the base; the "."
        /// segment is removed by GetFullPath. The added trailing separator stops a sibling such as
        /// Logs2 from matching base Logs. The comparison is ordinal and therefore case-sensitive.
        /// Any exception during path resolution counts as outside.
        /// </summary>
        private static bool IsInsideDirectory(string baseDirectory, string filePath)
        {
            try
            {
                string basePath = Path.GetFullPath(Path.Combine(baseDirectory, "."));
                if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString()))
                    basePath += Path.DirectorySeparatorChar;
                return Path.GetFullPath(filePath).StartsWith(basePath, StringComparison.Ordinal);
            }
            catch
            {
                return false;
            }
        }

        private FileData GetFile(AbstractUserContext userContext, string filePath)
        {
            // Read failures, such as a missing file, are logged and return null rather than a
            // fault. Callers therefore get null both for a rejected path and for an unreadable
            // file.
            try
            {
                return new FileData()
                {
                    FileName = Path.GetFileName(filePath),
                    Contents = FileUtilities.LoadLockedFile(filePath)
                };
            }
            catch
            {
                log.Warn("Error reading file by path: " + filePath);

                return null;
            }
        }

        public string GetPortalBaseUrl(AbstractUserContext userContext)
        {
            return Settings.GetSettings().PortalBaseUrl;
        }

        public void StartInstance(AbstractUserContext userContext, string instanceId)
        {
            // Runs under the context from UserContextHolder, not the userContext received.
            InstanceService.Instance.StartInstance(UserContextHolder.GetCurrent(), instanceId);
        }

        public void StopInstance(AbstractUserContext userContext, string instanceId)
        {
            InstanceService.Instance.StopInstance(UserContextHolder.GetCurrent(), instanceId);
        }

        public void RestartInstance(AbstractUserContext userContext, string instanceId)
        {
            InstanceService.Instance.RestartInstance(UserContextHolder.GetCurrent(), instanceId);
        }


        public void UninstallInstance(AbstractUserContext userContext, string instanceId)
        {
            // Here the received userContext is passed on, unlike in start, stop and restart.
            InstanceService.Instance.UninstallInstance(userContext, instanceId);
        }

        public InstanceStatus GetInstanceStatus(AbstractUserContext userContext, string instanceName)
        {
            return UserInstanceCommunicationProxy.GetInstanceStatus(instanceName);
        }

        public ClientStatistic[] GetInstanceClientStatistics(AbstractUserContext userContext, string instanceName)
        {
            return UserInstanceCommunicationProxy.GetClientStatistics(instanceName);
        }

        public void SyncObjectToInstance(AbstractUserContext userContext, string instanceName, byte[] data, SyncOptions options)
        {
            UserInstanceCommunicationProxy.SyncObject(instanceName, data, options);
        }

        public PlatformServerSettings GetInstancePlatformServerSettings(AbstractUserContext userContext, string instanceName)
        {
            return UserInstanceCommunicationProxy.GetPlatformServerSettings(instanceName);
        }

        public void SetupPlatformServerToInstance(AbstractUserContext userContext, string instanceName,
            PlatformServerSettings platformServerSettings)
        {
            UserInstanceCommunicationProxy.SetupPlatformServer(instanceName, platformServerSettings);
        }

        public void DistributeSettingsToInstance(AbstractUserContext userContext, string instanceName,
            DistributedInstanceSettings settings)
        {
            UserInstanceCommunicationProxy.DistributeSettings(instanceName, settings);
        }

        public void SetConstants(AbstractUserContext userContext, string instanceName, FlowConstant[] constants)
        {
            UserInstanceCommunicationProxy.SetExtraConstants(instanceName, constants);
        }

        public void InstallModuleToInstance(AbstractUserContext userContext, string instanceName, string moduleName)
        {
            UserInstanceCommunicationProxy.InstallModule(instanceName, moduleName);
        }
    }
}
