/*
 * Creates and holds live caches process-wide, grouped by instance name. Within a group each cache
 * is keyed by configuration name, instance name and item type, so one configuration can back
 * several typed caches. On a miss it loads the stored definition, asks it to `Create` the cache,
 * attaches any fill flow, and keeps the result for reuse. The removal methods unregister bus
 * subscriptions and cascade through caches that own other caches. `DoPurgeJob` walks the same
 * shared dictionary.
 */
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.PeerCache;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace TorveNor.Data.Caching.Interface
{
    public class CacheFactory
    {
        /// <summary>
        /// Per-thread memo of loaded definitions keyed by configuration name; nothing in this class
        /// ever removes an entry.
        /// </summary>
        [ThreadStatic]
        private static Dictionary<string, BaseCache> cacheDefinition;
        /// <summary>
        /// Instance name maps to a dictionary keyed "config||instance||type full name"; for
        /// example, configuration "Users", instance "web" and `T` `string` give
        /// "Users||web||System.String".
        /// </summary>
        internal static SyncDictionary<string, SyncDictionary<string, object>> caches
            = new SyncDictionary<string, SyncDictionary<string, object>>();

        private static Log log = new Log("Cache");

        public static Tuple<string, object>[] GetAllCachesWithInstanceName(string instanceName)
        {
            List<Tuple<string, object>> results = new List<Tuple<string, object>>();
            SyncDictionary<string, object> dict = null;
            if (caches.TryGetValue(instanceName, out dict))
            {
                foreach (var x in dict)
                {
                    results.Add(new Tuple<string, object>(x.Key, x.Value));
                }
            }
            return results.ToArray();
        }
        
        /// <summary>
        /// Snapshots the group's caches, drops the whole group, then unregisters each cache and
        /// removes any caches it owns, which may live in other instance groups.
        /// </summary>
        public static void RemoveAllCachesWithInstanceName(string instanceName)
        {
            var everything = GetAllCachesWithInstanceName(instanceName);
            SyncDictionary<string, object> dict = null;
            caches.TryRemove(instanceName, out dict);



            foreach (var x in everything)
            {
                // this unregisters the subscription to the bus. 
                if (x.Item2 is IUpdatableCache)
                {
                    (x.Item2 as IUpdatableCache).Unregister();
                }

                // if we own ther ones that we own. 
                if (x.Item2 is ICacheOwner)
                {
                    var ownedCaches = (x.Item2 as ICacheOwner).GetOwnedCaches();
                    if (ownedCaches != null)
                    {
                        foreach (var ownedCache in ownedCaches)
                        {
                            RemoveAllCachesWithConfigNameAndInstanceName(
                                ownedCache.ConfigName,
                                ownedCache.InstanceName,
                                ownedCache.CacheType
                                );
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Removes one typed cache; if it owns further caches, recursion removes them too, so a
        /// chain of pass-through caches is torn down link by link.
        /// </summary>
        public static void RemoveAllCachesWithConfigNameAndInstanceName(
            string configName,
            string instanceName,
            Type t)
        {
            SyncDictionary<string, object> dict;
            if (caches.TryGetValue(instanceName, out dict))
            {
                string key = configName + "||" + instanceName + "||" + t.FullName;
                object destructableCache = null;
                if (dict.TryRemove(key, out destructableCache))
                {
                    // this unregisters the subscription to the bus. 
                    if (destructableCache is IUpdatableCache)
                    {
                        (destructableCache as IUpdatableCache).Unregister();
                    }

                    // time for us to owned up to the cascading of the tree structure of caches.
                    if (destructableCache is ICacheOwner)
                    {
                        var ownedCaches = (destructableCache as ICacheOwner).GetOwnedCaches();
                        if (ownedCaches != null)
                        {
                            foreach (var ownedCache in ownedCaches)
                            {
                                RemoveAllCachesWithConfigNameAndInstanceName(
                                    ownedCache.ConfigName,
                                    ownedCache.InstanceName,
                                    ownedCache.CacheType
                                    );
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The first lookup runs without a lock. Creation happens under the group's lock with a
        /// second `ContainsKey` check, so concurrent callers in the same group share one created
        /// cache.
        /// </summary>
        public static ICache<T> Get<T>(string cacheConfigName, string instanceName, bool clusterAware = true)
        {
            SyncDictionary<string, object> dict = null;
            if (!caches.TryGetValue(instanceName, out dict))
            {
                dict = new SyncDictionary<string, object>();
                caches[instanceName] = dict;
            }

            string key = cacheConfigName + "||" + instanceName + "||" + typeof(T).FullName;
            object o = null;
            if (dict.TryGetValue(key, out o))
            {
                // A stored cache whose reported type differs from the requested one is discarded
                // and rebuilt.
                if ((o as ICacheCore).GetCacheType() != typeof(T))
                {
                    object gar = null;
                    dict.TryRemove(key, out gar);
                }
                else
                {
                    return (ICache<T>)o;
                }
            }

            lock (dict.SyncRoot)
            {
                if (!dict.ContainsKey(key))
                {
                    BaseCache cacheDef = FindCacheDefinition(cacheConfigName);
                    if (cacheDef == null)
                    {
                        // An unknown configuration name yields null rather than an exception.
                        return null;
                    }
                    o = cacheDef.Create<T>(cacheConfigName, instanceName, clusterAware);
                    if (o == null)
                    {
                        throw new LoggedException(string.Format("{0}.Create returned null", cacheDef.GetType()));
                    }
                    // The flow is attached only if its registration still exists, so a deleted
                    // flow leaves the cache without filling instead of failing on each miss.
                    if (cacheDef.FillCacheUsingFlow)
                    {
                        var orm = new ORM<TorveNor.ServiceLayer.Services.ConfigurationStorage.ElementRegistration>();

                        if (orm.Exists(cacheDef.InitialCacheFillFlow, false, false))
                            (o as ICache<T>).CacheFillFlow = cacheDef.InitialCacheFillFlow;
                    }
                    dict[key] = o;
                }
                return (ICache<T>)dict[key];
            }
        }

        /// <summary>
        /// Non-generic variant for callers that know the type only at run time. It calls the
        /// definition's generic `Create` through reflection with `clusterAware` true, stores the
        /// result without a lock, sets no fill flow, and wraps it in a `CacheWrapper`.
        /// </summary>
        public static ICache<object> Get(Type cacheType, string cacheConfigName, string instanceName)
        {
            SyncDictionary<string, object> dict = null;
            if (!caches.TryGetValue(instanceName, out dict))
            {
                dict = new SyncDictionary<string, object>();
                caches[instanceName] = dict;
            }

            string key = cacheConfigName + "||" + instanceName + "||" + cacheType.FullName;
            object o = null;
            if (dict.TryGetValue(key, out o))
            {
                if ((o as ICacheCore).GetCacheType() != cacheType)
                {
                    object gar = null;
                    dict.TryRemove(key, out gar);
                }
                else
                {
                    return new CacheWrapper(o);
                }
            }

            BaseCache cacheDef = FindCacheDefinition(cacheConfigName);
            if (cacheDef == null)
            {
                return null;
            }
            o = cacheDef.GetType().GetMethod("Create", BindingFlags.Public | BindingFlags.Instance).MakeGenericMethod(new Type[] { cacheType }).Invoke(cacheDef, new object[]{cacheConfigName, instanceName, true});
            if (o == null)
            {
                throw new LoggedException(string.Format("{0}.Create returned null", cacheDef.GetType()));
            }
            dict[key] = o;
            return new CacheWrapper(o);
        }

        /// <summary>
        /// Resolves a configuration name to its concrete definition in two steps. The generic
        /// header gives the stored type name, which is then used to fetch the full subclass. A
        /// missing header returns null, and that miss is not remembered; a blank or unknown type
        /// name throws.
        /// </summary>
        private static BaseCache FindCacheDefinition(string cacheConfigName)
        {

            if (cacheDefinition == null)
            {
                cacheDefinition = new Dictionary<string, BaseCache>();
            }

            BaseCache result = null;
            if (cacheDefinition.TryGetValue(cacheConfigName, out result))
            {
                return result;
            }

            DynamicORM dorm = new DynamicORM();
            bool def_exists = dorm.Exists(
                typeof(EntityHeaderData),
                    cacheConfigName,
                    false,
                    false);
            if (!def_exists)
            {
                return null;
            }

            EntityHeaderData header = (EntityHeaderData)dorm.Fetch(
                    typeof(EntityHeaderData),
                    cacheConfigName,
                    false,
                    false);
            if (string.IsNullOrWhiteSpace(header.TypeName))
            {
                throw new LoggedException("cache definition type has no type");
            }

            Type type = TypeUtilities.FindTypeByFullName(header.TypeName, true);
            if (type == null)
            {
                throw new LoggedException("cache definition type " + header.TypeName + " was not found");
            }

            result = (BaseCache)dorm.Fetch(
                    type,
                    cacheConfigName,
                    false,
                    false);
            cacheDefinition[cacheConfigName] = result;
            return result;
        }
    }
}
