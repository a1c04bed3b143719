/*
 * A dictionary of two-value Storage holders, with an Add that builds each holder; a duplicate key
 * throws.
 */
using System.Collections.Generic;

namespace TorveNor.Utilities
{
    public sealed class StorageDictionary<TKey, T1, T2> : Dictionary<TKey, Storage<T1, T2>>
    {
        public void Add(TKey key, T1 first, T2 second)
        {
            this.Add(key, new Storage<T1, T2>(first, second));
        }
    }
}
