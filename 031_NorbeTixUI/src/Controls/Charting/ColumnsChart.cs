/*
 * Draws the data as a column chart: the base multi-series chart is built with the Columns type,
 * and after its own setup the C1 chart is switched to Column rendering.
 */
using System.Windows;
using TorveNor;
using TorveNor.Design.Report;

namespace NorbeTix.UI.Controls.Charting
{
    public class ColumnsChart : C1BaseMultiSeriesChart
    {
        public ColumnsChart()
            : base(ChartType.Columns)
        {            
        }
       
        protected override void SetupChart(C1.Silverlight.Chart.C1Chart chart)
        {
            base.SetupChart(chart);

            chart.ChartType = C1.Silverlight.Chart.ChartType.Column;
            
        }

    }

}
