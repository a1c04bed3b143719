/*
 * Browser tests that check how inline-field columns of a report appear, first in a report viewer
 * part on a portal page and then in the drill-down dialog opened from that part's matrix view.
 * Each test opens its own page, checks the grid view, switches to matrix view through the
 * configuration icon without refreshing, and clicks a matrix cell to open the drill-down dialog.
 * The dialog's grid is then checked twice, once as opened and once after a refresh from its own
 * configuration icon. The expected values set at the start of a test are reused for every later
 * check, so the drill-down grid must match them both before and after its refresh.
 */
using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests.Web.PageModels;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.Report;
using TorveNor;
using NUnit.Framework;
using OpenQA.Selenium.Remote;
using System;
using System.Collections.Generic;
using System.Linq;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.DrillDownReport
{
    [FrameworkUnitTestCategory("Report Viewer", "Report Drill Down")]
    [TestFixture]
    partial class DrilldownReportTest : BaseUnitTest
    {
        #region Constants
        /// <summary>
        /// Passed as the second argument to every HomePage built in this class, together with the
        /// page name each test supplies.
        /// </summary>
        const string RVSP_LIST_FOLDER_ID = "39305ddc-e3dc-11e7-b04a-902b34bb47a3";
        #endregion

        #region TestCaseMethods
        /// <summary>
        /// Checks that the values of the yes/no inline column carry over from the page's grid into
        /// the drill-down dialog and survive a refresh there.
        /// </summary>
        [Test]
        public void YesNoInlineFieldTest()
        {
            // The page name goes to HomePage and also into the load failure messages, so a failed
            // load names the page it was checking.
            string pageName = "YesOrNoInlineFieldPage";
            // Identifier of the report viewer part on that page; it is looked up once on load and
            // again after the switch to matrix view.
            string rvspId = "f4986546-0e7a-44d1-8589-8d326ed78ad2";

            // RunTest hands the lambda the driver, and every page model in the test is built on
            // it, starting with HomePage.
            WebTestRunner.RunTest((driver) =>
            {

                // Each test builds its own HomePage, so no page state is shared between tests.
                HomePage home = new HomePage(driver, RVSP_LIST_FOLDER_ID, pageName);
                // The portal spinner wait comes before the component lookup so the lookup does not
                // run while the page is still loading.
                home.WaitForPortalSpinner(TimeSpan.FromSeconds(2));
                ReportViewerPart reportViewerPart = home.GetComponentByID<ReportViewerPart>(rvspId);

                // check for grid view
                reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                // Part loaded is checked before view loaded, so a failure shows which layer did
                // not come up.
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.IsReportViewerPartLoaded(), $"'{pageName}' Page not loaded");
                // The grid must be loaded here because its column values are read next.
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsViewLoaded(), $"Report View not loaded with Grid View");

                // get yes-no inline data
                string[] yesNoInlineList = reportViewerPart.ReportViewer.GridView.GetCellValuesByColumnName("Yes No Inline Field", 1, false);
                // The expected values are the ones just read from this same column, so this check
                // mostly confirms the read was stable; the list's real role is as the baseline for
                // the drill-down checks further down.
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.ColumnHasExpectedValuesWithWait("Yes No Inline Field", 1, yesNoInlineList), "Fail : YesNoInlineField Value does not match with expected value");

                // switch from grid mode to matrix mode without refreshing report
                reportViewerPart.ReportViewer.ReportHeader.ClickOnConfigurationIcon().LoadView(ReportViewMode.Matrix);
                // The part is looked up again by the same id after the view switch, so later calls
                // use a fresh component instead of the object found before the switch.
                reportViewerPart = home.GetComponentByID<ReportViewerPart>(rvspId);

                // check for matrix view
                reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Matrix;
                // The spinner has to be gone before the loaded checks, or they could run while the
                // matrix is still being drawn.
                reportViewerPart.ReportViewer.WaitUntilSpinnerGone();
                // The same loaded checks as in grid mode, now made against the matrix view.
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.IsReportViewerPartLoaded(), $"'{pageName}' Page not loaded");
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.MatrixView.IsViewLoaded(), $"Report View not loaded with Matrix View");
                // A longer portal spinner wait (five seconds, against two at page load) runs
                // before the header is touched again.
                home.WaitForPortalSpinner(TimeSpan.FromSeconds(5));

                // click on config icon and close it
                reportViewerPart.ReportViewer.ReportHeader.ClickOnConfigurationIcon();
                // The configuration icon is clicked a second time, and this assertion expects the
                // header dialog to end up closed, so the header is clear before a cell is clicked.
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.ReportHeader.IsReportHeaderDialogDisplayedWithWait(false), "Fail : RVSP : Report Header dialog box is not closed after clicking on configuration icon");


                // Now we will drill into an cell

                // click on any cell
                reportViewerPart.ReportViewer.MatrixView.ClickCellByRowAndColumnName("Total", "All Dimension");
                // The cell click starts the drill-down; waiting for the page spinner before the
                // dialog model is built gives the dialog time to appear.
                home.WaitUntilSpinnerGone();

                // drill-down view model and page
                DrillReportDialog drillReportDialog = new DrillReportDialog(home, "Total x All Dimension data");

                //// check wether on dialog Grid View is loaded properly when drilling from matrix view
                drillReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
                // The dialog's report part is checked as loaded before its grid, the same order as
                // on the main page.
                FrameworkUnitTestAssertion.Assert(drillReportDialog.ReportViewerPart.IsReportViewerPartLoaded(), $"Report is not loaded in Drilldown Dialog");
                // A drill from matrix view is expected to open the dialog in grid view, which is
                // why the mode was set to Grid just above.
                FrameworkUnitTestAssertion.Assert(drillReportDialog.ReportViewerPart.GridView.IsViewLoaded(), "Fail : Drill Down dialog is not loaded with Grid View when drilling form matrix view");

                // check for yes-no inline data
                FrameworkUnitTestAssertion.Assert(drillReportDialog.ReportViewerPart.GridView.ColumnHasExpectedValuesWithWait("Yes No Inline Field", 1, yesNoInlineList), "Fail : YesNoInlineField Value does not match with expected value on drill down report dialog");

                // Five data rows are expected in the drill-down grid; the count is read again
                // inside the message, so the number reported on failure comes from a second read.
                FrameworkUnitTestAssertion.Assert(drillReportDialog.ReportViewerPart.GridView.GetDataRowsCount() == 5, $"Fail : Row data count does not match on the drill down report dialog, Expected row count: '5' but Getting: '{drillReportDialog.ReportViewerPart.GridView.GetDataRowsCount()}'");

                // click on refresh button and check
                drillReportDialog.ReportViewerPart.ReportHeader.ClickOnConfigurationIcon().Refresh();
                // Refresh is reached through the dialog's own header, and its spinner must be gone
                // before anything is checked.
                drillReportDialog.ReportViewerPart.WaitUntilSpinnerGone();
                // The mode is set to Grid again after the refresh, just as after the drill, before
                // the grid is queried.
                drillReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
                // These messages say 'second time' so a failure after refresh is told apart from
                // one on first open.
                FrameworkUnitTestAssertion.Assert(drillReportDialog.ReportViewerPart.IsReportViewerPartLoaded(), $"Report is not loaded in Drill down Dialog for the second time after clicking on the refresh");
                FrameworkUnitTestAssertion.Assert(drillReportDialog.ReportViewerPart.GridView.IsViewLoaded(), "Fail : Drill Down dialog is not loaded with Grid View for the second time after clicking on the refresh");

                // check for yes-no inline data
                FrameworkUnitTestAssertion.Assert(drillReportDialog.ReportViewerPart.GridView.ColumnHasExpectedValuesWithWait("Yes No Inline Field", 1, yesNoInlineList), "Fail : After refreshing report drill down dialog YesNoInlineField Value does not match with expected value on drill down report dialog");

                // The row count must still be five after the refresh, so the refresh must not
                // change the drilled data.
                FrameworkUnitTestAssertion.Assert(drillReportDialog.ReportViewerPart.GridView.GetDataRowsCount() == 5, $"Fail : Row data count does not match on the drill down report dialog after refreshing drill down report dialog, Expected row count: '5' but Getting: '{drillReportDialog.ReportViewerPart.GridView.GetDataRowsCount()}'");
            });
        }

        /// <summary>
        /// Same flow as the yes/no test, but the expected values of the truncated text column are
        /// fixed in the test rather than read from the page.
        /// </summary>
        [Test]
        public void TruncateTextInlineFieldTest()
        {
            // This page name and the part id below are a pair; the id must belong to a part on
            // this page.
            string pageName = "CombineTextFieldsPage";
            string rvspId = "4fc76529-8e48-474f-9b94-5b4bd4c2a178";

            WebTestRunner.RunTest((driver) =>
            {
                HomePage home = new HomePage(driver, RVSP_LIST_FOLDER_ID, pageName);
                // Waits on the portal spinner for four seconds here rather than the two used in
                // the yes/no test.
                home.WaitForPortalSpinner(TimeSpan.FromSeconds(4));
                ReportViewerPart reportViewerPart = home.GetComponentByID<ReportViewerPart>(rvspId);

                // check for grid view
                reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.IsReportViewerPartLoaded(), $"'{pageName}' Page not loaded");
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsViewLoaded(), $"Report View not loaded with Grid View");

                // get truncate-text-inline data
                string[] truncateTextInlineFieldList = { "Duca", "Hond", "Yama", "Kawa" };
                // Four hard-coded values are the expected cells of the truncated column, and the
                // same array is reused for both drill-down checks.
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.ColumnHasExpectedValuesWithWait("truncate text inline field", 1, truncateTextInlineFieldList), "Fail : RVSP truncateTextInlineField data does not match with expected data");

                // switch from grid mode to matrix mode without refreshing report
                reportViewerPart.ReportViewer.ReportHeader.ClickOnConfigurationIcon().LoadView(ReportViewMode.Matrix);
                // Fetched again by id after the switch to matrix view, as in the yes/no test.
                reportViewerPart = home.GetComponentByID<ReportViewerPart>(rvspId);

                // check for matrix view
                reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Matrix;
                reportViewerPart.ReportViewer.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.IsReportViewerPartLoaded(), $"'{pageName}' Page not loaded");
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.MatrixView.IsViewLoaded(), $"Report View not loaded with Matrix View");
                // Waits for the page spinner without a time span before the cell click, in place
                // of the explicit portal spinner wait used in the yes/no test.
                home.WaitUntilSpinnerGone();


                // Now we will drill into an cell

                // click on any cell
                reportViewerPart.ReportViewer.MatrixView.ClickCellByRowAndColumnName("All Dimension", "Total");
                // The dialog title is built as row, then ' x ', then column, then ' data':
                // clicking row 'All Dimension' and column 'Total' gives 'All Dimension x Total
                // data'.
                home.WaitUntilSpinnerGone();

                // drill-down view model and page
                DrillReportDialog drillReportDialog = new DrillReportDialog(home, "All Dimension x Total data");

                //// check wether on dialog Grid View is loaded properly when drilling form matrix view
                drillReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
                // Checks the dialog's report part before its grid, as on first open in the other
                // tests.
                FrameworkUnitTestAssertion.Assert(drillReportDialog.ReportViewerPart.IsReportViewerPartLoaded(), $"Report is not loaded in Drilldown Dialog");
                FrameworkUnitTestAssertion.Assert(drillReportDialog.ReportViewerPart.GridView.IsViewLoaded(), "Fail : Drill Down dialog is not loaded with Grid View when drilling form matrix view");

                // check for truncate-text-inline data
                FrameworkUnitTestAssertion.Assert(drillReportDialog.ReportViewerPart.GridView.ColumnHasExpectedValuesWithWait("truncate text inline field", 1, truncateTextInlineFieldList), "Fail : TruncateTextInlineField data does not match with expected data on report drill down dialog");

                // Four rows are expected, one for each of the four values in the expected array.
                FrameworkUnitTestAssertion.Assert(drillReportDialog.ReportViewerPart.GridView.GetDataRowsCount() == 4, $"Fail : Row data count does not match on the drill down report dialog, Expected row count: '4' but Getting: '{drillReportDialog.ReportViewerPart.GridView.GetDataRowsCount()}'");

                // click on refresh button and check
                drillReportDialog.ReportViewerPart.ReportHeader.ClickOnConfigurationIcon().Refresh();
                // The dialog's spinner must clear after the refresh before the mode is reset and
                // checked.
                drillReportDialog.ReportViewerPart.WaitUntilSpinnerGone();
                drillReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
                // Checks that the refreshed dialog loads a second time.
                FrameworkUnitTestAssertion.Assert(drillReportDialog.ReportViewerPart.IsReportViewerPartLoaded(), $"Report is not loaded in Drill down Dialog for the second time after clicking on the refresh");
                FrameworkUnitTestAssertion.Assert(drillReportDialog.ReportViewerPart.GridView.IsViewLoaded(), "Fail : Drill Down dialog is not loaded with Grid View for the second time after clicking on the refresh");

                // check for truncate-text-inline data
                FrameworkUnitTestAssertion.Assert(drillReportDialog.ReportViewerPart.GridView.ColumnHasExpectedValuesWithWait("truncate text inline field", 1, truncateTextInlineFieldList), "Fail : After refreshing report drill down dialog TruncateTextInlineField data does not match with expected data on report drill down dialog");

                // After the refresh the count must still be four, the same as before it.
                FrameworkUnitTestAssertion.Assert(drillReportDialog.ReportViewerPart.GridView.GetDataRowsCount() == 4, $"Fail : Row data count does not match on the drill down report dialog after refreshing drill down report dialog, Expected row count: '4' but Getting: '{drillReportDialog.ReportViewerPart.GridView.GetDataRowsCount()}'");

            });
        }

        /// <summary>
        /// Checks the column headers, the report names, and a column whose expected values are
        /// derived in code from those names, first on the page and then in the drill-down dialog.
        /// </summary>
        [Test]
        public void SplitCamelCaseInlineFieldTest()
        {
            // This page name is paired with the part id on the next line and appears in the load
            // failure messages.
            string pageName = "SplitCamelCaseReportPage";
            string rvspId = "d008a441-bcf1-44da-9260-5fc758758bda";

            WebTestRunner.RunTest((driver) =>
            {
                HomePage home = new HomePage(driver, RVSP_LIST_FOLDER_ID, pageName);
                // Waits on the portal spinner for four seconds before the part lookup, as in the
                // truncate test.
                home.WaitForPortalSpinner(TimeSpan.FromSeconds(4));
                ReportViewerPart reportViewerPart = home.GetComponentByID<ReportViewerPart>(rvspId);

                //check for grid view
                reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.IsReportViewerPartLoaded(), $"'{pageName}' Page not loaded");
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsViewLoaded(), $"Report View not loaded with Grid View");

                // Three column headers are expected in this order, the last being the inline field
                // under test.
                string[] columnNames = { "Report Id", "Report Name", "split_camel_case_inline_field" };
                // The headers are checked before any values, so a missing column fails here rather
                // than inside a value lookup.
                reportViewerPart.ReportViewer.GridView.AssertExpectedColumnNames(columnNames, "Fail: Not getting expected column names on report displayed on reportViewerPart");

                //Fetching expected values to be displayed in Report Name Column
                List<string> ReportNameColumnExpectedValues = new List<string> { "ColorFlowTestReport", "CombineTextFieldsReport", "MatchRegexReport", "SubTotalSummaryTestReport", "YesOrNoInlineFieldReport" };
                // The five report names are the fixed source from which the expected values of the
                // inline column are built.
                reportViewerPart.ReportViewer.GridView.AssertColumnValues("Report Name", 1, ReportNameColumnExpectedValues.ToArray(), "Fail: Not getting expected values inside Report Name column on report displayed on reportViewerPart.");

                //Fetching expected values to be displayed in split_camel_case_inline_field Column
                List<string> SplitCamelCaseColumnExpectedValues = new List<string>();
                // Each expected value is whatever SplitCamelCaseString(false) returns for the
                // report name at the same position, so the two lists keep the same order and both
                // hold five entries.
                SplitCamelCaseColumnExpectedValues.AddRange(ReportNameColumnExpectedValues.Select(d => d.SplitCamelCaseString(false)));
                // The derived list is the only expectation for the inline column, here and in both
                // drill-down checks.
                reportViewerPart.ReportViewer.GridView.AssertColumnValues("split_camel_case_inline_field", 2, SplitCamelCaseColumnExpectedValues.ToArray(), "Fail: Not getting expected values inside  split_camel_case_inline_field column on report displayed on reportViewerPart.");

                // switch from grid mode to matrix mode without refreshing report
                reportViewerPart.ReportViewer.ReportHeader.ClickOnConfigurationIcon().LoadView(ReportViewMode.Matrix);
                // The part is fetched again by id after the matrix switch.
                reportViewerPart = home.GetComponentByID<ReportViewerPart>(rvspId);

                // check for matrix view
                reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Matrix;
                // The spinner must clear before the matrix view is checked.
                reportViewerPart.ReportViewer.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.IsReportViewerPartLoaded(), $"'{pageName}' Page not loaded");
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.MatrixView.IsViewLoaded(), $"Report View not loaded with Matrix View");
                // Waits for the page spinner again before a matrix cell is clicked.
                home.WaitUntilSpinnerGone();


                // Now we will drill into an cell

                // click on any cell
                reportViewerPart.ReportViewer.MatrixView.ClickCellByRowAndColumnName("All Dimension", "Total");
                // The page spinner must clear after the cell click before the dialog model is
                // built.
                home.WaitUntilSpinnerGone();

                // drill-down view model and page
                DrillReportDialog drillReportDialog = new DrillReportDialog(home, "All Dimension x Total data");

                //// check wether on dialog Grid View is loaded properly when drilling form matrix view
                drillReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
                // Checks the dialog's report part before its grid.
                FrameworkUnitTestAssertion.Assert(drillReportDialog.ReportViewerPart.IsReportViewerPartLoaded(), $"Report is not loaded in Drilldown Dialog");
                // A drill from matrix view must open the dialog in grid view.
                FrameworkUnitTestAssertion.Assert(drillReportDialog.ReportViewerPart.GridView.IsViewLoaded(), "Fail : Drill Down dialog is not loaded with Grid View when drilling form matrix view");

                //check cell content
                drillReportDialog.ReportViewerPart.GridView.AssertColumnValues("split_camel_case_inline_field", 2, SplitCamelCaseColumnExpectedValues.ToArray(), "Fail: Not getting expected values inside  split_camel_case_inline_field column on report drill down dialog.", 5);
                //check row count
                FrameworkUnitTestAssertion.Assert(drillReportDialog.ReportViewerPart.GridView.GetDataRowsCount() == 5, $"Fail : Row data count does not match on the drill down report dialog, Expected row count: '5' but Getting: '{drillReportDialog.ReportViewerPart.GridView.GetDataRowsCount()}'");

                // click on refresh button and check
                drillReportDialog.ReportViewerPart.ReportHeader.ClickOnConfigurationIcon().Refresh();
                // The refresh goes through the dialog's own header, and its spinner must clear
                // before the checks.
                drillReportDialog.ReportViewerPart.WaitUntilSpinnerGone();
                // The mode is set to Grid again before the refreshed grid is read.
                drillReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
                // A failure after the refresh is reported with the 'second time' messages, so it
                // is told apart from the first open.
                FrameworkUnitTestAssertion.Assert(drillReportDialog.ReportViewerPart.IsReportViewerPartLoaded(), $"Report is not loaded in Drill down Dialog for the second time after clicking on the refresh");
                // Checks that the refreshed dialog is back in grid view before its values and row
                // count are checked again.
                FrameworkUnitTestAssertion.Assert(drillReportDialog.ReportViewerPart.GridView.IsViewLoaded(), "Fail : Drill Down dialog is not loaded with Grid View for the second time after clicking on the refresh");

                // check for split_camel_case_inline_field
                drillReportDialog.ReportViewerPart.GridView.AssertColumnValues("split_camel_case_inline_field", 2, SplitCamelCaseColumnExpectedValues.ToArray(), "Fail: After refreshing report drill down dialog not getting expected values inside  split_camel_case_inline_field column on report drill down dialog.", 5);
                //check row count
                FrameworkUnitTestAssertion.Assert(drillReportDialog.ReportViewerPart.GridView.GetDataRowsCount() == 5, $"Fail : Row data count does not match on the drill down report dialog after refreshing drill down report dialog, Expected row count: '5' but Getting: '{drillReportDialog.ReportViewerPart.GridView.GetDataRowsCount()}'");
            });
        }

        #endregion
    }
}
