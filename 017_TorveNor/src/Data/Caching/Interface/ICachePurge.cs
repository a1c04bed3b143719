/*
 * Single Purge hook for types that can clear their cached contents.
 */
namespace TorveNor.Data.Caching.Interface
{
	public interface ICachePurge
	{
		void Purge();
	}
}
