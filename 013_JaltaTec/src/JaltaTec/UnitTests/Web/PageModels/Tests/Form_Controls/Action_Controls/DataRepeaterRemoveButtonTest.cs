/*
 * Browser-driven NUnit tests that open run-flow pages by ID and check the data repeater remove
 * buttons on them. Each test passes a lambda to WebTestRunner.RunTest, builds a RunFlowPage from
 * the driver it receives, fetches controls with GetComponentByID, and asserts through
 * FrameworkUnitTestAssertion with a message naming what failed. BasicPropertyTest and
 * TranslationTest read static properties, VisibiltityTest toggles a checkbox and then submits the
 * form, and KeyTriggersTest presses keys on focused buttons while watching two data repeaters.
 * KeyTriggersTest's steps share one page's state, so their order matters: later assertions rely on
 * validation messages and rows left by earlier key presses.
 */
using JaltaTec.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests.Web.PageModels.Controls.UserControls;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;

using System;
using System.Linq;


namespace JaltaTec.UnitTests.Web.PageModels.Tests.Form_Controls.Action_Controls
{
    /// <summary>
    /// Fixture for remove buttons; it declares no fields, so each test opens its own page and
    /// shares no state with the others.
    /// </summary>
    [FrameworkUnitTestCategory("Form Controls", "Form Action Controls")]
    [TestFixture]
    public class DataRepeaterRemoveButtonTest : BaseUnitTest
    {
        /// <summary>
        /// Checks static rendering: four buttons, each configured differently on one page, are
        /// checked for text, help message and the style values their configuration should produce.
        /// </summary>
        [Test]
        public void BasicPropertyTest()
        {
            // RunTest hands the driver to this lambda, so every lookup and assertion has to stay
            // inside it.
            WebTestRunner.RunTest(driver =>
            {
                // The second argument selects which flow page to open; TranslationTest opens this
                // same page ID but signs in with an account.
                RunFlowPage page = new RunFlowPage(driver, "fce6bee4-cc97-11e8-9c4d-902b34b3f4ae");

                // IsLoaded is asserted below for each button before any property is read, so a
                // missing control is reported by name first.
                DataRepeaterRemoveButton buttonWithHelpMessage = page.GetComponentByID<DataRepeaterRemoveButton>("564e5d78-2fe9-4191-b461-32c33be7f6aa");
                DataRepeaterRemoveButton buttonWithCSSStyle = page.GetComponentByID<DataRepeaterRemoveButton>("b44c9a21-f2c0-449f-80b4-b60a8bd94ad6");
                DataRepeaterRemoveButton buttonWithCustomBackgroundColor = page.GetComponentByID<DataRepeaterRemoveButton>("1c0d1975-ea47-426b-85ca-174b6cdc2227");
                DataRepeaterRemoveButton buttonWithCustomFont = page.GetComponentByID<DataRepeaterRemoveButton>("97de1a4a-b70d-46a6-95f5-bdade780b207");
                SilverButton button = page.GetComponentByID<SilverButton>("4ae60bc3-8843-4e9a-8111-959de07ae6c2");

                FrameworkUnitTestAssertion.Assert(buttonWithHelpMessage.IsLoaded, $"Fail: DataRepeaterRemoveButton as 'buttonWithHelpMessage' is not loaded on the form.");
                FrameworkUnitTestAssertion.Assert(buttonWithCSSStyle.IsLoaded, $"Fail: DataRepeaterRemoveButton as 'buttonWithCSSStyle' is not loaded on the form.");
                FrameworkUnitTestAssertion.Assert(buttonWithCustomBackgroundColor.IsLoaded, $"Fail: DataRepeaterRemoveButton as 'buttonWithCustomBackgroundColor' is not loaded on the form.");
                FrameworkUnitTestAssertion.Assert(buttonWithCustomFont.IsLoaded, $"Fail: DataRepeaterRemoveButton as 'buttonWithCustomFont' is not loaded on the form.");

                // Only buttonWithHelpMessage is checked for semantics, text and help message; the
                // other three buttons are checked for style only.
                FrameworkUnitTestAssertion.Assert(buttonWithHelpMessage.IsSemantic(), "Fail: Data Repeater Remove button is not semantic control.");
                // string.Equals(string) is an exact ordinal match, so any difference in case,
                // spacing or punctuation of the configured text fails the assertion.
                FrameworkUnitTestAssertion.Assert(buttonWithHelpMessage.Text.Equals("DataRepeaterRemoveButton - Remove Data"), $"Text provided on the control does not match. Expected: 'DataRepeaterRemoveButton - Remove Data' and Actual: '{buttonWithHelpMessage.Text}'");
                // The expected help message comes from WebTestConstants, so the text configured on
                // the page must match that shared constant.
                FrameworkUnitTestAssertion.Assert(buttonWithHelpMessage.HelpMessage == WebTestConstants.HelpMessage, $"Fail: Help message does not matched. Expected '{WebTestConstants.HelpMessage}' and actual is '{buttonWithHelpMessage.HelpMessage}'");

                // Colors are written in rgba form with alpha 1 and sizes in px; a new expectation
                // must use the same format as the value AssertButtonStyle compares, e.g.
                // 'rgba(227, 209, 241, 1)' and not a hex color.
                buttonWithCustomBackgroundColor.AssertButtonStyle("background-color", "rgba(227, 209, 241, 1)", "Override background color option on Data Repeater Remove Button not working.");

                // Four properties are checked for the CSS-class button; its 13px font size,
                // against 12px for the custom-font button, tells which setting produced the size.
                buttonWithCSSStyle.AssertButtonStyle("background-color", "rgba(127, 255, 212, 1)", "Data Repeater Remove Button: Css class not working, background-color is not applied correctly");
                buttonWithCSSStyle.AssertButtonStyle("color", "rgba(255, 0, 0, 1)", "Data Repeater Remove Button: Css class not working, color is not applied correctly");
                buttonWithCSSStyle.AssertButtonStyle("font-style", "italic", "Data Repeater Remove Button: Css class not working, font-style is not applied correctly");
                buttonWithCSSStyle.AssertButtonStyle("font-size", "13px", "Data Repeater Remove Button: Css class not working, font-size is not applied correctly");

                buttonWithCustomFont.AssertButtonStyle("font-style", "italic", "Data Repeater Remove Button: Custom Fonts Styles not working, font-style as italic is not applied correctly");
                buttonWithCustomFont.AssertButtonStyle("font-size", "12px", "Data Repeater Remove Button: Custom Fonts Styles not working, font-size is not applied correctly");
                buttonWithCustomFont.AssertButtonStyle("color", "rgba(255, 0, 0, 1)", "Data Repeater Remove Button: Custom Fonts Styles not working, Color is not applied correctly");
                // Font family goes through HasFontFamily, which returns a bool, instead of
                // AssertButtonStyle.
                FrameworkUnitTestAssertion.Assert(buttonWithCustomFont.HasFontFamily("Roboto"), "Fail : Data Repeater Remove Button: Custom Fonts Styles not working, Font family is not applied correctly.");

            });
        }

