/*
 * What a merge does with a matched row: update it or delete it.
 */
namespace TorveNor.Data.ORMapper
{
	public enum MergeMatchedType
	{
		Update,
		Delete
	}
}
