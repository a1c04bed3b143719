/*
 * Two writable operations that a data store can replay: SetStateOperation sets a key's current
 * state, next state and time, and StoreObjectChangeOperation stores a byte payload under a
 * DataStoreKey. Each Apply hands its fields to the matching internal store method with true as the
 * last argument, while GetNextItemsAndSetState passes false to the state method.
 */
using TorveNor;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using System;
using System.Data.Common;
using Serilog;

namespace CyroTec.Data.DataStore;

[Writable]
internal class SetStateOperation : IDataStorePeerOperation
{
    [WritableValue]
    internal string key;
    [WritableValue]
    internal StorageState? currentState;
    [WritableValue]
    internal StorageState? nextState;
    [WritableValue]
    internal DateTime? stateDateTime;

    public SetStateOperation()
    {

    }

    public SetStateOperation( string key, StorageState? currentState, StorageState? nextState, DateTime? stateDateTime )
    {
        this.key = key;
        this.currentState = currentState;
        this.nextState = nextState;
        this.stateDateTime = stateDateTime;
    }

    public void Apply( AbstractDataStore dataStore )
    {
        dataStore.SetCurrentAndFutureStorageStateInternal( this.key, currentState, nextState, stateDateTime, true );
    }
}

[Writable]
internal class StoreObjectChangeOperation : IDataStorePeerOperation
{
    [WritableValue]
    internal byte[] data;
    [WritableValue]
    internal DataStoreKey key;

    public void Apply( AbstractDataStore dataStore )
    {
        // The second argument is null and the final flag is true, as in SetStateOperation.Apply.
        dataStore.StoreBytesInternal( key, null, data, true );
    }
}
