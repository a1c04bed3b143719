/*
 * Browser UI tests for the button control, each driving a running flow and checking what the
 * button shows and does. Every test passes a lambda to WebTestRunner.RunTest, which hands it a
 * driver. The lambda opens a RunFlowPage for a flow id and fetches controls with GetComponentByID.
 * It sets values, clicks or sends keys, and checks the result through FrameworkUnitTestAssertion.
 * Several tests move across forms of one flow: after a step that submits, WaitForFormSubmit must
 * return before any control of the next form is looked up, and the same page object then serves
 * the new form. Steps inside a test depend on the state the earlier steps left, so their order
 * cannot be changed freely.
 */
using System;
using System.Linq;
using NUnit.Framework;
using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.Controls;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Form_Controls.Action_Controls
{
    /// <summary>
    /// Passes two category strings, a group and a subgroup, that place this fixture among the form
    /// action control tests of the framework.
    /// </summary>
    [FrameworkUnitTestCategory("Form Controls", "Form Action Controls")]
    [TestFixture]
    public class SilverButtonTest : BaseUnitTest
    {
        /// <summary>
        ///     Tests the basic functionality of Silver Button.
        /// </summary>
        [Test]
        public void BasicTest()
        {
            // All lookups, inputs and assertions in this test go through the single driver that
            // RunTest passes into the lambda, so the whole scenario runs in one browser session.
            WebTestRunner.RunTest((driver) =>
            {
                // Starts the flow with this id. KeyTriggersTest and
                // OutcomeRuleAndValidationRuleTest start the same flow id, each from its first
                // form.
                RunFlowPage mainPage = new RunFlowPage(driver, "b7bab9e8-96d7-11e7-9c78-fcaa149e83d6");

                //Check data mapping
                SilverButton testForDataMapping = mainPage.GetComponentByID<SilverButton>("33f6e0e5-a6d1-42e9-b5c8-eb8f12f0607a");
                // The first IsLoaded check also serves as a gate: later steps on this form assume
                // the form has rendered.
                FrameworkUnitTestAssertion.Assert(testForDataMapping.IsLoaded, "Fail: Silver button as 'Submit' is not loaded on the form");

                //Control name: button with help message and different outcome scenario
                SilverButton buttonToNavigateToThirdForm = mainPage.GetComponentByID<SilverButton>("e151caaa-e3ee-4bd3-a61c-b3b114ea9df2");
                // The checkbox drives the visibility of buttonForVisibility through input mapping;
                // it is set further down.
                SilverCheckBox checkBoxUsingInputMapping = mainPage.GetComponentByID<SilverCheckBox>("b0a3b54d-6922-40f1-bb04-29b39b92018d");
                // This button is only expected to be visible once the checkbox is true.
                SilverButton buttonForVisibility = mainPage.GetComponentByID<SilverButton>("4cd6c789-3607-46d6-8083-b1fadcb652a2");
                // The text of this button comes from a data name and is expected to read "Exit".
                SilverButton buttonForTextUsingDataName = mainPage.GetComponentByID<SilverButton>("0105abc9-c80b-4e38-850b-a1faffbaef8b");
                // This is the button whose issues collect both textbox validations after the
                // default outcome fires by Enter.
                SilverButton buttonAsDefaultOutcome = mainPage.GetComponentByID<SilverButton>("16284bfa-bddc-4b1f-893f-b6b2e11fdfb6");

                // IsSemantic is checked once, on the first button only.
                FrameworkUnitTestAssertion.Assert(testForDataMapping.IsSemantic(), "Fail: Silver button control is not semantic control.");

                // This textbox is read-only in purpose for the test: its value is carried to the
                // third form, where the data-mapping confirmation dialog must show it as its
                // message.
                SilverTextBox textBoxForConfirmationMesage = mainPage.GetComponentByID<SilverTextBox>("50d11299-7dfb-41c8-99e7-26c81de8d80e");
                // The value typed here later becomes the Yes caption of the data-mapping
                // confirmation dialog on the third form.
                SilverTextBox textBoxForYesButton = mainPage.GetComponentByID<SilverTextBox>("05b761d6-0b5e-4de2-aa0e-c5af903f4d6a");
                // The value typed here later becomes the No caption of the same dialog.
                SilverTextBox textBoxForInputMapping = mainPage.GetComponentByID<SilverTextBox>("8b1d19d2-b9df-41f7-be91-353b0cc7cfb6");

                // The help message must equal the shared constant exactly. Both values are written
                // into the failure text so a mismatch can be read straight from the log.
                FrameworkUnitTestAssertion.Assert(testForDataMapping.HelpMessage == WebTestConstants.HelpMessage, "Fail: Help message does not matched. Expected '" + WebTestConstants.HelpMessage + "' and actual is '" + testForDataMapping.HelpMessage + "'");

                //Set Visibility Equals to True Using Input Mapping
                checkBoxUsingInputMapping.Value = true;
                // The WithWait form is used because the visibility change only shows after the
                // checkbox value has been applied through the mapping.
                FrameworkUnitTestAssertion.Assert(buttonForVisibility.IsVisibleWithWait(), "Button With Specify Visibility Property as true is not visible when checkbox is set to true.");
                // Equals is an exact, case-sensitive comparison, so extra spaces or a different
                // case in the rendered text fail the check.
                FrameworkUnitTestAssertion.Assert(buttonForTextUsingDataName.Text.Equals("Exit"), "Button with Text From Data Name as true does not show text as per the given value: Expected - Exit, recieved - " + buttonForTextUsingDataName.Text);
                // The data-mapping button shows the constant caption "Submit", in contrast with
                // the data-name caption checked just above.
                FrameworkUnitTestAssertion.Assert(testForDataMapping.Text.Equals("Submit"), "SubmitButton: Expected - Submit, recieved - " + testForDataMapping.Text);

                //Testing With Different Outcome Scenario true
                textBoxForConfirmationMesage.SendKey(OpenQA.Selenium.Keys.Enter);

                // Pressing Enter in the confirmation textbox fires the default outcome while both
                // textboxes are still empty, so the button must collect exactly two issues.
                // GetAllIssues is called again inside the message, so a failure reports a fresh
                // read.
                FrameworkUnitTestAssertion.Assert(buttonAsDefaultOutcome.GetAllIssues().Length == 2, "Fail: After trigeering 'Default Outcome', Validation count on buttonAsDefaultOutcome is not matching. Expected '2', but Getting '" + buttonAsDefaultOutcome.GetAllIssues().Length + "'");

                // The order matters. SequenceEqual compares item by item, so the required-field
                // message must come first and the rule message second. First() and Last() below
                // pick out these two entries for the per-textbox checks.
                string[] expectedToolTipMessage = new string[] { "'Yes TextBox' must be specified", "Validation Rule Broken : Confirmation Message Textbox Can not be empty." };
                FrameworkUnitTestAssertion.Assert(buttonAsDefaultOutcome.GetAllIssues().SequenceEqual(expectedToolTipMessage), "Fail: After trigeering 'Default Outcome', Validation Text is not matching on buttonAsDefaultOutcome. Expected " + String.Join(",", expectedToolTipMessage) + " but getting " + String.Join(",", buttonAsDefaultOutcome.GetAllIssues()));

                // HasRequiredValidation takes the field label "Yes TextBox". The message uses
                // expectedToolTipMessage.First() as the text that was expected.
                FrameworkUnitTestAssertion.Assert(textBoxForYesButton.HasRequiredValidation("Yes TextBox"), "Fail: After trigeering 'Default Outcome', requiured validation with correct text is not shown on textBoxForYesButton. Expected '" + expectedToolTipMessage.First() + "' but getting '" + String.Join(",", textBoxForYesButton.GetAllIssues()) + "'");

                // The confirmation textbox must show the rule message, which is the second entry
                // of the array.
                FrameworkUnitTestAssertion.Assert(textBoxForConfirmationMesage.HasValidationWithMessage(expectedToolTipMessage.Last()), "Fail: After trigeering 'Default Outcome', Validation with correct text is not shown on textBoxForConfirmationMesage. Expected '" + expectedToolTipMessage.Last() + "' but getting '" + String.Join(",", textBoxForConfirmationMesage.GetAllIssues()) + "'");

                // Fills the confirmation text and then fires the default outcome again from the
                // Yes textbox. Now only the rule on the confirmation box is satisfied, while the
                // Yes box stays empty.
                textBoxForConfirmationMesage.Text = "Confirmation Message Text From First Form";
                textBoxForYesButton.SendKey(OpenQA.Selenium.Keys.Enter);

                // WaitUntilAllValidationsGone returns a bool, so the wait result itself is what
                // the assertion checks.
                FrameworkUnitTestAssertion.Assert(textBoxForConfirmationMesage.WaitUntilAllValidationsGone(), "Fail: Value is passsed to textBoxForConfirmationMesage and enter is pressed to trigger default outcome, then also validation is shown.");

                // Typing a value clears the required-field issue on the Yes box without another
                // Enter.
                textBoxForYesButton.Text = "Yes From Data Mapping";

                // The textbox is checked to be clear before the button is checked.
                FrameworkUnitTestAssertion.Assert(textBoxForYesButton.WaitUntilAllValidationsGone(), "Fail: Value is passsed to textBoxForYesButton then also validation is shown.");
                // The button carried both textbox messages, so it can only be clear once both
                // boxes are valid. That is why this check comes last.
                FrameworkUnitTestAssertion.Assert(buttonAsDefaultOutcome.WaitUntilAllValidationsGone(), "Fail:Value is passed to requierd textbox and textbox with validation then also validation is shown on buttonAsDefaultOutcome. ");

                
                //Testing ConstantText and Confirmation Dialog With TextFromDataName Using Input Mapping
                textBoxForInputMapping.Text = "No From Data Mapping";
                // The expected caption holds quotes, backslashes and brace groups, escaped for C#.
                // AssertUntilTextMatch waits for the rendered text to equal it exactly, so the
                // literal must stay character for character the same as the caption the button is
                // meant to show.
                buttonToNavigateToThirdForm.AssertUntilTextMatch("Navigate To Third Form \"`~!@#$%^&*(\")_+=-`{12}][\\|;:/?.'>,</*-+.~!@#$%^&*(\")_+=-`{0O}][\\|;:/?.'>,</*-+.", "Given text with special character is not displayed on button control.");
                
                // ClickToConfirm is given the expected Yes and No captions and returns the open
                // dialog. The No caption must match the value typed into textBoxForInputMapping
                // just above.
                ConfirmDialog confirmDialog = buttonToNavigateToThirdForm.ClickToConfirm("Yes", "No");
                // No closes the dialog without leaving the form, which is what lets the same
                // button be clicked again on the next line.
                confirmDialog.ClickNo();
                confirmDialog = buttonToNavigateToThirdForm.ClickToConfirm("Yes", "No");
                // Yes confirms and moves the flow on to the third form.
                confirmDialog.ClickYes();

                // The third form's controls only exist after this wait. Looking them up earlier
                // would target the old form.
                mainPage.WaitForFormSubmit();

                // The label serves only as proof that the third form has loaded.
                SilverLabel labelFromThirdForm = mainPage.GetComponentByID<SilverLabel>("365a9d10-f50b-4c42-97a5-7f8f0634da6a");
                FrameworkUnitTestAssertion.Assert(labelFromThirdForm.IsLoaded, "Unable to find label on Third form");

                //Testing Confirmation Dialog Using TextForNoButton and TextForYesButton
                SilverButton buttonWithConfirmationTextFromControlLevel = mainPage.GetComponentByID<SilverButton>("071aa189-da25-479e-9f5c-60e432c76d99");
                // Four buttons on the third form each take their confirmation text from a
                // different source: control level, data name, data mapping and data flow.
                SilverButton buttonWithConfirmationTextFromDataName = mainPage.GetComponentByID<SilverButton>("56be142a-2de3-4169-b738-2ce399e949d0");
                SilverButton buttonWithConfirmationTextFromDataMapping = mainPage.GetComponentByID<SilverButton>("c809413d-2370-4267-9e7e-0be0d4f458fa");
                SilverButton buttonWithConfirmationTextFromDataFlow = mainPage.GetComponentByID<SilverButton>("9cef5a68-a11a-4713-9e9b-0a4b5f73dd87");

                // These three textboxes feed the data-flow button's dialog, but only after the
                // data flow has run.
                SilverTextBox textBoxForMessage = mainPage.GetComponentByID<SilverTextBox>("39d76715-2076-42b8-8948-8a87f4433790");
                SilverTextBox textBoxForYes = mainPage.GetComponentByID<SilverTextBox>("824fee49-21d6-47e0-9960-7dfa1bcc76f4");
                SilverTextBox textBoxForNo = mainPage.GetComponentByID<SilverTextBox>("5ba14628-a026-421b-9941-6ddeb4a64c63");

                // The hyperlink plays two parts. It runs the data flow, and it is the next stop in
                // the tab order after the control-level button.
                SilverEventHyperlink eventHyperlinkToRunDataFlow = mainPage.GetComponentByID<SilverEventHyperlink>("c6495309-4f31-456b-8093-694f65d0decc");

                //Testing Confirmation Dialog for Text set at control level
                confirmDialog = buttonWithConfirmationTextFromControlLevel.ClickToConfirm("TestingYesButton", "TestingNoButton");

                // Exact equality on the dialog message set at control level.
                FrameworkUnitTestAssertion.Assert(confirmDialog.GetMessage().Equals("Testing Confirmation Dialog Text From DataName"), "Fail: Confirmation Message given from Control level is not matching.");

                // Each dialog on this form is dismissed with No so that the form stays in place
                // for the next check.
                confirmDialog.ClickNo();

                // After No, focus must return to the button that opened the dialog; Tabout then
                // moves focus to the next control.
                FrameworkUnitTestAssertion.Assert(buttonWithConfirmationTextFromControlLevel.IsActive(), "Fail: After clicking on NoButton of confirmation dialog, same button is not focused.");
                buttonWithConfirmationTextFromControlLevel.Tabout();
                // The tab checks on this form trace one chain: data-mapping button to data-name
                // button to control-level button to hyperlink.
                FrameworkUnitTestAssertion.Assert(eventHyperlinkToRunDataFlow.IsActive(), "Fail: After tabing out from buttonWithConfirmationTextFromControlLevel, eventHyperlinkToRunDataFlow is not focused.");

                //Testing Confirmation Dialog for data name
                confirmDialog = buttonWithConfirmationTextFromDataName.ClickToConfirm("TextForYesButtonFromDataName", "TextForNoButtonFromDataName");

                // The message comes from a data name set in the flow.
                FrameworkUnitTestAssertion.Assert(confirmDialog.GetMessage().Equals("Confirmation Message From DataName"), "Fail: Confirmation Message given From DataName from Flow is not matching.");

                confirmDialog.ClickNo();

                // Focus again returns to the clicking button after No.
                FrameworkUnitTestAssertion.Assert(buttonWithConfirmationTextFromDataName.IsActive(), "Fail: After clicking on NoButton of confirmation dialog, same button is not focused.");
                buttonWithConfirmationTextFromDataName.Tabout();
                // Tabbing from the data-name button must land on the control-level button.
                FrameworkUnitTestAssertion.Assert(buttonWithConfirmationTextFromControlLevel.IsActive(), "Fail: After tabing out from buttonWithConfirmationTextFromDataName, buttonWithConfirmationTextFromControlLevel is not focused.");

                //Testing Confirmation Dialog for data maaping
                confirmDialog = buttonWithConfirmationTextFromDataMapping.ClickToConfirm("Yes From Data Mapping", "No From Data Mapping");

                // This message is the text typed on the first form. The Yes and No captions above
                // are the values typed there into the Yes and input-mapping textboxes.
                FrameworkUnitTestAssertion.Assert(confirmDialog.GetMessage().Equals("Confirmation Message Text From First Form"), "Fail: Confirmation Message given From Mapping from First Form is not matching.");

                confirmDialog.ClickNo();

                // Same focus-return check, here for the data-mapping button.
                FrameworkUnitTestAssertion.Assert(buttonWithConfirmationTextFromDataMapping.IsActive(), "Fail: After clicking on NoButton of confirmation dialog, same button is not focused.");
                buttonWithConfirmationTextFromDataMapping.Tabout();
                // Tabbing from the data-mapping button must land on the data-name button, the
                // first link of the chain.
                FrameworkUnitTestAssertion.Assert(buttonWithConfirmationTextFromDataName.IsActive(), "Fail: After tabing out from buttonWithConfirmationTextFromDataMapping, buttonWithConfirmationTextFromDataName is not focused.");

                //Testing Confirmation Dialog for data flow
                textBoxForMessage.Text = "Message From DataFlow";
                // Typing into these boxes alone does not change the dialog; the values only reach
                // it through the data flow run below.
                textBoxForYes.Text = "Yes From Data Flow";
                // This value becomes the No caption once the data flow has run.
                textBoxForNo.Text = "No From Data Flow";

                // Before the data flow runs, the dialog shows the captions "Yes" and "No".
                confirmDialog = buttonWithConfirmationTextFromDataFlow.ClickToConfirm("Yes", "No");
                // Before the data flow runs, the message is expected to be the empty string.
                FrameworkUnitTestAssertion.Assert(confirmDialog.GetMessage().Equals(""), "Fail: Confirmation Message given From DataName from Flow is not matching.");
                // No keeps the form open so the hyperlink can be clicked next.
                confirmDialog.ClickNo();

                // Runs the data flow that copies the three textbox values into the button's dialog
                // settings.
                eventHyperlinkToRunDataFlow.Click();
                // The dialog now has to show the typed captions instead of "Yes" and "No".
                confirmDialog = buttonWithConfirmationTextFromDataFlow.ClickToConfirm("Yes From Data Flow", "No From Data Flow");

                // The message must now be the one typed into textBoxForMessage.
                FrameworkUnitTestAssertion.Assert(confirmDialog.GetMessage().Equals("Message From DataFlow"), "Fail: Confirmation Message given From DataFlow is not matching.");
                // Yes on this dialog submits the form, which ends the flow.
                confirmDialog.ClickYes();

                // The completion dialog is only read after the submit has finished.
                mainPage.WaitForFormSubmit();

                // The dialog object is built on the same page, which by now shows the end of the
                // flow.
                FlowCompleteDialog dataFlowThirdForm = new FlowCompleteDialog(mainPage);

                // Exact match on the completion text.
                FrameworkUnitTestAssertion.Assert(dataFlowThirdForm.Message == "Flow Completed", "After clicking on YesButton of Confirmation Dialog, Flow complete message does not matched. Expected 'Flow Completed' and actual is '" + dataFlowThirdForm.Message + "'");
            });
        }

        /// <summary>
        ///     Tests the various ways to enable and disable the Silver Button using Visibility Rule
        ///     and Initially Visible property.
        /// </summary>
        [Test]
        public void VisibilityEnableDisableTest()
        {
            // Uses a separate flow whose first form holds the visibility and enable cases and
            // whose second form holds the rule and mapping cases.
            WebTestRunner.RunTest((driver) =>
            {
                // Only this flow id is used by this test.
                RunFlowPage mainPage = new RunFlowPage(driver, "893fe808-96e0-11e7-9c78-fcaa149e83d6");

                // Text typed into this box drives the visibility and enable rules checked below.
                SilverTextBox textBoxForVisibilityRule = mainPage.GetComponentByID<SilverTextBox>("a608012c-b72e-49f5-992c-d272adbee2d6");
                // This button starts hidden and is shown by the rule.
                SilverButton buttonForVisibilityRule = mainPage.GetComponentByID<SilverButton>("8adaf92d-64bf-4d57-952d-ecb9542917bc");
                // This button's visibility and enabled state come from constant true sources.
                SilverButton buttonForEnables = mainPage.GetComponentByID<SilverButton>("0d189f32-ae1f-4258-aa3e-5906ce49941b");
                // This button starts enabled and is disabled by the rule.
                SilverButton buttonForDisabled = mainPage.GetComponentByID<SilverButton>("7218c13e-4f82-48cf-9a2c-80edb8807d60");

                //Testing Visibility
                FrameworkUnitTestAssertion.Assert(buttonForVisibilityRule.IsHiddenWithWait(), "Submit button is visible when InitiallyVisible is set to false.");
                // Every check in this block uses a WithWait form, so it tolerates the form still
                // applying its initial settings.
                FrameworkUnitTestAssertion.Assert(buttonForDisabled.IsEnabledWithWait(), "Done button is enable when Initially Enable is set to true.");
                // Visibility from a constant true source.
                FrameworkUnitTestAssertion.Assert(buttonForEnables.IsVisibleWithWait(), "Cancel button is not visible when Provided constant value to Is Visible Source as true.");
                // Enabled state from a constant true source.
                FrameworkUnitTestAssertion.Assert(buttonForEnables.IsEnabledWithWait(), "Cancel button is not enabled when Provided constant value to Is Enabled Source as true.");
                FrameworkUnitTestAssertion.Assert(buttonForDisabled.IsEnabledWithWait(), "Done button is enable when Initially Enable is set to true.");

                // The textbox must hold focus when the form loads, which gives the tab checks
                // below a known start.
                FrameworkUnitTestAssertion.Assert(textBoxForVisibilityRule.IsActiveWithWait(), "Fail: Text box is not active on form load.");
                // With the Submit button still hidden, the next focus stop after the textbox is
                // the Done button.
                textBoxForVisibilityRule.Tabout();
                // The Done button must take focus while it is still enabled.
                FrameworkUnitTestAssertion.Assert(buttonForDisabled.IsActiveWithWait(), "Fail: Done button is not active after tabbing out from text box.");

                // A valid value makes the rule show the Submit button and disable the Done button
                // at the same time.
                textBoxForVisibilityRule.Text = "fabrikamsoft";

                // The hidden button now has to appear.
                FrameworkUnitTestAssertion.Assert(buttonForVisibilityRule.IsVisibleWithWait(), "Submit button is not visible when valid text entered in textbox.");
                // The Done button now has to be disabled by the same rule.
                FrameworkUnitTestAssertion.Assert(buttonForDisabled.IsDisabledWithWait(), "Done button is not get disable via visibility rule.");

                // Focus goes back to the textbox so that the tab order can be checked again in the
                // new state.
                textBoxForVisibilityRule.SetFocus();
                // The textbox must be active again before the tab is sent.
                FrameworkUnitTestAssertion.Assert(textBoxForVisibilityRule.IsActiveWithWait(), "Fail: Text box is not active after setting focus on it.");

                // Now the same tab must skip the disabled Done button and land on the Submit
                // button that was just shown. This checks both that a disabled button leaves the
                // tab order and that a newly shown one joins it.
                textBoxForVisibilityRule.Tabout();
                // IsActive is read directly here, with no wait.
                FrameworkUnitTestAssertion.Assert(!buttonForDisabled.IsActive(), "Fail: Done button get focus even when its disable after tabbing out from text box.");
                // Focus must have moved to the Submit button shown by the rule.
                FrameworkUnitTestAssertion.Assert(buttonForVisibilityRule.IsActiveWithWait(), "Fail: Submit button is not get focus after enabling it via visibility rule after tabbing out from text box.");

                // Clicking Submit moves the flow to the second form.
                buttonForVisibilityRule.Click();
                // The second form's controls are only looked up after this wait returns.
                mainPage.WaitForFormSubmit();

                // Text typed into this box drives the enable rule of buttonForEnaDisRule.
                SilverTextBox textBoxForEnableRule = mainPage.GetComponentByID<SilverTextBox>("1b18aa80-494b-488b-94db-e888b28e1cf0");
                // This button starts disabled and is enabled by the rule.
                SilverButton buttonForEnaDisRule = mainPage.GetComponentByID<SilverButton>("74bccae8-ce76-44b4-8af6-2ba7cb5b95ab");
                // This button's enabled state comes through input mapping.
                SilverButton buttonForEnaDisInputMap = mainPage.GetComponentByID<SilverButton>("eb923da6-607e-4c3d-b3ee-e69294bf05b6");
                // This button's visibility comes through input mapping.
                SilverButton buttonForVisibiInputMap = mainPage.GetComponentByID<SilverButton>("1bf7d59e-77ad-4aaf-8e8b-4bab383cf613");

                // The button starts disabled because its initial enabled setting is false.
                FrameworkUnitTestAssertion.Assert(buttonForEnaDisRule.IsDisabledWithWait(), "EnableAndDisableUsingVisibilityRuleButton is not disabled initially when Initially Enabled property is set to false.");
                // Enabled state passed through input mapping.
                FrameworkUnitTestAssertion.Assert(buttonForEnaDisInputMap.IsEnabledWithWait(), "EnableAndDisableUsingInputMappingButton is not enabled when Initially Enabled source is set to true using mapping value.");
                // Visibility passed through input mapping.
                FrameworkUnitTestAssertion.Assert(buttonForVisibiInputMap.IsVisibleWithWait(), "EnableAndDisableUsingInputMappingButton is not visible when Initially Visible source is set to true using mapping value.");

                // Entering the valid value is the only step needed to enable the rule-driven
                // button.
                textBoxForEnableRule.Text = "decisions";
                // The WithWait form allows for the short delay before the rule applies.
                FrameworkUnitTestAssertion.Assert(buttonForEnaDisRule.IsEnabledWithWait(), "EnableAndDisableUsingVisibilityRuleButton is not enabled after entering valid value in a textbox.");
            });
        }

        /// <summary>
        ///     Tests the various key triggers of Silver Button.
        /// </summary>
        [Test]
        public void KeyTriggersTest()
        {
            // Key-bound triggers of a button, on the same flow as BasicTest.
            WebTestRunner.RunTest((driver) =>
            {
                // The same flow id as BasicTest, started again from its first form.
                RunFlowPage mainPage = new RunFlowPage(driver, "b7bab9e8-96d7-11e7-9c78-fcaa149e83d6");

                // Same id as the data-mapping button in BasicTest. Clicking it moves to the form
                // with the key-bound button.
                SilverButton buttonWithKeyTriggers = mainPage.GetComponentByID<SilverButton>("33f6e0e5-a6d1-42e9-b5c8-eb8f12f0607a");
                // A plain click moves the flow on to the next form.
                buttonWithKeyTriggers.Click();
                // The next form's controls are looked up only after this wait.
                mainPage.WaitForFormSubmit();

                // These two textbox ids also appear in OutcomeRuleAndValidationRuleTest, which
                // reaches the same form by another path.
                SilverTextBox inputTextBox = mainPage.GetComponentByID<SilverTextBox>("227a9eb8-71a0-4aab-9e46-ef88976330e2");
                SilverTextBox outputTextBox = mainPage.GetComponentByID<SilverTextBox>("2797f69f-324e-41e9-a4a5-4c8f52203f5e");

                // Both textboxes must be present before any key is sent.
                FrameworkUnitTestAssertion.Assert(inputTextBox.IsLoaded, "Fail: TextBox as 'inputTextBox' is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(outputTextBox.IsLoaded, "Fail: TextBox as 'outputTextBox' is not loaded on the form");

                // This button carries the key triggers tested below.
                SilverButton submitButton = mainPage.GetComponentByID<SilverButton>("a8930e54-c7cd-4d99-a312-96a4d43c576f");
                // The button must be present before it takes focus.
                FrameworkUnitTestAssertion.Assert(submitButton.IsLoaded, "Fail: Silver button as 'Submit' is not loaded on the form");

                // Focus is placed on the button before each key sequence so that the key reaches
                // it.
                submitButton.SetFocus();
                // With the input textbox still empty, the "r" trigger must leave at least one
                // fatal validation on the button.
                submitButton.SendKey("r");
                // The check is for a non-zero count only, not for a given message.
                FrameworkUnitTestAssertion.Assert(submitButton.GetAllFatalValidations().Length != 0, "Submit button does not have validation after triggering R key.");

                // A valid input value lets the next trigger pass without fatal validations.
                inputTextBox.Text = "decisions";
                // Focus is placed back on the button after typing into the textbox.
                submitButton.SetFocus();
                // The "d" trigger runs with the input now filled.
                submitButton.SendKey("d");

                // No fatal validation may remain after the "d" trigger.
                FrameworkUnitTestAssertion.Assert(submitButton.GetAllFatalValidations().Length == 0, "Submit button still have validation after triggering d key.");

                // No SetFocus before this key: focus is still on the button after "d". The "f"
                // trigger moves focus to the output textbox.
                submitButton.SendKey("f");
                // The output textbox must take focus after "f".
                FrameworkUnitTestAssertion.Assert(outputTextBox.IsActiveWithWait(), "Output Textbox is not focused after triggering f key on submit button.");

                // Focus must be put back on the button, because the "f" trigger moved it to the
                // output textbox.
                submitButton.SetFocus();
                // The right-arrow trigger submits the form.
                submitButton.SendKey(OpenQA.Selenium.Keys.Right);
                // The next form is only read after this wait returns.
                mainPage.WaitForFormSubmit();

                // Same hyperlink id as on BasicTest's third form. Its caption is the proof that
                // the right-arrow trigger submitted.
                SilverEventHyperlink eventHyperLinkButton = mainPage.GetComponentByID<SilverEventHyperlink>("c6495309-4f31-456b-8093-694f65d0decc");
                // The hyperlink must be present on the new form.
                FrameworkUnitTestAssertion.Assert(eventHyperLinkButton.IsLoaded, "Fail: SilverEventHyperlinkButton as 'eventHyperlink' is not loaded on the form");

                // Waits until the hyperlink shows its caption.
                eventHyperLinkButton.AssertUntilTextMatch("Raise Event To Run DataFlow", "Form is not submitted after pressing right arrow key which triggers submit button.");
            });
        }

        /// <summary>
        ///     Tests the scenario where we have mutliple outcome rules and its associated validation
        ///     messages which will be sent to the button when the button click occurs.
        /// </summary>
        [Test]
        public void OutcomeRuleAndValidationRuleTest()
        {
            // Checks that outcome and validation messages gather on the button when it is clicked.
            WebTestRunner.RunTest((driver) =>
            {
                // Same flow id as BasicTest, started from its first form.
                RunFlowPage mainPage = new RunFlowPage(driver, "b7bab9e8-96d7-11e7-9c78-fcaa149e83d6");
                // This textbox on the first form leads to the form with the input and output
                // textboxes.
                SilverTextBox inputTextBoxOnForm1 = mainPage.GetComponentByID<SilverTextBox>("b27c9e84-6b9e-42b3-bbc7-16587f3b668f");

                //Check if text box is already on form or not becoz after this text box we are gong to another form
                FrameworkUnitTestAssertion.Assert(inputTextBoxOnForm1.IsLoaded, "Fail: TextBox is not loaded on form.");
                // No button is clicked: setting this text is followed straight by
                // WaitForFormSubmit, so the entry alone is expected to move the flow to the next
                // form.
                inputTextBoxOnForm1.Text = "fabrikamsoft";
                // The next form's controls are only looked up after this wait.
                mainPage.WaitForFormSubmit();

                // Same ids as the input and output textboxes in KeyTriggersTest.
                SilverTextBox inputTextBox = mainPage.GetComponentByID<SilverTextBox>("227a9eb8-71a0-4aab-9e46-ef88976330e2");
                SilverTextBox outputTextBox = mainPage.GetComponentByID<SilverTextBox>("2797f69f-324e-41e9-a4a5-4c8f52203f5e");

                // The button whose issues are checked below.
                SilverButton submitButton = mainPage.GetComponentByID<SilverButton>("a8930e54-c7cd-4d99-a312-96a4d43c576f");
                // The button must be present before it is clicked.
                FrameworkUnitTestAssertion.Assert(submitButton.IsLoaded, "Fail: submitButton is not loaded on form");

                // Clicking with both textboxes empty gathers every broken rule onto the button.
                submitButton.Click();

                // The issues are read once into an array, and every check below uses that
                // snapshot.
                string[] validationMsgBeforeEnteringValue = submitButton.GetAllIssues();
                // Three issues are expected: a required field, a custom rule on the output box and
                // a warning on the input box.
                FrameworkUnitTestAssertion.Assert(validationMsgBeforeEnteringValue.Length == 3, "Validation tooltip before entering any value in textbox's: Expected - 3, Getting - " + validationMsgBeforeEnteringValue.Length);
                // Contains is used here, unlike SequenceEqual in BasicTest, so the order of the
                // three messages does not matter.
                FrameworkUnitTestAssertion.Assert(validationMsgBeforeEnteringValue.Contains("'Flow: OutputValue' must be specified"), "Required validation tooltip is not present on submit button.");
                FrameworkUnitTestAssertion.Assert(validationMsgBeforeEnteringValue.Contains("Please enter valid text in output text box."), "Custom validation tooltip is not present on submit button.");
                // The third expected message, from the warning rule on the input textbox.
                FrameworkUnitTestAssertion.Assert(validationMsgBeforeEnteringValue.Contains("Please enter valid text in input text box."), "Warning validation tooltip is not present on submit button.");

                // A valid input value clears the input-box warning.
                inputTextBox.Text = "decisions";
                // The Tabout moves focus off the output textbox.
                outputTextBox.Tabout();

                // A non-empty but invalid output value clears the required-field issue but keeps
                // the custom rule.
                outputTextBox.Text = "abc";
                // Tabout moves focus off the textbox before the button's issues are read again.
                outputTextBox.Tabout();

                // Traced count: 3 issues at first, minus the input warning, minus the
                // required-field message, leaves 1.
                string[] validationMsgAfterEnteringInvalidValue = submitButton.GetAllIssues();

                // Exactly one issue must remain.
                FrameworkUnitTestAssertion.Assert(validationMsgAfterEnteringInvalidValue.Length == 1, "Number of validation tooltip after entering invalid text in output textbox: Expected - 1, Getting - " + validationMsgAfterEnteringInvalidValue.Length);
                // The one remaining issue must be the custom message for the output box.
                FrameworkUnitTestAssertion.Assert(validationMsgAfterEnteringInvalidValue.Contains("Please enter valid text in output text box."), "Custom validation tooltip is not present after entering invalid text inside output textbox.");

                // A valid output value removes the last issue.
                outputTextBox.Text = "decisions";
                // Tabout moves focus off the textbox before the issues are read.
                outputTextBox.Tabout();

                // The count must now drop from 1 to 0.
                string[] validationMsgAfterEnteringValidValue = submitButton.GetAllIssues();
                // The message reports the count that was read.
                FrameworkUnitTestAssertion.Assert(validationMsgAfterEnteringValidValue.Length == 0, "Number of validation tooltips after entering valid text in output textbox: Expected - 0, Getting - " + validationMsgAfterEnteringValidValue.Length);
            });
        }

        /// <summary>
        ///     Test Silver Button for Data Consumer.
        /// </summary>
        [Test]
        public void DataConsumerTest()
        {
            // The button caption as a data consumer of a textbox on the same form.
            WebTestRunner.RunTest((driver) =>
            {
                // A separate flow whose first form holds the caption source and whose second form
                // holds the exit button.
                RunFlowPage formWithDataConsumer = new RunFlowPage(driver, "a737c244-a2c7-11e7-9bfa-902b34cef3f9");

                // Text typed here becomes the caption of buttonDataConsumer.
                SilverTextBox buttonTextBox = formWithDataConsumer.GetComponentByID<SilverTextBox>("433a76de-e6d8-44ec-8d78-f50f30a34650");
                // Text typed here is shown as the caption of the exit button on the next form.
                SilverTextBox exitButtonTextBox = formWithDataConsumer.GetComponentByID<SilverTextBox>("89584b13-da93-485e-8254-90877ccce9c5");

                // The button whose caption comes from the textbox.
                SilverButton buttonDataConsumer = formWithDataConsumer.GetComponentByID<SilverButton>("5c894ddb-b2a8-4c96-885c-a6b69c049f5d");
                // The button must be present on load.
                FrameworkUnitTestAssertion.Assert(buttonDataConsumer.IsLoaded, "Fail: SilverButton as 'submitButton' is not loaded on the form");
                // The caption must be the empty string on load, before any source value is typed.
                FrameworkUnitTestAssertion.Assert(buttonDataConsumer.Text.Equals(""), "Fail: Expected Button Text to be empty on form load, but it has some value getting - " + buttonDataConsumer.Text);

                buttonTextBox.Text = "Submit Data";
                // The 20-second timeout covers the delay before the consumer picks up the new
                // value.
                buttonDataConsumer.AssertUntilTextMatch("Submit Data", "Fail: Expected Button Text after giving value to textbox is not matching", TimeSpan.FromSeconds(20));

                // A single space is expected to give an empty caption, not a caption of one space.
                buttonTextBox.Text = " ";
                // The expected caption here is the empty string.
                buttonDataConsumer.AssertUntilTextMatch("", "Fail: Expected Button Text to be empty after passing empty value to the textbox, but it has some value", TimeSpan.FromSeconds(20));

                // Special characters must pass through to the caption unchanged.
                buttonTextBox.Text = "@#$%^&*z()";
                // The same 20-second timeout is used.
                buttonDataConsumer.AssertUntilTextMatch("@#$%^&*z()", "Fail: Expected Button Text after giving entering Special Character to textbox is not matching ", TimeSpan.FromSeconds(20));

                // The exit caption is set before the click, because the next form takes its value
                // from this textbox.
                exitButtonTextBox.Text = "Exit Data";
                // Clicking the button submits to the next form.
                buttonDataConsumer.Click();
                // The next form is only read after this wait returns.
                formWithDataConsumer.WaitForFormSubmit();

                // This button shows the exit caption on the next form.
                SilverButton exitDataConsumerButton = formWithDataConsumer.GetComponentByID<SilverButton>("5f284792-1355-4a52-a206-fe984a01d023");
                // The button must be present on the next form.
                FrameworkUnitTestAssertion.Assert(exitDataConsumerButton.IsLoaded, "Fail: SilverButton as 'exitButton' is not loaded on the form");

                // The failure text is built once, from the caption read before the 5-second wait
                // starts.
                exitDataConsumerButton.AssertUntilTextMatch("Exit Data", "Exit Button : Expected - Exit Data and Getting - " + exitDataConsumerButton.Text, TimeSpan.FromSeconds(5));
            });
        }

        /// <summary>
        ///     Tests Display Attributes
        /// </summary>
        [Test]
        public void DisplayAttributeTest()
        {
            // Display attributes of the button: inline styles, form font, CSS class, and whether
            // they survive validation.
            WebTestRunner.RunTest((driver) =>
            {
                // Also used by TranslationTest, with a different sign-in.
                RunFlowPage formWithDisplayAttributes = new RunFlowPage(driver, "a7c1b758-96f0-11e7-9c78-fcaa149e83d6");

                // This button carries the custom inline styles.
                SilverButton buttonCss = formWithDisplayAttributes.GetComponentByID<SilverButton>("1adc8418-2b4c-4f7a-88a2-2d7d5f51e5fe");
                // The plain button, clicked later to move to the second form.
                SilverButton buttonDefault = formWithDisplayAttributes.GetComponentByID<SilverButton>("e4915ec5-d2e7-44e5-88c9-ae96e650029d");
                // This button takes its font from the form.
                SilverButton buttonCssFormFont = formWithDisplayAttributes.GetComponentByID<SilverButton>("e7a22180-eaa6-46e2-b006-ab1f7775effe");
                // This button takes its styles from a CSS class.
                SilverButton buttonCssCssCode = formWithDisplayAttributes.GetComponentByID<SilverButton>("76e83900-ffa9-45f2-9748-c36ee4e6b094");
                // The required textbox whose validation shows on buttonCss.
                SilverTextBox textBoxForCssStyle = formWithDisplayAttributes.GetComponentByID<SilverTextBox>("f895ef51-f6ae-43a0-acd0-ccef7ac42831");
                // The required textbox whose validation shows on buttonCssCssCode.
                SilverTextBox textBoxForCssCode = formWithDisplayAttributes.GetComponentByID<SilverTextBox>("da1af5af-17a6-4836-b65e-04fa6884d08b");


                // All six controls must be present before any style is read.
                FrameworkUnitTestAssertion.Assert(buttonCss.IsLoaded, "Fail: SilverButton as 'customStyleOnbutton' is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(buttonDefault.IsLoaded, "Fail: SilverButton as 'defaultButton' is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(buttonCssFormFont.IsLoaded, "Fail: SilverButton as 'customStyleUsingFormFontOnButton' is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(buttonCssCssCode.IsLoaded, "Fail: SilverButton as 'customStyleUsingCssClassOnButton' is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(textBoxForCssStyle.IsLoaded, "Fail: SilverButton as 'textBoxAsRequiredWithCustomStyleOnButton' is not loaded on the form");
                // The textbox tied to the CSS-class button must be present too.
                FrameworkUnitTestAssertion.Assert(textBoxForCssCode.IsLoaded, "Fail: SilverButton as 'textBoxAsRequiredWithCustomCSSStyleOnButton' is not loaded on the form");

                // The font family goes through HasFontFamily; all other properties go through
                // AssertButtonStyle.
                FrameworkUnitTestAssertion.Assert(buttonCss.HasFontFamily("verdana"), "Custom Style - Font-family does not match");
                // Expected values are written in computed form: colours as rgba(...) and bold as
                // "700".
                buttonCss.AssertButtonStyle("font-Size", "25px", "Custom Style - Font-size does not match");
                buttonCss.AssertButtonStyle("color", "rgba(0, 56, 96, 1)", "Custom Style - Font-color does not match");
                buttonCss.AssertButtonStyle("background-color", "rgba(146, 208, 80, 1)", "Custom Style - Background-color does not match");
                buttonCss.AssertButtonStyle("font-weight", "700", "Custom Style - Font-weight does not match");
                // The text decoration must be underline.
                buttonCss.AssertButtonStyle("text-decoration", "underline", "Custom Style - Text-decoration does not match");
                // The font style must be italic.
                buttonCss.AssertButtonStyle("font-style", "italic", "Custom Style - Font-style does not match");

                // Clicking with the required textbox empty is expected to leave the form in place
                // with validation shown.
                buttonCss.Click();
                // WaitUntilSpinnerGone is used here instead of WaitForFormSubmit, since no submit
                // is expected.
                formWithDisplayAttributes.WaitUntilSpinnerGone();

                // The required textbox must show its validation.
                FrameworkUnitTestAssertion.Assert(textBoxForCssStyle.HasValidations(), "No required validation on textbox which has required outcome scenarios as true");
                // The button must show the validation too.
                FrameworkUnitTestAssertion.Assert(buttonCss.HasValidations(), "Validation is not shown on the button which has custom styles applied on it when textbox has null value and it is required field");

                // A value in the required box clears the button's validation.
                textBoxForCssStyle.Text = "Bonjour";
                // The wait result is what is checked.
                FrameworkUnitTestAssertion.Assert(buttonCss.WaitUntilAllValidationsGone(), "Validation is still visible on the button  which has custom styles applied on it even after providing value to the required textbox");

                // The same styles are checked again to show that the validation state left them
                // unchanged once it cleared.
                FrameworkUnitTestAssertion.Assert(buttonCss.HasFontFamily("verdana"), "Custom Style - Font-family does not match after statisfying required outcome scenario");
                // Font size, checked again after validation cleared.
                buttonCss.AssertButtonStyle("font-Size", "25px", "Custom Style - Font-size does not match after statisfying required outcome scenario.");
                buttonCss.AssertButtonStyle("color", "rgba(0, 56, 96, 1)", "Custom Style - Font-color does not match after statisfying required outcome scenario");
                buttonCss.AssertButtonStyle("background-color", "rgba(146, 208, 80, 1)", "Custom Style - Background-color does not match after statisfying required outcome scenario");
                buttonCss.AssertButtonStyle("font-weight", "700", "Custom Style - Font-weight does not match after statisfying required outcome scenario");
                // Text decoration, checked again.
                buttonCss.AssertButtonStyle("text-decoration", "underline", "Custom Style - Text-decoration does not match after statisfying required outcome scenario");
                // Font style, checked again.
                buttonCss.AssertButtonStyle("font-style", "italic", "Custom Style - Font-style does not match after statisfying required outcome scenario");

                // The form-font button expects its own family, size and colours, distinct from
                // buttonCss.
                FrameworkUnitTestAssertion.Assert(buttonCssFormFont.HasFontFamily("times new roman"), "Custom Style Using Form Font On Button : Inavlid font-family is applied");
                // The size here is 14px.
                buttonCssFormFont.AssertButtonStyle("font-Size", "14px", "CustomStyleUsingFormFontOnButton font-size");
                // The font colour of the form-font button.
                buttonCssFormFont.AssertButtonStyle("color", "rgba(48, 117, 255, 1)", "CustomStyleUsingFormFontOnButton font-color");
                // The background colour of the form-font button.
                buttonCssFormFont.AssertButtonStyle("background-color", "rgba(209, 237, 255, 1)", "CustomStyleUsingFormFontOnButton background-color");
                // Font weight, in computed form.
                buttonCssFormFont.AssertButtonStyle("font-weight", "700", "CustomStyleUsingFormFontOnButton font-weight");
                // Text decoration.
                buttonCssFormFont.AssertButtonStyle("text-decoration", "underline", "CustomStyleUsingFormFontOnButton text-decoration");
                // Font style.
                buttonCssFormFont.AssertButtonStyle("font-style", "italic", "CustomStyleUsingFormFontOnButton font-style");

                // Values set through the CSS class are checked on single sides and corners, such
                // as the top-left radius and the top border, not on shorthand properties.
                buttonCssCssCode.AssertButtonStyle("background-color", "rgba(255, 192, 203, 1)", "Background-color on button via CSS does not match");
                // The top-left corner radius.
                buttonCssCssCode.AssertButtonStyle("border-top-left-radius", "9px", "Border-radius on button via CSS does not match");
                // The font colour from the class.
                buttonCssCssCode.AssertButtonStyle("color", "rgba(0, 128, 0, 1)", "Font-color on button via CSS does not match");
                // The top border width.
                buttonCssCssCode.AssertButtonStyle("border-top-width", "1px", "Border-width on button via CSS does not match");
                // The top border colour.
                buttonCssCssCode.AssertButtonStyle("border-top-color", "rgba(255, 255, 0, 1)", "Border-color on button via CSS does not match");
                // No spinner wait follows this click; the validation checks come straight after
                // it.
                buttonCssCssCode.Click();
                // The required textbox must show its validation.
                FrameworkUnitTestAssertion.Assert(textBoxForCssCode.HasValidations(), "No required validation on textbox which has required outcome scenarios as true");
                // The button must show the validation.
                FrameworkUnitTestAssertion.Assert(buttonCssCssCode.HasValidations(), "Validation is not shown on the button which has custom css styles applied on it when textbox has null value and it is required field");

                // A value in the required box clears the validation on the CSS-class button.
                textBoxForCssCode.Text = "Hola";
                // The wait result is what is checked.
                FrameworkUnitTestAssertion.Assert(buttonCssCssCode.WaitUntilAllValidationsGone(), "Validation is still visible on the button  which has custom css styles applied on it even after providing value to the required textbox");

                // The class styles are checked again after validation cleared.
                buttonCssCssCode.AssertButtonStyle("background-color", "rgba(255, 192, 203, 1)", "Background-color on button via CSS does not match after statisfying required outcome scenario");
                // Top-left corner radius, checked again.
                buttonCssCssCode.AssertButtonStyle("border-top-left-radius", "9px", "Border-radius on button via CSS does not match after statisfying required outcome scenario");
                // Font colour, checked again.
                buttonCssCssCode.AssertButtonStyle("color", "rgba(0, 128, 0, 1)", "Font-color on button via CSS does not match after statisfying required outcome scenario");
                // Top border width, checked again.
                buttonCssCssCode.AssertButtonStyle("border-top-width", "1px", "Border-width on button via CSS does not match after statisfying required outcome scenario");
                // Top border colour, checked again.
                buttonCssCssCode.AssertButtonStyle("border-top-color", "rgba(255, 255, 0, 1)", "Border-color on button via CSS does not match after statisfying required outcome scenario");

                // The default button moves the flow to the second form, where the validation comes
                // from rules instead of required fields.
                buttonDefault.Click();
                // The second form's controls are only looked up after this wait.
                formWithDisplayAttributes.WaitForFormSubmit();

                // The inline-style button on the second form.
                SilverButton buttonCssValidation = formWithDisplayAttributes.GetComponentByID<SilverButton>("3ebfa4bc-cc3f-4cd6-9a25-5e0d1f92447b");
                // The CSS-class button on the second form.
                SilverButton buttonCssValidationCSS = formWithDisplayAttributes.GetComponentByID<SilverButton>("c5477d3f-17c7-4b82-9f81-cc430d80f984");
                // The textbox whose rule drives the validation on buttonCssValidation.
                SilverTextBox textBoxForCssStyleValidation = formWithDisplayAttributes.GetComponentByID<SilverTextBox>("4593d208-135d-4114-baf0-20d8c5e704ad");
                // The textbox whose rule drives the validation on buttonCssValidationCSS.
                SilverTextBox textBoxForCssCodeValidation = formWithDisplayAttributes.GetComponentByID<SilverTextBox>("2237ed65-7644-444b-8f7d-eddebc54b4e7");

                // Clicking while the rule evaluates to false keeps the form in place.
                buttonCssValidation.Click();
                // A spinner wait, since no submit is expected.
                formWithDisplayAttributes.WaitUntilSpinnerGone();

                // The textbox must show the rule validation.
                FrameworkUnitTestAssertion.Assert(textBoxForCssStyleValidation.HasValidations(), "Validation on textbox is not displayed when rule evaluates false");
                // The button must show the rule validation.
                FrameworkUnitTestAssertion.Assert(buttonCssValidation.HasValidations(), "Validation is not shown on the button which has custom styles applied on it when rule evaluates false");

                // A value that satisfies the rule clears the button's validation.
                textBoxForCssStyleValidation.Text = "decisions";
                // The wait result is what is checked.
                FrameworkUnitTestAssertion.Assert(buttonCssValidation.WaitUntilAllValidationsGone(), "Validation is still visible on the button which has custom styles applied on it even after providing valid value to the textbox");

                // The same inline styles as on the first form are expected after the rule is
                // satisfied.
                FrameworkUnitTestAssertion.Assert(buttonCssValidation.HasFontFamily("verdana"), "Custom Style - Font-family does not match after statisfying validation rule.");
                // Font size after the rule is satisfied.
                buttonCssValidation.AssertButtonStyle("font-Size", "25px", "Custom Style - Font-size does not match after statisfying validation rule.");
                // Font colour after the rule is satisfied.
                buttonCssValidation.AssertButtonStyle("color", "rgba(0, 56, 96, 1)", "Custom Style - Font-color does not match after statisfying validation rule");
                // Background colour after the rule is satisfied.
                buttonCssValidation.AssertButtonStyle("background-color", "rgba(146, 208, 80, 1)", "Custom Style - Background-color does not match after statisfying validation rule");
                // Font weight after the rule is satisfied.
                buttonCssValidation.AssertButtonStyle("font-weight", "700", "Custom Style - Font-weight does not match after statisfying validation rule");
                // Text decoration after the rule is satisfied.
                buttonCssValidation.AssertButtonStyle("text-decoration", "underline", "Custom Style - Text-decoration does not match after statisfying validation rule");
                // Font style after the rule is satisfied.
                buttonCssValidation.AssertButtonStyle("font-style", "italic", "Custom Style - Font-style does not match after statisfying validation rule");

                // No spinner wait follows this click, as with the CSS-class button on the first
                // form.
                buttonCssValidationCSS.Click();
                // The textbox must show its validation.
                FrameworkUnitTestAssertion.Assert(textBoxForCssCodeValidation.HasValidations(), "No required validation on textbox which has required outcome scenarios as true");
                // The button must show its validation.
                FrameworkUnitTestAssertion.Assert(buttonCssValidationCSS.HasValidations(), "Validation is not shown on the button which has custom css styles applied on it when textbox has null value and it is required field");

                // Entering the value clears the button's validation.
                textBoxForCssCodeValidation.Text = "decisions";
                // The wait result is what is checked.
                FrameworkUnitTestAssertion.Assert(buttonCssValidationCSS.WaitUntilAllValidationsGone(), "Validation is still visible on the button  which has custom css styles applied on it even after providing value to the required textbox");

                // The CSS-class styles must be unchanged after the validation clears.
                buttonCssValidationCSS.AssertButtonStyle("background-color", "rgba(255, 192, 203, 1)", "Background-color on button via CSS does not match after statisfying validation rule");
                // Top-left corner radius after the validation clears.
                buttonCssValidationCSS.AssertButtonStyle("border-top-left-radius", "9px", "Border-radius on button via CSS does not match after statisfying validation rule");
                // Font colour after the validation clears.
                buttonCssValidationCSS.AssertButtonStyle("color", "rgba(0, 128, 0, 1)", "Font-color on button via CSS does not match after statisfying validation rule");
                // Top border width after the validation clears.
                buttonCssValidationCSS.AssertButtonStyle("border-top-width", "1px", "Border-width on button via CSS does not match after statisfying validation rule");
                // Top border colour after the validation clears.
                buttonCssValidationCSS.AssertButtonStyle("border-top-color", "rgba(255, 255, 0, 1)", "Border-color on button via CSS does not match after statisfying validation rule");
            });
        }

        /// <summary>
        /// Checks that a button caption is translated for one user and that another button on the
        /// same form keeps its caption.
        /// </summary>
        [Test]
        public void TranslationTest()
        {
            // One browser session for the whole check.
            WebTestRunner.RunTest((driver) =>
            {
                // The same flow id as DisplayAttributeTest, but opened with two extra string
                // arguments for the user it runs as, which select the translated captions.
                RunFlowPage buttonFormForTranslation = new RunFlowPage(driver, "a7c1b758-96f0-11e7-9c78-fcaa149e83d6", "TRANSLATION ACCOUNT", "<translation-account-password>");
                // The button whose caption is expected to be translated.
                SilverButton buttonTranslated = buttonFormForTranslation.GetComponentByID<SilverButton>("beac3df4-3322-4459-80f9-d668968fa88e");
                // The button whose caption is expected to stay as it is.
                SilverButton buttonNonTranslated = buttonFormForTranslation.GetComponentByID<SilverButton>("5b4d6b32-7f8e-4939-82e4-d02c251da2cf");

                // Both buttons must be present before their captions are read.
                FrameworkUnitTestAssertion.Assert(buttonTranslated.IsLoaded, "Fail: SilverButton as 'buttonTranslated' is not loaded on the form");
                // The second button must be present as well.
                FrameworkUnitTestAssertion.Assert(buttonNonTranslated.IsLoaded, "Fail: SilverButton as 'buttonNonTranslated' is not loaded on the form");

                // The translated button must reach the caption "knopka".
                buttonTranslated.AssertUntilTextMatch("knopka", "Fail: Control 'SilverButton' is expected to have translated text");
                // The other button must keep the caption "Button" under the same user.
                buttonNonTranslated.AssertUntilTextMatch("Button", "Fail: Control 'SilverButton' is not expected to have translated text");
            });
        }
    }
}
