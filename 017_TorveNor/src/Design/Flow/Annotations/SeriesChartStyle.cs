/*
 * Chart series layout: one series, two series, or multiple series.
 */
namespace TorveNor.Design.Flow.Annotations
{
    public enum SeriesChartStyle
    {
        SimpleSingleSeries,
        SimpleDoubleSeries,
        MultipleSeries,
    }
}
