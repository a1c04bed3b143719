/*
 * Defines a chart part for several counters. It is set up entirely in its constructor through
 * inherited properties.
 */
using System.ComponentModel.DataAnnotations;
using TorveNor.Design.Properties;
using TorveNor.Design.Report;

namespace Welnotec.Components.Page.Charts;

public class CountersChartPart : ChartPart
{
    public CountersChartPart()
    {
        Title = "Counters Chart";
        ComponentName = "Counters Chart";
        // Series editing, the title and data browsing are all switched off.
        ChartInfo = new CountersChartInfo
        {
            ChartType = ChartType.Counters,
            EditChartSeries = false, ShowTitle = false, AllowDataBrowsing = false
        };
    } 
}
