/*
 * Enforces a maximum item count on a pass-through target cache. After a put (if enabled) or on a
 * purge, once the count exceeds maxCount it removes one item at a time, chosen by the configured
 * policy. It stops when the count is at or below maxCount less the free-up percentage. Each
 * removal rescans every raw item in the target, and during a put-triggered trim the item just put
 * is never chosen.
 */
using TorveNor.Data.Caching.Implementations;
using TorveNor.Data.Caching.Interface;
using System;

namespace TorveNor.Data.Caching.Implementations
{
    public class SizeCacheImpl<T> : BasePassThroughCache<T>
    {
        private readonly int maxCount;
        private readonly RemovePolicy policy;
        private readonly bool checkSizeOnPut;
        private readonly int freeUpPercenageOnPurge;
        public SizeCacheImpl(string targetCacheConfigName, string targetCacheName, int maxCount, RemovePolicy policy, bool checkSizeOnPut, bool checkSizeOnInterval, TimeSpan checkSizeOnIntervalSpan, int freeUpPercenageOnPurge, bool clusterAware = true)
            : base(targetCacheConfigName, targetCacheName, checkSizeOnInterval, checkSizeOnIntervalSpan, clusterAware)
        {
            this.maxCount = maxCount;
            this.policy = policy;
            this.checkSizeOnPut = checkSizeOnPut;
            this.freeUpPercenageOnPurge = freeUpPercenageOnPurge;
        }

        public override string DoPut(CacheItem i)
        {
            string returnValue = base.DoPut(i);
            // GetCount is taken after the base put, so the new item is included.
            if (checkSizeOnPut && GetCount() > maxCount)
            {
                // Passing the new id keeps the item being stored from being evicted by its own
                // put.
                Purge(returnValue);
            }
            return returnValue;
        }

        public override void DoPurge()
        {
            if (GetCount() > maxCount)
            {
                // With null as the id, every item can be removed.
                Purge(null);
            }
        }

        private void Purge(string keepThisItemId)
        {
            if (GetCount() <= maxCount)
            {
                return;
            }

            // The target count is truncated: maxCount 1000 with 10% gives 900, and maxCount 15
            // with 10% gives 13.5, cast to 13. A percentage of 0 stops once the count equals
            // maxCount.
            while (GetCount() > (int)(maxCount - maxCount * ((decimal)freeUpPercenageOnPurge / 100)))
            {
                #region Policy enforcement

                CacheItem removeTheItem = null;

                switch (policy)
                {
                    case RemovePolicy.Largest:
                        // Starting below zero lets any size qualify; on a tie the first item met
                        // is kept.
                        int largestSizeValue = -1;

                        foreach (CacheItem item in Cache.GetAllRaw())
                        {
                            if (item.Id != keepThisItemId && item.ItemSize > largestSizeValue)
                            {
                                largestSizeValue = item.ItemSize;
                                removeTheItem = item;
                            }
                        }

                        break;
                    case RemovePolicy.LeastAccessed:
                        // The strict less-than means that on a tie the first item met is kept.
                        long leastAccessed = long.MaxValue;

                        foreach (CacheItem item in Cache.GetAllRaw())
                        {
                            if (item.Id != keepThisItemId && item.AccessCount < leastAccessed)
                            {
                                leastAccessed = item.AccessCount;
                                removeTheItem = item;
                            }
                        }

                        break;
                    case RemovePolicy.LongestTimeSinceLastAccess:
                        DateTime? longestSinceLastAccessed = null;

                        foreach (CacheItem item in Cache.GetAllRaw())
                        {
                            if (item.Id != keepThisItemId)
                            {
                                // The first eligible item seeds the comparison; a later item
                                // replaces it only when strictly earlier.
                                if (longestSinceLastAccessed == null)
                                {
                                    longestSinceLastAccessed = item.LastAccessed;
                                    removeTheItem = item;
                                }

                                if (item.LastAccessed < longestSinceLastAccessed)
                                {
                                    longestSinceLastAccessed = item.LastAccessed;
                                    removeTheItem = item;
                                }
                            }
                        }

                        break;
                    // Works like the case above, but compares DateCreated instead of LastAccessed.
                    case RemovePolicy.Oldest:
                        DateTime? oldest = null;

                        foreach (CacheItem item in Cache.GetAllRaw())
                        {
                            if (item.Id != keepThisItemId)
                            {
                                if (oldest == null)
                                {
                                    oldest = item.DateCreated;
                                    removeTheItem = item;
                                }

                                if (item.DateCreated < oldest)
                                {
                                    oldest = item.DateCreated;
                                    removeTheItem = item;
                                }
                            }
                        }

                        break;
                }

                #endregion

                if (removeTheItem != null)
                {
                    // Removes straight from the target cache, not through this wrapper's Remove.
                    Cache.Remove(removeTheItem.Id);
                }
                else
                {
                    // When there is no candidate, for example when only the protected item remains
                    // or the policy matched no case, the loop ends instead of repeating forever.
                    break;
                }
            }
        }
    }
}
