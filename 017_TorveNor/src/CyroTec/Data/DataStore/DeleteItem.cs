/*
 * Transaction that deletes one record by key through DeleteIternal, passing false.
 */
namespace CyroTec.Data.DataStore
{
	public class DeleteItem<T> : AbstractWaitDataStoreTransaction<T>
	{
		string key;

		public DeleteItem(string key)
		{
			this.key = key;
		}

        public override void Apply(DataStore<T> store)
        {
			store.DeleteIternal(key, false);
        }
    }
}
