/*
 * An object that exposes the caches it owns as an array.
 */
namespace TorveNor.Data.Caching.Interface
{
    public interface ICacheOwner
    {
        OwnedCache[] GetOwnedCaches();
    }
}
