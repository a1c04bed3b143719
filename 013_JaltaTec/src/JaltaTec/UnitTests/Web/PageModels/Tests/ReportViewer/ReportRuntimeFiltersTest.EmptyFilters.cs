/*
 * Runs browser-driven tests of report runtime filters against portal pages, with each test passing
 * a delegate to WebTestRunner.RunTest that drives a RemoteWebDriver through page models. The first
 * test filters a calculated yes/no column and checks the result in the text, rich-text (Blurb),
 * matrix and layout (Cells) views, drilling into matrix cells along the way. The second checks
 * that integer, decimal, date-time and boolean grid filters show every row while their value is
 * empty and narrow the rows once a value is set. The third seeds empty values through a flow and
 * checks the is-empty and is-not-empty filters. Each test restores shared state in a finally
 * block.
 */
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;
using JaltaTec.UnitTests.Web.PageModels.Report;
using JaltaTec.UnitTests.Web.PageModels.Tests.Report;
using TorveNor.Design.Flow;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium.Remote;
using System;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.ReportViewer
{
    [TestFixture]
    public partial class ReportRuntimeFiltersTest : BaseUnitTest
    {

        /// <summary>
        /// Runs one filter through four view modes in sequence, so each region begins in whatever
        /// view and filter state the region before it left behind.
        /// </summary>
        [Test]
        public void BooleanTypeFilterOnCalculatedColumns()
        {
            // Page name looked up inside RUNTIME_FILTER_FOLDER_ID; the report part ID below must
            // exist on this page.
            string pageName = "FilteringTestOnDifferentViewOnCalculatedColumn";

            // Everything inside the delegate runs against the browser session that RunTest
            // supplies.
            WebTestRunner.RunTest(delegate (RemoteWebDriver driver)
            {
                // Opens the page, and the portal spinner has to clear before any component lookup
                // can find the report part.
                HomePage homePage = new HomePage(driver, RUNTIME_FILTER_FOLDER_ID, pageName);
                homePage.WaitForPortalSpinner();
                // Locates the report viewer part by its fixed component ID; every later step goes
                // through this one object.
                ReportViewerPart reportViewerPart = homePage.GetComponentByID<ReportViewerPart>("60d1b478-5a96-444d-bfdb-cca83eb384cc");
                // Switches to text view first, because the reset and row checks below read
                // TextView.
                reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Text;
                reportViewerPart.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.IsReportViewerPartLoaded(), "Fail: Report Viewer is not loaded.");
                // The try covers every filter change, so the finally can reset the report header
                // even when an assertion fails partway through.
                try
                {
                    // Reset runtime filters
                    reportViewerPart.ReportViewer.RuntimeFilter.ClickOnResetLink();
                    // Resetting reloads the report, so the row count is only read after the
                    // spinner is gone.
                    reportViewerPart.ReportViewer.WaitUntilSpinnerGone();
                    // Baseline with no filter applied: all 5 rows of the data set.
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.TextView.IsNumberOfRowsMatched(5), $"Fail: Total number of rows count does not match on click on Reset Button, Expected: '5' and Actual: {reportViewerPart.ReportViewer.TextView.NumberOfRows}.");
                    // Each expected text-view row is the calculated combined name, two numeric
                    // columns with two decimals and the Yes/No calculated value, separated by
                    // spaces.
                    string[] expectedRowValues = new string[] { "Nora Lind 26.00 2.75 No", "Oscar Berg 23.00 3.10 No", "Peter Holm 31.00 2.90 Yes", "Quinn Dahl 31.00 2.55 Yes", "Peter Dahl 28.00 3.00 No" };
                    reportViewerPart.ReportViewer.TextView.AssertExpectedRowValues(expectedRowValues, "Fail: Text view: Data does not match, after clicking on Reset Button");

                    #region Applying Filter On Calculated column
                    // Opens the "Runtime Editable Filters" dialog, which is then looked up by that
                    // title.
                    reportViewerPart.ReportViewer.RuntimeFilter.ClickOnEditLink();
                    var filterPropertyGrid = reportViewerPart.ReportViewer.RuntimeFilter.GetEditFiltersDialog("Runtime Editable Filters");
                    // Looks up the string editor by its data label, the column name followed by
                    // the operator "Equals".
                    var stringeditor = filterPropertyGrid.PropertyGrid.GetEditorByDataLabel<StringEditor>("yes_no_inline_field Equals");
                    // Lowercase "yes" still matches the rows shown as "Yes" (see the expected rows
                    // below), so the comparison on this column does not depend on case.
                    stringeditor.Text = "yes";
                    filterPropertyGrid.SubmitValueOnPropertyGrid();
                    // Submitting must close the property grid before the report reloads.
                    FrameworkUnitTestAssertion.Assert(filterPropertyGrid.PropertyGrid.IsPropertyGridClosed(), "Fail: Property Grid is not closed, after clicking on filter button.");
                    reportViewerPart.WaitUntilSpinnerGone();
                    // Of the 5 baseline rows, only Peter Holm and Quinn Dahl carry "Yes", so 2
                    // rows remain.
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.TextView.IsNumberOfRowsMatched(2), $"Fail: Total number of rows count does not match on 'text view' after applying filter on 'yes_no_inline_field Equals' Expected: '2' and Actual: {reportViewerPart.ReportViewer.TextView.NumberOfRows}.");
                    // Kept in a variable because the rich-text view check below reuses the same
                    // rows.
                    string[] expectedFilteredRowValues = new string[] { "Peter Holm 31.00 2.90 Yes", "Quinn Dahl 31.00 2.55 Yes" };
                    reportViewerPart.ReportViewer.TextView.AssertExpectedRowValues(expectedFilteredRowValues, "Fail: Text view is not matching, after passing text to 'yes_no_inline_field Equals' filter.");
                    #endregion

                    #region Verifying result on RichText View
                    // Changes only the view mode, so the "yes" filter stays applied and the Blurb
                    // view should show the same 2 rows.
                    CommonReportViewTest.SwitchViewMode(ReportViewMode.Blurb, reportViewerPart);
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.BlurbView.IsViewLoaded(), "Fail: GridVew is not switched in RichText mode.");
                    reportViewerPart.ReportViewer.BlurbView.AssertExpectedRowValues(expectedFilteredRowValues, "Fail: RichText view data is not matching, after passing text to filter.", 2);

                    // Reset and reapply filter on Rich Text view mode
                    reportViewerPart.ReportViewer.RuntimeFilter.ClickOnResetLink();
                    // After the reset, the rich-text view must show all 5 rows again before the
                    // filter is set a second time.
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.BlurbView.NumberOfRowsWithWait(5), $"Fail: Total number of rows count does not match Expected: '5' and Actual: {reportViewerPart.ReportViewer.BlurbView.NumberOfRows}.");
                    reportViewerPart.ReportViewer.WaitUntilSpinnerGone();
                    reportViewerPart.ReportViewer.RuntimeFilter.ClickOnEditLink();
                    filterPropertyGrid = reportViewerPart.ReportViewer.RuntimeFilter.GetEditFiltersDialog("Runtime Editable Filters");
                    stringeditor = filterPropertyGrid.PropertyGrid.GetEditorByDataLabel<StringEditor>("yes_no_inline_field Equals");
                    // Filtering on "no" keeps the 3 rows the "yes" filter dropped: Nora Lind,
                    // Oscar Berg and Peter Dahl.
                    stringeditor.Text = "no";
                    filterPropertyGrid.SubmitValueOnPropertyGrid();
                    FrameworkUnitTestAssertion.Assert(filterPropertyGrid.PropertyGrid.IsPropertyGridClosed(), "Fail: Property Grid is not closed, after clicking on filter button.");
                    reportViewerPart.WaitUntilSpinnerGone();
                    // 5 rows minus the 2 "Yes" rows leaves 3.
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.BlurbView.NumberOfRowsWithWait(3), $"Fail: Total number of rows count does not match on 'Rich text view' after applying filter on 'yes_no_inline_field Equals' Expected: '3' and Actual: {reportViewerPart.ReportViewer.BlurbView.NumberOfRows}.");
                    var expectedFilteredRowValuesForNo = new string[] { "Nora Lind 26.00 2.75 No", "Oscar Berg 23.00 3.10 No", "Peter Dahl 28.00 3.00 No" };
                    reportViewerPart.ReportViewer.BlurbView.AssertExpectedRowValues(expectedFilteredRowValuesForNo, "Fail: Text view is not matching, after passing text to filter.");
                    #endregion

                    #region Verifying result on Matrix View
                    // Enters the matrix view while the "no" filter from the rich-text region is
                    // still applied.
                    CommonReportViewTest.SwitchViewMode(ReportViewMode.Matrix, reportViewerPart);
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.MatrixView.IsViewLoaded(), "Fail: RichText mode is not in switched to Matrix view.");
                    // With the "no" filter applied, cell (0,0) must read "1".
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.MatrixView.GetCellValue(0, 0) == "1", "Fail: Matrix view Data on cell(0,0) not matched with Expected value: '1'.");
                    // Column 2 of row 0 leads to Peter Dahl, the third of the three "No" rows, as
                    // the dialog title on the next line shows.
                    reportViewerPart.ReportViewer.MatrixView.ClickOnDataCell(0, 2);
                    // The dialog is matched by its title, which joins the member values with " > "
                    // and ends in " x All Dimension data"; the title has to match the cell that
                    // was clicked.
                    DrillReportDialog drillReport = new DrillReportDialog(homePage, "Peter Dahl > 28.00 > 3.00 > No x All Dimension data");
                    FrameworkUnitTestAssertion.Assert(drillReport.IsDialogDisplayed(), "Fail: Drill dialog has not opened yet.");
                    // The drill dialog holds its own report viewer, and that viewer is switched to
                    // grid so the check can read the named column.
                    drillReport.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
                    // The drilled data must hold exactly one combine_text_fields value, the name
                    // of the clicked member.
                    drillReport.ReportViewerPart.GridView.AssertColumnValues("combine_text_fields", 0, new string[] { "Peter Dahl" }, $"Fail: combine_text_fields column value is not matching with, Expected:'Peter Dahl' and Actual {drillReport.ReportViewerPart.GridView.GetCellValuesByColumnName("combine_text_fields")}", 10);
                    // The dialog has to be closed before the main report's filter links can be
                    // used again.
                    drillReport.Close();
                    FrameworkUnitTestAssertion.Assert(drillReport.IsDialogClosed(), "Fail: Drill dialog has not closed yet.");

                    // Reset and then "yes" again, so the matrix's first cell now points at a "Yes"
                    // row rather than a "No" row.
                    reportViewerPart.ReportViewer.RuntimeFilter.ClickOnResetLink();
                    reportViewerPart.WaitUntilSpinnerGone();
                    reportViewerPart.ReportViewer.RuntimeFilter.ClickOnEditLink();
                    filterPropertyGrid = reportViewerPart.ReportViewer.RuntimeFilter.GetEditFiltersDialog("Runtime Editable Filters");
                    stringeditor = filterPropertyGrid.PropertyGrid.GetEditorByDataLabel<StringEditor>("yes_no_inline_field Equals");
                    stringeditor.Text = "yes";
                    filterPropertyGrid.SubmitValueOnPropertyGrid();
                    FrameworkUnitTestAssertion.Assert(filterPropertyGrid.PropertyGrid.IsPropertyGridClosed(), "Fail: Property Grid is not closed.");
                    reportViewerPart.WaitUntilSpinnerGone();
                    // With "yes" applied, column 0 leads to Peter Holm, the first "Yes" row.
                    reportViewerPart.ReportViewer.MatrixView.ClickOnDataCell(0, 0);
                    drillReport = new DrillReportDialog(homePage, "Peter Holm > 31.00 > 2.90 > Yes x All Dimension data");
                    FrameworkUnitTestAssertion.Assert(drillReport.IsDialogDisplayed(), "Fail: Drill dialog has not opened yet.");
                    drillReport.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
                    drillReport.ReportViewerPart.GridView.AssertColumnValues("combine_text_fields", 0, new string[] { "Peter Holm" }, $"Fail: combine_text_fields column value is not matching with, Expected:'Peter Holm' and Actual {drillReport.ReportViewerPart.GridView.GetCellValuesByColumnName("combine_text_fields")}", 10);
                    drillReport.Close();
                    FrameworkUnitTestAssertion.Assert(drillReport.IsDialogClosed(), "Fail: Drill dialog has not closed yet.");
                    #endregion

                    #region Verifying result on Layout based view (Cells)
                    // Enters the layout view while the "yes" filter from the matrix region is
                    // still applied, so 2 rows are expected.
                    CommonReportViewTest.SwitchViewMode(ReportViewMode.Cells, reportViewerPart);
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.CellView.IsViewLoaded(), "Fail: Report Viewer is not switched to Layout based view.");
                    // Assertion on Rows count
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.CellView.NumberOfRowsWithWait(2), $"Fail: Total number of rows count does not match on 'Layout based view' after applying filter on 'yes_no_inline_field Equals' Expected: '2' and Actual: {reportViewerPart.ReportViewer.CellView.NumberOfRows}.");
                    // Layout view puts each field on its own line, joined by CRLF, and shows age
                    // as "31" where the text view shows "31.00".
                    string[] layoutBaseExpectedRows = new string[] { "Peter Holm\r\n31\r\n2.90\r\nYes", "Quinn Dahl\r\n31\r\n2.55\r\nYes" };
                    reportViewerPart.ReportViewer.CellView.AssertExpectedRowValues(layoutBaseExpectedRows, "Fail: Layout Based view: Data does not match, after applying filter on 'yes_no_inline_field Equals'.");

                    // Reset and reapply filter on Layout based view         
                    reportViewerPart.ReportViewer.RuntimeFilter.ClickOnResetLink();
                    // After the reset, the layout view must list all 5 rows before "no" is
                    // applied.
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.CellView.NumberOfRowsWithWait(5), $"Fail: Total number of rows count does not match Expected: '5' and Actual: {reportViewerPart.ReportViewer.CellView.NumberOfRows}.");
                    reportViewerPart.WaitUntilSpinnerGone();
                    reportViewerPart.ReportViewer.RuntimeFilter.ClickOnEditLink();
                    filterPropertyGrid = reportViewerPart.ReportViewer.RuntimeFilter.GetEditFiltersDialog("Runtime Editable Filters");
                    stringeditor = filterPropertyGrid.PropertyGrid.GetEditorByDataLabel<StringEditor>("yes_no_inline_field Equals");
                    // "no" must leave the same 3 rows as in the rich-text check, here in the CRLF
                    // layout format.
                    stringeditor.Text = "no";
                    filterPropertyGrid.SubmitValueOnPropertyGrid();

                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.CellView.NumberOfRowsWithWait(3), $"Fail: Total number of rows count does not match on 'Layout based view' after applying filter on 'yes_no_inline_field Equals' Expected: '3' and Actual: {reportViewerPart.ReportViewer.CellView.NumberOfRows}.");
                    string[] layoutBaseExpectedRowValuesForNo = new string[] { "Nora Lind\r\n26\r\n2.75\r\nNo", "Oscar Berg\r\n23\r\n3.10\r\nNo", "Peter Dahl\r\n28\r\n3.00\r\nNo" };
                    reportViewerPart.ReportViewer.CellView.AssertExpectedRowValues(layoutBaseExpectedRowValuesForNo, "Fail: Layout Based view: Data does not match, after applying filter on 'yes_no_inline_field Equals'.");
                    #endregion
                }
                finally
                {
                    // Reset runtime filters
                    reportViewerPart.ReportViewer.ReportHeader.CheckReportHeaderDialogAndReset();
                    // The reset reloads the page content, so the test waits before RunTest ends.
                    homePage.WaitUntilSpinnerGone();
                }
            }, null, false);
        }

        /// <summary>
        /// Each filter is taken from an empty value to a set value and then back to empty, and
        /// every step checks the column values of column index 1 (or 0 for Model).
        /// </summary>
        [Test]
        public void ShowAllDataWhenFilterIsEmpty()
        {
            WebTestRunner.RunTest(delegate (RemoteWebDriver driver)
            {
                // Runs the flow with "Check To Add" set to true before the page is opened; the
                // finally block runs the same flow with false, so the two calls bracket every
                // assertion.
                FlowEngine.StartSyncFlow("2191a48a-a94c-11ea-94e6-1c1b0d5450bd", new DataPair("Check To Add", true));
                // The same folder and page that IsEmptyIsNotEmptyFilter opens first.
                HomePage homePage = new HomePage(driver, "d34f138c-a94b-11ea-94e6-1c1b0d5450bd", "ShowAllDataTest");
                // Waits up to 10 seconds for the portal spinner.
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(10));

                // Each of the four report parts has one filter on one data type; SetMode's return
                // value is kept and used as the part.
                var intReportPart = homePage.GetComponentByID<ReportViewerPart>("af746bd0-fe2d-4408-b438-81e5b56c16d0").SetMode(ReportViewMode.Grid);
                var decimalReportPart = homePage.GetComponentByID<ReportViewerPart>("78a6e720-ebc6-4c7f-aa71-48eeefa0ab08").SetMode(ReportViewMode.Grid);
                var dateTimeReportPart = homePage.GetComponentByID<ReportViewerPart>("62cdde72-5d31-431d-a4d4-cc9955adcd24").SetMode(ReportViewMode.Grid);
                var boolAsTextReportPart = homePage.GetComponentByID<ReportViewerPart>("d031b1ec-193a-4bbb-a616-e60efa2439c3").SetMode(ReportViewMode.Grid);
                // Waits only on the integer report's viewer before the first assertion.
                intReportPart.ReportViewer.WaitUntilSpinnerGone();
                // Stays true unless every step in the try finishes, and the finally uses it to
                // decide whether the report headers need resetting.
                var isExceptionOccured = true;

                try
                {
                    #region Assert all data when run time filter is empty (without resetting filter)

                    // With the "Greater Than" value empty, all 5 Hardpoints values show: 12, 4,
                    // 13, 8, 10.
                    intReportPart.ReportViewer.GridView.AssertColumnValues("Hardpoints", 1,
                        new string[] { "12", "4", "13", "8", "10" },
                        $"Fail: It is expected to show all data when 'Greater Than' integer filter has empty value");
                    #endregion

                    #region Assert filtered data
                    // Opens the grid filter dialog from the report header; each change uses a
                    // fresh dialog object because Apply ends the use of the previous one.
                    var intGridViewFilter1 = intReportPart.ReportViewer.ReportHeader.ClickOnGridFilter();
                    var intGreaterThanEditor1 = intGridViewFilter1.PropertyGrid.GetEditorByDataLabel<DigitsEditor>("Hardpoints Greater Than");
                    // Clearing first leaves "8" as the only text in the editor.
                    intGreaterThanEditor1.Clear();
                    intGreaterThanEditor1.Text = "8";
                    // Greater Than is strict: from 12, 4, 13, 8, 10 it keeps 12, 13 and 10, and
                    // drops both 4 and 8.
                    intGridViewFilter1.Apply();
                    intReportPart.ReportViewer.GridView.AssertColumnValues("Hardpoints", 1,
                        new string[] { "12", "13", "10" },
                        $"Fail: Expected data is not shown when 'Greater Than' integer filter has value");
                    #endregion

                    #region Reset filter and verify if data is back to original
                    // Clearing the editor and applying stands in for a reset here, and the full
                    // list of 5 must come back.
                    var intGridViewFilter2 = intReportPart.ReportViewer.ReportHeader.ClickOnGridFilter();
                    intGridViewFilter2.PropertyGrid.GetEditorByDataLabel<DigitsEditor>("Hardpoints Greater Than").Clear();
                    intGridViewFilter2.Apply();
                    intReportPart.ReportViewer.GridView.AssertColumnValues("Hardpoints", 1,
                        new string[] { "12", "4", "13", "8", "10" },
                        $"Fail: It is expected to show all data when 'Greater Than' integer filter rest to empty value");
                    #endregion

                    #region Decimal filter
                    // Baseline with the decimal filter empty; values are shown with a currency
                    // format.
                    decimalReportPart.ReportViewer.GridView.AssertColumnValues("Cost", 1,
                        new string[] { "$37.50", "$150.80", "$90.10", "$35.10", "$115.50" },
                        $"Fail: It is expected to show all data when 'Less Than Or Equal To' decimal filter has empty value");

                    var decimalGridViewFilter1 = decimalReportPart.ReportViewer.ReportHeader.ClickOnGridFilter();
                    // Sets the value without clearing first; the editor is expected to hold no
                    // value at this point.
                    decimalGridViewFilter1.PropertyGrid.GetEditorByDataLabel<DigitsEditor>("Cost Less Than Or Equal To").Text = "90.10";
                    decimalGridViewFilter1.Apply();
                    // Less Than Or Equal To 90.10 keeps 37.50, 90.10 and 35.10; 90.10 stays
                    // because the bound is inclusive, while 150.80 and 115.50 drop out.
                    decimalReportPart.ReportViewer.GridView.AssertColumnValues("Cost", 1,
                        new string[] { "$37.50", "$90.10", "$35.10" },
                        $"Fail: Expected data is not shown when 'Less Than Or Equal To' decimal has value");

                    var decimalGridViewFilter2 = decimalReportPart.ReportViewer.ReportHeader.ClickOnGridFilter();
                    // Clearing the decimal editor and applying must bring back all 5 costs.
                    decimalGridViewFilter2.PropertyGrid.GetEditorByDataLabel<DigitsEditor>("Cost Less Than Or Equal To").Clear();
                    decimalGridViewFilter2.Apply();
                    decimalReportPart.ReportViewer.GridView.AssertColumnValues("Cost", 1,
                        new string[] { "$37.50", "$150.80", "$90.10", "$35.10", "$115.50" },
                        $"Fail: It is expected to show all data when 'Less Than Or Equal To' decimal filter reset to empty value");
                    #endregion

                    #region Date-time filter
                    // Baseline: the dates are shown as month and year.
                    dateTimeReportPart.ReportViewer.GridView.AssertColumnValues("Introduced In", 1,
                        new string[] { "September 2002", "December 2005", "August 2003", "December 1989", "July 2015" },
                        $"Fail: It is expected to show all data when 'Greater Than Or Equal To' date-time filter has empty value");

                    var dateTimeGridViewFilter = dateTimeReportPart.ReportViewer.ReportHeader.ClickOnGridFilter();
                    // Picks 1 January 2003 through the calendar control rather than typing, as
                    // DateEditor exposes it.
                    dateTimeGridViewFilter.PropertyGrid.GetEditorByDataLabel<DateEditor>("Introduced In Greater Than Or Equal To").SelectDateFromCalendar(new DateTime(2003, 1, 1), true);
                    dateTimeGridViewFilter.Apply();
                    // At or after 2003-01-01, September 2002 and December 1989 drop out and
                    // December 2005, August 2003 and July 2015 remain.
                    dateTimeReportPart.ReportViewer.GridView.AssertColumnValues("Introduced In", 1,
                        new string[] { "December 2005", "August 2003", "July 2015" },
                        $"Fail: Expected data is not shown when 'Greater Than Or Equal To' date-time has value");

                    // Unlike the integer and decimal cases, the date filter is emptied through the
                    // dialog's ResetRunTimeFilters instead of clearing the editor and applying.
                    dateTimeReportPart.ReportViewer.ReportHeader.ClickOnGridFilter().ResetRunTimeFilters();
                    dateTimeReportPart.ReportViewer.GridView.AssertColumnValues("Introduced In", 1,
                        new string[] { "September 2002", "December 2005", "August 2003", "December 1989", "July 2015" },
                        $"Fail: It is expected to show all data when 'Greater Than Or Equal To' date-time filter reset to empty value");
                    #endregion

                    #region Boolean filter
                    // The boolean report is checked through the Model column at index 0 rather
                    // than the boolean column itself.
                    boolAsTextReportPart.ReportViewer.GridView.AssertColumnValues("Model", 0,
                        new string[] { "Su-30", "F-22 Raptor", "Typhoon", "Harrier II", "F-35 Lightning II" },
                        $"Fail: It is expected to show all data when 'Equals' boolean filter has empty value");

                    var boolGridViewFilter1 = boolAsTextReportPart.ReportViewer.ReportHeader.ClickOnGridFilter();
                    // true keeps the two rows whose Is V-TOL is set: Harrier II and F-35 Lightning
                    // II.
                    boolGridViewFilter1.PropertyGrid.GetEditorByDataLabel<NullableBoolEditor>("Is V-TOL Equals").Value = true;
                    boolGridViewFilter1.Apply();
                    boolAsTextReportPart.ReportViewer.GridView.AssertColumnValues("Model", 0,
                        new string[] { "Harrier II", "F-35 Lightning II" },
                        $"Fail: Expected data is not shown when 'Equals' boolean has value");

                    var boolGridViewFilter2 = boolAsTextReportPart.ReportViewer.ReportHeader.ClickOnGridFilter();
                    // false keeps the other three models, so true and false together cover all 5
                    // rows.
                    boolGridViewFilter2.PropertyGrid.GetEditorByDataLabel<NullableBoolEditor>("Is V-TOL Equals").Value = false;
                    boolGridViewFilter2.Apply();
                    boolAsTextReportPart.ReportViewer.GridView.AssertColumnValues("Model", 0,
                        new string[] { "Su-30", "F-22 Raptor", "Typhoon" },
                        $"Fail: Expected data is not shown when 'Equals' boolean has value");

                    var boolGridViewFilter3 = boolAsTextReportPart.ReportViewer.ReportHeader.ClickOnGridFilter();
                    // Setting null through the nullable editor empties the filter, and all 5
                    // models must show again.
                    boolGridViewFilter3.PropertyGrid.GetEditorByDataLabel<NullableBoolEditor>("Is V-TOL Equals").Value = null;
                    boolGridViewFilter3.Apply();
                    boolAsTextReportPart.ReportViewer.GridView.AssertColumnValues("Model", 0,
                        new string[] { "Su-30", "F-22 Raptor", "Typhoon", "Harrier II", "F-35 Lightning II" },
                        $"Fail: It is expected to show all data when 'Equals' boolean filter reset to empty value");
                    #endregion

                    // Only reached when every assertion above passed, and each section has already
                    // returned its filter to empty by then.
                    isExceptionOccured = false;
                }
                finally
                {
                    // Runs whether or not the test failed, so the flow is always switched back to
                    // "Check To Add" false.
                    FlowEngine.StartSyncFlow("2191a48a-a94c-11ea-94e6-1c1b0d5450bd", new DataPair("Check To Add", false));
                    // A failure can leave a filter value set on any of the four reports, so each
                    // header is reset; after a pass this is skipped because the filters are
                    // already empty.
                    if (isExceptionOccured)
                    {
                        intReportPart.ReportViewer.ReportHeader.CheckReportHeaderDialogAndReset();
                        decimalReportPart.ReportViewer.ReportHeader.CheckReportHeaderDialogAndReset();
                        dateTimeReportPart.ReportViewer.ReportHeader.CheckReportHeaderDialogAndReset();
                        boolAsTextReportPart.ReportViewer.ReportHeader.CheckReportHeaderDialogAndReset();
                    }
                }

            }, null, false);
        }

        /// <summary>
        /// Two pages with four reports each: the first page's reports must hide rows with an empty
        /// field, and the second page's reports must show only those rows.
        /// </summary>
        [Test]
        public void IsEmptyIsNotEmptyFilter()
        {
            WebTestRunner.RunTest(delegate (RemoteWebDriver driver)
            {
                // Runs the flow with both "Check To Add" and "Put Empty Data" set to true, which
                // gives the rows the expected values below rely on.
                FlowEngine.StartSyncFlow("2191a48a-a94c-11ea-94e6-1c1b0d5450bd", new DataPair("Check To Add", true), new DataPair("Put Empty Data", true));
                // Unlike the previous test, the page is opened inside the try, so the flow in the
                // finally still runs if loading fails.
                try
                {
                    // The same page that ShowAllDataWhenFilterIsEmpty opens, so its reports are
                    // compared against the same five models.
                    HomePage homePage = new HomePage(driver, "d34f138c-a94b-11ea-94e6-1c1b0d5450bd", "ShowAllDataTest");
                    homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(10));
                    var intReportPart = homePage.GetComponentByID<ReportViewerPart>("af746bd0-fe2d-4408-b438-81e5b56c16d0").SetMode(ReportViewMode.Grid);
                    var decimalReportPart = homePage.GetComponentByID<ReportViewerPart>("78a6e720-ebc6-4c7f-aa71-48eeefa0ab08").SetMode(ReportViewMode.Grid);
                    var dateTimeReportPart = homePage.GetComponentByID<ReportViewerPart>("62cdde72-5d31-431d-a4d4-cc9955adcd24").SetMode(ReportViewMode.Grid);
                    var boolAsTextReportPart = homePage.GetComponentByID<ReportViewerPart>("d031b1ec-193a-4bbb-a616-e60efa2439c3").SetMode(ReportViewMode.Grid);
                    intReportPart.ReportViewer.WaitUntilSpinnerGone();

                    #region Assert is Not Empty Filter
                    // Compared with the previous test's list 12, 4, 13, 8, 10, the value 4 is
                    // absent here, leaving 4 values.
                    intReportPart.ReportViewer.GridView.AssertColumnValues("Hardpoints", 1,
                        new string[] { "12", "13", "8", "10"},
                        $"Fail: It is expected to only data where 'Hardpoints'(integer) is not empty");

                    decimalReportPart.ReportViewer.GridView.AssertColumnValues("Cost", 1,
                        new string[] { "$37.50", "$150.80", "$90.10", "$35.10"},
                        $"Fail: It is expected to only data where 'Cost'(decimal) is not empty");

                    dateTimeReportPart.ReportViewer.GridView.AssertColumnValues("Introduced In", 1,
                        new string[] {"September 2002", "December 2005", "December 1989", "July 2015"},
                        $"Fail: It is expected to only data where 'Introduced In'(date-time) is not empty");

                    boolAsTextReportPart.ReportViewer.GridView.AssertColumnValues("Model", 0,
                        new string[] { "F-22 Raptor", "Typhoon", "Harrier II", "F-35 Lightning II" },
                        $"Fail: It is expected to only data where 'Is V-TOL'(boolean) is not empty");
                    #endregion

                    #region Assert is Empty Filter
                    // Reassigns homePage and all four report variables to a second page, so
                    // nothing after this line touches the first page's parts.
                    homePage = new HomePage(driver, "d34f138c-a94b-11ea-94e6-1c1b0d5450bd", "IsEmptyFilter");
                    homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(10));
                    // These parts have different component IDs from the first page's parts.
                    intReportPart = homePage.GetComponentByID<ReportViewerPart>("80163df6-40c5-497f-9f07-0405ee19f16e").SetMode(ReportViewMode.Grid);
                    decimalReportPart = homePage.GetComponentByID<ReportViewerPart>("ca3cdd3a-b469-4290-b2bf-7c5933cc8ee0").SetMode(ReportViewMode.Grid);
                    dateTimeReportPart = homePage.GetComponentByID<ReportViewerPart>("b3dd4e62-c6d5-4741-9cd3-47710b3a0589").SetMode(ReportViewMode.Grid);
                    boolAsTextReportPart = homePage.GetComponentByID<ReportViewerPart>("d54abf2d-8cfd-4e2d-84c9-2830825959b3").SetMode(ReportViewMode.Grid);
                    intReportPart.ReportViewer.WaitUntilSpinnerGone();

                    // The is-empty reports are checked by Model, because the filtered column
                    // itself would only show empty cells.
                    intReportPart.ReportViewer.GridView.AssertColumnValues("Model", 0,
                        new string[] { "F-22 Raptor", "D-Fighter" },
                        $"Fail: It is expected to only data where 'Hardpoints'(integer) is empty");

                    // F-35 Lightning II appears here, and its $115.50 is absent from the not-empty
                    // cost list above.
                    decimalReportPart.ReportViewer.GridView.AssertColumnValues("Model", 0,
                        new string[] { "F-35 Lightning II", "D-Fighter" },
                        $"Fail: It is expected to only data where 'Cost'(decimal) is empty");

                    // Typhoon appears here, and August 2003 is absent from the not-empty date list
                    // above.
                    dateTimeReportPart.ReportViewer.GridView.AssertColumnValues("Model", 0,
                        new string[] { "Typhoon", "D-Fighter" },
                        $"Fail: It is expected to only data where 'Introduced In'(date-time) is empty");

                    // D-Fighter is listed by all four is-empty reports and by none of the
                    // not-empty reports.
                    boolAsTextReportPart.ReportViewer.GridView.AssertColumnValues("Model", 0,
                        new string[] { "Su-30", "D-Fighter" },
                        $"Fail: It is expected to only data where 'Is V-TOL'(boolean) is empty");
                    #endregion
                }
                finally
                {
                    // Passes only "Check To Add" false, with no "Put Empty Data" pair.
                    FlowEngine.StartSyncFlow("2191a48a-a94c-11ea-94e6-1c1b0d5450bd", new DataPair("Check To Add", false));
                }
            }, null, false);
        }
    }
}
