/*
 * Defines a cache that keeps nothing itself and forwards every storage call to another cache of
 * `CacheItem` wrappers. It obtains that cache from `CacheFactory` by target configuration and
 * instance name. It reports that target as an owned cache, so removing this cache from the factory
 * also removes the target. The periodic `Purge` call is passed on to the subclass's `DoPurge` only
 * while interval checking is on.
 */
using System;

namespace TorveNor.Data.Caching.Interface
{
    public abstract class BasePassThroughCache<T> : BaseCacheImpl<T>, ICacheOwner, ICachePurge
    {
        private readonly string _targetCacheConfigName;
        private readonly string _targetCacheName;
        private bool checkOnInterval;
        private TimeSpan checkOnIntervalSpan;

        public BasePassThroughCache(
            string targetCacheConfigName, 
            string targetCacheName, 
            bool checkOnInterval, 
            TimeSpan checkOnIntervalSpan, 
            bool clusterAware)
        {
            // The target is typed `CacheItem`, making it a nested cache, so the wrappers built
            // here are stored and returned unchanged.
            this.cache = CacheFactory.Get<CacheItem>(targetCacheConfigName, targetCacheName, clusterAware);
            this._targetCacheConfigName = targetCacheConfigName;
            this._targetCacheName = targetCacheName;
            this.checkOnInterval = checkOnInterval;
            this.checkOnIntervalSpan = checkOnIntervalSpan;
        }

        /// <summary>
        /// Called by `DoPurgeJob` on its schedule; skipped entirely while `CheckOnInterval` is
        /// false.
        /// </summary>
        public void Purge()
        {
            if (this.CheckOnInterval)
            {
                this.DoPurge();
            }
        }

        private readonly ICache<CacheItem> cache;

        public ICache<CacheItem> Cache
        {
            get
            {
                return cache;
            }
        }

        public bool CheckOnInterval
        {
            get
            {
                return checkOnInterval;
            }
            set
            {
                this.checkOnInterval = value;
            }
        }

        public override CacheItem DoGet(string id)
        {
            return this.cache.Get(id);
        }

        /// <summary>
        /// Stores the wrapper under its own ID and returns that ID.
        /// </summary>
        public override string DoPut(CacheItem i)
        {
            this.cache.Put(i.Id, i);

            return i.Id;
        }

        public override string[] ListIds()
        {
            return this.cache.ListIds();
        }

        public override void Remove(string id)
        {
            this.cache.Remove(id);
        }

        public override void RemoveAll()
        {
            this.cache.RemoveAll();
        }

        public override long GetCount()
        {
            return this.cache.GetCount();
        }

        /// <summary>
        /// Left empty because the target cache tracks access when it is read.
        /// </summary>
        protected override void SaveLastAccessInfo(CacheItem item)
        {
            // no need since this is just redirecting to another cache
        }

        /// <summary>
        /// Lets `CacheFactory` remove the target cache, under the names given to the constructor,
        /// whenever this cache is removed.
        /// </summary>
        public virtual OwnedCache[] GetOwnedCaches()
        {
            return new OwnedCache[]{
                new OwnedCache()
                {
                    CacheType = typeof(CacheItem),
                    InstanceName = _targetCacheName,
                    ConfigName = _targetCacheConfigName
                }
            };
        }

        public abstract void DoPurge();
    }
}
