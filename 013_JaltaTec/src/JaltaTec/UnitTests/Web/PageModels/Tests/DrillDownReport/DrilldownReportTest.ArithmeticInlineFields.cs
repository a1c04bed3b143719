/*
 * Three NUnit browser tests run through WebTestRunner. Each opens a page in folder
 * RVSP_LIST_FOLDER_ID and checks computed columns of one report component in Grid view. It then
 * switches that report to Matrix view, clicks a cell to open a drill-down dialog, and checks the
 * same values in the dialog before and after a refresh. The first test then filters the dialog
 * grid in two steps, the second sorts it by one column and then two, and the third only compares
 * one text column. Each step works on the browser state the previous step left, and ReportViewMode
 * is set again after every load, view switch or refresh before GridView or MatrixView is read.
 */
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.Report;
using JaltaTec.UnitTests.Web.PageModels.Report.Views;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium.Remote;
using System;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.DrillDownReport
{
    partial class DrilldownReportTest : BaseUnitTest
    {
        /// <summary>
        /// Checks columns that combine one report field with a constant, first in the main grid and
        /// then in the drill-down dialog. It finishes with two stacked searches in the dialog grid.
        /// </summary>
        [Test]
        public void ArithmeticOperationsOnFieldByValueTest()
        {
            // The page name is passed to HomePage to open the page and is reused in the page-load
            // failure messages.
            var pageName = "ArithmeticOperationsOnFieldByValuePage";
            // Identifies the report component on the page; the same id is used again to look the
            // component up after the switch to Matrix view.
            var componentId = "60e17fc9-31ff-49f0-9505-8ec39e07e611";
            // Every step runs inside this lambda with the driver that WebTestRunner supplies;
            // later steps rely on the page state that earlier steps leave behind.
            WebTestRunner.RunTest((driver) =>
            {
                var homePage = new HomePage(driver, RVSP_LIST_FOLDER_ID, pageName);
                // Gives the portal spinner a four-second wait before the component is looked up,
                // so the lookup does not run against a page that is still loading.
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(4));
                var reportViewerPart = homePage.GetComponentByID<ReportViewerPart>(componentId);
                // The mode is set on the page model before GridView is read; the same pattern
                // repeats after every view switch and refresh below.
                reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                // The load checks come before any value check, so a failure here points at loading
                // rather than at wrong data.
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.IsReportViewerPartLoaded(), $"'{pageName}' Page not loaded");
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsViewLoaded(), $"Report View not loaded with Grid View");

                var columnName = "Add Field By Value";
                var data1 = reportViewerPart.ReportViewer.GridView.GetCellValuesByColumnName(columnName);
                // The four arrays are consistent with underlying values 150, 75 and 100 with 50
                // added, 40 subtracted, times 2 and divided by 5. For the first row that gives
                // 200, 110, 300 and 30.
                var expF1 = new[] { "200", "125", "150" };
                var expF2 = new[] { "110", "35", "60" };
                var expF3 = new[] { "300", "150", "200" };
                var expF4 = new[] { "30", "15", "20" };

                // Entries are compared by row position: the i-th string belongs to the i-th row.
                // The sort check in the second test depends on this, because its expected order
                // differs from the unsorted one.
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.ColumnHasExpectedValuesWithWait("Add Field By Value", 2, expF1), "Fail: AddFieldByValue column data does not match with expected value");
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.ColumnHasExpectedValuesWithWait("Subtract Field By Value", 3, expF2), "Fail: SubtractFieldByValue column data does not match with expected value");
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.ColumnHasExpectedValuesWithWait("Multiply Field By Value", 4, expF3), "Fail: MultiplyFieldByValue column data does not match with expected value");
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.ColumnHasExpectedValuesWithWait("Divide Field By Value", 5, expF4), "Fail: DivideFieldByValue column data does not match with expected value");

                // Switches the same report to Matrix view through the configuration menu of the
                // report header.
                reportViewerPart.ReportViewer.ReportHeader.ClickOnConfigurationIcon().LoadView(ReportViewMode.Matrix);
                // The component is fetched again after the view switch, so the following calls go
                // through a page model built after the Matrix load.
                reportViewerPart = homePage.GetComponentByID<ReportViewerPart>(componentId);
                reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Matrix;
                // Waits for the report's own spinner here; the page-level spinner is awaited
                // separately just below, before the matrix is clicked.
                reportViewerPart.ReportViewer.WaitUntilSpinnerGone();

                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.IsReportViewerPartLoaded(), $"'{pageName}' Page not loaded");
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.MatrixView.IsViewLoaded(), $"Report View not loaded with Matrix View");

                homePage.WaitUntilSpinnerGone();

                // Clicks the cell at row "Total" and column "All Dimension". The dialog title on
                // the next step repeats these two names in the same row x column order.
                reportViewerPart.ReportViewer.MatrixView.ClickCellByRowAndColumnName("Total", "All Dimension");
                homePage.WaitUntilSpinnerGone();

                // The title string must agree with the clicked cell: "Total x All Dimension data"
                // follows the row-then-column order of the click arguments.
                var drilldownDialog = new DrillReportDialog(homePage, "Total x All Dimension data");
                // The dialog has its own ReportViewerPart, so its mode is set separately from the
                // page's report.
                drilldownDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;

                FrameworkUnitTestAssertion.Assert(drilldownDialog.ReportViewerPart.IsReportViewerPartLoaded(), $"Report is not loaded in Drilldown Dialog");
                FrameworkUnitTestAssertion.Assert(drilldownDialog.ReportViewerPart.GridView.IsViewLoaded(), $"Fail : Drill Down dialog is not loaded with Grid View when drilling form matrix view");

                // Drilling from this total cell is expected to give the same three rows with the
                // same values as the main grid, so the same arrays are reused.
                FrameworkUnitTestAssertion.Assert(drilldownDialog.ReportViewerPart.GridView.ColumnHasExpectedValuesWithWait("Add Field By Value", 2, expF1), "Fail: AddFieldByValue column data does not match with expected value on drill down report dialog");
                FrameworkUnitTestAssertion.Assert(drilldownDialog.ReportViewerPart.GridView.ColumnHasExpectedValuesWithWait("Subtract Field By Value", 3, expF2), "Fail: SubtractFieldByValue column data does not match with expected value on drill down report dialog");
                FrameworkUnitTestAssertion.Assert(drilldownDialog.ReportViewerPart.GridView.ColumnHasExpectedValuesWithWait("Multiply Field By Value", 4, expF3), "Fail: MultiplyFieldByValue column data does not match with expected value on drill down report dialog");
                FrameworkUnitTestAssertion.Assert(drilldownDialog.ReportViewerPart.GridView.ColumnHasExpectedValuesWithWait("Divide Field By Value", 5, expF4), "Fail: DivideFieldByValue column data does not match with expected value on drill down report dialog");
                // A count of 3 matches the three-entry arrays, so the dialog may not hold extra
                // rows beyond those compared. The message reads the count a second time, so it
                // shows the value at the moment of formatting.
                FrameworkUnitTestAssertion.Assert(drilldownDialog.ReportViewerPart.GridView.GetDataRowsCount() == 3, $"Fail : Row data count does not match on the drill down report dialog, Expected row count: '3' but Getting: '{drilldownDialog.ReportViewerPart.GridView.GetDataRowsCount()}'");

                // Refresh the drill down report
                drilldownDialog.ReportViewerPart.ReportHeader.ClickOnConfigurationIcon().Refresh();

                // After the refresh, the dialog's spinner is awaited and the mode is set to Grid
                // again before any check. This mirrors the steps taken when the dialog first
                // opened.
                drilldownDialog.ReportViewerPart.WaitUntilSpinnerGone();
                drilldownDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;

                FrameworkUnitTestAssertion.Assert(drilldownDialog.ReportViewerPart.IsReportViewerPartLoaded(), $"Report is not loaded in Drill down Dialog for the second time after clicking on the refresh");
                FrameworkUnitTestAssertion.Assert(drilldownDialog.ReportViewerPart.GridView.IsViewLoaded(), $"Fail : Drill Down dialog is not loaded with Grid View for the second time after clicking on the refresh");

                // The expectations are identical to those before the refresh, because refreshing
                // must not change the values or the row count.
                FrameworkUnitTestAssertion.Assert(drilldownDialog.ReportViewerPart.GridView.ColumnHasExpectedValuesWithWait("Add Field By Value", 2, expF1), "Fail: After refreshing drill down report dialog AddFieldByValue column data does not match with expected value on drill down report dialog");
                FrameworkUnitTestAssertion.Assert(drilldownDialog.ReportViewerPart.GridView.ColumnHasExpectedValuesWithWait("Subtract Field By Value", 3, expF2), "Fail: After refreshing drill down report dialog  SubtractFieldByValue column data does not match with expected value on drill down report dialog");
                FrameworkUnitTestAssertion.Assert(drilldownDialog.ReportViewerPart.GridView.ColumnHasExpectedValuesWithWait("Multiply Field By Value", 4, expF3), "Fail: After refreshing drill down report dialog MultiplyFieldByValue column data does not match with expected value on drill down report dialog");
                FrameworkUnitTestAssertion.Assert(drilldownDialog.ReportViewerPart.GridView.ColumnHasExpectedValuesWithWait("Divide Field By Value", 5, expF4), "Fail: After refreshing drill down report dialog DivideFieldByValue column data does not match with expected value on drill down report dialog");
                FrameworkUnitTestAssertion.Assert(drilldownDialog.ReportViewerPart.GridView.GetDataRowsCount() == 3, $"Fail : Row data count does not match on the drill down report dialog after refreshing drill down report dialog, Expected row count: '3' but Getting: '{drilldownDialog.ReportViewerPart.GridView.GetDataRowsCount()}'");

                // Search on report drilldown dialog on first level
                // Search on 'add_field_by_value' column
                var add_field_by_value = "add_field_by_value";
                // Confirms the column is filterable before searching; ClickOnGridFilter is called
                // again for the search itself instead of reusing this result.
                FrameworkUnitTestAssertion.Assert(drilldownDialog.ReportViewerPart.ReportHeader.ClickOnGridFilter().IsColumnFilterable(add_field_by_value), $"Fail: RVSP : It is expected that column '{add_field_by_value}' has filtering option enabled, but here it is disabled.");
                // Worked case: of 200, 125 and 150 in this column, only 125 and 150 contain a "1".
                // This matches the two rows and values expected next.
                drilldownDialog.ReportViewerPart.ReportHeader.ClickOnGridFilter().Search("1", add_field_by_value);
                // The row count gets up to ten seconds to reach 2 after the search, instead of
                // being read once right away.
                FrameworkUnitTestAssertion.Assert(drilldownDialog.ReportViewerPart.GridView.MatchDataRowsCountWithWait(2, TimeSpan.FromSeconds(10)),
                    $"Fail: DrillDownDialog: Number of rows does not match after applying filtering on {add_field_by_value} column, expected row count as : '{2}', but Getting : '{drilldownDialog.ReportViewerPart.GridView.GetDataRowsCount()}'");
                // Index 2 is the same one used for the display title "Add Field By Value" above;
                // here the column is named in its lower-case underscore form.
                drilldownDialog.ReportViewerPart.GridView.AssertColumnValues(add_field_by_value, 2, new[] { "125", "150" }, $"Fail : RVSP : After filter is applied to '{add_field_by_value}' column, It's values are not matching with expected values");

                // Again, search on last searching result on second level filtering
                // Searching on 'subtract_field_by_value' column
                var subtract_field_by_value = "subtract_field_by_value";
                // The second search is run on the result of the first one, on the subtract column.
                FrameworkUnitTestAssertion.Assert(drilldownDialog.ReportViewerPart.ReportHeader.ClickOnGridFilter().IsColumnFilterable(subtract_field_by_value), $"Fail: RVSP : It is expected that column '{subtract_field_by_value}' has filtering option enabled, but here it is disabled.");
                // Worked case: the rows left after the first search hold subtract values 35 and
                // 60, and only 60 contains "60". This leaves the single row expected next.
                drilldownDialog.ReportViewerPart.ReportHeader.ClickOnGridFilter().Search("60", subtract_field_by_value);
                FrameworkUnitTestAssertion.Assert(drilldownDialog.ReportViewerPart.GridView.MatchDataRowsCountWithWait(1, TimeSpan.FromSeconds(10)),
                    $"Fail: DrillDownDialog: Number of rows does not match after applying second filtering on {subtract_field_by_value} where first level filtering was done on {add_field_by_value} column, expected row count as : '{1}', but Getting : '{drilldownDialog.ReportViewerPart.GridView.GetDataRowsCount()}'");
                // Index 3 matches the index used for "Subtract Field By Value" in the column
                // checks above.
                drilldownDialog.ReportViewerPart.GridView.AssertColumnValues(subtract_field_by_value, 3, new[] { "60" }, $"Fail : RVSP : After filter is applied to '{subtract_field_by_value}' column, It's values are not matching with expected values");

            }, enableSecondWebDriver: false);
        }

        /// <summary>
        /// Checks columns that compute on two fields per row, in the main grid, the drill-down
        /// dialog and the refreshed dialog. It then applies single-column and two-column sorts in
        /// the dialog.
        /// </summary>
        [Test]
        public void ArithmeticOperationOnFieldTest()
        {
            var pageName = "ArithmaticOperationOnFieldsPage";
            var componentId = "87baa265-4e8b-4146-8224-c863c7a2a743";
            WebTestRunner.RunTest((driver) =>
            {
                var homePage = new HomePage(driver, RVSP_LIST_FOLDER_ID, pageName);
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(4));
                var reportViewerPart = homePage.GetComponentByID<ReportViewerPart>(componentId);
                reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.IsReportViewerPartLoaded(), $"'{pageName}' Page not loaded");
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsViewLoaded(), $"Report View not loaded with Grid View");

                // Each row is consistent with two operands: the first row fits 13,000 and 2,017
                // (sum 15,017, difference 10,983, product 26,221,000), and the last row fits 3,000
                // and 2,014 (sum 5,014, difference 986, product 6,042,000).
                var expR1 = new[] { "15,017.00", "7,017.00", "10,716.00", "5,014.00" };
                var expR2 = new[] { "10,983.00", "2,981.00", "6,684.00", "986.00" };
                var expR3 = new[] { "26,221,000.00", "10,087,982.00", "17,539,200.00", "6,042,000.00" };
                // Quotients appear rounded to two decimals: 13,000 / 2,017 is about 6.445, shown
                // as 6.45, and 3,000 / 2,014 is about 1.4896, shown as 1.49.
                var expR4 = new[] { "6.45", "2.48", "4.32", "1.49" };
                // Indices 0 to 3 here line up with the column names; the sort checks below reuse
                // index 3 for the divide column.
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.ColumnHasExpectedValuesWithWait("Add Fields", 0, expR1), $"Fail : Add Fields column value does not match with expected value");
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.ColumnHasExpectedValuesWithWait("Subtract Fields", 1, expR2), $"Fail : Subtract Fields column value does not match with expected value");
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.ColumnHasExpectedValuesWithWait("Multiply Fields", 2, expR3), $"Fail :Multiply Fields column value does not match with expected value");
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.ColumnHasExpectedValuesWithWait("divide Fields", 3, expR4), $"Fail : Divide Fields column value does not match with expected value");

                // Same Grid-to-Matrix switch as in the first test, followed by a fresh lookup of
                // the component by id.
                reportViewerPart.ReportViewer.ReportHeader.ClickOnConfigurationIcon().LoadView(ReportViewMode.Matrix);
                reportViewerPart = homePage.GetComponentByID<ReportViewerPart>(componentId);
                reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Matrix;
                reportViewerPart.ReportViewer.WaitUntilSpinnerGone();

                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.IsReportViewerPartLoaded(), $"'{pageName}' Page not loaded");
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.MatrixView.IsViewLoaded(), $"Report View not loaded with Matrix View");

                homePage.WaitUntilSpinnerGone();

                // The click arguments are in the reverse order of the first test: row "All
                // Dimension", column "Total". The dialog title below follows that order.
                reportViewerPart.ReportViewer.MatrixView.ClickCellByRowAndColumnName("All Dimension", "Total");
                homePage.WaitUntilSpinnerGone();

                // The title "All Dimension x Total data" repeats the clicked row and column in the
                // order they were passed.
                var drilldownDialog = new DrillReportDialog(homePage, "All Dimension x Total data");
                drilldownDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;

                FrameworkUnitTestAssertion.Assert(drilldownDialog.ReportViewerPart.IsReportViewerPartLoaded(), $"Report is not loaded in Drilldown Dialog");
                FrameworkUnitTestAssertion.Assert(drilldownDialog.ReportViewerPart.GridView.IsViewLoaded(), $"Fail : Drill Down dialog is not loaded with Grid View when drilling form matrix view");

                FrameworkUnitTestAssertion.Assert(drilldownDialog.ReportViewerPart.GridView.ColumnHasExpectedValuesWithWait("Add Fields", 0, expR1), $"Fail : Add Fields column value does not match with expected value on drill down report dialog");
                FrameworkUnitTestAssertion.Assert(drilldownDialog.ReportViewerPart.GridView.ColumnHasExpectedValuesWithWait("Subtract Fields", 1, expR2), $"Fail : Subtract Fields column value does not match with expected value on drill down report dialog");
                FrameworkUnitTestAssertion.Assert(drilldownDialog.ReportViewerPart.GridView.ColumnHasExpectedValuesWithWait("Multiply Fields", 2, expR3), $"Fail :Multiply Fields column value does not match with expected value on drill down report dialog");
                FrameworkUnitTestAssertion.Assert(drilldownDialog.ReportViewerPart.GridView.ColumnHasExpectedValuesWithWait("divide Fields", 3, expR4), $"Fail : Divide Fields column value does not match with expected value on drill down report dialog");
                // Four rows are expected, one for each entry in the four-entry arrays.
                FrameworkUnitTestAssertion.Assert(drilldownDialog.ReportViewerPart.GridView.GetDataRowsCount() == 4, $"Fail : Row data count does not match on the drill down report dialog, Expected row count: '4' but Getting: '{drilldownDialog.ReportViewerPart.GridView.GetDataRowsCount()}'");

                // Refresh the drill down report
                drilldownDialog.ReportViewerPart.ReportHeader.ClickOnConfigurationIcon().Refresh();

                // The dialog is re-awaited and set back to Grid after the refresh, as in the first
                // test.
                drilldownDialog.ReportViewerPart.WaitUntilSpinnerGone();
                drilldownDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;

                FrameworkUnitTestAssertion.Assert(drilldownDialog.ReportViewerPart.IsReportViewerPartLoaded(), $"Report is not loaded in Drill down Dialog for the second time after clicking on the refresh");
                FrameworkUnitTestAssertion.Assert(drilldownDialog.ReportViewerPart.GridView.IsViewLoaded(), $"Fail : Drill Down dialog is not loaded with Grid View for the second time after clicking on the refresh");

                FrameworkUnitTestAssertion.Assert(drilldownDialog.ReportViewerPart.GridView.ColumnHasExpectedValuesWithWait("Add Fields", 0, expR1), $"Fail : After refreshing drill down report dialog Add Fields column value does not match with expected value on drill down report dialog");
                FrameworkUnitTestAssertion.Assert(drilldownDialog.ReportViewerPart.GridView.ColumnHasExpectedValuesWithWait("Subtract Fields", 1, expR2), $"Fail : After refreshing drill down report dialog Subtract Fields column value does not match with expected value on drill down report dialog");
                FrameworkUnitTestAssertion.Assert(drilldownDialog.ReportViewerPart.GridView.ColumnHasExpectedValuesWithWait("Multiply Fields", 2, expR3), $"Fail : After refreshing drill down report dialog Multiply Fields column value does not match with expected value on drill down report dialog");
                FrameworkUnitTestAssertion.Assert(drilldownDialog.ReportViewerPart.GridView.ColumnHasExpectedValuesWithWait("divide Fields", 3, expR4), $"Fail : After refreshing drill down report dialog Divide Fields column value does not match with expected value on drill down report dialog");
                // The row count is checked again after the refresh, so a refresh that added or
                // dropped rows fails here.
                FrameworkUnitTestAssertion.Assert(drilldownDialog.ReportViewerPart.GridView.GetDataRowsCount() == 4, $"Fail : Row data count does not match on the drill down report dialog, Expected row count: '4' but Getting: '{drilldownDialog.ReportViewerPart.GridView.GetDataRowsCount()}'");

                // Sorting
                // Sort on report drilldown dialog

                // sorting on 'divide_fields' column
                var divide_fields = "divide_fields";
                // Sorts ascending on divide_fields through the grid filter panel; the change takes
                // effect only when Apply is called on the chained result.
                drilldownDialog.ReportViewerPart.ReportHeader.ClickOnGridFilter().AddSorting(divide_fields, SortingOrder.Ascending, false).Apply();
                // Checks the sort indicator for the column separately from the cell values, so
                // both the header state and the data order are verified.
                FrameworkUnitTestAssertion.Assert(drilldownDialog.ReportViewerPart.GridView.
                    CheckSortingOrder(divide_fields, SortingOrder.Ascending),
                    $"Fail : DrillDownDialog : Sorting order expected to be ascending on '{divide_fields}' column after click on sorting icon, but it is not.");
                // The expected list is expR4 reordered (6.45, 2.48, 4.32, 1.49 becomes 1.49, 2.48,
                // 4.32, 6.45), so it shows the rows moved rather than the values changing.
                FrameworkUnitTestAssertion.Assert(drilldownDialog.ReportViewerPart.GridView.
                    ColumnHasExpectedValuesWithWait(
                    divide_fields,
                    3,
                    new[] { "1.49", "2.48", "4.32", "6.45" }),
                    $"Fail : DrillDownDialog : '{divide_fields}' column data values not matching with expected values after applying sorting as ascending on it");

                // Again sorting on subtract field column on multiple column sorting
                var subtract_fields = "subtract_fields";
                // Adds an ascending sort on subtract_fields. Sorting by subtract alone (986,
                // 2,981, 6,684, 10,983) would also put divide in the order 1.49 to 6.45, so the
                // check below holds either way.
                drilldownDialog.ReportViewerPart.ReportHeader.ClickOnGridFilter().AddSorting(subtract_fields, SortingOrder.Ascending, false).Apply();
                FrameworkUnitTestAssertion.Assert(drilldownDialog.ReportViewerPart.GridView.
                                    CheckSortingOrder(subtract_fields, SortingOrder.Ascending),
                                    $"Fail : DrillDownDialog : Sub-Sorting order expected to be ascending on '{subtract_fields}' column after click on sorting icon, but it is not.");
                // The divide values are all different, so a secondary key cannot reorder rows that
                // divide already orders.
                FrameworkUnitTestAssertion.Assert(drilldownDialog.ReportViewerPart.GridView.
                    ColumnHasExpectedValuesWithWait(
                    divide_fields,
                    3,
                    new[] { "1.49", "2.48", "4.32", "6.45" }),
                    $"Fail : DrillDownDialog : '{divide_fields}' column data values not matching with expected values after applying sub-sorting as ascending on {subtract_fields} column");

                // Finally click again on column to sort it with descending order
                drilldownDialog.ReportViewerPart.ReportHeader.ClickOnGridFilter().AddSorting(subtract_fields, SortingOrder.Descending, multi: true).Apply();
                // This check follows the descending subtract sort added with multi: true. Ordering
                // by subtract descending alone would give divide 6.45, 4.32, 2.48, 1.49, so the
                // unchanged ascending expectation below shows divide stays the leading sort key.
                FrameworkUnitTestAssertion.Assert(drilldownDialog.ReportViewerPart.GridView.
                                    CheckSortingOrder(subtract_fields, SortingOrder.Descending),
                                    $"Fail : DrillDownDialog : Sub-Sorting order expected to be descending on '{subtract_fields}' column after click on sorting icon second time, but it is not.");
                // The same ascending divide list is expected after all three sort steps.
                FrameworkUnitTestAssertion.Assert(drilldownDialog.ReportViewerPart.GridView.
                    ColumnHasExpectedValuesWithWait(
                    divide_fields,
                    3,
                    new[] { "1.49", "2.48", "4.32", "6.45" }),
                    $"Fail : DrillDownDialog : '{divide_fields}' column data values not matching with expected values after applying sub-sorting as descending on {subtract_fields} column");

            }, enableSecondWebDriver: false);
        }


        /// <summary>
        /// Checks the text column "match inline field" in the main grid and the drill-down dialog,
        /// and again after refreshing the dialog; no filtering or sorting follows.
        /// </summary>
        [Test]
        public void MatchInlineFieldTest()
        {
            var pageName = "MatchInlineFieldPage";
            var componentId = "2a8d626f-eced-43f7-b011-08e6ebabda66";
            WebTestRunner.RunTest((driver) =>
            {
                var homePage = new HomePage(driver, RVSP_LIST_FOLDER_ID, pageName);
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(4));
                var reportViewerPart = homePage.GetComponentByID<ReportViewerPart>(componentId);
                reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.IsReportViewerPartLoaded(), $"'{pageName}' Page not loaded");
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsViewLoaded(), $"Report View not loaded with Grid View");

                // Four names in row order; the trailing comma adds no fifth element.
                var expF1 = new[] { "Ducati SuperSport", "Honda Rebel 300/500", "Bike_New_Model", "Kawasaki Z125 Pro", };

                // Uses index 2 with the column title, in the same way the other tests pair titles
                // with indices.
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.ColumnHasExpectedValuesWithWait("match inline field", 2, expF1));

                // Same switch to Matrix view and fresh component lookup as in the other two tests.
                reportViewerPart.ReportViewer.ReportHeader.ClickOnConfigurationIcon().LoadView(ReportViewMode.Matrix);
                reportViewerPart = homePage.GetComponentByID<ReportViewerPart>(componentId);
                reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Matrix;
                reportViewerPart.ReportViewer.WaitUntilSpinnerGone();

                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.IsReportViewerPartLoaded(), $"'{pageName}' Page not loaded");
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.MatrixView.IsViewLoaded(), $"Report View not loaded with Matrix View");

                homePage.WaitUntilSpinnerGone();

                // Clicks the same row and column as the second test, so the dialog title below
                // matches that one.
                reportViewerPart.ReportViewer.MatrixView.ClickCellByRowAndColumnName("All Dimension", "Total");
                homePage.WaitUntilSpinnerGone();

                var drilldownDialog = new DrillReportDialog(homePage, "All Dimension x Total data");
                drilldownDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;

                FrameworkUnitTestAssertion.Assert(drilldownDialog.ReportViewerPart.IsReportViewerPartLoaded(), $"Report is not loaded in Drilldown Dialog");
                FrameworkUnitTestAssertion.Assert(drilldownDialog.ReportViewerPart.GridView.IsViewLoaded(), $"Fail : Drill Down dialog is not loaded with Grid View when drilling form matrix view");

                // The drill-down from the total cell is expected to repeat the main grid's four
                // names in the same order.
                FrameworkUnitTestAssertion.Assert(drilldownDialog.ReportViewerPart.GridView.ColumnHasExpectedValuesWithWait("match inline field", 2, expF1), "Match Inline Field value does not match with expected value on drill down report dialog");
                // Four rows are expected, matching the four names in expF1.
                FrameworkUnitTestAssertion.Assert(drilldownDialog.ReportViewerPart.GridView.GetDataRowsCount() == 4, $"Fail : Row data count does not match on the drill down report dialog, Expected row count: '4' but Getting: '{drilldownDialog.ReportViewerPart.GridView.GetDataRowsCount()}'");
                
                // Refresh the drill down report
                drilldownDialog.ReportViewerPart.ReportHeader.ClickOnConfigurationIcon().Refresh();

                drilldownDialog.ReportViewerPart.WaitUntilSpinnerGone();
                // The mode is reset to Grid after the refresh before the dialog grid is read
                // again.
                drilldownDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;

                FrameworkUnitTestAssertion.Assert(drilldownDialog.ReportViewerPart.IsReportViewerPartLoaded(), $"Report is not loaded in Drill down Dialog for the second time after clicking on the refresh");
                FrameworkUnitTestAssertion.Assert(drilldownDialog.ReportViewerPart.GridView.IsViewLoaded(), $"Fail : Drill Down dialog is not loaded with Grid View for the second time after clicking on the refresh");

                // The values must be the same after the refresh as before it; the row count is
                // rechecked on the next step.
                FrameworkUnitTestAssertion.Assert(drilldownDialog.ReportViewerPart.GridView.ColumnHasExpectedValuesWithWait("match inline field", 2, expF1), "After refreshing drill down report dialog - Match Inline Field value does not match with expected value on drill down report dialog");
                FrameworkUnitTestAssertion.Assert(drilldownDialog.ReportViewerPart.GridView.GetDataRowsCount() == 4, $"Fail : Row data count does not match on the drill down report dialog, Expected row count: '4' but Getting: '{drilldownDialog.ReportViewerPart.GridView.GetDataRowsCount()}'");
            }, enableSecondWebDriver: false);
        }
    }
}
