/*
 * These Selenium-driven UI tests check that runtime filters on a report viewer part change the
 * rows shown, and that the filtered result stays the same when the viewer switches between Blurb,
 * Grid, Cells, Text and Matrix modes. Each test runs inside WebTestRunner.RunTest, opens a page in
 * the shared test folder, finds the viewer part by its component ID, and sets a starting view
 * mode. It then repeats one pattern: edit a filter, submit it, wait for the spinner, and assert
 * the rows. Later expectations depend on the filter state left by earlier steps, so the steps must
 * run in order. A finally block calls the report header reset in every test, so that reset runs
 * whether the assertions pass or throw.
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
    [FrameworkUnitTestCategory("Page Controls", "Page Reports")]
    [TestFixture]
    public partial class ReportRuntimeFiltersTest : BaseUnitTest
    {
        /// <summary>
        /// Folder ID used by all three tests to open their page; only the page name and the
        /// component ID differ between tests.
        /// </summary>
        private const string RUNTIME_FILTER_FOLDER_ID = "d14e2793-3f1a-11e8-9bd3-902b34bb47a3";

        /// <summary>
        /// Starts in Blurb mode with three rows, all showing Is married False. It sets Is Married
        /// Equals to true in the runtime filter dialog and expects the two married rows. It checks
        /// the same two names in Grid, resets through the grid filter dialog to get the original
        /// three names back, and then applies false, which gives those same three names again
        /// because every original row was unmarried.
        /// </summary>
        [Test]
        public void BoolFilterTest()
        {
            // The first two tests share this page and the viewer part below, so their expected
            // rows are the same people with the same values.
            var pageName = "OldRuntimeFilterTestPage";
            // RunTest hands the lambda a driver, and every step runs inside the lambda, including
            // the finally cleanup.
            WebTestRunner.RunTest(driver =>
            {
                //Open Test page
                var page = new HomePage(driver, RUNTIME_FILTER_FOLDER_ID, pageName);
                // The portal spinner must clear before the viewer part is looked up on the page.
                page.WaitForPortalSpinner();

                // The part is found by its component ID, not by position on the page.
                var reportViewerPart = page.GetComponentByID<ReportViewerPart>("b0c72177-f896-4243-88a7-f43551edb157");
                // This mode switch and the lookup above come before the try, so a failure here
                // skips the reset in finally.
                reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Blurb;

                // From here on, any failed assertion still reaches the header reset in finally.
                try
                {
                    //Checking report data for Bool filter in Blurb view 
                    var blurbExpectedRows = new [] {
                        "Age:25, Date of birth:1/1/1992 5:34:08 PM,First name: Maya,last name:Mills,Is married: False.",
                        "Age:22, Date of birth:11/11/1995 5:42:52 PM,First name: Samir,last name:Kent,Is married: False.",
                        "Age:27, Date of birth:1/1/1992 5:40:19 PM,First name: Alan,last name:Marsh,Is married: False."
                    };
                    // Waits for the part's spinner so the rows are read only after loading has
                    // finished.
                    reportViewerPart.WaitUntilSpinnerGone();
                    // Baseline before filtering: Maya Mills, Samir Kent and Alan Marsh, all with
                    // Is married False.
                    reportViewerPart.ReportViewer.BlurbView.AssertExpectedRowValues(blurbExpectedRows, "Fail: Expected data not loaded in RichTextview", 2);
                    //Changing data on Blurb View
                    reportViewerPart.ReportViewer.RuntimeFilter.ClickOnEditLink();
                    // The edit dialog is found by its title; all three tests open it with the same
                    // title.
                    var editFilterDialog = reportViewerPart.ReportViewer.RuntimeFilter.GetEditFiltersDialog("Runtime Editable Filters");
                    // The Boolean editor is looked up by its label text; the grid filter dialog
                    // later exposes an editor with the same label.
                    var isMarriedEquals = editFilterDialog.PropertyGrid.GetEditorByDataLabel<BoolEditor>("Is Married Equals");
                    isMarriedEquals.Value = true;
                    // Submitting applies the filter and reloads the report, hence the spinner wait
                    // before any rows are read.
                    editFilterDialog.SubmitValueOnPropertyGrid();
                    reportViewerPart.WaitUntilSpinnerGone();
                    editFilterDialog.PropertyGrid.IsPropertyGridClosed();
                    // With Is Married Equals set to true, only Alan Reed and Abel Marsh remain,
                    // both showing Is married True.
                    var expectedBlurbRows = new[] {
                    "Age:30, Date of birth:12/26/2017 5:37:05 PM,First name: Alan,last name:Reed,Is married: True.",
                    "Age:30, Date of birth:3/17/1987 5:29:24 PM,First name: Abel,last name:Marsh,Is married: True."
                };
                    reportViewerPart.ReportViewer.BlurbView.AssertExpectedRowValues(expectedBlurbRows, "Fail: Filtered value does not match expected value ", 2);
                    //Changing ReportView mode to GridView
                    reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    // The runtime filter set in Blurb mode stays in effect after the switch, so
                    // Grid should list only the two married first names.
                    CommonReportViewTest.SwitchViewMode(ReportViewMode.Grid, reportViewerPart);
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsViewLoaded(), "Fail: Layout view is not loaded");
                    // These are the first names of the two rows expected in Blurb mode just above.
                    var expectedGridValues = new[] { "Alan", "Abel", };
                    reportViewerPart.ReportViewer.GridView.AssertColumnValues("FIRST NAME", 2, expectedGridValues, "Fail : First Name Column values are not matching when no runtime filter is applied", 5, false);
                    //Removing the filter and checking data in the Grid view mode 
                    var gridFilterDialog = reportViewerPart.ReportViewer.ReportHeader.ClickOnGridFilter();
                    // Reset clears the married = true choice, so the grid goes back to the three
                    // baseline names.
                    gridFilterDialog.Reset();
                    var expectedNames = new[] { "Maya", "Samir", "Alan" };
                    reportViewerPart.ReportViewer.GridView.AssertColumnValues("First Name", 2, expectedNames, "Fail : First Name Column values are not matching when no runtime filter is applied", 5, false);
                    reportViewerPart.WaitUntilSpinnerGone();
                    //Appling filter in GridView mode and checking values 
                    gridFilterDialog = reportViewerPart.ReportViewer.ReportHeader.ClickOnGridFilter();
                    var marriageFilter = gridFilterDialog.PropertyGrid.GetEditorByDataLabel<BoolEditor>("Is Married Equals");
                    // Setting false selects unmarried people, and the baseline rows are exactly
                    // those three, so the expected names match the reset state.
                    marriageFilter.Value = false;
                    gridFilterDialog.Apply();
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsViewLoaded(), "Fail: Grid view is not loaded");
                    reportViewerPart.WaitUntilSpinnerGone();
                    var expectedGridNames = new[] { "Maya", "Samir", "Alan" };
                    reportViewerPart.ReportViewer.GridView.AssertColumnValues("First Name", 2, expectedNames, "Fail : First Name Column values are not matching when no runtime filter is applied", 5, false);
                }
                finally
                {
                    // Runs after both success and failure, and then waits for the page spinner so
                    // the lambda returns only after the reset has finished loading.
                    reportViewerPart.ReportViewer.ReportHeader.CheckReportHeaderDialogAndReset();
                    page.WaitUntilSpinnerGone();
                }               
            });
        }

        /// <summary>
        /// Uses the same page and part as the Boolean test. It sets the From/To range to 5.1–6.1 in
        /// the runtime filter dialog, which drops Samir Kent and keeps Maya Mills and Alan Marsh,
        /// and checks that result in Blurb, Cells, Text and Grid. It then sets the range to 7–8
        /// through the grid filter dialog and expects a no-data state in Grid, Text, Cells and
        /// Matrix.
        /// </summary>
        [Test]
        public void DecimalInRangeFilterTest()
        {
            // Same page name as the Boolean test, so the baseline rows below are the same three
            // people.
            var pageName = "OldRuntimeFilterTestPage";
            WebTestRunner.RunTest(driver =>
            {
                //Open Test page
                var page = new HomePage(driver, RUNTIME_FILTER_FOLDER_ID, pageName);
                // The spinner must clear before the component lookup, as in the Boolean test.
                page.WaitForPortalSpinner();

                var reportViewerPart = page.GetComponentByID<ReportViewerPart>("b0c72177-f896-4243-88a7-f43551edb157");
                // Set outside the try, so a failure here skips the header reset.
                reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Blurb;

                try
                {
                    //Checking report data in Blurb view 
                    var blurbExpectedRows = new[] {
                        "Age:25, Date of birth:1/1/1992 5:34:08 PM,First name: Maya,last name:Mills,Is married: False.",
                        "Age:22, Date of birth:11/11/1995 5:42:52 PM,First name: Samir,last name:Kent,Is married: False.",
                        "Age:27, Date of birth:1/1/1992 5:40:19 PM,First name: Alan,last name:Marsh,Is married: False."
                    };
                    // Waits so the baseline rows are read after the Blurb mode has finished
                    // loading.
                    reportViewerPart.WaitUntilSpinnerGone();
                    reportViewerPart.ReportViewer.BlurbView.AssertExpectedRowValues(blurbExpectedRows, "Fail: Expected data not loaded in RichTextview", 2);
                    //Changing data on Blurb View
                    reportViewerPart.ReportViewer.RuntimeFilter.ClickOnEditLink();
                    var editFilterDialog = reportViewerPart.ReportViewer.RuntimeFilter.GetEditFiltersDialog("Runtime Editable Filters");
                    // Both bounds are DigitsEditor instances found by the labels From and To.
                    var fromHeightFilter = editFilterDialog.PropertyGrid.GetEditorByDataLabel<DigitsEditor>("From");
                    // Each editor is cleared before its Text is set, so the field holds only the
                    // new bound.
                    fromHeightFilter.Clear();
                    fromHeightFilter.Text = "5.1";
                    var toHeightFilter = editFilterDialog.PropertyGrid.GetEditorByDataLabel<DigitsEditor>("To");
                    toHeightFilter.Clear();
                    toHeightFilter.Text = "6.1";
                    // Submits both bounds together; the report reloads once for the pair.
                    editFilterDialog.SubmitValueOnPropertyGrid();
                    reportViewerPart.WaitUntilSpinnerGone();
                    editFilterDialog.PropertyGrid.IsPropertyGridClosed();
                    // The range 5.1–6.1 keeps Maya Mills and Alan Marsh and leaves out Samir Kent.
                    var expectedBlurbRows = new[] {
                    "Age:25, Date of birth:1/1/1992 5:34:08 PM,First name: Maya,last name:Mills,Is married: False.",
                    "Age:27, Date of birth:1/1/1992 5:40:19 PM,First name: Alan,last name:Marsh,Is married: False."
                };
                    reportViewerPart.WaitUntilSpinnerGone();
                    reportViewerPart.ReportViewer.BlurbView.AssertExpectedRowValues(expectedBlurbRows, "Fail: Expected Filtered data not loaded in RichTextview", 2);
                

                //Changing to Cell Layout mode  and checking data
                CommonReportViewTest.SwitchViewMode(ReportViewMode.Cells, reportViewerPart);
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.CellView.IsViewLoaded(), "Fail: Layout view is not loaded");
                // The Cells view puts each field on its own line, joined by \r\n, and shows the
                // time only to the minute (5:34 PM), while Blurb shows seconds (5:34:08 PM).
                var expectedCellvalues = new[] { "25\r\n1/1/1992 5:34 PM\r\nMaya\r\nMills\r\nFalse", "27\r\n1/1/1992 5:40 PM\r\nAlan\r\nMarsh\r\nFalse" };
                reportViewerPart.ReportViewer.CellView.AssertExpectedRowValues(expectedCellvalues, "Fail: Filtered layout value is incorrect", 2);
                //Changing report view mode  to Text view and
                CommonReportViewTest.SwitchViewMode(ReportViewMode.Text, reportViewerPart);
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.TextView.IsViewLoaded(), "Fail TextList view is not loaded");
                // The Text view joins the same fields with single spaces and keeps the seconds.
                var expectedTextValues = new[] { "25 1/1/1992 5:34:08 PM Maya Mills False", "27 1/1/1992 5:40:19 PM Alan Marsh False" };
                reportViewerPart.ReportViewer.TextView.AssertExpectedRowValues(expectedTextValues, "Fail: TextList view is not loaded", 2);
                //Changing ReportView mode to GridView
                CommonReportViewTest.SwitchViewMode(ReportViewMode.Grid, reportViewerPart);
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsViewLoaded(), "Fail:Grid view is not loaded");
                // Grid shows the same two rows; only the first names are compared.
                var expectedGridValues = new[] { "Maya", "Alan" };
                reportViewerPart.ReportViewer.GridView.AssertColumnValues("First Name", 2, expectedGridValues, "Fail : First Name Column values are not matching when no runtime filter is applied", 5, false);
                //Changing the filter and checking data in the Grid mode 
                var gridFilterDialog = reportViewerPart.ReportViewer.ReportHeader.ClickOnGridFilter();
                var toFilter = gridFilterDialog.PropertyGrid.GetEditorByDataLabel<DigitsEditor>("To");
                var fromFilter = gridFilterDialog.PropertyGrid.GetEditorByDataLabel<DigitsEditor>("From");
                // Both bounds are cleared before either is typed, so neither field mixes an old
                // and a new value.
                fromFilter.Clear();
                toFilter.Clear();
                // The test expects no row in the range 7–8, so every view after this should show
                // the no-data state.
                fromFilter.Text = "7";
                toFilter.Text = "8";
                gridFilterDialog.Apply();
                    reportViewerPart.WaitUntilSpinnerGone();
                    // Asserts the no-data state directly instead of reading rows.
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.HasNoDataWithWait(5), "Fail: Incorrect filter applied, Should show no data");

                //Changing Mode to  Text  and checking no data message 
                CommonReportViewTest.SwitchViewMode(ReportViewMode.Text, reportViewerPart);
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.TextView.IsViewLoaded(), "Fail:Text view is not loaded");
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.TextView.HasNoDataWithWait(5), "Fail: Incorrect filter applied, should show no data");

                //Changing Mode to  Layout based and checking no data message
                CommonReportViewTest.SwitchViewMode(ReportViewMode.Cells, reportViewerPart);
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.CellView.IsViewLoaded(), "Fail: Layout view is not loaded");
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.CellView.HasNoDataWithWait(5), "Fail:Incorrect filter applied, should show no data ");

                //Changing Mode to  Matrix view  and checking no data message
                CommonReportViewTest.SwitchViewMode(ReportViewMode.Matrix, reportViewerPart);
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.MatrixView.IsViewLoaded(), "Fail: Layout view is not loaded");
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.MatrixView.HasNoDataWithWait(5), "Fail:Incorrect filter applied, should show no data ");
            }
                finally
                {
                    // The header reset runs on every exit path, followed by a wait for the page
                    // spinner.
                    reportViewerPart.ReportViewer.ReportHeader.CheckReportHeaderDialogAndReset();
                    page.WaitUntilSpinnerGone();
                }
            });
        }

        /// <summary>
        /// Uses another page and part, whose calculated column combine_text_fields holds first and
        /// last name together. Each round resets the runtime filter to five rows, types a Starts
        /// With prefix, and checks the rows in the current view. The prefixes are s, m, a and s
        /// again. A lowercase s matches Samir Kent, so the match ignores case. The m and a rounds
        /// also drill into Matrix data cells.
        /// </summary>
        [Test]
        public void StringTypeFilterOnCalculatedColumns()
        {
            // This page differs from the other two tests, and its values differ too (for example,
            // Maya shows 26.00 here).
            var pageName = "FilteringTestOnDifferentViewOnCalculatedColumn";
            WebTestRunner.RunTest(driver =>
            {
                var page = new HomePage(driver, RUNTIME_FILTER_FOLDER_ID, pageName);
                page.WaitForPortalSpinner();

                // A different component ID from the first two tests.
                var reportViewerPart = page.GetComponentByID<ReportViewerPart>("60d1b478-5a96-444d-bfdb-cca83eb384cc");
                // This test starts in Text mode, not Blurb.
                reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Text;
                reportViewerPart.WaitUntilSpinnerGone();

                // This check lies outside the try, so a failure here skips the header reset.
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.IsReportViewerPartLoaded(), "Fail: Report Viewer is not loaded.");

                try
                {
                    // Resets first, so the row counts below do not depend on a filter left over
                    // from an earlier run.
                    reportViewerPart.ReportViewer.RuntimeFilter.ClickOnResetLink();
                    reportViewerPart.ReportViewer.WaitUntilSpinnerGone();

                    // The interpolated message is built before Assert runs, so NumberOfRows is
                    // read even when the count matches.
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.TextView.IsNumberOfRowsMatched(5), 
                        $"Fail: Total number of rows count does not match Expected: '5' and Actual: {reportViewerPart.ReportViewer.TextView.NumberOfRows}.");

                    // The full unfiltered report has five rows in this order; the later
                    // expectations are subsets of it.
                    var expectedRows = new[]
                    {
                        "Maya Mills 26.00 2.75 No",
                        "Samir Kent 23.00 3.10 No",
                        "Alan Reed 31.00 2.90 Yes",
                        "Abel Marsh 31.00 2.55 Yes",
                        "Alan Marsh 28.00 3.00 No"
                    };
                    reportViewerPart.ReportViewer.TextView.AssertExpectedRowValues(expectedRows, "Fail: Text view: Data does not match, after clicking on Reset Button", 10);

                    reportViewerPart.ReportViewer.RuntimeFilter.ClickOnEditLink();

                    var editFilterDialog = reportViewerPart.ReportViewer.RuntimeFilter.GetEditFiltersDialog("Runtime Editable Filters");

                    // The editor is looked up by a label that combines the column name and the
                    // operator.
                    var combineTextField = editFilterDialog.PropertyGrid.GetEditorByDataLabel<StringEditor>("combine_text_fields Starts With");
                    // Among the five names, only Samir Kent starts with s.
                    combineTextField.Text = "s";

                    editFilterDialog.SubmitValueOnPropertyGrid();

                    // Here the dialog closing is asserted, unlike in the two earlier tests.
                    FrameworkUnitTestAssertion.Assert(editFilterDialog.PropertyGrid.IsPropertyGridClosed(), "Fail: Property Grid is not closed,after clicking on filter button.");

                    reportViewerPart.WaitUntilSpinnerGone();

                    // One row is expected: Samir Kent.
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.TextView.IsNumberOfRowsMatched(1), 
                        $"Fail: Total number of rows count does not match on 'text view' after applying filter on 'combine_text_fields Starts With' Expected: '1' and Actual: {reportViewerPart.ReportViewer.TextView.NumberOfRows}.");

                    // The same single row is reused below as the expected Blurb row, so Blurb and
                    // Text give the same row string for this report.
                    var expectedFilterRows = new[] { "Samir Kent 23.00 3.10 No" };
                    reportViewerPart.ReportViewer.TextView.AssertExpectedRowValues(expectedFilterRows, 
                        "Fail: Text view: Data does not match, after applying filter on 'combine_text_fields Starts With'.", 10);

                    // The s filter set in Text mode should carry over to Grid.
                    CommonReportViewTest.SwitchViewMode(ReportViewMode.Grid, reportViewerPart);

                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsViewLoaded(), 
                        "Fail: Report viewer mode is not switched to GridView.");

                    reportViewerPart.ReportViewer.GridView.AssertColumnValues("combine_text_fields", 0, new[] { "Samir Kent" }, 
                        "Fail: Row data does not match on gridView, when applying filter on text view and switching to GridView", 5, false);

                    // The filter carries over to Blurb as well.
                    CommonReportViewTest.SwitchViewMode(ReportViewMode.Blurb, reportViewerPart);

                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.BlurbView.IsViewLoaded(), 
                        "Fail: Report Viewer is not switched to RichText mode.");

                    reportViewerPart.ReportViewer.BlurbView.AssertExpectedRowValues(expectedFilterRows, 
                        "Fail: Row data does not match on Rich Text View, when applying filter on text view and switching to 'Rich Text View'.", 10);

                    // Reset restores all five rows before the next prefix is applied.
                    reportViewerPart.ReportViewer.RuntimeFilter.ClickOnResetLink();
                    reportViewerPart.ReportViewer.WaitUntilSpinnerGone();

                    // NumberOfRowsWithWait returns a bool that Assert checks.
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.BlurbView.NumberOfRowsWithWait(5), 
                        $"Fail: Total number of rows count does not match Expected: '5' and Actual: {reportViewerPart.ReportViewer.BlurbView.NumberOfRows}.");

                    reportViewerPart.ReportViewer.RuntimeFilter.ClickOnEditLink();

                    editFilterDialog = reportViewerPart.ReportViewer.RuntimeFilter.GetEditFiltersDialog("Runtime Editable Filters");

                    combineTextField = editFilterDialog.PropertyGrid.GetEditorByDataLabel<StringEditor>("combine_text_fields Starts With");
                    // m matches only Maya Mills; Abel Marsh and Alan Marsh start with A, so they
                    // do not match.
                    combineTextField.Text = "m";

                    editFilterDialog.SubmitValueOnPropertyGrid();

                    FrameworkUnitTestAssertion.Assert(editFilterDialog.PropertyGrid.IsPropertyGridClosed(), "Fail: Property Grid is not closed,after clicking on filter button.");
                   
                    reportViewerPart.WaitUntilSpinnerGone();

                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.BlurbView.NumberOfRowsWithWait(1), 
                        $"Fail: Total number of rows count does not match on 'Rich Text view' after applying filter on 'combine_text_fields Starts With' Expected: '1' and Actual: {reportViewerPart.ReportViewer.BlurbView.NumberOfRows}.");

                    expectedFilterRows = new[] { "Maya Mills 26.00 2.75 No" };
                    reportViewerPart.ReportViewer.BlurbView.AssertExpectedRowValues(expectedFilterRows, 
                        "Fail: Row data does not match on Rich Text View, when applying filter on 'Rich Text View'.", 10);

                    // Switching to Matrix with the m filter still in effect.
                    CommonReportViewTest.SwitchViewMode(ReportViewMode.Matrix, reportViewerPart);

                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.MatrixView.IsViewLoaded(), 
                        "Fail: RichText mode is not in switched to Matrix view.");

                    // The first data cell is expected to read 1 while only Maya Mills remains.
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.MatrixView.GetCellValue(0, 0) == "1", 
                        "Fail: Matrix view Data on cell(0,0) not matched with Expected value: '1'.");

                    // Clicking a data cell opens a drill dialog; its expected title joins the
                    // row's values with " > " and ends with "x All Dimension data".
                    reportViewerPart.ReportViewer.MatrixView.ClickOnDataCell(0, 0);
                    var firstDrillDialog = new DrillReportDialog(page, "Maya Mills > 26.00 > 2.75 > No x All Dimension data");

                    // The drill dialog has its own viewer part, switched to Grid here without
                    // changing the main part's mode.
                    firstDrillDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
                    firstDrillDialog.ReportViewerPart.GridView.AssertColumnValues("combine_text_fields", 0, new[] { "Maya Mills" }, 
                        $"Fail: combine_text_fields column is not matching with, Expected:'Maya Mills' and Actual {firstDrillDialog.ReportViewerPart.GridView.GetCellValuesByColumnName("combine_text_fields", 0, false)}", 10, false);

                    // The drill dialog is closed and its closing confirmed before the main part is
                    // used again.
                    firstDrillDialog.Close();
                    FrameworkUnitTestAssertion.Assert(firstDrillDialog.IsDialogClosed(), "Fail: Drill dialog is not closed.");

                    // Reset, then a new prefix.
                    reportViewerPart.ReportViewer.RuntimeFilter.ClickOnResetLink();
                    reportViewerPart.ReportViewer.WaitUntilSpinnerGone();

                    reportViewerPart.ReportViewer.RuntimeFilter.ClickOnEditLink();

                    editFilterDialog = reportViewerPart.ReportViewer.RuntimeFilter.GetEditFiltersDialog("Runtime Editable Filters");

                    combineTextField = editFilterDialog.PropertyGrid.GetEditorByDataLabel<StringEditor>("combine_text_fields Starts With");
                    // a matches three rows: Alan Reed, Abel Marsh and Alan Marsh, as the Cells
                    // expectation below shows.
                    combineTextField.Text = "a";

                    editFilterDialog.SubmitValueOnPropertyGrid();

                    FrameworkUnitTestAssertion.Assert(editFilterDialog.PropertyGrid.IsPropertyGridClosed(), "Fail: Property Grid is not closed,after clicking on filter button.");

                    reportViewerPart.WaitForPortalSpinner();

                    // This cell is expected to drill into Alan Marsh, the third of the three rows
                    // left by the a filter.
                    reportViewerPart.ReportViewer.MatrixView.ClickOnDataCell(0, 2);

                    var secondDrillDialog = new DrillReportDialog(page, "Alan Marsh > 28.00 > 3.00 > No x All Dimension data");

                    // Here the drill dialog is asserted to be open before its part is used.
                    FrameworkUnitTestAssertion.Assert(secondDrillDialog.IsDialogDisplayed(), "Fail: Drill dialog has not opened, after clicking on Cell(0, 2).");

                    // Again, only the drill dialog's own part is switched to Grid.
                    secondDrillDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
                    secondDrillDialog.ReportViewerPart.GridView.AssertColumnValues("combine_text_fields", 0, new[] { "Alan Marsh" }, 
                        $"Fail: combine_text_fields column is not matching with, Expected:'Alan Marsh' and Actual {secondDrillDialog.ReportViewerPart.GridView.GetCellValuesByColumnName("combine_text_fields", 0, false)}", 10, false);

                    secondDrillDialog.Close();
                    FrameworkUnitTestAssertion.Assert(secondDrillDialog.IsDialogClosed(), "Fail: Drill dialog is not closed,after clicking on close button.");

                    // The a filter is still active, so Cells should list all three matching rows.
                    CommonReportViewTest.SwitchViewMode(ReportViewMode.Cells, reportViewerPart);

                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.CellView.IsViewLoaded(), "Fail: Layout based view is not loaded.");

                    // The Cells view shows the number as an integer ("31") where Text shows
                    // "31.00", with each field on its own line.
                    var cellBasedExpectedRows = new[] {
                        "Alan Reed\r\n31\r\n2.90\r\nYes",
                        "Abel Marsh\r\n31\r\n2.55\r\nYes",
                        "Alan Marsh\r\n28\r\n3.00\r\nNo"
                    };
                    reportViewerPart.ReportViewer.CellView.AssertExpectedRowValues(cellBasedExpectedRows,
                        $"Fail: value is not matched after switching view mode.", 2);

                    // Reset in Cells mode should bring back all five rows.
                    reportViewerPart.ReportViewer.RuntimeFilter.ClickOnResetLink();
                    reportViewerPart.ReportViewer.WaitUntilSpinnerGone();

                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.CellView.NumberOfRowsWithWait(5), 
                        $"Fail: Total number of rows count does not match Expected: '5' and Actual: {reportViewerPart.ReportViewer.CellView.NumberOfRows}.");

                    reportViewerPart.ReportViewer.RuntimeFilter.ClickOnEditLink();

                    editFilterDialog = reportViewerPart.ReportViewer.RuntimeFilter.GetEditFiltersDialog("Runtime Editable Filters");

                    combineTextField = editFilterDialog.PropertyGrid.GetEditorByDataLabel<StringEditor>("combine_text_fields Starts With");
                    // s again, this time applied while in Cells mode, so Samir Kent is the only
                    // expected row.
                    combineTextField.Text = "s";

                    editFilterDialog.SubmitValueOnPropertyGrid();

                    // Waits for the portal spinner before checking that the dialog closed, then
                    // waits for the part's spinner before counting rows.
                    reportViewerPart.WaitForPortalSpinner();

                    FrameworkUnitTestAssertion.Assert(editFilterDialog.PropertyGrid.IsPropertyGridClosed(), "Fail: Property Grid is not closed,after clicking on filter button.");

                    reportViewerPart.WaitUntilSpinnerGone();

                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.CellView.NumberOfRowsWithWait(1), 
                        $"Fail: Total number of rows count does not match on 'Layout Based view' after applying filter on 'combine_text_fields Starts With' Expected: '1' and Actual: {reportViewerPart.ReportViewer.CellView.NumberOfRows}.");

                    // Cells form of the Samir Kent row: name, age 23, 3.10 and No on separate
                    // lines.
                    var cellBasedExpectedFilteredRows = new[] { "Samir Kent\r\n23\r\n3.10\r\nNo" };
                    reportViewerPart.ReportViewer.CellView.AssertExpectedRowValues(cellBasedExpectedFilteredRows,
                        "Fail: Layout Based view: Data does not match, after applying filter on 'combine_text_fields Starts With'.", 10);
                }
                finally
                {
                    // The header reset runs whatever the outcome, followed by a wait for the page
                    // spinner.
                    reportViewerPart.ReportViewer.ReportHeader.CheckReportHeaderDialogAndReset();
                    page.WaitUntilSpinnerGone();
                }
            });
        }
    }
}
