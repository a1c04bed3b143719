/*
 * Runs browser UI tests through NUnit and a Selenium RemoteWebDriver against flows whose advanced
 * data grids are in output-all mode. The first test fills grids in four modes on one form, submits
 * it, and checks what each output-all grid on the next form received. The second test checks grids
 * filled by data flows that run at startup, on selection change, after a row is removed, on an
 * event button, and from checkbox and radio lists on a second form. Each test builds a lambda over
 * the driver and hands it to WebTestRunner.RunTest. Every component is looked up by a fixed id,
 * and each grid gets its mode and Culture before any assertion reads it.
 */
using TorveNor.Utilities.Data;
using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using NUnit.Framework;
using System;
using System.Globalization;
namespace JaltaTec.UnitTests.Web.PageModels.Tests.Form_Controls.List_Controls
{
    [TestFixture]
    public partial class SilverAdvancedDataGridTest : BaseUnitTest
    {

        /// <summary>
        /// Checks that rows chosen in the multiple-select, inline-edit, single-select and
        /// output-all grids reach output-all grids on the next form after submit.
        /// </summary>
        [Test]
        public void MapValuesFromAllModesToOutputAllMode()
        {

            // Only the body is declared here; it runs when it is passed to WebTestRunner.RunTest
            // at the end of the method, which supplies the driver.
            Action<OpenQA.Selenium.Remote.RemoteWebDriver> test = (driver) =>
            {
                // Opens the flow by its id with the fixture's credentials, and waits for the
                // portal spinner so that the component lookups below find the rendered page.
                var RunFlowPage = new RunFlowPage(driver, "f60dabd7-b599-11e8-9c3e-902b34b3f4ae" , UserId, Password);
                // The component lookups below depend on this wait finishing first.
                RunFlowPage.WaitForPortalSpinner();
                // This button submits the first form and leads to the destination grids checked
                // further down.
                var flowButton1 = RunFlowPage.GetComponentByID<SilverButton>("21245d66-9ff4-44dc-bf29-0b35bfbd1bff");
                // SetDataGridMode returns the grid itself, so each source grid is fetched and
                // given its mode in one expression.
                var sourceMultipleSelect = RunFlowPage.GetComponentByID<SilverAdvancedDataGrid>("1132b6ba-7e11-42c4-a019-d8da38a35d9b").SetDataGridMode(AdvancedDataGridMode.MultipleSelect);
                var sourceInlineEdit = RunFlowPage.GetComponentByID<SilverAdvancedDataGrid>("8dfa2e4f-e281-4112-a48a-6dbffb7a2d71").SetDataGridMode(AdvancedDataGridMode.InlineEdit);
                var sourceSingleSelect = RunFlowPage.GetComponentByID<SilverAdvancedDataGrid>("57082776-870e-4e21-9199-ef0c90383e55").SetDataGridMode(AdvancedDataGridMode.SingleSelect);
                var sourceOutputAll = RunFlowPage.GetComponentByID<SilverAdvancedDataGrid>("3197cd93-02a8-4bbf-bf4d-7e0b0f97bd87").SetDataGridMode(AdvancedDataGridMode.OutputAll);
                // Each grid takes the fixture's Culture before values are read or formatted
                // through it.
                sourceMultipleSelect.Culture = Culture;
                sourceInlineEdit.Culture = Culture;
                sourceSingleSelect.Culture = Culture;
                sourceOutputAll.Culture = Culture;



                // Every grid must show its grid view before cells are edited or rows selected, so
                // the four loads are asserted first.
                FrameworkUnitTestAssertion.Assert(sourceMultipleSelect.AdvancedGridView.IsViewLoaded(), "Advanced Data Grid as multiselect mode does not loaded with grid view");
                FrameworkUnitTestAssertion.Assert(sourceInlineEdit.AdvancedGridView.IsViewLoaded(), "Advanced Data Grid as InlineEdit mode does not loaded with grid view");
                FrameworkUnitTestAssertion.Assert(sourceSingleSelect.AdvancedGridView.IsViewLoaded(), "Advanced Data Grid as Single Select mode does not loaded with grid view");
                FrameworkUnitTestAssertion.Assert(sourceOutputAll.AdvancedGridView.IsViewLoaded(), "Advanced Data Grid as OutputAll mode does not loaded with grid view");

                //set value on inline column
                sourceInlineEdit.EditCellSetValue<string>(1, "DOB", string.Empty, 1, true);

                //select row from each datagrid
                sourceMultipleSelect.AdvancedGridView.ClickOnMultiSelectIconFromRow(0);
                // Rows 0 and 2 are ticked here, which is why the grid mapped from multiple select
                // later expects exactly two rows holding the first and third addresses.
                sourceMultipleSelect.AdvancedGridView.ClickOnMultiSelectIconFromRow(2);
                // Selecting by cell text rather than row id; the next assertion confirms it landed
                // on row id "1", waiting up to four seconds.
                sourceSingleSelect.AdvancedGridView.SelectRowByText("Mumbai");
                // Submitting before this selection is confirmed could send an empty single-select
                // value to the next form.
                FrameworkUnitTestAssertion.Assert(sourceSingleSelect.AdvancedGridView.HasRowSelectedWithWait("1", TimeSpan.FromSeconds(4)), "Fail : Row does not get selected after clicking on the row");

                // Submits the form so the selected and edited values are mapped into the grids of
                // the next form.
                flowButton1.Click();
                // The destination components exist only after the submit completes, so all lookups
                // below follow this wait.
                RunFlowPage.WaitForFormSubmit();

                //whether select data is maping as as output all mode
                var destinationLabel = RunFlowPage.GetComponentByID<SilverLabel>("6869d534-b08c-43e4-8e24-6f359d559ef9");

                //whether grid exist in run flow have value got selected from previous page
                var destinationMultipleSelect = RunFlowPage.GetComponentByID<SilverAdvancedDataGrid>("45fc85fe-d497-452b-975b-e8e9b81a1d3f").SetDataGridMode(AdvancedDataGridMode.OutputAll);
                // Despite its name, the failure messages below tie this grid to values mapped from
                // the inline-edit grid.
                var sourceOutputAll1 = RunFlowPage.GetComponentByID<SilverAdvancedDataGrid>("c93b7660-bd7c-4929-afc0-35204cffacd4").SetDataGridMode(AdvancedDataGridMode.OutputAll);
                var destinationSingleSelect = RunFlowPage.GetComponentByID<SilverAdvancedDataGrid>("78333efb-e835-4905-9f9c-bbf7bd26264f").SetDataGridMode(AdvancedDataGridMode.OutputAll);
                // Mapped from the output-all source, so it is expected to hold all three source
                // rows rather than a selection.
                var destinationOutputAll1 = RunFlowPage.GetComponentByID<SilverAdvancedDataGrid>("d6e9b681-cd34-4151-9806-4fd0351fa692").SetDataGridMode(AdvancedDataGridMode.OutputAll);
                // As on the first form, Culture is set before any value is read, because the DOB
                // checks below depend on culture formatting.
                destinationMultipleSelect.Culture = Culture;
                sourceOutputAll1.Culture = Culture;
                destinationSingleSelect.Culture = Culture;
                destinationOutputAll1.Culture = Culture;

                // All four destination grids must load before their rows are counted or compared.
                FrameworkUnitTestAssertion.Assert(destinationMultipleSelect.AdvancedGridView.IsViewLoaded(), "Advanced Data Grid as outputAll mode mapped with multiSelect mode does not loaded with grid view");
                FrameworkUnitTestAssertion.Assert(sourceOutputAll1.AdvancedGridView.IsViewLoaded(), "Advanced Data Grid as outputAll mode mapped with InlineEdit mode does not loaded with grid view");
                FrameworkUnitTestAssertion.Assert(destinationSingleSelect.AdvancedGridView.IsViewLoaded(), "Advanced Data Grid as outputAll mode mapped with Single Select mode does not loaded with grid view");
                FrameworkUnitTestAssertion.Assert(destinationOutputAll1.AdvancedGridView.IsViewLoaded(), "Advanced Data Grid as outputAll mode mapped with OutputAll mode does not loaded with grid view");

                // Waits up to five seconds for the row count to equal two, the number of rows
                // ticked in the multiple-select grid.
                FrameworkUnitTestAssertion.Assert(destinationMultipleSelect.AdvancedGridView.MatchDataRowsCountWithWait(2, TimeSpan.FromSeconds(5)), string.Format("Fail: Mapping between multipleSelect and outpuall not working. Data row count does not match, Expected: '3' and Getting: '{0}'", destinationMultipleSelect.AdvancedGridView.GetDataRowsCount()));
                // The addresses listed are those of rows 0 and 2, in that order.
                destinationMultipleSelect.AdvancedGridView.AssertColumnValues("Address", 0, new string[] { "Washington", "Chennai" }, "Fail : 'Address' column data values not matching with expected values, Unable to mapped values from Multi Select mode to OutputAll mode");

                //check output all values same as output all values
                destinationOutputAll1.AdvancedGridView.AssertColumnValues("Address", 0, new string[] { "Washington", "Mumbai", "Chennai" }, "Fail : 'Address' column data values not matching with expected values, Unable to mapped values from Output All mode to Output All mode");

                //check inline edit values same as output all values
                sourceOutputAll1.AdvancedGridView.AssertColumnValues("Address", 0, new string[] { "Washington", "Mumbai", "Chennai" }, "Fail : 'Address' column data values not matching with expected values, Unable to mapped values from InlineEdit mode to Output All mode");
                // Expected dates are produced by the grid helper with cultureInfo and the Date
                // format, so the expected text follows the same formatting as the grid display
                // instead of being fixed strings.
                string DOB1 = sourceOutputAll1.AdvancedGridView.GetFormattedDateTimeValue(DateTimeFormat.Date, new DateTime(1970, 10, 9, 15, 38, 0), cultureInfo);
                // DateTime.MinValue stands for the second row, whose DOB cell was set to an empty
                // string on the first form (row index 1), so a cleared date is expected to come
                // through as this value's formatted text.
                string DOB2 = sourceOutputAll1.AdvancedGridView.GetFormattedDateTimeValue(DateTimeFormat.Date, DateTime.MinValue, cultureInfo);
                // Third row keeps its original date, which passes unchanged from the inline-edit
                // grid to this grid.
                string DOB3 = sourceOutputAll1.AdvancedGridView.GetFormattedDateTimeValue(DateTimeFormat.Date, new DateTime(1989, 12, 15, 15, 50, 0), cultureInfo);
                // The three formatted strings are expected in row order: first, cleared, third.
                sourceOutputAll1.AdvancedGridView.AssertColumnValues("DOB", 1, new string[] { DOB1, DOB2, DOB3 }, "Fail : 'DOB' column values are not matching with expected values, Unable to mapped values from InlineEdit mode to Output All mode");

                //check single select value as OutputAll value
                destinationSingleSelect.AdvancedGridView.AssertColumnValues("Address", 0, new string[] { "Mumbai" }, "Fail : 'Address' column data values not matching with expected values, Unable to mapped values from Single Select mode to Output All mode");

            };

            
            // Runs the lambda above with a driver; nothing in the test body executes before this
            // call.
            WebTestRunner.RunTest(test);

        }

