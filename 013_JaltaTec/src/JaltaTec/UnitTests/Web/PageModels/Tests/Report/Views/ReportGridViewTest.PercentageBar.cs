/*
 * Opens a report with a percentage-bar column from the grid-view report list in a browser, then
 * checks the bar in column 0 of several rows. For each checked row, the expected width comes from
 * CalculateWidthOfPercentageBar, given the cell value and two bounds. That value is compared with
 * the width read from the page. Bar colours are checked against fixed rgba strings.
 */
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.Report;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium.Remote;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Report.Views
{
    [TestFixture]
    partial class ReportGridViewTest : BaseUnitTest
    {

        [Test]
        public void PercentageBarTest()
        {
            // WebTestRunner supplies the RemoteWebDriver, and every step below runs inside this
            // delegate.
            WebTestRunner.RunTest(delegate (RemoteWebDriver driver)
            {
                var homePage = new HomePage(driver, GRID_VIEW_FOLDER_ID, "List");
                homePage.WaitForPortalSpinner();

                // The part must be switched to Grid mode before its GridView can run row actions.
                var reportViewerPart1 = homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e").SetMode(ReportViewMode.Grid);

                reportViewerPart1.ReportViewer.WaitUntilSpinnerGone();
                var reportName = "ReportWithPercentageBar";

                // Runs the named report from its row action menu. RunReportDialog then wraps the
                // dialog that opens.
                reportViewerPart1.ReportViewer.GridView.ExecuteActionForRow(reportName, "Run Report");

                var runReportDailog = new RunReportDialog(homePage, reportName);
                // Waits for the dialog's own viewer, which is separate from the list viewer,
                // before setting its mode and asserting it loaded.
                runReportDailog.ReportViewerPart.WaitUntilSpinnerGone();

                runReportDailog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;

                FrameworkUnitTestAssertion.Assert(runReportDailog.ReportViewerPart.IsReportViewerPartLoaded(), "Report does not loaded");
                FrameworkUnitTestAssertion.Assert(runReportDailog.ReportViewerPart.GridView.IsViewLoaded(), "Report not loaded with grid view");

                var reportViewerPart = runReportDailog.ReportViewerPart;

                // The first argument is the cell value. The 2200 case below is the one its message
                // calls below the bottom bound, so 2500 is that bound here.
                double percentageBarWidth = reportViewerPart.GridView.CalculateWidthOfPercentageBar(2500, 2500, 3000);

                FrameworkUnitTestAssertion.Assert(reportViewerPart.GridView.IsPercentageBarDisplayed("0", 0) == true, "Fail: Cell value is more than 'bottom bound value', percentage bar should be displayed, but it is present.");

                double actualPercentageBarWidth = reportViewerPart.GridView.GetPercentageBarWidth("0", 0);

                // Uses exact double equality, so the local calculation must match the width read
                // from the page precisely.
                FrameworkUnitTestAssertion.Assert(percentageBarWidth == actualPercentageBarWidth, $"Fail: Percentage bar width of first cell does not match. Expected : {percentageBarWidth} and actual: {actualPercentageBarWidth}");

                reportViewerPart.GridView.AssertPercentageBarBackgroundColor("0", 0, "rgba(255, 255, 0, 1)", "Fail: background-color of percentage-bar of first cell does not match");
                
                percentageBarWidth = reportViewerPart.GridView.CalculateWidthOfPercentageBar(2200, 2500, 3000);

                // Checks both that no bar is shown for the below-bound value 2200 and that the
                // calculated width is 0.
                FrameworkUnitTestAssertion.Assert
                    (reportViewerPart.GridView.IsPercentageBarDisplayed("1", 0) == false && percentageBarWidth == 0, "Fail: Cell value is less than 'bottom bound value', percentage bar should not be displayed, but it is present.");
                
                // A cell value equal to the third argument, 3000.
                percentageBarWidth = reportViewerPart.GridView.CalculateWidthOfPercentageBar(3000, 2500, 3000);

                actualPercentageBarWidth = reportViewerPart.GridView.GetPercentageBarWidth("2", 0);

                FrameworkUnitTestAssertion.Assert(percentageBarWidth == actualPercentageBarWidth, $"Fail: Percentage bar width of third cell does not match. Expected : {percentageBarWidth} and actual: {actualPercentageBarWidth}");

                reportViewerPart.GridView.AssertPercentageBarBackgroundColor("2", 0, "rgba(255, 255, 0, 1)", "Fail: background-color of percentage-bar of third cell does not match");

                percentageBarWidth = reportViewerPart.GridView.CalculateWidthOfPercentageBar(2700, 2500, 3000);

                // Row "3" is not checked.
                actualPercentageBarWidth = reportViewerPart.GridView.GetPercentageBarWidth("4", 0);

                FrameworkUnitTestAssertion.Assert(percentageBarWidth == actualPercentageBarWidth, $"Fail: Percentage bar width of fifth cell does not match. Expected : {percentageBarWidth} and actual: {actualPercentageBarWidth}");

                // A different colour is expected here than for rows "0" and "2". The message ties
                // it to a rule being applied.
                reportViewerPart.GridView.AssertPercentageBarBackgroundColor("4", 0, "rgba(146, 208, 80, 1)", "Fail: background-color of percentage-bar of fifth cell does not match when rule is applied");
            });
        }
    }
}
