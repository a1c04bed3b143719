/*
 * In-memory index from keys to values, in one of two modes fixed at construction. A unique index
 * is a Dictionary with one value per key, a later add replacing the earlier one. A non-unique
 * index is a list of IndexValue pairs ordered by key and then value, so a binary search finds a
 * run of equal keys. Unsorted adds append cheaply and defer sorting until the next search. Each
 * hit passes through an optional validity checker that can drop it or queue it for removal.
 */
using Serilog;
using System;
using TorveNor;
using System.Collections.Generic;
using System.Linq;

namespace CyroTec.Data.DataStore;

public class IndexDictionary<KeyType, ValueType> where KeyType:IComparable where ValueType:IComparable
{
    /// <summary>
    /// Starts true because an empty list is sorted; an unsorted add clears it, and each non-unique
    /// search sorts first when it is false.
    /// </summary>
    private bool wasSorted = true;
    private bool unique;
    private Dictionary<KeyType, ValueType> keys;
    private List<IndexValue<KeyType, ValueType>> keyList;

    /// <summary>
    /// When null, every hit is returned.
    /// </summary>
    private IIndexDictionaryItemValidity validityChecker;
    public IIndexDictionaryItemValidity ValidityChecker
    {
        get { return this.validityChecker; }
        set { this.validityChecker = value; }
    }

    public IndexDictionary(bool unique)
    {
        this.unique = unique;
        if(unique)
            keys = new Dictionary<KeyType, ValueType>();
        else
            keyList = new List<IndexValue<KeyType, ValueType>>();
    }

    public void AddToIndex( KeyType indexKey, ValueType value, bool unsorted = false )
    {
        if (unique)
            keys[indexKey] = value;
        else
        {
            IndexValue<KeyType, ValueType> i = new IndexValue<KeyType, ValueType>( indexKey, value );
            // Appending breaks the order; searches sort before use, but ToArray does not.
            if(unsorted)
            {
                wasSorted = false;
                keyList.Add( i );
            }
            else
            {
                // BinarySearch uses IndexValue.CompareTo. A negative result is the complement of
                // the insertion point: with keys [1, 3], adding 2 returns ~1, and ~~1 = 1 inserts
                // it between them.
                int ind = keyList.BinarySearch( i );
                if(ind < 0)
                    keyList.Insert( ~ind, i );
                else
                {
                    // A hit means CompareTo returned 0; an entry with an equal value is replaced,
                    // otherwise (a null value makes the comparison use keys only) the new pair is
                    // placed before it.
                    if (Equals(keyList[ind].Value, value))
                        keyList[ind] = i;
                    else
                        keyList.Insert( ind, i );
                }
            }
        }
    }

    public void RemoveFromIndex(ValueType value)
    {
        
    }

    /// <summary>
    /// Unique mode returns zero or one value.
    /// </summary>
    public ValueType[] Search( KeyType indexValue, int maxNumber = -1 )
    {
        if (unique)
        {
            ValueType val = default(ValueType);
            if (keys.TryGetValue(indexValue , out val))
                return new ValueType[] {val};
            return new ValueType[0];
        }

        if(!wasSorted)
            keyList.Sort();
        wasSorted = true;
        // When the probe value is null, CompareTo compares keys only, so the search can land
        // anywhere inside the run of equal keys.
        IndexValue<KeyType, ValueType> i = new IndexValue<KeyType, ValueType>( indexValue, default(ValueType) );
        int index = keyList.BinarySearch( i );
        if (index < 0) return new ValueType[0];
        List<ValueType> matchList = new List<ValueType>();
        List<IndexValue<KeyType, ValueType>> toRemove = null;
        // Walks down from just below the hit, then up from the hit, with maxNumber capping both
        // walks together. Example: a run at positions 4..7 hit at 6 yields the entries at 5, 4, 6,
        // 7 in that order.
        int d = index - 1;
        while(d > -1 && Equals(keyList[d].Key, indexValue))
        {
            if (maxNumber != -1 && matchList.Count == maxNumber) break;
            AddToMatchList(keyList[d], matchList, ref toRemove);
            d--;
        }

        while (index < keyList.Count && Equals(keyList[index].Key, indexValue))
        {
            if (maxNumber != -1 && matchList.Count == maxNumber) break;
            AddToMatchList(keyList[index], matchList, ref toRemove);
            index++;
        }
        return matchList.ToArray();
    }
    
    /// <summary>
    /// Invalid hits are left out; Remove hits are still returned but added to toRemove, which is
    /// created on first use through the ref parameter.
    /// </summary>
    private void AddToMatchList( IndexValue<KeyType, ValueType> key, List<ValueType> matchList, ref List<IndexValue<KeyType, ValueType>> toRemove )
    {
        if (validityChecker != null)
        {
            IndexDictionaryValidity validity = validityChecker.IsValid(key.Value);
            if (validity == IndexDictionaryValidity.Invalid)
                return;

            if (validity == IndexDictionaryValidity.Remove)
            {
                if (toRemove == null)
                    toRemove = new List<IndexValue<KeyType, ValueType>>();
                toRemove.Add(key);
            }
        }
        matchList.Add(key.Value);
    }

