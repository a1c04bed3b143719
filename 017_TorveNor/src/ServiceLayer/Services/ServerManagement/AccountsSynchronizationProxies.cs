/*
 * Calls the account synchronization WCF services over basic HTTP to push account changes to a user
 * instance, push them to the control instance, or read this instance's accounts from the control
 * instance. Each call creates a one-use channel from a lazily built, cached channel factory. When
 * the call ends, the channel is closed, or aborted if it is faulted. Call failures are logged and
 * rethrown, while close or abort failures are only logged. Endpoint addresses come from
 * GetAccountSynchronizationUrl.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using TorveNor.ServiceLayer.Services.Logging;
using TorveNor.Utilities;

namespace TorveNor.ServiceLayer.Services.ServerManagement {
    public static class AccountsSynchronizationProxies {
        /// <summary>
        /// Created on first use and reused for every later user-instance channel.
        /// </summary>
        static IChannelFactory<IUserInstanceAccounts> userInstanceFactory;
        static IChannelFactory<IControlInstanceAccounts> controlInstanceFactory;
        private static readonly Log log = new Log(typeof (AccountsSynchronizationProxies));

        public static void SyncUserInstance(ServerInstance serverInstance, AccountSync[] accounts) {
            // Validates the instance, its server and its name before any channel exists, so bad
            // input throws ArgumentException without any network work.
            if (serverInstance == null || serverInstance.Instance == null || serverInstance.Server == null) throw new System.ArgumentException("server instance is invalid", "serverInstance");
            if (string.IsNullOrEmpty(serverInstance.InstanceName)) throw new System.ArgumentException("instance name cannot be null nor empty", "serverInstance");

            // When ArrayUtilities reports the array empty, return before creating a channel.
            if (ArrayUtilities.IsEmpty(accounts)) return;

            // The server's DefaultAddress becomes the host part of the endpoint URL.
            IUserInstanceAccounts proxy = GetUserInstanceProxy(serverInstance.InstanceName, serverInstance.Server.DefaultAddress);

            try {
                proxy.Sync(accounts);
            }
            catch (Exception e) {
                log.LogError(e, string.Format("error calling Sync api on instance '{0}'", serverInstance.InstanceName));
                // A bare throw keeps the original stack trace; the finally block still closes the
                // channel.
                throw;
            }
            finally {
                CloseProxy((ICommunicationObject)proxy);
            }
        }

        public static AccountInfo[] GetInstanceAccounts() {
            // InstanceSettings supplies the instance id sent to the control instance, so the call
            // cannot be made without it.
            if (Settings.InstanceSettings == null) throw new Exception("there is no current instance settings. Settings.InstanceSettings is null.");

            IControlInstanceAccounts proxy = GetControlInstanceProxy();

            try {
                return proxy.GetInstanceAccounts(Settings.InstanceSettings.InstanceId);
            }
            catch (Exception e) {
                log.LogError(e, "error calling GetInstanceAccounts api on Control instance");
                throw;
            }
            finally {
                // Same close-or-abort handling as CloseProxy, with log messages that name the
                // control-instance contract.
                ICommunicationObject comProxy = proxy as ICommunicationObject;
                if (comProxy.State == CommunicationState.Faulted) {
                    try {
                        comProxy.Abort();
                    }
                    catch (Exception e) {
                        log.LogError(e, "error aborting faulted proxy for IControlInstanceAccounts");
                    }
                }
                else {
                    try {
                        comProxy.Close();
                    }
                    catch (Exception e) {
                        log.LogError(e, "error closing proxy for IControlInstanceAccounts");
                    }
                }
            }
        }

        public static void SyncControlInstance(AccountSync[] accountSyncs) {
            // Unlike SyncUserInstance, a null array throws here, and an empty array is still sent.
            if (accountSyncs == null) throw new System.ArgumentNullException("accountSyncs");

            if (Settings.InstanceSettings == null) throw new Exception("there is no current instance settings. Settings.InstanceSettings is null.");

            IControlInstanceAccounts proxy = GetControlInstanceProxy();

            try {
                proxy.Sync(Settings.InstanceSettings.InstanceId, accountSyncs);
            }
            catch (Exception e) {
                log.LogError(e, "error calling Sync api on Control instance");
                throw;
            }
            finally {
                CloseProxy((ICommunicationObject)proxy);
            }
        }

        private static void CloseProxy(ICommunicationObject proxy) {
            if (proxy == null) throw new System.ArgumentNullException("proxy");

            // A faulted channel is aborted because it cannot be closed cleanly. Close or abort
            // errors are logged and swallowed so they do not replace the call's own result or
            // exception.
            if (proxy.State == CommunicationState.Faulted) {
                try {
                    proxy.Abort();
                }
                catch (Exception e) {
                    log.LogError(e, "error aborting faulted proxy");
                }
            }
            else {
                try {
                    proxy.Close();
                }
                catch (Exception e) {
                    log.LogError(e, "error closing proxy");
                }
            }
        }

        private static IUserInstanceAccounts GetUserInstanceProxy(string instanceName, string serverName) {
            string address = GetAccountSynchronizationUrl(instanceName, serverName);
            log.LogDebug("creating proxy '{0}'", address);
            return GetUserInstanceFactory().CreateChannel(new EndpointAddress(address));
        }

        private static IControlInstanceAccounts GetControlInstanceProxy() {
            // Fixed control-instance name on the default host localhost.
            string address = GetAccountSynchronizationUrl("Decisions.CONTROLINSTANCE");
            log.LogDebug("creating proxy '{0}'", address);
            return GetControlInstanceFactory().CreateChannel(new EndpointAddress(address));
        }

        private static IChannelFactory<IUserInstanceAccounts> GetUserInstanceFactory() {
            // Built on first request with a default BasicHttpBinding and cached in the static
            // field.
            if (userInstanceFactory == null) {
                userInstanceFactory = new ChannelFactory<IUserInstanceAccounts>(new BasicHttpBinding());
            }

            return userInstanceFactory;
        }

        private static IChannelFactory<IControlInstanceAccounts> GetControlInstanceFactory() {
            if (controlInstanceFactory == null) {
                controlInstanceFactory = new ChannelFactory<IControlInstanceAccounts>(new BasicHttpBinding());
            }

            return controlInstanceFactory;
        }

        public static string GetAccountSynchronizationUrl(string instanceName, string serverName = "localhost") {
            // The server name becomes the URL host and the instance name the last path segment;
            // with no server given, the host is localhost.
            return string.Format("http://{0}/decisions/Synchronization/Accounts/{1}", serverName, instanceName);
        }
    }
}
