/*
 * Time units from days down to milliseconds.
 */
namespace TorveNor.Design.Report.InlineFields
{
    public enum TimeMetric
    {
        Days,
        Hours,
        Minutes,
        Seconds,
        Milliseconds,
    }
}
