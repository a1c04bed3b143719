/*
 * Wraps a string-keyed dictionary so that keys containing "." can reach into nested values. Reads
 * and TryGetValue try the exact key first and only then fall back to path-based lookup helpers.
 * Writes go into the value stored under the part before the first dot. Enumeration, Count, Keys,
 * Values and CopyTo reflect only the wrapped dictionary's top-level entries.
 */
using TorveNor.ServiceLayer;
using TorveNor.Utilities.Data;
using System;
using System.Collections.Generic;
using System.Linq;

namespace NorbeTix.UI.Core.FormDesignerModel
{
    public sealed class FormDataDictionary : IDictionary<string, object>
    {
        // the purpose is to be dictionary for Form Data, but it adds support for "." and stuff
        IDictionary<string, object> data = null;

        /// <summary>
        /// A null argument gets a fresh empty dictionary; otherwise the passed dictionary itself is
        /// kept, so changes made through either reference are seen by both.
        /// </summary>
        public FormDataDictionary(IDictionary<string, object> data)
        {
            this.data = data ?? new Dictionary<string, object>();
        }

        public object this[string key]
        {
            get
            {
                if( key == null )
                    throw new ArgumentNullException( "key" );

                // An exact key wins even when it contains a dot, so a flat "a.b" entry shadows any
                // nested lookup under "a".
                if( data.ContainsKey( key ) )
                    return data[key];

                return data.GetValue( key, true );
            }
            set
            {
                if( key == null )
                    throw new ArgumentNullException( "key" );

                // split at "."
                if( key.Contains( "." ) )
                {
                    // Example: "addr.city" gives firstKey "addr"; if "addr" exists, SetValue is
                    // called on its value with "city", otherwise the whole "addr.city" is stored
                    // as a flat entry.
                    string firstKey = key.Substring( 0, key.IndexOf( '.' ) );
                    if( !data.ContainsKey( firstKey ) )
                    {
                        // Stored flat because there is no base entry; the getter's exact-key check
                        // finds it again.
                        data[key] = value;
                    }
                    else
                    {
                        // use it has base.
                        data[firstKey].SetValue( key.Substring( firstKey.Length + 1 ), value );
                    }
                }
                else
                    data[key] = value;
            }
        }

        #region IDictionary<string,object> Members

        public void Add(string key, object value)
        {
            // Unlike Dictionary.Add, an existing key is overwritten rather than rejected, and a
            // dotted key may be written into a nested value.
            this[key] = value;
        }

        public bool ContainsKey(string key)
        {
            // A dotted path counts as contained when TryGetValue resolves it, even though Keys
            // does not list it.
            object value;
            if( !TryGetValue( key, out value ) )
                return false;
            return true;
        }

        public ICollection<string> Keys
        {
            get { return data.Keys; }
        }

        /// <summary>
        /// A dotted key stored flat is removed; otherwise it is cleared by setting null inside its
        /// base, and false is returned when the base is absent.
        /// </summary>
        public bool Remove(string key)
        {
            // A null key returns false here, while the indexer throws for it.
            if( key == null )
                return false;

            else if( key.Contains( "." ) )
            {
                if( data.Remove( key ) )
                    return true;
                if( !data.ContainsKey( key.Substring( 0, key.IndexOf( '.' ) ) ) )
                    return false;
                this[key] = null;
                return true;
            }
            else
                return data.Remove( key );
        }

        public bool TryGetValue(string key, out object value)
        {
            if( data.ContainsKey(key) )
            {
                value = data[key];
                return true;
            }
            else
                return DataUtilities.TryGetValue( data, key, out value );
        }

        public ICollection<object> Values
        {
            get { return data.Values; }
        }

        #endregion
        #region ICollection<KeyValuePair<string,object>> Members

        public void Add(KeyValuePair<string, object> item)
        {
            this.Add( item.Key, item.Value );
        }

        public void Clear()
        {
            data.Clear();
        }

        public bool Contains(KeyValuePair<string, object> item)
        {
            object value;
            if( !this.TryGetValue( item.Key, out value ) )
                return false;

            // object.Equals treats two nulls as equal, so a key resolving to null matches an item
            // whose value is null.
            return object.Equals( item.Value, value );
        }

        public void CopyTo(KeyValuePair<string, object>[] array, int arrayIndex)
        {
            data.CopyTo( array, arrayIndex );
        }

        public int Count
        {
            get { return data.Count; }
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        public bool Remove(KeyValuePair<string, object> item)
        {
            // The key is removed only when its current value equals the item's value.
            if( Contains( item ) )
                return Remove( item.Key );
            else
                return false;
        }

        #endregion
        #region IEnumerable<KeyValuePair<string,object>> Members

        public IEnumerator<KeyValuePair<string, object>> GetEnumerator()
        {
            return data.GetEnumerator();
        }

        #endregion
        #region IEnumerable Members

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        #endregion
    }
}
