/*
 * Runs browser tests of masked text box controls for the SSN and email address value types, each
 * on its own form opened through RunFlowPage with a flow ID. Every test body runs inside
 * WebTestRunner.RunTest, which supplies the Selenium driver. Each test waits for the portal
 * spinner, looks up controls by component ID and checks that they loaded. It then drives input
 * through Text, Tabout, SetFocus, AppendText and Click and asserts the visibility, enablement,
 * focus, text or validations of other controls. No state is shared between tests, but steps inside
 * a test depend on the values and focus left by earlier steps.
 */
using JaltaTec.UnitTests;
using JaltaTec.UnitTests.Web;
using JaltaTec.UnitTests.Web.PageModels;
using Decisions.UnitTests.Web.PageModels.Controls.Composite_Form_Controls;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium.Remote;
using System;

namespace Decisions.UnitTests.Web.PageModels.Tests.Composite_Form_Controls
{
    [TestFixture]
    public partial class MaskedTextBoxCompositeControlTest : BaseUnitTest
    {
        /// <summary>
        /// Checks rule-driven enable/disable and hide/show on an SSN masked box. The value
        /// "112233440" makes the rules true and "903921848" makes them false, as the assertion
        /// messages state. Value-change targets should react as soon as Text is set, and exit
        /// targets only after Tabout.
        /// </summary>
        [Test]
        public void VisibilityRuleForSSNValueType()
        {
            WebTestRunner.RunTest((driver =>
            {
                // Each test opens its own flow, so component IDs below are resolved against that
                // form only; the same ID can reappear in other tests on a different form.
                var page = new RunFlowPage(driver, "4627091d-671d-11eb-9d0a-902b34b3f4ae");
                // Lookups and assertions come after this wait so they run against the rendered
                // form rather than a loading one.
                page.WaitForPortalSpinner();

                // The source box whose value the rules read; the seven controls below are the
                // targets whose state the rules change.
                var maskedTextBoxControl = page.GetComponentByID<MaskedTextBoxCompositeControl>("f6952ae2-b517-4e22-918e-d12ae8603dae");
                var disabledOnStartUp = page.GetComponentByID<MaskedTextBoxCompositeControl>("283c4fef-faff-46e1-8347-eceda15392d2");
                var enableOnValueChange = page.GetComponentByID<MaskedTextBoxCompositeControl>("978106a8-4ba9-43d1-bb6e-f3f891827c3b");
                var disableOnExit = page.GetComponentByID<MaskedTextBoxCompositeControl>("e4b35e23-b72c-41b2-a68b-a97aeea11e4b");
                var buttonControl = page.GetComponentByID<ButtonCompositeControl>("7772744a-a4e5-45dd-810c-e66cc7b0930b");
                var hiddenOnStartUp = page.GetComponentByID<MaskedTextBoxCompositeControl>("8aa888be-4f3a-4c9f-8835-7553aa21bcb4");
                var showOnValueChange = page.GetComponentByID<MaskedTextBoxCompositeControl>("3e6f840a-cf97-42e7-9f71-793b370509dc");
                var showOnExit = page.GetComponentByID<MaskedTextBoxCompositeControl>("066591c9-6cb9-440f-a3d0-92a2d9a1e460");

                // Load checks run before any state checks so that a missing control fails with a
                // load message rather than a misleading behavior message.
                FrameworkUnitTestAssertion.Assert(enableOnValueChange.IsLoaded, "Fail: MaskedTextBox as 'EnableDisableOnValueChange And InitiallyDisable' is not loaded on form.");
                FrameworkUnitTestAssertion.Assert(disabledOnStartUp.IsLoaded, "Fail: MaskedTextBox as 'EnableDisableOnStartup' is not loaded on form");
                FrameworkUnitTestAssertion.Assert(disableOnExit.IsLoaded, "Fail: MaskedTextBox 'EnableDisableOnExit' is not loaded on form");
                FrameworkUnitTestAssertion.Assert(buttonControl.IsLoaded, "Fail: Button control is not loaded on form.");

                // Start states are the opposite of what the first rule change produces:
                // value-change targets begin disabled or hidden and exit targets begin enabled or
                // visible. Each later step therefore flips a state, and a rule that never fires
                // shows up as an unchanged control.
                enableOnValueChange.EnsureControlIsDisabled("Control as 'onValueChangeEnableDisable' is not disabled via behavior");
                showOnValueChange.EnsureControlIsHidden("Control as 'onValueChangeHideShow' is not hidden via behavior");
                disableOnExit.EnsureControlIsEnabled("Control as 'EnableDisableOnExit' is not enabled via behavior");
                showOnExit.EnsureControlIsVisible("Control 'HideShowOnExit' is not visible via behavior");
                disabledOnStartUp.EnsureControlIsDisabled("Control as 'EnableDisableOnStartup' is not disabled via rule at startup when rule evaluates false");
                hiddenOnStartUp.EnsureControlIsHidden("Control as 'HideShowOnStartup' is not hidden via rule at startup when rule evaluates false");
				
                // Setting Text without leaving the box fires only the value-change event. The true
                // value should enable and show the value-change targets.
                maskedTextBoxControl.Text = "112233440";
                enableOnValueChange.EnsureControlIsEnabled("Rule does not get trigger on value change event making control as enable when rule evaluates true where control was disable via behavior at startup.");
                showOnValueChange.EnsureControlIsVisible("Rule does not get trigger on value change event making control as visible when rule evaluates true where control was hidden via behavior at startup.");

                // Switching to the false value should reverse the value-change targets back to
                // disabled and hidden.
                maskedTextBoxControl.Text = "903921848";
                enableOnValueChange.EnsureControlIsDisabled("Rule does not get trigger on value change event making control as disable when rule evaluates false.");
                showOnValueChange.EnsureControlIsHidden("Rule does not get trigger on value change event making control as hidden when rule evaluates false.");

                // The value matches the one already entered, so no new value change happens and
                // the Tabout isolates the exit event. The exit targets should move from their
                // enabled/visible start state to disabled/hidden.
                maskedTextBoxControl.Text = "903921848";
                maskedTextBoxControl.Tabout();
                disableOnExit.EnsureControlIsDisabled("Rule does not get trigger on exit event making control as disable when rule evaluates false.");
                showOnExit.EnsureControlIsHidden("Rule does not get trigger on exit event making control as hidden when rule evaluates false.");

                // The true value followed by Tabout should bring the exit targets back to enabled
                // and visible, proving the exit rule works in both directions.
                maskedTextBoxControl.Text = "112233440";
                maskedTextBoxControl.Tabout();
                disableOnExit.EnsureControlIsEnabled("Rule does not get trigger on exit event making control as enable when rule evaluates true.");
                showOnExit.EnsureControlIsVisible("Rule does not get trigger on exit event making control as visible when rule evaluates true.");

            }));
        }

