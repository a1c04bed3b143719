/*
 * Asks a local service over a named pipe to create a secured user context key and to list a user's
 * running instances. Each call opens a fresh channel from one shared, lazily built factory and
 * turns a missing endpoint into a LoggedException. A finally block then closes or aborts that
 * channel.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using TorveNor;

namespace Decisions.DesignerRepository.Client.Actions
{
    public class ServerConfigurationClient
    {
        static Log log = new Log(typeof(ServerConfigurationClient));

        /// <summary>
        /// Built on the first GetFactory call and reused by every later call, while channels stay
        /// per call.
        /// </summary>
        static IChannelFactory<IServerConfigurationService> factory;

        private static IServerConfigurationService CreateProxy()
        {
            // The address is given here because the factory is built from the binding alone.
            return GetFactory().CreateChannel(new EndpointAddress(@"net.pipe://localhost/decisions/ServiceConfiguration"));
        }

        internal static string CreateSecuredUserContextKey(string emailAddress, string instanceName = null)
        {
            IServerConfigurationService proxy = CreateProxy();
            try
            {
                return proxy.CreateSecuredUserContextKey(emailAddress, instanceName);
            }
            catch(EndpointNotFoundException)
            {
                throw new LoggedException("Unable to connect to Service Host Manager");
            }
            finally
            {
                HandleProxyState(proxy);
            }
        }

        internal static string[] GetRunningUserInstances(string userEmail)
        {
            IServerConfigurationService proxy = CreateProxy();
            try
            {
                return proxy.GetRunningUserInstances(userEmail);
            }
            catch(EndpointNotFoundException)
            {
                throw new LoggedException("Unable to connect to Service Host Manager");
            }
            finally
            {
                HandleProxyState(proxy);
            }
        }

        static IChannelFactory<IServerConfigurationService> GetFactory()
        {
            if (factory == null)
            {
                //Starting new ChannelFactory object
                NetNamedPipeBinding serviceConfigurationBinding = new NetNamedPipeBinding(NetNamedPipeSecurityMode.None);                
                factory = new ChannelFactory<IServerConfigurationService>(
                    serviceConfigurationBinding
                    );
            }
            return factory;
        }

        /// <summary>
        /// A faulted channel cannot close gracefully, so it is aborted. Any other channel gets a
        /// five-second close. Errors are swallowed so cleanup never replaces the call's result or
        /// exception.
        /// </summary>
        private static void HandleProxyState(IServerConfigurationService proxy)
        {
            ICommunicationObject channel = (ICommunicationObject)proxy;
            if (channel.State == CommunicationState.Faulted)
            {
                try { channel.Abort(); }
                catch { }
            }
            else
            {
                try { channel.Close(TimeSpan.FromSeconds(5)); }
                catch { }
            }
        }
    }    
}
