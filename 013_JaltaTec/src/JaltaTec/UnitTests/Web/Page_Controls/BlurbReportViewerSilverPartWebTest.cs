/*
 * Drives a browser through a report viewer part on a portal home page. It switches the part to
 * blurb view, records how many text cells it shows, searches for one account and expects a single
 * match, and resets through the configuration menu, expecting the first count back. It then checks
 * the visibility, disabled overlay and height of this and other components. All steps run inside
 * the WebTestRunner.RunTest callback, and one 60-second WebDriverWait is shared with the private
 * helpers that find elements. Cell counts come from jQuery scripts run in the page.
 */
using JaltaTec.UnitTests.Web.Extenders;
using JaltaTec.UnitTests.Web.PageModels;
using JaltaTec.UnitTests.Web.PageModels.Report;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;
using OpenQA.Selenium.Support.UI;
using System;

namespace JaltaTec.UnitTests.Web.Page_Controls
{
    [FrameworkUnitTestCategory("Page Controls", "Page Reports")]
    [TestFixture]
    public class BlurbReportViewerSilverPartWebTest : BaseUnitTest
    {
        [Test]
        public void BlurbReportViewerWebTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                // This wait is passed to every helper, so each element lookup below may take up to
                // 60 seconds before it fails.
                var waitableDriver = new WebDriverWait(driver, TimeSpan.FromSeconds(60));
                var homepage = new HomePage(driver, "3626b103-103c-11e6-bfbf-902b34b80ee3", "BlurbReportViewer");
                homepage.WaitForPortalSpinner();

                var reportViewer = homepage.GetComponentByID<ReportViewerPart>("8545a53c-e2b9-4733-8c2a-becb16b39a3f");
                // Changing the view mode reloads the part, so the spinner wait after it must come
                // before any blurb element is queried.
                reportViewer.ReportViewer.ReportViewMode = ReportViewMode.Blurb;

                homepage.WaitUntilSpinnerGone();

                // Asserting the blurb container exists first keeps a missing view from showing up
                // as a zero cell count.
                this.CheckBlurbReportViewer(waitableDriver, "[data-component-id='8545a53c-e2b9-4733-8c2a-becb16b39a3f'] .ReportViewerPart .blurbview", "Unable to load report data on blurb view.");

                var actionButtons = driver.ExecuteScript("return $(\"[data-component-id='8545a53c-e2b9-4733-8c2a-becb16b39a3f'] .ReportViewerPart .blurbview td.textReportItem\").length");
                // This count is the baseline for the reset check; for example, 12 cells here means
                // exactly 12 must be counted after Reset.
                var currentRowCount = Convert.ToInt32(actionButtons);

                reportViewer.ReportViewer.ReportHeader.SearchAndSubmit("GUEST ACCOUNT");
                this.CheckDataOnReportAfterSearch(waitableDriver, driver);

                // The configuration icon must be clicked before Reset can be used.
                reportViewer.ReportViewer.ReportHeader.ClickOnConfigurationIcon();
                reportViewer.ReportViewer.ReportHeader.Reset();
                homepage.WaitUntilSpinnerGone();

                var dataAfterResetAction = driver.ExecuteScript("return $(\"[data-component-id='8545a53c-e2b9-4733-8c2a-becb16b39a3f'] .ReportViewerPart .blurbview td.textReportItem\").length");
                var rowCountAfterReset = Convert.ToInt32(dataAfterResetAction);

                FrameworkUnitTestAssertion.Assert(rowCountAfterReset.Equals(currentRowCount), $"Fail : Row count does not matched on blurb report viewer after clicking on Reset action. Expected count is '{currentRowCount}' and actual is '{rowCountAfterReset}'.");

                // A different component is expected to be in the page but hidden, with a computed
                // visibility of exactly "collapse".
                var isVisible = this.CheckBlurbReportViewer(waitableDriver, "[data-component-id='053dac1b-e35b-41f2-ba44-b432f04060c3']", "Blurb Report Viewer not found on the page.").GetCssValue("visibility");

