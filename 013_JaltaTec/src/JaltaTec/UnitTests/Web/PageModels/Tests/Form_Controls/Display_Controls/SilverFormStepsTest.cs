/*
 * Browser-driven NUnit tests for the form steps display control, in three groups: the values it
 * shows, the triggers raised by key presses, and its display properties. Each test passes a lambda
 * to WebTestRunner.RunTest, which supplies the driver. The lambda opens a flow page by its id,
 * waits for the portal spinner, looks up components by element id, and asserts on them. BasicTest
 * asserts each check directly. TriggersTest and PropertiesTest wrap most checks in
 * ExceptionHolder.Execute and call the holder's Assert as the last step.
 */
using System;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium.Remote;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Form_Controls.Display_Controls
{
    /// <summary>
    /// The category attribute files these tests under both the general form controls group and the
    /// display controls group.
    /// </summary>
    [TestFixture]
    [FrameworkUnitTestCategory(new[] { "Form Controls", "Form Display Controls" })]
    public class SilverFormStepsTest : BaseUnitTest
    {
        // Opens the flow page for the value checks and compares three form steps controls with the
        // values each is configured to show.
        [Test]
        public void BasicTest()
        {
            WebTestRunner.RunTest(driver => 
            {
                var runflowPage = new RunFlowPage(driver, "e89273bb-c2df-11e7-9c09-902b34b3f4ae");
                // Component lookups follow the spinner wait, so they run after the page has
                // finished its portal loading.
                runflowPage.WaitForPortalSpinner();

                var formSteps_Basic = runflowPage.GetComponentByID<SilverFormSteps>("f587fa80-3a1f-4e7e-8a6f-003cef3f4bf2");
                var formStepsWithStaticValue = runflowPage.GetComponentByID<SilverFormSteps>("0856e2ef-748c-440e-bced-0cdb46e33510");
                var formStepsGetsValueViaDataFlow = runflowPage.GetComponentByID<SilverFormSteps>("a662bee2-7a0e-4de7-b2e7-fb30e6ec67ee");
                var doneButton = runflowPage.GetComponentByID<SilverButton>("6ca1f163-52b8-462a-b292-9704c6340d40");

                // Load checks are plain assertions. A control that is missing stops the test
                // before the value checks that read from it.
                FrameworkUnitTestAssertion.Assert(formSteps_Basic.IsLoaded, "Fail: simpleFormSteps is not loaded on form.");
                FrameworkUnitTestAssertion.Assert(formStepsWithStaticValue.IsLoaded, "Fail: formStepsWithStaticValue is not loaded on form.");
                FrameworkUnitTestAssertion.Assert(formStepsGetsValueViaDataFlow.IsLoaded, "Fail: formStepsGetsValueViaDataFlow is not loaded on form.");
                FrameworkUnitTestAssertion.Assert(doneButton.IsLoaded, "Fail: doneButton is not loaded on form.");

                // The help message must equal the shared constant exactly. On failure, the message
                // shows the expected and the actual text.
                FrameworkUnitTestAssertion.Assert(formStepsWithStaticValue.HelpMessage == WebTestConstants.HelpMessage, "Fail: Help message does not matched. Expected '" 
                                                            + WebTestConstants.HelpMessage + "' and actual is '" + formStepsWithStaticValue.HelpMessage + "'");
                // The basic control's values come from constants referenced by data name, not
                // typed into the control.
                FrameworkUnitTestAssertion.Assert(formSteps_Basic.IsListItemsPresent(new[] { "Maserati", "Porsche", "Land Rover" }), "Provided constant values using data name on the form steps does not match.");
                // The fourth value is a verbatim string in which each doubled quote stands for one
                // quote character. It checks that a value full of punctuation and symbols is shown
                // unchanged.
                FrameworkUnitTestAssertion.Assert(formStepsWithStaticValue.IsListItemsPresent(new[] { "Alfa Romeo", "Bentley", "Cadillac", @"Test""`~!@#$%^&*("")_+=-`{12}][\|;:/?.'>,/*-+.~!@#$%^&*("")_+=-`{0O}][\|;:/?.'>,/*-+." }), "Provided static values on the form steps does not match.");
                // Only the static-value control is checked for a preselected item. The expected
                // text, Bentley, is one of its own listed values.
                FrameworkUnitTestAssertion.Assert(formStepsWithStaticValue.SelectedItemText == "Bentley", "Selected Item text does not match, Expected:'Bentley', Getting:" + formStepsWithStaticValue.SelectedItemText + ".");
                // The flow itself supplies these two values at run time through data flow.
                FrameworkUnitTestAssertion.Assert(formStepsGetsValueViaDataFlow.IsListItemsPresent(new[] { "Audi", "BMW"}), "Form steps does not display data via data flow.");
            });
        }

        // Sends single keys to a form steps control and checks that each key fires a different
        // trigger type on the other components.
        [Test]
        public void TriggersTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                var runflowPage = new RunFlowPage(driver, "e48ed448-c2e8-11e7-9c09-902b34b3f4ae");
                runflowPage.WaitForPortalSpinner();

                var formStepsWithTriggers = runflowPage.GetComponentByID<SilverFormSteps>("ded12e8d-ed79-4b9f-a014-665d63c334d6");
                var textBox1 = runflowPage.GetComponentByID<SilverTextBox>("cd297fdb-dbf2-4f0c-a39a-9b1fa7380e59");
                var textBox2 = runflowPage.GetComponentByID<SilverTextBox>("5504ae9a-f319-4a5e-9ed3-fa607ce45dcd");
                var textBox3 = runflowPage.GetComponentByID<SilverTextBox>("eb230e03-c954-423c-ac38-188a11949392");
                var raiseEventsButton = runflowPage.GetComponentByID<SilverEventButton>("bb258e98-8881-48af-b65f-f4b300e5fe3a");
                var doneButton = runflowPage.GetComponentByID<SilverButton>("7150ba79-fe7e-48fd-a661-0f3e435f9b85");

                FrameworkUnitTestAssertion.Assert(formStepsWithTriggers.IsLoaded, "Fail: formStepsWithTriggersApplied is not loaded on form.");
                FrameworkUnitTestAssertion.Assert(textBox1.IsLoaded, "Fail: text box 1 is not loaded on form.");
                FrameworkUnitTestAssertion.Assert(textBox2.IsLoaded, "Fail: text box 2 is not loaded on form.");
                FrameworkUnitTestAssertion.Assert(textBox3.IsLoaded, "Fail: text box 3 is not loaded on form.");
                FrameworkUnitTestAssertion.Assert(raiseEventsButton.IsLoaded, "Fail: Event button is not loaded on form.");

                // Trigger checks go through the holder, so the later key presses are still sent
                // after an earlier check fails.
                var exceptionHolder = new ExceptionHolder();

                // The control gets focus again before every key press. The L trigger moves focus
                // to the Done button, and a key sent without refocusing would not reach the
                // control.
                formStepsWithTriggers.SetFocusOnFormSteps();
                formStepsWithTriggers.PerformSendKeys("K");
                // K is expected to run a data flow that writes Designer into text box 2. The text
                // is polled for up to two seconds.
                exceptionHolder.Execute(() => textBox2.AssertUntilTextMatch("Designer", "Trigger Type - RunDataFlow not working on Form Steps control.", TimeSpan.FromSeconds(2)));

                formStepsWithTriggers.SetFocusOnFormSteps();
                formStepsWithTriggers.PerformSendKeys("L");
                // L is expected to move focus to the Done button, waiting up to ten seconds for it
                // to become the active element.
                exceptionHolder.Execute(() => FrameworkUnitTestAssertion.Assert(doneButton.IsActiveWithWait(TimeSpan.FromSeconds(10)), "Trigger Type - GoToControl not working. Done button is expected to get focus."));

                formStepsWithTriggers.SetFocusOnFormSteps();
                formStepsWithTriggers.PerformSendKeys("H");
                // H is expected to fire a trigger action that writes Designer into text box 3.
                // This is the same box that the J step checks next.
                exceptionHolder.Execute(() => textBox3.AssertUntilTextMatch("Designer", "Trigger Type - TriggerAction not working on Form Steps control.", TimeSpan.FromSeconds(2)));

                formStepsWithTriggers.SetFocusOnFormSteps();
                formStepsWithTriggers.PerformSendKeys("J");
                // J is expected to run validation, leaving the Validation Rule Broken message on
                // text box 3.
                exceptionHolder.Execute(() => FrameworkUnitTestAssertion.Assert(textBox3.HasValidationWithMessage("Validation Rule Broken"), "Trigger Type - RunValidation not working. Fatal validation was expected on Text Box 3 but no validation found."));
            
                // Called after all four key presses so that every trigger is exercised before the
                // test outcome is reported.
                exceptionHolder.Assert();
            });
        }

        // Checks the initial disabled and hidden states, custom CSS, rule-driven enable and show,
        // and states set from flow inputs.
        [Test]
        public void PropertiesTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                var runflowPage = new RunFlowPage(driver, "5000e2d9-c2ec-11e7-9c09-902b34b3f4ae");
                runflowPage.WaitForPortalSpinner();

                var initiallyDisabledFormSteps = runflowPage.GetComponentByID<SilverFormSteps>("9b270cb0-a5cd-4dde-b4e0-4a6e42b71033");
                var initiallyHiddenFormSteps = runflowPage.GetComponentByID<SilverFormSteps>("93eb3d3a-03db-4def-8a0d-fd1465752da3");
                var cssAppliedFormSteps = runflowPage.GetComponentByID<SilverFormSteps>("480862e4-b74b-4786-8f0f-379e3d55eefd");
                var textBox = runflowPage.GetComponentByID<SilverTextBox>("8ea40f6b-5b92-415d-a644-f9c34c77c600");
                var formStepsGetsEnableDisableViaRule = runflowPage.GetComponentByID<SilverFormSteps>("e74ea1c1-5291-4960-9657-8c1ee966adc4");
                var formStepsGetsHideShowViaRule = runflowPage.GetComponentByID<SilverFormSteps>("af94f200-9432-4528-b784-54f4e52853c8");

                FrameworkUnitTestAssertion.Assert(cssAppliedFormSteps.IsLoaded, "Fail: cssAppliedFormSteps is not loaded on form.");
                FrameworkUnitTestAssertion.Assert(textBox.IsLoaded, "Fail: textBox is not loaded on form.");

                var exceptionHolder = new ExceptionHolder();

                // Initial states are read once, with no wait, straight after the page loads.
                exceptionHolder.Execute(() => FrameworkUnitTestAssertion.Assert(initiallyDisabledFormSteps.IsDisabled(), "Initially disabled Form Steps control is enabled."));
                exceptionHolder.Execute(() => FrameworkUnitTestAssertion.Assert(!initiallyHiddenFormSteps.IsVisible(), "Initially hidden Form Steps control is visible."));
               
                // Expected CSS values use the computed form that browsers report. For example,
                // colours appear as rgba with an alpha of 1, and bold appears as the numeric
                // weight 700.
                exceptionHolder.Execute(() => cssAppliedFormSteps.AssertCssStyle("font-size", "18px", "Custom CSS - Font Size applied on Form Steps control does not match"));
                exceptionHolder.Execute(() => cssAppliedFormSteps.AssertCssStyle("background-color", "rgba(42, 164, 235, 1)", "Custom CSS - Background Color applied on Form Steps control does not match"));
                exceptionHolder.Execute(() => cssAppliedFormSteps.AssertCssStyle("color", "rgba(255, 255, 255, 1)", "Custom CSS - Color applied to input on Form Steps control does not match"));
                exceptionHolder.Execute(() => cssAppliedFormSteps.AssertCssStyle("font-weight", "700", "Custom CSS - Font Weight applied to Form Steps control does not match"));
                exceptionHolder.Execute(() => cssAppliedFormSteps.AssertCssStyle("text-transform", "uppercase", "Custom CSS - Text Transform applied to Form Steps control does not match"));

                // Typing admin is the input that makes both rules true. The WithWait variants poll
                // because the rules react to the text box change rather than at once.
                textBox.Text = "admin";
                exceptionHolder.Execute(() => FrameworkUnitTestAssertion.Assert(formStepsGetsHideShowViaRule.IsVisibleWithWait(), "Form Steps control was expected to get visible when correct input was provided on text box and rule evaluates true, but it is hidden."));
                exceptionHolder.Execute(() => FrameworkUnitTestAssertion.Assert(formStepsGetsEnableDisableViaRule.IsEnabledWithWait(), "Form Steps control was expected to get enable when correct input was provided on text box and rule evaluates true, but it is disabled"));
                
                // Any other text, here wave, makes the rules false. The same two controls must
                // then return to disabled and hidden.
                textBox.Text = "wave";
                exceptionHolder.Execute(() => FrameworkUnitTestAssertion.Assert(formStepsGetsEnableDisableViaRule.IsDisabledWithWait(), "Form Steps control was expected to be disabled when rule evaluates false but it is enabled."));
                exceptionHolder.Execute(() => FrameworkUnitTestAssertion.Assert(formStepsGetsHideShowViaRule.IsHiddenWithWait(), "Form Steps control was expected to be hidden when rule evaluates false but it is visible."));

                // These four controls get their enabled and visible states from values passed into
                // the flow, not from rules on the page.
                var formStepsVisibleFlowInputTrue = runflowPage.GetComponentByID<SilverFormSteps>("d5e150e7-1f23-4035-8c22-1de6dcbd7626");
                var formStepsEnableFlowInputTrue = runflowPage.GetComponentByID<SilverFormSteps>("acf36b58-4f22-4e2b-b0cd-7390e7f94dd8");
                var formStepsHiddenFlowInputFalse = runflowPage.GetComponentByID<SilverFormSteps>("f073a866-20b4-4876-af99-d4ff57efb137");
                var formStepsDisableFlowInputFalse = runflowPage.GetComponentByID<SilverFormSteps>("05b7bc23-c8d2-42d6-b339-428137efb49d");

                // These four checks are plain assertions, not routed through the holder. A failure
                // here ends the test at that line.
                FrameworkUnitTestAssertion.Assert(!formStepsEnableFlowInputTrue.IsDisabled(), "Fail : Given true to its FlowInput then also formStepsEnableFromFlowData is disabled on form ");
                FrameworkUnitTestAssertion.Assert(!formStepsHiddenFlowInputFalse.IsVisible(), "Fail : Given false to its FlowInput then also formStepsHiddenFromFlowData is displayed on form ");
                FrameworkUnitTestAssertion.Assert(formStepsDisableFlowInputFalse.IsDisabled(), "Fail : Given false to its FlowInput then also formStepsDisableFromFlowData is enabled on form ");
                FrameworkUnitTestAssertion.Assert(formStepsVisibleFlowInputTrue.IsVisible(), "Fail : Given true to its FlowInput then also formStepsVisibleFromFlowData is not visible on form ");

                // Reports the outcome of the checks collected by the holder in this test.
                exceptionHolder.Assert();
            });
        }
    }
}
