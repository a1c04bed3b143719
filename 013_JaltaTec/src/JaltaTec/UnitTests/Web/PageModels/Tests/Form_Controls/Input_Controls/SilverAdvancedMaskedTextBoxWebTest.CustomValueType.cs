using NUnit.Framework;
using OpenQA.Selenium.Remote;
using TorveNor.Utilities.FrameworkUnitTests;
using System;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests.Web.PageModels;
using System.Linq;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Form_Controls.Input_Controls
{
    /// <summary>
    /// Functional tests of the SilverMaskedTextBox
    /// </summary>
    [TestFixture]
    public partial class SilverAdvancedMaskedTextBoxWebTest: BaseUnitTest
    {
        /// <summary>
        /// Walks one flow through three screens and checks which outcome rule setting decides the
        /// next screen: the flow-set value, the Exit event and the value-change event.
        /// </summary>
        [Test]
        public void OutcomeRuleTestForCustomValueType()
        {
            WebTestRunner.RunTest(driver =>
            {
                /* Reset the value of setting Run Outcome Rules On Value Change From Flow to null, by default false */
                RunFlowPage runFlow1 = new RunFlowPage(driver, "c0dc7f7f-b7eb-11e7-9c09-902b34b3f4ae");
                SilverButton btnSetFlowVariable = runFlow1.GetComponentByID<SilverButton>("8e6edc18-2d86-444e-83bf-04c7e7f78e53");
                SilverAdvancedMaskedTextBox maskedTextBox1ForOutcomeRule = runFlow1.GetComponentByID<SilverAdvancedMaskedTextBox>("103486bf-0fee-4c41-a40d-70138263c429");
                maskedTextBox1ForOutcomeRule.IsVisibleWithWait();
                maskedTextBox1ForOutcomeRule.Text = "admin@company.example";
                // Each assignment that can start a rule or a flow step is followed by a wait for
                // the form to submit; without it the next lookup could find controls on the old
                // form.
                runFlow1.WaitForFormSubmit();

                /* Click on Set flow variable Previous button with Run Outcome On Value Change From Flow = null, so outcome rule 
                 * will not execute that is it will not take over the Outcome of that rule
                 */
                SilverPreviousButton btnGoOn = runFlow1.GetComponentByID<SilverPreviousButton>("2f63587c-c723-4c68-8350-57dc8bb51374");
                // The Previous button is found on the form that appears after the submit, so this
                // assertion also shows that the flow moved to the expected screen.
                FrameworkUnitTestAssertion.Assert(btnGoOn.IsLoaded, "Fail: Previous Button is not loaded on the form");
                btnGoOn.Click();
                // This submit returns to the screen where the setting is reset, so the next block
                // runs with the outcome rule in a known state.
                runFlow1.WaitForFormSubmit();

                /* Now execution outcome rule on 'Exit'  event of masked text box, then after exit eamil must be saved */
                SilverAdvancedMaskedTextBox maskedTextBoxForOutcomeRule = runFlow1.GetComponentByID<SilverAdvancedMaskedTextBox>("faa91371-d1ad-457c-9cb7-b6048586fdbc");
                FrameworkUnitTestAssertion.Assert(maskedTextBoxForOutcomeRule.IsLoaded, "Fail: Advanced Masked Text Box which triggers rule on 'Exit' event is not loaded on form");
                maskedTextBoxForOutcomeRule.Text = "admin@company.example";
                // Tabbing out raises the Exit event. Setting the text alone would not run the
                // outcome rule attached to Exit, and the form would never submit.
                maskedTextBoxForOutcomeRule.Tabout();
                runFlow1.WaitForFormSubmit();

                /* Click on Set flow variable Previous button, in outcome rule Run Outcome Rules On Value Change From Flow is reset to null */
                btnGoOn = runFlow1.GetComponentByID<SilverPreviousButton>("2f63587c-c723-4c68-8350-57dc8bb51374");
                FrameworkUnitTestAssertion.Assert(btnGoOn.IsLoaded, "Fail: Previous Button is not loaded on the form");
                btnGoOn.Click();
                runFlow1.WaitForFormSubmit();

                /* Now execution outcome rule on 'Run On Value Change' event of masked text box, then typing on field in masked text box should run rule */
                SilverAdvancedMaskedTextBox maskedTextBoxForOutcomeRule2 = runFlow1.GetComponentByID<SilverAdvancedMaskedTextBox>("d1bbde41-19dc-4c2a-8f7b-c5c1ac1de2d3");
                FrameworkUnitTestAssertion.Assert(maskedTextBoxForOutcomeRule2.IsLoaded, "Fail: Advanced Masked Text Box which triggers rule on 'Run On Value Change' event is not loaded on form");
                // No tab out here: the rule on this box runs on value change, so setting the text
                // alone should submit the form.
                maskedTextBoxForOutcomeRule2.Text = "admin@company.example";                
                // If the value-change rule does not run, this wait is where the test stalls or
                // fails, before the assertion below.
                runFlow1.WaitForFormSubmit();

                /* Stepping to next screen on which outcome rule executed did not take presidence, new variable name get saved when outcome rule executes */
                btnGoOn = runFlow1.GetComponentByID<SilverPreviousButton>("2f63587c-c723-4c68-8350-57dc8bb51374");
                // Finding the Previous button here is the only sign that the value-change outcome
                // rule took over the outcome.
                FrameworkUnitTestAssertion.Assert(btnGoOn.IsLoaded, "Fail: Previous Button is not loaded on the form. Outcome rule does not execute when Run Rule On Value Change is true.");
              
            });
 
        }

        /// <summary>
        /// Each typed letter starts a different trigger on one masked box: J runs validation, L
        /// moves focus, K runs a data flow and H runs a trigger action. The steps run in that order
        /// on a shared form state.
        /// </summary>
        [Test]
        public void TriggersTestForCustomValueType()
        {           
            WebTestRunner.RunTest(driver =>
            {
                RunFlowPage runFlow1 = new RunFlowPage(driver, "c0dc7f8c-b7eb-11e7-9c09-902b34b3f4ae");

                /* Set the Data Name property of masked text box three to 'TriggersAppliedAdvancedMaskedTextBox */
                SilverAdvancedMaskedTextBox maskedTextBox3ForTriggers = runFlow1.GetComponentByID<SilverAdvancedMaskedTextBox>("3aefcce0-8923-451f-b188-85903d492ce5");
                // The data name is set before any typing. Later steps check other boxes for values
                // copied from this one, so renaming it mid-test could break those checks.
                maskedTextBox3ForTriggers.DataName = "TriggersAppliedAdvancedMaskedTextBox";

                /* Already made instance of controls  */
                SilverAdvancedMaskedTextBox maskedTextBox2ForTriggers = runFlow1.GetComponentByID<SilverAdvancedMaskedTextBox>("cfe79a42-f842-4879-9dc9-759eebaa70b2");
                SilverAdvancedMaskedTextBox maskedTextBox3ForTrAndRV = runFlow1.GetComponentByID<SilverAdvancedMaskedTextBox>("be55eb9f-98b5-4743-bcbb-68efd643338e");
                SilverEventButton goToControlButton = runFlow1.GetComponentByID<SilverEventButton>("bb258e98-8881-48af-b65f-f4b300e5fe3a");
                SilverButton doneButton = runFlow1.GetComponentByID<SilverButton>("7150ba79-fe7e-48fd-a661-0f3e435f9b85");

                /* Asserting that maskedtextbox and button fields are loaded */
                FrameworkUnitTestAssertion.Assert(maskedTextBox3ForTriggers.IsLoaded, "Fail: MaskedTextBox with key triggers is not loaded on form.");
                // All controls are checked as loaded before any typing, so a missing control fails
                // with a clear message instead of a failed later assertion.
                FrameworkUnitTestAssertion.Assert(maskedTextBox2ForTriggers.IsLoaded, "Fail: MaskedTextBox as 'maskedTextBoxSecondForTriggerRunDataFlow' is not loaded on form.");
                FrameworkUnitTestAssertion.Assert(maskedTextBox3ForTrAndRV.IsLoaded, "Fail: MaskedTextBox as 'maskedTextBoxThirdForTriggerActionAndRunValidation' is not loaded on form.");
                FrameworkUnitTestAssertion.Assert(goToControlButton.IsLoaded, "Fail: SilverEventButton is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(doneButton.IsLoaded, "Fail: SilverButton as 'Done' is not loaded on the form");

                /* Step into masked textbox field 'maskedTextBoxWithTriggersApplied' set its focus and type
                 * 'J' then validation error (fatal) will display below masked text box on run rule on value change
                 */
                maskedTextBox3ForTriggers.SetFocus();
                maskedTextBox3ForTriggers.SetFocus();
                // AppendText adds to the current value instead of replacing it. The key trigger
                // reacts to this typed character, so the test depends on keystrokes being sent
                // rather than a whole value being assigned.
                maskedTextBox3ForTriggers.AppendText("J");
                // The validation is checked on the third box, not on the box that was typed into,
                // because the RunValidation trigger validates a different control.
                FrameworkUnitTestAssertion.Assert(maskedTextBox3ForTrAndRV.HasValidationWithMessage("Validation Rule Broken"), "Trigger Type - RunValidation not working. Fatal validation was expected on Masked Text Box Box 3 but no validation found.");

                /* Step into masked textbox field 'maskedTextBoxWithTriggersApplied' and type 'L' then 'DoneButton's focus 
                 * will change But not that of 'maskedTextBoxWithTriggersApplied' - This step tests trigger 'GoToControl'
                 */
                maskedTextBox3ForTriggers.SetFocus();
                // Focus is set again because the J step may leave focus elsewhere. Without it the
                // L keystroke would not reach the box, and the GoToControl trigger would not move
                // focus to the Done button.
                maskedTextBox3ForTriggers.AppendText("L");
                // IsActiveWithWait polls for focus instead of reading it once, because the trigger
                // moves focus only after the key event has been handled.
                FrameworkUnitTestAssertion.Assert(doneButton.IsActiveWithWait(), "Trigger Type - GoToControl not working. Done button is expected to get focus.");

                /* Step into masked textbox field 'maskedTextBoxWithTriggersApplied' and type 'K' then value
                 * of 'maskedTextBoxSecondForTriggerRunDataFlow' will be get changed to same as entered in 
                 * maskedTextBoxWithTriggersApplied - This step tests trigger RunDataFlow
                 */
                maskedTextBox3ForTriggers.SetFocus();
                // Setting the whole text first gives the RunDataFlow and TriggerAction checks a
                // known base value to compare against, whatever the J and L steps left in the box.
                maskedTextBox3ForTriggers.Text = "admin@.com";
                maskedTextBox3ForTriggers.AppendText("K");
                // The wait matters because the copy into the second box happens through a flow run
                // after the K key; a plain equality check right after typing could read the old
                // value before the round trip finishes.
                maskedTextBox2ForTriggers.AssertUntilTextMatch("admin@.com", "Trigger Type - RunDataFlow not working on Masked Text Box.", TimeSpan.FromSeconds(5));
                maskedTextBox3ForTriggers.SetFocus();
                maskedTextBox3ForTriggers.AppendText("H");

                /* Step into masked textbox field 'maskedTextBoxWithTriggersApplied' and type 'H' then value 
                 * of 'maskedTextBoxThirdForTriggerActionAndRunValidation' will be get changed to same 
                 * as entered in maskedTextBoxWithTriggersApplied - This step tests trigger TriggerAction
                 */
                maskedTextBox3ForTrAndRV.AssertUntilTextMatch("admin@.com", "Trigger Type - TriggerAction not working.", TimeSpan.FromSeconds(5));
            });
             

        }

        /// <summary>
        /// Covers four validation setups: value change, value change with startup run, Exit, and
        /// startup with a warning break level. It also checks the custom style colors each one
        /// applies.
        /// </summary>
        [Test]
        public void ValidationRuleTestForCustomValueType()
        {
            WebTestRunner.RunTest(driver =>
            {
                RunFlowPage runFlow1 = new RunFlowPage(driver, "c0dc7f60-b7eb-11e7-9c09-902b34b3f4ae");
                SilverButton btnGoOn = runFlow1.GetComponentByID<SilverButton>("fa914bf3-caaf-4c84-9505-7169980113fa");

                /*This masked text box will search for string '@' on event Run On Value change*/
                SilverAdvancedMaskedTextBox maskedTextBox1ForOnValueChange = runFlow1.GetComponentByID<SilverAdvancedMaskedTextBox>("26c8af29-051e-427b-8863-49bafd67e830");

                /* This masked text box will search for string '@' on event Run On Value change And Run Rule At Start Up true */
                SilverAdvancedMaskedTextBox maskedTextBox2ForOnValueChange = runFlow1.GetComponentByID<SilverAdvancedMaskedTextBox>("3d041f8d-6019-43f8-ac3d-3c1f371bbcc6");

                /*This masked text box will search for string '@' on event Exit */
                SilverAdvancedMaskedTextBox maskedTextBoxForOnExit = runFlow1.GetComponentByID<SilverAdvancedMaskedTextBox>("f15647c6-a0f5-4355-812a-d0c9dfacbbb0");

                /*This masked text box will search for string '@' on event Run On Value change And Run Rule At Start Up true with Warning break level */
                SilverAdvancedMaskedTextBox maskedTextBoxToTestWarning = runFlow1.GetComponentByID<SilverAdvancedMaskedTextBox>("4cc2c8ca-c533-4c8e-9920-074bc5b99603");

                /* Asserting whether textboxes and button control are loaded */
                FrameworkUnitTestAssertion.Assert(maskedTextBoxToTestWarning.IsLoaded, "Fail: MaskedTextBox which triggers rule on startup is not loaded on form.");
                FrameworkUnitTestAssertion.Assert(maskedTextBox1ForOnValueChange.IsLoaded, "Fail: MaskedTextBox which triggers rule on value change not loaded on form");
                FrameworkUnitTestAssertion.Assert(maskedTextBox2ForOnValueChange.IsLoaded, "Fail: MaskedTextBox which triggers rule run rule on value change event is not loaded on form");
                FrameworkUnitTestAssertion.Assert(maskedTextBoxForOnExit.IsLoaded, "Fail: MaskedTextBox which triggers rule on exit event is not loaded on form");
                FrameworkUnitTestAssertion.Assert(btnGoOn.IsLoaded, "Fail: Button control is not loaded on form.");

                /* Setting up text in masked text box which triggers rule on value change evaluates false then type validation should be displayed*/
                maskedTextBox1ForOnValueChange.Text = "admin.com";
                FrameworkUnitTestAssertion.Assert(maskedTextBox1ForOnValueChange.HasValidationWithMessage("Validation Rule Broken"), "Validation is not shown though rule evaluates false when rule trigger is set to Run On Value Change");
                // Colors are compared as strings in the form the browser returns computed styles,
                // rgba with alpha 1, so a hex or named color here would never match.
                maskedTextBox1ForOnValueChange.AssertValidationStyle("border-left-color", "rgba(0, 67, 200, 1)", "Custom Validation Style - Surrounded Border - Border Left Color applied on masked text box does not match for break level as fatal");
                maskedTextBox1ForOnValueChange.AssertValidationStyle("border-top-color", "rgba(0, 67, 200, 1)", "Custom Validation Style - Surrounded Border - Border Top Color applied on masked text box does not match for break level as fatal");
                maskedTextBox1ForOnValueChange.AssertValidationStyle("border-right-color", "rgba(0, 67, 200, 1)", "Custom Validation Style - Surrounded Border - Border Right Color applied on masked text box does not match for break level as fatal");
                maskedTextBox1ForOnValueChange.AssertValidationStyle("border-bottom-color", "rgba(0, 67, 200, 1)", "Custom Validation Style - Surrounded Border - Border Bottom Color applied on masked text box does not match for break level as fatal");
                maskedTextBox1ForOnValueChange.AssertValidationStyle("background-color", "rgba(227, 209, 241, 1)", "Custom Validation Style - For break level as fatal background color does not match");

                /* Setting up text in masked text box which triggers rule on value change evaluates true then validation should not show */
                maskedTextBox1ForOnValueChange.Text = "admin@company.example";
                FrameworkUnitTestAssertion.Assert(maskedTextBox1ForOnValueChange.WaitUntilAllValidationsGone(),
                    "Validation is displayed though rule evaluates true when rule trigger is set to Run On Value Change");

                /* Setting up text in masked text box which triggers rule on toggle setting Run Rule on Value change to false so on type validation should be shown */
                maskedTextBox2ForOnValueChange.Text = "admin.com";
                FrameworkUnitTestAssertion.Assert(maskedTextBox2ForOnValueChange.HasValidationWithMessage("Validation Rule Broken"), "Validation is not shown though rule evaluates false when rule trigger is set to Value Changed");
                maskedTextBox2ForOnValueChange.AssertValidationStyle("border-left-color", "rgba(255, 172, 76, 1)", "Custom Validation Style - Border As Underline - Border Top Color does not match for break level as fatal when focus is on masked text box");
                maskedTextBox2ForOnValueChange.AssertValidationStyle("border-top-color", "rgba(255, 172, 76, 1)", "Custom Validation Style - Border As Underline - Border Top Color does not match for break level as fatal when focus is on masked text box");
                maskedTextBox2ForOnValueChange.AssertValidationStyle("border-right-color", "rgba(255, 172, 76, 1)", "Custom Validation Style - Border As Underline - Border Right Color does not match for break level as fatal when focus is on masked text box");
                // In the underline style the bottom border has its own color, while the other
                // three sides share a different one, so all four sides are checked one by one.
                maskedTextBox2ForOnValueChange.AssertValidationStyle("border-bottom-color", "rgba(230, 0, 0, 1)", "Custom Validation Style - Border As Underline - Border Bottom Color does not match for break level as fatal when focus is on masked text box");

                /* Setting up text in masked text box which triggers rule on value change needs to evaluate true so that validation won't be shown */
                maskedTextBox2ForOnValueChange.Text = "admin@company.example";
                FrameworkUnitTestAssertion.Assert(maskedTextBox2ForOnValueChange.WaitUntilAllValidationsGone(),
                "Validation is displayed though rule evaluates true when rule trigger is set to Value Changed");

                // Setting up text in masked text box which triggers rule on exit/tab out
                maskedTextBoxForOnExit.Text = "admin.com";
                maskedTextBoxForOnExit.Tabout();
                FrameworkUnitTestAssertion.Assert(maskedTextBoxForOnExit.HasValidationWithMessage("Validation Rule Broken"), "Validation is not shown though rule evaluates false when rule trigger is set to is Exit");

                /* Setting text in masked textbox and then exit now type validation needs to be applicable as rule evaluates true */
                maskedTextBoxForOnExit.Text = "admin@company.example";
                maskedTextBoxForOnExit.Tabout();
                FrameworkUnitTestAssertion.Assert(maskedTextBoxForOnExit.WaitUntilAllValidationsGone(), "Validation is displayed though rule evaluates true when rule trigger is set to Exit");

                // As rule run rule at startup is set to true, type validation is expected on form load
                FrameworkUnitTestAssertion.Assert(maskedTextBoxToTestWarning.GetAllWarningValidations().Any(validation => validation == "Validation Rule Broken"),
                "Warning Validation is not shown on form load, when run rule at startup is true.");
                maskedTextBoxToTestWarning.AssertValidationStyle("border-left-color", "rgba(0, 67, 200, 1)", "Custom Validation Style - Surrounded Border - Border Left Color applied on masked text box does not match for break level as warning");
                maskedTextBoxToTestWarning.AssertValidationStyle("border-top-color", "rgba(0, 67, 200, 1)", "Custom Validation Style - Surrounded Border - Border Top Color applied on masked text box does not match for break level as warning");
                maskedTextBoxToTestWarning.AssertValidationStyle("border-right-color", "rgba(0, 67, 200, 1)", "Custom Validation Style - Surrounded Border - Border Right Color applied on masked text box does not match for break level as warning");
                maskedTextBoxToTestWarning.AssertValidationStyle("border-bottom-color", "rgba(0, 67, 200, 1)", "Custom Validation Style - Surrounded Border - Border Bottom Color applied on masked text box does not match for break level as warning");
                maskedTextBoxToTestWarning.AssertValidationStyle("background-color", "rgba(227, 209, 241, 1)", "Custom Validation Style - For break level as warning background color does not match");
                // After a valid value is entered, the startup warning should clear on value change
                // just as a typed rule would.
                maskedTextBoxToTestWarning.Text = "admin@company.example";
                FrameworkUnitTestAssertion.Assert(maskedTextBoxToTestWarning.WaitUntilAllValidationsGone(),
                "Warning Validation is displayed though rule evaluates true, when rule run at startup");
            });
        }

        /// <summary>
        /// Checks show, hide, enable and disable rules started at startup, on value change and on
        /// Exit from one driving box. It then checks visibility and enable values passed in from
        /// the flow.
        /// </summary>
        [Test]
        public void VisibilityRuleTestForCustomValueType()
        {
            WebTestRunner.RunTest(driver =>
            {
                RunFlowPage runFlow1 = new RunFlowPage(driver, "c0dc7f48-b7eb-11e7-9c09-902b34b3f4ae");
               
                /* This masked text box will search string '@' for enable/disable visibility rule's RunRuleAtStartup,looseFocusTrigger,OnValueChangeTrigger properties*/
                SilverAdvancedMaskedTextBox maskedTextBoxForVisibilityRule = runFlow1.GetComponentByID<SilverAdvancedMaskedTextBox>("57065d32-1301-4e03-b936-8efc742feeaa"); // Id - From JSON file
                FrameworkUnitTestAssertion.Assert(maskedTextBoxForVisibilityRule.IsLoaded, "Fail: MaskedTextBox which triggers different rules is not loaded on form.");
               
                /* These masked text boxes will be disable/enable based on its own class level visibility rule */
                SilverAdvancedMaskedTextBox maskedTextBoxForRvOnValueChange = runFlow1.GetComponentByID<SilverAdvancedMaskedTextBox>("48a5cc34-de53-42f0-bd71-977f586c6b83");
                SilverAdvancedMaskedTextBox maskedTextBoxForRvOnExit = runFlow1.GetComponentByID<SilverAdvancedMaskedTextBox>("230d749d-1733-4589-bba0-c1d4e4ba5b21");
                SilverAdvancedMaskedTextBox showMaskedTextBoxOnValueChange = runFlow1.GetComponentByID<SilverAdvancedMaskedTextBox>("eb94988a-75a6-4cba-9e82-912991d743f6");
                SilverAdvancedMaskedTextBox hideMaskedTextBoxOnValueChange = runFlow1.GetComponentByID<SilverAdvancedMaskedTextBox>("8764eced-1b52-4488-a94c-fb3e39821f39");
                SilverAdvancedMaskedTextBox showMaskedTextBoxOnValueChanged = runFlow1.GetComponentByID<SilverAdvancedMaskedTextBox>("4a32e5ed-fac3-4ef2-b140-f144e693bfb6"); // Id - From Page JSON File
                SilverAdvancedMaskedTextBox hideMaskedTextBoxOnValueChanged = runFlow1.GetComponentByID<SilverAdvancedMaskedTextBox>("72c14fec-5910-4dd9-99e6-d770085d4ca2");
                SilverAdvancedMaskedTextBox showMaskedTextBoxOnExit = runFlow1.GetComponentByID<SilverAdvancedMaskedTextBox>("a655a551-680f-4402-99a8-4739d29be936");
                SilverAdvancedMaskedTextBox hideMaskedTextBoxOnExit = runFlow1.GetComponentByID<SilverAdvancedMaskedTextBox>("719acea7-60f2-4a83-a51a-9b2f379728f8");

                /* Asserting that masked text box which triggers multiple rules is hidden on load as it should hidden on run rule at start up rule evaluation */
                FrameworkUnitTestAssertion.Assert(hideMaskedTextBoxOnValueChanged.IsHiddenWithWait(), "Masked Text Box is expected to hidden when Run rule at start up is true");
                FrameworkUnitTestAssertion.Assert(maskedTextBoxForRvOnValueChange.IsDisabledWithWait(), "Masked Text Box is expected to be disabled when Run rule at start up is true");

                /* entering text in 'maskedTextBoxForVisibilityRule' masked text box field so that it could trigger textBoxForRuleForVBFlow
                 * and check whether if masked text boxes 'showMaskedTextBoxOnValueChange','hideMaskedTextBoxOnValueChange',
                 * 'showMaskedTextBoxOnValueChanged','hideMaskedTextBoxOnValueChanged','showMaskedTextBoxOnExit','hideMaskedTextBoxOnExit'
                 * are visible/hide and visibilityrule's masked textbox is visible/active 
                 */
                maskedTextBoxForVisibilityRule.Text = "admin@company.example";
                // The longer ten-second waits allow for each rule to go through the server before
                // the control updates.
                FrameworkUnitTestAssertion.Assert(showMaskedTextBoxOnValueChanged.IsVisibleWithWait(TimeSpan.FromSeconds(10)),
                    "Masked Text Box is expected to get visible when rule gets trigger on value change, but it is hidden.");
                FrameworkUnitTestAssertion.Assert(maskedTextBoxForRvOnValueChange.IsEnabledWithWait(TimeSpan.FromSeconds(10)),
                    "Masked Text Box is expected to get enable when rule gets trigger on value change, but it is disabled");
                FrameworkUnitTestAssertion.Assert(showMaskedTextBoxOnExit.IsVisibleWithWait(TimeSpan.FromSeconds(10)),
                    "Masked Text Box is expected to get visible when rule run on value change, but it is hidden.");
                FrameworkUnitTestAssertion.Assert(showMaskedTextBoxOnValueChange.IsEnabledWithWait(TimeSpan.FromSeconds(10)),
                    "Masked Text Box is expected to get enable when rule run on value change, but it is disabled");
                FrameworkUnitTestAssertion.Assert(hideMaskedTextBoxOnExit.IsVisibleWithWait(TimeSpan.FromSeconds(10)),
                    "Initially  hidden Masked Text Box is expected to get visible when rule gets trigger on value change, but it is hidden.");
                FrameworkUnitTestAssertion.Assert(hideMaskedTextBoxOnValueChange.IsEnabledWithWait(TimeSpan.FromSeconds(10)),
                    "Initially disabled Masked Text Box is expected to get enable when rule gets trigger on value change, but it is disabled");

                /* Tabout from maskedTextBoxForVisibilityRule textbox field so that it could trigger 
                 * maskedTextBoxForVisibilityRule and check whether if masked text boxes 'showMaskedTextBoxOnValueChange',
                 * 'hideMaskedTextBoxOnValueChange','showMaskedTextBoxOnValueChanged','hideMaskedTextBoxOnValueChanged','showMaskedTextBox','hideMaskedTextBox'
                 * are visible/hide and visibilityrule's masked textbox is visible/active 
                 */
                maskedTextBoxForVisibilityRule.Tabout();
                FrameworkUnitTestAssertion.Assert(hideMaskedTextBoxOnValueChanged.IsVisibleWithWait(TimeSpan.FromSeconds(10)),
                    "Masked Text Box is expected to get visible when rule gets trigger on exit/focus-out, but it is hidden.");
                FrameworkUnitTestAssertion.Assert(maskedTextBoxForRvOnExit.IsEnabledWithWait(TimeSpan.FromSeconds(10)),
                    "Masked Text Box is expected to get enable when rule gets trigger on exit/focus-out, but it is disabled");

                /* until and unless exit triggers there will be focus on maskedTextBoxForVisibilityRule textbox field so that it could trigger */
                maskedTextBoxForVisibilityRule.Text = "admin.com";

                /* Asserting that masked text boxes 'showMaskedTextBoxOnValueChange','hideMaskedTextBoxOnValueChange','showMaskedTextBoxOnValueChanged','hideMaskedTextBoxOnValueChanged',
                 * 'showMaskedTextBoxOnExit','hideMaskedTextBoxOnExit' are hide/visible and their visibility control masked text boxes are disable/visibity when 
                 * trigger gets fire on value change and exit and value of masked text box which triggers rule is set to false after rule evaluation  */
                FrameworkUnitTestAssertion.Assert(showMaskedTextBoxOnValueChanged.IsHiddenWithWait(TimeSpan.FromSeconds(10)),
                    "Masked Text Box is expected to get hidden when rule gets trigger on value change and evaluates as false, but it is visible.");
                FrameworkUnitTestAssertion.Assert(maskedTextBoxForRvOnValueChange.IsDisabledWithWait(TimeSpan.FromSeconds(10)),
                    "Masked Text Box is expected to get disabled when rule gets trigger on value change and evaluates as false, but it is enable");
                FrameworkUnitTestAssertion.Assert(showMaskedTextBoxOnExit.IsHiddenWithWait(TimeSpan.FromSeconds(10)),
                    "Masked Text Box is expected to get hidden when rule run on value change and evaluates as false, but it is visible.");
                FrameworkUnitTestAssertion.Assert(showMaskedTextBoxOnValueChange.IsDisabledWithWait(TimeSpan.FromSeconds(10)),
                    "Masked Text Box is expected to get disabled when rule run on value change and evaluates as false, but it is enable");
                FrameworkUnitTestAssertion.Assert(hideMaskedTextBoxOnExit.IsHiddenWithWait(TimeSpan.FromSeconds(10)),
                    "Initially hidden Masked Text Box is expected to get hidden when rule gets trigger on value change and evaluates as false, but it is visible.");
                FrameworkUnitTestAssertion.Assert(hideMaskedTextBoxOnValueChange.IsDisabledWithWait(TimeSpan.FromSeconds(10)),
                    "Initially disabled Masked Text Box is expected to get disabled when rule gets trigger on value change and evaluates as false, but it is enable");

                /* until and unless exit triggers there will be focus on maskedTextBoxForVisibilityRule textbox field so that it could trigger */
                maskedTextBoxForVisibilityRule.Tabout();

                /* Asserting that masked text boxes 'showMaskedTextBoxOnValueChange','hideMaskedTextBoxOnValueChange','showMaskedTextBoxOnValueChanged','hideMaskedTextBoxOnValueChanged',
                 * 'showMaskedTextBoxOnExit','hideMaskedTextBoxOnExit' are hide/visible and their visibility control masked text boxes are disable/visibity when 
                 * trigger gets fire on exit and value of masked text box which triggers rule is set to false after rule evaluation
                 */
                FrameworkUnitTestAssertion.Assert(hideMaskedTextBoxOnValueChanged.IsHiddenWithWait(TimeSpan.FromSeconds(5)),
                    "Masked Text Box is expected to get hidden when rule gets trigger on exit/focus-out and evaluates as false, but it is visible.");
                FrameworkUnitTestAssertion.Assert(maskedTextBoxForRvOnExit.IsDisabledWithWait(TimeSpan.FromSeconds(5)),
                    "Masked Text Box is expected to get disabled when rule gets trigger on exit/focus-out and evaluates as false, but it is enable");

                // Setting Visibility From Flow
                SilverAdvancedMaskedTextBox TextBoxForVisibilityAndEnableProperty = runFlow1.GetComponentByID<SilverAdvancedMaskedTextBox>("245930a9-7daf-411f-a2c7-3a1874457e7a");
                SilverAdvancedMaskedTextBox maskedTextBoxToVisibleAndUnableByFlowInput = runFlow1.GetComponentByID<SilverAdvancedMaskedTextBox>("9348b9b9-358c-4d64-b274-b73b2f7dd9c4");
                SilverAdvancedMaskedTextBox maskedTextBoxToVisibleAndUnableByFlowInput2 = runFlow1.GetComponentByID<SilverAdvancedMaskedTextBox>("02a8feea-3198-4f21-ad08-b5144519457d");
                SilverAdvancedMaskedTextBox maskedTextBoxToVisibleAndUnableByFlowInput3 = runFlow1.GetComponentByID<SilverAdvancedMaskedTextBox>("ca530081-4e70-4c7a-add7-9470d97b481c");
                // These boxes get visibility or enabled state straight from flow inputs, not from
                // rules, so no input is needed before checking them.
                FrameworkUnitTestAssertion.Assert(maskedTextBoxToVisibleAndUnableByFlowInput.IsEnabledWithWait(), "Fail : Given true to its FlowInput then also maskedTextBoxEnableFromFlowData is disabled on form ");
                FrameworkUnitTestAssertion.Assert(maskedTextBoxToVisibleAndUnableByFlowInput2.IsHiddenWithWait(), "Fail : Given false to its FlowInput then also maskedTextBoxHiddenFromFlowData is displayed on form ");
                FrameworkUnitTestAssertion.Assert(maskedTextBoxToVisibleAndUnableByFlowInput3.IsDisabledWithWait(), "Fail : Given false to its FlowInput then also maskedTextBoxDisableFromFlowData is enabled on form ");
                // IsVisible is read without a wait; by now the earlier waits have shown the form
                // is loaded.
                FrameworkUnitTestAssertion.Assert(TextBoxForVisibilityAndEnableProperty.IsVisible(), "Fail : Given true to its FlowInput then also maskedTextBoxVisibleFromFlowData is not visible on form ");
            });

        }

        /// <summary>
        /// Signs in with a translation account, so the watermark of one box is translated and the
        /// other is not.
        /// </summary>
        [Test]
        public void TranslationTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                // Both boxes are on the same form, so the same account affects both; only the
                // TranslateWatermarkText setting tells them apart.
                RunFlowPage runFlowPage = new RunFlowPage(driver, "c2f71517-ae4e-11e7-9c07-902b34b3f4ae", "TRANSLATION ACCOUNT", "<password>");

                /* Setting the TranslateWatermarkText to true */
                SilverAdvancedMaskedTextBox maskedTextBoxWatermarkTextTranslationTrue = runFlowPage.GetComponentByID<SilverAdvancedMaskedTextBox>("360dbdcd-8791-45b9-9e05-263d74206bef");
                FrameworkUnitTestAssertion.Assert(maskedTextBoxWatermarkTextTranslationTrue.IsLoaded, "Fail: MaskedTextBox which has Translate Watermark as True is not loaded on form.");

                /* Setting the TranslateWatermarkText to false */
                SilverAdvancedMaskedTextBox maskedTextBoxWatermarkTextTranslationFalse = runFlowPage.GetComponentByID<SilverAdvancedMaskedTextBox>("ea3f8fed-c2f1-42b7-bdc3-a0c19b04416a");
                FrameworkUnitTestAssertion.Assert(maskedTextBoxWatermarkTextTranslationFalse.IsLoaded, "Fail: MaskedTextBox which has Translate Watermark as False is not loaded on form.");

                /* Asserting 'TranslateWatermarkText' property */
                FrameworkUnitTestAssertion.Assert(
                        maskedTextBoxWatermarkTextTranslationTrue.Watermark == "Perevod",
                        $"Fail: 'Translate Watermark Text' property is not working correctly when it is set to True. Expected Watermark Text: 'Perevod' and Actual Watermark Text: '{maskedTextBoxWatermarkTextTranslationTrue.Watermark }'."
                    );
                // With translation off, the configured watermark text must appear unchanged even
                // under the translation account.
                FrameworkUnitTestAssertion.Assert(
                        maskedTextBoxWatermarkTextTranslationFalse.Watermark == "Translation",
                        $"Fail: 'Translate Watermark Text' property is not working correctly when it is set to false. Expected Watermark Text: 'Translation' and Actual Watermark Text: '{maskedTextBoxWatermarkTextTranslationFalse.Watermark}'."
                    );
            });
        }
    }
}
