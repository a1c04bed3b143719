/*
 * Selenium UI tests for a report viewer page. They apply a "Greater Than Or Equal To" runtime
 * filter to a calculated column and check the filtered rows in text, rich-text (Blurb), matrix,
 * drill-down grid and cell (layout) views. Both tests share one page and one viewer component, and
 * follow the same cycle: reset the filter, open the edit dialog, type a bound, submit, wait for
 * the spinner, then assert rows. The filter set in one view stays in force after switching views,
 * and the later assertions rely on that. The finally block runs the header reset even when an
 * assertion throws partway through.
 */
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;
using JaltaTec.UnitTests.Web.PageModels.Report;
using JaltaTec.UnitTests.Web.PageModels.Tests.Report;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium.Remote;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.ReportViewer
{
	public partial class ReportRuntimeFiltersTest:BaseUnitTest
	{
		/// <summary>
		/// Filters on the integer calculated column "add_field_by_value", whose five baseline
		/// values are 26, 23, 31, 31 and 28. The bounds 31, 28, 26 and 23 leave 2, 3, 4 and 5 rows,
		/// so each step widens the result by one row and shows a different subset in a different
		/// view.
		/// </summary>
		[Test]
		public void IntegerTypeFilterOnCalculatedColumns()
		{
			// Both tests open this same page, so they depend on the same five source rows.
			string pageName = "FilteringTestOnDifferentViewOnCalculatedColumn";

			WebTestRunner.RunTest((RemoteWebDriver driver) =>
			{
				// Opening the page needs the folder id and the page name together; the portal
				// spinner wait keeps later lookups from running against a half-built page.
				HomePage homePage = new HomePage(driver, RUNTIME_FILTER_FOLDER_ID, pageName);
				homePage.WaitForPortalSpinner();

				// The component is found by a fixed id that both tests share. Setting Text mode
				// first makes the opening assertions use the TextView row format, with
				// space-separated fields and two decimals on the integer column.
				ReportViewerPart reportViewerPart = homePage.GetComponentByID<ReportViewerPart>("60d1b478-5a96-444d-bfdb-cca83eb384cc");
				reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Text;
				reportViewerPart.WaitUntilSpinnerGone();

				// This check sits outside the try, so if the viewer never loads, the finally reset
				// is skipped and the test fails before any filter has changed.
				FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.IsReportViewerPartLoaded(), $"Fail: Report Viewer is not loaded.");
				try
				{
					// Resetting first clears any filter value left by an earlier run, so the
					// five-row baseline below holds whatever state the report was saved in.
					reportViewerPart.ReportViewer.RuntimeFilter.ClickOnResetLink();
					reportViewerPart.ReportViewer.WaitUntilSpinnerGone();

					FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.TextView.IsNumberOfRowsMatched(5), $"Fail: Total number of rows count does not match Expected: '5' and Actual: {reportViewerPart.ReportViewer.TextView.NumberOfRows}.", 10);

					// Baseline text-view rows: name, integer column shown as "26.00", decimal
					// column, then a Yes/No field. These strings are the source for working out
					// every filtered count below.
					string[] expectedRowsValuesTestView = new string[]
					{
						"Nora Bell 26.00 2.75 No",
						"Owen Cole 23.00 3.10 No",
						"Liam Ford 31.00 2.90 Yes",
						"Ethan Gray 31.00 2.55 Yes",
						"Liam Gray 28.00 3.00 No"
					};
					reportViewerPart.ReportViewer.TextView.AssertExpectedRowValues(expectedRowsValuesTestView, "Fail: Text view: Data does not match, after clicking on Reset Button");

					// The edit link opens a property grid dialog titled "Runtime Editable
					// Filters". The spinner wait lets it finish loading before the editor is
					// looked up by its label.
					reportViewerPart.ReportViewer.RuntimeFilter.ClickOnEditLink();
					reportViewerPart.WaitUntilSpinnerGone();

					PropertyGridDialog filterEditDialog = reportViewerPart.ReportViewer.RuntimeFilter.GetEditFiltersDialog("Runtime Editable Filters");

					// The editor label joins the column name and the operator, so it picks the >=
					// bound for this column only.
					DigitsEditor ValueGTEEditor = filterEditDialog.PropertyGrid.GetEditorByDataLabel<DigitsEditor>("add_field_by_value Greater Than Or Equal To");
					// A bound of 31 keeps only values >= 31: Liam Ford (31) and Ethan Gray (31).
					// The other three rows, at 26, 23 and 28, drop out.
					ValueGTEEditor.Text = "31";
					filterEditDialog.SubmitValueOnPropertyGrid();
					// The grid has to close before the spinner wait, or the row count below could
					// be read from the old, unfiltered view.
					FrameworkUnitTestAssertion.Assert(filterEditDialog.PropertyGrid.IsPropertyGridClosed(), "Fail: Property Grid is not closed,after clicking on filter button.");
					reportViewerPart.WaitUntilSpinnerGone();

					FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.TextView.IsNumberOfRowsMatched(2), $"Fail: Total number of rows count does not match on 'text view' after applying filter on 'add_field_by_value Greater Than Or Equal To' Expected: '2' and Actual: {reportViewerPart.ReportViewer.TextView.NumberOfRows}.");

					string[] filteredRowsValues = new string[]
					{
						"Liam Ford 31.00 2.90 Yes",
						"Ethan Gray 31.00 2.55 Yes",
					};
					reportViewerPart.ReportViewer.TextView.AssertExpectedRowValues(filteredRowsValues, "Fail: Text view is not matching, after passing text to filter.");

					// Switching to Blurb without touching the filter checks that the >= 31 filter
					// carries over: the rich-text view must show the same two rows, in the same
					// text format as the text view.
					CommonReportViewTest.SwitchViewMode(ReportViewMode.Blurb, reportViewerPart);
					FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.BlurbView.IsViewLoaded(), "Fail: Report Viewer is not switched in RichText mode.");
					FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.BlurbView.NumberOfRowsWithWait(2), $"Fail: Total number of rows count does not match on 'Rich text view' after applying filter on 'add_field_by_value Greater Than Or Equal To' Expected: '2' and Actual: {reportViewerPart.ReportViewer.BlurbView.NumberOfRows}.");
					reportViewerPart.ReportViewer.BlurbView.AssertExpectedRowValues(filteredRowsValues, $"Fail: Row data does not match on Rich Text View, when applying filter on text view and switching to 'Rich Text View'.");

					// Reset is checked inside the Blurb view itself, so all five rows must come
					// back without switching back to text mode.
					reportViewerPart.ReportViewer.RuntimeFilter.ClickOnResetLink();
					FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.BlurbView.NumberOfRowsWithWait(5), $"Fail: Total number of rows count does not match Expected: '5' and Actual: {reportViewerPart.ReportViewer.BlurbView.NumberOfRows}.");
					reportViewerPart.ReportViewer.WaitUntilSpinnerGone();

					// No spinner wait follows this edit link, unlike the first round; the dialog
					// lookup comes straight after the click.
					reportViewerPart.ReportViewer.RuntimeFilter.ClickOnEditLink();
					filterEditDialog = reportViewerPart.ReportViewer.RuntimeFilter.GetEditFiltersDialog("Runtime Editable Filters");

					ValueGTEEditor = filterEditDialog.PropertyGrid.GetEditorByDataLabel<DigitsEditor>("add_field_by_value Greater Than Or Equal To");
					// A bound of 28 keeps 31, 31 and 28: Liam Ford, Ethan Gray and Liam Gray. Nora
					// Bell (26) and Owen Cole (23) are excluded, giving three rows.
					ValueGTEEditor.Text = "28";
					filterEditDialog.SubmitValueOnPropertyGrid();
					FrameworkUnitTestAssertion.Assert(filterEditDialog.PropertyGrid.IsPropertyGridClosed(), "Fail: Property Grid is not closed.");
					reportViewerPart.WaitUntilSpinnerGone();

					FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.BlurbView.NumberOfRowsWithWait(3), $"Fail: Total number of rows count does not match on 'Rich text view' after applying filter on 'add_field_by_value Greater Than Or Equal To' Expected: '3' and Actual: {reportViewerPart.ReportViewer.BlurbView.NumberOfRows}.");

					string[] expectedRowsValuesWhenSwitchingBetweenViews = new string[]
					{
						"Liam Ford 31.00 2.90 Yes",
						"Ethan Gray 31.00 2.55 Yes",
						"Liam Gray 28.00 3.00 No"
					};

					reportViewerPart.ReportViewer.BlurbView.AssertExpectedRowValues(expectedRowsValuesWhenSwitchingBetweenViews, "Fail: Row data does not match on Rich Text View, when applying filter on 'Rich Text View'.");

					// The matrix view opens while the >= 28 filter is still set. The test expects
					// cell (0, 0) to read "1", and the data cell at (0, 2) to drill into Liam
					// Gray, the third of the three remaining rows.
					CommonReportViewTest.SwitchViewMode(ReportViewMode.Matrix, reportViewerPart);
					FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.MatrixView.IsViewLoaded(), "Fail: Report Viewer is not in switched to Matrix view.");
					FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.MatrixView.GetCellValue(0, 0) == "1", $"Fail: Matrix view Data on cell(0,0) not matched with Expected value: '1'.");
					reportViewerPart.ReportViewer.MatrixView.ClickOnDataCell(0, 2);

					// The expected dialog title joins the row's field values with " > " and
					// appends " x All Dimension data". It must match the clicked row exactly for
					// the dialog to be found.
					DrillReportDialog drillDialog = new DrillReportDialog(homePage, "Liam Gray > 28.00 > 3.00 > No x All Dimension data");
					FrameworkUnitTestAssertion.Assert(drillDialog.IsDialogDisplayed(), $"Fail: Drill dialog has not opened yet.");
					// The drill dialog holds its own viewer, which is switched to Grid so the
					// combined-text column can be read by name at row 0.
					drillDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;

					drillDialog.ReportViewerPart.GridView.AssertColumnValues("combine_text_fields", 0, new string[] { "Liam Gray" }, $"Fail: combine_text_fields column is not matching with, Expected:'Liam Gray' and Actual {drillDialog.ReportViewerPart.GridView.GetCellValuesByColumnName("combine_text_fields")}");
					// Closing the drill dialog and confirming it is gone comes before the next
					// filter edit, so the parent viewer's links are not covered by the dialog.
					drillDialog.Close();
					FrameworkUnitTestAssertion.Assert(drillDialog.IsDialogClosed(), $"Fail: Drill dialog has not closed yet.");

					reportViewerPart.ReportViewer.RuntimeFilter.ClickOnResetLink();
					reportViewerPart.ReportViewer.WaitUntilSpinnerGone();

					reportViewerPart.ReportViewer.RuntimeFilter.ClickOnEditLink();
					filterEditDialog = reportViewerPart.ReportViewer.RuntimeFilter.GetEditFiltersDialog("Runtime Editable Filters");

					ValueGTEEditor = filterEditDialog.PropertyGrid.GetEditorByDataLabel<DigitsEditor>("add_field_by_value Greater Than Or Equal To");
					// A bound of 26 keeps 26, 31, 31 and 28, leaving four rows with Nora Bell
					// first. Owen Cole (23) is the only row excluded.
					ValueGTEEditor.Text = "26";
					filterEditDialog.SubmitValueOnPropertyGrid();
					// The grid-closed check and the spinner wait share one line here; both must
					// finish before the matrix cell is clicked.
					FrameworkUnitTestAssertion.Assert(filterEditDialog.PropertyGrid.IsPropertyGridClosed(), "Fail: Property Grid is not closed."); reportViewerPart.WaitUntilSpinnerGone();

					// After the >= 26 filter, the test expects data cell (0, 0) to drill into Nora
					// Bell, now the first remaining row.
					reportViewerPart.ReportViewer.MatrixView.ClickOnDataCell(0, 0);

					drillDialog = new DrillReportDialog(homePage, "Nora Bell > 26.00 > 2.75 > No x All Dimension data");
					FrameworkUnitTestAssertion.Assert(drillDialog.IsDialogDisplayed(), $"Fail: Drill dialog has not opened yet.");
					drillDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;

					drillDialog.ReportViewerPart.GridView.AssertColumnValues("combine_text_fields", 0, new string[] { "Nora Bell" }, $"Fail: combine_text_fields column value is not matching with, Expected:'Nora Bell' and Actual {drillDialog.ReportViewerPart.GridView.GetCellValuesByColumnName("combine_text_fields")}");
					drillDialog.Close();
					FrameworkUnitTestAssertion.Assert(drillDialog.IsDialogClosed(), $"Fail: Drill dialog has not closed yet.");

					// Switching to the cell (layout) view keeps the >= 26 filter, so the four rows
					// in the order Nora Bell, Liam Ford, Ethan Gray, Liam Gray are expected here.
					CommonReportViewTest.SwitchViewMode(ReportViewMode.Cells, reportViewerPart);
					FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.CellView.IsViewLoaded(), "Fail: Report Viewer is not switched to Layout based view.");

					// Layout rows put one field per line, joined by "\r\n". The integer column
					// appears as "26" without the ".00" shown in text view, while the decimal
					// column keeps two places.
					string[] expectedRowsValuesWhenSwitchTextToLayoutView = new string[]
					{
						"Nora Bell\r\n26\r\n2.75\r\nNo",
						"Liam Ford\r\n31\r\n2.90\r\nYes",
						"Ethan Gray\r\n31\r\n2.55\r\nYes",
						"Liam Gray\r\n28\r\n3.00\r\nNo"
					};

					reportViewerPart.ReportViewer.CellView.AssertExpectedRowValues(expectedRowsValuesWhenSwitchTextToLayoutView, "Fail: Row data does not match on Layout Based View, when applying filter on Matrix view and switching to 'Rich Text View'.");

					reportViewerPart.ReportViewer.RuntimeFilter.ClickOnResetLink();
					// After reset, the layout view must show all five rows before the filter is
					// edited again.
					FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.CellView.NumberOfRowsWithWait(5), $"Fail: Total number of rows count does not match Expected: '5' and Actual: {reportViewerPart.ReportViewer.CellView.NumberOfRows}.");
					reportViewerPart.ReportViewer.WaitUntilSpinnerGone();

					reportViewerPart.ReportViewer.RuntimeFilter.ClickOnEditLink();
					filterEditDialog = reportViewerPart.ReportViewer.RuntimeFilter.GetEditFiltersDialog("Runtime Editable Filters");

					ValueGTEEditor = filterEditDialog.PropertyGrid.GetEditorByDataLabel<DigitsEditor>("add_field_by_value Greater Than Or Equal To");
					// A bound of 23 equals the smallest value, so every row passes (23, 26, 28,
					// 31, 31) and the count stays at five, matching the reset state.
					ValueGTEEditor.Text = "23";
					filterEditDialog.SubmitValueOnPropertyGrid();
					// This round waits for the portal spinner between submit and the grid-closed
					// check, before the usual viewer spinner wait.
					reportViewerPart.WaitForPortalSpinner();
					FrameworkUnitTestAssertion.Assert(filterEditDialog.PropertyGrid.IsPropertyGridClosed(), "Fail: Property Grid is not closed,after clicking on filter button.");
					reportViewerPart.WaitUntilSpinnerGone();

					FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.CellView.NumberOfRowsWithWait(5), $"Fail: Total number of rows count does not match on 'Layout Based view' after applying filter on 'add_field_by_value Greater Than Or Equal To' Expected: '5' and Actual: {reportViewerPart.ReportViewer.CellView.NumberOfRows}.");

					string[] filteredRowsValuesOnLayout = new string[]
					{
						"Nora Bell\r\n26\r\n2.75\r\nNo",
						"Owen Cole\r\n23\r\n3.10\r\nNo",
						"Liam Ford\r\n31\r\n2.90\r\nYes",
						"Ethan Gray\r\n31\r\n2.55\r\nYes",
						"Liam Gray\r\n28\r\n3.00\r\nNo"
					};
					// The expected list matches the baseline order, which confirms that the lowest
					// bound filters nothing out.
					reportViewerPart.ReportViewer.CellView.AssertExpectedRowValues(filteredRowsValuesOnLayout, "Fail: Layout Based view: Data does not match, after applying filter on 'add_field_by_value Greater Than Or Equal To'.");
				}
				finally
				{
					// Runs whether or not an assertion failed, so the shared page is reset for the
					// other test in this class, which opens the same viewer.
					reportViewerPart.ReportViewer.ReportHeader.CheckReportHeaderDialogAndReset();
					homePage.WaitUntilSpinnerGone();
				}

			}, null);
		}

		/// <summary>
		/// Repeats the integer test's flow on the decimal calculated column
		/// "divide_field_by_value", whose baseline values are 2.75, 3.10, 2.90, 2.55 and 3.00. The
		/// bounds 3.10, 2.90, 2.75 and 2.55 leave 1, 3, 4 and 5 rows.
		/// </summary>
		[Test]
		public void DecimalTypeFilterOnCalculatedColumns()
		{
			string pageName = "FilteringTestOnDifferentViewOnCalculatedColumn";

			WebTestRunner.RunTest((RemoteWebDriver driver) =>
			{
				HomePage homePage = new HomePage(driver, RUNTIME_FILTER_FOLDER_ID, pageName);
				homePage.WaitForPortalSpinner();

				ReportViewerPart reportViewerPart = homePage.GetComponentByID<ReportViewerPart>("60d1b478-5a96-444d-bfdb-cca83eb384cc");
				reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Text;
				reportViewerPart.WaitUntilSpinnerGone();

				FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.IsReportViewerPartLoaded(), $"Fail: Report Viewer is not loaded.");
				try
				{
					// The reset and five-row check give the known baseline that each later bound
					// is measured against.
					reportViewerPart.ReportViewer.RuntimeFilter.ClickOnResetLink();
					reportViewerPart.ReportViewer.WaitUntilSpinnerGone();
					FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.TextView.IsNumberOfRowsMatched(5), $"Fail: Total number of rows count does not match on click on Reset Button, Expected: '5' and Actual: {reportViewerPart.ReportViewer.TextView.NumberOfRows}.");

					string[] expectedRowsValuesTestView = new string[]
					{
						"Nora Bell 26.00 2.75 No",
						"Owen Cole 23.00 3.10 No",
						"Liam Ford 31.00 2.90 Yes",
						"Ethan Gray 31.00 2.55 Yes",
						"Liam Gray 28.00 3.00 No"
					};
					reportViewerPart.ReportViewer.TextView.AssertExpectedRowValues(expectedRowsValuesTestView, "Fail: Text view: Data does not match, after clicking on Reset Button");

					reportViewerPart.ReportViewer.RuntimeFilter.ClickOnEditLink();
					PropertyGridDialog filterEditDialog = reportViewerPart.ReportViewer.RuntimeFilter.GetEditFiltersDialog("Runtime Editable Filters");
					// Same editor lookup as in the integer test, but the label targets the decimal
					// column's >= bound.
					DigitsEditor ValueGTEEditor = filterEditDialog.PropertyGrid.GetEditorByDataLabel<DigitsEditor>("divide_field_by_value Greater Than Or Equal To");

					// A bound of 3.10 keeps only Owen Cole (3.10). The next highest value is 3.00,
					// so exactly one row is left.
					ValueGTEEditor.Text = "3.10";
					filterEditDialog.SubmitValueOnPropertyGrid();
					FrameworkUnitTestAssertion.Assert(filterEditDialog.PropertyGrid.IsPropertyGridClosed(), "Fail: Property Grid is not closed.");
					reportViewerPart.WaitUntilSpinnerGone();

					FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.TextView.IsNumberOfRowsMatched(1), $"Fail: Total number of rows count does not match on 'text view' after applying filter on 'divide_field_by_value Greater Than Or Equal To' Expected: '1' and Actual: {reportViewerPart.ReportViewer.TextView.NumberOfRows}.");

					string[] filteredRowsValues = new string[] { "Owen Cole 23.00 3.10 No" };
					reportViewerPart.ReportViewer.TextView.AssertExpectedRowValues(filteredRowsValues, "Fail: Text view is not matching, after passing text to filter.");

					// Only the row values are compared in Blurb view here. No separate count check
					// is made before the row assertion, unlike the integer test.
					CommonReportViewTest.SwitchViewMode(ReportViewMode.Blurb, reportViewerPart);
					FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.BlurbView.IsViewLoaded(), "Fail: Report Viewer is not switched in RichText mode.");
					reportViewerPart.ReportViewer.BlurbView.AssertExpectedRowValues(filteredRowsValues, $"Fail: Row data does not match on Rich Text View, when applying filter on text view and switching to 'Rich Text View'.");

					reportViewerPart.ReportViewer.RuntimeFilter.ClickOnResetLink();
					FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.BlurbView.NumberOfRowsWithWait(5), $"Fail: Total number of rows count does not match Expected: '5' and Actual: {reportViewerPart.ReportViewer.BlurbView.NumberOfRows}.");
					reportViewerPart.ReportViewer.WaitUntilSpinnerGone();

					reportViewerPart.ReportViewer.RuntimeFilter.ClickOnEditLink();
					filterEditDialog = reportViewerPart.ReportViewer.RuntimeFilter.GetEditFiltersDialog("Runtime Editable Filters");

					ValueGTEEditor = filterEditDialog.PropertyGrid.GetEditorByDataLabel<DigitsEditor>("divide_field_by_value Greater Than Or Equal To");
					// A bound of 2.90 keeps 3.10, 2.90 and 3.00: Owen Cole, Liam Ford and Liam
					// Gray. Nora Bell (2.75) and Ethan Gray (2.55) are excluded.
					ValueGTEEditor.Text = "2.90";
					filterEditDialog.SubmitValueOnPropertyGrid();
					FrameworkUnitTestAssertion.Assert(filterEditDialog.PropertyGrid.IsPropertyGridClosed(), "Fail: Property Grid is not closed.");
					reportViewerPart.WaitUntilSpinnerGone();

					FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.BlurbView.NumberOfRowsWithWait(3), $"Fail: Total number of rows count does not match on 'Layout Based view' after applying filter on 'divide_field_by_value Greater Than Or Equal To' Expected: '3' and Actual: {reportViewerPart.ReportViewer.BlurbView.NumberOfRows}.");

					string[] expectedRowsValuesWhenSwitchingBetweenViews = new string[]
					{
						"Owen Cole 23.00 3.10 No",
						"Liam Ford 31.00 2.90 Yes",
						"Liam Gray 28.00 3.00 No"
					};
					reportViewerPart.ReportViewer.BlurbView.AssertExpectedRowValues(expectedRowsValuesWhenSwitchingBetweenViews, "Fail: Row data does not match on Rich Text View, when applying filter on 'Rich Text View'.");

					// With the >= 2.90 filter, the test expects the same matrix cell values and
					// drill target as in the integer test: cell (0, 0) reads "1" and cell (0, 2)
					// opens Liam Gray.
					CommonReportViewTest.SwitchViewMode(ReportViewMode.Matrix, reportViewerPart);
					FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.MatrixView.IsViewLoaded(), "Fail: RichText mode is not in switched to Matrix view.");
					FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.MatrixView.GetCellValue(0, 0) == "1", $"Fail: Matrix view Data on cell(0,0) not matched with Expected value: '1'.");
					reportViewerPart.ReportViewer.MatrixView.ClickOnDataCell(0, 2);

					DrillReportDialog drillDialog = new DrillReportDialog(homePage, "Liam Gray > 28.00 > 3.00 > No x All Dimension data");
					FrameworkUnitTestAssertion.Assert(drillDialog.IsDialogDisplayed(), $"Fail: Drill dialog has not opened, after clicking on cell(0, 0).");
					drillDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;

					// Reading "combine_text_fields" at row 0 checks that the drilled-into row
					// belongs to the expected person.
					drillDialog.ReportViewerPart.GridView.AssertColumnValues("combine_text_fields", 0, new string[] { "Liam Gray" }, $"Fail: combine_text_fields column value is not matching with, Expected:'Liam Gray' and Actual {drillDialog.ReportViewerPart.GridView.GetCellValuesByColumnName("combine_text_fields")}");
					drillDialog.Close();
					FrameworkUnitTestAssertion.Assert(drillDialog.IsDialogClosed(), $"Fail: Drill dialog has not closed, after clicking on Close button.");

					reportViewerPart.ReportViewer.RuntimeFilter.ClickOnResetLink();
					reportViewerPart.ReportViewer.WaitUntilSpinnerGone();

					reportViewerPart.ReportViewer.RuntimeFilter.ClickOnEditLink(); ;
					filterEditDialog = reportViewerPart.ReportViewer.RuntimeFilter.GetEditFiltersDialog("Runtime Editable Filters");
					// The variable name differs, but the label is the same >= bound as the other
					// rounds. A bound of 2.75 keeps 2.75, 3.10, 2.90 and 3.00, leaving four rows
					// with Nora Bell first.
					DigitsEditor ValueLTEEditor = filterEditDialog.PropertyGrid.GetEditorByDataLabel<DigitsEditor>("divide_field_by_value Greater Than Or Equal To");
					ValueLTEEditor.Text = "2.75";
					// In this round the matrix cell is clicked directly after submit, with no
					// grid-closed check or spinner wait in between.
					filterEditDialog.SubmitValueOnPropertyGrid();

					reportViewerPart.ReportViewer.MatrixView.ClickOnDataCell(0, 0);

					drillDialog = new DrillReportDialog(homePage, "Nora Bell > 26.00 > 2.75 > No x All Dimension data");
					FrameworkUnitTestAssertion.Assert(drillDialog.IsDialogDisplayed(), $"Fail: Drill dialog has not opened, after clicking on cell(0, 0).");
					drillDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;

					drillDialog.ReportViewerPart.GridView.AssertColumnValues("combine_text_fields", 0, new string[] { "Nora Bell" }, $"Fail: combine_text_fields column value is not matching with, Expected:'Nora Bell' and Actual {drillDialog.ReportViewerPart.GridView.GetCellValuesByColumnName("combine_text_fields")}");
					drillDialog.Close();
					FrameworkUnitTestAssertion.Assert(drillDialog.IsDialogClosed(), $"Fail: Drill dialog has not closed, after clicking on close button.");

					// The cell view inherits the >= 2.75 filter, so only Ethan Gray (2.55) is
					// absent from the four expected rows.
					CommonReportViewTest.SwitchViewMode(ReportViewMode.Cells, reportViewerPart);
					FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.CellView.NumberOfRowsWithWait(4), $"Fail: Total number of rows count does not match on 'Layout based view' after applying filter on 'divide_field_by_value Greater Than Or Equal To' Expected: '4' and Actual: {reportViewerPart.ReportViewer.CellView.NumberOfRows}.");

					FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.CellView.IsViewLoaded(), "Fail: Report Viewer is not switched to Layout based view.");

					// Layout format again: "\r\n" between fields and the integer column without
					// decimals. The decimal column keeps values such as "2.90" and "3.00" as
					// written.
					string[] expectedRowsValuesWhenSwitchTextToLayoutView = new string[]
					{
						"Nora Bell\r\n26\r\n2.75\r\nNo",
						"Owen Cole\r\n23\r\n3.10\r\nNo",
						"Liam Ford\r\n31\r\n2.90\r\nYes",
						"Liam Gray\r\n28\r\n3.00\r\nNo"
					};
					reportViewerPart.ReportViewer.CellView.AssertExpectedRowValues(expectedRowsValuesWhenSwitchTextToLayoutView, "Fail: Row data does not match on Layout Based View, when applying filter on Matrix view and switching to 'Rich Text View'.");

					reportViewerPart.ReportViewer.RuntimeFilter.ClickOnResetLink();
					FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.CellView.NumberOfRowsWithWait(5), $"Fail: Total number of rows count does not match Expected: '5' and Actual: {reportViewerPart.ReportViewer.CellView.NumberOfRows}.");
					reportViewerPart.ReportViewer.WaitUntilSpinnerGone();

					reportViewerPart.ReportViewer.RuntimeFilter.ClickOnEditLink();
					filterEditDialog = reportViewerPart.ReportViewer.RuntimeFilter.GetEditFiltersDialog("Runtime Editable Filters");
					ValueGTEEditor = filterEditDialog.PropertyGrid.GetEditorByDataLabel<DigitsEditor>("divide_field_by_value Greater Than Or Equal To");
					// A bound of 2.55 equals the smallest decimal value, so all five rows pass and
					// the result matches the baseline.
					ValueGTEEditor.Text = "2.55";
					filterEditDialog.SubmitValueOnPropertyGrid();
					// As in the integer test, the portal spinner wait comes between submit and the
					// grid-closed check on this last round.
					reportViewerPart.WaitForPortalSpinner();

					FrameworkUnitTestAssertion.Assert(filterEditDialog.PropertyGrid.IsPropertyGridClosed(), "Fail: Property Grid is not closed,after clicking on filter button.");
					reportViewerPart.WaitUntilSpinnerGone();

					FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.CellView.NumberOfRowsWithWait(5), $"Fail: Total number of rows count does not match on 'Layout Based view' after applying filter on 'combine_text_fields Starts With' Expected: '5' and Actual: {reportViewerPart.ReportViewer.CellView.NumberOfRows}.");

					string[] filteredRowsValuesOnLayout = new string[]
					{
						"Nora Bell\r\n26\r\n2.75\r\nNo",
						"Owen Cole\r\n23\r\n3.10\r\nNo",
						"Liam Ford\r\n31\r\n2.90\r\nYes",
						"Ethan Gray\r\n31\r\n2.55\r\nYes",
						"Liam Gray\r\n28\r\n3.00\r\nNo"
					};
					// The five-row expectation in baseline order confirms that the lowest bound
					// filters nothing in the layout view.
					reportViewerPart.ReportViewer.CellView.AssertExpectedRowValues(filteredRowsValuesOnLayout, "Fail: Layout Based view: Data does not match, after applying filter on 'divide_field_by_value Greater Than Or Equal To'.");
				}
				finally
				{
					// Reset runs even if an assertion above threw, leaving the shared viewer ready
					// for the next test on the same page.
					reportViewerPart.ReportViewer.ReportHeader.CheckReportHeaderDialogAndReset();
					homePage.WaitUntilSpinnerGone();
				}

			}, null);
		}
	}
}
