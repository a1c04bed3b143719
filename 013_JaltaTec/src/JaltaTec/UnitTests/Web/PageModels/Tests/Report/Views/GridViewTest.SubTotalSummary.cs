/*
 * Runs browser tests on the subtotal and summary figures shown in report grid views, each inside
 * WebTestRunner.RunTest with a web driver used to open a HomePage. Each test finds
 * ReportViewerPart components by ID and switches their viewers to grid mode. It then waits for
 * spinners and loaded views before checking row counts, column values, per-group subtotal text and
 * the final summary text. The first test moves a child viewer's data through row selection on a
 * master viewer, and the second moves one viewer through paging and search. The third compares six
 * grouped viewers by field type plus a nullable-field report, after starting a flow, and deletes
 * matching Folder records in a finally block.
 */
using System;
using System.Linq;
using TorveNor.Data.ORMapper;
using OpenQA.Selenium.Remote;
using NUnit.Framework;
using TorveNor.ServiceLayer.Services.Folder;
using JaltaTec.UnitTests.Web.PageModels.Report;
using TorveNor.Design.Flow;
using TorveNor.Utilities.FrameworkUnitTests;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Report.Views
{
    /**
     * Here we just need to test the data here.
     * We don't need to test the report viewer configuration here.
     * That functionality is already covered by GridViewConfigTest.cs test.
     **/
    [TestFixture]
    public partial class GridViewTest : BaseUnitTest
    {

        /// <summary>
        /// Checks that the child viewer's subtotal and summary follow its data when the master
        /// viewer's selection changes. The master has no grouping, so it shows zero subtotal rows.
        /// The child's single group count and its final summary both track the child row count.
        /// Selecting row "1" gives one row (Bob) and Count 1, and selecting row "2" gives two rows
        /// (Carol Smith, Carol Jones) and Count 2.
        /// </summary>
        [Test]
        public void SubTotalSummaryUpdatesOnDataChange()
        {
            // The whole scenario runs inside the callback, and every page model here is built from
            // the driver it passes in.
            WebTestRunner.RunTest(driver =>
            {
                // Together with the grid view folder ID, this report name selects which report
                // page HomePage opens.
                string reportdEntityId = "SubTotalOnCalculatedColumn";
                HomePage homePage = new HomePage(driver, GRID_VIEW_FOLDER_ID, reportdEntityId);
                // Waits up to five seconds for the portal spinner so the components exist before
                // they are looked up by ID below.
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
                // The master viewer part is found by its component ID, and its spinner is awaited
                // before the viewer is switched to grid mode and checked.
                var masterReportViewerPart = homePage.GetComponentByID<ReportViewerPart>("3705005c-5586-48dc-9322-97270ca5d64c");
                masterReportViewerPart.ReportViewer.WaitUntilSpinnerGone();
                var masterReportViewer = masterReportViewerPart.ReportViewer;
                // Setting ReportViewMode to Grid makes GridView the view that the next two
                // assertions inspect; both the part and its grid view must report loaded before
                // any data is read.
                masterReportViewer.ReportViewMode = ReportViewMode.Grid;
                FrameworkUnitTestAssertion.Assert(masterReportViewer.IsReportViewerPartLoaded(), "Fail: Report viewer is not loaded");
                FrameworkUnitTestAssertion.Assert(masterReportViewer.GridView.IsViewLoaded(), "Fail: Report Viewer not loaded with Grid View on master report viewer.");
                // The child viewer part is set up the same way; it is the one whose data follows
                // the master's row selection later in the test.
                var childReportViewerPart = homePage.GetComponentByID<ReportViewerPart>("5acca04e-f112-4fb5-bb5e-ddbbe94e1e1f");
                childReportViewerPart.ReportViewer.WaitUntilSpinnerGone();
                var childReportViewer = childReportViewerPart.ReportViewer;
                childReportViewer.ReportViewMode = ReportViewMode.Grid;
                FrameworkUnitTestAssertion.Assert(childReportViewer.GridView.IsViewLoaded(), 
                    "Fail: Report Viewer not loaded with Grid View on child report viewer.");
                FrameworkUnitTestAssertion.Assert(childReportViewer.IsReportViewerPartLoaded(), "Fail: Report viewer is not loaded.");

                // On the parent report viewer -> Verification of data
                FrameworkUnitTestAssertion.Assert(masterReportViewer.GridView.MatchDataRowsCountWithWait(5, TimeSpan.FromSeconds(10)),
                    "Fail: Row data count does not match on parent report viewer");
                // Headers are compared in the upper-case form shown, while the next call addresses
                // the column by its mixed-case name 'First Name'; keep each spelling as written.
                masterReportViewer.GridView.AssertExpectedColumnNames(new string[]{ "FIRST NAME", "LAST NAME", "IS MARRIED" }, "Fail: Columns value does not match for the parent report viewer", 5);
                // The expected list holds five names, one for each of the five rows counted above,
                // with 'Carol' listed twice.
                masterReportViewer.GridView.AssertColumnValues("First Name", 0, new[] { "Alice", "Bob", "Carol", "Dave", "Carol" }, 
                    "Fail: 'First Name' column values does not match on the parent report.");
                // With no grouping on the master, zero subtotal rows are expected. The
                // interpolated message is built before Assert runs, so SubTotalRowCount is queried
                // a second time even when the check passes.
                FrameworkUnitTestAssertion.Assert(masterReportViewer.GridView.SubTotalRowCount() == 0, 
                    $"Fail : Sub total count does not match when no grouping is present on the parent report viewer. Expected: '0' but Getting: {masterReportViewer.GridView.SubTotalRowCount()}");
               
                // Selecting a master row drives the child's filter, so the child's spinner is
                // awaited next because its data reloads in response.
                masterReportViewer.GridView.SelectRowById("1");
                childReportViewer.WaitUntilSpinnerGone();
                // The row count wait comes first so that the subtotal checks below read the
                // filtered data; one row is expected for this selection.
                FrameworkUnitTestAssertion.Assert(childReportViewer.GridView.MatchDataRowsCountWithWait(1, TimeSpan.FromSeconds(10)),
                    $"Fail: Selection bus not working to filter report. Data row count does not match on the child report viewer after selecting a row on the parent report viewer via selection bus, Expected: '1' but Getting: '{childReportViewer.GridView.GetDataRowsCount()}'");
                // Selecting row "1" on the master leaves a single child row whose first name is
                // Bob.
                childReportViewer.GridView.AssertColumnValues("First Name", 0, new[] { "Bob"}, 
                    "Fail: 'First Name' column values are not matching with expected values on child report viewer when child report viewer gets data from parent report viewer via selection bus.");
                // Group subtotal text has a space after the colon, while SummaryOfSubTotal below
                // expects none. Both report a count of 1 because the only group holds the only
                // row.
                childReportViewer.GridView.AssertGroupingRowsSubTotal(new[] { "Count(combine_text_fields): 1" }, 
                    "Fail : Grouping Level SubTotal applied on calculated column does not have expected value of count on the child report viewer");
                FrameworkUnitTestAssertion.Assert(childReportViewer.GridView.SummaryOfSubTotal("Count(combine_text_fields):1", 10),
                    "Fail : Final SubTotal summary option does not have expected value of count on the child report viewer when subtotal is applied on the calculated column");

               // A second selection replaces the first. The child now expects two rows, and both
               // the group subtotal and the summary move from 1 to 2, which is the update this
               // test is named for.
               masterReportViewer.GridView.SelectRowById("2");
               childReportViewer.WaitUntilSpinnerGone();
               FrameworkUnitTestAssertion.Assert(childReportViewer.GridView.MatchDataRowsCountWithWait(2, TimeSpan.FromSeconds(10)), 
                   $"Fail: Selection bus not working to filter report. Data row count does not match on the child report viewer after selecting a row on the parent report viewer via selection bus, Expected: '2' but Getting: '{childReportViewer.GridView.GetDataRowsCount()}'");
               // Both expected rows share the first name Carol, so the calculated
               // combine_text_fields column is checked to tell the two rows apart.
               childReportViewer.GridView.AssertColumnValues("combine_text_fields", 2, new[] { "Carol Smith", "Carol Jones"}, 
                   "Fail: 'combine_text_fields' column values are not matching with expected values on child report viewer when child report viewer gets data from parent report viewer via selection bus.");
               childReportViewer.GridView.AssertGroupingRowsSubTotal(new[] { "Count(combine_text_fields): 2" }, 
                   "Fail : Grouping Level SubTotal applied on calculated column does not have expected value of count on the child report viewer when updating data on the child report viewer via selection bus");
               FrameworkUnitTestAssertion.Assert(childReportViewer.GridView.SummaryOfSubTotal("Count(combine_text_fields):2", 10),
                   "Fail : Final SubTotal summary option does not have expected value of count on the child report viewer when updating data on the child report viewer via selection bus when subtotal summary is applied on the calculated column");
            });
        }

        /// <summary>
        /// Checks that the final summary reflects only the rows on the current grid page and the
        /// rows left after a search. With two rows per page, the pages hold 2, 2 and 1 rows. Page 1
        /// holds Alice and Bob (Count 2), page 3 holds Carol (Count 1) and page 2 holds Carol and
        /// Dave (Count 2). A search for 'Alice' leaves one row (Count 1).
        /// </summary>
        [Test]
        public void SubTotalSummaryAlongWithPagination()
        {
            WebTestRunner.RunTest(driver =>
            {
                var reportName = "ReportViewerWithSubTotalSummaryAndPagination";
                var homePage = new HomePage(driver, GRID_VIEW_FOLDER_ID, reportName);
                // Waits for the portal spinner with no timeout argument, unlike the explicit five
                // seconds in the first test.
                homePage.WaitForPortalSpinner();
                var reportViewerPart = homePage.GetComponentByID<ReportViewerPart>("9fc91104-4e62-4cfe-b276-f3b3fceab959");
                var reportViewer = reportViewerPart.ReportViewer;
                reportViewer.ReportViewMode = ReportViewMode.Grid;
                // The spinner is awaited after switching to grid mode and before IsViewLoaded is
                // asserted.
                reportViewer.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(reportViewer.GridView.IsViewLoaded(),
                    "Fail: Report viewer not loaded with GridView");
                // Two rows on the first page is the first sign that paging is in effect; the
                // pagination bar and the active page are checked next.
                FrameworkUnitTestAssertion.Assert(reportViewer.GridView.MatchDataRowsCountWithWait(2, TimeSpan.FromSeconds(10)),
                    $"Fail: Data row count does not match when rows per page is set to two. Expected row count: 2 but getting: {reportViewer.GridView.GetDataRowsCount()}");
                FrameworkUnitTestAssertion.Assert(reportViewer.HasPagingControlsDisplayed(2), "Fail: Pagination bar is not displayed");
                // The first argument is the page expected to be active, page 1 on first load; the
                // second argument stays the same in all three page checks in this test.
                FrameworkUnitTestAssertion.Assert(reportViewer.HasPageActive(1,5), "Fail: First page is not active by default");

                reportViewer.GridView.AssertExpectedColumnNames(new[] { "FIRST NAME", "LAST NAME", "IS MARRIED", "AGE" },
                    "Fail: Columns value does not match for the report viewer", 5);
                reportViewer.GridView.AssertColumnValues("First Name", 0, new[] { "Alice", "Bob" },
                    "Fail: 'First Name' column values does not match on the first page.");
                // The summary counts the two visible rows rather than the whole result, which the
                // later page checks rely on.
                FrameworkUnitTestAssertion.Assert(reportViewer.GridView.SummaryOfSubTotal("Count(first_name):2", 10),
                    "Fail: Final SubTotal summary option does not have expected value of count");

                // Jumping straight to the last page lands on page 3 with one row; this step waits
                // on the part's spinner rather than the viewer's.
                reportViewer.NavigateGridPage(GridNavigation.LastPage);
                reportViewerPart.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(reportViewer.GridView.MatchDataRowsCountWithWait(1, TimeSpan.FromSeconds(10)),
                    $"Fail: Row count does not match when navigating to the last page when clicked on the last page button directly, Expected row count: 1 but getting: {reportViewer.GridView.GetDataRowsCount()}");
                FrameworkUnitTestAssertion.Assert(reportViewer.HasPageActive(3, 5), 
                    "Fail: Third page does not get active when navigated to last page i.e. 3rd directly via last page link");
                reportViewer.GridView.AssertColumnValues("First Name", 0, new[] { "Carol" },
                    "Fail : First Name column values not matching for third page");
                // The count drops to 1 on the last page, matching its single row.
                FrameworkUnitTestAssertion.Assert(reportViewer.GridView.SummaryOfSubTotal("Count(first_name):1", 10),
                    "Fail: Final SubTotal summary option does not have expected value after navigating to the last page via pagination bar");

                // Navigating by page number moves back to page 2, which must again show Carol and
                // Dave and a count of 2.
                reportViewer.NavigateToGridPageNumber(2);
                reportViewerPart.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(reportViewer.GridView.MatchDataRowsCountWithWait(2, TimeSpan.FromSeconds(10)),
                    $"Fail: Row count does not match when navigating to the second page when clicked on the page number button, Expected row count: 2 but getting: {reportViewer.GridView.GetDataRowsCount()}");
                FrameworkUnitTestAssertion.Assert(reportViewer.HasPageActive(2, 5), 
                    "Fail: Second page does not get active when navigated to it by clicking on the page number");
                reportViewer.GridView.AssertColumnValues("First Name", 0, new[] { "Carol", "Dave" },
                    "Fail : First Name column values not matching for third page");
                FrameworkUnitTestAssertion.Assert(reportViewer.GridView.SummaryOfSubTotal("Count(first_name):2", 10),
                    "Fail: Final SubTotal summary option does not have expected value after navigating to the second page via pagination number");

                // The search is applied from the report header and filters down to a single row,
                // with a shorter four-second row wait. The summary then reads 1, so it follows the
                // search result as well as the page.
                reportViewer.ReportHeader.SearchAndApply("Alice");
                reportViewer.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(reportViewer.GridView.MatchDataRowsCountWithWait(1, TimeSpan.FromSeconds(4)),
                    $"Fail:Data row count does not match when searching with valid data as 'Alice'. Expected row count: 1 but getting: {reportViewer.GridView.GetDataRowsCount()}");
                reportViewer.GridView.AssertColumnValues("First Name", 0, new[] { "Alice" }, 
                    "Fail : First Name column values not matching after performing search");
                FrameworkUnitTestAssertion.Assert(reportViewer.GridView.SummaryOfSubTotal("Count(first_name):1", 10),
                    "Fail: Final SubTotal summary option does not have expected value after performing search");
            });
        }

        /// <summary>
        /// Checks group subtotals and the final summary on six viewers, each grouped on a
        /// calculated column of a different field type, then a Sum summary on a report whose fields
        /// allow null. For each viewer the group counts add up to the summary count. Boolean is
        /// 3+2=5, integer is 1+1+1+2=5, date/time is 1+2+1+1=5 and time span is 3+1+2=6. String and
        /// decimal each have five groups of 1.
        /// </summary>
        [Test]
        public void SubTotalAndSummaryOnDifferentTypes()
        {
            WebTestRunner.RunTest(driver =>
            {
                // One folder ID serves both report pages opened in this test.
                const string subTotalSummaryOnDifferentTypesFolderId = "08ee744a-ac18-11ea-9cd7-902b34b3f4ae";

                // The try wraps the flow start and every check, so the Folder delete in finally
                // runs even if one of them throws.
                try
                {
                    // The flow is started before the page is opened, so whatever it does happens
                    // before the reports are loaded.
                    FlowEngine.StartSyncFlow("71f1bf75-a9b4-11eb-9d15-902b34b3f4ae");
                    HomePage homePage = new HomePage(driver, subTotalSummaryOnDifferentTypesFolderId, "SubTotalSummaryOnDifferentTypes");
                    homePage.WaitUntilSpinnerGone();
                    // Grouping and Summary applied on string type field.
                    var groupingLevelSubTotalPart = homePage.GetComponentByID<ReportViewerPart>("57c8b20b-875b-4cf8-8f0e-39ee791d0194");
                    // Each of the six viewers is set up the same way: switch to grid mode, wait on
                    // the part's spinner, then assert that the grid view has loaded. All six are
                    // loaded before any data is checked.
                    var groupingLevelSubTotalViewer = groupingLevelSubTotalPart.ReportViewer;
                    groupingLevelSubTotalViewer.ReportViewMode = ReportViewMode.Grid;
                    groupingLevelSubTotalPart.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(groupingLevelSubTotalViewer.GridView.IsViewLoaded(), 
                        "Fail: Report viewer not loaded with GridView which has subtotal summary applied on string type fields");

                    // Grouping and Summary applied on boolean type field.
                    var booleanGroupingLevelSubTotalPart = homePage.GetComponentByID<ReportViewerPart>("b9f2e1b1-bc5c-4c96-80e5-31e4fa699951");
                    var booleanGroupingLevelSubTotalViewer = booleanGroupingLevelSubTotalPart.ReportViewer;
                    booleanGroupingLevelSubTotalViewer.ReportViewMode = ReportViewMode.Grid;
                    booleanGroupingLevelSubTotalPart.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(booleanGroupingLevelSubTotalViewer.GridView.IsViewLoaded(),
                        "Fail: Report viewer not loaded with GridView which has subtotal summary applied on boolean type fields");

                    // Grouping and Summary applied on integer type field.
                    var integerGroupingLevelSubTotalPart = homePage.GetComponentByID<ReportViewerPart>("e7eb4b8b-f6d4-46ad-8875-03ad3530ea28");
                    var integerGroupingLevelSubTotalViewer = integerGroupingLevelSubTotalPart.ReportViewer;
                    integerGroupingLevelSubTotalViewer.ReportViewMode = ReportViewMode.Grid;
                    integerGroupingLevelSubTotalPart.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(integerGroupingLevelSubTotalViewer.GridView.IsViewLoaded(),
                        "Fail: Report viewer not loaded with GridView which has subtotal summary applied on integer type fields");

                    // Grouping and Summary applied on decimal/double type field.
                    var decimalGroupingLevelSubTotalPart = homePage.GetComponentByID<ReportViewerPart>("995e240c-d6b3-4019-b071-ee0a8b5e8bf2");
                    var decimalGroupingLevelSubTotalViewer = decimalGroupingLevelSubTotalPart.ReportViewer;
                    decimalGroupingLevelSubTotalViewer.ReportViewMode = ReportViewMode.Grid;
                    decimalGroupingLevelSubTotalPart.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(decimalGroupingLevelSubTotalViewer.GridView.IsViewLoaded(),
                        "Fail: Report viewer not loaded with GridView which has subtotal summary applied on decimal type fields");

                    // Grouping and Summary applied on date/datetime type field.
                    var dateTimeGroupingLevelSubTotalPart = homePage.GetComponentByID<ReportViewerPart>("97b28efc-032e-4000-93fb-aba8d97f29f0");
                    var dateTimeGroupingLevelSubTotalViewer = dateTimeGroupingLevelSubTotalPart.ReportViewer;
                    dateTimeGroupingLevelSubTotalViewer.ReportViewMode = ReportViewMode.Grid;
                    dateTimeGroupingLevelSubTotalPart.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(dateTimeGroupingLevelSubTotalViewer.GridView.IsViewLoaded(),
                        "Fail: Report viewer not loaded with GridView which has subtotal summary applied on date time type fields");

                    // Grouping and Summary applied on time type field.
                    var timeSpanGroupingLevelSubTotalPart = homePage.GetComponentByID<ReportViewerPart>("7731242b-366a-4db7-864b-fbf1ac95f816");
                    var timeSpanGroupingLevelSubTotalViewer = timeSpanGroupingLevelSubTotalPart.ReportViewer;
                    timeSpanGroupingLevelSubTotalViewer.ReportViewMode = ReportViewMode.Grid;
                    timeSpanGroupingLevelSubTotalPart.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(timeSpanGroupingLevelSubTotalViewer.GridView.IsViewLoaded(),
                        "Fail: Report viewer not loaded with GridView which has subtotal summary applied on time span type fields");


                    // Row counts are awaited for every viewer, 15 seconds each, before any
                    // subtotal is read; the time span viewer expects six rows where the others
                    // expect five.
                    FrameworkUnitTestAssertion.Assert(groupingLevelSubTotalViewer.GridView.MatchDataRowsCountWithWait(5, TimeSpan.FromSeconds(15)),
                        $"Fail: Data row count does not match on report viewer which has sub total applied on string type column. Expected: '5' and Actual: '{groupingLevelSubTotalViewer.GridView.GetDataRowsCount()}'.");

                    FrameworkUnitTestAssertion.Assert(booleanGroupingLevelSubTotalViewer.GridView.MatchDataRowsCountWithWait(5, TimeSpan.FromSeconds(15)),
                        $"Fail: Data row count does not match on report viewer which has sub total applied on boolean type column. Expected: '5' and Actual: '{booleanGroupingLevelSubTotalViewer.GridView.GetDataRowsCount()}'.");

                    FrameworkUnitTestAssertion.Assert(integerGroupingLevelSubTotalViewer.GridView.MatchDataRowsCountWithWait(5, TimeSpan.FromSeconds(15)),
                        $"Fail: Data row count does not match on report viewer which has sub total applied on int type column. Expected: '5' and Actual: '{integerGroupingLevelSubTotalViewer.GridView.GetDataRowsCount()}'.");

                    FrameworkUnitTestAssertion.Assert(decimalGroupingLevelSubTotalViewer.GridView.MatchDataRowsCountWithWait(5, TimeSpan.FromSeconds(15)),
                        $"Fail: Data row count does not match on report viewer which has sub total applied on decimal type column. Expected: '5' and Actual: '{decimalGroupingLevelSubTotalViewer.GridView.GetDataRowsCount()}'.");

                    FrameworkUnitTestAssertion.Assert(dateTimeGroupingLevelSubTotalViewer.GridView.MatchDataRowsCountWithWait(5, TimeSpan.FromSeconds(15)),
                        $"Fail: Data row count does not match on report viewer which has sub total applied on DateTime type column. Expected: '5' and Actual: '{dateTimeGroupingLevelSubTotalViewer.GridView.GetDataRowsCount()}'.");

                    FrameworkUnitTestAssertion.Assert(timeSpanGroupingLevelSubTotalViewer.GridView.MatchDataRowsCountWithWait(6, TimeSpan.FromSeconds(15)),
                        $"Fail: Data row count does not match on report viewer which has sub total applied on time span type column. Expected: '6' and Actual: '{timeSpanGroupingLevelSubTotalViewer.GridView.GetDataRowsCount()}'.");

                    // String grouping gives five subtotal rows, one for each data row, because
                    // every group holds a single row.
                    FrameworkUnitTestAssertion.Assert(groupingLevelSubTotalViewer.GridView.SubTotalRowCount() == 5,
                        $"Fail: Sub total count does not match when grouping is applied on the calculated column 'CombineTextFields' . Expected: '5' and Actual: {groupingLevelSubTotalViewer.GridView.SubTotalRowCount()}");
                    // Enumerable.Repeat builds five identical expected strings, one for each
                    // subtotal row counted above. Each string lists the source field's count and
                    // the calculated column's count, separated by a comma.
                    string[] stringGroupingLevelSubTotalExpectedValue = Enumerable.Repeat("Count(FirstName): 1,Count(CombineTextFields): 1", 5).ToArray();
                    groupingLevelSubTotalViewer.GridView.AssertGroupingRowsSubTotal(stringGroupingLevelSubTotalExpectedValue,
                        "Fail: Grouping Level SubTotal does not have expected value when sub total applied on the string type fields.");
                    // Summary values for two fields are joined by a single space with no space
                    // after the colon, unlike the grouping row text; 5 is the sum of the five
                    // group counts of 1.
                    FrameworkUnitTestAssertion.Assert(groupingLevelSubTotalViewer.GridView.SummaryOfSubTotal("Count(FirstName):5 Count(CombineTextFields):5", 10),
                        "Fail: SubTotal summary does not have expected when sub total applied on the string type fields.");

                    // Boolean grouping yields two groups of 3 and 2 rows, which sum to the five
                    // data rows and the summary count of 5.
                    FrameworkUnitTestAssertion.Assert(booleanGroupingLevelSubTotalViewer.GridView.SubTotalRowCount() == 2,
                        $"Fail: Sub total count does not match when grouping is applied on the calculated column 'Yes No Inline Field'. Expected: '2' and Actual: {booleanGroupingLevelSubTotalViewer.GridView.SubTotalRowCount()}");
                    string[] booleanGroupingLevelSubTotalExpectedValue =
                    {
                        "Count(IsMarried): 3,Count(YesNoInlineField): 3",
                        "Count(IsMarried): 2,Count(YesNoInlineField): 2"
                    };
                    booleanGroupingLevelSubTotalViewer.GridView.AssertGroupingRowsSubTotal(booleanGroupingLevelSubTotalExpectedValue,
                        "Fail: Grouping Level SubTotal does not have expected value when sub total applied on the boolean type fields.");
                    FrameworkUnitTestAssertion.Assert(booleanGroupingLevelSubTotalViewer.GridView.SummaryOfSubTotal("Count(IsMarried):5 Count(YesNoInlineField):5", 10),
                        "Fail: SubTotal summary does not have expected when sub total applied on the boolean type fields.");

                    FrameworkUnitTestAssertion.Assert(integerGroupingLevelSubTotalViewer.GridView.SubTotalRowCount() == 4,
                        $"Fail: Sub total count does not match when grouping is applied on the calculated column 'Add Field By Value' . Expected: '4' and Actual: {integerGroupingLevelSubTotalViewer.GridView.SubTotalRowCount()}");
                    // Four groups cover five rows: three hold one row and one holds two. The
                    // calculated column's count carries the 'Value' suffix in both the group text
                    // and the summary, so it stays in the expected strings.
                    string[] integerGroupingLevelSubTotalExpectedValue =
                        {
                            "Count(Age): 1,Count(AddFieldByValue): 1Value",
                            "Count(Age): 1,Count(AddFieldByValue): 1Value",
                            "Count(Age): 1,Count(AddFieldByValue): 1Value",
                            "Count(Age): 2,Count(AddFieldByValue): 2Value"
                        };
                    integerGroupingLevelSubTotalViewer.GridView.AssertGroupingRowsSubTotal(integerGroupingLevelSubTotalExpectedValue,
                        "Fail: Grouping Level SubTotal does not have expected value when sub total applied on the integer type fields.");
                    FrameworkUnitTestAssertion.Assert(integerGroupingLevelSubTotalViewer.GridView.SummaryOfSubTotal("Count(Age):5 Count(AddFieldByValue):5Value", 10),
                        "Fail: SubTotal summary does not have expected when sub total applied on the integer type fields.");

                    FrameworkUnitTestAssertion.Assert(decimalGroupingLevelSubTotalViewer.GridView.SubTotalRowCount() == 5,
                        $"Fail: Sub total count does not match when grouping is applied on the calculated column 'MultiplyFieldByValue' . Expected: '5' and Actual: {decimalGroupingLevelSubTotalViewer.GridView.SubTotalRowCount()}");
                    // Decimal grouping, like string grouping, gives five single-row groups.
                    string[] decimalGroupingLevelSubTotalExpectedValue = Enumerable.Repeat("Count(Height): 1,Count(MultiplyFieldByValue): 1", 5).ToArray();
                    decimalGroupingLevelSubTotalViewer.GridView.AssertGroupingRowsSubTotal(decimalGroupingLevelSubTotalExpectedValue,
                        "Fail: Grouping Level SubTotal does not have expected value when sub total applied on the decimal type fields.");
                    FrameworkUnitTestAssertion.Assert(decimalGroupingLevelSubTotalViewer.GridView.SummaryOfSubTotal("Count(Height):5 Count(MultiplyFieldByValue):5", 10),
                        "Fail: SubTotal summary does not have expected when sub total applied on the decimal type fields.");

                    FrameworkUnitTestAssertion.Assert(dateTimeGroupingLevelSubTotalViewer.GridView.SubTotalRowCount() == 4,
                        $"Fail: Sub total count does not match when grouping is applied on the calculated column 'GetYear' . Expected: '4' and Actual: {dateTimeGroupingLevelSubTotalViewer.GridView.SubTotalRowCount()}");
                    // The two-row group is listed second here, and the counts 1+2+1+1 give the
                    // summary's 5.
                    string[] dateTimeGroupingLevelSubTotalExpectedValue =
                    {
                        "Count(DateOfBirth): 1,Count(GetYear): 1",
                        "Count(DateOfBirth): 2,Count(GetYear): 2",
                        "Count(DateOfBirth): 1,Count(GetYear): 1",
                        "Count(DateOfBirth): 1,Count(GetYear): 1"
                    };
                    dateTimeGroupingLevelSubTotalViewer.GridView.AssertGroupingRowsSubTotal(dateTimeGroupingLevelSubTotalExpectedValue,
                        "Fail: Grouping Level SubTotal does not have expected value when sub total applied on the date time type fields.");
                    FrameworkUnitTestAssertion.Assert(dateTimeGroupingLevelSubTotalViewer.GridView.SummaryOfSubTotal("Count(DateOfBirth):5 Count(GetYear):5", 10),
                        "Fail: SubTotal summary does not have expected when sub total applied on the date time type fields.");

                    // The time span viewer has three groups of 3, 1 and 2 rows, which matches its
                    // six data rows and a summary count of 6 rather than 5.
                    FrameworkUnitTestAssertion.Assert(timeSpanGroupingLevelSubTotalViewer.GridView.SubTotalRowCount() == 3,
                        $"Fail: Sub total count does not match when grouping is applied on the calculated column 'TimespanTotalMinutesField' . Expected: '3' and Actual: {timeSpanGroupingLevelSubTotalViewer.GridView.SubTotalRowCount()}");
                    string[] timespanGroupingLevelSubTotalExpectedValue =
                    {
                        "Count(TimeOfBirth): 3,Count(TimespanTotalMinutesField): 3",
                        "Count(TimeOfBirth): 1,Count(TimespanTotalMinutesField): 1",
                        "Count(TimeOfBirth): 2,Count(TimespanTotalMinutesField): 2",
                    };
                    timeSpanGroupingLevelSubTotalViewer.GridView.AssertGroupingRowsSubTotal(timespanGroupingLevelSubTotalExpectedValue,
                        "Fail: Grouping Level SubTotal does not have expected value when sub total applied on the time span type fields.");
                    FrameworkUnitTestAssertion.Assert(timeSpanGroupingLevelSubTotalViewer.GridView.SummaryOfSubTotal("Count(TimeOfBirth):6 Count(TimespanTotalMinutesField):6", 10),
                        "Fail: SubTotal summary does not have expected when sub total applied on the time span type fields.");

                    const string subTotalSummaryOnFieldsWhichCanBeNull = "13e860d8-465f-4390-be37-49e8c34fea59";
                    // homePage is replaced with a second report from the same folder; the viewers
                    // found above are not used after this point.
                    homePage = new HomePage(driver, subTotalSummaryOnDifferentTypesFolderId, "SubTotalSummaryOnFieldsWhichCanBeNull");
                    homePage.WaitForPortalSpinner();
                    // The constant declared above is the component ID of the one viewer part
                    // checked on this page.
                    var dataTypeThatCanBeNullSubTotalPart = homePage.GetComponentByID<ReportViewerPart>(subTotalSummaryOnFieldsWhichCanBeNull);
                    var dataTypeThatCanBeNullSubTotalViewer = dataTypeThatCanBeNullSubTotalPart.ReportViewer;
                    dataTypeThatCanBeNullSubTotalViewer.ReportViewMode = ReportViewMode.Grid;
                    dataTypeThatCanBeNullSubTotalPart.WaitUntilSpinnerGone();

                    // Only the row count and the final summary are checked on this report; no
                    // grouping rows are asserted.
                    FrameworkUnitTestAssertion.Assert(dataTypeThatCanBeNullSubTotalViewer.GridView.MatchDataRowsCountWithWait(5, TimeSpan.FromSeconds(10)),
                        $"Fail: Data row count does not match. Expected: '5' and Actual '{dataTypeThatCanBeNullSubTotalViewer.GridView.GetDataRowsCount()}'");
                    // This summary uses Sum rather than Count. The decimal total is written with
                    // two decimal places and the integer total without any, both in one
                    // space-separated string.
                    FrameworkUnitTestAssertion.Assert(dataTypeThatCanBeNullSubTotalViewer.GridView.SummaryOfSubTotal("Sum(cost_with_allow_null):42.50 Sum(quantity_with_allow_null):50", 10),
                        "Fail: SubTotal summary does not have expected when sub total applied on the decimal and integer field which allows null value.");
                }
                finally
                {
                    // Runs whether the checks pass or throw, and deletes through the ORM every
                    // Folder whose entity_folder_id equals the given value. That value differs
                    // from the folder ID used to open the pages.
                    ORM<Folder> orm = new ORM<Folder>();
                    orm.Delete(new FieldWhereCondition("entity_folder_id", QueryMatchType.Equals, "515e464e-a9b1-11eb-9d15-902b34b3f4ae"));
                }
            });
        }
    }
}
