/*
 * Whether cache lifetime counts from the last touch or from adding.
 */
namespace TorveNor
{
	public enum TimeBoundCacheType
	{
		LastTouch,
		FromAdd
	}
}
