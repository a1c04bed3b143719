/*
 * Sends calls from this process to a local control instance service over a named pipe at a fixed
 * localhost address. Each public method builds a fresh channel from one shared channel factory
 * that is created on first use, makes a single call, logs and rethrows any failure, and closes the
 * channel in finally. CloseProxy chooses between a graceful close and an abort, and never throws
 * while closing, so the caller sees only the result or exception of the call itself.
 */
using System.ServiceModel;
using System.ServiceModel.Channels;
using TorveNor.ServiceLayer.Services.ContextData;

namespace TorveNor.ServiceLayer.Services.ServerManagement.Communication
{
    public static class LocalControlInstanceCommunicationProxy
    {
        private static Log log = new Log(typeof(LocalControlInstanceCommunicationProxy));

        /// <summary>
        /// GetLocalControlInstanceFactory sets this on first use and every later call reuses it;
        /// only the channels are created per call.
        /// </summary>
        private static IChannelFactory<ILocalControlInstanceCommunication> controlInstanceFactory;

        public static void SendEvent(DataPair eventData)
        {
            // The channel is created outside the try, so a failure here reaches the caller without
            // the error log entry and without CloseProxy.
            ILocalControlInstanceCommunication proxy = GetLocalControlInstanceProxy();
            try
            {
                log.LogDebug(typeof(LocalControlInstanceCommunicationProxy), string.Format("Sending event"));
                proxy.SendEvent(eventData);
            }
            catch (System.Exception ex)
            {
                log.LogError(null, ex, "error calling SendEvent api on Control instance");
                throw;
            }
            finally
            {
                // This runs after both success and the rethrow, so every channel that was created
                // is either closed or aborted.
                CloseProxy((ICommunicationObject)proxy);
            }
        }

        public static InstanceParameters GetInstanceParameters(string instanceName)
        {
            ILocalControlInstanceCommunication proxy = GetLocalControlInstanceProxy();
            try
            {
                log.LogDebug(typeof(LocalControlInstanceCommunicationProxy), string.Format("Getting instance parameters for instance: {0}", instanceName));
                return proxy.GetInstanceParameters(instanceName);
            }
            catch (System.Exception ex)
            {
                log.LogError(null, ex, "error calling GetInstanceParameters api on Control instance");
                throw;
            }
            finally
            {
                CloseProxy((ICommunicationObject)proxy);
            }
        }

        public static void SetUserInstanceStatus(string instanceId, InstanceStatus status, string message)
		{
			ILocalControlInstanceCommunication proxy = GetLocalControlInstanceProxy();
			try
			{
				log.LogDebug(typeof(LocalControlInstanceCommunicationProxy), string.Format("Sending event"));

				proxy.SetUserInstanceStatus(instanceId, status, message);
			}
			catch (System.Exception ex)
			{
				log.LogError(null, ex, "error calling SetUserInstanceStatus api on Control instance");
				throw;
			}
			finally
			{
				CloseProxy((ICommunicationObject)proxy);
			}
		}

        /// <summary>
        /// A faulted channel is aborted, because a graceful close would try to talk to the other
        /// side; a channel in any other state gets Close. Exceptions from either are logged and
        /// swallowed, so they cannot replace the result or exception of the call that just
        /// finished.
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

        private static ILocalControlInstanceCommunication GetLocalControlInstanceProxy()
        {
            string serviceUrl = GetServiceUrl();
            log.LogDebug(null, "creating proxy '{0}'", serviceUrl);
            EndpointAddress featureResolverAddress = new EndpointAddress(serviceUrl);
            return GetLocalControlInstanceFactory().CreateChannel(featureResolverAddress);
        }

        /// <summary>
        /// The factory is built once, with a named-pipe binding in security mode None and the
        /// received-message limit raised to int.MaxValue, so large replies are not rejected by the
        /// default limit.
        /// </summary>
        private static IChannelFactory<ILocalControlInstanceCommunication> GetLocalControlInstanceFactory()
        {
            if (controlInstanceFactory == null)
            {
                controlInstanceFactory = new ChannelFactory<ILocalControlInstanceCommunication>(
                    new NetNamedPipeBinding(NetNamedPipeSecurityMode.None) { MaxReceivedMessageSize = int.MaxValue }
                    );
            }
            return controlInstanceFactory;
        }

        /// <summary>
        /// This is a fixed endpoint, and it has to match the address where the local control
        /// instance service listens.
        /// </summary>
        public static string GetServiceUrl()
        {
            return string.Format("net.pipe://localhost/decisions/LocalControlInstanceCommunication");
        }
    }
}
