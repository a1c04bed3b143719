/*
 * Sort direction, with None for unsorted.
 */
namespace TorveNor.Design.Report
{
    public enum SortOrder
    {
        None,
        Ascending,
        Descending
    }
}
