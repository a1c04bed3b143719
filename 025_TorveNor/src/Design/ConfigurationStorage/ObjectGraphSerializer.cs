/*
 * Turns an object graph into bytes and back by giving each reachable object an integer id and
 * storing records per id. Writing starts from a top object: AddWritable assigns ids and pushes
 * objects on a stack, and StartSerializer pops each one and records its type name and either a
 * whole binary blob or member data written through a WriteStream. AddWritable is public, and
 * anything it adds while that loop runs is pushed onto the same stack and written in a later pass
 * of the loop. Reading goes the other way: the top id is read, GetObjectShell or
 * GetObjectShellJson creates and queues empty instances, each queued instance is filled from a
 * ReadStream, and ReadComplete callbacks run only after the queue is empty. A JSON store and a
 * keyed byte store are both kept; the byte store holds flat-format records and binary blobs, and
 * ObjectGraphSerializer wraps everything in static Serialize, Deserialize and Clone calls.
 */
using System;
using System.Collections.Generic;
using System.Text;
using TorveNor.Utilities.Data;
using System.Reflection;
using System.Linq;
using System.Runtime.Serialization;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Utilities;
using TorveNor.Utilities.ConfigurationStorage;


namespace TorveNor.Design.ConfigurationStorage
{

	/// <summary>
	/// An instance holds the state of one pass. The object constructors write, and the byte and
	/// JsonStorage constructors read. The id maps, stacks and counter it fills are never cleared.
	/// </summary>
	public class DataGraph
	{
        /// <summary>
        /// Index kind given to every ObjectMemoryStorage this class creates, both the empty one
        /// used for writing and the one built from input bytes.
        /// </summary>
        internal static TorveNor.Utilities.Data.IndexLocationTypes INDEX_TYPE = TorveNor.Utilities.Data.IndexLocationTypes.InMemory;
		/// <summary>
		/// Keys shared by both stores. TOP holds the top object's id. In the flat store object 3
		/// keeps its type name under "3_TYPENAME" and its payload under "3_TYPEDATA", and has a
		/// "3_BINARYSERIALIZATION" marker when the payload is a whole blob. The JSON store takes
		/// the same names together with the id.
		/// </summary>
		static string TOP = "_TOPOBJECT";
		static string TYPENAMESUFFIX = "_TYPENAME";
		static string TYPEDATASUFFIX = "_TYPEDATA";
        static string BINARYSERIALIZATIONSUFFIX = "_BINARYSERIALIZATION";
		/// <summary>
		/// Shared converters that turn the flat store's bytes into the top id (int) and into type
		/// names (string), and back.
		/// </summary>
		static WritableTypeConverter intConverter = WritableTypeConverterFactory.Instance.GetObject(typeof(int));
		static WritableTypeConverter stringConverter = WritableTypeConverterFactory.Instance.GetObject(typeof(string));

		public enum ReferenceUpdatePolicy
		{
			/// <summary>
			/// Inherits from Parent.  Default To NoUpdate
			/// </summary>
			Inherit, 
			/// <summary>
			/// Do not update references.  References must be provided in the readStream.ReadReference and readStream.ReadReferenceList methods
			/// </summary>
			NoUpdate,
			/// <summary>
			/// Makes ForceReferenceUpdates return true on the reading thread while the read runs.
			/// </summary>
			ForceUpdate
		}

		/// <summary>
		/// Per-type caches of attribute lookups, shared by all instances and filled on the first
		/// query. A cached answer is never recomputed.
		/// </summary>
		static SyncDictionary<Type, bool> writableAttributes = new SyncDictionary<Type, bool>();
		static SyncDictionary<System.Type, Boolean> dataContractAttributes = new SyncDictionary<System.Type, bool>();

		#region For Reading Storage

		/// <summary>
		/// Reads with no known top object, so the top object is always created from its stored type
		/// name.
		/// </summary>
		public DataGraph(byte[] bytes, DataGraph.ReferenceUpdatePolicy forceReferenceUpdates)
			:this(bytes, null, forceReferenceUpdates)
		{

		}

		/// <summary>
		/// Reads and fills the graph at once. Pass topObject to fill an existing instance instead
		/// of creating a new one.
		/// </summary>
		public DataGraph(byte[] bytes, object topObject, DataGraph.ReferenceUpdatePolicy forceReferenceUpdates)
			:this(bytes, topObject, true, forceReferenceUpdates)
		{

		}

		/// <summary>
		/// Chooses the output of OutputValue and whether StartSerializer also writes flat type-name
		/// records. It starts as true and nothing in this class changes it.
		/// </summary>
		bool useJsonStorage = true;

		/// <summary>
		/// Picks the format by inspecting the bytes: JSON input is wrapped in a JsonStorage that is
		/// given this graph, and anything else is loaded into a flat ObjectMemoryStorage. With
		/// deserialize false only the store is loaded and TopObject stays null, so records must
		/// then be pulled through GetWritable, GetJsonWritable or GetBytes.
		/// </summary>
		public DataGraph(byte[] bytes, object topObject, bool deserialize, DataGraph.ReferenceUpdatePolicy forceReferenceUpdates)
		{
            if (JsonStorage.IsJsonStorage(bytes))
            {
                jsonStorage = new JsonStorage(bytes, this, topObject);
                if (deserialize)
                    StartJsonDeserializer(topObject, forceReferenceUpdates);
            } else
            {
                storage = new ObjectMemoryStorage(bytes, DataGraph.INDEX_TYPE);
                if(deserialize)
                    StartDeserialzer(topObject, forceReferenceUpdates);
            }
		}

