/*
 * Selenium UI tests, run under NUnit, for the drill-down dialog that opens from a report's matrix
 * view. Each test follows the same path inside WebTestRunner.RunTest. It opens the home page,
 * finds the report viewer part by a fixed id and switches it to grid mode. It then runs a named
 * report from its row action, switches that report's dialog to the matrix view and clicks a matrix
 * cell, which opens a DrillReportDialog. The first two tests check row colours and row icons in
 * the drill grid; the third checks paging. Dialog objects are built again after each view change,
 * and dialogs are closed innermost first before the next report is run.
 */
using System;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.Report;
using JaltaTec.UnitTests.Web.PageModels.Report.Views;
using JaltaTec.UnitTests.Web.PageModels.Report;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium.Remote;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.DrillDownReport
{
    [TestFixture]
    partial class DrilldownReportTest : BaseUnitTest
    {


        /// <summary>
        /// Repeats the drill path for four reports in turn, reusing the same dialog variables each
        /// time. For each report it checks the colour of the row a rule applies to and the icon
        /// type drawn on two rows. The first report also checks the plain, selected and hovered row
        /// colours.
        /// </summary>
        [Test]
        public void RowColorAndIconsWithRuleTest()
        {
            // Every step inside this lambda uses the one driver that RunTest passes in, so all
            // four reports run in the same browser session.
            WebTestRunner.RunTest(driver =>
            {
                HomePage homePage = new HomePage(driver, RVSP_LIST_FOLDER_ID, GRID_VIEW_LIST_PAGE);
                // Waits up to five seconds for the portal spinner before any component is looked
                // up.
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
                // The same component id string is used by all three tests to reach the report
                // list.
                var reportViewerPart = homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
                // Grid mode is set first because ExecuteActionForRow and IsViewLoaded are both
                // reached through GridView.
                reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;

                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsViewLoaded(),
                    "Fail : RVSP : Grid view not loaded.");

                // Runs the row action named "Run Report" on the list row whose name is the
                // report's name. The dialog that opens is then found by that same name.
                reportViewerPart.ReportViewer.GridView.ExecuteActionForRow("ExpandedGridTestTwoReport", "Run Report");
                homePage.WaitUntilSpinnerGone();
                var expandedGridTestTwoReportDialog = new RunReportDialog(homePage, "ExpandedGridTestTwoReport");
                expandedGridTestTwoReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
                // ClickOnConfigurationIcon returns an object whose LoadView switches the report
                // dialog's view to Matrix.
                expandedGridTestTwoReportDialog.ReportViewerPart.ReportHeader.ClickOnConfigurationIcon()
                    .LoadView(ReportViewMode.Matrix);
                // The dialog object is created again after LoadView, so the steps that follow work
                // against the reloaded dialog rather than the instance from before the view
                // change.
                expandedGridTestTwoReportDialog = new RunReportDialog(homePage, "ExpandedGridTestTwoReport");
                expandedGridTestTwoReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Matrix;
                // Clicking the cell at row "All Dimension" and column "All Dimension" opens the
                // drill dialog. Its title is built as "row x column data", so here it is "All
                // Dimension x All Dimension data".
                expandedGridTestTwoReportDialog.ReportViewerPart.MatrixView.ClickCellByRowAndColumnName("All Dimension", "All Dimension");
                homePage.WaitUntilSpinnerGone();
                var drillReportDialog =
                    new DrillReportDialog(homePage, "All Dimension x All Dimension data");
                drillReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
                // Expected colours are written as rgba strings. ruleColor is reused for the rule
                // row of all four reports below.
                string alernateColor = "rgba(255, 255, 255, 1)";
                string hoverColor = "rgba(209, 237, 255, 1)";
                string selectColor = "rgba(255, 237, 219, 1)";
                string ruleColor = "rgba(146, 208, 80, 1)";
                string conditionalFormatingOnHoverColor = "rgba(0, 176, 240, 1)";
                // With nothing selected or hovered yet, row 1 is expected to show the alternate
                // row colour.
                drillReportDialog.ReportViewerPart.GridView.AssertRowBackgroundColor("1", alernateColor,
                    "Fail : Alternate row with rowID: 1 does not have expected background-color");
                // Row 1 is selected before row 0 is hovered. The pointer then ends on row 0, so
                // row 1 is seen in its selected state and row 0 in its hover state at the same
                // time.
                drillReportDialog.ReportViewerPart.GridView.SelectRowById("1");
                drillReportDialog.ReportViewerPart.GridView.HoverOnRowById("0");
                drillReportDialog.ReportViewerPart.GridView.AssertRowBackgroundColor("1", selectColor,
                    "Fail : Row does not have expected background-color when row is selected");
                drillReportDialog.ReportViewerPart.GridView.AssertRowBackgroundColor("0", hoverColor,
                    "Fail : Row does not have expected background-color when row is selected");
                // Row 2 is the row the rule applies to, so it carries ruleColor instead of the
                // plain row colour.
                drillReportDialog.ReportViewerPart.GridView.AssertRowBackgroundColor("2", ruleColor,
                    "Fail : Row does not have expected background-color.");
                // Selecting the rule row is expected to give the conditional-formatting colour,
                // not selectColor.
                drillReportDialog.ReportViewerPart.GridView.SelectRowById("2");
                drillReportDialog.ReportViewerPart.GridView.AssertRowBackgroundColor("2", conditionalFormatingOnHoverColor,
                    "Fail : Row does not have expected background-color when row is selected.");
                // Waits for the drill dialog's spinner before the icons are checked.
                drillReportDialog.ReportViewerPart.WaitUntilSpinnerGone();
                // Arguments are row id, icon type, failure message and expected icon colour. Here
                // row 2 should have a black circle and row 3 a white one.
                drillReportDialog.ReportViewerPart.GridView.CheckIconByIconType("2", RowIconType.Circle,
                    "Fail : Report : Row With ID 2 does not have Circle icon.", "rgba(0, 0, 0, 1)");
                drillReportDialog.ReportViewerPart.GridView.CheckIconByIconType("3", RowIconType.Circle,
                    "Fail : Report : Row With ID 2 does not have Circle icon.", "rgba(255, 255, 255, 1)");
                // The drill dialog is closed before the report dialog it was opened from, which
                // leaves the report list ready for the next row action.
                drillReportDialog.Close();
                expandedGridTestTwoReportDialog.CloseReportDialog();
                
                // Second report, following the same drill path; the variable named for the first
                // report is reused for this one.
                reportViewerPart.ReportViewer.GridView.ExecuteActionForRow("ExpandedGridTestThreeReport", "Run Report");
                homePage.WaitUntilSpinnerGone();
                expandedGridTestTwoReportDialog = new RunReportDialog(homePage, "ExpandedGridTestThreeReport");
                expandedGridTestTwoReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
                expandedGridTestTwoReportDialog.ReportViewerPart.ReportHeader.ClickOnConfigurationIcon()
                    .LoadView(ReportViewMode.Matrix);
                expandedGridTestTwoReportDialog = new RunReportDialog(homePage, "ExpandedGridTestThreeReport");
                expandedGridTestTwoReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Matrix;
                expandedGridTestTwoReportDialog.ReportViewerPart.MatrixView.ClickCellByRowAndColumnName("All Dimension", "All Dimension");
                homePage.WaitUntilSpinnerGone();
                drillReportDialog =
                    new DrillReportDialog(homePage, "All Dimension x All Dimension data");
                drillReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
                // Only the rule row's colour is checked for this report, with no checks of the
                // selection or hover colours.
                drillReportDialog.ReportViewerPart.GridView.AssertRowBackgroundColor("2", ruleColor,
                    "Fail : Row with Rule applied & rowID: 1 does not have expected background-color ");
                drillReportDialog.ReportViewerPart.GridView.SelectRowById("2");
                // The expected icon colours here use 255 as the fourth rgba component, where the
                // circle checks above used 1.
                drillReportDialog.ReportViewerPart.GridView.CheckIconByIconType("2", RowIconType.GhostCircle,
                    "Fail : Report : Row With ID 2 does not have Ghost Circle icon.", "rgba(0, 0, 0, 255)");
                drillReportDialog.ReportViewerPart.GridView.CheckIconByIconType("3", RowIconType.GhostCircle,
                    "Fail : Report : Row With ID 2 does not have Ghost Circle icon.", "rgba(255, 255, 255, 255)");
                drillReportDialog.Close();
                expandedGridTestTwoReportDialog.CloseReportDialog();
                
                // Third report, which is expected to draw image icons.
                reportViewerPart.ReportViewer.GridView.ExecuteActionForRow("ExpandedGridTestOneReport", "Run Report");
                homePage.WaitUntilSpinnerGone();
                expandedGridTestTwoReportDialog = new RunReportDialog(homePage, "ExpandedGridTestOneReport");
                expandedGridTestTwoReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
                expandedGridTestTwoReportDialog.ReportViewerPart.ReportHeader.ClickOnConfigurationIcon()
                    .LoadView(ReportViewMode.Matrix);
                expandedGridTestTwoReportDialog = new RunReportDialog(homePage, "ExpandedGridTestOneReport");
                expandedGridTestTwoReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Matrix;
                expandedGridTestTwoReportDialog.ReportViewerPart.MatrixView.ClickCellByRowAndColumnName("All Dimension", "All Dimension");
                homePage.WaitUntilSpinnerGone();
                drillReportDialog =
                    new DrillReportDialog(homePage, "All Dimension x All Dimension data");
                drillReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
                drillReportDialog.ReportViewerPart.GridView.AssertRowBackgroundColor("2", ruleColor,
                    "Fail : Row with Rule applied & rowID: 1 does not have expected background-color.");
                drillReportDialog.ReportViewerPart.GridView.SelectRowById("2");
                // string.Empty is passed as the colour because image icons are checked here
                // without an expected colour.
                drillReportDialog.ReportViewerPart.GridView.CheckIconByIconType("2", RowIconType.Image,
                    "Fail : Report : Row With ID 2 does not have Image icon style.", string.Empty);
                drillReportDialog.ReportViewerPart.GridView.CheckIconByIconType("3", RowIconType.Image,
                    "Fail : Report : Row With ID 2 does not have Image icon style.", string.Empty);
                drillReportDialog.Close();
                expandedGridTestTwoReportDialog.CloseReportDialog();
                
                // Fourth report. In its drill grid the rule applies to row 3, so the colour,
                // selection and icon checks below move down one row compared with the reports
                // above.
                reportViewerPart.ReportViewer.GridView.ExecuteActionForRow("MultiLevelSortedReport", "Run Report");
                homePage.WaitUntilSpinnerGone();
                expandedGridTestTwoReportDialog = new RunReportDialog(homePage, "MultiLevelSortedReport");
                expandedGridTestTwoReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
                expandedGridTestTwoReportDialog.ReportViewerPart.ReportHeader.ClickOnConfigurationIcon()
                    .LoadView(ReportViewMode.Matrix);
                expandedGridTestTwoReportDialog = new RunReportDialog(homePage, "MultiLevelSortedReport");
                expandedGridTestTwoReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Matrix;
                expandedGridTestTwoReportDialog.ReportViewerPart.MatrixView.ClickCellByRowAndColumnName("All Dimension", "All Dimension");
                homePage.WaitUntilSpinnerGone();
                drillReportDialog =
                    new DrillReportDialog(homePage, "All Dimension x All Dimension data");
                drillReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
                drillReportDialog.ReportViewerPart.GridView.AssertRowBackgroundColor("3", ruleColor,
                    "Fail : Row with Rule applied & rowID: 1 does not have expected background-color.");
                drillReportDialog.ReportViewerPart.GridView.SelectRowById("3");
                // RowIconType.None is checked on rows 3 and 4, still with an expected colour for
                // each.
                drillReportDialog.ReportViewerPart.GridView.CheckIconByIconType("3", RowIconType.None,
                    "Fail : Report : Row With ID 2 does not have No icon style.", "rgba(0, 0, 0, 1)");
                drillReportDialog.ReportViewerPart.GridView.CheckIconByIconType("4", RowIconType.None,
                    "Fail : Report : Row With ID 2 does not have No icon style.", "rgba(255, 255, 255, 1)");
                drillReportDialog.Close();
                // Closing both dialogs at the end leaves the list page as it was at the start of
                // the test.
                expandedGridTestTwoReportDialog.CloseReportDialog();
            });
        }
        
        /// <summary>
        /// Text Case : To verify image icon in conditional formattiong
        /// </summary>
        [Test]
        public void RowIconWithIconFlowTest()
        {
            // Takes the same drill path as the test above for one report only, then checks a
            // single image icon on row 2.
            WebTestRunner.RunTest(driver =>
            {
                HomePage homePage = new HomePage(driver, RVSP_LIST_FOLDER_ID, GRID_VIEW_LIST_PAGE);
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
                var reportViewerPart = homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
                reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;

                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsViewLoaded(),
                    "Fail : RVSP : Grid view not loaded.");

                // The report dialog is found by the same name that was passed to the row action.
                reportViewerPart.ReportViewer.GridView.ExecuteActionForRow("IconFlowTestReport", "Run Report");
                homePage.WaitUntilSpinnerGone();
                var expandedGridTestTwoReportDialog = new RunReportDialog(homePage, "IconFlowTestReport");
                expandedGridTestTwoReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
                expandedGridTestTwoReportDialog.ReportViewerPart.ReportHeader.ClickOnConfigurationIcon()
                    .LoadView(ReportViewMode.Matrix);
                // Rebuilt after LoadView so the following matrix click targets the reloaded
                // dialog.
                expandedGridTestTwoReportDialog = new RunReportDialog(homePage, "IconFlowTestReport");
                expandedGridTestTwoReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Matrix;
                expandedGridTestTwoReportDialog.ReportViewerPart.MatrixView.ClickCellByRowAndColumnName("All Dimension", "All Dimension");
                homePage.WaitUntilSpinnerGone();
                var drillReportDialog =
                    new DrillReportDialog(homePage, "All Dimension x All Dimension data");
                drillReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
                // Image icons are checked without a colour, so string.Empty is passed.
                drillReportDialog.ReportViewerPart.GridView.CheckIconByIconType("2", RowIconType.Image,
                    "Fail : Report : Row With ID 2 does not have Image icon style.", string.Empty);
            });
        }
        
        /// <summary>
        /// Checks paging in the drill grid of a report whose name says two rows per page. The drill
        /// is opened from the "Total" row, and the test walks Next, Previous, a page number, First
        /// and Last. The home page here is opened with FOLDER_ID rather than the folder id used by
        /// the two tests above.
        /// </summary>
        [Test]
        public void PaginationTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                HomePage homePage = new HomePage(driver, FOLDER_ID, GRID_VIEW_LIST_PAGE);
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
                var reportViewerPart = homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
                reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                // rowName is both the list row to act on and the title used to find the report
                // dialog.
                string rowName = "ReportWithTwoRowsPerPage";
                reportViewerPart.ReportViewer.GridView.ExecuteActionForRow(rowName, "Run Report");
                homePage.WaitUntilSpinnerGone();

                var dialog = new RunReportDialog(homePage, rowName);
                dialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
                // The spinner wait comes before the dialog is rebuilt and before the configuration
                // icon is clicked.
                dialog.ReportViewerPart.WaitUntilSpinnerGone();
                dialog = new RunReportDialog(homePage, rowName);
                dialog.ReportViewerPart.ReportHeader.ClickOnConfigurationIcon()
                    .LoadView(ReportViewMode.Matrix);
                dialog.ReportViewerPart.WaitUntilSpinnerGone();
                dialog.ReportViewerPart.ReportViewMode = ReportViewMode.Matrix;
                // The drill title follows "row x column data", so clicking row "Total" in column
                // "All Dimension" gives "Total x All Dimension data".
                dialog.ReportViewerPart.MatrixView.ClickCellByRowAndColumnName("Total", "All Dimension");
                dialog.ReportViewerPart.WaitUntilSpinnerGone();
                var drillReportDialog =
                    new DrillReportDialog(homePage, "Total x All Dimension data");
                drillReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;

                // Waits up to four seconds for two data rows. The interpolated message is an
                // argument, so GetDataRowsCount runs on every call, after the wait returns and
                // whether or not the assertion fails.
                FrameworkUnitTestAssertion.Assert(drillReportDialog.ReportViewerPart.GridView.MatchDataRowsCountWithWait(2, TimeSpan.FromSeconds(4)),
                    $"Fail: Drill Dialog : Data row count does not match when rows per page is set to two. Expected row count: 2 but getting: {drillReportDialog.ReportViewerPart.GridView.GetDataRowsCount()}");
                
                // Checks that paging controls are displayed for a two-row page size.
                FrameworkUnitTestAssertion.Assert(drillReportDialog.ReportViewerPart.HasPagingControlsDisplayed(2), "Fail : Drill Dialog : Pagination controls not displayed");
                // The second argument, 5, matches the total shown in the paging text below.
                FrameworkUnitTestAssertion.Assert(drillReportDialog.ReportViewerPart.HasPageActive(1,5), "Fail : Drill Dialog : First page is not active by default");
                // Expected "First Name" values for the first page, in display order.
                var firstPageData = new string[] { "Marta", "Stefan" };
                string firstColumName = "First Name";
                drillReportDialog.ReportViewerPart.GridView.AssertColumnValues(firstColumName, 0, firstPageData, $"Fail : Drill Dialog : column '{firstColumName}' values not matching for first page");
                // Page p shows rows 2p-1 to the smaller of 2p and 5. That gives 1-2 here, 3-4 on
                // page 2 and 5-5 on page 3.
                drillReportDialog.ReportViewerPart.AssertPagingText("Showing 1-2 of 5", "Fail : Drill Dialog : Pagination text is not matching with expected text on first page");

                // Next moves from page 1 to page 2. The spinner wait lets the new page load before
                // its values are read.
                drillReportDialog.ReportViewerPart.NavigateGridPage(GridNavigation.Next);
                drillReportDialog.ReportViewerPart.WaitUntilSpinnerGone();
                var secondPageData = new string[] { "Anton", "Arvid" };
                drillReportDialog.ReportViewerPart.GridView.AssertColumnValues(firstColumName, 0, secondPageData, $"Fail: Drill Dialog : {firstColumName} column values not matching for second page when clicked on the next button of the page bar");
                FrameworkUnitTestAssertion.Assert(drillReportDialog.ReportViewerPart.GridView.MatchDataRowsCountWithWait(2, TimeSpan.FromSeconds(4)),
                    $"Fail: RVSP : Data row count does not match when rows when navigating via next page button. Expected row count: 2 but getting: {drillReportDialog.ReportViewerPart.GridView.GetDataRowsCount()}");
                // After Next, page 2 of the same 5 is expected to be active.
                FrameworkUnitTestAssertion.Assert(drillReportDialog.ReportViewerPart.HasPageActive(2, 5), "Fail : Drill Dialog : second page is not active when navigated to it by using Next button");
                drillReportDialog.ReportViewerPart.AssertPagingText("Showing 3-4 of 5", "Fail : Drill Dialog : Pagination text is not matching with expected text on second page");

                // Previous returns to page 1, so the first-page names are expected again; the row
                // count is not rechecked at this step.
                drillReportDialog.ReportViewerPart.NavigateGridPage( GridNavigation.Previous);
                drillReportDialog.ReportViewerPart.WaitUntilSpinnerGone();
                drillReportDialog.ReportViewerPart.GridView.AssertColumnValues(firstColumName, 0, firstPageData, $"Fail: Drill Dialog : Column '{firstColumName}' values not matching for first page when navigating from second page using previous button of the page bar");
                FrameworkUnitTestAssertion.Assert(drillReportDialog.ReportViewerPart.HasPageActive(1, 5), "Fail : Drill Dialog : first page is not active when navigated to it by using Previous button");

                // Jumps straight to page 3 by its number. With 5 rows and 2 per page, the last
                // page holds 5 - 2*2 = 1 row.
                drillReportDialog.ReportViewerPart.NavigateToGridPageNumber(3);
                drillReportDialog.ReportViewerPart.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(
                    drillReportDialog.ReportViewerPart.GridView.MatchDataRowsCountWithWait(1, TimeSpan.FromSeconds(4)),
                    $"Fail: Drill Dialog : Data row count does not match when navigating to last page when clicked on the page number directly on the page, Expected row count: 2 but getting: {drillReportDialog.ReportViewerPart.GridView.GetDataRowsCount()}");
                // The single name expected on the last page.
                var thirdPageData = new string[] { "Anton" };
                drillReportDialog.ReportViewerPart.GridView.AssertColumnValues(firstColumName, 0, thirdPageData, $"Fail : {firstColumName} column values not matching for third page");
                FrameworkUnitTestAssertion.Assert(drillReportDialog.ReportViewerPart.HasPageActive(3, 5), "Fail : Drill Dialog : Third page is not active when navigated to it by clicking on its link");
                // No spinner wait follows this navigation. The next check uses the HasPageActive
                // overload that takes a GridPage value instead of a page number.
                drillReportDialog.ReportViewerPart.NavigateGridPage(GridNavigation.FirstPage);

                FrameworkUnitTestAssertion.Assert(drillReportDialog.ReportViewerPart.HasPageActive(GridPage.FirstPage), "Fail : Drill Dialog : third page is not active when navigated to it by clicking on its link");
                // With three pages, Last lands on page 3, so the values and paging text checked
                // below match those of page 3.
                drillReportDialog.ReportViewerPart.NavigateGridPage(GridNavigation.LastPage);

                FrameworkUnitTestAssertion.Assert(drillReportDialog.ReportViewerPart.HasPageActive(GridPage.LastPage), "Fail : Drill Dialog : third page is not active when navigated to it by clicking on its link");
                drillReportDialog.ReportViewerPart.GridView.AssertColumnValues(firstColumName, 0, thirdPageData, $"Fail : Drill Dialog : column '{firstColumName}' values not matching for Last page");
                // The last page shows only row 5, so the range reads 5-5.
                drillReportDialog.ReportViewerPart.AssertPagingText("Showing 5-5 of 5", "Fail : Drill Dialog : Pagination text is not matching with expected text on second page");
            });
        }
    }
}
