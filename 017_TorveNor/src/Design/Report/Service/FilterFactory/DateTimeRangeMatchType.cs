/*
 * Ways a date range filter can match: timespan age tests, day-based tests, or an explicit date
 * range.
 */
namespace TorveNor.Design.Report.Service.FilterFactory
{
    public enum DateTimeRangeMatchType
    {
        OlderThanTimespan,
        YoungerThanTimespan,
        WithinTimespan,
        BetweenDay,
        BeforeDays,
        AfterDays,
        DateRange
    }
}