		/// <summary>
		/// Builds a reader over an already parsed JsonStorage. Each otherData entry is a raw blob
		/// keyed by id. It is put in both id maps and also in the flat store under its id string,
		/// because GetObjectShellJson fetches binary payloads through GetBytes, which reads only
		/// the flat store.
		/// </summary>
		public DataGraph(JsonStorage storage, DataGraph.ReferenceUpdatePolicy forceReferenceUpdates)
		{
			this.jsonStorage = storage;
			foreach(KeyValuePair<int, byte[]> data in this.jsonStorage.otherData)
			{
				this.objectsToIDs[data.Value] = data.Key;
				this.idsToObjects[data.Key] = data.Value;
				this.storage.Put(data.Key.ToString() ?? "", data.Value);
			}
			StartJsonDeserializer(null, forceReferenceUpdates);
		}

		/// <summary>
		/// Fills the graph from the JSON store. The thread's UpdatePolicy is replaced by the
		/// requested one unless that is Inherit, and the finally block restores it even when
		/// reading throws, so a nested read on the same thread leaves the outer setting intact.
		/// ReadComplete runs only once the stack is empty, so every queued object has been read
		/// before any ReadComplete call.
		/// </summary>
		private void StartJsonDeserializer(object topObj, DataGraph.ReferenceUpdatePolicy forceReferenceUpdates)
		{
            DataGraph.ReferenceUpdatePolicy saveValue = UpdatePolicy;
			if (forceReferenceUpdates != DataGraph.ReferenceUpdatePolicy.Inherit)
				UpdatePolicy = forceReferenceUpdates;
			try
			{
				// The top id sits under TOP with id 0. The writer stores it as Put(TOP, id, id),
				// and the top object is always the first one added, so its id is 0.
				int id = Convert.ToInt32(jsonStorage.Get(DataGraph.TOP, 0));
				// A caller-supplied instance is used only when the top record is not a binary
				// blob. A blob can only be rebuilt as a new object, so in that case topObj is
				// ignored and TopObject is a different instance.
				if (topObj != null && jsonStorage.Get(DataGraph.BINARYSERIALIZATIONSUFFIX, id) == null)
				{
					// Registering the given instance under the top id before anything is read
					// makes references back to the top object resolve to it rather than to a new
					// shell.
					idsToObjects[id] = topObj;
					if (topObj is IReadComplete)
						objectsToFinalize.Insert(0, (IReadComplete)topObj);
					objectsToIDs[topObj] = id;
					toDeserialize.Push(id);
					topObject = topObj;
				}
				else
				{
					topObject = GetObjectShellJson(id);
				}

				// The fault policy is taken from the top object only and applies to every object
				// in the graph.
				SerializationFaultPolicy faultPolicy = SerializationFaultPolicy.ThrowException;
				if (topObject is ISerializationFaultPolicyBehavior)
					faultPolicy = ((ISerializationFaultPolicyBehavior)this.topObject).GetDeserializationFaultBehavior();

				// Flat data lets ReadStream look records up by id itself; otherwise each object's
				// own JSON record is handed to it.
				bool isFlat = jsonStorage.Get("StoreFlat", id) != null;

				while (toDeserialize.Count != 0)
				{
					int curId = toDeserialize.Pop();

					object cur = idsToObjects[curId];
					// BeforeRead runs just before this object's own data is read. Other objects
					// may already have been read and linked to it by then.
					if (cur is IBeforeRead)
						((IBeforeRead)cur).BeforeRead();

					ReadStream rs = null;
					if (isFlat)
					{
						rs = new ReadStream(this, curId);
					}
					else
					{
						JsonStorageObject reader = jsonStorage.GetJsonStorageObject(curId);
						rs = new ReadStream(this, reader);
					}

					try
					{
						// This dispatch mirrors the writer. An IWritable object runs its own Read
						// and then has its attribute-marked members read from the same stream,
						// matching Save followed by WriteObject, so both sides must consume the
						// stream in the same order.
						if (cur is IWritable)
						{
                            IWritable writable = cur as IWritable;
                            writable.Read(rs);
                                TorveNor.Design.ConfigurationStorage.Attributes.WritableHelper.ReadObject(cur, rs);
						}
						else if (cur.GetType().GetCustomAttributes(typeof(WritableAttribute), true).Length != 0)
						{
							TorveNor.Design.ConfigurationStorage.Attributes.WritableHelper.ReadObject(cur,rs);
						}
						else if (cur.GetType().GetCustomAttributes(typeof(DataContractAttribute), true).Length != 0)
						{
							TorveNor.Design.ConfigurationStorage.Attributes.WritableHelper.ReadDataContractObject(cur, rs);
						}
					}
					catch (Exception ex)
					{
						if (faultPolicy == SerializationFaultPolicy.ThrowException)
						{
							throw new Exception("could not read object " + (topObj == null ? "" : topObj.GetType().Name), ex);
						}
						else
						{
							log.Error(ex, "[IGNORED] could not read object " + (topObj == null ? "" : topObj.GetType().Name));
						}
					}
				}

				foreach (IReadComplete rc in objectsToFinalize)
				{
					if (rc != null)
						rc.ReadComplete();
				}
			}
			finally
			{
				UpdatePolicy = saveValue;
			}
		}

