/*
 * Adds a Result property for transactions whose Apply produces a value.
 */
namespace CyroTec.Data.DataStore
{
    public abstract class AbstractWaitDataStoreTransaction<T>
        : AbstractDataStoreTransaction<T>, IDataStoreReturnTransaction<T>
    {
        public T Result { get; set; }
    }
}
