/*
 * Runs browser tests of the masked text box on forms with number and currency values. Each test
 * hands a lambda to WebTestRunner.RunTest, which supplies the remote Selenium driver. The lambda
 * opens a flow run page by its ID, waits for the portal spinner and fetches controls by their
 * component IDs. It then acts as a user would, by setting text, tabbing out, setting focus,
 * clicking or typing keys. It asserts the result on the same or another control: enabled or
 * visible state, text, focus, validation messages, or a new form after submit. Many checks take a
 * wait so that rules and data flows running in the page have time to finish. Steps depend on their
 * order, because each one starts from the state the step before left behind.
 */
using System;

using Decisions.UnitTests.Web.PageModels.Controls.Composite_Form_Controls;

using TorveNor.Utilities.FrameworkUnitTests;

using NUnit.Framework;

using OpenQA.Selenium.Remote;

using TextBoxCompositeControl = Decisions.UnitTests.Web.PageModels.Controls.Composite_Form_Controls.TextBoxCompositeControl;

namespace Decisions.UnitTests.Web.PageModels.Tests.Composite_Form_Controls
{
    [TestFixture]
    public partial class MaskedTextBoxCompositeControlTest : JaltaTec.UnitTests.Web.BaseUnitTest
    {
        /// <summary>
        /// Checks that rules bound to one number box enable or disable and show or hide other
        /// boxes, both at startup and on its value change and exit events. The expected results
        /// depend on the value typed: 8 makes the rule evaluate true and 5 makes it false.
        /// </summary>
        [Test]
        public void VisibilityRuleForNumberValueType()
        {
            // Every page lookup and assertion runs inside this lambda so that it uses the driver
            // that RunTest provides.
            JaltaTec.UnitTests.WebTestRunner.RunTest((driver) =>
            {
                // The string is the ID of the flow to run. The same component ID strings appear in
                // other tests here, each looked up on that test's own flow page.
                JaltaTec.UnitTests.Web.PageModels.RunFlowPage runFlowPage = new JaltaTec.UnitTests.Web.PageModels.RunFlowPage(driver, "69063202-6650-11eb-9d09-902b34b3f4ae");

                // Controls are fetched only after the spinner clears, so the lookups below run
                // against a form that has finished loading.
                runFlowPage.WaitForPortalSpinner();

                MaskedTextBoxCompositeControl visibilityRuleValueChangeEvent = runFlowPage.GetComponentByID<MaskedTextBoxCompositeControl>("f6952ae2-b517-4e22-918e-d12ae8603dae");

                MaskedTextBoxCompositeControl visibilityRuleExitEvent = runFlowPage.GetComponentByID<MaskedTextBoxCompositeControl>("283c4fef-faff-46e1-8347-eceda15392d2");

                MaskedTextBoxCompositeControl hideShowOnValueChange = runFlowPage.GetComponentByID<MaskedTextBoxCompositeControl>("978106a8-4ba9-43d1-bb6e-f3f891827c3b");

                MaskedTextBoxCompositeControl hideShowOnExit = runFlowPage.GetComponentByID<MaskedTextBoxCompositeControl>("e4b35e23-b72c-41b2-a68b-a97aeea11e4b");

                ButtonCompositeControl button = runFlowPage.GetComponentByID<ButtonCompositeControl>("7772744a-a4e5-45dd-810c-e66cc7b0930b");

                MaskedTextBoxCompositeControl hideShowOnStartUp = runFlowPage.GetComponentByID<MaskedTextBoxCompositeControl>("8aa888be-4f3a-4c9f-8835-7553aa21bcb4");

                MaskedTextBoxCompositeControl disableOnStartUp = runFlowPage.GetComponentByID<MaskedTextBoxCompositeControl>("3e6f840a-cf97-42e7-9f71-793b370509dc");

                MaskedTextBoxCompositeControl enableDisableOnStartUp = runFlowPage.GetComponentByID<MaskedTextBoxCompositeControl>("066591c9-6cb9-440f-a3d0-92a2d9a1e460");

                // These load checks come before any state assertion, so a missing control fails
                // with a clear message instead of failing inside a later call.
                FrameworkUnitTestAssertion.Assert(hideShowOnValueChange.IsLoaded, "Fail: MaskedTextBox as 'EnableDisableOnValueChange And InitiallyDisable' is not loaded on form.");
                FrameworkUnitTestAssertion.Assert(visibilityRuleExitEvent.IsLoaded, "Fail: MaskedTextBox as 'EnableDisableOnStartup' is not loaded on form");
                FrameworkUnitTestAssertion.Assert(hideShowOnExit.IsLoaded, "Fail: MaskedTextBox 'EnableDisableOnExit' is not loaded on form");
                FrameworkUnitTestAssertion.Assert(button.IsLoaded, "Fail: Button control is not loaded on form.");

                // This first group records the startup state set by behaviors and by startup
                // rules, before any value is typed. The later steps flip exactly these states.
                hideShowOnValueChange.EnsureControlIsDisabled("Control as 'onValueChangeEnableDisable' is not disabled via behavior");

                disableOnStartUp.EnsureControlIsHidden("Control as 'onValueChangeHideShow' is not hidden via behavior");

                hideShowOnExit.EnsureControlIsEnabled("Control as 'EnableDisableOnExit' is not enabled via behavior");

                enableDisableOnStartUp.EnsureControlIsVisible("Control 'HideShowOnExit' is not visible via behavior");

                // A startup rule that evaluates false has to leave these two controls disabled and
                // hidden before the user has done anything.
                visibilityRuleExitEvent.EnsureControlIsDisabled("Control as 'EnableDisableOnStartup' is not disabled via rule at startup when rule evaluates false");

                hideShowOnStartUp.EnsureControlIsHidden("Control as 'HideShowOnStartup' is not hidden via rule at startup when rule evaluates false");

                // Typing 8 alone, without a tab out, must fire the value-change rule. It evaluates
                // true and reverses the startup behavior on the two controls bound to value
                // change.
                visibilityRuleValueChangeEvent.Text = "8";
                hideShowOnValueChange.EnsureControlIsEnabled("Rule does not get trigger on value change event making control as enable when rule evaluates true where control was disable via behavior at startup.");
                disableOnStartUp.EnsureControlIsVisible("Rule does not get trigger on value change event making control as visible when rule evaluates true where control was hidden via behavior at startup.");

                // Typing 5 makes the value-change rule false, so the same two controls must go
                // back to disabled and hidden.
                visibilityRuleValueChangeEvent.Text = "5";
                hideShowOnValueChange.EnsureControlIsDisabled("Rule does not get trigger on value change event making control as disable when rule evaluates false.");
                disableOnStartUp.EnsureControlIsHidden("Rule does not get trigger on value change event making control as hidden when rule evaluates false.");

                // The box already holds 5 from the step above. The Tabout here is what raises the
                // exit event, so the asserts check the controls bound to exit, which now go
                // disabled and hidden.
                visibilityRuleValueChangeEvent.Text = "5";
                visibilityRuleValueChangeEvent.Tabout();
                hideShowOnExit.EnsureControlIsDisabled("Rule does not get trigger on exit event making control as disable when rule evaluates false.");
                enableDisableOnStartUp.EnsureControlIsHidden("Rule does not get trigger on exit event making control as hidden when rule evaluates false.");

                // Typing 8 and tabbing out again makes the exit rule true, which brings the
                // exit-bound controls back to enabled and visible. This proves the exit rule
                // follows the value in both directions.
                visibilityRuleValueChangeEvent.Text = "8";
                visibilityRuleValueChangeEvent.Tabout();
                hideShowOnExit.EnsureControlIsEnabled("Rule does not get trigger on exit event making control as enable when rule evaluates true.");
                enableDisableOnStartUp.EnsureControlIsVisible("Rule does not get trigger on exit event making control as visible when rule evaluates true.");
            });
        }

