/*
 * Browser tests for the advanced data grid check three things: how grouping rows show the field
 * name under each designer setting, translated column titles, and how multi-row selection
 * (shift-range and select-all) carries over to later forms. Helpers set up grids and build
 * expected values. Each test runs inside WebTestRunner.RunTest, which hands it a remote web
 * driver. A test opens a flow page by id, looks up components by id, switches each grid into a
 * selection mode and waits for spinners before asserting. The grouping test changes and saves a
 * shared designer setting, so it puts the captured value back in a finally block. The static
 * helpers fill a context passed by ref, and the private helpers format numbers with the class's
 * cultureInfo field.
 */
using System;
using System.Linq;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.Report.Views;
using TorveNor;
using TorveNor.Design;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using Welnotec.Components.Page.ReportViewer;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Form_Controls.List_Controls
{
    public partial class SilverAdvancedDataGridTest : BaseUnitTest
    {
        /// <summary>
        /// Runs one flow through three forms, with ShowGroupTitle set to Always, then Responsive,
        /// then Never before each form loads. On each form it checks the header text of grouping
        /// rows at both levels.
        /// </summary>
        [Test]
        public void GroupFieldNameFromDesignerSetting()
        {
            // The whole test body, including the restore of the designer setting, runs inside this
            // delegate with the driver it is given.
            WebTestRunner.RunTest(delegate(OpenQA.Selenium.Remote.RemoteWebDriver driver)
            {
                // Designer settings are read for the current user context; this same object is
                // changed and saved three times below and restored at the end.
                var settings = TorveNor.ServiceLayer.Services.Portal.PortalSettingsService.Instance.GetDesignerSettings(TorveNor.ServiceLayer.Utilities.UserContextHolder.GetCurrent());
                // The original value is captured before any change so the finally block can put it
                // back exactly.
                var actualSettingValue = settings.ShowGroupTitle;
                try
                {
                    // The setting is changed and saved before the flow is opened, so the first
                    // form renders with Always in effect.
                    settings.ShowGroupTitle = ShowGroupTitleDefaultOptions.Always;
                    TorveNor.ServiceLayer.ModuleSettingsAccessor<TorveNor.ServiceLayer.Services.Portal.PortalSettings>.SaveSettings();
                    // Opening the flow page logs in with the class's UserId and Password and
                    // starts the flow with this id; every later form of the flow is reached
                    // through this one page object.
                    var advancedDataGridFieldNameTestPage = new RunFlowPage(driver, "b2c8f459-198b-11e9-9c6c-902b34b3f4ae", UserId, Password);
                    advancedDataGridFieldNameTestPage.WaitUntilSpinnerGone();
                    var alwaysDisplayFieldNameLabel = advancedDataGridFieldNameTestPage.GetComponentByID<SilverLabel>("5bb1c6e8-d7c4-4015-a7e3-8bb25692c8af");

                    // The button is looked up now because it is clicked later, only after the
                    // setting has been switched to Responsive.
                    var siteFormOneSubmitButton = advancedDataGridFieldNameTestPage.GetComponentByID<SilverButton>("4ec3f558-59b4-4a4c-a8f8-15cc4f8cb652");
                    // SetDataGridMode returns the grid object that is kept and used for all later
                    // calls; every grid in this file follows that pattern.
                    var siteFormOneDataGridVisibleForAlwaysDispayFieldName = advancedDataGridFieldNameTestPage.GetComponentByID<SilverAdvancedDataGrid>("b1d01d6a-0827-4d7b-88fb-e1e18c8aa021")
                        .SetDataGridMode(AdvancedDataGridMode.SingleSelect);
                    // Waiting for the report viewer spinner first keeps the view check from
                    // running against a grid that is still loading.
                    siteFormOneDataGridVisibleForAlwaysDispayFieldName.ReportViewer.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(siteFormOneDataGridVisibleForAlwaysDispayFieldName.AdvancedGridView.IsViewLoaded(), "Advanced Data Grid as SingleSelect mode not loaded with grid view");
                    var siteFormOneDataGridVisibleOnSingleLevelDispayFieldName = advancedDataGridFieldNameTestPage.GetComponentByID<SilverAdvancedDataGrid>("b5db2fc1-8bf4-4e3c-950b-79d60eb2184f")
                        .SetDataGridMode(AdvancedDataGridMode.SingleSelect);
                    siteFormOneDataGridVisibleOnSingleLevelDispayFieldName.ReportViewer.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(siteFormOneDataGridVisibleOnSingleLevelDispayFieldName.AdvancedGridView.IsViewLoaded(), "Advanced Data Grid as SingleSelect mode not loaded with grid view");
                    // Culture is assigned to both grids before any value assertions so their
                    // comparisons use the test's Culture.
                    siteFormOneDataGridVisibleForAlwaysDispayFieldName.Culture = Culture;
                    siteFormOneDataGridVisibleOnSingleLevelDispayFieldName.Culture = Culture;
                    // Confirms the starting row order of the five rows, so the group headers
                    // asserted later are compared against known data.
                    siteFormOneDataGridVisibleForAlwaysDispayFieldName.AdvancedGridView.AssertColumnValues("First Name", 0, new[] { "Mira", "Samir", "Anika", "Aaron", "Anika" }, "First Name column values does not match with expected values");
                    // Grouping on a column is expected to sort it ascending as well, which the
                    // next assertion checks.
                    siteFormOneDataGridVisibleForAlwaysDispayFieldName.AdvancedGridView.AddGrouping("Is Married");
                    FrameworkUnitTestAssertion.Assert(siteFormOneDataGridVisibleForAlwaysDispayFieldName.AdvancedGridView.CheckSortingOrder("Is Married",
                                                                                                                                            4,
                                                                                                                                            SortingOrder.Ascending), "Fail - Single Select Grid: Sorting order expected to be ascending on 'Is Married' column after click on group icon, but it is not.");
                    // Adding a second grouping creates a nested level: level 0 is the married flag
                    // and level 1 the last name.
                    siteFormOneDataGridVisibleForAlwaysDispayFieldName.AdvancedGridView.AddGrouping("Last Name");
                    FrameworkUnitTestAssertion.Assert(siteFormOneDataGridVisibleForAlwaysDispayFieldName.AdvancedGridView.CheckSortingOrder("Last Name",
                                                                                                                                            1,
                                                                                                                                            SortingOrder.Ascending), "Fail - Single Select Grid: Sorting order expected to be ascending on 'Last Name' column after click on group icon, but it is not.");
                    // Under Always, each header carries the field name in brackets after the
                    // value, so the false group reads "False [Is Married]". The check waits up to
                    // 10 seconds for the rows to appear.
                    FrameworkUnitTestAssertion.Assert(siteFormOneDataGridVisibleForAlwaysDispayFieldName.AdvancedGridView.HasGroupingRowsPresentByLevelByWait(0,
                                                                                                                                    new[] { "False [Is Married]", "True [Is Married]" },
                                                                                                                                    TimeSpan.FromSeconds(10)), "Fail - After grouping on 'Is Married' column, field name is expected on grouping row but it is not shown, when 'Show Grouping Field Name' is set to 'Always'.");
                    // Level 1 headers are listed across both level-0 groups, so a last name found
                    // under both the false and the true group appears once under each. That is why
                    // one header repeats in the expected list of five.
                    FrameworkUnitTestAssertion.Assert(siteFormOneDataGridVisibleForAlwaysDispayFieldName.AdvancedGridView.HasGroupingRowsPresentByLevelByWait(1,
                                                                                                                                    new[] { "Kent [Last Name]", "Marsh [Last Name]", "Moore [Last Name]", "Moore [Last Name]", "Reed [Last Name]" },
                                                                                                                                    TimeSpan.FromSeconds(10)), "Fail - After grouping on 'Last Name' column, field name is expected on grouping row but it is not shown for the second level of grouping, when 'Show Grouping Field Name' is set to 'Always'.");
                    // Responsive is saved before the submit click, so the second form loads with
                    // the new value.
                    settings.ShowGroupTitle = ShowGroupTitleDefaultOptions.Responsive;
                    TorveNor.ServiceLayer.ModuleSettingsAccessor<TorveNor.ServiceLayer.Services.Portal.PortalSettings>.SaveSettings();
                    // Submitting form one moves the same page object on to form two, where the
                    // components are looked up again.
                    siteFormOneSubmitButton.Click();
                    advancedDataGridFieldNameTestPage.WaitUntilSpinnerGone();
                    var neverDisplayFieldNameLabel2 = advancedDataGridFieldNameTestPage.GetComponentByID<SilverLabel>("08269207-e606-4bd0-a571-bc9205ffc667");
                    var siteFormTwoSubmitButton = advancedDataGridFieldNameTestPage.GetComponentByID<SilverButton>("7a2bff2d-f8cf-4cee-872a-f5e379734997");
                    // Form two uses the same grid ids as form one, so the lookups are repeated on
                    // the new form rather than reusing the earlier grid objects.
                    var siteFormTwoDataGridVisibleForNotDispayFieldName = advancedDataGridFieldNameTestPage.GetComponentByID<SilverAdvancedDataGrid>("b1d01d6a-0827-4d7b-88fb-e1e18c8aa021")
                        .SetDataGridMode(AdvancedDataGridMode.SingleSelect);
                    siteFormTwoDataGridVisibleForNotDispayFieldName.ReportViewer.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(siteFormTwoDataGridVisibleForNotDispayFieldName.AdvancedGridView.IsViewLoaded(), "Advanced Data Grid as SingleSelect mode not loaded with grid view");
                    var siteFormTwoDataGridVisibleOnSingleLevelDispayFieldName = advancedDataGridFieldNameTestPage.GetComponentByID<SilverAdvancedDataGrid>("b5db2fc1-8bf4-4e3c-950b-79d60eb2184f")
                        .SetDataGridMode(AdvancedDataGridMode.SingleSelect);
                    siteFormTwoDataGridVisibleOnSingleLevelDispayFieldName.ReportViewer.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(siteFormTwoDataGridVisibleOnSingleLevelDispayFieldName.AdvancedGridView.IsViewLoaded(), "Advanced Data Grid as SingleSelect mode not loaded with grid view");
                    siteFormTwoDataGridVisibleForNotDispayFieldName.Culture = Culture;
                    siteFormTwoDataGridVisibleOnSingleLevelDispayFieldName.Culture = Culture;
                    siteFormTwoDataGridVisibleForNotDispayFieldName.AdvancedGridView.AssertColumnValues("First Name", 0, new[] { "Mira", "Samir", "Anika", "Aaron", "Anika" }, "First Name column values does not match with expected values");
                    // Only one grouping is added before the level-0 check, because under
                    // Responsive the field name is expected to be left out while a single grouping
                    // is active.
                    siteFormTwoDataGridVisibleForNotDispayFieldName.AdvancedGridView.AddGrouping("Is Married");
                    FrameworkUnitTestAssertion.Assert(siteFormTwoDataGridVisibleForNotDispayFieldName.AdvancedGridView.CheckSortingOrder("Is Married",
                                                                                                                                            4,
                                                                                                                                            SortingOrder.Ascending), "Fail - Single Select Grid: Sorting order expected to be ascending on 'Is Married' column after click on group icon, but it is not.");
                    // With a single grouping under Responsive, the headers hold only the values,
                    // with no bracketed field name.
                    FrameworkUnitTestAssertion.Assert(siteFormTwoDataGridVisibleForNotDispayFieldName.AdvancedGridView.HasGroupingRowsPresentByLevelByWait(0,
                                                                                                                                    new[] { "False", "True" },
                                                                                                                                    TimeSpan.FromSeconds(10)), "Fail - After grouping on 'Is Married' column, field name is not expected on grouping row but it is not shown for first level of grouping, when 'Show Grouping Field Name' is set to 'Not On Single Grouping'.");
                    // Once the second grouping exists, the nested level is expected to show field
                    // names again under Responsive.
                    siteFormTwoDataGridVisibleForNotDispayFieldName.AdvancedGridView.AddGrouping("Last Name");
                    FrameworkUnitTestAssertion.Assert(siteFormTwoDataGridVisibleForNotDispayFieldName.AdvancedGridView.CheckSortingOrder("Last Name",
                                                                                                                                            1,
                                                                                                                                            SortingOrder.Ascending), "Fail - Single Select Grid: Sorting order expected to be ascending on 'Last Name' column after click on group icon, but it is not.");
                    FrameworkUnitTestAssertion.Assert(siteFormTwoDataGridVisibleForNotDispayFieldName.AdvancedGridView.HasGroupingRowsPresentByLevelByWait(1,
                                                                                                                                    new[] { "Kent [Last Name]", "Marsh [Last Name]", "Moore [Last Name]", "Moore [Last Name]", "Reed [Last Name]" },
                                                                                                                                    TimeSpan.FromSeconds(10)), "Fail : RVSP : After grouping on 'Last Name' column, field name is expected on grouping row but it is not shown for the second level of grouping, when 'Show Grouping Field Name' is set to 'Not On Single Grouping'.");
                    // Never is saved before form two is submitted so form three picks it up.
                    settings.ShowGroupTitle = ShowGroupTitleDefaultOptions.Never;
                    TorveNor.ServiceLayer.ModuleSettingsAccessor<TorveNor.ServiceLayer.Services.Portal.PortalSettings>.SaveSettings();
                    siteFormTwoSubmitButton.Click();
                    // After this submit the step waits for the form submit itself, not only for
                    // the spinner as after the first submit.
                    advancedDataGridFieldNameTestPage.WaitForFormSubmit();
                    var neverDisplayFieldNameLabel3 = advancedDataGridFieldNameTestPage.GetComponentByID<SilverLabel>("a6e84782-7e85-43e2-b2b2-2069adf63bed");
                    var siteFormThreeSubmitButton = advancedDataGridFieldNameTestPage.GetComponentByID<SilverButton>("4ec3f558-59b4-4a4c-a8f8-15cc4f8cb652");
                    var siteFormThreeDataGridVisibleNeverDispayFieldName = advancedDataGridFieldNameTestPage.GetComponentByID<SilverAdvancedDataGrid>("b1d01d6a-0827-4d7b-88fb-e1e18c8aa021")
                        .SetDataGridMode(AdvancedDataGridMode.SingleSelect);
                    siteFormThreeDataGridVisibleNeverDispayFieldName.ReportViewer.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(siteFormThreeDataGridVisibleNeverDispayFieldName.AdvancedGridView.IsViewLoaded(), "Advanced Data Grid as SingleSelect mode not loaded with grid view");
                    var siteFormThreeDataGridVisibleWhenSingleLevelDispayFieldName = advancedDataGridFieldNameTestPage.GetComponentByID<SilverAdvancedDataGrid>("b5db2fc1-8bf4-4e3c-950b-79d60eb2184f")
                        .SetDataGridMode(AdvancedDataGridMode.SingleSelect);
                    siteFormThreeDataGridVisibleWhenSingleLevelDispayFieldName.ReportViewer.WaitUntilSpinnerGone();
                    FrameworkUnitTestAssertion.Assert(siteFormThreeDataGridVisibleWhenSingleLevelDispayFieldName.AdvancedGridView.IsViewLoaded(), "Advanced Data Grid as SingleSelect mode not loaded with grid view");
                    siteFormThreeDataGridVisibleNeverDispayFieldName.Culture = Culture;
                    siteFormThreeDataGridVisibleWhenSingleLevelDispayFieldName.Culture = Culture;
                    siteFormThreeDataGridVisibleNeverDispayFieldName.AdvancedGridView.AssertColumnValues("First Name", 0, new[] { "Mira", "Samir", "Anika", "Aaron", "Anika" }, "First Name column values does not match with expected values");
                    siteFormThreeDataGridVisibleNeverDispayFieldName.AdvancedGridView.AddGrouping("Is Married");
                    FrameworkUnitTestAssertion.Assert(siteFormThreeDataGridVisibleNeverDispayFieldName.AdvancedGridView.CheckSortingOrder("Is Married",
                                                                                                                                            4,
                                                                                                                                            SortingOrder.Ascending), "Fail - Single Select Grid: Sorting order expected to be ascending on 'Is Married' column after click on group icon, but it is not.");
                    siteFormThreeDataGridVisibleNeverDispayFieldName.AdvancedGridView.AddGrouping("Last Name");
                    FrameworkUnitTestAssertion.Assert(siteFormThreeDataGridVisibleNeverDispayFieldName.AdvancedGridView.CheckSortingOrder("Last Name",
                                                                                                                                            1,
                                                                                                                                            SortingOrder.Ascending), "Fail - Single Select Grid: Sorting order expected to be ascending on 'Last Name' column after click on group icon, but it is not.");
                    // Under Never, neither level has the bracketed field name, even with two
                    // groupings active.
                    FrameworkUnitTestAssertion.Assert(siteFormThreeDataGridVisibleNeverDispayFieldName.AdvancedGridView.HasGroupingRowsPresentByLevelByWait(0,
                                                                                                                                    new[] { "False", "True" },
                                                                                                                                    TimeSpan.FromSeconds(10)), "Fail - After grouping on 'Is Married' column, no field name is expected on grouping row but it is shown, when 'Show Grouping Field Name' is set to 'Never'.");
                    FrameworkUnitTestAssertion.Assert(siteFormThreeDataGridVisibleNeverDispayFieldName.AdvancedGridView.HasGroupingRowsPresentByLevelByWait(1,
                                                                                                                                    new[] { "Kent", "Marsh", "Moore", "Moore", "Reed" },
                                                                                                                                    TimeSpan.FromSeconds(10)), "Fail - After grouping on 'Last Name' column, no field name is expected on grouping row but it is shown for the second level of grouping, when 'Show Grouping Field Name' is set to 'Never'.");
                }
                finally
                {
                    // This runs whether the assertions pass or throw, so the shared setting always
                    // returns to its captured value and is saved. Without it, later runs would
                    // start from whatever value this test last set.
                    settings.ShowGroupTitle = actualSettingValue;
                    TorveNor.ServiceLayer.ModuleSettingsAccessor<TorveNor.ServiceLayer.Services.Portal.PortalSettings>.SaveSettings();
                }

            });
        }

        /// <summary>
        /// Opens a flow as a separate account and checks that the column known as Email Address
        /// shows the expected translated title text.
        /// </summary>
        [Test]
        public void TranslationTest()
        {
            WebTestRunner.RunTest(delegate (OpenQA.Selenium.Remote.RemoteWebDriver driver) {
                // This test logs in with its own dedicated account rather than the class's UserId
                // and Password.
                var advancedDataGridTranslationPage = new RunFlowPage(driver, "b0b8762d-b806-11e8-9c42-902b34b3f4ae", "TRANSLATION ACCOUNT", "<password>");
                SilverAdvancedDataGrid translationDataGrid = advancedDataGridTranslationPage.GetComponentByID<SilverAdvancedDataGrid>("0e86f7ff-b03a-4021-ad2c-8a17fd744a0b");
                translationDataGrid.AdvancedGridView.AssertColumnTitle("Email Address", 1, "Adres elektronnoy pochty", 2);
            });
        }


#region [Multi Selection With Grouping And Sorting]

        /// <summary>
        /// Runs a four-step flow. A shift-range selection on form one must carry exactly those rows
        /// to a mapping grid on form two. On form three one grid gets select-all applied, and form
        /// four must then report a count of 33 for each of two grids.
        /// </summary>
        [Test]
        public void TestMultiSelectionWithGroupingAndSorting()
        {
			WebTestRunner.RunTest(delegate(OpenQA.Selenium.Remote.RemoteWebDriver driver)
			{
                var runFlowPage = new RunFlowPage(driver, "5f3fecd8-60d9-11eb-9d09-902b34b3f4ae", this.UserId, this.Password);
                // Waiting for the portal spinner before any lookup makes sure the first form has
                // rendered.
                runFlowPage.WaitForPortalSpinner();
                var submitButton = runFlowPage.GetComponentByID<SilverButton>("ec3a4ddf-9bb2-4703-8dd3-8b4376566cf2");
               
                FrameworkUnitTestAssertion.Assert(submitButton.IsLoaded, "Silver button is not loaded on the form");

                // The grid is put into multiple-select mode so the range selection below can
                // select more than one row.
                var firstConsumerDataGrid = runFlowPage.GetComponentByID<SilverAdvancedDataGrid>("9d893fa1-eef9-4d8c-91c8-4493c9093ed8").SetDataGridMode(AdvancedDataGridMode.MultipleSelect);
                FrameworkUnitTestAssertion.Assert(firstConsumerDataGrid.IsLoaded, "Multi Select data grid is not loaded on the form");
                firstConsumerDataGrid.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(firstConsumerDataGrid.AdvancedGridView.IsViewLoaded(), "Advanced Data Grid as Multiple select mode does not loaded with grid view");
                
                // Culture is set before the row-count and selection checks so they read values
                // using the test's Culture.
                firstConsumerDataGrid.Culture = Culture;
                // Waits up to 20 seconds for nine data rows; on failure, the message reports the
                // count read at that moment.
                FrameworkUnitTestAssertion.Assert(firstConsumerDataGrid.AdvancedGridView.MatchDataRowsCountWithWait(9, TimeSpan.FromSeconds(20)), String.Format("Row count does not match. Expected row count;'9' and actual '{0}'", firstConsumerDataGrid.AdvancedGridView.GetDataRowsCount()));
                // A shift-click from index 2 to index 6 selects the inclusive range, 6 - 2 + 1 = 5
                // rows, which is the count the next assertion waits for.
                firstConsumerDataGrid.AdvancedGridView.MultiSelectRowByIndexingUsingShift(2, 6);
                FrameworkUnitTestAssertion.Assert(
                    firstConsumerDataGrid.AdvancedGridView.MatchSelectedRowCountWithWait(5, 20), String.Format(
                        "Fail: Selected row count does not match. Expected selected row count: '3' but actual selected row count: '{0}'", firstConsumerDataGrid.AdvancedGridView.GetSelectedRowsCount()));

                // Submitting sends the selected rows on to the mapping form.
                submitButton.Click();
                runFlowPage.WaitForFormSubmit();
                var secondSubmitButton = runFlowPage.GetComponentByID<SilverButton>("c0e78f22-39cb-4926-9279-9512535ec691");
                
                FrameworkUnitTestAssertion.Assert(secondSubmitButton.IsLoaded, "Silver button is not loaded on the second form");

                // The mapping form uses a dynamic data grid, which takes its own DataGridMode enum
                // instead of AdvancedDataGridMode.
                var mappingExampleDataGrid = runFlowPage.GetComponentByID<SilverDynamicDataGrid>("81715dc2-dd90-4862-98ef-f3d3995a4c31").SetDataGridMode(DataGridMode.SingleSelect);
                FrameworkUnitTestAssertion.Assert(mappingExampleDataGrid.IsLoaded, "Single Select data grid is not loaded on the second form");
                mappingExampleDataGrid.Culture = Culture;
                // Five rows are expected here, the same number that were selected on the first
                // form.
                FrameworkUnitTestAssertion.Assert(mappingExampleDataGrid.TotalRowCountWithWait(5, TimeSpan.FromSeconds(20)), String.Format("Row count does not match on the second form. Expected row count;'5' and actual '{0}'", mappingExampleDataGrid.TotalRowCount()));
                // The expected first names are the five rows picked by the shift range, in this
                // order; any other selection would change the list.
                mappingExampleDataGrid.AssertColumnValues("FirstName", new[]{"AA","DD", "FF", "JJ", "SS"},
                    "Fail : Row values is not matching on the mapping form when selection was done using shift on the previous form.");
                
                secondSubmitButton.Click();
                runFlowPage.WaitForFormSubmit();
                var thirdSubmitButton = runFlowPage.GetComponentByID<SilverButton>("df9f8b53-d790-4da5-a4c1-b26f082778ec");
                
                FrameworkUnitTestAssertion.Assert(thirdSubmitButton.IsLoaded, "Silver button is not loaded on the form");

                // Form three holds two multi-select grids. This one has select-all applied by the
                // test below; the third grid is only checked for its select-all icon.
                var secondConsumerDataGrid = runFlowPage.GetComponentByID<SilverAdvancedDataGrid>("44930475-73cc-4373-a2aa-303a35d75d44").SetDataGridMode(AdvancedDataGridMode.MultipleSelect);
                FrameworkUnitTestAssertion.Assert(secondConsumerDataGrid.IsLoaded
                    , "Multi Select data grid is not loaded on the form which has default all rows as selected");
                secondConsumerDataGrid.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(secondConsumerDataGrid.AdvancedGridView.IsViewLoaded(), "Advanced Data Grid as Multiple select mode does not loaded with grid view");
                
                secondConsumerDataGrid.Culture = Culture;
                // The select-all icon must be visible before it is used, otherwise SelectAllRows
                // below would have nothing to act on.
                FrameworkUnitTestAssertion.Assert(secondConsumerDataGrid.AdvancedGridView.HasSelectAllIconVisible()
                    , "Fail: Select all icon not visible");
                // Select-all is applied before the submit; the count it produces is read on the
                // next form.
                secondConsumerDataGrid.AdvancedGridView.SelectAllRows();
                
                var thirdConsumerDataGrid = runFlowPage.GetComponentByID<SilverAdvancedDataGrid>("0af82f05-d8ef-42e5-8e87-95224265d8e9").SetDataGridMode(AdvancedDataGridMode.MultipleSelect);
                FrameworkUnitTestAssertion.Assert(thirdConsumerDataGrid.IsLoaded
                    , "Multi Select data grid is not loaded on the form which has default all rows as selected");
                thirdConsumerDataGrid.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(thirdConsumerDataGrid.AdvancedGridView.IsViewLoaded(), "Advanced Data Grid as Multiple select mode does not loaded with grid view");
                
                thirdConsumerDataGrid.Culture = Culture;
                FrameworkUnitTestAssertion.Assert
                    (thirdConsumerDataGrid.AdvancedGridView.HasSelectAllIconVisible(), "Fail: Select all icon not visible");

                // Submitting sends both grids' selections to the form with the number boxes.
                thirdSubmitButton.Click();
                runFlowPage.WaitForFormSubmit();
                // Each number box on the next form shows how many rows its matching grid sent;
                // both are expected to hold 33.
                var selectedRowCountNumberboxSecondConsumerDataGrid = runFlowPage.GetComponentByID<SilverNumberBox>("6111eca9-1d67-421c-a90b-3e8d989288b1");
                FrameworkUnitTestAssertion.Assert(selectedRowCountNumberboxSecondConsumerDataGrid.IsLoaded,
                    "Fail: SilverNumberBox showing row count of the advanced data grid which has selected all items as true is not loaded on the form");
                // IsIntValueMatched compares the box's value with 33 as an integer, while the
                // failure text shows ValueAsDecimal for the actual value.
                FrameworkUnitTestAssertion.Assert(selectedRowCountNumberboxSecondConsumerDataGrid.IsIntValueMatched(33)
                    , $"Fail: Select All row check box does not send all row as selected when 'Select All Items' was set to true at design time. Expected:'33' and Actual:'{selectedRowCountNumberboxSecondConsumerDataGrid.ValueAsDecimal}'");

                var selectedRowCountNumberboxThirdConsumerDataGrid = runFlowPage.GetComponentByID<SilverNumberBox>("9bd7c4a1-5816-48ed-9d68-98aa1278aef7");
                FrameworkUnitTestAssertion.Assert(selectedRowCountNumberboxThirdConsumerDataGrid.IsLoaded,
                    "Fail: SilverNumberBox showing row count of the advanced data grid on which select all is selected at run time is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(selectedRowCountNumberboxThirdConsumerDataGrid.IsIntValueMatched(33)
                    , $"Fail: Select All row check box does not send all row as selected when clicking on the select all row check box at runtime. Expected:'33' and Actual:'{selectedRowCountNumberboxThirdConsumerDataGrid.ValueAsDecimal}'");
            });                        
        }
#endregion

		/// <summary>
		/// Looks up the producer form's submit button and two producer grids, switches both to
		/// multiple select, and waits for the second grid's spinner. The context comes by ref, so
		/// the assignments reach the caller's variable even if the context type is a struct.
		/// context.runFlowPage must be set before the call.
		/// </summary>
		private static void SetProducerDataGrids(ref DataGridAceUnitTestContext context)
		{
			context.submitButton = context.runFlowPage.GetComponentByID<SilverButton>("c69555ba-4bea-4801-a36b-c18e0c4d9f45");
			context.producerDataGridOne = context.runFlowPage.GetComponentByID<SilverAdvancedDataGrid>("aa1fc229-d09f-4464-9945-8cedb77cbd98");
			// The result of SetDataGridMode replaces the stored grid, so later code uses the
			// object it returns.
			context.producerDataGridOne = context.producerDataGridOne.SetDataGridMode(AdvancedDataGridMode.MultipleSelect);
			context.producerDataGridTwo = context.runFlowPage.GetComponentByID<SilverAdvancedDataGrid>("644eab14-4077-43dd-b379-fafb9a04bca4");
			context.producerDataGridTwo = context.producerDataGridTwo.SetDataGridMode(AdvancedDataGridMode.MultipleSelect);
			context.producerDataGridTwo.WaitUntilSpinnerGone();
		}

		/// <summary>
		/// Same pattern for the consumer form: a previous button plus two consumer grids in
		/// multiple-select mode, waiting on the first grid's spinner. context.runFlowPage must
		/// already point at the consumer form.
		/// </summary>
		private static void SetConsumerDataGrids(ref DataGridAceUnitTestContext context)
		{
			context.silverPrevious = context.runFlowPage.GetComponentByID<SilverPreviousButton>("561d9422-4a40-4d56-9bfc-66ec4fa6e732");
			context.consumerDataGridOne = context.runFlowPage.GetComponentByID<SilverAdvancedDataGrid>("4bc32f44-e8ab-4954-807b-b8deb65ad83f");
			context.consumerDataGridOne = context.consumerDataGridOne.SetDataGridMode(AdvancedDataGridMode.MultipleSelect);
			context.consumerDataGridTwo = context.runFlowPage.GetComponentByID<SilverAdvancedDataGrid>("f426c4f5-2371-47dc-acaf-415ba8cd4d73");
			context.consumerDataGridTwo = context.consumerDataGridTwo.SetDataGridMode(AdvancedDataGridMode.MultipleSelect);
			context.consumerDataGridOne.WaitUntilSpinnerGone();
		}

		/// <summary>
		/// Maps each header string to a GroupRow, keeping order. An empty array gives an empty
		/// array, and a null array makes the LINQ Select throw ArgumentNullException.
		/// </summary>
		internal static GroupRow[] CreateGroupRows(string[] groupHedaers)
        {
            return groupHedaers.Select(x => new GroupRow(x)).ToArray();
        }

        /// <summary>
        /// Builds GroupRow objects from the given strings in the same order, so value rows are
        /// represented with the same type as group headers.
        /// </summary>
        internal static GroupRow[] CreateValueRows(string[] groupHedaers)
        {
            return groupHedaers.Select(x => new GroupRow(x)).ToArray();
        }

		/// <summary>
		/// Fills one new record in the Add dialog's property grid, finding each editor by its data
		/// label, then submits it. The context must already hold the running flow page.
		/// </summary>
		private void CreateAdultsUsingMultiRowAddDialog(ref AddDataGridDialogUnitTestContext context)
        {
            var multiRowAddDialog = new PropertyGridDialog(context.runFlowPage, "Add", true, true);
            multiRowAddDialog.PropertyGrid.GetEditorByDataLabel<JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors.StringEditor>("Name").Text = "P01";
            multiRowAddDialog.PropertyGrid.GetEditorByDataLabel<JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors.DigitsEditor>("Age").Text = "25";
            multiRowAddDialog.PropertyGrid.GetEditorByDataLabel<JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors.StringEditor>("FirstName").Text = "Kira";
            multiRowAddDialog.PropertyGrid.GetEditorByDataLabel<JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors.StringEditor>("LastName").Text = "Vance";
            // Height is written with cultureInfo, so 5.9 becomes "5.9" or "5,9" depending on that
            // culture's decimal separator, matching what the editor parses.
            multiRowAddDialog.PropertyGrid.GetEditorByDataLabel<JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors.DigitsEditor>("Height").Text = 5.9M.ToString(cultureInfo);
            // The married flag is set through a BoolEditor's Value rather than as text like the
            // other fields.
            multiRowAddDialog.PropertyGrid.GetEditorByDataLabel<JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors.BoolEditor>("IsMarried").Value = true;
            multiRowAddDialog.SubmitValueOnPropertyGrid();
            multiRowAddDialog.IsDialogClosed();
        }

        /// <summary>
        /// The custom format "0.00Ft" gives at least one integer digit and exactly two decimals,
        /// then copies the letters Ft literally. With a comma-separator culture, 1234.5 becomes
        /// "1234,50Ft"; no group separator appears, since the pattern has none.
        /// </summary>
        private string FormatAmount(decimal ammount)
        {
            return ammount.ToString("0.00Ft", cultureInfo);
        }

        /// <summary>
        /// Formats each integer with the standard "C2" currency format of cultureInfo, so 5 becomes
        /// 5 with two decimals plus that culture's currency symbol and placement; the order of
        /// values is kept.
        /// </summary>
        private string[] FormatToDecimalString(int[] values)
        {
            return values.Select(x => x.ToString("C2", cultureInfo)).ToArray();
        }
    }
}
