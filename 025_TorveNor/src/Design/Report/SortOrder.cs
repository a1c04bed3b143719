/*
 * Report sort direction, numbered implicitly: None 0, Ascending 1, Descending 2.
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
