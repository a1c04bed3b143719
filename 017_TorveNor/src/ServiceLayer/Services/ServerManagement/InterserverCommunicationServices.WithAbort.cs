/*
 * Hosts the interserver communication WCF service in-process over basic HTTP, at the local address
 * built by InterserverCommunicationProxies. Start creates and opens one ServiceHost and sets
 * Initialized only after opening succeeds; Stop closes that host.
 */
using System;
using System.ServiceModel;
using TorveNor.ServiceLayer.Services.Logging;
using System.ServiceModel.Description;
using System.ServiceModel.Channels;

namespace TorveNor.ServiceLayer.Services.ServerManagement {
    public static class InterserverCommunicationServices {
        static ServiceHost serviceHost;
        private static readonly Log log = new Log(typeof(InterserverCommunicationServices));
        static bool initialized = false;
        public static bool Initialized { get { return initialized; } }

        public static void Start() {
            try {
                // One host per process: Start throws while a host reference is held, and the outer
                // catch logs that exception and rethrows it.
                if(serviceHost != null) throw new Exception("InterserverCommunication service has already been started");
                string serviceAddress = InterserverCommunicationProxies.GetInterserverCommunicationUrl("localhost");
                log.LogDebug(typeof(InterserverCommunicationServices), "InterserveCommunication service starting: {0}", serviceAddress);
                serviceHost = new ServiceHost(typeof(InterServerCommunication));
                try {
                    serviceHost.AddServiceEndpoint(typeof(IInterserverCommunication), new BasicHttpBinding(), serviceAddress);
                    serviceHost.Open();
                }
                catch {
                    serviceHost.Abort();
                    serviceHost = null;
                    throw;
                }
                log.LogDebug(typeof(InterserverCommunicationServices), "InterserverCommunication service started successfully at {0}", serviceAddress);
                // Set only after Open succeeds, so Initialized stays false after any failure.
                initialized = true;
            }
            catch (Exception e) {
                log.LogError(typeof(InterserverCommunicationServices), e, "Error starting InterserverCommunication service at {0}");
                throw;
            }
        }

        public static void Stop() {
            if(serviceHost != null)
                serviceHost.Close();
        }
    }
}
