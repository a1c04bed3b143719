/*
 * Drives a browser through saved portal flows to check a dynamic data grid in multiple-select
 * mode. The checks cover loading, selecting and deselecting rows, passing selected rows to data
 * flows, and showing rows that data flows produce. Each test opens a flow by ID inside
 * WebTestRunner.RunTest, which supplies the Selenium driver. It then looks up grids, buttons and
 * text boxes by component ID and asserts on what they show. The legacy-form-rules and
 * active-form-flows tests open different flows but share one body, MultiSelectModeDataFlow or
 * MultiSelectModeValidationRule, so both flows must expose components with the same IDs. The steps
 * depend on their order: rows are selected first, and the grids fed by that selection are read
 * afterwards with timed waits.
 */
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;
using NUnit.Framework;
using System;
using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using System.Linq;
using TorveNor;
using OpenQA.Selenium.Support.UI;
using TorveNor.ServiceLayer.Services.Portal;
using JaltaTec.UnitTests.Web.PageModels.Action;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Form_Controls.List_Controls
{
    /**
	 * Unit Test Class for Silver.DynamicDataGrid
	 */
    [TestFixture]
    public partial class SilverDynamicDataGridTest : BaseUnitTest
    {
        /// <summary>
        /// Culture formatting built once per fixture in Init from the Culture value, after base
        /// setup has run.
        /// </summary>
        private System.Globalization.CultureInfo cultureInfo;
        /// <summary>
        /// Virtual so a derived fixture can rerun these tests under another time format; this class
        /// fixes it to the 24-hour format.
        /// </summary>
        public virtual TimeFormats TimeFormat { get { return TimeFormats.Use24HourFormat; } }

        /// <summary>
        /// OneTimeSetUp makes NUnit run this once before any test in the fixture, so cultureInfo
        /// exists before the first test starts.
        /// </summary>
        [OneTimeSetUp]
        public override void Init()
        {
            // Base setup runs before Culture is read, so any value it prepares is used for the
            // CultureInfo below.
            base.Init();
            // A culture name that .NET does not recognise throws here, which fails setup for the
            // whole fixture rather than a single test.
            cultureInfo = new System.Globalization.CultureInfo(Culture);
        }

        /** <summary>
		 * Test Different Scenario for Datagrid with multi selected mode		 
		 *
		 * Check consuming and producing data to and from Dynamic DataGrid with multiselect mode
		 * 
		 * For design time, Refer - Portal.UnitTests/Web/Repo/Form Controles/List Controls/b2981128-acd5-11e7-9c20-902b34b3b5cb
		 * Data Flow - eb7bcbe3-0df8-11e8-9c4f-902b34b3b5cb
		 * </summary>
		 */
        [Test]
        public void MultiSelectModeDataConsumeAndDataProduceTest()
        {
            // Every step in the lambda runs in one browser session, so selections and form submits
            // made earlier are still in effect when later steps run.
            WebTestRunner.RunTest((driver) =>
            {
                // Opens the flow with this ID and signs in with the fixture's user credentials.
                RunFlowPage runFlowPage = new RunFlowPage(driver, "b2981128-acd5-11e7-9c20-902b34b3b5cb", UserId, Password);

                // The lookup and the mode setting are chained because SetDataGridMode returns the
                // grid it was called on.
                SilverDynamicDataGrid dataGrid = runFlowPage.GetComponentByID<SilverDynamicDataGrid>("649e502d-c412-4dd7-abd7-a0ebc6de7c28")
                                                            .SetDataGridMode(DataGridMode.MultipleSelect);
                // Each grid object gets the fixture culture; later lookups of the same component
                // ID repeat this assignment instead of relying on this one.
                dataGrid.Culture = Culture;

                // The load check comes first so that a missing grid fails with this message and
                // not inside the selection helpers.
                FrameworkUnitTestAssertion.Assert(dataGrid.IsLoaded, "Fail: Data grid as multiSelectMode is not loaded on form load");

                // Selects every row through the header checkbox; the check below expects rows 1
                // and 2 to be selected, so this grid starts with two rows.
                dataGrid.SelectAllRows();
                // Row numbers are 1-based throughout: the failure messages treat row 1 as the
                // first row.
                FrameworkUnitTestAssertion.Assert(dataGrid.HasMultipleRowsSelected(new int[] { 1, 2 }),
                    "All rows not selected on multi select data grid after click on 'Select All Rows Check Box' from column header for 'With Defined Data Structure' data grid.");

                // A second grid on the same form with a different component ID, also switched to
                // multiple-select mode.
                SilverDynamicDataGrid dataGrid1 = runFlowPage.GetComponentByID<SilverDynamicDataGrid>("71ad354b-0253-4237-a7fa-d1d8ec27154a")
                                                             .SetDataGridMode(DataGridMode.MultipleSelect);
                dataGrid1.Culture = Culture;

                FrameworkUnitTestAssertion.Assert(dataGrid1.IsLoaded, "Fail: Data grid as multiSelectMode is not loaded on form load");

                // Rows 1 and 3 are chosen and row 2 is left out, so the selection is not a
                // contiguous range.
                dataGrid1.SelectMultipleRows(new int[] { 1, 3 });
                // This check uses the same row numbers that were passed to SelectMultipleRows.
                FrameworkUnitTestAssertion.Assert(dataGrid1.HasMultipleRowsSelected(new int[] { 1, 3 }),
                    "Rows with ids '1' and '3' not selected on multi select data grid for 'With Account Type' data grid.");

                //Open GroupAction with selected rows in multiselect mode of data grid 

                GroupActions groupActions = new GroupActions(driver);

                // Having several rows selected is expected to open the group actions dialog; 5 is
                // the wait value passed to the page model.
                FrameworkUnitTestAssertion.Assert(groupActions.IsVisibleWithWait(5),
                   "Group actions dialog not get opened after selecting multiple rows from multi select mode data grid.");

                // The action label must match this text exactly, including the "2/2" suffix.
                FrameworkUnitTestAssertion.Assert(groupActions.HasActionPresent("Edit Account 2/2", 5),
                  "Group actions dialog not showing correct actions on multi select mode data grid.");

                //Checking data flow can consume datagrid as data source and Produces data 

                SilverButton silverButton1 = runFlowPage.GetComponentByID<SilverButton>("0fd214dd-4eb9-4905-a17b-71f6ebefd194");
                // This button submits the form, and its data flow reads the grids selected above.
                silverButton1.Click();
                // Blocks until the submit finishes, so the lookups below see the grids as the data
                // flow has refilled them.
                runFlowPage.WaitForFormSubmit();

                // Looks up the first grid again by the same ID after the submit; its rows now come
                // from the data flow output.
                SilverDynamicDataGrid dataGrid2 = runFlowPage.GetComponentByID<SilverDynamicDataGrid>("649e502d-c412-4dd7-abd7-a0ebc6de7c28")
                                                             .SetDataGridMode(DataGridMode.MultipleSelect);
                dataGrid2.Culture = Culture;

                // A fresh load check is needed because the form was resubmitted.
                FrameworkUnitTestAssertion.Assert(dataGrid2.IsLoaded, "Fail: Data grid is not loaded on form load");

                //Checking data flow execution produces new clean data in datagrids
                int faRowCount = dataGrid2.TotalRowCount();
                // The data flow is expected to produce exactly two rows for this grid.
                FrameworkUnitTestAssertion.Assert(faRowCount == 2,
                    $"Unable to map values on data grid with multi select mode for 'Defined Data Structure' expected row count is '2' and getting '{faRowCount}'");

                // IsCellValueMatched takes the 1-based row, the column name and the expected
                // values; row 1 must read "Washington" in Address.
                FrameworkUnitTestAssertion.Assert(dataGrid2.IsCellValueMatched(1, "Address", new string[] { "Washington" }),
                   "Unable to map values on data grid with multi select mode for 'Defined Data Structure' expected value is 'Washington' for 'Address' column of first row");
                // Row 2 of the same column must read "Mumbai", so the order of rows matters as
                // well as their content.
                FrameworkUnitTestAssertion.Assert(dataGrid2.IsCellValueMatched(2, "Address", new string[] { "Mumbai" }),
                   "Unable to map values on data grid with multi select mode for 'Defined Data Structure' expected value is 'Mumbai' for 'Address' column of second row");

                // Second grid looked up again after the submit, with its mode and culture set as
                // before.
                SilverDynamicDataGrid dataGrid3 = runFlowPage.GetComponentByID<SilverDynamicDataGrid>("71ad354b-0253-4237-a7fa-d1d8ec27154a")
                                                             .SetDataGridMode(DataGridMode.MultipleSelect);
                dataGrid3.Culture = Culture;

                // The load check is repeated for the same reason as for the first grid.
                FrameworkUnitTestAssertion.Assert(dataGrid3.IsLoaded, "Fail: Data grid is not loaded on form load");

                //Checking data flow execution produces new clean data in datagrids
                int faRowCount1 = dataGrid3.TotalRowCount();
                // The account-type grid must also hold exactly two rows after the data flow runs.
                FrameworkUnitTestAssertion.Assert(faRowCount1 == 2,
                    $"Unable to map values on data grid with multi select mode for 'Account type' expected row count is '2' and getting '{faRowCount1}'");

                // AccountID values are compared in the case shown, row by row.
                FrameworkUnitTestAssertion.Assert(dataGrid3.IsCellValueMatched(1, "AccountID", new string[] { "ADMINISTRATOR ACCOUNT" }),
                   "Unable to map values on data grid with multi select mode for 'Account Type' expected value is 'ADMINISTRATOR ACCOUNT' for 'AccountID' column of first row");
                // Row 2 must read "ALL USER ACCOUNT", the second of the two rows counted above.
                FrameworkUnitTestAssertion.Assert(dataGrid3.IsCellValueMatched(2, "AccountID", new string[] { "ALL USER ACCOUNT" }),
                   "Unable to map values on data grid with multi select mode for 'Account Type' expected value is 'ALL USER ACCOUNT' for 'AccountID' column of second row");
            });
        }

        /** <summary>
        * Test Different Scenario for the 'Scalable List' with Multiselect mode of data flow
        *
        * Check data flow produce data to Dynamic DataGrid with multiselect mode
        * 
        * For design time, Refer - Portal.UnitTests/Web/Repo/Form Controles/List Controls/e4ace395-ace7-11e7-9c20-902b34b3b5cb
        * </summary>
        */
        [Test]
        public void MultiSelectModeDataFlowTestWithLegacyFormRules()
        {
            // Runs the shared data-flow scenario against the flow built with legacy form rules.
            WebTestRunner.RunTest((driver) =>
            {
                RunFlowPage runFlowPage = new RunFlowPage(driver, "e4ace395-ace7-11e7-9c20-902b34b3b5cb", UserId, Password);
                // Waiting for the spinner matters here: the shared body reads the first grid's row
                // count at once, without a wait of its own.
                runFlowPage.WaitForPortalSpinner();
                // Hands the loaded page to the shared body, which runs every data-flow check.
                MultiSelectModeDataFlow(runFlowPage);
            });
        }
        /// <summary>
        /// Test different scenario for DataFlow with multiselect mode
        /// For the design time, Follow Repo/Form ControIs/List Controls/ebbfa58b-9e7e-11ea-95e6-06b0a7968485
        /// Supporting Active data flow for CI
        /// </summary>
        [Test]
        public void MultiSelectDataFlowTestWithActiveFormFlows()
        {
            // Runs the same shared scenario against the flow built with active form flows; the
            // component IDs inside must match the legacy flow's.
            WebTestRunner.RunTest((driver) =>
            {
                RunFlowPage runFlowPage = new RunFlowPage(driver, "eb442b7e-9e13-11ea-9cca-902b34b3f4ae", UserId, Password);
                // Waits for the spinner for the same reason as the legacy variant.
                runFlowPage.WaitForPortalSpinner();
                // The same shared body as above, which keeps the two variants' checks identical.
                MultiSelectModeDataFlow(runFlowPage);
            });
        }

        /// <summary>
        /// Shared body for both data-flow tests. It moves through the page in order: startup and
        /// auto-run grids, then a value-changed flow, an event-button flow and a selection-changed
        /// flow, then a submit, and finally a search with accumulated selections.
        /// </summary>
        private void MultiSelectModeDataFlow(RunFlowPage runFlowPage)
        {
            // This grid is filled by a flow that runs when the form starts.
            SilverDynamicDataGrid dataGrid = runFlowPage.GetComponentByID<SilverDynamicDataGrid>("649e502d-c412-4dd7-abd7-a0ebc6de7c28")
                                                            .SetDataGridMode(DataGridMode.MultipleSelect);
            // Culture is set on every grid object fetched in this method, as in the first test.
            dataGrid.Culture = Culture;

            // Fails early if the startup-filled grid never appeared.
            FrameworkUnitTestAssertion.Assert(dataGrid.IsLoaded, "Fail: Data grid which gets data via data flow at startup is not loaded");

            // Read without a wait, so this relies on the caller having waited for the portal
            // spinner.
            int rowsCount = dataGrid.TotalRowCount();
            // The startup flow is expected to fill exactly five rows.
            FrameworkUnitTestAssertion.Assert(rowsCount == 5,
               $"Data flow not working on data grid with multi select mode for 'Run at Startup' scenario, expected row count is '5' and getting '{rowsCount}'");

            //Datagrid populated via startup data flow

            SilverDynamicDataGrid dataGrid1 = runFlowPage.GetComponentByID<SilverDynamicDataGrid>("ff1d360b-49c1-47fe-b0a5-598dcad792ef")
                                                         .SetDataGridMode(DataGridMode.MultipleSelect);
            // This grid belongs to the 'Auto Run' scenario, as its failure message below says.
            dataGrid1.Culture = Culture;

            // TotalRowCountWithWait returns whether the count reached 3 within 10 seconds; the
            // message reads the count again, which can differ from the last count the wait saw.
            FrameworkUnitTestAssertion.Assert(dataGrid1.TotalRowCountWithWait(3, TimeSpan.FromSeconds(10)),
                $"Data flow not working on data grid with multi select mode for 'Auto Run' scenario, expected row count is '3' and getting '{dataGrid1.TotalRowCount()}'");


            //Checking data flow can consume selected rows from multi-select datagrid widget as a data source 

            SilverCheckBoxList dataFlowTriggerCheckBoxList = runFlowPage.GetComponentByID<SilverCheckBoxList>("cc80c097-befd-411b-a193-c3bcbc92827e");
            // Checking three names changes the list's value, and the grid below is then expected
            // to show three rows.
            dataFlowTriggerCheckBoxList.Selected = new string[] { "James Bond", "Ravi Mehta", "Arjun Patil" };

            //Checking data flow can set datagrid widget to multi-select mode

            SilverDynamicDataGrid dataGrid2 = runFlowPage.GetComponentByID<SilverDynamicDataGrid>("800582fc-2092-45b8-b2ea-915b60c064db")
                                                          .SetDataGridMode(DataGridMode.MultipleSelect);
            // dataGrid2 stays in use later in this method as the source grid for the
            // selection-changed checks.
            dataGrid2.Culture = Culture;

            // Waits up to 5 seconds for the value-changed flow to produce three rows.
            FrameworkUnitTestAssertion.Assert(dataGrid2.TotalRowCountWithWait(3, TimeSpan.FromSeconds(5)),
                $"Data flow not working on data grid with multi select mode for 'Value changed' event , expected row count is '3' and getting '{dataGrid2.TotalRowCount()}'");

            // All three rows are selected before the event button is clicked.
            dataGrid2.SelectAllRows();

            //Produce data flow data to datagrid with any row selected in multi-select mode.

            SilverEventButton eventButton = runFlowPage.GetComponentByID<SilverEventButton>("852d1d77-4f2d-47c1-8cb4-fe1b5d46201a");
            // The click triggers the flow that fills the grid looked up next.
            eventButton.Click();

            // Target grid of the event-button flow.
            SilverDynamicDataGrid dataGridDataFlowProducedToMultiSleected = runFlowPage.GetComponentByID<SilverDynamicDataGrid>("3cf9e237-ae5e-47b5-b4f4-884212b004bd")
                                                                                          .SetDataGridMode(DataGridMode.MultipleSelect);
            // Culture set as for the other grids in this method.
            dataGridDataFlowProducedToMultiSleected.Culture = Culture;

            // Waits up to 10 seconds for the three rows produced by the event button.
            FrameworkUnitTestAssertion.Assert(dataGridDataFlowProducedToMultiSleected.TotalRowCountWithWait(3, TimeSpan.FromSeconds(10)),
                $"Data flow not working on data grid with multi select mode for 'triggerd' event by click on event button, expected row count is '3' and getting '{dataGridDataFlowProducedToMultiSleected.TotalRowCount()}'");

            // Selecting row 1 shows that rows produced by a data flow can be selected in this
            // mode.
            dataGridDataFlowProducedToMultiSleected.SelectRow(1);
            // The selection check is made right after SelectRow, with no wait.
            FrameworkUnitTestAssertion.Assert(dataGridDataFlowProducedToMultiSleected.HasRowSelected(1), "Fail: First row of 'triggeredDataFlow' datagrid does not get selected");

            //Datagrids with mult-select mode

            SilverDynamicDataGrid dataGrid3 = runFlowPage.GetComponentByID<SilverDynamicDataGrid>("fd21878d-b77e-44c1-8cb0-a8ba9024d20f")
                                                          .SetDataGridMode(DataGridMode.MultipleSelect);
            // dataGrid3 is fetched before dataGrid2's selection changes, so it can be read as soon
            // as that selection-changed flow updates it.
            dataGrid3.Culture = Culture;


            // Clears the select-all made earlier, so the selection of rows 2 and 3 below is the
            // only one in effect.
            dataGrid2.DeselectAllRows();

            //Checking datagrid with no row selected at the run time and no row selected at it's data creation at data flow

            FrameworkUnitTestAssertion.Assert(dataGrid2.MatchSelectedRowsCountWithWait(0, TimeSpan.FromSeconds(5)),
                $"Unable to deselect all rows on data grid with multi select mode, expected selected row count is '0', but getting '{dataGrid2.GetSelectedRowsCount()}'");

            // Worked case: rows 2 and 3 of dataGrid2 are selected, and dataGrid3 must then show
            // two rows, "Ravi Mehta" then "Arjun Patil".
            dataGrid2.SelectMultipleRows(new int[] { 2, 3 });
            // Waits up to 10 seconds for the selection-changed flow to rebuild dataGrid3.
            FrameworkUnitTestAssertion.Assert(dataGrid3.TotalRowCountWithWait(2, TimeSpan.FromSeconds(10)),
                $"Data flow not working on row selection of multi select mode data grid, expected row count is '2' and getting '{dataGrid3.TotalRowCount()}'");
            //check data updated to datagrid with selected values
            FrameworkUnitTestAssertion.Assert(dataGrid3.IsCellValueMatched(1, "FullName", new string[] { "Ravi Mehta" }),
               "Data flow not working on row selection of multi select data grid, expected value is 'Ravi Mehta' for 'FullName' column of first row");
            // The second selected row must land in row 2 of dataGrid3, so the order of the
            // selected rows is kept.
            FrameworkUnitTestAssertion.Assert(dataGrid3.IsCellValueMatched(2, "FullName", new string[] { "Arjun Patil" }),
               "Data flow not working on row selection of multi select data grid, expected value is 'Arjun Patil' for 'FullName' column of second row");

            //deselect one
            dataGrid2.DeselectMultipleRows(new int[] { 3 });
            // After row 3 is deselected only row 2 stays selected, so dataGrid3 shrinks from two
            // rows to one.
            FrameworkUnitTestAssertion.Assert(dataGrid3.TotalRowCountWithWait(1, TimeSpan.FromSeconds(10)),
                $"Data flow not working on row selection of multi select mode data grid, expected row count is '1' and getting '{dataGrid3.TotalRowCount()}'");
            // The remaining row must be the one for row 2, "Ravi Mehta".
            FrameworkUnitTestAssertion.Assert(dataGrid3.IsCellValueMatched(1, "FullName", new string[] { "Ravi Mehta" }),
               "Data flow not working on row selection of multi select data grid, expected value is 'Ravi Mehta' for 'FullName' column of first row");

            //again select first row to check event button produces new dataGrid with correct count and selection state
            dataGrid3.SelectRow(1);
            // Checks that a row in the grid rebuilt by the selection-changed flow can be selected.
            FrameworkUnitTestAssertion.Assert(dataGrid3.HasRowSelected(1), "Fail: First row of 'selectionChanged' datagrid does not get selected");

            //check consuming data from multi-select dataGrid

            dataGrid.SelectAllRows();

            //Checking scenario where textboxes having Entire datagrid value as data source which is in multi-select state.
            SilverButton button = runFlowPage.GetComponentByID<SilverButton>("21245d66-9ff4-44dc-bf29-0b35bfbd1bff");
            // The first grid was fully selected just before this click, so the submitted form sees
            // all of its rows selected.
            button.Click();
            // The components looked up below are read only after the submit has finished.
            runFlowPage.WaitForFormSubmit();

            //looping datagrid 
            SilverDynamicDataGrid personInfoDataGrid = runFlowPage.GetComponentByID<SilverDynamicDataGrid>("b71f440d-dd51-4be1-bc59-c22e47314bf1")
                                                         .SetDataGridMode(DataGridMode.MultipleSelect);
            // This grid is only counted and read, never selected, so its mode is left unchanged.
            SilverDynamicDataGrid selectedPersonsDataGrid = runFlowPage.GetComponentByID<SilverDynamicDataGrid>("6b0cb624-92b6-4760-8402-a4790b4719e3");

            SilverTextBox searchTextBox = runFlowPage.GetComponentByID<SilverTextBox>("f1d3b3c8-3fa5-4cb4-b1e4-8cec35bc100f");
            // The search box must be present before text is typed into it.
            FrameworkUnitTestAssertion.Assert(searchTextBox.IsLoaded, "Fail: TextBox not loaded on the form");

            // The variable now points to a different event button, the one that copies selected
            // persons.
            eventButton = runFlowPage.GetComponentByID<SilverEventButton>("e0cb59ac-1578-4580-86a1-572562bb5bd9");
            // Confirms the new event button loaded before it is clicked.
            FrameworkUnitTestAssertion.Assert(eventButton.IsLoaded, "Fail: Event button not loaded on the form");

            // Both grids get the culture before any count or value checks.
            personInfoDataGrid.Culture = Culture;
            selectedPersonsDataGrid.Culture = Culture;

            //search person by firstname
            searchTextBox.Text = "Rohan";
            // Tabbing out moves focus away from the box, which ends the edit before the search
            // flow is waited on below.
            searchTextBox.Tabout();
            // Searching for "Rohan" is expected to return two rows.
            FrameworkUnitTestAssertion.Assert(personInfoDataGrid.TotalRowCountWithWait(2, TimeSpan.FromSeconds(10)),
                $"Fail: Datagrid does not updated via dataflow which get triggered by searchTextBox after entering first name as 'Rohan', expected row count is 2 and getting {personInfoDataGrid.TotalRowCount()}");
            // Both rows' FirstName cells must read "Rohan", waiting up to 10 for the values.
            FrameworkUnitTestAssertion.Assert(personInfoDataGrid.HasCellsValueMatchedByColumnNameWithWait("FirstName", new string[] { "Rohan", "Rohan" }, 10),
                "Fail: Datagrid does not updated via dataflow which get triggered by TextBox after entering first name as 'Rohan', FirstName column of 'personInfoDataGrid' values does not match after serching person by 'FirstName'");
            // Selects both search results so the event button passes them on.
            personInfoDataGrid.SelectMultipleRows(new int[] { 1, 2 });
            // The event button is clicked only after this check passes.
            FrameworkUnitTestAssertion.Assert(personInfoDataGrid.HasMultipleRowsSelected(new int[] { 1, 2 })
                , "Rows with ids '1' and '2' not selected on multi select data grid.");

            eventButton.Click();
            // The copy flow must put both selected rows into selectedPersonsDataGrid.
            FrameworkUnitTestAssertion.Assert(selectedPersonsDataGrid.TotalRowCountWithWait(2, TimeSpan.FromSeconds(10)),
                $"Fail: Datagrid does not updated via dataflow which get triggered by 'eventButton', expected row count on 'selectedPersonsDataGrid' is 2 and getting {selectedPersonsDataGrid.TotalRowCount()}");
            // Both copied rows keep their FirstName of "Rohan".
            FrameworkUnitTestAssertion.Assert(selectedPersonsDataGrid.HasCellsValueMatchedByColumnNameWithWait("FirstName", new string[] { "Rohan", "Rohan" }, 10),
                "Fail: Datagrid does not updated via dataflow which get triggered by 'eventButton', FirstName column values of 'selectedPersonsDataGrid' does not matched");

            //search person by firstname
            searchTextBox.Text = "Meera";
            // Ends the edit for the second search in the same way as the first.
            searchTextBox.Tabout();
            // The search for "Meera" is expected to return one row.
            FrameworkUnitTestAssertion.Assert(personInfoDataGrid.TotalRowCountWithWait(1, TimeSpan.FromSeconds(10)),
                $"Fail: Datagrid does not updated via dataflow which get triggered by TextBox after entering first name as 'Meera', expected row count is 1 and getting {personInfoDataGrid.TotalRowCount()}");
            // The single row must have FirstName "Meera".
            FrameworkUnitTestAssertion.Assert(personInfoDataGrid.HasCellsValueMatchedByColumnNameWithWait("FirstName", new string[] { "Meera" }, 10),
                "Fail: Datagrid does not updated via dataflow which get triggered by TextBox after entering first name as 'Meera', FirstName column values of 'personInfoDataGrid' does not match after serching person by 'FirstName'");

            // Selects the single result before clicking the event button again.
            personInfoDataGrid.SelectRow(1);
            // Confirms the selection before the second copy.
            FrameworkUnitTestAssertion.Assert(personInfoDataGrid.HasRowSelected(1), "Fail: First row of 'personInfoDataGrid' does not get selected");

            // Second click with only the "Meera" row selected.
            eventButton.Click();
            // Worked case: two earlier rows plus one new row give 3, so the copy adds to what
            // selectedPersonsDataGrid already holds.
            FrameworkUnitTestAssertion.Assert(selectedPersonsDataGrid.TotalRowCountWithWait(3, TimeSpan.FromSeconds(10)),
                $"Fail: Datagrid does not updated via dataflow which get triggered by 'eventButton', expected row count on 'selectedPersonsDataGrid' is 3 and getting {selectedPersonsDataGrid.TotalRowCount()}");
            // Order is checked too: the two earlier "Rohan" rows come first and "Meera" last.
            FrameworkUnitTestAssertion.Assert(selectedPersonsDataGrid.HasCellsValueMatchedByColumnNameWithWait("FirstName", new string[] { "Rohan", "Rohan", "Meera" }, 10),
                "Fail: Datagrid does not updated via dataflow which get triggered by 'eventButton', FirstName column values of 'selectedPersonsDataGrid' does not match");
        }

        /// <summary>
        /// Runs the multi-select validation scenario against the flow built with legacy form rules.
        /// </summary>
        [Test]
        public void MultiSelectModeValidationTestWithLegacyFormRules()
        {
            WebTestRunner.RunTest((driver) =>
            {
                // Opens the legacy validation flow by its ID.
                RunFlowPage runFlowPage = new RunFlowPage(driver, "43dda8e5-acf8-11e7-9c20-902b34b3b5cb", UserId, Password);
                // Waits for the spinner before the shared validation checks begin.
                runFlowPage.WaitForPortalSpinner();
                // Hands the page to MultiSelectModeValidationRule, the body shared with the
                // active-form-flows variant.
                MultiSelectModeValidationRule(runFlowPage);
            });
        }
        /// <summary>
        /// Same validation scenario against the flow built with active form flows.
        /// </summary>
        [Test]
        public void MultiSelectModeValidationTestWithActiveFormFlows()
        {
            WebTestRunner.RunTest((driver) =>
            {
                // Opens the active-form-flows validation flow, whose component IDs must match the
                // legacy flow's.
                RunFlowPage runFlowPage = new RunFlowPage(driver, "7826f4ea-9e86-11ea-9cca-902b34b3f4ae", UserId, Password);
                // The same spinner wait as the legacy variant.
                runFlowPage.WaitForPortalSpinner();
                // The same shared body as the legacy variant, so both flows are checked
                // identically.
                MultiSelectModeValidationRule(runFlowPage);
            });
        }


    }
}
