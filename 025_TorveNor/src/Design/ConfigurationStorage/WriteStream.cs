/*
 * Records the named member values of one object into the graph's shared JSON storage under the
 * stream's objectId. Add picks a form from the value's runtime type in a fixed order. Byte arrays
 * go to the graph's binary store, arrays of convertible elements are stored item by item with a
 * key list, and convertible values are stored as converter JSON text. Arrays of writables and
 * single writables are stored as ids from the graph. Unsupported types throw.
 */
using System;
using System.Collections.Generic;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Utilities.Data;

namespace TorveNor.Design.ConfigurationStorage
{
    public class WriteStream
    {
        private DataGraph graph;
        private ObjectMemoryStorage values;
        private JsonStorage jStorage;
        private int objectId;
        private readonly object _ownerObject;

        public WriteStream(DataGraph graph, int objectId, object ownerObject = null)
        {
            this.graph = graph;
            this.objectId = objectId;
            _ownerObject = ownerObject;
        }

        /// <summary>
        /// Leaves objectId at its default of 0, so Add writes under object 0.
        /// </summary>
        public WriteStream(DataGraph graph, object ownerObject = null)
        {
            this.graph = graph;
            _ownerObject = ownerObject;
            jStorage = new JsonStorage();
        }

        public void Add(string name, object value)
        {
            // Used for element keys and the error text; the top-level entry itself is stored under
            // the bare name.
            string prefixedName = objectId.ToString() + ".." + name;

            // Null is put before any type test, since GetType needs an instance.
            if (value == null)
            {
                graph.jsonStorage.Put(name, null, objectId);
                return;
            }

            Type valueType = value.GetType();

            // Checked before the element-converter branch so that a byte array is stored once as a
            // binary blob id rather than by the array branch below.
            if (valueType == typeof(byte[]))
            {
                int bytesId = graph.AddBytes(value as byte[]);
                graph.jsonStorage.Put(name, new JsonBinaryStorageObject() { BinaryStoredObjectId = bytesId }, objectId);
            }
            else if (valueType.IsArray && WritableTypeConverterFactory.Instance.GetConverter(valueType.GetElementType()) != null)
            {
                WritableTypeConverter elementConverter = WritableTypeConverterFactory.Instance.GetConverter(valueType.GetElementType());
                List<string> keys = new List<string>();
                // Numbering counts only non-null items and starts at 1; for objectId 3, name Tags
                // and items a, null, b, the keys are 3..Tags..1 and 3..Tags..2, and Tags holds
                // both joined by a comma.
                int count = 0;
                foreach (object item in value as Array)
                {
                    if (item == null)
                    {
                        continue;
                    }
                    count++;
                    string key = prefixedName + ".." + count.ToString();
                    keys.Add(key);
                    graph.jsonStorage.Put(key, elementConverter.GetJsonString(item, graph), objectId);
                }
                graph.jsonStorage.Put(name, string.Join(",", keys.ToArray()), objectId);
            }
            else if (WritableTypeConverterFactory.Instance.GetConverter(valueType) != null)
            {
                WritableTypeConverter converter = WritableTypeConverterFactory.Instance.GetConverter(valueType);
                graph.jsonStorage.Put(name, converter.GetJsonString(value, graph), objectId);
            }
            else if (valueType.IsArray && WritableHelper.IsWritable(valueType.GetElementType()))
            {
                List<string> ids = new List<string>();
                foreach (object item in value as Array)
                {
                    if (item == null)
                    {
                        continue;
                    }
                    ids.Add(graph.AddWritable(item).ToString());
                }

                // An empty list is stored as a lone comma, which splitting with empty entries
                // removed turns back into an empty array.
                if (ids.Count == 0)
                {
                    graph.jsonStorage.Put(name, ",", objectId);
                }
                else
                {
                    graph.jsonStorage.Put(name, string.Join(",", ids.ToArray()), objectId);
                }
            }
            else if (WritableHelper.IsWritable(valueType))
            {
                int writableId = graph.AddWritable(value);
                graph.jsonStorage.Put(name, writableId, objectId);
            }
            else
            {
                // Reached when the type has no converter, is not a writable, and is not an array
                // of either.
                throw new Exception("do not know how to store " + prefixedName + " of type " + valueType + " try converting to a byte[] if complex or implementing the IWritable interface");
            }
        }
    }
}
