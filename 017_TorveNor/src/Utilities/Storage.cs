/*
 * Generic holders of one to four values, where each arity inherits from the one below and adds one
 * property marked WritableValue, so a Storage<T1,T2,T3> can be used wherever a Storage<T1> is
 * expected. Each arity also has a list and a dictionary whose extra Add overloads wrap raw values
 * in a new holder.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using System.Collections.Generic;

namespace TorveNor.Utilities
{
    [Writable]
    public class Storage<T1>
        {
            [WritableValue]
            public T1 First { get; set; }
            /// <summary>
            /// There is no parameterless constructor, so every instance is built from its values,
            /// and derived arities pass their leading values down this chain.
            /// </summary>
            public Storage(T1 first)
            {
                First = first;
            }
        }

        /// <summary>
        /// Add(first) creates a new Storage&lt;T1&gt; on each call and appends it, alongside the
        /// inherited Add that takes a ready-made holder.
        /// </summary>
        public sealed class StorageList<T1> : List<Storage<T1>>
        {
            public void Add(T1 first)
            {
                Add(new Storage<T1>(first));
            }
        }

        /// <summary>
        /// Adding a key already present throws ArgumentException, as Dictionary.Add does.
        /// </summary>
        public sealed class StorageDictionary<TKey, T1> : Dictionary<TKey, Storage<T1>>
        {
            public void Add(TKey key, T1 first)
            {
                Add(key, new Storage<T1>(first));
            }
        }




        /// <summary>
        /// Second, Third and Forth each extend the previous arity, so First is always set by the
        /// single-value base constructor.
        /// </summary>
        public class Storage<T1, T2> : Storage<T1>
        {
            [WritableValue]
            public T2 Second { get; set; }
            public Storage(T1 first, T2 second) : base(first)
            {
                Second = second;
            }
        }

        public sealed class StorageList<T1, T2> : List<Storage<T1, T2>>
        {
            public void Add(T1 first, T2 second)
            {
                Add(new Storage<T1, T2>(first, second));
            }
        }

        public sealed class StorageDictionary<TKey, T1, T2> : Dictionary<TKey, Storage<T1, T2>>
        {
            public void Add(TKey key, T1 first, T2 second)
            {
                Add(key, new Storage<T1, T2>(first, second));
            }
        }




        public class Storage<T1, T2, T3> : Storage<T1, T2>
        {
            [WritableValue]
            public T3 Third { get; set; }
            public Storage(T1 first, T2 second, T3 third) : base(first, second)
            {
                Third = third;
            }
        }

        public sealed class StorageList<T1, T2, T3> : List<Storage<T1, T2, T3>>
        {
            public void Add(T1 first, T2 second, T3 third)
            {
                Add(new Storage<T1, T2, T3>(first, second, third));
            }
        }

        public sealed class StorageDictionary<TKey, T1, T2, T3> : Dictionary<TKey, Storage<T1, T2, T3>>
        {
            public void Add(TKey key, T1 first, T2 second, T3 third)
            {
                Add(key, new Storage<T1, T2, T3>(first, second, third));
            }
        }




        public class Storage<T1, T2, T3, T4> : Storage<T1, T2, T3>
        {
            /// <summary>
            /// The fourth value is exposed under the name Forth.
            /// </summary>
            [WritableValue]
            public T4 Forth { get; set; }
            public Storage(T1 first, T2 second, T3 third, T4 forth) : base(first, second, third)
            {
                Forth = forth;
            }
        }

        public sealed class StorageList<T1, T2, T3, T4> : List<Storage<T1, T2, T3, T4>>
        {
            public void Add(T1 first, T2 second, T3 third, T4 forth)
            {
                Add(new Storage<T1, T2, T3, T4>(first, second, third, forth));
            }
        }

        public sealed class StorageDictionary<TKey, T1, T2, T3, T4> : Dictionary<TKey, Storage<T1, T2, T3, T4>>
        {
            public void Add(TKey key, T1 first, T2 second, T3 third, T4 forth)
            {
                Add(key, new Storage<T1, T2, T3, T4>(first, second, third, forth));
            }
        }
}
