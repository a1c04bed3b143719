using System;

namespace TorveNor.Utilities.Data
{
    /// <summary>
    /// Object for storing Byte[] in a Json storage object
    /// </summary>
    public class JsonBinaryStorageObject
    {
        private int id;
        private int binaryStoredObjectId;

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
        /// Gets or sets the binary stored object ID.
        /// </summary>
        /// <value>
        /// The binary stored object ID.
        /// </value>
        public int BinaryStoredObjectId
        {
            get { return binaryStoredObjectId; }
            set { binaryStoredObjectId = value; }
        }
    }    
}
