/*
 * Finds which cluster server owns a flow info cache key. It first checks a shared map from key to
 * owner IP address, then asks the server's flow edit service and stores only positive answers. One
 * FlowEditServiceClient is kept per portal base URL. That client serves both the ownership query
 * and the proxy handed back to GetOwnerClient.
 */
using TorveNor.Design.Flow;
using TorveNor.ServiceLayer.Services.Portal;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.Data;
using TorveNor.Utilities.RESTServices;
using TorveNor.ServiceLayer.Services.PeerCache;

namespace TorveNor.CacheOwnerProviders
{
    public class FlowInfoCacheOwnerProvider : BaseCacheOwnerProvider
    {
        /// <summary>
        /// Static, so every instance shares it. If a key is stored for server A and server B is
        /// being checked, B is still queried remotely. A yes from B then overwrites the entry.
        /// </summary>
        internal static SyncDictionary<string, string> flowInfoCacheOwner = new SyncDictionary<string, string>();

        protected override bool IsOwner(PlatformServer server, string cacheKey)
        {
            if (flowInfoCacheOwner.ContainsKey(cacheKey) && flowInfoCacheOwner[cacheKey] == server.IpAddress)
                return true;

            // The remote check runs under the current user's context.
            var res = GetFlowEditServiceClientClient(NotifyClusterHelper.GetServerPortalBaseURL(server)).IsFlowInfoCacheOwner(UserContextHolder.GetCurrent(), cacheKey);
            if (res)
                flowInfoCacheOwner[cacheKey] = server.IpAddress;
            return res;
        }
        protected override BaseRestService GetClientServiceProxy(PlatformServer server)
        {
            return GetFlowEditServiceClientClient(NotifyClusterHelper.GetServerPortalBaseURL(server));
        }
        private static SyncDictionary<string, FlowEditServiceClient> flowEditServiceClientClientCache = new SyncDictionary<string, FlowEditServiceClient>();
        private static FlowEditServiceClient GetFlowEditServiceClientClient(string portalBaseUrl)
        {
            // Clients are created on first use and then reused for that base URL.
            if (!flowEditServiceClientClientCache.ContainsKey(portalBaseUrl))
                flowEditServiceClientClientCache.Add(portalBaseUrl, new FlowEditServiceClient(portalBaseUrl));
            return flowEditServiceClientClientCache[portalBaseUrl];
        }
    }
}
