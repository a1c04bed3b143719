/*
 * Sets up the report's chart view and drives chart drill-in menus for the Selenium chart tests. A
 * test first calls RunReportAndClickOnChartButton to run a named report from the home page grid
 * and select a chart type. It then calls a drill-in method to click a chart element, pick a menu
 * option and wait for the drill-in target to appear. The methods keep no shared state. Their
 * selectors use jQuery filters such as :visible, :contains and :eq, not plain CSS.
 */
using JaltaTec.UnitTests.Web.Extenders;
using JaltaTec.UnitTests.Web.PageModels;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.Report;
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;
using OpenQA.Selenium.Support.UI;
using System;

namespace JaltaTec.UnitTests.Web.RVSP.Charts
{
    public class ChartHelper
    {
        /// <summary>
        /// Goes through the UI in a fixed order, waiting for spinners between steps: confirm the
        /// report row exists, run it, put the dialog in grid view, open the header configuration
        /// menu, load the Charts view, then select the chart. reportName defaults to the chart
        /// report, which every caller shown also passes explicitly.
        /// </summary>
        public static void RunReportAndClickOnChartButton(RemoteWebDriver driver, string chartType, string reportName = "ReportContainingCharts")
        {
            HomePage homePage = new HomePage(driver);
            homePage.WaitForPortalSpinner();
            FrameworkUnitTestAssertion.Assert(homePage.ListPageGridView.IsRowPresent(reportName), $"Fail: '{reportName}' report is not present the folder.");
            homePage.ListPageGridView.ExecuteActionForRow(reportName, "Run Report");
            homePage.WaitUntilSpinnerGone();
            RunReportDialog runReportDialog = new RunReportDialog(homePage, reportName);
            runReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
            homePage.WaitUntilSpinnerGone();
            FrameworkUnitTestAssertion.AssertNotNull(runReportDialog.ReportViewerPart.GridView.IsViewLoaded(), "Fail : 'Report not loaded with grid view'.");
            FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.ReportHeader.HasConfigurationIcon(), "Fail: Configuration icon is not visible on report header.");
            runReportDialog.ReportViewerPart.ReportHeader.ClickOnConfigurationIcon();
            runReportDialog.ReportViewerPart.ReportHeader.LoadView(ReportViewMode.Charts);
            runReportDialog.WaitUntilSpinnerGone();
            // chartType is the chart's label in the header, for example "Counter", "Counters" or
            // "Gauge" in the tests.
            runReportDialog.ReportViewerPart.ReportHeader.SelectChart(chartType);
            homePage.WaitUntilSpinnerGone();
        }

        public static void ClickOnChartElementAndCheckDrillIn(WebDriverWait waitableDriver, RemoteWebDriver driver, string chartElementSelector, string assertionTextForChartElement, string menuOptionSelector, string menuOptionAssrtText, string drillInSelector, string drillInAssertion)
        {
            // Already Present
            waitableDriver.UntilWithoutTimeout(d =>
            {
                // The lambda returns a marker string only when the selector matches exactly one
                // element. Zero matches, several matches, or a driver without script support give
                // null. The wait's result is not checked, so this wait only delays the lookup
                // below.
                if (d is IJavaScriptExecutor js)
                {
                    var count = js.ExecuteScript(string.Format($"return $(\"" + chartElementSelector + "\").length"));
                    // With a selector like ".countersStyle:visible:eq(0)", jQuery returns at most
                    // one element, so for such selectors the count test amounts to "present".
                    if (Convert.ToInt32(count) == 1)
                    {
                        return "closed";
                    }
                }
                return null;
            });

            IWebElement chartElement = waitableDriver.GetElementByCssSelector(chartElementSelector ?? "");
            FrameworkUnitTestAssertion.AssertNotNull(chartElement, string.Format($"Fail : " + assertionTextForChartElement + " not found on the chart.", assertionTextForChartElement));
            chartElement.Click();
            // Only a visible menu container matches. The option below is searched inside that
            // container, so a span with the same text elsewhere on the page is ignored.
            IWebElement menu = waitableDriver.GetElementByCssSelector(".menu-container:visible");
            FrameworkUnitTestAssertion.AssertNotNull(menu, $"Fail : Menu not visible after clicking on chart Element.");
            IWebElement drillInToMachine = waitableDriver.GetElementByCssSelector(".menu-container:visible span:contains('" + menuOptionSelector + "')");
            FrameworkUnitTestAssertion.AssertNotNull(drillInToMachine, $"Fail :'" + menuOptionSelector + "' not found after clicking on " + menuOptionAssrtText + " point present on chart");
            drillInToMachine.Click();
            // The pass condition is that drillInSelector is visible. jQuery's is(':visible') is
            // false when nothing matches, so the marker appears only once the target is rendered
            // and shown.
            object drillInResult = waitableDriver.UntilWithoutTimeout(d =>
            {
                if (d is IJavaScriptExecutor js)
                {
                    var visible = (bool)js.ExecuteScript(string.Format($"return $(\"" + drillInSelector + "\").is(':visible')"));
                    if (visible)
                    {
                        return "closed";
                    }
                }
                return null;
            });
            FrameworkUnitTestAssertion.AssertNotNull(drillInResult, $"Fail : " + drillInAssertion);
        }

