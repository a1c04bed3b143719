/*
 * Extends ConcurrentDictionary with dictionary-style Add, Remove and Contains overloads that map
 * to TryAdd and TryRemove. Adding a key that already exists is silently ignored instead of
 * throwing.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace TorveNor.Utilities.Data
{
    public class SyncDictionary<TKey, TValue> : ConcurrentDictionary<TKey, TValue>
    {
        public void Add(KeyValuePair<TKey, TValue> item)
        {
            this.TryAdd(item.Key, item.Value);
        }

        /// <summary>
        /// Checks only the key. The value in item is ignored.
        /// </summary>
        public bool Contains(KeyValuePair<TKey, TValue> item)
        {
            return this.ContainsKey(item.Key);
        }

        public bool Remove(KeyValuePair<TKey, TValue> item)
        {
            TValue val;
            return this.TryRemove(item.Key, out val);
        }

        public bool IsReadOnly
        {
            get
            {
                return false;
            }
        }

        public void Add(TKey key, TValue value)
        {
            this.TryAdd(key, value);
        }

        public bool Remove(TKey key)
        {
            TValue val;
            return this.TryRemove(key, out val);
        }

        /// <summary>
        /// SyncRoot hands out this private object. Nothing in this class locks on it.
        /// </summary>
        private object lockObj = new object();
        public object SyncRoot
        {
            get
            {
                return this.lockObj;
            }
        }
    }
}
