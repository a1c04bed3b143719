/*
 * Four NUnit browser tests run a form flow and check how an advanced masked text box holding
 * decimal values drives data flows, outcome rules, key triggers and visibility or enable rules.
 * Each test passes its body as a lambda to WebTestRunner.RunTest, which supplies the driver. A
 * RunFlowPage opened with a flow identifier looks up controls by fixed identifiers and asserts
 * that they loaded. The test then types, tabs out, appends keys or clicks, and checks the effect
 * on other controls. Effects that arrive later are read through waiting helpers such as
 * AssertUntilTextMatch or IsVisibleWithWait, so the order of actions and waits decides what each
 * check sees.
 */
using JaltaTec.UnitTests.Web.PageModels.Controls;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium;
using System;
using System.Linq;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Form_Controls.Input_Controls
{
    [TestFixture]
    public partial class SilverAdvancedMaskedTextBoxWebTest : BaseUnitTest
    {

        /// <summary>
        /// Data flow test: one source box feeds three target boxes, each through a different
        /// trigger (exit, value change, run on value change). After the form is submitted, two more
        /// boxes on the next form must be filled by startup and auto-run data flows.
        /// </summary>
        [Test]
        public void DataFlowTestForDecimalValueType()
        {
            // Every lookup, action and assertion runs inside this lambda, against the driver that
            // RunTest passes in.
            WebTestRunner.RunTest(driver =>
            {
                // Opens the flow by its identifier; all the component identifiers looked up below
                // must exist on the form this flow shows first.
                var pageModel = new RunFlowPage(driver, "66dc8a5a-affe-11e7-9c09-902b34b3f4ae");
                // The source box; the other boxes are checked for the values that its data flows
                // copy into them, as the steps below show.
                var maskedTextBoxWhichTriggersDataFlow = pageModel.GetComponentByID<SilverAdvancedMaskedTextBox>("cf5a6750-df9f-4330-b69b-31f6037003aa");
                var maskedTextBoxWhichTriggersMaskedTextBoxValueByValueChangeDataFlow = pageModel.GetComponentByID<SilverAdvancedMaskedTextBox>("27b4c95d-d44c-44ef-a11f-a1bc2507f10c");
                var maskedTextBoxWhichTriggersMaskedTextBoxValueByRunonValueChangeDataFlow = pageModel.GetComponentByID<SilverAdvancedMaskedTextBox>("59fc00b7-f3c9-4dd0-be1b-a83c5d9b4434");
                var maskedTextBoxCreatedByLinkPrevious = pageModel.GetComponentByID<SilverAdvancedMaskedTextBox>("31166847-f56b-4bc5-91d6-2ef3cb7680af");
                var linkPreviousButton = pageModel.GetComponentByID<SilverButton>("a24dfbdd-f644-4536-a90d-ec69163d81bd");


                // verify page loading
                FrameworkUnitTestAssertion.Assert(maskedTextBoxWhichTriggersDataFlow.IsLoaded,
                "Fail: MaskedTextBox which triggers DataFlow is not loaded on form.");
                FrameworkUnitTestAssertion.Assert(maskedTextBoxWhichTriggersMaskedTextBoxValueByValueChangeDataFlow.IsLoaded,
                    "Fail: MaskedTextBox which gets value via DataFlow which triggers by value change event is not loaded on form.");
                FrameworkUnitTestAssertion.Assert(maskedTextBoxWhichTriggersMaskedTextBoxValueByRunonValueChangeDataFlow.IsLoaded,
                    "Fail: MaskedTextBox which gets value via DataFlow which triggers by run on value change event is not loaded on form.");
                FrameworkUnitTestAssertion.Assert(maskedTextBoxCreatedByLinkPrevious.IsLoaded,
                    "Fail: MaskedTextBox which gets value via DataFlow which triggers by exit event is not loaded on form.");

                // A direct equality check rather than a wait: the exit target must be empty
                // straight after load, so the 84.85 it shows later can only come from the
                // exit-triggered flow.
                FrameworkUnitTestAssertion.Assert(maskedTextBoxCreatedByLinkPrevious.Text == string.Empty,
                    "Fail: MaskedTextBox value does not match on form load. Expected empty value but getting '" + maskedTextBoxCreatedByLinkPrevious.Text + "'");



                // verify data flow trigger types
                maskedTextBoxWhichTriggersDataFlow.SetFocus();
                // Confirms the source is active before tabbing out, so that the Tabout on the next
                // line has focus to leave and raises the exit event.
                FrameworkUnitTestAssertion.Assert(maskedTextBoxWhichTriggersDataFlow.IsActiveWithWait(), "Fail: MaskedTextBox which triggers data flow does get active after setting focus on it.");//as trigger type is exit, data flow should not trigger on focus set
                maskedTextBoxWhichTriggersDataFlow.Tabout();//make masked text box exit so that third  masked text box gets value as it is trigger on exit

                // After the exit, only the exit target holds 84.85; both value-change targets must
                // still be empty, which separates the exit trigger from the two value-change
                // triggers.
                maskedTextBoxCreatedByLinkPrevious.AssertUntilTextMatch("84.85", "Data flow not working when Trigger is Exit only.");
                maskedTextBoxWhichTriggersMaskedTextBoxValueByValueChangeDataFlow.AssertUntilTextMatch(string.Empty, "MaskedTextBox value does not match. Control was supposed to get value via DF which triggers on value change event gets value via DF which triggered on exit event.");
                maskedTextBoxWhichTriggersMaskedTextBoxValueByRunonValueChangeDataFlow.AssertUntilTextMatch(string.Empty, "MaskedTextBox value does not match. Control was supposed to get value via DF which triggers on run on value change event gets value via DF which triggered on exit event.");

                // set value and verify on exit masked textbox value sould not change
                maskedTextBoxWhichTriggersDataFlow.Text = "12.34";
                // Setting Text raises value change, so both value-change targets must copy 12.34,
                // while the exit target must still read the 84.85 from the earlier exit.
                maskedTextBoxWhichTriggersMaskedTextBoxValueByValueChangeDataFlow.AssertUntilTextMatch("12.34", "Data Flow - Trigger At Value Change not working on Masked Text Box.");
                maskedTextBoxWhichTriggersMaskedTextBoxValueByRunonValueChangeDataFlow.AssertUntilTextMatch("12.34", "Run On Value Change data flow not working on Masked Text Box.");
                maskedTextBoxCreatedByLinkPrevious.AssertUntilTextMatch("84.85", "MaskedTextBox value does not match. Control was supposed to get value via DF which triggers on exit event gets value via DF which triggered by other event.");


                // submit form
                linkPreviousButton.Click();
                // The two boxes below are looked up only after this wait, because they belong to
                // the form that loads after the submit.
                pageModel.WaitForFormSubmit();

                // verify run data flow at start up
                var maskedTextBoxWhichTriggersAtStartup = pageModel.GetComponentByID<SilverAdvancedMaskedTextBox>("d067fbc2-e9e0-4cc0-b439-98a10b195c9f");
                var maskedTextBoxWhichTriggersDataFlowByAutoRun = pageModel.GetComponentByID<SilverAdvancedMaskedTextBox>("c6d72013-be48-4b7f-a1c5-d43a5eb962c1");

                // Both boxes on the new form must be present before their values are read.
                FrameworkUnitTestAssertion.Assert(maskedTextBoxWhichTriggersAtStartup.IsLoaded,
                    "Fail: MaskedTextBox which gets value at startup is not loaded on form.");
                FrameworkUnitTestAssertion.Assert(maskedTextBoxWhichTriggersDataFlowByAutoRun.IsLoaded,
                    "Fail: MaskedTextBox which gets value via auto run data flow is not loaded on form.");

                // Read once with plain equality: the startup flow must already have filled the box
                // by the time the form has loaded.
                FrameworkUnitTestAssertion.Assert(maskedTextBoxWhichTriggersAtStartup.Text == "84.85",
                    "Run At Startup data flow not working on masked text box, Expected:'84.85', Getting:" + maskedTextBoxWhichTriggersAtStartup.Text + ".");

                // The auto-run box is polled for up to five seconds instead, so a value that
                // arrives after the page loads still passes.
                maskedTextBoxWhichTriggersDataFlowByAutoRun.AssertUntilTextMatch("84.85", "AutoRun data flow not working on Masked Text Box.", TimeSpan.FromSeconds(5));
            });
        }

        /// <summary>
        /// Outcome rule test: three boxes each get 8.8, and each must fire an outcome rule that
        /// submits the form without a button click. Seeing the Previous button on the resulting
        /// form is the evidence, and clicking it returns to the first form for the next case.
        /// </summary>
        [Test]
        public void OutcomeRuleTestForDecimalValueType()
        {
            WebTestRunner.RunTest(driver =>
            {
                // Opens a different flow, whose first form holds the three rule-driving boxes used
                // below.
                var pageModel = new RunFlowPage(driver, "66dc8a65-affe-11e7-9c09-902b34b3f4ae");

                var nextButton = pageModel.GetComponentByID<SilverButton>("8e6edc18-2d86-444e-83bf-04c7e7f78e53");

                // verify execution of outcome rule when "Truth on value change " is true
                var maskedTextBoxTruthOnValueChange = pageModel.GetComponentByID<SilverAdvancedMaskedTextBox>("103486bf-0fee-4c41-a40d-70138263c429");

                FrameworkUnitTestAssertion.Assert(maskedTextBoxTruthOnValueChange.IsLoaded,
                    "Fail: Advanced Masked Text Box which triggers rule on 'Value Change' event is not loaded on form");

                // Setting Text alone raises the value change rule, so the test waits for the
                // submit straight away, with no click.
                maskedTextBoxTruthOnValueChange.Text = "8.8";
                pageModel.WaitForFormSubmit();

                // Looked up after the submit, because this button belongs to the form that the
                // outcome rule leads to.
                var previousButton = pageModel.GetComponentByID<SilverPreviousButton>("2f63587c-c723-4c68-8350-57dc8bb51374");

                FrameworkUnitTestAssertion.Assert(previousButton.IsLoaded,
                    "Fail: Previous Button is not loaded on the form");

                // Going back puts the first form on screen again, so the next box can be looked up
                // there.
                previousButton.Click();
                pageModel.WaitForFormSubmit();

                // verify execution of outcome rule when "Truth on bur out" is true
                var maskedTextBoxTruthOnBurOut = pageModel.GetComponentByID<SilverAdvancedMaskedTextBox>("faa91371-d1ad-457c-9cb7-b6048586fdbc");

                FrameworkUnitTestAssertion.Assert(maskedTextBoxTruthOnBurOut.IsLoaded,
                    "Fail: Advanced Masked Text Box which triggers rule on 'Exit' event is not loaded on form");

                //Set value and trigger exit
                maskedTextBoxTruthOnBurOut.Text = "8.8";
                // This box's rule is configured for exit, so a Tabout follows the value before the
                // test waits for the submit.
                maskedTextBoxTruthOnBurOut.Tabout(); // make text box exit
                pageModel.WaitForFormSubmit();

                // Looked up again after each submit, so the reference belongs to the form that is
                // loaded now and not to the earlier page.
                previousButton = pageModel.GetComponentByID<SilverPreviousButton>("2f63587c-c723-4c68-8350-57dc8bb51374");

                FrameworkUnitTestAssertion.Assert(previousButton.IsLoaded,
                    "Fail: Previous Button is not loaded on the form");

                previousButton.Click();
                pageModel.WaitForFormSubmit();

                // verify execution of outcome rule when "run rule on Value change" is true 
                var maskedTextBoxTruthOnRunRuleOnValueChange = pageModel.GetComponentByID<SilverAdvancedMaskedTextBox>("d1bbde41-19dc-4c2a-8f7b-c5c1ac1de2d3");

                FrameworkUnitTestAssertion.Assert(maskedTextBoxTruthOnRunRuleOnValueChange.IsLoaded,
                    "Fail: Advanced Masked Text Box which triggers rule on 'Run On Value Change' event is not loaded on form");

                maskedTextBoxTruthOnRunRuleOnValueChange.Text = "8.8";
                pageModel.WaitForFormSubmit();

                // Last case: the button's presence is the only check, and no return click follows.
                previousButton = pageModel.GetComponentByID<SilverPreviousButton>("2f63587c-c723-4c68-8350-57dc8bb51374");

                FrameworkUnitTestAssertion.Assert(previousButton.IsLoaded,
                    "Fail: Previous Button is not loaded on the form. Outcome rule does not execute when Run Rule On Value Change is true.");
            });
        }

        /// <summary>
        /// Trigger test: number-pad keys appended to one box each fire a different trigger type.
        /// Key 3 runs validation on the third box, key 1 moves focus to the Done button, key 2 runs
        /// a data flow into the second box, and key 4 runs an action into the third box.
        /// </summary>
        [Test]
        public void TriggersTestForDecimalValueType()
        {
            WebTestRunner.RunTest(driver =>
            {
                // Opens the flow whose form carries the key-responsive box, its two target boxes,
                // an event button and the Done button.
                var pageModel = new RunFlowPage(driver, "66dc8a57-affe-11e7-9c09-902b34b3f4ae");
                var maskedTextBoxWithKeyResponsiveTriggers = pageModel.GetComponentByID<SilverAdvancedMaskedTextBox>("3aefcce0-8923-451f-b188-85903d492ce5");
                maskedTextBoxWithKeyResponsiveTriggers.DataName = "TriggersAppliedAdvancedMaskedTextBox";
                var maskedTextBoxForTriggerTypeRunDataFlow = pageModel.GetComponentByID<SilverAdvancedMaskedTextBox>("cfe79a42-f842-4879-9dc9-759eebaa70b2");
                var maskedTextBoxForTriggerTypeActionAndValidation = pageModel.GetComponentByID<SilverAdvancedMaskedTextBox>("be55eb9f-98b5-4743-bcbb-68efd643338e");
                var eventButtonWithKeyResponsiveTriggers = pageModel.GetComponentByID<SilverEventButton>("bb258e98-8881-48af-b65f-f4b300e5fe3a");
                var buttonDone = pageModel.GetComponentByID<SilverButton>("7150ba79-fe7e-48fd-a661-0f3e435f9b85");

                // verify page loading
                FrameworkUnitTestAssertion.Assert(maskedTextBoxWithKeyResponsiveTriggers.IsLoaded,
                    "Fail: MaskedTextBox with key triggers is not loaded on form.");
                FrameworkUnitTestAssertion.Assert(maskedTextBoxForTriggerTypeRunDataFlow.IsLoaded,
                    "Fail: MaskedTextBox as 'maskedTextBoxSecondForTriggerRunDataFlow' is not loaded on form.");
                FrameworkUnitTestAssertion.Assert(maskedTextBoxForTriggerTypeActionAndValidation.IsLoaded,
                    "Fail: MaskedTextBox as 'maskedTextBoxThirdForTriggerActionAndRunValidation' is not loaded on form.");
                FrameworkUnitTestAssertion.Assert(eventButtonWithKeyResponsiveTriggers.IsLoaded,
                    "Fail: SilverEventButton is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(buttonDone.IsLoaded,
                    "Fail: SilverButton as 'Done' is not loaded on the form");

                // verify trigger type "Run validation" & "Go to control"
                maskedTextBoxWithKeyResponsiveTriggers.SetFocus();
                maskedTextBoxWithKeyResponsiveTriggers.SetFocus();
                maskedTextBoxWithKeyResponsiveTriggers.AppendText(Keys.NumberPad3);// 3 from numeric key pad  represents trigger = trigger type run validation 
                // Validation is read on the third box, not on the box that received the key,
                // because the trigger reports its broken rule there.
                FrameworkUnitTestAssertion.Assert(maskedTextBoxForTriggerTypeActionAndValidation.HasValidationWithMessage("Validation Rule Broken"),
                    "Trigger Type - RunValidation not working. Fatal validation was expected on Masked Text Box Box 3 but no validation found.");
                // Focus is set again before each key, because the earlier trigger may have moved
                // it; the key that follows (1) is expected to move focus to the Done button.
                maskedTextBoxWithKeyResponsiveTriggers.SetFocus();
                maskedTextBoxWithKeyResponsiveTriggers.AppendText(Keys.NumberPad1);
                // IsActiveWithWait polls, because the focus change arrives only after the trigger
                // has run.
                FrameworkUnitTestAssertion.Assert(buttonDone.IsActiveWithWait(),
                    "Trigger Type - GoToControl not working. Done button is expected to get focus.");


                // verify trigger type run data flow
                maskedTextBoxWithKeyResponsiveTriggers.SetFocus();
                // 84.85 is entered first so the data flow has a value to copy when key 2 fires it;
                // the target box must show it within five seconds.
                maskedTextBoxWithKeyResponsiveTriggers.Text = "84.85";
                maskedTextBoxWithKeyResponsiveTriggers.AppendText(Keys.NumberPad2);
                maskedTextBoxForTriggerTypeRunDataFlow.AssertUntilTextMatch("84.85",
                    "Trigger Type - RunDataFlow not working on Masked Text Box.",
                    TimeSpan.FromSeconds(5));

                // verify run action 
                maskedTextBoxWithKeyResponsiveTriggers.SetFocus();
                // No new Text is set here: the action fired by key 4 must bring the 84.85 entered
                // earlier into the action-and-validation box.
                maskedTextBoxWithKeyResponsiveTriggers.AppendText(Keys.NumberPad4);
                maskedTextBoxForTriggerTypeActionAndValidation.AssertUntilTextMatch("84.85",
                    "Trigger Type - TriggerAction not working.",
                    TimeSpan.FromSeconds(5));
            });
        }

        /// <summary>
        /// Visibility rule test: one source box drives eight targets, split into enable-rule and
        /// visibility-rule boxes for value change, exit, run on value change and load. 8.8 makes
        /// the rules true (shown or enabled), and 1.2 makes them false (hidden or disabled).
        /// </summary>
        [Test]
        public void VisibilityRuleTestForDecimalValueType()
        {

            WebTestRunner.RunTest(driver =>
            {
                var pageModel = new RunFlowPage(driver, "66dc8a5d-affe-11e7-9c09-902b34b3f4ae");


                // The source box; every state change checked below follows from the values written
                // to it.
                var maskedTextBoxWhichTriggersVisibilityRule = pageModel.GetComponentByID<SilverAdvancedMaskedTextBox>("57065d32-1301-4e03-b936-8efc742feeaa");

                FrameworkUnitTestAssertion.Assert(maskedTextBoxWhichTriggersVisibilityRule.IsLoaded,
                    "Fail: MaskedTextBox which triggers different rules is not loaded on form.");


                // The eight targets differ only in which event runs their rule, so each assertion
                // below isolates one trigger.
                var enableRuleOnValueChangeMaskedTextBox = pageModel.GetComponentByID<SilverAdvancedMaskedTextBox>("48a5cc34-de53-42f0-bd71-977f586c6b83");
                var enableRuleOnExitMaskedTextBox = pageModel.GetComponentByID<SilverAdvancedMaskedTextBox>("230d749d-1733-4589-bba0-c1d4e4ba5b21");
                var enableRuleRunOnValueChangeMaskedTextBox = pageModel.GetComponentByID<SilverAdvancedMaskedTextBox>("eb94988a-75a6-4cba-9e82-912991d743f6");
                var enableRuleOnLoadMaskedTextBox = pageModel.GetComponentByID<SilverAdvancedMaskedTextBox>("8764eced-1b52-4488-a94c-fb3e39821f39");
                var visibilityRuleOnValueChangeMaskedTextBox = pageModel.GetComponentByID<SilverAdvancedMaskedTextBox>("4a32e5ed-fac3-4ef2-b140-f144e693bfb6");
                var visibilityRuleOnExitMaskedTextBox = pageModel.GetComponentByID<SilverAdvancedMaskedTextBox>("72c14fec-5910-4dd9-99e6-d770085d4ca2");
                var visibilityRuleRunOnValueChangeMaskedTextBox = pageModel.GetComponentByID<SilverAdvancedMaskedTextBox>("a655a551-680f-4402-99a8-4739d29be936");
                var visibilityRuleOnLoadMaskedTextBox = pageModel.GetComponentByID<SilverAdvancedMaskedTextBox>("719acea7-60f2-4a83-a51a-9b2f379728f8");

                //initial state
                FrameworkUnitTestAssertion.Assert(visibilityRuleOnExitMaskedTextBox.IsHiddenWithWait(),
                    "Masked Text Box is expected to hidden when Run rule at start up is true");
                // Starting states, taken before any input: the exit visibility box is hidden and
                // the value-change enable box is disabled, so the later flips can be seen.
                FrameworkUnitTestAssertion.Assert(enableRuleOnValueChangeMaskedTextBox.IsDisabledWithWait(),
                   "Masked Text Box is expected to be disabled when Run rule at start up is true");

                // verify when rule evaluation result is true
                maskedTextBoxWhichTriggersVisibilityRule.Text = "8.8";

                // Value-change targets get five seconds to react; the later checks allow ten.
                FrameworkUnitTestAssertion.Assert(visibilityRuleOnValueChangeMaskedTextBox.IsVisibleWithWait(TimeSpan.FromSeconds(5)),
                    "Masked Text Box is expected to get visible when rule gets trigger on value change, but it is hidden.");
                FrameworkUnitTestAssertion.Assert(enableRuleOnValueChangeMaskedTextBox.IsEnabledWithWait(TimeSpan.FromSeconds(5)),
                    "Masked Text Box is expected to get enable when rule gets trigger on value change, but it is disabled");

                FrameworkUnitTestAssertion.Assert(visibilityRuleRunOnValueChangeMaskedTextBox.IsVisibleWithWait(TimeSpan.FromSeconds(10)),
                    "Masked Text Box is expected to get visible when rule run on value change, but it is hidden.");
                FrameworkUnitTestAssertion.Assert(enableRuleRunOnValueChangeMaskedTextBox.IsEnabledWithWait(TimeSpan.FromSeconds(10)),
                    "Masked Text Box is expected to get enable when rule run on value change, but it is disabled");

                // The load-triggered boxes must also react to the value change; they start hidden
                // or disabled and turn visible or enabled here.
                FrameworkUnitTestAssertion.Assert(visibilityRuleOnLoadMaskedTextBox.IsVisibleWithWait(TimeSpan.FromSeconds(10)),
                    "Initially  hidden Masked Text Box is expected to get visible when rule gets trigger on value change, but it is hidden.");
                FrameworkUnitTestAssertion.Assert(enableRuleOnLoadMaskedTextBox.IsEnabledWithWait(TimeSpan.FromSeconds(10)),
                    "Initially disabled Masked Text Box is expected to get enable when rule gets trigger on value change, but it is disabled");

                // The exit targets are checked only after this Tabout, because their rules run on
                // focus-out and not on the Text change above.
                maskedTextBoxWhichTriggersVisibilityRule.Tabout();

                FrameworkUnitTestAssertion.Assert(visibilityRuleOnExitMaskedTextBox.IsVisibleWithWait(TimeSpan.FromSeconds(10)),
                    "Masked Text Box is expected to get visible when rule gets trigger on exit/focus-out, but it is hidden.");
                FrameworkUnitTestAssertion.Assert(enableRuleOnExitMaskedTextBox.IsEnabledWithWait(TimeSpan.FromSeconds(10)),
                    "Masked Text Box is expected to get enable when rule gets trigger on exit/focus-out, but it is disabled");

                // verify when rule evaluation result is false
                maskedTextBoxWhichTriggersVisibilityRule.Text = "1.2";

                // Writing 1.2 makes the rule false, and each value-change and load target must go
                // back to hidden or disabled without any exit.
                FrameworkUnitTestAssertion.Assert(visibilityRuleOnValueChangeMaskedTextBox.IsHiddenWithWait(TimeSpan.FromSeconds(10)),
                    "Masked Text Box is expected to get hidden when rule gets trigger on value change and evaluates as false, but it is visible.");
                FrameworkUnitTestAssertion.Assert(enableRuleOnValueChangeMaskedTextBox.IsDisabledWithWait(TimeSpan.FromSeconds(10)),
                    "Masked Text Box is expected to get disabled when rule gets trigger on value change and evaluates as false, but it is enable");

                FrameworkUnitTestAssertion.Assert(visibilityRuleRunOnValueChangeMaskedTextBox.IsHiddenWithWait(TimeSpan.FromSeconds(10)),
                    "Masked Text Box is expected to get hidden when rule run on value change and evaluates as false, but it is visible.");
                FrameworkUnitTestAssertion.Assert(enableRuleRunOnValueChangeMaskedTextBox.IsDisabledWithWait(TimeSpan.FromSeconds(10)),
                    "Masked Text Box is expected to get disabled when rule run on value change and evaluates as false, but it is enable");

                FrameworkUnitTestAssertion.Assert(visibilityRuleOnLoadMaskedTextBox.IsHiddenWithWait(TimeSpan.FromSeconds(10)),
                   "Initially hidden Masked Text Box is expected to get hidden when rule gets trigger on value change and evaluates as false, but it is visible.");
                FrameworkUnitTestAssertion.Assert(enableRuleOnLoadMaskedTextBox.IsDisabledWithWait(TimeSpan.FromSeconds(10)),
                    "Initially disabled Masked Text Box is expected to get disabled when rule gets trigger on value change and evaluates as false, but it is enable");

                // A second Tabout raises exit with the false value, so the exit targets must
                // revert as well.
                maskedTextBoxWhichTriggersVisibilityRule.Tabout();

                // These final checks confirm that the exit rules hide and disable their boxes when
                // the rule evaluates to false.
                FrameworkUnitTestAssertion.Assert(visibilityRuleOnExitMaskedTextBox.IsHiddenWithWait(TimeSpan.FromSeconds(10)),
                    "Masked Text Box is expected to get hidden when rule gets trigger on exit/focus-out and evaluates as false, but it is visible.");
                FrameworkUnitTestAssertion.Assert(enableRuleOnExitMaskedTextBox.IsDisabledWithWait(TimeSpan.FromSeconds(10)),
                    "Masked Text Box is expected to get disabled when rule gets trigger on exit/focus-out and evaluates as false, but it is enable");
            });
        }
    }
}
