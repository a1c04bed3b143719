/*
 * Page object for a columns chart. It reuses BarsChart but overrides ChartType, so ChartMainDiv
 * finds the div tagged chart-type-columns. Every column check, click and hover is passed to a
 * CommonColumnsChart, which is created on first use from ChartContainer and this chart and kept
 * for the life of the object.
 */
using JaltaTec.UnitTests.Web.PageModels.Report.Common;

namespace JaltaTec.UnitTests.Web.PageModels.Report.Views
{
    public class ColumnsChart : BarsChart
    {
        protected override string ChartType => "chart-type-columns";
        private CommonColumnsChart columnChart = null;
        public ColumnsChart(ReportViewer reportViewer) : base(reportViewer)
        {
        }
        /// <summary>
        /// Created on first access; the ChartContainer element found at that moment is the one
        /// handed to the helper and kept.
        /// </summary>
        public CommonColumnsChart ColumnChart
        {
            get
            {
                if (columnChart == null)
                    columnChart = new CommonColumnsChart(ChartContainer, this);
                return columnChart;
            }
        }
        public void AssertColumnsLabels(string[] expecetedColumnsLabelTexts, string failMessage)
        {
            ColumnChart.AssertColumnsLabels(expecetedColumnsLabelTexts, failMessage);
        }
        public bool X_AxisHasCorrectColumnLabel(string X_AxisLabel, string expectedColumnLabel)
        {
            return ColumnChart.X_AxisHasCorrectColumnLabel(X_AxisLabel, expectedColumnLabel);
        }
        public int TotalCountOfColumnsTrackers => ColumnChart.TotalCountOfColumnsTrackers;
        /// <summary>
        /// The timeout defaults to 5 and is passed through unchanged.
        /// </summary>
        public bool HasColumnsTrackerViaY_AxisLabel(string Y_AxisLabel, int timeout = 5)
        {
            return ColumnChart.HasColumnsTrackerViaY_AxisLabel(Y_AxisLabel, timeout);
        }
        /// <summary>
        /// Forwards to HasColumnsTrackerViaY_AxisTicks, passing the minimum and maximum tick labels
        /// as given.
        /// </summary>
        public bool HasTrackerByAxisTicksRange(string min_Tick, string max_Tick)
        {
            return ColumnChart.HasColumnsTrackerViaY_AxisTicks(min_Tick, max_Tick);

        }
        public void ClickOnColumnsTrackerViaY_AxisLabel(string Y_AxisLabel)
        {
            ColumnChart.ClickOnColumnsTrackerViaY_AxisLabel(Y_AxisLabel);
        }
        public void HoverOnColumnsTrackerViaY_AxisLabel(string Y_AxisLabel)
        {
            ColumnChart.HoverOnColumnsTrackerViaY_AxisLabel(Y_AxisLabel);
        }
        public bool X_AxisHasTrackerViaLabelTextForMultipleSeries(string X_AxisLabel, string Y_AxisLabel)
        {
            return ColumnChart.X_AxisHasTrackerViaLabelTextForMultipleSeries(X_AxisLabel, Y_AxisLabel);
        }
    }
}
