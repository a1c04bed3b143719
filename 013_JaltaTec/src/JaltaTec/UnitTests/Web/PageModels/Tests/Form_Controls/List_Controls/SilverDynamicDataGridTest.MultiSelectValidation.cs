using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using JaltaTec.UnitTests.Web.PageModels.Controls;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Form_Controls.List_Controls
{
    public partial class SilverDynamicDataGridTest : BaseUnitTest
    {
        /// <summary>
        /// Open valdation test case with warning rule and fatal rule in datagrid
        /// Validation rule should be applied on form load, selecting/removing rows in selection
        /// Validation rule should be applied and remove on selecting multiple rows
        /// Validation rule should be work fine on EventButton
        /// Validation rule should be work fine on submit button
        /// </summary>
        private void MultiSelectModeValidationRule(RunFlowPage runFlowPage)
        {
            // Put in front of the failure messages so a failing assertion names the grid mode.
            string multiSelectMode = "Multi Select";
            // SetDataGridMode is chained on each lookup so that row selection calls behave in
            // multi-select mode for all five grids used in the fatal section.
            var multiSelectModeValidationDataGrid = runFlowPage.GetComponentByID<SilverDynamicDataGrid>("5b52b8e1-1e5f-4a7f-85c0-7b77aa52f930").SetDataGridMode(DataGridMode.MultipleSelect);
            var multiSelectModeValidationChangedDataGrid = runFlowPage.GetComponentByID<SilverDynamicDataGrid>("f8ce784d-eac2-4f8d-b704-8ad59b37d651").SetDataGridMode(DataGridMode.MultipleSelect);
            var multiSelectModeValidationEventBtnDataGrid = runFlowPage.GetComponentByID<SilverDynamicDataGrid>("cdfe2aae-3284-48a6-bd35-e6501d2ccd1a").SetDataGridMode(DataGridMode.MultipleSelect);
            var multiSelectModeValidationRequiredDataGrid = runFlowPage.GetComponentByID<SilverDynamicDataGrid>("ff1d360b-49c1-47fe-b0a5-598dcad792ef").SetDataGridMode(DataGridMode.MultipleSelect);
            var multiSelectModeValidationOnButtonClick = runFlowPage.GetComponentByID<SilverDynamicDataGrid>("3238a387-8af1-48da-b3cf-9fb3f9d63366").SetDataGridMode(DataGridMode.MultipleSelect);
            // Culture is set on every grid before it is used, so each grid must be given it before
            // any message lookup.
            multiSelectModeValidationDataGrid.Culture = Culture;
            multiSelectModeValidationChangedDataGrid.Culture = Culture;
            multiSelectModeValidationEventBtnDataGrid.Culture = Culture;
            multiSelectModeValidationRequiredDataGrid.Culture = Culture;
            multiSelectModeValidationOnButtonClick.Culture = Culture;

            var eventButton = runFlowPage.GetComponentByID<SilverEventButton>("5a577bd6-a835-47db-ad60-51dddd8eeb08");
            var btnSubmit = runFlowPage.GetComponentByID<SilverButton>("21245d66-9ff4-44dc-bf29-0b35bfbd1bff");

            //  --- 'fatal validation' on form load => datagrid in fatal validation with no selection ( dep. on num of rows in SilverDynamicDataGrid to be greater than 1) ---
            FrameworkUnitTestAssertion.Assert(multiSelectModeValidationDataGrid.HasValidationWithMessage("Validation rule gets broken on form load"), $"{multiSelectMode}: Fatal validation not working, expected is validation is applied on form load on data grid.");
            //  --- fatal validation should be gone from data grid after selecting rows ---
            multiSelectModeValidationDataGrid.SelectMultipleRows(1, 4);
            // The wait is used instead of an immediate check, because clearing is only observed
            // after the selection change has been handled.
            FrameworkUnitTestAssertion.Assert(multiSelectModeValidationDataGrid.WaitUntilAllValidationsGone(), $"{multiSelectMode}: Fatal validation still present on data grid after satisfying the rule, expected is validation have gone from data grid");


            //  --- 'fatal validation' on selection change event => datagrid in fatal validation ( depenpendent on parameter 'On Select' beign set to true) ---
            multiSelectModeValidationChangedDataGrid.SelectMultipleRows(2, 3);
            FrameworkUnitTestAssertion.Assert(multiSelectModeValidationChangedDataGrid.HasValidationWithMessage("Validation Rule Broken on value changed event"), $"{multiSelectMode}: Fatal validation not working, expected is validation is applied on value changed event.");
            //  --- fatal validation should be gone from data grid after selecting rows ---
            multiSelectModeValidationChangedDataGrid.DeselectMultipleRows(2, 3);
            multiSelectModeValidationChangedDataGrid.SelectMultipleRows(1, 4);
            FrameworkUnitTestAssertion.Assert(multiSelectModeValidationChangedDataGrid.WaitUntilAllValidationsGone(), $"{multiSelectMode}: Fatal validation still present on data grid after satisfying the rule, expected is validation have gone from data grid on value changed event");


            //  --- 'fatal validation' on Event Buttons => datagrid in fatal validation ( depenpendent on paramtere 'Trigger Validation Events' beign set to desired result[OnEventButtonExecution]) ---
            multiSelectModeValidationEventBtnDataGrid.SelectMultipleRows(1, 2);
            // The first selection of rows 1 to 2 is not what breaks this rule; the click is what
            // triggers validation, so the message is asserted only after it.
            eventButton.Click();
            FrameworkUnitTestAssertion.Assert(multiSelectModeValidationEventBtnDataGrid.HasValidationWithMessage("Validation Rule Broken by triggered on event button click"), $"{multiSelectMode}: Fatal validation not working, expected is validation is applied on triggered event.");
            //  --- fatal validation should be gone from data grid after selecting rows ---
            multiSelectModeValidationEventBtnDataGrid.DeselectMultipleRows(1, 2);
            multiSelectModeValidationEventBtnDataGrid.SelectMultipleRows(1, 4);
            eventButton.Click();
            FrameworkUnitTestAssertion.Assert(multiSelectModeValidationEventBtnDataGrid.WaitUntilAllValidationsGone(), $"{multiSelectMode}: Fatal validation still present on data grid after satisfying the rule, expected is validation have gone from data grid on triggered event");


            //  --- 'fatal validation' with required and resolution => datagrid in fatal validation ( depenpendent on paramtere 'Trigger Validation Events' 
            //                                                                                                                          beign set to desired result[BeforeListLoadComplete, OnSelectionChangeComplete,OnSelectionChange]) ---
            multiSelectModeValidationOnButtonClick.SelectMultipleRows(2, 3);
            // One submit is checked against two grids at once: the required grid, which has no
            // selection yet, and the grid just given rows 2 to 3, so both validations must appear
            // from this single click.
            btnSubmit.Click();
            FrameworkUnitTestAssertion.Assert(multiSelectModeValidationRequiredDataGrid.HasRequiredValidation("requiredValidationop"), "Required valiadtion not working on data grid with multi select mode");
            FrameworkUnitTestAssertion.Assert(multiSelectModeValidationOnButtonClick.HasValidationWithMessage("Validation Rule Broken at all outcome scenario"), "Fatal validation not working, expected is validation is applied on  all outcomes by clicking on submit button");
            // Selecting rows in the required grid alone does not clear it here; the submit that
            // follows is what re-runs validation before the wait for it to clear.
            multiSelectModeValidationRequiredDataGrid.SelectMultipleRows(1, 4);
            btnSubmit.Click();
            //  --- fatal validation/required validation should be present on data grid to be removed after selecting row ---
            FrameworkUnitTestAssertion.Assert(multiSelectModeValidationRequiredDataGrid.WaitUntilAllValidationsGone(), $"{multiSelectMode}: Required validation still present on data grid, expected is validation have gone from data grid after click on submit button");
            // Rows 2 to 3 are deselected before 1 to 4 are selected, so the test goes by which
            // rows end up selected and never depends on whether SelectMultipleRows adds to or
            // replaces the current selection.
            multiSelectModeValidationOnButtonClick.DeselectMultipleRows(2, 3);
            multiSelectModeValidationOnButtonClick.SelectMultipleRows(1, 4);
            FrameworkUnitTestAssertion.Assert(multiSelectModeValidationOnButtonClick.WaitUntilAllValidationsGone(), $"{multiSelectMode}: Fatal validation still present on data grid after satisfying the rule, expected is validation have gone on all outcomes after click on submit button");
            // This submit should only go through because both grids checked above are now clear of
            // validation.
            btnSubmit.Click();
            // Everything after this point runs against the form shown once the submit goes
            // through, so it must follow the last submit of the fatal section, which is only
            // reached once every fatal validation is gone.
            runFlowPage.WaitForFormSubmit();
            // The label is fetched but not used by any later step.
            var label = runFlowPage.GetComponentByID<SilverLabel>("a60823b3-ff9e-4036-b9f5-d3af23be5372");

            // After the submit the page is a new form, so every component is fetched again by ID;
            // the IDs match the fatal step's grids, which implies the next form reuses the same
            // component IDs, and handles taken before the submit are not reused.
            var warningValidationDataGrid = runFlowPage.GetComponentByID<SilverDynamicDataGrid>("5b52b8e1-1e5f-4a7f-85c0-7b77aa52f930").SetDataGridMode(DataGridMode.MultipleSelect);
            var warningValidationChangedDataGrid = runFlowPage.GetComponentByID<SilverDynamicDataGrid>("f8ce784d-eac2-4f8d-b704-8ad59b37d651").SetDataGridMode(DataGridMode.MultipleSelect);
            var warningValidationEventBtnDataGrid = runFlowPage.GetComponentByID<SilverDynamicDataGrid>("cdfe2aae-3284-48a6-bd35-e6501d2ccd1a").SetDataGridMode(DataGridMode.MultipleSelect);
            var warningValidationOnButtonClick = runFlowPage.GetComponentByID<SilverDynamicDataGrid>("3238a387-8af1-48da-b3cf-9fb3f9d63366").SetDataGridMode(DataGridMode.MultipleSelect);
            var warningEventButton = runFlowPage.GetComponentByID<SilverEventButton>("5a577bd6-a835-47db-ad60-51dddd8eeb08");
            var warningBtnSubmit = runFlowPage.GetComponentByID<SilverButton>("21245d66-9ff4-44dc-bf29-0b35bfbd1bff");
            warningValidationDataGrid.Culture = Culture;
            warningValidationChangedDataGrid.Culture = Culture;
            warningValidationEventBtnDataGrid.Culture = Culture;
            warningValidationOnButtonClick.Culture = Culture;

            //  --- 'warning validation' on form load ---
            FrameworkUnitTestAssertion.Assert(warningValidationDataGrid.HasValidationWithMessage("Warning validation rule gets broken on form load"), $"{multiSelectMode}: Warning validation not working, expected is validation is applied on form load on data grid.");
            // Selecting rows 1 to 4 satisfies the warning rule in the same way as the fatal rule.
            warningValidationDataGrid.SelectMultipleRows(1, 4);
            FrameworkUnitTestAssertion.Assert(warningValidationDataGrid.WaitUntilAllValidationsGone(), $"{multiSelectMode}: Warning validation still present on data grid after satisfying the rule, expected is validation have gone from data grid");


            //  --- 'warning validation' on selection change event ---
            warningValidationChangedDataGrid.SelectMultipleRows(2, 3);
            FrameworkUnitTestAssertion.Assert(warningValidationChangedDataGrid.HasValidationWithMessage("Warning Validation Rule Broken on value changed event"), $"{multiSelectMode}: Warning validation not working, expected is validation is applied on value changed event.");
            // Same deselect-then-select order as the fatal step, so only rows 1 to 4 stay
            // selected.
            warningValidationChangedDataGrid.DeselectMultipleRows(2, 3);
            warningValidationChangedDataGrid.SelectMultipleRows(1, 4);
            FrameworkUnitTestAssertion.Assert(warningValidationChangedDataGrid.WaitUntilAllValidationsGone(), $"{multiSelectMode}: Warning validation still present on data grid after satisfying the rule, expected is validation have gone from data grid on value changed event");


            //  --- 'warning validation' on Event Buttons ---
            warningValidationEventBtnDataGrid.SelectMultipleRows(1, 2);
            // The warning grid for the event button is checked only after the click, since its
            // rule is tied to event button execution.
            warningEventButton.Click();
            FrameworkUnitTestAssertion.Assert(warningValidationEventBtnDataGrid.HasValidationWithMessage("Warning Validation Rule Broken by triggered on event button click"), $"{multiSelectMode}: Warning validation not working, expected is validation is applied on triggered event.");
            warningValidationEventBtnDataGrid.DeselectMultipleRows(1, 2);
            warningValidationEventBtnDataGrid.SelectMultipleRows(1, 4);
            // As in the fatal step, the event button is clicked again here before waiting, so the
            // warning rule is judged again on the new selection.
            warningEventButton.Click();
            FrameworkUnitTestAssertion.Assert(warningValidationEventBtnDataGrid.WaitUntilAllValidationsGone(), $"{multiSelectMode}: Warning validation still present on data grid after satisfying the rule, expected is validation have gone from data grid on triggered event");


            //  --- 'warning validation' on submit button ---
            warningValidationOnButtonClick.SelectMultipleRows(2, 3);
            // Here the warning grid is checked after submit, showing that a warning comes up on
            // the submit path as well.
            warningBtnSubmit.Click();
            FrameworkUnitTestAssertion.Assert(warningValidationOnButtonClick.HasValidationWithMessage("Warning Validation Rule Broken at all outcome scenario"), "Warning validation not working, expected is validation is applied on  all outcomes by clicking on submit button");
            warningValidationOnButtonClick.DeselectMultipleRows(2, 3);
            warningValidationOnButtonClick.SelectMultipleRows(1, 4);
            // A second submit re-runs validation on the new selection; the page is not checked for
            // a new form after it.
            warningBtnSubmit.Click();
            FrameworkUnitTestAssertion.Assert(warningValidationOnButtonClick.WaitUntilAllValidationsGone(), $"{multiSelectMode}: Warning validation still present on data grid after satisfying the rule, expected is validation have gone on all outcomes after click on submit button");
        }
    }
}
