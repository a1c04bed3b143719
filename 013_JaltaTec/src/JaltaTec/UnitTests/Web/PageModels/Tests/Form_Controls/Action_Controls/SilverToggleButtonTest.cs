/*
 * Drives a browser through several run-flow forms to check how the toggle-button control behaves:
 * its displayed text, two- and three-state values, values mapped into a following form, outcome
 * rules, data flows, triggers, validation, visibility and enable rules, styling, tab order and
 * translated text. Each test opens one form by its flow ID inside WebTestRunner.RunTest, finds its
 * controls with GetComponentByID, confirms they loaded, then acts on them and checks the results.
 * Order matters throughout: a value is changed, then a focus-out or submit follows when the rule
 * under test fires on exit or on submit, and only then are dependent controls read, mostly with
 * waiting variants. Controls on a later form are looked up only after WaitForFormSubmit returns.
 * Most tests pass their checks through an ExceptionHolder and call its Assert once at the end.
 */
using System;
using System.Linq;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using NUnit.Framework;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Form_Controls.Action_Controls
{
    /// <summary>
    /// Places the fixture under two category names through the framework's category attribute, next
    /// to NUnit's TestFixture marker; the class derives from BaseUnitTest.
    /// </summary>
    [TorveNor.Utilities.FrameworkUnitTests.FrameworkUnitTestCategory(new[] { "Form Controls", "Form Action Controls" })]
    [TestFixture]
    public class SilverToggleButtonTest : BaseUnitTest
    {
        // Covers the first form's initial texts, one click, one check-box change and three
        // three-state values, then submits with the next button and checks how those values arrive
        // in the mapped controls of the second form. Every check after the submit depends on an
        // action before it. For example, the simple toggle starts with text beginning with False,
        // is clicked once, and the mapped toggle and text box on the second form are then expected
        // to read 'True'.
        [Test]
        public void BasicTest()
        {
            // All of the test's work runs inside the lambda handed to WebTestRunner.RunTest, which
            // supplies the driver used to build the page object.
            WebTestRunner.RunTest(driver =>
            {
                //Arrange
                RunFlowPage page = new RunFlowPage(driver, "dce66cdd-bf96-11e7-9c09-902b34b3f4ae");

                // Each control is located by the ID string passed to GetComponentByID and wrapped
                // in the page-model type given as the type argument; that type decides which
                // members, such as ToggleButtonText, Value or IsThreeState, the test can use on
                // it.
                var simpleToggleButton = page.GetComponentByID<SilverToggleButton>("c0a7f1d7-ec1f-4b0f-87a2-a6cdb0442e33");
                var toggleButtonWithConstantValue = page.GetComponentByID<SilverToggleButton>("e42089a3-f477-4eb9-9590-a9e72d1acd30");
                var checkBox = page.GetComponentByID<SilverCheckBox>("578ea6ff-c231-497b-a121-75d96d3d271d");
                // The next button must be found on this first form because clicking it is what
                // submits the form further down.
                var nexButton = page.GetComponentByID<SilverButton>("024df09b-71c6-4796-8964-c4143bd61519");

                // These three controls are used for the three-state checks; none of their values
                // is read or written until IsThreeState has been set on each wrapper below.
                var threeStateToggleButton = page.GetComponentByID<SilverToggleButton>("b4eb5c42-effb-4b6f-b628-e1a9eb47f3e6");
                var threeStateToggleButtonWithConstantValue = page.GetComponentByID<SilverToggleButton>("d556189a-d37e-4885-92c2-95192597fbe9");
                var threeStateCheckBox = page.GetComponentByID<SilverCheckBox>("8d44126f-9525-4d83-80e8-8ac973cea9d9");

                //Assert
                TorveNor.Utilities.FrameworkUnitTests.FrameworkUnitTestAssertion.Assert(simpleToggleButton.IsLoaded, "Fail: simpleToggleButton is not loaded on the form");
                // As with the line above, each looked-up control is checked for IsLoaded before
                // any value is read from it, so a missing control is reported under its own name.
                TorveNor.Utilities.FrameworkUnitTests.FrameworkUnitTestAssertion.Assert(toggleButtonWithConstantValue.IsLoaded, "Fail: toggleButtonWithConstantValue is not loaded on the form");
                TorveNor.Utilities.FrameworkUnitTests.FrameworkUnitTestAssertion.Assert(checkBox.IsLoaded, "Fail: checkBox is not loaded on the form");
                TorveNor.Utilities.FrameworkUnitTests.FrameworkUnitTestAssertion.Assert(nexButton.IsLoaded, "Fail: nextButton is not loaded on the form");
                TorveNor.Utilities.FrameworkUnitTests.FrameworkUnitTestAssertion.Assert(threeStateToggleButton.IsLoaded, "Fail: threeStateToggleButton is not loaded on the form");
                TorveNor.Utilities.FrameworkUnitTests.FrameworkUnitTestAssertion.Assert(threeStateToggleButtonWithConstantValue.IsLoaded, "Fail: threeStateToggleButtonWithConstantValue is not loaded on the form");
                TorveNor.Utilities.FrameworkUnitTests.FrameworkUnitTestAssertion.Assert(threeStateCheckBox.IsLoaded, "Fail: threeStateCheckBox is not loaded on the form");

                // The help message is compared by exact equality with the shared
                // WebTestConstants.HelpMessage value, so any difference in case or whitespace
                // fails the check.
                TorveNor.Utilities.FrameworkUnitTests.FrameworkUnitTestAssertion.Assert(simpleToggleButton.HelpMessage == WebTestConstants.HelpMessage, $"Fail: Help message does not matched. Expected '{WebTestConstants.HelpMessage}' and actual is '{simpleToggleButton.HelpMessage}'");

                // The displayed text is read before any action, so the 'True' expected here comes
                // from the constant value configured on the control and not from a click.
                TorveNor.Utilities.FrameworkUnitTests.FrameworkUnitTestAssertion.Assert(toggleButtonWithConstantValue.ToggleButtonText == "True", $"Toggle button does not shown the provided constant value, Expected:'True', Getting:{toggleButtonWithConstantValue.ToggleButtonText}.");
                // The expected text is a verbatim string: each doubled quote stands for one quote
                // character and backslashes are taken literally, and the whole displayed text,
                // starting with False, must match exactly. This check runs before the click below,
                // while the toggle is still in its initial state.
                TorveNor.Utilities.FrameworkUnitTests.FrameworkUnitTestAssertion.Assert(simpleToggleButton.ToggleButtonText == @"False ""`~!@#$%^&*("")_+=-`{12}][\|;:/?.'>,</*-+.~!@#$%^&*("")_+=-`{0O}][\|;:/?.'>,</*-+.", $"Toggle button does not shown the provided constant value, Expected:'True', Getting:{toggleButtonWithConstantValue.ToggleButtonText}","Fail: Given text with special character is not displayed on open URL button.");

                //Act
                simpleToggleButton.Click();
                // Setting Value to true on the check-box wrapper is the input that the mapped
                // toggle on the second form is later expected to show as 'True'.
                checkBox.Value = true;

                // IsThreeState is set on all three wrappers before the reads just below and before
                // null is written to threeStateToggleButton, so every one of those values is
                // handled as a three-state value.
                threeStateToggleButton.IsThreeState = true;
                threeStateToggleButtonWithConstantValue.IsThreeState = true;
                threeStateCheckBox.IsThreeState = true;

                // Initial three-state values, read before any of these controls is changed: the
                // constant-value toggle shows 'True', the plain toggle shows 'False' and the check
                // box reads true.
                TorveNor.Utilities.FrameworkUnitTests.FrameworkUnitTestAssertion.Assert(threeStateToggleButtonWithConstantValue.ToggleButtonText == "True", $"Toggle button does not shown the provided constant value, Expected:'True', Getting:{threeStateToggleButtonWithConstantValue.ToggleButtonText}.");
                TorveNor.Utilities.FrameworkUnitTests.FrameworkUnitTestAssertion.Assert(threeStateToggleButton.ToggleButtonText == "False", $"Toggle button does not shown the provided constant value, Expected: 'False', Getting: '{threeStateToggleButton.ToggleButtonText}'.");
                // If GetCheckBoxValue returns a nullable bool, comparing with == true gives false
                // for null, so an indeterminate box fails here in the same way as an unchecked
                // one.
                TorveNor.Utilities.FrameworkUnitTests.FrameworkUnitTestAssertion.Assert(threeStateCheckBox.GetCheckBoxValue() == true, $"Check box does not shown the provided constant value, Expected:'True', Getting:{threeStateCheckBox.GetCheckBoxValue()}.");

                // These two writes set up what is checked after the submit: false on the
                // three-state check box should show as 'False' on its mapped toggle, and null on
                // the three-state toggle should show as 'None' on its mapped toggle.
                threeStateCheckBox.SetCheckBoxValue(false);
                threeStateToggleButton.SetToggleButtonValue(null);
                // Clicking next submits the first form, and the lookups that follow are made only
                // after WaitForFormSubmit returns, so they target the second form.
                nexButton.Click();
                page.WaitForFormSubmit();

                // Controls on the second form whose values come from the first form's controls;
                // each expectation below traces back to one of the actions above.
                var toggleButton1MappedWithToggleButton = page.GetComponentByID<SilverToggleButton>("66612a00-10c5-4305-be9a-066b8f3e6f8a");
                var toggleButton2MappedWithCheckBox = page.GetComponentByID<SilverToggleButton>("bf13329d-2b15-4d87-8fda-f405b34abe1d");
                var textBoxMappedWithToggleButton = page.GetComponentByID<SilverTextBox>("fe2f07db-7744-4a15-9842-f42f3ee54667");
                // The previous button is only checked for IsLoaded; being found loaded shows that
                // the submit reached the second form.
                var previousButton = page.GetComponentByID<SilverPreviousButton>("6dfc39fc-6e77-4bc8-8396-861c96b9af0a");
                var threeStateToggleButton1MappedWithToggleButton = page.GetComponentByID<SilverToggleButton>("e1a0a610-0d7c-4e56-b544-9ff9736f7f52");
                var threeStatetoggleButton2MappedWithCheckBox = page.GetComponentByID<SilverToggleButton>("6abae2bb-0e71-4960-b68a-1239f381bd93");

                TorveNor.Utilities.FrameworkUnitTests.FrameworkUnitTestAssertion.Assert(toggleButton1MappedWithToggleButton.IsLoaded, "Fail: toggleButton1MappedWithToggleButton is not loaded on the form");
                TorveNor.Utilities.FrameworkUnitTests.FrameworkUnitTestAssertion.Assert(toggleButton2MappedWithCheckBox.IsLoaded, "Fail: toggleButton2MappedWithCheckBox is not loaded on the form");
                TorveNor.Utilities.FrameworkUnitTests.FrameworkUnitTestAssertion.Assert(textBoxMappedWithToggleButton.IsLoaded, "Fail: textBoxMappedWithToggleButton is not loaded on the form");
                TorveNor.Utilities.FrameworkUnitTests.FrameworkUnitTestAssertion.Assert(previousButton.IsLoaded, "Fail: previousButton is not loaded on the form");
                TorveNor.Utilities.FrameworkUnitTests.FrameworkUnitTestAssertion.Assert(threeStateToggleButton1MappedWithToggleButton.IsLoaded, "Fail: threeStateToggleButton1MappedWithToggleButton is not loaded on the form");
                TorveNor.Utilities.FrameworkUnitTests.FrameworkUnitTestAssertion.Assert(threeStatetoggleButton2MappedWithCheckBox.IsLoaded, "Fail: threeStatetoggleButton2MappedWithCheckBox is not loaded on the form");

                // The simple toggle was clicked once from its initial false state before the
                // submit, so both the mapped toggle and the mapped text box are expected to read
                // 'True'.
                TorveNor.Utilities.FrameworkUnitTests.FrameworkUnitTestAssertion.Assert(toggleButton1MappedWithToggleButton.ToggleButtonText == "True", $"Incorrect mapping between toggle button, Expected:'True' but Getting:{toggleButton1MappedWithToggleButton.ToggleButtonText}.");
                TorveNor.Utilities.FrameworkUnitTests.FrameworkUnitTestAssertion.Assert(textBoxMappedWithToggleButton.Text == "True", $"Incorrect mapping between toggle button and text box, Expected:'True' but Getting:{textBoxMappedWithToggleButton.Text}.");
                // Fed by the check box that was set to true before the submit.
                TorveNor.Utilities.FrameworkUnitTests.FrameworkUnitTestAssertion.Assert(toggleButton2MappedWithCheckBox.ToggleButtonText == "True", $"Incorrect mapping between check box and toggle button, Expected:'True' but Getting:{toggleButton2MappedWithCheckBox.ToggleButtonText}.");

                // The null written to the three-state toggle before the submit is expected to
                // appear as the text 'None' on the mapped three-state toggle.
                TorveNor.Utilities.FrameworkUnitTests.FrameworkUnitTestAssertion.Assert(threeStateToggleButton1MappedWithToggleButton.ToggleButtonText == "None", $"Incorrect mapping between toggle button, Expected: 'None' but Getting: '{threeStateToggleButton1MappedWithToggleButton.ToggleButtonText}'.");
                // The false written to the three-state check box before the submit is expected to
                // appear as 'False' here.
                TorveNor.Utilities.FrameworkUnitTests.FrameworkUnitTestAssertion.Assert(threeStatetoggleButton2MappedWithCheckBox.ToggleButtonText == "False", $"Incorrect mapping between toggle button and text box, Expected:'False' but Getting:{threeStatetoggleButton2MappedWithCheckBox.ToggleButtonText}.");
            });
        }

        // Exercises outcome rules fired by three different events on toggles: a value change,
        // leaving focus, and a state change. Each fired rule submits the form; the test waits for
        // that submit, finds the previous button on the resulting form and clicks it to go back,
        // so the next toggle is looked up on the first form again. The three phases must run in
        // this order because each phase starts from the form restored by the one before it.
        [Test]
        public void OutcomeRuleTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                RunFlowPage page = new RunFlowPage(driver, "e594be30-bfa7-11e7-9c09-902b34b3f4ae");

                var toggleBtnWhichTriggersRuleOnValueChange = page.GetComponentByID<SilverButton>("007d2b04-9e15-4e74-adf1-3efe20b4a6a2");
                // The toggle whose click on its own is expected to fire the value-change outcome
                // rule and submit the form.
                var toggleButtonWhichTriggersRuleOnValueChange = page.GetComponentByID<SilverToggleButton>("29b552dc-bee3-4043-9268-78b8d5d5b210");
                TorveNor.Utilities.FrameworkUnitTests.FrameworkUnitTestAssertion.Assert(toggleButtonWhichTriggersRuleOnValueChange.IsLoaded, "Fail: toggleButtonWhichTriggersRuleOnValueChange is not loaded on the form");
                toggleButtonWhichTriggersRuleOnValueChange.Click();
                // Waits for the submit caused by the outcome rule before anything on the resulting
                // form is looked up.
                page.WaitForFormSubmit();

                // The previous button is looked up only after the wait, on the form reached
                // through the outcome; finding it loaded shows the rule ran, and clicking it
                // returns to the first form for the next phase.
                var previousButton = page.GetComponentByID<SilverPreviousButton>("6f060944-5790-4d6c-b045-e7b671e5b356");

                TorveNor.Utilities.FrameworkUnitTests.FrameworkUnitTestAssertion.Assert(previousButton.IsLoaded, "Fail: previousButton is not loaded on the form");
                previousButton.Click();
                page.WaitForFormSubmit();

                // Looked up after the return submit, so the wrapper refers to the toggle on the
                // restored first form.
                var toggleButtonWhichTriggersRuleOnLeaveFocus = page.GetComponentByID<SilverToggleButton>("77a0895e-aec0-439f-b1e6-626294217665");

                TorveNor.Utilities.FrameworkUnitTests.FrameworkUnitTestAssertion.Assert(toggleButtonWhichTriggersRuleOnValueChange.IsLoaded, "Fail: toggleButtonWhichTriggersRuleOnValueChange is not loaded on the form");
                // The click changes the value and Tabout then moves focus away; the rule on this
                // toggle is expected to fire on leaving focus, so the submit wait comes only after
                // Tabout.
                toggleButtonWhichTriggersRuleOnLeaveFocus.Click();
                toggleButtonWhichTriggersRuleOnLeaveFocus.Tabout();
                page.WaitForFormSubmit();

                // The previous button is looked up again, with the same ID, on the form reached by
                // this submit; the variable is reassigned rather than reusing the wrapper from the
                // first phase.
                previousButton = page.GetComponentByID<SilverPreviousButton>("6f060944-5790-4d6c-b045-e7b671e5b356");

                TorveNor.Utilities.FrameworkUnitTests.FrameworkUnitTestAssertion.Assert(previousButton.IsLoaded, "Fail: previousButton is not loaded on the form");
                previousButton.Click();
                page.WaitForFormSubmit();

                // Toggle for the state-change phase; a single click is expected to fire its
                // outcome rule and submit the form.
                var toggleButtonWhichTriggersRoleuleOnStateChange = page.GetComponentByID<SilverToggleButton>("cb89b41f-65d1-4ad2-bf57-dedf0cdec546");
                TorveNor.Utilities.FrameworkUnitTests.FrameworkUnitTestAssertion.Assert(toggleButtonWhichTriggersRuleOnValueChange.IsLoaded, "Fail: toggleButtonWhichTriggersRuleOnValueChange is not loaded on the form");

                toggleButtonWhichTriggersRoleuleOnStateChange.Click();
                page.WaitForFormSubmit();
                previousButton = page.GetComponentByID<SilverPreviousButton>("6f060944-5790-4d6c-b045-e7b671e5b356");
                // The last phase confirms the outcome by waiting for the previous button to become
                // visible instead of checking IsLoaded, and no click back to the first form
                // follows it.
                TorveNor.Utilities.FrameworkUnitTests.FrameworkUnitTestAssertion.Assert(previousButton.IsVisibleWithWait(), "Outcome rule does not execute when toggle value is set to True and rule gets trigger on Value Change.");
            });
        }

        // Checks data flows into toggle buttons under several run modes: at startup, by auto-run,
        // on value change of a toggle or a check box, on exit, and from an event button that sends
        // null. Startup and auto-run values are checked before any action; the other checks
        // follow, in order, the click on toggle 11, the Tabout from it, the check-box change and
        // the event-button click. Checks passed to exceptionHolder.Execute are settled by the
        // single exceptionHolder.Assert call at the end, while the AssertUntilValueMatch calls are
        // made directly.
        [Test]
        public void DataFlowTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                RunFlowPage page = new RunFlowPage(driver, "fb767909-bf9c-11e7-9c09-902b34b3f4ae");

                // Each control is checked for IsLoaded right after its lookup, so a missing
                // control is named before any data-flow check runs.
                var toggleButton1GetsValueByDataFlowWhenTriggerIsRunOnValueChange = page.GetComponentByID<SilverToggleButton>("752cdabc-59fe-44fd-88d7-b94aa980f381");
                TorveNor.Utilities.FrameworkUnitTests.FrameworkUnitTestAssertion.Assert(toggleButton1GetsValueByDataFlowWhenTriggerIsRunOnValueChange.IsLoaded, "Fail: toggle1ButtonWhichTriggersDataFlow is not loaded on the form");

                // Toggle 11 is the one clicked below; after that click toggles 6 and 7 are
                // expected to turn 'True', and after the later Tabout from it toggle 8 is expected
                // to turn 'True' as well.
                var toggleButton11GetsValueByDataFlowWhenTriggerIsRunOnValueChange = page.GetComponentByID<SilverToggleButton>("c3b14524-1aba-4713-930a-14ae22e56483");
                TorveNor.Utilities.FrameworkUnitTests.FrameworkUnitTestAssertion.Assert(toggleButton11GetsValueByDataFlowWhenTriggerIsRunOnValueChange.IsLoaded, "Fail: toggle11ButtonWhichTriggersDataFlow is not loaded on the form");

                var checkBoxWhichTriggersDataFlow = page.GetComponentByID<SilverCheckBox>("caf674c8-36bb-4d2c-9e35-97176730bc69");
                TorveNor.Utilities.FrameworkUnitTests.FrameworkUnitTestAssertion.Assert(checkBoxWhichTriggersDataFlow.IsLoaded, "Fail: checkBoxWhichTriggersDataFlow is not loaded on the form");

                // Its startup value is read once with no waiting, so the startup flow has to be
                // finished by the time the form has loaded.
                var toggleButton2GetsValueByDataFlowAtStartup = page.GetComponentByID<SilverToggleButton>("a107c7a8-7565-4e07-990b-2e4b46c17e09");
                TorveNor.Utilities.FrameworkUnitTests.FrameworkUnitTestAssertion.Assert(toggleButton2GetsValueByDataFlowAtStartup.IsLoaded, "Fail: toggleButton2GetsValueByDataFlowAtStartup is not loaded on the form");

                // The auto-run flow is given up to six seconds to set this toggle to 'True', one
                // second more than the five used for the other waits in this test.
                var toggleButton3GetsValueByDataFlowByAutoRun = page.GetComponentByID<SilverToggleButton>("9b909932-5bac-4a2a-a374-e7bbc31121ad");
                TorveNor.Utilities.FrameworkUnitTests.FrameworkUnitTestAssertion.Assert(toggleButton3GetsValueByDataFlowByAutoRun.IsLoaded, "Fail: toggleButton3GetsValueByDataFlowByAutoRun is not loaded on the form");

                var toggleButton4GetsValueByCheckBoxByRunOnValueChange = page.GetComponentByID<SilverToggleButton>("efdef51e-968f-471a-bd2f-cd8627819af1");
                TorveNor.Utilities.FrameworkUnitTests.FrameworkUnitTestAssertion.Assert(toggleButton4GetsValueByCheckBoxByRunOnValueChange.IsLoaded, "Fail: toggleButton4GetsValueByCheckBoxByRunOnValueChange is not loaded on the form");

                var toggleButton5GetsValueByCheckBoxOnFocusOut = page.GetComponentByID<SilverToggleButton>("95882f36-57ef-4954-8c49-c354e7924b59");
                TorveNor.Utilities.FrameworkUnitTests.FrameworkUnitTestAssertion.Assert(toggleButton5GetsValueByCheckBoxOnFocusOut.IsLoaded, "Fail: toggleButton5GetsValueByCheckBoxOnFocusOut is not loaded on the form");

                var toggleButton6GetsValueByDataFlowWhenTriggerIsValueChange = page.GetComponentByID<SilverToggleButton>("271a0684-2f4e-49f7-aa71-d4ca6416adba");
                TorveNor.Utilities.FrameworkUnitTests.FrameworkUnitTestAssertion.Assert(toggleButton6GetsValueByDataFlowWhenTriggerIsValueChange.IsLoaded, "Fail: toggleButton6GetsValueByDataFlowWhenTriggerIsValueChange is not loaded on the form");

                var toggleButton7GetsValueByDataFlowRunOnValueChange = page.GetComponentByID<SilverToggleButton>("0f175670-5ab5-4c9d-9e33-0d36018065c6");
                TorveNor.Utilities.FrameworkUnitTests.FrameworkUnitTestAssertion.Assert(toggleButton7GetsValueByDataFlowRunOnValueChange.IsLoaded, "Fail: toggleButton7GetsValueByDataFlowRunOnValueChange is not loaded on the form");

                var toggleButton8GetsValueByTriggerButtonOnFocusOut = page.GetComponentByID<SilverToggleButton>("56299326-c74d-4b2e-ab9c-74014cb0d272");
                TorveNor.Utilities.FrameworkUnitTests.FrameworkUnitTestAssertion.Assert(toggleButton8GetsValueByTriggerButtonOnFocusOut.IsLoaded, "Fail: toggleButton8GetsValueByTriggerButtonOnFocusOut is not loaded on the form");

                // The three-state toggle feeds the three-state check box; both are read only after
                // IsThreeState has been set on them further down.
                var threeStateToggleButton = page.GetComponentByID<SilverToggleButton>("13fe7bd9-8a45-483b-9a12-4c85d1b30c10");
                TorveNor.Utilities.FrameworkUnitTests.FrameworkUnitTestAssertion.Assert(threeStateToggleButton.IsLoaded, "Fail: threeStateToggleButton is not loaded on the form");

                var twoStateToggleButton = page.GetComponentByID<SilverToggleButton>("2f2b87d1-107f-4d3d-83af-f243c81b8a2e");
                TorveNor.Utilities.FrameworkUnitTests.FrameworkUnitTestAssertion.Assert(twoStateToggleButton.IsLoaded, "Fail: twoStateToggleButton is not loaded on the form");

                var threeStateCheckBox = page.GetComponentByID<SilverCheckBox>("25bbf070-e1d6-4f61-ad22-89ecc7bc60ee");
                TorveNor.Utilities.FrameworkUnitTests.FrameworkUnitTestAssertion.Assert(threeStateCheckBox.IsLoaded, "Fail: threeStateCheckBox is not loaded on the form");

                // The event button starts the data flow that sends null to the three-state toggle,
                // the three-state check box and the two-state toggle, checked near the end.
                var silverEventButton = page.GetComponentByID<SilverEventButton>("f30f37f0-734e-4f3c-b499-01f06f68da0d");
                TorveNor.Utilities.FrameworkUnitTests.FrameworkUnitTestAssertion.Assert(silverEventButton.IsLoaded, "Fail: eventButton is not loaded on the form");

                var doneButton = page.GetComponentByID<SilverButton>("638f4948-963b-4d06-8b83-9235d8383db6");

                // One holder is created before the first check so every wrapped check in this test
                // goes through it up to the final exceptionHolder.Assert.
                var exceptionHolder = new ExceptionHolder();

                //Assert - RunAtStartup
                exceptionHolder.Execute(() => TorveNor.Utilities.FrameworkUnitTests.FrameworkUnitTestAssertion.Assert((toggleButton2GetsValueByDataFlowAtStartup.ToggleButtonText == "True"), $"Run At Startup data flow not working on Toggle Button, Expected value:'True' but Getting:{toggleButton2GetsValueByDataFlowAtStartup.ToggleButtonText}."));

                //Assert - AutoRun
                toggleButton3GetsValueByDataFlowByAutoRun.AssertUntilValueMatch("True", "AutoRun data flow not working on Toggle Button.", TimeSpan.FromSeconds(6));

                //Act
                toggleButton11GetsValueByDataFlowWhenTriggerIsRunOnValueChange.Click();

                //Assert - TriggerAtValueChange
                toggleButton6GetsValueByDataFlowWhenTriggerIsValueChange.AssertUntilValueMatch("True", "Data Flow - Trigger At Value Change not working on Toggle Button.", TimeSpan.FromSeconds(5));

                //Assert - RunOnValueChange Of CheckBoxs 
                toggleButton7GetsValueByDataFlowRunOnValueChange.AssertUntilValueMatch("True", "Data Flow not working on Toggle Button when rule trigger is kept as 'Run On Value Change'.", TimeSpan.FromSeconds(5));

                //Assert - TriggerAtExit
                toggleButton8GetsValueByTriggerButtonOnFocusOut.AssertUntilValueMatch("False", "Data Flow gets trigger on value change event even trigger is set to exit", TimeSpan.FromSeconds(5));
                // The exit-triggered flow is checked in two steps: toggle 8 must still read
                // 'False' after the click alone, and only after this Tabout from toggle 11 is it
                // expected to read 'True'; swapping the steps would leave the 'False' check
                // proving nothing.
                toggleButton11GetsValueByDataFlowWhenTriggerIsRunOnValueChange.Tabout();
                // Up to five seconds are allowed for the exit-triggered data flow to update toggle
                // 8 after focus leaves toggle 11.
                toggleButton8GetsValueByTriggerButtonOnFocusOut.AssertUntilValueMatch("True", "Data Flow gets trigger on value change event even trigger is set to exit", TimeSpan.FromSeconds(5));

                 //Assert - RunOnValueChange - CheckBox to ToggleButton 
                checkBoxWhichTriggersDataFlow.Value = true;
                // Toggle 4 is expected to follow the check box that was set to true on the line
                // above, within five seconds.
                toggleButton4GetsValueByCheckBoxByRunOnValueChange.AssertUntilValueMatch("True", "Data Flow not working between CheckBox and Toggle Button when rule trigger is kept as 'Run On Value Change' of CheckBoxs.", TimeSpan.FromSeconds(5));

                //Assert - TriggerAtValueChange - CheckBox to ToggleButton 
                threeStateToggleButton.IsThreeState = true;
                // Both three-state wrappers are flagged before their values are read, so the
                // loaded values below are read as three-state values; the toggle and the check box
                // it feeds are both expected to be true at this point.
                threeStateCheckBox.IsThreeState = true;

                // Comparing with == true fails for both false and null, so this only passes when
                // the loaded value is exactly true.
                exceptionHolder.Execute(() => TorveNor.Utilities.FrameworkUnitTests.FrameworkUnitTestAssertion.Assert(threeStateToggleButton.GetToggleButtonValue() == true, $"Fail: threeStateToggleButton value does not match on form load, Expected: 'True' and Actual: {threeStateToggleButton.GetToggleButtonValue()}"));
                exceptionHolder.Execute(() => TorveNor.Utilities.FrameworkUnitTests.FrameworkUnitTestAssertion.Assert(threeStateCheckBox.GetCheckBoxValue() == true, $"Fail: threeStateCheckBox value does not value that come from threeStateToggleButton, Expected: 'True' and Actual: {threeStateCheckBox.GetCheckBoxValue()}"));

                // The two-state toggle also starts true; it is the control later expected to fall
                // back to false when null arrives from the data flow.
                exceptionHolder.Execute(() => TorveNor.Utilities.FrameworkUnitTests.FrameworkUnitTestAssertion.Assert(twoStateToggleButton.GetToggleButtonValue() == true, $"Fail: twoStateToggleButton value does not match on form load, Expected: 'True' and Actual: {twoStateToggleButton.GetToggleButtonValue()}"));

                //Act to check data flow
                silverEventButton.Click();
                // The event button starts the flow that sends null; the checks below are made only
                // after the spinner has gone.
                page.WaitUntilSpinnerGone();

                // After the event, null is expected in both three-state controls, the toggle and
                // the check box it feeds, each check waiting up to five seconds for the match.
                exceptionHolder.Execute(() => TorveNor.Utilities.FrameworkUnitTests.FrameworkUnitTestAssertion.Assert(threeStateToggleButton.IsToggleButtonValueMatchedWithWait(null, TimeSpan.FromSeconds(5)), $"Fail: threeStateToggleButton value does not match on form load, Expected: 'Null' and Actual: {threeStateToggleButton.GetToggleButtonValue()}"));
                exceptionHolder.Execute(() => TorveNor.Utilities.FrameworkUnitTests.FrameworkUnitTestAssertion.Assert(threeStateCheckBox.IsCheckBoxValueMatchedWithWait(null, TimeSpan.FromSeconds(5)), $"Fail: threeStateCheckBox value does not value that come from threeStateToggleButton, Expected: 'Null' and Actual: {threeStateCheckBox.GetCheckBoxValue()}"));

                // A two-state toggle has no null state, so after the same null value it is
                // expected to show false: true before the event, false after it.
                exceptionHolder.Execute(() => TorveNor.Utilities.FrameworkUnitTests.FrameworkUnitTestAssertion.Assert(twoStateToggleButton.IsToggleButtonValueMatchedWithWait(false, TimeSpan.FromSeconds(5)), $"Fail: twoStateToggleButton expected to have default boolean value (i.e. false) after sending null value form data flow, Actual: {twoStateToggleButton.GetToggleButtonValue()}"));

                // Called once, after the last wrapped check, to settle every check passed to
                // exceptionHolder.Execute in this test.
                exceptionHolder.Assert();
            });
        }

        // Sends single keys to one toggle to fire four trigger types bound to it: K runs a data
        // flow, L moves focus to the done button, H triggers an action and J runs validation.
        // Focus is set on the toggle again before every key, which matters most after L, because
        // that step leaves focus on the done button. Results are read from text boxes 2 and 3 and
        // from whether the done button is active.
        [Test]
        public void TriggersTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                RunFlowPage page = new RunFlowPage(driver, "5e4e1d54-bfab-11e7-9c09-902b34b3f4ae");

                // Arrange
                var toggleButtonWithTriggersApplied = page.GetComponentByID<SilverToggleButton>("98aff69d-cfcf-47d3-8764-da7a4f72aab5");
                // Every control this test uses is checked for IsLoaded before the first key is
                // sent.
                TorveNor.Utilities.FrameworkUnitTests.FrameworkUnitTestAssertion.Assert(toggleButtonWithTriggersApplied.IsLoaded, "Fail: toggleButtonWithTriggersApplied is not loaded on the form");

                var textBox1WithConstantValue = page.GetComponentByID<SilverTextBox>("cd297fdb-dbf2-4f0c-a39a-9b1fa7380e59");
                TorveNor.Utilities.FrameworkUnitTests.FrameworkUnitTestAssertion.Assert(textBox1WithConstantValue.IsLoaded, "Fail: textBox1WithConstantValue is not loaded on the form");

                var textBox2 = page.GetComponentByID<SilverTextBox>("5504ae9a-f319-4a5e-9ed3-fa607ce45dcd");
                TorveNor.Utilities.FrameworkUnitTests.FrameworkUnitTestAssertion.Assert(textBox2.IsLoaded, "Fail: textBox2 is not loaded on the form");

                var textBox3 = page.GetComponentByID<SilverTextBox>("eb230e03-c954-423c-ac38-188a11949392");
                TorveNor.Utilities.FrameworkUnitTests.FrameworkUnitTestAssertion.Assert(textBox3.IsLoaded, "Fail: textBox3 is not loaded on the form");

                var eventButton = page.GetComponentByID<SilverEventButton>("bb258e98-8881-48af-b65f-f4b300e5fe3a");
                TorveNor.Utilities.FrameworkUnitTests.FrameworkUnitTestAssertion.Assert(eventButton.IsLoaded, "Fail: eventButton is not loaded on the form");

                var doneButton = page.GetComponentByID<SilverButton>("7150ba79-fe7e-48fd-a661-0f3e435f9b85");
                TorveNor.Utilities.FrameworkUnitTests.FrameworkUnitTestAssertion.Assert(doneButton.IsLoaded, "Fail: doneButton is not loaded on the form");

                var exceptionHolder = new ExceptionHolder();

                // Act
                toggleButtonWithTriggersApplied.SetFocusOnToggleButton();
                // The letter sent decides which trigger fires; after K the data flow is expected
                // to put 'London' into text box 2 within five seconds.
                toggleButtonWithTriggersApplied.PerformSendKeys("K");

                // Assert - Type Run DataFlow
                exceptionHolder.Execute(() => textBox2.AssertUntilTextMatch("London", "Trigger Type - RunDataFlow not working on Toggle Button.", TimeSpan.FromSeconds(5)));

                // Act
                toggleButtonWithTriggersApplied.SetFocusOnToggleButton();
                // After L the done button is expected to become active, which moves focus off the
                // toggle, so the next step sets focus back on the toggle before sending H.
                toggleButtonWithTriggersApplied.PerformSendKeys("L");

                // Assert - Type GoToControl
                exceptionHolder.Execute(() => TorveNor.Utilities.FrameworkUnitTests.FrameworkUnitTestAssertion.Assert(doneButton.IsActiveWithWait(), "Trigger Type - GoToControl not working. Done button is expected to get focus."));

                // Act
                toggleButtonWithTriggersApplied.SetFocusOnToggleButton();
                // After H the triggered action is expected to write 'London' into text box 3
                // within five seconds.
                toggleButtonWithTriggersApplied.PerformSendKeys("H");

                // Assert - Type TriggerAction
                exceptionHolder.Execute(() => textBox3.AssertUntilTextMatch("London", "Trigger Type - TriggerAction not working on Toggle Button.", TimeSpan.FromSeconds(5)));

                // Act
                toggleButtonWithTriggersApplied.SetFocusOnToggleButton();
                // After J the validation rule is expected to mark text box 3 with the message
                // 'Validation Rule Broken'.
                toggleButtonWithTriggersApplied.PerformSendKeys("J");

                // Assert - Type RunValidation
                exceptionHolder.Execute(() => TorveNor.Utilities.FrameworkUnitTests.FrameworkUnitTestAssertion.Assert(textBox3.HasValidationWithMessage("Validation Rule Broken"), "Trigger Type - RunValidation not working. Fatal validation was expected on Text Box 3 but no validation found."));

                // Assert
                exceptionHolder.Assert();
            });
        }

        // Checks validation messages and styles on four toggles whose rules fire in different
        // ways: run on value change, triggered on value change, triggered on exit, and run at
        // startup at warning level. Each rule-driven toggle is clicked once to break its rule and
        // a second time to satisfy it again, and the test checks that the message appears and then
        // that all validations are gone. Styles are compared as computed CSS values in rgba form.
        [Test]
        public void ValidationTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                // Arrange
                RunFlowPage page = new RunFlowPage(driver, "3b02e0d5-bfaf-11e7-9c09-902b34b3f4ae");
                // The done button is only checked for IsLoaded in this test.
                var doneButton = page.GetComponentByID<SilverButton>("fa914bf3-caaf-4c84-9505-7169980113fa");
                TorveNor.Utilities.FrameworkUnitTests.FrameworkUnitTestAssertion.Assert(doneButton.IsLoaded, "Fail: doneButton is not loaded on the form");

                // For each toggle below, the first click is expected to make its rule evaluate
                // false and show the message, and the second click to make it true and remove the
                // message.
                var toggleBtnExecutesRuleOnValueChange = page.GetComponentByID<SilverToggleButton>("9bd43f8a-788d-4707-9212-58c84ccad20b");
                TorveNor.Utilities.FrameworkUnitTests.FrameworkUnitTestAssertion.Assert(toggleBtnExecutesRuleOnValueChange.IsLoaded, "Fail: toggleBtnExecutesRuleOnValueChange is not loaded on the form");

                var toggleBtnWhichTriggersRuleOnValueChange = page.GetComponentByID<SilverToggleButton>("dc8d7630-abd1-4210-8082-6a7fb3e49349");
                TorveNor.Utilities.FrameworkUnitTests.FrameworkUnitTestAssertion.Assert(toggleBtnWhichTriggersRuleOnValueChange.IsLoaded, "Fail: toggleBtnWhichTriggersRuleOnValueChange is not loaded on the form");

                var toggleBtnWhichTriggersRuleOnFocusOut = page.GetComponentByID<SilverToggleButton>("49936004-30fc-4c91-b1a0-c75e328d363d");
                TorveNor.Utilities.FrameworkUnitTests.FrameworkUnitTestAssertion.Assert(toggleBtnWhichTriggersRuleOnFocusOut.IsLoaded, "Fail: toggleBtnWhichTriggersRuleOnFocusOut is not loaded on the form");

                var toggleBtnWithWarningValidationAndRuleRunOnStartup = page.GetComponentByID<SilverToggleButton>("44d1c812-547b-4a17-87fc-131b223833b5");
                TorveNor.Utilities.FrameworkUnitTests.FrameworkUnitTestAssertion.Assert(toggleBtnWithWarningValidationAndRuleRunOnStartup.IsLoaded, "Fail: toggleBtnWithWarningValidationAndRuleRunOnStartup is not loaded on the form");

                var exceptionHolder = new ExceptionHolder();

                // Act
                toggleBtnExecutesRuleOnValueChange.Click();

                // Assert about validation works when rule run on value change
                exceptionHolder.Execute(() => TorveNor.Utilities.FrameworkUnitTests.FrameworkUnitTestAssertion.Assert(toggleBtnExecutesRuleOnValueChange.HasValidationWithMessage("Validation Rule Broken"), "Validation is not shown though rule evaluates false when rule trigger is set to Run On Value Change"));
                // Border colours are checked side by side because each side is its own CSS
                // property; all four sides expect the same rgba value, while the background is
                // checked against a different one.
                exceptionHolder.Execute(() => toggleBtnExecutesRuleOnValueChange.AssertValidationStyle("border-left-color", "rgba(0, 67, 200, 1)", "Custom Validation Style - Surrounded Border - Border Left Color applied on toggle button does not match for break level as fatal"));
                exceptionHolder.Execute(() => toggleBtnExecutesRuleOnValueChange.AssertValidationStyle("border-top-color", "rgba(0, 67, 200, 1)", "Custom Validation Style - Surrounded Border - Border Top Color applied on toggle button does not match for break level as fatal"));
                exceptionHolder.Execute(() => toggleBtnExecutesRuleOnValueChange.AssertValidationStyle("border-right-color", "rgba(0, 67, 200, 1)", "Custom Validation Style - Surrounded Border - Border Right Color applied on toggle button does not match for break level as fatal"));
                exceptionHolder.Execute(() => toggleBtnExecutesRuleOnValueChange.AssertValidationStyle("border-bottom-color", "rgba(0, 67, 200, 1)", "Custom Validation Style - Surrounded Border - Border Bottom Color applied on toggle button does not match for break level as fatal"));
                exceptionHolder.Execute(() => toggleBtnExecutesRuleOnValueChange.AssertValidationStyle("background-color", "rgba(227, 209, 241, 1)", "Custom Validation Style - For break level as fatal background color does not match"));

                // The second click flips the value back so the rule evaluates true;
                // WaitUntilAllValidationsGone then waits for every message on the toggle to clear.
                toggleBtnExecutesRuleOnValueChange.Click();
                // Assert - validation gone when rule run as expected on value change
                exceptionHolder.Execute(() => TorveNor.Utilities.FrameworkUnitTests.FrameworkUnitTestAssertion.Assert(toggleBtnExecutesRuleOnValueChange.WaitUntilAllValidationsGone(), "Validation is displayed though rule evaluates true when rule trigger is set to Run On Value Change"));

                // Act
                toggleBtnWhichTriggersRuleOnValueChange.Click();

                // Assert about validation works when rule triggered on value change
                exceptionHolder.Execute(() => TorveNor.Utilities.FrameworkUnitTests.FrameworkUnitTestAssertion.Assert(toggleBtnWhichTriggersRuleOnValueChange.HasValidationWithMessage("Validation Rule Broken"), "Validation is not shown though rule evaluates false when rule trigger is set to Value Changed"));
                // Checks the custom validation look on this toggle as a whole: an underline
                // outline, an icon-and-text display and two rgba colour values.
                toggleBtnWhichTriggersRuleOnValueChange.AssertCustomValidation(ValidationOutline.Underline, ValidationDisplay.IconAndText, "rgba(230, 0, 0, 1)", "rgba(255, 255, 255, 0)");

                // Act
                toggleBtnWhichTriggersRuleOnValueChange.Click();

                // Assert - validation gone when rule triggered as expected on value change
                exceptionHolder.Execute(() => TorveNor.Utilities.FrameworkUnitTests.FrameworkUnitTestAssertion.Assert(toggleBtnWhichTriggersRuleOnValueChange.WaitUntilAllValidationsGone(), "Validation is displayed though rule evaluates true when rule trigger is set to Value Changed"));

                // Act
                toggleBtnWhichTriggersRuleOnFocusOut.Click();
                // The rule on this toggle fires on exit, so each click is followed by Tabout to
                // move focus away before the message is checked.
                toggleBtnWhichTriggersRuleOnFocusOut.Tabout();

                // Assert about validation works when rule triggered on exit
                exceptionHolder.Execute(() => TorveNor.Utilities.FrameworkUnitTests.FrameworkUnitTestAssertion.Assert(toggleBtnWhichTriggersRuleOnFocusOut.HasValidationWithMessage("Validation Rule Broken"), "Validation is not shown though rule evaluates false when rule trigger is set to Exit event."));

                // Act
                toggleBtnWhichTriggersRuleOnFocusOut.Click();
                // The second click followed by Tabout makes the exit rule evaluate true again,
                // after which all validations on this toggle should clear.
                toggleBtnWhichTriggersRuleOnFocusOut.Tabout();

                // Assert - validation gone when rule triggered as expected on exit
                exceptionHolder.Execute(() => TorveNor.Utilities.FrameworkUnitTests.FrameworkUnitTestAssertion.Assert(toggleBtnWhichTriggersRuleOnFocusOut.WaitUntilAllValidationsGone(), "Validation is displayed though rule evaluates true when rule trigger is set to Exit event."));

                // Assert - validation exist before any action with flag rule run on startup true
                exceptionHolder.Execute(() => TorveNor.Utilities.FrameworkUnitTests.FrameworkUnitTestAssertion.Assert(toggleBtnWithWarningValidationAndRuleRunOnStartup.GetAllWarningValidations().Any(a => a == "Validation Rule Broken"), "Warning Validation is not shown on form load, when run rule at startup is true."));

                // The startup toggle shows its warning-level message on load without any action;
                // its border and background are expected to match the values checked earlier for
                // the fatal level.
                exceptionHolder.Execute(() => toggleBtnWithWarningValidationAndRuleRunOnStartup.AssertValidationStyle("border-left-color", "rgba(0, 67, 200, 1)", "Custom Validation Style - Surrounded Border - Border Left Color applied on toggle button does not match for break level as warning"));
                exceptionHolder.Execute(() => toggleBtnWithWarningValidationAndRuleRunOnStartup.AssertValidationStyle("border-top-color", "rgba(0, 67, 200, 1)", "Custom Validation Style - Surrounded Border - Border Top Color applied on toggle button does not match for break level as warning"));
                exceptionHolder.Execute(() => toggleBtnWithWarningValidationAndRuleRunOnStartup.AssertValidationStyle("border-right-color", "rgba(0, 67, 200, 1)", "Custom Validation Style - Surrounded Border - Border Right Color applied on toggle button does not match for break level as warning"));
                exceptionHolder.Execute(() => toggleBtnWithWarningValidationAndRuleRunOnStartup.AssertValidationStyle("border-bottom-color", "rgba(0, 67, 200, 1)", "Custom Validation Style - Surrounded Border - Border Bottom Color applied on toggle button does not match for break level as warning"));
                exceptionHolder.Execute(() => toggleBtnWithWarningValidationAndRuleRunOnStartup.AssertValidationStyle("background-color", "rgba(227, 209, 241, 1)", "Custom Validation Style - For break level as warning background color does not match"));

                // One click is expected to make the startup rule evaluate true, after which the
                // warning should clear.
                toggleBtnWithWarningValidationAndRuleRunOnStartup.Click();
                // Assert - validation gone when rule run on startup returns true
                exceptionHolder.Execute(() => TorveNor.Utilities.FrameworkUnitTests.FrameworkUnitTestAssertion.Assert(toggleBtnWithWarningValidationAndRuleRunOnStartup.WaitUntilAllValidationsGone(), "Warning Validation is displayed though rule evaluates true, when rule run at startup"));

                // Assert
                exceptionHolder.Assert();
            });
        }

        // Checks hide/show and enable/disable rules driven by one toggle, with rules that fire on
        // value change, on exit, or run on value change, plus controls that start hidden or
        // disabled. The test reads the startup state first, then clicks the driving toggle to
        // 'True', checks the value-change dependents, tabs out and checks the exit dependents, and
        // repeats the pass after clicking it back to 'False', where each dependent is expected to
        // be hidden or disabled again. Exit-triggered dependents are only checked after a Tabout,
        // since their rules are expected to fire on leaving focus.
        [Test]
        public void VisibilityRuleTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                RunFlowPage page = new RunFlowPage(driver, "b7c94235-bfd8-11e7-9c09-902b34b3f4ae");

                // Arrange
                var toggleButtonWhichTriggersRule = page.GetComponentByID<SilverToggleButton>("eaa922a2-6b72-4d9f-80c6-05892be7d799");
                // Only the driving toggle is checked for IsLoaded; the dependents are checked
                // through their wait-based visibility and enabled states instead.
                TorveNor.Utilities.FrameworkUnitTests.FrameworkUnitTestAssertion.Assert(toggleButtonWhichTriggersRule.IsLoaded, "Fail: toggleButtonWhichTriggersRule is not loaded on the form");

                // Dependents of the driving toggle, grouped by whether the rule controls enabled
                // state or visibility and by the event that fires it.
                var toggleButtonGetEnableDisableWhenTriggerIsValueChange = page.GetComponentByID<SilverToggleButton>("de2b5a4c-ec1e-4da1-8423-fb39b209af72");
                var toggleButtonGetEnableDisableWhenTriggerWhenExit = page.GetComponentByID<SilverToggleButton>("876481b4-500c-404a-afe6-f967d314e8bb");
                var toggleButtonGetEnableDisableForRunOnValueChange = page.GetComponentByID<SilverToggleButton>("8345f8cb-9897-4eee-a37f-d6ee238f9eec");
                // The initially disabled and initially hidden toggles are expected to become
                // enabled and visible when the driving toggle turns 'True', and to go back to
                // disabled and hidden when it turns 'False'.
                var initiallyDisabledToggleButton = page.GetComponentByID<SilverToggleButton>("19cb46a7-5249-4950-bb7b-7070b97281e3");

                var toggleButtonGetHideShowWhenTriggerIsValueChange = page.GetComponentByID<SilverToggleButton>("3787c3df-9e25-434c-bb07-2c8078f33379");
                var toggleButtonGetHideShowWhenTriggerWhenExit = page.GetComponentByID<SilverToggleButton>("e235e2b4-785b-4b40-9098-92e625d7650a");
                var toggleButtonGetHideShowWhenForRunOnValueChange = page.GetComponentByID<SilverToggleButton>("bb5de381-176c-4357-ba95-2270eddce06d");
                var initiallyHiddenToggleButton = page.GetComponentByID<SilverToggleButton>("f7901564-f79f-4444-adb6-21bbd89b3964");

                var doneButton = page.GetComponentByID<SilverButton>("f22e2e56-3b0b-46d7-93e3-719ce9a390c6");

                var exceptionHolder = new ExceptionHolder();

                // Assert - check visibility for RunDataFlow
                exceptionHolder.Execute(() => TorveNor.Utilities.FrameworkUnitTests.FrameworkUnitTestAssertion.Assert(toggleButtonGetHideShowWhenTriggerWhenExit.IsHiddenWithWait(), "Toggle Button was expected to be hidden when Run rule at start up is true but it is visible"));

                // Assert - check enable disable for RunDataFlow
                exceptionHolder.Execute(() => TorveNor.Utilities.FrameworkUnitTests.FrameworkUnitTestAssertion.Assert(toggleButtonGetEnableDisableWhenTriggerIsValueChange.IsDisabledWithWait(), "Toggle Button was expected to be disabled when Run rule at start up is true but it is enable"));

                // Act
                toggleButtonWhichTriggersRule.Click();
                // Waiting up to ten seconds for the driving toggle to read 'True' makes sure its
                // value has changed before any dependent is inspected.
                toggleButtonWhichTriggersRule.AssertUntilValueMatch("True", "Toggle button value does not changes when clicked on it.", TimeSpan.FromSeconds(10));

                // Assert - check visibility for RunDataFlow
                exceptionHolder.Execute(() => TorveNor.Utilities.FrameworkUnitTests.FrameworkUnitTestAssertion.Assert(toggleButtonGetHideShowWhenTriggerIsValueChange.IsVisibleWithWait(TimeSpan.FromSeconds(10)), "Toggle Button was expected to get visible when rule gets trigger on value change, but it is hidden."));

                // Assert - check enable disable for RunDataFlow
                exceptionHolder.Execute(() => TorveNor.Utilities.FrameworkUnitTests.FrameworkUnitTestAssertion.Assert(toggleButtonGetEnableDisableWhenTriggerIsValueChange.IsEnabledWithWait(TimeSpan.FromSeconds(10)), "Toggle Button was expected to get enable when rule gets trigger on value change, but it is disabled"));

                // Assert - check visibility for GetHideShowWhenForTrueValue & GetEnableDisableWhenForTrueValue
                exceptionHolder.Execute(() => TorveNor.Utilities.FrameworkUnitTests.FrameworkUnitTestAssertion.Assert(toggleButtonGetHideShowWhenForRunOnValueChange.IsVisibleWithWait(TimeSpan.FromSeconds(10)), "Toggle Button was expected to get visible when rule run on value change, but it is hidden."));

                // Assert - check enable disable for GetHideShowWhenForTrueValue & GetEnableDisableWhenForTrueValue
                exceptionHolder.Execute(() => TorveNor.Utilities.FrameworkUnitTests.FrameworkUnitTestAssertion.Assert(toggleButtonGetEnableDisableForRunOnValueChange.IsEnabledWithWait(TimeSpan.FromSeconds(10)), "Toggle Button was expected to get enable when rule run on value change, but it is disabled"));

                // Assert - check visibility for GetHidenOrShowWhenTrueValue
                exceptionHolder.Execute(() => TorveNor.Utilities.FrameworkUnitTests.FrameworkUnitTestAssertion.Assert(initiallyHiddenToggleButton.IsVisibleWithWait(TimeSpan.FromSeconds(10)), "Initially  hidden Toggle Button is expected to get visible when rule gets trigger on value change, but it is hidden."));

                // Assert - check enable disable for GetEnableDisableWhenForTrueValue
                exceptionHolder.Execute(() => TorveNor.Utilities.FrameworkUnitTests.FrameworkUnitTestAssertion.Assert(initiallyDisabledToggleButton.IsEnabledWithWait(TimeSpan.FromSeconds(10)), "Initially disabled Toggle Button is expected to get enable when rule gets trigger on value change, but it is disabled"));

                // Act
                toggleButtonWhichTriggersRule.Tabout();

                // Assert - check visibility for GetHideShowForTrueValue in case trigger at exit
                exceptionHolder.Execute(() => TorveNor.Utilities.FrameworkUnitTests.FrameworkUnitTestAssertion.Assert(toggleButtonGetHideShowWhenTriggerWhenExit.IsVisibleWithWait(TimeSpan.FromSeconds(10)), "Toggle Button was expected to get visible when rule gets trigger on exit/focus-out, but it is hidden."));

                // Assert - check enable disable for GetEnableDisableForTrueValue in case trigger at exit
                exceptionHolder.Execute(() => TorveNor.Utilities.FrameworkUnitTests.FrameworkUnitTestAssertion.Assert(toggleButtonGetEnableDisableWhenTriggerWhenExit.IsEnabledWithWait(TimeSpan.FromSeconds(10)), "Toggle Button was expected to get enable when rule gets trigger on exit/focus-out, but it is disabled"));

                // Act
                toggleButtonWhichTriggersRule.Click();
                // The second click flips the driving toggle back to 'False', confirmed within ten
                // seconds, before the same dependents are checked for the hidden and disabled
                // states.
                toggleButtonWhichTriggersRule.AssertUntilValueMatch("False", "Toggle button value does not changes when clicked on it.", TimeSpan.FromSeconds(10));

                // Assert - check visibility for RunDataFlow
                exceptionHolder.Execute(() => TorveNor.Utilities.FrameworkUnitTests.FrameworkUnitTestAssertion.Assert(toggleButtonGetHideShowWhenTriggerIsValueChange.IsHiddenWithWait(TimeSpan.FromSeconds(10)), "Toggle Button was expected to get hidden when rule gets trigger on value change and evaluates as false, but it is visible."));

                // Assert - check enable disable for RunDataFlow
                exceptionHolder.Execute(() => TorveNor.Utilities.FrameworkUnitTests.FrameworkUnitTestAssertion.Assert(toggleButtonGetEnableDisableWhenTriggerIsValueChange.IsDisabledWithWait(TimeSpan.FromSeconds(10)), "Toggle Button was expected to get disabled when rule gets trigger on value change and evaluates as false, but it is enable"));

                // Assert - check visibility for GetHideShowWhenForFalseValue & GetEnableDisableWhenForFalseValue
                exceptionHolder.Execute(() => TorveNor.Utilities.FrameworkUnitTests.FrameworkUnitTestAssertion.Assert(toggleButtonGetHideShowWhenForRunOnValueChange.IsHiddenWithWait(TimeSpan.FromSeconds(10)), "Toggle Button was expected to get hidden when rule run on value change and evaluates as false, but it is visible."));

                // Assert - check enable disable for GetHideShowWhenForFalseValue & GetEnableDisableWhenForFalseValue
                exceptionHolder.Execute(() => TorveNor.Utilities.FrameworkUnitTests.FrameworkUnitTestAssertion.Assert(toggleButtonGetEnableDisableForRunOnValueChange.IsDisabledWithWait(TimeSpan.FromSeconds(10)), "Toggle Button was expected to get disabled when rule run on value change and evaluates as false, but it is enable"));

                // Assert - check visibility for GetHidenOrShowWhenFalseValue
                exceptionHolder.Execute(() => TorveNor.Utilities.FrameworkUnitTests.FrameworkUnitTestAssertion.Assert(initiallyHiddenToggleButton.IsHiddenWithWait(TimeSpan.FromSeconds(10)), "Initially hidden Toggle Button is expected to get hidden when rule gets trigger on value change and evaluates as false, but it is visible."));

                // Assert - check enable disable for GetEnableDisableWhenForFalseValue
                exceptionHolder.Execute(() => TorveNor.Utilities.FrameworkUnitTests.FrameworkUnitTestAssertion.Assert(initiallyDisabledToggleButton.IsDisabledWithWait(TimeSpan.FromSeconds(10)), "Initially disabled Toggle Button is expected to get disabled when rule gets trigger on value change and evaluates as false, but it is enable"));

                // Act
                toggleButtonWhichTriggersRule.Tabout();

                // Assert - check visibility for GetHideShowForFalseValue in case trigger at exit
                exceptionHolder.Execute(() => TorveNor.Utilities.FrameworkUnitTests.FrameworkUnitTestAssertion.Assert(toggleButtonGetHideShowWhenTriggerWhenExit.IsHiddenWithWait(TimeSpan.FromSeconds(10)), "Toggle Button was expected to get hidden when rule gets trigger on exit/focus-out and evaluates as false, but it is visible."));

                // Assert - check enable disable for GetEnableDisableForFalseValue in case trigger at exit
                exceptionHolder.Execute(() => TorveNor.Utilities.FrameworkUnitTests.FrameworkUnitTestAssertion.Assert(toggleButtonGetEnableDisableWhenTriggerWhenExit.IsDisabledWithWait(TimeSpan.FromSeconds(10)), "Toggle Button was expected to get disabled when rule gets trigger on exit/focus-out and evaluates as false, but it is enable"));

                // Assert
                exceptionHolder.Assert();
            });
        }

        // Checks properties configured on toggles: initially disabled and hidden state, custom
        // true and false text, the Is Checked flag, custom CSS, the default background of the true
        // and false inner element, tab order, and values taken from data. The tab checks depend on
        // the form's order: tabbing from the custom-true toggle should land on the done button,
        // and tabbing from there on the custom-false toggle.
        [Test]
        public void PropertiesTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                RunFlowPage page = new RunFlowPage(driver, "207f4b58-c072-11e7-9c09-902b34b3f4ae");

                // Arrange
                var initiallyDisableToggleButton = page.GetComponentByID<SilverToggleButton>("cf414b80-372d-4c7f-ab6d-d74ab62f41f1");
                // These two toggles are not checked for IsLoaded; only their disabled and hidden
                // states are checked below.
                var initiallyHiddenTtoggleButton = page.GetComponentByID<SilverToggleButton>("a2d4aa73-03c8-4a7d-a38b-1757f90b2aca");

                var cssAppliedToggleButton = page.GetComponentByID<SilverToggleButton>("6fb6893a-3911-4145-a05d-f15c7ee6b37e");
                TorveNor.Utilities.FrameworkUnitTests.FrameworkUnitTestAssertion.Assert(cssAppliedToggleButton.IsLoaded, "Fail: cssAppliedToggleButton is not loaded on the form");

                var toggleButtonWithCustomTrueText = page.GetComponentByID<SilverToggleButton>("e1106ae2-ad17-4cc8-b52b-d419d20fdd3f");
                TorveNor.Utilities.FrameworkUnitTests.FrameworkUnitTestAssertion.Assert(toggleButtonWithCustomTrueText.IsLoaded, "Fail: toggleButtonWithCustomTrueText is not loaded on the form");

                var toggleButtonWithCustomFalseText = page.GetComponentByID<SilverToggleButton>("45c0e3b9-0a81-4f2c-b5f4-51a7d8c526c5");
                TorveNor.Utilities.FrameworkUnitTests.FrameworkUnitTestAssertion.Assert(toggleButtonWithCustomFalseText.IsLoaded, "Fail: toggleButtonWithCustomFalseText is not loaded on the form");

                var isCheckedToggleButton = page.GetComponentByID<SilverToggleButton>("a0951e8a-c71b-4a26-a4c5-f280ea44e0c2");
                TorveNor.Utilities.FrameworkUnitTests.FrameworkUnitTestAssertion.Assert(isCheckedToggleButton.IsLoaded, "Fail: isCheckedToggleButton is not loaded on the form");

                var toggleButtonWithGetRequiredFromDataAsTrue = page.GetComponentByID<SilverToggleButton>("af7c8b32-1a7e-4520-9138-02f46155fa6b");
                TorveNor.Utilities.FrameworkUnitTests.FrameworkUnitTestAssertion.Assert(toggleButtonWithGetRequiredFromDataAsTrue.IsLoaded, "Fail: toggleButtonWithGetRequiredFromDataAsTrue is not loaded on the form");

                var toggleButtonWithGetRequiredFromDataAsFalse = page.GetComponentByID<SilverToggleButton>("ac15b8f8-a857-4c85-8d8c-d09f24201e81");
                TorveNor.Utilities.FrameworkUnitTests.FrameworkUnitTestAssertion.Assert(toggleButtonWithGetRequiredFromDataAsFalse.IsLoaded, "Fail: toggleButtonWithGetRequiredFromDataAsFalse is not loaded on the form");

                var doneButton = page.GetComponentByID<SilverButton>("bea87581-1683-428d-b18e-8e983fa4dfe6");

                var exceptionHolder = new ExceptionHolder();

                // Assert
                exceptionHolder.Execute(() => TorveNor.Utilities.FrameworkUnitTests.FrameworkUnitTestAssertion.Assert(initiallyDisableToggleButton.IsDisabledWithWait(), "Initially disabled toggle button is enabled."));
                exceptionHolder.Execute(() => TorveNor.Utilities.FrameworkUnitTests.FrameworkUnitTestAssertion.Assert(initiallyHiddenTtoggleButton.IsHiddenWithWait(), "Initially hidden toggle button is visible."));

                // The custom texts 'Right' and 'Wrong' are read on load, so each toggle has to
                // start in the state whose custom text it is expected to show.
                exceptionHolder.Execute(() => TorveNor.Utilities.FrameworkUnitTests.FrameworkUnitTestAssertion.Assert((toggleButtonWithCustomTrueText.ToggleButtonText == "Right"), $"Custom text provided for True value does not match, Expected:'Right', Getting:{toggleButtonWithCustomTrueText.ToggleButtonText}."));
                exceptionHolder.Execute(() => TorveNor.Utilities.FrameworkUnitTests.FrameworkUnitTestAssertion.Assert((toggleButtonWithCustomFalseText.ToggleButtonText == "Wrong"), $"Custom text provided for False value does not match, Expected:'Wrong', Getting:{toggleButtonWithCustomFalseText.ToggleButtonText}."));
                // Is Checked makes the toggle start true, shown with the default 'True' text; this
                // check is made directly rather than through exceptionHolder.Execute.
                TorveNor.Utilities.FrameworkUnitTests.FrameworkUnitTestAssertion.Assert((isCheckedToggleButton.ToggleButtonText == "True"), $"Toggle button does not shown value as true when Is Checked is true, Expected:'True', Getting:{isCheckedToggleButton.ToggleButtonText}.");
                
                // Computed styles are compared as the browser reports them, so colours are written
                // as rgba strings and the font weight as a number.
                exceptionHolder.Execute(() => cssAppliedToggleButton.AssertCssStyle("font-size", "18px", "Custom CSS - Font Size applied on toggle button control does not match"));
                exceptionHolder.Execute(() => cssAppliedToggleButton.AssertCssStyle("background-color", "rgba(42, 164, 235, 1)", "Custom CSS - Background Color applied on toggle button control does not match"));
                exceptionHolder.Execute(() => cssAppliedToggleButton.AssertCssStyle("color", "rgba(255, 255, 255, 1)", "Custom CSS - Color applied to input on toggle button control does not match"));
                exceptionHolder.Execute(() => cssAppliedToggleButton.AssertCssStyle("font-weight", "700", "Custom CSS - Font Weight applied to toggle button control does not match"));
                exceptionHolder.Execute(() => cssAppliedToggleButton.AssertCssStyle("text-transform", "uppercase", "Custom CSS - Text Transform applied to toggle button control does not match"));

                // AssertToggleSubDivStyle reads the style of an inner element of the toggle rather
                // than the outer control; the custom-true and custom-false toggles are expected to
                // show different default background colours there.
                exceptionHolder.Execute(() => toggleButtonWithCustomTrueText.AssertToggleSubDivStyle("background-color", "rgba(0, 173, 0, 1)", "Default background color of True value does not match"));
                exceptionHolder.Execute(() => toggleButtonWithCustomFalseText.AssertToggleSubDivStyle("background-color", "rgba(230, 0, 0, 1)", "Default background color of False value does not match"));

                // Focus is placed on the custom-true toggle first so the following Tabout starts
                // from a known element.
                toggleButtonWithCustomTrueText.SetFocus();
                toggleButtonWithCustomTrueText.Tabout();

                // After the Tabout, focus must have left the toggle and landed on the done button,
                // the next element in tab order.
                exceptionHolder.Execute(() => TorveNor.Utilities.FrameworkUnitTests.FrameworkUnitTestAssertion.Assert(!toggleButtonWithCustomTrueText.IsActive(), "Focus should be lost when clicked on tab from toggle button which has 'Right' as custom true text."));
                exceptionHolder.Execute(() => TorveNor.Utilities.FrameworkUnitTests.FrameworkUnitTestAssertion.Assert(doneButton.IsActive(), "Done button is not focused after tabbing out from Toggle Button."));

                // Tabbing from the done button should move focus on to the custom-false toggle.
                doneButton.Tabout();

                exceptionHolder.Execute(() => TorveNor.Utilities.FrameworkUnitTests.FrameworkUnitTestAssertion.Assert(!doneButton.IsActive(), "Done button is still focused after tabbing out from it"));
                exceptionHolder.Execute(() => TorveNor.Utilities.FrameworkUnitTests.FrameworkUnitTestAssertion.Assert(toggleButtonWithCustomFalseText.IsActive(), "Toggle button is not focused after tabbing out from button control."));

                // Values taken from data are checked with up to five seconds of waiting: 'True' on
                // one toggle and 'False' on the other.
                exceptionHolder.Execute(() => toggleButtonWithGetRequiredFromDataAsTrue.AssertUntilValueMatch("True", "Toggle button value does not match when 'Get required from data name' and its value is set to true.", TimeSpan.FromSeconds(5)));
                exceptionHolder.Execute(() => toggleButtonWithGetRequiredFromDataAsFalse.AssertUntilValueMatch("False", "Toggle button value does not match when 'Get required from data name' is true and its value is set to false.", TimeSpan.FromSeconds(5)));

                exceptionHolder.Assert();
            });
        }

        // Opens the same flow as PropertiesTest but with two extra arguments to RunFlowPage, and
        // compares the displayed text of a translated and a non-translated toggle. Each toggle is
        // checked first in its initial state and again after SetToggleButtonValue(true), so the
        // texts of both states are covered.
        [Test]
        public void TranslationTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                // The flow ID matches the one used in PropertiesTest; the two extra arguments are
                // passed to RunFlowPage as given.
                RunFlowPage page = new RunFlowPage(driver, "207f4b58-c072-11e7-9c09-902b34b3f4ae", "TRANSLATION ACCOUNT", "decisions");

                // Arrange
                var silverToggleTranslated = page.GetComponentByID<SilverToggleButton>("b087027f-f813-41f7-af6f-695fad3339c9");
                var silverToggleNonTranslated = page.GetComponentByID<SilverToggleButton>("89456a4c-e143-4fed-8c8c-20afb8841388");

                TorveNor.Utilities.FrameworkUnitTests.FrameworkUnitTestAssertion.Assert(silverToggleTranslated.IsLoaded, "Fail: silverToggleTranslated is not loaded on the form");
                TorveNor.Utilities.FrameworkUnitTests.FrameworkUnitTestAssertion.Assert(silverToggleNonTranslated.IsLoaded, "Fail: silverToggleNonTranslated is not loaded on the form");

                // No timeout is passed here, so AssertUntilValueMatch uses whatever default its
                // declaration sets.
                silverToggleTranslated.AssertUntilValueMatch("Ssylka", "Fail: Control 'SilverToggleButton' is expected to have translated text");
                silverToggleNonTranslated.AssertUntilValueMatch("Link", "Fail: Control 'SilverToggleButton' is expected to have translated text");

                // Both toggles are set to true before the second pair of checks, so the texts
                // expected there are the true-state ones.
                silverToggleTranslated.SetToggleButtonValue(true);
                silverToggleNonTranslated.SetToggleButtonValue(true);

                silverToggleTranslated.AssertUntilValueMatch("knopka", "Fail: Control 'SilverToggleButton' is expected to have translated text");
                silverToggleNonTranslated.AssertUntilValueMatch("Button", "Fail: Control 'SilverToggleButton' is expected to have translated text");
            });
        }
    }
}
