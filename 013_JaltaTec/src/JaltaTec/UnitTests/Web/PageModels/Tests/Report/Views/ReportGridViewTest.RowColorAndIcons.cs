/*
 * Browser tests for the report grid, all part of the partial ReportGridViewTest class. Each test
 * runs inside WebTestRunner.RunTest, which hands it a driver; the test opens a folder's home page,
 * switches a report viewer part on it to grid mode and runs a named report from that grid through
 * its "Run Report" row action. The report then opens in a RunReportDialog, whose own viewer part
 * is set to grid mode before its rows are hovered, selected and checked for colors, icons, row
 * numbers or paging. Tests that run several reports reuse one home-page viewer and close each
 * dialog before running the next. Where a try/finally is used, the header reset in the finally
 * block acts on whichever dialog the variable last held.
 */
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.Report;
using JaltaTec.UnitTests.Web.PageModels.Report.Views;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using System;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Report.Views
{
    internal partial class ReportGridViewTest : BaseUnitTest
    {
        /// <summary>
        /// Checks rule-driven row colors and icons over four reports: the first for default, hover,
        /// selected and rule colors plus circle icons, then one report each for the ghost-circle,
        /// image and no-icon styles.
        /// </summary>
        [Test]
        public void RowColorAndIconsWithRuleTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                // The home page, its spinner wait and the viewer part lookup form the setup that
                // every test in this file repeats, so the report row is looked up by name in a
                // loaded grid.
                var homepage = new HomePage(driver, GRID_VIEW_FOLDER_ID);
                homepage.WaitForPortalSpinner();
                var reportViewerPart = homepage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e").SetMode(ReportViewMode.Grid);

                reportViewerPart.ReportViewer.WaitUntilSpinnerGone();

                string reportName = "ExpandedGridTestTwoReport";
                // The outer grid row named reportName launches the report, and the dialog object
                // below is built with the same name.
                reportViewerPart.ReportViewer.GridView.ExecuteActionForRow(reportName, "Run Report");

                var runReportPage = new RunReportDialog(homepage, reportName);
                // Setting the dialog's own viewer to grid mode is separate from the home-page
                // SetMode call; all row assertions below go through the GridView of this dialog
                // viewer.
                runReportPage.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;

                // Everything that can fail after the dialog opens sits in the try, so the header
                // reset in finally still runs when an assertion throws.
                try
                {
                    #region assert row color
                    // The expected colors are kept as rgba text and passed as strings to
                    // AssertRowBackgroundColor; only expectedMatchedRuleColor is reused by the
                    // later reports.
                    string expectedDefaultColor = "rgba(255, 255, 255, 1)";
                    string expectedHoverColor = "rgba(209, 237, 255, 1)";
                    string expectedSelectedColor = "rgba(255, 237, 219, 1)";
                    string expectedMatchedRuleColor = "rgba(146, 208, 80, 1)";
                    string expectedSelectedMatchedRuleColor = "rgba(0, 176, 240, 1)";

                    // The pointer is parked on row 0 first so that row 1 is checked while not
                    // hovered; a pointer left over row 1 would give the hover color instead of the
                    // default.
                    runReportPage.ReportViewerPart.GridView.HoverOnRowById("0");
                    runReportPage.ReportViewerPart.GridView.AssertRowBackgroundColor("1", expectedDefaultColor, "Fail : Alternate row with rowID: 1 does not have expected background-color");

                    // Selecting row 1 changes its state; the next hover moves the pointer back to
                    // row 0, so row 1 shows the selected color rather than a hover color, and row
                    // 0 can be checked for the hover color in the same step.
                    runReportPage.ReportViewerPart.GridView.SelectRowById("1");

                    runReportPage.ReportViewerPart.GridView.HoverOnRowById("0");
                    runReportPage.ReportViewerPart.GridView.AssertRowBackgroundColor("1", expectedSelectedColor, "Fail : Row does not have expected background-color when row is selected");

                    runReportPage.ReportViewerPart.GridView.AssertRowBackgroundColor("0", expectedHoverColor, "Fail : Row does not have expected background-color when row is selected");
                    // Row 2 matches the report's rule while unselected, so it shows the rule
                    // color; selecting it below swaps that for the separate selected-plus-rule
                    // color, giving two distinct colors for the same row.
                    runReportPage.ReportViewerPart.GridView.AssertRowBackgroundColor("2", expectedMatchedRuleColor, "Fail : Row does not have expected background-color.");

                    runReportPage.ReportViewerPart.GridView.SelectRowById("2");
                    runReportPage.ReportViewerPart.GridView.AssertRowBackgroundColor("2", expectedSelectedMatchedRuleColor, "Fail : Row does not have expected background-color when row is selected.");
                    #endregion

                    // Waits for the dialog viewer to settle after the selections, before the icon
                    // checks.
                    runReportPage.ReportViewerPart.WaitUntilSpinnerGone();
                    #region assert row icons
                    // The last argument is the expected icon color; rows 2 and 3 carry the same
                    // icon type with different colors. The image-icon checks further down pass no
                    // color.
                    runReportPage.ReportViewerPart.GridView.CheckIconByIconType("2", RowIconType.Circle, "Fail : Report : Row With ID 2 does not have Circle icon.", "rgba(0, 0, 0, 1)");
                    runReportPage.ReportViewerPart.GridView.CheckIconByIconType("3", RowIconType.Circle, "Fail : Report : Row With ID 3 does not have Circle icon.", "rgba(255, 255, 255, 1)");
                    #endregion

                    // The dialog is closed before the next report is run from the same home-page
                    // viewer, which is reused rather than rebuilt for each report.
                    runReportPage.CloseReportDialog();

                    reportName = "ExpandedGridTestThreeReport";
                    reportViewerPart.ReportViewer.GridView.ExecuteActionForRow(reportName, "Run Report");

                    // runReportPage is reassigned for each report, so the finally block resets the
                    // header of the last dialog opened, not the first.
                    runReportPage = new RunReportDialog(homepage, reportName);
                    runReportPage.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;

                    // Row 0 is selected first so that row 2 is checked for its rule color while
                    // another row holds the selection; row 2 is then selected for the icon checks.
                    runReportPage.ReportViewerPart.GridView.SelectRowById("0");
                    runReportPage.ReportViewerPart.GridView.AssertRowBackgroundColor("2", expectedMatchedRuleColor, "Fail : Row with Rule applied & rowID: 1 does not have expected background-color ");

                    runReportPage.ReportViewerPart.GridView.SelectRowById("2");

                    // Ghost-circle checks on rows 2 and 3, each with a different expected color
                    // string.
                    runReportPage.ReportViewerPart.GridView.CheckIconByIconType("2", RowIconType.GhostCircle, "Fail : Report : Row With ID 2 does not have Ghost Circle icon.", "rgba(0, 0, 0, 255)");
                    runReportPage.ReportViewerPart.GridView.CheckIconByIconType("3", RowIconType.GhostCircle, "Fail : Report : Row With ID 2 does not have Ghost Circle icon.", "rgba(255, 255, 255, 255)");

                    runReportPage.CloseReportDialog();

                    // The third report follows the same pattern with image icons, and calls
                    // CheckIconByIconType without a color.
                    reportName = "ExpandedGridTestOneReport";
                    reportViewerPart.ReportViewer.GridView.ExecuteActionForRow(reportName, "Run Report");

                    runReportPage = new RunReportDialog(homepage, reportName);
                    runReportPage.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;

                    runReportPage.ReportViewerPart.GridView.SelectRowById("0");
                    runReportPage.ReportViewerPart.GridView.AssertRowBackgroundColor("2", expectedMatchedRuleColor, "Fail : Row with Rule applied & rowID: 1 does not have expected background-color.");

                    runReportPage.ReportViewerPart.GridView.SelectRowById("2");
                    runReportPage.ReportViewerPart.GridView.CheckIconByIconType("2", RowIconType.Image, "Fail : Report : Row With ID 2 does not have Image icon style.");
                    runReportPage.ReportViewerPart.GridView.CheckIconByIconType("3", RowIconType.Image, "Fail : Report : Row With ID 2 does not have Image icon style.");

                    runReportPage.CloseReportDialog();

                    // In the fourth report the row ids shift by one: row 1 is selected, row 3
                    // carries the rule color, and rows 3 and 4 are checked for the no-icon style.
                    reportViewerPart.ReportViewer.GridView.ExecuteActionForRow("MultiLevelSortedReport", "Run Report");

                    runReportPage = new RunReportDialog(homepage, "MultiLevelSortedReport");
                    runReportPage.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
                    runReportPage.ReportViewerPart.GridView.SelectRowById("1");
                    runReportPage.ReportViewerPart.GridView.AssertRowBackgroundColor("3", expectedMatchedRuleColor, "Fail : Row with Rule applied & rowID: 1 does not have expected background-color.");

                    runReportPage.ReportViewerPart.GridView.SelectRowById("3");
                    runReportPage.ReportViewerPart.GridView.CheckIconByIconType("3", RowIconType.None, "Fail : Report : Row With ID 2 does not have No icon style.", "rgba(0, 0, 0, 1)");
                    runReportPage.ReportViewerPart.GridView.CheckIconByIconType("4", RowIconType.None, "Fail : Report : Row With ID 2 does not have No icon style.", "rgba(255, 255, 255, 1)");
                }
                finally
                {
                    // Runs whether or not an assertion above throws, and acts on the dialog held
                    // in runReportPage at that moment.
                    runReportPage.ReportViewerPart.ReportHeader.CheckReportHeaderDialogAndReset();
                }
            });
        }

        /// <summary>
        /// Checks the colors a color flow sets on row 4, in both its unselected and selected
        /// states, against row 2, which keeps the default background and foreground; unlike the
        /// rule test, it checks foreground colors as well.
        /// </summary>
        [Test]
        public void RowColorWithColorFlowTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                var homepage = new HomePage(driver, GRID_VIEW_FOLDER_ID);
                homepage.WaitForPortalSpinner();
                var reportViewerPart = homepage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e").SetMode(ReportViewMode.Grid);
                reportViewerPart.ReportViewer.WaitUntilSpinnerGone();

                string reportName = "ColorFlowTestReport";
                reportViewerPart.ReportViewer.GridView.ExecuteActionForRow(reportName, "Run Report");
                // An extra spinner wait on the home page after launching the report, before the
                // dialog object is built.
                homepage.WaitForPortalSpinner();

                var runReportPage = new RunReportDialog(homepage, reportName);
                runReportPage.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
                runReportPage.WaitUntilSpinnerGone();

                // These load checks sit before the try, so a report that fails to load ends the
                // test without the header reset in finally.
                FrameworkUnitTestAssertion.Assert(runReportPage.ReportViewerPart.IsReportViewerPartLoaded(), "'" + reportName + "' report not loaded");
                FrameworkUnitTestAssertion.Assert(runReportPage.ReportViewerPart.GridView.IsViewLoaded(), "Report not loaded with Grid View");

                try
                {
                    runReportPage.ReportViewerPart.GridView.AssertRowBackgroundColor("2", "rgba(255, 255, 255, 1)", "Fail : Non selected row with ID '2' does not have expected (default) background color");
                    runReportPage.ReportViewerPart.GridView.AssertRowForegroundColor("2", "rgba(0, 0, 0, 1)", "Fail : Non selected row with ID '2' does not have expected (default) foreground color");

                    // Row 2 is selected and the pointer is then moved to row 3, so row 2 is
                    // checked in its selected state without hover.
                    runReportPage.ReportViewerPart.GridView.SelectRowById("2");
                    runReportPage.ReportViewerPart.GridView.HoverOnRowById("3");
                    runReportPage.ReportViewerPart.GridView.AssertRowBackgroundColor("2", "rgba(255, 237, 219, 1)", "Fail : Selected row with ID '2' does not have expected (default) background color");
                    runReportPage.ReportViewerPart.GridView.AssertRowForegroundColor("2", "rgba(0, 0, 0, 1)", "Fail : Selected row with ID '2' does not have expected (default) foreground color");

                    // Row 4 is unselected here, and its flow-set colors differ from the default
                    // pair checked on row 2; selecting it below gives a second, different color
                    // pair.
                    runReportPage.ReportViewerPart.GridView.AssertRowBackgroundColor("4", "rgba(255, 64, 64, 1)", "Fail : Row with Color Flow applied & rowID: 1 does not have expected background-color ");
                    runReportPage.ReportViewerPart.GridView.AssertRowForegroundColor("4", "rgba(255, 255, 255, 1)", "Fail : Row with Color Flow applied & rowID: 1 does not have expected foreground-color ");

                    runReportPage.ReportViewerPart.GridView.SelectRowById("4");

                    runReportPage.ReportViewerPart.GridView.AssertRowBackgroundColor("4", "rgba(112, 48, 160, 1)", "Fail : Row with Color Flow applied & rowID: 1 does not have expected background-color ");
                    runReportPage.ReportViewerPart.GridView.AssertRowForegroundColor("4", "rgba(255, 255, 0, 1)", "Fail : Row with Color Flow applied & rowID: 1 does not have expected foreground-color ");
                }
                finally
                {
                    runReportPage.ReportViewerPart.ReportHeader.CheckReportHeaderDialogAndReset();
                    // After the header reset, the dialog viewer is put back into grid mode.
                    runReportPage.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
                }
            });
        }

        /// <summary>
        /// Runs the icon-flow report and checks a single row for an image icon; there is no
        /// try/finally, so no header reset follows.
        /// </summary>
        [Test]
        public void RowIconWithIconFlowTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                var homepage = new HomePage(driver, GRID_VIEW_FOLDER_ID);
                homepage.WaitForPortalSpinner();
                var reportViewerPart = homepage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e").SetMode(ReportViewMode.Grid);
                reportViewerPart.ReportViewer.WaitUntilSpinnerGone();

                string reportName = "IconFlowTestReport";
                reportViewerPart.ReportViewer.GridView.ExecuteActionForRow(reportName, "Run Report");

                var runReportPage = new RunReportDialog(homepage, reportName);
                runReportPage.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;

                runReportPage.ReportViewerPart.GridView.CheckIconByIconType("2", RowIconType.Image, "Fail : Report : Row With ID 2 does not have Image icon style.");
            });
        }

        /// <summary>
        /// Checks row numbering on a report that has it turned on, then asserts that the numbering
        /// column is absent on a second report.
        /// </summary>
        [Test]
        public void RowNumberingTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                var homepage = new HomePage(driver, GRID_VIEW_FOLDER_ID);
                homepage.WaitForPortalSpinner();
                var reportViewerPart = homepage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e").SetMode(ReportViewMode.Grid);
                reportViewerPart.ReportViewer.WaitUntilSpinnerGone();

                string reportName = "StudioSettingTestReport";
                reportViewerPart.ReportViewer.GridView.ExecuteActionForRow(reportName, "Run Report");

                var runReportPage = new RunReportDialog(homepage, reportName);
                runReportPage.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
                FrameworkUnitTestAssertion.Assert(runReportPage.ReportViewerPart.IsReportViewerPartLoaded(), "'" + reportName + "' report not loaded");
                FrameworkUnitTestAssertion.Assert(runReportPage.ReportViewerPart.GridView.IsViewLoaded(), "Report not loaded with Grid View");

                #region assert rownumbers
                string columnName = "No";
                string[] rowNumbers = new[] { "1", "2", "3", "4", "5" };
                // Expects the numbering column to read 1 to 5 in order; columnName is used only in
                // the failure message.
                runReportPage.ReportViewerPart.GridView.AssertRowNumbers(rowNumbers, "Fail: Row numeration not working on report viewer, column : " + columnName + " values does not match with expected values.");
                #endregion

                #region assert Report viewer dialog with Row Numbering settling off in Report
                runReportPage.CloseReportDialog();

                // After the dialog closes, the home page and viewer part are built again from the
                // driver rather than reused, unlike in the rule test.
                homepage = new HomePage(driver, GRID_VIEW_FOLDER_ID);
                homepage.WaitForPortalSpinner();
                reportViewerPart = homepage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e").SetMode(ReportViewMode.Grid);
                reportViewerPart.ReportViewer.WaitUntilSpinnerGone();

                reportName = "New Grid Selected Row Style Report";
                reportViewerPart.ReportViewer.GridView.ExecuteActionForRow(reportName, "Run Report");

                homepage.WaitUntilSpinnerGone();
                runReportPage = new RunReportDialog(homepage, reportName);
                runReportPage.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
                FrameworkUnitTestAssertion.Assert(runReportPage.ReportViewerPart.IsReportViewerPartLoaded(), "Report with row numeration disable not loaded");
                // Negated check: passes only when HasNumberingColumn returns false.
                FrameworkUnitTestAssertion.Assert(!runReportPage.ReportViewerPart.GridView.HasNumberingColumn(), "Fail: Column with row numbers should not be present as row numeration settling is set to be false");
                #endregion
            });
        }

        /// <summary>
        /// Walks a paged grid with two rows per page over five rows: 5 / 2 rounded up gives three
        /// pages, showing rows 1-2, 3-4 and 5-5.
        /// </summary>
        [Test]
        public void PaginationTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                //pagination folder
                var homepage = new HomePage(driver, "a2f90638-e183-11e7-b04a-902b34bb47a3");
                // The paging test opens a different folder from the other tests, passed as an ID
                // string, but finds the viewer part by the same component ID.
                homepage.WaitForPortalSpinner();
                var reportViewerPart = homepage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e").SetMode(ReportViewMode.Grid);
                reportViewerPart.ReportViewer.WaitUntilSpinnerGone();

                string reportName = "ReportWithTwoRowsPerPage";
                reportViewerPart.ReportViewer.GridView.ExecuteActionForRow(reportName, "Run Report");

                var runReportPage = new RunReportDialog(homepage, reportName);
                runReportPage.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;

                FrameworkUnitTestAssertion.Assert(runReportPage.ReportViewerPart.IsReportViewerPartLoaded(), "'" + reportName + "' report not loaded");
                FrameworkUnitTestAssertion.Assert(runReportPage.ReportViewerPart.GridView.IsViewLoaded(), "Report not loaded with Grid View");

                // A shared timeout: each row-count check is given up to four seconds through
                // MatchDataRowsCountWithWait.
                var waitTimeSpan = TimeSpan.FromSeconds(4);

                string[] firstPageExpectedColumnValues = new[] { "Alice", "Bob" };

                string firstColumn = "First Name";

                #region First Page
                // The interpolated failure message is built before Assert is called, so
                // GetDataRowsCount is read on every call, whether the check passes or not, and may
                // be read at a different moment than the count that was matched.
                FrameworkUnitTestAssertion.Assert(runReportPage.ReportViewerPart.GridView.MatchDataRowsCountWithWait(2, waitTimeSpan),
                        $"Fail: Data row count does not match when rows per page is set to two. Expected row count: 2 but getting: {runReportPage.ReportViewerPart.GridView.GetDataRowsCount()}");

                FrameworkUnitTestAssertion.Assert(runReportPage.ReportViewerPart.HasPagingControlsDisplayed(2), "Fail : Pagination controls not displayed");
                // HasPageActive takes the page number and 5, the same second value on every
                // numbered page check in this test.
                FrameworkUnitTestAssertion.Assert(runReportPage.ReportViewerPart.HasPageActive(1, 5), "Fail : First page is not active by default");

                // Values are read from the column named "First Name", with 0 passed on every
                // AssertColumnValues call in this test.
                runReportPage.ReportViewerPart.GridView.AssertColumnValues(firstColumn, 0, firstPageExpectedColumnValues, "Fail : Column '" + firstColumn + "' values not matching for first page");
                // The paging text for page one: rows 1 to 2 out of five.
                runReportPage.ReportViewerPart.AssertPagingText("Showing 1-2 of 5", "Fail : Pagination text is not matching with expected text on first page");
                #endregion

                #region 2nd data page
                // Each navigation is followed by a spinner wait before that page's values are
                // read.
                runReportPage.ReportViewerPart.NavigateGridPage(GridNavigation.Next);
                runReportPage.ReportViewerPart.WaitUntilSpinnerGone();

                string[] secondPageExpectedColumnValues = new[] { "Carol", "Dave" };

                runReportPage.ReportViewerPart.GridView.AssertColumnValues(firstColumn, 0, secondPageExpectedColumnValues, "Fail: " + firstColumn + " column values not matching for second page when clicked on the next button of the page bar");
                FrameworkUnitTestAssertion.Assert(runReportPage.ReportViewerPart.GridView.MatchDataRowsCountWithWait(2, waitTimeSpan), $"Fail: Data row count does not match when rows when navigating via next page button. Expected row count: 2 but getting: {runReportPage.ReportViewerPart.GridView.GetDataRowsCount()}");
                FrameworkUnitTestAssertion.Assert(runReportPage.ReportViewerPart.HasPageActive(2, 5), "Fail : Second page is not active when navigated to it by using Next button");
                runReportPage.ReportViewerPart.AssertPagingText("Showing 3-4 of 5", "Fail : Pagination text is not matching with expected text on second page");
                #endregion

                #region 1st data page by clicking on Previous
                // Going back with Previous must bring back the same first-page names that were
                // checked earlier.
                runReportPage.ReportViewerPart.NavigateGridPage(GridNavigation.Previous);
                runReportPage.ReportViewerPart.WaitUntilSpinnerGone();
                runReportPage.ReportViewerPart.GridView.AssertColumnValues(firstColumn, 0, firstPageExpectedColumnValues, "Fail: Column '" + firstColumn + "' values not matching for first page when navigating from second page using previous button of the page bar");
                FrameworkUnitTestAssertion.Assert(runReportPage.ReportViewerPart.HasPageActive(1, 5), "Fail : First page is not active when navigated to it by using Previous button");
                #endregion

                #region 3rd data page by clicking on page number
                runReportPage.ReportViewerPart.NavigateToGridPageNumber(3);
                runReportPage.ReportViewerPart.WaitUntilSpinnerGone();
                // The last page holds one row, because five rows leave one after two full pages of
                // two.
                FrameworkUnitTestAssertion.Assert(runReportPage.ReportViewerPart.GridView.MatchDataRowsCountWithWait(1, waitTimeSpan), $"Fail: Data row count does not match when navigating to last page when clicked on the page number directly on the page, Expected row count: 2 but getting: {runReportPage.ReportViewerPart.GridView.GetDataRowsCount()}");
                string[] thirdPageExpectedColumnValues = new[] { "Carol" };
                runReportPage.ReportViewerPart.GridView.AssertColumnValues(firstColumn, 0, thirdPageExpectedColumnValues, "Fail : " + firstColumn + " column values not matching for third page");
                FrameworkUnitTestAssertion.Assert(runReportPage.ReportViewerPart.HasPageActive(3, 5), "Fail : Third page is not active when navigated to it by clicking on its link");
                #endregion

                #region first and last page by clicking on page number
                // The FirstPage and LastPage checks use the GridPage overload of HasPageActive
                // rather than page numbers.
                runReportPage.ReportViewerPart.NavigateGridPage(GridNavigation.FirstPage);
                FrameworkUnitTestAssertion.Assert(runReportPage.ReportViewerPart.HasPageActive(GridPage.FirstPage), "Fail : Third page is not active when navigated to it by clicking on its link");
                runReportPage.ReportViewerPart.NavigateGridPage(GridNavigation.LastPage);
                FrameworkUnitTestAssertion.Assert(runReportPage.ReportViewerPart.HasPageActive(GridPage.LastPage), "Fail : Third page is not active when navigated to it by clicking on its link");

                runReportPage.ReportViewerPart.GridView.AssertColumnValues(firstColumn, 0, thirdPageExpectedColumnValues, "Fail : column '" + firstColumn + "' values not matching for Last page");
                // "Showing 5-5 of 5": the last page starts and ends at row 5.
                runReportPage.ReportViewerPart.AssertPagingText("Showing 5-5 of 5", "Fail : Pagination text is not matching with expected text on second page");
                #endregion
            });
        }
    }
}
