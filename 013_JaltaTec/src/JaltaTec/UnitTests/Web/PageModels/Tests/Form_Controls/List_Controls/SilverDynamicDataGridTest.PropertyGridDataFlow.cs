/*
 * Selenium UI tests that open run-flow forms, find dynamic data grids and other controls by ID,
 * and check how row data moves between grids in different display modes. Each test runs inside
 * WebTestRunner.RunTest, which supplies the driver. A RunFlowPage is built from that driver, and
 * every control is looked up through the page before it is used. On each grid, SetDataGridMode is
 * chained onto the lookup and Culture is assigned before any reads. After a submit, or after the
 * edit dialog closes, the tests look the grids up again rather than reusing the earlier objects.
 * The legacy-rule and active-flow tests are paired: each pair opens a different flow and then
 * calls the same shared helper.
 */
using System;
using System.Linq;
using JaltaTec.UnitTests.Web.PageModels.Action;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium;
using OpenQA.Selenium.Interactions;
using OpenQA.Selenium.Remote;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Form_Controls.List_Controls
{
    public partial class SilverDynamicDataGridTest : BaseUnitTest
    {
        /// <summary>
        /// Fills four grids that each use a different mode and submits the form. On the next page
        /// it checks that Address values reached read-only grids, and that the row selection from
        /// the multi-select grid did not carry over.
        /// </summary>
        [Test]
        public void MapValuesFromAllModesToInfoOnlyMode()
        {
            // Everything below runs inside this lambda, and the driver it receives is the one the
            // page, the grids and the button all operate through.
            WebTestRunner.RunTest(driver =>
            {
                // Opens the flow under test with the base class credentials; every
                // GetComponentByID call below depends on this page object.
                RunFlowPage runFlowPage = new RunFlowPage(driver, "733608c1-ae57-11e7-9c20-902b34b3b5cb", UserId, Password);
                string infoOnlyMode = "Info Only";
                // SetDataGridMode is chained onto each lookup, so every variable already has its
                // mode set before any interaction; the four source grids cover MultipleSelect,
                // InlineEdit, PropertyGridEdit and OutputAll.
                SilverDynamicDataGrid multiSelectDG = runFlowPage.GetComponentByID<SilverDynamicDataGrid>("ff1d360b-49c1-47fe-b0a5-598dcad792ef").SetDataGridMode(DataGridMode.MultipleSelect);
                SilverDynamicDataGrid inlineEditDG = runFlowPage.GetComponentByID<SilverDynamicDataGrid>("6e609e75-ffdc-4ec3-ba56-084d7878f1d4").SetDataGridMode(DataGridMode.InlineEdit);
                SilverDynamicDataGrid propertyGridEditDG = runFlowPage.GetComponentByID<SilverDynamicDataGrid>("800582fc-2092-45b8-b2ea-915b60c064db").SetDataGridMode(DataGridMode.PropertyGridEdit);
                SilverDynamicDataGrid outputAllDG = runFlowPage.GetComponentByID<SilverDynamicDataGrid>("3cf9e237-ae5e-47b5-b4f4-884212b004bd").SetDataGridMode(DataGridMode.OutputAll);
                // This button submits the form; the result grids only exist after the click and
                // the wait below.
                SilverButton btn = runFlowPage.GetComponentByID<SilverButton>("21245d66-9ff4-44dc-bf29-0b35bfbd1bff");
                // Culture is assigned on every grid object, here and after each later re-fetch,
                // before any of its values are read.
                multiSelectDG.Culture = Culture;
                inlineEditDG.Culture = Culture;
                propertyGridEditDG.Culture = Culture;
                outputAllDG.Culture = Culture;

                //Check dgs are getting loaded or not
                FrameworkUnitTestAssertion.Assert(multiSelectDG.IsLoaded, "Fail: Data grid as multiSelectMode is not loaded on form load");
                // All four grids must report loaded before rows are selected, or the selections
                // below would act on an unloaded grid.
                FrameworkUnitTestAssertion.Assert(inlineEditDG.IsLoaded, "Fail: Data grid as inlineEditMode is not loaded on form load");
                FrameworkUnitTestAssertion.Assert(propertyGridEditDG.IsLoaded, "Fail: Data grid as propertyGridMode is not loaded on form load");
                FrameworkUnitTestAssertion.Assert(outputAllDG.IsLoaded, "Fail: Data grid as outputAllMode is not loaded on form load");

                //select some rows on different data grid
                multiSelectDG.SelectRowsUsingShiftKey(new int[] { 3, 2 });
                // Rows 3 and 2 are picked first with the shift-key helper, then row 1 is passed
                // alone; the later check expects exactly two Address values from this grid.
                multiSelectDG.SelectRowsUsingShiftKey(new int[] { 1 });
                // A row is also selected in the property-grid-mode grid, but its mapped result is
                // still expected to hold all three addresses.
                propertyGridEditDG.SelectRow(2);

                //click on button to submit data
                btn.Click();
                // Waits for the submit to finish so that the lookups below find the controls of
                // the resulting page.
                runFlowPage.WaitForFormSubmit();

                SilverLabel lblMessage = runFlowPage.GetComponentByID<SilverLabel>("caa93288-1c1f-4c26-aa9d-4d24cb9b18f6");
                // This reuses the ID of the multi-select source grid but now reads it in InfoOnly
                // mode, because the mapped values appear in the same component after submit.
                SilverDynamicDataGrid infoOnlyDG = runFlowPage.GetComponentByID<SilverDynamicDataGrid>("ff1d360b-49c1-47fe-b0a5-598dcad792ef").SetDataGridMode(DataGridMode.InfoOnly);
                // The other three sources map into their own result grids, each with a separate ID
                // and also read as InfoOnly.
                SilverDynamicDataGrid inlineEditDGMappedResults = runFlowPage.GetComponentByID<SilverDynamicDataGrid>("cdfe2aae-3284-48a6-bd35-e6501d2ccd1a").SetDataGridMode(DataGridMode.InfoOnly);
                SilverDynamicDataGrid propertyGridEditDGMappedResults = runFlowPage.GetComponentByID<SilverDynamicDataGrid>("f8ce784d-eac2-4f8d-b704-8ad59b37d651").SetDataGridMode(DataGridMode.InfoOnly);
                SilverDynamicDataGrid outputAllDGMappedResults = runFlowPage.GetComponentByID<SilverDynamicDataGrid>("5b52b8e1-1e5f-4a7f-85c0-7b77aa52f930").SetDataGridMode(DataGridMode.InfoOnly);
                infoOnlyDG.Culture = Culture;
                inlineEditDGMappedResults.Culture = Culture;
                propertyGridEditDGMappedResults.Culture = Culture;
                outputAllDGMappedResults.Culture = Culture;

                //Check DGs values are mapped correctly
                FrameworkUnitTestAssertion.Assert(infoOnlyDG.IsLoaded, "Fail: Data grid as is not loaded on form load");
                // Each result grid must be loaded before its cell values are compared below.
                FrameworkUnitTestAssertion.Assert(inlineEditDGMappedResults.IsLoaded, "Fail: Data grid as is not loaded on form load");
                FrameworkUnitTestAssertion.Assert(propertyGridEditDGMappedResults.IsLoaded, "Fail: Data grid as is not loaded on form load");
                FrameworkUnitTestAssertion.Assert(outputAllDGMappedResults.IsLoaded, "Fail: Data grid as is not loaded on form load");

                //Check row selections are not mapped
                FrameworkUnitTestAssertion.Assert(infoOnlyDG.GetSelectedRowsCount() == 0, $"Fail:Info Only grid mode should not have any row as selected, Expecting selected row count as 0, but getting '{infoOnlyDG.GetSelectedRowsCount()}' ");

                //check values from multi select got mapped to info only mode
                FrameworkUnitTestAssertion.Assert(infoOnlyDG.HasCellsValueMatchedByColumnNameWithWait("Address", new[] { "Washington", "Mumbai" }, 10), $"Data Grid: Unable to mapped values from multi select mode to {infoOnlyMode} mode");

                //check values from output all mode grid got mapped to info only mode grid
                FrameworkUnitTestAssertion.Assert(outputAllDGMappedResults.HasCellsValueMatchedByColumnNameWithWait("Address", new[] { "Washington", "Mumbai", "Chennai" }, 10), $"Data Grid: Unable to mapped values from output all mode to {infoOnlyMode} mode");

                //check values from Inline edit mode grid got mapped to info only mode grid
                FrameworkUnitTestAssertion.Assert(inlineEditDGMappedResults.HasCellsValueMatchedByColumnNameWithWait("Address", new[] { "Washington", "Mumbai", "Chennai" }, 10), $"Data Grid: Unable to mapped values from inline edit mode to {infoOnlyMode} mode");

                //check values from property grid mode grid got mapped to info only mode grid
                FrameworkUnitTestAssertion.Assert(propertyGridEditDGMappedResults.HasCellsValueMatchedByColumnNameWithWait("Address", new[] { "Washington", "Mumbai", "Chennai" }, 10), $"Data Grid: Unable to mapped values from property grid mode to {infoOnlyMode} mode");
            });
        }

        /// <summary>
        /// Edits a row through the property grid dialog, deletes another row, submits the form, and
        /// then checks that both grids on the next page still hold the edited data.
        /// </summary>
        [Test]
        public void PropertyGridModeDataConsumeAndDataProduceTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                // This flow contains two property-grid-mode grids: the first uses a defined data
                // structure and the second uses an account type, going by the failure messages.
                RunFlowPage runFlowPage = new RunFlowPage(driver, "8515e09f-ad94-11e7-9c20-902b34b3b5cb", UserId, Password);
                // The first grid must show 3 rows within 10 seconds before any editing starts; the
                // later counts of 2 follow from this starting value.
                SilverDynamicDataGrid dataGrid = runFlowPage.GetComponentByID<SilverDynamicDataGrid>("649e502d-c412-4dd7-abd7-a0ebc6de7c28").SetDataGridMode(DataGridMode.PropertyGridEdit);
                dataGrid.Culture = Culture;
                //check data grid is getting loaded or not
                FrameworkUnitTestAssertion.Assert(dataGrid.IsLoaded, $"Fail: Data grid is not loaded on form load");

                //verify initial row counts
                FrameworkUnitTestAssertion.Assert(dataGrid.TotalRowCountWithWait(3, TimeSpan.FromSeconds(10)), $"Property Grid Mode: Not working with defined data structure, expected row count is '3' and getting {dataGrid.TotalRowCount()}");

                //select one row on data grid
                dataGrid.SelectRow(2);

                //get context menu action on page
                ContextMenu contextMenu = new ContextMenu(driver);
                //check context menu is visible after click on data grid to select a row
                FrameworkUnitTestAssertion.Assert(contextMenu.IsVisibleWithWait(5), "Property Grid Mode: row actions does not get opened after select row on data grid");

                //select edit action
                contextMenu.ClickOnAction("Edit");

                //get property grid dialog which get opened after click on Edit action
                PropertyGridDialog propertyGridDialog = new PropertyGridDialog(runFlowPage, "Edit", isViewOnly: true, isClose: true);
                // The DOB editor's date control gets the test culture before a date is picked, so
                // picking the date and checking its value both use the same culture.
                DateAndTimeEditor dateAndTimeEditor = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<DateAndTimeEditor>("DOB");
                dateAndTimeEditor.DateControl.Culture = Culture;
                // The expected value is 20 December 1992 at 11:33:20. Its seconds are lost in the
                // grid check further down, because the short time pattern has no seconds.
                DateTime expectedDateTime = new DateTime(1992, 12, 20, 11, 33, 20);
                // With includeTime set, the time is picked from the calendar along with the date.
                dateAndTimeEditor.SelectDateTimeFromCalendar(expectedDateTime, includeTime: true);
                // Confirms that the editor took the value before the dialog is submitted, so a
                // later grid mismatch points at the save step rather than at picking the date.
                FrameworkUnitTestAssertion.Assert(dateAndTimeEditor.DateControl.HasDateTimeValue(expectedDateTime), $"DateTime value does not set properly in DateTime Editor. Expected DateTime:'{expectedDateTime}' Getting:'{dateAndTimeEditor.DateControl.Value}'");

                //modified values on property grid
                StringEditor addressEditor = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<StringEditor>("Address");
                // The field is cleared before Text is set, and the grid check later expects
                // exactly this string in row 2.
                addressEditor.Clear();
                addressEditor.Text = "Dehli";
                // Experience uses a digits editor and gets the same clear-then-set sequence, with
                // "3" as the expected grid value.
                DigitsEditor experienceEditor = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<DigitsEditor>("Experience");
                experienceEditor.Clear();
                experienceEditor.Text = "3";

                //submit value on property grid
                propertyGridDialog.SubmitValueOnPropertyGrid();

                //wait until property grid getting closed
                propertyGridDialog.WaitUntilSpinnerGone();

                //check property grid is closed
                FrameworkUnitTestAssertion.Assert(propertyGridDialog.PropertyGrid.IsPropertyGridClosed(), "Fail: 'Edit' dialog does not get closed after clicking on 'OK' button");

                //Reload data grid again after property grid get closed
                dataGrid = runFlowPage.GetComponentByID<SilverDynamicDataGrid>("649e502d-c412-4dd7-abd7-a0ebc6de7c28").SetDataGridMode(DataGridMode.PropertyGridEdit);
                // The grid object is fetched again after the dialog closes, so Culture has to be
                // assigned again on the new object.
                dataGrid.Culture = Culture;
                //check data grid is getting loaded or not
                FrameworkUnitTestAssertion.Assert(dataGrid.IsLoaded, $"Fail: Data grid is not loaded on form load");
                // The grid is expected to show the Experience value as the same "3" that was typed
                // into the editor.
                string cellValue = "3";
                //check values are reflected on data grid or not after click on OK button
                FrameworkUnitTestAssertion.Assert(dataGrid.HasCellsValueMatchedByColumnNameWithWait("Address", new[] { "Washington", "Dehli", "Chennai" }, 10), "Property Grid Mode: unable to edit value on data grid by click on edit action");
                // Row 2 is the row selected for Edit. The column-wide check just above shows that
                // rows 1 and 3 kept their original addresses.
                FrameworkUnitTestAssertion.Assert(dataGrid.IsCellValueMatched(2, "Address", new[] { "Dehli" }), "Property Grid Mode: unable to edit value on data grid by click on edit action");
                // Builds a pattern from the short date and short time patterns. With en-US
                // patterns, "M/d/yyyy h:mm tt" turns the expected value into "12/20/1992 11:33
                // AM".
                string dateTimeFormat = cultureInfo.DateTimeFormat.ShortDatePattern + " " + cultureInfo.DateTimeFormat.ShortTimePattern;
                // Compares the edited Experience cell in row 2 with the value typed into the
                // editor.
                FrameworkUnitTestAssertion.Assert(dataGrid.IsCellValueMatched(2, "Experience", new[] { cellValue.ToString(cultureInfo) }), "Property Grid Mode: unable to edit value on data grid by click on edit action");
                // The DOB cell is compared using that composed pattern and cultureInfo, so the
                // seconds picked in the editor are not part of the comparison.
                FrameworkUnitTestAssertion.Assert(dataGrid.IsCellValueMatched(2, "DOB", new[] { expectedDateTime.ToString(dateTimeFormat, cultureInfo) }), "Property Grid Mode: unable to edit value on data grid by click on edit action");

                //select another row on data grid
                dataGrid.SelectRow(3);
                //get context menu action on page
                contextMenu = new ContextMenu(driver);
                //click on delete action
                contextMenu.ClickOnAction("Delete");
                //check row gets deleted on data grid
                FrameworkUnitTestAssertion.Assert(dataGrid.TotalRowCountWithWait(2, TimeSpan.FromSeconds(10)), "Property Grid Mode: unable to delete row by click on delete action");

                //go to second data grid
                dataGrid = runFlowPage.GetComponentByID<SilverDynamicDataGrid>("71ad354b-0253-4237-a7fa-d1d8ec27154a").SetDataGridMode(DataGridMode.PropertyGridEdit);
                // The second grid is checked only for its starting count of 3; it is not edited
                // before the submit.
                dataGrid.Culture = Culture;
                //check data grid is getting loaded or not
                FrameworkUnitTestAssertion.Assert(dataGrid.IsLoaded, $"Fail: Data grid is not loaded on form load");
                //verify initial row counts
                FrameworkUnitTestAssertion.Assert(dataGrid.TotalRowCountWithWait(3, TimeSpan.FromSeconds(10)), $"Property Grid Mode: Not working with account type, expected row count is '3' and getting {dataGrid.TotalRowCount()}");

                // Submits the form so the tests can check that the edit and the deletion in the
                // first grid persist after the submit.
                SilverButton btn = runFlowPage.GetComponentByID<SilverButton>("0fd214dd-4eb9-4905-a17b-71f6ebefd194");
                btn.Click();
                // The grids must not be looked up before the submit has finished.
                runFlowPage.WaitForFormSubmit();

                SilverLabel lblText = runFlowPage.GetComponentByID<SilverLabel>("8a8b1ebe-3ac3-47c6-bb27-7ca114274feb");
                //go to first data grid
                dataGrid = runFlowPage.GetComponentByID<SilverDynamicDataGrid>("649e502d-c412-4dd7-abd7-a0ebc6de7c28").SetDataGridMode(DataGridMode.PropertyGridEdit);
                // After submit, the first grid must have 2 rows, Washington and the edited
                // address, which shows that the edit and the deletion of row 3 were both kept.
                dataGrid.Culture = Culture;
                //check data grid is getting loaded or not
                FrameworkUnitTestAssertion.Assert(dataGrid.IsLoaded, $"Fail: Data grid is not loaded on form load");

                //verify initial row counts
                FrameworkUnitTestAssertion.Assert(dataGrid.TotalRowCountWithWait(2, TimeSpan.FromSeconds(10)), $"Unable to map values on data grid with property grid mode for 'Defined Data Structure' expected row count is '2' and getting '{dataGrid.TotalRowCount()}'");
                //check data grid value gets persists inside two data grid
                FrameworkUnitTestAssertion.Assert(dataGrid.HasCellsValueMatchedByColumnNameWithWait("Address", new[] { "Washington", "Dehli" }, 10), "Unable to map values on data grid with property grid mode for 'Defined Data Structure'");

                //get second data grid
                dataGrid = runFlowPage.GetComponentByID<SilverDynamicDataGrid>("71ad354b-0253-4237-a7fa-d1d8ec27154a").SetDataGridMode(DataGridMode.PropertyGridEdit);
                // The untouched second grid must still have its 3 rows, with the three account
                // values in the AccountID column.
                dataGrid.Culture = Culture;
                //check data grid is getting loaded or not
                FrameworkUnitTestAssertion.Assert(dataGrid.IsLoaded, $"Fail: Data grid is not loaded on form load");

                //verify initial row counts
                FrameworkUnitTestAssertion.Assert(dataGrid.TotalRowCountWithWait(3, TimeSpan.FromSeconds(10)), $"Unable to map values on data grid with property grid mode for 'Account type' expected row count is '3' and getting '{dataGrid.TotalRowCount()}'");
                //check data grid value gets persists inside two data grid
                FrameworkUnitTestAssertion.Assert(dataGrid.HasCellsValueMatchedByColumnNameWithWait("AccountID", new[] { "ADMINISTRATOR ACCOUNT", "DESIGNER ACCOUNT", "ALL USER ACCOUNT" }, 10), "Unable to map values on data grid with property grid mode for 'Account Type' expected value is 'ADMINISTRATOR ACCOUNT' for 'AccountID' column of first row");
            });
        }

        /// <summary>
        /// Runs the shared data-flow checks against the flow built with legacy form rules.
        /// </summary>
        [Test]
        public void PropertyGridModeDataFlowTestWithLegacyFormRules()
        {
            WebTestRunner.RunTest(driver =>
            {
                // Only the flow ID differs from the active-form-flow variant below.
                RunFlowPage runFlowPage = new RunFlowPage(driver, "8515e0c3-ad94-11e7-9c20-902b34b3b5cb", UserId, Password);

                // Waits for the portal spinner first, because the helper counts startup rows
                // immediately without a wait.
                runFlowPage.WaitForPortalSpinner();
                // Hands the page and the driver to the shared helper; the driver is needed for the
                // context menu.
                PropertyGridModeDataFlow(runFlowPage, driver);
            });
        }

        /// <summary>
        /// Runs the same data-flow checks as above against the flow built with active form flows.
        /// </summary>
        [Test]
        public void PropertyGridModeDataFlowTestWithActiveFormFlows()
        {
            WebTestRunner.RunTest(driver =>
            {
                // Only the flow ID differs from the legacy variant; everything after it is shared.
                RunFlowPage runFlowPage = new RunFlowPage(driver, "7efaf053-9e9c-11ea-9cca-902b34b3f4ae", UserId, Password);

                runFlowPage.WaitForPortalSpinner();
                PropertyGridModeDataFlow(runFlowPage, driver);
            });
        }

        /// <summary>
        /// Checks one property-grid-mode grid for each way a data flow can fill it: at startup, on
        /// auto run, on a value change, on an event button, on a row selection, and again after a
        /// row is deleted. The steps depend on each other. The value-change grid must be filled
        /// before its row 2 can be selected, and the event grid must be filled before its row 3 can
        /// be deleted.
        /// </summary>
        void PropertyGridModeDataFlow(RunFlowPage runFlowPage, RemoteWebDriver driver)
        {
            // The startup grid is read with TotalRowCount, with no wait, so it relies on the
            // caller's spinner wait having let the startup flow finish.
            SilverDynamicDataGrid dataFlowAtStartUpDG = runFlowPage.GetComponentByID<SilverDynamicDataGrid>("649e502d-c412-4dd7-abd7-a0ebc6de7c28").SetDataGridMode(DataGridMode.PropertyGridEdit);
            dataFlowAtStartUpDG.Culture = Culture;
            FrameworkUnitTestAssertion.Assert(dataFlowAtStartUpDG.IsLoaded, "Fail: Data grid which gets data via data flow at startup is not loaded");
            int actualRows = dataFlowAtStartUpDG.TotalRowCount();
            // Exactly 5 rows are expected here, while the grids filled later each expect 3.
            FrameworkUnitTestAssertion.Assert(actualRows == 5, $"Data flow not working on data grid with property grid mode for 'Run at Startup' scenario, expected row count is '5' and getting '{actualRows}'");

            SilverDynamicDataGrid autoRunOnDataFlowDG = runFlowPage.GetComponentByID<SilverDynamicDataGrid>("ff1d360b-49c1-47fe-b0a5-598dcad792ef").SetDataGridMode(DataGridMode.PropertyGridEdit);
            autoRunOnDataFlowDG.Culture = Culture;
            // The auto-run grid gets 2 seconds to reach 3 rows.
            FrameworkUnitTestAssertion.Assert(autoRunOnDataFlowDG.TotalRowCountWithWait(3, TimeSpan.FromSeconds(2)), $"Data flow not working on data grid with property grid mode for 'Auto Run' scenario, expected row count is '3' and getting '{autoRunOnDataFlowDG.TotalRowCount()}'");

            SilverCheckBoxList onFocusChangeCheckBoxList = runFlowPage.GetComponentByID<SilverCheckBoxList>("cc80c097-befd-411b-a193-c3bcbc92827e");
            // Setting these three selections is what fires the value-changed flow that fills the
            // next grid; the same three names are later expected in the FullName column.
            onFocusChangeCheckBoxList.Selected = new[] { "James Bond", "Ravi Mehta", "Anil Joshi" };

            SilverDynamicDataGrid dataFlowOnValueChangeDG = runFlowPage.GetComponentByID<SilverDynamicDataGrid>("800582fc-2092-45b8-b2ea-915b60c064db").SetDataGridMode(DataGridMode.PropertyGridEdit);
            dataFlowOnValueChangeDG.Culture = Culture;
            // The value-change grid must reach 3 rows within 5 seconds, because row 2 of it is
            // selected further down.
            FrameworkUnitTestAssertion.Assert(dataFlowOnValueChangeDG.TotalRowCountWithWait(3, TimeSpan.FromSeconds(5)), $"Data flow not working on data grid with property grid mode for 'Value changed' event , expected row count is '3' and getting '{dataFlowOnValueChangeDG.TotalRowCount()}'");

            SilverEventButton btn = runFlowPage.GetComponentByID<SilverEventButton>("852d1d77-4f2d-47c1-8cb4-fe1b5d46201a");
            // Clicking the event button fires the flow that fills the event grid checked next.
            btn.Click();

            SilverDynamicDataGrid dataFlowOnEventDG = runFlowPage.GetComponentByID<SilverDynamicDataGrid>("3cf9e237-ae5e-47b5-b4f4-884212b004bd").SetDataGridMode(DataGridMode.PropertyGridEdit);
            dataFlowOnEventDG.Culture = Culture;
            FrameworkUnitTestAssertion.Assert(dataFlowOnEventDG.TotalRowCountWithWait(3, TimeSpan.FromSeconds(2)), $"Data flow not working on data grid with property grid mode for 'triggerd' event by click on event button, expected row count is '3' and getting '{dataFlowOnEventDG.TotalRowCount()}'");

            // The selection grid is fetched before the row is selected, so the wait below observes
            // it being filled.
            SilverDynamicDataGrid dataFlowOnSelectionDG = runFlowPage.GetComponentByID<SilverDynamicDataGrid>("3c81e885-ca77-4115-9935-5fb6580c0f75").SetDataGridMode(DataGridMode.PropertyGridEdit);
            dataFlowOnSelectionDG.Culture = Culture;
            // Selecting row 2 of the value-change grid fires the flow that fills the selection
            // grid, which is then expected to contain the three names chosen in the checkbox list.
            dataFlowOnValueChangeDG.SelectRow(2);

            FrameworkUnitTestAssertion.Assert(dataFlowOnSelectionDG.TotalRowCountWithWait(3, TimeSpan.FromSeconds(2)), $"Data flow not working on row selection of property grid mode of data grid, expected row count is '3' and getting '{dataFlowOnSelectionDG.TotalRowCount()}'");
            FrameworkUnitTestAssertion.Assert(dataFlowOnSelectionDG.HasCellsValueMatchedByColumnNameWithWait("FullName", new[] { "James Bond", "Ravi Mehta", "Anil Joshi" }, 10), "Data flow not working on row selection of property grid mode of data grid, data not populated correctly after row selection event.");

            // This grid is refreshed by a flow that runs when the event grid's selection changes,
            // so its row count follows the event grid's row count.
            SilverDynamicDataGrid dataFlowOnAutoRunDG = runFlowPage.GetComponentByID<SilverDynamicDataGrid>("bdb07561-35c6-4390-8de6-1160ebe06fa4");
            dataFlowOnAutoRunDG.Culture = Culture;
            // It starts with 3 rows, matching the event grid before the deletion.
            FrameworkUnitTestAssertion.Assert(dataFlowOnAutoRunDG.TotalRowCountWithWait(3, TimeSpan.FromSeconds(4)), $"Data flow does not get triggered by selection change event, data row count does not match. Expected: '3' and getting '{dataFlowOnAutoRunDG.TotalRowCount()}'");

            // The row's selection is asserted before Delete is clicked, since the context menu
            // action applies to the selected row.
            dataFlowOnEventDG.SelectRow(3);
            FrameworkUnitTestAssertion.Assert(dataFlowOnEventDG.HasRowSelected(3), "Fail: Third row of 'triggeredDataFlow' data grid does not get selected");
            // A new context menu object is created after the selection, in the same way as before
            // each earlier action.
            ContextMenu contextMenu = new ContextMenu(driver);
            contextMenu.ClickOnAction("Delete");
            // Deleting row 3 takes the event grid from 3 rows to 2.
            FrameworkUnitTestAssertion.Assert(dataFlowOnEventDG.TotalRowCountWithWait(2, TimeSpan.FromSeconds(4)), $"After deleting third row from data grid, expected row count is '2' and getting '{dataFlowOnEventDG.TotalRowCount()}'");
            // The dependent grid must also drop to 2 rows, which shows that its flow ran again
            // after the deletion.
            FrameworkUnitTestAssertion.Assert(dataFlowOnAutoRunDG.TotalRowCountWithWait(2, TimeSpan.FromSeconds(4)), $"Data grid does not get updated via dataflow which get triggered by selection changed event of 'triggeredDataFlow' data grid, expected row count is '2' and getting '{dataFlowOnAutoRunDG.TotalRowCount()}'");
        }

        /// <summary>
        /// Runs the shared validation checks against the flow built with legacy form rules.
        /// </summary>
        [Test]
        public void PropertyGridModeValidationTestWithLegacyFormRules()
        {
            WebTestRunner.RunTest(driver =>
            {
                // This flow ID is the only difference from the active-form-flow variant.
                RunFlowPage runFlowPage = new RunFlowPage(driver, "8515e039-ad94-11e7-9c20-902b34b3b5cb", UserId, Password);

                // The spinner wait comes before the shared validation routine is called, just as
                // in the data-flow tests.
                runFlowPage.WaitForPortalSpinner();
                // Calls PropertyGridModeValidationRule with the page and driver.
                PropertyGridModeValidationRule(runFlowPage, driver);
            });
        }

        /// <summary>
        /// Runs the same validation routine against the flow built with active form flows.
        /// </summary>
        [Test]
        public void PropertyGridModeValidationTestWithActiveFormFlows()
        {
            WebTestRunner.RunTest(driver =>
            {
                // This flow ID is the only difference from the legacy variant.
                RunFlowPage runFlowPage = new RunFlowPage(driver, "b5723f1f-9a1f-11ea-9cc6-902b34b3f4ae", UserId, Password);

                // Waits for the spinner before validation starts, as the legacy variant does.
                runFlowPage.WaitForPortalSpinner();
                PropertyGridModeValidationRule(runFlowPage, driver);
            });
        }
    }
}
