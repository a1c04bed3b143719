/*
 * Uses the same ownership scheme as the designer provider, but for form session info. IsOwner
 * consults a static map from cache key to IP address, falls back to asking the server's form
 * service over REST, and caches only a true answer. Form service clients are created once per
 * portal base URL and reused by every instance.
 */
using TorveNor.CacheOwnerProviders;
using TorveNor.ServiceLayer.Services.PeerCache;
using TorveNor.ServiceLayer.Services.Portal;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.Data;
using TorveNor.Utilities.RESTServices;
namespace TorveNor.Design.Form
{

	public class FormSessionInfoCacheOwnerProvider : BaseCacheOwnerProvider
    {
		/// <summary>
		/// Keyed by form session info id. A stored IP answers true only for that exact server; any
		/// other server still gets a REST query.
		/// </summary>
		internal static SyncDictionary<string, string> formSessionInfoCacheOwner = new SyncDictionary<string, string>();

        public FormSessionInfoCacheOwnerProvider()
        { }

        private static SyncDictionary<string, FormServiceClient> formServiceClientCache = new SyncDictionary<string, FormServiceClient>();
 
        protected override bool IsOwner(PlatformServer server, string cacheKey)
        {
			// Check cache first
			if (formSessionInfoCacheOwner.ContainsKey(cacheKey) && formSessionInfoCacheOwner[cacheKey] == server.IpAddress)
				return true;

			bool isCacheOwner = GetFormServiceClient(NotifyClusterHelper.GetServerPortalBaseURL(server)).IsFormSessionInfoOwner(UserContextHolder.GetCurrent(), cacheKey);

			if (isCacheOwner)
				formSessionInfoCacheOwner[cacheKey] = server.IpAddress;

			return isCacheOwner;
		}

		protected override BaseRestService GetClientServiceProxy(PlatformServer server)
        {
            return GetFormServiceClient(NotifyClusterHelper.GetServerPortalBaseURL(server));
        }

        /// <summary>
        /// The portal base URL is the dictionary key, so servers resolving to the same URL share
        /// one client.
        /// </summary>
        internal static FormServiceClient GetFormServiceClient(string portalBaseUrl)
        {
            if (!formServiceClientCache.ContainsKey(portalBaseUrl))
            {
                formServiceClientCache.Add(portalBaseUrl, new FormServiceClient(portalBaseUrl));
            }

            return formServiceClientCache[portalBaseUrl];
        }
    }
     
}