        /// <summary>
        /// Covers the static properties of a number masked box: tab order, static input, watermark,
        /// max length, enabled and visible state from flow data, required from input data, and
        /// raising value change only on exit.
        /// </summary>
        [Test]
        public void OtherPropertyTestForNumberValueType()
        {
            JaltaTec.UnitTests.WebTestRunner.RunTest((driver) =>
            {
                JaltaTec.UnitTests.Web.PageModels.RunFlowPage runFlowPage = new JaltaTec.UnitTests.Web.PageModels.RunFlowPage(driver, "690631b4-6650-11eb-9d09-902b34b3f4ae");

                runFlowPage.WaitForPortalSpinner();

                MaskedTextBoxCompositeControl withStaticInput = runFlowPage.GetComponentByID<MaskedTextBoxCompositeControl>("f6952ae2-b517-4e22-918e-d12ae8603dae");
                FrameworkUnitTestAssertion.Assert(withStaticInput.IsLoaded, "Fail: MaskedTextBox with static input is not loaded on form.");

                MaskedTextBoxCompositeControl withWaterMark = runFlowPage.GetComponentByID<MaskedTextBoxCompositeControl>("978106a8-4ba9-43d1-bb6e-f3f891827c3b");
                FrameworkUnitTestAssertion.Assert(withWaterMark.IsLoaded, "Fail: MaskedTextBox with watermark is not loaded on form.");

                MaskedTextBoxCompositeControl maskedMaxLength = runFlowPage.GetComponentByID<MaskedTextBoxCompositeControl>("e4b35e23-b72c-41b2-a68b-a97aeea11e4b");
                FrameworkUnitTestAssertion.Assert(maskedMaxLength.IsLoaded, "Fail: MaskedTextBox with max length is not loaded on form.");

                MaskedTextBoxCompositeControl flowDataDisabled = runFlowPage.GetComponentByID<MaskedTextBoxCompositeControl>("be183c90-4ef7-4797-bfaf-f6dc68affc92");
                FrameworkUnitTestAssertion.Assert(flowDataDisabled.IsLoaded, "Fail: MaskedTextBox as disabled from flow data is not loaded on form.");

                MaskedTextBoxCompositeControl flowDataEnabled = runFlowPage.GetComponentByID<MaskedTextBoxCompositeControl>("49bf1b8f-e080-4dc5-80b9-6ed658dd8506");
                FrameworkUnitTestAssertion.Assert(flowDataEnabled.IsLoaded, "Fail: MaskedTextBox as enabled from flow data is not loaded on form.");

                // This hidden control has no IsLoaded check. It is used only for the hidden-state
                // assertion further down.
                MaskedTextBoxCompositeControl flowDataHidden = runFlowPage.GetComponentByID<MaskedTextBoxCompositeControl>("722b6b1d-453e-405b-9768-b1cc1acc4bd5");

                MaskedTextBoxCompositeControl flowDataVisible = runFlowPage.GetComponentByID<MaskedTextBoxCompositeControl>("c0db131a-329a-454a-b511-3c9c8948ed1d");
                FrameworkUnitTestAssertion.Assert(flowDataVisible.IsLoaded, "Fail: MaskedTextBox as visible from flow data is not loaded on form.");

                MaskedTextBoxCompositeControl getRequiredTrueFromInput = runFlowPage.GetComponentByID<MaskedTextBoxCompositeControl>("3f27f313-70de-4446-b936-da7d4f3ec4aa");
                FrameworkUnitTestAssertion.Assert(getRequiredTrueFromInput.IsLoaded, "Fail: MaskedTextBox with get required from input data as true is not loaded on form.");

                MaskedTextBoxCompositeControl getRequiredFalseFromInput = runFlowPage.GetComponentByID<MaskedTextBoxCompositeControl>("652771a8-402f-4d91-91c0-e7e55781dc03");
                FrameworkUnitTestAssertion.Assert(getRequiredFalseFromInput.IsLoaded, "Fail: MaskedTextBox with get required from input data as false is not loaded on form.");

                ButtonCompositeControl button = runFlowPage.GetComponentByID<ButtonCompositeControl>("7772744a-a4e5-45dd-810c-e66cc7b0930b");
                FrameworkUnitTestAssertion.Assert(button.IsLoaded, "Fail: Button control is not loaded on form.");

                MaskedTextBoxCompositeControl raiseValueChangeEventOnlyOnExitAsTrue = runFlowPage.GetComponentByID<MaskedTextBoxCompositeControl>("95f2ccce-8e75-4ccf-b14a-5d688859fbcf");
                FrameworkUnitTestAssertion.Assert(raiseValueChangeEventOnlyOnExitAsTrue.IsLoaded, "Fail: MaskedTextBox as 'Raise Value Change Event Only On Exit as True' is not loaded on form.");

                TextBoxCompositeControl textBox = runFlowPage.GetComponentByID<TextBoxCompositeControl>("a689261f-27cc-4c24-8535-220b4948255b");
                FrameworkUnitTestAssertion.Assert(textBox.IsLoaded, "Fail: TextBox is not loaded on form.");

                // Focus on load is expected on the control with tab index 1. The 10-second wait
                // allows for the form setting focus after it renders.
                FrameworkUnitTestAssertion.Assert(flowDataVisible.IsActiveWithWait(TimeSpan.FromSeconds(10)), "Fail: MaskedTextBoxCompositeControl with label text as 'VisibleFromFlowData' and tab index as 1 does not have focus on form load.");

                // Tab order is 1, then 2 and 3, then the button at 4. Controls 2 and 3 are
                // disabled and hidden, so one Tabout from control 1 has to land on the button and
                // skip both.
                flowDataVisible.Tabout();
                FrameworkUnitTestAssertion.Assert(button.IsActiveWithWait(TimeSpan.FromSeconds(10)), "Fail: Button with tab index 4 does not have focus when tabbing out from control whose index is 1 when in between we have disabled and hidden masked box with index as 2 and 3");

                // Tabbing on from the button at index 4 must reach the enabled box at index 5.
                button.Tabout();
                FrameworkUnitTestAssertion.Assert(flowDataEnabled.IsActiveWithWait(TimeSpan.FromSeconds(10)), "Fail: MaskedTextBoxCompositeControl with tab index 5 and label text as 'EnableFromFlowData' does not get focus when tabbing out from the button control which has tab index as 4.");

                // The button is clicked before the static-input check. The expected text "8" is
                // the value set as static input in the form designer.
                button.Click();
                withStaticInput.AssertUntilTextMatch("8", 10, "Control does not show the static input provided at the form designer level on the Static Input box");
                // The watermark is read from the HTML placeholder attribute of the inner text
                // input. The attribute is read a second time only to build the failure message.
                FrameworkUnitTestAssertion.Assert(withWaterMark.GetTextInputAttribute("placeholder") == "WaterMark", "Invalid watermark on control, Expected value: 'WaterMark', but Getting: '" + withWaterMark.GetTextInputAttribute("placeholder") + "'.");

                // Nine digits are typed into a box with max length 5. Only the first five are
                // kept, so the text expected is "12345".
                maskedMaxLength.Text = "123456789";
                maskedMaxLength.AssertUntilTextMatch("12345", 10, "Control max length property not working. Max length provided as 5.");

                flowDataDisabled.EnsureControlIsDisabled("DisabledFromFlowData property not working.");
                flowDataEnabled.EnsureControlIsEnabled("EnabledFromFlowData property not working.");
                flowDataHidden.EnsureControlIsHidden("HiddenFromFlowData property not working.");
                flowDataVisible.EnsureControlIsVisible("VisibleFromFlowData property not working.");

                // The required flag comes from input data: true must produce a validation with
                // this exact message, and false must produce none.
                getRequiredTrueFromInput.AssertHasValidationWithMessage("GetRequiredFromInputDataAsTrue required");
                getRequiredFalseFromInput.EnsureNoValidation();

                // This box raises value change only on exit. Typing 8 without leaving the box must
                // leave the text box that the data flow fills still empty.
                raiseValueChangeEventOnlyOnExitAsTrue.Text = "8";
                textBox.AssertUntilTextMatch(string.Empty, 10, "Raise Value Change Event On Exit property is not working correctly. Text box gets value via DF even when masked text box does not focus");
                // The Tabout is the exit that raises the deferred value change. Only after it
                // should the data flow copy 8 into the text box.
                raiseValueChangeEventOnlyOnExitAsTrue.Tabout();

                // Focus is checked first because the tab out also has to move focus to the text
                // box next in order.
                FrameworkUnitTestAssertion.Assert(textBox.IsActiveWithWait(), "Fail: TextBox does not get focus when tabbing out from the masked text box.");
                textBox.AssertUntilTextMatch("8", 10, "Raise Value Change Event On Exit property is not working correctly. Text box does not value via DF even when focus is not from the masked text box");
            });
        }

