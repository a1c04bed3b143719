/*
 * Extends the column chart to win/loss charts, where a threshold value splits the columns. The
 * threshold line's vertical position is the Y transform of the axis label whose text equals
 * Thresholdvalue.ToString(), so such a label must be rendered.
 */
using JaltaTec.UnitTests.Web.Extenders;
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium;
using System;
namespace JaltaTec.UnitTests.Web.PageModels.Report.Common
{
    public class CommonWinLossChart : CommonColumnsChart
    {
        /// <summary>
        /// Set this before using the threshold members; the default of 0 looks up the label "0".
        /// </summary>
        public double Thresholdvalue = 0;
        public CommonWinLossChart(IWebElement parent, BasePage page) : base(parent, page) { }
        private decimal ThresholdLineLocation
        {
            get
            {
                return GetTransformValue(GetAxisLabel(Thresholdvalue.ToString()), false);
            }
        }
        /// <summary>
        /// With condition true, a column counts as above when the threshold location is greater
        /// than the column's Y transform. With condition false the result is the exact complement,
        /// so a column exactly on the line counts as not above.
        /// </summary>
        public bool IsColumnAboveThresholdLine(string columnLabel, bool condition = true)
        {
            var column = GetBarTrackerViaLabelText(columnLabel);
            var columnLocation = GetTransformValue(column,false);
            if (condition)
                return ThresholdLineLocation > columnLocation;
            else
                return ThresholdLineLocation <= columnLocation;
        }
        public void AssertWinLossLabels(string winLabel, string lossLabel)
        {
            // Searches for g elements whose transform is exactly "translate(0, {location})", so
            // the decimal's string form must match the attribute text. The first match must carry
            // the win label and the second the loss label.
            var thresholdLineTransform = WebElementExtender.FindElementsSafe(chartMainDiv, By.CssSelector($"g[transform='translate(0, {ThresholdLineLocation})']"));
            FrameworkUnitTestAssertion.Assert(thresholdLineTransform[0].Text.Equals(winLabel), "Fail: Win label not matching, Expected: '" + winLabel + "', Actual: '" + thresholdLineTransform[0].Text + "'");
            FrameworkUnitTestAssertion.Assert(thresholdLineTransform[1].Text.Equals(lossLabel), "Fail: Loss label not matching, Expected: '" + lossLabel + "', Actual: '" + thresholdLineTransform[1].Text + "'");
        }
    }
}