        /// <summary>
        /// Exercises the four key trigger types. The steps form one sequence on a single page: each
        /// key press changes validation messages or repeater rows that later assertions depend on,
        /// so reordering steps changes what each assertion sees.
        /// </summary>
        [Test]
        public void KeyTriggersTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                RunFlowPage page = new RunFlowPage(driver, "fce6becb-cc97-11e8-9c4d-902b34b3f4ae");

                // Each button has its own trigger type and key: A goes to another control, D runs
                // the validation rule, B runs a data flow and C triggers an action.
                DataRepeaterRemoveButton goToControl = page.GetComponentByID<DataRepeaterRemoveButton>("45ec2e8c-8286-426b-b7fc-186f2dfd42fc");
                DataRepeaterRemoveButton runDataFlow = page.GetComponentByID<DataRepeaterRemoveButton>("3ef48696-2bca-43ad-86da-bf0529a2a5a8");
                DataRepeaterRemoveButton triggerAction = page.GetComponentByID<DataRepeaterRemoveButton>("dbec8c35-9667-4bd9-9b9a-6d817b0b3e96");
                DataRepeaterRemoveButton runValidationRule = page.GetComponentByID<DataRepeaterRemoveButton>("84947f93-1dad-47b7-a3e0-9e3fe3054cbf");
                // This is the target of the GoToControl trigger; its gaining focus is what shows
                // that trigger worked.
                SilverButton button = page.GetComponentByID<SilverButton>("4ae60bc3-8843-4e9a-8111-959de07ae6c2");

