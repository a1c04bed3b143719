/*
 * Runs the inherited query transaction, then looks up the store header for each key it produced
 * and keeps those headers in ResultsWithHeader.
 */
using System;
using TorveNor.Design.ConfigurationStorage.Attributes;

namespace CyroTec.Data.DataStore;

public class DataStoreQueryTransactionWithHeader<T> : DataStoreQueryTransaction<T>
{
    public DataStoreItem<T>[] ResultsWithHeader { get; private set; }

    public DataStoreQueryTransactionWithHeader( params DataStoreQuery[] queries ) : base( queries ) { }
    public DataStoreQueryTransactionWithHeader( DataStoreQuery[] queries, int maxNumber ) : base( queries, maxNumber ) { }

    public DataStoreQueryTransactionWithHeader( DataStoreQuery[] queries, int maxNumber, DateTime? afterDate ) : base( queries, maxNumber, afterDate ) { }
    public DataStoreQueryTransactionWithHeader( DataStoreQuery[] queries, int maxNumber, StorageState? setState, StorageState? nextState, DateTime? nextStateDateTime, DateTime? afterDate ) : base( queries, maxNumber, setState, nextState, nextStateDateTime, afterDate ) { }

    public override void Apply( DataStore<T> store )
    {
        // The base call must run first because it fills the Keys read by the loop.
        base.Apply( store );
        System.Collections.Generic.List<DataStoreItem<T>> headerList = new();
        for ( int i = 0; i < this.Keys.Length; i++ )
        {
            var header = store.GetHeader( this.Keys[ i ] );
            // Keys without a header are skipped, so ResultsWithHeader can be shorter than Keys and
            // its positions need not match Keys positions.
            if (header != null)
                headerList.Add( header );
        }
        ResultsWithHeader = headerList.ToArray();
    }
}
