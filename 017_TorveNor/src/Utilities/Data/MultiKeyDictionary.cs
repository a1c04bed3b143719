/*
 * Nested dictionaries addressed by one to five keys. Each multi-key type maps its first key to the
 * type with one key fewer, and the chain ends at a wrapper around Dictionary<T1, Val>. Each lookup
 * goes down one level per key. The indexer getter returns default(Val) when any level is missing,
 * so a stored default value and an absent entry look the same through it, and TryGetValue tells
 * them apart. Setters create missing inner levels as needed, while inner levels emptied by a
 * removal stay in place.
 */
using System.Collections.Generic;

namespace TorveNor.Utilities.Data
{
    /// <summary>
    /// Lowest level of the chain; every multi-key form ends in this wrapper around a plain
    /// Dictionary.
    /// </summary>
    public class MultiKeyDictionary<T1, Val>
    {
        private IDictionary<T1, Val> realDictionary = new Dictionary<T1, Val>();

        public bool TryGetValue(T1 key, out Val value)
        {
            return realDictionary.TryGetValue(key, out value);
        }

        /// <summary>
        /// The getter never throws for a missing key. For an int Val it returns 0, the same as a
        /// stored 0.
        /// </summary>
        public Val this[T1 key]
        {
            get
            {
                Val val = default(Val);
                TryGetValue(key, out val);
                return val;
            }
            set
            {
                realDictionary[key] = value;
            }
        }

        /// <summary>
        /// Removing a key that is absent does nothing.
        /// </summary>
        public void Remove(T1 key)
        {
            realDictionary.Remove(key);
        }

    }

    /// <summary>
    /// Two-key form: each first key owns a single-key dictionary of second keys.
    /// </summary>
    public class MultiKeyDictionary<T1, T2, Val>
    {
        private IDictionary<T1, MultiKeyDictionary<T2, Val>> realDictionary = new Dictionary<T1, MultiKeyDictionary<T2, Val>>();

        /// <summary>
        /// Returns false with default(Val) whether the first key or the second key is missing.
        /// </summary>
        public bool TryGetValue(T1 key, T2 key2, out Val value)
        {
            MultiKeyDictionary<T2, Val> firstValue = null;
            value = default(Val);

            if (!realDictionary.TryGetValue(key, out firstValue))
            {
                return false;
            }
            if (firstValue.TryGetValue(key2, out value))
            {
                return true;
            }
            return false;
        }

        public Val this[T1 key, T2 key2]
        {
            get
            {
                Val val = default(Val);
                TryGetValue(key, key2, out val);
                return val;
            }
            // Example: on an empty map, d["a", 1] = x creates the inner map for "a" and stores 1 →
            // x. A later d["a", 2] = y reuses that inner map.
            set
            {
                MultiKeyDictionary<T2, Val> firstValue = null;
                if (!realDictionary.TryGetValue(key, out firstValue))
                {
                    firstValue = new MultiKeyDictionary<T2, Val>();
                    realDictionary[key] = firstValue;
                }
                firstValue[key2] = value;
            }
        }

        /// <summary>
        /// Drops every entry stored under this first key at once.
        /// </summary>
        public void Remove(T1 key)
        {
            realDictionary.Remove(key);
        }

        /// <summary>
        /// A missing first key makes this a no-op. Removing the last second key leaves an empty
        /// inner map under the first key.
        /// </summary>
        public void Remove(T1 key, T2 key2)
        {

            MultiKeyDictionary<T2, Val> firstValue = null;
            if (realDictionary.TryGetValue(key, out firstValue))
            {
                firstValue.Remove(key2);
            }
        }
    }

    /// <summary>
    /// Three-key form: keys two and three are handed on as a pair to the two-key dictionary stored
    /// under the first key.
    /// </summary>
    public class MultiKeyDictionary<T1, T2, T3, Val>
    {
        private IDictionary<T1, MultiKeyDictionary<T2, T3, Val>> realDictionary = new Dictionary<T1, MultiKeyDictionary<T2, T3, Val>>();

        public bool TryGetValue(T1 key, T2 key2, T3 key3, out Val value)
        {
            MultiKeyDictionary<T2, T3, Val> firstValue = null;
            value = default(Val);
            if (!realDictionary.TryGetValue(key, out firstValue))
            {
                return false;
            }
            if (firstValue.TryGetValue(key2, key3, out value))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// The setter builds only the first level itself; the two-key setter below creates the next
        /// level.
        /// </summary>
        public Val this[T1 key, T2 key2, T3 key3]
        {
            get
            {
                Val val = default(Val);
                TryGetValue(key, key2, key3, out val);
                return val;
            }
            set
            {
                MultiKeyDictionary<T2, T3, Val> firstValue = null;
                if (!realDictionary.TryGetValue(key, out firstValue))
                {
                    firstValue = new MultiKeyDictionary<T2, T3, Val>();
                    realDictionary[key] = firstValue;
                }
                firstValue[key2, key3] = value;
            }
        }

        public void Remove(T1 key)
        {
            realDictionary.Remove(key);
        }

        /// <summary>
        /// Removes the whole subtree under the pair (key, key2), including all third keys beneath
        /// it.
        /// </summary>
        public void Remove(T1 key, T2 key2)
        {

            MultiKeyDictionary<T2, T3, Val> firstValue = null;
            if (realDictionary.TryGetValue(key, out firstValue))
            {
                firstValue.Remove(key2);
            }
        }

        public void Remove(T1 key, T2 key2, T3 key3)
        {

            MultiKeyDictionary<T2, T3, Val> firstValue = null;
            if (realDictionary.TryGetValue(key, out firstValue))
            {
                firstValue.Remove(key2, key3);
            }
        }
    }
    /// <summary>
    /// Four-key form, built the same way: keys two to four go to the three-key dictionary under the
    /// first key.
    /// </summary>
    public class MultiKeyDictionary<T1, T2, T3, T4, Val>
    {
        private IDictionary<T1, MultiKeyDictionary<T2, T3, T4, Val>> realDictionary = new Dictionary<T1, MultiKeyDictionary<T2, T3, T4, Val>>();

