using System;
using System.Collections.Generic;
using System.Linq;
using NUnit.Framework;
using OpenQA.Selenium;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests.Web.PageModels.Report.Views;
using OpenQA.Selenium.Remote;
using OpenQA.Selenium.Support.UI;
using TorveNor.Utilities.FrameworkUnitTests;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Form_Controls.List_Controls
{
    /// <summary>
    /// Test class for Silver Advanced Data Grid which contains UI test cases of Silver Advanced Data Grid.
    /// All these UI tests verify the different functionalities of Silver Advanced Data Grid.
    /// Different scenarios like lock mode, grid edit mode, sorting grid data, grouping grid data etc. are covered in this file.
    /// </summary>
    public partial class SilverAdvancedDataGridTest : BaseUnitTest
    {
        /// <summary>
        /// IT related to Bug 26348: [Advanced Data Grid] - [Silver] Grouping is not working as expected for calculated columns
        /// This methods verifies that Grouping for Calculated column is working as expected or not.
        /// Steps -
        /// 1. Test Case :  Run single select type of grid having DateTime type calculated column is loaded successfully
        /// 2. Test Case :  Run Output All  type of grid having Boolean type calculated column is loaded successfully
        /// 3. Test Case :  Run InfoOnly type of grid having Integer type calculated column is loaded successfully
        /// 4. Test Case :  Run Inline Edit type of grid having Decimal type calculated column is loaded successfully
        /// 5. Test Case :  Run Multiple select type of grid having String type calculated column is loaded successfully
        /// 6. Test Case :  Verify Sorting order which is there after grouping at design time for DateTime type calculated column
        /// 7. Test Case :  Verify Grouping rows values for Ascending Sorting for DateTime type calculated column
        /// 8. Test Case :  Do Sorting by Descending order on DateTime type calculated column by click on sorting icon
        /// 9. Test Case :  Verify column data values after doing sorting on DateTime type calculated column
        /// 10. Test Case :  Verify Sorting order which is there after grouping at design time for Boolean type calculated column
        /// 11. Test Case :  Verify Grouping rows values for Ascending Sorting for Boolean type calculated column
        /// 12. Test Case :  Do Sorting by Descending order on Boolean type calculated column by click on sorting icon
        /// 13. Test Case :  Verify column data values after doing sorting on Boolean type calculated column
        /// 14. Test Case :  Verify Sorting order which is there after grouping at design time for Integer type calculated column
        /// 15. Test Case :  Verify column data values for Ascending Sorting for Integer type calculated column
        /// 16. Test Case :  Verify Grouping rows values for Ascending Sorting for Integer type calculated column
        /// 17. Test Case :  Do Sorting by Descending order on Integer type calculated column by click on sorting icon
        /// 18. Test Case :  Verify column data values after doing sorting on Integer type calculated column
        /// 19. Test Case :  Verify Sorting order which is there after grouping at design time for Decimal type calculated column
        /// 20. Test Case :  Verify Grouping rows values for Ascending Sorting for Decimal type calculated column
        /// 21. Test Case :  Do Sorting by Descending order on Decimal type calculated column by click on sorting icon
        /// 22. Test Case :  Verify Grouping rows values for Descending Sorting for Decimal type calculated column
        /// 23. Test Case :  Verify Sorting order which is there after grouping at design time for String type calculated column
        /// 24. Test Case :  Verify Grouping rows values for Ascending Sorting for String type calculated column
        /// 25. Test Case :  Do Sorting by Descending order on String type calculated column by click on sorting icon
        /// 26. Test Case :  Verify column data values after doing sorting on String type calculated column
        /// </summary>
        [Test]
        public void TestGroupingOnCalulatedColumns()
        {
            // The two arguments after the lambda are passed through unchanged to
            // WebTestRunner.RunTest; the same pair is used by the other test in this file.
            WebTestRunner.RunTest((driver) =>
            {
                // The flow id and every component id below are fixed identifiers of the test form;
                // if the form is re-created with new ids, these lookups fail before any grid check
                // runs.
                RunFlowPage runFlowPage = new RunFlowPage(driver, "c8ba9d8f-bbf8-11e8-9c42-902b34b3f4ae", this.UserId, this.Password);
                // Waiting for the portal spinner before the lookups keeps GetComponentByID from
                // running against a page that is still loading.
                runFlowPage.WaitForPortalSpinner();
                // The button is looked up but not used afterwards in this test.
                SilverButton silverButton = runFlowPage.GetComponentByID<SilverButton>("9baec134-886e-4238-a49e-062eba02789c");

                // Step 1: Run single select type of grid having DateTime type calculated column is loaded successfully
                SilverAdvancedDataGrid singleSelectDateTimeGrid = runFlowPage.GetComponentByID<SilverAdvancedDataGrid>("e6e0b4b6-53fd-433b-b0d5-1109eb52fdc6").SetDataGridMode(AdvancedDataGridMode.SingleSelect);

                // Step 2: Run Output All  type of grid having Boolean type calculated column is loaded successfully
                SilverAdvancedDataGrid outputAllBoolGrid = runFlowPage.GetComponentByID<SilverAdvancedDataGrid>("99b254e3-aa61-4398-9b9d-41e3391aefe9").SetDataGridMode(AdvancedDataGridMode.OutputAll);

                // Step 3: Run InfoOnly type of grid having Integer type calculated column is loaded successfully
                SilverAdvancedDataGrid infoOnlyIntegerGrid = runFlowPage.GetComponentByID<SilverAdvancedDataGrid>("1f515e46-a950-45fb-a7a6-95c24ec87f92").SetDataGridMode(AdvancedDataGridMode.InfoOnly);

                // Step 4: Run Inline Edit type of grid having Decimal type calculated column is loaded successfully
                SilverAdvancedDataGrid inlineEditdecimalGrid = runFlowPage.GetComponentByID<SilverAdvancedDataGrid>("9e27d5d4-c47d-47fe-9956-eb9c75ed1f59").SetDataGridMode(AdvancedDataGridMode.InlineEdit);

                // Step 5: Run Multiple select type of grid having string type calculated column is loaded successfully
                SilverAdvancedDataGrid multipleStringGrid = runFlowPage.GetComponentByID<SilverAdvancedDataGrid>("7a33be1f-9e74-4368-878a-da3fee2aaf51").SetDataGridMode(AdvancedDataGridMode.MultipleSelect);

                // Culture is set on each grid before any value check, since the page model
                // compares displayed values that depend on it; setting it after the first
                // assertion would compare against the wrong format.
                singleSelectDateTimeGrid.Culture = this.Culture;
                outputAllBoolGrid.Culture = this.Culture;
                infoOnlyIntegerGrid.Culture = this.Culture;
                inlineEditdecimalGrid.Culture = this.Culture;
                multipleStringGrid.Culture = this.Culture;

                // Verify that single select grid with DateTime type calculated colun is loaded successfully
                FrameworkUnitTestAssertion.Assert(singleSelectDateTimeGrid.AdvancedGridView.IsViewLoaded(), "Advanced Data Grid as Single Select grid with DateTime type calculated column does not loaded with grid view");

                // Verify that OutputAll grid with Boolean type calculated column is loaded successfully
                FrameworkUnitTestAssertion.Assert(outputAllBoolGrid.AdvancedGridView.IsViewLoaded(), "Advanced Data Grid as OutputAll grid with Boolean type calculated column does not loaded with grid view");

                // Verify that Advanced Data Grid as InfoOnly grid with Integer type calculated column is loaded successfully
                FrameworkUnitTestAssertion.Assert(infoOnlyIntegerGrid.AdvancedGridView.IsViewLoaded(), "Advanced Data Grid as InfoOnly grid with Integer type calculated column does not loaded with grid view");

                // Verify that Advanced Data Grid as InLineEdit grid with decimal type calculated column is loaded successfully
                FrameworkUnitTestAssertion.Assert(inlineEditdecimalGrid.AdvancedGridView.IsViewLoaded(), "Advanced Data Grid as InLineEdit grid with Decimal type calculated column does not loaded with grid view");

                // Verify that Advanced Data Grid as MultipleSelect grid with string type calculated column is loaded successfully
                FrameworkUnitTestAssertion.Assert(multipleStringGrid.AdvancedGridView.IsViewLoaded(), "Advanced Data Grid as MultipleSelect grid with String type calculated column does not loaded with grid view");

                // Step 6:  Verify Sorting order which is there after grouping at design time for DateTime type calculated column
                singleSelectDateTimeGrid.AdvancedGridView.AddGrouping("get_year");
                // The column index passed to CheckSortingOrder is 1 for every calculated-column
                // grid in this test; it has to agree with how the grid page model locates the
                // column, so change it together with the form layout.
                FrameworkUnitTestAssertion.Assert(singleSelectDateTimeGrid.AdvancedGridView.CheckSortingOrder("get_year", 1, SortingOrder.Ascending), "Fail - Single Select Grid: Sorting order expected to be ascending on 'Get Date' calculated column after click on group icon, but it is not.");

                // Step 7:  Verify Grouping rows values for Ascending Sorting for DateTime type calculated column
                FrameworkUnitTestAssertion.Assert(singleSelectDateTimeGrid.AdvancedGridView.HasGroupingRowsPresentByLevelByWait(0, new string[] { "1987", "1992", "1995", "2017" }, TimeSpan.FromSeconds(4)), "Fail : After grouping on 'get_year' column, Grouping rows data not matching with expected values for Ascending sort order");

                // Step 8:  Do Sorting by Descending order on DateTime type calculated column by click on sorting icon
                singleSelectDateTimeGrid.AdvancedGridView.DoSortingByColumn("get_year", SortingOrder.Descending, true);
                // The trailing true on DoSortingByColumn selects how the sort is triggered; each
                // descending step confirms the sort icon state first and then the reversed header
                // order.
                FrameworkUnitTestAssertion.Assert(singleSelectDateTimeGrid.AdvancedGridView.CheckSortingOrder("get_year", 1, SortingOrder.Descending), "Fail - Single Select Grid: Sorting order expected to be Descending on 'Get Date' column after click on sorting icon, but it is not.");

                // Step 9:  Verify column data values after doing sorting on DateTime type calculated column
                FrameworkUnitTestAssertion.Assert(singleSelectDateTimeGrid.AdvancedGridView.HasGroupingRowsPresentByLevelByWait(0, new string[] { "2017", "1995", "1992", "1987" }, TimeSpan.FromSeconds(4)), "Fail : After grouping on 'get_year' calculated column, Grouping rows data not matching with expected values for Descending sort order");

                // Step 10:  Verify Sorting order which is there after grouping at design time for Boolean type calculated column
                outputAllBoolGrid.AdvancedGridView.AddGrouping("yes_no_inline_field");
                FrameworkUnitTestAssertion.Assert(outputAllBoolGrid.AdvancedGridView.CheckSortingOrder("yes_no_inline_field", 1, SortingOrder.Ascending), "Fail: OutputAll Grid: Sorting order expected to be ascending on 'YesNoInlineField' calculated column after click on grouping icon, but it is not.");

                // Step 11:  Verify Grouping rows values for Ascending Sorting Boolean type calculated column
                FrameworkUnitTestAssertion.Assert(outputAllBoolGrid.AdvancedGridView.HasGroupingRowsPresentByLevelByWait(0, new string[] { "No", "Yes" }, TimeSpan.FromSeconds(4)), "Fail : After grouping on 'YesNoInlineField' calculated column, Grouping rows data not matching with expected values for Ascending sort order");

                // Step 12:  Do Sorting by Descending order on Boolean type calculated column by click on sorting icon
                outputAllBoolGrid.AdvancedGridView.DoSortingByColumn("yes_no_inline_field", SortingOrder.Descending, true);
                FrameworkUnitTestAssertion.Assert(outputAllBoolGrid.AdvancedGridView.CheckSortingOrder("yes_no_inline_field", 1, SortingOrder.Descending), "Fail: OutputAll Grid: Sorting order expected to be Descending on 'YesNoInlineField' column after click on sorting icon, but it is not.");

                // Step 13:  Verify column data values after doing sorting on Boolean type calculated column
                FrameworkUnitTestAssertion.Assert(outputAllBoolGrid.AdvancedGridView.HasGroupingRowsPresentByLevelByWait(0, new string[] { "Yes", "No" }, TimeSpan.FromSeconds(4)), "Fail : After grouping on 'yes_no_inline_field' calculated column, Grouping rows data not matching with expected values for Descending sort order");

                // Step 14:  Verify Sorting order which is there after grouping at design time for Integer type calculated column
                infoOnlyIntegerGrid.AdvancedGridView.AddGrouping("add_fields");
                FrameworkUnitTestAssertion.Assert(infoOnlyIntegerGrid.AdvancedGridView.CheckSortingOrder("add_fields", 1, SortingOrder.Ascending), "Fail: InfoOnly Grid: Sorting order expected to be ascending on 'AddFields' calculated column after click on grouping icon, but it is not.");

                // Step 15:  Verify column data values for Ascending Sorting for Integer type calculated column
                infoOnlyIntegerGrid.AdvancedGridView.AssertColumnValues("add_fields", 1, new string[] { "44","50","54","60","60"}, "Fail : 'AddFields' calculated column data values not matching with expected values after doing sorting as Ascending", 4, isBlindAssert: true);

                // Step 16:  Verify Grouping rows values for Ascending Sorting for Integer type calculated column
                FrameworkUnitTestAssertion.Assert(infoOnlyIntegerGrid.AdvancedGridView.HasGroupingRowsPresentByLevelByWait(0, new string[] { "44", "50", "54", "60" }, TimeSpan.FromSeconds(4)), "Fail : After grouping on 'AddFields' calculated column, Grouping rows data not matching with expected values for Ascending sort order");

                // Step 17:  Do Sorting by Descending order on Integer type calculated column by click on sorting icon
                infoOnlyIntegerGrid.AdvancedGridView.DoSortingByColumn("add_fields", SortingOrder.Descending, true);
                // After the descending sort the four distinct group headers reverse; the duplicate
                // 60 stays collapsed into a single group.
                FrameworkUnitTestAssertion.Assert(infoOnlyIntegerGrid.AdvancedGridView.CheckSortingOrder("add_fields", 1, SortingOrder.Descending), "Fail: InfoOnly Grid: Sorting order expected to be Descending on 'AddFields' column after click on sorting icon, but it is not.");

                // Step 18:  Verify column data values after doing sorting on Integer type calculated column
                FrameworkUnitTestAssertion.Assert(infoOnlyIntegerGrid.AdvancedGridView.HasGroupingRowsPresentByLevelByWait(0, new string[] { "60", "54", "50", "44" }, TimeSpan.FromSeconds(4)), "Fail : After grouping on 'AddFields' calculated column, Grouping rows data not matching with expected values for Descending sort order");


                // Step 19:  Verify Sorting order which is there after grouping at design time for Decimal type calculated column
                decimal[] decimalValuesArr = new decimal[] { 5.100000000M, 5.800000000M, 6.000000000M, 5.500000000M, 6.200000000M };
                // Kept as strings because group headers are compared as displayed text, not as
                // parsed decimals.
                List<string> valuesList = new List<string>();
                // The expected decimal headers are built by formatting with cultureInfo rather
                // than written as literals, so the decimal separator and trailing zeros match what
                // the grid renders for the current culture. The array order does not matter
                // because the assertions below sort the list; five values go in, so a duplicate
                // among them would expect a group header the grid never shows.
                valuesList.AddRange(decimalValuesArr.Select(d => d.ToString(cultureInfo)));
                
                inlineEditdecimalGrid.AdvancedGridView.AddGrouping("add_field_by_value");

                FrameworkUnitTestAssertion.Assert(inlineEditdecimalGrid.AdvancedGridView.CheckSortingOrder("add_field_by_value", 1, SortingOrder.Ascending), "Fail: InLineEdit Grid: Sorting order expected to be ascending on 'add_field_by_value' calculated column after click on grouping icon, but it is not.");

                // Step 20:  Verify Grouping rows values for Ascending Sorting for Decimal type calculated column
                FrameworkUnitTestAssertion.Assert(inlineEditdecimalGrid.AdvancedGridView.HasGroupingRowsPresentByLevelByWait(0,valuesList.OrderBy(x => x).ToArray(), TimeSpan.FromSeconds(4)), "Fail : After grouping on 'add_field_by_value' calculated column, Grouping rows data not matching with expected values for Ascending sort order");

                // Step 21:  Do Sorting by Descending order on Decimal type calculated column by click on sorting icon
                inlineEditdecimalGrid.AdvancedGridView.DoSortingByColumn("add_field_by_value", SortingOrder.Descending, true);
                FrameworkUnitTestAssertion.Assert(inlineEditdecimalGrid.AdvancedGridView.CheckSortingOrder("add_field_by_value", 1, SortingOrder.Descending), "Fail: InLineEdit Grid: Sorting order expected to be Descending on 'add_field_by_value' column after click on sorting icon, but it is not.");

                // Step 22:  Verify Grouping rows values for Descending Sorting for Decimal type calculated column

                FrameworkUnitTestAssertion.Assert(inlineEditdecimalGrid.AdvancedGridView.HasGroupingRowsPresentByLevelByWait(0,valuesList.OrderByDescending(x => x).ToArray(), TimeSpan.FromSeconds(4)), "Fail : After grouping on 'add_field_by_value' calculated column, Grouping rows data not matching with expected values for Descending sort order");
                
                
                // Step 23:  Verify Sorting order which is there after grouping at design time for String type calculated column
                multipleStringGrid.AdvancedGridView.AddGrouping("combine_text_fields");

                FrameworkUnitTestAssertion.Assert(multipleStringGrid.AdvancedGridView.CheckSortingOrder("combine_text_fields", 1, SortingOrder.Ascending), "Fail: MultiSelect Grid: Sorting order expected to be ascending on 'CombineTextFields' calculated column after click on grouping icon, but it is not.");

                // Step 24:  Verify Grouping rows values for Ascending Sorting for String type calculated column
                FrameworkUnitTestAssertion.Assert(multipleStringGrid.AdvancedGridView.HasGroupingRowsPresentByLevelByWait(0, new string[] { "Alan Evans", "Brian Evans", "Brian Foster", "Clara Green", "Daniel Hill" }, TimeSpan.FromSeconds(4)), "Fail : After grouping on 'CombineTextFields' calculated column, Grouping rows data not matching with expected values for Ascending sort order");

                // Step 25:  Do Sorting by Descending order on String type calculated column by click on sorting icon
                multipleStringGrid.AdvancedGridView.DoSortingByColumn("combine_text_fields", SortingOrder.Descending, true);
                FrameworkUnitTestAssertion.Assert(multipleStringGrid.AdvancedGridView.CheckSortingOrder("combine_text_fields", 1, SortingOrder.Descending), "Fail: MultiSelect Grid: Sorting order expected to be Descending on 'CombineTextFields' column after click on sorting icon, but it is not.");

                // Step 26:  Verify column data values after doing sorting on String type calculated column
                FrameworkUnitTestAssertion.Assert(multipleStringGrid.AdvancedGridView.HasGroupingRowsPresentByLevelByWait(0, new string[] { "Daniel Hill", "Clara Green", "Brian Foster", "Brian Evans", "Alan Evans" }, TimeSpan.FromSeconds(4)), "Fail : After grouping on 'CombineTextFields' calculated column, Grouping rows data not matching with expected values for Descending sort order");
            }, null, false);
        }

        /// <summary>
        /// It is realted to Bug 32587-[Advanced Data Grid] - [Silver] Grouping - Multi-Level grouping with sorting is not working as expected
        /// This methods verifies that dynamic multi level grouping and sorting functionality of Silver Advanced Data Grid on their grouping rows is working as expected or not.
        /// Steps -
        /// 1. Test Case :  Run single select type of grid having where default grouping is specified at design time is loaded successfully
        /// 2. Test Case :  Run Output All  type of grid having where default grouping is specified at design time is loaded successfully
        /// 3. Test Case :  Do grouping by dragging 'Is Married' col in single select grid at runtime
        /// 4. Test Case :  Verify Grouping rows is showing up after doing grouping by dragging 'Is Married' at 0 level in single select grid and also verify getting expected group values
        /// 5. Test Case :  Do Sub-grouping by 'Age' column by dragging at 1 level in single select grid
        /// 6. Test Case :  Verify that Grouping rows is showing  after doing sub-grouping by 'Age' column after dragging
        /// 7. Test Case :  Do grouping by 'First Name' col in single select grid at runtime
        /// 8. Test Case :  Verify that Grouping rows is showing at level 2 for 'First Name' col after dragging 'First Name' col at 2 level
        /// 9. Test Case :  Do Sorting by dragging 'Age' column at 2 level and verify grouping rows is showing up and also Grouping rows should match with expected values.
        /// 10. Test Case :  Do Sorting by dragging 'Is Married' column at 1 level and verify grouping rows which is matching with expected values.
        /// 11. Test Case :  Verify default grouping on OutputAll grid is showing up and also verify grouping rows which is defined at design time is matching with expected values
        /// 12. Test Case :  Verify default sub-grouping on OutputAll grid is showing up at level 1 and which is matching with expected values defined at design time. 
        /// 13. Test Case :  Add extra grouping on OutputAll grid by dragging 'First Name' column at level 3 and verify grouping rows which is defined at design time is matching with expected values
        /// 14. Test Case :  Verify Expand/Collapse mode in OutputAll grid after removing 'First Name' column from Grouped By panel and also verify BOOLEAN grouping row which is defined at design time is matching with expected value

        /// </summary>
        [Test]
        public void MultiLevelGroupingWithSortingTest()
        {
            WebTestRunner.RunTest((driver) =>
            {
                RunFlowPage runFlowPage = new RunFlowPage(driver, "c043c3cc-bcc6-11e8-9c42-902b34b3f4ae", this.UserId, this.Password);
                runFlowPage.WaitForPortalSpinner();
                SilverButton silverButton = runFlowPage.GetComponentByID<SilverButton>("4d935f31-6a5c-4599-9b87-91f4882a566c");

                // Step 1: Run Advanced Data Grid as Single Select where default grouping is specified at design time
                SilverAdvancedDataGrid singleSelectGrid = runFlowPage.GetComponentByID<SilverAdvancedDataGrid>("b5beb4fa-9c38-4e1f-9e47-b4c2327050f1").SetDataGridMode(AdvancedDataGridMode.SingleSelect);

                // Step 2: Run Advanced Data Grid as OutputAll where default grouping is specified at design time
                SilverAdvancedDataGrid outputAllGrid = runFlowPage.GetComponentByID<SilverAdvancedDataGrid>("65a403bd-3eeb-4a8f-9851-a6f47c5ddac4").SetDataGridMode(AdvancedDataGridMode.OutputAll);

                singleSelectGrid.Culture = this.Culture;
                outputAllGrid.Culture = this.Culture;

                // Verify that Advanced Data Grid as Single Select with default grouping is loaded successfully
                FrameworkUnitTestAssertion.Assert(singleSelectGrid.AdvancedGridView.IsViewLoaded(), "Advanced Data Grid as Single Select with does not loaded with grid view");

                // Verify that Advanced Data Grid as OutputAll with default grouping is loaded successfully
                FrameworkUnitTestAssertion.Assert(outputAllGrid.AdvancedGridView.IsViewLoaded(), "Advanced Data Grid as OutputAll with does not loaded with grid view");

                // Step 3: Do grouping by dragging 'Is Married' col in single select grid at runtime
                singleSelectGrid.AdvancedGridView.AddGrouping("Is Married");

                // Step 4 : Verify Grouping rows is showing up after doing grouping by dragging 'Is Married' at 0 level in single select grid and also verify getting expected group values
                FrameworkUnitTestAssertion.Assert(singleSelectGrid.AdvancedGridView.CheckSortingOrder("Is Married", 2, SortingOrder.Ascending), "Fail - Single Select Grid: Sorting order expected to be ascending on 'Is Married' column after click on group icon, but it is not.");
                // The sorting-order index passed for a column differs between checks here (2 for
                // Is Married, 1 for Age, 0 for First Name) and must follow the page model's column
                // lookup; the same indexes are reused after each re-sort.
                FrameworkUnitTestAssertion.Assert(singleSelectGrid.AdvancedGridView.HasGroupingRowsPresentByLevelByWait(0, new string[] { "False [Is Married]", "True [Is Married]" }, TimeSpan.FromSeconds(4)), "Fail : After grouping on 'Is Married' column, Grouping rows data not matching with expected values");

                // Step 5: Do Sub-grouping by 'Age' column by dragging at 1 level in single select grid 
                singleSelectGrid.AdvancedGridView.AddGrouping("Age");

                // Step 6: Verify that Grouping rows is showing  after doing sub-grouping by 'Age' column after dragging
                FrameworkUnitTestAssertion.Assert(singleSelectGrid.AdvancedGridView.CheckSortingOrder("Age", 1, SortingOrder.Ascending), "Fail - Single Select Grid: Sorting order expected to be ascending on 'Age' column after click on group icon, but it is not.");
                // Level 1 headers are listed once per distinct age in display order.
                FrameworkUnitTestAssertion.Assert(singleSelectGrid.AdvancedGridView.HasGroupingRowsPresentByLevelByWait(1, new string[] { "22 [Age]", "25 [Age]", "27 [Age]", "30 [Age]" }, TimeSpan.FromSeconds(4)), "Fail : After sub-grouping on 'Age' column, Grouping rows data not matching with expected values");

                // Step 7: Do grouping by 'First Name' col in single select grid at runtime 
                singleSelectGrid.AdvancedGridView.AddGrouping("First Name");

                // Step 8: Verify that Grouping rows is showing at level 2 for 'First Name' col after dragging 'First Name' col at 2 level
                FrameworkUnitTestAssertion.Assert(singleSelectGrid.AdvancedGridView.CheckSortingOrder("First Name", 0, SortingOrder.Ascending), "Fail - Single Select Grid: Sorting order expected to be ascending on 'First Name' column after click on group icon, but it is not.");
                // Level 2 lists every First Name header in display order across all parent groups,
                // so "Brian" appears twice, under different Is Married/Age parents. The names are
                // not alphabetical because each sits under a different parent group.
                FrameworkUnitTestAssertion.Assert(singleSelectGrid.AdvancedGridView.HasGroupingRowsPresentByLevelByWait(2, new string[] { "Daniel [First Name]","Clara [First Name]","Brian [First Name]","Alan [First Name]", "Brian [First Name]" }, TimeSpan.FromSeconds(4)), "Fail : After sub-grouping on 'First Name' column, Grouping rows data not matching with expected values");

                // Step 9: Do Sorting by dragging 'Age' column at 2 level and verify grouping rows is showing up and also Grouping rows should match with expected values.
                singleSelectGrid.AdvancedGridView.DoSortingByColumn("Age", SortingOrder.Descending, true);
                FrameworkUnitTestAssertion.Assert(singleSelectGrid.AdvancedGridView.CheckSortingOrder("Age", 1, SortingOrder.Descending), "Fail - Single Select Grid: Sorting order expected to be Descending on 'Age' column after click on sorting icon, but it is not.");
                // After Age is sorted descending the level 1 sequence is 27, 25, 22, 30 rather
                // than a single descending run, because Age groups restart under each Is Married
                // parent; the list is the concatenation across both parents.
                FrameworkUnitTestAssertion.Assert(singleSelectGrid.AdvancedGridView.HasGroupingRowsPresentByLevelByWait(1, new string[] { "27 [Age]", "25 [Age]", "22 [Age]", "30 [Age]" }, TimeSpan.FromSeconds(4)), "Fail : Multi-Level Grouping: Grouping rows data not match with expected values for Descending sort on 'Age' column");

                // Step 10: Do Sorting by dragging 'Is Married' column at 1 level and verify grouping rows which is matching with expected values.

                singleSelectGrid.AdvancedGridView.DoSortingByColumn("Is Married", SortingOrder.Descending, true);
                FrameworkUnitTestAssertion.Assert(singleSelectGrid.AdvancedGridView.CheckSortingOrder("Is Married", 2, SortingOrder.Descending), "Fail - Single Select Grid: Sorting order expected to be Descending on 'Is Married' column after click on sorting icon, but it is not.");
                // Sorting the top-level Boolean group descending moves True before False; the
                // lower levels are not rechecked after this step.
                FrameworkUnitTestAssertion.Assert(singleSelectGrid.AdvancedGridView.HasGroupingRowsPresentByLevelByWait(0, new string[] { "True [Is Married]", "False [Is Married]" }, TimeSpan.FromSeconds(4)), "Fail : Multi-Level Grouping: Grouping rows data not match with expected values for Descending sort on 'Is Married' column");

                // Step 11: Verify default grouping on OutputAll grid is showing up and also verify grouping rows which is defined at design time is matching with expected values.
                FrameworkUnitTestAssertion.Assert(outputAllGrid.AdvancedGridView.CheckAnyGroupingRowPresent(), "Fail : Default grouping is not showing at runtime.");
                // The OutputAll grid gets its grouping from the form's design-time setup, not from
                // this test, so these expected headers break if that default grouping changes.
                FrameworkUnitTestAssertion.Assert(outputAllGrid.AdvancedGridView.HasGroupingRowsPresentByLevelByWait(0, new string[] { "False [Is Married]", "True [Is Married]" }, TimeSpan.FromSeconds(4)), "Fail : Grouping rows data not matching with expected values, for deault grouping on 'Is Married' column");

                // Step 12: Verify default sub-grouping on OutputAll grid is showing up at level 1 and which is matching with expected values defined at design time. 
                FrameworkUnitTestAssertion.Assert(outputAllGrid.AdvancedGridView.HasGroupingRowsPresentByLevelByWait(1, new string[] { "22 [Age]", "25 [Age]", "27 [Age]", "30 [Age]" }, TimeSpan.FromSeconds(4)), "Fail : Grouping rows data not matching with expected values, for deault sub-grouping on 'Age' column");


                // Step 13: Add extra grouping on OutputAll grid by dragging 'First Name' column at level 3 and verify grouping rows which is defined at design time is matching with expected values
                outputAllGrid.AdvancedGridView.AddGrouping("First Name");
                // Adding First Name puts it below the two design-time levels, so its headers are
                // checked at level 2 and give the same sequence as the single select grid, whose
                // data matches.
                FrameworkUnitTestAssertion.Assert(outputAllGrid.AdvancedGridView.CheckSortingOrder("First Name", 0, SortingOrder.Ascending), "Fail - OutputAll Grid: Sorting order expected to be ascending on 'First Name' column after click on group icon, but it is not.");
                FrameworkUnitTestAssertion.Assert(outputAllGrid.AdvancedGridView.HasGroupingRowsPresentByLevelByWait(2, new string[] { "Daniel [First Name]", "Clara [First Name]", "Brian [First Name]", "Alan [First Name]", "Brian [First Name]" }, TimeSpan.FromSeconds(4)), "Fail : After sub-grouping on 'First Name' column, Grouping rows data not matching with expected values when grouping was done at designtime");

                // Step 14 : Verify Expand/Collapse mode in OutputAll grid after removing 'First Name' column from Grouped By panel and also verify BOOLEAN grouping row which is defined at design time is matching with expected value
                outputAllGrid.AdvancedGridView.RemoveGrouping("First Name");

                // Declare different grouping rows with which we are going to verify Collapse and Expand feature of grouping rows
                GroupRow falseRow = new GroupRow("False [Is Married]");

                // Verify expanded mode is there for default boolean 'False' group by setting 'expandState' = true
                FrameworkUnitTestAssertion.Assert(outputAllGrid.AdvancedGridView.HasExpandedIconOnGroupingRow(falseRow, true), "Fail : Expected 'False' group to be in expanded mode, but False Group is not in expanded mode.");
                // Row index 0 is the first data row, which sits under the False / 22 Age groups;
                // the later visibility checks use this index with that placement in mind.
                FrameworkUnitTestAssertion.Assert(outputAllGrid.AdvancedGridView.HasRowExpanded(0, true), "Fail : First row under Age Group is not visible, even after 22 Age Group is in expanded mode");

                // Do the collapse operation on 'False' group by clicking on it and verify Collapsed mode is there by setting 'expandState' = false
                outputAllGrid.AdvancedGridView.ClickOnGropingRow(falseRow);
                // ClickOnGropingRow toggles the group, so the calls below alternate collapse and
                // expand; an extra or missing click inverts every later expected state.
                FrameworkUnitTestAssertion.Assert(outputAllGrid.AdvancedGridView.HasExpandedIconOnGroupingRow(falseRow, false), "Fail : False group is still in expanded mode, even after clicking on it to collapse it.");
                FrameworkUnitTestAssertion.Assert(outputAllGrid.AdvancedGridView.HasRowExpanded(0, false), "Fail : Row under first 'False and 22 Age' Group is visible, even after Parent Group 'False Group 'is in collapse mode.");

                // Now do the Expand operation by clicking on it again and verify expaned mode is there
                outputAllGrid.AdvancedGridView.ClickOnGropingRow(falseRow);
                // Re-expanding False must restore its children, so 22 Age is then checked for its
                // own expanded state below.
                FrameworkUnitTestAssertion.Assert(outputAllGrid.AdvancedGridView.HasExpandedIconOnGroupingRow(falseRow, true), "Fail : False group is still in collapsed mode, even after clicking on it to expand it.");

                // Verify '22 Age' Group is in expanded mode and also verify row under '22 Age' group is visible when '22 Age' Group is in expanded mode.
                GroupRow ageRow22 = new GroupRow("22 [Age]");
                FrameworkUnitTestAssertion.Assert(outputAllGrid.AdvancedGridView.HasExpandedIconOnGroupingRow(ageRow22, true), "Fail : After expanding parent node 'False' group, 22 Age Group is not in expanded mode.");
                FrameworkUnitTestAssertion.Assert(outputAllGrid.AdvancedGridView.HasRowExpanded(0, true), "Fail : Row under first 'False and 22 Age' Group is not visible, even after Parent Group 'False' and '22 Age' Group is in expanded mode.");

                // Now collapse State scenario, first collapse '22 Age' group and then 'False' group, then expand 'False' group and check '22 Age' group is still collapsed and row under '22 Age' group is not visible.
                outputAllGrid.AdvancedGridView.ClickOnGropingRow(ageRow22);
                FrameworkUnitTestAssertion.Assert(outputAllGrid.AdvancedGridView.HasExpandedIconOnGroupingRow(ageRow22, false), "Fail : 22 Age group is still in expanded mode, even after clicking on it to collapse it");
                FrameworkUnitTestAssertion.Assert(outputAllGrid.AdvancedGridView.HasRowExpanded(0, false), "Fail : First row under 22 Age Group is visible, even after 22 Age Group is in collapsed mode");
                outputAllGrid.AdvancedGridView.ClickOnGropingRow(falseRow);
                FrameworkUnitTestAssertion.Assert(outputAllGrid.AdvancedGridView.HasExpandedIconOnGroupingRow(falseRow, false), "Fail : False group is still in expanded mode, even after clicking on it to collapse it.");
                FrameworkUnitTestAssertion.Assert(outputAllGrid.AdvancedGridView.HasRowExpanded(0, false), "Fail : Row under first 'False and 22 Age' Group is visible, even after Parent Group 'False Group 'is in collapse mode.");
                outputAllGrid.AdvancedGridView.ClickOnGropingRow(falseRow);
                FrameworkUnitTestAssertion.Assert(outputAllGrid.AdvancedGridView.HasExpandedIconOnGroupingRow(falseRow, true), "Fail : False group is still in collapsed mode, even after clicking on it to expand it.");
                // The expected state here is collapsed: 22 Age must keep its own collapsed state
                // when its parent is expanded again, even though the failure message speaks of
                // expanded mode.
                FrameworkUnitTestAssertion.Assert(outputAllGrid.AdvancedGridView.HasExpandedIconOnGroupingRow(ageRow22, false), "Fail : After expanding parent node 'False' group, 22 Age Group is not in expanded mode.");
                FrameworkUnitTestAssertion.Assert(outputAllGrid.AdvancedGridView.HasRowExpanded(0, false), "Fail : Row under first 'False and 22 Age' Group is visible, even after Parent Group 'False' is expanded and sub group '22 Age' is in collapsed mode.");

                // Verify rows under the other Age groups are still visible
                FrameworkUnitTestAssertion.Assert(outputAllGrid.AdvancedGridView.HasRowExpanded(1, true), "Fail : Row under 'False and 25 Age' Group is not visible, even after Parent Group 'False' is expanded and sub group '25 Age' is in Expaned mode.");
                // Rows 1 and 2 sit under the 25 and 27 Age groups of the same False parent; they
                // stay visible because only 22 Age was collapsed.
                FrameworkUnitTestAssertion.Assert(outputAllGrid.AdvancedGridView.HasRowExpanded(2, true), "Fail : Row under 'False and 27 Age' Group is not visible, even after Parent Group 'False' is expanded and sub group '27 Age' is in Expaned mode.");

            }, null, false);
        }
    }
}
