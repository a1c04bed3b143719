/*
 * Contracts for custom serialization: IWritable reads and saves itself on streams, optional hook
 * interfaces cover before read, before write and read completion, a fault policy picks between
 * throwing and tolerating deserialization errors, and WritableTypeConverter maps values to and
 * from bytes or JSON within a DataGraph.
 */
using System;

using TorveNor.Utilities.TypeMappers;
using TorveNor.Serialization;

using Newtonsoft.Json.Linq;



namespace TorveNor.Design.ConfigurationStorage
{
	public interface IWritable
	{
		void Read(ReadStream stream);
		void Save (WriteStream stream);
	}

    public interface ISerializationFaultPolicyBehavior
    {
        SerializationFaultPolicy GetDeserializationFaultBehavior();
    }

    public interface IBeforeRead
    {
        void BeforeRead();
    }
    public interface IBeforeWrite
    {
        void BeforeWrite();
    }
    public interface IReadComplete
    {
        void ReadComplete();
    }

    public enum SerializationFaultPolicy
    {
        ThrowException,
        Tolerant
    }

    internal delegate object OnReadError(Type parentType, 
                                        string gettingMemberName, 
                                        string gettingMemberTypeName, 
                                        string gettingMemberType,
                                        Exception ex);



	public interface WritableTypeConverter
	{
		/// <summary>
		/// Reads take targetType because the bytes or JSON alone don't name the type to build.
		/// </summary>
		object GetValue (byte[] data, DataGraph graph, Type targetType);
		byte[] GetBytes(object data, DataGraph graph);

		string GetJsonString(object data, DataGraph graph);
		object GetValueFromJson(string data, DataGraph graph, Type targetType);
	}
}
