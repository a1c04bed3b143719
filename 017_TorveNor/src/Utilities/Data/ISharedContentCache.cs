/*
 * A cache that extends IUpdatableCache. It stores raw byte contents by string id, can be told that
 * an id's contents changed, and reports its SharedCacheType.
 */
using TorveNor.ServiceLayer.Services.PeerCache;
using TorveNor.Utilities.Data;

namespace TorveNor.Utilities.Data
{
    public interface ISharedContentCache : IUpdatableCache
    {
        byte[] GetObjectContents(string id);
        void SetObjectContents(string id, byte[] objectContents);
        void ObjectContentChanged(string id);
        
        SharedCacheType CacheType { get; }
    }
}
