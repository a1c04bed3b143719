/*
 * Drives a browser through two flow runs to check the SilverAdvancedDataGrid page model end to
 * end. Each test opens a RunFlowPage and waits for the portal spinner. It then looks up grids by
 * component ID, chaining SetDataGridMode so the returned grid object is set to the mode it is read
 * in, and sets Culture before asserting that the grid view loaded.
 * MapValuesFromAllModesToSingleSelectMode makes selections on one form, submits it, and checks
 * which Bike Name values reach single-select grids on the next form.
 * SingleSelectModeValidationTest raises and then satisfies fatal rules on one form, submits it,
 * and repeats the same triggers for warning rules on the second form.
 */
using System;
using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests.Web;
using JaltaTec.UnitTests.Web.PageModels;
using JaltaTec.UnitTests.Web.PageModels.Tests;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using Newtonsoft.Json;
using NUnit.Framework;
using OpenQA.Selenium;
using OpenQA.Selenium.Interactions;
using OpenQA.Selenium.Remote;
using OpenQA.Selenium.Support.UI;
using Cookie = OpenQA.Selenium.Cookie;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Linq;


namespace JaltaTec.UnitTests.Web.PageModels.Tests.Form_Controls.List_Controls {
    public partial class SilverAdvancedDataGridTest : BaseUnitTest {
        
