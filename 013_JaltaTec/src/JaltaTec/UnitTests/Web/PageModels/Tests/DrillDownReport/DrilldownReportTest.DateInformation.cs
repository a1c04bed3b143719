/*
 * Checks one UI test scenario for the "DateInformationPage" portal page, which holds two report
 * viewer parts: one showing date parts of three dates and one showing intervals between dates
 * across four rows. Each part is checked in grid view, then switched to matrix view, and its
 * "Total" by "All Dimension" cell is clicked to open a drill-down dialog whose grid must repeat
 * the source values. The first dialog is also refreshed, filtered, grouped and sorted before it is
 * closed; the second is only refreshed. The same expected-value arrays are shared by the source
 * grids and the dialogs. The user's designer row-click setting is changed before the page loads
 * and written back in a finally block.
 */
using System;
using TorveNor.ServiceLayer;
using NUnit.Framework;
using OpenQA.Selenium.Remote;
using TorveNor.Utilities.FrameworkUnitTests;
using TorveNor.ServiceLayer.Services.Portal;
using JaltaTec.UnitTests.Web.PageModels.Report;
using TorveNor.ServiceLayer.Utilities;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.Report.Views;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.DrillDownReport
{
    [TestFixture]
    partial class DrilldownReportTest : BaseUnitTest
    {

        /// <summary>
        /// Test verifies the behaviour of drilling into Gird View & Matrix View section for 'Date Information'
        /// </summary>
        [Test]
        public void GetDateInformationTest()
        {
            // Arrange/Action
            string pageName = "DateInformationPage";
            // The whole scenario runs inside this callback with the driver it is given, and every
            // page model below is built from that driver through the home page.
            WebTestRunner.RunTest((driver) =>
            {
                #region Initial Arrangement
                // The settings object is read for the current user before any page is opened, so
                // the changed row-click action is saved before the portal page renders.
                var designerSettings = PortalSettingsService.Instance.GetDesignerSettings(UserContextHolder.GetCurrent());
                // The current value is kept so the finally block can write it back; without it the
                // user's setting would stay at OpenDialog after this test.
                var originalSetting = designerSettings.RowLeftClickActionType;
                try
                {
                    // The drill steps below build a DrillReportDialog right after clicking a
                    // matrix cell, so the row click action is set to OpenDialog and saved before
                    // the home page is created.
                    designerSettings.RowLeftClickActionType = Welnotec.Components.Page.ReportViewer.GridRowClickActionType.OpenDialog;
                    ModuleSettingsAccessor<TorveNor.Design.DesignerSettings>.SaveSettings();

                    // Opening the home page with the list folder id and page name loads the page
                    // under test; the two report parts are then found on it by component id.
                    HomePage homePage = new HomePage(driver, RVSP_LIST_FOLDER_ID, pageName);
                    // Waiting out the portal spinner first keeps the component lookups below from
                    // running against a page that is still loading.
                    homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(2));
                    
                    // The id fixes which report part on the page is used; the date-part assertions
                    // below only hold for the report behind this id.
                    ReportViewerPart dataInformationReportViewerPart = homePage.GetComponentByID<ReportViewerPart>("6443d09e-941d-41e5-8c14-a792f1680921");
                    // The matrix section below switches the UI with LoadView and then sets this
                    // property as a separate step, so here the property records that grid view is
                    // the one expected to be queried.
                    dataInformationReportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    // The second part, looked up by its own id, supplies the date-interval columns
                    // checked from the "get days between" assertions on.
                    ReportViewerPart chooseDateReportViewerPart = homePage.GetComponentByID<ReportViewerPart>("c38fd290-a09a-4162-bc39-d362719433e2");
                    chooseDateReportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                    #endregion

                    // Date Information Report validations
                    #region Grid View Verificatin
                    /*
                     Get Date about which information need to be captured
                     */
                    FrameworkUnitTestAssertion.Assert(dataInformationReportViewerPart.ReportViewer.IsReportViewerPartLoaded(), $"'{pageName}' Page not loaded");
                    // Grid data is only compared after both the part and its grid view report
                    // loaded, so a load failure shows up with its own message rather than as a
                    // value mismatch.
                    FrameworkUnitTestAssertion.Assert(dataInformationReportViewerPart.ReportViewer.GridView.IsViewLoaded(),"Report View not loaded with Grid View");
                    FrameworkUnitTestAssertion.Assert(chooseDateReportViewerPart.ReportViewer.IsReportViewerPartLoaded(), $"'{pageName}' Page not loaded");
                    // Both parts are checked before any values, because both are used later in the
                    // same run.
                    FrameworkUnitTestAssertion.Assert(chooseDateReportViewerPart.ReportViewer.GridView.IsViewLoaded(), "Report View not loaded with Grid View");

                    string[] expectedGetDateColumnValues = { "28 years", "29 years", "19 years" };
                    // Dates are month/day/year; the three rows below follow the same order, e.g.
                    // 2/2/1990 gives Friday, February and 1990 in the next three arrays.
                    string[] expectedGetDateValuesColumnValues = { "2/2/1990", "3/1/1989", "1/3/1999" };
                    // Index i in each of these arrays belongs to the same row, so changing the
                    // test data means editing all five arrays together.
                    string[] expectedGetDayOfWeekColumnValues = { "Friday", "Wednesday", "Sunday" };
                    string[] expectedGetMonthColumnValues = { "February", "March", "January" };
                    string[] expectedGetYearColumnValues = { "1990", "1989", "1999" };
                    // The second row, the 1989 date, is expected to be blank in this column, while
                    // the other two show their date with a midnight time; the filtering step below
                    // relies on that blank.
                    string[] expectedHideOldDatesColumnValues = { "2/2/1990 12:00 AM", "", "1/3/1999 12:00 AM" };

                    // The second argument is the column position; for this report the checks run
                    // from position 2 ("get date") to 6 ("hide old dates").
                    FrameworkUnitTestAssertion.Assert(dataInformationReportViewerPart.ReportViewer.GridView.ColumnHasExpectedValuesWithWait("get date", 2, expectedGetDateValuesColumnValues, false, true), "Fail : Get date column value does not match with expected value");
                    FrameworkUnitTestAssertion.Assert(dataInformationReportViewerPart.ReportViewer.GridView.ColumnHasExpectedValuesWithWait("get day of week", 3, expectedGetDayOfWeekColumnValues, false, true), "Fail : Get day of week column value does not match with expected value");
                    FrameworkUnitTestAssertion.Assert(dataInformationReportViewerPart.ReportViewer.GridView.ColumnHasExpectedValuesWithWait("get month", 4, expectedGetMonthColumnValues, false, true), "Fail : Get month column value does not match with expected value");
                    FrameworkUnitTestAssertion.Assert(dataInformationReportViewerPart.ReportViewer.GridView.ColumnHasExpectedValuesWithWait("get year", 5, expectedGetYearColumnValues, false, true), "Fail : Get year column value does not match with expected value");
                    // This check expects the empty second entry, so the blank cell must be present
                    // in the grid rather than the row being dropped.
                    FrameworkUnitTestAssertion.Assert(dataInformationReportViewerPart.ReportViewer.GridView.ColumnHasExpectedValuesWithWait("hide old dates", 6, expectedHideOldDatesColumnValues, false, true), "Fail : Hide Old dates column value does not match with expected value");

                    // Four rows here against three in the first report; the row-count checks on
                    // the drill dialogs use 3 and 4 to match.
                    string[] expectedChooseDateGetDaysBetweenValues = { "428", "386", "731","336" };
                    // Each hour value is the day value times 24, e.g. 428 × 24 = 10272 and 731 ×
                    // 24 = 17544.
                    string[] expectedChooseDateGetHoursBetweenColumnValues = { "10272", "9264", "17544","8064" };
                    // Each minute value is hours times 60, e.g. 10272 × 60 = 616320.
                    string[] expectedChooseDateGetMinutesBetweenColumnValues = { "616320", "555840", "1052640","483840" };
                    // Each entry is the matching hours value followed by ":0", e.g. "10272:0" for
                    // the 428-day row.
                    string[] expectedChooseDateGetTimesBetweenColumnValues = { "10272:0", "9264:0", "17544:0","8064:0" };
                    // Each second value is minutes times 60, e.g. 616320 × 60 = 36979200; the
                    // millisecond values below multiply these by 1000.
                    string[] expectedChooseDateGetSecondsBetweenColumnValues = { "36979200", "33350400", "63158400","29030400" };
                    // The largest value, 63158400000, is past the 32-bit integer range, which is
                    // one reason the values are compared as strings.
                    string[] expectedChooseDateGetMillisecondsBetweenColumnValues = { "36979200000", "33350400000", "63158400000","29030400000" };

                    // Positions for the second report run from 2 to 7; these checks do not follow
                    // the order in which the arrays were declared.
                    FrameworkUnitTestAssertion.Assert(chooseDateReportViewerPart.ReportViewer.GridView.ColumnHasExpectedValuesWithWait("get days between", 2, expectedChooseDateGetDaysBetweenValues, false, true), "Fail : Get days between column value does not match with expected value");
                    FrameworkUnitTestAssertion.Assert(chooseDateReportViewerPart.ReportViewer.GridView.ColumnHasExpectedValuesWithWait("get hours between", 3, expectedChooseDateGetHoursBetweenColumnValues, false, true), "Fail : Get hours between column value does not match with expected value");
                    FrameworkUnitTestAssertion.Assert(chooseDateReportViewerPart.ReportViewer.GridView.ColumnHasExpectedValuesWithWait("get minutes between", 4, expectedChooseDateGetMinutesBetweenColumnValues, false, true), "Fail : Get minutes between column value does not match with expected value");
                    FrameworkUnitTestAssertion.Assert(chooseDateReportViewerPart.ReportViewer.GridView.ColumnHasExpectedValuesWithWait("get seconds between", 5, expectedChooseDateGetSecondsBetweenColumnValues, false, true), "Fail : Get seconds between column value does not match with expected value");
                    FrameworkUnitTestAssertion.Assert(chooseDateReportViewerPart.ReportViewer.GridView.ColumnHasExpectedValuesWithWait("get milli seconds between", 6, expectedChooseDateGetMillisecondsBetweenColumnValues, false, true), "Fail : Get milli seconds between column value does not match with expected value");
                    // The "get times between" column sits at position 7, after milliseconds, even
                    // though its array was declared before the seconds array.
                    FrameworkUnitTestAssertion.Assert(chooseDateReportViewerPart.ReportViewer.GridView.ColumnHasExpectedValuesWithWait("get times between", 7, expectedChooseDateGetTimesBetweenColumnValues, false, true), "Fail : Get times between column value does not match with expected value");

                    #endregion

                    #region Matrix View Verification and Drilling it into Matrix Value
                    /*
                     Get Date about which information need to be captured
                     */
                    dataInformationReportViewerPart.ReportViewer.ReportHeader.ClickOnConfigurationIcon().LoadView(ReportViewMode.Matrix);

                    // The part is looked up again by the same id after the view change, and the
                    // new reference is used for the matrix checks; the choose-date section further
                    // down keeps its earlier reference instead.
                    dataInformationReportViewerPart = homePage.GetComponentByID<ReportViewerPart>("6443d09e-941d-41e5-8c14-a792f1680921");
                    // Matrix mode is set after LoadView so the page model queries the matrix view
                    // that is now shown.
                    dataInformationReportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Matrix;
                    // The spinner wait comes before the loaded checks so they do not run during
                    // the view reload.
                    dataInformationReportViewerPart.ReportViewer.WaitUntilSpinnerGone();

                    FrameworkUnitTestAssertion.Assert(dataInformationReportViewerPart.ReportViewer.IsReportViewerPartLoaded(), $"'{pageName}' Page not loaded");
                    // This check runs on MatrixView, so a failure here means the LoadView call did
                    // not produce a matrix.
                    FrameworkUnitTestAssertion.Assert(dataInformationReportViewerPart.ReportViewer.MatrixView.IsViewLoaded(), "Report View showing Date Informationnot loaded with Matrix View");

                    // The page-level spinner is awaited as well as the part's own before the
                    // header is touched again.
                    homePage.WaitUntilSpinnerGone();
                    // The configuration header was opened at the LoadView step; clicking the icon
                    // again is expected to close it, which the false argument below checks, before
                    // the matrix cell is clicked.
                    dataInformationReportViewerPart.ReportViewer.ReportHeader.ClickOnConfigurationIcon();
                    // If the header dialog stayed open it could sit over the matrix, so its
                    // closing is asserted before the cell click.
                    FrameworkUnitTestAssertion.Assert(dataInformationReportViewerPart.ReportViewer.ReportHeader.IsReportHeaderDialogDisplayedWithWait(false), "Fail : RVSP : Report Header dialog box is not closed after clicking on configuration icon");

                    // The grand-total cell is clicked so the drill-down covers every source row,
                    // which is why the dialog is checked against the same arrays as the source
                    // grid.
                    dataInformationReportViewerPart.ReportViewer.MatrixView.ClickCellByRowAndColumnName("Total", "All Dimension");
                    // The spinner wait lets the drill dialog open before the DrillReportDialog
                    // model below is built.
                    homePage.WaitUntilSpinnerGone();

                    /*
                     Drilldown into Matrix View and then Verify the moved into Grid View calculation
                     */
                    DrillReportDialog drillReportDialog = new DrillReportDialog(homePage, "Total x All Dimension data");
                    // The dialog's page model is set to grid because all dialog checks below read
                    // GridView.
                    drillReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;

                    FrameworkUnitTestAssertion.Assert(drillReportDialog.ReportViewerPart.IsReportViewerPartLoaded(), "Report is not loaded in Drilldown Dialog");
                    // As in the source grid, load is checked before values so a dialog that never
                    // loaded fails with this message.
                    FrameworkUnitTestAssertion.Assert(drillReportDialog.ReportViewerPart.GridView.IsViewLoaded(),"Fail : Drill Down dialog is not loaded with Grid View when drilling form matrix view");

                    
                    // The same arrays and column positions 2 to 6 as the source grid are used, so
                    // the drill result must match the original report row for row.
                    FrameworkUnitTestAssertion.Assert(drillReportDialog.ReportViewerPart.GridView.ColumnHasExpectedValuesWithWait("get date", 2, expectedGetDateValuesColumnValues, false, true), "Fail : Get date column value does not match with expected value on drill down report dialog");
                    FrameworkUnitTestAssertion.Assert(drillReportDialog.ReportViewerPart.GridView.ColumnHasExpectedValuesWithWait("get day of week", 3, expectedGetDayOfWeekColumnValues, false, true), "Fail : Get day of week column value does not match with expected value on drill down report dialog");
                    FrameworkUnitTestAssertion.Assert(drillReportDialog.ReportViewerPart.GridView.ColumnHasExpectedValuesWithWait("get month", 4, expectedGetMonthColumnValues, false, true), "Fail : Get month column value does not match with expected value on drill down report dialog");
                    FrameworkUnitTestAssertion.Assert(drillReportDialog.ReportViewerPart.GridView.ColumnHasExpectedValuesWithWait("get year", 5, expectedGetYearColumnValues, false, true), "Fail : Get year column value does not match with expected value on drill down report dialog");
                    FrameworkUnitTestAssertion.Assert(drillReportDialog.ReportViewerPart.GridView.ColumnHasExpectedValuesWithWait("hide old dates", 6, expectedHideOldDatesColumnValues, false, true), "Fail : Hide Old dates column value does not match with expected value on drill down report dialog");
                    // Three rows, the length of the expected arrays; GetDataRowsCount is called a
                    // second time only to put the actual count in the failure message.
                    FrameworkUnitTestAssertion.Assert(drillReportDialog.ReportViewerPart.GridView.GetDataRowsCount() == 3, $"Fail : Row data count does not match on the drill down report dialog, Expected row count: '3' but Getting: '{drillReportDialog.ReportViewerPart.GridView.GetDataRowsCount()}'");
                    #endregion

                    #region Refresh functionality validation
                    /*
                     Clicking on Refresh button and validate if the data is reloaded properly
                     */
                    drillReportDialog.ReportViewerPart.ReportHeader.ClickOnConfigurationIcon().Refresh();
                    // The refresh reloads the dialog's report, so the spinner is awaited before
                    // any check.
                    drillReportDialog.ReportViewerPart.WaitUntilSpinnerGone();
                    // The mode is set to grid again after the refresh, as after every reload in
                    // this test, before GridView is read.
                    drillReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;

                    FrameworkUnitTestAssertion.Assert(drillReportDialog.ReportViewerPart.IsReportViewerPartLoaded(), "Report is not loaded in Drill down Dialog for the second time after clicking on the refresh");
                    // The loaded checks are repeated because the refresh replaced the grid
                    // contents.
                    FrameworkUnitTestAssertion.Assert(drillReportDialog.ReportViewerPart.GridView.IsViewLoaded(), $"Fail : Drill Down dialog is not loaded with Grid View for the second time after clicking on the refresh");

                    // A row is selected by id "1" before the values are compared again; the
                    // comparisons that follow still expect all three rows.
                    drillReportDialog.ReportViewerPart.GridView.SelectRowById("1");
                    // After the refresh the dialog must show exactly the values it showed before,
                    // using the same arrays.
                    FrameworkUnitTestAssertion.Assert(drillReportDialog.ReportViewerPart.GridView.ColumnHasExpectedValuesWithWait("get date", 2, expectedGetDateValuesColumnValues, false, true), "After refreshing drill down report dialog 'Get Date' column value does not match with expected value on drill down report dialog");
                    FrameworkUnitTestAssertion.Assert(drillReportDialog.ReportViewerPart.GridView.ColumnHasExpectedValuesWithWait("get day of week", 3, expectedGetDayOfWeekColumnValues, false, true), "After refreshing drill down report dialog 'Get Day of Week' column value does not match with expected value on drill down report dialog");
                    FrameworkUnitTestAssertion.Assert(drillReportDialog.ReportViewerPart.GridView.ColumnHasExpectedValuesWithWait("get month", 4, expectedGetMonthColumnValues, false, true), "After refreshing drill down report dialog 'Get Month' column value does not match with expected value on drill down report dialog");
                    FrameworkUnitTestAssertion.Assert(drillReportDialog.ReportViewerPart.GridView.ColumnHasExpectedValuesWithWait("get year", 5, expectedGetYearColumnValues, false, true), "After refreshing drill down report dialog 'Get Year' column value does not match with expected value on drill down report dialog");
                    FrameworkUnitTestAssertion.Assert(drillReportDialog.ReportViewerPart.GridView.ColumnHasExpectedValuesWithWait("hide old dates", 6, expectedHideOldDatesColumnValues, false, true), "After refreshing drill down report dialog 'Hide Old Dates' column value does not match with expected value on drill down report dialog");
                    // The count is checked again so a refresh that duplicates or drops rows fails
                    // here even if the columns look right.
                    FrameworkUnitTestAssertion.Assert(drillReportDialog.ReportViewerPart.GridView.GetDataRowsCount() == 3, $"Fail : Row data count does not match on the drill down report dialog, Expected row count: '3' but Getting: '{drillReportDialog.ReportViewerPart.GridView.GetDataRowsCount()}'");


                    #endregion

                    #region Column filtering validation

                    // Filtering and AssertColumnValues take this underscore form, while the value
                    // checks above use "hide old dates" and grouping below uses "Get year".
                    string dateColumnName = "hide_old_dates";
                    // Filtering on "/" keeps the cells that contain a date; the expected result
                    // below is the earlier list without the blank second entry.
                    drillReportDialog.ReportViewerPart.GridView.DoColumnFiltering(dateColumnName, "/");

                    string[] expectedHideOldDatesColumnValuesAfterFiltering = { "2/2/1990 12:00 AM", "1/3/1999 12:00 AM" };
                    // The check reads position 6 again; after filtering, only the 1990 and 1999
                    // rows are expected, so the 1989 row with the blank cell must be gone.
                    drillReportDialog.ReportViewerPart.GridView.AssertColumnValues(dateColumnName, 6, expectedHideOldDatesColumnValuesAfterFiltering, $"Fail : DrillDownDialog : After filter is applied to '{dateColumnName}' column, It's values are not matching with the expected values", 5);

                    #endregion


                    #region Grouping rows on Get year column

                    string getYearColumnName = "Get year";
                    // Grouping is added while the filter is still active, so the groups reflect
                    // only the two rows left after filtering.
                    drillReportDialog.ReportViewerPart.GridView.AddGrouping(getYearColumnName);

                    // Position 5 is the "get year" column, the same position used in the value
                    // checks; grouping is expected to leave it sorted ascending.
                    FrameworkUnitTestAssertion.Assert(drillReportDialog.ReportViewerPart.GridView.CheckSortingOrder(getYearColumnName, 5, SortingOrder.Ascending), $"Fail : DrillDownDialog : sorting order expected to be ascending on '{getYearColumnName}' column after click on sorting icon, but it is not.");

                    // Only 1990 and 1999 appear because the 1989 row was filtered out above; a
                    // group for 1989 here would mean the filter was lost.
                    string[] expectedFilteredAscendingSortByColumn= { "1990", "1999" };
                    // Level 0 is the top grouping level, and the wait of up to four seconds allows
                    // for the group rows to render.
                    FrameworkUnitTestAssertion.Assert(drillReportDialog.ReportViewerPart.GridView.HasGroupingRowsPresentByLevelByWait(0, expectedFilteredAscendingSortByColumn, TimeSpan.FromSeconds(4)), $"Fail : DrillDownDialog : After grouping on '{getYearColumnName}' column, Grouping rows data not matching with expected values");
                    #endregion

                    #region Sorting on Get year column
                    string ascendingSortingColumnName = "Get year";
                    // Sorting is made descending on the same column that is grouped, so the group
                    // rows themselves are expected to change order.
                    drillReportDialog.ReportViewerPart.GridView.DoSortingByColumn(ascendingSortingColumnName, SortingOrder.Descending, true);

                    // The check uses position 5 again and now expects descending order.
                    FrameworkUnitTestAssertion.Assert(drillReportDialog.ReportViewerPart.GridView.CheckSortingOrder(ascendingSortingColumnName, 5, SortingOrder.Descending), $"Fail : DrillDownDialog : sorting order expected to be descending on '{ascendingSortingColumnName}' column after click on sorting icon, but it is not.");

                    // The same two years as before in reverse order, showing that the filter and
                    // grouping held through the sort.
                    string[] expectedDescendingSortByColumn = { "1999", "1990" }; 
                    // The group headers are compared at level 0 once more, with the same
                    // four-second wait as the grouping check.
                    FrameworkUnitTestAssertion.Assert(drillReportDialog.ReportViewerPart.GridView.HasGroupingRowsPresentByLevelByWait(0, expectedDescendingSortByColumn, TimeSpan.FromSeconds(4)), $"Fail : DrillDownDialog : After sorting on '{ascendingSortingColumnName}' column, Grouping rows data not matching with expected values");
                    #endregion


                    #region FinalTearDown

                    // Closing the Drilldown Report dialog
                    drillReportDialog.Close();
                    // The first dialog must be gone before the second is opened, because the
                    // second dialog is built with the same title.
                    FrameworkUnitTestAssertion.Assert(drillReportDialog.IsDrillReportDialogClosed(), "Drill down report dialog is still visile even after clicking on the cross icon");
                    #endregion

                    #region Drilldown in Generic 'Silver Dark - Drilldown Reports - RVSP' Page with data yield by getting days between column
                    // The choose-date part is switched to matrix the same way as the first part,
                    // through its configuration menu.
                    chooseDateReportViewerPart.ReportViewer.ReportHeader.ClickOnConfigurationIcon().LoadView(ReportViewMode.Matrix);

                    // Unlike the first part, this reference is not looked up again; the existing
                    // page model is told that matrix is now shown.
                    chooseDateReportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Matrix;
                    // The spinner wait keeps the loaded checks from running during the view
                    // switch.
                    chooseDateReportViewerPart.ReportViewer.WaitUntilSpinnerGone();

                    FrameworkUnitTestAssertion.Assert(chooseDateReportViewerPart.ReportViewer.IsReportViewerPartLoaded(), $"'{pageName}' Page not loaded");
                    // This failure message repeats the date-information wording from the first
                    // part although the check is on the choose-date report.
                    FrameworkUnitTestAssertion.Assert(chooseDateReportViewerPart.ReportViewer.MatrixView.IsViewLoaded(), "Report View showing Date Informationnot loaded with Matrix View");

                    homePage.WaitUntilSpinnerGone();
                    // A second click on the configuration icon is expected to close the header
                    // left open by LoadView, as asserted next.
                    chooseDateReportViewerPart.ReportViewer.ReportHeader.ClickOnConfigurationIcon();
                    FrameworkUnitTestAssertion.Assert(chooseDateReportViewerPart.ReportViewer.ReportHeader.IsReportHeaderDialogDisplayedWithWait(false), "Fail : RVSP : Report Header dialog box is not closed after clicking on configuration icon");

                    // The grand-total cell again, so the dialog should contain all four interval
                    // rows.
                    chooseDateReportViewerPart.ReportViewer.MatrixView.ClickCellByRowAndColumnName("Total", "All Dimension");
                    homePage.WaitUntilSpinnerGone();

                    // The title is the same as the first dialog's; since that one was closed and
                    // checked above, this model points to the newly opened dialog.
                    DrillReportDialog drillGenericReportDialog = new DrillReportDialog(homePage, "Total x All Dimension data");
                    // Grid mode is set because the dialog checks below read GridView.
                    drillGenericReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;

                    FrameworkUnitTestAssertion.Assert(drillGenericReportDialog.ReportViewerPart.IsReportViewerPartLoaded(), "Report is not loaded in Drilldown Dialog");
                    FrameworkUnitTestAssertion.Assert(drillGenericReportDialog.ReportViewerPart.GridView.IsViewLoaded(), $"Fail : Drill Down dialog is not loaded with Grid View when drilling form matrix view");

                    // The dialog is checked against the arrays used for the choose-date source
                    // grid, at the same positions 2 to 7.
                    FrameworkUnitTestAssertion.Assert(drillGenericReportDialog.ReportViewerPart.GridView.ColumnHasExpectedValuesWithWait("get days between", 2, expectedChooseDateGetDaysBetweenValues, false, true), "'Get Days Between' column value does not match with expected value on drill down report dialog");
                    FrameworkUnitTestAssertion.Assert(drillGenericReportDialog.ReportViewerPart.GridView.ColumnHasExpectedValuesWithWait("get hours between", 3, expectedChooseDateGetHoursBetweenColumnValues, false, true), "'Get Hours Between' column value does not match with expected value on drill down report dialog");
                    FrameworkUnitTestAssertion.Assert(drillGenericReportDialog.ReportViewerPart.GridView.ColumnHasExpectedValuesWithWait("get minutes between", 4, expectedChooseDateGetMinutesBetweenColumnValues, false, true), "'Get Minutes Between' column value does not match with expected value on drill down report dialog");
                    FrameworkUnitTestAssertion.Assert(drillGenericReportDialog.ReportViewerPart.GridView.ColumnHasExpectedValuesWithWait("get seconds between", 5, expectedChooseDateGetSecondsBetweenColumnValues, false, true), "'Get Seconds Between' column value does not match with expected value on drill down report dialog");
                    FrameworkUnitTestAssertion.Assert(drillGenericReportDialog.ReportViewerPart.GridView.ColumnHasExpectedValuesWithWait("get milli seconds between", 6, expectedChooseDateGetMillisecondsBetweenColumnValues, false, true), "'Get Milli Seconds Between' column value does not match with expected value on drill down report dialog");
                    FrameworkUnitTestAssertion.Assert(drillGenericReportDialog.ReportViewerPart.GridView.ColumnHasExpectedValuesWithWait("get times between", 7, expectedChooseDateGetTimesBetweenColumnValues, false, true), "'Get Times Between' column value does not match with expected value on drill down report dialog");
                    // Four rows, the length of each interval array.
                    FrameworkUnitTestAssertion.Assert(drillGenericReportDialog.ReportViewerPart.GridView.GetDataRowsCount() == 4, $"Fail : Row data count does not match on the drill down report dialog, Expected row count: '4' but Getting: '{drillGenericReportDialog.ReportViewerPart.GridView.GetDataRowsCount()}'");

                    // The dialog is refreshed and then checked again, as was done with the first
                    // dialog.
                    drillGenericReportDialog.ReportViewerPart.ReportHeader.ClickOnConfigurationIcon().Refresh();
                    // The spinner wait comes before the view mode is reset and the data is read
                    // again.
                    drillGenericReportDialog.ReportViewerPart.WaitUntilSpinnerGone();
                    // Grid mode is set again after the reload before any GridView check.
                    drillGenericReportDialog.ReportViewerPart.ReportViewMode = ReportViewMode.Grid;

                    FrameworkUnitTestAssertion.Assert(drillGenericReportDialog.ReportViewerPart.IsReportViewerPartLoaded(), "Report is not loaded in Drill down Dialog for the second time after clicking on the refresh");
                    FrameworkUnitTestAssertion.Assert(drillGenericReportDialog.ReportViewerPart.GridView.IsViewLoaded(), $"Fail : Drill Down dialog is not loaded with Grid View for the second time after clicking on the refresh");

                    // The same values must come back after the refresh, using the same arrays and
                    // positions as before it.
                    FrameworkUnitTestAssertion.Assert(drillGenericReportDialog.ReportViewerPart.GridView.ColumnHasExpectedValuesWithWait("get days between", 2, expectedChooseDateGetDaysBetweenValues, false, true), "After refreshing drill down report dialog 'Get Days Between' column value does not match with expected value on drill down report dialog");
                    FrameworkUnitTestAssertion.Assert(drillGenericReportDialog.ReportViewerPart.GridView.ColumnHasExpectedValuesWithWait("get hours between", 3, expectedChooseDateGetHoursBetweenColumnValues, false, true), "After refreshing drill down report dialog 'Get Hours Between' column value does not match with expected value on drill down report dialog");
                    FrameworkUnitTestAssertion.Assert(drillGenericReportDialog.ReportViewerPart.GridView.ColumnHasExpectedValuesWithWait("get minutes between", 4, expectedChooseDateGetMinutesBetweenColumnValues, false, true), "After refreshing drill down report dialog 'Get Minutes Between' column value does not match with expected value on drill down report dialog");
                    FrameworkUnitTestAssertion.Assert(drillGenericReportDialog.ReportViewerPart.GridView.ColumnHasExpectedValuesWithWait("get seconds between", 5, expectedChooseDateGetSecondsBetweenColumnValues, false, true), "After refreshing drill down report dialog 'Get Seconds Between' column value does not match with expected value on drill down report dialog");
                    FrameworkUnitTestAssertion.Assert(drillGenericReportDialog.ReportViewerPart.GridView.ColumnHasExpectedValuesWithWait("get milli seconds between", 6, expectedChooseDateGetMillisecondsBetweenColumnValues, false, true), "After refreshing drill down report dialog 'Get Milli Seconds' Between column value does not match with expected value on drill down report dialog");
                    FrameworkUnitTestAssertion.Assert(drillGenericReportDialog.ReportViewerPart.GridView.ColumnHasExpectedValuesWithWait("get times between", 7, expectedChooseDateGetTimesBetweenColumnValues, false, true), "After refreshing drill down report dialog 'Get Times Between' column value does not match with expected value on drill down report dialog");
                    // The row count must still be four after the refresh, with the actual count
                    // put in the message when it is not.
                    FrameworkUnitTestAssertion.Assert(drillGenericReportDialog.ReportViewerPart.GridView.GetDataRowsCount() == 4, $"Fail : Row data count does not match on the drill down report dialog, Expected row count: '4' but Getting: '{drillGenericReportDialog.ReportViewerPart.GridView.GetDataRowsCount()}'");
                    #endregion
                }
                finally
                {
                    // Resetting row click action
                    designerSettings.RowLeftClickActionType = originalSetting;
                    // The restored value is saved again; this runs whether the steps above passed
                    // or threw, so the user's designer setting ends up as it was before the test.
                    ModuleSettingsAccessor<TorveNor.Design.DesignerSettings>.SaveSettings();
                }
            });

        }

    }
}
