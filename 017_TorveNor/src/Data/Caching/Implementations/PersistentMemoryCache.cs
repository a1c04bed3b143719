/*
 * Layers a memory cache from the factory in front of a pass-through target cache. Reads try memory
 * first and, on a miss, fall back to the target and copy any hit into memory. Puts and removals go
 * to memory before the target. A purge empties only the memory layer and leaves the target intact.
 */
using TorveNor.Data.Caching.Interface;

namespace TorveNor.Data.Caching.Implementations
{
    public class PersistentMemoryCache<T> : BasePassThroughCache<T>
    {
        private readonly string _persistentCacheConfigName;
        private readonly string _memoryCacheConfigName;
        private readonly string _cacheName;
        private readonly ICache<CacheItem> memoryCache;

        public PersistentMemoryCache(string persistentCacheConfigName, string memoryCacheConfigName, string cacheName, bool checkOnInterval, System.TimeSpan checkOnIntervalSpan, bool clusterAware) : base(persistentCacheConfigName, cacheName, checkOnInterval, checkOnIntervalSpan, clusterAware)
        {
            _persistentCacheConfigName = persistentCacheConfigName;
            _memoryCacheConfigName = memoryCacheConfigName;
            _cacheName = cacheName;
            // Both layers use the same instance name and differ only in config name.
            memoryCache = CacheFactory.Get<CacheItem>(memoryCacheConfigName, cacheName, clusterAware);
            if(memoryCache == null)
            {
                // Construction fails outright when the factory yields no memory layer.
                throw new LoggedException("cache factory returned null cache for " + memoryCacheConfigName);
            }
        }

        public override CacheItem DoGet(string id)
        {
            CacheItem cacheValue = memoryCache.Get(id);
            if (cacheValue == null)
            {
                cacheValue = base.DoGet(id);
                if (cacheValue != null)
                {
                    // Only hits are copied back, so a missing id is looked up in the target again
                    // on every call.
                    memoryCache.Put(id, cacheValue);
                }
            }
            return cacheValue;
        }

        public override string DoPut(CacheItem i)
        {
            memoryCache.Put(i);
            return base.DoPut(i);
        }

        public override void Remove(string id)
        {
            memoryCache.Remove(id);
            base.Remove(id);
        }

        public override void DoPurge()
        {
            // The target keeps its items, so later reads refill memory from it.
            memoryCache.RemoveAll();
        }

        public virtual OwnedCache[] GetOwnedCaches()
        {
            // Lists both layers this cache created, each typed as CacheItem and sharing the
            // instance name.
            return new OwnedCache[]
            {
                new OwnedCache()
                {
                    CacheType = typeof(CacheItem),
                    InstanceName = _cacheName,
                    ConfigName = _persistentCacheConfigName
                },
                new OwnedCache()
                {
                    CacheType = typeof (CacheItem),
                    InstanceName = _cacheName,
                    ConfigName = _memoryCacheConfigName
                }
            };
        }
    }
}