                // dataRepeaterValueViaDataFlow is filled by the data flow trigger;
                // dataRepeaterWithValidationRule shows the rule's messages and loses rows to the
                // trigger action.
                DataRepeater dataRepeaterValueViaDataFlow = page.GetComponentByID<DataRepeater>("6e8f775c-ff3e-4353-a42a-d72522ec1f4b");
                DataRepeater dataRepeaterWithValidationRule = page.GetComponentByID<DataRepeater>("8bee1a62-526e-40a5-a40f-907bb8bcd600");

                FrameworkUnitTestAssertion.Assert(goToControl.IsLoaded, $"Fail: DataRepeaterRemoveButton as 'goToControl' is not loaded on the form.");
                FrameworkUnitTestAssertion.Assert(runDataFlow.IsLoaded, $"Fail: DataRepeaterRemoveButton as 'runDataFlow' is not loaded on the form.");
                FrameworkUnitTestAssertion.Assert(triggerAction.IsLoaded, $"Fail: DataRepeaterRemoveButton as 'triggerAction' is not loaded on the form.");
                FrameworkUnitTestAssertion.Assert(runValidationRule.IsLoaded, $"Fail: DataRepeaterRemoveButton as 'runValidationRule' is not loaded on the form.");

                FrameworkUnitTestAssertion.Assert(dataRepeaterValueViaDataFlow.IsLoaded, $"Fail: DataRepeater as 'dataRepeaterValueViaDataFlow' is not loaded on the form.");
                FrameworkUnitTestAssertion.Assert(dataRepeaterWithValidationRule.IsLoaded, $"Fail: DataRepeater as 'dataRepeaterWithValidationRule' is not loaded on the form.");

                // Trigger using trigger type "GoToControl"
                goToControl.SetFocus();
                // Focus is confirmed within five seconds before each key press, so the key is only
                // sent once the intended button holds focus.
                FrameworkUnitTestAssertion.Assert(goToControl.IsActiveWithWait(TimeSpan.FromSeconds(5)), "Fail: Data Repeater where trigger type set as 'Go To Control' is not focused, after setting focus on it.");
                goToControl.SendKey("A");
                // Pressing A must move focus to the submit button within five seconds.
                FrameworkUnitTestAssertion.Assert(button.IsActiveWithWait(TimeSpan.FromSeconds(5)), "Trigger Type - GoToControl not working. Submit button is expected to get focus after pressing 'A' when focus was on the data repeater remove button.");
                // No validation may show yet; this is the baseline that the RunValidationRule step
                // below changes.
                FrameworkUnitTestAssertion.Assert(!dataRepeaterWithValidationRule.HasValidations(), "Validation is shown on the Data Repeater even when validation rule does not get trigger by data repeater remove button");

                // Trigger using trigger type "RunValidationRule"
                // Once validation are rendered on the form then validation message are still displayed on the form when you ran 'runValidationRule' action i.e., 'Key Trigger Type ' = Run Validation Rule. 
                runValidationRule.SetFocus();
                FrameworkUnitTestAssertion.Assert(runValidationRule.IsActiveWithWait(TimeSpan.FromSeconds(5)), "Fail: Data Repeater where trigger type set as 'Run Validation' is not focused, after setting focus on it.");
                runValidationRule.SendKey("D");

