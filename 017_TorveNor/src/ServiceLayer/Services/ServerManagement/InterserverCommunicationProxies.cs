using System;
using System.ServiceModel;
using System.ServiceModel.Channels;

using TorveNor.ServiceLayer.Utilities;
using TorveNor.Data.DataTypes;

namespace TorveNor.ServiceLayer.Services.ServerManagement
{
    public static class InterserverCommunicationProxies
    {
        private static Log log = new Log(typeof(InterserverCommunicationProxies));

        /// <summary>
        /// The factory is built once on first use and shared for all server addresses; the address
        /// is applied to each channel, not to the factory.
        /// </summary>
        private static IChannelFactory<IInterserverCommunication> factory;
        /// <summary>
        /// Asks the server at serverAddress to start the instance, and the given user context is
        /// sent along with the call.
        /// </summary>
        public static void StartInstance(AbstractUserContext userContext, string serverAddress, string instanceId)
        {
            IInterserverCommunication proxy = GetInterserverCommunicationProxy(serverAddress);
            try
            {
                proxy.StartInstance(userContext, instanceId);
            }
            catch (Exception ex)
            {
                log.LogError(typeof(InterserverCommunicationProxies), ex, string.Format("error calling StartInstance api on Control instance for instance '{0}'", instanceId ?? ""));
                throw;
            }
            finally
            {
                CloseProxy((ICommunicationObject)proxy);
            }
        }
        public static void StopInstance(AbstractUserContext userContext, string serverAddress, string instanceId)
        {
            IInterserverCommunication proxy = GetInterserverCommunicationProxy(serverAddress);
            try
            {
                proxy.StopInstance(userContext, instanceId);
            }
            catch (Exception ex)
            {
                log.LogError(typeof(InterserverCommunicationProxies), ex, string.Format("error calling StopInstance api on Control instance for instance '{0}'", instanceId ?? ""));
                throw;
            }
            finally
            {
                CloseProxy((ICommunicationObject)proxy);
            }
        }
        public static void RestartInstance(AbstractUserContext userContext, string serverAddress, string instanceId)
        {
            IInterserverCommunication proxy = GetInterserverCommunicationProxy(serverAddress);
            try
            {
                proxy.RestartInstance(userContext, instanceId);
            }
            catch (Exception ex)
            {
                log.LogError(typeof(InterserverCommunicationProxies), ex, string.Format("error calling RestartInstance api on Control instance for instance '{0}'", instanceId ?? ""));
                throw;
            }
            finally
            {
                CloseProxy((ICommunicationObject)proxy);
            }
        }

        /// <summary>
        /// Returns null on any failure, including failure to build the channel, because here the
        /// channel is created inside the try. The failure is logged only as a warning.
        /// </summary>
        public static HostingServerInfo GetHostingServerInfo(string serverAddress)
        {
            // Starts out null so that finally can tell whether a channel was ever created.
            IInterserverCommunication proxy = null;
            try
            {
                proxy = GetInterserverCommunicationProxy(serverAddress);
                return proxy.GetCurrentServerInfo();
            }
            catch
            {
                // we're swallowing exceptions here because we can expect to get exceptions all over the place for a server that's down
                log.LogWarn(typeof(InterserverCommunicationProxies), string.Format("error calling GetHostingServerInfo api for server address: " + serverAddress));
                return null;
            }
            finally
            {
                // The channel is closed only when one exists, because CloseProxy throws
                // ArgumentNullException for null.
                if (proxy != null)
                    CloseProxy((ICommunicationObject)proxy);
            }
        }

        /// <summary>
        /// Both arguments must be non-empty, or ArgumentNullException is thrown before any channel
        /// opens. A null result means either that the remote read failed (the server side returns
        /// null) or that the call itself failed here.
        /// </summary>
        public static FileData GetFile(string serverAddress, string filePath)
        {
            if (string.IsNullOrEmpty(serverAddress))
                throw new ArgumentNullException("serverAddress");
            if (string.IsNullOrEmpty(filePath))
                throw new ArgumentNullException("filePath");

            IInterserverCommunication proxy = GetInterserverCommunicationProxy(serverAddress);
            try
            {
                return proxy.GetFile(filePath);
            }
            catch (Exception ex)
            {
                log.LogError(typeof(InterserverCommunicationProxies), ex, "error calling GetLogFileForInstance api for server address: " + serverAddress);
                return null;
            }
            finally
            {
                CloseProxy((ICommunicationObject)proxy);
            }
        }

        /// <summary>
        /// A faulted channel is aborted, because Close would try to talk to the remote server; any
        /// other channel is closed. Errors are logged and swallowed, so closing never replaces the
        /// result or exception of the call.
        /// </summary>
        private static void CloseProxy(ICommunicationObject proxy)
        {
            if (proxy == null)
                throw new ArgumentNullException("proxy");

            if (proxy.State == CommunicationState.Faulted)
            {
                try
                {
                    // should not communicate with the server but abort the connection
                    proxy.Abort();
                }
                catch (Exception ex)
                {
                    log.LogError(typeof(InterserverCommunicationProxies), ex, "error aborting faulted proxy");
                }
            }
            else
            {
                try
                {
                    proxy.Close();
                }
                catch (Exception ex)
                {
                    log.LogError(typeof(InterserverCommunicationProxies), ex, "error closing proxy");
                }
            }
        }

        /// <summary>
        /// Each call gets a new channel bound to the URL of the requested server. The calling
        /// method owns that channel and must pass it to CloseProxy.
        /// </summary>
        private static IInterserverCommunication GetInterserverCommunicationProxy(string serverAddress)
        {
            string serviceUrl = GetInterserverCommunicationUrl(serverAddress);
            log.LogDebug(null, "creating proxy '{0}'", serviceUrl);
            EndpointAddress featureResolverAddress = new EndpointAddress(serviceUrl);
            return GetInterserverCommunicationFactory().CreateChannel(featureResolverAddress);
        }

        /// <summary>
        /// Uses a basic HTTP binding with the receive limit set to int.MaxValue, the same as the
        /// host in InterServerCommunicationServices, so large file contents fit.
        /// </summary>
        private static IChannelFactory<IInterserverCommunication> GetInterserverCommunicationFactory()
        {
            if (factory == null)
            {
                factory = new ChannelFactory<IInterserverCommunication>(
                    new BasicHttpBinding { MaxReceivedMessageSize = int.MaxValue }
                    );
            }
            return factory;
        }

        public static string GetInterserverCommunicationUrl(string serverAddress)
        {
            return string.Format("http://{0}/decisions/InterServerCommunication", serverAddress);
        }
    }
}
