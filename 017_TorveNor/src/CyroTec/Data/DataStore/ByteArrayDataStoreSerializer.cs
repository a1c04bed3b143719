namespace CyroTec.Data.DataStore
{
	/// <summary>
	/// Serializer for stores of byte arrays: the value is its own stored form.
	/// </summary>
	public class ByteArrayDataStoreSerializer<T> : IDataStoreSeralizer<T>
	{
		public T GetObject( byte[] data )
		{
			return (T)(object)data;
		}

		public byte[] GetData( T value )
		{
			return (byte[])(object)value;
		}
	}

}
