/*
 * Runs designed forms in a browser and checks how masked text box controls react to data flows,
 * outcome rules, key triggers, validation rules and enable/visibility rules. Each test passes a
 * lambda to WebTestRunner.RunTest, which supplies the driver. The lambda opens one form by ID in a
 * RunFlowPage and waits for the portal spinner. It then looks controls up by component ID, asserts
 * they are loaded, and drives them with typing, focus changes, key presses and clicks. Later steps
 * depend on the state earlier steps leave behind, so the order of actions inside each test
 * matters. The same component ID appears in several tests; each lookup resolves only within the
 * form that test opened.
 */
using System;
using JaltaTec.UnitTests.Web;
using NUnit.Framework;
using JaltaTec.UnitTests.Web.PageModels;
using Decisions.UnitTests.Web.PageModels.Controls.Composite_Form_Controls;
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium.Remote;
using JaltaTec.UnitTests;

namespace Decisions.UnitTests.Web.PageModels.Tests.Composite_Form_Controls {
    [TestFixture]
    public partial class MaskedTextBoxCompositeControlTest: BaseUnitTest {

        /// <summary>
        /// Uses one form where each masked box is fed by a data flow with a different trigger: run
        /// at startup, auto run, exit, or value change. The test shows each flow fires on its own
        /// trigger and not on the others.
        /// </summary>
        [Test]
        public void DataFlowTestForGeneralValueType() {
            // Everything runs inside the lambda so the runner controls the browser session. The
            // page and controls are built from the driver it passes in.
            WebTestRunner.RunTest((driver) => {
                // The string selects the form to run. Every component ID below must belong to that
                // form, so changing it means updating all of them.
                RunFlowPage page = new RunFlowPage(driver, "71d6a29d-3f9d-11eb-9cfd-902b34b3f4ae");
                // This wait keeps component lookups and load checks from running while the portal
                // is still loading.
                page.WaitForPortalSpinner();

                // The type argument picks the wrapper class used for the control at that ID. The
                // later IsLoaded checks confirm each ID resolved to a rendered control.
                var startUpDataFlow = page.GetComponentByID<MaskedTextBoxCompositeControl>("f6952ae2-b517-4e22-918e-d12ae8603dae");
                var valueChangeDataflow = page.GetComponentByID<MaskedTextBoxCompositeControl>("978106a8-4ba9-43d1-bb6e-f3f891827c3b");
                var runOnValueChangeDataFlow = page.GetComponentByID<MaskedTextBoxCompositeControl>("e4b35e23-b72c-41b2-a68b-a97aeea11e4b");
                var exitDataFlow = page.GetComponentByID<MaskedTextBoxCompositeControl>("35829b4b-3ce0-41c8-9350-43c8d665f140");
                var autoRun = page.GetComponentByID<MaskedTextBoxCompositeControl>("7cb774c3-693c-4723-9237-b01fb7687ec4");
                var textBoxCompositeControl = page.GetComponentByID<TextBoxCompositeControl>("90ae1de2-0e6f-4e76-9801-bf798a7444b8");
                var button = page.GetComponentByID<ButtonCompositeControl>("1d48911e-641e-439a-938e-4c62bd61a982");
                // All load checks run before any interaction, so a missing control fails with its
                // own message instead of at a later text match.
                FrameworkUnitTestAssertion.Assert(startUpDataFlow.IsLoaded, "Fail: MaskedTextBox which triggers DataFlow is not loaded on form.");
                FrameworkUnitTestAssertion.Assert(valueChangeDataflow.IsLoaded, "Fail: MaskedTextBox which gets value via DataFlow which triggers by value change event is not loaded on form.");
                FrameworkUnitTestAssertion.Assert(valueChangeDataflow.IsLoaded, "Fail: MaskedTextBox which gets value via DataFlow which triggers by run on value change event is not loaded on form.");
                FrameworkUnitTestAssertion.Assert(runOnValueChangeDataFlow.IsLoaded, "Fail: MaskedTextBox which gets value via DataFlow which triggers by exit event is not loaded on form.");
                FrameworkUnitTestAssertion.Assert(exitDataFlow.IsLoaded, "Fail: MaskedTextBox which gets value via DataFlow at startup is not loaded on form.");
                FrameworkUnitTestAssertion.Assert(autoRun.IsLoaded, "Fail: MaskedTextBox which gets value via auto run data flow is not loaded on form.");
                FrameworkUnitTestAssertion.Assert(textBoxCompositeControl.IsLoaded, "Fail: TextBox which sends value to MaskedTextBox via auto run data flow is not loaded on form.");

                //Test for startup data flow
                exitDataFlow.AssertUntilTextMatch("Wave", 5, "Run At Startup data flow not working on Masked Text Box.");

                //Test for auto run data flow (Run Always)
                autoRun.AssertUntilTextMatch("Hello", 10, "AutoRun data flow not working on Masked Text Box.");

                //Test for auto run data flow triggerAt = Run.Always
                textBoxCompositeControl.Text = "Hi";
                // The TextBox was just set to "Hi", and autoRun must show "Hi" within 10 seconds.
                // Earlier it had to show "Hello", so this proves the auto run flow re-runs when
                // its source changes, not only once after load.
                autoRun.AssertUntilTextMatch("Hi", 10, "AutoRun data flow does not sends the updated value of the TextBox to the MaskedTextBox.");

                // exitDataFlow is the box that showed "Wave" from the startup flow. Typing
                // "Boston" and tabbing out checks whether leaving the box re-runs that flow.
                exitDataFlow.Text = "Boston";
                exitDataFlow.Tabout();
                // Tabbing out of exitDataFlow must move focus to autoRun, which relies on autoRun
                // following it in tab order.
                FrameworkUnitTestAssertion.Assert(autoRun.IsActiveWithWait(), "Fail: MaskedTextBox with label text as 'GetValue-Event-AutoRun' does not get active.");
                // The text must still be "Boston", so the startup flow did not overwrite the typed
                // value on focus out.
                exitDataFlow.AssertUntilTextMatch("Boston", 5, "Run At Startup data flow gets triggered on focus out event which is not expected");
                // runOnValueChangeDataFlow must still be empty at this point, because
                // startUpDataFlow has not been exited yet. The next steps fill it only after that
                // exit.
                FrameworkUnitTestAssertion.Assert(runOnValueChangeDataFlow.Text == string.Empty, "Fail: MaskedTextBox value does not match on form load. Expected empty value but getting '" + runOnValueChangeDataFlow.Text + "'");
                // Focusing and then tabbing out without typing isolates the exit trigger: no value
                // changes, only focus leaves the control.
                startUpDataFlow.SetFocus();
                // IsActiveWithWait waits for focus to land, so Tabout below leaves the right
                // control.
                FrameworkUnitTestAssertion.Assert(startUpDataFlow.IsActiveWithWait(), "Fail: MaskedTextBox which triggers data flow does get active after setting focus on it.");
                startUpDataFlow.Tabout();
                // The exit alone must push "Wave" into runOnValueChangeDataFlow within 10 seconds.
                runOnValueChangeDataFlow.AssertUntilTextMatch("Wave", 10, "Data flow not working when Trigger is Exit only.");
                // This check must run before any value is typed into startUpDataFlow. It shows the
                // value-change flow stayed idle on the focus-out just performed.
                FrameworkUnitTestAssertion.Assert(valueChangeDataflow.Text == string.Empty, "Fail: MaskedTextBox value does not match on form load. Form rules get executed on control focus out when rule trigger is set as control value change. Expected empty value but getting '" + valueChangeDataflow.Text + "'");

                // Only an actual value change, here to "Hi", may fill valueChangeDataflow. The
                // assertion then waits up to 10 seconds for it.
                startUpDataFlow.Text = "Hi";
                valueChangeDataflow.AssertUntilTextMatch("Hi", 10, "Data Flow - Trigger At Value Change not working on Masked Text Box.");
            });
        }

