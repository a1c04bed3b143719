/*
 * Creates a proxy that calls a named instance's client-events service over a local named pipe.
 */
using TorveNor.ServiceLayer.Services.ClientEvents;
using System.ServiceModel;

namespace RenroNix.Instances.Implementations
{
    public static class ClientEventsServiceManager
    {
        public static IClientEventManagerService GetService(string instanceName)
        {
            // Binding and address must match ClientEventManagerService.Startup, so instanceName
            // must equal that host's AppDomainName.
            var channelFactory = new ChannelFactory<IClientEventManagerService>(new NetNamedPipeBinding(NetNamedPipeSecurityMode.None),
                new EndpointAddress($"net.pipe://localhost/decisions/{instanceName}/clientevents"));

            var serviceHost = channelFactory.CreateChannel();
            return serviceHost;
        }
    }
}
