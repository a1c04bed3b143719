/*
 * Adds dictionary-style Add, Remove, Contains, IsReadOnly and SyncRoot members on top of
 * ConcurrentDictionary, forwarding to its Try methods.
 */
using System.Collections.Generic;
using System.Collections.Concurrent;

namespace TorveNor.Utilities.Data
{
    public class SyncDictionary<TKey, TValue> : ConcurrentDictionary<TKey, TValue>
    {
        private object lockObj = new object();

        /// <summary>
        /// Uses TryAdd, so adding a key that is already present keeps the stored value and raises
        /// no error.
        /// </summary>
        public void Add(KeyValuePair<TKey, TValue> item)
        {
            this.TryAdd(item.Key, item.Value);
        }

        /// <summary>
        /// Looks only at the key; the pair's value is not compared.
        /// </summary>
        public bool Contains(KeyValuePair<TKey, TValue> item)
        {
            return this.ContainsKey(item.Key);
        }

        /// <summary>
        /// Removes the key whatever value is stored under it.
        /// </summary>
        public bool Remove(KeyValuePair<TKey, TValue> item)
        {
            TValue value = default(TValue);
            return this.TryRemove(item.Key, out value);
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        public void Add(TKey key, TValue value)
        {
            this.TryAdd(key, value);
        }

        public bool Remove(TKey key)
        {
            TValue value = default(TValue);
            return this.TryRemove(key, out value);
        }

        /// <summary>
        /// Returns the private object created with the instance, the same one on every call.
        /// </summary>
        public object SyncRoot
        {
            get { return lockObj; }
        }
    }
}
