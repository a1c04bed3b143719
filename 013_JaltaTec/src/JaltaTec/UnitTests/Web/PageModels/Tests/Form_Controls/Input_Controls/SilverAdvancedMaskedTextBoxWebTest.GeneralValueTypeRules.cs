/*
 * Runs three browser tests against flow pages that host advanced masked text boxes, checking how
 * rules and triggers attached to those boxes react to typing, focus changes and tabbing out. Each
 * test hands a lambda to WebTestRunner.RunTest, which supplies the WebDriver. The lambda opens a
 * page by flow ID, looks up controls by component ID and asserts that they loaded. It then types,
 * sets text or tabs out and asserts the resulting focus, text, visibility, enabled state,
 * validation messages or CSS values. Later steps in each test read state left by earlier ones, so
 * reordering steps changes what is being tested.
 */
using System;
using NUnit.Framework;
using OpenQA.Selenium;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using TorveNor.Utilities.FrameworkUnitTests;
using System.Linq;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Form_Controls.Input_Controls
{
    [TestFixture]
    public partial class SilverAdvancedMaskedTextBoxWebTest : BaseUnitTest
    {
        /// <summary>
        /// Checks four trigger kinds fired by the first box: RunValidation, GoToControl,
        /// RunDataFlow and TriggerAction. The assertion messages tie the appended letters J, L, K
        /// and H to those triggers in that order, so each key and its position in the sequence
        /// matter.
        /// </summary>
        [Test]
        public void TriggersTestForGeneralValueType()
        {
            // RunTest passes in the driver; every page object below is built from it and is used
            // only inside this lambda.
            WebTestRunner.RunTest(driver =>
            {
                // The second argument selects the flow to run, and every component ID looked up
                // below must belong to a control on that flow's form.
                RunFlowPage aPage = new RunFlowPage(driver, "49fd0679-ae5c-11e7-9c07-902b34b3f4ae");

                SilverAdvancedMaskedTextBox aMaskedTextBox1 = aPage.GetComponentByID<SilverAdvancedMaskedTextBox>("3aefcce0-8923-451f-b188-85903d492ce5");
                // DataName is set on the page object before any interaction, so later calls on box
                // 1 already see it.
                aMaskedTextBox1.DataName = "TriggersAppliedAdvancedMaskedTextBox";
                SilverAdvancedMaskedTextBox aMaskedTextBox2 = aPage.GetComponentByID<SilverAdvancedMaskedTextBox>("cfe79a42-f842-4879-9dc9-759eebaa70b2");
                SilverAdvancedMaskedTextBox aMaskedTextBox3 = aPage.GetComponentByID<SilverAdvancedMaskedTextBox>("be55eb9f-98b5-4743-bcbb-68efd643338e");
                SilverEventButton aButton = aPage.GetComponentByID<SilverEventButton>("bb258e98-8881-48af-b65f-f4b300e5fe3a");
                SilverButton aDone = aPage.GetComponentByID<SilverButton>("7150ba79-fe7e-48fd-a661-0f3e435f9b85");

                //Asserting that controls are rendered successfully on form.
                FrameworkUnitTestAssertion.Assert(aMaskedTextBox1.IsLoaded,
                    "Fail: MaskedTextBox with key triggers is not loaded on form.");
                // All five load checks run before any interaction, so a missing control fails here
                // with a named message rather than partway through the trigger steps.
                FrameworkUnitTestAssertion.Assert(aMaskedTextBox2.IsLoaded,
                    "Fail: MaskedTextBox as 'maskedTextBoxSecondForTriggerRunDataFlow' is not loaded on form.");
                FrameworkUnitTestAssertion.Assert(aMaskedTextBox3.IsLoaded,
                    "Fail: MaskedTextBox as 'maskedTextBoxThirdForTriggerActionAndRunValidation' is not loaded on form.");
                FrameworkUnitTestAssertion.Assert(aButton.IsLoaded,
                    "Fail: SilverEventButton is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(aDone.IsLoaded,
                    "Fail: SilverButton as 'Done' is not loaded on the form");

                aMaskedTextBox1.SetFocus();
                //Set focus again is added to make sure that
                //the blur event of masked textbox is fired. The content will be 
                //validated only after the event is triggered.
                aMaskedTextBox1.SetFocus();
                // Appending "J" changes the value while box 1 has focus. The assertion then
                // expects the fatal 'Validation Rule Broken' message on box 3, not on box 1,
                // because the trigger acts on another control.
                aMaskedTextBox1.AppendText("J");
                //Validation check
                FrameworkUnitTestAssertion.Assert(aMaskedTextBox3.HasValidationWithMessage("Validation Rule Broken"),
                    "Trigger Type - RunValidation not working. Fatal validation was expected on Masked Text Box Box 3 but no validation found.");

                // Focus is put back on box 1 before each append, because an earlier trigger may
                // have moved it. The GoToControl step below moves it to Done, for example.
                aMaskedTextBox1.SetFocus();
                aMaskedTextBox1.AppendText("L");
                // The wait variant is used because focus moves to Done only after the trigger
                // fired by the "L" keystroke has run, not at the moment the key is sent.
                FrameworkUnitTestAssertion.Assert(aDone.IsActiveWithWait(),
                    "Trigger Type - GoToControl not working. Done button is expected to get focus.");
                //So that textbox1 will not  trigger valuechange validation as it is
                //focused for some other test/validations.
                aMaskedTextBox1.SetFocus();
                // Setting Text to "Test" gives box 1 a known value. The RunDataFlow check expects
                // this string in box 2, and the TriggerAction check expects it in box 3.
                aMaskedTextBox1.Text = "Test";

                //trigger to data flow on valuechange
                aMaskedTextBox1.AppendText("K");
                // Box 2 gets up to five seconds to show "Test", since the data flow started by the
                // "K" value change completes after the keystroke.
                aMaskedTextBox2.AssertUntilTextMatch("Test",
                    "Trigger Type - RunDataFlow not working on Masked Text Box..", TimeSpan.FromSeconds(5));
                // Focus is restored again because the data flow step above ran with focus possibly
                // elsewhere, and the next append must land in box 1.
                aMaskedTextBox1.SetFocus();
                // The "H" append raises another value change. Box 3 is then expected to show
                // "Test" within five seconds, which is the check for the TriggerAction trigger.
                aMaskedTextBox1.AppendText("H");
                //trigger to rule on valuechange
                aMaskedTextBox3.AssertUntilTextMatch("Test", "Trigger Type - TriggerAction not working.",
                    TimeSpan.FromSeconds(5));
            });
        }

        /// <summary>
        /// Checks rules that hide or show and disable or enable other boxes when the trigger box
        /// changes or loses focus. It then checks that the same rules undo those effects when they
        /// evaluate false. Finally it checks that data still passes through a box the rules left
        /// disabled.
        /// </summary>
        [Test]
        public void VisibilityRuleTestForGeneralValueType()
        {
            // All controls below are fetched from one page instance, so the show, hide, enable and
            // disable assertions read the live state of the same form.
            WebTestRunner.RunTest(driver =>
            {
                RunFlowPage aPage = new RunFlowPage(driver, "aa5761ac-ae73-11e7-9c07-902b34b3f4ae");
                // This box drives every rule in the test; the other boxes only react to its value
                // and to focus leaving it.
                SilverAdvancedMaskedTextBox aMaskedTextBoxTriggerMuliple = aPage.GetComponentByID<SilverAdvancedMaskedTextBox>("57065d32-1301-4e03-b936-8efc742feeaa");
                FrameworkUnitTestAssertion.Assert(aMaskedTextBoxTriggerMuliple.IsLoaded,
                    "Fail: MaskedTextBox which triggers different rules is not loaded on form.");
                SilverAdvancedMaskedTextBox aMaskedTextBoxGetHidenShowWhenTriggerIsValueChange = aPage.GetComponentByID<SilverAdvancedMaskedTextBox>("48a5cc34-de53-42f0-bd71-977f586c6b83");
                SilverAdvancedMaskedTextBox aMaskedTextBoxGetEnableDisableWhenTriggerWhenExit = aPage.GetComponentByID<SilverAdvancedMaskedTextBox>("230d749d-1733-4589-bba0-c1d4e4ba5b21");
                SilverAdvancedMaskedTextBox aMaskedTextBoxGetEnableDisableWhenTriggerIsValueChange = aPage.GetComponentByID<SilverAdvancedMaskedTextBox>("eb94988a-75a6-4cba-9e82-912991d743f6");
                SilverAdvancedMaskedTextBox aMaskedTextBoxGetHiddenShowAfterTriggerRun = aPage.GetComponentByID<SilverAdvancedMaskedTextBox>("8764eced-1b52-4488-a94c-fb3e39821f39");
                SilverAdvancedMaskedTextBox aMaskedTextBoxGetHiddenShowAfterTriggerRunWhenValueChange = aPage.GetComponentByID<SilverAdvancedMaskedTextBox>("4a32e5ed-fac3-4ef2-b140-f144e693bfb6");
                SilverAdvancedMaskedTextBox aMaskedTextBoxGetInitiallyHiddenShowWhenTriggerIsValueChange = aPage.GetComponentByID<SilverAdvancedMaskedTextBox>("72c14fec-5910-4dd9-99e6-d770085d4ca2");
                SilverAdvancedMaskedTextBox aMaskedTextBoxGetInitiallyEnableDisableWhenTriggerWhenExit = aPage.GetComponentByID<SilverAdvancedMaskedTextBox>("a655a551-680f-4402-99a8-4739d29be936");
                SilverAdvancedMaskedTextBox aMaskedTextBoxGetInitiallyEnableDisableWhenTriggerIsValueChange = aPage.GetComponentByID<SilverAdvancedMaskedTextBox>("719acea7-60f2-4a83-a51a-9b2f379728f8");
                SilverAdvancedMaskedTextBox aMaskedTextBoxDataProducer = aPage.GetComponentByID<SilverAdvancedMaskedTextBox>("3b67e513-90dd-4c9b-94ff-e4bd7dada185");
                SilverAdvancedMaskedTextBox aMaskedTextBoxDataConsumer = aPage.GetComponentByID<SilverAdvancedMaskedTextBox>("6ee19ec2-2b99-43ed-acb5-12776f007d2c");

                // The producer and consumer are checked for loading here, although they are used
                // only in the final data flow step.
                FrameworkUnitTestAssertion.Assert(aMaskedTextBoxDataProducer.IsLoaded,
                    "Fail: MaskedTextBox as 'dataProducer' is not loaded on form.");
                FrameworkUnitTestAssertion.Assert(aMaskedTextBoxDataConsumer.IsLoaded,
                    "Fail: MaskedTextBox as 'dataConsumer' is not loaded on form.");

                // These two assertions run before any typing, so they check the startup state:
                // rules set to run at startup have already hidden one box and disabled another.
                FrameworkUnitTestAssertion.Assert(aMaskedTextBoxGetInitiallyHiddenShowWhenTriggerIsValueChange.IsHiddenWithWait(),
                    "Masked Text Box is expected to hidden when Run rule at start up is true");
                FrameworkUnitTestAssertion.Assert(aMaskedTextBoxGetHidenShowWhenTriggerIsValueChange.IsDisabledWithWait(),
                    "Masked Text Box is expected to be disabled when Run rule at start up is true");

                // Setting "admin" makes the rules evaluate true. Each following assertion allows
                // up to ten seconds for a value-change-triggered effect to show.
                aMaskedTextBoxTriggerMuliple.Text = "admin";
                FrameworkUnitTestAssertion.Assert(aMaskedTextBoxGetHiddenShowAfterTriggerRunWhenValueChange.IsVisibleWithWait(TimeSpan.FromSeconds(10)),
                    "Masked Text Box is expected to get visible when rule gets trigger on value change, but it is hidden.");
                FrameworkUnitTestAssertion.Assert(aMaskedTextBoxGetHidenShowWhenTriggerIsValueChange.IsEnabledWithWait(TimeSpan.FromSeconds(10)),
                    "Masked Text Box is expected to get enable when rule gets trigger on value change, but it is disabled");
                //It is for the validation of "Run Rule On Value Change" rule.
                FrameworkUnitTestAssertion.Assert(aMaskedTextBoxGetInitiallyEnableDisableWhenTriggerWhenExit.IsVisibleWithWait(TimeSpan.FromSeconds(10)),
                    "Masked Text Box is expected to get visible when rule run on value change, but it is hidden.");
                // Value-change rules are checked before any Tabout, so these effects must come
                // from the value change alone and not from leaving the box.
                FrameworkUnitTestAssertion.Assert(aMaskedTextBoxGetEnableDisableWhenTriggerIsValueChange.IsEnabledWithWait(TimeSpan.FromSeconds(10)),
                    "Masked Text Box is expected to get enable when rule run on value change, but it is disabled");
                //'maskedTextBoxGetInitiallyHiddenShowWhenTriggerIsValueChange' and
                //'maskedTextBoxGetInitiallyEnableDisableWhenTriggerIsValueChange' were
                //initially hidden/disable as there was no trigger to control get hidden/disable
                //on startup.
                FrameworkUnitTestAssertion.Assert(aMaskedTextBoxGetInitiallyEnableDisableWhenTriggerIsValueChange.IsVisibleWithWait(TimeSpan.FromSeconds(10)),
                    "Initially  hidden Masked Text Box is expected to get visible when rule gets trigger on value change, but it is hidden.");
                // This box started disabled, so becoming enabled here shows the rule switching a
                // startup state, not merely keeping a default.
                FrameworkUnitTestAssertion.Assert(aMaskedTextBoxGetHiddenShowAfterTriggerRun.IsEnabledWithWait(TimeSpan.FromSeconds(10)),
                    "Initially disabled Masked Text Box is expected to get enable when rule gets trigger on value change, but it is disabled");
                // Tabout moves focus out of the trigger box, which fires the exit-triggered rules.
                // The two boxes checked next are expected to change only now, after the
                // value-change checks.
                aMaskedTextBoxTriggerMuliple.Tabout();
                FrameworkUnitTestAssertion.Assert(aMaskedTextBoxGetInitiallyHiddenShowWhenTriggerIsValueChange.IsVisibleWithWait(TimeSpan.FromSeconds(10)),
                    "Masked Text Box is expected to get visible when rule gets trigger on exit/focus-out, but it is hidden.");
                // The enable check follows the visibility check because both come from the same
                // exit trigger, and both are given ten seconds to apply.
                FrameworkUnitTestAssertion.Assert(aMaskedTextBoxGetEnableDisableWhenTriggerWhenExit.IsEnabledWithWait(TimeSpan.FromSeconds(10)),
                    "Masked Text Box is expected to get enable when rule gets trigger on exit/focus-out, but it is disabled");

                //Assert the reverse operation, the rule evaluating to false will
                //toggle that changes applied or below test.
                aMaskedTextBoxTriggerMuliple.Text = Keys.Backspace;
                //This gets hidden because control to set is on evaluation to false
                FrameworkUnitTestAssertion.Assert(aMaskedTextBoxGetHiddenShowAfterTriggerRunWhenValueChange.IsHiddenWithWait(TimeSpan.FromSeconds(10)),
                    "Masked Text Box is expected to get hidden when rule gets trigger on value change and evaluates as false, but it is visible.");
                // With the trigger text replaced by the backspace key sequence, the rules are
                // expected to evaluate false. The boxes shown or enabled after "admin" must now be
                // hidden or disabled again.
                FrameworkUnitTestAssertion.Assert(aMaskedTextBoxGetHidenShowWhenTriggerIsValueChange.IsDisabledWithWait(TimeSpan.FromSeconds(10)),
                    "Masked Text Box is expected to get disabled when rule gets trigger on value change and evaluates as false, but it is enable");
                FrameworkUnitTestAssertion.Assert(aMaskedTextBoxGetInitiallyEnableDisableWhenTriggerWhenExit.IsHiddenWithWait(TimeSpan.FromSeconds(10)),
                    "Masked Text Box is expected to get hidden when rule run on value change and evaluates as false, but it is visible.");
                // Value-change rules reverse here without a Tabout; the exit-triggered boxes stay
                // untouched until the next Tabout.
                FrameworkUnitTestAssertion.Assert(aMaskedTextBoxGetEnableDisableWhenTriggerIsValueChange.IsDisabledWithWait(TimeSpan.FromSeconds(10)),
                    "Masked Text Box is expected to get disabled when rule run on value change and evaluates as false, but it is enable");

                //Assert reverse rule operation on controls with initial state as non-visible/disabled.
                FrameworkUnitTestAssertion.Assert(aMaskedTextBoxGetInitiallyEnableDisableWhenTriggerIsValueChange.IsHiddenWithWait(TimeSpan.FromSeconds(10)),
                    "Initially hidden Masked Text Box is expected to get hidden when rule gets trigger on value change and evaluates as false, but it is visible.");
                // Boxes that started hidden or disabled go back to that state when the rule turns
                // false, so the rule is checked to toggle both ways and not apply only once.
                FrameworkUnitTestAssertion.Assert(aMaskedTextBoxGetHiddenShowAfterTriggerRun.IsDisabledWithWait(TimeSpan.FromSeconds(10)),
                    "Initially disabled Masked Text Box is expected to get disabled when rule gets trigger on value change and evaluates as false, but it is enable");

                ////////Exit toggle rule reverse test
                aMaskedTextBoxTriggerMuliple.Tabout();
                //This gets hidden because control to set is on evaluation to false
                FrameworkUnitTestAssertion.Assert(aMaskedTextBoxGetInitiallyHiddenShowWhenTriggerIsValueChange.IsHiddenWithWait(TimeSpan.FromSeconds(10)),
                    "Masked Text Box is expected to get hidden when rule gets trigger on exit/focus-out and evaluates as false, but it is visible.");
                // The second Tabout reruns the exit-triggered rules with the false value,
                // reversing the two exit-driven changes asserted after the first Tabout.
                FrameworkUnitTestAssertion.Assert(aMaskedTextBoxGetEnableDisableWhenTriggerWhenExit.IsDisabledWithWait(TimeSpan.FromSeconds(10)),
                    "Masked Text Box is expected to get disabled when rule gets trigger on exit/focus-out and evaluates as false, but it is enable");

                //reverse validation applied on maskedTextBoxGetEnableDisableWhenTriggerIsValueChange
                aMaskedTextBoxGetHidenShowWhenTriggerIsValueChange.AssertTextInputStyle("color",
                    "rgba(255, 255, 255, 0)",
                    "Fail: Expected color of maskedTextBoxGetEnableDisableWhenTriggerIsValueChange as transparent(rgba(255, 255, 255, 0))");

                //dataflow result check after rule reverse operation
                aMaskedTextBoxDataProducer.Text = "Decisions";
                //Assert that before being disabled the value is consumend by masked text box
                //with valuechange trigger.
                aMaskedTextBoxGetHidenShowWhenTriggerIsValueChange.AssertUntilTextMatch("Decisions",
                    "maskedTextBoxGetEnableDisableWhenTriggerIsValueChange does not have expected value when it is disabled, after passing from dataProducer . " +
                    "Expected value as: 'Decisions' Getting:'" + aMaskedTextBoxGetHidenShowWhenTriggerIsValueChange.Text + "'");
                // The producer text "Decisions", set just above, is expected to pass through the
                // disabled box and then reach the consumer. The consumer's Text inside the message
                // is read when the message string is built, before the wait starts, so it can show
                // an older value than the one that failed.
                aMaskedTextBoxDataConsumer.AssertUntilTextMatch("Decisions",
                    "dataConsumer does not have expected value, after passing " + 
                    "from maskedTextBoxGetEnableDisableWhenTriggerIsValueChange which is disabled. Expected value as: 'Decisions' Getting:'" + aMaskedTextBoxDataConsumer.Text + "'");
                //maskedTextBoxGetEnableDisableWhenTriggerWhenExit which is disabled
                //but expected to have enabled.
                aMaskedTextBoxGetEnableDisableWhenTriggerWhenExit.AssertTextInputStyle("color",
                    "rgba(0, 0, 0, 1)",
                    "Fail: Expected CSS property - color of maskedTextBoxGetEnableDisableWhenTriggerWhenExit as rgba(0, 0, 0, 1))");
            });
        }

        /// <summary>
        /// Checks fatal validation for three trigger settings, each broken by "ad" and cleared by
        /// "admin": value change, value change while focused, and exit. It then checks a warning
        /// rule that runs at startup and verifies the custom validation colours for both break
        /// levels.
        /// </summary>
        [Test]
        public void ValidationRuleTestForGeneralValueType()
        {
            // Each box below has its own rule trigger. The boxes are exercised one after another,
            // and each is left valid before the next is tested.
            WebTestRunner.RunTest(driver =>
            {
                RunFlowPage aPage = new RunFlowPage(driver, "596f839e-ae77-11e7-9c07-902b34b3f4ae");
                SilverButton aButton = aPage.GetComponentByID<SilverButton>("fa914bf3-caaf-4c84-9505-7169980113fa");
                SilverAdvancedMaskedTextBox aMaskedTextBoxValueChanged = aPage.GetComponentByID<SilverAdvancedMaskedTextBox>("26c8af29-051e-427b-8863-49bafd67e830");
                SilverAdvancedMaskedTextBox aMaskedTextBoxValueChangedFocused = aPage.GetComponentByID<SilverAdvancedMaskedTextBox>("3d041f8d-6019-43f8-ac3d-3c1f371bbcc6");
                SilverAdvancedMaskedTextBox aMaskedTextBoxValueExit = aPage.GetComponentByID<SilverAdvancedMaskedTextBox>("f15647c6-a0f5-4355-812a-d0c9dfacbbb0");
                SilverAdvancedMaskedTextBox aMaskedTextBoxRunRuleOnStartup = aPage.GetComponentByID<SilverAdvancedMaskedTextBox>("4cc2c8ca-c533-4c8e-9920-074bc5b99603");
                // The startup box is checked first, although it is exercised last, so a missing
                // control fails before any typing happens.
                FrameworkUnitTestAssertion.Assert(aMaskedTextBoxRunRuleOnStartup.IsLoaded,
                    "Fail: MaskedTextBox which triggers rule on startup is not loaded on form.");
                FrameworkUnitTestAssertion.Assert(aMaskedTextBoxValueChanged.IsLoaded,
                    "Fail: MaskedTextBox which triggers rule on value change not loaded on form");
                FrameworkUnitTestAssertion.Assert(aMaskedTextBoxValueChangedFocused.IsLoaded,
                    "Fail: MaskedTextBox which triggers rule run rule on value change event is not loaded on form");
                FrameworkUnitTestAssertion.Assert(aMaskedTextBoxValueExit.IsLoaded,
                    "Fail: MaskedTextBox which triggers rule on exit event is not loaded on form");
                FrameworkUnitTestAssertion.Assert(aButton.IsLoaded,
                    "Fail: Button control is not loaded on form.");

                //assert fatal validation on value changed
                aMaskedTextBoxValueChanged.Text = "ad";
                // "ad" breaks the rule on value change, so the message must appear without any
                // Tabout.
                FrameworkUnitTestAssertion.Assert(aMaskedTextBoxValueChanged.HasValidationWithMessage("Validation Rule Broken"),
                    "Validation is not shown though rule evaluates false when rule trigger is set to Run On Value Change");
                // Each border side is asserted separately because each is its own CSS property;
                // together with the background, these five checks describe the surrounded-border
                // style for the fatal level.
                aMaskedTextBoxValueChanged.AssertValidationStyle("border-left-color",
                    "rgba(0, 67, 200, 1)",
                    "Custom Validation Style - Surrounded Border - Border Left Color applied on masked text box does not match for break level as fatal");
                aMaskedTextBoxValueChanged.AssertValidationStyle("border-top-color",
                    "rgba(0, 67, 200, 1)",
                    "Custom Validation Style - Surrounded Border - Border Top Color applied on masked text box does not match for break level as fatal");
                aMaskedTextBoxValueChanged.AssertValidationStyle("border-right-color",
                    "rgba(0, 67, 200, 1)",
                    "Custom Validation Style - Surrounded Border - Border Right Color applied on masked text box does not match for break level as fatal");
                aMaskedTextBoxValueChanged.AssertValidationStyle("border-bottom-color",
                    "rgba(0, 67, 200, 1)",
                    "Custom Validation Style - Surrounded Border - Border Bottom Color applied on masked text box does not match for break level as fatal");
                aMaskedTextBoxValueChanged.AssertValidationStyle("background-color",
                    "rgba(227, 209, 241, 1)",
                    "Custom Validation Style - For break level as fatal background color does not match");
                // Setting "admin" satisfies the rule. WaitUntilAllValidationsGone returns a bool
                // that the assertion checks, so a validation that never clears fails here.
                aMaskedTextBoxValueChanged.Text = "admin";
                FrameworkUnitTestAssertion.Assert(aMaskedTextBoxValueChanged.WaitUntilAllValidationsGone(),
                    "Validation is displayed though rule evaluates true when rule trigger is set to Run On Value Change");

                //assert fatal validation on value focused
                aMaskedTextBoxValueChangedFocused.Text = "ad";
                FrameworkUnitTestAssertion.Assert(aMaskedTextBoxValueChangedFocused.HasValidationWithMessage("Validation Rule Broken"),
                    "Validation is not shown though rule evaluates false when rule trigger is set to Value Changed");
                // In the underline style, three sides share one colour and only the bottom border
                // differs, which is why the bottom check below expects another value.
                aMaskedTextBoxValueChangedFocused.AssertValidationStyle("border-left-color",
                    "rgba(255, 172, 76, 1)",
                    "Custom Validation Style - Border As Underline - Border Top Color does not match for break level as fatal when focus is on masked text box");
                aMaskedTextBoxValueChangedFocused.AssertValidationStyle("border-top-color",
                    "rgba(255, 172, 76, 1)",
                    "Custom Validation Style - Border As Underline - Border Top Color does not match for break level as fatal when focus is on masked text box");
                aMaskedTextBoxValueChangedFocused.AssertValidationStyle("border-right-color",
                    "rgba(255, 172, 76, 1)",
                    "Custom Validation Style - Border As Underline - Border Right Color does not match for break level as fatal when focus is on masked text box");
                aMaskedTextBoxValueChangedFocused.AssertValidationStyle("border-bottom-color",
                    "rgba(230, 0, 0, 1)",
                    "Custom Validation Style - Border As Underline - Border Bottom Color does not match for break level as fatal when focus is on masked text box");
                aMaskedTextBoxValueChangedFocused.Text = "admin";
                FrameworkUnitTestAssertion.Assert(aMaskedTextBoxValueChangedFocused.WaitUntilAllValidationsGone(),
                    "Validation is displayed though rule evaluates true when rule trigger is set to Value Changed");

                //assert fatal validation on exit
                aMaskedTextBoxValueExit.Text = "ad";
                // The exit trigger fires when focus leaves the box, so a Tabout follows each text
                // change in this part; the validation checks rely on it.
                aMaskedTextBoxValueExit.Tabout();
                FrameworkUnitTestAssertion.Assert(aMaskedTextBoxValueExit.HasValidationWithMessage("Validation Rule Broken"),
                    "Validation is not shown though rule evaluates false when rule trigger is set to is Exit");
                aMaskedTextBoxValueExit.Text = "admin";
                // Tabbing out again after "admin" reruns the exit rule with a passing value, which
                // should clear the validation raised above.
                aMaskedTextBoxValueExit.Tabout();
                FrameworkUnitTestAssertion.Assert(aMaskedTextBoxValueExit.WaitUntilAllValidationsGone(),
                    "Validation is displayed though rule evaluates true when rule trigger is set to Exit");
                
                //assert warning validation on page load trigger
                FrameworkUnitTestAssertion.Assert(aMaskedTextBoxRunRuleOnStartup.GetAllWarningValidations().Any(a => a == "Validation Rule Broken"),
                    "Warning Validation is not shown on form load, when run rule at startup is true.");
                // Nothing has been typed into this box yet, so the warning it shows comes from the
                // rule run at startup. Its style is checked against the same colours as the fatal
                // surrounded-border case.
                aMaskedTextBoxRunRuleOnStartup.AssertValidationStyle("border-left-color",
                    "rgba(0, 67, 200, 1)",
                    "Custom Validation Style - Surrounded Border - Border Left Color applied on masked text box does not match for break level as warning");
                aMaskedTextBoxRunRuleOnStartup.AssertValidationStyle("border-top-color",
                    "rgba(0, 67, 200, 1)",
                    "Custom Validation Style - Surrounded Border - Border Top Color applied on masked text box does not match for break level as warning");
                aMaskedTextBoxRunRuleOnStartup.AssertValidationStyle("border-right-color",
                    "rgba(0, 67, 200, 1)",
                    "Custom Validation Style - Surrounded Border - Border Right Color applied on masked text box does not match for break level as warning");
                aMaskedTextBoxRunRuleOnStartup.AssertValidationStyle("border-bottom-color",
                    "rgba(0, 67, 200, 1)",
                    "Custom Validation Style - Surrounded Border - Border Bottom Color applied on masked text box does not match for break level as warning");
                aMaskedTextBoxRunRuleOnStartup.AssertValidationStyle("background-color",
                    "rgba(227, 209, 241, 1)",
                    "Custom Validation Style - For break level as warning background color does not match");
                // Setting "admin" is expected to clear the startup warning, so the same rule must
                // also rerun on later value changes.
                aMaskedTextBoxRunRuleOnStartup.Text = "admin";
                FrameworkUnitTestAssertion.Assert(aMaskedTextBoxRunRuleOnStartup.WaitUntilAllValidationsGone(),
                    "Warning Validation is displayed though rule evaluates true, when rule run at startup");
            });
        }
    }
}
