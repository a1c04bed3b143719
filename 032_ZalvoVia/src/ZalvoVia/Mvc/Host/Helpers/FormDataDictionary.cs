/*
 * Wraps a string-keyed dictionary and adds dotted-path access to values nested inside its entries.
 * Lookups try the exact key first and then pass the key to DataUtilities to walk the path. Writes
 * to a dotted key go into the parent entry when that entry exists, and are otherwise stored flat
 * under the dotted key. Keys, Values, Count, CopyTo and enumeration see only the top-level
 * entries, so ContainsKey can be true for a path that Keys does not list.
 */
using TorveNor.Utilities.Data;
using System;
using System.Collections;
using System.Collections.Generic;

namespace ZalvoVia.Mvc.Host.Helpers
{
    public sealed class FormDataDictionary : IDictionary<string, object>
    {
        private IDictionary<string, object> data = null;
        public FormDataDictionary(IDictionary<string, object> data)
        {
            // A null source gives a new empty dictionary. Otherwise the given instance is held
            // directly, so writes through this wrapper change it.
            this.data = data ?? new Dictionary<string, object>();
        }

        #region IDictionary Implementation
        public object this[string key]
        {
            get
            {
                if (key == null) throw new ArgumentNullException("key");
                if (data.ContainsKey(key)) return data[key];
                return DataUtilities.GetValue(data, key, true);
            }

            set
            {
                if (key == null) throw new ArgumentNullException("key");

                // Example: setting "Customer.Name" while a Customer entry exists passes
                // data["Customer"] and "Name" to DataUtilities.SetValue. Without a Customer entry,
                // the value is stored under the literal key "Customer.Name". Only the first dot
                // splits the parent from the rest.
                if (key.Contains("."))
                {
                    string parentKey = key.Substring(0, key.IndexOf('.'));
                    if (!data.ContainsKey(parentKey))
                    {
                        this.data[key] = value;
                        return;
                    }
                    DataUtilities.SetValue(data[parentKey], key.Substring(parentKey.Length + 1), value);
                }
                else
                {
                    this.data[key] = value;
                }
            }
        }

        public void Add(string key, object value) { this[key] = value; }

        /// <summary>
        /// Goes through TryGetValue so dotted paths count as well as top-level keys.
        /// </summary>
        public bool ContainsKey(string key)
        {
            object unusedValue;
            return TryGetValue(key, out unusedValue);
        }

        public ICollection<string> Keys { get { return this.data.Keys; } }

        public bool Remove(string key)
        {
            if (key == null) return false;

            // Set all our child pairs to null also
            // This isn't great, but we don't want the dictionary entry to be a delete flag
            if (key.Contains("."))
            {
                // A dotted key stored flat is removed; otherwise it is cleared by setting it to null
                // inside the parent object, and false is returned when there is no parent.
                if (data.Remove(key)) return true;
                if (!data.ContainsKey(key.Substring(0, key.IndexOf('.')))) return false;
                this[key] = null;
                return true;
            }

            return data.Remove(key);
        }

        public bool TryGetValue(string key, out object value)
        {
            if (data.ContainsKey(key))
            {
                value = data[key];
                return true;
            }
            else return DataUtilities.TryGetValue(data, key, out value);
        }

        public ICollection<object> Values { get { return this.data.Values; } }
        #endregion

        #region IEnumerator Implementations

        public void Add(KeyValuePair<string, object> item)
        {
            this.Add(item.Key, item.Value);
        }

        public void Clear()
        {
            data.Clear();
        }

        /// <summary>
        /// Uses Object.Equals, so a stored null matches a null item value and boxed values compare
        /// by value.
        /// </summary>
        public bool Contains(KeyValuePair<string, object> item)
        {
            object val;
            if (!this.TryGetValue(item.Key, out val)) return false;

            return Object.Equals(item.Value, val);
        }

        public void CopyTo(KeyValuePair<string, object>[] array, int arrayIndex)
        {
            data.CopyTo(array, arrayIndex);
        }

        public int Count { get { return data.Count; } }

        public bool IsReadOnly { get { return false; } }

        /// <summary>
        /// Removes only when the key resolves and its value matches; a dotted key then follows the
        /// rules of Remove(string).
        /// </summary>
        public bool Remove(KeyValuePair<string, object> item)
        {
            if (this.Contains(item)) return this.Remove(item.Key);
            else return false;
        }

        public IEnumerator<KeyValuePair<string, object>> GetEnumerator()
        {
            return data.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }
        #endregion
    }
}
