/*
 * Transaction that also carries a Result of the store's item type.
 */
namespace CyroTec.Data.DataStore
{
	public interface IDataStoreReturnTransaction<T>: IDataStoreTransaction<T>
	{
		T Result { get; set; }
	}

}