        /// <summary>
        /// Each outcome rule fires when its box holds "admin". Success is shown by the flow moving
        /// to a form that contains the Back button.
        /// </summary>
        [Test]
        public void OutcomeRuleTestForGeneralValueType() {
            WebTestRunner.RunTest((driver) => {
                RunFlowPage page = new RunFlowPage(driver, "c52c5fb4-3fb4-11eb-9cfd-902b34b3f4ae");
                page.WaitForPortalSpinner();
                var onChangeMaskedTextBox = page.GetComponentByID<MaskedTextBoxCompositeControl>("978106a8-4ba9-43d1-bb6e-f3f891827c3b");
                FrameworkUnitTestAssertion.Assert(onChangeMaskedTextBox.IsLoaded, "Fail: Advanced Masked Text Box which triggers rule on 'Value Change' event is not loaded on form");
                // The value is set without tabbing out, so only the value-change trigger can fire
                // the rule. WaitForFormSubmit waits for the resulting form change.
                onChangeMaskedTextBox.Text = "admin";
                page.WaitForFormSubmit();
                // The button is looked up only after the submit, because it exists only on the
                // form the outcome leads to.
                var btnBack = page.GetComponentByID<ButtonCompositeControl>("fe6f9fd4-605e-4cf9-bfeb-2f5502778945");
                FrameworkUnitTestAssertion.Assert(btnBack.IsLoaded, "Fail: Back Button is not loaded on the form. Outcome rule does not trigger via value change event.");
                // Back returns to the first form, so the exit-triggered box can be looked up
                // there.
                btnBack.Click();
                page.WaitForFormSubmit();
                // This box is a fresh lookup on the re-rendered first form, not the reference
                // taken before navigation.
                var exitMaskedTextBox = page.GetComponentByID<MaskedTextBoxCompositeControl>("e4b35e23-b72c-41b2-a68b-a97aeea11e4b");
                FrameworkUnitTestAssertion.Assert(exitMaskedTextBox.IsLoaded, "Fail: Advanced Masked Text Box which triggers rule on 'Exit' event is not loaded on form");
                exitMaskedTextBox.Text = "admin";
                // Here the value alone is not expected to navigate; the Tabout fires the
                // exit-triggered rule, and the submit wait follows it.
                exitMaskedTextBox.Tabout();
                page.WaitForFormSubmit();
                // The button is looked up again instead of reusing the earlier reference, because
                // the form has been replaced twice since then.
                btnBack = page.GetComponentByID<ButtonCompositeControl>("fe6f9fd4-605e-4cf9-bfeb-2f5502778945");
                FrameworkUnitTestAssertion.Assert(btnBack.IsLoaded, "Fail: Back Button is not loaded on the form. Outcome rule does not trigger via value change event.");

            });
        }

