/*
 * Callback given a removed cache entry's key and value.
 */
namespace TorveNor
{
	public delegate void ItemRemovedFromCache( object key, object value );
}
