/*
 * Extension methods that read items out of a cache and remove them in the same call.
 */
using System;
using System.Collections.Generic;
using TorveNor.Utilities;

namespace TorveNor.Data.Caching.Interface
{
    public static class CacheExtenders
    {
        public static IEnumerable<T> TakeAll<T>(this ICache<T> cache)
        {
            // The always-true filter sends this overload down the per-id path, not the GetAll and
            // RemoveAll branch.
            return cache.TakeAll(delegate
            {
                return true;
            });
        }

        public static IEnumerable<T> TakeAll<T>(this ICache<T> cache, Predicate<T> filter)
        {
            // A null filter takes everything in two calls, GetAll and then RemoveAll.
            if (filter == null)
            {
                T[] all = cache.GetAll();
                cache.RemoveAll();
                return all;
            }

            List<T> ret = new List<T>();
            foreach (string id in cache.ListIds())
            {
                // Each id is fetched and tested, and removed only when the filter accepts it.
                T item = cache.Get(id);
                if (filter(item))
                {
                    ret.Add(item);
                    cache.Remove(id);
                }
            }
            return ret.ToArray();
            
        }
    }
}
