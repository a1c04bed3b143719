/*
 * In-memory header for one stored record: key, order counters, dates, storage state and sizes,
 * plus the raw index bytes. It also holds a cached value that expires after the store's retention
 * span. GetTotalHeaderLength and GetTotalLength give the byte span of the record layout, and
 * IsValid maps the storage state for index validity checks.
 */
using TorveNor.ServiceLayer.Services.ContextData;
using System;
using System.Linq;

namespace CyroTec.Data.DataStore
{
	public class DataStoreItem<T> : IComparable
	{
		readonly DataStore<T> _store;

		public DataStoreItem(DataStore<T> store)
		{
			_store = store;
		}
		public int StorageVersion { get; set; }
		public string Key { get; set; }
		public long Index { get; set; }
		public long AddOrder { get; set; }
		public long ModifyOrder { get; set; }

		public int KeySize { get; set; }
		public int IndexesSize { get; set; }
		public int DataSize { get; set; }

		public byte[] IndexRawData { get; set; }

		StorageState _storageState;

		public StorageState StorageState { 
			get
			{
				return this._storageState;
			}
			set
			{
				this._storageState = value;
			}
		}
		public StorageState NextState { get; set; }

		public DateTime? NextStateTime { get; set; }

		public bool LocalWrite { get; set; }

		public DateTime AddDate { get; set; }
		public DateTime ModifyDate { get; set; }

		T _value;
		DateTime valueTime;

		public T Value
		{
			get
			{
				// Reading a non-null value pushes its expiry forward by the store's
				// objectRetentionTimespan, so values that keep being read are not dropped by
				// ClearOldValues.
				if (_value != null)
				{
					valueTime = DateTime.UtcNow.Add(_store.objectRetentionTimespan);
				}
				return _value;
			}
			set
			{
				_value = value;
				valueTime = DateTime.UtcNow.Add(_store.objectRetentionTimespan);
			}
		}

        /// <summary>
        /// Drops the cached value once its expiry has passed. All header fields stay.
        /// </summary>
        public void ClearOldValues()
        {
			if (_value != null && valueTime < DateTime.UtcNow)
			{
				_value = default(T);
			}
        }
		DataPair[] indexValues;
		/// <summary>
		/// Decodes IndexRawData on the first call and caches the result. Later changes to
		/// IndexRawData are not picked up.
		/// </summary>
		public DataPair[] GetIndexValues()
		{
			if (indexValues != null)
				return indexValues;

			indexValues = DataStoreKey.FromByteArray(_store.IndexDefinitions, IndexRawData);
			return indexValues;
		}

		public int CompareTo(object obj)
		{
			if (obj is DataStoreItem<T>)
			{
				return this.Index.CompareTo(((DataStoreItem<T>)obj).Index);
			}
			// Objects of any other type compare as equal.
			return 0;
		}
		/// <summary>
		/// The fixed fields total 56 bytes (four 1-byte, five 8-byte, three 4-byte). These are
		/// added to the leading and reserved block lengths and to the variable index and key sizes.
		/// </summary>
		public int GetTotalHeaderLength()
		{
			return
				DataStore<T>.LEADING_DATA.Length +
				1 + //version
				1 + // storage state
				1 + // Next State 
				1 + // how key
				8 + // index
				8 + // AddOrder
				8 + // ModifyOrder
				8 + // AddDate - ticks
				8 + // ModifyDate - ticks
				4 + //key size
				4 + //indexData size
				4 + //data size
				DataStore<T>.RESERVED_SPACE.Length +
				IndexesSize + KeySize;
		}
		public int GetTotalLength()
		{
			return GetTotalHeaderLength() + DataSize;
		}

		public IndexDictionaryValidity IsValid()
		{
			if (_storageState == StorageState.Current)
			{
				return IndexDictionaryValidity.Valid;
			}
			if (_storageState == StorageState.Deleted)
			{
				return IndexDictionaryValidity.Remove;
			}
			return IndexDictionaryValidity.Invalid;
		}
	}
}
