/*
 * Transaction that runs a full pack of the store through PackInternal.
 */
namespace CyroTec.Data.DataStore
{
	public class DataStorePack<T> :AbstractDataStoreTransaction<T>
	{
        public override void Apply(DataStore<T> store)
        {
			store.PackInternal(AutoPackType.Full);

		}
    }
}
