/*
 * Lets Date values and dictionaries pass through the configuration storage's writable type
 * converters, in both a binary and a JSON form. A Date is stored as its DateTicks long: in binary,
 * the long is handed to the converter the factory supplies for long, and in JSON it is written as
 * decimal text. A dictionary is not written inline. Each one is wrapped in a private IWritable and
 * registered with the DataGraph, and only the integer key the graph returns is stored, so reading
 * needs the same graph that holds the wrapper. The wrapper saves type names, a count and numbered
 * key/value entries, and rebuilds a Dictionary from them by reflection.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace TorveNor.Utilities.ConfigurationStorage.Converters
{
    public class DateTypeConverter : TorveNor.Design.ConfigurationStorage.WritableTypeConverter
    {
        /// <summary>
        /// Long converter fetched from the factory on first use by either binary method, so the
        /// lookup happens once per converter instance.
        /// </summary>
        TorveNor.Design.ConfigurationStorage.WritableTypeConverter baseConverter;

        public object GetValue(byte[] data, TorveNor.Design.ConfigurationStorage.DataGraph graph, Type targetType)
        {
            if (baseConverter == null) baseConverter = TorveNor.Design.ConfigurationStorage.WritableTypeConverterFactory.Instance.GetObject(typeof(long));
            // The long converter decodes the bytes; targetType is not consulted, and the result is
            // always a Date.
            long l = (long)baseConverter.GetValue(data, graph, typeof(long));
            return new TorveNor.Data.DataTypes.Date()
            {
                DateTicks = l
            };
        }

        public byte[] GetBytes(object data, TorveNor.Design.ConfigurationStorage.DataGraph graph)
        {
            if (baseConverter == null) baseConverter = TorveNor.Design.ConfigurationStorage.WritableTypeConverterFactory.Instance.GetObject(typeof(long));
            return baseConverter.GetBytes((data as TorveNor.Data.DataTypes.Date).DateTicks, graph);
        }

        /// <summary>
        /// The JSON form is the tick count as decimal text, e.g. DateTicks 1234 gives "1234";
        /// GetValueFromJson parses it back with long.Parse, which throws on non-numeric text.
        /// </summary>
        public string GetJsonString(object data, TorveNor.Design.ConfigurationStorage.DataGraph graph)
        {
            return ((TorveNor.Data.DataTypes.Date)data).DateTicks.ToString();
        }

        public object GetValueFromJson(string data, TorveNor.Design.ConfigurationStorage.DataGraph graph, System.Type targetType)
        {
            long l = long.Parse(data);
            return new TorveNor.Data.DataTypes.Date()
            {
                DateTicks = l
            };
        }
    }

    class DictionaryConverter : TorveNor.Design.ConfigurationStorage.WritableTypeConverter
    {

        public object GetValue(byte[] data, TorveNor.Design.ConfigurationStorage.DataGraph graph, System.Type targetType)
        {
            // The payload is only the graph key: the first four bytes read as an int in the
            // machine's byte order, matching BitConverter.GetBytes in GetBytes.
            int key = BitConverter.ToInt32(data, 0);
            DictionaryConverter.WritableDictionary d = (DictionaryConverter.WritableDictionary)graph.GetWritable(key);

            return d.Data;
        }

        public byte[] GetBytes(object data, TorveNor.Design.ConfigurationStorage.DataGraph graph)
        {
            // Key and value types come from the first two generic arguments of the runtime type,
            // so data must be a generic type whose arguments are in key, value order, such as
            // Dictionary<string, int>.
            Type keyType = data.GetType().GetGenericArguments()[0];
            Type valueType = data.GetType().GetGenericArguments()[1];
            DictionaryConverter.WritableDictionary d = new DictionaryConverter.WritableDictionary((System.Collections.ICollection)data, keyType, valueType);

            // Registering hands the wrapper to the graph; only the returned key goes into the
            // four-byte result.
            int key = graph.AddWritable(d);
            return BitConverter.GetBytes(key);

        }

        public string GetJsonString(object data, TorveNor.Design.ConfigurationStorage.DataGraph graph)
        {
            Type keyType = data.GetType().GetGenericArguments()[0];
            Type valueType = data.GetType().GetGenericArguments()[1];
            DictionaryConverter.WritableDictionary d = new DictionaryConverter.WritableDictionary((System.Collections.ICollection)data, keyType, valueType);
            // Same wrapping as GetBytes, but the key is returned as decimal text for JSON, and
            // GetValueFromJson parses it back with int.Parse.
            return graph.AddWritable(d).ToString();
        }

        public object GetValueFromJson(string data, TorveNor.Design.ConfigurationStorage.DataGraph graph,System.Type targetType)
        {
            DictionaryConverter.WritableDictionary d = (DictionaryConverter.WritableDictionary)graph.GetWritable(int.Parse(data));
            return d.Data;
        }




        /// <summary>
        /// Carries one dictionary through the graph together with its key and value types, so Read
        /// can rebuild it from the stream alone.
        /// </summary>
        private class WritableDictionary : TorveNor.Design.ConfigurationStorage.IWritable
        {
            public WritableDictionary()
            {/*Just here for serialization*/}
            public WritableDictionary(System.Collections.ICollection data, Type keyType, Type valueType)
            {
                this.data = data;
                this.keyType = keyType;
                this.valueType = valueType;
            }
            Type keyType;
            Type valueType;
            System.Collections.ICollection data;
            public System.Collections.ICollection Data
            {
                get
                {
                    return data;
                }
            }
            #region IWritable Members

            public void Read(TorveNor.Design.ConfigurationStorage.ReadStream stream)
            {
                string keytype = stream.GetValue<string>("key_type");
                // Types are looked up by full name; a key type that cannot be found stops the read
                // with an exception.
                keyType = TypeUtilities.FindTypeByFullName(keytype, true);
                if (keyType == null)
                {
                    throw new Exception(string.Format("Type {0} was not found", keytype));
                }

                string valuetype = stream.GetValue<string>("value_type");
                if (valuetype == null)
                {
                    throw new Exception(string.Format("Type {0} was not found", valuetype));
                }

                valueType = TypeUtilities.FindTypeByFullName(valuetype, true);
                int count = stream.GetValue<int>("count");

                // Always rebuilds a Dictionary<K,V>, whatever generic collection was saved, and
                // fills it through its Add method found by reflection; Add throws on a repeated
                // key.
                Type d = typeof(System.Collections.Generic.Dictionary<,>).MakeGenericType(keyType, valueType);
                MethodInfo add = d.GetMethod("Add");
                data = (System.Collections.ICollection)Activator.CreateInstance(d);
                // Entries are read as key0/value0, key1/value1 up to count - 1, the names Save
                // writes.
                for (int i = 0; i < count; i++)
                {
                    object key = stream.GetValue("key" + i.ToString(), keyType);
                    object value = stream.GetValue("value" + i.ToString(), valueType);
              
                    add.Invoke(this.Data, new object[] { key, value });
                }
            
            }

            public void Save(TorveNor.Design.ConfigurationStorage.WriteStream stream)
            {
                // Names and order must match Read: key_type, value_type, count, then one numbered
                // pair per entry; e.g. {"a": 1, "b": 2} saves count 2, key0 "a", value0 1, key1
                // "b", value1 2.
                stream.Add("key_type", keyType.FullName);
                stream.Add("value_type", valueType.FullName);
                stream.Add("count", this.Data.Count);


                int i = 0;
                // Enumerating the dictionary yields KeyValuePair<K,V> items, so Key and Value are
                // read through that closed type's properties.
                Type d = typeof(KeyValuePair<,>).MakeGenericType(keyType, valueType);
                PropertyInfo k = d.GetProperty("Key");
                PropertyInfo v = d.GetProperty("Value");
                foreach (object o in this.Data)
                {
                    stream.Add("key" + i.ToString(), k.GetValue(o,null));
                    stream.Add("value" + i.ToString(), v.GetValue(o,null));
                    i++;
                }
            }

            #endregion
        }
    }
}
