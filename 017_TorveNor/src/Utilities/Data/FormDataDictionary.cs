/*
 * Wraps a string-keyed dictionary so that a key containing dots can reach into the value stored
 * under the part before the first dot, through DataUtilities. Reads and TryGetValue use a
 * literally stored key first and fall back to DataUtilities. Writes and removals nest only when
 * the parent key exists; otherwise they act on the flat key. Keys, Values, Count, CopyTo and
 * enumeration expose only the top-level entries of the wrapped dictionary.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace TorveNor.Utilities.Data
{
    public sealed class FormDataDictionary : IDictionary<string, object>
    {
        private IDictionary<string, object> data;

        public FormDataDictionary() : this(null)
        {
        }

        public FormDataDictionary(IDictionary<string, object> data)
        {
            // A passed dictionary is used by reference, so changes made through this wrapper are
            // visible to its other holders.
            this.data = data ?? new Dictionary<string, object>();
        }

        public object this[string key]
        {
            get
            {
                if (key == null)
                {
                    throw new ArgumentNullException("key");
                }
                if (this.data.Keys.Contains(key))
                {
                    return this.data[key];
                }
                return DataUtilities.GetValue(this.data, key, true);
            }
            set
            {
                if (key == null)
                {
                    throw new ArgumentNullException("key");
                }
                if (key.Contains('.'))
                {
                    // Only the first dot splits the key: for "a.b.c" the parent is "a", and
                    // SetValue receives the value stored under "a" together with the path "b.c".
                    var parent = key.Substring(0, key.IndexOf('.'));
                    if (!this.data.Keys.Contains(parent))
                    {
                        // no parent to nest into, so store the key flat
                        this.data[key] = value;
                        return;
                    }
                    // recursively resolve
                    DataUtilities.SetValue(this.data[parent],
                        key.Substring(parent.Length + 1), value);
                    return;
                }
                this.data[key] = value;
            }
        }

        /// <summary>
        /// Goes through the indexer, so adding an existing key overwrites it instead of throwing.
        /// </summary>
        public void Add(string key, object value)
        {
            this[key] = value;
        }

        public bool ContainsKey(string key)
        {
            return DataUtilities.ContainsKey(this.data, key);
        }

        public ICollection<string> Keys => this.data.Keys;

        public bool Remove(string key)
        {
            if (key == null)
            {
                return false;
            }
            if (key.Contains('.'))
            {
                // A dotted key stored flat, as the setter does when no parent exists, is removed
                // directly first.
                if (this.data.Remove(key))
                {
                    return true;
                }
                var parent = key.Substring(0, key.IndexOf('.'));
                if (!this.data.Keys.Contains(parent))
                {
                    return false;
                }
                // nested values cannot be removed, only set to null
                this[key] = null;
                // Reports true once the parent exists, whether or not the nested value was present
                // before.
                return true;
            }
            return this.data.Remove(key);
        }

        public bool TryGetValue(string key, out object value)
        {
            if (this.data.ContainsKey(key))
            {
                value = this.data[key];
                return true;
            }
            return DataUtilities.TryGetValue(this.data, key, out value);
        }
        public ICollection<object> Values => data.Values;

        public void Add(KeyValuePair<string, object> item)
        {
            this.Add(item.Key, item.Value);
        }

        public void Clear()
        {
            this.data.Clear();
        }

        /// <summary>
        /// Uses TryGetValue, so a dotted key reachable through its parent counts; the values are
        /// compared with object.Equals.
        /// </summary>
        public bool Contains(KeyValuePair<string, object> item)
        {
            object test;
            if (!this.TryGetValue(item.Key, out test))
            {
                return false;
            }
            return object.Equals(item.Value, test);
        }

        public void CopyTo(KeyValuePair<string, object>[] array, int arrayIndex)
        {
            this.data.CopyTo(array, arrayIndex);
        }

        public int Count => this.data.Count;

        public bool IsReadOnly => false;

        /// <summary>
        /// The key is removed only when its current value equals the pair's value.
        /// </summary>
        public bool Remove(KeyValuePair<string, object> item)
        {
            return this.Contains(item) && this.Remove(item.Key);
        }

        public IEnumerator<KeyValuePair<string, object>> GetEnumerator()
        {
            return this.data.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }
    }
}
