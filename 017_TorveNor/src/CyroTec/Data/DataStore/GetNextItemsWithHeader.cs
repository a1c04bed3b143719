/*
 * Fetches items as GetNextItems does, then gathers the store header for each fetched key into
 * ResultsWithHeader; keys with no header are skipped, so its length can be below Keys.Length.
 */
using System.Collections.Generic;
using TorveNor.Design.ConfigurationStorage.Attributes;

namespace CyroTec.Data.DataStore;

public class GetNextItemsWithHeader<T> : GetNextItems<T>
{
    public GetNextItemsWithHeader( long afterItem, bool byAddDate = true, int maxNumber = -1) : base(afterItem, byAddDate, maxNumber) { }
    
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
