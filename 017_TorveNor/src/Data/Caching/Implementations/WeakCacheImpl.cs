/*
 * Holds cache items in a WeakCache keyed by id and always registers itself in the peer cache list
 * when given a name. When a name is set, local removals and clears are queued as cluster changes,
 * but puts are not. The IUpdatableCache methods apply inbound changes locally without queueing
 * anything.
 */
using TorveNor.Data.Caching.Implementations;
using TorveNor.Data.Caching.Interface;
using TorveNor.ServiceLayer.Services.PeerCache;
using TorveNor.Utilities.Data;
using System.Linq;

namespace TorveNor.Data.Caching.Implementations
{
    public class WeakCacheImpl<T> : BaseCacheImpl<T>, IUpdatableCache
    {
        private readonly WeakCache<string, CacheItem> values = new WeakCache<string, CacheItem>();
        private readonly string cacheName;

        /// <summary>
        /// Leaves cacheName null and skips peer registration, so nothing is ever queued.
        /// </summary>
        public WeakCacheImpl() { }

        public WeakCacheImpl(string cacheName)
        {
            this.cacheName = cacheName;
            // Registered regardless of any cluster setting; every instance built from one config
            // shares this name.
            CacheDictionary.AddCacheToPeerCacheList(cacheName, this);
        }

        public override CacheItem DoGet(string id)
        {
            if (!values.ContainsKey(id)) 
            {
                return null;
            }
            return values[id];
        }

        public override string DoPut(CacheItem i)
        {
            values[i.Id] = i;
            return i.Id;
        }

        public override string[] ListIds()
        {
            return values.Keys.ToArray();
        }

        public override void Remove(string id)
        {
            values.Remove(id);
            if (!string.IsNullOrEmpty(cacheName))
            {
                // Queued even when the id was not present.
                CacheDictionary.AddToClusterCacheChangesList(cacheName, id, null, true);
            }
        }

        public override void RemoveAll()
        {
            values.Clear();
            if (!string.IsNullOrEmpty(cacheName))
            {
                CacheDictionary.AddToClusterCacheClearingList(cacheName);
            }
        }

        public override long GetCount()
        {
            return values.Count;
        }

        public void Unregister()
        {
            CacheDictionary.RemoveFromCacheDictionary(cacheName);
        }

        #region Cache Utilities
        public void RemoveCacheItem(string id, string source)
        {
            values.Remove(id);
        }

        public void UpdateCacheItem(string id, string source, byte[] contents)
        {
            // The contents are ignored; the local entry is dropped.
            RemoveCacheItem(id, source);
        }

        public void ClearCacheItem()
        {
            // Clears locally without queueing, unlike RemoveAll.
            values.Clear();
        }

        public int CacheCount
        {
            get { return values.Count; }
        }

        public bool Exists(string id)
        {
            return values.ContainsKey(id);
        }
        #endregion
    }
}
