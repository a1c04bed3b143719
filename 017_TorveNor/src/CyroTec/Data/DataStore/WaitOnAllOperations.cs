/*
 * Transaction whose Apply does nothing; it carries only the wait and completion state of its base.
 */
namespace CyroTec.Data.DataStore
{
    public class WaitOnAllOperations<T> : AbstractWaitDataStoreTransaction<T>
	{
        public override void Apply(DataStore<T> store)
        {
        }
    }
}
