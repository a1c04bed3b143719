/*
 * NUnit browser tests for the advanced masked text box on web forms, using decimal and SSN values.
 * Each test runs inside WebTestRunner.RunTest and opens a flow through RunFlowPage. It looks up
 * controls by fixed IDs and asserts that each one loaded. It then drives input by setting Text,
 * tabbing out or appending keys, and checks the results with FrameworkUnitTestAssertion.Assert or
 * with helper assertions on the control objects. The order of steps matters: exit-triggered
 * results are checked only after Tabout, and controls on a later page are looked up only after
 * WaitForFormSubmit. The tests share no state; each builds its own page objects within its own
 * run.
 */
using System;
using System.Drawing;
using System.Linq;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Form_Controls.Input_Controls
{
    public partial class SilverAdvancedMaskedTextBoxWebTest : BaseUnitTest
    {           
        /// <summary>
        /// Four boxes differ only in when their rule runs: on value change, on a value-changed
        /// event, on exit, or at startup. By the assertions, "5" and "6" break the rule and "8.8"
        /// satisfies it, so each box is driven into the broken state and then back out.
        /// </summary>
        [Test]
        public void ValidationRuleTestForDecimalValueType()
        {
            WebTestRunner.RunTest(driver =>
            {
                var formRunner = new RunFlowPage(driver, "66dc8a7d-affe-11e7-9c09-902b34b3f4ae");
                var doneButton = formRunner.GetComponentByID<SilverButton>(
                    "fa914bf3-caaf-4c84-9505-7169980113fa");
                var maskedTextBox1 = formRunner.GetComponentByID<SilverAdvancedMaskedTextBox>(
                    "26c8af29-051e-427b-8863-49bafd67e830");
                var maskedTextBox2 = formRunner.GetComponentByID<SilverAdvancedMaskedTextBox>(
                    "3d041f8d-6019-43f8-ac3d-3c1f371bbcc6");
                var maskedTextBox3 = formRunner.GetComponentByID<SilverAdvancedMaskedTextBox>(
                    "f15647c6-a0f5-4355-812a-d0c9dfacbbb0");
                var maskedTextBox4 = formRunner.GetComponentByID<SilverAdvancedMaskedTextBox>(
                    "4cc2c8ca-c533-4c8e-9920-074bc5b99603");
                // Load checks come before any input, so a missing control fails here with a
                // message naming which trigger variant it is.
                FrameworkUnitTestAssertion.Assert(maskedTextBox4.IsLoaded, "Fail: MaskedTextBox which triggers rule on startup is not loaded on form.");
                FrameworkUnitTestAssertion.Assert(maskedTextBox1.IsLoaded, "Fail: MaskedTextBox which triggers rule on value change not loaded on form");
                FrameworkUnitTestAssertion.Assert(maskedTextBox2.IsLoaded, "Fail: MaskedTextBox which triggers rule run rule on value change event is not loaded on form");
                FrameworkUnitTestAssertion.Assert(maskedTextBox3.IsLoaded, "Fail: MaskedTextBox which triggers rule on exit event is not loaded on form");

                FrameworkUnitTestAssertion.Assert(doneButton.IsLoaded, "Fail: Button control is not loaded on form.");
                // No Tabout follows, so the validation must come from the value change alone. The
                // message is matched against the exact text "Validation Rule Broken".
                maskedTextBox1.Text = "5";
                FrameworkUnitTestAssertion.Assert(maskedTextBox1.HasValidationWithMessage("Validation Rule Broken"),
                    "Validation is not shown though rule evaluates false when rule trigger is set to Run On Value Change");

                //Custom Validation Style - Surrounded Border
                maskedTextBox1.AssertValidationStyle("border-left-color", "rgba(0, 67, 200, 1)", "Custom Validation Style - Surrounded Border - Border Left Color applied on masked text box does not match for break level as fatal");
                maskedTextBox1.AssertValidationStyle("border-top-color", "rgba(0, 67, 200, 1)", "Custom Validation Style - Surrounded Border - Border Top Color applied on masked text box does not match for break level as fatal");
                maskedTextBox1.AssertValidationStyle("border-right-color", "rgba(0, 67, 200, 1)", "Custom Validation Style - Surrounded Border - Border Right Color applied on masked text box does not match for break level as fatal");
                maskedTextBox1.AssertValidationStyle("border-bottom-color", "rgba(0, 67, 200, 1)", "Custom Validation Style - Surrounded Border - Border Bottom Color applied on masked text box does not match for break level as fatal");
                // Expected values use the rgba(r, g, b, a) form with alpha 1. Box 4 at warning
                // level later expects these same five values, so a style change on the form must
                // keep both break levels in step.
                maskedTextBox1.AssertValidationStyle("background-color", "rgba(227, 209, 241, 1)", "Custom Validation Style - For break level as fatal background color does not match");


                // The assertion needs every validation removed, not just the broken-rule message,
                // once the value satisfies the rule.
                maskedTextBox1.Text = "8.8";
                FrameworkUnitTestAssertion.Assert(maskedTextBox1.WaitUntilAllValidationsGone(),
                    "Validation is displayed though rule evaluates true when rule trigger is set to Run On Value Change");

                maskedTextBox2.Text = "5";
                FrameworkUnitTestAssertion.Assert(maskedTextBox2.HasValidationWithMessage("Validation Rule Broken"),
                    "Validation is not shown though rule evaluates false when rule trigger is set to Value Changed");

                //Custom Validation Style - Border As Underline
                maskedTextBox2.AssertValidationStyle("border-left-color", "rgba(255, 172, 76, 1)", "Custom Validation Style - Border As Underline - Border Top Color does not match for break level as fatal when focus is on masked text box");
                maskedTextBox2.AssertValidationStyle("border-top-color", "rgba(255, 172, 76, 1)", "Custom Validation Style - Border As Underline - Border Top Color does not match for break level as fatal when focus is on masked text box");
                maskedTextBox2.AssertValidationStyle("border-right-color", "rgba(255, 172, 76, 1)", "Custom Validation Style - Border As Underline - Border Right Color does not match for break level as fatal when focus is on masked text box");
                // Only the bottom edge expects a different color, rgba(230, 0, 0, 1), while the
                // other three sides expect rgba(255, 172, 76, 1). This split is what separates the
                // underline style from the surrounded border checked on box 1.
                maskedTextBox2.AssertValidationStyle("border-bottom-color", "rgba(230, 0, 0, 1)", "Custom Validation Style - Border As Underline - Border Bottom Color does not match for break level as fatal when focus is on masked text box");

                maskedTextBox2.Text = "8.8";
                FrameworkUnitTestAssertion.Assert(maskedTextBox2.WaitUntilAllValidationsGone(),
                    "Validation is displayed though rule evaluates true when rule trigger is set to Value Changed");

                // Box 3 runs its rule only on exit, so Tabout is needed after each Text
                // assignment, both to raise the validation and, after "8.8", to clear it.
                maskedTextBox3.Text = "6";
                maskedTextBox3.Tabout();
                FrameworkUnitTestAssertion.Assert(maskedTextBox3.HasValidationWithMessage("Validation Rule Broken"),
                    "Validation is not shown though rule evaluates false when rule trigger is set to is Exit");

                maskedTextBox3.Text = "8.8";
                maskedTextBox3.Tabout();
                FrameworkUnitTestAssertion.Assert(maskedTextBox3.WaitUntilAllValidationsGone(),
                    "Validation is displayed though rule evaluates true when rule trigger is set to Exit");

                // Box 4 has had no input yet, so this warning can only come from the rule running
                // at startup. It is read from the warning list and matched exactly, so a fatal
                // validation with the same text would not satisfy it.
                FrameworkUnitTestAssertion.Assert(maskedTextBox4.GetAllWarningValidations().Any(a => a == "Validation Rule Broken"),
                    "Warning Validation is not shown on form load, when run rule at startup is true.");

                //Custom Validation Style - Surrounded Border
                maskedTextBox4.AssertValidationStyle("border-left-color", "rgba(0, 67, 200, 1)", "Custom Validation Style - Surrounded Border - Border Left Color applied on masked text box does not match for break level as warning");
                maskedTextBox4.AssertValidationStyle("border-top-color", "rgba(0, 67, 200, 1)", "Custom Validation Style - Surrounded Border - Border Top Color applied on masked text box does not match for break level as warning");
                maskedTextBox4.AssertValidationStyle("border-right-color", "rgba(0, 67, 200, 1)", "Custom Validation Style - Surrounded Border - Border Right Color applied on masked text box does not match for break level as warning");
                maskedTextBox4.AssertValidationStyle("border-bottom-color", "rgba(0, 67, 200, 1)", "Custom Validation Style - Surrounded Border - Border Bottom Color applied on masked text box does not match for break level as warning");
                maskedTextBox4.AssertValidationStyle("background-color", "rgba(227, 209, 241, 1)", "Custom Validation Style - For break level as warning background color does not match");

                // A single valid entry must clear the startup warning. The check still uses
                // WaitUntilAllValidationsGone, as for the fatal-level boxes.
                maskedTextBox4.Text = "8.8";
                FrameworkUnitTestAssertion.Assert(maskedTextBox4.WaitUntilAllValidationsGone(),
                    "Warning Validation is displayed though rule evaluates true, when rule run at startup");
            });
        }

        /// <summary>
        /// Box 1 is the source and boxes 2 to 4 receive its value through data flows with different
        /// triggers. After submit, boxes 5 and 6 on the next page are filled by a startup flow and
        /// an auto-run flow.
        /// </summary>
        [Test]
        public void DataFlowTestForSSNValueType()
        {
            WebTestRunner.RunTest(driver =>
            {
                var formRunner = new RunFlowPage(driver, "2f9a7183-b001-11e7-9c09-902b34b3f4ae");
                var maskedTextBox1 = formRunner.GetComponentByID<SilverAdvancedMaskedTextBox>(
                    "cf5a6750-df9f-4330-b69b-31f6037003aa");
                var maskedTextBox2 = formRunner.GetComponentByID<SilverAdvancedMaskedTextBox>(
                    "27b4c95d-d44c-44ef-a11f-a1bc2507f10c");					
                var maskedTextBox3 = formRunner.GetComponentByID<SilverAdvancedMaskedTextBox>(
                    "59fc00b7-f3c9-4dd0-be1b-a83c5d9b4434");
                var maskedTextBox4 = formRunner.GetComponentByID<SilverAdvancedMaskedTextBox>(
                    "31166847-f56b-4bc5-91d6-2ef3cb7680af");				
                var doneButton = formRunner.GetComponentByID<SilverButton>(
                    "a24dfbdd-f644-4536-a90d-ec69163d81bd");
                
                FrameworkUnitTestAssertion.Assert(maskedTextBox1.IsLoaded, "Fail: MaskedTextBox which triggers DataFlow is not loaded on form.");
                FrameworkUnitTestAssertion.Assert(maskedTextBox2.IsLoaded, "Fail: MaskedTextBox which gets value via DataFlow which triggers by value change event is not loaded on form.");
                FrameworkUnitTestAssertion.Assert(maskedTextBox3.IsLoaded, "Fail: MaskedTextBox which gets value via DataFlow which triggers by run on value change event is not loaded on form.");
                FrameworkUnitTestAssertion.Assert(maskedTextBox4.IsLoaded, "Fail: MaskedTextBox which gets value via DataFlow which triggers by exit event is not loaded on form.");


                // Boxes 2 and 3 are checked before any Tabout because their flows fire on value
                // change. AssertUntilTextMatch waits for the text rather than reading it once.
                maskedTextBox1.Text = "848-51-8485";
                maskedTextBox2.AssertUntilTextMatch("848-51-8485", "Data Flow - Trigger At Value Change not working on Masked Text Box.");
                maskedTextBox3.AssertUntilTextMatch("848-51-8485", "Run On Value Change data flow not working on Masked Text Box.");
                // Box 4's flow fires only on exit, so its check must come after this Tabout;
                // placed earlier, it would wait for text that never arrives.
                maskedTextBox1.Tabout();
                maskedTextBox4.AssertUntilTextMatch("848-51-8485", "Data flow not working when Trigger is Exit only.");
                doneButton.Click();
                // Boxes 5 and 6 belong to the page reached after Done, so they are looked up only
                // after WaitForFormSubmit returns.
                formRunner.WaitForFormSubmit();
                var maskedTextBox5 = formRunner.GetComponentByID<SilverAdvancedMaskedTextBox>(
                    "d067fbc2-e9e0-4cc0-b439-98a10b195c9f");				
                var maskedTextBox6 = formRunner.GetComponentByID<SilverAdvancedMaskedTextBox>(
                    "c6d72013-be48-4b7f-a1c5-d43a5eb962c1");
                
                FrameworkUnitTestAssertion.Assert(maskedTextBox5.IsLoaded, "Fail: MaskedTextBox which gets value at startup is not loaded on form.");
                FrameworkUnitTestAssertion.Assert(maskedTextBox6.IsLoaded, "Fail: MaskedTextBox which gets value via auto run data flow is not loaded on form.");

                // The text is read once with no wait, so the startup value must already be there
                // when the page finishes loading. The expected "848-50-8485" differs from the
                // typed "848-51-8485", so carrying the typed value over would fail this check.
                FrameworkUnitTestAssertion.Assert(maskedTextBox5.Text == "848-50-8485", "Run At Startup data flow not working on masked text box, Expected:'848-50-8485', Getting:" + maskedTextBox5.Text + ".");
                // Unlike box 5, the auto-run value is polled for up to five seconds before the
                // assertion fails.
                maskedTextBox6.AssertUntilTextMatch("848-50-8485", "AutoRun data flow not working on Masked Text Box.", TimeSpan.FromSeconds(5));
                });
        }

            /// <summary>
            /// Each box's rule outcome moves the flow to another page, found through a Previous
            /// button with a fixed ID. The test clicks Previous to return and try the next trigger
            /// type. The last case only checks that the button appears.
            /// </summary>
            [Test]
            public void OutcomeRuleTestForSSNValueType()
            {
                WebTestRunner.RunTest(driver =>
                {
                    var formRunner = new RunFlowPage(driver, "2f9a718e-b001-11e7-9c09-902b34b3f4ae");
                    var doneButton = formRunner.GetComponentByID<SilverButton>(
                        "8e6edc18-2d86-444e-83bf-04c7e7f78e53");
                    var maskedTextBox1 = formRunner.GetComponentByID<SilverAdvancedMaskedTextBox>(
                        "103486bf-0fee-4c41-a40d-70138263c429");
                    FrameworkUnitTestAssertion.Assert(maskedTextBox1.IsLoaded, "Fail: Advanced Masked Text Box which triggers rule on 'Value Change' event is not loaded on form");
                    // Raw digits are set with no Tabout, so the outcome must fire on value change
                    // alone before WaitForFormSubmit.
                    maskedTextBox1.Text = "112233440";
                    formRunner.WaitForFormSubmit();
                    // The same button ID is looked up again after every navigation instead of
                    // reusing an earlier object, because each outcome lands on a newly loaded
                    // page.
                    var previousButton1 = formRunner.GetComponentByID<SilverPreviousButton>(
                        "2f63587c-c723-4c68-8350-57dc8bb51374");
                    FrameworkUnitTestAssertion.Assert(previousButton1.IsLoaded, "Fail: Previous Button is not loaded on the form");
                    previousButton1.Click();
                    // Going back also reloads the form, so the wait must finish before the next
                    // box is looked up.
                    formRunner.WaitForFormSubmit();
                    var maskedTextBox2 = formRunner.GetComponentByID<SilverAdvancedMaskedTextBox>(
                        "faa91371-d1ad-457c-9cb7-b6048586fdbc");
                    FrameworkUnitTestAssertion.Assert(maskedTextBox2.IsLoaded, "Fail: Advanced Masked Text Box which triggers rule on 'Exit' event is not loaded on form");
                    maskedTextBox2.Text = "112233440";
                    // This box's rule runs on exit, so the outcome only follows the Tabout.
                    maskedTextBox2.Tabout();
                    formRunner.WaitForFormSubmit();
                    var previousButton2 = formRunner.GetComponentByID<SilverPreviousButton>(
                        "2f63587c-c723-4c68-8350-57dc8bb51374");
                    FrameworkUnitTestAssertion.Assert(previousButton2.IsLoaded, "Fail: Previous Button is not loaded on the form");
                    previousButton2.Click();
                    formRunner.WaitForFormSubmit();
                    var maskedTextBox3 = formRunner.GetComponentByID<SilverAdvancedMaskedTextBox>(
                        "d1bbde41-19dc-4c2a-8f7b-c5c1ac1de2d3");
                    FrameworkUnitTestAssertion.Assert(maskedTextBox3.IsLoaded, "Fail: Advanced Masked Text Box which triggers rule on 'Run On Value Change' event is not loaded on form");
                    maskedTextBox3.Text = "112233440";
                    formRunner.WaitForFormSubmit();
                    var previousButton3 = formRunner.GetComponentByID<SilverPreviousButton>(
                        "2f63587c-c723-4c68-8350-57dc8bb51374");
                    // The pass condition is that the Previous button becomes visible within five
                    // seconds, meaning the outcome navigated. No click follows, so the test ends
                    // on that page.
                    FrameworkUnitTestAssertion.Assert(previousButton3.IsVisibleWithWait(TimeSpan.FromSeconds(5)), "Outcome rule does not execute when Run Rule On Value Change is true.");
                });
            }
        
        /// <summary>
        /// Box 1 carries key triggers. Each appended letter is followed by a check tied to a
        /// different trigger type: J runs validation on box 3, L moves focus to Done, K runs a data
        /// flow into box 2, and H runs an action that fills box 3.
        /// </summary>
        [Test]
        public void TriggersTestForSSNValueType()
        {
            WebTestRunner.RunTest(driver =>
            {
                var formRunner = new RunFlowPage(driver, "2f9a7180-b001-11e7-9c09-902b34b3f4ae");
                var maskedTextBox1 = formRunner.GetComponentByID<SilverAdvancedMaskedTextBox>("3aefcce0-8923-451f-b188-85903d492ce5");
                maskedTextBox1.DataName = "TriggersAppliedAdvancedMaskedTextBox"  ;
                var maskedTextBox2 = formRunner.GetComponentByID<SilverAdvancedMaskedTextBox>("cfe79a42-f842-4879-9dc9-759eebaa70b2");
                var maskedTextBox3 = formRunner.GetComponentByID<SilverAdvancedMaskedTextBox>("be55eb9f-98b5-4743-bcbb-68efd643338e");
                var eventButton = formRunner.GetComponentByID<SilverEventButton>("bb258e98-8881-48af-b65f-f4b300e5fe3a");
                var doneButton = formRunner.GetComponentByID<SilverButton>("7150ba79-fe7e-48fd-a661-0f3e435f9b85");
                
                FrameworkUnitTestAssertion.Assert(maskedTextBox1.IsLoaded, "Fail: MaskedTextBox with key triggers is not loaded on form.");
                FrameworkUnitTestAssertion.Assert(maskedTextBox2.IsLoaded, "Fail: MaskedTextBox as 'maskedTextBoxSecondForTriggerRunDataFlow' is not loaded on form.");
                FrameworkUnitTestAssertion.Assert(maskedTextBox3.IsLoaded, "Fail: MaskedTextBox as 'maskedTextBoxThirdForTriggerActionAndRunValidation' is not loaded on form.");
                FrameworkUnitTestAssertion.Assert(eventButton.IsLoaded, "Fail: SilverEventButton is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(doneButton.IsLoaded, "Fail: SilverButton as 'Done' is not loaded on the form");

                // Box 1 gets focus before the first key so that AppendText types into it.
                maskedTextBox1.SetFocus();
                maskedTextBox1.SetFocus(); 
                
                maskedTextBox1.AppendText("J");
                FrameworkUnitTestAssertion.Assert(maskedTextBox3.HasValidationWithMessage("Validation Rule Broken"), 
                    "Trigger Type - RunValidation not working. Fatal validation was expected on Masked Text Box Box 3 but no validation found.");
                // Focus is returned to box 1 before each key, because the L trigger is expected to
                // move focus to Done. Without this, later keys would land on the wrong control.
                maskedTextBox1.SetFocus();
                maskedTextBox1.AppendText("L");
                FrameworkUnitTestAssertion.Assert(doneButton.IsActiveWithWait(), 
                    "Trigger Type - GoToControl not working. Done button is expected to get focus.");
                maskedTextBox1.SetFocus();
                // The nine digits are set before K so the triggered data flow has a full value to
                // copy. The expected "848-50-8485" is these digits grouped 3-2-4 (848, 50, 8485).
                maskedTextBox1.Text = "848508485";
                maskedTextBox1.AppendText("K");
                maskedTextBox2.AssertUntilTextMatch("848-50-8485", "Trigger Type - RunDataFlow not working on Masked Text Box.", TimeSpan.FromSeconds(5));
                maskedTextBox1.SetFocus();
                // H does not set a value of its own, so it relies on box 1 still holding the
                // digits from the earlier assignment. Box 3, which showed a validation after J,
                // must now show the copied text.
                maskedTextBox1.AppendText("H");
                maskedTextBox3.AssertUntilTextMatch("848-50-8485", "Trigger Type - TriggerAction not working.", TimeSpan.FromSeconds(5));
            });
        }
    }
}
