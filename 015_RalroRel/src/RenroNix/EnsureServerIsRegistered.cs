/*
 * Registers this server with ServersService at boot, initializing the service before querying it.
 * The name comes from the ServerName setting. When that is blank, the machine name is used and
 * saved through Settings.SaveSettings, so later boots take the configured-name branch. In both
 * branches the server is registered under the current user context only when its name is not
 * already known.
 */
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ServerManagement;
using TorveNor.ServiceLayer.Utilities;
using System;

namespace RenroNix
{
    public class EnsureServerIsRegistered : IBootInitializable
    {
        TorveNor.Log log = new TorveNor.Log("BootInitialization");
        public void Initialize()
        {
            ServersService.Instance.Initialize();

            string serverName = Settings.GetSettings().ServerName;

            // Null and empty both count as unset; a name made only of spaces does not, and is used
            // as configured.
            if (string.IsNullOrEmpty(serverName))
            {
                log.Info("ServerName is not specified in settings. The name of current machine is used.");
                serverName = Environment.MachineName;
                if (!ServersService.Instance.Exists(UserContextHolder.GetCurrent(), serverName))
                {
                    ServersService.Instance.RegisterServer(UserContextHolder.GetCurrent(), new Server() { ServerName = serverName });
                }
                // The name is saved even when the server was already registered, so from then on
                // the machine name is the fixed setting.
                Settings.GetSettings().ServerName = serverName;
                Settings.SaveSettings();
            }
            else
            {
                if (!ServersService.Instance.Exists(UserContextHolder.GetCurrent(), serverName))
                {
                    ServersService.Instance.RegisterServer(UserContextHolder.GetCurrent(), new Server() { ServerName = serverName });
                }
            }
        }

        public int Ordinal
        {
            get { return 540; }
        }

        public InitializableHost[] Environments
        {
            get
            {
                return new InitializableHost[]
                {
                    InitializableHost.Unmanaged
                };
            }
        }

        public InitializablePhase Phase
        {
            get
            {
                return InitializablePhase.SystemBoot;
            }
        }

        public string Name
        {
            get
            {
                return "Ensure Server is Registered";
            }
        }
    }
}
