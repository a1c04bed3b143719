using System;
using NUnit.Framework;
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium.Remote;
using JaltaTec.UnitTests.Web;
using Decisions.UnitTests.Web.PageModels.Controls.Composite_Form_Controls;
using JaltaTec.UnitTests.Web.PageModels;
using JaltaTec.UnitTests;

namespace Decisions.UnitTests.Web.PageModels.Tests.Composite_Form_Controls
{
    /// <summary>
    /// A selenium test file to verify masked text box control provided on decisons forms.
    /// </summary>
    [TestFixture]
    public partial class MaskedTextBoxCompositeControlTest : BaseUnitTest
    {
        /// <summary>
        /// Testing other configuration property settings of Masked Text Box.
        /// 
        /// Scenario 1: Masked text box will be initialized according to the _selector provided
        /// 
        /// Scenario 2: Masked text box with watermark text will be initizalized if watermark text is provided
        /// 
        /// Scenario 3: Masked text box getting max length allowed will be initizalized if max length is given
        /// 
        /// Scenario 4: Masked text box disabled according to the value of configuration property "DisabledFromFlowData"
        /// 
        /// Scenario 5: Masked text box will be enabled according to the value of configuration property "EnabledFromFlowData"
        /// 
        /// Scenario 6: Masked text box will be visible according to the value of configuration property "VisibleFromFlowData"
        /// 
        /// Scenario 7: Masked text box will be hidden according to the value of configuration property "HiddenFromFlowData"
        /// 
        /// Scenario 8: Masked text box will be required or not according to the value of configuration property "Get required from input data"
        /// 
        /// Scenario 10: Masked text box will be have focus on portal load based on the value of configuration property "InitialTabIndex"
        /// 1 - If we set it >= 1 then user can tabout from the masked box and user can get focus on other elements based on their tab index
        /// 2 - If we set it is 0 then is not a part of sequence
        /// 3 - If we set it is <= -1 then element cannot be part of programatitcally focus and sequential focus navigation
        /// 
        /// Scenario 11: Masked text box will raise value change event only when focus is lost from the control
        /// </summary>
        [Test]
        public void OtherPropertyTestForPhoneNumberValueType()
        {
            // Each test runs inside the runner's delegate with its own driver, and every lookup
            // and assertion uses that driver.
            WebTestRunner.RunTest(delegate (RemoteWebDriver driver)
            {
                // The id selects the flow whose form holds the controls below. Component ids are
                // unique only within a form, so the same id can name different controls in
                // different tests.
                var page = new RunFlowPage(driver, "fd4a4a1d-6717-11eb-9d0a-902b34b3f4ae");

                // The portal spinner must be gone before any component lookup, or the controls may
                // not be in the page yet.
                page.WaitForPortalSpinner();

                // Scenario 1: Masked text box will be initialized according to the _selector provided
                var maskedTextBoxWithStaticInput = page.GetComponentByID<MaskedTextBoxCompositeControl>("f6952ae2-b517-4e22-918e-d12ae8603dae");
                FrameworkUnitTestAssertion.Assert(maskedTextBoxWithStaticInput.IsLoaded, "Fail: MaskedTextBox with static input is not loaded on form.");

                // Scenario 2: Masked text box with watermark text will be initizalized if watermark text is provided
                var maskedTextBoxWithWaterMarkText = page.GetComponentByID<MaskedTextBoxCompositeControl>("978106a8-4ba9-43d1-bb6e-f3f891827c3b");
                FrameworkUnitTestAssertion.Assert(maskedTextBoxWithWaterMarkText.IsLoaded, "Fail: MaskedTextBox with watermark is not loaded on form.");

                // Scenario 3: Masked text box getting max length allowed will be initizalized if max length is given
                var maskedTextBoxWithMaxLengthLimitExceed = page.GetComponentByID<MaskedTextBoxCompositeControl>("e4b35e23-b72c-41b2-a68b-a97aeea11e4b");
                FrameworkUnitTestAssertion.Assert(maskedTextBoxWithMaxLengthLimitExceed.IsLoaded, "Fail: MaskedTextBox with max length is not loaded on form.");

                // Scenario 4: Masked text box disabled according to the value of configuration property "DisabledFromFlowData"
                var maskedTextBoxWithDisabledProperty = page.GetComponentByID<MaskedTextBoxCompositeControl>("be183c90-4ef7-4797-bfaf-f6dc68affc92");
                FrameworkUnitTestAssertion.Assert(maskedTextBoxWithDisabledProperty.IsLoaded, "Fail: MaskedTextBox as disabled from flow data is not loaded on form.");

                // Scenario 5: Masked text box will be enabled according to the value of configuration property "EnabledFromFlowData"
                var maskedTextBoxWithEnabledProperty = page.GetComponentByID<MaskedTextBoxCompositeControl>("49bf1b8f-e080-4dc5-80b9-6ed658dd8506");
                FrameworkUnitTestAssertion.Assert(maskedTextBoxWithEnabledProperty.IsLoaded, "Fail: MaskedTextBox as enabled from flow data is not loaded on form.");

                // Scenario 6 and 7: Masked text box will be hidden or visible according to the value of configuration properties "HiddenFromFlowData" and "VisibleFromFlowData"
                var maskedTextBoxWithHiddenProperty = page.GetComponentByID<MaskedTextBoxCompositeControl>("722b6b1d-453e-405b-9768-b1cc1acc4bd5");
                // The hidden box is looked up but not asserted as loaded. Its hidden state is
                // checked later with EnsureControlIsHidden.
                var maskedTextBoxWithVisibleProperty = page.GetComponentByID<MaskedTextBoxCompositeControl>("c0db131a-329a-454a-b511-3c9c8948ed1d");
                FrameworkUnitTestAssertion.Assert(maskedTextBoxWithVisibleProperty.IsLoaded, "Fail: MaskedTextBox as visible from flow data is not loaded on form.");

                // Scenario 8: Masked text box will be required or not according to the value of configuration property "Get required from input data"
                var maskedTextBoxWithGetRequiredEqualsToTrue = page.GetComponentByID<MaskedTextBoxCompositeControl>("3f27f313-70de-4446-b936-da7d4f3ec4aa");
                FrameworkUnitTestAssertion.Assert(maskedTextBoxWithGetRequiredEqualsToTrue.IsLoaded, "Fail: MaskedTextBox with get required from input data as true is not loaded on form.");
                var maskedTextBoxWithGetRequiredEqualsToFalse = page.GetComponentByID<MaskedTextBoxCompositeControl>("652771a8-402f-4d91-91c0-e7e55781dc03");
                FrameworkUnitTestAssertion.Assert(maskedTextBoxWithGetRequiredEqualsToFalse.IsLoaded, "Fail: MaskedTextBox with get required from input data as false is not loaded on form.");

                // Scenario 10: Masked text box will be have focus on portal load based on the value of configuration property "InitialTabIndex"
                var buttonControlTabIndexFour = page.GetComponentByID<ButtonCompositeControl>("7772744a-a4e5-45dd-810c-e66cc7b0930b");
                FrameworkUnitTestAssertion.Assert(buttonControlTabIndexFour.IsLoaded, "Fail: Button control is not loaded on form.");

                // Scenario 11: Masked text box will raise value change event only when focus is lost from the control
                var maskedTextBoxForExitEvent = page.GetComponentByID<MaskedTextBoxCompositeControl>("95f2ccce-8e75-4ccf-b14a-5d688859fbcf");
                FrameworkUnitTestAssertion.Assert(maskedTextBoxForExitEvent.IsLoaded, "Fail: MaskedTextBox as 'Raise Value Change Event Only On Exit as True' is not loaded on form.");
                var watermarkTextBoxForExitEvent = page.GetComponentByID<TextBoxCompositeControl>("a689261f-27cc-4c24-8535-220b4948255b");
                FrameworkUnitTestAssertion.Assert(watermarkTextBoxForExitEvent.IsLoaded, "Fail: TextBox is not loaded on form.");
                // Focus is checked only after every control has been looked up and asserted
                // loaded, so the form is fully rendered before the tab sequence starts. The
                // visible box carries tab index 1 and must hold focus on portal load.
                FrameworkUnitTestAssertion.Assert(maskedTextBoxWithVisibleProperty.IsActiveWithWait(TimeSpan.FromSeconds(10)), "Fail: MaskedTextBoxCompositeControl with label text as 'VisibleFromFlowData' and tab index as 1 does not have focus on form load.");
                maskedTextBoxWithVisibleProperty.Tabout();
                // Tabbing from index 1 must land on the button with index 4. The disabled box at
                // index 2 and the hidden box at index 3 are skipped, so this assertion covers both
                // the tab order and the exclusion of unfocusable controls.
                FrameworkUnitTestAssertion.Assert(buttonControlTabIndexFour.IsActiveWithWait(TimeSpan.FromSeconds(10)), "Fail: Button with tab index 4 does not have focus when tabbing out from control whose index is 1 when in between we have disabled and hidden masked box with index as 2 and 3");
                buttonControlTabIndexFour.Tabout();
                // A single tab from the button with index 4 must reach the enabled box with index
                // 5, which shows that order follows the configured indices and not the layout.
                FrameworkUnitTestAssertion.Assert(maskedTextBoxWithEnabledProperty.IsActiveWithWait(TimeSpan.FromSeconds(10)), "Fail: MaskedTextBoxCompositeControl with tab index 5 and label text as 'EnableFromFlowData' does not get focus when tabbing out from the button control which has tab index as 4.");
                // The button is clicked after the tab checks because the required-field checks
                // below depend on the state the click produces.
                buttonControlTabIndexFour.Click();

                // The static input is stored as raw digits and shown through the phone mask. For
                // example, 9039218485 is displayed as "(903) 921-8485", so the expected text
                // includes the brackets, space and dash.
                maskedTextBoxWithStaticInput.AssertUntilTextMatch("(903) 921-8485", 10, "Control does not show the static input provided at the form designer level on the Static Input box");
                maskedTextBoxWithDisabledProperty.EnsureControlIsDisabled("DisabledFromFlowData property not working.");
                maskedTextBoxWithEnabledProperty.EnsureControlIsEnabled("EnabledFromFlowData property not working.");
                maskedTextBoxWithHiddenProperty.EnsureControlIsHidden("HiddenFromFlowData property not working.");
                maskedTextBoxWithVisibleProperty.EnsureControlIsVisible("VisibleFromFlowData property not working.");
                // The box whose required flag comes from input data set to true must show a fatal
                // validation while it is empty. The matching box set to false is checked right
                // after for the absence of any validation.
                FrameworkUnitTestAssertion.Assert(maskedTextBoxWithGetRequiredEqualsToTrue.HasFatalValidations(), "No validation is displayed");
                maskedTextBoxWithGetRequiredEqualsToFalse.EnsureNoValidation();
                // Ten raw digits are typed without leaving the control. With "raise value change
                // only on exit" set, the data flow feeding the watermark text box must not run
                // yet.
                maskedTextBoxForExitEvent.Text = "9039218485";
                // The watermark text box must still be empty while focus stays in the masked box.
                // A value here would mean the change event fired before exit.
                watermarkTextBoxForExitEvent.AssertUntilTextMatch(string.Empty, 10, "Raise Value Change Event On Exit property is not working correctly. Text box gets value via DF even when masked text box does not focus");
                // Leaving the control is what triggers the value change event, and with it the
                // data flow that copies the masked value.
                maskedTextBoxForExitEvent.Tabout();
                // Focus is confirmed on the text box first, so the text assertion below runs after
                // the exit has really happened.
                FrameworkUnitTestAssertion.Assert(watermarkTextBoxForExitEvent.IsActiveWithWait(), "Fail: TextBox does not get focus when tabbing out from the masked text box.");
                // After exit, the same ten digits arrive in the text box in masked form, "(903)
                // 921-8485", which shows that the formatted value is passed through the data flow.
                watermarkTextBoxForExitEvent.AssertUntilTextMatch("(903) 921-8485", 10, "Raise Value Change Event On Exit property is not working correctly. Text box does not value via DF even when focus is not from the masked text box");
            });
        }

