using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.DataVisualization.Charting;
using NorbeTix.UI.Utilities;

namespace NorbeTix.UI.Controls.Charting
{
    /// <summary>
    /// Class that customizes the PieSeries
    /// </summary>
    public class ToolkitPieSeries : PieSeries, IToolkitSeries
    {

        private ToolkitChart owner;
        /// <summary>
        /// The chart that this series belongs to
        /// </summary>
        public ToolkitChart Owner
        {
            get { return owner; }
            set { owner = value; }
        }

        /// <summary>
        /// Sets the values of the points in a chart
        /// </summary>
        protected override void OnBeforeUpdateDataPoints()
        {
            base.OnBeforeUpdateDataPoints();
            // Points whose DataContext is null are skipped; any other non-AggregatedDataItem
            // context makes the cast throw.
            foreach (DataPoint point in ActiveDataPoints)
            {
                AggregatedDataItem aggregatedDataItem = (AggregatedDataItem)point.DataContext;
                if (aggregatedDataItem == null)
                {
                    continue;
                }

                // Without a designer colour the point keeps its styled background and its Tag is
                // left untouched.
                if (aggregatedDataItem.Color != null)
                {
                    point.Background = DesignerColorUtilities.ConvertToBrush(aggregatedDataItem.Color);
                    point.Tag = true; // Mechanism to track if the color has been set from the designer ( to be used by the legend )
                }
            }

        }

        protected override void OnAfterUpdateDataPoints()
        {
            base.OnAfterUpdateDataPoints();
            // The legend is refreshed after the points are built, so it sees the backgrounds set
            // before the update. A series with no owner skips this.
            if (Owner != null)
                Owner.UpdateLegend();
        }

        #region IToolkitSeries Members

        /// <summary>
        /// The data points of the pie area
        /// </summary>
        public System.Collections.Generic.IEnumerable<DataPoint> DataPoints
        {
            get { return ActiveDataPoints; }
        }

        public LegendItem LegendItem
        {
            get { return null; }
        }

        public Style DataPointStyle
        {
            get { return base.DataPointStyle; }
        }

        #endregion

    }
}
