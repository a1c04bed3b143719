/*
 * Defines a gauge chart part whose constructor sets its names and takes its settings from
 * BuildChartInfo.
 */
using System.ComponentModel.DataAnnotations;
using TorveNor.Design.Properties;
using TorveNor.Design.Report;

namespace Welnotec.Components.Page.Charts;

public class GaugesChartPart : ChartPart
{ 
    public GaugesChartPart()
    {
        Title = "Gauge Chart";
        ComponentName = "Gauge Chart";
        // Nothing is overridden here; the returned settings are used unchanged.
        ChartInfo = ChartInfo.BuildChartInfo(ChartType.Gauges);
    } 
}
