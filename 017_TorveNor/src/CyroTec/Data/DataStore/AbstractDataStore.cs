using System;

namespace CyroTec.Data.DataStore
{
    /// <summary>
    /// The operations of a data store that peer operations replay against it. The replicated
    /// flag marks a write that came in from a peer, so it is not sent to the cluster again.
    /// </summary>
    public abstract class AbstractDataStore
    {
        internal abstract void DeleteIternal(string key, bool replicatedWrite = false);

        internal abstract void StoreBytesInternal(DataStoreKey header, object o = null, byte[] data = null, bool replicatedWrite = false);

        internal abstract void SetCurrentAndFutureStorageStateInternal(string key, StorageState? currentState = null,
            StorageState? nextState = null, DateTime? stateDateTime = null, bool replicatedWrite = false);

        /// <summary>
        /// Queues an operation received from a peer to be applied on the store's processing thread.
        /// </summary>
        internal abstract void RequestPeerOperation(IDataStorePeerOperation op);
    }
}
