/*
 * Drives a single-select dynamic data grid form through four validation passes and checks that
 * each validation message appears and then clears. The passes cover fatal rules on a grid with a
 * defined data structure, fatal rules on an account-type grid, warning rules on a defined data
 * structure, and warning rules on an account-type grid. Each pass looks up the same six grids and
 * the two buttons by component ID, then sets single-select mode and the class Culture on each. It
 * breaks a rule, asserts the expected message, satisfies the rule and waits for the validations to
 * go. A pass ends with a submit and WaitForFormSubmit, and the next pass looks up its components
 * again rather than reusing the earlier objects.
 */
using JaltaTec.UnitTests.Web.PageModels.Controls;
using TorveNor.Utilities.FrameworkUnitTests;
using TorveNor.Utilities;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Form_Controls.List_Controls
{
    public partial class SilverDynamicDataGridTest : BaseUnitTest
    {
        /// <summary>
        /// Runs as one long sequence against a single RunFlowPage, so each pass depends on the
        /// previous one having submitted successfully. If an earlier Assert fails or a submit is
        /// blocked, the later passes look up components on whatever page is left showing.
        /// </summary>
        private void SingleSelectModeValidationRule(RunFlowPage runFlowPage)
        {
            // Prefixes most failure messages so a failing assertion shows which grid mode was
            // under test.
            string dataGridType = "Single Select";
            // Every grid is looked up with SetDataGridMode chained on, and the call hands back the
            // grid itself. The six IDs stay the same in all four passes, so each pass looks up the
            // same grids.
            SilverDynamicDataGrid FatalOnFormLoad = runFlowPage.GetComponentByID<SilverDynamicDataGrid>("5b52b8e1-1e5f-4a7f-85c0-7b77aa52f930").SetDataGridMode(DataGridMode.SingleSelect);
            SilverDynamicDataGrid FatalOnValueChanged = runFlowPage.GetComponentByID<SilverDynamicDataGrid>("f8ce784d-eac2-4f8d-b704-8ad59b37d651").SetDataGridMode(DataGridMode.SingleSelect);
            SilverDynamicDataGrid FatalOnTrigger = runFlowPage.GetComponentByID<SilverDynamicDataGrid>("cdfe2aae-3284-48a6-bd35-e6501d2ccd1a").SetDataGridMode(DataGridMode.SingleSelect);
            SilverDynamicDataGrid FatalRequired = runFlowPage.GetComponentByID<SilverDynamicDataGrid>("ff1d360b-49c1-47fe-b0a5-598dcad792ef").SetDataGridMode(DataGridMode.SingleSelect);
            SilverDynamicDataGrid FatalOnAllOutCome = runFlowPage.GetComponentByID<SilverDynamicDataGrid>("3238a387-8af1-48da-b3cf-9fb3f9d63366").SetDataGridMode(DataGridMode.SingleSelect);
            SilverDynamicDataGrid FromFlow = runFlowPage.GetComponentByID<SilverDynamicDataGrid>("3710a194-ab3e-433e-84cb-0a553c550d2b").SetDataGridMode(DataGridMode.SingleSelect);
            // The event button fires the validation on the grid whose rule is bound to the
            // triggered event. The submit button fires both the required rule and the rules bound
            // to all outcomes.
            SilverEventButton trigger = runFlowPage.GetComponentByID<SilverEventButton>("5a577bd6-a835-47db-ad60-51dddd8eeb08");
            SilverButton submitButton = runFlowPage.GetComponentByID<SilverButton>("21245d66-9ff4-44dc-bf29-0b35bfbd1bff");
            // Setting the culture separately for each datagrid
            FatalOnFormLoad.Culture = Culture;
            FatalOnValueChanged.Culture = Culture;
            FatalOnTrigger.Culture = Culture;
            FatalRequired.Culture = Culture;
            FatalOnAllOutCome.Culture = Culture;
            FromFlow.Culture = Culture;
            // Feeds the failure messages only. It is reassigned before each pass so that messages
            // name the data source used in that pass.
            string details = "defined data structure";
            // The form-load rule is expected to be broken as soon as the page appears, before any
            // row is selected.
            FatalOnFormLoad.HasValidationWithMessage("Validation rule gets broken on form load").Assert($"{dataGridType}: Fatal validation not working on data grid with ${details}, expected is validation is applied on form load on data grid.");
            // Passes 1 and 3 pick rows by numeric position (4 here), while passes 2 and 4 pick
            // them by display text through the string overload.
            FatalOnFormLoad.SelectRow(4);
            // Waits rather than checking once, so that re-evaluating the rule after the selection
            // has time to remove the message.
            FatalOnFormLoad.WaitUntilAllValidationsGone().Assert($"{dataGridType}: Fatal validation still present on data grid with ${details} after satisfying the rule, expected is validation have gone from data grid"); 
            // Selecting row 2 is the change that breaks the value-changed rule, and row 4 then
            // satisfies it.
            FatalOnValueChanged.SelectRow(2);
            FatalOnValueChanged.HasValidationWithMessage("Validation Rule Broken on value changed event").Assert($"{dataGridType}: Fatal validation not working on data grid with ${details}, expected is validation is applied on value changed event.");
            FatalOnValueChanged.SelectRow(4);
            FatalOnValueChanged.WaitUntilAllValidationsGone().Assert($"{dataGridType}: Fatal validation still present on data grid with ${details} after satisfying the rule, expected is validation have gone from data grid on value changed event");
            // This rule is only evaluated when the event button is clicked. The click therefore
            // comes before the assertion, and the grid has no selection at that point.
            trigger.Click();
            FatalOnTrigger.HasValidationWithMessage("Validation Rule Broken by triggered on event button click").Assert($"{dataGridType}: Fatal validation not working on data grid with ${details}, expected is validation is applied on triggered event.");
            // The trigger is clicked again after selecting row 4, because the rule is re-evaluated
            // only on that event. Without the second click the message would stay.
            FatalOnTrigger.SelectRow(4);
            trigger.Click();
            FatalOnTrigger.WaitUntilAllValidationsGone().Assert($"{dataGridType}: Fatal validation still present on data grid with ${details} after satisfying the rule, expected is validation have gone from data grid on triggered event"); 
            // On this grid the rule comes from the flow, not the form: row 2 breaks it and row 1
            // satisfies it, the reverse of the form grids.
            FromFlow.SelectRow(2);
            FromFlow.HasValidationWithMessage("Selected employee should be permanant").Assert($"{dataGridType}: Fatal validation not working on data grid with ${details}, expected is validation is applied from flow.");
            FromFlow.SelectRow(1);
            FromFlow.WaitUntilAllValidationsGone().Assert($"{dataGridType}: Fatal validation still present on data grid with ${details} after satisfying the rule, expected is validation have gone from flow");
            // Row 2 breaks the all-outcome rule before submitting. The required grid still has no
            // selection, so one submit click is expected to show both messages.
            FatalOnAllOutCome.SelectRow(2);
            submitButton.Click();
            // The argument names the required-validation element to look for, and it differs
            // between pass 1 and pass 2.
            FatalRequired.HasRequiredValidation("requiredValidationop").Assert($"Required valiadtion not working on data grid with ${details} on multi select mode");
            FatalOnAllOutCome.HasValidationWithMessage("Validation Rule Broken at all outcome scenario").Assert("Fatal validation not working, expected is validation is applied on  all outcomes by clicking on submit button");
            // Fixing the required grid and clicking submit again clears the required message. The
            // all-outcome grid still holds row 2 at this point.
            FatalRequired.SelectRow(1);
            submitButton.Click();
            FatalRequired.WaitUntilAllValidationsGone().Assert($"{dataGridType}: Required validation still present on data grid with {details}, expected is validation have gone from data grid after click on submit button");
            // Selecting row 4 satisfies the all-outcome rule, and the assertion waits for that
            // message to go without another submit click.
            FatalOnAllOutCome.SelectRow(4);
            FatalOnAllOutCome.WaitUntilAllValidationsGone().Assert($"{dataGridType}: Fatal validation still present on data grid with {details} after satisfying the rule, expected is validation have gone on all outcomes after click on submit button");
            // A third submit, now with every rule satisfied, lets the form submit.
            // WaitForFormSubmit blocks until that finishes before the next pass looks anything up.
            submitButton.Click(); 
            runFlowPage.WaitForFormSubmit();
            SilverLabel ErrorLabelTextforSingleSelect = runFlowPage.GetComponentByID<SilverLabel>("9b92cd20-fa4c-4ee6-ad21-a82b08b18673");
            // Components are looked up again after the submit, using the same IDs as before, and
            // mode and culture are set once more on the new objects.
            SilverDynamicDataGrid FatalOnFormLoad1 = runFlowPage.GetComponentByID<SilverDynamicDataGrid>("5b52b8e1-1e5f-4a7f-85c0-7b77aa52f930").SetDataGridMode(DataGridMode.SingleSelect);
            SilverDynamicDataGrid FatalOnValueChanged1 = runFlowPage.GetComponentByID<SilverDynamicDataGrid>("f8ce784d-eac2-4f8d-b704-8ad59b37d651").SetDataGridMode(DataGridMode.SingleSelect);
            SilverDynamicDataGrid FatalOnTrigger1 = runFlowPage.GetComponentByID<SilverDynamicDataGrid>("cdfe2aae-3284-48a6-bd35-e6501d2ccd1a").SetDataGridMode(DataGridMode.SingleSelect);
            SilverDynamicDataGrid FatalRequired1 = runFlowPage.GetComponentByID<SilverDynamicDataGrid>("ff1d360b-49c1-47fe-b0a5-598dcad792ef").SetDataGridMode(DataGridMode.SingleSelect);
            SilverDynamicDataGrid FatalOnAllOutCome1 = runFlowPage.GetComponentByID<SilverDynamicDataGrid>("3238a387-8af1-48da-b3cf-9fb3f9d63366").SetDataGridMode(DataGridMode.SingleSelect);
            SilverDynamicDataGrid FromFlow1 = runFlowPage.GetComponentByID<SilverDynamicDataGrid>("3710a194-ab3e-433e-84cb-0a553c550d2b").SetDataGridMode(DataGridMode.SingleSelect);
            SilverEventButton trigger1 = runFlowPage.GetComponentByID<SilverEventButton>("5a577bd6-a835-47db-ad60-51dddd8eeb08"); 
            SilverButton submitButton1 = runFlowPage.GetComponentByID<SilverButton>("21245d66-9ff4-44dc-bf29-0b35bfbd1bff");
            // Setting the culture separately for each datagrid
            FatalOnFormLoad1.Culture = Culture;
            FatalOnValueChanged1.Culture = Culture;
            FatalOnTrigger1.Culture = Culture;
            FatalRequired1.Culture = Culture;
            FatalOnAllOutCome1.Culture = Culture;
            FromFlow1.Culture = Culture;
            // Pass 2 repeats the fatal checks on the grids showing account-type data, so rows are
            // chosen by their text.
            details = "Account Type";
            FatalOnFormLoad1.HasValidationWithMessage("Validation rule gets broken on form load").Assert($"{dataGridType}: Fatal validation not working on data grid with ${details}, expected is validation is applied on form load on data grid.");
            // "DESIGNER ACCOUNT" is the row that satisfies the form-load, value-changed, trigger,
            // flow and all-outcome rules in this pass.
            FatalOnFormLoad1.SelectRow("DESIGNER ACCOUNT");
            FatalOnFormLoad1.WaitUntilAllValidationsGone().Assert($"{dataGridType}: Fatal validation still present on data grid with ${details} after satisfying the rule, expected is validation have gone from data grid");
            // "SYSTEM ACCOUNT" breaks the value-changed rule here, playing the part row 2 had in
            // pass 1.
            FatalOnValueChanged1.SelectRow("SYSTEM ACCOUNT"); 
            FatalOnValueChanged1.HasValidationWithMessage("Validation Rule Broken on value changed event").Assert($"{dataGridType}: Fatal validation not working on data grid with ${details}, expected is validation is applied on value changed event.");
            FatalOnValueChanged1.SelectRow("DESIGNER ACCOUNT");
            FatalOnValueChanged1.WaitUntilAllValidationsGone().Assert($"{dataGridType}: Fatal validation still present on data grid with ${details} after satisfying the rule, expected is validation have gone from data grid on value changed event");
            // As in pass 1, the trigger is clicked with no row selected on the trigger grid, and
            // then clicked again after the fix.
            trigger1.Click();
            FatalOnTrigger1.HasValidationWithMessage("Validation Rule Broken by triggered on event button click").Assert($"{dataGridType}: Fatal validation not working on data grid with ${details}, expected is validation is applied on triggered event.");
            FatalOnTrigger1.SelectRow("DESIGNER ACCOUNT");
            trigger1.Click();
            FatalOnTrigger1.WaitUntilAllValidationsGone().Assert($"{dataGridType}: Fatal validation still present on data grid with ${details} after satisfying the rule, expected is validation have gone from data grid on triggered event");
            // "GUEST ACCOUNT" breaks the flow rule, and the expected message asks for the designer
            // account.
            FromFlow1.SelectRow("GUEST ACCOUNT"); 
            FromFlow1.HasValidationWithMessage("Designer Account Must Be Selected").Assert($"{dataGridType}: Fatal validation not working on data grid with ${details}, expected is validation is applied from flow.");
            FromFlow1.SelectRow("DESIGNER ACCOUNT");
            FromFlow1.WaitUntilAllValidationsGone().Assert($"{dataGridType}: Fatal validation still present on data grid with ${details} after satisfying the rule, expected is validation have gone from flow");
            // "SYSTEM ACCOUNT" breaks the all-outcome rule, while the required grid is left empty
            // so the submit shows its required message.
            FatalOnAllOutCome1.SelectRow("SYSTEM ACCOUNT");
            submitButton1.Click();
            FatalRequired1.HasRequiredValidation("requiredValidationWithAccountop").Assert($"Required valiadtion not working on data grid with ${details} on multi select mode");
            FatalOnAllOutCome1.HasValidationWithMessage("Validation Rule Broken at all outcome scenario").Assert("Fatal validation not working, expected is validation is applied on  all outcomes by clicking on submit button");
            // "SYSTEM ACCOUNT" is enough for the required rule here, because any selection clears
            // it, even the value that breaks the other rules.
            FatalRequired1.SelectRow("SYSTEM ACCOUNT");
            submitButton1.Click();
            FatalRequired1.WaitUntilAllValidationsGone().Assert($"{dataGridType}: Required validation still present on data grid with {details}, expected is validation have gone from data grid after click on submit button");
            FatalOnAllOutCome1.SelectRow("DESIGNER ACCOUNT");
            FatalOnAllOutCome1.WaitUntilAllValidationsGone().Assert($"{dataGridType}: Fatal validation still present on data grid with {details} after satisfying the rule, expected is validation have gone on all outcomes after click on submit button");
            // The final submit of pass 2 comes after both the required and the all-outcome
            // messages have gone.
            submitButton1.Click();
            runFlowPage.WaitForFormSubmit();
            SilverLabel ErrorLabelTextforSingleSelect1 = runFlowPage.GetComponentByID<SilverLabel>("cd548af1-871e-4b5b-ad0e-c356ed0a7aaa");
            // Pass 3 looks up the same grid IDs in a different order, with the required grid last.
            // The expected messages here are warnings, not fatal.
            SilverDynamicDataGrid FatalOnFormLoad2 = runFlowPage.GetComponentByID<SilverDynamicDataGrid>("5b52b8e1-1e5f-4a7f-85c0-7b77aa52f930").SetDataGridMode(DataGridMode.SingleSelect);
            SilverDynamicDataGrid FatalOnValueChanged2 = runFlowPage.GetComponentByID<SilverDynamicDataGrid>("f8ce784d-eac2-4f8d-b704-8ad59b37d651").SetDataGridMode(DataGridMode.SingleSelect);
            SilverDynamicDataGrid FatalOnTrigger2 = runFlowPage.GetComponentByID<SilverDynamicDataGrid>("cdfe2aae-3284-48a6-bd35-e6501d2ccd1a").SetDataGridMode(DataGridMode.SingleSelect);
            SilverDynamicDataGrid FromFlow2 = runFlowPage.GetComponentByID<SilverDynamicDataGrid>("3710a194-ab3e-433e-84cb-0a553c550d2b").SetDataGridMode(DataGridMode.SingleSelect);
            SilverDynamicDataGrid FatalOnAllOutCome2 = runFlowPage.GetComponentByID<SilverDynamicDataGrid>("3238a387-8af1-48da-b3cf-9fb3f9d63366").SetDataGridMode(DataGridMode.SingleSelect);
            SilverDynamicDataGrid FatalRequired2 = runFlowPage.GetComponentByID<SilverDynamicDataGrid>("ff1d360b-49c1-47fe-b0a5-598dcad792ef").SetDataGridMode(DataGridMode.SingleSelect);
            SilverEventButton trigger2 = runFlowPage.GetComponentByID<SilverEventButton>("5a577bd6-a835-47db-ad60-51dddd8eeb08");
            SilverButton submitButton2 = runFlowPage.GetComponentByID<SilverButton>("21245d66-9ff4-44dc-bf29-0b35bfbd1bff");
            // Setting the culture separately for each datagrid
            FatalOnFormLoad2.Culture = Culture;
            FatalOnValueChanged2.Culture = Culture;
            FatalOnTrigger2.Culture = Culture;
            FromFlow2.Culture = Culture;
            FatalOnAllOutCome2.Culture = Culture;
            FatalRequired2.Culture = Culture;
            // Pass 3 goes back to the defined data structure, so rows are picked by position
            // again.
            details = "defined data structure";
            FatalOnFormLoad2.HasValidationWithMessage("Warning validation rule gets broken on form load").Assert($"{dataGridType}: Warning validation not working on data grid with ${details}, expected is validation is applied on form load on data grid");
            FatalOnFormLoad2.SelectRow(4);
            FatalOnFormLoad2.WaitUntilAllValidationsGone().Assert($"{dataGridType}: Warning validation still present on data grid with ${details} after satisfying the rule, expected is validation have gone from data grid");
            FatalOnValueChanged2.SelectRow(2);
            FatalOnValueChanged2.HasValidationWithMessage("Warning Validation Rule Broken on value changed event").Assert($"{dataGridType}: Warning validation not working on data grid with ${details}, expected is validation is applied on value changed event.");
            FatalOnValueChanged2.SelectRow(4);
            FatalOnValueChanged2.WaitUntilAllValidationsGone().Assert($"{dataGridType}: Warning validation still present on data grid with ${details} after satisfying the rule, expected is validation have gone from data grid on value changed event");
            // Unlike the fatal passes, row 2 is selected before the first trigger click, so the
            // warning comes from a selection that breaks the rule.
            FatalOnTrigger2.SelectRow(2);
            trigger2.Click(); 
            FatalOnTrigger2.HasValidationWithMessage("Warning Validation Rule Broken by triggered on event button click").Assert($"{dataGridType}: Warning validation not working on data grid with ${details}, expected is validation is applied on triggered event.");
            FatalOnTrigger2.SelectRow(4);
            trigger2.Click();
            FatalOnTrigger2.WaitUntilAllValidationsGone().Assert($"{dataGridType}: Warning validation still present on data grid with ${details} after satisfying the rule, expected is validation have gone from data grid on triggered event");
            // Here the flow rule is the reverse of pass 1: row 4 breaks it and row 2 satisfies it.
            FromFlow2.SelectRow(4); 
            FromFlow2.HasValidationWithMessage("Selected employee Should not be permanent").Assert($"{dataGridType}: Warning validation not working on data grid with {details}, expected is validation is applied from flow.");
            FromFlow2.SelectRow(2); 
            FromFlow2.WaitUntilAllValidationsGone().Assert($"{dataGridType}: Warning validation still present on data grid with {details} after satisfying the rule, expected is validation have gone from flow");
            // Row 2 breaks the all-outcome warning. This pass checks no required message, so the
            // first submit only needs to show the warning.
            FatalOnAllOutCome2.SelectRow(2);
            submitButton2.Click();
            FatalOnAllOutCome2.HasValidationWithMessage("Warning Validation Rule Broken at all outcome scenario").Assert($"Warning validation not working on data grid with {details}, expected is validation is applied on  all outcomes by clicking on submit button");
            // The all-outcome grid and the required grid are both set before the single submit
            // click that follows.
            FatalOnAllOutCome2.SelectRow(4);
            // The required grid gets row 1 here so that the second submit is not held back by the
            // required rule.
            FatalRequired2.SelectRow(1);
            // This click both clears the all-outcome warning and, going by the WaitForFormSubmit
            // that follows, lets the form submit. No extra click is needed here, unlike passes 1
            // and 2.
            submitButton2.Click();
            FatalOnAllOutCome2.WaitUntilAllValidationsGone().Assert($"{dataGridType}: Warning validation still present on data grid with {details} after satisfying the rule, expected is validation have gone on all outcomes after click on submit button");
            runFlowPage.WaitForFormSubmit();
            SilverLabel ErrorLabelTextforSingleSelect2 = runFlowPage.GetComponentByID<SilverLabel>("4eba39a3-d134-43a4-9703-148bdd1b68fe");
            // Pass 4 looks up only five grids: the required grid is neither looked up nor checked
            // in this pass.
            SilverDynamicDataGrid FatalOnFormLoad3 = runFlowPage.GetComponentByID<SilverDynamicDataGrid>("5b52b8e1-1e5f-4a7f-85c0-7b77aa52f930").SetDataGridMode(DataGridMode.SingleSelect);
            SilverDynamicDataGrid FatalOnValueChanged3 = runFlowPage.GetComponentByID<SilverDynamicDataGrid>("f8ce784d-eac2-4f8d-b704-8ad59b37d651").SetDataGridMode(DataGridMode.SingleSelect);
            SilverDynamicDataGrid FatalOnTrigger3 = runFlowPage.GetComponentByID<SilverDynamicDataGrid>("cdfe2aae-3284-48a6-bd35-e6501d2ccd1a").SetDataGridMode(DataGridMode.SingleSelect);
            SilverDynamicDataGrid FromFlow3 = runFlowPage.GetComponentByID<SilverDynamicDataGrid>("3710a194-ab3e-433e-84cb-0a553c550d2b").SetDataGridMode(DataGridMode.SingleSelect);
            SilverDynamicDataGrid FatalOnAllOutCome3 = runFlowPage.GetComponentByID<SilverDynamicDataGrid>("3238a387-8af1-48da-b3cf-9fb3f9d63366").SetDataGridMode(DataGridMode.SingleSelect);
            SilverEventButton trigger3 = runFlowPage.GetComponentByID<SilverEventButton>("5a577bd6-a835-47db-ad60-51dddd8eeb08");
            SilverButton submitButton3 = runFlowPage.GetComponentByID<SilverButton>("21245d66-9ff4-44dc-bf29-0b35bfbd1bff");
            // Setting the culture separately for each datagrid
            FatalOnFormLoad3.Culture = Culture;
            FatalOnValueChanged3.Culture = Culture;
            FatalOnTrigger3.Culture = Culture;
            FromFlow3.Culture = Culture;
            FatalOnAllOutCome3.Culture = Culture;
            // Lowercase "account type" only changes the wording of the failure messages, and the
            // rows are still picked by their text.
            details = "account type";
            // The form-load warning is expected on arrival, just as the fatal one was in pass 2.
            FatalOnFormLoad3.HasValidationWithMessage("Warning validation rule gets broken on form load").Assert($"{dataGridType}: Warning validation not working on data grid with ${details}, expected is validation is applied on form load on data grid");
            FatalOnFormLoad3.SelectRow("DESIGNER ACCOUNT");
            FatalOnFormLoad3.WaitUntilAllValidationsGone().Assert($"{dataGridType}: Warning validation still present on data grid with ${details} after satisfying the rule, expected is validation have gone from data grid");
            FatalOnValueChanged3.SelectRow("GUEST ACCOUNT"); 
            FatalOnValueChanged3.HasValidationWithMessage("Warning Validation Rule Broken on value changed event").Assert($"{dataGridType}: Warning validation not working on data grid with ${details}, expected is validation is applied on value changed event.");
            FatalOnValueChanged3.SelectRow("DESIGNER ACCOUNT");
            FatalOnValueChanged3.WaitUntilAllValidationsGone().Assert($"{dataGridType}: Warning validation still present on data grid with ${details} after satisfying the rule, expected is validation have gone from data grid on value changed event");
            // As in pass 3, a breaking row ("GUEST ACCOUNT") is selected before the trigger click,
            // and "DESIGNER ACCOUNT" then clears the warning after a second click.
            FatalOnTrigger3.SelectRow("GUEST ACCOUNT");
            trigger3.Click();
            FatalOnTrigger3.HasValidationWithMessage("Warning Validation Rule Broken by triggered on event button click").Assert($"{dataGridType}: Warning validation not working on data grid with ${details}, expected is validation is applied on triggered event.");
            FatalOnTrigger3.SelectRow("DESIGNER ACCOUNT");
            trigger3.Click();
            FatalOnTrigger3.WaitUntilAllValidationsGone().Assert($"{dataGridType}: Warning validation still present on data grid with ${details} after satisfying the rule, expected is validation have gone from data grid on triggered event");
            // The flow rule is the reverse of pass 2: "DESIGNER ACCOUNT" breaks it and "GUEST
            // ACCOUNT" satisfies it.
            FromFlow3.SelectRow("DESIGNER ACCOUNT"); 
            FromFlow3.HasValidationWithMessage("Should not select designer account").Assert($"{dataGridType}: Warning validation not working on data grid with ${details}, expected is validation is applied from flow.");
            FromFlow3.SelectRow("GUEST ACCOUNT"); 
            FromFlow3.WaitUntilAllValidationsGone().Assert($"{dataGridType}: Warning validation still present on data grid with ${details} after satisfying the rule, expected is validation have gone from flow");
            // "GUEST ACCOUNT" breaks the all-outcome warning, which the submit click then shows.
            FatalOnAllOutCome3.SelectRow("GUEST ACCOUNT"); 
            submitButton3.Click();
            FatalOnAllOutCome3.HasValidationWithMessage("Warning Validation Rule Broken at all outcome scenario").Assert($"Warning validation not working on data grid with {details}, expected is validation is applied on  all outcomes by clicking on submit button");
            // Only the selection comes before the wait for the warning to go, with no further
            // submit click. The method ends there, and pass 4 does not submit the form.
            FatalOnAllOutCome3.SelectRow("DESIGNER ACCOUNT");
            FatalOnAllOutCome3.WaitUntilAllValidationsGone().Assert($"{dataGridType}: Warning validation still present on data grid with {details} after satisfying the rule, expected is validation have gone on all outcomes after click on submit button");
        }
    }
}
