/*
 * UI tests that drive phone-number masked text boxes on live flow forms in a visible browser
 * window. Each test opens its own flow run, waits for the portal spinner, and looks up controls by
 * component ID on that page. It then checks that they loaded, drives input by setting text,
 * tabbing out, focusing, appending keys or clicking, and asserts the effect on the same or other
 * controls. The tests cover data flows, outcome rules, key triggers, validation rules, and enable
 * or visibility rules. No state is shared between tests, but steps inside a test depend on the
 * form state left by the steps before them.
 */
using JaltaTec.UnitTests.Web;
using JaltaTec.UnitTests.Web.PageModels;
using Decisions.UnitTests.Web.PageModels.Controls.Composite_Form_Controls;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using System;
using JaltaTec.UnitTests;

namespace Decisions.UnitTests.Web.PageModels.Tests.Composite_Form_Controls
{
    [TestFixture]
    public partial class MaskedTextBoxCompositeControlTest : BaseUnitTest
    {
        /// <summary>
        /// Checks which trigger fills each masked box through a data flow: startup, auto-run, exit
        /// and value change. It also checks that the startup flow does not run again when focus
        /// leaves its box.
        /// </summary>
        [Test]
        public void DataFlowTestForPhoneNumberValueType()
        {
            // RunTest hands the lambda a browser driver, and runInHeadless: false shows the
            // browser window. Every step below uses that one driver and the page it holds.
            WebTestRunner.RunTest(driver => {
                RunFlowPage runFlowPage = new RunFlowPage(driver, "fd4a49fa-6717-11eb-9d0a-902b34b3f4ae");
                // Controls are looked up only after the spinner wait, so the lookups run against
                // the rendered form rather than a page that is still loading.
                runFlowPage.WaitForPortalSpinner();
                MaskedTextBoxCompositeControl cc_wrongValue = runFlowPage.GetComponentByID<MaskedTextBoxCompositeControl>("f6952ae2-b517-4e22-918e-d12ae8603dae");
                MaskedTextBoxCompositeControl cc_focusInEvent = runFlowPage.GetComponentByID<MaskedTextBoxCompositeControl>("978106a8-4ba9-43d1-bb6e-f3f891827c3b");
                MaskedTextBoxCompositeControl cc_exitEvent = runFlowPage.GetComponentByID<MaskedTextBoxCompositeControl>("e4b35e23-b72c-41b2-a68b-a97aeea11e4b");
                MaskedTextBoxCompositeControl cc_atStartup = runFlowPage.GetComponentByID<MaskedTextBoxCompositeControl>("35829b4b-3ce0-41c8-9350-43c8d665f140");
                MaskedTextBoxCompositeControl cc_autoRun = runFlowPage.GetComponentByID<MaskedTextBoxCompositeControl>("7cb774c3-693c-4723-9237-b01fb7687ec4");
                ButtonCompositeControl cc_submit = runFlowPage.GetComponentByID<ButtonCompositeControl>("1d48911e-641e-439a-938e-4c62bd61a982");
                // The loaded checks come before any interaction, so a missing control fails with a
                // message that names it instead of failing at first use.
                FrameworkUnitTestAssertion.Assert(cc_wrongValue.IsLoaded, "Fail: MaskedTextBox which triggers DataFlow is not loaded on form.");
                FrameworkUnitTestAssertion.Assert(cc_focusInEvent.IsLoaded, "Fail: MaskedTextBox which gets value via DataFlow which triggers by value change event is not loaded on form.");
                FrameworkUnitTestAssertion.Assert(cc_focusInEvent.IsLoaded, "Fail: MaskedTextBox which gets value via DataFlow which triggers by run on value change event is not loaded on form.");
                FrameworkUnitTestAssertion.Assert(cc_exitEvent.IsLoaded, "Fail: MaskedTextBox which gets value via DataFlow which triggers by exit event is not loaded on form.");
                FrameworkUnitTestAssertion.Assert(cc_atStartup.IsLoaded, "Fail: MaskedTextBox which gets value via DataFlow at startup is not loaded on form.");
                FrameworkUnitTestAssertion.Assert(cc_autoRun.IsLoaded, "Fail: MaskedTextBox which gets value via auto run data flow is not loaded on form.");
                // The startup and auto-run boxes are expected to show the number formatted by the
                // mask, ten digits shown as (xxx) xxx-xxxx. The check retries until the text
                // matches instead of reading it once.
                cc_atStartup.AssertUntilTextMatch("(903) 921-8485", 5, "Run At Startup data flow not working on Masked Text Box.");
                cc_autoRun.AssertUntilTextMatch("(903) 921-8485", 10, "AutoRun data flow not working on Masked Text Box.");
                // Typing the raw digits 9039218484 lets the mask format them. The assertion on the
                // startup box below expects "(903) 921-8484".
                cc_atStartup.Text = "9039218484";
                cc_atStartup.Tabout();
                // Tabbing out of the startup box is expected to put focus on the auto-run box,
                // which shows the tab really left the first box.
                FrameworkUnitTestAssertion.Assert(cc_autoRun.IsActiveWithWait(), "Fail: MaskedTextBox with label text as 'GetValue-Event-AutoRun' does not get active.");
                // The box still shows the typed value, not the flow's "(903) 921-8485". So leaving
                // the box did not run the startup flow again and overwrite the value.
                cc_atStartup.AssertUntilTextMatch("(903) 921-8484", 5, "Run At Startup data flow gets triggered on focus out event which is not expected");
                // Read once with no wait: no exit event has fired on the trigger control yet, so
                // the exit-driven box must still hold its initial value.
                FrameworkUnitTestAssertion.Assert(cc_exitEvent.Text == "(123) 456-7890", "Fail: MaskedTextBox initial value does not match on form load. Expected: '(123) 456-7890' but getting '" + cc_exitEvent.Text + "'");
                // Focusing and then tabbing out without changing the value raises only an exit
                // event on the trigger control.
                cc_wrongValue.SetFocus();
                FrameworkUnitTestAssertion.Assert(cc_wrongValue.IsActiveWithWait(), "Fail: MaskedTextBox which triggers data flow does get active after setting focus on it.");
                cc_wrongValue.Tabout();
                // The exit-driven box receives "(903) 921-8485" from the flow after the exit
                // event.
                cc_exitEvent.AssertUntilTextMatch("(903) 921-8485", 10, "Data flow not working when Trigger is Exit only.");
                // That exit did not change the value, so the box driven by value change must still
                // be untouched. This separates the two triggers.
                FrameworkUnitTestAssertion.Assert(cc_focusInEvent.Text == "(123) 456-7890", "Fail: MaskedTextBox initial value does not match on form load. Form rules get executed on control focus out when rule trigger is set as control value change. Expected: '(123) 456-7890' but getting '" + cc_focusInEvent.Text + "'");
                // Now the value really changes, and the value-change flow copies it into the other
                // box as "(903) 921-8484".
                cc_wrongValue.Text = "9039218484";
                cc_focusInEvent.AssertUntilTextMatch("(903) 921-8484", 10, "Data Flow - Trigger At Value Change not working on Masked Text Box.");
            }, runInHeadless: false);
        }

