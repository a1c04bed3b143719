/*
 * Maps keys to values held only through weak references, so the garbage collector can reclaim
 * cached values while their keys stay in the dictionary. Every dictionary access takes the shared
 * lock. Count and Keys first drop entries whose targets have been collected. Lookups report a
 * collected target as a miss but do not remove the entry.
 */
using System;
using System.Collections.Generic;
using System.Collections;

namespace TorveNor.Utilities.Data
{
	public class WeakCache<T, T1>
	{
		IDictionary<T, WeakReference> storage = new Dictionary<T, WeakReference>();

		// Lock to handle multithreaded scenario
		object lockObject = new object();

		/// <summary>
		/// Iterates over a copy of the keys because removing entries while enumerating the
		/// dictionary's own key collection would throw. The lock is reentrant, so calling this from
		/// inside Count or Keys is allowed.
		/// </summary>
		private void purgeWeaks()
		{
			lock (lockObject)
			{
				foreach (T key in new List<T>(storage.Keys))
				{
					WeakReference wr = null;
					if (storage.TryGetValue(key, out wr))
					{
						if (!wr.IsAlive || wr.Target == null)
							storage.Remove(key);
					}
				}
			}
		}

		public void Clear()
		{
			lock (lockObject)
				storage.Clear();
		}

		public int Count
		{
			get
			{
				lock (lockObject)
				{
					purgeWeaks();
					return storage.Count;
				}
			}
		}

		public bool IsReadOnly { get { return false; } }

		public bool ContainsKey(T key)
		{
			bool containsKey = false;
			lock (lockObject)
			{
				WeakReference wr = null;
				if (!storage.TryGetValue(key, out wr))
					return false;

				containsKey = wr.IsAlive && wr.Target != null;
			}

			return containsKey;
		}

		/// <summary>
		/// Assigns through the indexer, so an existing key is overwritten instead of throwing.
		/// </summary>
		public void Add(T key, T1 value)
		{
			lock (lockObject)
				storage[key] = new WeakReference(value);
		}

		public bool Remove(T key)
		{
			lock (lockObject)
				return storage.Remove(key);
		}

		public bool TryGetValue(T key, out T1 value)
		{
			WeakReference wr = null;
			value = default(T1);

			lock (lockObject)
			{
				if (!storage.TryGetValue(key, out wr))
					return false;
			}

			if (!wr.IsAlive || wr.Target == null)
				return false;

			value = (T1)wr.Target;
			return true;
		}

		public T1 this[T key]
		{
			get
			{
				WeakReference wr = null;
				lock (lockObject)
				{
					if (!storage.TryGetValue(key, out wr))
						return default(T1);
				}

				if (!wr.IsAlive || wr.Target == null)
					return default(T1);

				return (T1)wr.Target;
			}
			set
			{
				lock (lockObject)
					storage[key] = new WeakReference(value);
			}
		}

		public ICollection<T> Keys
		{
			get
			{
				lock (lockObject)
				{
					purgeWeaks();
					// Returns the dictionary's live key collection rather than a copy, so later
					// changes to the cache show up in it.
					return storage.Keys;
				}
			}
		}
	}
}
