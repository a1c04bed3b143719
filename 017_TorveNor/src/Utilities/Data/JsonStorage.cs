/*
 * Stores named values in JSON objects keyed by integer id, with id 0 as the top object, and packs
 * them into a binary blob. The blob is the UTF-8 marker "JsonStorage" followed by a zip that holds
 * the serialized JSON as an entry of that name, plus one entry per binary payload named by its
 * integer id. Put and Get fill and read the objects. GetOutputValue builds the blob, pulling bytes
 * from a DataGraph, and the byte-array constructor reverses it, feeding the payloads back into the
 * graph and otherData. IsJsonStorage tests a blob for the marker.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using TorveNor.Data.DataTypes;
using TorveNor.Design.ConfigurationStorage;

using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace TorveNor.Utilities.Data
{
    /// <summary>
    /// Represents a binary payload inside a JSON object, while the bytes themselves are stored
    /// separately under BinaryStoredObjectId.
    /// </summary>
    public class JsonBinaryStorageObject
    {
        public JsonBinaryStorageObject()
        {

        }
        int id;
        public int Id
        {
            get
            {
                return id;
            }
            set
            {
                id = value;
            }
        }

        int binaryStoredObjectId;
        public int BinaryStoredObjectId
        {
            get
            {
                return binaryStoredObjectId;
            }
            set
            {
                binaryStoredObjectId = value;
            }
        }
    }
    /// <summary>
    /// One bag of named values, where a value may be a plain object or a JsonBinaryStorageObject
    /// reference to a binary payload.
    /// </summary>
    public class JsonStorageObject
    {
        public JsonStorageObject()
        {

        }

        Dictionary<string, object> v = new Dictionary<string, object>();
        public void PutObject(string name, object value)
        {
            // Uses indexer assignment, so a repeated name overwrites the earlier value instead of
            // throwing.
            v[name] = value;
        }
        public Dictionary<string, object> V
        {
            get
            {
                return v;

            }
            set
            {
                v = value;
            }
        }
        int id = 0;
        public int Id
        {
            get
            {
                return id;
            }
            set
            {
                id = value;
            }
        }
        public bool ContainsName(string name)
        {
            return this.V.ContainsKey(name);
        }
        public object GetValue(string name)
        {
            if(this.ContainsName(name))
            {
                return this.V[name];
            }
            return null;
        }
        /// <summary>
        /// name must exist, because the indexer throws KeyNotFoundException otherwise. After
        /// loading from JSON the value is a parsed JSON object rather than a
        /// JsonBinaryStorageObject, so its text is deserialized again. Any failure in that step
        /// returns 0.
        /// </summary>
        public int GetBinaryObjectId(string name)
        {
            object o = this.V[name];
            if (o is JsonBinaryStorageObject)
                return ((JsonBinaryStorageObject)o).BinaryStoredObjectId;

            try
            {
                JsonBinaryStorageObject jbsObject = JsonConvert.DeserializeObject<JsonBinaryStorageObject>(o.ToString());
                return jbsObject.BinaryStoredObjectId;
            }
            catch
            {
            }
            return 0;
        }
    }
    public class JsonStorage
    {
        public const string JSON_STORAGE_FILE_NAME = "JsonStorage";
        const string JSON_STORAGE_ZIP_NAME = "JsonStorage.zip";

        /// <summary>
        /// Every JsonStorageObject, keyed by its id; key 0 holds the top object.
        /// </summary>
        Dictionary<int, JsonStorageObject> objects = new Dictionary<int, JsonStorageObject>();
        internal DataGraph Data { get; set; }

        public Dictionary<int, JsonStorageObject> Objects
        {
            get
            {
                return objects;
            }
            set
            {
                objects = value;
            }
        }
        /// <summary>
        /// Reads null when nothing is stored under key 0; setting it replaces whatever is there.
        /// </summary>
        public JsonStorageObject TopJsonObject
        {
            get
            {
                if(this.objects.ContainsKey(0))
                {
                    return this.objects[0];
                }
                return null;
            }
            set
            {
                this.objects[0] = value;
            }
        }
        /// <summary>
        /// Null values are skipped entirely. The top object is created on the first non-null Put
        /// even when the value goes elsewhere, and an id not seen before gets a new object. For
        /// example, Put("a", 5, 3) on empty storage leaves objects with keys 0 and 3.
        /// </summary>
        public void Put(string name, object o, int id)
        {
            if(o == null)
            {
                return;
            }
            if (TopJsonObject == null)
            {
                TopJsonObject = new JsonStorageObject();
                TopJsonObject.Id = 0;
            }
            if (id == 0)
            {
                TopJsonObject.PutObject(name,o);
                return;
            }
                
            JsonStorageObject js = null;
            if (!this.objects.ContainsKey(id))
            {
                js = new JsonStorageObject();
                js.Id = id;
                this.objects[id] = js;
            }
            else
            {
                js = objects[id];
            }
            
            js.PutObject(name,o);
        }

        /// <summary>
        /// Ids of 0 or below read the top object, and get null when there is none.
        /// </summary>
        public object Get(string name, int id)
        {
            // Positive ids never fall back to the top object: a missing id or a missing name gives
            // null.
            if(id > 0)
            {
                JsonStorageObject js = null;
                if(this.objects.ContainsKey(id))
                {
                    js = this.objects[id];
                }
                if(js != null && js.V.ContainsKey(name))
                {
                    return js.V[name];
                }
                return null;
            }
            if (TopJsonObject != null && TopJsonObject.V.ContainsKey(name))
            {
                return TopJsonObject.V[name];
            }
            return null;
        }

        /// <summary>
        /// Uses the same id rule as Get but reports only whether the name is present.
        /// </summary>
        public bool ContainsValue(string name, int id)
        {
            if (id > 0)
            {
                JsonStorageObject js = null;
                if (this.objects.ContainsKey(id))
                {
                    js = this.objects[id];
                }
                return js != null && js.V.ContainsKey(name);
            }
            return TopJsonObject != null && TopJsonObject.V.ContainsKey(name);
        }

        public JsonStorageObject GetJsonStorageObject(int id)
        {
            if(this.objects.ContainsKey(id))
            {
                return this.objects[id];
            }
            return null;
        }


        /// <summary>
        /// Raw binary payloads read by the byte-array constructor, keyed by the id parsed from each
        /// zip entry name.
        /// </summary>
        internal Dictionary<int, byte[]> otherData = new Dictionary<int, byte[]>();

        public string GetJsonString()
        {
            // Only the objects map is serialized; binary payloads travel as separate zip entries.
            return JsonConvert.SerializeObject(this.objects, new JsonConverter[] { new KeyValuePairConverter() });
        }

        public Dictionary<int, JsonStorageObject> DeserializeJsonString(string data)
        {
            return JsonConvert.DeserializeObject(data, typeof(Dictionary<int, JsonStorageObject>), new KeyValuePairConverter()) as Dictionary<int, JsonStorageObject>;
        }

        /// <summary>
        /// Decodes the first JSON_STORAGE_FILE_NAME.Length bytes as UTF-8 and compares them with
        /// the marker. Null input, or input shorter than the marker, gives false.
        /// </summary>
        public static bool IsJsonStorage(byte[] bytes)
        {
            if (bytes == null || bytes.Length < JSON_STORAGE_FILE_NAME.Length)
            {
                return false;
            }
            byte[] jsonStorageRead = new byte[JSON_STORAGE_FILE_NAME.Length];
            Buffer.BlockCopy(bytes, 0, jsonStorageRead, 0, JSON_STORAGE_FILE_NAME.Length);
            string storageName = System.Text.Encoding.UTF8.GetString(jsonStorageRead, 0, JSON_STORAGE_FILE_NAME.Length);
            if (string.Equals(JSON_STORAGE_FILE_NAME, storageName))
            {
                return true;
            }
            return false;
        }

        public JsonStorage() 
        {
        }

        /// <summary>
        /// Expects bytes to begin with the marker. The marker's length is skipped without checking
        /// and the rest is unzipped. If there is no JSON entry, Objects stays empty. Every other
        /// entry name must parse as an int, or int.Parse throws, and its contents go to the graph
        /// (when one is given) and to otherData.
        /// </summary>
        public JsonStorage(byte[] bytes, DataGraph graph, object topObject)
        {
            byte[] jsonStorageData = new byte[bytes.Length - JSON_STORAGE_FILE_NAME.Length];
            Buffer.BlockCopy(bytes, JSON_STORAGE_FILE_NAME.Length, jsonStorageData, 0, bytes.Length - JSON_STORAGE_FILE_NAME.Length);
            FileData[] files = JsonConversionUtility.UnpackFiles(jsonStorageData);

            FileData jsonFile = files.FirstOrDefault(fd => fd.FileName == JSON_STORAGE_FILE_NAME);
            if (jsonFile != null)
            {
                byte[] jsonBytes = jsonFile.Contents;
                string jsonString = System.Text.Encoding.UTF8.GetString(jsonBytes, 0, jsonBytes.Length);
                this.Objects = this.DeserializeJsonString(jsonString);
            }
            var binaryFiles = files.Where(fd => fd.FileName != JSON_STORAGE_FILE_NAME);
            if(binaryFiles.Any())
            {
                foreach (FileData data in binaryFiles)
                {
                    if (graph != null)
                    {
                        graph.AddBytes(int.Parse(data.FileName),data.Contents);
                    }
                    otherData[int.Parse(data.FileName)] = data.Contents;
                }
            }
        }
        /// <summary>
        /// id must be a key in objects, or the indexer throws; the result comes from
        /// GetBinaryObjectId.
        /// </summary>
        public int GetBinaryStorageId(string name, int id)
        {
            return this.objects[id].GetBinaryObjectId(name);
        }
        public byte[] GetOutputValue(DataGraph graph)
        {

            string json = GetJsonString();

            byte[] jsonBytes = Encoding.UTF8.GetBytes(json);



            FileData jsonStorageFile = new FileData()
            {
                FileName = JSON_STORAGE_FILE_NAME
                ,
                Contents = jsonBytes
            };
            List<FileData> allFiles = new List<FileData>();
            int fileSizes = 0;
            // Only values still held as JsonBinaryStorageObject instances are exported here, each
            // as an entry named by its id, with bytes from graph.GetBytes. The running total is
            // checked after each file. With MaxSize 1000 and two 600-byte files, the second brings
            // the total to 1200 and throws. A MaxSize of 100 or less turns the check off.
            foreach (KeyValuePair<int, JsonStorageObject> o in this.Objects)
            {
                foreach (KeyValuePair<string, object> pair in o.Value.V)
                {
                    if (pair.Value is JsonBinaryStorageObject)
                    {
                        var bytes = pair.Value as JsonBinaryStorageObject;
                        var byteData = graph.GetBytes(bytes.BinaryStoredObjectId);
                        FileData binaryFile = new FileData(bytes.BinaryStoredObjectId.ToString(), byteData);
                        fileSizes += binaryFile.Length;
                        if (DataGraph.MaxSize > 100 && fileSizes > DataGraph.MaxSize)
                        {
                            throw new StorageToLargeException();
                        }
                        allFiles.Add(binaryFile);
                    }
                }
            }
            // The JSON entry is added after the binary entries that passed the size check.
            allFiles.Add(jsonStorageFile);


            // Any other byte array in the graph whose id has no entry yet is added too. The
            // constructor reads every non-JSON entry, so these payloads load back as well.
            foreach (var possibleBinary in graph.idsToObjects)
            {
                if (possibleBinary.Value is byte[] && allFiles.FirstOrDefault(bf => bf.FileName == possibleBinary.Key.ToString()) == null)
                {
                    allFiles.Add(new FileData(possibleBinary.Key.ToString(), possibleBinary.Value as byte[]));
                }
            }




            FileData zippedStorageObject = JsonConversionUtility.PackFiles(JSON_STORAGE_ZIP_NAME, allFiles.ToArray());
            // The marker is written before the zip so that IsJsonStorage and the constructor can
            // recognise and strip it. For example, a 500-byte zip yields 511 bytes.
            byte[] sqlLoadNeedsFileName = Encoding.UTF8.GetBytes(JSON_STORAGE_FILE_NAME);
            byte[] returnValue = new byte[sqlLoadNeedsFileName.Length + zippedStorageObject.Contents.Length];
            Buffer.BlockCopy(sqlLoadNeedsFileName, 0, returnValue, 0, sqlLoadNeedsFileName.Length);
            Buffer.BlockCopy(zippedStorageObject.Contents, 0, returnValue, sqlLoadNeedsFileName.Length, zippedStorageObject.Contents.Length);
            return returnValue;
        }
    }
}