        /// <summary>
        /// Checks that an outcome rule fires on value change and also on exit. Either way the form
        /// is submitted and a form with a back button appears.
        /// </summary>
        [Test]
        public void OutcomeRuleTestForPhoneNumberValueType()
        {
            WebTestRunner.RunTest(driver => {
                RunFlowPage runFlowPage = new RunFlowPage(driver, "fd4a49da-6717-11eb-9d0a-902b34b3f4ae");
                runFlowPage.WaitForPortalSpinner();
                MaskedTextBoxCompositeControl cc_focusInEvent = runFlowPage.GetComponentByID<MaskedTextBoxCompositeControl>("978106a8-4ba9-43d1-bb6e-f3f891827c3b");
                FrameworkUnitTestAssertion.Assert(cc_focusInEvent.IsLoaded, "Fail: Advanced Masked Text Box which triggers rule on 'Value Change' event is not loaded on form");
                // Setting the value is enough for the value-change rule; no tab out is needed. The
                // test then waits for the submit that the rule is expected to cause.
                cc_focusInEvent.Text = "9039218485";                
                runFlowPage.WaitForFormSubmit();
                // The back button belongs to the next form, so finding it loaded is the evidence
                // that the outcome path was taken.
                ButtonCompositeControl cc_backButton = runFlowPage.GetComponentByID<ButtonCompositeControl>("fe6f9fd4-605e-4cf9-bfeb-2f5502778945");
                FrameworkUnitTestAssertion.Assert(cc_backButton.IsLoaded, "Fail: Back Button is not loaded on the form. Outcome rule does not trigger via value change event.");
                // Clicking back and waiting for the submit returns to the first form. Controls are
                // looked up again afterwards because the earlier references came from before the
                // form changed.
                cc_backButton.Click();
                runFlowPage.WaitForFormSubmit();
                MaskedTextBoxCompositeControl cc_exitEvent = runFlowPage.GetComponentByID<MaskedTextBoxCompositeControl>("e4b35e23-b72c-41b2-a68b-a97aeea11e4b");
                FrameworkUnitTestAssertion.Assert(cc_exitEvent.IsLoaded, "Fail: Advanced Masked Text Box which triggers rule on 'Exit' event is not loaded on form");
                // The same value is set on the exit-triggered box. Here the Tabout is what raises
                // the exit event that fires its outcome rule.
                cc_exitEvent.Text = "9039218485";
                cc_exitEvent.Tabout();
                runFlowPage.WaitForFormSubmit();
                // The button is fetched again because the earlier reference belongs to the form
                // shown before the second submit.
                cc_backButton = runFlowPage.GetComponentByID<ButtonCompositeControl>("fe6f9fd4-605e-4cf9-bfeb-2f5502778945");
                FrameworkUnitTestAssertion.Assert(cc_backButton.IsLoaded, "Fail: Back Button is not loaded on the form. Outcome rule does not trigger via value change event.");                
            }, runInHeadless: false);
        }

