/*
 * Selenium browser tests for a dynamic data grid control on run-flow pages, covering single-select
 * behaviour, row selection with add and remove buttons, and info-only display. Each test wraps its
 * steps in an Action<RemoteWebDriver> that WebTestRunner.RunTest executes. The delegate opens a
 * RunFlowPage for one flow id, looks controls up by component id, sets each grid's mode and
 * Culture, drives inputs, and checks results through FrameworkUnitTestAssertion. Where a form is
 * submitted, grids on the next form are fetched again only after WaitForFormSubmit, sometimes
 * under the same component id in a new mode. The two data-flow tests share InfoOnlyModeDataFlow
 * and differ only in the flow they open.
 */
using JaltaTec.UnitTests.Web.PageModels.Controls;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium.Remote;
using System;
using System.Collections.Generic;
using OpenQA.Selenium;
using OpenQA.Selenium.Support.UI;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Form_Controls.List_Controls
{
	[FrameworkUnitTestCategory("Form Controls", "Form List Controls")]
	[TestFixture]
	public partial class SilverDynamicDataGridTest : BaseUnitTest
	{		
		/// <summary>
		/// Sets values in grids of four different modes on one form, submits, and checks that four
		/// single-select grids on the next form show the same Address values.
		/// </summary>
		[Test]
        public void MapValuesFromAllModesToSingleSelectMode()
		{
			// The body runs inside a delegate so the test runner can supply the browser driver and
			// run these steps against it.
			var del = new Action<RemoteWebDriver>((driver) =>
			{
                // Opens the flow by id with the fixture's credentials; every later lookup is
                // scoped to this page object.
                RunFlowPage runFlowPage = new RunFlowPage(driver, "f075ed06-adc9-11e7-9c20-902b34b3b5cb", UserId, Password);
				string singleSelectMode = "single select";
                //User can change the mode because, the flow element is getting created in the presence of control, hence we cannot initialize it with different mode at the beginning
                var dataGridMultiMode = runFlowPage.GetComponentByID<SilverDynamicDataGrid>("ff1d360b-49c1-47fe-b0a5-598dcad792ef").SetDataGridMode(DataGridMode.MultipleSelect);
                // Each grid's mode is set on the page model after lookup, so its reads and
                // selections use that mode's behaviour.
                var dataGridInlineEditMode = runFlowPage.GetComponentByID<SilverDynamicDataGrid>("6e609e75-ffdc-4ec3-ba56-084d7878f1d4").SetDataGridMode(DataGridMode.InlineEdit);
                var dataGridPropertyMode = runFlowPage.GetComponentByID<SilverDynamicDataGrid>("800582fc-2092-45b8-b2ea-915b60c064db").SetDataGridMode(DataGridMode.PropertyGridEdit);
                var dataGridOutputAllMode = runFlowPage.GetComponentByID<SilverDynamicDataGrid>("3cf9e237-ae5e-47b5-b4f4-884212b004bd").SetDataGridMode(DataGridMode.OutputAll);

				// The submit button is looked up before any rows are selected, so clicking it is
				// the only step between setting the selections and the form change.
				var submitButton = runFlowPage.GetComponentByID<SilverButton>("21245d66-9ff4-44dc-bf29-0b35bfbd1bff");
				// Culture is set on every grid before it is read, so values are read and compared
				// under the fixture's culture.
				dataGridMultiMode.Culture = this.Culture;
				dataGridInlineEditMode.Culture = this.Culture;
				dataGridPropertyMode.Culture = this.Culture;
				dataGridOutputAllMode.Culture = this.Culture;
				// Each grid must report loaded before rows are selected; otherwise the selections
				// below could act on an empty or half-built grid.
				FrameworkUnitTestAssertion.Assert(dataGridMultiMode.IsLoaded, $"Fail: Data grid as multiSelectMode is not loaded on form load");
				FrameworkUnitTestAssertion.Assert(dataGridInlineEditMode.IsLoaded, $"Fail: Data grid as inlineEditMode is not loaded on form load");
				FrameworkUnitTestAssertion.Assert(dataGridPropertyMode.IsLoaded, $"Fail: Data grid as propertyGridMode is not loaded on form load");
				FrameworkUnitTestAssertion.Assert(dataGridOutputAllMode.IsLoaded, $"Fail: Data grid as outputAllMode is not loaded on form load");

				// All rows of the multi-select grid and row 2 of the property grid are selected
				// before submit, so the submitted form carries these selections.
				dataGridMultiMode.SelectAllRows();
				dataGridPropertyMode.SelectRow(2);
				submitButton.Click();
				// Lookups below must wait for the submit to finish; if they ran earlier they could
				// resolve components on the form being left.
				runFlowPage.WaitForFormSubmit();
				var resultLabel = runFlowPage.GetComponentByID<SilverLabel>("107d5ec2-faca-4029-93c1-e265536fe1bb");
                
	            // Same component id as the multi-select grid above, fetched again after submit and
	            // now treated as single select.
	            var singleSelectDataGrid0 = runFlowPage.GetComponentByID<SilverDynamicDataGrid>("ff1d360b-49c1-47fe-b0a5-598dcad792ef").SetDataGridMode(DataGridMode.SingleSelect);
	            var singleSelectDataGrid1 = runFlowPage.GetComponentByID<SilverDynamicDataGrid>("cdfe2aae-3284-48a6-bd35-e6501d2ccd1a").SetDataGridMode(DataGridMode.SingleSelect);
	            var singleSelectDataGrid2 = runFlowPage.GetComponentByID<SilverDynamicDataGrid>("f8ce784d-eac2-4f8d-b704-8ad59b37d651").SetDataGridMode(DataGridMode.SingleSelect);
	            var singleSelectDataGrid3 = runFlowPage.GetComponentByID<SilverDynamicDataGrid>("5b52b8e1-1e5f-4a7f-85c0-7b77aa52f930").SetDataGridMode(DataGridMode.SingleSelect);

                // Culture is set again because these are new page-model objects, not the ones
                // configured before submit.
                singleSelectDataGrid0.Culture = Culture;
				singleSelectDataGrid1.Culture = Culture;
				singleSelectDataGrid2.Culture = Culture;
				singleSelectDataGrid3.Culture = Culture;
                // All four grids are checked as loaded before their cell values are compared.
                FrameworkUnitTestAssertion.Assert(singleSelectDataGrid0.IsLoaded, $"Fail: Data grid as is not loaded on form load");
                FrameworkUnitTestAssertion.Assert(singleSelectDataGrid1.IsLoaded, $"Fail: Data grid as is not loaded on form load");
                FrameworkUnitTestAssertion.Assert(singleSelectDataGrid2.IsLoaded, $"Fail: Data grid as is not loaded on form load");
                FrameworkUnitTestAssertion.Assert(singleSelectDataGrid3.IsLoaded, $"Fail: Data grid as is not loaded on form load");
                // Passes if the Address column matches the three expected values within a wait of
                // 10; grid 0 stands for the multi-select source.
                FrameworkUnitTestAssertion.Assert(singleSelectDataGrid0.HasCellsValueMatchedByColumnNameWithWait("Address", new[] { "Washington", "Mumbai", "Chennai" }, 10),$"Data Grid: Unable to mapped values from multi select mode to {singleSelectMode} mode");
                // Grid 3 is checked against the output-all source, so the assertion order differs
                // from the grid numbering, and each message names the source mode of the grid it
                // checks.
                FrameworkUnitTestAssertion.Assert(singleSelectDataGrid3.HasCellsValueMatchedByColumnNameWithWait("Address", new[] { "Washington", "Mumbai", "Chennai" }, 10), $"Data Grid: Unable to mapped values from output all mode to {singleSelectMode} mode");
                // Grid 1 is paired with the inline-edit source in its failure message.
                FrameworkUnitTestAssertion.Assert(singleSelectDataGrid1.HasCellsValueMatchedByColumnNameWithWait("Address", new[] { "Washington", "Mumbai", "Chennai" }, 10), $"Data Grid: Unable to mapped values from inline edit mode to {singleSelectMode} mode");
				// Grid 2 is paired with the property-grid source in its failure message.
				FrameworkUnitTestAssertion.Assert(singleSelectDataGrid2.HasCellsValueMatchedByColumnNameWithWait("Address", new[] { "Washington", "Mumbai", "Chennai" }, 10), $"Data Grid: Unable to mapped values from property grid mode to {singleSelectMode} mode");
			});

			// Runs the delegate through the shared test runner, which owns the driver for the
			// test's lifetime.
			WebTestRunner.RunTest(del);
		}
			
		/// <summary>
		/// Checks that a single-select grid picks its default row from flow input and follows
		/// selection changes driven by a check box list and a radio button list, including after
		/// rows are removed.
		/// </summary>
		[Test]
        public void SingleSelectSelectDeafultItems()
		{
			var del = new Action<RemoteWebDriver>((driver) =>
			{
                // This flow needs credentials; the lookups below depend on the page having loaded
                // under them.
                RunFlowPage runFlowPage = new RunFlowPage(driver, "a6414497-b34c-11e7-9c21-902b34b3b5cb",UserId,Password);
                //User can change the mode because, the flow element is getting created in the presence of control, hence we cannot initialize it with different mode at the beginning
                var dataGrid1 = runFlowPage.GetComponentByID<SilverDynamicDataGrid>("71ad354b-0253-4237-a7fa-d1d8ec27154a").SetDataGridMode(DataGridMode.SingleSelect);
                var dataGrid2 = runFlowPage.GetComponentByID<SilverDynamicDataGrid>("878647b5-d859-49c7-9a1f-f0d465a07e83").SetDataGridMode(DataGridMode.SingleSelect);
                // The check box list fills the second grid and the radio list picks its selected
                // row, both through data flows.
                var checkBoxList = runFlowPage.GetComponentByID<SilverCheckBoxList>("44f26cc3-73ef-4d7e-945b-517ad5d854ef");
                var radioButtonList = runFlowPage.GetComponentByID<SilverRadioButtonList>("d6a056f4-36bb-44a6-8541-d2c3387f7c5d");
                // Only the remove button is used in this test; the add button is looked up
                // alongside it.
                var dataGridAddButton = runFlowPage.GetComponentByID<SilverDynamicDataGridAddButton>("999d70e4-a2c9-4da0-9f5e-6a0d2adad63d");
                var dataGridRemoveButton = runFlowPage.GetComponentByID<SilverDynamicDataGridRemoveButton>("49dcb55c-02c1-45ef-84dd-e329dc5c866a");

				// Only the two grids get a culture; the lists and buttons are driven by item text
				// or clicks.
				dataGrid1.Culture = Culture;
				dataGrid2.Culture = Culture;

                //Default item selected, Access Type data grid which use single select mode
                FrameworkUnitTestAssertion.Assert(dataGrid1.HasRowSelected(2) ,$"Single Select: select default items not working via flow input for 'Account Type' data grid");

				//value changed flow testing
				checkBoxList.Selected = new[] { "James Bond", "Ravi Mehta", "Nikhil Rao", "Arjun Patil" };
				// Checking four entries should make the second grid grow to four rows within 5
				// seconds through the value-changed flow.
				FrameworkUnitTestAssertion.Assert(dataGrid2.TotalRowCountWithWait(4, TimeSpan.FromSeconds(5)), $"Single Select: Data flow not working on data grid on value changed event of check box list control");

				//value changed flow sequence testing
				radioButtonList.SelectedItem = "Ravi Mehta";
                // The selected row follows the picked entry's position in the checked list: the
                // second of the four checked entries gives row 2, and the fourth gives row 4.
                FrameworkUnitTestAssertion.Assert(dataGrid2.HasRowSelectedWithWait(2),$"Single Select: select default items not working on data grid, unable to select row on data grid via data flow");
				// Picking a different entry moves the selection, so row 4 must become the selected
				// row.
				radioButtonList.SelectedItem = "Arjun Patil";
                FrameworkUnitTestAssertion.Assert(dataGrid2.HasRowSelectedWithWait(4), $"Single Select: select default items not working on data grid, unable to select row on data grid via data flow");

				// Removes the currently selected row (row 4), leaving three rows.
				dataGridRemoveButton.Click();
                // The failure message reads the live row count so a wrong value is reported as
                // seen.
                FrameworkUnitTestAssertion.Assert(dataGrid2.TotalRowCountWithWait(3,TimeSpan.FromSeconds(5)), $"Clicking on the remove button does not remove row from the data grid which gets updated via two data flows. Expected row count :'3' but getting: '{dataGrid2.TotalRowCount()}'");

				//value changed flow sequence testing
				radioButtonList.SelectedItem = "Nikhil Rao";
				// With row 4 gone, the third checked entry is now at row 3 and must be selected
				// there.
				FrameworkUnitTestAssertion.Assert(dataGrid2.HasRowSelectedWithWait(3), $"Single Select: Unable to select row on data grid via data flow");

				// The second removal takes out row 3, leaving two rows.
				dataGridRemoveButton.Click();
				// Row count must fall to 2 within 5 seconds after the second removal.
				FrameworkUnitTestAssertion.Assert(dataGrid2.TotalRowCountWithWait(2, TimeSpan.FromSeconds(5)), $"Clicking on the remove button does not remove row from the data grid for the second time which gets updated via two data flows. Expected row count :'2' but getting: '{dataGrid2.TotalRowCount()}'");

				//value changed flow sequence testing
				radioButtonList.SelectedItem = "James Bond";
				// The first checked entry is still at row 1, so selecting it through the flow must
				// select row 1.
				FrameworkUnitTestAssertion.Assert(dataGrid2.HasRowSelectedWithWait(1), $"Single Select: select default items not working on data grid, unable to select row on data grid via data flow");

				// Selecting through the flow must not bring removed rows back, so the count must
				// still be 2 after a short 2-second wait.
				FrameworkUnitTestAssertion.Assert(dataGrid2.TotalRowCountWithWait(2, TimeSpan.FromSeconds(2)), $"Data is repopulated even after removing it from 'Data grid remove button' if selected item via data flow. Expected row count :'2' but getting: '{dataGrid2.TotalRowCount()}'");
			});

			// Hands the delegate to the runner, which executes it with a live driver.
			WebTestRunner.RunTest(del);
		}

		/// <summary>
		/// Moves rows from a parent grid to a child grid with an add button and deletes rows with a
		/// remove button, checking counts and which parent row is selected after each step.
		/// </summary>
		[Test]
		public void RowSelectionTest()
		{
			var del = new Action<RemoteWebDriver>((driver) =>
			{
                // This flow is opened without credentials, and the spinner wait below must finish
                // before any grid is read.
                RunFlowPage runFlowPage = new RunFlowPage(driver, "12898b26-9d60-11e9-a3a4-902b34bb47a3");
                // Initial row counts are read without a wait, so the page must be idle first.
                runFlowPage.WaitUntilSpinnerGone();
				// Both grids are handled in output-all mode for this test.
				var parentDataGrid = runFlowPage.GetComponentByID<SilverDynamicDataGrid>("8b366d83-fae4-42b3-ae35-abe51b89adfa").SetDataGridMode(DataGridMode.OutputAll);
				var childDataGrid = runFlowPage.GetComponentByID<SilverDynamicDataGrid>("3cf948f9-9102-4eac-a875-f41d5aeb41e2").SetDataGridMode(DataGridMode.OutputAll);
                var addButton = runFlowPage.GetComponentByID<SilverEventButton>("376fb07d-7bba-46bd-8d55-987d41dd59e5");
                var dataGridRemoveButton = runFlowPage.GetComponentByID<SilverDynamicDataGridRemoveButton>("50b39e8d-1e66-4ce8-a0dc-4bc9ea6aff5c");

				// The three names are looked up by row text in the parent grid.
				parentDataGrid.Culture = Culture;
				childDataGrid.Culture = Culture;
				string userName = "Kabir", userName2 = "Tarun", userName3 = "Dev";
				// At load the parent holds five rows, the child none, and row 1 of the parent is
				// selected.
				FrameworkUnitTestAssertion.Assert(parentDataGrid.TotalRowCount() == 5, $"Fail: Data row count on parent data grid is not matched. Expected: '5' and Actual: '{parentDataGrid.TotalRowCount()}'");
				FrameworkUnitTestAssertion.Assert(childDataGrid.TotalRowCount() == 0, $"Fail: Data row count on child data grid is not matched. Expected: '0' and Actual: '{childDataGrid.TotalRowCount()}'");
				FrameworkUnitTestAssertion.Assert(parentDataGrid.HasRowSelected(1),$"Fail: First row of parentDataGrid does not selected on form load");
				
				//click on any row to selected it
				parentDataGrid.SelectRow(userName);
				// The first name sits in row 5 of the parent, so clicking it must select row 5.
				FrameworkUnitTestAssertion.Assert(parentDataGrid.HasRowSelected(5), $"Fail: Last row of parentDataGrid does not selected on after click on it.");
				//add selected data from parent data grid to child data grid
				addButton.Click();
				//assertion to check add button working on parentDataGrid
				FrameworkUnitTestAssertion.Assert(childDataGrid.TotalRowCountWithWait(1, TimeSpan.FromSeconds(5)), $"Fail: Data row count on child data grid does not matched after adding data from parent data grid. Expected: '1' and Actual: {childDataGrid.TotalRowCount()}");
				//parentDataGrid selects first row as default row after removing it from dynamic data grid
				FrameworkUnitTestAssertion.Assert(parentDataGrid.HasRowSelected(1), $"Fail: First row of parentDataGrid does not selected after remove selected data from parent data grid");
				// After moving one row to the child the parent holds 4 rows, and the selection has
				// returned to row 1.
				FrameworkUnitTestAssertion.Assert((parentDataGrid.TotalRowCount()) == 4, $"Fail: Data row count on parent data grid is not matched. Expected: '4' and Actual: '{parentDataGrid.TotalRowCount()}'");

				// The second name is now in row 4, the last of the four remaining rows.
				parentDataGrid.SelectRow(userName2);
				FrameworkUnitTestAssertion.Assert(parentDataGrid.HasRowSelected(4), $"Fail: Last row of parentDataGrid does not selected on after click on it.");
				//remove selected data 
				dataGridRemoveButton.Click();
				// Removing the selected row leaves 3 parent rows within 5 seconds.
				FrameworkUnitTestAssertion.Assert(parentDataGrid.TotalRowCountWithWait(3, TimeSpan.FromSeconds(5)), $"Fail: Data row count on parent data grid does not matched after removing data from data grid remove button. Expected: '3' and Actual: {parentDataGrid.TotalRowCount()}");
				// After removing the last row the selection is expected on row 3, the new last
				// row.
				FrameworkUnitTestAssertion.Assert(parentDataGrid.HasRowSelected(3), $"Fail: First row of parentDataGrid does not selected after remove selected data from data grid button");

				// Selects the third name and adds it, so the child should reach 2 rows.
				parentDataGrid.SelectRow(userName3);
				//add selected data from parent data grid to child data grid
				addButton.Click();
				// Waiting on the child count also gives the parent time to update before its
				// selection is read.
				FrameworkUnitTestAssertion.Assert(childDataGrid.TotalRowCountWithWait(2, TimeSpan.FromSeconds(5)), $"Fail: Data row count on child data grid does not matched after adding data from parent data grid. Expected: '2' and Actual: {childDataGrid.TotalRowCount()}");
				// After the row is moved out, the parent's selection must be back on row 1.
				FrameworkUnitTestAssertion.Assert(parentDataGrid.HasRowSelected(1), $"Fail: First row of parentDataGrid does not selected after remove first row from parent data grid");
			});

			// Executes the delegate through the shared runner.
			WebTestRunner.RunTest(del);
		}

		/// <summary>
		/// Selects all rows in two multi-select grids, submits, and checks that info-only grids
		/// with the same ids on the next form show the same row counts.
		/// </summary>
		[Test]
		public void InfoOnlyModeDataConsumeAndDataProduceTest()
		{
			var del = new Action<RemoteWebDriver>((driver) =>
			{
				// Opens the flow with the fixture's credentials.
				RunFlowPage runFlowPage = new RunFlowPage(driver, "7336083d-ae57-11e7-9c20-902b34b3b5cb", UserId, Password);
				// The first grid must load with 2 rows; all of them are then selected so they are
				// carried by the submit.
				var dataGridMultiMode = runFlowPage.GetComponentByID<SilverDynamicDataGrid>("649e502d-c412-4dd7-abd7-a0ebc6de7c28").SetDataGridMode(DataGridMode.MultipleSelect);
				dataGridMultiMode.Culture = this.Culture;
				FrameworkUnitTestAssertion.Assert(dataGridMultiMode.IsLoaded, $"Fail: Data grid is not loaded on form load");
				int actualRowCountMulti = dataGridMultiMode.TotalRowCount();
                FrameworkUnitTestAssertion.Assert(actualRowCountMulti == 2, $"Multi Select Mode: Not working with defined data structure, expected row count is '2' and getting {actualRowCountMulti}");
				dataGridMultiMode.SelectAllRows();

				// The second grid is expected to hold 3 rows, all selected before submit.
				var dataGridMulti = runFlowPage.GetComponentByID<SilverDynamicDataGrid>("71ad354b-0253-4237-a7fa-d1d8ec27154a").SetDataGridMode(DataGridMode.MultipleSelect);
				dataGridMulti.Culture = this.Culture;
				FrameworkUnitTestAssertion.Assert(dataGridMulti.IsLoaded, $"Fail: Data grid is not loaded on form load");
				int actualRowMulti = dataGridMulti.TotalRowCount();
				FrameworkUnitTestAssertion.Assert(actualRowMulti == 3, $"Multi Select Mode: Not working with account type, expected row count is '3' and getting {actualRowMulti}");
				dataGridMulti.SelectAllRows();

				var submitButton = runFlowPage.GetComponentByID<SilverButton>("0fd214dd-4eb9-4905-a17b-71f6ebefd194");
				submitButton.Click();
				// Components on the next form are looked up only after the submit has finished.
				runFlowPage.WaitForFormSubmit();
				var resultLabel = runFlowPage.GetComponentByID<SilverLabel>("a9a37a90-c684-4c68-8675-179e3caedfbb");

				// Same id as the first grid, now read in info-only mode; it must show the 2 rows
				// selected before submit.
				var dataGrid = runFlowPage.GetComponentByID<SilverDynamicDataGrid>("649e502d-c412-4dd7-abd7-a0ebc6de7c28").SetDataGridMode(DataGridMode.InfoOnly);
				dataGrid.Culture = Culture;
				FrameworkUnitTestAssertion.Assert(dataGrid.IsLoaded, $"Fail: Data grid is not loaded on form load");
				// The count is read right away without a wait, relying on the loaded check above.
				int actualRowCount = dataGrid.TotalRowCount();
				FrameworkUnitTestAssertion.Assert(actualRowCount == 2, $"Unable to map values on data grid with info only mode for 'Defined Data Structure' expected row count is '2' and getting '{actualRowCount}'");

				// Same id as the second grid, read in info-only mode; it must show the 3 rows
				// selected before submit.
				var dataGridinfoOnlyAccessType = runFlowPage.GetComponentByID<SilverDynamicDataGrid>("71ad354b-0253-4237-a7fa-d1d8ec27154a").SetDataGridMode(DataGridMode.InfoOnly);
				dataGridinfoOnlyAccessType.Culture = Culture;
				FrameworkUnitTestAssertion.Assert(dataGridinfoOnlyAccessType.IsLoaded, $"Fail: Data grid is not loaded on form load");
				int actualRowCount2 = dataGridinfoOnlyAccessType.TotalRowCount();
				FrameworkUnitTestAssertion.Assert(actualRowCount2 == 3, $"Unable to map values on data grid with info only mode for 'Account type' expected row count is '3' and getting '{actualRowCount2}'");
			});

			// Runs the delegate through the shared runner.
			WebTestRunner.RunTest(del);
		}

		/// <summary>
		/// Runs the shared info-only data-flow checks against one flow.
		/// </summary>
		[Test]
		public void InfoOnlyDataFlowTestWithLegacyFormRules()
		{
			var del = new Action<RemoteWebDriver>((driver) =>
			{
				RunFlowPage runFlowPage = new RunFlowPage(driver, "73360873-ae57-11e7-9c20-902b34b3b5cb", UserId, Password);
				// The helper reads one row count at once, so the portal spinner must be gone
				// first.
				runFlowPage.WaitForPortalSpinner();
				InfoOnlyModeDataFlow(runFlowPage);
			});

			// Executes the delegate through the shared runner.
			WebTestRunner.RunTest(del);
		}

		/// <summary>
		/// Runs the same shared checks as the previous test against a different flow, so both flows
		/// must lay out the same component ids.
		/// </summary>
		[Test]
		public void InfoOnlyDataFlowTestWithActiveFormFlows()
		{
			var del = new Action<RemoteWebDriver>((driver) =>
			{
				RunFlowPage runFlowPage = new RunFlowPage(driver, "c0e64787-987b-11ea-9cc6-902b34b3f4ae", UserId, Password);
				// Same spinner wait as the previous test, before the helper's immediate row count.
				runFlowPage.WaitForPortalSpinner();
				InfoOnlyModeDataFlow(runFlowPage);
			});

			// Executes the delegate through the shared runner.
			WebTestRunner.RunTest(del);
		}

		/// <summary>
		/// Checks four info-only grids, each filled by a different trigger: at startup,
		/// automatically, on a value change and on a button event. It expects the page to be
		/// settled, since the first count is read without waiting.
		/// </summary>
		private void InfoOnlyModeDataFlow(RunFlowPage runFlowPage)
		{
			// The startup grid must already hold 5 rows, so its count is read once with no wait.
			var dataGrid = runFlowPage.GetComponentByID<SilverDynamicDataGrid>("649e502d-c412-4dd7-abd7-a0ebc6de7c28").SetDataGridMode(DataGridMode.InfoOnly);
			dataGrid.Culture = Culture;
			FrameworkUnitTestAssertion.Assert(dataGrid.IsLoaded, $"Fail: Data grid which gets data via data flow at startup is not loaded");
			int actualRowCount = dataGrid.TotalRowCount();
			FrameworkUnitTestAssertion.Assert(actualRowCount == 5, $"Data flow not working on data grid with info only mode for 'Run at Startup' scenario, expected row count is '5' and getting '{actualRowCount}'");

			// This grid fills without user input and must reach 3 rows within 2 seconds.
			var dataGrid1 = runFlowPage.GetComponentByID<SilverDynamicDataGrid>("ff1d360b-49c1-47fe-b0a5-598dcad792ef").SetDataGridMode(DataGridMode.InfoOnly);
			dataGrid1.Culture = Culture;
			FrameworkUnitTestAssertion.Assert(dataGrid1.TotalRowCountWithWait(3, TimeSpan.FromSeconds(2)), $"Data flow not working on data grid with info only mode for 'Auto Run' scenario, expected row count is '3' and getting '{dataGrid1.TotalRowCount()}'");

			var checkBoxList = runFlowPage.GetComponentByID<SilverCheckBoxList>("cc80c097-befd-411b-a193-c3bcbc92827e");
			// Checking three entries should fill the value-changed grid with 3 rows.
			checkBoxList.Selected = new[] { "James Bond", "Ravi Mehta", "Arjun Patil" };
			var dataGrid2 = runFlowPage.GetComponentByID<SilverDynamicDataGrid>("800582fc-2092-45b8-b2ea-915b60c064db").SetDataGridMode(DataGridMode.InfoOnly);
			dataGrid2.Culture = Culture;
			// Allows up to 5 seconds for the value-changed flow to finish.
			FrameworkUnitTestAssertion.Assert(dataGrid2.TotalRowCountWithWait(3, TimeSpan.FromSeconds(5)), $"Data flow not working on data grid with info only mode for 'Value changed' event , expected row count is '3' and getting '{dataGrid2.TotalRowCount()}'");

			var submitButton = runFlowPage.GetComponentByID<SilverEventButton>("852d1d77-4f2d-47c1-8cb4-fe1b5d46201a");
			// Clicking the event button starts the flow that fills the last grid.
			submitButton.Click();
			var dataGrid3 = runFlowPage.GetComponentByID<SilverDynamicDataGrid>("3cf9e237-ae5e-47b5-b4f4-884212b004bd").SetDataGridMode(DataGridMode.InfoOnly);
			// The event-driven grid must reach 3 rows within 2 seconds of the click.
			FrameworkUnitTestAssertion.Assert(dataGrid3.TotalRowCountWithWait(3, TimeSpan.FromSeconds(2)), $"Data flow not working on data grid with info only mode for 'triggerd' event by click on event button, expected row count is '3' and getting '{dataGrid3.TotalRowCount()}'");
		}
	}
}