        /// <summary>
        /// Covers several masked box properties on an SSN form: tab order past disabled and hidden
        /// controls, static input, enablement and visibility from flow data,
        /// required-from-input-data validation, and raising the value change event only on exit.
        /// </summary>
        [Test]
        public void OtherPropertyTestForSSNValueType()
        {
            WebTestRunner.RunTest((driver =>
            {
                var page = new RunFlowPage(driver, "462708f2-671d-11eb-9d0a-902b34b3f4ae");
                page.WaitForPortalSpinner();
                var disabledFromFlowData = page.GetComponentByID<MaskedTextBoxCompositeControl>("f6952ae2-b517-4e22-918e-d12ae8603dae");
                FrameworkUnitTestAssertion.Assert(disabledFromFlowData.IsLoaded, "Fail: MaskedTextBox with static input is not loaded on form.");
                var withWaterMark = page.GetComponentByID<MaskedTextBoxCompositeControl>("978106a8-4ba9-43d1-bb6e-f3f891827c3b");
                FrameworkUnitTestAssertion.Assert(withWaterMark.IsLoaded, "Fail: MaskedTextBox with watermark is not loaded on form.");
                var withMaxLength = page.GetComponentByID<MaskedTextBoxCompositeControl>("e4b35e23-b72c-41b2-a68b-a97aeea11e4b");
                FrameworkUnitTestAssertion.Assert(withMaxLength.IsLoaded, "Fail: MaskedTextBox with max length is not loaded on form.");
                var disabledFromFlow = page.GetComponentByID<MaskedTextBoxCompositeControl>("be183c90-4ef7-4797-bfaf-f6dc68affc92");
                FrameworkUnitTestAssertion.Assert(disabledFromFlow.IsLoaded, "Fail: MaskedTextBox as disabled from flow data is not loaded on form.");
                var enabledFromFlow = page.GetComponentByID<MaskedTextBoxCompositeControl>("49bf1b8f-e080-4dc5-80b9-6ed658dd8506");
                FrameworkUnitTestAssertion.Assert(enabledFromFlow.IsLoaded, "Fail: MaskedTextBox as enabled from flow data is not loaded on form.");
                // Unlike the other controls, hideFromFlow is not load-checked, because it is
                // expected to be hidden; it is only checked later with EnsureControlIsHidden.
                var hideFromFlow = page.GetComponentByID<MaskedTextBoxCompositeControl>("722b6b1d-453e-405b-9768-b1cc1acc4bd5");
                var showFromFlow = page.GetComponentByID<MaskedTextBoxCompositeControl>("c0db131a-329a-454a-b511-3c9c8948ed1d");
                FrameworkUnitTestAssertion.Assert(showFromFlow.IsLoaded, "Fail: MaskedTextBox as visible from flow data is not loaded on form.");
                var getFromInputDataTrue = page.GetComponentByID<MaskedTextBoxCompositeControl>("3f27f313-70de-4446-b936-da7d4f3ec4aa");
                FrameworkUnitTestAssertion.Assert(getFromInputDataTrue.IsLoaded, "Fail: MaskedTextBox with get required from input data as true is not loaded on form.");
                var getFromInputDataFalse = page.GetComponentByID<MaskedTextBoxCompositeControl>("652771a8-402f-4d91-91c0-e7e55781dc03");
                FrameworkUnitTestAssertion.Assert(getFromInputDataFalse.IsLoaded, "Fail: MaskedTextBox with get required from input data as false is not loaded on form.");
                var button = page.GetComponentByID<ButtonCompositeControl>("7772744a-a4e5-45dd-810c-e66cc7b0930b");
                FrameworkUnitTestAssertion.Assert(button.IsLoaded, "Fail: Button control is not loaded on form.");
                var affectedByRaiseValueChangeEvent = page.GetComponentByID<MaskedTextBoxCompositeControl>("95f2ccce-8e75-4ccf-b14a-5d688859fbcf");
                FrameworkUnitTestAssertion.Assert(affectedByRaiseValueChangeEvent.IsLoaded, "Fail: MaskedTextBox as 'Raise Value Change Event Only On Exit as True' is not loaded on form.");
                var textBox = page.GetComponentByID<TextBoxCompositeControl>("a689261f-27cc-4c24-8535-220b4948255b");
                FrameworkUnitTestAssertion.Assert(textBox.IsLoaded, "Fail: TextBox is not loaded on form.");

                // Focus order is checked before any clicks or typing. Per the messages, focus
                // starts on tab index 1, Tabout skips the disabled and hidden boxes at indexes 2
                // and 3 to reach the button at 4, and a further Tabout reaches index 5.
                FrameworkUnitTestAssertion.Assert(showFromFlow.IsActiveWithWait(TimeSpan.FromSeconds(10)), "Fail: MaskedTextBoxCompositeControl with label text as 'VisibleFromFlowData' and tab index as 1 does not have focus on form load.");
                showFromFlow.Tabout();
                FrameworkUnitTestAssertion.Assert(button.IsActiveWithWait(TimeSpan.FromSeconds(10)), "Fail: Button with tab index 4 does not have focus when tabbing out from control whose index is 1 when in between we have disabled and hidden masked box with index as 2 and 3");
                button.Tabout();
                FrameworkUnitTestAssertion.Assert(enabledFromFlow.IsActiveWithWait(TimeSpan.FromSeconds(10)),
                    "Fail: MaskedTextBoxCompositeControl with tab index 5 and label text as 'EnableFromFlowData' does not get focus when tabbing out from the button control which has tab index as 4.");
                // The static-input, flow-data and validation checks below all run after this
                // click.
                button.Click();

                // The static value is expected in masked form, in three, two and four digit
                // groups; the limit argument 10 bounds how long the match is retried.
                disabledFromFlowData.AssertUntilTextMatch("848-50-8485",10,"Control does not show the static input provided at the form designer level on the Static Input box");

                disabledFromFlow.EnsureControlIsDisabled("DisabledFromFlowData property not working.");
                enabledFromFlow.EnsureControlIsEnabled("EnabledFromFlowData property not working.");
                hideFromFlow.EnsureControlIsHidden("HiddenFromFlowData property not working.");
                showFromFlow.EnsureControlIsVisible("VisibleFromFlowData property not working.");
                // The required flag comes from input data. The box given true must show a fatal
                // validation, and the box given false must show none.
                FrameworkUnitTestAssertion.Assert(getFromInputDataTrue.HasFatalValidations(), "No validation is displayed");
                getFromInputDataFalse.EnsureNoValidation();

                // Text is set while the box keeps focus. Because this box raises its value change
                // event only on exit, the data flow into textBox must not run yet.
                affectedByRaiseValueChangeEvent.Text = "112233440";

                // Expecting string.Empty proves that nothing was copied before the exit event.
                textBox.AssertUntilTextMatch(string.Empty,10,"Raise Value Change Event On Exit property is not working correctly. Text box gets value via DF even when masked text box does not focus");

                // Leaving the box fires the deferred event, and focus lands on textBox as the next
                // control.
                affectedByRaiseValueChangeEvent.Tabout();
                FrameworkUnitTestAssertion.Assert(textBox.IsActiveWithWait(), "Fail: TextBox does not get focus when tabbing out from the masked text box.");

                // The copied value arrives masked: "112233440" is split into 112, 23 and 3440 and
                // becomes "112-23-3440".
                textBox.AssertUntilTextMatch("112-23-3440",10,"Raise Value Change Event On Exit property is not working correctly. Text box does not value via DF even when focus is not from the masked text box");
            }));
        }