                // Against the baseline above, pressing D must now show 'Validation Rule Broken' on
                // the repeater.
                FrameworkUnitTestAssertion.Assert(dataRepeaterWithValidationRule.HasValidationWithMessage("Validation Rule Broken"), "Trigger Type - RunValidationRule not working. Data Repeater does not show validation");

                // The second argument is a zero-based row index: 1 is the second row and 0 the
                // first, as the failure messages state. Reaching row 1 means the repeater has at
                // least two rows at this point.
                SilverTextBox textBox1 = dataRepeaterWithValidationRule.GetComponentByID<SilverTextBox>("4ce447bd-fe9e-457b-b1fc-d3014e033cbb", 1);
                FrameworkUnitTestAssertion.Assert(textBox1.IsLoaded, "Fail: SilverTextBox as 'Email Address' is not loaded on the data repeater.");

                // Now focus on the second row 'Email Address' SilverTextBox to ensure that data repeater validation does not gets reset despite of focus move on second row on the data repeater.
                textBox1.SetFocus();
                // Moving focus into the second row before re-running the rule checks that the
                // shown validation is not reset just by the focus change.
                FrameworkUnitTestAssertion.Assert(textBox1.IsActiveWithWait(TimeSpan.FromSeconds(5)), "Second row Email Address TextBox does not get active after focusing on it");

                runValidationRule.SetFocus();
                FrameworkUnitTestAssertion.Assert(runValidationRule.IsActiveWithWait(TimeSpan.FromSeconds(5)), "Fail: Data Repeater where trigger type set as 'Run Validation' is not focused, after setting focus on it.");
                // Second run of the rule with D: the next assertion expects every validation
                // message to be gone after this run, via WaitUntilAllValidationsGone.
                runValidationRule.SendKey("D");


                /*  Run Validation Rule for 2nd execution : Running validation rule on complete data repeater validation does not get shown validation on the form.
                 *  
                 *  Description :
                 *  1. Scenario is like when you have displayed validation using 'runValidationRule' action via key trigger.
                 *  2. And then when you run 'runValidationRule' action e.g. via button with trigger type 'RunValidationRule' i.e., 'Key Trigger Type' of the component.
                 *  3. This time validation message does not get appeared on the form.
                 */

                FrameworkUnitTestAssertion.Assert(dataRepeaterWithValidationRule.WaitUntilAllValidationsGone(), $"Trigger Type - RunValidationRule not working. Validation is displayed on Data Repeater though rule evaluates true when rule trigger gets trigger by key trigger");

                // First-row textbox, focused before the data flow step so the flow runs with focus
                // back in the repeater's row 0.
                SilverTextBox txtBoxFirstRow = dataRepeaterWithValidationRule.GetComponentByID<SilverTextBox>("4ce447bd-fe9e-457b-b1fc-d3014e033cbb", 0);
                FrameworkUnitTestAssertion.Assert(txtBoxFirstRow.IsLoaded, "Fail: SilverTextBox as 'Email Address' is not loaded on the data repeater.");
                txtBoxFirstRow.SetFocus();

                //run data flow with trigger type : RUN DATA FLOW
                FrameworkUnitTestAssertion.Assert(dataRepeaterValueViaDataFlow.MatchRowCountWithWait(0, TimeSpan.FromSeconds(5)), $"Data Repeater showing items rows even when data flow does not get trigger by data repeater remove button, Expected: '0' but Getting: '{dataRepeaterValueViaDataFlow.GetAllItems().Count()}'");
                
