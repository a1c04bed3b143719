/*
 * NUnit browser tests, run through WebTestRunner with a driver, that exercise report viewer
 * components on two pages, each located by folder id and page name. The first test takes one
 * viewer whose first row should be auto-selected and one whose first row should not be, moves each
 * through grid, blurb, text and cell views, and checks whether row "0" is selected in each,
 * including after a refresh. It then uses the second viewer to check page navigation and manual
 * row selection in every view. The second test loads three viewers fed by a CSV, an XLS and an
 * XLSX file and checks row counts, column names and column values. It then flips the "First Row Is
 * Field Names" filter property at runtime on the XLSX and CSV viewers, and a finally block resets
 * both.
 */
using System;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;
using JaltaTec.UnitTests.Web.PageModels.Report;
using JaltaTec.UnitTests.Web.PageModels.Tests.Report;
using TorveNor.Utilities.FrameworkUnitTests;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.ReportViewer
{
    [NUnit.Framework.TestFixture]
    public partial class ReportViewerTest : BaseUnitTest
    {
        /// <summary>
        /// Folder id passed to HomePage to open the page that holds the file-backed viewers; among
        /// the tests here, only BasicTestForCustomDataSource uses it.
        /// </summary>
        private const string CSV_EXCEL_DATASOURCE_FOLDER_ID = "216ded52-bd66-11e8-b122-e0d55e9239a6";

        /// <summary>
        /// Checks that a viewer set to auto-select its first row has row "0" selected in every view
        /// mode and after a refresh. It also checks that a viewer with the setting off has nothing
        /// selected until a row is clicked, and that paging works in each of its views.
        /// </summary>
        [NUnit.Framework.Test]
        public void AutoSelectFirstRowOnLoadTest()
        {
            // All browser work happens inside this lambda, using the driver that WebTestRunner
            // supplies; the page object and every component below are built from that driver.
            WebTestRunner.RunTest((driver) =>
            {
                // ReSharper disable once StringLiteralTypo
                HomePage homePage = new HomePage(driver, "a2f90638-e183-11e7-b04a-902b34bb47a3", "AutoSelectFirstRowTestPage");

                // Page model for the viewer whose Auto Select First Row setting is true; every
                // check up to the refresh step goes through this one object.
                ReportViewerPart reportViewerWithAutoSelectFirstRowAsTrue = homePage.GetComponentByID<ReportViewerPart>("bf9d6577-1f11-4185-b18c-76bcc2cb8dcb");

                //Check report with Auto Select First Row property as true

                reportViewerWithAutoSelectFirstRowAsTrue.ReportViewer.ReportViewMode = ReportViewMode.Grid;

                // Verify first row will be selected in grid view
                FrameworkUnitTestAssertion.Assert(reportViewerWithAutoSelectFirstRowAsTrue.ReportViewer.GridView.IsViewLoaded(), $"Fail : Report data not loaded with 'Data Grid'view");
                // Grid is the only view checked with the TimeSpan-based wait overload, with a
                // one-second limit; the blurb, text and cell checks below use the plain
                // HasRowSelected call.
                bool isFirstRowSelectedInGridView = reportViewerWithAutoSelectFirstRowAsTrue.ReportViewer.GridView.HasRowSelectedWithWait("0", TimeSpan.FromSeconds(1));
                FrameworkUnitTestAssertion.Assert(isFirstRowSelectedInGridView, $"Fail: Expected Result is True but Actual Result is: {isFirstRowSelectedInGridView}");

                // Verify first row will be selected in blurb view
                reportViewerWithAutoSelectFirstRowAsTrue.ReportViewer.ReportHeader.ClickOnConfigurationIcon();
                // The header switch follows a fixed order: open the configuration dialog, load the
                // new view, then click the icon again to close the dialog before reading the view.
                reportViewerWithAutoSelectFirstRowAsTrue.ReportViewer.ReportHeader.LoadView(ReportViewMode.Blurb);
                reportViewerWithAutoSelectFirstRowAsTrue.ReportViewer.ReportHeader.ClickOnConfigurationIcon();

                // The page model's ReportViewMode is set only after the header has switched the
                // browser to blurb, so the mode the test object holds follows the view actually
                // loaded.
                reportViewerWithAutoSelectFirstRowAsTrue.ReportViewer.ReportViewMode = ReportViewMode.Blurb;

                FrameworkUnitTestAssertion.Assert(reportViewerWithAutoSelectFirstRowAsTrue.ReportViewer.BlurbView.IsViewLoaded(), $"Fail : Report data not loaded with 'BlurbView'");
                bool isFirstRowSelectedInBlurbView = reportViewerWithAutoSelectFirstRowAsTrue.ReportViewer.BlurbView.HasRowSelected("0");
                FrameworkUnitTestAssertion.Assert(isFirstRowSelectedInBlurbView, $"Fail: Expected Result is True but Actual Result is: {isFirstRowSelectedInBlurbView}");

                // Verify first row will be selected in text view
                reportViewerWithAutoSelectFirstRowAsTrue.ReportViewer.ReportHeader.ClickOnConfigurationIcon();
                // Same open, load and close sequence as for blurb, this time loading the text
                // view.
                reportViewerWithAutoSelectFirstRowAsTrue.ReportViewer.ReportHeader.LoadView(ReportViewMode.Text);
                reportViewerWithAutoSelectFirstRowAsTrue.ReportViewer.ReportHeader.ClickOnConfigurationIcon();

                // Keeps the page model's mode in step with the text view the header just loaded.
                reportViewerWithAutoSelectFirstRowAsTrue.ReportViewer.ReportViewMode = ReportViewMode.Text;

                FrameworkUnitTestAssertion.Assert(reportViewerWithAutoSelectFirstRowAsTrue.ReportViewer.TextView.IsViewLoaded(), $"Fail : Report data not loaded with 'TextList'view");
                bool isFirstRowSelectedInTextView = reportViewerWithAutoSelectFirstRowAsTrue.ReportViewer.TextView.HasRowSelected("0");
                FrameworkUnitTestAssertion.Assert(isFirstRowSelectedInTextView, $"Fail: Expected Result is True but Actual Result is: {isFirstRowSelectedInTextView}");

                // Verify first row will be selected in layout based view
                CommonReportViewTest.SwitchViewMode(ReportViewMode.Cells, reportViewerWithAutoSelectFirstRowAsTrue);
                FrameworkUnitTestAssertion.Assert(reportViewerWithAutoSelectFirstRowAsTrue.ReportViewer.CellView.IsViewLoaded(), $"Fail : Report data not loaded with 'CellView'");
                bool isFirstRowSelectedInCellView = reportViewerWithAutoSelectFirstRowAsTrue.ReportViewer.CellView.HasRowSelected("0");
                FrameworkUnitTestAssertion.Assert(isFirstRowSelectedInCellView, $"Fail: Expected Result is True but Actual Result is: {isFirstRowSelectedInCellView}");

                // Verify current state will maintain after clicking on 'refresh'
                ReportViewerPart serverReportViewerWithAutoSelectFirstRowAsTrue = homePage.GetComponentByID<ReportViewerPart>("bf9d6577-1f11-4185-b18c-76bcc2cb8dcb");
                serverReportViewerWithAutoSelectFirstRowAsTrue.ReportViewer.ReportViewMode = ReportViewMode.Cells;
                // Refresh reloads the report, so the spinner must be gone before the view and its
                // selection are read; otherwise IsViewLoaded and HasRowSelected could run against
                // the view that is being replaced.
                reportViewerWithAutoSelectFirstRowAsTrue.ReportViewer.ReportHeader.Refresh();
                reportViewerWithAutoSelectFirstRowAsTrue.ReportViewer.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(reportViewerWithAutoSelectFirstRowAsTrue.ReportViewer.CellView.IsViewLoaded(), $"Fail:After refresh, ReportViewerWithAutoSelectFirstRowAsTrue is not loaded with clayout based view.");
                bool hasRowSelectionMaintainedInCellView = reportViewerWithAutoSelectFirstRowAsTrue.ReportViewer.CellView.HasRowSelected("0");
                FrameworkUnitTestAssertion.Assert(hasRowSelectionMaintainedInCellView, $"Fail: Expected Result is True but Actual Result is: {hasRowSelectionMaintainedInCellView}");

                //Validate the above results with report with Auto Select First Row property as false
                ReportViewerPart reportViewerWithAutoSelectFirstRowAsFalse = homePage.GetComponentByID<ReportViewerPart>("7d1b3b61-f389-4254-bb24-0f050c250db4");
                reportViewerWithAutoSelectFirstRowAsFalse.ReportViewer.ReportViewMode = ReportViewMode.Grid;

                // Verify that no row is selected after loading the report whose - Auto Select First Row property as false in grid view
                FrameworkUnitTestAssertion.Assert(reportViewerWithAutoSelectFirstRowAsFalse.ReportViewer.GridView.IsViewLoaded(), $"Fail : Report data not loaded with 'Data Grid'view");
                // The boolean holds the HasRowSelected result, so it is true when row "0" is
                // selected. The assertion below negates it and passes only when no row is
                // selected.
                bool isFirstRowNotSelectedInGridView = reportViewerWithAutoSelectFirstRowAsFalse.ReportViewer.GridView.HasRowSelected("0",2);
                FrameworkUnitTestAssertion.Assert(!isFirstRowNotSelectedInGridView, $"Fail: Expected Result is False but Actual Result is: {isFirstRowNotSelectedInGridView}");

                // Verify that no row is selected after loading the report whose - Auto Select First Row property as false in blurb view
                reportViewerWithAutoSelectFirstRowAsFalse.ReportViewer.ReportHeader.ClickOnConfigurationIcon();
                // The open, load and close header sequence is repeated for the second viewer,
                // starting from its grid view.
                reportViewerWithAutoSelectFirstRowAsFalse.ReportViewer.ReportHeader.LoadView(ReportViewMode.Blurb);
                reportViewerWithAutoSelectFirstRowAsFalse.ReportViewer.ReportHeader.ClickOnConfigurationIcon();

                // The mode is assigned after the header switch, as done for the first viewer.
                reportViewerWithAutoSelectFirstRowAsFalse.ReportViewer.ReportViewMode = ReportViewMode.Blurb;

                FrameworkUnitTestAssertion.Assert(reportViewerWithAutoSelectFirstRowAsFalse.ReportViewer.BlurbView.IsViewLoaded(), $"Fail : Report data not loaded with 'BlurbView'");
                // As in the grid check, the result is true only if row "0" is selected, so the
                // negated assertion passes only when nothing was selected on load.
                bool isFirstRowNotSelectedInBlurbView = reportViewerWithAutoSelectFirstRowAsFalse.ReportViewer.BlurbView.HasRowSelected("0");
                FrameworkUnitTestAssertion.Assert(!isFirstRowNotSelectedInBlurbView, $"Fail: Expected Result is False but Actual Result is: {isFirstRowNotSelectedInBlurbView}");

                // Verify that no row is selected after loading the report whose - Auto Select First Row property as false in text view.
                reportViewerWithAutoSelectFirstRowAsFalse.ReportViewer.ReportHeader.ClickOnConfigurationIcon();
                // Same header sequence, moving the second viewer from blurb to text.
                reportViewerWithAutoSelectFirstRowAsFalse.ReportViewer.ReportHeader.LoadView(ReportViewMode.Text);
                reportViewerWithAutoSelectFirstRowAsFalse.ReportViewer.ReportHeader.ClickOnConfigurationIcon();

                reportViewerWithAutoSelectFirstRowAsFalse.ReportViewer.ReportViewMode = ReportViewMode.Text;

                FrameworkUnitTestAssertion.Assert(reportViewerWithAutoSelectFirstRowAsFalse.ReportViewer.TextView.IsViewLoaded(), $"Fail : Report data not loaded with 'TextView'");
                // Negated check again: the text view must load with no selection on row "0".
                bool isFirstRowNotSelectedInTextView = reportViewerWithAutoSelectFirstRowAsFalse.ReportViewer.TextView.HasRowSelected("0");
                FrameworkUnitTestAssertion.Assert(!isFirstRowNotSelectedInTextView, $"Fail: Expected Result is False but Actual Result is: {isFirstRowNotSelectedInTextView}");

                // Verify that no row is selected after loading the report whose - Auto Select First Row property as false in layout based view.
                reportViewerWithAutoSelectFirstRowAsFalse.ReportViewer.ReportHeader.ClickOnConfigurationIcon();
                // Unlike the first viewer, this viewer reaches the cell view through the explicit
                // header sequence instead of SwitchViewMode.
                reportViewerWithAutoSelectFirstRowAsFalse.ReportViewer.ReportHeader.LoadView(ReportViewMode.Cells);
                reportViewerWithAutoSelectFirstRowAsFalse.ReportViewer.ReportHeader.ClickOnConfigurationIcon();

                reportViewerWithAutoSelectFirstRowAsFalse.ReportViewer.ReportViewMode = ReportViewMode.Cells;

                FrameworkUnitTestAssertion.Assert(reportViewerWithAutoSelectFirstRowAsFalse.ReportViewer.CellView.IsViewLoaded(), $"Fail : Report data not loaded with 'CellView'");
                // This is the last no-auto-select check, for the cell view; the remaining sections
                // click rows themselves.
                bool isFirstRowNotSelectedInCellView = reportViewerWithAutoSelectFirstRowAsFalse.ReportViewer.CellView.HasRowSelected("0");
                FrameworkUnitTestAssertion.Assert(!isFirstRowNotSelectedInCellView, $"Fail: Expected Result is False but Actual Result is: {isFirstRowNotSelectedInCellView}");

                //Continue Validation

                // Verify that if properties are providing access to pagination on Grid view
                CommonReportViewTest.SwitchViewMode(ReportViewMode.Grid, reportViewerWithAutoSelectFirstRowAsFalse);

                // Grid paging is read through ReportViewer-level methods
                // (HasPagingControlsDisplayed, HasPageActive, NavigateToGridPageNumber). The other
                // views use the Pagination object of each view.
                FrameworkUnitTestAssertion.Assert(reportViewerWithAutoSelectFirstRowAsFalse.ReportViewer.GridView.IsViewLoaded(), $"Fail : ReportViewerWithAutoSelectFirstRowAsFalse is not loaded with grid view when changing view from Layout Based view.");
                FrameworkUnitTestAssertion.Assert(reportViewerWithAutoSelectFirstRowAsFalse.ReportViewer.HasPagingControlsDisplayed(2), $"Fail: Pagination bar is not displayed on grid view of ReportViewerWithAutoSelectFirstRowAsFalse");
                FrameworkUnitTestAssertion.Assert(reportViewerWithAutoSelectFirstRowAsFalse.ReportViewer.HasPageActive(1,5), $"Fail: First page on pagination bar of grid view of ReportViewerWithAutoSelectFirstRowAsFalse is not active.");
                // With auto-select off, the test selects row "0" itself; the assertion that
                // follows confirms a click-driven selection works where none was made on load.
                reportViewerWithAutoSelectFirstRowAsFalse.ReportViewer.GridView.SelectRowById("0");
                FrameworkUnitTestAssertion.Assert(reportViewerWithAutoSelectFirstRowAsFalse.ReportViewer.GridView.HasRowSelected("0", 2), $"Fail: First row on grid view of ReportViewerWithAutoSelectFirstRowAsFalse is not selected, after clicking on it");
                // Moving to page 2 reloads the grid data, so the spinner wait comes before the
                // active-page check and the column check.
                reportViewerWithAutoSelectFirstRowAsFalse.ReportViewer.NavigateToGridPageNumber(2);
                reportViewerWithAutoSelectFirstRowAsFalse.ReportViewer.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(reportViewerWithAutoSelectFirstRowAsFalse.ReportViewer.HasPageActive(2, 5), $"Fail: Second page on pagination bar on grid view of ReportViewerWithAutoSelectFirstRowAsFalse is not active.");
                // Page 2 is expected to show exactly one value in the "Bike Name" column.
                reportViewerWithAutoSelectFirstRowAsFalse.ReportViewer.GridView.AssertColumnValues("Bike Name", 2, new string[] { "Kawasaki" }, "Fail: Not getting expected values under 'Bike Name' column on grid view of ReportViewerWithAutoSelectFirstRowAsFalse on second page.");
                // Going back to page 1 leaves the report where the next section expects it, since
                // each following view asserts page 1 is active right after the switch.
                reportViewerWithAutoSelectFirstRowAsFalse.ReportViewer.NavigateToGridPageNumber(1);
                reportViewerWithAutoSelectFirstRowAsFalse.ReportViewer.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(reportViewerWithAutoSelectFirstRowAsFalse.ReportViewer.HasPageActive(1, 5), $"Fail: First page on pagination bar on grid view of ReportViewerWithAutoSelectFirstRowAsFalse is not active.");

                // Verify that if properties are providing access to pagination on CellView view
                CommonReportViewTest.SwitchViewMode(ReportViewMode.Cells, reportViewerWithAutoSelectFirstRowAsFalse);

                FrameworkUnitTestAssertion.Assert(reportViewerWithAutoSelectFirstRowAsFalse.ReportViewer.CellView.IsViewLoaded(), $"Fail : ReportViewerWithAutoSelectFirstRowAsFalse is not loaded Layout Based view when changing view from grid view.");
                FrameworkUnitTestAssertion.Assert(reportViewerWithAutoSelectFirstRowAsFalse.ReportViewer.CellView.Pagination.IsPaginationBarDisaplyed(true), $"Fail: Pagination bar is not dispalyed on layout based View of ReportViewerWithAutoSelectFirstRowAsFalse ");
                FrameworkUnitTestAssertion.Assert(reportViewerWithAutoSelectFirstRowAsFalse.ReportViewer.CellView.Pagination.IsPageActive(1,5), $"Fail: First page on pagination bar of layout based View of ReportViewerWithAutoSelectFirstRowAsFalse is not active.");
                // Selects row "0" in the cell view and asserts it, just as was done in the grid.
                reportViewerWithAutoSelectFirstRowAsFalse.ReportViewer.CellView.SelectRowById("0");
                FrameworkUnitTestAssertion.Assert(reportViewerWithAutoSelectFirstRowAsFalse.ReportViewer.CellView.HasRowSelected("0"), $"Fail: First row on layout based View of ReportViewerWithAutoSelectFirstRowAsFalse is not selected, after clicking on it");
                // Clicks page 2 in the cell view's own pagination bar; the spinner wait comes
                // before the active-page check.
                reportViewerWithAutoSelectFirstRowAsFalse.ReportViewer.CellView.Pagination.ClickOnPageNumber(2);
                reportViewerWithAutoSelectFirstRowAsFalse.ReportViewer.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(reportViewerWithAutoSelectFirstRowAsFalse.ReportViewer.CellView.Pagination.IsPageActive(2, 5), $"Fail: Second page on pagination bar of layout based view of ReportViewerWithAutoSelectFirstRowAsFalse is not active.");
                // The second page of the cell view is expected to hold the same single value seen
                // on grid page 2.
                reportViewerWithAutoSelectFirstRowAsFalse.ReportViewer.CellView.AssertExpectedRowValues(new[] { "Kawasaki" }, "Fail: Not expected value on second page of layout based view of ReportViewerWithAutoSelectFirstRowAsFalse ",2);
                // Returns to page 1 so the text view section starts from the first page.
                reportViewerWithAutoSelectFirstRowAsFalse.ReportViewer.CellView.Pagination.ClickOnPageNumber(1);
                reportViewerWithAutoSelectFirstRowAsFalse.ReportViewer.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(reportViewerWithAutoSelectFirstRowAsFalse.ReportViewer.CellView.Pagination.IsPageActive(1, 5), $"Fail: First page on pagination bar of layout based view of ReportViewerWithAutoSelectFirstRowAsFalse is not active.");

                // Verify that if properties are providing access to pagination on Text view
                CommonReportViewTest.SwitchViewMode(ReportViewMode.Text, reportViewerWithAutoSelectFirstRowAsFalse);
                FrameworkUnitTestAssertion.Assert(reportViewerWithAutoSelectFirstRowAsFalse.ReportViewer.TextView.IsViewLoaded(), $"Fail : ReportViewerWithAutoSelectFirstRowAsFalse is not loaded text view when changing view from Layout Based view.");
                FrameworkUnitTestAssertion.Assert(reportViewerWithAutoSelectFirstRowAsFalse.ReportViewer.TextView.Pagination.IsPaginationBarDisaplyed(true), $"Fail: Pagination bar is not dispalyed on Text View of ReportViewerWithAutoSelectFirstRowAsFalse ");
                FrameworkUnitTestAssertion.Assert(reportViewerWithAutoSelectFirstRowAsFalse.ReportViewer.TextView.Pagination.IsPageActive(1, 5), $"Fail: First page on pagination bar of Text View of ReportViewerWithAutoSelectFirstRowAsFalse is not active.");
                // The text view is selected by clicking the text of row "1", not by SelectRowById,
                // so this section checks the second row rather than row "0".
                reportViewerWithAutoSelectFirstRowAsFalse.ReportViewer.TextView.ClickOnTextOfRow("1");
                FrameworkUnitTestAssertion.Assert(reportViewerWithAutoSelectFirstRowAsFalse.ReportViewer.TextView.HasRowSelected("1"), $"Fail: Second row on Text View of ReportViewerWithAutoSelectFirstRowAsFalse is not selected, after clicking on it");
                // Clicks page 2 in the text view and waits for the spinner before asserting the
                // active page and the row value.
                reportViewerWithAutoSelectFirstRowAsFalse.ReportViewer.TextView.Pagination.ClickOnPageNumber(2);
                reportViewerWithAutoSelectFirstRowAsFalse.ReportViewer.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(reportViewerWithAutoSelectFirstRowAsFalse.ReportViewer.TextView.Pagination.IsPageActive(2, 5), $"Fail: Second page on pagination bar of text view of ReportViewerWithAutoSelectFirstRowAsFalse is not active.");
                reportViewerWithAutoSelectFirstRowAsFalse.ReportViewer.TextView.AssertExpectedRowValues(new[] { "Kawasaki" }, "Fail: Not expected value on second page of text view of ReportViewerWithAutoSelectFirstRowAsFalse ",2);
                // Returns to page 1 before the final view switch.
                reportViewerWithAutoSelectFirstRowAsFalse.ReportViewer.TextView.Pagination.ClickOnPageNumber(1);
                reportViewerWithAutoSelectFirstRowAsFalse.ReportViewer.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(reportViewerWithAutoSelectFirstRowAsFalse.ReportViewer.TextView.Pagination.IsPageActive(1, 5), $"Fail: First page on pagination bar of text view of ReportViewerWithAutoSelectFirstRowAsFalse is not active.");

                // Verify that if properties are providing access to pagination on Blurb view
                CommonReportViewTest.SwitchViewMode(ReportViewMode.Blurb, reportViewerWithAutoSelectFirstRowAsFalse);
                FrameworkUnitTestAssertion.Assert(reportViewerWithAutoSelectFirstRowAsFalse.ReportViewer.BlurbView.IsViewLoaded(), $"Fail : ReportViewerWithAutoSelectFirstRowAsFalse is not loaded rich text view when changing view from text view.");
                FrameworkUnitTestAssertion.Assert(reportViewerWithAutoSelectFirstRowAsFalse.ReportViewer.BlurbView.Pagination.IsPaginationBarDisaplyed(true), $"Fail: Pagination bar is not dispalyed on richtext view of ReportViewerWithAutoSelectFirstRowAsFalse ");
                FrameworkUnitTestAssertion.Assert(reportViewerWithAutoSelectFirstRowAsFalse.ReportViewer.BlurbView.Pagination.IsPageActive(1, 5), $"Fail: First page on pagination bar of richtext view of ReportViewerWithAutoSelectFirstRowAsFalse is not active.");
                // Selects row "0" in the blurb view and asserts it, as in the grid and cell
                // sections.
                reportViewerWithAutoSelectFirstRowAsFalse.ReportViewer.BlurbView.SelectRowById("0");
                FrameworkUnitTestAssertion.Assert(reportViewerWithAutoSelectFirstRowAsFalse.ReportViewer.BlurbView.HasRowSelected("0"), $"Fail: First row on richtext view of ReportViewerWithAutoSelectFirstRowAsFalse is not selected, after clicking on it");
                // The same page 2 navigation, wait and value check, now for the blurb view's
                // pagination.
                reportViewerWithAutoSelectFirstRowAsFalse.ReportViewer.BlurbView.Pagination.ClickOnPageNumber(2);
                reportViewerWithAutoSelectFirstRowAsFalse.ReportViewer.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(reportViewerWithAutoSelectFirstRowAsFalse.ReportViewer.BlurbView.Pagination.IsPageActive(2, 5), $"Fail: Second page on pagination bar of richtext view of ReportViewerWithAutoSelectFirstRowAsFalse is not active.");
                reportViewerWithAutoSelectFirstRowAsFalse.ReportViewer.BlurbView.AssertExpectedRowValues(new[] { "Kawasaki" }, "Fail: Not expected value on second page of richtext view of ReportViewerWithAutoSelectFirstRowAsFalse ",2);
                // Ends the test back on page 1 of the blurb view.
                reportViewerWithAutoSelectFirstRowAsFalse.ReportViewer.BlurbView.Pagination.ClickOnPageNumber(1);
                reportViewerWithAutoSelectFirstRowAsFalse.ReportViewer.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(reportViewerWithAutoSelectFirstRowAsFalse.ReportViewer.BlurbView.Pagination.IsPageActive(1, 5), $"Fail: First page on pagination bar of richtext view of ReportViewerWithAutoSelectFirstRowAsFalse is not active.");
            });
        }

        /// <summary>
        /// Checks viewers whose reports read CSV, XLS and XLSX files: load state, header, row
        /// counts, column names and values, and the effect of changing "First Row Is Field Names"
        /// at runtime.
        /// </summary>
        [NUnit.Framework.Test]
        public void BasicTestForCustomDataSource()
        {
            // Everything runs inside the runner's lambda with its driver, as in the first test.
            WebTestRunner.RunTest((driver) =>
            {
                // ReSharper disable once StringLiteralTypo
                HomePage homePage = new HomePage(driver, CSV_EXCEL_DATASOURCE_FOLDER_ID, "BasicReportPage");

                // Component ids of the three file-backed viewers on the page; they are local
                // constants because only this test uses them.
                const string REPORT_VIEWER_WITH_CSV_FILE_COMP_ID = "0705ee83-a040-4cdd-91ca-6e7aa9725656";
                const string REPORT_VIEWER_WITH_XLS_EXCEL_FILE_COMP_ID = "993c11c9-fa38-43da-a2e9-33e2823e09a5";
                const string REPORT_VIEWER_WITH_XLSX_EXCEL_FILE_COMP_ID = "490b50fe-6244-4fb4-acf4-0492012abf4a";

                // Each viewer is fetched and its page-model mode set to Grid before any assertion,
                // because every check in this test reads GridView.
                ReportViewerPart reportViewerWithCSVFile = homePage.GetComponentByID<ReportViewerPart>(REPORT_VIEWER_WITH_CSV_FILE_COMP_ID);
                reportViewerWithCSVFile.ReportViewer.ReportViewMode = ReportViewMode.Grid;

                ReportViewerPart reportViewerWithXlsExcelFile = homePage.GetComponentByID<ReportViewerPart>(REPORT_VIEWER_WITH_XLS_EXCEL_FILE_COMP_ID);
                reportViewerWithXlsExcelFile.ReportViewer.ReportViewMode = ReportViewMode.Grid;

                ReportViewerPart reportViewerWithXlsxExcelFile = homePage.GetComponentByID<ReportViewerPart>(REPORT_VIEWER_WITH_XLSX_EXCEL_FILE_COMP_ID);
                reportViewerWithXlsxExcelFile.ReportViewer.ReportViewMode = ReportViewMode.Grid;

                // Check Report Loaded, Report Header etc.
                FrameworkUnitTestAssertion.Assert(reportViewerWithCSVFile.ReportViewer.IsReportViewerPartLoaded(), "Fail : Report is not Loaded on report viewer.");
                FrameworkUnitTestAssertion.Assert(reportViewerWithCSVFile.ReportViewer.GridView.IsViewLoaded(), "Fail :Report is not Loaded in default grid view on report viewer.");
                FrameworkUnitTestAssertion.Assert(reportViewerWithCSVFile.ReportViewer.ReportHeader.IsReportHeaderLoaded(), "Fail : Report header is not loaded for report.");
                FrameworkUnitTestAssertion.Assert(reportViewerWithCSVFile.ReportViewer.ReportHeader.HasConfigurationIcon(), "Fail : Configuration icon is not found on report header");
                // The configuration icon works as a toggle: this click opens the dialog for the
                // report-name check, and the click after that check closes it again.
                reportViewerWithCSVFile.ReportViewer.ReportHeader.ClickOnConfigurationIcon();
                FrameworkUnitTestAssertion.Assert(reportViewerWithCSVFile.ReportViewer.ReportHeader.IsReportHeaderDialogDisplayed(), "Fail : Configuration box is not displayed after clicking on Configure Icon");
                FrameworkUnitTestAssertion.Assert(reportViewerWithCSVFile.ReportViewer.ReportHeader.HasCurrentReportByName(".CSV File Report"),
                    "Fail: ReportName not matched, Correct report is not loaded on reportViewerPart");
                reportViewerWithCSVFile.ReportViewer.ReportHeader.ClickOnConfigurationIcon();

                // Verify -  reportViewerWith_XlsExcel_File  on which Ignore blank rows property is true and reportViewerWithCSVFile on which Ignore Empty Rows property is false.

                FrameworkUnitTestAssertion.Assert(reportViewerWithXlsExcelFile.ReportViewer.GridView.MatchDataRowsCountWithWait(9, TimeSpan.FromSeconds(2)),
                    $"Fail: Not getting expected data row on reportViewerWith_XlsExcel_File on which Ignore Empty Rows property is true, expected '9',but getting '{reportViewerWithXlsExcelFile.ReportViewer.GridView.GetDataRowsCount()}'");

                // Nine expected Age values, one for each of the nine rows asserted just above for
                // the XLS viewer.
                string[] expectedAgeColumnValuesOfReportViewerWithXlsExcelFile = new[] { "32", "25", "36", "25", "58", "24", "56", "27", "40" };
                reportViewerWithXlsExcelFile.ReportViewer.GridView.AssertColumnValues("Age", 4, expectedAgeColumnValuesOfReportViewerWithXlsExcelFile, "Fail: Age column values is not matching on reportViewerWith_XlsExcel_File ", 2, true);

                // The CSV viewer is expected to show five data rows, with empty rows kept.
                FrameworkUnitTestAssertion.Assert(reportViewerWithCSVFile.ReportViewer.GridView.MatchDataRowsCountWithWait(5, TimeSpan.FromSeconds(2)),
                    $"Fail: Not getting expected data row on reportViewerWithCSVFile on which Ignore Empty Rows property is false, expected '5',but getting '{reportViewerWithCSVFile.ReportViewer.GridView.GetDataRowsCount()}'");

                // The fourth value is an empty string, so a row with an empty FirstName must still
                // be shown. Five values line up with the five rows asserted just above.
                string[] expectedFirstNameColumnOfReportViewerWithCSVFile = { "John", "Jane", "James", "", "Paul" };
                reportViewerWithCSVFile.ReportViewer.GridView.AssertColumnValues("FirstName", 0, expectedFirstNameColumnOfReportViewerWithCSVFile,
                    "Fail: FirstName column values is not matching on reportViewerWithCSVFile ", 2, true);

                //Verify - Default Uses First Row as Field Names property.

                string[] expectedColumnNamesOfCsvFileReport = { "FirstName", "LastName", "Email", "PhoneNumber", "Salary", "Age", "DOB" };
                // By default the CSV report's first row supplies the seven column names listed
                // above.
                reportViewerWithCSVFile.ReportViewer.GridView.AssertExpectedColumnNames(expectedColumnNamesOfCsvFileReport,
                    "Fail:: Not getting expected column names on report displayed on reportViewerWithCSVFile.",5);
                // The XLSX viewer instead gets five generic names, Field1 to Field5, so its first
                // row is not used as names by default; the array is checked against the XLSX
                // viewer despite its name.
                string[] expectedColumnNamesOfExcelXlsFileReport = { "Field1", "Field2", "Field3", "Field4", "Field5" };
                reportViewerWithXlsxExcelFile.ReportViewer.GridView.AssertExpectedColumnNames(expectedColumnNamesOfExcelXlsFileReport,
                    "Fail:: Not getting expected column names on report displayed on reportViewerWith_XlsxExcel_File.",5);

                // The runtime filter changes below alter two viewers, so the finally block resets
                // them even when an assertion throws partway through.
                try
                {
                    // REPORT WITH XLSX FILE //
                    ReportViewerPart reportViewerWith_XlsxExcel_File = reportViewerWithXlsxExcelFile; 
                    // Opens the grid filter of the XLSX viewer; the filter layer is then built
                    // from the driver alone and is given no viewer.
                    reportViewerWith_XlsxExcel_File.ReportViewer.ReportHeader.ClickOnGridFilter();
                    GridViewFilterLayer gridViewFilterLayer1 = new GridViewFilterLayer(driver);
                    // The layer must be visible before its property grid is read for the editor.
                    FrameworkUnitTestAssertion.Assert(gridViewFilterLayer1.IsFilterLayerDisplayed(), "Fail: Filter layer is not displayed when clicked on the filter icon.");

                    // Data label used to find the Boolean editor in both filter layers below.
                    const string FIRST_ROW_IS_FIELD_NAMES_DATA_LABEL = "First Row Is Field Names";

                    // Finds the Boolean editor by its data label inside the property grid of the
                    // filter layer.
                    BoolEditor firstRowIsFieldNamesEditorOfGridViewFilterProperties1 = gridViewFilterLayer1.PropertyGrid.GetEditorByDataLabel<BoolEditor>(FIRST_ROW_IS_FIELD_NAMES_DATA_LABEL);
                    // Setting the editor's Value to true may start a server round trip, so the
                    // spinner wait and the matched-value check that waits both come before Apply.
                    firstRowIsFieldNamesEditorOfGridViewFilterProperties1.Value = true;
                    gridViewFilterLayer1.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(firstRowIsFieldNamesEditorOfGridViewFilterProperties1.IsValueMatchedWithWait(true), "Fail: 'First Row Is Field Names' filter is not set to true.");

                    // Apply runs the report with the new filter value; the wait is on the viewer
                    // part, since the report is what reloads.
                    gridViewFilterLayer1.Apply();
                    reportViewerWith_XlsxExcel_File.WaitUntilSpinnerGone();
                    // After the change the XLSX report is expected to have nine rows, and up to
                    // ten seconds are allowed for the reload.
                    FrameworkUnitTestAssertion.Assert(reportViewerWith_XlsxExcel_File.ReportViewer.GridView.MatchDataRowsCountWithWait(9, TimeSpan.FromSeconds(10)),
                        $"Fail: Not getting expected number of rows on report after setting 'First Row is Field Names' value as true at runtime, expected number of rows as '9' but getting '{reportViewerWith_XlsxExcel_File.ReportViewer.GridView.GetDataRowsCount()}'.");

                    // With the first row used as names, the columns grow from the five generic
                    // names to the eight listed here, starting with "0" and ending with "Id".
                    string[] expectedColumnNamesAfterSettingFirstRowIsFieldNamesPropertyAsTrue = { "0", "First Name", "Last Name", "Gender", "Country", "Age", "Date", "Id" };
                    reportViewerWith_XlsxExcel_File.ReportViewer.GridView.AssertExpectedColumnNames(expectedColumnNamesAfterSettingFirstRowIsFieldNamesPropertyAsTrue,
                        "Fail: Not getting expected column names after setting 'First Row is Field Names' as true on report viewer which shows report having Xlsx Excel file as data source.",5);


                    //Verify - 'firstRowIsFieldName' bool value by setting it false at runtime.
                    reportViewerWithCSVFile.ReportViewer.ReportHeader.ClickOnGridFilter();
                    // A fresh filter layer object is made for the filter opened from the CSV
                    // viewer's header.
                    GridViewFilterLayer gridViewFilterLayer2 = new GridViewFilterLayer(driver);
                    FrameworkUnitTestAssertion.Assert(gridViewFilterLayer2.IsFilterLayerDisplayed(), "Fail: Filter layer is not displayed when clicked on the filter icon.");

                    BoolEditor firstRowIsFieldNamesEditorOfGridViewFilterProperties2 = gridViewFilterLayer2.PropertyGrid.GetEditorByDataLabel<BoolEditor>(FIRST_ROW_IS_FIELD_NAMES_DATA_LABEL);
                    // Sets the CSV report's first-row flag to false. Unlike the true case, the
                    // check below reads GetCurrentValue once after the spinner wait rather than
                    // using a waiting match.
                    firstRowIsFieldNamesEditorOfGridViewFilterProperties2.Value = false;
                    gridViewFilterLayer2.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(firstRowIsFieldNamesEditorOfGridViewFilterProperties2.GetCurrentValue() == false, "firstRowIsFieldName bool property value does not matched, expected: false and getting: false");

                    // Applies the false value and waits on the CSV viewer part before counting
                    // rows.
                    gridViewFilterLayer2.Apply();
                    reportViewerWithCSVFile.WaitUntilSpinnerGone();
                    // The expected count goes from 5 to 6: the header row that supplied names
                    // becomes a data row, so 5 + 1 = 6.
                    FrameworkUnitTestAssertion.Assert(reportViewerWithCSVFile.ReportViewer.GridView.MatchDataRowsCountWithWait(6, TimeSpan.FromSeconds(10)),
                        $"Fail: Not getting expected number of rows on report after setting 'First Row is Field Names' value as false at runtime, expected number of rows as '6' but getting '{reportViewerWithCSVFile.ReportViewer.GridView.GetDataRowsCount()}'.");

                    // The seven named columns seen earlier (FirstName to DOB) become Field1 to
                    // Field7, one generic name per column.
                    string[] expectedColumnNamesAfterSettingFirstRowIsFieldNamesPropertyAsFalse = { "Field1", "Field2", "Field3", "Field4", "Field5" ,"Field6","Field7"};
                    reportViewerWithCSVFile.ReportViewer.GridView.AssertExpectedColumnNames(expectedColumnNamesAfterSettingFirstRowIsFieldNamesPropertyAsFalse,
                        "Fail: Not getting expected column names after setting 'First Row is Field Names' as false on report viewer which shows report having CSV file as data source.",5);

                    // Field1 now holds the former header text "FirstName" followed by the five
                    // earlier values, including the empty fourth one: six values for six rows.
                    string[] expectedColumnValuesOfFirstNameColumnForCsvFileReport = { "FirstName", "John", "Jane", "James", "", "Paul" };
                    reportViewerWithCSVFile.ReportViewer.GridView.AssertColumnValues("Field1", 0, expectedColumnValuesOfFirstNameColumnForCsvFileReport,
                        "Fail: Column value does not match after setting 'First Row is Field Names' value as false at runtime when report uses CSV file as data source.", 10, true);
                }
                finally
                {
                    // Resets the CSV viewer first and waits for it to settle, then resets the XLSX
                    // viewer the same way; the XLS viewer was not changed, so it is not reset.
                    reportViewerWithCSVFile.ReportViewer.ReportHeader.CheckReportHeaderDialogAndReset();
                    reportViewerWithCSVFile.WaitUntilSpinnerGone();
                    reportViewerWithXlsxExcelFile.ReportViewer.ReportHeader.CheckReportHeaderDialogAndReset();
                    // The last wait ensures the XLSX viewer has finished reloading before the
                    // runner's lambda returns.
                    reportViewerWithXlsxExcelFile.WaitUntilSpinnerGone();
                }
            });
        }
    }
}
