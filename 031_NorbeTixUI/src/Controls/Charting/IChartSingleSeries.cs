/*
 * Chart fed with a single list of aggregated data items.
 */
using System.Collections.Generic;

namespace NorbeTix.UI.Controls.Charting
{
    public interface IChartSingleSeries : IChart
    {
        List<AggregatedDataItem> DataSource { get; set; }
    }
}
