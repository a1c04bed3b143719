/*
 * A list of two-value Storage holders, with an Add that builds each holder from two values.
 */
using System.Collections.Generic;

namespace TorveNor.Utilities
{
    public sealed class StorageList<T1, T2> : List<Storage<T1, T2>>
    {
        public void Add(T1 first, T2 second)
        {
            this.Add(new Storage<T1, T2>(first, second));
        }
    }
}
