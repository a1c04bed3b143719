/*
 * Kinds of value difference, including a missing value and children that differ.
 */
namespace TorveNor.Utilities.Data.ObjectComparison
{
    public enum ValueDifferences
    {
        None,
        ValueDifferent,
        ValueMissing,
        ChildrenDifferent
    }
}