        /// <summary>
        /// Checks data flows on email masked boxes for four triggers: run at startup, auto run,
        /// trigger on exit only, and trigger on value change. Steps run in order because later
        /// emptiness checks rely on which flows have already fired.
        /// </summary>
        [Test]
        public void DataFlowTestForEmailAddressValueType()
        {
            WebTestRunner.RunTest((driver =>
            {
                var page = new RunFlowPage(driver, "74434cef-672d-11eb-9d0a-902b34b3f4ae");
                page.WaitForPortalSpinner();
                var triggerExitOnly = page.GetComponentByID<MaskedTextBoxCompositeControl>("f6952ae2-b517-4e22-918e-d12ae8603dae");
                var triggerBehaviorOnValueChangeEvent = page.GetComponentByID<MaskedTextBoxCompositeControl>("978106a8-4ba9-43d1-bb6e-f3f891827c3b");
                var getValueOnExit = page.GetComponentByID<MaskedTextBoxCompositeControl>("e4b35e23-b72c-41b2-a68b-a97aeea11e4b");
                var getValueAtStartUpRunFlow = page.GetComponentByID<MaskedTextBoxCompositeControl>("35829b4b-3ce0-41c8-9350-43c8d665f140");
                var getValueAtStartUpAutoRun = page.GetComponentByID<MaskedTextBoxCompositeControl>("7cb774c3-693c-4723-9237-b01fb7687ec4");
                var button = page.GetComponentByID<ButtonCompositeControl>("1d48911e-641e-439a-938e-4c62bd61a982");
                FrameworkUnitTestAssertion.Assert(triggerExitOnly.IsLoaded, "Fail: MaskedTextBox which triggers DataFlow is not loaded on form.");
                FrameworkUnitTestAssertion.Assert(triggerBehaviorOnValueChangeEvent.IsLoaded, "Fail: MaskedTextBox which gets value via DataFlow which triggers by value change event is not loaded on form.");
                FrameworkUnitTestAssertion.Assert(triggerBehaviorOnValueChangeEvent.IsLoaded, "Fail: MaskedTextBox which gets value via DataFlow which triggers by run on value change event is not loaded on form.");
                FrameworkUnitTestAssertion.Assert(getValueOnExit.IsLoaded, "Fail: MaskedTextBox which gets value via DataFlow which triggers by exit event is not loaded on form.");
                FrameworkUnitTestAssertion.Assert(getValueAtStartUpRunFlow.IsLoaded, "Fail: MaskedTextBox which gets value via DataFlow at startup is not loaded on form.");
                FrameworkUnitTestAssertion.Assert(getValueAtStartUpAutoRun.IsLoaded, "Fail: MaskedTextBox which gets value via auto run data flow is not loaded on form.");

                getValueAtStartUpRunFlow.AssertUntilTextMatch("admin@admin.com",5,"Run At Startup data flow not working on Masked Text Box.");
                getValueAtStartUpAutoRun.AssertUntilTextMatch("admin@admin.com",10,"AutoRun data flow not working on Masked Text Box.");

                //Data flow should not trigger on control focus out event when trigger is run on value change event.
                getValueAtStartUpRunFlow.Text = "a@a.com";
                getValueAtStartUpRunFlow.Tabout();
                FrameworkUnitTestAssertion.Assert(getValueAtStartUpAutoRun.IsActiveWithWait(), "Fail: MaskedTextBox with label text as 'GetValue-Event-AutoRun' does not get active.");
                getValueAtStartUpRunFlow.AssertUntilTextMatch("a@a.com",5,"Run At Startup data flow gets triggered on focus out event which is not expected");

                FrameworkUnitTestAssertion.Assert(getValueOnExit.Text == String.Empty, $"Fail: MaskedTextBox value does not match on form load. Expected empty value but getting '{getValueOnExit.Text}'");
                // Focus is set and confirmed before the Tabout, because the exit event needs the
                // box to have been active; no text is typed, so only the exit fires the flow.
                triggerExitOnly.SetFocus();
                FrameworkUnitTestAssertion.Assert(triggerExitOnly.IsActiveWithWait(), "Fail: MaskedTextBox which triggers data flow does get active after setting focus on it.");
                triggerExitOnly.Tabout();
                getValueOnExit.AssertUntilTextMatch("admin@admin.com",10,"Data flow not working when Trigger is Exit only.");

                // This box must still be empty even though triggerExitOnly just lost focus,
                // showing that an exit does not fire its value-change trigger.
                FrameworkUnitTestAssertion.Assert(triggerBehaviorOnValueChangeEvent.Text == String.Empty, $"Fail: MaskedTextBox value does not match on form load. Form rules get executed on control focus out when rule trigger is set as control value change. Expected empty value but getting '{triggerBehaviorOnValueChangeEvent.Text}'");
                triggerExitOnly.Text = "a@a.com";
                triggerBehaviorOnValueChangeEvent.AssertUntilTextMatch("a@a.com",10,"Data Flow - Trigger At Value Change not working on Masked Text Box.");
            }));
        }

