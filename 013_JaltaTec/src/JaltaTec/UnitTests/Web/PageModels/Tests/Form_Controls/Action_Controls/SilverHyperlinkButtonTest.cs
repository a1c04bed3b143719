/*
 * Runs flows in a browser to check how the hyperlink button control behaves: loading, visibility,
 * key triggers, the default outcome, confirmation dialogs, validation, styling, translation and
 * outcome rules. Each test passes a delegate to WebTestRunner.RunTest, which supplies the
 * RemoteWebDriver. The delegate opens a flow by ID in a RunFlowPage and looks up controls on the
 * current form by their component IDs. It acts through the page-model wrappers (Click, SendKey,
 * Text setters, ClickToConfirm), and after an action that moves to another form it calls
 * WaitForFormSubmit before looking up controls there. The tests share no fields; each starts its
 * own flow run.
 */
using System;
using Welnotec.Components;
using OpenQA.Selenium;
using NUnit.Framework;
using System.Linq;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using TorveNor.Utilities.FrameworkUnitTests;
using TorveNor.Design.Properties;
using JaltaTec.UnitTests.Web.Extenders;
using SilverButton = JaltaTec.UnitTests.Web.PageModels.Controls.SilverButton;
using SilverTextBox = JaltaTec.UnitTests.Web.PageModels.Controls.SilverTextBox;
using SilverEventHyperlink = JaltaTec.UnitTests.Web.PageModels.Controls.SilverEventHyperlink;
using SilverHyperlinkButton = JaltaTec.UnitTests.Web.PageModels.Controls.SilverHyperlinkButton;


