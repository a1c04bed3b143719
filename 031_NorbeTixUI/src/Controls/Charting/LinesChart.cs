using C1.Silverlight.Chart;
using ChartType = TorveNor.Design.Report.ChartType;
using NorbeTix.UI.Utilities;
using TorveNor.Design.Report;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;

namespace NorbeTix.UI.Controls.Charting
{
    /// <summary>
    /// LinesChart Class
    /// </summary>
    public class LinesChart : C1BaseMultiSeriesChart
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="LinesChart"/> class.
        /// </summary>
        public LinesChart()
            : base(ChartType.Lines)
        {
        }

        /// <summary>
        /// Setup the chart.
        /// </summary>
        /// <param name="chart">Chart to be setup.</param>
        protected override void SetupChart(C1Chart chart)
        {
            base.SetupChart(chart);

            chart.ChartType = C1.Silverlight.Chart.ChartType.Line;
        }

        /// <summary>
        /// Setup the data series.
        /// </summary>
        /// <param name="name">Datasets name.</param>
        /// <param name="series">Dataseries to be set up.</param>
        protected override void SetupDataSeries(string name, DataSeries series)
        {
            base.SetupDataSeries(name, series);
            series.SymbolMarker = Marker.Square;
            series.SymbolSize = new System.Windows.Size(7.0, 7.0);
            series.SymbolStrokeThickness = 0.5;
            series.SymbolStroke = new SolidColorBrush(Colors.Black);
        }

        /// <summary>
        /// Creates the data series.
        /// </summary>
        /// <param name="name">Datasets name.</param>
        /// <param name="items">Chart data.</param>
        /// <returns>The DataSeries</returns>
        protected override DataSeries CreateDataSeries(string name, IEnumerable<AggregatedDataItem> items)
        {
            // Line width and color are set per series; markers share the line color.
            DataSeries series = base.CreateDataSeries(name, items);
            series.ConnectionStrokeThickness = 2;
            // Uses the first item's color when present, otherwise asks the host for a generated
            // color.
            series.ConnectionStroke = ColorUtilities.GetBrush(((items != null && items.FirstOrDefault() != null) ? items.FirstOrDefault().Color : null) ?? Host.GenerateColor());
            series.SymbolFill = series.ConnectionStroke;
            return series;
        }
    }
}
