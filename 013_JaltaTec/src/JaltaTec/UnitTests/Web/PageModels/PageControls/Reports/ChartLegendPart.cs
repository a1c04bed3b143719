/*
 * Reads a chart legend under .dp-legend. It collects the legend's title elements, compares their
 * texts in order against expected values, and checks the colour swatch beside a given title.
 */
using System.Collections.Generic;
using System.Linq;
using JaltaTec.UnitTests.Web.Extenders;
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium;

namespace JaltaTec.UnitTests.Web.PageModels.PageControls.Reports
{
    class ChartLegendPart : BaseSilverPart
    {
        protected override string MainContainerSelector => ".dp-legend";
        public ChartLegendPart(BasePage page, string componentId)
            : base(page, componentId)
        {
        }
        #region Elements
        /// <summary>
        /// Each read searches the container again and returns a new array.
        /// </summary>
        IWebElement[] AllValues => MainContainer.FindElementsSafe(By.ClassName("dp-legend__title")).ToArray();
        IWebElement GetValue(string value)
        {
            // Uses an exact, case-sensitive text match and returns null when no title matches.
            return AllValues.FirstOrDefault(i => i.Text == value);
        }
        #endregion
        #region UI Actions
        public void AssertValues(string[] expectedValues, string failMessage)
        {
            WaitUntil(()=> AllValues.Length > 0);
            List<string> actuals = AllValues.Select(t => t.Text).ToList();
            // SequenceEqual requires the same order and count, so a legend showing A,B fails
            // against expected B,A, and so does A,B,C against A,B.
            bool result = actuals.SequenceEqual(expectedValues);
            FrameworkUnitTestAssertion.Assert(result, 
                $"Fail: {failMessage}, expected: { string.Join(",", expectedValues)}, but getting: { string.Join(",", actuals)}");
        }

        public void AssertValuesColor(string value, string color, string failMesssage)
        {
            // The swatch is the sibling of the matched title with class dp-legend__color, and its
            // background-color is compared with color.
            var colorElement = GetValue(value).FindSibling(".dp-legend__color");
            AssertCssValue(colorElement, "background-color", color, failMesssage);
        }
        #endregion
    }
}
