/*
 * Decides which cluster server owns a form designer session info entry and supplies the REST
 * client used to reach it. IsOwner first checks a process-wide map from cache key to owner IP
 * address. Only on a miss does it ask that server's form designer service over REST, recording a
 * positive answer. Clients are created once per portal base URL and held in static dictionaries
 * shared by all instances.
 */
using TorveNor.CacheOwnerProviders;
using TorveNor.ServiceLayer.Services.PeerCache;
using TorveNor.ServiceLayer.Services.Portal;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.Data;
using TorveNor.Utilities.RESTServices;

namespace TorveNor.Design.Form
{
	public class FormDesignerSessionInfoCacheOwnerProvider : BaseCacheOwnerProvider
    {
		/// <summary>
		/// Only positive answers are stored, so a server that answered false is queried again on
		/// the next check.
		/// </summary>
		internal static SyncDictionary<string, string> formDesignerSessionInfoCacheOwner = new SyncDictionary<string, string>();

		public FormDesignerSessionInfoCacheOwnerProvider()
        { }

        internal static SyncDictionary<string, FormDesignerServiceClient> formDesignerServiceClientCache = new SyncDictionary<string, FormDesignerServiceClient>();

        protected override bool IsOwner(PlatformServer server, string cacheKey)
        {
			// Check cache first
			if (formDesignerSessionInfoCacheOwner.ContainsKey(cacheKey) && formDesignerSessionInfoCacheOwner[cacheKey] == server.IpAddress)
				return true;

			// The current user context is sent along with the ownership query.
			bool isCacheOwner = GetFormDesignerServiceClient(NotifyClusterHelper.GetServerPortalBaseURL(server)).IsFormDesignerSessionInfoOwner(UserContextHolder.GetCurrent(), cacheKey);

			if (isCacheOwner)
				formDesignerSessionInfoCacheOwner[cacheKey] = server.IpAddress;

			return isCacheOwner;
		}

		protected override BaseRestService GetClientServiceProxy(PlatformServer server)
        {
            return GetFormDesignerServiceClient(NotifyClusterHelper.GetServerPortalBaseURL(server));
        }

        internal static FormDesignerServiceClient GetFormDesignerServiceClient(string portalBaseUrl)
        {
            if (!formDesignerServiceClientCache.ContainsKey(portalBaseUrl))
            {
                formDesignerServiceClientCache.Add(portalBaseUrl, new FormDesignerServiceClient(portalBaseUrl));
            }

            return formDesignerServiceClientCache[portalBaseUrl];
        }
    }
}
