using OpenQA.Selenium;
using OpenQA.Selenium.Support.UI;
using OpenQA.Selenium.Remote;
using NUnit.Framework;
using OpenQA.Selenium.Support.Events;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Design;
using TorveNor.ServiceLayer.Services.Portal;
using TorveNor.Utilities.FrameworkUnitTests;

namespace  JaltaTec.UnitTests.Web.PageModels.Tests.Form_Controls.List_Controls
{
    public partial class SilverAdvancedDataGridTest : BaseUnitTest
    {
        #region Active UnitTestCases

        #region Row Numbers
        /// <summary>
        /// Test Case ID: 37541.
        /// Scenario -
        /// Start : Login application and go to designer studio settings page
        ///        1. Set Is Row Numbers setting to false
        ///        2. Go to Run flow page and get grid view of Advanced Data grid on same page
        ///        3. Open grid in Advanced Data grid
        ///        4. Check for Numbering colum, Numbering column is not present
        ///        5.	Set the Is Row Numbers setting to true
        ///        6. Apply grid field and go to Run flow page and get grid view of Advanced Data grid on same page
        ///        3. Open grid in Advanced Data grid
        ///        4. Check for Numbering colum, Numberinfg column is present
        /// End    :
        /// </summary>
        [Test]
        public void RowNumerationFromDesignerSetting()
        {
            // Each test changes designer-wide settings that are shared across the server, so these
            // tests interfere with one another and with anything else reading the designer
            // settings if run in parallel.
            WebTestRunner.RunTest(driver =>
            {
                DesignerSettings settings = PortalSettingsService.Instance.GetDesignerSettings(UserContextHolder.GetCurrent());
                bool currentValue = settings.IsRowNumerationEnable;
                // The try starts only after the original value is captured, so the finally block
                // always has a real value to write back even when an assertion or page load fails
                // part way through.
                try
                {
                    settings.IsRowNumerationEnable = false;
                    // The setting has to be saved before the flow page is opened, because the grid
                    // reads the designer settings when it is rendered; saving afterwards would not
                    // affect the grid already on screen.
                    ModuleSettingsAccessor<DesignerSettings>.SaveSettings();
                    RunFlowPage page = new RunFlowPage(driver, "b2c8f459-198b-11e9-9c6c-902b34b3f4ae", this.UserId, this.Password);
                    SilverLabel stringOutput = page.GetComponentByID<SilverLabel>("5bb1c6e8-d7c4-4015-a7e3-8bb25692c8af");
                    // Both grids are switched to single select and waited on before any assertion;
                    // a grid still showing its spinner would report its view as not loaded.
                    SilverAdvancedDataGrid dataGrid1 = page.GetComponentByID<SilverAdvancedDataGrid>("b1d01d6a-0827-4d7b-88fb-e1e18c8aa021").SetDataGridMode(AdvancedDataGridMode.SingleSelect);
                    dataGrid1.ReportViewer.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(dataGrid1.AdvancedGridView.IsViewLoaded(), "Advanced Data Grid as SingleSelect mode not loaded with grid view");
                    SilverAdvancedDataGrid dataGrid2 = page.GetComponentByID<SilverAdvancedDataGrid>("b5db2fc1-8bf4-4e3c-950b-79d60eb2184f").SetDataGridMode(AdvancedDataGridMode.SingleSelect);
                    dataGrid2.ReportViewer.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(dataGrid2.AdvancedGridView.IsViewLoaded(), "Advanced Data Grid as SingleSelect mode not loaded with grid view");
                    SilverButton button = page.GetComponentByID<SilverButton>("4ec3f558-59b4-4a4c-a8f8-15cc4f8cb652");
                    // Culture is set on both grids before reading values, so column text is
                    // compared in the same culture the test runs under.
                    dataGrid1.Culture = Culture;
                    dataGrid2.Culture = Culture;
                    // Confirms the grid holds the expected five rows before checking numbering, so
                    // a failure on numbering is not caused by missing data. The duplicate "Clara"
                    // is expected data.
                    dataGrid1.AdvancedGridView.AssertColumnValues("First Name", 0, new string[] { "Anna", "Boris", "Clara", "Dmitri", "Clara" }, "First Name column values does not match with expected values");
                    //1.Validate Grid Column Values 
                    FrameworkUnitTestAssertion.Assert(!dataGrid1.AdvancedGridView.HasNumberingColumn(), "Fail: Column with row numbers should not be present as row numeration setting is set to false on Designer Studio Settings");
                    //1.Set Is Row Numbers setting to true
                    settings.IsRowNumerationEnable = true;
                    // Saved before clicking the button, so the form shown after submit is rendered
                    // with numbering switched on; the grid objects captured earlier still reflect
                    // the old setting and are fetched again below.
                    ModuleSettingsAccessor<DesignerSettings>.SaveSettings();
                    //2. Go to Run flow page and get grid view of Advanced Data grid on same page
                    button.Click();
                    // Components from the first form are stale after submit, so every grid, label
                    // and button below is looked up again by ID rather than reused.
                    page.WaitForFormSubmit();
                    // The second form uses a different output label ID and button ID from the
                    // first, so these IDs are not interchangeable between the two steps.
                    SilverLabel stringOutputAfterEditing = page.GetComponentByID<SilverLabel>("08269207-e606-4bd0-a571-bc9205ffc667");
                    dataGrid1 = page.GetComponentByID<SilverAdvancedDataGrid>("b1d01d6a-0827-4d7b-88fb-e1e18c8aa021").SetDataGridMode(AdvancedDataGridMode.SingleSelect);
                    dataGrid1.ReportViewer.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(dataGrid1.AdvancedGridView.IsViewLoaded(), "Advanced Data Grid as SingleSelect mode not loaded with grid view");
                    dataGrid2 = page.GetComponentByID<SilverAdvancedDataGrid>("b5db2fc1-8bf4-4e3c-950b-79d60eb2184f").SetDataGridMode(AdvancedDataGridMode.SingleSelect);
                    dataGrid2.ReportViewer.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(dataGrid2.AdvancedGridView.IsViewLoaded(), "Advanced Data Grid as SingleSelect modenot loaded with grid view");
                    button = page.GetComponentByID<SilverButton>("7a2bff2d-f8cf-4cee-872a-f5e379734997");
                    dataGrid1.Culture = Culture;
                    dataGrid2.Culture = Culture;
                    dataGrid1.AdvancedGridView.AssertColumnValues("First Name", 0, new string[] { "Anna", "Boris", "Clara", "Dmitri", "Clara" }, "First Name column values does not match with expected values");
                    //3. Open grid in Advanced Data grid
                    FrameworkUnitTestAssertion.Assert(dataGrid1.AdvancedGridView.HasNumberingColumn(), "Fail: Column with row numbers should be present as row numeration setting is set to true on Designer Studio Settings");
                    //4. Validate Grid Column Values 
                    string expectedColumnName = "No";
                    // One number per row, starting at 1, matching the five names asserted above.
                    string[] expectedColumnValues = { "1", "2", "3", "4", "5" };
                    dataGrid1.AdvancedGridView.AssertRowNumbers(expectedColumnValues, "Row numeration not working, column : " + expectedColumnName + " values does not match with expected values");
                }
                finally
                {
                    //Restore the setting
                    settings.IsRowNumerationEnable = currentValue;
                    // The restore must be saved as well as assigned; the settings object is only
                    // an in-memory view until SaveSettings persists it, so skipping this would
                    // leave the server with the test's value.
                    ModuleSettingsAccessor<DesignerSettings>.SaveSettings();
                }
            });
        }
        #endregion


