using JaltaTec.UnitTests.Web.Extenders;
using JaltaTec.UnitTests.Web.PageModels;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.Report;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;
using OpenQA.Selenium.Support.UI;
using System;
using System.Linq;

namespace JaltaTec.UnitTests.Web.RVSP.Charts.ChartsOnReport
{
    /// <summary>
    /// Tests for the single counter chart of the report "ReportContainingCharts".
    /// </summary>
    [FrameworkUnitTestCategory("Report Dialog", "Charts")]
    [TestFixture]
    public class CounterChartFeaturesTest : BaseUnitTest
    {
        /// <summary>
        /// {"CheckReportLoadWithCountersChart"} Check 'Counters chart present'
        /// </summary>
        [Test]
        public void CheckReportLoadWithCountersChart()
        {
            WebTestRunner.RunTest(driver =>
            {
                ChartHelper.RunReportAndClickOnChartButton(driver, "Counter", "ReportContainingCharts");
                WebElementHelper.AssertIfElementIsPresent(driver,
                     "[id*='counter']", "Counter chart not loaded");
            });
        }

        /// <summary>
        /// {"CheckTotalLabelBelowCounter"} Verifying 'Total label present below counter chart'
        /// </summary>
        [Test]
        public void CheckTotalLabelBelowCounter()
        {
            WebTestRunner.RunTest(driver =>
            {
                WebDriverWait waitableDriver = new WebDriverWait(driver, TimeSpan.FromSeconds(60));
                ChartHelper.RunReportAndClickOnChartButton(driver, "Counter", "ReportContainingCharts");
                IWebElement totalLabelonCounter = waitableDriver.GetElementByCssSelector("div.counterLabelDiv:contains('Total') span:visible");
                FrameworkUnitTestAssertion.AssertNotNull(totalLabelonCounter, $"Fail : 'Total' label below counter not found");
            });
        }

        /// <summary>
        /// {"CheckEntityValueAndTitlePresentOnCounter"} Verifying 'Title and counter value present on chart'
        /// </summary>
        [Test]
        public void CheckEntityValueAndTitlePresentOnCounter()
        {
            WebTestRunner.RunTest(driver =>
            {
                WebDriverWait webDriver = new WebDriverWait(driver, TimeSpan.FromSeconds(60));
                ChartHelper.RunReportAndClickOnChartButton(driver, "Counter", "ReportContainingCharts");
                IWebElement chartTitle = webDriver.GetElementByCssSelector(".chartHeader");
                FrameworkUnitTestAssertion.AssertNotNull(chartTitle, $"Fail : 'Unable to find title on counter chart'.");
                IWebElement counterValue = webDriver.GetElementByCssSelector(".counterValue");
                FrameworkUnitTestAssertion.AssertNotNull(counterValue, $"Fail : 'Unable to find entity value on counter chart'.");

            });

        }
        /// <summary>
        /// {"CheckEntityValueAfterRecordSearch"}  Verifying 'the counter value is updated as per search done on grid view'.
        /// </summary>
        [Test]
        public void CheckEntityValueAfterRecordSearch()
        {
            WebTestRunner.RunTest(driver =>
            {
                // The expected counter is the number of machine accounts, read from the
                // account service before the browser work, so it matches the grid only if the
                // search for "Machine" lists the same accounts.
                Account[] allMachine = ((IBaseEntityService<Account>)AccountService.Instance).GetAll(UserContextHolder.GetCurrent()).Where(s => s.UserType == AccountType.Machine).ToArray();
                int expectedCounterValue = allMachine.Length;
                WebDriverWait waitableDriver = new WebDriverWait(driver, TimeSpan.FromSeconds(60));
                HomePage homePage = new HomePage(driver);
                homePage.WaitForPortalSpinner();
                // Report viewer on the home page found by its fixed component id; it must list the
                // report named below.
                ReportViewerPart runReportPanel = homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
                runReportPanel.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                runReportPanel.WaitUntilSpinnerGone();

                string reportName = "ReportContainingCharts";
                // Executing report with 'Person' as entity.
                runReportPanel.ReportViewer.GridView.ExecuteActionForRow(reportName, "Run Report");
                RunReportDialog runReportDialog = new RunReportDialog(homePage, reportName);
                // Grid view is needed for the search box used further on.
                runReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
                FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.IsReportViewerPartLoaded(), $"'" + reportName + "' report not loaded");
                FrameworkUnitTestAssertion.Assert(
                runReportDialog.ReportViewerPart.GridView.IsViewLoaded(), "Report not loaded with Grid View");

                // Apply search filter as Machine user type on report to see counter chart value change.
                WebElementHelper.CheckNotification(waitableDriver, driver);
                // The finally block resets the shared report, so a failed assertion does not leave
                // the search or chart view active for the tests that follow.
                try
                {
                    runReportDialog.ReportViewerPart.ReportHeader.SearchAndSubmit("Machine");
                    /// Wait until spinner gone
                    runReportDialog.ReportViewerPart.WaitUntilSpinnerGone();
                    /// Initializing rundialog again because sometimes element pointer changes.
                    /// because this report having charts is same report to which was executed before search, sortby and filter apply.
                    runReportDialog = new RunReportDialog(homePage, "ReportContainingCharts");
                    // Chart view loaded
                    runReportDialog.ReportViewerPart.ReportHeader.ClickOnConfigurationIcon();
                    // The header loads the chart view and the viewer mode is set to match; both
                    // are reset to grid in the same order in finally.
                    runReportDialog.ReportViewerPart.ReportHeader.LoadView(ReportViewMode.Charts);
                    runReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Charts;
                    runReportDialog.WaitUntilSpinnerGone();
                    // Switch chart in charts view
                    runReportDialog.ReportViewerPart.ReportHeader.SelectChart("Counter");
                    IWebElement entityValue = waitableDriver.GetElementByCssSelector(".counterValue");
                    FrameworkUnitTestAssertion.AssertNotNull(entityValue, $"Fail : 'Unable to find entity value on counter chart'.");
                    // Convert.ToInt32 throws on empty or non-numeric counter text, so a malformed
                    // value fails the test here rather than at the comparison.
                    int actualCounterValue = Convert.ToInt32(entityValue.Text);
                    FrameworkUnitTestAssertion.Assert(actualCounterValue == expectedCounterValue, $"Fail: Counter chart value does not match when executing search on grid view as per Machine user type. Counter Value: {actualCounterValue} and Number of row:{expectedCounterValue}");
                }
                finally
                {
                    // The reset steps run even when the chart view never loaded, and then they can
                    // throw in place of the first failure.
                    runReportDialog.ReportViewerPart.ReportHeader.LoadView(ReportViewMode.Grid);
                    runReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
                    runReportDialog.WaitUntilSpinnerGone();
                    // Clears the search so later runs of the same report start unfiltered.
                    runReportDialog.ReportViewerPart.ReportHeader.CheckReportHeaderDialogAndReset();
                }
            });
        }
    }
}