        /// <summary>
        /// Checks four key triggers on one masked box, each tied to a different action: F goes to a
        /// control, T triggers an action, P runs a data flow and V runs validation.
        /// </summary>
        [Test]
        public void KeyTriggersTestForPhoneNumberValueType()
        {
            WebTestRunner.RunTest(driver => {
                RunFlowPage runFlowPage = new RunFlowPage(driver, "fd4a4a63-6717-11eb-9d0a-902b34b3f4ae");
                runFlowPage.WaitForPortalSpinner();
                MaskedTextBoxCompositeControl cc_keyTriggers = runFlowPage.GetComponentByID<MaskedTextBoxCompositeControl>("f6952ae2-b517-4e22-918e-d12ae8603dae");
                TextBoxCompositeControl cc_textBoxControl = runFlowPage.GetComponentByID<TextBoxCompositeControl>("bcaa1fdc-3ffa-46c2-abbe-88195899309c");
                ButtonCompositeControl cc_buttonControl = runFlowPage.GetComponentByID<ButtonCompositeControl>("7772744a-a4e5-45dd-810c-e66cc7b0930b");
                FrameworkUnitTestAssertion.Assert(cc_keyTriggers.IsLoaded, "Fail: MaskedTextBox which with key triggers is not loaded on form.");
                FrameworkUnitTestAssertion.Assert(cc_textBoxControl.IsLoaded, "Fail: TextBoxCompositeControl as 'TextBox' is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(cc_buttonControl.IsLoaded, "Fail: ButtonCompositeControl as 'Button' is not loaded on the form");
                // Focus is set again before each key because earlier keys may move it away. After
                // F, for example, the text box is expected to hold focus.
                cc_keyTriggers.SetFocus();
                FrameworkUnitTestAssertion.Assert(cc_keyTriggers.IsActiveWithWait(), "Fail: MaskedTextBoxCompositeControl does not get focus.");
                // AppendText types a single character into the focused box so its key trigger can
                // fire.
                cc_keyTriggers.AppendText("F");
                FrameworkUnitTestAssertion.Assert(cc_textBoxControl.IsActiveWithWait(), "Fail: Key Trigger as GoToControl does not work. TextBox does not have focus.");
                cc_keyTriggers.SetFocus();
                FrameworkUnitTestAssertion.Assert(cc_keyTriggers.IsActiveWithWait(), "Fail: MaskedTextBoxCompositeControl does not get focus.");
                cc_keyTriggers.AppendText("T");
                // The T check comes before P writes "Hello". The text box's required-field message
                // is checked with a 10-second limit.
                FrameworkUnitTestAssertion.Assert(
                    cc_textBoxControl.HasValidationWithMessage("'TextBox' must be specified", TimeSpan.FromSeconds(10)),
                    "Fail: Key Trigger as Trigger Action  does not get trigger.");
                cc_keyTriggers.SetFocus();
                FrameworkUnitTestAssertion.Assert(cc_keyTriggers.IsActiveWithWait(), "Fail: MaskedTextBoxCompositeControl does not get focus.");
                cc_keyTriggers.AppendText("P");
                // The P key runs a data flow that is expected to write "Hello" into the text box.
                // The check retries until the text matches.
                cc_textBoxControl.AssertUntilTextMatch("Hello", 10, "Key Trigger as Run Data Flow does not get trigger data flow when focusing on control and pressing 'P' key");
                cc_keyTriggers.SetFocus();
                FrameworkUnitTestAssertion.Assert(cc_keyTriggers.IsActiveWithWait(), "Fail: MaskedTextBoxCompositeControl does not get focus.");
                // V runs validation after the text box holds "Hello". The expected message asks
                // for "admin", so validation is expected to fail and show it.
                cc_keyTriggers.AppendText("V");
                FrameworkUnitTestAssertion.Assert(
                    cc_textBoxControl.HasValidationWithMessage("Value should be admin", TimeSpan.FromSeconds(10)),
                    "Fail: Key Trigger as Run Validation does not get trigger.");

            }, runInHeadless: false);
        }

        /// <summary>
        /// Checks when validation rules show and clear their messages: at startup, on exit, on
        /// value change, as a warning, and on an outcome.
        /// </summary>
        [Test]
        public void ValidationRuleTestForPhoneNumberValueType()
        {
            WebTestRunner.RunTest(driver => {
                RunFlowPage runFlowPage = new RunFlowPage(driver, "fd4a4a9d-6717-11eb-9d0a-902b34b3f4ae");
                runFlowPage.WaitForPortalSpinner();
                MaskedTextBoxCompositeControl cc_validationAtStartup = runFlowPage.GetComponentByID<MaskedTextBoxCompositeControl>("f6952ae2-b517-4e22-918e-d12ae8603dae");
                MaskedTextBoxCompositeControl cc_validationOnAllOutcome = runFlowPage.GetComponentByID<MaskedTextBoxCompositeControl>("7d001f6b-b9b1-4101-94cd-d275430abe2c");
                MaskedTextBoxCompositeControl cc_validationOnValueChange = runFlowPage.GetComponentByID<MaskedTextBoxCompositeControl>("978106a8-4ba9-43d1-bb6e-f3f891827c3b");
                MaskedTextBoxCompositeControl cc_wrongPhoneExit = runFlowPage.GetComponentByID<MaskedTextBoxCompositeControl>("bfb23952-e79f-4bf9-9aa3-6f3ead5b026c");
                MaskedTextBoxCompositeControl cc_validationOnExit = runFlowPage.GetComponentByID<MaskedTextBoxCompositeControl>("e4b35e23-b72c-41b2-a68b-a97aeea11e4b");
                ButtonCompositeControl cc_button = runFlowPage.GetComponentByID<ButtonCompositeControl>("7772744a-a4e5-45dd-810c-e66cc7b0930b");
                FrameworkUnitTestAssertion.Assert(cc_validationAtStartup.IsLoaded, "Fail: MaskedTextBox which triggers rule on startup is not loaded on form.");
                FrameworkUnitTestAssertion.Assert(cc_validationOnAllOutcome.IsLoaded, "Fail: MaskedTextBox which triggers rule on all outcome is not loaded on form");
                FrameworkUnitTestAssertion.Assert(cc_validationOnValueChange.IsLoaded, "Fail: MaskedTextBox which triggers rule on value change is not loaded on form");
                FrameworkUnitTestAssertion.Assert(cc_validationOnExit.IsLoaded, "Fail: MaskedTextBox which triggers rule on exit event is not loaded on form");
                FrameworkUnitTestAssertion.Assert(cc_button.IsLoaded, "Fail: Button control is not loaded on form.");
                // Before any input, only the startup rule may have run. The value-change, exit and
                // all-outcome boxes must show no validation, while the startup box shows its fatal
                // message.
                cc_validationOnValueChange.EnsureNoValidation();
                cc_validationOnExit.EnsureNoValidation();
                cc_validationOnAllOutcome.EnsureNoValidation();
                FrameworkUnitTestAssertion.Assert(cc_validationAtStartup.HasValidationWithMessage("Value should be 9039218485", TimeSpan.FromSeconds(10)), "Fail: Validation rule does not get trigger on startup. Fatal validation is not shown on the control when rule evaluates false.");
                // Setting a value that differs from 9039218485 and tabbing out raises the exit
                // rule, which shows the message. Setting the matching value and tabbing out again
                // must clear it.
                cc_validationOnExit.Text = "9039218484";
                cc_validationOnExit.Tabout();
                FrameworkUnitTestAssertion.Assert(cc_validationOnExit.HasValidationWithMessage("Value should be 9039218485", TimeSpan.FromSeconds(10)), "Fail: Validation rule does not trigger via exit event. Validation is not shown on the control when rule evaluates false.");
                cc_validationOnExit.Text = "9039218485";
                cc_validationOnExit.Tabout();
                FrameworkUnitTestAssertion.Assert(cc_validationOnExit.WaitUntilAllValidationsGone(), "Fail: Validation rule does not trigger via exit event. Validation should get hide when rule evaluates true.");
                // The value-change rule reacts to the text being set, with no tab out, so the
                // message is checked right after.
                cc_validationOnValueChange.Text = "9039218484";
                FrameworkUnitTestAssertion.Assert(cc_validationOnValueChange.HasValidationWithMessage("Value should be 9039218485", TimeSpan.FromSeconds(10)), "Fail: Validation rule does not trigger via value change event. Validation is not shown on the control when rule evaluates false.");
                // A lone "5" fails this box's rule, which is expected to show a warning rather
                // than a fatal validation. HasWarningValidations then checks the warning styling.
                cc_wrongPhoneExit.Text = "5";
                cc_wrongPhoneExit.AssertHasWarningValidationWithMessage("Value is not 9039218485");
                FrameworkUnitTestAssertion.Assert(cc_wrongPhoneExit.HasWarningValidations(), "Fail: Label or border color for the warning validation does not match. OR Waning validation is not shown on the control.");
                // Setting the matching number on both boxes must clear their messages. This shows
                // the rules also run when they evaluate true.
                cc_validationOnValueChange.Text = "9039218485";
                FrameworkUnitTestAssertion.Assert(cc_validationOnValueChange.WaitUntilAllValidationsGone(), "Fail: Validation rule does not trigger via value change event. Validation should get hide when rule evaluates true.");
                cc_wrongPhoneExit.Text = "9039218485";
                cc_wrongPhoneExit.EnsureNoValidation();
                // The startup message must still be present after the other rules have run, so
                // those runs did not clear it.
                FrameworkUnitTestAssertion.Assert(cc_validationAtStartup.HasValidationWithMessage("Value should be 9039218485", TimeSpan.FromSeconds(10)), "Fail: Validation rule trigger on startup gets hide after sometime.");
                // Clicking the button takes an outcome path, which runs the all-outcome rule. The
                // value-change box must stay clean because it now holds the matching number.
                cc_button.Click();
                FrameworkUnitTestAssertion.Assert(cc_validationOnAllOutcome.HasValidationWithMessage("Value should be 9039218485", TimeSpan.FromSeconds(10)), "Fail: Validation rule does not trigger via outcome path. Fatal validation is not shown on the control  when rule evaluates false.");
                cc_validationOnValueChange.EnsureNoValidation();
            }, runInHeadless: false);
        }

        /// <summary>
        /// Checks that rules and behaviors enable, disable, show and hide masked boxes at startup,
        /// on value change and on exit. The first box on the form drives every change.
        /// </summary>
        [Test]
        public void VisibilityRuleForPhoneNumberValueType()
        {
            WebTestRunner.RunTest(driver => {
                RunFlowPage runFlowPage = new RunFlowPage(driver, "fd4a4a0b-6717-11eb-9d0a-902b34b3f4ae");
                runFlowPage.WaitForPortalSpinner();
                MaskedTextBoxCompositeControl cc_enDisableOnly = runFlowPage.GetComponentByID<MaskedTextBoxCompositeControl>("f6952ae2-b517-4e22-918e-d12ae8603dae");
                MaskedTextBoxCompositeControl cc_enDisableOnRuleAndStartup = runFlowPage.GetComponentByID<MaskedTextBoxCompositeControl>("283c4fef-faff-46e1-8347-eceda15392d2");
                MaskedTextBoxCompositeControl cc_enDisableOnValueChange = runFlowPage.GetComponentByID<MaskedTextBoxCompositeControl>("978106a8-4ba9-43d1-bb6e-f3f891827c3b");
                MaskedTextBoxCompositeControl cc_enDisableOnExit = runFlowPage.GetComponentByID<MaskedTextBoxCompositeControl>("e4b35e23-b72c-41b2-a68b-a97aeea11e4b");
                ButtonCompositeControl cc_button = runFlowPage.GetComponentByID<ButtonCompositeControl>("7772744a-a4e5-45dd-810c-e66cc7b0930b");
                MaskedTextBoxCompositeControl cc_hideShowOnRuleAndStartup = runFlowPage.GetComponentByID<MaskedTextBoxCompositeControl>("8aa888be-4f3a-4c9f-8835-7553aa21bcb4");
                MaskedTextBoxCompositeControl cc_hideShowOnValueChange = runFlowPage.GetComponentByID<MaskedTextBoxCompositeControl>("3e6f840a-cf97-42e7-9f71-793b370509dc");
                MaskedTextBoxCompositeControl cc_hideShowOnExit = runFlowPage.GetComponentByID<MaskedTextBoxCompositeControl>("066591c9-6cb9-440f-a3d0-92a2d9a1e460");
                FrameworkUnitTestAssertion.Assert(cc_enDisableOnValueChange.IsLoaded, "Fail: MaskedTextBox as 'EnableDisableOnValueChange And InitiallyDisable' is not loaded on form.");
                FrameworkUnitTestAssertion.Assert(cc_enDisableOnRuleAndStartup.IsLoaded, "Fail: MaskedTextBox as 'EnableDisableOnStartup' is not loaded on form");
                FrameworkUnitTestAssertion.Assert(cc_enDisableOnExit.IsLoaded, "Fail: MaskedTextBox 'EnableDisableOnExit' is not loaded on form");
                FrameworkUnitTestAssertion.Assert(cc_button.IsLoaded, "Fail: Button control is not loaded on form.");
                // Starting states: behaviors leave the value-change pair disabled and hidden and
                // the exit pair enabled and visible. The startup rule evaluates false, so the
                // startup pair is disabled and hidden.
                cc_enDisableOnValueChange.EnsureControlIsDisabled("Control as 'onValueChangeEnableDisable' is not disabled via behavior");
                cc_hideShowOnValueChange.EnsureControlIsHidden("Control as 'onValueChangeHideShow' is not hidden via behavior");
                cc_enDisableOnExit.EnsureControlIsEnabled("Control as 'EnableDisableOnExit' is not enabled via behavior");
                cc_hideShowOnExit.EnsureControlIsVisible("Control 'HideShowOnExit' is not visible via behavior");
                cc_enDisableOnRuleAndStartup.EnsureControlIsDisabled("Control as 'EnableDisableOnStartup' is not disabled via rule at startup when rule evaluates false");
                cc_hideShowOnRuleAndStartup.EnsureControlIsHidden("Control as 'HideShowOnStartup' is not hidden via rule at startup when rule evaluates false");
                // The matching number 9039218485 makes the value-change rule true, so that pair
                // becomes enabled and visible. The non-matching 9039218484 then turns it back to
                // disabled and hidden.
                cc_enDisableOnly.Text = "9039218485";
                cc_enDisableOnValueChange.EnsureControlIsEnabled("Rule does not get trigger on value change event making control as enable when rule evaluates true where control was disable via behavior at startup.");
                cc_hideShowOnValueChange.EnsureControlIsVisible("Rule does not get trigger on value change event making control as visible when rule evaluates true where control was hidden via behavior at startup.");
                cc_enDisableOnly.Text = "9039218484";
                cc_enDisableOnValueChange.EnsureControlIsDisabled("Rule does not get trigger on value change event making control as disable when rule evaluates false.");
                cc_hideShowOnValueChange.EnsureControlIsHidden("Rule does not get trigger on value change event making control as hidden when rule evaluates false.");
                // Setting the non-matching value and then tabbing out raises the exit event. Only
                // then does the exit pair react, becoming disabled and hidden because the rule
                // evaluates false.
                cc_enDisableOnly.Text = "9039218484";
                cc_enDisableOnly.Tabout();
                cc_enDisableOnExit.EnsureControlIsDisabled("Rule does not get trigger on exit event making control as disable when rule evaluates false.");
                cc_hideShowOnExit.EnsureControlIsHidden("Rule does not get trigger on exit event making control as hidden when rule evaluates false.");
                // Tabbing out with the matching number makes the exit rule true again, so the exit
                // pair returns to enabled and visible.
                cc_enDisableOnly.Text = "9039218485";
                cc_enDisableOnly.Tabout();
                cc_enDisableOnExit.EnsureControlIsEnabled("Rule does not get trigger on exit event making control as enable when rule evaluates true.");
                cc_hideShowOnExit.EnsureControlIsVisible("Rule does not get trigger on exit event making control as visible when rule evaluates true.");
            }, runInHeadless: false);
        }
    }
}