                // Before this press the flow-data repeater must hold 0 rows; after B it must reach
                // 5 within five seconds. C# evaluates arguments left to right, so the message's
                // GetAllItems().Count() runs after the wait returns and a failure reports the
                // count at that moment.
                runDataFlow.SetFocus();
                FrameworkUnitTestAssertion.Assert(runDataFlow.IsActiveWithWait(TimeSpan.FromSeconds(5)), "Fail: Data Repeater where trigger type set as 'Run Data Flow' is not focused, after setting focus on it.");
                runDataFlow.SendKey("B");
                FrameworkUnitTestAssertion.Assert(dataRepeaterValueViaDataFlow.MatchRowCountWithWait(5, TimeSpan.FromSeconds(5)), $"Trigger Type - RunDataFlow not working. Data Repeater does not get all rows via data flow. Expected: '5' but Getting: '{dataRepeaterValueViaDataFlow.GetAllItems().Count()}'");

                // textBox1 is reassigned to row 0, the same field as txtBoxFirstRow, and focused
                // again before the third run of the rule.
                textBox1 = dataRepeaterWithValidationRule.GetComponentByID<SilverTextBox>("4ce447bd-fe9e-457b-b1fc-d3014e033cbb", 0);
                textBox1.SetFocus();
                FrameworkUnitTestAssertion.Assert(textBox1.IsActiveWithWait(TimeSpan.FromSeconds(5)), "First row Email Address TextBox does not get active after focusing on it");

                // Third run of the rule, after the data flow: the message must appear again, so
                // the clearing seen after the second run does not carry over.
                runValidationRule.SetFocus();
                FrameworkUnitTestAssertion.Assert(runValidationRule.IsActiveWithWait(TimeSpan.FromSeconds(5)), "Fail: Data Repeater where trigger type set as 'Run Validation' is not focused, after setting focus on it.");
                runValidationRule.SendKey("D");

                FrameworkUnitTestAssertion.Assert(dataRepeaterWithValidationRule.HasValidationWithMessage("Validation Rule Broken"), "Trigger Type - RunValidationRule not working. Data Repeater does not show validation after execution of data flow on data repeater by key trigger");