        /// <summary>
        /// Key bindings on one masked box each fire a different action: F moves focus, T triggers a
        /// validating action, P runs a data flow, V runs validation. Before each key the box is
        /// refocused, because the previous action, such as F, can move focus away.
        /// </summary>
        [Test]
        public void KeyTriggersTestForGeneralValueType() {
            WebTestRunner.RunTest((driver) => {
                RunFlowPage page = new RunFlowPage(driver, "b4fbd396-3fcf-11eb-9cfe-902b34b3f4ae");
                page.WaitForPortalSpinner();

                var goToControlMaskedTextBox = page.GetComponentByID<MaskedTextBoxCompositeControl>("f6952ae2-b517-4e22-918e-d12ae8603dae");
                var txtBox = page.GetComponentByID<TextBoxCompositeControl>("bcaa1fdc-3ffa-46c2-abbe-88195899309c");
                var calculateButton = page.GetComponentByID<ButtonCompositeControl>("7772744a-a4e5-45dd-810c-e66cc7b0930b");

                FrameworkUnitTestAssertion.Assert(goToControlMaskedTextBox.IsLoaded, "Fail: MaskedTextBox which with key triggers is not loaded on form.");
                FrameworkUnitTestAssertion.Assert(txtBox.IsLoaded, "Fail: TextBoxCompositeControl as 'TextBox' is not loaded on the form");

                FrameworkUnitTestAssertion.Assert(calculateButton.IsLoaded, "Fail: ButtonCompositeControl as 'Button' is not loaded on the form");
                goToControlMaskedTextBox.SetFocus();
                FrameworkUnitTestAssertion.Assert(goToControlMaskedTextBox.IsActiveWithWait(), "Fail: MaskedTextBoxCompositeControl does not get focus.");
                // AppendText sends the key to the focused box. Pressing F must leave txtBox
                // active, which is the go-to-control action.
                goToControlMaskedTextBox.AppendText("F");
                FrameworkUnitTestAssertion.Assert(txtBox.IsActiveWithWait(), "Fail: Key Trigger as GoToControl does not work. TextBox does not have focus.");
                goToControlMaskedTextBox.SetFocus();
                FrameworkUnitTestAssertion.Assert(goToControlMaskedTextBox.IsActiveWithWait(), "Fail: MaskedTextBoxCompositeControl does not get focus.");
                goToControlMaskedTextBox.AppendText("T");
                // Nothing has been typed into txtBox yet, so the action bound to T must surface
                // its required-field message within 10 seconds.
                FrameworkUnitTestAssertion.Assert(txtBox.HasValidationWithMessage("'TextBox' must be specified", TimeSpan.FromSeconds(10)), "Fail: Key Trigger as Trigger Action  does not get trigger.");
                goToControlMaskedTextBox.SetFocus();
                FrameworkUnitTestAssertion.Assert(goToControlMaskedTextBox.IsActiveWithWait(), "Fail: MaskedTextBoxCompositeControl does not get focus.");
                // P runs a data flow that must write "Hello" into txtBox.
                goToControlMaskedTextBox.AppendText("P");
                txtBox.AssertUntilTextMatch("Hello", 10,
                    "Key Trigger as Run Data Flow does not get trigger data flow when focusing on control and pressing 'P' key");
                goToControlMaskedTextBox.SetFocus();
                FrameworkUnitTestAssertion.Assert(goToControlMaskedTextBox.IsActiveWithWait(), "Fail: MaskedTextBoxCompositeControl does not get focus.");
                goToControlMaskedTextBox.AppendText("V");
                // txtBox now holds "Hello" from the P step, so the rule expecting "admin" fails
                // and shows its message. This step therefore depends on the P step running first.
                FrameworkUnitTestAssertion.Assert(txtBox.HasValidationWithMessage("Value should be admin", TimeSpan.FromSeconds(10)), "Fail: Key Trigger as Run Validation does not get trigger.");

            });
        }

