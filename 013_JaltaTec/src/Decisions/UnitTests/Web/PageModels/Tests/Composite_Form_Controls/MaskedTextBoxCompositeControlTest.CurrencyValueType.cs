/*
 * Checks in a browser how masked text box controls behave with a currency value type: when
 * validation rules fire, how rules enable, disable, hide and show controls, static properties such
 * as watermark, max length and tab order, and data flows that fill the boxes. Each test passes a
 * delegate to WebTestRunner.RunTest, which supplies the RemoteWebDriver the delegate works with.
 * Inside it, a RunFlowPage is opened for one flow ID and the portal spinner is awaited. Composite
 * controls are then fetched by component ID before any assertion runs. Later steps in a test rely
 * on the text, focus and validation state left by earlier steps, so the order of steps matters.
 */
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using System;
using JaltaTec.UnitTests.Web;
using JaltaTec.UnitTests.Web.PageModels;
using Decisions.UnitTests.Web.PageModels.Controls.Composite_Form_Controls;
using JaltaTec.UnitTests;

namespace Decisions.UnitTests.Web.PageModels.Tests.Composite_Form_Controls
{
    [TestFixture]
    public partial class MaskedTextBoxCompositeControlTest : BaseUnitTest
    {
        /// <summary>
        /// Checks that a validation rule showing "Value should be 8" fires at the moment each box
        /// is configured for: on startup, on exit, on value change and on a button outcome, plus a
        /// warning-level variant.
        /// </summary>
        [Test]
        public void ValidationRuleTestForCurrencyValueType()
        {
            // The delegate is the whole test body; RunTest is given the delegate, null and false,
            // and supplies the driver it runs against.
            WebTestRunner.RunTest(delegate (OpenQA.Selenium.Remote.RemoteWebDriver driver)
            {
                // Opens the flow whose form holds the validation test controls; every component
                // lookup below goes through this page object.
                RunFlowPage testSubject = new RunFlowPage(driver, "6d2fcac4-66f9-11eb-9d0a-902b34b3f4ae");
                // Waits for the portal spinner before any lookup, so components are not searched
                // for while the form is still loading.
                testSubject.WaitForPortalSpinner();

                // Each box is fetched by its component ID on this form; the variable name records
                // which rule trigger that box is expected to use.
                MaskedTextBoxCompositeControl controlWithTriggerAsStartUpMaskedBox = testSubject.GetComponentByID<MaskedTextBoxCompositeControl>("f6952ae2-b517-4e22-918e-d12ae8603dae");
                MaskedTextBoxCompositeControl controlWithTriggerAsAllOutcomesMaskedBox = testSubject.GetComponentByID<MaskedTextBoxCompositeControl>("7d001f6b-b9b1-4101-94cd-d275430abe2c");
                MaskedTextBoxCompositeControl controlWithTriggerValueChangeMaskedBox = testSubject.GetComponentByID<MaskedTextBoxCompositeControl>("978106a8-4ba9-43d1-bb6e-f3f891827c3b");
                MaskedTextBoxCompositeControl controlWithHighlightBorderColorMaskedBox = testSubject.GetComponentByID<MaskedTextBoxCompositeControl>("bfb23952-e79f-4bf9-9aa3-6f3ead5b026c");
                MaskedTextBoxCompositeControl controlWithTriggerExitMaskedBox = testSubject.GetComponentByID<MaskedTextBoxCompositeControl>("e4b35e23-b72c-41b2-a68b-a97aeea11e4b");
                ButtonCompositeControl button = testSubject.GetComponentByID<ButtonCompositeControl>("7772744a-a4e5-45dd-810c-e66cc7b0930b");

                //Validate whether control are available on form
                FrameworkUnitTestAssertion.Assert(controlWithTriggerAsStartUpMaskedBox.IsLoaded, "Fail: MaskedTextBox which triggers rule on startup is not loaded on form.");
                // Each IsLoaded check stops the test early with a specific message, so a missing
                // control is not reported later as a rule failure.
                FrameworkUnitTestAssertion.Assert(controlWithTriggerAsAllOutcomesMaskedBox.IsLoaded, "Fail: MaskedTextBox which triggers rule on all outcome is not loaded on form");
                FrameworkUnitTestAssertion.Assert(controlWithTriggerValueChangeMaskedBox.IsLoaded, "Fail: MaskedTextBox which triggers rule on value change is not loaded on form");
                FrameworkUnitTestAssertion.Assert(controlWithTriggerExitMaskedBox.IsLoaded, "Fail: MaskedTextBox which triggers rule on exit event is not loaded on form");
                FrameworkUnitTestAssertion.Assert(button.IsLoaded, "Fail: Button control is not loaded on form.");

                //Trigger On Startup As True
                controlWithTriggerValueChangeMaskedBox.EnsureNoValidation();
                // Before any input, only the startup-triggered box may show validation; the other
                // boxes must be clean, which shows their rules did not run on load.
                controlWithTriggerExitMaskedBox.EnsureNoValidation();
                // The all-outcomes box must also be clean at this point, because its rule should
                // only run once an outcome is taken, here by the button click further down.
                controlWithTriggerAsAllOutcomesMaskedBox.EnsureNoValidation();
                // The startup box gets up to 10 seconds for the fatal message to appear, since the
                // rule runs as the form loads rather than in answer to a test action.
                FrameworkUnitTestAssertion.Assert(controlWithTriggerAsStartUpMaskedBox.HasValidationWithMessage("Value should be 8", TimeSpan.FromSeconds(10)), "Fail: Validation rule does not get trigger on startup. Fatal validation is not shown on the control when rule evaluates false.");

                //Trigger On Exit
                controlWithTriggerExitMaskedBox.Text = "5";
                // Setting the text alone is not meant to fire this box's rule; Tabout moves focus
                // away and raises the exit event the rule listens for.
                controlWithTriggerExitMaskedBox.Tabout();
                // With 5 entered the rule evaluates false, so the message must appear within 10
                // seconds.
                FrameworkUnitTestAssertion.Assert(controlWithTriggerExitMaskedBox.HasValidationWithMessage("Value should be 8", TimeSpan.FromSeconds(10)), "Fail: Validation rule does not trigger via exit event. Validation is not shown on the control when rule evaluates false.");
                controlWithTriggerExitMaskedBox.Text = "8";
                // Entering 8 and tabbing out again makes the rule evaluate true, which should
                // clear the message shown by the previous step.
                controlWithTriggerExitMaskedBox.Tabout();
                // WaitUntilAllValidationsGone confirms the earlier validation is removed, not just
                // that no new one was added.
                FrameworkUnitTestAssertion.Assert(controlWithTriggerExitMaskedBox.WaitUntilAllValidationsGone(), "Fail: Validation rule does not trigger via exit event. Validation should get hide when rule evaluates true.");

                //Trigger On Value Change
                controlWithTriggerValueChangeMaskedBox.Text = "5";
                // No Tabout is called here: the message must appear from the value change alone,
                // which sets this trigger apart from the exit trigger above.
                FrameworkUnitTestAssertion.Assert(controlWithTriggerValueChangeMaskedBox.HasValidationWithMessage("Value should be 8", TimeSpan.FromSeconds(10)), "Fail: Validation rule does not trigger via value change event. Validation is not shown on the control when rule evaluates false.");
                controlWithHighlightBorderColorMaskedBox.Text = "5";
                // This box is checked for a warning-level validation with its own message, "Value
                // is not 8", rather than the fatal "Value should be 8".
                controlWithHighlightBorderColorMaskedBox.AssertHasWarningValidationWithMessage("Value is not 8");
                // HasWarningValidations is asserted separately after the message check, so a
                // failure here points at the warning's label or border styling.
                FrameworkUnitTestAssertion.Assert(controlWithHighlightBorderColorMaskedBox.HasWarningValidations(), "Fail: Label or border color for the warning validation does not match. OR Waning validation is not shown on the control.");

                // Entering 8 without leaving the box should clear the value-change validation set
                // by the 5 above.
                controlWithTriggerValueChangeMaskedBox.Text = "8";
                FrameworkUnitTestAssertion.Assert(controlWithTriggerValueChangeMaskedBox.WaitUntilAllValidationsGone(), "Fail: Validation rule does not trigger via value change event. Validation should get hide when rule evaluates true.");
                // The warning box is also set to 8, and its warning must be gone as well.
                controlWithHighlightBorderColorMaskedBox.Text = "8";
                // EnsureNoValidation confirms that no validation of any kind is left on the
                // warning box.
                controlWithHighlightBorderColorMaskedBox.EnsureNoValidation();

                // Checked again after the other interactions, to prove the startup-triggered
                // message stays shown and is not cleared by later events or by time passing.
                FrameworkUnitTestAssertion.Assert(controlWithTriggerAsStartUpMaskedBox.HasValidationWithMessage("Value should be 8", TimeSpan.FromSeconds(10)), "Fail: Validation rule trigger on startup gets hide after sometime.");

                //Trigger On Outcome
                button.Click();
                // The button click takes an outcome, which should run the all-outcomes box's rule;
                // the box was clean at startup, so the message now has to come from this outcome.
                FrameworkUnitTestAssertion.Assert(controlWithTriggerAsAllOutcomesMaskedBox.HasValidationWithMessage("Value should be 8", TimeSpan.FromSeconds(10)), "Fail: Validation rule does not trigger via outcome path. Fatal validation is not shown on the control  when rule evaluates false.");
                // The value-change box still holds 8, so taking the outcome must not add a
                // validation to it.
                controlWithTriggerValueChangeMaskedBox.EnsureNoValidation();
            }, null, false);

        }

