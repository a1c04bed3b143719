/*
 * Drives browser checks of a masked text box form control set up for email addresses. Each test
 * opens its own flow through WebTestRunner, waits for the portal spinner, and looks up controls by
 * fixed ID strings. The tests cover validation rules, enable/disable and hide/show rules and
 * behaviors, flow-data and designer properties, tab order, and data flows run at startup, on
 * focus, on exit and on value change. Every test follows the same order: load the page, assert the
 * controls are loaded, check the initial state, then type, tab out or click to fire events and
 * assert the result. Several ID strings recur across tests, but each test's flow decides that
 * control's role.
 */
using JaltaTec.UnitTests;
namespace Decisions.UnitTests.Web.PageModels.Tests.Composite_Form_Controls
{
    using System;
    using TorveNor.Utilities.FrameworkUnitTests;
    using NUnit.Framework;
    using OpenQA.Selenium;
    using OpenQA.Selenium.Remote;
    using JaltaTec.UnitTests.Web;
    using Web.PageModels;
    using UnitTests.Web.PageModels.Controls.Composite_Form_Controls;
    using JaltaTec.UnitTests.Web.PageModels;

    [TestFixture]
    public partial class MaskedTextBoxCompositeControlTest : BaseUnitTest
    {
        /// <summary>
        /// Checks that one validation message, "In Valid Format", appears or clears on boxes whose
        /// rules fire at startup, on exit, on value change or on an outcome. It also checks a
        /// warning-level validation on a separate box. The steps depend on each other's order,
        /// because later assertions rely on values typed earlier in the same run.
        /// </summary>
        [Test]
        public void ValidationRuleTestForEmailAddressValueType()
        {
            // RunTest hands the lambda a Selenium driver, and every page object below is built on
            // that driver. So nothing here can run outside the callback.
            WebTestRunner.RunTest((driver) =>
            {
                // The second argument selects which flow the page opens. Each test passes a
                // different one, which is why the same control IDs can play different roles in
                // each test.
                RunFlowPage page = new RunFlowPage(driver, "74434db4-672d-11eb-9d0a-902b34b3f4ae");
                // Component lookups and assertions come after this wait, so they run against the
                // loaded form rather than a page that is still showing its spinner.
                page.WaitForPortalSpinner();
                var maskedTextBoxRuleAtStartup = page.GetComponentByID<MaskedTextBoxCompositeControl>("f6952ae2-b517-4e22-918e-d12ae8603dae");
                var maskedTextBoxWhichTriggerRuleViaOutcome = page.GetComponentByID<MaskedTextBoxCompositeControl>("7d001f6b-b9b1-4101-94cd-d275430abe2c");
                var maskedTextBoxWhichTriggerRuleViaValueChangeEvent = page.GetComponentByID<MaskedTextBoxCompositeControl>("978106a8-4ba9-43d1-bb6e-f3f891827c3b");
                // This box is the only one fetched without an IsLoaded assertion. Its first use is
                // the text entry further down.
                var maskedTextBoxWithValidation = page.GetComponentByID<MaskedTextBoxCompositeControl>("bfb23952-e79f-4bf9-9aa3-6f3ead5b026c");
                var maskedTextBoxWhichTriggerRuleViaExitEvent = page.GetComponentByID<MaskedTextBoxCompositeControl>("e4b35e23-b72c-41b2-a68b-a97aeea11e4b");
                var buttonControl = page.GetComponentByID<ButtonCompositeControl>("7772744a-a4e5-45dd-810c-e66cc7b0930b");
                FrameworkUnitTestAssertion.Assert(maskedTextBoxRuleAtStartup.IsLoaded, "Fail: MaskedTextBox which triggers rule on startup is not loaded on form.");
                FrameworkUnitTestAssertion.Assert(maskedTextBoxWhichTriggerRuleViaOutcome.IsLoaded, "Fail: MaskedTextBox which triggers rule on all outcome is not loaded on form");
                FrameworkUnitTestAssertion.Assert(maskedTextBoxWhichTriggerRuleViaValueChangeEvent.IsLoaded, "Fail: MaskedTextBox which triggers rule on value change is not loaded on form");
                FrameworkUnitTestAssertion.Assert(maskedTextBoxWhichTriggerRuleViaExitEvent.IsLoaded, "Fail: MaskedTextBox which triggers rule on exit event is not loaded on form");
                FrameworkUnitTestAssertion.Assert(buttonControl.IsLoaded, "Fail: Button control is not loaded on form.");
                // These three boxes are asserted clean before any input. A later appearance of the
                // message can then only come from the event under test, not from the form's
                // initial state.
                maskedTextBoxWhichTriggerRuleViaValueChangeEvent.EnsureNoValidation();
                maskedTextBoxWhichTriggerRuleViaExitEvent.EnsureNoValidation();
                maskedTextBoxWhichTriggerRuleViaOutcome.EnsureNoValidation();
                // The startup-rule box is never typed into. Its message must already be present,
                // within the 10-second wait, from evaluation at load.
                FrameworkUnitTestAssertion.Assert(maskedTextBoxRuleAtStartup.HasValidationWithMessage("In Valid Format", timeout: TimeSpan.FromSeconds(10)), "Fail: Validation rule does not get trigger on startup. Fatal validation is not shown on the control when rule evaluates false.");
                // "admin.com" has no "@". The test expects the rule to evaluate false, but only
                // once the Tabout below fires the exit event.
                maskedTextBoxWhichTriggerRuleViaExitEvent.Text = "admin.com";
                maskedTextBoxWhichTriggerRuleViaExitEvent.Tabout();
                FrameworkUnitTestAssertion.Assert(maskedTextBoxWhichTriggerRuleViaExitEvent.HasValidationWithMessage("In Valid Format", timeout: TimeSpan.FromSeconds(10)), "Fail: Validation rule does not trigger via exit event. Validation is not shown on the control when rule evaluates false.");
                maskedTextBoxWhichTriggerRuleViaExitEvent.Text = "a@a.com";
                maskedTextBoxWhichTriggerRuleViaExitEvent.Tabout();
                FrameworkUnitTestAssertion.Assert(maskedTextBoxWhichTriggerRuleViaExitEvent.WaitUntilAllValidationsGone(), "Fail: Validation rule does not trigger via exit event. Validation should get hide when rule evaluates true.");
                // No Tabout follows, so the message can only come from the value-change event. The
                // test treats "a@a" as a value the rule rejects.
                maskedTextBoxWhichTriggerRuleViaValueChangeEvent.Text = "a@a";
                FrameworkUnitTestAssertion.Assert(maskedTextBoxWhichTriggerRuleViaValueChangeEvent.HasValidationWithMessage("In Valid Format", timeout: TimeSpan.FromSeconds(10)), "Fail: Validation rule does not trigger via value change event. Validation is not shown on the control when rule evaluates false.");
                maskedTextBoxWithValidation.Text = "a@a.co";
                 maskedTextBoxWithValidation.AssertHasWarningValidationWithMessage("In Valid Format");
                FrameworkUnitTestAssertion.Assert(maskedTextBoxWithValidation.HasWarningValidations(),"Fail: Label or border color for the warning validation does not match. OR Waning validation is not shown on the control.");
                // Setting a value the rule accepts must clear the value-change box's earlier
                // message. This needs no exit event.
                maskedTextBoxWhichTriggerRuleViaValueChangeEvent.Text = "a@a.com";
                FrameworkUnitTestAssertion.Assert(maskedTextBoxWhichTriggerRuleViaValueChangeEvent.WaitUntilAllValidationsGone(), "Fail: Validation rule does not trigger via value change event. Validation should get hide when rule evaluates true.");
                maskedTextBoxWithValidation.Text = "a@a.com";
                maskedTextBoxWithValidation.EnsureNoValidation();
                // Rechecked after all the edits above: the untouched startup box must still show
                // its message. Edits to other boxes must not clear it.
                FrameworkUnitTestAssertion.Assert(maskedTextBoxRuleAtStartup.HasValidationWithMessage("In Valid Format", timeout: TimeSpan.FromSeconds(10)), "Fail: Validation rule trigger on startup gets hide after sometime.");
                // The button click fires the outcome path. Until now the outcome-triggered box was
                // asserted clean, so its message here can only come from the click.
                buttonControl.Click();
                FrameworkUnitTestAssertion.Assert(maskedTextBoxWhichTriggerRuleViaOutcome.HasValidationWithMessage("In Valid Format",timeout:TimeSpan.FromSeconds(10)), "Fail: Validation rule does not trigger via outcome path. Fatal validation is not shown on the control  when rule evaluates false.");
                maskedTextBoxWhichTriggerRuleViaValueChangeEvent.EnsureNoValidation();
            });
        }
        
