/*
 * Selenium-driven UI tests that check whether an advanced data grid on a running flow page follows
 * two global designer settings: the row icon type and report row numbering. Each test reads the
 * designer settings for the current user context and remembers the original value. It then changes
 * and saves the setting, and clicks a button to submit the flow so the next form step is checked
 * under the new value. The settings object is saved through ModuleSettingsAccessor and outlives
 * the test, so a finally block restores and saves the original value even when an assertion
 * throws. Order matters: each new value is saved before the click that moves the flow to the next
 * form.
 */
using JaltaTec.UnitTests.Web.PageModels.Common;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests.Web.PageModels.Report.Views;
using TorveNor.ServiceLayer.Services.Portal;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer;
using TorveNor.Utilities.FrameworkUnitTests;
using TorveNor;
using TorveNor.Design;
using NUnit.Framework;
using NUnit.Framework.Internal;
using OpenQA.Selenium.Remote;
using Welnotec.Components.Page.ReportViewer;
using static JaltaTec.UnitTests.Web.PageModels.Controls.AdvancedDataGridView;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Form_Controls.List_Controls
{
    public partial class SilverAdvancedDataGridTest: BaseUnitTest
    {
        /// <summary>
        /// Steps through four icon settings, each on its own form step, checking the fourth row
        /// after every change. Number is checked as a Circle icon, Dot as GhostCircle, Image as
        /// Image, and None as None.
        /// </summary>
        [Test]
        public void GridIconTypeFromDesignerSetting() => WebTestRunner.RunTest(driver =>
        {
            //Save Icon settings
            var designerSettings = PortalSettingsService.Instance.GetDesignerSettings(UserContextHolder.GetCurrent());
            // The original value is captured before any change so the finally block can put it
            // back.
            var gridIcon = designerSettings.GridIconType;

            // Everything that changes the saved setting is inside the try, so even a failed
            // assertion cannot leave it changed.
            try
            {
                // The setting is saved before the page is opened, so the first form already runs
                // under the Number icon type.
                designerSettings.GridIconType = GridIconType.Number;
                ModuleSettingsAccessor<DesignerSettings>.SaveSettings();
                // The template resource ID selects which flow is started; the page logs in with
                // the test credentials.
                var runFlowPage = new RunFlowPage(driver: driver, templateResourceId: "b2c8f459-198b-11e9-9c6c-902b34b3f4ae", userID: UserId, password: Password);
                var radioButtonHeading = runFlowPage.GetComponentByID<SilverLabel>("5bb1c6e8-d7c4-4015-a7e3-8bb25692c8af");
                // SetDataGridMode returns the grid, so the lookup and mode switch chain into one
                // expression. The spinner wait must come before the view-loaded check, or the
                // assertion could run while the grid is still loading.
                var dataGridNumberView = runFlowPage.GetComponentByID<SilverAdvancedDataGrid>("e2748b1a-fb02-4155-843a-985eb06c7789").SetDataGridMode(AdvancedDataGridMode.SingleSelect);
                dataGridNumberView.ReportViewer.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(dataGridNumberView.AdvancedGridView.IsViewLoaded(), "Advanced Data Grid as SingleSelect mode not loaded with grid view");
                // This grid keeps the same component ID on every form step. It is looked up again
                // after each submit instead of reusing the earlier reference.
                var dataGridColumnNumberView = runFlowPage.GetComponentByID<SilverAdvancedDataGrid>("b5db2fc1-8bf4-4e3c-950b-79d60eb2184f").SetDataGridMode(AdvancedDataGridMode.SingleSelect);
                dataGridColumnNumberView.ReportViewer.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(dataGridColumnNumberView.AdvancedGridView.IsViewLoaded(), "Advanced Data Grid as SingleSelect mode not loaded with grid view");
                var buttonSetNumber = runFlowPage.GetComponentByID<SilverButton>("4ec3f558-59b4-4a4c-a8f8-15cc4f8cb652");
                // Culture is assigned after the grids load and before any value assertion on them.
                dataGridNumberView.Culture= Culture;
                dataGridColumnNumberView.Culture = Culture;

                // The expected list has five last names, with "Brandt" listed twice, so duplicate
                // values are part of the expected data.
                dataGridNumberView.AdvancedGridView.AssertColumnValues("Last Name", 0, new string[] { "Hale", "Dorn", "Voss", "Brandt", "Brandt"}, "Last Name column values does not match with expected values", 10, true);
                // Row key "3" is the fourth row, as the message says, so the index is zero-based.
                // The colour string is the expected background colour in CSS rgba form.
                dataGridNumberView.AdvancedGridView.CheckIconByIconType("3", RowIconType.Circle, "Fail : Fourth row does not have Circle icon even when it is set in studio setting.", "rgba(0, 176, 80, 1)", AssertRowColorType.BackGroundColor);

                // The next icon type is saved before the click, so the form step the click leads
                // to is checked under Dot.
                designerSettings.GridIconType = GridIconType.Dot;
                ModuleSettingsAccessor<DesignerSettings>.SaveSettings();
                buttonSetNumber.Click();
                // The wait lets the submit finish before components on the next form are looked
                // up.
                runFlowPage.WaitForFormSubmit();

                // Components on this step have new IDs, except the shared grid re-fetched below.
                var radioButtonHeading1 = runFlowPage.GetComponentByID<SilverLabel>("08269207-e606-4bd0-a571-bc9205ffc667");
                var dataGridNumberView1 = runFlowPage.GetComponentByID<SilverAdvancedDataGrid>("c84c58ba-73e5-4bb5-98ed-c66740156f78").SetDataGridMode(AdvancedDataGridMode.SingleSelect);
                dataGridNumberView1.ReportViewer.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(dataGridNumberView1.AdvancedGridView.IsViewLoaded(), "Advanced Data Grid as SingleSelect mode not loaded with grid view");
                dataGridColumnNumberView = runFlowPage.GetComponentByID<SilverAdvancedDataGrid>("b5db2fc1-8bf4-4e3c-950b-79d60eb2184f").SetDataGridMode(AdvancedDataGridMode.SingleSelect);
                dataGridColumnNumberView.ReportViewer.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(dataGridColumnNumberView.AdvancedGridView.IsViewLoaded(), "Advanced Data Grid as SingleSelect mode not loaded with grid view");
                var buttonSetGhostCircle = runFlowPage.GetComponentByID<SilverButton>("7a2bff2d-f8cf-4cee-872a-f5e379734997");
                dataGridNumberView1.Culture= Culture;
                dataGridColumnNumberView.Culture = Culture;

                dataGridNumberView1.AdvancedGridView.AssertColumnValues("Last Name", 0, new string[] { "Hale", "Dorn", "Voss", "Brandt", "Brandt" }, "Last Name column values does not match with expected values", 10, true);
                // The same fourth row is checked again, now expecting the GhostCircle icon.
                dataGridNumberView1.AdvancedGridView.CheckIconByIconType("3", RowIconType.GhostCircle, "Fail : Fourth row does not have Ghost Circle icon even when it is set in studio setting.", "rgba(0, 176, 80, 255)", AssertRowColorType.BackGroundColor);

                // Image is saved before the GhostCircle step's button is clicked, so the next form
                // is checked under it.
                designerSettings.GridIconType = GridIconType.Image;
                ModuleSettingsAccessor<DesignerSettings>.SaveSettings();
                buttonSetGhostCircle.Click();
                runFlowPage.WaitForFormSubmit();

                var radioButtonHeading2 = runFlowPage.GetComponentByID<SilverLabel>("a6e84782-7e85-43e2-b2b2-2069adf63bed");
                var dataGridNumberView2 = runFlowPage.GetComponentByID<SilverAdvancedDataGrid>("569d3079-778e-4fa2-bd62-e470691dd6d5").SetDataGridMode(AdvancedDataGridMode.SingleSelect);
                dataGridNumberView2.ReportViewer.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(dataGridNumberView2.AdvancedGridView.IsViewLoaded(), "Advanced Data Grid as SingleSelect mode not loaded with grid view");
                dataGridColumnNumberView = runFlowPage.GetComponentByID<SilverAdvancedDataGrid>("b5db2fc1-8bf4-4e3c-950b-79d60eb2184f").SetDataGridMode(AdvancedDataGridMode.SingleSelect);
                dataGridColumnNumberView.ReportViewer.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(dataGridColumnNumberView.AdvancedGridView.IsViewLoaded(), "Advanced Data Grid as SingleSelect mode not loaded with grid view");
                // This lookup uses the same component ID as the first step's button, resolved on
                // the form now shown.
                var buttonSetImage = runFlowPage.GetComponentByID<SilverButton>("4ec3f558-59b4-4a4c-a8f8-15cc4f8cb652");
                dataGridNumberView2.Culture= Culture;
                dataGridColumnNumberView.Culture = Culture;

                dataGridNumberView2.AdvancedGridView.AssertColumnValues("Last Name", 0, new string[] { "Hale", "Dorn", "Voss", "Brandt", "Brandt" }, "Last Name column values does not match with expected values", 10, true);
                // For the Image icon, an empty string is passed where the other checks pass an
                // expected background colour.
                dataGridNumberView2.AdvancedGridView.CheckIconByIconType("3", RowIconType.Image, "Fail : RVSP : Fourth row does not have Image icon even when it is set in studio setting.", "", AssertRowColorType.BackGroundColor);

                // None is the last setting saved in this test; clicking the Image step's button
                // moves to the form that checks it.
                designerSettings.GridIconType = GridIconType.None;
                ModuleSettingsAccessor<DesignerSettings>.SaveSettings();
                buttonSetImage.Click();
                runFlowPage.WaitForFormSubmit();

                var radioButtonHeading3 = runFlowPage.GetComponentByID<SilverLabel>("b8c084e4-e638-4669-b3af-06d2924e2c04");
                var dataGridNumberView3 = runFlowPage.GetComponentByID<SilverAdvancedDataGrid>("02f8b051-ec7a-42cf-b6dd-84d63a2c5db8").SetDataGridMode(AdvancedDataGridMode.SingleSelect);
                dataGridNumberView3.ReportViewer.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(dataGridNumberView3.AdvancedGridView.IsViewLoaded(), "Advanced Data Grid as SingleSelect mode not loaded with grid view");
                dataGridColumnNumberView = runFlowPage.GetComponentByID<SilverAdvancedDataGrid>("b5db2fc1-8bf4-4e3c-950b-79d60eb2184f").SetDataGridMode(AdvancedDataGridMode.SingleSelect);
                dataGridColumnNumberView.ReportViewer.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(dataGridColumnNumberView.AdvancedGridView.IsViewLoaded(), "Advanced Data Grid as SingleSelect mode not loaded with grid view");
                buttonSetGhostCircle = runFlowPage.GetComponentByID<SilverButton>("7a2bff2d-f8cf-4cee-872a-f5e379734997");
                dataGridNumberView3.Culture= Culture;
                dataGridColumnNumberView.Culture = Culture;

                dataGridNumberView3.AdvancedGridView.AssertColumnValues("Last Name", 0, new string[] { "Hale", "Dorn", "Voss", "Brandt", "Brandt" }, "Last Name column values does not match with expected values", 10, true);
                // With no icon type set, the fourth row is checked for RowIconType.None and the
                // same background colour as the Number step.
                dataGridNumberView3.AdvancedGridView.CheckIconByIconType("3", RowIconType.None, "Fail : Fourth row does not have Image icon even when it is set in studio setting.", "rgba(0, 176, 80, 1)", AssertRowColorType.BackGroundColor);

            }
            finally
            {
                // Restoring means both assigning the old value and saving it; assigning alone
                // would change only the in-memory object.
                designerSettings.GridIconType = gridIcon;
                ModuleSettingsAccessor<DesignerSettings>.SaveSettings();
            }

        });

        /// <summary>
        /// Compares two row numbering modes across pages, with two rows per page. Under Continue,
        /// page two shows 3 and 4, because numbering starts at 2 × 1 + 1 = 3. Under
        /// BasedOnDesigner, page two shows 1 and 2 again.
        /// </summary>
        [Test]
        public void ReportRowNumberingFromDesignerSetting() => WebTestRunner.RunTest(driver =>
        {
            var designerSettings = PortalSettingsService.Instance.GetDesignerSettings(UserContextHolder.GetCurrent());
            // Saved so the finally block can restore the numbering mode the environment had before
            // the test.
            var rownumbering = designerSettings.ReportRowNumbering;

            try
            {
                // Continue is saved before the flow starts, so the first form renders under it.
                designerSettings.ReportRowNumbering = ReportRowNumberingOptions.Continue;
                ModuleSettingsAccessor<DesignerSettings>.SaveSettings();
                var runFlowPage = new RunFlowPage(driver: driver, templateResourceId: "66fb0a0e-15b0-11e9-9c69-902b34b3f4ae", userID: UserId, password: Password);
                var radioButtonHeading = runFlowPage.GetComponentByID<SilverLabel>("09030604-e04f-472e-908d-4dc75f746756");
                // The spinner wait comes before the view check so the assertion does not run
                // against a grid that is still loading.
                var dataGridView = runFlowPage.GetComponentByID<SilverAdvancedDataGrid>("b5141259-cc02-4fbb-afd5-6d430b9f6d4f").SetDataGridMode(AdvancedDataGridMode.SingleSelect);
                dataGridView.ReportViewer.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(dataGridView.AdvancedGridView.IsViewLoaded(), "Advanced Data Grid as SingleSelect mode not loaded with grid view");
                var submitButton = runFlowPage.GetComponentByID<SilverButton>("4ec3f558-59b4-4a4c-a8f8-15cc4f8cb652");
                dataGridView.Culture = Culture;

                // The pagination bar must be shown, because the Next navigation below relies on
                // it.
                FrameworkUnitTestAssertion.Assert(dataGridView.Pagination.IsPaginationBarDisaplyed(true), "Fail : Pagination ber is not displayed on the advanced data grid");
                // With two rows per page, page one holds rows 1 and 2 and page two holds rows 3
                // and 4. This is what the expected number lists are built on.
                dataGridView.ReportViewer.RowsPerPage = 2;

                string[] actualNumberList = { "1", "2" };
                dataGridView.AdvancedGridView.AssertRowNumbers(actualNumberList, "Fail : Row numeration not working, column : No values does not match with expected values.");

                // Moving to page two is what tells the two modes apart, since both number page one
                // as 1 and 2.
                dataGridView.Pagination.ClickOnNavigationButton(NavigationButton.Next);
                string[] actualFirstNameList = { "Alan", "Ben" };
                // The first names confirm page two really shows the third and fourth records
                // before their numbers are checked.
                dataGridView.AdvancedGridView.AssertColumnValues("First Name", 0, actualFirstNameList, "Fail : First Name column values not matching for second page", 10, true);
                string[] numberList = { "3", "4" };
                // Continue mode keeps counting from page one: 2 rows + 1 gives 3, then 4.
                dataGridView.AdvancedGridView.AssertRowNumbers(numberList, "Fail : Report Row Numbering as 'Continue Numbers on Report' not working, Number column values does not match with expected values.");

                // The new mode is saved before the submit click, so the form reached by the click
                // is checked under BasedOnDesigner.
                designerSettings.ReportRowNumbering = ReportRowNumberingOptions.BasedOnDesigner;
                ModuleSettingsAccessor<DesignerSettings>.SaveSettings();
                submitButton.Click();
                runFlowPage.WaitForFormSubmit();

                var radioButtonHeading1 = runFlowPage.GetComponentByID<SilverLabel>("4abdd4b9-255d-4789-a44b-1b83fc261fb9");
                // The submit button on this form has a different ID, but the grid below reuses the
                // first form's grid ID.
                submitButton = runFlowPage.GetComponentByID<SilverButton>("aca50939-a363-4402-b4df-db2fdd3c61fe");
                var dataGridView1 = runFlowPage.GetComponentByID<SilverAdvancedDataGrid>("b5141259-cc02-4fbb-afd5-6d430b9f6d4f").SetDataGridMode(AdvancedDataGridMode.SingleSelect);
                dataGridView1.ReportViewer.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(dataGridView1.AdvancedGridView.IsViewLoaded(), "Advanced Data Grid as SingleSelect mode not loaded with grid view");
                dataGridView1.Culture = Culture;
                FrameworkUnitTestAssertion.Assert(dataGridView1.Pagination.IsPaginationBarDisaplyed(true), "Fail : Pagination ber is not displayed on the advanced data grid");
                // The page size is set again because this is a new grid instance on the new form.
                dataGridView1.ReportViewer.RowsPerPage = 2;

                string[] actualNumberList1 = { "1", "2" };
                dataGridView1.AdvancedGridView.AssertRowNumbers(actualNumberList1, "Fail : Row numeration not working, Number column values does not match with expected values.");

                dataGridView1.Pagination.ClickOnNavigationButton(NavigationButton.Next);
                string[] actualFirstNameList1 = { "Alan", "Ben" };
                dataGridView1.AdvancedGridView.AssertColumnValues("First Name", 0, actualFirstNameList1, "Fail : First Name column values not matching for second page", 10, true);
                // The same records as before (Alan, Ben) now show 1 and 2, so numbering restarts
                // on each page.
                string[] numberList1 = { "1", "2" };
                dataGridView1.AdvancedGridView.AssertRowNumbers(numberList1, "Fail : Report Row Numbering as 'Reset on Every Page of Report' not working, Number column values does not match with expected values.");

            }
            finally
            {
                // Runs on success or failure, assigning and saving the captured numbering mode.
                designerSettings.ReportRowNumbering = rownumbering;
                ModuleSettingsAccessor<DesignerSettings>.SaveSettings();
            }

        });
    }
}
