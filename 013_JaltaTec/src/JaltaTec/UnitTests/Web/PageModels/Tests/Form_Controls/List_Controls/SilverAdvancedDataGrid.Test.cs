/*
 * Runs two browser tests of the single-select advanced data grid against two portal flows, each
 * driven through WebTestRunner.RunTest with a fresh driver. Each test opens a flow page, finds
 * controls by fixed component IDs and puts each grid into single-select mode before reading it. It
 * then checks the grid's state or acts on it, waits where a data flow or postback updates another
 * control, and asserts the result. Both tests then submit the form and check the grids on the
 * following form. Culture and credentials come from virtual properties shared by both tests.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using TorveNor.ServiceLayer.Services.Portal;
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;
using OpenQA.Selenium.Support.PageObjects;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;
using NUnit.Framework;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Form_Controls.List_Controls
{
    [FrameworkUnitTestCategory("Form Controls", "Form List Controls")]
    [TestFixture]
    public partial class SilverAdvancedDataGridTest : BaseUnitTest
    {
        CultureInfo cultureInfo;

        /// <summary>
        /// Virtual so a derived fixture can run the same tests under another culture; the value is
        /// copied onto every grid and also builds the fixture's CultureInfo in Init.
        /// </summary>
        public virtual String Culture { get { return "en-US"; } }
        /// <summary>
        /// Virtual login used when each RunFlowPage opens its flow; a derived fixture can override
        /// it.
        /// </summary>
        public virtual String UserId { get { return "admin@company.example"; } }
        public virtual String Password { get { return "<admin-password>"; } }
        /// <summary>
        /// Virtual like the other settings, though neither test in this class reads it.
        /// </summary>
        public virtual TimeFormats TimeFormat { get { return TimeFormats.Use12HourFormat; } }        

        /// <summary>
        /// Runs once before any test in the fixture rather than before each test.
        /// </summary>
        [OneTimeSetUp]
        public override void Init()
        {
            // Base setup runs first, so the culture is built only after the base fixture is
            // initialised.
            base.Init();
            // An unrecognised culture name makes the CultureInfo constructor throw, failing
            // fixture setup before any test runs.
            this.cultureInfo = new CultureInfo(this.Culture);
        }

        /// <summary>
        /// Covers the grid's layout, adding and removing rows through the linked buttons, and
        /// passing the selected row on to the next form.
        /// </summary>
        [Test]
        public void SingleSelectModeBasicTest()
        {
            // The lambda receives the driver, and every step below runs inside that single browser
            // session.
            WebTestRunner.RunTest(driver =>
            {
                RunFlowPage rfPage = new RunFlowPage(driver, "3f11ab23-aab5-11e8-9c3b-902b34b3f4ae", UserId, Password);
                // Controls are looked up only after the spinner clears, so the lookups below run
                // against the loaded form.
                rfPage.WaitForPortalSpinner();
                SilverButton button = rfPage.GetComponentByID<SilverButton>("0fd214dd-4eb9-4905-a17b-71f6ebefd194");
                // SetDataGridMode returns the grid itself, so the mode is fixed before any view
                // check reads rows or selection.
                SilverAdvancedDataGrid advancedDataGrid = rfPage.GetComponentByID<SilverAdvancedDataGrid>("0a1ca4a1-b2e1-4dc3-8765-8996a9792702")
                    .SetDataGridMode(AdvancedDataGridMode.SingleSelect);
                SilverDynamicDataGridAddButton addButton = rfPage.GetComponentByID<SilverDynamicDataGridAddButton>("aeedf181-ccf6-4d59-acf4-dc4465d2c6d0");
                SilverDynamicDataGridRemoveButton removeButton = rfPage.GetComponentByID<SilverDynamicDataGridRemoveButton>("b6312c3e-e826-4c7e-a9fd-d6cbed3eb63d");
                // Set before any assertion so that values shown in the grid are read with the
                // culture the test expects.
                advancedDataGrid.Culture = Culture;

                FrameworkUnitTestAssertion.Assert(advancedDataGrid.AdvancedGridView.IsViewLoaded(), "Advanced Data Grid as single select mode does not loaded with grid view");
                FrameworkUnitTestAssertion.Assert(advancedDataGrid.HelpMessage == WebTestConstants.HelpMessage, "Fail: Help message does not matched. Expected '" + WebTestConstants.HelpMessage
                    + "' and actual is '" + advancedDataGrid.HelpMessage + "'");
                // Expected header order matches column positions 0 to 3 used in the tooltip checks
                // below.
                String[] expectedColumns = new String[]{"Bike Name", "Bike Model", "Bike Price", "Mfg Year"};
                advancedDataGrid.AdvancedGridView.AssertExpectedColumnNames(expectedColumns, 
                    "Fail : Column names on the advanced data grid is not matching with expected values", 5);
                advancedDataGrid.AdvancedGridView.AssertColumnHeaderHasTooltip("Bike Name", 0, true);
                advancedDataGrid.AdvancedGridView.AssertColumnHeaderHasTooltip("Bike Model", 1, true);
                advancedDataGrid.AdvancedGridView.AssertColumnHeaderHasTooltip("Bike Price", 2, true);
                advancedDataGrid.AdvancedGridView.AssertColumnHeaderHasTooltip("Mfg Year", 3, true);
                // These four names are the seeded rows in display order, so the grid starts with
                // four data rows.
                String[] expectedBikeNames = new String[]{"Ducati", "Honda", "Yamaha", "Kawasaki"};
                advancedDataGrid.AdvancedGridView.AssertColumnValues("Bike Name", 0, expectedBikeNames,
                    "Fail : 'Bike Name' column data values not matching with expected values", 4, true);
                // Opens the add dialog, and its property grid supplies the new row's values by
                // data label.
                addButton.Click();
                // The dialog is built on the same page object, so it reads the popup in the
                // current browser session.
                PropertyGridDialog propertyGridDialog = new PropertyGridDialog((BasePage)rfPage, "Add", true, true);
                StringEditor nameEditor = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<StringEditor>("Name");
                nameEditor.Text = "DummyValue";
                StringEditor modelEditor = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<StringEditor>("BikeModel");
                modelEditor.Text = "BMW ZSeries";
                // The column values come from the BikeName, BikeModel, BikePrice and MfgYear
                // labels, which are separate from the Name field filled above.
                StringEditor nameEditor1 = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<StringEditor>("BikeName");
                nameEditor1.Text = "BMW";
                DigitsEditor priceEditor = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<DigitsEditor>("BikePrice");
                priceEditor.Text = "5555";
                DigitsEditor yearEditor = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<DigitsEditor>("MfgYear");
                yearEditor.Text = "2018";

                // Submitting the dialog should add one row, taking the grid from 4 to 5 rows.
                propertyGridDialog.SubmitValueOnPropertyGrid();
                propertyGridDialog.PropertyGrid.IsPropertyGridClosed();
                // Waits up to five seconds because the new row appears asynchronously. The count
                // in the message is read just after the wait returns.
                FrameworkUnitTestAssertion.Assert(advancedDataGrid.AdvancedGridView.MatchDataRowsCountWithWait(5, TimeSpan.FromSeconds(5)),
                    "Fail: Data row count does not match after adding new row via Data Grid Add button when DataGridAddButton has different data name and button name, Expected: '5' and Getting: '" 
                    + advancedDataGrid.AdvancedGridView.GetDataRowsCount() + "'");

                // Selects the row with id "1", which in the seeded order is the second row. The
                // remove button acts on the current selection, so the count should drop from 5
                // back to 4.
                advancedDataGrid.AdvancedGridView.SelectRowById("1");
                removeButton.Click();
                FrameworkUnitTestAssertion.Assert(advancedDataGrid.AdvancedGridView.MatchDataRowsCountWithWait(4, TimeSpan.FromSeconds(5)),
                    "Fail: Data row count does not match after removing row via Data Grid Remove button when DataGridRemoveButton has different data name and button name, Expected: '4' and Getting: '"
                    + advancedDataGrid.AdvancedGridView.GetDataRowsCount() + "'");

                // The fourth seeded name is the row whose values the submit button carries to the
                // next form.
                advancedDataGrid.AdvancedGridView.SelectRowByText("Kawasaki");
                // The click posts the form, and the wait keeps the lookups below from running
                // before the next form is shown.
                button.Click();
                rfPage.WaitForFormSubmit();

                SilverButton downloadButton = rfPage.GetComponentByID<SilverButton>("2c5a3936-a5a0-4cd2-bef1-6436481f910a");
                // Both grids on the next form get single-select mode before their views are
                // checked.
                SilverAdvancedDataGrid advancedDataGrid1 = rfPage.GetComponentByID<SilverAdvancedDataGrid>("fa50de1e-d774-40ad-baaf-79ff37821186")
                    .SetDataGridMode(AdvancedDataGridMode.SingleSelect);
                SilverAdvancedDataGrid advancedDataGrid2 = rfPage.GetComponentByID<SilverAdvancedDataGrid>("61ae3ca5-aa19-4809-8bfc-c8e1d756fbe1")
                    .SetDataGridMode(AdvancedDataGridMode.SingleSelect);
                FrameworkUnitTestAssertion.Assert(advancedDataGrid1.AdvancedGridView.IsViewLoaded(), "Advanced Data Grid as single select mode does not loaded with grid view");
                FrameworkUnitTestAssertion.Assert(advancedDataGrid2.AdvancedGridView.IsViewLoaded(), "Advanced Data Grid as single select mode does not loaded with grid view");

                advancedDataGrid1.Culture = Culture;
                advancedDataGrid2.Culture = Culture;
                // Only the one selected row is passed on, so this grid must hold exactly one row.
                // The count is read at once, with no wait.
                FrameworkUnitTestAssertion.Assert(advancedDataGrid1.AdvancedGridView.GetDataRowsCount() == 1, 
                    "Fail: Unable to map values selected row of advanced data grid with single select mode to the next form, Row count does not match Expected: '1' and Getting: '"
                    + advancedDataGrid1.AdvancedGridView.GetDataRowsCount() + "'");
                // The second grid must show the fourth seeded name in its first column, proving
                // the selection was carried across.
                advancedDataGrid2.AdvancedGridView.AssertColumnValues("Bike Name", 0, new String[]{"Kawasaki"},
                    "Fail : Unable to map values selected row of advanced data grid to the next form", 4, true);
                // The second grid should have its first row (id "0") selected on load, while the
                // first grid, checked next, should not.
                FrameworkUnitTestAssertion.Assert(advancedDataGrid2.AdvancedGridView.HasRowSelected("0", 2),
                    "Fail : 'Auto Select FirstRow' property as True is not working, First row is not displayed as selected");
                FrameworkUnitTestAssertion.Assert(!advancedDataGrid1.AdvancedGridView.HasRowSelected("0", 2),
                    "Fail : 'Auto Select FirstRow' property as False is not working, First row is displayed as selected");
            });
        }

        /// <summary>
        /// Checks each way a data flow can fill or select a single-select grid: startup, auto run,
        /// selection change, value change, an event button and links with radio and checkbox lists.
        /// </summary>
        [Test]
        public void SingleSelectModeDataFlowTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                // Opens a second flow whose first form links five grids through data flows.
                RunFlowPage rfPage = new RunFlowPage(driver, "29b4ed67-aab8-11e8-9c3b-902b34b3f4ae", UserId, Password);
                rfPage.WaitForPortalSpinner();

                SilverButton downloadButton = rfPage.GetComponentByID<SilverButton>("21245d66-9ff4-44dc-bf29-0b35bfbd1bff");
                SilverEventButton eventButton = rfPage.GetComponentByID<SilverEventButton>("852d1d77-4f2d-47c1-8cb4-fe1b5d46201a");

                //Advanced Data Grid Ids
                SilverAdvancedDataGrid advancedDataGrid1a = rfPage.GetComponentByID<SilverAdvancedDataGrid>("e04fbc12-391a-4e8a-954f-96ed36b7e55d")
                    .SetDataGridMode(AdvancedDataGridMode.SingleSelect);
                SilverAdvancedDataGrid advancedDataGrid1b = rfPage.GetComponentByID<SilverAdvancedDataGrid>("b4bfd12c-323b-406a-8f85-83ac9fce0693")
                    .SetDataGridMode(AdvancedDataGridMode.SingleSelect);
                SilverAdvancedDataGrid advancedDataGrid2 = rfPage.GetComponentByID<SilverAdvancedDataGrid>("57be5923-32d8-4e67-8f21-99a3296588f2")
                    .SetDataGridMode(AdvancedDataGridMode.SingleSelect);
                SilverAdvancedDataGrid advancedDataGrid3 = rfPage.GetComponentByID<SilverAdvancedDataGrid>("5fea0701-1fd0-4dc9-b068-3ebff226e400")
                    .SetDataGridMode(AdvancedDataGridMode.SingleSelect);
                SilverAdvancedDataGrid advancedDataGrid4 = rfPage.GetComponentByID<SilverAdvancedDataGrid>("8abaf3b3-81ec-4d88-99ff-ad7dccffca92")
                    .SetDataGridMode(AdvancedDataGridMode.SingleSelect);
                // Culture is set on all five grids before any row is read, so values are compared
                // in one format.
                advancedDataGrid1a.Culture = Culture; advancedDataGrid1b.Culture = Culture;
                advancedDataGrid2.Culture = Culture; advancedDataGrid3.Culture = Culture; advancedDataGrid4.Culture = Culture;

                FrameworkUnitTestAssertion.Assert(advancedDataGrid1a.AdvancedGridView.IsViewLoaded(), "Advanced Data Grid as single select mode which gets value via data flow at startup does not loaded with grid view");
                FrameworkUnitTestAssertion.Assert(advancedDataGrid1b.AdvancedGridView.IsViewLoaded(), "Advanced Data Grid as single select mode does not loaded with grid view");
                FrameworkUnitTestAssertion.Assert(advancedDataGrid2.AdvancedGridView.IsViewLoaded(), "Advanced Data Grid as Single Select mode does not loaded with grid view");
                FrameworkUnitTestAssertion.Assert(advancedDataGrid3.AdvancedGridView.IsViewLoaded(), "Advanced Data Grid as single select mode does not loaded with grid view");
                FrameworkUnitTestAssertion.Assert(advancedDataGrid4.AdvancedGridView.IsViewLoaded(), "Advanced Data Grid as single select mode does not loaded with grid view");
                // This grid is filled at startup, so its four rows must exist once the view has
                // loaded and the count is read without waiting.
                FrameworkUnitTestAssertion.Assert(advancedDataGrid1a.AdvancedGridView.GetDataRowsCount() == 4, 
                    "Fail: 'Run At Startup' data flow not working. Data row count does not match Expected: '4' and Getting: '"
                    + advancedDataGrid1a.AdvancedGridView.GetDataRowsCount() + "'");
                // The auto-run grid loads later, so up to eight seconds are allowed for its four
                // rows.
                FrameworkUnitTestAssertion.Assert(advancedDataGrid1b.AdvancedGridView.MatchDataRowsCountWithWait(4, TimeSpan.FromSeconds(8)),
                    "Fail: 'Auto Run' data flow not working. Data row count does not match Expected: '4' and Getting: '"
                    + advancedDataGrid1b.AdvancedGridView.GetDataRowsCount() + "'");

                //Selection change trigger data flow
                advancedDataGrid1a.AdvancedGridView.SelectRowByText("Honda");
                // Row ids follow seeded order from zero, so the second name maps to id "1". The
                // wait covers the delay before the selection shows.
                FrameworkUnitTestAssertion.Assert(advancedDataGrid1a.AdvancedGridView.HasRowSelectedWithWait("1", TimeSpan.FromSeconds(4)),
                    "Fail : Unable to select row by clicking on the text on the cell");
                // Selecting in the first grid triggers a flow that should leave exactly one row,
                // the same name, in the second grid.
                FrameworkUnitTestAssertion.Assert(advancedDataGrid2.AdvancedGridView.MatchDataRowsCountWithWait(1, TimeSpan.FromSeconds(4)), 
                    "Fail: Data flow not working for 'Selection Change' trigger. Data row count does not match Expected: '1' and Getting: '"
                    + advancedDataGrid2.AdvancedGridView.GetDataRowsCount() + "'");
                advancedDataGrid2.AdvancedGridView.AssertColumnValues("Bike Name", 0, new String[]{"Honda"},
                    "Fail : Data flow trigger by data grid selection event does not send the correct value", 4, true);

                //Run Rule On Value change data flow
                advancedDataGrid1b.AdvancedGridView.SelectRowByText("Ducati");
                // The first seeded name maps to row id "0".
                FrameworkUnitTestAssertion.Assert(advancedDataGrid1b.AdvancedGridView.HasRowSelectedWithWait("0", TimeSpan.FromSeconds(4)),
                    "Fail : Unable to select row by clicking on the text on the cell");
                // The value-change rule sends the selected row onward, so the third grid should
                // end up with one row holding the first seeded name.
                FrameworkUnitTestAssertion.Assert(advancedDataGrid3.AdvancedGridView.MatchDataRowsCountWithWait(1, TimeSpan.FromSeconds(5)), 
                    "Fail: 'Data flow not working for 'RunRuleOnValueChange' trigger. Data row count does not match Expected: '1' and Getting: '" 
                    + advancedDataGrid3.AdvancedGridView.GetDataRowsCount() + "'");
                advancedDataGrid3.AdvancedGridView.AssertColumnValues("Bike Name", 0, new String[]{"Ducati"},
                    "Fail : Data flow triggered by RunRuleOnValueChange event does not send the correct value", 4, true);

                //Event button data flow
                eventButton.Click();
                // The event button sends the first grid's current selection, still the second name
                // chosen earlier, to the fourth grid.
                FrameworkUnitTestAssertion.Assert(advancedDataGrid4.AdvancedGridView.MatchDataRowsCountWithWait(1, TimeSpan.FromSeconds(5)),
                    "Fail: Data flow does not get trigger when clicked on Event button. Data row count on advanced data grid does not match Expected: '1' and Getting: '"
                    + advancedDataGrid4.AdvancedGridView.GetDataRowsCount() + "'");
                advancedDataGrid4.AdvancedGridView.AssertColumnValues("Bike Name", 0, new String[]{"Honda"}, 
                    "Fail : Data flow triggered by Event button does not send the correct value on the advanced data grid", 4, true);

                // Submits to the next form, and the wait keeps the lookups below from running
                // before that form is shown.
                downloadButton.Click();
                rfPage.WaitForFormSubmit();

                SilverButton downloadButton2 = rfPage.GetComponentByID<SilverButton>("342f46b3-9c61-4cfb-b98a-7a21e2322dfb");
                SilverAdvancedDataGrid advancedDataGrid5 = rfPage.GetComponentByID<SilverAdvancedDataGrid>("82135469-9ca7-4891-af96-2c680d6e4b0b")
                    .SetDataGridMode(AdvancedDataGridMode.SingleSelect);
                SilverAdvancedDataGrid advancedDataGrid6 = rfPage.GetComponentByID<SilverAdvancedDataGrid>("77546acf-3ebe-4fd7-865b-e64c5d4528c0")
                    .SetDataGridMode(AdvancedDataGridMode.SingleSelect);
                SilverAdvancedDataGrid advancedDataGrid7 = rfPage.GetComponentByID<SilverAdvancedDataGrid>("c8511428-8300-4e32-aaf7-a58a35a3beca")
                    .SetDataGridMode(AdvancedDataGridMode.SingleSelect);
                // Two radio lists and a checkbox list are tied to grids five to seven by data
                // flows. The second radio list drives which row grid seven selects.
                SilverRadioButtonList radioList = rfPage.GetComponentByID<SilverRadioButtonList>("6173b8b1-083f-4f30-95b4-ec07c1d5e078");
                SilverCheckBoxList checkboxlist = rfPage.GetComponentByID<SilverCheckBoxList>("2b4e3c88-0640-4fbe-be2a-d4ba62b7b159");
                SilverRadioButtonList downloadRadioList = rfPage.GetComponentByID<SilverRadioButtonList>("7b1a5dcb-37cf-4789-9619-766b9abe3a5d");

                // All three grids get the fixture culture before their rows are read.
                advancedDataGrid5.Culture = Culture; advancedDataGrid6.Culture = Culture; advancedDataGrid7.Culture = Culture;

                FrameworkUnitTestAssertion.Assert(advancedDataGrid5.AdvancedGridView.IsViewLoaded(), "Advanced Data Grid as SingleSelect mode which sends value via data flow to radio list does not loaded with grid view");
                FrameworkUnitTestAssertion.Assert(advancedDataGrid6.AdvancedGridView.IsViewLoaded(), "Advanced Data Grid as SingleSelect mode which gets selected checkboxlist value via data flow does not loaded with grid view");
                FrameworkUnitTestAssertion.Assert(advancedDataGrid7.AdvancedGridView.IsViewLoaded(), "Advanced Data Grid as SingleSelect mode which shows row as selected via data flow as per the selected radio button does not loaded with grid view");
                // Grid seven must first hold all four seeded rows, because the radio-driven
                // selection below looks rows up by name.
                FrameworkUnitTestAssertion.Assert(advancedDataGrid7.AdvancedGridView.MatchDataRowsCountWithWait(4, TimeSpan.FromSeconds(5)), 
                    "Fail: Data row count does not match, Expected: '4' and Getting: '" + advancedDataGrid7.AdvancedGridView.GetDataRowsCount() +"'");
                String[] expected = new String[]{"Ducati", "Honda", "Yamaha", "Kawasaki"};
                advancedDataGrid7.AdvancedGridView.AssertColumnValues("Bike Name", 0, expected, 
                    "Fail : 'Bike Name' column data values not matching with expected values", 4, true);

                //Assert data flow between force data flow radiobutton and advanced data grid
                downloadRadioList.SelectedItem = "Yamaha";
                // Choosing the third name in the radio list should select row id "2". Choosing the
                // first name next should move the selection to id "0", proving repeated changes
                // also flow through.
                FrameworkUnitTestAssertion.Assert(advancedDataGrid7.AdvancedGridView.HasRowSelectedWithWait("2", TimeSpan.FromSeconds(4)), 
                    "Fail : Data grid third row does not get selected via data flow");
                downloadRadioList.SelectedItem = "Ducati";
                FrameworkUnitTestAssertion.Assert(advancedDataGrid7.AdvancedGridView.HasRowSelectedWithWait("0", TimeSpan.FromSeconds(4)), 
                    "Fail : Data grid first row does not get selected via data flow");

                //Assert data flow between advanced data grid and radio button in single select mode
                advancedDataGrid5.AdvancedGridView.SelectRowByText("Yamaha");
                String[] expectedSelection = new String[]{"Yamaha"};
                // On failure the message lists every radio item actually shown next to the
                // expected one.
                FrameworkUnitTestAssertion.Assert(radioList.HasItems(expectedSelection), 
                    "Data flow not working, Selected row on data grid value is not displayed on the radio button list, actual:"
                    + String.Join(",", radioList.Items) + ", expected:'" + String.Join(",", expectedSelection)  + "'");

                //Assert data flow between checkbox list and advanced data grid
                checkboxlist.Selected = new String[]{"Honda", "Yamaha"};
                // Up to eight seconds are allowed for the checkbox flow to refresh the grid before
                // the count is compared.
                FrameworkUnitTestAssertion.Assert(advancedDataGrid6.AdvancedGridView.MatchDataRowsCountWithWait(2, TimeSpan.FromSeconds(8)), 
                    "Fail: Data flow not working between checkbox list and advanced data grid. Data row count does not match Expected: '2' and Getting: '"
                    + advancedDataGrid6.AdvancedGridView.GetDataRowsCount() + "'");
                // Compares the first column against both checked names, which also checks their
                // row order.
                advancedDataGrid6.AdvancedGridView.AssertColumnValues("Bike Name", 0, new String[]{"Honda", "Yamaha"},
                    "Fail : Data flow trigger by checkbox list selection event does not send the correct value to data grid", 4, true);
            });
        }
    }
}