        /// <summary>
        /// Checks enable/disable and hide/show rules driven by the value of one masked box, at
        /// startup, on value change and on exit.
        /// </summary>
        [Test]
        public void VisibilityRuleForCurrencyValueType()
        {
            // Same runner pattern as the other tests: the delegate receives the driver, and the
            // remaining arguments are null and false.
            WebTestRunner.RunTest(delegate (OpenQA.Selenium.Remote.RemoteWebDriver driver)
            {
                // Opens the flow for the visibility and enablement rule form; the lookups below
                // are resolved on this page.
                RunFlowPage testSubject = new RunFlowPage(driver, "6d2fcadf-66f9-11eb-9d0a-902b34b3f4ae");
                // The spinner wait comes first so the startup rules have run before any state is
                // checked.
                testSubject.WaitForPortalSpinner();

                // testingController is the only box the test types into; every other control's
                // state is expected to follow rules that read its value.
                MaskedTextBoxCompositeControl testingController = testSubject.GetComponentByID<MaskedTextBoxCompositeControl>("f6952ae2-b517-4e22-918e-d12ae8603dae");
                MaskedTextBoxCompositeControl enableDisableOnStartup = testSubject.GetComponentByID<MaskedTextBoxCompositeControl>("283c4fef-faff-46e1-8347-eceda15392d2");
                MaskedTextBoxCompositeControl enableDisableOnValueChange = testSubject.GetComponentByID<MaskedTextBoxCompositeControl>("978106a8-4ba9-43d1-bb6e-f3f891827c3b");
                MaskedTextBoxCompositeControl enableDisableOnExit = testSubject.GetComponentByID<MaskedTextBoxCompositeControl>("e4b35e23-b72c-41b2-a68b-a97aeea11e4b");
                ButtonCompositeControl button = testSubject.GetComponentByID<ButtonCompositeControl>("7772744a-a4e5-45dd-810c-e66cc7b0930b");

                // The hide/show boxes are fetched in a separate group and are not given IsLoaded
                // checks, since some of them are expected to start hidden.
                MaskedTextBoxCompositeControl hideShowOnStartup = testSubject.GetComponentByID<MaskedTextBoxCompositeControl>("8aa888be-4f3a-4c9f-8835-7553aa21bcb4");
                MaskedTextBoxCompositeControl hideShowOnValueChange = testSubject.GetComponentByID<MaskedTextBoxCompositeControl>("3e6f840a-cf97-42e7-9f71-793b370509dc");
                MaskedTextBoxCompositeControl hideShowOnExit = testSubject.GetComponentByID<MaskedTextBoxCompositeControl>("066591c9-6cb9-440f-a3d0-92a2d9a1e460");

                //Validate whether control are available on form
                FrameworkUnitTestAssertion.Assert(enableDisableOnValueChange.IsLoaded, "Fail: MaskedTextBox as 'EnableDisableOnValueChange And InitiallyDisable' is not loaded on form.");
                // The enable/disable boxes and the button are confirmed present before their
                // states are checked.
                FrameworkUnitTestAssertion.Assert(enableDisableOnStartup.IsLoaded, "Fail: MaskedTextBox as 'EnableDisableOnStartup' is not loaded on form");
                FrameworkUnitTestAssertion.Assert(enableDisableOnExit.IsLoaded, "Fail: MaskedTextBox 'EnableDisableOnExit' is not loaded on form");
                FrameworkUnitTestAssertion.Assert(button.IsLoaded, "Fail: Button control is not loaded on form.");

                //At the startup WebAssertion
                enableDisableOnValueChange.EnsureControlIsDisabled("Control as 'onValueChangeEnableDisable' is not disabled via behavior");
                // The value-change controls start disabled and hidden by their behaviour settings,
                // so the later switch to enabled and visible can only come from the rule.
                hideShowOnValueChange.EnsureControlIsHidden("Control as 'onValueChangeHideShow' is not hidden via behavior");
                enableDisableOnExit.EnsureControlIsEnabled("Control as 'EnableDisableOnExit' is not enabled via behavior");
                // The exit controls start enabled and visible, so the later false evaluation on
                // exit has a visible state change to produce.
                hideShowOnExit.EnsureControlIsVisible("Control 'HideShowOnExit' is not visible via behavior");
                enableDisableOnStartup.EnsureControlIsDisabled("Control as 'EnableDisableOnStartup' is not disabled via rule at startup when rule evaluates false");
                // The startup-rule controls are disabled and hidden because their rule ran at load
                // and evaluated false with no value entered.
                hideShowOnStartup.EnsureControlIsHidden("Control as 'HideShowOnStartup' is not hidden via rule at startup when rule evaluates false");

                //At value change event
                testingController.Text = "8";
                // Typing 8 makes the rule true, and without any Tabout the value-change controls
                // must flip from their initial disabled and hidden state to enabled and visible.
                enableDisableOnValueChange.EnsureControlIsEnabled("Rule does not get trigger on value change event making control as enable when rule evaluates true where control was disable via behavior at startup.");
                hideShowOnValueChange.EnsureControlIsVisible("Rule does not get trigger on value change event making control as visible when rule evaluates true where control was hidden via behavior at startup.");

                testingController.Text = "5";
                // Changing the value to 5 must reverse both controls, which shows the rule runs
                // again on each change, not only the first time.
                enableDisableOnValueChange.EnsureControlIsDisabled("Rule does not get trigger on value change event making control as disable when rule evaluates false.");
                hideShowOnValueChange.EnsureControlIsHidden("Rule does not get trigger on value change event making control as hidden when rule evaluates false.");

                //At tab out event
                testingController.Text = "5";
                // The text is set to 5 again, and Tabout then raises the exit event, so the
                // exit-triggered rule evaluates with 5 and should disable and hide its controls.
                testingController.Tabout();
                // The exit controls were enabled and visible at startup, so this disabled state
                // can only come from the exit-triggered rule.
                enableDisableOnExit.EnsureControlIsDisabled("Rule does not get trigger on exit event making control as disable when rule evaluates false.");
                hideShowOnExit.EnsureControlIsHidden("Rule does not get trigger on exit event making control as hidden when rule evaluates false.");

                testingController.Text = "8";
                // Tabbing out with 8 makes the exit rule evaluate true, restoring the exit
                // controls to enabled and visible.
                testingController.Tabout();
                enableDisableOnExit.EnsureControlIsEnabled("Rule does not get trigger on exit event making control as enable when rule evaluates true.");
                hideShowOnExit.EnsureControlIsVisible("Rule does not get trigger on exit event making control as visible when rule evaluates true.");
            }, null, false);
        }

