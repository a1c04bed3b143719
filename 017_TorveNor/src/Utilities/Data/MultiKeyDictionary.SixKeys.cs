/*
 * Stores values under a six-part key by keeping, for each first key, a nested MultiKeyDictionary
 * over the remaining five keys. Every lookup, write and removal resolves the first key here and
 * hands the other keys to that nested level. Nested levels are created on the first write through
 * the indexer. The removal overloads that take two or more keys leave the first-level entry in
 * place, even when the nested level ends up empty.
 */
using System.Collections.Generic;

namespace TorveNor.Utilities.Data
{
    public class MultiKeyDictionary<T1, T2, T3, T4, T5, T6, Val>
    {
        /// <summary>
        /// Top level of the nesting: maps the first key to the five-key dictionary that holds every
        /// value sharing that first key.
        /// </summary>
        private IDictionary<T1, MultiKeyDictionary<T2, T3, T4, T5, T6, Val>> realDictionary = new Dictionary<T1, MultiKeyDictionary<T2, T3, T4, T5, T6, Val>>();

        /// <summary>
        /// Returns false at once when the first key has no nested level; otherwise the result and
        /// the value both come from the nested five-key lookup.
        /// </summary>
        public bool TryGetValue(T1 key, T2 key2, T3 key3, T4 key4, T5 key5, T6 key6, out Val value)
        {
            MultiKeyDictionary<T2, T3, T4, T5, T6, Val> dictionary = null;
            // Assigned before the early return because an out parameter must be set on every path;
            // a miss at the first level therefore yields default(Val).
            value = default(Val);
            if (!realDictionary.TryGetValue(key, out dictionary))
            {
                return false;
            }


            if (dictionary.TryGetValue(key2, key3, key4, key5, key6, out value))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Reading a missing key does not throw, and a stored default(Val) cannot be told apart
        /// from an absent entry; use TryGetValue to tell them apart.
        /// </summary>
        public Val this[T1 key, T2 key2, T3 key3, T4 key4, T5 key5, T6 key6]
        {
            get
            {
                Val output;
                output = default(Val);
                // The bool result is ignored on purpose, so a miss is reported only through
                // whatever value the lookup left in output.
                this.TryGetValue(key, key2, key3, key4, key5, key6, out output);
                return output;
            }
            set
            {
                MultiKeyDictionary<T2, T3, T4, T5, T6, Val> dictionary = null; ;
                // Creates and registers the nested level before delegating, so the first write for
                // a new first key still lands, e.g. this[1,2,3,4,5,6] = v on an empty instance
                // adds the entry for 1 and then stores v below it.
                if (!realDictionary.TryGetValue(key, out dictionary))
                {
                    dictionary = new MultiKeyDictionary<T2, T3, T4, T5, T6, Val>();
                    realDictionary[key] = dictionary;
                }

                dictionary[key2, key3, key4, key5, key6] = value;
            }
        }

        /// <summary>
        /// Drops the whole branch for this first key, including every value beneath it, in a single
        /// call.
        /// </summary>
        public void Remove(T1 key)
        {
            realDictionary.Remove(key);
        }

        /// <summary>
        /// Removes nothing when the first key is unknown; otherwise the nested level removes every
        /// entry whose second key matches.
        /// </summary>
        public void Remove(T1 key, T2 key2)
        {
            MultiKeyDictionary<T2, T3, T4, T5, T6, Val> dictionary = null;
            if (realDictionary.TryGetValue(key, out dictionary))
            {
               dictionary.Remove(key2);
            }
        }
        public void Remove(T1 key, T2 key2, T3 key3)
        {
            MultiKeyDictionary<T2, T3, T4, T5, T6, Val> dictionary = null;
            if (realDictionary.TryGetValue(key, out dictionary))
            {
                dictionary.Remove(key2, key3);
            }
        }
        public void Remove(T1 key, T2 key2, T3 key3, T4 key4) 
        {
            MultiKeyDictionary<T2, T3, T4, T5, T6, Val> dictionary = null;
            if (realDictionary.TryGetValue(key, out dictionary))
            {
                dictionary.Remove(key2, key3, key4);
            }
        }
        public void Remove(T1 key, T2 key2, T3 key3, T4 key4, T5 key5)
        {
            MultiKeyDictionary<T2, T3, T4, T5, T6, Val> dictionary = null;
            if (realDictionary.TryGetValue(key, out dictionary))
            {
                dictionary.Remove(key2, key3, key4, key5);
            }
        }
        public void Remove(T1 key, T2 key2, T3 key3, T4 key4, T5 key5, T6 key6)
        {
            MultiKeyDictionary<T2, T3, T4, T5, T6, Val> dictionary = null;
            if (realDictionary.TryGetValue(key, out dictionary))
            {
                dictionary.Remove(key2, key3, key4, key5, key6);
            }
        }
    }
}
