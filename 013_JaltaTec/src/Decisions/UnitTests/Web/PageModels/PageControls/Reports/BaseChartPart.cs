/*
 * Drives a report chart component in UI tests: the chart container is hovered before clicking its
 * configuration or filter control, and each click returns a new layer object built on the shared
 * driver. The back button is found inside the main container, with a wait argument of 10, to check
 * its text, check its visibility or click it.
 */
using System;
using JaltaTec.UnitTests.Web;
using JaltaTec.UnitTests.Web.Extenders;
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium;
using SeleniumExtras.PageObjects;

namespace Decisions.UnitTests.Web.PageModels.PageControls.Reports
{
    public class BaseChartPart : JaltaTec.UnitTests.Web.PageModels.BaseSilverPart
    {
        public BaseChartPart(BasePage page, string componentId) : base(page, componentId)
        {

        }
        
        public ChartConfigurationLayer OpenChartConfiguration()
        {
            MainContainer.FindElementSafeWithWait(By.ClassName("dpc-chart-container"), 10).Hover();
            MainContainer.FindElementSafeWithWait(By.ClassName("dpc-chart-control-buttons__config-button"), 10).Click();
            return new ChartConfigurationLayer(_driver);
        }

        public ChartFilterLayer OpenChartFilter()
        {
            MainContainer.FindElementSafeWithWait(By.ClassName("dpc-chart-container"), 10).Hover();
            MainContainer.FindElementSafeWithWait(By.ClassName("dpc-chart-control-buttons__filter-button"), 10).Click();
            return new ChartFilterLayer(_driver);
        }

        /// <summary>
        /// Each access runs the search again, so GoBackButtonDisplayed performs two lookups.
        /// </summary>
        private IWebElement BackButton =>MainContainer.FindElementSafeWithWait(By.ClassName("dpc-chart-control-buttons__go-back-button"), 10);

        public void AssertGoneToPath(string pathName)
        {
            string actual = BackButton.Text;
            // The button text must match pathName exactly, because string Equals here is ordinal
            // and case-sensitive.
            FrameworkUnitTestAssertion.Assert(actual.Equals(pathName), $"Fail: Go to path is not matching, Expected: {pathName}, Actual: {actual}");
        }

        public bool GoBackButtonDisplayed => BackButton != null && BackButton.Displayed;

        public void GoBack()
        {
            BackButton.Click();
        }
    }
}
