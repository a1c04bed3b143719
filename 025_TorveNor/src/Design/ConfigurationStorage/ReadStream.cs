/*
 * Reads named member values of one stored object back into typed values. The constructor picks one
 * of three sources: rows in the graph's storage keyed by objectId, an in-memory byte blob, or a
 * JSON storage object. GetValue dispatches on the requested type in a fixed order that mirrors the
 * writer: byte arrays as graph blob ids, arrays of convertible elements, types with a converter,
 * arrays of writables, then writables or interfaces resolved by id through the graph. Anything
 * else throws, and every failure is logged with the name and type before it is rethrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.ConfigurationStorage.Converters;
using TorveNor.Utilities.Data;

namespace TorveNor.Design.ConfigurationStorage
{
    public class ReadStream
    {
        private static Log log = new Log("Utilities");
        /// <summary>
        /// Shared by all instances and resolved once when the class is first used; it decodes the
        /// int ids that binary storage keeps for blobs and writables.
        /// </summary>
        private static WritableTypeConverter intConverter = WritableTypeConverterFactory.Instance.GetConverter(typeof(int));

        private DataGraph _container;
        private ObjectMemoryStorage data;
        private JsonStorageObject jsonData;
        /// <summary>
        /// Member names cached by the List property on first use.
        /// </summary>
        private string[] list;
        /// <summary>
        /// Stays -1 unless the first constructor supplies an id; List and ContainsValue use -1 to
        /// tell id-keyed storage from the in-memory blob.
        /// </summary>
        private int objectId = -1;
        private bool isJsonStorage = false;

        /// <summary>
        /// Reads from the graph's storage, where each member is stored under the key
        /// objectId..name.
        /// </summary>
        public ReadStream(DataGraph container, int objectId)
        {
            _container = container;
            this.objectId = objectId;
        }

        /// <summary>
        /// Wraps dataValue as an in-memory ObjectMemoryStorage whose entries are looked up by the
        /// bare member names.
        /// </summary>
        public ReadStream(DataGraph _container, byte[] dataValue)
        {
            this._container = _container;
            data = new ObjectMemoryStorage(dataValue, IndexLocationTypes.InMemory);
        }

        /// <summary>
        /// Reads from a single JSON storage object; isJsonStorage routes ContainsValue to it.
        /// </summary>
        public ReadStream(DataGraph _container, JsonStorageObject jsonStorageObject)
        {
            this._container = _container;
            jsonData = jsonStorageObject;
            isJsonStorage = true;
        }

        private string[] List
        {
            get
            {
                if (list != null)
                {
                    return list;
                }

                if (objectId != -1)
                {
                    // Scans every stored name for this prefix and strips it; for objectId 7,
                    // 7..Width becomes Width, while 17..Width is skipped because it does not start
                    // with 7...
                    string prefix = objectId.ToString() + "..";
                    List<string> names = new List<string>();
                    foreach (string storedName in _container.storage.List())
                    {
                        if (storedName.StartsWith(prefix))
                        {
                            names.Add(storedName.Substring(prefix.Length));
                        }
                    }
                    list = names.ToArray();
                }
                else
                {
                    // Used by the byte-blob constructor; JSON streams answer ContainsValue before
                    // List is needed.
                    list = data.List();
                }
                return list;
            }
        }

        /// <summary>
        /// JSON streams ask the JSON object, id-keyed streams probe storage directly for the
        /// prefixed key, and blob streams search the cached name list.
        /// </summary>
        public bool ContainsValue(string name)
        {
            if (isJsonStorage)
            {
                return jsonData.ContainsName(name);
            }

            if (objectId != -1)
            {
                return _container.storage.Get(ConvertName(name)) != null;
            }

            return List.Contains(name);
        }

        private string ConvertName(string name)
        {
            return objectId.ToString() + ".." + name;
        }

        /// <summary>
        /// Each source branch runs the same type tests in the same order and the first match
        /// decides the encoding, so a type with its own converter is never read as a writable, even
        /// if it is also marked writable.
        /// </summary>
        public object GetValue(string name, Type t)
        {
            try
            {
                if (data != null)
                {
                    byte[] bytes = data.Get(name);
                    // Missing or empty entries read as null before any type test, so an empty
                    // stored value never reaches a converter.
                    if (bytes == null || bytes.Length == 0)
                    {
                        return null;
                    }

                    // Tested first so that byte arrays resolve to a graph blob by its int id
                    // rather than through a later array branch.
                    if (t == typeof(byte[]))
                    {
                        return _container.GetBytes((int)intConverter.GetValue(bytes, _container, typeof(int)));
                    }

                    if (t.IsArray && WritableTypeConverterFactory.Instance.GetConverter(t.GetElementType()) != null)
                    {
                        WritableTypeConverter elementConverter = WritableTypeConverterFactory.Instance.GetConverter(t.GetElementType());
                        // Elements sit in a nested blob keyed 0, 1, 2 and so on, and reading stops
                        // at the first missing index, so keys 0, 1 and 3 give a two-element array.
                        ObjectMemoryStorage items = new ObjectMemoryStorage(bytes, IndexLocationTypes.InMemory);
                        List<object> values = new List<object>();
                        for (int index = 0; items.List().Contains(index.ToString()); index++)
                        {
                            values.Add(elementConverter.GetValue(items.Get(index.ToString()), _container, t.GetElementType()));
                        }
                        return ToTypedArray(values, t.GetElementType());
                    }

                    WritableTypeConverter converter = WritableTypeConverterFactory.Instance.GetConverter(t);
                    if (converter != null)
                    {
                        return converter.GetValue(bytes, _container, t);
                    }

                    // Here the nested blob holds int writable ids, and each is resolved through
                    // the graph.
                    if (t.IsArray && WritableHelper.IsWritable(t.GetElementType()))
                    {
                        ObjectMemoryStorage items = new ObjectMemoryStorage(bytes, IndexLocationTypes.InStorage);
                        List<object> values = new List<object>();
                        for (int index = 0; items.List().Contains(index.ToString()); index++)
                        {
                            int writableId = (int)intConverter.GetValue(items.Get(index.ToString()), _container, typeof(int));
                            values.Add(_container.GetWritable(writableId));
                        }
                        return ToTypedArray(values, t.GetElementType());
                    }

                    // Interface-typed members are also treated as writable references and read by
                    // id.
                    if (WritableHelper.IsWritable(t) || t.IsInterface)
                    {
                        return _container.GetWritable((int)intConverter.GetValue(bytes, _container, typeof(int)));
                    }
                }
                else if (jsonData != null)
                {
                    // An absent name and a name present with a null value both read as null.
                    if (!jsonData.ContainsName(name))
                    {
                        return null;
                    }

                    object stored = jsonData.V[name];
                    if (stored == null)
                    {
                        return null;
                    }

                    if (t == typeof(byte[]))
                    {
                        // The blob id is read from the JSON object's binary entry, not from the
                        // stored value itself.
                        return _container.GetBytes(jsonData.GetBinaryObjectId(name));
                    }

                    if (t.IsArray && WritableTypeConverterFactory.Instance.GetConverter(t.GetElementType()) != null)
                    {
                        WritableTypeConverter elementConverter = WritableTypeConverterFactory.Instance.GetConverter(t.GetElementType());
                        List<object> values = new List<object>();
                        // The stored value is a comma-separated list of keys, each naming an
                        // element entry in the same JSON object; empty entries are dropped, so a
                        // lone "," yields an empty array.
                        foreach (string key in SplitList(stored.ToString()))
                        {
                            values.Add(elementConverter.GetValueFromJson(jsonData.GetValue(key) as string, _container, t.GetElementType()));
                        }
                        return ToTypedArray(values, t.GetElementType());
                    }

                    WritableTypeConverter converter = WritableTypeConverterFactory.Instance.GetConverter(t);
                    if (converter != null)
                    {
                        // A stored value that is not a string reaches the converter as null
                        // through the as cast.
                        return converter.GetValueFromJson(stored as string, _container, t);
                    }

                    if (t.IsArray && WritableHelper.IsWritable(t.GetElementType()))
                    {
                        List<object> values = new List<object>();
                        // Here the list holds writable ids as decimal text, and each is resolved
                        // through GetJsonWritable.
                        foreach (string id in SplitList(stored.ToString()))
                        {
                            values.Add(_container.GetJsonWritable(int.Parse(id)));
                        }
                        return ToTypedArray(values, t.GetElementType());
                    }

                    if (WritableHelper.IsWritable(t) || t.IsInterface)
                    {
                        int writableId = 0;
                        // A value that cannot become an int is rethrown wrapped, with the stored
                        // value in the message.
                        try
                        {
                            writableId = Convert.ToInt32(stored);
                        }
                        catch (Exception ex)
                        {
                            throw new Exception(string.Format("Error converting object data '{0}' to integer", stored), ex);
                        }
                        return _container.GetJsonWritable(writableId);
                    }
                }
                else if (isJsonStorage)
                {
                    // Reached when isJsonStorage is set and jsonData is null; values then come
                    // from the graph's shared jsonStorage, looked up by name and objectId.
                    object stored = _container.jsonStorage.Get(name, objectId);
                    if (stored == null)
                    {
                        return null;
                    }

                    if (t == typeof(byte[]))
                    {
                        return _container.GetBytes(_container.jsonStorage.GetBinaryStorageId(name, objectId));
                    }

                    if (t.IsArray && WritableTypeConverterFactory.Instance.GetConverter(t.GetElementType()) != null)
                    {
                        WritableTypeConverter elementConverter = WritableTypeConverterFactory.Instance.GetConverter(t.GetElementType());
                        List<object> values = new List<object>();
                        foreach (string key in SplitList(stored.ToString()))
                        {
                            // Element entries are looked up under object id 0, using the full keys
                            // from the list.
                            values.Add(elementConverter.GetValueFromJson(_container.jsonStorage.Get(key, 0) as string, _container, t.GetElementType()));
                        }
                        return ToTypedArray(values, t.GetElementType());
                    }

                    WritableTypeConverter converter = WritableTypeConverterFactory.Instance.GetConverter(t);
                    if (converter != null)
                    {
                        return converter.GetValueFromJson(stored as string, _container, t);
                    }

                    if (t.IsArray && WritableHelper.IsWritable(t.GetElementType()))
                    {
                        List<object> values = new List<object>();
                        foreach (string id in SplitList(stored.ToString()))
                        {
                            values.Add(_container.GetJsonWritable(int.Parse(id)));
                        }
                        return ToTypedArray(values, t.GetElementType());
                    }

                    if (WritableHelper.IsWritable(t) || t.IsInterface)
                    {
                        return _container.GetJsonWritable(Convert.ToInt32(stored));
                    }
                }
                else
                {
                    // Id-keyed storage holds members under objectId..name, and this prefixed name
                    // is also what the catch block logs.
                    name = ConvertName(name);
                    byte[] bytes = _container.storage.Get(name);
                    if (bytes == null || bytes.Length == 0)
                    {
                        return null;
                    }

                    if (t == typeof(byte[]))
                    {
                        return _container.GetBytes((int)intConverter.GetValue(bytes, _container, typeof(int)));
                    }

                    if (t.IsArray && WritableTypeConverterFactory.Instance.GetConverter(t.GetElementType()) != null)
                    {
                        WritableTypeConverter elementConverter = WritableTypeConverterFactory.Instance.GetConverter(t.GetElementType());
                        StringConverter keyReader = new StringConverter();
                        List<object> values = new List<object>();
                        // The entry holds UTF-16 text that lists full storage keys separated by
                        // commas; each key is fetched from storage directly and decoded by the
                        // element converter.
                        foreach (string key in SplitList(keyReader.GetValue(bytes, _container, typeof(string)).ToString()))
                        {
                            values.Add(elementConverter.GetValue(_container.storage.Get(key), _container, t.GetElementType()));
                        }
                        return ToTypedArray(values, t.GetElementType());
                    }

                    WritableTypeConverter converter = WritableTypeConverterFactory.Instance.GetConverter(t);
                    if (converter != null)
                    {
                        return converter.GetValue(bytes, _container, t);
                    }

                    if (t.IsArray && WritableHelper.IsWritable(t.GetElementType()))
                    {
                        StringConverter idReader = new StringConverter();
                        List<object> values = new List<object>();
                        // Writable ids here are stored as comma-separated decimal text, not as int
                        // bytes as in the single-writable case.
                        foreach (string id in SplitList(idReader.GetValue(bytes, _container, typeof(string)).ToString()))
                        {
                            values.Add(_container.GetWritable(int.Parse(id)));
                        }
                        return ToTypedArray(values, t.GetElementType());
                    }

                    if (WritableHelper.IsWritable(t) || t.IsInterface)
                    {
                        return _container.GetWritable((int)intConverter.GetValue(bytes, _container, typeof(int)));
                    }
                }

                // Reached when no branch matched, including a present value whose type has no
                // converter and is neither writable nor an interface.
                throw new Exception(string.Format("No known way to deserialize type '{0}'", t));
            }
            catch (Exception ex)
            {
                // Logs and rethrows, so the original exception and its stack trace reach the
                // caller unchanged.
                log.Error(ex, string.Format("Error getting value '{0}' of type '{1}'", name, t.FullName));
                throw;
            }
        }

        public T GetValue<T>(string name)
        {
            return (T)GetValue(name, typeof(T));
        }

        /// <summary>
        /// The default applies only when the name is absent; a present entry goes through the full
        /// read even if it decodes to null.
        /// </summary>
        public T GetValue<T>(string name, T defaultValue)
        {
            if (!ContainsValue(name))
            {
                return defaultValue;
            }
            return GetValue<T>(name);
        }

        /// <summary>
        /// Same default rule as the generic overload, for callers that hold a Type only at run
        /// time.
        /// </summary>
        public object GetValue(string name, Type type, object defaultValue)
        {
            if (!ContainsValue(name))
            {
                return defaultValue;
            }
            return GetValue(name, type);
        }

        /// <summary>
        /// Drops empty entries, so "a,,b" gives two items, and both "" and "," give none.
        /// </summary>
        private static string[] SplitList(string value)
        {
            return value.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
        }

        /// <summary>
        /// Array.Copy casts or unboxes each object into the element type and throws if an element
        /// does not fit; two boxed ints become an int[] of length 2.
        /// </summary>
        private static Array ToTypedArray(List<object> values, Type elementType)
        {
            Array result = Array.CreateInstance(elementType, values.Count);
            Array.Copy(values.ToArray(), result, values.Count);
            return result;
        }
    }
}
