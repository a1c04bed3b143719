using TorveNor.Design.ConfigurationStorage;

namespace CyroTec.Data.DataStore
{
	/// <summary>
	/// Serializer for writable values (IWritable or [Writable]), stored as their object graph.
	/// </summary>
	public class WritableDataStoreSeralizer<T> : IDataStoreSeralizer<T>
	{
		public T GetObject( byte[] data )
		{
			return ObjectGraphSerializer.Deserialize<T>( data );
		}

		public byte[] GetData( T value )
		{
			return ObjectGraphSerializer.Serialize( value );
		}
	}

}
