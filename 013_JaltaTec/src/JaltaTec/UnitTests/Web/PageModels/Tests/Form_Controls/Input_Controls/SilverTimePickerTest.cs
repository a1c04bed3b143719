/*
 * Drives a browser through flow forms with WebTestRunner and checks how the time picker control
 * behaves. It covers initial values, visibility and enable rules, fatal and warning validations,
 * data flowing in and out, outcome rules and key triggers, styling, and typed-text suggestions.
 * Each test opens a flow page by its identifier, looks up controls by component identifier, acts
 * on them, and asserts the rendered result, using the waiting helpers where a rule must react
 * first. A button click or an outcome rule, followed by WaitForFormSubmit, moves the flow to its
 * next form, and the code then looks up that form's controls. A private mobile variant at the end
 * uses RunMobileTest instead.
 */
using System;
using System.Linq;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium.Remote;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests.Web.PageModels.Mobile;
using JaltaTec.UnitTests.Web.PageModels.Controls.Mobile;
using System.Collections.Generic;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Form_Controls.Input_Controls
{
    /// <summary>
    /// Tags the fixture with a category and a subcategory string; TestFixture lets NUnit discover
    /// the public methods marked Test below, and the class gets its shared setup from BaseUnitTest.
    /// </summary>
    [FrameworkUnitTestCategory("Form Controls", "Form Input Controls")]
    [TestFixture]
    public class SilverTimePickerTest : BaseUnitTest
    {
        /// <summary>
        /// Checks a constant initial value, a value supplied by the flow, the entry highlighted in
        /// the drop-down list and the help message. It then sets one picker by typing and another
        /// by choosing from the list, submits, and checks that the result form receives both
        /// values.
        /// </summary>
        [Test]
        public void BasicTest()
        {
            // RunTest hands a RemoteWebDriver to this delegate, and every page object below is
            // built from that driver.
            WebTestRunner.RunTest(delegate (RemoteWebDriver driver)
            {
                // The string picks the flow to run; TooltipTest opens the same flow and reuses
                // three of these component identifiers, so changes to this flow affect both tests.
                RunFlowPage runPage = new RunFlowPage(driver, "b20074f8-afeb-11e7-9bef-902b34ce825b");
                // C# lets a local share its type's name, so later calls such as
                // SilverTimePicker.SelectTime resolve to this instance's members, while
                // declarations on the next lines still name the type.
                SilverTimePicker SilverTimePicker = runPage.GetComponentByID<SilverTimePicker>("e831bd73-c0b9-453a-9681-a6559be8b96b");
                SilverTimePicker expectedTimePicker = runPage.GetComponentByID<SilverTimePicker>("58c17a56-82cb-412c-8700-9bf236969b13");
                SilverTimePicker latestTimePicker = runPage.GetComponentByID<SilverTimePicker>("b427c34b-ed2a-49a1-881a-b9b0646e2c37");
                SilverButton resultButton = runPage.GetComponentByID<SilverButton>("769dc8ec-2529-4e00-a71c-26aaf3f3c41d");

                // The first argument has a $ but no placeholders, so it is the plain literal. The
                // failure message is interpolated once, before the call, so its actual part shows
                // the text at that moment rather than after any waiting the assertion does.
                SilverTimePicker.AssertUntilTextMatch($"09:20:20 AM", $"Static value not populated correctly, expected - 09:20:20 AM, actual - {SilverTimePicker.Text}");
                // The expected picker gets its start value from the flow, while the first picker
                // holds a constant; both are compared as 12-hour text with seconds and an AM/PM
                // suffix.
                expectedTimePicker.AssertUntilTextMatch($"09:09:09 AM", $"Input value from flow not populated correctly, expected - 09:09:09 AM, actual - {expectedTimePicker.Text}");
                latestTimePicker.AssertUntilTextMatch($"09:20:00 AM", $"Static value not populated correctly, expected - 09:20:00 AM, actual - {latestTimePicker.Text}");
                // Besides the input text, the entry selected in the time list must match as well.
                // GetSelectedTimeFromList is read twice, once for the check and once for the
                // message, so the message can show a later reading than the one compared.
                FrameworkUnitTestAssertion.Assert(latestTimePicker.GetSelectedTimeFromList() == "09:20:00 AM", $"Invalid selected time in list, expected - 09:20:00 AM, actual - {latestTimePicker.GetSelectedTimeFromList()}");
                // The help message is compared by plain string equality with a shared constant, so
                // any difference in case or whitespace fails the test.
                FrameworkUnitTestAssertion.Assert(SilverTimePicker.HelpMessage == WebTestConstants.HelpMessage, $"Fail: Help message does not matched. Expected '{WebTestConstants.HelpMessage}' and actual is '{SilverTimePicker.HelpMessage}'");

                //enter 11:11pm
                TimeSpan expectedTime = new TimeSpan(23, 11, 0);
                // Typing 11:11:00 PM must give the 24-hour span 23:11:00 built above, which checks
                // the PM suffix is converted: 11 + 12 = 23 hours.
                expectedTimePicker.Text = "11:11:00 PM";
                // message is passed by name, which leaves any other optional parameters of
                // AssertSelectedTime at their defaults.
                expectedTimePicker.AssertSelectedTime(expectedTime, message: "Invalid time when entered in textbox.");
                //set 09:35AM from dropdown
                TimeSpan expectedTime2 = new TimeSpan(9, 35, 0);
                // SelectTime chooses from the drop-down instead of typing, so the two pickers
                // together cover both ways of entering a value before the submit.
                SilverTimePicker.SelectTime(expectedTime2);
                SilverTimePicker.AssertSelectedTime(expectedTime2, message: "Invalid selected time for static input timepicker when selected from dropdown.");
                //run flow by clicking on result button
                resultButton.Click();
                // The lookups below need the result form, so the test waits for the submit to
                // complete before fetching any of its controls.
                runPage.WaitForFormSubmit();

                // These result-form pickers must receive the entry form's values: the static one
                // gets 9:35 from the list and the data flow one gets the typed 23:11.
                SilverTimePicker resultStaticInputTimePicker = runPage.GetComponentByID<SilverTimePicker>("7bfd0372-c889-4c94-b975-855bfd04e4b5");
                SilverTimePicker resultDataFlowInputTimePicker = runPage.GetComponentByID<SilverTimePicker>("3b927677-2311-4b0b-8639-54c137a89c75");

                // AssertSelectedTime compares against a TimeSpan, so this check does not depend on
                // how the result picker formats its text.
                resultStaticInputTimePicker.AssertSelectedTime(expectedTime2, message: "Static input timepicker not producing correct value");
                resultDataFlowInputTimePicker.AssertSelectedTime(expectedTime, message: "Input from flow timepicker not producing correct value");
            });
        }

        /// <summary>
        /// Checks initially hidden and initially disabled settings given by a constant and by the
        /// flow, then drives show, hide, enable and disable rules from a text box and from other
        /// pickers' values. It ends by checking the colors of disabled pickers and that a disabled
        /// picker still passes data on.
        /// </summary>
        [Test]
        public void VisibilityTest()
        {
            WebTestRunner.RunTest(delegate (RemoteWebDriver driver)
            {
                RunFlowPage page = new RunFlowPage(driver, "17665cf3-affe-11e7-9bef-902b34ce825b");
                SilverTimePicker timepicker1 = page.GetComponentByID<SilverTimePicker>("e831bd73-c0b9-453a-9681-a6559be8b96b");
                SilverTimePicker timepicker2 = page.GetComponentByID<SilverTimePicker>("e53fe3e7-3b42-4138-8bd8-af0e06824aa7");
                SilverTimePicker timepicker3 = page.GetComponentByID<SilverTimePicker>("58c17a56-82cb-412c-8700-9bf236969b13");
                SilverTimePicker timepicker4 = page.GetComponentByID<SilverTimePicker>("19a7bb25-0ab4-4996-bd77-b8ee023d7d31");
                SilverTextBox txtbox = page.GetComponentByID<SilverTextBox>("64c7a13f-e19b-442d-9fcd-0d04cce3bc0a");
                SilverEventButton btnSilverEventButton = page.GetComponentByID<SilverEventButton>("8712dff2-21ff-4672-8ddd-db26ca0203ec");
                // Keywords typed into this text box drive the rules: show reveals pickers 1 and 2
                // and enables 3 and 4, hide hides 1 and 2, and disable and enable act on 3 and 4.
                SilverTextBox txtInputFromFlow = page.GetComponentByID<SilverTextBox>("08c51c40-a1ce-42be-9aac-748caf9c7d39");
                
                // Each WithWait helper is given time to reach the state before its result goes to
                // Assert; pickers 1 and 2 start hidden and 3 and 4 start disabled.
                FrameworkUnitTestAssertion.Assert(timepicker1.IsHiddenWithWait(), "Initially Hidden (constant value) not working, expected - Time picker 1 should be hidden.");
                FrameworkUnitTestAssertion.Assert(timepicker2.IsHiddenWithWait(), "Initially Hidden (value from flow) not working, expected - Time picker 2 should be hidden.");
                FrameworkUnitTestAssertion.Assert(timepicker3.IsDisabledWithWait(), "Initially Disable (constant value) not working, expected - Time picker 3 should be disabled.");
                FrameworkUnitTestAssertion.Assert(timepicker4.IsDisabledWithWait(), "Initially Disable (value from flow) not working, expected - Time picker 4 should be disabled.");
                
                // One keyword, show, is expected to change both rule kinds at once, so all four
                // pickers are checked after it.
                txtInputFromFlow.Text = "show";
                FrameworkUnitTestAssertion.Assert(timepicker1.IsVisibleWithWait(), "Show/Hide Visiblity rule not working, expected - Time picker 1 should be visible.");
                FrameworkUnitTestAssertion.Assert(timepicker2.IsVisibleWithWait(), "Show/Hide Visiblity rule not working, expected - Time picker 2 should be visible.");
                FrameworkUnitTestAssertion.Assert(timepicker3.IsEnabledWithWait(), "Enable/Disable Visibility rule not working, expected - Time picker 3 should be enabled.");
                FrameworkUnitTestAssertion.Assert(timepicker4.IsEnabledWithWait(), "Enable/Disable Visibility rule not working, expected - Time picker 4 should be enabled.");
                // hide is expected to act only on the show/hide pair, so only pickers 1 and 2 are
                // checked here.
                txtInputFromFlow.Text = "hide";
                FrameworkUnitTestAssertion.Assert(timepicker1.IsHiddenWithWait(), "Show/Hide Visiblity rule not working, expected - Time picker 1 should be hidden.");
                FrameworkUnitTestAssertion.Assert(timepicker2.IsHiddenWithWait(), "Show/Hide Visiblity rule not working, expected - Time picker 2 should be hidden.");
                // Switching back to show must reveal the pair again, which checks the rule can
                // reverse more than once.
                txtInputFromFlow.Text = "show";

                FrameworkUnitTestAssertion.Assert(timepicker1.IsVisibleWithWait(), "Show/Hide Visiblity rule not working, expected - Time picker 1 should be visible.");
                FrameworkUnitTestAssertion.Assert(timepicker2.IsVisibleWithWait(), "Show/Hide Visiblity rule not working, expected - Time picker 2 should be visible.");
                // disable and enable are expected to act only on pickers 3 and 4.
                txtInputFromFlow.Text = "disable";
                FrameworkUnitTestAssertion.Assert(timepicker3.IsDisabledWithWait(), "Enable/Disable Visibility rule not working, expected - Time picker 3 should be disabled.");
                FrameworkUnitTestAssertion.Assert(timepicker4.IsDisabledWithWait(), "Enable/Disable Visibility rule not working, expected - Time picker 4 should be disabled.");
                txtInputFromFlow.Text = "enable";
                FrameworkUnitTestAssertion.Assert(timepicker3.IsEnabledWithWait(), "Enable/Disable Visibility rule not working, expected - Time picker 3 should be enabled.");
                FrameworkUnitTestAssertion.Assert(timepicker4.IsEnabledWithWait(), "Enable/Disable Visibility rule not working, expected - Time picker 4 should be enabled.");

                // 9:25 on picker 2 is expected to hide picker 1, and the same time twelve hours
                // later, 21:25, shows it again.
                TimeSpan expectedTimeFor19 = new TimeSpan(9, 25, 0);
                timepicker2.SelectTime(expectedTimeFor19);
                // Focus leaves picker 2 before each check here, while the picker 3 checks below
                // run straight after SelectTime with no Tabout.
                timepicker2.Tabout();
                FrameworkUnitTestAssertion.Assert(timepicker1.IsHiddenWithWait(), message: "Show/Hide Visiblity rule not working when triggered by time picker, expected - Time picker 2 should be hidden.");

                TimeSpan expectedTimeFor1PM = new TimeSpan(21, 25, 0);
                timepicker2.SelectTime(expectedTimeFor1PM);
                timepicker2.Tabout();
                FrameworkUnitTestAssertion.Assert(timepicker1.IsVisibleWithWait(), message: "Show/Hide Visiblity rule not working when triggered by time picker, expected - Time picker 2 should be visible.");

                TimeSpan expectedTimeFor19ns = new TimeSpan(9, 25, 0);
                // Picker 3 drives picker 4's enabled state: 9:25 disables it, 21:25 enables it,
                // and 9:25 again disables it, so the rule is checked in both directions.
                timepicker3.SelectTime(expectedTimeFor19ns);
                FrameworkUnitTestAssertion.Assert(timepicker4.IsDisabledWithWait(), message: "Enable/Disable Visiblity rule not working when triggered by time picker, expected - Time picker 4 should be disabled.");

                TimeSpan expectedTimeFor1PMns = new TimeSpan(21, 25, 0);
                timepicker3.SelectTime(expectedTimeFor1PMns);
                FrameworkUnitTestAssertion.Assert(timepicker4.IsEnabledWithWait(), message: "Enable/Disable Visiblity rule not working when triggered by time picker, expected - Time picker 4 should be enabled.");

                TimeSpan expectedTimeFor19ns1 = new TimeSpan(9, 25, 0);
                timepicker3.SelectTime(expectedTimeFor19ns1);
                FrameworkUnitTestAssertion.Assert(timepicker4.IsDisabledWithWait(), message: "FAil: Enable/Disable Visiblity rule not working when triggered by time picker, expected - Time picker 4 should be disabled.");
                // While picker 4 is disabled by its flow value, its input text color must be
                // rgba(255, 255, 255, 0), where the final 0 is the alpha.
                timepicker4.AssertTextInputStyle("color", "rgba(255, 255, 255, 0)", "Fail: Expected color of initiallyDisableFromFlow as transparent(rgba(255, 255, 255, 0))");

                // The event button pushes 10:10:10 into picker 4 through the data flow even though
                // it is disabled, and the value must then reach the text box as well.
                btnSilverEventButton.Click();
                timepicker4.AssertSelectedTime(new TimeSpan(10, 10, 10), message:
                    "initiallyDisableFromFlow timePicker does not have expected value when it is disabled, after passing from value from dataFlow by clicking on eventButton..");
                // The text box shows the time as 24-hour hh:mm:ss with no suffix, unlike the
                // picker's own 12-hour text.
                txtbox.AssertUntilTextMatch("10:10:10", $"textBox does not have expected value, after passing from initiallyDisableFromFlow which is disabled. Expected value as: '10:10:10' Getting:'{txtbox.Text}'");

                // Picker 3 disabled by the rule is expected to keep opaque black text, rgba(0, 0,
                // 0, 1), unlike picker 4's transparent color above.
                txtInputFromFlow.Text = "disable";
                FrameworkUnitTestAssertion.Assert(timepicker3.IsDisabledWithWait(), "Enable/Disable Visibility rule not working, expected - Time picker 3 should be disabled.");
                timepicker3.AssertTextInputStyle("color", "rgba(0, 0, 0, 1)", "Fail: Expected css property - color of disableViaRuleDateTime as rgba(0, 128, 0, 1))");
            });
        }

        /// <summary>
        /// Checks fatal and warning validation messages raised by initial constraints, by a text
        /// box value, and by value-changed and exit triggers, and that a hidden picker carries
        /// none. On the next form it checks that a rule run when the form shows marks both a picker
        /// and a button until a valid time is picked.
        /// </summary>
        [Test]
        public void ValidationTest()
        {
            WebTestRunner.RunTest(delegate (RemoteWebDriver driver)
            {
                RunFlowPage runPage = new RunFlowPage(driver, "8fada172-affe-11e7-9bef-902b34ce825b");
                SilverTimePicker staticValueTimePicker = runPage.GetComponentByID<SilverTimePicker>("e831bd73-c0b9-453a-9681-a6559be8b96b");
                SilverTimePicker inputFromFlowTimePicker = runPage.GetComponentByID<SilverTimePicker>("58c17a56-82cb-412c-8700-9bf236969b13");
                SilverTimePicker initialContraintsOnTimePicker = runPage.GetComponentByID<SilverTimePicker>("19a7bb25-0ab4-4996-bd77-b8ee023d7d31");
                SilverTimePicker inlineConstraintsTimePicker = runPage.GetComponentByID<SilverTimePicker>("e455568b-8ef9-47ec-84ac-7175d8bfa9fd"); 
                SilverTimePicker onChangeTimePicker = runPage.GetComponentByID<SilverTimePicker>("33d353f0-fc9d-4aff-ad40-ddf888bf5cc6");
                SilverTimePicker onExitTimePicker = runPage.GetComponentByID<SilverTimePicker>("8850e363-9abd-4ed3-99bb-8f28d609e356");
                SilverTextBox inputFromFlowinputvalidation = runPage.GetComponentByID<SilverTextBox>("08c51c40-a1ce-42be-9aac-748caf9c7d39");
                SilverButton showResult = runPage.GetComponentByID<SilverButton>("769dc8ec-2529-4e00-a71c-26aaf3f3c41d");

                // SequenceEqual needs the same messages in the same order, so an extra or
                // reordered validation fails, not only a missing one.
                string[] inputValidation1 = { "Time should be greater than 12."};
                // string.Join with commas turns each list into one line for the failure message;
                // GetAllFatalValidations is read again for that message, so it may differ from the
                // list that was compared.
                FrameworkUnitTestAssertion.Assert(initialContraintsOnTimePicker.GetAllFatalValidations().SequenceEqual(inputValidation1),
                       "Validation expected on time picker 3 when form loads, expected - " + string.Join(",", inputValidation1) + ", actual - " +
                       string.Join(",", initialContraintsOnTimePicker.GetAllFatalValidations()));
                // time_9 holds 21:00, nine in the evening, which must satisfy picker 3's
                // constraint and clear the message shown when the form loaded.
                TimeSpan time_9 = new TimeSpan(21, 0, 0);
                initialContraintsOnTimePicker.SelectTime(time_9);
                // The wait gives the page time to run the rule again after the selection before
                // Assert checks the result.
                FrameworkUnitTestAssertion.Assert(initialContraintsOnTimePicker.WaitUntilAllValidationsGone(), message:
                  "Validation still present when rule returns true, Expected - Time picker 3 should not contain any validations.");

                // Any text other than admin in this box must put a fatal message on the
                // input-from-flow picker; setting admin further down must remove it.
                inputFromFlowinputvalidation.Text = "not admin";
                string[] inputValidation2 = { "Textbox should contain admin"};
                FrameworkUnitTestAssertion.Assert(inputFromFlowTimePicker.GetAllFatalValidations().SequenceEqual(inputValidation2),
                "Validation expected when textbox contains admin, expected - " + string.Join(",", inputValidation2) + ", actual - " + string.Join(",",inputFromFlowTimePicker.GetAllFatalValidations()));

                // A value-changed trigger reacts to SelectTime alone: 9:25 raises the message and
                // 21:25 clears it, with no Tabout between them.
                onChangeTimePicker.SelectTime(new TimeSpan(9, 25, 0));
                // HasValidationWithMessage only asks whether this message is among the
                // validations, a looser check than the SequenceEqual ones.
                FrameworkUnitTestAssertion.Assert(onChangeTimePicker.HasValidationWithMessage("Time should be greater than 12AM"),
                        "Validation rule on 'Value changed Trigger' is not working on the TimePicker.");
                onChangeTimePicker.SelectTime(new TimeSpan(21, 25, 0));
                FrameworkUnitTestAssertion.Assert(onChangeTimePicker.WaitUntilAllValidationsGone(), message:
                             "Validation rule with 'value changed Triger'for valid value does not work on the TimePicker.");

                // This picker's rule runs on exit, so each SelectTime is followed by Tabout before
                // the check.
                onExitTimePicker.SelectTime(new TimeSpan(9, 25, 0));
                onExitTimePicker.Tabout();
                FrameworkUnitTestAssertion.Assert(onExitTimePicker.HasValidationWithMessage("Time should be greater than 12AM"),
                    "Validation rule on 'Value changed Trigger' is not working on the TimePicker.");
                onExitTimePicker.SelectTime(new TimeSpan(21, 25, 0));
                onExitTimePicker.Tabout();
                FrameworkUnitTestAssertion.Assert(onExitTimePicker.WaitUntilAllValidationsGone(), message:
                     "Validation rule with 'value changed Triger'for valid value does not work on the TimePicker.");

                // The inline-constraints picker starts hidden, and the test requires it to carry
                // no fatal validation while hidden.
                FrameworkUnitTestAssertion.Assert(inlineConstraintsTimePicker.IsHiddenWithWait(), "Silver timepicker does not obey the initially visible false on form.");
                FrameworkUnitTestAssertion.Assert(!inlineConstraintsTimePicker.HasFatalValidations(), "Fail: Fatal Validation does not allowed on the hidden calendar element by any mean.");

                inputFromFlowinputvalidation.Text = "admin";
                FrameworkUnitTestAssertion.Assert(inputFromFlowTimePicker.WaitUntilAllValidationsGone(),
                    message: "Validation should go away when textbox value is admin, Expected - Time picker 2 should not contain any validation.");

                // The static picker reuses inputValidation1, so its rule must produce exactly the
                // same single message as picker 3's initial constraint.
                staticValueTimePicker.SelectTime(new TimeSpan(9, 25, 0));
                FrameworkUnitTestAssertion.Assert(staticValueTimePicker.GetAllFatalValidations().SequenceEqual(inputValidation1),
                                   "Validation expected on time picker 2 when value less than 12AM, expected - " + string.Join(",", inputValidation1) + ", actual - " +
                                   string.Join(",", staticValueTimePicker.GetAllFatalValidations()));
                staticValueTimePicker.SelectTime(new TimeSpan(21, 25, 0));
                FrameworkUnitTestAssertion.Assert(staticValueTimePicker.WaitUntilAllValidationsGone(), message:
                 "Validation should go away when time picker 2 value is greater than 12AM, Expected - Time picker 1 should not contain any validations.");

                // A morning time on the input-from-flow picker must produce a warning rather than
                // a fatal message, read through GetAllWarningValidations.
                inputFromFlowTimePicker.SelectTime(new System.TimeSpan(9, 25, 0));
                string[] warningValidations = { "Time is less than 12"};
                FrameworkUnitTestAssertion.Assert(inputFromFlowTimePicker.GetAllWarningValidations().SequenceEqual(warningValidations),
                        "Warning validation expected on time picker 2 when its value less than 12AM, expected - " + string.Join(",", warningValidations) +
                        ", actual - " + string.Join(",", inputFromFlowTimePicker.GetAllWarningValidations()));

                // An evening time must clear the warning; 9:25 is then set once more, so a warning
                // is present when the form is submitted.
                inputFromFlowTimePicker.SelectTime(new System.TimeSpan(21, 25, 0));
                FrameworkUnitTestAssertion.Assert(initialContraintsOnTimePicker.WaitUntilAllValidationsGone(), message:
                  "Warning validation should go away when time is greater than 12AM, Expected - Time picker 2 should not contain any warning validations.");

                inputFromFlowTimePicker.SelectTime(new TimeSpan(9, 25, 0));
                FrameworkUnitTestAssertion.Assert(inputFromFlowTimePicker.GetAllWarningValidations().SequenceEqual(warningValidations),
                        "Warning validation expected on time picker 2 when its value less than 12AM, expected - " + string.Join(",", warningValidations) +
                        ", actual - " + string.Join(",", inputFromFlowTimePicker.GetAllWarningValidations()));

                // The result-form lookups run right after this submit while the warning is still
                // present, so the test expects a warning not to stop the form from submitting.
                showResult.Click();
                runPage.WaitForFormSubmit();

                // On this form a rule runs when the form shows; until it passes, the same message
                // must appear on both the picker and a button, and one valid selection must clear
                // both.
                SilverTimePicker ruleTimePicker1 = runPage.GetComponentByID<SilverTimePicker>("2ea8143e-7db0-42f9-b235-6345de75f4f7");
                SilverButton ruleButton = runPage.GetComponentByID<SilverButton>("c25311fd-0909-48c6-ba6c-ab6a0b444656");
                FrameworkUnitTestAssertion.Assert(ruleTimePicker1.HasValidationWithMessage("Validation Rule Broken:- Time Picker with rule run on form show must have time greater than 12 Am."),
                    "Fail :Validation is not shown on timePicker on form load by run rule assuming outcome property .");
                FrameworkUnitTestAssertion.Assert(ruleButton.HasValidationWithMessage("Validation Rule Broken:- Time Picker with rule run on form show must have time greater than 12 Am."),
                    "Fail :Validation is not shown on button for timePicker on form load by run rule assuming outcome property.");
                ruleTimePicker1.SelectTime(new TimeSpan(21, 25, 0));
                FrameworkUnitTestAssertion.Assert(ruleTimePicker1.WaitUntilAllValidationsGone(), "Fail : Validation still shown on timePicker even after selecting correct time for it.");
                FrameworkUnitTestAssertion.Assert(ruleButton.WaitUntilAllValidationsGone(), "Fail : Validation still shown on Button even after selecting correct time for timePicker.");

            });
        }

        /// <summary>
        /// Checks initial values from a constant, from the flow and as midnight when nothing is
        /// supplied, and that an event button and value changes push times into a text box. It then
        /// checks that submitted values reach the next form, that data flows run at startup, by
        /// auto run and on change and exit events, and that two pickers sharing an input data name
        /// stay in step.
        /// </summary>
        [Test]
        public void DataConsumerAndProducerTest()
        {
            WebTestRunner.RunTest(delegate (RemoteWebDriver driver)
            {
                RunFlowPage runPage = new RunFlowPage(driver, "ac2487a9-afff-11e7-9bef-902b34ce825b");
                SilverTimePicker staticInputTimePicker = runPage.GetComponentByID<SilverTimePicker>("e831bd73-c0b9-453a-9681-a6559be8b96b");
                SilverTimePicker inputFromDataFlowTimePicker = runPage.GetComponentByID<SilverTimePicker>("58c17a56-82cb-412c-8700-9bf236969b13");
                SilverTimePicker updateViaDataFlowTimePicker = runPage.GetComponentByID<SilverTimePicker>("7a87c723-d202-48cd-a9ac-922616e0a476");
                SilverTextBox txtBox = runPage.GetComponentByID<SilverTextBox>("08c51c40-a1ce-42be-9aac-748caf9c7d39");
                SilverEventButton btnEvent = runPage.GetComponentByID<SilverEventButton>("c40d4ea9-b387-425f-a3fd-82b17a3a5d25");
                SilverButton btnResult = runPage.GetComponentByID<SilverButton>("769dc8ec-2529-4e00-a71c-26aaf3f3c41d");

                // These checks compare TimeSpan values, so unlike the text checks they do not
                // depend on the 12-hour display format.
                staticInputTimePicker.AssertSelectedTime(new TimeSpan(9, 20, 20), $"Static input value not populated correctly, expected - {staticInputTimePicker.Text}");
                inputFromDataFlowTimePicker.AssertSelectedTime(new TimeSpan(11, 11, 11), $"Time not populated when value is supplied from flow, expected - {updateViaDataFlowTimePicker.Text}");
                // The picker updated by the data flow has no start value and must hold 00:00:00.
                updateViaDataFlowTimePicker.AssertSelectedTime(new TimeSpan(0, 0, 0), "Fail: inputFromDataFlowTimePicker does not have initial value.");
                // The text box must start empty, so the text checked later can only have come from
                // the pickers and the data flow.
                FrameworkUnitTestAssertion.Assert(txtBox.Text == "", $"Fail: expected textBox should be empty, but it has value '{txtBox.Text}'");

                // The event button's data flow sets 10:10:10 on the update-via-flow picker, and
                // that change must also reach the text box.
                btnEvent.Click();
                updateViaDataFlowTimePicker.AssertSelectedTime(new TimeSpan(10, 10, 10), message:
                 "Time not populating correctly when updated using data flow");
                txtBox.AssertUntilTextMatch("10:10:10", "Textbox will populated when timepicker value is changed via data flow");

                // A manual selection on the same picker must also reach the text box: 23:00
                // appears there as 23:00:00.
                updateViaDataFlowTimePicker.SelectTime(new TimeSpan(23,0,0));
                txtBox.AssertUntilTextMatch("23:00:00", "Textbox will populated when timepicker value is changed");

                // This check relies on focus leaving picker 2, which SetFocus on the text box
                // causes; 2:10 AM must show as 02:10:00 with a leading zero.
                inputFromDataFlowTimePicker.SelectTime(new System.TimeSpan(2, 10, 0));
                txtBox.SetFocus();
                txtBox.AssertUntilTextMatch("02:10:00", $"Textbox should be populated on time picker 2 focus out, expected - 02:10:00, actual - {txtBox.Text}");

                btnResult.Click();
                runPage.WaitForFormSubmit();

                // Each result picker mirrors one entry picker: the constant 9:20:20, the 2:10
                // chosen on picker 2, and the 23:00 selection.
                var resultTimePicker1 = runPage.GetComponentByID<SilverTimePicker>("7bfd0372-c889-4c94-b975-855bfd04e4b5");
                var resultTimePicker2 = runPage.GetComponentByID<SilverTimePicker>("3b927677-2311-4b0b-8639-54c137a89c75");
                var resultTimePicker3 = runPage.GetComponentByID<SilverTimePicker>("ce87938c-9515-4021-b877-8c64859261f2");
                var btnResult1 = runPage.GetComponentByID<SilverButton>("91594a5b-6b55-4069-a204-b0b2eb849b24");

                resultTimePicker1.AssertSelectedTime(new TimeSpan(9, 20, 20), "Invalid static input time picker output");
                resultTimePicker2.AssertSelectedTime(new TimeSpan(2, 10, 0), "Invalid time picker output when data is conusmed using flow data");
                resultTimePicker3.AssertSelectedTime(new TimeSpan(23,0,0), "Invalida output when time picker value is updated using data flow");

                btnResult1.Click();
                runPage.WaitForFormSubmit();

                // On this form two pickers are filled by data flows without user action, one at
                // startup and one by auto run, each with 10:10:10, while picker 3 feeds pickers 4,
                // 5 and 6 through change and exit events.
                SilverTimePicker resultDataConsumer1 = runPage.GetComponentByID<SilverTimePicker>("64edfc6a-5627-47b8-a6b2-fbd09437bfb7");
                SilverTimePicker resultDataConsumer2 = runPage.GetComponentByID<SilverTimePicker>("d8b7cc2d-2b32-4521-8223-af3cc5b72c02");
                SilverTimePicker resultInnerInputTimePicker3 = runPage.GetComponentByID<SilverTimePicker>("95b22eba-1c5d-4b20-bcc2-ed3887ca0c65");
                SilverTimePicker resultInnerOutputTimePicker4 = runPage.GetComponentByID<SilverTimePicker>("e0fbe24d-2dc0-46bb-bef2-b0281252768f");
                SilverTimePicker resultInnerOutputTimePicker5 = runPage.GetComponentByID<SilverTimePicker>("af3980c1-9a6c-4a56-a995-f6b8aa47b619");
                SilverTimePicker resultInnerOutputTimePicker6 = runPage.GetComponentByID<SilverTimePicker>("f66646e3-0415-415a-a6bc-c596a1eb6c41");
                // The variable is reused for this form's submit button, replacing the button from
                // the previous form.
                btnResult1 = runPage.GetComponentByID<SilverButton>("6d913759-a264-4a5b-ac14-539d276117a7");

                resultDataConsumer1.AssertSelectedTime(new TimeSpan(10, 10, 10), "Data flow does not get executed at startup. TimePicker 1 value does not match.");
                resultDataConsumer2.AssertSelectedTime(new TimeSpan(10, 10, 10), "Data flow does not get executed by AutoRun. TimePicker 2 value does not match.");
                // 23:00 on picker 3 must reach pickers 4 and 5 straight away through the change
                // events; picker 6 is only checked after the exit event.
                resultInnerInputTimePicker3.SelectTime(new TimeSpan(23,0,0));
                resultInnerOutputTimePicker4.AssertSelectedTime(new TimeSpan(23,0,0), "Data flow does not get executed by RunOnValueChange event. TimePicker 4 value does not match.");
                resultInnerOutputTimePicker5.AssertSelectedTime(new TimeSpan(23,0,0), "Data flow does not get executed by ValueChange event. TimePicker 5 value does not match.");
                // A different time, 22:00, is used for the exit check, so picker 6 showing 22:00
                // rather than 23:00 shows the exit event ran after this change.
                resultInnerInputTimePicker3.SelectTime(new TimeSpan(22, 0, 0));
                resultInnerInputTimePicker3.Tabout();
                // The check passes when IsActiveWithWait, given two seconds, returns false,
                // meaning Tab has moved focus off picker 3 before picker 6 is read.
                FrameworkUnitTestAssertion.Assert(!resultInnerInputTimePicker3.IsActiveWithWait(TimeSpan.FromSeconds(2)),
                    "Unable to loose focus from the Time Picker 3 after clicking on the Tab");
                resultInnerOutputTimePicker6.AssertSelectedTime(new TimeSpan(22, 0, 0), "Data flow does not get executed by Exit event. TimePicker 6 value does not match.");

                btnResult1.Click();
                runPage.WaitForFormSubmit();

                SilverTimePicker resultTimePicker4 = runPage.GetComponentByID<SilverTimePicker>("52bb3098-4827-4a58-bfbd-6776f4d4499f");
                SilverTimePicker resultTimePicker5 = runPage.GetComponentByID<SilverTimePicker>("82e3c42d-61f9-4a1a-a5f6-32682cd790d7");
                SilverTimePicker resultTimePicker6 = runPage.GetComponentByID<SilverTimePicker>("3ce2747a-6626-4379-8aa3-937546eeacbc");

                // IsLoaded is read as a property and passed straight to Assert.
                FrameworkUnitTestAssertion.Assert(resultTimePicker4.IsLoaded, "Fail: On Form 4: First TimePicker is not loaded on form load");
                FrameworkUnitTestAssertion.Assert(resultTimePicker5.IsLoaded, "Fail: On Form 4: Second TimePicker is not loaded on form load");
                FrameworkUnitTestAssertion.Assert(resultTimePicker6.IsLoaded, "Fail: On Form 4: Third TimePicker is not loaded on form load");
                // Pickers 1 and 2 of this form both start at 5:05; changing picker 1 to 5:10 must
                // update picker 2, which shares its input data name, and picker 3 through the data
                // flow their change events run.
                var expectedTime = new TimeSpan(5, 5, 0);
                resultTimePicker4.AssertSelectedTime(expectedTime, "Fail: On Form 4: Time Picker 1 value does not match with the provided constant value");
                resultTimePicker5.AssertSelectedTime(expectedTime, "Fail: On Form 4: Time Picker 2 value does not match with the provided constant value");
                var newExpectedTime = new TimeSpan(5, 10, 0);
                resultTimePicker4.SelectTime(newExpectedTime);
                resultTimePicker5.AssertSelectedTime(newExpectedTime, "Fail: On Form 4: TimePicker 2 does not get updated when changing value on the TimePicker 1 when both have same input data name.");
                resultTimePicker6.AssertSelectedTime(newExpectedTime, "On Form 4: TimePicker 3 does not get updated value via data flow, which data flow gets trigger via TimePicker 1 and 2 value change event where TimePicker 1 and 2 have same input data name");
            });
        }

        /// <summary>
        /// Checks key triggers on a picker that move focus, raise a validation, run a trigger
        /// action and run a data flow. It then checks outcome rules that submit the form on value
        /// change and on exit, going back with a previous button between rounds.
        /// </summary>
        [Test]
        public void OutcomeRuleAndKeyTriggers()
        {
            WebTestRunner.RunTest(delegate (RemoteWebDriver driver)
            {
                RunFlowPage runPage = new RunFlowPage(driver, "4ddc4744-b002-11e7-9bef-902b34ce825b");

                SilverTimePicker timePicker = runPage.GetComponentByID<SilverTimePicker>("fdf3ea60-de7d-4ee2-88b5-38e2201e9802");
                SilverTextBox txtBox1 = runPage.GetComponentByID<SilverTextBox>("75b6d9ad-aace-4084-86ce-036ae7f928bd");

                FrameworkUnitTestAssertion.Assert(timePicker.IsLoaded, "Fail: Time Picker is not loaded on form.");
                FrameworkUnitTestAssertion.Assert(txtBox1.IsLoaded, "Fail: TextBox is not loaded on form.");

                // Each key sent to the picker fires its own trigger: 1 moves focus to the text
                // box, 3 validates it, 2 writes 00:00:00 into it and 4 runs a data flow that
                // writes admin.
                timePicker.SendKey("1");
                // IsActive is checked at once, with no wait, right after the key is sent.
                FrameworkUnitTestAssertion.Assert(txtBox1.IsActive(), $"Control to focus key trigger not working, expected - Textbox should get focus.");
                timePicker.SendKey("3");

                string[] expectedValidations = { "Textbox should contain admin" };
                FrameworkUnitTestAssertion.Assert(txtBox1.GetAllFatalValidations().SequenceEqual(expectedValidations),
                    $"Validation key trigger not working, expected validation - {string.Join(",", expectedValidations)}, actual - {string.Join(",", txtBox1.GetAllFatalValidations())}");
                timePicker.SendKey("2");
                txtBox1.AssertUntilTextMatch("00:00:00", "Trigger Action control trigger not working.");
                timePicker.SendKey("4");
                txtBox1.AssertUntilTextMatch("admin", "Data flow trigger not working.");

                // Selecting 13:00 fires an outcome rule on value change that submits the form with
                // no button click, which is why WaitForFormSubmit follows directly.
                var resultDataflow = runPage.GetComponentByID<SilverTimePicker>("58c17a56-82cb-412c-8700-9bf236969b13");
                TimeSpan expectedTimeVersion1 = new TimeSpan(13, 0, 0);
                resultDataflow.SelectTime(expectedTimeVersion1);
                
                runPage.WaitForFormSubmit();
                var result_1 = runPage.GetComponentByID<SilverTimePicker>("29e46484-5fc6-4bf4-aed5-e58339ec45eb");
                result_1.AssertSelectedTime(expectedTimeVersion1, "Incorrect timepicker output when form is submitted via outcome rule");
               
                // The previous button returns to the first form, and the text box is fetched again
                // after that navigation before it is used.
                var btnResult1 = runPage.GetComponentByID<SilverPreviousButton>("e1f9bc66-0934-4818-bd77-2f92eccf837c");
                btnResult1.Click();
                txtBox1 = runPage.GetComponentByID<SilverTextBox>("75b6d9ad-aace-4084-86ce-036ae7f928bd");
                FrameworkUnitTestAssertion.Assert(txtBox1.IsLoaded, "Fail: TextBox is not loaded on form.");
                // Setting admin clears the "should contain admin" message raised earlier, before
                // the next picker's outcome rule is used.
                txtBox1.Text = "admin";

                // Selecting 13:10 on this picker submits through its outcome rule on value change,
                // and the next form's picker must then show the same time.
                var notOnChangeResult = runPage.GetComponentByID<SilverTimePicker>("a12f2726-37b5-42b1-8fb8-6743d0ce6e77");
                notOnChangeResult.SelectTime(new TimeSpan(13, 10, 00));
                runPage.WaitForFormSubmit();

                var flowTimePicker = runPage.GetComponentByID<SilverTimePicker>("346e8f96-ec21-4e4f-b257-97fa4cf79f3c");
                // btnResult1 is looked up again on each form it is clicked on.
                btnResult1 = runPage.GetComponentByID<SilverPreviousButton>("e1f9bc66-0934-4818-bd77-2f92eccf837c");
                flowTimePicker.AssertSelectedTime(new TimeSpan(13, 10, 00), message:
                  "Fail:'OutCome Rule Trigger on Value Changed', selected time should be updated to the time picker present on next form, but time on both form is not matching");
                btnResult1.Click();

                // WaitForFormSubmit is also used after the previous button, to wait for the form
                // change before the next lookup.
                runPage.WaitForFormSubmit();
                txtBox1 = runPage.GetComponentByID<SilverTextBox>("75b6d9ad-aace-4084-86ce-036ae7f928bd");
                FrameworkUnitTestAssertion.Assert(txtBox1.IsLoaded, "Fail: TextBox is not loaded on form.");
                txtBox1.Text = "admin";
                var expectedTime = new TimeSpan(15,50,0);
                // This outcome rule fires on exit, so the Tabout after SelectTime is what submits
                // the form carrying 15:50.
                var wronglyOnChangeResult = runPage.GetComponentByID<SilverTimePicker>("653860b3-120a-4e9f-b3bb-bb8a183b025d");
                wronglyOnChangeResult.SelectTime(expectedTime);
                wronglyOnChangeResult.Tabout();
                runPage.WaitForFormSubmit();

                var flowTimePicker2 = runPage.GetComponentByID<SilverTimePicker>("d2f78c29-4cf6-4bfc-82d3-b3188ce5295f");
                btnResult1 = runPage.GetComponentByID<SilverPreviousButton>("e1f9bc66-0934-4818-bd77-2f92eccf837c");
                flowTimePicker2.AssertSelectedTime(expectedTime, message:
                  "Fail:'OutCome Rule Trigger on Exit', selected time should be updated to the time picker present on next form, but time on both form is not matching");

                // The test ends by going back once more and waiting for that form change.
                btnResult1.Click();
                runPage.WaitForFormSubmit();

            });
        }

        /// <summary>
        /// Checks fonts and colors set on one picker's input, custom CSS class styles on another
        /// picker's clock, input and list, and custom fatal and warning validation styles on the
        /// layouts of two more pickers.
        /// </summary>
        [Test]
        public void DisplayAttributes()
        {
            WebTestRunner.RunTest(delegate (RemoteWebDriver driver)
            {
                RunFlowPage runPage = new RunFlowPage(driver, "506b489a-b005-11e7-9bef-902b34ce825b");
                SilverTimePicker timePicker = runPage.GetComponentByID<SilverTimePicker>("e831bd73-c0b9-453a-9681-a6559be8b96b");
                // Values are compared as the browser reports computed styles, so bold reads as 700
                // and colors as rgba strings.
                timePicker.AssertTextInputStyle("font-size", "14px", "Font size is not applied correctly on textbox");
                timePicker.AssertTextInputStyle("font-style", "italic", "Font style is not applied correctly on textbox");
                timePicker.AssertTextInputStyle("font-weight", "700", "Font weight is not applied correctly on textbox");
                timePicker.AssertTextInputStyle("text-decoration", "underline", "Text decoration is not applied correctly on textbox");
                timePicker.AssertTextInputStyle("color", "rgba(255, 102, 102, 1)", "Font color is not applied correctly on textbox");
                // A font family whose name has a space can be reported in double quotes, so they
                // are trimmed before comparing with Trebuchet MS.
                var fonttype = timePicker.GetTextInputCSSValue("font-family").Trim('"');
                FrameworkUnitTestAssertion.AssertEqual(fonttype, "Trebuchet MS", $"Font family is not applied correctly on textbox. Expected {fonttype} and Actual: 'Trebuchet MS' ");

                var timePicker1 = runPage.GetComponentByID<SilverTimePicker>("7a87c723-d202-48cd-a9ac-922616e0a476");
                // AssertClockStyle, AssertTextInputStyle and AssertListStyle read the style from
                // different parts of the picker: the clock, the input box and the drop-down list.
                timePicker1.AssertClockStyle("border-bottom-color", "rgba(0, 0, 0, 1)", "Fail: Custom css class style: border, is not working on TimePicker clock.");
                timePicker1.AssertTextInputStyle("color", "rgba(255, 0, 0, 1)",
                    "Fail: Custom css class style: color, is not applied correctly on TimePicker input box.");
                timePicker1.AssertTextInputStyle("font-size", "15px", "Fail: Custom css class style: font-size, is not applied correctly on TimePicker input box.");
                timePicker1.AssertTextInputStyle("font-family", "verdana", "Fail: Custom css class style: font family, is not applied correctly on TimePicker input box.");
                timePicker1.AssertTextInputStyle("border-bottom-color", "rgba(0, 0, 255, 1)",
                    "Fail: Custom css class style: border-bottom-color, is not applied correctly on TimePicker input box.");
                timePicker1.AssertTextInputStyle("border-bottom-width", "5px", "Fail: Custom css class style: border-bottom-width, is not applied correctly on TimePicker input box.");
                timePicker1.AssertListStyle("background-color", "rgba(42, 164, 235, 1)", "Fail: Custom css class style: background-color, is not applied correctly on Timepicker list.");
                timePicker1.AssertListStyle("font-size", "18px", "Fail: Custom css class style: font-size, is not applied correctly on Timepicker list.");
                timePicker1.AssertListStyle("color", "rgba(255, 255, 255, 1)", "Fail: Custom css class style: color, is not applied correctly on Timepicker list.");
                timePicker1.AssertListStyle("border-color", "rgba(42, 164, 235, 255)", "Fail: Custom css class style: border-color, is not applied correctly on Timepicker list.");
                timePicker1.AssertListStyle("border-width", "1px", "Fail: Custom css class style: border-width, is not applied correctly on TimePicker list");


                // AssertLayoutStyle reads from the picker's layout; picker 2 must carry the custom
                // fatal validation style and picker 3 the warning style.
                var timePicker2 = runPage.GetComponentByID<SilverTimePicker>("2f0923e5-90e8-4e0a-87ee-b3cb41c83532");
                timePicker2.AssertLayoutStyle("background-color", "rgba(191, 0, 0, 1)", "Custom validation style - background-color not applied correctly");
                timePicker2.AssertLayoutStyle("border-bottom-width", "1px", "Custom validation style - bottom-border-width not applied correctly");
                timePicker2.AssertLayoutStyle("border-bottom-style", "solid", "Custom validation style - border-bottom-style not applied correctly");
                timePicker2.AssertLayoutStyle("border-bottom-color", "rgba(255, 64, 64, 1)", "Custom validation style - border-bottom-color not applied correctly");

                var timePicker3 = runPage.GetComponentByID<SilverTimePicker>("d5a26767-9a45-4d64-a93f-68a5fd3847aa");
                timePicker3.AssertLayoutStyle("background-color", "rgba(0, 132, 60, 1)", "Custom warning validation style - background-color not applied correctly");
                timePicker3.AssertLayoutStyle("border-bottom-width", "1px", "Custom warning validation style - bottom-border-width not applied correctly");
                timePicker3.AssertLayoutStyle("border-bottom-style", "solid", "Custom warning validation style - border-bottom-style not applied correctly");
                timePicker3.AssertLayoutStyle("border-bottom-color", "rgba(110, 170, 46, 1)", "Custom warning validation style - border-bottom-color not applied correctly");
            });
        }

        /// <summary>
        /// Types several strings into a picker, checks the suggestion tooltip opens and offers the
        /// expected time, then accepts it with Tab and checks the picker's value.
        /// </summary>
        [Test]
        public void TooltipTest()
        {
            WebTestRunner.RunTest(delegate (RemoteWebDriver driver)
            {
                RunFlowPage runPage = new RunFlowPage(driver, "b20074f8-afeb-11e7-9bef-902b34ce825b");

                SilverTimePicker staticInputTimePicker = runPage.GetComponentByID<SilverTimePicker>("e831bd73-c0b9-453a-9681-a6559be8b96b");
                SilverTimePicker seconedTimePicker = runPage.GetComponentByID<SilverTimePicker>("58c17a56-82cb-412c-8700-9bf236969b13");
                SilverButton btnResult = runPage.GetComponentByID<SilverButton>("769dc8ec-2529-4e00-a71c-26aaf3f3c41d");

                FrameworkUnitTestAssertion.Assert(staticInputTimePicker.IsLoaded, "Fail: SilverTimePicker as 'staticInputTimePicker' is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(seconedTimePicker.IsLoaded, "Fail: SilverTimePicker as 'inputFromFlowTimePicker' is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(btnResult.IsLoaded, "Fail: SilverButton as 'buttonTranslated' is not loaded on the form");
                // Maps typed text to the time the tooltip must suggest. now and invalidTime both
                // expect the current time formatted with hh, the 12-hour hour, to the minute: at
                // 15:40 that parses to 03:40. 91530am expects 09:15:30, and 14:32:20 expects
                // 02:32:20, also on the 12-hour clock.
                Dictionary<string, TimeSpan> textVsTimeSpan = new Dictionary<string, TimeSpan>()
                {
                    { "now", TimeSpan.Parse(DateTime.Now.ToString("hh:mm")) },
                    { "invalidTime", TimeSpan.Parse(DateTime.Now.ToString("hh:mm")) },
                    { "91530am", TimeSpan.Parse("09:15:30") },
                    { "14:32:20", TimeSpan.Parse("02:32:20") }
                };
                int count = 0;
                foreach (var item in textVsTimeSpan)
                {
                    // Every entry uses the same static-input picker.
                    var timePicker = staticInputTimePicker;
                    // Each entry's key is the text passed here; its value is what both the tooltip
                    // and then the picker must hold.
                    timePicker.OpenToolTipForText(item.Key);
                    TimeSpan expectedTs = item.Value;
                    FrameworkUnitTestAssertion.Assert(timePicker.SuggestionTooltip.IsToolTipOpened(), $"Time Picker suggestion toolTip is not opened for text '{item.Key}'");
                    // ToolTipHasSuggestion compares the tooltip against the TimeSpan;
                    // GetSuggestedTime is read separately, only for the failure message.
                    FrameworkUnitTestAssertion.Assert(timePicker.ToolTipHasSuggestion(expectedTs), $"Suggested time on suggestion toolTip is not correct for text '{item.Key}'. Expected: '{expectedTs}' Getting:'{timePicker.GetSuggestedTime()}'");
                    // Appending a Tab key accepts the suggestion, so HasTimeSpanValue must then
                    // match the same span.
                    timePicker.AppendText(OpenQA.Selenium.Keys.Tab);
                    FrameworkUnitTestAssertion.Assert(timePicker.HasTimeSpanValue(expectedTs), $"Unable to select time from tool tip using Tab key. Expected:'{expectedTs}' Getting:'{timePicker.Text}'");
                    count++;
                }
            });
        }

        /// <summary>
        /// Runs on the mobile runner against the same flow as BasicTest but with other component
        /// identifiers. It reads the picker's Value as a TimeSpan, sets a new one, and after the
        /// button click checks that the next picker received the set time.
        /// </summary>
        private void BasicTestOnMobile()
        {
            WebTestRunner.RunMobileTest(delegate (RemoteWebDriver driver)
            {
                MobileRunFlowPage runPage = new MobileRunFlowPage(driver, "b20074f8-afeb-11e7-9bef-902b34ce825b");
                SilverMobileTimePicker timePicker = runPage.GetComponentByID<SilverMobileTimePicker>("908aaff9-978a-4c33-b0b0-b9cb2a02a023");
                SilverButton siverButtonTranslated = runPage.GetComponentByID<SilverButton>("506575bf-55e9-4ec0-964c-d44aaa4305dd");

                // On mobile the value is read and written as a TimeSpan through Value rather than
                // as text; it must start at 10:20.
                TimeSpan expectedTime1 = timePicker.Value;
                FrameworkUnitTestAssertion.Assert(expectedTime1 == new TimeSpan(10, 20, 0), "Fail: Value does not matched.");
                TimeSpan setValue = new TimeSpan(5, 15, 0);
                // 5:15 is written through the Value setter and read back at once, before the
                // button is clicked.
                timePicker.Value = setValue;
                FrameworkUnitTestAssertion.Assert(timePicker.Value == new TimeSpan(5, 15, 0), "Fail: Value does not matched.");

                // No WaitForFormSubmit follows this click, unlike in the other tests; the next
                // picker is looked up straight away and must hold 5:15.
                siverButtonTranslated.Click();
                SilverMobileTimePicker inputDataConsumed = runPage.GetComponentByID<SilverMobileTimePicker>("d1b544e7-38d5-46e8-aeda-81fc72340068");
                FrameworkUnitTestAssertion.Assert(inputDataConsumed.Value == new TimeSpan(5, 15, 0), "Fail: Value does not matched.");
            }, false);
        }
    }
}