        /// <summary>
        /// Testing all configuration property settings of Masked Text Box that are related to data flow.
        /// 
        /// Scenario 1: Masked text box will trigger data flow on value change event
        /// 
        /// Scenario 2: Masked text box will get value via data flow by providing data flow on value change event
        /// 
        /// Scenario 3: Masked text box will get value via data flow by providing data flow as code run rule
        /// 
        /// Scenario 4: Masked text box will get value via data flow by providing data flow on startup event
        /// 
        /// Scenario 5: Masked text box will get value via data flow by providing data flow on exit event
        /// 
        /// Scenario 6: The data flow provided on auto run event gets triggered after adding control to the form
        /// </summary>
        [Test]
        public void DataFlowTestForSSNValueType()
        {
            WebTestRunner.RunTest(delegate (RemoteWebDriver driver)
            {
                // This flow uses the SSN mask, so nine raw digits are shown as three-two-four
                // groups. For example, 848508485 is displayed as "848-50-8485".
                var page = new RunFlowPage(driver, "46270920-671d-11eb-9d0a-902b34b3f4ae");

                page.WaitForPortalSpinner();

                var maskedTextBoxWithDataFlowTriggerAtValueChangeEvent = page.GetComponentByID<MaskedTextBoxCompositeControl>("f6952ae2-b517-4e22-918e-d12ae8603dae");
                var maskedTextBoxWithGetValueDataFlowSetAtValueChangeEvent = page.GetComponentByID<MaskedTextBoxCompositeControl>("978106a8-4ba9-43d1-bb6e-f3f891827c3b");
                var maskedTextBoxWithGetValueDataFlowSetAtExitEvent = page.GetComponentByID<MaskedTextBoxCompositeControl>("e4b35e23-b72c-41b2-a68b-a97aeea11e4b");
                var maskedTextBoxAtStartupMaskedBoxLostFocusStartUp = page.GetComponentByID<MaskedTextBoxCompositeControl>("35829b4b-3ce0-41c8-9350-43c8d665f140");
                var maskedTextBoxAtStartupMaskedBoxAutoRunFocusIn = page.GetComponentByID<MaskedTextBoxCompositeControl>("7cb774c3-693c-4723-9237-b01fb7687ec4");
                var buttonControl = page.GetComponentByID<ButtonCompositeControl>("1d48911e-641e-439a-938e-4c62bd61a982");

                // Scenario 1: Masked text box will trigger data flow on value change event
                FrameworkUnitTestAssertion.Assert(maskedTextBoxWithDataFlowTriggerAtValueChangeEvent.IsLoaded, "Fail: MaskedTextBox which triggers DataFlow is not loaded on form.");

                // Scenario 2: Masked text box will get value via data flow by providing data flow on value change event
                FrameworkUnitTestAssertion.Assert(maskedTextBoxWithGetValueDataFlowSetAtValueChangeEvent.IsLoaded, "Fail: MaskedTextBox which gets value via DataFlow which triggers by value change event is not loaded on form.");

                // Scenario 3: Masked text box will get value via data flow by providing data flow as code run rule
                FrameworkUnitTestAssertion.Assert(maskedTextBoxWithGetValueDataFlowSetAtValueChangeEvent.IsLoaded, "Fail: MaskedTextBox which gets value via DataFlow which triggers by run on value change event is not loaded on form.");

                // Scenario 5: Masked text box will get value via data flow by providing data flow on exit event
                FrameworkUnitTestAssertion.Assert(maskedTextBoxWithGetValueDataFlowSetAtExitEvent.IsLoaded, "Fail: MaskedTextBox which gets value via DataFlow which triggers by exit event is not loaded on form.");

                // Scenario 4: Masked text box will get value via data flow by providing data flow on startup event
                FrameworkUnitTestAssertion.Assert(maskedTextBoxAtStartupMaskedBoxLostFocusStartUp.IsLoaded, "Fail: MaskedTextBox which gets value via DataFlow at startup is not loaded on form.");

                // Scenario 6: The data flow provided on auto run event gets triggered after adding control to the form
                FrameworkUnitTestAssertion.Assert(maskedTextBoxAtStartupMaskedBoxAutoRunFocusIn.IsLoaded, "Fail: MaskedTextBox which gets value via auto run data flow is not loaded on form.");

                // Verifying scenario - 4
                maskedTextBoxAtStartupMaskedBoxLostFocusStartUp.AssertUntilTextMatch("848-50-8485", 5, "Run At Startup data flow not working on Masked Text Box.");

                // Verifying scenario - 6
                maskedTextBoxAtStartupMaskedBoxAutoRunFocusIn.AssertUntilTextMatch("848-50-8485", 10, "AutoRun data flow not working on Masked Text Box.");
                // The startup box is overwritten after the startup value has been checked. Its
                // last digit changes from 5 to 0, so a rerun of the startup data flow would be
                // visible as a return to "8485".
                maskedTextBoxAtStartupMaskedBoxLostFocusStartUp.Text = "848508480";

                // Verifying scenario - 5
                maskedTextBoxAtStartupMaskedBoxLostFocusStartUp.Tabout();
                // The exit from the startup box must move focus to the auto-run box, which is the
                // next control in the tab order.
                FrameworkUnitTestAssertion.Assert(maskedTextBoxAtStartupMaskedBoxAutoRunFocusIn.IsActiveWithWait(), "Fail: MaskedTextBox with label text as 'GetValue-Event-AutoRun' does not get active.");
                // The typed value must survive the exit as "848-50-8480". If the startup data flow
                // ran again on focus out, the value would return to "848-50-8485".
                maskedTextBoxAtStartupMaskedBoxLostFocusStartUp.AssertUntilTextMatch("848-50-8480", 5, "Run At Startup data flow gets triggered on focus out event which is not expected");
                // The exit-triggered box must still hold its load value "123-45-6789" at this
                // point. Leaving the startup box must not fire the data flow tied to the other
                // control's exit.
                FrameworkUnitTestAssertion.Assert(maskedTextBoxWithGetValueDataFlowSetAtExitEvent.Text == "123-45-6789", $"Fail: MaskedTextBox initial value does not match on form load. Expected '123 - 45 - 6789' but getting '{maskedTextBoxWithGetValueDataFlowSetAtExitEvent.Text}'");

                // Verifying scenario - 1
                maskedTextBoxWithDataFlowTriggerAtValueChangeEvent.SetFocus();
                FrameworkUnitTestAssertion.Assert(maskedTextBoxWithDataFlowTriggerAtValueChangeEvent.IsActiveWithWait(), "Fail: MaskedTextBox which triggers data flow does get active after setting focus on it.");
                maskedTextBoxWithDataFlowTriggerAtValueChangeEvent.Tabout();
                // The exit event alone must fill the exit-triggered box with "848-50-8485".
                maskedTextBoxWithGetValueDataFlowSetAtExitEvent.AssertUntilTextMatch("848-50-8485", 10, "Data flow not working when Trigger is Exit only.");
                // The value-change box must keep "123-45-6789" after a bare exit, because its rule
                // runs only on a value change.
                FrameworkUnitTestAssertion.Assert(maskedTextBoxWithGetValueDataFlowSetAtValueChangeEvent.Text == "123-45-6789", "Fail: MaskedTextBox initial value does not match on form load. Form rules get executed on control focus out when rule trigger is set as control value change. Expected: '123-45-6789' but getting '" + maskedTextBoxWithGetValueDataFlowSetAtValueChangeEvent.Text + "'");

                // Verifying scenario - 2
                maskedTextBoxWithDataFlowTriggerAtValueChangeEvent.Text = "848408484";
                maskedTextBoxWithGetValueDataFlowSetAtValueChangeEvent.AssertUntilTextMatch("848-40-8484", 10, "Data Flow - Trigger At Value Change not working on Masked Text Box.");
            });
        }

