/*
 * Configuration entity that names the persistent target and memory cache configurations for a
 * PersistentMemoryCache, plus the span it hands on as the check interval.
 */
using TorveNor.Data.Caching.Attributes;
using TorveNor.Data.Caching.Interface;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Utilities;
using System;

namespace TorveNor.Data.Caching.Implementations
{
    [ORMEntity("persistent_memory_cache", OldName = "cache_config_persistent_memory_cache_definition", CachePolicy = ORMCachePolicy.MemoryCache)]
    [Writable]
    [Exportable]
    public class PersistentMemoryCacheDefinition : BaseCache
    {
        [ORMField]
        [WritableValue]
        private string persistentCacheConfigName;
        [ORMField]
        [WritableValue]
        private string memoryCacheConfigName;

        /// <summary>
        /// Passed on as the check interval; Create replaces a value under one second with 30
        /// seconds.
        /// </summary>
        [ORMField]
        [WritableValue]
        private TimeSpan purgeMemoryOnIntervalSpan;

        [PropertyClassification(new string[]{"AutoReset Memory Cache Definition Info"}, "AutoReset Cache Config Name", 0)]
        public string PersistentCacheConfigName
        {
            get { return persistentCacheConfigName; }
            set { persistentCacheConfigName = value; }
        }

        [PropertyClassification(new string[] { "AutoReset Memory Cache Definition Info" }, "Memory Cache Config Name", 1)]
        public string MemoryCacheConfigName
        {
            get { return memoryCacheConfigName; }
            set { memoryCacheConfigName = value; }
        }

        [PropertyClassification(new string[] { "AutoReset Memory Cache Definition Info" }, "Purge Memory On Interval Span", 3)]
        public TimeSpan PurgeMemoryOnIntervalSpan
        {
            get { return purgeMemoryOnIntervalSpan; }
            set { purgeMemoryOnIntervalSpan = value; }
        }

        public override ICache<T> Create<T>(string configName, string instanceName, bool clusterAware)
        {
            // The configName argument is ignored. The target and memory layers come from the two
            // stored config names, and instanceName names both. Interval checking is always on: a
            // span of 0.5 s becomes 30 s, while 2 minutes is kept.
            return new PersistentMemoryCache<T>(persistentCacheConfigName, memoryCacheConfigName, instanceName, true, purgeMemoryOnIntervalSpan.TotalSeconds < 1 ? TimeSpan.FromSeconds(30) : purgeMemoryOnIntervalSpan, clusterAware);
        }
    }
}
