/*
 * Caches date-dependent items fetched from an ITimeItemCacheSource. fullCache keeps every item
 * fetched for a key. A lookup for a new date reuses the first of those items that reports
 * IsValidForDate before it calls the source. mainCache remembers the answer for each key and date
 * pair. misses records pairs the source could not answer.
 */
using System;
using System.Collections.Generic;

namespace TorveNor.Utilities.Data
{
    public class TimeItemCache<T> where T : ITimeItemCacheItem
    {

        private readonly ITimeItemCacheSource<T> _source;


        /// <summary>
        /// Keyed by the composite key and date string built in GetItem.
        /// </summary>
        private Dictionary<string, T> mainCache = new Dictionary<string, T>();
        /// <summary>
        /// Keyed by the bare key. Holds the items for that key in the order they were fetched.
        /// </summary>
        private Dictionary<string, T[]> fullCache = new Dictionary<string, T[]>();
        /// <summary>
        /// After the first failure throws, a repeat call with the same key and date returns
        /// default(T) without calling the source again.
        /// </summary>
        private List<string> misses = new List<string>();

        public TimeItemCache(ITimeItemCacheSource<T> source)
        {
            this._source = source;
        }

        public T GetItem(string key, DateTime date)
        {
            // The key length is prefixed so that different key and date pairs cannot produce the
            // same string. The date format follows the current culture.
            string cacheKey = key.Length + ":" + key + date.ToShortDateString();
            if (this.misses.Contains(cacheKey)) return default(T);

            //check the cache for the minified version of the key
           if(mainCache.ContainsKey(cacheKey)) return this.mainCache[cacheKey];
            
            T[] items = null;
            // The first item in fetch order that is valid for the date is recorded in mainCache
            // and returned.
            if (fullCache.ContainsKey(key))
            {
                items = this.fullCache[key];
                if(items != null && items.Length > 0)
                {
                    foreach (T ti in items)
                    {
                        if (ti.IsValidForDate(date))
                        {
                            mainCache[cacheKey] = ti;
                            return ti;
                        }
                    }
                }
            }
            
            List<T> currentFullList = new List<T>();
            if(items != null)
            {
                currentFullList.AddRange(items);
            }

            // The source is called only when no cached item fits the date. Its result is appended
            // to the key's array and cached for this date.
            T newItem = this._source.GetItem(key, date);
            if (newItem == null)
            {
                this.misses.Add(cacheKey);
                throw new LoggedException("Could not find item for type "+ typeof(T).FullName+" in for date " + date.ToShortDateString() + " with key " + key);
            }
            currentFullList.Add(newItem);
            
            //add the minified version to the cache
            fullCache[key] = currentFullList.ToArray();
            mainCache[cacheKey] = newItem;

            return newItem;
        }

        /// <summary>
        /// Replaces mainCache and fullCache with new dictionaries. Entries in misses remain, so
        /// earlier failed pairs still return default.
        /// </summary>
        public void Clear()
        {
            this.mainCache = new Dictionary<string, T>();
            this.fullCache = new Dictionary<string, T[]>();
        }
    }
    /// <summary>
    /// GetItem is expected to return null when nothing matches. TimeItemCache records that as a
    /// miss and throws.
    /// </summary>
    public interface ITimeItemCacheSource<T>
    {
        T GetItem(string key, DateTime date);
    }
    public interface ITimeItemCacheItem
    {
        bool IsValidForDate(DateTime date);
    }
}