        /// <summary>
        /// Checks output-all grids filled by data flows with different triggers, including startup,
        /// selection change, row removal and an event button, and then on a second form grids
        /// linked to a radio list and a checkbox list.
        /// </summary>
        [Test]
        public void OutputAllModeDataFlowTest()
        {
            Action<OpenQA.Selenium.Remote.RemoteWebDriver> test = (driver) =>
            {
                // Opens the flow and waits for the spinner before any component lookup, as in the
                // first test.
                var testPage = new RunFlowPage(driver, "52d2daea-b5aa-11e8-9c3e-902b34b3f4ae", UserId, Password);
                testPage.WaitForPortalSpinner();
                var submitButton = testPage.GetComponentByID<SilverButton>("567bb7f9-2f4c-4204-a393-866a6a34a013");
                // Clicking this event button later runs the data flow that fills
                // dataGridWithEvent.
                var dataFlowEvent = testPage.GetComponentByID<SilverEventButton>("5a93daea-065f-4b78-9bcc-30ee3dd2e09d");
                var addRowButton = testPage.GetComponentByID<SilverDynamicDataGridAddButton>("f8ce959e-cb2e-483c-ae92-c450b535254b");
                // Removes the selected row of dataGridFromFlow; the sibling grids are then checked
                // for the same three remaining rows.
                var removeRowButton = testPage.GetComponentByID<SilverDynamicDataGridRemoveButton>("f77e9614-e806-401e-8d59-95aaf000a50b");
                // Filled at startup by a data flow; its row selection also drives the flows into
                // the grids below.
                var dataGridFromFlow = testPage.GetComponentByID<SilverAdvancedDataGrid>("3fa7aaf6-67d0-4385-b875-5ab8a92773fa").SetDataGridMode(AdvancedDataGridMode.OutputAll);

                // Filled by an auto-run data flow, so its rows may arrive after the view loads and
                // are awaited rather than counted once.
                var dataGridFromFlowTrigger = testPage.GetComponentByID<SilverAdvancedDataGrid>("fe841408-7135-47bd-bcb8-30a9b2b9093c").SetDataGridMode(AdvancedDataGridMode.OutputAll);

                // Receives the selected row of dataGridFromFlow through a selection-change data
                // flow.
                var dataGridWithRemove = testPage.GetComponentByID<SilverAdvancedDataGrid>("12a71ffd-bb96-468d-a992-6c1be37856c8").SetDataGridMode(AdvancedDataGridMode.OutputAll);

                // Mirrors dataGridFromFlow through a data flow triggered on value change, so it
                // must follow the row removal.
                var dataGridWithAddTrigger = testPage.GetComponentByID<SilverAdvancedDataGrid>("125f72c7-6ef9-4cc2-a6d8-cfc55706436b").SetDataGridMode(AdvancedDataGridMode.OutputAll);

                // Filled only when the event button is clicked.
                var dataGridWithEvent = testPage.GetComponentByID<SilverAdvancedDataGrid>("da603940-c237-4c88-bd09-a6a48c663373").SetDataGridMode(AdvancedDataGridMode.OutputAll);

                // Culture is set on all five grids before any of them is read.
                dataGridFromFlow.Culture = Culture;
                dataGridFromFlowTrigger.Culture = Culture;
                dataGridWithRemove.Culture = Culture;
                dataGridWithAddTrigger.Culture = Culture;
                dataGridWithEvent.Culture = Culture;
                // All five grids must load before rows are counted or selected.
                FrameworkUnitTestAssertion.Assert(dataGridFromFlow.AdvancedGridView.IsViewLoaded(), "Advanced Data Grid as OutputAll mode which gets value via data flow at startup does not loaded with grid view");
                FrameworkUnitTestAssertion.Assert(dataGridFromFlowTrigger.AdvancedGridView.IsViewLoaded(), "Advanced Data Grid as OutputAll mode does not loaded with grid view");
                FrameworkUnitTestAssertion.Assert(dataGridWithRemove.AdvancedGridView.IsViewLoaded(), "Advanced Data Grid as OutputAll mode does not loaded with grid view");
                FrameworkUnitTestAssertion.Assert(dataGridWithAddTrigger.AdvancedGridView.IsViewLoaded(), "Advanced Data Grid as OutputAll mode does not loaded with grid view");
                FrameworkUnitTestAssertion.Assert(dataGridWithEvent.AdvancedGridView.IsViewLoaded(), "Advanced Data Grid as OutputAll mode does not loaded with grid view");

                //Select row for advanced data grid for which data flow got populated at run time
                FrameworkUnitTestAssertion.Assert(dataGridFromFlow.AdvancedGridView.GetDataRowsCount() == 4, string.Format("Fail: 'Run At Startup' data flow not working. Data row count does not match Expected: '4' and Getting: '{0}'", dataGridFromFlow.AdvancedGridView.GetDataRowsCount()));
                // Unlike the immediate count for the startup grid, this check waits up to eight
                // seconds for four rows, because the auto-run flow may finish later.
                FrameworkUnitTestAssertion.Assert(dataGridFromFlowTrigger.AdvancedGridView.MatchDataRowsCountWithWait(4, TimeSpan.FromSeconds(8)), string.Format("Fail: 'Auto Run' data flow not working. Data row count does not match Expected: '4' and Getting: '{0}'", dataGridFromFlowTrigger.AdvancedGridView.GetDataRowsCount()));
                // Clicking the cell text must select row id "2", which is checked with a
                // four-second wait.
                dataGridFromFlow.AdvancedGridView.SelectRowByText("Yamaha");
                FrameworkUnitTestAssertion.Assert(dataGridFromFlow.AdvancedGridView.HasRowSelectedWithWait("2", TimeSpan.FromSeconds(4)), "Fail : Unable to select row by clicking on the text on the cell");

                //Check data flow on selection change trigger and data flow on same data grid.
                dataGridWithRemove.AdvancedGridView.AssertColumnValues("Bike Name", 0, new string[] { "Yamaha" }, "Fail : Data flow not working for 'Selection Change' trigger. Data flow trigger by data grid selection event does not send the correct value on the advanced data grid control");
                // Selecting row id "0" sets which row the remove button deletes next.
                dataGridFromFlow.AdvancedGridView.SelectRowById("0");
                FrameworkUnitTestAssertion.Assert(dataGridFromFlow.AdvancedGridView.HasRowSelectedWithWait("0", TimeSpan.FromSeconds(4)), "Fail : Row does not get selected after clicking on the row");

                //Remove row from advanced data grid and check the output on this and sibling advanced data grid source
                removeRowButton.Click();
                // The startup flow's four rows minus row 0 leave these three names, in this order;
                // the same array is reused for every grid that must reflect the removal.
                var expectedRemoveRowValues = new string[] { "Honda", "Yamaha", "Kawasaki" };
                // Waits up to five seconds for three rows before comparing names, since the
                // removal updates the grid asynchronously.
                FrameworkUnitTestAssertion.Assert(dataGridFromFlow.AdvancedGridView.MatchDataRowsCountWithWait(3, TimeSpan.FromSeconds(5)), string.Format("Fail: Data row count does not match after removing row via Data Grid Remove button, Expected: '3' and Getting: '{0}'", dataGridFromFlow.AdvancedGridView.GetDataRowsCount()));
                dataGridFromFlow.AdvancedGridView.AssertColumnValues("Bike Name", 0, expectedRemoveRowValues, "Fail : 'Bike Name' column data values not matching with expected values after removing row via data grid remove button");
                // The value-change flow must repeat the removal in the sibling grid, so it too
                // must reach three rows with the same names.
                FrameworkUnitTestAssertion.Assert(dataGridWithAddTrigger.AdvancedGridView.MatchDataRowsCountWithWait(3, TimeSpan.FromSeconds(5)), string.Format("Fail: 'Data flow not working for 'RunRuleOnValueChange' trigger. Data row count does not match, Expected: '3' and Getting: '{0}'", dataGridWithAddTrigger.AdvancedGridView.GetDataRowsCount()));
                dataGridWithAddTrigger.AdvancedGridView.AssertColumnValues("Bike Name", 0, expectedRemoveRowValues, "Fail : 'Bike Name' column data values not matching with expected values when values populated via data flow which was triggered on 'RunRuleOnValueChange'.");

                //Check advanced data grid data when data flow trugger on event
                dataFlowEvent.Click();
                // After the event button is clicked, its grid must reach three rows with the same
                // names as the grids above, waiting up to five seconds.
                FrameworkUnitTestAssertion.Assert(dataGridWithEvent.AdvancedGridView.MatchDataRowsCountWithWait(3, TimeSpan.FromSeconds(5)), string.Format("Fail: Data flow does not get trigger when clicked on Event button. Data row count on advanced data grid does not match Expected: '1' and Getting: '{0}'", dataGridWithEvent.AdvancedGridView.GetDataRowsCount()));
                dataGridWithEvent.AdvancedGridView.AssertColumnValues("Bike Name", 0, expectedRemoveRowValues, "Fail : Data flow triggered by Event button does not send the correct value on the advanced data grid.");

                // Submits to the second form; the components below exist only after
                // WaitForFormSubmit returns.
                submitButton.Click();
                testPage.WaitForFormSubmit();

                var SilverButton2 = testPage.GetComponentByID<SilverButton>("3a850d70-427e-496e-b2d2-bcae0a7f66ac");
                // Its selected row is sent by a data flow into the radio list.
                var DataGrid1 = testPage.GetComponentByID<SilverAdvancedDataGrid>("e65b6639-5203-459e-ad11-b56130050b60").SetDataGridMode(AdvancedDataGridMode.OutputAll);
                // Filled from the checkbox list selection; the checks below also follow which row
                // stays selected as items change.
                var DataGrid2 = testPage.GetComponentByID<SilverAdvancedDataGrid>("9edaf349-77b5-4402-bb56-bfbb35694a5f").SetDataGridMode(AdvancedDataGridMode.OutputAll);
                var DataGrid3 = testPage.GetComponentByID<SilverAdvancedDataGrid>("d9bba6f4-ded7-494c-90c4-23415f165414").SetDataGridMode(AdvancedDataGridMode.OutputAll);
                var RadioList = testPage.GetComponentByID<SilverRadioButtonList>("0965123a-7480-4908-9ab1-54b1b0c4bd29");
                var CheckList = testPage.GetComponentByID<SilverCheckBoxList>("3650c96d-08b9-44fe-a2b7-c88717532625");
                var RadioListBottom = testPage.GetComponentByID<SilverRadioButtonList>("5ba89ea0-3b8d-40d4-a848-ab096b001b37");
                DataGrid1.Culture = Culture;
                DataGrid2.Culture = Culture;
                DataGrid3.Culture = Culture;
                // The three grids must load before selection and checklist changes are applied.
                FrameworkUnitTestAssertion.Assert(DataGrid1.AdvancedGridView.IsViewLoaded(), "Advanced Data Grid as OutputAll mode which sends value via data flow to radio list does not loaded with grid view");
                FrameworkUnitTestAssertion.Assert(DataGrid2.AdvancedGridView.IsViewLoaded(), "Advanced Data Grid as OutputAll mode which gets selected checkboxlist value via data flow does not loaded with grid view");
                FrameworkUnitTestAssertion.Assert(DataGrid3.AdvancedGridView.IsViewLoaded(), "Advanced Data Grid as OutputAll mode which shows row as selected via data flow as per the selected radio button does not loaded with grid view");

                // Selecting a row here must push that row's name into the radio list through a
                // data flow.
                DataGrid1.AdvancedGridView.SelectRowByText("Yamaha");
                var expectedRowValues = new string[] { "Yamaha" };
                // HasItems compares the radio list against the expected names; on failure the
                // message shows the actual items joined by commas next to the expected ones.
                FrameworkUnitTestAssertion.Assert(RadioList.HasItems(expectedRowValues), "Data flow not working, Selected row on data grid value is not displayed on the radio button list, actual:" + string.Join(",", RadioList.Items) + ", expected:'" + string.Join(",", expectedRowValues) + "'");

                // Checking two items must produce exactly two grid rows, waiting up to eight
                // seconds for the flow.
                CheckList.Selected = new string[] { "Honda", "Yamaha" };
                FrameworkUnitTestAssertion.Assert(DataGrid2.AdvancedGridView.MatchDataRowsCountWithWait(2, TimeSpan.FromSeconds(8)), string.Format("Fail: Data flow not working between checkbox list and advanced data grid. Data row count does not match Expected: '2' and Getting: '{0}'", DataGrid2.AdvancedGridView.GetDataRowsCount()));
                DataGrid2.AdvancedGridView.AssertColumnValues("Bike Name", 0, new string[] { "Honda", "Yamaha" }, "Fail : Data flow trigger by checkbox list selection event does not send the correct value to data grid");
                // Unchecking both items must leave the grid with no data, with a wait argument of
                // 5.
                CheckList.Uncheck(new string[] { "Honda", "Yamaha" });
                FrameworkUnitTestAssertion.Assert(DataGrid2.AdvancedGridView.HasNoDataWithWait(5), "Fail: Expected to have no data");

                //Check data flow between radio List and checkbox list and advanced data grid
                CheckList.Selected = new string[] { "Kawasaki" };
                // With one item checked, the grid must report the row with that text as selected.
                FrameworkUnitTestAssertion.Assert(DataGrid2.AdvancedGridView.HasRowSelectedbyText("Kawasaki", 5), "Fail : 'Kawasaki' row is not selected after checking 'Kawasaki' in the checkbox list");
                CheckList.Selected = new string[] { "Yamaha" };
                // After the checked item changes, the row selected from the earlier check is still
                // expected to be selected.
                FrameworkUnitTestAssertion.Assert(DataGrid2.AdvancedGridView.HasRowSelectedbyText("Kawasaki", 5), "Fail : 'Kawasaki' row is not selected after checking 'Yamaha' in the checkbox list");
                // Clicking a row moves the selection, which the following steps expect to keep
                // while the checklist changes.
                DataGrid2.AdvancedGridView.SelectRowByText("Yamaha");
                FrameworkUnitTestAssertion.Assert(DataGrid2.AdvancedGridView.HasRowSelectedbyText("Yamaha", 5), "Fail : 'Yamaha' row does not get selected after clicking on the row");
                CheckList.Selected = new string[] { "Ducati" };
                // Checking another item must not move the selection away from the clicked row.
                FrameworkUnitTestAssertion.Assert(DataGrid2.AdvancedGridView.HasRowSelectedbyText("Yamaha", 5), "Fail : 'Yamaha' row is not selected after checking 'Ducati' in the checkbox list");
                // The grid now holds three names, so rows from earlier checks are kept when a new
                // item is checked.
                DataGrid2.AdvancedGridView.AssertColumnValues("Bike Name", 0, new string[] { "Ducati", "Yamaha", "Kawasaki" }, "", 5, true);
                CheckList.Selected = new string[] { "Honda" };
                // The clicked row stays selected after a fourth item is checked.
                FrameworkUnitTestAssertion.Assert(DataGrid2.AdvancedGridView.HasRowSelectedbyText("Yamaha", 5), "Fail : 'Yamaha' row is not selected after checking 'Honda' in the checkbox list");
                // Four names are now expected, the three from before plus the newly checked item.
                DataGrid2.AdvancedGridView.AssertColumnValues("Bike Name", 0, new string[] { "Ducati", "Honda", "Yamaha", "Kawasaki" }, "", 5, true);
                // Unchecking two items removes their rows without touching the clicked row's
                // selection.
                CheckList.Uncheck(new string[] { "Honda" , "Ducati" });
                FrameworkUnitTestAssertion.Assert(DataGrid2.AdvancedGridView.HasRowSelectedbyText("Yamaha", 5), "Fail : 'Yamaha' row is not selected after unchecking 'Honda' and 'Ducati' in the checkbox list");
                // Only the two remaining names are left after the two rows are removed.
                DataGrid2.AdvancedGridView.AssertColumnValues("Bike Name", 0, new string[] { "Yamaha", "Kawasaki" }, "", 5, true);
            };

            // Runs the second test's lambda with a driver supplied by WebTestRunner.
            WebTestRunner.RunTest(test);
        }

    }
}
