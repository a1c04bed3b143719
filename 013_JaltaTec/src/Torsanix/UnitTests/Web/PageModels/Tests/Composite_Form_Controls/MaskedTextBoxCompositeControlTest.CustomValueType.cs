/*
 * Drives live forms through a remote Selenium browser to check how a masked text box bound to a
 * custom value type reacts to outcome rules, key triggers, validation rules, visibility rules and
 * other properties. Each NUnit test hands a lambda to WebTestRunner.RunTest, which supplies the
 * RemoteWebDriver the lambda works with. The lambda opens a flow page by its ID, waits for the
 * portal spinner, then looks up controls by fixed ID strings. Tests check IsLoaded on controls,
 * then set text, tab out, press keys or click, and assert the expected rule effect within a wait.
 * Steps inside a test build on the state left by earlier steps, so their order matters.
 */
using JaltaTec.UnitTests;
namespace Torsanix.UnitTests.Web.PageModels.Tests.Composite_Form_Controls
{
    using JaltaTec.UnitTests.Web;
    using JaltaTec.UnitTests.Web.PageModels;
    using TorveNor.Utilities.FrameworkUnitTests;
    using NUnit.Framework;
    using OpenQA.Selenium.Interactions;
    using OpenQA.Selenium.Remote;
    using SeleniumExtras.WaitHelpers;
    using System;
using Decisions.UnitTests.Web.PageModels.Controls.Composite_Form_Controls;

    [FrameworkUnitTestCategory("Simple Form Controls")]
    [TestFixture]
    public partial class MaskedTextBoxCompositeControlTest : BaseUnitTest
    {
        #region Outcome Rule
        /// <summary>
        /// Checks that a masked text box can fire the form's outcome through its value change event
        /// and through its exit event. Both halves run on the same flow, and the second half starts
        /// only after the form has returned to its start.
        /// </summary>
        [Test]
        public void OutcomeRuleTestForCustomValueType()
        {
            WebTestRunner.RunTest((RemoteWebDriver driver) =>
            {
                // The one page model is kept for the whole test, so later lookups find controls on
                // whichever form the flow is showing at that moment.
                RunFlowPage flowPage = new RunFlowPage(driver, "d809a37a-678b-11eb-9d0a-902b34b3f4ae");
                // The spinner wait comes before any lookup, so the IsLoaded checks below do not
                // run against a form that is still loading.
                flowPage.WaitForPortalSpinner();

                //Value Change
                MaskedTextBoxCompositeControl maskedTextBoxValueChangeEvent = flowPage.GetComponentByID<MaskedTextBoxCompositeControl>("978106a8-4ba9-43d1-bb6e-f3f891827c3b");
                FrameworkUnitTestAssertion.Assert(maskedTextBoxValueChangeEvent.IsLoaded, "Fail: Advanced Masked Text Box which triggers rule on 'Value Change' event is not loaded on form");
                // Setting a valid address on the value change box is expected to fire the outcome
                // with no tab out. WaitForFormSubmit then lets the form move on before the back
                // button is looked up.
                maskedTextBoxValueChangeEvent.Text = "a@a.com";
                flowPage.WaitForFormSubmit();
                // The back button is looked up only after the submit wait, because it sits on the
                // form the outcome leads to. Its IsLoaded check is what shows the outcome fired.
                ButtonCompositeControl buttonBackToStart = flowPage.GetComponentByID<ButtonCompositeControl>("fe6f9fd4-605e-4cf9-bfeb-2f5502778945");
                FrameworkUnitTestAssertion.Assert(buttonBackToStart.IsLoaded, "Fail: Back Button is not loaded on the form. Outcome rule does not trigger via value change event.");
                // Clicking back returns to the start form, which the second half needs, because
                // the exit event box is looked up on that form.
                buttonBackToStart.Click();

                //Exit Event
                flowPage.WaitForFormSubmit();
                // The exit event box is a different control from the value change box used above.
                // It is found only after the return submit has finished.
                MaskedTextBoxCompositeControl maskedTextBoxExitEvent = flowPage.GetComponentByID<MaskedTextBoxCompositeControl>("e4b35e23-b72c-41b2-a68b-a97aeea11e4b");
                FrameworkUnitTestAssertion.Assert(maskedTextBoxExitEvent.IsLoaded, "Fail: Advanced Masked Text Box which triggers rule on 'Exit' event is not loaded on form");
                // Unlike the first half, the text alone is not what this step checks. Tabout
                // raises the exit event that the rule is wired to.
                maskedTextBoxExitEvent.Text = "admin@admin.com";
                maskedTextBoxExitEvent.Tabout();
                flowPage.WaitForFormSubmit();
                buttonBackToStart = flowPage.GetComponentByID<ButtonCompositeControl>("fe6f9fd4-605e-4cf9-bfeb-2f5502778945"); // Back button id same for flow page. But in controls designer it may be different. Then obviously we need to create new  object.
                // The same IsLoaded check as in the first half now shows that the exit event fired
                // the outcome.
                FrameworkUnitTestAssertion.Assert(buttonBackToStart.IsLoaded, "Fail: Back Button is not loaded on the form. Outcome rule does not trigger via value change event.");
            }, null, false);
        }
        #endregion Outcome Rule

