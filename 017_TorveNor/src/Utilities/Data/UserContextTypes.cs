/*
 * Shared cache kinds, plus a generic delegate that fetches a shared object by id.
 */
namespace TorveNor.Utilities.Data
{
    public enum SharedCacheType
    {
        NonPortable,
        SingleCopy,
        Redundant,
        Active
    }

    public delegate T SharedObjectFetch<T>(string id);
}