        /// <summary>
        /// Covers when data flows bound to a currency masked box run: at startup, by auto run, on
        /// the exit event and on value change. Each is checked against text that appears, or is
        /// expected to stay empty, in a target box.
        /// </summary>
        [Test]
        public void DataFlowTestForCurrencyValueType()
        {
            JaltaTec.UnitTests.WebTestRunner.RunTest((driver) =>
            {
                JaltaTec.UnitTests.Web.PageModels.RunFlowPage runFlowPage = new JaltaTec.UnitTests.Web.PageModels.RunFlowPage(driver, "6d2fcad9-66f9-11eb-9d0a-902b34b3f4ae");

                runFlowPage.WaitForPortalSpinner();

                MaskedTextBoxCompositeControl flowDataGetValue = runFlowPage.GetComponentByID<MaskedTextBoxCompositeControl>("f6952ae2-b517-4e22-918e-d12ae8603dae");
                MaskedTextBoxCompositeControl flowDataRunOnValueEvent = runFlowPage.GetComponentByID<MaskedTextBoxCompositeControl>("978106a8-4ba9-43d1-bb6e-f3f891827c3b");
                MaskedTextBoxCompositeControl flowDataRunWhenExitEvent = runFlowPage.GetComponentByID<MaskedTextBoxCompositeControl>("e4b35e23-b72c-41b2-a68b-a97aeea11e4b");
                MaskedTextBoxCompositeControl flowDataOnStartUp = runFlowPage.GetComponentByID<MaskedTextBoxCompositeControl>("35829b4b-3ce0-41c8-9350-43c8d665f140");
                MaskedTextBoxCompositeControl flowDataAutoRun = runFlowPage.GetComponentByID<MaskedTextBoxCompositeControl>("7cb774c3-693c-4723-9237-b01fb7687ec4");
                ButtonCompositeControl button = runFlowPage.GetComponentByID<ButtonCompositeControl>("1d48911e-641e-439a-938e-4c62bd61a982");

                FrameworkUnitTestAssertion.Assert(flowDataGetValue.IsLoaded, "Fail: MaskedTextBox which triggers DataFlow is not loaded on form.");
                FrameworkUnitTestAssertion.Assert(flowDataRunOnValueEvent.IsLoaded, "Fail: MaskedTextBox which gets value via DataFlow which triggers by value change event is not loaded on form.");
                // This line checks the same control as the line above.
                FrameworkUnitTestAssertion.Assert(flowDataRunOnValueEvent.IsLoaded, "Fail: MaskedTextBox which gets value via DataFlow which triggers by run on value change event is not loaded on form.");
                FrameworkUnitTestAssertion.Assert(flowDataRunWhenExitEvent.IsLoaded, "Fail: MaskedTextBox which gets value via DataFlow which triggers by exit event is not loaded on form.");
                FrameworkUnitTestAssertion.Assert(flowDataOnStartUp.IsLoaded, "Fail: MaskedTextBox which gets value via DataFlow at startup is not loaded on form.");
                FrameworkUnitTestAssertion.Assert(flowDataAutoRun.IsLoaded, "Fail: MaskedTextBox which gets value via auto run data flow is not loaded on form.");

                // The startup and auto-run flows both set 8485 when the form loads. The auto-run
                // check gets the longer 10-second wait.
                flowDataOnStartUp.AssertUntilTextMatch("8485", 5, "Run At Startup data flow not working on Masked Text Box.");
                flowDataAutoRun.AssertUntilTextMatch("8485", 10, "AutoRun data flow not working on Masked Text Box.");

                // The startup-filled box is overwritten with 1234 and left, to show that leaving
                // it does not run the startup flow again.
                flowDataOnStartUp.Text = "1234";
                flowDataOnStartUp.Tabout();

                // Focus moves from the box just left to the auto-run box next in tab order. The
                // startup box must still read 1234, not 8485.
                FrameworkUnitTestAssertion.Assert(flowDataAutoRun.IsActiveWithWait(), "Fail: MaskedTextBox with label text as 'GetValue-Event-AutoRun' does not get active.");
                flowDataOnStartUp.AssertUntilTextMatch("1234", 5, "Run At Startup data flow gets triggered on focus out event which is not expected");
                // No exit event has come from the triggering box yet, so the box filled on exit
                // must still be empty at this point.
                FrameworkUnitTestAssertion.Assert(flowDataRunWhenExitEvent.Text == string.Empty, "Fail: MaskedTextBox value does not match on form load. Expected empty value but getting '" + flowDataRunWhenExitEvent.Text + "'");

                // The triggering box gets focus and is then left without any change of value. That
                // produces an exit event with no value-change event.
                flowDataGetValue.SetFocus();
                FrameworkUnitTestAssertion.Assert(flowDataGetValue.IsActiveWithWait(), "Fail: MaskedTextBox which triggers data flow does get active after setting focus on it.");

                flowDataGetValue.Tabout();

                // The exit-only flow now fills its target with 8485.
                flowDataRunWhenExitEvent.AssertUntilTextMatch("8485", 10, "Data flow not working when Trigger is Exit only.");

                // No value changed during that exit, so the box bound to value change must still
                // be empty. If it is filled, the flow ran on focus out instead.
                FrameworkUnitTestAssertion.Assert(flowDataRunOnValueEvent.Text == string.Empty, "Fail: MaskedTextBox value does not match on form load. Form rules get executed on control focus out when rule trigger is set as control value change. Expected empty value but getting '" + flowDataRunOnValueEvent.Text + "'");

                // Typing 123 changes the value with no exit, and the value-change flow has to copy
                // exactly 123 into its target.
                flowDataGetValue.Text = "123";
                flowDataRunOnValueEvent.AssertUntilTextMatch("123", 10, "Data Flow - Trigger At Value Change not working on Masked Text Box.");
            });
        }

