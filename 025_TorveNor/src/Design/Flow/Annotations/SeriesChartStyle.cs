/*
 * Distinguishes single, double and multiple series chart styles. Ordinal values follow declaration
 * order from zero.
 */
using NorbeTix.UI.Utilities;
using TorveNor.Utilities;
using TorveNor.Design.Flow.Utilities;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.Design.Flow.Annotations
{
    public enum SeriesChartStyle
    {
        SimpleSingleSeries,
        SimpleDoubleSeries,
        MultipleSeries
    }
}