        /// <summary>
        /// Checks enable/disable and hide/show state set by behaviors at load and by rules at
        /// startup, on value change and on exit. All changes are driven by typing into a single
        /// box.
        /// </summary>
        [Test]
        public void VisibilityRuleForEmailAddressValueType()
        {
            WebTestRunner.RunTest((driver) =>
            {
                RunFlowPage page = new RunFlowPage(driver, "74434d24-672d-11eb-9d0a-902b34b3f4ae");
                page.WaitForPortalSpinner();
                var maskedBoxEnableDisableValueChange = page.GetComponentByID<MaskedTextBoxCompositeControl>("f6952ae2-b517-4e22-918e-d12ae8603dae");
                var maskedBoxEnableDisableStartup = page.GetComponentByID<MaskedTextBoxCompositeControl>("283c4fef-faff-46e1-8347-eceda15392d2");
                var maskedBoxEnableDisableOnValueChange = page.GetComponentByID<MaskedTextBoxCompositeControl>("978106a8-4ba9-43d1-bb6e-f3f891827c3b");
                var maskedBoxEnableDisableExit = page.GetComponentByID<MaskedTextBoxCompositeControl>("e4b35e23-b72c-41b2-a68b-a97aeea11e4b");
                var buttonControl = page.GetComponentByID<ButtonCompositeControl>("7772744a-a4e5-45dd-810c-e66cc7b0930b");
                var maskedBoxHideShowStartup = page.GetComponentByID<MaskedTextBoxCompositeControl>("8aa888be-4f3a-4c9f-8835-7553aa21bcb4");
                var maskedBoxHideShowOnValueChange = page.GetComponentByID<MaskedTextBoxCompositeControl>("3e6f840a-cf97-42e7-9f71-793b370509dc");
                var maskedBoxHideShowOnExit = page.GetComponentByID<MaskedTextBoxCompositeControl>("066591c9-6cb9-440f-a3d0-92a2d9a1e460");
                FrameworkUnitTestAssertion.Assert(maskedBoxEnableDisableOnValueChange.IsLoaded, "Fail: MaskedTextBox as 'EnableDisableOnValueChange And InitiallyDisable' is not loaded on form.");
                FrameworkUnitTestAssertion.Assert(maskedBoxEnableDisableStartup.IsLoaded, "Fail: MaskedTextBox as 'EnableDisableOnStartup' is not loaded on form");
                FrameworkUnitTestAssertion.Assert(maskedBoxEnableDisableExit.IsLoaded, "Fail: MaskedTextBox 'EnableDisableOnExit' is not loaded on form");
                FrameworkUnitTestAssertion.Assert(buttonControl.IsLoaded, "Fail: Button control is not loaded on form.");
                // Asserting MaskedTextBox EnableDisable By Behavior
                maskedBoxEnableDisableOnValueChange.EnsureControlIsDisabled("Control as 'onValueChangeEnableDisable' is not disabled via behavior");
                // Along with the line above, this is the behavior-driven starting state: the
                // value-change targets start disabled and hidden, and the exit targets start
                // enabled and visible. Later steps flip each state, which proves the rule ran.
                maskedBoxHideShowOnValueChange.EnsureControlIsHidden("Control as 'onValueChangeHideShow' is not hidden via behavior");
                maskedBoxEnableDisableExit.EnsureControlIsEnabled("Control as 'EnableDisableOnExit' is not enabled via behavior");
                maskedBoxHideShowOnExit.EnsureControlIsVisible("Control 'HideShowOnExit' is not visible via behavior");
                // Asserting MaskedTextBox EnableDisable By Rules
                maskedBoxEnableDisableStartup.EnsureControlIsDisabled("Control as 'EnableDisableOnStartup' is not disabled via rule at startup when rule evaluates false");
                // The startup-rule targets are asserted once only. Nothing later in the test
                // changes them.
                maskedBoxHideShowStartup.EnsureControlIsHidden("Control as 'HideShowOnStartup' is not hidden via rule at startup when rule evaluates false");
                maskedBoxEnableDisableValueChange.Text = "a@a.com";
                maskedBoxEnableDisableOnValueChange.EnsureControlIsEnabled("Rule does not get trigger on value change event making control as enable when rule evaluates true where control was disable via behavior at startup.");
                maskedBoxHideShowOnValueChange.EnsureControlIsVisible("Rule does not get trigger on value change event making control as visible when rule evaluates true where control was hidden via behavior at startup.");
                // "a@acom" has no dot after the "@" part. The test expects the rule to evaluate
                // false and return both value-change targets to disabled and hidden.
                maskedBoxEnableDisableValueChange.Text = "a@acom";
                maskedBoxEnableDisableOnValueChange.EnsureControlIsDisabled("Rule does not get trigger on value change event making control as disable when rule evaluates false.");
                maskedBoxHideShowOnValueChange.EnsureControlIsHidden("Rule does not get trigger on value change event making control as hidden when rule evaluates false.");
                maskedBoxEnableDisableValueChange.Text = "b@b.co";
                maskedBoxEnableDisableValueChange.Tabout();
                maskedBoxEnableDisableExit.EnsureControlIsDisabled("Rule does not get trigger on exit event making control as disable when rule evaluates false.");
                maskedBoxHideShowOnExit.EnsureControlIsHidden("Rule does not get trigger on exit event making control as hidden when rule evaluates false.");
                maskedBoxEnableDisableValueChange.Text = "b@b.com";
                maskedBoxEnableDisableValueChange.Tabout();
                maskedBoxEnableDisableExit.EnsureControlIsEnabled("Rule does not get trigger on exit event making control as enable when rule evaluates true.");
                maskedBoxHideShowOnExit.EnsureControlIsVisible("Rule does not get trigger on exit event making control as visible when rule evaluates true.");
            });
        }

