/*
 * When cached changes are posted on access: always, never or on an interval.
 */
namespace TorveNor.Data.Caching.Implementations
{
	public enum PostChangesOnAccessedPolicy
	{
		Always,
		Never,
		OnInterval
	}
}
