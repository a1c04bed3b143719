/*
 * Keeps named values per integer id and saves them as a byte blob: the UTF-8 text "JsonStorage"
 * followed by a zip archive. The archive holds an entry named "JsonStorage" with the JSON of the
 * Objects dictionary, plus one entry per binary blob, named by its decimal id. Put, Get and
 * ContainsValue work on the in-memory dictionary, where id 0 is the top object. GetOutputValue
 * writes the blob, taking binary contents from a DataGraph, and the byte-array constructor reads
 * it back; that constructor does not check the prefix, which IsJsonStorage does.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using TorveNor.Design.ConfigurationStorage;
using Newtonsoft.Json.Converters;
using ICSharpCode.SharpZipLib.Zip;
using TorveNor.Data.DataTypes;

namespace TorveNor.Utilities.Data
{
	public class JsonStorage
	{
		public const string JSON_STORAGE_FILE_NAME = "JsonStorage";
		private const string JSON_STORAGE_ZIP_NAME = "JsonStorage.zip";

		/// <summary>
		/// Keyed by object id; key 0 holds the top object exposed by TopJsonObject.
		/// </summary>
		private Dictionary<int, JsonStorageObject> objects = new Dictionary<int, JsonStorageObject>();

        internal DataGraph Data { get; set; }
        /// <summary>
        /// Binary blobs read in by the byte-array constructor, keyed by the id parsed from each zip
        /// entry name.
        /// </summary>
        internal Dictionary<int, byte[]> otherData = new Dictionary<int, byte[]>();

		public Dictionary<int, JsonStorageObject> Objects
		{
			get { return this.objects; }
			set { this.objects = value; }
		}

		public JsonStorageObject TopJsonObject
		{
			get
			{
				if(objects.ContainsKey(0))
					return objects[0];
				return null;
			}
			set
			{
				// Setting replaces whatever is stored under key 0.
				objects[0] = value;
			}
		}
		public JsonStorage()
        {  }

		public JsonStorage(byte[] bytes, DataGraph graph, object topObject)
        {
            // The marker is ASCII, so its byte count equals its character count, and this cuts off
            // exactly the 11 marker bytes; input shorter than that gives a negative array length
            // and throws.
            byte[] justJson = new byte[bytes.Length - JSON_STORAGE_FILE_NAME.Length];
			Buffer.BlockCopy(bytes, JSON_STORAGE_FILE_NAME.Length, justJson, 0, bytes.Length - JSON_STORAGE_FILE_NAME.Length);

            var unpacked = JsonConversionUtility.UnpackFiles(justJson);
            // The JSON entry is optional; without it, Objects keeps its empty dictionary.
            var jsonFile = unpacked.FirstOrDefault(fd => fd.FileName == JSON_STORAGE_FILE_NAME);
            if (jsonFile != null)
            {
                byte[] contents = jsonFile.Contents;
                string jsonString = Encoding.UTF8.GetString(contents, 0, contents.Length);

                this.Objects = DeserializeJsonString(jsonString);
            }

			// Every other entry name must parse as an int, or int.Parse throws FormatException.
			var otherData = unpacked.Where(fd => fd.FileName != JSON_STORAGE_FILE_NAME);
            if (otherData.Any())
            {
                foreach (var fd in otherData)
                {
                    if(graph != null)
						graph.AddBytes(int.Parse(fd.FileName), fd.Contents);   //graph will be null if we're just reading in the file
                    // A later entry with the same id overwrites an earlier one.
                    this.otherData[int.Parse(fd.FileName)] = fd.Contents;
                }
            }
		}

        public void Put(string name, object o, int id)
        {
            // Null values are ignored, so a later Get of that name still returns whatever was
            // stored before, or null.
            if (o == null)
                return;

            // The top object is created on the first non-null Put of any id, so TopJsonObject is
            // non-null from then on.
            if(TopJsonObject == null)
            {
                TopJsonObject = new JsonStorageObject() {Id = 0};
            }
            

            if (id == 0)
            {
                TopJsonObject.PutObject(name, o);
            }
            else
            {
                JsonStorageObject jso = null;
                // Objects for non-zero ids are created on first use; a repeated Put with the same
                // name overwrites the earlier value.
                if (!objects.ContainsKey(id))
                {
                    jso = new JsonStorageObject() { Id = id };
                    objects[id] = jso;
                }
                else
                {
                    jso = objects[id];
                }
                
                jso.PutObject(name, o);
            }      
        }
        public object Get(string name, int id)
        {
            // Any id of zero or below reads the top object. A missing object or name returns null;
            // ContainsValue tells the two cases apart.
            if (id > 0)
            {
                JsonStorageObject jso = null;
                if(objects.ContainsKey(id))
                {
                    jso = objects[id];
                }
                
                if (jso != null && jso.V.ContainsKey(name))
                {
                    return jso.V[name];
                }
                return null;
            }
            else
            {
                if (TopJsonObject != null && TopJsonObject.V.ContainsKey(name))
                    return TopJsonObject.V[name];
                return null;
            }
        }

        /// <summary>
        /// Returns whether or not jsonstorage contains the value for a given id
        /// </summary>
        /// <param name="name"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        public bool ContainsValue(string name, int id)
        {
            if (id > 0)
            {
                JsonStorageObject jso = null;
                if (objects.ContainsKey(id))
                {
                    jso = objects[id];
                }

                return jso != null && jso.V.ContainsKey(name);
            }
            else
            {
                return TopJsonObject != null && TopJsonObject.V.ContainsKey(name);
            }
        }

        /// <summary>
        /// Return the associated JsonStorageObject for an Id or null if no such thing exist
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public JsonStorageObject GetJsonStorageObject(int id)
        {
            if (objects.ContainsKey(id))
                return objects[id];
            return null;
        }


		/// <summary>
		/// The dictionary's int keys become JSON property names such as "0" and "7", and
		/// DeserializeJsonString reads that shape back with the same converter.
		/// </summary>
		public string GetJsonString()
        {
            // Create the output value
            string json = JsonConvert.SerializeObject(objects, new KeyValuePairConverter() );
            return json;
        }

		public Dictionary<int, JsonStorageObject> DeserializeJsonString(string data)
        {
			return JsonConvert.DeserializeObject(data, typeof(Dictionary<int, JsonStorageObject>), new KeyValuePairConverter() ) as Dictionary<int, JsonStorageObject>;
        }

		public static bool IsJsonStorage(byte[] bytes)
		{
			byte[] segment = new byte[JSON_STORAGE_FILE_NAME.Length];
			// Input shorter than the marker makes BlockCopy throw ArgumentException instead of
			// returning false.
			Buffer.BlockCopy(bytes, 0, segment, 0, JSON_STORAGE_FILE_NAME.Length);
			String readContentText = Encoding.UTF8.GetString(segment, 0, JSON_STORAGE_FILE_NAME.Length);

			if (String.Equals(JSON_STORAGE_FILE_NAME, readContentText))
				return true;
			return false;
		}

        public byte[] GetOutputValue(DataGraph graph)
        {
            string json = GetJsonString();

            byte[] jsonBytes = Encoding.UTF8.GetBytes(json);
            FileData mainFileData = new FileData()
            {
                FileName = JSON_STORAGE_FILE_NAME,
                Contents = jsonBytes,
            };

            List<FileData> packMe = new List<FileData>();

            var size = 0;
            foreach (var item in Objects)
            {
                foreach(var obj in item.Value.V)
                {
                    if(obj.Value is JsonBinaryStorageObject)
                    {
                        var jbso = (obj.Value as JsonBinaryStorageObject);
                        var objBytes = graph.GetBytes(jbso.BinaryStoredObjectId);
                        var fd = new FileData(jbso.BinaryStoredObjectId.ToString(), objBytes);
                        size += fd.Length;
                        // Only binary entries count toward the limit, and the check is off when
                        // MaxSize is 100 or less. Example: with MaxSize 1000 and two blobs of 600
                        // bytes each, the running size reaches 1200 at the second blob and
                        // StorageToLargeException is thrown.
                        if (DataGraph.MaxSize > 100 && size > DataGraph.MaxSize)
                            throw new StorageToLargeException();
                        packMe.Add(fd);
                    }
                }
                
            }
            // The JSON entry is added after the binaries and does not count toward size.
            packMe.Add(mainFileData);


            // Byte arrays held by the graph are also packed under their id, unless an entry with
            // that name is already present; these don't count toward the size limit either.
            foreach (var possibleBinary in graph.idsToObjects)
            {
                if (possibleBinary.Value is byte[])
                {
                    // It's a binary file!
                    if (packMe.FirstOrDefault(bf => bf.FileName == possibleBinary.Key.ToString()) == null)
                    {
                        packMe.Add(new FileData(possibleBinary.Key.ToString(), possibleBinary.Value as byte[]));
                    }
                }
            }

            FileData packedData = JsonConversionUtility.PackFiles(JSON_STORAGE_ZIP_NAME, packMe.ToArray());

            // Prepend our identifier
            byte[] ourbytes = Encoding.UTF8.GetBytes(JSON_STORAGE_FILE_NAME);
            // The result is the UTF-8 marker followed by the zip bytes, which is the layout that
            // IsJsonStorage and the byte-array constructor expect.
            byte[] finalbytes = new byte[ourbytes.Length + packedData.Contents.Length];
            Buffer.BlockCopy(ourbytes, 0, finalbytes, 0, ourbytes.Length);
            Buffer.BlockCopy(packedData.Contents, 0, finalbytes, ourbytes.Length, packedData.Contents.Length);

            return finalbytes;
        }

        public int GetBinaryStorageId(string name, int id)
        {
            // Throws KeyNotFoundException if the id has no object or the name is not in it; a
            // value that is not a binary reference gives 0.
            return this.objects[id].GetBinaryObjectId(name);
        }
	}

	/// <summary>
	/// A value stored in V that refers to a binary blob; BinaryStoredObjectId is both the DataGraph
	/// id and the zip entry name used by GetOutputValue.
	/// </summary>
	public class JsonBinaryStorageObject
	{
		private int id;
		private int binaryStoredObjectId;

		public JsonBinaryStorageObject()
		{

		}

		public int Id
		{
			get { return this.id; }
			set { this.id = value; }
		}

		public int BinaryStoredObjectId
		{
			get { return this.binaryStoredObjectId; }
			set { this.binaryStoredObjectId = value; }
		}
	}

	public class JsonStorageObject
	{
		/// <summary>
		/// Values by name; PutObject overwrites an existing name.
		/// </summary>
		private Dictionary<string, object> v = new Dictionary<string, object>();
		private int id;

		public void PutObject(string name, object value)
		{
			v[name] = value;
		}
		
		public Dictionary<string, object> V
		{
			get { return this.v; }
			set { this.v = value; }
		}

		public int Id
		{
			get { return this.id; }
			set { this.id = value; }
		}

		public bool ContainsName(string name)
		{
			return this.V.ContainsKey(name);
		}

		public object GetValue(string name)
		{
			if(ContainsName(name))
				return this.V[name];
			return null;
		}

        public int GetBinaryObjectId(string name)
        {
            // The indexer throws if the name is absent. A stored instance is read directly, and
            // anything else is re-parsed from its ToString text. Any failure, including a null
            // value, gives 0, and JSON object text without the id field parses without error and
            // also gives 0.
            object o = this.V[name];
            if (o is JsonBinaryStorageObject)
                return ((JsonBinaryStorageObject)o).BinaryStoredObjectId;
            try
            {
                var binaryObjectRef = JsonConvert.DeserializeObject<JsonBinaryStorageObject>(o.ToString());
                return binaryObjectRef.BinaryStoredObjectId;
            }
            catch
            {
                // Failed, this is not a binary property
                return 0;
            }
        }
	}
}
