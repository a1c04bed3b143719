/*
 * A list of four-value Storage holders, with an Add that builds each holder from loose values,
 * kept in insertion order.
 */
using System.Collections.Generic;

namespace TorveNor.Utilities
{
    public sealed class StorageList<T1, T2, T3, T4> : List<Storage<T1, T2, T3, T4>>
    {
        public void Add(T1 first, T2 second, T3 third, T4 forth)
        {
            this.Add(new Storage<T1, T2, T3, T4>(first, second, third, forth));
        }
    }
}
