/*
 * Sort direction, with None as the first value.
 */
namespace TorveNor.Design.Report
{
    public enum SortOrder
    {
        None, Ascending, Descending
    }
}
