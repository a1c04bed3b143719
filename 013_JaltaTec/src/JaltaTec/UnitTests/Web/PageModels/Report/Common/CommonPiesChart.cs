namespace JaltaTec.UnitTests.Web.PageModels.Report.Common
{
    using JaltaTec.UnitTests.Web.Extenders;
    using JaltaTec.UnitTests.Web.PageModels.Report.Views;
    using TorveNor.Utilities.FrameworkUnitTests;
    using OpenQA.Selenium;
    using OpenQA.Selenium.Interactions;
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Linq;

    public class CommonPiesChart : BaseChartsView
    {
        private IWebElement piesChartContainer = null;
        public CommonPiesChart(IWebElement parent, BasePage page) : base(parent, page)
        {
            piesChartContainer = parent;
        }

        #region Pie Labels Common Functions

        /// <summary>
        /// This is queried again on every access, so each use sees the current DOM. Hidden text
        /// nodes are excluded, which means the count and order follow only the labels that are
        /// visible.
        /// </summary>
        IWebElement[] AllPieLabels => piesChartContainer.FindElementsSafe(By.TagName("text")).Where(i => i.Displayed).ToArray();

        /// <summary>
        /// Get Total Pie labels count on the chart
        /// </summary>
        public int TotalPieLabelsCount => AllPieLabels.Count();

        /// <summary>
        /// Assert the Expecetd Pie Label Collection with the Actaul Data
        /// </summary>
        /// <param name="expecetedPieLabelTexts"></param>
        /// <param name="failMessage"></param>
        public void AssertPieLabels(string[] expecetedPieLabelTexts, string failMessage)
        {
            // Safe-guard if the page goes for "stale" state
            DoSafeFromStaling(() =>
            {
                var actualLabels = new List<String>();
                // Each access to AllPieLabels runs a fresh lookup, so the check and the Select can
                // see different element sets if the chart redraws between them.
                if (AllPieLabels.Length != 0)
                {
                    actualLabels = AllPieLabels.Select(t => t.Text).ToList();
                }
                // SequenceEqual is order-sensitive, so the expected labels must be listed in DOM
                // order.
                var result = actualLabels.SequenceEqual(expecetedPieLabelTexts);
                FrameworkUnitTestAssertion.Assert(result, $"Fail: {failMessage}, expected: {string.Join(",", expecetedPieLabelTexts)}, but getting: {string.Join(",", actualLabels)}");
            });
        }

        /// <summary>
        /// Get the Pie Label element base on the Label Text, label should be displayed on the UI
        /// </summary>
        /// <param name="labelText"></param>
        /// <returns></returns>
        IWebElement GetPieLabel(string labelText)
        {
            return AllPieLabels.FirstOrDefault(i => i.Text == labelText);
        }

        /// <summary>
        /// Checks if the provided Pie Label available on the Echart and Displayed
        /// </summary>
        /// <param name="labelText"></param>
        /// <param name="timeout"></param>
        /// <returns></returns>
        public bool HasPieLabel(string labelText, int timeout = 10)
        {
            bool result = false;
            // Safe-guard if the page goes for "stale" state
            DoSafeFromStaling(() => WaitUntil(() =>
            {
                var label = GetPieLabel(labelText);
                // The assignment inside the lambda keeps the last polled state, so the method
                // returns false if the wait times out instead of throwing.
                return result =  (label != null && label.Displayed);
            }, TimeSpan.FromSeconds(timeout)));

            return result;
        }

        #endregion

        #region Pie Values Common Functions

        IWebElement[] AllPieTrackers => piesChartContainer.FindElementsSafe(By.TagName("path")).ToArray();
        /// <summary>
        /// Value texts are told apart from other text nodes only by text-anchor="middle". Unlike
        /// the labels, they are not filtered by visibility.
        /// </summary>
        IWebElement[] AllPieValues => piesChartContainer.FindElementsSafe(By.TagName("text")).Where(x => x.GetAttribute("text-anchor") == "middle").ToArray();
      
        public void AssertPieValues(string[] pieValues, string failMessage=null)
        {
            var actualPieValues = new List<String>();
            if (AllPieValues.Length != 0)
            {
                actualPieValues = AllPieValues.Select(t => t.Text).ToList();
            }
            var result = actualPieValues.SequenceEqual(pieValues);
            FrameworkUnitTestAssertion.Assert(result, $"{failMessage??"Fail: Pie values not matching"}, Expected: {string.Join(",", pieValues)}, Actaul: {string.Join(",", actualPieValues)}");
        }

        /// <summary>
        /// Checks if the provided Pie has Values on the Pie Chart
        /// </summary>
        public bool HasPieValues => AllPieValues.Count() > 0;

        /// <summary>
        /// Total No of Pie Trackers Available on the Chart
        /// </summary>
        public int TotalCountOfPieTrackers => AllPieTrackers.Count();

        /// <summary>
        /// Return a Pie Tracker element based on the provided Index of 
        /// </summary>
        /// <param name="indexValue"></param>
        /// <returns></returns>
        public IWebElement GetPieTrackerByIndex(int indexValue)
        {
            // An index at or beyond the number of path elements throws IndexOutOfRangeException
            // rather than returning null.
            return AllPieTrackers[indexValue];
        }

        public bool HasPieTrackerByIndex(int indexValue, int timeout = 5)
        {
            bool result = false;
            WaitUntil(() =>
            {
                var label = GetPieTrackerByIndex(indexValue);
                return result =  (label != null && label.Displayed);
            }, TimeSpan.FromSeconds(timeout));
            return result;
        }

        /// <summary>
        /// Get the Pie Tracker element based on the Pie value label
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        IWebElement GetPieTrackerByText(string text)
        {
            // The match is exact and case-sensitive. The element returned is the value's text
            // node, not the path, so clicks and hovers land on the text position.
            return AllPieValues.FirstOrDefault(x => x.Text.Equals(text));
        }

        /// <summary>
        /// Click on particular Pie Tracker based on the index value
        /// </summary>
        /// <param name="indexValue"></param>
        public void ClickOnPieTrackerByIndex(int indexValue)
        {
            GetPieTrackerByIndex(indexValue).Click();
        }

        /// <summary>
        /// Click on particular Pie Tracker based on the provided pie value label element text
        /// </summary>
        /// <param name="text"></param>
        public void ClickOnPieTrackerByText(string text)
        {
            Actions actions = new Actions(_driver);
            actions.MoveToElement(GetPieTrackerByText(text)).Click().Build().Perform();
        }

        /// <summary>
        /// The point is an offset passed to MoveToElement, which lets a click land inside a slice
        /// away from its reference point.
        /// </summary>
        public void ClickOnPieTrackerByIndex(int indexValue, Point point)
        {
            Actions actions = new Actions(_driver);
            actions.MoveToElement(GetPieTrackerByIndex(indexValue), point.X, point.Y).Click().Build().Perform();
        }

        public void HoverOnPieTrackerByIndex(int indexValue)
        {
            GetPieTrackerByIndex(indexValue).Hover();
        }

        public void HoverOnPieTrackerByLable(string label)
        {
            GetPieTrackerByText(label).Hover();
        }

        /// <summary>
        /// Assert the Style for the tooltip appeared on hovering the Pie Tracker 
        /// </summary>
        /// <param name="style">The Style for which applied colro needs to be checked</param>
        /// <param name="value">rgb or hex expected color value</param>
        /// <param name="failMessage"></param>
        public void AssertPieTrackerStyle(int pieTrackerIndex, string style, string value, string failMessage)
        {
            AssertCssValue(GetPieTrackerByIndex(pieTrackerIndex), style, value, failMessage);
        }

        public void AssertAppliedColorByIndex(int index, string colorValue, string failMessage)
        {
            // A hex value is converted to rgb so that it can be compared with the browser's
            // reported fill value. Values without "#" are passed through unchanged.
            if (colorValue.Contains("#"))
            {
                colorValue = WebTestsHelper.HexToRGB(colorValue, false);
            }
            AssertCssValue(GetPieTrackerByIndex(index), "fill", colorValue, failMessage);
        }

        #endregion
      
        #region Legend Common Functions

        /// <summary>
        /// Return the Element if the Legend Container Displayed
        /// </summary>
        public IWebElement LegendContainer => piesChartContainer.FindElementsSafe(By.TagName("rect")).FirstOrDefault(i => i.FindSibling("text") != null);

        /// <summary>
        /// Check if the Legend displayed on the Pies Chart
        /// </summary>
        /// <param name="timeout">default timeunit is seconds</param>
        public bool IsLegendDisplayed(int timeout = 10)
        {
            bool result = false;
            WaitUntil(() =>
            {
                // This polls until a legend rect appears or the timeout expires, and returns the
                // last result seen.
                return result = (LegendContainer != null);
            }, TimeSpan.FromSeconds(timeout));

            return result;
        }

        /// <summary>
        /// Match if the Legend position is as Set/Expected
        /// </summary>
        /// <param name="position"></param>
        public bool MatchLegendPosition(LegendPosition position)
        {
            // These locals are assigned by the local functions below, which capture them; their
            // return values are ignored, so the comparisons depend on that assignment happening
            // inside DoSafeFromStaling.
            int pieTrackerOffset = 0;
            int legendOffset = 0;

            bool result = false;
            switch (position)
            {
                // Screen Y grows downward, so a legend to the south has a larger Y than the first
                // pie slice. For example, a slice at Y=120 and a legend at Y=400 matches South.
                case LegendPosition.South:
                    GetPieLocation(Axis.Y);
                    GetLegendOffLocation(Axis.Y);
                    result = (pieTrackerOffset < legendOffset);
                    break;
                // North is the reverse of South: the legend's Y must be smaller than the first
                // slice's Y.
                case LegendPosition.North:
                    GetPieLocation(Axis.Y);
                    GetLegendOffLocation(Axis.Y);
                    result = (pieTrackerOffset > legendOffset);
                    break;
                // East and West compare X offsets in the same way: a larger legend X means it sits
                // to the right of the pie.
                case LegendPosition.East:
                    GetPieLocation(Axis.X);
                    GetLegendOffLocation(Axis.X);
                    result = (pieTrackerOffset < legendOffset);
                    break;
                case LegendPosition.West:
                    GetPieLocation(Axis.X);
                    GetLegendOffLocation(Axis.X);
                    result = (pieTrackerOffset > legendOffset);
                    break;
                // This waits for the full default timeout of IsLegendDisplayed (10 seconds) and
                // passes only if no legend appears in that time.
                case LegendPosition.Off:
                    result = !IsLegendDisplayed();
                    break;
            }
            // Any position not listed in the switch leaves the result false.
            return result;

            /// <summary>
            /// Locate the offset value of Pie chart based on axis (X or Y)
            /// </summary>
            /// <param name="axis"></param>
            int GetPieLocation(Axis axis)
            {
                // Both offsets come from the top-left Location of the first path element and of
                // the legend rect, not from their centres.
                DoSafeFromStaling(() =>
                {
                    if (axis == Axis.Y)
                        pieTrackerOffset = GetPieTrackerByIndex(0).Location.Y;
                    else
                        pieTrackerOffset = GetPieTrackerByIndex(0).Location.X;
                });
                return pieTrackerOffset;
            }

            /// <summary>
            /// Locate the offset value of Legend container based on axis (X or Y)
            /// </summary>
            /// <param name="axis"></param>
            int GetLegendOffLocation(Axis axis)
            {
                DoSafeFromStaling(() =>
                {
                    if (axis == Axis.Y)
                        legendOffset = LegendContainer.Location.Y;
                    else
                        legendOffset = LegendContainer.Location.X;
                });
                return legendOffset;
            }
        }

        /// <summary>
        /// All the Legend text containers
        /// </summary>
        IWebElement[] AllLegendText => piesChartContainer.FindElementsSafe(By.TagName("text")).Where(i => i.FindSibling("rect") != null).ToArray();

        /// <summary>
        /// Total legend text available on the Pies Chart
        /// </summary>
        public int TotalLegendText => AllLegendText.Count();

        /// <summary>
        /// Assert the Expecetd Pie Label Collection with the Actaul Data
        /// </summary>
        /// <param name="expecetedLegendTextsTexts"></param>
        /// <param name="failMessage"></param>
        public void AssertLegendText(string[] expecetedLegendTextsTexts, string failMessage)
        {
            var actualLabels = new List<String>();
            if (AllPieLabels.Length != 0)
            {
                actualLabels = AllLegendText.Select(t => t.Text).ToList();
            }
            // The comparison is order-sensitive and follows legend DOM order.
            var result = actualLabels.SequenceEqual(expecetedLegendTextsTexts);
            FrameworkUnitTestAssertion.Assert(result, $"Fail: {failMessage}, expected: {string.Join(",", expecetedLegendTextsTexts)}, but getting: {string.Join(",", actualLabels)}");
        }

        #endregion

    }
}
