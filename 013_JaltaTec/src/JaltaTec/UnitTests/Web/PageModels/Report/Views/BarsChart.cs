using JaltaTec.UnitTests.Web.PageModels.Report.Common;
using OpenQA.Selenium;
using OpenQA.Selenium.Support.PageObjects;
using System;

namespace JaltaTec.UnitTests.Web.PageModels.Report.Views
{
    /// <summary>
    /// Represents the Bars chart views
    /// </summary>
    public class BarsChart : ChartsView
    {
        /// <summary>
        /// Gets the chart type Identifier
        /// </summary>
        protected override string ChartType => "chart-type-bars";

        /// <summary>
        /// Represents the BarChart view
        /// </summary>
        private CommonBarsChart barChart = null;

        /// <summary>
        /// Initializes a new instance of the <see cref="BarsChart"/> class.
        /// </summary>
        /// <param name="reportViewer">The parent <see cref="ReportViewer"/> for this instance</param>
        public BarsChart(ReportViewer reportViewer)
            : base(reportViewer)
        {

        }

        /// <summary>
        /// Gets the BarChart view
        /// </summary>
        public CommonBarsChart BarChart
        {
            get
            {
                // The bar view is built on first use and then reused, so it binds to the chart
                // container as it is when first read; a re-rendered container is not picked up
                // again.
                if (barChart == null)
                    barChart = new CommonBarsChart(this.ChartContainer, this);
                return barChart;
            }
        }

        #region Bar Chart Operation

        /// <summary>
        /// Asserts the bar labels.
        /// <para>Expects to have exact count  for labels and ordering for labels also maintained</para>
        /// </summary>
        /// <param name="expecetedBarLabelTexts">The expeceted bar label texts.</param>
        /// <param name="failMessage">The fail message.</param>
        public void AssertBarLabels(string[] expecetedBarLabelTexts, string failMessage)
        {
            // Delegates to the shared bar view; label count and order must both match exactly.
            BarChart.AssertBarLabels(expecetedBarLabelTexts, failMessage);
        }

