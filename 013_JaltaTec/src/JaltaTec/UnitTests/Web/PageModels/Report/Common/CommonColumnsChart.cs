/*
 * Extends the bar-chart model to vertical columns and reuses the inherited bar trackers, bar
 * labels and axis-label lookups. Columns are matched to the axes in several ways: an exactly equal
 * Y transform, a height equal to the pixel distance between two Y-axis ticks, the X-axis label
 * nearest by on-screen left offset, or the nearest X transform value. AssertBarsUnderX_AxisLabel
 * builds a window around an X label from the first bar's width and the number of bars, then checks
 * that every named bar lies inside it.
 */
using JaltaTec.UnitTests.Web.Extenders;
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium;
using OpenQA.Selenium.Interactions;
using System;
using System.Collections.Generic;
using System.Linq;
namespace JaltaTec.UnitTests.Web.PageModels.Report.Common
{
    public class CommonColumnsChart : CommonBarsChart
    {
        IWebElement columnsChartContainer = null;
        public CommonColumnsChart(IWebElement parent, BasePage page) : base(parent, page)
        {
            columnsChartContainer = parent;
        }

        public void AssertColumnsLabels(string[] expecetedColumnsLabelTexts, string failMessage)
        {
            AssertBarLabels(expecetedColumnsLabelTexts, failMessage);
        }

        /// <summary>
        /// Compares the raw x attribute strings of the axis label and the column label, so they
        /// must be identical text, not merely close.
        /// </summary>
        public bool X_AxisHasCorrectColumnLabel(string X_AxisLabel, string expectedColumnLabel)
        {
            var y_axislabel = GetAxisLabel(X_AxisLabel).GetAttribute("x");
            var columnXVal = GetBarLabel(expectedColumnLabel).GetAttribute("x");
            return y_axislabel== columnXVal;
        }

