/*
 * Draws each group as a filled area line. The base class builds the chart and its series; the
 * overrides here set the chart type to AreaLine and fill each series with one brush. They also
 * give its points small dot markers with a black outline.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

using C1.Silverlight.Chart;
using NorbeTix.UI.Utilities;

using TorveNor.Design.Report;

using NorbeTix.UI.Themes;
using System.Linq;

using ChartType = TorveNor.Design.Report.ChartType;

namespace NorbeTix.UI.Controls.Charting
{
	public class AreasChart : C1BaseMultiSeriesChart
	{
		public AreasChart()
			: base(ChartType.Areas)
		{
		}

		protected override void SetupChart(C1Chart chart)
		{
			base.SetupChart(chart);
			
			chart.ChartType = C1.Silverlight.Chart.ChartType.AreaLine;
		}

		protected override void SetupDataSeries(string name, DataSeries series)
		{
			base.SetupDataSeries(name, series);
			
			series.SymbolMarker = Marker.Dot;
			series.SymbolSize = new Size(7,7);
			series.SymbolStrokeThickness = 0.5;
			series.SymbolStroke = new SolidColorBrush(Colors.Black);
		}

		protected override DataSeries CreateDataSeries(string name, IEnumerable<AggregatedDataItem> items)
		{
			DataSeries serie = base.CreateDataSeries(name, items);
			serie.ConnectionStrokeThickness = 0;
			// The fill is the first item's color when there is one; a null or empty items, or a
			// first item without a color, takes a fresh color from Host.
			serie.ConnectionFill = ColorUtilities.GetBrush(((items != null && items.FirstOrDefault() != null) ? items.FirstOrDefault().Color : null) ?? Host.GenerateColor());
			// The markers reuse the area brush so they match their series.
			serie.SymbolFill = serie.ConnectionFill;
			
			return serie;
		}
	}
}