        /// <summary>
        /// Checks designer and flow-data properties: static input, watermark, max length, enabled,
        /// disabled, hidden, visible and required from flow data, tab order, and raising the
        /// value-change event only on exit.
        /// </summary>
        [Test]
        public void OtherPropertyTestForEmailAddressValueType()
        {
            WebTestRunner.RunTest((driver) =>
            {
                var page = new RunFlowPage(driver, "74434d48-672d-11eb-9d0a-902b34b3f4ae");
                page.WaitForPortalSpinner();
                var maskedTextBoxFromStaticInput = page.GetComponentByID<MaskedTextBoxCompositeControl>("f6952ae2-b517-4e22-918e-d12ae8603dae");
                FrameworkUnitTestAssertion.Assert(maskedTextBoxFromStaticInput.IsLoaded, "Fail: MaskedTextBox with static input is not loaded on form.");
                var maskedTextBoxWithWatermark = page.GetComponentByID<MaskedTextBoxCompositeControl>("978106a8-4ba9-43d1-bb6e-f3f891827c3b");
                FrameworkUnitTestAssertion.Assert(maskedTextBoxWithWatermark.IsLoaded, "Fail: MaskedTextBox with watermark is not loaded on form.");
                var maskedTextBoxWithMaxLength = page.GetComponentByID<MaskedTextBoxCompositeControl>("e4b35e23-b72c-41b2-a68b-a97aeea11e4b");
                FrameworkUnitTestAssertion.Assert(maskedTextBoxWithMaxLength.IsLoaded, "Fail: MaskedTextBox with max length is not loaded on form.");
                var maskedTextBoxWithDisableProperty = page.GetComponentByID<MaskedTextBoxCompositeControl>("be183c90-4ef7-4797-bfaf-f6dc68affc92");
                FrameworkUnitTestAssertion.Assert(maskedTextBoxWithDisableProperty.IsLoaded, "Fail: MaskedTextBox as disabled from flow data is not loaded on form.");
                var maskedTextBoxWithEnableProperty = page.GetComponentByID<MaskedTextBoxCompositeControl>("49bf1b8f-e080-4dc5-80b9-6ed658dd8506");
                FrameworkUnitTestAssertion.Assert(maskedTextBoxWithEnableProperty.IsLoaded, "Fail: MaskedTextBox as enabled from flow data is not loaded on form.");
                // Unlike its neighbours, this box gets no IsLoaded assertion. It is only checked
                // later, through EnsureControlIsHidden.
                var maskedTextBoxWithHidePropertyOn = page.GetComponentByID<MaskedTextBoxCompositeControl>("722b6b1d-453e-405b-9768-b1cc1acc4bd5");
                var maskedTextBoxWithVisibilityOn = page.GetComponentByID<MaskedTextBoxCompositeControl>("c0db131a-329a-454a-b511-3c9c8948ed1d");
                FrameworkUnitTestAssertion.Assert(maskedTextBoxWithVisibilityOn.IsLoaded, "Fail: MaskedTextBox as visible from flow data is not loaded on form.");
                var maskedTextBoxWithRequiredPropertyOn = page.GetComponentByID<MaskedTextBoxCompositeControl>("3f27f313-70de-4446-b936-da7d4f3ec4aa");
                FrameworkUnitTestAssertion.Assert(maskedTextBoxWithRequiredPropertyOn.IsLoaded, "Fail: MaskedTextBox with get required from input data as true is not loaded on form.");
                var maskedTextBoxWithRequiredPropertyOff = page.GetComponentByID<MaskedTextBoxCompositeControl>("652771a8-402f-4d91-91c0-e7e55781dc03");
                FrameworkUnitTestAssertion.Assert(maskedTextBoxWithRequiredPropertyOff.IsLoaded, "Fail: MaskedTextBox with get required from input data as false is not loaded on form.");
                var buttonControl = page.GetComponentByID<ButtonCompositeControl>("7772744a-a4e5-45dd-810c-e66cc7b0930b");
                FrameworkUnitTestAssertion.Assert(buttonControl.IsLoaded, "Fail: Button control is not loaded on form.");
                var MaskedTextBoxWithOffValueChangeEventOnExit = page.GetComponentByID<MaskedTextBoxCompositeControl>("95f2ccce-8e75-4ccf-b14a-5d688859fbcf");
                FrameworkUnitTestAssertion.Assert(MaskedTextBoxWithOffValueChangeEventOnExit.IsLoaded, "Fail: MaskedTextBox as 'Raise Value Change Event Only On Exit as True' is not loaded on form.");
                var textBox = page.GetComponentByID<TextBoxCompositeControl>("a689261f-27cc-4c24-8535-220b4948255b");
                FrameworkUnitTestAssertion.Assert(textBox.IsLoaded, "Fail: TextBox is not loaded on form.");

                // If masked box with tab index 1 gets visible then moving using tab key should land us to Button control as in between we have masked text box with tab index 3 and 2
                FrameworkUnitTestAssertion.Assert(maskedTextBoxWithVisibilityOn.IsActiveWithWait(TimeSpan.FromSeconds(10)), "Fail: MaskedTextBoxCompositeControl with label text as 'VisibleFromFlowData' and tab index as 1 does not have focus on form load.");
                
                // Tabbing out from the box that has tab index 1 should move focus past the boxes
                // with indexes 2 and 3 and land on the button.
                maskedTextBoxWithVisibilityOn.Tabout();

                FrameworkUnitTestAssertion.Assert(buttonControl.IsActiveWithWait(TimeSpan.FromSeconds(10)), "Fail: Button with tab index 4 does not have focus when tabbing out from control whose index is 1 when in between we have disabled and hidden masked box with index as 2 and 3");

                // A second Tabout, this time from the button, should move focus to the box with
                // tab index 5.
                buttonControl.Tabout();

                // As button with tab index 4 has been tabbed out, masked box with tab index as 5 should get focus.
                FrameworkUnitTestAssertion.Assert(maskedTextBoxWithEnableProperty.IsActiveWithWait(TimeSpan.FromSeconds(10)), "Fail: MaskedTextBoxCompositeControl with tab index 5 and label text as 'EnableFromFlowData' does not get focus when tabbing out from the button control which has tab index as 4.");

                // The click comes after the tab-order checks, so the earlier focus assertions see
                // only keyboard navigation.
                buttonControl.Click();

                //Asserting Static Input Value on Masked Text Field
                maskedTextBoxFromStaticInput.AssertUntilTextMatch("admin@admin.com", 10, "Control does not show the static input provided at the form designer level on the Static Input box");

                //Asserting WaterMark
                FrameworkUnitTestAssertion.Assert(maskedTextBoxWithWatermark.GetTextInputAttribute("placeholder") == "WaterMark", "Invalid watermark on control, Expected value: 'WaterMark', but Getting: '"+ maskedTextBoxWithWatermark.GetTextInputAttribute("placeholder") +"'.");

                // Nine characters are typed, but only "12345" is expected to remain. These are the
                // first five, in line with the max length of 5 named in the failure message.
                maskedTextBoxWithMaxLength.Text = "123456789";
                maskedTextBoxWithMaxLength.AssertUntilTextMatch("12345", 10, "Control max length property not working. Max length provided as 5.");

                // Asserting User Control Property from Data Flow, Disable, Enable, Hide, Visible, Required
                maskedTextBoxWithDisableProperty.EnsureControlIsDisabled("DisabledFromFlowData property not working.");
                // This box already passed a focus check above. That shows an enabled box can take
                // focus as part of the tab sequence.
                maskedTextBoxWithEnableProperty.EnsureControlIsEnabled("EnabledFromFlowData property not working.");
                maskedTextBoxWithHidePropertyOn.EnsureControlIsHidden("HiddenFromFlowData property not working.");
                maskedTextBoxWithVisibilityOn.EnsureControlIsVisible("VisibleFromFlowData property not working.");
                // Only the "required" box fed true from flow data must show the message here. The
                // one fed false, on the next line, must show none, even though neither has been
                // typed into.
                maskedTextBoxWithRequiredPropertyOn.AssertHasValidationWithMessage("GetRequiredFromInputDataAsTrue required");
                maskedTextBoxWithRequiredPropertyOff.EnsureNoValidation();

                // This box raises its value-change event only on exit. Typing alone, with focus
                // still inside the box, must leave the linked text box empty.
                MaskedTextBoxWithOffValueChangeEventOnExit.Text = "a@a.com";
                // Expecting "" here proves no data flow has copied the value yet, before the
                // Tabout below.
                textBox.AssertUntilTextMatch("", 10, "Raise Value Change Event On Exit property is not working correctly. Text box gets value via DF even when masked text box does not focus");

                // Tabbing out is the exit event. Focus should move to the text box, and the
                // delayed value change should then fill it.
                MaskedTextBoxWithOffValueChangeEventOnExit.Tabout();
                // Called without a timeout, this relies on IsActiveWithWait's own default wait.
                FrameworkUnitTestAssertion.Assert(textBox.IsActiveWithWait(), "Fail: TextBox does not get focus when tabbing out from the masked text box.");

                // As Back End won't get value change event on exit as control focus is not on masked text box, text box gets value from Masked Text Box
                textBox.AssertUntilTextMatch("a@a.com", 10, "Raise Value Change Event On Exit property is not working correctly. Text box does not value via DF even when focus is not from the masked text box");
            });
        }
        
