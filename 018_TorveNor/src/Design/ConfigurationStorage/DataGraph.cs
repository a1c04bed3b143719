/*
 * Converts an object graph to and from a keyed byte store by giving every object an integer id.
 * Two stores are filled in parallel: an ObjectMemoryStorage keyed by strings such as
 * "<id>_TYPENAME", and a JsonStorage keyed by suffix plus id. The object constructor registers the
 * root through AddWritable, and StartSerializer then pops objects off toSerialize. Each object
 * either becomes a binary blob or writes itself through a WriteStream that may call AddWritable or
 * AddBytes, which queues more work. The byte constructor picks the JSON or memory format;
 * GetObjectShell(Json) creates empty instances whose ids go onto toDeserialize, and the read loop
 * fills them through a ReadStream that may request further shells. objectsToIDs and idsToObjects
 * are shared by both directions, so each reference maps to exactly one id and cycles resolve to
 * the same instance.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Linq;
using System.Text;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.ConfigurationStorage;
using TorveNor;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;

namespace TorveNor.Design.ConfigurationStorage
{
	public class DataGraph
	{
		#region statics

		/// <summary>
		/// Index type used both for the default memory store and for stores loaded from bytes.
		/// </summary>
		internal static IndexLocationTypes INDEX_TYPE = IndexLocationTypes.InMemory;

        private static bool hasBeenFetched = false;
		
        /// <summary>
        /// Looks the profiler type up by name only once and caches the method in mi; hasBeenFetched
        /// is set even when the type is absent, so later calls return null without searching again.
        /// </summary>
        private static System.Reflection.MethodInfo GetProfilerTarget()
        {
            if (hasBeenFetched)
            {
                return mi;
            }
            else
            {
                Type type = TypeUtilities.FindTypeByFullName("TorveNor.Utilities.Profiler.ProfilerService");
                if (type != null)
                {
                    mi = type.GetMethod("QuickAddDetail");
                }
                hasBeenFetched = true;
                return mi;
            }
        }


		/// <summary>
		/// Key names: the root id is stored under TOP, and per-object keys join the id and a
		/// suffix, e.g. id 3 gives "3_TYPENAME", "3_TYPEDATA" and "3_BINARYSERIALIZATION".
		/// </summary>
		private static string TOP = "_TOPOBJECT";
		private static string TYPENAMESUFFIX = "_TYPENAME";
		private static string TYPEDATASUFFIX = "_TYPEDATA";
		private static string BINARYSERIALIZATIONSUFFIX = "_BINARYSERIALIZATION";
        /// <summary>
        /// Converters that turn ints and strings into the byte form the memory store holds.
        /// </summary>
        private static WritableTypeConverter intConverter = WritableTypeConverterFactory.Instance.GetObject(typeof(int));	
		private static WritableTypeConverter stringConverter = WritableTypeConverterFactory.Instance.GetObject(typeof(string));


        private static byte[] SerializeData(object o)
        {
            return SerializationUtilities.SerializeData(o);
        }

        private object DeserializeData(byte[] data, Type type)
        {
            return SerializationUtilities.DeserializeData(data, type);
        }

        #endregion
    

		object topObject;
		/// <summary>
		/// Chooses the format OutputValue returns; it starts true and is not changed anywhere in
		/// this class.
		/// </summary>
		bool useJsonStorage = true;

        /// <summary>
        /// Default store for serializing; the byte constructor replaces it with one loaded from the
        /// input.
        /// </summary>
        internal ObjectMemoryStorage storage = new ObjectMemoryStorage(INDEX_TYPE,AutoReindexTypes.None, 100, 100);
        internal JsonStorage jsonStorage = new JsonStorage();
		
        /// <summary>
        /// LIFO work lists: an id is fixed when an object is registered, not when it is popped, so
        /// processing order does not change ids.
        /// </summary>
        Stack<object> toSerialize = new Stack<object>();
		Stack<int> toDeserialize = new Stack<int>();

		/// <summary>
		/// Starts at -1 so the first ++counter yields 0; AddWritable and AddBytes share it, so
		/// objects and byte blobs share one id space.
		/// </summary>
		int counter = -1;

		#region reference helper class
		/// <summary>
		/// Equals compares two Object-typed values with ==, which is reference equality, so two
		/// distinct objects that override Equals still get separate ids.
		/// </summary>
		class ReferenceComparitor : IEqualityComparer<Object>
		{
            #region IEqualityComparer<Object> Members

            public bool Equals(Object x, Object y)
            {
                return x == y;
            }

            public int GetHashCode(object obj)
            {
                return obj.GetHashCode();
            }

            #endregion
        }
		#endregion

		internal Dictionary<Object,int> objectsToIDs = new Dictionary<object,int>(new ReferenceComparitor());
        internal Dictionary<int, Object> idsToObjects = new Dictionary<int, Object>();
        /// <summary>
        /// Every insert goes to index 0, so ReadComplete runs on the most recently registered
        /// objects first.
        /// </summary>
        List<TorveNor.IReadComplete> objectsToFinalize = new List<TorveNor.IReadComplete>();

		#region counters and info

		/// <summary>
		/// Per-type counts of written objects, printed only when the size limit is exceeded.
		/// </summary>
		SyncDictionary<string,CounterStorage> counts = new SyncDictionary<string,CounterStorage>();
		Dictionary<Type, StorageInfo> storageCount = new Dictionary<Type, StorageInfo>();

		internal class CounterStorage 
		{
			internal int value;
			internal string className;
		}

		/// <summary>
		/// Per-type count and byte total for LogStorageStats; CompareTo orders by Count and treats
		/// any other kind of object as equal.
		/// </summary>
		private class StorageInfo : IComparable
		{
			public StorageInfo(int count, Type className)
			{
				this.count = count;
				this.className = className;
			}

			int count;

			public int Count
			{
				get { return count; }
				set { count = value; }
			}

			long totalSize;

			public long TotalSize
			{
				get { return totalSize; }
				set { totalSize = value; }
			}

			Type className;

			public Type ClassName
			{
				get { return className; }
				set { className = value; }
			}


            public int CompareTo(object obj)
            {
                if (obj is StorageInfo)
                {
                    return Count.CompareTo((obj as StorageInfo).Count);
                }
                else
                {
                    return 0;
                }
            }
        }
		#endregion

        /// <summary>
        /// Byte limit on the memory store checked after each written object; values of 100 or less
        /// switch the check off.
        /// </summary>
        private static int _maxSize = 40000000;

        public static int MaxSize
        {
            get { return _maxSize; }
            set { _maxSize = value; }
        }

		private static Log log = new Log("Utilities");

        public DataGraph(byte[] bytes)
            : this(bytes, null)
        {
        }

        public DataGraph(byte[] bytes, object topObject)
            : this(bytes, topObject, true)
        {
        }

        bool indexAfterSerialize = true;

        /// <summary>
        /// The input format decides the store; with deserialize false the store is loaded but no
        /// objects are built, and topObject is not set here.
        /// </summary>
        public DataGraph(byte[] bytes, object topObject, bool deserialize)
        {
            if (JsonStorage.IsJsonStorage(bytes))
            {
                jsonStorage = new JsonStorage(bytes, this, topObject);
                if (deserialize)
                    StartJsonDeserializer(topObject);
            }
            else
            {
                storage = new ObjectMemoryStorage(bytes, INDEX_TYPE);
                if (deserialize)
                    StartDeserialzer(topObject);
            }
        }

        /// <summary>
        /// Copies the JSON store's side byte blobs into both id maps and the memory store under
        /// their id strings, so GetBytes can find binary-serialized objects while the JSON graph is
        /// read.
        /// </summary>
        public DataGraph(JsonStorage storage)
        {
            jsonStorage = storage;

            foreach (KeyValuePair<int, byte[]> pair in jsonStorage.otherData)
            { 
                objectsToIDs[pair.Value]=pair.Key;
                idsToObjects[pair.Key] = pair.Value;
                this.storage.Put(pair.Key.ToString(), pair.Value);
            }

            StartJsonDeserializer(null);
        }

        #region serializer part

        public DataGraph(object w)
            : this(w, true)
        {
        }


        /// <summary>
        /// AddWritable must run first so that the root is on the stack and its id (0 on a fresh
        /// graph) can be written under TOP before the loop starts.
        /// </summary>
        public DataGraph(object w, bool index)
        {
            indexAfterSerialize = index;
            topObject = w;
            int id = AddWritable(w);

            storage.Put(TOP, (byte[])intConverter.GetBytes(id, this));
            jsonStorage.Put(TOP, id, id);

            StartSerializer();
        }

		/// <summary>
		/// Both stores get this graph and a "StoreFlat" marker, which tells the readers to build
		/// ReadStream from the id rather than from one per-object blob. The loop runs until the
		/// stack is empty, because saving an object can push the objects it references.
		/// </summary>
		void StartSerializer()
		{
            storage.Data = this;
            storage.Put("StoreFlat", new byte[0]);

            jsonStorage.Data = this;
            jsonStorage.Put("StoreFlat", null, 0);

            try {
                while (toSerialize.Count != 0)
                {
                    Object o = toSerialize.Pop();

                    CounterStorage count = null;
                    if (!counts.TryGetValue(o.GetType().FullName, out count))
                    {
                        count = new CounterStorage();
                        count.className = o.GetType().FullName;
                        counts[count.className] = count;
                    }
                    count.value++;

                    // The hook runs before the type name and data are captured, so changes it
                    // makes are written.
                    if (o is IBeforeWrite)
                        (o as IBeforeWrite).BeforeWrite();

                    // Always found, because every object on the stack was registered by
                    // AddWritable.
                    int id = objectsToIDs[o];
                    storage.Put(id.ToString() + TYPENAMESUFFIX, (byte[])stringConverter.GetBytes(o.GetType().AssemblyQualifiedName, this));
                    jsonStorage.Put(TYPENAMESUFFIX, o.GetType().AssemblyQualifiedName, id);

                    // Types with none of IWritable, WritableAttribute or DataContractAttribute are
                    // stored whole: the memory store keeps marker 1 and the bytes under the
                    // object's own keys, while JSON keeps the bytes as a separate blob and stores
                    // only that blob's id.
                    if (NeedsBinarySerialization(o.GetType()))
                    {
                        storage.Put(id.ToString() + BINARYSERIALIZATIONSUFFIX, new byte[] { 1 });

                        byte[] bytes = SerializeData(o);

                        storage.Put(id.ToString() + TYPEDATASUFFIX, bytes);
                        jsonStorage.Put(BINARYSERIALIZATIONSUFFIX, 1, id);

                        int byteId = AddBytes(SerializeData(o));
                        jsonStorage.Put(TYPEDATASUFFIX, new JsonBinaryStorageObject { BinaryStoredObjectId = byteId, Id = 0 }, id);
                        SetConfigurationValue(o, bytes.Length);     
                    }
                    else
                    {
                        // The stream is bound to this object's id. An IWritable saves its custom
                        // data first and then its attributed members, the same order the readers
                        // use.
                        WriteStream stream = new WriteStream(this,id,o);
                        SetConfigurationValue(o, 0);

                        if (o is IWritable)
                        {
                            IWritable writable = o as IWritable;
                            writable.Save(stream);
                            WritableHelper.WriteObject(o, stream);
                        }
                        else if (o.GetType().GetCustomAttributes(typeof(WritableAttribute), true).Length > 0)
                        {
                            WritableHelper.WriteObject(o, stream);
                        }
                        else if (o.GetType().GetCustomAttributes(typeof(DataContractAttribute), true).Length > 0)
                        {
                            WritableHelper.WriteDataContractObject(o, stream);
                        }
                    }

                    // A size over the limit throws StorageToLargeException, which is caught below,
                    // logged with the per-type counts and rethrown as a plain Exception.
                    if (MaxSize <= 100)
                        continue;

                    if (storage.StorageSize > MaxSize)
                    {
                        throw new StorageToLargeException();
                    }
                }
            }
            catch (StorageToLargeException)
            {
                log.Error("object is too large, stopping saving = " + topObject.GetType());
                log.Error("Contents: " + Environment.NewLine + string.Join(Environment.NewLine, counts.Values.Select(v=>v.className + " = " + v.value).ToArray()));
                throw new Exception("object is too large, stopping saving = " + topObject.GetType());
            }

            // Without indexing, a "NeedsIndexing" marker is written instead, and StartDeserialzer
            // reindexes when it sees it.
            if (indexAfterSerialize)
                storage.Reindex(true);
            else
                storage.Put("NeedsIndexing", new byte[0]);
		}
        

		/// <summary>
		/// Only does work when info logging is on. Example: two binary objects of one type with 10
		/// and 20 bytes give Count 2 and TotalSize 30; non-binary objects add 0 bytes.
		/// </summary>
		private void SetConfigurationValue(Object o, int sizeStored)
        {
            if (!log.IsInfoEnabled)
                return;

			StorageInfo info = null;
			if (storageCount.TryGetValue(o.GetType(),out info))
			{
				info.Count++;
				storageCount[o.GetType()] = info;
                info.TotalSize += sizeStored;
            }
			else
			{
				info = new StorageInfo(1, o.GetType());
				storageCount[o.GetType()] = info;
                info.TotalSize = sizeStored;
            }
		}
	
		#endregion
				
		const int TYPEDATABYTES = 0;
		const int TYPEDATAOBJECTS = 1;
		const int TYPEBINARYSTRING = 2;
               
        #region deserializer part

        /// <summary>
        /// Reads the root id from TOP. A caller-supplied root is filled in place unless the root
        /// was stored in binary form; in that case a new instance is built and the caller's object
        /// is not used. The root's fault policy decides whether read errors throw or are logged and
        /// skipped. ReadComplete runs only after every object has been read.
        /// </summary>
        void StartJsonDeserializer(Object topObj)
        {
            int topObjectId = Convert.ToInt32(jsonStorage.Get(TOP,0));
            if (topObj != null && jsonStorage.Get(BINARYSERIALIZATIONSUFFIX, topObjectId) == null)
            {
                idsToObjects[topObjectId] = topObj;
                if (topObj is IReadComplete)
                    objectsToFinalize.Insert(0,topObj as IReadComplete);
                objectsToIDs[topObj] = topObjectId;
                toDeserialize.Push(topObjectId);
                topObject = topObj;
            }
            else
            {
                topObject = GetObjectShellJson(topObjectId);
            }

            var topObjectFaultBehavior = SerializationFaultPolicy.ThrowException;
            if (topObject is ISerializationFaultPolicyBehavior)
            {
                topObjectFaultBehavior = (topObject as ISerializationFaultPolicyBehavior).GetDeserializationFaultBehavior();
            }

            bool hasFlatSerialization = (jsonStorage.Get("StoreFlat", topObjectId) != null);
            // Reading an object may request referenced ids through GetJsonWritable, which pushes
            // new shells, so the loop continues until every reachable object is filled.
            while (toDeserialize.Count != 0)
            {
                var id = toDeserialize.Pop();
                var obj = idsToObjects[id];

                if (obj is IBeforeRead)
                    (obj as IBeforeRead).BeforeRead();

                ReadStream stream  = null;
                if (hasFlatSerialization)
                {
                    stream = new ReadStream(this,id);
                }
                else
                {
                    var storageObject = jsonStorage.GetJsonStorageObject(id);
                    stream = new ReadStream(this,storageObject);
                }
                
                try
                {
                    if (obj is IWritable)
                    {
                        IWritable writable = obj as IWritable;
                        writable.Read(stream);
                        WritableHelper.ReadObject(obj, stream);
                    }
                    else if (obj.GetType().GetCustomAttributes(typeof(WritableAttribute), true).Length > 0)
                    {
                        WritableHelper.ReadObject(obj, stream);
                    }
                    else if (obj.GetType().GetCustomAttributes(typeof(DataContractAttribute), true).Length > 0)
                    {
                        WritableHelper.ReadDataContractObject(obj, stream);
                    }
                }
                catch (Exception e)
                {
                    // The message names the caller-supplied root type, or no type when none was
                    // given.
                    switch (topObjectFaultBehavior)
                    {
                        case SerializationFaultPolicy.ThrowException:
                            throw new Exception("could not read object " + (topObj == null ? "" : topObj.GetType().Name), e);
                        default:
                            log.LogError("[IGNORED] could not read object " + (topObj == null ? "" : topObj.GetType().Name), e);
                            break;
                    }
                }
            }

            foreach (IReadComplete complete in objectsToFinalize)
            {
                if (complete != null)
                    complete.ReadComplete();
            }
        }

		/// <summary>
		/// Same flow as the JSON reader, but against the memory store's string keys, and it
		/// reindexes first if the data was saved without an index.
		/// </summary>
		void StartDeserialzer(Object topObj)
		{

            if (storage.Get("NeedsIndexing") != null)
            {
                storage.Reindex(true);
            }

			byte[] idvalue = storage.Get(TOP);

            var topObjectId = intConverter.GetValue(idvalue,this,null);
            
            int topObjectId2 = (int) topObjectId;
            if (topObj != null && storage.Get(topObjectId2 + BINARYSERIALIZATIONSUFFIX) == null)
            {
                idsToObjects[topObjectId2] = topObj;
                if (topObj is IReadComplete)
                    objectsToFinalize.Insert(0, topObj as IReadComplete);
                objectsToIDs[topObj] = topObjectId2;
                toDeserialize.Push(topObjectId2);
                topObject = topObj;
            }
            else
            {
                topObject = GetObjectShell(topObjectId2);
            }

            var topObjectFaultBehavior = SerializationFaultPolicy.ThrowException;
            if (topObject is ISerializationFaultPolicyBehavior)
            {
                topObjectFaultBehavior = (topObject as ISerializationFaultPolicyBehavior).GetDeserializationFaultBehavior();
            }

            bool hasFlatSerialization = (storage.Get("StoreFlat") != null);
            while (toDeserialize.Count != 0)            
            {
                int  id = toDeserialize.Pop();
                object obj = idsToObjects[id];

                if (obj is IBeforeRead)
                    (obj as IBeforeRead).BeforeRead();

				ReadStream stream  = null;
                if (hasFlatSerialization)
                {
                    stream = new ReadStream(this, id);
                }
                else
                {
                    // Without the StoreFlat marker, each object is read from its own
                    // "<id>_TYPEDATA" blob.
                    byte[] data = storage.Get(id + TYPEDATASUFFIX);
                    stream = new ReadStream(this, data);
                }
                try
                {
                    if (obj is IWritable)
                    {
                        IWritable writable = obj as IWritable;
                        writable.Read(stream);
                        WritableHelper.ReadObject(obj, stream);
                    }
                    else if (obj.GetType().GetCustomAttributes(typeof(WritableAttribute), true).Length > 0)
                    {
                        WritableHelper.ReadObject(obj, stream);
                    }
                    else if (obj.GetType().GetCustomAttributes(typeof(DataContractAttribute), true).Length > 0)
                    {
                        WritableHelper.ReadDataContractObject(obj, stream);
                    }
                }
                catch (Exception e)
                {
                    switch (topObjectFaultBehavior)
                    {
                        case SerializationFaultPolicy.ThrowException:
                            throw new Exception("could not read object " + (topObj == null ? "" : topObj.GetType().Name), e);
                        default:
                            log.LogError("[IGNORED] could not read object " + (topObj == null ? "" : topObj.GetType().Name), e);
                            break;
                    }
                }
            }

            foreach (IReadComplete complete in objectsToFinalize)
            {
                if (complete != null)
                    complete.ReadComplete();
            }
        }
		#endregion


        static System.Reflection.MethodInfo mi = null;

        #region implimentation
        /// <summary>
        /// Returns the existing instance for a known id, so shared references and cycles resolve to
        /// one object. An unknown type name throws. Non-binary types are created empty with their
        /// parameterless constructor and queued to be filled; binary types are fully built now from
        /// the referenced blob and are not queued. Both maps are updated before returning.
        /// </summary>
        object GetObjectShellJson(int id)
        {
            if (idsToObjects.ContainsKey(id))
                return idsToObjects[id];

            var typeName = jsonStorage.Get(TYPENAMESUFFIX, id) as string;

            Type t = TypeUtilities.FindTypeByFullName(typeName);

            if (t == null) 
                throw new Exception(string.Format("Type '{0}' was not found", typeName));

            object obj = null;
            if (jsonStorage.Get(BINARYSERIALIZATIONSUFFIX, id) == null)
            {
                obj = Activator.CreateInstance(t);
                toDeserialize.Push(id);
            }
            else
            {
                int binaryId = jsonStorage.GetBinaryStorageId(TYPEDATASUFFIX, id);

                byte[] bytes = GetBytes(binaryId);
                obj = DeserializeData(bytes, t);
            }

            idsToObjects[id] = obj;
            if (obj is IReadComplete)
                objectsToFinalize.Insert(0,obj as IReadComplete );

            objectsToIDs[obj] = id;

            return obj;


        }

		/// <summary>
		/// Memory-store twin of GetObjectShellJson, reading the type name and the binary marker
		/// from "&lt;id&gt;_TYPENAME" and "&lt;id&gt;_BINARYSERIALIZATION".
		/// </summary>
		object GetObjectShell(int id)
		{
            if (idsToObjects.ContainsKey(id))
                return idsToObjects[id];

            string typeName = (string)stringConverter.GetValue(storage.Get(id + TYPENAMESUFFIX),this,null);

            Type t = TypeUtilities.FindTypeByFullName(typeName);

            if (t == null) 
                throw new Exception(string.Format("Type '{0}' was not found", typeName));

            object obj = null;
            if (storage.Get(id + BINARYSERIALIZATIONSUFFIX) == null)
            {
                obj = Activator.CreateInstance(t);
                toDeserialize.Push(id);
            }
            else
            {
                byte[] bytes = storage.Get(id + TYPEDATASUFFIX);
                obj = DeserializeData(bytes, t);
            }

            idsToObjects[id] = obj;
            if (obj is IReadComplete)
                objectsToFinalize.Insert(0, obj as IReadComplete);

            objectsToIDs[obj] = id;

            return obj;
		}

		/// <summary>
		/// Rejects types WritableHelper does not accept and returns the existing id for a reference
		/// already seen. Otherwise it assigns the next id and queues the object, e.g. on a fresh
		/// graph the root gets 0 and its first child 1, and adding the root again returns 0.
		/// </summary>
		public int AddWritable(object obj)
		{
            if (WritableHelper.IsWritable(obj.GetType()) == false)
            {
                throw new Exception(obj.GetType().FullName + " is not writable");
            }

			int existingID = 0;
			if (objectsToIDs.TryGetValue(obj,out existingID))
			{
				return existingID;
			}

			objectsToIDs[obj] = ++counter;
            idsToObjects[counter] =obj;
            if (obj is IReadComplete)
                objectsToFinalize.Insert(0, obj as IReadComplete);

            toSerialize.Push(obj);

            return counter;
			
		}

		/// <summary>
		/// Each call takes a new id, with no lookup first, and stores the bytes under its decimal
		/// string, e.g. "5".
		/// </summary>
		public int AddBytes(byte[] obj)
		{
            objectsToIDs[obj] = ++counter;
            idsToObjects[counter] = obj;
            this.storage.Put(counter + "", obj);

            return counter;
		}
        /// <summary>
        /// Stores under an id the caller chooses, replacing any entry already kept for that id.
        /// </summary>
        public void AddBytes(int id, byte[] obj)
        {
            objectsToIDs[obj] = id;
            idsToObjects[id] = obj;
            this.storage.Put(id + "", obj);
        }

        public byte[] GetBytes(int id)
        {
           return storage.Get(id.ToString());

        }

        /// <summary>
        /// Called while reading to resolve a stored id to an instance, creating and queuing a shell
        /// if needed.
        /// </summary>
        public Object GetWritable(int id)
        {
            object o = GetObjectShell(id);

            return o;
        }

        public Object GetJsonWritable(int id)
        {
            object o = GetObjectShellJson(id);

            return o;
        }

		#endregion

		#region helper properties
        
        /// <summary>
        /// Sorts by ascending Count; byte totals print only when nonzero, which in practice means
        /// binary-stored types. TopObject must be non-null.
        /// </summary>
        public void LogStorageStats()
        {
            if (!log.IsInfoEnabled)
                return;

            var values = storageCount.Values.ToArray();
            Array.Sort(values);

            log.LogInfo(this, "** START LOG STORAGE " + TopObject.GetType().Name + "**");
            Array.ForEach(values, ass => log.LogInfo(this,
                "Size " + ass.ClassName.FullName + " = " +
                ass.Count +
                (ass.TotalSize == 0 ? "" : "bytes " + ass.TotalSize)
                ));
            log.LogInfo(this, "** END LOG STORAGE " + TopObject.GetType().Name + "**");
        }
		public byte[] OutputValue
		{
			get
			{
                if (useJsonStorage)
                {
                    var data = jsonStorage.GetOutputValue(this);

                    return data;
                }

                return storage.GetBytes();
			}
		}

		public Object TopObject
		{
			get { return topObject; }
		}

        /// <summary>
        /// Reports the memory store's size even when OutputValue returns the JSON form.
        /// </summary>
        public uint Size
        {
            get { return storage.StorageSize; }
        }

        /// <summary>
        /// True only when the type has none of the three writable markers.
        /// </summary>
        private bool NeedsBinarySerialization(Type type)
        {
            if (typeof (TorveNor.IWritable).IsAssignableFrom(type))
                return false;

            if (ArrayUtilities.IsEmpty(type.GetCustomAttributes(typeof (WritableAttribute), true))==false)
                return false;

            if (ArrayUtilities.IsEmpty(type.GetCustomAttributes(typeof(DataContractAttribute), true)) == false)
                return false;

            return true;
        }

        /// <summary>
        /// True only for DataContract types that are neither IWritable nor marked with
        /// WritableAttribute.
        /// </summary>
        private bool NeedsDataContractWritableSerialization(Type type)
        {
            if (typeof(TorveNor.IWritable).IsAssignableFrom(type))
                return false;

            if (ArrayUtilities.IsEmpty(type.GetCustomAttributes(typeof(WritableAttribute), true))==false)
                return false;

            if (ArrayUtilities.IsEmpty(type.GetCustomAttributes(typeof(DataContractAttribute), true)) ==true)
                return false;

            return true;
        }

        #endregion
    }
}