        /// <summary>
        /// Same flow as ClickOnChartElementAndCheckDrillIn, except both clicks go through jQuery's
        /// click() in a script instead of Selenium's Click. There is no visible-menu check, and the
        /// option text is searched across the whole page.
        /// </summary>
        public static void ClickOnChartElementOnPageAndCheckDrillIn(WebDriverWait waitableDriver, RemoteWebDriver driver, string chartElementSelector, string assertionTextForChartElement, string menuOptionSelector, string menuOptionAssrtText, string drillInSelector, string drillInAssertion)
        {
            // Already Present
            waitableDriver.UntilWithoutTimeout(d =>
            {
                if (d is IJavaScriptExecutor js)
                {
                    var count = js.ExecuteScript(string.Format($"return $(\"" + chartElementSelector + "\").length"));
                    if (Convert.ToInt32(count) == 1)
                    {
                        return "closed";
                    }
                }
                return null;
            });

            IWebElement chartElement = waitableDriver.GetElementByCssSelector(chartElementSelector ?? "");
            FrameworkUnitTestAssertion.AssertNotNull(chartElement, string.Format($"Fail : " + assertionTextForChartElement + " not found on the chart.", assertionTextForChartElement));
            driver.ExecuteScript("$(\"" + chartElementSelector + "\").click()");
            IWebElement drillInToMachine = waitableDriver.GetElementByCssSelector("span:contains('" + menuOptionSelector + "')");
            FrameworkUnitTestAssertion.AssertNotNull(drillInToMachine, $"Fail :'" + menuOptionSelector + "' not found after clicking on " + menuOptionAssrtText + " point present on chart");
            // jQuery's click() fires on every span whose text contains the option text, not only
            // the span in the menu.
            driver.ExecuteScript("$(\"span:contains('" + menuOptionSelector + "')\").click()");
            object drillInResult = waitableDriver.UntilWithoutTimeout(d =>
            {
                if (d is IJavaScriptExecutor js)
                {
                    var visible = (bool)js.ExecuteScript(string.Format($"return $(\"" + drillInSelector + "\").is(':visible')"));
                    if (visible)
                    {
                        return "closed";
                    }
                }
                return null;
            });
            FrameworkUnitTestAssertion.AssertNotNull(drillInResult, $"Fail : " + drillInAssertion);
        }

        /// <summary>
        /// Finds the visible chart body inside the component whose data-component-id equals
        /// containerId. chartName is used only in the failure message.
        /// </summary>
        public static IWebElement GetChartElement(WebDriverWait waitableDriver, string containerId, string chartName)
        {
            IWebElement countWhoLogsChart = waitableDriver.GetElementByCssSelector("[data-component-id='" + containerId + "'] .ChartMainDiv:visible");
            FrameworkUnitTestAssertion.AssertNotNull(countWhoLogsChart, $"Fail : '" + chartName + "' not found on page");
            return countWhoLogsChart;
        }
    }
}
