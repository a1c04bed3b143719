/*
 * A list of single-value Storage holders, with an Add that wraps each value.
 */
using System.Collections.Generic;

namespace TorveNor.Utilities
{   
    public sealed class StorageList<T1> : List<Storage<T1>>
    {
        public void Add(T1 first)
        {
            this.Add(new Storage<T1>(first));
        }
    }
}