        /// <summary>
        /// Testing all configuration property settings of Masked Text Box that are related to outcome path rules.
        /// 
        /// Scenario 1: Masked text box will process outcome rule on value change event
        /// 
        /// Scenario 2: Masked text box will process outcome rule on exit event
        /// </summary>
        [Test]
        public void OutcomeRuleTestForSSNValueType()
        {
            WebTestRunner.RunTest(delegate (RemoteWebDriver driver)
            {
                var page = new RunFlowPage(driver, "46270950-671d-11eb-9d0a-902b34b3f4ae");

                page.WaitForPortalSpinner();

                // Scenario 1: Masked text box will process outcome rule on value change event
                var maskedTextBoxValidationRuleOnValueChange = page.GetComponentByID<MaskedTextBoxCompositeControl>("978106a8-4ba9-43d1-bb6e-f3f891827c3b");
                FrameworkUnitTestAssertion.Assert(maskedTextBoxValidationRuleOnValueChange.IsLoaded, "Fail: Advanced Masked Text Box which triggers rule on 'Value Change' event is not loaded on form");
                // Setting the text fires value change, and the outcome rule submits the form. The
                // next page must be awaited before looking up its controls.
                maskedTextBoxValidationRuleOnValueChange.Text = "112233440";
                page.WaitForFormSubmit();
                // The retry button lives on the outcome page, so it can only be found after the
                // submit finishes.
                var buttonControlOutcomeRetryValueChange = page.GetComponentByID<ButtonCompositeControl>("fe6f9fd4-605e-4cf9-bfeb-2f5502778945");
                FrameworkUnitTestAssertion.Assert(buttonControlOutcomeRetryValueChange.IsLoaded, "Fail: Back Button is not loaded on the form. Outcome rule does not trigger via value change event.");
                // The retry button returns to the form, and the second scenario continues on that
                // reloaded form.
                buttonControlOutcomeRetryValueChange.Click();

                // Scenario 2: Masked text box will process outcome rule on exit event
                page.WaitForFormSubmit();
                // The control is looked up again after the form reload, because references taken
                // from the earlier form no longer apply.
                var maskedTextBoxValidationRuleOnExit = page.GetComponentByID<MaskedTextBoxCompositeControl>("e4b35e23-b72c-41b2-a68b-a97aeea11e4b");
                FrameworkUnitTestAssertion.Assert(maskedTextBoxValidationRuleOnExit.IsLoaded, "Fail: Advanced Masked Text Box which triggers rule on 'Exit' event is not loaded on form");
                maskedTextBoxValidationRuleOnExit.Text = "112233440";
                // Here the value alone does not submit the form. The outcome rule fires only when
                // focus leaves the control.
                maskedTextBoxValidationRuleOnExit.Tabout();

                page.WaitForFormSubmit();
                // The earlier button reference belongs to the previous outcome page, so the button
                // is looked up again after the second submit.
                buttonControlOutcomeRetryValueChange = page.GetComponentByID<ButtonCompositeControl>("fe6f9fd4-605e-4cf9-bfeb-2f5502778945");
                FrameworkUnitTestAssertion.Assert(buttonControlOutcomeRetryValueChange.IsLoaded, "Fail: Back Button is not loaded on the form. Outcome rule does not trigger via value change event.");
            });
        }

