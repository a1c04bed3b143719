/*
 * Calls the inter-server communication service on another server, or on this one, to control
 * instances and exchange data with them. Each wrapper puts one service call in a lambda. Void
 * calls pass it to InvokeProxy and calls with a result pass it to GetFromProxy. Both build a new
 * client for the target server, run the lambda, log any exception and rethrow it unless told not
 * to. Every call carries a newly built SYSTEM secured context, not the caller's.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using TorveNor.Design.Flow.SystemConstants;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.ServerManagement.Sync;
using TorveNor.ServiceLayer.Services.Statistics;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Data.DataTypes;

namespace TorveNor.ServiceLayer.Services.ServerManagement
{
    public static class InterServerCommunicationHost
    {
        private static bool initialized;

        public static bool Initialized => initialized;

        private static Log log = new Log(typeof(InterServerCommunicationHost));

        public static void Open()
        {
        }

        public static void Close()
        {
        }
    }
    public static class InterServerCommunicationProxy
    {
        private static Log log = new Log(typeof(InterServerCommunicationProxy));

        static IChannelFactory<IInterServerCommunicationService> factory;

        private delegate void InvokeProxyMethodDelegateDelegate(IInterServerCommunicationService proxy);
        private delegate T InvokeProxyMethodWithAnyReturnDelegate<T>(IInterServerCommunicationService proxy);

        /// <summary>
        /// Built anew for each remote call, from a key made for the SYSTEM account.
        /// </summary>
        private static AbstractUserContext GetSecuredContext()
        {
            return new SecuredUserContext(AccountService.CreateSecuredUserContextKey("SYSTEM", null));
        }


        internal static void StartInstance(ServerInstance serverInstance)
        {
            // Start, stop, restart and uninstall address the instance by HostInstanceId. The
            // status, statistics, sync, settings, constants and module calls below pass
            // InstanceName.
            InvokeProxy(serverInstance.Server, proxy => {
                proxy.StartInstance(GetSecuredContext(), serverInstance.HostInstanceId);
            });
        }

        internal static void StopInstance(ServerInstance serverInstance)
        {
            InvokeProxy(serverInstance.Server, proxy => {
                proxy.StopInstance(GetSecuredContext(), serverInstance.HostInstanceId);
            });
        }

        internal static void RestartInstance(ServerInstance serverInstance)
        {
            InvokeProxy(serverInstance.Server, proxy => {
                proxy.RestartInstance(GetSecuredContext(), serverInstance.HostInstanceId);
            });
        }

        internal static void UninstallInstance(ServerInstance serverInstance)
        {
            InvokeProxy(serverInstance.Server, proxy => {
                proxy.UninstallInstance(GetSecuredContext(), serverInstance.HostInstanceId);
            });
        }

        internal static InstanceStatus GetInstanceStatus(ServerInstance serverInstance)
        {
            // Errors are logged and rethrown, since throwIfError defaults to true.
            return GetFromProxy( serverInstance.Server, proxy => {
                return proxy.GetInstanceStatus(GetSecuredContext(), serverInstance.InstanceName);
            });
        }
        
        internal static HostingServerInfo GetHostingServerInfo(Server server)
        {
            // Passing false makes a failed call log the error and return the type's default value
            // instead of throwing. The log file, usage file and portal URL calls below do the
            // same.
            return GetFromProxy(server, proxy => {
               return proxy.GetCurrentServerInfo(GetSecuredContext());
            }, false);
        }

        internal static FileData GetLogFile(Server server, string instanceName)
        {
            return GetFromProxy(server, proxy =>
            {
                return proxy.GetLogFile(GetSecuredContext(), instanceName);
            }, false);
        }

        internal static FileData GetUsageFile(Server server, string instanceName)
        {
            return GetFromProxy(server, proxy =>
            {
                return proxy.GetUsageFile(GetSecuredContext(), instanceName);
            }, false);
        }

        internal static string GetPortalBaseUrl(Server server)
        {
            return GetFromProxy(server, proxy =>
            {
                return proxy.GetPortalBaseUrl(GetSecuredContext());
            }, false);
        }

        internal static ClientStatistic[] GetInstanceClientStatistics(ServerInstance serverInstance)
        {
            return GetFromProxy(serverInstance.Server, proxy => {
                return proxy.GetInstanceClientStatistics(GetSecuredContext(), serverInstance.InstanceName); 
            });
        }

        internal static void SyncObjectToInstance(ServerInstance serverInstance, byte[] data, SyncOptions options)
        {
            InvokeProxy(serverInstance.Server, proxy => {
                proxy.SyncObjectToInstance(GetSecuredContext(), serverInstance.InstanceName, data, options); 
            });
        }

        internal static PlatformServerSettings GetInstancePlatformServerSettings(ServerInstance serverInstance)
        {
            return GetFromProxy(serverInstance.Server, proxy => {
                return proxy.GetInstancePlatformServerSettings(GetSecuredContext(), serverInstance.InstanceName);
            });
        }

        internal static void SetupPlatformServerToInstance(ServerInstance serverInstance,
            PlatformServerSettings platformServerSettings)
        {
            InvokeProxy(serverInstance.Server, proxy => {
                proxy.SetupPlatformServerToInstance(GetSecuredContext(), serverInstance.InstanceName, platformServerSettings);
            });
        }

        internal static void DistributeSettingsToInstance(ServerInstance serverInstance,
            DistributedInstanceSettings settings)
        {
            InvokeProxy(serverInstance.Server, proxy => {
                proxy.DistributeSettingsToInstance(GetSecuredContext(), serverInstance.InstanceName, settings);
            });
        }

        internal static void SetConstants(ServerInstance serverInstance,
            FlowConstant[] constants)
        {
            InvokeProxy(serverInstance.Server, proxy => {
                proxy.SetConstants(GetSecuredContext(), serverInstance.InstanceName, constants);
            });
        }

        /// <summary>
        /// Unlike the other wrappers, this one is public.
        /// </summary>
        public static void InstallModule(ServerInstance serverInstance, string moduleName)
        {
            InvokeProxy(serverInstance.Server, proxy => {
                proxy.InstallModuleToInstance(GetSecuredContext(), serverInstance.InstanceName, moduleName);
            });
        }

        /// <summary>
        /// The client is created outside the try. A null server therefore throws
        /// ArgumentNullException whatever throwIfError says; only the invoked call gets the logging
        /// and the flag.
        /// </summary>
        private static void InvokeProxy(Server server, InvokeProxyMethodDelegateDelegate invoke, bool throwIfError = true)
        {
            var proxy = GetInterserverCommunicationProxy(server);
            try
            {
                invoke(proxy);
            }
            catch (Exception ex)
            {
                log.Error(ex, $"error calling API on server '{server}'");

                // A bare throw rethrows the caught exception with its original stack trace, so
                // callers see the failure from the call itself.
                if (throwIfError)
                    throw;
            }
        }

        private static T GetFromProxy<T>(Server server, InvokeProxyMethodWithAnyReturnDelegate<T> invoke, bool throwIfError = true)
        {
            // A null server is rejected before any client is built, whatever throwIfError says.
            if (server == null)
            {
                throw new ArgumentNullException("serverInstance");
            }

            var proxy = GetInterserverCommunicationProxy(server);
            // If the call throws and throwIfError is false, the caller gets this default value.
            var val = default(T);
            try
            {
                val = invoke(proxy);
            }
            catch (Exception ex)
            {
                log.Error(ex, $"error calling API on server '{server}'");

                if (throwIfError)
                    throw;
            }

            return val;
        }

        private static IInterServerCommunicationService GetInterserverCommunicationProxy(Server server)
        {
            if (server == null)
            {
                throw new ArgumentNullException(nameof(server));
            }
            // The current server is reached through the configured PortalBaseUrl, and any other
            // server through its DefaultAddress.
            return GetInterserverCommunicationProxy(server.IsCurrent() ? Settings.GetSettings().PortalBaseUrl : server.DefaultAddress);

        }

        private static IInterServerCommunicationService GetInterserverCommunicationProxy(string serverAddress)
        {
            // The endpoint is the server address, a slash, and the default instance name from
            // settings. A new client is made on every call and is not kept here.
            return new InterServerCommunicationServiceClient(
                serverAddress + "/" + Settings.GetSettings().DefaultInstanceName);
        }
    }
}
