/*
 * Implements the cache interfaces with no storage. Reads return empty arrays, zero or default(T),
 * and writes and removals do nothing beyond reporting an id.
 */
using TorveNor.Data.Caching.Implementations;
using TorveNor.Data.Caching.Interface;
using System;

namespace TorveNor.Data.Caching.Implementations
{
    public class NoCacheImpl<T> : ICache<T>, ICacheCore
    {
        public string[] ListIds()
        {
            return new string[0];
        }

        public void Remove(string id)
        {
        }

        public void RemoveAll()
        {
        }

        public long GetCount()
        {
            return 0;
        }

        public string CacheFillFlow { get; set; }

        public ICacheFillProcessor CacheFillProcessor { get; set; }

        public string CacheName { get ; set ; }

        public T Get(string id)
        {
            return default(T);
        }

        public string Put(string id, T val)
        {
            return id;
        }

        /// <summary>
        /// A CacheItem reports its own Id. Any other value gets a fresh random GUID on each call,
        /// so putting the same value twice yields two different ids.
        /// </summary>
        public string Put(T val)
        {
            if (val is CacheItem)
            {
                return (val as CacheItem).Id;
            }
            return Guid.NewGuid().ToString();
        }

        public T[] GetAll()
        {
            return new T[0];
        }

        public T[] GetAllRaw()
        {
            return new T[0];
        }

        public Type GetCacheType()
        {
            return typeof(T);
        }
    }
}