        /// <summary>
        /// MapValuesFromAllModesToSingleSelectMode: Test SilverAdvancedDataGrid For Applying all grid mode and map values from multiple mode to single select and all to single select form.
        /// </summary>
        [Test]
        public void MapValuesFromAllModesToSingleSelectMode() {
            // Every step runs inside the delegate handed to WebTestRunner.RunTest, which supplies
            // the RemoteWebDriver, so each lookup, click and assertion in this test goes through
            // that one browser session.
            WebTestRunner.RunTest(delegate (RemoteWebDriver driver) {
                // Opens the flow given by the first ID with the test's UserId and Password. The
                // same page object is used again after the form submit to reach the second form's
                // components.
                var runFlowPage = new RunFlowPage(driver, "fccd74e3-ac36-11e8-9c3b-902b34b3f4ae", UserId, Password);
                // Components are looked up only after this wait, so no lookup runs while the
                // portal spinner is still showing.
                runFlowPage.WaitForPortalSpinner();
                // The Next button is captured now but clicked only after all selections on this
                // form are made, because clicking it submits the form.
                var nextBtn = runFlowPage.GetComponentByID<SilverButton>("21245d66-9ff4-44dc-bf29-0b35bfbd1bff");
                
                // Each grid is fetched by ID and SetDataGridMode is chained onto it, and the
                // returned grid is what gets kept. These four modes are the sources whose values
                // are later expected in single-select grids on the next form.
                var advancedDataGridMultipleMode = runFlowPage.GetComponentByID<SilverAdvancedDataGrid>("7245f91d-ab12-4e9c-83dc-ff2f43468052").SetDataGridMode(AdvancedDataGridMode.MultipleSelect);
                var advancedDataGridInlineEditMode = runFlowPage.GetComponentByID<SilverAdvancedDataGrid>("c430c315-77d1-4631-afbf-8cc1dc2166ff").SetDataGridMode(AdvancedDataGridMode.InlineEdit);
                var advancedDataGridSingleSelectMode = runFlowPage.GetComponentByID<SilverAdvancedDataGrid>("9600624b-52c2-498f-9687-406dd8d1e8ba").SetDataGridMode(AdvancedDataGridMode.SingleSelect);
                var advancedDataGridOutputAllMode = runFlowPage.GetComponentByID<SilverAdvancedDataGrid>("8f7952aa-c8f8-433a-997a-eba165a47a5a").SetDataGridMode(AdvancedDataGridMode.OutputAll);
                
                // Every grid gets the test's Culture before it is read or asserted on, and the
                // same assignment is repeated for each grid the tests use.
                advancedDataGridMultipleMode.Culture = Culture;
                advancedDataGridInlineEditMode.Culture = Culture;
                advancedDataGridSingleSelectMode.Culture = Culture;
                advancedDataGridOutputAllMode.Culture = Culture;
                
                // These load checks must pass before any interaction, so a grid whose view does
                // not load fails here with a message naming its mode rather than later inside a
                // row action.
                FrameworkUnitTestAssertion.Assert(advancedDataGridMultipleMode.AdvancedGridView.IsViewLoaded(), "Advanced Data Grid as multiselect mode does not loaded with grid view");
                FrameworkUnitTestAssertion.Assert(advancedDataGridInlineEditMode.AdvancedGridView.IsViewLoaded(), "Advanced Data Grid as InlineEdit mode does not loaded with grid view");
                FrameworkUnitTestAssertion.Assert(advancedDataGridSingleSelectMode.AdvancedGridView.IsViewLoaded(), "Advanced Data Grid as Single Select mode does not loaded with grid view");
                FrameworkUnitTestAssertion.Assert(advancedDataGridOutputAllMode.AdvancedGridView.IsViewLoaded(), "Advanced Data Grid as OutputAll mode does not loaded with grid view");
                
                // The icon on row 3 selects that row, then two presses of the up key extend the
                // selection. That gives 1 + 2 = 3 selected rows, which is why the mapped grid on
                // the next form expects exactly three names.
                advancedDataGridMultipleMode.AdvancedGridView.ClickOnMultiSelectIconFromRow(3);
                advancedDataGridMultipleMode.AdvancedGridView.DoMultipleRowsSelectionByNavigationKeys("up", 2);
                // Only one row is picked in the single-select grid, chosen by its visible text.
                // The inline edit and output all grids get no interaction on this form.
                advancedDataGridSingleSelectMode.AdvancedGridView.SelectRowByText("Ducati");
                
                // Clicking Next submits the form. WaitForFormSubmit must finish before the next
                // form's components are looked up, since they belong to the form shown after the
                // submit.
                nextBtn.Click();
                runFlowPage.WaitForFormSubmit();
                var outputValuesLabel = runFlowPage.GetComponentByID<SilverLabel>("07a22f31-b550-4b67-869c-a3518048267b");

                // All four target grids are read as SingleSelect, whatever mode their source grid
                // used. Each variable name pairs the grid with the source whose values it is
                // expected to show.
                var advancedDataSingleSelectMapFromMultiSelect = runFlowPage.GetComponentByID<SilverAdvancedDataGrid>("244b1b4d-040f-4ea5-9322-16d9ad90013c").SetDataGridMode(AdvancedDataGridMode.SingleSelect);
                var advancedDataSingleSelectMapFromInlineEdit= runFlowPage.GetComponentByID<SilverAdvancedDataGrid>("ace8821b-84e0-4904-80a6-868c627c9c9f").SetDataGridMode(AdvancedDataGridMode.SingleSelect);
                var advancedDataSingleSelectMapFromSingleSelect = runFlowPage.GetComponentByID<SilverAdvancedDataGrid>("e11bb2c0-8805-49bd-8598-1221485af9ac").SetDataGridMode(AdvancedDataGridMode.SingleSelect);
                var advancedDataSingleSelectMapFromOutputAll = runFlowPage.GetComponentByID<SilverAdvancedDataGrid>("64962175-1b1b-430f-ada3-3c42305b4e86").SetDataGridMode(AdvancedDataGridMode.SingleSelect);
                
                // The second form's grids also get the Culture before their load checks and column
                // reads.
                advancedDataSingleSelectMapFromMultiSelect.Culture = Culture;
                advancedDataSingleSelectMapFromInlineEdit.Culture = Culture;
                advancedDataSingleSelectMapFromSingleSelect.Culture = Culture;
                advancedDataSingleSelectMapFromOutputAll.Culture = Culture;
                
                FrameworkUnitTestAssertion.Assert(advancedDataSingleSelectMapFromMultiSelect.AdvancedGridView.IsViewLoaded(), "Advanced Data Grid as SingleSelect mode mapped with multiSelect mode does not loaded with grid view");
                FrameworkUnitTestAssertion.Assert(advancedDataSingleSelectMapFromInlineEdit.AdvancedGridView.IsViewLoaded(), "Advanced Data Grid as SingleSelect mode mapped with InlineEdit mode does not loaded with grid view");
                FrameworkUnitTestAssertion.Assert(advancedDataSingleSelectMapFromSingleSelect.AdvancedGridView.IsViewLoaded(), "Advanced Data Grid as SingleSelect mode mapped with Single Select mode does not loaded with grid view");
                FrameworkUnitTestAssertion.Assert(advancedDataSingleSelectMapFromOutputAll.AdvancedGridView.IsViewLoaded(), "Advanced Data Grid as SingleSelect mode mapped with OutputAll mode does not loaded with grid view");
                
                // Expected names are compared in the order listed. The multi-select source
                // supplies its three selected rows, while the output all and inline edit sources
                // are each expected to carry all four rows across.
                advancedDataSingleSelectMapFromMultiSelect.AdvancedGridView.AssertColumnValues("Bike Name", 0, new [] { "Kawasaki","Yamaha","Honda" }, "Fail : 'Bike Name' column data values not matching with expected values, Unable to mapped values from Multi Select mode to Single Select mode");
                advancedDataSingleSelectMapFromOutputAll.AdvancedGridView.AssertColumnValues("Bike Name", 0, new [] { "Ducati","Honda","Yamaha","Kawasaki" }, "Fail : 'Bike Name' column data values not matching with expected values, Unable to mapped values from Output All mode to Single Select mode");
                advancedDataSingleSelectMapFromInlineEdit.AdvancedGridView.AssertColumnValues("Bike Name", 0, new [] { "Ducati","Honda","Yamaha","Kawasaki" }, "Fail : 'Bike Name' column data values not matching with expected values, Unable to mapped values from InlineEdit mode to Single Select mode");
                // The single-select source passes on only the row chosen by text before the
                // submit, so one name, "Ducati", is expected.
                advancedDataSingleSelectMapFromSingleSelect.AdvancedGridView.AssertColumnValues("Bike Name", 0, new [] { "Ducati" }, "Fail : 'Bike Name' column data values not matching with expected values, Unable to mapped values from Single Select mode to Single Select mode");
                
            });
        }
        
