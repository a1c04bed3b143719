/*
 * Pass-through cache that forwards to the given target config and instance name, passing false and
 * a zero TimeSpan to the base, and purging nothing itself.
 */
using System;
using TorveNor.Data.Caching.Interface;

namespace TorveNor.Data.Caching.Implementations
{
    public class AliasCacheImpl<T> : BasePassThroughCache<T>
    {
        public AliasCacheImpl(string targetCacheConfigName, string targetCacheName, bool clusterAware)
            : base(targetCacheConfigName, targetCacheName, false, TimeSpan.Zero, clusterAware)
        {
        }


        public override void DoPurge()
        {
        }

        private static Log log = new Log("Cache");
    }
}
