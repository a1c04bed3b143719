/*
 * Runs two browser tests of the advanced data grid with every grid switched to OutputAll mode. The
 * first test opens a flow page with the fixture's credentials and looks up each grid and button by
 * component id. On each grid it checks that a broken validation rule shows its message, then
 * changes the row selection or clicks the outcome button and waits for the message to clear. The
 * first pass checks fatal rules and a required grid that needs an added row before the form
 * submits; the second pass, on the page shown after the submit, repeats the checks for warning
 * rules. The second test checks selection, add and remove behaviour between a parent grid and a
 * child grid.
 */
using System;
using NUnit.Framework;
using OpenQA.Selenium;
using OpenQA.Selenium.Interactions;
using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using System.Collections.Generic;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Form_Controls.List_Controls
{
    [TestFixture]
    public partial class SilverAdvancedDataGridTest : BaseUnitTest
    {
        // the following properties are templated with their defaults
        // since tests are commonly run inside a parent master unit test; flipping these will override the parent test's settings during execution
        [Test]
        public void OutputAllModeValidationTest()
        {
            // All steps run inside the lambda given to WebTestRunner.RunTest, which supplies the
            // Selenium driver; every page object below is built from that driver.
            WebTestRunner.RunTest(driver =>
            {
                // The first argument after the driver is the flow id to open, followed by the
                // fixture's UserId and Password; RowSelectionTest builds its page without
                // credentials.
                RunFlowPage formPage = new RunFlowPage(driver, "c2579715-b66f-11e8-9c40-902b34b3f4ae", UserId, Password);
                // Components are only looked up after the portal spinner is waited on, so the
                // later lookups run against a page that has finished loading.
                formPage.WaitForPortalSpinner();
                // The value is used only as a prefix on failure messages, so a failure shows which
                // grid mode was under test.
                String outputModeValidationOnDataGridFormLoad = "OutputAll";

                // The same button id is looked up again after the form submits, because the first
                // reference belongs to the page that was replaced.
                SilverButton outcomeButton = formPage.GetComponentByID<SilverButton>("21245d66-9ff4-44dc-bf29-0b35bfbd1bff");
                // SetDataGridMode returns the grid it was called on, so each variable holds a grid
                // already set to OutputAll before any assertion reads it.
                SilverAdvancedDataGrid dataGridValidationOnFormLoad = formPage.GetComponentByID<SilverAdvancedDataGrid>("0199a3c3-4416-48d6-bd68-69c83f431e14").SetDataGridMode(AdvancedDataGridMode.OutputAll);
                SilverAdvancedDataGrid dataGridValidationOnChangeOfRow = formPage.GetComponentByID<SilverAdvancedDataGrid>("3ac26a8b-4311-481d-ae27-918f3313cae7").SetDataGridMode(AdvancedDataGridMode.OutputAll);
                SilverAdvancedDataGrid dataGridRequiredValidation = formPage.GetComponentByID<SilverAdvancedDataGrid>("e00ca6a0-cc29-469b-80be-be1c0fba14af").SetDataGridMode(AdvancedDataGridMode.OutputAll);
                SilverAdvancedDataGrid dataGridValidationOnOutcome = formPage.GetComponentByID<SilverAdvancedDataGrid>("11b51cef-e996-4e26-84af-e5a0bb249d99").SetDataGridMode(AdvancedDataGridMode.OutputAll);
                SilverAdvancedDataGrid dataGridValidationOnFlowSource = formPage.GetComponentByID<SilverAdvancedDataGrid>("a060cd04-8301-4dd7-8b3c-a0d5c068f3ea").SetDataGridMode(AdvancedDataGridMode.OutputAll);
                // This add button feeds rows into the required-validation grid; it is clicked only
                // after the required message has been confirmed.
                SilverDynamicDataGridAddButton addRowButtonDataGridRequiredValidation = formPage.GetComponentByID<SilverDynamicDataGridAddButton>("731e34f5-77b4-4b3d-9ceb-ec2a9e2549f9");

                // Each grid gets the fixture's Culture before any assertion reads from it.
                dataGridValidationOnFormLoad.Culture = Culture;
                dataGridValidationOnChangeOfRow.Culture = Culture;
                dataGridRequiredValidation.Culture = Culture;
                dataGridValidationOnOutcome.Culture = Culture;
                dataGridValidationOnFlowSource.Culture = Culture;

                // Validations on form validation on all outputs 
                FrameworkUnitTestAssertion.Assert(dataGridValidationOnFormLoad.AdvancedGridView.IsViewLoaded(), "Advanced Data Grid with validation on form load does not loaded with grid view");
                // Every grid must report a loaded view before its validations are checked, so a
                // failure here points to rendering rather than to rule logic.
                FrameworkUnitTestAssertion.Assert(dataGridValidationOnChangeOfRow.AdvancedGridView.IsViewLoaded(), "Advanced Data Grid which triggers rule on selection change does not loaded with grid view");
                FrameworkUnitTestAssertion.Assert(dataGridRequiredValidation.AdvancedGridView.IsViewLoaded(), "Advanced Data Grid which has required validation does not loaded with grid view");
                FrameworkUnitTestAssertion.Assert(dataGridValidationOnOutcome.AdvancedGridView.IsViewLoaded(), "Advanced Data Grid which triggers rule on outcome does not loaded with grid view");
                FrameworkUnitTestAssertion.Assert(dataGridValidationOnFlowSource.AdvancedGridView.IsViewLoaded(), "Advanced Data Grid which uses rule source as flow does not loaded with grid view");
                // The required grid must show nothing on load; its required message is only
                // expected later, after the outcome button has been clicked.
                FrameworkUnitTestAssertion.Assert(!dataGridRequiredValidation.HasValidations(), outputModeValidationOnDataGridFormLoad + ": Required validation is displayed on the data grid on form load which is not expected");

                // The rule on this grid is broken when the form loads, so its message must be
                // present with no user action.
                FrameworkUnitTestAssertion.Assert(dataGridValidationOnFormLoad.HasValidationWithMessage("Validation rule gets broken on form load"),
                                                  outputModeValidationOnDataGridFormLoad + ": On form load, Fatal validation applied on data grid is not displayed");
                // Selecting row id "3" is the action that satisfies this rule;
                // WaitUntilAllValidationsGone returns a bool that the assertion checks.
                dataGridValidationOnFormLoad.AdvancedGridView.SelectRowById("3");
                FrameworkUnitTestAssertion.Assert(dataGridValidationOnFormLoad.WaitUntilAllValidationsGone(), outputModeValidationOnDataGridFormLoad + ": Validation rule does not get trigger by event 'RunRuleOnValueChange', Fatal validation still present on data grid even after satisfying the rule");

                // This grid starts with its first row selected, which breaks the rule; selecting
                // row id "3" below must clear it.
                FrameworkUnitTestAssertion.Assert(dataGridValidationOnChangeOfRow.HasValidationWithMessage("Validation Rule Broken by triggered on event button click"),
                                                  outputModeValidationOnDataGridFormLoad + ": Fatal validation not working on data grid which has first row as default selected, expected is validation when rule evaluates as false.");
                dataGridValidationOnChangeOfRow.AdvancedGridView.SelectRowById("3");
                FrameworkUnitTestAssertion.Assert(dataGridValidationOnChangeOfRow.WaitUntilAllValidationsGone(), outputModeValidationOnDataGridFormLoad + ": Fatal validation is still visible on data grid with even after satisfying the rule, when validation rule gets triggers on selection change event");

                // Here the selection order is reversed: row id "1" breaks the flow-sourced rule
                // and row id "0" satisfies it, so the message must appear first and then
                // disappear.
                dataGridValidationOnFlowSource.AdvancedGridView.SelectRowById("1");
                FrameworkUnitTestAssertion.Assert(dataGridValidationOnFlowSource.HasValidationWithMessage("Selected employee should be permanant"),
                                                  outputModeValidationOnDataGridFormLoad + ": Fatal validation is not displayed on data grid, when flow is used as validation source for the rule.");
                dataGridValidationOnFlowSource.AdvancedGridView.SelectRowById("0");
                FrameworkUnitTestAssertion.Assert(dataGridValidationOnFlowSource.WaitUntilAllValidationsGone(), outputModeValidationOnDataGridFormLoad + ": Fatal validation is still present on data grid with after satisfying the rule, when flow is used as validation source for the rule");

                // The first click runs the outcome rule against the grid's initial selection,
                // which must produce the message. ScrollAndClick is used here, while the later
                // outcome clicks use Click.
                outcomeButton.ScrollAndClick();
                FrameworkUnitTestAssertion.Assert(dataGridValidationOnOutcome.HasValidationWithMessage("Validation Rule Broken at all outcome scenario"),
                                                  outputModeValidationOnDataGridFormLoad + ": Fatal validation is not displayed on the data grid, validation rule does not gets triggers when clicked on the outcome path");
                dataGridValidationOnOutcome.AdvancedGridView.SelectRowById("3");
                // The selection is confirmed with up to a 4-second wait before the second click,
                // so the outcome rule is run against row "3" and not the old selection.
                FrameworkUnitTestAssertion.Assert(dataGridValidationOnOutcome.AdvancedGridView.HasRowSelectedWithWait("3", TimeSpan.FromSeconds(4)), "Fail : Unable to select row by clicking on the text on the cell");
                // The second click re-runs the outcome rule with row "3" selected, after which
                // every message on this grid must clear.
                outcomeButton.ScrollAndClick();
                FrameworkUnitTestAssertion.Assert(dataGridValidationOnOutcome.WaitUntilAllValidationsGone(), outputModeValidationOnDataGridFormLoad + ": Fatal validation still present on data grid even after satisfying the rule, validation rule does not gets triggers when clicked on the outcome path");

                // The required message appears only after the outcome clicks above; the argument
                // is the key the grid uses to find that message.
                FrameworkUnitTestAssertion.Assert(dataGridRequiredValidation.HasRequiredValidation("requiredValidationop"), outputModeValidationOnDataGridFormLoad + ": Required validation not working on data grid");
                // Clicking add opens a property grid dialog; the dialog object below is built with
                // the title "Add" and two flags and wraps that open dialog.
                addRowButtonDataGridRequiredValidation.Click();
                PropertyGridDialog propertGridDialog = new PropertyGridDialog(formPage, "Add", true, true);
                // Each editor is found by its data label, and a text value is set before
                // submitting.
                StringEditor propertyFieldAddress = propertGridDialog.PropertyGrid.GetEditorByDataLabel<StringEditor>("Address");
                propertyFieldAddress.Text = "Delhi";
                StringEditor propertyFieldFullName = propertGridDialog.PropertyGrid.GetEditorByDataLabel<StringEditor>("FullName");
                propertyFieldFullName.Text = "Bob";
                // Submitting the dialog adds the row. The result of IsPropertyGridClosed on the
                // next line is not asserted.
                propertGridDialog.SubmitValueOnPropertyGrid();
                propertGridDialog.PropertyGrid.IsPropertyGridClosed();
                // The grid started empty, so one added row gives a count of 1 within 5 seconds; on
                // failure the message reads the count again to show the actual value.
                FrameworkUnitTestAssertion.Assert(dataGridRequiredValidation.AdvancedGridView.MatchDataRowsCountWithWait(1, TimeSpan.FromSeconds(5)), $"Fail: Data row count does not match after adding new row via Data Grid Add button, Expected: '1' and Getting: '{dataGridRequiredValidation.AdvancedGridView.GetDataRowsCount()}'");
                // With one row present the required rule is met, so its message must clear before
                // the outcome can submit the form.
                FrameworkUnitTestAssertion.Assert(dataGridRequiredValidation.WaitUntilAllValidationsGone(), outputModeValidationOnDataGridFormLoad + ": Required validation is still present on required data grid even after adding new row");
                // Every grid on this page now satisfies its rule, so this click submits the form;
                // WaitForFormSubmit blocks until the next page is ready.
                outcomeButton.Click();
                formPage.WaitForFormSubmit();

                // The same formPage object is reused after the submit, and the lookups by id now
                // resolve against the newly shown page.
                SilverLabel submitMessage = formPage.GetComponentByID<SilverLabel>("5af000fc-5d5e-4ae0-aef5-4fe9445b2566");
                SilverButton outcomeButton2 = formPage.GetComponentByID<SilverButton>("21245d66-9ff4-44dc-bf29-0b35bfbd1bff");
                // These warning grids mirror the fatal grids from the first page and are set to
                // OutputAll in the same way.
                SilverAdvancedDataGrid dataGridWarningValidationOnFormLoad = formPage.GetComponentByID<SilverAdvancedDataGrid>("3cc34dab-f607-44e8-b7e3-7dcfeffd0cc4").SetDataGridMode(AdvancedDataGridMode.OutputAll);
                SilverAdvancedDataGrid dataGridWarningValidationOnChangeOfRow = formPage.GetComponentByID<SilverAdvancedDataGrid>("0679ff5b-9417-4647-bd12-edb2781dcdc2").SetDataGridMode(AdvancedDataGridMode.OutputAll);
                SilverAdvancedDataGrid dataGridNotFormWarningValidation = formPage.GetComponentByID<SilverAdvancedDataGrid>("82d59a73-205a-4678-9bbd-96b36a553a7f").SetDataGridMode(AdvancedDataGridMode.OutputAll);
                SilverAdvancedDataGrid dataGridWarningValidationOnOutcome = formPage.GetComponentByID<SilverAdvancedDataGrid>("a1565038-ea75-4aa0-9601-01c64935c991").SetDataGridMode(AdvancedDataGridMode.OutputAll);
                SilverAdvancedDataGrid dataGridWarningValidationOnFlowSource = formPage.GetComponentByID<SilverAdvancedDataGrid>("614a3d8f-1341-4f50-84cb-2291325ed2e4").SetDataGridMode(AdvancedDataGridMode.OutputAll);

                // Culture is set again because these are new grid objects.
                dataGridWarningValidationOnFormLoad.Culture = Culture;
                dataGridWarningValidationOnChangeOfRow.Culture = Culture;
                dataGridNotFormWarningValidation.Culture = Culture;
                dataGridWarningValidationOnOutcome.Culture = Culture;
                dataGridWarningValidationOnFlowSource.Culture = Culture;

                // Validations on form validation on all outputs 
                FrameworkUnitTestAssertion.Assert(dataGridWarningValidationOnFormLoad.AdvancedGridView.IsViewLoaded(), "Advanced Data Grid with validation on form load does not loaded with grid view");
                FrameworkUnitTestAssertion.Assert(dataGridWarningValidationOnChangeOfRow.AdvancedGridView.IsViewLoaded(), "Advanced Data Grid which triggers rule on selection change does not loaded with grid view");
                FrameworkUnitTestAssertion.Assert(dataGridNotFormWarningValidation.AdvancedGridView.IsViewLoaded(), "Advanced Data Grid which has required validation does not loaded with grid view");
                FrameworkUnitTestAssertion.Assert(dataGridWarningValidationOnOutcome.AdvancedGridView.IsViewLoaded(), "Advanced Data Grid which triggers rule on outcome does not loaded with grid view");
                FrameworkUnitTestAssertion.Assert(dataGridWarningValidationOnFlowSource.AdvancedGridView.IsViewLoaded(), "Advanced Data Grid which uses rule source as flow does not loaded with grid view");

                // Warning rules are checked the same way as the fatal ones: the message must be
                // present on load, and selecting row id "3" must clear it.
                FrameworkUnitTestAssertion.Assert(dataGridWarningValidationOnFormLoad.HasValidationWithMessage("Warning validation rule gets broken on form load"),
                                                  outputModeValidationOnDataGridFormLoad + ": On form load, Warning validation applied on data grid is not displayed");
                dataGridWarningValidationOnFormLoad.AdvancedGridView.SelectRowById("3");
                FrameworkUnitTestAssertion.Assert(dataGridWarningValidationOnFormLoad.WaitUntilAllValidationsGone(), outputModeValidationOnDataGridFormLoad + ": Warning validation still present on data grid even after satisfying the rule, expected is validation have gone from data grid");

                // This grid also starts with a row selected that breaks the rule; selecting row id
                // "3" must clear the warning.
                FrameworkUnitTestAssertion.Assert(dataGridWarningValidationOnChangeOfRow.HasValidationWithMessage("Warning Validation Rule Broken by triggered on event button click"),
                                                  outputModeValidationOnDataGridFormLoad + ": Warning validation not working on data grid which has first row as default selected, expected is validation when rule evaluates as false.");
                dataGridWarningValidationOnChangeOfRow.AdvancedGridView.SelectRowById("3");
                FrameworkUnitTestAssertion.Assert(dataGridWarningValidationOnChangeOfRow.WaitUntilAllValidationsGone(), outputModeValidationOnDataGridFormLoad + ": Warning validation is still visible on data grid with even after satisfying the rule, when validation rule gets triggers on selection change event");

                // The first click runs the outcome rule with the initial selection, so the warning
                // must appear on the outcome grid.
                outcomeButton2.Click();
                FrameworkUnitTestAssertion.Assert(dataGridWarningValidationOnOutcome.HasValidationWithMessage("Warning Validation Rule Broken at all outcome scenario"),
                                                  outputModeValidationOnDataGridFormLoad + ": Warning validation is not displayed on the data grid, validation rule does not gets triggers when clicked on the outcome path");
                dataGridWarningValidationOnOutcome.AdvancedGridView.SelectRowById("3");
                // As on the first page, the new selection is confirmed before clicking again so
                // the rule is run against row "3".
                FrameworkUnitTestAssertion.Assert(dataGridWarningValidationOnOutcome.AdvancedGridView.HasRowSelectedWithWait("3", TimeSpan.FromSeconds(4)), "Fail : Unable to select row by clicking on the text on the cell");
                // The repeated click re-runs the outcome rule with row "3" selected, which must
                // clear the warning.
                outcomeButton2.Click();
                FrameworkUnitTestAssertion.Assert(dataGridWarningValidationOnOutcome.WaitUntilAllValidationsGone(), outputModeValidationOnDataGridFormLoad + ": Warning validation still present on data grid even after satisfying the rule, validation rule does not gets triggers when clicked on the outcome path");
            });
        }

        [Test]
        public void RowSelectionTest()
        {
            // This test opens its flow page without passing credentials and waits with
            // WaitUntilSpinnerGone rather than WaitForPortalSpinner.
            WebTestRunner.RunTest(driver =>
            {
                //navigate to Flow Page
                RunFlowPage flowPage = new RunFlowPage(driver, "30162176-90f1-11e9-a3a4-902b34bb47a3");
                flowPage.WaitUntilSpinnerGone();
                // Both grids are set to OutputAll; the event button moves data from the parent
                // grid to the child grid, and the remove button deletes the selected parent row.
                SilverAdvancedDataGrid parentDataGrid = flowPage.GetComponentByID<SilverAdvancedDataGrid>("58b4285f-f733-4553-b2b5-c03cdde343cb").SetDataGridMode(AdvancedDataGridMode.OutputAll);
                SilverAdvancedDataGrid childDataGrid = flowPage.GetComponentByID<SilverAdvancedDataGrid>("462cb479-3c97-4878-9ba6-1adb235aecd0").SetDataGridMode(AdvancedDataGridMode.OutputAll);
                SilverEventButton addButton = flowPage.GetComponentByID<SilverEventButton>("376fb07d-7bba-46bd-8d55-987d41dd59e5");
                SilverDynamicDataGridRemoveButton removeButton = flowPage.GetComponentByID<SilverDynamicDataGridRemoveButton>("50b39e8d-1e66-4ce8-a0dc-4bc9ea6aff5c");
                // Culture is set on both grids before their views and row counts are read.
                parentDataGrid.Culture = Culture;
                childDataGrid.Culture = Culture;
                FrameworkUnitTestAssertion.Assert(parentDataGrid.AdvancedGridView.IsViewLoaded(), "Advanced Data Grid does not loaded with grid view");
                FrameworkUnitTestAssertion.Assert(childDataGrid.AdvancedGridView.IsViewLoaded(), "Advanced Data Grid does not loaded with grid view");

                // The starting state is 5 rows in the parent and 0 in the child, each checked with
                // up to a 5-second wait.
                FrameworkUnitTestAssertion.Assert(parentDataGrid.AdvancedGridView.MatchDataRowsCountWithWait(5, TimeSpan.FromSeconds(5)), $"Fail: Data row count on parent data grid is not matched. Expected: '5' and Actual: '{parentDataGrid.AdvancedGridView.GetDataRowsCount()}'");
                FrameworkUnitTestAssertion.Assert(childDataGrid.AdvancedGridView.MatchDataRowsCountWithWait(0, TimeSpan.FromSeconds(5)), $"Fail: Data row count on child data grid is not matched. Expected: '0' and Actual: '{childDataGrid.AdvancedGridView.GetDataRowsCount()}'");

                //applying data grid tests: verifying default select behaviors 
                FrameworkUnitTestAssertion.Assert(parentDataGrid.AdvancedGridView.HasRowSelected("0", 2), "Fail: First row of parentDataGrid does not selected on form load");

                // Clicking the text "Salman" must select the row with id "4".
                parentDataGrid.AdvancedGridView.SelectRowByText("Salman");
                FrameworkUnitTestAssertion.Assert(parentDataGrid.AdvancedGridView.HasRowSelected("4", 2), "Fail: Last row of parentDataGrid does not selected on after click on it.");
                // Adding moves the selected parent row into the child: the parent goes from 5 rows
                // to 4 and the child from 0 to 1.
                addButton.Click();
                FrameworkUnitTestAssertion.Assert(childDataGrid.AdvancedGridView.MatchDataRowsCountWithWait(1, TimeSpan.FromSeconds(5)), $"Fail: Data row count on child data grid does not matched after adding data from parent data grid. Expected: '1' and Actual: {childDataGrid.AdvancedGridView.GetDataRowsCount()}");
                // Selection must fall back to row id "0" after the move. The count check that
                // follows reads the parent count without a wait and relies on the child wait above
                // having let the update finish.
                FrameworkUnitTestAssertion.Assert(parentDataGrid.AdvancedGridView.HasRowSelected("0", 2), "Fail: First row of parentDataGrid does not selected after remove selected data from parent data grid");

                // is checking data grid actually remove rows correctly and fire off other actions
                FrameworkUnitTestAssertion.Assert(parentDataGrid.AdvancedGridView.GetDataRowsCount() == 4, $"Fail: Data row count on parent data grid is not matched. Expected: '4' and Actual: '{parentDataGrid.AdvancedGridView.GetDataRowsCount()}'");

                // Clicking the text "Michael" must select the row with id "2".
                parentDataGrid.AdvancedGridView.SelectRowByText("Michael");
                FrameworkUnitTestAssertion.Assert(parentDataGrid.AdvancedGridView.HasRowSelected("2", 2), "Fail: Last row of parentDataGrid does not selected on after click on it.");
                // Removing takes the parent from 4 rows to 3, and selection must again return to
                // row id "0".
                removeButton.Click();
                FrameworkUnitTestAssertion.Assert(parentDataGrid.AdvancedGridView.MatchDataRowsCountWithWait(3, TimeSpan.FromSeconds(5)), $"Fail: Data row count on parent data grid does not matched after removing data from data grid remove button. Expected: '3' and Actual: {parentDataGrid.AdvancedGridView.GetDataRowsCount()}");
                FrameworkUnitTestAssertion.Assert(parentDataGrid.AdvancedGridView.HasRowSelected("0", 2), "Fail: First row of parentDataGrid does not selected after remove selected data from data grid button");

                // Clicking the text "Rohan" and adding takes the child from 1 row to 2.
                parentDataGrid.AdvancedGridView.SelectRowByText("Rohan");
                addButton.Click();
                FrameworkUnitTestAssertion.Assert(childDataGrid.AdvancedGridView.MatchDataRowsCountWithWait(2, TimeSpan.FromSeconds(5)), $"Fail: Data row count on child data grid does not matched after adding data from parent data grid. Expected: '2' and Actual: {childDataGrid.AdvancedGridView.GetDataRowsCount()}");
                // After this add the parent selection is expected on row id "1", unlike the
                // earlier add, which returned it to "0".
                FrameworkUnitTestAssertion.Assert(parentDataGrid.AdvancedGridView.HasRowSelected("1", 2), "Fail: First row of parentDataGrid does not selected after remove first row from parent data grid");
            });
        }
    }
}
