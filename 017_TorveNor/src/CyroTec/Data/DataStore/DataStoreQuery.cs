/*
 * Immutable query condition of name, value and query type.
 */
using TorveNor;
using Serilog;
using System;

namespace CyroTec.Data.DataStore;

public class DataStoreQuery
{
    public string Name { get; }
    public object Value { get; }
    public DataStoreQueryType Type { get; }

    public DataStoreQuery( string name, object value, DataStoreQueryType type )
    {
        this.Name = name;
        this.Value = value;
        this.Type = type;
        // The check is on the exact type, so a Tuple<int, int> value is rejected even when both
        // items are numbers.
        if (this.Type == DataStoreQueryType.Between && !(value is Tuple<object, object>))
            throw new LoggedException("Between queries require the value to be a Tuple<object, object>");
    }
}
