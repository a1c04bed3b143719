/*
 * Type-independent cache operations (ids, count, removal, naming, fill flow) plus a pluggable
 * processor that turns one value into another through an object-in, object-out call.
 */
using System;

namespace TorveNor.Data.Caching.Interface
{
    public interface ICacheCore
    {
        string[] ListIds();

        Type GetCacheType();

        void Remove(string id);
        void RemoveAll();

        long GetCount();

        string CacheFillFlow { set; get; }

        ICacheFillProcessor CacheFillProcessor { set; get; }

        string CacheName { set; get; }
    }

    public interface ICacheFillProcessor
    {
        object ProcessValue(object value);
    }
}
