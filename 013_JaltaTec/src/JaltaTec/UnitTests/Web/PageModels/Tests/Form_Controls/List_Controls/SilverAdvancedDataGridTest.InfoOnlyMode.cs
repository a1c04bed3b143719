/*
 * Drives two portal flows through a Selenium driver and checks SilverAdvancedDataGrid in InfoOnly
 * mode. Each test opens a flow with RunFlowPage, waits for the portal spinner and looks up its
 * components by ID. It sets each grid's mode and Culture, and only then queries it. The first test
 * reads the InfoOnly grid, selects rows in the multi-select and single-select grids, and submits.
 * It then checks four read-only grids that show what each source grid passed on. The second test
 * checks grids filled by data flows at startup, by auto run and by checkbox-list selection.
 */
using TorveNor.Utilities.FrameworkUnitTests;

using NUnit.Framework;

using OpenQA.Selenium.Remote;

using System;

using JaltaTec.UnitTests.Web.PageModels.Controls;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Form_Controls.List_Controls
{
    [TestFixture]
    public partial class SilverAdvancedDataGridTest : BaseUnitTest
    {

        /// <summary>
        /// Test to validate mapping across different modes of advanced grid: Outputall, multiselect, SingleSelect and Inlineedit.
        /// </summary>
        [Test]
        public void MapValuesFromAllModesToInfoOnlyMode()
        {
            // The whole test runs inside the lambda, which gets the driver from
            // WebTestRunner.RunTest; every page object below is built from that driver.
            WebTestRunner.RunTest(driver =>
            {
                // Opening the flow signs in with the fixture's UserId and Password, and the
                // spinner wait must finish before any component lookup.
                RunFlowPage runFlowPage = new RunFlowPage(driver, "22aebbbf-b68e-11e8-9c40-902b34b3f4ae", UserId, Password);
                runFlowPage.WaitForPortalSpinner();
                // This button is clicked only after the source grids are set up, so the selections
                // made below are what the flow carries forward.
                SilverButton intlalizingButtonAdvancedGrid = runFlowPage.GetComponentByID<SilverButton>("21245d66-9ff4-44dc-bf29-0b35bfbd1bff");
                // SetDataGridMode returns the grid, so the lookup and mode choice fit in one
                // expression; the mode tells the page model which markup to expect for that grid.
                SilverAdvancedDataGrid multipleSelectModeGrid = runFlowPage.GetComponentByID<SilverAdvancedDataGrid>("cadf9fba-59d2-4cee-b68f-d9aa8822a977").SetDataGridMode(AdvancedDataGridMode.MultipleSelect);
                SilverAdvancedDataGrid inlineEditModeGrid = runFlowPage.GetComponentByID<SilverAdvancedDataGrid>("c3a40a50-2b12-4a41-9b3a-c2b0c774bc1e").SetDataGridMode(AdvancedDataGridMode.InlineEdit);
                SilverAdvancedDataGrid singleSelectModeGrid = runFlowPage.GetComponentByID<SilverAdvancedDataGrid>("5b9faa62-098e-4012-9e55-c03fdca912f2").SetDataGridMode(AdvancedDataGridMode.SingleSelect);
                SilverAdvancedDataGrid outputAllModeGrid = runFlowPage.GetComponentByID<SilverAdvancedDataGrid>("90076896-9869-459d-ba78-eb5eaf753891").SetDataGridMode(AdvancedDataGridMode.OutputAll);
                SilverAdvancedDataGrid infoOnlyModeGrid = runFlowPage.GetComponentByID<SilverAdvancedDataGrid>("52f7214c-bbfa-4274-8be7-c3378cbb8c12").SetDataGridMode(AdvancedDataGridMode.InfoOnly);

                // Culture is set on every grid before any view query, so values are read under the
                // fixture's culture.
                multipleSelectModeGrid.Culture = Culture;
                inlineEditModeGrid.Culture = Culture;
                singleSelectModeGrid.Culture = Culture;
                outputAllModeGrid.Culture = Culture;
                infoOnlyModeGrid.Culture = Culture;
                // Each grid must report a loaded view before rows or columns are read; a failure
                // here names the mode that did not render.
                FrameworkUnitTestAssertion.Assert(multipleSelectModeGrid.AdvancedGridView.IsViewLoaded(), "Advanced Data Grid as multiselect mode does not loaded with grid view");
                FrameworkUnitTestAssertion.Assert(inlineEditModeGrid.AdvancedGridView.IsViewLoaded(), "Advanced Data Grid as InlineEdit mode does not loaded with grid view");
                FrameworkUnitTestAssertion.Assert(singleSelectModeGrid.AdvancedGridView.IsViewLoaded(), "Advanced Data Grid as Single Select mode does not loaded with grid view");
                FrameworkUnitTestAssertion.Assert(outputAllModeGrid.AdvancedGridView.IsViewLoaded(), "Advanced Data Grid as OutputAll mode does not loaded with grid view");
                FrameworkUnitTestAssertion.Assert(infoOnlyModeGrid.AdvancedGridView.IsViewLoaded(), "Advanced Data Grid as InfoOnly mode does not loaded with grid view");

                // The row check is given up to 5 seconds. The message's interpolated count is
                // worked out after that wait returns, so a failure shows the count seen at the end
                // of the wait, not before it.
                FrameworkUnitTestAssertion.Assert(infoOnlyModeGrid.AdvancedGridView.MatchDataRowsCountWithWait(3, TimeSpan.FromSeconds(5))
                    , $"Fail: Data row count does not match on InfoOnly mode, Expected: '3' and Getting: '{infoOnlyModeGrid.AdvancedGridView.GetDataRowsCount()}'");

                // The InfoOnly grid is expected to show just these two headers; the trailing 5 is
                // passed through to AssertExpectedColumnNames.
                string[] expectedColumnHeaderList = { "Full Name", "Address" };
                infoOnlyModeGrid.AdvancedGridView.AssertExpectedColumnNames(expectedColumnHeaderList, "Fail : Column names on the InfoOnly advanced data grid is not matching with expected values" , 5 );
                // The same three addresses are reused below as the expected output of the
                // multi-select, output-all and inline-edit grids, so changing them changes those
                // checks too.
                string[] expectedValues = { "Washington", "Mumbai", "Chennai" };
                infoOnlyModeGrid.AdvancedGridView.AssertColumnValues("Address", 1, expectedValues, "Fail : On InfoOnly grid 'Address' column data values not matching with expected values", 4, true);
                // Selecting every row means the multi-select grid passes on all three rows, which
                // is why its output grid later expects the full expectedValues list.
                multipleSelectModeGrid.AdvancedGridView.SelectAllRows();
                // Only the Mumbai row is selected here, so the single-select output grid later
                // expects the one value "Mumbai".
                singleSelectModeGrid.AdvancedGridView.SelectRowByText("Mumbai");
                // The selection is confirmed with up to a 4-second wait before submitting, so a
                // click that did not register fails here and not as a wrong mapped value later.
                FrameworkUnitTestAssertion.Assert(singleSelectModeGrid.AdvancedGridView.HasRowSelectedWithWait("1", TimeSpan.FromSeconds(4))
                    , "Fail : Row does not get selected after clicking on the row");
                // Clicking submits the form; WaitForFormSubmit must return before the output grids
                // are looked up, or their lookups would run before submission has finished.
                intlalizingButtonAdvancedGrid.Click();
                runFlowPage.WaitForFormSubmit();

                SilverButton finalButton = runFlowPage.GetComponentByID<SilverButton>("dd85d985-cac8-425a-8398-78e2c35d6b36");
                // All four output grids are read-only, so each is set to InfoOnly whatever mode
                // its source grid used.
                SilverAdvancedDataGrid multipleSelectModeGrid_output = runFlowPage.GetComponentByID<SilverAdvancedDataGrid>("6e51cb74-bfb1-43f3-a2ae-606178c30049").SetDataGridMode(AdvancedDataGridMode.InfoOnly);
                SilverAdvancedDataGrid inlineEditModeGrid_output = runFlowPage.GetComponentByID<SilverAdvancedDataGrid>("a933c68a-7edf-4f90-a1df-ed3449de0857").SetDataGridMode(AdvancedDataGridMode.InfoOnly);
                SilverAdvancedDataGrid singleeSelectModeGrid_output = runFlowPage.GetComponentByID<SilverAdvancedDataGrid>("c872b6f1-0168-4d2d-a04f-408385d44953").SetDataGridMode(AdvancedDataGridMode.InfoOnly);
                SilverAdvancedDataGrid outputAllModeGrid_output = runFlowPage.GetComponentByID<SilverAdvancedDataGrid>("c4955245-ecd7-486a-a6fe-2d772d4dd0f5").SetDataGridMode(AdvancedDataGridMode.InfoOnly);


                multipleSelectModeGrid_output.Culture = Culture;
                inlineEditModeGrid_output.Culture = Culture;
                singleeSelectModeGrid_output.Culture = Culture;
                outputAllModeGrid_output.Culture = Culture;


                // These load checks come after submission; each message names the source mode
                // whose values the grid should show.
                FrameworkUnitTestAssertion.Assert(multipleSelectModeGrid_output.AdvancedGridView.IsViewLoaded(), "Advanced Data Grid as InfoOnly mode mapped with multiSelect mode does not loaded with grid view");
                FrameworkUnitTestAssertion.Assert(inlineEditModeGrid_output.AdvancedGridView.IsViewLoaded(), "Advanced Data Grid as InfoOnly mode mapped with InlineEdit mode does not loaded with grid view");
                FrameworkUnitTestAssertion.Assert(singleeSelectModeGrid_output.AdvancedGridView.IsViewLoaded(), "Advanced Data Grid as InfoOnly mode mapped with Single Select mode does not loaded with grid view");
                FrameworkUnitTestAssertion.Assert(outputAllModeGrid_output.AdvancedGridView.IsViewLoaded(), "Advanced Data Grid as InfoOnly mode mapped with OutputAll mode does not loaded with grid view");

                // Only the multi-select output gets a waited row-count check (3 rows, up to 5
                // seconds); the other outputs are checked by column values alone.
                FrameworkUnitTestAssertion.Assert(multipleSelectModeGrid_output.AdvancedGridView.MatchDataRowsCountWithWait(3, TimeSpan.FromSeconds(5))
                    , $"Fail: Mapping between multipleSelect and outpuall not working. Data row count does not match, Expected: '3' and Getting: '{multipleSelectModeGrid_output.AdvancedGridView.GetDataRowsCount()}'");
                // The expected three addresses pass only if every row selected by SelectAllRows
                // reached this grid.
                multipleSelectModeGrid_output.AdvancedGridView.AssertColumnValues("Address", 0, expectedValues
                    , "Fail : 'Address' column data values not matching with expected values, Unable to mapped values from Multi Select mode to OutputAll mode", 4, true);
                // The output-all grid needs no user action before submission, so it is expected to
                // pass on all three addresses.
                outputAllModeGrid_output.AdvancedGridView.AssertColumnValues("Address", 0, expectedValues
                    , "Fail : 'Address' column data values not matching with expected values, Unable to mapped values from Output All mode to Output All mode", 4, true);
                // No cells are edited in the inline-edit grid, so its output should match the
                // original three addresses.
                inlineEditModeGrid_output.AdvancedGridView.AssertColumnValues("Address", 0, expectedValues
                    , "Fail : 'Address' column data values not matching with expected values, Unable to mapped values from InlineEdit mode to Output All mode", 4, true);
                // A one-element list, because only the row chosen by SelectRowByText is expected
                // to map across.
                string[] expectedSelectedvalues = { "Mumbai" };
                singleeSelectModeGrid_output.AdvancedGridView.AssertColumnValues("Address", 0, expectedSelectedvalues,
                    "Fail : 'Address' column data values not matching with expected values, Unable to mapped values from Single Select mode to Output All mode", 4, true);
            });
        }

        /// <summary>
        /// Test to validate advanced datagrid gets proper data from data flows correctly. 
        /// </summary>
        [Test]
        public void InfoOnlyModeDataFlowTest()
        {
            // This test reuses the button ID from the first test but opens a different flow.
            WebTestRunner.RunTest(driver =>
            {
                RunFlowPage runFlowPage = new RunFlowPage(driver, "be6e38bf-b695-11e8-9c40-902b34b3f4ae", UserId, Password);
                runFlowPage.WaitForPortalSpinner();
                // ButtonAutorun is looked up but never clicked in this test.
                SilverButton ButtonAutorun = runFlowPage.GetComponentByID<SilverButton>("21245d66-9ff4-44dc-bf29-0b35bfbd1bff");
                // All three grids here are InfoOnly; they differ only in what fills them: a
                // startup data flow, an auto-run data flow, or checkbox-list selection.
                SilverAdvancedDataGrid runAtStartGrid = runFlowPage.GetComponentByID<SilverAdvancedDataGrid>("ea0a5cd4-cccc-40ae-8e82-e5f27b96ebab").SetDataGridMode(AdvancedDataGridMode.InfoOnly);
                SilverAdvancedDataGrid autorunGrid = runFlowPage.GetComponentByID<SilverAdvancedDataGrid>("16d5caf6-9927-4876-83ca-b650390e7412").SetDataGridMode(AdvancedDataGridMode.InfoOnly);
                SilverCheckBoxList checkboxList = runFlowPage.GetComponentByID<SilverCheckBoxList>("cc80c097-befd-411b-a193-c3bcbc92827e");
                SilverAdvancedDataGrid checkboxTriggerGird = runFlowPage.GetComponentByID<SilverAdvancedDataGrid>("5537d854-7b6c-4b7c-9f91-af52cf516bf4").SetDataGridMode(AdvancedDataGridMode.InfoOnly);

                runAtStartGrid.Culture = Culture;
                autorunGrid.Culture = Culture;
                checkboxTriggerGird.Culture = Culture;

                // Each load message states which data-flow trigger the grid depends on, so a
                // failure points to that trigger.
                FrameworkUnitTestAssertion.Assert(runAtStartGrid.AdvancedGridView.IsViewLoaded(), "Advanced Data Grid as InfoOnly mode which gets value via data flow at startup does not loaded with grid view");
                FrameworkUnitTestAssertion.Assert(autorunGrid.AdvancedGridView.IsViewLoaded(), "Advanced Data Grid as InfoOnly which gets value via auto run data flow mode does not loaded with grid view");
                FrameworkUnitTestAssertion.Assert(checkboxTriggerGird.AdvancedGridView.IsViewLoaded(), "Advanced Data Grid as InfoOnly which gets value from checkboxlist via data flow mode does not loaded with grid view");

                // The startup grid's count is read at once, with no wait, once its view is
                // reported loaded; the auto-run grid below gets up to 8 seconds to reach the same
                // 4 rows.
                FrameworkUnitTestAssertion.Assert(runAtStartGrid.AdvancedGridView.GetDataRowsCount() == 4, $"Fail: 'Run At Startup' data flow not working. Data row count does not match Expected: '4' and Getting: '{runAtStartGrid.AdvancedGridView.GetDataRowsCount()}'");
                FrameworkUnitTestAssertion.Assert(autorunGrid.AdvancedGridView.MatchDataRowsCountWithWait(4, TimeSpan.FromSeconds(8))
                    , $"Fail: 'Auto Run' data flow not working. Data row count does not match Expected: '4' and Getting: '{autorunGrid.AdvancedGridView.GetDataRowsCount()}'");

                //trigger data flow through checkboxlist selection event
                checkboxList.Selected = new string[] { "Honda", "Yamaha" };
                // Checking two items should fill the grid with exactly those two rows within 4
                // seconds.
                FrameworkUnitTestAssertion.Assert(checkboxTriggerGird.AdvancedGridView.MatchDataRowsCountWithWait(2, TimeSpan.FromSeconds(4))
                    , $"Fail: Data flow not working between checkbox list and advanced data grid. Data row count does not match Expected: '2' and Getting: '{checkboxTriggerGird.AdvancedGridView.GetDataRowsCount()}'");
                // The expected bike names match the checked items, which ties the grid's rows to
                // the selection and not just to its size.
                string[] expectedGridValues = { "Honda", "Yamaha" };
                checkboxTriggerGird.AdvancedGridView.AssertColumnValues("Bike Name", 0, expectedGridValues, "Fail : Data flow trigger by checkbox list selection event does not send the correct value to data grid", 4, true);

                // Unchecking one item should shrink the grid from 2 rows to 1, so the flow has to
                // rerun when the selection changes, not only on first selection.
                checkboxList.Uncheck("Honda");
                FrameworkUnitTestAssertion.Assert(checkboxTriggerGird.AdvancedGridView.MatchDataRowsCountWithWait(1, TimeSpan.FromSeconds(4))
                    , $"Fail: Data flow not working between checkbox list and advanced data grid. Data row count does not match Expected: '1' and Getting: '{checkboxTriggerGird.AdvancedGridView.GetDataRowsCount()}'");
                // After "Honda" is removed, "Yamaha" is expected to be the only row left.
                string[] expectedUpdatedGridValues = { "Yamaha" };
                checkboxTriggerGird.AdvancedGridView.AssertColumnValues("Bike Name", 0, expectedUpdatedGridValues, "Fail : Data flow trigger by checkbox list selection event does not send the correct value to data grid", 4, true);

            });
        }


    }
}
