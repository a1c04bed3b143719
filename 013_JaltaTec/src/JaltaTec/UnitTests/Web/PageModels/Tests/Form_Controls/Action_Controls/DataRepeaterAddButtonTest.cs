/*
 * Runs four NUnit browser tests against a data repeater add button control. Each test passes a
 * lambda to WebTestRunner.RunTest, opens a flow page by ID, and looks up controls by fixed IDs. It
 * asserts that those controls are loaded before checking styling, key triggers, visibility and
 * enable rules, or translated text. KeyTriggersTest is order-dependent: the validation state and
 * row counts left by one step are what later steps assert against. Every failure goes through
 * FrameworkUnitTestAssertion.Assert with a message naming the control and, where useful, the
 * expected and actual values.
 */
using System;
using System.Linq;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests.Web.PageModels.Controls.UserControls;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Form_Controls.Action_Controls
{
    /// <summary>
    /// The category attribute takes two strings, a group and a subgroup. TestFixture marks the
    /// class for NUnit, and the class inherits BaseUnitTest.
    /// </summary>
    [FrameworkUnitTestCategory("Form Controls", "Form Action Controls")]
    [TestFixture]
    public class DataRepeaterAddButtonTest : BaseUnitTest
    {
        /// <summary>
        /// This test is validate basic properties of Data Repeater Add Button
        /// </summary>
        [Test]
        public void BasicPropertyTest()
        {
            // All browser work runs inside the lambda, which receives the driver that RunTest
            // supplies.
            WebTestRunner.RunTest(driver =>
            {
                // TranslationTest opens this same flow ID, adding two more string arguments to the
                // page constructor.
                RunFlowPage page = new RunFlowPage(driver, "c848c219-cc8b-11e8-9c4d-902b34b3f4ae");

                // Each of these four buttons carries one configured property, and the assertions
                // below check exactly that property.
                DataRepeaterAddButton buttonWithHelpMessage = page.GetComponentByID<DataRepeaterAddButton>("f35b254a-306f-49ef-a8ee-c4a3b57ce9c8");
                DataRepeaterAddButton buttonWithCSSStyle = page.GetComponentByID<DataRepeaterAddButton>("4c788e7b-c77d-4b84-a004-a69cb0d8af60");
                DataRepeaterAddButton buttonWithCustomBackgroundColor = page.GetComponentByID<DataRepeaterAddButton>("0d1cf6a8-e594-4cf6-8658-206efea00175");
                DataRepeaterAddButton buttonWithCustomFont = page.GetComponentByID<DataRepeaterAddButton>("884ae64d-ea7b-464c-ab94-c213365033be");
                SilverButton submitButton = page.GetComponentByID<SilverButton>("4ae60bc3-8843-4e9a-8111-959de07ae6c2");

                // The loaded checks run first, so a control missing from the form fails here with
                // its variable name instead of failing later inside a property or style read.
                FrameworkUnitTestAssertion.Assert(buttonWithHelpMessage.IsLoaded, "Fail: DataRepeaterAddButton as 'buttonWithHelpMessage' is not loaded on the form.");
                FrameworkUnitTestAssertion.Assert(buttonWithCSSStyle.IsLoaded, "Fail: DataRepeaterAddButton as 'buttonWithCSSStyle' is not loaded on the form.");
                FrameworkUnitTestAssertion.Assert(buttonWithCustomBackgroundColor.IsLoaded, "Fail: DataRepeaterAddButton as 'buttonWithCustomBackgroundColor' is not loaded on the form.");
                FrameworkUnitTestAssertion.Assert(buttonWithCustomFont.IsLoaded, "Fail: DataRepeaterAddButton as 'buttonWithCustomFont' is not loaded on the form.");

                // Only the help message button is checked for semantics; the other three are
                // checked for styling alone.
                FrameworkUnitTestAssertion.Assert(buttonWithHelpMessage.IsSemantic(), "Fail: Data Repeater Add button is not semantic control.");

                // String.Equals is an ordinal, case-sensitive comparison, so any change in case or
                // spacing of the label fails this check.
                FrameworkUnitTestAssertion.Assert(buttonWithHelpMessage.Text.Equals("DataRepeaterAddButton - Add Data"), $"Text provided on the control does not match. Expected: 'DataRepeaterAddButton - Add Data' and Actual: '{buttonWithHelpMessage.Text}'");
                // The expected help text comes from the shared WebTestConstants.HelpMessage, so
                // this check follows that constant if it changes.
                FrameworkUnitTestAssertion.Assert(buttonWithHelpMessage.HelpMessage == WebTestConstants.HelpMessage, $"Fail: Help message does not matched. Expected '{WebTestConstants.HelpMessage}' and actual is '{buttonWithHelpMessage.HelpMessage}'");
                // Expected style values are written as computed-style strings, with colours as
                // rgba(r, g, b, 1) and sizes in px. An expected value given as a colour name or
                // hex code would not equal these strings.
                buttonWithCustomBackgroundColor.AssertButtonStyle("background-color", "rgba(227, 209, 241, 1)", "Override background color option on Data Repeater Add Button not working.");
                // The CSS-class button is checked for four properties: background colour, text
                // colour, italic style and a 13px size. The custom-font button below gets three of
                // these plus a font family, and its size is 12px.
                buttonWithCSSStyle.AssertButtonStyle("background-color", "rgba(127, 255, 212, 1)", "Data Repeater Add Button: Css class not working, background-color is not applied correctly");
                buttonWithCSSStyle.AssertButtonStyle("color", "rgba(255, 0, 0, 1)", "Data Repeater Add Button: Css class not working, color is not applied correctly");
                buttonWithCSSStyle.AssertButtonStyle("font-style", "italic", "Data Repeater Add Button: Css class not working, font-style is not applied correctly");
                buttonWithCSSStyle.AssertButtonStyle("font-size", "13px", "Data Repeater Add Button: Css class not working, font-size is not applied correctly");
                buttonWithCustomFont.AssertButtonStyle("font-style", "italic", "Data Repeater Add Button: Custom Fonts Styles not working, font-style as italic is not applied correctly");
                buttonWithCustomFont.AssertButtonStyle("font-size", "12px", "Data Repeater Add Button: Custom Fonts Styles not working, font-size is not applied correctly");
                buttonWithCustomFont.AssertButtonStyle("color", "rgba(255, 0, 0, 1)", "Data Repeater Add Button: Custom Fonts Styles not working, Color is not applied correctly");
                // HasFontFamily returns a boolean, so its result is wrapped in Assert rather than
                // using AssertButtonStyle.
                FrameworkUnitTestAssertion.Assert(buttonWithCustomFont.HasFontFamily("Roboto"), $"Fail : Data Repeater Add Button: Custom Fonts Styles not working, Font family is not applied correctly.");
            });
        }

        /// <summary>
        /// This test validate following keyTriggers : 'GoToControl','RunDataFlow','TriggerAction','RunValidationRule'
        /// </summary>
        [Test]
        public void KeyTriggersTest()
        {
            // The steps below share page state, so reordering them changes what each assertion
            // sees.
            WebTestRunner.RunTest(driver =>
            {
                RunFlowPage page = new RunFlowPage(driver, "5281530c-cc6a-11e8-9c4d-902b34b3f4ae");

                // There are four buttons, each set up with a different trigger type. There are two
                // repeaters: one whose rows arrive by data flow, and one that carries a validation
                // rule.
                DataRepeaterAddButton goToControl = page.GetComponentByID<DataRepeaterAddButton>("0fa81531-1b18-4f81-84df-ca845bdb9add");
                DataRepeaterAddButton runDataFlow = page.GetComponentByID<DataRepeaterAddButton>("fd25a50e-5158-462f-8d46-1c977203fccb");
                DataRepeaterAddButton triggerAction = page.GetComponentByID<DataRepeaterAddButton>("9e6fd390-1b3d-417c-b9ff-d7d4c3dd1dc1");
                DataRepeaterAddButton runValidationRule = page.GetComponentByID<DataRepeaterAddButton>("36ccc958-1917-4208-9b83-4afd843c6feb");
                SilverButton submitButton = page.GetComponentByID<SilverButton>("4ae60bc3-8843-4e9a-8111-959de07ae6c2");
                DataRepeater dataRepeaterValueViaDataFlow = page.GetComponentByID<DataRepeater>("6e8f775c-ff3e-4353-a42a-d72522ec1f4b");
                DataRepeater dataRepeaterWithValidationRule = page.GetComponentByID<DataRepeater>("8bee1a62-526e-40a5-a40f-907bb8bcd600");

                // Both repeaters are checked for loading along with the buttons, because later
                // steps read their rows and validations.
                FrameworkUnitTestAssertion.Assert(goToControl.IsLoaded, "Fail: DataRepeaterAddButton as 'goToControl' is not loaded on the form.");
                FrameworkUnitTestAssertion.Assert(runDataFlow.IsLoaded, "Fail: DataRepeaterAddButton as 'runDataFlow' is not loaded on the form.");
                FrameworkUnitTestAssertion.Assert(triggerAction.IsLoaded, "Fail: DataRepeaterAddButton as 'triggerAction' is not loaded on the form.");
                FrameworkUnitTestAssertion.Assert(runValidationRule.IsLoaded, "Fail: DataRepeaterAddButton as 'runValidationRule' is not loaded on the form.");
                FrameworkUnitTestAssertion.Assert(dataRepeaterValueViaDataFlow.IsLoaded, "Fail: DataRepeater as 'dataRepeaterValueViaDataFlow' is not loaded on the form.");
                FrameworkUnitTestAssertion.Assert(dataRepeaterWithValidationRule.IsLoaded, "Fail: DataRepeater as 'dataRepeaterWithValidationRule' is not loaded on the form.");

                // Each key press is preceded by SetFocus and a wait of up to two seconds for the
                // control to become active, so the key reaches the intended button.
                goToControl.SetFocus();
                FrameworkUnitTestAssertion.Assert(goToControl.IsActiveWithWait(TimeSpan.FromSeconds(2)), "Fail: Data Repeater where trigger type set as 'Go To Control' is not focused, after setting focus on it.");

                // Pressing "A" on the go-to-control button is expected to move focus to the submit
                // button within one second.
                goToControl.SendKey("A");
                FrameworkUnitTestAssertion.Assert(submitButton.IsActiveWithWait(TimeSpan.FromSeconds(1)), "Trigger Type - GoToControl not working. Submit button is expected to get focus after pressing 'A' when focus was on the data repeater add button.");
                // This confirms that the validation repeater starts with no validations, which is
                // the baseline for the "D" press that follows.
                FrameworkUnitTestAssertion.Assert(!dataRepeaterWithValidationRule.HasValidations(), "Validation is shown on the Data Repeater even when validation rule does not get trigger by data repeater add button");

                runValidationRule.SetFocus();
                FrameworkUnitTestAssertion.Assert(runValidationRule.IsActiveWithWait(TimeSpan.FromSeconds(2)), "Fail: Data Repeater where trigger type set as 'Run Validation' is not focused, after setting focus on it.");

                // Pressing "D" on the run-validation button is expected to show the message
                // "Validation Rule Broken" on the validation repeater.
                runValidationRule.SendKey("D");
                FrameworkUnitTestAssertion.Assert(dataRepeaterWithValidationRule.HasValidationWithMessage("Validation Rule Broken"), "Trigger Type - RunValidationRule not working. Data Repeater does not show validation");

                // The second argument is a zero-based row index, so 1 selects the second row; row
                // 0 is used later. Focusing this textbox is the only action between the two "D"
                // presses, and the second press expects the validations to be gone.
                SilverTextBox textBoxSecondRow = dataRepeaterWithValidationRule.GetComponentByID<SilverTextBox>("4ce447bd-fe9e-457b-b1fc-d3014e033cbb", 1);
                textBoxSecondRow.SetFocus();
                FrameworkUnitTestAssertion.Assert(textBoxSecondRow.IsActiveWithWait(TimeSpan.FromSeconds(2)), $"Second row Email Address textbox does not get active after focusing on it");

                runValidationRule.SetFocus();
                FrameworkUnitTestAssertion.Assert(runValidationRule.IsActiveWithWait(TimeSpan.FromSeconds(2)), "Fail: Data Repeater where trigger type set as 'Run Validation' is not focused, after setting focus on it.");

                runValidationRule.SendKey("D");
                // WaitUntilAllValidationsGone returns a boolean after waiting, so the assertion
                // fails if the validations are still shown.
                FrameworkUnitTestAssertion.Assert(dataRepeaterWithValidationRule.WaitUntilAllValidationsGone(), "Trigger Type - RunValidationRule not working. Validation is displayed on Data Repeater though rule evaluates true when rule trigger gets trigger by key trigger");

                // The data-flow button has not been pressed yet, so the data-flow repeater must
                // still have zero rows. The message argument calls GetAllItems().Count() when the
                // Assert call is made, because C# evaluates an interpolated string argument even
                // when the check passes.
                SilverTextBox textBoxFirstRow = dataRepeaterWithValidationRule.GetComponentByID<SilverTextBox>("4ce447bd-fe9e-457b-b1fc-d3014e033cbb", 0);
                textBoxFirstRow.SetFocus();
                FrameworkUnitTestAssertion.Assert(dataRepeaterValueViaDataFlow.MatchRowCountWithWait(0, TimeSpan.FromSeconds(2)), $"Data Repeater showing items rows even when data flow does not get trigger by data repeater add button, Expected: '0' but Getting: '{dataRepeaterValueViaDataFlow.GetAllItems().Count()}'");

                runDataFlow.SetFocus();
                FrameworkUnitTestAssertion.Assert(runDataFlow.IsActiveWithWait(TimeSpan.FromSeconds(2)), "Fail: Data Repeater where trigger type set as 'Run Data Flow' is not focused, after setting focus on it.");

                // Pressing "B" is expected to fill the data-flow repeater with exactly five rows.
                // This step gets a four-second wait instead of the two seconds used elsewhere.
                runDataFlow.SendKey("B");
                FrameworkUnitTestAssertion.Assert(
                    dataRepeaterValueViaDataFlow.MatchRowCountWithWait(5, TimeSpan.FromSeconds(4)),
                    $"Trigger Type - RunDataFlow not working. Data Repeater does not get all rows via data flow. Expected: '5' but Getting: '{dataRepeaterValueViaDataFlow.GetAllItems().Count()}'");


                // The first-row textbox is looked up again after the data flow has run, then
                // focused before the validation rule is triggered once more.
                textBoxFirstRow = dataRepeaterWithValidationRule.GetComponentByID<SilverTextBox>("4ce447bd-fe9e-457b-b1fc-d3014e033cbb", 0);
                textBoxFirstRow.SetFocus();
                FrameworkUnitTestAssertion.Assert(textBoxFirstRow.IsActiveWithWait(TimeSpan.FromSeconds(2)), $"First row Email Address textbox does not get active after focusing on it");

                runValidationRule.SetFocus();
                FrameworkUnitTestAssertion.Assert(runValidationRule.IsActiveWithWait(TimeSpan.FromSeconds(2)), "Fail: Data Repeater where trigger type set as 'Run Validation' is not focused, after setting focus on it.");

                // This third "D" press expects the broken-rule message to be back after the data
                // flow. This reverses the cleared state asserted before the data flow ran.
                runValidationRule.SendKey("D");
                FrameworkUnitTestAssertion.Assert(dataRepeaterWithValidationRule.HasValidationWithMessage("Validation Rule Broken"), "Trigger Type - RunValidationRule not working. Data Repeater does not show validation after execution of data flow on data repeater by key trigger");

                triggerAction.SetFocus();
                FrameworkUnitTestAssertion.Assert(triggerAction.IsActiveWithWait(TimeSpan.FromSeconds(2)), "Fail: Data Repeater where trigger type set as 'Trigger Action' is not focused, after setting focus on it.");

                // Pressing "C" on the trigger-action button is checked against a total of three
                // rows. Rows 0 and 1 were addressed earlier, so the repeater already held at least
                // two, and the 3 is an absolute count, not an increment.
                triggerAction.SendKey("C");
                FrameworkUnitTestAssertion.Assert(dataRepeaterWithValidationRule.MatchRowCountWithWait(3, TimeSpan.FromSeconds(2)), $"Trigger Type - TriggerAction not working. Data row count does not match, Unable to trigger data repeater add button. Expected: '3' but Getting: '{dataRepeaterWithValidationRule.GetAllItems().Count()}'");
            });
        }

        /// <summary>
        /// This test validate control visibility rule and enabled rules.
        /// </summary>
        [Test]
        public void VisibiltityTest()
        {
            // A single checkbox drives both the visibility rules and the enable rules, so one
            // value change flips all four buttons at once.
            WebTestRunner.RunTest(driver =>
            {
                RunFlowPage page = new RunFlowPage(driver, "18cfa566-cc93-11e8-9c4d-902b34b3f4ae");

                SilverCheckBox visibilityCheckBox = page.GetComponentByID<SilverCheckBox>("e40dfa67-c3ea-4db2-bdbe-d7e392ced160");
                DataRepeaterAddButton initiallyVisible = page.GetComponentByID<DataRepeaterAddButton>("057f66ba-82eb-4871-a9fe-e848186e5a6a");
                DataRepeaterAddButton initiallyHidden = page.GetComponentByID<DataRepeaterAddButton>("b71885e0-51cd-4df7-924e-03da22e0281a");
                DataRepeaterAddButton initiallyEnabled = page.GetComponentByID<DataRepeaterAddButton>("a6f7f0ee-d643-4d8c-909b-c67e65c6cb14");
                DataRepeaterAddButton initiallyDisabled = page.GetComponentByID<DataRepeaterAddButton>("91461618-3936-4b3c-97f2-22c174873cf9");

                // Only the initially visible button gets a loaded check; the others are judged
                // only by their visible, hidden, enabled or disabled state.
                FrameworkUnitTestAssertion.Assert(initiallyVisible.IsLoaded, $" Fail: Data Repeater Add button is not loaded on the form");
                // IsVisible is checked without a wait here, while each of the other states uses a
                // waiting variant.
                FrameworkUnitTestAssertion.Assert(initiallyVisible.IsVisible(), $"Data Repeater Add Button: 'Initially Visible then Hidden' is expected to be initially 'visible' but it is not");
                FrameworkUnitTestAssertion.Assert(initiallyHidden.IsHiddenWithWait(), $"Data Repeater Add Button: 'Initially Hidden Then Visible' is expected to be initially 'hidden' but it is not");
                FrameworkUnitTestAssertion.Assert(initiallyEnabled.IsEnabledWithWait(), $"Data Repeater Add Button: 'Initially Enable Then Disable' is expected to be initially 'enable' but it is not");
                FrameworkUnitTestAssertion.Assert(initiallyDisabled.IsDisabledWithWait(), $"Data Repeater Add Button: 'Initially Disable then Enable' is expected to be initially 'disable' but it is not");

                // The background colour is read while the button is still visible, before the
                // checkbox hides it.
                initiallyVisible.AssertButtonStyle("background-color", "rgba(255, 255, 0, 1)", "Fail: Override BackGround Color Property on initiallyVisibleThenHidden.");

                // Setting the checkbox to true is expected to invert all four buttons: visible
                // becomes hidden, hidden becomes visible, enabled becomes disabled, and disabled
                // becomes enabled.
                visibilityCheckBox.Value = true;
                FrameworkUnitTestAssertion.Assert(initiallyVisible.IsHiddenWithWait(), $"Silver Dynamic Data Grid Add Button: 'Initially Visible then Hidden' is expected to be 'hidden' after visibility rule returns true value, but it is not");
                FrameworkUnitTestAssertion.Assert(initiallyHidden.IsVisibleWithWait(), $"Data Repeater Add Button: 'Initially Hidden Then Visible' is expected to be 'visible' after visibility rule returns true value, but it is not");
                FrameworkUnitTestAssertion.Assert(initiallyEnabled.IsDisabledWithWait(), $"Data Repeater Add Button: 'Initially Enable Then Disable' is expected to be 'disable' after visibility rule returns true value, but it is not");
                FrameworkUnitTestAssertion.Assert(initiallyDisabled.IsEnabledWithWait(), $"Data Repeater Add Button: 'Initially Disable then Enable' is expected to be 'enable' after visibility rule returns true value, but it is not");

                // Setting the checkbox back to false is expected to restore all four initial
                // states. The initially visible button gets a five-second wait instead of the
                // default.
                visibilityCheckBox.Value = false;
                FrameworkUnitTestAssertion.Assert(initiallyVisible.IsVisibleWithWait(TimeSpan.FromSeconds(5)), $"Data Repeater Add Button: 'Initially Visible then Hidden' is expected to be 'visible' after visibility rule returns false value, but it is not");
                FrameworkUnitTestAssertion.Assert(initiallyHidden.IsHiddenWithWait(), $"Data Repeater Add Button: 'Initially Hidden Then Visible' is expected to be 'hidden' after visibility rule returns false value, but it is not");
                FrameworkUnitTestAssertion.Assert(initiallyEnabled.IsEnabledWithWait(), $"Data Repeater Add Button: 'Initially Enable Then Disable' is expected to be 'enable' after visibility rule returns false value, but it is not");
                FrameworkUnitTestAssertion.Assert(initiallyDisabled.IsDisabledWithWait(), $"Data Repeater Add Button: 'Initially Disable then Enable' is expected to be 'disable' after visibility rule returns false value, but it is not");

                SilverButton submit = page.GetComponentByID<SilverButton>("4ae60bc3-8843-4e9a-8111-959de07ae6c2");
                // The second group of buttons is looked up only after WaitForFormSubmit returns,
                // because those buttons are read from the page reached by the submit.
                submit.Click();
                page.WaitForFormSubmit();

                DataRepeaterAddButton repeaterAddButtonEnable = page.GetComponentByID<DataRepeaterAddButton>("e6964f81-0770-4544-9090-4d1a78e42fd6");
                DataRepeaterAddButton repeaterAddButtonDisable = page.GetComponentByID<DataRepeaterAddButton>("87faace1-078d-4c3e-a8f2-155b91f838b9");
                DataRepeaterAddButton repeaterAddButtonVisible = page.GetComponentByID<DataRepeaterAddButton>("3b2b3c6a-4be5-47ba-add0-e7c275f56d65");
                DataRepeaterAddButton repeaterAddButtonHidden = page.GetComponentByID<DataRepeaterAddButton>("a0ed8075-280c-4d4d-8709-8a8f5aa8ead3");

                // The messages attribute each of these states to a flow data value, with no
                // checkbox involved. Each button is checked for a single state only.
                FrameworkUnitTestAssertion.Assert(repeaterAddButtonEnable.IsEnabledWithWait(), "Data Repeater Add Button: 'Enable' not gets enable from 'Flow Data' value");
                FrameworkUnitTestAssertion.Assert(repeaterAddButtonDisable.IsDisabledWithWait(), "Data Repeater Add Button: 'Disable' not gets disable from 'Flow Data' value");
                FrameworkUnitTestAssertion.Assert(repeaterAddButtonVisible.IsVisibleWithWait(), "Data Repeater Add Button: 'Visible' not gets visible from 'Flow Data' value");
                FrameworkUnitTestAssertion.Assert(repeaterAddButtonHidden.IsHiddenWithWait(), "Data Repeater Add Button: 'Hidden' not gets hidden from 'Flow Data' value");
            });
        }

        /// <summary>
        /// This test validate 'Use Translation' property in Data Repeater Add Button
        /// </summary>
        [Test]
        public void TranslationTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                // The flow ID matches BasicPropertyTest, and the two extra string arguments are
                // passed through to the page constructor unchanged.
                RunFlowPage page = new RunFlowPage(driver, "c848c219-cc8b-11e8-9c4d-902b34b3f4ae", "TRANSLATION ACCOUNT", "decisions");

                DataRepeaterAddButton forTranslation = page.GetComponentByID<DataRepeaterAddButton>("2bfdbb98-6313-4c9a-bc53-3d24358ac17a");
                DataRepeaterAddButton forNoTranslation = page.GetComponentByID<DataRepeaterAddButton>("0ab0c264-f33b-43a5-a793-953a16b1d182");

                // Both buttons are checked for loading before their text is compared, so a missing
                // control fails with its own message.
                FrameworkUnitTestAssertion.Assert(forTranslation.IsLoaded, "Fail: DataRepeaterAddButton with Translate text property as true is not loaded on the form.");
                FrameworkUnitTestAssertion.Assert(forNoTranslation.IsLoaded, "Fail: DataRepeaterAddButton with Translate text property as false is not loaded on the form.");

                // AssertUntilTextMatch takes the expected text and a failure message. The
                // translated button must read "knopka", while the untranslated one must keep the
                // text "Button".
                forTranslation.AssertUntilTextMatch("knopka", "Fail: Control 'DataRepeaterAddButton' is expected to have translated text");
                forNoTranslation.AssertUntilTextMatch("Button", "Fail: Control 'DataRepeaterAddButton' is not expected to have translated text");
            });
        }
    }
}
