/*
 * Browser tests that check whether charts and report viewers on two portal pages refresh by
 * themselves after a new account is added. Each test logs in as an admin, opens its page, and
 * records a baseline: the counter text, the gauge number, or a count of matching elements taken
 * with jQuery length. It then creates an account and polls in 10-second waits until each component
 * shows a change. The baselines must be read before the account exists. The account is deleted in
 * a finally block whether or not the asserts pass. The count helpers share one rule: a refresh
 * means the number of matches grows.
 */
using System;
using OpenQA.Selenium;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests.Web.PageModels;
using JaltaTec.UnitTests.Web.Extenders;
using OpenQA.Selenium.Remote;
using NUnit.Framework;
using OpenQA.Selenium.Support.UI;
using System.Text.RegularExpressions;
using OpenQA.Selenium.Interactions;
using JaltaTec.UnitTests;
using TorveNor.ServiceLayer.Utilities;

namespace JaltaTec.UnitTests.Web.RVSP
{
    [FrameworkUnitTestCategory("Page Controls", "Report Viewer")]
    [TestFixture]
    public class AutoRefreshWebTestOnChartsAndReportViewer : BaseUnitTest
    {
        /// <summary>
        /// Test auto refresh functionality on counter, counters and gauge charts.
        /// </summary>
        [Test]
        public void CheckAutoRefreshOnCounterCountersAndGaugeChart()
        {
            // Runs the body as the user named by the last two arguments; the driver passed in is
            // that user's browser session.
            WebTestRunner.LoginUserAndRunTest(delegate (RemoteWebDriver driver)
            {
                // The 60-second wait covers page load and baseline lookups. The refresh checks
                // below use their own 10-second waits, so each component must update within that
                // shorter window.
                WebDriverWait waitableDriver = new WebDriverWait(driver, TimeSpan.FromSeconds(60));
                this.NavigateToFolderAndClickOnThePage(waitableDriver, driver, "CounterCountersAndGaugeChartPart");
                IWebElement counterChart = waitableDriver.GetElementByCssSelector("[data-component-id=87b5f901-d410-4c69-b0bb-4db0fc419423] .counterValue:visible");
                FrameworkUnitTestAssertion.AssertNotNull(counterChart, "Fail : Unbale to find counter chart on page.");
                string counterValueBefore = null;
                // The text is copied through the captured variable inside the helper callback, so
                // counterValueBefore holds the baseline string that later polls compare against.
                WebTestsHelper.DoSafeFromStaling(waitableDriver, () => {
                    counterValueBefore = counterChart.Text;
                });

                // Baseline number of visible counter holders in the Counters chart; refresh is
                // later judged by this count growing.
                int countBeforeAdding = this.CheckTheCountOfElementBeforeAddingAccount(waitableDriver, driver, "[data-component-id=a2548446-14f1-4e61-a58b-ac01db973514] .counters-chart-counter-holder:visible", "Unable to find Counters chart element on the page.");
                IWebElement gaugeChart = waitableDriver.GetElementByCssSelector("[data-component-id=fd0d9ba0-1e6d-4a9e-9f53-fe31f3fba6cf] .ChartContainer .gaugeValue:visible");
                FrameworkUnitTestAssertion.AssertNotNull(gaugeChart, "Fail : Unbale to find gauge chart on page.");
                string textValue = gaugeChart.Text;
                // The gauge text is reduced to its digits, e.g. "1,250" becomes 1250, so the later
                // check compares numbers rather than strings.
                int valueOfGaugeBefore = this.GetIntValue(textValue);
                // The account is created only after every baseline is captured, so the change it
                // causes shows up as a difference from those baselines.
                Account account = WebElementHelper.CreateNewAccount();
                try
                {
                    WebDriverWait waitableDirverWithTenSecond = new WebDriverWait(driver, TimeSpan.FromSeconds(10));
                    string textAfterAddingValue = string.Empty;
                    // The lambda returns default to keep polling and returns a non-null marker
                    // string once the counter text differs from the baseline. Any different text
                    // counts, not only a larger value.
                    var isAutorefreshCompleted = waitableDirverWithTenSecond.UntilWithoutTimeout(d =>
                    {
                        var jsDriver = d as IJavaScriptExecutor;
                        if (jsDriver == null) return default;
                        // The element is found again by selector through jQuery on each poll, so
                        // the text comes from what the page currently renders rather than from the
                        // element found before the refresh.
                        textAfterAddingValue = Convert.ToString(jsDriver.ExecuteScript(string.Format("return $(\"[data-component-id=87b5f901-d410-4c69-b0bb-4db0fc419423] .counterValue:visible\").text()")));
                        if (textAfterAddingValue.Equals(counterValueBefore))
                        {
                            return default;
                        }
                        return "Chart get AutoRefresh";
                    });
                    // A null result means the 10 seconds ran out without a change, and the test
                    // fails with both values in the message.
                    FrameworkUnitTestAssertion.AssertNotNull(isAutorefreshCompleted, string.Format("Fail : Counter chart value does not get Auto Refresh.Expected value should be greater. Value before adding account : {0} but value after adding account : {1}", counterValueBefore, textAfterAddingValue));

                    // Starts its own 10-second window after the counter check has finished, so the
                    // components are checked one after another, not in parallel.
                    this.WaitForViewToGetAutoRefreshAndCheckCountOfElement(waitableDriver, driver, "[data-component-id=a2548446-14f1-4e61-a58b-ac01db973514] .counters-chart-counter-holder:visible", countBeforeAdding, "Counters Chart does not get auto refresh after adding new account");

                    string textValueAfterAdding = string.Empty;
                    var isAutoRefreshCompletedGauge = waitableDirverWithTenSecond.UntilWithoutTimeout(d =>
                    {
                        var jsDriver = d as IJavaScriptExecutor;
                        if (jsDriver == null) return default;
                        // The polled text goes through the same digit stripping as the baseline,
                        // so separators or other formatting do not affect the comparison.
                        textValueAfterAdding = Convert.ToString(jsDriver.ExecuteScript(string.Format("return $(\"[data-component-id=fd0d9ba0-1e6d-4a9e-9f53-fe31f3fba6cf] .ChartContainer .gaugeValue:visible\").text()")));
                        var valueAfterGaugeAdd = GetIntValue(textValueAfterAdding);
                        // A gauge value equal to the baseline keeps this wait polling, so only a
                        // larger value counts as a refresh.
                        if (valueAfterGaugeAdd <= valueOfGaugeBefore)
                        {
                            return default;
                        }
                        return "Chart get AutoRefresh";
                    });
                    FrameworkUnitTestAssertion.AssertNotNull(isAutoRefreshCompletedGauge, string.Format("Fail : Counter chart value does not get Auto Refresh.Expected value should be greater. Value before adding account : {0} but value after adding account : {1}", textValue, textValueAfterAdding));
                }
                finally
                {
                    // Runs even when an assertion above throws, so the created account does not
                    // stay in the data for later tests.
                    new ORM<Account>().Delete(account, true);
                }

            }, null, true, null, "admin@testorg.example", "admin");

        }

