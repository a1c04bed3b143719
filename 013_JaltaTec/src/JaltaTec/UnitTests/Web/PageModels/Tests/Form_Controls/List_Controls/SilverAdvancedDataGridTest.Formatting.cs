/*
 * End-to-end browser tests check how advanced data grids on flow pages render date-time and
 * numeric columns. Each test hands its body to WebTestRunner.RunTest, opens a RunFlowPage, looks
 * up grid and button components by fixed identifiers, sets each grid's mode and Culture, and
 * asserts that the view loaded before it reads any cells. Expected strings come from the grid
 * view's own GetFormattedDateTimeValue or GetFormattedNumber, fed a known value, the shared
 * cultureInfo and an optional pattern. Each is compared with the text GetCellValue reads from the
 * page. NumberFormatTest runs its checks between two synchronous flow runs, the second in a
 * finally block, and changes cultureInfo between its last assertions.
 */
using TorveNor.Utilities.Data;
using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests.Web.PageModels.Tests.Report.Views;
using NUnit.Framework;
using OpenQA.Selenium.Chrome;
using OpenQA.Selenium.Firefox;
using OpenQA.Selenium.Remote;
using System;
using OpenQA.Selenium;
using DataPair = TorveNor.ServiceLayer.Services.ContextData.DataPair;
using TorveNor.Design.Flow;
using SeleniumExtras.WaitHelpers;
using OpenQA.Selenium.Support.UI;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Form_Controls.List_Controls
{
    public partial class SilverAdvancedDataGridTest : BaseUnitTest
    {
        #region Form (32101)
        /// <summary>
        /// Checks one date-time value across five InfoOnly grids, three DOB columns each, and that
        /// the picker icon appears only on the first grid's date-and-time column when edited. The
        /// expected text is built locally for each DateTimeFormat member, so each format is checked
        /// against the grid's rendering rather than a fixed string.
        /// </summary>
        [Test]
        public void DateTimeColumnFormatting()
        {
            // RunTest supplies the RemoteWebDriver that every page model in the body is bound to,
            // so all lookups and clicks below go through that one browser session.
            WebTestRunner.RunTest(new Action<RemoteWebDriver>(driver =>
            {
                // Opens the flow page as UserId with Password. Every component lookup below is
                // resolved against this page object.
                RunFlowPage runFlowPage = new RunFlowPage(driver, "99b9faa6-c0d4-11e8-9c44-902b34b3f4ae", UserId, Password);
                // SetDataGridMode returns the grid itself, which lets each lookup and its mode
                // setting share one statement. InfoOnly is the mode the page model is told to
                // expect for all five grids here.
                SilverAdvancedDataGrid firstDataGridWithDateTimeColumn = runFlowPage.GetComponentByID<SilverAdvancedDataGrid>("3cafa0d0-aed7-4a77-9589-72f404809a4b").SetDataGridMode(AdvancedDataGridMode.InfoOnly);
                SilverAdvancedDataGrid secondDataGridWithDateTimeColumn = runFlowPage.GetComponentByID<SilverAdvancedDataGrid>("f802edb5-e0ef-442e-8f9a-c9a83514f852").SetDataGridMode(AdvancedDataGridMode.InfoOnly);
                SilverAdvancedDataGrid thirdDataGridWithDateTimeColumn = runFlowPage.GetComponentByID<SilverAdvancedDataGrid>("fa0cf236-f7a2-4606-872d-2405f9697d7e").SetDataGridMode(AdvancedDataGridMode.InfoOnly);
                SilverAdvancedDataGrid fourthDataGridWithDateTimeColumn = runFlowPage.GetComponentByID<SilverAdvancedDataGrid>("ae4e07ee-ca96-4121-a005-34b50fb44e6b").SetDataGridMode(AdvancedDataGridMode.InfoOnly);
                SilverAdvancedDataGrid fifthDataGridWithDateTimeColumn = runFlowPage.GetComponentByID<SilverAdvancedDataGrid>("d5ea8643-50d0-444b-b427-30de2d3fefb7").SetDataGridMode(AdvancedDataGridMode.InfoOnly);

                // This button is looked up, but the method never clicks it.
                SilverButton getValueButton = runFlowPage.GetComponentByID<SilverButton>("d51456b0-a887-4f15-8a56-a6fa71618de4");

                // Verify that grid is loaded
                FrameworkUnitTestAssertion.Assert(firstDataGridWithDateTimeColumn.AdvancedGridView.IsViewLoaded(),
                    "Advanced Data Grid as InfoOnly with DateTimeColumn with formatting 'ShortDateAndTime, ShortDate and FullDate' does not loaded with grid view");
                // Each grid gets its own load check before any cell is read. The message names the
                // three formats that grid's DOB columns carry, in the order the index argument
                // reads them below.
                FrameworkUnitTestAssertion.Assert(secondDataGridWithDateTimeColumn.AdvancedGridView.IsViewLoaded(),
                    "Advanced Data Grid as InfoOnly with DateTimeColumn with formatting 'ShortTime, FullTime and LongDateAndTime' does not loaded with grid view");
                FrameworkUnitTestAssertion.Assert(thirdDataGridWithDateTimeColumn.AdvancedGridView.IsViewLoaded(),
                    "Advanced Data Grid as InfoOnly with DateTimeColumn with formatting 'FullDateAndTime, YearAndMonth and MonthAndDay' does not loaded with grid view");
                FrameworkUnitTestAssertion.Assert(fourthDataGridWithDateTimeColumn.AdvancedGridView.IsViewLoaded(),
                    "Advanced Data Grid as InfoOnly with DateTimeColumn with formatting 'Year, Month and Day' does not loaded with grid view");
                FrameworkUnitTestAssertion.Assert(fifthDataGridWithDateTimeColumn.AdvancedGridView.IsViewLoaded(),
                    "Advanced Data Grid as InfoOnly with DateTimeColumn with formatting 'Other and Date' does not loaded with grid view");

                // Set culture to data grid
                firstDataGridWithDateTimeColumn.Culture = Culture;
                // The grids receive Culture, while the expected strings below are built from
                // cultureInfo. The two must describe the same culture, or every comparison would
                // differ in month names, separators or ordering.
                secondDataGridWithDateTimeColumn.Culture = Culture;
                thirdDataGridWithDateTimeColumn.Culture = Culture;
                fourthDataGridWithDateTimeColumn.Culture = Culture;
                fifthDataGridWithDateTimeColumn.Culture = Culture;
                // This is the value the DOB cells are expected to hold, with seconds set, so the
                // time formats have a full time of day to show. 14 November 1992 falls on a
                // Saturday, which matters only for the patterns that print the day name.
                DateTime dobToBeVerified = new DateTime(1992, 11, 14, 11, 15, 30);

                // Verify date time values as per the formatting using GetFormattedDateTimeValue and GetCellValue
                string expectedValue = firstDataGridWithDateTimeColumn.AdvancedGridView.GetFormattedDateTimeValue(DateTimeFormat.ShortDateTime, dobToBeVerified, cultureInfo, null);
                // The arguments are the string "0", the column title "DOB" and an index. Indexes
                // 0, 1 and 2 read the three same-titled DOB columns of one grid, so the index must
                // match the order of the formats in that grid's load message.
                string actualValue = firstDataGridWithDateTimeColumn.AdvancedGridView.GetCellValue("0", "DOB", 0, true);
                FrameworkUnitTestAssertion.Assert(expectedValue.Equals(actualValue),  "Fail: Formatted datetime value according to DateTimeFormat - '" + DateTimeFormat.ShortDateTime.ToString() + "' does not matched. Expected is '" + expectedValue + "' and actual is '" + actualValue + "'");

                // Same row and title with index 1. Only the DateTimeFormat member and the index
                // change from one block to the next, and each format is paired with the column at
                // that position.
                expectedValue = firstDataGridWithDateTimeColumn.AdvancedGridView.GetFormattedDateTimeValue(DateTimeFormat.ShortDate, dobToBeVerified, cultureInfo, null);
                actualValue = firstDataGridWithDateTimeColumn.AdvancedGridView.GetCellValue("0", "DOB", 1, true);
                FrameworkUnitTestAssertion.Assert(expectedValue.Equals(actualValue), "Fail: Formatted datetime value according to DateTimeFormat - '" + DateTimeFormat.ShortDate.ToString() + "' does not matched. Expected is '" + expectedValue + "' and actual is '" + actualValue + "'");

                // Index 2 of the first grid is checked against LongDate.
                expectedValue = firstDataGridWithDateTimeColumn.AdvancedGridView.GetFormattedDateTimeValue(DateTimeFormat.LongDate, dobToBeVerified, cultureInfo, null);
                actualValue = firstDataGridWithDateTimeColumn.AdvancedGridView.GetCellValue("0", "DOB", 2, true);
                FrameworkUnitTestAssertion.Assert(expectedValue.Equals(actualValue), "Fail: Formatted datetime value according to DateTimeFormat - '" + DateTimeFormat.LongDate.ToString() + "' does not matched. Expected is '" + expectedValue + "' and actual is '" + actualValue + "'");

                // The second grid holds the time-bearing formats. ShortTime should show the 11:15
                // part of the value, and LongTime should add the 30 seconds.
                expectedValue = secondDataGridWithDateTimeColumn.AdvancedGridView.GetFormattedDateTimeValue(DateTimeFormat.ShortTime, dobToBeVerified, cultureInfo, null);
                actualValue = secondDataGridWithDateTimeColumn.AdvancedGridView.GetCellValue("0", "DOB", 0, true);
                FrameworkUnitTestAssertion.Assert(expectedValue.Equals(actualValue), "Fail: Formatted datetime value according to DateTimeFormat - '" + DateTimeFormat.ShortTime.ToString() + "' does not matched. Expected is '" + expectedValue + "' and actual is '" + actualValue + "'");

                expectedValue = secondDataGridWithDateTimeColumn.AdvancedGridView.GetFormattedDateTimeValue(DateTimeFormat.LongTime, dobToBeVerified, cultureInfo, null);
                actualValue = secondDataGridWithDateTimeColumn.AdvancedGridView.GetCellValue("0", "DOB", 1, true);
                FrameworkUnitTestAssertion.Assert(expectedValue.Equals(actualValue), "Fail: Formatted datetime value according to DateTimeFormat - '" + DateTimeFormat.LongTime.ToString() + "' does not matched. Expected is '" + expectedValue + "' and actual is '" + actualValue + "'");

                // LongDateTime is read from index 2, the third DOB column of the second grid.
                expectedValue = secondDataGridWithDateTimeColumn.AdvancedGridView.GetFormattedDateTimeValue(DateTimeFormat.LongDateTime, dobToBeVerified, cultureInfo, null);
                actualValue = secondDataGridWithDateTimeColumn.AdvancedGridView.GetCellValue("0", "DOB", 2, true);
                FrameworkUnitTestAssertion.Assert(expectedValue.Equals(actualValue), "Fail: Formatted datetime value according to DateTimeFormat - '" + DateTimeFormat.LongDateTime.ToString() + "' does not matched. Expected is '" + expectedValue + "' and actual is '" + actualValue + "'");

                // The third grid covers full date-and-time and the partial YearMonth and MonthDay
                // formats. For those partial formats only part of 14 November 1992 should reach
                // the expected text.
                expectedValue = thirdDataGridWithDateTimeColumn.AdvancedGridView.GetFormattedDateTimeValue(DateTimeFormat.FullDateTime, dobToBeVerified, cultureInfo, null);
                actualValue = thirdDataGridWithDateTimeColumn.AdvancedGridView.GetCellValue("0", "DOB", 0, true);
                FrameworkUnitTestAssertion.Assert(expectedValue.Equals(actualValue), "Fail: Formatted datetime value according to DateTimeFormat - '" + DateTimeFormat.FullDateTime.ToString() + "' does not matched. Expected is '" + expectedValue + "' and actual is '" + actualValue + "'");

                expectedValue = thirdDataGridWithDateTimeColumn.AdvancedGridView.GetFormattedDateTimeValue(DateTimeFormat.YearMonth, dobToBeVerified, cultureInfo, null);
                actualValue = thirdDataGridWithDateTimeColumn.AdvancedGridView.GetCellValue("0", "DOB", 1, true);
                FrameworkUnitTestAssertion.Assert(expectedValue.Equals(actualValue), "Fail: Formatted datetime value according to DateTimeFormat - '" + DateTimeFormat.YearMonth.ToString() + "' does not matched. Expected is '" + expectedValue + "' and actual is '" + actualValue + "'");

                expectedValue = thirdDataGridWithDateTimeColumn.AdvancedGridView.GetFormattedDateTimeValue(DateTimeFormat.MonthDay, dobToBeVerified, cultureInfo, null);
                actualValue = thirdDataGridWithDateTimeColumn.AdvancedGridView.GetCellValue("0", "DOB", 2, true);
                FrameworkUnitTestAssertion.Assert(expectedValue.Equals(actualValue), "Fail: Formatted datetime value according to DateTimeFormat - '" + DateTimeFormat.MonthDay.ToString() + "' does not matched. Expected is '" + expectedValue + "' and actual is '" + actualValue + "'");

                // The fourth grid isolates Year, Month and Day in its columns 0, 1 and 2, so each
                // expected string comes from a single component of the value.
                expectedValue = fourthDataGridWithDateTimeColumn.AdvancedGridView.GetFormattedDateTimeValue(DateTimeFormat.Year, dobToBeVerified, cultureInfo, null);
                actualValue = fourthDataGridWithDateTimeColumn.AdvancedGridView.GetCellValue("0", "DOB", 0, true);
                FrameworkUnitTestAssertion.Assert(expectedValue.Equals(actualValue), "Fail: Formatted datetime value according to DateTimeFormat - '" + DateTimeFormat.Year.ToString() + "' does not matched. Expected is '" + expectedValue + "' and actual is '" + actualValue + "'");

                expectedValue = fourthDataGridWithDateTimeColumn.AdvancedGridView.GetFormattedDateTimeValue(DateTimeFormat.Month, dobToBeVerified, cultureInfo, null);
                actualValue = fourthDataGridWithDateTimeColumn.AdvancedGridView.GetCellValue("0", "DOB", 1, true);
                FrameworkUnitTestAssertion.Assert(expectedValue.Equals(actualValue), "Fail: Formatted datetime value according to DateTimeFormat - '" + DateTimeFormat.Month.ToString() + "' does not matched. Expected is '" + expectedValue + "' and actual is '" + actualValue + "'");

                expectedValue = fourthDataGridWithDateTimeColumn.AdvancedGridView.GetFormattedDateTimeValue(DateTimeFormat.Day, dobToBeVerified, cultureInfo, null);
                actualValue = fourthDataGridWithDateTimeColumn.AdvancedGridView.GetCellValue("0", "DOB", 2, true);
                FrameworkUnitTestAssertion.Assert(expectedValue.Equals(actualValue), "Fail: Formatted datetime value according to DateTimeFormat - '" + DateTimeFormat.Day.ToString() + "' does not matched. Expected is '" + expectedValue + "' and actual is '" + actualValue + "'");

                // Only DateTimeFormat.Other is given a pattern here, because the other members
                // carry their own format. Applied as a .NET custom pattern with an English
                // culture, it would turn the value into "Saturday, 14 November 1992 11:15:AM": the
                // minutes are followed by ":tt", and no seconds appear.
                expectedValue = fifthDataGridWithDateTimeColumn.AdvancedGridView.GetFormattedDateTimeValue(DateTimeFormat.Other, dobToBeVerified, cultureInfo, "dddd, dd MMMM yyyy hh:mm:tt");
                actualValue = fifthDataGridWithDateTimeColumn.AdvancedGridView.GetCellValue("0", "DOB", 0, true);
                FrameworkUnitTestAssertion.Assert(expectedValue.Equals(actualValue), "Fail: Formatted datetime value according to DateTimeFormat - '" + DateTimeFormat.Other.ToString() + "' does not matched. Expected is '" + expectedValue + "' and actual is '" + actualValue + "'");

                // The last date check passes null as the pattern again, because Date is a named
                // format like the others.
                expectedValue = fifthDataGridWithDateTimeColumn.AdvancedGridView.GetFormattedDateTimeValue(DateTimeFormat.Date, dobToBeVerified, cultureInfo, null);
                actualValue = fifthDataGridWithDateTimeColumn.AdvancedGridView.GetCellValue("0", "DOB", 1, true);
                FrameworkUnitTestAssertion.Assert(expectedValue.Equals(actualValue), "Fail: Formatted datetime value according to DateTimeFormat - '" + DateTimeFormat.Date.ToString() + "' does not matched. Expected is '" + expectedValue + "' and actual is '" + actualValue + "'");

                // Verify date time picker icon is displayed on editable column
                firstDataGridWithDateTimeColumn.EditCell("0", "DOB", 0, true);
                // EditCell must run first, since this check looks at the cell in its edited state.
                // The trailing 5 is passed through unchanged to the icon check for all three
                // columns. Only this date-and-time column is expected to show the picker icon.
                FrameworkUnitTestAssertion.Assert(firstDataGridWithDateTimeColumn.IsDateTimePickerIconDisplayedOnEditableColumn("0", "DOB", 0, true, 5),
                    "Fail: Date time picker icon is not displayed on 'DOB' column having short date and time format of firstDataGridWithDateTimeColumn data grid.");

                // The second DOB column is put into edit mode before it is checked, the same way
                // as the first.
                firstDataGridWithDateTimeColumn.EditCell("0", "DOB", 1, true);
                // The assertion is negated: the short-date column must not show the picker icon
                // once edited.
                FrameworkUnitTestAssertion.Assert(!firstDataGridWithDateTimeColumn.IsDateTimePickerIconDisplayedOnEditableColumn("0", "DOB", 1, true, 5),
                    "Fail: Date time picker icon is displayed on 'DOB' column having short date format of firstDataGridWithDateTimeColumn data grid.");

                // The third DOB column is edited next, so each column is checked in its own edit
                // state.
                firstDataGridWithDateTimeColumn.EditCell("0", "DOB", 2, true);
                // The full-date column is also expected to show no picker icon.
                FrameworkUnitTestAssertion.Assert(!firstDataGridWithDateTimeColumn.IsDateTimePickerIconDisplayedOnEditableColumn("0", "DOB", 2, true, 5),
                    "Fail: Date time picker icon is displayed on 'DOB' column having full date format of firstDataGridWithDateTimeColumn data grid.");
            }));
        }

        /// <summary>
        /// Checks integer, decimal and double grids against locally formatted expectations: named
        /// NumberFormat members, custom patterns, and a per-value digit count. It also checks the
        /// grids that are looked up after a form submit.
        /// </summary>
        [Test]
        public void NumberFormatTest()
        {
            // All flow runs, lookups and assertions below share the driver that RunTest supplies.
            WebTestRunner.RunTest(new Action<RemoteWebDriver>(driver =>
            {
                // The try block ensures that the flow started in finally runs on every exit,
                // including when an assertion throws partway through.
                try
                {
                    // The flow runs synchronously, so it completes before the page is opened. The
                    // cast gives the null argument a type, so the call binds to the DataPair[]
                    // parameter.
                    FlowEngine.StartSyncFlow("a47e1e83-55ff-11e9-b17e-e0d55e9239a6", (DataPair[])null);
                    // Opens the flow page as UserId with Password, after the flow above has
                    // already run.
                    RunFlowPage runFlowPage = new RunFlowPage(driver, "7d45b394-1fb3-11e9-9c6c-902b34b3f4ae", UserId, Password);
                    // The mode and Culture are set, and the spinner is waited out, before the load
                    // assertion. That way IsViewLoaded is not evaluated while the report viewer is
                    // still busy.
                    SilverAdvancedDataGrid firstDataGridWithIntegerType = runFlowPage.GetComponentByID<SilverAdvancedDataGrid>("803ccd6e-623d-493b-bce0-0c945951bf4e").SetDataGridMode(AdvancedDataGridMode.SingleSelect);
                    firstDataGridWithIntegerType.Culture = Culture;
                    firstDataGridWithIntegerType.ReportViewer.WaitUntilSpinnerGone();

                    //Verify that grid is loaded
                    FrameworkUnitTestAssertion.Assert(firstDataGridWithIntegerType.AdvancedGridView.IsViewLoaded(),
                        "Advanced Data Grid as SingleSelect mode with multiple integer type column with different formating set on report not loaded with grid view");

                    // The decimal grid goes through the same setup order as the integer grid:
                    // lookup, mode, Culture, spinner wait, then load check.
                    SilverAdvancedDataGrid secondDataGridWithDecimalType = runFlowPage.GetComponentByID<SilverAdvancedDataGrid>("4eda2b8d-705d-4e49-95db-00aa58844e42")
                        .SetDataGridMode(AdvancedDataGridMode.SingleSelect);
                    secondDataGridWithDecimalType.Culture = Culture;
                    secondDataGridWithDecimalType.ReportViewer.WaitUntilSpinnerGone();

                    //Verify that grid is loaded
                    FrameworkUnitTestAssertion.Assert(secondDataGridWithDecimalType.AdvancedGridView.IsViewLoaded(),
                        "Advanced Data Grid as SingleSelect mode with multiple decimal type column with different formating set on report not loaded with grid view");

                    // Clicking this button later submits the form, and the grids looked up after
                    // that click are read from the page state that follows the submit.
                    SilverButton getValueButtonWithIntegerType = runFlowPage.GetComponentByID<SilverButton>("9d88d9bd-352c-43f1-9ed7-c8b8bc87caab");

                    // Verify number format type for integer type
                    GridViewTest.NumberFormatingOnIntegerType(firstDataGridWithIntegerType.AdvancedGridView, cultureInfo, true);

                    // Verify number format type for decimal type
                    string actualValue = secondDataGridWithDecimalType.AdvancedGridView.GetCellValue("0", "Bike Price", 1, true);
                    // The decimal literal has nine zero fraction digits and is formatted as
                    // General. The same value is reused for columns 1 to 5, so any difference
                    // between them comes only from the NumberFormat member.
                    string expectedValue = secondDataGridWithDecimalType.AdvancedGridView.GetFormattedNumber(NumberFormat.General, 13000.000000000m,
                        cultureInfo, null);
                    FrameworkUnitTestAssertion.Assert(actualValue == expectedValue,
                        "Fail: Formatted number value does not matched for the type 'General'. Expected: '" + expectedValue + "' and actual: " + actualValue);

                    actualValue = secondDataGridWithDecimalType.AdvancedGridView.GetCellValue("0", "Bike Price", 2, true);
                    // Number formatting goes through cultureInfo, so the group and decimal
                    // separators in the expected text follow that culture.
                    expectedValue = secondDataGridWithDecimalType.AdvancedGridView.GetFormattedNumber(NumberFormat.Number, 13000.000000000m,
                        cultureInfo, null);
                    FrameworkUnitTestAssertion.Assert(actualValue == expectedValue,
                        "Fail: Formatted number value does not matched for the type 'Number'. Expected: '" + expectedValue + "' and actual: " + actualValue);

                    actualValue = secondDataGridWithDecimalType.AdvancedGridView.GetCellValue("0", "Bike Price", 3, true);
                    // FixedPoint is read from column index 3 of the same row.
                    expectedValue = secondDataGridWithDecimalType.AdvancedGridView.GetFormattedNumber(NumberFormat.FixedPoint, 13000.000000000m,
                        cultureInfo, null);
                    FrameworkUnitTestAssertion.Assert(actualValue == expectedValue,
                        "Fail: Formatted number value does not matched for the type 'FixedPoint'. Expected: '" + expectedValue + "' and actual: " + actualValue);

                    actualValue = secondDataGridWithDecimalType.AdvancedGridView.GetCellValue("0", "Bike Price", 4, true);
                    // For Currency, the symbol and its placement also come from cultureInfo.
                    expectedValue = secondDataGridWithDecimalType.AdvancedGridView.GetFormattedNumber(NumberFormat.Currency, 13000.000000000m,
                        cultureInfo, null);
                    FrameworkUnitTestAssertion.Assert(actualValue == expectedValue,
                        "Fail: Formatted number value does not matched for the type 'Currency'. Expected: '" + expectedValue + "' and actual: " + actualValue);

                    actualValue = secondDataGridWithDecimalType.AdvancedGridView.GetCellValue("0", "Bike Price", 5, true);
                    // Under standard .NET percent formatting the value is multiplied by 100, so
                    // 13000 would read as 1,300,000 before the percent sign.
                    expectedValue = secondDataGridWithDecimalType.AdvancedGridView.GetFormattedNumber(NumberFormat.Percent, 13000.000000000m,
                        cultureInfo, null);
                    FrameworkUnitTestAssertion.Assert(actualValue == expectedValue,
                        "Fail: Formatted number value does not matched for the type 'Percent'. Expected: '" + expectedValue + "' and actual: " + actualValue);

                    // The click and the wait for submit must finish before the next lookups.
                    // Otherwise the grids found below could belong to the page from before the
                    // submit.
                    getValueButtonWithIntegerType.Click();
                    runFlowPage.WaitForFormSubmit();

                    // This grid and the next are set up in the same order as the earlier ones:
                    // lookup, mode, Culture, spinner wait, then load assertion.
                    SilverAdvancedDataGrid firstDataGridWithMultiDecType = runFlowPage.GetComponentByID<SilverAdvancedDataGrid>("689bb71d-3617-41de-9c99-91086ac3e259").SetDataGridMode(AdvancedDataGridMode.SingleSelect);
                    firstDataGridWithMultiDecType.Culture = Culture;
                    firstDataGridWithMultiDecType.ReportViewer.WaitUntilSpinnerGone();

                    //Verify that grid is loaded
                    FrameworkUnitTestAssertion.Assert(firstDataGridWithMultiDecType.AdvancedGridView.IsViewLoaded(),
                        "Advanced Data Grid as SingleSelect mode with multiple integer type column with different number formating set on report not loaded with grid view");

                    // The second grid after the submit holds the "Double Type" column used by the
                    // per-value digit checks at the end.
                    SilverAdvancedDataGrid secondDataGridWithMultiDecType = runFlowPage.GetComponentByID<SilverAdvancedDataGrid>("0a4e6677-f9d4-4859-8b0c-f6701dfc16fd").SetDataGridMode(AdvancedDataGridMode.SingleSelect);
                    secondDataGridWithMultiDecType.Culture = Culture;
                    secondDataGridWithMultiDecType.ReportViewer.WaitUntilSpinnerGone();

                    //Verify that grid is loaded
                    FrameworkUnitTestAssertion.Assert(secondDataGridWithMultiDecType.AdvancedGridView.IsViewLoaded(),
                        "Advanced Data Grid as SingleSelect mode with multiple double type column with different formating set on report not loaded with grid view");

                    // This button is looked up, but the method never clicks it.
                    SilverButton getValueButtonWithDoubleType = runFlowPage.GetComponentByID<SilverButton>("08ffb81f-7582-4bcc-a9f7-69ccfecbd791");

                    // Row "0", column index 0. Read as a .NET composite format, "{0:N9}" gives
                    // nine fraction digits, so under en-US 13000d would read "13,000.000000000".
                    actualValue = firstDataGridWithMultiDecType.AdvancedGridView.GetCellValue("0", "Bike Price", 0, true);
                    expectedValue = firstDataGridWithMultiDecType.AdvancedGridView.GetFormattedNumber(NumberFormat.Number, 13000d, cultureInfo, "{0:N9}");
                    FrameworkUnitTestAssertion.Assert(actualValue == expectedValue,
                        "Fail: Formatted number value does not matched when 'Format Type' is set as None. Expected: '" + expectedValue + "' and actual: " + actualValue);

                    // Each of these checks moves to the next row and the next Bike Price column
                    // together. With "{0:#}", 4999 would have no group separator and no fraction
                    // digits, giving "4999".
                    actualValue = firstDataGridWithMultiDecType.AdvancedGridView.GetCellValue("1", "Bike Price", 1, true);
                    expectedValue = firstDataGridWithMultiDecType.AdvancedGridView.GetFormattedNumber(NumberFormat.Number, 4999, cultureInfo, "{0:#}");
                    FrameworkUnitTestAssertion.Assert(actualValue == expectedValue,
                        "Fail: Formatted number value does not matched when Number Separator is False with Zero Decimal. Expected: '" + expectedValue + "' and actual: " + actualValue);

                    actualValue = firstDataGridWithMultiDecType.AdvancedGridView.GetCellValue("2", "Bike Price", 2, true);
                    // Read as a .NET custom format, '?' is copied through literally. The digits
                    // fill the # placeholders, so 8700 would become "8?700".
                    expectedValue = firstDataGridWithMultiDecType.AdvancedGridView.GetFormattedNumber(NumberFormat.Number, 8700, cultureInfo, "{0:#?###}");
                    FrameworkUnitTestAssertion.Assert(actualValue == expectedValue,
                        "Fail: Formatted number value does not matched when Number Separator as '?' with No Decimal. Expected: '" + expectedValue + "' and actual: " + actualValue);

                    actualValue = firstDataGridWithMultiDecType.AdvancedGridView.GetCellValue("3", "Bike Price", 3, true);
                    // In the same way, '~' is a literal and ".00000" forces five fraction digits,
                    // so 3000 would become "3~000.00000".
                    expectedValue = firstDataGridWithMultiDecType.AdvancedGridView.GetFormattedNumber(NumberFormat.Number, 3000d, cultureInfo, "{0:#~###.00000}");
                    FrameworkUnitTestAssertion.Assert(actualValue == expectedValue,
                        "Fail: Formatted number value does not matched when Number Separator as ~ with Five Decimal. Expected: '" + expectedValue + "' and actual: " + actualValue);

                    actualValue = secondDataGridWithMultiDecType.AdvancedGridView.GetCellValue("0", "Double Type", 1, true);
                    // cultureInfo is a shared object, so this assignment changes the decimal digit
                    // count that the next GetFormattedNumber call sees. The count is taken from
                    // the same value that is then formatted, which makes each expected string
                    // carry the precision of its own value.
                    cultureInfo.NumberFormat.NumberDecimalDigits = FormatUtilities.GetDecimalPlacesFromValue(12);
                    expectedValue = secondDataGridWithMultiDecType.AdvancedGridView.GetFormattedNumber(NumberFormat.Number, 12, cultureInfo, null);
                    FrameworkUnitTestAssertion.Assert(actualValue == expectedValue,
                        "Fail: Formatted number value does not matched when Number Format Type is set as None. Expected: '" + expectedValue + "' and actual: " + actualValue);

                    actualValue = secondDataGridWithMultiDecType.AdvancedGridView.GetCellValue("1", "Double Type", 1, true);
                    // The digit count is reset from each new value before formatting. Without
                    // this, the count from the previous row would carry over and change the
                    // expected precision.
                    cultureInfo.NumberFormat.NumberDecimalDigits = FormatUtilities.GetDecimalPlacesFromValue(1212.32);
                    expectedValue = secondDataGridWithMultiDecType.AdvancedGridView.GetFormattedNumber(NumberFormat.Number, 1212.32, cultureInfo, null);
                    FrameworkUnitTestAssertion.Assert(actualValue == expectedValue,
                        "Fail: Formatted number value does not matched when Number Format Type is set as None. Expected: '" + expectedValue + "' and actual: " + actualValue);

                    actualValue = secondDataGridWithMultiDecType.AdvancedGridView.GetCellValue("2", "Double Type", 1, true);
                    // The same order holds for every row: read the cell, set the digit count from
                    // the value, then format that value.
                    cultureInfo.NumberFormat.NumberDecimalDigits = FormatUtilities.GetDecimalPlacesFromValue(1234.123);
                    expectedValue = secondDataGridWithMultiDecType.AdvancedGridView.GetFormattedNumber(NumberFormat.Number, 1234.123, cultureInfo, null);
                    FrameworkUnitTestAssertion.Assert(actualValue == expectedValue,
                        "Fail: Formatted number value does not matched when Number Format Type is set as None. Expected: '" + expectedValue + "' and actual: " + actualValue);

                    actualValue = secondDataGridWithMultiDecType.AdvancedGridView.GetCellValue("3", "Double Type", 1, true);
                    // This row uses a value with six fraction digits. GetDecimalPlacesFromValue
                    // decides how many of them reach the expected text.
                    cultureInfo.NumberFormat.NumberDecimalDigits = FormatUtilities.GetDecimalPlacesFromValue(1234.567889);
                    expectedValue = secondDataGridWithMultiDecType.AdvancedGridView.GetFormattedNumber(NumberFormat.Number, 1234.567889, cultureInfo, null);
                    FrameworkUnitTestAssertion.Assert(actualValue == expectedValue,
                        "Fail: Formatted number value does not matched when Number Format Type is set as None. Expected: '" + expectedValue + "' and actual: " + actualValue);

                    actualValue = secondDataGridWithMultiDecType.AdvancedGridView.GetCellValue("4", "Double Type", 1, true);
                    // This row uses a value with a single fraction digit, which is checked against
                    // the "Double Type" column of row "4".
                    cultureInfo.NumberFormat.NumberDecimalDigits = FormatUtilities.GetDecimalPlacesFromValue(1234.9);
                    expectedValue = secondDataGridWithMultiDecType.AdvancedGridView.GetFormattedNumber(NumberFormat.Number, 1234.9, cultureInfo, null);
                    FrameworkUnitTestAssertion.Assert(actualValue == expectedValue,
                        "Fail: Formatted number value does not matched when Number Format Type is set as None. Expected: '" + expectedValue + "' and actual: " + actualValue);

                    actualValue = secondDataGridWithMultiDecType.AdvancedGridView.GetCellValue("5", "Double Type", 1, true);
                    // This row uses the largest value in the list, whose double representation may
                    // hold fewer fraction digits than the literal shows. The same double is used
                    // both for the digit count and for formatting, so the two stay consistent.
                    cultureInfo.NumberFormat.NumberDecimalDigits = FormatUtilities.GetDecimalPlacesFromValue(123456788.00234567);
                    expectedValue = secondDataGridWithMultiDecType.AdvancedGridView.GetFormattedNumber(NumberFormat.Number, 123456788.00234567, cultureInfo, null);
                    FrameworkUnitTestAssertion.Assert(actualValue == expectedValue,
                        "Fail: Formatted number value does not matched when Number Format Type is set as None. Expected: '" + expectedValue + "' and actual: " + actualValue);
                }
                finally
                {
                    // This flow runs synchronously whether the checks pass or throw, and it is the
                    // last step of the test. The cultureInfo digit count set above is not reset
                    // here.
                    FlowEngine.StartSyncFlow("115d62e9-5601-11e9-b17e-e0d55e9239a6", (DataPair[])null);
                }
            }));
        }

        #endregion
    }
}
