using System;
using System.Collections.Generic;
using TorveNor.Data.ORMapper;
using Newtonsoft.Json;

namespace TorveNor.Utilities.Data
{
    /// <summary>
    /// A JSON storage object.
    /// </summary>
    public class JsonStorageObject
    {
        private int id;
        /// <summary>
        /// Values are untyped; after deserialization they come back as JSON tokens, not their
        /// original types.
        /// </summary>
        private Dictionary<string, Object> v = new Dictionary<string, Object>();

        public void PutObject(string name, Object value) 
        {
            // Putting an existing name overwrites its value.
            v[name] = value;
        }

        /// <summary>
        /// Gets or sets the objects.
        /// </summary>
        /// <value>
        /// The v.
        /// </value>
        public Dictionary<string, Object> V
        {
            get { return v; }
            set { v = value; }
        }

        /// <summary>
        /// Gets or sets the ID.
        /// </summary>
        /// <value>
        /// The ID.
        /// </value>
        public int Id
        {
            get { return id; }
            set { id = value; }
        }

        /// <summary>
        /// Checks if named property exists on the json storage object.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <returns>True if the property exists.</returns>
        public bool ContainsName(String name)
        {
            return V.ContainsKey(name);
        }

        /// <summary>
        /// Gets the value.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <returns>The value of the named property.</returns>
        public Object GetValue(String name)
        {
            if (ContainsName(name)) return V[name];
            else return null;
        }

        /// <summary>
        /// Gets the binary object id.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <returns></returns>
        public int GetBinaryObjectId(String name)
        {
            // Throws if the name is absent; only parse failures are caught below.
            Object o = V[name];
            if (o is JsonBinaryStorageObject)
                return ((JsonBinaryStorageObject)o).BinaryStoredObjectId;
            try
            {
                // The value may be a JSON token or an already typed object, so it goes through its
                // string form; a value whose text is not JSON of this shape yields 0.
                JsonBinaryStorageObject jobject = JsonConvert.DeserializeObject<JsonBinaryStorageObject>(o.ToString());
                return jobject.BinaryStoredObjectId;
            }
            catch
            {
                return 0;
            }
        }
    }
}
