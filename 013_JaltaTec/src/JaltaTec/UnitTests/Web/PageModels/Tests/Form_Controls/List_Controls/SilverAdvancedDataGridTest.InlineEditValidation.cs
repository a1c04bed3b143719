/*
 * Drives a flow page in a browser through two forms of inline-edit advanced data grids, checking
 * that fatal validations on the first form and warning validations on the second appear when a
 * rule is broken and disappear once it is met. Each grid is looked up by component ID, switched to
 * inline edit mode, given the fixture culture and checked for a loaded grid view before any rule
 * is exercised. Each block then edits a cell, or clicks a button, or both, and asserts on the
 * displayed message or waits for all validations to vanish. Form load, value change, selection
 * change, flow source, outcome and required validations are each covered. All steps share one page
 * model and one browser session, and the second form's components are fetched only after the first
 * form's submit and WaitForFormSubmit, so they are looked up on the page that follows the submit.
 */
namespace JaltaTec.UnitTests.Web.PageModels.Tests.Form_Controls.List_Controls;

using System;
using System.Linq;
using System.Collections.Generic;
using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests.Web.PageModels;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using NUnit.Framework;
using OpenQA.Selenium.Remote;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;

[TestFixture]
public partial class SilverAdvancedDataGridTest : BaseUnitTest
{

