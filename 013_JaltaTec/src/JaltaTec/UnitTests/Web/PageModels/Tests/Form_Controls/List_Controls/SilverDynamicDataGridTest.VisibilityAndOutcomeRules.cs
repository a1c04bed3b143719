using JaltaTec.UnitTests.Web.PageModels.Controls;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Form_Controls.List_Controls
{
    public partial class SilverDynamicDataGridTest : BaseUnitTest
    {
        /// <summary>
        /// Case : To test the data grid with multiSelectMode mode, inlineEditMode mode, outputAllMode mode, propertyGridMode mode and singleSelectMode mode
        /// On form load, all columns from various datagrid should be rendered 
        /// In percision mode, mapped values from multiSelectMode  perservation mode,inlineEditMode perservation mode,outputAllMode perservation mode, propertyGridMode perservation mode and singleSelectMode perservation mode
        /// </summary>
        [Test()]
        public  void MapValuesFromAllModesToPropertyGridMode()
        { 
            WebTestRunner.RunTest((RemoteWebDriver driver) =>
            {
                //find component by flow id for run flow page to access datagrid control
                RunFlowPage runFlowPage = new RunFlowPage(driver, "8515e04c-ad94-11e7-9c20-902b34b3b5cb", UserId, Password);
                // This is used only in the failure messages below, to name the mode the result
                // grids are read in.
                var perservationGridValueMode = "property grid";
                // SetDataGridMode tells the page model which mode each grid runs in. The ids are
                // fixed by the flow's form design and must match it.
                var multiSelectModeGrid = runFlowPage.GetComponentByID<SilverDynamicDataGrid>("ff1d360b-49c1-47fe-b0a5-598dcad792ef").SetDataGridMode(DataGridMode.MultipleSelect);
                var inlineEditModeGrid = runFlowPage.GetComponentByID<SilverDynamicDataGrid>("6e609e75-ffdc-4ec3-ba56-084d7878f1d4").SetDataGridMode(DataGridMode.InlineEdit);
                var propertyGridModeGrid = runFlowPage.GetComponentByID<SilverDynamicDataGrid>("800582fc-2092-45b8-b2ea-915b60c064db").SetDataGridMode(DataGridMode.PropertyGridEdit);
                var outputAllModeGrid = runFlowPage.GetComponentByID<SilverDynamicDataGrid>("3cf9e237-ae5e-47b5-b4f4-884212b004bd").SetDataGridMode(DataGridMode.OutputAll);
                var singleSelectModeGrid = runFlowPage.GetComponentByID<SilverDynamicDataGrid>("649e502d-c412-4dd7-abd7-a0ebc6de7c28").SetDataGridMode(DataGridMode.SingleSelect);

                // The submit button has the same id as the one in VisibilityAndDisabilityTest.
                var submitButton = runFlowPage.GetComponentByID<SilverButton>("21245d66-9ff4-44dc-bf29-0b35bfbd1bff");

                // Every grid gets the test's Culture before any assertion reads its cells.
                multiSelectModeGrid.Culture = Culture;
                inlineEditModeGrid.Culture = Culture;
                propertyGridModeGrid.Culture = Culture;
                outputAllModeGrid.Culture = Culture;
                singleSelectModeGrid.Culture = Culture;

                //Assert that DataGrid loaded on form load with multiSelectMode
                FrameworkUnitTestAssertion.Assert(multiSelectModeGrid.IsLoaded, $"Fail: Data grid as multiSelectMode is not loaded on form load");
                //Assert that DataGrid loaded on form load with inlineEditMode
                FrameworkUnitTestAssertion.Assert(inlineEditModeGrid.IsLoaded, $"Fail: Data grid as inlineEditMode is not loaded on form load");
                //Assert that DataGrid loaded on form load with propertyGridMode
                FrameworkUnitTestAssertion.Assert(propertyGridModeGrid.IsLoaded, $"Fail: Data grid as propertyGridMode is not loaded on form load");
                //Assert that DataGrid loaded on form load with outputAllMode
                FrameworkUnitTestAssertion.Assert(outputAllModeGrid.IsLoaded, $"Fail: Data grid as outputAllMode is not loaded on form load");
                //Assert that DataGrid loaded on form load with singleSelectMode
                FrameworkUnitTestAssertion.Assert(singleSelectModeGrid.IsLoaded, $"Fail: Data grid as outputAllMode is not loaded on form load");

                //Select all rows
                multiSelectModeGrid.SelectAllRows();
                //Select single rows
                multiSelectModeGrid.SelectRow(3);
                //Select single rows
                propertyGridModeGrid.SelectRow(2);
                //Select single rows
                singleSelectModeGrid.SelectRow(3);

                //Submit to trigger event
                submitButton.Click();

                // Every component below belongs to the next form. Looking them up before the
                // submit ends would read the form just left.
                runFlowPage.WaitForFormSubmit();

                //find component by flow id for run flow page to access datagrid control
                var textBoxTestTitle = runFlowPage.GetComponentByID<SilverLabel>("090e3a8c-a92f-4283-9f44-2791f25fc81a");
                // This id is the same one the multi select grid used on the first form. The lookup
                // is only right because WaitForFormSubmit ran first; an earlier lookup could bind
                // to the old grid.
                var resultMultiSelectMode = runFlowPage.GetComponentByID<SilverDynamicDataGrid>("ff1d360b-49c1-47fe-b0a5-598dcad792ef").SetDataGridMode(DataGridMode.PropertyGridEdit);
                var resultInlineEditMode = runFlowPage.GetComponentByID<SilverDynamicDataGrid>("cdfe2aae-3284-48a6-bd35-e6501d2ccd1a").SetDataGridMode(DataGridMode.PropertyGridEdit);
                var resultPropertyGridMode = runFlowPage.GetComponentByID<SilverDynamicDataGrid>("f8ce784d-eac2-4f8d-b704-8ad59b37d651").SetDataGridMode(DataGridMode.PropertyGridEdit);
                var resultOutputAllMode = runFlowPage.GetComponentByID<SilverDynamicDataGrid>("5b52b8e1-1e5f-4a7f-85c0-7b77aa52f930").SetDataGridMode(DataGridMode.PropertyGridEdit);
                var resultSingleSelect = runFlowPage.GetComponentByID<SilverDynamicDataGrid>("07860cf2-8be3-4915-8739-60332f1cd36c").SetDataGridMode(DataGridMode.PropertyGridEdit);


                // The result grids also get Culture before their cells are compared.
                resultMultiSelectMode.Culture = Culture;
                resultInlineEditMode.Culture = Culture;
                resultPropertyGridMode.Culture = Culture;
                resultOutputAllMode.Culture = Culture;
                resultSingleSelect.Culture = Culture;

                //Assert that DataGrid loaded on form load for perservation mode with multiSelectMode
                FrameworkUnitTestAssertion.Assert( resultMultiSelectMode.IsLoaded, "Fail: Data grid as is not loaded on form load");
                //Assert that DataGrid loaded on form load for perservation mode with inlineEditMode
                FrameworkUnitTestAssertion.Assert( resultInlineEditMode.IsLoaded, "Fail: Data grid as is not loaded on form load");
                //Assert that DataGrid loaded on form load for perservation mode with propertyGridMode
                FrameworkUnitTestAssertion.Assert( resultPropertyGridMode.IsLoaded, "Fail: Data grid as is not loaded on form load");
                //Assert that DataGrid loaded on form load for perservation mode with outputAllMode
                FrameworkUnitTestAssertion.Assert( resultOutputAllMode.IsLoaded, "Fail: Data grid as is not loaded on form load");
                //Assert that DataGrid loaded on form load for perservation mode with singleSelect
                FrameworkUnitTestAssertion.Assert( resultSingleSelect.IsLoaded, "Fail: Data grid as is not loaded on form load");

                // Row picks on the first form decide these lists. Output all and inline edit get
                // no picks and carry all three rows. Multi select takes SelectAllRows and then
                // SelectRow(3), and expects only Washington and Mumbai, so the second click takes
                // row 3 back out. Single select with SelectRow(3) expects Chennai alone, which
                // puts Chennai at row 3.
                FrameworkUnitTestAssertion.Assert(resultMultiSelectMode.HasCellsValueMatchedByColumnNameWithWait("Address", new string[] { "Washington", "Mumbai" }, 10), $"Data Grid: Unable to mapped values from multi select mode to {perservationGridValueMode} mode");
                FrameworkUnitTestAssertion.Assert(resultOutputAllMode.HasCellsValueMatchedByColumnNameWithWait("Address", new string[] { "Washington", "Mumbai", "Chennai" }, 10), $"Data Grid: Unable to mapped values from output all mode to {perservationGridValueMode} mode");
                FrameworkUnitTestAssertion.Assert(resultInlineEditMode.HasCellsValueMatchedByColumnNameWithWait("Address", new string[] { "Washington", "Mumbai", "Chennai" }, 10), $"Data Grid: Unable to mapped values from inline edit mode to {perservationGridValueMode} mode");
                // The property grid had only row 2 picked, yet all three addresses are expected,
                // so the row pick does not narrow what this mode passes on.
                FrameworkUnitTestAssertion.Assert(resultPropertyGridMode.HasCellsValueMatchedByColumnNameWithWait("Address", new string[] { "Washington", "Mumbai", "Chennai" }, 10), $"Data Grid: Unable to mapped values from property grid mode to {perservationGridValueMode} mode");
                FrameworkUnitTestAssertion.Assert(resultSingleSelect.HasCellsValueMatchedByColumnNameWithWait("Address", new string[] { "Chennai" }, 10), $"Data Grid: Unable to mapped values from single select mode to {perservationGridValueMode} mode");
           });
        }

        /// <summary>
        /// Case : To test Datagrid visibility and disability with flow datalegacy forms
        /// HideValueWhenControlIsDisabled feature Testing
        /// Case 1: if disabled then displayParentName should be hidden with Initially Visible then hidden, Initially enable then disable
        /// Case 2: if enable then displayParentName  should be visible with Initially Hidden then visible, Initially disable then enable
        /// </summary>
        [Test()]
        public  void VisibilityAndDisabilityTestWithLegacyFormRules()
        {
            // This is the legacy form flow. It runs the same shared steps as the active form test
            // below.
            WebTestRunner.RunTest((RemoteWebDriver driver) =>
            {
                //find component by flow id for run flow page
                RunFlowPage runFlowPage = new RunFlowPage(driver, "37c8a195-ab3b-11e7-9c20-902b34b3b5cb", UserId, Password);
                // Wait for the portal spinner first, because the shared steps start by checking
                // that the grids are loaded.
                runFlowPage.WaitForPortalSpinner();
                //Assert data row of visibility is hidden with Initially Visible then hidden
                VisibilityAndDisabilityTest(runFlowPage);
                
            });
        }

        /// <summary>
        /// Case : To test Datagrid visibility and disability with flow data with active form flows
        /// HideValueWhenControlIsDisabled Testing
        /// Case 1: if disabled then displayParentName should be hidden with Initially Visible then hidden, Initially enable then disable
        /// Case 2: if enable then displayParentName  should be visible with Initially Hidden then visible, Initially disable then enable
        /// </summary>
        [Test()]
        public  void VisibilityRuleTestWithActiveFormFlows()
        {
            // This is the active form flow. Unlike the legacy variant, its page is opened without
            // UserId and Password.
            WebTestRunner.RunTest((RemoteWebDriver driver) =>
            {
                //find component by flow id for run flow page
                RunFlowPage runFlowPage = new RunFlowPage(driver, "3683fa3e-982a-11ea-9cc6-902b34b3f4ae");
                // Wait for the portal spinner first, because the shared steps start by checking
                // that the grids are loaded.
                runFlowPage.WaitForPortalSpinner();
                //Assert data grid of visibility is hidden with Initially Visible then hidden
                VisibilityAndDisabilityTest(runFlowPage);
            });
        }

        /// <summary>
        /// Both visibility tests share these steps, so every component id here must exist on both
        /// flows' forms. The order matters: initial states are checked, then "admin" flips every
        /// rule, then other text restores the initial states, and then the second form is checked
        /// after submit.
        /// </summary>
        private void VisibilityAndDisabilityTest(RunFlowPage runFlowPage)
        {
            //Initially data grid must be visible
            var dataGridInitiallyVisibleThenHidden = runFlowPage.GetComponentByID<SilverDynamicDataGrid>("649e502d-c412-4dd7-abd7-a0ebc6de7c28");
            //Initially data grid must be hidden
            var dataGridInitiallyHiddenThenVisible = runFlowPage.GetComponentByID<SilverDynamicDataGrid>("71ad354b-0253-4237-a7fa-d1d8ec27154a");
            //Initially data grid must be enable
            var  dataGridInitiallyEnableThenDisable = runFlowPage.GetComponentByID<SilverDynamicDataGrid>("3fcc48c6-1bed-4dbc-9fda-66c2012f4dd8");
            //Initially data grid must be disable
            var dataGridInitiallyDisableThenEnable = runFlowPage.GetComponentByID<SilverDynamicDataGrid>("9cd81127-3e09-44d9-b5aa-d529757f77c7");
            //Initially data grid must be Hidden
            var dataGridInitiallyHiddenThenVisibleViaFlowData = runFlowPage.GetComponentByID<SilverDynamicDataGrid>("3db386d5-cdb0-47ba-8fa4-c619fbb98339");
            //Initially data grid must be disabled
            var dataGridInitiallyDisableThenEnableViaFlowData = runFlowPage.GetComponentByID<SilverDynamicDataGrid>("d651b47e-d8d9-4eda-b885-7d77d928e75e");

            var textBoxWithAdmin = runFlowPage.GetComponentByID<SilverTextBox>("6f623b2b-1c99-465a-8eed-3c1ec043138a");
            var submitButton = runFlowPage.GetComponentByID<SilverButton>("21245d66-9ff4-44dc-bf29-0b35bfbd1bff");

            dataGridInitiallyVisibleThenHidden.Culture = Culture;
            dataGridInitiallyHiddenThenVisible.Culture = Culture;
            dataGridInitiallyEnableThenDisable.Culture = Culture;
            dataGridInitiallyDisableThenEnable.Culture = Culture;
            dataGridInitiallyHiddenThenVisibleViaFlowData.Culture = Culture;
            dataGridInitiallyDisableThenEnableViaFlowData.Culture = Culture;
            //Assert that data grid loaded on form load
            FrameworkUnitTestAssertion.Assert(dataGridInitiallyVisibleThenHidden.IsLoaded, $"Fail: Data grid as is not loaded on form load");
            //Assert that data grid loaded on form load
            FrameworkUnitTestAssertion.Assert(dataGridInitiallyEnableThenDisable.IsLoaded, $"Fail: Data grid as is not loaded on form load");
            //Assert that data grid loaded on form load
            FrameworkUnitTestAssertion.Assert(dataGridInitiallyDisableThenEnableViaFlowData.IsLoaded, $"Fail: Data grid as is not loaded on form load");

            //Assert that data grid should visible with "Initially Visible then Hidden"
            FrameworkUnitTestAssertion.Assert(dataGridInitiallyVisibleThenHidden.IsVisible(), $"InitiallyVisibleThenHidden data grid is expected to be visibile initially, but it is not.");
            //Assert that data grid should hidden with "Initially Hidden then Visible"
            FrameworkUnitTestAssertion.Assert(!dataGridInitiallyHiddenThenVisible.IsVisible(), $"InitiallyHiddenThenVisible data grid is expected to be hidden initially, but it is not.");
            //Assert that data grid should enable with "Initially Enable then Disable"
            FrameworkUnitTestAssertion.Assert(!dataGridInitiallyEnableThenDisable.IsDisabled(), $"InitiallyEnableThenDisable data grid is expected to be enable initially, but it is not.");
            //Assert that data grid should disable with "Initially Disable then Enable"
            FrameworkUnitTestAssertion.Assert(dataGridInitiallyDisableThenEnable.IsDisabled(), $"InitiallyDisableThenEnable data grid is expected to be disable initially, but it is not.");

            // Typing "admin" is the only trigger for the rule changes checked next.
            textBoxWithAdmin.Text = "admin";

            //Assert that data grid hidden with "Initially Visible then Hidden"
            FrameworkUnitTestAssertion.Assert(dataGridInitiallyVisibleThenHidden.IsHiddenWithWait(), $"InitiallyVisibleThenHidden data grid is expected to be hidden as text box contains 'admin', but it is not.");
            //Assert that data grid visible with "Initially Hidden then Visible"
            FrameworkUnitTestAssertion.Assert(dataGridInitiallyHiddenThenVisible.IsVisible(), $"InitiallyHiddenThenVisible data grid is expected to be visible as text box contains 'admin', but it is not.");
            //Assert that data grid disable with "Initially Enable then Disable" and Hide selected value when disabled
            FrameworkUnitTestAssertion.Assert(dataGridInitiallyEnableThenDisable.IsDisabled(), $"InitiallyEnableThenDisable data grid is expected to be disable as text box contains 'admin', but it is not.");
            FrameworkUnitTestAssertion.Assert(dataGridInitiallyEnableThenDisable.IsValueHiddenWhenControlIsDisabled(), "Fail: Combobox selected value is displayed when control is disabled even after 'HideValueWhenControlIsDisabled' set as true");
            // This reads the table's rendered CSS as well as the helper check above. A disabled
            // grid with HideValueWhenControlIsDisabled on must have visibility set to hidden.
            dataGridInitiallyEnableThenDisable.AssertTableStyle("visibility", "hidden", "Fail: Table should not be visible when control is disable even after 'HideValueWhenControlIsDisabled' set as true");
            //Assert that data grid enable with "Initially Disable then Enable"
            FrameworkUnitTestAssertion.Assert(!dataGridInitiallyDisableThenEnable.IsDisabled(), $"InitiallyDisableThenEnable data grid is expected to be enable as text box contains 'admin', but it is not.");

            //Assert that grid visiblility is handled via executing visibility rule on startup
            FrameworkUnitTestAssertion.Assert(dataGridInitiallyHiddenThenVisibleViaFlowData.IsVisible(), "HiddenThenVisible datagrid is expected to be visible on visibility rule gets executed at startup");
            //Assert that grid lock and readonly is handled via executing readonly function on startup
            FrameworkUnitTestAssertion.Assert(!dataGridInitiallyDisableThenEnableViaFlowData.IsDisabled(), "DisableThenEnable datagrid is expected to be enable on visibility rule gets executed at startup");

            // Any text other than "admin" must put each grid back in its starting state. The
            // checks below repeat the initial expectations exactly.
            textBoxWithAdmin.Text = " ";

            //Assert that data grid visible with "Initially Visible then Hidden" 
            FrameworkUnitTestAssertion.Assert(dataGridInitiallyVisibleThenHidden.IsVisibleWithWait(), $"InitiallyVisibleThenHidden data grid is expected to be visible as text box does not contains 'admin' value, but it is not.");
            //Assert that data grid hidden with "Initially Hidden then Visible"
            FrameworkUnitTestAssertion.Assert(!dataGridInitiallyHiddenThenVisible.IsVisible(), $"InitiallyHiddenThenVisible data grid is expected to be hidden as text box does not contains 'admin' value, but it is not.");
            //Assert that data grid enable with "Initially Enable then Disable"
            FrameworkUnitTestAssertion.Assert(!dataGridInitiallyEnableThenDisable.IsDisabled(), $"InitiallyEnableThenDisable data grid is expected to be enable as text box does not contains 'admin' value, but it is not.");
            //Assert that data grid disable with "Initially Disable then Enable"
            FrameworkUnitTestAssertion.Assert(dataGridInitiallyDisableThenEnable.IsDisabled(), $"InitiallyDisableThenEnable data grid is expected to be disable as text box does not contains 'admin' value, but it is not.");

            // The wait after the click must finish before the second form's grids are looked up.
            submitButton.Click();
            runFlowPage.WaitForFormSubmit();
            //find component by flow id for run flow page
            var hiddenViaFlowData = runFlowPage.GetComponentByID<SilverDynamicDataGrid>("85066de7-8c28-4bd6-9bb8-d5e1a5e8dd8f");
            var enabledViaFlowData = runFlowPage.GetComponentByID<SilverDynamicDataGrid>("fbb7a76a-cd8c-41b1-8729-1384f00aa04c");
            var disabledViaFlowData = runFlowPage.GetComponentByID<SilverDynamicDataGrid>("eceff1fb-ddc8-44a5-a1da-fbbb1e106832");
            // This id also names the initially-visible-then-hidden grid on the first form. The
            // wait after submit is what makes this lookup land on the second form's grid.
            var visibleViaFlowData = runFlowPage.GetComponentByID<SilverDynamicDataGrid>("649e502d-c412-4dd7-abd7-a0ebc6de7c28");

            visibleViaFlowData.Culture = Culture;
            hiddenViaFlowData.Culture = Culture;
            enabledViaFlowData.Culture = Culture;
            disabledViaFlowData.Culture = Culture;

            //Assert that data grid loaded on form load
            FrameworkUnitTestAssertion.Assert(enabledViaFlowData.IsLoaded, $"Fail: Enabled data grid via flow data is not loaded on form load");
            //Assert that data grid loaded on form load
            FrameworkUnitTestAssertion.Assert(disabledViaFlowData.IsLoaded, $"Fail: Disabled data grid via flow data is not loaded on form load");
            //Assert that data grid loaded on form load
            FrameworkUnitTestAssertion.Assert(visibleViaFlowData.IsLoaded, $"Fail: Visible data grid via flow data as is not loaded on form load");

            //Assert that data grid should visible via flow data
            FrameworkUnitTestAssertion.Assert(visibleViaFlowData.IsVisibleWithWait(), "'visible' data grid is expected to be visibile from flow data, but it is not.");
            //Assert that data grid should hide via flow data
            FrameworkUnitTestAssertion.Assert(hiddenViaFlowData.IsHiddenWithWait(), $"'Hidden' data grid is expected to be hidden from flow data, but it is not.");
            //Assert that data grid should enable via flow data
            FrameworkUnitTestAssertion.Assert(enabledViaFlowData.IsEnabledWithWait(), $"'enable' data grid is expected to be enable from flow data, but it is not.");
            //Assert that data grid should disable via flow data
            FrameworkUnitTestAssertion.Assert(disabledViaFlowData.IsDisabledWithWait(), $"'disable' data grid is expected to be disable from flow data, but it is not.");

            //find component by flow id for run flow page
            var dataGridVisibilityCheckViaRuleRunAtLalchSelectionChanged = runFlowPage.GetComponentByID<SilverDynamicDataGrid>("2b527038-44f2-447c-bdbb-037c171f8d22");
            // A rule hides this grid at launch and then follows the selection in the grid above
            // it. Row 1 shows it and row 2 hides it again, so the two SelectRow calls below must
            // keep this order.
            var dataGridHiddenViaRuleRunAtLaunchSelectionChanged = runFlowPage.GetComponentByID<SilverDynamicDataGrid>("d0f04cf9-2da9-4801-a5ee-2fd7b54511c0");

            dataGridVisibilityCheckViaRuleRunAtLalchSelectionChanged.Culture = Culture;
            dataGridHiddenViaRuleRunAtLaunchSelectionChanged.Culture = Culture;

            //Assert dataGridHiddenViaRuleRunAtStartup grid is not visible on run-time launch.
            FrameworkUnitTestAssertion.Assert(dataGridHiddenViaRuleRunAtLaunchSelectionChanged.IsHiddenWithWait(), $"Fail: dataGridHiddenViaRuleRunAtStartup is visible, expected not to be visible by rule run at startup. ");

            //Selected first row 
            dataGridVisibilityCheckViaRuleRunAtLalchSelectionChanged.SelectRow(1);
            //Assert dataGridHiddenViaRuleRunAtLaunchSelectionChanged grid is visible
            FrameworkUnitTestAssertion.Assert(dataGridHiddenViaRuleRunAtLaunchSelectionChanged.IsVisibleWithWait(), $"Fail: dataGridHiddenViaRuleRunAtStartup is not visible, expected to be visible by rule run at selection changed. ");

            //Select second row
            dataGridVisibilityCheckViaRuleRunAtLalchSelectionChanged.SelectRow(2);
            //Assert dataGridHiddenViaRuleRunAtLaunchSelectionChanged grid is hidden
            FrameworkUnitTestAssertion.Assert(dataGridHiddenViaRuleRunAtLaunchSelectionChanged.IsHiddenWithWait(), $"Fail: dataGridHiddenViaRuleRunAtStartup is visible, expected not to be visible by rule run at selection changed. ");
        }

        /// <summary>
        /// Case : To test the data grid visibility and disability via executing outcome rule with legacy forms
        ///  Condition 1: if disabled then DisableWhenUsingOutcome should be hidden and HideValueWhenControlIsDisabled should hide the selected value.
        ///  Condition 2: if enable then EnableWhenUsingOutcome should be visible
        /// </summary>
        [Test()]
        public  void OutcomeRuleTestWithLegacyFormRules()
        {
            // This is the legacy form flow. It runs the same OutcomeRule steps as the active form
            // test below.
            WebTestRunner.RunTest((RemoteWebDriver driver) =>
            {
                //find component by flow id for run flow page
                RunFlowPage runFlowPage = new RunFlowPage(driver, "9a005b90-ad02-11e7-9c20-902b34b3b5cb", UserId, Password);
                
                //Assert the outcome rule evaluation
                OutcomeRule(runFlowPage, driver);

            });
        }

        /// <summary>
        /// Case : To test the data grid visibility and disability via executing outcome rule with active form flows
        ///  Condition 1: if disabled then DisableWhenUsingOutcome should be disable and HideValueWhenControlIsDisabled should hide the selected value.
        ///  Condition 2: if enable then EnableWhenUsingOutcome should be visible
        /// </summary>
        [Test()]
        public  void OutcomeRuleTestWithActiveFormFlows()
        {
            // This is the active form flow. It runs the same OutcomeRule steps as the legacy test
            // above.
            WebTestRunner.RunTest((RemoteWebDriver driver) =>
            {
                //find component by flow id for run flow page
                RunFlowPage runFlowPage = new RunFlowPage(driver, "873911f9-95dd-11ea-9cc4-902b34b3f4ae", UserId, Password);

                //Assert the outcome rule evaluation
                OutcomeRule(runFlowPage, driver);

            });
        }
    }
}
