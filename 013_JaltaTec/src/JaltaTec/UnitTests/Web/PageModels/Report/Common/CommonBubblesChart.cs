/*
 * Locates and drives the circles of a bubble chart inside the container element given to the
 * constructor. A circle is found in one of two ways: by position, where its X and Y transform
 * values must each lie within 2 of those of a named axis label, or by the visible text element
 * that sits beside it. The click, hover, presence, colour and alignment checks all go through
 * these two lookups. Every property below queries the page again, so each call sees the chart as
 * it is rendered at that moment.
 */
using JaltaTec.UnitTests.Web.Extenders;
using JaltaTec.UnitTests.Web.PageModels.Report.Views;
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium;
using OpenQA.Selenium.Interactions;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
namespace JaltaTec.UnitTests.Web.PageModels.Report.Common
{
    public class CommonBubblesChart : BaseChartsView
    {
        /// <summary>
        /// Holds the same element passed to the base as parent, so every search in this class is
        /// limited to that chart.
        /// </summary>
        IWebElement bubblesChartContainer = null;
        public CommonBubblesChart(IWebElement parent, BasePage page) : base(parent, page)
        {
            bubblesChartContainer = parent;
        }


        /// <summary>
        /// Queried again on each access, so nothing is cached; a chart with no circles gives an
        /// empty array.
        /// </summary>
        private IWebElement[] AllBubbleTrackers
        {
            get
            {
                return bubblesChartContainer.FindElementsSafe(By.TagName("circle")).ToArray();
            }
        }

        public int TotalCountOfBubbleTrackers
        {
            get
            {
                return AllBubbleTrackers.Count();
            }
        }

        /// <summary>
        /// Returns the first circle, in page order, whose X and Y transform values both lie within
        /// 2 of the two labels' values, or null if none does. Example: labels at X 100 and Y 40; a
        /// circle at 101.5, 38 matches because the differences are 1.5 and -2; a circle at 102.5,
        /// 40 does not.
        /// </summary>
        private IWebElement GetBubbleTracker(string X_Axislabel, string Y_Axislabel)
        {
            // true is paired with the X label and false with the Y label, and the circles are read
            // the same way so the values can be compared.
            decimal X_AxisValue = GetTransformValue(GetAxisLabel(X_Axislabel), true);
            decimal Y_AxisValue = GetTransformValue(GetAxisLabel(Y_Axislabel), false);
            IWebElement bubbleTracker = null;
            foreach(var tracker in AllBubbleTrackers)
            {
                var circleX = GetTransformValue(tracker, true);
                var circleY = GetTransformValue(tracker, false);
                var xdiff = circleX - X_AxisValue;
                var ydiff = circleY - Y_AxisValue;
                // Both bounds are inclusive, so a difference of exactly 2 or -2 still counts as a
                // match.
                bool isInRange_X = xdiff <= 2M && xdiff >= -2M;
                bool isInRange_Y = ydiff <= 2M && ydiff >= -2M;
                if(isInRange_X && isInRange_Y)
                    return bubbleTracker = tracker;
            }
            return bubbleTracker;
        }
        public bool HasBubbleTrackerOnAxis(string X_AxisLabel, string Y_AxisLabel)
        {
            // The null-conditional makes a missing circle report false rather than throw.
            return GetBubbleTracker(X_AxisLabel, Y_AxisLabel)?.Displayed ?? false;
        }

        public void ClickOnBubbleTracker(string X_AxisLabel, string Y_AxisLabel)
        {
            // Assumes a circle exists at these labels; check with HasBubbleTrackerOnAxis first.
            GetBubbleTracker(X_AxisLabel, Y_AxisLabel).ActionClick();
        }
        public void ClickOnBubbleTracker(string X_AxisLabel, string Y_AxisLabel, Point byOffSet)
        {
            Actions action = new Actions(_driver);
            var tracker = GetBubbleTracker(X_AxisLabel, Y_AxisLabel);
            // The pointer first moves to the circle, then shifts by byOffSet pixels before
            // clicking, so the click can land away from the circle's reference point.
            action.MoveToElement(tracker).MoveByOffset(byOffSet.X,byOffSet.Y).Click().Build().Perform();
        }

