/*
 * Page model for an area chart drawn as SVG. It finds intersection markers (circle elements)
 * either by position or through their text labels. For a position lookup, the transform values of
 * an X and a Y axis label are compared with each circle's transform values, within ±2 on both
 * axes. For a text lookup, it takes the g element returned by FindParent for a matching text
 * element. Every lookup searches again inside the container passed to the constructor, so no
 * element list is cached between calls.
 */
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium;
using OpenQA.Selenium.Interactions;
using System;
using System.Collections.Generic;
using System.Linq;
using static JaltaTec.UnitTests.Web.Extenders.WebElementExtender;
using static JaltaTec.UnitTests.WebTestsHelper;
using JaltaTec.UnitTests.Web.PageModels.Report.Views;

namespace JaltaTec.UnitTests.Web.PageModels.Report.Common
{
    public class CommonAreaChart : BaseChartsView
    {
        /// <summary>
        /// Holds the constructor's parent element; every marker, text and path query below is
        /// scoped to it.
        /// </summary>
        private IWebElement areasChartContainer = null;
        public CommonAreaChart(IWebElement parent, BasePage page) : base(parent, page)
        {
            areasChartContainer = parent;
        }
        /// <summary>
        /// Queried again on each access, so the array matches the current DOM, and its order is the
        /// document order of the circles.
        /// </summary>
        private IWebElement[] AllIntersectionMarkers
        {
            get => areasChartContainer.FindElementsSafe(By.TagName("circle")).ToArray();
        }

        public int TotalIntersectionMarkers
        {
            get => AllIntersectionMarkers.Count();
        }
        

        /// <summary>
        /// GetTransformValue is called with true for the X axis label and false for the Y axis
        /// label. The overload then returns the first circle within tolerance, or null if none is
        /// close enough.
        /// </summary>
        private IWebElement GetIntersectionMarker(string X_AxisLabel, string Y_AxisLabel) 
        {
            decimal x = GetTransformValue(GetAxisLabel(X_AxisLabel), true);
            decimal y = GetTransformValue(GetAxisLabel(Y_AxisLabel), false);
            return GetIntersectionMarker(AllIntersectionMarkers, x, y);
        }

        private IWebElement[] AllIntersectionMarkerTexts
        {
            // Text elements without a y attribute, or not displayed, are excluded from every
            // text-based lookup.
            get => areasChartContainer.FindElementsSafe(By.TagName("text")).Where(i => i.HasAttribute("y") && i.Displayed).ToArray();
        }

        public void AssertIntersectionMarkerTexts(string[] expecetedMarkerTexts, string failMessage)
        {
            bool result = false;
            List<string> actualMarkerTexts = new List<string>();
            // The wait runs even when no texts are displayed at entry, so late texts or an
            // expected empty list can still match.
            // The texts are re-read on every poll, so the message reports the last list seen
            // rather than the one from before the wait.
            WaitUntil(() => result = (actualMarkerTexts = AllIntersectionMarkerTexts.Select(t => t.Text).ToList()).SequenceEqual(expecetedMarkerTexts), TimeSpan.FromSeconds(5));
            FrameworkUnitTestAssertion.Assert(result, $"Fail: {failMessage}, expected: {string.Join(",", expecetedMarkerTexts)}, but getting: {string.Join(",", actualMarkerTexts)}");
        }

        /// <summary>
        /// With condiation set to false, this waits for all marker texts to disappear instead of
        /// appear. The returned flag is the last value the poll computed.
        /// </summary>
        public bool HasIntersectionLabels(bool condiation = true)
        {
            bool isCondiationMatched = false;
            WaitUntil(() => isCondiationMatched = AllIntersectionMarkerTexts.Count() > 0 == condiation, TimeSpan.FromSeconds(5));
            return isCondiationMatched;
        }

        public bool HasIntersectionMarkerOnAxis(string X_AxisLabel, string Y_AxisLabel)
        {
            bool result = false;
            // The marker is searched for again on every poll inside the staleness guard. No
            // timeout is passed, so WaitUntil's default applies.
            DoSafeFromStaling(() =>
            {
                WaitUntil(() =>
                {
                    IWebElement ele = GetIntersectionMarker(X_AxisLabel, Y_AxisLabel);
                    return result = ele != null && ele.Displayed;
                });
            });
            return result;
        }