    /// <summary>
    /// One NUnit test covers both the fatal and the warning halves, so a failing assertion in the
    /// fatal half stops the run before any warning grid is touched.
    /// </summary>
    [Test]
    public void InLineEditModeValidationTest ()
    {
        // The whole scenario runs inside the delegate passed to WebTestRunner.RunTest, which
        // supplies the RemoteWebDriver; every page model and component below is bound to that
        // driver.
        WebTestRunner.RunTest(delegate (RemoteWebDriver driver)
        {
            //New instance of RunFlowPageModel would be created as so flow page gives a new instance for every new flow.
            RunFlowPage pageModel = new(driver, "98b89297-af45-11e8-9c3c-902b34b3f4ae", this.UserId, this.Password);

            // The component lookups below run only after the portal spinner wait returns, so the
            // flow page has loaded its form before any component is requested.
            pageModel.WaitForPortalSpinner();

            // Used as the prefix of every failure message, so a failing assertion shows which test
            // produced it.
            string testName = "InLineEdit";

            // This event button is the one clicked for the flow-sourced validation block; the
            // outcome blocks use the plain submit button instead.
            SilverEventButton submitButton_FatalValidation_cellValueChange = pageModel.GetComponentByID<SilverEventButton>("5a577bd6-a835-47db-ad60-51dddd8eeb08");
            // Clicked twice for the outcome validation and a third time, once every fatal grid is
            // free of validations, to submit the first form.
            SilverButton submitButton = pageModel.GetComponentByID<SilverButton>("21245d66-9ff4-44dc-bf29-0b35bfbd1bff");
            
            // SetDataGridMode returns the grid, so each lookup and mode change fits in one
            // expression and the variable holds the grid already in InlineEdit mode.
            SilverAdvancedDataGrid dataGrid_FatalValidation_onLoad =
              pageModel.GetComponentByID<SilverAdvancedDataGrid>("f6699787-222d-4fba-ba0c-b2bb151a9c12").SetDataGridMode(AdvancedDataGridMode.InlineEdit);
            SilverAdvancedDataGrid dataGrid_FatalValidation_cellValueChange =
              pageModel.GetComponentByID<SilverAdvancedDataGrid>("50c1103d-a4d6-4efd-b9ad-f981531715e0").SetDataGridMode(AdvancedDataGridMode.InlineEdit);
            SilverAdvancedDataGrid dataGrid_FatalValidation_selectionChange =
               pageModel.GetComponentByID<SilverAdvancedDataGrid>("a7c0b3e3-55ff-4654-ac91-0dfefd71e602").SetDataGridMode(AdvancedDataGridMode.InlineEdit);
            SilverAdvancedDataGrid dataGrid_FatalValidation_reqValidation =
                pageModel.GetComponentByID<SilverAdvancedDataGrid>("4d236abf-7545-40cb-a10c-ba1f150358fa").SetDataGridMode(AdvancedDataGridMode.InlineEdit);
            SilverAdvancedDataGrid dataGrid_FatalValidation_outcomeChange =
               pageModel.GetComponentByID<SilverAdvancedDataGrid>("673b00fe-e295-423b-aa74-4bebb407dfa6").SetDataGridMode(AdvancedDataGridMode.InlineEdit);
            SilverAdvancedDataGrid dataGrid_FatalValidation_flowValidation =
                pageModel.GetComponentByID<SilverAdvancedDataGrid>("1a872b9a-b6e0-45d7-a53f-bae8072f8aa7").SetDataGridMode(AdvancedDataGridMode.InlineEdit);
            // Add and remove buttons for dynamic grids; removeRow is clicked right after value
            // edits, and addRow opens the Add dialog for the required-validation grid.
            SilverDynamicDataGridAddButton addRow = pageModel.GetComponentByID<SilverDynamicDataGridAddButton>("25d5a9fa-f268-44e2-83d4-b7dd828a8c1e");
            SilverDynamicDataGridRemoveButton removeRow = pageModel.GetComponentByID<SilverDynamicDataGridRemoveButton>("11b5cdf6-5ea6-47a4-9b86-105e648d0ec4");

            // Culture is set on every grid before any cell is edited, since the edits and reads
            // below go through these grid objects.
            dataGrid_FatalValidation_onLoad.Culture = Culture;
            dataGrid_FatalValidation_cellValueChange.Culture = Culture;
            dataGrid_FatalValidation_selectionChange.Culture = Culture;
            dataGrid_FatalValidation_reqValidation.Culture = Culture;
            dataGrid_FatalValidation_outcomeChange.Culture = Culture;
            dataGrid_FatalValidation_flowValidation.Culture = Culture;

            // All six grid views must report loaded before any validation check, so a failure here
            // points at rendering rather than at a rule.
            FrameworkUnitTestAssertion.Assert
                (dataGrid_FatalValidation_onLoad.AdvancedGridView.IsViewLoaded(),
             "Advanced Data Grid as InlineEdit mode which shows validation on form load does not loaded with grid view"); 
            FrameworkUnitTestAssertion.Assert
                (dataGrid_FatalValidation_cellValueChange.AdvancedGridView.IsViewLoaded(),
             "Advanced Data Grid as InlineEdit mode which shows validation on value change does not loaded with grid view");
            FrameworkUnitTestAssertion.Assert
                (dataGrid_FatalValidation_selectionChange.AdvancedGridView.IsViewLoaded(),
             "Advanced Data Grid as InlineEdit mode which shows validation on selection change trigger does not loaded with grid view");
            FrameworkUnitTestAssertion.Assert
                (dataGrid_FatalValidation_reqValidation.AdvancedGridView.IsViewLoaded(),
             "Advanced Data Grid as InlineEdit mode which has required validation does not loaded with grid view");
            FrameworkUnitTestAssertion.Assert
                (dataGrid_FatalValidation_outcomeChange.AdvancedGridView.IsViewLoaded(),
             "Advanced Data Grid as InlineEdit mode which shows validation on all outcomes does not loaded with grid view");
            FrameworkUnitTestAssertion.Assert
                (dataGrid_FatalValidation_flowValidation.AdvancedGridView.IsViewLoaded(),
             "Advanced Data Grid as InlineEdit mode which shows validation using validation flow does not loaded with grid view");

            // On Form Load Validation
            FrameworkUnitTestAssertion.Assert(dataGrid_FatalValidation_onLoad.HasValidationWithMessage("Validation rule gets broken on form load"),
                $"{testName}: On form load, Fatal validation applied on data grid is not displayed");

            // On Value Change Validation
            dataGrid_FatalValidation_onLoad.EditCellSetValue<string>(0,"Experience", "15", 1, true);
            // The value-change check on this grid runs only after this click, which follows the
            // edit of Experience to "15".
            removeRow.Click();

            // WaitUntilAllValidationsGone returns a bool that is asserted, so a validation message
            // still on the grid after the wait fails the test here.
            FrameworkUnitTestAssertion.Assert(dataGrid_FatalValidation_onLoad.WaitUntilAllValidationsGone(),
                $"{testName}: Fatal validation still present after satisfying the rule where rule was triggers on 'Run On Value Change' event, expected is validation have gone from data grid");

            // Experience set to "5" is meant to break the rule and "15" to satisfy it; the same
            // pair of values recurs in the value-change, selection-change and outcome blocks.
            dataGrid_FatalValidation_cellValueChange.EditCellSetValue<string>(0, "Experience", "5", 1, true);
            removeRow.Click();
            FrameworkUnitTestAssertion.Assert(dataGrid_FatalValidation_cellValueChange.HasValidationWithMessage("Validation Rule Broken on value changed event"),
               $"{testName}: Fatal validation not displayed on data grid, Value Change event does not trigger the validation rule.");
            // The repair step passes 15 as an int through EditCellSetValue<int>, whereas the
            // breaking step passed "5" as a string.
            dataGrid_FatalValidation_cellValueChange.EditCellSetValue<int>(0, "Experience", 15, 1, true);


            // Passes only once the grid shows no validation after Experience went from 5 back to
            // 15.
            FrameworkUnitTestAssertion.Assert(dataGrid_FatalValidation_cellValueChange.WaitUntilAllValidationsGone(), $"{testName}: Fatal validation still present after satisfying validation rule when rule was triggers by 'Value Change' event, expected is validation have gone from data grid");

            // On Selection Change Trigger Validation
            dataGrid_FatalValidation_selectionChange.EditCellSetValue<string>(0, "Experience", "5", 0, true);
            // Selecting the row with ID "1" is what fires the selection-change trigger; the cell
            // edit before it does not by itself lead to the assertion that follows.
            dataGrid_FatalValidation_selectionChange.AdvancedGridView.SelectRowById("1");
            FrameworkUnitTestAssertion.Assert(dataGrid_FatalValidation_selectionChange.HasValidationWithMessage("Validation Rule Broken by triggered on event button click"),
                $"{testName}: Fatal validation not displayed on data grid, Selection Change event does not trigger the validation rule.");
            // Same cell set back to "15", then the row is selected again so the trigger reruns and
            // clears the message.
            dataGrid_FatalValidation_selectionChange.EditCellSetValue<string>(0, "Experience", "15", 0, true);
            dataGrid_FatalValidation_selectionChange.AdvancedGridView.SelectRowById("1");
            FrameworkUnitTestAssertion.Assert(dataGrid_FatalValidation_selectionChange.WaitUntilAllValidationsGone(),
                $"{testName}: Fatal validation is still visible on data grid with even after satisfying the rule, when validation rule gets triggers on selection change event");
            
            //Validation Rule On Outcome
            dataGrid_FatalValidation_flowValidation.EditCellSetValue<bool>(0, "Is Permanant", false, 0, true);
            // Here the Is Permanant cell is set to false and the event button is clicked; the next
            // assertion waits up to 5 seconds for the flow's message.
            submitButton_FatalValidation_cellValueChange.Click();
            // The 5-second timeout is passed explicitly to HasValidationWithMessage here, unlike
            // the other message checks in this test.
            FrameworkUnitTestAssertion.Assert(dataGrid_FatalValidation_flowValidation.HasValidationWithMessage("All selected employees should be permanat", TimeSpan.FromSeconds(5)),
               $"{testName}: Fatal validation is not displayed on data grid, when flow is used as validation source for the rule.");
            // Setting Is Permanant to true and clicking the event button again reruns the flow
            // rule, which should now leave the grid with no validation.
            dataGrid_FatalValidation_flowValidation.EditCellSetValue<bool>(0, "Is Permanant", true, 0, true);
            submitButton_FatalValidation_cellValueChange.Click();
            FrameworkUnitTestAssertion.Assert(dataGrid_FatalValidation_flowValidation.WaitUntilAllValidationsGone(),
               $"{testName}: Fatal validation still present after satisfying the rule, expected is validation have gone from flow");

            // Validation Rule At Outcome
            submitButton.ScrollAndClick();
            // No cell is edited before the first outcome click, so the grid's loaded data must
            // break the rule for this message to show.
            FrameworkUnitTestAssertion.Assert(dataGrid_FatalValidation_outcomeChange.HasValidationWithMessage("Validation Rule Broken at all outcome scenario"),
                $"{testName}: Fatal validation is not displayed on the data grid, validation rule does not gets triggers when clicked on the outcome path");
            // After Experience becomes "15" the same outcome click is repeated and the message
            // must disappear.
            dataGrid_FatalValidation_outcomeChange.EditCellSetValue<string>(0, "Experience", "15", 1, true);
            submitButton.ScrollAndClick();
            FrameworkUnitTestAssertion.Assert(dataGrid_FatalValidation_outcomeChange.WaitUntilAllValidationsGone(),
                $"{testName}: Fatal validation still present on data grid even after satisfying the rule, validation rule does not gets triggers when clicked on the outcome path");

            //Required Validation
            FrameworkUnitTestAssertion.Assert(dataGrid_FatalValidation_reqValidation.HasRequiredValidation("requiredValidationop"), $"{testName}: Required validation not working on data grid");
            // The required grid has no rows before this point; the HasRequiredValidation check
            // just above depends on that, and adding one row clears it.
            addRow.Click();
            // The dialog model is built right after the add click and is identified by the "Add"
            // argument.
            PropertyGridDialog propertyGridDialog = new PropertyGridDialog(pageModel, "Add");

            // Editors are found by data label; the one variable is reused, first for Address
            // ("Delhi") and then for FullName ("Bob").
            StringEditor StringEditor = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<StringEditor>("Address");
            StringEditor.Text = "Delhi";

            StringEditor = propertyGridDialog.PropertyGrid.GetEditorByDataLabel<StringEditor>("FullName");
            StringEditor.Text = "Bob";


            // Submitting the property grid creates the new row; the row count is checked after
            // this call.
            propertyGridDialog.SubmitValueOnPropertyGrid();

            //check the dialog
            propertyGridDialog.PropertyGrid.IsPropertyGridClosed();//dialog should be close
            // Waits up to 5 seconds for exactly 1 data row; on failure the message reports the
            // count read back from the grid view.
            FrameworkUnitTestAssertion.Assert(dataGrid_FatalValidation_reqValidation.AdvancedGridView.MatchDataRowsCountWithWait(1, TimeSpan.FromSeconds(5)),($"Fail: Data row count does not match after adding new row via Data Grid Add button, Expected: '1' and Getting: '{dataGrid_FatalValidation_reqValidation.AdvancedGridView.GetDataRowsCount()}'"));
            // With one row present, the required rule is met and the grid must show no validation.
            FrameworkUnitTestAssertion.Assert(dataGrid_FatalValidation_reqValidation.WaitUntilAllValidationsGone(), $"{testName}: Required validation is still present on required data grid even after adding new row");


            // Once all six fatal grids are free of validations, this click submits the first form.
            submitButton.Click();
            // The warning-form components are fetched only after this wait returns.
            pageModel.WaitForFormSubmit();
            // Outcome button of the warning form; the fatal form's submitButton is not used from
            // here on.
            SilverButton submitButton_warningValidation = pageModel.GetComponentByID<SilverButton>("148a17f0-897d-46f8-a88b-658253ea06f6");

            // The warning grids repeat the fatal setup: lookup by ID, InlineEdit mode, then the
            // culture and loaded-view checks below.
            SilverAdvancedDataGrid dataGrid_WarningValidation_onLoad =
                pageModel.GetComponentByID<SilverAdvancedDataGrid>("0f87af48-11e6-4b80-bdaf-666bcde390c4").SetDataGridMode(AdvancedDataGridMode.InlineEdit);
            SilverAdvancedDataGrid dataGrid_WarningValidation_selectionChange =
              pageModel.GetComponentByID<SilverAdvancedDataGrid>("8dee782f-70a7-4b3a-acab-181e141ac019").SetDataGridMode(AdvancedDataGridMode.InlineEdit);
            SilverAdvancedDataGrid dataGrid_WarningValidation_reqValidation =
                pageModel.GetComponentByID<SilverAdvancedDataGrid>("ad8311c1-33fe-4f5e-b555-755e52068cf3").SetDataGridMode(AdvancedDataGridMode.InlineEdit);
            SilverAdvancedDataGrid dataGrid_WarningValidation_outcomeChange =
               pageModel.GetComponentByID<SilverAdvancedDataGrid>("40fb0e49-7b47-4076-9234-6b8ff05a232a").SetDataGridMode(AdvancedDataGridMode.InlineEdit);
            SilverAdvancedDataGrid dataGrid_WarningValidation_flowValidation =
                pageModel.GetComponentByID<SilverAdvancedDataGrid>("8ec6159b-0d53-44f5-afb5-a7dcb59006a7").SetDataGridMode(AdvancedDataGridMode.InlineEdit);
            SilverAdvancedDataGrid dataGrid_WarningValidation_cellValueChange =
                pageModel.GetComponentByID<SilverAdvancedDataGrid>("1b16847e-1129-491b-9cc7-b8785bfb67be").SetDataGridMode(AdvancedDataGridMode.InlineEdit);
            // Add and remove buttons of the warning form; only removeRow_test is clicked below,
            // after each value edit.
            SilverDynamicDataGridAddButton addRow_test = pageModel.GetComponentByID<SilverDynamicDataGridAddButton>("8b223171-4c84-4cbd-8e63-1b29ec6b4a52");
            SilverDynamicDataGridRemoveButton removeRow_test = pageModel.GetComponentByID<SilverDynamicDataGridRemoveButton>("aa514ebc-13fc-4aa6-b1b8-78aeb708b7a5");
            // Fetched with the same component ID as the first form's event button, but looked up
            // again on the page shown after the submit.
            SilverEventButton submitButton_warningValidation_cellValueChange = pageModel.GetComponentByID<SilverEventButton>("5a577bd6-a835-47db-ad60-51dddd8eeb08");
            

            // Culture is set on all six warning grids before they are checked or edited, as on the
            // first form.
            dataGrid_WarningValidation_onLoad.Culture = Culture;
            dataGrid_WarningValidation_selectionChange.Culture = Culture;
            dataGrid_WarningValidation_reqValidation.Culture = Culture;
            dataGrid_WarningValidation_outcomeChange.Culture = Culture;
            dataGrid_WarningValidation_flowValidation.Culture = Culture;
            dataGrid_WarningValidation_cellValueChange.Culture = Culture;

            // Same loaded-view guard as the fatal form, run over all six warning grids.
            FrameworkUnitTestAssertion.Assert
                (dataGrid_WarningValidation_onLoad.AdvancedGridView.IsViewLoaded(),
             "Advanced Data Grid with validation on form load does not loaded with grid view");
            FrameworkUnitTestAssertion.Assert
                (dataGrid_WarningValidation_selectionChange.AdvancedGridView.IsViewLoaded(),
             "Advanced Data Grid which triggers rule on selection change does not loaded with grid view");
            FrameworkUnitTestAssertion.Assert
                (dataGrid_WarningValidation_reqValidation.AdvancedGridView.IsViewLoaded(),
             "Advanced Data Grid which has required validation does not loaded with grid view");
            FrameworkUnitTestAssertion.Assert
                (dataGrid_WarningValidation_outcomeChange.AdvancedGridView.IsViewLoaded(),
             "Advanced Data Grid which triggers rule on outcome does not loaded with grid view");
            FrameworkUnitTestAssertion.Assert
                (dataGrid_WarningValidation_cellValueChange.AdvancedGridView.IsViewLoaded(),
             "Advanced Data Grid which triggers rule on value change does not loaded with grid view");
            FrameworkUnitTestAssertion.Assert
                (dataGrid_WarningValidation_flowValidation.AdvancedGridView.IsViewLoaded(),
             "Advanced Data Grid which uses rule source as flow does not loaded with grid view");

            // On Form Load Validation 
            FrameworkUnitTestAssertion.Assert(dataGrid_WarningValidation_onLoad.HasValidationWithMessage("Warning validation rule gets broken on form load"),
                $"{testName}: On form load, Warning validation applied on data grid is not displayed");

            // On Value Change Validation
            dataGrid_WarningValidation_onLoad.EditCellSetValue<string>(0, "Experience", "15", 1, true);
            // The warning form has no check on removeRow_test beyond the click itself; the
            // assertion that follows is on the grid's validations.
            removeRow_test.Click();

            FrameworkUnitTestAssertion.Assert(dataGrid_WarningValidation_onLoad.WaitUntilAllValidationsGone(),
                $"{testName}: Warning validation still present after satisfying the rule where rule was triggers on 'Run On Value Change' event, expected is validation have gone from data grid");

            // Experience "5" should raise the warning message on the value-change grid once
            // removeRow_test is clicked.
            dataGrid_WarningValidation_cellValueChange.EditCellSetValue<string>(0, "Experience", "5", 1, true);
            removeRow_test.Click();
            FrameworkUnitTestAssertion.Assert(dataGrid_WarningValidation_cellValueChange.HasValidationWithMessage("Warning Validation Rule Broken on value changed event"),
               $"{testName}: Warning validation not displayed on data grid, Value Change event does not trigger the validation rule.");
            // Unlike the fatal block, the repair value here is the string "15" and is followed by
            // another removeRow_test click before the gone check.
            dataGrid_WarningValidation_cellValueChange.EditCellSetValue<string>(0, "Experience", "15", 1, true);
            removeRow_test.Click();

            FrameworkUnitTestAssertion.Assert(dataGrid_WarningValidation_cellValueChange.WaitUntilAllValidationsGone(), $"{testName}: Warning validation still present after satisfying validation rule when rule was triggers by 'Value Change' event, expected is validation have gone from data grid");

            // On Selection Change Trigger Validation
            dataGrid_WarningValidation_selectionChange.EditCellSetValue<string>(0, "Experience", "5", 0, true);
            // Row "1" is selected after each edit so the warning rule on selection change is
            // evaluated.
            dataGrid_WarningValidation_selectionChange.AdvancedGridView.SelectRowById("1");
            FrameworkUnitTestAssertion.Assert(dataGrid_WarningValidation_selectionChange.HasValidationWithMessage("Warning Validation Rule Broken by triggered on event button click"),
                $"{testName}: Warning validation not displayed on data grid, Selection Change event does not trigger the validation rule.");
            dataGrid_WarningValidation_selectionChange.EditCellSetValue<string>(0, "Experience", "15", 0, true);
            dataGrid_WarningValidation_selectionChange.AdvancedGridView.SelectRowById("1");
            FrameworkUnitTestAssertion.Assert(dataGrid_WarningValidation_selectionChange.WaitUntilAllValidationsGone(),
                    $"{testName}: Warning validation is still visible on data grid with even after satisfying the rule, when validation rule gets triggers on selection change event");
            
            //Validation Rule On Outcome
            dataGrid_WarningValidation_flowValidation.EditCellSetValue<string>(0, "Address", "Pune", 1, true);
            // Address "Pune" is expected to break the flow-sourced warning rule and "Mumbai" to
            // satisfy it; the event button triggers the flow both times.
            submitButton_warningValidation_cellValueChange.Click();
            // Only the presence of a warning validation within 5 seconds is asserted here, not its
            // text.
            FrameworkUnitTestAssertion.Assert(dataGrid_WarningValidation_flowValidation.HasWarningValidations(TimeSpan.FromSeconds(5)),
               $"{testName}: Warning validation not working, expected is validation is applied from flow.");
            // The Address edit to "Mumbai" and the second event click must together clear the
            // flow-sourced warning.
            dataGrid_WarningValidation_flowValidation.EditCellSetValue<string>(0, "Address", "Mumbai", 1, true);
            submitButton_warningValidation_cellValueChange.Click();
            FrameworkUnitTestAssertion.Assert(dataGrid_WarningValidation_flowValidation.WaitUntilAllValidationsGone(),
               $"{testName}: Warning validation still present after satisfying the rule, expected is validation have gone from flow");

            // Validation Rule At Outcome
            submitButton_warningValidation.Click();
            // As in the fatal form, the first outcome click runs with no prior edit, so the loaded
            // data must already break the rule.
            FrameworkUnitTestAssertion.Assert(dataGrid_WarningValidation_outcomeChange.HasValidationWithMessage("Warning Validation Rule Broken at all outcome scenario"),
                $"{testName}: Warning validation is not displayed on the data grid, validation rule does not gets triggers when clicked on the outcome path");
            // Experience 15 passed as an int satisfies the outcome rule; the second click on the
            // warning outcome button reruns it and the grid must end with no validation.
            dataGrid_WarningValidation_outcomeChange.EditCellSetValue<int>(0, "Experience", 15, 1, true);
            submitButton_warningValidation.Click();
            FrameworkUnitTestAssertion.Assert(dataGrid_WarningValidation_outcomeChange.WaitUntilAllValidationsGone(),
                $"{testName}: Warning validation still present on data grid even after satisfying the rule, validation rule does not gets triggers when clicked on the outcome path");
        }
        );
    }
}
