/*
 * Browser-driven tests for the dynamic data grid, run through WebTestRunner.RunTest, which hands
 * each test a driver. Each test opens a flow form as a RunFlowPage and finds grids, buttons,
 * checkboxes and labels by component ID. It sets each grid wrapper's mode (InlineEdit or
 * SingleSelect) before acting on it, then drives the UI and checks the results with
 * FrameworkUnitTestAssertion. The order of steps matters: wait for the spinner after opening the
 * page, and after a submit or event click wait for the submit or spinner before reading the
 * components that change. Two pairs of tests (legacy form rules and active form flows) share one
 * checking routine and differ only in the flow they open.
 */
using System;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Form_Controls.List_Controls
{
    public partial class SilverDynamicDataGridTest : BaseUnitTest
    {
        /// <summary>
        /// Edits a bool column in one grid and a Nullable&lt;bool&gt; column in another, submits,
        /// then checks four checkboxes on the refreshed form. The checks show whether true, false
        /// and null survive the round trip from grid cells to checkboxes.
        /// </summary>
        [Test]
        public void DataGridWithNullableCheckboxTest()
        {
            // Everything inside the lambda uses the driver that RunTest supplies. This test opens
            // its flow without UserId and Password, unlike the others in this class.
            WebTestRunner.RunTest(driver =>
            {
                // The portal spinner must be gone before components are looked up, or the grids
                // may not exist yet.
                var runFlowPage = new RunFlowPage(driver, flowId: "6d3746b5-911c-11ea-aa28-408d5c973c5c");
                runFlowPage.WaitForPortalSpinner();

                // SetDataGridMode returns the grid, so the wrapper gets its mode in the same
                // expression. InlineEdit is needed because the cells are edited below with
                // EditCellAndSetValueOnInlineEditGridMode.
                var UIType_DataGrid1 = runFlowPage.GetComponentByID<SilverDynamicDataGrid>("ddf32fc4-a443-4019-8144-eb1618a25321")
                            .SetDataGridMode(DataGridMode.InlineEdit);
                // The second grid holds the nullable column IsMarried, while the first holds the
                // non-nullable IsPermanant.
                var UIType_DataGrid2 = runFlowPage.GetComponentByID<SilverDynamicDataGrid>("24dba7c5-076f-4988-aa37-b0eae7ff9443")
                            .SetDataGridMode(DataGridMode.InlineEdit);
                // This button submits the grid data, and the checkboxes read at the end of the
                // test depend on that submission.
                var button = runFlowPage.GetComponentByID<SilverButton>("4f11cd87-af36-4c9a-9832-256dd722973a");
                
                // Both grids must report loaded before any cell value is read; otherwise the value
                // checks below could fail on an empty grid.
                FrameworkUnitTestAssertion.Assert(UIType_DataGrid2.IsLoaded, "Fail: Data grid is not loaded on form load");
                // Same load check for the first grid, whose column is checked next.
                FrameworkUnitTestAssertion.Assert(UIType_DataGrid1.IsLoaded, "Fail: Data grid is not loaded on form load");
                // The starting state is row 1 "false" and row 2 "true". The edits below swap
                // these, so a change that did not apply shows up as a mismatch. The failure
                // message joins the actual values with commas, for example "false,true".
                FrameworkUnitTestAssertion.Assert(UIType_DataGrid1.HasCellsValueMatchedByColumnNameWithWait("IsPermanant", new[] { "false","true" }, 10), $"Fail: Data grid 'IsPermanant' column values does not matched." +
                    $"Expected is 'false, true' and actual is {String.Join(",",UIType_DataGrid1.GetCellValuesFromAllrowsByColumnName("IsPermanant"))}");

                // Set data on data grid1
                UIType_DataGrid1.EditCellAndSetValueOnInlineEditGridMode(1, "IsPermanant", typeof(bool), true);
                // Row indexes start at 1: after row 1 is set to true and row 2 to false, the
                // expected array reads "true", "false" in row order.
                UIType_DataGrid1.EditCellAndSetValueOnInlineEditGridMode(2, "IsPermanant", typeof(bool), false);
                // This confirms the edits on the non-nullable column took effect in the grid
                // before anything is submitted.
                FrameworkUnitTestAssertion.Assert(UIType_DataGrid1.HasCellsValueMatchedByColumnNameWithWait("IsPermanant", new[] { "true", "false" }, 10), $"Fail: Data grid 'IsPermanant' column values does not matched." +
                    $"Expected is 'true, false' and actual is {String.Join(",", UIType_DataGrid1.GetCellValuesFromAllrowsByColumnName("IsPermanant"))}");

                // Check Empty and true values on data grid2
                FrameworkUnitTestAssertion.Assert(UIType_DataGrid2.HasCellsValueMatchedByColumnNameWithWait("IsMarried", new[] { string.Empty, "true" }, 10), $"Fail: Data grid 'IsMarried' column values does not matched." +
                    $"Expected is '{string.Empty}, true' and actual is {String.Join(",", UIType_DataGrid2.GetCellValuesFromAllrowsByColumnName("IsMarried"))}");

                // Set data of data grid2
                UIType_DataGrid2.EditCellAndSetValueOnInlineEditGridMode(1, "IsMarried", typeof(Nullable<bool>), true);
                // Passing null together with typeof(Nullable<bool>) clears the cell. The grid then
                // shows an empty string, so the expected values flip from (empty, "true") to
                // ("true", empty).
                UIType_DataGrid2.EditCellAndSetValueOnInlineEditGridMode(2, "IsMarried", typeof(Nullable<bool>), null);
                // If this check fails, the submission below would carry the wrong values and the
                // checkbox checks would be misleading.
                FrameworkUnitTestAssertion.Assert(UIType_DataGrid2.HasCellsValueMatchedByColumnNameWithWait("IsMarried", new[] { "true", string.Empty }, 10), $"Fail: Data grid 'IsMarried' column values does not matched." +
                    $"Expected is 'true, {string.Empty}' and actual is {String.Join(",", UIType_DataGrid2.GetCellValuesFromAllrowsByColumnName("IsMarried"))}");

                // Click on data produce
                button.Click();

                // Below step is required because on submission whole flow form page will be refreshed as it is dependent form.
                runFlowPage.WaitUntilSpinnerGone();

                // These lookups happen only after WaitUntilSpinnerGone, because the submit
                // refreshes the whole page. The expected checkbox values mirror the edited rows:
                // the non-nullable pair gets true and false from grid 1, and the nullable pair
                // gets true and null from grid 2.
                var checkboxNonNullable1 = runFlowPage.GetComponentByID<SilverCheckBox>("e088eaf4-6683-4649-a9ad-fa8fb6e5aa7a");
                // The second non-nullable checkbox matches row 2 of grid 1, which was set to
                // false.
                var checkboxNonNullable2 = runFlowPage.GetComponentByID<SilverCheckBox>("d5b18baf-6c0a-4186-811d-9bddfe1e57d0");
                // The first nullable checkbox matches row 1 of grid 2, which was set to true.
                var checkboxNullable1 = runFlowPage.GetComponentByID<SilverCheckBox>("3386e187-3a68-4f25-aeb5-4362ae87266c");
                // The second nullable checkbox matches row 2 of grid 2, which was cleared to null.
                var checkboxNullable2 = runFlowPage.GetComponentByID<SilverCheckBox>("228ebdf2-0aec-4179-bf61-ac148a77059c");
                // IsCheckBoxValueMatchedWithWait is given the expected value, and the message
                // reports the checkbox's current Value.
                FrameworkUnitTestAssertion.Assert(checkboxNonNullable1.IsCheckBoxValueMatchedWithWait(true),
                                            $"NonNullableCheckbox1 value does not matched Expected: true and getting: {checkboxNonNullable1.Value}");
                FrameworkUnitTestAssertion.Assert(checkboxNonNullable2.IsCheckBoxValueMatchedWithWait(false),
                                            $"NonNullableCheckbox2 value does not matched Expected: false and getting: {checkboxNonNullable2.Value}");
                FrameworkUnitTestAssertion.Assert(checkboxNullable1.IsCheckBoxValueMatchedWithWait(true),
                                            $"NullableCheckbox1 value does not matched Expected: true and getting: {checkboxNullable1.Value}");
                // Expecting null here, not false, is the point of the test: a cleared nullable
                // cell must reach the nullable checkbox as null.
                FrameworkUnitTestAssertion.Assert(checkboxNullable2.IsCheckBoxValueMatchedWithWait(null),
                                            $"NullableCheckbox2 value does not matched Expected: null and getting: {checkboxNullable2.Value}");
            });
        }

        /// <summary>
        /// Selects one row in each of two SingleSelect grids and submits. It then checks that both
        /// grids on the resulting form hold only the selected row, with that row's values mapped
        /// into it.
        /// </summary>
        [Test]
        public void SingleSelectModeDataConsumeAndDataProduceTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                // This flow is opened with the class's UserId and Password credentials.
                var runFlowPage = new RunFlowPage(driver,
                                                       flowId: "f075ed5d-adc9-11e7-9c20-902b34b3b5cb",
                                                       UserId, Password);

                //define data grid from flow form using class DynamicGrid
                var UIType_DeFinedStructureGrid = runFlowPage.GetComponentByID<SilverDynamicDataGrid>("649e502d-c412-4dd7-abd7-a0ebc6de7c28")
                                                        .SetDataGridMode(DataGridMode.SingleSelect);
                // Culture is assigned to the wrapper before any row counts or cell values are read
                // from it.
                UIType_DeFinedStructureGrid.Culture = Culture;

                // check grid loaded
                FrameworkUnitTestAssertion.Assert(UIType_DeFinedStructureGrid.IsLoaded,
                                                   "Fail: Data grid is not loaded on form load");


                //validate total row count
                int UIType_DeFinedStructureGridRows = UIType_DeFinedStructureGrid.TotalRowCount();
                // The grid with the defined data structure must start with 2 rows. This Assert
                // overload fills {0} from the argument that follows the message.
                FrameworkUnitTestAssertion.Assert(UIType_DeFinedStructureGridRows == 2,
                                                  "Single Select: Not working with defined data structure, expected row count is '2' and getting {0}"
                                                  , UIType_DeFinedStructureGridRows);

                // validate the row selection on single click
                UIType_DeFinedStructureGrid.SelectRow(2);
                // Row 2 is the last of the two rows, and it is the row expected to be produced
                // after submission.
                FrameworkUnitTestAssertion.Assert(UIType_DeFinedStructureGrid.HasRowSelected(2),
                                                   "Single Select: second row supposed to be selected of data grid with type defined data structure after click on it but it is not.");


                //define data grid from flow form using class DynamicGrid
                var UIType_AccountType = runFlowPage.GetComponentByID<SilverDynamicDataGrid>("71ad354b-0253-4237-a7fa-d1d8ec27154a")
                        .SetDataGridMode(DataGridMode.SingleSelect);
                // Same setup as the first grid, with the same Culture, for the account type grid.
                UIType_AccountType.Culture = Culture;

                // check grid loaded
                FrameworkUnitTestAssertion.Assert(UIType_AccountType.IsLoaded,
                                                  "Fail: Data grid is not loaded on form load");

                //validate total row count
                int UIType_AccountTypeRows = UIType_AccountType.TotalRowCount();
                // The account type grid must start with 3 rows before one is selected.
                FrameworkUnitTestAssertion.Assert(UIType_AccountTypeRows == 3,
                                                  "Inline Edit: Not working with account type, expected row count is '3' and getting {0}"
                                                  , UIType_AccountTypeRows);

                // validate the row selection on single click
                UIType_AccountType.SelectRow(3);
                // Row 3 is the last of the three rows. Its AccountID is expected to be "ALL USER
                // ACCOUNT" after submission.
                FrameworkUnitTestAssertion.Assert(UIType_AccountType.HasRowSelected(3),
                                                 "Single Select: second row supposed to be selected of data grid with account type after click on it but it is not.");





                //click on submit button
                var submit = runFlowPage.GetComponentByID<SilverButton>("0fd214dd-4eb9-4905-a17b-71f6ebefd194");
                // Submitting sends the selected row of each grid to the next form.
                submit.Click();
                // The grids looked up below belong to the submitted result, so they are read only
                // after WaitForFormSubmit.
                runFlowPage.WaitForFormSubmit();



                // validate the output of data produce with row count, should be one as expeceted because one row was selected from both grid. 
                var submittedDataInLabel = runFlowPage.GetComponentByID<SilverLabel>("a74d3b9e-eb5f-46b1-98a1-a6f848be3023");
                // The same component ID as the first grid is looked up again to get a fresh
                // wrapper after submission, rather than reusing the earlier one. Its mode and
                // Culture are set again.
                var submittedDataGrid = runFlowPage.GetComponentByID<SilverDynamicDataGrid>("649e502d-c412-4dd7-abd7-a0ebc6de7c28")
                                                            .SetDataGridMode(DataGridMode.SingleSelect);
                submittedDataGrid.Culture = Culture;

                // The grid must be loaded before its rows are counted.
                FrameworkUnitTestAssertion.Assert(submittedDataGrid.IsLoaded,
                                                    "Fail: Data grid is not loaded on form load");
                int UIType_DeFinedStructureGridRows1 = submittedDataGrid.TotalRowCount();
                // Exactly 1 row is expected, because only row 2 was selected before submitting.
                FrameworkUnitTestAssertion.Assert(UIType_DeFinedStructureGridRows1 == 1,
                                                    "Unable to map values on data grid with single select mode for 'Defined Data Structure' expected row count is '1' and getting '{0}'"
                                                    , UIType_DeFinedStructureGridRows1);

                // IsCellValueMatched takes a 1-based row, a column name and the expected values.
                // Row 1 here is the single row produced from the earlier selection.
                FrameworkUnitTestAssertion.Assert(submittedDataGrid.IsCellValueMatched(1, "Address", new[] { "Dehli" }),
                                                  "Unable to map values on data grid with single select mode for 'Defined Data Structure' expected value is 'Dehli' for 'Address' column of first row");

                // A fresh wrapper for the account type grid is looked up after submission, the
                // same way as for the first grid.
                var checkAccountType = runFlowPage.GetComponentByID<SilverDynamicDataGrid>("71ad354b-0253-4237-a7fa-d1d8ec27154a")
                                               .SetDataGridMode(DataGridMode.SingleSelect);
                checkAccountType.Culture = Culture;

                // The account type grid must also report loaded before it is counted.
                FrameworkUnitTestAssertion.Assert(checkAccountType.IsLoaded,
                                                    "Fail: Data grid is not loaded on form load");
                int checkAccountTypeRows1 = checkAccountType.TotalRowCount();
                // One row is expected here, produced from the third row selected earlier.
                FrameworkUnitTestAssertion.Assert(checkAccountTypeRows1 == 1,
                                                    "Unable to map values on data grid with single select mode for 'Account type' expected row count is '1' and getting '{0}'"
                                                    , checkAccountTypeRows1);

                // The AccountID of the produced row must match the row selected before submitting.
                FrameworkUnitTestAssertion.Assert(checkAccountType.IsCellValueMatched(1, "AccountID", new[] { "ALL USER ACCOUNT" }),
                                                   "Unable to map values on data grid with single select mode for 'Account Type' expected value is 'ALL USER ACCOUNT' for 'AccountID' column of first row");
            });
        }

        /// <summary>
        /// Runs the shared data flow checks on the flow that uses legacy form rules.
        /// </summary>
        [Test]
        public void SingleSelectModeDataFlowTestWithLegacyFormRules()
        {
            WebTestRunner.RunTest(driver =>
            {
                // One flow is started before the page opens. The finally block starts a second
                // flow, so it runs even when an assertion inside the try throws.
                TorveNor.Design.Flow.FlowEngine.Start("c67ef397-2ea4-11e8-9c3a-902b34b3b5cb");
                try
                {
                    // This flow ID is the only difference from the active-form-flows variant
                    // below.
                    RunFlowPage runFlowPage = new RunFlowPage(driver,
                                                   flowId: "f075ed7e-adc9-11e7-9c20-902b34b3b5cb",
                                                   UserId, Password);
                    // The shared routine assumes the page has finished loading, so the spinner
                    // wait comes first.
                    runFlowPage.WaitForPortalSpinner();

                    // All grid lookups and assertions happen in the shared routine, which receives
                    // the page that was just opened.
                    SingleSelectModeDataFlow(runFlowPage);
                }
                finally
                {
                    // Runs whether the checks pass or fail.
                    TorveNor.Design.Flow.FlowEngine.Start("bd39ba70-2eac-11e8-9c3a-902b34b3b5cb");
                }
            });
        }

        /// <summary>
        /// Identical to the legacy variant except for the flow ID, so both form rule styles are
        /// held to the same expectations.
        /// </summary>
        [Test]
        public void SingleSelectModeDataFlowTestWithActiveFormFlows()
        {
            // The same flow start and finally pattern as the legacy variant surrounds the page
            // run.
            WebTestRunner.RunTest(driver =>
            {
                // The same flow is started here as in the legacy variant.
                TorveNor.Design.Flow.FlowEngine.Start("c67ef397-2ea4-11e8-9c3a-902b34b3b5cb");
                try
                {
                    // Opens the active-form-flows version of the form with credentials.
                    RunFlowPage runFlowPage = new RunFlowPage(driver, flowId: "4cc6700f-9edb-11ea-9cca-902b34b3f4ae"
                                                              , UserId
                                                              , Password);
                    // Waits for the spinner so that the grids the shared routine reads are
                    // present.
                    runFlowPage.WaitForPortalSpinner();
                    // The same checks run here as in the legacy variant.
                    SingleSelectModeDataFlow(runFlowPage);
                }
                finally
                {
                    // The same flow is started in finally as in the legacy variant.
                    TorveNor.Design.Flow.FlowEngine.Start("bd39ba70-2eac-11e8-9c3a-902b34b3b5cb");
                }
            });
        }


        /// <summary>
        /// Checks one form in sequence: data loaded at startup, data loaded on auto run, data
        /// loaded on a selection change, data loaded by an event button, and then a refinement on
        /// the next form after submission. Each step relies on the grid state left by the steps
        /// before it.
        /// </summary>
        private void SingleSelectModeDataFlow(RunFlowPage runFlowPage) 
        {
            // This grid is filled by a data flow at startup and must hold 5 rows once loaded.
            var dataGridSingleSelectMode = runFlowPage.GetComponentByID<SilverDynamicDataGrid>("649e502d-c412-4dd7-abd7-a0ebc6de7c28")
                                                        .SetDataGridMode(DataGridMode.SingleSelect);
            dataGridSingleSelectMode.Culture = Culture;

            // The grid filled at startup must report loaded before its rows are counted.
            FrameworkUnitTestAssertion.Assert(dataGridSingleSelectMode.IsLoaded,
                                               "Fail: Data grid which gets data via data flow at startup is not loaded");

            //validate the data flow with datagrid rows count, expected count is five as loaded in step 1.
            int dataGridSingleSelectModeRows = dataGridSingleSelectMode.TotalRowCount();
            // Exactly 5 rows must have arrived from the startup data flow.
            FrameworkUnitTestAssertion.Assert(dataGridSingleSelectModeRows == 5,
                                              "Data flow not working on data grid with single select mode for 'Run at Startup' scenario, expected row count is '5' and getting '{0}'"
                                              , dataGridSingleSelectModeRows);

            //define data grid from flow form using class DynamicGrid
            var onAutoRunSingleSelect = runFlowPage.GetComponentByID<SilverDynamicDataGrid>("ff1d360b-49c1-47fe-b0a5-598dcad792ef")
                                                    .SetDataGridMode(DataGridMode.SingleSelect);
            onAutoRunSingleSelect.Culture = Culture;
            // TotalRowCountWithWait is given an expected count and a timeout, and it is passed to
            // Assert as the condition. Here the auto-run grid must reach 3 rows within 2 seconds.
            // The message reads TotalRowCount again to report the actual count.
            FrameworkUnitTestAssertion.Assert(onAutoRunSingleSelect.TotalRowCountWithWait(3,
                                                    TimeSpan.FromSeconds(2)),
                                                    $"Data flow not working on data grid with single select mode for 'Auto Run' scenario, expected row count is '3' and getting '{onAutoRunSingleSelect.TotalRowCount()}'");

            // Simulate checkbox selection in step 4 for data flow, below checkboxs were checked in step 3 
            // which will get checked from step 4 also, as step 4 getting data from step 3.
            var namesCheckBoxList = runFlowPage.GetComponentByID<SilverCheckBoxList>("cc80c097-befd-411b-a193-c3bcbc92827e");
            // The checkbox list is set to three names. Later selections map to them by row:
            // selecting row 3 yields "Sanket Kadam" and row 2 yields "Wasim Khan".
            namesCheckBoxList.Selected = new[] { "James Bond", "Wasim Khan", "Sanket Kadam" };

            // Now instead of clicking on UI to simulate the data flow load on auto run, data flow is directly 
            // being called on form load because as per defination in step 3 which is dependent on step 4 
            // and sync data 'true'(means load default data of data flow on UI when page loads) will trigger 
            // next ie step 4 on page load, so defination in step 4 will get loaded on dependent form load. auto run is just 
            // call, but here for step 4, as load on data flow is true it will be called before auto run on form load itself.

            // prepare the selection change scenario
            var autoRunSelectionChange = runFlowPage.GetComponentByID<SilverDynamicDataGrid>("800582fc-2092-45b8-b2ea-915b60c064db")
                                                .SetDataGridMode(DataGridMode.SingleSelect);
            // This grid drives the selection-change scenario, and it is allowed up to 5 seconds to
            // reach 3 rows.
            autoRunSelectionChange.Culture = Culture;
            // Its 3 rows must be present before any row can be selected below.
            FrameworkUnitTestAssertion.Assert(autoRunSelectionChange.TotalRowCountWithWait(3,
                                                    TimeSpan.FromSeconds(5)),
                                                   $"Data flow not working on data grid with single select mode for 'Value changed' event , expected row count is '3' and getting '{autoRunSelectionChange.TotalRowCount()}'");


            // prepare grid, which will be laoded from the simulated scenario..
            var valueChangScenario = runFlowPage.GetComponentByID<SilverDynamicDataGrid>("045d8d35-fc38-4354-bad2-1c5afb413cbb")
                                               .SetDataGridMode(DataGridMode.SingleSelect);
            // This grid is filled only when a row is selected in the grid above.
            valueChangScenario.Culture = Culture;
            // Before any selection, the dependent grid must stay at 0 rows. A non-zero count would
            // mean the data flow ran with nothing selected.
            FrameworkUnitTestAssertion.Assert(valueChangScenario.TotalRowCountWithWait(0, TimeSpan.FromSeconds(2)),
                      $"Selection change event gets triggers and runs the data flow even when no row is selected, expected row count on grid is '0' and getting '{valueChangScenario.TotalRowCount()}'");


            // Select the row, which will let us check the selection change
            autoRunSelectionChange.SelectRow(3);
            // Selecting row 3 must fill the dependent grid with exactly one row within 2 seconds.
            FrameworkUnitTestAssertion.Assert(valueChangScenario.TotalRowCountWithWait(1,
                                                    TimeSpan.FromSeconds(2)),
                                                   $"Data flow not working on row selection of single select data grid, expected row count is '1' and getting '{valueChangScenario.TotalRowCount()}'");

            // The produced row must match the selected row: row 3 maps to "Sanket Kadam".
            FrameworkUnitTestAssertion.Assert(valueChangScenario.IsCellValueMatched(1, "FullName", new[] { "Sanket Kadam" }),
                                       "Data flow not working on row selection of single select data grid, expected value is 'Sanket Kadam' for 'FullName' column of first row");


            // Now, we will select the two in row selection
            autoRunSelectionChange.SelectRow(2);
            // to validate whether the selection got changed on grid 
            FrameworkUnitTestAssertion.Assert(autoRunSelectionChange.HasRowSelected(2),
                      "Fail: Wasim khan row of 'valuechange' data grid does not get selected after clicking on it");

            // After switching the selection to row 2, the dependent grid's first row must now read
            // "Wasim Khan". This check has no wait; it comes right after the HasRowSelected check.
            FrameworkUnitTestAssertion.Assert(valueChangScenario.IsCellValueMatched(1, "FullName", new[] { "Wasim Khan" }),
                                      "Data flow not working on row selection of single select data grid, expected value is 'Wasim Khan' for 'FullName' column of first row");

            // Row 2 is selected again immediately before the event button is clicked, so the
            // triggered data flow runs with that row selected.
            autoRunSelectionChange.SelectRow(2);
            // validation of triggered event with single row selection on single select
            var eventButton = runFlowPage.GetComponentByID<SilverEventButton>("852d1d77-4f2d-47c1-8cb4-fe1b5d46201a");
            // Clicking the event button runs the data flow that fills the grid checked below.
            eventButton.Click();

            // define data grid from flow form
            var eventTriggerScenario = runFlowPage.GetComponentByID<SilverDynamicDataGrid>("3cf9e237-ae5e-47b5-b4f4-884212b004bd")
                                                .SetDataGridMode(DataGridMode.SingleSelect);
            // The grid filled by the event button gets the same Culture before it is read.
            eventTriggerScenario.Culture = Culture;

            // The event-triggered grid must reach exactly 1 row within 2 seconds.
            FrameworkUnitTestAssertion.Assert(eventTriggerScenario.TotalRowCountWithWait(1,
                                                   TimeSpan.FromSeconds(2)),
                                                   $"Data flow not working on data grid with single select mode for 'triggerd' event by click on event button, expected row count is '1' and getting '{eventTriggerScenario.TotalRowCount()}'");

            // The row produced by the event must have Address "Banglore".
            FrameworkUnitTestAssertion.Assert(eventTriggerScenario.IsCellValueMatched(1, "Address", new[] { "Banglore" }),
                                              "Data flow not working for 'triggerd' event, unable to map values on data grid with single select mode  expected value is 'Banglore' for 'AccountID' column of first row");


            // submit the form to perform the comparison
            // First to step 4 to test the refinements. we will check the refinment result.
            var submit1 = runFlowPage.GetComponentByID<SilverButton>("21245d66-9ff4-44dc-bf29-0b35bfbd1bff");
            // Submits this form, moving on to the next form where the refinement result is
            // checked.
            submit1.Click();
            // Components on the next form are looked up only after WaitForFormSubmit.
            runFlowPage.WaitForFormSubmit();

            // The event button and grid belong to the form shown after submission.
            var eventEditGrid = runFlowPage.GetComponentByID<SilverEventButton>("36866230-311f-4a86-9426-1e1faffbb49c");
            var inlineEditWithRefinedRows = runFlowPage.GetComponentByID<SilverDynamicDataGrid>("0957c806-b79a-4e95-97eb-d5c05881a98f")
                                                        .SetDataGridMode(DataGridMode.SingleSelect);

            // Both the event button and the grid must be loaded before the refined rows are read.
            FrameworkUnitTestAssertion.Assert(eventEditGrid.IsLoaded, $"Fail : Event button not loaded on the form");
            FrameworkUnitTestAssertion.Assert(inlineEditWithRefinedRows.IsLoaded, $"Fail : Data grid not loaded on the form");

            // The starting refined rows read "abc" and "xyz" in EmployeeName.
            FrameworkUnitTestAssertion.Assert(inlineEditWithRefinedRows.HasCellsValueMatchedByColumnNameWithWait("EmployeeName", new[] { "abc", "xyz" }, 10),
                                   $"Fail : Data grid 'EmployeeName' column values does not matched. Expected is 'abc, xyz' and actual is {String.Join(",", inlineEditWithRefinedRows.GetCellValuesFromAllrowsByColumnName("EmployeeName"))}"
                );

            // EntityName starts with the same "abc" and "xyz" values.
            FrameworkUnitTestAssertion.Assert(inlineEditWithRefinedRows.HasCellsValueMatchedByColumnNameWithWait("EntityName", new[] { "abc", "xyz" }, 10),
                                      $"Fail : Data grid 'EntityName' column values does not matched. Expected is 'abc, xyz' and actual is {String.Join(",", inlineEditWithRefinedRows.GetCellValuesFromAllrowsByColumnName("EntityName"))}"
                        );

            // City starts empty in both rows.
            FrameworkUnitTestAssertion.Assert(inlineEditWithRefinedRows.HasCellsValueMatchedByColumnNameWithWait("City", new[] { "", "" }, 10),
                                      $"Fail : Data grid 'City' column values does not matched. Expected is 'abc, xyz' and actual is {String.Join(",", inlineEditWithRefinedRows.GetCellValuesFromAllrowsByColumnName("City"))}"
                        );

            // The event button runs a data flow that changes only the first row: EmployeeName
            // becomes "Newabc", EntityName becomes "New_abc" and City becomes "Thane", while row 2
            // keeps "xyz" and an empty City.
            eventEditGrid.Click();

            // below step is required as page gets refreshed because unit test form has dependent form
            runFlowPage.WaitUntilSpinnerGone();

            // These values are read once, right after the spinner, and used only in the failure
            // messages below. The messages therefore show this snapshot, not the values at the
            // moment the wait timed out.
            var employeeNameBefereDataFlow = inlineEditWithRefinedRows.GetCellValuesFromAllrowsByColumnName("EmployeeName");
            var entityNameBefereDataFlow = inlineEditWithRefinedRows.GetCellValuesFromAllrowsByColumnName("EntityName");
            var city = inlineEditWithRefinedRows.GetCellValuesFromAllrowsByColumnName("City");

            // The grid must still hold 2 rows within 10 seconds after the event, so the refinement
            // updates rows in place without adding or removing any.
            FrameworkUnitTestAssertion.Assert(inlineEditWithRefinedRows.TotalRowCountWithWait(2, TimeSpan.FromSeconds(10)),
                                              $"Data flow not working on data grid with single select mode for 'triggerd' event by click on event button, expected row count is '1' and getting '{inlineEditWithRefinedRows.TotalRowCount()}'");

            // Only the first row's EmployeeName changes, from "abc" to "Newabc".
            FrameworkUnitTestAssertion.Assert(inlineEditWithRefinedRows.HasCellsValueMatchedByColumnNameWithWait("EmployeeName", new[] { "Newabc", "xyz" }, 10),
                                          $"Fail : Data grid 'EmployeeName' column values does not matched. Expected is 'Newabc, xyz' and actual is {String.Join(",", employeeNameBefereDataFlow)}"
                            );

            // Only the first row's EntityName changes, from "abc" to "New_abc".
            FrameworkUnitTestAssertion.Assert(inlineEditWithRefinedRows.HasCellsValueMatchedByColumnNameWithWait("EntityName", new[] { "New_abc", "xyz" }, 10),
                                      $"Fail : Data grid 'EntityName' column values does not matched. Expected is 'New_abc, xyz' and actual is {String.Join(",", entityNameBefereDataFlow)}"
                            );

            // The first row's City changes from empty to "Thane", and the second row's City stays
            // empty.
            FrameworkUnitTestAssertion.Assert(inlineEditWithRefinedRows.HasCellsValueMatchedByColumnNameWithWait("City", new[] { "Thane", "" }, 10),
                                  $"Fail : Data grid 'City' column values does not matched. Expected is 'abc, xyz' and actual is {String.Join(",", city)}"
                            );
        }

        /// <summary>
        /// Runs the shared validation routine on the flow that uses legacy form rules. Unlike the
        /// data flow tests, no flow is started before or after.
        /// </summary>
        [Test]
        public void SingleSelectModeValidationTestWithLegacyFormRules()
        {
            // The whole test runs inside RunTest with the driver it supplies.
            WebTestRunner.RunTest(driver =>
            {
                // This flow ID is the only difference from the active-form-flows validation test.
                RunFlowPage runFlowPage = new RunFlowPage(driver,
                                                       flowId: "f075ecf3-adc9-11e7-9c20-902b34b3b5cb",
                                                       UserId, Password);
                // The page must finish loading before the validation routine looks up its
                // components.
                runFlowPage.WaitForPortalSpinner();

                // SingleSelectModeValidationRule receives the loaded page and performs all the
                // checks.
                SingleSelectModeValidationRule(runFlowPage);
            });
        }

        /// <summary>
        /// Runs the same validation routine on the active-form-flows version of the form.
        /// </summary>
        [Test]
        public void SingleSelectModeValidationTestWithActiveFormFlows()
        {
            // As with the legacy variant, no flow is started around this run.
            WebTestRunner.RunTest(driver =>
            {
                // Opens the active-form-flows validation form with credentials.
                RunFlowPage runFlowPage = new RunFlowPage(driver, flowId: "9218b4d0-9ecb-11ea-9cca-902b34b3f4ae"
                                                              , UserId, Password);
                // Waits for the spinner before the shared routine reads the page.
                runFlowPage.WaitForPortalSpinner();
                // The same validation routine runs here as in the legacy variant, so both form
                // rule styles must meet the same expectations.
                SingleSelectModeValidationRule(runFlowPage);
            });
        }
    }
}
