/*
 * Wraps a ConcurrentDictionary keyed by string. A cache created with a name registers with
 * CacheDictionary. Its local changes are sent as PeerCacheData records to NotifyClusterHelper
 * through InternalUpdatePeerCache. Changes arriving from other servers come in through
 * RemoveCacheItem, UpdateCacheItem and ClearCacheItem, which touch only the local dictionary.
 * Caches without a name send nothing to peers but still raise OnItemRemoved. Which operations
 * notify differs: some always do, some only when UpdatePeersOnAdd is set.
 */
using TorveNor.ServiceLayer.Services.PeerCache;

using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace TorveNor.Utilities.Data
{
    /// <summary>
    /// A concurrent dictionary that will update the peer cache
    /// with any updates that happen locally.
    /// </summary>

    public class UpdatableCache<TValue> : IUpdatableCache
    {
        /// <summary>
        /// Raised from InternalUpdatePeerCache for every reported change, including adds and
        /// updates, not only removals.
        /// </summary>
        public event ItemRemovedFromCache OnItemRemoved;
        public event CacheCleared OnCacheCleared;

        private ConcurrentDictionary<string, TValue> dictionary;
        protected readonly string dictionaryName;

        public UpdatableCache()
        {
            this.dictionary = new ConcurrentDictionary<string, TValue>();
        }

        /// <summary>
        /// Only this constructor sets dictionaryName and registers the cache for peer updates.
        /// </summary>
        public UpdatableCache(string name)
        {
            this.dictionary = new ConcurrentDictionary<string, TValue>();
            this.dictionaryName = name;
            //we want to register this item with the system for peer cache updates
            CacheDictionary.AddCacheToPeerCacheList(name, this);
        }

        public UpdatableCache(IEnumerable<KeyValuePair<string, TValue>> collection) : this(collection, (IEqualityComparer<string>)EqualityComparer<string>.Default)
        {

        }

        /// <summary>
        /// No name is set here, so InternalUpdatePeerCache sends nothing to peers for this cache.
        /// </summary>
        public UpdatableCache(IEnumerable<KeyValuePair<string, TValue>> collection, IEqualityComparer<string> comparer)
        {
            this.dictionary = new ConcurrentDictionary<string, TValue>(collection, comparer);
        }

        /// <summary>
        /// Defaults to false. While false, Add, TryAdd and the setter's new-key path do not notify.
        /// </summary>
        public bool UpdatePeersOnAdd
        {
            get;set;
        }

        public IEnumerator<KeyValuePair<string, TValue>> GetEnumerator()
        {
            return ((IEnumerable<KeyValuePair<string, TValue>>)this.dictionary).GetEnumerator();
        }

        /// <summary>
        /// Notifies even when the key already existed. With UpdatePeersOnAdd true, one call reaches
        /// InternalUpdatePeerCache three times: once from TryAdd, once from Add(key, value) and
        /// once here. With it false, only the call here runs.
        /// </summary>
        public bool Add(KeyValuePair<string, TValue> item)
        {
            bool ret = this.Add(item.Key, item.Value);
            this.InternalUpdatePeerCache(item.Key, item.Value, false);
            return ret;
        }

        public bool Add(string key, TValue value)
        {
            bool ret = this.TryAdd(key, value);
            if(UpdatePeersOnAdd)
                this.InternalUpdatePeerCache(key, value, false);
            return ret;
        }

        public bool TryAdd(string key, TValue value)
        {
            bool ret = this.dictionary.TryAdd(key, value);
            if (UpdatePeersOnAdd)
                this.InternalUpdatePeerCache(key, value, false);
            return ret;
        }

        /// <summary>
        /// Clears locally and raises OnCacheCleared. A named cache then also passes its name to the
        /// cluster clearing list. ClearCacheItem does the same locally but skips that last step.
        /// </summary>
        public void Clear()
        {
            dictionary.Clear();
            if(OnCacheCleared != null)
            {
                this.OnCacheCleared();
            }
            if(!String.IsNullOrEmpty(dictionaryName))
                CacheDictionary.AddToClusterCacheClearingList(this.dictionaryName);
        }

        /// <summary>
        /// Null or empty keys return false here. ConcurrentDictionary itself would throw on a null
        /// key.
        /// </summary>
        public bool ContainsKey(string key)
        {
            if(String.IsNullOrEmpty(key))
            {
                return false;
            }
            return this.dictionary.ContainsKey(key);
        }

        public bool Contains(KeyValuePair<string, TValue> item)
        {
            return this.dictionary.Contains(item);
        }

        /// <summary>
        /// Will not attempt to fetch from other servers
        /// </summary>
        public virtual bool TryGetValue(string key, out TValue value)
        {
            bool ret = false;
            if(!string.IsNullOrEmpty(key))
            {
                ret = this.dictionary.TryGetValue(key, out value);
            }
            else
            {
                value = default(TValue);
            }
            
            return ret;
        }

        /// <summary>
        /// Notifies with the value passed in, even when an existing value was kept and returned.
        /// </summary>
        public virtual TValue GetOrAdd(string key, TValue value)
        {
            TValue val = dictionary.GetOrAdd(key, value);
            this.InternalUpdatePeerCache(key, value, false);
            return val;
        }

        /// <summary>
        /// Notifies with newValue whether or not the comparison matched and the update happened.
        /// </summary>
        public bool TryUpdate(string key, TValue newValue, TValue comparisonValue)
        {
            bool ret = this.dictionary.TryUpdate(key, newValue, comparisonValue);
            this.InternalUpdatePeerCache(key, newValue, false);
            return ret;
        }

        /// <summary>
        /// The removal notice is sent before the removal. The entry is then removed by key alone,
        /// whatever its value.
        /// </summary>
        public bool Remove(KeyValuePair<string, TValue> item)
        {
            this.InternalUpdatePeerCache(item.Key, item.Value, true);
            TValue val;
            return this.dictionary.TryRemove(item.Key, out val);
        }

        /// <summary>
        /// Sends a notice only when an entry was actually removed and it does not opt out through
        /// IConditionalShareCacheValue. The notice carries a null value with assumeRemove true.
        /// </summary>
        public bool Remove(string key)
        {
            TValue obj;
            bool ret = this.dictionary.TryRemove(key, out obj);
            //if the object that was just removed CAN have the conditional value.. ask it
            if (obj != null && obj is IConditionalShareCacheValue && (obj as IConditionalShareCacheValue).ShouldUpdatePeerCache() == false)
            {
                return ret;
            }


            //if the object is not null or ret (its not a remove of a dead space object.. then update the peers)
            if(obj != null)
            {
                this.InternalUpdatePeerCache(key, null, true);
            }
            return ret;
        }

        /// <summary>
        /// Removes locally without any peer notice or OnItemRemoved event. SharedContentCache uses
        /// it after handing an item's contents to another server.
        /// </summary>
        internal bool RemoveInternal(string key)
        {
            TValue val;
            return this.dictionary.TryRemove(key, out val);
        }

        /// <summary>
        /// Always notifies with assumeRemove true, even when the key was absent and value is
        /// default.
        /// </summary>
        public bool TryRemove(string key, out TValue value)
        {
            bool ret = this.dictionary.TryRemove(key, out value);
            this.InternalUpdatePeerCache(key, value, true);
            return ret;
        }

        public KeyValuePair<string, TValue>[] ToArray()
        {
            return this.dictionary.ToArray();
        }

        public int Count
        {
            get
            {
                return this.dictionary.Count;
            }
        }

        public bool IsEmpty
        {
            get
            {
                return this.dictionary.IsEmpty;
            }
        }

        /// <summary>
        /// Returns default on a miss. A null key makes ConcurrentDictionary throw.
        /// </summary>
        public virtual TValue this[string key]
        {
            get
            {
                TValue val;
                this.dictionary.TryGetValue(key, out val);
                return val;
            }
            set
            {
                // A new key is reported only when UpdatePeersOnAdd is set. Replacing an existing
                // key is always reported.
                if(this.dictionary.TryAdd(key, value))
                {
                    if (UpdatePeersOnAdd)
                        this.InternalUpdatePeerCache(key, value, false);
                }
                else
                {
                    dictionary[key] = value;
                    this.InternalUpdatePeerCache(key, value, false);
                }
            }
        }

        public ICollection<string> Keys
        {
            get
            {
                return dictionary.Keys;
            }
        }

        public ICollection<TValue> Values
        {
            get
            {
                return dictionary.Values;
            }
        }

        /// <summary>
        /// Local-only removal for changes coming from another server. source is not used and no
        /// notice is sent back.
        /// </summary>
        public virtual void RemoveCacheItem(string id, string source)
        {
            TValue val;
            this.dictionary.TryRemove(id, out val);            
        }

        /// <summary>
        /// The base version ignores contents and just drops the local entry, so the next read
        /// misses.
        /// </summary>
        public virtual void UpdateCacheItem(string id, string source, byte[] contents)
        {
            this.RemoveCacheItem(id, source);
        }

        public virtual void ClearCacheItem()
        {
            this.dictionary.Clear();
            if(OnCacheCleared != null)
            {
                this.OnCacheCleared();
            }
        }

        public int CacheCount
        {
            get { return this.dictionary.Count; }
        }

        public bool Exists(string id)
        {
            return this.dictionary.ContainsKey(id);
        }

        public virtual void Unregister()
        {
           CacheDictionary.RemoveFromCacheDictionary(dictionaryName); 
        }

        /// <summary>
        /// Only named caches hand a record to NotifyClusterHelper. A value that returns false from
        /// ShouldUpdatePeerCache stops the method early, and then OnItemRemoved is not raised. That
        /// check runs only for named caches, so an unnamed cache always raises the event.
        /// </summary>
        protected virtual void InternalUpdatePeerCache(string id, object value, bool assumeRemove = false)
        {
            if (!String.IsNullOrEmpty(dictionaryName))
            {
                if (value != null && value is IConditionalShareCacheValue && (value as IConditionalShareCacheValue).ShouldUpdatePeerCache() == false)
                {
                    return;
                }
                NotifyClusterHelper.AddChangeToList(new PeerCacheData()
                {
                    CacheId = id,
                    CacheName = dictionaryName,
                    Object = value,
                    AssumeRemove = assumeRemove
                }, false, false);
            }
            if(OnItemRemoved != null)
            {              
                this.OnItemRemoved(id, value);
            }
        }
    }
}