        public bool TryGetValue(T1 key, T2 key2, T3 key3, T4 key4, out Val value)
        {
            MultiKeyDictionary<T2, T3, T4, Val> firstValue = null;
            value = default(Val);
            if (!realDictionary.TryGetValue(key, out firstValue))
            {
                return false;
            }
            if (firstValue.TryGetValue(key2, key3, key4, out value))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Reading a missing path returns default(Val) without creating any inner levels, because
        /// only the setter adds them.
        /// </summary>
        public Val this[T1 key, T2 key2, T3 key3, T4 key4]
        {
            get
            {
                Val val = default(Val);
                TryGetValue(key, key2, key3, key4, out val);
                return val;
            }
            set
            {
                MultiKeyDictionary<T2, T3, T4, Val> firstValue = null;
                if (!realDictionary.TryGetValue(key, out firstValue))
                {
                    firstValue = new MultiKeyDictionary<T2, T3, T4, Val>();
                    realDictionary[key] = firstValue;
                }
                firstValue[key2, key3, key4] = value;
            }
        }

        public void Remove(T1 key)
        {
            realDictionary.Remove(key);
        }

        /// <summary>
        /// Each Remove overload removes the subtree named by the keys it is given, and does nothing
        /// at the first level that is missing.
        /// </summary>
        public void Remove(T1 key, T2 key2)
        {

            MultiKeyDictionary<T2, T3, T4, Val> firstValue = null;
            if (realDictionary.TryGetValue(key, out firstValue))
            {
                firstValue.Remove(key2);
            }
        }

        public void Remove(T1 key, T2 key2, T3 key3)
        {

            MultiKeyDictionary<T2, T3, T4, Val> firstValue = null;
            if (realDictionary.TryGetValue(key, out firstValue))
            {
                firstValue.Remove(key2, key3);
            }
        }

        public void Remove(T1 key, T2 key2, T3 key3, T4 key4)
        {

            MultiKeyDictionary<T2, T3, T4, Val> firstValue = null;
            if (realDictionary.TryGetValue(key, out firstValue))
            {
                firstValue.Remove(key2, key3, key4);
            }
        }
    }

    /// <summary>
    /// Five-key form: the first key selects a four-key dictionary, which handles the remaining four
    /// keys.
    /// </summary>
    public class MultiKeyDictionary<T1, T2, T3, T4, T5, Val>
    {
        private IDictionary<T1, MultiKeyDictionary<T2, T3, T4, T5, Val>> realDictionary = new Dictionary<T1, MultiKeyDictionary<T2, T3, T4, T5, Val>>();

        public bool TryGetValue(T1 key, T2 key2, T3 key3, T4 key4, T5 key5, out Val value)
        {
            MultiKeyDictionary<T2, T3, T4, T5, Val> firstValue = null;
            value = default(Val);
            if (!realDictionary.TryGetValue(key, out firstValue))
            {
                return false;
            }
            if (firstValue.TryGetValue(key2, key3, key4, key5, out value))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Setting d[a, b, c, d, e] on an empty map creates four nested levels below this one
        /// before the value is stored.
        /// </summary>
        public Val this[T1 key, T2 key2, T3 key3, T4 key4, T5 key5]
        {
            get
            {
                Val val = default(Val);
                TryGetValue(key, key2, key3, key4, key5, out val);
                return val;
            }
            set
            {
                MultiKeyDictionary<T2, T3, T4, T5, Val> firstValue = null;
                if (!realDictionary.TryGetValue(key, out firstValue))
                {
                    firstValue = new MultiKeyDictionary<T2, T3, T4, T5, Val>();
                    realDictionary[key] = firstValue;
                }
                firstValue[key2, key3, key4, key5] = value;
            }
        }

        public void Remove(T1 key)
        {
            realDictionary.Remove(key);
        }

        public void Remove(T1 key, T2 key2)
        {

            MultiKeyDictionary<T2, T3, T4, T5, Val> firstValue = null;
            if (realDictionary.TryGetValue(key, out firstValue))
            {
                firstValue.Remove(key2);
            }
        }

        public void Remove(T1 key, T2 key2, T3 key3)
        {

            MultiKeyDictionary<T2, T3, T4, T5, Val> firstValue = null;
            if (realDictionary.TryGetValue(key, out firstValue))
            {
                firstValue.Remove(key2, key3);
            }
        }

        public void Remove(T1 key, T2 key2, T3 key3, T4 key4)
        {

            MultiKeyDictionary<T2, T3, T4, T5, Val> firstValue = null;
            if (realDictionary.TryGetValue(key, out firstValue))
            {
                firstValue.Remove(key2, key3, key4);
            }
        }

        /// <summary>
        /// The full five-key removal travels down the chain to the single-key level, where only the
        /// final entry is removed.
        /// </summary>
        public void Remove(T1 key, T2 key2, T3 key3, T4 key4, T5 key5)
        {

            MultiKeyDictionary<T2, T3, T4, T5, Val> firstValue = null;
            if (realDictionary.TryGetValue(key, out firstValue))
            {
                firstValue.Remove(key2, key3, key4, key5);
            }
        }
    }
}
