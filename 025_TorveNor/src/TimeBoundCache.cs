/*
 * Keeps values in a concurrent dictionary keyed by string, each wrapped with a last-touched time,
 * and drops entries older than the keep span during a cleanup pass. No timer runs. The indexer
 * setter, the per-thread first indexer read, CacheCount, GetAll, GetAllRaw and ListIds each
 * compare now with the last clean time plus the clean interval, and call Clean once that has
 * passed. Clean lets the OnItemRemoved handler keep an item alive. Otherwise it removes the item
 * through Remove, which disposes the value when DisposeExpiredItems is set, and then raises
 * OnCleanItemFromCache. The string-keyed interface members cast ids to the key type, which the
 * constructor requires to be string.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Data.Caching.Interface;

namespace TorveNor
{
	/// <summary>
	/// In-memory cache whose items are removed once they have not been touched for a given time span.
	/// </summary>
	public class TimeBoundCache<T, T2> : ICache<T2>, ICacheCore
	{
		private TimeSpan _cleanCacheTime;
		private TimeSpan _keepObjectsTimespan;
		private readonly TimeBoundCacheType _cacheType;
		private DateTime _lastCleanTime;
		private ConcurrentDictionary<T, StorageType<T2>> internalStructure;
		private string cacheName;

		/// <summary>
		/// Per-thread flag that is set after a thread's first indexer read; later reads on that
		/// same thread never start a cleanup and leave it to the setter and the other checking
		/// members.
		/// </summary>
		[ThreadStatic]
		private static bool checkedOnThreadAlready = false;

		public TimeBoundCache(TimeSpan cleanCacheTime, TimeSpan keepObjectsTimespan) : this(cleanCacheTime, keepObjectsTimespan, TimeBoundCacheType.LastTouch)
		{
		}

		public TimeBoundCache(TimeSpan cleanCacheTime, TimeSpan keepObjectsTimespan, string cacheName) : this(cleanCacheTime, keepObjectsTimespan)
		{
			this.cacheName = cacheName;
		}

		public TimeBoundCache(TimeSpan cleanCacheTime, TimeSpan keepObjectsTimespan, TimeBoundCacheType cacheType)
		{
			// This guard is what lets the (T)(object)id casts in the ICache and ICacheCore members
			// succeed; any other key type throws here.
			if (typeof(T) != typeof(string))
				throw new InvalidOperationException("You should only use 'string' as a key type for time bound cache.");
			_cleanCacheTime = cleanCacheTime;
			_keepObjectsTimespan = keepObjectsTimespan;
			_cacheType = cacheType;
			internalStructure = new ConcurrentDictionary<T, StorageType<T2>>();
		}

		public bool DisposeExpiredItems { get; set; }

		public T2 this[T key]
		{
			get
			{
				// _lastCleanTime starts at DateTime.MinValue, so the first check on a new cache
				// always passes.
				if (!checkedOnThreadAlready && DateTime.UtcNow.Ticks > _lastCleanTime.Add(_cleanCacheTime).Ticks)
				{
					_lastCleanTime = DateTime.UtcNow;
					Clean();
				}
				checkedOnThreadAlready = true;

				StorageType<T2> item = null;
				if (internalStructure.TryGetValue(key, out item))
				{
					// Only LastTouch mode refreshes the time on a read; in any other mode reads
					// leave it unchanged, so only writes extend an item's life.
					if (_cacheType == TimeBoundCacheType.LastTouch)
						item.LastTouched = DateTime.UtcNow;
					return item.Value;
				}
				return default(T2);
			}
			set
			{
				StorageType<T2> item = null;
				if (!internalStructure.TryGetValue(key, out item))
				{
					item = new StorageType<T2>();
					item.LastTouched = DateTime.UtcNow;
					item.Value = value;
					internalStructure[key] = item;
				}
				else
				{
					item.Value = value;
					item.LastTouched = DateTime.UtcNow;
				}

				if (DateTime.UtcNow.Ticks > _lastCleanTime.Add(_cleanCacheTime).Ticks)
				{
					_lastCleanTime = DateTime.UtcNow;
					Clean();
				}
			}
		}

		public Type GetCacheType()
		{
			return typeof(T2);
		}

		public void Remove(T key)
		{
			StorageType<T2> item = null;
			if (internalStructure.TryGetValue(key, out item))
			{
				// The value is captured before TryRemove so it can still be disposed after the
				// entry is gone.
				T2 value = item.Value;
				internalStructure.TryRemove(key, out item);
				if (value is IDisposable && DisposeExpiredItems)
				{
					((IDisposable)value).Dispose();
				}
			}
		}

		public KeyValuePair<T, T2>[] ToArray()
		{
			Dictionary<T, T2> result = new Dictionary<T, T2>();
			// Takes a snapshot of the concurrent dictionary, then copies the keys and unwrapped
			// values into a plain dictionary.
			foreach (KeyValuePair<T, StorageType<T2>> pair in internalStructure.ToArray())
			{
				result[pair.Key] = pair.Value.Value;
			}
			return result.ToArray();
		}

		public bool TryAdd(T key, T2 value)
		{
			// Unlike the indexer setter, this neither replaces an existing entry nor triggers a
			// cleanup; it returns false when the key is already present.
			return internalStructure.TryAdd(key, new StorageType<T2>() { Value = value, LastTouched = DateTime.UtcNow });
		}

		public T[] AllKeys
		{
			get
			{
				List<T> keys = new List<T>();
				foreach (T key in internalStructure.Keys)
				{
					keys.Add(key);
				}
				return keys.ToArray();
			}
		}

		public T2[] AllValues
		{
			get
			{
				List<T2> values = new List<T2>();
				foreach (StorageType<T2> item in internalStructure.Values)
				{
					values.Add(item.Value);
				}
				return values.ToArray();
			}
		}

		/// <summary>
		/// Changes both time spans; they apply to items already cached as well as to later ones.
		/// </summary>
		public void UpdateTimeouts(TimeSpan cleanCacheTime, TimeSpan keepObjectsTimespan)
		{
			_cleanCacheTime = cleanCacheTime;
			_keepObjectsTimespan = keepObjectsTimespan;
		}

		public void Clean()
		{
			try
			{
				_lastCleanTime = DateTime.UtcNow;
				// Items last touched before this instant expire; with a 10-minute keep span, an
				// item touched 11 minutes ago is removed and one touched 9 minutes ago stays.
				DateTime expireBefore = DateTime.UtcNow.Subtract(_keepObjectsTimespan);
				// Copies the keys first so that entries can be removed while the loop runs.
				List<T> keys = new List<T>(internalStructure.Keys);
				foreach (T key in keys)
				{
					StorageType<T2> item = internalStructure[key];
					if (item != null && expireBefore > item.LastTouched)
					{
						try
						{
							if (OnItemRemoved != null)
							{
								// the handler may veto the removal, in which case the item is kept alive
								if (!OnItemRemoved(key, item.Value))
								{
									// A kept item gets a fresh time, so it is not offered for
									// removal again until another full keep span passes.
									item.LastTouched = DateTime.UtcNow;
									continue;
								}
							}
							// When DisposeExpiredItems is set, Remove disposes the value before
							// OnCleanItemFromCache receives it.
							Remove(key);
							if (OnCleanItemFromCache != null)
							{
								OnCleanItemFromCache(key, item.Value);
							}
						}
						catch
						{
						}
					}
				}
			}
			catch (Exception)
			{
			}
		}

		public int Size
		{
			// Raw count; unlike CacheCount it never cleans first, so it can include expired items.
			get { return internalStructure.Count; }
		}

		/// <summary>
		/// Number of items held, after removing the expired ones when a cleanup is due.
		/// </summary>
		public int CacheCount
		{
			get
			{
				if (DateTime.UtcNow.Ticks > _lastCleanTime.Add(_cleanCacheTime).Ticks)
				{
					Clean();
				}
				return internalStructure.Count;
			}
		}

		/// <summary>
		/// True when the key is held; unlike a read, this does not extend the item's life.
		/// </summary>
		public bool Exists(T key)
		{
			return internalStructure.ContainsKey(key);
		}

		public bool TryGetValue(T key, out T2 value)
		{
			StorageType<T2> item = null;
			if (internalStructure.TryGetValue(key, out item))
			{
				// Refreshes the time whatever the cache type, unlike the indexer read, which does
				// so only in LastTouch mode.
				item.LastTouched = DateTime.UtcNow;
				value = item.Value;
				return true;
			}
			value = default(T2);
			return false;
		}

		T2 ICache<T2>.Get(string id)
		{
			return this[(T)(object)id];
		}

		string ICache<T2>.Put(string id, T2 val)
		{
			return Put(id, val, true);
		}

		public string Put(string id, T2 val, bool notifyPeerOnInitialAdd)
		{
			// Stores through the indexer setter, so it refreshes the time and may trigger a
			// cleanup; the id given is returned.
			this[(T)(object)id] = val;
			return id;
		}

		string ICache<T2>.Put(T2 val)
		{
			// A new GUID string becomes the id and is returned to the caller.
			return ((ICache<T2>)this).Put(Guid.NewGuid().ToString(), val);
		}

		T2[] ICache<T2>.GetAll()
		{
			if (DateTime.UtcNow.Ticks > _lastCleanTime.Add(_cleanCacheTime).Ticks)
			{
				Clean();
			}
			return internalStructure.Values.Select(s => s.Value).ToArray();
		}

		public T2[] GetAllRaw()
		{
			if (DateTime.UtcNow.Ticks > _lastCleanTime.Add(_cleanCacheTime).Ticks)
			{
				Clean();
			}
			return internalStructure.Values.Select(s => s.Value).ToArray();
		}

		string[] ICacheCore.ListIds()
		{
			if (DateTime.UtcNow.Ticks > _lastCleanTime.Add(_cleanCacheTime).Ticks)
			{
				Clean();
			}
			return internalStructure.Keys.Cast<string>().ToArray();
		}

		long ICacheCore.GetCount()
		{
			return internalStructure.Count;
		}

		void ICacheCore.Remove(string id)
		{
			Remove((T)(object)id);
		}

		void ICacheCore.RemoveAll()
		{
			// Clears all entries without disposing values or raising either removal event.
			internalStructure.Clear();
		}

		public void RemoveCacheItem(string id, string source)
		{
			Remove((T)(object)id);
		}

		public void UpdateCacheItem(string id, string source, byte[] contents)
		{
			// Only drops the entry for the id, so a later read returns default until the value is
			// set again.
			RemoveCacheItem(id, source);
		}

		public void ClearCacheItem()
		{
			internalStructure.Clear();
		}

		public void RemoveAll()
		{
			ClearCacheItem();
		}

		public event ItemRemovedFromCache OnCleanItemFromCache;
		public event ItemShouldBeRemoved OnItemRemoved;

		public string CacheFillFlow { get; set; }

		public ICacheFillProcessor CacheFillProcessor { get; set; }

		public string CacheName
		{
			get { return cacheName; }
			set { cacheName = value; }
		}
	}

	internal class StorageType<T>
	{
		/// <summary>
		/// Mutable fields on a reference type let an item fetched from the dictionary have its time
		/// changed in place, without writing it back.
		/// </summary>
		public DateTime LastTouched;
		public T Value;
	}
}