        /// <summary>
        /// Checks that outcome rules on a currency masked box submit the form, once on value change
        /// and once on exit. Each submit is detected by the Back button of the next form appearing.
        /// </summary>
        [Test]
        public void OutcomeRuleTestForCurrencyValueType()
        {
            JaltaTec.UnitTests.WebTestRunner.RunTest((driver) =>
            {
                var runFlowPage = new JaltaTec.UnitTests.Web.PageModels.RunFlowPage(driver, "6d2fcad6-66f9-11eb-9d0a-902b34b3f4ae");

                runFlowPage.WaitForPortalSpinner();
                // The box with the value-change trigger is on the first form. The box with the
                // exit trigger is fetched only after returning with Back.
                MaskedTextBoxCompositeControl maskedTextBoxOutComeValueChange = runFlowPage.GetComponentByID<MaskedTextBoxCompositeControl>("978106a8-4ba9-43d1-bb6e-f3f891827c3b");
                FrameworkUnitTestAssertion.Assert(maskedTextBoxOutComeValueChange.IsLoaded, "Fail: Advanced Masked Text Box which triggers rule on 'Value Change' event is not loaded on form");

                // Typing 8 satisfies the outcome rule. The wait lets the submit finish and the
                // next form load before the Back button is looked up.
                maskedTextBoxOutComeValueChange.Text = "8";
                runFlowPage.WaitForFormSubmit();

                ButtonCompositeControl back = runFlowPage.GetComponentByID<ButtonCompositeControl>("fe6f9fd4-605e-4cf9-bfeb-2f5502778945");
                FrameworkUnitTestAssertion.Assert(back.IsLoaded, "Fail: Back Button is not loaded on the form. Outcome rule does not trigger via value change event.");

                // Clicking Back submits again and returns to the first form, so the exit-trigger
                // box can be fetched from the reloaded page.
                back.Click();
                runFlowPage.WaitForFormSubmit();

                MaskedTextBoxCompositeControl maskedTextBoxOutComeExit = runFlowPage.GetComponentByID<MaskedTextBoxCompositeControl>("e4b35e23-b72c-41b2-a68b-a97aeea11e4b");
                FrameworkUnitTestAssertion.Assert(maskedTextBoxOutComeExit.IsLoaded, "Fail: Advanced Masked Text Box which triggers rule on 'Exit' event is not loaded on form");

                // Here the outcome needs both the value and the Tabout, because this rule fires on
                // the exit event.
                maskedTextBoxOutComeExit.Text = "8";
                maskedTextBoxOutComeExit.Tabout();
                runFlowPage.WaitForFormSubmit();

                // Back is looked up again instead of reusing the earlier reference, because the
                // form has been replaced since that lookup.
                back = runFlowPage.GetComponentByID<ButtonCompositeControl>("fe6f9fd4-605e-4cf9-bfeb-2f5502778945");
                FrameworkUnitTestAssertion.Assert(back.IsLoaded, "Fail: Back Button is not loaded on the form. Outcome rule does not trigger via value change event.");
            });
        }

