/*
 * Three NUnit browser tests drive a run-flow form whose dynamic data grids run in different modes,
 * edit or select rows, submit, and then check the values that reach the grids on the following
 * form. Each test gets a driver from WebTestRunner.RunTest, opens the flow through RunFlowPage,
 * and finds grids and buttons by component ID. Each grid gets its mode set on lookup and the
 * test's Culture assigned before any edit, count or value check. On each test's button click, the
 * submit is awaited before the next form's grids are looked up, since those lookups reuse or
 * follow the first form's IDs. The third test only opens its flow, waits for the spinner and hands
 * the page and driver to InlineEditModeDataFlow.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using TorveNor.Utilities.Data;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using NUnit.Framework;
using OpenQA.Selenium.Remote;
using JaltaTec.UnitTests.Web.PageModels.Action;
using TorveNor.Utilities.FrameworkUnitTests;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Form_Controls.List_Controls
{
    public partial class SilverDynamicDataGridTest : BaseUnitTest
    {
        /// <summary>
        /// Five source grids in multi-select, inline-edit, property-grid, output-all and
        /// single-select mode feed one submit, and the test checks what the next form's output-all
        /// grids receive from each of them.
        /// </summary>
        [Test]
        //TestCaseId 91823
        public void MapValuesFromAllModesToOutputAllMode()
        {
            // RunTest supplies the browser driver, and all page actions inside the lambda run
            // against that one session.
            WebTestRunner.RunTest(driver =>
            {
                // Opens the flow by its ID with the test account, so every component lookup below
                // resolves against this form until the submit.
                RunFlowPage page = new RunFlowPage(driver, "cd3f162f-ad9c-11e7-9c20-902b34b3b5cb", UserId, Password);
                // Used only to fill the failure messages below.
                string dataGridMode = "output all";
                // SetDataGridMode returns the grid, so lookup and mode are set in one chain. The
                // mode tells the page model how to treat the grid, so it must match what the form
                // shows.
                SilverDynamicDataGrid dataGrid_Multiselect = page.GetComponentByID<SilverDynamicDataGrid>("ff1d360b-49c1-47fe-b0a5-598dcad792ef").SetDataGridMode(DataGridMode.MultipleSelect);
                SilverDynamicDataGrid dataGrid_InlineEdit = page.GetComponentByID<SilverDynamicDataGrid>("6e609e75-ffdc-4ec3-ba56-084d7878f1d4").SetDataGridMode(DataGridMode.InlineEdit);
                SilverDynamicDataGrid dataGrid_PropertyGrid = page.GetComponentByID<SilverDynamicDataGrid>("800582fc-2092-45b8-b2ea-915b60c064db").SetDataGridMode(DataGridMode.PropertyGridEdit);
                SilverDynamicDataGrid dataGrid_OutputAll = page.GetComponentByID<SilverDynamicDataGrid>("3cf9e237-ae5e-47b5-b4f4-884212b004bd").SetDataGridMode(DataGridMode.OutputAll);
                SilverDynamicDataGrid dataGrid_SingleSelect = page.GetComponentByID<SilverDynamicDataGrid>("649e502d-c412-4dd7-abd7-a0ebc6de7c28").SetDataGridMode(DataGridMode.SingleSelect);

                SilverButton button = page.GetComponentByID<SilverButton>("21245d66-9ff4-44dc-bf29-0b35bfbd1bff");

                // Each grid gets the test's Culture before any edit or check, so culture-dependent
                // cell text is handled the same way in every grid.
                dataGrid_Multiselect.Culture = Culture;
                dataGrid_InlineEdit.Culture = Culture;
                dataGrid_PropertyGrid.Culture = Culture;
                dataGrid_OutputAll.Culture = Culture;
                dataGrid_SingleSelect.Culture = Culture;

                FrameworkUnitTestAssertion.Assert(dataGrid_Multiselect.IsLoaded, "Fail: Data grid as multiSelectMode is not loaded on form load");
                FrameworkUnitTestAssertion.Assert(dataGrid_InlineEdit.IsLoaded, "Fail: Data grid as inlineEditMode is not loaded on form load");
                FrameworkUnitTestAssertion.Assert(dataGrid_PropertyGrid.IsLoaded, "Fail: Data grid as propertyGridMode is not loaded on form load");
                FrameworkUnitTestAssertion.Assert(dataGrid_OutputAll.IsLoaded, "Fail: Data grid as outputAllMode is not loaded on form load");
                FrameworkUnitTestAssertion.Assert(dataGrid_SingleSelect.IsLoaded, "Fail: Data grid as outputAllMode is not loaded on form load");

                // Clearing the DOB of row 2 here is why the inline-edit grid's mapped DOB for row
                // 2 is expected as DateTime.MinValue further down.
                dataGrid_InlineEdit.EditCellAndClearValue(2, "DOB", typeof(DateTime));

                // Selecting rows 1 and 3 means only those two rows should map, so the mapped
                // multi-select grid expects exactly two Address values.
                dataGrid_Multiselect.SelectRow(1);
                dataGrid_Multiselect.SelectRow(3);

                // Only row 2 is selected here, yet the mapped property grid is still expected to
                // carry all three Address values.
                dataGrid_PropertyGrid.SelectRow(2);
                // Selecting row 3 alone leads to the single Address value expected from the
                // single-select mapping.
                dataGrid_SingleSelect.SelectRow(3);

                // All selections and edits must be done before this click, because the submit
                // sends the current grid state to the next form.
                button.Click();
                // Waiting for the submit keeps the following lookups from finding components of
                // the form being left.
                page.WaitForFormSubmit();
                SilverLabel label = page.GetComponentByID<SilverLabel>("a79cb4c5-e842-472a-8b3b-fbc25dbc84db");

                // Same component ID as the multi-select source grid, but on the next form it is
                // read in output-all mode. The other four mapped grids have IDs of their own.
                SilverDynamicDataGrid dataGrid_mappedFromMultiSelect = page.GetComponentByID<SilverDynamicDataGrid>("ff1d360b-49c1-47fe-b0a5-598dcad792ef").SetDataGridMode(DataGridMode.OutputAll);
                SilverDynamicDataGrid dataGrid_mappedFromInlineEdit = page.GetComponentByID<SilverDynamicDataGrid>("cdfe2aae-3284-48a6-bd35-e6501d2ccd1a").SetDataGridMode(DataGridMode.OutputAll);
                SilverDynamicDataGrid dataGrid_mappedFromPropertyGrid = page.GetComponentByID<SilverDynamicDataGrid>("f8ce784d-eac2-4f8d-b704-8ad59b37d651").SetDataGridMode(DataGridMode.OutputAll);
                SilverDynamicDataGrid dataGrid_mappedFromOutputAll = page.GetComponentByID<SilverDynamicDataGrid>("5b52b8e1-1e5f-4a7f-85c0-7b77aa52f930").SetDataGridMode(DataGridMode.OutputAll);
                SilverDynamicDataGrid dataGrid_mappedFromSingleSelect = page.GetComponentByID<SilverDynamicDataGrid>("a635f0cb-da20-49fe-8d83-b7b6556f8081").SetDataGridMode(DataGridMode.OutputAll);

                // Culture is set again because these are new page-model instances for the next
                // form's grids.
                dataGrid_mappedFromMultiSelect.Culture = Culture;
                dataGrid_mappedFromInlineEdit.Culture = Culture;
                dataGrid_mappedFromPropertyGrid.Culture = Culture;
                dataGrid_mappedFromOutputAll.Culture = Culture;
                dataGrid_mappedFromSingleSelect.Culture = Culture;

                FrameworkUnitTestAssertion.Assert(dataGrid_mappedFromMultiSelect.IsLoaded, "Fail: Data grid as is not loaded on form load");
                FrameworkUnitTestAssertion.Assert(dataGrid_mappedFromInlineEdit.IsLoaded, "Fail: Data grid as is not loaded on form load");
                FrameworkUnitTestAssertion.Assert(dataGrid_mappedFromPropertyGrid.IsLoaded, "Fail: Data grid as is not loaded on form load");
                FrameworkUnitTestAssertion.Assert(dataGrid_mappedFromOutputAll.IsLoaded, "Fail: Data grid as is not loaded on form load");
                FrameworkUnitTestAssertion.Assert(dataGrid_mappedFromSingleSelect.IsLoaded, "Fail: Data grid as is not loaded on form load");

                // Order matters in the expected arrays: rows 1 and 3 of the source give two
                // values, while output-all passes on all three rows unchanged.
                FrameworkUnitTestAssertion.Assert(dataGrid_mappedFromMultiSelect.HasCellsValueMatchedByColumnNameWithWait("Address", new String[] { "Washington", "Chennai" }, 10), $"Data Grid: Unable to mapped values from multi select mode to {dataGridMode} mode");
                FrameworkUnitTestAssertion.Assert(dataGrid_mappedFromOutputAll.HasCellsValueMatchedByColumnNameWithWait("Address", new String[] { "Washington", "Mumbai", "Chennai" }, 10), $"Data Grid: Unable to mapped values from output all mode to {dataGridMode} mode");
                FrameworkUnitTestAssertion.Assert(dataGrid_mappedFromInlineEdit.HasCellsValueMatchedByColumnNameWithWait("Address", new String[] { "Washington", "Mumbai", "Chennai" }, 10), $"Data Grid: Unable to mapped values from inline edit mode to {dataGridMode} mode");

                // The expected DOB texts use the "g" pattern, a short date with a short time, in
                // cultureInfo, so they only match if the grid shows DOBs in that same pattern.
                string Dob_1 = WebTestsHelper.ConvertDateTimeToDifferentFormat(new DateTime(1970, 10, 9, 15, 38, 00), "g", cultureInfo);
                // The cleared cell from the first edit is expected to come through as
                // DateTime.MinValue rather than an empty cell.
                string Dob_2 = WebTestsHelper.ConvertDateTimeToDifferentFormat(DateTime.MinValue, "g", cultureInfo);
                string Dob_3 = WebTestsHelper.ConvertDateTimeToDifferentFormat(new DateTime(1989, 12, 15, 15, 50, 00), "g", cultureInfo);

                // The three DOB strings are expected in row order, with the cleared row 2 in the
                // middle.
                FrameworkUnitTestAssertion.Assert(dataGrid_mappedFromInlineEdit.HasCellsValueMatchedByColumnNameWithWait("DOB", new String[] { Dob_1, Dob_2, Dob_3 }, 10), $"Data Grid: Unable to mapped date time values from inline edit mode to {dataGridMode} mode");
                FrameworkUnitTestAssertion.Assert(dataGrid_mappedFromPropertyGrid.HasCellsValueMatchedByColumnNameWithWait("Address", new String[] { "Washington", "Mumbai", "Chennai" }, 10), $"Data Grid: Unable to mapped values from property grid mode to {dataGridMode} mode");
                // Only the one row selected in the single-select grid is expected.
                FrameworkUnitTestAssertion.Assert(dataGrid_mappedFromSingleSelect.HasCellsValueMatchedByColumnNameWithWait("Address", new String[] { "Chennai" }, 10), $"Data Grid: Unable to mapped values from single select mode to {dataGridMode} mode");

            });
        
        }

        /// <summary>
        /// One form runs inline-edit grids with a defined data structure, an account type, a
        /// user-defined entity and non-sortable columns. The test deletes, edits, sorts and
        /// submits, then checks the same data on the next form.
        /// </summary>
        [Test]
        //TestCaseId 92800
        public void InlineEditModeDataConsumeAndDataProduceTest()
        {

            WebTestRunner.RunTest(driver =>
            {
                // Opens the flow whose first form holds all the inline-edit grids used below.
                RunFlowPage page = new RunFlowPage(driver, "d8578829-ad8e-11e7-9c20-902b34b3b5cb", UserId, Password);

                SilverDynamicDataGrid dataGrid_mapValuesWithDefinedDataStructure = page.GetComponentByID<SilverDynamicDataGrid>("649e502d-c412-4dd7-abd7-a0ebc6de7c28").SetDataGridMode(DataGridMode.InlineEdit);
                dataGrid_mapValuesWithDefinedDataStructure.Culture = Culture;
                FrameworkUnitTestAssertion.Assert(dataGrid_mapValuesWithDefinedDataStructure.IsLoaded, "Fail: Data grid is not loaded on form load");
                // The starting count of 3 is the baseline for the delete check below, where the
                // count must drop to 2.
                int definedDataStructureRowCount = dataGrid_mapValuesWithDefinedDataStructure.TotalRowCount();
                FrameworkUnitTestAssertion.Assert(definedDataStructureRowCount == 3, $"Inline Edit: Not working with defined data structure, expected row count is '3' and getting {definedDataStructureRowCount}");

                SilverDynamicDataGrid dataGrid_mapValuesWithAccountType = page.GetComponentByID<SilverDynamicDataGrid>("71ad354b-0253-4237-a7fa-d1d8ec27154a").SetDataGridMode(DataGridMode.InlineEdit);
                dataGrid_mapValuesWithAccountType.Culture = Culture;
                FrameworkUnitTestAssertion.Assert(dataGrid_mapValuesWithAccountType.IsLoaded, "Fail: Data grid is not loaded on form load");
                int accountTypeRowCount = dataGrid_mapValuesWithAccountType.TotalRowCount();
                FrameworkUnitTestAssertion.Assert(accountTypeRowCount == 3, $"Inline Edit: Not working with account type, expected row count is '3' and getting {accountTypeRowCount}");

                // Selecting row 1 is what brings up the context menu, so the menu is created and
                // checked only after this call.
                dataGrid_mapValuesWithDefinedDataStructure.SelectRow(1);
                ContextMenu contextMenu = new ContextMenu(driver);
                // The menu must be visible before HasActionPresent and ClickOnAction can act on
                // it.
                FrameworkUnitTestAssertion.Assert(contextMenu.IsVisibleWithWait(5), "Show Delete Action property is not working. Data grid with defined data structure is expected to show Delete action on form load but Delete action is not visible");
                FrameworkUnitTestAssertion.Assert(contextMenu.HasActionPresent("Delete", 5), "Action menu displayed on Inline Edit grid on form load does not contain Delete action when 'Show Delete Action' property is set to true");
                contextMenu.ClickOnAction("Delete");
                // After deleting row 1, the count is polled for up to two seconds until it reaches
                // 2. The message reads TotalRowCount again, so it shows the count at the time of
                // failure.
                FrameworkUnitTestAssertion.Assert(dataGrid_mapValuesWithDefinedDataStructure.TotalRowCountWithWait(2, TimeSpan.FromSeconds(2)), $"Delete action is not working when clicked on it, expected row count is '2' and getting {dataGrid_mapValuesWithDefinedDataStructure.TotalRowCount()}");

                // A date-time value is typed into row 1's DOB. The next check expects the tab-out
                // from that field to leave the Experience cell in edit.
                dataGrid_mapValuesWithDefinedDataStructure.EditCellAndSetValueOnInlineEditGridMode(1, "DOB", typeof(DateTime), new DateTime(2017, 9, 27, 10, 5, 00));
                FrameworkUnitTestAssertion.Assert(dataGrid_mapValuesWithDefinedDataStructure.IsCellEditable(1, "Experience"), "Fail: Cell of Experience column of inlineEditMode is not editable , when tabbing out from date time field");

                // Kept as a DateTime so the same value can be compared after the submit, once it
                // is parsed back from the next form's grid.
                DateTime shortDateValue = new DateTime(2016, 11, 15);
                CultureInfo culture = new CultureInfo(Culture);
                // Formats the date with the culture's own short-date pattern, so the typed text
                // follows Culture, not the machine's settings.
                string shortDateCellValue = shortDateValue.ToString(culture.DateTimeFormat.ShortDatePattern, culture);

                string dateSeparator = culture.DateTimeFormat.DateSeparator;

                // The date separators are stripped before typing. For a pattern with "/"
                // separators, text like "a/b/c" is typed as "abc", and the grid must still read it
                // as shortDateValue, since that value is expected after the submit.
                dataGrid_mapValuesWithDefinedDataStructure.EditCellAndSetValueOnInlineEditGridMode(2, "DOB", typeof(string), shortDateCellValue.Replace(dateSeparator, ""));


                // The expected text is built from cultureInfo with the short date pattern "d",
                // which carries no time part.
                var expectedShortDate = WebTestsHelper.ConvertDateTimeToDifferentFormat(new DateTime(1991, 01, 31), "d", cultureInfo);
                // The extra trailing argument 1 is passed the same way to AssertCellValue,
                // EditCellOnInlineEditDataGrid and IsCellEditable for this one cell.
                dataGrid_mapValuesWithDefinedDataStructure.AssertCellValue(expectedShortDate, 1, "DOB", 1);
                // Edit, check editable, tab out, check not editable, then read the value again:
                // the cell must leave edit mode on tab-out and keep the same short-date text.
                dataGrid_mapValuesWithDefinedDataStructure.EditCellOnInlineEditDataGrid(1, "DOB", 1);
                FrameworkUnitTestAssertion.Assert(dataGrid_mapValuesWithDefinedDataStructure.IsCellEditable(1, "DOB", 1), "Fail: Short Date cell did not become editable");
                page.Tabout();
                FrameworkUnitTestAssertion.Assert(!dataGrid_mapValuesWithDefinedDataStructure.IsCellEditable(1, "DOB", 1), "Fail: Short Date cell is editable after tabbing out");
                dataGrid_mapValuesWithDefinedDataStructure.AssertCellValue(expectedShortDate, 1, "DOB", 1);

                // The user-defined entity grid takes number edits, bad input and a sort. Its
                // BikePrice values are later expected, in row order, on the next form.
                SilverDynamicDataGrid dataGrid_dataConsumedbyDataGridFromUserDefinedEntity = page.GetComponentByID<SilverDynamicDataGrid>("856fd613-d19c-4173-b5ef-8cf6c9db3cee").SetDataGridMode(DataGridMode.InlineEdit);
                dataGrid_dataConsumedbyDataGridFromUserDefinedEntity.Culture = Culture;

                // Despite the variable name, this is the general (integer) text of 200, matching
                // the value typed into row 1 below.
                string formattedNumberFivehundred = dataGrid_dataConsumedbyDataGridFromUserDefinedEntity.GetFormattedNumber(NumberFormat.General, 200.0);
                // Expected number texts come from the grid's own GetFormattedNumber with the
                // general format, so they follow the grid's culture and not a hard-coded string.
                string formattedNumberOne = dataGrid_dataConsumedbyDataGridFromUserDefinedEntity.GetFormattedNumber(NumberFormat.General, 1.0);
                string formattedNumberzero = dataGrid_dataConsumedbyDataGridFromUserDefinedEntity.GetFormattedNumber(NumberFormat.General, 0.0);

                // The value is passed as the string "200" with typeof(Int32), and the check
                // expects the general-format text of 200.0.
                dataGrid_dataConsumedbyDataGridFromUserDefinedEntity.EditCellAndSetValueOnInlineEditGridMode(1, "BikePrice", typeof(Int32), "200");
                FrameworkUnitTestAssertion.Assert(dataGrid_dataConsumedbyDataGridFromUserDefinedEntity.IsCellValueMatched(1, "BikePrice", new String[] { $"{formattedNumberFivehundred}" }), " Fail: data grid cell value of BikePrice column of 1st row of userDefinedEntity does not matched after changing its value. ");

                dataGrid_dataConsumedbyDataGridFromUserDefinedEntity.EditCellAndSetValueOnInlineEditGridMode(2, "BikePrice", typeof(Int32), "1");
                FrameworkUnitTestAssertion.Assert(dataGrid_dataConsumedbyDataGridFromUserDefinedEntity.IsCellValueMatched(2, "BikePrice", new String[] { $"{formattedNumberOne}" }), " Fail: data grid cell value of BikePrice column of 2nd row of userDefinedEntity does not matched after changing its value. ");

                // Typing text into the number column and then clearing it leads to the zero
                // expected for row 3 in bikeList and again on the next form.
                dataGrid_dataConsumedbyDataGridFromUserDefinedEntity.EditCellAndSetValueOnInlineEditGridMode(3, "BikePrice", typeof(string), "Bad Data");
                dataGrid_dataConsumedbyDataGridFromUserDefinedEntity.EditCellAndClearValue(3, "BikePrice", typeof(string));

                // Row order before any sort: row 1, row 2, row 3, that is 200, 1 and 0 in general
                // format.
                String[] bikeList = new String[] { formattedNumberFivehundred, formattedNumberOne, formattedNumberzero };
                // The negated check expects IsSortingEnable to report false for BikePrice before
                // AddSortingOnColumn is called.
                FrameworkUnitTestAssertion.Assert(!dataGrid_dataConsumedbyDataGridFromUserDefinedEntity.IsSortingEnable("BikePrice"), " Fail: Sorting icon is not present on BikePrice column of userDefinedEntity, even after making its can sort property as true.");
                FrameworkUnitTestAssertion.Assert(dataGrid_dataConsumedbyDataGridFromUserDefinedEntity.HasCellsValueMatchedByColumnNameWithWait("BikePrice", bikeList, 10), " Fail: data grid cell value of BikePrice column of userDefinedEntity does not matched when no sorting is applied. ");

                // Sorting must be added before the sort icon check, and the icon is polled for up
                // to five seconds.
                dataGrid_dataConsumedbyDataGridFromUserDefinedEntity.AddSortingOnColumn("BikePrice");
                FrameworkUnitTestAssertion.Assert(dataGrid_dataConsumedbyDataGridFromUserDefinedEntity.IsSortingIconGetVisibleWithWait("BikePrice", TimeSpan.FromSeconds(5)), "Sorting icon does not get highlited after added sorting on BikePrice column of userDefinedEntity.");

                // OrderBy sorts the formatted strings as text and returns a new array, so bikeList
                // keeps its row order for the next-form check. If the texts are "200", "1" and
                // "0", the expected sorted order is "0", "1", "200".
                FrameworkUnitTestAssertion.Assert(dataGrid_dataConsumedbyDataGridFromUserDefinedEntity.HasCellsValueMatchedByColumnNameWithWait("BikePrice", bikeList.OrderBy(s => s).ToArray(), 10), " Fail: data grid cell value of BikePrice column of userDefinedEntity does not matched when sorting is applied. ");

                //SilverDynamicDataGrid should not make sort-able non sort-able columns data source
                SilverDynamicDataGrid nonSortableColumnDataGrid = page.GetComponentByID<SilverDynamicDataGrid>("9df30f44-4ccd-478a-8f88-198c1dc61c5b").SetDataGridMode(DataGridMode.InlineEdit);

                // Culture is set before the row count and the value reads on this grid.
                nonSortableColumnDataGrid.Culture = Culture;
                int nonSortableDataConsume = nonSortableColumnDataGrid.TotalRowCount();
                FrameworkUnitTestAssertion.Assert(nonSortableDataConsume == 3, $"Inline Edit: Not working when 'Edit Cell on single select' property set as true, expected row count is '3' and getting {nonSortableDataConsume}");
                // Starting Address values in row order. The array is reassigned after the edit and
                // reused on the next form.
                String[] actualAddressList_before = new String[] { "Thane", "Australia", "England" };

                FrameworkUnitTestAssertion.Assert(nonSortableColumnDataGrid.HasCellsValueMatchedByColumnNameWithWait("Address", actualAddressList_before, 10), $"Fail: Address column value does not match, Expected: {string.Join(",", actualAddressList_before)} and Actual: {string.Join(",", nonSortableColumnDataGrid.GetCellValuesFromAllrowsByColumnName("Address"))} ");

                //Clicking on Cell shoudl make whole cell editable for inline edit grid when "EditCellOnSingleClick" property is set for.
                //Click on address column
                nonSortableColumnDataGrid.EditCellOnSingleClickOnInlineEditDataGrid(1, "Address");
                // Each single click is followed at once by an editable check on that same cell,
                // one per column in turn.
                FrameworkUnitTestAssertion.Assert(nonSortableColumnDataGrid.IsCellEditable(1, "Address"), "Fail: Cell of Address column of inlineEditMode is not editable , after click on it");

                //Click on DOB 
                nonSortableColumnDataGrid.EditCellOnSingleClickOnInlineEditDataGrid(1, "DOB");
                FrameworkUnitTestAssertion.Assert(nonSortableColumnDataGrid.IsCellEditable(1, "DOB"), "Fail: Cell of DOB column of inlineEditMode is not editable , after click on it");

                //Click on Experience
                nonSortableColumnDataGrid.EditCellOnSingleClickOnInlineEditDataGrid(1, "Experience");
                FrameworkUnitTestAssertion.Assert(nonSortableColumnDataGrid.IsCellEditable(1, "Experience"), "Fail: Cell of Experience column of inlineEditMode is not editable , after click on it");

                //Click on FullName
                nonSortableColumnDataGrid.EditCellOnSingleClickOnInlineEditDataGrid(1, "FullName");
                FrameworkUnitTestAssertion.Assert(nonSortableColumnDataGrid.IsCellEditable(1, "FullName"), "Fail: Cell of FullName column of inlineEditMode is not editable , after click on it");

                //Click on IsPermenant
                nonSortableColumnDataGrid.EditCellOnSingleClickOnInlineEditDataGrid(1, "IsPermanant");
                FrameworkUnitTestAssertion.Assert(nonSortableColumnDataGrid.IsCellEditable(1, "IsPermanant"), "Fail: Cell of IsPermanant column of inlineEditMode is not editable , after click on it");

                // Only row 1 is edited, so rows 2 and 3 keep their values in each expected array
                // below.
                nonSortableColumnDataGrid.EditCellAndSetValueOnInlineEditGridMode(1, "Address", typeof(string), "Mumbai");

                // Reassigned, not copied, so the next-form check further down compares against the
                // edited values.
                actualAddressList_before = new String[] { "Mumbai", "Australia", "England" };
                FrameworkUnitTestAssertion.Assert(nonSortableColumnDataGrid.HasCellsValueMatchedByColumnNameWithWait("Address", actualAddressList_before, 10), $"Fail: Address column value does not match after edit cell and set new value, Expected: {string.Join(",", actualAddressList_before)} and Actual: {string.Join(",", nonSortableColumnDataGrid.GetCellValuesFromAllrowsByColumnName("Address"))} ");

                // The int 24 is expected back as the text "24" in row 1.
                nonSortableColumnDataGrid.EditCellAndSetValueOnInlineEditGridMode(1, "Experience", typeof(int), 24);

                String[] expectedExperienceList_before = new String[] { "24", "3", "6" };
                FrameworkUnitTestAssertion.Assert(nonSortableColumnDataGrid.HasCellsValueMatchedByColumnNameWithWait("Experience", expectedExperienceList_before, 10), $"Fail: Experience column value does not match after edit cell and set new value, Expected: {string.Join(",", expectedExperienceList_before)} and Actual: {string.Join(",", nonSortableColumnDataGrid.GetCellValuesFromAllrowsByColumnName("Experience"))} ");

                // A nullable bool false is expected to show as the lowercase text "false".
                nonSortableColumnDataGrid.EditCellAndSetValueOnInlineEditGridMode(1, "IsPermanant", typeof(Nullable<bool>), false);
                String[] expectedIsPermanantList_before = new String[] { "false", "true", "false" };
                FrameworkUnitTestAssertion.Assert(nonSortableColumnDataGrid.HasCellsValueMatchedByColumnNameWithWait("IsPermanant", expectedIsPermanantList_before, 10), $"Fail: IsPermanant column value does not match after edit cell and set new value, Expected: {string.Join(",", expectedIsPermanantList_before)} and Actual: {string.Join(",", nonSortableColumnDataGrid.GetCellValuesFromAllrowsByColumnName("IsPermanant"))} ");

                // This submit sends the deletions, edits and sort from all grids on the first form
                // to the next one.
                SilverButton button = page.GetComponentByID<SilverButton>("0fd214dd-4eb9-4905-a17b-71f6ebefd194");
                button.Click();
                // The next form's grids must not be looked up until the submit has finished.
                page.WaitForFormSubmit();
                SilverLabel label = page.GetComponentByID<SilverLabel>("2808eb43-994e-4bb0-b3be-8ccfc3c656eb");

                // The same ID as the first form's defined-structure grid is looked up again for
                // the next form.
                SilverDynamicDataGrid dataGrid_mapValuesWithDefinedDataStructure_nextform = page.GetComponentByID<SilverDynamicDataGrid>("649e502d-c412-4dd7-abd7-a0ebc6de7c28").SetDataGridMode(DataGridMode.InlineEdit);
                dataGrid_mapValuesWithDefinedDataStructure_nextform.Culture = Culture;
                FrameworkUnitTestAssertion.Assert(dataGrid_mapValuesWithDefinedDataStructure_nextform.IsLoaded, "Fail: Data grid is not loaded on form load");
                int definedDataStructureRowCount_nextform = dataGrid_mapValuesWithDefinedDataStructure_nextform.TotalRowCount();
                // A count of 2 shows that the row removed with the Delete action stayed removed
                // after the submit.
                FrameworkUnitTestAssertion.Assert(definedDataStructureRowCount_nextform == 2, $"Unable to map values on data grid with inline edit mode for 'Defined Data Structure' after deleting row via delete action. Expected row count is '2' and getting '{definedDataStructureRowCount_nextform}'");

                // The expected DOBs are listed in row order: the date-time set on row 1, then the
                // separator-less short date typed into row 2.
                List<DateTime> actualDOBsAfterPostBack = new List<DateTime>();
                actualDOBsAfterPostBack.Add(new DateTime(2017, 9, 27, 10, 05, 00));
                actualDOBsAfterPostBack.Add(shortDateValue);

                String[] dobs = dataGrid_mapValuesWithDefinedDataStructure_nextform.GetCellValuesFromAllrowsByColumnName("DOB");
                DateTime DOBAsTime;
                List<DateTime> convertedDOBsAfterPostBack = new List<DateTime>();
                // Each DOB text is parsed with Culture. When TryParse fails it leaves DOBAsTime as
                // DateTime.MinValue and that value is still added, so any unreadable cell makes
                // the comparison fail.
                foreach (string dob in dobs)
                {
                    DateTime.TryParse(dob, new CultureInfo(Culture), DateTimeStyles.None, out DOBAsTime);
                    convertedDOBsAfterPostBack.Add(DOBAsTime);
                }
                // SequenceEqual needs both the same count and the same order, so exactly two DOBs
                // must come back in row order.
                FrameworkUnitTestAssertion.Assert(actualDOBsAfterPostBack.SequenceEqual(convertedDOBsAfterPostBack), "Fail: DOB value does not mapped correctly.");

                SilverDynamicDataGrid dataGrid_mapValuesWithAccountType_nextform = page.GetComponentByID<SilverDynamicDataGrid>("71ad354b-0253-4237-a7fa-d1d8ec27154a").SetDataGridMode(DataGridMode.InlineEdit);
                dataGrid_mapValuesWithAccountType_nextform.Culture = Culture;
                FrameworkUnitTestAssertion.Assert(dataGrid_mapValuesWithAccountType_nextform.IsLoaded, "Fail: Data grid is not loaded on form load");
                int accountTypeRowCountRowCount_nextform = dataGrid_mapValuesWithAccountType_nextform.TotalRowCount();
                // The account type grid had no deletion, so its count stays at 3 after the submit.
                FrameworkUnitTestAssertion.Assert(accountTypeRowCountRowCount_nextform == 3, $"Unable to map values on data grid with inline edit mode for 'Account type' expected row count is '3' and getting '{accountTypeRowCountRowCount_nextform}'");

                SilverDynamicDataGrid dataGrid_mapValuesWithUserDefined_nextform = page.GetComponentByID<SilverDynamicDataGrid>("e207f1d2-c1e2-4d00-8776-510e8e2683bd").SetDataGridMode(DataGridMode.InlineEdit);
                dataGrid_mapValuesWithUserDefined_nextform.Culture = Culture;

                // Compares against the unsorted bikeList, so the test expects the next form to get
                // the rows in their original order, not in the sorted display order.
                FrameworkUnitTestAssertion.Assert(dataGrid_mapValuesWithUserDefined_nextform.HasCellsValueMatchedByColumnNameWithWait("BikePrice", bikeList, 10), " Fail: data grid cell value of BikePrice column of mapValuesWithUserDefined does not matched when Data Mapping is done from first form. ");
                // Row 3 is expected as the zero text after the text input and the clear on the
                // first form.
                FrameworkUnitTestAssertion.Assert(dataGrid_mapValuesWithUserDefined_nextform.IsCellValueMatched(3, "BikePrice", new String[] { $"{formattedNumberzero}" }), " Fail: data grid cell value of BikePrice column of 3st row of userDefinedEntity after changing its value to incompatible data type please refer bug:[DT-019235]");

                // No Culture is assigned to this next-form grid before its values are compared as
                // text.
                SilverDynamicDataGrid dataGrid_nonSortableColumns_nextform = page.GetComponentByID<SilverDynamicDataGrid>("47f9b76b-b99f-4ad8-9c51-df5fdb33a2e0").SetDataGridMode(DataGridMode.InlineEdit);
                // All three arrays hold the values as they were after the first form's edits, in
                // row order.
                FrameworkUnitTestAssertion.Assert(dataGrid_nonSortableColumns_nextform.HasCellsValueMatchedByColumnNameWithWait("Address", actualAddressList_before, 10), $"Fail: Address column value does not match on next form, Expected: {string.Join(",", actualAddressList_before)} and Actual: {string.Join(",", dataGrid_nonSortableColumns_nextform.GetCellValuesFromAllrowsByColumnName("Address"))} ");
                FrameworkUnitTestAssertion.Assert(dataGrid_nonSortableColumns_nextform.HasCellsValueMatchedByColumnNameWithWait("Experience", expectedExperienceList_before, 10), $"Fail: Experience column value does not match on next form, Expected: {string.Join(",", expectedExperienceList_before)} and Actual: {string.Join(",", dataGrid_nonSortableColumns_nextform.GetCellValuesFromAllrowsByColumnName("Experience"))} ");
                FrameworkUnitTestAssertion.Assert(dataGrid_nonSortableColumns_nextform.HasCellsValueMatchedByColumnNameWithWait("IsPermanant", expectedIsPermanantList_before, 10), $"Fail: IsPermanant column value does not match on next form, Expected: {string.Join(",", expectedIsPermanantList_before)} and Actual: {string.Join(",", dataGrid_nonSortableColumns_nextform.GetCellValuesFromAllrowsByColumnName("IsPermanant"))} ");
            });

        }

        /// <summary>
        /// Opens its flow, waits for the portal spinner, then hands the page and driver to
        /// InlineEditModeDataFlow for all further steps.
        /// </summary>
        [Test]
        //TestCaseId 90473
        public void InlineEditModeDataFlowTestWithLegacyFormRules()
        {

            WebTestRunner.RunTest(driver =>
            {

                RunFlowPage page = new RunFlowPage(driver, "d857884d-ad8e-11e7-9c20-902b34b3b5cb", UserId, Password);
                // The spinner wait comes before the helper so that it starts on a form that has
                // finished loading.
                page.WaitForPortalSpinner();
                InlineEditModeDataFlow(page, driver);

            });

        }


    }

}
