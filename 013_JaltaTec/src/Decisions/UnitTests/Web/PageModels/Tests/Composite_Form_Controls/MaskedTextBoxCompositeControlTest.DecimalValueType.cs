/*
 * Drives the masked text box composite control through browser sessions on flows that use a
 * decimal value type, and checks how its rules and properties behave. Each test passes a lambda to
 * WebTestRunner.RunTest, which supplies the Selenium driver. Inside the lambda the test opens a
 * RunFlowPage for one flow ID, waits for the portal spinner, looks up controls by component ID and
 * asserts they are loaded. Only then does it type, tab, press keys or click. Many checks use
 * waiting variants (IsActiveWithWait, HasValidationWithMessage with a TimeSpan,
 * AssertUntilTextMatch, WaitUntilAllValidationsGone), so a rule or submit that completes a little
 * after the input still passes. The five tests cover outcome rules, key triggers, validation
 * rules, enable/visibility rules and designer or flow-data properties.
 */
using System;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium.Remote;
using JaltaTec.UnitTests.Web;
using Decisions.UnitTests.Web.PageModels.Controls.Composite_Form_Controls;
using JaltaTec.UnitTests.Web.PageModels;
using JaltaTec.UnitTests;


namespace Decisions.UnitTests.Web.PageModels.Tests.Composite_Form_Controls
{
    [TestFixture]
    public partial class MaskedTextBoxCompositeControlTest : BaseUnitTest
    {
        /// <summary>
        /// Checks that an outcome rule on a masked box leaves the current form. It is tried once
        /// through the value change event and once through the exit event. In both cases the Back
        /// button appearing is the proof that the outcome fired.
        /// </summary>
        [Test]
        public void OutcomeRuleTestForDecimalValueType()
        {
            // RunTest receives the whole body as a lambda and hands it the driver; every page
            // model below is built from that driver, so none of them outlives the run.
            WebTestRunner.RunTest((driver) =>
            {
                // The second argument picks the flow to run; each test uses its own flow ID, and
                // the same component ID can appear in several of these flows.
                RunFlowPage page = new RunFlowPage(driver, "ebb3841b-66fb-11eb-9d0a-902b34b3f4ae");
                // Components are looked up only after this wait, so the lookups do not race the
                // form's initial load.
                page.WaitForPortalSpinner();
                MaskedTextBoxCompositeControl maskedTextBoxCompositeControl = page.GetComponentByID<MaskedTextBoxCompositeControl>("978106a8-4ba9-43d1-bb6e-f3f891827c3b");
                FrameworkUnitTestAssertion.Assert(maskedTextBoxCompositeControl.IsLoaded, @"Fail: Advanced Masked Text Box which triggers rule on 'Value Change' event is not loaded on form");
                // Only Text is set here, with no Tabout, because this box's rule runs on value
                // change; 8.8 is the value that the rules in this file test against.
                maskedTextBoxCompositeControl.Text = "8.8";
                // The outcome replaces the form, so the test waits for the submit before looking
                // for the button; looking earlier could search the old form.
                page.WaitForFormSubmit();
                ButtonCompositeControl buttonCompositeControl = page.GetComponentByID<ButtonCompositeControl>("fe6f9fd4-605e-4cf9-bfeb-2f5502778945");
                FrameworkUnitTestAssertion.Assert(buttonCompositeControl.IsLoaded, @"Fail: Back Button is not loaded on the form. Outcome rule does not trigger via value change event.");
                // Back is clicked and the submit awaited so that the form holding the exit-event
                // box, looked up next, is the one on screen.
                buttonCompositeControl.Click();
                page.WaitForFormSubmit();
                MaskedTextBoxCompositeControl maskedTextBoxCompositeControl1 = page.GetComponentByID<MaskedTextBoxCompositeControl>("e4b35e23-b72c-41b2-a68b-a97aeea11e4b");
                FrameworkUnitTestAssertion.Assert(maskedTextBoxCompositeControl1.IsLoaded, @"Fail: Advanced Masked Text Box which triggers rule on 'Exit' event is not loaded on form");
                // Same value as before, but this box's rule runs on exit, so the Tabout that
                // follows is what must fire the outcome; setting Text alone is not enough here.
                maskedTextBoxCompositeControl1.Text = "8.8";
                maskedTextBoxCompositeControl1.Tabout();
                page.WaitForFormSubmit();
                // The button is looked up again rather than reusing the earlier reference, since
                // the form has been submitted twice since that first lookup.
                buttonCompositeControl = page.GetComponentByID<ButtonCompositeControl>("fe6f9fd4-605e-4cf9-bfeb-2f5502778945");
                FrameworkUnitTestAssertion.Assert(buttonCompositeControl.IsLoaded, @"Fail: Back Button is not loaded on the form. Outcome rule does not trigger via value change event.");
            });
        }
        /// <summary>
        /// Checks that each key typed into the masked box runs its configured trigger. F should
        /// move focus to the text box and T should run an action that shows the text box's required
        /// message. P should run a data flow that writes Hello into the text box, and V should run
        /// a validation showing "Value should be admin".
        /// </summary>
        [Test]
        public void KeyTriggersTestForDecimalValueType()
        {
            WebTestRunner.RunTest((driver) =>
            {
                RunFlowPage page = new RunFlowPage(driver, "f1aa5a78-66fb-11eb-9d0a-902b34b3f4ae");
                page.WaitForPortalSpinner();
                MaskedTextBoxCompositeControl maskedTextBoxCompositeControl = page.GetComponentByID<MaskedTextBoxCompositeControl>("f6952ae2-b517-4e22-918e-d12ae8603dae");
                TextBoxCompositeControl textBoxCompositeControl = page.GetComponentByID<TextBoxCompositeControl>("bcaa1fdc-3ffa-46c2-abbe-88195899309c");
                ButtonCompositeControl buttonCompositeControl = page.GetComponentByID<ButtonCompositeControl>("7772744a-a4e5-45dd-810c-e66cc7b0930b");
                FrameworkUnitTestAssertion.Assert(maskedTextBoxCompositeControl.IsLoaded, @"Fail: MaskedTextBox which with key triggers is not loaded on form.");
                FrameworkUnitTestAssertion.Assert(textBoxCompositeControl.IsLoaded, @"Fail: TextBoxCompositeControl as 'TextBox' is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(buttonCompositeControl.IsLoaded, @"Fail: ButtonCompositeControl as 'Button' is not loaded on the form");
                // Focus is set and confirmed before every key, because a trigger can move focus
                // away (F sends it to the text box). A key sent without focus would not reach the
                // masked box.
                maskedTextBoxCompositeControl.SetFocus();
                FrameworkUnitTestAssertion.Assert(maskedTextBoxCompositeControl.IsActiveWithWait(), @"Fail: MaskedTextBoxCompositeControl does not get focus.");
                maskedTextBoxCompositeControl.AppendText("F");
                // Focus landing on the text box is the only sign this trigger gives, so the check
                // waits for it instead of reading it once.
                FrameworkUnitTestAssertion.Assert(textBoxCompositeControl.IsActiveWithWait(), @"Fail: Key Trigger as GoToControl does not work. TextBox does not have focus.");
                maskedTextBoxCompositeControl.SetFocus();
                FrameworkUnitTestAssertion.Assert(maskedTextBoxCompositeControl.IsActiveWithWait(), @"Fail: MaskedTextBoxCompositeControl does not get focus.");
                maskedTextBoxCompositeControl.AppendText("T");
                // The T trigger is judged by the required message on the text box, polled for up
                // to 10 seconds so a server round trip still counts.
                FrameworkUnitTestAssertion.Assert(textBoxCompositeControl.HasValidationWithMessage(@"'TextBox' must be specified", TimeSpan.FromSeconds(10)), @"Fail: Key Trigger as Trigger Action  does not get trigger.");
                maskedTextBoxCompositeControl.SetFocus();
                FrameworkUnitTestAssertion.Assert(maskedTextBoxCompositeControl.IsActiveWithWait(), @"Fail: MaskedTextBoxCompositeControl does not get focus.");
                maskedTextBoxCompositeControl.AppendText("P");
                // The P trigger is judged by the text box content; AssertUntilTextMatch retries
                // with a limit of 10 until the text reads Hello.
                textBoxCompositeControl.AssertUntilTextMatch("Hello", 10, "Key Trigger as Run Data Flow does not get trigger data flow when focusing on control and pressing 'P' key");
                maskedTextBoxCompositeControl.SetFocus();
                FrameworkUnitTestAssertion.Assert(maskedTextBoxCompositeControl.IsActiveWithWait(), @"Fail: MaskedTextBoxCompositeControl does not get focus.");
                maskedTextBoxCompositeControl.AppendText("V");
                // V is the last key, so no refocus follows; the validation message on the text box
                // is the only check for it.
                FrameworkUnitTestAssertion.Assert(textBoxCompositeControl.HasValidationWithMessage(@"Value should be admin", TimeSpan.FromSeconds(10)), @"Fail: Key Trigger as Run Validation does not get trigger.");
            });
        }
        /// <summary>
        /// Five masked boxes each carry a rule that fires at a different moment: startup, any
        /// outcome, value change, exit, and one that raises a warning instead of a fatal message.
        /// The test drives each with a failing value, 5.5 or 5, and then the passing value 8.8. It
        /// checks that the message appears and then clears.
        /// </summary>
        [Test]
        public void ValidationRuleTestForDecimalValueType()
        {
            WebTestRunner.RunTest((driver) =>
            {
                RunFlowPage page = new RunFlowPage(driver, "ebb38409-66fb-11eb-9d0a-902b34b3f4ae");
                page.WaitForPortalSpinner();
                MaskedTextBoxCompositeControl maskedTextBoxCompositeControl = page.GetComponentByID<MaskedTextBoxCompositeControl>("f6952ae2-b517-4e22-918e-d12ae8603dae");
                MaskedTextBoxCompositeControl maskedTextBoxCompositeControl1 = page.GetComponentByID<MaskedTextBoxCompositeControl>("7d001f6b-b9b1-4101-94cd-d275430abe2c");
                MaskedTextBoxCompositeControl maskedTextBoxCompositeControl2 = page.GetComponentByID<MaskedTextBoxCompositeControl>("978106a8-4ba9-43d1-bb6e-f3f891827c3b");
                MaskedTextBoxCompositeControl maskedTextBoxCompositeControl3 = page.GetComponentByID<MaskedTextBoxCompositeControl>("bfb23952-e79f-4bf9-9aa3-6f3ead5b026c");
                MaskedTextBoxCompositeControl maskedTextBoxCompositeControl4 = page.GetComponentByID<MaskedTextBoxCompositeControl>("e4b35e23-b72c-41b2-a68b-a97aeea11e4b");
                ButtonCompositeControl buttonCompositeControl = page.GetComponentByID<ButtonCompositeControl>("7772744a-a4e5-45dd-810c-e66cc7b0930b");
                FrameworkUnitTestAssertion.Assert(maskedTextBoxCompositeControl.IsLoaded, @"Fail: MaskedTextBox which triggers rule on startup is not loaded on form.");
                FrameworkUnitTestAssertion.Assert(maskedTextBoxCompositeControl1.IsLoaded, @"Fail: MaskedTextBox which triggers rule on all outcome is not loaded on form");
                FrameworkUnitTestAssertion.Assert(maskedTextBoxCompositeControl2.IsLoaded, @"Fail: MaskedTextBox which triggers rule on value change is not loaded on form");
                FrameworkUnitTestAssertion.Assert(maskedTextBoxCompositeControl4.IsLoaded, @"Fail: MaskedTextBox which triggers rule on exit event is not loaded on form");
                FrameworkUnitTestAssertion.Assert(buttonCompositeControl.IsLoaded, @"Fail: Button control is not loaded on form.");
                // Before any input, the value change, exit and all-outcome boxes must be free of
                // validation; only the startup box should already show its message.
                maskedTextBoxCompositeControl2.EnsureNoValidation();
                maskedTextBoxCompositeControl4.EnsureNoValidation();
                maskedTextBoxCompositeControl1.EnsureNoValidation();
                // The startup message is expected without any input at all, which proves the rule
                // ran when the form opened.
                FrameworkUnitTestAssertion.Assert(maskedTextBoxCompositeControl.HasValidationWithMessage(@"Value should be 8.8", TimeSpan.FromSeconds(10)),
                                      @"Fail: Validation rule does not get trigger on startup. Fatal validation is not shown on the control when rule evaluates false.");
                // 5.5 followed by Tabout fails the exit rule; the later 8.8 with Tabout must clear
                // it, so the pair proves the rule runs again on each exit.
                maskedTextBoxCompositeControl4.Text = "5.5";
                maskedTextBoxCompositeControl4.Tabout();
                FrameworkUnitTestAssertion.Assert(maskedTextBoxCompositeControl4.HasValidationWithMessage(@"Value should be 8.8", TimeSpan.FromSeconds(10)),
                                      @"Fail: Validation rule does not trigger via exit event. Validation is not shown on the control when rule evaluates false.");
                maskedTextBoxCompositeControl4.Text = "8.8";
                maskedTextBoxCompositeControl4.Tabout();
                // WaitUntilAllValidationsGone gives a result that Assert checks, while
                // EnsureNoValidation is called on its own and does its own checking.
                FrameworkUnitTestAssertion.Assert(maskedTextBoxCompositeControl4.WaitUntilAllValidationsGone(),
                                      @"Fail: Validation rule does not trigger via exit event. Validation should get hide when rule evaluates true.");
                // No Tabout here: the value change box must react to the Text assignment alone.
                maskedTextBoxCompositeControl2.Text = "5.5";
                FrameworkUnitTestAssertion.Assert(maskedTextBoxCompositeControl2.HasValidationWithMessage(@"Value should be 8.8", TimeSpan.FromSeconds(10)),
                                      @"Fail: Validation rule does not trigger via value change event. Validation is not shown on the control when rule evaluates false.");
                // 5 fails a warning-level rule; AssertHasWarningValidationWithMessage checks the
                // text "Value is not 8.8". HasWarningValidations then checks the warning state,
                // which the failure message ties to label and border colour.
                maskedTextBoxCompositeControl3.Text = "5";
                maskedTextBoxCompositeControl3.AssertHasWarningValidationWithMessage("Value is not 8.8", null);
                FrameworkUnitTestAssertion.Assert(maskedTextBoxCompositeControl3.HasWarningValidations(),
                                      @"Fail: Label or border color for the warning validation does not match. OR Waning validation is not shown on the control.");
                // Setting 8.8 must clear the value change box's fatal message, which shows the
                // rule also reruns when it passes.
                maskedTextBoxCompositeControl2.Text = "8.8";
                FrameworkUnitTestAssertion.Assert(maskedTextBoxCompositeControl2.WaitUntilAllValidationsGone(),
                                      @"Fail: Validation rule does not trigger via value change event. Validation should get hide when rule evaluates true.");
                // The warning box is given the passing value and must then show no validation of
                // either kind.
                maskedTextBoxCompositeControl3.Text = "8.8";
                maskedTextBoxCompositeControl3.EnsureNoValidation();
                // The startup message is checked again after the other rules have run, so it must
                // stay in place rather than clearing on later events.
                FrameworkUnitTestAssertion.Assert(maskedTextBoxCompositeControl.HasValidationWithMessage(@"Value should be 8.8", TimeSpan.FromSeconds(10)),
                                      @"Fail: Validation rule trigger on startup gets hide after sometime.");
                // Clicking the button takes an outcome path, which should run the all-outcome rule
                // and show its fatal message. The value change box already holds 8.8 and must stay
                // clean.
                buttonCompositeControl.Click();
                FrameworkUnitTestAssertion.Assert(maskedTextBoxCompositeControl1.HasValidationWithMessage(@"Value should be 8.8", TimeSpan.FromSeconds(10)),
                                      @"Fail: Validation rule does not trigger via outcome path. Fatal validation is not shown on the control  when rule evaluates false.");
                maskedTextBoxCompositeControl2.EnsureNoValidation();
            });
        }
        /// <summary>
        /// One masked box drives rules on several others. Behaviors set the starting state of the
        /// value change targets (disabled, hidden), and startup rules that evaluate false disable
        /// or hide their own targets. Typing 8.8 or 5.5 then flips the value change targets at
        /// once, and only tabbing out flips the exit targets.
        /// </summary>
        [Test]
        public void VisibilityRuleForDecimalValueType()
        {
            WebTestRunner.RunTest((driver) =>
            {
                RunFlowPage page = new RunFlowPage(driver, "ebb38428-66fb-11eb-9d0a-902b34b3f4ae");
                page.WaitForPortalSpinner();
                MaskedTextBoxCompositeControl maskedTextBoxCompositeControl = page.GetComponentByID<MaskedTextBoxCompositeControl>("f6952ae2-b517-4e22-918e-d12ae8603dae");
                MaskedTextBoxCompositeControl maskedTextBoxCompositeControl1 = page.GetComponentByID<MaskedTextBoxCompositeControl>("283c4fef-faff-46e1-8347-eceda15392d2");
                MaskedTextBoxCompositeControl maskedTextBoxCompositeControl2 = page.GetComponentByID<MaskedTextBoxCompositeControl>("978106a8-4ba9-43d1-bb6e-f3f891827c3b");
                MaskedTextBoxCompositeControl maskedTextBoxCompositeControl3 = page.GetComponentByID<MaskedTextBoxCompositeControl>("e4b35e23-b72c-41b2-a68b-a97aeea11e4b");
                ButtonCompositeControl buttonCompositeControl = page.GetComponentByID<ButtonCompositeControl>("7772744a-a4e5-45dd-810c-e66cc7b0930b");
                MaskedTextBoxCompositeControl maskedTextBoxCompositeControl4 = page.GetComponentByID<MaskedTextBoxCompositeControl>("8aa888be-4f3a-4c9f-8835-7553aa21bcb4");
                MaskedTextBoxCompositeControl maskedTextBoxCompositeControl5 = page.GetComponentByID<MaskedTextBoxCompositeControl>("3e6f840a-cf97-42e7-9f71-793b370509dc");
                MaskedTextBoxCompositeControl maskedTextBoxCompositeControl6 = page.GetComponentByID<MaskedTextBoxCompositeControl>("066591c9-6cb9-440f-a3d0-92a2d9a1e460");
                FrameworkUnitTestAssertion.Assert(maskedTextBoxCompositeControl2.IsLoaded, @"Fail: MaskedTextBox as 'EnableDisableOnValueChange And InitiallyDisable' is not loaded on form.");
                FrameworkUnitTestAssertion.Assert(maskedTextBoxCompositeControl1.IsLoaded, @"Fail: MaskedTextBox as 'EnableDisableOnStartup' is not loaded on form");
                FrameworkUnitTestAssertion.Assert(maskedTextBoxCompositeControl3.IsLoaded, @"Fail: MaskedTextBox 'EnableDisableOnExit' is not loaded on form");
                FrameworkUnitTestAssertion.Assert(buttonCompositeControl.IsLoaded, @"Fail: Button control is not loaded on form.");
                // The value change targets start disabled and hidden through behaviors, and the
                // exit targets start enabled and visible. Each later step checks that these states
                // change.
                maskedTextBoxCompositeControl2.EnsureControlIsDisabled("Control as 'onValueChangeEnableDisable' is not disabled via behavior");
                maskedTextBoxCompositeControl5.EnsureControlIsHidden("Control as 'onValueChangeHideShow' is not hidden via behavior");
                maskedTextBoxCompositeControl3.EnsureControlIsEnabled("Control as 'EnableDisableOnExit' is not enabled via behavior");
                maskedTextBoxCompositeControl6.EnsureControlIsVisible("Control 'HideShowOnExit' is not visible via behavior");
                // These startup targets stay disabled and hidden for the whole test; no later step
                // changes them.
                maskedTextBoxCompositeControl1.EnsureControlIsDisabled("Control as 'EnableDisableOnStartup' is not disabled via rule at startup when rule evaluates false");
                maskedTextBoxCompositeControl4.EnsureControlIsHidden("Control as 'HideShowOnStartup' is not hidden via rule at startup when rule evaluates false");
                // 8.8 without Tabout must enable and show the value change targets, while the exit
                // targets are not touched until a tab.
                maskedTextBoxCompositeControl.Text = "8.8";
                maskedTextBoxCompositeControl2.EnsureControlIsEnabled("Rule does not get trigger on value change event making control as enable when rule evaluates true where control was disable via behavior at startup.");
                maskedTextBoxCompositeControl5.EnsureControlIsVisible("Rule does not get trigger on value change event making control as visible when rule evaluates true where control was hidden via behavior at startup.");
                // 5.5 reverses the value change targets, proving the rule reruns on each change
                // and not just the first.
                maskedTextBoxCompositeControl.Text = "5.5";
                maskedTextBoxCompositeControl2.EnsureControlIsDisabled("Rule does not get trigger on value change event making control as disable when rule evaluates false.");
                maskedTextBoxCompositeControl5.EnsureControlIsHidden("Rule does not get trigger on value change event making control as hidden when rule evaluates false.");
                // The value is set to 5.5 again and then tabbed out. The exit event fires on a
                // failing value, so the exit targets become disabled and hidden.
                maskedTextBoxCompositeControl.Text = "5.5";
                maskedTextBoxCompositeControl.Tabout();
                maskedTextBoxCompositeControl3.EnsureControlIsDisabled("Rule does not get trigger on exit event making control as disable when rule evaluates false.");
                maskedTextBoxCompositeControl6.EnsureControlIsHidden("Rule does not get trigger on exit event making control as hidden when rule evaluates false.");
                // 8.8 followed by Tabout must bring the exit targets back to enabled and visible.
                maskedTextBoxCompositeControl.Text = "8.8";
                maskedTextBoxCompositeControl.Tabout();
                maskedTextBoxCompositeControl3.EnsureControlIsEnabled("Rule does not get trigger on exit event making control as enable when rule evaluates true.");
                maskedTextBoxCompositeControl6.EnsureControlIsVisible("Rule does not get trigger on exit event making control as visible when rule evaluates true.");
            });
        }
        /// <summary>
        /// Checks properties set in the designer or taken from flow data. These are static input,
        /// watermark, max length, enabled, disabled, hidden, visible and required from input data.
        /// It also checks tab order across disabled and hidden boxes, and raising value change only
        /// on exit.
        /// </summary>
        [Test]
        public void OtherPropertyTestForDecimalValueType()
        {
            WebTestRunner.RunTest((driver) =>
            {
                RunFlowPage page = new RunFlowPage(driver, "ebb38388-66fb-11eb-9d0a-902b34b3f4ae");
                page.WaitForPortalSpinner();
                MaskedTextBoxCompositeControl staticInputMaskedTextbox = page.GetComponentByID<MaskedTextBoxCompositeControl>("f6952ae2-b517-4e22-918e-d12ae8603dae");
                FrameworkUnitTestAssertion.Assert(staticInputMaskedTextbox.IsLoaded, @"Fail: MaskedTextBox with static input is not loaded on form.");
                MaskedTextBoxCompositeControl watermarkMaskedBox = page.GetComponentByID<MaskedTextBoxCompositeControl>("978106a8-4ba9-43d1-bb6e-f3f891827c3b");
                FrameworkUnitTestAssertion.Assert(watermarkMaskedBox.IsLoaded, @"Fail: MaskedTextBox with watermark is not loaded on form.");
                MaskedTextBoxCompositeControl maxLengthMaskedBox = page.GetComponentByID<MaskedTextBoxCompositeControl>("e4b35e23-b72c-41b2-a68b-a97aeea11e4b");
                FrameworkUnitTestAssertion.Assert(maxLengthMaskedBox.IsLoaded, @"Fail: MaskedTextBox with max length is not loaded on form.");
                MaskedTextBoxCompositeControl disableMaskedBox = page.GetComponentByID<MaskedTextBoxCompositeControl>("be183c90-4ef7-4797-bfaf-f6dc68affc92");
                FrameworkUnitTestAssertion.Assert(disableMaskedBox.IsLoaded, @"Fail: MaskedTextBox as disabled from flow data is not loaded on form.");
                MaskedTextBoxCompositeControl enabledMaskedBox = page.GetComponentByID<MaskedTextBoxCompositeControl>("49bf1b8f-e080-4dc5-80b9-6ed658dd8506");
                FrameworkUnitTestAssertion.Assert(enabledMaskedBox.IsLoaded, @"Fail: MaskedTextBox as enabled from flow data is not loaded on form.");
                // This box gets no IsLoaded check; it is only checked later with
                // EnsureControlIsHidden.
                MaskedTextBoxCompositeControl hiddenMaskedBox = page.GetComponentByID<MaskedTextBoxCompositeControl>("722b6b1d-453e-405b-9768-b1cc1acc4bd5");
                MaskedTextBoxCompositeControl visibleMaskedBox = page.GetComponentByID<MaskedTextBoxCompositeControl>("c0db131a-329a-454a-b511-3c9c8948ed1d");
                FrameworkUnitTestAssertion.Assert(visibleMaskedBox.IsLoaded, @"Fail: MaskedTextBox as visible from flow data is not loaded on form.");
                MaskedTextBoxCompositeControl inputRequiredTrueMaskedBox = page.GetComponentByID<MaskedTextBoxCompositeControl>("3f27f313-70de-4446-b936-da7d4f3ec4aa");
                FrameworkUnitTestAssertion.Assert(inputRequiredTrueMaskedBox.IsLoaded, @"Fail: MaskedTextBox with get required from input data as true is not loaded on form.");
                MaskedTextBoxCompositeControl inputRequiredFalseMaskedBox = page.GetComponentByID<MaskedTextBoxCompositeControl>("652771a8-402f-4d91-91c0-e7e55781dc03");
                FrameworkUnitTestAssertion.Assert(inputRequiredFalseMaskedBox.IsLoaded, @"Fail: MaskedTextBox with get required from input data as false is not loaded on form.");
                ButtonCompositeControl buttonCompositeControl = page.GetComponentByID<ButtonCompositeControl>("7772744a-a4e5-45dd-810c-e66cc7b0930b");
                FrameworkUnitTestAssertion.Assert(buttonCompositeControl.IsLoaded, @"Fail: Button control is not loaded on form.");
                MaskedTextBoxCompositeControl blurOnExitMaskedBox = page.GetComponentByID<MaskedTextBoxCompositeControl>("95f2ccce-8e75-4ccf-b14a-5d688859fbcf");
                FrameworkUnitTestAssertion.Assert(blurOnExitMaskedBox.IsLoaded, @"Fail: MaskedTextBox as 'Raise Value Change Event Only On Exit as True' is not loaded on form.");
                TextBoxCompositeControl blurOnExitTextBox = page.GetComponentByID<TextBoxCompositeControl>("a689261f-27cc-4c24-8535-220b4948255b");
                FrameworkUnitTestAssertion.Assert(blurOnExitTextBox.IsLoaded, @"Fail: TextBox is not loaded on form.");
                // Tab order trace, from the messages: the visible box has index 1 and must hold
                // focus on load. Tabbing skips the disabled and hidden boxes at 2 and 3 and lands
                // on the button at 4. Tabbing again lands on the enabled box at 5.
                FrameworkUnitTestAssertion.Assert(visibleMaskedBox.IsActiveWithWait(TimeSpan.FromSeconds(10)), @"Fail: MaskedTextBoxCompositeControl with label text as 'VisibleFromFlowData' and tab index as 1 does not have focus on form load.");
                visibleMaskedBox.Tabout();
                FrameworkUnitTestAssertion.Assert(buttonCompositeControl.IsActiveWithWait(TimeSpan.FromSeconds(10)), @"Fail: Button with tab index 4 does not have focus when tabbing out from control whose index is 1 when in between we have disabled and hidden masked box with index as 2 and 3");
                buttonCompositeControl.Tabout();
                FrameworkUnitTestAssertion.Assert(enabledMaskedBox.IsActiveWithWait(TimeSpan.FromSeconds(10)), @"Fail: MaskedTextBoxCompositeControl with tab index 5 and label text as 'EnableFromFlowData' does not get focus when tabbing out from the button control which has tab index as 4.");
                // The click comes before the property checks. The required message checked for
                // inputRequiredTrueMaskedBox is looked for only after it.
                buttonCompositeControl.Click();
                // The static input 8.8 set in the designer must show without any typing.
                staticInputMaskedTextbox.AssertUntilTextMatch("8.8", 10, "Control does not show the static input provided at the form designer level on the Static Input box");
                // The watermark is read from the inner input's placeholder attribute. It is read a
                // second time inside the message, so a failure shows the actual value.
                FrameworkUnitTestAssertion.Assert((watermarkMaskedBox.GetTextInputAttribute("placeholder") == "WaterMark"),
                         $"Invalid watermark on control, Expected value: 'WaterMark', but Getting: '{ watermarkMaskedBox.GetTextInputAttribute("placeholder") }'.");
                // Nine digits are typed into a box with max length 5. Only the first five survive,
                // so the text must read 12345.
                maxLengthMaskedBox.Text = "123456789";
                maxLengthMaskedBox.AssertUntilTextMatch("12345", 10, "Control max length property not working. Max length provided as 5.");
                disableMaskedBox.EnsureControlIsDisabled("DisabledFromFlowData property not working.");
                enabledMaskedBox.EnsureControlIsEnabled("EnabledFromFlowData property not working.");
                hiddenMaskedBox.EnsureControlIsHidden("HiddenFromFlowData property not working.");
                visibleMaskedBox.EnsureControlIsVisible("VisibleFromFlowData property not working.");
                // The box whose required flag comes from input data as true must show its required
                // message, while the one given false stays free of validation.
                inputRequiredTrueMaskedBox.AssertHasValidationWithMessage(@"GetRequiredFromInputDataAsTrue required");
                inputRequiredFalseMaskedBox.EnsureNoValidation();
                // With value change raised only on exit, setting 8.8 must not run the data flow
                // yet. The text box has to stay empty, and string.Empty is the expected text.
                blurOnExitMaskedBox.Text = "8.8";
                blurOnExitTextBox.AssertUntilTextMatch(string.Empty, 10, "Raise Value Change Event On Exit property is not working correctly. Text box gets value via DF even when masked text box does not focus");
                // Tabbing out fires the exit and with it the value change. Focus must move to the
                // text box, and the data flow must copy 8.8 into it.
                blurOnExitMaskedBox.Tabout();
                FrameworkUnitTestAssertion.Assert(blurOnExitTextBox.IsActiveWithWait(), @"Fail: TextBox does not get focus when tabbing out from the masked text box.");
                blurOnExitTextBox.AssertUntilTextMatch("8.8", 10, "Raise Value Change Event On Exit property is not working correctly. Text box does not value via DF even when focus is not from the masked text box");
            });
        }
    }
}
