using System;
using System.Data.Common;

namespace TorveNor.Utilities.Data
{
    /// <summary>
    /// Defines a serializer that can be used to serialize value that the built-in binary serializer cannot serialize.
    /// </summary>
    public interface ICustomSerializer
    {
        /// <summary>
        /// The Type is passed to both calls so that Deserialize can rebuild the object.
        /// </summary>
        byte[] Serialize(Type t, object o);
        object Deserialize(Type t, byte[] data);
    }
}