		/// <summary>
		/// Reports only the current thread's policy. Code running inside the Read calls of a
		/// ForceUpdate read sees true, while other threads do not.
		/// </summary>
		public static bool ForceReferenceUpdates
		{
			get
			{
				return UpdatePolicy == ReferenceUpdatePolicy.ForceUpdate;
			}
		}

        /// <summary>
        /// ThreadStatic means the initializer runs only for the first thread. Every other thread
        /// starts at the enum's default, which is also Inherit because Inherit is its first member.
        /// </summary>
        [ThreadStatic]
		private static DataGraph.ReferenceUpdatePolicy UpdatePolicy = DataGraph.ReferenceUpdatePolicy.Inherit;

		/// <summary>
		/// Same flow as StartJsonDeserializer, but over the flat store, whose records are keyed by
		/// strings such as "5_TYPEDATA". A "NeedsIndexing" entry triggers Reindex(true) before any
		/// other lookup.
		/// </summary>
		private void StartDeserialzer(object topObj, DataGraph.ReferenceUpdatePolicy forceReferenceUpdates)
		{
			DataGraph.ReferenceUpdatePolicy saveValue = UpdatePolicy;
			if (forceReferenceUpdates != DataGraph.ReferenceUpdatePolicy.Inherit)
				UpdatePolicy = forceReferenceUpdates;
			try
			{

				if (this.storage.Get("NeedsIndexing") != null)
				{
					this.storage.Reindex(true);
				}
				byte[] idData = this.storage.Get(TOP);

				int id = (int)intConverter.GetValue(idData, this, null);
                
				if (topObj != null && this.storage.Get(id.ToString()+DataGraph.BINARYSERIALIZATIONSUFFIX) == null)
				{
					this.idsToObjects[id] = topObj;
					if (topObj is IReadComplete)
						objectsToFinalize.Insert(0, (IReadComplete)topObj);
					objectsToIDs[topObj] = id;
					this.toDeserialize.Push(id);
					this.topObject = topObj;
				}
				else
				{
					this.topObject = this.GetObjectShell(id);
				}

				SerializationFaultPolicy faultPolicy = SerializationFaultPolicy.ThrowException;
				if (topObject is ISerializationFaultPolicyBehavior)
					faultPolicy = ((ISerializationFaultPolicyBehavior)this.topObject).GetDeserializationFaultBehavior();

				bool isFlat = this.storage.Get("StoreFlat") != null;

				while (this.toDeserialize.Count != 0)
				{
					int curId = this.toDeserialize.Pop();

					object cur = this.idsToObjects[curId];
					if (cur is IBeforeRead)
						((IBeforeRead)cur).BeforeRead();

					ReadStream rs = null;
					if (isFlat)
					{
						rs = new ReadStream(this, curId);
					}
					else
					{
						// Each object's member data is its "<id>_TYPEDATA" record, which the
						// ReadStream decodes.
						byte[] curData = this.storage.Get(curId.ToString() + DataGraph.TYPEDATASUFFIX);

						rs = new ReadStream(this, curData);
					}

					try
					{
						if (cur is IWritable)
						{
                            IWritable writable = cur as IWritable;
                            writable.Read(rs);
                                TorveNor.Design.ConfigurationStorage.Attributes.WritableHelper.ReadObject(cur, rs);
						}
						else if (cur.GetType().GetCustomAttributes(typeof(WritableAttribute), true).Length != 0)
						{
							TorveNor.Design.ConfigurationStorage.Attributes.WritableHelper.ReadObject(cur, rs);
						}
						else if (cur.GetType().GetCustomAttributes(typeof(DataContractAttribute), true).Length != 0)
						{
							TorveNor.Design.ConfigurationStorage.Attributes.WritableHelper.ReadDataContractObject(cur, rs);
						}
					}
					catch (Exception ex)
					{
						if (faultPolicy == SerializationFaultPolicy.ThrowException)
						{
							throw new Exception("could not read object " + (topObj == null ? "" : topObj.GetType().Name), ex);
						}
						else
						{
							log.Error(ex, "[IGNORED] could not read object " + (topObj == null ? "" : topObj.GetType().Name));
						}
					}
				}

				foreach (IReadComplete rc in objectsToFinalize)
				{
					if (rc != null)
						rc.ReadComplete();
				}
			}
			finally
			{
				UpdatePolicy = saveValue;
			}


		}

		static Log log = new Log("Utilities");

		/// <summary>
		/// Rebuilds an object from a blob. A serializer registered for the type wins; otherwise
		/// SerializationUtilities is used. This must stay symmetric with SerializeData.
		/// </summary>
		private object DeserializeData(byte[] data, Type type)
		{
			IWritableSerialzer writer = WritableSerializationRegistry.GetSerializer(type);
			if(writer != null)
				return writer.Deseralize(type, data);
			else
				return TorveNor.Utilities.Data.SerializationUtilities.DeserializeData(data, type);
		}
		/// <summary>
		/// Both stores exist on every instance. When writing, jsonStorage gets the records while
		/// storage holds binary blobs and the size count. When reading, whichever store the input
		/// produced is used.
		/// </summary>
		internal JsonStorage jsonStorage = new JsonStorage();
		internal ObjectMemoryStorage storage = new ObjectMemoryStorage(INDEX_TYPE, AutoReindexTypes.Off, 100, 100);

