/*
 * Drives a browser through two NUnit tests that check the sorting of advanced data grids on portal
 * flows. Each test runs inside WebTestRunner.RunTest, opens a flow by its GUID with the test
 * credentials, and waits for the loading spinner. It then finds each grid by GUID, sets its mode
 * and Culture, and confirms the grid view has loaded. The first test checks the default grouping
 * and sorting, then adds a sort on top of the grouping. The second test clicks each calculated
 * column's header twice, checking ascending and then descending order and the resulting cell
 * values.
 */
using System;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium.Remote;
using System.Collections.Generic;
using System.Linq;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests.Web.PageModels.Report.Views;
using TorveNor;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Form_Controls.List_Controls
{
    public partial class SilverAdvancedDataGridTest : BaseUnitTest
    {
        /// <summary>
        /// Checks that grids configured with a default grouping show grouping rows and their
        /// default sort directions, and that a sort clicked by the user keeps the grouping in
        /// place.
        /// </summary>
        [Test]
        public void CombinationOfGroupingAndSorting()
        {
            // RunTest supplies the WebDriver to the lambda, and every page object below is built
            // on that driver.
            WebTestRunner.RunTest((driver) =>
           {
               // The flow is addressed by its GUID and opened with the UserId and Password
               // inherited from the base test, so these must match a portal user who can run that
               // flow.
               RunFlowPage _flow = new RunFlowPage(driver, "40fb0ce5-bb35-11e8-9c42-902b34b3f4ae", UserId, Password);
               // Wait here so that the component lookups below run only after the page's loading
               // spinner has cleared.
               _flow.WaitForPortalSpinner();
               SilverButton _submitButton = _flow.GetComponentByID<SilverButton>(id: "8e2afd49-de2b-428a-95b2-9882705c12c5"); //Submit Button

               //Define Advanced Data Grids
               SilverAdvancedDataGrid _advancedDataGridSingleSelect = _flow.GetComponentByID<SilverAdvancedDataGrid>("7e4ca5d5-9ca4-4b1d-a5d9-3835dc38b3e2").SetDataGridMode(AdvancedDataGridMode.SingleSelect); //AdvancedDataGrid (Single Select) by GUID
               // SetDataGridMode returns the grid it is called on, so the lookup and the mode
               // setting fit in one chained expression per grid.
               SilverAdvancedDataGrid _advancedDataGridOutputAll = _flow.GetComponentByID<SilverAdvancedDataGrid>("7c819e77-a09a-406b-a7c0-8e4ef4baba14").SetDataGridMode(AdvancedDataGridMode.OutputAll); //AdvancedDataGrid (OutputAll) by GUID
               SilverAdvancedDataGrid _advancedDataGridMultipleSelect = _flow.GetComponentByID<SilverAdvancedDataGrid>("96f2c08c-f482-47a4-862f-14cf407f0ccb").SetDataGridMode(AdvancedDataGridMode.MultipleSelect); //AdvancedDataGrid (MultipleSelect) by GUID

               // Every grid gets the test's Culture before any view check or cell read, so the
               // values are read under the same culture the test runs with.
               _advancedDataGridSingleSelect.Culture = Culture;
               _advancedDataGridOutputAll.Culture = Culture;
               _advancedDataGridMultipleSelect.Culture = Culture;
               //Asserting Whether Advanced Grids are Populated
               FrameworkUnitTestAssertion.Assert(_advancedDataGridSingleSelect.AdvancedGridView.IsViewLoaded(), "Advanced Data Grid as Single Select with does not loaded with grid view");
               // Each grid must report a loaded grid view before its grouping or sorting is
               // inspected, because every later check goes through AdvancedGridView.
               FrameworkUnitTestAssertion.Assert(_advancedDataGridOutputAll.AdvancedGridView.IsViewLoaded(), "Advanced Data Grid as OutputAll with does not loaded with grid view");
               FrameworkUnitTestAssertion.Assert(_advancedDataGridMultipleSelect.AdvancedGridView.IsViewLoaded(), "Advanced Data Grid as MultiSelect with does not loaded with grid view");

               //Asserting that Grouping and Sorting are Applied 
               FrameworkUnitTestAssertion.Assert(_advancedDataGridSingleSelect.AdvancedGridView.CheckAnyGroupingRowPresent(), "Fail: Applied default grouping is not displayed");
               // No header is clicked before this check, so it tests the sort direction configured
               // in the flow: ascending on the grouped First Name column, then descending on Date
               // Of Birth as a sub-sort.
               FrameworkUnitTestAssertion.Assert(_advancedDataGridSingleSelect.AdvancedGridView.CheckSortingOrder("First Name",0,SortingOrder.Ascending), "Fail: Default ascending sorting on the grouped column 'First Name' is not applied");
               // The second argument to CheckSortingOrder is 2 here and 0 for First Name, so it
               // must be kept paired with the column it was written for.
               FrameworkUnitTestAssertion.Assert(_advancedDataGridSingleSelect.AdvancedGridView.CheckSortingOrder("Date Of Birth",2,SortingOrder.Descending), "Fail: Default descending sub-sorting on the 'Date of Birth' is not applied");
               // The names run in plain alphabetical order from the grouping alone. The two Adam
               // rows are ordered by the Date Of Birth sub-sort, but their First Name cells are
               // identical, so this check cannot show that order.
               _advancedDataGridSingleSelect.AdvancedGridView.AssertColumnValues("First Name", 0, new[] { "Aaron", "Adam", "Adam", "Maria", "Sam" }, "Fail : 'First Name' column data values not matched with expected values after doing sub-sorting as Descending on Date Of Birth column", rowcountToAssert: 4);

               // The OutputAll grid is grouped on Is Married by default, and that grouping is
               // checked before any click changes the grid.
               FrameworkUnitTestAssertion.Assert(_advancedDataGridOutputAll.AdvancedGridView.CheckAnyGroupingRowPresent(), "Fail: Applied default grouping is not displayed");
               FrameworkUnitTestAssertion.Assert(_advancedDataGridOutputAll.AdvancedGridView.CheckSortingOrder("Is Married", 2, SortingOrder.Ascending), "Fail: Default ascending sorting on the grouped column 'Is Married' is not applied");
               // This click adds a sort on First Name while the Is Married grouping stays in
               // place.
               _advancedDataGridOutputAll.AdvancedGridView.DoSortingByColumn("First Name", SortingOrder.Ascending);
               FrameworkUnitTestAssertion.Assert(_advancedDataGridOutputAll.AdvancedGridView.CheckSortingOrder("First Name", 0, SortingOrder.Ascending), "Fail - Sub-sorting order expected to be ascending on 'First Name' column after click on sorting icon, but it is not.");
               // The expected list forms two ascending runs, Adam, Maria, Sam and then Aaron,
               // Adam, which matches sorting inside each Is Married group rather than across the
               // whole grid.
               _advancedDataGridOutputAll.AdvancedGridView.AssertColumnValues("First Name", 0, new[] { "Adam", "Maria", "Sam", "Aaron", "Adam" }, "Fail : 'First Name' column data values not matched with expected values after doing sub-sorting as Ascending on First Name column", rowcountToAssert: 4);
           });
        }

        /// <summary>
        /// Covers one calculated column per data type, each in a grid with a different mode. Per
        /// the failure messages these are DateTime, Boolean, Integer, Decimal and String.
        /// </summary>
        [Test]
        public void TestSortingOnCalulatedColumns()
        {
            // Same setup sequence as the grouping test, but against a different flow with its own
            // component GUIDs.
            WebTestRunner.RunTest((driver) =>
            {
                // The flow GUID and the grid and button GUIDs below belong together, and changing
                // the flow means replacing all of them.
                RunFlowPage _flow = new RunFlowPage(driver, "c8ba9d8f-bbf8-11e8-9c42-902b34b3f4ae", UserId, Password);
                _flow.WaitForPortalSpinner();
                SilverButton _submitButton = _flow.GetComponentByID<SilverButton>(id: "9baec134-886e-4238-a49e-062eba02789c"); //Submit Button

                //Define Advanced Data Grids
                SilverAdvancedDataGrid _advancedDataGridSingleSelect = _flow.GetComponentByID<SilverAdvancedDataGrid>("e6e0b4b6-53fd-433b-b0d5-1109eb52fdc6").SetDataGridMode(AdvancedDataGridMode.SingleSelect); //AdvancedDataGrid (SingleSelect) by GUID
                SilverAdvancedDataGrid _advancedDataGridOutputAll = _flow.GetComponentByID<SilverAdvancedDataGrid>("99b254e3-aa61-4398-9b9d-41e3391aefe9").SetDataGridMode(AdvancedDataGridMode.OutputAll); //AdvancedDataGrid (Output All) by GUID
                SilverAdvancedDataGrid _advancedDataGridInfoOnly = _flow.GetComponentByID<SilverAdvancedDataGrid>("1f515e46-a950-45fb-a7a6-95c24ec87f92").SetDataGridMode(AdvancedDataGridMode.InfoOnly); //AdvancedDataGrid (InfoOnly) by GUID
                SilverAdvancedDataGrid _advancedDataGridInlineEdit = _flow.GetComponentByID<SilverAdvancedDataGrid>("9e27d5d4-c47d-47fe-9956-eb9c75ed1f59").SetDataGridMode(AdvancedDataGridMode.InlineEdit); //AdvancedDataGrid (InlineEdit) by GUID
                SilverAdvancedDataGrid _advancedDataGridMultipleSelect = _flow.GetComponentByID<SilverAdvancedDataGrid>("7a33be1f-9e74-4368-878a-da3fee2aaf51").SetDataGridMode(AdvancedDataGridMode.MultipleSelect);//AdvancedDataGrid (MultipleSelect) by GUID

                // As in the first test, Culture is set on every grid before any view check or
                // value read.
                _advancedDataGridSingleSelect.Culture = Culture;
                _advancedDataGridOutputAll.Culture = Culture;
                _advancedDataGridInfoOnly.Culture = Culture;
                _advancedDataGridInlineEdit.Culture = Culture;
                _advancedDataGridMultipleSelect.Culture = Culture;

                // Each failure message names the type of the calculated column in that grid, which
                // helps tell the five grids apart when one fails to load.
                FrameworkUnitTestAssertion.Assert(_advancedDataGridSingleSelect.AdvancedGridView.IsViewLoaded(), "Advanced Data Grid as Single Select grid with DateTime type calculated column does not loaded with grid view");
                FrameworkUnitTestAssertion.Assert(_advancedDataGridOutputAll.AdvancedGridView.IsViewLoaded(), "Advanced Data Grid as OutputAll grid with Boolean type calculated column does not loaded with grid view");
                FrameworkUnitTestAssertion.Assert(_advancedDataGridInfoOnly.AdvancedGridView.IsViewLoaded(), "Advanced Data Grid as InfoOnly grid with Integer type calculated column does not loaded with grid view");
                FrameworkUnitTestAssertion.Assert(_advancedDataGridInlineEdit.AdvancedGridView.IsViewLoaded(), "Advanced Data Grid as InLineEdit grid with Decimal type calculated column does not loaded with grid view");
                FrameworkUnitTestAssertion.Assert(_advancedDataGridMultipleSelect.AdvancedGridView.IsViewLoaded(), "Advanced Data Grid as MultipleSelect grid with String type calculated column does not loaded with grid view");

                //Assert sorting on columns

                _advancedDataGridSingleSelect.AdvancedGridView.DoSortingByColumn("get_year", SortingOrder.Ascending);
                // Columns are addressed by field names such as get_year, not by the display names
                // used in the first test.
                FrameworkUnitTestAssertion.Assert(_advancedDataGridSingleSelect.AdvancedGridView.CheckSortingOrder("get_year", 1, SortingOrder.Ascending), "Fail - Single Select Grid: Sorting order expected to be ascending on 'Get Date' calculated column after click on sorting icon, but it is not.");
                // The year values are compared as text. Four-digit years sort the same way as text
                // and as numbers, so 1987 comes before 1992, 1992, 1995 and 2017.
                _advancedDataGridSingleSelect.AdvancedGridView.AssertColumnValues("get_year", 1, new[] { "1987", "1992", "1992", "1995", "2017" }, "Fail : 'GetYear' calculated column data values not matching with expected values after doing sorting as Ascending", rowcountToAssert: 4);

                // isSecondClickOnSameColumn marks this as a repeat click on an already sorted
                // header. It must follow the ascending step, because the descending check depends
                // on that earlier click.
                _advancedDataGridSingleSelect.AdvancedGridView.DoSortingByColumn("get_year", SortingOrder.Descending, isSecondClickOnSameColumn: true);
                FrameworkUnitTestAssertion.Assert(_advancedDataGridSingleSelect.AdvancedGridView.CheckSortingOrder("get_year", 1, SortingOrder.Descending), "Fail - Single Select Grid: Sorting order expected to be Descending on 'Get Date' column after click on sorting icon, but it is not.");
                // The expected order is exactly the reverse of the ascending list above, and the
                // tied 1992 rows sit in the middle either way.
                _advancedDataGridSingleSelect.AdvancedGridView.AssertColumnValues("get_year", 1, new[] { "2017", "1995", "1992", "1992", "1987" }, "Fail : 'GetYear' calculated column data values not matching with expected values after doing sorting as Descending", rowcountToAssert: 4);

                // The Boolean column is shown as No or Yes text, and the ascending expectation
                // puts No first.
                _advancedDataGridOutputAll.AdvancedGridView.DoSortingByColumn("yes_no_inline_field", SortingOrder.Ascending);
                FrameworkUnitTestAssertion.Assert(_advancedDataGridOutputAll.AdvancedGridView.CheckSortingOrder("yes_no_inline_field", 1, SortingOrder.Ascending), "Fail: OutputAll Grid: Sorting order expected to be ascending on 'YesNoInlineField' calculated column after click on sorting icon, but it is not.");
                _advancedDataGridOutputAll.AdvancedGridView.AssertColumnValues("yes_no_inline_field", 1, new[] { "No", "No", "No", "Yes", "Yes" }, "Fail : 'YesNoInlineField' calculated column data values not matching with expected values after doing sorting as Ascending", rowcountToAssert: 4);

                _advancedDataGridOutputAll.AdvancedGridView.DoSortingByColumn("yes_no_inline_field", SortingOrder.Descending, isSecondClickOnSameColumn: true);
                FrameworkUnitTestAssertion.Assert(_advancedDataGridOutputAll.AdvancedGridView.CheckSortingOrder("yes_no_inline_field", 1, SortingOrder.Descending), "Fail: OutputAll Grid: Sorting order expected to be Descending on 'YesNoInlineField' column after click on sorting icon, but it is not.");
                // Reversing the ascending list gives Yes, Yes, No, No, No, so the two Yes rows
                // move to the top.
                _advancedDataGridOutputAll.AdvancedGridView.AssertColumnValues("yes_no_inline_field", 1, new[] { "Yes", "Yes", "No", "No", "No" }, "Fail : 'YesNoInlineField' calculated column data values not matching with expected values after doing sorting as Descending", rowcountToAssert: 4);         

                // The integer sums are all two digits, so text order and numeric order agree: 44,
                // 50, 54, 60, 60.
                _advancedDataGridInfoOnly.AdvancedGridView.DoSortingByColumn("add_fields", SortingOrder.Ascending);
                FrameworkUnitTestAssertion.Assert(_advancedDataGridInfoOnly.AdvancedGridView.CheckSortingOrder("add_fields", 1, SortingOrder.Ascending), "Fail: InfoOnly Grid: Sorting order expected to be ascending on 'AddFields' calculated column after click on sorting icon, but it is not.");
                _advancedDataGridInfoOnly.AdvancedGridView.AssertColumnValues("add_fields", 1, new[] { "44", "50", "54", "60", "60" }, "Fail : 'AddFields' calculated column data values not matching with expected values after doing sorting as Ascending", rowcountToAssert: 4);

                _advancedDataGridInfoOnly.AdvancedGridView.DoSortingByColumn("add_fields", SortingOrder.Descending, isSecondClickOnSameColumn: true);
                FrameworkUnitTestAssertion.Assert(_advancedDataGridInfoOnly.AdvancedGridView.CheckSortingOrder("add_fields", 1, SortingOrder.Descending), "Fail: InfoOnly Grid: Sorting order expected to be Descending on 'AddFields' column after click on sorting icon, but it is not.");
                // Descending reverses the list and keeps the tied 60 values together at the top.
                _advancedDataGridInfoOnly.AdvancedGridView.AssertColumnValues("add_fields", 1, new[] { "60", "60", "54", "50", "44" }, "Fail : 'AddFields' calculated column data values not matching with expected values after doing sorting as Descending", rowcountToAssert: 4);              

                // These decimals are formatted with cultureInfo so that the decimal separator
                // matches what the grid displays.
                decimal[] _decimalColumnData = new[] { 8.05m, 15.05m, 17.05m, 12.05m, 19.05m };
                List<string> _expectedResultData = new List<string>();
                // The expectations are built as strings, so the sorting on the next lines compares
                // text and not the decimal values.
                _expectedResultData.AddRange(_decimalColumnData.Select(d => d.ToString(cultureInfo)));
                _advancedDataGridInlineEdit.AdvancedGridView.DoSortingByColumn("add_field_by_value", SortingOrder.Ascending);
                FrameworkUnitTestAssertion.Assert(_advancedDataGridInlineEdit.AdvancedGridView.CheckSortingOrder("add_field_by_value", 1, SortingOrder.Ascending), "Fail: InLineEdit Grid: Sorting order expected to be ascending on 'add_field_by_value' calculated column after click on sorting icon, but it is not.");
                // OrderBy on the formatted strings compares character by character, so with '.' as
                // the separator the order is 12.05, 15.05, 17.05, 19.05, 8.05, because '8' sorts
                // after '1'.
                _advancedDataGridInlineEdit.AdvancedGridView.AssertColumnValues("add_field_by_value", 1, _expectedResultData.OrderBy(x => x).ToArray(), "Fail : 'AddFieldByValue' calculated column data values not matching with expected values after doing sorting as Ascending", rowcountToAssert: 4);

                _advancedDataGridInlineEdit.AdvancedGridView.DoSortingByColumn("add_field_by_value", SortingOrder.Descending, isSecondClickOnSameColumn: true);
                FrameworkUnitTestAssertion.Assert(_advancedDataGridInlineEdit.AdvancedGridView.CheckSortingOrder("add_field_by_value", 1, SortingOrder.Descending), "Fail: InLineEdit Grid: Sorting order expected to be Descending on 'add_field_by_value' column after click on sorting icon, but it is not.");
                // OrderByDescending on the same strings gives 8.05 first and then 19.05, 17.05,
                // 15.05, 12.05.
                _advancedDataGridInlineEdit.AdvancedGridView.AssertColumnValues("add_field_by_value", 1, _expectedResultData.OrderByDescending(x => x).ToArray(), "Fail : 'AddFieldByValue' calculated column data values not matching with expected values after doing sorting as Descending", rowcountToAssert: 4);

                // The string column joins two text fields with a space, so ties on the first word
                // are broken by the second.
                _advancedDataGridMultipleSelect.AdvancedGridView.DoSortingByColumn("combine_text_fields", SortingOrder.Ascending);
                FrameworkUnitTestAssertion.Assert(_advancedDataGridMultipleSelect.AdvancedGridView.CheckSortingOrder("combine_text_fields", 1, SortingOrder.Ascending), "Fail: MultiSelect Grid: Sorting order expected to be ascending on 'CombineTextFields' calculated column after click on sorting icon, but it is not.");
                // Adam Miller comes before Adam Reed only because of the second word, which checks
                // that the sort uses the whole combined text.
                _advancedDataGridMultipleSelect.AdvancedGridView.AssertColumnValues("combine_text_fields", 1, new[] { "Aaron Miller", "Adam Miller", "Adam Reed", "Maria Mason", "Sam King" }, "Fail : 'CombineTextFields' calculated column data values not matching with expected values after doing sorting as Ascending", rowcountToAssert: 4);

                _advancedDataGridMultipleSelect.AdvancedGridView.DoSortingByColumn("combine_text_fields", SortingOrder.Descending, isSecondClickOnSameColumn: true);
                FrameworkUnitTestAssertion.Assert(_advancedDataGridMultipleSelect.AdvancedGridView.CheckSortingOrder("combine_text_fields", 1, SortingOrder.Descending), "Fail: MultiSelect Grid: Sorting order expected to be Descending on 'CombineTextFields' column after click on sorting icon, but it is not.");
                // The descending list is the ascending one reversed, so Adam Reed now comes before
                // Adam Miller.
                _advancedDataGridMultipleSelect.AdvancedGridView.AssertColumnValues("combine_text_fields", 1, new[] { "Sam King", "Maria Mason", "Adam Reed", "Adam Miller", "Aaron Miller" }, "Fail : 'CombineTextFields' calculated column data values not matching with expected values after doing sorting as Descending", rowcountToAssert: 4);             
            });
        }
    }
}