        #region Key Triggers
        /// <summary>
        /// Checks four key triggers on one masked text box. F moves focus to the text box, T fires
        /// an action that makes the text box show its required message, P runs a data flow that
        /// writes Hello into the text box, and V runs a validation that shows "Value should be
        /// admin".
        /// </summary>
        [Test]
        public void KeyTriggersTestForCustomValueType()
        {
            WebTestRunner.RunTest((RemoteWebDriver driver) =>
            {
                RunFlowPage flowPage = new RunFlowPage(driver, "d809a34f-678b-11eb-9d0a-902b34b3f4ae");
                flowPage.WaitForPortalSpinner();
                // The masked text box, text box and button are all looked up at the start, because
                // every key check acts on this same form.
                MaskedTextBoxCompositeControl maskedTextBox = flowPage.GetComponentByID<MaskedTextBoxCompositeControl>("f6952ae2-b517-4e22-918e-d12ae8603dae");
                TextBoxCompositeControl textBox = flowPage.GetComponentByID<TextBoxCompositeControl>("bcaa1fdc-3ffa-46c2-abbe-88195899309c");
                ButtonCompositeControl buttonCompositeControl = flowPage.GetComponentByID<ButtonCompositeControl>("7772744a-a4e5-45dd-810c-e66cc7b0930b");

                FrameworkUnitTestAssertion.Assert(maskedTextBox.IsLoaded, "Fail: MaskedTextBox which with key triggers is not loaded on form.");
                FrameworkUnitTestAssertion.Assert(textBox.IsLoaded, "Fail: TextBoxCompositeControl as 'TextBox' is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(buttonCompositeControl.IsLoaded, "Fail: ButtonCompositeControl as 'Button' is not loaded on the form");

                // Focus must be on the masked text box before each key, since AppendText sends the
                // key to it.
                maskedTextBox.SetFocus();
                FrameworkUnitTestAssertion.Assert(maskedTextBox.IsActiveWithWait(), "Fail: MaskedTextBoxCompositeControl does not get focus.");
                maskedTextBox.AppendText("F");
                // Passing shows the F trigger ran, since focus has left the masked text box and is
                // now on the text box.
                FrameworkUnitTestAssertion.Assert(textBox.IsActiveWithWait(), "Fail: Key Trigger as GoToControl does not work. TextBox does not have focus.");
                // Focus is put back and checked before every later key, so each trigger starts
                // from the same state whatever the previous one did to focus.
                maskedTextBox.SetFocus();
                FrameworkUnitTestAssertion.Assert(maskedTextBox.IsActiveWithWait(), "Fail: MaskedTextBoxCompositeControl does not get focus.");

                maskedTextBox.AppendText("T");
                // HasValidationWithMessage polls for up to ten seconds. The required message on
                // the text box is the sign that the T trigger's action ran.
                FrameworkUnitTestAssertion.Assert(textBox.HasValidationWithMessage("'TextBox' must be specified", TimeSpan.FromSeconds(10)), "Fail: Key Trigger as Trigger Action  does not get trigger.");
                maskedTextBox.SetFocus();
                FrameworkUnitTestAssertion.Assert(maskedTextBox.IsActiveWithWait(), "Fail: MaskedTextBoxCompositeControl does not get focus.");

                maskedTextBox.AppendText("P");
                // Hello showing in the text box within the wait is the sign that the data flow run
                // by the P trigger has finished.
                textBox.AssertUntilTextMatch("Hello", 10, "Key Trigger as Run Data Flow does not get trigger data flow when focusing on control and pressing 'P' key");
                maskedTextBox.SetFocus();
                FrameworkUnitTestAssertion.Assert(maskedTextBox.IsActiveWithWait(), "Fail: MaskedTextBoxCompositeControl does not get focus.");

                maskedTextBox.AppendText("V");
                // The message checked for V differs from the one checked for T, so this assertion
                // tells the two triggers apart.
                FrameworkUnitTestAssertion.Assert(textBox.HasValidationWithMessage("Value should be admin", TimeSpan.FromSeconds(10)), "Fail: Key Trigger as Run Validation does not get trigger.");
            }, null, false);
        }
        #endregion

        #region Validation Rule
        [Test]
        public void ValidationRuleTestForCustomValueType()
        {
            WebTestRunner.RunTest((RemoteWebDriver driver) =>
            {
                RunFlowPage flowPage = new RunFlowPage(driver, "d809a3a8-678b-11eb-9d0a-902b34b3f4ae");
                flowPage.WaitForPortalSpinner();

                MaskedTextBoxCompositeControl maskedTextBoxStartup = flowPage.GetComponentByID<MaskedTextBoxCompositeControl>("f6952ae2-b517-4e22-918e-d12ae8603dae");
                // These masked text boxes each show the same "In Valid Format" message from a rule
                // run on a different event. The steps below act on them one at a time.
                MaskedTextBoxCompositeControl maskedTextBoxAll = flowPage.GetComponentByID<MaskedTextBoxCompositeControl>("7d001f6b-b9b1-4101-94cd-d275430abe2c");
                MaskedTextBoxCompositeControl maskedTextBoxValueChange = flowPage.GetComponentByID<MaskedTextBoxCompositeControl>("978106a8-4ba9-43d1-bb6e-f3f891827c3b");
                MaskedTextBoxCompositeControl maskedTextBoxExit = flowPage.GetComponentByID<MaskedTextBoxCompositeControl>("bfb23952-e79f-4bf9-9aa3-6f3ead5b026c");
                MaskedTextBoxCompositeControl maskedTextBoxStartupValueChangeExit = flowPage.GetComponentByID<MaskedTextBoxCompositeControl>("e4b35e23-b72c-41b2-a68b-a97aeea11e4b");
                ButtonCompositeControl button = flowPage.GetComponentByID<ButtonCompositeControl>("7772744a-a4e5-45dd-810c-e66cc7b0930b");

                FrameworkUnitTestAssertion.Assert(maskedTextBoxStartup.IsLoaded, "Fail: MaskedTextBox which triggers rule on startup is not loaded on form.");
                FrameworkUnitTestAssertion.Assert(maskedTextBoxAll.IsLoaded, "Fail: MaskedTextBox which triggers rule on all outcome is not loaded on form");
                FrameworkUnitTestAssertion.Assert(maskedTextBoxValueChange.IsLoaded, "Fail: MaskedTextBox which triggers rule on value change is not loaded on form");
                FrameworkUnitTestAssertion.Assert(maskedTextBoxStartupValueChangeExit.IsLoaded, "Fail: MaskedTextBox which triggers rule on exit event is not loaded on form");
                FrameworkUnitTestAssertion.Assert(button.IsLoaded, "Fail: Button control is not loaded on form.");

                //Ensure no validation is present on form.
                maskedTextBoxValueChange.EnsureNoValidation();
                // These three clean checks run before any typing, so any message seen later can
                // only come from the event a step raises.
                maskedTextBoxStartupValueChangeExit.EnsureNoValidation();
                maskedTextBoxAll.EnsureNoValidation();

                //There should be initial validation
                FrameworkUnitTestAssertion.Assert(maskedTextBoxStartup.HasValidationWithMessage("In Valid Format", TimeSpan.FromSeconds(10)), "Fail: Validation rule does not get trigger on startup. Fatal validation is not shown on the control when rule evaluates false.");

                //Validation on Exit
                maskedTextBoxStartupValueChangeExit.Text = "admin.com";
                // Tabout after the text raises the exit event this step checks. "admin.com" has no
                // @, and the rule is expected to reject it with "In Valid Format".
                maskedTextBoxStartupValueChangeExit.Tabout();
                FrameworkUnitTestAssertion.Assert(maskedTextBoxStartupValueChangeExit.HasValidationWithMessage("In Valid Format", TimeSpan.FromSeconds(10)), "Fail: Validation rule does not trigger via exit event. Validation is not shown on the control when rule evaluates false.");
                maskedTextBoxStartupValueChangeExit.Text = "a@a.com";
                maskedTextBoxStartupValueChangeExit.Tabout();
                FrameworkUnitTestAssertion.Assert(maskedTextBoxStartupValueChangeExit.WaitUntilAllValidationsGone(), "Fail: Validation rule does not trigger via exit event. Validation should get hide when rule evaluates true.");

                //Validation On Change
                maskedTextBoxValueChange.Text = "a@a";
                // On the value change box, the message is expected as soon as "a@a" is set, with
                // no Tabout.
                FrameworkUnitTestAssertion.Assert(maskedTextBoxValueChange.HasValidationWithMessage("In Valid Format", TimeSpan.FromSeconds(10)), "Fail: Validation rule does not trigger via value change event. Validation is not shown on the control when rule evaluates false.");
                maskedTextBoxExit.Text = "a@a.co";
                maskedTextBoxExit.AssertHasWarningValidationWithMessage("In Valid Format");
                FrameworkUnitTestAssertion.Assert(maskedTextBoxExit.HasWarningValidations(), "Fail: Label or border color for the warning validation does not match. OR Waning validation is not shown on the control.");
                maskedTextBoxValueChange.Text = "a@a.com";
                FrameworkUnitTestAssertion.Assert(maskedTextBoxValueChange.WaitUntilAllValidationsGone(), "Fail: Validation rule does not trigger via value change event. Validation should get hide when rule evaluates true.");

                //On Outcome step
                maskedTextBoxExit.Text = "a@a.com";
                maskedTextBoxExit.EnsureNoValidation();
                // The startup message is checked again after the other boxes have changed, to show
                // it is still shown up to the outcome step.
                FrameworkUnitTestAssertion.Assert(maskedTextBoxStartup.HasValidationWithMessage("In Valid Format", TimeSpan.FromSeconds(10)), "Fail: Validation rule trigger on startup gets hide after sometime.");

                // The click takes the outcome path. That is the step expected to bring up the
                // message on the all-outcomes box, which was checked clean at the start.
                button.Click();
                FrameworkUnitTestAssertion.Assert(maskedTextBoxAll.HasValidationWithMessage("In Valid Format", TimeSpan.FromSeconds(10)), "Fail: Validation rule does not trigger via outcome path. Fatal validation is not shown on the control  when rule evaluates false.");

                //Ensure No Validation
                maskedTextBoxValueChange.EnsureNoValidation();
            }, null, false);
        }
        #endregion

        #region Visibility Rule
        [Test]
        public void VisibilityRuleForCustomValueType()
        {
            WebTestRunner.RunTest((RemoteWebDriver driver) =>
            {
                RunFlowPage flowPage = new RunFlowPage(driver, "d809a356-678b-11eb-9d0a-902b34b3f4ae");
                flowPage.WaitForPortalSpinner();

                // textControlForValueChange is the only box typed into in this test. Every other
                // box here is only checked for its enabled, disabled, hidden or visible state.
                MaskedTextBoxCompositeControl textControlForValueChange = flowPage.GetComponentByID<MaskedTextBoxCompositeControl>("f6952ae2-b517-4e22-918e-d12ae8603dae");
                MaskedTextBoxCompositeControl textControlStartUpAndValueChangeHideShow = flowPage.GetComponentByID<MaskedTextBoxCompositeControl>("283c4fef-faff-46e1-8347-eceda15392d2");
                MaskedTextBoxCompositeControl textControlStartUpAndValueChangeEnableDisable = flowPage.GetComponentByID<MaskedTextBoxCompositeControl>("978106a8-4ba9-43d1-bb6e-f3f891827c3b");
                MaskedTextBoxCompositeControl textControlExit = flowPage.GetComponentByID<MaskedTextBoxCompositeControl>("e4b35e23-b72c-41b2-a68b-a97aeea11e4b");
                ButtonCompositeControl button = flowPage.GetComponentByID<ButtonCompositeControl>("7772744a-a4e5-45dd-810c-e66cc7b0930b");
                MaskedTextBoxCompositeControl initiallyHideMaskedTextBox = flowPage.GetComponentByID<MaskedTextBoxCompositeControl>("8aa888be-4f3a-4c9f-8835-7553aa21bcb4");
                MaskedTextBoxCompositeControl initiallyDisableMaskedTextBox = flowPage.GetComponentByID<MaskedTextBoxCompositeControl>("3e6f840a-cf97-42e7-9f71-793b370509dc");
                MaskedTextBoxCompositeControl initiallyShowMaskedTextBox = flowPage.GetComponentByID<MaskedTextBoxCompositeControl>("066591c9-6cb9-440f-a3d0-92a2d9a1e460");

                FrameworkUnitTestAssertion.Assert(textControlStartUpAndValueChangeEnableDisable.IsLoaded, "Fail: MaskedTextBox as 'EnableDisableOnValueChange And InitiallyDisable' is not loaded on form.");
                FrameworkUnitTestAssertion.Assert(textControlStartUpAndValueChangeHideShow.IsLoaded, "Fail: MaskedTextBox as 'EnableDisableOnStartup' is not loaded on form");
                FrameworkUnitTestAssertion.Assert(textControlExit.IsLoaded, "Fail: MaskedTextBox 'EnableDisableOnExit' is not loaded on form");
                FrameworkUnitTestAssertion.Assert(button.IsLoaded, "Fail: Button control is not loaded on form.");

                //Initial startup assertion.
                textControlStartUpAndValueChangeEnableDisable.EnsureControlIsDisabled("Control as 'onValueChangeEnableDisable' is not disabled via behavior");
                // Startup state is checked before any typing. The value change targets start
                // disabled or hidden, the exit targets start enabled or visible, and the startup
                // rule targets start disabled or hidden because their rule is false on load.
                initiallyDisableMaskedTextBox.EnsureControlIsHidden("Control as 'onValueChangeHideShow' is not hidden via behavior");
                textControlExit.EnsureControlIsEnabled("Control as 'EnableDisableOnExit' is not enabled via behavior");
                initiallyShowMaskedTextBox.EnsureControlIsVisible("Control 'HideShowOnExit' is not visible via behavior");
                textControlStartUpAndValueChangeHideShow.EnsureControlIsDisabled("Control as 'EnableDisableOnStartup' is not disabled via rule at startup when rule evaluates false");
                initiallyHideMaskedTextBox.EnsureControlIsHidden("Control as 'HideShowOnStartup' is not hidden via rule at startup when rule evaluates false");

                //Startup and value change rule evaluates false on page load. Control should be disabled and hidden.
                textControlForValueChange.Text = "a@a.com";
                textControlStartUpAndValueChangeEnableDisable.EnsureControlIsEnabled("Rule does not get trigger on value change event making control as enable when rule evaluates true where control was disable via behavior at startup.");
                initiallyDisableMaskedTextBox.EnsureControlIsVisible("Rule does not get trigger on value change event making control as visible when rule evaluates true where control was hidden via behavior at startup.");
                // "a@acom" lacks the dot and flips them back, so both directions of the value
                // change rule are covered.
                textControlForValueChange.Text = "a@acom";
                textControlStartUpAndValueChangeEnableDisable.EnsureControlIsDisabled("Rule does not get trigger on value change event making control as disable when rule evaluates false.");
                initiallyDisableMaskedTextBox.EnsureControlIsHidden("Rule does not get trigger on value change event making control as hidden when rule evaluates false.");

                textControlForValueChange.Text = "b@b.co";
                textControlForValueChange.Tabout();
                textControlExit.EnsureControlIsDisabled("Rule does not get trigger on exit event making control as disable when rule evaluates false.");
                initiallyShowMaskedTextBox.EnsureControlIsHidden("Rule does not get trigger on exit event making control as hidden when rule evaluates false.");
                textControlForValueChange.Text = "b@b.com";
                textControlForValueChange.Tabout();
                textControlExit.EnsureControlIsEnabled("Rule does not get trigger on exit event making control as enable when rule evaluates true.");
                initiallyShowMaskedTextBox.EnsureControlIsVisible("Rule does not get trigger on exit event making control as visible when rule evaluates true.");
            }, null, false);
        }
        #endregion Visibility

        #region Other Property
        /// <summary>
        /// Checks several settings: static input, watermark, max length, enabled, disabled, hidden
        /// and visible state from flow data, and required from input data. It also checks tab order
        /// and the option that raises value change only on exit.
        /// </summary>
        [Test]
        public void OtherPropertyTestForCustomValueType()
        {
            WebTestRunner.RunTest((RemoteWebDriver driver) =>
            {
                // Each control looked up below carries one of the settings under test, so each
                // assertion isolates one setting.
                RunFlowPage flowPage = new RunFlowPage(driver, "d2120f60-678b-11eb-9d0a-902b34b3f4ae");
                flowPage.WaitForPortalSpinner();

                MaskedTextBoxCompositeControl staticInputMaskedTextBox = flowPage.GetComponentByID<MaskedTextBoxCompositeControl>("f6952ae2-b517-4e22-918e-d12ae8603dae");
                FrameworkUnitTestAssertion.Assert(staticInputMaskedTextBox.IsLoaded, "Fail: MaskedTextBox with static input is not loaded on form.");

                MaskedTextBoxCompositeControl maxtxtWatermarkMaskedTextBox = flowPage.GetComponentByID<MaskedTextBoxCompositeControl>("978106a8-4ba9-43d1-bb6e-f3f891827c3b");
                FrameworkUnitTestAssertion.Assert(maxtxtWatermarkMaskedTextBox.IsLoaded, "Fail: MaskedTextBox with watermark is not loaded on form.");

                MaskedTextBoxCompositeControl maxLengthMaskedTextBox = flowPage.GetComponentByID<MaskedTextBoxCompositeControl>("e4b35e23-b72c-41b2-a68b-a97aeea11e4b");
                FrameworkUnitTestAssertion.Assert(maxLengthMaskedTextBox.IsLoaded, "Fail: MaskedTextBox with max length is not loaded on form.");

                MaskedTextBoxCompositeControl disabledFromDataMasketxtBox = flowPage.GetComponentByID<MaskedTextBoxCompositeControl>("be183c90-4ef7-4797-bfaf-f6dc68affc92");
                FrameworkUnitTestAssertion.Assert(disabledFromDataMasketxtBox.IsLoaded, "Fail: MaskedTextBox as disabled from flow data is not loaded on form.");

                MaskedTextBoxCompositeControl enabledFromDataMasketxtBox = flowPage.GetComponentByID<MaskedTextBoxCompositeControl>("49bf1b8f-e080-4dc5-80b9-6ed658dd8506");
                FrameworkUnitTestAssertion.Assert(enabledFromDataMasketxtBox.IsLoaded, "Fail: MaskedTextBox as enabled from flow data is not loaded on form.");

                MaskedTextBoxCompositeControl hiddenFromDataMasketxtBox = flowPage.GetComponentByID<MaskedTextBoxCompositeControl>("722b6b1d-453e-405b-9768-b1cc1acc4bd5");
                MaskedTextBoxCompositeControl visibleFromDataMasketxtBox = flowPage.GetComponentByID<MaskedTextBoxCompositeControl>("c0db131a-329a-454a-b511-3c9c8948ed1d");
                FrameworkUnitTestAssertion.Assert(visibleFromDataMasketxtBox.IsLoaded, "Fail: MaskedTextBox as visible from flow data is not loaded on form.");

                MaskedTextBoxCompositeControl getRequiredFromDataMasketxtBox = flowPage.GetComponentByID<MaskedTextBoxCompositeControl>("3f27f313-70de-4446-b936-da7d4f3ec4aa");
                FrameworkUnitTestAssertion.Assert(getRequiredFromDataMasketxtBox.IsLoaded, "Fail: MaskedTextBox with get required from input data as true is not loaded on form.");

                MaskedTextBoxCompositeControl NotRequiredFromDataMasketxtBox = flowPage.GetComponentByID<MaskedTextBoxCompositeControl>("652771a8-402f-4d91-91c0-e7e55781dc03");
                FrameworkUnitTestAssertion.Assert(NotRequiredFromDataMasketxtBox.IsLoaded, "Fail: MaskedTextBox with get required from input data as false is not loaded on form.");

                // Button Controls
                ButtonCompositeControl button = flowPage.GetComponentByID<ButtonCompositeControl>("7772744a-a4e5-45dd-810c-e66cc7b0930b");
                // The button takes part in the tab order checks and is clicked before the property
                // checks run.
                FrameworkUnitTestAssertion.Assert(button.IsLoaded, "Fail: Button control is not loaded on form.");

                //Exit Event
                MaskedTextBoxCompositeControl maskedTextBoxExitEvent = flowPage.GetComponentByID<MaskedTextBoxCompositeControl>("95f2ccce-8e75-4ccf-b14a-5d688859fbcf");
                FrameworkUnitTestAssertion.Assert(maskedTextBoxExitEvent.IsLoaded, "Fail: MaskedTextBox as 'Raise Value Change Event Only On Exit as True' is not loaded on form.");

                // This text box is filled by a data flow from the exit-only box, so its content
                // shows whether that box has raised its value change yet.
                TextBoxCompositeControl textBoxExitEventAssertion = flowPage.GetComponentByID<TextBoxCompositeControl>("a689261f-27cc-4c24-8535-220b4948255b");
                FrameworkUnitTestAssertion.Assert(textBoxExitEventAssertion.IsLoaded, "Fail: TextBox is not loaded on form.");

                // The box labelled VisibleFromFlowData is expected to hold focus when the form
                // loads, as first in the tab order. This check must come before any step that
                // moves focus.
                FrameworkUnitTestAssertion.Assert(visibleFromDataMasketxtBox.IsActiveWithWait(TimeSpan.FromSeconds(10)), "Fail: MaskedTextBoxCompositeControl with label text as 'VisibleFromFlowData' and tab index as 1 does not have focus on form load.");
                // Tabbing out is expected to skip the disabled and hidden boxes that sit between
                // it and the button, so focus lands on the button.
                visibleFromDataMasketxtBox.Tabout();
                FrameworkUnitTestAssertion.Assert(button.IsActiveWithWait(TimeSpan.FromSeconds(10)), "Fail: Button with tab index 4 does not have focus when tabbing out from control whose index is 1 when in between we have disabled and hidden masked box with index as 2 and 3");
                // A further Tabout from the button moves focus to the box enabled from flow data,
                // which is next in the tab order.
                button.Tabout();
                FrameworkUnitTestAssertion.Assert(enabledFromDataMasketxtBox.IsActiveWithWait(TimeSpan.FromSeconds(10)), "Fail: MaskedTextBoxCompositeControl with tab index 5 and label text as 'EnableFromFlowData' does not get focus when tabbing out from the button control which has tab index as 4.");

                // Work after tabout work else tabout fails
                button.Click();
                // The static input set in the form designer must appear as this box's text within
                // the wait.
                staticInputMaskedTextBox.AssertUntilTextMatch("admin@admin.com", 10, "Control does not show the static input provided at the form designer level on the Static Input box");
                // The watermark is read as the input's placeholder attribute and compared with
                // "WaterMark". It is read a second time only to build the failure message.
                FrameworkUnitTestAssertion.Assert(maxtxtWatermarkMaskedTextBox.GetTextInputAttribute("placeholder") == "WaterMark", "Invalid watermark on control, Expected value: 'WaterMark', but Getting: '" + maxtxtWatermarkMaskedTextBox.GetTextInputAttribute("placeholder") + "'.");
                // Nine digits are typed into a box whose max length is 5, so only "12345" is
                // expected to remain.
                maxLengthMaskedTextBox.Text = "123456789";
                maxLengthMaskedTextBox.AssertUntilTextMatch("12345", 10, "Control max length property not working. Max length provided as 5.");
                // These four checks confirm that the enabled, disabled, hidden and visible states
                // are taken from flow data.
                disabledFromDataMasketxtBox.EnsureControlIsDisabled("DisabledFromFlowData property not working.");
                enabledFromDataMasketxtBox.EnsureControlIsEnabled("EnabledFromFlowData property not working.");
                hiddenFromDataMasketxtBox.EnsureControlIsHidden("HiddenFromFlowData property not working.");
                visibleFromDataMasketxtBox.EnsureControlIsVisible("VisibleFromFlowData property not working.");
                // With required from input data set to true, the box must show its required
                // message without any typing. The box with it set to false must show no
                // validation.
                getRequiredFromDataMasketxtBox.AssertHasValidationWithMessage("GetRequiredFromInputDataAsTrue required");
                NotRequiredFromDataMasketxtBox.EnsureNoValidation();

                maskedTextBoxExitEvent.Text = "a@a.com";
                textBoxExitEventAssertion.AssertUntilTextMatch(string.Empty, 10, "Raise Value Change Event On Exit property is not working correctly. Text box gets value via DF even when masked text box does not focus");
                maskedTextBoxExitEvent.Tabout();
                FrameworkUnitTestAssertion.Assert(textBoxExitEventAssertion.IsActiveWithWait(), "Fail: TextBox does not get focus when tabbing out from the masked text box.");
                textBoxExitEventAssertion.AssertUntilTextMatch("a@a.com", 10, "Raise Value Change Event On Exit property is not working correctly. Text box does not value via DF even when focus is not from the masked text box");
            }, null, false);
        }
        #endregion Other Property
    }
}
