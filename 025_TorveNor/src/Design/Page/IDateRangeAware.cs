/*
 * Lets a page component say whether a date range picker is shown.
 */
namespace TorveNor.Design.Page
{
    public interface IDateRangeAware
    {
        bool ShowDateRangePicker { get; }
    }
}