        /// <summary>
        /// Checks that outcome rules on an email masked box move the user to another form, first on
        /// a value change and then on exit. The back button exists only on the following form, so
        /// its presence proves the outcome fired.
        /// </summary>
        [Test]
        public void OutcomeRuleTestForEmailAddressValueType()
        {
            WebTestRunner.RunTest((driver =>
            {
                var page = new RunFlowPage(driver, "74434cd3-672d-11eb-9d0a-902b34b3f4ae");
                page.WaitForPortalSpinner();

                var triggerBehaviorOnValueChangeEvent = page.GetComponentByID<MaskedTextBoxCompositeControl>("978106a8-4ba9-43d1-bb6e-f3f891827c3b");
                FrameworkUnitTestAssertion.Assert(triggerBehaviorOnValueChangeEvent.IsLoaded, "Fail: Advanced Masked Text Box which triggers rule on 'Value Change' event is not loaded on form");
                // A value change alone should fire the outcome; WaitForFormSubmit must finish
                // before the back button lookup, or the lookup would run against the old form.
                triggerBehaviorOnValueChangeEvent.Text = "a@a.com";
                page.WaitForFormSubmit();
                var backButton = page.GetComponentByID<ButtonCompositeControl>("fe6f9fd4-605e-4cf9-bfeb-2f5502778945");
                FrameworkUnitTestAssertion.Assert(backButton.IsLoaded, "Fail: Back Button is not loaded on the form. Outcome rule does not trigger via value change event.");
                // Going back and waiting for the submit returns to the first form, so the
                // exit-triggered box is looked up on the reloaded form.
                backButton.Click();
                page.WaitForFormSubmit();

                var triggerOutcomeRuleOnExit = page.GetComponentByID<MaskedTextBoxCompositeControl>("e4b35e23-b72c-41b2-a68b-a97aeea11e4b");
                FrameworkUnitTestAssertion.Assert(triggerOutcomeRuleOnExit.IsLoaded, "Fail: Advanced Masked Text Box which triggers rule on 'Exit' event is not loaded on form");
                triggerOutcomeRuleOnExit.Text = "admin@admin.com";
                // Both the value and the Tabout are needed here, since this box's outcome rule
                // runs on the exit event.
                triggerOutcomeRuleOnExit.Tabout();
                page.WaitForFormSubmit();
                // The back button is looked up again rather than reused, because a new form has
                // loaded since the earlier lookup.
                backButton = page.GetComponentByID<ButtonCompositeControl>("fe6f9fd4-605e-4cf9-bfeb-2f5502778945");
                FrameworkUnitTestAssertion.Assert(backButton.IsLoaded, "Fail: Back Button is not loaded on the form. Outcome rule does not trigger via value change event.");
            }));
        }

