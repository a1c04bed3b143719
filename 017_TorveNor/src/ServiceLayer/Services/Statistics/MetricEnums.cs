/*
 * Enums for metric display and range checks. Values run from 0 in declaration order, so each of
 * the three None members is its type's default.
 */
namespace TorveNor.ServiceLayer.Services.Statistics
{
    public enum MetricDisplayType
    {
        Count,
        Percentage,
        AvgTime,
        MaxTime,
        MinTime,
        CurrentCount
    }

    public enum MetricOutOfRangeType
    {
        None,
        Above,
        Below,
        Outside,
        Inside
    }

    public enum PercentageOutOfRangeType
    {
        None,
        Above,
        Below
    }

    public enum TimingType
    {
        None,
        LongerThan,
        ShorterThan
    }
}
