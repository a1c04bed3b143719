using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;

namespace TorveNor.Utilities
{
	public class CloneUtility 
	{
		public static object DeepClone(object o)
		{
			return DeepClone(o, null);
		}
		public static object DeepClone(object o, SerializationBinder binder)
		{
			// Serializes the object and reads it back as a new graph; o and every object it
			// reaches must be serializable.
			BinaryFormatter formatter = new BinaryFormatter();
			formatter.Binder = binder;
			using (MemoryStream stream = new MemoryStream())
			{
				formatter.Serialize(stream,o);
				MemoryStream output = new MemoryStream(stream.ToArray());
				return formatter.Deserialize(output);
			}
		}

		/// <summary>
		/// A copy of a data contract object (such as an ActionHeader), made by writing it out and
		/// reading it back with its own data contract.
		/// </summary>
		public static T Clone<T>(T o)
		{
			if (o == null)
				return default(T);
			DataContractSerializer serializer = new DataContractSerializer(o.GetType());
			using (MemoryStream stream = new MemoryStream())
			{
				serializer.WriteObject(stream, o);
				stream.Position = 0;
				return (T)serializer.ReadObject(stream);
			}
		}
	}
}
