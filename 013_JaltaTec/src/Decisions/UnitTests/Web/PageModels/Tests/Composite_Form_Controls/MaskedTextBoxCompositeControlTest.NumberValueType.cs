/*
 * UI tests that open designer-built flows in a browser and check how masked text box controls
 * behave on the rendered form. Each test runs inside WebTestRunner.RunTest, opens a flow by id
 * through RunFlowPage, waits for the portal spinner, fetches controls by component id and asserts
 * they are loaded. It then drives the controls by focusing, tabbing, typing and clicking, and
 * asserts focus, text, labels, attributes and validation messages. The live page is the only state
 * the steps share, so their order matters: focus moves, typed values and triggered rules from one
 * step set up what the next step checks.
 */
using JaltaTec.UnitTests.Web;
using JaltaTec.UnitTests.Web.PageModels;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using System;
using Decisions.UnitTests.Web.PageModels.Controls.Composite_Form_Controls;
using JaltaTec.UnitTests;

namespace Decisions.UnitTests.Web.PageModels.Tests.Composite_Form_Controls
{
    [TestFixture]
    public partial class MaskedTextBoxCompositeControlTest : BaseUnitTest
    {

        /// <summary>
        /// Checks display and behaviour properties on a form where each control is set up for one
        /// case. The trailing case-number comments tie each control to its later check. Focus and
        /// tab-order checks run first, before any typing or clicking changes focus.
        /// </summary>
        [Test]
        /// <summary>
        /// (following TestPlan for Form Controls – Composite Controls.xlsx)
        /// MaskedTextCompositeControl => Other Property Test for General Value Type for MaskedTextCompositeControl
        /// </summary>
        public void OtherPropertyTestForGeneralValueType()
        {
            // RunTest supplies the browser driver to the lambda, and every page interaction
            // happens inside it.
            WebTestRunner.RunTest(driver =>
            {
                // Opens the run page for one flow. The component ids looked up below refer to
                // controls on this flow's form only.
                RunFlowPage runFlowPage = new RunFlowPage(driver, "a5cf62ed-3fdc-11eb-9cfe-902b34b3f4ae");
                // Waiting for the spinner to clear lets GetComponentByID search a rendered form
                // rather than one that is still loading.
                runFlowPage.WaitForPortalSpinner();

                // This control is checked twice at the end: in case 1 for the text "Hello" and for
                // the label "StaticInput".
                MaskedTextBoxCompositeControl controlWithStaticInput = runFlowPage.GetComponentByID<MaskedTextBoxCompositeControl>("f6952ae2-b517-4e22-918e-d12ae8603dae");
                FrameworkUnitTestAssertion.Assert(//Case 1
                    controlWithStaticInput.IsLoaded,
                    "Fail: MaskedTextBox with static input is not loaded on form.");

                // The watermark is read back later as the input's placeholder attribute, which is
                // expected to equal "WaterMark".
                MaskedTextBoxCompositeControl tbcWithWatermark = runFlowPage.GetComponentByID<MaskedTextBoxCompositeControl>("978106a8-4ba9-43d1-bb6e-f3f891827c3b"); //Case 1 & 2
                FrameworkUnitTestAssertion.Assert(tbcWithWatermark.IsLoaded,
                    "Fail: MaskedTextBox with watermark is not loaded on form.");

                // Per the assertion message its max length is 5, so typing "abcdefgh" later must
                // leave only "abcde".
                MaskedTextBoxCompositeControl tbcWithMaxLength1 = runFlowPage.GetComponentByID<MaskedTextBoxCompositeControl>("e4b35e23-b72c-41b2-a68b-a97aeea11e4b"); //Case 1 & 4
                FrameworkUnitTestAssertion.Assert(tbcWithMaxLength1.IsLoaded,
                    "Fail: MaskedTextBox with max length is not loaded on form.");

                // Its disabled state comes from flow data and is checked in case 7 with
                // EnsureControlIsDisabled.
                MaskedTextBoxCompositeControl tbcWithDisable = runFlowPage.GetComponentByID<MaskedTextBoxCompositeControl>("be183c90-4ef7-4797-bfaf-f6dc68affc92"); //Case 1 & 7
                FrameworkUnitTestAssertion.Assert(tbcWithDisable.IsLoaded,
                    "Fail: MaskedTextBox as disabled from flow data is not loaded on form.");

                // This box is enabled from flow data. Per the focus check below it has tab index
                // 5, so it also verifies where tab order goes after the button.
                MaskedTextBoxCompositeControl tbcWithEnable = runFlowPage.GetComponentByID<MaskedTextBoxCompositeControl>("49bf1b8f-e080-4dc5-80b9-6ed658dd8506"); //Case 1 & 8
                FrameworkUnitTestAssertion.Assert(tbcWithEnable.IsLoaded,
                    "Fail: MaskedTextBox as enabled from flow data is not loaded on form.");

                // The hidden box is not checked with IsLoaded here. Only its hidden state is
                // asserted, in case 9.
                MaskedTextBoxCompositeControl tbcWithHidden = runFlowPage.GetComponentByID<MaskedTextBoxCompositeControl>("722b6b1d-453e-405b-9768-b1cc1acc4bd5"); //Case 1 & 9
                // This box is expected to hold focus when the form loads, which the assertion
                // message ties to tab index 1.
                MaskedTextBoxCompositeControl tbcWithVisible = runFlowPage.GetComponentByID<MaskedTextBoxCompositeControl>("c0db131a-329a-454a-b511-3c9c8948ed1d"); //Case 1 & 10
                FrameworkUnitTestAssertion.Assert(tbcWithVisible.IsLoaded,
                    "Fail: MaskedTextBox as visible from flow data is not loaded on form.");

                // It should show the validation message "GetRequiredFromInputDataAsTrue required"
                // in case 16.
                MaskedTextBoxCompositeControl tbcWithRequired = runFlowPage.GetComponentByID<MaskedTextBoxCompositeControl>("3f27f313-70de-4446-b936-da7d4f3ec4aa"); //Case 1 & 16
                FrameworkUnitTestAssertion.Assert(tbcWithRequired.IsLoaded,
                    "Fail: MaskedTextBox with get required from input data as true is not loaded on form.");

                // The not-required counterpart, which must show no validation at all in case 17.
                MaskedTextBoxCompositeControl tbcWithNoRequired = runFlowPage.GetComponentByID<MaskedTextBoxCompositeControl>("652771a8-402f-4d91-91c0-e7e55781dc03"); //Case 1 & 17
                FrameworkUnitTestAssertion.Assert(tbcWithNoRequired.IsLoaded,
                    "Fail: MaskedTextBox with get required from input data as false is not loaded on form.");

                // Checked in case 11 for the label text "Hola".
                MaskedTextBoxCompositeControl tbcLabelledFromDF = runFlowPage.GetComponentByID<MaskedTextBoxCompositeControl>("e4a85802-5aa2-4bc5-8865-dd546ee5ec8d"); //Case 1 & 11
                FrameworkUnitTestAssertion.Assert(tbcLabelledFromDF.IsLoaded,
                    "Fail: MaskedTextBox which gets its label text from flow designer level is not loaded on form.");

                // Checked in case 12 for the label text "Hello".
                MaskedTextBoxCompositeControl tbcLabelledFromFD = runFlowPage.GetComponentByID<MaskedTextBoxCompositeControl>("8736063d-d261-4461-9343-e3d22e8d5469"); //Case 1 & 12
                FrameworkUnitTestAssertion.Assert(tbcLabelledFromFD.IsLoaded,
                    "Fail: MaskedTextBox which gets its label text via DF is not loaded on form.");

                // The message below gives this button tab index 4. It is the tab target from the
                // index-1 box and is later clicked for case 13.
                ButtonCompositeControl buttonCompositeControl = runFlowPage.GetComponentByID<ButtonCompositeControl>("7772744a-a4e5-45dd-810c-e66cc7b0930b"); //Case 1
                FrameworkUnitTestAssertion.Assert(
                    buttonCompositeControl.IsLoaded, 
                    "Fail: Button control is not loaded on form.");

                // Focus on load is polled for up to ten seconds, since focus may be applied after
                // the spinner clears.
                FrameworkUnitTestAssertion.Assert(
                    tbcWithVisible.IsActiveWithWait(TimeSpan.FromSeconds(10)),
                    "Fail: MaskedTextBoxCompositeControl with label text as 'VisibleFromFlowData' and tab index as 1 does not have focus on form load."); //Case 10

                // Tabbing from index 1 must skip the disabled and hidden boxes at indexes 2 and 3
                // and land on the button at index 4.
                tbcWithVisible.Tabout();
                FrameworkUnitTestAssertion.Assert(
                    buttonCompositeControl.IsActiveWithWait(TimeSpan.FromSeconds(10)),
                    "Fail: Button with tab index 4 does not have focus when tabbing out from control whose index is 1 when in between we have disabled and hidden masked box with index as 2 and 3");

                // Tabbing on from the button must reach the enabled box at tab index 5.
                buttonCompositeControl.Tabout();

                FrameworkUnitTestAssertion.Assert(
                    tbcWithEnable.IsActiveWithWait(TimeSpan.FromSeconds(10)),
                    "Fail: MaskedTextBoxCompositeControl with tab index 5 and label text as 'EnableFromFlowData' does not get focus when tabbing out from the button control which has tab index as 4." ); //Case 8

                // The remaining checks run after this click, against the form state it leaves,
                // including the required-validation message expected in case 16.
                buttonCompositeControl.Click(); //Case 13

                //Case 1
                controlWithStaticInput.AssertUntilTextMatch("Hello", 10,
                    "Control does not show the static input provided at the form designer level on the Static Input box");

                //case 2
                FrameworkUnitTestAssertion.Assert(
                    tbcWithWatermark.GetTextInputAttribute("placeholder") == "WaterMark",
                    "Invalid watermark on control, Expected value: 'WaterMark', but Getting: '" + tbcWithWatermark.GetTextInputAttribute("placeholder") + "'.");

                //Case 4
                tbcWithMaxLength1.Text = "abcdefgh";
                // Typing eight characters into a box limited to 5 should keep the first five. A
                // limit of 10 is passed for the text to settle.
                tbcWithMaxLength1.AssertUntilTextMatch("abcde", 10,
                    "Control max length property not working. Max length provided as 5.");

                //Case 7
                tbcWithDisable.EnsureControlIsDisabled("DisabledFromFlowData property not working.");

                //Case 8
                tbcWithEnable.EnsureControlIsEnabled("EnabledFromFlowData property not working.");

                //Case 9
                tbcWithHidden.EnsureControlIsHidden("HiddenFromFlowData property not working.");

                //Case 10
                tbcWithVisible.EnsureControlIsVisible("VisibleFromFlowData property not working.");

                //Case 16
                tbcWithRequired.AssertHasValidationWithMessage("GetRequiredFromInputDataAsTrue required");

                //Case 17
                tbcWithNoRequired.EnsureNoValidation();

                //Case 11
                tbcLabelledFromDF.AssertLabelText("Hola", "when provided via data name from flow designer level");

                // The same static-input control's label is checked here, as part of case 1.
                controlWithStaticInput.AssertLabelText("StaticInput", "when provided as Static from form designer level");

                //case 12
                tbcLabelledFromFD.AssertLabelText("Hello", "when provided via data flow");
            });
        }

