/*
 * Hosts the inter-server service inside this process. Start opens a single ServiceHost for
 * InterServerCommunication on the localhost inter-server URL with a basic HTTP binding, and Stop
 * closes it. The static host field prevents a second start.
 */
using System;
using System.ServiceModel;

namespace TorveNor.ServiceLayer.Services.ServerManagement
{
    public static class InterServerCommunicationServices
    {
        private static Log log = new Log(typeof(InterServerCommunicationServices));

        private static ServiceHost serviceHost;
        /// <summary>
        /// This becomes true only after the host has opened, and Stop does not reset it.
        /// </summary>
        private static bool initialized = false;
        public static bool Initialized
        {
            get
            {
                return initialized;
            }
        }
        public static void Start()
        {
            try
            {
                // A second Start throws; because Stop never clears serviceHost, calling Start
                // after Stop throws as well.
                if (serviceHost != null)
                    throw new Exception("InterServerCommunication service has already been started");

                string endpoint = InterserverCommunicationProxies.GetInterserverCommunicationUrl("localhost");
                log.LogDebug(typeof(InterServerCommunicationServices), "InterserveCommunication service starting: {0}", endpoint);
                serviceHost = new ServiceHost(typeof(InterServerCommunication));
                serviceHost.AddServiceEndpoint(typeof(IInterserverCommunication),
                    new BasicHttpBinding { MaxReceivedMessageSize = int.MaxValue }, endpoint);
                serviceHost.Open();

                log.LogDebug(typeof(InterServerCommunicationServices), "InterServerCommunication service started successfully at {0}", endpoint);
                initialized = true;
            }
            catch (Exception ex)
            {
                log.LogError(typeof(InterServerCommunicationServices), ex, "Error starting InterServerCommunication service at {0}");
                throw;
            }
        }
        public static void Stop()
        {
            if (serviceHost != null)
                serviceHost.Close();
        }
    }
}
