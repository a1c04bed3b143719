/*
 * Drives a browser through four flows to check how an advanced masked text box holding a currency
 * value fires form rules: outcome rules that move the flow on, key triggers, visibility and enable
 * rules, and validation rules with custom styles. Each test hands a delegate to
 * WebTestRunner.RunTest, which supplies the RemoteWebDriver. The delegate opens a RunFlowPage by
 * flow id, looks up controls by component id, checks they are loaded, then types, tabs out or
 * presses keys and asserts how the page reacts. As the assertion messages show, "8" is the value
 * that makes rules evaluate true, while "1", "5" and "6" make them false. Steps inside a test
 * build on the page state left by the step before, so their order matters.
 */
using System;
using System.Linq;

using JaltaTec.UnitTests.Web.PageModels.Controls;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium.Remote;
using OpenQA.Selenium;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Form_Controls.Input_Controls
{
    [TestFixture]
    public partial class SilverAdvancedMaskedTextBoxWebTest : BaseUnitTest
    {
        /// <summary>
        /// Three boxes raise the same outcome rule on different events: value change, exit, and
        /// run-on-value-change. Entering "8" in each is expected to move the flow to a page with a
        /// Previous button, which is then clicked to come back for the next case.
        /// </summary>
        [Test]
        public void OutcomeRuleTestForCurrencyValueType()
        {
            // RunTest passes the driver into this delegate, and every page object below is built
            // on that driver.
            WebTestRunner.RunTest(delegate (RemoteWebDriver driver)
            {                
                // Opens the flow whose form holds the controls looked up below. Each test in this
                // class opens its own flow id.
                RunFlowPage runFlow = new RunFlowPage(driver, "9ad97751-af60-11e7-9c09-902b34b3f4ae");

                SilverButton btnSubmit = runFlow.GetComponentByID<SilverButton>("8e6edc18-2d86-444e-83bf-04c7e7f78e53");
                // Controls are found by component id and wrapped in the page-model class given as
                // the type argument.
                SilverAdvancedMaskedTextBox advancedMaskedTextBoxFormatCurrencyRuleOnValueChange = runFlow.GetComponentByID<SilverAdvancedMaskedTextBox>("103486bf-0fee-4c41-a40d-70138263c429");
                // Checking IsLoaded before typing makes a missing control fail with its own
                // message rather than at the Text assignment.
                FrameworkUnitTestAssertion.Assert(advancedMaskedTextBoxFormatCurrencyRuleOnValueChange.IsLoaded, "Fail: Advanced Masked Text Box which triggers rule on 'Value Change' event is not loaded on form");
                // Setting Text without tabbing out is what fires the value-change case. The
                // outcome is a page change, so WaitForFormSubmit runs before anything on the next
                // page is looked up.
                advancedMaskedTextBoxFormatCurrencyRuleOnValueChange.Text = "8";
                runFlow.WaitForFormSubmit();

                // Finding the Previous button loaded is what shows that the outcome rule moved the
                // flow forward.
                SilverPreviousButton previousButton = runFlow.GetComponentByID<SilverPreviousButton>("2f63587c-c723-4c68-8350-57dc8bb51374");
                FrameworkUnitTestAssertion.Assert(previousButton.IsLoaded, "Fail: Previous Button is not loaded on the form");
                // Goes back to the first page for the next case. The wait lets that page load
                // before its box is looked up.
                previousButton.Click();
                runFlow.WaitForFormSubmit();

                // This box raises the rule on exit, so it is driven differently from the first
                // one.
                SilverAdvancedMaskedTextBox advancedMaskedTextBoxFormatCurrencyOutcomeRuleOnExit = runFlow.GetComponentByID<SilverAdvancedMaskedTextBox>("faa91371-d1ad-457c-9cb7-b6048586fdbc");
                FrameworkUnitTestAssertion.Assert(advancedMaskedTextBoxFormatCurrencyOutcomeRuleOnExit.IsLoaded, "Fail: Advanced Masked Text Box which triggers rule on 'Exit' event is not loaded on form");
                advancedMaskedTextBoxFormatCurrencyOutcomeRuleOnExit.Text = "8";
                // Tabout moves focus out of the box. That fires the exit event, which a plain Text
                // assignment does not.
                advancedMaskedTextBoxFormatCurrencyOutcomeRuleOnExit.Tabout();
                runFlow.WaitForFormSubmit();

                // The page has changed since the last lookup, so the button is fetched again
                // instead of reusing the earlier wrapper.
                previousButton = runFlow.GetComponentByID<SilverPreviousButton>("2f63587c-c723-4c68-8350-57dc8bb51374");
                FrameworkUnitTestAssertion.Assert(previousButton.IsLoaded, "Fail: Previous Button is not loaded on the form");
                previousButton.Click();
                runFlow.WaitForFormSubmit();

                // Run-on-value-change case: as in the first case, the Text assignment alone is
                // expected to fire the rule, with no tab-out.
                SilverAdvancedMaskedTextBox advancedMaskedTextBoxFormatCurrencyOutcomeRuleOnRuleValueChange = runFlow.GetComponentByID<SilverAdvancedMaskedTextBox>("d1bbde41-19dc-4c2a-8f7b-c5c1ac1de2d3");
                FrameworkUnitTestAssertion.Assert(advancedMaskedTextBoxFormatCurrencyOutcomeRuleOnRuleValueChange.IsLoaded, "Fail: Advanced Masked Text Box which triggers rule on 'Run On Value Change' event is not loaded on form");
                advancedMaskedTextBoxFormatCurrencyOutcomeRuleOnRuleValueChange.Text = "8";
                runFlow.WaitForFormSubmit();

                previousButton = runFlow.GetComponentByID<SilverPreviousButton>("2f63587c-c723-4c68-8350-57dc8bb51374");
                // There is no click after this check, so the test ends on the page the outcome
                // rule led to.
                FrameworkUnitTestAssertion.Assert(previousButton.IsLoaded, "Fail: Previous Button is not loaded on the form. Outcome rule does not execute when Run Rule On Value Change is true.");
            });                         
        }

        /// <summary>
        /// Each numeric-pad key typed into the first box fires a different trigger type. The effect
        /// of each trigger is checked on another control: a validation, focus moving to Done, or
        /// text appearing in boxes 2 and 3.
        /// </summary>
        [Test]
        public void TriggersTestForCurrencyValueType()
        {
            WebTestRunner.RunTest(delegate (RemoteWebDriver driver)
            {
                RunFlowPage runFlow = new RunFlowPage(driver, "9ad976ff-af60-11e7-9c09-902b34b3f4ae");

                SilverAdvancedMaskedTextBox advancedMaskedTxtKeytrigger = runFlow.GetComponentByID<SilverAdvancedMaskedTextBox>("3aefcce0-8923-451f-b188-85903d492ce5");
                // DataName is set on the key-trigger box's wrapper before any interaction with it.
                advancedMaskedTxtKeytrigger.DataName = "TriggersAppliedAdvancedMaskedTextBox";
                SilverAdvancedMaskedTextBox advancedMaskedTxtRundataflowTrigger = runFlow.GetComponentByID<SilverAdvancedMaskedTextBox>("cfe79a42-f842-4879-9dc9-759eebaa70b2");
                SilverAdvancedMaskedTextBox advancedMaskedTxtActiontriggerValidation = runFlow.GetComponentByID<SilverAdvancedMaskedTextBox>("be55eb9f-98b5-4743-bcbb-68efd643338e");
                SilverEventButton eventButton = runFlow.GetComponentByID<SilverEventButton>("bb258e98-8881-48af-b65f-f4b300e5fe3a");
                SilverButton doneBtn = runFlow.GetComponentByID<SilverButton>("7150ba79-fe7e-48fd-a661-0f3e435f9b85");

                // All five controls are checked as loaded before any key is sent, so a missing
                // control fails here and not in a trigger check.
                FrameworkUnitTestAssertion.Assert(advancedMaskedTxtKeytrigger.IsLoaded, "Fail: MaskedTextBox with key triggers is not loaded on form.");
                FrameworkUnitTestAssertion.Assert(advancedMaskedTxtRundataflowTrigger.IsLoaded, "Fail: MaskedTextBox as 'maskedTextBoxSecondForTriggerRunDataFlow' is not loaded on form.");
                FrameworkUnitTestAssertion.Assert(advancedMaskedTxtActiontriggerValidation.IsLoaded, "Fail: MaskedTextBox as 'maskedTextBoxThirdForTriggerActionAndRunValidation' is not loaded on form.");
                FrameworkUnitTestAssertion.Assert(eventButton.IsLoaded, "Fail: SilverEventButton is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(doneBtn.IsLoaded, "Fail: SilverButton as 'Done' is not loaded on the form");

                // Focus must be on the key-trigger box for AppendText to send the key to it.
                advancedMaskedTxtKeytrigger.SetFocus();
                advancedMaskedTxtKeytrigger.SetFocus();
                // NumberPad3 is expected to fire the run-validation trigger, which shows up as a
                // fatal "Validation Rule Broken" message on box 3.
                advancedMaskedTxtKeytrigger.AppendText(Keys.NumberPad3);

                FrameworkUnitTestAssertion.Assert(advancedMaskedTxtActiontriggerValidation.HasValidationWithMessage("Validation Rule Broken"), "Trigger Type - RunValidation not working. Fatal validation was expected on Masked Text Box Box 3 but no validation found.");
                // Focus is returned to the key-trigger box before each key because triggers can
                // move it. NumberPad1 is expected to move focus to the Done button, and
                // IsActiveWithWait checks that.
                advancedMaskedTxtKeytrigger.SetFocus();
                advancedMaskedTxtKeytrigger.AppendText(Keys.NumberPad1);
                FrameworkUnitTestAssertion.Assert(doneBtn.IsActiveWithWait(), "Trigger Type - GoToControl not working. Done button is expected to get focus.");
                advancedMaskedTxtKeytrigger.SetFocus();
                // "8485" is placed in the key-trigger box first. After NumberPad2 fires the
                // RunDataFlow trigger, box 2 is expected to show the same "8485" within 5 seconds.
                advancedMaskedTxtKeytrigger.Text = "8485";
                advancedMaskedTxtKeytrigger.AppendText(Keys.NumberPad2);
                advancedMaskedTxtRundataflowTrigger.AssertUntilTextMatch("8485", "Trigger Type - RunDataFlow not working on Masked Text Box.", TimeSpan.FromSeconds(5));
                advancedMaskedTxtKeytrigger.SetFocus();
                // NumberPad4 is expected to fire the TriggerAction trigger, which should make box
                // 3 show "8485" within 5 seconds as well.
                advancedMaskedTxtKeytrigger.AppendText(Keys.NumberPad4);
                advancedMaskedTxtActiontriggerValidation.AssertUntilTextMatch("8485", "Trigger Type - TriggerAction not working.", TimeSpan.FromSeconds(5));
                
            });
        }

        /// <summary>
        /// One box drives rules that show, hide, enable or disable eight other boxes. The test
        /// checks the startup state, then "8" (true) and "1" (false), each followed by a tab-out to
        /// fire the exit rules.
        /// </summary>
        [Test]
        public void VisibilityRuleTestForCurrencyValueType()
        {
            WebTestRunner.RunTest(delegate (RemoteWebDriver driver)
            {
                RunFlowPage runFlow = new RunFlowPage(driver, "9ad97749-af60-11e7-9c09-902b34b3f4ae");

                // Every rule in this flow reads this box. It is the only control the test types
                // into.
                SilverAdvancedMaskedTextBox advancedMaskedTxtRulesTrigger = runFlow.GetComponentByID<SilverAdvancedMaskedTextBox>("57065d32-1301-4e03-b936-8efc742feeaa");
                FrameworkUnitTestAssertion.Assert(advancedMaskedTxtRulesTrigger.IsLoaded, "Fail: MaskedTextBox which triggers different rules is not loaded on form.");
                SilverAdvancedMaskedTextBox advancedMaskedTxtRuleOnStartup = runFlow.GetComponentByID<SilverAdvancedMaskedTextBox>("48a5cc34-de53-42f0-bd71-977f586c6b83");
                SilverAdvancedMaskedTextBox advancedMaskedTxtRuleOnValueChange = runFlow.GetComponentByID<SilverAdvancedMaskedTextBox>("230d749d-1733-4589-bba0-c1d4e4ba5b21");
                SilverAdvancedMaskedTextBox advancedMaskedTxtRuleOnValueChangeEnable = runFlow.GetComponentByID<SilverAdvancedMaskedTextBox>("eb94988a-75a6-4cba-9e82-912991d743f6");
                SilverAdvancedMaskedTextBox advancedMaskedTxtRuleOnExitEnable = runFlow.GetComponentByID<SilverAdvancedMaskedTextBox>("8764eced-1b52-4488-a94c-fb3e39821f39");
                SilverAdvancedMaskedTextBox advancedMaskedTxtRuleOnRuleValueChange = runFlow.GetComponentByID<SilverAdvancedMaskedTextBox>("4a32e5ed-fac3-4ef2-b140-f144e693bfb6");
                SilverAdvancedMaskedTextBox advancedMaskedTxtRuleOnStartupInitHidden = runFlow.GetComponentByID<SilverAdvancedMaskedTextBox>("72c14fec-5910-4dd9-99e6-d770085d4ca2");
                SilverAdvancedMaskedTextBox advancedMaskedTxtRuleOnValueChangeInitHidden = runFlow.GetComponentByID<SilverAdvancedMaskedTextBox>("a655a551-680f-4402-99a8-4739d29be936");                
                SilverAdvancedMaskedTextBox advancedMaskedTxtRuleOnValueChangeEnableInitDisable = runFlow.GetComponentByID<SilverAdvancedMaskedTextBox>("719acea7-60f2-4a83-a51a-9b2f379728f8");

                // These two checks cover the startup state before any input: the first box should
                // be hidden and the second disabled.
                FrameworkUnitTestAssertion.Assert(advancedMaskedTxtRuleOnStartupInitHidden.IsHiddenWithWait(), "Masked Text Box is expected to hidden when Run rule at start up is true");
                FrameworkUnitTestAssertion.Assert(advancedMaskedTxtRuleOnStartup.IsDisabledWithWait(), "Masked Text Box is expected to be disabled when Run rule at start up is true");
                // "8" makes the value-change rules true. The six checks below wait for their
                // targets to become visible or enabled, with the first two given 5 seconds and the
                // rest 10.
                advancedMaskedTxtRulesTrigger.Text = "8";
                FrameworkUnitTestAssertion.Assert(advancedMaskedTxtRuleOnRuleValueChange.IsVisibleWithWait(TimeSpan.FromSeconds(5)), "Masked Text Box is expected to get visible when rule gets trigger on value change, but it is hidden.");
                FrameworkUnitTestAssertion.Assert(advancedMaskedTxtRuleOnStartup.IsEnabledWithWait(TimeSpan.FromSeconds(5)), "Masked Text Box is expected to get enable when rule gets trigger on value change, but it is disabled");
                FrameworkUnitTestAssertion.Assert(advancedMaskedTxtRuleOnValueChangeInitHidden.IsVisibleWithWait(TimeSpan.FromSeconds(10)), "Masked Text Box is expected to get visible when rule run on value change, but it is hidden.");
                FrameworkUnitTestAssertion.Assert(advancedMaskedTxtRuleOnValueChangeEnable.IsEnabledWithWait(TimeSpan.FromSeconds(10)), "Masked Text Box is expected to get enable when rule run on value change, but it is disabled");
                FrameworkUnitTestAssertion.Assert(advancedMaskedTxtRuleOnValueChangeEnableInitDisable.IsVisibleWithWait(TimeSpan.FromSeconds(10)), "Initially  hidden Masked Text Box is expected to get visible when rule gets trigger on value change, but it is hidden.");
                FrameworkUnitTestAssertion.Assert(advancedMaskedTxtRuleOnExitEnable.IsEnabledWithWait(TimeSpan.FromSeconds(10)), "Initially disabled Masked Text Box is expected to get enable when rule gets trigger on value change, but it is disabled");

                // With "8" still in the box, the tab-out fires the exit rules. The box that was
                // hidden at startup should now show, and the box named for value change should
                // become enabled.
                advancedMaskedTxtRulesTrigger.Tabout();
                FrameworkUnitTestAssertion.Assert(advancedMaskedTxtRuleOnStartupInitHidden.IsVisibleWithWait(TimeSpan.FromSeconds(10)), "Masked Text Box is expected to get visible when rule gets trigger on exit/focus-out, but it is hidden.");
                FrameworkUnitTestAssertion.Assert(advancedMaskedTxtRuleOnValueChange.IsEnabledWithWait(TimeSpan.FromSeconds(10)), "Masked Text Box is expected to get enable when rule gets trigger on exit/focus-out, but it is disabled");

                // "1" makes the rules false, so each value-change target from the "8" step is
                // expected to go back to hidden or disabled.
                advancedMaskedTxtRulesTrigger.Text = "1";
                FrameworkUnitTestAssertion.Assert(advancedMaskedTxtRuleOnRuleValueChange.IsHiddenWithWait(TimeSpan.FromSeconds(10)), "Masked Text Box is expected to get hidden when rule gets trigger on value change and evaluates as false, but it is visible.");
                FrameworkUnitTestAssertion.Assert(advancedMaskedTxtRuleOnStartup.IsDisabledWithWait(TimeSpan.FromSeconds(10)), "Masked Text Box is expected to get disabled when rule gets trigger on value change and evaluates as false, but it is enable");
                FrameworkUnitTestAssertion.Assert(advancedMaskedTxtRuleOnValueChangeInitHidden.IsHiddenWithWait(TimeSpan.FromSeconds(10)), "Masked Text Box is expected to get hidden when rule run on value change and evaluates as false, but it is visible.");
                FrameworkUnitTestAssertion.Assert(advancedMaskedTxtRuleOnValueChangeEnable.IsDisabledWithWait(TimeSpan.FromSeconds(10)), "Masked Text Box is expected to get disabled when rule run on value change and evaluates as false, but it is enable");
                FrameworkUnitTestAssertion.Assert(advancedMaskedTxtRuleOnValueChangeEnableInitDisable.IsHiddenWithWait(TimeSpan.FromSeconds(10)), "Initially hidden Masked Text Box is expected to get hidden when rule gets trigger on value change and evaluates as false, but it is visible.");
                FrameworkUnitTestAssertion.Assert(advancedMaskedTxtRuleOnExitEnable.IsDisabledWithWait(TimeSpan.FromSeconds(10)), "Initially disabled Masked Text Box is expected to get disabled when rule gets trigger on value change and evaluates as false, but it is enable");

                // A tab-out with "1" in the box reverses the two exit-rule targets shown or
                // enabled at the last tab-out.
                advancedMaskedTxtRulesTrigger.Tabout();
                FrameworkUnitTestAssertion.Assert(advancedMaskedTxtRuleOnStartupInitHidden.IsHiddenWithWait(TimeSpan.FromSeconds(10)), "Masked Text Box is expected to get hidden when rule gets trigger on exit/focus-out and evaluates as false, but it is visible.");
                FrameworkUnitTestAssertion.Assert(advancedMaskedTxtRuleOnValueChange.IsDisabledWithWait(TimeSpan.FromSeconds(10)), "Masked Text Box is expected to get disabled when rule gets trigger on exit/focus-out and evaluates as false, but it is enable");
            });            
        }

        /// <summary>
        /// Four boxes raise validation rules on different events: value change,
        /// run-on-value-change, exit, and startup. Each is driven with a failing value and then
        /// with "8", checking the message, the custom style, and that the validation clears.
        /// </summary>
        [Test]
        public void ValidationRuleTestForCurrencyValueType()
        {
            WebTestRunner.RunTest(delegate (RemoteWebDriver driver)
            {
                RunFlowPage runFlow = new RunFlowPage(driver, "9ad9776a-af60-11e7-9c09-902b34b3f4ae");

                SilverButton incrementRunRule = runFlow.GetComponentByID<SilverButton>("fa914bf3-caaf-4c84-9505-7169980113fa");
                // This box raises its rule on value change, so the Text assignments below fire it
                // without a tab-out.
                SilverAdvancedMaskedTextBox advancedMaskedTextBoxValidationOnValueChange = runFlow.GetComponentByID<SilverAdvancedMaskedTextBox>("26c8af29-051e-427b-8863-49bafd67e830");
                SilverAdvancedMaskedTextBox advancedMaskedTextBoxValidationOnValueChangeRunRuleTrue = runFlow.GetComponentByID<SilverAdvancedMaskedTextBox>("3d041f8d-6019-43f8-ac3d-3c1f371bbcc6");
                SilverAdvancedMaskedTextBox advancedMaskedTextBoxValidationOnFocusOut = runFlow.GetComponentByID<SilverAdvancedMaskedTextBox>("f15647c6-a0f5-4355-812a-d0c9dfacbbb0");
                SilverAdvancedMaskedTextBox advancedMaskedTextBoxValidationOnStartupFalseValidation = runFlow.GetComponentByID<SilverAdvancedMaskedTextBox>("4cc2c8ca-c533-4c8e-9920-074bc5b99603");

                // All five controls are checked as loaded before any input.
                FrameworkUnitTestAssertion.Assert(advancedMaskedTextBoxValidationOnStartupFalseValidation.IsLoaded, "Fail: MaskedTextBox which triggers rule on startup is not loaded on form.");
                FrameworkUnitTestAssertion.Assert(advancedMaskedTextBoxValidationOnValueChange.IsLoaded, "Fail: MaskedTextBox which triggers rule on value change not loaded on form");
                FrameworkUnitTestAssertion.Assert(advancedMaskedTextBoxValidationOnValueChangeRunRuleTrue.IsLoaded, "Fail: MaskedTextBox which triggers rule run rule on value change event is not loaded on form");
                FrameworkUnitTestAssertion.Assert(advancedMaskedTextBoxValidationOnFocusOut.IsLoaded, "Fail: MaskedTextBox which triggers rule on exit event is not loaded on form");
                FrameworkUnitTestAssertion.Assert(incrementRunRule.IsLoaded, "Fail: Button control is not loaded on form.");

                // "5" makes the rule false, so a fatal "Validation Rule Broken" message is
                // expected on the same box.
                advancedMaskedTextBoxValidationOnValueChange.Text = "5";

                FrameworkUnitTestAssertion.Assert(advancedMaskedTextBoxValidationOnValueChange.HasValidationWithMessage("Validation Rule Broken"), "Validation is not shown though rule evaluates false when rule trigger is set to Run On Value Change");

                // Style values are compared as browser-computed CSS colours in rgba form. This
                // box's surrounded-border style uses one colour on all four sides plus its own
                // background colour.
                advancedMaskedTextBoxValidationOnValueChange.AssertValidationStyle("border-left-color", "rgba(0, 67, 200, 1)", "Custom Validation Style - Surrounded Border - Border Left Color applied on masked text box does not match for break level as fatal");
                advancedMaskedTextBoxValidationOnValueChange.AssertValidationStyle("border-top-color", "rgba(0, 67, 200, 1)", "Custom Validation Style - Surrounded Border - Border Top Color applied on masked text box does not match for break level as fatal");
                advancedMaskedTextBoxValidationOnValueChange.AssertValidationStyle("border-right-color", "rgba(0, 67, 200, 1)", "Custom Validation Style - Surrounded Border - Border Right Color applied on masked text box does not match for break level as fatal");
                advancedMaskedTextBoxValidationOnValueChange.AssertValidationStyle("border-bottom-color", "rgba(0, 67, 200, 1)", "Custom Validation Style - Surrounded Border - Border Bottom Color applied on masked text box does not match for break level as fatal");
                advancedMaskedTextBoxValidationOnValueChange.AssertValidationStyle("background-color", "rgba(227, 209, 241, 1)", "Custom Validation Style - For break level as fatal background color does not match");

                // "8" makes the rule true. WaitUntilAllValidationsGone waits for the message from
                // the "5" step to clear.
                advancedMaskedTextBoxValidationOnValueChange.Text = "8";
                FrameworkUnitTestAssertion.Assert(advancedMaskedTextBoxValidationOnValueChange.WaitUntilAllValidationsGone(), "Validation is displayed though rule evaluates true when rule trigger is set to Run On Value Change");

                // The second box repeats the false-then-true check for the run-on-value-change
                // trigger.
                advancedMaskedTextBoxValidationOnValueChangeRunRuleTrue.Text = "5";

                FrameworkUnitTestAssertion.Assert(advancedMaskedTextBoxValidationOnValueChangeRunRuleTrue.HasValidationWithMessage("Validation Rule Broken"), "Validation is not shown though rule evaluates false when rule trigger is set to Value Changed");

                // This underline style gives the left, top and right borders one colour and the
                // bottom border a different one. All four sides are checked because of that.
                advancedMaskedTextBoxValidationOnValueChangeRunRuleTrue.AssertValidationStyle("border-left-color", "rgba(255, 172, 76, 1)", "Custom Validation Style - Border As Underline - Border Top Color does not match for break level as fatal when focus is on masked text box");
                advancedMaskedTextBoxValidationOnValueChangeRunRuleTrue.AssertValidationStyle("border-top-color", "rgba(255, 172, 76, 1)", "Custom Validation Style - Border As Underline - Border Top Color does not match for break level as fatal when focus is on masked text box");
                advancedMaskedTextBoxValidationOnValueChangeRunRuleTrue.AssertValidationStyle("border-right-color", "rgba(255, 172, 76, 1)", "Custom Validation Style - Border As Underline - Border Right Color does not match for break level as fatal when focus is on masked text box");
                advancedMaskedTextBoxValidationOnValueChangeRunRuleTrue.AssertValidationStyle("border-bottom-color", "rgba(230, 0, 0, 1)", "Custom Validation Style - Border As Underline - Border Bottom Color does not match for break level as fatal when focus is on masked text box");

                advancedMaskedTextBoxValidationOnValueChangeRunRuleTrue.Text = "8";
                FrameworkUnitTestAssertion.Assert(advancedMaskedTextBoxValidationOnValueChangeRunRuleTrue.WaitUntilAllValidationsGone(), "Validation is displayed though rule evaluates true when rule trigger is set to Value Changed");

                // The exit-triggered box needs a Tabout after the text, because the rule only runs
                // when focus leaves the box.
                advancedMaskedTextBoxValidationOnFocusOut.Text = "6";
                advancedMaskedTextBoxValidationOnFocusOut.Tabout();

                FrameworkUnitTestAssertion.Assert(advancedMaskedTextBoxValidationOnFocusOut.HasValidationWithMessage("Validation Rule Broken"), "Validation is not shown though rule evaluates false when rule trigger is set to is Exit");

                // "8" followed by a tab-out re-runs the exit rule. The validation from "6" is then
                // expected to clear.
                advancedMaskedTextBoxValidationOnFocusOut.Text = "8";
                advancedMaskedTextBoxValidationOnFocusOut.Tabout();

                FrameworkUnitTestAssertion.Assert(advancedMaskedTextBoxValidationOnFocusOut.WaitUntilAllValidationsGone(), "Validation is displayed though rule evaluates true when rule trigger is set to Exit");
                // The startup rule has already run when the form loaded, so no input is needed
                // first. This box breaks at warning level, so the warning list is searched for the
                // message with Any rather than using HasValidationWithMessage.
                FrameworkUnitTestAssertion.Assert(advancedMaskedTextBoxValidationOnStartupFalseValidation.GetAllWarningValidations().Any(a => a == "Validation Rule Broken"), "Warning Validation is not shown on form load, when run rule at startup is true.");
                 
                // The warning case is expected to use the same surrounded-border colours and
                // background colour as the fatal case on the first box.
                advancedMaskedTextBoxValidationOnStartupFalseValidation.AssertValidationStyle("border-left-color", "rgba(0, 67, 200, 1)", "Custom Validation Style - Surrounded Border - Border Left Color applied on masked text box does not match for break level as warning");
                advancedMaskedTextBoxValidationOnStartupFalseValidation.AssertValidationStyle("border-top-color", "rgba(0, 67, 200, 1)", "Custom Validation Style - Surrounded Border - Border Top Color applied on masked text box does not match for break level as warning");
                advancedMaskedTextBoxValidationOnStartupFalseValidation.AssertValidationStyle("border-right-color", "rgba(0, 67, 200, 1)", "Custom Validation Style - Surrounded Border - Border Right Color applied on masked text box does not match for break level as warning");
                advancedMaskedTextBoxValidationOnStartupFalseValidation.AssertValidationStyle("border-bottom-color", "rgba(0, 67, 200, 1)", "Custom Validation Style - Surrounded Border - Border Bottom Color applied on masked text box does not match for break level as warning");
                advancedMaskedTextBoxValidationOnStartupFalseValidation.AssertValidationStyle("background-color", "rgba(227, 209, 241, 1)", "Custom Validation Style - For break level as warning background color does not match");

                // Entering "8" with no tab-out is expected to clear the startup warning, so the
                // rule must also run on value change for this box.
                advancedMaskedTextBoxValidationOnStartupFalseValidation.Text = "8";
                FrameworkUnitTestAssertion.Assert(advancedMaskedTextBoxValidationOnStartupFalseValidation.WaitUntilAllValidationsGone(), "Warning Validation is displayed though rule evaluates true, when rule run at startup");
            });
        }

    }
}
