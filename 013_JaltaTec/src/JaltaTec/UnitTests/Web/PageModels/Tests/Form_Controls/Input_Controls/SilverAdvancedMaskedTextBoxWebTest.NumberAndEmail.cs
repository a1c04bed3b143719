/*
 * Drives a live form through a web driver to check how rules and data flows attached to masked
 * text boxes react to startup, value-change, run-on-value-change and exit (tab-out) triggers, for
 * number and e-mail values. Each test hands a lambda to WebTestRunner.RunTest, opens a RunFlowPage
 * for one flow id, then looks up its controls by component id. The tests depend on call order:
 * setting Text fires value-change triggers, while Tabout fires exit triggers. Most checks go
 * through wait helpers, because rule results reach the page some time after the input that causes
 * them. The tests share no state; each one builds its own page and controls.
 */
using System;
using System.Linq;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Form_Controls.Input_Controls
{
    public partial class SilverAdvancedMaskedTextBoxWebTest : BaseUnitTest
    {
        /// <summary>
        /// Types "8", then "1", into one box and checks that rules on eight other boxes show, hide,
        /// enable and disable them. The steps pair up: typing switches the value-change targets,
        /// and a later Tabout switches the exit targets. A run ends with every rule target back in
        /// its false-side state.
        /// </summary>
        [Test]
        public void VisibilityRuleTestForNumberValueType()
        {
            // The driver passed to this lambda is the only link to the browser, and every page
            // object below is built from it.
            WebTestRunner.RunTest(driver =>
            {
                // The flow id picks which form opens, and the component ids below look up controls
                // on that form.
                RunFlowPage _page = new RunFlowPage(driver, "ba57c3a4-ae86-11e7-9c07-902b34b3f4ae");

                SilverAdvancedMaskedTextBox _typingBox = _page.GetComponentByID<SilverAdvancedMaskedTextBox>("57065d32-1301-4e03-b936-8efc742feeaa");

                // The typing box is checked first, because every later state change depends on
                // typing into it.
                FrameworkUnitTestAssertion.Assert(
                    _typingBox.IsLoaded,
                    "Fail: MaskedTextBox which triggers different rules is not loaded on form.");

                SilverAdvancedMaskedTextBox _onlyVisibleAtStartUpBox = _page.GetComponentByID<SilverAdvancedMaskedTextBox>("48a5cc34-de53-42f0-bd71-977f586c6b83");

                SilverAdvancedMaskedTextBox _onlyEnableAtStartUpBox = _page.GetComponentByID<SilverAdvancedMaskedTextBox>("230d749d-1733-4589-bba0-c1d4e4ba5b21");

                SilverAdvancedMaskedTextBox _byValueChangeEnableBox = _page.GetComponentByID<SilverAdvancedMaskedTextBox>("eb94988a-75a6-4cba-9e82-912991d743f6");

                SilverAdvancedMaskedTextBox _byValueChangeDisableBox = _page.GetComponentByID<SilverAdvancedMaskedTextBox>("8764eced-1b52-4488-a94c-fb3e39821f39");

                SilverAdvancedMaskedTextBox _byValueChangeVisibleBox = _page.GetComponentByID<SilverAdvancedMaskedTextBox>("4a32e5ed-fac3-4ef2-b140-f144e693bfb6");

                SilverAdvancedMaskedTextBox _byValueChangeHiddenBox = _page.GetComponentByID<SilverAdvancedMaskedTextBox>("72c14fec-5910-4dd9-99e6-d770085d4ca2");

                SilverAdvancedMaskedTextBox _byRunOnValueChangeVisibleBox = _page.GetComponentByID<SilverAdvancedMaskedTextBox>("a655a551-680f-4402-99a8-4739d29be936");

                SilverAdvancedMaskedTextBox _byRunOnValueChangeHiddenBox = _page.GetComponentByID<SilverAdvancedMaskedTextBox>("719acea7-60f2-4a83-a51a-9b2f379728f8");

                // These two checks run before any input, so they test what the rules produced at
                // startup. No timeout is passed here, so the wait helpers' own default applies.
                FrameworkUnitTestAssertion.Assert(
                    _byValueChangeHiddenBox.IsHiddenWithWait(),
                    "Masked Text Box is expected to hidden when Run rule at start up is true");

                FrameworkUnitTestAssertion.Assert(
                    _onlyVisibleAtStartUpBox.IsDisabledWithWait(),
                    "Masked Text Box is expected to be disabled when Run rule at start up is true");

                // "8" is the value the rules below treat as true. Setting Text alone fires the
                // value-change and run-on-value-change rules, without focus leaving the box.
                _typingBox.Text = "8";

                // The first check allows 5 seconds and the rest allow 10, which gives slower rule
                // round-trips time to reach the page.
                FrameworkUnitTestAssertion.Assert(
                    _byValueChangeVisibleBox.IsVisibleWithWait(TimeSpan.FromSeconds(5)),
                    "Masked Text Box is expected to get visible when rule gets trigger on value change, but it is hidden.");

                FrameworkUnitTestAssertion.Assert(
                    _onlyVisibleAtStartUpBox.IsEnabledWithWait(TimeSpan.FromSeconds(5)),
                    "Masked Text Box is expected to get enable when rule gets trigger on value change, but it is disabled");

                FrameworkUnitTestAssertion.Assert(
                    _byRunOnValueChangeVisibleBox.IsVisibleWithWait(TimeSpan.FromSeconds(10)),
                    "Masked Text Box is expected to get visible when rule run on value change, but it is hidden.");

                FrameworkUnitTestAssertion.Assert(
                    _byValueChangeEnableBox.IsEnabledWithWait(TimeSpan.FromSeconds(10)),
                    "Masked Text Box is expected to get enable when rule run on value change, but it is disabled");

                // This box starts hidden and must turn visible once "8" is typed, so the check
                // covers a change away from the startup state.
                FrameworkUnitTestAssertion.Assert(
                    _byRunOnValueChangeHiddenBox.IsVisibleWithWait(TimeSpan.FromSeconds(10)),
                    "Initially  hidden Masked Text Box is expected to get visible when rule gets trigger on value change, but it is hidden.");

                FrameworkUnitTestAssertion.Assert(
                    _byValueChangeDisableBox.IsEnabledWithWait(TimeSpan.FromSeconds(10)),
                    "Initially disabled Masked Text Box is expected to get enable when rule gets trigger on value change, but it is disabled");

                // Focus leaves the box here, which fires the exit-triggered rules. The code
                // expects _byValueChangeHiddenBox and _onlyEnableAtStartUpBox to change only after
                // this step, not after the typing above.
                _typingBox.Tabout();

                FrameworkUnitTestAssertion.Assert(
                    _byValueChangeHiddenBox.IsVisibleWithWait(TimeSpan.FromSeconds(10)),
                    "Masked Text Box is expected to get visible when rule gets trigger on exit/focus-out, but it is hidden.");

                FrameworkUnitTestAssertion.Assert(
                    _onlyEnableAtStartUpBox.IsEnabledWithWait(TimeSpan.FromSeconds(10)),
                    "Masked Text Box is expected to get enable when rule gets trigger on exit/focus-out, but it is disabled");

                // "1" makes the same rules evaluate false, so each target checked after "8" must
                // return to its opposite state.
                _typingBox.Text = "1";

                FrameworkUnitTestAssertion.Assert(
                   _byValueChangeVisibleBox.IsHiddenWithWait(TimeSpan.FromSeconds(10)),
                    "Masked Text Box is expected to get hidden when rule gets trigger on value change and evaluates as false, but it is visible.");

                FrameworkUnitTestAssertion.Assert(
                    _onlyVisibleAtStartUpBox.IsDisabledWithWait(TimeSpan.FromSeconds(10)),
                    "Masked Text Box is expected to get disabled when rule gets trigger on value change and evaluates as false, but it is enable");

                FrameworkUnitTestAssertion.Assert(
                   _byRunOnValueChangeVisibleBox.IsHiddenWithWait(TimeSpan.FromSeconds(10)),
                    "Masked Text Box is expected to get hidden when rule run on value change and evaluates as false, but it is visible.");

                FrameworkUnitTestAssertion.Assert(
                    _byValueChangeEnableBox.IsDisabledWithWait(TimeSpan.FromSeconds(10)),
                    "Masked Text Box is expected to get disabled when rule run on value change and evaluates as false, but it is enable");

                FrameworkUnitTestAssertion.Assert(
                   _byRunOnValueChangeHiddenBox.IsHiddenWithWait(TimeSpan.FromSeconds(10)),
                    "Initially hidden Masked Text Box is expected to get hidden when rule gets trigger on value change and evaluates as false, but it is visible.");

                FrameworkUnitTestAssertion.Assert(
                    _byValueChangeDisableBox.IsDisabledWithWait(TimeSpan.FromSeconds(10)),
                    "Initially disabled Masked Text Box is expected to get disabled when rule gets trigger on value change and evaluates as false, but it is enable");

                // A second Tabout is needed so the exit-triggered rules run again on "1". Without
                // it, the two exit targets would keep the state they got from "8".
                _typingBox.Tabout();

                FrameworkUnitTestAssertion.Assert(
                   _byValueChangeHiddenBox.IsHiddenWithWait(TimeSpan.FromSeconds(10)),
                    "Masked Text Box is expected to get hidden when rule gets trigger on exit/focus-out and evaluates as false, but it is visible.");

                FrameworkUnitTestAssertion.Assert(
                    _onlyEnableAtStartUpBox.IsDisabledWithWait(TimeSpan.FromSeconds(10)),
                    "Masked Text Box is expected to get disabled when rule gets trigger on exit/focus-out and evaluates as false, but it is enable");
            });

        }

        /// <summary>
        /// Checks validation messages and their styles on four masked text boxes, one for each
        /// trigger. In every case, "5" or "6" breaks the rule and "8" clears it.
        /// </summary>
        [Test]
        public void ValidationRuleTestForNumberValueType()
        {
            WebTestRunner.RunTest(driver =>
            {
                RunFlowPage _page = new RunFlowPage(driver, "ba57c3bc-ae86-11e7-9c07-902b34b3f4ae");

                SilverButton _btn = _page.GetComponentByID<SilverButton>("fa914bf3-caaf-4c84-9505-7169980113fa");

                SilverAdvancedMaskedTextBox _validationUponTyping = _page.GetComponentByID<SilverAdvancedMaskedTextBox>("26c8af29-051e-427b-8863-49bafd67e830");

                SilverAdvancedMaskedTextBox _validationOnValueChange = _page.GetComponentByID<SilverAdvancedMaskedTextBox>("3d041f8d-6019-43f8-ac3d-3c1f371bbcc6");

                SilverAdvancedMaskedTextBox _validationOnExit = _page.GetComponentByID<SilverAdvancedMaskedTextBox>("f15647c6-a0f5-4355-812a-d0c9dfacbbb0");

                SilverAdvancedMaskedTextBox _validateAtStartup = _page.GetComponentByID<SilverAdvancedMaskedTextBox>("4cc2c8ca-c533-4c8e-9920-074bc5b99603");

                // All four boxes and the button must be present before any typing, or the
                // validation checks below would fail for the wrong reason.
                FrameworkUnitTestAssertion.Assert(
                    _validateAtStartup.IsLoaded,
                    "Fail: MaskedTextBox which triggers rule on startup is not loaded on form.");

                FrameworkUnitTestAssertion.Assert(
                    _validationUponTyping.IsLoaded,
                    "Fail: MaskedTextBox which triggers rule on value change not loaded on form");

                FrameworkUnitTestAssertion.Assert(
                    _validationOnValueChange.IsLoaded,
                    "Fail: MaskedTextBox which triggers rule run rule on value change event is not loaded on form");

                FrameworkUnitTestAssertion.Assert(
                    _validationOnExit.IsLoaded,
                    "Fail: MaskedTextBox which triggers rule on exit event is not loaded on form");

                FrameworkUnitTestAssertion.Assert(
                    _btn.IsLoaded,
                    "Fail: Button control is not loaded on form.");

                // "5" breaks the rule. Because this box validates on run-on-value-change, the
                // message must show up without any Tabout.
                _validationUponTyping.Text = "5";

                FrameworkUnitTestAssertion.Assert(
                    _validationUponTyping.HasValidationWithMessage("Validation Rule Broken"),
                    "Validation is not shown though rule evaluates false when rule trigger is set to Run On Value Change");

                // The surround-border style is checked on all four border sides against one
                // colour, and then on the background, all while the rule is broken.
                _validationUponTyping.AssertValidationStyle("border-left-color", "rgba(0, 67, 200, 1)", "Custom Validation Style - Surrounded Border - Border Left Color applied on masked text box does not match for break level as fatal");

                _validationUponTyping.AssertValidationStyle("border-top-color", "rgba(0, 67, 200, 1)", "Custom Validation Style - Surrounded Border - Border Top Color applied on masked text box does not match for break level as fatal");

                _validationUponTyping.AssertValidationStyle("border-right-color", "rgba(0, 67, 200, 1)", "Custom Validation Style - Surrounded Border - Border Right Color applied on masked text box does not match for break level as fatal");

                _validationUponTyping.AssertValidationStyle("border-bottom-color", "rgba(0, 67, 200, 1)", "Custom Validation Style - Surrounded Border - Border Bottom Color applied on masked text box does not match for break level as fatal");

                _validationUponTyping.AssertValidationStyle("background-color", "rgba(227, 209, 241, 1)", "Custom Validation Style - For break level as fatal background color does not match");

                // "8" satisfies the rule, and WaitUntilAllValidationsGone waits until every
                // message is cleared, not only this one.
                _validationUponTyping.Text = "8";

                FrameworkUnitTestAssertion.Assert(
                    _validationUponTyping.WaitUntilAllValidationsGone(),
                    "Validation is displayed though rule evaluates true when rule trigger is set to Run On Value Change");

                // This box validates on value change, and it also breaks on "5" with no Tabout
                // needed.
                _validationOnValueChange.Text = "5";

                FrameworkUnitTestAssertion.Assert(
                    _validationOnValueChange.HasValidationWithMessage("Validation Rule Broken"),
                    "Validation is not shown though rule evaluates false when rule trigger is set to Value Changed");

                // The border-as-underline style is told apart from the surround style because only
                // the bottom border takes the second colour; the other three sides share the
                // first.
                _validationOnValueChange.AssertValidationStyle("border-left-color", "rgba(255, 172, 76, 1)", "Custom Validation Style - Border As Underline - Border Top Color does not match for break level as fatal when focus is on masked text box");

                _validationOnValueChange.AssertValidationStyle("border-top-color", "rgba(255, 172, 76, 1)", "Custom Validation Style - Border As Underline - Border Top Color does not match for break level as fatal when focus is on masked text box");

                _validationOnValueChange.AssertValidationStyle("border-right-color", "rgba(255, 172, 76, 1)", "Custom Validation Style - Border As Underline - Border Right Color does not match for break level as fatal when focus is on masked text box");

                _validationOnValueChange.AssertValidationStyle("border-bottom-color", "rgba(230, 0, 0, 1)", "Custom Validation Style - Border As Underline - Border Bottom Color does not match for break level as fatal when focus is on masked text box");

                _validationOnValueChange.Text = "8";

                FrameworkUnitTestAssertion.Assert(
                    _validationOnValueChange.WaitUntilAllValidationsGone(),
                    "Validation is displayed though rule evaluates true when rule trigger is set to Value Changed");

                // On the exit trigger, setting Text does not validate anything, so Tabout must
                // follow before the message can appear.
                _validationOnExit.Text = "6";
                _validationOnExit.Tabout();

                FrameworkUnitTestAssertion.Assert(
                    _validationOnExit.HasValidationWithMessage("Validation Rule Broken"),
                    "Validation is not shown though rule evaluates false when rule trigger is set to is Exit");

                // Going back to a passing value also needs Tabout, or the broken-rule message from
                // "6" would stay on the box.
                _validationOnExit.Text = "8";
                _validationOnExit.Tabout();

                FrameworkUnitTestAssertion.Assert(
                    _validationOnExit.WaitUntilAllValidationsGone(),
                    "Validation is displayed though rule evaluates true when rule trigger is set to Exit");

                // This box validates at startup with a warning break level. The check searches the
                // warning list for the message instead of using HasValidationWithMessage.
                FrameworkUnitTestAssertion.Assert(
                    _validateAtStartup.GetAllWarningValidations().Any(a => a == "Validation Rule Broken"),
                    "Warning Validation is not shown on form load, when run rule at startup is true.");

                // The warning level is expected to use the same surround colours and background as
                // the fatal box above.
                _validateAtStartup.AssertValidationStyle("border-left-color", "rgba(0, 67, 200, 1)", "Custom Validation Style - Surrounded Border - Border Left Color applied on masked text box does not match for break level as warning");

                _validateAtStartup.AssertValidationStyle("border-top-color", "rgba(0, 67, 200, 1)", "Custom Validation Style - Surrounded Border - Border Top Color applied on masked text box does not match for break level as warning");

                _validateAtStartup.AssertValidationStyle("border-right-color", "rgba(0, 67, 200, 1)", "Custom Validation Style - Surrounded Border - Border Right Color applied on masked text box does not match for break level as warning");

                _validateAtStartup.AssertValidationStyle("border-bottom-color", "rgba(0, 67, 200, 1)", "Custom Validation Style - Surrounded Border - Border Bottom Color applied on masked text box does not match for break level as warning");

                _validateAtStartup.AssertValidationStyle("background-color", "rgba(227, 209, 241, 1)", "Custom Validation Style - For break level as warning background color does not match");

                // Typing "8" clears the startup warning, so the startup rule must also run again
                // when the value changes.
                _validateAtStartup.Text = "8";

                FrameworkUnitTestAssertion.Assert(
                 _validateAtStartup.WaitUntilAllValidationsGone(),
                  "Warning Validation is displayed though rule evaluates true, when rule run at startup");
            });

        }

        /// <summary>
        /// Checks which data flows copy values into target boxes for each trigger, then moves to
        /// the next form to check the startup and auto-run flows. The order of focus, Tabout and
        /// typing decides which targets may change at each step.
        /// </summary>
        [Test]
        public void DataFlowTestForEmailAddressValueType()
        {
            WebTestRunner.RunTest(driver =>
            {
                RunFlowPage _page = new RunFlowPage(driver, "295a6bf6-af1a-11e7-9c09-902b34b3f4ae");

                SilverAdvancedMaskedTextBox _typingField = _page.GetComponentByID<SilverAdvancedMaskedTextBox>("cf5a6750-df9f-4330-b69b-31f6037003aa"); // To assert send value

                SilverAdvancedMaskedTextBox _byValueChange = _page.GetComponentByID<SilverAdvancedMaskedTextBox>("27b4c95d-d44c-44ef-a11f-a1bc2507f10c"); // get value from DF which triggers by value change

                SilverAdvancedMaskedTextBox _byRunValueChange = _page.GetComponentByID<SilverAdvancedMaskedTextBox>("59fc00b7-f3c9-4dd0-be1b-a83c5d9b4434"); // get value from DF which triggers by run on value change

                SilverAdvancedMaskedTextBox _byExitFocus = _page.GetComponentByID<SilverAdvancedMaskedTextBox>("31166847-f56b-4bc5-91d6-2ef3cb7680af"); // get value from DF which triggers by exit

                SilverButton _btnSubmit = _page.GetComponentByID<SilverButton>("a24dfbdd-f644-4536-a90d-ec69163d81bd");

                FrameworkUnitTestAssertion.Assert(
                    _typingField.IsLoaded,
                    "Fail: MaskedTextBox which triggers DataFlow is not loaded on form.");

                FrameworkUnitTestAssertion.Assert(
                     _byValueChange.IsLoaded,
                    "Fail: MaskedTextBox which gets value via DataFlow which triggers by value change event is not loaded on form.");

                FrameworkUnitTestAssertion.Assert(
                     _byRunValueChange.IsLoaded,
                    "Fail: MaskedTextBox which gets value via DataFlow which triggers by run on value change event is not loaded on form.");

                FrameworkUnitTestAssertion.Assert(
                     _byExitFocus.IsLoaded,
                    "Fail: MaskedTextBox which gets value via DataFlow which triggers by exit event is not loaded on form.");

                // This is read right after load with no wait, so the exit target must be empty
                // before anything else happens. That empty start is what makes its later value
                // show the exit flow has run.
                FrameworkUnitTestAssertion.Assert(
                    _byExitFocus.Text == String.Empty,
                    "Fail: MaskedTextBox value does not match on form load. Expected empty value but getting '" + _byExitFocus.Text + "'");

                // Focus is set and confirmed active first, so the following Tabout leaves a
                // focused control and raises the exit event.
                _typingField.SetFocus();

                FrameworkUnitTestAssertion.Assert(
                    _typingField.IsActiveWithWait(),
                    "Fail: MaskedTextBox which triggers data flow does get active after setting focus on it.");

                // Nothing has been typed yet, so this Tabout fires only the exit trigger. The exit
                // target should get the fixed address, and both value-change targets should stay
                // empty.
                _typingField.Tabout();

                _byExitFocus.AssertUntilTextMatch(
                    "dataflow@sample.example",
                    "Data flow not working when Trigger is Exit only.");

                _byValueChange.AssertUntilTextMatch(
                    String.Empty,
                    "MaskedTextBox value does not match. Control was supposed to get value via DF which triggers on value change event gets value via DF which triggered on exit event.");

                _byRunValueChange.AssertUntilTextMatch(
                    String.Empty,
                    "MaskedTextBox value does not match. Control was supposed to get value via DF which triggers on run on value change event gets value via DF which triggered on exit event.");

                // Typing fires the value-change and run-on-value-change flows, which copy the
                // typed address into both of their targets.
                _typingField.Text = "admin@mail.example";

                _byValueChange.AssertUntilTextMatch(
                    "admin@mail.example",
                    "Data Flow - Trigger At Value Change not working on Masked Text Box.");

                _byRunValueChange.AssertUntilTextMatch(
                    "admin@mail.example",
                    "Run On Value Change data flow not working on Masked Text Box.");

                // No Tabout follows the typing, so the exit target must still hold the address
                // from the earlier exit flow.
                _byExitFocus.AssertUntilTextMatch(
                    "dataflow@sample.example",
                    "MaskedTextBox value does not match. Control was supposed to get value via DF which triggers on exit event gets value via DF which triggered by other event.");

                // The submit click and the wait must finish before the lookups below, because
                // those controls are on the form that loads next.
                _btnSubmit.Click();
                _page.WaitForFormSubmit();
                SilverAdvancedMaskedTextBox _runAtStartup = _page.GetComponentByID<SilverAdvancedMaskedTextBox>("d067fbc2-e9e0-4cc0-b439-98a10b195c9f");

                SilverAdvancedMaskedTextBox _autoRun = _page.GetComponentByID<SilverAdvancedMaskedTextBox>("c6d72013-be48-4b7f-a1c5-d43a5eb962c1");

                FrameworkUnitTestAssertion.Assert(
                   _runAtStartup.IsLoaded,
                   "Fail: MaskedTextBox which gets value at startup is not loaded on form.");

                FrameworkUnitTestAssertion.Assert(
                   _autoRun.IsLoaded,
                   "Fail: MaskedTextBox which gets value via auto run data flow is not loaded on form.");

                // Checked with a plain comparison and no wait, so the startup flow's value must
                // already be there once WaitForFormSubmit returns.
                FrameworkUnitTestAssertion.Assert(
                  _runAtStartup.Text == "dataflow@sample.example",
                  "Run At Startup data flow not working on masked text box, Expected:'dataflow@sample.example', Getting:" + _runAtStartup.Text + ".");

                // The auto-run flow gets a 5-second wait, because its value can arrive after the
                // form is shown.
                _autoRun.AssertUntilTextMatch(
                    "dataflow@sample.example",
                    "AutoRun data flow not working on Masked Text Box.",
                    TimeSpan.FromSeconds(5));

            });

        }

        /// <summary>
        /// Checks that an outcome rule moves the flow forward for each trigger type. Each round
        /// fills one box with the matching address, waits for the submit the rule causes, and then
        /// uses Previous to come back for the next round.
        /// </summary>
        [Test]
        public void OutcomeRuleTestForEmailAddressValueType()
        {
            WebTestRunner.RunTest(driver =>
            {

                RunFlowPage _page = new RunFlowPage(driver, "295a6be7-af1a-11e7-9c09-902b34b3f4ae");

                SilverButton _btnSubmit = _page.GetComponentByID<SilverButton>("8e6edc18-2d86-444e-83bf-04c7e7f78e53");
                SilverAdvancedMaskedTextBox _byValueChange = _page.GetComponentByID<SilverAdvancedMaskedTextBox>("103486bf-0fee-4c41-a40d-70138263c429");

                FrameworkUnitTestAssertion.Assert(
                    _byValueChange.IsLoaded,
                    "Fail: Advanced Masked Text Box which triggers rule on 'Value Change' event is not loaded on form");

                // No button is clicked here. The value change itself must fire the outcome rule
                // that submits the form, and the wait below depends on that.
                _byValueChange.Text = "admin@outcome.example";
                _page.WaitForFormSubmit();

                // The Previous button is on the form reached through the outcome, so finding it
                // there shows the navigation happened.
                SilverPreviousButton _previousBtn = _page.GetComponentByID<SilverPreviousButton>("2f63587c-c723-4c68-8350-57dc8bb51374");

                FrameworkUnitTestAssertion.Assert(
                    _previousBtn.IsLoaded,
                    "Fail: Previous Button is not loaded on the form");

                // Going back returns to the starting form, where the next trigger box is looked
                // up.
                _previousBtn.Click();
                _page.WaitForFormSubmit();

                SilverAdvancedMaskedTextBox _byExitEvent = _page.GetComponentByID<SilverAdvancedMaskedTextBox>("faa91371-d1ad-457c-9cb7-b6048586fdbc");

                FrameworkUnitTestAssertion.Assert(
                    _byExitEvent.IsLoaded,
                    "Fail: Advanced Masked Text Box which triggers rule on 'Exit' event is not loaded on form");

                // The exit-triggered outcome fires only after Tabout, so both steps come before
                // the wait for the submit.
                _byExitEvent.Text = "admin@outcome.example";
                _byExitEvent.Tabout();
                _page.WaitForFormSubmit();

                // The button is looked up again after each navigation, so the load check below
                // runs against the page now shown and not the earlier one.
                _previousBtn = _page.GetComponentByID<SilverPreviousButton>("2f63587c-c723-4c68-8350-57dc8bb51374");
                FrameworkUnitTestAssertion.Assert(
                    _previousBtn.IsLoaded,
                    "Fail: Previous Button is not loaded on the form");

                _previousBtn.Click();
                _page.WaitForFormSubmit();

                SilverAdvancedMaskedTextBox _runOnChange = _page.GetComponentByID<SilverAdvancedMaskedTextBox>("d1bbde41-19dc-4c2a-8f7b-c5c1ac1de2d3");

                FrameworkUnitTestAssertion.Assert(
                    _runOnChange.IsLoaded,
                    "Fail: Advanced Masked Text Box which triggers rule on 'Run On Value Change' event is not loaded on form");

                // As in the first round, setting Text alone is expected to fire the
                // run-on-value-change outcome and submit the form.
                _runOnChange.Text = "admin@outcome.example";
                _page.WaitForFormSubmit();

                _previousBtn = _page.GetComponentByID<SilverPreviousButton>("2f63587c-c723-4c68-8350-57dc8bb51374");

                // This last load check is the only proof that the run-on-value-change outcome
                // moved the flow forward, since the test ends here without going back.
                FrameworkUnitTestAssertion.Assert(
                    _previousBtn.IsLoaded,
                    "Fail: Previous Button is not loaded on the form. Outcome rule does not execute when Run Rule On Value Change is true.");
            });
        }
    }
}
