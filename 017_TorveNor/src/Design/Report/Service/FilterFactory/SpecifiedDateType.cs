/*
 * Named relative periods a date filter can select, from Yesterday through NextYear, plus a Range
 * choice.
 */
namespace TorveNor.Design.Report.Service.FilterFactory
{
    public enum SpecifiedDateType
    {
        Yesterday,
        Today,
        Tomorrow,
        LastWeek,
        ThisWeek,
        NextWeek,
        LastMonth,
        ThisMonth,
        NextMonth,
        LastYear,
        ThisYear,
        NextYear,
        Range
    }
}
