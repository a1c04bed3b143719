/*
 * Browser tests open a flow form in a RunFlowPage, fetch advanced data grids by component id, give
 * each one a mode and the test Culture, then click column sort icons and check both the sort
 * direction each grid reports and the order of its cell values. BasicSortingTest sorts one column
 * at a time on five grids in different modes, checks a grid with a primary and secondary sort set
 * at design time, then submits and checks which columns on the next form show a sort icon.
 * MultiLevelSortingTest checks sorts on a second column that only reorder rows within groups the
 * first sort leaves together. Each test body is a delegate that WebTestRunner.RunTest calls with a
 * RemoteWebDriver, and expected orders are either computed with LINQ from fixed arrays or written
 * out by hand.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium.Remote;
using NUnit.Framework;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using OpenQA.Selenium;
using JaltaTec.UnitTests.Web.PageModels.Report.Views;
using TorveNor.Utilities.Data;
using TorveNor.Utilities;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Form_Controls.List_Controls
{
    public partial class SilverAdvancedDataGridTest : BaseUnitTest
    {
        /// <summary>
        /// Sorts five grids, one per mode, on a different column each (first ascending, then
        /// descending) and asserts direction and cell order after every click. A sixth grid with
        /// design-time sorting is only read. The form is then submitted to check which columns show
        /// sort icons.
        /// </summary>
        [Test]
        public void BasicSortingTest() 
        {
            { WebTestRunner.RunTest(delegate(RemoteWebDriver driver)
            {
                // Opens the flow by its id with the test credentials. Every component below is
                // looked up on this page object.
                RunFlowPage runFlowPage = new RunFlowPage(driver, "b0a005d1-ba4c-11e8-9c42-902b34b3f4ae", UserId, Password);
                // Component lookups run only after the portal spinner is gone.
                runFlowPage.WaitForPortalSpinner();

                // Fetched now but clicked only after every sorting check on this form, because the
                // click moves the flow to the next form.
                SilverButton submitButton = runFlowPage.GetComponentByID<SilverButton>("9baec134-886e-4238-a49e-062eba02789c");

                // single select - allow sorting, with default sorting as none
                SilverAdvancedDataGrid adgSingleSelect = runFlowPage.GetComponentByID<SilverAdvancedDataGrid>("13d3298d-92c0-484c-b8ed-eadc3917879d")
                                                        .SetDataGridMode(AdvancedDataGridMode.SingleSelect);

                // output all - allow sorting, with default sorting as none
                SilverAdvancedDataGrid adgOutputAll = runFlowPage.GetComponentByID<SilverAdvancedDataGrid>("d41ed224-1d0a-49f8-b745-6df83fcddc0b")
                                                        .SetDataGridMode(AdvancedDataGridMode.OutputAll);
                                                        
                // MultiSelect - allow sorting, with default sorting as none
                SilverAdvancedDataGrid adgMultiSelect = runFlowPage.GetComponentByID<SilverAdvancedDataGrid>("b59b49d4-8e13-4cad-bb4c-ff6c31756818")
                                                        .SetDataGridMode(AdvancedDataGridMode.MultipleSelect);

                // InfoOnly - allow sorting, with default sorting as none
                SilverAdvancedDataGrid adgInfoOnly = runFlowPage.GetComponentByID<SilverAdvancedDataGrid>("a042d341-bb10-4627-bfab-2edebd6c85ef")
                                                        .SetDataGridMode(AdvancedDataGridMode.InfoOnly);

                // Inline edit - allow sorting, with default sorting as none
                SilverAdvancedDataGrid adgInlineEdit = runFlowPage.GetComponentByID<SilverAdvancedDataGrid>("49e52b51-5484-459e-a654-3dc1ff3ef1fe")
                                                        .SetDataGridMode(AdvancedDataGridMode.InlineEdit);

                // Ascending sorting on "First Name" column (primary sorting) and Descending sorting on "Last Name" column(Secondary sorting) is present
                SilverAdvancedDataGrid adgDefaultSorting = runFlowPage.GetComponentByID<SilverAdvancedDataGrid>("cc3cbe91-f36b-40e3-835f-9a2f4479de71")
                                                        .SetDataGridMode(AdvancedDataGridMode.SingleSelect);

                // Every grid gets the same Culture before any of its views is read or sorted.
                adgSingleSelect.Culture = Culture;
                adgOutputAll.Culture = Culture;
                adgMultiSelect.Culture = Culture;
                adgInfoOnly.Culture = Culture;
                adgInlineEdit.Culture = Culture;
                adgDefaultSorting.Culture = Culture;

                // loading tests at run time
                FrameworkUnitTestAssertion.Assert(adgSingleSelect.AdvancedGridView.IsViewLoaded(), "Advanced Data Grid as Single Select with does not loaded with grid view");
                // Each grid must have its grid view loaded before any sort icon is clicked. The
                // first grid that fails stops the test with its own message.
                FrameworkUnitTestAssertion.Assert(adgOutputAll.AdvancedGridView.IsViewLoaded(), "Advanced Data Grid as OutputAll with does not loaded with grid view");
                FrameworkUnitTestAssertion.Assert(adgMultiSelect.AdvancedGridView.IsViewLoaded(), "Advanced Data Grid as Multiple Select  does not loaded with grid view");
                FrameworkUnitTestAssertion.Assert(adgInfoOnly.AdvancedGridView.IsViewLoaded(), "Advanced Data Grid as InfoOnly  does not loaded with grid view");
                FrameworkUnitTestAssertion.Assert(adgInlineEdit.AdvancedGridView.IsViewLoaded(), "Advanced Data Grid as InlineEdit  does not loaded with grid view");
                FrameworkUnitTestAssertion.Assert(adgDefaultSorting.AdvancedGridView.IsViewLoaded(), "Advanced Data Grid as SingleSelect with default sorting does not loaded with grid view");

               
                // field values defined to check with actual values 
                string[] firstNameValues = new string[] { "Maria", "Simon", "Adrian", "Aaron", "Adrian"};
                // Ascending string order on these gives 22, 25, 27, 30, 30, the same as numeric
                // order, because every age has two digits.
                string[] ageValues = new string[] { "25", "22", "30", "30", "27" };
                // Ascending string order puts the three False values before the two True values,
                // and descending reverses that.
                string[] isMarriedValues = new string[] { "False", "False", "True", "True", "False" };

                // check that no default sorting is present on the single select grid
                FrameworkUnitTestAssertion.Assert(adgSingleSelect.AdvancedGridView.CheckSortingOrder("First Name", 0, SortingOrder.None), "Fail : Default sorting is peresent First Name column even when sort order is set to None");       

                // do sorting on different datagrids and check each time if sorting is working or not
                adgSingleSelect.AdvancedGridView.DoSortingByColumn("First Name", SortingOrder.Ascending);
                // Direction is checked before the values, so a failure message tells whether the
                // icon state or the row order went wrong.
                FrameworkUnitTestAssertion.Assert(adgSingleSelect.AdvancedGridView.CheckSortingOrder("First Name", 0, SortingOrder.Ascending), "Fail - Single Select Grid: Sorting order expected to be ascending on 'First Name' column after click on sorting icon, but it is not.");
                // The expected order comes from sorting the fixed names with LINQ: Aaron, Adrian,
                // Adrian, Maria, Simon.
                adgSingleSelect.AdvancedGridView.AssertColumnValues("First Name", 0, firstNameValues.OrderBy(x => x).ToArray(), "Fail : 'First Name' column data values not matching with expected values after doing sorting as Ascending ");

                // Descending is asked for on a column that is already sorted ascending, with the
                // extra true argument that every repeat sort in this file passes.
                adgSingleSelect.AdvancedGridView.DoSortingByColumn("First Name", SortingOrder.Descending, true);
                FrameworkUnitTestAssertion.Assert(adgSingleSelect.AdvancedGridView.CheckSortingOrder("First Name", 0, SortingOrder.Descending), "Fail - Single Select Grid: Sorting order expected to be Descending on 'First Name' column after click on sorting icon, but it is not.");
                // Reversing the same LINQ sort gives Simon, Maria, Adrian, Adrian, Aaron. The two
                // equal Adrian values keep the check valid whichever row comes first.
                adgSingleSelect.AdvancedGridView.AssertColumnValues("First Name", 0, firstNameValues.OrderByDescending(x => x).ToArray(), "Fail : 'First Name' column data values not matching with expected values after doing sorting as Descending");

                // The OutputAll grid sorts on Age, so this check does not depend on the First Name
                // sort done on the single select grid above.
                adgOutputAll.AdvancedGridView.DoSortingByColumn("Age", SortingOrder.Ascending);
                FrameworkUnitTestAssertion.Assert(adgOutputAll.AdvancedGridView.CheckSortingOrder("Age", 1, SortingOrder.Ascending), "Fail - OutputAll Grid: Sorting order expected to be ascending on 'Age' column after click on sorting icon, but it is not.");
                adgOutputAll.AdvancedGridView.AssertColumnValues("Age", 1, ageValues.OrderBy(x => x).ToArray(), "Fail : 'Age' column data values not matching with expected values after doing sorting as Ascending ");

                // The repeat sort on Age must flip it to 30, 30, 27, 25, 22.
                adgOutputAll.AdvancedGridView.DoSortingByColumn("Age", SortingOrder.Descending, true);
                FrameworkUnitTestAssertion.Assert(adgOutputAll.AdvancedGridView.CheckSortingOrder("Age", 1, SortingOrder.Descending), "Fail - OutputAll Grid: Sorting order expected to be Descending on 'Age' column after click on sorting icon, but it is not.");
                adgOutputAll.AdvancedGridView.AssertColumnValues("Age", 1, ageValues.OrderByDescending(x => x).ToArray(), "Fail : 'Age' column data values not matching with expected values after doing sorting as Descending");

                // The MultiSelect grid is checked on a text column that holds only two distinct
                // values, so equal rows must stay grouped together.
                adgMultiSelect.AdvancedGridView.DoSortingByColumn("Is Married", SortingOrder.Ascending);
                FrameworkUnitTestAssertion.Assert(adgMultiSelect.AdvancedGridView.CheckSortingOrder("Is Married", 1, SortingOrder.Ascending), "Fail - MultiSelect Grid: Sorting order expected to be ascending on 'Is Married' column after click on sorting icon, but it is not.");
                adgMultiSelect.AdvancedGridView.AssertColumnValues("Is Married", 1, isMarriedValues.OrderBy(x => x).ToArray(), "Fail : 'Is Married' column data values not matching with expected values after doing sorting as Ascending ");

                // Descending must bring the two True rows to the top, followed by the three False
                // rows.
                adgMultiSelect.AdvancedGridView.DoSortingByColumn("Is Married", SortingOrder.Descending, true);
                FrameworkUnitTestAssertion.Assert(adgMultiSelect.AdvancedGridView.CheckSortingOrder("Is Married", 1, SortingOrder.Descending), "Fail - MultiSelect Grid: Sorting order expected to be Descending on 'Is Married' column after click on sorting icon, but it is not.");
                adgMultiSelect.AdvancedGridView.AssertColumnValues("Is Married", 1, isMarriedValues.OrderByDescending(x => x).ToArray(), "Fail : 'Is Married' column data values not matching with expected values after doing sorting as Descending");

                // The m suffix makes these decimal literals, so all seven fraction digits stay
                // exact when they are formatted for comparison.
                decimal[] numericValues = new decimal[] { 80.5032704m, 150.5032704m, 170.5032704m, 120.5032704m, 190.5032704m};
                List<string> heightValues = new List<string>();
                heightValues.AddRange(numericValues.Select(d => d.ToString(cultureInfo)));

                adgInfoOnly.AdvancedGridView.DoSortingByColumn("Height", SortingOrder.Ascending);
                FrameworkUnitTestAssertion.Assert(adgInfoOnly.AdvancedGridView.CheckSortingOrder("Height", 1, SortingOrder.Ascending), "Fail - InfoOnly Grid: Sorting order expected to be ascending on 'Height' column after click on sorting icon, but it is not.");
                // The heights are ordered as numbers and then formatted, so values with a
                // different number of digits before the separator still follow numeric order.
                // The 80.5032704 value comes first in the ascending list.
                adgInfoOnly.AdvancedGridView.AssertColumnValues("Height", 1, numericValues.OrderBy(d => d).Select(d => d.ToString(cultureInfo)).ToArray(), "Fail : 'Height' column data values not matching with expected values after doing sorting as Ascending ");

                // Descending expects 190.5032704 first and 80.5032704 last, formatted with the
                // same cultureInfo as the ascending check.
                adgInfoOnly.AdvancedGridView.DoSortingByColumn("Height", SortingOrder.Descending, true);
                FrameworkUnitTestAssertion.Assert(adgInfoOnly.AdvancedGridView.CheckSortingOrder("Height", 1, SortingOrder.Descending), "Fail - InfoOnly Grid: Sorting order expected to be Descending on 'Height' column after click on sorting icon, but it is not.");
                // The descending list is built the same way as the ascending one, by ordering the
                // decimals first and formatting them afterwards.
                adgInfoOnly.AdvancedGridView.AssertColumnValues("Height", 1, numericValues.OrderByDescending(d => d).Select(d => d.ToString(cultureInfo)).ToArray(), "Fail : 'Height' column data values not matching with expected values after doing sorting as Descending");

                // DateTime for sorting 
                DateTime dt1 = new DateTime(1992, 1, 1, 17, 34, 08);
                // Expected dates go through the grid's own ISO 8601 formatter with cultureInfo, so
                // the strings match what the grid shows instead of a hand-written format.
                string fdt1 = adgInlineEdit.AdvancedGridView.GetFormattedDateTimeValue(DateTimeFormat.ISO8601, dt1, cultureInfo);
                DateTime dt2 = new DateTime(1995, 11, 11, 17, 42, 52);
                string fdt2 = adgInlineEdit.AdvancedGridView.GetFormattedDateTimeValue(DateTimeFormat.ISO8601, dt2, cultureInfo);
                DateTime dt3 = new DateTime(2017, 12, 26, 17, 37, 05);
                string fdt3 = adgInlineEdit.AdvancedGridView.GetFormattedDateTimeValue(DateTimeFormat.ISO8601, dt3, cultureInfo);
                DateTime dt4 = new DateTime(1987, 03, 17, 17, 29, 24);
                string fdt4 = adgInlineEdit.AdvancedGridView.GetFormattedDateTimeValue(DateTimeFormat.ISO8601, dt4, cultureInfo);
                DateTime dt5 = new DateTime(1992, 1, 1, 17, 40, 19);
                string fdt5 = adgInlineEdit.AdvancedGridView.GetFormattedDateTimeValue(DateTimeFormat.ISO8601, dt5, cultureInfo);

                // The InlineEdit grid is the only one sorted on a date column. Its expected orders
                // are written out by hand from the dt values instead of computed with LINQ.
                adgInlineEdit.AdvancedGridView.DoSortingByColumn("Date of Birth", SortingOrder.Ascending);
                FrameworkUnitTestAssertion.Assert(adgInlineEdit.AdvancedGridView.CheckSortingOrder("Date Of Birth", 1, SortingOrder.Ascending), "Fail - InLineEdit Grid: Sorting order expected to be ascending on 'Date Of Birth' column after click on sorting icon, but it is not.");
                // The expected list is chronological: dt4 has the earliest year and dt3 the
                // latest. dt1 and dt5 fall on the same day and differ only in their times, so
                // their order depends on the time part being compared.
                adgInlineEdit.AdvancedGridView.AssertColumnValues("Date Of Birth", 1, new string[] { fdt4, fdt1, fdt5, fdt2, fdt3 }, "Fail : 'Date Of Birth' column data values not matching with expected values after doing sorting as Ascending ", 5);

                adgInlineEdit.AdvancedGridView.DoSortingByColumn("Date of Birth", SortingOrder.Descending, true);
                FrameworkUnitTestAssertion.Assert(adgInlineEdit.AdvancedGridView.CheckSortingOrder("Date Of Birth", 1, SortingOrder.Descending), "Fail - InLineEdit Grid: Sorting order expected to be Descending on 'Date Of Birth' column after click on sorting icon, but it is not.");
                // Descending is the exact reverse of the ascending list, with dt5 still ahead of
                // dt1 only because of its later time.
                adgInlineEdit.AdvancedGridView.AssertColumnValues("Date Of Birth", 1, new string[] { fdt3, fdt2, fdt5, fdt1, fdt4 }, "Fail : 'Date Of Birth' column data values not matching with expected values after doing sorting as Descending", 5);

                // default sorting
                FrameworkUnitTestAssertion.Assert(adgDefaultSorting.AdvancedGridView.CheckSortingOrder("First Name", 0, SortingOrder.Ascending), "Fail : Default sorting as ascending not working on 'First Name' Column, expected sorting order is ascending but it is not.");
                // Written out by hand, and equal to the LINQ ascending sort of firstNameValues.
                string[] firstNameSorted = new string[] { "Aaron", "Adrian", "Adrian", "Maria", "Simon" };
                adgDefaultSorting.AdvancedGridView.AssertColumnValues("First Name", 0, firstNameSorted, "Fail : 'First Name' column data values not matching with expected values where Default sorting as Ascending is present");

                // The secondary descending sort on Last Name must show on its icon alongside the
                // primary ascending sort on First Name.
                FrameworkUnitTestAssertion.Assert(adgDefaultSorting.AdvancedGridView.CheckSortingOrder("Last Name", 1, SortingOrder.Descending), "Fail : Default sorting as descending not working on 'Last Name' Column, expected sorting order is descending but it is not.");
                // Rows stay in First Name order, so Last Name is descending only inside a tie. The
                // two Adrian rows put Reed before Moore, while the other rows follow their first
                // names.
                string[] lastNameSorted = new string[] { "Moore", "Reed", "Moore", "Mason", "Keller" };
                adgDefaultSorting.AdvancedGridView.AssertColumnValues("Last Name", 1, lastNameSorted, "Fail : 'Last Name' column data values not matching with expected values where Default sub-sorting as Descending is present");
            
                // click on submit button to get to getsortingfromsilveradvanceddatagrid
                submitButton.Click();
                // The submit must finish before any component on the next form is looked up.
                runFlowPage.WaitForFormSubmit();

                // get sorting from AdvanceDataGrid tests 
                SilverButton showSortingInfoButton = runFlowPage.GetComponentByID<SilverButton>("3cf7d568-b460-4860-b178-65078e18b39c");

                // single select
                SilverAdvancedDataGrid adgShowSortingStatus = runFlowPage.GetComponentByID<SilverAdvancedDataGrid>("028375f7-dbf0-4ad0-b647-6d2ed650369a")
                                                        .SetDataGridMode(AdvancedDataGridMode.SingleSelect);

                adgShowSortingStatus.Culture = Culture;
                // As on the first form, the view must be loaded before its columns are inspected.
                FrameworkUnitTestAssertion.Assert(adgShowSortingStatus.AdvancedGridView.IsViewLoaded(), "Advanced Data Grid as Single Select with does not loaded with grid view");

                // Sort From Advanced DataGrid Component Tests
                FrameworkUnitTestAssertion.Assert(adgShowSortingStatus.AdvancedGridView.IsColumnSortable("Is Married", -1), "Fail : On single select grid 'Is Married' column does not show sorting icon, even when 'Can Sort' option for 'Is Married' column is set to true");

                // The negated check passes only when First Name shows no sort icon.
                FrameworkUnitTestAssertion.Assert(!adgShowSortingStatus.AdvancedGridView.IsColumnSortable("First Name", -1), "Fail : On single select grid 'First Name' column shows sorting icon, even when 'Can Sort' option for 'First Name' column is set to false");
            } , null, false);}
        }

        /// <summary>
        /// Checks that a sort on a second column only reorders rows the first sort leaves grouped,
        /// and that a sort set at design time combines with a sort clicked at run time.
        /// </summary>
        [Test]
        public void MultiLevelSortingTest() 
        {
            { WebTestRunner.RunTest(delegate(RemoteWebDriver driver)
            {
                // A different flow from BasicSortingTest, opened the same way and with the same
                // credentials.
                RunFlowPage runFlowPage = new RunFlowPage(driver, "4c85d301-bb0e-11e8-9c42-902b34b3f4ae", UserId, Password);
                runFlowPage.WaitForPortalSpinner();

                SilverButton submitButton = runFlowPage.GetComponentByID<SilverButton>("126198ba-1c05-46fb-b671-6f0ee9474a5d");

                // OutputAll - sorting and sub-sorting done at run time
                SilverAdvancedDataGrid adgCheckSortingDirection = runFlowPage.GetComponentByID<SilverAdvancedDataGrid>("5ea98682-99e8-41b1-963f-6d9dc5d85ab6")
                                                        .SetDataGridMode(AdvancedDataGridMode.OutputAll);

                // Allow sorting test
                SilverAdvancedDataGrid adgAllowSortingTest = runFlowPage.GetComponentByID<SilverAdvancedDataGrid>("7efc87e9-7b52-4a95-ab57-925802fdf375")
                                                        .SetDataGridMode(AdvancedDataGridMode.SingleSelect);

                // Both grids get the test Culture before their views are checked.
                adgCheckSortingDirection.Culture = Culture;
                adgAllowSortingTest.Culture = Culture;

                // loading tests at run time
                FrameworkUnitTestAssertion.Assert(adgAllowSortingTest.AdvancedGridView.IsViewLoaded(), "Advanced Data Grid as Single Select with does not loaded with grid view");
                // The view for each grid must load before any sort is clicked.
                FrameworkUnitTestAssertion.Assert(adgCheckSortingDirection.AdvancedGridView.IsViewLoaded(), "Advanced Data Grid as OutputAll with does not loaded with grid view");

                // do sorting on different datagrids and check each time if sorting is working or not
                adgCheckSortingDirection.AdvancedGridView.DoSortingByColumn("Age", SortingOrder.Ascending);
                // First Name is asserted instead of Age, so the check covers whole rows moving
                // together with the sorted column.
                FrameworkUnitTestAssertion.Assert(adgCheckSortingDirection.AdvancedGridView.CheckSortingOrder("Age", 2, SortingOrder.Ascending), "Fail - OutputAll Grid: Sorting order expected to be ascending on 'Age' column after click on sorting icon, but it is not.");
                adgCheckSortingDirection.AdvancedGridView.AssertColumnValues("First Name", 0, new string[] { "Simon", "Maria", "Adrian", "Adrian", "Aaron" }, "Fail : 'First Name' column data values not matched with expected values after doing sorting as Ascending on Age column");

                // Sorting a second column here does not replace the Age sort: the next check
                // expects Date Of Birth ascending as a sub-sort.
                adgCheckSortingDirection.AdvancedGridView.DoSortingByColumn("Date of Birth", SortingOrder.Ascending);
                FrameworkUnitTestAssertion.Assert(adgCheckSortingDirection.AdvancedGridView.CheckSortingOrder("Date Of Birth", 3, SortingOrder.Ascending), "Fail - OutputAll Grid: Sub-sorting order expected to be ascending on 'Date Of Birth' column after click on sorting icon, but it is not.");
                // Compared with the Age-only order, only the last two names swap, so Date Of Birth
                // decides order only inside the group that Age leaves together.
                adgCheckSortingDirection.AdvancedGridView.AssertColumnValues("First Name", 0, new string[] { "Simon", "Maria", "Adrian", "Aaron", "Adrian" }, "Fail : 'First Name' column data values not matched with expected values after doing sub-sorting as Ascending on Date Of Birth column");

                // Flipping the sub-sort to descending reverses only that last pair.
                adgCheckSortingDirection.AdvancedGridView.DoSortingByColumn("Date of Birth", SortingOrder.Descending, true);
                FrameworkUnitTestAssertion.Assert(adgCheckSortingDirection.AdvancedGridView.CheckSortingOrder("Date Of Birth", 3, SortingOrder.Descending), "Fail - OutputAll Grid: Sub-sorting order expected to be descending on 'Date Of Birth' column after click on sorting icon where ascending sorting was already done, but it is not.");
                // The expected order is again the same as after the Age-only sort, so this check
                // cannot tell the descending sub-sort from no sub-sort on this data.
                adgCheckSortingDirection.AdvancedGridView.AssertColumnValues("First Name", 0, new string[] { "Simon", "Maria", "Adrian", "Adrian", "Aaron" }, "Fail : 'First Name' column data values not matched with expected values after doing sub-sorting as Descending on Date Of Birth column");

                // default sorting
                FrameworkUnitTestAssertion.Assert(adgAllowSortingTest.AdvancedGridView.CheckSortingOrder("Is Married", 3, SortingOrder.Ascending), "Fail : Default sorting as ascending not working on 'Is Married' Column, expected sorting order is ascending but it is not.");
                // The expected order splits into two Is Married groups: Maria, Simon and Adrian
                // first, then Adrian and Aaron.
                adgAllowSortingTest.AdvancedGridView.AssertColumnValues("First Name", 0, new string[] { "Maria", "Simon", "Adrian", "Adrian", "Aaron" }, "Fail : 'First Name' column data values not matched with expected values when default sorting as Ascending is present on Is Married column");

                // Clicking Last Name adds it as a sub-sort under the design-time Is Married sort
                // instead of replacing it.
                adgAllowSortingTest.AdvancedGridView.DoSortingByColumn("Last Name", SortingOrder.Ascending);
                FrameworkUnitTestAssertion.Assert(adgAllowSortingTest.AdvancedGridView.CheckSortingOrder("Last Name", 1, SortingOrder.Ascending), "Fail - SingleSelect Grid: Sub-sorting order expected to be ascending on 'Last Name' column after click on sorting icon, but it is not.");
                // Each Is Married group keeps its rows but reorders them by Last Name: Simon,
                // Maria, Adrian, then Aaron, Adrian.
                adgAllowSortingTest.AdvancedGridView.AssertColumnValues("First Name", 0, new string[] { "Simon", "Maria", "Adrian", "Aaron", "Adrian" }, "Fail : 'First Name' column data values not matched with expected values after doing sub-sorting as Ascending on Date Of Birth column");

                // The repeat click flips the design-time Is Married sort while the Last Name
                // sub-sort stays in place.
                adgAllowSortingTest.AdvancedGridView.DoSortingByColumn("Is Married", SortingOrder.Descending, true);
                FrameworkUnitTestAssertion.Assert(adgAllowSortingTest.AdvancedGridView.CheckSortingOrder("Is Married", 3, SortingOrder.Descending), "Fail - SingleSelect Grid: Sub-sorting order expected to be descending on 'Is Married' column after click on sorting icon where ascending sorting was already done at design time, but it is not.");
                // The two groups from the previous order change places, with the last two names
                // moving to the front, while the order inside each group is kept. This shows the
                // Last Name sub-sort survives the primary sort changing direction.
                adgAllowSortingTest.AdvancedGridView.AssertColumnValues("First Name", 0, new string[] { "Aaron", "Adrian", "Simon", "Maria", "Adrian" }, "Fail : 'First Name' column data values not matched with expected values after doing sorting as Descending on deafult sorted 'Is Married' column");
            } , null, false);}
        }
    }
}