        /// <summary>
        /// Checks data flows that fill masked boxes with numbers at startup, on auto run, on the
        /// exit trigger and on the value-change trigger. One source box drives the trigger-based
        /// flows.
        /// </summary>
        [Test]
        /// <summary>
        /// (following TestPlan for Form Controls – Composite Controls.xlsx)
        /// MaskedTextCompositeControl => Data Flow Test for Number Value Type for MaskedTextCompositeControl
        /// </summary>
        public void DataFlowTestForNumberValueType()
        {
            WebTestRunner.RunTest(driver =>
            {
                // A different flow from the first test. The same control ids reappear but name
                // controls on this flow's form.
                RunFlowPage runFlowPage = new RunFlowPage(driver, "69063217-6650-11eb-9d09-902b34b3f4ae");
                runFlowPage.WaitForPortalSpinner();

                // This box is the source: leaving it fires the exit-triggered flow, and typing
                // into it fires the value-change flow.
                MaskedTextBoxCompositeControl mtbcWithDataFlow = runFlowPage.GetComponentByID<MaskedTextBoxCompositeControl>("f6952ae2-b517-4e22-918e-d12ae8603dae");
                // It should stay empty until the source box's value changes, then mirror the typed
                // value.
                MaskedTextBoxCompositeControl mtbcWithTriggerAtValueChange =  runFlowPage.GetComponentByID<MaskedTextBoxCompositeControl>("978106a8-4ba9-43d1-bb6e-f3f891827c3b");
                // It should stay empty until the source box is exited, then receive "8485".
                MaskedTextBoxCompositeControl mtbcWithTriggerAtExit =  runFlowPage.GetComponentByID<MaskedTextBoxCompositeControl>("e4b35e23-b72c-41b2-a68b-a97aeea11e4b");
                // It is filled by the startup flow and must not be refilled when focus leaves it.
                MaskedTextBoxCompositeControl mtbcWithRunAtStartUp =  runFlowPage.GetComponentByID<MaskedTextBoxCompositeControl>("35829b4b-3ce0-41c8-9350-43c8d665f140");
                // It is filled by the auto-run flow and, per the tab check below, follows the
                // startup box in tab order.
                MaskedTextBoxCompositeControl mtbcWithRunAutoRun =  runFlowPage.GetComponentByID<MaskedTextBoxCompositeControl>("7cb774c3-693c-4723-9237-b01fb7687ec4");

                ButtonCompositeControl buttonCompositeControl = runFlowPage.GetComponentByID<ButtonCompositeControl>("1d48911e-641e-439a-938e-4c62bd61a982");

                // Only loading is checked first. No value is asserted until the startup and
                // auto-run flows have had time to fill their boxes.
                FrameworkUnitTestAssertion.Assert(mtbcWithDataFlow.IsLoaded,
                    "Fail: MaskedTextBox which triggers DataFlow is not loaded on form.");

                FrameworkUnitTestAssertion.Assert(mtbcWithTriggerAtValueChange.IsLoaded,
                    "Fail: MaskedTextBox which gets value via DataFlow which triggers by value change event is not loaded on form.");

                FrameworkUnitTestAssertion.Assert(mtbcWithTriggerAtValueChange.IsLoaded,
                    "Fail: MaskedTextBox which gets value via DataFlow which triggers by run on value change event is not loaded on form.");

                FrameworkUnitTestAssertion.Assert(mtbcWithTriggerAtExit.IsLoaded,
                    "Fail: MaskedTextBox which gets value via DataFlow which triggers by exit event is not loaded on form.");

                FrameworkUnitTestAssertion.Assert(mtbcWithRunAtStartUp.IsLoaded,
                    "Fail: MaskedTextBox which gets value via DataFlow at startup is not loaded on form.");

                FrameworkUnitTestAssertion.Assert(mtbcWithRunAutoRun.IsLoaded,
                    "Fail: MaskedTextBox which gets value via auto run data flow is not loaded on form.");

                // Both flows are expected to produce "8485" with no user action. The auto-run
                // check is given a limit of 10 against 5 for startup.
                mtbcWithRunAtStartUp.AssertUntilTextMatch("8485", 5, "Run At Startup data flow not working on Masked Text Box.");
                mtbcWithRunAutoRun.AssertUntilTextMatch("8485", 10, "AutoRun data flow not working on Masked Text Box.");

                // The startup value is overwritten so the check after tab-out can tell whether the
                // startup flow ran again.
                mtbcWithRunAtStartUp.Text = "1234";

                // Tabbing out both fires any focus-out behaviour on the startup box and moves
                // focus to the auto-run box, which is asserted next.
                mtbcWithRunAtStartUp.Tabout();
                FrameworkUnitTestAssertion.Assert(
                    mtbcWithRunAutoRun.IsActiveWithWait(),
                    "Fail: MaskedTextBox with label text as 'GetValue-Event-AutoRun' does not get active.");

                // If "1234" survives, the startup flow did not rerun on focus out. A rerun would
                // have put "8485" back.
                mtbcWithRunAtStartUp.AssertUntilTextMatch("1234", 5, "Run At Startup data flow gets triggered on focus out event which is not expected");

                // Read at once with no wait, so the exit-triggered box must be empty before the
                // source box has ever been left.
                FrameworkUnitTestAssertion.Assert(
                    mtbcWithTriggerAtExit.Text == string.Empty, 
                    "Fail: MaskedTextBox value does not match on form load. Expected empty value but getting '" + mtbcWithTriggerAtExit.Text + "'");

                // Focusing the source box first means the following Tabout really leaves it, which
                // fires the exit trigger.
                mtbcWithDataFlow.SetFocus();
                FrameworkUnitTestAssertion.Assert(
                    mtbcWithDataFlow.IsActiveWithWait(),
                    "Fail: MaskedTextBox which triggers data flow does get active after setting focus on it.");
                mtbcWithDataFlow.Tabout();
                // Exiting the source box without editing it should run the exit-triggered flow and
                // put "8485" in its target.
                mtbcWithTriggerAtExit.AssertUntilTextMatch(
                    "8485", 10, "Data flow not working when Trigger is Exit only.");

                // Leaving the source box changed no value, so the value-change target must still
                // be empty. This confirms exit alone does not fire value-change rules.
                FrameworkUnitTestAssertion.Assert(
                    mtbcWithTriggerAtValueChange.Text == string.Empty,
                    "Fail: MaskedTextBox value does not match on form load. Form rules get executed on control focus out when rule trigger is set as control value change. Expected empty value but getting '" + mtbcWithTriggerAtValueChange.Text + "'");

                // Typing "123" is a value change. The value-change flow is expected to copy it
                // into its target within the limit of 10.
                mtbcWithDataFlow.Text = "123";
                mtbcWithTriggerAtValueChange.AssertUntilTextMatch("123", 10, 
                    "Data Flow - Trigger At Value Change not working on Masked Text Box.");
            });
        }