    /// <summary>
    /// Returns values whose keys lie between bottomValue and topValue, both ends included.
    /// </summary>
    public ValueType[] SearchBetween( KeyType bottomValue, KeyType topValue, int maxNumber = -1 )
    {
        if (unique)
            throw new LoggedException("cannot search range on a unique index");
        if (!wasSorted)
            keyList.Sort();
        wasSorted = true;

        IndexValue<KeyType, ValueType> v = new IndexValue<KeyType, ValueType>( bottomValue, default(ValueType) );
        int bottomIndex = keyList.BinarySearch( v );
        if (bottomIndex < 0)
            bottomIndex = ~bottomIndex;
        // Steps back to the first entry of the run equal to bottomValue, because the search may
        // land in the middle of that run.
        while (bottomIndex != 0 && Equals(keyList[bottomIndex - 1].Key, bottomValue))
            bottomIndex--;

        v = new IndexValue<KeyType, ValueType>( topValue, default(ValueType) );
        int topIndex = keyList.BinarySearch( v );
        // A miss gives the first position above topValue; a hit is moved one past, and the loop
        // further down takes the rest of the run equal to topValue.
        if (topIndex < 0)
            topIndex = ~topIndex;
        else
            topIndex++;

        List<ValueType> r = new List<ValueType>();
        List<IndexValue<KeyType, ValueType>> removeList = new List<IndexValue<KeyType, ValueType>>();
        for(int that = bottomIndex - 1; that >= 0 && Equals(keyList[that].Key, bottomValue); that--)
        {
            if (maxNumber != -1 && r.Count == maxNumber) break;
            AddToMatchList(keyList[that], r, ref removeList);
        }

        for(int i = bottomIndex; i < topIndex; i++)
        {
            if (maxNumber != -1 && r.Count == maxNumber) break;
            AddToMatchList( keyList[i], r, ref removeList);
        }

        while(topIndex < keyList.Count && Equals(keyList[topIndex].Key, topValue))
        {
            AddToMatchList(keyList[topIndex], r, ref removeList);
            topIndex++;
        }

        // Removals happen only after the scans so the positions used in the loops stay valid.
        ProcessRemove(removeList);
        return r.ToArray();
    }

    /// <summary>
    /// Strictly greater: entries equal to bottomValue are skipped and the scan runs to the end of
    /// the list.
    /// </summary>
    public ValueType[] GreaterThan( KeyType bottomValue, int maxNumber = -1 )
    {
        if ( unique )
            throw new LoggedException("cannot search greater on a unique index");
        if ( !wasSorted )
            keyList.Sort();
        wasSorted = true;
        IndexValue<KeyType, ValueType> v = new IndexValue<KeyType, ValueType>( bottomValue, default(ValueType) );
        int bottomIndex = keyList.BinarySearch( v );
        if ( bottomIndex < 0 )
            bottomIndex = ~bottomIndex;
        // The loop has no body; it only advances bottomIndex past the run of entries equal to
        // bottomValue.
        for ( ; bottomIndex < keyList.Count && Equals(keyList[bottomIndex].Key, bottomValue); bottomIndex++ );

        int topIndex = keyList.Count;

        List<ValueType> r = new List<ValueType>();
        List<IndexValue<KeyType, ValueType>> removeList = new List<IndexValue<KeyType, ValueType>>();
        for ( int i = bottomIndex; i < topIndex; i++ )
        {
            if (maxNumber != -1 && r.Count == maxNumber) break;
            AddToMatchList(keyList[i], r, ref removeList);
        }

        ProcessRemove(removeList);
        return r.ToArray();
    }

    /// <summary>
    /// Strictly less: topIndex is moved back to the start of the run equal to topValue, and entries
    /// from position 0 up to there are returned.
    /// </summary>
    public ValueType[] LessThan( KeyType topValue, int maxNumber = -1 )
    {
        if (unique)
            throw new LoggedException("cannot search less on a unique index");
        if (!wasSorted)
            keyList.Sort();
        wasSorted = true;
        IndexValue<KeyType, ValueType> v = new IndexValue<KeyType, ValueType>( topValue, default(ValueType) );

        int topIndex = keyList.BinarySearch( v );
        if (topIndex < 0)
            topIndex = ~topIndex;
        while (topIndex != 0 && Equals(keyList[topIndex - 1].Key, topValue))
            topIndex--;

        List<ValueType> r = new List<ValueType>();
        List<IndexValue<KeyType, ValueType>> removeList = new List<IndexValue<KeyType, ValueType>>();
        for(int i = 0; i < topIndex; i++)
        {
            if (maxNumber != -1 && r.Count == maxNumber) break;
            AddToMatchList(keyList[i], r, ref removeList);
        }
        ProcessRemove(removeList);
        return r.ToArray();
    }

    private void ProcessRemove( List<IndexValue<KeyType, ValueType>> toRemove )
    {
        if (toRemove == null) return;
        // IndexValue does not override Equals, so List.Remove matches by reference and deletes the
        // exact entries that were queued.
        Array.ForEach( toRemove.ToArray(), i => keyList.Remove( i ) );
    }

    /// <summary>
    /// Unique mode builds pairs and sorts them; non-unique mode returns a copy of the list as it
    /// stands, which keeps insertion order after unsorted adds until a search sorts it.
    /// </summary>
    public IndexValue<KeyType, ValueType>[] ToArray()
    {
        if ( unique )
        {
            var r = this.keys.Select( k => new IndexValue<KeyType, ValueType>( k.Key, k.Value ) ).ToArray();
            Array.Sort( r );
            return r;
        }
        else
            return this.keyList.ToArray();

    }
}
