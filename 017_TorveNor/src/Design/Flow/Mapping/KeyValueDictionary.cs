/*
 * Stores string-keyed values as an ordered list of KeyValuePairDataStructure entries inside a
 * DataList and exposes them through IDictionary<string, object> and the IWritable/IReadComplete
 * persistence interfaces. Lookups scan the list and compare keys ordinally. Adding an existing key
 * overwrites that entry's value, and adding a new key appends an entry. A list passed in by a
 * caller is shared until the first change, when it is replaced by freshly built entries. Reads go
 * through GetDataValues, which re-materialises values from unloaded assemblies whenever
 * DataCaches.UnloadedAssemblyCount has moved, and Read must be followed by ReadComplete before
 * pairs read as "values" or "dataValues" appear in the list.
 */
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer.Services.ContextData;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Utilities;
using TorveNor.Utilities.Extensions;
using TorveNor.Utilities.Data;

namespace TorveNor.Design.Flow.Mapping
{
    /// <summary>
    /// Abstract base: derived classes can transform incoming values by overriding ProcessAddedData
    /// and extend post-load work by overriding ReadComplete.
    /// </summary>
    [ReflectionSize]
    public abstract class KeyValueDictionary : IDictionary<string, object>, IReferenceAwareDictionary, IWritable, IReadComplete
    {
        /// <summary>
        /// Snapshot of DataCaches.UnloadedAssemblyCount; GetDataValues compares it with the current
        /// count to decide whether stored values must be reloaded.
        /// </summary>
        private int generation;
        protected DataList data;
        /// <summary>
        /// True while data is a caller-supplied list; Add, Remove and AddValues rebuild the list
        /// with new entries before changing it, so the caller's entries are not mutated.
        /// </summary>
        private bool needsCopyBeforeChange;
        /// <summary>
        /// Pairs read by Read are parked here until ReadComplete turns them into the data list.
        /// </summary>
        private DataPair[] dataPairs;

        public KeyValueDictionary()
        {
            // Starting from the current count means a newly built dictionary skips the reload pass
            // until the count changes.
            this.generation = DataCaches.UnloadedAssemblyCount;
            this.data = new DataList();
        }

        public KeyValueDictionary(DataList values)
            : this()
        {
            this.needsCopyBeforeChange = true;
            if (values != null)
            {
                this.data = values;
            }
        }

        public KeyValueDictionary(IDictionary<string, object> values)
            : this()
        {
            if (values != null)
            {
                // Entries from another KeyValueDictionary are rebuilt from raw values, so data
                // references stay unresolved instead of being replaced by what they point to.
                var kvd = values as KeyValueDictionary;
                if (kvd != null)
                {
                    this.data = new DataList(kvd.GetDataValues().Select(d => new KeyValuePairDataStructure(d.Key, d.GetValueWithoutPreprocessing())).ToArray());
                }
                else
                {
                    // Any other dictionary is read through its own indexer, key by key.
                    this.data = new DataList(values.Keys.Select(kv => new KeyValuePairDataStructure()
                        {
                            Key = kv,
                            Value = values[kv]
                        }).ToArray());
                }
            }
        }

        /// <summary>
        /// Null pairs are skipped, and entries go straight into the list, so repeated names are all
        /// kept and neither ValueAdded nor ProcessAddedData runs.
        /// </summary>
        public KeyValueDictionary(params DataPair[] values)
            : this()
        {
            if (values != null)
            {
                foreach (var item in values)
                {
                    if (item != null)
                    {
                        this.data.Add(new KeyValuePairDataStructure(item.Name, item.OutputValue));
                    }
                }
            }
        }
        /// <summary>
        /// Like the DataPair overload, these pairs are appended directly without the duplicate-key
        /// overwrite that Add performs.
        /// </summary>
        public KeyValueDictionary(params KeyValuePair<string, object>[] values)
            : this()
        {
            if (values != null)
            {
                foreach (var item in values)
                {
                    this.data.Add(new KeyValuePairDataStructure(item.Key, item.Value));
                }
            }
        }

        public KeyValueDictionary(params KeyValuePairDataStructure[] values)
            : this()
        {
            if (values != null)
            {
                this.data = new DataList(values);
            }
        }

        public KeyValueDictionary(IList<KeyValuePairDataStructure> values)