        /// <summary>
        /// Checks properties set in the form designer or from flow data: tab order, static input,
        /// watermark, max length, enabled and visible flags, required flags and raising value
        /// change only on exit.
        /// </summary>
        [Test]
        public void OtherPropertyTestForCurrencyValueType()
        {
            // The same runner call as the other tests, with the driver passed to the delegate.
            WebTestRunner.RunTest(delegate (OpenQA.Selenium.Remote.RemoteWebDriver driver)
            {
                // Opens the flow holding the property test controls.
                RunFlowPage testSubject = new RunFlowPage(driver, "6d2fca57-66f9-11eb-9d0a-902b34b3f4ae");
                testSubject.WaitForPortalSpinner();

                // Each lookup is followed by an IsLoaded check so a missing control fails with a
                // message naming its purpose; the hidden box has no such check because it is
                // expected to be hidden.
                MaskedTextBoxCompositeControl staticInputMaskedBox = testSubject.GetComponentByID<MaskedTextBoxCompositeControl>("f6952ae2-b517-4e22-918e-d12ae8603dae");
                FrameworkUnitTestAssertion.Assert(staticInputMaskedBox.IsLoaded, "Fail: MaskedTextBox with static input is not loaded on form.");
                MaskedTextBoxCompositeControl waterMarkMaskedBox = testSubject.GetComponentByID<MaskedTextBoxCompositeControl>("978106a8-4ba9-43d1-bb6e-f3f891827c3b");
                FrameworkUnitTestAssertion.Assert(waterMarkMaskedBox.IsLoaded, "Fail: MaskedTextBox with watermark is not loaded on form.");
                MaskedTextBoxCompositeControl maxLengthMaskedBox = testSubject.GetComponentByID<MaskedTextBoxCompositeControl>("e4b35e23-b72c-41b2-a68b-a97aeea11e4b");
                FrameworkUnitTestAssertion.Assert(maxLengthMaskedBox.IsLoaded, "Fail: MaskedTextBox with max length is not loaded on form.");
                MaskedTextBoxCompositeControl disabledFromFlowDataMaskedBox = testSubject.GetComponentByID<MaskedTextBoxCompositeControl>("be183c90-4ef7-4797-bfaf-f6dc68affc92");
                FrameworkUnitTestAssertion.Assert(disabledFromFlowDataMaskedBox.IsLoaded, "Fail: MaskedTextBox as disabled from flow data is not loaded on form.");
                MaskedTextBoxCompositeControl enabledFromFlowDataMaskedBox = testSubject.GetComponentByID<MaskedTextBoxCompositeControl>("49bf1b8f-e080-4dc5-80b9-6ed658dd8506");
                FrameworkUnitTestAssertion.Assert(enabledFromFlowDataMaskedBox.IsLoaded, "Fail: MaskedTextBox as enabled from flow data is not loaded on form.");
                MaskedTextBoxCompositeControl hiddenFromFlowDataMaskedBox = testSubject.GetComponentByID<MaskedTextBoxCompositeControl>("722b6b1d-453e-405b-9768-b1cc1acc4bd5");
                MaskedTextBoxCompositeControl visibleFromFlowDataMaskedBox = testSubject.GetComponentByID<MaskedTextBoxCompositeControl>("c0db131a-329a-454a-b511-3c9c8948ed1d");
                FrameworkUnitTestAssertion.Assert(visibleFromFlowDataMaskedBox.IsLoaded, "Fail: MaskedTextBox as visible from flow data is not loaded on form.");
                MaskedTextBoxCompositeControl isRequiredAsTrueMaskedBox = testSubject.GetComponentByID<MaskedTextBoxCompositeControl>("3f27f313-70de-4446-b936-da7d4f3ec4aa");
                FrameworkUnitTestAssertion.Assert(isRequiredAsTrueMaskedBox.IsLoaded, "Fail: MaskedTextBox with get required from input data as true is not loaded on form.");
                MaskedTextBoxCompositeControl isRequiredAsFalseMaskedBox = testSubject.GetComponentByID<MaskedTextBoxCompositeControl>("652771a8-402f-4d91-91c0-e7e55781dc03");
                FrameworkUnitTestAssertion.Assert(isRequiredAsFalseMaskedBox.IsLoaded, "Fail: MaskedTextBox with get required from input data as false is not loaded on form.");
                ButtonCompositeControl button = testSubject.GetComponentByID<ButtonCompositeControl>("7772744a-a4e5-45dd-810c-e66cc7b0930b");
                FrameworkUnitTestAssertion.Assert(button.IsLoaded, "Fail: Button control is not loaded on form.");
                MaskedTextBoxCompositeControl raiseValueChangeEventMaskedBox = testSubject.GetComponentByID<MaskedTextBoxCompositeControl>("95f2ccce-8e75-4ccf-b14a-5d688859fbcf");
                FrameworkUnitTestAssertion.Assert(raiseValueChangeEventMaskedBox.IsLoaded, "Fail: MaskedTextBox as 'Raise Value Change Event Only On Exit as True' is not loaded on form.");
                TextBoxCompositeControl textBoxCompositeControl = testSubject.GetComponentByID<TextBoxCompositeControl>("a689261f-27cc-4c24-8535-220b4948255b");
                FrameworkUnitTestAssertion.Assert(textBoxCompositeControl.IsLoaded, "Fail: TextBox is not loaded on form.");

                // On load, focus must already sit on the visible-from-flow-data box;
                // IsActiveWithWait allows up to 10 seconds for the form to set it.
                FrameworkUnitTestAssertion.Assert(visibleFromFlowDataMaskedBox.IsActiveWithWait(TimeSpan.FromSeconds(10)), "Fail: MaskedTextBoxCompositeControl with label text as 'VisibleFromFlowData' and tab index as 1 does not have focus on form load.");
                visibleFromFlowDataMaskedBox.Tabout();
                // One Tabout from that box must land on the button, so focus skips the disabled
                // and hidden boxes the failure message names as sitting between them in tab order.
                FrameworkUnitTestAssertion.Assert(button.IsActiveWithWait(TimeSpan.FromSeconds(10)), "Fail: Button with tab index 4 does not have focus when tabbing out from control whose index is 1 when in between we have disabled and hidden masked box with index as 2 and 3");
                button.Tabout();
                // The next Tabout, from the button, must reach the enabled-from-flow-data box.
                FrameworkUnitTestAssertion.Assert(enabledFromFlowDataMaskedBox.IsActiveWithWait(TimeSpan.FromSeconds(10)), "Fail: MaskedTextBoxCompositeControl with tab index 5 and label text as 'EnableFromFlowData' does not get focus when tabbing out from the button control which has tab index as 4.");

                // The button is clicked before the property checks, so the required-field checks
                // below run after this click.
                button.Click();
                // The static input box must show 8, the value given to it at design time, without
                // the test typing anything.
                staticInputMaskedBox.AssertUntilTextMatch("8", errorMessage: "Control does not show the static input provided at the form designer level on the Static Input box");
                // The watermark is read from the input's placeholder attribute rather than its
                // text, because a placeholder is not part of the value.
                FrameworkUnitTestAssertion.Assert(waterMarkMaskedBox.GetTextInputAttribute("placeholder") == "WaterMark", "Invalid watermark on control, Expected value: 'WaterMark', but Getting: '" + waterMarkMaskedBox.GetTextInputAttribute("placeholder") + "'.");
                maxLengthMaskedBox.Text = "123456789";
                // Worked example: typing "123456789" into a box with max length 5 keeps only the
                // first five characters, so the text must read "12345".
                maxLengthMaskedBox.AssertUntilTextMatch("12345", errorMessage: "Control max length property not working. Max length provided as 5.");
                disabledFromFlowDataMaskedBox.EnsureControlIsDisabled("DisabledFromFlowData property not working.");
                enabledFromFlowDataMaskedBox.EnsureControlIsEnabled("EnabledFromFlowData property not working.");
                // The hidden box is checked only through EnsureControlIsHidden, since it was never
                // expected to load visibly.
                hiddenFromFlowDataMaskedBox.EnsureControlIsHidden("HiddenFromFlowData property not working.");
                visibleFromFlowDataMaskedBox.EnsureControlIsVisible("VisibleFromFlowData property not working.");

                // The box whose required flag comes from input data as true must show its required
                // message; the box whose flag is false, checked next, must show nothing.
                isRequiredAsTrueMaskedBox.AssertHasValidationWithMessage("GetRequiredFromInputDataAsTrue required");
                isRequiredAsFalseMaskedBox.EnsureNoValidation();

                // Typing 8 into a box that raises value change only on exit must not yet push the
                // value through the data flow to the text box.
                raiseValueChangeEventMaskedBox.Text = "8";
                // The text box must still be empty while focus stays in the masked box.
                textBoxCompositeControl.AssertUntilTextMatch(string.Empty, errorMessage: "Raise Value Change Event On Exit property is not working correctly. Text box gets value via DF even when masked text box does not focus");
                raiseValueChangeEventMaskedBox.Tabout();
                // Tabbing out of the masked box moves focus to the text box, which is the exit
                // event that should release the value change.
                FrameworkUnitTestAssertion.Assert(textBoxCompositeControl.IsActiveWithWait(), "Fail: TextBox does not get focus when tabbing out from the masked text box.");
                // After that exit the data flow must carry 8 into the text box.
                textBoxCompositeControl.AssertUntilTextMatch("8", errorMessage: "Raise Value Change Event On Exit property is not working correctly. Text box does not value via DF even when focus is not from the masked text box");

            }, null, false);

        }

