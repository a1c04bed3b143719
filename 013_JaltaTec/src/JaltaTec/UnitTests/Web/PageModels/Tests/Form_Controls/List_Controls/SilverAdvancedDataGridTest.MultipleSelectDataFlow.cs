/*
 * NUnit browser tests that open a form through RunFlowPage and drive its advanced data grids in
 * multiple-select mode, all inside WebTestRunner.RunTest with a Selenium driver.
 * MultipleSelectModeDataFlowTest checks that selecting or clearing rows in one grid, or items in a
 * checkbox list, makes rules fill other grids with the expected rows.
 * MapValuesFromAllModesToMultipleSelectMode selects rows in grids of several modes, submits the
 * form, and checks the values mapped into the grids shown afterwards. In both tests the order of
 * calls matters: the form loads, grids are fetched and given a mode and culture, then each action
 * is asserted before the next action builds on it.
 */
using System;
using JaltaTec.UnitTests.Web;
using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using NUnit.Framework;
using OpenQA.Selenium.Remote;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Form_Controls.List_Controls
{
    [TestFixture]
    public partial class SilverAdvancedDataGridTest : BaseUnitTest
    {
        #region Public Properties

        #endregion

        #region Public Methods

        /// <summary>
        /// Runs one shared form whose grids are linked by data flow rules, so each assertion
        /// depends on the state left by the previous action; reordering the steps changes the
        /// expected counts.
        /// </summary>
        [Test]
        public void MultipleSelectModeDataFlowTest()
        {
            // The lambda receives the driver that WebTestRunner creates, and every page and
            // component lookup below goes through it.
            WebTestRunner.RunTest((driver) =>
            {
                //Arrange.
                //Open form.
                var testPage = new RunFlowPage(driver, "2c6462cf-c22b-11e8-9c45-902b34b3f4ae", this.UserId, this.Password);
                // Components are looked up only after the portal spinner has gone, so the form
                // exists before any ID lookup.
                testPage.WaitForPortalSpinner();

                //Get components.
                var runFlowButton = testPage.GetComponentByID<SilverButton>("21245d66-9ff4-44dc-bf29-0b35bfbd1bff");
                // SetDataGridMode returns the grid, which lets each lookup, mode setting and
                // assignment happen in one expression; the mode given here is the one the grid is
                // read and driven in.
                var grid1 = testPage.GetComponentByID<SilverAdvancedDataGrid>("7fd17625-89dd-4054-b950-d2730d128a44").SetDataGridMode(AdvancedDataGridMode.MultipleSelect);
                var grid2 = testPage.GetComponentByID<SilverAdvancedDataGrid>("811c3fd3-d8b4-4a85-a900-2423b56b148d").SetDataGridMode(AdvancedDataGridMode.MultipleSelect);
                var grid3 = testPage.GetComponentByID<SilverAdvancedDataGrid>("ff284f2d-279e-4738-b6fa-2a4e529294cf").SetDataGridMode(AdvancedDataGridMode.MultipleSelect);
                var grid4 = testPage.GetComponentByID<SilverAdvancedDataGrid>("45a9b933-87ea-48bc-8565-ddef5d3210be").SetDataGridMode(AdvancedDataGridMode.MultipleSelect);
                var grid5 = testPage.GetComponentByID<SilverAdvancedDataGrid>("5141bbb0-15a5-4cf4-95e4-9a4039af54dd").SetDataGridMode(AdvancedDataGridMode.MultipleSelect);
                // This checkbox list later drives grid3, whose rows should follow the two items
                // selected in it.
                var comboboxlist2 = testPage.GetComponentByID<SilverCheckBoxList>("cc80c097-befd-411b-a193-c3bcbc92827e");

                //Set Culture in the grid.
                grid1.Culture = this.Culture;
                // Culture is set on each of the five grids before any value is read from them.
                grid2.Culture = this.Culture;
                grid3.Culture = this.Culture;
                grid4.Culture = this.Culture;
                grid5.Culture = this.Culture;

                //Assert.
                //Assert grid loaded correctly.
                FrameworkUnitTestAssertion.Assert(grid1.AdvancedGridView.IsViewLoaded(), 
                    $"Advanced Data Grid as multiple select mode which gets value via data flow at startup does not loaded with grid view");

                // Load checks run for grids 1, 2, 4, 5 and 3 before any data is inspected, so a
                // grid that never rendered fails with its own message instead of a count mismatch.
                FrameworkUnitTestAssertion.Assert(grid2.AdvancedGridView.IsViewLoaded(),
                    $"Advanced Data Grid as multiple select mode which gets value via data 'auto run' does not loaded with grid view");

                FrameworkUnitTestAssertion.Assert(grid4.AdvancedGridView.IsViewLoaded(),
                    $"Advanced Data Grid as multiple Select mode does not loaded with grid view");

                FrameworkUnitTestAssertion.Assert(grid5.AdvancedGridView.IsViewLoaded(),
                    $"Advanced Data Grid as multiple select mode does not loaded with grid view");

                FrameworkUnitTestAssertion.Assert(grid3.AdvancedGridView.IsViewLoaded(),
                    $"Advanced Data Grid as multiple multiple mode does not loaded with grid view");

                //Assert that data flow set the grid value which is set at startup initially.
                FrameworkUnitTestAssertion.Assert(grid1.AdvancedGridView.GetDataRowsCount() == 4,
                    $"Fail: 'Run At Startup' data flow not working. Data row count does not match Expected: '4' and Getting: '{grid1.AdvancedGridView.GetDataRowsCount()}'");

                // Unlike grid1, whose row count is read once with no wait, grid2 is polled for up
                // to eight seconds until it holds 4 rows, giving the auto-run rule time to finish
                // after load.
                FrameworkUnitTestAssertion.Assert(grid2.AdvancedGridView.MatchDataRowsCountWithWait(4, TimeSpan.FromSeconds(8)),
                    $"Fail: 'Auto Run' data flow not working. Data row count does not match Expected: '4' and Getting: '{grid2.AdvancedGridView.GetDataRowsCount()}'");

                //Act: Select the grid rows.
                grid1.AdvancedGridView.SelectAllRows();

                // The header Select All on grid1 should mark all 4 rows; the selected count is
                // polled with a plain integer 5 as its second argument, not the TimeSpan used for
                // row counts, and grid5 is checked only after this so its rule has a complete
                // selection to react to.
                FrameworkUnitTestAssertion.Assert(grid1.AdvancedGridView.MatchSelectedRowCountWithWait(4, 5),
                    $"Fail: Select All button not working. All row on the grid was expected to be selected but it's not. Expected selected row count: '4' and Actual selected row count: {grid1.AdvancedGridView.GetSelectedRowsCount()}");

                //Assert: Assert row values.
                FrameworkUnitTestAssertion.Assert(grid5.AdvancedGridView.MatchDataRowsCountWithWait(4, TimeSpan.FromSeconds(5)),
                    $"Fail: 'Data flow not working for 'RunRuleOnValueChange' trigger when selecting all row using Select All icon. Data row count does not match Expected: '4' and Getting: '{grid5.AdvancedGridView.GetDataRowsCount()}'");

                // After the value-change rule fires, grid5 should list the four bike names in its
                // first column, the same four rows selected in grid1.
                grid5.AdvancedGridView.AssertColumnValues("Bike Name", 0,
                    new[] { "Ducati", "Honda", "Yamaha", "Kawasaki" },
                    $"Fail : Data flow triggered by RunRuleOnValueChange event does not send the correct value",
                    expectedRowCount: 4);

                //Act: de select all rows.
                grid1.AdvancedGridView.SelectAllRows();

                //Assert: Row selection count.
                FrameworkUnitTestAssertion.Assert(grid1.AdvancedGridView.MatchSelectedRowCountWithWait(0, 5),
                    $"Fail: Select All button not working for de-selecting. All row on the grid was expected to be deselected but it's not. Expected selected row count: '0' and Actual selected row count: {grid1.AdvancedGridView.GetSelectedRowsCount()}");

                //Assert: Assert row values.
                FrameworkUnitTestAssertion.Assert(grid5.AdvancedGridView.MatchDataRowsCountWithWait(0, TimeSpan.FromSeconds(5)),
                    $"Fail: 'Data flow not working for 'RunRuleOnValueChange' trigger when de-selecting all row using Select All icon. Data row count does not match Expected: '0' and Getting: '{grid5.AdvancedGridView.GetDataRowsCount()}'");

                //Act: select items in the checkbox list.
                comboboxlist2.Selected = new[] { "Ducati", "Yamaha" };

                //Assert: data flow triggers on form.
                FrameworkUnitTestAssertion.Assert(grid3.AdvancedGridView.MatchDataRowsCountWithWait(2, TimeSpan.FromSeconds(10)),
                    $"Fail: Data flow not working between checkbox list and advanced data grid. Data row count does not match Expected: '2' and Getting: '{grid3.AdvancedGridView.GetDataRowsCount()}'");

                //Assert: Assert row values.
                grid3.AdvancedGridView.AssertColumnValues("Bike Name", 0,
                    new[] { "Ducati", "Yamaha" },
                    $"Fail : Data flow trigger by checkbox list selection event does not send the correct value to data grid",
                    expectedRowCount: 4);

                //Act: select/de-select particular grid view rows.
                grid3.AdvancedGridView.ClickOnMultiSelectIconFromRow(1);

                //Assert that the row is selected.
                FrameworkUnitTestAssertion.Assert(grid3.AdvancedGridView.MatchSelectedRowCountWithWait(1, 5),
                    $"Fail: Unable to select row when clicked on the icon. Expected selected row count: '1' and Actual selected row count: {grid3.AdvancedGridView.GetSelectedRowsCount()}");

                //Assert that data flow sets the grid -1 value.
                FrameworkUnitTestAssertion.Assert(grid4.AdvancedGridView.MatchDataRowsCountWithWait(1, TimeSpan.FromSeconds(4)),
                    $"Fail: Data flow not working for 'Selection Change' trigger. Data row count does not match Expected: '1' and Getting: '{grid4.AdvancedGridView.GetDataRowsCount()}'");

                //Assert: Assert row values.
                grid4.AdvancedGridView.AssertColumnValues("Bike Name", 0,
                    new[] { "Yamaha" },
                    $"Fail : Data flow trigger by data grid selection event does not send the correct value",
                    expectedRowCount: 4);

                //Act: Again de-select the row.
                grid3.AdvancedGridView.ClickOnMultiSelectIconFromRow(1);

                //Assert that data flow sets the grid -0 value.
                FrameworkUnitTestAssertion.Assert(grid4.AdvancedGridView.MatchDataRowsCountWithWait(0, TimeSpan.FromSeconds(4)),
                    $"Fail: Data flow not working for 'Selection Change' trigger when de-selecting the row. Data row count does not match Expected: '0' and Getting: '{grid4.AdvancedGridView.GetDataRowsCount()}'");
            });
        }

        /// <summary>
        /// Selects rows in grids of several modes, submits the form, then checks each grid on the
        /// resulting form for the values mapped from those selections.
        /// </summary>
        [Test]
        public void MapValuesFromAllModesToMultipleSelectMode()
        {
            // All steps run in one driver session, so the selections made before the submit are
            // still in place when the button is clicked.
            WebTestRunner.RunTest((driver) =>
            {
                //Arrange.
                //Open form.
                var testPage = new RunFlowPage(driver, "05a27fb9-c248-11e8-9c45-902b34b3f4ae", this.UserId, this.Password);
                // Waiting for the spinner first keeps the component lookups below from running
                // against a form that has not rendered yet.
                testPage.WaitForPortalSpinner();

                //Get components.
                var runFlowButton = testPage.GetComponentByID<SilverButton>("db727537-d38e-4a38-b045-12cbc5c65ca4");

                //SilverAdvancedDataGrid in Multi Select Mode
                var grid1_multiSelectMode = testPage.GetComponentByID<SilverAdvancedDataGrid>("264966b2-f75f-434c-8667-22461b8a8e3b").SetDataGridMode(AdvancedDataGridMode.MultipleSelect);
                var grid4_multiSelectMode = testPage.GetComponentByID<SilverAdvancedDataGrid>("d78efa76-cb93-45e3-a3e6-31e8200c441a").SetDataGridMode(AdvancedDataGridMode.MultipleSelect);
                // Each grid gets the mode it is read in here, which is not always the mode its
                // variable name suggests; this one is read as InlineEdit.
                var grid7_multiSelectMode = testPage.GetComponentByID<SilverAdvancedDataGrid>("b2f61d73-0aaa-4319-92a3-9c4f481e86c8").SetDataGridMode(AdvancedDataGridMode.InlineEdit);
                var grid3_singleSelectValueToMultiSelectMode = testPage.GetComponentByID<SilverAdvancedDataGrid>("413f78f9-f8f7-4bad-9bbe-db6b73d753d6").SetDataGridMode(AdvancedDataGridMode.SingleSelect);
                // The OutputAll grid takes no action below; it only has to load, and its values
                // are checked after the submit through grid9.
                var grid8_outputAllValueMultiSelectMode = testPage.GetComponentByID<SilverAdvancedDataGrid>("3eb6e180-9d14-47b5-b55e-dbda9ce77930").SetDataGridMode(AdvancedDataGridMode.OutputAll);

                //Set Culture in the grid.
                grid1_multiSelectMode.Culture = this.Culture;
                // Culture is set on grid1, grid7, grid3 and grid8 before any of them is read.
                grid7_multiSelectMode.Culture = this.Culture;
                grid3_singleSelectValueToMultiSelectMode.Culture = this.Culture;
                grid8_outputAllValueMultiSelectMode.Culture = this.Culture;

                //Assert.
                //Assert grid loaded correctly.
                FrameworkUnitTestAssertion.Assert(grid1_multiSelectMode.AdvancedGridView.IsViewLoaded(),
                    $"Advanced Data Grid as multiselect mode does not loaded with grid view");

                FrameworkUnitTestAssertion.Assert(grid7_multiSelectMode.AdvancedGridView.IsViewLoaded(),
                    $"Advanced Data Grid as InlineEdit mode does not loaded with grid view");

                FrameworkUnitTestAssertion.Assert(grid3_singleSelectValueToMultiSelectMode.AdvancedGridView.IsViewLoaded(),
                    $"Advanced Data Grid as Single Select mode does not loaded with grid view");

                FrameworkUnitTestAssertion.Assert(grid8_outputAllValueMultiSelectMode.AdvancedGridView.IsViewLoaded(),
                    $"Advanced Data Grid as OutputAll mode does not loaded with grid view");

                //Act: Select the grid rows.
                grid1_multiSelectMode.AdvancedGridView.SelectAllRows();

                //Assert: Assert all the grid row is selected.
                FrameworkUnitTestAssertion.Assert(grid1_multiSelectMode.AdvancedGridView.MatchSelectedRowCountWithWait(4, 5),
                    $"Fail: Selected row count does not match. It is expected that all rows are selected when clicked on the CheckBox present on header. Expected selected row count: '4' but actual selected row count: '{grid1_multiSelectMode.AdvancedGridView.GetSelectedRowsCount()}'");

                //Assert: Assert column header is still displayed.
                FrameworkUnitTestAssertion.Assert(grid1_multiSelectMode.AdvancedGridView.HasColumnHeaderDisplayed(),
                    $"Fail: Column header gets hide when selecting all rows from the column header");

                //Act: Select 1st row.
                grid4_multiSelectMode.AdvancedGridView.ClickOnMultiSelectIconFromRow(1);
                // Clicking row 1 and then shift-clicking row 3 selects the whole range, rows 1
                // through 3, which gives the 3 selected rows asserted next.
                grid4_multiSelectMode.AdvancedGridView.DoMultipleSelectionByShiftKey(3);

                //Assert.
                FrameworkUnitTestAssertion.Assert(grid4_multiSelectMode.AdvancedGridView.MatchSelectedRowCountWithWait(3, 5),
                    $"Fail: Not getting expected row count as selected when selection was done via shift key. Expected selected row count: '3' and Actual '{grid4_multiSelectMode.AdvancedGridView.GetSelectedRowsCount()}'");

                //Reset filter layer.
                grid4_multiSelectMode.AdvancedGridView.OpenFilter().Reset();
                // Resetting the filter layer reloads the grid, so the spinner must be gone before
                // the selected count is read, or the old selection could still be counted.
                grid4_multiSelectMode.WaitUntilSpinnerGone();

                // The reset should clear selections made at run time, taking grid4 from 3 selected
                // rows down to 0.
                FrameworkUnitTestAssertion.Assert(grid4_multiSelectMode.AdvancedGridView.MatchSelectedRowCountWithWait(0, 5),
                    $"Fail: After clicking on the reset setting of filter layer it is expected that no row should remain selected as all selection was done on the runtime. Expected selected row count: '0' and Actual '{grid4_multiSelectMode.AdvancedGridView.GetSelectedRowsCount()}'");

                // Selection is rebuilt from row 1 after the reset, because the earlier range no
                // longer exists.
                grid4_multiSelectMode.AdvancedGridView.ClickOnMultiSelectIconFromRow(1);
                grid4_multiSelectMode.AdvancedGridView.DoMultipleSelectionByShiftKey(3);
                // A second shift-click on row 4 extends the range started at row 1, so the
                // expected count grows from 3 to 4.
                grid4_multiSelectMode.AdvancedGridView.DoMultipleSelectionByShiftKey(4);
                FrameworkUnitTestAssertion.Assert(grid4_multiSelectMode.AdvancedGridView.MatchSelectedRowCountWithWait(4, 5),
                    $"Fail: Not getting expected row count as selected when selection was done via shift key. Expected selected row count: '4' and Actual '{grid4_multiSelectMode.AdvancedGridView.GetSelectedRowsCount()}'");

                //Act: Select only one row in single select mode.
                grid3_singleSelectValueToMultiSelectMode.AdvancedGridView.SelectRowByText("Ducati");

                //Act: Submit Form.
                runFlowButton.Click();
                // Components read after this point are looked up only once the submit has
                // finished, since the grids checked next belong to the form shown after
                // submitting.
                testPage.WaitForFormSubmit();

                //Arrange.
                var grid4_singleSelectValueToMultiSelectMode = testPage.GetComponentByID<SilverAdvancedDataGrid>("7610f535-e0fa-4255-8abd-ed1290fa11e4").SetDataGridMode(AdvancedDataGridMode.SingleSelect);
                // Post-submit grids are read in SingleSelect mode except grid2, which is read as
                // MultipleSelect.
                var grid2_multiSelectValueToSingleSelectMode = testPage.GetComponentByID<SilverAdvancedDataGrid>("95a400bb-3be0-42c0-89dd-007b7ae9aae5").SetDataGridMode(AdvancedDataGridMode.MultipleSelect);
                // Culture is set only on grids 4, 5, 6 and 9 of the post-submit form before they
                // are read.
                var grid5_ItemlistValueToMultiSelectMode = testPage.GetComponentByID<SilverAdvancedDataGrid>("0e0c95b1-637e-4eba-b466-df99faedca3d").SetDataGridMode(AdvancedDataGridMode.SingleSelect);
                var grid6_inlineEditModeValueToMultipleSelectMode = testPage.GetComponentByID<SilverAdvancedDataGrid>("0a422f39-7adf-4649-8668-2c602b50d88f").SetDataGridMode(AdvancedDataGridMode.SingleSelect);
                var grid9_outputAllValueToMultipleSelectMode = testPage.GetComponentByID<SilverAdvancedDataGrid>("eef52eb9-bdee-4f9f-90be-46c04427416b").SetDataGridMode(AdvancedDataGridMode.SingleSelect);

                grid4_singleSelectValueToMultiSelectMode.Culture = this.Culture;
                grid5_ItemlistValueToMultiSelectMode.Culture = this.Culture;
                grid6_inlineEditModeValueToMultipleSelectMode.Culture = this.Culture;
                grid9_outputAllValueToMultipleSelectMode.Culture = this.Culture;

                // Load checks again run first, so a grid that did not render fails here instead of
                // in a column comparison.
                FrameworkUnitTestAssertion.Assert(grid4_singleSelectValueToMultiSelectMode.AdvancedGridView.IsViewLoaded(),
                    $"Advanced Data Grid as SingleSelect mode mapped with multiSelect mode does not loaded with grid view");

                FrameworkUnitTestAssertion.Assert(grid5_ItemlistValueToMultiSelectMode.AdvancedGridView.IsViewLoaded(),
                    $"Advanced Data Grid as SingleSelect mode mapped with InlineEdit mode does not loaded with grid view");

                FrameworkUnitTestAssertion.Assert(grid6_inlineEditModeValueToMultipleSelectMode.AdvancedGridView.IsViewLoaded(),
                   $"Advanced Data Grid as SingleSelect mode mapped with Single Select mode does not loaded with grid view");

                FrameworkUnitTestAssertion.Assert(grid9_outputAllValueToMultipleSelectMode.AdvancedGridView.IsViewLoaded(),
                    $"Advanced Data Grid as SingleSelect mode mapped with OutputAll mode does not loaded with grid view");

                //Assert: Assert all the values.
                grid4_singleSelectValueToMultiSelectMode.AdvancedGridView.AssertColumnValues("Bike Name", 0,
                    new[] { "Ducati", "Honda", "Yamaha", "Kawasaki" },
                    $"Fail : 'Bike Name' column data values not matching with expected values, Unable to mapped values from Multi Select mode to Multi Select mode when selected by select all button",
                    expectedRowCount: 5);

                // This grid expects four names unlike the other grids; its message links it to the
                // shift-key selection, which ended with four rows selected in grid4 before the
                // submit.
                grid2_multiSelectValueToSingleSelectMode.AdvancedGridView.AssertColumnValues("Bike Name", 0,
                   new[] { "Gladiator 125", "Discover 135", "Hayate XL", "Enticer 200" },
                   $"Fail : 'Bike Name' column data values not matching with expected values, Unable to mapped values from Multi Select mode to Multi Select mode when selected by shift",
                   expectedRowCount: 5);

                grid9_outputAllValueToMultipleSelectMode.AdvancedGridView.AssertColumnValues("Bike Name", 0,
                    new[] { "Ducati", "Honda", "Yamaha", "Kawasaki" },
                    $"Fail : 'Bike Name' column data values not matching with expected values, Unable to mapped values from Output All mode to Multi Select mode",
                    expectedRowCount: 5);

                grid5_ItemlistValueToMultiSelectMode.AdvancedGridView.AssertColumnValues("Bike Name", 0,
                    new[] { "Ducati", "Honda", "Yamaha", "Kawasaki" },
                    $"Fail : 'Bike Name' column data values not matching with expected values, Unable to mapped values from InlineEdit mode to Multi Select mode",
                    expectedRowCount: 5);

                // Only "Ducati" is expected here, matching the single row that was selected by
                // text in the single-select grid before the form was submitted.
                grid6_inlineEditModeValueToMultipleSelectMode.AdvancedGridView.AssertColumnValues("Bike Name", 0,
                    new[] { "Ducati" },
                    $"Fail : 'Bike Name' column data values not matching with expected values, Unable to mapped values from Single Select mode to Multi Select mode",
                    expectedRowCount: 5);
            });
        }

        #endregion
    }
}
