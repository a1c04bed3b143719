/*
 * Keeps a flow mapping's string-keyed values as a list of key/value entries and exposes them as an
 * IDictionary. Every read goes through GetDataValues, which first refreshes values whose types
 * came from an unloaded assembly. Each entry's Value resolves AbstractDataReference instances,
 * while GetValueWithoutPreprocessing returns the raw object. Entries live in a DataList, which
 * wraps a base list and chains later additions, and DKEnum walks it. Lists handed in by callers
 * are wrapped and copied only before the first change, and stored entries are read by Read and
 * made live by ReadComplete.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;

namespace TorveNor.Design.Flow.Mapping
{ 

	/// <summary>
	/// Add keeps keys unique by overwriting an existing key's value in place rather than appending
	/// a second entry.
	/// </summary>
	[ReflectionSize]
	public abstract class KeyValueDictionary : IDictionary<string, object>, IWritable, IReadComplete, IReferenceAwareDictionary
	{
		/// <summary>
		/// Snapshot of DataCaches.UnloadedAssemblyCount from the last refresh; GetDataValues reruns
		/// the refresh only when the current count differs.
		/// </summary>
		private int generation;

		public KeyValueDictionary()
		{
			this.generation = DataCaches.UnloadedAssemblyCount;

			// The other constructors chain here and then replace data, so a null argument leaves
			// the dictionary empty.
			this.data = new DataList(DEFAULTS);
		}
		public KeyValueDictionary(IDictionary<string, object> values)
			: this()
		{
			if (values != null)
			{
				if (values is KeyValueDictionary)
				{
					// Raw values are copied so data references stay unresolved, and new entry
					// objects are built so the two dictionaries share none.
					data = new DataList((values as KeyValueDictionary).GetDataValues().Select<KeyValuePairDataStructure, KeyValuePairDataStructure>(kv => new KeyValuePairDataStructure{ Key = kv.Key, Value = kv.GetValueWithoutPreprocessing()}).ToArray());
				}
				else
				{
				data = new DataList(values.Keys.Select<string, KeyValuePairDataStructure>(kv => new KeyValuePairDataStructure { Key = kv, Value= values[kv]}).ToArray());
				}
			}
		}
		public KeyValueDictionary(params DataPair[] values)
			: this()
		{
			if (values != null) data = new DataList(values.Select<DataPair, KeyValuePairDataStructure>(kv => new KeyValuePairDataStructure { Key = kv.Name, Value = kv.OutputValue }).ToArray());
		}
		public KeyValueDictionary(params KeyValuePair<string, object>[] values)
			: this()
		{
			if (values != null) data = new DataList(values.Select<KeyValuePair<string, object>, KeyValuePairDataStructure>(kv => new KeyValuePairDataStructure { Key = kv.Key, Value = kv.Value }).ToArray());
		}
		public KeyValueDictionary(params KeyValuePairDataStructure[] values)
			: this()
		{
			// The caller's array is wrapped without copying, so the flag makes the first Add or
			// Remove rebuild the entries before changing anything.
			needsCopyBeforeChange = true;
			if (values != null) data = new DataList(values);
		}

		public KeyValueDictionary(IList<KeyValuePairDataStructure> values)
			: this()
		{
			needsCopyBeforeChange = true;
			if (values != null) data = new DataList(values);
		}

		#region IDictionary Members

		public IEnumerator<KeyValuePair<string, object>> GetEnumerator()
		{
			var dict = new List<KeyValuePair<string,object>>(GetDataValues().Select(kvd=>new KeyValuePair<string,object>(kvd.Key,kvd.Value)));
			return dict.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			var dict = new Dictionary<string,object>();
			foreach (var dataValue in GetDataValues())
			{
				dict[dataValue.Key]=dataValue.Value;
			}
			return dict.GetEnumerator();
		}
		protected virtual object ProcessAddedData(object value)
		{
			return value;
		}
		/// <summary>
		/// Both branches end by calling Add for each item, so existing keys are overwritten and new
		/// ones appended; with checkValues false the copy of caller-supplied entries is made once
		/// up front.
		/// </summary>
		public void AddValues(KeyValuePairDataStructure[] items, bool checkValues = true)
		{
			if (checkValues)
			{
				Array.ForEach(items, i => Add(i));
			}
			else
			{
				IList<KeyValuePairDataStructure> temp = GetDataValues();
				if (needsCopyBeforeChange)
				{
					data = new DataList(temp.Select(d => new KeyValuePairDataStructure(d.Key, d.GetValueWithoutPreprocessing())).ToArray());
					needsCopyBeforeChange = false;
				}
				Array.ForEach(items, i => Add(i));
			}
		}
		public void Add(KeyValuePairDataStructure item)
		{
			// the ProcessAddedData is a fast operation and processes the added values before we even check the array.
			if (needsCopyBeforeChange)
			{
				data = new DataList(data.Select(d => new KeyValuePairDataStructure(d.Key, d.GetValueWithoutPreprocessing())).ToArray());
				needsCopyBeforeChange = false;
			}
			// The hook may replace the value, and the result is written into the passed-in item
			// itself before it is merged or appended.
			item.SetValue(ProcessAddedData(item.GetValueWithoutPreprocessing()));

			// Exact string equality on the key; a match takes the new value and keeps its
			// position, so no duplicate entry is added.
			foreach (KeyValuePairDataStructure dv in data)
			{
				if (dv.Key == item.Key)
				{
					dv.SetValue(item.GetValueWithoutPreprocessing());
					return;
				}
			}
			if (data.Count == 0)
				data.Add(item);
			else
			{
				SkipClone = false;
				data.Add(item);
			}

		}
		public bool SkipClone { get; set; }
		#region IWritable Members
		/// <summary>
		/// Shared empty base list for new and cleared dictionaries; DataList keeps additions in its
		/// own chain and never writes to it.
		/// </summary>
		private static KeyValuePairDataStructure[] DEFAULTS = new KeyValuePairDataStructure[] { };

		/// <summary>
		/// Three stored layouts: "values" and "dataValues" hold DataPair arrays parked in dataPairs
		/// until ReadComplete, while "data" holds key/value pairs converted at once. Only the first
		/// key found is used, and with none the dictionary stays empty.
		/// </summary>
		public void Read(ReadStream stream)
		{

			if (stream.ContainsValue("values"))//support for old kayvaluedictionaries
			{
				this.dataPairs = stream.GetValue<DataPair[]>("values");
			}
			else if (stream.ContainsValue("data"))
			{
				this.data = new DataList(stream.GetValue<KeyValuePair<string, object>[]>("data").Select<KeyValuePair<string, object>, KeyValuePairDataStructure>(k=>new KeyValuePairDataStructure{ Key=k.Key, Value=k.Value}).ToArray());
			}
			else if (stream.ContainsValue("dataValues"))
			{
				this.dataPairs = stream.GetValue<DataPair[]>("dataValues");
			}
		}

		/// <summary>
		/// Nothing is written for an empty dictionary; entries go out under "dataValues" with raw
		/// values, so Read followed by ReadComplete restores references as references.
		/// </summary>
		public void Save(WriteStream stream)
		{
			if (this.data != null && this.data.Count > 0)
			{
				stream.Add("dataValues", this.data.Select(kv=>new DataPair(){Name=kv.Key, OutputValue=kv.GetValueWithoutPreprocessing()}).ToArray());
			}
		}
		#endregion
		/// <summary>
		/// Must follow Read when the stream used "values" or "dataValues"; until then data is still
		/// the empty default list.
		/// </summary>
		public virtual void ReadComplete()
		{
			needsCopyBeforeChange = false;
			if (this.dataPairs != null)
			{
				this.data = new DataList(dataPairs.Select(dp=>new KeyValuePairDataStructure{Key=dp.Name, Value=dp.OutputValue}).ToArray());
				this.dataPairs = null;
			}
		}

		#endregion

		private DataList data;
		/// <summary>
		/// True while data wraps a caller-supplied list; Add, AddValues and Remove then rebuild
		/// every entry first, so SetValue on an existing key never reaches the caller's entry
		/// objects.
		/// </summary>
		private bool needsCopyBeforeChange = false;
		private DataPair[] dataPairs;

		#region IDictionary<string,object> Members


		public void Add(KeyValuePair<string, object> item)
		{
			this[item.Key] = item.Value;
		}

		public void Clear()
		{
			// Swaps in a new list instead of emptying the old one, so a wrapped caller list is not
			// touched.
			data = new DataList(DEFAULTS);
		}

		public bool Contains(KeyValuePair<string, object> item)
		{
			return Contains(new KeyValuePairDataStructure { Key = item.Key, Value = item.Value });
		}
		/// <summary>
		/// Entry equality compares keys only, so this is true whenever the key exists, whatever the
		/// value; the KeyValuePair overload behaves the same.
		/// </summary>
		public bool Contains(KeyValuePairDataStructure item)
		{
			return GetDataValues().Any(dv => dv.Equals(item));
		}

		public void CopyTo(KeyValuePair<string, object>[] array, int arrayIndex)
		{
			GetDataValues().Select(kv => new KeyValuePair<string, object>(kv.Key, kv.Value)).ToArray().CopyTo(array, arrayIndex);
		}

		public bool Remove(KeyValuePair<string, object> item)
		{
			return Remove(item.Key);
		}

		public int Count
		{
			get { return GetDataValues().Count(); }
		}

		public bool IsReadOnly
		{
			get { return false; }
		}

		public bool ContainsKey(string key)
		{
			if (this.data == null)
				return false;
			return GetDataValues().Any(dv => dv.Key == key);
		}
		public void Add(string key, object value)
		{
			this.Add(new KeyValuePairDataStructure(key, value));
		}

		/// <summary>
		/// Rebuilds the list: entries are copied to a List, all with the key are dropped, and a
		/// fresh DataList is made from the rest, which folds earlier additions into its base list.
		/// </summary>
		public bool Remove(string key)
		{
			if (GetDataValues().Count() == 0)
				return true;
			if (needsCopyBeforeChange)
			{
				data = new DataList(data.Select(d => new KeyValuePairDataStructure(d.Key, d.GetValueWithoutPreprocessing())).ToArray());
				needsCopyBeforeChange = false;
			}
			// because the nunmber of data piece is small, we do this
			List<KeyValuePairDataStructure> values = GetDataValues().ToList();
			if (values.RemoveAll((KeyValuePairDataStructure i) => i.Key == key) > 0)
			{
				data = new DataList(values.ToArray());
			}
			return true;
		}
		public bool TryGetValue(string key, out object value)
		{
			value = this[key];
			//if we have stored null, this will pass, if we want to have undefined values, we should change the way to access.
			return (value != null);
		}

		/// <summary>
		/// Returns the resolved Value of the first entry with the key, or null when the key is
		/// missing or the list is empty; a single-entry list is checked before the general scan.
		/// </summary>
		public object this[string key]
		{
			get
			{
				var data = this.GetDataValues(); 
				if (data == null || data.Count == 0)
					return null;
				if (data.Count == 1 && data[0].Key == key)
				{
					return data[0].Value;
				}
				var res = GetDataValue(key, data);
				var value = res?.Value;
				return value;
			}
			set
			{
				Add(key, value);
			}
		}

		/// <summary>
		/// Keys and Values are array snapshots; Values evaluates data references when read.
		/// </summary>
		public ICollection<string> Keys
		{
			get { return GetDataValues().Select(dv => dv.Key).ToArray(); }
		}

		public ICollection<object> Values
		{
			get { return GetDataValues().Select(dv => dv.Value).ToArray(); }
		}

		/// <summary>
		/// Same lookup as the indexer, but an AbstractDataReference comes back unevaluated.
		/// </summary>
		public object GetDataWithoutResolvingReference(string name)
		{

			IList<KeyValuePairDataStructure> data = this.GetDataValues();
			if (data == null || data.Count == 0)
				return null;
			if (data.Count == 1 && data[0].Key.Length == name.Length && String.Equals(data[0].Key, name, StringComparison.Ordinal))
			{
				return data[0].GetValueWithoutPreprocessing();
			}
			var res = GetDataValue(name, data);
			var value = res?.GetValueWithoutPreprocessing();
			return value;
		}

		/// <summary>
		/// Linear scan with an ordinal compare after a cheap length check; for "ab" against entries
		/// "a", "ab", "ab", the second entry is returned.
		/// </summary>
		private static KeyValuePairDataStructure GetDataValue(string name, IList<KeyValuePairDataStructure> data)
		{
			KeyValuePairDataStructure byReference = null;
			foreach (KeyValuePairDataStructure dv in data)
			{
				if (dv.Key.Length == name.Length && String.Equals(dv.Key, name, StringComparison.Ordinal))
				{
					byReference = dv;
					break;
				}
			}
			
			return byReference;
		}

		/// <summary>
		/// When the count has moved, each value whose type belongs to an unloaded assembly is
		/// written out and read back through WritableHelper with ForceUpdate, replacing it in its
		/// entry; a failure is rethrown naming the key. The generation is stored after the pass, so
		/// later calls skip it until the count changes again.
		/// </summary>
		public IList<KeyValuePairDataStructure> GetDataValues()
		{
			// the generation part is codes that makes things itme out of date when an assembly is changed. this is a developemntonly option so it should be sotrted.
			if (generation != DataCaches.UnloadedAssemblyCount)
			{
				lock(this) // to avoid losing some assemblies
				{
					DataList dataList = this.data;
					if (dataList != null)
					{
						foreach (KeyValuePairDataStructure dataValue in dataList)
						{
							if (dataValue.Value != null && dataValue.Value.GetType().Assembly.IsUnloadedAssembly())
							{

								try
								{

									// in case the assembly is gone or the type has changed
									DataPair dataPair = new DataPair() { Name = "Value", OutputValue = dataValue.Value };
									var xml = WritableHelper.Write(dataPair);
									dataValue.Value = WritableHelper.Read<DataPair>(xml, ConfigurationStorage.DataGraph.ReferenceUpdatePolicy.ForceUpdate).OutputValue;

								}
								catch (Exception e)
								{
									throw new Exception("error cloning data: " + dataValue.Key + " of type " + dataValue.GetType().Name, e);
								}
							}
						}
					}
					generation = DataCaches.UnloadedAssemblyCount;
				}
			}
			return data;
		}
		#endregion

		/// <summary>
		/// Adapts an entry enumerator to KeyValuePair items through Value, so references are
		/// resolved; Current throws when the wrapped enumerator yields null.
		/// </summary>
		private class KeyValueEnumeratorFacade : IEnumerator<KeyValuePair<string, object>>
		{
			private IEnumerator<KeyValuePairDataStructure> wrapped;

			public KeyValueEnumeratorFacade(IEnumerator<KeyValuePairDataStructure> wrapped)
			{
				this.wrapped = wrapped;
			}

			public bool MoveNext()
			{
				return wrapped.MoveNext();
			}

			public void Reset()
			{
				this.wrapped.Reset();
			}

			public KeyValuePair<string, object> Current
			{
				get
				{
					var current = wrapped.Current;
					if (current == null)
						throw new Exception("No current value");
					return new KeyValuePair<string, object>(current.Key, current.Value);
				}
			}

			object IEnumerator.Current
			{
				get { return this.Current; }
			}

			public void Dispose()
			{
				wrapped.Dispose();
			}
		}
	}
	/// <summary>
	/// Mutable entry: the Value getter evaluates an AbstractDataReference on each read, while the
	/// setters and GetValueWithoutPreprocessing deal in the raw object. Equality and hash code use
	/// the key only, so entries with the same key and different values are equal.
	/// </summary>
	[ReflectionSize]
	public class KeyValuePairDataStructure
	{
		private string _key;
		private object _value;

		public override bool Equals(object obj)
		{
			if( obj is KeyValuePairDataStructure)
			{
				return this.Key == ((KeyValuePairDataStructure)obj).Key; //same as original object that used key. 
			}
			return base.Equals(obj);

		}


		public KeyValuePairDataStructure()
		{
		}
		public KeyValuePairDataStructure(string key, object value)
		{
			_key = key;
			_value = value;
		}
		public KeyValuePairDataStructure(string key, object value, int hashCode)
		{
			_key = key;
			_value = value;

		}
		public string Key
		{
			get { return _key; }
			set { _key = value; }
		}
		public object Value
		{
			get
			{
				return ProcessAsDataReference(_value);
			}
			set
			{
				_value = value;
			}
		}
		public object GetValueWithoutPreprocessing()
		{
			return _value;
		}

		private object ProcessAsDataReference(object value)
		{
			if (value == null || ((value is AbstractDataReference) == false))
			{
				return value;
			}
			return ((AbstractDataReference)value).GetValue();
		}
		public void SetValue(object val)
		{
			Value = val;
		}

		public override string ToString()
		{
			return string.Format("{0} - {1}", Key, Value);
		}

		public override int GetHashCode()
		{
			if (_key != null)
				return _key.GetHashCode();
			else
				return base.GetHashCode();
		}
	}
	/// <summary>
	/// Chain node for an entry added to a DataList after construction; Next points at the entry
	/// added before it.
	/// </summary>
	internal class AlleTix
	{
		internal KeyValuePairDataStructure Value;
		internal AlleTix Next;
	}
	/// <summary>
	/// Read-only view over a base list plus added entries: the base list is never modified, Add
	/// pushes onto the front of the AlleTix chain, and Count is the base count plus the additions.
	/// </summary>
	internal class DataList : IList<KeyValuePairDataStructure>
	{
		private int _count;
		private int _addedCount;
		private bool _isReadOnly;
		private IList<KeyValuePairDataStructure> internalList;
		private AlleTix addedData;

		public DataList(IList<KeyValuePairDataStructure> internalList)
		{
			this.internalList = internalList;
			_count = internalList.Count;
		}

		#region IEnumerable<DataStructure> Members

		public IEnumerator<KeyValuePairDataStructure> GetEnumerator()
		{
			return new DKEnum(this);
		}

		#endregion

		#region IEnumerable Members

		IEnumerator IEnumerable.GetEnumerator()
		{
			return this.GetEnumerator();
		}

		#endregion

		#region ICollection<DataStructure> Members

		public void Add(KeyValuePairDataStructure item)
		{
			addedData = new AlleTix
							{
								Value = item,
								Next = addedData
							};
			_addedCount++;
		}

		public void Clear()
		{
			throw new NotImplementedException();
		}

		public bool Contains(KeyValuePairDataStructure item)
		{
			throw new NotImplementedException();
		}

		public void CopyTo(KeyValuePairDataStructure[] array, int arrayIndex)
		{
			for (int x = 0; x < array.Length; x++)
			{
				array[x] = this[x + arrayIndex];
			}
		}

		#endregion

		#region IList<DataStructure> Members

		/// <summary>
		/// Indexes below the base count read the base list; higher ones walk the chain from the
		/// newest addition. With base [a, b] and Add(c) then Add(d), index 2 is d, index 3 is c,
		/// and index 4 returns null.
		/// </summary>
		public KeyValuePairDataStructure this[int index]
		{
			get
			{
				if (index < _count)
				{
					return internalList[index];
				}
				int count = _count;
				for (AlleTix temp = addedData; temp != null; temp = temp.Next)
				{
					if (count == index)
						return temp.Value;
					count++;
				}
				return null;
			}
			set { throw new NotImplementedException(); }
		}

		public int Count
		{
			get { return _count + _addedCount; }
		}

		public bool IsReadOnly
		{
			get { return true; }
		}

		public void Insert(int index, KeyValuePairDataStructure item)
		{
			Add(item);
		}

		public int IndexOf(KeyValuePairDataStructure item)
		{
			throw new NotImplementedException();
		}

		public void RemoveAt(int index)
		{
			throw new NotImplementedException();
		}

		public bool Remove(KeyValuePairDataStructure item)
		{
			throw new NotImplementedException();
		}
		#endregion

		public DataList()
		{
		}
	}
	internal class DKEnum : IEnumerator<KeyValuePairDataStructure>
	{
		private DataList dataList;
		private int index = -1;

		#region IEnumerator<KeyValuePairDataStructure> Members
		public DKEnum(DataList dataList)
		{
			this.dataList = dataList;
		}

		public void Dispose()
		{
			this.dataList = null;
		}

		#endregion

		#region IEnumerator Members

		public bool MoveNext()
		{
			index++;
			if (index < dataList.Count)
			{
				return true;
			}
			return false;
		}

		public void Reset()
		{
			index = -1;
		}

		public KeyValuePairDataStructure Current
		{
			get { return dataList[index]; }
		}

		object IEnumerator.Current
		{
            get => this.Current;
        }
		#endregion
	}

    /// <summary>
    /// The constructor rejects a null or zero-length path with ArgumentNullException, while the
    /// public setters accept any value afterwards.
    /// </summary>
    public sealed class DataDescriptionInformation
    {


        /// <summary>Initializes a new instance of the DataDescriptionInformation class.</summary>
        /// <exception cref="ArgumentNullException"></exception>
        public DataDescriptionInformation(string[] path, int sortKey)
        {
            if (path == null || path.Length == 0)
                throw new ArgumentNullException("path");
            this.ParentPath = path;
            this.SortKey = sortKey;
        }

        /// <summary>
        /// Gets the parent path.
        /// </summary>
        /// <value>The parent path.</value>
        public string[] ParentPath { get; set; }

        /// <summary>
        /// Gets the sort key.
        /// </summary>
        /// <value>The sort key.</value>
        public int SortKey { get; set; }
    }

}
