/*
 * Chart base for charts that plot several named series, each a list of data items.
 */
using System.Collections.Generic;

namespace NorbeTix.UI.Controls.Charting
{
	public class MultipleChartSeries : SilverChart, IChartSeries
	{
        protected Dictionary<string, List<AggregatedDataItem>> dataSource;

        /// <summary>
        /// A non-null source rebuilds the chart elements and then the legend; null clears the field
        /// without rebuilding.
        /// </summary>
        public Dictionary<string, List<AggregatedDataItem>> DataSource
		{
			get
			{
				return this.dataSource;
			}
			set
			{
                this.dataSource = value;
				if (dataSource != null)
				{
					BuildChartElements();
					UpdateLegendItems();
				}
			}
		}

		public override bool HasData
		{
			get
			{
				if (dataSource == null)
					return false;
				if (dataSource.Count == 0)
					return false;
				// Null series are skipped, and a single non-empty series makes HasData true.
				foreach (var serie in dataSource.Values)
				{
					if (serie == null)
						continue;
					if (serie.Count > 0)
						return true;
				}
				return false;
			}
		}
	}
}