        /// <summary>
        /// Checks that outcome rules move to another form, first on value change and then on exit.
        /// Each is confirmed by the appearance of a Back button on the next form.
        /// </summary>
        [Test]
        /// <summary>
        /// (following TestPlan for Form Controls – Composite Controls.xlsx)
        /// MaskedTextCompositeControl => Outcome Rules Test for Number Value Type for MaskedTextCompositeControl
        /// </summary>
        public void OutcomeRuleTestForNumberValueType()
        {
            WebTestRunner.RunTest(driver =>
            {
                // Opens the flow whose first form holds the two trigger boxes.
                RunFlowPage runFlowPage = new RunFlowPage(driver, "69063159-6650-11eb-9d09-902b34b3f4ae");
                runFlowPage.WaitForPortalSpinner();

                MaskedTextBoxCompositeControl mtbcWithValueChange =  runFlowPage.GetComponentByID<MaskedTextBoxCompositeControl>("978106a8-4ba9-43d1-bb6e-f3f891827c3b");
                FrameworkUnitTestAssertion.Assert(mtbcWithValueChange.IsLoaded,
                    "Fail: Advanced Masked Text Box which triggers rule on 'Value Change' event is not loaded on form" );

                // Typing "8" should fire the value-change outcome. WaitForFormSubmit waits for the
                // resulting form change before any lookup.
                mtbcWithValueChange.Text = "8";
                runFlowPage.WaitForFormSubmit();

                // The Back button is looked up only after the submit, so finding it loaded shows
                // the outcome rule fired.
                ButtonCompositeControl buttonCompositeControl = runFlowPage.GetComponentByID<ButtonCompositeControl>("fe6f9fd4-605e-4cf9-bfeb-2f5502778945");
                FrameworkUnitTestAssertion.Assert(buttonCompositeControl.IsLoaded, 
                    "Fail: Back Button is not loaded on the form. Outcome rule does not trigger via value change event.");

                // Going back returns to the first form. The exit box is fetched only afterwards,
                // on the returned form.
                buttonCompositeControl.Click();
                runFlowPage.WaitForFormSubmit();

                MaskedTextBoxCompositeControl mtbcWithExit =  runFlowPage.GetComponentByID<MaskedTextBoxCompositeControl>("e4b35e23-b72c-41b2-a68b-a97aeea11e4b");
                FrameworkUnitTestAssertion.Assert(mtbcWithExit.IsLoaded,
                    "Fail: Advanced Masked Text Box which triggers rule on 'Exit' event is not loaded on form" );

                // Exit path: type "8", then leave the box, then wait for the submit that leaving
                // triggers.
                mtbcWithExit.Text = "8";
                mtbcWithExit.Tabout();
                runFlowPage.WaitForFormSubmit();

                // The button is fetched again rather than reused, because the earlier reference
                // was taken from a previous page.
                buttonCompositeControl = runFlowPage.GetComponentByID<ButtonCompositeControl>("fe6f9fd4-605e-4cf9-bfeb-2f5502778945");
                FrameworkUnitTestAssertion.Assert(buttonCompositeControl.IsLoaded, "Fail: Back " +
                                                 "Button is not loaded on the form. Outcome rule does not trigger via value change event.");
            });
        }

