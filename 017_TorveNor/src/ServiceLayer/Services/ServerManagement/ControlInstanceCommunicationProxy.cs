/*
 * Calls the control instance's web service over HTTP on behalf of the current instance. Each
 * public method checks its preconditions, opens a fresh channel to the default instance's
 * InstanceCommunication address on localhost, makes one call, logs and rethrows any failure, and
 * closes or aborts the channel in finally. One channel factory is created on first use and shared
 * by all calls. Most methods need Settings.InstanceSettings to be set, and they throw before any
 * network work when it is null.
 */
using System.ServiceModel;
using System.ServiceModel.Channels;
using TorveNor.Utilities;

namespace TorveNor.ServiceLayer.Services.ServerManagement
{
    public static class ControlInstanceCommunicationProxy
    {
        private static readonly Log log = new Log(typeof(ControlInstanceCommunicationProxy));

        /// <summary>
        /// GetControlInstanceFactory sets this on first use and it is reused afterwards; each call
        /// still opens its own channel from it.
        /// </summary>
        private static IChannelFactory<IControlInstanceCommunication> controlInstanceFactory;

        /// <summary>
        /// Asks the control instance which modules belong to this instance, identifying the
        /// instance by Settings.InstanceSettings.InstanceId.
        /// </summary>
        public static string[] GetModulesForCurrentInstance()
        {
            if (Settings.InstanceSettings == null)
                throw new System.Exception("there is no current instance settings. Settings.InstanceSettings is null.");

            IControlInstanceCommunication proxy = GetControlInstanceProxy();
            try
            {
                return proxy.GetModulesForInstance(Settings.InstanceSettings.InstanceId);
            }
            catch (System.Exception ex)
            {
                // The id is replaced with an empty string when null, so a missing id still gives a
                // readable log message.
                log.LogError(null, ex, string.Format("error calling GetModulesForInstance api on Control instance from the instance '{0}'", Settings.InstanceSettings.InstanceId ?? ""));
                throw;
            }
            finally
            {
                CloseProxy((ICommunicationObject)proxy);
            }
        }

        /// <summary>
        /// Sends the serialized object bytes and the sync options to the control instance for
        /// syncing. Both arguments are checked first, so a payload that ArrayUtilities.IsEmpty
        /// reports as empty, or null options, throws ArgumentNullException before any channel is
        /// opened.
        /// </summary>
        public static void SyncObjectInControl(byte[] data, Sync.SyncOptions options)
        {
            if (ArrayUtilities.IsEmpty(data))
                throw new System.ArgumentNullException("data");
            if (options == null)
                throw new System.ArgumentNullException("options");

            // Instance settings are checked after the arguments, so bad arguments are reported
            // first.
            if (Settings.InstanceSettings == null)
                throw new System.Exception("there is no current instance settings. Settings.InstanceSettings is null.");

            IControlInstanceCommunication proxy = GetControlInstanceProxy();
            try
            {
                proxy.SyncObject(data,options);
            }
            catch (System.Exception ex)
            {
                log.LogError(null, ex, "error calling Sync api on Control instance");
                throw;
            }
            finally
            {
                CloseProxy((ICommunicationObject)proxy);
            }
        }

        /// <summary>
        /// Requires instance settings to be present, although only the email address is sent; the
        /// control instance's answer is returned unchanged.
        /// </summary>
        public static bool AccountExistsByEmail(string emailAddress)
        {
            if (Settings.InstanceSettings == null)
                throw new System.Exception("there is no current instance settings. Settings.InstanceSettings is null.");

            IControlInstanceCommunication proxy = GetControlInstanceProxy();
            try
            {
                return proxy.AccountExistsByEmail(emailAddress);
            }
            catch (System.Exception ex)
            {
                log.LogError(null, ex, "error calling CheckAccountExistsByEmail api on Control instance");
                throw;
            }
            finally
            {
                CloseProxy((ICommunicationObject)proxy);
            }
        }

        /// <summary>
        /// Unlike the other calls, this one does not read instance settings; it only requires a
        /// non-empty instanceId and rejects both null and empty with ArgumentNullException.
        /// </summary>
        public static void RestartUserInstance(string instanceId)
        {
            if (string.IsNullOrEmpty(instanceId))
                throw new System.ArgumentNullException("instanceId");

            IControlInstanceCommunication proxy = GetControlInstanceProxy();
            try
            {
                log.LogDebug(typeof(ControlInstanceCommunicationProxy), string.Format("Restarting User Instance with Id: '{0}'", instanceId));
                proxy.RestartUserInstance(instanceId);
            }
            catch (System.Exception ex)
            {
                log.LogError(null, ex, "error calling RestartUserInstance api on Control instance");
                throw;
            }
            finally
            {
                CloseProxy((ICommunicationObject)proxy);
            }
        }

