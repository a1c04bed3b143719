/*
 * Drives a browser through one run-flow page and checks two inline-edit dynamic data grids: grid1,
 * which the messages call the enabled-delete-action grid, and grid2, the disabled one. Each grid
 * has its own add and remove buttons, and a checkbox list feeds rows into both. The single test
 * method runs the steps in order, and each section depends on the rows left by the one before it.
 * The sections are: empty grids, add and edit rows, remove them, refill from the checkbox list,
 * add and remove again, then group grid1 by Address. Changing an earlier step's row counts or
 * values shifts every expected count, row index and header text after it.
 */
using JaltaTec.UnitTests.Web.PageModels.Controls;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium.Remote;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Form_Controls.List_Controls
{
    public partial class SilverDynamicDataGridTest : BaseUnitTest
    {

        #region Inline Edit - Add and Remove button test
        /// <summary>
        /// The whole scenario is one NUnit test, so a failed assertion at any step skips every
        /// later section.
        /// </summary>
        [Test()]
        public void InlineEditAddandRemoveButtonTest()
        {
            // All page access goes through the driver that WebTestRunner passes to the lambda.
            WebTestRunner.RunTest((driver) =>
            {
                //Arrange
                RunFlowPage page = new RunFlowPage(driver, "5dfbdc52-b0c9-11e7-9c21-902b34b3b5cb", UserId, Password);
                const string testName = "Inline Edit";
                var checkBox = page.GetComponentByID<SilverCheckBoxList>("75963431-d092-44bd-b4d4-e7e49a24d9e9");
                // Both grids are switched to inline-edit mode when they are fetched. Later calls
                // such as EditCellAndSetValueOnInlineEditGridMode are made on the grid objects
                // returned here.
                var grid1 = page.GetComponentByID<SilverDynamicDataGrid>("1bbaa0a3-2a80-45a8-b4ba-b6de006c8cc7").SetDataGridMode(DataGridMode.InlineEdit);
                var grid2 = page.GetComponentByID<SilverDynamicDataGrid>("f8f05798-acbe-4cc3-a543-0380d5a0eebc").SetDataGridMode(DataGridMode.InlineEdit);
                var selectPageButton = page.GetComponentByID<SilverButton>("21245d66-9ff4-44dc-bf29-0b35bfbd1bff");
                // The grids get the same Culture that is later used to parse DOB text, so dates
                // are written and read with one format.
                grid1.Culture = Culture;
                grid2.Culture = Culture;
                // Each grid has its own add and remove button. addButton1 and removeButton1 act on
                // grid1, and addButton2 and removeButton2 act on grid2.
                var addButton1 = page.GetComponentByID<SilverDynamicDataGridAddButton>("87ea2a22-be1a-4abb-8e9a-ee5f600aef21");
                var removeButton1 = page.GetComponentByID<SilverDynamicDataGridRemoveButton>("5723ca20-e0e7-4933-a48e-4842dca5f54c");
                var addButton2 = page.GetComponentByID<SilverDynamicDataGridAddButton>("8eea86a2-a8c4-4725-9399-07a5512b871f");
                var removeButton2 = page.GetComponentByID<SilverDynamicDataGridRemoveButton>("e0439ea3-f799-431c-8b09-1e82d552e538");

                //Initial grid row count should be equals 0
                FrameworkUnitTestAssertion.Assert(grid1.TotalRowCount() == 0, $"{testName}: Data grid is expected to be empty initially but it is not");
                // Both grids must start empty, because every later row index and count assumes
                // this starting point.
                FrameworkUnitTestAssertion.Assert(grid2.TotalRowCount() == 0, $"{testName}: Data grid is expected to be empty initially but it is not");

                #region ADD NEW ROW

                //Add 1st row using add button -> 1st row should get add with editable mode and selected 
                addButton2.Click();
                // The check passes the expected count together with a time limit instead of
                // reading the count once. The message reads the current count again for the
                // report.
                FrameworkUnitTestAssertion.Assert(grid2.TotalRowCountWithWait(1, TimeSpan.FromSeconds(2)), $"Unable to add new row on disabled delete action inline edit mode data grid after click on 'Data grid add button' expected row count is '1' but getting {grid2.TotalRowCount()}");
                FrameworkUnitTestAssertion.Assert(grid2.HasRowSelected(1), $"Unable to select newly added row on inline edit data grid after click on 'Data grid add button'");
                // Row indexes are 1-based here, so the first row added is row 1. Each call passes
                // the value's type along with the value.
                grid2.EditCellAndSetValueOnInlineEditGridMode(1, "Address", typeof(string), "Pune");
                grid2.EditCellAndSetValueOnInlineEditGridMode(1, "FullName", typeof(string), "xyz");
                FrameworkUnitTestAssertion.Assert(grid2.IsCellValueMatched(1, "FullName", "xyz"), $"{testName} : data grid cell value of FullName column of 1st row does not matched after adding data by click on 'Data grid add button'");
                FrameworkUnitTestAssertion.Assert(grid2.IsCellValueMatched(1, "Address", "Pune"), $"{testName} : data grid cell value of Address column of 1st row does not matched after adding data by click on 'Data grid add button'");

                //Add 1st row using add button -> 1st row should get add with editable mode and selected 
                addButton1.Click();
                FrameworkUnitTestAssertion.Assert(grid1.TotalRowCountWithWait(1, TimeSpan.FromSeconds(2)), $"Unable to add new row on inline edit mode data grid after click on 'Data grid add button' expected row count is '1' but getting {grid1.TotalRowCount()}");
                FrameworkUnitTestAssertion.Assert(grid1.HasRowSelected(1), $"Unable to select newly added row on inline edit data grid after click on 'Data grid add button'");
                grid1.EditCellAndSetValueOnInlineEditGridMode(1, "Address", typeof(string), "Mumbai");
                // DOB is entered as a DateTime and Experience as an int, unlike the string
                // columns. IsPermanant below is entered as a nullable bool.
                grid1.EditCellAndSetValueOnInlineEditGridMode(1, "DOB", typeof(DateTime), new DateTime(2017, 09, 27, 10, 05, 00));
                grid1.EditCellAndSetValueOnInlineEditGridMode(1, "Experience", typeof(int), 12);
                grid1.EditCellAndSetValueOnInlineEditGridMode(1, "FullName", typeof(string), "abc");
                grid1.EditCellAndSetValueOnInlineEditGridMode(1, "IsPermanant", typeof(bool?), true);

                // DOB is checked by parsing the cell text back into DateTime values, not by
                // comparing strings. The list holds the one expected date for grid1's single row.
                List<DateTime> expectedDOBValues = new List<DateTime>();
                expectedDOBValues.Add(new DateTime(2017, 09, 27, 10, 05, 00));
                string[] actualDOBValues = grid1.GetCellValuesFromAllrowsByColumnName("DOB");
                DateTime DOBValue;
                List<DateTime> expectDOBsValues = new List<DateTime>();
                foreach (string val in actualDOBValues)
                {
                    // Each cell's text is parsed with the test culture. If a parse fails, TryParse
                    // sets DOBValue to DateTime.MinValue, and that value goes into the list and
                    // fails the comparison below.
                    DateTime.TryParse(val, new CultureInfo(Culture), DateTimeStyles.None, out DOBValue);
                    expectDOBsValues.Add(DOBValue);
                }
                // SequenceEqual checks both count and order. Here that means exactly one parsed
                // date equal to the date entered above.
                FrameworkUnitTestAssertion.Assert(expectedDOBValues.SequenceEqual(expectDOBsValues), "Fail: DOB value does not mapped correctly.");
                FrameworkUnitTestAssertion.Assert(grid1.IsCellValueMatched(1, "Experience", "12"), $"{testName} : data grid cell value of Experience column of 1st row does not matched after adding data by click on 'Data grid add button'");
                FrameworkUnitTestAssertion.Assert(grid1.IsCellValueMatched(1, "FullName", "abc"), $"{testName} : data grid cell value of FullName column of 1st row does not matched after adding data by click on 'Data grid add button'");
                // The nullable bool true entered above is expected to show as the text "true".
                FrameworkUnitTestAssertion.Assert(grid1.IsCellValueMatched(1, "IsPermanant", "true"), $"{testName} : data grid cell value of IsPermanant column of 1st row does not matched after adding data by click on 'Data grid add button'");
                FrameworkUnitTestAssertion.Assert(grid1.IsCellValueMatched(1, "Address", "Mumbai"), $"{testName} : data grid cell value of Address column of 1st row does not matched after adding data by click on 'Data grid add button'");

                //Selected 1st row should loose selection, 2nd row should get add with editable mode and selected

                addButton1.Click();
                // A second click adds row 2 and selects it in place of row 1, so the count check
                // waits for 2.
                FrameworkUnitTestAssertion.Assert(grid1.TotalRowCountWithWait(2, TimeSpan.FromSeconds(2)), $"Unable to add new row on inline edit mode data grid after click on 'Data grid add button' expected row count is '2' but getting {grid1.TotalRowCount()}");
                FrameworkUnitTestAssertion.Assert(grid1.HasRowSelected(2), $"Unable to select newly added row on inline edit data grid after click on 'Data grid add button'");
                grid1.EditCellAndSetValueOnInlineEditGridMode(2, "Address", typeof(string), "Goa");
                FrameworkUnitTestAssertion.Assert(grid1.IsCellValueMatched(2, "Address", "Goa"), $"{testName} : data grid cell value of Address column of 2nd row does not matched after adding data by click on 'Data grid add button'");

                #endregion

                #region REMOVE SELECTED ROW

                /*
                 * Removing selected row using remove button
                 * Scenario 1: Remove button remove only selected rows from data grid
                 */

                grid1.SelectRow(1);
                // Row 1 is selected first, so only that row goes, which takes grid1 from 2 rows to
                // 1.
                removeButton1.Click();
                FrameworkUnitTestAssertion.Assert(grid1.TotalRowCountWithWait(1, TimeSpan.FromSeconds(5)), $"{testName}: data grid expected to have one row after removing data from it by 'Dynamic Data Grid Remove Button' but getting rows count'{grid1.TotalRowCount()}'");
                // The remaining row has moved up to index 1, so the same index is selected again
                // to empty the grid.
                grid1.SelectRow(1);
                removeButton1.Click();
                FrameworkUnitTestAssertion.Assert(grid1.TotalRowCountWithWait(0, TimeSpan.FromSeconds(5)), $"{testName}: data grid expected to be empty after removing data from it by 'Dynamic Data Grid Remove Button' but getting rows count'{grid1.TotalRowCount()}'");

                /*
                 * Removing selected row using remove button
                 * Scenario 2: If Delete Action set to false - Remove button removes newly added row from data grid
                 */

                grid2.SelectRow(1);
                // grid2 has its delete action disabled, yet its remove button is still expected to
                // drop the newly added row, leaving it empty.
                removeButton2.Click();
                FrameworkUnitTestAssertion.Assert(grid2.TotalRowCountWithWait(0, TimeSpan.FromSeconds(5)), $"{testName}: Unable to delete selected from disabled delete action data grid when clicked on data grid remove button. Expected row count:'0' but getting rows count'{grid2.TotalRowCount()}'");

                /*
                 * Removing all rows Using checkbox list
                 * Scenario 1: Both data grid row should get remove
                 */

                //Select 3 employee from checkbox list
                checkBox.Selected = new[] { "James Bond", "Omar Haddad", "Priya Nair" };
                // Choosing three entries in the checkbox list fills both grids with three rows
                // each. Since both were emptied above, the counts go from 0 to 3.
                FrameworkUnitTestAssertion.Assert(grid1.TotalRowCountWithWait(3, TimeSpan.FromSeconds(5)), $"{testName}: data grid with enable delete action expected rows count is 3 after selecting employees from check box list control but getting '{grid1.TotalRowCount()}'");
                FrameworkUnitTestAssertion.Assert(grid2.TotalRowCountWithWait(3, TimeSpan.FromSeconds(5)), $"{testName}: data grid with disable delete action expected rows count is 3 after selecting employees from check box list control but getting '{grid2.TotalRowCount()}'");
                // The FullName values must match in the same order as the checkbox selection, not
                // just as a set.
                FrameworkUnitTestAssertion.Assert(grid1.HasCellsValueMatchedByColumnNameWithWait("FullName", new string[] { "James Bond", "Omar Haddad", "Priya Nair" }), $"{testName}: data flow not working on 'Enable Delete Action' data grid, expected 'FullName' values should get matched along with sequence, but it is not.");
                FrameworkUnitTestAssertion.Assert(grid2.HasCellsValueMatchedByColumnNameWithWait("FullName", new string[] { "James Bond", "Omar Haddad", "Priya Nair" }), $"{testName}: data flow not working on 'Disable Delete Action' data grid, expected 'FullName' values should get matched along with sequence, but it is not.");

                #endregion

                #region ADD NEW ROW ON GRID CONTAINING ROW

                //Add new row on grid containing row using 'Data Grid Add Button'
                addButton1.Click();
                // The added row comes after the three rows from the checkbox list, so it is row 4
                // and is the one selected.
                FrameworkUnitTestAssertion.Assert(grid1.TotalRowCountWithWait(4, TimeSpan.FromSeconds(2)), $"Unable to add new row on inline edit mode data grid after click on 'Data grid add button' expecetd row count is '4' but getting {grid1.TotalRowCount()}");
                FrameworkUnitTestAssertion.Assert(grid1.HasRowSelected(4), $"Unable to select newly added row on multi select data grid after click on 'Data grid add button'");
                // Fixed five-second pause after the new row is selected and before its cells are
                // edited.
                Thread.Sleep(TimeSpan.FromSeconds(5));
                grid1.EditCellAndSetValueOnInlineEditGridMode(4, "Address", typeof(string), "Dehli");
                grid1.EditCellAndSetValueOnInlineEditGridMode(4, "DOB", typeof(DateTime), new DateTime(2016, 08, 05, 06, 35, 00));
                grid1.EditCellAndSetValueOnInlineEditGridMode(4, "Experience", typeof(int), 7);
                grid1.EditCellAndSetValueOnInlineEditGridMode(4, "FullName", typeof(string), "xyz");
                grid1.EditCellAndSetValueOnInlineEditGridMode(4, "IsPermanant", typeof(bool?), false);
                expectedDOBValues.Clear();
                // The expected dates list the three checkbox-sourced rows first, in row order,
                // followed by the date just entered in row 4.
                expectedDOBValues.Add(new DateTime(1970, 10, 09, 17, 22, 00));
                expectedDOBValues.Add(new DateTime(1987, 01, 31, 17, 24, 00));
                expectedDOBValues.Add(new DateTime(1994, 05, 16, 17, 25, 00));
                expectedDOBValues.Add(new DateTime(2016, 08, 05, 06, 35, 00));
                actualDOBValues.ToList().Clear();
                // The DOB column is read again, so actualDOBValues now holds four strings, one per
                // row.
                actualDOBValues = grid1.GetCellValuesFromAllrowsByColumnName("DOB");
                expectDOBsValues.Clear();
                foreach (string val in actualDOBValues)
                {
                    DateTime.TryParse(val, new CultureInfo(Culture), DateTimeStyles.None, out DOBValue);
                    expectDOBsValues.Add(DOBValue);
                }
                // Four parsed dates are compared in order against the four expected values.
                FrameworkUnitTestAssertion.Assert(expectedDOBValues.SequenceEqual(expectDOBsValues), "Fail: DOB value does not mapped correctly.");
                FrameworkUnitTestAssertion.Assert(grid1.HasCellsValueMatchedByColumnNameWithWait("FullName", new string[] { "James Bond", "Omar Haddad", "Priya Nair", "xyz" }), $"{testName}: data not get added by 'Data grid add button', expected 'FullName' column values should get matched along with sequence, but it is not.");

                #endregion

                #region DELETE ROW FROM ENABLE AND DISABLE ACTION DATA GRID
                /*
                 * Delete selected row using data grid remove button
                 * Scenario 1: If Delete Action set to true - Remove button removes selected data from data grid.
                 */

                grid1.SelectRow(2);
                // Removing row 2 takes grid1 from 4 rows to 3. Later rows shift up, so the old row
                // 4 ("xyz") becomes row 3.
                removeButton1.Click();
                FrameworkUnitTestAssertion.Assert(grid1.TotalRowCountWithWait(3, TimeSpan.FromSeconds(5)), $"{testName}: data grid expected rows count is 3 after removing data from it by 'Dynamic Data Grid Remove Button' but getting '{grid1.TotalRowCount()}'");
                // The expected FullName order is the first and third checkbox names followed by
                // "xyz", with the second name gone.
                FrameworkUnitTestAssertion.Assert(grid1.HasCellsValueMatchedByColumnNameWithWait("FullName", new string[] { "James Bond", "Priya Nair", "xyz" }), $"{testName}: data not get removed by 'Data grid remove button', expected 'FullName' column values should get matched along with sequence, but it is not.");

                /*
                 * Delete selected row using data grid remove button
                 * Scenario 2: If Delete Action set to false - Remove button removes selected row from grid containing row.
                */
                grid2.SelectRow(2);
                // Selection on the disabled-delete grid is checked before the click, so a failure
                // here is kept apart from a failed removal.
                FrameworkUnitTestAssertion.Assert(grid2.HasRowSelected(2), "Unable to select row on 'Disable Delete Action' data grid after click on it");
                removeButton2.Click();
                // grid2 had only the three checkbox rows, so removing row 2 leaves 2 rows,
                // dropping the second name.
                FrameworkUnitTestAssertion.Assert(grid2.TotalRowCountWithWait(2, TimeSpan.FromSeconds(5)), $"{testName}: data grid expected rows count is 2 after removing data from it by 'Dynamic Data Grid Remove Button' if delete action set to false, but getting '{grid2.TotalRowCount()}'");
                FrameworkUnitTestAssertion.Assert(grid2.HasCellsValueMatchedByColumnNameWithWait("FullName", new string[] { "James Bond", "Priya Nair" }), $"{testName}: data not get removed by 'Data grid remove button' if delete action set to false,, expected 'FullName' column values should get matched along with sequence, but it is not.");

                #endregion

                #region  ADD GROUPING ON GRID
                FrameworkUnitTestAssertion.Assert(grid1.IsGroupingEnable("Address"), "Fail: Grouping is not enabled on 'Address' column of enableDeleteAction data grid ");
                // Grouping is allowed on Address, but no grouped icon may show yet. Otherwise the
                // icon check after AddGroupingOnColumn would prove nothing.
                FrameworkUnitTestAssertion.Assert(!grid1.IsGroupedIconVisibleWithWait("Address", TimeSpan.FromSeconds(5)), "Fail: Grouping icon is visible on 'Address' column of enableDeleteAction data grid, expected grouping icon should not be visible.");
                grid1.AddGroupingOnColumn("Address");
                FrameworkUnitTestAssertion.Assert(grid1.IsGroupedIconVisibleWithWait("Address", TimeSpan.FromSeconds(5)), "Fail: Grouping icon is not visible on 'Address' column of enableDeleteAction data grid, after applying grouping.");
                // The three remaining rows hold two distinct Address values, so two headers are
                // expected, with counts adding up to 3.
                FrameworkUnitTestAssertion.Assert(grid1.NumberOfVisibleGroupHeaders == 2, $"Fail: Number of group header after applying grouping on 'Address' column of enableDeleteAction data grid, expected '2', but getting '{grid1.NumberOfVisibleGroupHeaders}' ");


                // Header text follows the pattern "Address: value   [Address]  (n items)". The
                // singular "item" is used when the count is 1, as in the Mumbai group.
                string[] expectedGroupHeaders = new string[] { "Address: Dehli   [Address]  (2 items)", "Address: Mumbai   [Address]  (1 item)" };
                FrameworkUnitTestAssertion.Assert(grid1.HasGroupingRowsPresentByLevelByWait(0, expectedGroupHeaders, TimeSpan.FromSeconds(2)), "Fail : Grouping header title does not match when applying grouping on 'Address' column of enableDeleteAction data grid. Expected: $'" + String.Join(",", expectedGroupHeaders) + "' But Getting: $'" + String.Join(",", grid1.GetGroupingRowsTextByLevel(0)) + "'");

                /*
                 * Changing value of first row from Mumabi to Dehli.
                 * Grouping header 'Mumbai(1 item)' should get removed from page and 'Dehli(3 items)' should get added
                 */
                grid1.EditCellAndSetValueOnInlineEditGridMode(1, "Address", typeof(string), "Dehli");
                // Row 2 is selected after the edit, so the checks below run with row 1 no longer
                // the selected row.
                grid1.SelectRow(2);
                // With row 1 changed, all three Address values are Dehli. This collapses the
                // groups into one.
                FrameworkUnitTestAssertion.Assert(grid1.HasCellsValueMatchedByColumnNameWithWait("Address", new string[] { "Dehli", "Dehli", "Dehli" }), "values under 'Address' column of enableDeleteAction data grid, does not matched with expected values,expected 'Dehli,'Dehli','Dehli' .");
                FrameworkUnitTestAssertion.Assert(grid1.NumberOfVisibleGroupHeaders == 1, $"Fail: Number of group header after changing value of first row of 'Address' column of enableDeleteAction data grid from mumbai to Dehli, expected '1', but getting '{grid1.NumberOfVisibleGroupHeaders}' ");
                // The single header must count all three rows, as "(3 items)".
                FrameworkUnitTestAssertion.Assert(grid1.HasGroupingRowsPresentByLevelByWait(0, new string[] { "Address: Dehli   [Address]  (3 items)" }, TimeSpan.FromSeconds(2)), "Fail : Grouping header title does not match after changing value of first row of 'Address' column of enableDeleteAction data grid. Expected: 'Address: Dehli   [Address]  (3 items)' But Getting: $'" + String.Join(",", grid1.GetGroupingRowsTextByLevel(0)) + "'");

                /*
                 * Changing value row of first row from Dehli to Pune
                 * Grouping header 'Dehli(3 items)' should get split into grouping header 'Dehli(2 items)' 'Pune(1 item)'
                 */
                grid1.EditCellAndSetValueOnInlineEditGridMode(1, "Address", typeof(string), "Pune");
                grid1.SelectRow(2);
                // Row 1 was just set to Pune, yet Pune is expected last. The values are expected
                // in group order, not in the earlier row order.
                FrameworkUnitTestAssertion.Assert(grid1.HasCellsValueMatchedByColumnNameWithWait("Address", new string[] { "Dehli", "Dehli", "Pune" }), "values under 'Address' column of enableDeleteAction data grid, does not matched with expected values,expected 'Dehli,'Dehli','Pune' .");
                FrameworkUnitTestAssertion.Assert(grid1.NumberOfVisibleGroupHeaders == 2, $"Fail: Number of group header after changing value of first row of 'Address' column of enableDeleteAction data grid from mumbai to Dehli, expected '2', but getting '{grid1.NumberOfVisibleGroupHeaders}' ");
                // Two Dehli rows and one Pune row give two headers, in the same order as the
                // Address values checked above.
                string[] expectedSplitGroupHeaders = new string[] { "Address: Dehli   [Address]  (2 items)", "Address: Pune   [Address]  (1 item)" };
                FrameworkUnitTestAssertion.Assert(grid1.HasGroupingRowsPresentByLevelByWait(0, expectedSplitGroupHeaders, TimeSpan.FromSeconds(2)), "Fail : Grouping header title does not match after changing value of first row of 'Address' column of enableDeleteAction data grid from Dehli to Pune. Expected: $'" + String.Join(",", expectedSplitGroupHeaders) + "' But Getting: $'" + String.Join(",", grid1.GetGroupingRowsTextByLevel(0)) + "'");

                #endregion
            });
        }
        #endregion
    }
}
