/*
 * Caches results in the cache configuration named "Default.MemoryCache", optionally leaving the
 * given parameters out of the cache key.
 */
using System;
using TorveNor.AOP;
using TorveNor.Data.Caching.Implementations;
using TorveNor.Data.Caching.Interface;


namespace TorveNor.Data.Caching.Attributes
{
    [Serializable]
    public class CacheAttribute : SpecifiedCacheAttribute
    {
        public CacheAttribute()
            : base("Default.MemoryCache")
        {
        }

        public CacheAttribute(params string[] ignoredParameters)
            : base("Default.MemoryCache", ignoredParameters)
        {
        }

    }
}
