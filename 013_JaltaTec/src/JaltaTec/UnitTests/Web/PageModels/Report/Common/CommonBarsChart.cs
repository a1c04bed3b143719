/*
 * Page model for a bar chart drawn as SVG. Bars ("trackers") are rect elements with a stroke
 * attribute, and labels are displayed text elements with x and dominant-baseline attributes. A bar
 * is reached in one of two ways: through the Y axis label whose transform value is closest to its
 * own, where all trackers at that value form a stack, or through a label's sibling rect. Position
 * checks compare the screen X of axis labels with a bar's width attribute or right edge, within
 * fixed tolerances. Every query searches the constructor's container again, so results follow the
 * live DOM.
 */
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium;
using System.Linq;
using static JaltaTec.UnitTests.Web.Extenders.WebElementExtender;
using static JaltaTec.UnitTests.WebTestsHelper;
using System;
using System.Collections.Generic;
using JaltaTec.UnitTests.Web.PageModels.Report.Views;

namespace JaltaTec.UnitTests.Web.PageModels.Report.Common
{
    public class CommonBarsChart : BaseChartsView
    {
        private IWebElement barsChartContainer = null;
        public CommonBarsChart(IWebElement parent, BasePage page) : base(parent, page)
        {
            barsChartContainer = parent;
        }

        private IWebElement[] AllBarLabels
        {
            // Queried again on each access; both the attribute filter and the Displayed check
            // decide what counts as a label.
            get => barsChartContainer.FindElementsSafe(By.TagName("text")).Where(i => i.Displayed && i.HasAttribute("x") && i.HasAttribute("dominant-baseline")).ToArray();
        }

        public void AssertBarLabels(string[] expecetedBarLabelTexts, string failMessage)
        {
            List<string> actualBarLabelTexts = new List<string>();
            // When no labels are shown, an empty list is compared, so an empty expected array
            // passes. The labels are queried again on the next line.
            if (AllBarLabels.Length > 0)
            {
                actualBarLabelTexts = AllBarLabels.Select(t => t.Text).ToList();
            }
            bool result = actualBarLabelTexts.SequenceEqual(expecetedBarLabelTexts);
            FrameworkUnitTestAssertion.Assert(result, $"{failMessage}, expected: {string.Join(",", expecetedBarLabelTexts)}, but getting: {string.Join(",", actualBarLabelTexts)}");
        }

        public bool HasBarLabels
        {
            get => AllBarLabels.Count() > 0;
        }

        protected IWebElement GetBarLabel(string labelText)
        {
            return AllBarLabels.FirstOrDefault(i => i.Text == labelText);
        }

        /// <summary>
        /// stackedindex selects among labels that share this text, in document order; an index past
        /// the matches throws.
        /// </summary>
        protected IWebElement GetBarLabel(string labelText, int stackedindex)
        {
            IWebElement[] ele = AllBarLabels.Where(i => i.Text == labelText).ToArray();
            return ele[stackedindex];

        }

        public bool Y_AxisHasCorrectBarLabel(string Y_AxisLabel, string expectedBarLabel, int stackedindex = 0)
        {
            string barLabel = GetBarTrackerViaY_AxisLabel(Y_AxisLabel, stackedindex).FindSibling("text").Text;
            // This is a substring match, so an expected "12" passes against an actual "12%".
            return barLabel.Contains(expectedBarLabel);
        }

        protected string GetLabelOfTracker(IWebElement tracker)
        {
            return tracker.FindSibling("text").Text;
        }

        protected IWebElement[] AllBarTrackers
        {
            // The stroke attribute is what separates trackers from other rect elements in the
            // container.
            get => barsChartContainer.FindElementsSafe(By.TagName("rect")).Where(i => i.HasAttribute("stroke")).ToArray();
        }

        public int TotalCountOfBarTrackers
        {
            get => AllBarTrackers.Count();
        }


