using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using TorveNor.Data.ORMapper;
using TorveNor.Data.DataTypes;
using ICSharpCode.SharpZipLib.Zip;
using TorveNor.Design.ConfigurationStorage;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace TorveNor.Utilities.Data
{
    /// <summary>
    /// A JSON object configuration storage service.
    /// </summary>
    public class JsonStorage
    {  
        internal DataGraph Data { get; set; }
        private Dictionary<int, JsonStorageObject> objects = new Dictionary<int, JsonStorageObject>();
        internal Dictionary<int, byte[]> otherData = new Dictionary<int, byte[]>();

        public const string JSON_STORAGE_FILE_NAME = "JsonStorage";
        private const string JSON_STORAGE_ZIP_NAME = "JsonStorage.zip";

        public JsonStorage()
        {
            
        }

        /// <summary>
        /// Deserializes a byte array into a JSON storage object.
        /// </summary>
        /// <param name="bytes">The raw bytes.</param>
        public JsonStorage(byte[] bytes, DataGraph graph, object topObject)
        {            
            objects = new Dictionary<int, JsonStorageObject>();
            otherData = new Dictionary<int, byte[]>();
            // The stored form is the header text followed directly by the zip bytes, so the
            // header's length in characters is skipped; this matches its UTF-8 byte length only
            // while the header stays ASCII. Input shorter than the header makes the array length
            // negative and throws.
            byte[] zipContents = new byte[bytes.Length - JSON_STORAGE_FILE_NAME.Length];
            Buffer.BlockCopy(bytes, JSON_STORAGE_FILE_NAME.Length, zipContents, 0, bytes.Length - JSON_STORAGE_FILE_NAME.Length);
            FileData[] unpackedFiles = JsonConversionUtility.UnpackFiles(zipContents);
            // A missing JSON entry is tolerated and leaves the object map empty rather than
            // failing.
            FileData jsonFile = unpackedFiles.FirstOrDefault(fd => fd.FileName == JSON_STORAGE_FILE_NAME);
            if(jsonFile != null) 
            {
                byte[] jsonStorage = jsonFile.Contents;
                string jsonString = Encoding.UTF8.GetString(jsonStorage, 0, jsonStorage.Length);
                // If the JSON text is "null" the map becomes null, and later lookups throw.
                Objects = DeserializeJsonString(jsonString);                
            }
            // Every other entry must be named by a decimal integer id, since Int32.Parse throws on
            // anything else.
            IEnumerable<FileData> otherFiles = unpackedFiles.Where(fd => fd.FileName != JSON_STORAGE_FILE_NAME);
            if (otherFiles.Any())
            {                
                foreach (FileData otherFile in otherFiles)
                {
                    // Attachments are pushed into the graph as well as kept locally, so
                    // GetOutputValue can read them back from the graph.
                    if (graph != null) graph.AddBytes(Int32.Parse(otherFile.FileName), otherFile.Contents);
                    // Indexer assignment lets a later entry with the same id replace an earlier
                    // one instead of throwing.
                    otherData[Int32.Parse(otherFile.FileName)] = otherFile.Contents;                    
                }
            }
        }        

        /// <summary>
        /// Gets or sets the top JSON storage object. This is the default object on storage object get/save.
        /// </summary>
        /// <value>
        /// The top JSON object.
        /// </value>
        public JsonStorageObject TopJsonObject 
        {
            get 
            {
                // Id 0 is reserved for the top object; Put creates it on first use.
                if (objects.ContainsKey(0))
                    return objects[0];
                else
                    return null;
            }
            set 
            {
                // Replacing the top object discards every value stored under id 0.
                objects[0] = value;
            }
        }

        /// <summary>
        /// Gets or sets the objects.
        /// </summary>
        /// <value>
        /// The Json objects.
        /// </value>
        public Dictionary<int,JsonStorageObject> Objects 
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
        /// Put a object with a name and id.
        /// If the id is 0 the object is put in the top JSON storage object,
        /// otherwise the object is put in a storage object with the provided id.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="o">The object.</param>
        /// <param name="id">The id.</param>
        public void Put(string name, object o, int id)
        {
            // Null values are never stored, so Get returning null cannot tell a missing name from
            // a null put.
            if (o == null) return;
            if(this.TopJsonObject == null)
            {
                JsonStorageObject topObject = new JsonStorageObject();
                topObject.Id = 0;
                TopJsonObject = topObject;
            }

            // Id 0 goes to the top object; any other id, negative included, gets its own object.
            if(id == 0)
            {
                TopJsonObject.PutObject(name, o);
            }
            else
            {
                JsonStorageObject jsonObject = null;
                if(!objects.ContainsKey(id))
                {
                    JsonStorageObject nonTopObject = new JsonStorageObject();
                    nonTopObject.Id = id;
                    jsonObject = nonTopObject;                    
                    objects[id] = jsonObject;
                }
                else
                {
                    jsonObject = objects[id];
                }
                jsonObject.PutObject(name, o);
            }
        }

        /// <summary>
        /// Get a string object with a name and id.
        /// If the id is 0 the object is retrieved from the top JSON storage object,
        /// otherwise the object is gotten from a storage object with the provided id.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="id">The id.</param>
        /// <returns></returns>
        public object Get(string name, int id)
        {
            // Ids of 0 and below read from the top object, unlike Put, which files negative ids
            // separately.
            if(id > 0)
            {
                JsonStorageObject jsonObject = null;
                if(objects.ContainsKey(id)) 
                {
                    jsonObject = objects[id];
                }
                if (jsonObject != null && jsonObject.V.ContainsKey(name))  
                {
                    return  jsonObject.V[name];
                }
                else return null;
            }
            else if(this.TopJsonObject != null && this.TopJsonObject.V.ContainsKey(name)) return this.TopJsonObject.V[name];
            else return null;            
        }

        /// <summary>
        /// Check if the named property on the object with the id exists.
        /// If the id is 0 the object is retrieved from the top JSON storage object.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="id">The id.</param>
        /// <returns>True if the object exists.</returns>
        public bool ContainsValue(string name, int id)
        {
            if (id > 0)
            {
                JsonStorageObject jsonObject = null;
                if (objects.ContainsKey(id))
                {
                    jsonObject = objects[id];
                }
                return (jsonObject != null && jsonObject.V.ContainsKey(name));                
            }
            else return this.TopJsonObject != null && this.TopJsonObject.V.ContainsKey(name);
        }

        /// <summary>
        /// Gets the JSON storage object by id.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <returns></returns>
        public JsonStorageObject GetJsonStorageObject(int id)
        {
            if (this.objects.ContainsKey(id)) 
            {
                return this.objects[id];
            }
            else 
            { 
                return null; 
            }
        }        
        
        /// <summary>
        /// Gets the JSON string.
        /// </summary>
        /// <returns></returns>
        public string GetJsonString()
        {
            // The integer keys become JSON property names, and DeserializeJsonString reads them
            // back as ints.
            string jsonString = JsonConvert.SerializeObject(objects, new KeyValuePairConverter());
            return jsonString;
        }

        /// <summary>
        /// Deserializes the JSON string.
        /// </summary>
        /// <param name="data">The storage data.</param>
        /// <returns>An JSON storage.</returns>
        public Dictionary<int,JsonStorageObject> DeserializeJsonString(string data)
        {
            return JsonConvert.DeserializeObject(data, typeof(Dictionary<int,JsonStorageObject>), new KeyValuePairConverter()) as Dictionary<int,JsonStorageObject>;
        }

        /// <summary>
        /// Determines whether the specified bytes is JSON storage.
        /// </summary>
        /// <param name="bytes">The bytes.</param>
        /// <returns>
        ///   <c>true</c> if the bytes is JSON storage; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsJsonStorage(byte[] bytes)
        {
            // Input shorter than the header throws in BlockCopy instead of returning false.
            byte[] headerBytes = new byte[JSON_STORAGE_FILE_NAME.Length];            
            Buffer.BlockCopy(bytes, 0, headerBytes, 0, JSON_STORAGE_FILE_NAME.Length);
            string header = Encoding.UTF8.GetString(headerBytes, 0, JSON_STORAGE_FILE_NAME.Length);
            if (String.Equals(JSON_STORAGE_FILE_NAME, header)) return true;
            else return false;
        }        

        /// <summary>
        /// Gets the output value.
        /// </summary>
        /// <returns></returns>
        public Byte[] GetOutputValue(DataGraph graph)
        {
            String jsonString = GetJsonString();
            byte[] jsonBytes = Encoding.UTF8.GetBytes(jsonString);
            FileData jsonFile = new FileData()
            {
                FileName = JSON_STORAGE_FILE_NAME,
                Contents = jsonBytes
            };
            List<FileData> zipFiles = new List<FileData>();
            Int32 totalFileUploadSize = 0;
            // Attachments referenced from stored values are collected first so the size limit is
            // checked only against them; the limit applies only when MaxSize is over 100.
            foreach (var kv in Objects)
            {
                foreach (var kv2 in kv.Value.V)
                {
                    if (kv2.Value is JsonBinaryStorageObject)
                    {
                        JsonBinaryStorageObject bos = kv2.Value as JsonBinaryStorageObject;
                        byte[] otherData = graph.GetBytes(bos.BinaryStoredObjectId);
                        FileData otherDataFile = new FileData(bos.BinaryStoredObjectId.ToString(), otherData);
                        // The total is a running sum, so the exception fires on the first
                        // attachment that pushes past the limit, e.g. 60 + 50 with a limit of 100.
                        totalFileUploadSize += otherDataFile.Length;
                        if (DataGraph.MaxSize > 100 && totalFileUploadSize > DataGraph.MaxSize)
                        {
                            throw new StorageToLargeException();
                        }
                        zipFiles.Add(otherDataFile);
                    }
                }
            }
            zipFiles.Add(jsonFile);                        
            // Raw byte arrays in the graph that no stored value referenced are added too, skipping
            // names already present so no zip entry is duplicated.
            foreach(var kv in graph.idsToObjects)
            {
                var possibleBinary = kv;
                if(possibleBinary.Value is byte[])
                {
                    if (zipFiles.FirstOrDefault(bf => bf.FileName == possibleBinary.Key.ToString()) == null)
                    {
                        zipFiles.Add(new FileData(possibleBinary.Key.ToString(), possibleBinary.Value as byte[]));
                    }
                }
            }
            FileData contentFiles = JsonConversionUtility.PackFiles(JSON_STORAGE_ZIP_NAME, zipFiles.ToArray());

            // The header is written in front of the zip, which is the layout IsJsonStorage and the
            // byte constructor expect.
            byte[] headerBytes = Encoding.UTF8.GetBytes(JSON_STORAGE_FILE_NAME);
            byte[] outputBytes = new byte[headerBytes.Length + contentFiles.Contents.Length];
            Buffer.BlockCopy(headerBytes, 0, outputBytes, 0, headerBytes.Length);
            Buffer.BlockCopy(contentFiles.Contents, 0, outputBytes, headerBytes.Length, contentFiles.Contents.Length);
            return outputBytes;
        }

        /// <summary>
        /// Gets the binary storage id.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="id">The id.</param>
        /// <returns></returns>
        public int GetBinaryStorageId(string name, int id)
        {
            // Throws if no object exists under the id, and returns 0 when the value cannot be read
            // as a binary reference.
            return objects[id].GetBinaryObjectId(name);
        }
    }    
}
