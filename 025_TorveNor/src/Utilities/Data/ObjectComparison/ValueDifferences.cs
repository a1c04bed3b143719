/*
 * Codes how compared values differ: changed, missing, or differing only in children.
 */
#region Using Directives


#endregion

namespace TorveNor.Utilities.Data.ObjectComparison
{
    public enum ValueDifferences
    {
        None = 0x00,
        ValueDifferent = 0x01,
        ValueMissing = 0x02,
        ChildrenDifferent = 0x03
    }
}