        #region Grouping Sorting
        /// <summary>
        /// Test Case ID: 37542   
        /// Scenario -
        /// Start : Login application and go to designer studio settings page
        ///        1. Set Grouping setting to false and Sorting setting to false
        ///        2. Go to Run flow page and get grid view of Advanced Data grid on same page
        ///        3. Open grid in Advanced Data grid
        ///        4. Check for sorting for each column
        /// End    :
        /// </summary>
        [Test]
        public void GroupingSortingOptionsOnDesignerStudio()
        {
            WebTestRunner.RunTest(driver =>
            {
                //1.Set Grouping setting to false and Sorting setting to false
                DesignerSettings settings = PortalSettingsService.Instance.GetDesignerSettings(UserContextHolder.GetCurrent());
                //save current value for restore
                bool currentGroupingValue = settings.IsGroupingEnable;
                // Both originals are captured before the try so the finally block can restore
                // grouping and sorting independently, whichever of them the test changed.
                bool currentSortingValue = settings.IsSortingEnable;
                // This column is used only in failure messages and the per-column checks after
                // enabling; the disabled checks look at the grid as a whole.
                string columnNameForSortingGrouping = "Is Married";
                try
                {
                    settings.IsGroupingEnable = false;
                    settings.IsSortingEnable = false;
                    ModuleSettingsAccessor<DesignerSettings>.SaveSettings();
                    //2. Go to Run flow page and get grid view of Advanced Data grid on same page
                    RunFlowPage page = new RunFlowPage(driver, "b2c8f459-198b-11e9-9c6c-902b34b3f4ae", this.UserId, this.Password);
                    SilverLabel stringOutput = page.GetComponentByID<SilverLabel>("5bb1c6e8-d7c4-4015-a7e3-8bb25692c8af");
                    SilverAdvancedDataGrid dataGrid1 = page.GetComponentByID<SilverAdvancedDataGrid>("b1d01d6a-0827-4d7b-88fb-e1e18c8aa021").SetDataGridMode(AdvancedDataGridMode.SingleSelect);
                    dataGrid1.ReportViewer.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(dataGrid1.AdvancedGridView.IsViewLoaded(), "Advanced Data Grid as SingleSelect mode not loaded with grid view");
                    SilverAdvancedDataGrid dataGrid2 = page.GetComponentByID<SilverAdvancedDataGrid>("b5db2fc1-8bf4-4e3c-950b-79d60eb2184f").SetDataGridMode(AdvancedDataGridMode.SingleSelect);
                    dataGrid2.ReportViewer.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(dataGrid2.AdvancedGridView.IsViewLoaded(), "Advanced Data Grid as SingleSelect mode not loaded with grid view");
                    SilverButton button = page.GetComponentByID<SilverButton>("4ec3f558-59b4-4a4c-a8f8-15cc4f8cb652");
                    dataGrid1.Culture = Culture;
                    dataGrid2.Culture = Culture;
                    dataGrid1.AdvancedGridView.AssertColumnValues("First Name", 0, new string[] { "Anna", "Boris", "Clara", "Dmitri", "Clara" }, "First Name column values does not match with expected values");
                    //3. Validate sorting and grouping for each column
                    FrameworkUnitTestAssertion.Assert(!dataGrid1.AdvancedGridView.HasGroupingEnabled(), "Fail : Grouping icon is available on column '" + columnNameForSortingGrouping + "' even when grouping is disabled from Designer Studio");
                    // With both features off, neither grouping nor sorting may be offered anywhere
                    // in the grid, not just on one column.
                    FrameworkUnitTestAssertion.Assert(!dataGrid1.AdvancedGridView.HasSortingEnabled(), "Fail : Sorting icon is available on column '" + columnNameForSortingGrouping + "' even when sorting is disabled from Designer Studio");
                    //4.Set Grouping setting to true and Sorting setting to true
                    settings.IsGroupingEnable = true;
                    settings.IsSortingEnable = true;
                    // Both settings are saved in one call, so the next form sees them switched on
                    // together.
                    ModuleSettingsAccessor<DesignerSettings>.SaveSettings();
                    //5.Go to run flow page and set grid view of Advanced Data grid on same page
                    button.Click();
                    page.WaitForFormSubmit();
                    SilverLabel stringOutputAfterEditing = page.GetComponentByID<SilverLabel>("08269207-e606-4bd0-a571-bc9205ffc667");
                    dataGrid1 = page.GetComponentByID<SilverAdvancedDataGrid>("b1d01d6a-0827-4d7b-88fb-e1e18c8aa021").SetDataGridMode(AdvancedDataGridMode.SingleSelect);
                    dataGrid1.ReportViewer.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(dataGrid1.AdvancedGridView.IsViewLoaded(), "Advanced Data Grid as SingleSelect mode not loaded with grid view");
                    dataGrid2 = page.GetComponentByID<SilverAdvancedDataGrid>("b5db2fc1-8bf4-4e3c-950b-79d60eb2184f").SetDataGridMode(AdvancedDataGridMode.SingleSelect);
                    dataGrid2.ReportViewer.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(dataGrid2.AdvancedGridView.IsViewLoaded(), "Advanced Data Grid as SingleSelect mode not loaded with grid view");
                    button = page.GetComponentByID<SilverButton>("7a2bff2d-f8cf-4cee-872a-f5e379734997");
                    dataGrid1.Culture = Culture;
                    dataGrid2.Culture = Culture;
                    dataGrid1.AdvancedGridView.AssertColumnValues("First Name", 0, new string[] { "Anna", "Boris", "Clara", "Dmitri", "Clara" }, "First Name column values does not match with expected values");
                    //6. Open grid in Advanced Data grid
                    //7. Validate sorting and grouping for each column
                    FrameworkUnitTestAssertion.Assert(dataGrid1.AdvancedGridView.HasGroupingEnabled(), "Fail : Grouping icon is available on column '" + columnNameForSortingGrouping + "' even when grouping is disabled from Designer Studio");
                    FrameworkUnitTestAssertion.Assert(dataGrid1.AdvancedGridView.HasSortingEnabled(), "Fail : Sorting icon is available on column '" + columnNameForSortingGrouping + "' even when sorting is disabled from Designer Studio");
                    // Beyond the grid-wide check, the named column itself must offer grouping and
                    // sorting once both settings are on.
                    FrameworkUnitTestAssertion.Assert(dataGrid1.AdvancedGridView.IsColumnGroupable(columnNameForSortingGrouping), "Fail : Grouping icon is not available on column '" + columnNameForSortingGrouping + "' even when grouping is enabled from Designer Studio");
                    FrameworkUnitTestAssertion.Assert(dataGrid1.AdvancedGridView.IsColumnSortable(columnNameForSortingGrouping), "Fail : Sorting icon is not available on column '" + columnNameForSortingGrouping + "' even when sorting is enabled from Designer Studio");
                }
                finally
                {
                    //Restore the properties value
                    settings.IsGroupingEnable = currentGroupingValue;
                    settings.IsSortingEnable = currentSortingValue;
                    ModuleSettingsAccessor<DesignerSettings>.SaveSettings();
                }
            });
        }
        #endregion

