/*
 * Transaction that closes the store by calling its CloseInternal when applied.
 */
namespace CyroTec.Data.DataStore
{
	public class CloseDataStore<T> : AbstractWaitDataStoreTransaction<T>
	{
        public override void Apply(DataStore<T> store)
        {
			store.CloseInternal();
        }
    }
}
