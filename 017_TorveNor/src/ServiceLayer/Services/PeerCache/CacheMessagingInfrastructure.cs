using System.Linq;

namespace TorveNor.ServiceLayer.Services.PeerCache
{
    /// <summary>
    /// The servers of the cluster that cache updates are sent to, as the system validation sees
    /// them: each with an error while sending updates to it keeps failing.
    /// </summary>
    public static class CacheMessagingInfrastructure
    {
        public static MessagingServer[] AllServers
        {
            get
            {
                return NotifyClusterHelper.GetServersToBeNotified().Select(server => new MessagingServer
                {
                    Ip = server.IpAddress,
                    Error = NotifyClusterHelper.GetPeerCacheServiceProxy(server).Failed()
                        ? string.Format("Cache updates to {0}[{1}] keep failing", server.IpAddress, server.EntityName)
                        : null
                }).ToArray();
            }
        }

        public class MessagingServer
        {
            public string Ip;
            public string Error;
        }
    }
}