        /// <summary>
        /// Test auto refresh functionality on stand alone matrix, rich text and text output report viewers.
        /// </summary>
        [Test]
        public void CheckAutoRefreshOnMatrixTextOutputAndRichTextReportViewer()
        {
            WebTestRunner.LoginUserAndRunTest(delegate (RemoteWebDriver driver)
            {
                WebDriverWait waitableDriver = new WebDriverWait(driver, TimeSpan.FromSeconds(60));
                this.NavigateToFolderAndClickOnThePage(waitableDriver, driver, "TestAutoRefreshOnStandAloneReportViewer");
                // Each of the three parts must be on the page exactly once before its rows are
                // counted. A missing or duplicated part keeps the 60-second wait polling until it
                // gives up.
                this.CheckForPresence(waitableDriver, "[data-component-id=efc792fa-9529-47a3-8dcc-83309bdd0beb] .MatrixPartViewContainer:visible", 1, "Page not loaded with stand alone Matrix Part");
                this.CheckForPresence(waitableDriver, "[data-component-id=0a9b7de5-1965-475c-8339-60f867ad3cec] .ReportViewerPart .blurbview:visible", 1, "Page not loaded with stand alone Rich Text Report Viewer Part");
                this.CheckForPresence(waitableDriver, "[data-component-id=e87ed65b-74d6-4eea-ad41-da0c289deeb6] .ReportViewerPart .textview:visible", 1, "Page not loaded with stand alone Text Output Report Viewer Part");

                //checking count of report view on UI.
                int countForMatrix = this.CheckTheCountOfElementBeforeAddingAccount(waitableDriver, driver, "[data-component-id=efc792fa-9529-47a3-8dcc-83309bdd0beb] .MatrixPartViewContainer .MatrixRowCell", "Unable to find report data row on Matrix Part");
                // Counted the same way as the matrix: jQuery length over every matching row, not
                // only the single element the lookup returns.
                int countForRichRV = this.CheckTheCountOfElementBeforeAddingAccount(waitableDriver, driver, "[data-component-id=0a9b7de5-1965-475c-8339-60f867ad3cec] .ReportViewerPart .blurbview .blurbContentRow", "Unable to find report data row on Rich Text Report Viewer part");
                int countForTextOut = this.CheckTheCountOfElementBeforeAddingAccount(waitableDriver, driver, "[data-component-id=e87ed65b-74d6-4eea-ad41-da0c289deeb6] .ReportViewerPart .textview .TextOutputTextData", "Unable to find report data row on Text Output Report Viewer part");

                // After this point each view has to show more matching rows than its baseline,
                // whatever the size of the increase.
                Account account = WebElementHelper.CreateNewAccount();
                try
                {
                    // The three waits run in order, each with a fresh 10-second window, so a later
                    // view has extra time to refresh while the earlier ones are polled.
                    this.WaitForViewToGetAutoRefreshAndCheckCountOfElement(waitableDriver, driver, "[data-component-id=efc792fa-9529-47a3-8dcc-83309bdd0beb] .MatrixPartViewContainer .MatrixRowCell", countForMatrix, "Matrix Part does not get auto refresh after adding new account");
                    this.WaitForViewToGetAutoRefreshAndCheckCountOfElement(waitableDriver, driver, "[data-component-id=0a9b7de5-1965-475c-8339-60f867ad3cec] .ReportViewerPart .blurbview .blurbContentRow", countForRichRV, "Rich Text Report Viewer Part does not get auto refresh after adding new account");
                    this.WaitForViewToGetAutoRefreshAndCheckCountOfElement(waitableDriver, driver, "[data-component-id=e87ed65b-74d6-4eea-ad41-da0c289deeb6] .ReportViewerPart .textview .TextOutputTextData", countForTextOut, "Text Output Report Viewer Part does not get auto refresh after adding new account");
                }
                finally
                {
                    // Runs even when a wait assertion fails, so the account is removed in every
                    // case.
                    new ORM<Account>().Delete(account, true);
                }

            }, null, true, null, "admin@testorg.example", "admin");

        }

