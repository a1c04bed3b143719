/*
 * Drives a browser through the grid view of a report viewer on a shared test page and checks how
 * it pages. Each test opens the page inside WebTestRunner.RunTest, which hands the delegate a
 * RemoteWebDriver. It then finds the report viewer part by a fixed component ID and switches it to
 * grid mode. PaginationTest moves between pages with the Next, Previous, page-number, first-page
 * and last-page controls, and after each move checks the row count, the First Name values, the
 * active page and the paging text. PaginationWithSearch searches through the report header, checks
 * how rows and paging controls react, and resets the header in a finally block.
 */
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;
using System;
using System.Linq;
using JaltaTec.UnitTests.Web.PageModels.Report;
using JaltaTec.UnitTests.Web.PageModels;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Report.Views
{
    [TestFixture]
    public partial class GridViewTest : BaseUnitTest
    {

        /// <summary>
        /// The checks in this test depend on each other in order: each navigation starts from the
        /// page the previous step left active, so reordering steps changes which rows and paging
        /// text are expected.
        /// </summary>
        [Test]
        public void PaginationTest()
        {
            // The folder ID and page name together pick the page HomePage opens; both tests use
            // the same pair.
            string folderID = GRID_VIEW_FOLDER_ID;
            string pageName = "GridPagingTestPage";

            // All browser work happens inside this delegate, so the driver's lifetime is managed
            // by RunTest rather than by the test.
            WebTestRunner.RunTest(delegate (RemoteWebDriver driver)
            {
                HomePage homePage = new HomePage(driver, folderID, pageName);
                // Waits up to two seconds for the portal spinner before any component lookup, so
                // the lookup does not run against a page that is still loading.
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(2));

                // The viewer part is located by this exact ID string; PaginationWithSearch uses
                // the same ID, so a change to the page's component must be reflected in both
                // tests.
                ReportViewerPart reportViewerPart = homePage.GetComponentByID<ReportViewerPart>("c60432f2-4414-42dd-a5b2-dd41ae0857ea");
                reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                // Switching the view mode reloads the viewer, so the spinner wait comes before any
                // row is read.
                reportViewerPart.ReportViewer.WaitUntilSpinnerGone();

                // The interpolated message is built before Assert is called, so GetDataRowsCount
                // runs even when the count matches; the 4-second timeout is how long
                // MatchDataRowsCountWithWait is given to see two rows.
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.MatchDataRowsCountWithWait(2, TimeSpan.FromSeconds(4)),
                    $"Fail: RVSP : Data row count does not match when rows per page is set to two. Expected row count: 2 but getting: {reportViewerPart.ReportViewer.GridView.GetDataRowsCount()}");

                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.HasPagingControlsDisplayed(2), "Fail : RVSP : Pagination controls not displayed");
                // Checks that page 1 is active before any navigation has happened.
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.HasPageActive(1, 5), "Fail : RVSP : First page is not active by default");

                // Rows per page is set here, after the first row-count check has already seen two
                // rows; the column and paging-text checks below run after it.
                reportViewerPart.ReportViewer.RowsPerPage = 2;

                // Kept as a variable because the same two names are expected again after Previous
                // and after the first-page button.
                string[] firstPageExpectedData = new string[] { "Alice", "Brian" };
                string ColumnName = "First Name";
                reportViewerPart.ReportViewer.GridView.AssertColumnValues(ColumnName, 0, firstPageExpectedData, $"Fail : Column '{ColumnName}' values not matching for first page");
                // With two rows per page the first page covers rows 1 and 2 of 5.
                reportViewerPart.ReportViewer.AssertPagingText("Showing 1-2 of 5", "Fail : Pagination text is not matching with expected text on first page");

                // Verify by navigating to the second page by using "Next" button.
                reportViewerPart.ReportViewer.NavigateGridPage(GridNavigation.Next);
                // Navigation reloads the grid, so the column check waits for the spinner first.
                reportViewerPart.ReportViewer.WaitUntilSpinnerGone();

                string[] secondPageExpectedData = new string[] { "Carla", "David" };
                reportViewerPart.ReportViewer.GridView.AssertColumnValues(ColumnName, 0, secondPageExpectedData, $"Fail : {ColumnName} column values not matching for second page when clicked on the next button of the page bar");
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.MatchDataRowsCountWithWait(2, TimeSpan.FromSeconds(4)),
                    $"Fail: RVSP : Data row count does not match when rows when navigating via next page button. Expected row count: 2 but getting: {reportViewerPart.ReportViewer.GridView.GetDataRowsCount()}");

                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.HasPageActive(2, 5), "Fail : RVSP : Second page is not active when navigated to it by using Next button");
                // Page 2 at two rows per page covers rows 3 and 4, giving "Showing 3-4 of 5".
                reportViewerPart.ReportViewer.AssertPagingText("Showing 3-4 of 5", "Fail : RVSP : Pagination text is not matching with expected text on second page");

                // Verify by navigating to the first page by using "Previous" button.
                reportViewerPart.ReportViewer.NavigateGridPage(GridNavigation.Previous);
                // Waits before reading so the column check sees first-page data rather than the
                // page-2 rows still on screen.
                reportViewerPart.ReportViewer.WaitUntilSpinnerGone();
                reportViewerPart.ReportViewer.GridView.AssertColumnValues(ColumnName, 0, firstPageExpectedData, $"Fail : Column '{ColumnName}' values not matching for first page when navigating from second page using previous button of the page bar");
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.HasPageActive(1, 5), "Fail : RVSP : first page is not active when navigated to it by using Previous button");

                // Verify by navigating to the third page by clicking page number directly on Page bar.
                reportViewerPart.ReportViewer.NavigateToGridPageNumber(3);
                // Page 3 is the last page: 5 rows at 2 per page give pages of 2, 2 and 1, so the
                // count check below expects one row.
                reportViewerPart.ReportViewer.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.MatchDataRowsCountWithWait(1,
                    TimeSpan.FromSeconds(4)), $"Fail: RVSP : Data row count does not match when navigating to last page when clicked on the page number directly on the page, Expected row count: 2 but getting: {reportViewerPart.ReportViewer.GridView.GetDataRowsCount()}");

                // Reused by the last-page check after the last-page button, so both ways of
                // reaching page 3 must show the same value.
                string[] lastPageExpectedData = new string[] { "Carla" };
                reportViewerPart.ReportViewer.GridView.AssertColumnValues(ColumnName, 0, lastPageExpectedData, $"Fail : {ColumnName} column values not matching for third page");
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.HasPageActive(3, 5), "Fail : RVSP : Third page is not active when navigated to it by clicking on its link");

                // Now, again verify First page when navigating from last page via first page button of the page bar.
                reportViewerPart.ReportViewer.NavigateGridPage(GridNavigation.FirstPage);
                // Jumps straight from page 3 to page 1 without passing page 2.
                reportViewerPart.ReportViewer.WaitUntilSpinnerGone();
                reportViewerPart.ReportViewer.GridView.AssertColumnValues(ColumnName, 0, firstPageExpectedData, $"Fail : Column '{ColumnName}' values not matching for first page when navigating from third page using first page button of the page bar");

                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.MatchDataRowsCountWithWait(2, TimeSpan.FromSeconds(4)),
                    $"Fail: RVSP : Data row count does not match on the first page. Expected row count: 2 but getting: {reportViewerPart.ReportViewer.GridView.GetDataRowsCount()}");
                // Uses the GridPage.FirstPage overload instead of a page number, so the check does
                // not depend on how many pages exist.
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.HasPageActive(GridPage.FirstPage), "Fail : RVSP : First page is not active when navigated to it by clicking on its link");

                // Finally, verify last page when navigating from first page via last page button of the page bar.
                reportViewerPart.ReportViewer.NavigateGridPage(GridNavigation.LastPage);
                // This active-page check runs right after the click and before the spinner wait;
                // the row and text checks come after the wait.
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.HasPageActive(GridPage.LastPage), "Fail : RVSP : third page is not active when navigated to it by clicking on its link");

                reportViewerPart.ReportViewer.WaitUntilSpinnerGone();
                reportViewerPart.ReportViewer.GridView.AssertColumnValues(ColumnName, 0, lastPageExpectedData, $"Fail : {ColumnName} column values not matching for third page when navigating from first page to last page directly via last page button of the page bar");

                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.MatchDataRowsCountWithWait(
                    1, TimeSpan.FromSeconds(4)), $"Fail: RVSP : Data row count does not match on the last page. Expected row count: 1 but getting: {reportViewerPart.ReportViewer.GridView.GetDataRowsCount()}");
                // On the last page the single row is row 5, so the start and end of the range are
                // both 5.
                reportViewerPart.ReportViewer.AssertPagingText("Showing 5-5 of 5", "Fail : RVSP : Pagination text is not matching with expected text on second page");
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.HasPageActive(GridPage.LastPage), "Fail : RVSP : Last page is not active when navigated to it by clicking on its link");
            });
        }


        [Test]
        public void PaginationWithSearch()
        {
            // Same folder and page as PaginationTest, so both tests start from the same five-row
            // data set.
            string folderID = GRID_VIEW_FOLDER_ID;
            string pageName = "GridPagingTestPage";

            WebTestRunner.RunTest(delegate (RemoteWebDriver driver)
            {
                // Step -1 : Arrange the Test.
                HomePage homePage = new HomePage(driver, folderID, pageName);
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(2));

                ReportViewerPart reportViewerPart = homePage.GetComponentByID<ReportViewerPart>("c60432f2-4414-42dd-a5b2-dd41ae0857ea");
                // Here the spinner wait comes before the switch to grid mode, the reverse of
                // PaginationTest; the row-count check that follows carries its own 4-second
                // timeout.
                reportViewerPart.ReportViewer.WaitUntilSpinnerGone();
                reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;

                // Everything after the viewer is found runs inside try so that the header reset in
                // finally happens even when an assertion throws.
                try
                {
                    // Initially, our data set has 5 rows and we've set the paging to 2 rows per page so expecting total of 3 pages.
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.MatchDataRowsCountWithWait(2, TimeSpan.FromSeconds(4)),
                        $"Fail: RVSP : Data row count does not match when rows per page is set to two. Expected row count: 2 but getting: {reportViewerPart.ReportViewer.GridView.GetDataRowsCount()}");
                    // HasPagingControlsDisplayed is called with 2 here and in the second search
                    // step.
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.HasPagingControlsDisplayed(2), "Fail : RVSP : Pagination controls not displayed");
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.HasPageActive(1, 5), "Fail : RVSP : First page is not active by default");

                    string ColumnName = "First Name";
                    // Confirms the unfiltered first page before searching, so a later single-row
                    // result can be attributed to the search.
                    reportViewerPart.ReportViewer.GridView.AssertColumnValues(ColumnName, 0, new string[] { "Alice", "Brian" }, $"Fail : {ColumnName} column values not matching for first page");



                    //  Step - 2 : Execute
                    reportViewerPart.ReportViewer.ReportHeader.SearchAndEnter("Alice");
                    // Searching reloads the grid; the wait keeps the next check from reading the
                    // unfiltered rows.
                    reportViewerPart.ReportViewer.WaitUntilSpinnerGone();

                    // Step - 3 : Assert
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.MatchDataRowsCountWithWait(
                        1, TimeSpan.FromSeconds(4)), $"Fail: RVSP : Data row count does not match after searching as 'Alice'. Expected row count: 1 but getting: {reportViewerPart.ReportViewer.GridView.GetDataRowsCount()}");
                    reportViewerPart.ReportViewer.GridView.AssertColumnValues(ColumnName, 0, new string[] { "Alice" }, $"Fail : Column '{ColumnName}' values not matching for first page after searching with the valid value");
                    // The call is negated: after the search leaves one row the paging controls
                    // must be absent, so a true result fails the test.
                    FrameworkUnitTestAssertion.Assert(!reportViewerPart.ReportViewer.HasPagingControlsDisplayed(5), "Fail : RVSP : Pagination Controls should not be displayed as there is only one page");


                    // Step - 4 : Clear searched value and again search with a different one.
                    reportViewerPart.ReportViewer.ReportHeader.ClearSearch();
                    // No spinner wait follows ClearSearch; the 4-second timeout on this row-count
                    // check is what gives the grid time to return to two rows.
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.MatchDataRowsCountWithWait(2, TimeSpan.FromSeconds(4)),
                        $"Fail: RVSP : Data row count does not match after clearing the searched value. Expected row count: 2 but getting: {reportViewerPart.ReportViewer.GridView.GetDataRowsCount()}");

                    // Step - 5 : Execute #2
                    reportViewerPart.ReportViewer.ReportHeader.SearchAndEnter("False");
                    // A second search term, run after the clear so it starts from the full data
                    // set rather than from the "Alice" result.
                    reportViewerPart.ReportViewer.WaitUntilSpinnerGone();

                    // Step - 6 : Assert #2
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.MatchDataRowsCountWithWait(
                        2, TimeSpan.FromSeconds(4)), $"Fail: RVSP : Data row count does not match after searching as 'False'. Expected row count: 2 but getting: {reportViewerPart.ReportViewer.GridView.GetDataRowsCount()}");
                    // The first two names of the unfiltered first page are expected again here.
                    reportViewerPart.ReportViewer.GridView.AssertColumnValues(ColumnName, 0, new string[] { "Alice", "Brian" }, $"Fail : {ColumnName} column values not matching for first page after seaching as 'False'.");
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.HasPagingControlsDisplayed(2), "Fail : RVSP : Pagination Controls should be displayed as there are total 3 pages");
                    // Beyond the controls being shown, checks that the page bar lists exactly two
                    // pages.
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.HasExpectedNumbersOfPages(2), "Fail : RVSP : Actual number of pages not equal to expected 2 number.");
                    // A new search result must open on page 1.
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.HasPageActive(1, 5), "Fail : RVSP : First page is not active by default");
                }
                finally
                {
                    // Runs on success and on failure alike, so the header's search state is reset
                    // whatever happened in the steps above.
                    reportViewerPart.ReportViewer.ReportHeader.CheckReportHeaderDialogAndReset();
                }
            });
        }
    }
}