        /// <summary>
        /// Each masked box carries the same "admin" validation rule with a different trigger:
        /// startup, exit, value change, outcome path, or a warning-level rule. The test sets
        /// failing and passing values and checks that messages appear and clear.
        /// </summary>
        [Test]
        public void ValidationRuleTestForGeneralValueType() {
            WebTestRunner.RunTest((driver) => {
                RunFlowPage page = new RunFlowPage(driver, "ddd4e320-3fd2-11eb-9cfe-902b34b3f4ae");
                page.WaitForPortalSpinner();

                var startUpValidationMaskedTextBox = page.GetComponentByID<MaskedTextBoxCompositeControl>("f6952ae2-b517-4e22-918e-d12ae8603dae");
                var allOutcomeValidationMaskedTextBox = page.GetComponentByID<MaskedTextBoxCompositeControl>("7d001f6b-b9b1-4101-94cd-d275430abe2c");
                var onChangeValidationMaskedTextBox = page.GetComponentByID<MaskedTextBoxCompositeControl>("978106a8-4ba9-43d1-bb6e-f3f891827c3b");
                var warningValidationMaskedTextBox = page.GetComponentByID<MaskedTextBoxCompositeControl>("bfb23952-e79f-4bf9-9aa3-6f3ead5b026c");
                var exitMaskedTextBox = page.GetComponentByID<MaskedTextBoxCompositeControl>("e4b35e23-b72c-41b2-a68b-a97aeea11e4b");
                var button = page.GetComponentByID<ButtonCompositeControl>("7772744a-a4e5-45dd-810c-e66cc7b0930b");

                FrameworkUnitTestAssertion.Assert(startUpValidationMaskedTextBox.IsLoaded, "Fail: MaskedTextBox which triggers rule on startup is not loaded on form.");
                FrameworkUnitTestAssertion.Assert(allOutcomeValidationMaskedTextBox.IsLoaded, "Fail: MaskedTextBox which triggers rule on all outcome is not loaded on form");
                FrameworkUnitTestAssertion.Assert(onChangeValidationMaskedTextBox.IsLoaded, "Fail: MaskedTextBox which triggers rule on value change is not loaded on form");
                FrameworkUnitTestAssertion.Assert(exitMaskedTextBox.IsLoaded, "Fail: MaskedTextBox which triggers rule on exit event is not loaded on form");
                FrameworkUnitTestAssertion.Assert(button.IsLoaded, "Fail: Button control is not loaded on form.");
                // Before any input, the value-change, exit and outcome boxes must show nothing,
                // proving those rules are not evaluated at load. Only the startup box is expected
                // to show a message.
                onChangeValidationMaskedTextBox.EnsureNoValidation();
                exitMaskedTextBox.EnsureNoValidation();
                allOutcomeValidationMaskedTextBox.EnsureNoValidation();

                // The startup rule evaluates false against the box's initial value. The message is
                // waited for for up to 10 seconds.
                FrameworkUnitTestAssertion.Assert(startUpValidationMaskedTextBox.HasValidationWithMessage("Value should be admin", TimeSpan.FromSeconds(10)),
                    "Fail: Validation rule does not get trigger on startup. Fatal validation is not shown on the control when rule evaluates false.");

                // "Hi" fails the rule, and the Tabout fires the exit trigger.
                exitMaskedTextBox.Text = "Hi";
                exitMaskedTextBox.Tabout();
                FrameworkUnitTestAssertion.Assert(exitMaskedTextBox.HasValidationWithMessage("Value should be admin", TimeSpan.FromSeconds(10)),
                    "Fail: Validation rule does not trigger via exit event. Validation is not shown on the control when rule evaluates false.");

                // Setting "admin" and tabbing out must clear the message.
                // WaitUntilAllValidationsGone polls instead of checking once.
                exitMaskedTextBox.Text = "admin";
                exitMaskedTextBox.Tabout();
                FrameworkUnitTestAssertion.Assert(exitMaskedTextBox.WaitUntilAllValidationsGone(),
                    "Fail: Validation rule does not trigger via exit event. Validation should get hide when rule evaluates true.");

                // The value is set without tabbing out, so the message can only come from the
                // value-change trigger.
                onChangeValidationMaskedTextBox.Text = "Hi";
                FrameworkUnitTestAssertion.Assert(onChangeValidationMaskedTextBox.HasValidationWithMessage("Value should be admin", TimeSpan.FromSeconds(10)),
                    "Fail: Validation rule does not trigger via value change event. Validation is not shown on the control when rule evaluates false.");

                // "decisions" fails the warning-level rule. The box must show a warning message,
                // and HasWarningValidations checks its warning styling.
                warningValidationMaskedTextBox.Text = "decisions";
                warningValidationMaskedTextBox.AssertHasWarningValidationWithMessage("Value is not admin");
                FrameworkUnitTestAssertion.Assert(warningValidationMaskedTextBox.HasWarningValidations(), "Fail: Label or border color for the warning validation does not match. OR Waning validation is not shown on the control.");

                // Changing the value to "admin" must clear the fatal message on the value-change
                // trigger alone.
                onChangeValidationMaskedTextBox.Text = "admin";
                FrameworkUnitTestAssertion.Assert(onChangeValidationMaskedTextBox.WaitUntilAllValidationsGone(),
                    "Fail: Validation rule does not trigger via value change event. Validation should get hide when rule evaluates true.");

                // With "admin" the warning must go. Afterwards the startup message must still be
                // present, even though other boxes were changed meanwhile.
                warningValidationMaskedTextBox.Text = "admin";
                warningValidationMaskedTextBox.EnsureNoValidation();
                FrameworkUnitTestAssertion.Assert(startUpValidationMaskedTextBox.HasValidationWithMessage("Value should be admin", TimeSpan.FromSeconds(10)),
                    "Fail: Validation rule trigger on startup gets hide after sometime.");

                // The click follows an outcome path, which evaluates the rule on the box left
                // empty, so its fatal message must appear.
                button.Click();
                FrameworkUnitTestAssertion.Assert(allOutcomeValidationMaskedTextBox.HasValidationWithMessage("Value should be admin", TimeSpan.FromSeconds(10)),
                    "Fail: Validation rule does not trigger via outcome path. Fatal validation is not shown on the control  when rule evaluates false.");
                // This box already holds "admin", so the outcome evaluation must not bring its
                // message back.
                onChangeValidationMaskedTextBox.EnsureNoValidation();
            });
        }