        /// <summary>
        /// Checks when the masked box's data flows run: at startup, on focus with auto-run, on
        /// exit, and on value change. One box's focus and text drive the others.
        /// </summary>
        [Test]
        public void DataFlowTestForCustomValueType()
        {
            WebTestRunner.RunTest((driver) =>
            {
                RunFlowPage page = new RunFlowPage(driver, "d809a352-678b-11eb-9d0a-902b34b3f4ae");
                page.WaitForPortalSpinner();
                var maskedTextBoxWhichDataFlowExecutes = page.GetComponentByID<MaskedTextBoxCompositeControl>("f6952ae2-b517-4e22-918e-d12ae8603dae");
                var maskedTextBoxWithDataFlowViaValueChange = page.GetComponentByID<MaskedTextBoxCompositeControl>("978106a8-4ba9-43d1-bb6e-f3f891827c3b");
                var maskedTextBoxWithDataFlowViaOnExit= page.GetComponentByID<MaskedTextBoxCompositeControl>("e4b35e23-b72c-41b2-a68b-a97aeea11e4b");
                var maskedTextBoxWithDataFlowAtStartup = page.GetComponentByID<MaskedTextBoxCompositeControl>("35829b4b-3ce0-41c8-9350-43c8d665f140");
                var maskedTextBoxWithDataFlowViaOnFocusAndAutoExecute = page.GetComponentByID<MaskedTextBoxCompositeControl>("7cb774c3-693c-4723-9237-b01fb7687ec4");
                var buttonControl = page.GetComponentByID<ButtonCompositeControl>("1d48911e-641e-439a-938e-4c62bd61a982");
                FrameworkUnitTestAssertion.Assert(maskedTextBoxWhichDataFlowExecutes.IsLoaded, "Fail: MaskedTextBox which triggers DataFlow is not loaded on form.");
                FrameworkUnitTestAssertion.Assert(maskedTextBoxWithDataFlowViaValueChange.IsLoaded, "Fail: MaskedTextBox which gets value via DataFlow which triggers by value change event is not loaded on form.");
                FrameworkUnitTestAssertion.Assert(maskedTextBoxWithDataFlowViaValueChange.IsLoaded, "Fail: MaskedTextBox which gets value via DataFlow which triggers by run on value change event is not loaded on form.");
                FrameworkUnitTestAssertion.Assert(maskedTextBoxWithDataFlowViaOnExit.IsLoaded, "Fail: MaskedTextBox which gets value via DataFlow which triggers by exit event is not loaded on form.");
                FrameworkUnitTestAssertion.Assert(maskedTextBoxWithDataFlowAtStartup.IsLoaded, "Fail: MaskedTextBox which gets value via DataFlow at startup is not loaded on form.");
                FrameworkUnitTestAssertion.Assert(maskedTextBoxWithDataFlowViaOnFocusAndAutoExecute.IsLoaded, "Fail: MaskedTextBox which gets value via auto run data flow is not loaded on form.");
                maskedTextBoxWithDataFlowAtStartup.AssertUntilTextMatch("admin@admin.com", 5, "Run At Startup data flow not working on Masked Text Box.");
                maskedTextBoxWithDataFlowViaOnFocusAndAutoExecute.AssertUntilTextMatch("admin@admin.com", 10, "AutoRun data flow not working on Masked Text Box.");
                maskedTextBoxWithDataFlowAtStartup.Text = "a@a.com";
                maskedTextBoxWithDataFlowAtStartup.Tabout();
                FrameworkUnitTestAssertion.Assert(maskedTextBoxWithDataFlowViaOnFocusAndAutoExecute.IsActiveWithWait(), "Fail: MaskedTextBox with label text as 'GetValue-Event-AutoRun' does not get active.");
                maskedTextBoxWithDataFlowAtStartup.AssertUntilTextMatch("a@a.com", 5, "Run At Startup data flow gets triggered on focus out event which is not expected");
                // Asserted before any exit from the trigger box: the exit-driven box must start
                // empty, so its later value can only come from the exit event.
                FrameworkUnitTestAssertion.Assert(maskedTextBoxWithDataFlowViaOnExit.Text == string.Empty, "Fail: MaskedTextBox value does not match on form load. Expected empty value but getting '" + maskedTextBoxWithDataFlowViaOnExit.Text + "'");
                maskedTextBoxWhichDataFlowExecutes.SetFocus();
                FrameworkUnitTestAssertion.Assert(maskedTextBoxWhichDataFlowExecutes.IsActiveWithWait(), "Fail: MaskedTextBox which triggers data flow does get active after setting focus on it.");
                maskedTextBoxWhichDataFlowExecutes.Tabout();
                maskedTextBoxWithDataFlowViaOnExit.AssertUntilTextMatch("admin@admin.com", 10, "Data flow not working when Trigger is Exit only.");
                // After that exit, the value-change-driven box must still be empty. Exit alone
                // must not run the value-change flow.
                FrameworkUnitTestAssertion.Assert(maskedTextBoxWithDataFlowViaValueChange.Text == string.Empty, "Fail: MaskedTextBox value does not match on form load. Form rules get executed on control focus out when rule trigger is set as control value change. Expected empty value but getting '" + maskedTextBoxWithDataFlowViaValueChange.Text + "'");
                maskedTextBoxWhichDataFlowExecutes.Text = "a@a.com";
                
                maskedTextBoxWithDataFlowViaValueChange.AssertUntilTextMatch("a@a.com", 10, "Data Flow - Trigger At Value Change not working on Masked Text Box.");
            });
        }
    }
}
