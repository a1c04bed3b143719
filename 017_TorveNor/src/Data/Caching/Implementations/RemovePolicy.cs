/*
 * Which cache entry to evict: oldest, least accessed, idle longest, or largest.
 */
namespace TorveNor.Data.Caching.Implementations
{
	public enum RemovePolicy
	{
		Oldest,
		LeastAccessed,
		LongestTimeSinceLastAccess,
		Largest
	}
}