        /// <summary>
        /// The tracker Y value closest to the label's Y value is picked, then every tracker with
        /// exactly that value is returned. For example, with a label at 120 and trackers at 80,
        /// 118, 118 and 160, the result is both trackers at 118. OrderBy is stable, so on equal
        /// distances the earlier tracker wins. With no trackers, the result is an empty array.
        /// </summary>
        protected IWebElement[] GetAllBarTrackerViaY_AxisLabel(string Y_AxisLabel)
        {
            decimal axisTransformValue = GetTransformValue(GetAxisLabel(Y_AxisLabel), false);
            List<decimal> axisArea = new List<decimal>();
            axisArea.AddRange(AllBarTrackers.Select(i => GetTransformValue(i, false)));
            decimal closestOffSetToAxisOffset = axisArea.OrderBy(i => Math.Abs(axisTransformValue - i)).FirstOrDefault();
            return AllBarTrackers.Where(i => GetTransformValue(i, false) == closestOffSetToAxisOffset).ToArray();
        }

        public void AssertStackedBars(string labelOnYaxis, int stacksCount)
        {
            int actualStacksCount = GetAllBarTrackerViaY_AxisLabel(labelOnYaxis).Count();
            FrameworkUnitTestAssertion.Assert(actualStacksCount == stacksCount, $"Fail: Stacked bars count does not match, Expected: {stacksCount}, Actual: {actualStacksCount}");
        }

        public bool HasStackedBars(string labelOnYaxis)
        {
            // More than one tracker sharing the closest Y value counts as a stack.
            return GetAllBarTrackerViaY_AxisLabel(labelOnYaxis).Count() > 1;
        }

        private IWebElement GetBarTrackerViaY_AxisLabel(string Y_AxisLabel, int stackedindex = 0)
        {
            // Indexing the stack throws when stackedindex is not smaller than the stack size.
            return GetAllBarTrackerViaY_AxisLabel(Y_AxisLabel)[stackedindex];
        }

        public bool HasBarTrackerViaOnY_Axis(string Y_AxisLabel)
        {
            // The lookup runs twice, and each run queries the DOM again.
            return GetBarTrackerViaY_AxisLabel(Y_AxisLabel) != null && GetBarTrackerViaY_AxisLabel(Y_AxisLabel).Displayed;
        }

        public void ClickOnBarTrackerViaY_AxisLabel(string Y_AxisLabel)
        {
            GetBarTrackerViaY_AxisLabel(Y_AxisLabel).Click();
        }

        protected IWebElement GetBarTrackerViaLabelText(string barLabelText, int stackBarTrackerIndex = 0)
        {
            // The stack index picks among labels with this text.
            return AllBarLabels.Where(i => i.Text == barLabelText).ElementAtOrDefault(stackBarTrackerIndex).FindSibling("rect");
        }

        public bool HasBarTrackerWithLabelText(string barLabelText, int stackBarTrackerIndex = 0)
        {
            return GetBarTrackerViaLabelText(barLabelText, stackBarTrackerIndex) != null && GetBarTrackerViaLabelText(barLabelText, stackBarTrackerIndex).Displayed;
        }

        public void ClickOnBarTrackerViaLabelText(string barLabelText, int stackBarTrackerIndex = 0)
        {
            GetBarTrackerViaLabelText(barLabelText, stackBarTrackerIndex).Click();
        }

        /// <summary>
        /// The gap between the two axis labels' screen X positions is compared with the bar's width
        /// attribute, within ±4. For example, axes at 100 and 180 give a gap of 80, and a width of
        /// 78 gives an offset of 2, so the result is true.
        /// </summary>
        public bool IsBarTrackerViaLabelTextDisplayedBetweenCorrectAxis(string barLabelText, string starting_X_Axis, string end_X_Axis, int stackBarTrackerIndex = 0)
        {
            double X_Axis_1 = GetAxisLabel(starting_X_Axis).Location.X;
            double X_Axis_2 = GetAxisLabel(end_X_Axis).Location.X;
            double x_axisWith = X_Axis_2 - X_Axis_1;
            IWebElement barTrackerOnly = GetBarTrackerViaLabelText(barLabelText, stackBarTrackerIndex);
            double barWidth = Convert.ToDouble(barTrackerOnly.GetAttribute("width"));
            double offSet = x_axisWith - barWidth;
            return WebTestsHelper.IsBetween(offSet, -4, 4);
        }

