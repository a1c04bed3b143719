/*
 * UI tests that drive report pages in a browser through WebTestRunner and check how the report
 * grid view handles inline fields: arithmetic on two numbers, date parts and spans between dates,
 * timespan conversions and a match field. Each test opens a page by folder and name, gets a
 * ReportViewerPart by component ID, and switches it to Grid mode before asserting that the grid
 * has loaded. It then reads expected column values and applies a column filter, and in two tests
 * it also sets runtime filters through the grid filter dialog and checks the row counts that
 * follow. A finally block resets the report header and gets the viewer again in Grid mode, so
 * filter state does not carry into later tests.
 */
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;
using JaltaTec.UnitTests.Web.PageModels.Report;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium.Remote;
using System;
using System.Linq;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Report.Views
{
    [TestFixture]
    internal partial class ReportGridViewTest : BaseUnitTest
    {

        /// <summary>
        /// Checks the results of the four arithmetic inline fields, then a text filter on the
        /// quotient column, then runtime range filters on the sum and quotient, including a filter
        /// that leaves no rows. It ends by resetting the runtime filter values.
        /// </summary>
        [Test]
        public void ArithmeticOperationOnFieldTest()
        {
            string pageName = "ArithmaticOperationOnFieldsPage";
            // The component ID is used twice: once to get the viewer and again in the finally
            // block to get it a second time after the reset.
            string componentId = "87baa265-4e8b-4146-8224-c863c7a2a743";
            // The lambda receives the browser driver that WebTestRunner supplies, and every page
            // object here is built from it.
            WebTestRunner.RunTest((driver) =>
            {
                //Arrange
                HomePage homePage = new HomePage(driver, GRID_VIEW_FOLDER_ID, pageName);
                // Waits briefly for the portal spinner so the component lookup below does not run
                // against a page that is still loading.
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(2));

                //Assert1: Verify all 3 elements are coming (Report Viewer part is loaded, Default view is Grid view and grid view is loaded)
                ReportViewerPart reportViewerPart = homePage.GetComponentByID<ReportViewerPart>(componentId);
                // Grid mode is set before the loaded checks because GridView.IsViewLoaded is only
                // meaningful once the grid view is the active one.
                reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                // Load failures are asserted outside the try block, so if the page never loads,
                // the finally reset is not attempted.
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.IsReportViewerPartLoaded(), $"'{pageName}' Page not loaded");
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsViewLoaded(), $"Report View not loaded with Grid View");

                // The finally block resets filters even when an assertion throws. The next test's
                // CheckAnyFilterPresent precondition depends on that reset.
                try
                {
                    //Assert2 : Verify that values are populated for all fields.
                    string[] addFieldsExpectedValues = new string[] { "15,017.00", "7,017.00", "10,716.00", "5,014.00" };
                    string[] subtractFieldsExpectedValues = new string[] { "10,983.00", "2,981.00", "6,684.00", "986.00" };
                    // The four arrays agree row by row. In the first row, (15,017 + 10,983) / 2 =
                    // 13,000 and (15,017 − 10,983) / 2 = 2,017. Their product is 26,221,000 and
                    // their quotient is 6.445, which shows as 6.45, so one wrong value here would
                    // break the set.
                    string[] multiplyFieldsExpectedValues = new string[] { "26,221,000.00", "10,087,982.00", "17,539,200.00", "6,042,000.00" };
                    string[] divideFieldsExpectedValues = new string[] { "6.45", "2.48", "4.32", "1.49" };

                    // Each column is matched by display name and zero-based column index. The
                    // expected array lists values in grid row order, four rows in all.
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.ColumnHasExpectedValuesWithWait("Add Fields", 0, addFieldsExpectedValues), "Fail : Add Fields column value does not match with expected value");
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.ColumnHasExpectedValuesWithWait("Subtract Fields", 1, subtractFieldsExpectedValues), "Fail : Subtract Fields column value does not match with expected value");
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.ColumnHasExpectedValuesWithWait("Multiply Fields", 2, multiplyFieldsExpectedValues), "Fail :Multiply Fields column value does not match with expected value");
                    // The display name is lower-case here, unlike the other three columns. It is
                    // passed through as written.
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.ColumnHasExpectedValuesWithWait("divide Fields", 3, divideFieldsExpectedValues), "Fail : Divide Fields column value does not match with expected value");

                    //Act3: Verify column wise filtering on numeric field
                    string filterColumnName = "divide_fields";

                    // Check any filter present on report
                    FrameworkUnitTestAssertion.Assert(!reportViewerPart.ReportViewer.GridView.CheckAnyFilterPresent(), "Fail: RVSP : It is expected that no filtering is present on report viewer but it has some filtering.");

                    // Filter applied on divide field with ".4"
                    reportViewerPart.ReportViewer.GridView.DoColumnFiltering(filterColumnName, ".4");
                    // The filter is a text match on the formatted value: 6.45, 2.48 and 1.49
                    // contain ".4", but 4.32 contains "4." and not ".4", so it drops out and three
                    // rows remain.
                    string[] expectedDivideFieldsValuesAfterFiltering = new string[] { "6.45", "2.48", "1.49" };
                    // The final argument is the retry count. It allows the grid to refresh after
                    // filtering before the values are compared.
                    reportViewerPart.ReportViewer.GridView.AssertColumnValues(filterColumnName, 3, expectedDivideFieldsValuesAfterFiltering, $"Fail : RVSP : After filter is applied to '{filterColumnName}' column, It's values are not matching with expected values", 5);

                    // Called with no column name, this clears the column filter applied above. The
                    // row count should then return to the full four rows.
                    reportViewerPart.ReportViewer.GridView.RemoveColumnFiltering();
                    // The interpolated message is built before Assert runs, so GetDataRowsCount is
                    // read right after the wait returns, whether the check passes or fails.
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.MatchDataRowsCountWithWait(4, TimeSpan.FromSeconds(5)), $"Fail: Number of rows at default load of grid wirh runtime filter applied, expected row count as : '4', but Getting : '{reportViewerPart.ReportViewer.GridView.GetDataRowsCount()}'");

                    //Act4: Verify Runtime filtering feature can access numeric fields present on grid view
                    GridViewFilterLayer gridViewFilterLayer = reportViewerPart.ReportViewer.ReportHeader.ClickOnGridFilter();
                    // Runtime filter editors are found by their data label in the filter dialog's
                    // property grid. A label that differs from the dialog text will not find the
                    // editor.
                    DigitsEditor divideNumberInRangeStartDigitsEditor = gridViewFilterLayer.PropertyGrid.GetEditorByDataLabel<DigitsEditor>("Divide Fields Less Than");
                    DigitsEditor addNumberInRangeStateDigitsEditor = gridViewFilterLayer.PropertyGrid.GetEditorByDataLabel<DigitsEditor>("Add Fields Greater Than Or Equal To");
                    // Both editors are cleared before typing so that text left from an earlier
                    // apply is not kept in front of the new value.
                    divideNumberInRangeStartDigitsEditor.Clear();
                    addNumberInRangeStateDigitsEditor.Clear();
                    // With Divide < 6 and Add >= 7000: row 1 (15,017, 6.45) fails the divide test,
                    // row 4 (5,014, 1.49) fails the add test, and rows 2 and 3 remain.
                    divideNumberInRangeStartDigitsEditor.Text = "6";
                    addNumberInRangeStateDigitsEditor.Text = "7000";
                    // Apply closes the dialog and reruns the report. The row count below is polled
                    // for up to five seconds.
                    gridViewFilterLayer.Apply();
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.MatchDataRowsCountWithWait(2, TimeSpan.FromSeconds(5)), $"Fail: Number of rows after filtering with new runtime filter is not matching, expected row count as : '2', but Getting : '{reportViewerPart.ReportViewer.GridView.GetDataRowsCount()}'");

                    // These are the quotients of the two rows that pass both runtime filters, in
                    // grid order.
                    string[] expectedValuesWithRuntimeFiltering = new string[] { "2.48", "4.32" };
                    // verify that values after filtering are as expected.
                    reportViewerPart.ReportViewer.GridView.AssertColumnValues("divide_fields", 3, expectedValuesWithRuntimeFiltering,
                        failMessage: "Fail : divide_fields column does not have expected value after filtering with new runtime filter.",
                        retryCount: 5);

                    // These are the sums of the same two rows. Both are at least 7,000 and pair
                    // with quotients below 6.
                    expectedValuesWithRuntimeFiltering = new string[] { "7,017.00", "10,716.00" };
                    // verify that values after filtering are as expected.
                    reportViewerPart.ReportViewer.GridView.AssertColumnValues("add_fields", 0, expectedValuesWithRuntimeFiltering,
                        failMessage: "Fail : add_fields column does not have expected value after filtering with new runtime filter.",
                        retryCount: 5);

                    //Act4: Verify the empty runtime filtering dialog message.
                    gridViewFilterLayer = reportViewerPart.ReportViewer.ReportHeader.ClickOnGridFilter();
                    // The filter dialog is opened again, so editors are fetched again from the new
                    // dialog instead of reusing the earlier references.
                    divideNumberInRangeStartDigitsEditor = divideNumberInRangeStartDigitsEditor = gridViewFilterLayer.PropertyGrid.GetEditorByDataLabel<DigitsEditor>("Divide Fields Less Than");
                    addNumberInRangeStateDigitsEditor = gridViewFilterLayer.PropertyGrid.GetEditorByDataLabel<DigitsEditor>("Add Fields Greater Than Or Equal To");
                    divideNumberInRangeStartDigitsEditor.Clear();
                    addNumberInRangeStateDigitsEditor.Clear();
                    // Divide < 0 matches none of the positive quotients, so the grid should show
                    // its no-data state instead of an empty table.
                    divideNumberInRangeStartDigitsEditor.Text = "0";
                    addNumberInRangeStateDigitsEditor.Text = "0";
                    gridViewFilterLayer.Apply();
                    // HasNoDataWithWait takes 5 as its wait argument and is polled like the
                    // row-count checks.
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.HasNoDataWithWait(5), $"Fail : No Data Message is not displayed when runtime filtering with invalid value");

                    //Act5: Recovery : Clear the runtime filtering.
                    gridViewFilterLayer = reportViewerPart.ReportViewer.ReportHeader.ClickOnGridFilter();
                    // The dialog is opened a third time for recovery, and its editors are fetched
                    // again for the same reason as before.
                    divideNumberInRangeStartDigitsEditor = divideNumberInRangeStartDigitsEditor = gridViewFilterLayer.PropertyGrid.GetEditorByDataLabel<DigitsEditor>("Divide Fields Less Than");
                    addNumberInRangeStateDigitsEditor = gridViewFilterLayer.PropertyGrid.GetEditorByDataLabel<DigitsEditor>("Add Fields Greater Than Or Equal To");
                    divideNumberInRangeStartDigitsEditor.Clear();
                    addNumberInRangeStateDigitsEditor.Clear();
                    // Only the divide editor gets a value. Divide < 7 holds for all four quotients
                    // (6.45, 2.48, 4.32, 1.49), and the add editor is left empty after Clear.
                    divideNumberInRangeStartDigitsEditor.Text = "7";
                    gridViewFilterLayer.Apply();
                }
                finally
                {
                    // CheckReportHeaderDialogAndReset runs first so that any dialog still open
                    // from a failed step is handled before the viewer is fetched again.
                    reportViewerPart.ReportViewer.ReportHeader.CheckReportHeaderDialogAndReset();
                    //Recovery: Connect with edit view again
                    reportViewerPart = homePage.GetComponentByID<ReportViewerPart>(componentId);
                    // Grid mode is set again on the newly fetched viewer, so the page ends in the
                    // same mode the test started in.
                    reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                }
            });                        
        }

        /// <summary>
        /// Uses two viewers on one page. The first holds date-part fields and takes the column and
        /// runtime filters. The second holds spans between two datetimes and is only read.
        /// </summary>
        [Test]
        public void GetDateInformationTest()
        {
            string pageName = "DateInformationPage";
            WebTestRunner.RunTest((driver) =>
            {
                //Arrange-1
                HomePage homePage = new HomePage(driver, GRID_VIEW_FOLDER_ID, pageName);
                // The same two-second spinner wait as the arithmetic test, before either viewer is
                // looked up.
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(2));

                //Assert-1: Verify all 3 elements are coming (Report Viewer part is loaded, Default view is Grid view and grid view is loaded)
                ReportViewerPart reportViewerPart = homePage.GetComponentByID<ReportViewerPart>("6443d09e-941d-41e5-8c14-a792f1680921");
                // Each viewer is switched to Grid mode separately. Setting the mode on one does
                // not affect the other.
                reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;

                // The second viewer is looked up on the same HomePage by its own ID. Its reference
                // is also used in the finally block.
                ReportViewerPart timePartsReportViewerPart = homePage.GetComponentByID<ReportViewerPart>("c38fd290-a09a-4162-bc39-d362719433e2");
                timePartsReportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;

                // Assert that report viewers are loaded.
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.IsReportViewerPartLoaded(), $"'{pageName}' Page not loaded");
                FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.IsViewLoaded(), $"Report View not loaded with Grid View");
                FrameworkUnitTestAssertion.Assert(timePartsReportViewerPart.ReportViewer.IsReportViewerPartLoaded(), $"'{pageName}' Page not loaded");
                FrameworkUnitTestAssertion.Assert(timePartsReportViewerPart.ReportViewer.GridView.IsViewLoaded(), $"Report View not loaded with Grid View");



                // The try starts only after all four loaded checks have passed, so the finally
                // resets run only once both viewers have loaded.
                try
                {
                    //Assert-2 : Verify that values are populated for all fields.
                    string[] ageInformationExpectedValues = new string[] { "28 years", "29 years", "19 years" };
                    // Dates are in month/day/year form. 2/2/1990 is a Friday, 3/1/1989 a Wednesday
                    // and 1/3/1999 a Sunday, which matches the day and month arrays row by row.
                    string[] dateLabelsExpectedValues = new string[] { "2/2/1990", "3/1/1989", "1/3/1999" };
                    string[] dayLabelsExpectedValues = new string[] { "Friday", "Wednesday", "Sunday" };
                    string[] monthExpectedValues = new string[] { "February", "March", "January" };
                    string[] yearsExpectedValues = new string[] { "1990", "1989", "1999" };
                    // The second row (1989) is expected to be empty in this column. The '/' filter
                    // below relies on this to drop that row.
                    string[] hideOldDatesExpectedValues = new string[] { "2/2/1990 12:00 AM", "", "1/3/1999 12:00 AM" };

                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.ColumnHasExpectedValuesWithWait("get date", 2, dateLabelsExpectedValues), "Fail : Get date column value does not match with expected value ");
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.ColumnHasExpectedValuesWithWait("get day of week", 3, dayLabelsExpectedValues), "Fail : Get day of week column value does not match with expected value ");
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.ColumnHasExpectedValuesWithWait("get month", 4, monthExpectedValues), "Fail : Get month column value does not match with expected value ");
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.ColumnHasExpectedValuesWithWait("get year", 5, yearsExpectedValues), "Fail : Get year column value does not match with expected value ");
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.ColumnHasExpectedValuesWithWait("hide old dates", 6, hideOldDatesExpectedValues), "Fail : Hide Old dates column value does not match with expected value ");

                    //Assert-3: Get days, hours, minutes, seconds and milliseconds between two datetimes
                    string[] getDaysBetweenExpectedValues = new string[] { "428", "386", "731", "336" };
                    // Each span is a whole number of days, so the arrays scale exactly: 428 days ×
                    // 24 = 10,272 hours, × 60 = 616,320 minutes, × 60 = 36,979,200 seconds, ×
                    // 1,000 = 36,979,200,000 ms.
                    string[] getHoursBetweenExpectedValues = new string[] { "10272", "9264", "17544", "8064" };
                    string[] getMinutesBetweenExpectedValues = new string[] { "616320", "555840", "1052640", "483840" };
                    // The times-between value is hours and minutes separated by a colon. Minutes
                    // are 0 because every span is a whole number of days.
                    string[] getTimeBetweenExpectedValues = new string [] {"10272:0", "9264:0", "17544:0", "8064:0"};
                    string[] getSecondsBetweenExpectedValues = new string[] { "36979200", "33350400", "63158400", "29030400" };
                    string[] getMilliSecondsBetweenExpectedValues = new string[] { "36979200000", "33350400000", "63158400000", "29030400000" };

                    // These checks run against the second viewer. The arrays are declared in a
                    // different order from the column indices (seconds is 5, milliseconds 6, times
                    // 7), so match by index and not by declaration order.
                    FrameworkUnitTestAssertion.Assert(timePartsReportViewerPart.ReportViewer.GridView.ColumnHasExpectedValuesWithWait("get days between", 2, getDaysBetweenExpectedValues), "Fail : Get days between column value does not match with expected value ");
                    FrameworkUnitTestAssertion.Assert(timePartsReportViewerPart.ReportViewer.GridView.ColumnHasExpectedValuesWithWait("get hours between", 3, getHoursBetweenExpectedValues), "Fail : Get hours between column value does not match with expected value ");
                    FrameworkUnitTestAssertion.Assert(timePartsReportViewerPart.ReportViewer.GridView.ColumnHasExpectedValuesWithWait("get minutes between", 4, getMinutesBetweenExpectedValues), "Fail : Get minutes between column value does not match with expected value ");
                    FrameworkUnitTestAssertion.Assert(timePartsReportViewerPart.ReportViewer.GridView.ColumnHasExpectedValuesWithWait("get seconds between", 5, getSecondsBetweenExpectedValues), "Fail : Get seconds between column value does not match with expected value ");
                    FrameworkUnitTestAssertion.Assert(timePartsReportViewerPart.ReportViewer.GridView.ColumnHasExpectedValuesWithWait("get milli seconds between", 6, getMilliSecondsBetweenExpectedValues), "Fail : Get milli seconds between column value does not match with expected value ");
                    FrameworkUnitTestAssertion.Assert(timePartsReportViewerPart.ReportViewer.GridView.ColumnHasExpectedValuesWithWait("get times between", 7, getTimeBetweenExpectedValues), "Fail : Get times between column value does not match with expected value ");

                    // Act-2 : Verify using '/' (contains operator - date parts) works with date.
                    string filterColumnName = "hide_old_dates";

                    // Check any filter present on report
                    FrameworkUnitTestAssertion.Assert(!reportViewerPart.ReportViewer.GridView.CheckAnyFilterPresent(), "Fail: RVSP : It is expected that no filtering is present on report viewer but it has some filtering.");

                    // Filtering on "/" keeps only non-empty dates, because every formatted date
                    // contains a slash and the empty 1989 cell does not.
                    reportViewerPart.ReportViewer.GridView.DoColumnFiltering(filterColumnName, "/");

                    // The expected count is 2: three rows, minus the one with an empty
                    // hide_old_dates value.
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.MatchDataRowsCountWithWait(2, TimeSpan.FromSeconds(10)), $"Fail: Data row count does not match after doing filtering as '/' on '{filterColumnName}'. Expected row count: 2 but getting: {reportViewerPart.ReportViewer.GridView.GetDataRowsCount()}");
                    string[] valueAfterFilter = new string[] { "2/2/1990 12:00 AM", "1/3/1999 12:00 AM" };
                    reportViewerPart.ReportViewer.GridView.AssertColumnValues(filterColumnName, 6, valueAfterFilter, $"Fail : RVSP : After filter is applied to '{filterColumnName}' column, It's values are not matching with expected values", 5);

                    // Act-3: Verify filtering on year column.
                    filterColumnName = "Get year";
                    // This filter is added on top of the '/' filter. Of the two remaining rows,
                    // only 1990 contains "1990".
                    reportViewerPart.ReportViewer.GridView.DoColumnFiltering(filterColumnName, "1990");
                    // The count checked is 1, the single 1990 row left by both column filters
                    // together.
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.MatchDataRowsCountWithWait(1, TimeSpan.FromSeconds(10)), $"Fail: Data row count does not match after doing filtering as '1990' on 'Get Year' column. Expected row count: 2 but getting: {reportViewerPart.ReportViewer.GridView.GetDataRowsCount()}");
                    valueAfterFilter = new string[] { "1990" };
                    reportViewerPart.ReportViewer.GridView.AssertColumnValues(filterColumnName, 5, valueAfterFilter, $"Fail : RVSP : After filter is applied to '{filterColumnName}' column, It's values are not matching with expected values", 5);

                    // Act-4: Remove column filtering.
                    reportViewerPart.ReportViewer.GridView.RemoveColumnFiltering(filterColumnName);
                    // Both column filters are removed by name. The grid should return to all three
                    // rows before the runtime filter dialog is opened.
                    reportViewerPart.ReportViewer.GridView.RemoveColumnFiltering("hide_old_dates");
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.MatchDataRowsCountWithWait(3, TimeSpan.FromSeconds(5)), $"Fail: Number of rows at default load of grid wirh runtime filter applied, expected row count as : '3', but Getting : '{reportViewerPart.ReportViewer.GridView.GetDataRowsCount()}'");

                    //Assert-5: Verify Runtime filtering feature can access inline fields present on grid view
                    GridViewFilterLayer gridViewFilterLayer = reportViewerPart.ReportViewer.ReportHeader.ClickOnGridFilter();
                    // These runtime filters are string editors, unlike the digit editors in the
                    // arithmetic test, even for the year comparison.
                    StringEditor monthEndsWithFilterStringEditor = gridViewFilterLayer.PropertyGrid.GetEditorByDataLabel<StringEditor>("Get Month Ends With");
                    StringEditor yearLessThanOrEqualToFilterStringEditor = gridViewFilterLayer.PropertyGrid.GetEditorByDataLabel<StringEditor>("Get Year Less Than Or Equal To");
                    monthEndsWithFilterStringEditor.Clear();
                    yearLessThanOrEqualToFilterStringEditor.Clear();
                    // Month ends with "h" and year <= 1990: of February, March and January only
                    // March ends in "h", and its year 1989 passes, so one row remains.
                    monthEndsWithFilterStringEditor.Text = "h";
                    yearLessThanOrEqualToFilterStringEditor.Text = "1990";
                    gridViewFilterLayer.Apply();
                    // The count of one row is checked before the month and year columns are read,
                    // so the value checks below compare a single cell each.
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.MatchDataRowsCountWithWait(1, TimeSpan.FromSeconds(5)), $"Fail: Number of rows after filtering with new runtime filter is not matching, expected row count as : '1', but Getting : '{reportViewerPart.ReportViewer.GridView.GetDataRowsCount()}'");

                    // verify that values after filtering are as expected.
                    reportViewerPart.ReportViewer.GridView.AssertColumnValues("get month", 4, new string[] { "March" },
                        failMessage: "Fail : Get month column does not have expected value after filtering with month ends with and year less than or equal to filter. ",
                        retryCount: 5);
                    // The year column confirms that the row left is the 1989 row, the one that
                    // pairs with March.
                    reportViewerPart.ReportViewer.GridView.AssertColumnValues("get year", 5, new string[] { "1989" },
                        failMessage: "Fail : get year column does not have expected value after filtering with month ends with and year less than or equal to filter. ",
                        retryCount: 5);


                    //Assert-6: Verify the empty runtime filtering dialog message.
                    gridViewFilterLayer = reportViewerPart.ReportViewer.ReportHeader.ClickOnGridFilter();
                    // The dialog is opened again, and its editors are fetched again from the new
                    // dialog before they are changed.
                    monthEndsWithFilterStringEditor = gridViewFilterLayer.PropertyGrid.GetEditorByDataLabel<StringEditor>("Get Month Ends With");
                    yearLessThanOrEqualToFilterStringEditor = gridViewFilterLayer.PropertyGrid.GetEditorByDataLabel<StringEditor>("Get Year Less Than Or Equal To");

                    monthEndsWithFilterStringEditor.Clear();
                    yearLessThanOrEqualToFilterStringEditor.Clear();

                    // No month among February, March and January ends with "ty", so no row can
                    // pass, whatever the year value.
                    monthEndsWithFilterStringEditor.Text = "ty";
                    yearLessThanOrEqualToFilterStringEditor.Text = "0";
                    gridViewFilterLayer.Apply();
                    // The empty result is checked through the grid's no-data state, not a row
                    // count of zero.
                    FrameworkUnitTestAssertion.Assert(reportViewerPart.ReportViewer.GridView.HasNoDataWithWait(5), $"Fail : No Data Message is not displayed when runtime filtering with invalid value for month ends with and year less than or equal to filter.");

                    //Assert-7: Recovery clear the runtime filter.
                    gridViewFilterLayer = reportViewerPart.ReportViewer.ReportHeader.ClickOnGridFilter();
                    // Besides the two fields edited above, the recovery step also clears the From
                    // and To editors.
                    monthEndsWithFilterStringEditor = gridViewFilterLayer.PropertyGrid.GetEditorByDataLabel<StringEditor>("Get Month Ends With");
                    yearLessThanOrEqualToFilterStringEditor = gridViewFilterLayer.PropertyGrid.GetEditorByDataLabel<StringEditor>("Get Year Less Than Or Equal To");
                    // The From and To editors are found by label in the same property grid as the
                    // other runtime filters.
                    StringEditor fromStringEditor = gridViewFilterLayer.PropertyGrid.GetEditorByDataLabel<StringEditor>("From");
                    StringEditor toStringEditor = gridViewFilterLayer.PropertyGrid.GetEditorByDataLabel<StringEditor>("To");

                    monthEndsWithFilterStringEditor.Clear();
                    yearLessThanOrEqualToFilterStringEditor.Clear();
                    fromStringEditor.Clear();
                    toStringEditor.Clear();

                    // Only 1990, of the years 1990, 1989 and 1999, is at most 1995 and also
                    // between 1990 and 2000, so one value is expected.
                    yearLessThanOrEqualToFilterStringEditor.Text = "1995";
                    fromStringEditor.Text = "1990";
                    toStringEditor.Text = "2000";

                    // No row count is checked here. The year column alone confirms the combined
                    // filter.
                    gridViewFilterLayer.Apply();
                    reportViewerPart.ReportViewer.GridView.AssertColumnValues("get year", 5, new string[] { "1990" },
                        failMessage: "Fail : get year column does not have expected value after filtering with in range filter",
                        retryCount: 5);
                }
                finally
                {
                    // Both viewers are reset in turn. The first is fetched again by its ID and
                    // returned to Grid mode before the second is handled.
                    reportViewerPart.ReportViewer.ReportHeader.CheckReportHeaderDialogAndReset();
                    //Recovery: Connect with edit view again
                    reportViewerPart = homePage.GetComponentByID<ReportViewerPart>("6443d09e-941d-41e5-8c14-a792f1680921");
                    reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;

                    // The second viewer got no filters in this test, but it is reset and fetched
                    // again the same way.
                    timePartsReportViewerPart.ReportViewer.ReportHeader.CheckReportHeaderDialogAndReset();
                    //Recovery: Connect with edit view again
                    timePartsReportViewerPart = homePage.GetComponentByID<ReportViewerPart>("c38fd290-a09a-4162-bc39-d362719433e2");
                    timePartsReportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;

                }
            });            
        }

        /// <summary>
        /// Checks that a timespan inline field gives seconds, minutes and two string formats. It
        /// then applies a text filter on the seconds column.
        /// </summary>
        [Test]
        public void TimespanInlineFieldTest()
        {
            string pageName = "TimespanInlineFieldPage";
            string componentId = "b851de4d-0556-4e7a-a42b-4805ca90c42a";
            WebTestRunner.RunTest((driver) =>
            {
                //Arrange
                HomePage homePage = new HomePage(driver, GRID_VIEW_FOLDER_ID, pageName);
                // Called without a timeout, unlike the other tests here, so the page model's
                // default wait applies.
                homePage.WaitForPortalSpinner();
                //Expected value formations
                var culture = new System.Globalization.CultureInfo("en-US"); //setting explicitly for havings lesser numbers of assumption about execution machine.
                // The en-US culture fixes how the expected timespan strings are parsed. SetMode
                // returns the part, so the lookup and the Grid switch happen in one call, and the
                // spinner wait follows.
                ReportViewerPart firstReportViewerPart = homePage.GetComponentByID<ReportViewerPart>(componentId).SetMode(ReportViewMode.Grid);
                firstReportViewerPart.ReportViewer.WaitUntilSpinnerGone();

                //Assert1: Verify all 3 elements are coming (Report Viewer part is loaded, Default view is Grid view and grid view is loaded)
                FrameworkUnitTestAssertion.Assert(firstReportViewerPart.ReportViewer.IsReportViewerPartLoaded(), $"'{pageName}' Page not loaded");
                // These load checks sit outside the try, so a page that fails to load skips the
                // finally reset.
                FrameworkUnitTestAssertion.Assert(firstReportViewerPart.ReportViewer.GridView.IsViewLoaded(), $"Report View not loaded with Grid View");
                try
                {
                    //Assert2 : Verify that values are populated for all columns based on timespan inline field
                    string[] expectedValuesFromTimeSpanTotalSeconds = new string[] { "127", "3904", "4085" };
                    // Each string equals the seconds above: 127 = 2·60 + 7 gives 00:02:07, 3904 =
                    // 3600 + 5·60 + 4 gives 01:05:04, and 4085 = 3600 + 8·60 + 5 gives 01:08:05.
                    string[] expectedTimespanApiOutput = new string[] { "00:02:07", "01:05:04", "01:08:05" };
                    // Expected minutes are computed instead of written out: 00:02:07 gives 127/60
                    // ≈ 2.1167. ToString() with no format then formats that double with the
                    // current thread culture.
                    string[] expectedValuesFromTimeSpanTotalMinutes = expectedTimespanApiOutput.Select(x => TimeSpan.Parse(x, culture).TotalMinutes.ToString()).ToArray();
                    string[] expectedValuesFromTimeSpanToStringConstantPattern = expectedTimespanApiOutput;
                    // The custom pattern shows hours without a leading zero, so 01:05:04 appears
                    // as 1:05:04.
                    string[] expectedValuesFromTimeSpanToStringCustomPattern = new string[] { "0:02:07", "1:05:04", "1:08:05" };

                    // The four timespan columns are at indices 0 to 3, in the same order as the
                    // expected arrays are declared.
                    FrameworkUnitTestAssertion.Assert(firstReportViewerPart.ReportViewer.GridView.ColumnHasExpectedValuesWithWait("timespan total seconds field", 0, expectedValuesFromTimeSpanTotalSeconds), "Fail :Timespan total seconds field data does not match with expected value");
                    FrameworkUnitTestAssertion.Assert(firstReportViewerPart.ReportViewer.GridView.ColumnHasExpectedValuesWithWait("timespan total minutes field", 1, expectedValuesFromTimeSpanTotalMinutes), "Fail :Timespan total minutes field data does not match with expected value");
                    FrameworkUnitTestAssertion.Assert(firstReportViewerPart.ReportViewer.GridView.ColumnHasExpectedValuesWithWait("timespan constant format field", 2, expectedValuesFromTimeSpanToStringConstantPattern), "Fail :Timespan constant field data does not match with expected value");
                    FrameworkUnitTestAssertion.Assert(firstReportViewerPart.ReportViewer.GridView.ColumnHasExpectedValuesWithWait("timespan custom format field", 3, expectedValuesFromTimeSpanToStringCustomPattern), "Fail :Timespan custom field data does not match with expected value");

                    //Act3: Verify column wise filtering on Timespan Inline field
                    string filterColumnName = "timespan_total_seconds_field";

                    // Check any filter present on report
                    FrameworkUnitTestAssertion.Assert(!firstReportViewerPart.ReportViewer.GridView.CheckAnyFilterPresent(), "Fail: RVSP : It is expected that no filtering is present on report viewer but it has some filtering.");

                    // Filter applied on timespan total seconds field with "04"
                    firstReportViewerPart.ReportViewer.GridView.DoColumnFiltering(filterColumnName, "04");
                    // Of 127, 3904 and 4085, only 3904 contains the text "04". 4085 has "40" but
                    // not "04".
                    string[] expectedValueExpressionPartsAfterFiltering = new string[] { "3904" };
                    // The filtered column is checked at index 0, the same index it had before
                    // filtering.
                    firstReportViewerPart.ReportViewer.GridView.AssertColumnValues(filterColumnName, 0, expectedValueExpressionPartsAfterFiltering, $"Fail : RVSP : After filter is applied to '{filterColumnName}' column, It's values are not matching with expected values", 5);
                }
                finally
                {
                    // Same recovery as the other tests: reset the header, then fetch the part
                    // again by componentId and put it back in Grid mode.
                    firstReportViewerPart.ReportViewer.ReportHeader.CheckReportHeaderDialogAndReset();
                    //Recovery: Connect with edit view again
                    firstReportViewerPart = homePage.GetComponentByID<ReportViewerPart>(componentId);
                    firstReportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                }
            });
        }
        
        /// <summary>
        /// Checks the values of a match inline field, then a column text filter on it.
        /// </summary>
        [Test]
        public void MatchInlineFieldTest()
        {
            string pageName = "MatchInlineFieldPage";
            string componentId = "2a8d626f-eced-43f7-b011-08e6ebabda66";
            WebTestRunner.RunTest((driver) =>
            {
                //Arrange
                HomePage homePage = new HomePage(driver, GRID_VIEW_FOLDER_ID, pageName);
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(2));
                // The part is fetched and put in Grid mode before the try. Here the load checks
                // sit inside the try, so they also run under the finally reset.
                ReportViewerPart firstReportViewerPart = homePage.GetComponentByID<ReportViewerPart>(componentId);
                firstReportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;

                // Unlike the other tests, a failed load check here still leads to the header reset
                // in finally.
                try
                {
                    //Assert1: Verify all 3 elements are coming (Report Viewer part is loaded, Default view is Grid view and grid view is loaded)
                    FrameworkUnitTestAssertion.Assert(firstReportViewerPart.ReportViewer.IsReportViewerPartLoaded(), $"'{pageName}' Page not loaded");
                    FrameworkUnitTestAssertion.Assert(firstReportViewerPart.ReportViewer.GridView.IsViewLoaded(), $"Report View not loaded with Grid View");

                    //Assert2 : Verify that values are populated for all fields.
                    string[] expectedValues = new string[] { "Ducati SuperSport", "Honda Rebel 300/500", "Bike_New_Model", "Kawasaki Z125 Pro"};
                    // The match column is checked at index 2 with four rows. The failure message
                    // is empty, so a mismatch here reports no text.
                    FrameworkUnitTestAssertion.Assert(firstReportViewerPart.ReportViewer.GridView.ColumnHasExpectedValuesWithWait("match inline field", 2, expectedValues), "");
                    //Act3: Verify column wise filtering with match operator to apply
                    string filterColumnName = "match_inline_field";

                    // Check any filter present on report
                    FrameworkUnitTestAssertion.Assert(!firstReportViewerPart.ReportViewer.GridView.CheckAnyFilterPresent(), "Fail: RVSP : It is expected that no filtering is present on report viewer but it has some filtering.");

                    // Filter applied on match inline field with "_"
                    firstReportViewerPart.ReportViewer.GridView.DoColumnFiltering(filterColumnName, "_");
                    // "_" occurs only in Bike_New_Model among the four values, so one row remains.
                    string[] expectedValueAfterFiltering = new string[] { "Bike_New_Model" };
                    firstReportViewerPart.ReportViewer.GridView.AssertColumnValues(filterColumnName, 2, expectedValueAfterFiltering, $"Fail : RVSP : After filter is applied to '{filterColumnName}' column, It's values are not matching with expected values", 5);
                }
                finally
                {
                    // The reset in finally clears the "_" column filter, so the next test's
                    // no-filter check can hold.
                    firstReportViewerPart.ReportViewer.ReportHeader.CheckReportHeaderDialogAndReset();
                    //Recovery: Connect with edit view again
                    firstReportViewerPart = homePage.GetComponentByID<ReportViewerPart>(componentId);
                    firstReportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                }
            });
        }
    }
}