        public int TotalCountOfColumnsTrackers
        {
            get
            {
                return TotalCountOfBarTrackers;
            }
        }
        /// <summary>
        /// Uses exact decimal equality with no tolerance, and returns the first matching tracker in
        /// AllBarTrackers order, or null.
        /// </summary>
        private IWebElement GetColumnsTrackerViaY_AxisLabel(string Y_AxisLabel)
        {
            decimal Y_LabelValue = GetTransformValue(GetAxisLabel(Y_AxisLabel),false);
            return AllBarTrackers.FirstOrDefault(i => GetTransformValue(i,false) == Y_LabelValue);
        }
        public bool HasColumnsTrackerViaY_AxisLabel(string Y_AxisLabel, int timeout = 5)
        {
            bool result = false;
            // result is assigned inside the condition, so the method returns the value from the
            // most recent evaluation.
            WaitUntil(() => result = GetColumnsTrackerViaY_AxisLabel(Y_AxisLabel)!=null && GetColumnsTrackerViaY_AxisLabel(Y_AxisLabel).Displayed, TimeSpan.FromSeconds(timeout));
            return result;
        }
        /// <summary>
        /// Subtracting the upper tick's Y location from the lower tick's gives the pixel span
        /// between them. The first column whose rendered height equals that span exactly is
        /// returned. Example: min tick at y=300 and max tick at y=180 give 120, which matches a
        /// column 120 pixels high.
        /// </summary>
        private IWebElement GetColumnsTrackerViaY_AxisTicks(string min_Tick, string max_Tick)
        {
            var min_LabelTick = GetAxisLabel(min_Tick);
            var max_LabelTick = GetAxisLabel(max_Tick);
            int heightDiff = min_LabelTick.Location.Y - max_LabelTick.Location.Y;            
            return AllBarTrackers.FirstOrDefault(i => i.Size.Height == heightDiff);
        }
        public bool HasColumnsTrackerViaY_AxisTicks(string min_Tick, string max_Tick)
        {
            var tracker = GetColumnsTrackerViaY_AxisTicks(min_Tick, max_Tick);
            return  tracker?.Displayed ?? false;
        }
        public bool HasColumnsTrackerViaY_AxisTicks(string min_Tick,string max_Tick, string columnLable)
        {
            var tracker = GetColumnsTrackerViaY_AxisTicks(min_Tick, max_Tick);
            // The tracker must also be displayed, and its label must equal columnLable exactly.
            return (tracker?.Displayed ?? false) && GetLabelOfTracker(tracker).Equals(columnLable);
        }
        public void ClickOnColumnsTrackerViaY_AxisLabel(string Y_AxisLabel)
        {
            GetColumnsTrackerViaY_AxisLabel(Y_AxisLabel).Click();
        }
        public void HoverOnColumnsTrackerViaY_AxisLabel(string Y_AxisLabel)
        {
            GetColumnsTrackerViaY_AxisLabel(Y_AxisLabel).Hover();
        }
        /// <summary>
        /// Picks the axis label whose left offset is closest to the column's left offset, then
        /// compares that label's text. Example: a column at x=152 with labels at 100, 160 and 220
        /// selects the label at 160. Ties go to the earlier label, because OrderBy keeps the
        /// original order.
        /// </summary>
        public bool X_AxisHasTrackerViaLabelTextForMultipleSeries(string X_AxisLabel, string Y_AxisLabel)
        {
            var columnTrackerLeftOffset = GetColumnsTrackerViaY_AxisLabel(Y_AxisLabel).Location.X;
            var AllOffsets = new List<int>();
            AllOffsets.AddRange(AllAxisLabel.Select(i => i.Location.X));
            var closestOffSetToAxisOffset = AllOffsets.OrderBy(i => Math.Abs(columnTrackerLeftOffset - i)).FirstOrDefault();
            IWebElement xAxislabel = AllAxisLabel.Where(i => i.Location.X == closestOffSetToAxisOffset).FirstOrDefault();           
            return xAxislabel.Text== X_AxisLabel;
        }
        /// <summary>
        /// Finds the bar X transform closest to the label's, then returns every bar with exactly
        /// that value, so bars that share a position come back together.
        /// </summary>
        protected IWebElement[] GetAllBarTrackerViaX_AxisLabel(string labelOnX)
        {
            decimal axisTransformValue = GetTransformValue(GetAxisLabel(labelOnX), true);
            var AllOffsets = new List<decimal>();
            AllOffsets.AddRange(AllBarTrackers.Select(i => GetTransformValue(i,true)));
            var closestOffSetToAxisOffset = AllOffsets.OrderBy(i => Math.Abs(axisTransformValue - i)).FirstOrDefault();
            return AllBarTrackers.Where(i => GetTransformValue(i,true) == closestOffSetToAxisOffset).ToArray();
        }
        /// <summary>
        /// Builds a window around the label's X transform. offSet is width*(n-1)/2, the maximum is
        /// location+offSet, and the minimum is location-(offSet+width). Example: location 300,
        /// width 20 and 3 bars give offSet 20, a maximum of 320 and a minimum of 260. The width is
        /// taken from the first label, so barLabels must not be empty.
        /// </summary>
        public void AssertBarsUnderX_AxisLabel(string labelOnX, string[] barLabels)
        {
            var Location = Convert.ToDouble(GetTransformValue(GetAxisLabel(labelOnX),true));
            var SizeWidth = Convert.ToDouble(GetBarTrackerViaLabelText(barLabels[0]).Size.Width);
            var offSet = (SizeWidth * (barLabels.Count() - 1)) / 2;
            var maxTransform = Location + offSet;
            var minTransform = Location - (offSet + SizeWidth);
            var barLocations = new List<double>();
            foreach (var barlabel in barLabels)
            {
                var tracker = GetBarTrackerViaLabelText(barlabel);
                barLocations.Add(Convert.ToDouble(GetTransformValue(tracker, true)));
            }
            foreach (var transformValue in barLocations)
            {
                FrameworkUnitTestAssertion.Assert(WebTestsHelper.IsBetween(transformValue, minTransform, maxTransform), $"Fail: Bars location {transformValue} not under label with Max: {maxTransform}, Min: {minTransform}");
            }
        }
        public void ClickOnBarTrackerViaX_AxisLabel(string labelOnX)
        {
            // Clicks the first bar found at the closest X position.
            GetAllBarTrackerViaX_AxisLabel(labelOnX).FirstOrDefault().Click();
        }
    }

}
