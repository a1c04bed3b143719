/*
 * Four NUnit browser tests exercise the SilverAdvancedMaskedTextBox page model. Each test hands a
 * lambda to WebTestRunner.RunTest, opens a flow page by id, looks up controls by component id and
 * asserts they are loaded. It then types, focuses, tabs or clicks, and asserts the resulting text,
 * computed styles, validation messages, focus or navigation. Some controls belong to a form shown
 * only after a submit or an outcome rule, so they are looked up only after page.WaitForFormSubmit.
 * Within each test the order of steps carries state from one check to the next, so reordering
 * sections can change what each assertion sees.
 */
using System;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium.Remote;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Form_Controls.Input_Controls
{
    [TestFixture]
    public partial class SilverAdvancedMaskedTextBoxWebTest : BaseUnitTest
    {
        /// <summary>
        /// Checks the controls on a single form in sections: static value, maximum length,
        /// disabled, hidden, custom CSS, label style, watermark, required validation and then tab
        /// order. The required section must run before any value is typed into the required boxes,
        /// because it relies on the done click finding them empty.
        /// </summary>
        [Test]
        public void PropertiesTestForGeneralValueType()
        {
            // Everything inside the lambda uses the driver supplied by WebTestRunner, so the page
            // and control objects created here belong to that one browser session.
            WebTestRunner.RunTest(new Action<RemoteWebDriver>(driver =>
            {
                // Every component id looked up below must belong to the form this flow shows
                // first, since no navigation happens before the done click further down.
                RunFlowPage page = new RunFlowPage(driver, "1b8bc8c5-ae7c-11e7-9c07-902b34b3f4ae");

                //SilverAdvancedMaskedTextBox as 'alphabetValueMaskedTextBox'
                SilverAdvancedMaskedTextBox alphabetValueMaskedTextBoxControl = page
                    .GetComponentByID<SilverAdvancedMaskedTextBox>("e8ee8c7e-5300-488f-8cb0-ed06a59bb7d9");
                //SilverAdvancedMaskedTextBox as 'numericValueMaskedTextBox'
                SilverAdvancedMaskedTextBox numericValueMaskedTextBoxControl = page
                    .GetComponentByID<SilverAdvancedMaskedTextBox>("e7a5731c-8d65-4883-9857-5f7b86806e07");
                //SilverAdvancedMaskedTextBox as 'staicInputValueMaskedTextBox'
                SilverAdvancedMaskedTextBox staicInputValueMaskedTextBoxControl = page
                    .GetComponentByID<SilverAdvancedMaskedTextBox>("9b8c555c-1cb4-4621-a44d-3c238947e4d2");
                //SilverAdvancedMaskedTextBox as 'maxCharacterLengthMaskedTextBox'
                SilverAdvancedMaskedTextBox maxCharLengthMaskedTextBox = page
                    .GetComponentByID<SilverAdvancedMaskedTextBox>("2cad75c0-ac0c-46bc-9eda-58fea5fb8d78");
                // Used only by the IsDisabledWithWait check below.
                SilverAdvancedMaskedTextBox disabledMaskedTextBox = page
                    .GetComponentByID<SilverAdvancedMaskedTextBox>("ca3af508-e10e-45cd-9281-0fe30628567c");
                //SilverAdvancedMaskedTextBox as 'visibleMaskedTextBox'
                SilverAdvancedMaskedTextBox visibleMaskedTextBox = page
                    .GetComponentByID<SilverAdvancedMaskedTextBox>("a575888d-50b5-49af-87c4-3bfaa8703db6");
                //SilverAdvancedMaskedTextBox as 'customCSSAppliedMaskedTextBox'
                SilverAdvancedMaskedTextBox customCSSAppliedMaskedTextBox = page
                    .GetComponentByID<SilverAdvancedMaskedTextBox>("6cf97f8e-cc04-4193-b4b8-9caf075c73b0");
                //SilverAdvancedMaskedTextBox as 'customLabelAttributesAppliedMaskedTextBox'
                SilverAdvancedMaskedTextBox customLabelAttributesAppliedMaskedTextBox = page
                    .GetComponentByID<SilverAdvancedMaskedTextBox>("bde887a7-6297-43c1-bd78-0406d96d587f");
                //SilverAdvancedMaskedTextBox as 'maskedTextBoxWithGetRequiredFromDataAsTrue'
                SilverAdvancedMaskedTextBox maskedTextBoxWithGetRequiredFromDataAsTrue = page
                    .GetComponentByID<SilverAdvancedMaskedTextBox>("9819e338-ce4a-40a6-a4f5-c70f9af9babc");
                //SilverAdvancedMaskedTextBox as 'maskedTextBoxWithGetRequiredFromDataAsFalse'
                SilverAdvancedMaskedTextBox maskedTextBoxWithGetRequiredFromDataAsFalse = page
                    .GetComponentByID<SilverAdvancedMaskedTextBox>("5f9d21fd-19ab-40b5-a9f5-ad44dab6f3dd");



                //SilverAdvancedMaskedTextBox as 'requiredInputMaskedTextBox'
                SilverAdvancedMaskedTextBox requiredInputMaskedTextBox = page
                    .GetComponentByID<SilverAdvancedMaskedTextBox>("2f096c0e-da94-41a2-85fa-fb9b1a583fff");
                // The data name is assigned on the page object right after lookup and before any
                // check that reads this control's validation.
                requiredInputMaskedTextBox.DataName = "RequiredMaskedTextBox";
                // Clicking this button is the submit attempt that makes the required validations
                // in the Required section appear.
                SilverButton doneButton = page.GetComponentByID<SilverButton>("bcc204a7-1d2d-4d82-8ab5-e1dfdfe0a98f");

                // Validation
                FrameworkUnitTestAssertion.Assert(alphabetValueMaskedTextBoxControl.IsLoaded, "Fail: SilverAdvancedMaskedTextBox as 'alphabetValueMaskedTextBox' is not loaded on form.");
                // Load checks run before any interaction, so a control missing from the form fails
                // here with its own message rather than at a later, less specific step.
                FrameworkUnitTestAssertion.Assert(numericValueMaskedTextBoxControl.IsLoaded, "Fail: SilverAdvancedMaskedTextBox as 'numericValueMaskedTextBox' is not loaded on form.");
                FrameworkUnitTestAssertion.Assert(staicInputValueMaskedTextBoxControl.IsLoaded, "Fail: SilverAdvancedMaskedTextBox as 'staicInputValueMaskedTextBox' is not loaded on form.");
                FrameworkUnitTestAssertion.Assert(maxCharLengthMaskedTextBox.IsLoaded, "Fail: SilverAdvancedMaskedTextBox as 'maxCharacterLengthMaskedTextBox' is not loaded on form.");
                FrameworkUnitTestAssertion.Assert(customCSSAppliedMaskedTextBox.IsLoaded, "Fail: SilverAdvancedMaskedTextBox as 'customCSSAppliedMaskedTextBox' is not loaded on form.");
                FrameworkUnitTestAssertion.Assert(customLabelAttributesAppliedMaskedTextBox.IsLoaded, "Fail: SilverAdvancedMaskedTextBox as 'customLabelAttributesAppliedMaskedTextBox' is not loaded on form.");
                FrameworkUnitTestAssertion.Assert(maskedTextBoxWithGetRequiredFromDataAsTrue.IsLoaded, "Fail: SilverAdvancedMaskedTextBox as 'maskedTextBoxWithGetRequiredFromDataAsTrue' is not loaded on form.");
                FrameworkUnitTestAssertion.Assert(maskedTextBoxWithGetRequiredFromDataAsFalse.IsLoaded, "Fail: SilverAdvancedMaskedTextBox as 'maskedTextBoxWithGetRequiredFromDataAsFalse' is not loaded on form.");
                FrameworkUnitTestAssertion.Assert(requiredInputMaskedTextBox.IsLoaded, "Fail: SilverAdvancedMaskedTextBox as 'requiredInputMaskedTextBox' is not loaded on form.");


                // isStaticValue property
                FrameworkUnitTestAssertion.Assert(staicInputValueMaskedTextBoxControl.Text == "Static Value"
                    , string.Concat("Incorrect static input value, Expected:'Static Value', Getting:" + staicInputValueMaskedTextBoxControl.Text + ".")
                );

                // Maximum character length
                maxCharLengthMaskedTextBox.Text = "903921848500";
                // Twelve characters "903921848500" are typed and the first ten, "9039218485", are
                // expected back. The assertion passes only if the control drops the trailing "00"
                // typed past its limit.
                FrameworkUnitTestAssertion.Assert(maxCharLengthMaskedTextBox.Text == "9039218485"
                    , string.Concat("Maximum character length not working, Expected:'9039218485', Getting:" + maxCharLengthMaskedTextBox.Text + ".")
                );

                ////IsDisabled property
                FrameworkUnitTestAssertion.Assert(disabledMaskedTextBox.IsDisabledWithWait(), "Initially disabled masked text box is enabled.");

                ////IsHidden property
                FrameworkUnitTestAssertion.Assert(!visibleMaskedTextBox.IsVisible(), "Initially hidden masked text box is visible.");

                ////Custom CSS tests
                customCSSAppliedMaskedTextBox.AssertCssStyle("text-transform", "uppercase", "Custom CSS - Text Transform applied on masked text box does not match");
                // Only the top-side longhand border properties are compared, so a border set on
                // other sides alone is not covered by these checks.
                customCSSAppliedMaskedTextBox.AssertCssStyle("border-top-width", "1px", "Custom CSS - Border width applied on masked text box does not match");
                // Colours are compared as computed rgba(r, g, b, a) strings. The expected text
                // must match that format exactly, spaces and the alpha of 1 included.
                customCSSAppliedMaskedTextBox.AssertCssStyle("border-top-color", "rgba(42, 164, 235, 1)", "Custom CSS - Border Color applied to masked text box does not match");
                customCSSAppliedMaskedTextBox.AssertCssStyle("font-size", "18px", "Custom CSS - Font Size applied on masked text box does not match");
                customCSSAppliedMaskedTextBox.AssertCssStyle("background-color", "rgba(42, 164, 235, 1)", "Custom CSS - Background Color applied on masked text box does not match");
                customCSSAppliedMaskedTextBox.AssertCssStyle("color", "rgba(255, 255, 255, 1)", "Custom CSS - Color applied to input on masked text box does not match");
                // Bold is expected as the numeric weight "700", the form in which the computed
                // style is compared here.
                customCSSAppliedMaskedTextBox.AssertCssStyle("font-weight", "700", "Custom CSS - Font Weight applied to input on masked text box does not match");

                ////Custom Label Attribute tests
                customLabelAttributesAppliedMaskedTextBox.AssertTextInputStyle("color", "rgba(255, 0, 0, 1)", "Custom Label Attribute - Color applied on masked text box does not match");
                // This control is checked through AssertTextInputStyle rather than AssertCssStyle,
                // covering its label attribute settings instead of the custom CSS tested above.
                customLabelAttributesAppliedMaskedTextBox.AssertTextInputStyle("font-size", "12px", "Custom Label Attribute - Font Size applied on masked text box does not match");
                customLabelAttributesAppliedMaskedTextBox.AssertTextInputStyle("font-style", "italic", "Custom Label Attribute - Font Style applied on masked text box does not match");
                customLabelAttributesAppliedMaskedTextBox.AssertTextInputStyle("font-weight", "700", "Custom Label Attribute - Font Weight does not applied on masked text box");
                // Font family goes through the boolean HasFontFamily helper wrapped in an Assert,
                // not through an exact style comparison like the other label attributes.
                FrameworkUnitTestAssertion.Assert(customLabelAttributesAppliedMaskedTextBox.HasFontFamily("verdana"), "Fail : 'Custom Label Attribute - Font Family applied on masked text box does not match.");
                customLabelAttributesAppliedMaskedTextBox.AssertTextInputStyle("text-decoration", "underline", "Custom Label Attribute - Text Decoration does not applied on masked text box");

                // Watermark
                FrameworkUnitTestAssertion.Assert(requiredInputMaskedTextBox.Watermark == "Compulsory"
                    , string.Concat("Invalid watermark on advanced masked text box, Expected:'Compulsory', Getting:" + requiredInputMaskedTextBox.Watermark + ".")
                );

                // Required
                doneButton.Click();
                // The required checks below read validation state only after this wait. Without it
                // they could run before the submit attempt has produced any messages.
                page.WaitForFormSubmit();

                // The required box was never given a value, so the submit attempt should leave its
                // required validation visible.
                FrameworkUnitTestAssertion.Assert(requiredInputMaskedTextBox.HasRequiredValidation(), "No required validation is shown on Masked Text Box which has required outcome scenarios as true.");
                // This control's validation is matched by its exact message text rather than by
                // the generic required flag used for the other two.
                FrameworkUnitTestAssertion.Assert(maskedTextBoxWithGetRequiredFromDataAsTrue.HasValidationWithMessage("MaskedTextBox-GetRequiredFromDataAsTrue required"), "No validation is shown on MaskedTextBox box when 'Get required from data name' is true and required.");
                maskedTextBoxWithGetRequiredFromDataAsTrue.Text = "123";
                // The optional counterpart went through the same submit attempt, so here the
                // absence of required validation is asserted.
                FrameworkUnitTestAssertion.Assert(!maskedTextBoxWithGetRequiredFromDataAsFalse.HasRequiredValidation(), "Validation is shown on MaskedTextBox when 'Get required from data name' is true and optional.");

                // Keyboard behavior
                alphabetValueMaskedTextBoxControl.SetFocus();
                // Expected tab order is alphabet box, then done button, then numeric box. Each hop
                // is verified before the next tab is pressed.
                alphabetValueMaskedTextBoxControl.Tabout();
                // The negated check confirms focus has left the alphabet box. The next assertion
                // then confirms where it went.
                FrameworkUnitTestAssertion.Assert(!alphabetValueMaskedTextBoxControl.IsActiveWithWait(), "Focus should be lost from alphabetValueMaskedTextBox when clicked on tab.");

                // The done button must be the next stop after the alphabet box. If the form's tab
                // order changes, this assertion fails before the next one runs.
                FrameworkUnitTestAssertion.Assert(doneButton.IsActiveWithWait(), "Next button is not focused after tabbing out from MaskedTextBox.");
                // Tabbing from the button should move focus on to the numeric box.
                doneButton.Tabout();

                // Confirms the button gave up focus before checking which control received it.
                FrameworkUnitTestAssertion.Assert(!doneButton.IsActiveWithWait(), "Next button is still focused after tabbing out from it");
                // Completes the chain: the numeric box is the stop after the done button.
                FrameworkUnitTestAssertion.Assert(numericValueMaskedTextBoxControl.IsActiveWithWait(), "MaskedTextBox is not focused after tabbing out from button control.");
            }));
        }


        /// <summary>
        /// Checks which data flow trigger fills which box. A bare tab-out (exit) should fill only
        /// the exit box with "8485", while typing "1234" should fill only the two value-change
        /// boxes. The test then submits and checks the startup and auto-run boxes on the next form.
        /// </summary>
        [Test]
        public void DataFlowTestForNumberValueType()
        {
            WebTestRunner.RunTest(new Action<RemoteWebDriver>(driver =>
            {
                // All controls looked up before the done click belong to the first form of this
                // flow.
                RunFlowPage page = new RunFlowPage(driver, "ba57c433-ae86-11e7-9c07-902b34b3f4ae");
                // This box raises the events; the other three boxes receive values through data
                // flows.
                SilverAdvancedMaskedTextBox dataFlowTriggerMaskedTextBox = page
                    .GetComponentByID<SilverAdvancedMaskedTextBox>("cf5a6750-df9f-4330-b69b-31f6037003aa");
                SilverAdvancedMaskedTextBox valueChangeFlowMaskedTextBox = page
                    .GetComponentByID<SilverAdvancedMaskedTextBox>("27b4c95d-d44c-44ef-a11f-a1bc2507f10c");
                SilverAdvancedMaskedTextBox runOnValueChangeFlowMaskedTextBox = page
                    .GetComponentByID<SilverAdvancedMaskedTextBox>("59fc00b7-f3c9-4dd0-be1b-a83c5d9b4434");
                SilverAdvancedMaskedTextBox exitFlowMaskedTextBox = page
                    .GetComponentByID<SilverAdvancedMaskedTextBox>("31166847-f56b-4bc5-91d6-2ef3cb7680af");
                SilverButton doneButton = page.GetComponentByID<SilverButton>("a24dfbdd-f644-4536-a90d-ec69163d81bd");

                // Validation
                FrameworkUnitTestAssertion.Assert(dataFlowTriggerMaskedTextBox.IsLoaded, "Fail: MaskedTextBox which triggers DataFlow is not loaded on form.");
                FrameworkUnitTestAssertion.Assert(valueChangeFlowMaskedTextBox.IsLoaded, "Fail: MaskedTextBox which gets value via DataFlow which triggers by value change event is not loaded on form.");
                FrameworkUnitTestAssertion.Assert(runOnValueChangeFlowMaskedTextBox.IsLoaded, "Fail: MaskedTextBox which gets value via DataFlow which triggers by run on value change event is not loaded on form.");
                FrameworkUnitTestAssertion.Assert(exitFlowMaskedTextBox.IsLoaded, "Fail: MaskedTextBox which gets value via DataFlow which triggers by exit event is not loaded on form.");
                // The exit box must start empty, so the "8485" seen later can only come from the
                // tab-out below.
                FrameworkUnitTestAssertion.Assert((exitFlowMaskedTextBox.Text == string.Empty), "Fail: MaskedTextBox value does not match on form load. Expected empty value but getting '" + exitFlowMaskedTextBox.Text + "'");

                // Focus is placed on the trigger box without typing, so the following tab-out
                // produces an exit event and no value change.
                dataFlowTriggerMaskedTextBox.SetFocus();
                // Confirms focus actually arrived. Otherwise the tab-out would not leave this box
                // and no exit would occur.
                FrameworkUnitTestAssertion.Assert(dataFlowTriggerMaskedTextBox.IsActiveWithWait(), "Fail: MaskedTextBox which triggers data flow does get active after setting focus on it.");
                // Expected result of this exit: the exit box shows "8485" and both value-change
                // boxes stay empty, as the next three assertions check.
                dataFlowTriggerMaskedTextBox.Tabout();

                // Data Flow Trigger
                exitFlowMaskedTextBox.AssertUntilTextMatch("8485", "Data flow not working when Trigger is Exit only.");
                // Still empty here proves the exit event did not run the value-change flow.
                valueChangeFlowMaskedTextBox.AssertUntilTextMatch(string.Empty, "MaskedTextBox value does not match. Control was supposed to get value via DF which triggers on value change event gets value via DF which triggered on exit event.");
                runOnValueChangeFlowMaskedTextBox.AssertUntilTextMatch(string.Empty, "MaskedTextBox value does not match. Control was supposed to get value via DF which triggers on run on value change event gets value via DF which triggered on exit event.");

                // Changing the value should copy "1234" into both value-change boxes while the
                // exit box keeps "8485", showing the change did not rerun the exit flow.
                dataFlowTriggerMaskedTextBox.Text = "1234";
                valueChangeFlowMaskedTextBox.AssertUntilTextMatch("1234", "Data Flow - Trigger At Value Change not working on Masked Text Box.");
                runOnValueChangeFlowMaskedTextBox.AssertUntilTextMatch("1234", "Run On Value Change data flow not working on Masked Text Box.");
                // Rechecks the exit box after the value change; any text other than "8485" means
                // another event ran its flow.
                exitFlowMaskedTextBox.AssertUntilTextMatch("8485", "MaskedTextBox value does not match. Control was supposed to get value via DF which triggers on exit event gets value via DF which triggered by other event.");


                // Data flow run on form load
                doneButton.Click();
                // After this wait the next form is shown, which is why the two controls below are
                // looked up only now.
                page.WaitForFormSubmit();
                SilverAdvancedMaskedTextBox runOnPageLoadMaskedTextBox = page
                    .GetComponentByID<SilverAdvancedMaskedTextBox>("d067fbc2-e9e0-4cc0-b439-98a10b195c9f");
                SilverAdvancedMaskedTextBox autoRunMaskedTextBox = page
                    .GetComponentByID<SilverAdvancedMaskedTextBox>("c6d72013-be48-4b7f-a1c5-d43a5eb962c1");
                FrameworkUnitTestAssertion.Assert(runOnPageLoadMaskedTextBox.IsLoaded, "Fail: MaskedTextBox which gets value at startup is not loaded on form.");
                FrameworkUnitTestAssertion.Assert(autoRunMaskedTextBox.IsLoaded, "Fail: MaskedTextBox which gets value via auto run data flow is not loaded on form.");
                // The startup value is read once, directly, because it is expected as soon as the
                // form loads.
                FrameworkUnitTestAssertion.Assert((runOnPageLoadMaskedTextBox.Text == "8485"), string.Concat("Run At Startup data flow not working on masked text box, Expected:'8485', Getting:" + runOnPageLoadMaskedTextBox.Text + "."));

                // AutoRun - AutoRunInterval - IsEnabled properties
                autoRunMaskedTextBox.AssertUntilTextMatch("8485", "AutoRun data flow not working on Masked Text Box.", TimeSpan.FromSeconds(5));
            }));
        }

        /// <summary>
        /// Runs three rounds against outcome rules. Each round types "8" into a box with a
        /// different trigger event and waits for the submit. It then finds the previous button on
        /// the form reached through the rule and, in the first two rounds, clicks it to return.
        /// Finding that button is the evidence the rule fired.
        /// </summary>
        [Test]
        public void OutcomeRuleTestForNumberValueType()
        {
            WebTestRunner.RunTest(new Action<RemoteWebDriver>(driver =>
            {
                // Each round starts from the form this flow shows first, which is why the first
                // two rounds navigate back to it.
                RunFlowPage page = new RunFlowPage(driver, "ba57c424-ae86-11e7-9c07-902b34b3f4ae");

                SilverButton doneButton = page.GetComponentByID<SilverButton>("8e6edc18-2d86-444e-83bf-04c7e7f78e53");

                //OutcomeRule top 1 trigger action scenario - Masked Text Box
                SilverAdvancedMaskedTextBox outcomeValueChangeMaskedTextBox = page
                    .GetComponentByID<SilverAdvancedMaskedTextBox>("103486bf-0fee-4c41-a40d-70138263c429");

                // The value-change round needs no tab-out; typing the value alone is expected to
                // fire the rule.
                FrameworkUnitTestAssertion.Assert(outcomeValueChangeMaskedTextBox.IsLoaded, "Fail: Advanced Masked Text Box which triggers rule on 'Value Change' event is not loaded on form");
                // "8" is the value typed in all three rounds.
                outcomeValueChangeMaskedTextBox.Text = "8";
                // Waits for the navigation the rule should cause before looking for the previous
                // button.
                page.WaitForFormSubmit();
                // Looked up only after the wait, because the previous button lives on the form
                // reached through the outcome rule.
                var backButton = page
                    .GetComponentByID<SilverPreviousButton>("2f63587c-c723-4c68-8350-57dc8bb51374");
                FrameworkUnitTestAssertion.Assert(backButton.IsLoaded, "Fail: Previous Button is not loaded on the form");
                // Going back returns to the first form so the next trigger event can be tested
                // there.
                backButton.Click();
                page.WaitForFormSubmit();


                // Fetched after returning to the first form, not before the first round.
                SilverAdvancedMaskedTextBox outcomeExitMaskedTextBox = page
                    .GetComponentByID<SilverAdvancedMaskedTextBox>("faa91371-d1ad-457c-9cb7-b6048586fdbc");
                FrameworkUnitTestAssertion.Assert(outcomeExitMaskedTextBox.IsLoaded, "Fail: Advanced Masked Text Box which triggers rule on 'Exit' event is not loaded on form");
                // Unlike the value-change round, typing alone is not meant to be enough here.
                outcomeExitMaskedTextBox.Text = "8";
                // The tab-out supplies the exit event that this box's rule is triggered by. The
                // submit wait follows it.
                outcomeExitMaskedTextBox.Tabout();
                page.WaitForFormSubmit();
                // Looked up again by the same id after each navigation rather than reusing the
                // object from the first round.
                backButton = page
                    .GetComponentByID<SilverPreviousButton>("2f63587c-c723-4c68-8350-57dc8bb51374");
                FrameworkUnitTestAssertion.Assert(backButton.IsLoaded, "Fail: Previous Button is not loaded on the form");
                backButton.Click();
                page.WaitForFormSubmit();

                // Third round, on the first form again after the second back click.
                SilverAdvancedMaskedTextBox outcomeRunOnValueChangeMaskedTextBox = page
                    .GetComponentByID<SilverAdvancedMaskedTextBox>("d1bbde41-19dc-4c2a-8f7b-c5c1ac1de2d3");
                FrameworkUnitTestAssertion.Assert(outcomeRunOnValueChangeMaskedTextBox.IsLoaded, "Fail: Advanced Masked Text Box which triggers rule on 'Run On Value Change' event is not loaded on form");
                // As in the first round, the value is typed without a tab-out, so only a rule set
                // to run on value change can cause the navigation.
                outcomeRunOnValueChangeMaskedTextBox.Text = "8";
                // The round ends on the rule's target form. No back click follows, because this is
                // the last round.
                page.WaitForFormSubmit();
                backButton = page
                    .GetComponentByID<SilverPreviousButton>("2f63587c-c723-4c68-8350-57dc8bb51374");
                // The load check on the previous button is this round's only assertion. Its
                // message ties a missing button to the outcome rule not running.
                FrameworkUnitTestAssertion.Assert(backButton.IsLoaded, "Fail: Previous Button is not loaded on the form. Outcome rule does not execute when Run Rule On Value Change is true.");
            }));
        }


        /// <summary>
        /// Each numpad key pressed in the trigger box is mapped to a trigger type, and its effect
        /// is checked on another control: 3 runs validation, 1 moves focus to the done button, 2
        /// runs a data flow and 4 runs an action.
        /// </summary>
        [Test]
        public void TriggersTestForNumberValueType()
        {
            WebTestRunner.RunTest(new Action<RemoteWebDriver>(driver =>
            {
                RunFlowPage page = new RunFlowPage(driver, "ba57c430-ae86-11e7-9c07-902b34b3f4ae");

                SilverAdvancedMaskedTextBox triggerAppliedMaskedTextBox = page
                    .GetComponentByID<SilverAdvancedMaskedTextBox>("3aefcce0-8923-451f-b188-85903d492ce5");
                // The data name is assigned on the page object before any key is sent to this box.
                triggerAppliedMaskedTextBox.DataName = "TriggersAppliedAdvancedMaskedTextBox";
                SilverAdvancedMaskedTextBox maskedTextBoxForDataFlow = page
                    .GetComponentByID<SilverAdvancedMaskedTextBox>("cfe79a42-f842-4879-9dc9-759eebaa70b2");
                SilverAdvancedMaskedTextBox maskedTextBoxForActionAndValidation = page
                    .GetComponentByID<SilverAdvancedMaskedTextBox>("be55eb9f-98b5-4743-bcbb-68efd643338e");
                SilverEventButton eventButton = page
                    .GetComponentByID<SilverEventButton>("bb258e98-8881-48af-b65f-f4b300e5fe3a");
                // This button is both a load check target and the expected focus destination of
                // the NumberPad1 trigger.
                SilverButton doneButton = page.GetComponentByID<SilverButton>("7150ba79-fe7e-48fd-a661-0f3e435f9b85");

                // All five controls must be present before any key trigger is pressed, since each
                // trigger's effect shows up on a different one of them.
                FrameworkUnitTestAssertion.Assert(triggerAppliedMaskedTextBox.IsLoaded, "Fail: MaskedTextBox with key triggers is not loaded on form.");
                FrameworkUnitTestAssertion.Assert(maskedTextBoxForDataFlow.IsLoaded, "Fail: MaskedTextBox as 'maskedTextBoxSecondForTriggerRunDataFlow' is not loaded on form.");
                FrameworkUnitTestAssertion.Assert(maskedTextBoxForActionAndValidation.IsLoaded, "Fail: MaskedTextBox as 'maskedTextBoxThirdForTriggerActionAndRunValidation' is not loaded on form.");
                FrameworkUnitTestAssertion.Assert(eventButton.IsLoaded, "Fail: SilverEventButton is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(doneButton.IsLoaded, "Fail: SilverButton as 'Done' is not loaded on the form");

                //TriggerRunValidation
                triggerAppliedMaskedTextBox.SetFocus();
                triggerAppliedMaskedTextBox.SetFocus();
                // NumberPad3 should surface the "Validation Rule Broken" message on the action and
                // validation box.
                triggerAppliedMaskedTextBox.AppendText(OpenQA.Selenium.Keys.NumberPad3);
                FrameworkUnitTestAssertion.Assert(maskedTextBoxForActionAndValidation.HasValidationWithMessage("Validation Rule Broken"), "Trigger Type - RunValidation not working. Fatal validation was expected on Masked Text Box Box 3 but no validation found.");

                //TriggerGoToControl
                triggerAppliedMaskedTextBox.SetFocus();
                triggerAppliedMaskedTextBox.AppendText(OpenQA.Selenium.Keys.NumberPad1);
                // Focus landing on the done button is the only evidence checked for the
                // go-to-control trigger.
                FrameworkUnitTestAssertion.Assert(doneButton.IsActiveWithWait(), "Trigger Type - GoToControl not working. Done button is expected to get focus.");

                //TriggerDataFlow
                triggerAppliedMaskedTextBox.SetFocus();
                // The text "8485" is set before NumberPad2. The data-flow box is then expected to
                // show that same value, polled for up to the five-second span.
                triggerAppliedMaskedTextBox.Text = "8485";
                triggerAppliedMaskedTextBox.AppendText(OpenQA.Selenium.Keys.NumberPad2);
                maskedTextBoxForDataFlow.AssertUntilTextMatch("8485", "Trigger Type - RunDataFlow not working on Masked Text Box.", TimeSpan.FromSeconds(5));

                //TriggerAction
                triggerAppliedMaskedTextBox.SetFocus();
                // NumberPad4 is pressed while the trigger box still holds "8485". The action and
                // validation box is expected to show the same value, polled with a five-second
                // span.
                triggerAppliedMaskedTextBox.AppendText(OpenQA.Selenium.Keys.NumberPad4);
                maskedTextBoxForActionAndValidation.AssertUntilTextMatch("8485", "Trigger Type - TriggerAction not working.", TimeSpan.FromSeconds(5));
            }));
        }
    }
}