        public void HoverOnBubbleTracker(string X_AxisLabel, string Y_AxisLabel)
        {
            GetBubbleTracker(X_AxisLabel, Y_AxisLabel).Hover();
        }
        private IWebElement[] AllBubbleTrackerTexts
        {
            get
            {
                // Only displayed text elements inside g elements that carry a data-testid
                // attribute are kept, so hidden labels do not affect order or matching.
                return bubblesChartContainer.FindElementsSafe(By.CssSelector("g[data-testid] text")).Where(i => i.Displayed).ToArray();
            }
        }

        /// <summary>
        /// The comparison depends on order: the expected array must list the texts in page order
        /// and have the same length. With no visible texts the actual list stays empty, so an empty
        /// expected array passes.
        /// </summary>
        public void AssertBubbleTrackerText(string[] expecetedBubbleTrackerTexts, string failMessage)
        {
            var actualBubbleTrackerTexts = new List<string>();
            if (AllBubbleTrackerTexts.Length > 0)
            {
                actualBubbleTrackerTexts = AllBubbleTrackerTexts.Select(t => t.Text).ToList();
            }
            bool result = actualBubbleTrackerTexts.SequenceEqual(expecetedBubbleTrackerTexts);
            FrameworkUnitTestAssertion.Assert(result, "Fail: " + failMessage + ", expected: " + string.Join(",", expecetedBubbleTrackerTexts) + ", but getting: " + string.Join(",", actualBubbleTrackerTexts));
        }

        public void AssertTextOfBubbleTracker(string X_AxisLabel, string Y_AxisLabel, string expectedText, string failMessage)
        {
           // Finds the circle with FindTrackerByAxisLabels, not the ±2 matching in
           // GetBubbleTracker, then reads the text of its sibling text element.
           var tracker = FindTrackerByAxisLabels(AllBubbleTrackers, X_AxisLabel, Y_AxisLabel);
           var actualText= tracker.FindSibling("text").Text;
           FrameworkUnitTestAssertion.Assert(actualText == expectedText, "Fail: " + failMessage + ", expected: '" + expectedText + "', but getting: " + actualText);
        }

        private IWebElement GetBubbleTrackerViaText(string bubbleTrackerText)
        {
            // Takes the first visible text that equals the given string exactly, case included,
            // then takes the circle beside it.
            var textElement = AllBubbleTrackerTexts.FirstOrDefault(i => i.Text == bubbleTrackerText);
            return textElement.FindSibling("circle");
        }

        public bool HasBubbleTrackerViaText(string bubbleTrackerText)
        {
            return GetBubbleTrackerViaText(bubbleTrackerText)?.Displayed ?? false;
        }

        public void ClickOnBubbleTrackerViaText(string bubbleTrackerText)
        {
            GetBubbleTrackerViaText(bubbleTrackerText).ActionClick();
        }
        public void ClickOnBubbleTrackerViaText(string bubbleTrackerText, bool isLeftEdge = true, bool isTopEdge = true)
        {
            Actions action = new Actions(_driver);
            var tracker = GetBubbleTrackerViaText(bubbleTrackerText);
            // Offsets are from MoveToElement's reference point, so true keeps the pointer at the
            // reference point and false moves it by the full width or height.
            action.MoveToElement(tracker,isLeftEdge ? 0 : tracker.Size.Width, isTopEdge ? 0 : tracker.Size.Height).Click().Build().Perform();
        }

        public void AssertAppliedColor(string bubbleTrackerText, string colorRGBAValue, string failMessage)
        {
            // colorRGBAValue is passed unchanged as the expected value of the fill property.
            AssertCssValue(GetBubbleTrackerViaText(bubbleTrackerText), "fill", colorRGBAValue, failMessage);
        }
        /// <summary>
        /// Checks horizontal alignment only. The circle is found by its text, and its X transform
        /// must lie within 2 of the label's, bounds included. Example: label at 200, circle at 198
        /// gives true; a circle at 197.9 gives false.
        /// </summary>
        public bool HasBubbleTrackerOnX_Axis(string X_AxisLabel, string bubbleTrackerText)
        {
            decimal X_AxisValue = GetTransformValue(GetAxisLabel(X_AxisLabel), true);
            decimal circleX = GetTransformValue(GetBubbleTrackerViaText(bubbleTrackerText), true);
            var xdiff = circleX - X_AxisValue;
            bool isInRange = xdiff <= 2M && xdiff >= -2M;
            return isInRange;
        }
    }
}
