using System;
using System.Collections.Concurrent;
using System.IO;
using System.Runtime.Serialization;

namespace TorveNor.Utilities.Data
{
    /// <summary>
    /// Serialization for values that have no writable serializer registered: the value is
    /// written with a DataContractSerializer for its type, and read back for the type the caller
    /// gives.
    /// </summary>
    public static class SerializationUtilities
    {
        private static readonly ConcurrentDictionary<Type, ICustomSerializer> customSerializers = new ConcurrentDictionary<Type, ICustomSerializer>();

        /// <summary>
        /// Values of the given type are then written and read by the serializer instead.
        /// </summary>
        public static void RegisterCustomSerializer(Type type, ICustomSerializer serializer)
        {
            customSerializers[type] = serializer;
        }

        /// <summary>
        /// Null gives null.
        /// </summary>
        public static byte[] SerializeData(object o)
        {
            if (o == null)
            {
                return null;
            }
            if (customSerializers.TryGetValue(o.GetType(), out ICustomSerializer custom))
            {
                return custom.Serialize(o.GetType(), o);
            }
            DataContractSerializer serializer = new DataContractSerializer(o.GetType());
            using (MemoryStream stream = new MemoryStream())
            {
                serializer.WriteObject(stream, o);
                return stream.ToArray();
            }
        }

        /// <summary>
        /// Null or empty data gives null.
        /// </summary>
        public static object DeserializeData(byte[] data, Type type)
        {
            if (type == null)
            {
                throw new ArgumentNullException("type");
            }
            if (data == null || data.Length == 0)
            {
                return null;
            }
            if (customSerializers.TryGetValue(type, out ICustomSerializer custom))
            {
                return custom.Deserialize(type, data);
            }
            DataContractSerializer serializer = new DataContractSerializer(type);
            using (MemoryStream stream = new MemoryStream(data))
            {
                return serializer.ReadObject(stream);
            }
        }
    }
}
