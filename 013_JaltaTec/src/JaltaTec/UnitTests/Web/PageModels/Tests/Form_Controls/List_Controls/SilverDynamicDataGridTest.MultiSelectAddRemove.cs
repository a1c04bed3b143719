/*
 * Runs two browser-driven tests of the dynamic data grid in multiple-select mode through
 * WebTestRunner. Each test opens a run-flow page with the test's credentials, looks up controls by
 * fixed IDs and asserts on their state. The first test adds rows through a property-grid dialog,
 * removes selected rows, fills rows and default selections from checkbox lists, then submits and
 * checks what reaches a grid on the next form. The second test selects rows in grids of five
 * modes, submits, and checks the Address values each mode maps into multiple-select grids on the
 * next form. Every step reads the grid state left by the step before it, so the steps must keep
 * their order.
 */
namespace JaltaTec.UnitTests.Web.PageModels.Tests.Form_Controls.List_Controls
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using TorveNor.Utilities.FrameworkUnitTests;
    using JaltaTec.UnitTests.Web.PageModels.Controls;
    using JaltaTec.UnitTests.Web.PageModels.Dialogs;
    using JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;
    using TorveNor.Utilities.FrameworkUnitTests;
    using NUnit.Framework;

    /// <summary>
    /// This test class contains test cases related to "Dynamic Data Grid" Control.
    /// </summary>
    public partial class SilverDynamicDataGridTest : BaseUnitTest
    {
        #region Test Methods

        /// <summary>
        /// This test method tests behaviour of add and remove button actions of data grid control with Multi Select DataGridMode.
        /// </summary>
        [Test]
        public void MultiSelectAddandRemoveButtonTest()
        {
            // The lambda receives the driver that every page object below is built on, and the
            // whole scenario runs inside this one call.
            WebTestRunner.RunTest(driver =>
            {
                // This label only prefixes assertion messages, so changing it does not change what
                // is tested.
                string datagridMode = "Multi Select";

                //// Arrange
                var sampleRunFlowPage = new RunFlowPage(driver, "6f4de487-b0c9-11e7-9c21-902b34b3b5cb", this.UserId, this.Password);
                // Setting this list's Selected entries is expected, further down, to fill the
                // multi-select grid with one row per entry.
                var checkBoxList = sampleRunFlowPage.GetComponentByID<SilverCheckBoxList>("75963431-d092-44bd-b4d4-e7e49a24d9e9");

                // Datagrid -> MultiSelect Mode
                var dataGrigForMultiSelect = sampleRunFlowPage.GetComponentByID<SilverDynamicDataGrid>("1bbaa0a3-2a80-45a8-b4ba-b6de006c8cc7").SetDataGridMode(DataGridMode.MultipleSelect);
                // Each grid page object gets the test's culture before any of its cell values are
                // read or compared.
                dataGrigForMultiSelect.Culture = this.Culture;

                // This second grid is driven by selections on the checkbox list below rather than
                // by row clicks, and the add and remove buttons do not act on it.
                var dataGridForSelectDefaultItem = sampleRunFlowPage.GetComponentByID<SilverDynamicDataGrid>("2224ab01-7e40-4c98-ad47-479ee7ff0684").SetDataGridMode(DataGridMode.MultipleSelect);
                dataGridForSelectDefaultItem.Culture = this.Culture;
                // Setting Selected on this list is expected to select the matching rows of the
                // default-item grid.
                var dataGridRemoveCheckList = sampleRunFlowPage.GetComponentByID<SilverCheckBoxList>("b0953ef7-44d3-4734-833f-85e08530ce13");

                // DataGrid -> Datagrid add and remove button
                var addButton = sampleRunFlowPage.GetComponentByID<SilverButton>("21245d66-9ff4-44dc-bf29-0b35bfbd1bff");
                // The add and remove buttons found here act on the multi-select grid, not on the
                // default-item grid.
                var dataGridAddButton = sampleRunFlowPage.GetComponentByID<SilverDynamicDataGridAddButton>("87ea2a22-be1a-4abb-8e9a-ee5f600aef21");
                var dataGridRemoveButton = sampleRunFlowPage.GetComponentByID<SilverDynamicDataGridRemoveButton>("5723ca20-e0e7-4933-a48e-4842dca5f54c");
               
                // DataGrid -> Get Data From Check box list
                var dataGridAddButtonForCheckList = sampleRunFlowPage.GetComponentByID<SilverDynamicDataGridAddButton>("1861bc81-f3a0-404c-a135-293f709c1ad6");
                // This remove button is the one expected to clear the default-item grid's
                // selection near the end of the test.
                var dataGridRemoveButtonForCheckList = sampleRunFlowPage.GetComponentByID<SilverDynamicDataGridRemoveButton>("cc53c93d-dcf7-4a6f-b0ed-37453bced58e");
                dataGrigForMultiSelect.Culture = this.Culture;

                //// Act & Assert
                FrameworkUnitTestAssertion.Assert(dataGrigForMultiSelect.TotalRowCountWithWait(0, TimeSpan.FromSeconds(5)), datagridMode + ": Data grid is expected to be empty initially but it is not");

                // add rows to datagrid
                dataGridAddButton.AssertUntilTextMatch("Add \"`~!@#$%^&*(\")_+=-`{12}][\\|;:/?.'>,</*-+.~!@#$%^&*(\")_+=-`{0O}][\\|;:/?.'>,</*-+.","Fail: Given text with special character is not displayed on data grid add button.");
                // Clicking opens a property-grid dialog, so the dialog object is built only after
                // the click, using the "Add" caption to find it.
                dataGridAddButton.Click();
                var propertyGridDialog = new PropertyGridDialog(sampleRunFlowPage, "Add");
                // Editors are found by their data label, so renaming a column label on the form
                // breaks these lookups rather than the assertions.
                var addressEditor = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<StringEditor>("Address");
                addressEditor.Text = "Mumbai";
                var numberEditor = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<DigitsEditor>("Experience");
                numberEditor.Text = "3";
                var fullNameEditor = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<StringEditor>("FullName");
                fullNameEditor.Text = "abc";
                var isPermanentEditor = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<BoolEditor>("IsPermanant");
                isPermanentEditor.Value = false;
                var dateTimeEditor = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<DateAndTimeEditor>("DOB");
                // The value is kept in a variable because the DOB sequence check further down
                // compares against the same instance.
                var dateTimeValue = new DateTime(2008, 01, 01, 05, 20, 00);
                dateTimeEditor.SelectDateTimeFromCalendar(dateTimeValue);
                // Submitting and then checking that the property grid has closed comes before the
                // row count, so the grid is read after the dialog step has finished.
                propertyGridDialog.SubmitValueOnPropertyGrid();
                propertyGridDialog.PropertyGrid.IsPropertyGridClosed();
                // The count must reach 1 within ten seconds; TotalRowCount is called again only to
                // put the actual count into the failure message.
                FrameworkUnitTestAssertion.Assert(dataGrigForMultiSelect.TotalRowCountWithWait(1, TimeSpan.FromSeconds(10)), string.Format("{0}: data grid expected rows count is 1 after adding data to it by 'Dynamic Data Grid Add Button' but getting '{1}'", datagridMode, dataGrigForMultiSelect.TotalRowCount()));

                // checking for values
                var cellValueToMatch = "3";
                // The culture overload of string.ToString returns the string itself, so the
                // expected Experience text stays "3".
                FrameworkUnitTestAssertion.Assert(dataGrigForMultiSelect.IsCellValueMatched(1, "Experience", new string[] { cellValueToMatch.ToString(this.cultureInfo) }), datagridMode + " : data grid cell value of Experience column of 1st row does not matched after adding data by click on 'Data grid add button'");
                FrameworkUnitTestAssertion.Assert(dataGrigForMultiSelect.IsCellValueMatched(1, "FullName", new string[] { "abc" }), datagridMode + " : data grid cell value of FullName column of 1st row does not matched after adding data by click on 'Data grid add button'");
                // The boolean editor was set to false, and the grid is expected to show it as the
                // lowercase text "false".
                FrameworkUnitTestAssertion.Assert(dataGrigForMultiSelect.IsCellValueMatched(1, "IsPermanant", new string[] { "false" }), datagridMode + " : data grid cell value of IsPermanant column of 1st row does not matched after adding data by click on 'Data grid add button'");
                FrameworkUnitTestAssertion.Assert(dataGrigForMultiSelect.IsCellValueMatched(1, "Address", new string[] { "Mumbai" }), datagridMode + " : data grid cell value of Address column of 1st row does not matched after adding data by click on 'Data grid add button'");
                // The expected DOB text is derived from the same value, using format "g" and the
                // test culture, instead of being hard-coded, so the check follows the culture
                // under test.
                string converedDateTime = WebTestsHelper.ConvertDateTimeToDifferentFormat(new DateTime(2008, 01, 01, 05, 20, 00), "g", this.cultureInfo);
                // The waiting variant is used for DOB only, giving the date cell time to be
                // rendered before it is compared.
                FrameworkUnitTestAssertion.Assert(dataGrigForMultiSelect.IsCellValueMatchedWithWait(1, "DOB", new string[] { converedDateTime }), datagridMode + " : data grid cell value of DOB column of 1st row does not matched after adding data by click on 'Data grid add button");

                // Row 1 is selected before the second add and stays selected, which is why the
                // selected count is 2 once row 2 is also selected further down.
                dataGrigForMultiSelect.SelectRow(1);
                // The second add repeats the dialog steps with different Address, FullName and DOB
                // values; each editor is looked up again on the new dialog object.
                dataGridAddButton.Click();
                propertyGridDialog = new PropertyGridDialog(sampleRunFlowPage, "Add");
                addressEditor = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<StringEditor>("Address");
                addressEditor.Text = "Pune";
                numberEditor = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<DigitsEditor>("Experience");
                numberEditor.Text = "3";
                fullNameEditor = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<StringEditor>("FullName");
                fullNameEditor.Text = "xyz";
                isPermanentEditor = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<BoolEditor>("IsPermanant");
                isPermanentEditor.Value = false;
                dateTimeEditor = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<DateAndTimeEditor>("DOB");
                // date2 is also used later, as the second expected DOB on the next form.
                var date2 = new DateTime(2016, 08, 05, 06, 35, 00);
                dateTimeEditor.SelectDateTimeFromCalendar(date2);
                propertyGridDialog.SubmitValueOnPropertyGrid();
                propertyGridDialog.PropertyGrid.IsPropertyGridClosed();
                // Two successful adds on an initially empty grid give the expected count of 2.
                FrameworkUnitTestAssertion.Assert(dataGrigForMultiSelect.TotalRowCountWithWait(2, TimeSpan.FromSeconds(10)), string.Format("{0}: data grid expected rows count is 2 after adding data to it by 'Dynamic Data Grid Add Button' but getting '{1}'", datagridMode, dataGrigForMultiSelect.TotalRowCount()));

                // The expected DOB values are listed in insertion order, and SequenceEqual makes
                // row order part of the check.
                List<DateTime> dateValues = new List<DateTime>();
                dateValues.Add(dateTimeValue);
                dateValues.Add(date2);
                // This reads the DOB text of every row, and each text is parsed back into a
                // DateTime so the comparison does not depend on the display format.
                string[] cellValues = dataGrigForMultiSelect.GetCellValuesFromAllrowsByColumnName("DOB");
                DateTime value;
                List<DateTime> cellDates = new List<DateTime>();
                foreach (var item in cellValues)
                {
                    // Parsing uses the grid's culture; if parsing fails, value becomes
                    // DateTime.MinValue and the sequence check fails instead of throwing. The
                    // entered times have zero seconds, so text shown without seconds still parses
                    // to an equal value.
                    DateTime.TryParse(item, new CultureInfo(this.Culture), DateTimeStyles.None, out value);
                    cellDates.Add(value);
                }

                // SequenceEqual needs the same count and the same order, so a missing row or a
                // swapped row both fail here.
                FrameworkUnitTestAssertion.Assert(dateValues.SequenceEqual(cellDates), "Fail: DOB value does not mapped correctly.");

                // select a row and delete by remove button
                dataGrigForMultiSelect.SelectRow(2);
                // In multiple-select mode, selecting row 2 keeps row 1 selected, so 1 earlier row
                // plus 1 new row gives the expected 2.
                FrameworkUnitTestAssertion.Assert(dataGrigForMultiSelect.GetSelectedRowsCount() == 2, string.Format("Multi Select: Selected row count does not match. Expected:2 but getting {0}", dataGrigForMultiSelect.GetSelectedRowsCount()));

                // The button text, special characters included, is checked before the click, the
                // same way as the add button's text.
                dataGridRemoveButton.AssertUntilTextMatch("Remove \"`~!@#$%^&*(\")_+=-`{12}][\\|;:/?.'>,</*-+.~!@#$%^&*(\")_+=-`{0O}][\\|;:/?.'>,</*-+.", "Fail: Given text with special character is not displayed on data grid remove button.");
                // Removing both selected rows from the two-row grid leaves 2 − 2 = 0 rows, which
                // the next assertion waits for.
                dataGridRemoveButton.Click();
                FrameworkUnitTestAssertion.Assert(dataGrigForMultiSelect.TotalRowCountWithWait(0, TimeSpan.FromSeconds(5)), string.Format("{0}: data grid expected to be empty after removing data to it by 'Dynamic Data Grid Remove Button' but getting '{1}'", datagridMode, dataGrigForMultiSelect.TotalRowCount()));

                // Add rows from Check box list
                checkBoxList.Selected = new string[] { "James Bond", "Omar Fadel", "Ravi Mehta" };
                // The grid was emptied just before, so three checkbox entries should give exactly
                // three rows.
                FrameworkUnitTestAssertion.Assert(dataGrigForMultiSelect.TotalRowCountWithWait(3, TimeSpan.FromSeconds(5)), string.Format("{0}: data grid expected rows count is 3 after selecting employees from check box list control but getting '{1}'", datagridMode, dataGrigForMultiSelect.TotalRowCount()));
                // FullName values must appear in the same order as the entries assigned to the
                // checkbox list.
                FrameworkUnitTestAssertion.Assert(dataGrigForMultiSelect.HasCellsValueMatchedByColumnNameWithWait("FullName", new string[] { "James Bond", "Omar Fadel", "Ravi Mehta" }), datagridMode + ": data flow not working on 'Get Data From Check box list' data grid, expected 'FullName' values should get matched along with sequence, but it is not.");

                // add another row by add button
                dataGridAddButton.Click();
                propertyGridDialog = new PropertyGridDialog(sampleRunFlowPage, "Add");
                addressEditor = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<StringEditor>("Address");
                addressEditor.Text = "Dehli";
                numberEditor = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<DigitsEditor>("Experience");
                // Only Address, Experience and FullName change relative to the earlier adds;
                // IsPermanant stays false.
                numberEditor.Text = "5";
                fullNameEditor = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<StringEditor>("FullName");
                fullNameEditor.Text = "xyz";
                isPermanentEditor = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<BoolEditor>("IsPermanant");
                isPermanentEditor.Value = false;
                dateTimeEditor = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<DateAndTimeEditor>("DOB");
                // date2 is reassigned to the same value, so the next-form check that uses it still
                // expects the value entered here.
                date2 = new DateTime(2016, 08, 05, 06, 35, 00);
                dateTimeEditor.SelectDateTimeFromCalendar(date2);
                propertyGridDialog.SubmitValueOnPropertyGrid();
                propertyGridDialog.PropertyGrid.IsPropertyGridClosed();

                // Three rows from the checkbox list plus one from the dialog give the expected 4.
                FrameworkUnitTestAssertion.Assert(dataGrigForMultiSelect.TotalRowCountWithWait(4, TimeSpan.FromSeconds(5)), string.Format("{0}: data grid expected rows count is 4 after adding data to it by 'Dynamic Data Grid Add Button' but getting '{1}'", datagridMode, dataGrigForMultiSelect.TotalRowCount()));
                // The dialog row is expected to be appended after the checkbox rows, as the last
                // FullName.
                FrameworkUnitTestAssertion.Assert(dataGrigForMultiSelect.HasCellsValueMatchedByColumnNameWithWait("FullName", new string[] { "James Bond", "Omar Fadel", "Ravi Mehta", "xyz" }), datagridMode + ": data not get added by 'Data grid add button', expected 'FullName' column values should get matched along with sequence, but it is not.");

                // Removing rows 2 and 3 drops the second and third checkbox entries: 4 − 2 = 2
                // rows are left, the first checkbox row and "xyz".
                dataGrigForMultiSelect.SelectMultipleRows(new int[] { 2, 3 });
                dataGridRemoveButton.Click();
                // A row count of 2 confirms that only the two selected rows were removed.
                FrameworkUnitTestAssertion.Assert(dataGrigForMultiSelect.TotalRowCountWithWait(2, TimeSpan.FromSeconds(5)), string.Format("{0}: data grid expected rows count is 2 after removing data from it by 'Dynamic Data Grid Remove Button' but getting '{1}'", datagridMode, dataGrigForMultiSelect.TotalRowCount()));
                // This check confirms which rows survived and that they keep their order.
                FrameworkUnitTestAssertion.Assert(dataGrigForMultiSelect.HasCellsValueMatchedByColumnNameWithWait("FullName", new string[] { "James Bond", "xyz" }), datagridMode + ": data not get removed by 'Data grid remove button', expected 'FullName' column values should get matched along with sequence, but it is not.");

                // Default selection of rows from Check box list
                dataGrigForMultiSelect.SelectMultipleRows(new int[] { 1, 2 });
                // Selecting two entries is expected to select rows 2 and 3 of the default-item
                // grid.
                dataGridRemoveCheckList.Selected = new string[] { "Omar Fadel", "Ravi Mehta" };
                // The wait variant lets the selection driven by the data flow settle before the
                // count is compared.
                FrameworkUnitTestAssertion.Assert(dataGridForSelectDefaultItem.MatchSelectedRowsCountWithWait(2), string.Format("Multi Select: Selected row count does not match. Expected:2 but getting {0}", dataGridForSelectDefaultItem.GetSelectedRowsCount()));
                FrameworkUnitTestAssertion.Assert(dataGridForSelectDefaultItem.HasMultipleRowsSelected(new int[] { 2, 3 }), "Multi Select: select default items not working via data flow triggered by checkbox list selection.");
                // After one more entry is assigned, rows 1, 2 and 3 are expected to be selected,
                // so this assignment adds to the earlier selection instead of replacing it.
                dataGridRemoveCheckList.Selected = new string[] { "James Bond" };
                FrameworkUnitTestAssertion.Assert(dataGridForSelectDefaultItem.MatchSelectedRowsCountWithWait(3), string.Format("Multi Select: Selected row count does not match. Expected:3 but getting {0}", dataGridForSelectDefaultItem.GetSelectedRowsCount()));
                FrameworkUnitTestAssertion.Assert(dataGridForSelectDefaultItem.HasMultipleRowsSelected(new int[] { 1, 2, 3 }), "Multi Select: select default items not working via data flow triggered by checkbox list selection.");
                // After this remove button is clicked, the default-item grid is expected to have
                // no selected rows.
                dataGridRemoveButtonForCheckList.Click();
                FrameworkUnitTestAssertion.Assert(dataGridForSelectDefaultItem.MatchSelectedRowsCountWithWait(0), string.Format("Multi Select: Selected row count does not match after removing all the rows. Expected:0 but getting {0}", dataGridForSelectDefaultItem.GetSelectedRowsCount()));
                // All three entries are unchecked and one is selected again, yet the expected
                // selected count is still 0.
                dataGridRemoveCheckList.Uncheck(new string[] { "James Bond", "Omar Fadel", "Ravi Mehta" });
                dataGridRemoveCheckList.Selected = new string[] { "James Bond" };
                FrameworkUnitTestAssertion.Assert(dataGridForSelectDefaultItem.MatchSelectedRowsCountWithWait(0), string.Format("Multi Select: Selected row count does not match after removing all the rows. Expected:0 but getting {0}", dataGridForSelectDefaultItem.GetSelectedRowsCount()));

                // This plain button submits the form, and WaitForFormSubmit must finish before any
                // control of the next form is looked up.
                addButton.Click();
                sampleRunFlowPage.WaitForFormSubmit();
                // The grid on the next form is only looked up after the submit, and it gets the
                // same mode and culture setup as the grids above.
                var dataGridOnTwoFormData = sampleRunFlowPage.GetComponentByID<SilverDynamicDataGrid>("ff1d360b-49c1-47fe-b0a5-598dcad792ef").SetDataGridMode(DataGridMode.MultipleSelect);
                dataGridOnTwoFormData.Culture = this.Culture;

                FrameworkUnitTestAssertion.Assert(dataGridOnTwoFormData.IsLoaded, datagridMode + ": Data grid not loaded on the second form");
                // The two FullName values left in the multi-select grid are expected here, and in
                // the same order.
                FrameworkUnitTestAssertion.Assert(dataGridOnTwoFormData.TotalRowCountWithWait(2, TimeSpan.FromSeconds(10)), string.Format("{0}: Data row count does not match. Expected: '2' and Actual: '{1}'", datagridMode, dataGridOnTwoFormData.TotalRowCount()));
                FrameworkUnitTestAssertion.Assert(dataGridOnTwoFormData.HasCellsValueMatchedByColumnNameWithWait("FullName", new string[] { "James Bond", "xyz" }), datagridMode + ": data not get mapped correctly', expected 'FullName' column values should get matched along with sequence, but it is not.");
                dateValues.Clear();
                // The first expected DOB is a fixed value that this test never enters; only the
                // second one comes from the dialog input.
                dateValues.Add(new DateTime(1970, 10, 09, 17, 22, 00));
                dateValues.Add(date2);
                // The same parse-and-compare steps as before are repeated on the next form's grid,
                // and a fresh cellDates list keeps the earlier results out of the comparison.
                cellValues = dataGridOnTwoFormData.GetCellValuesFromAllrowsByColumnName("DOB");
                cellDates = new List<DateTime>();
                foreach (var item in cellValues)
                {
                    DateTime.TryParse(item, new CultureInfo(this.Culture), DateTimeStyles.None, out value);
                    cellDates.Add(value);
                }

                // The sequence check again requires both the count and the order of the DOB values
                // to match.
                FrameworkUnitTestAssertion.Assert(dateValues.SequenceEqual(cellDates), "Fail: DOB value does not mapped correctly.");
            });
        }

        /// <summary>
        /// This test method tests "Map Values From All Modes To Multi Select" scenario of dynamic dataGrid control.
        /// </summary>
        [Test]
        public void MapValuesFromAllModesToMultiSelectMode()
        {
            // A second run starts on a different page, and no state is carried over from the first
            // test.
            WebTestRunner.RunTest(driver =>
            {
                // As in the first test, the label only appears in assertion messages.
                string datagridMode = "multi select";

                // Arrange
                var sampleRunFlowPage = new RunFlowPage(driver, "50375032-acd9-11e7-9c20-902b34b3b5cb", this.UserId, this.Password);

                // MultiSelect
                var dataGridMultiSelectMode = sampleRunFlowPage.GetComponentByID<SilverDynamicDataGrid>("ff1d360b-49c1-47fe-b0a5-598dcad792ef").SetDataGridMode(DataGridMode.MultipleSelect);

                // Inline Edit
                var dataGridInlineEditMode = sampleRunFlowPage.GetComponentByID<SilverDynamicDataGrid>("6e609e75-ffdc-4ec3-ba56-084d7878f1d4").SetDataGridMode(DataGridMode.InlineEdit);

                // PropertyGrid 
                var dataGridPropertyGridMode = sampleRunFlowPage.GetComponentByID<SilverDynamicDataGrid>("800582fc-2092-45b8-b2ea-915b60c064db").SetDataGridMode(DataGridMode.PropertyGridEdit);

                // OutputAll 
                var dataGridOutputAllMode = sampleRunFlowPage.GetComponentByID<SilverDynamicDataGrid>("3cf9e237-ae5e-47b5-b4f4-884212b004bd").SetDataGridMode(DataGridMode.OutputAll);

                // SingleSelect          
                var dataGridSingleSelectMode = sampleRunFlowPage.GetComponentByID<SilverDynamicDataGrid>("649e502d-c412-4dd7-abd7-a0ebc6de7c28").SetDataGridMode(DataGridMode.SingleSelect);

                // This button is used only to submit the form after the selections are made.
                var addButton = sampleRunFlowPage.GetComponentByID<SilverButton>("21245d66-9ff4-44dc-bf29-0b35bfbd1bff");

                // All five grids get the test culture before they are checked or used.
                dataGridMultiSelectMode.Culture = this.Culture;
                dataGridInlineEditMode.Culture = this.Culture;
                dataGridPropertyGridMode.Culture = this.Culture;
                dataGridOutputAllMode.Culture = this.Culture;
                dataGridSingleSelectMode.Culture = this.Culture;

                // Every source grid must report itself loaded before any selection is attempted.
                FrameworkUnitTestAssertion.Assert(dataGridMultiSelectMode.IsLoaded, "Fail: Data grid as multiSelectMode is not loaded on form load");
                FrameworkUnitTestAssertion.Assert(dataGridInlineEditMode.IsLoaded, "Fail: Data grid as inlineEditMode is not loaded on form load");
                FrameworkUnitTestAssertion.Assert(dataGridPropertyGridMode.IsLoaded, "Fail: Data grid as propertyGridMode is not loaded on form load");
                FrameworkUnitTestAssertion.Assert(dataGridOutputAllMode.IsLoaded, "Fail: Data grid as outputAllMode is not loaded on form load");
                // The single-select grid is checked here, even though the message text names the
                // output-all mode.
                FrameworkUnitTestAssertion.Assert(dataGridSingleSelectMode.IsLoaded, "Fail: Data grid as outputAllMode is not loaded on form load");

                // Two shift-key selections are made on the multi-select grid; the result checked
                // after submit has two Address values.
                dataGridMultiSelectMode.SelectRowsUsingShiftKey(new int[] { 1, 2 });
                dataGridMultiSelectMode.SelectRowsUsingShiftKey(new int[] { 3 });
                // The property-grid and single-select grids each get one row selected, while the
                // inline-edit and output-all grids get no selection.
                dataGridPropertyGridMode.SelectRow(2);
                dataGridSingleSelectMode.SelectRow(3);

                // Assert
                addButton.Click();
                // The next form's controls are looked up only after WaitForFormSubmit.
                sampleRunFlowPage.WaitForFormSubmit();
                var outputLabel = sampleRunFlowPage.GetComponentByID<SilverLabel>("6f5157bb-5994-4bc2-97ac-b04ba0cb57dd");
                // Every target grid on the new form is wrapped in multiple-select mode, whatever
                // the mode of its source grid.
                var multiSelectModeOnNewForm = sampleRunFlowPage.GetComponentByID<SilverDynamicDataGrid>("ff1d360b-49c1-47fe-b0a5-598dcad792ef").SetDataGridMode(DataGridMode.MultipleSelect);
                var mapDataFromInlineEditDatagrid = sampleRunFlowPage.GetComponentByID<SilverDynamicDataGrid>("cdfe2aae-3284-48a6-bd35-e6501d2ccd1a").SetDataGridMode(DataGridMode.MultipleSelect);
                var mapDataFromPropertyGridDatagrid = sampleRunFlowPage.GetComponentByID<SilverDynamicDataGrid>("f8ce784d-eac2-4f8d-b704-8ad59b37d651").SetDataGridMode(DataGridMode.MultipleSelect);
                var mapDataFromOutputAllDatagrid = sampleRunFlowPage.GetComponentByID<SilverDynamicDataGrid>("5b52b8e1-1e5f-4a7f-85c0-7b77aa52f930").SetDataGridMode(DataGridMode.MultipleSelect);
                var mapDataFromSingleSelectDataGrid = sampleRunFlowPage.GetComponentByID<SilverDynamicDataGrid>("b714c10f-3aa3-45b3-90cb-1d83de673370").SetDataGridMode(DataGridMode.MultipleSelect);
               
                // The target grids get the test culture before their cells are compared.
                multiSelectModeOnNewForm.Culture = this.Culture;
                mapDataFromInlineEditDatagrid.Culture = this.Culture;
                mapDataFromPropertyGridDatagrid.Culture = this.Culture;
                mapDataFromOutputAllDatagrid.Culture = this.Culture;
                mapDataFromSingleSelectDataGrid.Culture = this.Culture;

                // Checking whether grids are loaded or not.
                FrameworkUnitTestAssertion.Assert(multiSelectModeOnNewForm.IsLoaded, "Fail: Data grid as is not loaded on form load");
                // Each target grid must be loaded before its Address cells are compared.
                FrameworkUnitTestAssertion.Assert(mapDataFromInlineEditDatagrid.IsLoaded, "Fail: Data grid as is not loaded on form load");
                FrameworkUnitTestAssertion.Assert(mapDataFromPropertyGridDatagrid.IsLoaded, "Fail: Data grid as is not loaded on form load");
                FrameworkUnitTestAssertion.Assert(mapDataFromOutputAllDatagrid.IsLoaded, "Fail: Data grid as is not loaded on form load");
                FrameworkUnitTestAssertion.Assert(mapDataFromSingleSelectDataGrid.IsLoaded, "Fail: Data grid as is not loaded on form load");

                // Check whether values are mapped correctly.
                FrameworkUnitTestAssertion.Assert(multiSelectModeOnNewForm.HasCellsValueMatchedByColumnNameWithWait("Address", new string[] { "Mumbai", "Chennai" }), "Data Grid: Unable to mapped values from multi select mode to " + datagridMode + " mode");
                // The output-all, inline-edit and property-grid sources are all expected to yield
                // the same three Address values.
                FrameworkUnitTestAssertion.Assert(mapDataFromOutputAllDatagrid.HasCellsValueMatchedByColumnNameWithWait("Address", new string[] { "Washington", "Mumbai", "Chennai" }), "Data Grid: Unable to mapped values from output all mode to " + datagridMode + " mode");
                FrameworkUnitTestAssertion.Assert(mapDataFromInlineEditDatagrid.HasCellsValueMatchedByColumnNameWithWait("Address", new string[] { "Washington", "Mumbai", "Chennai" }), "Data Grid: Unable to mapped values from inline edit mode to " + datagridMode + " mode");
                // The property-grid grid had row 2 selected, yet it is still expected to map all
                // three values.
                FrameworkUnitTestAssertion.Assert(mapDataFromPropertyGridDatagrid.HasCellsValueMatchedByColumnNameWithWait("Address", new string[] { "Washington", "Mumbai", "Chennai" } ), "Data Grid: Unable to mapped values from property grid mode to " + datagridMode + " mode");
                // With row 3 selected, the single-select source is expected to yield exactly one
                // Address value.
                FrameworkUnitTestAssertion.Assert(mapDataFromSingleSelectDataGrid.HasCellsValueMatchedByColumnNameWithWait("Address", new string[] { "Chennai" }), "Data Grid: Unable to mapped values from single select mode to " + datagridMode + " mode");
            });
        }
        #endregion
    }
}
