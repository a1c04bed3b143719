/*
 * Draws each group as a bubble series. Both the point value and the bubble size are bound to each
 * item's Value, so larger values give larger bubbles.
 */
using System.Collections.Generic;
using System.Windows.Data;
using C1.Silverlight.Chart;

using TorveNor.Design.Report;

using ChartType = TorveNor.Design.Report.ChartType;

namespace NorbeTix.UI.Controls.Charting
{
	public class BubblesChart : C1BaseMultiSeriesChart
	{
		public BubblesChart()
			: base(ChartType.Bubbles)
		{
		}

		protected override void SetupChart(C1Chart chart)
		{
			base.SetupChart(chart);
			
			chart.ChartType = C1.Silverlight.Chart.ChartType.Bubble;
		}

		protected override DataSeries CreateDataSeries(string name, IEnumerable<AggregatedDataItem> items)
		{
			// The base series is replaced rather than adjusted, because only a BubbleSeries has
			// SizeValueBinding.
			return new BubbleSeries
				   {
					   ItemsSource = items,
					   Name = name,
					   ValueBinding = new Binding("Value"),
					   SizeValueBinding = new Binding("Value"),
			       };
		}
	}
}
