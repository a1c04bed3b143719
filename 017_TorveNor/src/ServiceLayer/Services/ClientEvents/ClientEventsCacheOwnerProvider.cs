/*
 * Decides whether a given cluster server holds the client-events session for a cache key, and
 * supplies the REST client used to reach that server. IsOwner first looks in a static map from
 * session key to the owning server's IP address. Only when that fails does it ask the server's
 * portal over REST, and it records a positive answer so later checks stay local. Service clients
 * are built once per portal base URL and reused by both IsOwner and GetClientServiceProxy.
 */
using TorveNor.CacheOwnerProviders;
using TorveNor.ServiceLayer.Services.PeerCache;
using TorveNor.ServiceLayer.Services.Portal;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.Data;
using TorveNor.Utilities.RESTServices;

namespace TorveNor.ServiceLayer.Services.ClientEvents
{
    public class ClientEventsCacheOwnerProvider : BaseCacheOwnerProvider
    {
        /// <summary>
        /// Static, so every provider instance sees the same map: session key to the IP address of
        /// the server last confirmed as owner.
        /// </summary>
        internal static SyncDictionary<string, string> clientEventSessionCacheOwner = new SyncDictionary<string, string>();
        private static SyncDictionary<string, ClientEventsServiceClient> ClientEventsServiceClientCache = new SyncDictionary<string, ClientEventsServiceClient>();

        protected override bool IsOwner(PlatformServer server, string cacheKey)
        {
            // The cached entry only short-circuits when it names this server; a different recorded
            // IP still leads to the remote check.
            if (clientEventSessionCacheOwner.ContainsKey(cacheKey) && clientEventSessionCacheOwner[cacheKey] == server.IpAddress)
            {
                return true;
            }

            string portalBaseUrl = NotifyClusterHelper.GetServerPortalBaseURL(server);

            var response = GetClientEventsServiceClient(portalBaseUrl)
                .IsClientEventsSessionCacheOwner(UserContextHolder.GetCurrent(), cacheKey);
            // Only a positive answer is stored. A negative one leaves any existing entry, which
            // may name another server, in place.
            if (response)
            {   
                clientEventSessionCacheOwner[cacheKey] = server.IpAddress;
            }
            return response;
        }

        protected override BaseRestService GetClientServiceProxy(PlatformServer server)
        {
            string portalBaseUrl = NotifyClusterHelper.GetServerPortalBaseURL(server);

            return GetClientEventsServiceClient(portalBaseUrl);
        }

        /// <summary>
        /// One client per portal base URL, created on first use and then reused.
        /// </summary>
        private static ClientEventsServiceClient GetClientEventsServiceClient(string portalBaseUrl)
        {
            if (!ClientEventsServiceClientCache.ContainsKey(portalBaseUrl))
            {
                ClientEventsServiceClientCache.Add(portalBaseUrl, new ClientEventsServiceClient(portalBaseUrl));
            }
            return ClientEventsServiceClientCache[portalBaseUrl];
        }
    }
}