            : this()
        {
            if (values != null)
            {
                this.data = new DataList(values);
            }
        }

        public IEnumerator<KeyValuePair<string, object>> GetEnumerator()
        {
            // The facade yields Value, so references are resolved during enumeration.
            return new KeyValueEnumeratorFacade(data.GetEnumerator());
        }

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
                    // An entry slot holding null is reported as an error rather than yielded as an
                    // empty pair.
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

        IEnumerator IEnumerable.GetEnumerator()
        {
            return new KeyValueEnumeratorFacade(data.GetEnumerator());
        }

        protected virtual Object ProcessAddedData(Object value)
        {
            return value;
        }

        /// <summary>
        /// With checkValues false, GetDataValues runs first and the shared list is rebuilt up
        /// front; both branches then pass every item through Add, so duplicate keys overwrite.
        /// </summary>
        public void AddValues(KeyValuePairDataStructure[] items, bool checkValues = true)
        {
            if (!checkValues)
            {
                DataList oldData = this.GetDataValues();
                if (this.needsCopyBeforeChange)
                {
                    this.data = new DataList(oldData.Select(d => new KeyValuePairDataStructure(d.Key, d.GetValueWithoutPreprocessing())).ToArray());
                    this.needsCopyBeforeChange = false;
                }
                Array.ForEach(items, (i) => this.Add(i));
                return;
            }

            Array.ForEach(items, (i) => this.Add(i));
        }

        public void Add(KeyValuePairDataStructure item)
        {
            // Values implementing IAddedToFlowData are notified once on insertion; an array whose
            // element type is assignable to that interface has each element notified instead.
            if (item.GetValueWithoutPreprocessing() != null)
            {
                var val = item.GetValueWithoutPreprocessing();
                if (val != null)
                {
                    IAddedToFlowData addedData = val as IAddedToFlowData;
                    if (addedData != null)
                    {
                        addedData.ValueAdded();
                    }
                    else
                    {
                        if (val.GetType().IsArray && typeof(IAddedToFlowData).IsAssignableFrom(val.GetType().GetElementType()))
                        {
                            foreach (var v in (IAddedToFlowData[])val)
                            {
                                v.ValueAdded();
                            }
                        }
                    }
                }
            }

            // Copy-on-write step: must run before any entry is modified, or a caller's shared list
            // would change.
            if (this.needsCopyBeforeChange)
            {
                this.data = new DataList(this.data.Select(d => new KeyValuePairDataStructure(d.Key, d.GetValueWithoutPreprocessing())).ToArray());
                this.needsCopyBeforeChange = false;
            }
            // The stored value is whatever ProcessAddedData returns, applied before the duplicate
            // check so an overwrite also receives the processed value.
            item.SetValue(this.ProcessAddedData(item.GetValueWithoutPreprocessing()));

            // For an existing key the value is copied onto the first matching entry and the passed
            // item itself is not stored.
            foreach (var dv in data)
            {
                if (dv.Key == item.Key)
                {
                    dv.SetValue(item.GetValueWithoutPreprocessing());
                    return;
                }
            }

            if (data.Count == 0)
            {
                data.Add(item);
                return;
            }

            // SkipClone is reset to false only when appending to a non-empty list; overwriting or
            // inserting the first entry leaves it unchanged.
            this.SkipClone = false;
            data.Add(item);
        }

        public bool SkipClone
        {
            get;
            set;
        }

        /// <summary>
        /// Only the first key found is used: "values" and "dataValues" are deferred to
        /// ReadComplete, while "data" builds the list immediately.
        /// </summary>
        public void Read(ReadStream stream)
        {
            if (stream.ContainsValue("values"))
            {
                this.dataPairs = stream.GetValue<DataPair[]>("values");
            }
            else if (stream.ContainsValue("data"))
            {
                var dataPairs = stream.GetValue<KeyValuePair<string, object>[]>("data");
                this.data = new DataList(dataPairs.Select(k => new KeyValuePairDataStructure { Key = k.Key, Value = k.Value }).ToArray());
            }
            else if (stream.ContainsValue("dataValues"))
            {
                this.dataPairs = stream.GetValue<DataPair[]>("dataValues");
            }
        }

