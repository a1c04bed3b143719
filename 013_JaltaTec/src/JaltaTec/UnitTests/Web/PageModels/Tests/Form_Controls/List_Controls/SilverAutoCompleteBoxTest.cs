/*
 * Drives an auto-complete list control through a browser with Selenium, on pages that run a flow,
 * to check selection, data flows, validation, visibility, styling, key triggers and outcome rules.
 * Each test opens its own RunFlowPage by a fixed flow id inside WebTestRunner.RunTest and waits
 * for the portal spinner. It then fetches typed page-model controls with GetComponentByID, acts on
 * them and asserts through FrameworkUnitTestAssertion. Within a test the order of steps matters:
 * values selected early are what later assertions expect, and controls of a following form are
 * only looked up after WaitForFormSubmit has returned.
 */
using System;
using System.Drawing;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using OpenQA.Selenium;
using OpenQA.Selenium.Interactions;
using OpenQA.Selenium.Remote;
using OpenQA.Selenium.Support.Extensions;
using OpenQA.Selenium.Support.UI;
using NUnit.Framework;

using TorveNor.Utilities.FrameworkUnitTests;
// ReSharper disable UnusedMember.Global

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Form_Controls.List_Controls
{
    /// <summary>
    /// Holds seven NUnit tests, one per behaviour area of the auto-complete box, and the
    /// FrameworkUnitTestCategory attribute files them under form list controls. The class keeps no
    /// fields, so no state is shared between tests; every piece of state lives in the local
    /// variables of each test's lambda.
    /// </summary>
    [FrameworkUnitTestCategory("Form Controls", "Form List Controls")]
    [TestFixture]
    class SilverAutoCompleteBoxTest : BaseUnitTest
    {
        /// <summary>
        /// Checks the first page's initial state (load, help message, preselected values, static
        /// list items), then required validation after a submit click. It then submits a filled
        /// form, checks the value on the next form, and finally checks disabled controls and a
        /// two-argument search on that next form.
        /// </summary>
        [Test]
        public void BasicTest()
        {
            // RunTest hands the browser driver to the lambda, and all steps run inside it; the
            // closing argument is passed as false in every test of this class.
            WebTestRunner.RunTest(driver =>
            {
                // The second argument is the flow id that selects which page opens. All component
                // ids below are literal strings tied to that flow, with no shared constants, so a
                // changed flow definition means updating these strings by hand.
                RunFlowPage pgAutoCompleteBoxTest = new RunFlowPage(driver, "d6bd0a5e-b323-11e7-9c04-902b34cd2d01");
                // The spinner wait comes before any component lookup or assertion, so the checks
                // that follow run against a page that has finished loading rather than a partly
                // rendered one.
                pgAutoCompleteBoxTest.WaitForPortalSpinner();
                // Three boxes are fetched that differ only in where their list and selection come
                // from: static values, a constant input and a flow input. The submit button is
                // fetched with the same page model.
                SilverAutoCompleteBox autoCompleteWithStaticValues = pgAutoCompleteBoxTest.GetComponentByID<SilverAutoCompleteBox>("37ab9a20-a221-4406-9754-d36793b21e97");
                SilverAutoCompleteBox autoCompleteWithConstantInput = pgAutoCompleteBoxTest.GetComponentByID<SilverAutoCompleteBox>("d20c12d5-de1b-4543-a1c8-a240a3ef057e");
                SilverAutoCompleteBox autoCompleteWithFlowInput = pgAutoCompleteBoxTest.GetComponentByID<SilverAutoCompleteBox>("25ffe862-8487-4c6c-be50-22f44a382f74");
                SilverButton btnSubmit = pgAutoCompleteBoxTest.GetComponentByID<SilverButton>("bf4668ae-b779-4851-b980-c2f285aadf00");

                // The load check comes first so that a page that failed to render stops the test
                // with a clear message instead of failing on a later, less specific assertion.
                FrameworkUnitTestAssertion.Assert(autoCompleteWithStaticValues.IsLoaded(), "Unable to load auto complete box with static input on page.");
                // The help message is compared for exact equality with the shared WebTestConstants
                // value; on failure, both the expected and the actual text are put into the
                // message.
                FrameworkUnitTestAssertion.Assert((autoCompleteWithConstantInput.HelpMessage == WebTestConstants.HelpMessage), "Fail: Help message does not matched. Expected '" + WebTestConstants.HelpMessage + "' and actual is '" + autoCompleteWithConstantInput.HelpMessage + "'");
                // The item text deliberately mixes double quotes, backticks, backslashes, braces,
                // brackets and most punctuation marks. This exercises escaping all the way from
                // the list to the selected value and on to the next form. The same variable is
                // reused for the preselection check, the list check, the search and the final text
                // match, so editing it here changes all four.
                string selectedItem = "apple \"`~!@#$%^&*(\")_+=-`{12}][\\|;:/?.'>,</*-+.~!@#$%^&*(\")_+=-`{0O}][\\|;:/?.'>,</*-+.";
                // The static box is expected to show this item as selected before any user action,
                // so the selection comes from the flow's configured input.
                FrameworkUnitTestAssertion.Assert(autoCompleteWithStaticValues.HasSelected(selectedItem), "Selected input as constant is not working on Auto complete with static input." + "Expected:'" + selectedItem + " Getting:" + autoCompleteWithStaticValues.Text);
                // For the constant-input box the preselected value is the plain "Mumbai", which
                // contrasts with the special-character item of the static box.
                FrameworkUnitTestAssertion.Assert(autoCompleteWithConstantInput.HasSelected("Mumbai"), "Selected input as constant is not working on Auto complete with constant input." + "Expected:'Mumbai' Getting:" + autoCompleteWithConstantInput.Text);

                // The expected list has four entries with the special-character item first; every
                // entry must be found for the assertion to pass.
                FrameworkUnitTestAssertion.Assert(autoCompleteWithStaticValues.HasItems(new[] { selectedItem, "nokia", "oneplus", "LG" }), "Static input is not working on Auto Complete Box.");

                // This first submit click has no WaitForFormSubmit after it. The next assertions
                // read required-validation state on the same form, which the test expects because
                // the flow-input box is still empty.
                btnSubmit.Click();

                // Every HasRequiredValidation call in this file comes after a DataName assignment
                // on the same box. Keep that order when adding checks.
                autoCompleteWithStaticValues.DataName = "Auto Complete Box with static input";
                autoCompleteWithConstantInput.DataName = "Auto Complete Box with constant input";
                autoCompleteWithFlowInput.DataName = "Auto Complete Box with flow input";

                // The two checks are opposites: the constant-input box already has a value and
                // must not flag as required, while the flow-input box has nothing selected and
                // must flag.
                FrameworkUnitTestAssertion.Assert(!autoCompleteWithConstantInput.HasRequiredValidation(), "Auto complete box with constant input has required validation on it even if the selected input has been provided.");
                FrameworkUnitTestAssertion.Assert(autoCompleteWithFlowInput.HasRequiredValidation(), "Required validation is not working on auto complete box.");

                // Both boxes are filled before the second click, so this submit is the one
                // expected to succeed and move to the next form.
                autoCompleteWithStaticValues.SearchAndSelect(selectedItem);
                autoCompleteWithFlowInput.SearchAndSelect("BMW");

                btnSubmit.Click();

                // The wait for the form submit comes before the lookup of the result text box,
                // because that text box belongs to the next form.
                pgAutoCompleteBoxTest.WaitForFormSubmit();

                SilverTextBox autoCompleteTextBox = pgAutoCompleteBoxTest.GetComponentByID<SilverTextBox>("56156d69-100c-4d18-a9a1-94ec8a1a0bf7");
                // The text box is polled for up to five seconds until it equals the
                // special-character item. This checks that the full string survives the submit
                // unchanged.
                autoCompleteTextBox.AssertUntilTextMatch(selectedItem, "Auto complete box is not producing correctly", TimeSpan.FromSeconds(5));

                // These three controls belong to the second form and are looked up only after the
                // submit above has finished.
                SilverAutoCompleteBox autoCompleteBoxDisable = pgAutoCompleteBoxTest.GetComponentByID<SilverAutoCompleteBox>("750e3bbf-ab80-4b10-b605-5d38882f163d");
                SilverTextBox textboxDisable = pgAutoCompleteBoxTest.GetComponentByID<SilverTextBox>("3aa1fc4b-9721-4b6c-8747-f2d685365822");
                SilverCheckBox checkboxDisable = pgAutoCompleteBoxTest.GetComponentByID<SilverCheckBox>("0b2394f3-c211-4458-9518-9185072b9d0c");

                // The text box and the check box are expected to start disabled. The auto-complete
                // box next to them is still used for a search right after.
                FrameworkUnitTestAssertion.Assert(textboxDisable.IsDisabled(), "Fail: Textbox control is not disable even it is marked as initially disabled.");
                FrameworkUnitTestAssertion.Assert(checkboxDisable.IsDisabled(), "Fail: Checkbox control is not disable even it is marked as initially disabled.");
                // This overload is given a typed prefix "a" and the item "amba" separately. The
                // single-argument calls elsewhere pass only the item.
                autoCompleteBoxDisable.SearchAndSelect("a", "amba");
                // The selection is checked right after the search with no wait, so the test relies
                // on SearchAndSelect returning only after the value is in place.
                FrameworkUnitTestAssertion.Assert(autoCompleteBoxDisable.HasSelected("amba"), "Fail: Item 'amba' does not select from autocomplete searchbox list.");
            }, closeBrowser: false);
        }

        /// <summary>
        /// Covers data flows feeding an auto-complete box: run at startup, on value change, on exit
        /// and on auto run. It then covers a flow from the box to a text box, including clearing
        /// and resetting, and on a second form it covers two boxes sharing a data name and a third
        /// box driven by them.
        /// </summary>
        [Test]
        public void DataFlowTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                // This test opens a different flow, so none of the component ids here are valid on
                // the page used by BasicTest.
                RunFlowPage pgAutoCompleteBoxDataFlow = new RunFlowPage(driver, "295be9d6-b347-11e7-9c04-902b34cd2d01");
                pgAutoCompleteBoxDataFlow.WaitForPortalSpinner();
                // The same three expected items are used by four HasItems checks below, one for
                // each way a data flow can fill the list. Changing the array changes the
                // expectation for all four.
                var carMaker = new [] { "BMW", "Audi", "Ferrari" };

                // All components of the first form are fetched up front. The three boxes of the
                // second form are fetched later, after the submit.
                SilverAutoCompleteBox autoCompleteWithAutoRunAtStartup = pgAutoCompleteBoxDataFlow.GetComponentByID<SilverAutoCompleteBox>("c854b53b-c670-4f6a-bd2a-707336a28b7b");
                SilverAutoCompleteBox autoCompleteWithRunAtValueChangeDataFlow = pgAutoCompleteBoxDataFlow.GetComponentByID<SilverAutoCompleteBox>("f83df9d9-8a8b-431c-a3b8-d04225ed0037");
                SilverAutoCompleteBox autoCompleteWithRunAtExitDataFlow = pgAutoCompleteBoxDataFlow.GetComponentByID<SilverAutoCompleteBox>("f94f9c16-cdf6-4b46-841f-7196c7c7e76b");
                SilverAutoCompleteBox autoCompleteWithAutoRunDataFlow = pgAutoCompleteBoxDataFlow.GetComponentByID<SilverAutoCompleteBox>("a8f70245-c3fb-4dfa-882d-7f1ff8161d5c");
                SilverButton btnSubmit = pgAutoCompleteBoxDataFlow.GetComponentByID<SilverButton>("abd80b42-980b-4bd7-850d-9a37c9e053e5");
                SilverAutoCompleteBox autoCompleteWithDataFlowOn = pgAutoCompleteBoxDataFlow.GetComponentByID<SilverAutoCompleteBox>("4fd97dd1-174e-4207-ab41-a1e91861ba90");
                SilverTextBox commonTextBoxDestination = pgAutoCompleteBoxDataFlow.GetComponentByID<SilverTextBox>("1f8904d4-735a-4d8e-8169-e8d4b756cbc8");
                SilverEventButton clearFlowControl = pgAutoCompleteBoxDataFlow.GetComponentByID<SilverEventButton>("1f2b2104-7fe8-4862-a65c-48404a2da249");

                // Only the startup box is checked for load; the other controls are assumed present
                // once this one has rendered.
                FrameworkUnitTestAssertion.Assert(autoCompleteWithAutoRunAtStartup.IsLoaded(), "Unable to load auto complete box with DataFlow on page.");

                // The startup flow is expected to have filled the list before any interaction.
                // Selecting "Ferrari" right after gives the next box's value-change flow a source
                // value.
                FrameworkUnitTestAssertion.Assert(autoCompleteWithAutoRunAtStartup.HasItems(carMaker), "DataFlow run at startup is not working on auto complete box." + "Expected:" + string.Join(",", carMaker));
                autoCompleteWithAutoRunAtStartup.SearchAndSelect("Ferrari");

                // After selecting in this box, Tabout moves focus away; the next two assertions
                // expect focus to land on the run-at-exit box and that box's list to be filled.
                FrameworkUnitTestAssertion.Assert(autoCompleteWithRunAtValueChangeDataFlow.HasItems(carMaker), "DataFlow run on value auto complete value change is not working on auto complete box." + "Expected:" + string.Join(",", carMaker));
                autoCompleteWithRunAtValueChangeDataFlow.SearchAndSelect("Ferrari");
                autoCompleteWithRunAtValueChangeDataFlow.Tabout();

                // IsActiveWithWait is used instead of an immediate check, because focus after a
                // tab out and the exit flow may settle a little later.
                FrameworkUnitTestAssertion.Assert(autoCompleteWithRunAtExitDataFlow.IsActiveWithWait(), "Fail: autoCompleteWithRunAtExitDataFlow does not get focused after tabbing out fromautoCompleteWithRunAtValueChangeDataFlow");
                FrameworkUnitTestAssertion.Assert(autoCompleteWithRunAtExitDataFlow.HasItems(carMaker), "DataFlow run on exit from auto complete box is not working on auto complete box." + "Expected:" + string.Join(",", carMaker));

                // Selecting "A" here should run a flow that copies the value into the shared
                // destination text box. The steps below then clear this box and select again,
                // checking the text box after each change.
                autoCompleteWithDataFlowOn.SearchAndSelect("A");

                FrameworkUnitTestAssertion.Assert(autoCompleteWithDataFlowOn.HasSelected("A"), "Fail: Expected value is not displayed as selected ." + "Expected:'A' Getting:" + autoCompleteWithDataFlowOn.Text);

                // The destination is polled for up to ten seconds because the data flow runs
                // asynchronously after the value change.
                commonTextBoxDestination.AssertUntilTextMatch("A", "Fail: Data flow does not get triggered by auto complete box on value change event. Textbox is expected to have selected auto complete box value", TimeSpan.FromSeconds(10));

                // Focus is set and confirmed before the clear. The following keystrokes only reach
                // this box if it holds focus.
                autoCompleteWithDataFlowOn.SetFocus();
                FrameworkUnitTestAssertion.Assert(autoCompleteWithDataFlowOn.IsActiveWithWait(TimeSpan.FromSeconds(5)), "Fail: Silver Auto Complete Box does not get focus when setting focus on it");
     
                // The assigned string is a Selenium key sequence (Control with A, then Delete)
                // meant to select and erase the current text. The box is emptied by keyboard
                // input, as a user would do, rather than by assigning an empty value.
                autoCompleteWithDataFlowOn.Text = Keys.Control + "A" + Keys.Delete;

                // An empty expected string means the value-change flow must also run on clearing,
                // and must push an empty value into the text box.
                commonTextBoxDestination.AssertUntilTextMatch("", "Fail: Data flow does not get triggered by auto complete box on value change event when clearing auto complete box selected value manually. Textbox is expected to have selected auto complete box value", TimeSpan.FromSeconds(10));

                //Set value in auto complete box again.
                autoCompleteWithDataFlowOn.SearchAndSelect("A");

                // Re-selecting after the clear checks that the value-change flow still fires after
                // a cleared state. The same three-step check as before follows.
                FrameworkUnitTestAssertion.Assert(autoCompleteWithDataFlowOn.HasSelected("A"), "Fail: Expected value is not displayed as selected ." + "Expected:'A' Getting:" + autoCompleteWithDataFlowOn.Text);

                commonTextBoxDestination.AssertUntilTextMatch("A", "Data flow does not get triggered by auto complete box on value change event. Textbox is expected to have selected auto complete box value", TimeSpan.FromSeconds(10));

                // This button runs a flow that sets the box's value to null. The destination text
                // box and the box itself are then both expected to show empty text.
                clearFlowControl.Click();
                commonTextBoxDestination.AssertUntilTextMatch("", "Fail: Destination control 'Textbox' does not get updated as null when source control 'RadioList' is set to null via data flow.", TimeSpan.FromSeconds(10));
                // HasSelected is given an empty string to mean that nothing is selected, matching
                // how a cleared value reads in this test.
                FrameworkUnitTestAssertion.Assert(autoCompleteWithDataFlowOn.HasSelected(""), "Fail: Unable to set selected value of auto complete box as null via data flow. Expected no value to be selected but getting:'" + autoCompleteWithDataFlowOn.Text+ "'");

                // The auto-run box is focused first. Its items are only checked once focus is
                // confirmed, so the auto-run flow is expected to fire on focus.
                autoCompleteWithAutoRunDataFlow.SetFocus();
                FrameworkUnitTestAssertion.Assert(autoCompleteWithAutoRunDataFlow.IsActiveWithWait(), "Fail: autoCompleteWithAutoRunDataFlow does not get focused after click on it");

                FrameworkUnitTestAssertion.Assert(autoCompleteWithAutoRunDataFlow.HasItems(carMaker), "Auto run DataFlow is not working on auto complete box." + "Expected:" + string.Join(",", carMaker));

                // After the search, the box's own text is polled rather than checked once, because
                // the selected value can appear after the list closes.
                autoCompleteWithAutoRunDataFlow.SearchAndSelect("Audi");

                autoCompleteWithAutoRunDataFlow.AssertUntilTextMatch("Audi", "On Form 1: Unable to set value on the autocomplete box by searching and selecting value from the list", TimeSpan.FromSeconds(10));

                // This submit ends form 1. The wait is needed before looking up the three form-2
                // boxes, whose ids exist only on the next form.
                btnSubmit.Click();
                pgAutoCompleteBoxDataFlow.WaitForFormSubmit();

                SilverAutoCompleteBox autoCompleteBoxDataFlow1 = pgAutoCompleteBoxDataFlow.GetComponentByID<SilverAutoCompleteBox>("fb208f91-b726-4971-bea3-4766067cfcad");
                SilverAutoCompleteBox autoCompleteBoxDataFlow2 = pgAutoCompleteBoxDataFlow.GetComponentByID<SilverAutoCompleteBox>("3b322b85-c0b0-47b9-ba3f-717a627a7c74");
                SilverAutoCompleteBox autoCompleteBoxDataFlow3 = pgAutoCompleteBoxDataFlow.GetComponentByID<SilverAutoCompleteBox>("169e343f-e20b-419a-9316-9e76fdad1211");

                // All three form-2 boxes must load before any value checks.
                FrameworkUnitTestAssertion.Assert(autoCompleteBoxDataFlow1.IsLoaded(), "Fail: On Form 2: First AutoCompleteBox is not loaded on form load");
                FrameworkUnitTestAssertion.Assert(autoCompleteBoxDataFlow2.IsLoaded(), "Fail: On Form 2: Second AutoCompleteBox is not loaded on form load");
                FrameworkUnitTestAssertion.Assert(autoCompleteBoxDataFlow3.IsLoaded(), "Fail: On Form 2: Third AutoCompleteBox is not loaded on form load");

                // The poll on box 1 waits until the flow has set "A3". The direct comparison that
                // follows reads both boxes once, without waiting, and expects box 2 to show the
                // same value at that point.
                autoCompleteBoxDataFlow1.AssertUntilTextMatch("A3", "On Form 2: Selected value on AutoCompleteBox 1 and 2 does not match, when both control has same list item data name", TimeSpan.FromSeconds(10));

                FrameworkUnitTestAssertion.Assert((
                    autoCompleteBoxDataFlow1.Text == "A3" && 
                    autoCompleteBoxDataFlow2.Text == "A3"),
                    "Fail : On Form 2: Selected value on both AutoCompleteBox 1 and 2 does not match, when both control has same list item data name. Expected selected value: 'Tesla'. Selected value on first drop down list: " + autoCompleteBoxDataFlow1.Text + " and Selected value on second drop down list: " + autoCompleteBoxDataFlow2.Text
                );

                // Box 3 starts empty even though boxes 1 and 2 share a value. It is only filled by
                // the value-change flow exercised next.
                autoCompleteBoxDataFlow3.AssertUntilTextMatch("", "On Form 2: AutoCompleteBox 3 selected value is expected to be null on form load, but it has selected value", TimeSpan.FromSeconds(10));

                // Changing box 1 to "A1" is expected to update box 2, because the two share a data
                // name, and to update box 3 through the flow their change triggers.
                autoCompleteBoxDataFlow1.SearchAndSelect("A1");

                autoCompleteBoxDataFlow2.AssertUntilTextMatch("A1", "On Form 2: AutoCompleteBox 2 selected item does not get updated when changing value selected value from the list done on the AutoCompleteBox 1 when both control have same list item and selected item data name.", TimeSpan.FromSeconds(10));
                autoCompleteBoxDataFlow3.AssertUntilTextMatch("A1", "On Form 2: AutoCompleteBox 3 does not get updated value via data flow, which gets trigger via AutoCompleteBox 1 and 2 value change event where both AutoCompleteBox 1 and 2 have same list item and selected item data name.", TimeSpan.FromSeconds(10));
                // The clear is done on box 2, not box 1, to check that propagation works in both
                // directions between the pair. Box 3 is expected to follow to empty as well.
                autoCompleteBoxDataFlow2.Text = Keys.Control + "A" + Keys.Delete;
                autoCompleteBoxDataFlow1.AssertUntilTextMatch("", "On Form 2: AutoCompleteBox 1 selected item does not get updated when clearing value selected value on the AutoCompleteBox 2 when both control have same list item and selected item data name.", TimeSpan.FromSeconds(10));
                autoCompleteBoxDataFlow3.AssertUntilTextMatch("", "On Form 2: AutoCompleteBox 3 does not get updated value via data flow, which gets trigger via AutoCompleteBox 1 and 2 value change event where both AutoCompleteBox 1 and 2 have same list item and selected item data name.", TimeSpan.FromSeconds(10));
            }, closeBrowser: false);
        }

        /// <summary>
        /// Checks fatal and warning validation rules, defined directly and through flows, on the
        /// first form. It then checks an overridden required message and required and
        /// illegal-selection validation after submit attempts. On the next form it checks
        /// validation styling and the messages shown for valid values.
        /// </summary>
        [Test]
        public void ValidationTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                // The validation flow has its own page id. Seven boxes and a submit button are
                // fetched from the first form before any action.
                RunFlowPage pgAutoCompleteBoxValidation = new RunFlowPage(driver, "5f2cd660-b3da-11e7-9c04-902b34cd2d01");
                pgAutoCompleteBoxValidation.WaitForPortalSpinner();

                SilverAutoCompleteBox autoCompleteWithRequired = pgAutoCompleteBoxValidation.GetComponentByID<SilverAutoCompleteBox>("5f8c1bac-c3d5-4304-8050-9318e42d7766");
                SilverAutoCompleteBox autoCompleteToTestIllegalSelection = pgAutoCompleteBoxValidation.GetComponentByID<SilverAutoCompleteBox>("2601ad36-58cc-455b-9a15-7fcc6922430e");
                SilverAutoCompleteBox autoCompleteWithFatalValidation = pgAutoCompleteBoxValidation.GetComponentByID<SilverAutoCompleteBox>("47b5d8df-f875-4aba-99fb-e1c302b9cae2");
                SilverAutoCompleteBox autoCompleteWithFatalValidationViaFlow = pgAutoCompleteBoxValidation.GetComponentByID<SilverAutoCompleteBox>("1c65c536-4d88-49a5-a1c4-244292f8a5d1");
                SilverAutoCompleteBox autoCompleteWithWarningValidation = pgAutoCompleteBoxValidation.GetComponentByID<SilverAutoCompleteBox>("a4a0cb01-5b4f-4333-b7ca-ee782ac0fe9a");
                SilverAutoCompleteBox autoCompleteWithWarningValidationViaFlow = pgAutoCompleteBoxValidation.GetComponentByID<SilverAutoCompleteBox>("3e4000f9-eaec-4c60-b46f-f99e57adbe6a");
                SilverAutoCompleteBox autoCompleteWithOverrideRequiredMessage = pgAutoCompleteBoxValidation.GetComponentByID<SilverAutoCompleteBox>("51f3a34f-a879-4684-99ce-066eff29479c");
                SilverButton btnSubmit = pgAutoCompleteBoxValidation.GetComponentByID<SilverButton>("b7df8609-a0e3-40a7-bcaa-60a9e9c6ad81");

                // Only the required box is checked for load before the validation pattern starts.
                FrameworkUnitTestAssertion.Assert(autoCompleteWithRequired.IsLoaded(), "Unable to load auto complete box on page.");

                // Each validated box follows the same two steps: selecting "mumbai" must show the
                // rule's message, then selecting "delhi" must remove every validation. The
                // messages differ per box: "Not a valid selection", "Delhi must be selected",
                // "invalid item selected" and "Bad choice".
                autoCompleteWithFatalValidation.SearchAndSelect("mumbai");
                FrameworkUnitTestAssertion.Assert(autoCompleteWithFatalValidation.HasValidationWithMessage("Not a valid selection"),"Fatal validation rule is not working on Auto Complete Box.");
                autoCompleteWithFatalValidation.SearchAndSelect("delhi");
                // WaitUntilAllValidationsGone returns a bool that is asserted, so a validation
                // that lingers past its wait fails the test.
                FrameworkUnitTestAssertion.Assert(autoCompleteWithFatalValidation.WaitUntilAllValidationsGone(), "Fatal validation rule is not working on Auto Complete Box, validation is still present even after rule returns true");

                // Same pattern as above, but here the rule runs through a flow, so the message
                // text comes from that flow.
                autoCompleteWithFatalValidationViaFlow.SearchAndSelect("mumbai");
                FrameworkUnitTestAssertion.Assert(autoCompleteWithFatalValidationViaFlow.HasValidationWithMessage("Delhi must be selected"), "Fatal validation rule via flow is not working on Auto Complete Box.");
                autoCompleteWithFatalValidationViaFlow.SearchAndSelect("delhi");
                FrameworkUnitTestAssertion.Assert(autoCompleteWithFatalValidationViaFlow.WaitUntilAllValidationsGone(), "Fatal validation rule via flow is not working on Auto Complete Box, validation is still present even after rule returns true");

                // Warning-level rules are checked with the same select-invalid then select-valid
                // sequence as the fatal ones.
                autoCompleteWithWarningValidation.SearchAndSelect("mumbai");
                FrameworkUnitTestAssertion.Assert(autoCompleteWithWarningValidation.HasValidationWithMessage("invalid item selected"), "Warning validation rule is not working on Auto Complete Box.");
                autoCompleteWithWarningValidation.SearchAndSelect("delhi");
                FrameworkUnitTestAssertion.Assert(autoCompleteWithWarningValidation.WaitUntilAllValidationsGone(), "Warning validation rule is not working on Auto Complete Box, validation is still present even after rule returns true");

                autoCompleteWithWarningValidationViaFlow.SearchAndSelect("mumbai");
                FrameworkUnitTestAssertion.Assert(autoCompleteWithWarningValidationViaFlow.HasValidationWithMessage("Bad choice"), "Warning validation rule via flow is not working on Auto Complete Box.");
                autoCompleteWithWarningValidationViaFlow.SearchAndSelect("delhi");
                FrameworkUnitTestAssertion.Assert(autoCompleteWithWarningValidationViaFlow.WaitUntilAllValidationsGone(), "Warning validation rule via flow is not working on Auto Complete Box, validation is still present even after rule returns true");

                // This click is expected to be blocked by the empty box with the overridden
                // required message. The assertion reads that custom message, not a default one.
                btnSubmit.Click();
                FrameworkUnitTestAssertion.Assert(autoCompleteWithOverrideRequiredMessage.HasValidationWithMessage("Testing Override Required Message"), "Default required Message is not getting override with given required Message " );
                // Filling the box clears its required validation before the next submit attempt.
                autoCompleteWithOverrideRequiredMessage.SearchAndSelect("mumbai");
                FrameworkUnitTestAssertion.Assert(autoCompleteWithOverrideRequiredMessage.WaitUntilAllValidationsGone(), "Fail: Fatal validation still visible on autoCompleteWithOverrideRequiredMessage ");

                // The required and illegal-selection boxes are checked after this second click and
                // its wait, using the references fetched at the start of the test.
                btnSubmit.Click();
                pgAutoCompleteBoxValidation.WaitForFormSubmit();
                
                // DataName is set just before the required-validation check, in the same order as
                // elsewhere in this file.
                autoCompleteWithRequired.DataName = "Auto Complete Box with required";
                FrameworkUnitTestAssertion.Assert(autoCompleteWithRequired.HasRequiredValidation(), "Required validation is not working on Auto Complete Box.No validation is present even if nothing has been selected.");
                autoCompleteWithRequired.SearchAndSelect("delhi");
                FrameworkUnitTestAssertion.Assert(autoCompleteWithRequired.WaitUntilAllValidationsGone(), "Required validation must have gone after providing value to auto complete box.");

                autoCompleteToTestIllegalSelection.DataName = "Auto complete with illegal selection";
                // A box holding an illegal selection is expected to show required validation on
                // submit, the same as an empty box. Choosing "delhi" must then clear it.
                FrameworkUnitTestAssertion.Assert(autoCompleteToTestIllegalSelection.HasRequiredValidation(), "Required validation must be appear if the selected item is illegal and trying to submit the form.");
                autoCompleteToTestIllegalSelection.SearchAndSelect("delhi");
                FrameworkUnitTestAssertion.Assert(autoCompleteToTestIllegalSelection.WaitUntilAllValidationsGone(), "Required validation must have gone after providing legal value to auto complete box.");
                 // This submit, followed by its wait, moves to the form that holds the styled
                 // validation boxes.
                 btnSubmit.Click();
                 pgAutoCompleteBoxValidation.WaitForFormSubmit();
                
                // These five boxes and the Submit button belong to the next form. The Submit
                // button is a separate component from btnSubmit above.
                SilverAutoCompleteBox BreakLevelSurroundWithIconAndText = pgAutoCompleteBoxValidation.GetComponentByID<SilverAutoCompleteBox>("15468914-9ea1-4a9f-9269-5f29e0d31ccc");
                SilverAutoCompleteBox BreakLevelUnderLineWithIcon = pgAutoCompleteBoxValidation.GetComponentByID<SilverAutoCompleteBox>("2397677f-5acf-4a30-bbb6-bee7a665c787");
                SilverAutoCompleteBox BreakLevelOffWithText = pgAutoCompleteBoxValidation.GetComponentByID<SilverAutoCompleteBox>("155797f6-65f9-41b1-8167-436d0b9330b3");
                SilverAutoCompleteBox WarningLevelSurroundWithIconAndText = pgAutoCompleteBoxValidation.GetComponentByID<SilverAutoCompleteBox>("dec4271f-2311-452f-ba12-ca7b8a61df05");
                SilverAutoCompleteBox AutoCompleteBoxWarningValidation = pgAutoCompleteBoxValidation.GetComponentByID<SilverAutoCompleteBox>("5e964c0a-1a5d-4de4-bf97-cc0c909a2a6d");
                SilverButton Submit = pgAutoCompleteBoxValidation.GetComponentByID<SilverButton>("b6473e3f-09cb-4999-988f-f81e0ad7592c");

                // Validation is checked here after a Tabout, so the rule is expected to fire once
                // focus leaves the box, before any submit.
                BreakLevelSurroundWithIconAndText.SearchAndSelect("mumbai");
                BreakLevelSurroundWithIconAndText.Tabout();
                FrameworkUnitTestAssertion.Assert(BreakLevelSurroundWithIconAndText.HasValidationWithMessage("Not a valid selection"), "Fail: Validation on auto complete box labelled as 'Break Level Validation On Auto Complete Search(Outline - Surround & Display - Icon and Text)' does not appear even validation rule failed");
            
                // After this click, two further boxes that were never touched are expected to show
                // validation as well. The first box is checked again to confirm its message is
                // still there.
                Submit.Click();
            
                FrameworkUnitTestAssertion.Assert(BreakLevelOffWithText.HasValidationWithMessage("Not a valid selection"), "Fail: Validation on auto complete box labelled as 'Break Level Validation On Auto Complete Search(Outline - Off & Display - Text)' does not appear even validation rule failed");
                FrameworkUnitTestAssertion.Assert(BreakLevelSurroundWithIconAndText.HasValidationWithMessage("Not a valid selection"), "Fail: Validation on auto complete box labelled as 'Break Level Validation On Auto Complete Search(Outline - Surround & Display - Icon and Text)' does not appear even validation rule failed");
                FrameworkUnitTestAssertion.Assert(AutoCompleteBoxWarningValidation.HasValidationWithMessage("Not a valid selection"), "Fail: Validation on auto complete box labelled as 'Warning Level Validation On Auto Complete Search(Outline - Surround & Display - Icon and Text)' does not appear even validation rule failed");

                // Each call gives the outline style and display mode, then two colours in the rgba
                // form the browser reports for computed CSS, where the last value 1 means fully
                // opaque. The five calls cover surround, underline and off outlines with icon,
                // text and combined display.
                BreakLevelSurroundWithIconAndText.AssertCustomValidation(ValidationOutline.Surround, ValidationDisplay.IconAndText, "rgba(255, 0, 0, 1)", "rgba(255, 255, 0, 1)");
                BreakLevelUnderLineWithIcon.AssertCustomValidation(ValidationOutline.Underline, ValidationDisplay.Icon, "rgba(0, 67, 200, 1)", "rgba(188, 255, 219, 1)");
                BreakLevelOffWithText.AssertCustomValidation(ValidationOutline.Off, ValidationDisplay.Text, "rgba(128, 128, 128, 1)", "rgba(93, 212, 255, 1)");
                WarningLevelSurroundWithIconAndText.AssertCustomValidation(ValidationOutline.Surround, ValidationDisplay.IconAndText, "rgba(255, 0, 0, 1)", "rgba(255, 255, 0, 1)");
                AutoCompleteBoxWarningValidation.AssertCustomValidation(ValidationOutline.Surround, ValidationDisplay.IconAndText, "rgba(0, 112, 192, 1)", "rgba(188, 255, 219, 1)");
                
                // Both boxes get the valid value "delhi". Each must then lose all validations and
                // show the valid message "Selected value is valid".
                BreakLevelSurroundWithIconAndText.SearchAndSelect("delhi");
                WarningLevelSurroundWithIconAndText.SearchAndSelect("delhi");
            
                FrameworkUnitTestAssertion.Assert(BreakLevelSurroundWithIconAndText.WaitUntilAllValidationsGone(), "Fail: Validation should get remove from auto complete box if rule run with the correct value");
                FrameworkUnitTestAssertion.Assert(BreakLevelSurroundWithIconAndText.HasValidMessage("Selected value is valid"), "Fail: Valid validation message on auto complete box labelled as 'Break Level Auto Complete Search At Control Level' does not found after sending valid value to it.");
                FrameworkUnitTestAssertion.Assert(WarningLevelSurroundWithIconAndText.WaitUntilAllValidationsGone(), "Fail: Validation should get remove from auto complete box if rule run with the correct value");
                FrameworkUnitTestAssertion.Assert(WarningLevelSurroundWithIconAndText.HasValidMessage("Selected value is valid"), "Fail: Valid validation message on auto complete box labelled as ' Break Level Auto Complete Search At Form Level' does not found after sending valid value to it.");
            }, closeBrowser: false);
        }

        /// <summary>
        /// Checks that visibility and enabled-state rules react to the value of one driving box.
        /// Selecting "Mumbai" should show and enable controls; selecting "Delhi" should hide and
        /// disable them. It also checks the text colour of the disabled and enabled boxes.
        /// </summary>
        [Test]
        public void VisibilityAndEnableDisableTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                // All components for the visibility checks are on this one form; there is no
                // submit in this test.
                RunFlowPage pgAutoCompleteBoxVisibilityAndEnableDisable = new RunFlowPage(driver, "812c4876-b40b-11e7-9c04-902b34cd2d01");
                pgAutoCompleteBoxVisibilityAndEnableDisable.WaitForPortalSpinner();

                // controlToHitEventsOnVisibilityObject is the only box the test types into. All
                // the other boxes change state only through rules tied to its value.
                SilverAutoCompleteBox hideAutoCompleteBox = pgAutoCompleteBoxVisibilityAndEnableDisable.GetComponentByID<SilverAutoCompleteBox>("f78d60f3-e182-4528-9409-786fb7829f17");
                SilverAutoCompleteBox visibleIfMumbaiIsSelected = pgAutoCompleteBoxVisibilityAndEnableDisable.GetComponentByID<SilverAutoCompleteBox>("30b2950c-3711-487b-853b-a52e961afb40");
                SilverAutoCompleteBox disableAutoComplete = pgAutoCompleteBoxVisibilityAndEnableDisable.GetComponentByID<SilverAutoCompleteBox>("236db0a3-80cc-4f39-8453-02898f5be59e");
                SilverAutoCompleteBox enableAutoComplete = pgAutoCompleteBoxVisibilityAndEnableDisable.GetComponentByID<SilverAutoCompleteBox>("116a0552-68e7-4bcb-8c75-4753b937ea5e");
                SilverAutoCompleteBox controlToHitEventsOnVisibilityObject = pgAutoCompleteBoxVisibilityAndEnableDisable.GetComponentByID<SilverAutoCompleteBox>("88a9c186-1228-438c-8fee-eec339171e64");
                SilverButton GotoNext = pgAutoCompleteBoxVisibilityAndEnableDisable.GetComponentByID<SilverButton>("787b5692-ca30-4068-859e-393e463e78d7");

                FrameworkUnitTestAssertion.Assert(visibleIfMumbaiIsSelected.IsLoaded(), "Unable to load auto complete box on page.");
                // A zero timeout checks the hidden state right away, which verifies the initial
                // visibility setting rather than a rule that runs later.
                FrameworkUnitTestAssertion.Assert(hideAutoCompleteBox.IsHiddenWithWait(TimeSpan.FromSeconds(0)), "Auto complete box is not obeying the initially visible false property.");
                FrameworkUnitTestAssertion.Assert(disableAutoComplete.IsDisabled(), "Auto complete box is not obeying the initially enable false property.");
                // Selecting "Mumbai" should run the rules. The following checks use waits of up to
                // two seconds, since the rules apply shortly after the selection.
                controlToHitEventsOnVisibilityObject.SearchAndSelect("Mumbai");
                FrameworkUnitTestAssertion.Assert(hideAutoCompleteBox.IsVisibleWithWait(TimeSpan.FromSeconds(2)), "Auto complete box is not obeying the visibility rule, it is hidden even if rule returns true.");
                // IsVisible is checked without a wait, because the previous assertion has already
                // waited for the rules to apply.
                FrameworkUnitTestAssertion.Assert(visibleIfMumbaiIsSelected.IsVisible(), "Auto complete box is not obeying the visibility rule, it is hidden even if rule returns true.");
                FrameworkUnitTestAssertion.Assert(disableAutoComplete.IsEnabledWithWait(TimeSpan.FromSeconds(2)), "Auto complete box is not obeying the visibility rule, it is disable even if rule returns true.");
                FrameworkUnitTestAssertion.Assert(disableAutoComplete.IsEnabledWithWait(TimeSpan.FromSeconds(0)), "Auto complete box is not obeying the visibility rule, it is disable even if rule returns true.");

                // Selecting "Delhi" reverses the rule outcome. Every box is expected to hide or
                // disable within two seconds.
                controlToHitEventsOnVisibilityObject.SearchAndSelect("Delhi");
                FrameworkUnitTestAssertion.Assert(hideAutoCompleteBox.IsHiddenWithWait(TimeSpan.FromSeconds(2)), "Auto complete box is not obeying the visibility rule, it is visible even if rule returns false.");
                FrameworkUnitTestAssertion.Assert(visibleIfMumbaiIsSelected.IsHiddenWithWait(TimeSpan.FromSeconds(2)), "Auto complete box is not obeying the visibility rule, it is visible even if rule returns false.");
                FrameworkUnitTestAssertion.Assert(disableAutoComplete.IsDisabledWithWait(TimeSpan.FromSeconds(2)), "Auto complete box is not obeying the visibility rule, it is enable even if rule returns false.");
                FrameworkUnitTestAssertion.Assert(enableAutoComplete.IsDisabledWithWait(TimeSpan.FromSeconds(2)), "Auto complete box is not obeying the visibility rule, it is enable even if rule returns false.");
                FrameworkUnitTestAssertion.Assert(disableAutoComplete.IsDisabledWithWait(TimeSpan.FromSeconds(2)), "disableAutoComplete box is not obeying the visibility rule, it is enable even if rule returns false.");
                // A computed colour of rgba(255, 255, 255, 0) has alpha 0, which is fully
                // transparent, so the disabled box's text is expected to be invisible.
                disableAutoComplete.AssertTextBoxStyle("color", "rgba(255, 255, 255, 0)", "Fail: Expected color of disableAutoComplete as transparent(rgba(255, 255, 255, 0))");
                FrameworkUnitTestAssertion.Assert(enableAutoComplete.IsDisabledWithWait(TimeSpan.FromSeconds(2)), "enableAutoComplete box is not obeying the visibility rule, it is enable even if rule returns false.");
                // The box that is not transparent is expected to have opaque black text, rgba(0,
                // 0, 0, 1), while it is disabled.
                enableAutoComplete.AssertTextBoxStyle("color", "rgba(0, 0, 0, 1)", "Fail: Expected css property - color of enableAutoComplete as rgba(0, 0, 0, 1))");
            }, closeBrowser: false);
        }

        /// <summary>
        /// Checks that font settings from the form, from the control and from a custom CSS class
        /// reach both the drop-down items and the text box. It also checks the watermark text shown
        /// as the input's placeholder.
        /// </summary>
        [Test]
        public void DisplayAttributeTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                // The three font boxes are checked in order: form font, control font, then custom
                // class.
                RunFlowPage pgAutoCompleteBoxDisplayAttribute = new RunFlowPage(driver, "5c573e9e-b7ee-11e7-9c04-902b34cd2d01");
                pgAutoCompleteBoxDisplayAttribute.WaitForPortalSpinner();
                SilverAutoCompleteBox autoCompleteBoxFormFontAttribute = pgAutoCompleteBoxDisplayAttribute.GetComponentByID<SilverAutoCompleteBox>("de25a21d-fade-4036-8dcc-b38fecd687a5");
                SilverAutoCompleteBox autoCompleteBoxControlFontAttribute = pgAutoCompleteBoxDisplayAttribute.GetComponentByID<SilverAutoCompleteBox>("0cdff85b-ecc3-4107-b20b-0820204d73b5");
                SilverAutoCompleteBox autoCompleteBoxCustomFontAttribute = pgAutoCompleteBoxDisplayAttribute.GetComponentByID<SilverAutoCompleteBox>("5d3abcce-5eb3-4757-a259-e8d7bf65cb8a");
                SilverAutoCompleteBox autoCompleteBoxBasicWaterMark = pgAutoCompleteBoxDisplayAttribute.GetComponentByID<SilverAutoCompleteBox>("114263ca-4f56-4f05-81cc-bc3876aed6c2");
                SilverButton btnGotoNext = pgAutoCompleteBoxDisplayAttribute.GetComponentByID<SilverButton>("02f0b423-abe6-4dc7-a2b2-5f2a17b6a983");

                // Only the first box is checked for load before the style assertions start.
                FrameworkUnitTestAssertion.Assert(autoCompleteBoxFormFontAttribute.IsLoaded(), "Unable to load AutoCompleteBox on the form");

                // Each drop-down style check passes the same search text "d", then a CSS property
                // and the expected computed value. Weight is given as "700" because computed
                // styles report bold as a number.
                autoCompleteBoxFormFontAttribute.AssertDropDownItemsStyle("d", "font-size", "15px", "Auto complete box list items are not obeying form font.");
                autoCompleteBoxFormFontAttribute.AssertDropDownItemsStyle("d", "color", "rgba(64, 175, 255, 1)", "Auto complete box list items are not obeying form font.");
                autoCompleteBoxFormFontAttribute.AssertDropDownItemsStyle("d", "font-weight", "700", "Auto complete box list items are not obeying form font.");
                autoCompleteBoxFormFontAttribute.AssertDropDownItemsStyle("d", "font-family", "verdana", "Auto complete box is not obeying form font.");
                // The drop-down items are checked before selecting. After "Delhi" is picked, the
                // same properties are checked on the text box itself.
                autoCompleteBoxFormFontAttribute.SearchAndSelect("D", "Delhi");

                autoCompleteBoxFormFontAttribute.AssertTextBoxStyle("font-size", "15px", "Auto complete box is not obeying form font.");
                autoCompleteBoxFormFontAttribute.AssertTextBoxStyle("color", "rgba(64, 175, 255, 1)", "Auto complete box is not obeying form font.");
                autoCompleteBoxFormFontAttribute.AssertTextBoxStyle("font-weight", "700", "Auto complete box is not obeying form font.");
                autoCompleteBoxFormFontAttribute.AssertTextBoxStyle("font-family", "verdana", "Auto complete box is not obeying form font.");

                // The control-level font overrides the form font with Georgia at 20px, and adds
                // italic and underline, which the form-level box does not check.
                autoCompleteBoxControlFontAttribute.AssertDropDownItemsStyle("d", "font-family", "Georgia", "Auto complete box is not obeying form font.");
                autoCompleteBoxControlFontAttribute.AssertDropDownItemsStyle("d", "font-size", "20px", "Auto complete box is not obeying custom font style at control level.");
                autoCompleteBoxControlFontAttribute.AssertDropDownItemsStyle("d", "color", "rgba(190, 227, 150, 1)", "Auto complete box is not obeying custom font style at control level.");
                autoCompleteBoxControlFontAttribute.AssertDropDownItemsStyle("d", "font-weight", "700", "Auto complete box is not obeying custom font style at control level.");
                autoCompleteBoxControlFontAttribute.AssertDropDownItemsStyle("d", "font-style", "italic", "Auto complete box is not obeying custom font style at control level.");
                autoCompleteBoxControlFontAttribute.AssertDropDownItemsStyle("d", "text-decoration", "underline", "Auto complete box is not obeying custom font style at control level.");
                // The two-argument search types "D" and picks "Dubai". The text-box checks below
                // use that selected value.
                autoCompleteBoxControlFontAttribute.SearchAndSelect("D", "Dubai");

                autoCompleteBoxControlFontAttribute.AssertTextBoxStyle("font-family", "Georgia", "Auto complete box is not obeying form font.");
                autoCompleteBoxControlFontAttribute.AssertTextBoxStyle("font-size", "20px", "Auto complete box is not obeying custom font style at control level.");
                autoCompleteBoxControlFontAttribute.AssertTextBoxStyle("color", "rgba(190, 227, 150, 1)", "Auto complete box is not obeying custom font style at control level.");
                autoCompleteBoxControlFontAttribute.AssertTextBoxStyle("font-weight", "700", "Auto complete box is not obeying custom font style at control level.");
                autoCompleteBoxControlFontAttribute.AssertTextBoxStyle("font-style", "italic", "Auto complete box is not obeying custom font style at control level.");
                autoCompleteBoxControlFontAttribute.AssertTextBoxStyle("text-decoration", "underline", "Auto complete box is not obeying custom font style at control level.");

                // The custom-class box is only checked on its text box, after a selection, with
                // size, colour and family.
                autoCompleteBoxCustomFontAttribute.SearchAndSelect("D","Delhi");

                autoCompleteBoxCustomFontAttribute.AssertTextBoxStyle("font-size", "20px", "Auto complete box list items are not obeying custom css class style.");
                autoCompleteBoxCustomFontAttribute.AssertTextBoxStyle("color", "rgba(0, 128, 0, 1)", "Auto complete box list items are not obeying custom css class style.");
                autoCompleteBoxCustomFontAttribute.AssertTextBoxStyle("font-family", "Courier New", "Auto complete box list items are not obeying custom css class style.");

                // Watermark text is read from the HTML placeholder attribute of the text input.
                // The attribute is read a second time only to build the failure message.
                FrameworkUnitTestAssertion.Assert(autoCompleteBoxBasicWaterMark.GetTextInputAttribute("placeholder") == "Test Watermark","Invalid watermark on auto complete box, Expected:'Test Watermark', Getting:" + autoCompleteBoxBasicWaterMark.GetTextInputAttribute("placeholder") + ".");
            }, closeBrowser: false);
        }

        /// <summary>
        /// Checks that a single key typed into each box fires the trigger set up for that key:
        /// moving focus to a control, triggering an action, running validation, or running a data
        /// flow.
        /// </summary>
        [Test]
        public void KeyTriggersTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                // Four boxes and a submit button are fetched. The submit button serves only as the
                // focus target of the go-to-control trigger.
                RunFlowPage pgAutoCompleteBoxDisplayKeyTriggers = new RunFlowPage(driver, "92f86547-b7fb-11e7-9c04-902b34cd2d01");
                pgAutoCompleteBoxDisplayKeyTriggers.WaitForPortalSpinner();

                SilverAutoCompleteBox autoCompleteWithGoToControl = pgAutoCompleteBoxDisplayKeyTriggers.GetComponentByID<SilverAutoCompleteBox>("6ef3186a-414f-4e6a-8d24-1f0dc640eba5");
                SilverAutoCompleteBox autoCompleteWithTriggerAction = pgAutoCompleteBoxDisplayKeyTriggers.GetComponentByID<SilverAutoCompleteBox>("64f9c036-00d4-426b-bed5-81c345bb831c");
                SilverAutoCompleteBox autoCompleteWithRunValidation = pgAutoCompleteBoxDisplayKeyTriggers.GetComponentByID<SilverAutoCompleteBox>("4b5a1256-d357-4004-842c-3ea8cc583de1");
                SilverAutoCompleteBox autoCompleteWithRunDataFlow = pgAutoCompleteBoxDisplayKeyTriggers.GetComponentByID<SilverAutoCompleteBox>("db073e79-d662-4281-9eff-a03b3a822577");
                SilverButton btnSubmit = pgAutoCompleteBoxDisplayKeyTriggers.GetComponentByID<SilverButton>("d1bb0d2d-4902-4351-bf22-4e64b7cc9e4e");

                // Two of the four boxes are checked for load before the key presses.
                FrameworkUnitTestAssertion.Assert(autoCompleteWithGoToControl.IsLoaded(), "Unable to load Auto Complete Box on the form.");
                FrameworkUnitTestAssertion.Assert(autoCompleteWithRunDataFlow.IsLoaded(), "Unable to load Auto Complete Box on the form.");

                // Each trigger check focuses the box before appending its key, because AppendText
                // acts on the focused input and the trigger is expected to fire on that keystroke.
                autoCompleteWithGoToControl.SetFocus();
                autoCompleteWithGoToControl.AppendText("A");
                // Typing "A" is expected to move focus to the submit button; IsActiveWithWait
                // allows time for the focus to move.
                FrameworkUnitTestAssertion.Assert(btnSubmit.IsActiveWithWait(), "'GoToControl' key trigger is not working on the Auto complete box, Submit button must be focused.");

                autoCompleteWithRunValidation.SetFocus();
                // Typing "C" is expected to run validation, which shows the "Delhi must be
                // selected" message.
                autoCompleteWithRunValidation.AppendText("C");
                FrameworkUnitTestAssertion.Assert(autoCompleteWithRunValidation.HasValidationWithMessage("Delhi must be selected"), "'RunValidation' key trigger is not working on the Auto complete box.");

                autoCompleteWithTriggerAction.SetFocus();
                // Typing "B" triggers an action whose effect is checked on a different box. The
                // go-to-control box is expected to show required validation, so its DataName is
                // set just before the check.
                autoCompleteWithTriggerAction.AppendText("B");
                autoCompleteWithGoToControl.DataName = "Go to control Auto Complete Box";
                FrameworkUnitTestAssertion.Assert(autoCompleteWithGoToControl.HasRequiredValidation(), "'TriggerAction' key trigger is not working on the Auto complete box.");

                autoCompleteWithRunDataFlow.SetFocus();
                // Typing "Z" is expected to run a data flow that fills this box's list with the
                // three car makers.
                autoCompleteWithRunDataFlow.AppendText("Z");
                var items = new [] { "BMW", "Audi", "Ferrari" };
                FrameworkUnitTestAssertion.Assert(autoCompleteWithRunDataFlow.HasItems(items), "'RunDataFlow' key trigger is not working on the Auto complete box." + "Expected items:" + string.Join(",", items));
            }, closeBrowser: false);
        }

        /// <summary>
        /// Checks outcome rules that leave the form in three ways: on value change, on exit, and on
        /// an editable box whose condition leads to required validation. The test steps through
        /// forms, going back between the first two cases.
        /// </summary>
        [Test]
        public void OutcomeRuleTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                // The outcome flow has its own page id. Components are fetched form by form,
                // because each form replaces the previous one.
                RunFlowPage pgAutoCompleteBoxTriggerOutComeValidations = new RunFlowPage(driver, "066b79a2-b800-11e7-9c04-902b34cd2d01");
                pgAutoCompleteBoxTriggerOutComeValidations.WaitForPortalSpinner();
                SilverAutoCompleteBox AutoCompleteBoxTriggerOutcomeRule = pgAutoCompleteBoxTriggerOutComeValidations.GetComponentByID<SilverAutoCompleteBox>("ee126293-eb4b-4c2c-8647-8f95716d5db5");
                FrameworkUnitTestAssertion.Assert(AutoCompleteBoxTriggerOutcomeRule.IsLoaded(), "Fail: Auto complete box does not loaded.");
                // No button is clicked here. The selection alone is expected to fire the outcome
                // rule, which is why WaitForFormSubmit follows straight after.
                AutoCompleteBoxTriggerOutcomeRule.SearchAndSelect("Delhi");
                pgAutoCompleteBoxTriggerOutComeValidations.WaitForFormSubmit();
                // The destination text box and the back button are only looked up after the form
                // has changed, since they belong to the form reached through the outcome.
                SilverTextBox textboxDestination = pgAutoCompleteBoxTriggerOutComeValidations.GetComponentByID<SilverTextBox>("a76b94bc-435e-4bc0-b2ba-0e11ffe75818");
                SilverPreviousButton gotoNextPage = pgAutoCompleteBoxTriggerOutComeValidations.GetComponentByID<SilverPreviousButton>("742910dc-fd3c-4d06-9b83-02e446b1f3e6");
                // The text is read once without polling; the form-submit wait above is what gives
                // the next form time to show the carried value.
                FrameworkUnitTestAssertion.Assert(textboxDestination.Text == "Delhi", "Fail:'OutCome Rule Trigger on Value Changed', Text should be updated to the textbox present on next form, Expected:'Delhi', but getting:'" + textboxDestination.Text + "'");
                // Clicking this button and waiting returns to a form with the next box to test,
                // before the on-exit case starts.
                gotoNextPage.Click();
                pgAutoCompleteBoxTriggerOutComeValidations.WaitForFormSubmit();

                SilverAutoCompleteBox AutoCompleteBoxOutcomeRuleTriggerOnExit = pgAutoCompleteBoxTriggerOutComeValidations.GetComponentByID<SilverAutoCompleteBox>("6743fbcb-8651-4523-a5bf-b8d475857df0");
                FrameworkUnitTestAssertion.Assert(AutoCompleteBoxOutcomeRuleTriggerOnExit.IsLoaded(), "Fail: Auto complete box does not loaded.");
                AutoCompleteBoxOutcomeRuleTriggerOnExit.SearchAndSelect("Delhi");
                // For the on-exit rule, the selection alone should not leave the form. The Tabout
                // is what fires the outcome, and then the form-submit wait follows.
                AutoCompleteBoxOutcomeRuleTriggerOnExit.Tabout();
                pgAutoCompleteBoxTriggerOutComeValidations.WaitForFormSubmit();
                // Both variables are assigned again after the form change. The destination text
                // box has a different id here, while the button reuses the same id as before.
                textboxDestination = pgAutoCompleteBoxTriggerOutComeValidations.GetComponentByID<SilverTextBox>("8fc3655c-1fec-4433-af0f-86656bdf8858");
                gotoNextPage = pgAutoCompleteBoxTriggerOutComeValidations.GetComponentByID<SilverPreviousButton>("742910dc-fd3c-4d06-9b83-02e446b1f3e6");
                FrameworkUnitTestAssertion.Assert(textboxDestination.Text == "Delhi", "Fail:'OutCome Rule Trigger on Exit', Text should be updated to the textbox present on next form, Expected:'Delhi', but getting:'" + textboxDestination.Text + "'");
                gotoNextPage.Click();
                pgAutoCompleteBoxTriggerOutComeValidations.WaitForFormSubmit();

                // The last form has two boxes, one whose selection fires the rule and one that is
                // checked for the rule's effect.
                SilverAutoCompleteBox AutoCompleteBoxOutcomeRuleOnEditable = pgAutoCompleteBoxTriggerOutComeValidations.GetComponentByID<SilverAutoCompleteBox>("b8cf21fb-c435-4d97-a2a5-5c1bc2ce6959");
                SilverAutoCompleteBox AutoCompleteBoxOutcomeRuleCondition = pgAutoCompleteBoxTriggerOutComeValidations.GetComponentByID<SilverAutoCompleteBox>("50d8e318-cde6-4d21-b607-42e74b5102b6");
                FrameworkUnitTestAssertion.Assert(AutoCompleteBoxOutcomeRuleOnEditable.IsLoaded(), "Fail: Auto complete box does not loaded.");
                FrameworkUnitTestAssertion.Assert(AutoCompleteBoxOutcomeRuleCondition.IsLoaded(), "Fail: Auto complete box does not loaded.");

                // Selecting "Delhi" in the editable box is expected to make the outcome rule flag
                // required validation on the other box, which is left empty. DataName is set on
                // that box before the check, as for every other required-validation check in this
                // file.
                AutoCompleteBoxOutcomeRuleOnEditable.SearchAndSelect("Delhi");
                AutoCompleteBoxOutcomeRuleCondition.DataName = "Test Auto Complete Box";
                FrameworkUnitTestAssertion.Assert(AutoCompleteBoxOutcomeRuleCondition.HasRequiredValidation(), "Outcome rule is not working on the Auto complete box.");
            }, closeBrowser: false);
        }
    }
}
