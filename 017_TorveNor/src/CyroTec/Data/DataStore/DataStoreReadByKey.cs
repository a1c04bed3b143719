/*
 * Transaction that reads one record's value by key into Result, calling FetchInternal with false.
 */
namespace CyroTec.Data.DataStore
{
	public class DataStoreReadByKey<T> : AbstractWaitDataStoreTransaction<T>
	{
		string key;

		public DataStoreReadByKey(string key)
		{
			this.key = key;
		}

        public override void Apply(DataStore<T> store)
        {
			Result = store.FetchInternal(key, false);
        }
    }
}
