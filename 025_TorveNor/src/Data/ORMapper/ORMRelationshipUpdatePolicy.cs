/*
 * When related records are updated: only dirty ones, always, or never.
 */
namespace TorveNor.Data.ORMapper
{
	public enum ORMRelationshipUpdatePolicy
	{
		OnlyDirty,
		Always,
		Never,
	}
}
