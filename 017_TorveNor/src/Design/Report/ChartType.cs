/*
 * Chart kinds. The Obsolete members stay declared because values are positional: Ring is 15, and
 * dropping Gauges, Counter and Counters would make it 12.
 */
using System;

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
        [Obsolete]
        Gauges,
        [Obsolete]
        Counter,
        [Obsolete]
        Counters,

        Ring
    }
}
