/*
 * Predicate that decides from a key and value whether an entry is removed.
 */
namespace TorveNor
{
	public delegate bool ItemShouldBeRemoved( object key, object value );
}
