/*
 * A dictionary of single-value Storage holders, with an Add that wraps the value; a duplicate key
 * throws.
 */
using System.Collections.Generic;

namespace TorveNor.Utilities
{   
    public sealed class StorageDictionary<TKey, T1> : Dictionary<TKey, Storage<T1>>
    {
        public void Add(TKey key, T1 first)
        {
            this.Add(key, new Storage<T1>(first));
        }
    }
}
