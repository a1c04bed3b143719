/*
 * The ways two compared values can differ, with None meaning no difference.
 */
namespace TorveNor.Utilities.Data.ObjectComparison
{
    public enum ValueCompareDifferences
    {
        None,
        ValueDifferent,
        ValueAdded,
        ValueRemove,
        ChildValuesDifferent
    }
}