        /// <summary>
        /// Both offsets must be within ±2 inclusive, and the first circle in document order that
        /// qualifies wins. For example, with an axis X of 100, a circle at 101.5 passes while one
        /// at 102.5 fails.
        /// </summary>
        private IWebElement GetIntersectionMarker(IWebElement[] AllIntersectionMarkers, decimal X_AxisLabel, decimal Y_AxisLabel) 
        {
            IWebElement result = null;
            foreach (IWebElement element in AllIntersectionMarkers)
            {
                decimal eleX = GetTransformValue(element, true);
                decimal eleY = GetTransformValue(element, false);

                decimal offX = eleX - X_AxisLabel;
                decimal offY = eleY - Y_AxisLabel;

                bool isXOk = (offX <= 2 && offX >= -2);
                bool isYOk = (offY <= 2 && offY >= -2);
                if (isXOk && isYOk)
                    return result = element;
            }
            return result;
        }

        public void AssertTextOfIntersectionMarker(string X_AxisLabel, string Y_AxisLabel, string markerText, string failMessage)
        {
            // A marker must exist at the given labels; the sibling text found next to it is
            // compared by exact string equality.
            IWebElement text = GetIntersectionMarker(X_AxisLabel, Y_AxisLabel).FindSibling("text");
            string actualMarkerText = text.Text;
            FrameworkUnitTestAssertion.Assert(actualMarkerText == markerText, $"Fail: {failMessage}, expected: '{markerText}', but getting: {actualMarkerText}");

        }

        public void ClickOnIntersectionMarker(string X_AxisLabel, string Y_AxisLabel)
        {
            GetIntersectionMarker(X_AxisLabel, Y_AxisLabel).ActionClick();
        }

        public void ClickOnIntersectionMarker(int index) 
        {
            // The index follows the document order of circles, and an index outside the array
            // throws IndexOutOfRangeException.
            AllIntersectionMarkers[index].ActionClick();
        }

        protected IWebElement GetIntersectionMarkerViaText(string markerText)
        {
            // Only the first displayed text with exactly this content is used.
            return AllIntersectionMarkerTexts.FirstOrDefault(i => i.Text == markerText).FindParent("g");
        }

        public bool HasIntersectionMarkerViaText(string markerText)
        {
            IWebElement ele = GetIntersectionMarkerViaText(markerText);
            return (ele != null) && ele.Displayed;
        }

        public void ClickOnIntersectionMarkerViaText(string markerText)
        {
            GetIntersectionMarkerViaText(markerText).ActionClick();
        }

        public void HoverOnIntersectionLabel(string labelText) 
        {
            GetIntersectionMarkerViaText(labelText).Hover();
        }

        public void ClickOnIntersectionMarkerViaText(string markerText, bool isLeftEdge = true, bool isTopEdge = true)
        {
            Actions builder = new Actions(this._driver);
            IWebElement ele = GetIntersectionMarkerViaText(markerText);
            // Offsets are from the element's reference point, so true keeps the pointer at the
            // reference point and false moves it by the full width or height.
            builder.MoveToElement(ele, isLeftEdge? 0 : ele.Size.Width, isTopEdge ? 0 : ele.Size.Height ).Click().Build().Perform();
        }

        public void AssertAppliedColorOnAreaChartByIndex(string colorRGBAValue, string failMessage, int areaChartIndex = 0)
        {
            // The index counts only paths that carry fill-opacity, in document order.
            IWebElement areaChartElement = areasChartContainer
                .FindElementsSafe(By.TagName("path"))
                .Where(x=> x.HasAttribute("fill-opacity")).ToArray()[areaChartIndex];// We get both line and area charts under path tag, so need to update for having specific opacity

            AssertCssValue(areaChartElement, "fill", colorRGBAValue, failMessage);
        }

        public void AssertIntersectionMarkerOnX_Axis(string X_AxisLabel, string intersectionMarkerText)
        {
            // Only the X position is checked here. For example, an axis at 250 and a marker at 247
            // give an offset of 3, which exceeds the ±2 tolerance and fails the assertion.
            decimal axis_X = GetTransformValue(GetAxisLabel(X_AxisLabel), true);
            decimal marker_X = GetTransformValue(GetIntersectionMarkerViaText(intersectionMarkerText), true);
            decimal offsetX = axis_X - marker_X;

            bool isXOk = offsetX <= 2 && offsetX >= -2;

            if (!isXOk)
                FrameworkUnitTestAssertion.AssertAlways($"Fail: '{intersectionMarkerText}' intersection marker is not displayed on '{X_AxisLabel}' X_Axis on areas chart with multiple series.");
        }
    }
}