        public bool BarIsBeteenCorrectRange(string barLabelText, string from_X_Axis, string end_X_Axis, int stackBarTrackerIndex = 0)
        {
            double X_Axis_1 = GetAxisLabel(from_X_Axis).Location.X;
            double X_Axis_2 = GetAxisLabel(end_X_Axis).Location.X;
            IWebElement barTrackerOnly = GetBarTrackerViaLabelText(barLabelText, stackBarTrackerIndex);
            double barWidth = Convert.ToDouble(barTrackerOnly.GetAttribute("width"));
            // The bar's right edge (screen X plus width) must fall between the two axis positions;
            // inclusiveness depends on IsBetween.
            double coordinateOfBar = barTrackerOnly.Location.X + barWidth;
            return WebTestsHelper.IsBetween(coordinateOfBar, X_Axis_1, X_Axis_2);
        }

        public bool IsBarTrackerViaY_LabelDisplayedBetweenCorrectAxis(string Y_AxisLabel, string starting_X_Axis, string end_X_Axis)
        {
            double X_Axis_1 = GetAxisLabel(starting_X_Axis).Location.X;
            double X_Axis_2 = GetAxisLabel(end_X_Axis).Location.X;
            double x_axisWith = X_Axis_2 - X_Axis_1;
            double barWidth = Convert.ToDouble(GetBarTrackerViaY_AxisLabel(Y_AxisLabel).GetAttribute("width"));
            double offSet = x_axisWith - barWidth;
            // This is the same comparison as the label-text variant, but strict within ±3, and it
            // always uses the first bar of the stack.
            return offSet < 3 && offSet > -3;
        }

        public void HoverOnBarTrackerViaY_AxisLabel(string Y_AxisLabel)
        {
            GetBarTrackerViaY_AxisLabel(Y_AxisLabel).Hover();
        }

        public void AssertBarsUnderY_AxisLabel(string labelOnY, string[] barLabels)
        {
            double axisTransformValue = Convert.ToDouble(GetTransformValue(GetAxisLabel(labelOnY), false));
            double labelHeight = GetBarTrackerViaLabelText(barLabels[0]).Size.Height;
            // A band is built around the label's Y value from the first bar's height. For example,
            // a label at 200, a height of 20 and 3 labels give an offset of 20, so Max is 220 and
            // Min is 200 − 40 = 160. Every listed bar's Y value must lie in that band.
            double offset = (labelHeight * (barLabels.Count() - 1) / 2);
            double barNearestLimitationForAxis = axisTransformValue + offset;
            double barFarestLimitationForAxis = axisTransformValue - (offset + labelHeight);

            List<double> barValues = new List<double>();
            foreach (string barlabel in barLabels)
            {
                // Only the first tracker for each label text is checked.
                IWebElement ele = GetBarTrackerViaLabelText(barlabel);
                barValues.Add(Convert.ToDouble(GetTransformValue(ele, false)));
            }

            foreach (double barValue in barValues)
            {
                FrameworkUnitTestAssertion.Assert(WebTestsHelper.IsBetween(barValue, barFarestLimitationForAxis, barNearestLimitationForAxis), $"Fail: Bars location {barValue} not under label with Max: {barNearestLimitationForAxis}, Min: {barFarestLimitationForAxis}");
            }
        }

        public void AssertAppliedColorViabBarLabelText(string barLabelText, string colorValue, string failMessage, int stackBarTrackerIndex = 0)
        {
            // Hex input is converted with HexToRGB before the fill comparison; any other form is
            // passed on unchanged.
            if (colorValue.Contains("#"))
            {
                colorValue = HexToRGB(colorValue);
            }

            // Like the label-text tracker lookup, this one honours the stack index among labels
            // with the same text.
            IWebElement barTracker = GetBarLabel(barLabelText, stackBarTrackerIndex).FindSibling("rect");
            AssertCssValue(barTracker, "fill", colorValue, failMessage);
        }
    }
}