                //Trigger using trigger key type "Trigger Action"
                triggerAction.SetFocus();
                // Trigger Action comes last because it removes rows from the repeater that the
                // validation steps above work on.
                FrameworkUnitTestAssertion.Assert(triggerAction.IsActiveWithWait(TimeSpan.FromSeconds(5)), "Fail: Data Repeater where trigger type set as 'Trigger Action' is not focused, after setting focus on it.");
                triggerAction.SendKey("C");
                // Worked count: row index 1 was reached earlier, so the repeater had at least two
                // rows; after C it must hold exactly 1 within five seconds.
                FrameworkUnitTestAssertion.Assert(dataRepeaterWithValidationRule.MatchRowCountWithWait(1, TimeSpan.FromSeconds(5)), $"Trigger Type - TriggerAction not working. Data row count does not match, Unable to trigger data repeater remove button. Expected: '1' but Getting: '{dataRepeaterWithValidationRule.GetAllItems().Count()}'");
            });
        }

        /// <summary>
        /// Checks rule-driven visibility and enablement through a checkbox, then flow-data-driven
        /// state on the page reached after submitting.
        /// </summary>
        [Test]
        public void VisibiltityTest()
        {
            WebTestRunner.RunTest(driver =>
            {

                RunFlowPage page = new RunFlowPage(driver, "fce6bee7-cc97-11e8-9c4d-902b34b3f4ae");

                // The checkbox value drives the rules: setting it true flips all four buttons
                // below and setting it false flips them back.
                SilverCheckBox visibilityCheckBox = page.GetComponentByID<SilverCheckBox>("e40dfa67-c3ea-4db2-bdbe-d7e392ced160");

                DataRepeaterRemoveButton initiallyVisibleThenHidden = page.GetComponentByID<DataRepeaterRemoveButton>("deb3809b-0209-4256-aa52-f41265b7a3ce");
                FrameworkUnitTestAssertion.Assert(initiallyVisibleThenHidden.IsLoaded, "Fail: Data Repeater Remove button is not loaded on the form");
                // Initial states are asserted before the checkbox changes, so each later flip is
                // measured against a known start.
                FrameworkUnitTestAssertion.Assert(initiallyVisibleThenHidden.IsVisibleWithWait(), $"Data Repeater Remove Button: 'Initially Visible then Hidden' is expected to be initially 'visible' but it is not");

                DataRepeaterRemoveButton initiallyHiddenThenVisible = page.GetComponentByID<DataRepeaterRemoveButton>("dbf88324-a190-4895-a5b5-114471cde0dd");
                FrameworkUnitTestAssertion.Assert(initiallyHiddenThenVisible.IsHiddenWithWait(), $"Data Repeater Remove Button: 'Initially Hidden Then Visible' is expected to be initially 'hidden' but it is not");

                // The enable pair is the disabled/enabled counterpart of the visible/hidden pair
                // above and follows the same checkbox.
                DataRepeaterRemoveButton initiallyEnableThenDisable = page.GetComponentByID<DataRepeaterRemoveButton>("5fb3951c-fb83-4d6d-af8a-da158875be0a");
                FrameworkUnitTestAssertion.Assert(initiallyEnableThenDisable.IsEnabledWithWait(), $"Data Repeater Remove Button: 'Initially Enable Then Disable' is expected to be initially 'enable' but it is not");

                DataRepeaterRemoveButton initiallyDisableThenEnable = page.GetComponentByID<DataRepeaterRemoveButton>("78f8a6b5-f9b4-42ac-958c-cb889fde9018");
                FrameworkUnitTestAssertion.Assert(initiallyDisableThenEnable.IsDisabledWithWait(), $"Data Repeater Remove Button: 'Initially Disable then Enable' is expected to be initially 'disable' but it is not");

                //Assert Override BackGround Color Property
                initiallyVisibleThenHidden.AssertButtonStyle("background-color", "rgba(255, 255, 0, 1)", "Fail: Override BackGround Color Property on initiallyVisibleThenHidden.");

                //set visibility checkbox to true and run rules
                visibilityCheckBox.Value = true;

                // With the checkbox true, each of the four buttons must show the opposite of its
                // initial state.
                FrameworkUnitTestAssertion.Assert(initiallyVisibleThenHidden.IsHiddenWithWait(), $"Silver Dynamic Data Grid Remove Button: 'Initially Visible then Hidden' is expected to be 'hidden' after visibility rule returns true value, but it is not");
                FrameworkUnitTestAssertion.Assert(initiallyHiddenThenVisible.IsVisibleWithWait(), $"Data Repeater Remove Button: 'Initially Hidden Then Visible' is expected to be 'visible' after visibility rule returns true value, but it is not");
                FrameworkUnitTestAssertion.Assert(initiallyEnableThenDisable.IsDisabledWithWait(), $"Data Repeater Remove Button: 'Initially Enable Then Disable' is expected to be 'disable' after visibility rule returns true value, but it is not");
                FrameworkUnitTestAssertion.Assert(initiallyDisableThenEnable.IsEnabledWithWait(), $"Data Repeater Remove Button: 'Initially Disable then Enable' is expected to be 'enable' after visibility rule returns true value, but it is not");

                //set visibility checkbox to false and run rules
                visibilityCheckBox.Value = false;

                // Setting the checkbox false must restore every initial state, showing the rules
                // are evaluated in both directions and not only once.
                FrameworkUnitTestAssertion.Assert(initiallyVisibleThenHidden.IsVisibleWithWait(), $"Data Repeater Remove Button: 'Initially Visible then Hidden' is expected to be 'visible' after visibility rule returns false value, but it is not");
                FrameworkUnitTestAssertion.Assert(initiallyHiddenThenVisible.IsHiddenWithWait(), $"Data Repeater Remove Button: 'Initially Hidden Then Visible' is expected to be 'hidden' after visibility rule returns false value, but it is not");
                FrameworkUnitTestAssertion.Assert(initiallyEnableThenDisable.IsEnabledWithWait(), $"Data Repeater Remove Button: 'Initially Enable Then Disable' is expected to be 'enable' after visibility rule returns false value, but it is not");
                FrameworkUnitTestAssertion.Assert(initiallyDisableThenEnable.IsDisabledWithWait(), $"Data Repeater Remove Button: 'Initially Disable then Enable' is expected to be 'disable' after visibility rule returns false value, but it is not");

                //Assert Flow Data Check for all properties
                SilverButton button = page.GetComponentByID<SilverButton>("4ae60bc3-8843-4e9a-8111-959de07ae6c2");
                // Clicking submit and waiting with WaitForFormSubmit come before the lookups
                // below, so the four buttons are fetched from the page reached after submit.
                button.Click();
                page.WaitForFormSubmit();

                // These four take their enable and visible state from flow data rather than from
                // the checkbox rules; each is checked for one state only.
                DataRepeaterRemoveButton enableButton = page.GetComponentByID<DataRepeaterRemoveButton>("6438a533-4ae6-4ae8-ac08-1359c6ea0b5e");
                FrameworkUnitTestAssertion.Assert(enableButton.IsEnabledWithWait(), "Data Repeater Remove Button: 'Enable' not gets enable from 'flow Data' value");

                DataRepeaterRemoveButton disableButton = page.GetComponentByID<DataRepeaterRemoveButton>("e992581a-74d6-4c73-9454-77c0cf283f39");
                FrameworkUnitTestAssertion.Assert(disableButton.IsDisabledWithWait(), "Data Repeater Remove Button: 'Disable' not gets disable from 'flow Data' value");

                DataRepeaterRemoveButton visibleButton = page.GetComponentByID<DataRepeaterRemoveButton>("830604da-c958-4d28-9f16-e58b14a09e9e");
                FrameworkUnitTestAssertion.Assert(visibleButton.IsVisibleWithWait(), "Data Repeater Remove Button: 'Visible' not gets visible from 'flow Data' value");

                DataRepeaterRemoveButton hiddenButton = page.GetComponentByID<DataRepeaterRemoveButton>("a0f1fb4b-c010-4f50-b43b-8f10e1242c84");
                FrameworkUnitTestAssertion.Assert(hiddenButton.IsHiddenWithWait(), "Data Repeater Remove Button: 'Hidden' not gets hidden from 'flow Data' value");
            });
        }

        /// <summary>
        /// Opens the same page as BasicPropertyTest, signed in with an account, and compares button
        /// text with translation on and off.
        /// </summary>
        [Test]
        public void TranslationTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                // The two extra arguments are account credentials; the other tests open their
                // pages without them.
                RunFlowPage page = new RunFlowPage(driver, "fce6bee4-cc97-11e8-9c4d-902b34b3f4ae", "TRANSLATION ACCOUNT", "<password>");

                // translateAssert has its translate-text property on and translateFalseAssert has
                // it off, per the IsLoaded messages below.
                DataRepeaterRemoveButton translateAssert = page.GetComponentByID<DataRepeaterRemoveButton>("b4d8208c-2af3-45a9-a860-ce0bbd1ffc68");
                DataRepeaterRemoveButton translateFalseAssert = page.GetComponentByID<DataRepeaterRemoveButton>("75601386-f6f8-4299-a80d-ac1dfd604fe2");

                //Assert
                FrameworkUnitTestAssertion.Assert(translateAssert.IsLoaded, $"Fail: DataRepeaterRemoveButton with Translate text property as true is not loaded on the form.");
                FrameworkUnitTestAssertion.Assert(translateFalseAssert.IsLoaded, $"Fail: DataRepeaterRemoveButton with Translate text property as false is not loaded on the form.");

                // With translation on the text must become 'knopka'; with it off the text must
                // stay 'Button'.
                translateAssert.AssertUntilTextMatch("knopka", "Fail: Control 'DataRepeaterAddButton' is expected to have translated text");
                translateFalseAssert.AssertUntilTextMatch("Button", "Fail: Control 'DataRepeaterAddButton' is not expected to have translated text");
            });
        }
    }
}
