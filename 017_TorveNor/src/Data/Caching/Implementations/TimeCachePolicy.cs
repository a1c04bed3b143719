/*
 * Whether cache time limits count from add or from last access.
 */
namespace TorveNor.Data.Caching.Implementations
{
	public enum TimeCachePolicy
	{
		SinceAdd,
		SinceLastAccess
	}
}
