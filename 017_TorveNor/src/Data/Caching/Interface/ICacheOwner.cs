/*
 * Lets a type report the OwnedCache entries it holds.
 */
namespace TorveNor.Data.Caching.Interface
{
	public interface ICacheOwner
	{
		OwnedCache[] GetOwnedCaches();
	}
}
