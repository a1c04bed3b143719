/*
 * Key/value pair that orders first by key and then by value. A null key is rejected in the
 * constructor. The value decides only when both values are non-null: (5, null) and (5, "b")
 * compare as 0. Comparing with null or an object of another type also gives 0.
 */
using TorveNor;
using Serilog;
using System;

namespace CyroTec.Data.DataStore;

public class IndexValue<KeyType, ValueType> : IComparable where KeyType:IComparable where ValueType:IComparable
{
    private KeyType key;
    private ValueType value;

    public IndexValue(KeyType key, ValueType value)
    {
        if (key == null) throw new LoggedException("Key information required");
        this.key = key;
        this.value = value;
    }

    public KeyType Key
    {
        get { return this.key; }
    }

    public ValueType Value
    {
        get { return value; }
    }

    public int CompareTo(object obj)
    {
        IndexValue<KeyType, ValueType> i = obj as IndexValue<KeyType, ValueType>;
        if (i == null) return 0;

        int compare = this.key.CompareTo(i.key);
        if (compare == 0 && this.Value != null && i.Value != null)
            return this.Value.CompareTo(i.Value);
        return compare;
    }
}
