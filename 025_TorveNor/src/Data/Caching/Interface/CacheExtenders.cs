/*
 * Removes items from a cache and returns them: either every item, or only those a predicate
 * selects.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace TorveNor.Data.Caching.Interface
{
    public static class CacheExtenders
    {
        public static IEnumerable<T> TakeAll<T>(this ICache<T> cache)
        {
            // Passes a filter that is true for every item, so this call goes through the per-id
            // branch below and not the null-filter branch.
            return TakeAll(cache, i => true);
        }

        public static IEnumerable<T> TakeAll<T>(this ICache<T> cache, Predicate<T> filter)
        {
            // A null filter takes every item with GetAll and then clears the cache with RemoveAll.
            if (filter == null)
            {
                T[] items = cache.GetAll();
                cache.RemoveAll();
                return items;
            }
            else
            {
                List<T> itemsToRemove = new List<T>();
                foreach (String id in cache.ListIds())
                {
                    T item = cache.Get(id);
                    if (filter(item))
                    {
                        itemsToRemove.Add(item);
                        cache.Remove(id);
                    }
                }

                return itemsToRemove.ToArray();
            }
        }
    }
}
