#region Using Directives

using JaltaTec.UnitTests.Web.PageModels.Action;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium.Interactions;
using OpenQA.Selenium.Remote;
using System;
using System.Collections.Generic;

#endregion

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Form_Controls.List_Controls
{
    [TestFixture]
    public partial class SilverDynamicDataGridTest : BaseUnitTest
    {

        public virtual string Culture { get { return "en-US"; } }
        public virtual string UserId { get { return "admin@portal.example"; } }
        public virtual string Password { get { return "admin"; } }

        /// <summary>
        /// Walks the outcome-rule form through five grid modes in a fixed order, returning to Step
        /// 1 after each submit so the next grid is back on the page before it is looked up. The
        /// last block does not press Previous, so anything added after it starts from the submitted
        /// state.
        /// </summary>
        private void OutcomeRule(RunFlowPage runFlowPage, RemoteWebDriver driver)
        {
            // Each grid is looked up again by its designer ID after the previous step's submit,
            // because the page is re-rendered. A reference kept from before the submit is not
            // reused.
            var dataGridSingleSelectMode = runFlowPage.GetComponentByID<SilverDynamicDataGrid>("649e502d-c412-4dd7-abd7-a0ebc6de7c28") //Get data grid with single select mode
                            .SetDataGridMode(DataGridMode.SingleSelect); //Set data grid as single select mode
            // Culture has to be set before any interaction, because the grid model reads it while
            // it locates rows and cells.
            dataGridSingleSelectMode.Culture = Culture;
            FrameworkUnitTestAssertion.Assert(dataGridSingleSelectMode.IsLoaded, "Fail: Single Select data grid is not loaded");
            // Selecting this row is what meets the outcome rule and submits the form. Changing the
            // row index makes the check below fail instead of submitting.
            dataGridSingleSelectMode.SelectRow(2); //Select super administrator row from grid
            // Waits for the submit that the selection triggers. Looking up the Previous button
            // before this could find the button from the old step.
            runFlowPage.WaitForFormSubmit(); //Refresh form to apply all input values
            // The Previous button is fetched fresh after every submit, since the step that holds
            // it has just been rendered.
            var previousBtn = runFlowPage.GetComponentByID<SilverPreviousButton>("c7cb5b88-e157-48a7-89e5-80791d8ab27d");
            FrameworkUnitTestAssertion.Assert(previousBtn.IsLoaded, $"Fail: Previous button is not loaded");
            // Reaching the step with a button labelled "Previous" is the only proof used here that
            // the outcome rule fired. The text comparison is exact and depends on the label for
            // the active culture.
            FrameworkUnitTestAssertion.Assert(previousBtn.Text == "Previous", "Outcome rule not working for single select data grid, form need to be submitted by selecting designer account from single select data grid, but it is not.");//On form submission, user must be redirecting on Step 1
            // Going back restores Step 1 so the next grid's ID can be resolved.
            previousBtn.Click();//Goto Step 1
            runFlowPage.WaitForFormSubmit();

            var dataGridMultiSelectMode = runFlowPage.GetComponentByID<SilverDynamicDataGrid>("71ad354b-0253-4237-a7fa-d1d8ec27154a") //Get data grid with multi select mode
                            .SetDataGridMode(DataGridMode.MultipleSelect);//Set data grid as multi select mode
            dataGridMultiSelectMode.Culture = Culture;
            FrameworkUnitTestAssertion.Assert(dataGridMultiSelectMode.IsLoaded, "Fail: Multiple Select data grid is not loaded");
            // Only the super administrator row is selected. Per the message below, the rule
            // submits when no administrator accounts are selected, so adding an administrator row
            // here changes the expected outcome.
            dataGridMultiSelectMode.SelectMultipleRows(new[] { 2 }); ; //Select super administrator row from grid
            runFlowPage.WaitForFormSubmit(); //Refresh form to apply all input values
            previousBtn = runFlowPage.GetComponentByID<SilverPreviousButton>("c7cb5b88-e157-48a7-89e5-80791d8ab27d");
            FrameworkUnitTestAssertion.Assert(previousBtn.IsLoaded, $"Fail: Previous button is not loaded");
            FrameworkUnitTestAssertion.Assert(previousBtn.Text == "Previous", "Outcome rule not working for multi select data grid, form need to be submitted by not selecting administartor accounts from multi select data grid, but it is not."); //On form submission, user must be redirecting on Step 1
            previousBtn.Click();//Goto Step 1
            runFlowPage.WaitForFormSubmit();

            var dataGridOutputAllMode = runFlowPage.GetComponentByID<SilverDynamicDataGrid>("8f9a745f-940d-41fb-987b-8a10b701ce85") //Get data grid with output all mode
                            .SetDataGridMode(DataGridMode.OutputAll); //Set data grid as output all mode
            dataGridOutputAllMode.Culture = Culture;
            FrameworkUnitTestAssertion.Assert(dataGridOutputAllMode.IsLoaded, "Fail: OutputAll data grid is not loaded");
            // Output All mode sends every row regardless of selection. The click only triggers the
            // submit, and the rule depends on the grid contents.
            dataGridOutputAllMode.SelectRow(2); //Select super administrator row from grid
            runFlowPage.WaitForFormSubmit(); //Refresh form to apply all input values
            previousBtn = runFlowPage.GetComponentByID<SilverPreviousButton>("c7cb5b88-e157-48a7-89e5-80791d8ab27d");
            FrameworkUnitTestAssertion.Assert(previousBtn.IsLoaded, $"Fail: Previous button is not loaded");
            FrameworkUnitTestAssertion.Assert(previousBtn.Text == "Previous", "Outcome rule not working for output all data grid, form need to be submitted by not selecting designer accounts from output all data grid, but it is not."); //On form submission, user must be redirecting on Step 1
            previousBtn.Click();//Goto Step 1
            runFlowPage.WaitForFormSubmit();

            var dataGridPropertyGridEditMode = runFlowPage.GetComponentByID<SilverDynamicDataGrid>("9cd81127-3e09-44d9-b5aa-d529757f77c7") //Get data grid with property grid edit mode
                            .SetDataGridMode(DataGridMode.PropertyGridEdit); //Set data grid as property grid edit mode
            dataGridPropertyGridEditMode.Culture = Culture;
            FrameworkUnitTestAssertion.Assert(dataGridPropertyGridEditMode.IsLoaded, "Fail: PropertyGridEdit data grid is not loaded");
            // The row is located by its displayed text, so this depends on the sample data and its
            // casing rather than on position.
            dataGridPropertyGridEditMode.SelectRow("ADMINISTRATOR ACCOUNT"); //Select Adminstrator acoount row from grid
            // The row action menu appears after the row is selected. It is read from the driver,
            // not from the grid, because it is rendered outside the grid element.
            var rowOperations = new ContextMenu(driver);
            // Deleting the administrator row changes the grid data, and the outcome rule reacts to
            // that change.
            rowOperations.ClickOnAction("Delete"); //Click on delete to delete Administrator Account row
            runFlowPage.WaitForFormSubmit(); //Refresh form to apply all input values
            previousBtn = runFlowPage.GetComponentByID<SilverPreviousButton>("c7cb5b88-e157-48a7-89e5-80791d8ab27d");
            FrameworkUnitTestAssertion.Assert(previousBtn.IsLoaded, $"Fail: Previous button is not loaded");
            FrameworkUnitTestAssertion.Assert(previousBtn.Text == "Previous", "Outcome rule not working for property grid data grid, form need to be submitted by not selecting designer accounts from property grid data grid, but it is not."); //On form submission, user must be redirecting on Step 1
            previousBtn.Click();//Goto Step 1
            runFlowPage.WaitForFormSubmit();

            var dataGridInlineEditMode = runFlowPage.GetComponentByID<SilverDynamicDataGrid>("3fcc48c6-1bed-4dbc-9fda-66c2012f4dd8") //Get data grid with inline edit mode
                            .SetDataGridMode(DataGridMode.InlineEdit); //Set data grid as inline edit mode
            dataGridInlineEditMode.Culture = Culture;
            FrameworkUnitTestAssertion.Assert(dataGridInlineEditMode.IsLoaded, "Fail: InlineEdit data grid is not loaded");
            // Editing the email cell through inline edit is what the outcome rule watches. The
            // column is addressed by its data name, and the value is typed as a string.
            dataGridInlineEditMode.EditCellAndSetValueOnInlineEditGridMode(1, "EmailAddress", typeof(String), "a@a.com"); //Set Email Address to 'a@a.com' for the admin row using inline edit feature
            runFlowPage.WaitForFormSubmit(); //Refresh form to apply all input values
            previousBtn = runFlowPage.GetComponentByID<SilverPreviousButton>("c7cb5b88-e157-48a7-89e5-80791d8ab27d");
            FrameworkUnitTestAssertion.Assert(previousBtn.IsLoaded, $"Fail: Previous button is not loaded");
            FrameworkUnitTestAssertion.Assert(previousBtn.Text == "Previous", "Outcome rule not working for inline edit data grid, form need to be submitted after change email from admin@company.example to a@a.com from inline edit data grid, but it is not."); //On form submission, user must be redirecting on Step 1
        }


        [Test]
        public void DisplayAttributesTest()
        {
            WebTestRunner.RunTest((driver) =>
            {
                //Required to open selected form from the portal, Passed the form Id of form and user credentials as form parameters
                var runFlowPage = new RunFlowPage(driver, "2b5de96c-ae76-11e7-9c20-902b34b3b5cb", UserId, Password);
                // The portal spinner must be gone before components are looked up, otherwise
                // lookups can run against a half-loaded form.
                runFlowPage.WaitForPortalSpinner();
                //Initialize all data grids available on form
                var dataGridWithInfoOnlyMode = runFlowPage.GetComponentByID<SilverDynamicDataGrid>("bca71dd5-042e-4f97-8611-8bb586616b7e") //Get data grid with info only mode
                                .SetDataGridMode(DataGridMode.InfoOnly); //Set data grid as info only mode
                var dataGridWithSingleSelectMode = runFlowPage.GetComponentByID<SilverDynamicDataGrid>("fc9e6c3c-075d-49b8-bf40-08eed60460db") //Get data grid with single select mode
                    .SetDataGridMode(DataGridMode.SingleSelect); //Set data grid as single select mode
                var dataGridWithInlineEditMode = runFlowPage.GetComponentByID<SilverDynamicDataGrid>("9e781595-4fed-41e3-ae1d-a4748b36a465") //Get data grid with inline edit mode
                     .SetDataGridMode(DataGridMode.InlineEdit); //Set data grid as inline edit mode
                var dataGridWithMultiSelectMode = runFlowPage.GetComponentByID<SilverDynamicDataGrid>("5065bd2b-66b1-4cb5-b678-81ba3b5af89b")//Get data grid with multi select mode
                    .SetDataGridMode(DataGridMode.MultipleSelect);//Set data grid as multi select mode
                // These two grids have no mode set, so the page model's default is used. They are
                // only used for style and validation checks.
                var dataGridWithCustomFormValidations = runFlowPage.GetComponentByID<SilverDynamicDataGrid>("ba11b2fe-fe7d-4c6e-b4df-39330b1bdcb7");
                var dataGridWithCustomCellAndHeaderLabelStyles = runFlowPage.GetComponentByID<SilverDynamicDataGrid>("773f0b3c-718b-4afa-960d-6dc74f53709d");

                //Set Culture
                dataGridWithInfoOnlyMode.Culture = Culture;
                dataGridWithSingleSelectMode.Culture = Culture;
                dataGridWithInlineEditMode.Culture = Culture;
                dataGridWithMultiSelectMode.Culture = Culture;
                // The custom-style grid gets no Culture, so its lookups use whatever default the
                // page model holds.
                dataGridWithCustomFormValidations.Culture = Culture;

                //Assertions to check data grids are loaded appropriately on form loads
                FrameworkUnitTestAssertion.Assert(dataGridWithInfoOnlyMode.IsLoaded, "Fail: Data grid as info only grid mode is not loaded on form load");
                FrameworkUnitTestAssertion.Assert(dataGridWithSingleSelectMode.IsLoaded, "Fail: Data grid as single select grid mode is not loaded on form load");
                FrameworkUnitTestAssertion.Assert(dataGridWithInlineEditMode.IsLoaded, "Fail: Data grid as inline edit grid mode is not loaded on form load");
                FrameworkUnitTestAssertion.Assert(dataGridWithMultiSelectMode.IsLoaded, "Fail: Data grid as multi select grid mode is not loaded on form load");
                FrameworkUnitTestAssertion.Assert(dataGridWithCustomFormValidations.IsLoaded, "Fail: Data grid with form custom validation is not loaded on form load");
                FrameworkUnitTestAssertion.Assert(dataGridWithCustomCellAndHeaderLabelStyles.IsLoaded, "Fail: Data grid with custom font style is not loaded on form load");

                //Assert header styles
                dataGridWithCustomCellAndHeaderLabelStyles.AssertHeaderLabelStyle("AccountID", "color", "rgba(0, 67, 200, 1)", "Custom color applied to the Header Label does not match");
                dataGridWithCustomCellAndHeaderLabelStyles.AssertHeaderLabelStyle("AccountID", "font-size", "12px", "Custom font size applied to the Header Label does not match");
                dataGridWithCustomCellAndHeaderLabelStyles.AssertHeaderLabelStyle("AccountID", "font-weight", "700", "Custom font-weight applied onto the Header Label does not match");
                dataGridWithCustomCellAndHeaderLabelStyles.AssertHeaderLabelStyle("AccountID", "text-decoration", "underline", "Custom text-decoration applied to the Header Label does not match");
                dataGridWithCustomCellAndHeaderLabelStyles.AssertHeaderLabelStyle("AccountID", "font-style", "italic", "Custom font-style applied to the Header Label does not match");
                // Font family is checked by a separate boolean helper rather than an exact-match
                // assertion, because computed font-family strings can include fallbacks and
                // quotes.
                FrameworkUnitTestAssertion.Assert(dataGridWithCustomCellAndHeaderLabelStyles.AssertHeaderLabelFontFamily("AccountID", "Comic Sans MS"), "Custom font-family applied to the Header Label does not match");

                //Assert data cell in grid style
                dataGridWithCustomCellAndHeaderLabelStyles.AssertCellLabelStyles("AccountID", 1, "color", "rgba(255, 0, 0, 1)", "Custom color applied to the Cell Label does not match");
                dataGridWithCustomCellAndHeaderLabelStyles.AssertCellLabelStyles("AccountID", 1, "font-size", "10px", "Custom font size applied to the Cell Label does not match");
                dataGridWithCustomCellAndHeaderLabelStyles.AssertCellLabelStyles("AccountID", 1, "font-weight", "700", "Custom font-weight applied to the Cell Label does not match");
                dataGridWithCustomCellAndHeaderLabelStyles.AssertCellLabelStyles("AccountID", 1, "text-decoration", "none", "Custom text-decoration applied to the Cell Label does not match");
                dataGridWithCustomCellAndHeaderLabelStyles.AssertCellLabelStyles("AccountID", 1, "font-style", "normal", "Custom font-style applied to the Cell Label does not match");
                FrameworkUnitTestAssertion.Assert(dataGridWithCustomCellAndHeaderLabelStyles.AssertCellLabelFontFamily("AccountID", 1, "Courier New"), "Custom font-family applied to the Cell Label does not match");

                //Assert style on grid immediate div container
                dataGridWithInfoOnlyMode.AssertDataGridContainerStyle("border-color", "rgba(255, 0, 0, 255)", "Css class not working on data grid, border color is not applied correctly on data grid(Info Only)");

                //Assert style on header columns
                dataGridWithInfoOnlyMode.AssertHeaderCellStyle("AccountID", "color", "rgba(250, 235, 215, 1)", "Css class not working on data grid, color is not applied correctly on header columns of data grid(Info Only)");

                //Assert style on data columns
                dataGridWithInfoOnlyMode.AssertDataCellStyle(1, "AccountID", "color", "rgba(255, 0, 0, 1)", "Css class not working on data grid, color is not applied correctly on data columns of data grid(Info Only)");
                dataGridWithInfoOnlyMode.AssertDataCellStyle(1, "AccountID", "font-size", "9px", "Css class not working on data grid, font-size is not applied correctly on data columns of data grid(Info Only)");

                //Assert style ok selected row on single select grid mode
                dataGridWithSingleSelectMode.AssertRowStyle(1, "background-color", "rgba(165, 42, 42, 1)", "Css class not working on data grid, background-color is not applied correctly on selected row of data grid(Single Select)");

                //Assert style on default pointer columns on inline edit grid mode
                dataGridWithInlineEditMode.AssertPointerColumnStyle(1, "background-color", "rgba(255, 228, 196, 1)", "Css class not working on data grid, background-color is not applied correctly on pointer column of data grid(Inline Edit)");

                //Assert style on selected data grid cell
                dataGridWithInlineEditMode.SelectDataGridCell(2, "AccountID");

                //Validate cell style on select/hover over data grid
                dataGridWithInlineEditMode.AssertDataCellStyle(2, "AccountID", "background-color", "rgba(153, 216, 230, 1)", "Background color does not matched on the selected data grid cell.");
                dataGridWithInlineEditMode.AssertDataCellStyle(2, "AccountID", "font-size", "11px", "Font size does not matched on the selected cell.");

                // Puts the cell into editing state. The assertions that follow read the editor's
                // styles, which differ from the selected-cell styles checked just above.
                dataGridWithInlineEditMode.EditCellOnInlineEditDataGrid(2, "AccountID", 0);

                //Validate cell style in editing state
                dataGridWithInlineEditMode.AssertEditedDataCellStyle(2, "AccountID", "font-size", "11px", "Font size of text does not matched of edited cell.");
                dataGridWithInlineEditMode.AssertEditedDataCellStyle(2, "AccountID", "background-color", "rgba(255, 255, 255, 1)", "Background color does not matched of edited cell.");

                //Assert style on selected rows on mult-select grid mode
                dataGridWithMultiSelectMode.SelectMultipleRows(new[] { 1, 2 });
                dataGridWithMultiSelectMode.AssertRowStyle(2, "background-color", "rgba(0, 139, 139, 1)", "Css class not working on data grid, background-color is not applied correctly on selected rows of data grid(Multi Select)");

                //Assert fatal type validation was applied on data grid
                FrameworkUnitTestAssertion.Assert(dataGridWithCustomFormValidations.HasValidations(), "Custom Fatal validation not working, No validation is shown on the data grid on form load");
                //Assert styles of form validation type
                dataGridWithCustomFormValidations.AssertValidationStyle("border-color", "rgba(48, 117, 255, 255)", "Custom form validation style not working on data grid, border color not applied correctly on 'form Validation Styles' data grid");
            });


        }

        [Test]
        public void TextAlignmentTest()
        {
            // Grids here are not given a mode, so only their rendered cell styles are read.
            // Nothing is selected or edited.
            WebTestRunner.RunTest((driver) =>
            {
                // Required to open selected form from the portal, Passed the form Id of form and user credentials as form parameters
                var runFlowPage = new RunFlowPage(driver, "004b20a2-b014-11e7-9c21-902b34b3b5cb", UserId, Password);
                runFlowPage.WaitForPortalSpinner();
                //Initialize all data grids available on form
                var dataGridWithRowAlignment = runFlowPage.GetComponentByID<SilverDynamicDataGrid>("649e502d-c412-4dd7-abd7-a0ebc6de7c28");
                var dataGridWithColumnAlignment = runFlowPage.GetComponentByID<SilverDynamicDataGrid>("71ad354b-0253-4237-a7fa-d1d8ec27154a");
                var dataGridWithRowAndColumnAlignment = runFlowPage.GetComponentByID<SilverDynamicDataGrid>("3fcc48c6-1bed-4dbc-9fda-66c2012f4dd8");

                //Set Culture
                dataGridWithRowAlignment.Culture = Culture;
                dataGridWithColumnAlignment.Culture = Culture;
                dataGridWithRowAndColumnAlignment.Culture = Culture;

                //Assertions to check data grids are loaded appropriately on form loads
                FrameworkUnitTestAssertion.Assert(dataGridWithRowAlignment.IsLoaded, "Fail: Data grid with row alignment is not loaded on form");
                FrameworkUnitTestAssertion.Assert(dataGridWithColumnAlignment.IsLoaded, "Fail: Data grid with column alignment is not loaded on form");
                FrameworkUnitTestAssertion.Assert(dataGridWithRowAndColumnAlignment.IsLoaded, "Fail: Data grid with row and column alignment is not loaded on form");

                //Assert left, center and right text alignment at row level (one cell for each alignment type on selected row is validate which are on right, center and left)
                dataGridWithRowAlignment.AssertDataCellStyle(1, "Address", "text-align", "center", "Text alignment not working on data grid at row level for first cell of first row");
                dataGridWithRowAlignment.AssertDataCellStyle(2, "DOB", "text-align", "center", "Text alignment not working on data grid at row level for second cell of second row");

                //Assert left, center and right text alignment at column level (one cell for each alignment type on selected row is validate which are on right, center and left)
                dataGridWithColumnAlignment.AssertDataCellStyle(1, "Address", "text-align", "right", "Text alignment not working on data grid at column level for first cell of first row");
                dataGridWithColumnAlignment.AssertDataCellStyle(2, "DOB", "text-align", "center", "Text alignment not working on data grid at row level for second cell of second row");

                //Assert left, center and right text alignment at both row and column levels (one cell for each alignment type on selected row is validate which are on right, center and left)
                dataGridWithRowAndColumnAlignment.AssertDataCellStyle(1, "Address", "text-align", "center", "Text alignment not working on data grid at column level for first cell of first row");
                dataGridWithRowAndColumnAlignment.AssertDataCellStyle(2, "DOB", "text-align", "left", "Text alignment not working on data grid at column level for second cell of second row");
                dataGridWithRowAndColumnAlignment.AssertDataCellStyle(1, "Experience", "text-align", "right", "Text alignment not working on data grid at row level for third cell of first row");

            });


        }

        [Test]
        public void RowActionsTest()
        {
            WebTestRunner.RunTest((driver) =>
            {
                //Required to open selected form from the portal, Passed the form Id of form and user credentials as form parameters
                var runFlowPage = new RunFlowPage(driver, "0e998533-b272-11e7-9c21-902b34b3b5cb", UserId, Password);
                // Waits for the spinner so that the grid lookups below find rendered components.
                runFlowPage.WaitForPortalSpinner();

                //Initialize all data grids available on form
                var dataGridInfoOnlyMode = runFlowPage.GetComponentByID<SilverDynamicDataGrid>("649e502d-c412-4dd7-abd7-a0ebc6de7c28");
                var dataGridSingleSelect = runFlowPage.GetComponentByID<SilverDynamicDataGrid>("c74d4cb4-9645-4965-9201-9677b7ed4966");
                var dataGridMultiSelect = runFlowPage.GetComponentByID<SilverDynamicDataGrid>("99404701-ebf7-41d0-891f-1352737e86c1");
                var dataGridWithDoNotShowActions = runFlowPage.GetComponentByID<SilverDynamicDataGrid>("d60aa3bb-956a-48b1-87e2-b1306b04f1de");

                //Set Culture
                dataGridInfoOnlyMode.Culture = Culture;
                dataGridSingleSelect.Culture = Culture;
                dataGridMultiSelect.Culture = Culture;
                dataGridWithDoNotShowActions.Culture = Culture;
                //Assertions to check data grids are loaded appropriately on form loads
                FrameworkUnitTestAssertion.Assert(dataGridInfoOnlyMode.IsLoaded, "Fail: Data grid as InfoOnly mode is not loaded on form");
                FrameworkUnitTestAssertion.Assert(dataGridSingleSelect.IsLoaded, "Fail: Data grid as SingleSelect mode is not loaded on form");
                FrameworkUnitTestAssertion.Assert(dataGridMultiSelect.IsLoaded, "Fail: Data grid as Multi-Select mode is not loaded on form");
                FrameworkUnitTestAssertion.Assert(dataGridWithDoNotShowActions.IsLoaded, "Fail: Data grid with do not show actions as true is not loaded on form");

                // The mode text is only used as a prefix in failure messages, to tell the three
                // checks apart.
                string mode = "Info Only";
                //Right click on a row of data grid, In Info Only mode, user can right click on second row of grid which will populates row actions
                dataGridInfoOnlyMode.RightClickOnRowToOpenedRowActions(2);
                // A new ContextMenu is created after each open, so the lookup targets the menu
                // that was just shown.
                var contextMenu = new ContextMenu(driver);
                //Assert user is able to see row actions, which can be seen only on right click on row
                FrameworkUnitTestAssertion.Assert(contextMenu.IsVisibleWithWait(5), mode + ": row actions does not get opened after right click on selected row");
                //Assert if user is able to see 'Edit Account' defined inside row actions of data grid
                FrameworkUnitTestAssertion.Assert(contextMenu.HasActionPresent("Edit Account", 5), mode + ": 'Edit Account' actions not found on opened row actions dialog.");


                mode = "Single Select";
                //Right click on a row of data grid, In Single select mode grid, user can right click on third row of data gird which will populates the row actions
                dataGridSingleSelect.RightClickOnRowToOpenedRowActions(3);
                contextMenu = new ContextMenu(driver);
                //Assert user is able to see row actions on right click on row
                FrameworkUnitTestAssertion.Assert(contextMenu.IsVisibleWithWait(5), mode + ": row actions does not get opened after right click on selected row");
                //Assert if user is able to see 'Edit Account' defined inside row actions of data grid
                FrameworkUnitTestAssertion.Assert(contextMenu.HasActionPresent("Edit Account", 5), mode + ": 'Edit Account' actions not found on opened row actions dialog.");

                mode = "Multi Select";
                //No issue with right clicking on Mulit-Grid as it not goes into row edit mode on right click like in Info Only/ Single Grid mode
                dataGridMultiSelect.SelectRow(2);
                contextMenu = new ContextMenu(driver);
                //Assert user is able to see row actions on right click on row
                FrameworkUnitTestAssertion.Assert(contextMenu.IsVisibleWithWait(5), mode + ": row actions does not get opened after right click on selected row");
                //Assert if user is able to see 'Edit Account' defined inside row actions of data grid
                FrameworkUnitTestAssertion.Assert(contextMenu.HasActionPresent("Edit Account", 5), mode + ": 'Edit Account' actions not found on opened row actions dialog.");
            });

        }
    }
}