        private void NavigateToFolderAndClickOnThePage(WebDriverWait waitableDriver, RemoteWebDriver driver, string pageName)
        {
            // Opens the named page inside a fixed folder id and blocks until the portal spinner
            // finishes.
            HomePage home = new HomePage(driver, "3626b103-103c-11e6-bfbf-902b34b80ee3", pageName);
            home.WaitForPortalSpinner();
        }

        /// <summary>
        /// This method gives you the count of how much elements are there for given selector.
        /// </summary>
        private int CheckTheCountOfElementBeforeAddingAccount(WebDriverWait waitableDriver, RemoteWebDriver driver, string chartElementSelector, string assertionText)
        {
            // The lookup goes through the waiting driver and must be non-null before counting, so
            // the count is taken only once at least one match exists.
            IWebElement element = waitableDriver.GetElementByCssSelector(chartElementSelector);
            FrameworkUnitTestAssertion.AssertNotNull(element, "Fail : " + assertionText);
            // The selector is placed inside a double-quoted jQuery string, so it must not contain
            // double quotes itself. The length covers every match on the page.
            object objCount = driver.ExecuteScript(string.Format("return $(\"{0}\").length", chartElementSelector));
            int count = Convert.ToInt32(objCount);
            return count;
        }

        /// <summary>
        /// Wait for view to get auto refresh
        /// </summary>
        private void WaitForViewToGetAutoRefreshAndCheckCountOfElement(WebDriverWait waitableDriver, RemoteWebDriver driver, string elementSelector, int countBeforeAdding, string assertionText)
        {
            // Each call gets a new 10-second window that starts when the call starts, independent
            // of the caller's 60-second wait.
            WebDriverWait waitableDirverWithTenSecond = new WebDriverWait(driver, TimeSpan.FromSeconds(10));
            var isAutorefreshCompleted = waitableDirverWithTenSecond.UntilWithoutTimeout(d =>
            {
                var jsDriver = d as IJavaScriptExecutor;
                if (jsDriver == null) return default;
                var countAfterAdding = jsDriver.ExecuteScript(string.Format("return $(\"{0}\").length", elementSelector));
                // Strictly greater: with a baseline of 5, a count of 5 or 4 keeps polling and 6
                // ends the wait.
                if (Convert.ToInt32(countAfterAdding) > Convert.ToInt32(countBeforeAdding))
                {
                    return "closed";
                }
                return default;
            });
            // A null result from the wait means the count never rose in time, and the caller's
            // message is reported.
            FrameworkUnitTestAssertion.AssertNotNull(isAutorefreshCompleted, string.Format("Fail : " + assertionText + "."));
        }
        /// <summary>
        /// This method checks the value specified is present in the given number of count.
        /// </summary>
        private void CheckForPresence(WebDriverWait waitableDriver, string elementSelector, int Count, string assertionText)
        {
            // Uses the caller's 60-second wait and requires an exact match with Count rather than
            // a minimum.
            var isElementCheckCompleted = waitableDriver.UntilWithoutTimeout(d =>
            {
                var jsDriver = d as IJavaScriptExecutor;
                if (jsDriver == null) return default;
                var countAfterAdding = jsDriver.ExecuteScript(string.Format("return $(\"{0}\").length", elementSelector));
                // With Count 1, both 0 and 2 matches keep polling; only exactly 1 ends the wait.
                if (Convert.ToInt32(countAfterAdding).Equals(Count))
                {
                    return "Closed";
                }
                return default;
            });
            FrameworkUnitTestAssertion.AssertNotNull(isElementCheckCompleted, string.Format("Fail : {0}", assertionText));
        }
        private int GetIntValue(string valueWhichNeedToGetConvert)
        {
            // Removes every non-digit run, so "$1,250" becomes "1250" and a leading minus sign is
            // dropped.
            string digitsOnlyString = Regex.Replace(valueWhichNeedToGetConvert, @"[^0-9]+", "");
            // A string with no digits leaves an empty string and Int32.Parse throws
            // FormatException; a digit run beyond Int32.MaxValue throws OverflowException.
            int intValue = Int32.Parse(digitsOnlyString);
            return intValue;
        }
    }
}