        /// <summary>
        /// SingleSelectModeValidationTest: Test SilverAdvancedDataGrid for single select mode validation test.
        /// </summary>
        
        [Test]       
        public void SingleSelectModeValidationTest() {
            // This flow has two forms, fatal rules on the first and warning rules on the second.
            // Each grid on a form tests one way a rule can be triggered: on load, on value change,
            // by the event button, from a flow source, on outcome, or by being required.
            WebTestRunner.RunTest(delegate (RemoteWebDriver driver) {
                // This flow ID differs from the first test's, and the components looked up below
                // belong to this flow's first form.
                var runFlowPage = new RunFlowPage(driver, "309e7f0d-ad04-11e8-9c3c-902b34b3f4ae", UserId, Password);
                runFlowPage.WaitForPortalSpinner();
                // modeText is placed at the front of every failure message through interpolation,
                // so a failure report names the grid mode under test.
                var modeText = "Single Select";
                
                // The event button triggers the selection-change rule. The submit button drives
                // the outcome and required checks and finally submits the form.
                var submitEventBtn = runFlowPage.GetComponentByID<SilverEventButton>("5a577bd6-a835-47db-ad60-51dddd8eeb08");
                var submitBtn = runFlowPage.GetComponentByID<SilverButton>("21245d66-9ff4-44dc-bf29-0b35bfbd1bff");

                // Validation On Form Load
            
                var validationOnLoad = runFlowPage.GetComponentByID<SilverAdvancedDataGrid>("f6699787-222d-4fba-ba0c-b2bb151a9c12").SetDataGridMode(AdvancedDataGridMode.SingleSelect);
                
                // Validation on Value Change Event
                
                var validationOnValueChange = runFlowPage.GetComponentByID<SilverAdvancedDataGrid>("50c1103d-a4d6-4efd-b9ad-f981531715e0").SetDataGridMode(AdvancedDataGridMode.SingleSelect);
                
                // Validation on select row event
            
                var validationOnSelectionChange = runFlowPage.GetComponentByID<SilverAdvancedDataGrid>("a7c0b3e3-55ff-4654-ac91-0dfefd71e602").SetDataGridMode(AdvancedDataGridMode.SingleSelect);
                
                // Required validation test using
                var requiredValidation = runFlowPage.GetComponentByID<SilverAdvancedDataGrid>("4d236abf-7545-40cb-a10c-ba1f150358fa").SetDataGridMode(AdvancedDataGridMode.SingleSelect);
                
                // Validation on outcome path Test
                
                var validationOnOutcome = runFlowPage.GetComponentByID<SilverAdvancedDataGrid>("673b00fe-e295-423b-aa74-4bebb407dfa6").SetDataGridMode(AdvancedDataGridMode.SingleSelect);
                
                // Validation using flow as source test
                var flowSourceValidationTest = runFlowPage.GetComponentByID<SilverAdvancedDataGrid>("1a872b9a-b6e0-45d7-a53f-bae8072f8aa7").SetDataGridMode(AdvancedDataGridMode.SingleSelect);
                
                
                // Apply Culture
                validationOnLoad.Culture = Culture;
                validationOnValueChange.Culture = Culture;
                validationOnSelectionChange.Culture = Culture;
                requiredValidation.Culture = Culture;
                validationOnOutcome.Culture = Culture;
                flowSourceValidationTest.Culture = Culture;

                
                // Load checks for all six grids come before any validation step, so a grid that is
                // absent is reported as a load failure and not as a missing message.
                FrameworkUnitTestAssertion.Assert(validationOnLoad.AdvancedGridView.IsViewLoaded(), "Advanced Data Grid with validation on form load does not loaded with grid view");
                FrameworkUnitTestAssertion.Assert(validationOnValueChange.AdvancedGridView.IsViewLoaded(), "Advanced Data Grid which triggers rule on value change does not loaded with grid view");
                FrameworkUnitTestAssertion.Assert(validationOnSelectionChange.AdvancedGridView.IsViewLoaded(), "Advanced Data Grid which triggers rule on selection change does not loaded with grid view");
                FrameworkUnitTestAssertion.Assert(requiredValidation.AdvancedGridView.IsViewLoaded(), "Advanced Data Grid which has required validation does not loaded with grid view");
                FrameworkUnitTestAssertion.Assert(validationOnOutcome.AdvancedGridView.IsViewLoaded(), "Advanced Data Grid which triggers rule on outcome does not loaded with grid view");
                FrameworkUnitTestAssertion.Assert(flowSourceValidationTest.AdvancedGridView.IsViewLoaded(), "Advanced Data Grid which uses rule source as flow does not loaded with grid view");

                // Validation Test Assertion for ValidationRuleOnLoad
                FrameworkUnitTestAssertion.Assert(validationOnLoad.HasValidationWithMessage("Validation rule gets broken on form load"), $"{modeText}: On form load, Fatal validation applied on data grid is not displayed");
                // Still found validation on grid
                validationOnLoad.AdvancedGridView.SelectRowById("3");
                // Validation must be hide after row 3 row selection
                FrameworkUnitTestAssertion.Assert(validationOnLoad.WaitUntilAllValidationsGone(), $"{modeText}: Fatal validation still present on data grid even after satisfying the rule, expected is validation have gone from data grid");

                // Validation Test Assertion for validationOnValueChange
                validationOnValueChange.AdvancedGridView.SelectRowById("1");
                // Selecting row 1 changes the grid's value and is expected to break the
                // value-change rule and show its message. Selecting row 3 afterwards is expected
                // to satisfy the rule.
                FrameworkUnitTestAssertion.Assert(validationOnValueChange.HasValidationWithMessage("Validation Rule Broken on value changed event"), $"{modeText}: Fatal validation not displayed on data grid, Value Change event does not trigger the validation rule");
                // Validation must be hide after row 3 row selection
                validationOnValueChange.AdvancedGridView.SelectRowById("3");
                // The boolean from WaitUntilAllValidationsGone is asserted, so a message that
                // stays on the grid fails the test with the text below.
                FrameworkUnitTestAssertion.Assert(validationOnValueChange.WaitUntilAllValidationsGone(), $"{modeText}: Fatal validation does not get hidden on data grid after satisfying the rule, when validation rule gets trigger by selection change event");

                // Validation Test Assertion for validationOnSelectionChange
                validationOnSelectionChange.AdvancedGridView.SelectRowById("1");
                // The click comes after row 1 is selected, so the rule triggered by the event
                // button evaluates with row 1 as the grid's selection.
                submitEventBtn.Click();
                FrameworkUnitTestAssertion.Assert(validationOnSelectionChange.HasValidationWithMessage("Validation Rule Broken by triggered on event button click"), $"{modeText}: Fatal validation not working on data grid which has first row as default selected, expected is validation when rule evaluates as false.");
                // after selecting row 3 row, validation must be gone from grid
                validationOnSelectionChange.AdvancedGridView.SelectRowById("3");
                // The event button click raises this grid's message, and selecting row 3 is
                // expected to clear it.
                FrameworkUnitTestAssertion.Assert(validationOnSelectionChange.WaitUntilAllValidationsGone(), $"{modeText}: Fatal validation is still visible on data grid with even after satisfying the rule, when validation rule gets triggers on selection change event");

                // Validation Test Assertion for flowSourceValidationTest
                flowSourceValidationTest.AdvancedGridView.SelectRowById("1");
                // For the flow-sourced rule, row 1 breaks it and row 0 satisfies it. The warning
                // form checks the reverse case, where row 0 raises the message and row 1 clears
                // it.
                FrameworkUnitTestAssertion.Assert(flowSourceValidationTest.HasValidationWithMessage("Selected employee should be permanant"), $"{modeText}: Fatal validation is not displayed on data grid, when flow is used as validation source for the rule.");
                // after selecting row 1 row, validation must be gone from grid
                flowSourceValidationTest.AdvancedGridView.SelectRowById("0");
                FrameworkUnitTestAssertion.Assert(flowSourceValidationTest.WaitUntilAllValidationsGone(), $"{modeText}: Fatal validation is still present on data grid with after satisfying the rule, when flow is used as validation source for the rule");

                // Validation Test Assertion for validationOnOutcome
                validationOnOutcome.AdvancedGridView.SelectRowById("1");
                // One ScrollAndClick on submit fires the outcome. At this point the outcome grid
                // has row 1 and the test has selected nothing on the required grid, so both
                // messages are expected after this single click.
                submitBtn.ScrollAndClick();
                // The string "requiredValidationop" is passed unchanged to HasRequiredValidation,
                // and the warning form's required grid is checked with the same argument.
                FrameworkUnitTestAssertion.Assert(requiredValidation.HasRequiredValidation("requiredValidationop"), $"{modeText}: Required validation not working on data grid");
                
                FrameworkUnitTestAssertion.Assert(validationOnOutcome.HasValidationWithMessage("Validation Rule Broken at all outcome scenario"), $"{modeText}: Fatal validation is not displayed on the data grid, validation rule does not gets triggers when clicked on the outcome path");
                // Required Validation will be gone from grid after row selection
                requiredValidation.AdvancedGridView.SelectRowById("0");
                // Submit is clicked again after the required grid gets row 0, so the rules run
                // once more with that selection before the required message is checked.
                submitBtn.ScrollAndClick();
                FrameworkUnitTestAssertion.Assert(requiredValidation.WaitUntilAllValidationsGone(), $"{modeText}: even after selecting row, Required validation is still present on required data grid");
                // after selecting row 3 row, validation path must be gone from grid
                validationOnOutcome.AdvancedGridView.SelectRowById("3");
                // No click follows the selection of row 3 here; the outcome grid's message is
                // expected to clear on the selection itself.
                FrameworkUnitTestAssertion.Assert(validationOnOutcome.WaitUntilAllValidationsGone(), $"{modeText}: Fatal validation still present on data grid even after satisfying the rule, validation rule does not gets triggers when clicked on the outcome path");

                
                // With every rule now satisfied, this click is expected to pass validation and
                // submit the form. WaitForFormSubmit then holds the test until the second form is
                // ready for the lookups below.
                submitBtn.ScrollAndClick();
                runFlowPage.WaitForFormSubmit();
                
                // submitEventBtn2 is a SilverButton looked up by a new ID and is the one clicked
                // for the outcome checks. submitBtn2 is a SilverEventButton looked up by the first
                // form's event button ID and is clicked for the selection-change check.
                var submitEventBtn2 = runFlowPage.GetComponentByID<SilverButton>("148a17f0-897d-46f8-a88b-658253ea06f6");
                var submitBtn2 = runFlowPage.GetComponentByID<SilverEventButton>("5a577bd6-a835-47db-ad60-51dddd8eeb08");

                // Warning Validation On Form Load
                var warningValidationOnLoad = runFlowPage.GetComponentByID<SilverAdvancedDataGrid>("0f87af48-11e6-4b80-bdaf-666bcde390c4").SetDataGridMode(AdvancedDataGridMode.SingleSelect);
                
                // Warning Validation on Value Change Event
                
                var warningValidationOnValueChange = runFlowPage.GetComponentByID<SilverAdvancedDataGrid>("1b16847e-1129-491b-9cc7-b8785bfb67be").SetDataGridMode(AdvancedDataGridMode.SingleSelect);
                
                // Warning Validation on select row event
            
                var warningValidationOnSelectionChange = runFlowPage.GetComponentByID<SilverAdvancedDataGrid>("8dee782f-70a7-4b3a-acab-181e141ac019").SetDataGridMode(AdvancedDataGridMode.SingleSelect);
                
                // Required validation test using
                var warningValidation = runFlowPage.GetComponentByID<SilverAdvancedDataGrid>("ad8311c1-33fe-4f5e-b555-755e52068cf3").SetDataGridMode(AdvancedDataGridMode.SingleSelect);
                
                // Warning Validation on outcome path Test
                
                var warningValidationOnOutcome = runFlowPage.GetComponentByID<SilverAdvancedDataGrid>("40fb0e49-7b47-4076-9234-6b8ff05a232a").SetDataGridMode(AdvancedDataGridMode.SingleSelect);
                
                // Warning Validation using flow as source test
                var warningFlowSourceValidationTest = runFlowPage.GetComponentByID<SilverAdvancedDataGrid>("8ec6159b-0d53-44f5-afb5-a7dcb59006a7").SetDataGridMode(AdvancedDataGridMode.SingleSelect);
                
                
                // Apply Culture
                warningValidationOnLoad.Culture = Culture;
                warningValidationOnValueChange.Culture = Culture;
                warningValidationOnSelectionChange.Culture = Culture;
                warningValidation.Culture = Culture;
                warningValidationOnOutcome.Culture = Culture;
                warningFlowSourceValidationTest.Culture = Culture;

                
                // These load messages use the same text as in the fatal phase and carry no phase
                // name, so the failing line is what tells the two phases apart.
                FrameworkUnitTestAssertion.Assert(warningValidationOnLoad.AdvancedGridView.IsViewLoaded(), "Advanced Data Grid with validation on form load does not loaded with grid view");
                FrameworkUnitTestAssertion.Assert(warningValidationOnValueChange.AdvancedGridView.IsViewLoaded(), "Advanced Data Grid which triggers rule on value change does not loaded with grid view");
                FrameworkUnitTestAssertion.Assert(warningValidationOnSelectionChange.AdvancedGridView.IsViewLoaded(), "Advanced Data Grid which triggers rule on selection change does not loaded with grid view");
                FrameworkUnitTestAssertion.Assert(warningValidation.AdvancedGridView.IsViewLoaded(), "Advanced Data Grid which has required validation does not loaded with grid view");
                FrameworkUnitTestAssertion.Assert(warningValidationOnOutcome.AdvancedGridView.IsViewLoaded(), "Advanced Data Grid which triggers rule on outcome does not loaded with grid view");
                FrameworkUnitTestAssertion.Assert(warningFlowSourceValidationTest.AdvancedGridView.IsViewLoaded(), "Advanced Data Grid which uses rule source as flow does not loaded with grid view");

                // Warning Validation Test Assertion for ValidationRuleOnLoad
                FrameworkUnitTestAssertion.Assert(warningValidationOnLoad.HasValidationWithMessage("Warning validation rule gets broken on form load"), $"{modeText}: On form load, Warning validation applied on data grid is not displayed");
                // after selecting row 3 row, validation must be gone from grid
                warningValidationOnLoad.AdvancedGridView.SelectRowById("3");
                // The warning phase follows the same raise-then-clear pattern as the fatal phase:
                // the warning shows on load, and selecting row 3 is expected to remove it.
                FrameworkUnitTestAssertion.Assert(warningValidationOnLoad.WaitUntilAllValidationsGone(), $"{modeText}: Warning validation still present on data grid even after satisfying the rule, expected is validation have gone from data grid");

                // Warning Validation Test Assertion for warningValidationOnValueChange
                warningValidationOnValueChange.AdvancedGridView.SelectRowById("1");
                FrameworkUnitTestAssertion.Assert(warningValidationOnValueChange.HasValidationWithMessage("Warning Validation Rule Broken on value changed event"), $"{modeText}: Warning validation not displayed on data grid, Value Change event does not trigger the validation rule");
                // Validation must be hide after row 3 row selection
                warningValidationOnValueChange.AdvancedGridView.SelectRowById("3");
                // Row 1 raised this warning and row 3 clears it, the same pair of rows as in the
                // fatal value-change case.
                FrameworkUnitTestAssertion.Assert(warningValidationOnValueChange.WaitUntilAllValidationsGone(), $"{modeText}: Warning validation does not get hidden on data grid after satisfying the rule, when validation rule gets trigger by selection change event");

                // Warning Validation Test Assertion for warningValidationOnSelectionChange
                warningValidationOnSelectionChange.AdvancedGridView.SelectRowById("1");
                // submitBtn2 is the event button here. Clicking it after row 1 is chosen is what
                // brings up the selection-change warning.
                submitBtn2.Click();
                FrameworkUnitTestAssertion.Assert(warningValidationOnSelectionChange.HasValidationWithMessage("Warning Validation Rule Broken by triggered on event button click"), $"{modeText}: Warning validation not working on data grid which has first row as default selected, expected is validation when rule evaluates as false.");
                // after selecting row 3 row, validation must be gone from grid
                warningValidationOnSelectionChange.AdvancedGridView.SelectRowById("3");
                FrameworkUnitTestAssertion.Assert(warningValidationOnSelectionChange.WaitUntilAllValidationsGone(), $"{modeText}: Warning validation is still visible on data grid with even after satisfying the rule, when validation rule gets triggers on selection change event");

                // Warning Validation Test Assertion for flowSourceValidationTest
                warningFlowSourceValidationTest.AdvancedGridView.SelectRowById("0");
                // This is the reverse of the fatal flow-source case: row 0 raises the warning and
                // row 1 removes it, so swapping the two row IDs would flip both assertions.
                FrameworkUnitTestAssertion.Assert(warningFlowSourceValidationTest.HasValidationWithMessage("Selected employee Should not be permanent"), $"{modeText}: Warning validation is not displayed on data grid, when flow is used as validation source for the rule.");
                // after selecting row 1 row, validation must be gone from grid
                warningFlowSourceValidationTest.AdvancedGridView.SelectRowById("1");
                FrameworkUnitTestAssertion.Assert(warningFlowSourceValidationTest.WaitUntilAllValidationsGone(), $"{modeText}: Warning validation is still present on data grid with after satisfying the rule, when flow is used as validation source for the rule");

                // Warning Validation Test Assertion for warningValidationOnOutcome
                submitEventBtn2.Click();
                // Unlike in the fatal phase, no row is selected on the outcome grid before the
                // first click. The click on submitEventBtn2 alone is expected to show both the
                // outcome warning and the required message.
                FrameworkUnitTestAssertion.Assert(warningValidationOnOutcome.HasValidationWithMessage("Warning Validation Rule Broken at all outcome scenario"), $"{modeText}: Warning validation is not displayed on the data grid, validation rule does not gets triggers when clicked on the outcome path");
                FrameworkUnitTestAssertion.Assert(warningValidation.HasRequiredValidation("requiredValidationop"), $"{modeText}: Required validation not working on data grid");
                // after selecting row 3, validation must be gone from grid
                warningValidationOnOutcome.AdvancedGridView.SelectRowById("3");
                // A second click follows the choice of row 3 so that the outcome rule runs again
                // with the new row before its message is checked.
                submitEventBtn2.Click();
                FrameworkUnitTestAssertion.Assert(warningValidationOnOutcome.WaitUntilAllValidationsGone(), $"{modeText}: Warning validation still present on data grid even after satisfying the rule, validation rule does not gets triggers when clicked on the outcome path");
                // Gives the warning form's required grid a row as the last step, as row 0 did for
                // the first form's required grid, and no assertion follows it.
                warningValidation.AdvancedGridView.SelectRowById("1");
            });
        }
    }
}
