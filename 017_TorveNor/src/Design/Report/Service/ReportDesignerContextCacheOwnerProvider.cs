/*
 * Finds which cluster server owns a report designer context, by cache key. Known owners are
 * remembered per key by server IP address in a static dictionary. Otherwise the candidate server
 * is asked over REST whether it owns the report definition cache, and a yes is recorded. REST
 * clients are cached per portal base URL, so each server reuses one ReportServiceClient.
 */
using TorveNor.Utilities;
using TorveNor.CacheOwnerProviders;
using TorveNor.ServiceLayer.Services.Portal;
using TorveNor.Utilities.RESTServices;
using TorveNor.ServiceLayer.Services.PeerCache;
using TorveNor.Utilities.Data;

namespace TorveNor.Design.Report.Service
{
    public class ReportDesignerContextCacheOwnerProvider : BaseCacheOwnerProvider
    {
        internal static SyncDictionary<string, string> formSessionInfoCacheOwner = new SyncDictionary<string, string>();
        private static SyncDictionary<string, ReportServiceClient> formServiceClientCache = new SyncDictionary<string, ReportServiceClient>();
        
        protected override bool IsOwner(PlatformServer server, string cacheKey)
        {
            // A remembered IP for a different server falls through to the remote check instead of
            // returning false. So if key K is mapped to server A and server B now answers yes, K
            // is remapped to B.
            if (formSessionInfoCacheOwner.ContainsKey(cacheKey) && formSessionInfoCacheOwner[cacheKey] == server.IpAddress)
            {
                return true;
            }
            else
            {
                // The remote query runs under the current user's context.
                bool isOwner = GetReportServiceClient(NotifyClusterHelper.GetServerPortalBaseURL(server, null)).IsReportDefinitionCacheOwner(ServiceLayer.Utilities.UserContextHolder.GetCurrent(), cacheKey);

                if (isOwner)
                {
                    // Only positive answers are remembered; a no is asked again on the next check.
                    formSessionInfoCacheOwner[cacheKey] = server.IpAddress;
                }
                return isOwner;
            }
        }

        protected override BaseRestService GetClientServiceProxy(PlatformServer server)
        {
            return GetReportServiceClient(NotifyClusterHelper.GetServerPortalBaseURL(server, null));
        }

        internal static ReportServiceClient GetReportServiceClient(string portalBaseUrl)
        {
            // The first call for a URL creates the client; later calls for the same URL return
            // that instance.
            if (!formServiceClientCache.ContainsKey(portalBaseUrl))
            {
                formServiceClientCache.Add(portalBaseUrl, new ReportServiceClient(portalBaseUrl));
            }
            return formServiceClientCache[portalBaseUrl];
        }
        
    }
}
