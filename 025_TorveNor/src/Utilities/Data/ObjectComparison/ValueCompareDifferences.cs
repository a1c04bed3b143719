/*
 * Lists the outcomes of comparing one value, from no change to changed child values.
 */
#region Using Directives


#endregion

namespace TorveNor.Utilities.Data.ObjectComparison
{
    public enum ValueCompareDifferences
    {
        None = 0x00,
        ValueDifferent = 0x01,
        ValueAdded = 0x02,
        ValueRemove = 0x03,
        ChildValuesDifferent = 0x04
    }
}
