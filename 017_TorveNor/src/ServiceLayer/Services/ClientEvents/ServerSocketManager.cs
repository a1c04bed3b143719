/*
 * Returns a client proxy for IServerSocketManagerService, reached over a local named pipe at a
 * fixed address with pipe security turned off. Each call builds a new channel factory and channel
 * and keeps neither, so the caller handles the lifetime of the returned proxy.
 */
using System.ServiceModel;
using System.ServiceModel.Description;

using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.ServiceManagement;
using TorveNor.Design.Flow;
using TorveNor.Design;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.Utilities.Logging;

namespace TorveNor.ServiceLayer.Services.ClientEvents
{
    public static class ServerSocketManager
    {
        public static IServerSocketManagerService GetServer()
        {
            ChannelFactory<IServerSocketManagerService> factory = new ChannelFactory<IServerSocketManagerService>(
                new NetNamedPipeBinding(NetNamedPipeSecurityMode.None),
                    new EndpointAddress("net.pipe://localhost/decisions/socketmanager"));

            return factory.CreateChannel();
        }        
    }
}
