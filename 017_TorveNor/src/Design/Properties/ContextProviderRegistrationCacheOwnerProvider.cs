/*
 * Cache owner provider for context provider registrations. It decides whether a given server owns
 * a cache key by asking that server's context provider REST service with the current user context.
 * Positive answers are remembered in a static map from key to server IP address. One service
 * client is kept per portal base URL, and both maps are shared by every instance.
 */
using TorveNor.CacheOwnerProviders;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.PeerCache;
using TorveNor.ServiceLayer.Services.Portal;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.Data;
using TorveNor.Utilities.RESTServices;
using System;

namespace TorveNor.Design.Properties
{
    public class ContextProviderRegistrationCacheOwnerProvider : BaseCacheOwnerProvider
    {
        static internal SyncDictionary<String, String> contextProviderCacheOwner = new SyncDictionary<string, string>();

        protected override bool IsOwner(PlatformServer server, String cacheKey)
        {
            // A remembered owner answers without a remote call. Negative answers are not cached,
            // so a server that is not the owner is asked again on each check.
            if (contextProviderCacheOwner.ContainsKey(cacheKey) && contextProviderCacheOwner[cacheKey] == server.IpAddress)
            {
                return true;
            }

            Boolean result = GetContextProviderServiceClient(NotifyClusterHelper.GetServerPortalBaseURL(server, null)).IsContextProviderCacheOwner(UserContextHolder.GetCurrent(), cacheKey);

            //cache the server IP for future calls
            if (result)
                contextProviderCacheOwner[cacheKey] = server.IpAddress;

            return result;
        }

        protected override BaseRestService GetClientServiceProxy(PlatformServer server)
        {
            return GetContextProviderServiceClient(NotifyClusterHelper.GetServerPortalBaseURL(server, null));
        }

        private static SyncDictionary<string, ContextProviderServiceClient> contextProviderServiceClientCache = new SyncDictionary<string, ContextProviderServiceClient>();
        /// <summary>
        /// Creates the client on the first use of a URL and returns the same instance afterwards.
        /// </summary>
        private static ContextProviderServiceClient GetContextProviderServiceClient(string portalBaseUrl)
        {
            if (!contextProviderServiceClientCache.ContainsKey(portalBaseUrl))
            {
                contextProviderServiceClientCache.Add(portalBaseUrl, new ContextProviderServiceClient(portalBaseUrl));
            }

            return contextProviderServiceClientCache[portalBaseUrl];
        }
    }
}
