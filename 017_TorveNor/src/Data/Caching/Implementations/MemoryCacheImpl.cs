/*
 * Holds cache items in a concurrent dictionary keyed by id and advances a generation counter on
 * each put, remove and clear. When built cluster-aware with a name, it registers itself in the
 * peer cache list and queues local puts, removals and clears as cluster changes. The
 * IUpdatableCache methods are the inbound side: they alter local contents without queueing
 * anything.
 */
using TorveNor.Data.Caching.Implementations;
using TorveNor.Data.Caching.Interface;
using TorveNor.ServiceLayer.Services.PeerCache;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;

namespace TorveNor.Data.Caching.Implementations
{
    public class MemoryCacheImpl<T> : BaseCacheImpl<T>, IUpdatableCache
    {
        /// <summary>
        /// Interlocked.Read keeps the 64-bit read atomic even on 32-bit platforms.
        /// </summary>
        public long Generation => Interlocked.Read(ref generation);
        /// <summary>
        /// Only gates the queueing of changes; flipping it after construction neither registers nor
        /// unregisters the cache in the peer list.
        /// </summary>
        public bool DoNotUpdateCluster
        {
            get { return !_clusterAware; }
            set { _clusterAware = !value; }
        }

        private readonly ConcurrentDictionary<string, CacheItem> values = new ConcurrentDictionary<string, CacheItem>();
        /// <summary>
        /// Starts at long.MinValue, the same value UpdateGeneration wraps back to.
        /// </summary>
        private long generation = long.MinValue;
        private readonly string cacheName;
        private bool _clusterAware;

        /// <summary>
        /// Leaves cacheName null, so no put, remove or clear ever queues a cluster change.
        /// </summary>
        public MemoryCacheImpl() { }

        public MemoryCacheImpl(string cacheName): this(cacheName, true) { }

        public MemoryCacheImpl(string cacheName, bool clusterAware) : this()
        {
            this.cacheName = cacheName;
            _clusterAware = clusterAware;
            if (clusterAware)
                CacheDictionary.AddCacheToPeerCacheList(cacheName, this);
        }

        public override CacheItem DoGet(string id)
        {
            CacheItem item = null;
            if (values.TryGetValue(id, out item))
                return item;
            return null;
        }

        public override string DoPut(CacheItem i)
        {
            UpdateGeneration();
            values[i.Id] = i;
            // A change carrying the raw item is queued only when the cache has a name and is
            // cluster-aware.
            if (!string.IsNullOrEmpty(cacheName) && !DoNotUpdateCluster)
            {
                CacheDictionary.AddToClusterCacheChangesList(cacheName, i.Id, i.GetRawItem(), true);
            }
            return i.Id;
        }

        private void UpdateGeneration()
        {
            long next = Interlocked.Increment(ref generation);
            // Wraps back to the minimum value just short of the top, so the increment can never
            // overflow.
            if (next > long.MaxValue - 100)
            {
                // CompareExchange resets the counter only if no other thread has moved it past
                // next in the meantime.
                Interlocked.CompareExchange(ref generation, long.MinValue, next);
            }
        }

        /// <summary>
        /// Does the same as DoPut but queues no cluster change.
        /// </summary>
        internal void DoPutWithoutClustering(CacheItem i)
        {
            UpdateGeneration();
            values[i.Id] = i;
        }
    
        public override string[] ListIds()
        {
            return values.Keys.ToArray();
        }

        public override void Remove(string id)
        {
            UpdateGeneration();
            CacheItem item;
            values.TryRemove(id, out item);
            // A change is queued only when an item was actually removed.
            if (item != null && !string.IsNullOrEmpty(cacheName) && !DoNotUpdateCluster)
            {
                CacheDictionary.AddToClusterCacheChangesList(cacheName, id, null, true);
            }
        }

        public override void RemoveAll()
        {
            UpdateGeneration();
            values.Clear();
            if (!string.IsNullOrEmpty(cacheName) && !DoNotUpdateCluster)
            {
                // Unlike Remove, the clear is queued even when the dictionary was already empty.
                CacheDictionary.AddToClusterCacheClearingList(cacheName);
            }
        }

        public override long GetCount()
        {
            return values.Count;
        }

        #region Cache Utilities
        public virtual void RemoveCacheItem(string id, string source)
        {
            UpdateGeneration();
            CacheItem item;
            values.TryRemove(id, out item);
        }

        public virtual void UpdateCacheItem(string id, string source, byte[] contents)
        {
            // The received contents are ignored; the local entry is dropped, so this cache no
            // longer holds a copy.
            RemoveCacheItem(id, source);
        }

        public virtual void ClearCacheItem()
        {
            values.Clear();
            UpdateGeneration();
        }

        public int CacheCount
        {
            get { return values.Count; }
        }

        public bool Exists(string id)
        {
            return values.ContainsKey(id);
        }

        public void Unregister()
        {
            CacheDictionary.RemoveFromCacheDictionary(cacheName);
        }

        #endregion
    }
}
