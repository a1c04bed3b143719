/*
 * Defines a chart part for a single counter. Its constructor fills in the inherited title,
 * component name and chart settings.
 */
using System.ComponentModel.DataAnnotations;
using TorveNor.Design.Properties;
using TorveNor.Design.Report;

namespace Welnotec.Components.Page.Charts;

public class CounterChartPart : ChartPart
{
    public CounterChartPart() 
    {
        Title = "Counter Chart";
        ComponentName = "Counter Chart";
        // The initial settings hide the title, turn off data browsing and mark historical values
        // as not used.
        ChartInfo = new CounterChartInfo
        {
            ChartType = ChartType.Counter, 
            ShowTitle = false, 
            AllowDataBrowsing = false,
            HistoricalValueMode = HistoricalValueMode.NotUsed
        };
    } 
}
