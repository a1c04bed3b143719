/*
 * Converts an object graph to stored records and back. For serialization, AddWritable gives each
 * object an integer id and pushes it on a stack. StartSerializer then pops each object and writes
 * its type name, followed by either a binary payload or member data through WriteStream. This goes
 * into a JsonStorage and, for binary payloads, also into an ObjectMemoryStorage. For
 * deserialization, the constructor detects the format, finds the top object's id and creates empty
 * shells through GetObjectShell or GetObjectShellJson. It fills pending ids until none remain,
 * then calls ReadComplete. The two id maps make shared and cyclic references resolve to one
 * instance.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Utilities;
using TorveNor.Utilities.ConfigurationStorage;
using TorveNor.Utilities.Data;
using TorveNor.Utilities.Static;

namespace TorveNor.Design.ConfigurationStorage
{
    public class DataGraph
    {
        /// <summary>
        /// Index type given to every ObjectMemoryStorage this class creates.
        /// </summary>
        internal static IndexLocationTypes INDEX_TYPE = IndexLocationTypes.InMemory;
        /// <summary>
        /// Record holding the top object's id: a plain key in the keyed store, and a field read at
        /// object 0 in the JSON store.
        /// </summary>
        private static String TOP = "_TOPOBJECT";
        /// <summary>
        /// In the keyed store these suffixes follow the object id, so object 3 uses "3_TYPENAME",
        /// "3_BINARYSERIALIZATION" and "3_TYPEDATA". In JSON they are field names stored under the
        /// object's id.
        /// </summary>
        private static String TYPENAMESUFFIX = "_TYPENAME";
        private static String TYPEDATASUFFIX = "_TYPEDATA";
        private static String BINARYSERIALIZATIONSUFFIX = "_BINARYSERIALIZATION";
        private object topObject;


        /// <summary>
        /// Shared converters that encode the top id and type names in the keyed format.
        /// </summary>
        private static WritableTypeConverter intConverter = WritableTypeConverterFactory.Instance.GetObject(typeof(int));
        private static WritableTypeConverter stringConverter = WritableTypeConverterFactory.Instance.GetObject(typeof(string));
        /// <summary>
        /// Per-type caches of attribute lookups, shared by all graphs and never cleared.
        /// </summary>
        private static SyncDictionary<Type, bool> writableAttributes = new SyncDictionary<Type, bool>();
        private static SyncDictionary<Type, bool> dataContractAttributes = new SyncDictionary<Type, bool>();
        /// <summary>
        /// Memo for GetProfilerTarget; the flag is set even when no method was found.
        /// </summary>
        private static bool hasBeenFetched = false;
        private static MethodInfo mi;
        private static Log log = new Log("Utilities");

        /// <summary>
        /// Each thread has its own policy, starting at Inherit as the first enum value. The
        /// deserializers set it for one read and restore the old value in finally, so a nested read
        /// on the same thread leaves the outer policy intact.
        /// </summary>
        [ThreadStatic]
        private static DataGraph.ReferenceUpdatePolicy UpdatePolicy;

        /// <summary>
        /// Reads with no known top object, so the top object is created from its stored type name.
        /// </summary>
        public DataGraph(byte[] bytes, DataGraph.ReferenceUpdatePolicy forceReferenceUpdates)
            : this(bytes, null, forceReferenceUpdates)
        {
        }

        public DataGraph(byte[] bytes, object topObject, DataGraph.ReferenceUpdatePolicy forceReferenceUpdates)
            : this(bytes, topObject, true, forceReferenceUpdates)
        {
        }

        /// <summary>
        /// Set to true, which makes StartSerializer skip the keyed-only records and makes
        /// OutputValue return the JSON form.
        /// </summary>
        private bool useJsonStorage = true;
        /// <summary>
        /// The byte layout picks the JSON or keyed reader. With deserialize false the storage is
        /// only loaded, so records can be fetched later through GetWritable, GetJsonWritable or
        /// GetBytes without walking the graph.
        /// </summary>
        public DataGraph(byte[] bytes, object topObject, bool deserialize, DataGraph.ReferenceUpdatePolicy forceReferenceUpdates)
        {
            if (JsonStorage.IsJsonStorage(bytes))
            {
                this.jsonStorage = new JsonStorage(bytes, this, topObject);

                if (deserialize)
                {
                    StartJsonDeserializer(topObject, forceReferenceUpdates);
                }
            }
            else
            {
                // Keyed bytes replace the default empty store.
                this.storage = new ObjectMemoryStorage(bytes, INDEX_TYPE);
                if (deserialize)
                {
                    StartDeserialzer(topObject, forceReferenceUpdates);
                }
            }
        }
        /// <summary>
        /// Copies the JsonStorage's otherData blobs into both id maps and into the keyed store
        /// under their id strings. This lets GetBytes find the binary payloads that JSON records
        /// point to; the graph is then read with no known top object.
        /// </summary>
        public DataGraph(JsonStorage storage, DataGraph.ReferenceUpdatePolicy forceReferenceUpdates)
        {
            this.jsonStorage = storage;
            foreach (KeyValuePair<int, byte[]> obj in jsonStorage.otherData)
            {
                objectsToIDs[obj.Value] = obj.Key;
                idsToObjects[obj.Key] = obj.Value;
                this.storage.Put(obj.Key.ToString(), obj.Value);
            }

            StartJsonDeserializer(null, forceReferenceUpdates);
        }
        public DataGraph(object w)
            : this(w, true)
        {

        }
        /// <summary>
        /// Objects that have an id but have not been written yet; any object passed to AddWritable
        /// during writing lands here.
        /// </summary>
        private Stack<object> toSerialize = new Stack<object>();
        /// <summary>
        /// Ids of shells that exist but have not been filled yet.
        /// </summary>
        private Stack<int> toDeserialize = new Stack<int>();
        /// <summary>
        /// Last id handed out; starting at -1 makes the first id 0.
        /// </summary>
        private int counter = -1;
        /// <summary>
        /// Uses reference equality, so two distinct objects that compare equal still get separate
        /// ids.
        /// </summary>
        internal Dictionary<object, int> objectsToIDs = new Dictionary<object, int>(new ReferenceComparitor());
        internal Dictionary<int, object> idsToObjects = new Dictionary<int, object>();
        /// <summary>
        /// Objects whose ReadComplete runs after the whole graph has been read.
        /// </summary>
        private List<IReadComplete> objectsToFinalize = new List<IReadComplete>();
        private bool indexAfterSerialize = true;

        /// <summary>
        /// Equals compares references with ==, but the hash comes from the object's own
        /// GetHashCode. That is why StartSerializer falls back to a linear scan when a lookup
        /// misses.
        /// </summary>
        private class ReferenceComparitor : IEqualityComparer<object>
        {
            public bool Equals(object x, object y)
            {
                return x == y;
            }

            public int GetHashCode(object obj)
            {
                return obj.GetHashCode();
            }
        }
        internal ObjectMemoryStorage storage = new ObjectMemoryStorage(INDEX_TYPE, AutoReindexTypes.None, 100, 100);
        internal JsonStorage jsonStorage = new JsonStorage();

        public enum InSerializer
        {
            No,
            Yes,
            Ignore
        }

        /// <summary>
        /// Inherit keeps the thread's current policy; NoUpdate and ForceUpdate replace it for the
        /// length of one read.
        /// </summary>
        public enum ReferenceUpdatePolicy
        {
            Inherit,
            NoUpdate,
            ForceUpdate
        }


        /// <summary>
        /// Tally of objects written per full type name, used only in the message logged when
        /// storage grows too large.
        /// </summary>
        SyncDictionary<String, CounterStorage> counts = new SyncDictionary<String, CounterStorage>();
        internal class CounterStorage
        {
            internal int value;
            internal String className;
        }
        /// <summary>
        /// The top object is registered first, so on a new graph it gets id 0 and that id is stored
        /// under TOP. StartSerializer then writes it and everything registered after it.
        /// </summary>
        public DataGraph(object w, bool index)
        {
            this.indexAfterSerialize = index;
            this.topObject = w;
            int ao = this.AddWritable(w);
            jsonStorage.Put(TOP, ao, ao);
            StartSerializer();
        }
        /// <summary>
        /// Per-type instance counts and byte totals, filled only when info logging is on.
        /// </summary>
        Dictionary<Type, StorageInfo> storageCount = new Dictionary<Type, StorageInfo>();
        private class StorageInfo : IComparable
        {
            int count;
            long totalSize;
            Type className;
            public StorageInfo(int count, Type className)
            {
                this.count = count;
                this.className = className;
            }
            public int Count
            {
                get
                {
                    return this.count;
                }
                set
                {
                    this.count = value;
                }
            }
            public long TotalSize
            {
                get
                {
                    return this.totalSize;
                }
                set
                {
                    this.totalSize = value;
                }
            }
            public Type ClassName
            {
                get
                {
                    return this.className;
                }
                set
                {
                    this.className = value;
                }
            }

            /// <summary>
            /// Compares by Count alone, so LogStorageStats lists types in ascending instance count.
            /// Any object that is not a StorageInfo compares as equal.
            /// </summary>
            public int CompareTo(object obj)
            {
                if (obj is StorageInfo)
                {
                    return this.Count.CompareTo((obj as StorageInfo).Count);
                }
                return 0;
            }
        }
        private void StartSerializer()
        {
            if (!useJsonStorage)
            {
                this.storage.Data = this;
                this.storage.Put("StoreFlat", new byte[0]);
            }
            this.jsonStorage.Data = this;
            // Marks the flat layout on record 0; readers check for "StoreFlat".
            this.jsonStorage.Put("StoreFlat", null, 0);
            try
            {
                // Last in, first out: the loop ends only when every registered object has been
                // written once.
                while (this.toSerialize.Count > 0)
                {
                    object o = this.toSerialize.Pop();
                    CounterStorage cs = null;
                    if (!counts.TryGetValue(o.GetType().FullName, out cs))
                    {
                        cs = new CounterStorage() { className = o.GetType().FullName };
                        counts[cs.className] = cs;
                    }
                    cs.value++;
                    // BeforeWrite runs before anything about the object is recorded, so the object
                    // can prepare its state.
                    if (o is IBeforeWrite)
                    {
                        ((IBeforeWrite)o).BeforeWrite();
                    }
                    int objectId = Int32.MinValue;
                    // A miss in the hash lookup is retried by scanning every entry for the same
                    // reference.
                    if (!objectsToIDs.TryGetValue(o, out objectId))
                    {
                        log.Warn($"Problem seralizing object {o} of type {o.GetType().FullName}.  Possible equals problem.");
                        foreach (var item in this.objectsToIDs)
                        {
                            if (o == item.Key)
                            {
                                objectId = item.Value;
                                break;
                            }
                        }
                        if (objectId == Int32.MinValue)
                        {
                            throw new LoggedException($"Problem seralizing object {o} of type {o.GetType().FullName}.  Possible equals problem.");
                        }
                    }
                    if (!useJsonStorage)
                    {
                        this.storage.Put(objectId.ToString() + TYPENAMESUFFIX, DataGraph.stringConverter.GetBytes(o.GetType().AssemblyQualifiedName, this));
                    }
                    // The assembly-qualified type name is stored for every object so the reader
                    // can recreate it with FindTypeByFullName.
                    this.jsonStorage.Put(TYPENAMESUFFIX, o.GetType().AssemblyQualifiedName, objectId);
                    // Types with a registered serializer, or with no IWritable, WritableAttribute
                    // or DataContractAttribute, are stored as one opaque payload instead of member
                    // by member.
                    if (this.NeedsBinarySerialization(o.GetType()))
                    {
                        this.storage.Put(objectId.ToString() + BINARYSERIALIZATIONSUFFIX, new byte[] { 1 });
                        byte[] writableData = SerializeData(o);
                        this.storage.Put(objectId.ToString() + TYPEDATASUFFIX, writableData);
                        this.jsonStorage.Put(BINARYSERIALIZATIONSUFFIX, 1, objectId);

                        // The JSON side stores the payload as a separate byte record registered
                        // through AddBytes, and references it by that record's id.
                        int typeDataId = AddBytes(SerializeData(o));
                        jsonStorage.Put(TYPEDATASUFFIX, new JsonBinaryStorageObject() { BinaryStoredObjectId = typeDataId, Id = 0 }, objectId);
                        // The payload length feeds the per-type size statistics.
                        this.SetConfigurationValue(o, writableData.Length);
                    }
                    else
                    {
                        // The WriteStream is tied to this graph and objectId, so member writes are
                        // recorded against this object.
                        WriteStream writeData = new WriteStream(this, objectId, o);
                        this.SetConfigurationValue(o, 0);
                        if (o is IWritable)
                        {
                            ((IWritable)o).Save(writeData);
                            // Save runs first and WritableHelper second, in the same order as Read
                            // then ReadObject on the read side.
                            WritableHelper.WriteObject(o, writeData);
                        }
                        else if (DataGraph.HasWritableAttribute(o.GetType()))
                        {
                            WritableHelper.WriteObject(o, writeData);
                        }
                        else if (DataGraph.HasDataContractAttribute(o.GetType()))
                        {
                            WritableHelper.WriteDataContractObject(o, writeData);
                        }
                    }

                    // Checked after each object against the keyed store's size. A MaxSize of 100
                    // or below turns the check off; the default is 40,000,000.
                    if (MaxSize > 100 && this.storage.StorageSize > MaxSize)
                    {
                        throw new StorageToLargeException();
                    }
                }

            } catch (StorageToLargeException ex)
            {
                // Logs the per-type tally so the cause of the size can be seen, then wraps the
                // error with the top object's type.
                log.Info("Contents: " + Environment.NewLine + string.Join(Environment.NewLine, counts.Values.Select(v => v.className + " = " + v.value).ToArray()));
                throw new LoggedException("object is too large, stopping saving = " + topObject.GetType(), ex);
            }
        }
        /// <summary>
        /// Looks the attribute up once per type and caches the result; inherit is true, so an
        /// attribute on a base class also counts.
        /// </summary>
        private static bool HasWritableAttribute(Type t)
        {
            bool val = false;
            if (writableAttributes.TryGetValue(t, out val))
            {
                return val;
            }
            val = t.GetCustomAttributes(typeof(WritableAttribute), true).Length > 0;
            
            writableAttributes[t] = val;
            return val;
        }
        /// <summary>
        /// Same cached lookup as HasWritableAttribute, for DataContractAttribute.
        /// </summary>
        private static bool HasDataContractAttribute(Type t)
        {
            bool val = false;
            if (dataContractAttributes.TryGetValue(t, out val))
            {
                return val;
            }
            val = t.GetCustomAttributes(typeof(DataContractAttribute), true).Length > 0;

            dataContractAttributes[t] = val;
            return val;
        }

        /// <summary>
        /// Does nothing unless info logging is on. The first object of a type creates an entry with
        /// count 1; later ones increment the count and add their size.
        /// </summary>
        private void SetConfigurationValue(object o, int sizeStored)
        {
            if (!log.IsInfoEnabled)
            {
                return;
            }
            StorageInfo inf = null;
            if (this.storageCount.TryGetValue(o.GetType(), out inf))
            {
                inf.Count = inf.Count + 1;
                this.storageCount[o.GetType()] = inf;
                inf.TotalSize += sizeStored;
            }
            else
            {
                inf = new StorageInfo(1, o.GetType());
                this.storageCount[o.GetType()] = inf;
                inf.TotalSize = sizeStored;
            }
        }

        /// <summary>
        /// Finds a method by name on a type located by full name, only on the first call. Later
        /// calls return the cached MethodInfo, or null if the lookup found nothing.
        /// </summary>
        private static MethodInfo GetProfilerTarget()
        {
            if (hasBeenFetched)
            {
                return mi;
            }
            Type type = TypeUtilities.FindTypeByFullName("TorveNor.Utilities.Profiler.ProfilerService", true);
            if (type != null)
            {
                mi = type.GetMethod("QuickAddDetail");
            }
            hasBeenFetched = true;
            return mi;
        }
        /// <summary>
        /// A serializer registered for the exact runtime type takes priority; otherwise the general
        /// SerializationUtilities path is used.
        /// </summary>
        private static byte[] SerializeData(object o)
        {
            IWritableSerialzer typeSerializer = WritableSerializationRegistry.GetSerializer(o.GetType());
            if (typeSerializer != null)
            {
                return typeSerializer.Write(o);
            }

            return SerializationUtilities.SerializeData(o);
        }

        /// <summary>
        /// Reads a JSON-format graph by filling shells from the pending-id stack, with the thread's
        /// update policy temporarily replaced.
        /// </summary>
        private void StartJsonDeserializer(object topObj, DataGraph.ReferenceUpdatePolicy forceReferenceUpdates)
        {
            DataGraph.ReferenceUpdatePolicy oldReadPolicy = UpdatePolicy;
            if (forceReferenceUpdates != DataGraph.ReferenceUpdatePolicy.Inherit)
            {
                UpdatePolicy = forceReferenceUpdates;
            }
            try
            {
                // The top object's id is stored under TOP on record 0.
                int top = Convert.ToInt32(jsonStorage.Get(TOP, 0));
                // The caller's object is reused only when the top record is not binary, because
                // binary objects are rebuilt whole from their payload.
                if (topObj != null && jsonStorage.Get(BINARYSERIALIZATIONSUFFIX, top) == null)
                {
                    this.idsToObjects[top] = topObj;
                    if (topObj is IReadComplete)
                    {
                        // Inserting at the front runs ReadComplete in reverse order of
                        // registration. For example, top A then shells B and C gives [C, B, A], so
                        // A completes last.
                        this.objectsToFinalize.Insert(0, (IReadComplete)topObj);
                    }
                    this.objectsToIDs[topObj] = top;
                    this.toDeserialize.Push(top);
                    this.topObject = topObj;
                }
                else
                {
                    this.topObject = this.GetObjectShellJson(top);
                }

                // Failures throw by default; the top object may choose to have per-object failures
                // ignored instead.
                SerializationFaultPolicy readFaultPolicy = SerializationFaultPolicy.ThrowException;
                if (this.topObject is ISerializationFaultPolicyBehavior)
                {
                    readFaultPolicy = ((ISerializationFaultPolicyBehavior)this.topObject).GetDeserializationFaultBehavior();
                }

                // With the flat layout the stream reads by object id through this graph; otherwise
                // it reads the object's own JsonStorageObject.
                bool flat = jsonStorage.Get("StoreFlat", top) != null;

                // GetObjectShellJson pushes every new non-binary shell, so the loop keeps going
                // until all reachable shells are filled.
                while (this.toDeserialize.Count > 0)
                {
                    int objectId = this.toDeserialize.Pop();
                    object o = this.idsToObjects[objectId];
                    
                    if (o is IBeforeRead)
                    {
                        ((IBeforeRead)o).BeforeRead();
                    }
                    ReadStream read = null;
                    if (flat)
                    {
                        read = new ReadStream(this, objectId);
                    }
                    else
                    {
                        JsonStorageObject jsobject = this.jsonStorage.GetJsonStorageObject(objectId);
                        read = new ReadStream(this, jsobject);
                    }
                    try
                    {
                        // IWritable types run their own Read first and then the attribute-driven
                        // reader, the same order as on save.
                        if (o is IWritable)
                        {
                            ((IWritable)o).Read(read);
                            WritableHelper.ReadObject(o, read);
                        }
                        else if (o.GetType().GetCustomAttributes(typeof(WritableAttribute), true).Length > 0)
                        {
                            WritableHelper.ReadObject(o, read);
                        }
                        else if (o.GetType().GetCustomAttributes(typeof(DataContractAttribute), true).Length > 0)
                        {
                            WritableHelper.ReadDataContractObject(o, read);
                        }
                    }
                    catch (Exception ex)
                    {
                        // When failures are ignored, the object stays partly filled and the loop
                        // moves on. The message names the type of the topObj argument, or nothing
                        // when that argument is null.
                        if (readFaultPolicy == SerializationFaultPolicy.ThrowException)
                        {
                            throw new LoggedException("could not read object " + (topObj == null ? "" : topObj.GetType().Name), ex);
                        }
                        else
                        {
                            log.Info(ex, "[IGNORED] could not read object " + (topObj == null ? "" : topObj.GetType().Name));
                        }
                    }
                }
                // Runs only after every queued object has been read, so references between objects
                // are in place.
                foreach (IReadComplete obj in this.objectsToFinalize)
                {
                    if (obj != null)
                    {
                        obj.ReadComplete();
                    }
                }
            }
            finally
            {
                DataGraph.UpdatePolicy = oldReadPolicy;
            }
        }
        public static bool ForceReferenceUpdates
        {
            get
            {
                return DataGraph.UpdatePolicy == DataGraph.ReferenceUpdatePolicy.ForceUpdate;
            }
        }
        /// <summary>
        /// Same flow as StartJsonDeserializer, but reads the keyed format, where every record is a
        /// string key holding bytes.
        /// </summary>
        private void StartDeserialzer(object topObj, DataGraph.ReferenceUpdatePolicy forceReferenceUpdates)
        {
            DataGraph.ReferenceUpdatePolicy oldReadPolicy = DataGraph.UpdatePolicy;
            if(forceReferenceUpdates != DataGraph.ReferenceUpdatePolicy.Inherit)
            {
                DataGraph.UpdatePolicy = forceReferenceUpdates;
            }
            try
            {
                // only need to index the whole data file
                if (this.storage.Get("NeedsIndexing") != null)
                {
                    this.storage.Reindex(true);
                }
                byte[] topb = this.storage.Get(TOP);
                // The top id is stored as bytes and decoded with the shared int converter.
                int top = (int)intConverter.GetValue(topb, this, null);
                // As in the JSON reader, the caller's object is reused only when the top record
                // has no binary marker.
                if (topObj != null && this.storage.Get(top.ToString() + BINARYSERIALIZATIONSUFFIX) == null)
                {
                    this.idsToObjects[top] = topObj;
                    if (topObj is IReadComplete)
                    {
                        this.objectsToFinalize.Insert(0, (IReadComplete)topObj);
                    }
                    this.objectsToIDs[topObj] = top;
                    this.toDeserialize.Push(top);
                    this.topObject = topObj;
                }
                else
                {
                    this.topObject = this.GetObjectShell(top);
                }

                SerializationFaultPolicy readFaultPolicy = SerializationFaultPolicy.ThrowException;
                if (this.topObject is ISerializationFaultPolicyBehavior)
                {
                    readFaultPolicy = ((ISerializationFaultPolicyBehavior)this.topObject).GetDeserializationFaultBehavior();
                }
                
                // Flat layout is marked by the presence of the "StoreFlat" key.
                bool flat = this.storage.Get("StoreFlat") != null;

                while (this.toDeserialize.Count > 0)
                {
                    int objectId = this.toDeserialize.Pop();
                    object o = this.idsToObjects[objectId];
                    if (o is IBeforeRead)
                    {
                        ((IBeforeRead)o).BeforeRead();
                    }
                    ReadStream read = null;
                    if (flat)
                    {
                        read = new ReadStream(this, objectId);
                    }
                    else
                    {
                        // In the non-flat layout each object's member data sits under
                        // "<id>_TYPEDATA".
                        byte[] data = this.storage.Get(objectId.ToString() + TYPEDATASUFFIX);
                        read = new ReadStream(this, data);
                    }
                    try
                    {
                        if (o is IWritable)
                        {
                            ((IWritable)o).Read(read);
                            WritableHelper.ReadObject(o, read);
                        }
                        else if (o.GetType().GetCustomAttributes(typeof(WritableAttribute), true).Length > 0)
                        {
                            WritableHelper.ReadObject(o, read);
                        }
                        else if (o.GetType().GetCustomAttributes(typeof (DataContractAttribute), true).Length > 0)
                        {
                            WritableHelper.ReadDataContractObject(o, read);
                        }
                    }
                    catch (Exception ex)
                    {
                        if (readFaultPolicy == SerializationFaultPolicy.ThrowException)
                        {
                            throw new LoggedException("could not read object " + (topObj == null ? "" : topObj.GetType().Name), ex);
                        }
                        else
                        {
                            log.Info(ex, "[IGNORED] could not read object " + (topObj == null ? "" : topObj.GetType().Name));
                        }
                    }
                }
                foreach (IReadComplete obj in this.objectsToFinalize)
                {
                    if (obj != null)
                    {
                        obj.ReadComplete();
                    }
                }
            }
            finally
            {
                DataGraph.UpdatePolicy = oldReadPolicy;
            }
        }

        /// <summary>
        /// Uses the same serializer choice as SerializeData, so a payload is read back by the
        /// serializer that wrote it.
        /// </summary>
        private object DeserializeData(byte[] data, Type type)
        {
            IWritableSerialzer typeSerializer = WritableSerializationRegistry.GetSerializer(type);
            if (typeSerializer != null)
            {
                return typeSerializer.Deseralize(type, data);
            }

            return SerializationUtilities.DeserializeData(data, type);
        }

        /// <summary>
        /// Returns the single instance for an id, creating it on first request.
        /// </summary>
        private object GetObjectShellJson(int id)
        {
            // A known id returns the same instance, which keeps shared references and cycles
            // pointing at one object.
            if (idsToObjects.ContainsKey(id))
            {
                return idsToObjects[id];
            }

            string typeName = jsonStorage.Get(TYPENAMESUFFIX, id) as string;
            Type type = TypeUtilities.FindTypeByFullName(typeName, true);
            
            if (type == null)
            {
                throw new LoggedException(string.Format("Type '{0}' was not found", typeName));
            }

            object obj;
            // Without a binary marker the type must have a parameterless constructor; the empty
            // shell is queued for filling. Otherwise the payload's byte record id is looked up and
            // the object is rebuilt whole, without being queued.
            if (this.jsonStorage.Get(BINARYSERIALIZATIONSUFFIX, id) == null)
            {
                try
                {
                    obj = Activator.CreateInstance(type);
                }
                catch (Exception ex)
                {
                    throw new LoggedException("Error creating type "+ typeName, ex);
                }
                this.toDeserialize.Push(id);
            }
            else
            {
                int storageId = jsonStorage.GetBinaryStorageId(TYPEDATASUFFIX, id);
                byte[] data = this.GetBytes(storageId);
                obj = this.DeserializeData(data, type);
            }

            // Registered before returning, so later references to this id reuse this object.
            this.idsToObjects[id] = obj;
            if (obj is IReadComplete)
            {
                this.objectsToFinalize.Insert(0, (IReadComplete)obj);
            }
            this.objectsToIDs[obj] = id;

            return obj;
        }
        /// <summary>
        /// Keyed-format counterpart of GetObjectShellJson, reading the type name and payload from
        /// "&lt;id&gt;"-prefixed keys.
        /// </summary>
        private object GetObjectShell(int id)
        {
            if (this.idsToObjects.ContainsKey(id))
            {
                return this.idsToObjects[id];
            }
            
            string typeName = (string)stringConverter.GetValue(this.storage.Get(id.ToString() + TYPENAMESUFFIX), this, null);
            Type type = TypeUtilities.FindTypeByFullName(typeName, true);
            if (type == null)
            {
                throw new LoggedException(string.Format("Type '{0}' was not found", typeName));
            }
            object obj;
            if (this.storage.Get(id.ToString() + BINARYSERIALIZATIONSUFFIX) == null)
            {
                obj = Activator.CreateInstance(type);
                this.toDeserialize.Push(id);
            }
            else
            {
                byte[] data = this.storage.Get(id.ToString() + TYPEDATASUFFIX);
                obj = this.DeserializeData(data, type);
            }

            this.idsToObjects[id] = obj;
            if (obj is IReadComplete)
            {
                this.objectsToFinalize.Insert(0, (IReadComplete)obj);
            }
            this.objectsToIDs[obj] = id;

            return obj;
        }
        /// <summary>
        /// The result is cached per type. A registered serializer forces binary even for IWritable
        /// types. IWritable, WritableAttribute or DataContractAttribute types are written member by
        /// member, and any other type falls back to binary.
        /// </summary>
        private bool NeedsBinarySerialization(Type type)
        {
            bool retval = false;
            if (needsSeralization.TryGetValue(type, out retval))
            {
                return retval;
            }
            if (WritableSerializationRegistry.GetSerializer(type) != null)
            {
                retval = true;
                needsSeralization[type] = retval;
                return retval;
            }
            if (typeof(IWritable).IsAssignableFrom(type))
            {
                retval = false;
                needsSeralization[type] = retval;
                return retval;
            }
            if (!ArrayUtilities.IsEmpty(type.GetCustomAttributes(typeof(WritableAttribute), true)))
            {
                retval = false;
                needsSeralization[type] = retval;
                return retval;
            }
            if (!ArrayUtilities.IsEmpty(type.GetCustomAttributes(typeof(DataContractAttribute), true)))
            {
                retval = false;
                needsSeralization[type] = retval;
                return retval;
            }
            retval = true;
            needsSeralization[type] = retval;
            return retval;
        }
        private static SyncDictionary<Type, bool> needsSeralization = new SyncDictionary<Type, bool>();
        /// <summary>
        /// True only for DataContract types that are neither IWritable nor carry WritableAttribute.
        /// </summary>
        private bool NeedsDataContractWritableSerialization(Type type)
        {
            return !typeof(IWritable).IsAssignableFrom(type)
                && ArrayUtilities.IsEmpty(type.GetCustomAttributes(typeof(WritableAttribute), true))
                && !ArrayUtilities.IsEmpty(type.GetCustomAttributes(typeof(DataContractAttribute), true));
        }
        /// <summary>
        /// Throws for types that are not writable. An already known object returns its id without
        /// being queued again; for example, on a fresh graph the first object gets 0, a second
        /// distinct one gets 1, and the first again returns 0.
        /// </summary>
        public int AddWritable(object obj)
        {
            if (!WritableHelper.IsWritable(obj.GetType()))
            {
                throw new LoggedException(obj.GetType().FullName + " is not writable");
            }
            int objId = 0;
            if (this.objectsToIDs.TryGetValue(obj, out objId))
            {
                return objId;
            }
            this.counter++;
            this.objectsToIDs[obj] = this.counter;
            this.idsToObjects[this.counter] = obj;
            if (obj is IReadComplete)
            {
                this.objectsToFinalize.Insert(0, (IReadComplete)obj);
            }
            this.toSerialize.Push(obj);
            return this.counter;
        }
        public int AddBytes(byte[] obj)
        {
            foreach (int id in this.idsToObjects.Keys)
            {
                byte[] d = this.idsToObjects[id] as byte[];
                if (d != null && d.Length == obj.Length)
                {
                    for (int i = 0; i < d.Length; i++)
                    {
                        if (d[i] != obj[i])
                        {
                            break;
                        }
                    }
                }
            }
            // Takes the next id and stores the bytes under its string. For example, with counter
            // at 4 the bytes become record 5 under key "5".
            this.objectsToIDs[obj] = ++this.counter;
            this.idsToObjects[this.counter] = obj;
            this.storage.Put(this.counter.ToString(), obj);
            return this.counter;
        }
        /// <summary>
        /// Registers bytes under an id chosen by the caller and does not advance counter, so the
        /// caller must pick an id the counter will not later hand out.
        /// </summary>
        public void AddBytes(int id, byte[] obj)
        {
            this.objectsToIDs[obj] = id;
            this.idsToObjects[id] = obj;
            this.storage.Put(id.ToString(), obj);
        }
        public byte[] GetBytes(int id)
        {
            return this.storage.Get(id.ToString());
        }

        /// <summary>
        /// Returns the existing object or a new shell; a shell's members are filled only by a
        /// running deserialization loop.
        /// </summary>
        public object GetWritable(int id)
        {
            return this.GetObjectShell(id);
        }

        public object GetJsonWritable(int id)
        {
            return this.GetObjectShellJson(id);
        }

        /// <summary>
        /// Requires a top object and logs only when info logging is on.
        /// </summary>
        public void LogStorageStats()
        {
            if (!log.IsInfoEnabled)
            {
                return;
            }
            StorageInfo [] counts = storageCount.Values.ToArray();
            Array.Sort<StorageInfo>(counts);
            log.Info("** START LOG STORAGE " + this.TopObject.GetType().Name + "**");
            Array.ForEach(counts, (ass) => log.Info("Size " + ass.ClassName.FullName + " = " + ass.Count + (ass.TotalSize==0 ? "" : "bytes " + ass.TotalSize)));
            log.Info("** END LOG STORAGE " + this.TopObject.GetType().Name + "**");

        }
        /// <summary>
        /// Static, so one limit applies to every graph in the process.
        /// </summary>
        public static int MaxSize { get; set; } = 40_000_000;

        /// <summary>
        /// Returns the JSON output when useJsonStorage is set, and otherwise the raw keyed store.
        /// </summary>
        public byte[] OutputValue
        {
            get
            {
                if (this.useJsonStorage)
                {
                    return jsonStorage.GetOutputValue(this);
                }
                else
                {
                    return this.storage.GetBytes();
                }
            }
        }
        public object TopObject
        {
            get
            {
                return this.topObject;
            }
        }
        /// <summary>
        /// Size of the keyed store only, which in JSON mode holds the binary payloads.
        /// </summary>
        public uint Size
        {
            get
            {
                return this.storage.StorageSize;
            }
        }
    }

}
