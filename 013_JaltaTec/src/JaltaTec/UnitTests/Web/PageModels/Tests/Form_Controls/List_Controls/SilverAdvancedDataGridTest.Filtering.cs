/*
 * NUnit tests that drive a browser through Selenium to check column filtering on advanced data
 * grids placed in a run-time flow page. Each test opens a RunFlowPage by flow id with the shared
 * UserId and Password and waits for the portal spinner. It then looks up grids by component id,
 * sets each grid's mode and Culture, and asserts that every grid view has loaded before touching
 * it. The first two tests run a fixed cycle on each grid: apply one filter, wait for the expected
 * row count, optionally check the First Name values, remove the filter, confirm no filter is left,
 * and confirm the count is back to 5. The third test stacks filters and sorting on one grid
 * without removing anything.
 */
using System;
using TorveNor.Utilities.Data;
using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests.Web.PageModels.Report.Views;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using NUnit.Framework;
using OpenQA.Selenium.Remote;
using System.Globalization;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Form_Controls.List_Controls
{
    [TestFixture]
    public partial class SilverAdvancedDataGridTest : BaseUnitTest
    {

        /// <summary>
        /// Covers one grid per mode (single select, output all, multiple select, info only, inline
        /// edit) with one column type each: text on First Name, integer on Age, boolean on Is
        /// Married, decimal on Height and date on Date of Birth. adg6, the single-select grid with
        /// default sorting, is only checked for loading and is never filtered.
        /// </summary>
        [Test]
        public void BasicFilteringTest()
        {
            // Every step runs inside this lambda and shares the one driver it receives, so the
            // page, the grids and their filter state stay live from one step to the next.
            WebTestRunner.RunTest((driver =>
            {
                // The first string is the flow id that selects which page opens, and the
                // credentials come from the base class. The spinner wait must come before the
                // component lookups below, because those lookups run straight away against
                // whatever the page has rendered.
                var runFlowPage = new RunFlowPage(driver, "b0a005d1-ba4c-11e8-9c42-902b34b3f4ae", UserId, Password);
                runFlowPage.WaitForPortalSpinner();

                var btn_clickMe = runFlowPage.GetComponentByID<SilverButton>("9baec134-886e-4238-a49e-062eba02789c");
                // The value stored in each variable is whatever SetDataGridMode returns, and later
                // steps read Culture and AdvancedGridView from it, so the call has to hand back
                // the grid itself. The trailing comments name the mode that each grid is set to.
                var adg1 = runFlowPage.GetComponentByID<SilverAdvancedDataGrid>("13d3298d-92c0-484c-b8ed-eadc3917879d").SetDataGridMode(AdvancedDataGridMode.SingleSelect);//Single Select
                var adg2 = runFlowPage.GetComponentByID<SilverAdvancedDataGrid>("d41ed224-1d0a-49f8-b745-6df83fcddc0b").SetDataGridMode(AdvancedDataGridMode.OutputAll);//OutputAll
                var adg3 = runFlowPage.GetComponentByID<SilverAdvancedDataGrid>("b59b49d4-8e13-4cad-bb4c-ff6c31756818").SetDataGridMode(AdvancedDataGridMode.MultipleSelect);//Multiple Select
                var adg4 = runFlowPage.GetComponentByID<SilverAdvancedDataGrid>("a042d341-bb10-4627-bfab-2edebd6c85ef").SetDataGridMode(AdvancedDataGridMode.InfoOnly);//InfoOnly
                var adg5 = runFlowPage.GetComponentByID<SilverAdvancedDataGrid>("49e52b51-5484-459e-a654-3dc1ff3ef1fe").SetDataGridMode(AdvancedDataGridMode.InlineEdit);//InlineEdit
                // This grid is set to SingleSelect like adg1, and the only difference its comment
                // gives is default sorting.
                var adg6 = runFlowPage.GetComponentByID<SilverAdvancedDataGrid>("cc3cbe91-f36b-40e3-835f-9a2f4479de71").SetDataGridMode(AdvancedDataGridMode.SingleSelect);//Single Select with default sorting

                // Culture is assigned to every grid before any filtering. Later steps build their
                // filter text for decimals and dates in that same culture, so this setting and the
                // filter strings have to match.
                adg1.Culture = Culture;
                adg2.Culture = Culture;
                adg3.Culture = Culture;
                adg4.Culture = Culture;
                adg5.Culture = Culture;
                adg6.Culture = Culture;

                // Each grid's view must report loaded before filtering starts, otherwise later row
                // counts could be read from a grid that has not rendered yet. The message names
                // the mode so that a failure points at the right grid.
                FrameworkUnitTestAssertion.Assert(adg1.AdvancedGridView.IsViewLoaded(), "Advanced Data Grid as Single Select with does not loaded with grid view");
                FrameworkUnitTestAssertion.Assert(adg2.AdvancedGridView.IsViewLoaded(), "Advanced Data Grid as OutputAll with does not loaded with grid view");
                FrameworkUnitTestAssertion.Assert(adg3.AdvancedGridView.IsViewLoaded(), "Advanced Data Grid as Multiple Select  does not loaded with grid view");
                FrameworkUnitTestAssertion.Assert(adg4.AdvancedGridView.IsViewLoaded(), "Advanced Data Grid as InfoOnly  does not loaded with grid view");
                FrameworkUnitTestAssertion.Assert(adg5.AdvancedGridView.IsViewLoaded(), "Advanced Data Grid as InlineEdit  does not loaded with grid view");
                FrameworkUnitTestAssertion.Assert(adg6.AdvancedGridView.IsViewLoaded(), "Advanced Data Grid as SingleSelect with default sorting does not loaded with grid view");

                // Fetch First Name Column and filter it by a first name value
                adg1.AdvancedGridView.DoColumnFiltering("First Name", "Adam");
                // MatchDataRowsCountWithWait is given up to five seconds to reach the expected
                // count, which allows the grid time to redraw after the filter. The interpolated
                // message is built before Assert is called, so GetDataRowsCount runs even when the
                // check passes. Filtering First Name by "Adam" is expected to keep 2 of the 5
                // rows.
                FrameworkUnitTestAssertion.Assert(adg1.AdvancedGridView.MatchDataRowsCountWithWait(2, TimeSpan.FromSeconds(5)), $"Fail: Data row count does not match after adding filtering, Expected: '2' and Getting: '{adg1.AdvancedGridView.GetDataRowsCount()}'");

                //Assert Value of First Name column with expected values after do Filtering
                adg1.AdvancedGridView.AssertColumnValues("First Name", 0, new[] { "Adam", "Adam" }, "Fail : 'First Name' column data values not matching with expected values after doing filtering");

                // Remove Filtering and asserting before and after removing filtering data
                adg1.AdvancedGridView.RemoveColumnFiltering("First Name");
                // Removing the one filter on this grid should leave none at all. The row count
                // then has to return to the full 5, which confirms that removal restores the data
                // and does not just clear the filter marker.
                FrameworkUnitTestAssertion.Assert(!adg1.AdvancedGridView.CheckAnyFilterPresent(), $"Fail: After removing all filtering, it is expected that no filtering should be present but here it is present.");
                FrameworkUnitTestAssertion.Assert(adg1.AdvancedGridView.MatchDataRowsCountWithWait(5, TimeSpan.FromSeconds(5)), $"Fail: Data row count does not match after removing filtering, Expected: '5' and Getting: '{adg1.AdvancedGridView.GetDataRowsCount()}'");

                // Fetch Age Column and getting 30 value
                adg2.AdvancedGridView.DoColumnFiltering("Age", "30");
                // Filtering the integer Age column by "30" should leave 2 rows. The First Name
                // check that follows expects them in the order Adam, then Aaron.
                FrameworkUnitTestAssertion.Assert(adg2.AdvancedGridView.MatchDataRowsCountWithWait(2, TimeSpan.FromSeconds(5)), $"Fail: Data row count does not match after adding filtering, Expected: '2' and Getting: '{adg2.AdvancedGridView.GetDataRowsCount()}'");

                //Assert Value of First Name column with expected values after do Filtering
                adg2.AdvancedGridView.AssertColumnValues("First Name", 0, new[] { "Adam", "Aaron" }, "Fail : 'First Name' column data values not matching with expected values after doing filtering on 'Age' column");
                // The filter is removed by column name, so the name must match the one used when
                // the filter was added.
                adg2.AdvancedGridView.RemoveColumnFiltering("Age");
                FrameworkUnitTestAssertion.Assert(!adg2.AdvancedGridView.CheckAnyFilterPresent(), $"Fail: After removing all filtering, it is expected that no filtering should be present but here it is present.");
                // Back to 5 rows means the output-all grid has restored every row after the Age
                // filter is cleared.
                FrameworkUnitTestAssertion.Assert(adg2.AdvancedGridView.MatchDataRowsCountWithWait(5, TimeSpan.FromSeconds(5)), $"Fail: Data row count does not match after removing filtering, Expected: '5' and Getting: '{adg2.AdvancedGridView.GetDataRowsCount()}'");

                // Fetch isMarried Column and assert column value with after doing filtering and attaching filtering
                adg3.AdvancedGridView.DoColumnFiltering("Is Married", "False");
                // The boolean column is filtered with the text "False", and 3 rows are expected.
                // Unlike the other grids, this one has no First Name value check, so only the
                // count is verified.
                FrameworkUnitTestAssertion.Assert(adg3.AdvancedGridView.MatchDataRowsCountWithWait(3, TimeSpan.FromSeconds(5)), $"Fail: Data row count does not match after adding filtering, Expected: '3' and Getting: '{adg3.AdvancedGridView.GetDataRowsCount()}'");
                adg3.AdvancedGridView.RemoveColumnFiltering("Is Married");
                FrameworkUnitTestAssertion.Assert(!adg3.AdvancedGridView.CheckAnyFilterPresent(), $"Fail: After removing all filtering, it is expected that no filtering should be present but here it is present.");
                FrameworkUnitTestAssertion.Assert(adg3.AdvancedGridView.MatchDataRowsCountWithWait(5, TimeSpan.FromSeconds(5)), $"Fail: Data row count does not match after removing filtering, Expected: '5' and Getting: '{adg3.AdvancedGridView.GetDataRowsCount()}'");

                // Fetch Height Column and assert column value with after doing filtering and attaching filtering
                var lableString = adg4.AdvancedGridView.GetFormattedNumber(NumberFormat.Precision3, 5.5, cultureInfo, null);
                // The Height filter text is not a literal. It comes from GetFormattedNumber with
                // Precision3, the value 5.5 and the cultureInfo member, so the text matches how
                // the grid displays that decimal in the current culture. One row, Maria, is
                // expected to match.
                adg4.AdvancedGridView.DoColumnFiltering("Height", lableString);
                FrameworkUnitTestAssertion.Assert(adg4.AdvancedGridView.MatchDataRowsCountWithWait(1, TimeSpan.FromSeconds(5)), $"Fail: Data row count does not match after adding filtering, Expected: '1' and Getting: '{adg4.AdvancedGridView.GetDataRowsCount()}'");
                adg4.AdvancedGridView.AssertColumnValues("First Name", 0, new[] { "Maria" }, "Fail : 'First Name' column data values not matching with expected values after doing filtering on 'Height' column");
                adg4.AdvancedGridView.RemoveColumnFiltering("Height");
                FrameworkUnitTestAssertion.Assert(!adg4.AdvancedGridView.CheckAnyFilterPresent(), $"Fail: After removing all filtering, it is expected that no filtering should be present but here it is present.");
                // The InfoOnly grid also has to return to 5 rows after the Height filter is
                // removed.
                FrameworkUnitTestAssertion.Assert(adg4.AdvancedGridView.MatchDataRowsCountWithWait(5, TimeSpan.FromSeconds(5)), $"Fail: Data row count does not match after removing filtering, Expected: '5' and Getting: '{adg4.AdvancedGridView.GetDataRowsCount()}'");

                // Fetch Date of Birth Column and assert column value with after doing filtering and attaching filtering
                var dateFormat = WebTestsHelper.ConvertDateTimeToDifferentFormat(new DateTime(1995, 11, 11), "d", new CultureInfo(Culture));
                // The date is formatted with the "d" pattern, which in .NET is the culture's short
                // date pattern. For example, 11 November 1995 becomes 11/11/1995 under en-US and
                // 11.11.1995 under de-DE. Because the text is built with new CultureInfo(Culture),
                // it follows the same culture the grids were given. One row, Steven, should match.
                adg5.AdvancedGridView.DoColumnFiltering("Date of Birth", dateFormat);
                FrameworkUnitTestAssertion.Assert(adg5.AdvancedGridView.MatchDataRowsCountWithWait(1, TimeSpan.FromSeconds(5)), $"Fail: Data row count does not match after adding filtering, Expected: '1' and Getting: '{adg5.AdvancedGridView.GetDataRowsCount()}'");
                adg5.AdvancedGridView.AssertColumnValues("First Name", 0, new[] { "Steven" }, "Fail : 'First Name' column data values not matching with expected values after doing filtering on 'Date Of Birth' column");

                // The inline edit grid is filtered and cleared like the others. Its filter must be
                // removed before the no-filter and 5-row checks, or both of those checks would
                // fail.
                adg5.AdvancedGridView.RemoveColumnFiltering("Date of Birth");
                FrameworkUnitTestAssertion.Assert(!adg5.AdvancedGridView.CheckAnyFilterPresent(), $"Fail: After removing all filtering, it is expected that no filtering should be present but here it is present.");
                FrameworkUnitTestAssertion.Assert(adg5.AdvancedGridView.MatchDataRowsCountWithWait(5, TimeSpan.FromSeconds(5)), $"Fail: Data row count does not match after removing filtering, Expected: '5' and Getting: '{adg5.AdvancedGridView.GetDataRowsCount()}'");
            }));
        }

        /// <summary>
        /// Same cycle as the basic test, but on calculated columns. Going by the load messages,
        /// each grid holds a calculated column of a different type: DateTime on single select,
        /// Boolean on output all, Integer on info only, Decimal on inline edit and String on
        /// multiple select.
        /// </summary>
        [Test]
        public void TestFilteringOnCalulatedColumns()
        {
            WebTestRunner.RunTest((driver =>
            {
                // A different flow id opens the page that has the calculated-column grids. The
                // grid component ids below belong to that page.
                var runFlowPage = new RunFlowPage(driver, "c8ba9d8f-bbf8-11e8-9c42-902b34b3f4ae", UserId, Password);
                runFlowPage.WaitForPortalSpinner();

                var btn_clickMe = runFlowPage.GetComponentByID<SilverButton>("9baec134-886e-4238-a49e-062eba02789c");
                var adg1 = runFlowPage.GetComponentByID<SilverAdvancedDataGrid>("e6e0b4b6-53fd-433b-b0d5-1109eb52fdc6").SetDataGridMode(AdvancedDataGridMode.SingleSelect);//Single Select
                var adg2 = runFlowPage.GetComponentByID<SilverAdvancedDataGrid>("99b254e3-aa61-4398-9b9d-41e3391aefe9").SetDataGridMode(AdvancedDataGridMode.OutputAll);//OutputAll
                var adg3 = runFlowPage.GetComponentByID<SilverAdvancedDataGrid>("1f515e46-a950-45fb-a7a6-95c24ec87f92").SetDataGridMode(AdvancedDataGridMode.InfoOnly);//InfoOnly
                var adg4 = runFlowPage.GetComponentByID<SilverAdvancedDataGrid>("9e27d5d4-c47d-47fe-9956-eb9c75ed1f59").SetDataGridMode(AdvancedDataGridMode.InlineEdit);//InlineEdit
                var adg5 = runFlowPage.GetComponentByID<SilverAdvancedDataGrid>("7a33be1f-9e74-4368-878a-da3fee2aaf51").SetDataGridMode(AdvancedDataGridMode.MultipleSelect);//Multiple Select

                adg1.Culture = Culture;
                adg2.Culture = Culture;
                adg3.Culture = Culture;
                adg4.Culture = Culture;
                adg5.Culture = Culture;

                // The load messages tie each grid to the type of its calculated column, so a
                // failure here shows which column type's grid did not render.
                FrameworkUnitTestAssertion.Assert(adg1.AdvancedGridView.IsViewLoaded(), "Advanced Data Grid as Single Select grid with DateTime type calculated column does not loaded with grid view");
                FrameworkUnitTestAssertion.Assert(adg2.AdvancedGridView.IsViewLoaded(), "Advanced Data Grid as OutputAll grid with Boolean type calculated column does not loaded with grid view");
                FrameworkUnitTestAssertion.Assert(adg3.AdvancedGridView.IsViewLoaded(), "Advanced Data Grid as InfoOnly grid with Integer type calculated column does not loaded with grid view");
                FrameworkUnitTestAssertion.Assert(adg4.AdvancedGridView.IsViewLoaded(), "Advanced Data Grid as InLineEdit grid with Decimal type calculated column does not loaded with grid view");
                FrameworkUnitTestAssertion.Assert(adg5.AdvancedGridView.IsViewLoaded(), "Advanced Data Grid as MultipleSelect grid with String type calculated column does not loaded with grid view");

                // Adding filtering on calculated column DateTime type of runtime from data set on single select grid
                adg1.AdvancedGridView.DoColumnFiltering("get_year", "1995");
                // get_year is filtered with the plain text "1995" rather than a formatted date,
                // and 1 row is expected. The First Name check then expects that row to be Steven.
                FrameworkUnitTestAssertion.Assert(adg1.AdvancedGridView.MatchDataRowsCountWithWait(1, TimeSpan.FromSeconds(5)), $"Fail: Data row count does not match after adding filtering on 'get_year' calculated column, Expected: '1' and Getting: '{adg1.AdvancedGridView.GetDataRowsCount()}'");

                //Assert Value of First Name column with expected values after do Filtering
                adg1.AdvancedGridView.AssertColumnValues("First Name", 0, new[] { "Steven" }, "Fail : 'First Name' column data values not matching with expected values after doing filtering on 'get_year' calculated column");

                // Remove Filtering and asserting before and after removing filtering data
                adg1.AdvancedGridView.RemoveColumnFiltering("get_year");
                FrameworkUnitTestAssertion.Assert(!adg1.AdvancedGridView.CheckAnyFilterPresent(), $"Fail: After removing all filtering, it is expected that no filtering should be present but here it is present.");
                // After removal the DateTime calculated-column grid must again show all 5 rows.
                FrameworkUnitTestAssertion.Assert(adg1.AdvancedGridView.MatchDataRowsCountWithWait(5, TimeSpan.FromSeconds(5)), $"Fail: Data row count does not match after removing filtering form 'get_year' calculated column, Expected: '5' and Getting: '{adg1.AdvancedGridView.GetDataRowsCount()}'");

                // Adding filtering on calculated column Boolean type of runtime from data set on output all grid
                adg2.AdvancedGridView.DoColumnFiltering("yes_no_inline_field", "Yes");
                // The Boolean calculated column is filtered with "Yes", not "False" as on Is
                // Married, so the filter text has to match what this column displays. 2 rows are
                // expected, and no value check follows.
                FrameworkUnitTestAssertion.Assert(adg2.AdvancedGridView.MatchDataRowsCountWithWait(2, TimeSpan.FromSeconds(5)), $"Fail: Data row count does not match after adding filtering on 'yes_no_inline_field' calculated column, Expected: '2' and Getting: '{adg2.AdvancedGridView.GetDataRowsCount()}'");

                // Remove Filtering and asserting before and after removing filtering data
                adg2.AdvancedGridView.RemoveColumnFiltering("yes_no_inline_field");
                FrameworkUnitTestAssertion.Assert(!adg2.AdvancedGridView.CheckAnyFilterPresent(), $"Fail: After removing all filtering, it is expected that no filtering should be present but here it is present.");
                FrameworkUnitTestAssertion.Assert(adg2.AdvancedGridView.MatchDataRowsCountWithWait(5, TimeSpan.FromSeconds(5)), $"Fail: Data row count does not match after removing filtering form 'yes_no_inline_field' calculated column, Expected: '5' and Getting: '{adg2.AdvancedGridView.GetDataRowsCount()}'");

                // Adding filtering on calculated column Integer type of runtime from data set on infoOnly grid
                adg3.AdvancedGridView.DoColumnFiltering("add_fields", "60");
                // Filtering the Integer calculated column add_fields by "60" should keep 2 rows.
                // As with the boolean grid, only the count is checked.
                FrameworkUnitTestAssertion.Assert(adg3.AdvancedGridView.MatchDataRowsCountWithWait(2, TimeSpan.FromSeconds(5)), $"Fail: Data row count does not match after adding filtering on 'add_fields' calculated column, Expected: '2' and Getting: '{adg3.AdvancedGridView.GetDataRowsCount()}'");

                // Remove Filtering and asserting before and after removing filtering data
                adg3.AdvancedGridView.RemoveColumnFiltering("add_fields");
                FrameworkUnitTestAssertion.Assert(!adg3.AdvancedGridView.CheckAnyFilterPresent(), $"Fail: After removing all filtering, it is expected that no filtering should be present but here it is present.");
                FrameworkUnitTestAssertion.Assert(adg3.AdvancedGridView.MatchDataRowsCountWithWait(5, TimeSpan.FromSeconds(5)), $"Fail: Data row count does not match after removing filtering form 'add_fields' calculated column, Expected: '5' and Getting: '{adg3.AdvancedGridView.GetDataRowsCount()}'");

                // Adding filtering on calculated column Decimal type of runtime from data set on inline edit grid
                var formattedNumber = adg4.AdvancedGridView.GetFormattedNumber(NumberFormat.Precision3, 6.2, cultureInfo, null);
                // The Decimal calculated column gets its text from the same GetFormattedNumber
                // call used for Height, here with 6.2 and Precision3, so the filter follows the
                // culture's number format. Exactly 1 row should match.
                adg4.AdvancedGridView.DoColumnFiltering("add_field_by_value", formattedNumber);
                FrameworkUnitTestAssertion.Assert(adg4.AdvancedGridView.MatchDataRowsCountWithWait(1, TimeSpan.FromSeconds(5)), $"Fail: Data row count does not match after adding filtering on 'add_field_by_value' calculated column, Expected: '1' and Getting: '{adg4.AdvancedGridView.GetDataRowsCount()}'");

                // Remove Filtering and asserting before and after removing filtering data
                adg4.AdvancedGridView.RemoveColumnFiltering("add_field_by_value");
                FrameworkUnitTestAssertion.Assert(!adg4.AdvancedGridView.CheckAnyFilterPresent(), $"Fail: After removing all filtering, it is expected that no filtering should be present but here it is present.");
                // The inline edit grid must return to 5 rows once add_field_by_value is cleared.
                FrameworkUnitTestAssertion.Assert(adg4.AdvancedGridView.MatchDataRowsCountWithWait(5, TimeSpan.FromSeconds(5)), $"Fail: Data row count does not match after removing filtering form 'add_field_by_value' calculated column, Expected: '5' and Getting: '{adg4.AdvancedGridView.GetDataRowsCount()}'");

                // Adding filtering on calculated column String Type of runtime from data set on multiple select grid
                adg5.AdvancedGridView.DoColumnFiltering("combine_text_fields", "Maria");
                // Filtering the String calculated column combine_text_fields by "Maria" should
                // leave 1 row.
                FrameworkUnitTestAssertion.Assert(adg5.AdvancedGridView.MatchDataRowsCountWithWait(1, TimeSpan.FromSeconds(5)), $"Fail: Data row count does not match after adding filtering on 'combine_text_fields' calculated column, Expected: '1' and Getting: '{adg5.AdvancedGridView.GetDataRowsCount()}'");

                // Remove Filtering and asserting before and after removing filtering data
                adg5.AdvancedGridView.RemoveColumnFiltering("combine_text_fields");
                FrameworkUnitTestAssertion.Assert(!adg5.AdvancedGridView.CheckAnyFilterPresent(), $"Fail: After removing all filtering, it is expected that no filtering should be present but here it is present.");
                // This last removal check leaves every grid in this test unfiltered, with 5 rows
                // each.
                FrameworkUnitTestAssertion.Assert(adg5.AdvancedGridView.MatchDataRowsCountWithWait(5, TimeSpan.FromSeconds(5)), $"Fail: Data row count does not match after removing filtering form 'combine_text_fields' calculated column, Expected: '5' and Getting: '{adg5.AdvancedGridView.GetDataRowsCount()}'");
            }));
        }

        /// <summary>
        /// Combines filtering with sorting on one grid and then narrows it step by step. The
        /// filters are never removed, so each new filter applies on top of the earlier ones. adg2
        /// is only checked for loading.
        /// </summary>
        [Test]
        public void ComplexFilteringTest()
        {
            WebTestRunner.RunTest((driver =>
            {
                // This flow id opens a separate page with its own grid ids. The grids are set to
                // single select and output all.
                var runFlowPage = new RunFlowPage(driver, "c043c3cc-bcc6-11e8-9c42-902b34b3f4ae", UserId, Password);
                runFlowPage.WaitForPortalSpinner();

                var btn_clickMe = runFlowPage.GetComponentByID<SilverButton>("4d935f31-6a5c-4599-9b87-91f4882a566c");
                var adg1 = runFlowPage.GetComponentByID<SilverAdvancedDataGrid>("b5beb4fa-9c38-4e1f-9e47-b4c2327050f1").SetDataGridMode(AdvancedDataGridMode.SingleSelect);//Single Select
                var adg2 = runFlowPage.GetComponentByID<SilverAdvancedDataGrid>("65a403bd-3eeb-4a8f-9851-a6f47c5ddac4").SetDataGridMode(AdvancedDataGridMode.OutputAll);//OutputAll

                adg1.Culture = Culture;
                adg2.Culture = Culture;

                FrameworkUnitTestAssertion.Assert(adg1.AdvancedGridView.IsViewLoaded(), "Advanced Data Grid as Single Select with does not loaded with grid view");
                FrameworkUnitTestAssertion.Assert(adg2.AdvancedGridView.IsViewLoaded(), "Advanced Data Grid as OutputAll with does not loaded with grid view");

                // Fetch isMarried Column and assert column value with after doing filtering and attaching sorting
                adg1.AdvancedGridView.DoColumnFiltering("Is Married", "False");
                // The first filter, Is Married set to "False", leaves 3 rows. The sorting steps
                // that follow work on only those filtered rows.
                FrameworkUnitTestAssertion.Assert(adg1.AdvancedGridView.MatchDataRowsCountWithWait(3, TimeSpan.FromSeconds(5)), $"Fail: Data row count does not match after adding filtering, Expected: '3' and Getting: '{adg1.AdvancedGridView.GetDataRowsCount()}'");
                // Sorting on First Name ascending is applied and then confirmed with
                // CheckSortingOrder. The true or false third argument differs between the
                // ascending call and the descending call that follows.
                adg1.AdvancedGridView.DoSortingByColumn("First Name", SortingOrder.Ascending, false);
                FrameworkUnitTestAssertion.Assert(adg1.AdvancedGridView.CheckSortingOrder("First Name", 0, SortingOrder.Ascending), $"Fail - Single Select Grid: Sorting order expected to be ascending on 'First Name' column after click on sorting icon, but it is not.");
                // With 3 rows left and sorted ascending, the expected order is Adam, Maria,
                // Steven. The descending sort below must give exactly the reverse, Steven, Maria,
                // Adam.
                adg1.AdvancedGridView.AssertColumnValues("First Name", 0, new[] { "Adam", "Maria", "Steven" }, "Fail : 'First Name' column data values not matching with expected values after doing filtering on 'Is Married' column as false and sorting on 'First Name' column as Ascending");
                adg1.AdvancedGridView.DoSortingByColumn("First Name", SortingOrder.Descending, true);
                // Descending order is checked through CheckSortingOrder before the values are
                // compared, so a failure shows whether the sort state or the row content is wrong.
                FrameworkUnitTestAssertion.Assert(adg1.AdvancedGridView.CheckSortingOrder("First Name", 0, SortingOrder.Descending), $"Fail - Single Select Grid: Sorting order expected to be Descending on 'First Name' column after click on sorting icon, but it is not.");
                adg1.AdvancedGridView.AssertColumnValues("First Name", 0, new[] { "Steven", "Maria", "Adam" }, "Fail : 'First Name' column data values not matching with expected values after doing filtering on 'Is Married' column as false and sorting on 'First Name' column as Descending");

                // Adding second level filtering
                adg1.AdvancedGridView.DoColumnFiltering("Height", "6");
                // The Height filter is added while the Is Married filter is still active, and 3
                // rows become 2. The value is the literal "6", unlike the culture-formatted Height
                // value in the basic test.
                FrameworkUnitTestAssertion.Assert(adg1.AdvancedGridView.MatchDataRowsCountWithWait(2, TimeSpan.FromSeconds(5)), $"Fail: Data row count does not match after adding second level filtering, Expected: '2' and Getting: '{adg1.AdvancedGridView.GetDataRowsCount()}'");

                // Adding third level filtering
                adg1.AdvancedGridView.DoColumnFiltering("Age", "22");
                // A third filter, Age "22", on top of the first two leaves a single row. Each
                // added filter can only shrink the set: 5 rows, then 3, then 2, then 1.
                FrameworkUnitTestAssertion.Assert(adg1.AdvancedGridView.MatchDataRowsCountWithWait(1, TimeSpan.FromSeconds(5)), $"Fail: Data row count does not match after adding third level filtering, Expected: '1' and Getting: '{adg1.AdvancedGridView.GetDataRowsCount()}'");
                // The one row left after all three filters must be Steven. The test ends with
                // every filter still applied.
                adg1.AdvancedGridView.AssertColumnValues("First Name", 0, new[] { "Steven" }, "Fail : 'First Name' column data values not matching with expected values after doing filtering on 'Age' column");
            }));
        }
    }
}
