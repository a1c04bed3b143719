/*
 * Drives a browser through NUnit tests of column sorting in a report's grid view. Each test opens
 * the home page for GRID_VIEW_FOLDER_ID, switches its report viewer to grid mode, runs a named
 * report through a grid row action, and wraps the opened report in a RunReportDialog. That
 * dialog's grid is sorted with DoSortingByColumn and read back with
 * ColumnHasExpectedValuesWithWait. Expected cell texts are either literal arrays or arrays
 * reordered with LINQ, so they are compared as strings in row order. Sort state carries over from
 * one call to the next on the same grid, so the order of the steps in each test is part of what is
 * checked, and each test resets the report header in a finally block.
 */
using NUnit.Framework;
using System;
using System.Linq;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.Report;
using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests.Web.PageModels.Report.Views;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Report.Views
{
    /// <summary>
    ///     Test Class for Report Viewer Grid View.
    /// </summary>
    [TestFixture]
    internal partial class ReportGridViewTest : BaseUnitTest
    {

        /// <summary>
        ///     Test for Sorting functionality with different type of data.
        /// </summary>
        [Test]
        public void SortingWithDifferentDataTypes()
        {
            // Everything runs inside the lambda handed to WebTestRunner.RunTest, which supplies
            // the driver; the setup that opens the report is repeated in each test of this file.
            WebTestRunner.RunTest(driver =>
            {
                var homePage = new HomePage(driver, GRID_VIEW_FOLDER_ID);
                // The spinner wait lets the portal finish loading before the report viewer
                // component is looked up by its ID.
                homePage.WaitForPortalSpinner();
                // The home page's viewer is put into grid mode because the report is launched from
                // one of that grid's rows.
                ReportViewerPart reportViewerPart = homePage.GetComponentByID<ReportViewerPart>(HomePage.REPORT_VIEWER_COMPONENT_ID).SetMode(ReportViewMode.Grid);
                // Waiting for the viewer's spinner comes before ExecuteActionForRow, which looks
                // up the row by report name.
                reportViewerPart.ReportViewer.WaitUntilSpinnerGone();

                // The same name is used both to find the row to act on and to build the dialog, so
                // the two must match.
                string reportName1 = "ReportWithCustomDataType";
                reportViewerPart.ReportViewer.GridView.ExecuteActionForRow(reportName1, "Run Report");
                // The dialog is found through the home page and the report name; its
                // ReportViewerPart is separate from reportViewerPart above, and all later sorting
                // and reading works on it.
                RunReportDialog runningReport = new RunReportDialog(homePage, reportName1);
                // The opened report is also set to grid mode, since every check below reads grid
                // columns.
                runningReport.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;

                // These load checks sit before the try block, so if either fails the header reset
                // in finally does not run.
                FrameworkUnitTestAssertion.Assert(runningReport.ReportViewerPart.IsReportViewerPartLoaded(), $"'{reportName1}' report not loaded");
                FrameworkUnitTestAssertion.Assert(runningReport.ReportViewerPart.GridView.IsViewLoaded(), $"Report not loaded with Grid View");

                // Each column below is checked unsorted, then ascending, then descending, and then
                // cleared with SortingOrder.None, so the next column's unsorted check sees the
                // report's original row order again.
                try
                {
                    // First Name is text column, Age is number column, Is Married is boolean column, 
                    // Date of birth is date column and Height is double column.

                    string firstNameColumnName = "First Name";
                    // Unsorted First Name texts in displayed row order; the sorted expectations
                    // are derived from this array, so a change to the report data means changing
                    // only these values.
                    string[] firstNameColumnExpectedValues = { "Mona", "Sam", "Amy", "Alan", "Amy" };

                    // Each value check passes the header name plus a column index; First Name uses
                    // index 0.
                    FrameworkUnitTestAssertion.Assert(runningReport.ReportViewerPart.
                                                      GridView.ColumnHasExpectedValuesWithWait(firstNameColumnName,0, firstNameColumnExpectedValues),
                                                      $"Fail : Report : {firstNameColumnName} column data values does not matched with expected values when no sorting is applied.");
                    
                    // Sorting Column on Ascending Order
                    runningReport.ReportViewerPart.GridView.DoSortingByColumn(firstNameColumnName, SortingOrder.Ascending, false);

                    // Text column sort in ascending order
                    string[] firstNameAscendingSortExpectedValue = firstNameColumnExpectedValues.OrderBy(x => x).ToArray();
                    // OrderBy with the default string comparer gives Alan, Amy, Amy, Mona, Sam;
                    // Amy appears twice, so both rows must still be shown after sorting.
                    FrameworkUnitTestAssertion.Assert(runningReport.ReportViewerPart.
                                                      GridView.ColumnHasExpectedValuesWithWait(firstNameColumnName, 0, firstNameAscendingSortExpectedValue),
                                                      $"Fail : Report : {firstNameColumnName} Column data values not matching with expected 'Ascending' values when " +
                                                      $"Ascending sort is applied");

                    // Sorting Column on Descending Order
                    runningReport.ReportViewerPart.GridView.DoSortingByColumn(firstNameColumnName, SortingOrder.Descending, true);
                    // Reversing gives Sam, Mona, Amy, Amy, Alan. Throughout this file, descending
                    // and clearing calls pass true as DoSortingByColumn's last argument, and
                    // ascending calls pass false.
                    string[] firstNameDescendingSortExpectedValue = firstNameColumnExpectedValues.OrderByDescending(x => x).ToArray();

                    // Text column sort in Descending order
                    FrameworkUnitTestAssertion.Assert(runningReport.ReportViewerPart.
                                                      GridView.ColumnHasExpectedValuesWithWait(firstNameColumnName, 0, firstNameDescendingSortExpectedValue),
                                                      $"Fail : Report : {firstNameColumnName} Column data values not matching with expected 'Descending' values when Descending sort is applied");

                    // Clear sorting
                    runningReport.ReportViewerPart.GridView.DoSortingByColumn(firstNameColumnName, SortingOrder.None, true);

                    // Age is read at column index 2.
                    string ageColumnName = "Age";
                    // Ages are held as texts and sorted below as strings, which matches numeric
                    // order only because every value has two digits; a value such as "100" would
                    // sort before "22".
                    string[] ageColumnExpectedValues = { "25", "22", "30", "30", "27" };
                    // This variable is reused below for Is Married (4), Height (5) and Date of
                    // Birth (3), so at each assertion it holds the index of the column being
                    // checked, not Age's.
                    var ageColumnIndex = 2;

                    // Expecting 25, 22, 30, 30, 27 relies on the First Name sort having been
                    // cleared just above.
                    FrameworkUnitTestAssertion.Assert(runningReport.ReportViewerPart.
                                                      GridView.ColumnHasExpectedValuesWithWait(ageColumnName, ageColumnIndex, ageColumnExpectedValues),
                                                      $"Fail : Report : {ageColumnName} column data values does not matched with expected values when no sorting is applied.");

                    // Number column sort in ascending order
                    runningReport.ReportViewerPart.GridView.DoSortingByColumn(ageColumnName, SortingOrder.Ascending, false);

                    // Gives 22, 25, 27, 30, 30.
                    string[] ageColumnAscendingExpectedValue = ageColumnExpectedValues.OrderBy(x => x).ToArray();
                    FrameworkUnitTestAssertion.Assert(runningReport.ReportViewerPart.
                                                      GridView.ColumnHasExpectedValuesWithWait(ageColumnName, ageColumnIndex, ageColumnAscendingExpectedValue),
                                                      $"Fail : Report : {ageColumnName} Column data values not matching with expected 'Ascending' values after Ascending sort is applied");

                    // Number sort in Descending order
                    runningReport.ReportViewerPart.GridView.DoSortingByColumn(ageColumnName, SortingOrder.Descending, true);
                    // Gives 30, 30, 27, 25, 22; the two 30s tie, and only cell texts are compared,
                    // so either tied row may come first.
                    string[] ageDescendingsortExpectedValue = ageColumnExpectedValues.OrderByDescending(x => x).ToArray();

                    FrameworkUnitTestAssertion.Assert(runningReport.ReportViewerPart.
                                                      GridView.ColumnHasExpectedValuesWithWait(ageColumnName, ageColumnIndex, ageDescendingsortExpectedValue),
                                                      $"Fail : Report : {ageColumnName} Column data values not matching with expected 'Descending' values after Descending sort is applied");

                    // Clear Sorting
                    runningReport.ReportViewerPart.GridView.DoSortingByColumn(ageColumnName, SortingOrder.None, true);

                    string marriageColumnName = "Is Married";
                    // Boolean cells are read as the texts "False" and "True", and string order
                    // puts "False" first, matching the ascending order the grid is expected to
                    // show.
                    string[] marriageColumnExpectedValues = { "False", "False", "True", "True", "False" };
                    // Is Married's index 4 goes into the shared index variable.
                    ageColumnIndex = 4;

                    FrameworkUnitTestAssertion.Assert(runningReport.ReportViewerPart.
                                                      GridView.ColumnHasExpectedValuesWithWait(marriageColumnName, ageColumnIndex, marriageColumnExpectedValues),
                                                      $"Fail : Report : {marriageColumnName} column data values does not matched with expected values when no sorting is applied.");

                    // Boolean column sort in Ascending order
                    runningReport.ReportViewerPart.GridView.DoSortingByColumn(marriageColumnName, SortingOrder.Ascending, false);
                    // Ascending gives False, False, False, True, True.
                    string[] marriageColumnAscendingSortExpectedValue = marriageColumnExpectedValues.OrderBy(x => x).ToArray();

                    FrameworkUnitTestAssertion.Assert(runningReport.ReportViewerPart.
                                                      GridView.ColumnHasExpectedValuesWithWait(marriageColumnName, ageColumnIndex, marriageColumnAscendingSortExpectedValue),
                                                      $"Fail : Report : {marriageColumnName} Column data values not matching with expected 'Ascending' values after Ascending sort is applied");

                    // Boolean sort in descending order
                    runningReport.ReportViewerPart.GridView.DoSortingByColumn(marriageColumnName, SortingOrder.Descending, true);

                    // Descending gives True, True, False, False, False.
                    string[] marriageColumnDescendingSortExpectedValue = marriageColumnExpectedValues.OrderByDescending(x => x).ToArray();
                    FrameworkUnitTestAssertion.Assert(runningReport.ReportViewerPart.
                                                      GridView.ColumnHasExpectedValuesWithWait(marriageColumnName, ageColumnIndex, marriageColumnDescendingSortExpectedValue),
                                                      $"Fail : Report : {marriageColumnName} Column data values not matching with expected 'Descending' values after Descending sort is applied");

                    // Clear Sorting
                    runningReport.ReportViewerPart.GridView.DoSortingByColumn(marriageColumnName, SortingOrder.None, true);

                    //Double column sort
                    string heightColumnName = "Height";
                    // Height texts carry nine decimal places; every value has a single digit
                    // before the point, so string order equals numeric order: 5.1, 5.5, 5.8, 6.0,
                    // 6.2.
                    string[] heightColumnExpectedValues = { "5.500000000", "6.200000000", "5.800000000", "5.100000000", "6.000000000" };
                    // Height is read at index 5.
                    ageColumnIndex = 5;

                    FrameworkUnitTestAssertion.Assert(runningReport.ReportViewerPart.
                                                      GridView.ColumnHasExpectedValuesWithWait(heightColumnName, ageColumnIndex, heightColumnExpectedValues),
                                                      $"Fail : Report : {heightColumnName} column data values does not matched with expected values when no sorting is applied.");

                    // Double column sort in Ascending order
                    runningReport.ReportViewerPart.GridView.DoSortingByColumn(heightColumnName, SortingOrder.Ascending, false);

                    // The ascending expectation is built inline: 5.100000000 through 6.200000000.
                    FrameworkUnitTestAssertion.Assert(runningReport.ReportViewerPart.GridView.ColumnHasExpectedValuesWithWait(heightColumnName, ageColumnIndex, (heightColumnExpectedValues.OrderBy(x => x)).ToArray()),
                                                      $"Fail : Report : {heightColumnName} Column data values not matching with expected 'Ascending' values after Ascending sort is applied");

                    // Double column sort in Descending order
                    runningReport.ReportViewerPart.GridView.DoSortingByColumn(heightColumnName, SortingOrder.Descending, true);

                    // The descending expectation is the reverse, from 6.200000000 down to
                    // 5.100000000.
                    FrameworkUnitTestAssertion.Assert(runningReport.ReportViewerPart
                                                      .GridView.ColumnHasExpectedValuesWithWait(heightColumnName, ageColumnIndex, (heightColumnExpectedValues.OrderByDescending(x => x)).ToArray()),
                                                      $"Fail : Report : {heightColumnName} Column data values not matching with expected 'Descending' values after Descending sort is applied");

                    // Clear Sorting
                    runningReport.ReportViewerPart.GridView.DoSortingByColumn(heightColumnName, SortingOrder.None, true);

                    // Date column sort
                    string dobColumnName = "Date of Birth";
                    // Date of Birth is read at index 3.
                    ageColumnIndex = 3;
                    // Dates are month/day/year with a 12-hour time, and the sorted expectations
                    // below are spelled out literally because string order differs from date
                    // order: "12/26/2017" sorts before "3/17/1987" as text, yet it is the later
                    // date.
                    string[] dobColumnExpectedValues = {"1/1/1992 5:34 PM",
                                                        "11/11/1995 5:42 PM",
                                                        "12/26/2017 5:37 PM",
                                                        "3/17/1987 5:29 PM",
                                                        "1/1/1992 5:40 PM"};
                    FrameworkUnitTestAssertion.Assert(runningReport.ReportViewerPart.
                                                      GridView.ColumnHasExpectedValuesWithWait(dobColumnName, ageColumnIndex, dobColumnExpectedValues),
                                                      $"Fail : Report : {dobColumnName} Column data values not matching with expected values when no sorting is applied.");

                    // Date column sort in Ascending order
                    runningReport.ReportViewerPart.GridView.DoSortingByColumn(dobColumnName, SortingOrder.Ascending, false);

                    // Chronological order: 1987 first, then the two rows dated 1/1/1992 ordered by
                    // time, 5:34 PM before 5:40 PM, then 1995 and 2017. The grid must therefore
                    // compare full date-time values, not only the date.
                    string[] dobColumnAscendingExpectedValue = {"3/17/1987 5:29 PM",
                                                                "1/1/1992 5:34 PM",
                                                                "1/1/1992 5:40 PM",
                                                                "11/11/1995 5:42 PM",
                                                                "12/26/2017 5:37 PM"};
                    FrameworkUnitTestAssertion.Assert(runningReport.ReportViewerPart.
                                                      GridView.ColumnHasExpectedValuesWithWait(dobColumnName, ageColumnIndex, dobColumnAscendingExpectedValue),
                                                      $"Fail : Report : {dobColumnName} Column data values not matching with expected values when ascending sort is applied.");

                    // Date column sort in Descending order
                    runningReport.ReportViewerPart.GridView.DoSortingByColumn(dobColumnName, SortingOrder.Descending, true);

                    // This is the exact reverse of the ascending array, so the two 1/1/1992 rows
                    // swap and 5:40 PM comes first.
                    string[] dobColumnDescendingExpectedValue = {"12/26/2017 5:37 PM",
                                                                 "11/11/1995 5:42 PM",
                                                                 "1/1/1992 5:40 PM",
                                                                 "1/1/1992 5:34 PM",
                                                                 "3/17/1987 5:29 PM" };

                    FrameworkUnitTestAssertion.Assert(runningReport.ReportViewerPart.
                                                      GridView.ColumnHasExpectedValuesWithWait(dobColumnName, ageColumnIndex, dobColumnDescendingExpectedValue),
                                                      $"Fail : Report : {dobColumnName} Column data values not matching with expected values when descending sort is applied");

                    // Clear Sorting
                    runningReport.ReportViewerPart.GridView.DoSortingByColumn(dobColumnName, SortingOrder.None, true);
                }
                finally
                {
                    // Runs in finally, so the header reset happens whether the sort checks pass or
                    // throw; on success it follows the last clear, so no column is left sorted.
                    runningReport.ReportViewerPart.ReportHeader.CheckReportHeaderDialogAndReset();
                }
            },
            null);
        }

        /// <summary>
        /// Test to verify Multi-Level sorting feature 
        /// </summary>
        [Test]
        public void MultiLevelSorting()
        {
            // Setup matches SortingWithDifferentDataTypes and opens the report with the same name.
            WebTestRunner.RunTest(driver =>
            {
                var homePage = new HomePage(driver, GRID_VIEW_FOLDER_ID);
                homePage.WaitForPortalSpinner();
                ReportViewerPart reportViewerPart = homePage.GetComponentByID<ReportViewerPart>(HomePage.REPORT_VIEWER_COMPONENT_ID).SetMode(ReportViewMode.Grid);
                reportViewerPart.ReportViewer.WaitUntilSpinnerGone();

                string reportName1 = "ReportWithCustomDataType";
                reportViewerPart.ReportViewer.GridView.ExecuteActionForRow(reportName1, "Run Report");
                RunReportDialog runningReport = new RunReportDialog(homePage, reportName1);
                runningReport.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;

                FrameworkUnitTestAssertion.Assert(runningReport.ReportViewerPart.IsReportViewerPartLoaded(), $"'{reportName1}' report not loaded");
                FrameworkUnitTestAssertion.Assert(runningReport.ReportViewerPart.GridView.IsViewLoaded(), $"Report not loaded with Grid View");

                // Age is sorted first and Last Name second, with no clearing in between, so the
                // Last Name sort is expected to reorder only rows that share an Age.
                try
                {
                    // First Name is text column, Age is number column, Is Married is boolean column, 
                    // Date of birth is date column and Height is double column.

                    string primarySortColumnName = "Age";
                    // Last Name is read at index 1 and Age at index 2.
                    string subSortColumn = "Last Name";
                    // Last Name texts after only the Age sort: the two rows tied at Age 30 come
                    // last as Evans, Davis. This array is checked after the Age sort and again
                    // after the descending Last Name sort.
                    string[] subSortColumnAscendingExpectedValue = {"Brown", "Clark", "Davis", "Evans", "Davis"};
                    // The same names with the tied pair as Davis, Evans; this array is checked
                    // after the ascending Last Name sort, since an ascending sub-sort on the tie
                    // puts Davis first.
                    string[] subSortColumnDescendingExpectedValue = {"Brown", "Clark", "Davis", "Davis", "Evans"};
                    // Literal Age order after sorting ascending; it is asserted after every later
                    // step because a sub-sort must leave it as 22, 25, 27, 30, 30.
                    string[] primarySortColumnAscendingExpectedValue = {"22", "25", "27", "30", "30"};

                    // Primary Sorting Column on Ascending Order
                    runningReport.ReportViewerPart.GridView.DoSortingByColumn(primarySortColumnName, SortingOrder.Ascending, false);

                    // Confirms the primary sort took effect before any sub-sort is applied.
                    FrameworkUnitTestAssertion.Assert(runningReport.ReportViewerPart.GridView.ColumnHasExpectedValuesWithWait(primarySortColumnName, 2, primarySortColumnAscendingExpectedValue),
                                                      $"Fail : Report : {primarySortColumnName} Column data values not matching with expected 'Ascending' values when after Ascending sort is applied");

                    // Records the starting Last Name order, so the later swap can be attributed to
                    // the sub-sort.
                    FrameworkUnitTestAssertion.Assert(runningReport.ReportViewerPart.
                                                      GridView.ColumnHasExpectedValuesWithWait(subSortColumn, 1, subSortColumnAscendingExpectedValue),
                                                      $"Fail : Report : After applying sort on column '{primarySortColumnName}', {subSortColumn} Column data values not matching with expected values");

                    // Sub Column on Ascending Sort
                    runningReport.ReportViewerPart.GridView.DoSortingByColumn(subSortColumn, SortingOrder.Ascending, false);
                    // If Last Name replaced Age as the only sort instead of being added under it,
                    // Age would no longer read 22, 25, 27, 30, 30 and this check would fail.
                    FrameworkUnitTestAssertion.Assert(runningReport.ReportViewerPart.GridView.ColumnHasExpectedValuesWithWait(primarySortColumnName, 2, primarySortColumnAscendingExpectedValue),
                                                      $"Fail : Report : After Applying ascending sub-sort on column '{subSortColumn}', " +
                                                      $"It is expected that values of already sorted column {primarySortColumnName} does not change, but here values changed");

                    // Only the fourth and fifth rows change, from Evans, Davis to Davis, Evans.
                    FrameworkUnitTestAssertion.Assert(runningReport.ReportViewerPart.
                                                      GridView.ColumnHasExpectedValuesWithWait(subSortColumn, 1, subSortColumnDescendingExpectedValue),
                                                      $"Fail : Report : {subSortColumn} Column data values not matching with expected 'Ascending' values when after Ascending sort is applied");

                    // Sub Column on Descending Sort
                    runningReport.ReportViewerPart.GridView.DoSortingByColumn(subSortColumn, SortingOrder.Descending, true);
                    // The descending sub-sort must also leave the Age column untouched.
                    FrameworkUnitTestAssertion.Assert(runningReport.ReportViewerPart.GridView.ColumnHasExpectedValuesWithWait(primarySortColumnName, 2, primarySortColumnAscendingExpectedValue),
                                                      $"Fail : Report : After Applying descending sub-sort on column '{subSortColumn}', " +
                                                      $"It is expected that values of already sorted column {primarySortColumnName} does not change, but here values changed");

                    // Descending puts Evans before Davis again, so the array checked after the
                    // primary sort alone is expected here.
                    FrameworkUnitTestAssertion.Assert(runningReport.ReportViewerPart.
                                                      GridView.ColumnHasExpectedValuesWithWait(subSortColumn, 1, subSortColumnAscendingExpectedValue),
                                                      $"Fail : Report : {subSortColumn} Column data values not matching with expected 'Descending' values when after Descending sort is applied");
                }
                finally
                {
                    // Resets the header whether or not the sub-sort checks pass.
                    runningReport.ReportViewerPart.ReportHeader.CheckReportHeaderDialogAndReset();
                }
            },
            null);
        }

        /// <summary>
        /// Test to verify Default sorting.
        /// </summary>
        [Test]
        public void DefaultSortingTest()
        {
            // Runs a different report, MultiLevelSortedReport, whose sort state is checked as soon
            // as it opens, before any DoSortingByColumn call.
            WebTestRunner.RunTest(driver =>
            {
                var homePage = new HomePage(driver, GRID_VIEW_FOLDER_ID);
                homePage.WaitForPortalSpinner();

                //get report viewer page
                ReportViewerPart reportViewerPageUD = homePage.GetComponentByID<ReportViewerPart>(HomePage.REPORT_VIEWER_COMPONENT_ID).SetMode(ReportViewMode.Grid);
                reportViewerPageUD.ReportViewer.WaitUntilSpinnerGone();

                string reportName1 = "MultiLevelSortedReport";
                reportViewerPageUD.ReportViewer.GridView.ExecuteActionForRow(reportName1, "Run Report");
                // Unlike the other tests, this one also waits for the portal spinner after the row
                // action, and for the dialog's own spinner before switching it to grid mode.
                homePage.WaitForPortalSpinner();
                RunReportDialog runningReport = new RunReportDialog(homePage, reportName1);
                runningReport.WaitUntilSpinnerGone();
                runningReport.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;

                FrameworkUnitTestAssertion.Assert(runningReport.ReportViewerPart.IsReportViewerPartLoaded(), $"'{reportName1}' report not loaded");
                FrameworkUnitTestAssertion.Assert(runningReport.ReportViewerPart.GridView.IsViewLoaded(), $"Report not loaded with Grid View");

                try
                {
                    // Column indices are kept in separately named variables here: Is Married 4,
                    // Height 5, Age 2.
                    string marriageColumnName = "Is Married";
                    int isMarriedColumnIndex = 4;
                    string heightColumnName = "Height";
                    int heightColumnIndex = 5;
                    string ageColumnName = "Age";
                    int ageColumnIndex = 2;

                    // Expected under the report's opening sort: Is Married ascending puts three
                    // False rows before two True rows.
                    string[] marriageColumnAscendingOrderExpectedValue = { "False", "False", "False", "True", "True" };
                    // Height descending as a second level: within the False rows heights fall 6.2,
                    // 6.0, 5.5, and within the True rows 5.8, 5.1, so the column as a whole is not
                    // in descending order.
                    string[] heightColumnDescendingOrderExpectedValues = { "6.200000000", "6.000000000", "5.500000000", "5.800000000", "5.100000000" };
                    // After the Height sort is cleared, only Is Married still orders the rows, so
                    // the heights read 5.5, 6.2, 6.0 within the False group and 5.8, 5.1 within
                    // the True group.
                    string[] heightColumnNoneOrderExpectedValues = { "5.500000000", "6.200000000", "6.000000000", "5.800000000", "5.100000000" };
                    // Age texts expected after the Age sort; they are not ascending, so the check
                    // passes only if the Is Married and Height sorts still decide the row order.
                    string[] ageColumnAscendingOrderExpectedValue = { "30", "30", "25", "27", "22" };
                    // Height after Is Married is made descending and Height ascending: the True
                    // rows come first with 5.1, 5.8, then the False rows with 5.5, 6.0, 6.2.
                    string[] heightColumnClearedOrderExpectedValues = { "5.100000000", "5.800000000", "5.500000000", "6.000000000", "6.200000000" };

                    // First Name must not offer sorting in this report; this call passes -1 where
                    // the value checks pass a column index.
                    FrameworkUnitTestAssertion.Assert(!runningReport.ReportViewerPart.GridView.IsColumnSortable("First Name", -1),
                                                      "Fail : Report : Sorting is Enable on First Name column even when it disable in settings");

                    // CheckSortingOrder tests the column's sort order by name, while the next
                    // assertion checks the cell values, so the sort state and the data are
                    // verified separately.
                    FrameworkUnitTestAssertion.Assert(runningReport.ReportViewerPart.GridView.CheckSortingOrder(marriageColumnName, SortingOrder.Ascending),
                                                      $"Fail : Report : default sorting not working on {marriageColumnName} Column, expected sorting order is ascending but it is not.");

                    FrameworkUnitTestAssertion.Assert(runningReport.ReportViewerPart.
                                                      GridView.ColumnHasExpectedValuesWithWait(marriageColumnName, isMarriedColumnIndex, marriageColumnAscendingOrderExpectedValue),
                                                      $"Fail : Report : {marriageColumnName} Column data values not matching with expected values when default sorting applied on it with ascending order");

                    // Height must start descending as well, giving the report two sort levels on
                    // opening.
                    FrameworkUnitTestAssertion.Assert(runningReport.ReportViewerPart.GridView.CheckSortingOrder(heightColumnName, SortingOrder.Descending),
                                                      $"Fail : Report : default sorting not working on {heightColumnName} Column, expected sorting order is descending but it is not.");

                    FrameworkUnitTestAssertion.Assert(runningReport.ReportViewerPart.
                                                      GridView.ColumnHasExpectedValuesWithWait(heightColumnName, heightColumnIndex, heightColumnDescendingOrderExpectedValues),
                                                      $"Fail : Report : '{heightColumnName}' Column data values not matching with"+
                                                      $" expected values when default sorting applied on it with descending order");

                    // No Sorting
                    runningReport.ReportViewerPart.GridView.DoSortingByColumn(heightColumnName, SortingOrder.None, true);

                    // After clearing, Height must report SortingOrder.None, while the expected
                    // values show Is Married still ordering the rows.
                    FrameworkUnitTestAssertion.Assert(runningReport.ReportViewerPart.GridView.CheckSortingOrder(heightColumnName, SortingOrder.None),
                                                      $"Fail : Report : sorting order expected to be none on '{heightColumnName}' column after clicking on sorting icon, but it is not.");

                    // Compares against the cleared-state heights, with the False group's heights
                    // no longer descending.
                    FrameworkUnitTestAssertion.Assert(runningReport.ReportViewerPart.
                                                      GridView.ColumnHasExpectedValuesWithWait(heightColumnName, heightColumnIndex, heightColumnNoneOrderExpectedValues),
                                                      $"Fail : Report : '{heightColumnName}' column data values not matching with expected values when No sorting is applied on it.");

                    // Descending Order
                    runningReport.ReportViewerPart.GridView.DoSortingByColumn(marriageColumnName, SortingOrder.Descending, true);

                    // Derived by reversing the ascending array: True, True, False, False, False.
                    var isMarriedColumnDescendingOrderExpectedValue = marriageColumnAscendingOrderExpectedValue.OrderByDescending(x => x).ToArray();
                    FrameworkUnitTestAssertion.Assert(runningReport.ReportViewerPart.
                                                      GridView.ColumnHasExpectedValuesWithWait(marriageColumnName, isMarriedColumnIndex, isMarriedColumnDescendingOrderExpectedValue),
                                                      $"Fail : Report : '{marriageColumnName}' column data values not matching with expected 'Descending' values after Descending sort is applied on it");

                    // Ascending Order
                    runningReport.ReportViewerPart.GridView.DoSortingByColumn(heightColumnName, SortingOrder.Ascending, false);

                    // Because Is Married stays descending as the first level, the ascending Height
                    // sort applies within each group, giving the values described for the
                    // cleared-order array.
                    FrameworkUnitTestAssertion.Assert(runningReport.ReportViewerPart.
                                                        GridView.ColumnHasExpectedValuesWithWait(heightColumnName, heightColumnIndex, heightColumnClearedOrderExpectedValues),
                                                        $"Fail : Report : '{heightColumnName}' Column data values not matching with expected 'Ascending' values after Ascending sort is applied on it");

                    // Number sort
                    runningReport.ReportViewerPart.GridView.DoSortingByColumn(ageColumnName, SortingOrder.Ascending, false);

                    // Age is the last step, and its sort is left in place; the finally block runs
                    // next.
                    FrameworkUnitTestAssertion.Assert(runningReport.ReportViewerPart.
                                                      GridView.ColumnHasExpectedValuesWithWait(ageColumnName, ageColumnIndex, ageColumnAscendingOrderExpectedValue),
                                                      $"Fail : Report : '{ageColumnName}' Column data values not matching with expected 'Ascending' values after Ascending sort is applied on it");

                }
                finally
                {
                    // Resets the header whether the checks above pass or throw.
                    runningReport.ReportViewerPart.ReportHeader.CheckReportHeaderDialogAndReset();
                }
            },
            null);
        }
    }
}