        /// <summary>
        /// Checks key triggers on an email masked box. Each letter typed into it runs a different
        /// action: F moves focus to the text box, T triggers an action that shows a required
        /// validation on it, P runs a data flow that writes "Hello", and V runs a validation whose
        /// message is "Value should be admin".
        /// </summary>
        [Test]
        public void KeyTriggersTestForEmailAddressValueType()
        {
            WebTestRunner.RunTest((driver =>
            {
                var page = new RunFlowPage(driver, "74434d7d-672d-11eb-9d0a-902b34b3f4ae");
                page.WaitForPortalSpinner();

                var maskedTextBoxControl = page.GetComponentByID<MaskedTextBoxCompositeControl>("f6952ae2-b517-4e22-918e-d12ae8603dae");
                var textBoxControl = page.GetComponentByID<TextBoxCompositeControl>("bcaa1fdc-3ffa-46c2-abbe-88195899309c");
                var buttonControl = page.GetComponentByID<ButtonCompositeControl>("7772744a-a4e5-45dd-810c-e66cc7b0930b");

                FrameworkUnitTestAssertion.Assert(maskedTextBoxControl.IsLoaded, "Fail: MaskedTextBox which with key triggers is not loaded on form.");
                FrameworkUnitTestAssertion.Assert(textBoxControl.IsLoaded, "Fail: TextBoxCompositeControl as 'TextBox' is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(buttonControl.IsLoaded, "Fail: ButtonCompositeControl as 'Button' is not loaded on the form");

                // Focus is set and confirmed before each key, because the trigger only fires while
                // this box is active and the previous step can leave focus elsewhere; the F step
                // moves it to textBoxControl.
                maskedTextBoxControl.SetFocus();
                FrameworkUnitTestAssertion.Assert(maskedTextBoxControl.IsActiveWithWait(), "Fail: MaskedTextBoxCompositeControl does not get focus.");
                maskedTextBoxControl.AppendText("F");
                FrameworkUnitTestAssertion.Assert(textBoxControl.IsActiveWithWait(), "Fail: Key Trigger as GoToControl does not work. TextBox does not have focus.");


                maskedTextBoxControl.SetFocus();
                FrameworkUnitTestAssertion.Assert(maskedTextBoxControl.IsActiveWithWait(), "Fail: MaskedTextBoxCompositeControl does not get focus.");
                maskedTextBoxControl.AppendText("T");
                // The result of the T trigger appears as a validation on textBoxControl, not on
                // the masked box, and is awaited for up to 10 seconds.
                FrameworkUnitTestAssertion.Assert(textBoxControl.HasValidationWithMessage("'TextBox' must be specified", TimeSpan.FromSeconds(10)), "Fail: Key Trigger as Trigger Action  does not get trigger.");

                maskedTextBoxControl.SetFocus();
                FrameworkUnitTestAssertion.Assert(maskedTextBoxControl.IsActiveWithWait(), "Fail: MaskedTextBoxCompositeControl does not get focus.");
                maskedTextBoxControl.AppendText("P");
                // The P trigger's data flow writes into textBoxControl, which is matched until it
                // reads "Hello" or the limit of 10 runs out.
                textBoxControl.AssertUntilTextMatch("Hello",10, "Key Trigger as Run Data Flow does not get trigger data flow when focusing on control and pressing 'P' key");

                maskedTextBoxControl.SetFocus();
                FrameworkUnitTestAssertion.Assert(maskedTextBoxControl.IsActiveWithWait(), "Fail: MaskedTextBoxCompositeControl does not get focus.");
                maskedTextBoxControl.AppendText("V");
                // The last key, V, runs the validation trigger, and its message is awaited on
                // textBoxControl for up to 10 seconds.
                FrameworkUnitTestAssertion.Assert(textBoxControl.HasValidationWithMessage("Value should be admin", TimeSpan.FromSeconds(10)), "Fail: Key Trigger as Run Validation does not get trigger.");
            }));
        }
    }
}
