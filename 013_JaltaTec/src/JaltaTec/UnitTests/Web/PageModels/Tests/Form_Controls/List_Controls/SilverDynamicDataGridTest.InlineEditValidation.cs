/*
 * Runs a started flow form through inline-edit validation checks on five dynamic data grids, each
 * tied to a different rule trigger: form load, value change, an event, flow execution, and form
 * submit. A first pass expects fatal validations. The form is then submitted and the method waits
 * for the submit to finish. It then looks the same component IDs up again and runs a matching pass
 * that expects warning validations. Each check breaks a rule by editing cells or firing its
 * trigger, asserts that the expected message appears, then satisfies the rule and asserts that
 * every validation on that grid has cleared. Every grid is switched to inline-edit mode and given
 * the test's Culture before any cell is touched, and the checks share one page, one event button
 * and one submit button.
 */
using JaltaTec.UnitTests.Web.PageModels.Action;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;
using System;
using System.Linq;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Form_Controls.List_Controls {
    public partial class SilverDynamicDataGridTest : BaseUnitTest {

        /// <summary>
        /// Takes the page model of a running flow and the live driver. The driver is used only to
        /// build the context menu for the row delete; every other interaction goes through
        /// components fetched from runFlowPage by their IDs.
        /// </summary>
        private void InlineEditModeValidationRule(RunFlowPage runFlowPage, RemoteWebDriver driver) {
            // Prefixed to most assertion messages so failures from these inline-edit checks can be
            // told apart in the log; the selection, focus and submit-time assertions leave it off.
            string testIdentifierToLogValidityIssue = "InLine Edit";
            // Data Grid with formload trigger set and fatal type validation rule
            SilverDynamicDataGrid dataGridWithFatalValidationOnFormLoad = runFlowPage.GetComponentByID<SilverDynamicDataGrid>("5b52b8e1-1e5f-4a7f-85c0-7b77aa52f930")
                                                                        .SetDataGridMode(DataGridMode.InlineEdit);

            //Data Grid with Evaluation Datatype set to 'On Value Changed' and fatal type validation rule
            SilverDynamicDataGrid dataGridWithOnValueChangeTrigger_FatalValidation = runFlowPage.GetComponentByID<SilverDynamicDataGrid>("f8ce784d-eac2-4f8d-b704-8ad59b37d651")
                                                                       .SetDataGridMode(DataGridMode.InlineEdit);

            //Data Grid with Evaluation Datatype set to 'Event Triggered' and fatal type validation rule
            SilverDynamicDataGrid eventTriggeredDataGridWithFatalValidation = runFlowPage.GetComponentByID<SilverDynamicDataGrid>("cdfe2aae-3284-48a6-bd35-e6501d2ccd1a")
                                                                    .SetDataGridMode(DataGridMode.InlineEdit);

            //Data Grid with UseBreakPointRule set to false and fatal type validation rule
            SilverDynamicDataGrid dataGridWithUseBreakPointRuleFalse_FatalValidation = runFlowPage.GetComponentByID<SilverDynamicDataGrid>("3238a387-8af1-48da-b3cf-9fb3f9d63366")
                                                                    .SetDataGridMode(DataGridMode.InlineEdit);

            // Data Grid with Evaluation Datatype set to 'On Flow Execution' and verify validation on trigger event and value change
            SilverDynamicDataGrid dataGridWithOnFlow_FatalValidation = runFlowPage.GetComponentByID<SilverDynamicDataGrid>("3710a194-ab3e-433e-84cb-0a553c550d2b")
                                                                      .SetDataGridMode(DataGridMode.InlineEdit);

            //Event trigger button at form load
            SilverEventButton eventButtonAtFormLoad = runFlowPage.GetComponentByID<SilverEventButton>("5a577bd6-a835-47db-ad60-51dddd8eeb08");

            // Submit button with flowCompletionTrigger set and fatal type validation rule
            SilverButton submitButtonWithValidation = runFlowPage.GetComponentByID<SilverButton>("21245d66-9ff4-44dc-bf29-0b35bfbd1bff");


            // Setting culture to all data grid
            dataGridWithFatalValidationOnFormLoad.Culture = Culture;
            // Culture belongs to each page-model object, so each of the five grids needs it set
            // before its cells are edited.
            dataGridWithOnValueChangeTrigger_FatalValidation.Culture = Culture;
            eventTriggeredDataGridWithFatalValidation.Culture = Culture;
            dataGridWithUseBreakPointRuleFalse_FatalValidation.Culture = Culture;
            dataGridWithOnFlow_FatalValidation.Culture = Culture;

            #region Fatal validation check with form load trigger on data grid and verify validation on selection changed event
            // The form-load rule has already run by the time the page is shown, so the message is
            // expected before any edit; the grid's starting data must break the rule for this to
            // pass.
            FrameworkUnitTestAssertion.Assert(dataGridWithFatalValidationOnFormLoad.HasValidationWithMessage("Validation rule gets broken on form load"), 
                testIdentifierToLogValidityIssue + ": Fatal validation not working, expected is validation is applied on form load on data grid.");

            // Row numbers are 1-based, since the selection assertion below calls SelectRow(1) the
            // first row. The values 15 and 13 are both at or above 10, the limit that the delete
            // check's failure text names, so the rule should hold once it runs again.
            dataGridWithFatalValidationOnFormLoad.EditCellAndSetValueOnInlineEditGridMode(1, "Experience", typeof(int), "15", 0);
            dataGridWithFatalValidationOnFormLoad.EditCellAndSetValueOnInlineEditGridMode(2, "Experience", typeof(int), "13", 0);

            // Making dynamic datagrid change and validate
            dataGridWithFatalValidationOnFormLoad.SelectRow(1);
            // Confirming the selection separates a click that missed from a rule that did not run
            // again when the selection changed.
            FrameworkUnitTestAssertion.Assert(dataGridWithFatalValidationOnFormLoad.HasRowSelected(1), "Fail: First row of 'fatalValidationOnFormLoad' is not selected");

            // Nothing is asserted between the edits and this point, so the clearing is checked
            // only after the selection change has fired.
            FrameworkUnitTestAssertion.Assert(dataGridWithFatalValidationOnFormLoad.WaitUntilAllValidationsGone(),
                testIdentifierToLogValidityIssue + ": Fail: Validation rule does not get triggered after selection changed event, no validation expected but still getting valiation on the grid");
            #endregion

            #region Fatal validation check with on value changed trigger on data grid and verify validation on value changed event
            // 5 is below 10, so this one edit on row 1 should break the value-changed rule.
            dataGridWithOnValueChangeTrigger_FatalValidation.EditCellAndSetValueOnInlineEditGridMode(1, "Experience", typeof(int), "5", 0);

            // Moves focus out of the edited cell onto the event button; IsActiveWithWait confirms
            // the button holds focus before the grid is checked for the message.
            eventButtonAtFormLoad.SetFocus();
            FrameworkUnitTestAssertion.Assert(eventButtonAtFormLoad.IsActiveWithWait(), "Unable to set focus on the event button");

            FrameworkUnitTestAssertion.Assert(dataGridWithOnValueChangeTrigger_FatalValidation.HasValidationWithMessage("Validation Rule Broken on value changed event"), 
                testIdentifierToLogValidityIssue + ": Fatal validation not working, expected is validation is applied on value changed event.");

            // Both rows are set to 15, at or above the limit of 10, before this grid is expected
            // to be free of validations.
            dataGridWithOnValueChangeTrigger_FatalValidation.EditCellAndSetValueOnInlineEditGridMode(1, "Experience", typeof(int), "15", 0);
            dataGridWithOnValueChangeTrigger_FatalValidation.EditCellAndSetValueOnInlineEditGridMode(2, "Experience", typeof(int), "15", 0);

            FrameworkUnitTestAssertion.Assert(dataGridWithOnValueChangeTrigger_FatalValidation.WaitUntilAllValidationsGone(), 
                testIdentifierToLogValidityIssue + ": Fatal validation still present after satisfying the rule, expected is validation have gone from data grid on value changed event");
            #endregion

            #region On fatal break-point with event triggered datgrid and verify validation on event fired
            // 7 is below 10, but nothing is asserted yet: this grid's rule is expected only after
            // the selection change that follows, as its failure text states.
            eventTriggeredDataGridWithFatalValidation.EditCellAndSetValueOnInlineEditGridMode(1, "Experience", typeof(int), "7", 0);

            //Making dynamic datagrid change
            eventTriggeredDataGridWithFatalValidation.SelectRow(2);

            // Checked straight after the selection moves to row 2, with no button click in
            // between.
            FrameworkUnitTestAssertion.Assert(eventTriggeredDataGridWithFatalValidation.HasValidationWithMessage("Validation Rule Broken by triggered on event button click"), 
                testIdentifierToLogValidityIssue + ": Fatal validation is not displayed on the grid when rule evaluates fasle. Here rule trigger set on data grid selection change.");

            //Unselect selection changed row
            eventTriggeredDataGridWithFatalValidation.SelectRow(1);

            // Built from the driver rather than from runFlowPage. At this point row 1, which holds
            // the value 7, is selected again, and the failure text below ties the clearing to
            // deleting the row whose Experience is below 10.
            JaltaTec.UnitTests.Web.PageModels.Action.ContextMenu actionMenu = new ContextMenu(driver);

            actionMenu = new ContextMenu(driver);
            actionMenu.ClickOnAction("Delete");
            // The delete shows a spinner; waiting until it is gone keeps the next check from
            // reading the grid before the delete has finished.
            runFlowPage.WaitUntilSpinnerGone();

            FrameworkUnitTestAssertion.Assert(eventTriggeredDataGridWithFatalValidation.WaitUntilAllValidationsGone(), 
                testIdentifierToLogValidityIssue + ": Fatal validation still present after satisfying the rule by deleting the row which has Experience less than 10. Here rule trigger set on data grid selection change");
            #endregion

            #region On fatal break-point with on flow execution datagrid and verify validation without clicking on submit button
            // IsPermanant is edited with a bool? column type, and the value is passed as a bool
            // rather than as a string like the Experience edits. Setting both rows to false breaks
            // the rule that all selected employees are permanent.
            dataGridWithOnFlow_FatalValidation.EditCellAndSetValueOnInlineEditGridMode(1, "IsPermanant", typeof(bool?), false, 0);
            dataGridWithOnFlow_FatalValidation.EditCellAndSetValueOnInlineEditGridMode(2, "IsPermanant", typeof(bool?), false, 0);

            // new TimeSpan(0, 0, 2) is zero hours, zero minutes and two seconds. This wait is
            // passed only to the flow-driven checks; every other HasValidationWithMessage call
            // uses the one-argument form.
            FrameworkUnitTestAssertion.Assert(dataGridWithOnFlow_FatalValidation.HasValidationWithMessage("All selected employees should be permanat", new TimeSpan(0, 0, 2)),
                testIdentifierToLogValidityIssue + ": Fatal validation not working, expected is validation is applied from flow.");

            // Resolving fatal break-point error
            dataGridWithOnFlow_FatalValidation.EditCellAndSetValueOnInlineEditGridMode(1, "IsPermanant", typeof(bool?), true, 0);
            // The rule is expected to pass only when both rows are true, so the clearing is
            // checked after the second edit.
            dataGridWithOnFlow_FatalValidation.EditCellAndSetValueOnInlineEditGridMode(2, "IsPermanant", typeof(bool?), true, 0);

            FrameworkUnitTestAssertion.Assert(dataGridWithOnFlow_FatalValidation.WaitUntilAllValidationsGone(),
                testIdentifierToLogValidityIssue + ": Fatal validation still present after satisfying the rule, expected is validation have gone from flow");
            #endregion

            #region On fatal break-point with triggered when none of the above option is selected and verify validation on trigger
            // This grid's rule has none of the other triggers, so its message is checked only
            // after the submit button is clicked.
            submitButtonWithValidation.Click();
            FrameworkUnitTestAssertion.Assert(dataGridWithUseBreakPointRuleFalse_FatalValidation.HasValidationWithMessage(
                "Validation Rule Broken at all outcome scenario"), "Fatal validation not working, expected is validation is applied on  all outcomes by clicking on submit button");

            // Both rows go to 15, and the message is expected to clear without another submit.
            dataGridWithUseBreakPointRuleFalse_FatalValidation.EditCellAndSetValueOnInlineEditGridMode(1, "Experience", typeof(int), "15", 0);
            dataGridWithUseBreakPointRuleFalse_FatalValidation.EditCellAndSetValueOnInlineEditGridMode(2, "Experience", typeof(int), "15", 0);

            FrameworkUnitTestAssertion.Assert(dataGridWithUseBreakPointRuleFalse_FatalValidation.WaitUntilAllValidationsGone(), 
                testIdentifierToLogValidityIssue + ": Fatal validation still present after satisfying the rule, expected is validation have gone from data grid on value changed event");
            #endregion

            // Submitted only after every fatal check above has asserted that its grid is free of
            // validations.
            submitButtonWithValidation.Click();

            // Wait till form submit process complete. Otherwise switching to other page will raise exception
            runFlowPage.WaitForFormSubmit();

            SilverLabel labelThatPersist = runFlowPage.GetComponentByID<SilverLabel>("4723274f-a538-414f-ba4e-1b86bbcdc7df");

            // Data Grid with formload trigger set and warning type validation rule
            SilverDynamicDataGrid dataGridWithWarningValidationOnFormLoad = runFlowPage.GetComponentByID<SilverDynamicDataGrid>("5b52b8e1-1e5f-4a7f-85c0-7b77aa52f930")
                                                                        .SetDataGridMode(DataGridMode.InlineEdit);

            //Data Grid with Evaluation Datatype set to 'On Value Changed' and warning type validation rule
            SilverDynamicDataGrid dataGridWithOnValueChangeTrigger_WarningValidation = runFlowPage.GetComponentByID<SilverDynamicDataGrid>("f8ce784d-eac2-4f8d-b704-8ad59b37d651")
                                                                       .SetDataGridMode(DataGridMode.InlineEdit);

            //Data Grid with Evaluation Datatype set to 'Event Triggered' and warning type validation rule
            SilverDynamicDataGrid eventTriggeredDataGridWithWarningValidation = runFlowPage.GetComponentByID<SilverDynamicDataGrid>("cdfe2aae-3284-48a6-bd35-e6501d2ccd1a")
                                                                    .SetDataGridMode(DataGridMode.InlineEdit);

            //Data Grid with UseBreakPointRule set to false and warning type validation rule
            SilverDynamicDataGrid dataGridWithUseBreakPointRuleFalse_WarningValidation = runFlowPage.GetComponentByID<SilverDynamicDataGrid>("3238a387-8af1-48da-b3cf-9fb3f9d63366")
                                                                    .SetDataGridMode(DataGridMode.InlineEdit);

            // Data Grid with Evaluation Datatype set to 'On Flow Execution' and warning type validation rule
            SilverDynamicDataGrid dataGridWithOnFlow_WarningValidation = runFlowPage.GetComponentByID<SilverDynamicDataGrid>("3710a194-ab3e-433e-84cb-0a553c550d2b")
                                                                      .SetDataGridMode(DataGridMode.InlineEdit);

            //Event trigger button
            SilverEventButton eventButtonForWarning = runFlowPage.GetComponentByID<SilverEventButton>("5a577bd6-a835-47db-ad60-51dddd8eeb08");

            // Submit button
            SilverButton submitButtonForWarning = runFlowPage.GetComponentByID<SilverButton>("21245d66-9ff4-44dc-bf29-0b35bfbd1bff");

            // Setting culture to all data grid
            dataGridWithWarningValidationOnFormLoad.Culture = Culture;
            // The grids fetched after the submit are new page-model objects, so Culture is set on
            // each of them again.
            dataGridWithOnValueChangeTrigger_WarningValidation.Culture = Culture;
            eventTriggeredDataGridWithWarningValidation.Culture = Culture;
            dataGridWithUseBreakPointRuleFalse_WarningValidation.Culture = Culture;
            dataGridWithOnFlow_WarningValidation.Culture = Culture;

            #region Warning validation check with form load trigger on data grid and verify validation on selection changed event
            // Uses the same component ID as the fatal form-load grid, now expecting the warning
            // text on load.
            FrameworkUnitTestAssertion.Assert(dataGridWithWarningValidationOnFormLoad.HasValidationWithMessage("Warning validation rule gets broken on form load"),
                testIdentifierToLogValidityIssue + ": Warning validation not working, expected is validation is applied on form load on data grid.");

            // Same values as the fatal pass: 15 and 13 both meet the limit of 10.
            dataGridWithWarningValidationOnFormLoad.EditCellAndSetValueOnInlineEditGridMode(1, "Experience", typeof(int), "15", 0);
            dataGridWithWarningValidationOnFormLoad.EditCellAndSetValueOnInlineEditGridMode(2, "Experience", typeof(int), "13", 0);

            dataGridWithWarningValidationOnFormLoad.SelectRow(1);
            // Selecting row 1 fires the selection-changed evaluation; the assertion checks the
            // click landed before the clearing is awaited.
            FrameworkUnitTestAssertion.Assert(dataGridWithWarningValidationOnFormLoad.HasRowSelected(1), "Fail: First row of 'warningValidationOnFormLoad' is not selected");

            // Fails if the warning is still shown after the selection change has re-run the rule.
            FrameworkUnitTestAssertion.Assert(dataGridWithWarningValidationOnFormLoad.WaitUntilAllValidationsGone(),
                testIdentifierToLogValidityIssue + ": Warning validation still present after satisfying the rule, expected is validation have gone from data grid");
            #endregion

            #region Warning validation check with on value changed trigger on data grid and verify validation on value changed event
            // 5 is below 10, breaking the warning rule on value change as the matching fatal check
            // did.
            dataGridWithOnValueChangeTrigger_WarningValidation.EditCellAndSetValueOnInlineEditGridMode(1, "Experience", typeof(int), "5", 0);

            // Focus leaves the edited cell for the event button and is confirmed before the
            // message is awaited.
            eventButtonForWarning.SetFocus();
            FrameworkUnitTestAssertion.Assert(eventButtonForWarning.IsActiveWithWait(), "Unable to set focus on the event button");

            // Expects the warning text for the value-changed grid, not the fatal text used in the
            // first pass.
            FrameworkUnitTestAssertion.Assert(dataGridWithOnValueChangeTrigger_WarningValidation.HasValidationWithMessage("Warning Validation Rule Broken on value changed event"),
                testIdentifierToLogValidityIssue + ": Warning validation not working, expected is validation is applied on value changed event.");

            // Both rows are set to 15 so that neither one breaks the limit when the rule runs
            // again.
            dataGridWithOnValueChangeTrigger_WarningValidation.EditCellAndSetValueOnInlineEditGridMode(1, "Experience", typeof(int), "15", 0);
            dataGridWithOnValueChangeTrigger_WarningValidation.EditCellAndSetValueOnInlineEditGridMode(2, "Experience", typeof(int), "15", 0);

            FrameworkUnitTestAssertion.Assert(dataGridWithOnValueChangeTrigger_WarningValidation.WaitUntilAllValidationsGone(),
                testIdentifierToLogValidityIssue + ": Warning validation still present after satisfying the rule, expected is validation have gone from data grid on value changed event");
            #endregion

            #region Warning validation check with event triggered datagrid and verify validation on event fired
            // Unlike the fatal pass, which fired this grid's rule through a row-selection change,
            // the warning pass fires it by clicking the event button before any edit.
            eventButtonForWarning.Click();

            // Expected with the grid's starting data unchanged, so those rows must break the rule.
            FrameworkUnitTestAssertion.Assert(eventTriggeredDataGridWithWarningValidation.HasValidationWithMessage("Warning Validation Rule Broken by triggered on event button click"),
                testIdentifierToLogValidityIssue + ": Warning validation not working, expected is validation is applied on triggered event.");

            // Both rows go to 15, but nothing is asserted until the button is clicked again.
            eventTriggeredDataGridWithWarningValidation.EditCellAndSetValueOnInlineEditGridMode(1, "Experience", typeof(int), "15", 0);
            eventTriggeredDataGridWithWarningValidation.EditCellAndSetValueOnInlineEditGridMode(2, "Experience", typeof(int), "15", 0);

            // A second click runs the event rule again over the corrected values; the clearing is
            // checked only after it.
            eventButtonForWarning.Click();

            FrameworkUnitTestAssertion.Assert(eventTriggeredDataGridWithWarningValidation.WaitUntilAllValidationsGone(),
                testIdentifierToLogValidityIssue + ": Warning validation still present after satisfying the rule, expected is validation have gone from data grid on triggered event");
            #endregion

            #region Warning validation check with on flow execution datagrid
            // Only row 1's Address is edited; any city other than Mumbai breaks the rule named in
            // the expected message.
            dataGridWithOnFlow_WarningValidation.EditCellAndSetValueOnInlineEditGridMode(1, "Address", typeof(string), "Pune", 0);

            // Uses the same two-second wait as the fatal flow check.
            FrameworkUnitTestAssertion.Assert(dataGridWithOnFlow_WarningValidation.HasValidationWithMessage("All selected employees not lived in mumbai", new TimeSpan(0, 0, 2)),
                testIdentifierToLogValidityIssue + ": Warning validation not working, expected is validation is applied from flow.");

            // Setting row 1 to Mumbai is the only change made before the warning is expected to
            // clear.
            dataGridWithOnFlow_WarningValidation.EditCellAndSetValueOnInlineEditGridMode(1, "Address", typeof(string), "Mumbai", 0);

            // Fails if the flow-driven warning is still shown after row 1 has been corrected.
            FrameworkUnitTestAssertion.Assert(dataGridWithOnFlow_WarningValidation.WaitUntilAllValidationsGone(),
                testIdentifierToLogValidityIssue + ": Warning validation still present after satisfying the rule, expected is validation have gone from flow");
            #endregion

            #region Warning validation check when none of the above option is selected and verify validation on submit
            // As in the fatal pass, this grid's warning is checked only after a submit click.
            submitButtonForWarning.Click();
            FrameworkUnitTestAssertion.Assert(dataGridWithUseBreakPointRuleFalse_WarningValidation.HasValidationWithMessage(
                "Warning Validation Rule Broken at all outcome scenario"), "Warning validation not working, expected is validation is applied on  all outcomes by clicking on submit button");

            // Both rows go to 15 to satisfy the rule without another submit.
            dataGridWithUseBreakPointRuleFalse_WarningValidation.EditCellAndSetValueOnInlineEditGridMode(1, "Experience", typeof(int), "15", 0);
            dataGridWithUseBreakPointRuleFalse_WarningValidation.EditCellAndSetValueOnInlineEditGridMode(2, "Experience", typeof(int), "15", 0);

            // The final check of the method: the submit-triggered warning must clear once both
            // rows meet the limit.
            FrameworkUnitTestAssertion.Assert(dataGridWithUseBreakPointRuleFalse_WarningValidation.WaitUntilAllValidationsGone(),
                testIdentifierToLogValidityIssue + ": Warning validation still present after satisfying the rule, expected is validation have gone from data grid on value changed event");
            #endregion
        }
    }
}