        /// <summary>
        /// Checks four key triggers on a masked box: F moves focus, T fires an action, P runs a
        /// data flow and V runs validation. Each step's result is observed on a separate text box.
        /// </summary>
        [Test]
        /// <summary>
        /// (following TestPlan for Form Controls – Composite Controls.xlsx)
        /// MaskedTextCompositeControl => Key Triggers Test for Number Value Type for MaskedTextCompositeControl
        /// </summary>
        public void KeyTriggersTestForNumberValueType()
        {
            WebTestRunner.RunTest(driver =>
            {
                RunFlowPage runFlowPage = new RunFlowPage(driver, "690631f4-6650-11eb-9d09-902b34b3f4ae");
                runFlowPage.WaitForPortalSpinner();

                // The box carrying the key triggers. Each key is typed into it with AppendText.
                MaskedTextBoxCompositeControl mtbc = runFlowPage.GetComponentByID<MaskedTextBoxCompositeControl>("f6952ae2-b517-4e22-918e-d12ae8603dae");
                // The text box where the effects of the triggers show up: focus, validation
                // messages and data-flow text.
                TextBoxCompositeControl tbc = runFlowPage.GetComponentByID<TextBoxCompositeControl>("bcaa1fdc-3ffa-46c2-abbe-88195899309c");
                ButtonCompositeControl buttonCompositeControl = runFlowPage.GetComponentByID<ButtonCompositeControl>("7772744a-a4e5-45dd-810c-e66cc7b0930b");

                FrameworkUnitTestAssertion.Assert(mtbc.IsLoaded,
                    "Fail: MaskedTextBox which with key triggers is not loaded on form.");
                FrameworkUnitTestAssertion.Assert(tbc.IsLoaded,
                    "Fail: TextBoxCompositeControl as 'TextBox' is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(buttonCompositeControl.IsLoaded,
                    "Fail: ButtonCompositeControl as 'Button' is not loaded on the form");

                // Every key step re-focuses the masked box and waits for focus, since the previous
                // trigger may have moved focus to the text box.
                mtbc.SetFocus();
                FrameworkUnitTestAssertion.Assert(mtbc.IsActiveWithWait(), 
                    "Fail: MaskedTextBoxCompositeControl does not get focus.");
                // Pressing "F" is set up as GoToControl, so focus should jump to the text box.
                mtbc.AppendText("F");
                FrameworkUnitTestAssertion.Assert(tbc.IsActiveWithWait(),
                    "Fail: Key Trigger as GoToControl does not work. TextBox does not have focus.");

                mtbc.SetFocus();
                FrameworkUnitTestAssertion.Assert(mtbc.IsActiveWithWait(), 
                    "Fail: MaskedTextBoxCompositeControl does not get focus.");
                // Pressing "T" fires an action whose effect is a required message on the
                // still-empty text box, polled for up to ten seconds.
                mtbc.AppendText("T");
                FrameworkUnitTestAssertion.Assert(tbc.HasValidationWithMessage("'TextBox' must be specified",
                        TimeSpan.FromSeconds(10)),
                    "Fail: Key Trigger as Trigger Action  does not get trigger.");

                mtbc.SetFocus();
                FrameworkUnitTestAssertion.Assert(mtbc.IsActiveWithWait(), 
                    "Fail: MaskedTextBoxCompositeControl does not get focus.");
                // Pressing "P" runs a data flow that should write "Hello" into the text box.
                mtbc.AppendText("P");
                tbc.AssertUntilTextMatch("Hello", 10,
                    "Key Trigger as Run Data Flow does not get trigger data flow when focusing on control and pressing 'P' key");

                mtbc.SetFocus();
                FrameworkUnitTestAssertion.Assert(mtbc.IsActiveWithWait(), 
                    "Fail: MaskedTextBoxCompositeControl does not get focus.");
                // The text box now holds "Hello" from the P step. Pressing "V" runs validation,
                // which should show "Value should be admin".
                mtbc.AppendText("V");
                FrameworkUnitTestAssertion.Assert(tbc.HasValidationWithMessage("Value should be admin",
                        TimeSpan.FromSeconds(10)),
                    "Fail: Key Trigger as Run Validation does not get trigger.");
            });
        }

