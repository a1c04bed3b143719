/*
 * Items say which dates they are valid for, and a source fetches one item by key and date.
 */
using System;

namespace TorveNor.Utilities.Data
{
    public interface ITimeItemCacheItem
    {
        bool IsValidForDate(DateTime date);
    }

    public interface ITimeItemCacheSource<T> where T : ITimeItemCacheItem
    {
        T GetItem(string key, DateTime date);
    }
}
