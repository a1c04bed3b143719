using JaltaTec.UnitTests.Web.Extenders;
using OpenQA.Selenium;

namespace JaltaTec.UnitTests.Web.PageModels.Report.Common
{
    public class CommonDotsChart : CommonAreaChart
    {
        public CommonDotsChart(IWebElement parent, BasePage page) : base(parent, page)
        {
        }

        //One of the areas in this microchart is a group of dots, using the interseciton markers
        //Assert that the dot is the correct color
        public void AssertAppliedColor(string intersectionText, string colorRGBAValue, string failMessage)
        {
            // The dot is the circle inside the intersection marker matched by its label text.
            var intersectionMarker = GetIntersectionMarkerViaText(intersectionText).FindElementSafe(By.TagName("circle"));
            // The expected colour is checked on the circle's stroke, so a change to its fill alone
            // would not satisfy this assertion.
            AssertCssValue(intersectionMarker, "stroke", colorRGBAValue, failMessage, 2, true);
        }

    }
}
