/*
 * Asks the control instance, over a basic HTTP WCF channel, which modules belong to the current
 * instance. GetModulesForCurrentInstance builds a one-use channel from a cached factory, calls it
 * with the current instance id, and then closes or aborts the channel whatever the outcome. Call
 * errors are logged and rethrown; close errors are only logged.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using TorveNor.ServiceLayer.Services.Logging;

namespace TorveNor.ServiceLayer.Services.ServerManagement {
    public static class ModulesSynchronizationProxies {
        private static readonly Log log = new Log(typeof(ModulesSynchronizationProxies));
        static IChannelFactory<IModulesSynchronization> factory;
        public static String[] GetModulesForCurrentInstance() {
            var proxy = GetModulesSynchronizationProxy("Decisions.CONTROLINSTANCE");
            try {
                return proxy.GetModulesForInstance(Settings.InstanceSettings.InstanceId);
            }
            catch (Exception e) {
                // The null-coalesce lets the log message be built even when the instance id is
                // null.
                log.LogError(e, string.Format("error calling GetMethodsSynchronizationFactory api on Control instance for instance '{0}'", Settings.InstanceSettings.InstanceId ?? ""));
                throw;
            }
            finally {
                CloseProxy((ICommunicationObject)proxy);
            }
        }

        private static void CloseProxy(ICommunicationObject proxy) {
            if (proxy == null) throw new ArgumentNullException("proxy");

            // A faulted channel is aborted because closing it would throw; close or abort failures
            // are logged and swallowed so they do not replace the call's result or exception.
            if (proxy.State == CommunicationState.Faulted) {
                try {
                    proxy.Abort();
                } catch (Exception e) {
                    log.LogError(e, "error aborting faulted proxy");
                }
            } else {
                try {
                    proxy.Close();
                } catch (Exception e) {
                    log.LogError(e, "error closing proxy");
                }
            }
        }

        private static IModulesSynchronization GetModulesSynchronizationProxy(string instanceName, string serverAddress = "localhost") {
            string address = GetModulesSynchronizationUrl(instanceName, serverAddress);
            log.LogDebug("creating proxy '{0}'", address);
            return GetMethodsSynchronizationFactory().CreateChannel(new EndpointAddress(address));
        }

        private static IChannelFactory<IModulesSynchronization> GetMethodsSynchronizationFactory() {
            // Created on first use with default BasicHttpBinding settings and reused for every
            // later channel.
            if (factory == null) {
                factory = new ChannelFactory<IModulesSynchronization>(new BasicHttpBinding());
            }
            return factory;
        }


        public static string GetModulesSynchronizationUrl(string instanceName, string serverAddress = "localhost") {
            // The server address becomes the URL host and the instance name the last path segment;
            // localhost is the default host.
            return string.Format("http://{0}/decisions/Synchronization/Modules/{1}", serverAddress, instanceName);
        }
    }
}
