/*
 * Runs several transactions as one, applying each in array order against the same store.
 */
namespace CyroTec.Data.DataStore
{
    public class CompositeAction<T> : AbstractDataStoreTransaction<T>
	{
		

		public CompositeAction(params IDataStoreTransaction<T>[] transactions)
		{
			this.transactions = transactions;
		}

		IDataStoreTransaction<T>[] transactions;

        public override void Apply(DataStore<T> store)
        {
			// An exception from one transaction stops the rest from running.
			foreach (var transaction in transactions)
			{
				transaction.Apply(store);
			}
        }
    }
}
