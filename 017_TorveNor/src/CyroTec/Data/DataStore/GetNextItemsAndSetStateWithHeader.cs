/*
 * Fetches items and sets their storage states as the base does, then collects the store header for
 * each fetched key into ResultsWithHeader. The headers are read after the state update, and keys
 * without a header are skipped, so ResultsWithHeader can be shorter than Keys.
 */
using System;
using System.Collections.Generic;
using TorveNor.Design.ConfigurationStorage.Attributes;

namespace CyroTec.Data.DataStore;

public class GetNextItemsAndSetStateWithHeader<T> : GetNextItemsAndSetState<T>
{
    public GetNextItemsAndSetStateWithHeader( StorageState state, StorageState nextState, DateTime nextStateTime, long afterItem, bool byAddDate = true, int maxNumber = -1 ) : base(state, nextState, nextStateTime, afterItem, byAddDate, maxNumber)
    {
    }

    public DataStoreItem<T>[] ResultsWithHeader { get; private set; }

    public override void Apply( DataStore<T> store )
    {
        base.Apply( store );
        List<DataStoreItem<T>> headerList = new();
        for ( int i = 0; i < this.Keys.Length; i++ )
        {
            var header = store.GetHeader( this.Keys[ i ] );
            if (header != null)
                headerList.Add( header );
        }
        ResultsWithHeader = headerList.ToArray();
    }
}
