/*
 * Writes named field values of one object into the DataGraph's shared JSON storage, each entry
 * keyed by field name and the stream's objectId. Add dispatches on the runtime type in the order
 * ReadStream reads it back: null, byte arrays as graph blobs behind a binary marker, arrays of
 * converter-backed elements, converter-backed values as JSON strings, arrays of writable objects,
 * and single writable objects as graph ids. Blobs, writables and array elements are stored first,
 * and the field then records their ids or keys.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.ConfigurationStorage.Converters;
using TorveNor.Utilities.Data;


namespace TorveNor.Design.ConfigurationStorage
{
    public class WriteStream
    {
        DataGraph graph;
        ObjectMemoryStorage values;
        JsonStorage jStorage;

        /// <summary>
        /// Stays 0 when the constructor without an id is used.
        /// </summary>
        int objectId;
        readonly object _ownerObject;


        public WriteStream(DataGraph graph, int objectId, object ownerObject = null)
        {
            this.graph = graph;
            this.objectId = objectId;
            this._ownerObject = ownerObject;
        }

        public WriteStream(DataGraph graph, object ownerObject = null)
        {
            this.graph = graph;
            this._ownerObject = ownerObject;
            jStorage = new JsonStorage();
        }

        private static WritableTypeConverter intConverter = WritableTypeConverterFactory.Instance.GetConverter(typeof(int));



        private static WritableTypeConverter stringConverter = WritableTypeConverterFactory.Instance.GetConverter(typeof(string));


        public void Add(string name, object value)
        {
            string convertedName = name;
            // The "id..name" form only builds array element keys and the error text; every Put
            // uses the plain name together with objectId.
            name = objectId + ".." + name;

            if (value == null)
            {
                // Null is stored explicitly, and ReadStream reads it back as null.
                graph.jsonStorage.Put( convertedName, null, objectId); 
            }
            else if (value.GetType() == typeof(byte[]))
            {
                // The bytes go to the graph, and the field keeps only a marker holding the
                // returned id.
                int id = graph.AddBytes(value as byte[]);

                graph.jsonStorage.Put(convertedName, new JsonBinaryStorageObject()
                                                     {
                                                         BinaryStoredObjectId = id
                                                     },  objectId);
            }
            else if (value.GetType().IsArray &&
                     WritableTypeConverterFactory.Instance.GetConverter(value.GetType().GetElementType()) != null)
            {
                WritableTypeConverter worker =
                    WritableTypeConverterFactory.Instance.GetConverter(value.GetType().GetElementType());

                StringConverter workerStringConverter = new StringConverter();

                List<String> toStore = new List<string>();

                int x = 0;
                // Null elements are skipped and the counter starts at 1. For objectId 5 and name
                // "L", {a, null, b} stores keys "5..L..1" and "5..L..2" and the list
                // "5..L..1,5..L..2".
                foreach (object o in value as Array)
                {
                    if (o != null)
                    {
                        worker.GetBytes(o, graph);
                        x++;
                        string temp = name + "..";
                        temp += x.ToString();
                        toStore.Add(temp);

                       graph.jsonStorage.Put(temp, worker.GetJsonString(o, graph), objectId);
                    }
                   
                }

                // The field's value is the comma-joined key list, so an array with no non-null
                // elements stores an empty string.
                graph.jsonStorage.Put(convertedName, string.Join(",", toStore.ToArray()), objectId);
            }
            else if (WritableTypeConverterFactory.Instance.GetConverter(value.GetType()) != null)
            {
                WritableTypeConverter worker = WritableTypeConverterFactory.Instance.GetConverter(value.GetType());

                byte[] workerBytes = worker.GetBytes(value, graph);
                
                string workerBytes1 = worker.GetJsonString(value, graph);

                // Only the converter's JSON string is stored for the field.
                graph.jsonStorage.Put(convertedName, workerBytes1, objectId); 
            }
            else if (value.GetType().IsArray && WritableHelper.IsArrayWritable(value as Array))
            {
                StringConverter workerStringConverter = new StringConverter();

                List<string> worker1 = new List<string>();

                // Null elements are skipped; every other element is added to the graph, and its id
                // is recorded.
                foreach (object o in value as Array)
                {
                    if (o != null)
                    {
                        int id = graph.AddWritable(o);
                        worker1.Add(id.ToString());
                    }
                }

                // An empty id list is stored as ",". ReadStream drops the empty entries and gets
                // zero elements.
                if (worker1.Count == 0)
                {
                    graph.jsonStorage.Put(convertedName, ",", objectId);
                }
                else
                {
                    graph.jsonStorage.Put(convertedName, string.Join(",", worker1.ToArray()), objectId);
                }
            }
            else if (WritableHelper.IsWritable(value.GetType()))
            {
                    // The object is added to the graph, and the field stores its int id.
                    int id = graph.AddWritable(value);
                    
                    graph.jsonStorage.Put(convertedName, id, objectId);
            }
            else
            {
                // Reached for types that have no converter and are neither writable nor writable
                // arrays.
                throw new LoggedException(
                    "do not know how to store " + name + " of type " + value.GetType() +
                    " try converting to a byte[] if complex or implementing the IWritable interface");
            }
        }

    }
}
