/*
 * Delegate signatures for cache removal callbacks, plus a choice of expiry timing.
 */
namespace TorveNor
{
    public delegate void ItemRemovedFromCache(object key, object value);
    public delegate bool ItemShouldBeRemoved(object key, object value);

    public enum TimeBoundCacheType
    {
        LastTouch,
        FromAdd
    }
}
