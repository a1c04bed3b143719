/*
 * Browser tests check how report grids show and filter formatted values. Each test opens a portal
 * page through WebTestRunner, looks up report viewer parts by component ID, puts them into grid
 * mode and asserts they have loaded before reading any cell. Expected strings come from the grid
 * page model's own formatting helpers for a given culture and are compared with cell text read
 * from the browser, so the culture handed to a helper must match the culture the page renders in.
 * Two tests start a flow by ID before reading and another in a finally block, and the culture test
 * also creates an account and deletes it afterwards.
 */
using System;
using JaltaTec.UnitTests.Web;
using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests.Web.PageModels.Report;
using System.Globalization;
using OpenQA.Selenium.Remote;
using TorveNor.Utilities.Data;
using JaltaTec.UnitTests.Web.PageModels.Report.Common;
using OpenQA.Selenium;
using TorveNor.ServiceLayer.Utilities;
using NUnit.Framework;
using JaltaTec.UnitTests;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Report.Views
{
    public partial class GridViewTest : BaseUnitTest
    {
        /// <summary>
        /// Covers nullable columns on one page: seven date formats on one viewer, seven more on a
        /// second viewer and six number formats on a third, each checked against one known value.
        /// </summary>
        [Test]
        public void NullableColumnFormatting()
        {
            // All page work runs inside the runner's callback, which supplies the Selenium driver
            // used to build the page model.
            WebTestRunner.RunTest((driver) =>
            {
                string pageName = "NullableColumnFormattingTestPage";
                // Expected strings are formatted with en-US, so this test holds only while the
                // page renders in that culture; under another culture the date and number texts
                // differ and every comparison fails.
                CultureInfo culture = new CultureInfo("en-US");
                // Opens the named page in the folder given by the ID; the spinner wait that
                // follows lets the portal finish loading before components are looked up.
                HomePage homePage = new HomePage(driver, "a2f90638-e183-11e7-b04a-902b34bb47a3", pageName);
                homePage.WaitForPortalSpinner();
                ReportViewerPart dateTimeReportViewer = homePage.GetComponentByID<ReportViewerPart>("49f3b2f8-076b-45f3-a615-803d68a624a0");
                // Grid mode is set before the load checks, because the GridView checks and cell
                // reads below work on the grid layout.
                dateTimeReportViewer.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                FrameworkUnitTestAssertion.Assert(dateTimeReportViewer.ReportViewer.IsDataLoaded(), $"'{pageName}' Page not loaded");
                FrameworkUnitTestAssertion.Assert(dateTimeReportViewer.ReportViewer.GridView.IsViewLoaded(), "Report View not loaded with Grid View");

                // The second viewer supplies the other seven date formats, read from the same
                // column name at indexes 0 to 6.
                ReportViewerPart dateTimeByCSReportViewer = homePage.GetComponentByID<ReportViewerPart>("0bf22b67-632b-4c62-a4f4-999c4b1c4982");
                dateTimeByCSReportViewer.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                FrameworkUnitTestAssertion.Assert(dateTimeByCSReportViewer.ReportViewer.IsDataLoaded(), $"'{pageName}' Page not loaded");
                FrameworkUnitTestAssertion.Assert(dateTimeByCSReportViewer.ReportViewer.GridView.IsViewLoaded(), "Report View not loaded with Grid View");

                // The third viewer holds the number cells checked at the end against the value 23.
                ReportViewerPart numberReportViewer = homePage.GetComponentByID<ReportViewerPart>("dd6d980f-c817-41e7-bfff-7e9dc14ea7d1");
                numberReportViewer.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                FrameworkUnitTestAssertion.Assert(numberReportViewer.ReportViewer.IsDataLoaded(), $"'{pageName}' Page not loaded");
                FrameworkUnitTestAssertion.Assert(numberReportViewer.ReportViewer.GridView.IsViewLoaded(), "Report View not loaded with Grid View");

                // Every date cell is expected to hold this one instant, 23 May 2018 at 15:18:37,
                // rendered in a different format for each column index.
                DateTime dateTime = new DateTime(2018, 5, 23, 15, 18, 37);
                string expectedValue = dateTimeReportViewer.ReportViewer.GridView.GetFormattedDateTimeValue(DateTimeFormat.LongUICulture, dateTime, culture);
                // AssertCellValue and the GetCellValue call after it both read row 1 of
                // date_of_birth at index 0; the explicit comparison that follows gives a message
                // naming the format that failed.
                dateTimeReportViewer.ReportViewer.GridView.AssertCellValue(1, "date_of_birth", 0, expectedValue);
                string matchingValue = dateTimeReportViewer.ReportViewer.GridView.GetCellValue("1", "date_of_birth", 0);

                FrameworkUnitTestAssertion.Assert(expectedValue.Equals(matchingValue), $"Fail: Formatted datetime value according to DateTimeFormat - '{DateTimeFormat.LongUICulture.ToString()}' does not matched. Expected is '{expectedValue}' and actual is '{matchingValue}'");

                // From here each block pairs one format with the next index: ShortUICulture with
                // 1, GeneralUICulture with 2, and so on up to Day with 6. Reordering the grid's
                // columns would require changing these indexes.
                expectedValue = dateTimeReportViewer.ReportViewer.GridView.GetFormattedDateTimeValue(DateTimeFormat.ShortUICulture, dateTime, culture);
                matchingValue = dateTimeReportViewer.ReportViewer.GridView.GetCellValue("1", "date_of_birth", 1);
                FrameworkUnitTestAssertion.Assert(expectedValue.Equals(matchingValue), $"Fail: Formatted datetime value according to DateTimeFormat - '{DateTimeFormat.ShortUICulture.ToString()}' does not matched. Expected is '{expectedValue}' and actual is '{matchingValue}'");

                expectedValue = dateTimeReportViewer.ReportViewer.GridView.GetFormattedDateTimeValue(DateTimeFormat.GeneralUICulture, dateTime, culture);
                matchingValue = dateTimeReportViewer.ReportViewer.GridView.GetCellValue("1", "date_of_birth", 2);
                FrameworkUnitTestAssertion.Assert(expectedValue.Equals(matchingValue), $"Fail: Formatted datetime value according to DateTimeFormat - '{DateTimeFormat.GeneralUICulture.ToString()}' does not matched. Expected is '{expectedValue}' and actual is '{matchingValue}'");

                expectedValue = dateTimeReportViewer.ReportViewer.GridView.GetFormattedDateTimeValue(DateTimeFormat.YearMonth, dateTime, culture);
                matchingValue = dateTimeReportViewer.ReportViewer.GridView.GetCellValue("1", "date_of_birth", 3);
                FrameworkUnitTestAssertion.Assert(expectedValue.Equals(matchingValue), $"Fail: Formatted datetime value according to DateTimeFormat - '{DateTimeFormat.YearMonth.ToString()}' does not matched. Expected is '{expectedValue}' and actual is '{matchingValue}'");

                expectedValue = dateTimeReportViewer.ReportViewer.GridView.GetFormattedDateTimeValue(DateTimeFormat.MonthDay, dateTime, culture);
                matchingValue = dateTimeReportViewer.ReportViewer.GridView.GetCellValue("1", "date_of_birth", 4);
                FrameworkUnitTestAssertion.Assert(expectedValue.Equals(matchingValue), $"Fail: Formatted datetime value according to DateTimeFormat - '{DateTimeFormat.MonthDay.ToString()}' does not matched. Expected is '{expectedValue}' and actual is '{matchingValue}'");

                expectedValue = dateTimeReportViewer.ReportViewer.GridView.GetFormattedDateTimeValue(DateTimeFormat.Time, dateTime, culture);
                matchingValue = dateTimeReportViewer.ReportViewer.GridView.GetCellValue("1", "date_of_birth", 5);
                FrameworkUnitTestAssertion.Assert(expectedValue.Equals(matchingValue), $"Fail: Formatted datetime value according to DateTimeFormat - '{DateTimeFormat.Time.ToString()}' does not matched. Expected is '{expectedValue}' and actual is '{matchingValue}'");

                expectedValue = dateTimeReportViewer.ReportViewer.GridView.GetFormattedDateTimeValue(DateTimeFormat.Day, dateTime, culture);
                matchingValue = dateTimeReportViewer.ReportViewer.GridView.GetCellValue("1", "date_of_birth", 6);
                FrameworkUnitTestAssertion.Assert(expectedValue.Equals(matchingValue), $"Fail: Formatted datetime value according to DateTimeFormat - '{DateTimeFormat.Day.ToString()}' does not matched. Expected is '{expectedValue}' and actual is '{matchingValue}'");

                // Index numbering restarts at 0 on the second viewer, so DayOfWeek reads index 0
                // of that grid, not index 7.
                expectedValue = dateTimeByCSReportViewer.ReportViewer.GridView.GetFormattedDateTimeValue(DateTimeFormat.DayOfWeek, dateTime, culture);
                matchingValue = dateTimeByCSReportViewer.ReportViewer.GridView.GetCellValue("1", "date_of_birth", 0);
                FrameworkUnitTestAssertion.Assert(expectedValue.Equals(matchingValue), $"Fail: Formatted datetime value according to DateTimeFormat - '{DateTimeFormat.DayOfWeek.ToString()}' does not matched. Expected is '{expectedValue}' and actual is '{matchingValue}'");

                expectedValue = dateTimeByCSReportViewer.ReportViewer.GridView.GetFormattedDateTimeValue(DateTimeFormat.FileSystemSafe, dateTime, culture);
                matchingValue = dateTimeByCSReportViewer.ReportViewer.GridView.GetCellValue("1", "date_of_birth", 1);
                FrameworkUnitTestAssertion.Assert(expectedValue.Equals(matchingValue), $"Fail: Formatted datetime value according to DateTimeFormat - '{DateTimeFormat.FileSystemSafe.ToString()}' does not matched. Expected is '{expectedValue}' and actual is '{matchingValue}'");

                expectedValue = dateTimeByCSReportViewer.ReportViewer.GridView.GetFormattedDateTimeValue(DateTimeFormat.Universal, dateTime, culture);
                matchingValue = dateTimeByCSReportViewer.ReportViewer.GridView.GetCellValue("1", "date_of_birth", 2);
                FrameworkUnitTestAssertion.Assert(expectedValue.Equals(matchingValue), $"Fail: Formatted datetime value according to DateTimeFormat - '{DateTimeFormat.Universal.ToString()}' does not matched. Expected is '{expectedValue}' and actual is '{matchingValue}'");

                expectedValue = dateTimeByCSReportViewer.ReportViewer.GridView.GetFormattedDateTimeValue(DateTimeFormat.Full, dateTime, culture);
                matchingValue = dateTimeByCSReportViewer.ReportViewer.GridView.GetCellValue("1", "date_of_birth", 3);
                FrameworkUnitTestAssertion.Assert(expectedValue.Equals(matchingValue), $"Fail: Formatted datetime value according to DateTimeFormat - '{DateTimeFormat.Full.ToString()}' does not matched. Expected is '{expectedValue}' and actual is '{matchingValue}'");

                expectedValue = dateTimeByCSReportViewer.ReportViewer.GridView.GetFormattedDateTimeValue(DateTimeFormat.FullyDescriptive, dateTime, culture);
                matchingValue = dateTimeByCSReportViewer.ReportViewer.GridView.GetCellValue("1", "date_of_birth", 4);
                FrameworkUnitTestAssertion.Assert(expectedValue.Equals(matchingValue), $"Fail: Formatted datetime value according to DateTimeFormat - '{DateTimeFormat.FullyDescriptive.ToString()}' does not matched. Expected is '{expectedValue}' and actual is '{matchingValue}'");

                expectedValue = dateTimeByCSReportViewer.ReportViewer.GridView.GetFormattedDateTimeValue(DateTimeFormat.WeekYear, dateTime, culture);
                matchingValue = dateTimeByCSReportViewer.ReportViewer.GridView.GetCellValue("1", "date_of_birth", 5);
                FrameworkUnitTestAssertion.Assert(expectedValue.Equals(matchingValue), $"Fail: Formatted datetime value according to DateTimeFormat - '{DateTimeFormat.WeekYear.ToString()}' does not matched. Expected is '{expectedValue}' and actual is '{matchingValue}'");

                // CustomCSharp takes the pattern as an extra argument; read as a .NET custom
                // pattern, dd-MM-yyyy HH:mm:ss renders the test instant as 23-05-2018 15:18:37, on
                // a 24-hour clock.
                expectedValue = dateTimeByCSReportViewer.ReportViewer.GridView.GetFormattedDateTimeValue(DateTimeFormat.CustomCSharp, dateTime, culture, "dd-MM-yyyy HH:mm:ss");
                matchingValue = dateTimeByCSReportViewer.ReportViewer.GridView.GetCellValue("1", "date_of_birth", 6);
                FrameworkUnitTestAssertion.Assert(expectedValue.Equals(matchingValue), $"Fail: Formatted datetime value according to DateTimeFormat - '{DateTimeFormat.CustomCSharp.ToString()}' does not matched. Expected is '{expectedValue}' and actual is '{matchingValue}'");

                // Number cells are read from row 0 of the Age column, while the date cells above
                // come from row 1.
                int number = 23;
                expectedValue = numberReportViewer.ReportViewer.GridView.GetFormattedNumber(NumberFormat.General, number, culture);
                matchingValue = numberReportViewer.ReportViewer.GridView.GetCellValue("0", "Age", 0);
                FrameworkUnitTestAssertion.Assert(expectedValue.Equals(matchingValue), $"Fail: Formatted Number value according to NumberFormat - '{NumberFormat.General.ToString()}' does not matched. Expected is '{expectedValue}' and actual is '{matchingValue}'");
                expectedValue = numberReportViewer.ReportViewer.GridView.GetFormattedNumber(NumberFormat.Normal, number, culture);
                matchingValue = numberReportViewer.ReportViewer.GridView.GetCellValue("0", "Age", 1);
                FrameworkUnitTestAssertion.Assert(expectedValue.Equals(matchingValue), $"Fail: Formatted Number value according to NumberFormat - '{NumberFormat.Normal.ToString()}' does not matched. Expected is '{expectedValue}' and actual is '{matchingValue}'");
                expectedValue = numberReportViewer.ReportViewer.GridView.GetFormattedNumber(NumberFormat.Scientific, number, culture);
                matchingValue = numberReportViewer.ReportViewer.GridView.GetCellValue("0", "Age", 2);
                FrameworkUnitTestAssertion.Assert(expectedValue.Equals(matchingValue), $"Fail: Formatted Number value according to NumberFormat - '{NumberFormat.Scientific.ToString()}' does not matched. Expected is '{expectedValue}' and actual is '{matchingValue}'");
                expectedValue = numberReportViewer.ReportViewer.GridView.GetFormattedNumber(NumberFormat.Percent, number, culture);
                matchingValue = numberReportViewer.ReportViewer.GridView.GetCellValue("0", "Age", 3);
                FrameworkUnitTestAssertion.Assert(expectedValue.Equals(matchingValue), $"Fail: Formatted Number value according to NumberFormat - '{NumberFormat.Percent.ToString()}' does not matched. Expected is '{expectedValue}' and actual is '{matchingValue}'");
                expectedValue = numberReportViewer.ReportViewer.GridView.GetFormattedNumber(NumberFormat.Currency, number, culture);
                matchingValue = numberReportViewer.ReportViewer.GridView.GetCellValue("0", "Age", 4);
                FrameworkUnitTestAssertion.Assert(expectedValue.Equals(matchingValue), $"Fail: Formatted Number value according to NumberFormat - '{NumberFormat.Currency.ToString()}' does not matched. Expected is '{expectedValue}' and actual is '{matchingValue}'");
                // The custom number format is passed as a composite format string with a {0}
                // placeholder, not as a bare pattern like the date case above.
                expectedValue = numberReportViewer.ReportViewer.GridView.GetFormattedNumber(NumberFormat.CustomCSharp, number, culture, "{0:0.00}");
                matchingValue = numberReportViewer.ReportViewer.GridView.GetCellValue("0", "Age", 5);
                FrameworkUnitTestAssertion.Assert(expectedValue.Equals(matchingValue), $"Fail: Formatted Number value according to NumberFormat - '{NumberFormat.CustomCSharp.ToString()}' does not matched. Expected is '{expectedValue}' and actual is '{matchingValue}'");
            });
        }

        /// <summary>
        /// Runs three groups of number format checks in en-US against three viewers on the number
        /// format page, with a flow started before them and another after.
        /// </summary>
        [Test]
        public void NumberFormatTest()
        {
            // Page name and culture are set outside the runner callback and captured by it.
            var pageName = "NumberFormatPage";
            var cultureInfo = new CultureInfo("en-US");
            WebTestRunner.RunTest(driver =>
            {
                try
                {
                    // Starts a flow by ID before the page opens, so whatever it sets up is in
                    // place when the grids load; the row-count check on the third viewer then
                    // waits for six rows.
                    TorveNor.Design.Flow.FlowEngine.Start("a47e1e83-55ff-11e9-b17e-e0d55e9239a6");
                    var homePage = new HomePage(driver, GRID_VIEW_FOLDER_ID, pageName);
                    // Waits at most five seconds for the spinner here, unlike the parameterless
                    // wait in the first test.
                    homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
                    // The same viewer ID is used again by the filtering test below.
                    var indianCommabelow10KNumbersRepView = homePage.GetComponentByID<ReportViewerPart>("56eacf5b-1e94-4dd0-9b86-edfaa0ac9c17");
                    var indianCommaBelow10KNumberReportViewer = indianCommabelow10KNumbersRepView.ReportViewer;
                    indianCommaBelow10KNumberReportViewer.ReportViewMode = ReportViewMode.Grid;
                    FrameworkUnitTestAssertion.Assert(indianCommaBelow10KNumberReportViewer.IsReportViewerPartLoaded(), $"'{pageName}' Page not loaded");
                    FrameworkUnitTestAssertion.Assert(indianCommaBelow10KNumberReportViewer.GridView.IsViewLoaded(), "Report View not loaded with Grid View");
                    // The helper gets the grid and the culture and builds its expected strings
                    // from that culture; the culture test makes the same call with de-DE.
                    NumberFormatingOnDecimalType(indianCommaBelow10KNumberReportViewer.GridView, cultureInfo, false);

                    var digitGroupSeparatorRepView = homePage.GetComponentByID<ReportViewerPart>("8b6ae179-f59e-4927-af59-7ad4c2f8762e");
                    var digitGroupSeparatorReportViewer = digitGroupSeparatorRepView.ReportViewer;
                    digitGroupSeparatorReportViewer.ReportViewMode = ReportViewMode.Grid;
                    FrameworkUnitTestAssertion.Assert(digitGroupSeparatorReportViewer.GridView.IsViewLoaded(), "groupSeparatorReportViewer is not loaded with Grid View as default view.");
                    // Custom number formatting is checked on a separate viewer; only IsViewLoaded
                    // is asserted here, not IsReportViewerPartLoaded as for the first viewer.
                    CustomFormatingOnNumberType(digitGroupSeparatorReportViewer.GridView, cultureInfo, false);

                    var numberFormatAsNoneRepView = homePage.GetComponentByID<ReportViewerPart>("de069463-4f7a-4c85-af56-eacc5a92436f");
                    var numberFormatAsNoneReportViewer = numberFormatAsNoneRepView.ReportViewer;
                    numberFormatAsNoneReportViewer.ReportViewMode = ReportViewMode.Grid;
                    FrameworkUnitTestAssertion.Assert(numberFormatAsNoneReportViewer.GridView.IsViewLoaded(), $"Fail: ReportViewer with Number Format as None is not loaded with Grid View as default view.");
                    // Waits up to ten seconds for exactly six data rows before the helper reads
                    // cells, so the reads do not start on a grid that is still filling; the
                    // failure message reports the count found.
                    FrameworkUnitTestAssertion.Assert(numberFormatAsNoneReportViewer.GridView.MatchDataRowsCountWithWait(6, TimeSpan.FromSeconds(10)), $"Fail: Not getting expected row count on numberFormatAsNone report viewer, when creating daat via running flow, expected '6', but getting '{numberFormatAsNoneReportViewer.GridView.GetDataRowsCount()} '.");
                    NumberFormatAsNone(numberFormatAsNoneReportViewer.GridView, cultureInfo, false);
                }
                finally
                {
                    // Starts a second flow by ID in finally, so it runs whether or not any
                    // assertion above threw.
                    TorveNor.Design.Flow.FlowEngine.Start("115d62e9-5601-11e9-b17e-e0d55e9239a6");
                }
            });
        }

        /// <summary>
        /// Checks column filtering and free-text search on number, currency and percent columns of
        /// one viewer.
        /// </summary>
        [Test]
        public void NumberFormatedColumnFilteringTest()
        {
            var pageName = "NumberFormatPage";
            WebTestRunner.RunTest(driver =>
            {
                // No spinner wait here, unlike the other tests; the component lookup follows page
                // creation directly.
                var homePage = new HomePage(driver, GRID_VIEW_FOLDER_ID, pageName);
                var reportViewerPart = homePage.GetComponentByID<ReportViewerPart>("56eacf5b-1e94-4dd0-9b86-edfaa0ac9c17");
                // SetMode returns the part, so grid mode is set and the viewer taken in one chain.
                var viewer = reportViewerPart
                    .SetMode(ReportViewMode.Grid)
                    .ReportViewer;

                try
                {
                    // Baseline of four rows in default order, asserted again after each reset to
                    // show the filter was cleared.
                    viewer.GridView.AssertColumnValues("Bike Name", 0, new string[] { "Ducati", "Honda", "Yamaha", "Kawasaki" }, "Fail: Default data not matching");

                    // Test data type: Number

                    // Can filter by column (no match, no results)
                    viewer.ReportHeader.ClickOnGridFilter()
                        .AddColumnFilter("Bike Price (Number)", "87")
                        .Apply();
                    // HasNoDataWithWait waits for the grid to show no rows; the plain digits 87
                    // are expected to match nothing.
                    FrameworkUnitTestAssertion.Assert(viewer.GridView.HasNoDataWithWait(), $"Fail: Expected have no data as searched with wrong value");

                    // Can reset filter
                    viewer.ReportHeader.ClickOnGridFilter()
                        .ReplaceColumnFilter("Bike Price (Number)", "8,7")
                        .Apply();
                    // With the group separator included, 8,7 is expected to match exactly one row,
                    // Yamaha, so the filter is asserted to compare against the displayed text
                    // rather than the bare digits.
                    viewer.GridView.AssertColumnValues("Bike Name", 0, new string[] { "Yamaha" }, "Fail: Data not matching after column filtering");
                    // Reset comes before the next column's checks, and the assertion that follows
                    // confirms all four rows are back.
                    viewer.ReportHeader.ClickOnGridFilter()
                        .Reset();
                    viewer.GridView.AssertColumnValues("Bike Name", 0, new string[] { "Ducati", "Honda", "Yamaha", "Kawasaki" }, "Fail: Default data not matching, after grid filter reset");

                    // Test data type: Currency

                    // Can filter by column (no match, no results)

                    viewer.ReportHeader.ClickOnGridFilter()
                        .AddColumnFilter("Bike Price (Currency)", "499")
                        .Apply();
                    // As with the number column, 499 without currency sign or separator is
                    // expected to match no row.
                    FrameworkUnitTestAssertion.Assert(viewer.GridView.HasNoDataWithWait(), $"Fail: Expected have no data as searched with wrong value");

                    // Can reset filter
                    viewer.ReportHeader.ClickOnGridFilter()
                        .ReplaceColumnFilter("Bike Price (Currency)", "$4,99")
                        .Apply();
                    // With the dollar sign and separator, $4,99 is expected to match only Honda.
                    viewer.GridView.AssertColumnValues("Bike Name", 0, new string[] { "Honda" }, "Fail: Data not matching after column filtering");
                    viewer.ReportHeader.ClickOnGridFilter()
                        .Reset();
                    viewer.GridView.AssertColumnValues("Bike Name", 0, new string[] { "Ducati", "Honda", "Yamaha", "Kawasaki" }, "Fail: Default data not matching, after grid filter reset");

                    // Test data type: Percent

                    // Can filter by column (no match, no results)
                    viewer.ReportHeader.ClickOnGridFilter()
                        .AddColumnFilter("Bike Price (Percent)", "3000")
                        .Apply();
                    FrameworkUnitTestAssertion.Assert(viewer.GridView.HasNoDataWithWait(), $"Fail: Expected have no data as searched with wrong value");

                    // Can reset filter
                    viewer.ReportHeader.ClickOnGridFilter()
                        .Reset();
                    // Reads row 3, column Bike Price at index 5, to learn how the page writes
                    // percent values, since whether a space comes before the percent sign depends
                    // on the culture's percent pattern.
                    var localizedDataType = viewer.GridView.GetCellValue("3", "Bike Price", 5);
                    // If that cell reads 300,000.00 % with a space, the search text keeps the
                    // space; otherwise the sign follows the digits directly. Either way the suffix
                    // is meant to match the three rows asserted next.
                    var txtToSearch = localizedDataType == "300,000.00 %" ? ",000.00 %" : ",000.00%";
                    viewer.ReportHeader.ClickOnGridFilter()
                        .AddColumnFilter("Bike Price (Percent)",  txtToSearch)
                        .Apply();
                    // Only Honda is expected to drop out with this suffix; the other three rows
                    // stay in default order.
                    viewer.GridView.AssertColumnValues("Bike Name", 0, new string[] { "Ducati", "Yamaha", "Kawasaki" }, "Fail: Data not matching after column filtering");
                    viewer.ReportHeader.ClickOnGridFilter()
                        .Reset();

                    // Test edge cases

                    // Filtering using special characters
                    viewer.ReportHeader.ClickOnGridFilter()
                        .Search("$");
                    // A lone $ typed into search is expected to leave all four rows visible.
                    viewer.GridView.AssertColumnValues("Bike Name", 0, new string[] { "Ducati", "Honda", "Yamaha", "Kawasaki" }, "Fail: Data not matching, after searching with '$'");
                    viewer.ReportHeader.ClickOnGridFilter()
                        .Search("%");
                    // The % search here and the , search below are likewise expected to leave all
                    // four rows.
                    viewer.GridView.AssertColumnValues("Bike Name", 0, new string[] { "Ducati", "Honda", "Yamaha", "Kawasaki" }, "Fail: Data not matching, after searching with '%'");
                    viewer.ReportHeader.ClickOnGridFilter()
                        .Search(",");
                    viewer.GridView.AssertColumnValues("Bike Name", 0, new string[] { "Ducati", "Honda", "Yamaha", "Kawasaki" }, "Fail: Data not matching, after searching with ','" );
                }
                finally
                {
                    // Resets any open filter dialog and filter in finally, so a failed assertion
                    // does not leave this viewer filtered for other tests that open it.
                    viewer.ReportHeader.CheckReportHeaderDialogAndReset();
                }
            });
        }

        /// <summary>
        /// Repeats the number format checks for a user whose culture is de-DE, so expected values
        /// follow German formatting, where the decimal and group separators are swapped compared
        /// with en-US.
        /// </summary>
        [Test]
        public void NumberFormatWithCultureTest()
        {
            var pageName = "NumberFormatPage";
            string cultureName = "de-DE";
            // The account is created before the runner starts, outside the try, and is deleted in
            // the finally block below.
            var newUser = WebTestsHelper.AddNewAccountInDesignerGroupWithCulture(cultureName);
            // Built from the same culture name as the account, so the helpers' expected strings
            // match what the page shows that user.
            var cultureInfo = new CultureInfo(cultureName);
            WebTestRunner.RunTest(driver =>
            {
                try
                {
                    // Same setup flow as the en-US test, started before the page opens.
                    TorveNor.Design.Flow.FlowEngine.Start("a47e1e83-55ff-11e9-b17e-e0d55e9239a6");
                    // Opens the page signed in as the new account instead of the default login, so
                    // the grid renders for the account created with culture de-DE.
                    var homePage = new HomePage(driver, GRID_VIEW_FOLDER_ID, pageName, newUser.EmailAddress, "decisions");
                    homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
                    var indianCommaBelow10KNumbersRepView = homePage.GetComponentByID<ReportViewerPart>("56eacf5b-1e94-4dd0-9b86-edfaa0ac9c17");
                    var indianCommaBelow10KNumberReportViewer = indianCommaBelow10KNumbersRepView.ReportViewer;
                    indianCommaBelow10KNumberReportViewer.ReportViewMode = ReportViewMode.Grid;
                    FrameworkUnitTestAssertion.Assert(indianCommaBelow10KNumberReportViewer.IsReportViewerPartLoaded(), $"'{pageName}' Page not loaded");
                    FrameworkUnitTestAssertion.Assert(indianCommaBelow10KNumberReportViewer.GridView.IsViewLoaded(), "Report View not loaded with Grid View");
                    // Same helper calls as the en-US test, but each gets the de-DE culture.
                    NumberFormatingOnDecimalType(indianCommaBelow10KNumberReportViewer.GridView, cultureInfo, false);

                    var digitGroupSeparatorRepView = homePage.GetComponentByID<ReportViewerPart>("8b6ae179-f59e-4927-af59-7ad4c2f8762e");
                    var digitGroupSeparatorReportViewer = digitGroupSeparatorRepView.ReportViewer;
                    digitGroupSeparatorReportViewer.ReportViewMode = ReportViewMode.Grid;
                    FrameworkUnitTestAssertion.Assert(digitGroupSeparatorReportViewer.GridView.IsViewLoaded(), "groupSeparatorReportViewer is not loaded with Grid View as default view.");
                    CustomFormatingOnNumberType(digitGroupSeparatorReportViewer.GridView, cultureInfo, false);

                    var numberFormatAsNoneRepView = homePage.GetComponentByID<ReportViewerPart>("de069463-4f7a-4c85-af56-eacc5a92436f");
                    var numberFormatAsNoneReportViewer = numberFormatAsNoneRepView.ReportViewer;
                    numberFormatAsNoneReportViewer.ReportViewMode = ReportViewMode.Grid;
                    FrameworkUnitTestAssertion.Assert(numberFormatAsNoneReportViewer.GridView.IsViewLoaded(), $"Fail: ReportViewer with Number Format as None is not loaded with Grid View as default view.");
                    FrameworkUnitTestAssertion.Assert(numberFormatAsNoneReportViewer.GridView.MatchDataRowsCountWithWait(6, TimeSpan.FromSeconds(10)), $"Fail: Not getting expected row count on numberFormatAsNone report viewer, when creating daat via running flow, expected '6', but getting '{numberFormatAsNoneReportViewer.GridView.GetDataRowsCount()} '.");
                    NumberFormatAsNone(numberFormatAsNoneReportViewer.GridView, cultureInfo, false);
                }
                finally
                {
                    TorveNor.Design.Flow.FlowEngine.Start("115d62e9-5601-11e9-b17e-e0d55e9239a6");
                    // Removes the account created for this test through the ORM, after the cleanup
                    // flow has been started.
                    new TorveNor.Data.ORMapper.ORM<TorveNor.ServiceLayer.Services.Accounts.Account>().Delete(newUser, true);
                }
            });
        }
    }
}
