/*
 * Transaction that rebuilds the store's indexes through BuildIndexInternal.
 */
namespace CyroTec.Data.DataStore
{
	public class DataStoreRebuildIndex<T> : AbstractDataStoreTransaction<T>
	{
        public override void Apply(DataStore<T> store)
        {
			store.BuildIndexInternal();
        }
    }
}
