/*
 * Drives a report viewer part in a browser through page models to check, end to end, how its grid
 * view reacts to data changes and to run-time column property edits. Each test runs inside
 * WebTestRunner.RunTest, which hands it a driver. Each test then opens a HomePage, finds the
 * ReportViewerPart by component ID and switches it to grid mode before asserting on rows, headers
 * and the pager. The pagination test changes the report's data by starting FlowEngine flows by ID,
 * and it waits for the spinner after each flow before reading the grid. The two column tests share
 * one page and component. Each edit opens the column properties dialog, changes a property,
 * submits, applies the grid layer changes and finds the part again before checking the result.
 * Every test ends with a finally block that runs a reset step whether or not an assertion failed.
 */
using NUnit.Framework;
using System;
using System.Data.SqlClient;
using EdgeDriver = OpenQA.Selenium.Edge.EdgeDriver;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;
using JaltaTec.UnitTests.Web.PageModels.Report;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests.Web.PageModels.Report.Views;
using OpenQA.Selenium.Remote;
using TorveNor;
using System.Linq;
using TorveNor.Design.Flow;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Report.Views
{
    [TestFixture()]
    public partial class GridViewTest : BaseUnitTest
    {

        /// <summary>
        /// Checks paging in a report that shows one row per page while rows are removed and added
        /// under the open run dialog. The expected first names and paging texts trace the data:
        /// three rows (David, Martin, Like), then two after the last page's row goes, then one
        /// (Martin), then none, then Bob, then two rows again.
        /// </summary>
        [Test()]
        public void PaginationTestWhenAddingOrDeletingData()
        {
            // Folder holding the "List" home page used only by this test; the column tests below
            // use the shared grid view folder instead.
            string folderID = "7c1eca72-8205-11e9-9c7c-902b34b3f4ae";
            // All page work happens inside this callback, which receives the browser driver from
            // WebTestRunner.
            WebTestRunner.RunTest((driver) =>
            {
                // The try wraps every data-changing flow, so the cleanup flow in finally still
                // runs when an assertion throws midway.
                try
                {
                    // Runs before the page is opened; the first checks below expect three rows at
                    // one per page, so the test relies on the data this flow leaves behind.
                    FlowEngine.Start("cd96b92d-8205-11e9-9c7c-902b34b3f4ae");

                    var homePage = new HomePage(driver, folderID, "List");

                    // Waits up to 5 seconds for the portal spinner so the component lookup below
                    // runs against a loaded page.
                    homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));

                    var reportViewerPart = homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
                    // Grid mode is set before GridView is used on the next line, because the "Run
                    // Report" row action is found through the grid.
                    reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;

                    var reportName = "ReportWithSingleRowOnEachPage";

                    // Runs the named report from its row in the report list; this opens the run
                    // dialog, and every later check goes through that dialog.
                    reportViewerPart.ReportViewer.GridView.ExecuteActionForRow(reportName, "Run Report");
                    homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));

                    // The dialog is modelled by its report name, and its own ReportViewerPart is
                    // separate from the list part above, so it needs its own switch to grid mode
                    // and its own spinner wait.
                    var runReportDialog = new RunReportDialog(homePage, reportName);
                    runReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
                    runReportDialog.ReportViewerPart.WaitUntilSpinnerGone();

                    // The dialog's viewer must be loaded and in grid view before row counts, the
                    // pager and the paging text are read.
                    FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.IsReportViewerPartLoaded(), $"'{reportName}' report not loaded");

                    FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.GridView.IsViewLoaded(), "Report not loaded with Grid View");
                    // Polls up to 10 seconds for exactly one data row; the failure message reads
                    // the row count again after the wait has ended.
                    FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.GridView.MatchDataRowsCountWithWait(1, TimeSpan.FromSeconds(10)), $"Fail: Data row count does not match when rows per page is set to 1. Expected row count: 1 but getting: {runReportDialog.ReportViewerPart.GridView.GetDataRowsCount()}");
                    FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.HasPagingControlsDisplayed(expectedBarItemsCount: 5), $"Fail : Pagination bar is not loaded even when report has 4 pages - one row data on each page");
                    runReportDialog.ReportViewerPart.GridView.AssertColumnValues("First Name", 0, new string[] { "David" }, "Fail: First Name column values not matching for first page", isSortedColumn: false);
                    // Worked example: "Showing 1-1 of 3" is row 1 through row 1 of 3 rows, which
                    // matches one row per page across three pages.
                    runReportDialog.ReportViewerPart.AssertPagingText("Showing 1-1 of 3", "Fail: Pagination text is not matching with expected text on first page");

                    // Jumps straight to the last page; the spinner wait lets the new page render
                    // before its column values are read.
                    runReportDialog.ReportViewerPart.NavigateGridPage(GridNavigation.LastPage);
                    runReportDialog.ReportViewerPart.WaitUntilSpinnerGone();
                        
                    runReportDialog.ReportViewerPart.GridView.AssertColumnValues("First Name", 0, new string[] { "Like" }, "Fail: First Name column values not matching for the last page", isSortedColumn: false);
                    FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.HasPagingControlsDisplayed(expectedBarItemsCount: 5), "Fail: Pagination bar is not displayed when navigating to the last page");
                    // With three rows at one per page, the last-page button lands on page 3, so
                    // page 3 is expected to be active and the text to read "Showing 3-3 of 3".
                    FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.HasPageActive(pageNumber: 3, totalPageButtons: 5), "Fail: Third page is not active when navigated to it by clicking on the last page button");
                    runReportDialog.ReportViewerPart.AssertPagingText("Showing 3-3 of 3", "Fail: Pagination text is not matching with expected text on first page");

                    // Runs while the viewer sits on page 3. The checks that follow expect that
                    // page's row to be gone, the viewer to show page 2 (Martin) as the new last
                    // page and the text to read "Showing 2-2 of 2", not an empty page 3.
                    FlowEngine.Start("f1ed5a57-82c8-11e9-9c7c-902b34b3f4ae");
                    runReportDialog.ReportViewerPart.WaitUntilSpinnerGone();

                    runReportDialog.ReportViewerPart.GridView.AssertColumnValues("First Name", 0, new string[] { "Martin" }, "Fail: First Name column values not matching for the new last page after deleting all data from the old last page", isSortedColumn: false);
                    FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.HasPagingControlsDisplayed(expectedBarItemsCount: 5), "Fail: Pagination bar is not displayed on the second page after deleting all data from the last page");
                    FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.HasPageActive(pageNumber: 2, totalPageButtons: 5), "Fail: Second page is not active after deleting all data from the third/last page");
                    runReportDialog.ReportViewerPart.AssertPagingText("Showing 2-2 of 2", "Fail: Pagination text is not matching with expected text of the second page after deleting all data from the third/last page");

                    // Going back to page 1 confirms that David is still the first row and that the
                    // total has dropped to 2, giving "Showing 1-1 of 2".
                    runReportDialog.ReportViewerPart.NavigateGridPage(GridNavigation.FirstPage);
                    runReportDialog.ReportViewerPart.WaitUntilSpinnerGone();

                    runReportDialog.ReportViewerPart.GridView.AssertColumnValues("First Name", 0, new string[] { "David" }, "Fail: First Name column values not matching for the first page", isSortedColumn: false);
                    FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.HasPagingControlsDisplayed(expectedBarItemsCount: 5), "Fail : Pagination bar is not displayed when navigating from the last page to the first page");
                    FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.HasPageActive(pageNumber: 1, totalPageButtons: 5), "Fail: First page is not active when navigated to it by clicking on the first page button");
                    runReportDialog.ReportViewerPart.AssertPagingText("Showing 1-1 of 2", "Fail: Pagination text is not matching with expected text on first page");

                    // Runs while on page 1; the next check expects Martin to be the first row once
                    // page 1's row has been removed.
                    FlowEngine.Start("5c34f702-82cb-11e9-9c7c-902b34b3f4ae");

                    runReportDialog.ReportViewerPart.WaitUntilSpinnerGone();
                    runReportDialog.ReportViewerPart.GridView.AssertColumnValues("First Name", 0, new string[] { "Martin" }, "Fail: First Name column values not matching for the new first page after deleting all data from the old first page", isSortedColumn: false);

                    // Negated check: with a single row there is only one page, so the pager is
                    // expected to be hidden.
                    FrameworkUnitTestAssertion.Assert(!runReportDialog.ReportViewerPart.HasPagingControlsDisplayed(expectedBarItemsCount: 5), "Fail: Pagination bar is displayed on the report viewer when only single row and single page is present");

                    // The check below allows 5 for the "No data to display" message after this
                    // flow. The same flow ID is the one started in finally.
                    FlowEngine.Start("c38b9771-821c-11e9-9c7c-902b34b3f4ae");

                    runReportDialog.ReportViewerPart.WaitUntilSpinnerGone();

                    FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.GridView.HasNoDataWithWait(5), "Fail: 'No data to display' message is not shown on grid view when all data's are deleted");

                    // After this flow the grid is expected to show Bob as its only row, and the
                    // pager to stay hidden.
                    FlowEngine.Start("ef11efdd-821c-11e9-9c7c-902b34b3f4ae");

                    runReportDialog.ReportViewerPart.WaitUntilSpinnerGone();

                    runReportDialog.ReportViewerPart.GridView.AssertColumnValues("First Name", 0, new string[] { "Bob" }, "Fail: First Name column values not matching after new data to the report", isSortedColumn: false);
                    FrameworkUnitTestAssertion.Assert(!runReportDialog.ReportViewerPart.HasPagingControlsDisplayed(expectedBarItemsCount: 5), "Fail: Pagination bar is displayed on the report viewer when only single row and single page is present");

                    // Same flow started a second time. The checks after it still expect Bob as the
                    // first row, but also "Showing 1-1 of 2" and a visible pager, so the second
                    // run is expected to add a row that lands on a new page 2.
                    FlowEngine.Start("ef11efdd-821c-11e9-9c7c-902b34b3f4ae");

                    runReportDialog.ReportViewerPart.WaitUntilSpinnerGone();

                    runReportDialog.ReportViewerPart.GridView.AssertColumnValues("First Name", 0, new string[] { "Bob" }, "Fail: First Name column values not matching after new data to the report", isSortedColumn: false);
                    runReportDialog.ReportViewerPart.WaitUntilSpinnerGone();

                    FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.HasPagingControlsDisplayed(expectedBarItemsCount: 5), "Fail: Pagination bar is not displayed on the report viewer after adding one new data as data per page is set to 1 on report");
                    runReportDialog.ReportViewerPart.AssertPagingText("Showing 1-1 of 2", "Fail: Pagination text is not matching with expected text on first page after adding new data which is displayed on the new page");
                }
                finally
                {
                    // Starts the same flow that precedes the no-data check above, and it runs
                    // whether the test passed or failed.
                    FlowEngine.Start("c38b9771-821c-11e9-9c7c-902b34b3f4ae");
                }                
            });
        }

        /// <summary>
        /// Checks that choosing Ascending or Descending in a column's Sorting property reorders the
        /// grid, and that choosing None brings back the original row order.
        /// </summary>
        [Test()]
        public void SortingThroughEditColumnTest()
        {
            // EditColumnPropertiesTest uses the same component and page, and both tests reset the
            // report header in finally, since column edits here act on that shared viewer.
            string componentId = "76877560-f93a-4b22-ac8a-b260e287e131";
            string pageName = "ColumnPropertyEditPage";
            WebTestRunner.RunTest((driver) =>
            {
                var homePage = new HomePage(driver, GRID_VIEW_FOLDER_ID, pageName);
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));

                var reportViewerPart = homePage.GetComponentByID<ReportViewerPart>(componentId);

                reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                reportViewerPart.ReportViewer.WaitUntilSpinnerGone();

                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.IsReportViewerPartLoaded(), "Report Viewer part is not loaded");
                // These load checks sit before the try, so if one fails the header reset in
                // finally is skipped; no column setting has been changed by then.
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.IsDataLoaded(refreshCycles: 5), "Fail: Data is not loaded");

                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsViewLoaded(), "Fail : Report viewer not loaded with GridView");
                
                try
                {
                    //When no sort (sort none) is set for a gridview report column
                    reportViewerPart.ReportViewer.GridView.AssertExpectedColumnNames(new string[] { "LAST NAME", "IS MARRIED" }, "Fail : Report : Names of default columns are not matching with expected column names", delayToLoadInMilliSec: 5);

                    var columnName = "Is Married";                   
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.HasColumnActionPresent(columnName, dataRowIndex: 1, GridViewAction.editColumn) == true, $"Fail : RVSP : No edit action icon found on '{columnName}' Column.");

                    // Baseline unsorted order. The ascending and descending expectations are
                    // derived from this array, and the final None check compares against it
                    // unchanged.
                    var expectedColumnValuesForFalseDataRows = new string[] { "False", "False", "True", "True", "False" };
                    reportViewerPart.ReportViewer.GridView.AssertColumnValues(columnName, dataRowIndex: 1, expectedColumnValuesForFalseDataRows, $"Fail : RVSP : Default values for column '{columnName}' not matching", delayToLoadInMilliSec: 5, isSortedColumn: false);

                    //When Sorting Ascending (asc) is set for a gridview report column from the Edit Column Properties
                    reportViewerPart.ReportViewer.GridView.OpenColumnPropertiesEditor(columnName);

                    // A fresh dialog model is built after every OpenColumnPropertiesEditor call
                    // rather than reusing an earlier one.
                    var propertyEditorDialog = new PropertyGridDialog(homePage, $"Edit {columnName}", true, true) { IsColumnPropertyEditorDialog = true };
                    var showAdvancedproperies = propertyEditorDialog.PropertyGrid.GetEditorByDataLabel<BoolEditor>("Show Advanced Properties");
                    // The Sorting editor is looked up only after this toggle and the spinner wait
                    // that follows it, so the dialog has finished updating before editors are
                    // searched.
                    showAdvancedproperies.Value = true;

                    propertyEditorDialog.WaitUntilSpinnerGone();

                    var sortingOptions = propertyEditorDialog.PropertyGrid.GetEditorByDataLabel<ComboEditor>("Sorting");
                    sortingOptions.ClickOnDropDownButton();
                    sortingOptions.SelectItem("Ascending");

                    // The grid is not read straight after submitting.
                    // ApplyCurrentGridFilterLayerChanges runs first, and only then is the part
                    // found again and put back in grid mode.
                    propertyEditorDialog.SubmitValueOnPropertyGrid();

                    reportViewerPart.ReportViewer.GridView.ApplyCurrentGridFilterLayerChanges();

                    // Finds the part again by ID instead of reusing the earlier object, so later
                    // reads start from the component as found after the apply.
                    reportViewerPart = homePage.GetComponentByID<ReportViewerPart>(componentId);
                    reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    
                    // Worked example: {False, False, True, True, False} ordered as strings gives
                    // {False, False, False, True, True}, because "False" sorts before "True".
                    var ascendingSortedColumnValues = expectedColumnValuesForFalseDataRows.OrderBy(t => t).ToArray();
                    reportViewerPart.ReportViewer.GridView.AssertColumnValues(columnName, dataRowIndex: 1, ascendingSortedColumnValues, $"Fail : RVSP : Values for column '{columnName}' not matching after changing sorting to Ascending from column property editor", delayToLoadInMilliSec: 5, isSortedColumn: false);
                    
                    //When Sorting Descending (desc) is set for a gridview report column from the Edit Column Properties
                    reportViewerPart.ReportViewer.GridView.OpenColumnPropertiesEditor(columnName);

                    propertyEditorDialog = new PropertyGridDialog(homePage, $"Edit {columnName}", true, true) { IsColumnPropertyEditorDialog = true };
                    showAdvancedproperies = propertyEditorDialog.PropertyGrid.GetEditorByDataLabel<BoolEditor>("Show Advanced Properties");
                    showAdvancedproperies.Value = true;
                    propertyEditorDialog.WaitUntilSpinnerGone();

                    sortingOptions = propertyEditorDialog.PropertyGrid.GetEditorByDataLabel<ComboEditor>("Sorting");
                    sortingOptions.ClickOnDropDownButton();
                    sortingOptions.SelectItem("Descending");

                    propertyEditorDialog.SubmitValueOnPropertyGrid();

                    reportViewerPart.ReportViewer.GridView.ApplyCurrentGridFilterLayerChanges();
                    reportViewerPart = homePage.GetComponentByID<ReportViewerPart>(componentId);

                    reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    
                    // Worked example: the same baseline in descending string order gives {True,
                    // True, False, False, False}.
                    var descendingSortedColumnValues= expectedColumnValuesForFalseDataRows.OrderByDescending(t => t).ToArray();
                    reportViewerPart.ReportViewer.GridView.AssertColumnValues(columnName, dataRowIndex: 1, descendingSortedColumnValues, $"Fail : RVSP : Values for column '{columnName}' not matching after changing sorting to Descending from column property editor", delayToLoadInMilliSec: 5, isSortedColumn: false);

                    //When Reset button is clicked for a gridview
                    reportViewerPart.ReportViewer.GridView.OpenColumnPropertiesEditor(columnName);

                    propertyEditorDialog = new PropertyGridDialog(homePage, $"Edit {columnName}", true, true) { IsColumnPropertyEditorDialog = true };
                    showAdvancedproperies = propertyEditorDialog.PropertyGrid.GetEditorByDataLabel<BoolEditor>("Show Advanced Properties");
                    showAdvancedproperies.Value = true;
                    propertyEditorDialog.WaitUntilSpinnerGone();

                    sortingOptions = propertyEditorDialog.PropertyGrid.GetEditorByDataLabel<ComboEditor>("Sorting");
                    sortingOptions.ClickOnDropDownButton();
                    // Choosing None is expected to restore the baseline order, since the check
                    // below compares against the original array.
                    sortingOptions.SelectItem("None");

                    propertyEditorDialog.SubmitValueOnPropertyGrid();
                    
                    reportViewerPart.ReportViewer.GridView.ApplyCurrentGridFilterLayerChanges();
                    reportViewerPart = homePage.GetComponentByID<ReportViewerPart>(componentId);

                    reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    reportViewerPart.ReportViewer.GridView.AssertColumnValues(columnName, dataRowIndex: 1, expectedColumnValuesForFalseDataRows, $"Fail : RVSP : Values for column '{columnName}' not matching after changing sorting to No Sort (None) from column property editor", delayToLoadInMilliSec: 5, isSortedColumn: false);
                }
                finally
                {
                    // Runs even when an assertion in the try throws, and it resets through
                    // whichever part object was last found.
                    reportViewerPart.ReportViewer.ReportHeader.CheckReportHeaderDialogAndReset();
                }
            });
        }

        /// <summary>
        /// Checks that clearing and setting Can Sort, Can Group and Visible in a column's
        /// properties hides and shows the sort icon, the group icon and the column itself.
        /// </summary>
        [Test()]
        public void EditColumnPropertiesTest()
        {
            string componentId = "76877560-f93a-4b22-ac8a-b260e287e131";
            string pageName = "ColumnPropertyEditPage";
            WebTestRunner.RunTest((driver) =>
            {
                var homePage = new HomePage(driver, GRID_VIEW_FOLDER_ID, pageName);
                // Waits 2 seconds for the portal spinner and makes no load or data checks before
                // the first edit.
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(2));

                var reportViewerPart = homePage.GetComponentByID<ReportViewerPart>(componentId);

                reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                
                try
                {
                    var columnName = "Is Married";
                    // Baseline before any edit: the edit action and the sort icon must both be
                    // present, or the later absence checks would prove nothing.
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.HasColumnActionPresent(columnName, dataRowIndex: 1, GridViewAction.editColumn) == true, $"Fail : RVSP : No edit action icon found on '{columnName}' Column.");
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsColumnSortable(columnName, -1) == true, $"Fail : RVSP : Sorting icon not found on '{columnName}' column.");

                    reportViewerPart.ReportViewer.GridView.OpenColumnPropertiesEditor(columnName);


                    var propertyEditorDialog = new PropertyGridDialog(homePage, $"Edit {columnName}", true, true) { IsColumnPropertyEditorDialog = true };
                    var showAdvancedproperies = propertyEditorDialog.PropertyGrid.GetEditorByDataLabel<BoolEditor>("Show Advanced Properties");
                    // Can Sort, Can Group and Visible are looked up only after this toggle and the
                    // spinner wait below it.
                    showAdvancedproperies.Value = true;

                    propertyEditorDialog.WaitUntilSpinnerGone();

                    var canSort = propertyEditorDialog.PropertyGrid.GetEditorByDataLabel<BoolEditor>("Can Sort");
                    // Only Can Sort is cleared here. The checks after the apply expect the sort
                    // icon gone while the group icon is still shown, so each flag is tested
                    // against its own icon.
                    canSort.Value = false;

                    propertyEditorDialog.SubmitValueOnPropertyGrid();

                    reportViewerPart.ReportViewer.GridView.ApplyCurrentGridFilterLayerChanges();

                    reportViewerPart = homePage.GetComponentByID<ReportViewerPart>(componentId);

                    reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    
                    //if can sort property is set to false for run time then it does not show the sorting option
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsColumnSortable(columnName, -1) == false, $"Fail : RVSP : Sorting icon found on '{columnName}' column, even after un-checking 'Can Sort' option from column properties at run time");
                    // Group icon confirmed present before Can Group is cleared, giving the next
                    // absence check a baseline.
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsColumnGroupable(columnName) == true, $"Fail : RVSP : Grouping icon not found on '{columnName}' column.");

                    reportViewerPart.ReportViewer.GridView.OpenColumnPropertiesEditor(columnName);

                    propertyEditorDialog = new PropertyGridDialog(homePage, $"Edit {columnName}", true, true) { IsColumnPropertyEditorDialog = true };
                    showAdvancedproperies = propertyEditorDialog.PropertyGrid.GetEditorByDataLabel<BoolEditor>("Show Advanced Properties");
                    showAdvancedproperies.Value = true;
                    propertyEditorDialog.WaitUntilSpinnerGone();

                    var canGroup = propertyEditorDialog.PropertyGrid.GetEditorByDataLabel<BoolEditor>("Can Group");
                    // Can Group is cleared while Can Sort is still false from the earlier edit.
                    canGroup.Value = false;

                    propertyEditorDialog.SubmitValueOnPropertyGrid();

                    reportViewerPart.ReportViewer.GridView.ApplyCurrentGridFilterLayerChanges();

                    reportViewerPart = homePage.GetComponentByID<ReportViewerPart>(componentId);

                    reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    
                    //if can group property is set to false for run time then it does not show the grouping option
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsColumnGroupable(columnName) == false, $"Fail : RVSP :  Grouping icon found on '{columnName}' column, even after un-checking 'Can Group' option from column properties at run time");

                    reportViewerPart.ReportViewer.GridView.OpenColumnPropertiesEditor(columnName);

                    propertyEditorDialog = new PropertyGridDialog(homePage, $"Edit {columnName}", true, true) { IsColumnPropertyEditorDialog = true };
                    showAdvancedproperies = propertyEditorDialog.PropertyGrid.GetEditorByDataLabel<BoolEditor>("Show Advanced Properties");
                    showAdvancedproperies.Value = true;
                    propertyEditorDialog.WaitUntilSpinnerGone();

                    canGroup = propertyEditorDialog.PropertyGrid.GetEditorByDataLabel<BoolEditor>("Can Group");
                    // Both flags are set again in one submit, and both icons are expected back
                    // after the apply.
                    canGroup.Value = true;

                    canSort = propertyEditorDialog.PropertyGrid.GetEditorByDataLabel<BoolEditor>("Can Sort");
                    canSort.Value = true;

                    propertyEditorDialog.SubmitValueOnPropertyGrid();

                    reportViewerPart.ReportViewer.GridView.ApplyCurrentGridFilterLayerChanges();

                    reportViewerPart = homePage.GetComponentByID<ReportViewerPart>(componentId);

                    reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    
                    //if can group and can sort properties are set to true for run time then it shows the grouping and sorting option respectively
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsColumnGroupable(columnName) == true, $"Fail : RVSP : Grouping icon not found on '{columnName}' column, even after Re-checking 'Can Group' option from column properties at run time");
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsColumnSortable(columnName, -1) == true, $"Fail : RVSP : Sorting icon not found on '{columnName}' column, even after Re-checking 'Can Sort' option from column properties at run time");

                    // The column is confirmed visible after the flags are restored, before it is
                    // hidden.
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.HasColumnVisibleWithWait(columnName, rowIndex: 1, delay: 2, isMessageDisplayOnFalse: false) == true, $"Fail : RVSP : {columnName} column is not visible by default");

                    reportViewerPart.ReportViewer.GridView.OpenColumnPropertiesEditor(columnName);

                    propertyEditorDialog = new PropertyGridDialog(homePage, $"Edit {columnName}", true, true) { IsColumnPropertyEditorDialog = true };
                    showAdvancedproperies = propertyEditorDialog.PropertyGrid.GetEditorByDataLabel<BoolEditor>("Show Advanced Properties");
                    showAdvancedproperies.Value = true;
                    propertyEditorDialog.WaitUntilSpinnerGone();

                    var visible = propertyEditorDialog.PropertyGrid.GetEditorByDataLabel<BoolEditor>("Visible");
                    // Hiding the column is the last edit, and no later step opens this column's
                    // editor again.
                    visible.Value = false;

                    propertyEditorDialog.SubmitValueOnPropertyGrid();

                    reportViewerPart.ReportViewer.GridView.ApplyCurrentGridFilterLayerChanges();

                    reportViewerPart = homePage.GetComponentByID<ReportViewerPart>(componentId);

                    reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    
                    //if visible property is set to false for run time then the column will not be visible in the report viewer part
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.HasColumnVisibleWithWait(columnName, rowIndex: 1, delay: 2, isMessageDisplayOnFalse: false)==false , $"Fail : RVSP : {columnName} column still there even when it was made hidden from edit column properties");
                }
                finally
                {
                    // Finds the part again and sets grid mode before the header reset, because the
                    // object held in the try may be from before the last apply.
                    reportViewerPart = homePage.GetComponentByID<ReportViewerPart>(componentId);

                    reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    reportViewerPart.ReportViewer.ReportHeader.CheckReportHeaderDialogAndReset();

                    // Finds the part again after the reset and sets grid mode, leaving the shared
                    // viewer in grid view.
                    reportViewerPart = homePage.GetComponentByID<ReportViewerPart>(componentId);
                    reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                }
            }); 
        }

    }

}