namespace JaltaTec.UnitTests.Web.PageModels.Tests.Form_Controls.Action_Controls
{
    /// <summary>
    /// Places the fixture in the framework's form action controls category, and NUnit runs each
    /// [Test] method on its own.
    /// </summary>
    [FrameworkUnitTestCategory("Form Controls", "Form Action Controls")]
    [TestFixture]
    public class SilverHyperlinkButtonTest : BaseUnitTest
    {
        /// <summary>
        /// Walks one flow from the first form to the second, back, and forward again through
        /// confirmation links, ending when the flow completes. Values typed on the first form are
        /// read back on the second, so the steps depend on this order.
        /// </summary>
        [Test]
        public void BasicTest()
        {
            // All the work happens inside the delegate; the driver is used only to build the
            // RunFlowPage.
            WebTestRunner.RunTest(delegate (OpenQA.Selenium.Remote.RemoteWebDriver driver)
            {
                // KeyTriggersTest opens the same flow ID, so both tests start on the same first
                // form and depend on its controls.
                RunFlowPage runFlowPage = new RunFlowPage(driver, "57d4b2e4-a846-11e7-9bfa-902b34cef3f9");

                // Component IDs are fixed in the flow's forms. If a control is re-created in the
                // designer, its ID must be updated here and wherever the same ID recurs, such as
                // this link's ID in KeyTriggersTest.
                SilverHyperlinkButton goToNextFormLink = runFlowPage.GetComponentByID<SilverHyperlinkButton>("1f785698-2fd8-43e7-b818-5d97ab4875c7");
                // Each control gets an IsLoaded check before any interaction, so a missing control
                // fails with a message naming it rather than at its first use.
                FrameworkUnitTestAssertion.Assert(goToNextFormLink.IsLoaded, "Fail: SilverHyperlinkButton as 'GoToNextFormLink' is not loaded on the form");

                SilverHyperlinkButton keyTriggerLink1 = runFlowPage.GetComponentByID<SilverHyperlinkButton>("b7d9f808-e3c3-44f0-8d91-032112a3ec02");
                SilverHyperlinkButton keyTriggerLink2 = runFlowPage.GetComponentByID<SilverHyperlinkButton>("62bd0e38-f858-4484-8dfe-90c4580d91bf");
                FrameworkUnitTestAssertion.Assert(keyTriggerLink1.IsLoaded, "Fail: SilverHyperlinkButton as 'KeyTriggerLink1' is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(keyTriggerLink2.IsLoaded, "Fail: SilverHyperlinkButton as 'KeyTriggerLink2' is not loaded on the form");

                SilverHyperlinkButton linkAsDefaultOutcome = runFlowPage.GetComponentByID<SilverHyperlinkButton>("a4b4ee9e-93ed-45b4-ae9b-db7381f15c1d");
                FrameworkUnitTestAssertion.Assert(linkAsDefaultOutcome.IsLoaded, "Fail: SilverHyperlinkButton as 'linkAsDefaultOutcome' is not loaded on the form");

                // Only goToNextFormLink is checked for semantic markup.
                FrameworkUnitTestAssertion.Assert(goToNextFormLink.IsSemantic(), "Fail: SilverHyperlinkButton is not semantic control.");

                // These three text boxes hold the confirmation message and the Yes and No captions
                // that reappear on the second form's data-mapping link.
                SilverTextBox textBoxForConfirmationMesage = runFlowPage.GetComponentByID<SilverTextBox>("bfb5805f-3df1-4a34-acd7-a10ee3b5cc8d");
                SilverTextBox textBoxForYesButton = runFlowPage.GetComponentByID<SilverTextBox>("6a62d208-e4a4-4204-9bd8-0903b3f00709");
                SilverTextBox textBoxForNoButton = runFlowPage.GetComponentByID<SilverTextBox>("0195a4ab-1566-4893-9232-6076c1c778e1");
                FrameworkUnitTestAssertion.Assert(textBoxForConfirmationMesage.IsLoaded, "Fail: SilverTextBox as 'textBoxForConfirmationMesage' is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(textBoxForYesButton.IsLoaded, "Fail: SilverTextBox as 'textBoxForYesButton' is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(textBoxForNoButton.IsLoaded, "Fail: SilverTextBox as 'textBoxForNoButton' is not loaded on the form");

                FrameworkUnitTestAssertion.Assert(goToNextFormLink.IsVisible(), "Go to next form link is not visible on basic test flow.");
                FrameworkUnitTestAssertion.Assert(keyTriggerLink1.IsVisible(), "Key Trigger Link 1 is not visible on basic test flow.");
                FrameworkUnitTestAssertion.Assert(keyTriggerLink2.IsVisible(), "Key Trigger Link 2 is not visible on basic test flow.");
                FrameworkUnitTestAssertion.Assert(linkAsDefaultOutcome.IsVisible(), "Link as Default Outcome is not visible on basic test flow.");

                // The help message is compared with the shared constant in WebTestConstants, and
                // only keyTriggerLink1 is checked.
                FrameworkUnitTestAssertion.Assert(keyTriggerLink1.HelpMessage == WebTestConstants.HelpMessage, $"Fail: Help message does not matched. Expected '{WebTestConstants.HelpMessage}' and actual is '{keyTriggerLink1.HelpMessage}'");

                //As we have set validations on text boxes so enter will not trigger Default outcome
                textBoxForConfirmationMesage.SendKey(Keys.Enter);
                // Two issues are expected: the required-value message from the empty Yes box and
                // the custom rule on the empty confirmation box. The No box adds none.
                // GetAllIssues is called again for the failure text, so the count shown there
                // comes from a second read.
                FrameworkUnitTestAssertion.Assert(linkAsDefaultOutcome.GetAllIssues().Length == 2, $"Fail: After triggering \'Default Outcome\', Validation count on linkAsDefaultOutcome is not matching. Expected \'2\', but Getting \'{linkAsDefaultOutcome.GetAllIssues().Length}\'");
                // Order matters: SequenceEqual compares element by element, so the required
                // message must come first and the rule message second, as the link reports them.
                string[] issueMessagesToMatch = {
                    "'TextBoxYes' must be specified",
                    "Validation Rule Broken : Confirmation Message Textbox Can not be empty."
                };
                // If the link lists its issues in a different order, this check fails even though
                // the count check above passes.
                FrameworkUnitTestAssertion.Assert(linkAsDefaultOutcome.GetAllIssues().SequenceEqual(issueMessagesToMatch), $"Fail: After triggering \'Default Outcome\', Validation Text is not matching on linkAsDefaultOutcome. Expected {string.Join(",", issueMessagesToMatch)} but getting {string.Join(",", linkAsDefaultOutcome.GetAllIssues())}");
                // HasRequiredValidation takes the field name, here TextBoxYes, and is expected to
                // match the first message in the array.
                FrameworkUnitTestAssertion.Assert(textBoxForYesButton.HasRequiredValidation("TextBoxYes"), $"Fail: After triggering \'Default Outcome\', required validation with correct text is not shown on textBoxForYesButton. Expected '{issueMessagesToMatch.First()}' but getting '{textBoxForYesButton.GetAllIssues()}'");
                // Last() picks the custom rule message, which belongs to the confirmation text
                // box.
                FrameworkUnitTestAssertion.Assert(textBoxForConfirmationMesage.HasValidationWithMessage(issueMessagesToMatch.Last()), $"Fail: After triggering \'Default Outcome\', Validation with correct text is not shown on textBoxForConfirmationMesage. Expected '{issueMessagesToMatch.Last()}' but getting '{textBoxForConfirmationMesage.GetAllIssues()}'");

                //Entering valid value in required textBox's. and same required validations are disappering from each TextBox's. after that pressing Enter triggers default outcome.
                textBoxForConfirmationMesage.Text = "Confirmation Message Text From First Form";
                // Enter is sent from the Yes box while it is still empty, so the default outcome
                // stays blocked. The confirmation box now has text, so its rule should clear, and
                // the next assertion waits for that.
                textBoxForYesButton.SendKey(Keys.Enter);

                //Pressing Enter key after entering valid value. At this time we can check that validations are not shown from required textboxs'.
                FrameworkUnitTestAssertion.Assert(textBoxForConfirmationMesage.WaitUntilAllValidationsGone(), "Fail: Value is passed to textBoxForConfirmationMesage and enter is pressed to trigger default outcome, then also validation is shown.");
                // The texts set here, just above and just below become the confirmation message
                // and the Yes and No captions of the second form's data-mapping link. They must
                // stay the same as the strings checked later in that link's ClickToConfirm and
                // GetMessage calls.
                textBoxForYesButton.Text = "Yes From Data Mapping";
                // The wait is needed because the required-value issue leaves only after the text
                // change has been processed.
                FrameworkUnitTestAssertion.Assert(textBoxForYesButton.WaitUntilAllValidationsGone(), "Fail: Value is passed to textBoxForYesButton then also validation is shown.");
                //As all Validations are getting removed after entering valid value. so the last remaining validation will be Broken Validation rule from link as default outcome.
                FrameworkUnitTestAssertion.Assert(linkAsDefaultOutcome.WaitUntilAllValidationsGone(), "Fail:Value is passed to required TextBox and TextBox with validation then also validation is shown on linkAsDefaultOutcome. ");
                // The No box has no validation, so its value matters only for the data mapping; it
                // is set after the link's issues are gone.
                textBoxForNoButton.Text = "No From Data Mapping";

                // The click moves to the second form. WaitForFormSubmit must finish before any
                // second-form control is looked up.
                goToNextFormLink.Click();
                runFlowPage.WaitForFormSubmit();
                // This previous-form link ID is looked up again after the confirmation navigation
                // further down and in KeyTriggersTest.
                SilverHyperlinkButton goToPreviousLink = runFlowPage.GetComponentByID<SilverHyperlinkButton>("c0cf30ee-7d48-435c-b608-01c3cdac486c");
                FrameworkUnitTestAssertion.Assert(goToPreviousLink.IsLoaded, "Fail: SilverHyperlinkButton as 'GoToPrevioustFormLink' is not loaded on the form");
                SilverHyperlinkButton closeFormLink = runFlowPage.GetComponentByID<SilverHyperlinkButton>("4ca668f4-f35b-43fc-879e-6f16272cb033");
                FrameworkUnitTestAssertion.Assert(closeFormLink.IsLoaded, "Fail: SilverHyperlinkButton as 'CloseFormLink' is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(goToPreviousLink.IsVisible(), "Go To Previous Form Link is not visible on basic test flow.");
                FrameworkUnitTestAssertion.Assert(closeFormLink.IsVisible(), "Close Form Link is not visible on basic test flow.");
                // Goes back to the first form, which tests the previous-form outcome before the
                // confirmation path is tried.
                goToPreviousLink.Click();
                runFlowPage.WaitForFormSubmit();
                // After the round trip the link is looked up again on the first form instead of
                // reusing the wrapper from before the navigation.
                goToNextFormLink = runFlowPage.GetComponentByID<SilverHyperlinkButton>("1f785698-2fd8-43e7-b818-5d97ab4875c7");
                FrameworkUnitTestAssertion.Assert(goToNextFormLink.IsLoaded, "Fail: SilverHyperlinkButton as 'GoToNextFormLink' is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(goToNextFormLink.IsVisible(), "Go to next form link is not visible on basic test flow after coming back to first form again.");

                // This link asks for confirmation before moving to the second form.
                SilverHyperlinkButton goToNextFormLinkWithConfirmation = runFlowPage.GetComponentByID<SilverHyperlinkButton>("9e39250c-7953-4b9d-91ce-5490fe489d12");
                FrameworkUnitTestAssertion.Assert(goToNextFormLinkWithConfirmation.IsLoaded, "Fail: SilverHyperlinkButton as 'GoToNextFormLinkWithConfirmation' is not loaded on the form");

                // The caption must match exactly, punctuation included. In the C# literal, \"
                // stands for a plain quote and \\ for a single backslash, so the text on screen
                // holds those single characters.
                goToNextFormLinkWithConfirmation.AssertUntilTextMatch("Go to Next Form With Confirmation \"`~!@#$%^&*(\")_+=-`{12}][\\|;:/?.'>,</*-+.~!@#$%^&*(\")_+=-`{0O}][\\|;:/?.'>,</*-+.", "Fail: Given text with special character is not displayed on link button.");
                // ClickToConfirm takes the Yes and No captions the dialog should show and returns
                // the dialog. This link uses the captions Yes and No.
                ConfirmDialog YesNoDialog = goToNextFormLinkWithConfirmation.ClickToConfirm("Yes", "No");
                // Yes lets the link's outcome go ahead, so the second form loads again.
                YesNoDialog.ClickYes();
                runFlowPage.WaitForFormSubmit();
                goToPreviousLink = runFlowPage.GetComponentByID<SilverHyperlinkButton>("c0cf30ee-7d48-435c-b608-01c3cdac486c");
                // Finding the previous link is what shows that the confirmed navigation reached
                // the second form.
                FrameworkUnitTestAssertion.Assert(goToPreviousLink.IsLoaded, "Go To Previous Form Link is not visible on the second from after navigating to next form via button which ask for confirmation.");

                // Each of these four links takes its confirmation text from a different source:
                // the control's own setting, a data name, values mapped from the first form, and
                // the output of a data flow.
                SilverHyperlinkButton hyperLinkWithConfirmationTextFromControlLevel = runFlowPage.GetComponentByID<SilverHyperlinkButton>("008e774e-2f9f-4643-8980-c25678ae14f9");
                SilverHyperlinkButton hyperLinkWithConfirmationTextFromDataName = runFlowPage.GetComponentByID<SilverHyperlinkButton>("f0769021-abc0-4583-b075-83760fe68321");
                SilverHyperlinkButton hyperLinkWithConfirmationTextFromDataMapping = runFlowPage.GetComponentByID<SilverHyperlinkButton>("87d43623-6550-4b53-af28-c74bd070dc84");
                SilverHyperlinkButton hyperLinkWithConfirmationTextFromDataFlow = runFlowPage.GetComponentByID<SilverHyperlinkButton>("c2f1d941-35ae-4678-8ac9-1af26afc4e10");
                FrameworkUnitTestAssertion.Assert(hyperLinkWithConfirmationTextFromControlLevel.IsLoaded, "Fail: SilverHyperlinkButton as 'hyperLinkWithConfirmationTextFromControlLevel' is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(hyperLinkWithConfirmationTextFromDataName.IsLoaded, "Fail: SilverHyperlinkButton as 'hyperLinkWithConfirmationTextFromDataName' is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(hyperLinkWithConfirmationTextFromDataMapping.IsLoaded, "Fail: SilverHyperlinkButton as 'hyperLinkWithConfirmationTextFromDataMapping' is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(hyperLinkWithConfirmationTextFromDataFlow.IsLoaded, "Fail: SilverHyperlinkButton as 'hyperLinkWithConfirmationTextFromDataFlow' is not loaded on the form");


                // These boxes supply the input to the data flow that the event hyperlink runs.
                // Their values reach the last confirmation link only after that flow has run.
                SilverTextBox textBoxForDataFlowInputMesage = runFlowPage.GetComponentByID<SilverTextBox>("ba601a88-bf10-4943-acec-b6b612ab622d");
                SilverTextBox textBoxForDataFlowInputYes = runFlowPage.GetComponentByID<SilverTextBox>("47906a9c-1a6c-4a99-85b5-fcf0f2055fa8");
                SilverTextBox textBoxForDataFlowInputNo = runFlowPage.GetComponentByID<SilverTextBox>("b6622cc8-8976-4944-919d-c7343fc3582e");
                FrameworkUnitTestAssertion.Assert(textBoxForDataFlowInputMesage.IsLoaded, "Fail: SilverTextBox as 'textBoxForDataFlowInputMesage' is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(textBoxForDataFlowInputYes.IsLoaded, "Fail: SilverTextBox as 'textBoxForDataFlowInputYes' is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(textBoxForDataFlowInputNo.IsLoaded, "Fail: SilverTextBox as 'textBoxForDataFlowInputNo' is not loaded on the form");

                SilverEventHyperlink eventHyperlinkToRunDataFlow = runFlowPage.GetComponentByID<SilverEventHyperlink>("d5fa7e83-f0e7-4c3f-ad2d-534820a023ec");
                FrameworkUnitTestAssertion.Assert(eventHyperlinkToRunDataFlow.IsLoaded, "Fail: SilverEventHyperlink as 'eventHyperlinkToRunDataFlow' is not loaded on the form");

                // The same steps repeat for the first three links: open the dialog with the
                // expected captions, check the message, press No, check that focus returned to the
                // same link, then tab out and check where focus goes.
                YesNoDialog = hyperLinkWithConfirmationTextFromControlLevel.ClickToConfirm("TestingYesButton", "TestingNoButton");
                FrameworkUnitTestAssertion.Assert(YesNoDialog.GetMessage().Equals("Testing Confirmation Dialog Text From DataName"), "Fail: Confirmation Message given from Control level is not matching.");
                YesNoDialog.ClickNo();
                // Pressing No must cancel the outcome and give focus back to the link; if focus is
                // lost, the Tabout check that follows fails as well.
                FrameworkUnitTestAssertion.Assert(hyperLinkWithConfirmationTextFromControlLevel.IsActive(), "Fail: After clicking on NoButton of confirmation dialog, same hyperLink is not focused.");
                hyperLinkWithConfirmationTextFromControlLevel.Tabout();
                // The tab checks form one chain: the data-mapping link, then the data-name link,
                // then the control-level link, then the event hyperlink. Reordering the form's tab
                // order breaks these checks.
                FrameworkUnitTestAssertion.Assert(eventHyperlinkToRunDataFlow.IsActive(), "Fail: After tabbing out from hyperLinkWithConfirmationTextFromControlLevel, eventHyperlinkToRunDataFlow is not focused.");

                YesNoDialog = hyperLinkWithConfirmationTextFromDataName.ClickToConfirm("TextForYesButtonFromDataName", "TextForNoButtonFromDataName");
                FrameworkUnitTestAssertion.Assert(YesNoDialog.GetMessage().Equals("Confirmation Message From DataName"), "Fail: Confirmation Message given From DataName from Flow is not matching.");
                YesNoDialog.ClickNo();
                FrameworkUnitTestAssertion.Assert(hyperLinkWithConfirmationTextFromDataName.IsActive(), "Fail: After clicking on NoButton of confirmation dialog, same hyperLink is not focused.");
                hyperLinkWithConfirmationTextFromDataName.Tabout();
                FrameworkUnitTestAssertion.Assert(hyperLinkWithConfirmationTextFromControlLevel.IsActive(), "Fail: After tabing out from hyperLinkWithConfirmationTextFromDataName, hyperLinkWithConfirmationTextFromControlLevel is not focused.");


                // These captions and the message are the values typed on the first form before
                // navigating, carried over by data mapping.
                YesNoDialog = hyperLinkWithConfirmationTextFromDataMapping.ClickToConfirm("Yes From Data Mapping", "No From Data Mapping");
                FrameworkUnitTestAssertion.Assert(YesNoDialog.GetMessage().Equals("Confirmation Message Text From First Form"), "Fail: Confirmation Message given From Mapping from First Form is not matching.");
                YesNoDialog.ClickNo();
                FrameworkUnitTestAssertion.Assert(hyperLinkWithConfirmationTextFromDataMapping.IsActive(), "Fail: After clicking on NoButton of confirmation dialog, same hyperLink is not focused.");
                hyperLinkWithConfirmationTextFromDataMapping.Tabout();
                FrameworkUnitTestAssertion.Assert(hyperLinkWithConfirmationTextFromDataName.IsActive(), "Fail: After tabing out from hyperLinkWithConfirmationTextFromDataMapping, hyperLinkWithConfirmationTextFromDataName is not focused.");

                // Setting these boxes alone does not change the dialog; the data flow has to run
                // first.
                textBoxForDataFlowInputMesage.Text = "Message From DataFlow";
                textBoxForDataFlowInputYes.Text = "Yes From Data Flow";
                textBoxForDataFlowInputNo.Text = "No From Data Flow";

                // Before the data flow has run, the dialog shows an empty message and the captions
                // Yes and No.
                YesNoDialog = hyperLinkWithConfirmationTextFromDataFlow.ClickToConfirm("Yes", "No");
                FrameworkUnitTestAssertion.Assert(YesNoDialog.GetMessage().Equals(""), "Fail: Confirmation Message given From DataName from Flow is not matching.");
                YesNoDialog.ClickNo();
                // The test waits for the spinner before checking that the dialog closed, since
                // pressing No may still be processing.
                YesNoDialog.WaitUntilSpinnerGone();
                FrameworkUnitTestAssertion.Assert(YesNoDialog.IsDialogClosed(), "Fail: Confirm dialog does not gets closed after clicking on the 'No' button.");

                // Running the data flow with the three values set above changes the next dialog's
                // message and captions to those values.
                eventHyperlinkToRunDataFlow.Click();
                YesNoDialog = hyperLinkWithConfirmationTextFromDataFlow.ClickToConfirm("Yes From Data Flow", "No From Data Flow");
                FrameworkUnitTestAssertion.Assert(YesNoDialog.GetMessage().Equals("Message From DataFlow"), "Fail: Confirmation Message given From DataFlow is not matching.");
                // Yes on this link ends the flow instead of moving to another form.
                YesNoDialog.ClickYes();

                runFlowPage.WaitForFormSubmit();
                // The completion dialog is read from the same page after the submit has finished.
                FlowCompleteDialog flowCompleteDialog = new FlowCompleteDialog(runFlowPage);
                FrameworkUnitTestAssertion.Assert(flowCompleteDialog.Message == "Flow Completed", $"After clicking on YesButton of Confirmation Dialog, Flow complete message does not matched. Expected 'Flow Completed' and actual is '{flowCompleteDialog.Message}'");
            });
        }

        /// <summary>
        /// Uses the same flow as BasicTest and checks that a key pressed while a link has focus
        /// fires that link's key trigger, and that a rule can block the trigger.
        /// </summary>
        [Test]
        public void KeyTriggersTest()
        {
            WebTestRunner.RunTest(delegate (OpenQA.Selenium.Remote.RemoteWebDriver driver)
            {
                RunFlowPage runFlowPage = new RunFlowPage(driver, "57d4b2e4-a846-11e7-9bfa-902b34cef3f9");

                SilverHyperlinkButton keyTriggerLink1 = runFlowPage.GetComponentByID<SilverHyperlinkButton>("b7d9f808-e3c3-44f0-8d91-032112a3ec02");
                SilverHyperlinkButton keyTriggerLink2 = runFlowPage.GetComponentByID<SilverHyperlinkButton>("62bd0e38-f858-4484-8dfe-90c4580d91bf");
                FrameworkUnitTestAssertion.Assert(keyTriggerLink1.IsLoaded, "Fail: SilverHyperlinkButton as 'KeyTriggerLink1' is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(keyTriggerLink2.IsLoaded, "Fail: SilverHyperlinkButton as 'KeyTriggerLink2' is not loaded on the form");

                SilverHyperlinkButton goToNextFormLink = runFlowPage.GetComponentByID<SilverHyperlinkButton>("1f785698-2fd8-43e7-b818-5d97ab4875c7");
                FrameworkUnitTestAssertion.Assert(goToNextFormLink.IsLoaded, "Fail: SilverHyperlinkButton as 'goToNextFormLink' is not loaded on the form");

                // textBox1 decides whether keyTriggerLink2's trigger is allowed. textBox2 gets
                // only the IsLoaded check.
                SilverTextBox textBox1 = runFlowPage.GetComponentByID<SilverTextBox>("de945976-1ebe-499f-83a1-ba397e118c3d");
                SilverTextBox textBox2 = runFlowPage.GetComponentByID<SilverTextBox>("a2bd9a50-9941-41a4-9cea-31a63e9a4428");
                FrameworkUnitTestAssertion.Assert(textBox1.IsLoaded, "Fail: SilverTextBox as 'textBox1' is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(textBox2.IsLoaded, "Fail: SilverTextBox as 'textBox2' is not loaded on the form");

                //Trigger with letter 'F'
                keyTriggerLink1.SetFocus();
                // Pressing 'f' on link 1 is expected to move focus to goToNextFormLink.
                // IsActiveWithWait allows for the focus change landing after the key press.
                keyTriggerLink1.SendKey("f");
                FrameworkUnitTestAssertion.Assert(goToNextFormLink.IsActiveWithWait(), "Go To Next Form Link is not focused after triggering 'F' key on Key Trigger Link 1.");

                //Trigger which does not allow letter 'R' to trigger link
                keyTriggerLink2.SetFocus();
                // With textBox1 still empty, pressing 'r' on link 2 should leave at least one
                // fatal validation instead of firing the trigger.
                keyTriggerLink2.SendKey("r");
                FrameworkUnitTestAssertion.Assert((keyTriggerLink2.GetAllFatalValidations().Length != 0), "Key Trigger Link 2 does not have validation after pressing 'R' key.");
                // Filling textBox1 with the value the rule accepts removes the block. Focus is set
                // on the link again so that the next key goes to the link and not to the text box.
                textBox1.Text = "decisions";
                keyTriggerLink2.SetFocus();
                keyTriggerLink2.SendKey("d");
                // After 'd', no fatal validations should remain on link 2.
                FrameworkUnitTestAssertion.Assert((keyTriggerLink2.GetAllFatalValidations().Length == 0), "Key Trigger Link 2 still having validation after pressing 'D' key.");
                keyTriggerLink1.SetFocus();
                // Pressing 't' on link 1 is expected to move to the second form. The test only
                // checks that the second form's previous link, with the same ID as in BasicTest,
                // can be found; no WaitForFormSubmit comes before the lookup.
                keyTriggerLink1.SendKey("t");
                SilverHyperlinkButton goToPreviousLink = runFlowPage.GetComponentByID<SilverHyperlinkButton>("c0cf30ee-7d48-435c-b608-01c3cdac486c");
                FrameworkUnitTestAssertion.Assert(goToPreviousLink.IsLoaded, "Fail: SilverHyperlinkButton as 'goToPreviousLink' is not loaded on the form");
            });
        }

        /// <summary>
        /// Uses its own flow to check that rules driven by text boxes show and enable two links
        /// that start hidden and disabled, and that mapped flow data does the same on the next
        /// form.
        /// </summary>
        [Test]
        public void VisibilityRuleTest()
        {
            WebTestRunner.RunTest(delegate (OpenQA.Selenium.Remote.RemoteWebDriver driver)
            {
                RunFlowPage runFlowPage = new RunFlowPage(driver, "ff517f6b-a84b-11e7-9bfa-902b34cef3f9");

                // These two links get no IsLoaded check; the hidden and disabled checks below are
                // their first use.
                SilverHyperlinkButton visibilityLink1 = runFlowPage.GetComponentByID<SilverHyperlinkButton>("854d4070-e0c5-4531-aac2-652fca747e2b");
                SilverHyperlinkButton visibilityLink2 = runFlowPage.GetComponentByID<SilverHyperlinkButton>("a4ef25ae-3e7a-47aa-a176-06536604670c");

                SilverTextBox textBoxToRunVisibilityRuleForLink1 = runFlowPage.GetComponentByID<SilverTextBox>("4e1114d5-bc99-45da-8e81-261fc901e329");
                SilverTextBox textBoxToRunVisibilityRuleForLink2 = runFlowPage.GetComponentByID<SilverTextBox>("07d00f92-d3b8-47e9-b9bf-6cbfa72c4a3b");
                FrameworkUnitTestAssertion.Assert(textBoxToRunVisibilityRuleForLink1.IsLoaded, "Fail: SilverTextBox as 'textBoxToRunVisibilityRuleForLink1' is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(textBoxToRunVisibilityRuleForLink2.IsLoaded, "Fail: SilverTextBox as 'textBoxToRunVisibilityRuleForLink2' is not loaded on the form");

                //Before running flow isvisible and isenabled property is checked. Visible property for silverhyperlink is set as false and Initailly visible to false, So, these should be false at beginning.
                FrameworkUnitTestAssertion.Assert(visibilityLink1.IsHiddenWithWait(), "Visibility Link 1 is visible when InitiallyVisible is set to false.");
                // The WithWait variants poll for the expected state rather than reading it once.
                FrameworkUnitTestAssertion.Assert(visibilityLink1.IsDisabledWithWait(), "Visibility Link 1 is enabled when InitiallyEnabled is set to false.");
                FrameworkUnitTestAssertion.Assert(visibilityLink2.IsHiddenWithWait(), "Visibility Link 2 is visible when InitiallyVisible is set to false.");
                FrameworkUnitTestAssertion.Assert(visibilityLink2.IsDisabledWithWait(), "Visibility Link 2 is enabled when InitiallyEnabled is set to false.");

                // Each box drives the rule for one link, and the values typed are the ones its
                // rule accepts. A different value would leave that link hidden and disabled.
                textBoxToRunVisibilityRuleForLink1.Text = "waveinfotech";
                textBoxToRunVisibilityRuleForLink2.Text = "decisions";

                //After entering valid value visibility rule is getting triggered and small delay is applied while making component visisble
                FrameworkUnitTestAssertion.Assert(visibilityLink1.IsVisibleWithWait(), "Visibility Link 1 is not visible after entering valid value inside TextBox To Run Visibility Rule For Link1.");
                FrameworkUnitTestAssertion.Assert(visibilityLink1.IsEnabledWithWait(), "Visibility Link 1 is not enabled after entering valid value inside TextBox To Run Visibility Rule For Link1.");
                FrameworkUnitTestAssertion.Assert(visibilityLink2.IsVisibleWithWait(), "Visibility Link 2 is not visible after entering valid value inside TextBox To Run Visibility Rule For Link2.");
                FrameworkUnitTestAssertion.Assert(visibilityLink2.IsEnabledWithWait(), "Visibility Link 2 is not enabled after entering valid value inside TextBox To Run Visibility Rule For Link2.");

                // Link 1 must be visible and enabled for this click to work, and the click moves
                // to the second form.
                visibilityLink1.Click();
                runFlowPage.WaitForFormSubmit();
                // On the second form this link's initial visible and enabled state comes from flow
                // data mapped from the first form, not from fixed settings.
                SilverHyperlinkButton linkToTestVisibleFromFlowData = runFlowPage.GetComponentByID<SilverHyperlinkButton>("01036800-c453-4339-9ca0-19f6a3c672c0");
                FrameworkUnitTestAssertion.Assert(linkToTestVisibleFromFlowData.IsVisibleWithWait(), "Link To Test Visible And Enable From Flow Data is not visible when Initially Visible from flow data value is mapped as true from previous form.");
                FrameworkUnitTestAssertion.Assert(linkToTestVisibleFromFlowData.IsEnabledWithWait(), "Link To Test Visible And Enable From Flow Data is not enabled when Initially Enabled from flow data value is mapped as true from previous form.");
            });
        }

        /// <summary>
        /// Uses its own flow to check that validation rules block link outcomes and report messages
        /// on the link. The issue count falls from 3 to 1 to 0 as the inputs are corrected.
        /// </summary>
        [Test]
        public void ValidationRuleTest()
        {
            WebTestRunner.RunTest(delegate (OpenQA.Selenium.Remote.RemoteWebDriver driver)
            {
                RunFlowPage runFlowPage = new RunFlowPage(driver, "a3161d8c-a8e2-11e7-9bfa-902b34cef3f9");

                SilverHyperlinkButton submitLink = runFlowPage.GetComponentByID<SilverHyperlinkButton>("cea67711-6a83-439b-b699-e37445b60df7");
                FrameworkUnitTestAssertion.Assert(submitLink.IsLoaded, "Fail: SilverHyperlinkButton as 'submitLink' is not loaded on the form");

                SilverTextBox inputTextBox = runFlowPage.GetComponentByID<SilverTextBox>("243d598a-b2d9-4ffb-afff-bb2bcc3621f9");
                SilverTextBox outputTextBox = runFlowPage.GetComponentByID<SilverTextBox>("d1d2c102-09f5-48cc-9dfc-1fc67ca984cf");
                FrameworkUnitTestAssertion.Assert(inputTextBox.IsLoaded, "Fail: SilverTextBox as 'inputTextBox' is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(outputTextBox.IsLoaded, "Fail: SilverTextBox as 'outputTextBox' is not loaded on the form");

                //Submit is not allowed as custom rule is written that text inside outputTextBox can not be blank
                submitLink.Click();
                // Three issues are expected while both boxes are empty. Two are checked by text:
                // the custom rule on the output box and the warning asking for a particular input
                // value. The third is counted but its text is not checked.
                string[] issues = submitLink.GetAllIssues();
                FrameworkUnitTestAssertion.Assert(issues.Length == 3, $"Validations on submit link before entering any value in TextBox's: Expected - 3, Getting - {issues.Length}");
                FrameworkUnitTestAssertion.Assert(submitLink.HasValidationWithMessage("Please enter valid text inside output textbox"), "Custom validation tool-tip is not present on submit link.");
                // This warning is the one satisfied by the value typed into the input box below.
                FrameworkUnitTestAssertion.Assert(submitLink.HasValidationWithMessage("Please enter \'decisions\' to avoid warning"), "Warning validation tool-tip is not present on submit link.");

                inputTextBox.Text = "decisions";
                outputTextBox.Text = "abc";
                // With the input box holding the expected value, the warning and the unnamed issue
                // go away. "abc" still fails the custom rule, so exactly one issue is left.
                string[] _issues = submitLink.GetAllIssues();
                FrameworkUnitTestAssertion.Assert((_issues.Length == 1), $"Number of validation tooltip on submit link after entering invalid text in output TextBox: Expected - 1, Getting - {_issues.Length}");
                FrameworkUnitTestAssertion.Assert(submitLink.HasValidationWithMessage("Please enter valid text inside output textbox"), "Custom validation tool-tip is not present on submit link after entering invalid text inside output textbox.");

                outputTextBox.Text = "waveinfotech";
                // Polls because the custom rule is re-checked only after the output text changes.
                FrameworkUnitTestAssertion.Assert(submitLink.WaitUntilAllValidationsGone(), "Validations are still present on submit link after entering valid value inside output and input TextBox's.");

                // This second click goes through now that no issues are left, moving to the second
                // form.
                submitLink.Click();
                runFlowPage.WaitForFormSubmit();

                SilverHyperlinkButton exitLink = runFlowPage.GetComponentByID<SilverHyperlinkButton>("081debe0-25fb-48a8-9128-1b91fbbdcfc5");
                SilverHyperlinkButton previousLink = runFlowPage.GetComponentByID<SilverHyperlinkButton>("e1c1791b-41bf-41d9-af0b-271d1f60c5cb");
                FrameworkUnitTestAssertion.Assert(exitLink.IsLoaded, "Fail: SilverHyperlinkButton as 'exitLink' is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(previousLink.IsLoaded, "Fail: SilverHyperlinkButton as 'previousLink' is not loaded on the form");

                // This box drives the warning rule shown on previousLink.
                SilverTextBox silverTextBox = runFlowPage.GetComponentByID<SilverTextBox>("a2a7790e-532f-46dc-b9e4-7ea1de9daddd");
                FrameworkUnitTestAssertion.Assert(silverTextBox.IsLoaded, "Fail: SilverTextBox is not loaded on the form");

                //Exit link validation is applied as text inside outputTextBox is not valid. Hence required validation is shown on exit link after clicking on it.
                exitLink.Click();
                // Exactly one fatal validation is expected after the click. If the rule produced
                // more, this check would fail even though the message implies none were present.
                string[] requiredValidations = exitLink.GetAllFatalValidations();
                FrameworkUnitTestAssertion.Assert((requiredValidations.Length == 1), "No required validation present on exit link after clicking on it.");

                //Warning validation is shown on previous link after entering invalid text inside text box
                silverTextBox.Text = "abc";
                // Exactly one warning is expected once the text box holds "abc".
                string[] warningValidations = previousLink.GetAllWarningValidations();
                FrameworkUnitTestAssertion.Assert((warningValidations.Length == 1), "No warning validation present on previous link after entering invalid text inside text box.");
            });
        }

        /// <summary>
        /// Checks the browser's computed CSS on three links, each styled a different way:
        /// control-level settings, the form font, and a CSS class, plus underline modes on the
        /// links looked up after the first click.
        /// </summary>
        [Test]
        public void CustomStyleTest()
        {
            WebTestRunner.RunTest(delegate (OpenQA.Selenium.Remote.RemoteWebDriver driver)
            {
                RunFlowPage runFlowPage = new RunFlowPage(driver, "73ad8984-a907-11e7-9bfa-902b34cef3f9");

                SilverHyperlinkButton customStyleLink = runFlowPage.GetComponentByID<SilverHyperlinkButton>("76daac9b-90db-446d-b465-4c08de77e964");
                SilverHyperlinkButton customStyleUsingFormFontLink = runFlowPage.GetComponentByID<SilverHyperlinkButton>("d55f52de-1bef-4f46-a784-37a5573e669b");
                SilverHyperlinkButton customStyleUsingCssClassLink = runFlowPage.GetComponentByID<SilverHyperlinkButton>("676f6352-796d-4670-881b-63a8e73f355d");
                FrameworkUnitTestAssertion.Assert(customStyleLink.IsLoaded, "Fail: SilverHyperlinkButton as 'customStyleLink' is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(customStyleUsingFormFontLink.IsLoaded, "Fail: SilverHyperlinkButton as 'customStyleUsingFormFontLink' is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(customStyleUsingCssClassLink.IsLoaded, "Fail: SilverHyperlinkButton as 'customStyleUsingCssClassLink' is not loaded on the form");

                //Here we are passing only first font to check
                FrameworkUnitTestAssertion.Assert(customStyleLink.HasFontFamily("georgia"), "Custom Style Link : font-family is not properly applied.");
                // Expected values use the browser's computed form: sizes in px, weight as a number
                // such as 700, and colours as rgba(r, g, b, a). Writing "bold" or a hex colour
                // would not match.
                customStyleLink.AssertButtonStyle("font-Size", "14px", "Custom Style Link font-size");
                customStyleLink.AssertButtonStyle("color", "rgba(55, 4, 124, 1)", "Custom Style Link font-color");
                customStyleLink.AssertButtonStyle("font-weight", "700", "Custom Style Link font-weight");
                customStyleLink.AssertButtonStyle("text-decoration", "underline", "Custom Style Link text-decoration");
                customStyleLink.AssertButtonStyle("font-style", "italic", "Custom Style Link font-style");

                //Here we are passing only first font to check
                FrameworkUnitTestAssertion.Assert(customStyleUsingFormFontLink.HasFontFamily("arial black"), "Custom Style using form font link : font-family is not properly applied");
                customStyleUsingFormFontLink.AssertButtonStyle("font-Size", "15px", "Custom style using form font link font-size");
                customStyleUsingFormFontLink.AssertButtonStyle("font-weight", "700", "Custom style using form font link font-weight");
                customStyleUsingFormFontLink.AssertButtonStyle("text-decoration", "underline", "Custom style using form font link text-decoration");
                customStyleUsingFormFontLink.AssertButtonStyle("font-style", "italic", "Custom style using form font link font-style");

                // For the CSS-class link, border width, style and colour are checked on the top
                // side only.
                customStyleUsingCssClassLink.AssertButtonStyle("font-Size", "18px", "Custom style using css class link font-size");
                customStyleUsingCssClassLink.AssertButtonStyle("font-weight", "700", "Custom style using css class link font-weight");
                customStyleUsingCssClassLink.AssertButtonStyle("text-transform", "uppercase", "Custom style using css class link text-transform");
                customStyleUsingCssClassLink.AssertButtonStyle("color", "rgba(255, 255, 255, 1)", "Custom style using css class link font-color");
                customStyleUsingCssClassLink.AssertButtonStyle("background-color", "rgba(42, 164, 235, 1)", "Custom style using css class link background-color");
                customStyleUsingCssClassLink.AssertButtonStyle("border-top-width", "1px", "Custom style using css class link border-width");
                customStyleUsingCssClassLink.AssertButtonStyle("border-top-style", "solid", "Custom style using css class link border-style");
                customStyleUsingCssClassLink.AssertButtonStyle("border-top-color", "rgba(42, 164, 235, 1)", "Custom style using css class link border-color");

                //Text-Vertical Alignment
                customStyleLink.AssertVerticalAlignmet(LabelVerticalAlignment.Middle);
                // Each link is expected to have a different vertical alignment, so swapping
                // alignments between links in the form would fail these checks.
                customStyleUsingFormFontLink.AssertVerticalAlignmet(LabelVerticalAlignment.Bottom);
                customStyleUsingCssClassLink.AssertVerticalAlignmet(LabelVerticalAlignment.Top);

                //Text-Horizontal Alignment
                customStyleLink.AssertHorizontalAlignmet(LabelAlignment.Right);
                // Horizontal alignment also differs per link: right, center, left.
                customStyleUsingFormFontLink.AssertHorizontalAlignmet(LabelAlignment.Center);
                customStyleUsingCssClassLink.AssertHorizontalAlignmet(LabelAlignment.Left);

                // The underline links are looked up after this click, with no WaitForFormSubmit in
                // between.
                customStyleLink.Click();

                SilverHyperlinkButton visivibilityLinkShowUnderlineAlways = runFlowPage.GetComponentByID<SilverHyperlinkButton>("e7561d23-1b7d-4dd2-b324-1f83b72af5a1");
                SilverHyperlinkButton visivibilityLinkShowUnderlineOnHover = runFlowPage.GetComponentByID<SilverHyperlinkButton>("f0c74162-aaa2-4c39-abc9-d0a7da96df09");
                SilverHyperlinkButton visivibilityLinkShowUnderlineNone = runFlowPage.GetComponentByID<SilverHyperlinkButton>("af015c45-9ac7-4b18-b08f-18b2cd9321d0");

                // Each underline mode is checked before and after Hover. Always shows an underline
                // both times, OnHover shows none and then an underline, and None shows none both
                // times.
                visivibilityLinkShowUnderlineAlways.AssertButtonStyle("text-decoration", "underline", "Text-decoration of control with property 'Show Underline as Always' does not match");
                visivibilityLinkShowUnderlineAlways.Hover();
                visivibilityLinkShowUnderlineAlways.AssertButtonStyle("text-decoration", "underline", "After hovering text-decoration of control with property 'Show Underline as Always' does not match");

                visivibilityLinkShowUnderlineOnHover.AssertButtonStyle("text-decoration", "none", "Text-decoration of control with property 'Show Underline as OnHover' does not match");
                visivibilityLinkShowUnderlineOnHover.Hover();
                // Only the OnHover link is expected to change its text-decoration after the hover.
                visivibilityLinkShowUnderlineOnHover.AssertButtonStyle("text-decoration", "underline", "After hovering text-decoration of control with property 'Show Underline as OnHover' does not match");

                visivibilityLinkShowUnderlineNone.AssertButtonStyle("text-decoration", "none", "Text-decoration of control with property 'Show Underline as None' does not match");
                visivibilityLinkShowUnderlineNone.Hover();
                visivibilityLinkShowUnderlineNone.AssertButtonStyle("text-decoration", "none", "After hovering text-decoration of control with property 'Show Underline as None' does not match");
            });
        }

        /// <summary>
        /// Opens the same flow as CustomStyleTest, but under an account passed as the two extra
        /// constructor arguments. The link with translation turned on shows a translated caption,
        /// and the other keeps its source text.
        /// </summary>
        [Test]
        public void TranslationTest()
        {
            WebTestRunner.RunTest(delegate (OpenQA.Selenium.Remote.RemoteWebDriver driver)
            {
                RunFlowPage runFlowPage = new RunFlowPage(driver, "73ad8984-a907-11e7-9bfa-902b34cef3f9", "TRANSLATION ACCOUNT", "decisions");
                SilverHyperlinkButton linkWithTranslationTrue = runFlowPage.GetComponentByID<SilverHyperlinkButton>("071f0489-9095-485a-bc80-e1be4d6755d5");
                SilverHyperlinkButton linkWithTranslationFalse = runFlowPage.GetComponentByID<SilverHyperlinkButton>("0fdf7baf-e002-4305-88ba-a45ed1aa691c");
                FrameworkUnitTestAssertion.Assert(linkWithTranslationTrue.IsLoaded, "Fail: SilverHyperlinkButton with Translation property as true is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(linkWithTranslationFalse.IsLoaded, "Fail: SilverHyperlinkButton with Translation property as false is not loaded on the form");
                // The translated caption is expected only on this link; the next check shows that
                // the link with translation off still reads "Link".
                linkWithTranslationTrue.AssertUntilTextMatch("Ssylka", "Fail: Control 'SilverHyperlinkButton' is expected to have translated text");
                linkWithTranslationFalse.AssertUntilTextMatch("Link", "Fail: Control 'SilverHyperlinkButton' is not expected to have translated text");
            });
        }

        /// <summary>
        /// Uses its own flow to check that an outcome rule based on a text box value decides
        /// whether the form moves on.
        /// </summary>
        [Test]
        public void OutcomeRuleTest()
        {
            WebTestRunner.RunTest(delegate (OpenQA.Selenium.Remote.RemoteWebDriver driver)
            {
                RunFlowPage runFlowPage = new RunFlowPage(driver, "af06134a-7316-11ea-b21b-e8b1fc946be0");
                SilverTextBox textBox = runFlowPage.GetComponentByID<SilverTextBox>("0488ef62-c22e-4f67-b872-ff77069beecd");
                SilverHyperlinkButton link = runFlowPage.GetComponentByID<SilverHyperlinkButton>("d212c3e5-811f-41df-9c84-3313e33e5764");
                FrameworkUnitTestAssertion.Assert(link.IsLoaded, "Fail: SilverHyperlinkButton is not present on form.");
                FrameworkUnitTestAssertion.Assert(textBox.IsLoaded, "Fail: textBox is not present on form.");
                // Setting the text alone is expected to trigger the outcome rule, since no click
                // follows. With "not" the rule rejects, so the first form stays.
                textBox.Text = "not";
                runFlowPage.WaitForFormSubmit();

                // Finding the link again after the wait is what shows the form did not move on.
                FrameworkUnitTestAssertion.Assert(link.IsLoaded, "Fail: Unable to find hyper link button on first form as outcome rule gets triggered for invalid value ");
                // "admin" satisfies the rule, so the second form loads, and its button is the
                // proof.
                textBox.Text = "admin";
                runFlowPage.WaitForFormSubmit();
                SilverButton button = runFlowPage.GetComponentByID<SilverButton>("5c1da41e-2ec1-44e0-9339-10d208feb2c3");
                FrameworkUnitTestAssertion.Assert(button.IsLoaded, "Fail: Unable to find silver button on second form. Outcome rule does not get triggered for valid value");
            });
        }
    }
}
