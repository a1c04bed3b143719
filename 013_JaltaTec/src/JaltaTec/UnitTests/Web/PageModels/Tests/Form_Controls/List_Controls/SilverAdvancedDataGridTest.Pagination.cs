/*
 * Drives a browser through advanced data grid pages to check the pagination bar. It covers paging
 * with the navigation buttons and page links, and how the bar and its "Showing x-y of n" text
 * react when rows are removed and added. It also covers how paging holds up under sorting,
 * grouping and column filtering, and a last test moves and resizes grid columns. Each test runs
 * its body inside WebTestRunner.RunTest, which supplies the driver; a page model is opened with
 * the test's credentials, grid components are looked up by ID, given a mode and Culture, and then
 * actions alternate with assertions. Steps within a test depend on one another: each assertion
 * expects the grid state left by the actions before it, so reordering or dropping a step changes
 * what every later step must expect.
 */
using JaltaTec.UnitTests.Web.PageModels.Common;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;
using JaltaTec.UnitTests.Web.PageModels.Report;
using JaltaTec.UnitTests.Web.PageModels.Report.Views;
using JaltaTec.UnitTests.Web.PageModels.Sliders;
using TorveNor;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using System;
using System.Collections.Generic;
using System.Linq;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Form_Controls.List_Controls
{
    [TestFixture]
    public partial class SilverAdvancedDataGridTest : BaseUnitTest
    {
        /// <summary>
        /// Two parts share one page. The first grid holds 5 rows and checks navigation between its
        /// pages. The second grid shows one row per page and checks bar visibility and text as rows
        /// are removed one by one until empty, then added back.
        /// </summary>
        [Test]
        public void PaginationTest()
        {
            WebTestRunner.RunTest((driver) =>
            {
                // Every component used below is looked up on this one flow run page, opened by its
                // ID with the test's user and password.
                RunFlowPage runFlowPage = new RunFlowPage(driver, "66fb0a0e-15b0-11e9-9c69-902b34b3f4ae", this.UserId, this.Password);

                // SetDataGridMode returns the grid, so the lookup and the switch to SingleSelect
                // are chained before any view is queried.
                SilverAdvancedDataGrid advanceDataGrid = runFlowPage.GetComponentByID<SilverAdvancedDataGrid>("b5141259-cc02-4fbb-afd5-6d430b9f6d4f")
                    .SetDataGridMode(AdvancedDataGridMode.SingleSelect);
                advanceDataGrid.Culture = this.Culture;

                FrameworkUnitTestAssertion.Assert(advanceDataGrid.AdvancedGridView.IsViewLoaded(), "Advanced Data Grid as SingleSelect mode with page bar set on report not loaded with grid view");
                FrameworkUnitTestAssertion.Assert(advanceDataGrid.Pagination.IsPaginationBarDisaplyed(condition: true), "Fail : Pagination ber is not displayed on the advanced data grid");

                // Page 1 must be active on first load, before any navigation button or link is
                // used.
                FrameworkUnitTestAssertion.Assert(advanceDataGrid.Pagination.IsPageActive(pageNumber: 1, totalPages: 5), "Fail : First page is not active by default");
                // Two rows per page makes the expected values below line up: 5 rows split into
                // pages holding rows 1-2, 3-4 and 5, which is what the later "Showing" texts
                // state.
                advanceDataGrid.ReportViewer.RowsPerPage = 2;
                String[] expValuesOFirstNameOfPage1 = { "Madhura", "Shubham" };
                // Reads the First Name column from row 0 onward on page 1 and compares it with the
                // two expected names.
                advanceDataGrid.AdvancedGridView.AssertColumnValues("First Name", 0, expValuesOFirstNameOfPage1, "Fail : First Name column values not matching for first page", 5, true);
                advanceDataGrid.Pagination.AssertPaginationTextWithWait("Showing 1-2 of 5", "Fail : Pagination text is not matching with expected text on first page", 5);

                // Next moves from page 1 to page 2, which should now hold rows 3-4 of 5.
                advanceDataGrid.Pagination.ClickOnNavigationButton(NavigationButton.Next);
                FrameworkUnitTestAssertion.Assert(advanceDataGrid.Pagination.IsPageActive(pageNumber: 2, totalPages: 5), "Fail : Second page is not active when navigated to it by using Next button");

                String[] expValuesOFirstNameOfPage2 = { "Aditya", "Aashay" };
                advanceDataGrid.AdvancedGridView.AssertColumnValues("First Name", rowIndex: 0, expValuesOFirstNameOfPage2, "Fail : First Name column values not matching for second page", 5, true);
                advanceDataGrid.Pagination.AssertPaginationTextWithWait("Showing 3-4 of 5", "Fail : Pagination text is not matching with expected text on second page", 5);

                // Previous goes back to page 1; only the active page is checked here, not the row
                // values.
                advanceDataGrid.Pagination.ClickOnNavigationButton(NavigationButton.Previous);
                FrameworkUnitTestAssertion.Assert(advanceDataGrid.Pagination.IsPageActive(pageNumber: 1, totalPages: 5), "Fail : First page is not active when navigated to it by using Previous button");

                // Jumps straight to page 3 by its link; being the last page it holds only row 5,
                // so a single expected value is given.
                advanceDataGrid.Pagination.ClickOnPageNumber(3);
                FrameworkUnitTestAssertion.Assert(advanceDataGrid.Pagination.IsPageActive(pageNumber: 3, totalPages: 5), "Fail :Third page is not active when navigated to it by clicking on its link");
                String[] expValuesOFirstNameOfPage3 = { "Aditya" };
                advanceDataGrid.AdvancedGridView.AssertColumnValues("First Name", rowIndex: 0, expValuesOFirstNameOfPage3, "Fail : First Name column values not matching for third page", 5, true);

                // First goes back to page 1 so that the following Last has a real jump to make.
                advanceDataGrid.Pagination.ClickOnNavigationButton(NavigationButton.First);
                FrameworkUnitTestAssertion.Assert(advanceDataGrid.Pagination.IsPageActive(pageNumber: 1, totalPages: 5), "Fail : First page is not active when navigated to it by clicking on its link");

                // Last lands on page 3 because 5 rows at 2 per page need 3 pages, the last one
                // showing "5-5 of 5".
                advanceDataGrid.Pagination.ClickOnNavigationButton(NavigationButton.Last);
                FrameworkUnitTestAssertion.Assert(advanceDataGrid.Pagination.IsPageActive(pageNumber: 3, totalPages: 5), "Fail : Third page is not active when navigated to it by clicking on its link");
                advanceDataGrid.Pagination.AssertPaginationTextWithWait("Showing 5-5 of 5", "Fail : Pagination text is not matching with expected text on third page", 5);

                /*****************************************************************
                 * Add, Delete single row functionality and pagination bar appaerance.
                 * ****************************************************************/
                SilverAdvancedDataGrid advanceDataGrid2 = runFlowPage.GetComponentByID<SilverAdvancedDataGrid>("bc41dcd2-c10a-4e51-9c04-14e78c6e51ae")
                                                                     .SetDataGridMode(AdvancedDataGridMode.SingleSelect);
                // The second grid is a separate component on the same page with its own mode and
                // Culture.
                advanceDataGrid2.Culture = this.Culture;

                // The add and remove buttons are found on the page by their own IDs; the
                // assertions after each click show that they act on the second grid.
                SilverDynamicDataGridAddButton addButton = runFlowPage.GetComponentByID<SilverDynamicDataGridAddButton>("5f735292-bbea-4723-aa4e-d54b892a7881");
                SilverDynamicDataGridRemoveButton removeButton = runFlowPage.GetComponentByID<SilverDynamicDataGridRemoveButton>("0900f43b-6077-4c6b-9977-42e8674c3fb0");

                FrameworkUnitTestAssertion.Assert(advanceDataGrid2.AdvancedGridView.IsViewLoaded(), "Advanced Data Grid as SingleSelect mode with page bar set as one on report not loaded with grid view");
                // This grid starts with 4 rows at one row per page, so page 1 holds exactly one
                // row and the text reads "1-1 of 4".
                advanceDataGrid2.AdvancedGridView.AssertColumnValues("First Name", rowIndex: 0, new String[]{ "David" }, "Fail : First Name column values not matching for first page", 5, true);
                FrameworkUnitTestAssertion.Assert(advanceDataGrid2.Pagination.IsPaginationBarDisaplyed(condition: true), "Fail : Pagination bar is not displayed on the advanced data grid when there is three data row present with report set to rows per page as one");
                advanceDataGrid2.Pagination.AssertPaginationTextWithWait("Showing 1-1 of 4", "Fail : Pagination text is not matching with expected text on first page", 5);

                // Removing one row leaves 3; with one row per page that is still 3 pages, so the
                // bar must stay and page 1 shows a new first row.
                removeButton.Click();
                FrameworkUnitTestAssertion.Assert(advanceDataGrid2.Pagination.IsPaginationBarDisaplyed(condition: true), "Fail : Pagination bar is not displayed on the advanced data grid after deleting one row and currently there is only single data row is present");
                advanceDataGrid2.AdvancedGridView.AssertColumnValues("First Name", rowIndex: 0, new String[]{ "Martin" }, "Fail : First Name column values not matching for first page after deleting one row", 5, true);
                advanceDataGrid2.Pagination.AssertPaginationTextWithWait("Showing 1-1 of 3", "Fail : Pagination text is not matching with expected text on first page", 5);

                // Last goes to page 3 of 3; waiting for the spinner lets the reload finish before
                // the row is read.
                advanceDataGrid2.Pagination.ClickOnNavigationButton(NavigationButton.Last);
                advanceDataGrid2.ReportViewer.WaitUntilSpinnerGone();
                advanceDataGrid2.AdvancedGridView.AssertColumnValues("First Name", rowIndex: 0, new String[]{ "Bob" }, "Fail : First Name column values not matching for the last page after deleting one row and navigating to the last page", 5, true);
                FrameworkUnitTestAssertion.Assert(advanceDataGrid2.Pagination.IsPageActive(pageNumber: 3, totalPages: 5), "Fail : Third page is not active when navigated to it by clicking on it");
                advanceDataGrid2.Pagination.AssertPaginationTextWithWait("Showing 3-3 of 3", "Fail : Pagination text is not matching with expected text on third page", 5);
                
                // Removing the only row on page 3 empties that page, so the grid must fall back to
                // page 2, which is now the last of 2 pages, hence "Showing 2-2 of 2".
                removeButton.Click();
                advanceDataGrid2.ReportViewer.WaitUntilSpinnerGone();
                advanceDataGrid2.AdvancedGridView.AssertColumnValues("First Name", rowIndex: 0, new String[]{ "Like" }, "Fail : First Name column values not matching for second page after deleting all data from the last page", 5, true);
                
                FrameworkUnitTestAssertion.Assert(advanceDataGrid2.Pagination.IsPaginationBarDisaplyed(condition: true), "Fail : Pagination bar is not displayed on the advanced data grid after deleting all data from the last page, even when multiple pages are present.");
                FrameworkUnitTestAssertion.Assert(advanceDataGrid2.Pagination.IsPageActive(pageNumber: 2, totalPages: 5), "Fail: Second page is not active after deleting all data from the third page");
                advanceDataGrid2.Pagination.AssertPaginationTextWithWait("Showing 2-2 of 2", "Fail : Pagination text is not matching with expected text after deleting all data from the last page", 5);
                
                // One row left at one row per page means a single page, so the bar is expected to
                // be hidden.
                removeButton.Click();
                FrameworkUnitTestAssertion.Assert(advanceDataGrid2.Pagination.IsPaginationBarDisaplyed(condition: false), "Fail : Pagination bar is displayed on the control when only single row is present");
                advanceDataGrid2.AdvancedGridView.AssertColumnValues("First Name", rowIndex: 0, new String[]{ "Martin" }, "Fail : First Name column values not matching on the first page after deleting all data of other pages", 5, true);
                
                // Removing the last row leaves the grid empty, and the no-data state is checked
                // with a wait of 5.
                removeButton.Click();
                FrameworkUnitTestAssertion.Assert(advanceDataGrid2.AdvancedGridView.HasNoDataWithWait(5), "Fail : RVSP : No data Message is not displayed after removing all rows");

                // Add opens a modal dialog titled "Add"; its Name and FirstName editors are
                // filled, then the values are submitted and the dialog is expected to close.
                addButton.Click();
                PropertyGridDialog propertyGridDialog = new PropertyGridDialog(runFlowPage, "Add", isAutoOpenCloseEnabled: true, isModal: true);
                StringEditor nameEditor = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<StringEditor>("Name");
                nameEditor.Text = "DummyValue";
                StringEditor fNameEditor = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<StringEditor>("FirstName");
                fNameEditor.Text = "Dave";
                propertyGridDialog.SubmitValueOnPropertyGrid();
                propertyGridDialog.PropertyGrid.IsPropertyGridClosed();

                // After the reload exactly one row must exist; the failure message reads the
                // actual count so a mismatch shows what was found.
                advanceDataGrid2.ReportViewer.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(advanceDataGrid2.AdvancedGridView.MatchDataRowsCountWithWait(1, TimeSpan.FromSeconds(5)), $"Fail: Data row count does not match after adding a new row, Expected: '1' and Getting: '{advanceDataGrid2.AdvancedGridView.GetDataRowsCount()}'");
                // One row at one row per page gives one page, so the bar stays hidden even though
                // a row was just added.
                FrameworkUnitTestAssertion.Assert(advanceDataGrid2.Pagination.IsPaginationBarDisaplyed(condition: false), "Fail : Pagination bar is displayed on the advanced data grid after adding a single row when rows per page is set to 1 on the report");
                advanceDataGrid2.AdvancedGridView.AssertColumnValues("First Name", rowIndex: 0, new String[]{ "Dave" }, "Fail : First Name column values not matching for first page after adding new row", 5, true);
                
                // A second add builds a new dialog instance in the same variables; two rows at one
                // per page give 2 pages, so the bar returns with "1-1 of 2".
                addButton.Click();
                propertyGridDialog = new PropertyGridDialog(runFlowPage, "Add", isAutoOpenCloseEnabled: true, isModal: true);
                nameEditor = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<StringEditor>("Name");
                nameEditor.Text = "DummyValue1";
                fNameEditor = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<StringEditor>("FirstName");
                fNameEditor.Text = "Tom";
                propertyGridDialog.SubmitValueOnPropertyGrid();
                propertyGridDialog.PropertyGrid.IsPropertyGridClosed();

                FrameworkUnitTestAssertion.Assert(advanceDataGrid2.Pagination.IsPaginationBarDisaplyed(condition: true), "Fail : Pagination bar is not displayed on the advanced data grid when two rows are added and row per page is set to 1 on the report");
                advanceDataGrid2.Pagination.AssertPaginationTextWithWait("Showing 1-1 of 2", "Fail : Pagination text is not matching with expected text after adding data total 2 data row are present one on each row", 5);
            });
        }

        /// <summary>
        /// Reaches the grid by running a flow from a report row, then checks that paging stays
        /// consistent after sorting, grouping and filtering. The page size here is 3, as the
        /// "Showing 1-3 of 18" text shows, so 18 rows make the 6 pages that Last lands on.
        /// </summary>
        [Test]
        public void PaginationWithSortingAndFiltertingTest()
        {
            WebTestRunner.RunTest((driver) =>
            {
                // The home page is opened by an ID with "List", and its portal spinner is awaited
                // for up to 5 seconds before any component is used.
                HomePage homePage = new HomePage(driver, "dddb05eb-aab0-11e8-9c3b-902b34b3f4ae", "List", this.UserId, this.Password);
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));

                // The report viewer part is switched to Grid mode so its GridView can run an
                // action on a named row.
                ReportViewerPart repV = homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e")
                                                  .SetMode(ReportViewMode.Grid);

                // Running "Run Flow" on the "AdvancedTestFlow" row opens the flow in a slider,
                // which is why the grid below is looked up through Slider and not the home page.
                repV.ReportViewer.GridView.ExecuteActionForRow("AdvancedTestFlow", "Run Flow");

                Slider slider = new Slider(homePage);
                SilverAdvancedDataGrid adg = slider.GetComponentByID<SilverAdvancedDataGrid>("23ca104a-fea6-43c9-9e9f-c3d876843266")
                                                   .SetDataGridMode(AdvancedDataGridMode.SingleSelect);
                adg.Culture = this.Culture;

                // Every sort, group, filter and paging call below goes through this one view, so
                // each step starts from the state the previous one left.
                AdvancedGridView view = adg.AdvancedGridView;
                adg.WaitUntilSpinnerGone();

                /**********
                 * Sorting
                 **********/
                String column = "Bike Price";
                // Before any sorting, the Bike Price column, at index 2, is checked on page 1 as
                // strings.
                view.AssertColumnValues(column, 2, ToStringArray(new[] {3500, 4500, 7100}));

                // An ascending sort on Bike Price is added through the filter layer and only takes
                // effect on Apply.
                view.OpenFilter()
                    .AddSorting(column, SortingOrder.Ascending, false)
                    .Apply();

                // Sorted ascending, page 1 holds the three lowest prices.
                view.AssertColumnValues(column, 2, ToStringArray(new[] {3500, 3500, 3500}));
                view.Pagination.ClickOnNavigationButton(NavigationButton.Next);

                view.Pagination.AssertPageActive(2);
                view.AssertColumnValues(column, 2, ToStringArray(new[] {3800, 3800, 3900}));

                view.Pagination.ClickOnPageNumber(4);
                view.Pagination.AssertPageActive(4);
                view.AssertColumnValues(column, 2, ToStringArray(new[] {4800, 4800, 4900}));

                // Last lands on page 6 because 18 rows at 3 per page make 6 pages.
                view.Pagination.ClickOnNavigationButton(NavigationButton.Last);
                view.Pagination.AssertPageActive(6);
                
                view.AssertColumnValues(column, 2, ToStringArray(new[] {7500, 7599, 7600}));
                
                view.Pagination.ClickOnNavigationButton(NavigationButton.Previous);
                view.Pagination.AssertPageActive(5);

                view.AssertColumnValues(column, 2, ToStringArray(new[] {7100, 7150, 7200}));

                // The descending sort is applied while page 5 is active, and the page stays on 5:
                // descending page 5 holds rows 13-15, which are ascending rows 4-6, so the
                // expected values are page 2's ascending values reversed.
                view.OpenFilter()
                    .AddSorting(column, SortingOrder.Descending, true)
                    .Apply();

                view.AssertColumnValues(column, 2, ToStringArray(new[] {3900, 3800, 3800}));

                // First, under descending order, shows the highest prices, the reverse of
                // ascending page 6.
                view.Pagination.ClickOnNavigationButton(NavigationButton.First);
                view.Pagination.AssertPageActive(1);

                view.AssertColumnValues(column, 2, ToStringArray(new[] {7600, 7599, 7500}));

                /*********************************
                 * Sorting with grouping
                 * ******************************/
                view.OpenFilter().Reset();
                // The reset above must leave no grouping before grouping by Bike Model is added.
                FrameworkUnitTestAssertion.Assert(!view.CheckAnyGroupingRowPresent(), "Fail : No default grouping is expected.");
                view.AddGrouping("Bike Model");
                // Each page shows the group header of the rows it holds, so the header expected
                // changes as the pages move from Commuter through Cruiser to Sport.
                FrameworkUnitTestAssertion.Assert(view.HasGroupingRowsPresentInHierarchical(new[] {"Commuter"}, false), $"Fail: Grouping header 'Commuter' is expected");

                view.Pagination.ClickOnNavigationButton(NavigationButton.Next);
                view.Pagination.AssertPageActive(2);
                FrameworkUnitTestAssertion.Assert(view.HasGroupingRowsPresentInHierarchical(new[] {"Commuter"}, false), $"Fail: Grouping header 'Commuter' is expected");

                view.Pagination.ClickOnPageNumber(4);
                view.Pagination.AssertPageActive(4);
                FrameworkUnitTestAssertion.Assert(view.HasGroupingRowsPresentInHierarchical(new[] {"Cruiser"}, false), $"Fail: Grouping header 'Commuter' is expected");

                view.Pagination.ClickOnNavigationButton(NavigationButton.Last);
                view.Pagination.AssertPageActive(6);
                FrameworkUnitTestAssertion.Assert(view.HasGroupingRowsPresentInHierarchical(new[] {"Sport"}, false), $"Fail: Grouping header 'Commuter' is expected");

                view.Pagination.ClickOnNavigationButton(NavigationButton.Previous);
                view.Pagination.AssertPageActive(5);
                FrameworkUnitTestAssertion.Assert(view.HasGroupingRowsPresentInHierarchical(new[] {"Sport"}, false), $"Fail: Grouping header 'Commuter' is expected");

                // The descending sort on Bike Model is applied while page 5 is active; page 5 then
                // holds what ascending page 2 held, hence Commuter, and page 1 what ascending page
                // 6 held, hence Sport.
                view.OpenFilter()
                    .AddSorting("Bike Model", SortingOrder.Descending, true)
                    .Apply();

                FrameworkUnitTestAssertion.Assert(view.HasGroupingRowsPresentInHierarchical(new[] {"Commuter"}, false), $"Fail: Grouping header 'Commuter' is expected");

                view.Pagination.ClickOnNavigationButton(NavigationButton.First);
                view.Pagination.AssertPageActive(1);
                FrameworkUnitTestAssertion.Assert(view.HasGroupingRowsPresentInHierarchical(new[] {"Sport"}, false), $"Fail: Grouping header 'Commuter' is expected");
                
                /**********
                 * Filtering
                 * ********/
                view.OpenFilter().Reset();
                // The reset must also have cleared every column filter before the unfiltered count
                // is checked.
                FrameworkUnitTestAssertion.Assert(!view.CheckAnyFilterPresent(), "Fail: No applied column filter is expected here");

                // Without filters all 18 rows are counted, 3 per page.
                view.Pagination.AssertPaginationTextWithWait("Showing 1-3 of 18", message: "Fail: Pagination text does not match on no filter is applied");
                // Filtering Mfg Year to 2020 leaves 7 rows, and page 1 is expected active again
                // after the filter is applied.
                view.OpenFilter()
                    .AddColumnFilter("Mfg Year", "2020")
                    .Apply();
                view.Pagination.AssertPageActive(1);
                view.AssertColumnValues("Bike Name", 0, new[] {"Suzuki Gixxer SF", "Suzuki Gixxer xF", "Gladiator 125"});
                view.Pagination.AssertPaginationTextWithWait("Showing 1-3 of 7", message: "Fail: Pagination text does not match, after column filtering");
                
                // Last goes to page 3 since 7 rows at 3 per page need 3 pages, the last holding
                // only row 7.
                view.Pagination.ClickOnNavigationButton(NavigationButton.Last);
                view.Pagination.AssertPageActive(3);
                view.Pagination.AssertPaginationTextWithWait("Showing 7-7 of 7", message: "Fail: Pagination text of last page does not match, after column filtering");
                
                view.OpenFilter().Reset();
                
                view.OpenFilter()
                    .AddColumnFilter("Bike Name", "Gixxer")
                    .Apply();
                view.AssertColumnValues("Bike Name", 0, new[] {"Suzuki Gixxer SF", "Suzuki Gixxer xF"});
                // The "Gixxer" filter keeps two rows, fewer than one page of 3, so the bar is
                // expected to be hidden.
                FrameworkUnitTestAssertion.Assert(view.Pagination.IsPaginationBarDisaplyed(false), "Fail: Pagination bar is not expected as there are only 2 rows");

                view.OpenFilter().Reset();
                // Resetting brings back all 18 rows, and with them the bar.
                FrameworkUnitTestAssertion.Assert(view.Pagination.IsPaginationBarDisaplyed(true), "Fail: Pagination bar is expected after resetting column filter");
            });
        }

        /// <summary>
        /// Checks column moves on a SingleSelect grid, with and without a column filter, and column
        /// widths on an OutputAll grid.
        /// </summary>
        [Test]
        public void ColumnInterchangeAndResizeTest()
        {
            WebTestRunner.RunTest((driver) =>
            {
                // Both grids are looked up on this one flow run page, opened by its ID with the
                // test's credentials.
                RunFlowPage runFlowPage = new RunFlowPage(driver, "94260892-b7ec-11e8-9c42-902b34b3f4ae", this.UserId, this.Password);
                SilverButton nextButton = runFlowPage.GetComponentByID<SilverButton>("e9a8f72c-9ff7-4e01-ac5b-277f9c3c4a08");

                /********************
                 * Single Select grid
                 * ******************/
                SilverAdvancedDataGrid adg = runFlowPage.GetComponentByID<SilverAdvancedDataGrid>("2eab50f3-5f84-4151-8188-1133280443ff")
                                                   .SetDataGridMode(AdvancedDataGridMode.SingleSelect);
                // The second grid is put in OutputAll mode; the width checks below run only on
                // this grid.
                SilverAdvancedDataGrid otputAllAdg = runFlowPage.GetComponentByID<SilverAdvancedDataGrid>("b710b510-72f3-450e-92e8-3f609728de63")
                                                        .SetDataGridMode(AdvancedDataGridMode.OutputAll);

                adg.Culture = this.Culture;
                otputAllAdg.Culture = this.Culture;
                FrameworkUnitTestAssertion.Assert(adg.AdvancedGridView.IsViewLoaded(), "Advanced Data Grid as Single Select grid does not loaded with grid view");
                FrameworkUnitTestAssertion.Assert(otputAllAdg.AdvancedGridView.IsViewLoaded(), "Advanced Data Grid as OutputAll grid does not loaded with grid view");

                // The grid starts with Bike Name then Bike Model; moving Bike Model one step left
                // swaps them, and each value array is then checked at its column's new index.
                string[] expectedColNames = {"Bike Name", "Bike Model"};
                string[] expectedColNamesAfterRearrange = {"Bike Model", "Bike Name"};
                string[] bikeModalExpValue = {"Ducati", "Honda", "Yamaha", "Kawasaki"};
                string[] bikeNameExpValueInPageOne = {"SuperSport", "Rebel 300/500", "SCR 950", "Z125 Pro"};

                //Move single column
                adg.AdvancedGridView.OpenFilter()
                   .MoveColumnLeft("Bike Model", 1);
                
                // After the move, the column names must appear in swapped order.
                adg.AdvancedGridView.AssertExpectedColumnNames(expectedColNamesAfterRearrange, "Fail : Column names on the advanced data grid is not matching with expected values after rearranging column");
                adg.AdvancedGridView.AssertColumnValues("Bike Model", 0, bikeNameExpValueInPageOne, "Fail : 'Bike Model' column row values not matching with expected values after interchanging the column position");
                adg.AdvancedGridView.AssertColumnValues("Bike Name", 1, bikeModalExpValue, "Fail : 'Bike Name' column row values not matching with expected values after interchanging the column position");

                // Reset must restore the original column order.
                adg.AdvancedGridView.OpenFilter().Reset();
                adg.AdvancedGridView.AssertExpectedColumnNames(expectedColNames, "Fail : Column arrengement does not reset after reseting grid");

                // The same move is repeated with a column filter in place, to show that reordering
                // also works on a filtered grid; a second reset restores the order again.
                adg.AdvancedGridView.DoColumnFiltering("Bike Model", "SuperSport");
                adg.AdvancedGridView.OpenFilter()
                   .MoveColumnLeft("Bike Model", 1);

                adg.AdvancedGridView.AssertExpectedColumnNames(expectedColNamesAfterRearrange, "Fail : Column names on the advanced data grid is not matching with expected values after rearranging column");
                adg.AdvancedGridView.OpenFilter().Reset();
                adg.AdvancedGridView.AssertExpectedColumnNames(expectedColNames, "Fail : Column arrengement does not reset after reseting grid");

                /*****************
                 * OutputAll grid
                 * ***************/
                string sizeCalulationCol = "Bike Name";
                // The index passed as rows to the width check below; the existing note explains
                // why 0 is used.
                int colIndex = 0;
                // Resizes Bike Name to 300 straight from the filter layer and checks that the
                // width took effect.
                otputAllAdg.AdvancedGridView.OpenFilter().ResizeColumn(columnName: sizeCalulationCol, width: 300);
                //There is invisible expand/collapse column as 1st column in OutputAll Grid, hence (rows <= 0)
                otputAllAdg.AdvancedGridView.AssertColumnWidth(columnName: sizeCalulationCol, rows: colIndex, expWidth: 300);

                // The layer is kept in a variable because two resizes are chained on its
                // ColumnEditor and Apply must then be called on the same layer; the widths are
                // only checked after Apply.
                GridViewFilterLayer gridViewOpenFilter = otputAllAdg.AdvancedGridView.OpenFilter();
                gridViewOpenFilter.ColumnEditor
                                  .ResizeColumn(columnName: sizeCalulationCol, width: 250)
                                  .ResizeColumn(columnName: "Bike Model", width: 76);
                gridViewOpenFilter.Apply();
                otputAllAdg.AdvancedGridView.AssertColumnWidth(columnName: sizeCalulationCol, rows: colIndex, expWidth: 250);
                // Bike Model is checked at index 1, the column after Bike Name.
                otputAllAdg.AdvancedGridView.AssertColumnWidth(columnName: "Bike Model", rows: 1, expWidth: 76);
            });
        }
    }
}
