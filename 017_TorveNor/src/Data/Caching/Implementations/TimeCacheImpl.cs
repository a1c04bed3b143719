/*
 * Expires items from a pass-through target cache. Each purge computes a cutoff of the current time
 * minus the interval. It removes every item whose creation time (under SinceAdd) or last-access
 * time (under any other policy) falls before that cutoff.
 */
using TorveNor.Data.Caching.Implementations;
using TorveNor.Data.Caching.Interface;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;
using System;

namespace TorveNor.Data.Caching.Implementations
{
    public class TimeCacheImpl<T>: BasePassThroughCache<T>
    {
        private TimeSpan interval;
        /// <summary>
        /// The constructor always overwrites this initializer.
        /// </summary>
        private readonly TimeCachePolicy policy = TimeCachePolicy.SinceLastAccess;

        public TimeCacheImpl(string targetCacheConfigName, string targetCacheName, bool checkOnInterval, TimeSpan checkOnIntervalSpan, TimeCachePolicy policy, TimeSpan interval, bool clusterAware = true)
            : base(targetCacheConfigName, targetCacheName, checkOnInterval, checkOnIntervalSpan, clusterAware)
        {
            this.policy = policy;
            this.interval = interval;
        }

        /// <summary>
        /// The field is not readonly, so a new interval takes effect at the next purge.
        /// </summary>
        public TimeSpan Interval
        {
            get 
            {
                return interval; 
            }
            set 
            { 
                interval = value; 
            }
        }
        
        public override void DoPurge()
        {
            DateTime earliestDateTimeUtc = DateUtilities.Now().Subtract(interval);
            
            foreach (CacheItem item in Cache.GetAllRaw())
            {
                if (policy == TimeCachePolicy.SinceAdd)
                {
                    if (item.DateCreated < earliestDateTimeUtc)
                    {
                        Remove(item.Id);
                    }
                }
                else
                {
                    // With a 10-minute interval and a purge at 12:00, the cutoff is 11:50, so an
                    // item last read at 11:45 is removed and one read at 11:55 stays.
                    if (item.LastAccessed < earliestDateTimeUtc)
                    {
                        Remove(item.Id);
                    }
                }
            }
        }
    }
}
