using System.Collections.Concurrent;

namespace TorveNor.Utilities.Data
{
    /// <summary>
    /// A dictionary that many threads may read and fill at the same time, for lookups that are
    /// worked out once per key (attributes of a type and the like). Setting a key through the
    /// indexer replaces its value; Add, like a dictionary's Add, refuses a key that is already there.
    /// </summary>
    public class DictionaryCache<TKey, TValue> : ConcurrentDictionary<TKey, TValue>
    {
        public void Add(TKey key, TValue value)
        {
            if (!TryAdd(key, value))
                throw new System.ArgumentException("An item with the same key has already been added. Key: " + key);
        }
    }
}
