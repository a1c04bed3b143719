/*
 * Drives one browser session through a flow form to check validation on advanced data grids
 * switched to multiple-select mode. The first form holds five grids, each set up with a different
 * validation trigger: form load, selection change, a rule sourced from the flow, all outcomes, and
 * a required field. For each grid the test toggles rows with the multi-select icon, waits for the
 * selected-row count, then waits for the expected message to appear or for every validation to
 * clear. Submit clicks drive the outcome-time and required checks, and the required grid is also
 * emptied and refilled. A final submit moves to a second form where the same scenarios are
 * repeated for warning-level messages.
 */
using System;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using static JaltaTec.UnitTests.Web.PageModels.UI;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Form_Controls.List_Controls
{
    [TestFixture]
    public partial class SilverAdvancedDataGridTest : BaseUnitTest
    {
        /// <summary>
        /// Every assertion checks the state left by the step before it, so the order of clicks
        /// within each grid matters; state is awaited through MatchSelectedRowCountWithWait,
        /// HasValidationWithMessage with a timeout, and WaitUntilAllValidationsGone rather than
        /// read once.
        /// </summary>
        [Test]
        public void MultipleSelectModeValidationTest()
        {
            // All page work runs inside the delegate given to WebTestRunner.RunTest, which
            // supplies the driver; every grid, button and dialog below is built from that one
            // driver.
            WebTestRunner.RunTest(driver =>
            {
                // Opens the flow by its ID with the fixture's UserId and Password, then waits for
                // the portal spinner so the component lookups below run against a rendered form.
                var page = new RunFlowPage(driver, "fbee57c8-c613-11e8-9c48-902b34b3f4ae",UserId,Password);
                page.WaitForPortalSpinner();
                // Used only as the {0} argument of the failure messages, so each message names the
                // multiple-select scenario.
                const string SilverAdvancedDataGridModsAndValidations = "Multiple Select";
                // Submit button of the first form; it is clicked several times below, and those
                // clicks are what trigger outcome-time validation on the grids.
                var btnSubmitSilver = page.GetComponentByID<SilverButton>("21245d66-9ff4-44dc-bf29-0b35bfbd1bff");
                // Each grid is found by component ID and switched to MultipleSelect mode; the
                // chained SetDataGridMode call returns the object that the rest of the test reads
                // AdvancedGridView and Culture from.
                var onLoad = page.GetComponentByID<SilverAdvancedDataGrid>("a90cde38-4a87-45e9-bc66-6be10f72e0ce")
                    .SetDataGridMode(AdvancedDataGridMode.MultipleSelect);
                var onChange = page.GetComponentByID<SilverAdvancedDataGrid>("89fae211-923d-4089-be8d-d60143157e36")
                    .SetDataGridMode(AdvancedDataGridMode.MultipleSelect);
                var required = page.GetComponentByID<SilverAdvancedDataGrid>("26ffdd35-96af-47cc-889f-3f6926356ae1")
                    .SetDataGridMode(AdvancedDataGridMode.MultipleSelect);
                var allOutcome = page.GetComponentByID<SilverAdvancedDataGrid>("75e34a79-2834-4979-a904-a541164db601")
                    .SetDataGridMode(AdvancedDataGridMode.MultipleSelect);
                var errorRule = page.GetComponentByID<SilverAdvancedDataGrid>("7ed4b932-3f4a-4faa-8bf3-1175e298cb80")
                    .SetDataGridMode(AdvancedDataGridMode.MultipleSelect);
                // Each grid gets the fixture's Culture before any assertion reads it; the grids of
                // the second form get the same treatment.
                onLoad.Culture = Culture;
                onChange.Culture = Culture;
                required.Culture = Culture;
                allOutcome.Culture = Culture;
                errorRule.Culture = Culture;

                


                // These load checks come first so that a grid that never rendered fails here with
                // its own message instead of in a later click.
                FrameworkUnitTestAssertion.Assert(onLoad.AdvancedGridView.IsViewLoaded(),
                    "Advanced Data Grid as Multiple Select mode which shows validation on form load does not loaded with grid view");
                FrameworkUnitTestAssertion.Assert(onChange.AdvancedGridView.IsViewLoaded(),
                    "Advanced Data Grid as Multiple Select mode which shows validation on selection change trigger does not loaded with grid view");
                FrameworkUnitTestAssertion.Assert(required.AdvancedGridView.IsViewLoaded(),
                    "Advanced Data Grid as Multiple Select mode which has required validation does not loaded with grid view");
                FrameworkUnitTestAssertion.Assert(allOutcome.AdvancedGridView.IsViewLoaded(),
                    "Advanced Data Grid as Multiple Select mode which shows validation on all outcomes does not loaded with grid view");

                // The form-load rule is already broken when the page opens, so this check is
                // called without the five-second timeout that the checks after a click pass.
                FrameworkUnitTestAssertion.Assert(onLoad.HasValidationWithMessage("Validation rule gets broken on form load"),
                    "{0}: On form load, Fatal validation applied on data grid is not displayed", SilverAdvancedDataGridModsAndValidations);
                // Selecting one row satisfies the load rule.
                onLoad.AdvancedGridView.ClickOnMultiSelectIconFromRow();
                // The parameterless count check is paired with a message expecting one selected
                // row; GetSelectedRowsCount is evaluated as an argument before the assertion runs,
                // so the failure text shows the count at that moment, not after the wait.
                FrameworkUnitTestAssertion.Assert(onLoad.AdvancedGridView.MatchSelectedRowCountWithWait(), 
                    "Fail: Unable to select row when clicked on the icon. Expected selected row count: '1' and Actual selected row count: {0}", onLoad.AdvancedGridView.GetSelectedRowsCount());

                // The rule is re-evaluated on value change, so its clearing is waited for rather
                // than checked once.
                FrameworkUnitTestAssertion.Assert(onLoad.WaitUntilAllValidationsGone(),
                    "{0}: Fatal validation still present after satisfying the rule where rule gets triggers by 'Run On Value Change' event, expected is validation have gone from data grid", SilverAdvancedDataGridModsAndValidations);
                
                // The icon toggles, so clicking the same row again deselects it and the count must
                // drop back to 0.
                onLoad.AdvancedGridView.ClickOnMultiSelectIconFromRow();
                FrameworkUnitTestAssertion.Assert(onLoad.AdvancedGridView.MatchSelectedRowCountWithWait(0),
                    "Fail: Unable to de-select row when clicked on the icon. Expected selected row count: '0' and Actual selected row count: {0}", onLoad.AdvancedGridView.GetSelectedRowsCount());
                
                // With no row selected the load rule breaks again; the five-second timeout gives
                // the value-change evaluation time to redraw the message.
                FrameworkUnitTestAssertion.Assert(onLoad.HasValidationWithMessage("Validation rule gets broken on form load",TimeSpan.FromSeconds(5)),
                    "{0}: Fatal validation applied on data grid is not displayed after de-selecting the row when rule evaluates false where rule gets triggers by 'Run On Value Change' event",SilverAdvancedDataGridModsAndValidations);

                //multiple selection check
                onLoad.AdvancedGridView.ClickOnMultiSelectIconFromRow();
                // Together with the previous click this leaves two rows selected; the test relies
                // on the argument 2 reaching a different row than the parameterless call,
                // otherwise the count could not reach 2.
                onLoad.AdvancedGridView.ClickOnMultiSelectIconFromRow(2);

                // Two selected rows must still satisfy the rule, so the count of 2 is confirmed
                // before clearing is awaited.
                FrameworkUnitTestAssertion.Assert(onLoad.AdvancedGridView.MatchSelectedRowCountWithWait(2),
                    "Fail: Unable to select multiple row when clicked on the icon. Expected selected row count: '2' and Actual selected row count: {0}", 
                    onLoad.AdvancedGridView.GetSelectedRowsCount());


                FrameworkUnitTestAssertion.Assert(onLoad.WaitUntilAllValidationsGone(),
                    "{0}: Fatal validation still present after satisfying the rule where rule gets triggers by 'Run On Value Change' event when multiple valid rows were selected",SilverAdvancedDataGridModsAndValidations);



                // For the selection-change grid, the row reached with argument 1 breaks the rule
                // while the row the parameterless call reaches satisfies it; the test depends on
                // those two clicks landing on different rows.
                onChange.AdvancedGridView.ClickOnMultiSelectIconFromRow(1);
                FrameworkUnitTestAssertion.Assert(onChange.AdvancedGridView.MatchSelectedRowCountWithWait(),
                    "Fail: Unable to select row when clicked on the icon. Expected selected row count: '1' and Actual selected row count: {0}", onChange.AdvancedGridView.GetSelectedRowsCount());

                // Unlike the load grid, no message is expected before this click; it must appear
                // within five seconds of the selection change.
                FrameworkUnitTestAssertion.Assert(onChange.HasValidationWithMessage("Validation Rule Broken by selection change trigger",TimeSpan.FromSeconds(5)),
                    "{0}: Fatal validation applied on data grid is not displayed when rule evaluates false where rule gets triggers on 'Selction Change'",SilverAdvancedDataGridModsAndValidations);


                // Deselecting the breaking row first leaves the grid empty, so the later clear
                // check reflects only the valid row.
                onChange.AdvancedGridView.ClickOnMultiSelectIconFromRow(1);
                FrameworkUnitTestAssertion.Assert(onChange.AdvancedGridView.MatchSelectedRowCountWithWait(0),
                    "Fail: Unable to de-select row when clicked on the icon. Expected selected row count: '0' and Actual selected row count: {0}", onChange.AdvancedGridView.GetSelectedRowsCount());


                // Selecting the valid row alone should clear the selection-change rule.
                onChange.AdvancedGridView.ClickOnMultiSelectIconFromRow();
                FrameworkUnitTestAssertion.Assert(onChange.AdvancedGridView.MatchSelectedRowCountWithWait(),
                    "Fail: Unable to select row when clicked on the icon. Expected selected row count: '1' and Actual selected row count: {0}", onChange.AdvancedGridView.GetSelectedRowsCount());

                // Clearing is awaited because the message is removed only after the selection
                // change is evaluated.
                FrameworkUnitTestAssertion.Assert(onChange.WaitUntilAllValidationsGone(),
                    "{0}: Fatal validation still present after satisfying the rule where rule gets triggers on 'Selection Change' event",SilverAdvancedDataGridModsAndValidations);



                //source flow assertion
                errorRule.AdvancedGridView.ClickOnMultiSelectIconFromRow(1);
                // The flow-sourced rule follows the same break, deselect, select-valid pattern,
                // but its expected message is the short text Error.
                FrameworkUnitTestAssertion.Assert(errorRule.AdvancedGridView.MatchSelectedRowCountWithWait(),
                    "Fail: Unable to select row when clicked on the icon. Expected selected row count: '1' and Actual selected row count: {0}", errorRule.AdvancedGridView.GetSelectedRowsCount());
                FrameworkUnitTestAssertion.Assert(errorRule.HasValidationWithMessage("Error",TimeSpan.FromSeconds(5)),
                    "{0}: Fatal validation applied on data grid is not displayed when rule evaluates false where rule source is flow", SilverAdvancedDataGridModsAndValidations);

                // Deselecting returns the count to 0 before the valid row is picked.
                errorRule.AdvancedGridView.ClickOnMultiSelectIconFromRow(1);
                FrameworkUnitTestAssertion.Assert(errorRule.AdvancedGridView.MatchSelectedRowCountWithWait(0),
                    "Fail: Unable to de-select row when clicked on the icon. Expected selected row count: '0' and Actual selected row count: {0}", errorRule.AdvancedGridView.GetSelectedRowsCount());

                // The parameterless click picks the row that satisfies the flow-sourced rule.
                errorRule.AdvancedGridView.ClickOnMultiSelectIconFromRow();
                FrameworkUnitTestAssertion.Assert(errorRule.AdvancedGridView.MatchSelectedRowCountWithWait(),
                    "Fail: Unable to select row when clicked on the icon. Expected selected row count: '1' and Actual selected row count: {0}", errorRule.AdvancedGridView.GetSelectedRowsCount());

                // Waits for the flow-sourced message to be removed once the valid row is selected.
                FrameworkUnitTestAssertion.Assert(errorRule.WaitUntilAllValidationsGone(),
                    "{0}: Fatal validation still present after satisfying the rule where rule gets triggers on 'Selection Change' event where rule source is flow",SilverAdvancedDataGridModsAndValidations);


                // For the all-outcome grid, the message is looked for only after the submit click
                // below, since the outcome path is what evaluates this rule.
                allOutcome.AdvancedGridView.ClickOnMultiSelectIconFromRow(1);
                FrameworkUnitTestAssertion.Assert(allOutcome.AdvancedGridView.MatchSelectedRowCountWithWait(),
                    "Fail: Unable to select row when clicked on the icon. Expected selected row count: '1' and Actual selected row count: {0}", allOutcome.AdvancedGridView.GetSelectedRowsCount());


                // This submit is expected to keep the form on this page: the required grid still
                // has no selected row, and the steps below go on using the same grids.
                btnSubmitSilver.Click();
                // The five-second timeout covers the round trip of the submit before the message
                // is drawn.
                FrameworkUnitTestAssertion.Assert(allOutcome.HasValidationWithMessage("Validation Rule Broken at all outcome scenario", TimeSpan.FromSeconds(5)),
                    "{0}: Fatal validation applied on data grid is not displayed when rule evaluates false where rule gets triggers on outcome path", SilverAdvancedDataGridModsAndValidations);

                // Deselecting the breaking row leaves the grid empty before the valid row is
                // chosen.
                allOutcome.AdvancedGridView.ClickOnMultiSelectIconFromRow(1);
                FrameworkUnitTestAssertion.Assert(allOutcome.AdvancedGridView.MatchSelectedRowCountWithWait(0),
                    "Fail: Unable to de-select row when clicked on the icon. Expected selected row count: '0' and Actual selected row count: {0}", allOutcome.AdvancedGridView.GetSelectedRowsCount());

                // The parameterless click selects the row that satisfies the all-outcome rule.
                allOutcome.AdvancedGridView.ClickOnMultiSelectIconFromRow();
                FrameworkUnitTestAssertion.Assert(allOutcome.AdvancedGridView.MatchSelectedRowCountWithWait(),
                    "Fail: Unable to select row when clicked on the icon. Expected selected row count: '1' and Actual selected row count: {0}", allOutcome.AdvancedGridView.GetSelectedRowsCount());

                // A second submit with the valid row selected re-runs the outcome rule, and its
                // message must now clear.
                btnSubmitSilver.Click();
                FrameworkUnitTestAssertion.Assert(allOutcome.WaitUntilAllValidationsGone(),
                    "{0}: Fatal validation still present after satisfying the rule where rule gets trigger when clicked on outcome path",SilverAdvancedDataGridModsAndValidations);
                

                //required validation
                FrameworkUnitTestAssertion.Assert(required.AdvancedGridView.MatchSelectedRowCountWithWait(0),
                    "Fail:Expected no row should be selected o form load, but row is selected. Expected selected row count: '0' and Actual selected row count: {0}", required.AdvancedGridView.GetSelectedRowsCount());

                // With no row selected in the required grid, submitting must produce the required
                // message naming the output field.
                btnSubmitSilver.Click();
                FrameworkUnitTestAssertion.Assert(required.HasValidationWithMessage("'requiredValidationOutput' must be specified",TimeSpan.FromSeconds(5)),
                    "{0}: Required validation applied on data grid is not displayed when clicked on outcome path when no row is selected", SilverAdvancedDataGridModsAndValidations);

                // Selecting one row satisfies the required rule, and the message is expected to
                // clear without another submit.
                required.AdvancedGridView.ClickOnMultiSelectIconFromRow(1);
                FrameworkUnitTestAssertion.Assert(required.AdvancedGridView.MatchSelectedRowCountWithWait(),
                    "Fail: Unable to select row when clicked on the icon. Expected selected row count: '1' and Actual selected row count: {0}", required.AdvancedGridView.GetSelectedRowsCount());

                FrameworkUnitTestAssertion.Assert(required.WaitUntilAllValidationsGone(),
                        "{0}: Required validation still present on the grid even after selecting a row",SilverAdvancedDataGridModsAndValidations);

               
                // edge case -- : select all row from grid and delete all row, check count must be zero after that required validation must  appear
                var buttonAdd = page.GetComponentByID<SilverDynamicDataGridAddButton>("67101cc3-9bff-4957-8bde-7a637b67c5e7");
                // The add and remove buttons act on the required grid's rows and are used to check
                // the case where the grid holds no data at all.
                var buttonRemove = page.GetComponentByID<SilverDynamicDataGridRemoveButton>("3c28940d-8497-44cf-a3ab-dc559612527e");

                // Selecting every row before removing empties the grid; HasNoDataWithWait, given
                // 5, waits for the empty state so the submit below runs against a grid with zero
                // rows.
                required.AdvancedGridView.SelectAllRows();
                buttonRemove.Click();
                FrameworkUnitTestAssertion.Assert(required.AdvancedGridView.HasNoDataWithWait(5),
                    "Fail: "); 

                // With zero rows nothing can be selected, so the required message must return on
                // submit.
                btnSubmitSilver.Click();
                FrameworkUnitTestAssertion.Assert(required.HasValidationWithMessage("'requiredValidationOutput' must be specified",TimeSpan.FromSeconds(5)),
                    "{0}: Required validation applied on data grid is not displayed when clicked on outcome path when no row is selected", SilverAdvancedDataGridModsAndValidations);

                // Clicking add opens a property-grid dialog titled Add; its Address and FullName
                // string editors are found by data label and filled before the values are
                // submitted as a new row.
                buttonAdd.Click();
                PropertyGridDialog dialogBox = new PropertyGridDialog(page, "Add");
                dialogBox.PropertyGrid.GetEditorByDataLabel<StringEditor>("Address").Text = "Delhi";
                dialogBox.PropertyGrid.GetEditorByDataLabel<StringEditor>("FullName").Text = "Alex Morgan";
                dialogBox.SubmitValueOnPropertyGrid();
                // Waiting for the grid's spinner lets the new row render before validation is
                // checked.
                required.AdvancedGridView.WaitUntilSpinnerGone();

                // No selection click happens between the add and this check, so the test relies on
                // adding the row to clear the required validation by itself.
                FrameworkUnitTestAssertion.Assert(required.WaitUntilAllValidationsGone(),
                    "{0}: Required validation still present on the grid even after selecting a row",SilverAdvancedDataGridModsAndValidations);


                // This submit is meant to leave the page, since each earlier grid check ended with
                // its validations cleared; WaitForFormSubmit waits for the next form before its
                // components are looked up.
                btnSubmitSilver.Click();
                page.WaitForFormSubmit();
                // Four grids of the second form are looked up the same way and switched to
                // MultipleSelect mode; this form carries no required grid.
                var styleLoad = page.GetComponentByID<SilverAdvancedDataGrid>("a728d1b6-632f-4fe8-8297-5fc7ade25b67").SetDataGridMode(AdvancedDataGridMode.MultipleSelect);
                var styleChange = page.GetComponentByID<SilverAdvancedDataGrid>("2d72f1d4-87ea-499c-bdf9-c9f55b50611e").SetDataGridMode(AdvancedDataGridMode.MultipleSelect);
                var styleError = page.GetComponentByID<SilverAdvancedDataGrid>("a772c9d3-9f93-4e5f-9888-883cdafa8729").SetDataGridMode(AdvancedDataGridMode.MultipleSelect);
                var styleAll = page.GetComponentByID<SilverAdvancedDataGrid>("5d44aff8-36c1-4063-969a-de36b77dc9f9").SetDataGridMode(AdvancedDataGridMode.MultipleSelect);
                // Fetched again from the new form with the same ID as btnSubmitSilver, and used
                // for the outcome clicks below instead of the earlier reference.
                var submitSilver = page.GetComponentByID<SilverButton>("21245d66-9ff4-44dc-bf29-0b35bfbd1bff");

                styleLoad.Culture = Culture;
                styleChange.Culture = Culture;
                styleError.Culture = Culture;
                styleAll.Culture = Culture;

                // Load checks for the second form, run before any clicks for the same reason as on
                // the first.
                FrameworkUnitTestAssertion.Assert(styleLoad.AdvancedGridView.IsViewLoaded(),
                    "Advanced Data Grid as Multiple Select mode which shows validation on form load does not loaded with grid view");
                FrameworkUnitTestAssertion.Assert(styleChange.AdvancedGridView.IsViewLoaded(),
                    "Advanced Data Grid as Multiple Select mode which shows validation on selection change trigger does not loaded with grid view");
                FrameworkUnitTestAssertion.Assert(styleError.AdvancedGridView.IsViewLoaded(),
                    "Advanced Data Grid as Multiple Select mode which has required validation does not loaded with grid view");
                FrameworkUnitTestAssertion.Assert(styleAll.AdvancedGridView.IsViewLoaded(),
                    "Advanced Data Grid as Multiple Select mode which shows validation on all outcomes does not loaded with grid view");


                // Warning rules are expected to appear and clear the same way as the fatal ones;
                // only the message texts differ.
                FrameworkUnitTestAssertion.Assert(styleLoad.HasValidationWithMessage("Warning validation rule gets broken on form load"),
                    "{0}: On form load, Warning validation applied on data grid is not displayed", SilverAdvancedDataGridModsAndValidations);
                styleLoad.AdvancedGridView.ClickOnMultiSelectIconFromRow();
                // As above, the failure text's count is taken before the wait runs.
                FrameworkUnitTestAssertion.Assert(styleLoad.AdvancedGridView.MatchSelectedRowCountWithWait(),
                    "Fail: Unable to select row when clicked on the icon. Expected selected row count: '1' and Actual selected row count: {0}", styleLoad.AdvancedGridView.GetSelectedRowsCount());

                // Selecting one row should clear the warning load rule.
                FrameworkUnitTestAssertion.Assert(styleLoad.WaitUntilAllValidationsGone(),
                    "{0}: Warning validation still present after satisfying the rule where rule gets triggers by 'Run On Value Change' event",SilverAdvancedDataGridModsAndValidations);

                
                // Second click on the same row deselects it, returning the count to 0.
                styleLoad.AdvancedGridView.ClickOnMultiSelectIconFromRow();
                FrameworkUnitTestAssertion.Assert(styleLoad.AdvancedGridView.MatchSelectedRowCountWithWait(0),
                    "Fail: Unable to de-select row when clicked on the icon. Expected selected row count: '0' and Actual selected row count: {0}", styleLoad.AdvancedGridView.GetSelectedRowsCount());
                
                // With no row selected the warning returns; five seconds are allowed for the
                // value-change evaluation.
                FrameworkUnitTestAssertion.Assert(styleLoad.HasValidationWithMessage("Warning validation rule gets broken on form load",TimeSpan.FromSeconds(5)),
                    "{0}: Warning validation applied on data grid is not displayed after de-selecting the row when rule evaluates false where rule gets triggers by 'Run On Value Change' event",SilverAdvancedDataGridModsAndValidations);

                //multiple selection check
                styleLoad.AdvancedGridView.ClickOnMultiSelectIconFromRow();
                // Adds a second row to the selection, which must still satisfy the warning rule.
                styleLoad.AdvancedGridView.ClickOnMultiSelectIconFromRow(2);
                // Two rows must be selected before clearing is awaited.
                FrameworkUnitTestAssertion.Assert(styleLoad.AdvancedGridView.MatchSelectedRowCountWithWait(2),
                    "Fail: Unable to select multiple row when clicked on the icon. Expected selected row count: '2' and Actual selected row count: {0}", 
                    styleLoad.AdvancedGridView.GetSelectedRowsCount());


                // Clearing with two selected rows shows the warning rule accepts more than one
                // row.
                FrameworkUnitTestAssertion.Assert(styleLoad.WaitUntilAllValidationsGone(),
                    "{0}: Warning validation still present after satisfying the rule where rule gets triggers by 'Run On Value Change' event when multiple valid rows were selected",SilverAdvancedDataGridModsAndValidations);

                // As on the first form, the row reached with argument 1 breaks the
                // selection-change rule.
                styleChange.AdvancedGridView.ClickOnMultiSelectIconFromRow(1);
                FrameworkUnitTestAssertion.Assert(styleChange.AdvancedGridView.MatchSelectedRowCountWithWait(),
                    "Fail: Unable to select row when clicked on the icon. Expected selected row count: '1' and Actual selected row count: {0}", styleChange.AdvancedGridView.GetSelectedRowsCount());

                // The warning must appear within five seconds of the selection change.
                FrameworkUnitTestAssertion.Assert(styleChange.HasValidationWithMessage("Warning Validation Rule Broken By Selection Change Triggered", TimeSpan.FromSeconds(5)),
                    "{0}: Warning validation applied on data grid is not displayed when rule evaluates false where rule gets triggers on 'Selction Change' event",SilverAdvancedDataGridModsAndValidations);

                
                // Deselecting the breaking row empties the grid before the valid row is chosen.
                styleChange.AdvancedGridView.ClickOnMultiSelectIconFromRow(1);
                FrameworkUnitTestAssertion.Assert(styleChange.AdvancedGridView.MatchSelectedRowCountWithWait(0),
                    "Fail: Unable to de-select row when clicked on the icon. Expected selected row count: '0' and Actual selected row count: {0}", styleChange.AdvancedGridView.GetSelectedRowsCount());


                // The parameterless click selects the row that satisfies the warning rule.
                styleChange.AdvancedGridView.ClickOnMultiSelectIconFromRow();
                FrameworkUnitTestAssertion.Assert(styleChange.AdvancedGridView.MatchSelectedRowCountWithWait(),
                    "Fail: Unable to select row when clicked on the icon. Expected selected row count: '1' and Actual selected row count: {0}", styleChange.AdvancedGridView.GetSelectedRowsCount());

                // The warning must clear once only the valid row is selected.
                FrameworkUnitTestAssertion.Assert(styleChange.WaitUntilAllValidationsGone(),
                    "{0}: Warning validation still present after satisfying the rule where rule gets triggers on 'Selection Change' event",SilverAdvancedDataGridModsAndValidations);



                
                // Selects the row that breaks the all-outcome warning rule before the submit
                // evaluates it.
                styleAll.AdvancedGridView.ClickOnMultiSelectIconFromRow(1);
                FrameworkUnitTestAssertion.Assert(styleAll.AdvancedGridView.MatchSelectedRowCountWithWait(),
                    "Fail: Unable to select row when clicked on the icon. Expected selected row count: '1' and Actual selected row count: {0}", styleAll.AdvancedGridView.GetSelectedRowsCount());

                // The submit click is what triggers the all-outcome warning, so the message check
                // follows it.
                submitSilver.Click();
                FrameworkUnitTestAssertion.Assert(styleAll.HasValidationWithMessage("Warning Validation Rule Broken at all outcome scenario", TimeSpan.FromSeconds(5)),
                    "{0}: Warning validation applied on data grid is not displayed when rule evaluates false where rule gets triggers on outcome path", SilverAdvancedDataGridModsAndValidations);

                // Deselecting leaves the grid empty before the valid row is picked.
                styleAll.AdvancedGridView.ClickOnMultiSelectIconFromRow(1);
                FrameworkUnitTestAssertion.Assert(styleAll.AdvancedGridView.MatchSelectedRowCountWithWait(0),
                    "Fail: Unable to de-select row when clicked on the icon. Expected selected row count: '0' and Actual selected row count: {0}", styleAll.AdvancedGridView.GetSelectedRowsCount());

                // The parameterless click selects the row that satisfies the all-outcome warning
                // rule.
                styleAll.AdvancedGridView.ClickOnMultiSelectIconFromRow();
                FrameworkUnitTestAssertion.Assert(styleAll.AdvancedGridView.MatchSelectedRowCountWithWait(),
                    "Fail: Unable to select row when clicked on the icon. Expected selected row count: '1' and Actual selected row count: {0}", styleAll.AdvancedGridView.GetSelectedRowsCount());

                // Submitting again with the valid row selected re-runs the outcome rule, and the
                // warning must clear.
                submitSilver.Click();
                FrameworkUnitTestAssertion.Assert(styleAll.WaitUntilAllValidationsGone(),
                    "{0}: Warning validation still present after satisfying the rule where rule gets trigger when clicked on outcome path",SilverAdvancedDataGridModsAndValidations);

            });
        }
    }

}