        /// <summary>
        /// Determines whether the given Y axis label has the expected bar label.
        /// </summary>
        /// <param name="Y_AxisLabel">The y axis label.</param>
        /// <param name="expectedBarLabel">The expected bar label.</param>
        /// <param name="stackedindex">The stackedindex.</param>
        /// <returns></returns>
        public bool Y_AxisHasCorrectBarLabel(string Y_AxisLabel, string expectedBarLabel, int stackedindex = 0)
        {
            // A stacked index of 0 checks the first segment of a stacked bar, which is also the
            // only segment of a plain bar.
            return BarChart.Y_AxisHasCorrectBarLabel(Y_AxisLabel, expectedBarLabel, stackedindex);
        }
        /// <summary>
        /// Gets the total count of bar trackers.
        /// </summary>
        /// <value>
        /// The total count of bar trackers.
        /// </value>
        public int TotalCountOfBarTrackers
        {
            // Each read is passed to the shared bar view, so the count reflects the chart as
            // rendered at that moment.
            get => BarChart.TotalCountOfBarTrackers;
        }
        /// <summary>
        /// Determines whether [has bar tracker via on y axis] [the specified y axis label].
        /// </summary>
        /// <param name="Y_AxisLabel">The y axis label.</param>
        /// <returns></returns>
        public bool HasBarTrackerViaOnY_Axis(string Y_AxisLabel)
        {
            // The bar is located through its Y axis label rather than its own text, so bars
            // without labels can still be found.
            return BarChart.HasBarTrackerViaOnY_Axis(Y_AxisLabel);
        }
        /// <summary>
        /// Clicks on bar tracker via y axis label.
        /// </summary>
        /// <param name="Y_AxisLabel">The y axis label.</param>
        public void ClickOnBarTrackerViaY_AxisLabel(string Y_AxisLabel)
        {
            // Clicking a bar may drill down and redraw the chart, so elements read before the
            // click may no longer be attached afterwards.
            BarChart.ClickOnBarTrackerViaY_AxisLabel(Y_AxisLabel);
        }
        /// <summary>
        /// Determines whether [has bar tracker via label text] [the specified bar label text].
        /// </summary>
        /// <param name="barLabelText">The bar label text.</param>
        /// <param name="stackBarTrackerIndex">Index of the stack bar tracker.</param>
        /// <returns></returns>
        public bool HasBarTrackerWithLabelText(string barLabelText, int stackBarTrackerIndex = 0)
        {
            // The stack index selects which segment carrying this label is checked; 0 means the
            // first.
            return BarChart.HasBarTrackerWithLabelText(barLabelText, stackBarTrackerIndex);
        }
        /// <summary>
        /// Clicks on bar tracker with label text.
        /// </summary>
        /// <param name="barLabelText">The bar label text.</param>
        /// <param name="stackBarTrackerIndex">Index of the stack bar tracker.</param>
        public void ClickOnBarTrackerViaLabelText(string barLabelText, int stackBarTrackerIndex = 0)
        {
            BarChart.ClickOnBarTrackerViaLabelText(barLabelText, stackBarTrackerIndex);
        }
        /// <summary>
        /// Determines whether [id bar tracker via label text displayed between correct axis] [the specified bar label text].
        /// </summary>
        /// <param name="barLabelText">The bar label text.</param>
        /// <param name="starting_X_Axis">The starting x axis.</param>
        /// <param name="end_X_Axis">The end x axis.</param>
        /// <param name="stackBarTrackerIndex">Index of the stack bar tracker.</param>
        /// <returns>
        ///   <c>true</c> if [is bar tracker via label text displayed between correct axis] [the specified bar label text]; otherwise, <c>false</c>.
        /// </returns>
        public bool IsBarTrackerViaLabelTextDisplayedBetweenCorrectAxis(string barLabelText, string starting_X_Axis, string end_X_Axis, int stackBarTrackerIndex = 0)
        {
            // The two X axis labels bound the range that the bar's extent is expected to fall
            // within.
            return BarChart.IsBarTrackerViaLabelTextDisplayedBetweenCorrectAxis(barLabelText, starting_X_Axis, end_X_Axis, stackBarTrackerIndex);
        }
        /// <summary>
        /// Determines whether [is bar tracker via Y label displayed between correct axis] [the specified Y axis label].
        /// </summary>
        /// <param name="Y_AxisLabel">The Y axis label.</param>
        /// <param name="starting_X_Axis">The starting x axis.</param>
        /// <param name="end_X_Axis">The end x axis.</param>
        /// <returns>
        ///   <c>true</c> if [is bar tracker via Y label displayed between correct axis] [the specified Y axis label]; otherwise, <c>false</c>.
        /// </returns>
        public bool IsBarTrackerViaY_LabelDisplayedBetweenCorrectAxis(string Y_AxisLabel, string starting_X_Axis, string end_X_Axis)
        {
            // Like the label-text check, but the bar is found through its Y axis label and no
            // stack index applies.
            return BarChart.IsBarTrackerViaY_LabelDisplayedBetweenCorrectAxis(Y_AxisLabel, starting_X_Axis, end_X_Axis);
        }
        /// <summary>
        /// Hovers the on bar tracker via y axis label.
        /// </summary>
        /// <param name="Y_AxisLabel">The y axis label.</param>
        public void HoverOnBarTrackerViaY_AxisLabel(string Y_AxisLabel)
        {
            // Hovering is what makes the tooltip appear, so call this before any tooltip check on
            // the base view.
            BarChart.HoverOnBarTrackerViaY_AxisLabel(Y_AxisLabel);
        }
        /// <summary>
        /// Asserts the applied color viab bar label text.
        /// </summary>
        /// <param name="barLabelText">The bar label text.</param>
        /// <param name="colorRGBAValue">The color RGBA value for comparison.</param>
        /// <param name="failMessage">The fail message prompt.</param>
        /// <param name="stackBarTrackerIndex">Index of the stack bar tracker.</param>
        public void AssertAppliedColorViabBarLabelText(string barLabelText, string colorRGBAValue, string failMessage, int stackBarTrackerIndex = 0)
        {
            // The expected colour is compared as text, so it must be in the same rgb or rgba form
            // the browser reports, as in the default colours on the base view.
            BarChart.AssertAppliedColorViabBarLabelText(barLabelText, colorRGBAValue, failMessage, stackBarTrackerIndex);
        }
       #endregion
    }
}