        /// <summary>
        /// Checks data flows that fill masked boxes at startup, by auto-run, on exit and on value
        /// change of a source box.
        /// </summary>
        [Test]
        public void DataFlowTestForDecimalValueType()
        {
            // The delegate again receives the driver from RunTest, with null and false as the
            // other arguments.
            WebTestRunner.RunTest(delegate (OpenQA.Selenium.Remote.RemoteWebDriver driver)
            {
                // Opens the data flow test form; the source box and the target boxes are all
                // looked up on this page.
                RunFlowPage testSubject = new RunFlowPage(driver, "ebb3841e-66fb-11eb-9d0a-902b34b3f4ae");
                // Waiting for the spinner lets the startup and auto-run data flows finish before
                // their results are read.
                testSubject.WaitForPortalSpinner();

                // staticInputMaskedBox is the source whose focus-out and value change drive the
                // exit and value-change data flows.
                MaskedTextBoxCompositeControl staticInputMaskedBox = testSubject.GetComponentByID<MaskedTextBoxCompositeControl>("f6952ae2-b517-4e22-918e-d12ae8603dae");
                MaskedTextBoxCompositeControl maskedBoxWhichGetValueViaValueChnageDF = testSubject.GetComponentByID<MaskedTextBoxCompositeControl>("978106a8-4ba9-43d1-bb6e-f3f891827c3b");
                MaskedTextBoxCompositeControl maskedBoxWhichGetValueViaExitDF = testSubject.GetComponentByID<MaskedTextBoxCompositeControl>("e4b35e23-b72c-41b2-a68b-a97aeea11e4b");
                MaskedTextBoxCompositeControl maskedBoxWhichGetValueViaStartupDF = testSubject.GetComponentByID<MaskedTextBoxCompositeControl>("35829b4b-3ce0-41c8-9350-43c8d665f140");
                MaskedTextBoxCompositeControl controlWithAutoRunDataFlow = testSubject.GetComponentByID<MaskedTextBoxCompositeControl>("7cb774c3-693c-4723-9237-b01fb7687ec4");
                // The button is fetched here but none of the steps below use it.
                ButtonCompositeControl button = testSubject.GetComponentByID<ButtonCompositeControl>("1d48911e-641e-439a-938e-4c62bd61a982");
                //Validate whether control are available on form
                FrameworkUnitTestAssertion.Assert(staticInputMaskedBox.IsLoaded, "Fail: MaskedTextBox which triggers DataFlow is not loaded on form.");
                // Each target box is confirmed loaded so a failed value check is not mistaken for
                // a missing control.
                FrameworkUnitTestAssertion.Assert(maskedBoxWhichGetValueViaValueChnageDF.IsLoaded, "Fail: MaskedTextBox which gets value via DataFlow which triggers by value change event is not loaded on form.");
                FrameworkUnitTestAssertion.Assert(maskedBoxWhichGetValueViaValueChnageDF.IsLoaded, "Fail: MaskedTextBox which gets value via DataFlow which triggers by run on value change event is not loaded on form.");
                FrameworkUnitTestAssertion.Assert(maskedBoxWhichGetValueViaExitDF.IsLoaded, "Fail: MaskedTextBox which gets value via DataFlow which triggers by exit event is not loaded on form.");
                FrameworkUnitTestAssertion.Assert(maskedBoxWhichGetValueViaStartupDF.IsLoaded, "Fail: MaskedTextBox which gets value via DataFlow at startup is not loaded on form.");
                FrameworkUnitTestAssertion.Assert(controlWithAutoRunDataFlow.IsLoaded, "Fail: MaskedTextBox which gets value via auto run data flow is not loaded on form.");

                // Both the startup box and the auto-run box must show 84.85 on load, with no
                // action from the test.
                maskedBoxWhichGetValueViaStartupDF.AssertUntilTextMatch("84.85", 5, "Run At Startup data flow not working on Masked Text Box.");
                controlWithAutoRunDataFlow.AssertUntilTextMatch("84.85", errorMessage: "AutoRun data flow not working on Masked Text Box.");
                // Replacing the startup box's value with 12.34 and tabbing out tests that the
                // startup data flow does not run again when focus leaves.
                maskedBoxWhichGetValueViaStartupDF.Text = "12.34";
                maskedBoxWhichGetValueViaStartupDF.Tabout();
                // The Tabout above moves focus to the auto-run box, which confirms where focus
                // went before the startup box is rechecked.
                FrameworkUnitTestAssertion.Assert(controlWithAutoRunDataFlow.IsActiveWithWait(), "Fail: MaskedTextBox with label text as 'GetValue-Event-AutoRun' does not get active.");
                // The startup box must keep 12.34; seeing 84.85 again would mean the startup flow
                // re-ran on the exit event.
                maskedBoxWhichGetValueViaStartupDF.AssertUntilTextMatch("12.34", 5, "Run At Startup data flow gets triggered on focus out event which is not expected");
                // The exit-triggered box is read directly and must still be empty, because the
                // source box has not had an exit event yet.
                FrameworkUnitTestAssertion.Assert(maskedBoxWhichGetValueViaExitDF.Text == string.Empty, "Fail: MaskedTextBox value does not match on form load. Expected empty value but getting '" + maskedBoxWhichGetValueViaExitDF.Text + "'");

                // Focus is set on the source box explicitly so that the next Tabout gives it an
                // exit event without any value change.
                staticInputMaskedBox.SetFocus();
                FrameworkUnitTestAssertion.Assert(staticInputMaskedBox.IsActiveWithWait(), "Fail: MaskedTextBox which triggers data flow does get active after setting focus on it.");
                staticInputMaskedBox.Tabout();
                // That exit event should run the exit data flow and fill the target box with
                // 84.85.
                maskedBoxWhichGetValueViaExitDF.AssertUntilTextMatch("84.85", errorMessage: "Data flow not working when Trigger is Exit only.");
                // The value-change target must still be empty, since the source only gained and
                // lost focus and its value did not change.
                FrameworkUnitTestAssertion.Assert(maskedBoxWhichGetValueViaValueChnageDF.Text == string.Empty, "Fail: MaskedTextBox value does not match on form load. Form rules get executed on control focus out when rule trigger is set as control value change. Expected empty value but getting '" + maskedBoxWhichGetValueViaValueChnageDF.Text + "'");

                // Worked example: setting the source box to 12.3 is a value change, so the
                // value-change data flow must copy 12.3 into its target box without a Tabout.
                staticInputMaskedBox.Text = "12.3";
                maskedBoxWhichGetValueViaValueChnageDF.AssertUntilTextMatch("12.3", errorMessage: "Data Flow - Trigger At Value Change not working on Masked Text Box.");

            }, null, false);

        }

    }
}
