/*
 * Runs four browser tests of the advanced masked text box, covering triggers and visibility and
 * validation rules for email values and data flows for currency values. Each test passes a
 * callback to WebTestRunner.RunTest, which hands it a web driver. The callback builds a
 * RunFlowPage for one form ID, looks up controls by ID, and asserts that they loaded. It then
 * types, sets Text, tabs out or clicks, and asserts on the other controls. The tests share no
 * state with each other, but within a test every step relies on the field values and rule results
 * left by the steps before it.
 */
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium;
using OpenQA.Selenium.Support.PageObjects;
using OpenQA.Selenium.Support.UI;
using System;
using System.Linq;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using OpenQA.Selenium.Remote;
namespace JaltaTec.UnitTests.Web.PageModels.Tests.Form_Controls.Input_Controls
{
    /// <summary>
    /// Advanced MaskedTextBox is a wrapper for silver TextBox control. This class contains tests for SilverAdvancedMaskedTextBox.
    /// </summary>
    [TestFixture]
    public partial class SilverAdvancedMaskedTextBoxWebTest : BaseUnitTest
    {
		/// <summary>
        /// Test for Trigger type:
        /// - Trigger At Value Change of MaskedTextBox
        /// - Run Data Flow On Trigger
        /// - Run Rule On Trigger
        /// - Go To Control On Trigger
        /// - Attach Trigger Action
        /// - Run Validation / Run Post Back (Configurable)
        /// 
        /// - One step removed. Below triggers are not avialable for advanced controls.
        ///  1. onchanging
        /// 2. onmouseup
        ///  3. inputchanged
        /// </summary>
        [Test]
		public void TriggersTestForEmailAddressValueType()
		{
			// The whole test body runs inside this callback, and every page and control object
			// below is built from the driver that RunTest passes in.
			WebTestRunner.RunTest(driver =>
			{
                // Only controls on the form opened by this ID are looked up below, so every
                // component ID that follows must belong to that form.
                var target = new RunFlowPage(driver, "295a6bf3-af1a-11e7-9c09-902b34b3f4ae");
                // This box is the one the test types into; the triggers configured on it are what
                // change the other two boxes and the Done button.
                var triggersApplied = target.GetComponentByID<SilverAdvancedMaskedTextBox>("3aefcce0-8923-451f-b188-85903d492ce5");
                // Only this wrapper gets a DataName here; the other two masked text boxes keep
                // whatever GetComponentByID gave them.
                triggersApplied.DataName = "TriggersAppliedAdvancedMaskedTextBox";
                var maskedTextBoxSecondForTriggerDataFlow = target.GetComponentByID<SilverAdvancedMaskedTextBox>("cfe79a42-f842-4879-9dc9-759eebaa70b2");
                var maskedTextBoxThirdForTriggerActionAndRunValidation = target.GetComponentByID<SilverAdvancedMaskedTextBox>("be55eb9f-98b5-4743-bcbb-68efd643338e");
                var buttonEvent = target.GetComponentByID<SilverEventButton>("bb258e98-8881-48af-b65f-f4b300e5fe3a");
                var buttonDone = target.GetComponentByID<SilverButton>("7150ba79-fe7e-48fd-a661-0f3e435f9b85");
                // Every control is checked for load before any typing, so a missing control fails
                // with a clear message rather than a later unrelated assertion.
                FrameworkUnitTestAssertion.Assert(triggersApplied.IsLoaded, "Fail: MaskedTextBox with key triggers is not loaded on form.");
                FrameworkUnitTestAssertion.Assert(maskedTextBoxSecondForTriggerDataFlow.IsLoaded, $"Fail: MaskedTextBox as 'maskedTextBoxSecondForTriggerRunDataFlow' is not loaded on form.");
                FrameworkUnitTestAssertion.Assert(maskedTextBoxThirdForTriggerActionAndRunValidation.IsLoaded, $"Fail: MaskedTextBox as 'maskedTextBoxThirdForTriggerActionAndRunValidation' is not loaded on form.");
                FrameworkUnitTestAssertion.Assert(buttonEvent.IsLoaded, "Fail: SilverEventButton is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(buttonDone.IsLoaded, "Fail: SilverButton as 'Done' is not loaded on the form");
                // Focus is placed in the trigger box before each keystroke, because AppendText
                // types into this control and the key triggers are expected to fire from it.
                triggersApplied.SetFocus();
                triggersApplied.SetFocus();
                // After "J" is typed, the next assertion expects box 3 to show the "Validation
                // Rule Broken" message, which tests the RunValidation trigger.
                triggersApplied.AppendText("J");
                FrameworkUnitTestAssertion.Assert(maskedTextBoxThirdForTriggerActionAndRunValidation.HasValidationWithMessage("Validation Rule Broken") , "Trigger Type - RunValidation not working. Fatal validation was expected on Masked Text Box Box 3 but no validation found.");
                triggersApplied.SetFocus();
                // After "L" is typed, the Done button is expected to become the active element,
                // which tests the GoToControl trigger; the wait covers the delay before focus
                // moves.
                triggersApplied.AppendText("L");
                FrameworkUnitTestAssertion.Assert(buttonDone.IsActiveWithWait(), "Trigger Type - GoToControl not working. Done button is expected to get focus.");
                // Focus is taken back from the Done button, since the GoToControl step on the line
                // above moved it there.
                triggersApplied.SetFocus();
                // The full email is set first so that the data flow has a known value to copy; the
                // expected text checked afterwards is this value without the appended "K".
                triggersApplied.Text = "admin@.com";
                triggersApplied.AppendText("K");
                // AssertUntilTextMatch keeps checking for up to 5 seconds, because the RunDataFlow
                // result arrives after the "K" key rather than at once.
                maskedTextBoxSecondForTriggerDataFlow.AssertUntilTextMatch("admin@.com", "Trigger Type - RunDataFlow not working on Masked Text Box.", TimeSpan.FromSeconds(5d));
                triggersApplied.SetFocus();
                // "H" is typed while the field still holds the value from the data-flow step, and
                // the attached trigger action is expected to copy "admin@.com" into box 3.
                triggersApplied.AppendText("H");
                maskedTextBoxThirdForTriggerActionAndRunValidation.AssertUntilTextMatch("admin@.com", "Trigger Type - TriggerAction not working.", TimeSpan.FromSeconds(5d));

            });
		}

        /// <summary>
        /// This method contains tests for Visibility Rule:
        /// 1. Rule gets Run On Trigger (Exit / Value Changed) 
        /// 2. Rule Evaluates to True (Show/ Disable/ No Action)
        /// 3. Rule Evaluates to False (Show / Disable / No Action)
        /// Advanced Masked Text Box tests
        /// </summary>
        [Test]
        public void VisibilityRuleTestForEmailAddressValueType()
        {
            // Each rule result is checked with a wait method, because rule effects reach the page
            // some time after the input changes.
            WebTestRunner.RunTest(driver =>
            {
                // The form opened here holds one input box and eight target boxes, each set up
                // with a different rule trigger and a different show or enable action.
                var target = new RunFlowPage(driver, "295a6b67-af1a-11e7-9c09-902b34b3f4ae");
                // This box drives every rule on the form, so each Text change and Tabout below can
                // change all eight targets.
                var maskedTextBoxWhichTriggersDifferentRules = target.GetComponentByID<SilverAdvancedMaskedTextBox>("57065d32-1301-4e03-b936-8efc742feeaa");
                FrameworkUnitTestAssertion.Assert(maskedTextBoxWhichTriggersDifferentRules.IsLoaded, "Fail: MaskedTextBox which triggers different rules is not loaded on form.");
                var maskedTextBoxEnablesOnValueChange = target.GetComponentByID<SilverAdvancedMaskedTextBox>("48a5cc34-de53-42f0-bd71-977f586c6b83");
                var maskedTextBoxEnablesOnExit = target.GetComponentByID<SilverAdvancedMaskedTextBox>("230d749d-1733-4589-bba0-c1d4e4ba5b21");
                var maskedTextBoxEnablesOnRunOnValueChange = target.GetComponentByID<SilverAdvancedMaskedTextBox>("eb94988a-75a6-4cba-9e82-912991d743f6");
                var maskedTextBoxDisabledOnFormLoadEnablesOnValueChange = target.GetComponentByID<SilverAdvancedMaskedTextBox>("8764eced-1b52-4488-a94c-fb3e39821f39");
                var maskedTextBoxShowsOnValueChange = target.GetComponentByID<SilverAdvancedMaskedTextBox>("4a32e5ed-fac3-4ef2-b140-f144e693bfb6");
                var maskedTextBoxShowsOnExit = target.GetComponentByID<SilverAdvancedMaskedTextBox>("72c14fec-5910-4dd9-99e6-d770085d4ca2");
                var maskedTextBoxShowsOnRunOnValueChange = target.GetComponentByID<SilverAdvancedMaskedTextBox>("a655a551-680f-4402-99a8-4739d29be936");
                var maskedTextBoxHiddenOnFormLoadShowsOnValueChange = target.GetComponentByID<SilverAdvancedMaskedTextBox>("719acea7-60f2-4a83-a51a-9b2f379728f8");
                // These two checks run before any input, so they test the state that the startup
                // rules leave on the form, using the default wait.
                FrameworkUnitTestAssertion.Assert(maskedTextBoxShowsOnExit.IsHiddenWithWait(), "Masked Text Box is expected to hidden when Run rule at start up is true");
                FrameworkUnitTestAssertion.Assert(maskedTextBoxEnablesOnValueChange.IsDisabledWithWait(), "Masked Text Box is expected to be disabled when Run rule at start up is true");
                // The value contains "@" and is expected to make the rules evaluate true; the
                // value-change rules should react without the field losing focus.
                maskedTextBoxWhichTriggersDifferentRules.Text = "admin@sample.example";
                // Each check below allows up to 10 seconds for the rule result to show.
                FrameworkUnitTestAssertion.Assert(maskedTextBoxShowsOnValueChange.IsVisibleWithWait(TimeSpan.FromSeconds(10d)), $"Masked Text Box is expected to get visible when rule gets trigger on value change, but it is hidden.");
                FrameworkUnitTestAssertion.Assert(maskedTextBoxEnablesOnValueChange.IsEnabledWithWait(TimeSpan.FromSeconds(10d)), "Masked Text Box is expected to get enable when rule gets trigger on value change, but it is disabled");
                FrameworkUnitTestAssertion.Assert(maskedTextBoxShowsOnRunOnValueChange.IsVisibleWithWait(TimeSpan.FromSeconds(10d)), $"Masked Text Box is expected to get visible when rule run on value change, but it is hidden.");
                FrameworkUnitTestAssertion.Assert(maskedTextBoxEnablesOnRunOnValueChange.IsEnabledWithWait(TimeSpan.FromSeconds(10d)), "Masked Text Box is expected to get enable when rule run on value change, but it is disabled");
                // The hidden-on-load and disabled-on-load boxes are expected to turn visible and
                // enabled by the same value change as the others.
                FrameworkUnitTestAssertion.Assert(maskedTextBoxHiddenOnFormLoadShowsOnValueChange.IsVisibleWithWait(TimeSpan.FromSeconds(10d)), $"Initially  hidden Masked Text Box is expected to get visible when rule gets trigger on value change, but it is hidden.");
                FrameworkUnitTestAssertion.Assert(maskedTextBoxDisabledOnFormLoadEnablesOnValueChange.IsEnabledWithWait(TimeSpan.FromSeconds(10d)), "Initially disabled Masked Text Box is expected to get enable when rule gets trigger on value change, but it is disabled");
                // Only tabbing out fires the exit rules, so the two exit-trigger boxes are not
                // checked until after this call.
                maskedTextBoxWhichTriggersDifferentRules.Tabout();
                FrameworkUnitTestAssertion.Assert(maskedTextBoxShowsOnExit.IsVisibleWithWait(TimeSpan.FromSeconds(10d)), $"Masked Text Box is expected to get visible when rule gets trigger on exit/focus-out, but it is hidden.");
                FrameworkUnitTestAssertion.Assert(maskedTextBoxEnablesOnExit.IsEnabledWithWait(TimeSpan.FromSeconds(10d)), "Masked Text Box is expected to get enable when rule gets trigger on exit/focus-out, but it is disabled");
                // "admin.com" has no "@", and every target below is expected to switch back, which
                // shows that a false result reverses the show and enable actions.
                maskedTextBoxWhichTriggersDifferentRules.Text = "admin.com";
                FrameworkUnitTestAssertion.Assert(maskedTextBoxShowsOnValueChange.IsHiddenWithWait(TimeSpan.FromSeconds(10d)), $"Masked Text Box is expected to get hidden when rule gets trigger on value change and evaluates as false, but it is visible.");
                FrameworkUnitTestAssertion.Assert(maskedTextBoxEnablesOnValueChange.IsDisabledWithWait(TimeSpan.FromSeconds(10d)), "Masked Text Box is expected to get disabled when rule gets trigger on value change and evaluates as false, but it is enable");
                FrameworkUnitTestAssertion.Assert(maskedTextBoxShowsOnRunOnValueChange.IsHiddenWithWait(TimeSpan.FromSeconds(10d)), $"Masked Text Box is expected to get hidden when rule run on value change and evaluates as false, but it is visible.");
                FrameworkUnitTestAssertion.Assert(maskedTextBoxEnablesOnRunOnValueChange.IsDisabledWithWait(TimeSpan.FromSeconds(10d)), "Masked Text Box is expected to get disabled when rule run on value change and evaluates as false, but it is enable");
                // A box hidden when the form loaded is expected to be hidden again once the rule
                // evaluates false.
                FrameworkUnitTestAssertion.Assert(maskedTextBoxHiddenOnFormLoadShowsOnValueChange.IsHiddenWithWait(TimeSpan.FromSeconds(10d)), $"Initially hidden Masked Text Box is expected to get hidden when rule gets trigger on value change and evaluates as false, but it is visible.");
                FrameworkUnitTestAssertion.Assert(maskedTextBoxDisabledOnFormLoadEnablesOnValueChange.IsDisabledWithWait(TimeSpan.FromSeconds(10d)), "Initially disabled Masked Text Box is expected to get disabled when rule gets trigger on value change and evaluates as false, but it is enable");
                // The false value is left in place and the focus moved away, so the exit-trigger
                // rules now evaluate false.
                maskedTextBoxWhichTriggersDifferentRules.Tabout();
                // These two exit checks allow only 5 seconds, where the value-change checks above
                // allow 10.
                FrameworkUnitTestAssertion.Assert(maskedTextBoxShowsOnExit.IsHiddenWithWait(TimeSpan.FromSeconds(5d)), $"Masked Text Box is expected to get hidden when rule gets trigger on exit/focus-out and evaluates as false, but it is visible.");
                FrameworkUnitTestAssertion.Assert(maskedTextBoxEnablesOnExit.IsDisabledWithWait(TimeSpan.FromSeconds(5d)), "Masked Text Box is expected to get disabled when rule gets trigger on exit/focus-out and evaluates as false, but it is enable");
            });
        }

        /// <summary>
        /// This method contains tests for validation rules on Silver Masked Text Box
        /// 1. Rule gets Run On Trigger (Value Changed/ Exit/ Run at startup)
        /// 2. Rule Evaluates to True (Hide validation message)
        /// 3. Rule Evaluates to False (Show validation message)
        /// Advanced Masked Text Box tests
        /// </summary>
        [Test]
        public void ValidationRuleTestForEmailAddressValueType()
        {
            // Each box is tested in turn with an invalid value followed by a valid one, so each
            // check relies on the value set just before it.
            WebTestRunner.RunTest(driver =>
            {
                // Every box on this form uses the same failure message, "Validation Rule Broken",
                // so the checks match that exact text.
                var target = new RunFlowPage(driver, "295a6b7f-af1a-11e7-9c09-902b34b3f4ae");
				// The button is only checked for load; nothing in this test clicks it.
				SilverButton button = target.GetComponentByID<SilverButton>("fa914bf3-caaf-4c84-9505-7169980113fa");
                var maskedTextBoxOfValidationOnValueChange = target.GetComponentByID<SilverAdvancedMaskedTextBox>("26c8af29-051e-427b-8863-49bafd67e830");
                var maskedTextBoxOfValidationOnValueChanged = target.GetComponentByID<SilverAdvancedMaskedTextBox>("3d041f8d-6019-43f8-ac3d-3c1f371bbcc6");
                var maskedTextBoxOfValidationOnExit = target.GetComponentByID<SilverAdvancedMaskedTextBox>("f15647c6-a0f5-4355-812a-d0c9dfacbbb0");
                var maskedTextBoxOfValidationOnRun = target.GetComponentByID<SilverAdvancedMaskedTextBox>("4cc2c8ca-c533-4c8e-9920-074bc5b99603");
                FrameworkUnitTestAssertion.Assert(maskedTextBoxOfValidationOnRun.IsLoaded, "Fail: MaskedTextBox which triggers rule on startup is not loaded on form.");
                FrameworkUnitTestAssertion.Assert(maskedTextBoxOfValidationOnValueChange.IsLoaded, "Fail: MaskedTextBox which triggers rule on value change not loaded on form");
                FrameworkUnitTestAssertion.Assert(maskedTextBoxOfValidationOnValueChanged.IsLoaded, "Fail: MaskedTextBox which triggers rule run rule on value change event is not loaded on form");
                FrameworkUnitTestAssertion.Assert(maskedTextBoxOfValidationOnExit.IsLoaded, "Fail: MaskedTextBox which triggers rule on exit event is not loaded on form");
                FrameworkUnitTestAssertion.Assert(button.IsLoaded, "Fail: Button control is not loaded on form.");
                // An address without "@" breaks the rule, and the value-change trigger is expected
                // to show the fatal validation with no tab out.
                maskedTextBoxOfValidationOnValueChange.Text = "admin.com";
                FrameworkUnitTestAssertion.Assert(maskedTextBoxOfValidationOnValueChange.HasValidationWithMessage("Validation Rule Broken"), "Validation is not shown though rule evaluates false when rule trigger is set to Run On Value Change");
                // AssertValidationStyle compares one CSS property at a time with an rgba string,
                // so all four sides of the surrounding border are checked separately.
                maskedTextBoxOfValidationOnValueChange.AssertValidationStyle("border-left-color", "rgba(0, 67, 200, 1)", "Custom Validation Style - Surrounded Border - Border Left Color applied on masked text box does not match for break level as fatal");
                maskedTextBoxOfValidationOnValueChange.AssertValidationStyle("border-top-color", "rgba(0, 67, 200, 1)", "Custom Validation Style - Surrounded Border - Border Top Color applied on masked text box does not match for break level as fatal");
                maskedTextBoxOfValidationOnValueChange.AssertValidationStyle("border-right-color", "rgba(0, 67, 200, 1)", "Custom Validation Style - Surrounded Border - Border Right Color applied on masked text box does not match for break level as fatal");
                maskedTextBoxOfValidationOnValueChange.AssertValidationStyle("border-bottom-color", "rgba(0, 67, 200, 1)", "Custom Validation Style - Surrounded Border - Border Bottom Color applied on masked text box does not match for break level as fatal");
                // The background colour of the fatal style is checked on its own, apart from the
                // border colours.
                maskedTextBoxOfValidationOnValueChange.AssertValidationStyle("background-color", "rgba(227, 209, 241, 1)", $"Custom Validation Style - For break level as fatal background color does not match"); 
                // A valid address should clear the message; WaitUntilAllValidationsGone waits for
                // every validation on the box to disappear.
                maskedTextBoxOfValidationOnValueChange.Text = "admin@sample.example";
                FrameworkUnitTestAssertion.Assert(maskedTextBoxOfValidationOnValueChange.WaitUntilAllValidationsGone(), "Validation is displayed though rule evaluates true when rule trigger is set to Run On Value Change");
                maskedTextBoxOfValidationOnValueChanged.Text = "admin.com";
                // The two extra arguments are passed as null, so only the message text is matched.
                FrameworkUnitTestAssertion.Assert(maskedTextBoxOfValidationOnValueChanged.HasValidationWithMessage("Validation Rule Broken", null, null), "Validation is not shown though rule evaluates false when rule trigger is set to Value Changed");
                // Left, top and right borders share one colour while the bottom border is expected
                // to have another, because this box uses the underline style.
                maskedTextBoxOfValidationOnValueChanged.AssertValidationStyle("border-left-color", "rgba(255, 172, 76, 1)", "Custom Validation Style - Border As Underline - Border Top Color does not match for break level as fatal when focus is on masked text box");
                maskedTextBoxOfValidationOnValueChanged.AssertValidationStyle("border-top-color", "rgba(255, 172, 76, 1)", "Custom Validation Style - Border As Underline - Border Top Color does not match for break level as fatal when focus is on masked text box");
                maskedTextBoxOfValidationOnValueChanged.AssertValidationStyle("border-right-color", "rgba(255, 172, 76, 1)", "Custom Validation Style - Border As Underline - Border Right Color does not match for break level as fatal when focus is on masked text box");
                // Only the bottom border uses this colour; a box that shows a full border of one
                // colour would fail this check.
                maskedTextBoxOfValidationOnValueChanged.AssertValidationStyle("border-bottom-color", "rgba(230, 0, 0, 1)", "Custom Validation Style - Border As Underline - Border Bottom Color does not match for break level as fatal when focus is on masked text box");
                maskedTextBoxOfValidationOnValueChanged.Text = "admin@sample.example";
                FrameworkUnitTestAssertion.Assert(maskedTextBoxOfValidationOnValueChanged.WaitUntilAllValidationsGone(), "Validation is displayed though rule evaluates true when rule trigger is set to Value Changed");
                // The exit-trigger box only evaluates its rule when focus leaves, so each Text
                // change here is followed by Tabout.
                maskedTextBoxOfValidationOnExit.Text = "admin.com";
                maskedTextBoxOfValidationOnExit.Tabout();
                // Here the message is expected only after the tab out, not right after the text is
                // set.
                FrameworkUnitTestAssertion.Assert(maskedTextBoxOfValidationOnExit.HasValidationWithMessage("Validation Rule Broken", null, null), "Validation is not shown though rule evaluates false when rule trigger is set to is Exit");
                maskedTextBoxOfValidationOnExit.Text = "admin@sample.example";
                maskedTextBoxOfValidationOnExit.Tabout();
                FrameworkUnitTestAssertion.Assert(maskedTextBoxOfValidationOnExit.WaitUntilAllValidationsGone(), "Validation is displayed though rule evaluates true when rule trigger is set to Exit");
                // The startup rule shows a warning before any input, so the warnings are read at
                // once and matched exactly with Any.
                FrameworkUnitTestAssertion.Assert(maskedTextBoxOfValidationOnRun.GetAllWarningValidations().Any(a => a == "Validation Rule Broken"), "Warning Validation is not shown on form load, when run rule at startup is true.");
                // These are the same colour values checked on the fatal box above, now expected
                // for the warning level.
                maskedTextBoxOfValidationOnRun.AssertValidationStyle("border-left-color", "rgba(0, 67, 200, 1)", "Custom Validation Style - Surrounded Border - Border Left Color applied on masked text box does not match for break level as warning");
                maskedTextBoxOfValidationOnRun.AssertValidationStyle("border-top-color", "rgba(0, 67, 200, 1)", "Custom Validation Style - Surrounded Border - Border Top Color applied on masked text box does not match for break level as warning");
                maskedTextBoxOfValidationOnRun.AssertValidationStyle("border-right-color", "rgba(0, 67, 200, 1)", "Custom Validation Style - Surrounded Border - Border Right Color applied on masked text box does not match for break level as warning");
                maskedTextBoxOfValidationOnRun.AssertValidationStyle("border-bottom-color", "rgba(0, 67, 200, 1)", "Custom Validation Style - Surrounded Border - Border Bottom Color applied on masked text box does not match for break level as warning");
                maskedTextBoxOfValidationOnRun.AssertValidationStyle("background-color", "rgba(227, 209, 241, 1)", $"Custom Validation Style - For break level as warning background color does not match");
                // Setting a valid value with no tab out is expected to clear the startup warning,
                // so this rule also has to run on value change.
                maskedTextBoxOfValidationOnRun.Text = "admin@sample.example";
                // This passes only if every validation, the warning included, has gone from the
                // box.
                FrameworkUnitTestAssertion.Assert(maskedTextBoxOfValidationOnRun.WaitUntilAllValidationsGone(), $"Warning Validation is displayed though rule evaluates true, when rule run at startup");
            });
        }

        /// <summary>
        /// This method contains tests for Data Flow which is attached on Masked Text Box enables to perform external task, like Call an API. 
        /// Setting value in Masked Text Box by validated data produced by data flow.
        /// 1. Data flow run on different events (Exit / Value Changed / Run On Value Changed)
        /// 2. Data flows runs automatically
		/// Advanced Masked Text Box tests
        /// </summary>
        [Test]
        public void DataFlowTestForCurrencyValueType()
        {
            // The test runs across two forms: it checks value-change and exit data flows on the
            // first one, submits it, and checks startup data flows on the second.
            WebTestRunner.RunTest(driver =>
            {
                // On this form the source box already holds "8485" when it loads, and three target
                // boxes start out empty.
                var target = new RunFlowPage(driver, "9ad97702-af60-11e7-9c09-902b34b3f4ae");
                // The three target boxes take their values only from data flows that this box
                // triggers.
                var maskedTextBoxWhichTriggersDataFlow = target.GetComponentByID<SilverAdvancedMaskedTextBox>("cf5a6750-df9f-4330-b69b-31f6037003aa");
                var maskedTextBoxGetsValueViaDataFlowTriggerAtValueChange = target.GetComponentByID<SilverAdvancedMaskedTextBox>("27b4c95d-d44c-44ef-a11f-a1bc2507f10c");
                var maskedTextBoxGetsValueViaDataFlowRunOnValueChange = target.GetComponentByID<SilverAdvancedMaskedTextBox>("59fc00b7-f3c9-4dd0-be1b-a83c5d9b4434");
                var maskedTextBoxGetsValueViaDataFlowWhenTriggerIsExit = target.GetComponentByID<SilverAdvancedMaskedTextBox>("31166847-f56b-4bc5-91d6-2ef3cb7680af");
                var button = target.GetComponentByID<SilverButton>("a24dfbdd-f644-4536-a90d-ec69163d81bd");
                FrameworkUnitTestAssertion.Assert(maskedTextBoxWhichTriggersDataFlow.IsLoaded, "Fail: MaskedTextBox which triggers DataFlow is not loaded on form.");
                FrameworkUnitTestAssertion.Assert(maskedTextBoxGetsValueViaDataFlowTriggerAtValueChange.IsLoaded, "Fail: MaskedTextBox which gets value via DataFlow which triggers by value change event is not loaded on form.");
                FrameworkUnitTestAssertion.Assert(maskedTextBoxGetsValueViaDataFlowRunOnValueChange.IsLoaded, "Fail: MaskedTextBox which gets value via DataFlow which triggers by run on value change event is not loaded on form.");
                FrameworkUnitTestAssertion.Assert(maskedTextBoxGetsValueViaDataFlowWhenTriggerIsExit.IsLoaded, "Fail: MaskedTextBox which gets value via DataFlow which triggers by exit event is not loaded on form.");
                // The source is expected to hold "8485" before any input, which the exit step
                // below relies on.
                maskedTextBoxWhichTriggersDataFlow.AssertUntilTextMatch("8485", $"Fail: maskedTextBoxWhichTriggersDataFlow does not have expected values, expected '8485' , but getting '{maskedTextBoxWhichTriggersDataFlow.Text}'");
                // These checks read Text once with no wait, so they test the state right after
                // load, before any trigger fires.
                FrameworkUnitTestAssertion.Assert(maskedTextBoxGetsValueViaDataFlowTriggerAtValueChange.Text == "", $"Fail: expected maskedTextBoxGetsValueViaDataFlowWhenTriggersIsValueChange should be empty, but it has value '{maskedTextBoxGetsValueViaDataFlowTriggerAtValueChange.Text}'");
                FrameworkUnitTestAssertion.Assert(maskedTextBoxGetsValueViaDataFlowRunOnValueChange.Text == "", $"Fail: expected maskedTextBoxGetsValueByDataFlowRunOnValueChange should be empty, but it has value '{maskedTextBoxGetsValueViaDataFlowRunOnValueChange.Text}'");
                FrameworkUnitTestAssertion.Assert(maskedTextBoxGetsValueViaDataFlowWhenTriggerIsExit.Text == String.Empty, $"Fail: MaskedTextBox value does not match on form load. Expected empty value but getting '{maskedTextBoxGetsValueViaDataFlowWhenTriggerIsExit.Text}'");
                // Focus is set and confirmed active first so that the Tabout below counts as a
                // real exit from this box.
                maskedTextBoxWhichTriggersDataFlow.SetFocus();
                FrameworkUnitTestAssertion.Assert(maskedTextBoxWhichTriggersDataFlow.IsActiveWithWait(), $"Fail: MaskedTextBox which triggers data flow does get active after setting focus on it.");
                // Leaving the box without changing its value fires only the exit data flow, which
                // is expected to copy "8485".
                maskedTextBoxWhichTriggersDataFlow.Tabout();
                maskedTextBoxGetsValueViaDataFlowWhenTriggerIsExit.AssertUntilTextMatch("8485", "Data flow not working when Trigger is Exit only.");
                // The two value-change targets must still be empty, since the tab out changed no
                // value.
                maskedTextBoxGetsValueViaDataFlowTriggerAtValueChange.AssertUntilTextMatch(String.Empty, "MaskedTextBox value does not match. Control was supposed to get value via DF which triggers on value change event gets value via DF which triggered on exit event.");
                maskedTextBoxGetsValueViaDataFlowRunOnValueChange.AssertUntilTextMatch(String.Empty, "MaskedTextBox value does not match. Control was supposed to get value via DF which triggers on run on value change event gets value via DF which triggered on exit event.");
                // Changing the value to "1234" should fire both value-change data flows, so both
                // targets are expected to read "1234".
                maskedTextBoxWhichTriggersDataFlow.Text = "1234";
                maskedTextBoxGetsValueViaDataFlowTriggerAtValueChange.AssertUntilTextMatch("1234", "Data Flow - Trigger At Value Change not working on Masked Text Box.");
                maskedTextBoxGetsValueViaDataFlowRunOnValueChange.AssertUntilTextMatch("1234", "Run On Value Change data flow not working on Masked Text Box.");
                // The exit target still expects "8485", because no tab out has happened since the
                // value changed to "1234".
                maskedTextBoxGetsValueViaDataFlowWhenTriggerIsExit.AssertUntilTextMatch("8485", $"MaskedTextBox value does not match. Control was supposed to get value via DF which triggers on exit event gets value via DF which triggered by other event.");
                // Clicking the button submits the first form, and WaitForFormSubmit holds the test
                // until that completes before the next lookups.
                button.Click();
                target.WaitForFormSubmit();
                // These controls are looked up through the same page object once the submit is
                // done, so they are expected on the form shown after it.
                var maskedTextBoxAutoRunWhenFormLoads = target.GetComponentByID<SilverAdvancedMaskedTextBox>("d067fbc2-e9e0-4cc0-b439-98a10b195c9f");
                var maskedTextBoxGetsValueViaDataFlowRunOnFormLoad = target.GetComponentByID<SilverAdvancedMaskedTextBox>("c6d72013-be48-4b7f-a1c5-d43a5eb962c1");
                FrameworkUnitTestAssertion.Assert(maskedTextBoxAutoRunWhenFormLoads.IsLoaded, "Fail: MaskedTextBox which gets value at startup is not loaded on form.");
                FrameworkUnitTestAssertion.Assert(maskedTextBoxGetsValueViaDataFlowRunOnFormLoad.IsLoaded, "Fail: MaskedTextBox which gets value via auto run data flow is not loaded on form.");
                // The startup data flow is checked at once with no wait, so "8485" must already be
                // in the box once the form has loaded.
                FrameworkUnitTestAssertion.Assert(maskedTextBoxAutoRunWhenFormLoads.Text == "8485", $"Run At Startup data flow not working on masked text box, Expected:'8485', Getting:{maskedTextBoxAutoRunWhenFormLoads.Text}.");
                // The auto-run target gets up to 5 seconds to receive "8485", since its data flow
                // may finish after the form loads.
                maskedTextBoxGetsValueViaDataFlowRunOnFormLoad.AssertUntilTextMatch("8485", "AutoRun data flow not working on Masked Text Box.", TimeSpan.FromSeconds(5d));
            });
        }
    }
}