        /// <summary>
        /// Each single key typed into the focused currency box fires a different key trigger. F
        /// moves focus to the text box, T runs an action that shows the text box's required
        /// validation, P runs a data flow that writes "Hello", and V runs a validation.
        /// </summary>
        [Test]
        public void KeyTriggersTestForCurrencyValueType()
        {
            JaltaTec.UnitTests.WebTestRunner.RunTest((driver) =>
            {
                var runFlowPage = new JaltaTec.UnitTests.Web.PageModels.RunFlowPage(driver, "6d2fcb0e-66f9-11eb-9d0a-902b34b3f4ae");
                runFlowPage.WaitForPortalSpinner();

                MaskedTextBoxCompositeControl maskedTextBox = runFlowPage.GetComponentByID<MaskedTextBoxCompositeControl>("f6952ae2-b517-4e22-918e-d12ae8603dae");
                TextBoxCompositeControl textBox = runFlowPage.GetComponentByID<TextBoxCompositeControl>("bcaa1fdc-3ffa-46c2-abbe-88195899309c");
                ButtonCompositeControl button = runFlowPage.GetComponentByID<ButtonCompositeControl>("7772744a-a4e5-45dd-810c-e66cc7b0930b");

                FrameworkUnitTestAssertion.Assert(maskedTextBox.IsLoaded, "Fail: MaskedTextBox which with key triggers is not loaded on form.");
                FrameworkUnitTestAssertion.Assert(textBox.IsLoaded, "Fail: TextBoxCompositeControl as 'TextBox' is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(button.IsLoaded, "Fail: ButtonCompositeControl as 'Button' is not loaded on the form");

                // Focus is set and confirmed before each key so the key reaches the masked box.
                // Earlier triggers, such as the F jump, move focus away from it.
                maskedTextBox.SetFocus();
                FrameworkUnitTestAssertion.Assert(maskedTextBox.IsActiveWithWait(), "Fail: MaskedTextBoxCompositeControl does not get focus.");
                // The F key is meant to move focus to the text box. Seeing the text box active
                // proves the go-to-control trigger fired.
                maskedTextBox.AppendText("F");
                FrameworkUnitTestAssertion.Assert(textBox.IsActiveWithWait(), "Fail: Key Trigger as GoToControl does not work. TextBox does not have focus.");

                maskedTextBox.SetFocus();
                FrameworkUnitTestAssertion.Assert(maskedTextBox.IsActiveWithWait(), "Fail: MaskedTextBoxCompositeControl does not get focus.");
                // The T trigger action has to surface the text box's required message. The box is
                // empty at this point, since P has not yet run its data flow.
                maskedTextBox.AppendText("T");
                FrameworkUnitTestAssertion.Assert(textBox.HasValidationWithMessage("'TextBox' must be specified", TimeSpan.FromSeconds(10), null), "Fail: Key Trigger as Trigger Action  does not get trigger.");

                maskedTextBox.SetFocus();
                FrameworkUnitTestAssertion.Assert(maskedTextBox.IsActiveWithWait(), "Fail: MaskedTextBoxCompositeControl does not get focus.");
                // The P key runs a data flow whose result, the text "Hello", must appear in the
                // text box within the wait.
                maskedTextBox.AppendText("P");
                textBox.AssertUntilTextMatch("Hello", 10, "Key Trigger as Run Data Flow does not get trigger data flow when focusing on control and pressing 'P' key");

                maskedTextBox.SetFocus();
                FrameworkUnitTestAssertion.Assert(maskedTextBox.IsActiveWithWait(), "Fail: MaskedTextBoxCompositeControl does not get focus.");
                // The V key runs a validation that must show this message on the text box. The
                // check runs after P has already set the text box to "Hello".
                maskedTextBox.AppendText("V");
                FrameworkUnitTestAssertion.Assert(textBox.HasValidationWithMessage("Value should be admin", TimeSpan.FromSeconds(10), null), "Fail: Key Trigger as Run Validation does not get trigger.");
            });
        }
    }
}
