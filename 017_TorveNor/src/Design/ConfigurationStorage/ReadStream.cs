/*
 * Reads named field values back out of a DataGraph from one of three sources, chosen by the
 * constructor. The sources are the graph's shared keyed storage for an object id, a standalone
 * byte block parsed as an ObjectMemoryStorage, or a JsonStorageObject. GetValue first picks a
 * branch by source, then dispatches on the requested type in a fixed order: byte arrays as
 * references to graph-held blobs, arrays of converter-backed elements, single converter-backed
 * values, arrays of writable objects, and single writable objects resolved by id. Missing or empty
 * entries come back as null, and the default-value overloads call ContainsValue first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;

using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.ConfigurationStorage.Converters;


namespace TorveNor.Design.ConfigurationStorage
{
    public class ReadStream
    {
        DataGraph _container;
        ObjectMemoryStorage data;
        JsonStorageObject jsonData;
        bool isJsonStorage;
        /// <summary>
        /// -1 means no object id, so List falls back to data.List() and GetValue does not use the
        /// shared-storage branch.
        /// </summary>
        int objectId = -1;


        /// <summary>
        /// Reads the fields of object objectId from the graph's shared storage, where each key is
        /// the id, two dots, then the field name.
        /// </summary>
        public ReadStream(DataGraph container, int objectId)
        {
            this._container = container;
            this.objectId = objectId;
        }


        
        /// <summary>
        /// Reads from a standalone serialized block; objectId stays -1, so List and ContainsValue
        /// use this block.
        /// </summary>
        public ReadStream(DataGraph _container, byte[] dataValue)
        {
            this._container = _container;
            this.data = new ObjectMemoryStorage(dataValue, IndexLocationTypes.InMemory);
        }

        
        /// <summary>
        /// Reads from one JSON object and routes ContainsValue to it. If the object passed is null,
        /// GetValue uses the graph-wide jsonStorage branch instead.
        /// </summary>
        public ReadStream(DataGraph _container, JsonStorageObject jsonStorageObject)
        {
            this._container = _container;
            this.jsonData = jsonStorageObject;
            this.isJsonStorage = true;
        }



        

        /// <summary>
        /// Field names cached on first use and never rebuilt, so entries added to the storage
        /// afterwards are not seen.
        /// </summary>
        private string[] list;
        private string[] List
        {
            get
            {
                if (list != null)
                    return list;

                // Length of the "id.." prefix: for objectId 12 the prefix "12.." is 4 characters,
                // so key "12..Name" becomes "Name".
                int cutOffLength = objectId.ToString().Length + 2;

                if (objectId != -1)
                {

                    List<string> worker = new List<string>();
                    foreach (string s in _container.storage.List())
                    {
                        // Matching the id together with ".." stops object 1 from picking up the
                        // keys of object 12.
                        if (s.StartsWith(objectId.ToString() + ".."))
                        {
                            worker.Add(s.Substring(cutOffLength, s.Length - cutOffLength));
                        }
                    }
                    list = worker.ToArray();
                }
                else
                {
                    list = data.List();
                }

                return list;
            }
        }



        public bool ContainsValue(string name)
        {
            if (isJsonStorage)
                return jsonData.ContainsName(name);

            // In shared-storage mode, a direct Get on the prefixed key avoids building the whole
            // name list.
            if (objectId != -1)
            {
                string convertedName = ConvertName(name);

                return _container.storage.Get(convertedName) != null;
            }
            else
            {
                // With objectId -1 this checks the cached names of the in-memory block.
                return List.Contains(name);
            }
        }



        /// <summary>
        /// Builds the shared-storage key, so objectId 7 and name "Size" give "7..Size".
        /// </summary>
        private string ConvertName(string name)
        {
            return objectId.ToString() + ".." + name;
        }

        /// <summary>
        /// Every source branch tests types in the same order, and the order matters. byte[] is
        /// tested first, so a byte array is always read as a blob id rather than element by
        /// element. Array types are checked for a converter on their element type before the array
        /// type itself is looked up. A type that matches none of a branch's cases falls through to
        /// the LoggedException at the end.
        /// </summary>
        public object GetValue(string name, Type t)
        {
            try
            {
                if (data != null)
                {
                    var dataValue = data.Get(name);

                    // A missing key and a zero-length value both read as null.
                    if (dataValue == null || dataValue.Length == 0)
                        return null;

                    if (t == typeof(byte[]))
                    {
                        // The field holds only the int id of a blob kept by the graph, and the
                        // graph returns the bytes.
                        int id = (int)intConverter.GetValue(dataValue, _container, typeof(int));
                        return _container.GetBytes(id);
                    }

                    if (t.IsArray && WritableTypeConverterFactory.Instance.GetConverter(t.GetElementType()) != null)
                    {
                        WritableTypeConverter worker = WritableTypeConverterFactory.Instance.GetConverter(t.GetElementType());
                        // The array value is itself a nested block whose keys are the indexes as
                        // strings: "0", "1", and so on.
                        ObjectMemoryStorage workerStorage = new ObjectMemoryStorage(dataValue, IndexLocationTypes.InMemory);

                        
                        List<object> toReturn = new List<object>();
                        
                        // Reading stops at the first missing index, so keys "0", "1" and "3" give
                        // a two-element array. The name list is fetched again on each pass.
                        for (int x = 0; workerStorage.List().Contains(x.ToString()); x++)
                        {
                            toReturn.Add(worker.GetValue(workerStorage.Get(x.ToString()), _container, t.GetElementType()));
                        }
                        // Copying the object list into a typed array unboxes each element, and an
                        // element of another type makes Array.Copy throw.
                        Array returnArray = Array.CreateInstance(t.GetElementType(), toReturn.Count);
                        Array.Copy(toReturn.ToArray(), returnArray, toReturn.Count);
                        return returnArray;
                    }

                    if (WritableTypeConverterFactory.Instance.GetConverter(t) != null)
                    {
                        return WritableTypeConverterFactory.Instance.GetConverter(t).GetValue(dataValue, _container, t);
                    }

                    if (t.IsArray && WritableHelper.IsWritable(t.GetElementType()))
                    {
                        // Writable arrays use the InStorage index location, and each indexed entry
                        // holds the int id of an object kept by the graph.
                        ObjectMemoryStorage workerStorage = new ObjectMemoryStorage(dataValue, IndexLocationTypes.InStorage);
                        List<object> toReturn = new List<object>();
                        int x = 0;
                        while (workerStorage.List().Contains(x.ToString()))
                        {
                            toReturn.Add(_container.GetWritable((int)intConverter.GetValue(workerStorage.Get(x.ToString()), _container, typeof(int))));
                            x++;
                        }
                        Array returnArray = Array.CreateInstance(t.GetElementType(), toReturn.Count);
                        Array.Copy(toReturn.ToArray(), returnArray, toReturn.Count);
                        
                        return returnArray;
                    }
                    else if (WritableHelper.IsWritable(t))
                    {
                        // A single writable object is stored as its int id, and the graph rebuilds
                        // it.
                        int id = (int)intConverter.GetValue(dataValue, _container, typeof(int));
                        return _container.GetWritable(id);
                    }

                }
                else if (jsonData != null)
                {
                    // Absent names and explicit null values both give null.
                    if (!jsonData.ContainsName(name))
                        return null;
                    var dataValue = jsonData.V[name];
                    
                    if(dataValue == null)
                        return null;
                    
                    if (t == typeof(byte[]))
                    {
                        // The blob id comes from the JSON object's binary marker rather than from
                        // parsing the value.
                        int id = jsonData.GetBinaryObjectId(name);
                        return _container.GetBytes(id);
                    }
                    
                    if (t.IsArray && WritableTypeConverterFactory.Instance.GetConverter(t.GetElementType()) != null)
                    {
                        WritableTypeConverter converter = WritableTypeConverterFactory.Instance.GetConverter(t.GetElementType());
                        
                        List<object> toReturn = new List<object>();
                        // The value is a comma-separated list of element keys, such as
                        // "5..Items..1" as written by WriteStream. Each key is looked up again in
                        // the same JSON object and parsed by the element converter.
                        foreach (string s in dataValue.ToString().Split(new []{','}, StringSplitOptions.RemoveEmptyEntries)) 
                        {
                            toReturn.Add(converter.GetValueFromJson(jsonData.GetValue(s) as string, _container, t.GetElementType()));
                        }
                        
                        Array returnArray = Array.CreateInstance(t.GetElementType(), toReturn.Count);
                        Array.Copy(toReturn.ToArray(), returnArray, toReturn.Count);
                        return returnArray;
                    }

                    if (WritableTypeConverterFactory.Instance.GetConverter(t) != null)
                    {
                        // The value is passed as a string, so a JSON value that is not a string
                        // reaches the converter as null.
                        return WritableTypeConverterFactory.Instance.GetConverter(t).GetValueFromJson(dataValue as string, _container, t);
                    }
                    
                    if (t.IsArray && WritableHelper.IsWritable(t.GetElementType()))
                    {
                        List<object> toReturn = new List<object>();
                        
                        // Entries are graph ids. Empty entries are dropped, so the "," that
                        // WriteStream writes for an empty array gives zero elements.
                        foreach (string s in dataValue.ToString().Split(new []{','}, StringSplitOptions.RemoveEmptyEntries))
                        {
                            toReturn.Add(_container.GetJsonWritable(int.Parse(s)));
                        }

                        Array returnArray = Array.CreateInstance(t.GetElementType(), toReturn.Count);
                        Array.Copy(toReturn.ToArray(), returnArray, toReturn.Count);
                        return returnArray;
                    }
                    else if (WritableHelper.IsWritable(t))
                    {
                        int id = 0;
                        
                        try
                        {
                            // Convert.ToInt32 accepts both numeric values and numeric strings; any
                            // failure is rethrown wrapped together with the offending value.
                            id = Convert.ToInt32(dataValue);
                        }
                        catch(Exception ex)
                        {
                            throw new LoggedException(string.Format("Error converting object data '{0}' to integer", dataValue), ex);
                        }
                        
                        return _container.GetJsonWritable(id);
                    }

                }
                else if (isJsonStorage)
                {
                    // Reads through the graph-wide JSON storage, keyed by field name and this
                    // stream's objectId.
                    var dataValue = _container.jsonStorage.Get(name, objectId);
                    if (dataValue == null)
                        return null;
                    
                    if (t == typeof(byte[]))
                    {
                        int id = _container.jsonStorage.GetBinaryStorageId(name, objectId);
                        return _container.GetBytes(id);
                    }
                    
                    if (t.IsArray && WritableTypeConverterFactory.Instance.GetConverter(t.GetElementType()) != null)
                    {
                        WritableTypeConverter converter = WritableTypeConverterFactory.Instance.GetConverter(t.GetElementType());
                        
                        List<object> toReturn = new List<object>();
                        foreach (string s in dataValue.ToString().Split(new []{','}, StringSplitOptions.RemoveEmptyEntries))
                        {
                            // Element keys are looked up with object id 0, not this stream's id.
                            toReturn.Add(converter.GetValueFromJson(_container.jsonStorage.Get(s, 0) as string, _container, t.GetElementType()));
                        }
                        
                        Array returnArray = Array.CreateInstance(t.GetElementType(), toReturn.Count);
                        Array.Copy(toReturn.ToArray(), returnArray, toReturn.Count);
                        return returnArray;
                    }

                    if (WritableTypeConverterFactory.Instance.GetConverter(t) != null)
                    {
                        return WritableTypeConverterFactory.Instance.GetConverter(t).GetValueFromJson(dataValue as string, _container, t);
                    }
                    
                    if (t.IsArray && WritableHelper.IsWritable(t.GetElementType()))
                    {
                        List<object> toReturn = new List<object>();
                        
                        foreach (string s in dataValue.ToString().Split(new []{','}, StringSplitOptions.RemoveEmptyEntries))
                        {
                            toReturn.Add(_container.GetJsonWritable(int.Parse(s)));
                        }

                        Array returnArray = Array.CreateInstance(t.GetElementType(), toReturn.Count);
                        Array.Copy(toReturn.ToArray(), returnArray, toReturn.Count);
                        return returnArray;
                    }
                    else if (WritableHelper.IsWritable(t))
                    {
                        // Unlike the JSON-object branch, a failed conversion here is not wrapped,
                        // so the outer catch logs it.
                        int id = Convert.ToInt32(dataValue);
                        return _container.GetJsonWritable(id);
                    }


                }
                else
                {
                    // Because name is reassigned here, the error log below reports the prefixed
                    // key.
                    name = ConvertName(name);


                    var dataValue = _container.storage.Get(name);

                    if (dataValue == null || dataValue.Length == 0)
                        return null;

                    if (t == typeof(byte[]))
                    {
                        int id = (int)intConverter.GetValue(dataValue, _container, typeof(int));
                        return _container.GetBytes(id);
                    }

                    if (t.IsArray && WritableTypeConverterFactory.Instance.GetConverter(t.GetElementType()) != null)
                    {
                        WritableTypeConverter worker = WritableTypeConverterFactory.Instance.GetConverter(t.GetElementType());
                        List<object> toReturn = new List<object>();

                        StringConverter sc = new StringConverter();

                        // The stored value is a UTF-16 string of comma-separated full storage
                        // keys, and each key is read directly from the graph's storage.
                        foreach (string s in sc.GetValue(dataValue, _container, typeof(string)).ToString().Split(new []{','}, StringSplitOptions.RemoveEmptyEntries))
                        {
                            toReturn.Add(worker.GetValue(_container.storage.Get(s), _container, t.GetElementType()));
                        }

                        Array returnArray = Array.CreateInstance(t.GetElementType(), toReturn.Count);
                        Array.Copy(toReturn.ToArray(), returnArray, toReturn.Count);
                        return returnArray;
                    }
                    if (WritableTypeConverterFactory.Instance.GetConverter(t) != null)
                    {
                        return WritableTypeConverterFactory.Instance.GetConverter(t).GetValue(dataValue, _container, t);
                    }

                    if (t.IsArray && WritableHelper.IsWritable(t.GetElementType()))
                    {
                        List<object> toReturn = new List<object>();

                        StringConverter sc = new StringConverter();
                        
                        foreach (string stemp in sc.GetValue(dataValue, _container, typeof(string)).ToString().Split(new []{','}, StringSplitOptions.RemoveEmptyEntries)) 
                        {
                            // Each entry is parsed as a graph id; a non-numeric entry throws
                            // FormatException, which the outer catch logs.
                            toReturn.Add(_container.GetWritable(int.Parse(stemp)));
                            
                        }
                        
                        Array returnArray = Array.CreateInstance(t.GetElementType(), toReturn.Count);
                        Array.Copy(toReturn.ToArray(), returnArray, toReturn.Count);
                        return returnArray;
                    }
                    else if (WritableHelper.IsWritable(t))
                    {
                        int id = (int)intConverter.GetValue(dataValue, _container, typeof(int));
                        return _container.GetWritable(id);
                    }
                }
                // Reached when no case handles t, including when a source branch was taken but
                // none of its type tests matched.
                throw new LoggedException(String.Format("No known way to deserialize type '{0}'", t));
            }
            catch (LoggedException)
            {
                throw;
            }
            catch (Exception ex)
            {
                log.Error(ex, String.Format("Error getting value '{0}' of type '{1}'", name, t.FullName));
                throw;
            }
        }

        /// <summary>
        /// Decodes stored int ids; it is fetched from the factory once, when the class is first
        /// used.
        /// </summary>
        private static WritableTypeConverter intConverter = WritableTypeConverterFactory.Instance.GetConverter(typeof(int));



        /// <summary>
        /// A missing value returns null, which throws when T is a non-nullable value type.
        /// </summary>
        public T GetValue<T>(string name)
        {
            return (T)GetValue(name, typeof(T));
        }

        /// <summary>
        /// The default is used only when the name is absent; a value that is present but empty
        /// still returns null.
        /// </summary>
        public T GetValue<T>(string name, T defaultValue)
        {
            if (!ContainsValue(name))
            {
                return defaultValue;
            }
            return GetValue<T>(name);
        }
        
        public object GetValue(string name, Type type, object defaultValue)
        {
            if (!ContainsValue(name))
            {
                return defaultValue;
            }
            return GetValue(name, type);
        }
        
        /// <summary>
        /// Shared by all instances and written to only from GetValue's catch block.
        /// </summary>
        private static Log log = new Log("Utilities");
    }
}
