/*
 * Chart fed with several series, each a list of aggregated items under a string key.
 */
using System.Collections.Generic;

namespace NorbeTix.UI.Controls.Charting
{
    public interface IChartSeries : IChart
    {
        Dictionary<string, List<AggregatedDataItem>> DataSource { get; set; }
    }
}
