using JaltaTec.UnitTests.Web.
PageModels.Report.Common;
using System.Drawing;

namespace JaltaTec.UnitTests.Web.
PageModels.Report.Views
{
    public class BubblesChart : ChartsView
    {
        /// <summary>
        /// This class marks the chart container as a bubble chart for the base chart view.
        /// </summary>
        protected override string ChartType => "chart-type-bubbles";

        CommonBubblesChart bubbleChart = null;
        public BubblesChart(ReportViewer reportViewer) : base(reportViewer)
        {

        }

        /// <summary>
        /// The wrapper is created on first use and kept, so it keeps the ChartContainer reference
        /// it was built with.
        /// </summary>
        public CommonBubblesChart BubbleChart
        {
            get
            {
                if (bubbleChart == null)
                    bubbleChart = new CommonBubblesChart(ChartContainer, this);
                return bubbleChart;
            }
        }

        #region Bubble Chart Extra Action

        /// <summary>
        /// Get TotalCount of Bubble Trackers Available
        /// </summary>
        public int TotalCountOfBubbleTrackers => BubbleChart.TotalCountOfBubbleTrackers;

        /// <summary>
        /// Match and return True if element found with expected values
        /// </summary>
        /// <param name="X_AxisLabel"></param>
        /// <param name="Y_AxisLabel"></param>
        /// <returns></returns>
        public bool HasBubbleTrackerOnAxis(string X_AxisLabel, string Y_AxisLabel)
        {
           return BubbleChart.HasBubbleTrackerOnAxis(X_AxisLabel, Y_AxisLabel);
        }

        /// <summary>
        /// Click on Bubble Tracker with Expected X and Y Axis Value
        /// </summary>
        /// <param name="X_AxisLabel"></param>
        /// <param name="Y_AxisLabel"></param>
        public void ClickOnBubbleTracker(string X_AxisLabel, string Y_AxisLabel)
        {
            BubbleChart.ClickOnBubbleTracker(X_AxisLabel, Y_AxisLabel);
        }

        /// <summary>
        /// Click on Bubble Tracker with Expected X and Y Axis Value By Offset
        /// </summary>
        /// <param name="X_AxisLabel"></param>
        /// <param name="Y_AxisLabel"></param>
        /// <param name="byOffSet"></param>
        public void ClickOnBubbleTracker(string X_AxisLabel, string Y_AxisLabel,Point byOffSet)
        {
            BubbleChart.ClickOnBubbleTracker(X_AxisLabel, Y_AxisLabel, byOffSet);
        }

        /// <summary>
        /// Mouse hover on Bubble Tracker 
        /// </summary>
        /// <param name="X_AxisLabel"></param>
        /// <param name="Y_AxisLabel"></param>
        public void HoverOnBubbleTracker(string X_AxisLabel, string Y_AxisLabel)
        {
            BubbleChart.HoverOnBubbleTracker(X_AxisLabel, Y_AxisLabel);
        }

        /// <summary>
        /// Match the Bubble Tracker text wtih expeceted value.
        /// </summary>
        /// <param name="expecetedBubbleTrackerTexts"></param>
        /// <param name="failMessage"></param>
        public void AssertBubbleTrackerText(string[] expecetedBubbleTrackerTexts,string failMessage)
        {
            BubbleChart.AssertBubbleTrackerText(expecetedBubbleTrackerTexts, failMessage);
        }
        /// <summary>
        /// Match the Bubble Tracker text wtih expeceted value using Y and X Axis.
        /// </summary>
        /// <param name="X_AxisLabel"></param>
        /// <param name="Y_AxisLabel"></param>
        /// <param name="expectedText"></param>
        /// <param name="failMessage"></param>
        public void AssertTextOfBubbleTracker(string X_AxisLabel, string Y_AxisLabel, string expectedText,string failMessage)
        {
            BubbleChart.AssertTextOfBubbleTracker(X_AxisLabel, Y_AxisLabel, expectedText, failMessage);
        }
        /// <summary>
        /// Check whether Bubble Tracker Reference is Exist or not by using Text of Bubble Tracker
        /// </summary>
        /// <param name="bubbleTrackerText"></param>
        /// <returns></returns>
        public bool HasBubbleTrackerViaText(string bubbleTrackerText)
        {
            return BubbleChart.HasBubbleTrackerViaText(bubbleTrackerText);
        }

        /// <summary>
        /// Click on Bubble Tracker by matching expected Text in Text of Bubble Tracker
        /// </summary>
        /// <param name="bubbleTrackerText"></param>
        public void ClickOnBubbleTrackerViaText(string bubbleTrackerText)
        {
            BubbleChart.ClickOnBubbleTrackerViaText(bubbleTrackerText);
        }
        /// <summary>
        /// Assert Bubble Tracker Color by using Text of Bubble Tracker.
        /// </summary>
        /// <param name="bubbleTrackerText"></param>
        /// <param name="colorRGBAValue"></param>
        /// <param name="failMessage"></param>
        public void AssertAppliedColor(string bubbleTrackerText, string colorRGBAValue, string failMessage)
        {
            BubbleChart.AssertAppliedColor(bubbleTrackerText, colorRGBAValue, failMessage);
        }

        #endregion

        /// <summary>
        /// Looks for a tracker in the X axis column whose intersection marker shows the given text,
        /// with no Y axis label involved.
        /// </summary>
        public bool HasBubbleTrackerOnX_Axis(string X_AxisLabel , string intersectionMarkerText)
        {
            return BubbleChart.HasBubbleTrackerOnX_Axis(X_AxisLabel, intersectionMarkerText);
        }
    }
}
