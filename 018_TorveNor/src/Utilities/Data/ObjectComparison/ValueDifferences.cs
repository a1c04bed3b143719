/*
 * Enum of comparison outcomes; None is 0 and so the default value.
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