        /// <summary>
        /// Raw values are written under "dataValues"; an empty dictionary writes nothing, so
        /// reading it back matches no key and leaves the constructed empty list.
        /// </summary>
        public void Save(WriteStream stream)
        {
            if (this.data != null && this.data.Count > 0)
            {
                stream.Add("dataValues", this.data.Select(kv => new DataPair() { Name = kv.Key, OutputValue = kv.GetValueWithoutPreprocessing() }).ToArray());
            }
        }

        /// <summary>
        /// Clearing the flag treats the loaded list as owned; dataPairs is set to null afterwards,
        /// so a second call does not rebuild the list.
        /// </summary>
        public virtual void ReadComplete()
        {
            this.needsCopyBeforeChange = false;

            if (this.dataPairs != null)
            {
                this.data = new DataList(this.dataPairs.Select(dp => new KeyValuePairDataStructure() { Key = dp.Name, Value = dp.OutputValue }).ToArray());
                this.dataPairs = null;
            }
        }

        /// <summary>
        /// Routed through the indexer, so a duplicate key overwrites instead of throwing.
        /// </summary>
        public void Add(KeyValuePair<string, object> item)
        {
            this[item.Key] = item.Value;
        }

        public void Clear()
        {
            this.data = new DataList();
        }

        public bool Contains(KeyValuePair<string, object> item)
        {
            return this.Contains(new KeyValuePairDataStructure() { Key = item.Key, Value = item.Value });
        }

        public bool Contains(KeyValuePairDataStructure item)
        {
            return this.GetDataValues().Contains(item);
        }

        public void CopyTo(KeyValuePair<string, object>[] array, int arrayIndex)
        {
            // Values are resolved through Value before copying into the target array.
            this.GetDataValues().Select(dv => new KeyValuePair<string, object>(dv.Key, dv.Value)).ToArray().CopyTo(array, arrayIndex);
        }

        public bool Remove(KeyValuePair<string, object> item)
        {
            // Removal is by key only; the pair's value is not compared.
            return this.Remove(item.Key);
        }