                FrameworkUnitTestAssertion.Assert(isVisible == "collapse", $"Fail : Blurb Report Viewer is expected to invisible, Expected visibiltiy : 'collapse' but getting :'{isVisible}'");

                // A .ControlOverlay element inside this component is taken as the sign that it is
                // disabled, so only its presence is asserted.
                this.CheckBlurbReportViewer(waitableDriver, "[data-component-id='98f31d68-6c60-4604-a317-ddd4b46d89bd'] .ControlOverlay", "Blurb Report Viewer ie expected to have disable behavior but it is enabled.");

                var height = this.CheckBlurbReportViewer(waitableDriver, "[data-component-id='8545a53c-e2b9-4733-8c2a-becb16b39a3f']", "Blurb Report Viewer not loaded on the page").GetCssValue("height");
                // GetCssValue returns the computed height string, so the match is an exact text
                // comparison with "400px".
                FrameworkUnitTestAssertion.Assert(height == "400px", $"Fail : Blurb Report Viewer height does not match. Expected : '400px' but Getting : {height}.");
            });
        }

        /// <summary>
        /// Clicks the search icon, then types "Guest" into the search box that appears, without
        /// submitting it.
        /// </summary>
        private void PassTheValueOnSearchBox(WebDriverWait waitableDriver)
        {
            var element = waitableDriver.GetElementByCssSelector("#8545a53c-e2b9-4733-8c2a-becb16b39a3f .ReportViewerPart .rvspHeaderActionButtons a.gridsearch");
            FrameworkUnitTestAssertion.AssertNotNull(element, $"Fail : Unable to find Search Icon On blurb report viewer.");

            element.Click();
            var searchBox = waitableDriver.GetElementByCssSelector(".report-search-box-container input");
            FrameworkUnitTestAssertion.AssertNotNull(searchBox, $"Fail : 'Searchbox not found for entering text after clicking on serach icon'.");

            searchBox.SendKeys("Guest");
        }

        /// <summary>
        /// Waits on the loading indicator, then pauses 500 ms more before counting cells, and
        /// asserts that the search left exactly one text cell and a span containing "GUEST
        /// ACCOUNT".
        /// </summary>
        private void CheckDataOnReportAfterSearch(WebDriverWait waitableDriver, RemoteWebDriver driver)
        {
            WebElementHelper.CheckVisibility(waitableDriver, "div.loading");
            System.Threading.Thread.Sleep(500);

            var actionButtons = driver.ExecuteScript("return $(\"[data-component-id=8545a53c-e2b9-4733-8c2a-becb16b39a3f] .ReportViewerPart .blurbview td.textReportItem\").length");
            var totalRow = Convert.ToInt32(actionButtons);

            FrameworkUnitTestAssertion.Assert(totalRow.Equals(1), $"Fail : Row count does not matched on blurb report viewer after searching text 'Guest'. Expected count is '1' and actual is '{totalRow}'.");

            var guestAccount = waitableDriver.GetElementByCssSelector("[data-component-id=8545a53c-e2b9-4733-8c2a-becb16b39a3f] .ReportViewerPart .blurbview .blurb-data-container span:contains('GUEST ACCOUNT')");
            FrameworkUnitTestAssertion.AssertNotNull(guestAccount, $"Fail : 'Guest Account' not displayed after searching on blurb report viewer");
        }

        /// <summary>
        /// Looks up any selector, not just a button, through the shared wait, asserts it was found
        /// with the caller's message, and returns the element so callers can read its CSS values.
        /// </summary>
        private IWebElement CheckBlurbReportViewer(WebDriverWait waitableDriver, string buttonId, string assertionMessage)
        {
            var blurbView = waitableDriver.GetElementByCssSelector(buttonId ?? "");
            FrameworkUnitTestAssertion.AssertNotNull(blurbView, $"Fail : {assertionMessage}");

            return blurbView;
        }
    }
}