		/// <summary>
		/// Work queues: objects waiting to be written and ids of shells waiting to be read. Both
		/// are stacks, so the graph is walked depth first, last pushed first.
		/// </summary>
		Stack<object> toSerialize = new Stack<object>();
		Stack<int> toDeserialize = new Stack<int>();
		/// <summary>
		/// Last id handed out. AddWritable and AddBytes share it, so objects and blobs never get
		/// the same id. The first call yields 0.
		/// </summary>
		int counter = -1;
		/// <summary>
		/// Keyed through ReferenceComparitor, so two distinct objects that compare equal still get
		/// separate ids.
		/// </summary>
		internal Dictionary<object, int> objectsToIDs = new Dictionary<object, int>(new ReferenceComparitor());
		internal Dictionary<int, object> idsToObjects = new Dictionary<int, object>();
		List<IReadComplete> objectsToFinalize = new List<IReadComplete>();
		/// <summary>
		/// Count and byte total per type, filled only while Info logging is enabled.
		/// </summary>
		Dictionary<Type, DataGraph.StorageInfo> storageCount = new Dictionary<Type, DataGraph.StorageInfo>();

		/// <summary>
		/// Returns the object for an id, creating it on first request. A non-binary type gets an
		/// empty instance that is registered in both maps and pushed for later reading, so cycles
		/// resolve to this instance before its members are set. A binary type is rebuilt whole from
		/// the blob whose id is stored under TYPEDATASUFFIX and is never pushed. For example, a
		/// second reference to id 4 returns the instance made by the first.
		/// </summary>
		private object GetObjectShellJson(int id)
		{
			if (idsToObjects.ContainsKey(id))
				return idsToObjects[id];
			string typeName = jsonStorage.Get(TYPENAMESUFFIX, id) as string; 
			
			Type type = TypeUtilities.FindTypeByFullName(typeName, true);
			if (type == null)
				throw new Exception(string.Format("Type '{0}' was not found", typeName));

			object result;
			if (jsonStorage.Get(DataGraph.BINARYSERIALIZATIONSUFFIX, id) == null)
			{
				try
				{
					// A DataContract type with no parameterless constructor of any visibility is
					// made with GetUninitializedObject, which runs no constructor or field
					// initializers. Every other type goes through Activator.CreateInstance, which
					// needs a public parameterless constructor.
					result = HasDataContractAttribute(type) && type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null ? System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type) : Activator.CreateInstance(type);
				}
				catch
				{
					// The type name is logged and the original exception is rethrown unchanged.
					log.Error("Error creating type " + typeName);
					throw;
				}
				toDeserialize.Push(id);
			}
			else
			{
				int binaryId = this.jsonStorage.GetBinaryStorageId(DataGraph.TYPEDATASUFFIX, id);
				byte[] data = GetBytes(binaryId);
				result = DeserializeData(data, type);
			}
			idsToObjects[id] = result;
			if (result is IReadComplete)
				objectsToFinalize.Insert(0, (IReadComplete)result);
			objectsToIDs[result] = id;
			return result;
		}

		/// <summary>
		/// Flat-store version of GetObjectShellJson. The type name is decoded from
		/// "&lt;id&gt;_TYPENAME", and a binary type's blob is read directly from
		/// "&lt;id&gt;_TYPEDATA" instead of through a separate blob id.
		/// </summary>
		private object GetObjectShell(int id)
		{
			if (idsToObjects.ContainsKey(id))
				return idsToObjects[id];
			// When the type lookup returns null, the read stops with an exception that names the
			// stored type.
			string typeName = (string)stringConverter.GetValue(this.storage.Get(id.ToString() + TYPENAMESUFFIX), this, null);
			Type type = TypeUtilities.FindTypeByFullName(typeName, true);
			if (type == null)
				throw new Exception(string.Format("Type '{0}' was not found", typeName));

			

