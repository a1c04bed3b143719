/*
 * Reads the named values of one stored object back into typed .NET values. The source is chosen by
 * the constructor: a byte blob parsed into an in-memory ObjectMemoryStorage, a JsonStorageObject,
 * or keys in the DataGraph's storage prefixed with an object id. GetValue picks a decoding path
 * from the requested type. Byte arrays and writable objects are kept as integer ids that the graph
 * resolves, types with a registered WritableTypeConverter are decoded directly, and arrays of
 * either are rebuilt element by element. The default-value overloads call ContainsValue before
 * GetValue, and decoding errors are logged and rethrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using TorveNor.Utilities.Data;
using TorveNor.Design.ConfigurationStorage.Attributes;

namespace TorveNor.Design.ConfigurationStorage
{
    public class ReadStream
    {
        /// <summary>
        /// Graph that owns the shared storage and resolves binary and writable ids in every mode.
        /// </summary>
        private DataGraph _container;
        /// <summary>
        /// Set only by the byte[] constructor; when it is non-null, GetValue takes the in-memory
        /// path.
        /// </summary>
        private ObjectMemoryStorage data;
        /// <summary>
        /// Set by the JSON constructor; GetValue tests it before falling back to isJsonStorage.
        /// </summary>
        private JsonStorageObject jsonData;
        /// <summary>
        /// Cache for the List property, filled on first access and reused afterwards.
        /// </summary>
        private string[] list;
        /// <summary>
        /// -1 means no graph object id. The object-id constructor replaces it with a real id that
        /// prefixes every key.
        /// </summary>
        private int objectId = -1;
        private bool isJsonStorage = false;

        private static Log log = new Log("Utilities");
        /// <summary>
        /// Fetched once from the factory when the type initialises; it decodes the integer ids
        /// under which byte[] values and writable objects are stored.
        /// </summary>
        private static WritableTypeConverter intConverter = WritableTypeConverterFactory.Instance.GetConverter(typeof(int));

        /// <summary>
        /// Object-id mode: values live in the graph's storage under keys of the form id..name.
        /// </summary>
        public ReadStream(DataGraph container, int objectId)
        {
            _container = container;
            this.objectId = objectId;
        }

        public ReadStream(DataGraph _container, byte[] dataValue)
        {
            this._container = _container;
            // The blob itself is parsed into a name-to-bytes index held in memory.
            data = new ObjectMemoryStorage(dataValue, IndexLocationTypes.InMemory);
        }

        public ReadStream(DataGraph _container, JsonStorageObject jsonStorageObject)
        {
            this._container = _container;
            jsonData = jsonStorageObject;
            this.isJsonStorage = true;
        }

        /// <summary>
        /// Names of the values held by this stream, built once. In object-id mode each graph key
        /// starting with "id.." is kept with the prefix cut off. For id 5, charLen is 1 + 2 = 3, so
        /// "5..Width" becomes "Width". Otherwise the in-memory index names are returned.
        /// </summary>
        private String[] List
        {
            get
            {
                if (list != null)
                    return list;

                int charLen = this.objectId.ToString().Length + 2;

                if (this.objectId != -1)
                {

                    List<string> names = new List<string>();
                    foreach (string key in _container.storage.List())
                    {
                        if (key.StartsWith(this.objectId + ".."))
                        {
                            names.Add(key.Substring(charLen));
                        }
                    }

                    list = names.ToArray();
                }
                else
                {
                    list = data.List();
                }

                return list;
            }
        }

        /// <summary>
        /// Reports whether a name is present without decoding it. JSON mode asks jsonData,
        /// object-id mode tests the prefixed key in graph storage, and in-memory mode searches the
        /// cached List.
        /// </summary>
        public bool ContainsValue(string name)
        {
            if (this.isJsonStorage)
            {
                return jsonData.ContainsName(name);
            }
            else
            {
                if (this.objectId != -1)
                {
                    string containName = ConvertName(name);

                    return _container.storage.Get(containName) != null;
                }
                else
                {
                    return List.Contains(name);
                }
            }
        }

        /// <summary>
        /// Builds the graph storage key: objectId 12 with name "Height" gives "12..Height".
        /// </summary>
        private String ConvertName(string name)
        {
            return objectId + ".." + name;
        }


        /// <summary>
        /// Decodes name as type t. The first non-null of data and jsonData picks the source;
        /// otherwise isJsonStorage chooses between the graph's JSON storage and its keyed binary
        /// storage. Within each source the type tests run in the same order: byte[], array whose
        /// element type has a converter, type with a converter, array of writables, then writable.
        /// A type that matches none of them reaches the final throw.
        /// </summary>
        public Object GetValue(String name, Type t)
        {
            try
            {
                //If root node?
                if (data != null)
                {
                    // Absent or zero-length bytes mean no value, and null is returned before any
                    // type test.
                    byte[] data = this.data.Get(name);

                    if (data == null || data.Length == 0)
                        return null;

                    //Is t a byte array?
                    if (t == typeof(byte[]))
                    {
                        // Byte arrays are not stored inline; the stored bytes hold an int id for a
                        // binary object kept by the graph. Because this test comes first, byte[]
                        // never reaches the element-by-element array branches.
                        Int32 id = (Int32)intConverter.GetValue(data, _container, typeof(Int32));

                        return _container.GetBytes(id);
                    }

                    //Test for IWritable type converter implementations
                    if (t.IsArray && WritableTypeConverterFactory.Instance.GetConverter(t.GetElementType()) != null)
                    {
                        WritableTypeConverter c = WritableTypeConverterFactory.Instance.GetConverter(t.GetElementType());

                        // Each element sits in a nested index under the keys "0", "1" and so on.
                        // Reading stops at the first missing index, so keys 0, 1 and 3 yield a
                        // two-element array.
                        ObjectMemoryStorage pLocal2 = new ObjectMemoryStorage(data, IndexLocationTypes.InMemory);

                        List<object> objects = new List<object>();
                        int arrLen = 0;

                        while (pLocal2.List().Contains(arrLen.ToString()))
                        {
                            objects.Add(c.GetValue(pLocal2.Get(arrLen.ToString()), _container, t.GetElementType()));

                            arrLen++;
                        }

                        // Array.CreateInstance builds an array of the element type rather than
                        // object[], so callers can cast the result to t.
                        Array retValue = Array.CreateInstance(t.GetElementType(), objects.Count);

                        Array.Copy(objects.ToArray(), retValue, objects.Count);

                        return retValue;
                    }
                    else if (WritableTypeConverterFactory.Instance.GetConverter(t) != null)
                    {
                        // Single values with a registered converter are decoded straight from the
                        // stored bytes.
                        WritableTypeConverter c = WritableTypeConverterFactory.Instance.GetConverter(t);

                        //No retrieval in stream because data is always in memory
                        return c.GetValue(data, _container, t);
                    }
                    else if (t.IsArray && WritableHelper.IsWritable(t.GetElementType()))
                    {
                        //Are there any other implementations of IWritable?
                        ObjectMemoryStorage tmp = new ObjectMemoryStorage(data, IndexLocationTypes.InStorage);

                        List<object> objects = new List<object>();
                        int arrLen = 0;

                        // Here the nested index is opened as InStorage, and each element is an int
                        // id that the graph resolves to a writable object.
                        while (tmp.List().Contains(arrLen.ToString()))
                        {
                            objects.Add(_container.GetWritable((Int32)intConverter.GetValue(tmp.Get(arrLen.ToString()), _container, typeof(Int32))));

                            arrLen++;
                        }

                        Array retVal = Array.CreateInstance(t.GetElementType(), objects.Count);
                        Array.Copy(objects.ToArray(), retVal, objects.Count);
                        return retVal;
                    }
                    else if (WritableHelper.IsWritable(t))
                    {
                        // A single writable object is stored as its int id in the graph.
                        Int32 val = (Int32)intConverter.GetValue(data, _container, typeof(Int32));

                        return _container.GetWritable(val);
                    }
                }
                else if (jsonData != null)
                {
                    // A missing name and a null entry both read as null.
                    if (!jsonData.ContainsName(name))
                        return null;

                    object val = jsonData.V[name];

                    if (val == null)
                        return null;

                    if (t == typeof(byte[]))
                    {
                        // JSON keeps binary data separately; the entry only points to a binary
                        // object id that the graph resolves.
                        int id = jsonData.GetBinaryObjectId(name);

                        return _container.GetBytes(id);

                    }
                    else if (t.IsArray && WritableTypeConverterFactory.Instance.GetConverter(t.GetElementType()) != null)
                    {
						WritableTypeConverter c = WritableTypeConverterFactory.Instance.GetConverter(t.GetElementType());

						List<object> objects = new List<object>();
						
						// The entry is a comma list naming other JSON entries that hold the
						// element texts. Empty entries are dropped, so "a,,b" yields two elements.
						string[] nameArr = val.ToString().Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                        foreach (string name2 in nameArr)
                        {
                            objects.Add(c.GetValueFromJson(jsonData.GetValue(name2) as string, _container, t.GetElementType()));
                        }

                        Array retValue = Array.CreateInstance(t.GetElementType(), objects.Count);

                        Array.Copy(objects.ToArray(), retValue, objects.Count);

                        return retValue;
                    }
                    else if (WritableTypeConverterFactory.Instance.GetConverter(t) != null)
                    {
						WritableTypeConverter c = WritableTypeConverterFactory.Instance.GetConverter(t);

						// Because this is the only object, return directly
						return c.GetValueFromJson(val as string, _container, t);
                    }
                    else if (t.IsArray && WritableHelper.IsWritable(t.GetElementType()))
                    {
                        //Are there any other implementations of IWritable?
                        List<object> objects = new List<object>();

						string[] nameArr = val.ToString().Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
						foreach (string name2 in nameArr)
						{
							// Here the comma list holds writable ids in the graph's JSON store.
							// They are parsed with int.Parse, so a non-numeric entry throws.
							objects.Add(_container.GetJsonWritable(int.Parse(name2)));
						}

						Array retVal = Array.CreateInstance(t.GetElementType(), objects.Count);

                        Array.Copy(objects.ToArray(), retVal, objects.Count);
                        return retVal;
                    }
                    else if (WritableHelper.IsWritable(t))
                    {
                        int iVal = 0;
                        try
                        {
                            // Convert.ToInt32 accepts either the numeric or the string form of the
                            // entry; on failure the offending value is wrapped into the thrown
                            // message.
                            iVal = Convert.ToInt32(val);
                        }
                        catch (Exception ex)
                        {
                            throw new Exception(String.Format("Error converting object data '{0}' to integer", val), ex);
                        }

                        return _container.GetJsonWritable(iVal);
                    }
                }
                else
                {
                    // Reached when isJsonStorage is set but no jsonData object is held. Values are
                    // then read from the graph's jsonStorage, keyed by name and objectId.
                    if (isJsonStorage)
                    {
                        object val = _container.jsonStorage.Get(name, objectId);
                        if (val == null)
                            return null;


                        if (t == typeof(byte[]))
                        {
                            int id = _container.jsonStorage.GetBinaryStorageId(name, objectId);

                            return _container.GetBytes(id);

                        }
                        else if (t.IsArray && WritableTypeConverterFactory.Instance.GetConverter(t.GetElementType()) != null)
                        {
                            WritableTypeConverter c = WritableTypeConverterFactory.Instance.GetConverter(t.GetElementType());

                            List<object> objects = new List<object>();

                            string[] valueArray = val.ToString().Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                            foreach (string valueStr in valueArray )
                            {
                                // Element texts are looked up with object id 0 rather than this
                                // stream's objectId.
                                objects.Add(c.GetValueFromJson(_container.jsonStorage.Get(valueStr, 0) as string, _container, t.GetElementType()));
                            }

                            Array retValue = Array.CreateInstance(t.GetElementType(), objects.Count);

                            Array.Copy(objects.ToArray(), retValue, objects.Count);

                            return retValue;
                        }
                        else if (WritableTypeConverterFactory.Instance.GetConverter(t) != null)
                        {
                            WritableTypeConverter c = WritableTypeConverterFactory.Instance.GetConverter(t);

                            //No retrieval in stream because data is always in memory
                            return c.GetValueFromJson(val as string, _container, t);
                        }
                        else if (t.IsArray && WritableHelper.IsWritable(t.GetElementType()))
                        {
                            //Are there any other implementations of IWritable?
                            List<object> objects = new List<object>();
                            string[] valueStr = val.ToString().Split(new char[]{ ',' }, StringSplitOptions.RemoveEmptyEntries);
                            foreach (string str in valueStr)
                            {
                                // Each comma-separated entry is a writable id in the graph's JSON
                                // store.
                                objects.Add(_container.GetJsonWritable((int)Int32.Parse(str)));

                            }
                            Array retVal = Array.CreateInstance(t.GetElementType(), objects.Count);
                            Array.Copy(objects.ToArray(), retVal, objects.Count);
                            return retVal;
                        }
                        else if (WritableHelper.IsWritable(t))
                        {
                            return _container.GetJsonWritable(System.Convert.ToInt32(val));
                        }
                    }
                    else
                    {
                        //Convert the item name to the node name
                        name = ConvertName(name);

                        // From here on name carries the prefix, so an error log shows, for
                        // example, "5..Width" rather than "Width".
                        byte[] data = _container.storage.Get(name);

                        if (data == null || data.Length == 0)
                            return null;


                        //Is t a byte array?
                        if (t == typeof(byte[]))
                        {
                            Int32 id = (Int32)intConverter.GetValue(data, _container, typeof(Int32));

                            return _container.GetBytes(id);
                        }
                        else if (t.IsArray && WritableTypeConverterFactory.Instance.GetConverter(t.GetElementType()) != null)
                        {
                            WritableTypeConverter c = WritableTypeConverterFactory.Instance.GetConverter(t.GetElementType());

                            List <object>objects = new List<object>();

                            var stringConvert = new TorveNor.Design.ConfigurationStorage.Converters.StringConverter();

                            // Unlike the in-memory path, the array is stored as a UTF-16 comma
                            // list of root storage keys, each key holding one element's bytes.
                            string [] valueArray = ((string)stringConvert.GetValue(data, _container, typeof(string))).Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

                            foreach (string valueStr in valueArray)
                            {
                                //Objects are always stored in the root graph container
                                objects.Add(c.GetValue(_container.storage.Get(valueStr), _container, t.GetElementType()));
                            }

                            Array retValue = Array.CreateInstance(t.GetElementType(), objects.Count);

                            Array.Copy(objects.ToArray(), retValue, objects.Count);

                            return retValue;
                        }
                        else if (WritableTypeConverterFactory.Instance.GetConverter(t) != null)
                        {
                            WritableTypeConverter c = WritableTypeConverterFactory.Instance.GetConverter(t);

                            //No retrieval in stream because data is always in memory
                            return c.GetValue(data, _container, t);
                        }
                        else if (t.IsArray && WritableHelper.IsWritable(t.GetElementType()))
                        {
                            //Are there any other implementations of IWritable?
                            List<object> objects = new List<object>();

                            TorveNor.Design.ConfigurationStorage.Converters.StringConverter stringConvert = new TorveNor.Design.ConfigurationStorage.Converters.StringConverter();

                            // Same comma-list form, but each entry is an int id of a writable
                            // object in the graph.
                            string[] valueArr = ((string)stringConvert.GetValue(data, _container, typeof(string))).Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

                            foreach (string valueStr in valueArr)
                            {
                                objects.Add(_container.GetWritable(Int32.Parse(valueStr)));

                            }
                            Array retVal = Array.CreateInstance(t.GetElementType(), objects.Count);
                            Array.Copy(objects.ToArray(), retVal, objects.Count);
                            return retVal;
                        }
                        else if (WritableHelper.IsWritable(t))
                        {
                            Int32 val = (Int32)intConverter.GetValue(data, _container, typeof(Int32));

                            return _container.GetWritable(val);
                        }
                    }
                }

				// Every branch above returns, so arriving here means t fitted none of the five
				// type tests for its source.
				throw new Exception(String.Format("No known way to deserialize type '{0}'", t));
            }
            catch (Exception ex)
            {
                // Any failure is logged with the name and the type's full name, then rethrown
                // unchanged.
                log.Error(ex, String.Format("Error getting value '{0}' of type '{1}'", name, t.FullName));
                throw;
            }
        }

        /// <summary>
        /// A missing value returns null, which casts only to reference types or nullable types.
        /// </summary>
        public T GetValue<T>(String name)
        {
            return (T)GetValue(name, typeof(T));
        }

        /// <summary>
        /// The default is used only when the name is absent; a name that is present but holds an
        /// empty value still comes back as null.
        /// </summary>
        public T GetValue<T>(String name, T defaultValue)
        {
            if (!ContainsValue(name))
                return defaultValue;

            return this.GetValue<T>(name);
        }

        /// <summary>
        /// Untyped form of the default-value overload; the same rule applies that an empty value
        /// yields null rather than the default.
        /// </summary>
        public Object GetValue(String name, Type type, object defaultValue)
        {
            if (!ContainsValue(name))
                return defaultValue;

            return this.GetValue(name, type);
        }
    }
    /// <summary>
    /// Marked [Writable] and wraps a single object-typed value marked [WritableValue].
    /// </summary>
    [Writable]
    class WritableHolder
    {
        [WritableValue]
        public object Value { get; set; }
    }
}
