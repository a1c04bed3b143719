/*
 * Tests the Counters chart of the chart report. Each test runs inside WebTestRunner.RunTest with a
 * fresh driver and opens the chart through ChartHelper.RunReportAndClickOnChartButton. Each then
 * checks one feature: the counter holder, drill-in to a sub-chart or to data from the first
 * counter, a counter's label and value, and the trend arrows. Lookups use a 60-second
 * WebDriverWait. Two tests send each assertion through an ExceptionHolder instead of asserting
 * directly.
 */
using JaltaTec.UnitTests.Web.Extenders;
using NUnit.Framework;
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;
using OpenQA.Selenium.Support.UI;
using System;
using JaltaTec.UnitTests.Web.PageModels.Report;
using TorveNor.Utilities.FrameworkUnitTests;

namespace JaltaTec.UnitTests.Web.RVSP.Charts.ChartsOnReport
{
    [FrameworkUnitTestCategory("Report Dialog", "Charts")]
    [TestFixture]
    public class CountersChartFeaturesTest : BaseUnitTest
    {     
        /// <summary>
        /// {"CheckReportLoadWithCountersChart"} Check 'Counters chart present'
        /// </summary>
        [Test]
        public void CheckReportLoadWithCountersChart()
        {
            WebTestRunner.RunTest(driver =>
            {
                // "Counters" is the plural chart type, which is a different chart from the
                // "Counter" chart.
                ChartHelper.RunReportAndClickOnChartButton(driver, "Counters", "ReportContainingCharts");
                WebElementHelper.AssertIfElementIsPresent(driver,
                     ".counters-chart-counter-holder", "Counters chart not loaded");
            });
        }

        /// <summary>
        /// {"CheckDrillInToSubChart"} Check 'Drill into 'Machine' counter to see sub-chart having 'System-account' as entity'.
        /// </summary>
        [Test]
        public void CheckDrillInToSubChart()
        {
            WebTestRunner.RunTest(driver =>
            {
                WebDriverWait waitableDriver = new WebDriverWait(driver, TimeSpan.FromSeconds(60));
                ChartHelper.RunReportAndClickOnChartButton(driver, "Counters", "ReportContainingCharts");
                // Takes the first visible counter as the Machine counter and picks "Go To
                // Machine". Success is a visible breadcrumb containing 'Machine', meaning the
                // sub-chart replaced the counters.
                ChartHelper.ClickOnChartElementAndCheckDrillIn(waitableDriver, driver, ".countersStyle:visible:eq(0)", "Machine counter", "Go To Machine", "Machine counter", ".breadcrumbParent:contains('Machine')", "Dill Into Sub-chart from Machine to System Account not done");
            });
        }

        /// <summary>
        /// {"CheckDrillInToData"} Check 'Drill into data of 'Person' counter to see all records with 'Person' user type'.
        /// </summary>
        [Test]
        public void CheckDrillInToData()
        {
            WebTestRunner.RunTest(driver =>
            {
                WebDriverWait waitableDriver = new WebDriverWait(driver, TimeSpan.FromSeconds(60));
                ChartHelper.RunReportAndClickOnChartButton(driver, "Counters", "ReportContainingCharts");
                // Same counter, but "Browse Machine" is chosen, and success is the drill-down
                // report becoming visible rather than a breadcrumb.
                ChartHelper.ClickOnChartElementAndCheckDrillIn(waitableDriver, driver, ".countersStyle:visible:eq(0)", "Machine counter", "Browse Machine", "Machine counter", ".drill-down-report", "Dill Into Data not done after clicking on browse amchine");
                // The dialog title is matched by text, so any title containing this string passes.
                IWebElement drillInDialogTitle = waitableDriver.GetElementByCssSelector("div.ui-dialog-titlebar span.ui-dialog-title:contains('Count(user_type) x Total data')");
                FrameworkUnitTestAssertion.AssertNotNull(drillInDialogTitle, $"Fail : 'Incurrect dialog title present. Expected : 'Count(user_type) x Total data' and getting : {drillInDialogTitle}");
                /// No way to check all records have 'user_type' as 'Machine'.(Consuant said no other way).So checking presence of drillInDialog title only.
            });
        }

        /// <summary>
        /// {"CheckChartLabelHasNameAndValue"} Check 'Chart Label for each chart having 'Title' and 'Value''.
        /// </summary>
        [Test]
        public void CheckChartLabelHasNameAndValue()
        {
            WebTestRunner.RunTest(driver =>
            {
                WebDriverWait waitableDriver = new WebDriverWait(driver, TimeSpan.FromSeconds(60));
                ChartHelper.RunReportAndClickOnChartButton(driver, "Counters", "ReportContainingCharts");
                // Both checks below go through this single holder instance rather than asserting
                // directly.
                ExceptionHolder exceptionCheck = new ExceptionHolder();
                IWebElement nameOfEntity = waitableDriver.GetElementByCssSelector("div.counterLabelDiv:contains('Person') span:visible");
                exceptionCheck.Execute(() => FrameworkUnitTestAssertion.AssertNotNull(nameOfEntity, $"Fail : Counter Chart does not have chart label Name as 'Person' on it."));
                // The script returns the raw DOM node of the second span.counterValue (index 1),
                // which Selenium hands back as an element. With fewer than two such spans, [0] is
                // undefined and the lambda yields null.
                IWebElement valueOfEntity = waitableDriver.UntilWithoutTimeout(d =>
                {
                    if (d is IJavaScriptExecutor js)
                    {
                        return (IWebElement)js.ExecuteScript("return $(\"span.counterValue\").eq(1)[0]");
                    }
                    return null;
                });

                exceptionCheck.Execute(() => FrameworkUnitTestAssertion.AssertNotNull(valueOfEntity, $"Fail : Counter Chart does not have chart label 'Value' on it."));
            });
        }

        /// <summary>
        /// {"CheckTrendArrow"} Check 'weather as per data downward or upward arrow is been rendered as gouped description'.
        /// </summary>
        [Test]
        public void CheckTrendArrow()
        {
            WebTestRunner.RunTest(driver =>
            {
                WebDriverWait waitableDriver = new WebDriverWait(driver, TimeSpan.FromSeconds(60));
                ChartHelper.RunReportAndClickOnChartButton(driver, "Counters", "ReportContainingCharts");
                ExceptionHolder exceptionCheck = new ExceptionHolder();
                // Direction is read from the arrow image file: sort-desc stands for downward
                // (expected for Machine), sort-asc for upward (expected for Person). A null lookup
                // only means the expected image was not found under that data-value.
                IWebElement machineTrendArrow = waitableDriver.GetElementByCssSelector("div[data-value='Machine'] img[src*='datagrid-sort-desc']");
                exceptionCheck.Execute(() => FrameworkUnitTestAssertion.AssertNotNull(machineTrendArrow, $"Fail : Machine counter trend arrow should be 'Downward' but getting 'Upward'."));
                IWebElement personTrendArrow = waitableDriver.GetElementByCssSelector("div[data-value='Person'] img[src*='datagrid-sort-asc']");
                exceptionCheck.Execute(() => FrameworkUnitTestAssertion.AssertNotNull(personTrendArrow, $"Fail : Person counter trend arrow should be 'Upward' but getting 'Downward'."));
            });
        }
    }
}
