/*
 * Transaction that walks the store's add-order or modify-order index after a given position,
 * fetches each item and records the keys and items it got. Keys and Results stay parallel: Keys[i]
 * is the key of Results[i]. Subclasses read Keys after calling this Apply.
 */
using System.Collections.Generic;
using TorveNor.Design.ConfigurationStorage.Attributes;

namespace CyroTec.Data.DataStore;

public class GetNextItems<T> : AbstractDataStoreTransaction<T>
{
    private int maxNumber;
    private long after;
    private readonly bool _byAddDate;
    
    public GetNextItems( long afterItem, bool byAddDate = true, int maxNumber = -1)
    {
        this.maxNumber = maxNumber;
        this.after = afterItem;
        this._byAddDate = byAddDate;
    }

    public override void Apply( DataStore<T> store )
    {
        // maxNumber counts the items fetched, not index entries, so entries of deleted or expired
        // items do not use it up.
        var nextItems = _byAddDate ? store.GetNextByAddOrderInternal( after, -1 ) : store.GetNextByModifyOrderInternal( after, -1 );
        List<T> r = new();
        List<string> keys = new();
        foreach ( string nk in nextItems )
        {
            // A maxNumber of -1 means no limit; 0 gives empty results.
            if (maxNumber != -1 && r.Count >= maxNumber)
                break;
            var item = store.FetchInternal( nk, false );
            // Entries whose fetch returns null leave no key, so they cannot appear in Keys.
            if (item != null)
            {
                keys.Add(nk);
                r.Add( item );
            }
        }
        this.Keys = keys.ToArray();
        this.Results = r.ToArray();
    }

    public string[] Keys { get; private set; }

    public T[] Results { get; private set; }
}
