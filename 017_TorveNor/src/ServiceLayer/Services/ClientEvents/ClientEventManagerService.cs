/*
 * Hosts one service object on a local named pipe; other processes call Disconnected, which
 * unregisters that client's session through ClientEventsService.
 */
using System.ServiceModel;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Services.ClientEvents 
{
    /// <summary>
    /// One shared instance with Multiple concurrency means Disconnected can run on several threads
    /// at once.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, UseSynchronizationContext = false, ConcurrencyMode = ConcurrencyMode.Multiple, AutomaticSessionShutdown = true)]
    public class ClientEventManagerService : IClientEventManagerService
    {
        public static void Startup()
        {
            ServiceHost host = new ServiceHost(new ClientEventManagerService());

            host.AddServiceEndpoint(typeof(IClientEventManagerService), new NetNamedPipeBinding(NetNamedPipeSecurityMode.None), $"net.pipe://localhost/decisions/{Settings.InstanceSettings.AppDomainName}/clientevents");
            host.Open();
        }       

        public void Disconnected(string clientId)
        {
            // Unregisters under a new SystemUserContext.
            ClientEventsService.Instance.UnRegisterSession(new SystemUserContext(), clientId);
        }
    }
    
}
