/*
 * Four browser tests check runtime filters on report viewer parts, each running inside
 * WebTestRunner.RunTest with a driver that backs every page model. Each test opens a page through
 * HomePage, finds ReportViewerPart components by id and sets ReportViewMode to match the view it
 * will read. It then opens a filter editor, types a value, submits and asserts which rows remain.
 * The date test first rewrites created and modified dates in a database table so its "within X
 * days" filters have known inputs, and writes the saved dates back afterwards. The string and
 * integer tests share one report and its three seeded rows, and switch views to confirm an applied
 * filter carries across blurb, text, cells, grid and matrix. The try/finally tests reset the
 * report header dialog in finally so later tests start from an unfiltered report.
 */
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;
using JaltaTec.UnitTests.Web.PageModels.Report;
using JaltaTec.UnitTests.Web.PageModels.Tests.Report;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using System;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.ReportViewer
{
    public partial class ReportRuntimeFiltersTest : BaseUnitTest
    {
        #region --EditedAndCreatedWithinXDaysFilters Setup--
        
        /// <summary>
        /// Checks the "Created within X days" and "Edited within X days" grid filters against two
        /// rows whose dates are moved back by a known number of days.
        /// </summary>
        [Test]
        public void EditedAndCreatedWithinXDaysFilters()
        {
            WebTestRunner.RunTest(driver =>
            {
                // Ids of the two rows whose dates are changed; the same ids are used both in the
                // update statements and in the entity lookups below.
                var newBike = "7be67fcb-f183-11e9-9c4e-e0d55e923878";
                var olderBike = "b71f5bf5-f183-11e9-9c4e-e0d55e923878";
                // The entities are loaded before any update runs, so their CreatedOnDate and
                // ModifiedDate still hold the original values that the finally block writes back.
                var olderBikeEntity = AbstractEntity.GetEntityById(olderBike); 
                var newBikeEntity = AbstractEntity.GetEntityById(newBike);

                // DynamicORM issues raw update statements here, bypassing the entity layer, to set
                // date columns directly.
                var dynORM = new  DynamicORM();
                var tableName = "UnitTests_UITesting_FormControls_SilverMultiSelectDropDown_SuperBikes" ;
                // Moves the older row's creation date 7 days back, so it falls outside a 5-day
                // window: now minus 7 days is earlier than now minus 5 days. The date text is
                // built from DateTime's default string form.
                dynORM.RunUpdateQuery(@"update " + tableName + @" set created_on_date ='" + DateTime.Now.AddDays(-7) + @"' where id ='" + olderBike + "'");
                // Moves the newer row's modification date 5 days back, which lies inside the 6-day
                // edit window applied to the second report further down.
                dynORM.RunUpdateQuery(@"update " + tableName + @" set modified_date ='" + DateTime.Now.AddDays(-5) + @"' where id ='" + newBike + "'");

                // Opens the page that holds both filter reports, identified by folder id and page
                // name.
                var homePage = new HomePage(driver, "707c579a-e685-11e9-9c41-e0d55e923878", "PageWithRuntimeReportEntityFilter");
                // Each ReportViewerPart is set to Grid mode before any GridView call, so the page
                // model reads the grid rendering of that report.
                var updatedOnDateILtInputRep = homePage.GetComponentByID<ReportViewerPart>("457b95f6-d22c-45e8-9285-7e5b0351d892");
                updatedOnDateILtInputRep.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                var createdOnDateGtInputRep = homePage.GetComponentByID<ReportViewerPart>("c42eb6d6-6f65-4d2e-91a0-6df0e0ae7745");
                createdOnDateGtInputRep.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                try
                {
                    // The first report must show its unfiltered grid with a single expected model
                    // before the creation filter is applied.
                    FrameworkUnitTestAssertion.Assert(updatedOnDateILtInputRep.ReportViewer.GridView.IsViewLoaded(),
                        $"Fail: reportViewerPart is not loaded with default grid view.");
                    var expectedColValue = new[] { "Z125 Pro" };
                    updatedOnDateILtInputRep.ReportViewer.GridView.AssertColumnValues("Bike Model", 0, expectedColValue, "", 5);
                    // ClickOnGridFilter opens the filter dialog and returns it; its property grid
                    // exposes one editor per filter label.
                    var gridFilterPropertyGrid = updatedOnDateILtInputRep.ReportViewer.ReportHeader.ClickOnGridFilter();
                    var createdOnDateTextBox = gridFilterPropertyGrid.PropertyGrid.GetEditorByDataLabel<DigitsEditor>("Created within X days - Days");
                    // The editor is cleared before the digits are typed, so it holds only the new
                    // value.
                    createdOnDateTextBox.Clear();
                    createdOnDateTextBox.Text = "5";
                    // Apply submits the filter. The page spinner and the viewer spinner are both
                    // waited on before the empty-data check, so the check does not read the grid
                    // while it reloads.
                    gridFilterPropertyGrid.Apply();
                    homePage.WaitUntilSpinnerGone();
                    updatedOnDateILtInputRep.ReportViewer.WaitUntilSpinnerGone();
                    // With a 5-day creation window, the row created 7 days ago is excluded and the
                    // grid is expected to be empty.
                    FrameworkUnitTestAssertion.Assert(updatedOnDateILtInputRep.ReportViewer.GridView.HasNoDataWithWait(2),
                        $"Fail: report viewer expected to have no data",10);

                    // The second report starts with three models before the edit filter is set.
                    FrameworkUnitTestAssertion.Assert(createdOnDateGtInputRep.ReportViewer.GridView.IsViewLoaded(),
                        $"Fail: reportViewerPart is not loaded with default grid view.");
                    expectedColValue = new[] { "Z125 Pro", "SCR 950", "SuperSport"};
                    createdOnDateGtInputRep.ReportViewer.GridView.AssertColumnValues("Bike Model", 0, expectedColValue,
                        "Fail :report viewer does not expected data after applying 'Edited within X days - Days' with '1' value.");
                    // The dialog variable is reused for the second report's own filter dialog.
                    gridFilterPropertyGrid = createdOnDateGtInputRep.ReportViewer.ReportHeader.ClickOnGridFilter();
                    var modifiedDateTextBox = gridFilterPropertyGrid.PropertyGrid.GetEditorByDataLabel<DigitsEditor>("Edited within X days - Days");
                    modifiedDateTextBox.Clear();
                    // A 6-day edit window takes in the row modified 5 days ago, so the expected
                    // list grows from three models to four.
                    modifiedDateTextBox.Text = "6";
                    gridFilterPropertyGrid.Apply();
                    expectedColValue = new[] { "Z125 Pro", "Rebel 300/500", "SCR 950", "SuperSport"};
                    createdOnDateGtInputRep.ReportViewer.GridView.AssertColumnValues("Bike Model", 0, expectedColValue,
                        "Fail :report viewer does not expected data after applying 'Edited within X days - Days' with '1' value.",10);
                }
                finally
                {
                    // Restores the dates captured before the updates, so other tests that read
                    // this table see the original values whether the assertions passed or failed.
                    dynORM.RunUpdateQuery(@"update " + tableName + @" set modified_date ='" + newBikeEntity.ModifiedDate + @"' where id ='" + newBike + "'");
                    dynORM.RunUpdateQuery(@"update " + tableName + @" set created_on_date ='" + olderBikeEntity.CreatedOnDate + @"' where id ='" + olderBike + "'");
                    // Both reports have their header dialog reset so no filter value persists for
                    // the next run.
                    updatedOnDateILtInputRep.ReportViewer.ReportHeader.CheckReportHeaderDialogAndReset();
                    createdOnDateGtInputRep.ReportViewer.ReportHeader.CheckReportHeaderDialogAndReset();
                    homePage.WaitUntilSpinnerGone();
                    // The variable is then pointed at a third report part on the page, and that
                    // part is set to Grid mode.
                    updatedOnDateILtInputRep = homePage.GetComponentByID<ReportViewerPart>("4e79fbb2-9a34-40a9-b2d0-2f64071466e6");
                    updatedOnDateILtInputRep.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                }
            });
        }
        #endregion EditedAndCreatedWithinXDaysFilters

        #region --OverrideRunTimeFilterDialogTitle StartUp--

        /// <summary>
        /// Runs a report from a list and checks that its runtime filter dialog opens under a custom
        /// title instead of the default one.
        /// </summary>
        [Test]
        public void OverrideRunTimeFilterDialogTitle()
        {
            WebTestRunner.RunTest(driver =>
            {
                // RUNTIME_FILTER_FOLDER_ID and LIST_PAGE are shared by the tests in this class to
                // reach the runtime filter list page.
                var homePage = new HomePage(driver,RUNTIME_FILTER_FOLDER_ID, LIST_PAGE );
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(10));
                // The list report holds one row per report; grid mode is needed because the row
                // action is read from the grid.
                var runtimeFilterListReport = homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
                runtimeFilterListReport.ReportViewer.ReportViewMode = ReportViewMode.Grid;

                homePage.WaitUntilSpinnerGone();
                var reportName = "OverrideRunTimeFilterDialogTitle";
                // Finds the row whose name matches the report name and runs its "Run Report"
                // action, which opens the report in a dialog.
                runtimeFilterListReport.ReportViewer.GridView.ExecuteActionForRow(reportName, "Run Report");

                homePage.WaitForPortalSpinner();

                // The dialog page model is bound by the same report name that was clicked.
                var runtimeFilterReport = new RunReportDialog(homePage, reportName);
                homePage.WaitUntilSpinnerGone();
                runtimeFilterReport.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;
                FrameworkUnitTestAssertion.Assert(runtimeFilterReport.ReportViewerPart.IsReportViewerPartLoaded(), $"'{reportName}' report not loaded");
                FrameworkUnitTestAssertion.Assert(runtimeFilterReport.ReportViewerPart.GridView.IsViewLoaded(), $@"Report not loaded with Grid View");
                // The report is expected to show exactly 3 rows within the 10-second wait.
                FrameworkUnitTestAssertion.Assert(runtimeFilterReport.ReportViewerPart.GridView.MatchDataRowsCountWithWait(3, TimeSpan.FromSeconds(10)),
                    $"Fail: Data row count does not match");
                // Six columns are expected in this order, one for each filter editor looked up
                // below.
                var columnNames = new[] { "First Name", "Height", "Is Married", "Age", "Date of Birth", "combine_text_fields" };
                runtimeFilterReport.ReportViewerPart.GridView.AssertExpectedColumnNames(columnNames, $"Fail: Column names from loaded report is not matching with expected values");
                // The configuration icon opens the header menu, LoadView switches the browser to
                // blurb, and a second click follows. ReportViewMode is then set so the page model
                // matches the view now shown.
                runtimeFilterReport.ReportViewerPart.ReportHeader.ClickOnConfigurationIcon();
                runtimeFilterReport.ReportViewerPart.ReportHeader.LoadView(ReportViewMode.Blurb);
                runtimeFilterReport.ReportViewerPart.ReportHeader.ClickOnConfigurationIcon();
                runtimeFilterReport.ReportViewerPart.ReportViewMode = ReportViewMode.Blurb;
                runtimeFilterReport.ReportViewerPart.WaitUntilSpinnerGone();
                // The runtime filter panel is read from the blurb view, and it must be both loaded
                // and displayed before its edit link is clicked.
                FrameworkUnitTestAssertion.Assert(runtimeFilterReport.ReportViewerPart.RuntimeFilter.IsLoaded(),"Runtime editable filters not loaded on the report dialog");
                FrameworkUnitTestAssertion.Assert(runtimeFilterReport.ReportViewerPart.RuntimeFilter.IsDisplayed(),"Runtime editable filters is not displayed on the report dialog");
                runtimeFilterReport.ReportViewerPart.RuntimeFilter.ClickOnEditLink();
                runtimeFilterReport.WaitUntilSpinnerGone();
                // The dialog is found by the overridden title "Custom RTF Dialog Title", whereas
                // the other tests use "Runtime Editable Filters".
                var fitlerDialog = runtimeFilterReport.ReportViewerPart.RuntimeFilter.GetEditFiltersDialog("Custom RTF Dialog Title");
                // Each label is requested with an editor type that fits the column's data: string,
                // digits, date or bool.
                var firstNameContains = fitlerDialog.PropertyGrid.GetEditorByDataLabel<StringEditor>("First Name Contains");
                var ageGTE = fitlerDialog.PropertyGrid.GetEditorByDataLabel<DigitsEditor>("Age Greater Than");
                var heightGTE = fitlerDialog.PropertyGrid.GetEditorByDataLabel<DigitsEditor>("Height Greater Than");
                var dobGT = fitlerDialog.PropertyGrid.GetEditorByDataLabel<DateEditor>("Date of Birth Greater Than");
                var isMarriedEq = fitlerDialog.PropertyGrid.GetEditorByDataLabel<BoolEditor>("Is Married Equals");
                var combineTxtContains = fitlerDialog.PropertyGrid.GetEditorByDataLabel<StringEditor>("combine_text_fields Contains");
            });
        }
        #endregion--OverrideRunTimeFilterDialogTitle--

        #region--StringFilterTest StartUp--

        /// <summary>
        /// Applies text filters ("Contains", "Starts With") to the seeded report and checks the
        /// result in several view modes, including values that match no row.
        /// </summary>
        [Test]

        public void StringFilterTest()
        {
            var pageName = "OldRuntimeFilterTestPage";
            WebTestRunner.RunTest(driver =>
            {
                var homePage = new HomePage(driver, RUNTIME_FILTER_FOLDER_ID, pageName);
                homePage.WaitForPortalSpinner();
                // The same report component is used by IntegerFilterTest, and both tests expect
                // the same three seeded rows.
                var runtimeFilterString = homePage.GetComponentByID<ReportViewerPart>("b0c72177-f896-4243-88a7-f43551edb157");
                runtimeFilterString.ReportViewer.ReportViewMode = ReportViewMode.Blurb;
                try
                {
                    // The unfiltered blurb rows; each row's blurb text is compared against these
                    // strings.
                    var expectedData = new string[]{"Age:25, Date of birth:1/1/1992 5:34:08 PM,First name: Laura,last name:Moss,Is married: False.",
                                     "Age:22, Date of birth:11/11/1995 5:42:52 PM,First name: Simon,last name:Kerr,Is married: False.",
                                     "Age:27, Date of birth:1/1/1992 5:40:19 PM,First name: Daniel,last name:Hart,Is married: False."};
                    runtimeFilterString.WaitUntilSpinnerGone();
                    runtimeFilterString.ReportViewer.BlurbView.AssertExpectedRowValues(expectedData, "Data inside RuntimeFilter report Does not Match , After changing Mode at runtime. ", 2);
                    runtimeFilterString.ReportViewer.RuntimeFilter.ClickOnEditLink();
                    // GetEditFiltersDialog finds the dialog by its default title.
                    var editFilterDialog = runtimeFilterString.ReportViewer.RuntimeFilter.GetEditFiltersDialog("Runtime Editable Filters");
                    var firstNameContains = editFilterDialog.PropertyGrid.GetEditorByDataLabel<StringEditor>("First Name Contains");
                    // A first-name "Contains" value that matches only one seeded row leaves a
                    // single row in the blurb.
                    firstNameContains.Text = "Simon";
                    editFilterDialog.SubmitValueOnPropertyGrid();
                    editFilterDialog.PropertyGrid.IsPropertyGridClosed();
                    runtimeFilterString.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(runtimeFilterString.ReportViewer.BlurbView.HasExpectedRowsValue("Age:22, Date of birth:11/11/1995 5:42:52 PM,First name: Simon,last name:Kerr,Is married: False."),
                        "Fail : Data inside blurb View Does not Match, when runtime filter applied.");
                    // Switching to text view keeps the applied filter, so the same single row
                    // appears in text form with its fields separated by spaces.
                    CommonReportViewTest.SwitchViewMode(ReportViewMode.Text, runtimeFilterString);
                    FrameworkUnitTestAssertion.Assert(runtimeFilterString.ReportViewer.TextView.IsViewLoaded(), "Fail: Report as TextView is not loaded after changing mode at runtime.");
                    FrameworkUnitTestAssertion.Assert(runtimeFilterString.ReportViewer.TextView.HasExpectedRowsValue("22 11/11/1995 5:42:52 PM Simon Kerr False"),
                        "Fail: Data inside Textview does not match when runtime filtering is done.");
                    // The reset link clears the runtime filter, and all three rows come back in
                    // text view.
                    runtimeFilterString.ReportViewer.RuntimeFilter.ClickOnResetLink();
                    runtimeFilterString.ReportViewer.WaitUntilSpinnerGone();
                    var expectedResetData = new string[] { "25 1/1/1992 5:34:08 PM Laura Moss False",
                                         "22 11/11/1995 5:42:52 PM Simon Kerr False",
                                         "27 1/1/1992 5:40:19 PM Daniel Hart False"};
                    runtimeFilterString.ReportViewer.TextView.AssertExpectedRowValues(expectedResetData, "Fail: Does not match the expected data as reset did not occur correctly", 2);
                    runtimeFilterString.ReportViewer.RuntimeFilter.ClickOnEditLink();
                    var textViewFilterDialog = runtimeFilterString.ReportViewer.RuntimeFilter.GetEditFiltersDialog("Runtime Editable Filters");
                    var lastNameStartsName = textViewFilterDialog.PropertyGrid.GetEditorByDataLabel<StringEditor>("Last Name Starts With");
                    // Only one of the three seeded last names begins with "K", so one row is
                    // expected.
                    lastNameStartsName.Text = "K";
                    textViewFilterDialog.SubmitValueOnPropertyGrid();
                    textViewFilterDialog.PropertyGrid.IsPropertyGridClosed();
                    runtimeFilterString.WaitUntilSpinnerGone();
                    var expectedLayoutData = new string[] { "22 11/11/1995 5:42:52 PM Simon Kerr False" };
                    runtimeFilterString.ReportViewer.TextView.AssertExpectedRowValues(expectedLayoutData, "Fail: Does not match the expected data as reset did not occur correctly",5);
                    // The cells view is chosen through the header menu; ReportViewMode is then set
                    // so the page model reads the CellView.
                    runtimeFilterString.ReportViewer.ReportHeader.ClickOnConfigurationIcon();
                    runtimeFilterString.ReportViewer.ReportHeader.LoadView(ReportViewMode.Cells);
                    runtimeFilterString.ReportViewer.ReportHeader.ClickOnConfigurationIcon();
                    runtimeFilterString.ReportViewer.ReportViewMode = ReportViewMode.Cells;
                    runtimeFilterString.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(runtimeFilterString.ReportViewer.CellView.IsViewLoaded(), $"Fail: Layout view is not loaded");
                    // In the cells view, fields are separated by CRLF and the date is shown
                    // without seconds.
                    var expectedLayoutResetData = new string[] { "22\r\n11/11/1995 5:42 PM\r\nSimon\r\nKerr\r\nFalse" };
                    runtimeFilterString.ReportViewer.CellView.AssertExpectedRowValues(expectedLayoutResetData, $"Fail: Does not show expected data", 2);
                    // After a reset, "Z" is applied; none of the seeded last names begins with
                    // "Z", so every view below is expected to be empty.
                    runtimeFilterString.ReportViewer.RuntimeFilter.ClickOnResetLink();
                    runtimeFilterString.WaitUntilSpinnerGone();
                    runtimeFilterString.ReportViewer.RuntimeFilter.ClickOnEditLink();
                    var layoutViewFilterDialog = runtimeFilterString.ReportViewer.RuntimeFilter.GetEditFiltersDialog("Runtime Editable Filters");
                    var lastNameStartsWithLayout = layoutViewFilterDialog.PropertyGrid.GetEditorByDataLabel<StringEditor>("Last Name Starts With");
                    lastNameStartsWithLayout.Text = "Z";
                    layoutViewFilterDialog.SubmitValueOnPropertyGrid();
                    layoutViewFilterDialog.PropertyGrid.IsPropertyGridClosed();
                    runtimeFilterString.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(runtimeFilterString.ReportViewer.CellView.IsViewLoaded(), "Fail: report as CellView is not loaded , after Changing mode at runtime. ");
                    runtimeFilterString.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(runtimeFilterString.ReportViewer.CellView.HasNoDataWithWait(5), "Fail: Expected no rows as filter value is incorrect");
                    // The same empty result is checked in text, grid and matrix views, which shows
                    // that the filter persists across view switches.
                    CommonReportViewTest.SwitchViewMode(ReportViewMode.Text, runtimeFilterString);
                    FrameworkUnitTestAssertion.Assert(runtimeFilterString.ReportViewer.TextView.IsViewLoaded(), $"Fail: Report as TextView is not loaded after changing mode at runtime.");
                    FrameworkUnitTestAssertion.Assert(runtimeFilterString.ReportViewer.TextView.HasNoDataWithWait(5), $"Fail: Expected no rows as filter value is incorrect");
                    CommonReportViewTest.SwitchViewMode(ReportViewMode.Grid, runtimeFilterString);
                    FrameworkUnitTestAssertion.Assert(runtimeFilterString.ReportViewer.GridView.IsViewLoaded(), $"Fail: Report as TextView is not loaded after changing mode at runtime.");
                    runtimeFilterString.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(runtimeFilterString.ReportViewer.GridView.HasNoDataWithWait(20), $"Fail: Expected no rows as filter value is incorrect");
                    CommonReportViewTest.SwitchViewMode(ReportViewMode.Matrix, runtimeFilterString);
                    FrameworkUnitTestAssertion.Assert(runtimeFilterString.ReportViewer.MatrixView.IsViewLoaded(), $"Fail: Report as TextView is not loaded after changing mode at runtime.");
                    FrameworkUnitTestAssertion.Assert(runtimeFilterString.ReportViewer.MatrixView.HasNoDataWithWait(5), $"Fail: Expected no rows as filter value is incorrect");
                }
                finally
                {
                
                    // Resetting through the header dialog returns the shared report to its
                    // unfiltered state for IntegerFilterTest and later runs.
                    runtimeFilterString.ReportViewer.ReportHeader.CheckReportHeaderDialogAndReset();
                    homePage.WaitUntilSpinnerGone();
                }
            });
        }
        #endregion- StringFilterTest--

        #region IntegerFilterTest StartUp
        /// <summary>
        /// Applies an "Age Greater Than" filter to the seeded report and checks the filtered, reset
        /// and empty results across view modes.
        /// </summary>
        [Test]

        public void IntegerFilterTest()
        {
            var pageName = "OldRuntimeFilterTestPage";
            WebTestRunner.RunTest(driver =>
            {
                var homePage = new HomePage(driver, RUNTIME_FILTER_FOLDER_ID, pageName);
                homePage.WaitForPortalSpinner();
                var runtimeFilterNumber = homePage.GetComponentByID<ReportViewerPart>("b0c72177-f896-4243-88a7-f43551edb157");
                runtimeFilterNumber.ReportViewer.ReportViewMode = ReportViewMode.Blurb;
                try
                {
                    // The ages in the seeded rows are 25, 22 and 27.
                    var expectedBlurbData = new string[]{"Age:25, Date of birth:1/1/1992 5:34:08 PM,First name: Laura,last name:Moss,Is married: False.",
                                     "Age:22, Date of birth:11/11/1995 5:42:52 PM,First name: Simon,last name:Kerr,Is married: False.",
                                     "Age:27, Date of birth:1/1/1992 5:40:19 PM,First name: Daniel,last name:Hart,Is married: False."};
                    runtimeFilterNumber.WaitUntilSpinnerGone();
                    runtimeFilterNumber.ReportViewer.BlurbView.AssertExpectedRowValues(expectedBlurbData, "Fail: Expected data not loaded in RichTextview", 2);
                    runtimeFilterNumber.ReportViewer.RuntimeFilter.ClickOnEditLink();
                    var editFilterDialog = runtimeFilterNumber.ReportViewer.RuntimeFilter.GetEditFiltersDialog("Runtime Editable Filters");
                    var ageGT = editFilterDialog.PropertyGrid.GetEditorByDataLabel<DigitsEditor>("Age Greater Than");
                    // A strict "greater than 25" keeps only the row with age 27; 25 itself is
                    // excluded, so one row is expected.
                    ageGT.Text = "25";
                    editFilterDialog.SubmitValueOnPropertyGrid();
                    runtimeFilterNumber.WaitUntilSpinnerGone();
                    editFilterDialog.PropertyGrid.IsPropertyGridClosed();
                    var expectedFilteredBlurbData= new string[] { "Age:27, Date of birth:1/1/1992 5:40:19 PM,First name: Daniel,last name:Hart,Is married: False." };
                    runtimeFilterNumber.ReportViewer.BlurbView.AssertExpectedRowValues(expectedFilteredBlurbData,"Fail: Filtered value does not match expected value ",2);
                    // The filter carries over into the cells view, where the single row appears
                    // with CRLF-separated fields and the date without seconds.
                    CommonReportViewTest.SwitchViewMode(ReportViewMode.Cells, runtimeFilterNumber);
                    FrameworkUnitTestAssertion.Assert(runtimeFilterNumber.ReportViewer.CellView.IsViewLoaded(), "Fail: Layout view is not loaded");
                    var expectedLayoutViewData = new string[] { "27\r\n1/1/1992 5:40 PM\r\nDaniel\r\nHart\r\nFalse" };
                    runtimeFilterNumber.ReportViewer.CellView.AssertExpectedRowValues(expectedLayoutViewData, "Fail: Filtered layout value is incorrect", 2);
                    // The reset link brings all three rows back in cells form.
                    runtimeFilterNumber.ReportViewer.RuntimeFilter.ClickOnResetLink();
                    var expectedLayoutResetData = new string[] { "25\r\n1/1/1992 5:34 PM\r\nLaura\r\nMoss\r\nFalse",
                                          "22\r\n11/11/1995 5:42 PM\r\nSimon\r\nKerr\r\nFalse",
                                          "27\r\n1/1/1992 5:40 PM\r\nDaniel\r\nHart\r\nFalse" };
                    runtimeFilterNumber.ReportViewer.CellView.AssertExpectedRowValues(expectedLayoutResetData, "Fail: Reset layout value is incorrect", 2);
                    runtimeFilterNumber.WaitUntilSpinnerGone();
                    runtimeFilterNumber.ReportViewer.RuntimeFilter.ClickOnEditLink();
                    var layoutViewFilterDialog = runtimeFilterNumber.ReportViewer.RuntimeFilter.GetEditFiltersDialog("Runtime Editable Filters");
                    runtimeFilterNumber.WaitUntilSpinnerGone();
                    var ageGreterThan = layoutViewFilterDialog.PropertyGrid.GetEditorByDataLabel<DigitsEditor>("Age Greater Than");
                    // A value of 30 is above every seeded age (the highest is 27), so no rows are
                    // expected in any view.
                    ageGreterThan.Text = "30";
                    layoutViewFilterDialog.SubmitValueOnPropertyGrid();
                    layoutViewFilterDialog.PropertyGrid.IsPropertyGridClosed();
                    runtimeFilterNumber.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(runtimeFilterNumber.ReportViewer.CellView.IsViewLoaded(), "Fail: Layout view is not loaded");
                    runtimeFilterNumber.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(runtimeFilterNumber.ReportViewer.CellView.HasNoDataWithWait(5), "Fail: Expected no rows as filter value is incorrect");
                    // The empty result is confirmed again after switching to text, grid and matrix
                    // views.
                    CommonReportViewTest.SwitchViewMode(ReportViewMode.Text, runtimeFilterNumber);
                    FrameworkUnitTestAssertion.Assert(runtimeFilterNumber.ReportViewer.TextView.IsViewLoaded(), "Fail: Report as TextView is not loaded after changing mode at runtime.");
                    FrameworkUnitTestAssertion.Assert(runtimeFilterNumber.ReportViewer.TextView.HasNoDataWithWait(5), $"Fail: Expected no rows as filter value is incorrect");
                    CommonReportViewTest.SwitchViewMode(ReportViewMode.Grid, runtimeFilterNumber);
                    FrameworkUnitTestAssertion.Assert(runtimeFilterNumber.ReportViewer.GridView.IsViewLoaded(), "Fail: Report as TextView is not loaded after changing mode at runtime.");
                    FrameworkUnitTestAssertion.Assert(runtimeFilterNumber.ReportViewer.GridView.HasNoDataWithWait(5), $"Fail: Expected no rows as filter value is incorrect");
                    CommonReportViewTest.SwitchViewMode(ReportViewMode.Matrix, runtimeFilterNumber);
                    FrameworkUnitTestAssertion.Assert(runtimeFilterNumber.ReportViewer.MatrixView.IsViewLoaded(), $"Fail: Report as TextView is not loaded after changing mode at runtime.");
                    FrameworkUnitTestAssertion.Assert(runtimeFilterNumber.ReportViewer.MatrixView.HasNoDataWithWait(5), $"Fail: Expected no rows as filter value is incorrect");
                }
                finally
                {
                    // The header dialog reset clears the age filter whether or not the assertions
                    // passed.
                    runtimeFilterNumber.ReportViewer.ReportHeader.CheckReportHeaderDialogAndReset();
                    homePage.WaitUntilSpinnerGone();
                }
            });
        }
        #endregion- IntegerFilterTest-
    }
}