        public int Count
        {
            get { return this.data.Count(); }
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        public bool ContainsKey(string key)
        {
            if (data == null)
            {
                return false;
            }
            // Goes through GetDataValues, so a pending reload happens before the key scan.
            return GetDataValues().Any(dv => dv.Key == key);
        }

        public void Add(string key, object value)
        {
            this.Add(new KeyValuePairDataStructure(key, value));
        }

        public bool Remove(string key)
        {
            if (this.GetDataValues().Count() == 0)
            {
                return true;
            }
            // Same copy-on-write step as Add, needed before the list is rebuilt.
            if (this.needsCopyBeforeChange)
            {
                this.data = new DataList(this.data.Select(d => new KeyValuePairDataStructure(d.Key, d.GetValueWithoutPreprocessing())).ToArray());
                this.needsCopyBeforeChange = false;
            }
            List<KeyValuePairDataStructure> newData = this.GetDataValues().ToList();
            // The list is replaced only when at least one entry matched; all entries with that key
            // are dropped.
            if (newData.RemoveAll(i => i.Key == key) > 0)
            {
                this.data = new DataList(newData.ToArray());
            }

            return true;
        }

        /// <summary>
        /// A key stored with a null value reports false, exactly like a missing key.
        /// </summary>
        public bool TryGetValue(string key, out object value)
        {
            value = this[key];
            return value != null;
        }

        public object this[string key]
        {
            get
            {
                DataList list = this.GetDataValues();
                if (list == null || list.Count == 0)
                {
                    return null;
                }
                // The getter returns the resolved Value, while GetDataWithoutResolvingReference
                // returns the stored object.
                KeyValuePairDataStructure dataValue = GetDataValue(key, list);

                if (dataValue!= null)
                {
                    return dataValue.Value;
                }

                return null;
            }
            set
            {
                // Assignment delegates to Add, so it creates or overwrites and triggers ValueAdded
                // notification.
                this.Add(key, value);
            }
        }

        public ICollection<string> Keys
        {
            get
            {
                // Returns an array snapshot; later changes to the dictionary are not reflected.
                return this.GetDataValues().Select(dv => dv.Key).ToArray();
            }
        }

        public ICollection<object> Values
        {
            get
            {
                // Snapshot of resolved values, in list order.
                return this.GetDataValues().Select(dv => dv.Value).ToArray();
            }
        }

        public object GetDataWithoutResolvingReference(string name)
        {
            DataList list = this.GetDataValues();
            if (list == null || list.Count == 0)
            {
                return null;
            }
            KeyValuePairDataStructure dataValue = GetDataValue(name, list);

            if (dataValue != null)
            {
                // Returns the stored object, so an AbstractDataReference comes back as the
                // reference itself.
                return dataValue.GetValueWithoutPreprocessing();
            }

            return null;
        }

        private static KeyValuePairDataStructure GetDataValue(string name, DataList list)
        {
            KeyValuePairDataStructure dataValue = null;

            foreach (var dv in list)
            {
                // The cheap length check rejects most keys before the ordinal comparison; the
                // first match wins when keys repeat.
                if (dv.Key.Length == name.Length && string.Equals(dv.Key, name, StringComparison.Ordinal))
                {
                    dataValue = dv;
                    break;
                }
            }

            return dataValue;
        }

        public DataList GetDataValues()
        {
            // Runs only when the unloaded-assembly count has changed since the last pass; the lock
            // keeps two callers from rewriting the same entries at once.
            if (generation != DataCaches.UnloadedAssemblyCount)
            {
                lock (this)
                {
                    DataList data = this.data;
                    if (data != null)
                    {
                        foreach (var item in data)
                        {
                            // item.Value resolves references, so the checked and rewritten value
                            // is the resolved one, and it replaces the stored reference.
                            if ((item.Value != null) && TypeUtilities.IsUnloadedAssembly(item.Value.GetType().Assembly))
                            {
                                try
                                {
                                    // HACK! Cloning a DataPair simply to have its value reloaded correctly.
                                    DataPair tmpPair = new DataPair() { Name = "Value", OutputValue = item.Value };
                                    // The value is wrapped in a DataPair, written out, read back
                                    // with ForceUpdate, and the read value is stored on the entry.
                                    item.Value = WritableHelper.Read<DataPair>(WritableHelper.Write(tmpPair), DataGraph.ReferenceUpdatePolicy.ForceUpdate).OutputValue;
                                }
                                catch (System.Exception ex)
                                {
                                    // Any failure during the round-trip is rethrown as a
                                    // LoggedException carrying the entry key.
                                    throw new LoggedException("error cloning data: " + item.Key + " of type " + item.GetType().Name, ex);
                                }
                            }
                        }
                    }
                    // Updated after the pass, so each count change triggers at most one reload per
                    // dictionary.
                    this.generation = DataCaches.UnloadedAssemblyCount;
                }
            }
            // Returns the field itself, not a copy, so callers see and can alter the live entries.
            return data;
        }
    }

    /// <summary>
    /// Mutable entry: Value resolves data references on each read, while
    /// GetValueWithoutPreprocessing and the persistence paths use the stored object.
    /// </summary>
    [ReflectionSize]
    public class KeyValuePairDataStructure
    {

        /// <summary>
        /// Two entries are equal when their keys match under ==, regardless of value; e.g. ("a", 1)
        /// equals ("a", 2). Anything else falls back to base equality.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is KeyValuePairDataStructure) {
                return this.Key == ((KeyValuePairDataStructure)obj).Key;
            } 
            return base.Equals(obj);
        }

        public KeyValuePairDataStructure()
        {

        }

        public KeyValuePairDataStructure(string key, object value)
        {
            this._key = key;
            this._value = value;           
        }

        public KeyValuePairDataStructure(string key, object value, int hashCode)
        {
            this._key = key;
            this._value = value;
        }

        private string _key;
        public string Key
        {
            get { return _key; }
            set { _key = value; }
        }
		
        private object _value;

        public object Value
        {
            get
            {
                return ProcessAsDataReference(_value);
            }
            set { _value = value; }
        }

        public object GetValueWithoutPreprocessing()
        {
            return _value;
        }

        private object ProcessAsDataReference(Object value)
        {
            // Non-reference values pass through unchanged; references are resolved on every read,
            // not cached.
            if (value == null || !(value is AbstractDataReference))

                return value;

            var tmp = (value as AbstractDataReference).GetValue();

            return tmp;
        }

        public void SetValue(object val)
        {
            // Goes through the Value setter, which stores the object without resolving it.
            Value = val;
        }

        public override string ToString()
        {
            // Uses Value, so formatting an entry resolves its reference.
            return string.Format("{0} - {1}", Key, Value);
        }
    }
}
