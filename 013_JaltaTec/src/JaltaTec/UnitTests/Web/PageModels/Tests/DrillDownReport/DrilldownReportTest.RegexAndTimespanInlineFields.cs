/*
 * UI tests that drive a report page in the browser through WebTestRunner, each running the same
 * sequence against one report component. The grid view's column values are checked, the view is
 * switched to matrix, and the "Total" x "All Dimension" cell is clicked to open a drill-down
 * dialog. The dialog's grid is then checked for the same values and a fixed row count, refreshed,
 * and checked again. The expected-value arrays built at the start of each test are reused
 * unchanged at all three stages, so the page, the drill-down and the refreshed drill-down must all
 * show the same data in the same column order.
 */
using System;
using OpenQA.Selenium.Remote;
using NUnit.Framework;
using System.Globalization;
using System.Linq;
using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests.Web.PageModels.Report;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.DrillDownReport
{
    partial class DrilldownReportTest : BaseUnitTest
    {
        #region Test methods

        /// <summary>
        /// Checks two columns fed by regex matching in the grid, in a drill-down opened from the
        /// matrix, and in that drill-down after a refresh; the login step is skipped through
        /// isPerformLogin: false.
        /// </summary>
        [Test]
        public void MatchRegexTest()
        {
            //Parameter
            var pageName = "MatchRegexPage";
            // The component ID identifies the report part on the page; the same ID is used again
            // after the view change to find the part a second time.
            var componentId = "b8e23027-240a-4fbe-88ae-18a1d7dbdaaa";
            WebTestRunner.RunTest(driver =>
            {
                //Arrange
                var homePage = new HomePage(driver, RVSP_LIST_FOLDER_ID, pageName);
                // Waits up to four seconds for the portal spinner before the component lookup, so
                // the lookup does not run against a page that is still loading.
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(4));
                ReportViewerPart reportViewerPart = homePage.GetComponentByID<ReportViewerPart>(componentId);
                //Act
                reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                //Assert
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.IsReportViewerPartLoaded(),
                    $"'{pageName}' Page not loaded");
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsViewLoaded(),
                   $"Report View not loaded with Grid View");
                // Expected values for "match regex1", given in row order and looked up with the
                // number 3; the same name and number pair is passed at every stage.
                string[] exprectedData = new string[] { "Ducati", "Honda", "Yamaha", "Kawasaki" };
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.ColumnHasExpectedValuesWithWait("match regex1", 3, exprectedData, false,true),
                  $"Fail: Match Regex column does not contain expected values");
                // The first expected entry is an empty string, so the first row's "match regex"
                // cell must be blank while the other three rows hold text.
                string[] expectedModelData = new string[] { "", "Rebel 300/500", "SCR 950", "Z125 Pro" };
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.ColumnHasExpectedValuesWithWait("match regex", 2, expectedModelData, false, true),
                  $"Fail: match regex column does not contain expected values");
                //Act
                reportViewerPart.ReportViewer
                    .ReportHeader.ClickOnConfigurationIcon().LoadView(ReportViewMode.Matrix);
                // The part is fetched again after LoadView, so later calls use a fresh lookup
                // instead of the object obtained before the view change.
                reportViewerPart = homePage.GetComponentByID<ReportViewerPart>(componentId);
                // Setting the mode to Matrix makes MatrixView the view the following checks and
                // the cell click work on.
                reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Matrix;
                reportViewerPart.ReportViewer.WaitUntilSpinnerGone();

                //Assert
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.IsReportViewerPartLoaded(),
                    $"'{pageName}' Page not loaded");
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.MatrixView.IsViewLoaded(),
                   $"Report View not loaded with Matrix View");
                // Waiting for the page spinner here keeps the cell click from landing while the
                // matrix is still rendering.
                homePage.WaitUntilSpinnerGone();

                //Act
                reportViewerPart.ReportViewer
                    .MatrixView.ClickCellByRowAndColumnName("Total", "All Dimension");
                // The drill-down dialog is only built after the spinner clears, so its constructor
                // finds the dialog once it is opened.
                homePage.WaitUntilSpinnerGone();
                // The dialog title is formed from the clicked row and column names, "Total" and
                // "All Dimension".
                DrillReportDialog drillReportDialog = new DrillReportDialog(homePage, "Total x All Dimension data");
                // The drill-down opens its own report part, so grid mode is set on the dialog's
                // part and not on the page's part.
                drillReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;

                //Assert
                FrameworkUnitTestAssertion.Assert(drillReportDialog.ReportViewerPart.IsReportViewerPartLoaded(),
                  $"Report is not loaded in Drilldown Dialog");
                FrameworkUnitTestAssertion.Assert(drillReportDialog.ReportViewerPart.GridView.IsViewLoaded(),
                   $"Fail : Drill Down dialog is not loaded with Grid View when drilling form matrix view");
                FrameworkUnitTestAssertion.Assert(drillReportDialog.ReportViewerPart.GridView.ColumnHasExpectedValuesWithWait("match regex", 2, expectedModelData, false, true),
                  $"Fail: match regex column does not contain expected values on drill down report dialog");
                FrameworkUnitTestAssertion.Assert(drillReportDialog.ReportViewerPart.GridView.ColumnHasExpectedValuesWithWait("match regex1", 3, exprectedData, false, true),
                  $"Fail: Match Regex column does not contain expected values on drill down report dialog");
                // Four rows are expected, one per entry in each expected array; the failure
                // message calls GetDataRowsCount again, so the count it shows comes from a second
                // read.
                FrameworkUnitTestAssertion.Assert(drillReportDialog.ReportViewerPart.GridView.GetDataRowsCount()==4,
                  $"Fail : Row data count does not match on the drill down report dialog, Expected row count: '{4}' but Getting: '{drillReportDialog.ReportViewerPart.GridView.GetDataRowsCount()}'");
                //Act
                drillReportDialog.ReportViewerPart
                    .ReportHeader.ClickOnConfigurationIcon().Refresh();
                // The refresh reloads the dialog's report, so its spinner must clear before the
                // mode is set and the values are read.
                drillReportDialog.ReportViewerPart.WaitUntilSpinnerGone();
                // Grid mode is set again after the refresh before the same assertions are
                // repeated.
                drillReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;

                //Assert
                FrameworkUnitTestAssertion.Assert(drillReportDialog.ReportViewerPart.IsReportViewerPartLoaded(),
                  $"Report is not loaded in Drill down Dialog for the second time after clicking on the refresh");
                FrameworkUnitTestAssertion.Assert(drillReportDialog.ReportViewerPart.GridView.IsViewLoaded(),
                   $"Fail : Drill Down dialog is not loaded with Grid View for the second time after clicking on the refresh");
                FrameworkUnitTestAssertion.Assert(drillReportDialog.ReportViewerPart.GridView.ColumnHasExpectedValuesWithWait("match regex", 2, expectedModelData, false, true),
                  $"After refreshing drill down report dialog 'match regex' column does not contain expected values on drill down report dialog");
                FrameworkUnitTestAssertion.Assert(drillReportDialog.ReportViewerPart.GridView.ColumnHasExpectedValuesWithWait("match regex1", 3, exprectedData, false, true),
                  $"After refreshing drill down report dialog 'Match Regex' column does not contain expected values");
                FrameworkUnitTestAssertion.Assert(drillReportDialog.ReportViewerPart.GridView.GetDataRowsCount() == 4,
                  $"Fail : Row data count does not match on the drill down report dialog, Expected row count: '{4}' but Getting: '{drillReportDialog.ReportViewerPart.GridView.GetDataRowsCount()}'");
            }, isPerformLogin: false);
        }
    

        /// <summary>
        /// Checks four timespan columns (total seconds, total minutes, constant format, custom
        /// format) through the same page, drill-down and refresh sequence as the regex test.
        /// </summary>
        [Test]
        public void TimespanInlineFieldTest()
        {
            //Parameter
            var pageName = "TimespanInlineFieldPage";
            // Passed to GetComponentByID both before and after the switch to matrix view.
            var componentId = "b851de4d-0556-4e7a-a42b-4805ca90c42a";
            WebTestRunner.RunTest(driver =>
            {
                //Parameter
                CultureInfo cus = new CultureInfo("en-US");

                //Act
                var homePage = new HomePage(driver, RVSP_LIST_FOLDER_ID, pageName);
                // This page gets a two-second spinner wait instead of the four seconds used in the
                // regex test.
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(2));
                ReportViewerPart reportViewerPart = homePage.GetComponentByID<ReportViewerPart>(componentId);
                reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;


                //Assert
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.IsReportViewerPartLoaded(),
                    $"'{pageName}' Page not loaded");
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsViewLoaded(),
                   $"Report View not loaded with Grid View");
                // Total seconds of each inlineData entry; for example 01:05:04 gives 3600 + 300 +
                // 4 = 3904, and 00:02:07 gives 120 + 7 = 127.
                var expectedData = new string[] { "127", "3904", "4085" };
                var inlineData = new string[] { "00:02:07", "01:05:04", "01:08:05" };
                // Expected total-minutes text is computed rather than written out: 127 s gives
                // 2.1166…, 3904 s gives 65.0666…, 4085 s gives 68.0833…. ToString is called
                // without a culture, so the decimal separator and digit count come from the
                // current culture and runtime and must match what the grid shows.
                var inlineMinutesData = inlineData.Select(x => TimeSpan.Parse(x, cus).TotalMinutes.ToString()).ToArray();
                // Same durations as inlineData, but the hours are written without a leading zero.
                var inlineCustomData = new string[] { "0:02:07", "1:05:04", "1:08:05" };
                // Columns are checked at positions 0 to 3 in the order seconds, minutes, constant
                // format, custom format.
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.ColumnHasExpectedValuesWithWait("timespan total seconds field", 0, expectedData, false, true),
                  $"Fail :Timespan total seconds field data does not match with expected value");
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.ColumnHasExpectedValuesWithWait("timespan total minutes field", 1, inlineMinutesData, false, true),
                  $"Fail :Timespan total minutes field data does not match with expected value");
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.ColumnHasExpectedValuesWithWait("timespan constant format field", 2, inlineData, false, true),
                 $"Fail :Timespan constant field data does not match with expected value");
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.ColumnHasExpectedValuesWithWait("timespan custom format field", 3, inlineCustomData, false, true),
                  $"Fail :Timespan custom field data does not match with expected value");
                //Act
                reportViewerPart.ReportViewer
                    .ReportHeader.ClickOnConfigurationIcon().LoadView(ReportViewMode.Matrix);
                // Fetched again after LoadView, as in the regex test, before the matrix checks.
                reportViewerPart = homePage.GetComponentByID<ReportViewerPart>(componentId);
                reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Matrix;
                reportViewerPart.ReportViewer.WaitUntilSpinnerGone();

                //Assert
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.IsReportViewerPartLoaded(),
                    $"'{pageName}' Page not loaded");
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.MatrixView.IsViewLoaded(),
                   $"Report View not loaded with Matrix View");
                homePage.WaitUntilSpinnerGone();

                // The configuration icon is clicked a second time here, and the check passes
                // false, expecting the header dialog to no longer be shown before the matrix cell
                // is clicked.
                reportViewerPart.ReportViewer.ReportHeader.ClickOnConfigurationIcon();
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.ReportHeader.IsReportHeaderDialogDisplayedWithWait(false),
                    "Fail : RVSP : Report Header dialog box is not closed after clicking on configuration icon");
                // Waits for the page spinner again after the header dialog check, before the
                // matrix cell is clicked.
                homePage.WaitUntilSpinnerGone();

                //Act
                reportViewerPart.ReportViewer
                    .MatrixView.ClickCellByRowAndColumnName("Total", "All Dimension");
                homePage.WaitUntilSpinnerGone();
                // Uses the same dialog title as the regex test because the same row and column
                // cell is clicked.
                DrillReportDialog drillReportDialog = new DrillReportDialog(homePage, "Total x All Dimension data");
                drillReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;

                //Assert
                FrameworkUnitTestAssertion.Assert(drillReportDialog.ReportViewerPart.IsReportViewerPartLoaded(),
                  $"Report is not loaded in Drilldown Dialog");
                FrameworkUnitTestAssertion.Assert(drillReportDialog.ReportViewerPart.GridView.IsViewLoaded(),
                   $"Fail : Drill Down dialog is not loaded with Grid View when drilling form matrix view");
                FrameworkUnitTestAssertion.Assert(drillReportDialog.ReportViewerPart.GridView.ColumnHasExpectedValuesWithWait("timespan total seconds field", 0, expectedData, false, true),
                  $"Fail :Timespan total seconds field data does not match with expected value on drill down report dialog");
                FrameworkUnitTestAssertion.Assert(drillReportDialog.ReportViewerPart.GridView.ColumnHasExpectedValuesWithWait("timespan total minutes field", 1, inlineMinutesData, false, true),
                  $"Fail :Timespan total minutes field data does not match with expected value on drill down report dialog");
                FrameworkUnitTestAssertion.Assert(drillReportDialog.ReportViewerPart.GridView.ColumnHasExpectedValuesWithWait("timespan constant format field", 2, inlineData, false, true),
                 $"Fail :Timespan constant field data does not match with expected value on drill down report dialog");
                FrameworkUnitTestAssertion.Assert(drillReportDialog.ReportViewerPart.GridView.ColumnHasExpectedValuesWithWait("timespan custom format field", 3, inlineCustomData, false, true),
                  $"Fail :Timespan custom field data does not match with expected value on drill down report dialog");
                // Three rows are expected, one for each duration in the arrays above.
                FrameworkUnitTestAssertion.Assert(drillReportDialog.ReportViewerPart.GridView.GetDataRowsCount() == 3,
                  $"Fail : Row data count does not match on the drill down report dialog, Expected row count: '{3}' but Getting: '{drillReportDialog.ReportViewerPart.GridView.GetDataRowsCount()}'");
                //Act
                drillReportDialog.ReportViewerPart
                    .ReportHeader.ClickOnConfigurationIcon().Refresh();
                // Waits for the dialog's spinner after the refresh, so the values are not read
                // from the report that is being replaced.
                drillReportDialog.ReportViewerPart.WaitUntilSpinnerGone();
                // Grid mode is set on the dialog again after the refresh, before the checks are
                // repeated.
                drillReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;

                //Assert
                FrameworkUnitTestAssertion.Assert(drillReportDialog.ReportViewerPart.IsReportViewerPartLoaded(),
                  $"Report is not loaded in Drill down Dialog for the second time after clicking on the refresh");
                FrameworkUnitTestAssertion.Assert(drillReportDialog.ReportViewerPart.GridView.IsViewLoaded(),
                   $"Fail : Drill Down dialog is not loaded with Grid View for the second time after clicking on the refresh");
                // The refreshed dialog must show the same four columns with the same values as
                // before the refresh.
                FrameworkUnitTestAssertion.Assert(drillReportDialog.ReportViewerPart.GridView.ColumnHasExpectedValuesWithWait("timespan total seconds field", 0, expectedData, false, true),
                  $"After refreshing drill down report dialog 'Timespan total seconds' field data does not match with expected value on drill down report dialog");
                FrameworkUnitTestAssertion.Assert(drillReportDialog.ReportViewerPart.GridView.ColumnHasExpectedValuesWithWait("timespan total minutes field", 1, inlineMinutesData, false, true),
                  $"After refreshing drill down report dialog 'Timespan total minutes' field data does not match with expected value on drill down report dialog");
                FrameworkUnitTestAssertion.Assert(drillReportDialog.ReportViewerPart.GridView.ColumnHasExpectedValuesWithWait("timespan constant format field", 2, inlineData, false, true),
                 $"After refreshing drill down report dialog 'Timespan constant format' field data does not match with expected value on drill down report dialog");
                FrameworkUnitTestAssertion.Assert(drillReportDialog.ReportViewerPart.GridView.ColumnHasExpectedValuesWithWait("timespan custom format field", 3, inlineCustomData, false, true),
                  $"After refreshing drill down report dialog 'Timespan custom format' field data does not match with expected value on drill down report dialog");
                // The row count must still be three after the refresh; as above, the count shown
                // in the message comes from a second call.
                FrameworkUnitTestAssertion.Assert(drillReportDialog.ReportViewerPart.GridView.GetDataRowsCount() == 3,
                  $"Fail : Row data count does not match on the drill down report dialog, Expected row count: '{3}' but Getting: '{drillReportDialog.ReportViewerPart.GridView.GetDataRowsCount()}'");
            }, isPerformLogin: false);
        }
        #endregion
    }
}