        #region Alternate Row Setting On DesignerStudio
        /// <summary>
        /// Test Case ID:  37543.
        ///Scenario -
        ///Start : Login application and go to designer studio settings page
        ///       1. Set Alternate Row setting to true
        ///       2. Go to Run flow page and get grid view of Advanced Data grid on same page
        ///       3. Open grid in Advanced Data grid
        ///End    :
        /// </summary>
        [Test]
        private void AlternateRowSettingOnDesignerStudio()
        {

            // This test is private, so NUnit will not run it even though it carries the Test
            // attribute.
            WebTestRunner.RunTest(driver =>
            {
                DesignerSettings settings = PortalSettingsService.Instance.GetDesignerSettings(UserContextHolder.GetCurrent());
                //save current value for restore
                bool currentValue = settings.IsAlternateRowsBackground;
                try
                {
                    // The order here is reversed from the row numbering test: the first form is
                    // opened with alternate row colours on and the second with them off.
                    settings.IsAlternateRowsBackground = true;
                    ModuleSettingsAccessor<DesignerSettings>.SaveSettings();
                    RunFlowPage page = new RunFlowPage(driver, "b2c8f459-198b-11e9-9c6c-902b34b3f4ae", this.UserId, this.Password);
                    SilverLabel stringOutput = page.GetComponentByID<SilverLabel>("5bb1c6e8-d7c4-4015-a7e3-8bb25692c8af");
                    SilverAdvancedDataGrid dataGrid1 = page.GetComponentByID<SilverAdvancedDataGrid>("b1d01d6a-0827-4d7b-88fb-e1e18c8aa021").SetDataGridMode(AdvancedDataGridMode.SingleSelect);
                    dataGrid1.ReportViewer.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(dataGrid1.AdvancedGridView.IsViewLoaded(), "Advanced Data Grid as SingleSelect mode not loaded with grid view");
                    SilverAdvancedDataGrid dataGrid2 = page.GetComponentByID<SilverAdvancedDataGrid>("b5db2fc1-8bf4-4e3c-950b-79d60eb2184f").SetDataGridMode(AdvancedDataGridMode.SingleSelect);
                    dataGrid2.ReportViewer.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(dataGrid2.AdvancedGridView.IsViewLoaded(), "Advanced Data Grid as SingleSelect mode not loaded with grid view");
                    SilverButton button = page.GetComponentByID<SilverButton>("4ec3f558-59b4-4a4c-a8f8-15cc4f8cb652");
                    dataGrid1.Culture = Culture;
                    dataGrid2.Culture = Culture;
                    dataGrid1.AdvancedGridView.AssertColumnValues("First Name", 0, new string[] { "Anna", "Boris", "Clara", "Dmitri", "Clara" }, "First Name column values does not match with expected values");
                    //1.Set Alternate Row setting to false
                    settings.IsAlternateRowsBackground = false;
                    // Only the row data is asserted after this change; nothing here checks row
                    // colours, so this step confirms the grid still loads with the setting off.
                    ModuleSettingsAccessor<DesignerSettings>.SaveSettings();
                    //2. Go to Run flow page and get grid view of Advanced Data grid on same page
                    button.Click();
                    page.WaitForFormSubmit();
                    SilverLabel stringOutputAfterEditing = page.GetComponentByID<SilverLabel>("08269207-e606-4bd0-a571-bc9205ffc667");
                    dataGrid1 = page.GetComponentByID<SilverAdvancedDataGrid>("b1d01d6a-0827-4d7b-88fb-e1e18c8aa021").SetDataGridMode(AdvancedDataGridMode.SingleSelect);
                    dataGrid1.ReportViewer.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(dataGrid1.AdvancedGridView.IsViewLoaded(), "Advanced Data Grid as SingleSelect mode not loaded with grid view");
                    dataGrid2 = page.GetComponentByID<SilverAdvancedDataGrid>("b5db2fc1-8bf4-4e3c-950b-79d60eb2184f").SetDataGridMode(AdvancedDataGridMode.SingleSelect);
                    dataGrid2.ReportViewer.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(dataGrid2.AdvancedGridView.IsViewLoaded(), "Advanced Data Grid as SingleSelect mode not loaded with grid view");
                    button = page.GetComponentByID<SilverButton>("7a2bff2d-f8cf-4cee-872a-f5e379734997");
                    dataGrid1.Culture = Culture;
                    dataGrid2.Culture = Culture;
                    dataGrid1.AdvancedGridView.AssertColumnValues("First Name", 0, new string[] { "Anna", "Boris", "Clara", "Dmitri", "Clara" }, "First Name column values does not match with expected values");
                }
                finally
                {
                    // Restores whatever the setting was before the test, not a fixed default, so a
                    // server configured either way ends up as it started.
                    settings.IsAlternateRowsBackground = currentValue;
                    ModuleSettingsAccessor<DesignerSettings>.SaveSettings();
                }
            });
        }
        #endregion

        #endregion

    }
}
