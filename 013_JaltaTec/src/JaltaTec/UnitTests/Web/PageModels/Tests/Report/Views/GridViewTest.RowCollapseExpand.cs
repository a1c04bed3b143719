/*
 * Browser tests for the report viewer's grid view, run through WebTestRunner, which hands each
 * NUnit test a Selenium driver. Each test opens a named page in the GRID_VIEW_FOLDER_ID folder,
 * finds a report viewer part by its component ID, switches it to grid mode and asserts that the
 * page and grid loaded before its try block starts. One test follows multi-row selection through
 * sorting, grouping, filtering and deselection, then turns multi-select off. Another collapses and
 * expands grouping rows through header actions, row clicks and refreshes, and the third checks a
 * page whose groups load collapsed. Every finally block calls CheckReportHeaderDialogAndReset, so
 * the header is reset even when an assertion throws.
 */
using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests.Web.PageModels.Report;
using JaltaTec.UnitTests.Web.PageModels.Report.Views;
using NUnit.Framework;
using OpenQA.Selenium.Remote;
using System;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Report.Views
{
    [TestFixture]
    public partial class GridViewTest : BaseUnitTest
    {       

        /// <summary>
        /// Checks that multi-selection is on when the report loads, and how selections behave
        /// across later grid changes. Selections made on rows 1 and 2 survive sorting, grouping and
        /// the removal of both. A column filter clears them, and removing the filter does not bring
        /// them back. Clicking a selection icon a second time unchecks it. The test ends by turning
        /// multi-select off and checking that the row and header selection icons disappear.
        /// </summary>
        [Test]
        public void MultiSelectionModeONOnReportLoadTest()
        {            
            // The page name is passed to HomePage to open the page, and it also appears in the
            // load-failure message.
            string pageName = @"ReportViewerWithCustomDataType";
            // Passed to GetComponentByID to pick out the report viewer part on the page; the
            // string is used only as a key.
            string componentId = @"59f2fb66-6eb2-4a37-a832-7e569ca0a773";

            WebTestRunner.RunTest(driver =>
            {
                // Opens the page inside GRID_VIEW_FOLDER_ID using the driver that WebTestRunner
                // supplies for this run.
                HomePage homePage = new HomePage(driver, GRID_VIEW_FOLDER_ID, pageName);
                // Waits for the portal spinner with an explicit five-second span;
                // RowCollapseExpandTest calls the same method with no argument.
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
                
                ReportViewerPart reportViewerPart = homePage.GetComponentByID<ReportViewerPart>(componentId);
                // The mode is set before the load checks because every later assertion reads
                // through GridView.
                reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;

                // If either load check fails, the assertion throws before the try block, so the
                // finally reset below does not run for that failure.
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.IsReportViewerPartLoaded(), "'" + pageName + "' Page not loaded");
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsViewLoaded(), "Report View not loaded with Grid View");
                
                // Everything inside this try is paired with the header reset in finally, so a
                // failing assertion still leaves the report header reset.
                try
                {
                    //-------------------------------- Default multi-select mode enabled------------------------------------
                    //Checking whether select all icon is visible on header.
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.HasSelectAllIconVisible(), "Fail: RVSP: As multi-selection enabled by default, still select all icon not visible");

                    //Following asserts check presence of multi-selection icon in each row
                    int rowNumber = 1;
                    // Row indices here are used as they stand: rowNumber 1 is the row the messages
                    // call the second row, and thirdRowNumber 2 is the third.
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.HasRowSelectionIconVisible(rowNumber), @"Fail: RVSP: Multi-Selection Icon for second row is not visible");

                    //Following action will perform click on multi-selection icon in second row
                    reportViewerPart.ReportViewer.GridView.ClickOnMultiSelectIconFromRow(rowNumber);

                    //Checking whether multi selection icon on second row is checked or not after performing click on it
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.HasRowSelectIconChecked(rowNumber, true, 2), "Fail: RVSP: Multi-Selection Icon for second row is not checked after clicking on it");
                    
                    //Repeat above steps on third row
                    int thirdRowNumber = 2;
                                        
                    // The same visible, click and checked sequence is repeated on row 2, so that
                    // two rows are selected at once.
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.HasRowSelectionIconVisible(thirdRowNumber), @"Fail: RVSP: Multi-Selection Icon for third row is not visible");

                    reportViewerPart.ReportViewer.GridView.ClickOnMultiSelectIconFromRow(thirdRowNumber);

                    // After two clicks on unselected rows, the selected count below must be
                    // exactly 2; a click that toggled an already selected row would leave fewer.
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.HasRowSelectIconChecked(thirdRowNumber, true, 2), "Fail: RVSP: Multi-Selection Icon for third row is not checked after clicking on it");

                    //Checking whether rows selected are 2 or not
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.GetSelectedRowsCount() == 2, "Fail: RVSP: After selecting 2 rows by clicking on their multi selection icon, "
                        + "It is expected that 2 rows will be selected, but selected row count is not 2.");
                    
                    //------------------------------ Apply ascending sorting and check whether 2 selected rows are still selected or not------------------------------
                    
                    reportViewerPart.ReportViewer.GridView.DoSortingByColumn("First Name", SortingOrder.Ascending, false);
                    // Waits for the report viewer spinner so that the sort order and column values
                    // are read after the grid reloads, not from the grid as it was before sorting.
                    reportViewerPart.ReportViewer.WaitUntilSpinnerGone();
                    //Check whether ascending sorting is applied on 'First Name' column successfully
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.CheckSortingOrder("First Name", SortingOrder.Ascending), @"Fail: Ascending sorting is not applied on the 'First Name' column.");
                    
                    //Check whether correct values were landed under the 'First Name' column after applying ascending sorting or not
                    reportViewerPart.ReportViewer.GridView.AssertColumnValues("First Name", 0, new string[] { "Alden", "Bram", "Bram", "Celia", "Dorian" }, 
                                "Fail: Not getting expected values under the 'First Name' column after doing ascending sorting on it.");

                    //Check whether correct row still persist in selected mode, after applying ascending sorting                             
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.HasRowSelectIconChecked(6, true, 2), "Fail: Already selected row(Bram Holt) gets deselected after applying sorting.");
                    
                    // After sorting, the two selected rows are expected at indices 6 and 9 rather
                    // than 1 and 2, so these checks depend on where sorting places those rows.
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.HasRowSelectIconChecked(9, true, 2), "Fail: Already selected row(Dorian) gets deselected after applying sorting.");                                      
                    
                    //---------------------------- Apply grouping and check whether 2 selected rows are still selected------------------------------
                    
                    reportViewerPart.ReportViewer.GridView.AddGrouping("First Name");
                    
                    // Grouping by First Name merges the two Bram rows into one group, which is why
                    // the header list below has four names while the sorted column had five
                    // values.
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.HasGroupingByColumn("First Name"), @"Fail: Grouping is not applied on the 'First Name' column.");                    
                    
                    //Check whether correct header has visible after applying grouping or not
                    reportViewerPart.ReportViewer.GridView.AssertGroupingRowHeader(new string[] { "Alden", "Bram", "Celia", "Dorian" },
                            "Fail: Not getting expected group header after applying grouping on the 'First Name' column.");
                    
                    // Indices 6 and 9 are checked again after grouping, so these rows are expected
                    // to keep the same positions once group header rows are added.
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.HasRowSelectIconChecked(6, true, 2), "Fail: Already selected row(Bram Holt) gets deselected after applying grouping.");
                    
                    // Only these two rows are checked here; the selected count is not read again
                    // after grouping.
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.HasRowSelectIconChecked(9, true, 2), "Fail: Already selected row(Dorian) gets deselected after applying grouping.");
                    
                    //----------------------- Remove above applied grouping and recheck above selected rows are still selected------------------------------
                    
                    reportViewerPart.ReportViewer.GridView.RemoveGrouping("First Name");
                    
                    // The negated check confirms that removing the grouping took effect before
                    // sorting is cleared.
                    FrameworkUnitTestAssertion.Assert(!reportViewerPart.ReportViewer.GridView.HasGroupingByColumn("First Name"), @"Fail: Grouping is still applied on the 'First Name' column, after removing it.");                    
                    
                    // Passing SortingOrder.None clears the sort. The last argument is true here
                    // but false in the ascending call above; both values are passed as given.
                    reportViewerPart.ReportViewer.GridView.DoSortingByColumn("First Name", SortingOrder.None, true);
                    // Sorting changes reload the grid, so this wait has to come before the
                    // unsorted values are read.
                    reportViewerPart.ReportViewer.WaitUntilSpinnerGone();
                    // With sorting cleared, the column goes back to its load order (Celia, Dorian,
                    // Bram, Alden, Bram), unlike the alphabetical list checked earlier.
                    reportViewerPart.ReportViewer.GridView.AssertColumnValues("First Name", 0, new string[] { "Celia", "Dorian", "Bram", "Alden", "Bram" }, 
                                "Fail: Not getting expected values under the 'First Name' column after removing sorting from it.");
                    
                    // With both grouping and sorting removed, the selections are expected back at
                    // the original indices 1 and 2.
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.HasRowSelectIconChecked(rowNumber, true, 2), "Fail: Already selected row(Bram Holt) gets deselected after removing grouping and sorting.");
                    
                    // This is the last check that the selection survived; the Age filter that
                    // follows is expected to clear it.
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.HasRowSelectIconChecked(thirdRowNumber, true, 2), "Fail: Already selected row(Dorian) gets deselected after removing grouping and sorting.");
                    
                    //------------------------------------ Adding Age filter and asserting--------------------------------------
                    //As age is also available as a filtering column, lets add a filter by age				
                    reportViewerPart.ReportViewer.GridView.DoColumnFiltering("Age", "22");
                    // The filter reloads the grid, and this wait lets it finish before the
                    // filtered column is read.
                    reportViewerPart.ReportViewer.WaitUntilSpinnerGone();
                    // Filtering Age on 22 leaves exactly one row, Dorian. The message text is the
                    // one used for the sorting check.
                    reportViewerPart.ReportViewer.GridView.AssertColumnValues("First Name", 0, new string[] { "Dorian" }, 
                                "Fail: Not getting expected values under the 'First Name' column after doing ascending sorting on it.");
                    
                    // Expects the filter to clear the selection, with 0 passed as the expected
                    // count. The interpolated message is built before Assert runs, so
                    // GetSelectedRowsCount is called here whether or not the check passes.
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.MatchSelectedRowCountWithWait(0, 5), 
                        $"Fail: Multi selected rows are not getting deselected after applying filtering, expected selected row count as '0' but getting '{reportViewerPart.ReportViewer.GridView.GetSelectedRowsCount()}'");

                    // Removing the filter reloads the grid, so the wait that follows guards the
                    // next read, as it does after sorting.
                    reportViewerPart.ReportViewer.GridView.RemoveColumnFiltering("Age");
                    // Waits for the grid to finish reloading before the column values are checked.
                    reportViewerPart.ReportViewer.WaitUntilSpinnerGone();
                    // All five rows return, in the same unsorted order checked after sorting was
                    // cleared.
                    reportViewerPart.ReportViewer.GridView.AssertColumnValues("First Name", 0, new string[] { "Celia", "Dorian", "Bram", "Alden", "Bram" }, 
                                "Fail: Not getting expected values under the 'First Name' column after removing filtering.");

                    // The count stays 0 after the filter is removed, so a selection cleared by
                    // filtering is expected to stay cleared.
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.MatchSelectedRowCountWithWait(0, 5), 
                        $"Fail: Not getting expected rows as selected after removing filtering, expected selected row count as '0' but getting '{reportViewerPart.ReportViewer.GridView.GetSelectedRowsCount()}'");

                    //---------------------------------- Perform de selection----------------------                                       
                    
                    reportViewerPart.ReportViewer.GridView.ClickOnMultiSelectIconFromRow(rowNumber);
                    
                    // The selection was cleared by the filter, so this click selects row 1 again
                    // and the check expects it checked.
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.HasRowSelectIconChecked(rowNumber, true, 2), "Fail: RVSP: Multi-Selection Icon for second row is not checked after clicking on it");

                    // The literal 2 is the same row as thirdRowNumber.
                    reportViewerPart.ReportViewer.GridView.ClickOnMultiSelectIconFromRow(2);
                    
                    // Rows 1 and 2 are now both selected again, which sets up the deselection
                    // clicks below.
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.HasRowSelectIconChecked(2, true, 2), "Fail: RVSP: Multi-Selection Icon for third row is not checked after clicking on it");

                    //De-select by click on each multi-select icon
                    reportViewerPart.ReportViewer.GridView.ClickOnMultiSelectIconFromRow(rowNumber);
                    // A second click on a selected row is expected to uncheck it, so the same
                    // HasRowSelectIconChecked call is negated here.
                    FrameworkUnitTestAssertion.Assert(!reportViewerPart.ReportViewer.GridView.HasRowSelectIconChecked(rowNumber, true, 2), "Fail: RVSP: Multi-Selection Icon (which is already checked) for second row is not un-checked after clicking on it");

                    // Clicking row 2 again toggles it off, in the same way as row 1.
                    reportViewerPart.ReportViewer.GridView.ClickOnMultiSelectIconFromRow(2);
                    // After both toggles, the selected count below is expected to be 0.
                    FrameworkUnitTestAssertion.Assert(!reportViewerPart.ReportViewer.GridView.HasRowSelectIconChecked(2, true, 2), "Fail: RVSP: Multi-Selection Icon (which is already checked) for third row is not un-checked after clicking on it");

                    //Checking whether rows selected are 0 or not
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.GetSelectedRowsCount() == 0, "Fail: RVSP: After De-selecting 2 of 2 selected rows by clicking on their multi selection icon, "
                        + "It is expected that 0 rows will be selected, but selected row count is not 0.");
                    
                    #region Disable multi-selection 
                    // Opens the grid filter layer from the report header; the layer object it
                    // returns is used to change the multi-select setting.
                    GridViewFilterLayer gridViewFilterLayer = reportViewerPart.ReportViewer.ReportHeader.ClickOnGridFilter();
                    // The calls are chained, so the toggle takes effect only once Apply is called
                    // on what ToggleMultiSelect returns.
                    gridViewFilterLayer.ToggleMultiSelect().Apply();
                    
                    // Multi-select was on by default, so one toggle turns it off and the row
                    // selection icon is expected to be gone.
                    FrameworkUnitTestAssertion.Assert(!reportViewerPart.ReportViewer.GridView.HasRowSelectionIconVisible(rowNumber),
                        @"Fail: RVSP: After default enabled multi-select mode disabled, Multi-Selection Icon for second row is still visible");

                    // The header select-all icon is expected to disappear along with the row
                    // icons.
                    FrameworkUnitTestAssertion.Assert(!reportViewerPart.ReportViewer.GridView.HasSelectAllIconVisible(), "Fail: RVSP: After default enabled multi-select mode disabled, still select all icon visible");

                    #endregion
                }
                finally
                {
                    // Runs whether the try block passed or threw, so the multi-select toggle and
                    // other header changes made above are reset.
                    reportViewerPart.ReportViewer.ReportHeader.CheckReportHeaderDialogAndReset();
                }                
            });
        }

        /// <summary>
        /// Checks row expansion on a page whose report is grouped, starting from the expanded state
        /// it loads in. The test uses Collapse All and Expand All from the header dialog, then
        /// clicks on single grouping rows. It also checks that collapsed groups stay collapsed
        /// after a refresh. Expansion is checked through data row 0 for the first group and data
        /// row 3 for the second, together with the expand/collapse icon on each group row.
        /// </summary>
        [Test]
        public void RowCollapseExpandTest()
        {
            // This page name selects a report set up to load sorted and grouped.
            string pageName = @"DefaultSortedGroupedReportsPage";
            // Passed to GetComponentByID as the key of the report viewer part to test.
            string componentId = @"d5cd386b-f1ba-4171-a361-23ffe89c1afc";

            WebTestRunner.RunTest(driver =>
            {
                // Opens the page from GRID_VIEW_FOLDER_ID in the same way as the other tests.
                HomePage homePage = new HomePage(driver, GRID_VIEW_FOLDER_ID, pageName);
                // Uses the overload with no argument, unlike the five-second span passed in the
                // other two tests.
                homePage.WaitForPortalSpinner();
                
                // The part is looked up after the portal spinner wait, so the page has finished
                // loading first.
                ReportViewerPart reportViewerPart = homePage.GetComponentByID<ReportViewerPart>(componentId);
                // Switches to grid mode so that the row and group checks below act on the grid.
                reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;

                // Fails with the page name if the report viewer part did not load.
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.IsReportViewerPartLoaded(), "'" + pageName + "' Page not loaded");
                // Checks that the grid view itself loaded, separately from the part.
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsViewLoaded(), "Report View not loaded with Grid View");
                // Waits on the part's own spinner as well, after the load checks, before reading
                // row state.
                reportViewerPart.WaitUntilSpinnerGone();
                
                // All expand and collapse steps run inside try, so the header reset in finally
                // happens even if one of them fails.
                try
                {                    
                    // The middle argument is the expected state and 5 is passed with it, so row 0
                    // must be expanded on load.
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.HasRowExpanded(0, true, 5), @"Fail : RVSP : Report loaded in GridView expanded mode, still first row is collapsed");
                    
                    //Check the CollapseAll click effect----------------------
                    reportViewerPart.ReportViewer.ReportHeader.ClickOnConfigurationIcon();
                    // Checks that the configuration icon opened the header dialog, because
                    // Collapse All and Expand All are reached through that dialog.
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.ReportHeader.IsReportHeaderDialogDisplayed(),
                        @"Fail : RVSP : Report Header dialog box is not opened after clicking on configuration icon on header");
                    // Collapses every group, so row 0 must turn collapsed even though it loaded
                    // expanded.
                    reportViewerPart.ReportViewer.ReportHeader.CollapseAllGroupings();
                    
                    //First row in grid view need to be collapsed after CollapseAll, Even though it was expanded before.
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.HasRowExpanded(0, false, 5), @"Fail : RVSP : After grid collapse action performed, first row need to be in collapse mode");

                    //Check the ExpandAll click effect----------------------
                    reportViewerPart.ReportViewer.ReportHeader.ExpandAllGroupings();
                    // Expand All reverses the collapse, so row 0 must be expanded again.
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.HasRowExpanded(0, true, 5), @"Fail : RVSP : After grid expand action performed, first row need to be in expanded mode");

                    //Check row collapse and expand by click on Expand/Collapse icon on grouping column(First/second grouping row).
                    //Collapse any 'Grouping' row and check its corresponding Normal data rows are collapsed or not.---------------------
                    GroupRow firstGroupRow = new GroupRow("False");
                    // The group row is found by the label given to GroupRow. Each click toggles
                    // it: collapse here, expand next, then collapse again.
                    reportViewerPart.ReportViewer.GridView.ClickOnGropingRow(firstGroupRow);
                    
                    // Collapsing the group hides its data rows, starting with row 0.
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.HasRowExpanded(0, false, 5), @"Fail : RVSP : After grid collapse action performed first grouping row, its data rows has to be hidden");
                    // The icon on the group row must show collapsed to match its hidden data rows.
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.HasExpandedIconOnGroupingRow(firstGroupRow, false), @"Fail : RVSP : After grid collapse action performed first grouping row, its Expand/Collapse icon has to be in collapsed mode");

                    //Expand the same 'Grouping' row and check its corresponding Normal data rows are expanded or not.
                    reportViewerPart.ReportViewer.GridView.ClickOnGropingRow(firstGroupRow);

                    // The second click expands the group again, so both its data rows and its icon
                    // must show the expanded state.
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.HasRowExpanded(0, true, 5), @"Fail : RVSP : after expanded first grouping row, its data rows has to be visible, but they are not.");
                    // The icon must switch back to expanded along with the data rows.
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.HasExpandedIconOnGroupingRow(firstGroupRow, true), @"Fail : RVSP : After grid expand action performed on first grouping row, its Expand/Collapse icon has to be in expanded mode");

                    //Again collapse same 'Grouping' row
                    reportViewerPart.ReportViewer.GridView.ClickOnGropingRow(firstGroupRow);
                    
                    // The third click leaves the first group collapsed before Refresh is called.
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.HasRowExpanded(0, false, 5), @"Fail : RVSP : After grid collapse action performed first grouping row, its data rows has to be hidden");
                    // The icon is checked again so that the collapsed state is confirmed before
                    // the refresh.
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.HasExpandedIconOnGroupingRow(firstGroupRow, false), @"Fail : RVSP : After grid collapse action performed first grouping row, its Expand/Collapse icon has to be in collapsed mode");
 
                    //Perform refresh action
                    reportViewerPart.ReportViewer.ReportHeader.Refresh();

                    //Since first grouping row is Collapsed, its data rows need to be hidden and Expand/Collapse icon need to be in collapsed mode.
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.HasRowExpanded(0, false, 5), @"Fail : RVSP : After grid collapse action performed first grouping row, its data rows has to be hidden");
                    // After Refresh, the first group's data rows and icon are both expected to
                    // stay collapsed.
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.HasExpandedIconOnGroupingRow(firstGroupRow, false), @"Fail : RVSP : After grid collapse action performed first grouping row, its Expand/Collapse icon has to be in collapsed mode");

                    //Check same for second grouping row working or not---------------------                    
                    GroupRow secondGroupRow = new GroupRow("True");
                    // The second group is collapsed while the first is already collapsed, so both
                    // are collapsed at the refresh below.
                    reportViewerPart.ReportViewer.GridView.ClickOnGropingRow(secondGroupRow);
                    
                    // The second group's data rows are checked from row 3, because row 0 belongs
                    // to the first group.
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.HasRowExpanded(3, false, 5), @"Fail : RVSP : After grid collapse action performed first grouping row, its data rows has to be hidden");                                       
                    // The second group's icon must show collapsed. The message text is the one
                    // used for the first group.
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.HasExpandedIconOnGroupingRow(secondGroupRow, false), @"Fail : RVSP : After grid collapse action performed first grouping row, its Expand/Collapse icon has to be in collapsed mode");

                    //Perform refresh action again
                    reportViewerPart.ReportViewer.ReportHeader.Refresh();
                    
                    // After the second refresh, the first group is expected to stay collapsed, as
                    // it did after the first refresh.
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.HasRowExpanded(0, false, 5), @"Fail : RVSP : After refresh action performed, Data rows under collapsed 'First' grouping row has to be hidden");                                       
                    // The first group's icon must still be in collapsed mode after the refresh.
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.HasExpandedIconOnGroupingRow(firstGroupRow, false), @"Fail : RVSP : After refresh action performed, First grouping row Expand/Collapse icon has to be in collapsed mode");                    

                    // Checks the same for the second group through row 3.
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.HasRowExpanded(3, false, 5), @"Fail : RVSP : After refresh action performed, Data rows under collapsed 'Second' grouping row has to be hidden");                                       
                    // Both group icons must show collapsed after the refresh for the test to pass.
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.HasExpandedIconOnGroupingRow(secondGroupRow, false), @"Fail : RVSP : After refresh action performed, Second grouping row Expand/Collapse icon has to be in collapsed mode");                    
                }
                finally
                {
                    // Always runs at the end, so the header dialog use and row toggles above are
                    // followed by a reset.
                    reportViewerPart.ReportViewer.ReportHeader.CheckReportHeaderDialogAndReset();
                }                
            });
        }
        
        /// <summary>
        /// Loads a page whose report is set to collapse on load and checks that both grouping rows
        /// start collapsed. It then clicks each group once to expand it and checks that the data
        /// rows and both icons show expanded.
        /// </summary>
        [Test]
        public void GroupingRowCollapsedOnLoad()
        {
            // This page name selects a report set up to collapse on load.
            string pageName = @"DefaultCollapseAndAddColumnTestPage";
            // Passed to GetComponentByID as the key of the report viewer part.
            string componentId = @"154dc850-6be7-49f1-97fd-19848e884b3e";

            WebTestRunner.RunTest(driver =>
            {
                // Opens the page from GRID_VIEW_FOLDER_ID, as the other tests do.
                HomePage homePage = new HomePage(driver, GRID_VIEW_FOLDER_ID, pageName);
                // Uses the same five-second wait as MultiSelectionModeONOnReportLoadTest.
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
                
                // The part is looked up after the wait so that it exists on the page.
                ReportViewerPart reportViewerPart = homePage.GetComponentByID<ReportViewerPart>(componentId);
                // Grid mode is needed for the group row checks that follow.
                reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;

                // Fails with the page name if the part did not load.
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.IsReportViewerPartLoaded(), "'" + pageName + "' Page not loaded");
                // Checks that the grid view loaded before the group checks run.
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsViewLoaded(), "Report View not loaded with Grid View");
                
                // The group clicks run inside try, so the reset in finally runs even if one of the
                // checks fails.
                try
                {                                                            
                    // The two group rows are identified by the labels "False" and "True", the same
                    // labels used in RowCollapseExpandTest.
                    GroupRow firstGroupRow = new GroupRow("False"), secondGroupRow = new GroupRow("True");
                    // On a page that collapses on load, row 0 must be collapsed with no action
                    // taken.
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.HasRowExpanded(0, false, 5), @"Fail : RVSP : Report Viewer setting set to 'Collapse On Load', It expected that all grouping rows has to be in collapse mode, but they are not");
                    // The first group's icon must show collapsed from the start.
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.HasExpandedIconOnGroupingRow(firstGroupRow, false), @"Fail : RVSP : As Report viewer loaded in collapse mode, Expand/Collapse icons on all grouping rows has to be in collapsed mode");
                    // The second group's icon must also show collapsed from the start.
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.HasExpandedIconOnGroupingRow(secondGroupRow, false), @"Fail : RVSP : As Report viewer loaded in collapse mode, Expand/Collapse icons on all grouping rows has to be in collapsed mode");

                    //Expanded all groups
                    reportViewerPart.ReportViewer.GridView.ClickOnGropingRow(secondGroupRow);
                    // Each group starts collapsed, so one click on each expands it; the second
                    // group is clicked before the first.
                    reportViewerPart.ReportViewer.GridView.ClickOnGropingRow(firstGroupRow);

                    //Reporting needs to be in expand mode and also whole grouping rows are the in the same mode
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.HasRowExpanded(0, true, 5), @"Fail : RVSP : After clicking on expand all icon, It expected that all grouping rows has to be in expand mode, but they are not");
                    // Both icons must show expanded after the clicks; the messages call these
                    // clicks expand all.
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.HasExpandedIconOnGroupingRow(firstGroupRow, true), @"Fail : RVSP : After clicking on expand all icon, Expand/Collapse icons on all grouping rows has to be in expand mode");
                    // The second group's icon must also show expanded.
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.HasExpandedIconOnGroupingRow(secondGroupRow, true), @"Fail : RVSP : After clicking on expand all icon, Expand/Collapse icons on all grouping rows has to be in expand mode");
                }
                finally
                {
                    // Resets the report header after the test, whether it passed or failed.
                    reportViewerPart.ReportViewer.ReportHeader.CheckReportHeaderDialogAndReset();
                }                
            });
        }
    }
}
