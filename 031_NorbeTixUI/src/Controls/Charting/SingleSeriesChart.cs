/*
 * Holds one flat list of items for a chart. Setting a non-null list rebuilds the chart elements
 * and then the legend; HasData is true only for a non-empty list.
 */
using System.Collections.Generic;
using TorveNor.Design.Report;

namespace NorbeTix.UI.Controls.Charting
{
	public class SingleSeriesChart : SilverChart, IChartSingleSeries, IChart
	{
		protected List<AggregatedDataItem> dataSource;
		public List<AggregatedDataItem> DataSource {
			get
			{
				return dataSource;
			}
			set
			{
				dataSource = value;
				
				if (dataSource != null)
				{
					BuildChartElements();
					UpdateLegendItems();
				}
			}
		}
		
		public override bool HasData {
			get {
				return dataSource != null && dataSource.Count > 0;
			}
		}

		public SingleSeriesChart()
		{
		}
	}
}
