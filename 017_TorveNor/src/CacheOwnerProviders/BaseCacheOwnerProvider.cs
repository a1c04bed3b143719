using TorveNor.ServiceLayer.Services.Portal;
using TorveNor.Utilities;
using TorveNor.Utilities.RESTServices;
using TorveNor.ServiceLayer.Services.PeerCache;

namespace TorveNor.CacheOwnerProviders
{
    /// <summary>
    /// Finds which cluster server owns a cache key and returns a client pointed at that server.
    /// </summary>
    public abstract class BaseCacheOwnerProvider
    {
        // This is a bool to decide whether the current machine is the owner of the thing we're caching.
        // An example would be IsUnified Session Cache Owner - in the Unified Session Cache Provider.
        protected abstract bool IsOwner(PlatformServer server, string cacheKey);
        protected abstract BaseRestService GetClientServiceProxy(PlatformServer server);
        public BaseRestService GetOwnerClient(string cacheKey)
        {
            // Servers are tried in the order the helper returns them, and the first owner found
            // wins.
            foreach (PlatformServer server in NotifyClusterHelper.GetServersToBeNotified())
            {
                if (IsOwner(server, cacheKey))
                {
                    return GetClientServiceProxy(server);
                }
            }

            // Null when no server claims the key; callers must handle it.
            return null;
        }

        internal virtual string GetOwnerNotFoundMessage => "Cache Owner not found";

    }
}
