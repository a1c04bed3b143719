/*
 * Lets a type report which SerializationFaultPolicy applies when it is deserialized.
 */
namespace TorveNor.Design.ConfigurationStorage
{
	public interface ISerializationFaultPolicyBehavior
	{
		SerializationFaultPolicy GetDeserializationFaultBehavior();
	}
}
