/*
 * UI tests that open report pages in a grid-view folder and check computed inline columns in the
 * report viewer. The columns are a yes/no field, a truncated text field, a camel-case splitting
 * field and four arithmetic-by-value fields. Each test runs inside WebTestRunner.RunTest, builds a
 * HomePage for a named page, waits for the portal spinner, finds the ReportViewerPart by component
 * id and switches it to grid mode. The tests then drive grouping, sorting and column filtering
 * through the GridView helpers, asserting with FrameworkUnitTestAssertion against literal arrays
 * or values read back from the grid and re-sorted with LINQ. All state-changing steps sit in a try
 * block whose finally resets the report header dialog and restores grid mode on a freshly
 * looked-up part.
 */
using JaltaTec.UnitTests.Web.PageModels.Report;
using JaltaTec.UnitTests.Web.PageModels.Report.Views;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Report.Views
{
    partial class ReportGridViewTest : BaseUnitTest
    {
        /// <summary>
        /// Checks the yes/no inline column: its loaded values, grouping into "No" and "Yes" rows,
        /// sorting ascending, descending and ascending again on the grouped column, and a column
        /// filter on "No" that should leave three rows.
        /// </summary>
        [Test]
        public void YesOrNoInlineFieldTest()
        {

            // The page name is used to open the page and in the load-failure message; componentId
            // selects the report viewer part on that page.
            string pageName = "YesOrNoInlineFieldPage";
            string componentId = "f4986546-0e7a-44d1-8589-8d326ed78ad2";

            // RunTest supplies the browser driver; every step, including the finally reset, runs
            // inside this lambda.
            WebTestRunner.RunTest(driver =>
            {
                // Arrange
                HomePage _facet = new HomePage(driver, GRID_VIEW_FOLDER_ID, pageName);
                // The spinner wait comes before the component lookup, so the part is searched for
                // only after that wait.
                _facet.WaitForPortalSpinner(TimeSpan.FromSeconds(2));
                // The same id is looked up again in the finally block, so both places must change
                // together.
                ReportViewerPart reportViewerPart = _facet.GetComponentByID<ReportViewerPart>(componentId);
                reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                // Both load assertions sit outside the try, so a page that never loads fails the
                // test before any grid state is changed and without running the finally reset.
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.IsReportViewerPartLoaded(), $"'{pageName}' Page not loaded");
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsViewLoaded(), $"Report View not loaded with Grid View");


                // Grouping, sorting and filtering all happen inside this try so the finally block
                // can undo them even when a later step fails.
                try
                {
                    //Assert results after report gets loaded in GridView
                    string[] expYesOrNoInlineFieldVals = reportViewerPart.ReportViewer.GridView.GetCellValuesByColumnName("Yes No Inline Field", 1, false);
                    // The expected values were read from this same column just before, so this
                    // check compares the column with its own loaded content rather than with
                    // literal data; every such call in this file passes false, true as its last
                    // two arguments.
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.ColumnHasExpectedValuesWithWait("Yes No Inline Field", 1, expYesOrNoInlineFieldVals, false,true), $"Fail : YesOrNoinlineField Value does not match with expected value");

                    //Grouping by YesOrNoinlineField column
                    #region apply grouping
                    string groupPropColumn = "Yes No Inline Field";
                    // The grouping helper takes the caption "Yes Or No Inline Field", while the
                    // grouping and sort checks use the column name "Yes No Inline Field"; both
                    // strings must match the report definition.
                    string groupingCaption = "Yes Or No Inline Field";
                    reportViewerPart.ReportViewer.GridView.AddGrouping(groupingCaption);

                    //Assert Grouping Results
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.HasGroupingByColumn(groupPropColumn), $"Fail : RVSP : After Grouping, Group icon on '{groupingCaption}' column has to be visible, But it is invisible here");
                    // No sort call comes before this check, so grouping alone must leave the
                    // grouped column in ascending order.
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.CheckSortingOrder(groupPropColumn, SortingOrder.Ascending), $"Fail: 'Yes No Inline Field' Column of report is not sorted in Ascending order, after appying grouping on it");
                    // Level-0 group headers are expected in ascending order, which puts "No"
                    // before "Yes".
                    string[] expectedGroupingRowsAscending = new string[] { "No", "Yes" };

                    // Level 0 is the top grouping level; the check allows five seconds for the
                    // group rows to render.
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.HasGroupingRowsPresentByLevelByWait(0, expectedGroupingRowsAscending, TimeSpan.FromSeconds(5)), $"Fail : RVSP : After grouping on '{groupPropColumn}' column, Grouping rows data not matching with expected values");
                    // Row 0 is the first group header after grouping, and it must already be
                    // expanded.
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.HasRowExpanded(0, true), $"Fail : RVSP : Report loaded in GridView expanded mode, still first row is collapsed");
                    #endregion

                    //Verify the data in YesOrNoInline field
                    string[] expYesOrNoInlineFieldValsDesc = reportViewerPart.ReportViewer.GridView.GetCellValuesByColumnName("Yes No Inline Field", 1, false);
                    // The values are read again after grouping because grouping reorders the rows;
                    // this array holds that on-screen order, and the sorted copies below are all
                    // built from it.
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.ColumnHasExpectedValuesWithWait("Yes No Inline Field", 1, expYesOrNoInlineFieldValsDesc, false, true), $"Fail : YesOrNoinlineField Value does not match with expected value");

                    //Do column sorting in Ascending order after grouping
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.CheckSortingOrder(groupPropColumn, SortingOrder.Ascending), $"Fail : RVSP : sorting order expected to be ascending on '{groupPropColumn}' column after click on sorting icon, but it is not.");

                    // OrderBy sorts the captured strings, for example {"Yes","No","Yes"} becomes
                    // {"No","Yes","Yes"}, which agrees with the "No" then "Yes" group order
                    // checked above.
                    string[] expYesOrNoColValAsc = expYesOrNoInlineFieldValsDesc.OrderBy(x => x).ToArray();
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.ColumnHasExpectedValuesWithWait(groupPropColumn, 1, expYesOrNoColValAsc, false, true), $"Fail : RVSP : '{groupPropColumn}' column data values not matching with expected values after applying ascending sort on it.");

                    //Apply Descending order sorting
                    reportViewerPart.ReportViewer.GridView.DoSortingByColumn(groupPropColumn, SortingOrder.Descending, true);
                    // This overload of CheckSortingOrder also takes 1, the same value passed when
                    // the column values were read.
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.CheckSortingOrder(groupPropColumn, 1, SortingOrder.Descending), $"Fail : RVSP : sorting order expected to be descending on '{groupPropColumn}' column after click on sorting icon, but it is not.");
                    // OrderByDescending reverses that order, for example {"No","Yes","Yes"}
                    // becomes {"Yes","Yes","No"}.
                    string[] expYesOrNoColValDesc = expYesOrNoInlineFieldValsDesc.OrderByDescending(x => x).ToArray();
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.ColumnHasExpectedValuesWithWait(groupPropColumn, 1, expYesOrNoColValDesc, false, true), $"Fail : RVSP : '{groupPropColumn}' column data values not matching with expected values after applying descending sort on it");

                    //Apply Ascending order sorting to go back to one more acceptance criteria check
                    reportViewerPart.ReportViewer.GridView.DoSortingByColumn(groupPropColumn, SortingOrder.Ascending, true);
                    // Sorting back to ascending restores the order that the filter step below
                    // starts from.
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.CheckSortingOrder(groupPropColumn, 1, SortingOrder.Ascending), $"Fail : RVSP : sorting order expected to be ascending on '{groupPropColumn}' column after click on sorting icon, but it is not.");
                    // Rebuilt from the same captured values, so it equals the array used for the
                    // first ascending check.
                    expYesOrNoColValAsc = expYesOrNoInlineFieldValsDesc.OrderBy(x => x).ToArray();
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.ColumnHasExpectedValuesWithWait(groupPropColumn, 1, expYesOrNoColValAsc, false, true), $"Fail : RVSP : '{groupPropColumn}' column data values not matching with expected values after applying ascending sort on it.");

                    //Verify nothing was filtering for this report expect Runtime filter not needed
                    FrameworkUnitTestAssertion.Assert(!reportViewerPart.ReportViewer.GridView.CheckAnyFilterPresent(), $"Fail: RVSP : It is expected that no filtering is present on report viewer but it has some filtering.");

                    //Do Column range filtering
                    reportViewerPart.ReportViewer.GridView.DoColumnFiltering(groupingCaption, "No");

                    //Assert results after filtering applied
                    string[] expTicketNumberValue = new string[] { "No", "No", "No" };
                    // Filtering on "No" must leave exactly three rows, each "No"; the count of
                    // three comes from the report's data.
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.ColumnHasExpectedValuesWithWait(groupPropColumn, 1, expTicketNumberValue, false, true), $"Fail : RVSP : After filter is applied to '{groupPropColumn}' column, It's values are not matching with expected values");
                }
                finally
                {
                    // Runs whether or not the try block failed: it resets the header dialog, then
                    // looks the part up again and restores grid mode on that new handle.
                    reportViewerPart.ReportViewer.ReportHeader.CheckReportHeaderDialogAndReset();
                    // reset reportviewer to default setup web page as Grid View mode set during runtime to Table.
                    reportViewerPart = _facet.GetComponentByID<ReportViewerPart>(componentId);
                    reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                }

            });
        }

        /// <summary>
        /// Checks the truncated text column: four literal values on load, then a column filter on
        /// "a" that should keep only the values containing that letter.
        /// </summary>
        [Test]
        public void TruncateTextInlineFieldTest()
        {
            // Arrange
            string pageName = "CombineTextFieldsPage";
            string componentId = "4fc76529-8e48-474f-9b94-5b4bd4c2a178";

            WebTestRunner.RunTest(driver =>
            {
                HomePage _facet = new HomePage(driver, GRID_VIEW_FOLDER_ID, pageName);
                // Same setup order as the yes/no test: spinner wait, part lookup, grid mode, then
                // the two load assertions outside the try.
                _facet.WaitForPortalSpinner(TimeSpan.FromSeconds(2));
                ReportViewerPart reportViewerPart = _facet.GetComponentByID<ReportViewerPart>(componentId);
                reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.IsReportViewerPartLoaded(), $"'{pageName}' Page not loaded");
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsViewLoaded(), $"Report View not loaded with Grid View");

                try
                {
                    //Assert results after report gets loaded in GridView
                    string[] expTruncateTextInlineFieldTxt = new string[] { "Duca", "Hond", "Yama", "Kawa" };
                    // The values are literal and in load order (Duca, Hond, Yama, Kawa); the
                    // column is addressed by its spaced caption.
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.ColumnHasExpectedValuesWithWait("truncate text inline field", 1, expTruncateTextInlineFieldTxt, false, true), $"Fail : RVSP truncateTextInlineField data does not match with expected data");

                    // The filter and the check after it address the same column by its underscore
                    // name instead of the spaced caption used above.
                    string secondColumn = "truncate_text_inline_field";

                    //Verify nothing was filtering for this report expect Run time filter not needed
                    FrameworkUnitTestAssertion.Assert(!reportViewerPart.ReportViewer.GridView.CheckAnyFilterPresent(), $"Fail: RVSP : It is expected that no filtering is present on report viewer but it has some filtering.");

                    //Do Column range filtering
                    reportViewerPart.ReportViewer.GridView.DoColumnFiltering(secondColumn, "a");

                    //Assert results after filtering applied
                    string[] expFilteredValue = new string[] { "Duca", "Yama", "Kawa" };
                    // Of the four loaded values only "Hond" lacks the letter "a", so the filter on
                    // "a" expects Duca, Yama and Kawa in their original order.
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.ColumnHasExpectedValuesWithWait(secondColumn, 1, expFilteredValue, false, true), $"Fail : RVSP : After filter is applied to '{secondColumn}' column, It's values are not matching with expected values");
                }
                finally
                {
                    // Same reset as the other tests: header dialog first, then a fresh lookup by
                    // componentId and grid mode.
                    reportViewerPart.ReportViewer.ReportHeader.CheckReportHeaderDialogAndReset();
                    // reset reportviewer to default setup web page as Grid View mode set during runtime to Table.
                    reportViewerPart = _facet.GetComponentByID<ReportViewerPart>(componentId);
                    reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                }

            });
        }
        
        /// <summary>
        /// Checks the camel-case splitting column over five report names. It covers column headers,
        /// values derived from the names, sorting both ways, grouping and a column filter. It then
        /// applies two runtime filters through the grid filter layer, the last of which must leave
        /// no data.
        /// </summary>
        [Test]
        public void SplitCamelCaseInlineFieldTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                // Arrange
                HomePage _facet = new HomePage(driver, GRID_VIEW_FOLDER_ID, "SplitCamelCaseReportPage");
                // Unlike the other tests, no load assertions follow the grid-mode switch here; the
                // column-name assertion inside the try is the first check.
                _facet.WaitForPortalSpinner(TimeSpan.FromSeconds(2));
                // The page name and component id are inline literals; the id is repeated in the
                // finally block and must stay identical.
                ReportViewerPart reportViewerPart = _facet.GetComponentByID<ReportViewerPart>("d008a441-bcf1-44da-9260-5fc758758bda");
                reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;

                try
                {
                    // Three columns are expected: the report id, the report name and the split
                    // column.
                    var expColumnNames = new string[] { "Report Id", "Report Name", "split_camel_case_inline_field"};
                    reportViewerPart.ReportViewer.GridView.AssertExpectedColumnNames(expColumnNames, "Fail: Not getting expected column names on report displayed on reportViewerPart", 5);

                    // The five report names are listed in ascending order; they drive every
                    // expected value of the split column and the row count of 5 checked later.
                    List<string> _expRName = new List<string> { "ColorFlowTestReport", "CombineTextFieldsReport", "MatchRegexReport", "SubTotalSummaryTestReport", "YesOrNoInlineFieldReport"};
                    reportViewerPart.ReportViewer.GridView.AssertColumnValues("Report Name", 1, _expRName.ToArray(), "Fail: Not getting expected values inside Report Name column on report displayed on reportViewerPart.", 5);

                    List<string> _expSplitCamelCaseInlineField = new List<string>();
                    // Expected split values are derived from the names with
                    // StringUtils.SplitCamelCaseString(..., false), one per name and in the same
                    // order, which agrees with the literal "Color Flow Test Report" expected after
                    // filtering.
                    _expSplitCamelCaseInlineField.AddRange(_expRName.Select(d => StringUtils.SplitCamelCaseString(d, false)));

                    reportViewerPart.ReportViewer.GridView.AssertColumnValues("split_camel_case_inline_field", 2, _expSplitCamelCaseInlineField.ToArray(), "Fail: Not getting expected values inside  split_camel_case_inline_field column on report displayed on reportViewerPart.", 5);

                    #region apply column Sorting on split_camel_case_inline_field column
                    //Do column sorting in Ascending order
                    string secondCol = "split_camel_case_inline_field";
                    // The sort indicator and the column values are checked after each sort, both
                    // against the derived list ordered with LINQ.
                    reportViewerPart.ReportViewer.GridView.DoSortingByColumn(secondCol, SortingOrder.Ascending, false);
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.CheckSortingOrder(secondCol, 2, SortingOrder.Ascending), $"Fail : RVSP : sorting order expected to be ascending on '{secondCol}' column after click on sorting icon, but it is not.");
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.ColumnHasExpectedValuesWithWait(secondCol, 2, _expSplitCamelCaseInlineField.OrderBy(t => t).ToArray(), false, true), $"Fail : RVSP : '{secondCol}' column data values not matching with expected values after applying ascending sort on it.");

                    //Apply Descending order sorting
                    reportViewerPart.ReportViewer.GridView.DoSortingByColumn(secondCol, SortingOrder.Descending, true);
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.CheckSortingOrder(secondCol, 2, SortingOrder.Descending), $"Fail : RVSP : sorting order expected to be Descending on '{secondCol}' column after click on sorting icon, but it is not.");
                    // The descending sort is the last one applied before grouping, and the
                    // grouping check below depends on it.
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.ColumnHasExpectedValuesWithWait(secondCol, 2, _expSplitCamelCaseInlineField.OrderByDescending(t => t).ToArray(), false, true), $"Fail : RVSP : '{secondCol}' column data values not matching with expected values after applying Descending sort on it.");
                    #endregion

                    #region apply grouping on split_camel_case_inline_field column
                    // This is the same column name as secondCol, declared again for the grouping
                    // and filter sections.
                    string secondColumn = "split_camel_case_inline_field";

                    // Grouping is added by the underscore column name here, unlike the yes/no
                    // test, which groups by a separate caption.
                    reportViewerPart.ReportViewer.GridView.AddGrouping(secondColumn);

                    //Assert Grouping Results
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.HasGroupingByColumn(secondColumn), $"Fail : RVSP : After Grouping, Group icon on '{secondColumn}' column has to be visible, But it is invisible here");
                    // Group headers are expected in descending order, so the expectation assumes
                    // grouping keeps the descending sort applied just before.
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.HasGroupingRowsPresentByLevelByWait(0, _expSplitCamelCaseInlineField.OrderByDescending(t => t).ToArray(), TimeSpan.FromSeconds(5)), $"Fail : RVSP : After grouping on '{secondColumn}' column, Grouping rows data not matching with expected values");
                    // The grouping check above expects five level-0 rows, one per name, and this
                    // check looks at row index 4.
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.HasRowExpandedByRowIndex(4, true), $"Fail : RVSP :  After grouping '{secondColumn}' column, Report should load in expanded mode, still first row is collapsed");
                    #endregion

                    //Verify nothing was filtering for this report expect Runtime filter not needed
                    FrameworkUnitTestAssertion.Assert(!reportViewerPart.ReportViewer.GridView.CheckAnyFilterPresent(), $"Fail: RVSP : It is expected that no filtering is present on report viewer but it has some filtering.");

                    #region Apply Startswith filter
                    //Do Column range filtering
                    var fileter = "color";
                    // The filter text is lowercase "color", while the single expected result is
                    // the capitalised split value of "ColorFlowTestReport".
                    string color_filtered_camel_case = "Color Flow Test Report";
                    reportViewerPart.ReportViewer.GridView.DoColumnFiltering(secondColumn, fileter);

                    //Assert results after filtering applied
                    reportViewerPart.ReportViewer.GridView.AssertColumnValues(secondColumn, 2, new string[] { color_filtered_camel_case }, $"Fail : RVSP : After filter is applied to '{secondColumn}' column, It's values are not matching with expected values", 5);

                    //Remove column filtering and grouping
                    reportViewerPart.ReportViewer.GridView.RemoveColumnFiltering(null);
                    // The filter is removed before the grouping; after both, all five names must
                    // be back as data rows.
                    reportViewerPart.ReportViewer.GridView.RemoveGrouping(secondColumn);
                    // The expected 5 equals the number of names in the list above.
                    FrameworkUnitTestAssertion.Assert(5 == reportViewerPart.ReportViewer.GridView.GetDataRowsCount(), $"Fail: Number of rows at default load of grid wirh runtime filter applied, expected row count as : '5', but Getting : '{reportViewerPart.ReportViewer.GridView.GetDataRowsCount()}'");
                    #endregion

                    #region Update filter criteria at runtime
                    //Again apply new filter
                    GridViewFilterLayer gvFilterLayer = reportViewerPart.ReportViewer.ReportHeader.ClickOnGridFilter();
                    // The runtime filter editor is found by its data label; Clear empties any
                    // earlier criteria before the new text is set.
                    StringEditor text_filter = gvFilterLayer.PropertyGrid.GetEditorByDataLabel<StringEditor>("Split Camel Case Inline Field Contains");
                    text_filter.Clear();

                    string filter_text = "Field";
                    // Setting the text only fills the editor; nothing changes in the grid until
                    // Apply is called on the layer.
                    text_filter.Text = filter_text;
                    gvFilterLayer.Apply(); // Apply filter

                    //Assert results after filtering applied
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.MatchDataRowsCountWithWait(2, TimeSpan.FromSeconds(5)), $"Fail: Number of rows after filtering with new runtime filter is not matching, expected row count as : '2', but Getting : '{reportViewerPart.ReportViewer.GridView.GetDataRowsCount()}'");
                    // "Field" occurs in only two of the split values, "Yes Or No Inline Field
                    // Report" and "Combine Text Fields Report", and they are listed here in
                    // descending order.
                    reportViewerPart.ReportViewer.GridView.AssertColumnValues(secondColumn, 2, new string[] { "Yes Or No Inline Field Report", "Combine Text Fields Report" }, $"Fail : {secondColumn} column does not have expected value after filtering with new runtime filter.");
                    #endregion

                    #region apply filter with invalid values

                    //Update the filter value with invalid value and apply
                    gvFilterLayer = reportViewerPart.ReportViewer.ReportHeader.ClickOnGridFilter();
                    // The filter layer and the editor are obtained again from the header for the
                    // second runtime filter, and Clear again removes the previous "Field"
                    // criteria.
                    text_filter = gvFilterLayer.PropertyGrid.GetEditorByDataLabel<StringEditor>("Split Camel Case Inline Field Contains");
                    text_filter.Clear();

                    filter_text = "wave";  // this text is not used in inline field/column
                    text_filter.Text = filter_text;
                    gvFilterLayer.Apply(); // Apply filter

                    // Assert results after incorrect filter applied
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.HasNoDataWithWait(5), "Fail : No Data Message is not displayed when  runtime filtering with invalid value");
                    #endregion
                }
                finally
                {
                    // The id literal here must match the one used in the Arrange step for the
                    // reset to reach the same part.
                    reportViewerPart.ReportViewer.ReportHeader.CheckReportHeaderDialogAndReset();
                    // reset reportviewer to default setup web page as Grid View mode set during runtime to Table.
                    reportViewerPart = _facet.GetComponentByID<ReportViewerPart>("d008a441-bcf1-44da-9260-5fc758758bda");
                    reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                }
            });
       

        }

        /// <summary>
        /// Checks four arithmetic-by-value columns against literal results, then groups, sorts and
        /// filters the add column.
        /// </summary>
        [Test]
        public void ArithmeticOperationsOnFieldByValueTest()
        {
            string pageName = "ArithmeticOperationsOnFieldByValuePage";
            string componentId = "60e17fc9-31ff-49f0-9505-8ec39e07e611";
            WebTestRunner.RunTest(driver =>
            {
                // Arrange
                HomePage _facet = new HomePage(driver, GRID_VIEW_FOLDER_ID, pageName);
                // Same setup order as the first two tests, with the load assertions outside the
                // try.
                _facet.WaitForPortalSpinner(TimeSpan.FromSeconds(2));
                ReportViewerPart reportViewerPart = _facet.GetComponentByID<ReportViewerPart>(componentId);
                reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.IsReportViewerPartLoaded(), $"'{pageName}' Page not loaded");
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsViewLoaded(), $"Report View not loaded with Grid View");


                try
                {
                    //Assert results after report gets loaded in GridView
                    string multiplyFieldByValueCaption = "add_field_by_value";
                    // Values are read from the "add_field_by_value" column before grouping; they
                    // are the source for every sorted expectation below.
                    string[] expMultiplyFieldByValue = reportViewerPart.ReportViewer.GridView.GetCellValuesByColumnName(multiplyFieldByValueCaption, 2, false);
                    // The four arrays are row-aligned: in each row the add value is 90 above the
                    // subtract value (200/110, 125/35, 150/60), and the multiply value is ten
                    // times the divide value (300/30, 150/15, 200/20).
                    string[] expArthimeticAdd = new string[] { "200", "125", "150" };
                    string[] expArithmeticSubtract = new string[] { "110", "35", "60" };
                    string[] expArhimeticMultiply = new string[] { "300", "150", "200" };
                    string[] expArithmeticDivide = new string[] { "30", "15", "20" };
                    // This column is addressed as "Add Field By Value" here and as
                    // "add_field_by_value" elsewhere, with the same 2 in both.
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.ColumnHasExpectedValuesWithWait("Add Field By Value", 2, expArthimeticAdd, false, true), $"Fail: AddFieldByValue column data does not match with expected value");
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.ColumnHasExpectedValuesWithWait("Subtract Field By Value", 3, expArithmeticSubtract, false, true), $"Fail: SubtractFieldByValue column data does not match with expected value");
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.ColumnHasExpectedValuesWithWait("Multiply Field By Value", 4, expArhimeticMultiply, false, true), $"Fail: MultiplyFieldByValue column data does not match with expected value");
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.ColumnHasExpectedValuesWithWait("Divide Field By Value", 5, expArithmeticDivide, false, true), $"Fail: DivideFieldByValue column data does not match with expected value");

                    // Confirms the report starts ungrouped, so the grouping added next is the only
                    // one.
                    FrameworkUnitTestAssertion.Assert(!reportViewerPart.ReportViewer.GridView.CheckAnyGroupingRowPresent(), $"Fail : RVSP : No grouping is applied by default, But still it is showing some grouping on report viewer part.");

                    //Now apply grouping on multiply as it is an acceptance criteria
                    reportViewerPart.ReportViewer.GridView.AddGrouping(multiplyFieldByValueCaption);

                    //Do column sorting in Ascending order
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.CheckSortingOrder(multiplyFieldByValueCaption, 2, SortingOrder.Ascending), $"Fail : RVSP : sorting order expected to be ascending on '{multiplyFieldByValueCaption}' column after click on sorting icon, but it is not.");
                    // OrderBy compares strings, not numbers: the values 200, 125, 150 become 125,
                    // 150, 200, which matches numeric order only because all three have three
                    // digits.
                    string[] expMultFieldByValColValAsc = expMultiplyFieldByValue.OrderBy(x => x).ToArray();
                    reportViewerPart.ReportViewer.GridView.AssertColumnValues(multiplyFieldByValueCaption, 2, expMultFieldByValColValAsc, $"Fail : RVSP : '{multiplyFieldByValueCaption}' column data values not matching with expected values after applying ascending sort on it.");

                    //Apply Descending order sorting
                    reportViewerPart.ReportViewer.GridView.DoSortingByColumn(multiplyFieldByValueCaption, SortingOrder.Descending, true);
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.CheckSortingOrder(multiplyFieldByValueCaption, 2, SortingOrder.Descending), $"Fail : RVSP : sorting order expected to be descending on '{multiplyFieldByValueCaption}' column after click on sorting icon, but it is not.");
                    // Descending order of the same strings gives 200, 150, 125.
                    string[] expMultFieldByValColValDesc = expMultiplyFieldByValue.OrderByDescending(x => x).ToArray();
                    reportViewerPart.ReportViewer.GridView.AssertColumnValues(multiplyFieldByValueCaption, 2, expMultFieldByValColValDesc, $"Fail : RVSP : '{multiplyFieldByValueCaption}' column data values not matching with expected values after applying descending sort on it");

                    //Apply Ascending order sorting to go back to one more acceptance criteria check
                    reportViewerPart.ReportViewer.GridView.DoSortingByColumn(multiplyFieldByValueCaption, SortingOrder.Ascending, true);
                    // Sorting ascending again restores the order the filter step starts from.
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.CheckSortingOrder(multiplyFieldByValueCaption, 2, SortingOrder.Ascending), $"Fail : RVSP : sorting order expected to be ascending on '{multiplyFieldByValueCaption}' column after click on sorting icon, but it is not.");
                    expMultFieldByValColValAsc = expMultiplyFieldByValue.OrderBy(x => x).ToArray();
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.ColumnHasExpectedValuesWithWait(multiplyFieldByValueCaption, 2, expMultFieldByValColValAsc, false, true), $"Fail : RVSP : '{multiplyFieldByValueCaption}' column data values not matching with expected values after applying ascending sort on it.");

                    //Verify nothing was filtering for this report expect Runtime filter not needed
                    FrameworkUnitTestAssertion.Assert(!reportViewerPart.ReportViewer.GridView.CheckAnyFilterPresent(), $"Fail: RVSP : It is expected that no filtering is present on report viewer but it has some filtering.");

                    //Do Column range filtering
                    reportViewerPart.ReportViewer.GridView.DoColumnFiltering(multiplyFieldByValueCaption, "0");

                    //Assert results after filtering applied
                    string[] expFilteredValue = new string[] { "150", "200" };
                    // Of 200, 125 and 150, exactly the two that contain the digit "0" are expected
                    // after filtering on "0", in ascending order.
                    reportViewerPart.ReportViewer.GridView.AssertColumnValues(multiplyFieldByValueCaption, 2, expFilteredValue, $"Fail : RVSP : After filter is applied to '{multiplyFieldByValueCaption}' column, It's values are not matching with expected values");
                }
                finally
                {
                    // Resets the header dialog, then looks the part up again and restores grid
                    // mode, as in the other tests.
                    reportViewerPart.ReportViewer.ReportHeader.CheckReportHeaderDialogAndReset();
                    // reset reportviewer to default setup web page as Grid View mode set during runtime to Table.
                    reportViewerPart = _facet.GetComponentByID<ReportViewerPart>(componentId);
                    reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                }
            });
        }
    }

}
