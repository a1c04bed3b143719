/*
 * Runs an end-to-end browser test that drives one report viewer component in grid mode through
 * sorting, grouping, column filtering, runtime filtering, filter persistence and quick search, and
 * checks at each stage that paging still shows the right rows. A single test method walks one
 * shared viewer through these sections in a fixed order. Each section ends by resetting the grid
 * filter, locating the component again and switching back to grid mode, so the next section starts
 * from a reset report. Every action that reloads data is followed by a spinner wait before any
 * assertion reads the grid. A finally block resets the report header, so a failing step does not
 * leave its state behind.
 */
using NUnit.Framework;
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium;
using JaltaTec.UnitTests.Web.PageModels.Report.Views;
using JaltaTec.UnitTests.Web.PageModels.Report;
using System;
using JaltaTec.UnitTests.Web.PageModels.Common;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid;
using OpenQA.Selenium.Remote;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Report.Views
{
    [FrameworkUnitTestCategory(TestConstants.PAGE_CONTROLS, TestConstants.PAGE_REPORTS, TestConstants.REPORT_VIEWER)]
    [TestFixture]
    public partial class GridViewTest : BaseUnitTest
    {
        #region Test Asset files


        #endregion

        #region Pagination

            /// <summary>
            /// The steps share one page and one viewer, so they depend on their order: each section
            /// assumes the previous one has been reset. The expected values hard-coded below belong
            /// to the report data behind this page, so they have to change whenever that data
            /// changes.
            /// </summary>
            [Test]
            public void PaginationWithSortingAndFiltertingTest()
            {
                // The folder and page name are reused in the persistence section to return to this
                // same page after visiting another one, so both must stay fixed for the whole run.
                string folderID = GRID_VIEW_FOLDER_ID;
                string pageName = "PaginationWithSortingAndFiltering";

                // RunTest passes the lambda the WebDriver it uses, and every page object below is
                // built on that driver. Any exception raised inside the try block still passes
                // through the finally reset before it leaves the lambda.
                WebTestRunner.RunTest((driver) =>
                {
                    // Constructing a HomePage with a folder and a page name is how this test opens
                    // a page. The persistence section later builds new HomePage objects the same
                    // way to leave this page and come back.
                    var homePage = new HomePage(driver, folderID, pageName);
                    homePage.WaitForPortalSpinner(); //!!Don't Remove, Points to the beging of portal is loaded in all browsers !!

                    // The component ID string is repeated in every later re-lookup, and all copies
                    // must match. The value returned by SetMode is what later steps use as the
                    // part. Its ReportViewer member carries the grid, header, paging and filter
                    // helpers.
                    var reportViewer = homePage.GetComponentByID<ReportViewerPart>("1f316d8c-7b4b-40a7-9c49-daa619d78296").SetMode(ReportViewMode.Grid);
                    // Waiting on the viewer's own spinner after the mode switch stops IsDataLoaded
                    // and the row count checks from reading a grid that is still loading.
                    reportViewer.ReportViewer.WaitUntilSpinnerGone();
                    // Setup above this try is outside the finally, so a failure while opening the
                    // page or locating the component skips the reset. From here on, any exit from
                    // the block, passing or failing, runs the reset at the end.
                    try
                    {
                        //Check Report get loaded
                        FrameworkUnitTestAssertion.Assert(
                            reportViewer.ReportViewer.IsDataLoaded(),
                            "Fail : Report is not Loaded on PaginationWithSortingAndFilterting.");

                        //Check report is loaded in default view grid View
                        FrameworkUnitTestAssertion.Assert(
                            reportViewer.ReportViewer.GridView.IsViewLoaded(),
                            "Fail :Report is not Loaded in default grid view on PaginationWithSortingAndFilterting.");

                        //Check number of rows displayed is same as configured Rows per Page and match the datarows.
                        FrameworkUnitTestAssertion.Assert(
                            reportViewer.ReportViewer.GridView.MatchDataRowsCountWithWait(TestConstants.SET_ROWS_PER_PAGE_TO_FIVE, TimeSpan.FromSeconds(10)),
                            $"Fail: RVSP : Data row count does not match when rows per page is set to five. Expected row count: {TestConstants.SET_ROWS_PER_PAGE_TO_FIVE} but getting: {reportViewer.ReportViewer.GridView.GetDataRowsCount()}");

                        //Check Pagination Controls appearing
                        FrameworkUnitTestAssertion.Assert(
                            reportViewer.ReportViewer.HasPagingControlsDisplayed(TestConstants.SET_ROWS_PER_PAGE_TO_FIVE),
                            "Fail : RVSP : Pagination controls not displayed");

                        //verify first page active by default
                        FrameworkUnitTestAssertion.Assert(
                            reportViewer.ReportViewer.HasPageActive(),
                            "Fail : RVSP : First page is not active by default");

                        //Check if any sorting is not applied
                        FrameworkUnitTestAssertion.Assert(
                            !reportViewer.ReportViewer.GridView.CheckAnySortedColumnPresent(),
                            "Fail : RVSP : No Sorting is applied by default, But still it is showing some Sorting on column on PaginationWithSortingAndFilterting page.");

                        //Do Ascending sorting On Price Column
                        string sortedColumn1 = TestConstants.SORT_COLUMN_PRICE;
                        // Sorting is added through the grid filter layer, not through a column
                        // header. CheckHasSortingOrder reads the pending sort in that layer, so it
                        // has to run before Apply sends the sort to the grid.
                        var gridViewFilter1 = reportViewer.ReportViewer.ReportHeader.ClickOnGridFilter();
                        gridViewFilter1.AddSorting(sortedColumn1, SortingOrder.Ascending);
                        //Verify Applied Sorting for column
                        FrameworkUnitTestAssertion.Assert(
                            gridViewFilter1.CheckHasSortingOrder(sortedColumn1, SortingOrder.Ascending),
                            $"Fail: Sorting order is not matching on column '{sortedColumn1}'");
                        // Apply commits the pending sort. The spinner wait after it lets the row
                        // count check see the sorted data instead of the earlier unsorted page.
                        gridViewFilter1.Apply();
                        //Wait For Spinner to Disappear
                        reportViewer.ReportViewer.WaitUntilSpinnerGone();

                        //With Applying of sorter Again Verify for rows count
                        FrameworkUnitTestAssertion.Assert(
                            reportViewer.ReportViewer.GridView.MatchDataRowsCountWithWait(TestConstants.SET_ROWS_PER_PAGE_TO_FIVE, TimeSpan.FromSeconds(10)),
                            $"Fail: RVSP : Data row count does not match after sorting on Price column. Expected row count: {TestConstants.SET_ROWS_PER_PAGE_TO_FIVE} but getting: {reportViewer.ReportViewer.GridView.GetDataRowsCount()}");

                        //Verify values in column Price on all pages as per sorting
                        string[] expectedValuesForSortingOnFirstPage = { "0.000000000", "0.000000000", "0.000000000", "1.000000000", "1.000000000" };
                        // The integer after the column name is paired with the same header
                        // everywhere in this test: 1 for Price, 0 for the DVD title column and 2
                        // for Status. New checks on these columns must keep that pairing. With
                        // five rows per page, the ascending order puts three 0 prices and then two
                        // 1 prices on page 1.
                        reportViewer.ReportViewer.GridView.AssertColumnValues(sortedColumn1, 1, expectedValuesForSortingOnFirstPage, "Fail : After Applying sorting on Price column, values are not matching.", timeOut: 10, waitForDataLoading: true);

                        //Verify Applied Sorting on screen as Asc direction
                        FrameworkUnitTestAssertion.Assert(
                            reportViewer.ReportViewer.GridView.CheckSortingOrder(sortedColumn1, SortingOrder.Ascending),
                            "Fail : After Applying Ascending sorting on Price column. Expected sorting order as ascending, but it is not sorted in ascending order.");

                        //Verify Pagination Controls appearing
                        FrameworkUnitTestAssertion.Assert(
                            reportViewer.ReportViewer.HasPagingControlsDisplayed(2),
                            "Fail : RVSP : Pagination Bar is not displayed");

                        //Navigate to next page
                        reportViewer.ReportViewer.NavigateGridPage(GridNavigation.Next);
                        // Every page move is followed by a spinner wait. Without it, the row count
                        // and column value checks could still read the previous page.
                        reportViewer.ReportViewer.WaitUntilSpinnerGone();

                        //Verify sorting/first column values on second page
                        FrameworkUnitTestAssertion.Assert(
                            reportViewer.ReportViewer.GridView.MatchDataRowsCountWithWait(TestConstants.SET_ROWS_PER_PAGE_TO_FIVE, TimeSpan.FromSeconds(5)),
                            $"Fail: RVSP : Data row count does not match on next page after sorting on Price column. Expected row count: {TestConstants.SET_ROWS_PER_PAGE_TO_FIVE} but getting: {reportViewer.ReportViewer.GridView.GetDataRowsCount()}");

                        // Page 1 ended with two 1 prices, and page 2 continues with five more.
                        // This shows the ascending order carries across the page boundary, not
                        // just within a single page.
                        string[] expectedValuesForSortingOnSecondPage = { "1.000000000", "1.000000000", "1.000000000", "1.000000000", "1.000000000" };
                        reportViewer.ReportViewer.GridView.AssertColumnValues(sortedColumn1, 1, expectedValuesForSortingOnSecondPage, "Fail : After Applying sorting on Price column, values are not matching.", timeOut: 10, waitForDataLoading: true);

                        //Verify Second page active
                        FrameworkUnitTestAssertion.Assert(
                            reportViewer.ReportViewer.HasPageActive(2),
                            "Fail : RVSP : Second page is not active after clicking on next button");

                        //Navigate to last page using last page navigation button
                        reportViewer.ReportViewer.NavigateGridPage(GridNavigation.LastPage);
                        // LastPage jumps straight to the end. The checks that follow expect a
                        // short page of 3 rows, so the filtered row total is not a multiple of
                        // five.
                        reportViewer.ReportViewer.WaitUntilSpinnerGone();

                        //Verify sorting/first column values on last page
                        FrameworkUnitTestAssertion.Assert(
                            reportViewer.ReportViewer.GridView.MatchDataRowsCountWithWait(3, TimeSpan.FromSeconds(10)),
                            $"Fail: RVSP : Data row count does not match on last page after sorting on Price column. Expected row count: 3 but getting: {reportViewer.ReportViewer.GridView.GetDataRowsCount()}");

                        // In ascending order the last page holds the three largest prices. The
                        // descending checks below expect the same three values, reversed, at the
                        // start of page 1 (8395, 7500, 7500), which ties the two sort directions
                        // together.
                        string[] expectedValuesForSortingOnLastnPage = { "7500.000000000", "7500.000000000", "8395.000000000" };
                        // Here 10 and true are passed by position, in the same slots that the
                        // other calls fill by name as timeOut and waitForDataLoading.
                        reportViewer.ReportViewer.GridView.AssertColumnValues(sortedColumn1, 1, expectedValuesForSortingOnLastnPage, "Fail : After Applying sorting on Price column, values are not matching", 10, true);
                        
                        //Verify Last page active
                        FrameworkUnitTestAssertion.Assert(
                            reportViewer.ReportViewer.HasPageActive(45861),
                            "Fail : RVSP : Last page is not active after clicking on last button");

                        //Navigate to First page using first page navigation button
                        reportViewer.ReportViewer.NavigateGridPage(GridNavigation.FirstPage);
                        // Going back to the first page before sorting descending lets the later
                        // HasPageActive() check, called with no page number as in the opening
                        // check, confirm the new order is read from page 1. The page number
                        // checked after each LastPage move appears as the same literal three
                        // times, and all copies must agree.
                        reportViewer.ReportViewer.WaitUntilSpinnerGone();


                        //With Applying of sorting on Descending order again
                        GridViewHelper gridView = reportViewer.ReportViewer.GridView.DoSortingByColumn(sortedColumn1, SortingOrder.Descending, true);
                        // This time the sort is applied through the grid helper's
                        // DoSortingByColumn instead of the filter layer, so both ways of sorting
                        // are tested against the same expected values.
                        reportViewer.ReportViewer.WaitUntilSpinnerGone();


                        //With Applying of sorter Again Verify for rows count
                        FrameworkUnitTestAssertion.Assert(
                            reportViewer.ReportViewer.GridView.MatchDataRowsCountWithWait(TestConstants.SET_ROWS_PER_PAGE_TO_FIVE, TimeSpan.FromSeconds(10)),
                            $"Fail: RVSP : Data row count does not match after sorting on Price column. Expected row count: {TestConstants.SET_ROWS_PER_PAGE_TO_FIVE} but getting: {reportViewer.ReportViewer.GridView.GetDataRowsCount()}");

                        //Verify values in column Price on all pages as per sorting

                        string[] expectedValuesForDescendingSortingOnFirstPage = { "8395.000000000", "7500.000000000", "7500.000000000", "7277.000000000", "7000.000000000" };
                        // The descending page 1 must start with the three prices that closed the
                        // ascending last page, reversed, followed by the next largest prices
                        // (7277, then 7000).
                        reportViewer.ReportViewer.GridView.AssertColumnValues(sortedColumn1, 1, expectedValuesForDescendingSortingOnFirstPage, "Fail : After Applying sorting on Price column, values are not matching.", timeOut: 10, waitForDataLoading: true);

                        //Verify Applied Sorting on screen as Desc direction
                        FrameworkUnitTestAssertion.Assert(
                            reportViewer.ReportViewer.GridView.CheckSortingOrder(sortedColumn1, SortingOrder.Descending),
                            "Fail : After Applying Descending sorting on Price column. Expected sorting order as Descending, but it is not sorted in Descending order.");

                        //Verify First page active
                        FrameworkUnitTestAssertion.Assert(
                            reportViewer.ReportViewer.HasPageActive(),
                            "Fail : RVSP : First page is not active after clicking on first button");

                        //Navigate to next page
                        reportViewer.ReportViewer.NavigateGridPage(GridNavigation.Next);
                        // Page 2 in descending order has to continue below the 7000 that closed
                        // page 1, so the values are read only after this wait completes.
                        reportViewer.ReportViewer.WaitUntilSpinnerGone();

                        //Verify sorting/first column values on second page                    
                        FrameworkUnitTestAssertion.Assert(
                            reportViewer.ReportViewer.GridView.MatchDataRowsCountWithWait(TestConstants.SET_ROWS_PER_PAGE_TO_FIVE, TimeSpan.FromSeconds(10)),
                            $"Fail: RVSP : Data row count does not match on next page after sorting on Price column. Expected row count: {TestConstants.SET_ROWS_PER_PAGE_TO_FIVE} but getting: {reportViewer.ReportViewer.GridView.GetDataRowsCount()}");


                        // Each expected value on this page is no larger than the one before it,
                        // running from 6930 down to 6241.
                        string[] expectedValuesForDescendingSortingOnSecondPage = { "6930.000000000", "6700.000000000", "6399.000000000", "6363.000000000", "6241.000000000" };
                        reportViewer.ReportViewer.GridView.AssertColumnValues(sortedColumn1, 1, expectedValuesForDescendingSortingOnSecondPage, "Fail : After Applying sorting on Price column, values are not matching.", timeOut: 10, waitForDataLoading: true);

                        //Verify Second page active
                        FrameworkUnitTestAssertion.Assert(
                            reportViewer.ReportViewer.HasPageActive(2),
                            "Fail : RVSP : Second page is not active after clicking on next button");

                        //Navigate to last page using last page navigation button
                        reportViewer.ReportViewer.NavigateGridPage(GridNavigation.LastPage);
                        // The descending last page again has 3 rows. Reversing the sort changes
                        // which prices land on the short final page, but not the row total.
                        reportViewer.ReportViewer.WaitUntilSpinnerGone();


                        //Verify sorting/first column values on last page                    
                        FrameworkUnitTestAssertion.Assert(
                            reportViewer.ReportViewer.GridView.MatchDataRowsCountWithWait(3, TimeSpan.FromSeconds(10)),
                            $"Fail: RVSP : Data row count does not match on last page after sorting on Price column. Expected row count: 3 but getting: {reportViewer.ReportViewer.GridView.GetDataRowsCount()}");

                        // These three 0 prices are the three that opened page 1 in ascending
                        // order, so the two directions are checked against each other at both ends
                        // of the data.
                        string[] expectedValuesForDescendingSortingOnLastPage =
                        { "0.000000000", "0.000000000", "0.000000000" };
                        reportViewer.ReportViewer.GridView.AssertColumnValues(sortedColumn1, 1, expectedValuesForDescendingSortingOnLastPage, "Fail : After Applying sorting on Price column, values are not matching.", timeOut: 10, waitForDataLoading: true);
                        
                        //Verify Last page active
                        FrameworkUnitTestAssertion.Assert(
                            reportViewer.ReportViewer.HasPageActive(45861),
                            "Fail : RVSP : LAst page is not active after clicking on last page button");


                        //Reset the Filter
                        reportViewer.ReportViewer.ReportHeader.ClickOnGridFilter().Reset();
                        // The grouping section asserts that no grouping row is present before it
                        // adds any, so it relies on this reset and on the fresh component lookup
                        // that follows.
                        reportViewer.ReportViewer.WaitUntilSpinnerGone();

                        //Again TO Assert component on page, reassign Report Component
                        reportViewer = homePage.GetComponentByID<ReportViewerPart>("1f316d8c-7b4b-40a7-9c49-daa619d78296");
                        //Select Grid View
                        reportViewer.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                        // After the re-lookup, the view mode is set through the ReportViewMode
                        // property instead of SetMode. The wait lets IsViewLoaded see the rebuilt
                        // grid.
                        reportViewer.ReportViewer.WaitUntilSpinnerGone();

                        //Check report is loaded in grid View
                        FrameworkUnitTestAssertion.Assert(
                            reportViewer.ReportViewer.GridView.IsViewLoaded(),
                            "Fail : RVSP : Grid view is not loaded after resetting the report.");

                        //TEST GROUPING
                        //Check if any grouping is not applied
                        FrameworkUnitTestAssertion.Assert(
                            !reportViewer.ReportViewer.GridView.CheckAnyGroupingRowPresent(),
                            "Fail : RVSP : No grouping is applied by default, But still it is showing some grouping on PaginationWithSortingAndFilterting.");


                        //Add Grouping on Status Column
                        reportViewer.ReportViewer.GridView.AddGrouping(TestConstants.GRID_HEADER_STATUS_COLUMN);
                        // Here the wait is made on the part itself, before the grouping icon and
                        // the group rows are read.
                        reportViewer.WaitUntilSpinnerGone();


                        //Check Grouping Icon appering on Status column
                        FrameworkUnitTestAssertion.Assert(
                            reportViewer.ReportViewer.GridView.HasGroupingByColumn(TestConstants.GRID_HEADER_STATUS_COLUMN),
                            $"Fail: After Applying grouping on Status column, Grouping Icon is not displayed on Status column"
                            );

                        //verify first page active by default
                        FrameworkUnitTestAssertion.Assert(
                            reportViewer.ReportViewer.HasPageActive(),
                            "Fail : RVSP : First page is not active after clicking on first button");

                        //Verify first grouping row
                        string[] expectedGroupHeader = { TestConstants.GROUP_HEADER_CANCELLED };
                        // The same one-header array is checked on page 1 and again on page 2, so
                        // the test expects the first status group to continue onto the second
                        // page.
                        FrameworkUnitTestAssertion.Assert(
                            reportViewer.ReportViewer.GridView.HasGroupingRowsPresentInHierarchical(expectedGroupHeader),
                            "Fail: After Applying grouping on Status column,group header is not matching to expected group header on level 1.");

                        //Go to next page using page navigation
                        reportViewer.ReportViewer.NavigateGridPage(GridNavigation.Next);
                        // The grouping icon is checked again after paging, because grouping must
                        // stay applied when the page changes, not only on the page where it was
                        // added.
                        reportViewer.ReportViewer.WaitUntilSpinnerGone();


                        //Check Grouping Icon appering on Status column
                        FrameworkUnitTestAssertion.Assert(
                            reportViewer.ReportViewer.GridView.HasGroupingByColumn(TestConstants.GRID_HEADER_STATUS_COLUMN),
                            $"Fail: After Applying grouping on Status column, Grouping Icon is not displayed on Status column"
                            );

                        //Verify second page and active
                        FrameworkUnitTestAssertion.Assert(
                            reportViewer.ReportViewer.HasPageActive(2),
                            "Fail : RVSP : Second page is not active after clicking on next button");

                        //Verify second grouping row
                        FrameworkUnitTestAssertion.Assert(
                            reportViewer.ReportViewer.GridView.HasGroupingRowsPresentInHierarchical(expectedGroupHeader),
                            "Fail: After Applying grouping on Status column,group header is not matching to expected group header on level 1.");

                        //Go to last page using Last page navigation button
                        reportViewer.ReportViewer.NavigateGridPage(GridNavigation.LastPage);
                        // After LastPage, the icon and the active page are checked before the
                        // group rows, using the same last-page literal as in the sorting section.
                        reportViewer.ReportViewer.WaitUntilSpinnerGone();

                        //Check Grouping Icon appering on Status column
                        FrameworkUnitTestAssertion.Assert(
                            reportViewer.ReportViewer.GridView.HasGroupingByColumn(TestConstants.GRID_HEADER_STATUS_COLUMN),
                            $"Fail: After Applying grouping on Status column, Grouping Icon is not displayed on Status column"
                            );


                        //Verify last page active
                        FrameworkUnitTestAssertion.Assert(
                            reportViewer.ReportViewer.HasPageActive(45861),
                            "Fail : RVSP : Last page is not active after clicking on last button");

                        //Verify Last grouping row
                        GroupRow[] expectedGroupHeaderOnLastPage = {
                            new GroupRow(TestConstants.GROUP_HEADER_RECALLED),
                            new GroupRow("sd")
                        };
                        // On the last page, two group headers are expected. They are built as
                        // GroupRow objects instead of the string array used earlier, and the
                        // second header text is matched exactly as written.
                        FrameworkUnitTestAssertion.Assert(
                            reportViewer.ReportViewer.GridView.HasGroupingRowsPresentInHierarchical(expectedGroupHeaderOnLastPage),
                            "Fail: After Applying grouping on Status column,group header is not matching to expected group header on level 1.");

                        //Reset the Filter
                        reportViewer.ReportViewer.ReportHeader.ClickOnGridFilter().Reset();
                        // The column filtering section first asserts that no column filter is
                        // present, so the reset and the re-lookup below must come before it.
                        reportViewer.ReportViewer.WaitUntilSpinnerGone();

                        //Again TO Assert component on page, reassign Report Component
                        reportViewer = homePage.GetComponentByID<ReportViewerPart>("1f316d8c-7b4b-40a7-9c49-daa619d78296");
                        //Select Grid View
                        reportViewer.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                        // The spinner has to be gone before CheckAnyFilterPresent inspects the
                        // column headers.
                        reportViewer.ReportViewer.WaitUntilSpinnerGone();


                        //TEST COLUMN FILTERING

                        //Check if any Column filtering is not applied
                        FrameworkUnitTestAssertion.Assert(
                            !reportViewer.ReportViewer.GridView.CheckAnyFilterPresent(),
                            "Fail : No Column Filtering is applied by default, But still it is showing some Filtering on column of PaginationWithSortingAndFilterting.");

                        //Add Filter on Status Column
                        reportViewer.ReportViewer.GridView.DoColumnFiltering(TestConstants.GRID_HEADER_STATUS_COLUMN, TestConstants.FILTER_OPERAND_OUT);
                        // DoColumnFiltering applies the filter straight from the Status column
                        // header, using the operand constant for 'Out'. The wait must finish
                        // before the rows are counted.
                        reportViewer.ReportViewer.WaitUntilSpinnerGone();


                        //With Applying of Filter Again Verify for rows count
                        FrameworkUnitTestAssertion.Assert(
                            reportViewer.ReportViewer.GridView.MatchDataRowsCountWithWait(TestConstants.SET_ROWS_PER_PAGE_TO_FIVE, TimeSpan.FromSeconds(10)),
                            $"Fail: RVSP : Data row count does not match after column filtering on Status column. Expected row count: {TestConstants.SET_ROWS_PER_PAGE_TO_FIVE} but getting: {reportViewer.ReportViewer.GridView.GetDataRowsCount()}");

                        //Verify values in column DVD Title on all pages as per filtering
                        string[] expectedValuesOfDvdTitle = { "24: Season 6 / Premiere", "Country Dancing Advanced With Teresa Mason", "Brother Against Brother: The English Civil War", "Latin Dancing Advanced With Teresa Mason", "Terror Firmer (Special Edition/ R-Rated Version)" };
                        // The five expected DVD titles are the first page of the filtered data.
                        // The runtime filtering section reuses this array, because it must produce
                        // the same rows. After this check, the Last button is expected to be
                        // absent.
                        reportViewer.ReportViewer.GridView.AssertColumnValues(TestConstants.GRID_HEADER_DVD_TITLE, 0, expectedValuesOfDvdTitle, "Fail : After filtering Status column with value as 'Out', DVD Title Column values are not matching ", timeOut: 10, waitForDataLoading: true);

                        //Verify that Last button disabled
                        FrameworkUnitTestAssertion.Assert(
                            reportViewer.ReportViewer.IsNavigationButtonLoaded(NavigationButton.Last) == false,
                            $"'LAST' NavigationButton is displayed after column filtering");


                        //Navigate to next page
                        reportViewer.ReportViewer.NavigateGridPage(GridNavigation.Next);
                        // Only Next is used to move here, because the assertion just above expects
                        // the Last button to be missing after column filtering.
                        reportViewer.ReportViewer.WaitUntilSpinnerGone();

                        //Verify values in column DVD Title on all pages as per filtering
                        FrameworkUnitTestAssertion.Assert(
                            reportViewer.ReportViewer.GridView.MatchDataRowsCountWithWait(TestConstants.SET_ROWS_PER_PAGE_TO_FIVE, TimeSpan.FromSeconds(10)),
                            $"Fail: RVSP : Data row count does not match on next page after column filtering on Status column. Expected row count: {TestConstants.SET_ROWS_PER_PAGE_TO_FIVE} but getting: {reportViewer.ReportViewer.GridView.GetDataRowsCount()}");

                        // These are the page 2 titles for the same 'Out' filter. The runtime
                        // filter section reuses this array as well.
                        string[] expectedValuesOfSecondpagedvdTitle = { "Bloody Mary", "Basketball Skills & Drills: Individual Defense", "Pitching Mechanics And Fundamentals", "Private Moments (2005)", "1-3-1 Half-Court Trap" };
                        reportViewer.ReportViewer.GridView.AssertColumnValues(TestConstants.GRID_HEADER_DVD_TITLE, 0, expectedValuesOfSecondpagedvdTitle, "Fail : After filtering Status column with value as 'Out', DVD Title Column values are not matching ", timeOut: 10, waitForDataLoading: true);

                        //Reset the Filter
                        reportViewer.ReportViewer.ReportHeader.ClickOnGridFilter().Reset();
                        // Resetting here removes the column filter, so the runtime filter section
                        // shows that the editable runtime filter alone produces the same two
                        // pages.
                        reportViewer.ReportViewer.WaitUntilSpinnerGone();

                        //Again TO Assert component on page, reassign Report Component
                        reportViewer = homePage.GetComponentByID<ReportViewerPart>("1f316d8c-7b4b-40a7-9c49-daa619d78296");
                        //Select Grid View
                        reportViewer.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                        // The wait has to finish before RuntimeFilter.IsLoaded checks the filter
                        // editors.
                        reportViewer.ReportViewer.WaitUntilSpinnerGone();

                        //TEST RUNTIME FILTERING

                        //Check if any runtime filter editors are loaded
                        FrameworkUnitTestAssertion.Assert(
                            reportViewer.ReportViewer.RuntimeFilter.IsLoaded(),
                            $"Runtime editable filters not loaded when there are runtime filters attached to report");

                        //Open FilterLayer
                        var gridViewFilter = reportViewer.ReportViewer.ReportHeader.ClickOnGridFilter();

                        //Update Editable Runtime Filter (Status Equals) to Out
                        ComboEditor comboEditor = gridViewFilter.PropertyGrid.GetEditorByDataLabel<ComboEditor>("Status Equals");
                        // The editor is found by its data label text, so renaming that label on
                        // the report breaks this lookup. Opening the dropdown returns the menu
                        // that lists the choices.
                        ComboEditorMenu comboEditorMenu = comboEditor.ClickOnDropDownButton();
                        // Selecting the same operand constant used for column filtering is what
                        // allows the two expected title arrays to be reused here.
                        comboEditorMenu.SelectItem(TestConstants.FILTER_OPERAND_OUT);

                        //Click Apply button
                        gridViewFilter.Apply();
                        //Wait for spinner to dissappear
                        homePage.WaitUntilSpinnerGone();

                        //Check if same result
                        reportViewer.ReportViewer.GridView.AssertColumnValues(TestConstants.GRID_HEADER_DVD_TITLE, 0, expectedValuesOfDvdTitle, "Fail : After filtering Status column with value as 'Out', DVD Title Column values are not matching ", timeOut: 10, waitForDataLoading: true);

                        //Go to next page using page navigation
                        reportViewer.ReportViewer.NavigateGridPage(GridNavigation.Next);
                        // After the runtime filter, page 2 must match page 2 of the column filter,
                        // title for title.
                        reportViewer.ReportViewer.WaitUntilSpinnerGone();


                        //Check if same result
                        reportViewer.ReportViewer.GridView.AssertColumnValues(TestConstants.GRID_HEADER_DVD_TITLE, 0, expectedValuesOfSecondpagedvdTitle, "Fail : After filtering Status column with value as 'Out', DVD Title Column values are not matching ", timeOut: 10, waitForDataLoading: true);

                        //Reset the Filter
                        reportViewer.ReportViewer.ReportHeader.ClickOnGridFilter().Reset();
                        // Resetting again means the persistence section starts with no column
                        // filter, which its first assertion checks.
                        reportViewer.ReportViewer.WaitUntilSpinnerGone();

                        //Again TO Assert component on page, reassign Report Component
                        reportViewer = homePage.GetComponentByID<ReportViewerPart>("1f316d8c-7b4b-40a7-9c49-daa619d78296");
                        //Select Grid View
                        reportViewer.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                        // The wait has to finish before the next section checks the headers for
                        // filters.
                        reportViewer.ReportViewer.WaitUntilSpinnerGone();


                        //TEST FILTER PERSISTENCE

                        //Check if any Column filtering is not applied
                        FrameworkUnitTestAssertion.Assert(
                            !reportViewer.ReportViewer.GridView.CheckAnyFilterPresent(),
                            "Fail : No Column Filtering is applied by default, But still it is showing some Filtering on column of PaginationWithSortingAndFilterting.");

                        //Add Column Filtering on Status Column
                        reportViewer.ReportViewer.GridView.DoColumnFiltering(TestConstants.GRID_HEADER_STATUS_COLUMN, TestConstants.FILTER_OPERAND_OUT);
                        // The same column filter is applied again, this time to check that it
                        // survives leaving the page.
                        reportViewer.ReportViewer.WaitUntilSpinnerGone();

                        //Verify column filtering is applied


                        reportViewer.ReportViewer.GridView.HasColumnFiltering(TestConstants.GRID_HEADER_STATUS_COLUMN, TestConstants.FILTER_OPERAND_OUT);


                        //With Applying of Column Filtering Again Verify for rows count
                        FrameworkUnitTestAssertion.Assert(
                            reportViewer.ReportViewer.GridView.MatchDataRowsCountWithWait(TestConstants.SET_ROWS_PER_PAGE_TO_FIVE, TimeSpan.FromSeconds(10)),
                            $"Fail: RVSP : Data row count does not match after column filtering on Status column. Expected row count: {TestConstants.SET_ROWS_PER_PAGE_TO_FIVE} but getting: {reportViewer.ReportViewer.GridView.GetDataRowsCount()}");

                        //Verify values in column Status on all pages as per filtering
                        string[] expectedValuesOfStatus = { "Out", "Out", "Out", "Out", "Out" };
                        // This check reads the Status column directly, so each of the five visible
                        // rows must read 'Out'. The same array is reused after returning to the
                        // page, and again on page 2.
                        reportViewer.ReportViewer.GridView.AssertColumnValues(TestConstants.GRID_HEADER_STATUS_COLUMN, 2, expectedValuesOfStatus, $"Fail : After filtering {TestConstants.GRID_HEADER_STATUS_COLUMN} column with value as '{TestConstants.FILTER_OPERAND_OUT}', status Column values are not matching ", timeOut: 10, waitForDataLoading: true);

                        //Go to another Page and come back to test for filtered or not
                        homePage = new HomePage(driver, folderID, "List");
                        // Opening another page in the same folder takes the browser away from the
                        // report. Here the wait is given an explicit 5-second timeout, unlike the
                        // first page load.
                        homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));

                        //Navigate back to home page
                        homePage = new HomePage(driver, folderID, pageName);
                        // Coming back builds a new HomePage for the original page name. From here
                        // on it replaces the objects that pointed to the page the test left.
                        homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));


                        // The component is looked up on the returned page. If filtered 'Out' rows
                        // appear without any filter being applied again, the filter persisted.
                        reportViewer = homePage.GetComponentByID<ReportViewerPart>("1f316d8c-7b4b-40a7-9c49-daa619d78296");
                        //Select Grid View
                        reportViewer.ReportViewer.ReportViewMode = ReportViewMode.Grid;

                        //Check if the same filtered result appearing or not
                        FrameworkUnitTestAssertion.Assert(
                            reportViewer.ReportViewer.GridView.MatchDataRowsCountWithWait(TestConstants.SET_ROWS_PER_PAGE_TO_FIVE, TimeSpan.FromSeconds(10)),
                            $"Fail: RVSP : Data row count does not match after column filtering on Status column. Expected row count: {TestConstants.SET_ROWS_PER_PAGE_TO_FIVE} but getting: {reportViewer.ReportViewer.GridView.GetDataRowsCount()}");

                        //Verify values in column Status on all pages as per filtering
                        reportViewer.ReportViewer.GridView.AssertColumnValues(TestConstants.GRID_HEADER_STATUS_COLUMN, 2, expectedValuesOfStatus, $"Fail : After filtering {TestConstants.GRID_HEADER_STATUS_COLUMN} column with value as '{TestConstants.FILTER_OPERAND_OUT}', status Column values are not matching ", timeOut: 10, waitForDataLoading: true);

                        //Go to next page using page navigation
                        reportViewer.ReportViewer.NavigateGridPage(GridNavigation.Next);
                        // Page 2 is checked as well, so persistence is confirmed across paging and
                        // not only on the first page.
                        reportViewer.ReportViewer.WaitUntilSpinnerGone();

                        //Check if the same filtered result appearing or not
                        FrameworkUnitTestAssertion.Assert(
                            reportViewer.ReportViewer.GridView.MatchDataRowsCountWithWait(TestConstants.SET_ROWS_PER_PAGE_TO_FIVE, TimeSpan.FromSeconds(10)),
                            $"Fail: RVSP : Data row count does not match on next page after column filtering on Status column. Expected row count: {TestConstants.SET_ROWS_PER_PAGE_TO_FIVE} but getting: {reportViewer.ReportViewer.GridView.GetDataRowsCount()}");


                        //Verify values in column Status on all pages as per filtering
                        reportViewer.ReportViewer.GridView.AssertColumnValues(TestConstants.GRID_HEADER_STATUS_COLUMN, 2, expectedValuesOfStatus, $"Fail : After filtering {TestConstants.GRID_HEADER_STATUS_COLUMN} column with value as '{TestConstants.FILTER_OPERAND_OUT}', {TestConstants.FILTER_OPERAND_OUT} Column values are not matching ", timeOut: 10, waitForDataLoading: true);

                        //Reset the Filter
                        reportViewer.ReportViewer.ReportHeader.ClickOnGridFilter().Reset();
                        // Resetting here clears the persisted 'Out' filter. Otherwise it would
                        // still limit the quick search results checked next.
                        reportViewer.ReportViewer.WaitUntilSpinnerGone();

                        //Again TO Assert component on page, reassign Report Component
                        reportViewer = homePage.GetComponentByID<ReportViewerPart>("1f316d8c-7b4b-40a7-9c49-daa619d78296");
                        //Select Grid View
                        reportViewer.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                        // The wait has to finish before the search box is used.
                        reportViewer.ReportViewer.WaitUntilSpinnerGone();

                        //TEST QUICK SEARCH

                        reportViewer.ReportViewer.ReportHeader.SearchAndEnter("14.000000000");

                        // SearchAndEnter submits the text. The wait lets the grid reload before
                        // the five-row check.
                        reportViewer.ReportViewer.WaitUntilSpinnerGone();


                        //Check Result
                        FrameworkUnitTestAssertion.Assert(
                            reportViewer.ReportViewer.GridView.MatchDataRowsCountWithWait(TestConstants.SET_ROWS_PER_PAGE_TO_FIVE, TimeSpan.FromSeconds(10)),
                            $"Fail: RVSP : Data row count does not match after searching as '14.000000000'. Expected row count: {TestConstants.SET_ROWS_PER_PAGE_TO_FIVE} but getting: {reportViewer.ReportViewer.GridView.GetDataRowsCount()}");

                        //Verify values in column Price on all pages as per Search
                        string[] expectedValuesOfPrice = { "14.000000000", "14.000000000", "14.000000000", "14.000000000", "14.000000000" };
                        // Every Price on page 1 must equal the searched text exactly. The
                        // pagination check after it expects paging controls for 2.
                        reportViewer.ReportViewer.GridView.AssertColumnValues(TestConstants.GRID_HEADER_PRICE_COLUMN, 1, expectedValuesOfPrice, $"Fail : Column '{TestConstants.GRID_HEADER_PRICE_COLUMN}' values not matching on first page after searching with the valid value", timeOut: 10, waitForDataLoading: true);

                        //Verify Pagination Controls appearing
                        FrameworkUnitTestAssertion.Assert(
                            reportViewer.ReportViewer.HasPagingControlsDisplayed(2),
                            "Fail : RVSP : Pagination Bar is not displayed");

                        //Go to next page using Page navigation
                        reportViewer.ReportViewer.NavigateGridPage(GridNavigation.Next);
                        // A second full page of five 14 prices means at least ten rows matched the
                        // search. The finally block below then resets the header state whatever
                        // happened above.
                        reportViewer.ReportViewer.WaitUntilSpinnerGone();

                        //Verify rows count on next page as per Search
                        FrameworkUnitTestAssertion.Assert(
                            reportViewer.ReportViewer.GridView.MatchDataRowsCountWithWait(TestConstants.SET_ROWS_PER_PAGE_TO_FIVE, TimeSpan.FromSeconds(10)),
                            $"Fail: RVSP : Data row count does not match on next page after searching as '14.000000000'. Expected row count: {TestConstants.SET_ROWS_PER_PAGE_TO_FIVE} but getting: {reportViewer.ReportViewer.GridView.GetDataRowsCount()}");

                        //Check Result
                        reportViewer.ReportViewer.GridView.AssertColumnValues(TestConstants.GRID_HEADER_PRICE_COLUMN, 1, expectedValuesOfPrice, $"Fail : Column '{TestConstants.GRID_HEADER_PRICE_COLUMN}' values not matching on next page after searching with the valid value", timeOut: 10, waitForDataLoading: true);
                    }
                    finally
                    {
                        //Reset the Filter
                        reportViewer.ReportViewer.ReportHeader.CheckReportHeaderDialogAndReset();
                    }

                });
            }

        #endregion


    }
}
