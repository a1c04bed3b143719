/*
 * Chart kinds numbered explicitly 0 to 15. Because the values are explicit, reordering members
 * keeps every stored number unchanged.
 */
namespace TorveNor.Design.Report {
    
    public enum ChartType : int {
        Areas = 0,
        Bubbles = 1,
        Bars = 2,
        SimpleBars = 3,
        MixedBars = 4,
        StackedBars = 5,
        WinLossBars = 6,
        Bullet = 7,
        Columns = 8,
        Dots = 9,
        Lines = 10,
        Pies = 11,
        Gauges = 12,
        Counter = 13,
        Counters = 14,
        Ring = 15,
    }
}
