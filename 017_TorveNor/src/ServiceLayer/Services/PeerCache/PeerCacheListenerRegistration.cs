/*
 * Keeps a process-wide map from names to peer cache listeners in a static ConcurrentDictionary, so
 * calls from several threads can register, remove and look up listeners.
 */
using System.Collections.Concurrent;
using TorveNor;

namespace TorveNor.ServiceLayer.Services.PeerCache
{
    public static class PeerCacheListenerRegistration
    {

        public static void RegisterCache(string name, IPeerCacheListener cache)
        {
            // The indexer adds a new entry or replaces the listener already registered under this
            // name.
            caches[name] = cache;
        }


        public static void RemoveCache(string name)
        {
            IPeerCacheListener cache = null;
            // Removing a name that is not registered does nothing.
            caches.TryRemove(name, out cache);
        }

        public static IPeerCacheListener GetCache(string name)
        {
            IPeerCacheListener cache = null;
            // Returns null when no listener is registered under the name.
            if (caches.TryGetValue(name, out cache))
            {
                return cache;
            }
            return null;
        }

        private static ConcurrentDictionary<string, IPeerCacheListener> caches = new ConcurrentDictionary<string, IPeerCacheListener>();
    }
}
