/*
 * Three NUnit browser tests run flow forms through WebTestRunner and RunFlowPage. They find Silver
 * grid and button components by ID and check their state with FrameworkUnitTestAssertion. The
 * first test puts five grids into different modes, selects rows, makes inline edits and submits,
 * then checks what the next form's grids show, all of them in inline edit mode. The second types
 * bad and good values into integer and date cells and watches cell validation appear and clear.
 * The third tabs through a row's cells, then on a second form checks that edits in one grid reach
 * another through data flow.
 */
using System;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Form_Controls.List_Controls
{
    public partial class SilverDynamicDataGridTest : BaseUnitTest
    {
		/// <summary>
		/// Checks that the rows each grid mode hands on reach the next form. Multi-select, property
		/// grid and single select pass selections, while inline edit also passes edited values.
		/// </summary>
		[Test]
	    public void MapValuesFromAllModesToInlineEditMode()
		{
			WebTestRunner.RunTest(driver =>
			{
				// Opens the flow form with the inherited UserId and Password. Every component
				// lookup below goes through this page object.
				RunFlowPage flow = new RunFlowPage(driver, "d85787d6-ad8e-11e7-9c20-902b34b3b5cb", UserId, Password);
				// Used only inside the assertion messages at the end, so each failure names the
				// mode the values were mapped into.
				string dataGridMode = "inline edit"; //Dont change this values in Assert Messages

				// SetDataGridMode is chained onto each lookup, so the page object used below
				// carries the mode given here. This form has one grid per mode, and each one is
				// checked later on the next form.
				SilverDynamicDataGrid multiSelectDataGrid = flow.GetComponentByID<SilverDynamicDataGrid>("ff1d360b-49c1-47fe-b0a5-598dcad792ef").SetDataGridMode(DataGridMode.MultipleSelect);
				SilverDynamicDataGrid inlineEditDataGrid = flow.GetComponentByID<SilverDynamicDataGrid>("6e609e75-ffdc-4ec3-ba56-084d7878f1d4").SetDataGridMode(DataGridMode.InlineEdit);
				SilverDynamicDataGrid propertyGridDataGrid = flow.GetComponentByID<SilverDynamicDataGrid>("800582fc-2092-45b8-b2ea-915b60c064db").SetDataGridMode(DataGridMode.PropertyGridEdit);
				SilverDynamicDataGrid outputAllModeDataGrid = flow.GetComponentByID<SilverDynamicDataGrid>("3cf9e237-ae5e-47b5-b4f4-884212b004bd").SetDataGridMode(DataGridMode.OutputAll);
				SilverDynamicDataGrid singleSelectDataGrid = flow.GetComponentByID<SilverDynamicDataGrid>("649e502d-c412-4dd7-abd7-a0ebc6de7c28").SetDataGridMode(DataGridMode.SingleSelect);
				SilverButton submitButton = flow.GetComponentByID<SilverButton>("21245d66-9ff4-44dc-bf29-0b35bfbd1bff");

				//Setting same culture on inlineEditCulture as 'multiSelectDataGrid' culture 
				multiSelectDataGrid.Culture = Culture;
				// Culture is set on every grid before any cell is read or written, so values are
				// read and typed under one culture.
				inlineEditDataGrid.Culture = Culture;
				propertyGridDataGrid.Culture = Culture;
				outputAllModeDataGrid.Culture = Culture;
				singleSelectDataGrid.Culture = Culture;

				// Each grid must report loaded before the test selects or edits anything on it.
				FrameworkUnitTestAssertion.Assert(multiSelectDataGrid.IsLoaded, "Fail: Data grid as multiSelectMode is not loaded on form load");
				FrameworkUnitTestAssertion.Assert(inlineEditDataGrid.IsLoaded, "Fail: Data grid as inlineEditMode is not loaded on form load");
				FrameworkUnitTestAssertion.Assert(propertyGridDataGrid.IsLoaded, "Fail: Data grid as propertyGridMode is not loaded on form load");
				FrameworkUnitTestAssertion.Assert(outputAllModeDataGrid.IsLoaded, "Fail: Data grid as outputAllMode is not loaded on form load");
				FrameworkUnitTestAssertion.Assert(singleSelectDataGrid.IsLoaded, "Fail: Data grid as outputAllMode is not loaded on form load");
				multiSelectDataGrid.SelectRowsUsingShiftKey(1,3);
				propertyGridDataGrid.SelectRow(2);
				singleSelectDataGrid.SelectRow(3);

				//Create a default group in Address column
				FrameworkUnitTestAssertion.Assert(inlineEditDataGrid.IsGroupedIconVisibleWithWait("Address", TimeSpan.FromSeconds(5)), "Fail: Default grouping is not working on InlineEditMode dataGrid, grouping icon is not shown on 'Address' column of InlineEditMode.");
				// The Address column is grouped by default, so the expected order is Chennai,
				// Mumbai, Washington. If the helper is wrong, the message prints the values it
				// actually found.
				FrameworkUnitTestAssertion.Assert(inlineEditDataGrid.HasCellsValueMatchedByColumnNameWithWait("Address", new[] { "Chennai", "Mumbai", "Washington" }, 10), $"Fail : Cell values present inside Address column of InlineEditMode does not matched to expected cell values. expected 'Chennai,Mumbai,Washington', but getting '{inlineEditDataGrid.GetCellValuesFromAllrowsByColumnName("Address")}'");
				//Editing first cell of the 'Address' column before making dataGrid editable
				inlineEditDataGrid.EditCellOnInlineEditDataGrid(1, "Address", 0);
				FrameworkUnitTestAssertion.Assert(inlineEditDataGrid.IsCellEditable(1, "Address", 0), "Fail: Cell of Address column of inlineEditMode is not editable , even after making it editable");
				//Double clicking of datagrid to focus out from editable cell
				outputAllModeDataGrid.DoubleClickOnRow(2);
				FrameworkUnitTestAssertion.Assert(!inlineEditDataGrid.IsCellEditable(1, "Address", 0), "Fail: Cell of Address column of inlineEditMode is still editable , even after Double clicking off of the grid.");
				//Editing first cell of the 'Address' column after making grid editable
				inlineEditDataGrid.EditCellAndSetValueOnInlineEditGridMode(1, "Address", typeof(string), "Pune", 0);
				//Double clicking of datagrid to focus out from editable cell
				outputAllModeDataGrid.DoubleClickOnRow(2);
				// Row 1 showed Chennai and is changed to Pune. With grouping the column reads
				// Mumbai, Pune, Washington. Chennai is gone and Pune is sorted in between.
				FrameworkUnitTestAssertion.Assert(inlineEditDataGrid.HasCellsValueMatchedByColumnNameWithWait("Address", new[] { "Mumbai", "Pune", "Washington" }, 10), $"Fail : Cell values present inside Address column of InlineEditMode does not matched to expected cell values, after changing value of first cell and focusing out from the grid. Expected: 'Pune,Mumbai,Washington', but getting: '{inlineEditDataGrid.GetCellValuesFromAllrowsByColumnName("Address")}'");

				inlineEditDataGrid.EditCellOnInlineEditDataGrid(1, "FullName",0);
				inlineEditDataGrid.SendKeyOnEditableCellOfInlineEditDataGrid(Keys.Backspace, 1, "FullName", 0);
				submitButton.Click();
				// Components on the next form are looked up only after the submit finishes.
				// Looking them up earlier could find the first form's elements.
				flow.WaitForFormSubmit();

				SilverLabel labelControl = flow.GetComponentByID<SilverLabel>("5d7dae19-552a-40ba-8322-86fe35f89419");

				// This ID is the same as the first form's multi-select grid, but every grid on
				// this form is read in inline edit mode.
				SilverDynamicDataGrid multiSelectDataGrid2 = flow.GetComponentByID<SilverDynamicDataGrid>("ff1d360b-49c1-47fe-b0a5-598dcad792ef").SetDataGridMode(DataGridMode.InlineEdit);
				SilverDynamicDataGrid inlineEditDataGrid2 = flow.GetComponentByID<SilverDynamicDataGrid>("cdfe2aae-3284-48a6-bd35-e6501d2ccd1a").SetDataGridMode(DataGridMode.InlineEdit);
				SilverDynamicDataGrid propertyGridDataGrid2 = flow.GetComponentByID<SilverDynamicDataGrid>("f8ce784d-eac2-4f8d-b704-8ad59b37d651").SetDataGridMode(DataGridMode.InlineEdit);
				SilverDynamicDataGrid outputAllModeDataGrid2 = flow.GetComponentByID<SilverDynamicDataGrid>("5b52b8e1-1e5f-4a7f-85c0-7b77aa52f930").SetDataGridMode(DataGridMode.InlineEdit);
				SilverDynamicDataGrid singleSelectDataGrid2 = flow.GetComponentByID<SilverDynamicDataGrid>("8278a3a5-a691-40d6-b964-4cc38dd0c0ed").SetDataGridMode(DataGridMode.InlineEdit);

				// These are new page objects, so Culture has to be set again before cells are
				// compared.
				inlineEditDataGrid2.Culture = Culture;
				outputAllModeDataGrid2.Culture = Culture;
				propertyGridDataGrid2.Culture = Culture;
				multiSelectDataGrid2.Culture = Culture;
				singleSelectDataGrid2.Culture = Culture;

				FrameworkUnitTestAssertion.Assert(inlineEditDataGrid2.IsLoaded, "Fail: Data grid as is not loaded on form load");
				FrameworkUnitTestAssertion.Assert(outputAllModeDataGrid2.IsLoaded, "Fail: Data grid as is not loaded on form load");
				FrameworkUnitTestAssertion.Assert(propertyGridDataGrid2.IsLoaded, "Fail: Data grid as is not loaded on form load");
				FrameworkUnitTestAssertion.Assert(multiSelectDataGrid2.IsLoaded, "Fail: Data grid as is not loaded on form load");
				FrameworkUnitTestAssertion.Assert(singleSelectDataGrid2.IsLoaded, "Fail: Data grid as is not loaded on form load");

				// The multi-select grid's three selected rows arrive in the order Washington,
				// Mumbai, Chennai.
				FrameworkUnitTestAssertion.Assert(multiSelectDataGrid2.HasCellsValueMatchedByColumnNameWithWait("Address", new[] { "Washington", "Mumbai", "Chennai" }, 10), $"Data Grid: Unable to mapped values from multi select mode to {dataGridMode} mode");
				FrameworkUnitTestAssertion.Assert(outputAllModeDataGrid2.HasCellsValueMatchedByColumnNameWithWait("Address", new[] { "Washington", "Mumbai", "Chennai" }, 10), $"Data Grid: Unable to mapped values from output all mode to {dataGridMode} mode");
				// The inline edit grid carries over its edited, grouped values Mumbai, Pune,
				// Washington. It does not revert to the loaded ones.
				FrameworkUnitTestAssertion.Assert(inlineEditDataGrid2.HasCellsValueMatchedByColumnNameWithWait("Address", new[] { "Mumbai", "Pune", "Washington" }, 10), $"Data Grid: Unable to mapped values from inline edit mode to {dataGridMode} mode");
				FrameworkUnitTestAssertion.Assert(inlineEditDataGrid2.HasCellsValueMatchedByColumnNameWithWait("FullName", new[] { "xyz", "PQ", "abc" }, 10), $" Fail : Edited cell value is not mapped to the next form, when the focus is in the cell which is editable, when submitting the form");
				FrameworkUnitTestAssertion.Assert(propertyGridDataGrid2.HasCellsValueMatchedByColumnNameWithWait("Address", new[] { "Washington", "Mumbai", "Chennai" }, 10), $"Data Grid: Unable to mapped values from property grid mode to {dataGridMode} mode");
				// Single select maps only its one selected row, so the column has exactly one
				// value.
				FrameworkUnitTestAssertion.Assert(singleSelectDataGrid2.HasCellsValueMatchedByColumnNameWithWait("Address", new[] { "Chennai" }, 10), $"Data Grid: Unable to mapped values from single select mode to {dataGridMode} mode");
			});
		}

		/// <summary>
		/// Checks that inline cells validate their data type: an error marker for a bad entry, and
		/// no marker once a valid value replaces it.
		/// </summary>
		[Test]
		public void InlineEditCellsValidationTest()
		{
			WebTestRunner.RunTest(driver =>
			{
				// Same flow as the tabbing test. The grid here is opened in inline edit mode.
				RunFlowPage flow = new RunFlowPage(driver, "c2792714-ba41-11e7-9c21-902b34b3b5cb", UserId, Password);

				SilverDynamicDataGrid dataGrid = flow.GetComponentByID<SilverDynamicDataGrid>("649e502d-c412-4dd7-abd7-a0ebc6de7c28").SetDataGridMode(DataGridMode.InlineEdit);
				dataGrid.Culture = Culture;
				// "abc" is typed into the integer Experience column, so validation is expected
				// within 5 seconds.
				dataGrid.EditCellAndSetValueOnInlineEditGridMode(1,"Experience", typeof(int), "abc", 0);
				FrameworkUnitTestAssertion.Assert(dataGrid.HasValidationAppliedOnCell(1, "Experience", 0, TimeSpan.FromSeconds(5)), "Inline Edit Mode: validation does not applied on cell by editing it with invalid value for integer type data.");
				dataGrid.EditCellAndSetValueOnInlineEditGridMode(1, "Experience", typeof(int), "12", 0);
				// After "12" replaces "abc", the absence check waits only 5 ms. The assertion
				// therefore reads the cell's state right after the edit.
				FrameworkUnitTestAssertion.Assert(!dataGrid.HasValidationAppliedOnCell(1, "Experience", 0, TimeSpan.FromMilliseconds(5)), "Inline Edit Mode: Expected - validation should gone from cell after editing it with valid integer value, but its still present");
				// Typed as a string, so the raw text "invalidDate" is entered into the DOB date
				// column and should trigger validation.
				dataGrid.EditCellAndSetValueOnInlineEditGridMode(2, "DOB", typeof(string), "invalidDate", 0);
				FrameworkUnitTestAssertion.Assert(dataGrid.HasValidationAppliedOnCell(2, "DOB", 0, TimeSpan.FromSeconds(5)), "Inline Edit Mode: validation does not applied on cell by editing it with invalid value for datetime type data.");
				dataGrid.EditCellAndSetValueOnInlineEditGridMode(2, "DOB", typeof(DateTime), new DateTime(2018, 5, 25, 10, 25, 0), 0);
				// Tabbing from DOB on row 2 should make Experience on the same row editable.
				FrameworkUnitTestAssertion.Assert(dataGrid.IsCellEditableAfterTab(2, "Experience"), "Fail: Tabbing not working. Experience 'Integer' type cell is expected to get editable after clicking on Tab from  DOB 'DateTime' type column but it is not");
				FrameworkUnitTestAssertion.Assert(!dataGrid.HasValidationAppliedOnCell(2, "DOB", 0, TimeSpan.FromMilliseconds(5)), "Inline Edit Mode: Expected - validation should gone from cell after editing it with valid date, but its still present");
			});
		}

		/// <summary>
		/// Covers Tab order inside an inline edit row and wrapping to the next row. It then checks
		/// tabbing on a second form where each value change runs a data flow.
		/// </summary>
		[Test]
		public void InlineEditModeTabbingTest()
		{
			WebTestRunner.RunTest(driver =>
			{
				RunFlowPage flow = new RunFlowPage(driver, "c2792714-ba41-11e7-9c21-902b34b3b5cb", UserId, Password);

				//Tabbing Test
				SilverDynamicDataGrid dataGrid = flow.GetComponentByID<SilverDynamicDataGrid>("649e502d-c412-4dd7-abd7-a0ebc6de7c28").SetDataGridMode(DataGridMode.InlineEdit);
				dataGrid.Culture = Culture;
				SilverButton submitButton = flow.GetComponentByID<SilverButton>("21245d66-9ff4-44dc-bf29-0b35bfbd1bff");

				// Editing starts on row 1's Address cell. Each Tab step below should then land on
				// the next column.
				dataGrid.EditCellOnInlineEditDataGrid(1, "Address",0);
				dataGrid.IsCellEditable(1, "Address", 0);
				// The expected order is Address, DOB, Experience, FullName, IsPermanant. A check
				// fails if focus skips a column or stops moving.
				FrameworkUnitTestAssertion.Assert(dataGrid.IsCellEditableAfterTab(1, "DOB"), "Tabbing not working. DOB 'DateTime' type cell is expected to get editable after clicking on Tab from Address 'String' type column but it is not");
				FrameworkUnitTestAssertion.Assert(dataGrid.IsCellEditableAfterTab(1, "Experience"), "Tabbing not working. Experience 'Int32' type cell is expected to get editable after clicking on Tab from DOB 'DateTime' type column but it is not");
				FrameworkUnitTestAssertion.Assert(dataGrid.IsCellEditableAfterTab(1, "FullName"), "Tabbing not working. FullName 'String' type cell is expected to get editable after clicking on Tab from Experience 'Int32' type column but it is not");
				FrameworkUnitTestAssertion.Assert(dataGrid.IsCellEditableAfterTab(1, "IsPermanant"), "Tabbing not working. IsPermanant 'Boolean' type cell is expected to get editable after clicking on Tab from FullName 'String' type column but it is not");
				// Tabbing out of IsPermanant, the last cell, should wrap to Address on row 2.
				FrameworkUnitTestAssertion.Assert(dataGrid.IsCellEditableAfterTab(2, "Address"), "Focus does not shift to next row after tabbing from the last cell of the previous row. Address 'String' type cell on 2nd row is expected to get editable after clicking on Tab from IsPermanant 'Boolean' type column but it is not");
				
				submitButton.Click();
				// After submit, the components below are looked up on the next form.
				flow.WaitForFormSubmit();

				//Tabbing Test With DataFlow
				SilverDynamicDataGrid firstDataGrid = flow.GetComponentByID<SilverDynamicDataGrid>("619f6c9e-b894-4e18-8d69-961b6aa3468b").SetDataGridMode(DataGridMode.InlineEdit);
				firstDataGrid.Culture = Culture;
				SilverDynamicDataGrid secondDataGrid = flow.GetComponentByID<SilverDynamicDataGrid>("bee97ade-5e1b-487c-94d7-74a883dfa71e").SetDataGridMode(DataGridMode.InlineEdit);
				secondDataGrid.Culture = Culture;
				
				SilverButton submitButtonOnSecondFormFlow = flow.GetComponentByID<SilverButton>("79cb39fe-f44a-4933-955c-c425ab48269b");

				// Baseline before any edit: the first grid has 1 row and the second has 0. This
				// shows the data flow has not run yet.
				FrameworkUnitTestAssertion.Assert(firstDataGrid.TotalRowCountWithWait(1, TimeSpan.FromSeconds(5)), $"Data grid data row count does not match, Expected row count is '1' and getting '{firstDataGrid.TotalRowCount()}'");
				FrameworkUnitTestAssertion.Assert(secondDataGrid.TotalRowCountWithWait(0, TimeSpan.FromSeconds(5)), $"On second data grid data row count does not match even when no changes where made on first data grid which triggers data flow on value change event and sends value to second data grid, Expected row count is '0' and getting '{secondDataGrid.TotalRowCount()}'");
				// Changing DateOfBirth fires the value change data flow. The second grid should
				// then get exactly one row.
				firstDataGrid.EditCellAndSetValueOnInlineEditGridMode(1, "DateOfBirth", typeof(DateTime), new DateTime(2019, 04, 10, 10, 00, 00), 0);
				FrameworkUnitTestAssertion.Assert(secondDataGrid.TotalRowCountWithWait(1, TimeSpan.FromSeconds(5)), $"On second data grid data row count does not match when any changes made on the first data grid which triggers data flow on value change event and sends value to second data grid, Expected row count is '1' and getting '{secondDataGrid.TotalRowCount()}'");
				// Even with the data flow running on the change, focus should move on to Age. Each
				// later step repeats this check for the next column.
				FrameworkUnitTestAssertion.Assert(firstDataGrid.IsCellEditable(1, "Age", 0, TimeSpan.FromSeconds(5)), "'Age' cell is expected to be in editable mode when hitting tab from 'DateOfBirth' cell where data flow also gets triggered on value change event");
				firstDataGrid.EditCellAndSetValueOnInlineEditGridMode(1, "Age", typeof(int), 24, 0);
				FrameworkUnitTestAssertion.Assert(secondDataGrid.HasCellsValueMatchedByColumnNameWithWait("Age", new[] {"24"}),"Second data grid 'Age' int type cell value does not get updated via data flow which gets executed on value change event of first data grid'. Expected value: '24' and Actual value: '" + string.Join(",", secondDataGrid.GetCellValuesFromAllrowsByColumnName("Age")) + "'.");
				FrameworkUnitTestAssertion.Assert(firstDataGrid.IsCellEditable(1, "FirstName", 0, TimeSpan.FromSeconds(5)), "'First Name' cell is expected to be in editable mode when hitting tab from 'Age' cell where data flow also gets triggered on value change event");
				firstDataGrid.EditCellAndSetValueOnInlineEditGridMode(1, "FirstName", typeof(string), "Bob", 0);
				FrameworkUnitTestAssertion.Assert(secondDataGrid.HasCellsValueMatchedByColumnNameWithWait("FirstName", new[] { "Bob" }), "Second data grid 'FirstName' string type cell value does not get updated via data flow which gets executed on value change event of first data grid'. Expected value: 'Bob' and Actual value: '" + string.Join(",", secondDataGrid.GetCellValuesFromAllrowsByColumnName("FirstName")) + "'");
				FrameworkUnitTestAssertion.Assert(firstDataGrid.IsCellEditable(1, "Height", 0, TimeSpan.FromSeconds(5)), "'Height' cell is expected to be in editable mode when hitting tab from 'FirstName' cell where data flow also gets triggered on value change event");
				// The expected text is the decimal formatted with cultureInfo. So 5.1m becomes
				// "5.1" or "5,1", depending on that culture's decimal separator.
				decimal height = 5.1m;
				firstDataGrid.EditCellAndSetValueOnInlineEditGridMode(1, "Height", typeof(decimal), height, 0);
				FrameworkUnitTestAssertion.Assert(secondDataGrid.HasCellsValueMatchedByColumnNameWithWait("Height", new[] { height.ToString(cultureInfo) }), "Second data grid 'Height' string type cell value does not get updated via data flow which gets executed on value change event of first data grid'. Expected value: '5.1' and Actual value: '" + string.Join(",", secondDataGrid.GetCellValuesFromAllrowsByColumnName("Height")) + "'");
				FrameworkUnitTestAssertion.Assert(firstDataGrid.IsCellEditable(1, "IsMarried", 0, TimeSpan.FromSeconds(5)), "'IsMarried' cell is expected to be in editable mode when hitting tab from 'Height' cell where data flow also gets triggered on value change event");
				firstDataGrid.EditCellAndSetValueOnInlineEditGridMode(1, "IsMarried", typeof(bool?), false, 0);
				FrameworkUnitTestAssertion.Assert(secondDataGrid.IsCellValueMatchedWithWait(1, "IsMarried", new[] { "false" }), "Second data grid 'IsMarried' string type cell value does not get updated via data flow which gets executed on value change event of first data grid'. Expected value: 'False' and Actual value: '" + string.Join(",", secondDataGrid.GetCellValuesFromAllrowsByColumnName("IsMarried")) + "'");
				// The last Tab step goes from IsMarried to LastName. That completes DateOfBirth,
				// Age, FirstName, Height, IsMarried, LastName.
				FrameworkUnitTestAssertion.Assert(firstDataGrid.IsCellEditable(1, "LastName", 0, TimeSpan.FromSeconds(5)), "'LastName' cell is expected to be in editable mode when hitting tab from 'IsMarried' cell where data flow also gets triggered on value change event");

			});
		}
	}
}
