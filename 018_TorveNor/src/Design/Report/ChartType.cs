/*
 * Chart kinds, grouped by blank lines into areas, bubbles with bars, bullet, columns, dots with
 * lines, pies, gauges, counters and ring.
 */
namespace TorveNor.Design.Report
{
    public enum ChartType
    {
        Areas,

        Bubbles,
        Bars,
        SimpleBars,
        MixedBars,
        StackedBars,
        WinLossBars,

        Bullet,

        Columns,

        Dots,
        Lines,

        Pies,

        Gauges,

        Counter,
        Counters,

        Ring,
    }
}