        /// <summary>
        /// Checks validation rules on masked boxes for startup, exit, value change, warning and
        /// outcome triggers. Fatal and warning messages are expected to appear for 5 and clear for
        /// 8.
        /// </summary>
        [Test]
        /// <summary>
        /// (following TestPlan for Form Controls – Composite Controls.xlsx)
        /// MaskedTextCompositeControl => Validation Rules Test for Number Value Type for MaskedTextCompositeControl
        /// </summary>
        public void ValidationRuleTestForNumberValueType()
        {
            WebTestRunner.RunTest(driver =>
            {
                RunFlowPage runFlowPage = new RunFlowPage(driver, "690631c4-6650-11eb-9d09-902b34b3f4ae");
                runFlowPage.WaitForPortalSpinner();

                // Its rule runs at startup, so its message is present before any input and must
                // still be present at the end.
                MaskedTextBoxCompositeControl mtbcWithStartup =  runFlowPage.GetComponentByID<MaskedTextBoxCompositeControl>("f6952ae2-b517-4e22-918e-d12ae8603dae");
                // Its rule runs only on outcomes, so it stays clean until the button is clicked.
                MaskedTextBoxCompositeControl mtbcWithOutcome =  runFlowPage.GetComponentByID<MaskedTextBoxCompositeControl>("7d001f6b-b9b1-4101-94cd-d275430abe2c");
                MaskedTextBoxCompositeControl mtbcWithValueChange =  runFlowPage.GetComponentByID<MaskedTextBoxCompositeControl>("978106a8-4ba9-43d1-bb6e-f3f891827c3b");
                // Configured for a warning validation, "Value is not 8", instead of a fatal one.
                MaskedTextBoxCompositeControl mtbcWarning =  runFlowPage.GetComponentByID<MaskedTextBoxCompositeControl>("bfb23952-e79f-4bf9-9aa3-6f3ead5b026c");
                MaskedTextBoxCompositeControl mtbcWithExit =  runFlowPage.GetComponentByID<MaskedTextBoxCompositeControl>("e4b35e23-b72c-41b2-a68b-a97aeea11e4b");
                ButtonCompositeControl buttonCompositeControl = runFlowPage.GetComponentByID<ButtonCompositeControl>("7772744a-a4e5-45dd-810c-e66cc7b0930b");

                FrameworkUnitTestAssertion.Assert(mtbcWithStartup.IsLoaded,
                    "Fail: MaskedTextBox which triggers rule on startup is not loaded on form.");
                FrameworkUnitTestAssertion.Assert(mtbcWithOutcome.IsLoaded,
                    "Fail: MaskedTextBox which triggers rule on all outcome is not loaded on form");
                FrameworkUnitTestAssertion.Assert(mtbcWithValueChange.IsLoaded,
                    "Fail: MaskedTextBox which triggers rule on value change is not loaded on form");
                FrameworkUnitTestAssertion.Assert(mtbcWithExit.IsLoaded,
                    "Fail: MaskedTextBox which triggers rule on exit event is not loaded on form");
                FrameworkUnitTestAssertion.Assert(buttonCompositeControl.IsLoaded,
                    "Fail: Button control is not loaded on form.");

                // Before any input, only the startup box may show a message. The value-change,
                // exit and outcome boxes must show none.
                mtbcWithValueChange.EnsureNoValidation();
                mtbcWithExit.EnsureNoValidation();
                mtbcWithOutcome.EnsureNoValidation();
                FrameworkUnitTestAssertion.Assert(
                    mtbcWithStartup.HasValidationWithMessage("Value should be 8", TimeSpan.FromSeconds(10)),
                    "Fail: Validation rule does not get trigger on startup. Fatal validation is not shown on the " +
                    "control when rule evaluates false.");

                // Typing "5" and tabbing out fires the exit rule. A value other than 8 fails it
                // and shows "Value should be 8".
                mtbcWithExit.Text = "5";
                mtbcWithExit.Tabout();
                FrameworkUnitTestAssertion.Assert(
                    mtbcWithExit.HasValidationWithMessage("Value should be 8",
                        TimeSpan.FromSeconds(10)),
                    "Fail: Validation rule does not trigger via exit event. Validation is not shown on the control " +
                    "when rule evaluates false.");

                // Re-entering "8" and leaving again re-runs the rule, which now passes, so every
                // message must clear.
                mtbcWithExit.Text = "8";
                mtbcWithExit.Tabout();
                FrameworkUnitTestAssertion.Assert(mtbcWithExit.WaitUntilAllValidationsGone(), 
                    "Fail: Validation rule does not trigger via exit event. Validation should get hide when rule " +
                    "evaluates true.");

                // No tab-out here: the value change alone should fire the rule and show the fatal
                // message for 5.
                mtbcWithValueChange.Text = "5";
                FrameworkUnitTestAssertion.Assert(
                    mtbcWithValueChange.HasValidationWithMessage("Value should be 8",
                        TimeSpan.FromSeconds(10)),
                    "Fail: Validation rule does not trigger via value change event. Validation is not shown on the " +
                    "control when rule evaluates false.");

                mtbcWarning.Text = "5";
                // A failing warning rule shows its message as a warning, checked both for text
                // and, via HasWarningValidations, for warning styling per the message.
                mtbcWarning.AssertHasWarningValidationWithMessage("Value is not 8");

                FrameworkUnitTestAssertion.Assert(mtbcWarning.HasWarningValidations(),
                    "Fail: Label or border color for the warning validation does not match. OR Waning validation is not " +
                    "shown on the control.");

                // Changing the value to 8 re-runs the value-change rule and should clear its
                // message without leaving the box.
                mtbcWithValueChange.Text = "8";
                FrameworkUnitTestAssertion.Assert(mtbcWithValueChange.WaitUntilAllValidationsGone(),
                    "Fail: Validation rule does not trigger via value change event. Validation should get hide when " +
                    "rule evaluates true.");

                // The warning clears at 8. The startup box's message must still be showing after
                // all this other activity.
                mtbcWarning.Text = "8";
                mtbcWarning.EnsureNoValidation();
                FrameworkUnitTestAssertion.Assert(
                    mtbcWithStartup.HasValidationWithMessage("Value should be 8", TimeSpan.FromSeconds(10)),
                    "Fail: Validation rule trigger on startup gets hide after sometime.");

                // Clicking the button takes the outcome path, which runs the outcome box's rule.
                // That box was never given a value, so the rule fails and shows its message.
                buttonCompositeControl.Click();
                FrameworkUnitTestAssertion.Assert(
                    mtbcWithOutcome.HasValidationWithMessage("Value should be 8", TimeSpan.FromSeconds(10)),
                    "Fail: Validation rule does not trigger via outcome path. Fatal validation is not shown on the " +
                    "control  when rule evaluates false.");
                // The value-change box still holds "8", so the outcome path must not bring back a
                // message on it.
                mtbcWithValueChange.EnsureNoValidation();
            });
        }
    }
}
