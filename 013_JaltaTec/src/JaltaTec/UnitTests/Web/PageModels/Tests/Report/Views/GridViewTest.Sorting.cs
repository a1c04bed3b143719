/*
 * These NUnit tests drive a report viewer page through Selenium and check that its grid view sorts
 * columns correctly. Each test opens the same page, switches one or two report viewer parts to
 * grid mode, and checks the column contents against hard-coded arrays before and after each sort.
 * Sorts are added through the report header's grid filter dialog, then applied or reset, and the
 * grid is read back by column name and index. Each test wraps its checks in try/finally so that
 * the header dialog is reset even when an assertion fails; the first test also runs a flow before
 * and after.
 */
using System;
using System.Linq;
using TorveNor.Design.Flow;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests.Web.PageModels.Report;
using JaltaTec.UnitTests.Web.PageModels.Report.Views;
using NUnit.Framework;
using OpenQA.Selenium;
using SeleniumExtras.PageObjects;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Report.Views
{
    [TestFixture]
    public partial class GridViewTest : BaseUnitTest
    {

        /// <summary>
        /// Checks ascending and descending sorts on string, number, boolean, float and date-time
        /// columns of the first part, then on columns of the second part that contain empty cells.
        /// Each block first asserts the unsorted order, then ascending, then descending. A block
        /// then resets or clears its sort, so the next block starts from the unsorted rows. The
        /// unsorted assertions depend on that reset.
        /// </summary>
        [Test]
        public void SortingWithDifferentDataTypes()
        {
            // Both tests in this file open this same folder and page, so the unsorted orders
            // asserted here must match the data shown there.
            string folderID = GRID_VIEW_FOLDER_ID;
            string pageName = "ReportViewerWithCustomDataType";

            WebTestRunner.RunTest(
                (driver) =>
                {
                    DataPair[] data = null;
                    // Runs a flow synchronously with no input data before the page is created, so
                    // it has finished before the grid is first read.
                    FlowEngine.StartSyncFlow("97f31d69-f413-11ea-9b07-0c9d9266b5e4", data); 
                    // Opens the page in the driver's browser. The five-second spinner wait must
                    // come before any part is looked up.
                    HomePage page = new HomePage(driver, folderID, pageName);
                    page.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
                    // The first part holds the five-row data set used by every typed-column block,
                    // and this line sets it to grid mode.
                    var reportViewerPart = page.GetComponentByID<ReportViewerPart>("59f2fb66-6eb2-4a37-a832-7e569ca0a773");
                    reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                
                    
                    // The part's load check and the grid view's load check are separate
                    // assertions, so a failure message shows which stage did not load.
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.IsReportViewerPartLoaded(),
                        "Basic Test Report Page not loaded.");

                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsViewLoaded(),
                        "Report View not loaded with Grid View.");
                    // The second part holds the three-row data set with empty cells used in the
                    // last region. It gets the same grid switch and load check.
                    var part2 = page.GetComponentByID<ReportViewerPart>("20877d6c-97eb-49ba-a0ae-4ab813771d88");
                    part2.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    FrameworkUnitTestAssertion.Assert( part2.ReportViewer.GridView.IsViewLoaded(),"Fail: report viewer does not loaded with grid view. ");
                    // The finally block resets both parts and runs a flow whatever happens here.
                    // Because of it, a failed assertion does not leave a sort applied for later
                    // tests.
                    try
                    {
                        #region String sorting

                        // string sorting
                        var columnName = "First Name";

                        // This is the unsorted display order of column 0. The ascending and
                        // descending expectations are derived from it with LINQ, so the order of
                        // this array matters only for the first assertion.
                        var expectedColumnValues = new string[] { "Mira", "Sam", "Alex", "Aaron", "Alex" };

                        reportViewerPart.ReportViewer.GridView.AssertColumnValues(columnName, 0, expectedColumnValues,
                            $"Fail : RVSP : '{columnName}' column data values does not matched with expected values when no sorting is applied.", 5);

                        // The dialog calls are chained in a fixed order: open the filter, add the
                        // sort, apply. The spinner wait that follows keeps the next read from
                        // seeing the grid before it re-renders.
                        reportViewerPart.ReportViewer.ReportHeader.ClickOnGridFilter()
                            .AddSorting(columnName, SortingOrder.Ascending)
                            .Apply();
                        reportViewerPart.ReportViewer.WaitUntilSpinnerGone();

                        // The expected ascending order comes from the unsorted array. "Mira",
                        // "Sam", "Alex", "Aaron", "Alex" becomes "Aaron", "Alex", "Alex", "Mira",
                        // "Sam". Duplicates stay side by side, so their relative order does not
                        // matter for the check.
                        var expectedAscendingColumnValues = expectedColumnValues.OrderBy(x => x).ToArray();
                        reportViewerPart.ReportViewer.GridView.AssertColumnValues(columnName, 0, expectedAscendingColumnValues,
                            $"Fail : RVSP : '{columnName}' Column data values not matching with expected 'Ascending' values when Ascending sort is applied", 5);

                        // The third argument is passed as true in each case where a sort on the
                        // same column was already added earlier in the block. Here that turns the
                        // column's ascending sort into descending.
                        reportViewerPart.ReportViewer.ReportHeader.ClickOnGridFilter()
                            .AddSorting(columnName, SortingOrder.Descending, true)
                            .Apply();
                        reportViewerPart.ReportViewer.WaitUntilSpinnerGone();

                        // Descending order of the same array: "Sam", "Mira", "Alex", "Alex",
                        // "Aaron".
                        var expectedDescendingColumnValues = expectedColumnValues.OrderByDescending(x => x).ToArray();
                        reportViewerPart.ReportViewer.GridView.AssertColumnValues(columnName, 0, expectedDescendingColumnValues,
                            $"Fail : RVSP : {columnName} Column data values not matching with expected 'Descending' values " +
                            "when Descending sort is applied", 5);

                        // Reset clears the sort so that the next block's unsorted assertion sees
                        // the original row order.
                        reportViewerPart.ReportViewer.ReportHeader.ClickOnGridFilter().Reset();
                        reportViewerPart.ReportViewer.WaitUntilSpinnerGone();
                        #endregion

                        #region Number sorting

                        // Number sorting
                        columnName = "Age";

                        // The ages are compared as strings by LINQ below. That matches numeric
                        // order only because every value has two digits: "22" < "25" < "27" < "30"
                        // < "30".
                        var numberColumnValues = new string[] { "25", "22", "30", "30", "27" };
                        // Column indexes follow the grid's column layout: First Name 0, Age 2,
                        // Date of Birth 3, Is Married 4, Height 5.
                        var columnIndex = 2;

                        reportViewerPart.ReportViewer.GridView.AssertColumnValues(columnName, columnIndex, numberColumnValues,
                            $"Fail : RVSP : {columnName} column data values does not matched with expected values when no sorting is applied.", 5);

                        reportViewerPart.ReportViewer.ReportHeader.ClickOnGridFilter()
                            .AddSorting(columnName, SortingOrder.Ascending)
                            .Apply();
                        reportViewerPart.ReportViewer.WaitUntilSpinnerGone();

                        // Ascending string sort of the ages gives "22", "25", "27", "30", "30".
                        // This is also the numeric order the grid is expected to produce.
                        expectedAscendingColumnValues = numberColumnValues.OrderBy(x => x).ToArray();
                        reportViewerPart.ReportViewer.GridView.AssertColumnValues(columnName, columnIndex, expectedAscendingColumnValues,
                            $"Fail : RVSP : {columnName} Column data values not matching with expected 'Ascending' values after Ascending sort is applied", 5);

                        reportViewerPart.ReportViewer.ReportHeader.ClickOnGridFilter()
                            .AddSorting(columnName, SortingOrder.Descending, true)
                            .Apply();
                        reportViewerPart.ReportViewer.WaitUntilSpinnerGone();

                        // Descending gives "30", "30", "27", "25", "22".
                        expectedDescendingColumnValues = numberColumnValues.OrderByDescending(x => x).ToArray();
                        reportViewerPart.ReportViewer.GridView.AssertColumnValues(columnName, columnIndex, expectedDescendingColumnValues,
                            $"Fail : RVSP : {columnName} Column data values not matching with expected 'Descending' values " +
                            "after Descending sort is applied", 5);

                        reportViewerPart.ReportViewer.ReportHeader.ClickOnGridFilter().Reset();
                        reportViewerPart.ReportViewer.WaitUntilSpinnerGone();
                        #endregion

                        #region Boolean sorting

                        // Boolean sorting
                        columnName = "Is Married";

                        // The grid shows booleans as capitalised text. As strings, "False" sorts
                        // before "True", so ascending is three "False" values followed by two
                        // "True" values.
                        var booleanColumnValues = new string[] { "False", "False", "True", "True", "False" };
                        columnIndex = 4;

                        reportViewerPart.ReportViewer.GridView.AssertColumnValues(columnName, columnIndex, booleanColumnValues,
                            $"Fail : RVSP : {columnName} column data values does not matched with expected values when no sorting is applied.", 5);

                        reportViewerPart.ReportViewer.ReportHeader.ClickOnGridFilter()
                            .AddSorting(columnName, SortingOrder.Ascending)
                            .Apply();
                        reportViewerPart.ReportViewer.WaitUntilSpinnerGone();

                        // Ascending order: "False", "False", "False", "True", "True".
                        expectedAscendingColumnValues = booleanColumnValues.OrderBy(x => x).ToArray();
                        reportViewerPart.ReportViewer.GridView.AssertColumnValues(columnName, columnIndex, expectedAscendingColumnValues,
                            $"Fail : RVSP : {columnName} Column data values not matching with expected 'Ascending' values after Ascending sort is applied", 5);

                        reportViewerPart.ReportViewer.ReportHeader.ClickOnGridFilter()
                            .AddSorting(columnName, SortingOrder.Descending, true)
                            .Apply();

                        reportViewerPart.ReportViewer.WaitUntilSpinnerGone();
                        // Descending order: "True", "True", "False", "False", "False".
                        expectedDescendingColumnValues = booleanColumnValues.OrderByDescending(x => x).ToArray();
                        reportViewerPart.ReportViewer.GridView.AssertColumnValues(columnName, columnIndex, expectedDescendingColumnValues,
                            $"Fail : RVSP : {columnName} Column data values not matching with expected 'Descending' values " +
                            "after Descending sort is applied", 5);

                        reportViewerPart.ReportViewer.ReportHeader.ClickOnGridFilter().Reset();
                        reportViewerPart.ReportViewer.WaitUntilSpinnerGone();

                        #endregion

                        #region  Float sorting

                        //  Float sorting
                        columnName = "Height";

                        // The heights are shown with nine decimal places and a single integer
                        // digit, so string order equals numeric order. Ascending is "5.1…",
                        // "5.5…", "5.8…", "6.0…", "6.2…".
                        var floatColumnValues = new string[] { "5.500000000", "6.200000000", "5.800000000", "5.100000000", "6.000000000" };
                        columnIndex = 5;

                        // This block and the date-time block check values with
                        // ColumnHasExpectedValuesWithWait wrapped in an assertion, instead of
                        // AssertColumnValues. The float block also has no explicit spinner wait
                        // between applying a sort and reading the column.
                        FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.ColumnHasExpectedValuesWithWait(columnName, columnIndex, floatColumnValues),
                            $"Fail : RVSP : {columnName} column data values does not matched with expected values when no sorting is applied.");

                        reportViewerPart.ReportViewer.ReportHeader.ClickOnGridFilter()
                            .AddSorting(columnName, SortingOrder.Ascending)
                            .Apply();

                        // The expected ascending order is built inline from the unsorted array
                        // rather than kept in a variable.
                        FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.ColumnHasExpectedValuesWithWait(columnName,
                            columnIndex, floatColumnValues.OrderBy(x => x).ToArray()),
                            $"Fail : RVSP : {columnName} Column data values not matching with expected 'Ascending' values after Ascending sort is applied");

                        reportViewerPart.ReportViewer.ReportHeader.ClickOnGridFilter()
                            .AddSorting(columnName, SortingOrder.Descending, true)
                            .Apply();

                        FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.ColumnHasExpectedValuesWithWait(columnName,
                            columnIndex, floatColumnValues.OrderByDescending(x => x).ToArray()),
                            $"Fail : RVSP : {columnName} Column data values not matching with expected 'Descending' values after " +
                            "Descending sort is applied");

                        // The reset lets the date-time block start from the unsorted rows.
                        reportViewerPart.ReportViewer.ReportHeader.ClickOnGridFilter().Reset();

                        #endregion


                        #region DateTime sorting

                        // DateTime sorting
                        columnName = "Date of Birth";
                        // Date of Birth is the fourth column (index 3), which sits between Age and
                        // Is Married.
                        columnIndex = 3;

                        // The unsorted display order of the date-time column. The grid shows
                        // month/day/year with a 12-hour time, and two rows share the date
                        // 1/1/1992.
                        var dateTimeColumnValues = new string[]
                        {
                            "1/1/1992 5:34 PM", "11/11/1995 5:42 PM", "12/26/2017 5:37 PM", "3/17/1987 5:29 PM", "1/1/1992 5:40 PM"
                        };

                        FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.ColumnHasExpectedValuesWithWait(columnName, columnIndex, dateTimeColumnValues),
                            $"Fail : RVSP : {columnName} Column data values not matching with expected values when no sorting is applied.");

                        reportViewerPart.ReportViewer.ReportHeader.ClickOnGridFilter()
                            .AddSorting(columnName, SortingOrder.Ascending)
                            .Apply();
                        reportViewerPart.ReportViewer.WaitUntilSpinnerGone();

                        // This order is written out by hand because a string sort would be wrong.
                        // As text, "1/1/1992" < "11/11/1995" < "12/26/2017" < "3/17/1987", which
                        // would put 1987 last. The two 1/1/1992 rows are ordered by time, 5:34 PM
                        // before 5:40 PM.
                        var expectedAscendingDateTimeColumnValues = new string[]
                        {
                            "3/17/1987 5:29 PM", "1/1/1992 5:34 PM", "1/1/1992 5:40 PM", "11/11/1995 5:42 PM", "12/26/2017 5:37 PM"
                        };

                        FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.ColumnHasExpectedValuesWithWait(columnName, columnIndex, expectedAscendingDateTimeColumnValues),
                            $"Fail : RVSP : {columnName} Column data values not matching with expected values when ascending sort is applied.");

                        reportViewerPart.ReportViewer.ReportHeader.ClickOnGridFilter()
                            .AddSorting(columnName, SortingOrder.Descending, true)
                            .Apply();
                        reportViewerPart.ReportViewer.WaitUntilSpinnerGone();

                        // This is the exact reverse of the ascending list. The later 1/1/1992 time
                        // (5:40 PM) now comes first of the pair.
                        var expectedDescendingDateTimeColumnValues = new string[]
                        {
                            "12/26/2017 5:37 PM", "11/11/1995 5:42 PM", "1/1/1992 5:40 PM", "1/1/1992 5:34 PM", "3/17/1987 5:29 PM"
                        };

                        FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.ColumnHasExpectedValuesWithWait(columnName, columnIndex, expectedDescendingDateTimeColumnValues),
                            $"Fail : RVSP : {columnName} Column data values not matching with expected values when descending sort is applied");
                        // The reset leaves the first part unsorted before the second part is
                        // tested. The finally block resets it again.
                        reportViewerPart.ReportViewer.ReportHeader.ClickOnGridFilter().Reset();

                        #endregion

                        #region Test sorting with Null values

                        // testing sorting with Null values in string-type, int-type, double-type, and bool-type columns
                        part2.ReportViewer.GridView.AssertColumnValues("String Type", 0, new[] { "Bob", "Alice", "" },
                            "Fail: Correct values are not displayed for string type column containing null values when no sorting is applied.", 5);
                        // Empty strings stand for the cells with no value. In the string column
                        // "Bob", "Alice", "" ascending puts the empty cell first. Descending
                        // happens to match the unsorted order.
                        part2.ReportViewer.ReportHeader.ClickOnGridFilter()
                            .AddSorting("String Type", SortingOrder.Ascending)
                            .Apply();
                        // The ascending expectation shows empty cells sorting before every
                        // non-empty value. The descending checks in this region expect them last.
                        part2.ReportViewer.GridView.AssertColumnValues("String Type", 0, new[] { "", "Alice", "Bob" },
                            "Fail: Correct values are not displayed for string type column containing null values when ascending sorting is applied.", 5);
                        part2.ReportViewer.ReportHeader.ClickOnGridFilter()
                           .AddSorting("String Type", SortingOrder.Descending, true)
                           .Apply();
                        part2.ReportViewer.GridView.AssertColumnValues("String Type", 0, new[] { "Bob", "Alice", "" },
                            "Fail: Correct values are not displayed for string type column containing null values when descending sorting is applied.", 5);
                        // Sorting with SortingOrder.None on the same column, with the third
                        // argument true, clears that column's sort. The next column's unsorted
                        // check then sees the original row order.
                        part2.ReportViewer.ReportHeader.ClickOnGridFilter()
                          .AddSorting("String Type", SortingOrder.None, true)
                          .Apply();

                        // Int Type is read from column index 3 of the second part. Its empty cell
                        // is in the middle row, so each sort moves it.
                        part2.ReportViewer.GridView.AssertColumnValues("Int Type", 3, new[] { "454", "", "189" },
                            "Fail: Correct values are not displayed for Int type column containing null values when no sorting is applied.", 5);
                        part2.ReportViewer.ReportHeader.ClickOnGridFilter()
                            .AddSorting("Int Type", SortingOrder.Ascending)
                            .Apply();
                        // Ascending "", "189", "454" shows the numbers ordered by value with the
                        // empty cell first.
                        part2.ReportViewer.GridView.AssertColumnValues("Int Type", 3, new[] { "", "189", "454" },
                            "Fail: Correct values are not displayed for Int type column containing null values when ascending sorting is applied.", 5);
                        part2.ReportViewer.ReportHeader.ClickOnGridFilter()
                        .AddSorting("Int Type", SortingOrder.Descending, true)
                        .Apply();
                        part2.ReportViewer.GridView.AssertColumnValues("Int Type", 3, new[] { "454", "189", "" },
                            "Fail: Correct values are not displayed for Int type column containing null values when descending sorting is applied.", 5);
                        part2.ReportViewer.ReportHeader.ClickOnGridFilter()
                         .AddSorting("Int Type", SortingOrder.None, true)
                         .Apply();

                        // Double Type is at index 4. "123.567" is listed before "12.46" unsorted,
                        // so the ascending check catches a grid that keeps display order.
                        part2.ReportViewer.GridView.AssertColumnValues("Double Type", 4, new[] { "", "123.567", "12.46" },
                            "Fail: Correct values are not displayed for Double type column containing null values when no sorting is applied.", 5);
                        part2.ReportViewer.ReportHeader.ClickOnGridFilter()
                            .AddSorting("Double Type", SortingOrder.Ascending)
                            .Apply();
                        // Ascending "", "12.46", "123.567" is numeric order. Descending reverses
                        // it with the empty cell last.
                        part2.ReportViewer.GridView.AssertColumnValues("Double Type", 4, new[] { "", "12.46", "123.567" },
                            "Fail: Correct values are not displayed for Double type column containing null values when ascending sorting is applied.", 5);
                        part2.ReportViewer.ReportHeader.ClickOnGridFilter()
                        .AddSorting("Double Type", SortingOrder.Descending, true)
                        .Apply();
                        part2.ReportViewer.GridView.AssertColumnValues("Double Type", 4, new[] { "123.567", "12.46", "" },
                            "Fail: Correct values are not displayed for Double type column containing null values when descending sorting is applied.", 5);
                        part2.ReportViewer.ReportHeader.ClickOnGridFilter()
                        .AddSorting("Double Type", SortingOrder.None, true)
                        .Apply();

                        // In this part the boolean column shows lowercase "true" and "false",
                        // unlike the first part's "True" and "False".
                        part2.ReportViewer.GridView.AssertColumnValues("Bool Type", 1, new[] { "true", "false", "" },
                            "Fail: Correct values are not displayed for Bool type column containing null values when no sorting is applied.", 5);
                        part2.ReportViewer.ReportHeader.ClickOnGridFilter()
                            .AddSorting("Bool Type", SortingOrder.Ascending)
                            .Apply();
                        // Ascending order is the empty cell, then "false", then "true". Descending
                        // "true", "false", "" is the same as the unsorted order.
                        part2.ReportViewer.GridView.AssertColumnValues("Bool Type", 1, new[] { "", "false", "true" },
                            "Fail: Correct values are not displayed for Bool type column containing null values when ascending sorting is applied.", 5);
                        part2.ReportViewer.ReportHeader.ClickOnGridFilter()
                        .AddSorting("Bool Type", SortingOrder.Descending, true)
                        .Apply();
                        part2.ReportViewer.GridView.AssertColumnValues("Bool Type", 1, new[] { "true", "false", "" },
                            "Fail: Correct values are not displayed for Bool type column containing null values when descending sorting is applied.", 5);
                        part2.ReportViewer.ReportHeader.ClickOnGridFilter()
                        .AddSorting("Bool Type", SortingOrder.None, true)
                        .Apply();
                        #endregion
                    }
                    finally
                    {
                        // Both parts are reset because sorts were applied to each. The second
                        // part's last block clears its sort with None, while the first part's
                        // float and date-time blocks rely on Reset.
                        reportViewerPart.ReportViewer.ReportHeader.CheckReportHeaderDialogAndReset();
                        part2.ReportViewer.ReportHeader.CheckReportHeaderDialogAndReset();
                        DataPair[] resetFlowData = null;
                        // This flow runs with no input data after both resets, as the last step of
                        // the test whether it passed or failed.
                        FlowEngine.StartSyncFlow("115d62e9-5601-11e9-b17e-e0d55e9239a6", resetFlowData); 
                    }
                }
            );

        }


        /// <summary>
        /// Checks multi-level sorting on the first part. It sorts by Age ascending, adds Last Name
        /// as a second ascending sort, then flips Last Name to descending from the column header.
        /// After every step it checks that the Age order is unchanged and that only rows with equal
        /// ages are reordered by Last Name.
        /// </summary>
        [Test]
        public void MultiLevelSorting()
        {
            string folderID = GRID_VIEW_FOLDER_ID;
            string pageName = "ReportViewerWithCustomDataType";
            WebTestRunner.RunTest(
                (driver) =>
                {
                    // Unlike the first test, this one starts no flow before opening the page. Its
                    // expected values describe the same five rows the first test reads.
                    HomePage page = new HomePage(driver, folderID, pageName);
                    page.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
                    var reportViewerPart = page.GetComponentByID<ReportViewerPart>("59f2fb66-6eb2-4a37-a832-7e569ca0a773");
                    reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;

                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.IsReportViewerPartLoaded(),
                        "Basic Test Report Page not loaded");

                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsViewLoaded(),
                        "Report View not loaded with Grid View");

                    // Only the first part is used here, so the finally block resets only its
                    // header.
                    try
                    {
                        var firstColumnName = "Age";

                        var secondColumnName = "Last Name";
                        // These are the last names in Age-ascending order before the sub-sort. The
                        // two 30-year-old rows appear as "Reed", "Muir", and the same array is
                        // expected again after the final descending toggle.
                        var expectedSecondColumnValues = new string[] { "Kent", "Moss", "Muir", "Reed", "Muir" };

                        // After the ascending sub-sort on Last Name, only the tied Age-30 pair
                        // changes order, from "Reed", "Muir" to "Muir", "Reed". The first three
                        // names stay as they were.
                        var expectedSecondColumnValuesAfterSort = new string[] { "Kent", "Moss", "Muir", "Muir", "Reed" };

                        // This is the Age column after the ascending sort. Every later step must
                        // leave it exactly like this, because Age stays the primary sort key.
                        var expectedFirstColumnValues = new string[] { "22", "25", "27", "30", "30" };

                        //Applying sort on first column 'Age'.
                        reportViewerPart.ReportViewer.ReportHeader.ClickOnGridFilter()
                            .AddSorting(firstColumnName, SortingOrder.Ascending)
                            .Apply();

                        // Age is read from index 2 and Last Name from index 1 throughout this
                        // test.
                        FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.ColumnHasExpectedValuesWithWait(firstColumnName, 2,
                            expectedFirstColumnValues),
                            $"Fail : RVSP : {firstColumnName} Column data values not matching with expected 'Ascending' values when " +
                            "after Ascending sort is applied");

                        // Checking Last Name before the sub-sort sets up the tie: rows four and
                        // five share Age 30, and only they can move when the secondary sort is
                        // added.
                        FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.ColumnHasExpectedValuesWithWait(secondColumnName, 1, expectedSecondColumnValues),
                            $"Fail : RVSP : After applying sort on column '{firstColumnName}', {secondColumnName} Column data values not matching with expected values");

                        //Applying sort on second column 'Last Name'.
                        reportViewerPart.ReportViewer.ReportHeader.ClickOnGridFilter()
                           .AddSorting(secondColumnName, SortingOrder.Ascending)
                            .Apply();

                        // The sub-sort is added without the third argument, so it sits alongside
                        // the Age sort. The Age column must still read 22, 25, 27, 30, 30.
                        FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.ColumnHasExpectedValuesWithWait(firstColumnName, 2,
                            expectedFirstColumnValues),
                            $"Fail : RVSP : After Applying ascending sub-sort on column '{secondColumnName}', It is expected " +
                            $"that values of already sorted column {firstColumnName} does not change, but here values changed");

                        // Last Name ascending within the tied ages gives "Kent", "Moss", "Muir",
                        // "Muir", "Reed".
                        FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.ColumnHasExpectedValuesWithWait(secondColumnName, 1,
                            expectedSecondColumnValuesAfterSort),
                            $"Fail : RVSP : {secondColumnName} Column data values not matching with expected 'Ascending' values when" +
                            " after Ascending sort is applied");

                        // This switches the Last Name sort from the column header rather than the
                        // filter dialog. Index 1 is the same Last Name index used in the
                        // assertions.
                        reportViewerPart.ReportViewer.GridView.ToggleSortingOnColumnFromHeader(secondColumnName, 1, 1);

                        // This confirms the header now reports Last Name as descending before any
                        // values are read.
                        reportViewerPart.ReportViewer.GridView.AssertSortingOrder(secondColumnName, 1, SortingOrder.Descending);

                        FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.ColumnHasExpectedValuesWithWait(firstColumnName, 2,
                            expectedFirstColumnValues),
                            $"Fail : RVSP : After Applying descending sub-sort on column '{secondColumnName}', It is expected that values of " +
                            $"already sorted column {firstColumnName} does not change, but here values changed");

                        // With Last Name descending inside the Age-30 tie, the pair becomes
                        // "Reed", "Muir". The whole column therefore matches the pre-sub-sort
                        // array: "Kent", "Moss", "Muir", "Reed", "Muir".
                        FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.ColumnHasExpectedValuesWithWait(secondColumnName, 1,
                                expectedSecondColumnValues),
                            $"Fail : RVSP : {secondColumnName} Column data values not matching with expected 'Descending' " +
                            "values when after Descending sort is applied");
                    }
                    finally
                    {
                        // Clears both sorts added in this test from the header dialog, even when
                        // an assertion above has failed.
                        reportViewerPart.ReportViewer.ReportHeader.CheckReportHeaderDialogAndReset();
                    }
                }
            );
        }
    }
}