        /// <summary>
        /// The box at the first ID is the input for every rule here. "admin" makes the rules true,
        /// and other values make them false. Value-change rules toggle one pair of boxes, exit
        /// rules toggle another, and startup rules set a third pair at load.
        /// </summary>
        [Test]
        public void VisibilityRuleForGeneralValueType() {
            WebTestRunner.RunTest((driver) => {
                RunFlowPage page = new RunFlowPage(driver, "ae068fbb-3fd8-11eb-9cfe-902b34b3f4ae");
                page.WaitForPortalSpinner();
                var onValueChangeEnableDisableMaskedTextBox = page.GetComponentByID<MaskedTextBoxCompositeControl>("f6952ae2-b517-4e22-918e-d12ae8603dae");
                var enableDisableOnStartUp = page.GetComponentByID<MaskedTextBoxCompositeControl>("283c4fef-faff-46e1-8347-eceda15392d2");
                var onValueChangeEnableDisableRule = page.GetComponentByID<MaskedTextBoxCompositeControl>("978106a8-4ba9-43d1-bb6e-f3f891827c3b");
                var exit = page.GetComponentByID<MaskedTextBoxCompositeControl>("e4b35e23-b72c-41b2-a68b-a97aeea11e4b");
                var button = page.GetComponentByID<ButtonCompositeControl>("7772744a-a4e5-45dd-810c-e66cc7b0930b");
                var hideShowOnStartUp = page.GetComponentByID<MaskedTextBoxCompositeControl>("8aa888be-4f3a-4c9f-8835-7553aa21bcb4");
                var onValueChangeHideShow = page.GetComponentByID<MaskedTextBoxCompositeControl>("3e6f840a-cf97-42e7-9f71-793b370509dc");
                var hideShowOnExit = page.GetComponentByID<MaskedTextBoxCompositeControl>("066591c9-6cb9-440f-a3d0-92a2d9a1e460");
                FrameworkUnitTestAssertion.Assert(onValueChangeEnableDisableRule.IsLoaded, "Fail: MaskedTextBox as 'EnableDisableOnValueChange And InitiallyDisable' is not loaded on form.");
                FrameworkUnitTestAssertion.Assert(enableDisableOnStartUp.IsLoaded, "Fail: MaskedTextBox as 'EnableDisableOnStartup' is not loaded on form");
                FrameworkUnitTestAssertion.Assert(exit.IsLoaded, "Fail: MaskedTextBox 'EnableDisableOnExit' is not loaded on form");
                FrameworkUnitTestAssertion.Assert(button.IsLoaded, "Fail: Button control is not loaded on form.");
                // These initial states come from control behavior settings before any rule runs,
                // so later flips can be credited to the rules.
                onValueChangeEnableDisableRule.EnsureControlIsDisabled("Control as 'onValueChangeEnableDisable' is not disabled via behavior");
                onValueChangeHideShow.EnsureControlIsHidden("Control as 'onValueChangeHideShow' is not hidden via behavior");
                exit.EnsureControlIsEnabled("Control as 'EnableDisableOnExit' is not enabled via behavior");
                hideShowOnExit.EnsureControlIsVisible("Control 'HideShowOnExit' is not visible via behavior");
                // Startup rules run against the input's initial value and must leave these boxes
                // disabled and hidden.
                enableDisableOnStartUp.EnsureControlIsDisabled("Control as 'EnableDisableOnStartup' is not disabled via rule at startup when rule evaluates false");
                hideShowOnStartUp.EnsureControlIsHidden("Control as 'HideShowOnStartup' is not hidden via rule at startup when rule evaluates false");

                // Typing "admin" without tabbing out must enable and show the value-change
                // targets.
                onValueChangeEnableDisableMaskedTextBox.Text = "admin";
                onValueChangeEnableDisableRule.EnsureControlIsEnabled(
                    "Rule does not get trigger on value change event making control as enable when rule evaluates true where control was disable via behavior at startup.");
                onValueChangeHideShow.EnsureControlIsVisible(
                    "Rule does not get trigger on value change event making control as visible when rule evaluates true where control was hidden via behavior at startup.");
                // Changing to "Hi" must disable and hide them again, so the value-change rules
                // work in both directions.
                onValueChangeEnableDisableMaskedTextBox.Text = "Hi";
                onValueChangeEnableDisableRule.EnsureControlIsDisabled(
                    "Rule does not get trigger on value change event making control as disable when rule evaluates false.");
                onValueChangeHideShow.EnsureControlIsHidden(
                    "Rule does not get trigger on value change event making control as hidden when rule evaluates false.");

                // The input is set to "Hi" and then left, so the exit rules evaluate false and
                // must disable and hide their targets.
                onValueChangeEnableDisableMaskedTextBox.Text = "Hi";
                onValueChangeEnableDisableMaskedTextBox.Tabout();
                exit.EnsureControlIsDisabled("Rule does not get trigger on exit event making control as disable when rule evaluates false.");
                hideShowOnExit.EnsureControlIsHidden("Rule does not get trigger on exit event making control as hidden when rule evaluates false.");
                // "admin" followed by Tabout must make the exit rules true, so their targets
                // become enabled and visible again.
                onValueChangeEnableDisableMaskedTextBox.Text = "admin";
                onValueChangeEnableDisableMaskedTextBox.Tabout();
                exit.EnsureControlIsEnabled("Rule does not get trigger on exit event making control as enable when rule evaluates true.");
                hideShowOnExit.EnsureControlIsVisible("Rule does not get trigger on exit event making control as visible when rule evaluates true.");
            });
        }
    }
}