        /// <summary>
        /// Testing all configuration property settings of Masked Text Box that are related to key triggers. Its a test file for Numeric value type for data being used on Masked Box.
        /// 
        /// Scenario 1: Masked text box will go to another defined control when 'F' key is pressed on the control
        /// 
        /// Scenario 2: Masked text box will run flow provided as trigger action when 'T' key is pressed on the control
        /// 
        /// Scenario 4: Masked text box will run data flow defined when key trigger rule is triggered
        /// 
        /// Scenario 5: Masked text box will throw validation message defined when key trigger rule is triggered
        /// </summary>
        [Test]
        public void KeyTriggersTestForSSNValueType()
        {
            WebTestRunner.RunTest(delegate (RemoteWebDriver driver)
            {
                var page = new RunFlowPage(driver, "462708d5-671d-11eb-9d0a-902b34b3f4ae");

                page.WaitForPortalSpinner();
                
                // Scenario 1: Masked text box will go to another defined control when 'F' key is pressed on the control
                var maskedTextBoxKeyTriggeerControl = page.GetComponentByID<MaskedTextBoxCompositeControl>("f6952ae2-b517-4e22-918e-d12ae8603dae");
                var textBoxGoToControl = page.GetComponentByID<TextBoxCompositeControl>("bcaa1fdc-3ffa-46c2-abbe-88195899309c");
                var buttonControlReset = page.GetComponentByID<ButtonCompositeControl>("7772744a-a4e5-45dd-810c-e66cc7b0930b");

                FrameworkUnitTestAssertion.Assert(maskedTextBoxKeyTriggeerControl.IsLoaded, "Fail: MaskedTextBox which with key triggers is not loaded on form.");
                FrameworkUnitTestAssertion.Assert(textBoxGoToControl.IsLoaded, "Fail: TextBoxCompositeControl as 'TextBox' is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(buttonControlReset.IsLoaded, "Fail: ButtonCompositeControl as 'Button' is not loaded on the form");
                // Key triggers fire only when the masked box has focus, so focus is set and
                // confirmed before each key press.
                maskedTextBoxKeyTriggeerControl.SetFocus();
                FrameworkUnitTestAssertion.Assert(maskedTextBoxKeyTriggeerControl.IsActiveWithWait(), "Fail: MaskedTextBoxCompositeControl does not get focus.");
                
                // Press 'F' key
                maskedTextBoxKeyTriggeerControl.AppendText("F");                
                // The 'F' key trigger moves focus to the text box, so focus is restored to the
                // masked box before the next key is tested.
                FrameworkUnitTestAssertion.Assert(textBoxGoToControl.IsActiveWithWait(), "Fail: Key Trigger as GoToControl does not work. TextBox does not have focus.");
                maskedTextBoxKeyTriggeerControl.SetFocus();
                FrameworkUnitTestAssertion.Assert(maskedTextBoxKeyTriggeerControl.IsActiveWithWait(), "Fail: MaskedTextBoxCompositeControl does not get focus.");

                // Scenario 2: Masked text box will run flow provided as trigger action when 'T' key is pressed on the control
                // Press 'T' key
                maskedTextBoxKeyTriggeerControl.AppendText("T");
                // The 'T' trigger action runs a flow that checks the empty text box. The
                // required-field validation on the text box is the sign that the action ran.
                FrameworkUnitTestAssertion.Assert(textBoxGoToControl.HasValidationWithMessage("'TextBox' must be specified", TimeSpan.FromSeconds(10)), "Fail: Key Trigger as Trigger Action  does not get trigger.");
                maskedTextBoxKeyTriggeerControl.SetFocus();
                FrameworkUnitTestAssertion.Assert(maskedTextBoxKeyTriggeerControl.IsActiveWithWait(), "Fail: MaskedTextBoxCompositeControl does not get focus.");

                // Scenario 4: Masked text box will run data flow defined when key trigger rule is triggered
                // Press 'P' key
                maskedTextBoxKeyTriggeerControl.AppendText("P");
                // The 'P' trigger runs a data flow that writes "Hello" into the text box. Because
                // the text box is no longer empty, the required validation from 'T' no longer
                // applies there.
                textBoxGoToControl.AssertUntilTextMatch("Hello", 10, "Key Trigger as Run Data Flow does not get trigger data flow when focusing on control and pressing 'P' key");
                maskedTextBoxKeyTriggeerControl.SetFocus();
                FrameworkUnitTestAssertion.Assert(maskedTextBoxKeyTriggeerControl.IsActiveWithWait(), "Fail: MaskedTextBoxCompositeControl does not get focus.");

                // Scenario 5: Masked text box will throw validation message defined when key trigger rule is triggered
                // Press 'V' key
                maskedTextBoxKeyTriggeerControl.AppendText("V");
                // The 'V' trigger runs a validation rule that requires the value admin. The text
                // now holds "Hello", so the rule fails and shows its message.
                FrameworkUnitTestAssertion.Assert(textBoxGoToControl.HasValidationWithMessage("Value should be admin", TimeSpan.FromSeconds(10)), "Fail: Key Trigger as Run Validation does not get trigger.");              
            });
        }

        /// <summary>
        /// Testing all configuration property settings of Masked Text Box that are related to validation rules. Its a test file for Numeric value type for data being used on Masked Box.
        /// 
        /// Scenario 1(1): Masked text box will process validation rule on startup and if it triggers all fatal validations gets displayed
        /// 
        /// Scenario 1(2): Masked text box will process validation rule on exit event and if it triggers all fatal validations gets displayed
        /// 
        /// Scenario 1(3): Masked text box will process validation rule on exit event and if condition is false then validations gets hide
        /// 
        /// Scenario 1(4): Masked text box will process validation rule on value change event and if it triggers all fatal validations gets displayed
        /// 
        /// Scenario 2: Masked text box will process validation rule on value change event and if it triggers all warning validations gets displayed
        /// 
        /// Scenario 3: Masked text box will process validation rule on outcome path and if it triggers all fatal validations gets displayed
        /// </summary>
        [Test]
        public void ValidationRuleTestForSSNValueType()
        {
            WebTestRunner.RunTest(delegate (RemoteWebDriver driver)
            {
                var page = new RunFlowPage(driver, "46270946-671d-11eb-9d0a-902b34b3f4ae");
                
                page.WaitForPortalSpinner();
                
                var maskedTextBoxWithValidationRuleOnStartup = page.GetComponentByID<MaskedTextBoxCompositeControl>("f6952ae2-b517-4e22-918e-d12ae8603dae");
                var maskedTextBoxForAllRule = page.GetComponentByID<MaskedTextBoxCompositeControl>("7d001f6b-b9b1-4101-94cd-d275430abe2c");
                var maskedBoxWithValueChangeValidationRule = page.GetComponentByID<MaskedTextBoxCompositeControl>("978106a8-4ba9-43d1-bb6e-f3f891827c3b");
                var maskedTextBoxForWarningRuleBoxEvent = page.GetComponentByID<MaskedTextBoxCompositeControl>("bfb23952-e79f-4bf9-9aa3-6f3ead5b026c");
                var maskedTextBoxWithValidationRuleOnExitEvent = page.GetComponentByID<MaskedTextBoxCompositeControl>("e4b35e23-b72c-41b2-a68b-a97aeea11e4b");
                var buttonControlRetryEvent = page.GetComponentByID<ButtonCompositeControl>("7772744a-a4e5-45dd-810c-e66cc7b0930b");
                FrameworkUnitTestAssertion.Assert(maskedTextBoxWithValidationRuleOnStartup.IsLoaded, "Fail: MaskedTextBox which triggers rule on startup is not loaded on form.");
                FrameworkUnitTestAssertion.Assert(maskedTextBoxForAllRule.IsLoaded, "Fail: MaskedTextBox which triggers rule on all outcome is not loaded on form");
                FrameworkUnitTestAssertion.Assert(maskedBoxWithValueChangeValidationRule.IsLoaded, "Fail: MaskedTextBox which triggers rule on value change is not loaded on form");
                FrameworkUnitTestAssertion.Assert(maskedTextBoxWithValidationRuleOnExitEvent.IsLoaded, "Fail: MaskedTextBox which triggers rule on exit event is not loaded on form");
                FrameworkUnitTestAssertion.Assert(buttonControlRetryEvent.IsLoaded, "Fail: Button control is not loaded on form.");

                // Controls whose rules trigger on value change, exit event or outcome path show no validation on load
                maskedBoxWithValueChangeValidationRule.EnsureNoValidation();
                maskedTextBoxWithValidationRuleOnExitEvent.EnsureNoValidation();
                maskedTextBoxForAllRule.EnsureNoValidation();

                // Scenario 1(1): Masked text box will process validation rule on startup and if it triggers all fatal validations gets displayed
                FrameworkUnitTestAssertion.Assert(maskedTextBoxWithValidationRuleOnStartup.HasValidationWithMessage("Value should be 112233440", TimeSpan.FromSeconds(10)), "Fail: Validation rule does not get trigger on startup. Fatal validation is not shown on the control when rule evaluates false.");

                // Scenario 1(2): Masked text box will process validation rule on exit event and if it triggers all fatal validations gets displayed
                maskedTextBoxWithValidationRuleOnExitEvent.Text = "903921848";
                // The rule on this control runs only on exit, so the tab is what makes the wrong
                // value raise the validation.
                maskedTextBoxWithValidationRuleOnExitEvent.Tabout();
                FrameworkUnitTestAssertion.Assert(maskedTextBoxWithValidationRuleOnExitEvent.HasValidationWithMessage("Value should be 112233440", TimeSpan.FromSeconds(10)), "Fail: Validation rule does not trigger via exit event. Validation is not shown on the control when rule evaluates false.");

                // Scenario 1(3): Masked text box will process validation rule on exit event and if condition is false then validations gets hide
                maskedTextBoxWithValidationRuleOnExitEvent.Text = "112233440";
                // Leaving the control with the matching value 112233440 must clear the validation
                // that the previous exit raised.
                maskedTextBoxWithValidationRuleOnExitEvent.Tabout();
                FrameworkUnitTestAssertion.Assert(maskedTextBoxWithValidationRuleOnExitEvent.WaitUntilAllValidationsGone(), "Fail: Validation rule does not trigger via exit event. Validation should get hide when rule evaluates true.");

                // Scenario 1(4): Masked text box will process validation rule on value change event and if it triggers all fatal validations gets displayed
                maskedBoxWithValueChangeValidationRule.Text = "903921848";
                FrameworkUnitTestAssertion.Assert(maskedBoxWithValueChangeValidationRule.HasValidationWithMessage("Value should be 112233440", TimeSpan.FromSeconds(10)), "Fail: Validation rule does not trigger via value change event. Validation is not shown on the control when rule evaluates false.");

                // Scenario 2: Masked text box will process validation rule on value change event and if it triggers all warning validations gets displayed
                maskedTextBoxForWarningRuleBoxEvent.Text = "903921848";
                // The warning rule shows a different message from the fatal rules. The next
                // assertion also checks the warning styling.
                maskedTextBoxForWarningRuleBoxEvent.AssertHasWarningValidationWithMessage("Value is not 112233440");
                FrameworkUnitTestAssertion.Assert(maskedTextBoxForWarningRuleBoxEvent.HasWarningValidations(), "Fail: Label or border color for the warning validation does not match. OR Waning validation is not shown on the control.");
                // Entering the matching value fires value change again, and that must remove the
                // fatal validation from the previous step.
                maskedBoxWithValueChangeValidationRule.Text = "112233440";
                FrameworkUnitTestAssertion.Assert(maskedBoxWithValueChangeValidationRule.WaitUntilAllValidationsGone(), "Fail: Validation rule does not trigger via value change event. Validation should get hide when rule evaluates true.");
                maskedTextBoxForWarningRuleBoxEvent.Text = "112233440";
                maskedTextBoxForWarningRuleBoxEvent.EnsureNoValidation();

                // Validation triggered on startup stays displayed
                FrameworkUnitTestAssertion.Assert(maskedTextBoxWithValidationRuleOnStartup.HasValidationWithMessage("Value should be 112233440", TimeSpan.FromSeconds(10)), "Fail: Validation rule trigger on startup gets hide after sometime.");

                // Scenario 3: Masked text box will process validation rule on outcome path and if it triggers all fatal validations gets displayed
                buttonControlRetryEvent.Click();
                // The button's outcome path runs the rule on the all-rule box, which has not been
                // edited. Its fatal message must appear only now.
                FrameworkUnitTestAssertion.Assert(maskedTextBoxForAllRule.HasValidationWithMessage("Value should be 112233440", TimeSpan.FromSeconds(10)), "Fail: Validation rule does not trigger via outcome path. Fatal validation is not shown on the control  when rule evaluates false.");
                // The value-change box already holds the valid value, so running the outcome path
                // must not bring back its validation.
                maskedBoxWithValueChangeValidationRule.EnsureNoValidation();
            });
        }
    }
}