            object result;
			if (this.storage.Get(id.ToString() + BINARYSERIALIZATIONSUFFIX) == null)
			{
				result = HasDataContractAttribute(type) && type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null ? System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type) : Activator.CreateInstance(type);
				toDeserialize.Push(id);
			}
			else
			{
				byte[] data = this.storage.Get(id.ToString() + DataGraph.TYPEDATASUFFIX);
                result = DeserializeData(data, type);
            }
			idsToObjects[id] = result;
			if (result is IReadComplete)
				objectsToFinalize.Insert(0, (IReadComplete)result);
			objectsToIDs[result] = id;
			return result;
		}
        #endregion

        #region For Writable Storage


        /// <summary>
        /// Storage for counts of each type
        /// </summary>
        internal class CounterStorage
        {
            internal int value;
            internal string className;
        }

        /// <summary>
        /// Written-object counts keyed by full type name. The too-large error lists them to show
        /// which types filled the storage.
        /// </summary>
        SyncDictionary<string, CounterStorage> counts = new SyncDictionary<string, CounterStorage>();

        public DataGraph(object w)
            :this(w,true)
        {
		}

		/// <summary>
		/// Serializes w immediately. The top object is added first, so it gets id 0, which is
		/// recorded under TOP before the loop writes the rest of the graph.
		/// </summary>
		public DataGraph(object w, bool index)
		{
			this.indexAfterSerialize = index;

			this.topObject = w;
			int id = AddWritable(w);

			jsonStorage.Put(DataGraph.TOP, id, id);

			this.StartSerializer();
		}

		bool indexAfterSerialize = true;

		/// <summary>
		/// Drains toSerialize until it is empty. For each object it bumps the type count, calls
		/// BeforeWrite, finds the object's id and records its assembly-qualified type name. It then
		/// either stores a binary blob or writes the members through a WriteStream.
		/// </summary>
		private void StartSerializer()
		{
            if (!useJsonStorage)
            {
                storage.Data = this;
                storage.Put("StoreFlat", new byte[] { });
            }
			// Giving the JSON store this graph before any record is written lets it resolve
			// objects and ids while storing.
			jsonStorage.Data = this;

			jsonStorage.Put("StoreFlat", null, 0);
			try
			{
				while (this.toSerialize.Count != 0)
				{
					object toWrite = this.toSerialize.Pop();
					CounterStorage count = null;
					if (!this.counts.TryGetValue(toWrite.GetType().FullName, out count))
					{
						count = new CounterStorage() {className = toWrite.GetType().FullName};
                        this.counts[count.className] = count;
					}
					count.value++;

					if (toWrite is IBeforeWrite)
						((IBeforeWrite)toWrite).BeforeWrite();

					int id = int.MinValue;
					// The lookup uses ReferenceComparitor, which hashes with the object's own
					// GetHashCode. If that value changed after the object was added, the
					// dictionary misses the entry, so the loop falls back to a reference scan of
					// every mapping.
					if (!objectsToIDs.TryGetValue(toWrite, out id))
					{
						log.Warn(string.Format("Problem seralizing object {0} of type {1}.  Possible equals problem.", toWrite, toWrite.GetType().FullName));
                        //brute force
                        foreach(KeyValuePair<object, int> mapping in this.objectsToIDs)
                        {
                            if(toWrite == mapping.Key)
                            {
                                id = mapping.Value;
                                break;
                            }
                        }
                        if(id == int.MinValue)
                        {
                            throw new Exception(string.Format("Problem seralizing object {0} of type {1}.  Possible equals problem.", toWrite, toWrite.GetType().FullName));
                        }
					}
					if (!useJsonStorage)
					    this.storage.Put(id + TYPENAMESUFFIX, stringConverter.GetBytes(toWrite.GetType().AssemblyQualifiedName, this));
                    // Type names are stored assembly-qualified so the reader can find the type in
                    // its assembly.
                    jsonStorage.Put(TYPENAMESUFFIX, toWrite.GetType().AssemblyQualifiedName, id);

					// A binary type is stored whole. The flat store gets a marker and the blob
					// under this object's id, while the JSON record gets the marker plus a
					// reference to a separate blob added with AddBytes, which takes the next
					// counter value. For example, when ids 0 to 4 are already taken, that blob
					// gets id 5.
					if (NeedsBinarySerialization(toWrite.GetType()))
					{
                        storage.Put(id + DataGraph.BINARYSERIALIZATIONSUFFIX, new byte[] { 1 });

                        byte[] serializedData = SerializeData(toWrite);

                        storage.Put(id + DataGraph.TYPEDATASUFFIX, serializedData);

						jsonStorage.Put(BINARYSERIALIZATIONSUFFIX, 1, id);
						int storedId = AddBytes(SerializeData(toWrite));
                        jsonStorage.Put(TYPEDATASUFFIX, new JsonBinaryStorageObject { BinaryStoredObjectId = storedId, Id = 0 }, id);
                        SetConfigurationValue(toWrite, serializedData.Length);
                    }
					else
					{
						// For IWritable types the custom Save runs first and the attribute-marked
						// members are written after it, the same order the reader uses.
						WriteStream s = new WriteStream(this, id, toWrite);

                        SetConfigurationValue(toWrite, 0);
						if (toWrite is IWritable)
						{
							IWritable writable = toWrite as IWritable;
							writable.Save(s);
                            TorveNor.Design.ConfigurationStorage.Attributes.WritableHelper.WriteObject(toWrite, s);
						}
						else if (HasWritableAttribute(toWrite.GetType()))
						{
							
							TorveNor.Design.ConfigurationStorage.Attributes.WritableHelper.WriteObject(toWrite, s);
						}
						else if (HasDataContractAttribute(toWrite.GetType()))
						{
							TorveNor.Design.ConfigurationStorage.Attributes.WritableHelper.WriteDataContractObject(toWrite, s);
						}
                    }

					// The limit applies only when MaxSize is above 100, so a value of 100 or less
					// turns the check off. It is tested after each object, so the store can pass
					// the limit by up to one object's data before the save stops.
					if (DataGraph.MaxSize > 100 && storage.StorageSize > DataGraph.MaxSize)
					{
						throw new StorageToLargeException();
					}
				}
			}
			catch(StorageToLargeException ex)
			{
				log.Error("object is too large, stopping saving = " + this.topObject.GetType()?.ToString());
				log.Error("Contents: "+Environment.NewLine 
                    + string.Join(Environment.NewLine, this.counts.Values.Select(v=>v.className + " = " + v.value)));

                throw new Exception("object is too large, stopping saving = " + this.topObject.GetType()?.ToString(), ex);
			}
		
		}

		/// <summary>
		/// Cached check for WritableAttribute, inherited attributes included.
		/// </summary>
		private static bool HasWritableAttribute(Type t)
		{
			bool result = false;
			if (DataGraph.writableAttributes.TryGetValue(t, out result))
				return result;
			else
			{
				result = t.GetCustomAttributes(typeof(WritableAttribute), true).Length != 0;
				DataGraph.writableAttributes[t] = result;
                return result;
			}
		}

		private static bool HasDataContractAttribute(Type t)
		{
			bool result = false;
			if (DataGraph.dataContractAttributes.TryGetValue(t, out result))
				return result;
			else
			{
				result = t.GetCustomAttributes(typeof(DataContractAttribute), true).Length != 0;
				DataGraph.dataContractAttributes[t] = result;
				return result;
			}
		}

		/// <summary>
		/// Adds one object and its byte count to the per-type totals used by LogStorageStats. The
		/// count is 0 for member-written objects. Nothing is recorded unless Info logging is
		/// enabled.
		/// </summary>
		private void SetConfigurationValue(object o, int sizeStored)
		{
			if (!log.IsInfoEnabled)
				return;

			DataGraph.StorageInfo si = null;
			if (this.storageCount.TryGetValue(o.GetType(), out si))
			{
				si.Count = si.Count+1;
				this.storageCount[o.GetType()] = si;
				si.TotalSize = si.TotalSize + sizeStored;
			}
			else
			{
				si = new DataGraph.StorageInfo(1, o.GetType());
				this.storageCount[o.GetType()] = si;
				si.TotalSize = sizeStored;
			}
		}

		private static MethodInfo GetProfilerTarget()
		{
			if (hasBeenFetched)
			{
				return DataGraph.mi;
			}
			Type t = TypeUtilities.FindTypeByFullName("TorveNor.Utilities.Profiler.ProfilerService", true);
			if (t != null)
			{
				DataGraph.mi = t.GetMethod("QuickAddDetail");

			}
			hasBeenFetched = true;
			return DataGraph.mi;
		}

		private static bool hasBeenFetched = false;
		private static MethodInfo mi;

		/// <summary>
		/// Counterpart of DeserializeData. A serializer registered for the runtime type is used
		/// when there is one; otherwise SerializationUtilities is used.
		/// </summary>
		private static byte[] SerializeData(object o)
		{
			IWritableSerialzer writer = WritableSerializationRegistry.GetSerializer(o.GetType());
			if(writer != null)
				return writer.Write(o);
			else
				return TorveNor.Utilities.Data.SerializationUtilities.SerializeData(o);
		}

		public int AddBytes(byte[] obj)
		{

			//brute force search.  need to switch to another soution if this is slow
			foreach (int id in this.idsToObjects.Keys)
			{
				byte[] curBytes = this.idsToObjects[id] as byte[];
				if (curBytes != null)
				{
					if (curBytes.Length == obj.Length)
					{
						for (int curByte = 0; curByte < curBytes.Length; curByte++)
						{
							if (curBytes[curByte] != obj[curByte])
							{
								break;
							}
						}
					}
				}
			}
			// objectsToIDs compares by reference, so this entry can be found only through this
			// same array instance.
			this.objectsToIDs[obj] = ++this.counter;
			this.idsToObjects[counter] = obj;
			this.storage.Put(counter.ToString() ?? "", obj);

			return this.counter;
		}

		/// <summary>
		/// Returns obj's id, adding the object on first sight, and rejects with an exception any
		/// type WritableHelper does not accept. Calling it again with the same instance returns the
		/// existing id without queuing the object again, which keeps shared and cyclic references
		/// from being written twice.
		/// </summary>
		public int AddWritable(object obj)
		{
			if (!WritableHelper.IsWritable(obj.GetType()))
			{
				throw new Exception(obj.GetType().FullName + " is not writable");
			}

			int id = 0;
			if (this.objectsToIDs.TryGetValue(obj, out id))
			{
				return id;
			}

			this.counter++;

			this.objectsToIDs[obj] = counter;
			this.idsToObjects[counter] = obj;
			if (obj is IReadComplete)
				objectsToFinalize.Insert(0, (IReadComplete)obj);
			this.toSerialize.Push(obj);

			return this.counter;

		}

		/// <summary>
		/// Registers a blob under an id the caller chooses, without touching counter. An id that
		/// counter later hands out would overwrite this entry.
		/// </summary>
		public void AddBytes(int id, byte[] obj)
		{
		   
			this.objectsToIDs[obj] = id;
			this.idsToObjects[id] = obj;
			this.storage.Put(id.ToString() ?? "", obj);

		}

		/// <summary>
		/// Reads only the flat store, keyed by the id string.
		/// </summary>
		public byte[] GetBytes(int id)
		{
			return this.storage.Get(id.ToString());
		}

		/// <summary>
		/// Public ways to resolve a referenced id in the flat and JSON formats. On first request
		/// both create the object and queue it for reading.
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
		/// Logs per-type counts and sizes in ascending count order. A size is printed only when it
		/// is non-zero, which is the case for binary-stored types.
		/// </summary>
		public void LogStorageStats()
		{
			if (!log.IsInfoEnabled)
				return;
			StorageInfo[] stats = storageCount.Values.ToArray();
			Array.Sort(stats);
			log.Info("** START LOG STORAGE " + this.TopObject.GetType().Name + "**");
			Array.ForEach(stats, ass => log.Info("Size " + ass.ClassName.FullName + " = " + ass.Count.ToString() + (ass.TotalSize == 0 ? "" : "bytes " + ass.TotalSize.ToString() )));
			log.Info("** END LOG STORAGE " + this.TopObject.GetType().Name + "**");
		}

		public enum InSerializer
		{
			No, Yes, Ignore
		}



		
		/// <summary>
		/// Per-type stats entry. CompareTo orders by Count only and treats any object that is not a
		/// StorageInfo as equal.
		/// </summary>
		private class StorageInfo : IComparable
		{
			int count;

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
			long totalSize=0;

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

			Type className;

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


			public int CompareTo(object obj)
			{
				if (obj is StorageInfo)
				{
					return this.Count.CompareTo((obj as StorageInfo).Count);
				}
				else
				{
					return 0;
				}
			}
		}

		/// <summary>
		/// Gets the serialized data.
		/// </summary>
		public  byte[] OutputValue
		{
			// JSON output is built by the JsonStorage, which is given this graph to resolve ids.
			// Otherwise the flat store's bytes are returned.
			get
			{
                if (useJsonStorage)
                {
                    var bytes = this.jsonStorage.GetOutputValue(this);
                    return bytes;
                }
                else
                    return this.storage.GetBytes();
            }
		}

		private object topObject;

		
		/// <summary>
		/// Gets the top object.
		/// </summary>
		public object TopObject
		{
			get
			{
				return this.topObject;
			}
		}

		private static int _maxSize = 40000000;

		/// <summary>
		/// Max Size of the storage in bytes.  Default to 40,000,000 bytes
		/// </summary>
		public static int MaxSize
		{
			get
			{
				return _maxSize;
			}
            set { _maxSize = value; }
		}

		

		/// <summary>
		/// Equality is by reference (object ==), while hashing uses the object's own GetHashCode.
		/// Two equal but distinct objects can share a bucket but remain separate keys.
		/// </summary>
		private class ReferenceComparitor : IEqualityComparer<object>
		{

			#region IEqualityComparer<object> Members

			public bool Equals(object x, object y)
			{
                return x == y;
			}

			public int GetHashCode(object obj)
			{
                return obj.GetHashCode();
			}

			#endregion
		}

		/// <summary>
		/// Byte size of the flat store, the same figure the MaxSize check uses.
		/// </summary>
		public uint Size
		{
			get
			{
				return this.storage.StorageSize;
			}
		}


		/// <summary>
		/// Per-type cache for NeedsBinarySerialization, shared by all instances. A serializer
		/// registered after a type's first lookup does not change its cached answer.
		/// </summary>
		static SyncDictionary<Type, bool> needsSeralization = new SyncDictionary<Type, bool>();

		/// <summary>
		/// Decides in priority order whether a type is stored as one blob. A registered serializer
		/// means yes, even for IWritable or attributed types. Otherwise IWritable,
		/// WritableAttribute or DataContractAttribute means member by member, and any other type
		/// falls back to a blob. For example, a DataContract class with a registered serializer is
		/// stored as a blob.
		/// </summary>
		private bool NeedsBinarySerialization(Type type)
		{
			bool result = false;
			if (needsSeralization.TryGetValue(type, out result))
				return result;
			else if (WritableSerializationRegistry.GetSerializer(type) != null)
			{
				result = true;
				needsSeralization[type] = result;
				return result;
			}
			else if (typeof(IWritable).IsAssignableFrom(type))
			{
				result = false;
				needsSeralization[type] = result;
				return result;
			}
			else if (!ArrayUtilities.IsEmpty(type.GetCustomAttributes(typeof(WritableAttribute), true)))
			{
				result = false;
				needsSeralization[type] = result;
				return result;
			} 
			else if (!ArrayUtilities.IsEmpty(type.GetCustomAttributes(typeof(DataContractAttribute), true)))
			{
				result = false;
				needsSeralization[type] = result;
				return result;
			}
			else
			{
				result = true;
				needsSeralization[type] = result;
				return result;
			}
		}
		private bool NeedsDataContractWritableSerialization(Type type)
		{
			return
				!typeof(IWritable).IsAssignableFrom(type) 
				&& ArrayUtilities.IsEmpty(type.GetCustomAttributes(typeof(WritableAttribute), true)) 
				&& !ArrayUtilities.IsEmpty(type.GetCustomAttributes(typeof(DataContractAttribute), true));
		}

		#endregion

        void StartDeserialzer(Object topObj)
        {

        	if (storage.Get("NeedsIndexing") != null)
        	{
        		storage.Reindex(true);
        	}

        	byte[] idvalue = storage.Get(TOP);

        	var rawTopObjectId = intConverter.GetValue(idvalue,this,null);

        	int topObjectId = (int) rawTopObjectId;
        	if (topObj != null && storage.Get(topObjectId + BINARYSERIALIZATIONSUFFIX) == null)
        	{
        		idsToObjects[topObjectId] = topObj;
        		if (topObj is IReadComplete)
        			objectsToFinalize.Insert(0, topObj as IReadComplete);
        		objectsToIDs[topObj] = topObjectId;
        		toDeserialize.Push(topObjectId);
        		topObject = topObj;
        	}
        	else
        	{
        		topObject = GetObjectShell(topObjectId);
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
        		object objectToRead = idsToObjects[id];

        		if (objectToRead is IBeforeRead)
        			(objectToRead as IBeforeRead).BeforeRead();

        		ReadStream stream  = null;
        		if (hasFlatSerialization)
        		{
        			stream = new ReadStream(this, id);
        		}
        		else
        		{
        			byte[] data = storage.Get(id + TYPEDATASUFFIX);
        			stream = new ReadStream(this, data);
        		}
        		try
        		{
        			if (objectToRead is IWritable)
        			{
        				IWritable writable = objectToRead as IWritable;
        				writable.Read(stream);
        				WritableHelper.ReadObject(objectToRead, stream);
        			}
        			else if (objectToRead.GetType().GetCustomAttributes(typeof(WritableAttribute), true).Length > 0)
        			{
        				WritableHelper.ReadObject(objectToRead, stream);
        			}
        			else if (objectToRead.GetType().GetCustomAttributes(typeof(DataContractAttribute), true).Length > 0)
        			{
        				WritableHelper.ReadDataContractObject(objectToRead, stream);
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
        	while (toDeserialize.Count != 0)
        	{
        		var id = toDeserialize.Pop();
        		var objectToRead = idsToObjects[id];

        		if (objectToRead is IBeforeRead)
        			(objectToRead as IBeforeRead).BeforeRead();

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
        			if (objectToRead is IWritable)
        			{
        				IWritable writable = objectToRead as IWritable;
        				writable.Read(stream);
        				WritableHelper.ReadObject(objectToRead, stream);
        			}
        			else if (objectToRead.GetType().GetCustomAttributes(typeof(WritableAttribute), true).Length > 0)
        			{
        				WritableHelper.ReadObject(objectToRead, stream);
        			}
        			else if (objectToRead.GetType().GetCustomAttributes(typeof(DataContractAttribute), true).Length > 0)
        			{
        				WritableHelper.ReadDataContractObject(objectToRead, stream);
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
	}


	/// <summary>
	/// Provides methods for serializing and deserializing writable 
	/// objects to/from binary format. Requires that 
	/// Assembly.Load(objectToSerialize.GetType().Assembly) must work.
	/// </summary>
	public static class ObjectGraphSerializer
	{
		/// <summary>
		/// Returns null for a null graph. Otherwise the DataGraph constructor walks the whole graph
		/// and the encoded bytes are returned.
		/// </summary>
		public static byte[] Serialize(object graph)
		{
			if (graph == null)
				return null;
			DataGraph storage = new DataGraph(graph);
			return (storage.OutputValue);
		}

		/// <summary>
		/// Same as Serialize(graph), but passes the index flag to the DataGraph constructor.
		/// </summary>
		public static byte[] Serialize(object graph, bool index)
		{
			if (graph == null)
				return null;
			DataGraph storage = new DataGraph(graph, index);
			return (storage.OutputValue);
		}

        /// <summary>
        /// Serialize with Stats outputted for each object.  Use when trying to lower the size you're serializing
        /// </summary>
        public static byte[] SerializeWithStatOutput(object graph, bool index)
        {
            // Stats are logged only when Info logging is enabled, because counts are collected
            // only then.
            if (graph == null)
                return null;
            DataGraph storage = new DataGraph(graph, index);
            storage.LogStorageStats();
            return (storage.OutputValue);
        }

		/// <summary>
		/// The overloads without a policy pass Inherit, which keeps the current thread's reference
		/// policy for the read.
		/// </summary>
		public static T Deserialize<T>(byte[] value)
		{
			return ObjectGraphSerializer.Deserialize<T>(value, DataGraph.ReferenceUpdatePolicy.Inherit);
		}

		public static object Deserialize(byte[] value)
		{
			return ObjectGraphSerializer.Deserialize(value, DataGraph.ReferenceUpdatePolicy.Inherit);
		}

		/// <summary>
		/// Fills knownObject in place, unless the stored top object was a binary blob; in that case
		/// a new instance is returned.
		/// </summary>
		public static T Deserialize<T>(byte[] value, T knownObject)
		{
			return ObjectGraphSerializer.Deserialize<T>(value, knownObject, DataGraph.ReferenceUpdatePolicy.Inherit);
		}

		public static object Deserialize(byte[] value, object knownObject)
		{
			return ObjectGraphSerializer.Deserialize(value, knownObject, DataGraph.ReferenceUpdatePolicy.Inherit);
		}

		public static T Deserialize<T>(byte[] value, DataGraph.ReferenceUpdatePolicy forceReferenceUpdates)
		{
			// The cast throws InvalidCastException when the stored top object is not a T.
			DataGraph storage = new DataGraph(value, forceReferenceUpdates);
			return ((T)storage.TopObject);
		}

		public static object Deserialize(byte[] value, DataGraph.ReferenceUpdatePolicy forceReferenceUpdates)
		{
			DataGraph storage = new DataGraph(value, forceReferenceUpdates);
			return (storage.TopObject);
		}

		public static T Deserialize<T>(byte[] value, T knownObject, DataGraph.ReferenceUpdatePolicy forceReferenceUpdates)
		{
			DataGraph storage = new DataGraph(value, knownObject, forceReferenceUpdates);
			return ((T)storage.TopObject);
		}

		public static object Deserialize(byte[] value, object knownObject, DataGraph.ReferenceUpdatePolicy forceReferenceUpdates)
		{
			DataGraph storage = new DataGraph(value, knownObject, forceReferenceUpdates);
			return (storage.TopObject);
		}

		/// <summary>
		/// Copies through a round trip to bytes with NoUpdate. Only objects reachable through
		/// stored members are copied, and references shared inside the graph stay shared in the
		/// copy.
		/// </summary>
		public static object Clone(object source)
		{
			return ObjectGraphSerializer.Deserialize(ObjectGraphSerializer.Serialize(source), DataGraph.ReferenceUpdatePolicy.NoUpdate);
		}

		public static T Clone<T>(T source)
		{
			return ObjectGraphSerializer.Deserialize<T>(ObjectGraphSerializer.Serialize(source), DataGraph.ReferenceUpdatePolicy.NoUpdate);
		}
	}
}
