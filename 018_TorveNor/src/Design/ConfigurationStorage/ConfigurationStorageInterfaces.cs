using System;
using System.Xml.Serialization;

namespace TorveNor.Design.ConfigurationStorage
{
    internal delegate object OnReadError(Type parentType, string gettingMemberName, string gettingMemberTypeName, string gettingMemberType, Exception ex);

    public interface IWritable
    {
        void Read(ReadStream stream);
        void Save(WriteStream stream);
    }

    public interface IReadComplete
    {
        void ReadComplete();
    }

    public interface IBeforeRead
    {
        void BeforeRead();
    }

    public interface IBeforeWrite
    {
        void BeforeWrite();
    }

    /// <summary>
    /// ThrowException is 0, so it is the default when no policy is set.
    /// </summary>
    public enum SerializationFaultPolicy
    {
        ThrowException,
        Tolerant        
    }

    /// <summary>
    /// When the serialization layer encouters an issue with deserialization, the layer 
    /// will instantiate the object.  An object can define it's own serialization fault 
    /// policy if need be.
    /// </summary>
    public interface ISerializationFaultPolicyBehavior
    {
        /// <summary>
        /// Lets an object pick its own policy instead of the serialization layer's default.
        /// </summary>
        SerializationFaultPolicy GetDeserializationFaultBehavior();
    }
        
    /// <summary>
    /// Each converter handles both a binary form and a JSON form of a value. The DataGraph passed
    /// in is shared across one read or write.
    /// </summary>
    public interface WritableTypeConverter
    {
        object GetValue(byte[] data, DataGraph graph, Type targetType);
        byte[] GetBytes(object data, DataGraph graph);
        string GetJsonString(object data, DataGraph graph);
        object GetValueFromJson(string data, DataGraph graph, Type targetType);
    }
}
