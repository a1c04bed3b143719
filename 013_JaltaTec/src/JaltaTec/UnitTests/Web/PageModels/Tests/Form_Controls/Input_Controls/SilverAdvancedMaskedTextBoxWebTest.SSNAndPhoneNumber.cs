/*
 * Drives browser-based checks of the advanced masked text box on run-flow forms. Nine-digit
 * SSN-style values exercise the visibility and validation rules, and ten-digit phone values
 * exercise the data-flow and outcome rules. Each test passes a lambda to WebTestRunner.RunTest,
 * which supplies the driver. The lambda opens a RunFlowPage by form id, fetches controls by
 * component id and asserts on their state. The steps depend on order: a value is typed, its
 * value-change effects are checked, Tabout then fires the exit-triggered effects, and a second
 * value checks that each effect reverses.
 */
using System;
using NUnit.Framework;
using OpenQA.Selenium;
using OpenQA.Selenium.Support.UI;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using OpenQA.Selenium.Remote;
using System.Linq;
using JaltaTec.UnitTests.Web.PageModels;
using TorveNor.Utilities.FrameworkUnitTests;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Form_Controls.Input_Controls
{
    [TestFixture]
    public partial class SilverAdvancedMaskedTextBoxWebTest : BaseUnitTest
    {
        /// <summary>
        /// Rules on one leading masked box show, hide, enable and disable eight other masked boxes
        /// at startup, on value change and on exit. Per the assertion messages, 112233440 makes the
        /// rules evaluate true and 888888888 makes them evaluate false.
        /// </summary>
        [Test]
        public void VisibilityRuleTestForSSNValueType()
        {
            // RunTest hands the Selenium driver to the lambda, and every lookup and assertion in
            // this test runs inside it against that one driver.
            WebTestRunner.RunTest((driver) =>
            {
                //To check the Rule Run Trigger:
                RunFlowPage visibilityRunFlowPage = new RunFlowPage(driver, "2f9a7186-b001-11e7-9c09-902b34b3f4ae");

                //Text box controlled by inputTextbox ValueChange rule
                SilverAdvancedMaskedTextBox leadingMaskedTextBox = visibilityRunFlowPage.GetComponentByID<SilverAdvancedMaskedTextBox>("57065d32-1301-4e03-b936-8efc742feeaa");
                // Only the leading box gets an IsLoaded check; the other eight are verified only
                // through the wait-based state checks below.
                FrameworkUnitTestAssertion.Assert(leadingMaskedTextBox.IsLoaded, "Fail: MaskedTextBox which triggers different rules is not loaded on form.");
                //MaskedTextBox which evaluates to false to check rule gets hidden
                SilverAdvancedMaskedTextBox disableMaskedTextBox = visibilityRunFlowPage.GetComponentByID<SilverAdvancedMaskedTextBox>("48a5cc34-de53-42f0-bd71-977f586c6b83");
                //MaskedTextBox which evaluates to false to check rule gets hidden
                SilverAdvancedMaskedTextBox disableMaskedTextBox1 = visibilityRunFlowPage.GetComponentByID<SilverAdvancedMaskedTextBox>("230d749d-1733-4589-bba0-c1d4e4ba5b21");
                //MaskedTextBox which evaluates ot true to check rule gets hidden
                SilverAdvancedMaskedTextBox enableMaskedTextBox = visibilityRunFlowPage.GetComponentByID<SilverAdvancedMaskedTextBox>("eb94988a-75a6-4cba-9e82-912991d743f6");
                //MaskedTextBox which evaluates ot true to check rule gets hidden
                SilverAdvancedMaskedTextBox enableMaskedTextBox1 = visibilityRunFlowPage.GetComponentByID<SilverAdvancedMaskedTextBox>("8764eced-1b52-4488-a94c-fb3e39821f39");
                //MaskedTextBox which is set to false on start up and gets visibility and enable/enable.
                SilverAdvancedMaskedTextBox onLoadOrOnValueChangeHidden = visibilityRunFlowPage.GetComponentByID<SilverAdvancedMaskedTextBox>("4a32e5ed-fac3-4ef2-b140-f144e693bfb6");
                //MaskedTextBox which is set to false on start up and gets visibility and enable/enable. This one gets applied by ExitEventRule
                SilverAdvancedMaskedTextBox onLoadOrOnExitHide = visibilityRunFlowPage.GetComponentByID<SilverAdvancedMaskedTextBox>("72c14fec-5910-4dd9-99e6-d770085d4ca2");
                //MaskedTextBox which is set to false on start up and gets visibility and enable/enable. Run On Value Change
                SilverAdvancedMaskedTextBox rulRunOnValueChangeHidden = visibilityRunFlowPage.GetComponentByID<SilverAdvancedMaskedTextBox>("a655a551-680f-4402-99a8-4739d29be936");
                // This box is paired in the assertions below with enableMaskedTextBox1: on each
                // value change, this one must become visible and that one enabled, and both revert
                // on the false value.
                SilverAdvancedMaskedTextBox rulRunOnValueChangeHidden2 = visibilityRunFlowPage.GetComponentByID<SilverAdvancedMaskedTextBox>("719acea7-60f2-4a83-a51a-9b2f379728f8");

                // The startup state is asserted before any text is typed. Moving these two checks
                // after the first Text assignment would test the value-change rules instead of the
                // rules run at startup. Unlike every later check, these two calls pass no timeout.
                FrameworkUnitTestAssertion.Assert(onLoadOrOnExitHide.IsHiddenWithWait(), "Masked Text Box is expected to hidden when Run rule at start up is true");
                FrameworkUnitTestAssertion.Assert(disableMaskedTextBox.IsDisabledWithWait(), "Masked Text Box is expected to be disabled when Run rule at start up is true");

                // Nine digits fill the SSN mask. Per the messages that follow, this value makes
                // the rules true, so the initially hidden boxes should appear and the initially
                // disabled ones should become enabled.
                leadingMaskedTextBox.Text = "112233440";

                // The value-change effects are checked right after typing and before Tabout. The
                // exit-triggered boxes, onLoadOrOnExitHide and disableMaskedTextBox1, are not
                // checked here; their change is asserted only after Tabout.
                FrameworkUnitTestAssertion.Assert(onLoadOrOnValueChangeHidden.IsVisibleWithWait(TimeSpan.FromSeconds(5)), "Masked Text Box is expected to get visible when rule gets trigger on value change, but it is hidden.");
                FrameworkUnitTestAssertion.Assert(disableMaskedTextBox.IsEnabledWithWait(TimeSpan.FromSeconds(5)), "Masked Text Box is expected to get enable when rule gets trigger on value change, but it is disabled");
                // The first two checks get 5 seconds. These and all remaining checks in this test
                // get 10 seconds.
                FrameworkUnitTestAssertion.Assert(rulRunOnValueChangeHidden.IsVisibleWithWait(TimeSpan.FromSeconds(10)), "Masked Text Box is expected to get visible when rule run on value change, but it is hidden.");
                FrameworkUnitTestAssertion.Assert(enableMaskedTextBox.IsEnabledWithWait(TimeSpan.FromSeconds(10)), "Masked Text Box is expected to get enable when rule run on value change, but it is disabled");
                FrameworkUnitTestAssertion.Assert(rulRunOnValueChangeHidden2.IsVisibleWithWait(TimeSpan.FromSeconds(10)), "Initially  hidden Masked Text Box is expected to get visible when rule gets trigger on value change, but it is hidden.");
                FrameworkUnitTestAssertion.Assert(enableMaskedTextBox1.IsEnabledWithWait(TimeSpan.FromSeconds(10)), "Initially disabled Masked Text Box is expected to get enable when rule gets trigger on value change, but it is disabled");

                // Tabout moves focus out of the leading box, and the exit-event rules asserted
                // next depend on that. The value-change effects from the typed value were already
                // confirmed above.
                leadingMaskedTextBox.Tabout();

                // Only the two exit-triggered boxes are asserted here. They were hidden or
                // disabled at startup, so seeing them visible and enabled shows the exit rule
                // fired on the true value.
                FrameworkUnitTestAssertion.Assert(onLoadOrOnExitHide.IsVisibleWithWait(TimeSpan.FromSeconds(10)), "Masked Text Box is expected to get visible when rule gets trigger on exit/focus-out, but it is hidden.");
                FrameworkUnitTestAssertion.Assert(disableMaskedTextBox1.IsEnabledWithWait(TimeSpan.FromSeconds(10)), "Masked Text Box is expected to get enable when rule gets trigger on exit/focus-out, but it is disabled");

                // Switching to 888888888 while every target is visible or enabled lets the test
                // check that each rule reverses when it evaluates false, and not only that it
                // fires once.
                leadingMaskedTextBox.Text = "888888888";

                // The value-change targets must return to hidden or disabled before any Tabout.
                // The exit targets are rechecked only after the second Tabout.
                FrameworkUnitTestAssertion.Assert(onLoadOrOnValueChangeHidden.IsHiddenWithWait(TimeSpan.FromSeconds(10)), "Masked Text Box is expected to get hidden when rule gets trigger on value change and evaluates as false, but it is visible.");
                FrameworkUnitTestAssertion.Assert(disableMaskedTextBox.IsDisabledWithWait(TimeSpan.FromSeconds(10)), "Masked Text Box is expected to get disabled when rule gets trigger on value change and evaluates as false, but it is enable");
                FrameworkUnitTestAssertion.Assert(rulRunOnValueChangeHidden.IsHiddenWithWait(TimeSpan.FromSeconds(10)), "Masked Text Box is expected to get hidden when rule run on value change and evaluates as false, but it is visible.");
                FrameworkUnitTestAssertion.Assert(enableMaskedTextBox.IsDisabledWithWait(TimeSpan.FromSeconds(10)), "Masked Text Box is expected to get disabled when rule run on value change and evaluates as false, but it is enable");
                FrameworkUnitTestAssertion.Assert(rulRunOnValueChangeHidden2.IsHiddenWithWait(TimeSpan.FromSeconds(10)), "Initially hidden Masked Text Box is expected to get hidden when rule gets trigger on value change and evaluates as false, but it is visible.");
                FrameworkUnitTestAssertion.Assert(enableMaskedTextBox1.IsDisabledWithWait(TimeSpan.FromSeconds(10)), "Initially disabled Masked Text Box is expected to get disabled when rule gets trigger on value change and evaluates as false, but it is enable");

                // The second exit from the leading box lets the exit rules see the false value.
                // They should hide onLoadOrOnExitHide and disable disableMaskedTextBox1 again.
                leadingMaskedTextBox.Tabout();

                FrameworkUnitTestAssertion.Assert(onLoadOrOnExitHide.IsHiddenWithWait(TimeSpan.FromSeconds(10)), "Masked Text Box is expected to get hidden when rule gets trigger on exit/focus-out and evaluates as false, but it is visible.");
                FrameworkUnitTestAssertion.Assert(disableMaskedTextBox1.IsDisabledWithWait(TimeSpan.FromSeconds(10)), "Masked Text Box is expected to get disabled when rule gets trigger on exit/focus-out and evaluates as false, but it is enable");
            });
        }

        /// <summary>
        /// Validation rules are checked on four masked boxes. The assertion messages tie each box
        /// to a trigger: run on value change, value changed, exit and run at startup. The test also
        /// checks custom border and background styles for the fatal and warning break levels.
        /// </summary>
        [Test]
        public void ValidationRuleTestForSSNValueType()
        {
            // Every step below runs in one lambda, so a failed assertion on an early box stops the
            // checks on the boxes after it.
            WebTestRunner.RunTest((driver) =>
            {
                //To check the validation rule trigger
                RunFlowPage validationRunFlowPage = new RunFlowPage(driver, "2f9a71a6-b001-11e7-9c09-902b34b3f4ae");

                SilverButton submitButton = validationRunFlowPage.GetComponentByID<SilverButton>("fa914bf3-caaf-4c84-9505-7169980113fa");

                //MaskedTextBox which fails on value change
                SilverAdvancedMaskedTextBox valueChangeValidationMaskedTextBox = validationRunFlowPage.GetComponentByID<SilverAdvancedMaskedTextBox>("26c8af29-051e-427b-8863-49bafd67e830");
                //MaskedTextBox which fails on exit
                SilverAdvancedMaskedTextBox exitValidationMaskedTextBox = validationRunFlowPage.GetComponentByID<SilverAdvancedMaskedTextBox>("3d041f8d-6019-43f8-ac3d-3c1f371bbcc6");
                //MaskedTextBox which fails on exit
                SilverAdvancedMaskedTextBox exitValidationMaskedTextBox1 = validationRunFlowPage.GetComponentByID<SilverAdvancedMaskedTextBox>("f15647c6-a0f5-4355-812a-d0c9dfacbbb0");
                // The startup-rule box is not edited until last. Its warning must still come from
                // the startup run when it is inspected, after the other three boxes have been
                // changed.
                SilverAdvancedMaskedTextBox runRuleAtStartupValidationMaskedTextBox = validationRunFlowPage.GetComponentByID<SilverAdvancedMaskedTextBox>("4cc2c8ca-c533-4c8e-9920-074bc5b99603");

                // All five controls get an IsLoaded check before any text is set, so a missing
                // control fails with its own message rather than inside a later assertion.
                FrameworkUnitTestAssertion.Assert(runRuleAtStartupValidationMaskedTextBox.IsLoaded, "Fail: MaskedTextBox which triggers rule on startup is not loaded on form.");
                FrameworkUnitTestAssertion.Assert(valueChangeValidationMaskedTextBox.IsLoaded, "Fail: MaskedTextBox which triggers rule on value change not loaded on form");
                FrameworkUnitTestAssertion.Assert(exitValidationMaskedTextBox.IsLoaded, "Fail: MaskedTextBox which triggers rule run rule on value change event is not loaded on form");
                FrameworkUnitTestAssertion.Assert(exitValidationMaskedTextBox1.IsLoaded, "Fail: MaskedTextBox which triggers rule on exit event is not loaded on form");
                FrameworkUnitTestAssertion.Assert(submitButton.IsLoaded, "Fail: Button control is not loaded on form.");

                //To check valueChange rule applied

                valueChangeValidationMaskedTextBox.Text = "888888888";
                // 888888888 should break this box's rule. HasValidationWithMessage looks for the
                // text "Validation Rule Broken" on this box.
                FrameworkUnitTestAssertion.Assert(valueChangeValidationMaskedTextBox.HasValidationWithMessage("Validation Rule Broken"),
                    "Validation is not shown though rule evaluates false when rule trigger is set to Run On Value Change");

                // For this box the fatal-level style is a surrounding border. All four border
                // colors should be rgba(0, 67, 200, 1) and the background rgba(227, 209, 241, 1),
                // each checked as a separate CSS property.
                valueChangeValidationMaskedTextBox.AssertValidationStyle("border-left-color", "rgba(0, 67, 200, 1)",
                     "Custom Validation Style - Surrounded Border - Border Left Color applied on masked text box does not match for break level as fatal");

                valueChangeValidationMaskedTextBox.AssertValidationStyle("border-top-color", "rgba(0, 67, 200, 1)",
                     "Custom Validation Style - Surrounded Border - Border Top Color applied on masked text box does not match for break level as fatal");

                valueChangeValidationMaskedTextBox.AssertValidationStyle("border-right-color", "rgba(0, 67, 200, 1)",
                     "Custom Validation Style - Surrounded Border - Border Right Color applied on masked text box does not match for break level as fatal");

                valueChangeValidationMaskedTextBox.AssertValidationStyle("border-bottom-color", "rgba(0, 67, 200, 1)",
                     "Custom Validation Style - Surrounded Border - Border Bottom Color applied on masked text box does not match for break level as fatal");

                valueChangeValidationMaskedTextBox.AssertValidationStyle("background-color", "rgba(227, 209, 241, 1)",
                     "Custom Validation Style - For break level as fatal background color does not match");

                // Entering the valid value should clear the validation.
                // WaitUntilAllValidationsGone returns a bool that Assert checks, so a lingering
                // message fails the test.
                valueChangeValidationMaskedTextBox.Text = "112233440";
                FrameworkUnitTestAssertion.Assert(valueChangeValidationMaskedTextBox.WaitUntilAllValidationsGone(),
                    "Validation is displayed though rule evaluates true when rule trigger is set to Run On Value Change");

                //To check Value Change Run Rule applied
                exitValidationMaskedTextBox.Text = "888888888";
                // The same broken value goes into the box whose messages name the Value Changed
                // trigger. No Tabout comes between the Text assignment and this check.
                FrameworkUnitTestAssertion.Assert(exitValidationMaskedTextBox.HasValidationWithMessage("Validation Rule Broken"),
                "Validation is not shown though rule evaluates false when rule trigger is set to Value Changed");

                // The underline style expects the left, top and right borders at rgba(255, 172,
                // 76, 1) and only the bottom at rgba(230, 0, 0, 1), so the four sides must stay
                // separate checks. The messages tie these colors to focus still being on the box.
                exitValidationMaskedTextBox.AssertValidationStyle("border-left-color", "rgba(255, 172, 76, 1)",
                     "Custom Validation Style - Border As Underline - Border Top Color does not match for break level as fatal when focus is on masked text box");

                exitValidationMaskedTextBox.AssertValidationStyle("border-top-color", "rgba(255, 172, 76, 1)",
                     "Custom Validation Style - Border As Underline - Border Top Color does not match for break level as fatal when focus is on masked text box");

                exitValidationMaskedTextBox.AssertValidationStyle("border-right-color", "rgba(255, 172, 76, 1)",
                     "Custom Validation Style - Border As Underline - Border Right Color does not match for break level as fatal when focus is on masked text box");

                exitValidationMaskedTextBox.AssertValidationStyle("border-bottom-color", "rgba(230, 0, 0, 1)",
                     "Custom Validation Style - Border As Underline - Border Bottom Color does not match for break level as fatal when focus is on masked text box");

                // The valid value should clear this box's validation before the exit-trigger box
                // is edited.
                exitValidationMaskedTextBox.Text = "112233440";
                FrameworkUnitTestAssertion.Assert(exitValidationMaskedTextBox.WaitUntilAllValidationsGone(),
                    "Validation is displayed though rule evaluates true when rule trigger is set to Value Changed");

                //To check rule on exit applied
                exitValidationMaskedTextBox1.Text = "888888888";
                // For the exit-trigger box, the validation is expected only after focus leaves.
                // Tabout therefore sits between setting Text and the assertion, both here and when
                // the valid value is entered.
                exitValidationMaskedTextBox1.Tabout();
                FrameworkUnitTestAssertion.Assert(exitValidationMaskedTextBox1.HasValidationWithMessage("Validation Rule Broken"),
                    "Validation is not shown though rule evaluates false when rule trigger is set to is Exit");

                exitValidationMaskedTextBox1.Text = "112233440";
                // Without this Tabout the exit rule would not re-run on 112233440, and the broken
                // validation from the step above could remain.
                exitValidationMaskedTextBox1.Tabout();
                FrameworkUnitTestAssertion.Assert(exitValidationMaskedTextBox1.WaitUntilAllValidationsGone(),
                    "Validation is displayed though rule evaluates true when rule trigger is set to Exit");

                // Warnings are read through GetAllWarningValidations rather than
                // HasValidationWithMessage. Any passes if at least one warning equals "Validation
                // Rule Broken" exactly. No text has been typed into this box yet, so the warning
                // must come from the startup run.
                FrameworkUnitTestAssertion.Assert(runRuleAtStartupValidationMaskedTextBox.GetAllWarningValidations().Any(a => a == "Validation Rule Broken"),
                    "Warning Validation is not shown on form load, when run rule at startup is true.");

                //To check Warning Validation Style for Masked Text Box
                runRuleAtStartupValidationMaskedTextBox.AssertValidationStyle("border-left-color", "rgba(0, 67, 200, 1)",
                     "Custom Validation Style - Surrounded Border - Border Left Color applied on masked text box does not match for break level as warning");

                runRuleAtStartupValidationMaskedTextBox.AssertValidationStyle("border-top-color", "rgba(0, 67, 200, 1)",
                     "Custom Validation Style - Surrounded Border - Border Top Color applied on masked text box does not match for break level as warning");

                runRuleAtStartupValidationMaskedTextBox.AssertValidationStyle("border-right-color", "rgba(0, 67, 200, 1)",
                     "Custom Validation Style - Surrounded Border - Border Right Color applied on masked text box does not match for break level as warning");

                runRuleAtStartupValidationMaskedTextBox.AssertValidationStyle("border-bottom-color", "rgba(0, 67, 200, 1)",
                     "Custom Validation Style - Surrounded Border - Border Bottom Color applied on masked text box does not match for break level as warning");

                // The warning level expects the same surrounding border colors and background as
                // the fatal case on the value-change box above.
                runRuleAtStartupValidationMaskedTextBox.AssertValidationStyle("background-color", "rgba(227, 209, 241, 1)",
                     "Custom Validation Style - For break level as warning background color does not match");

                // Typing the valid value should remove the startup warning.
                // WaitUntilAllValidationsGone must return true within its wait for the assertion
                // to pass.
                runRuleAtStartupValidationMaskedTextBox.Text = "112233440";
                FrameworkUnitTestAssertion.Assert(runRuleAtStartupValidationMaskedTextBox.WaitUntilAllValidationsGone(),
                   "Warning Validation is displayed though rule evaluates true, when rule run at startup");

            });
        }

        /// <summary>
        /// Data flows copy a ten-digit phone value from one masked box into others on value change,
        /// run on value change and exit. A second step checks run-at-startup and auto-run flows
        /// after submitting. The targets are expected to show the value in the phone mask format.
        /// </summary>
        [Test]
        public void DataFlowTestForPhoneNumberValueType()
        {
            WebTestRunner.RunTest((driver) =>
            {
                //To check the Rule Trigger for data flow
                RunFlowPage dataFlowRunFlowPage = new RunFlowPage(driver, "494dc21b-b7d6-11e7-9c09-902b34b3f4ae");

                // This is the source box; the next three boxes receive its value through data
                // flows with different triggers.
                SilverAdvancedMaskedTextBox dataFlowMaskedTextbox = dataFlowRunFlowPage.GetComponentByID<SilverAdvancedMaskedTextBox>("cf5a6750-df9f-4330-b69b-31f6037003aa");
                SilverAdvancedMaskedTextBox dataFlowOnValueChangeMaskedTxtbox = dataFlowRunFlowPage.GetComponentByID<SilverAdvancedMaskedTextBox>("27b4c95d-d44c-44ef-a11f-a1bc2507f10c");
                SilverAdvancedMaskedTextBox dataFlowRunOnValueChangeMaskedTxtbox = dataFlowRunFlowPage.GetComponentByID<SilverAdvancedMaskedTextBox>("59fc00b7-f3c9-4dd0-be1b-a83c5d9b4434");
                SilverAdvancedMaskedTextBox dataFlowExitMaskedTxtbox = dataFlowRunFlowPage.GetComponentByID<SilverAdvancedMaskedTextBox>("31166847-f56b-4bc5-91d6-2ef3cb7680af");
                // The submit button is clicked only after the first-step targets are checked,
                // which moves the test on to the startup and auto-run boxes.
                SilverButton submitButton = dataFlowRunFlowPage.GetComponentByID<SilverButton>("a24dfbdd-f644-4536-a90d-ec69163d81bd");

                FrameworkUnitTestAssertion.Assert(dataFlowMaskedTextbox.IsLoaded, "Fail: MaskedTextBox which triggers DataFlow is not loaded on form.");
                FrameworkUnitTestAssertion.Assert(dataFlowOnValueChangeMaskedTxtbox.IsLoaded, "Fail: MaskedTextBox which gets value via DataFlow which triggers by value change event is not loaded on form.");
                FrameworkUnitTestAssertion.Assert(dataFlowRunOnValueChangeMaskedTxtbox.IsLoaded, "Fail: MaskedTextBox which gets value via DataFlow which triggers by run on value change event is not loaded on form.");
                FrameworkUnitTestAssertion.Assert(dataFlowExitMaskedTxtbox.IsLoaded, "Fail: MaskedTextBox which gets value via DataFlow which triggers by exit event is not loaded on form.");

                //Test For Data Flow on Trigger Event "Value Change"
                dataFlowMaskedTextbox.Text = "9039218484";
                // Typing 9039218484 should reach these targets formatted by the phone mask: three
                // digits in parentheses, a space, three digits, a hyphen and four digits, giving
                // (903) 921-8484. Both value-change targets are checked before Tabout.
                dataFlowOnValueChangeMaskedTxtbox.AssertUntilTextMatch("(903) 921-8484", "Data Flow - Trigger At Value Change not working on Masked Text Box");
                dataFlowRunOnValueChangeMaskedTxtbox.AssertUntilTextMatch("(903) 921-8484", "Run On Value Change data flow not working on Masked Text Box");
                // Tabout fires the exit-only flow, so the exit target is checked only after it.
                dataFlowMaskedTextbox.Tabout();

                //Test For Data Flow on Trigger Event "Exit"
                dataFlowExitMaskedTxtbox.AssertUntilTextMatch("(903) 921-8484", "Data flow not working when Trigger is Exit only");

                //To Test BeginStart Type
                submitButton.Click();
                // The two boxes that follow are looked up only after WaitForFormSubmit returns.
                // Looking them up before the submit would search the form state from the first
                // step.
                dataFlowRunFlowPage.WaitForFormSubmit();

                SilverAdvancedMaskedTextBox beginStartDataFlowMaskedTxtBox = dataFlowRunFlowPage.GetComponentByID<SilverAdvancedMaskedTextBox>("d067fbc2-e9e0-4cc0-b439-98a10b195c9f");
                SilverAdvancedMaskedTextBox dataFlowAutoRunMaskedTxtBox = dataFlowRunFlowPage.GetComponentByID<SilverAdvancedMaskedTextBox>("c6d72013-be48-4b7f-a1c5-d43a5eb962c1");

                FrameworkUnitTestAssertion.Assert(beginStartDataFlowMaskedTxtBox.IsLoaded, "Fail: MaskedTextBox which gets value at startup is not loaded on form.");
                // The auto-run box is checked below with a 5-second AssertUntilTextMatch, while
                // the startup box is read once.
                FrameworkUnitTestAssertion.Assert(dataFlowAutoRunMaskedTxtBox.IsLoaded, "Fail: MaskedTextBox which gets value via auto run data flow is not loaded on form.");

                // Text is compared directly, with no wait, so the run-at-startup flow must have
                // filled the box by the time the submit wait ends. The expected (903) 921-8485
                // differs from the typed value in its last digit, so a plain copy of the first
                // step's input would fail this check.
                FrameworkUnitTestAssertion.Assert(beginStartDataFlowMaskedTxtBox.Text == "(903) 921-8485",
                    $"Run At Startup data flow not working on masked text box, Expected:'(903) 921-8485', Getting:{beginStartDataFlowMaskedTxtBox.Text}.");

                //To Test AutoRun DataFlow
                dataFlowAutoRunMaskedTxtBox.AssertUntilTextMatch("(903) 921-8485", "AutoRun data flow not working on Masked Text Box", TimeSpan.FromSeconds(5));
            });
        }

        /// <summary>
        /// An outcome rule on a masked box must move the flow for three triggers: value change,
        /// exit and run on value change. After each entry the test waits for a submit, expects the
        /// Previous button, clicks it and waits again before looking up the next box.
        /// </summary>
        [Test]
        public void OutcomeRuleTestForPhoneNumberValueType()
        {
            WebTestRunner.RunTest((driver) =>
            {
                //To Check the OutcomeRule Trigger
                RunFlowPage outcomeRunFlowPage = new RunFlowPage(driver, "494dc20b-b7d6-11e7-9c09-902b34b3f4ae");

                SilverButton submitButton = outcomeRunFlowPage.GetComponentByID<SilverButton>("8e6edc18-2d86-444e-83bf-04c7e7f78e53");
                SilverAdvancedMaskedTextBox onValueChangeOutcomeMtxtBox = outcomeRunFlowPage.GetComponentByID<SilverAdvancedMaskedTextBox>("103486bf-0fee-4c41-a40d-70138263c429");

                FrameworkUnitTestAssertion.Assert(onValueChangeOutcomeMtxtBox.IsLoaded, "Fail: Advanced Masked Text Box which triggers rule on 'Value Change' event is not loaded on form");

                // No button is clicked; typing 9039218485 alone should let the outcome rule submit
                // the form. WaitForFormSubmit therefore follows the Text assignment directly.
                onValueChangeOutcomeMtxtBox.Text = "9039218485";
                outcomeRunFlowPage.WaitForFormSubmit();

                //Flow Should Go To Back
                SilverPreviousButton previousButton = outcomeRunFlowPage.GetComponentByID<SilverPreviousButton>("2f63587c-c723-4c68-8350-57dc8bb51374");
                // Finding the Previous button is how the test confirms the outcome ran. If the
                // rule did not fire, this IsLoaded check fails.
                FrameworkUnitTestAssertion.Assert(previousButton.IsLoaded,
                    "Fail: Previous Button is not loaded on the form");

                // The click and the wait must both finish before the next box is looked up,
                // because that lookup needs the form state after this navigation.
                previousButton.Click();
                outcomeRunFlowPage.WaitForFormSubmit();

                SilverAdvancedMaskedTextBox onExitOutcomeMtxtBox = outcomeRunFlowPage.GetComponentByID<SilverAdvancedMaskedTextBox>("faa91371-d1ad-457c-9cb7-b6048586fdbc");
                FrameworkUnitTestAssertion.Assert(onExitOutcomeMtxtBox.IsLoaded, "Fail: Advanced Masked Text Box which triggers rule on 'Exit' event is not loaded on form");

                onExitOutcomeMtxtBox.Text = "9039218485";
                // For the exit trigger, the same value is entered but the outcome is expected only
                // after Tabout, so Tabout comes before the wait.
                onExitOutcomeMtxtBox.Tabout();
                outcomeRunFlowPage.WaitForFormSubmit();

                //Flow Should Go To Back
                previousButton = outcomeRunFlowPage.GetComponentByID<SilverPreviousButton>("2f63587c-c723-4c68-8350-57dc8bb51374");
                // The Previous button is fetched again by the same id after each navigation rather
                // than reusing the earlier object.
                FrameworkUnitTestAssertion.Assert(previousButton.IsLoaded,
                    "Fail: Previous Button is not loaded on the form");

                previousButton.Click();
                outcomeRunFlowPage.WaitForFormSubmit();

                SilverAdvancedMaskedTextBox runOnValueChangeOutcomeMtxtBox = outcomeRunFlowPage.GetComponentByID<SilverAdvancedMaskedTextBox>("d1bbde41-19dc-4c2a-8f7b-c5c1ac1de2d3");
                FrameworkUnitTestAssertion.Assert(runOnValueChangeOutcomeMtxtBox.IsLoaded, "Fail: Advanced Masked Text Box which triggers rule on 'Run On Value Change' event is not loaded on form");

                // As in the first case, no Tabout comes before the wait, so the outcome has to
                // follow from the value change alone.
                runOnValueChangeOutcomeMtxtBox.Text = "9039218485";
                outcomeRunFlowPage.WaitForFormSubmit();

                //Flow Should Go To Back
                previousButton = outcomeRunFlowPage.GetComponentByID<SilverPreviousButton>("2f63587c-c723-4c68-8350-57dc8bb51374");
                // This last check is the only one whose message names the rule setting, Run Rule
                // On Value Change, that failed to execute the outcome.
                FrameworkUnitTestAssertion.Assert(previousButton.IsLoaded,
                    "Fail: Previous Button is not loaded on the form. Outcome rule does not execute when Run Rule On Value Change is true.");
            });
        }
    }
}
