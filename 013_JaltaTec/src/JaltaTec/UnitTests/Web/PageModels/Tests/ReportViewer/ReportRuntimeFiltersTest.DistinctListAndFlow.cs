/*
 * Drives a browser through the runtime filter dialog of report viewer parts and checks the grid
 * after each change. Each test opens a portal page through WebTestRunner and switches the viewer
 * to grid mode. It asserts a baseline for the First Name column, then, inside a try block, opens
 * the grid filter dialog, sets or clears property grid editors found by their data label, applies
 * them, waits, and compares row counts and column values. Filters set in one step stay in the
 * dialog until they are cleared or reset, so each step clears the editor it no longer needs before
 * setting the next one. Each finally block resets the header dialog and fetches the viewer again,
 * so later tests start from an unfiltered grid.
 */
using System;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;
using JaltaTec.UnitTests.Web.PageModels.Report;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.ReportViewer
{
    [TestFixture]
    public partial class ReportRuntimeFiltersTest : BaseUnitTest
    {

        /// <summary>
        /// Checks filters whose editors are combo boxes, one on a plain column and one on a
        /// calculated column, with values picked from the drop-down list rather than typed.
        /// </summary>
        [Test]
        public void DistinctListFilterTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                // The page is opened by folder ID and page name, and the portal spinner must
                // finish within five seconds before any component is looked up.
                var page = new HomePage(driver, RUNTIME_FILTER_FOLDER_ID, "DistinctListPickerPage");
                page.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
                // The viewer part is found by its component ID, and the finally block uses the
                // same ID to fetch it again after the reset.
                var reportViewer = page.GetComponentByID<ReportViewerPart>("35ce8b5d-e5f1-4f63-8439-44532a92304a");
                // Grid mode is set before any assertion because every check below reads rows
                // through GridView.
                reportViewer.ReportViewer.ReportViewMode = ReportViewMode.Grid;

                // Both load checks run first, so a page that failed to load is reported here
                // rather than as mismatched column values.
                FrameworkUnitTestAssertion.Assert(reportViewer.ReportViewer.IsReportViewerPartLoaded(), "Fail: Report viewer not loaded");
                FrameworkUnitTestAssertion.Assert(reportViewer.ReportViewer.GridView.IsViewLoaded(), "Fail: Report data not loaded with gridview");

                // Baseline for the first five rows. The value selected below appears twice in this
                // list, which is why the equals filter is expected to leave exactly 2 rows.
                var firstColumnValue = new[] { "Nadia", "Tobias", "Elio", "Rafael", "Elio" };
                reportViewer.ReportViewer.GridView.AssertColumnValues("First Name", 0, firstColumnValue, "Fail: Values on 'First Name' column does not matching when no runtime filter is applied", 5, false);

                // The try/finally makes the reset run even when an assertion throws partway, so
                // filters applied here do not carry into later tests.
                try
                {
                    // ClickOnGridFilter opens the runtime filter dialog and returns it, and each
                    // editor is then located by its data label, which pairs the column with its
                    // operator.
                    var runTimeFilterDialog = reportViewer.ReportViewer.ReportHeader.ClickOnGridFilter();
                    var firstNameFilterOption = runTimeFilterDialog.PropertyGrid.GetEditorByDataLabel<ComboEditor>("First Name Equals");
                    // The drop-down is opened first and the item is selected afterwards, the same
                    // two-step order used for every combo editor in this file.
                    firstNameFilterOption.ClickOnDropDownButton();
                    firstNameFilterOption.SelectItem("Elio");
                    runTimeFilterDialog.Apply();
                    // Waiting for the spinner before counting keeps the assertion from reading the
                    // grid as it was before Apply.
                    reportViewer.WaitUntilSpinnerGone();
                    // The count is retried for up to three seconds. The failure message reads the
                    // count again only after that wait has returned.
                    FrameworkUnitTestAssertion.Assert(reportViewer.ReportViewer.GridView.MatchDataRowsCountWithWait(2, TimeSpan.FromSeconds(3)), $"Fail:After applying filter on string type column, row data count does not match. Expected row count is 2 but getting {reportViewer.ReportViewer.GridView.GetDataRowsCount()}");
                    reportViewer.ReportViewer.GridView.AssertColumnValues("First Name", 0, new[] { "Elio", "Elio" }, "Fail: First Name column values not matching when runtime filter applied on 'First Name' column is set to 'Elio'", 5, false);

                    // The dialog is reopened for this step, and the first-name value is cleared
                    // before the calculated-column filter is set; otherwise both filters would be
                    // applied together.
                    runTimeFilterDialog = reportViewer.ReportViewer.ReportHeader.ClickOnGridFilter();
                    firstNameFilterOption = runTimeFilterDialog.PropertyGrid.GetEditorByDataLabel<ComboEditor>("First Name Equals");
                    firstNameFilterOption.Clear();
                    // This combo editor belongs to a calculated column, and choosing a full-name
                    // entry from its list is expected to narrow the grid to a single row.
                    var calcualtedPropFilterOption = runTimeFilterDialog.PropertyGrid.GetEditorByDataLabel<ComboEditor>("combine_text_fields Contains");
                    calcualtedPropFilterOption.ClickOnDropDownButton();
                    calcualtedPropFilterOption.SelectItem("Nadia Voss");
                    runTimeFilterDialog.Apply();
                    reportViewer.WaitUntilSpinnerGone();
                    // Only the column values are checked here; no row count is asserted for this
                    // step.
                    reportViewer.ReportViewer.GridView.AssertColumnValues("First Name", 0, new[] { "Nadia" }, "Fail: First Name column value not matching when runtime filter applied on calculated column 'combine_text_fields Contains' is set to 'Nadia Voss'", 5, false);

                }
                finally
                {
                    // Clears whatever filters remain, whether the try block finished or stopped at
                    // a failed assertion.
                    reportViewer.ReportViewer.ReportHeader.CheckReportHeaderDialogAndReset();

                    // Get reset reportViewer page
                    reportViewer = page.GetComponentByID<ReportViewerPart>("35ce8b5d-e5f1-4f63-8439-44532a92304a");
                    // The freshly fetched viewer is put back into grid mode, so the part is left
                    // in the view the tests expect.
                    reportViewer.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                }
            });
        }

        /// <summary>
        /// Exercises free-text and numeric editors on calculated columns of string, int, DateTime,
        /// TimeSpan, boolean and decimal kinds. It also covers the reset link and a combination of
        /// three filters applied at once.
        /// </summary>
        [Test]
        public void RunTimeFilterOnCalculatedColumns()
        {
            WebTestRunner.RunTest(driver =>
            {
                // Unlike the first test, this one also waits for the spinner after switching the
                // view mode, not only after the page loads.
                var page = new HomePage(driver, RUNTIME_FILTER_FOLDER_ID, "RunTimeFilterOnCalculatedColumns");
                page.WaitForPortalSpinner();
                var reportViewer = page.GetComponentByID<ReportViewerPart>("c2c0dd04-c2c0-4cc3-96fc-a10fa802c575");
                reportViewer.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                page.WaitUntilSpinnerGone();

                FrameworkUnitTestAssertion.Assert(reportViewer.ReportViewer.IsReportViewerPartLoaded(), "Fail: Report viewer not loaded");
                FrameworkUnitTestAssertion.Assert(reportViewer.ReportViewer.GridView.IsViewLoaded(), "Fail: Report data not loaded with gridview");

                // Six-row baseline that is reused after each reset; the row-count checks that
                // follow a reset expect all 6 rows to come back.
                var firstColumnValue = new[] { "Martina", "Martina", "Shane", "Smith", "Mike", "Steve" };
                reportViewer.ReportViewer.GridView.AssertColumnValues("First Name", 0, firstColumnValue, "Fail: Values on 'First Name' column does not matching when no RunTimeFiter is applied", 10, false);

                try
                {
                    var runTimeFilterDialog = reportViewer.ReportViewer.ReportHeader.ClickOnGridFilter();
                    // A StringEditor takes free text, so the filter value is typed rather than
                    // picked from a list.
                    var filterOption = runTimeFilterDialog.PropertyGrid.GetEditorByDataLabel<StringEditor>("combine_text_fields Contains");
                    filterOption.Text = "Smith";
                    runTimeFilterDialog.Apply();
                    page.WaitUntilSpinnerGone();
                    reportViewer.ReportViewer.GridView.AssertColumnValues("First Name", 0, new[] { "Smith" }, "Fail: First Name column values are not matching when runtime filter on calculated column 'combine_text_fields Contains' of type string is set to 'Smith'.", 10, false);

                    // Reset on the reopened dialog clears every filter, after which the grid must
                    // show all 6 baseline rows again.
                    reportViewer.ReportViewer.ReportHeader.ClickOnGridFilter().Reset();
                    page.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(reportViewer.ReportViewer.GridView.MatchDataRowsCountWithWait(6, TimeSpan.FromSeconds(10)), $"Fail: After clicking on reset link row data count does not match. Expected row count is 6 but getting {reportViewer.ReportViewer.GridView.GetDataRowsCount()} ");
                    reportViewer.ReportViewer.GridView.AssertColumnValues("First Name", 0, firstColumnValue, "Fail: 'First Name' column values does not match after clicking on reset link", 5, false);

                    runTimeFilterDialog = reportViewer.ReportViewer.ReportHeader.ClickOnGridFilter();
                    filterOption = runTimeFilterDialog.PropertyGrid.GetEditorByDataLabel<StringEditor>("combine_text_fields Contains");
                    // Reopening the dialog after the reset confirms that the editor's stored value
                    // was cleared as well, not only the grid.
                    FrameworkUnitTestAssertion.Assert(filterOption.Text == String.Empty, "Fail: Value from runtime filter option 'combine_text_fields Contains' does not get cleared after clicking on reset link");

                    var filterOption1 = runTimeFilterDialog.PropertyGrid.GetEditorByDataLabel<DigitsEditor>("multiply_field_by_value Greater Than Or Equal To");
                    // Clear runs before the text is set, so the editor holds only the typed
                    // number.
                    filterOption1.Clear();
                    // With a greater-or-equal bound of 68 no row qualifies, so the next check
                    // expects the no-data state instead of a row count.
                    filterOption1.Text = "68";
                    runTimeFilterDialog.Apply();
                    page.WaitUntilSpinnerGone();

                    FrameworkUnitTestAssertion.Assert(reportViewer.ReportViewer.GridView.HasNoDataWithWait(5), "Fail: After filtering by incorrect value on column 'multiply_field_by_value Greater Than Or Equal To' expected is no data to display, but its still displaying data", 10);
                    // Resets again so the next numeric step starts from the full 6 rows.
                    reportViewer.ReportViewer.ReportHeader.ClickOnGridFilter().Reset();
                    page.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(reportViewer.ReportViewer.GridView.MatchDataRowsCountWithWait(6, TimeSpan.FromSeconds(10)), $"Fail: After clicking on reset link row data count does not match. Expected row count is 6 but getting {reportViewer.ReportViewer.GridView.GetDataRowsCount()} ");
                    reportViewer.ReportViewer.GridView.AssertColumnValues("First Name", 0, firstColumnValue, "Fail: 'First Name' column values does not match after clicking on reset link", 10, false);


                    runTimeFilterDialog = reportViewer.ReportViewer.ReportHeader.ClickOnGridFilter();
                    filterOption1 = runTimeFilterDialog.PropertyGrid.GetEditorByDataLabel<DigitsEditor>("multiply_field_by_value Greater Than Or Equal To");
                    // Lowering the bound from 68 to 64 moves the result from zero rows to 3 of the
                    // 6.
                    filterOption1.Text = "64";
                    runTimeFilterDialog.Apply();
                    page.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(reportViewer.ReportViewer.GridView.MatchDataRowsCountWithWait(3, TimeSpan.FromSeconds(10)), $"Fail: After applying runtime filter on 'multiply_field_by_value Greater Than Or Equal To' row data count does not match. Expected row count is 3 but getting {reportViewer.ReportViewer.GridView.GetDataRowsCount()} ");
                    reportViewer.ReportViewer.GridView.AssertColumnValues("First Name", 0, new[] { "Shane", "Smith", "Steve" }, "Fail: First Name column values are not matching when runtime filter on calculated column 'multiply_field_by_value Greater Than or Equal To' of type int is set to '64'.", 10, false);

                    runTimeFilterDialog = reportViewer.ReportViewer.ReportHeader.ClickOnGridFilter();
                    filterOption1 = runTimeFilterDialog.PropertyGrid.GetEditorByDataLabel<DigitsEditor>("multiply_field_by_value Greater Than Or Equal To");
                    // The numeric filter is cleared before the date filter is added, so the date
                    // filter alone decides the result.
                    filterOption1.Clear();
                    var filterOption2 = runTimeFilterDialog.PropertyGrid.GetEditorByDataLabel<StringEditor>("get_date Contains");
                    // The DateTime calculated column is filtered through a text Contains on a
                    // year, which is expected to leave one row.
                    filterOption2.Text = "2018";
                    runTimeFilterDialog.Apply();
                    page.WaitUntilSpinnerGone();
                    reportViewer.ReportViewer.GridView.AssertColumnValues("First Name", 0, new[] { "Martina" }, "Fail: First Name column values are not matchig when runtime filter on calculated column 'get_date Contains' of type DateTime is set as '2018'.", 10, false);


                    runTimeFilterDialog = reportViewer.ReportViewer.ReportHeader.ClickOnGridFilter();
                    filterOption2 = runTimeFilterDialog.PropertyGrid.GetEditorByDataLabel<StringEditor>("get_date Contains");
                    // The dialog is still open, so the assertion that follows reads the editor
                    // right after Clear, before anything is applied.
                    filterOption2.Clear();
                    FrameworkUnitTestAssertion.Assert(filterOption2.Text == String.Empty, "Fail: Value from runtime filter option 'get_date Contains' is not cleared");
                    var filterOption3 = runTimeFilterDialog.PropertyGrid.GetEditorByDataLabel<ComboEditor>("timespan_custom_format_field Does Not Contain");
                    // Here the drop-down call is chained straight into SelectItem. Does Not
                    // Contain on this time value leaves 3 of the 6 rows.
                    filterOption3.ClickOnDropDownButton().SelectItem("5:00:00");
                    runTimeFilterDialog.Apply();
                    page.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(reportViewer.ReportViewer.GridView.MatchDataRowsCountWithWait(3, TimeSpan.FromSeconds(10)), $"Fail: After applying runtime filter on 'timespan_custom_format_field Does Not Contain' row data count does not match. Expected row count is 3 but getting {reportViewer.ReportViewer.GridView.GetDataRowsCount()}");
                    reportViewer.ReportViewer.GridView.AssertColumnValues("First Name", 0, new[] { "Martina", "Martina", "Mike" }, "Fail: First Name column values are not matching when runtime filter on calculated column 'timespan_custom_format_field Does Not Contain' of type TimeSpan is set to '5:00:00'", 10, false);

                    runTimeFilterDialog = reportViewer.ReportViewer.ReportHeader.ClickOnGridFilter();
                    filterOption3 = runTimeFilterDialog.PropertyGrid.GetEditorByDataLabel<ComboEditor>("timespan_custom_format_field Does Not Contain");
                    // The time filter is cleared and checked empty before the boolean filter is
                    // set, so only one filter is active at a time.
                    filterOption3.Clear();
                    FrameworkUnitTestAssertion.Assert(filterOption3.Text == String.Empty, "Fail: Value from runtime filter option 'timespan_custom_format_field Does Not Contain'");
                    var filterOption4 = runTimeFilterDialog.PropertyGrid.GetEditorByDataLabel<StringEditor>("yes_no_inline_field Equals");
                    // The boolean calculated column is filtered by typing its displayed text into
                    // a string editor; 3 rows are expected to remain.
                    filterOption4.Text = "No";
                    runTimeFilterDialog.Apply();
                    page.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(reportViewer.ReportViewer.GridView.MatchDataRowsCountWithWait(3, TimeSpan.FromSeconds(10)), $"Fail: After applying runtime filter on 'yes_no_inline_field' row data count does not match. Expected row count is 3 but getting {reportViewer.ReportViewer.GridView.GetDataRowsCount()} ");
                    reportViewer.ReportViewer.GridView.AssertColumnValues("First Name", 0, new[] { "Martina", "Mike", "Steve" }, "Fail: First Name column values are not matching when runtime filter on calculated column 'yes_no_inline_field Equals' of type boolean is set to 'No'.", 10, false);

                    runTimeFilterDialog = reportViewer.ReportViewer.ReportHeader.ClickOnGridFilter();
                    filterOption4 = runTimeFilterDialog.PropertyGrid.GetEditorByDataLabel<StringEditor>("yes_no_inline_field Equals");
                    filterOption4.Clear();
                    // The decimal editor is cleared and given a typed bound. Less-or-equal on 3.95
                    // leaves a single row, so only the column value is checked.
                    var filterOption5 = runTimeFilterDialog.PropertyGrid.GetEditorByDataLabel<DigitsEditor>("subtract_field_by_value Less Than Or Equal To");
                    filterOption5.Clear();
                    filterOption5.Text = "3.95";
                    runTimeFilterDialog.Apply();
                    page.WaitUntilSpinnerGone();
                    reportViewer.ReportViewer.GridView.AssertColumnValues("First Name", 0, new[] { "Shane" }, "Fail : First Name column values are not matching when runtime filter on calculated column 'subtract_field_by_value Less Than Or Equal To' of type decimal is set to '3.95'", 10, false);

                    // Builds a combined filter: the decimal editor is cleared, then three filters
                    // are set before a single Apply, and the grid must satisfy all of them at
                    // once, leaving one row.
                    runTimeFilterDialog = reportViewer.ReportViewer.ReportHeader.ClickOnGridFilter();
                    filterOption5 = runTimeFilterDialog.PropertyGrid.GetEditorByDataLabel<DigitsEditor>("subtract_field_by_value Less Than Or Equal To");
                    filterOption5.Clear();
                    filterOption2 = runTimeFilterDialog.PropertyGrid.GetEditorByDataLabel<StringEditor>("get_date Contains");
                    filterOption2.Text = "1991";
                    // The decimal editor is looked up and cleared again before its new bound of
                    // 4.56 is typed.
                    filterOption5 = runTimeFilterDialog.PropertyGrid.GetEditorByDataLabel<DigitsEditor>("subtract_field_by_value Less Than Or Equal To");
                    filterOption5.Clear();
                    filterOption5.Text = "4.56";
                    // The text filter from the first step is set again; the earlier resets cleared
                    // it, so it counts here only because of this assignment.
                    filterOption = runTimeFilterDialog.PropertyGrid.GetEditorByDataLabel<StringEditor>("combine_text_fields Contains");
                    filterOption.Text = "Smith";
                    runTimeFilterDialog.Apply();
                    page.WaitUntilSpinnerGone();
                    reportViewer.ReportViewer.GridView.AssertColumnValues("First Name", 0, new[] { "Smith" }, "Fail: First Name column values are not matching when multiple runtime filter on 'get_date Contains', 'subtract_field_by_value Less Than Or Equal To', and 'combine_text_fields Contains' is set to '1991', '4.56' and 'Smith'", 10, false);

                }
                finally
                {
                    // Reset filter option
                    reportViewer.ReportViewer.ReportHeader.CheckReportHeaderDialogAndReset();
                    // This finally block also waits for the spinner after the reset, before the
                    // viewer is fetched again.
                    page.WaitUntilSpinnerGone();

                    // Get reset reportViewer page
                    reportViewer = page.GetComponentByID<ReportViewerPart>("c2c0dd04-c2c0-4cc3-96fc-a10fa802c575");
                    reportViewer.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                }
            });
        }


        /// <summary>
        /// Starts a report from a row action on a list page and checks that runtime filters work
        /// inside the run-report dialog that opens.
        /// </summary>
        [Test]
        public void RunTimeFilterFromFlow()
        {
            WebTestRunner.RunTest(driver =>
            {
                var page = new HomePage(driver, RUNTIME_FILTER_FOLDER_ID, LIST_PAGE);
                page.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
                // This viewer lists reports; it is not the report under test.
                var reportViewer = page.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e"); // ID of Reports
                reportViewer.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                page.WaitUntilSpinnerGone();

                var reportDB = "RunTimeFilterUsingFlow";
                // ExecuteActionForRow finds the row named by reportDB and triggers its Run Report
                // action. The same name is later passed to RunReportDialog to locate the dialog.
                reportViewer.ReportViewer.GridView.ExecuteActionForRow(reportDB, "Run Report");
                page.WaitForPortalSpinner();

                // The dialog's own viewer part is separate from the list viewer above, and every
                // check after this goes through runReportDialog.
                var runReportDialog = new RunReportDialog(page, reportDB);
                runReportDialog.ReportViewerPart.WaitUntilSpinnerGone();
                runReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
                FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.IsReportViewerPartLoaded(), "Report does not loaded");
                FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.GridView.IsViewLoaded(), "Report not loaded with grid view");

                // Same six-row baseline as the previous test; selecting the repeated first name
                // below is expected to leave 2 rows.
                var firstColumnValue = new[] { "Martina", "Martina", "Shane", "Smith", "Mike", "Steve" };
                runReportDialog.ReportViewerPart.GridView.AssertColumnValues("First Name", 0, firstColumnValue, "Fail: Values on 'First Name' column does not matching when no runtime filter is applied", 10, false);

                try
                {
                    var runtimeFilterDialog = runReportDialog.ReportViewerPart.ReportHeader.ClickOnGridFilter();
                    var filterOption = runtimeFilterDialog.PropertyGrid.GetEditorByDataLabel<ComboEditor>("First Name Equals");
                    filterOption.ClickOnDropDownButton();
                    filterOption.SelectItem("Martina");
                    // No spinner wait follows Apply in this test; the row-count check depends on
                    // its ten-second retry instead.
                    runtimeFilterDialog.Apply();
                    FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.GridView.MatchDataRowsCountWithWait(2, TimeSpan.FromSeconds(10)), $"Fail: Row data count does not match after applying filter on First Name column. Expected row count is 2 but getting {runReportDialog.ReportViewerPart.GridView.GetDataRowsCount()}");
                    runReportDialog.ReportViewerPart.GridView.AssertColumnValues("First Name", 0, new[] { "Martina", "Martina" }, "Fail: First Name column values does not match when runtime filter applied on the column where value is set to 'Martina'", 10, false);

                    runtimeFilterDialog = runReportDialog.ReportViewerPart.ReportHeader.ClickOnGridFilter();
                    filterOption = runtimeFilterDialog.PropertyGrid.GetEditorByDataLabel<ComboEditor>("First Name Equals");
                    // The first-name value is cleared first, so it does not combine with the
                    // calculated-column filter set next.
                    filterOption.Clear();
                    var filterOption1 = runtimeFilterDialog.PropertyGrid.GetEditorByDataLabel<ComboEditor>("combine_text_fields Contains");
                    filterOption1.ClickOnDropDownButton();
                    // Choosing this entry from the calculated column's list with Contains is
                    // expected to leave exactly 1 row.
                    filterOption1.SelectItem("Shane");
                    runtimeFilterDialog.Apply();
                    FrameworkUnitTestAssertion.Assert(runReportDialog.ReportViewerPart.GridView.MatchDataRowsCountWithWait(1, TimeSpan.FromSeconds(10)), $"Fail: Row data count does not match after applying filter on 'combine_text_fields Contains' caluculated column. Expected row count is 1 but getting {runReportDialog.ReportViewerPart.GridView.GetDataRowsCount()}");
                    runReportDialog.ReportViewerPart.GridView.AssertColumnValues("First Name", 0, new[] { "Shane" }, "Fail: First Name column values does not matching when runtime filter applied on calculated column where value is set to 'Shane'", 10, false);
                }
                finally
                {
                    // Reset filter option
                    runReportDialog.ReportViewerPart.ReportHeader.CheckReportHeaderDialogAndReset();

                    // Get reset reportViewer page
                    runReportDialog = new RunReportDialog(page, reportDB);
                    // A new RunReportDialog is built after the reset instead of reusing the old
                    // object, and its viewer is put back into grid mode.
                    runReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
                }
            });
        }
    }
}
