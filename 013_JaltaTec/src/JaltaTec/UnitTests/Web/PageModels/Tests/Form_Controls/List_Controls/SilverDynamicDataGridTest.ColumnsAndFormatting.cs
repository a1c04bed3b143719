/*
 * Browser-driven tests that open portal flows and check how dynamic data grids render, edit,
 * format and pass on data. Each test runs inside WebTestRunner.RunTest, opens a RunFlowPage by
 * flow id, finds grid and button page models by component id, and sets each grid's Culture from
 * the shared test settings. The grids themselves build the expected strings (formatted numbers and
 * date-times), and these are compared with the cell texts read back from the page. The order
 * matters: component lookups and culture assignment come first, then UI actions such as clicks and
 * edits, then assertions, which in some places poll with a timeout. UserId, Password and Culture
 * are used here but not declared in this part of the partial class.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using NUnit.Framework;
using TorveNor.Utilities.Data;
using TorveNor.Utilities.FrameworkUnitTests;
using TorveNor.ServiceLayer.Utilities;
using OpenQA.Selenium.Remote;
using JaltaTec.UnitTests.Web.PageModels;
using JaltaTec.UnitTests.Web.PageModels.Controls;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Form_Controls.List_Controls
{
    [TestFixture]
    public partial class SilverDynamicDataGridTest : BaseUnitTest
    {
        /// <summary>
        /// Runs four kinds of column checks on one form: header text and width, read-only cells in
        /// an inline edit grid, number formats in two grids, and an expandable address cell.
        /// </summary>
        [Test]
        public void ColumnPropertiesTest()
        {
            // All page objects are built from the driver passed into this delegate, so they exist
            // only for the length of this run.
            WebTestRunner.RunTest(driver =>
            {
                // Opening the flow by id with the shared credentials gives the page that every
                // later component lookup goes through.
                RunFlowPage runFlowPage = new RunFlowPage(driver, "71ffbfbe-1608-11e8-9c1c-902b34b3f4ae",
                    UserId, Password);

                // Each lookup returns a typed page model for the component with that id, and the
                // later calls assume the component is of that type.
                SilverDynamicDataGrid firstDataGrid = runFlowPage
                    .GetComponentByID<SilverDynamicDataGrid>("960f8e64-31a1-4080-bc07-5f4d968b211f");

                SilverDynamicDataGrid secondDataGrid = runFlowPage
                    .GetComponentByID<SilverDynamicDataGrid>("3c0079c7-fe8c-417b-8498-5b88b5496081");

                SilverDynamicDataGrid thirdDataGrid = runFlowPage
                    .GetComponentByID<SilverDynamicDataGrid>("b77fd853-4332-488c-834d-e45e735ca18f");

                SilverDynamicDataGrid dataGridWithAddButtonInlineEdit = runFlowPage
                    .GetComponentByID<SilverDynamicDataGrid>("232da0ba-b281-46d6-b43f-2e2f928cc1f9");

                SilverButton testButton = runFlowPage
                    .GetComponentByID<SilverButton>("6e82da18-eaa1-4cfa-9e56-9847388e5b6b");

                //Set Portal Culture if running Globalization Tests
                firstDataGrid.Culture = Culture;
                // These assignments come before any GetFormattedNumbers call, so the grids that
                // build expected values have their Culture set by then.
                // dataGridWithAddButtonInlineEdit gets no assignment and keeps whatever Culture it
                // already has.
                secondDataGrid.Culture = Culture;
                thirdDataGrid.Culture = Culture;

                //Get header name of particular dimension
                string headerName = "AccountID ~!@#$%^&*()_+|{}:<>?";
                // The header must come back with every symbol unchanged, because the check is
                // exact string equality. The failure message reads the header a second time, so it
                // shows the value at the moment of failure.
                FrameworkUnitTestAssertion.Assert((firstDataGrid.GetColumnHeaderValue("AccountID") == headerName), "AccountID column header value does not match. Expected:'" + headerName + "' but Getting: '" + firstDataGrid.GetColumnHeaderValue("AccountID") + "'.");

                //Get width of particular dimension
                FrameworkUnitTestAssertion.Assert((firstDataGrid.GetColumnHeaderWidth("AccountID") == 300), $"Data Grid: AccountID column does not render with provided width. Expected ='300' but Getting = '{firstDataGrid.GetColumnHeaderWidth("AccountID")}'.");

                //To enter data in editable grid
                firstDataGrid.EditCellOnInlineEditDataGrid(1, "Company", 0);

                // verify readonly property
                FrameworkUnitTestAssertion.Assert(!firstDataGrid.IsCellEditable(1, "Company", 0, TimeSpan.FromSeconds(2)), $"Is Read only property not working on Inline Edit grid. Company cell gets editabled after clicking on it which is not expected");

                // Each NumberFormat key can be added only once, because Dictionary.Add throws on a
                // duplicate key. GetFormattedNumbers turns this map into the expected strings for
                // the column.
                Dictionary<NumberFormat, double> numberMap = new Dictionary<NumberFormat, double>();

                //GetNumberFormat
                numberMap.Add(NumberFormat.Default, 5);
                // The same value, 5, is paired with every format, so any difference between the
                // expected strings comes only from the format applied.
                numberMap.Add(NumberFormat.Accounting, 5);
                numberMap.Add(NumberFormat.Percentage, 5);
                numberMap.Add(NumberFormat.Currency, 5);
                numberMap.Add(NumberFormat.USD, 5);
                numberMap.Add(NumberFormat.CAD, 5);

                // SequenceEqual is used further down, so the order of the returned strings must
                // match the row order of the Experience column, one format per row in the order
                // the keys were added.
                string[] formattedIntegerNumbers = secondDataGrid.GetFormattedNumbers(numberMap);
                // Only plain space characters are removed from the actual cell texts, and other
                // whitespace stays. For example, "1 234" becomes "1234". The expected strings are
                // not stripped, so they must already contain no spaces to match.
                string[] experienceColValues = secondDataGrid.GetCellValuesFromAllrowsByColumnName("Experience").ToList().Select(x => Regex.Replace(x, " ", String.Empty)).ToArray();
                // SequenceEqual passes only if both arrays have the same length and equal elements
                // at each position. An extra or missing row fails, and so does a swapped row.
                FrameworkUnitTestAssertion.Assert(formattedIntegerNumbers.SequenceEqual(experienceColValues),
                    $"Experience column values are not in correct format. Expected values are '{String.Join(",", formattedIntegerNumbers)}' and actual are '{String.Join(",", experienceColValues)}'");

                // A new dictionary is created rather than adding to the old one. Otherwise the six
                // keys from the integer check would make each Add throw.
                numberMap = new Dictionary<NumberFormat, double>();
                // 11222444.5434 has eight integer digits and four fraction digits, so grouping
                // separators and decimal rounding both show up in each format.
                numberMap.Add(NumberFormat.Default, 11222444.5434);
                numberMap.Add(NumberFormat.Accounting, 11222444.5434);
                numberMap.Add(NumberFormat.Percentage, 11222444.5434);
                numberMap.Add(NumberFormat.Currency, 11222444.5434);
                numberMap.Add(NumberFormat.USD, 11222444.5434);
                numberMap.Add(NumberFormat.CAD, 11222444.5434);

                // The third grid's BikePrice column is expected to hold one row per format with
                // this decimal value, in the same order as the keys.
                string[] formattedDecimalNumbers = thirdDataGrid.GetFormattedNumbers(numberMap);
                // Plain spaces are stripped here in the same way as for the Experience column, so
                // the expected strings again must contain no spaces.
                string[] bikePriceColValues = thirdDataGrid.GetCellValuesFromAllrowsByColumnName("BikePrice").ToList().Select(x => Regex.Replace(x, " ", String.Empty)).ToArray();
                FrameworkUnitTestAssertion.Assert(formattedDecimalNumbers.SequenceEqual(bikePriceColValues),
                    $"BikePrice column values are not in correct format. Expected values are '{String.Join(",", formattedDecimalNumbers)}' and actual are '{String.Join(",", bikePriceColValues)}'");

                //Toggle the address cell content
                dataGridWithAddButtonInlineEdit.AssertCellValue("Toggle", 1, "Address", 0);
                // The CSS selector "#toggleButton" is resolved inside the cell given by these
                // arguments, so only that cell's button is clicked.
                dataGridWithAddButtonInlineEdit.ExecuteClickOnElementInCell("#toggleButton", 1, "Address", 0);
                // After the click, the cell with trailing argument 0 must show the button text, a
                // CRLF, and the address. The assertion matches exact text, so the "\r\n" must be
                // present.
                dataGridWithAddButtonInlineEdit.AssertCellValue("Toggle\r\n12 Sample Rd.Springfield, ST 00000", 1, "Address", 0);
                // Before it is clicked, the cell with trailing argument 1 shows only "Toggle", the
                // same as the first cell did.
                dataGridWithAddButtonInlineEdit.AssertCellValue("Toggle", 1, "Address", 1);
                dataGridWithAddButtonInlineEdit.ExecuteClickOnElementInCell("#toggleButton", 1, "Address", 1);
                // Clicking the button in the second cell must leave its text unchanged, so that
                // cell is expected not to reveal any content.
                dataGridWithAddButtonInlineEdit.AssertCellValue("Toggle", 1, "Address", 1);
            });
        }

        /// <summary>
        /// Six grids in different modes each start with one row. One click on an event button must
        /// add exactly one row to every grid through the flow.
        /// </summary>
        [Test]
        public void AddOrRemoveRowViaDataFlowTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                RunFlowPage runFlowPage = new RunFlowPage(driver,
                    "b4881841-3710-11e8-9c21-902b34b3f4ae", UserId, Password);

                // The wait for the portal spinner comes before the component lookups and the
                // IsLoaded checks that follow.
                runFlowPage.WaitForPortalSpinner();

                SilverDynamicDataGrid infoOnlyDataGrid = runFlowPage
                    .GetComponentByID<SilverDynamicDataGrid>("3b0f1815-756d-47a0-82e9-42954104579d");

                SilverDynamicDataGrid propertyGridEditDataGrid = runFlowPage
                    .GetComponentByID<SilverDynamicDataGrid>("7527ebce-ea3d-461c-8134-e154eecab019");

                SilverDynamicDataGrid outputAllDataGrid = runFlowPage
                    .GetComponentByID<SilverDynamicDataGrid>("aa7ffb10-2022-435e-ab9a-2410854a235f");

                SilverDynamicDataGrid singleSelectDataGrid = runFlowPage
                    .GetComponentByID<SilverDynamicDataGrid>("30267772-5ea0-4bd2-8ad0-dd619532c338");

                SilverDynamicDataGrid inlineEditDataGrid = runFlowPage
                    .GetComponentByID<SilverDynamicDataGrid>("359e15b4-31cc-4f96-931b-077b29d2e62d");

                SilverDynamicDataGrid multiSelectDataGrid = runFlowPage
                    .GetComponentByID<SilverDynamicDataGrid>("35a86d76-1ada-4620-be45-10ba64806411");

                SilverButton backToSubFlowSilverButton = runFlowPage
                    .GetComponentByID<SilverButton>("074dc7d6-b578-4a63-b462-a2fc041abe55");

                SilverEventButton addRowViaEventFlow = runFlowPage
                    .GetComponentByID<SilverEventButton>("225e833f-254f-48d8-bc30-28ac03b0ff92");

                //Set Portal Culture if running Globalization Tests
                infoOnlyDataGrid.Culture = Culture;
                propertyGridEditDataGrid.Culture = Culture;
                outputAllDataGrid.Culture = Culture;
                singleSelectDataGrid.Culture = Culture;
                inlineEditDataGrid.Culture = Culture;
                multiSelectDataGrid.Culture = Culture;

                // Load checks come first, so a grid that never rendered fails with a clear message
                // instead of a row-count mismatch.
                FrameworkUnitTestAssertion.Assert(infoOnlyDataGrid.IsLoaded, "Fail: Data grid as InfoOnly mode is not loaded on form");
                FrameworkUnitTestAssertion.Assert(singleSelectDataGrid.IsLoaded, "Fail: Data grid as SingleSelect mode is not loaded on form");
                FrameworkUnitTestAssertion.Assert(multiSelectDataGrid.IsLoaded, "Fail: Data grid as Multi-Select mode is not loaded on form");
                FrameworkUnitTestAssertion.Assert(propertyGridEditDataGrid.IsLoaded, "Fail: Data grid as PropertyGridEdit mode is not loaded on form");
                FrameworkUnitTestAssertion.Assert(inlineEditDataGrid.IsLoaded, "Fail: Data grid as InLineEdit mode is not loaded on form");
                FrameworkUnitTestAssertion.Assert(outputAllDataGrid.IsLoaded, "Fail: Data grid as OutputAll mode is not loaded on form");

                // Right after load, TotalRowCount is read once with no wait. The row count must
                // already be 1 at that point.
                FrameworkUnitTestAssertion.Assert(infoOnlyDataGrid.TotalRowCount() == 1, 
                    $"Total row count on Info Only Edit data grid on form load does not match. Expected: '1' but Getting: '{infoOnlyDataGrid.TotalRowCount()}'.");
                FrameworkUnitTestAssertion.Assert(propertyGridEditDataGrid.TotalRowCount() == 1, 
                    $"Total row count on Property Grid Edit data grid on form load does not match. Expected: '1' but Getting: '{propertyGridEditDataGrid.TotalRowCount()}'.");
                FrameworkUnitTestAssertion.Assert(outputAllDataGrid.TotalRowCount() == 1, 
                    $"Total row count on Output All data grid on form load does not match. Expected: '1' but Getting: '{outputAllDataGrid.TotalRowCount()}'.");
                FrameworkUnitTestAssertion.Assert(singleSelectDataGrid.TotalRowCount() == 1,
                    $"Total row count on Single Select data grid on form load does not match. Expected: '1' but Getting: '{singleSelectDataGrid.TotalRowCount()}'.");
                FrameworkUnitTestAssertion.Assert(inlineEditDataGrid.TotalRowCount() == 1, 
                    $"Total row count on Inline Edit data grid on form load does not match. Expected: '1' but Getting: '{inlineEditDataGrid.TotalRowCount()}'.");
                FrameworkUnitTestAssertion.Assert(multiSelectDataGrid.TotalRowCount() == 1,
                    $"Total row count on Multiple Select data grid on form load does not match. Expected: '1' but Getting: '{multiSelectDataGrid.TotalRowCount()}'.");

                // click on event button
                addRowViaEventFlow.Click();

                // TotalRowCountWithWait returns a bool and gives the grid up to 2 seconds to reach
                // 2 rows. The message reads TotalRowCount again, so it shows the count at failure
                // time, which may differ from the count seen during the wait.
                FrameworkUnitTestAssertion.Assert(infoOnlyDataGrid.TotalRowCountWithWait(2, TimeSpan.FromSeconds(2)), 
                    $"Unable to add new row on Info Only data grid via data flow. Total row count does not match, Expected: '2' but Getting: '{infoOnlyDataGrid.TotalRowCount()}'.");
                FrameworkUnitTestAssertion.Assert(propertyGridEditDataGrid.TotalRowCountWithWait(2, TimeSpan.FromSeconds(2)), 
                    $"Unable to add new row on Property Grid Edit data grid via data flow. Total row count does not match, Expected: '2' but Getting: '{propertyGridEditDataGrid.TotalRowCount()}'.");
                FrameworkUnitTestAssertion.Assert(outputAllDataGrid.TotalRowCountWithWait(2, TimeSpan.FromSeconds(2)), 
                    $"Unable to add new row on Output All data grid via data flow. Total row count does not match, Expected: '2' but Getting: '{outputAllDataGrid.TotalRowCount()}'.");
                FrameworkUnitTestAssertion.Assert(singleSelectDataGrid.TotalRowCountWithWait(2, TimeSpan.FromSeconds(2)), 
                    $"Unable to add new row on Single Select data grid via data flow. Total row count does not match, Expected: '2' but Getting: '{singleSelectDataGrid.TotalRowCount()}'.");
                FrameworkUnitTestAssertion.Assert(inlineEditDataGrid.TotalRowCountWithWait(2, TimeSpan.FromSeconds(2)), 
                    $"Unable to add new row on Inline Edit data grid via data flow. Total row count does not match, Expected: '2' but Getting: '{inlineEditDataGrid.TotalRowCount()}'.");
                FrameworkUnitTestAssertion.Assert(multiSelectDataGrid.TotalRowCountWithWait(2, TimeSpan.FromSeconds(2)), 
                    $"Unable to add new row on Multiple Select data grid via data flow. Total row count does not match, Expected: '2' but Getting: '{multiSelectDataGrid.TotalRowCount()}'.");
            });
        }

        /// <summary>
        /// Five grids each show one DateTime value in several formats. The first grid is also
        /// checked for whether its edit cells show a date-time picker icon.
        /// </summary>
        [Test]
        public void DateTimeColumnFormatting()
        {
            WebTestRunner.RunTest(driver =>
            {
                RunFlowPage runFlowPage = new RunFlowPage(driver,
                    "9c13f5b0-8f32-11e8-9e85-902b34b80ee3", UserId, Password);

                // The spinner wait comes before the grid lookups here as well.
                runFlowPage.WaitForPortalSpinner();

                SilverDynamicDataGrid firstDataGridWithDateTimeColumn = runFlowPage
                    .GetComponentByID<SilverDynamicDataGrid>("634772ed-176f-425b-b239-3b72267df468");

                SilverDynamicDataGrid secondDataGridWithDateTimeColumn = runFlowPage
                    .GetComponentByID<SilverDynamicDataGrid>("2ec8ba21-ee02-447d-aa7b-6486311ea7a7");

                SilverDynamicDataGrid thirdDataGridWithDateTimeColumn = runFlowPage
                    .GetComponentByID<SilverDynamicDataGrid>("758818ef-9f77-48f2-8d11-4ed1624cef6d");

                SilverDynamicDataGrid fourthDataGridWithDateTimeColumn = runFlowPage
                    .GetComponentByID<SilverDynamicDataGrid>("582de1fb-f6bd-4ff1-8ce0-3ae6056787d4");

                SilverDynamicDataGrid fifthDataGridWithDateTimeColumn = runFlowPage
                    .GetComponentByID<SilverDynamicDataGrid>("419e932c-5439-4f43-8a00-395f8edf0da3");

                SilverButton backToSubFlowSilverButton = runFlowPage
                    .GetComponentByID<SilverButton>("99d0da4b-90a9-4727-831d-f47f5e56624e");

                //Set Portal Culture if running Globalization Tests
                firstDataGridWithDateTimeColumn.Culture = Culture;
                secondDataGridWithDateTimeColumn.Culture = Culture;
                thirdDataGridWithDateTimeColumn.Culture = Culture;
                fourthDataGridWithDateTimeColumn.Culture = Culture;
                fifthDataGridWithDateTimeColumn.Culture = Culture;


                // test available date time formatting in data grid column
                Dictionary<DateTimeFormat, DateTime> serverSideDateTimeValues = new Dictionary<DateTimeFormat, DateTime>();
                // One fixed value is used with non-zero hour, minute and second parts, so the time
                // formats have visible time parts to compare.
                DateTime expectedDateTimeValue = new DateTime(1992, 11, 14, 11, 15, 30);
                // Each format key is added once and all three share the same value. The column is
                // expected to hold one row per key, in the order the keys were added.
                serverSideDateTimeValues.Add(DateTimeFormat.ShortDate, expectedDateTimeValue);
                serverSideDateTimeValues.Add(DateTimeFormat.ShortTime, expectedDateTimeValue);
                serverSideDateTimeValues.Add(DateTimeFormat.ShortDateTime, expectedDateTimeValue);
                // Passing null as the second argument gives no custom pattern, which fits this map
                // because it has no Custom entry.
                string[] expectedValuesString = firstDataGridWithDateTimeColumn.GetFormattedDateTimeValues(serverSideDateTimeValues, null);
                // Unlike the number checks, the cell texts here are compared without removing
                // spaces, so spacing must match exactly.
                string[] actualValuesString = firstDataGridWithDateTimeColumn.GetCellValuesFromAllrowsByColumnName("DateOfBirth");
                FrameworkUnitTestAssertion.Assert(expectedValuesString.SequenceEqual(actualValuesString),
                    $"Formatting providie to the column of DateTime type are not in correct format. Expected values are '{String.Join(",", expectedValuesString)}' and actual are '{String.Join(",", actualValuesString)}'");

                //Test it has date time picker icon in column cell when in edit mode.
                firstDataGridWithDateTimeColumn.EditCellOnInlineEditDataGrid(1, "DateOfBirth", 0);
                // Each cell is put into edit mode right before its icon check. Only the cell with
                // trailing argument 0 is expected to show the picker icon, and the next two checks
                // expect it to be absent.
                FrameworkUnitTestAssertion.Assert(firstDataGridWithDateTimeColumn.IsDateTimePickerIconDisplayedOnEditableCell(1, "DateOfBirth", 0, 5), $"Fail: Date time picker icon is not displayed on 'DateOfBirth' column having short date and time format of firstDataGridWithDateTimeColumn data grid.");
                firstDataGridWithDateTimeColumn.EditCellOnInlineEditDataGrid(1, "DateOfBirth", 1);
                FrameworkUnitTestAssertion.Assert(!firstDataGridWithDateTimeColumn.IsDateTimePickerIconDisplayedOnEditableCell(1, "DateOfBirth", 1, 5), $"Fail: Date time picker icon is displayed on 'DateOfBirth' column having short date format of firstDataGridWithDateTimeColumn data grid.");
                firstDataGridWithDateTimeColumn.EditCellOnInlineEditDataGrid(1, "DateOfBirth", 2);
                FrameworkUnitTestAssertion.Assert(!firstDataGridWithDateTimeColumn.IsDateTimePickerIconDisplayedOnEditableCell(1, "DateOfBirth", 2, 5), $"Fail: Date time picker icon is displayed on 'DateOfBirth' column having full date format of firstDataGridWithDateTimeColumn data grid.");

                // Clearing the dictionary lets the same instance be reused. Without this, adding
                // the keys for the next grid would still work, but the old keys would remain and
                // extra expected strings would break SequenceEqual.
                serverSideDateTimeValues.Clear();
                serverSideDateTimeValues.Add(DateTimeFormat.LongDate, expectedDateTimeValue);
                serverSideDateTimeValues.Add(DateTimeFormat.LongTime, expectedDateTimeValue);
                serverSideDateTimeValues.Add(DateTimeFormat.LongDateTime, expectedDateTimeValue);
                // The second grid's DateOfBirth rows must match the long date, long time and long
                // date-time strings in the order the keys were added.
                expectedValuesString = secondDataGridWithDateTimeColumn.GetFormattedDateTimeValues(serverSideDateTimeValues, null);
                actualValuesString = secondDataGridWithDateTimeColumn.GetCellValuesFromAllrowsByColumnName("DateOfBirth");
                FrameworkUnitTestAssertion.Assert(expectedValuesString.SequenceEqual(actualValuesString),
                    $"Formatting providie to the column of DateTime type are not in correct format. Expected values are '{String.Join(",", expectedValuesString)}' and actual are '{String.Join(",", actualValuesString)}'");

                serverSideDateTimeValues.Clear();
                serverSideDateTimeValues.Add(DateTimeFormat.FullDate, expectedDateTimeValue);
                serverSideDateTimeValues.Add(DateTimeFormat.FullDateTime, expectedDateTimeValue);
                serverSideDateTimeValues.Add(DateTimeFormat.FullTime, expectedDateTimeValue);
                // The keys are added in the order FullDate, FullDateTime, FullTime, so the third
                // grid's rows are expected in that same order.
                expectedValuesString = thirdDataGridWithDateTimeColumn.GetFormattedDateTimeValues(serverSideDateTimeValues, null);
                actualValuesString = thirdDataGridWithDateTimeColumn.GetCellValuesFromAllrowsByColumnName("DateOfBirth");
                FrameworkUnitTestAssertion.Assert(expectedValuesString.SequenceEqual(actualValuesString),
                    $"Formatting providie to the column of DateTime type are not in correct format. Expected values are '{String.Join(",", expectedValuesString)}' and actual are '{String.Join(",", actualValuesString)}'");

                serverSideDateTimeValues.Clear();
                serverSideDateTimeValues.Add(DateTimeFormat.YearMonth, expectedDateTimeValue);
                serverSideDateTimeValues.Add(DateTimeFormat.MonthDay, expectedDateTimeValue);
                serverSideDateTimeValues.Add(DateTimeFormat.CultureDefault, expectedDateTimeValue);
                // CultureDefault is added last, so the fourth grid's last DateOfBirth row must
                // match whatever the helper produces for that key.
                expectedValuesString = fourthDataGridWithDateTimeColumn.GetFormattedDateTimeValues(serverSideDateTimeValues, null);
                actualValuesString = fourthDataGridWithDateTimeColumn.GetCellValuesFromAllrowsByColumnName("DateOfBirth");
                FrameworkUnitTestAssertion.Assert(expectedValuesString.SequenceEqual(actualValuesString),
                    $"Formatting providie to the column of DateTime type are not in correct format. Expected values are '{String.Join(",", expectedValuesString)}' and actual are '{String.Join(",", actualValuesString)}'");

                serverSideDateTimeValues.Clear();
                serverSideDateTimeValues.Add(DateTimeFormat.Custom, expectedDateTimeValue);
                serverSideDateTimeValues.Add(DateTimeFormat.ISO, expectedDateTimeValue);
                // This pattern uses standard .NET specifiers: full day name, two-digit day, full
                // month name, four-digit year, 12-hour hour, minutes, then the AM/PM designator
                // after a colon. For hour 11 and minute 15 the time part reads "11:15:AM" when the
                // designator is "AM".
                string customFormat = "dddd, dd MMMM yyyy hh:mm:tt";
                // customFormat is passed alongside a map that holds the Custom and ISO keys. The
                // fifth grid must show one row per key, in the order they were added.
                expectedValuesString = fifthDataGridWithDateTimeColumn.GetFormattedDateTimeValues(serverSideDateTimeValues, customFormat);
                actualValuesString = fifthDataGridWithDateTimeColumn.GetCellValuesFromAllrowsByColumnName("DateOfBirth");
                FrameworkUnitTestAssertion.Assert(expectedValuesString.SequenceEqual(actualValuesString),
                    $"Formatting providie to the column of DateTime type are not in correct format. Expected values are '{String.Join(",", expectedValuesString)}' and actual are '{String.Join(",", actualValuesString)}'");

            });
        }

        /// <summary>
        /// Logs in with a separate account that has translations set, and checks one translated
        /// column header.
        /// </summary>
        [Test]
        public void TranslationTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                // This test uses its own literal credentials instead of the shared UserId and
                // Password.
                RunFlowPage runFlowPage = new RunFlowPage(driver,
                    "2b5de96c-ae76-11e7-9c20-902b34b3b5cb", "TRANSLATION ACCOUNT", "PASSWORD_PLACEHOLDER");
                SilverDynamicDataGrid dataGrid = runFlowPage.GetComponentByID<SilverDynamicDataGrid>("bca71dd5-042e-4f97-8611-8bb586616b7e");
                string allDataGridTextValues = dataGrid.GetColumnHeaderValue("AccountID");
                // The translated header must equal "AkkauntaID" exactly. An untranslated or partly
                // translated title fails.
                FrameworkUnitTestAssertion.Assert(allDataGridTextValues == "AkkauntaID","Fail: Column name is not translated even when translation set for column title, Expected: 'AkkauntaID', Actual: " + allDataGridTextValues);
            });
        }

        /// <summary>
        /// On the first form, a range of grouped and sorted rows is selected with the shift key and
        /// the form is submitted. The second form must then list exactly the selected rows.
        /// </summary>
        [Test]
        public void TestMultiSelectionWithGroupingAndSorting()
        {
            WebTestRunner.RunTest(driver =>
            {
                RunFlowPage runFlowPage = new RunFlowPage(driver,
                    "b1cc2d8c-60cf-11eb-9d09-902b34b3f4ae", UserId, Password);

                // The spinner wait comes before the first component lookup.
                runFlowPage.WaitForPortalSpinner();

                // Verify silver button is loaded
                SilverButton backToSubFlowSilverButton = runFlowPage
                    .GetComponentByID<SilverButton>("c0e78f22-39cb-4926-9279-9512535ec691");
                // The submit button's load is checked first because the flow moves to the second
                // form only through this button.
                FrameworkUnitTestAssertion.Assert(backToSubFlowSilverButton.IsLoaded, $"Silver button is not loaded on the form");

                // Verify multi select data grid is load
                SilverDynamicDataGrid multiSelectDataGrid = runFlowPage
                    .GetComponentByID<SilverDynamicDataGrid>("b6682e09-f785-4108-a918-9e73b4e45248").SetDataGridMode(DataGridMode.MultipleSelect);
                // SetDataGridMode is chained onto the lookup and its return value is stored, so
                // the grid is used in MultipleSelect mode from here on.
                FrameworkUnitTestAssertion.Assert(multiSelectDataGrid.IsLoaded, $"Multi Select data grid is not loaded on the form");
                
                //Set Portal Culture if running Globalization Tests
                multiSelectDataGrid.Culture = Culture;

                // verify available rows in data grid after grouping and sorting.
                FrameworkUnitTestAssertion.Assert(multiSelectDataGrid.TotalRowCountWithWait(9, TimeSpan.FromSeconds(20)), $"Row count does not match. Expected row count;'9' and actual '{multiSelectDataGrid.TotalRowCount()}'");
                
                // Perform Multi selection using shift
                multiSelectDataGrid.SelectRowsUsingShiftKey(3, 7);

                // To verify the number of rows selected is 5
                FrameworkUnitTestAssertion.Assert(multiSelectDataGrid.MatchSelectedRowsCountWithWait(5, TimeSpan.FromSeconds(20)), $"Selected row count does not match, expected selected row count is '5', but getting '{multiSelectDataGrid.GetSelectedRowsCount()}'");
                
                // Click submit button
                backToSubFlowSilverButton.Click();
                // Waiting for the form submit keeps the next lookup from running against the first
                // form while the second one is still loading.
                runFlowPage.WaitForFormSubmit();

                // Verify single select data grid is loaded on the second form
                SilverDynamicDataGrid singleSelectDataGrid = runFlowPage
                    .GetComponentByID<SilverDynamicDataGrid>("81715dc2-dd90-4862-98ef-f3d3995a4c31").SetDataGridMode(DataGridMode.SingleSelect);
                // The second grid is looked up only after the submit has finished, and it is
                // switched to SingleSelect mode the same way as the first.
                FrameworkUnitTestAssertion.Assert(singleSelectDataGrid.IsLoaded, $"Single Select data grid is not loaded on the second form");

                //Set Portal Culture if running Globalization Tests
                singleSelectDataGrid.Culture = Culture;
                
                // The shift selection from 3 to 7 includes both ends, giving 7 − 3 + 1 = 5 rows,
                // so the second form must show 5 rows. The column check that follows expects five
                // FirstName values in a fixed order.
                FrameworkUnitTestAssertion.Assert(singleSelectDataGrid.TotalRowCountWithWait(5, TimeSpan.FromSeconds(20)), $"Row count does not match on the second form. Expected row count;'5' and actual '{singleSelectDataGrid.TotalRowCount()}'");

                // verify selected row got passed to second data grid
                singleSelectDataGrid.AssertColumnValues
                    ("FirstName", new string[] { "AA", "DD", "FF", "JJ", "SS" }, "Fail : Row values is not matching on the mapping form when selection was done using shift on the previous form.", 20);});
        }
    }
}
