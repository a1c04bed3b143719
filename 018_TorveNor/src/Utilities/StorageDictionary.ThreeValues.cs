/*
 * A dictionary of three-value Storage holders, with an Add that builds each holder; a duplicate
 * key throws ArgumentException.
 */
using System.Collections.Generic;

namespace TorveNor.Utilities
{
    public sealed class StorageDictionary<TKey, T1, T2, T3> : Dictionary<TKey, Storage<T1, T2, T3>>
    {
        public void Add(TKey key, T1 first, T2 second, T3 third)
        {
            this.Add(key, new Storage<T1, T2, T3>(first, second, third));
        }
    }
}
