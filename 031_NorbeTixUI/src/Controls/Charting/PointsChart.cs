/*
 * Plots several series as unconnected points: it uses the shared multi-series base for the dots
 * chart type, then switches the plot type to Point after base setup.
 */
using C1.Silverlight.Chart;
using ChartType = TorveNor.Design.Report.ChartType;
using TorveNor.Design.Report;

namespace NorbeTix.UI.Controls.Charting
{
    public class PointsChart : C1BaseMultiSeriesChart
    {
        public PointsChart()
            : base(ChartType.Dots)
        {
        }

        protected override void SetupChart(C1Chart chart)
        {
            base.SetupChart(chart);
            chart.ChartType = C1.Silverlight.Chart.ChartType.Point;
        }
    }
}
