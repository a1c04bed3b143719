using System.Linq;
using TorveNor;
using TorveNor.AOP;
using TorveNor.CacheOwnerProviders;
using TorveNor.ServiceLayer.Services.Portal;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.Data;

namespace TorveNor.ServiceLayer.Services.Folder
{
    /// <summary>
    /// Decides which cluster server owns a page context, remembering confirmed owners so later
    /// checks can skip the remote call.
    /// </summary>
    public class PageContextInfoCacheOwnerProvider : BaseCacheOwnerProvider
    {
        // We need this CacheOwner for optimization. We don't want to call FindNextAvailableCacheOwner evry time CacheOwner is checked
        internal static SyncDictionary<string, string> pageContextInfoCacheOwner = new SyncDictionary<string, string>();
        /// <summary>
        /// Keyed by portal base URL, so all calls to one server reuse a single client.
        /// </summary>
        private static SyncDictionary<string, PageServiceClient> pageServiceClientCache = new SyncDictionary<string, PageServiceClient>();

        protected override bool IsOwner(PlatformServer server, string cacheKey)
        {
            // A cached match returns at once; on a miss the server is asked remotely and the
            // answer is cached only when it is positive.
            if(pageContextInfoCacheOwner.ContainsKey(cacheKey) && pageContextInfoCacheOwner[cacheKey] == server.IpAddress)
                return true;

            // A negative reply is not cached, so every check against a server that does not own
            // the key makes a remote call.
            bool isPageContextInfoCacheOwner = GetPageServiceClient(PeerCache.NotifyClusterHelper.GetServerPortalBaseURL(server, null))
                .IsPageSessionInfoOwner(UserContextHolder.GetCurrent(), cacheKey);
            if (isPageContextInfoCacheOwner)
                pageContextInfoCacheOwner[cacheKey] = server.IpAddress;
            return isPageContextInfoCacheOwner;
        }

        protected override TorveNor.Utilities.RESTServices.BaseRestService GetClientServiceProxy(PlatformServer server)
        {
            return GetPageServiceClient(PeerCache.NotifyClusterHelper.GetServerPortalBaseURL(server, null));
        }

        /// <summary>
        /// Check and add are two separate calls, so two threads may both see the key missing; the
        /// add that runs second can then fail on a duplicate key.
        /// </summary>
        internal static PageServiceClient GetPageServiceClient(string portalBaseUrl)
        {
            // Creating proxy is really expensive
            if (!pageServiceClientCache.ContainsKey(portalBaseUrl))
                pageServiceClientCache.Add(portalBaseUrl, new PageServiceClient(portalBaseUrl));
            return pageServiceClientCache[portalBaseUrl];
        }
    }

    /*
     * All PageContextInfo class methods should be called on the same server as class was created
     * All actions on the page are called against the single instance of PageContextInfo,
     * that is stored on the server where definition was first time loaded
     * 
     * This attribute forwards the call to that server if required.
     * 
     * Note: all methods with ForwardCallToPageContextInfoOwner attribute must have parameter "pageContextId" key
     */
    public class ForwardCallToPageContextInfoOwnerAttribute : BaseCheckCacheOwnerAttribute
    {
        /// <summary>
        /// Must match the parameter name exactly; a method without it produces no cache key.
        /// </summary>
        private const string PAGE_CONTEXT_ID = "pageContextId";
        private PageContextInfoCacheOwnerProvider provider;

        public ForwardCallToPageContextInfoOwnerAttribute(bool throwErrorWhenOwnerNotFound = true)
        {
            ThrowErrorWhenOwnerNotFound = throwErrorWhenOwnerNotFound;
        }

        protected override bool IsCacheOwnerPresent(string pageContextId)
        {
            return PageService.GetPageSessionFromCache(pageContextId) != null;
        }

        protected override string GetCacheKey(AspectMethodAttribute.BeforeInvokeData beforeInvokeData)
        {
            AspectParameter parm = beforeInvokeData.Parms.FirstOrDefault(s => s.Name == PAGE_CONTEXT_ID);
            // A missing, non-string or empty pageContextId gives a null key.
            if (parm != null && !string.IsNullOrEmpty(parm.Value as string))
            {
                return parm.Value as string;
            }
            return null;
        }

        protected override BaseCacheOwnerProvider CacheOwnerProvider
        {
            get
            {
                // The provider is created on first use and kept for the lifetime of this attribute
                // instance.
                if (provider == null)
                    provider = new PageContextInfoCacheOwnerProvider();
                return provider;
            }
        }
    }
}
