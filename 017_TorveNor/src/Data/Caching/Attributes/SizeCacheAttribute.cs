/*
 * Caches results in the configuration named "Default.SizeCache", optionally leaving the given
 * parameters out of the cache key.
 */
using System;

namespace TorveNor.Data.Caching.Attributes
{
    [Serializable]
    public class SizeCacheAttribute : SpecifiedCacheAttribute
    {
        public SizeCacheAttribute()
            : base("Default.SizeCache")
        {
        }

        public SizeCacheAttribute(params string[] ignoredParameters)
            : base("Default.SizeCache", ignoredParameters)
        {
        }

    }
}
