/*
 * Three browser tests run through WebTestRunner.RunTest. Each one opens a flow page by its own
 * flow id, finds masked text boxes and buttons on it by component id, and then types, moves focus
 * or tabs out to check how rules set on the form react to a phone-number value. The first test
 * covers trigger types, the second covers show/hide and enable/disable rules, and the third covers
 * validation messages and custom validation styles. Each test opens its own page, so nothing is
 * shared between tests. Within a test the steps must run in order, because each assertion relies
 * on the form state that the earlier steps left behind.
 */
using JaltaTec.UnitTests.Web.PageModels;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;
using System;
using System.Linq;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Form_Controls.Input_Controls
{
    [TestFixture]
    public partial class SilverAdvancedMaskedTextBoxWebTest : BaseUnitTest
    {

        /// <summary>
        /// Walks a single source box through four trigger kinds in sequence, so every step depends
        /// on the one before it: the broken validation, the focus jump to the button, and then the
        /// two dirtying keystrokes that push the value into the second and third boxes.
        /// </summary>
        [Test]
        public void TriggersTestForPhoneNumberValueType()
        {
            // RunTest supplies the RemoteWebDriver to the lambda. Every page object created below
            // is bound to that driver, so the objects are only valid inside this lambda.
            WebTestRunner.RunTest((RemoteWebDriver driver) =>
            {
                // The flow id picks which form is opened. The component ids looked up next are
                // resolved inside this page, so they have to belong to this flow's form.
                RunFlowPage _form = new RunFlowPage(driver: driver, flowId: "494dc218-b7d6-11e7-9c09-902b34b3f4ae");

                // This is the box the test types into. Every later assertion in this test is made
                // on another control reacting to it.
                SilverAdvancedMaskedTextBox triggersMaskedTextBox1 = _form.GetComponentByID<SilverAdvancedMaskedTextBox>("3aefcce0-8923-451f-b188-85903d492ce5");
                triggersMaskedTextBox1.DataName = "TriggersAppliedAdvancedMaskedTextBox";

                // The second box is only checked through its text, which the RunDataFlow trigger
                // fills. The third box is checked twice: first for the validation message and
                // later for the copied value.
                SilverAdvancedMaskedTextBox maskedTextBoxSecondForTriggerRunDataFlow = _form.GetComponentByID<SilverAdvancedMaskedTextBox>("cfe79a42-f842-4879-9dc9-759eebaa70b2");
                SilverAdvancedMaskedTextBox maskedTextBoxThirdForTriggerActionAndRunValidation = _form.GetComponentByID<SilverAdvancedMaskedTextBox>("be55eb9f-98b5-4743-bcbb-68efd643338e");
                // The event button is only checked for being loaded. The plain button is the one
                // that the GoToControl trigger is expected to focus.
                SilverEventButton eventButton = _form.GetComponentByID<SilverEventButton>("bb258e98-8881-48af-b65f-f4b300e5fe3a");
                SilverButton button = _form.GetComponentByID<SilverButton>("7150ba79-fe7e-48fd-a661-0f3e435f9b85");


                // Asserts
                FrameworkUnitTestAssertion.Assert(expectedCondition: triggersMaskedTextBox1.IsLoaded, message: "Fail: MaskedTextBox with key triggers is not loaded on form.");
                // All five controls are checked for being loaded before any input. That way, a
                // missing control fails with a clear message instead of surfacing later as a
                // trigger that seems not to fire.
                FrameworkUnitTestAssertion.Assert(expectedCondition: maskedTextBoxSecondForTriggerRunDataFlow.IsLoaded, message: "Fail: MaskedTextBox as 'maskedTextBoxSecondForTriggerRunDataFlow' is not loaded on form.");
                FrameworkUnitTestAssertion.Assert(expectedCondition: maskedTextBoxThirdForTriggerActionAndRunValidation.IsLoaded, message: "Fail: MaskedTextBox as 'maskedTextBoxThirdForTriggerActionAndRunValidation' is not loaded on form.");
                FrameworkUnitTestAssertion.Assert(expectedCondition: eventButton.IsLoaded, message: "Fail: SilverEventButton is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(expectedCondition: button.IsLoaded, message: "Fail: SilverButton as 'Done' is not loaded on the form");

                // Focus is put on the source box before typing, because the triggers under test
                // fire from events on this box.
                triggersMaskedTextBox1.SetFocus();
                triggersMaskedTextBox1.SetFocus();
                // typing character that does not match input mask pattern, it validates when focus is out
                triggersMaskedTextBox1.AppendText("J");
                // The validation message is expected on the third box, not on the box that was
                // typed into. A RunValidation trigger on the first box reports its broken rule on
                // a different control.
                FrameworkUnitTestAssertion.Assert(
                    expectedCondition: maskedTextBoxThirdForTriggerActionAndRunValidation.HasValidationWithMessage("Validation Rule Broken"),
                    message: "Trigger Type - RunValidation not working. Fatal validation was expected on Masked Text Box Box 3 but no validation found.");

                // test GoTothe control event, as validation has been triggered and input is not valid typing 10 digit number is not triggering this control event
                triggersMaskedTextBox1.SetFocus();
                // A second invalid character is appended while the rule is still broken. The check
                // that follows passes only if focus has moved to the Done button.
                triggersMaskedTextBox1.AppendText("L");
                // IsActive reports whether the button currently holds focus, so this line is the
                // proof that the GoToControl trigger ran.
                FrameworkUnitTestAssertion.Assert(expectedCondition: button.IsActive(), message: "Trigger Type - GoToControl not working. Done button is expected to get focus.");
                // Focus is put back on the source box, since the previous step moved it away to
                // the button and the next steps act on this box again.
                triggersMaskedTextBox1.SetFocus();

                // Enter 10-digit number in first masked textbox which triggers value on execution of valuechanged event
                triggersMaskedTextBox1.Text = "9039218485";
                // programatically (Js invoked) making TriggerState as dirty
                triggersMaskedTextBox1.AppendText("K");
                // The value-changed trigger copies the value into the second box in phone format.
                // For example, the ten digits "9039218485" split into 903, 921 and 8485, giving
                // "(903) 921-8485". The assertion keeps polling for up to five seconds, because
                // the data flow completes after the keystroke rather than during it.
                maskedTextBoxSecondForTriggerRunDataFlow.AssertUntilTextMatch(expectedValue: "(903) 921-8485", errorMessage: "Trigger Type - RunDataFlow not working on Masked Text Box", TimeSpan.FromSeconds(5));

                // Focus is restored before the next keystroke. Each trigger run needs its own
                // dirtying keystroke on the source box.
                triggersMaskedTextBox1.SetFocus();
                // programatically(Js invoked) making TriggerState as dirty
                triggersMaskedTextBox1.AppendText("H");
                // The same formatted text as the second box is expected here, but this time it
                // arrives in the third box through the TriggerAction path. The polling window is
                // the same five seconds.
                maskedTextBoxThirdForTriggerActionAndRunValidation.AssertUntilTextMatch(expectedValue: "(903) 921-8485", errorMessage: "Trigger Type - TriggerAction not working", TimeSpan.FromSeconds(5));
                
            });
        }

        /// <summary>
        /// Drives one source box with a passing ten-digit value and then a failing nine-digit
        /// value. It checks that each dependent box is shown or enabled, and then hidden or
        /// disabled again. Boxes 6, 10, 11, 2, 4 and 5 react to the value change, while boxes 9 and
        /// 3 only react after focus leaves.
        /// </summary>
        [Test]
        public void VisibilityRuleTestForPhoneNumberValueType()
        {
            WebTestRunner.RunTest((RemoteWebDriver driver) =>
            {
                // This flow holds the visibility and enable rules. Its component ids are looked up
                // next.
                RunFlowPage _form = new RunFlowPage(driver: driver, flowId: "494dc1d4-b7d6-11e7-9c09-902b34b3f4ae");

                SilverAdvancedMaskedTextBox maskedTextBox1 = _form.GetComponentByID<SilverAdvancedMaskedTextBox>("57065d32-1301-4e03-b936-8efc742feeaa");
                // Only the source box is checked for being loaded. The dependent boxes are
                // verified through their wait-based visibility and enabled checks instead.
                FrameworkUnitTestAssertion.Assert(expectedCondition: maskedTextBox1.IsLoaded, message: "Fail: MaskedTextBox which triggers different rules is not loaded on form.");

                SilverAdvancedMaskedTextBox maskedTextBox2 = _form.GetComponentByID<SilverAdvancedMaskedTextBox>("48a5cc34-de53-42f0-bd71-977f586c6b83");
                SilverAdvancedMaskedTextBox maskedTextBox3 = _form.GetComponentByID<SilverAdvancedMaskedTextBox>("230d749d-1733-4589-bba0-c1d4e4ba5b21");
                SilverAdvancedMaskedTextBox maskedTextBox4 = _form.GetComponentByID<SilverAdvancedMaskedTextBox>("eb94988a-75a6-4cba-9e82-912991d743f6");
                SilverAdvancedMaskedTextBox maskedTextBox5 = _form.GetComponentByID<SilverAdvancedMaskedTextBox>("8764eced-1b52-4488-a94c-fb3e39821f39");
                SilverAdvancedMaskedTextBox maskedTextBox6 = _form.GetComponentByID<SilverAdvancedMaskedTextBox>("4a32e5ed-fac3-4ef2-b140-f144e693bfb6");
                SilverAdvancedMaskedTextBox maskedTextBox9 = _form.GetComponentByID<SilverAdvancedMaskedTextBox>("72c14fec-5910-4dd9-99e6-d770085d4ca2");
                SilverAdvancedMaskedTextBox maskedTextBox10 = _form.GetComponentByID<SilverAdvancedMaskedTextBox>("a655a551-680f-4402-99a8-4739d29be936");
                SilverAdvancedMaskedTextBox maskedTextBox11 = _form.GetComponentByID<SilverAdvancedMaskedTextBox>("719acea7-60f2-4a83-a51a-9b2f379728f8");

                // Asserts at start up
                FrameworkUnitTestAssertion.Assert(expectedCondition: maskedTextBox9.IsHiddenWithWait(), message: "Masked Text Box is expected to hidden when Run rule at start up is true");
                // These two checks run before any input, so they can only pass from rules that run
                // when the form loads: box 9 starts hidden and box 2 starts disabled.
                FrameworkUnitTestAssertion.Assert(expectedCondition: maskedTextBox2.IsDisabledWithWait(), message: "Masked Text Box is expected to be disabled when Run rule at start up is true");

                // Enter 10-digit number in first masked textbox which triggers value on change event
                maskedTextBox1.Text = "9039218485";
                // With ten digits the rule evaluates true, so boxes 6, 10 and 11 are expected to
                // become visible and boxes 2, 4 and 5 enabled. Boxes 6 and 2 get five seconds; the
                // others get ten.
                FrameworkUnitTestAssertion.Assert(expectedCondition: maskedTextBox6.IsVisibleWithWait(TimeSpan.FromSeconds(5)), message: "Masked Text Box is expected to get visible when rule gets trigger on value change, but it is hidden.");
                FrameworkUnitTestAssertion.Assert(expectedCondition: maskedTextBox2.IsEnabledWithWait(TimeSpan.FromSeconds(5)), message: "Masked Text Box is expected to get enable when rule gets trigger on value change, but it is disabled");
                FrameworkUnitTestAssertion.Assert(expectedCondition: maskedTextBox10.IsVisibleWithWait(TimeSpan.FromSeconds(10)), message: "Masked Text Box is expected to get visible when rule run on value change, but it is hidden.");
                FrameworkUnitTestAssertion.Assert(expectedCondition: maskedTextBox4.IsEnabledWithWait(TimeSpan.FromSeconds(10)), message: "Masked Text Box is expected to get enable when rule run on value change, but it is disabled");
                FrameworkUnitTestAssertion.Assert(expectedCondition: maskedTextBox11.IsVisibleWithWait(TimeSpan.FromSeconds(10)), message: "Initially  hidden Masked Text Box is expected to get visible when rule gets trigger on value change, but it is hidden.");
                FrameworkUnitTestAssertion.Assert(expectedCondition: maskedTextBox5.IsEnabledWithWait(TimeSpan.FromSeconds(10)), message: "Initially disabled Masked Text Box is expected to get enable when rule gets trigger on value change, but it is disabled");
                // Tabbing out fires the exit rules. Boxes 9 and 3 are only checked after this
                // point, because their rules are tied to focus leaving rather than to the value
                // change.
                maskedTextBox1.Tabout();
                FrameworkUnitTestAssertion.Assert(expectedCondition: maskedTextBox9.IsVisibleWithWait(TimeSpan.FromSeconds(5)), message: "Masked Text Box is expected to get visible when rule gets trigger on exit/focus-out, but it is hidden.");
                FrameworkUnitTestAssertion.Assert(expectedCondition: maskedTextBox3.IsEnabledWithWait(TimeSpan.FromSeconds(5)), message: "Masked Text Box is expected to get enable when rule gets trigger on exit/focus-out, but it is disabled");

                // Enter 9-digit number in first masked textbox which triggers value on change event
                maskedTextBox1.Text = "909218484";
                // "909218484" has only nine digits, so the same rules now evaluate false. Each box
                // that was shown or enabled by the ten-digit value is expected to go back to
                // hidden or disabled, with ten seconds allowed for each.
                FrameworkUnitTestAssertion.Assert(expectedCondition: maskedTextBox6.IsHiddenWithWait(TimeSpan.FromSeconds(10)), message: "Masked Text Box is expected to get hidden when rule gets trigger on value change and evaluates as false, but it is visible.");
                FrameworkUnitTestAssertion.Assert(expectedCondition: maskedTextBox2.IsDisabledWithWait(TimeSpan.FromSeconds(10)), message: "Masked Text Box is expected to get disabled when rule gets trigger on value change and evaluates as false, but it is enable");
                FrameworkUnitTestAssertion.Assert(expectedCondition: maskedTextBox10.IsHiddenWithWait(TimeSpan.FromSeconds(10)), message: "Masked Text Box is expected to get hidden when rule run on value change and evaluates as false, but it is visible.");
                FrameworkUnitTestAssertion.Assert(expectedCondition: maskedTextBox4.IsDisabledWithWait(TimeSpan.FromSeconds(10)), message: "Masked Text Box is expected to get disabled when rule run on value change and evaluates as false, but it is enable");
                FrameworkUnitTestAssertion.Assert(expectedCondition: maskedTextBox11.IsHiddenWithWait(TimeSpan.FromSeconds(10)), message: "Initially hidden Masked Text Box is expected to get hidden when rule gets trigger on value change and evaluates as false, but it is visible.");
                FrameworkUnitTestAssertion.Assert(expectedCondition: maskedTextBox5.IsDisabledWithWait(TimeSpan.FromSeconds(10)), message: "Initially disabled Masked Text Box is expected to get disabled when rule gets trigger on value change and evaluates as false, but it is enable");
                // A second tab-out re-runs the exit rules against the nine-digit value, reversing
                // what the first tab-out did to boxes 9 and 3.
                maskedTextBox1.Tabout();
                FrameworkUnitTestAssertion.Assert(expectedCondition: maskedTextBox9.IsHiddenWithWait(TimeSpan.FromSeconds(10)), message: "Masked Text Box is expected to get hidden when rule gets trigger on exit/focus-out and evaluates as false, but it is visible.");
                FrameworkUnitTestAssertion.Assert(expectedCondition: maskedTextBox3.IsDisabledWithWait(TimeSpan.FromSeconds(10)), message: "Masked Text Box is expected to get disabled when rule gets trigger on exit/focus-out and evaluates as false, but it is enable");

            });
        }

        /// <summary>
        /// Checks a broken-rule message and its custom style, and then that the message clears once
        /// the value passes. This is done for four trigger timings: value change, value changed,
        /// exit, and run at start-up. In every case "9039218484" breaks the rule and "9039218485"
        /// satisfies it; the two values differ only in the last digit.
        /// </summary>
        [Test]
        public void ValidationRuleTestForPhoneNumberValueType()
        {
            WebTestRunner.RunTest((RemoteWebDriver driver) =>
            {
                RunFlowPage _form = new RunFlowPage(driver: driver, flowId: "494dc1ec-b7d6-11e7-9c09-902b34b3f4ae");

                // The button is only checked for being loaded and is never clicked in this test.
                SilverButton buttonControl = _form.GetComponentByID<SilverButton>("fa914bf3-caaf-4c84-9505-7169980113fa");

                SilverAdvancedMaskedTextBox maskedTextBoxOnValueChange = _form.GetComponentByID<SilverAdvancedMaskedTextBox>("26c8af29-051e-427b-8863-49bafd67e830");
                SilverAdvancedMaskedTextBox maskedTextBoxOnValueChanged = _form.GetComponentByID<SilverAdvancedMaskedTextBox>("3d041f8d-6019-43f8-ac3d-3c1f371bbcc6");
                SilverAdvancedMaskedTextBox maskedTextBoxOnExit = _form.GetComponentByID<SilverAdvancedMaskedTextBox>("f15647c6-a0f5-4355-812a-d0c9dfacbbb0");
                SilverAdvancedMaskedTextBox maskedTextBoxRunAtStartUp = _form.GetComponentByID<SilverAdvancedMaskedTextBox>("4cc2c8ca-c533-4c8e-9920-074bc5b99603");
                // The start-up box is checked first among the loads, but its validation is only
                // asserted at the end. It is expected to show a warning from form load onward,
                // whatever the other boxes do in between.
                FrameworkUnitTestAssertion.Assert(expectedCondition: maskedTextBoxRunAtStartUp.IsLoaded, message: "Fail: MaskedTextBox which triggers rule on startup is not loaded on form.");
                FrameworkUnitTestAssertion.Assert(expectedCondition: maskedTextBoxOnValueChange.IsLoaded, message: "Fail: MaskedTextBox which triggers rule on value change not loaded on form");
                FrameworkUnitTestAssertion.Assert(expectedCondition: maskedTextBoxOnValueChanged.IsLoaded, message: "Fail: MaskedTextBox which triggers rule run rule on value change event is not loaded on form");
                FrameworkUnitTestAssertion.Assert(expectedCondition: maskedTextBoxOnExit.IsLoaded, message: "Fail: MaskedTextBox which triggers rule on exit event is not loaded on form");
                FrameworkUnitTestAssertion.Assert(expectedCondition: buttonControl.IsLoaded, message: "Fail: Button control is not loaded on form.");

                // ################# Check Validation Applied On Value Change ######################
                //type value which does not satisfy rule
                maskedTextBoxOnValueChange.Text = "9039218484";
                // check validation is applied
                FrameworkUnitTestAssertion.Assert(expectedCondition: maskedTextBoxOnValueChange.HasValidationWithMessage("Validation Rule Broken"), message: "Validation is not shown though rule evaluates false when rule trigger is set to Run On Value Change");
                // This is the fatal-level surrounded-border style: all four border sides share
                // rgba(0, 67, 200, 1), and the background is checked separately against rgba(227,
                // 209, 241, 1). Each side is asserted on its own, so a mismatch names the exact
                // side.
                maskedTextBoxOnValueChange.AssertValidationStyle(css: "border-left-color", value: "rgba(0, 67, 200, 1)", message: "Custom Validation Style - Surrounded Border - Border Left Color applied on masked text box does not match for break level as fatal");
                maskedTextBoxOnValueChange.AssertValidationStyle(css: "border-top-color", value: "rgba(0, 67, 200, 1)", message: "Custom Validation Style - Surrounded Border - Border Top Color applied on masked text box does not match for break level as fatal");
                maskedTextBoxOnValueChange.AssertValidationStyle(css: "border-right-color", value: "rgba(0, 67, 200, 1)", message: "Custom Validation Style - Surrounded Border - Border Right Color applied on masked text box does not match for break level as fatal");
                maskedTextBoxOnValueChange.AssertValidationStyle(css: "border-bottom-color", value: "rgba(0, 67, 200, 1)", message: "Custom Validation Style - Surrounded Border - Border Bottom Color applied on masked text box does not match for break level as fatal");
                maskedTextBoxOnValueChange.AssertValidationStyle(css: "background-color", value: "rgba(227, 209, 241, 1)", message: "Custom Validation Style - For break level as fatal background color does not match");

                // Update in masked text box which satisfies rule and check no validation is thrown 
                maskedTextBoxOnValueChange.Text = "9039218485";

                // The check waits for every validation on the box to disappear after the passing
                // value, not just the one message. Any leftover validation keeps this assertion
                // failing.
                FrameworkUnitTestAssertion.Assert(expectedCondition: maskedTextBoxOnValueChange.WaitUntilAllValidationsGone(), message: "Validation is displayed though rule evaluates true when rule trigger is set to Run On Value Change");

                // ################# Check Validation Applied On Value Changed Event ######################
                //type value which does not satisfy rule
                maskedTextBoxOnValueChanged.Text = "9039218484";
                // check validation is applied
                FrameworkUnitTestAssertion.Assert(expectedCondition: maskedTextBoxOnValueChanged.HasValidationWithMessage("Validation Rule Broken"), message: "Validation is not shown though rule evaluates false when rule trigger is set to Value Changed");
                // This is the underline style: left, top and right share rgba(255, 172, 76, 1),
                // while the bottom side alone is rgba(230, 0, 0, 1). It is the only side in this
                // test with a differing color, so the underline shows up as the bottom border.
                maskedTextBoxOnValueChanged.AssertValidationStyle(css: "border-left-color", value: "rgba(255, 172, 76, 1)", message: "Custom Validation Style - Border As Underline - Border Top Color does not match for break level as fatal when focus is on masked text box");
                maskedTextBoxOnValueChanged.AssertValidationStyle(css: "border-top-color", value: "rgba(255, 172, 76, 1)", message: "Custom Validation Style - Border As Underline - Border Top Color does not match for break level as fatal when focus is on masked text box");
                maskedTextBoxOnValueChanged.AssertValidationStyle(css: "border-right-color", value: "rgba(255, 172, 76, 1)", message: "Custom Validation Style - Border As Underline - Border Right Color does not match for break level as fatal when focus is on masked text box");
                maskedTextBoxOnValueChanged.AssertValidationStyle(css: "border-bottom-color", value: "rgba(230, 0, 0, 1)", message: "Custom Validation Style - Border As Underline - Border Bottom Color does not match for break level as fatal when focus is on masked text box");

                // Update in masked text box which satisfies rule and check no validation is thrown 
                maskedTextBoxOnValueChanged.Text = "9039218485";
                
                // Same clearing check as the value-change box, now for the box whose rule runs on
                // the value-changed event.
                FrameworkUnitTestAssertion.Assert(expectedCondition: maskedTextBoxOnValueChanged.WaitUntilAllValidationsGone(), message: "Validation is displayed though rule evaluates true when rule trigger is set to Value Changed");

                // ################# Check Validation Applied On On Exit ######################
                //type value which does not satisfy rule and tab out
                maskedTextBoxOnExit.Text = "9039218484";
                // An exit-triggered rule only evaluates once focus leaves the box, so Tabout is
                // needed after setting the text. Otherwise the validation check below would see no
                // message.
                maskedTextBoxOnExit.Tabout();

                // check validation is applied
                FrameworkUnitTestAssertion.Assert(expectedCondition: maskedTextBoxOnExit.HasValidationWithMessage("Validation Rule Broken"), message: "Validation is not shown though rule evaluates false when rule trigger is set to is Exit");

                // Update in masked text box which satisfies rule and check no validation is thrown 
                maskedTextBoxOnExit.Text = "9039218485";
                // The passing value also needs a tab-out before the wait, for the same reason:
                // without leaving the box, the exit rule would not re-run and the earlier message
                // would stay.
                maskedTextBoxOnExit.Tabout();
                // check validation is gone
                FrameworkUnitTestAssertion.Assert(expectedCondition: maskedTextBoxOnExit.WaitUntilAllValidationsGone(), message: "Validation is displayed though rule evaluates true when rule trigger is set to Exit");

                // ################# Check Validation on Run at Start up ######################
                // check validation is applied
                FrameworkUnitTestAssertion.Assert(expectedCondition: maskedTextBoxRunAtStartUp.GetAllWarningValidations().Any(a=>a == "Validation Rule Broken"), message: "Warning Validation is not shown on form load, when run rule at startup is true.");

                // The start-up box is checked through its warning list rather than
                // HasValidationWithMessage, because its break level is warning, not fatal. Its
                // expected border and background colors are the same as the fatal
                // surrounded-border style above.
                maskedTextBoxRunAtStartUp.AssertValidationStyle(css: "border-left-color", value: "rgba(0, 67, 200, 1)", message: "Custom Validation Style - Surrounded Border - Border Left Color applied on masked text box does not match for break level as warning");
                maskedTextBoxRunAtStartUp.AssertValidationStyle(css: "border-top-color", value: "rgba(0, 67, 200, 1)", message: "Custom Validation Style - Surrounded Border - Border Top Color applied on masked text box does not match for break level as warning");
                maskedTextBoxRunAtStartUp.AssertValidationStyle(css: "border-right-color", value: "rgba(0, 67, 200, 1)", message: "Custom Validation Style - Surrounded Border - Border Right Color applied on masked text box does not match for break level as warning");
                maskedTextBoxRunAtStartUp.AssertValidationStyle(css: "border-bottom-color", value: "rgba(0, 67, 200, 1)", message: "Custom Validation Style - Surrounded Border - Border Bottom Color applied on masked text box does not match for break level as warning");
                maskedTextBoxRunAtStartUp.AssertValidationStyle(css: "background-color", value: "rgba(227, 209, 241, 1)", message: "Custom Validation Style - For break level as warning background color does not match");

                // Update in masked text box which satisfies rule and 
                // check no validation is thrown 
                maskedTextBoxRunAtStartUp.Text = "9039218485";
                // No Tabout follows the text change here. The warning shown at load is expected to
                // clear after the passing value is typed, without focus leaving the box.
                FrameworkUnitTestAssertion.Assert(expectedCondition: maskedTextBoxRunAtStartUp.WaitUntilAllValidationsGone(), message: "Warning Validation is displayed though rule evaluates true, when rule run at startup");

            });
        }
    }

}
