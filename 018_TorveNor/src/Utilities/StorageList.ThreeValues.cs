/*
 * A list of three-value Storage holders, with an Add that builds each holder from loose values.
 */
using System.Collections.Generic;

namespace TorveNor.Utilities
{
    public sealed class StorageList<T1, T2, T3> : List<Storage<T1, T2, T3>>
    {
        public void Add(T1 first, T2 second, T3 third)
        {
            this.Add(new Storage<T1, T2, T3>(first, second, third));
        }
    }
}
