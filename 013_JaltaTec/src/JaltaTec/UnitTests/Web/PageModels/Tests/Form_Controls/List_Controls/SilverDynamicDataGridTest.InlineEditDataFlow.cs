using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests.Web.PageModels.Action;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using NUnit.Framework;
using OpenQA.Selenium.Remote;
using System;
using System.Data.SqlClient;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Form_Controls.List_Controls
{
    public partial class SilverDynamicDataGridTest: BaseUnitTest
    {
        /// <summary>
        /// How Test works:
        /// Each DataGrid(with inline edit enabled) added on the form has data flow associated with it which populates grid data.
        /// 
        /// Scenario 1: if data grid is added on grid(child form/ review form), run flow firt time is executed when grid tab/ accordion is selected
        /// Scenario 2: else, run flow first time is executed when form loads and data grid is added on form only 
        ///             OR, when form submitted and rerendered(skipped when form postback occured)
        /// 
        /// 1. Scenario(run flow first time): is executed when grid tab/ accordion is selected
        /// Dategrid-1 'gridAddedInTab` : determines this scenario;Added on 'Legacy-Flow-State-Test'->'Datagrid-when-added-on-grid' tab
        /// 
        /// 2. Scenario(run flow first time):  executed when form loads and data grid is added on form only 
        ///             OR, when form submitted and rerendered(skipped when form postback occured)
        /// DataGrid-2 'runAtStartUp` : Executes run flow on Form Load
        /// DataGrid-3 'runEveryTime' : Executes automatically when form gets loaded (no need to manually trigger data flow) 
        /// DataGrid-5 'changeEventGrid' -> Get's data via run flow which triggered by value changed event on any checkboxlist
        /// 
        /// 3. data grid also has event button
        /// Button on form (with sender of DataGrid-4 'clickEventGrid') gets data via run flow when any control value change event occurs
        /// </summary>
        [Test]
        public void InlineEditModeDataFlowTestWithActiveFormFlows()
        {
            WebTestRunner.RunTest(driver => 
            {
                // The id selects the form under test; the flow, grids and buttons looked up below
                // must all exist on that form.
                RunFlowPage runFlowPage = new RunFlowPage(driver, "4a1a13f8-9a0d-11ea-9cc6-902b34b3f4ae", UserId, Password);

                // The portal spinner must be gone before any component is looked up, or the
                // lookups could find controls that are not yet rendered.
                runFlowPage.WaitForPortalSpinner();
                InlineEditModeDataFlow(runFlowPage, driver);
            });
        }
        /// <summary>
        /// Runs the data flow scenarios in order on one form instance; later steps rely on the
        /// earlier submits, so steps cannot be reordered or run alone.
        /// </summary>
        private void InlineEditModeDataFlow(RunFlowPage runFlowPage, RemoteWebDriver driver)
        {
            //1.Verify if data grid with edit capability enabled 'run at startup' scevario work fine
            SilverDynamicDataGrid runAtStartUpGrid = runFlowPage.GetComponentByID<SilverDynamicDataGrid>("649e502d-c412-4dd7-abd7-a0ebc6de7c28").SetDataGridMode(DataGridMode.InlineEdit);
            // Each grid gets the test culture so that its formatted values can be compared with
            // strings built in that same culture.
            runAtStartUpGrid.Culture = Culture;
            FrameworkUnitTestAssertion.Assert(runAtStartUpGrid.IsLoaded, "Fail: Data grid which gets data via data flow at startup is not loaded");
            int totalRowsCount = runAtStartUpGrid.TotalRowCount();
            FrameworkUnitTestAssertion.Assert(totalRowsCount == 5, $"Data flow not working on data grid with inline edit mode for 'Run at Startup' scenario, expected row count is '5' and getting '{totalRowsCount}'");

            //2. verify data grid "auto run" scevario work fine
            SilverDynamicDataGrid autoDataRunGrid = runFlowPage.GetComponentByID<SilverDynamicDataGrid>("ff1d360b-49c1-47fe-b0a5-598dcad792ef").SetDataGridMode(DataGridMode.InlineEdit);
            autoDataRunGrid.Culture = Culture;
            // A wait is used here and not a direct count, because the auto-run flow may still be
            // loading rows when the form first shows; the startup grid above is counted directly.
            FrameworkUnitTestAssertion.Assert(autoDataRunGrid.TotalRowCountWithWait(3, TimeSpan.FromSeconds(2)),
                $"Data flow not working on data grid with inline edit mode for 'Auto Run' scenario, expected row count is '3' and getting '{autoDataRunGrid.TotalRowCount()}'");

            //3. Verify data grid which expects updation via value changed events of sibling component
            // Make Silver Checkbox list, checked element add additional checkbox list values
            // Able to Select 3 checkboxes for data grid
            SilverCheckBoxList checkBoxList = runFlowPage.GetComponentByID<SilverCheckBoxList>("cc80c097-befd-411b-a193-c3bcbc92827e");
            // Selecting three names fires the value changed event that runs the flow filling
            // 'changeEventGrid', so its expected row count of 3 follows from these three entries.
            checkBoxList.Selected = new string[] { "James Bond", "Omar Reed", "Nina Cole" };
            SilverDynamicDataGrid valueChangedGrid = runFlowPage.GetComponentByID<SilverDynamicDataGrid>("800582fc-2092-45b8-b2ea-915b60c064db").SetDataGridMode(DataGridMode.InlineEdit);
            valueChangedGrid.Culture = Culture;
            FrameworkUnitTestAssertion.Assert(valueChangedGrid.TotalRowCountWithWait(3,TimeSpan.FromSeconds(5)),
                $"Data flow not working on data grid with inline edit mode for 'Value changed' event , expected row count is '3' and getting '{valueChangedGrid.TotalRowCount()}'");

            //4. Data flow trigger with grid sender as sibling component gets triggered
            SilverEventButton chkboxClickEvent = runFlowPage.GetComponentByID<SilverEventButton>("852d1d77-4f2d-47c1-8cb4-fe1b5d46201a");
            // The button click is what starts the flow for 'clickEventGrid'; the grid is looked up
            // after the click and waited on, since the rows arrive asynchronously.
            chkboxClickEvent.Click();
            SilverDynamicDataGrid clickEventGrid = runFlowPage.GetComponentByID<SilverDynamicDataGrid>("3cf9e237-ae5e-47b5-b4f4-884212b004bd").SetDataGridMode(DataGridMode.InlineEdit);
            clickEventGrid.Culture = Culture;
            FrameworkUnitTestAssertion.Assert(clickEventGrid.TotalRowCountWithWait(3, TimeSpan.FromSeconds(2)),
                $"Data flow not working on data grid with inline edit mode for 'triggerd' event by click on event button, expected row count is '3' and getting '{clickEventGrid.TotalRowCount()}'");

            // Submit form
            var submitFormButton = runFlowPage.GetComponentByID<SilverButton>("21245d66-9ff4-44dc-bf29-0b35bfbd1bff");
            // Submitting rerenders the form; the selection-changed grids below are looked up only
            // after the submit completes, because their data comes from the flow run on rerender.
            submitFormButton.Click();
            // Waiting for the submit to finish keeps the following lookups from finding elements
            // of the page that was replaced.
            runFlowPage.WaitForFormSubmit();

            // Verify Grid changed selection element in settings
            // Data grid 'selectionChangedDataGrid'(Input/ output of the dataflow: RunFlowDynamicDataGrid), when selection is changed
            // triggers dataflow associated with 'selectionChangedOutput'(Input is 'RunFlowDynamicDataGrid', and output is 'RunFlowDynamicDataGrid-New') data grid
            SilverDynamicDataGrid selChangedDataGrid = runFlowPage.GetComponentByID<SilverDynamicDataGrid>("fe0f5ede-5755-4728-9e53-1dbda82fe1d4").SetDataGridMode(DataGridMode.InlineEdit);
            SilverDynamicDataGrid selChangedOutputDataGrid = runFlowPage.GetComponentByID<SilverDynamicDataGrid>("cd574beb-5a57-4e62-9fd1-cf375c482304");
            selChangedDataGrid.Culture = Culture;
            selChangedOutputDataGrid.Culture = Culture;
            FrameworkUnitTestAssertion.Assert(selChangedDataGrid.IsLoaded, $"Fail: Data grid is not loaded on form load");
            FrameworkUnitTestAssertion.Assert(selChangedOutputDataGrid.IsLoaded, $"Fail: Data grid is not loaded on form load");
            // The waits on this pair are longer, up to 10 seconds, because these grids are filled
            // after a full submit and rerender.
            FrameworkUnitTestAssertion.Assert(selChangedDataGrid.TotalRowCountWithWait(5, TimeSpan.FromSeconds(10)),
                $"Fail: Expected row count on 'selectionChangedDataGrid' is 5, but getting {selChangedDataGrid.TotalRowCount()}");
            // The names are matched in grid order, so the expected list must follow the order the
            // flow returns.
            FrameworkUnitTestAssertion.Assert(selChangedDataGrid.HasCellsValueMatchedByColumnNameWithWait("FullName", new string[] { "James Bond", "Omar Reed", "Amy Port", "Bob Jacob", "Jack Hammer"}, 10),
                "Data not populated correctly on 'selectionChangedDataGrid'");
            FrameworkUnitTestAssertion.Assert(selChangedOutputDataGrid.TotalRowCountWithWait(5, TimeSpan.FromSeconds(10)),
                $"Fail: 'selectionChangedOutput' data grid does not updated via dataflow which get triggered by selection changed event of 'selectionChangedDataGrid', expected row count on 'selectionChangedOutput' data grid is 5 and getting {selChangedOutputDataGrid.TotalRowCount()}");
            FrameworkUnitTestAssertion.Assert(selChangedOutputDataGrid.HasCellsValueMatchedByColumnNameWithWait("FullName", new string[] { "James Bond", "Omar Reed", "Amy Port", "Bob Jacob", "Jack Hammer" }, 10),
                "Fail: 'selectionChangedOutput' data grid does not updated via dataflow which triggered after selection changed event of 'selectionChangedDataGrid', data not populated correctly on 'selectionChangedOutput' data grid");

            // Delete row and verify for other grid(in list) data is properly updated
            selChangedDataGrid.SelectRow(3);
            FrameworkUnitTestAssertion.Assert(selChangedDataGrid.HasRowSelected(3), "Fail: 3rd row of 'selectionChangedDataGrid' is not selected");

            // It will delete selected row by clicking delete action in context menu of grid(in action portion)
            var contextMenu = new ContextMenu(driver);
            // The context menu acts on the currently selected row, so the selection check above
            // must pass first, or a different row would be deleted.
            contextMenu.ClickOnAction("Delete");
            // The output grid is checked after the source grid because its update comes from the
            // flow that the selection change triggers, and that flow runs after the delete.
            FrameworkUnitTestAssertion.Assert(selChangedDataGrid.TotalRowCountWithWait(4, TimeSpan.FromSeconds(4)), $"Fail: After deleting third row from 'selectionChangedDataGrid', expected row count is '4' and getting '{selChangedDataGrid.TotalRowCount()}'");
            FrameworkUnitTestAssertion.Assert(selChangedOutputDataGrid.TotalRowCountWithWait(4, TimeSpan.FromSeconds(4)), 
                $"Fail: 'selectionChangedOutput' data grid does not updated via dataflow which get triggered by selection changed event of 'selectionChangedDataGrid', expected row count on 'selectionChangedOutput' data grid is '4' and getting '{selChangedOutputDataGrid.TotalRowCount()}'");

            // Change data in grid and verify whether updated data is sent correctly to other grid via input/ output mapping of assoc. flow
            selChangedDataGrid.EditCellAndSetValueOnInlineEditGridMode(1, "Address", typeof(string), "Hello");
            selChangedDataGrid.EditCellAndSetValueOnInlineEditGridMode(1, "DOB", typeof(DateTime), new DateTime(2018, 5, 25, 5, 0, 0));
            // The int value is passed as text, and the same text "55" is expected in the output
            // grid.
            selChangedDataGrid.EditCellAndSetValueOnInlineEditGridMode(1, "Experience", typeof(int), "55");
            // The nullable bool type makes the helper treat the cell as a checkbox; false is
            // expected back as the lowercase text "false".
            selChangedDataGrid.EditCellAndSetValueOnInlineEditGridMode(1, "IsPermanant", typeof(bool?), false);
            // Edits in inline mode reach the linked flow only when the selection changes, so
            // selecting another row here is what pushes the row 1 edits to
            // 'selectionChangedOutput'; without it the checks below would wait and fail.
            selChangedDataGrid.SelectRow(3);// select another row to get updated Row data in grid

            FrameworkUnitTestAssertion.Assert(selChangedOutputDataGrid.IsCellValueMatchedWithWait(1, "Address", new string[] { "Hello" }), 
                "Data grid 'selectionChangedOutput' 'Address' cell value 'string' type does not match. Data flow trigger via grid selection change event does not work when editing grid cell value.");
            
            // The expected DOB text is built with the same "g" pattern and culture the grid uses,
            // so the comparison holds whatever culture the test runs under; a fixed string would
            // fail on other cultures.
            string convertedDOBDateTime = WebTestsHelper.ConvertDateTimeToDifferentFormat(new DateTime(2018, 5, 25, 5, 0, 0), "g", cultureInfo);
            FrameworkUnitTestAssertion.Assert(selChangedOutputDataGrid.IsCellValueMatchedWithWait(1, "DOB", new string[] { convertedDOBDateTime }), 
                "Data grid 'selectionChangedOutput' 'DOB' cell value 'DateTime' type does not match. Data flow trigger via grid selection change event does not work when editing grid cell value.");
            
            FrameworkUnitTestAssertion.Assert(selChangedOutputDataGrid.IsCellValueMatchedWithWait(1, "Experience", new string[] { "55" }),
                "Data grid 'selectionChangedOutput' 'Experience' cell value 'Int' type does not match. Data flow trigger via grid selection change event does not work when editing grid cell value.");
            
            FrameworkUnitTestAssertion.Assert(selChangedOutputDataGrid.IsCellValueMatchedWithWait(1, "IsPermanant", new string[] { "false" }),
                "Data grid 'selectionChangedOutput' 'IsPermanant' cell value 'Boolean' type does not match. Data flow trigger via grid selection change event does not work when editing grid cell value.");

            // Confirm changes
            var confirmChanges = runFlowPage.GetComponentByID<SilverButton>("1b8b57e8-cc10-439f-a066-58127df3f033");
            // Confirming submits the form again; the same-data-name grids below are read only
            // after the submit completes.
            confirmChanges.Click();
            runFlowPage.WaitForFormSubmit();

            // Verify data grid data flow mapping, if employee grid with same data name as input and output of data flow do update
            // Data grid 'firstDataGridWithSameDataName'(Input/ output of data flow: 'RunFlowDynamicDataGrid-New') is associated to dataflow via input/ output mapping
            // Data grid 'secondDataGridWithSameDataName'(Input/ output of data flow: 'RunFlowDynamicDataGrid-New') is associated to dataflow via input/ output mapping
            // Both data grids has same input and output name, hence each grid value change should update another data grid(data is populated via above data flow)
            // 'thirdDataGridUpdatesViaDataFlow' grid is associated with data flow with output mapping with input/ output data name as 'RunFlowDynamicDataGrid-New'.
            // any changes done on any grid must update 'thirdDataGridUpdatesViaDataFlow' data(through input/ output mapping).
            SilverDynamicDataGrid firstDataGridWithSameDataName = runFlowPage.GetComponentByID<SilverDynamicDataGrid>("33e53162-75aa-4b16-99d2-4c53eeff19a0").SetDataGridMode(DataGridMode.InlineEdit);
            SilverDynamicDataGrid secondDataGridWithSameDataName = runFlowPage.GetComponentByID<SilverDynamicDataGrid>("8c2767ea-5eac-47d0-8dd7-e4b633d6aa24").SetDataGridMode(DataGridMode.InlineEdit);
            SilverDynamicDataGrid thirdDataGridUpdatesViaDataFlow = runFlowPage.GetComponentByID<SilverDynamicDataGrid>("b2c9abbf-5b5c-48e1-a333-b27a94eb7821").SetDataGridMode(DataGridMode.InlineEdit);
            firstDataGridWithSameDataName.Culture = Culture;
            secondDataGridWithSameDataName.Culture = Culture;
            thirdDataGridUpdatesViaDataFlow.Culture = Culture;
            FrameworkUnitTestAssertion.Assert(firstDataGridWithSameDataName.IsLoaded, $"Fail: First data grid is not loaded on form load");
            FrameworkUnitTestAssertion.Assert(secondDataGridWithSameDataName.IsLoaded, $"Fail: Second data grid is not loaded on form load");
            FrameworkUnitTestAssertion.Assert(thirdDataGridUpdatesViaDataFlow.IsLoaded, $"Fail: Third data grid is not loaded on form load");
            // Before any edit, grids 1 and 2 each start with one row while grid 3 is empty; grid 3
            // gains its row only when an edit in grid 1 or 2 runs the flow.
            FrameworkUnitTestAssertion.Assert(firstDataGridWithSameDataName.TotalRowCount() == 1, $"Fail: Row count of 'firstDataGridWithSameDataName' does not matched. Expected: '1' and Getting: {firstDataGridWithSameDataName.TotalRowCount()}");
            FrameworkUnitTestAssertion.Assert(secondDataGridWithSameDataName.TotalRowCount() == 1, $"Fail: Row count of 'secondDataGridWithSameDataName' does not matched. Expected: '1' and Getting: {secondDataGridWithSameDataName.TotalRowCount()}");
            // An empty grid 3 here shows that the flow has not run yet, so the count of 1 asserted
            // after the first edit can come only from that edit.
            FrameworkUnitTestAssertion.Assert(thirdDataGridUpdatesViaDataFlow.TotalRowCount() == 0, $"Fail: Row count of 'thirdDataGridUpdatesViaDataFlow' does not matched. Expected: '0' and Getting: {thirdDataGridUpdatesViaDataFlow.TotalRowCount()}");

            // Verify activation of data flow when value of grids changes
            firstDataGridWithSameDataName.EditCellAndSetValueOnInlineEditGridMode(1, "FirstName", typeof(string), "Bob");
            FrameworkUnitTestAssertion.Assert(firstDataGridWithSameDataName.IsCellValueMatchedWithWait(1, "FirstName", new string[] { "Bob" }),
                "Fail: On data grid 1 'firstDataGridWithSameDataName' cell value of FirstName column does not matched after changing its value.");
            FrameworkUnitTestAssertion.Assert(secondDataGridWithSameDataName.IsCellValueMatchedWithWait(1, "FirstName", new string[] { "Bob" }),
                "Fail: DataGrid 2 'secondDataGridWithSameDataName' FirstName cell value does not get updated when changing FirstName value on the DataGrid 1 when both have same input and output data name.");
            // This count is read without a wait, so it depends on the FirstName wait on grid 2
            // above having given the flow time to finish.
            FrameworkUnitTestAssertion.Assert(thirdDataGridUpdatesViaDataFlow.TotalRowCount() == 1, 
                $"Fail: Row count of 'thirdDataGridUpdatesViaDataFlow' does not matched, Data flow does not get triggered on value change event of DataGrid 1. Expected: '1' and Getting: {thirdDataGridUpdatesViaDataFlow.TotalRowCount()}");
            FrameworkUnitTestAssertion.Assert(thirdDataGridUpdatesViaDataFlow.IsCellValueMatchedWithWait(1, "FirstName", new string[] { "Bob" }), 
                "Fail: DataGrid 3 'thirdDataGridUpdatesViaDataFlow' does not get updated FirstName value from the data grid 1 'firstDataGridWithSameDataName' via data flow, when DataGrid 1 and 2 have same input and output data name");

            // Change age data on 2nd data grid and verify whether flow triggers for DG1 and Dg3 when same dataname is assigned as input and output data name of a dataflow linked to both DGs
            secondDataGridWithSameDataName.EditCellAndSetValueOnInlineEditGridMode(1, "Age", typeof(int), "30");
            FrameworkUnitTestAssertion.Assert(secondDataGridWithSameDataName.IsCellValueMatchedWithWait(1, "Age", new string[] { "30" }),
                "Fail: On DataGrid 2 'secondDataGridWithSameDataName' cell value of Age column does not matched after changing its value.");
            FrameworkUnitTestAssertion.Assert(firstDataGridWithSameDataName.IsCellValueMatchedWithWait(1, "Age", new string[] { "30" }),
                "Fail: DataGrid 1 'firstDataGridWithSameDataName' Age cell value does not get updated when changing Age value on the DataGrid 2 'secondDataGridWithSameDataName' when both have same input and output data name.");
            FrameworkUnitTestAssertion.Assert(thirdDataGridUpdatesViaDataFlow.IsCellValueMatchedWithWait(1, "Age", new string[] { "30" }), 
                "Fail: DataGrid 3 'thirdDataGridUpdatesViaDataFlow' does not get updated Age value from the DataGrid 1 'firstDataGridWithSameDataName' via data flow, which gets updated via DataGrid 2 when DataGrid 1 and 2 have same input and output data name");

            // Change date of birth on 1st data grid and verify whether flow triggers for DG2 and Dg3 when same dataname is assigned as input and output data name of a dataflow linked to both DGs
            DateTime dob = new DateTime(2020, 10, 30, 10, 10, 0);
            firstDataGridWithSameDataName.EditCellAndSetValueOnInlineEditGridMode(1, "DateOfBirth", typeof(DateTime), dob);
            // The value is formatted with the "g" pattern in the test culture, which is the same
            // way the grid shows a DateTime cell.
            string convertedDobDateTime = WebTestsHelper.ConvertDateTimeToDifferentFormat(dob, "g", cultureInfo);
            FrameworkUnitTestAssertion.Assert(firstDataGridWithSameDataName.IsCellValueMatchedWithWait(1, "DateOfBirth", new string[] { convertedDobDateTime }),
                "Fail: On data grid 1 'firstDataGridWithSameDataName' cell value of DateOfBirth column does not matched after changing its value.");
            FrameworkUnitTestAssertion.Assert(secondDataGridWithSameDataName.IsCellValueMatchedWithWait(1, "DateOfBirth", new string[] { convertedDobDateTime }),
                "Fail: DataGrid 2 'secondDataGridWithSameDataName' DateOfBirth cell value does not get updated when changing DateOfBirth value on the DataGrid 1 when both have same input and output data name.");
            FrameworkUnitTestAssertion.Assert(thirdDataGridUpdatesViaDataFlow.IsCellValueMatchedWithWait(1, "DateOfBirth", new string[] { convertedDobDateTime }),
                "Fail: DataGrid 3 'thirdDataGridUpdatesViaDataFlow' does not get updated DateOfBirth value from the data grid 1 'firstDataGridWithSameDataName' via data flow, when DataGrid 1 and 2 have same input and output data name");

            // Change IsMarried Checkbox value on 2nd data grid and verify whether flow triggers for DG1 and Dg3 when same dataname is assigned as input and output data name of a dataflow linked to both DGs
            secondDataGridWithSameDataName.EditCellAndSetValueOnInlineEditGridMode(1, "IsMarried", typeof(bool?), false);
            FrameworkUnitTestAssertion.Assert(secondDataGridWithSameDataName.IsCellValueMatchedWithWait(1, "IsMarried", new string[] { "false" }),
                "Fail: On DataGrid 2 'secondDataGridWithSameDataName' cell value of IsMarried column does not matched after changing its value.");
            FrameworkUnitTestAssertion.Assert(firstDataGridWithSameDataName.IsCellValueMatchedWithWait(1, "IsMarried", new string[] { "false" }),
                "Fail: DataGrid 1 'firstDataGridWithSameDataName' IsMarried cell value does not get updated when changing IsMarried value on the DataGrid 2 'secondDataGridWithSameDataName' when both have same input and output data name.");
            FrameworkUnitTestAssertion.Assert(thirdDataGridUpdatesViaDataFlow.IsCellValueMatchedWithWait(1, "IsMarried", new string[] { "false" }),
                "Fail: DataGrid 3 'thirdDataGridUpdatesViaDataFlow' does not get updated IsMarried value from the DataGrid 1 'firstDataGridWithSameDataName' via data flow, which gets updated via DataGrid 2 when DataGrid 1 and 2 have same input and output data name");

            // Change Height on 1st data grid and verify whether flow triggers for DG2 and Dg3 when same dataname is assigned as input and output data name of a dataflow linked to both DGs
            decimal height = (decimal)5.2;
            firstDataGridWithSameDataName.EditCellAndSetValueOnInlineEditGridMode(1, "Height", typeof(decimal), height);
            FrameworkUnitTestAssertion.Assert(firstDataGridWithSameDataName.IsCellValueMatchedWithWait(1, "Height", new string[] { height.ToString(cultureInfo) }),
                "Fail: On data grid 1 'firstDataGridWithSameDataName' cell value of Height column does not matched after changing its value.");
            FrameworkUnitTestAssertion.Assert(secondDataGridWithSameDataName.IsCellValueMatchedWithWait(1, "Height", new string[] { height.ToString(cultureInfo) }),
                "Fail: DataGrid 2 'secondDataGridWithSameDataName' Height cell value does not get updated when changing Height value on the DataGrid 1 when both have same input and output data name.");
            FrameworkUnitTestAssertion.Assert(thirdDataGridUpdatesViaDataFlow.IsCellValueMatchedWithWait(1, "Height", new string[] { height.ToString(cultureInfo) }),
                "Fail: DataGrid 3 'thirdDataGridUpdatesViaDataFlow' does not get updated Height value from the data grid 1 'firstDataGridWithSameDataName' via data flow, when DataGrid 1 and 2 have same input and output data name");
        }

        /// <summary>
        /// This method verify wheathre edit mode validation rule works as expeced
        /// </summary>
        [Test]
        public void InlineEditModeValidationTestWithLegacyFormRules()
        {
            // Runs the shared validation checks against the form that uses legacy form rules.
            WebTestRunner.RunTest(driver => 
            {
                RunFlowPage runFlowPage = new RunFlowPage(driver, "d85787c3-ad8e-11e7-9c20-902b34b3b5cb", UserId, Password);

                runFlowPage.WaitForPortalSpinner();
                InlineEditModeValidationRule(runFlowPage, driver);
            });
        }

        /// <summary>
        /// This method verify wheathre edit mode validation rule works as expeced with active form flows
        /// </summary>
        [Test]
        public void InlineEditModeValidationTestWithActiveFormFlows()
        {
            // Runs the same validation checks as the legacy-rules test, this time against the form
            // that uses active form flows, so both rule engines get identical coverage.
            WebTestRunner.RunTest(driver =>
            {
                RunFlowPage runFlowPage = new RunFlowPage(driver, "9049bccd-9a14-11ea-9cc6-902b34b3f4ae", UserId, Password);

                runFlowPage.WaitForPortalSpinner();
                InlineEditModeValidationRule(runFlowPage, driver);
            });
        }
    }
}
