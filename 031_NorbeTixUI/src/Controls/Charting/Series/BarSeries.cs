/*
 * Builds bar chart data points, one per category, from aggregated items matched on their first
 * label.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls.DataVisualization.Charting;
using System.Windows;
using NorbeTix.UI.Controls.Charting.Util;
using TorveNor.Design.Report.Chart;

namespace NorbeTix.UI.Controls.Charting.Series
{
    public class BarSeries : AbstractSingleSeries
    {
        public BarSeries(ChartItem item, List<AggregatedDataItem> data) : base(item, data)
        {
        }

        /// <summary>
        /// Rebuilt on every read: for each category, in order, the first item whose Labels[0]
        /// equals it supplies the value, read through the fetcher with the bar item's XAxisValue.
        /// Find returns null when nothing matches, and that null reaches both the fetcher and the
        /// point's DataContext.
        /// </summary>
        public override IEnumerable<DataPoint> DataPoints
        {
            get
            {
                List<DataPoint> dataPoints = new List<DataPoint>();

                foreach (String category in categories)
                {
                    BarChartItem bci = (BarChartItem)item;
                    Object xAxisValue = bci.XAxisValue;
                    AggregatedDataItem current = data.Find(x => x.Labels[0] == category);

                    dataPoints.Add(new DataPoint() { Name = category, Value = AggregatedDataItemFetcher.Get(current, xAxisValue), Style = this.DataPointStyle, DataContext = current });
                }

                return dataPoints;
            }
        }
    }
}
