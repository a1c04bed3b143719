/*
 * Converts store items of type T to bytes and back.
 */
namespace CyroTec.Data.DataStore
{
	public interface IDataStoreSeralizer<T>
	{
		T GetObject( byte[] data );
		byte[] GetData( T value );
	}

}