        /// <summary>
        /// Instance settings must be present up front, and their instance id is used in the error
        /// log; the call itself sends no arguments.
        /// </summary>
        public static string GetInfrastructureAdminEmail()
        {
            if (Settings.InstanceSettings == null)
                throw new System.Exception("there is no current instance settings. Settings.InstanceSettings is null.");

            IControlInstanceCommunication proxy = GetControlInstanceProxy();
            try
            {
                return proxy.GetInfrastructureAdminEmail();
            }
            catch (System.Exception ex)
            {
                log.LogError(null, ex, string.Format("error calling GetInfrastructureAdminEmail api on Control instance from the instance '{0}'", Settings.InstanceSettings.InstanceId ?? ""));
                throw;
            }
            finally
            {
                CloseProxy((ICommunicationObject)proxy);
            }
        }

        /// <summary>
        /// Works the same way as GetModulesForCurrentInstance, but asks for the modules that can be
        /// installed on the current instance.
        /// </summary>
        public static string[] GetInstallableModulesForCurrentInstance()
        {
            if (Settings.InstanceSettings == null)
                throw new System.Exception("there is no current instance settings. Settings.InstanceSettings is null.");

            IControlInstanceCommunication proxy = GetControlInstanceProxy();
            try
            {
                return proxy.GetInstallableModulesForInstance(Settings.InstanceSettings.InstanceId);
            }
            catch (System.Exception ex)
            {
                log.LogError(null, ex, string.Format("error calling GetInstallableModulesForInstance api on Control instance from the instance '{0}'", Settings.InstanceSettings.InstanceId ?? ""));
                throw;
            }
            finally
            {
                CloseProxy((ICommunicationObject)proxy);
            }
        }

        /// <summary>
        /// Sends the module name together with the current instance's id; moduleName is passed on
        /// without any check.
        /// </summary>
        public static void AssignModuleToCurrentInstance(string moduleName)
        {
            if (Settings.InstanceSettings == null)
                throw new System.Exception("there is no current instance settings. Settings.InstanceSettings is null.");

            IControlInstanceCommunication proxy = GetControlInstanceProxy();
            try
            {
                proxy.AssignModuleToInstance(moduleName,Settings.InstanceSettings.InstanceId);
            }
            catch (System.Exception ex)
            {
                log.LogError(null, ex, string.Format("error calling AssignModuleToCurrentInstance api on Control instance from the instance '{0}'", Settings.InstanceSettings.InstanceId ?? ""));
                throw;
            }
            finally
            {
                CloseProxy((ICommunicationObject)proxy);
            }
        }

        /// <summary>
        /// Follows the same rule as the other proxies: a faulted channel is aborted, because
        /// closing it would try to talk to the server, and any other channel is closed. Errors are
        /// logged and swallowed, so they never hide the outcome of the call.
        /// </summary>
        private static void CloseProxy(ICommunicationObject proxy)
        {
            if (proxy == null)
                throw new System.ArgumentNullException("proxy");

            if (proxy.State == CommunicationState.Faulted)
            {
                try
                {
                    // should not communicate with the server but abort the connection
                    proxy.Abort();
                }
                catch (System.Exception ex)
                {
                    log.LogError(null, ex, "error aborting faulted proxy");
                }
            }
            else
            {
                try
                {
                    proxy.Close();
                }
                catch (System.Exception ex)
                {
                    log.LogError(null, ex, "error closing proxy");
                }
            }
        }

        private static IControlInstanceCommunication GetControlInstanceProxy()
        {
            string serviceUrl = GetInstanceCommunicationUrl(Settings.GetSettings().DefaultInstanceName);
            log.LogDebug(null, "creating proxy '{0}'", serviceUrl);
            EndpointAddress featureResolverAddress = new EndpointAddress(serviceUrl);
            return GetControlInstanceFactory().CreateChannel(featureResolverAddress);
        }

        /// <summary>
        /// Uses a basic HTTP binding with the received-message limit raised to int.MaxValue, so
        /// large replies are not rejected by the default size limit.
        /// </summary>
        private static IChannelFactory<IControlInstanceCommunication> GetControlInstanceFactory()
        {
            if (controlInstanceFactory == null)
            {
                controlInstanceFactory = new ChannelFactory<IControlInstanceCommunication>(
                    new BasicHttpBinding { MaxReceivedMessageSize = int.MaxValue }
                    );
            }
            return controlInstanceFactory;
        }

        public static string GetInstanceCommunicationUrl(string instanceName, string serverName = "localhost")
        {
            return string.Format("http://{0}/decisions/InstanceCommunication/{1}", serverName, instanceName);
        }
    }
}
