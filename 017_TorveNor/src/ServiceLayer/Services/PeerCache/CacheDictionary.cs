/*
 * Keeps a process-wide registry of named caches, so that peer cache messages can be routed by name
 * to remove, update or clear entries. It also queues cluster notifications through
 * NotifyClusterHelper. Lookups by an unregistered name are quietly ignored everywhere except
 * GetObjectContents. A report data source exposes the registry as per-cache entry counts.
 */
using TorveNor.Data.Caching.Interface;
using TorveNor.Design.Report;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;
using System;
using System.Collections.Concurrent;
using System.Linq;
namespace TorveNor.ServiceLayer.Services.PeerCache
{
    public static class CacheDictionary
    {
        /// <summary>
        /// Keyed by cache name; the value is the cache that registered under that name.
        /// </summary>
        private static ConcurrentDictionary<string, IUpdatableCache> dictionary;
        private static Log log;
        static CacheDictionary()
        {
            log = new Log("Cache dictionary");
            dictionary = new ConcurrentDictionary<string, IUpdatableCache>();
        }

        /// <summary>
        /// Unknown names and null registrations are ignored, so messages for caches this process
        /// never registered are dropped.
        /// </summary>
        public static void RemoveCacheItem(string dictionaryName, string itemkey, string source)
        {
            if (dictionary.ContainsKey(dictionaryName))
            {
                var dic = dictionary[dictionaryName];
                if (dic != null)
                {
                    dic.RemoveCacheItem(itemkey, source);
                }
            }
        }
        /// <summary>
        /// Same lookup rules as RemoveCacheItem; the raw contents are handed to the named cache as
        /// they are.
        /// </summary>
        public static void UpdateCacheItem(string dictionaryName, string itemkey, string source, byte[] contents)
        {
            if (dictionary.ContainsKey(dictionaryName))
            {
                var dic = dictionary[dictionaryName];
                if (dic != null)
                {
                    dic.UpdateCacheItem(itemkey, source, contents);
                }
            }
        }
        /// <summary>
        /// Registering a name again replaces the earlier cache, since the update function yields
        /// the new value. An ICacheCore also has its CacheName set to the registry key, so the two
        /// stay in agreement.
        /// </summary>
        public static void AddCacheToPeerCacheList(string dictionaryName, IUpdatableCache value)
        {
            dictionary.AddOrUpdate(dictionaryName, value,
                                   (key, oldValue) => oldValue = value);

            ICacheCore updatedValue = value as ICacheCore;
            if (updatedValue != null)
                updatedValue.CacheName = dictionaryName;

        }

        /// <summary>
        /// Calls ClearCacheItem on the named cache as a whole; unknown names are ignored.
        /// </summary>
        public static void ClearDictionaryItem(string dictionaryName)
        {
            if (dictionary.ContainsKey(dictionaryName))
            {
                var value = dictionary[dictionaryName];
                if (value != null)
                {
                    value.ClearCacheItem();
                }
            }
        }

        /// <summary>
        /// When objects within a cache need to be cleared, this should be called.
        /// </summary>
        public static void AddToClusterCacheClearingList(string cacheName)
        {
            NotifyClusterHelper.AddClearingToList(new ClearPeerCacheData() { CacheName = cacheName }, false);
        }

        /// <summary>
        /// Queues a change to one id in the named cache. The changed object defaults to null and
        /// assumeRemove defaults to true.
        /// </summary>
        public static void AddToClusterCacheChangesList(string cacheName, string id, object changedObject = null, bool assumeRemove = true)
        {
            NotifyClusterHelper.AddChangeToList(new PeerCacheData()
            {
                CacheName = cacheName,
                CacheId = id,
                Object = changedObject,
                AssumeRemove = assumeRemove
            }, false, false);
        }

        /// <summary>
        /// ToArray takes a snapshot first, so caches registered or removed while the report is
        /// built do not disturb the enumeration.
        /// </summary>
        public static CacheCount[] GetCacheCount()
        {
            return dictionary.ToArray().Select(c => new CacheCount()
            {
                Name = c.Key,
            Count = c.Value.CacheCount
        }).ToArray();
        }

        public static byte[] GetObjectContents(string source, string cacheName, string id)
        {
            // The indexer throws KeyNotFoundException for an unregistered name, unlike the other
            // lookups here. Contents are returned only when the cache is not NonPortable.
            ISharedContentCache sharedCache = dictionary[cacheName] as ISharedContentCache;
            if (sharedCache != null && sharedCache.CacheType != SharedCacheType.NonPortable)
            {
                return sharedCache.GetObjectContents(id);
            }
            return null;
        }

        /// <summary>
        /// Returns false for unknown names or null registrations; otherwise the cache's own Exists
        /// gives the answer.
        /// </summary>
        public static bool HasObjectInCache(string cacheName, string id)
        {
            if (dictionary.Keys.Contains(cacheName))
            {
                var cacheObject = dictionary[cacheName];

                if (cacheObject != null)
                {
                    return dictionary[cacheName].Exists(id);
                }
            }
            return false;
        }

        /// <summary>
        /// Removing a name that is not registered does nothing.
        /// </summary>
        public static void RemoveFromCacheDictionary(string cacheName)
        {
            IUpdatableCache temp = null;
            dictionary.TryRemove(cacheName, out temp);
        }
    }

    /// <summary>
    /// One report row: a cache name and its entry count.
    /// </summary>
    public class CacheCount
    {
        private string name;
        private int count;

        public string Name { get => name; set => name = value; }
        public int Count { get => count; set => count = value; }
    }


    /// <summary>
    /// Registered as the Cache Count report element under Infrastructure, giving one row per
    /// registered cache.
    /// </summary>
    [AutoRegisterReportElement("Cache Count", new string[] { "Infrastructure" })]
    public class CacheCountDataSource : ObjectCustomDataSource<CacheCount>
    {
        public override object[] GetObjectsForReport()
        {
            return CacheDictionary.GetCacheCount();
        }

        public override bool FlattenRelatedObjects => false;
    }
}
