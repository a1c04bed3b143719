/*
 * Runs browser-driven NUnit tests against data grids on running flow forms, in multiple-select and
 * output-all modes. Each test hands WebTestRunner.RunTest a lambda that gets a driver, opens a
 * flow through RunFlowPage and looks up controls by component ID. The tests then drive checkbox
 * lists, buttons and row clicks and assert row counts, selections and cell values. The data-flow
 * and validation tests come in pairs, one per flow ID, that share a private helper once the portal
 * spinner has cleared. Every grid gets the shared Culture before it is read, and the flows log in
 * with the shared UserId and Password.
 */
using NUnit.Framework;

using OpenQA.Selenium.Remote;

using System;

using JaltaTec.UnitTests.Web.PageModels.Controls;

using TorveNor.Utilities.FrameworkUnitTests;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Form_Controls.List_Controls
{

	public partial class SilverDynamicDataGridTest : BaseUnitTest
	{
		/// <summary>
		/// Checks default row selection in multiple-select mode from three sources: flow input, the
		/// select-all option, and values that arrive from checkbox lists.
		/// </summary>
		[Test]
		public void MultiSelectSelectDeafultItems()
		{
			WebTestRunner.RunTest(
				driver =>
				{
					var runFlowPage = new RunFlowPage(driver, "f7e9de38-b3d5-11e7-9c21-902b34b3b5cb", UserId, Password);
					// SetDataGridMode is chained onto the lookup, and its result is kept as the
					// grid handle that all later calls use.
					var dataGrid = runFlowPage.GetComponentByID<SilverDynamicDataGrid>("71ad354b-0253-4237-a7fa-d1d8ec27154a").SetDataGridMode(DataGridMode.MultipleSelect);

					var dataGrid2 = runFlowPage.GetComponentByID<SilverDynamicDataGrid>("0c8cd6ab-129c-4daf-80ed-217bf46fcdf0").SetDataGridMode(DataGridMode.MultipleSelect);

					var dataGrid3 = runFlowPage.GetComponentByID<SilverDynamicDataGrid>("878647b5-d859-49c7-9a1f-f0d465a07e83").SetDataGridMode(DataGridMode.MultipleSelect);

					var checkBoxList = runFlowPage.GetComponentByID<SilverCheckBoxList>("44f26cc3-73ef-4d7e-945b-517ad5d854ef");
					var checkBoxList2 = runFlowPage.GetComponentByID<SilverCheckBoxList>("2e7b2d83-cd7e-40ff-99ac-ab4dfc552d1f");
					// Culture is set on each grid before any reads, so the values the grids return
					// are interpreted in the test culture.
					dataGrid.Culture = Culture;
					dataGrid2.Culture = Culture;
					dataGrid3.Culture = Culture;
					FrameworkUnitTestAssertion.Assert(dataGrid.IsLoaded, "Fail: Data grid is not loaded on form load");
					FrameworkUnitTestAssertion.Assert(dataGrid2.IsLoaded, "Fail: Data grid is not loaded on form load");
					FrameworkUnitTestAssertion.Assert(dataGrid3.IsLoaded, "Fail: Data grid is not loaded on form load");


					//Default input is row with ids: 2 and 3
					FrameworkUnitTestAssertion.Assert(dataGrid.HasMultipleRowsSelected(new[] {2,3}), "Multi Select: select default items not working via flow input for 'Account Type' data grid");


					//Data grid1 with Select all option as true
					FrameworkUnitTestAssertion.Assert(dataGrid2.GetSelectedRowsCount() == 5, "Multi Select: 'Select All Rows' option not working on data grid");
					// With all five rows selected by the select-all option, the header checkbox is
					// expected to show checked.
					FrameworkUnitTestAssertion.Assert(dataGrid2.IsHeaderCheckBoxIsChecked(), "Multi Select: Header checkbox is not selected, when all rows are selected. ");
					// SelectRow toggles an already selected row. Here it deselects row 3, so the
					// count drops from 5 to 4 and the header checkbox clears.
					dataGrid2.SelectRow(3);
					FrameworkUnitTestAssertion.Assert(dataGrid2.GetSelectedRowsCount() == 4, "Multi Select: Selected row count does not match on grid which has 'Select All' as true after deselecting one row");
					FrameworkUnitTestAssertion.Assert(!dataGrid2.IsHeaderCheckBoxIsChecked(), "Multi Select: Header checkbox is still selected,when all rows are not selected.");

					// A second click on row 3 selects it again. The count is polled for up to five
					// seconds until it returns to 5.
					dataGrid2.SelectRow(3);
					FrameworkUnitTestAssertion.Assert(dataGrid2.MatchSelectedRowsCountWithWait(5,TimeSpan.FromSeconds(5)), "Multi Select: Selected row count does not match on grid after deselecting the row and selecting again");
					FrameworkUnitTestAssertion.Assert(dataGrid2.IsHeaderCheckBoxIsChecked(), "Multi Select: Header checkbox is not selected, when all rows are selected.");

					// A third click deselects row 3 again, so the expected selection is exactly
					// rows 1, 2, 4 and 5.
					dataGrid2.SelectRow(3);
					FrameworkUnitTestAssertion.Assert(dataGrid2.GetSelectedRowsCount() == 4, "Multi Select: Selected row count does not match on grid which has 'Select All' as true after deselecting one row");
					FrameworkUnitTestAssertion.Assert(dataGrid2.HasMultipleRowsSelected(new[] { 1, 2, 4, 5 }), "Rows with ids '1' , '2', '4' and '5' are displayed as selected after deslecting row id 3 only on the multi select data grid which has select all rows as true");


					//Data flow on Value changed event
					checkBoxList.Selected = new string[] { "James Bond", "Omar Reyes", "Lena Fischer", "Tomas Novak" };
					// Setting the first list fires its value-changed flow, which loads dataGrid3.
					// The wait polls up to five seconds for four rows, one for each name selected.
					FrameworkUnitTestAssertion.Assert(dataGrid3.TotalRowCountWithWait(4,TimeSpan.FromSeconds(5)), "Multi Select: Data flow not working on data grid on value changed event of check box list control");

					// Two names in the second list are expected to select rows 2 and 3 of
					// dataGrid3.
					checkBoxList2.Selected = new string[] { "Omar Reyes", "Lena Fischer" };
					FrameworkUnitTestAssertion.Assert(dataGrid3.HasMultipleRowsSelected(new[] { 2, 3 }), "Multi Select: select default items not working on data grid, unable to select row on data grod via data flow");

					// The check still expects rows 2 and 3 after this assignment. So choosing one
					// more name must add row 4 to the grid's selection without clearing the rows
					// chosen before.
					checkBoxList2.Selected = new string[] { "Tomas Novak" };
					FrameworkUnitTestAssertion.Assert(dataGrid3.HasMultipleRowsSelected(new[] {2,3,4}), "Multi Select: select default items not working on data grid, unable to select row on data grod via data flow");

				});

		}

		/// <summary>
		/// Checks that an output-all grid hands its selected row to the next form on submit, and to
		/// a sub-dialog form through a sub-flow button.
		/// </summary>
		[Test]
		public void OutputAllModeDataConsumeAndDataProduceTest()
		{

			WebTestRunner.RunTest(
				driver =>
				{
					var runFlowPage = new RunFlowPage(driver, "cd3f1683-ad9c-11e7-9c20-902b34b3b5cb", UserId, Password);
					var producerDataGrid = runFlowPage.GetComponentByID<SilverDynamicDataGrid>("649e502d-c412-4dd7-abd7-a0ebc6de7c28").SetDataGridMode(DataGridMode.OutputAll);
					producerDataGrid.Culture = Culture;
					FrameworkUnitTestAssertion.Assert(producerDataGrid.IsLoaded, "Fail: Data grid is not loaded on form load");
					// The producer grid loads from a defined data structure and must hold exactly
					// 2 rows before a row is chosen.
					int noOfrows = producerDataGrid.TotalRowCount();
					FrameworkUnitTestAssertion.Assert(noOfrows == 2, $"Output All: Not working with defined data structure, expected row count is '2' and getting {noOfrows}");

					//selecting one row in producer form to pass value to comsumer form
					producerDataGrid.SelectRow(2);

					var dataGridOnFrom = runFlowPage.GetComponentByID<SilverDynamicDataGrid>("71ad354b-0253-4237-a7fa-d1d8ec27154a").SetDataGridMode(DataGridMode.OutputAll);
					dataGridOnFrom.Culture = Culture;
					FrameworkUnitTestAssertion.Assert(dataGridOnFrom.IsLoaded, "Fail: Data grid is not loaded on form load");
					int noOfRows = dataGridOnFrom.TotalRowCount();
					FrameworkUnitTestAssertion.Assert(noOfRows == 3, $"Output All: Not working with account type, expected row count is '3' and getting {noOfRows}");

					//submiting form
					var button = runFlowPage.GetComponentByID<SilverButton>("0fd214dd-4eb9-4905-a17b-71f6ebefd194");
					// The selection on the producer grid must be made before this click, because
					// the submit passes the selected row on to the next form.
					button.Click();

					// Controls are looked up only after the submit has finished, since the grids
					// read below belong to the page shown after submission.
					runFlowPage.WaitForFormSubmit();

					//Page after form submition mapping selected row to data grid
					var label = runFlowPage.GetComponentByID<SilverLabel>("111ddcef-ee45-49a6-bdc1-9617baa84c53");

					// The same component ID is looked up again rather than reusing
					// producerDataGrid. On the new page it is expected to hold only the one row
					// passed through, whose Address cell is checked.
					var dataGridDefinedDataStruct = runFlowPage.GetComponentByID<SilverDynamicDataGrid>("649e502d-c412-4dd7-abd7-a0ebc6de7c28").SetDataGridMode(DataGridMode.OutputAll);
					dataGridDefinedDataStruct.Culture = Culture;
					FrameworkUnitTestAssertion.Assert(dataGridDefinedDataStruct.IsLoaded, "Fail: Data grid is not loaded on form load");
					int definedRows = dataGridDefinedDataStruct.TotalRowCount();
					FrameworkUnitTestAssertion.Assert(definedRows == 1, $"Unable to map selected row values on data grid with output all mode for 'Defined Data Structure' expected row count is '1' and getting '{definedRows}'");
					FrameworkUnitTestAssertion.Assert(dataGridDefinedDataStruct.IsCellValueMatched(1, "Address", new string[] { "Banglore" }), "Data on grid does not match. Selected row is not passed as ouput on second form. Expected value is 'Banglore' for 'Address' column.");



					var dataGrid = runFlowPage.GetComponentByID<SilverDynamicDataGrid>("71ad354b-0253-4237-a7fa-d1d8ec27154a").SetDataGridMode(DataGridMode.OutputAll);
					dataGrid.Culture = Culture;
					FrameworkUnitTestAssertion.Assert(dataGrid.IsLoaded, "Fail: Data grid is not loaded on form load");
					int totalRows = dataGrid.TotalRowCount();
					FrameworkUnitTestAssertion.Assert(totalRows == 3, $"Unable to map values on data grid with output all mode for 'Account type' expected row count is '3' and getting '{totalRows}'");

					// The sub-flow button is fetched first, and row 2 is selected before the
					// click, so the sub-dialog form receives that row.
					var subDialogFormButton = runFlowPage.GetComponentByID<SilverSubDataFlowButton>("671a6490-dba3-4328-8d34-25827d833279");
					dataGrid.SelectRow(2);
					subDialogFormButton.Click();



					// Waits for the sub-dialog form before its grid is looked up.
					runFlowPage.WaitForFormSubmit();

					var subDialogFormDataGrid = runFlowPage.GetComponentByID<SilverDynamicDataGrid>("3f19d50a-ec8b-4b6f-825e-a050584c2460");
					
					//Mapping selected row to data grid
					subDialogFormDataGrid.Culture = Culture;
					// The message's interpolated count is evaluated after TotalRowCountWithWait
					// returns, because C# evaluates arguments left to right. So it reports the
					// count left at the end of the wait.
					FrameworkUnitTestAssertion.Assert(subDialogFormDataGrid.TotalRowCountWithWait(1,TimeSpan.FromSeconds(5)), $"Row count on the data grid on sub dialog form does not match which is mapped to the selected row from output all grid. Expected is '1' and getting '{subDialogFormDataGrid.TotalRowCount()}'");
					FrameworkUnitTestAssertion.Assert(subDialogFormDataGrid.IsCellValueMatched(1, "AccountID", new string[] { "DESIGNER ACCOUNT" }), "Data on grid does not match. Selected row is not passed as ouput on sub-dialog form. Expected value is 'DESIGNER ACCOUNT' for 'AccountID' column.");



				});
		}

		/// <summary>
		/// Runs the shared output-all data-flow scenario on the flow whose form uses legacy form
		/// rules.
		/// </summary>
		[Test]
		public void OutputAllModeDataFlowTestWithLegacyFormRules() //Output all flow test on all data grids
		{
			WebTestRunner.RunTest(
				driver =>
				{
					var runFlowPage = new RunFlowPage(driver, "cd3f16a7-ad9c-11e7-9c20-902b34b3b5cb", UserId, Password);
					// The spinner wait comes before the helper because the helper reads the first
					// grid's row count without polling.
					runFlowPage.WaitForPortalSpinner();
					OutputAllModeDataFlow(runFlowPage);
				});
		}

		/// <summary>
		/// Runs the same data-flow scenario as the legacy test, but on the flow built with active
		/// form flows, so the two behaviours can be compared.
		/// </summary>
		[Test]
		public void OutputAllModeDataFlowTestWithActiveFormFlows()
		{
			WebTestRunner.RunTest(
				driver =>
				{
					var runFlowPage = new RunFlowPage(driver, "3d7d54af-9884-11ea-9cc6-902b34b3f4ae", UserId, Password);
					runFlowPage.WaitForPortalSpinner();
					OutputAllModeDataFlow(runFlowPage);
				});
		}

		/// <summary>
		/// Walks one page through the ways data reaches output-all grids: run at startup, auto run,
		/// a checkbox value change, an event button, and selecting a row in another grid. Each step
		/// depends on controls loaded by the steps before it.
		/// </summary>
		private void OutputAllModeDataFlow(RunFlowPage runFlowPage)
		{
			var firstDataGrid = runFlowPage.GetComponentByID<SilverDynamicDataGrid>("649e502d-c412-4dd7-abd7-a0ebc6de7c28").SetDataGridMode(DataGridMode.OutputAll);
			firstDataGrid.Culture = Culture;
			FrameworkUnitTestAssertion.Assert(firstDataGrid.IsLoaded, "Fail: Data grid which gets data via data flow at startup is not loaded");
			// The startup grid is read immediately, with no wait, and must already have 5 rows.
			int row = firstDataGrid.TotalRowCount();
			FrameworkUnitTestAssertion.Assert(row == 5, $"Data flow not working on data grid with output all mode for 'Run at Startup' scenario, expected row count is '5' and getting '{row}'");

			var secondDataGrid = runFlowPage.GetComponentByID<SilverDynamicDataGrid>("ff1d360b-49c1-47fe-b0a5-598dcad792ef").SetDataGridMode(DataGridMode.OutputAll);
			secondDataGrid.Culture = Culture;
			// The auto-run grid may fill after the page loads, so its count is polled for up to
			// four seconds until it reaches 3.
			FrameworkUnitTestAssertion.Assert(secondDataGrid.TotalRowCountWithWait(3,TimeSpan.FromSeconds(4)), $"Data flow not working on data grid with output all mode for 'Auto Run' scenario, expected row count is '3' and getting '{secondDataGrid.TotalRowCount()}'");

			var thirdDataGrid = runFlowPage.GetComponentByID<SilverCheckBoxList>("cc80c097-befd-411b-a193-c3bcbc92827e");
			// Despite its name, thirdDataGrid is a checkbox list. Selecting three names here is
			// what triggers the value-changed flow that fills fourthDataGrid.
			thirdDataGrid.Selected = new string[] { "James Bond", "Omar Reyes","Tomas Novak" };
			FrameworkUnitTestAssertion.Assert(thirdDataGrid.HasSelectedCheckBoxes(new string[] { "James Bond", "Omar Reyes", "Tomas Novak" }), "Fail: checkBox does not have correct selected value.");

			var fourthDataGrid = runFlowPage.GetComponentByID<SilverDynamicDataGrid>("800582fc-2092-45b8-b2ea-915b60c064db").SetDataGridMode(DataGridMode.OutputAll);
			fourthDataGrid.Culture = Culture;
			// This wait is the longest in the file, at up to 20 seconds, for the grid filled by
			// the value-changed flow to reach 3 rows.
			FrameworkUnitTestAssertion.Assert(fourthDataGrid.TotalRowCountWithWait(3, TimeSpan.FromSeconds(20)), $"Data flow not working on data grid with multi select mode for 'Value changed' event , expected row count is '3' and getting '{fourthDataGrid.TotalRowCount()}'");

			var button = runFlowPage.GetComponentByID<SilverEventButton>("852d1d77-4f2d-47c1-8cb4-fe1b5d46201a");
			// Clicking the event button triggers the flow that fills fifthDataGrid, which is then
			// polled for 3 rows.
			button.Click();
			var fifthDataGrid = runFlowPage.GetComponentByID<SilverDynamicDataGrid>("3cf9e237-ae5e-47b5-b4f4-884212b004bd").SetDataGridMode(DataGridMode.OutputAll);
			fifthDataGrid.Culture = Culture;
			FrameworkUnitTestAssertion.Assert(fifthDataGrid.TotalRowCountWithWait(3,TimeSpan.FromSeconds(5)), $"Data flow not working on data grid with output all mode for 'triggerd' event by click on event button, expected row count is '3' and getting '{fifthDataGrid.TotalRowCount()}'");

			// sixthDataGrid is looked up and given its culture before the row is selected, so it
			// is ready to be polled once the row-selection flow runs.
			var sixthDataGrid = runFlowPage.GetComponentByID<SilverDynamicDataGrid>("17fb820a-eff1-488c-8502-55bd1b8155a9").SetDataGridMode(DataGridMode.OutputAll);
			sixthDataGrid.Culture = Culture;
			fourthDataGrid.SelectRow(2);
			///To check row row count, Selected row passed to 'Full Name' data grid shold be 1

			FrameworkUnitTestAssertion.Assert(sixthDataGrid.TotalRowCountWithWait(1,TimeSpan.FromSeconds(5)), $"Data flow not working on row selection of output all mode data grid, expected row count is '1' and getting '{sixthDataGrid.TotalRowCount()}'");
			// The cell check also waits, because the FullName value may arrive after the row count
			// is already correct.
			FrameworkUnitTestAssertion.Assert(sixthDataGrid.IsCellValueMatchedWithWait(1, "FullName", new string[] { "Omar Reyes" } ), "Data flow not working on row selection of output all mode data grid, unable to map values on data grid with output all mode expected value is 'Omar Reyes' for 'FullName' column of first row");

		}

		/// <summary>
		/// Runs the shared output-all validation scenario on the flow that uses legacy form rules,
		/// after the portal spinner has cleared.
		/// </summary>
		[Test]
		public void OutputAllModeValidationTestWithLegacyFormRules() //Output all Validation test on all data grids
		{
			WebTestRunner.RunTest(
				driver =>
				{
					var runFlowPage = new RunFlowPage(driver, "cd3f161c-ad9c-11e7-9c20-902b34b3b5cb", UserId, Password);
					runFlowPage.WaitForPortalSpinner();
					OutputAllModeValidationRule(runFlowPage);
				});
		}

		/// <summary>
		/// The active-form-flows counterpart of the validation test. It passes its own flow's page
		/// to the same OutputAllModeValidationRule call.
		/// </summary>
		[Test]
		public void OutputAllModeValidationTestWithActiveFormFlows()
		{
			WebTestRunner.RunTest(
				driver =>
				{
					var runFlowPage = new RunFlowPage(driver, "16ab5377-987d-11ea-9cc6-902b34b3f4ae" ,UserId, Password);
					runFlowPage.WaitForPortalSpinner();
					OutputAllModeValidationRule(runFlowPage);
				});
		}

	}
}
