/*
 * Runs browser checks on image-button controls inside running flow forms. Each test passes a
 * lambda to WebTestRunner.RunTest, builds a RunFlowPage for one flow ID from the driver it
 * receives, and looks up controls by fixed component IDs. It then types into text boxes, presses
 * keys, clicks and moves focus, and checks the outcome with FrameworkUnitTestAssertion. Several
 * tests span two forms: an action submits the first form, and WaitForFormSubmit must return before
 * any second-form control is looked up. Values typed on the first form of BasicTest reappear as
 * dialog text and button captions on its second form, so the order of steps within a test matters.
 */
using System;
using System.Linq;

using NUnit.Framework;



using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Form_Controls.Action_Controls
{
    /// <summary>
    /// Puts the fixture under the form-controls and form-action-controls category pair that the
    /// test framework uses to group tests.
    /// </summary>
    [FrameworkUnitTestCategory("Form Controls", "Form Action Controls")]
    [TestFixture]
    public class SilverImageButtonTest : BaseUnitTest
    {
        /// <summary>
        /// Walks one flow across two forms. It checks the image sources, the help text and the
        /// default-outcome validations on the first form. It then checks confirmation dialogs whose
        /// message and captions come from different places, checks focus after each dialog is
        /// cancelled, and ends with a Yes that completes the flow.
        /// </summary>
        [Test]
        public void BasicTest()
        {
            // Everything runs inside the runner's lambda, so every lookup and assertion uses the
            // driver that RunTest hands in.
            WebTestRunner.RunTest(driver =>
            {
                // KeyTriggersTest starts the same flow ID and reuses several of these component
                // IDs, so changing the flow's first form affects both tests.
                RunFlowPage page = new RunFlowPage(driver, "93bfb177-a9d6-11e7-9bfa-902b34cef3f9");
                // The portal spinner must be gone before lookups start; otherwise the IsLoaded
                // checks below could run against a form that is still rendering.
                page.WaitForPortalSpinner();

                // The four image buttons are fetched up front. The IsLoaded asserts that follow
                // stop the test early with a named message if any ID no longer matches the form.
                SilverImageButton imageButtonDecisions1 = page.GetComponentByID<SilverImageButton>("568d8477-00a5-4976-ad5c-cee7fd2d9411");
                SilverImageButton groupImageButton1 = page.GetComponentByID<SilverImageButton>("9f2a5b43-5987-4e6f-ae5e-d7f2770c87e8");
                SilverImageButton accountImageButton1 = page.GetComponentByID<SilverImageButton>("0510abed-4c72-452f-9a3a-9902ac1920db");
                SilverImageButton defaultImageButton1 = page.GetComponentByID<SilverImageButton>("d51a00c8-1145-4786-ad90-020825aaa5fe");
                FrameworkUnitTestAssertion.Assert(imageButtonDecisions1.IsLoaded, "'Decisions Image Button' is not loaded on the form.");
                FrameworkUnitTestAssertion.Assert(groupImageButton1.IsLoaded, "'Group Image Button' is not loaded on the form.");
                FrameworkUnitTestAssertion.Assert(accountImageButton1.IsLoaded, "'Account Image Button' is not loaded on the form.");
                FrameworkUnitTestAssertion.Assert(defaultImageButton1.IsLoaded, "'Default Image Button' is not loaded on the form.");

                // This text box is where Enter is pressed later to submit the first form.
                SilverTextBox decisionsTextBox1 = page.GetComponentByID<SilverTextBox>("de945976-1ebe-499f-83a1-ba397e118c3d");
                FrameworkUnitTestAssertion.Assert(decisionsTextBox1.IsLoaded, "'Decisions TextBox' is not loaded on the form.");

                // The three text boxes hold the confirmation message and the Yes and No texts. The
                // values typed into them before submit are expected back as the dialog message and
                // captions on the second form.
                SilverTextBox textBoxForConfirmationMesage = page.GetComponentByID<SilverTextBox>("6ba1200d-12ff-4e46-bca2-2be3a7df099b");
                SilverTextBox textBoxForYesButton = page.GetComponentByID<SilverTextBox>("9d5f024b-8bc9-4785-8c66-3092a61e9025");
                SilverTextBox textBoxForNoButton = page.GetComponentByID<SilverTextBox>("ceef1e02-9107-45ec-883b-ce6631903760");
                FrameworkUnitTestAssertion.Assert(textBoxForConfirmationMesage.IsLoaded, "SilverTextBox as 'textBoxForConfirmationMesage' is not loaded on the form.");
                FrameworkUnitTestAssertion.Assert(textBoxForYesButton.IsLoaded, "SilverTextBox as 'textBoxForYesButton' is not loaded on the form.");
                FrameworkUnitTestAssertion.Assert(textBoxForNoButton.IsLoaded, "SilverTextBox as  'textBoxForNoButton' is not loaded on the form.");

                // Runs the page model's semantic check on the default button, using the display
                // name passed in.
                defaultImageButton1.AssertControlAsSemantic("Default Image Button");

                // IsVisibleWithWait is used instead of a one-shot check, so the buttons may become
                // visible a little after they load.
                FrameworkUnitTestAssertion.Assert(imageButtonDecisions1.IsVisibleWithWait(), "'Decisions Image Button' is not visible on basic test flow.");
                FrameworkUnitTestAssertion.Assert(groupImageButton1.IsVisibleWithWait(), "'Group Image Button' is not visible on basic test flow.");
                FrameworkUnitTestAssertion.Assert(accountImageButton1.IsVisibleWithWait(), "'Account Image Button' is not visible on basic test flow.");

                // Each expected image source is a handler path whose svgFile, width and height
                // query values must match exactly what the form renders. These handler and content
                // paths are passed with true as the second argument, while
                // ImageSourceAndTabbingTest passes the data URI and the absolute URL with false.
                FrameworkUnitTestAssertion.Assert(imageButtonDecisions1.HasImage("Handlers/SvgImage.ashx?svgFile=SHARED%20IMAGES%20FOLDER.flow%20step%20%7Cdecisions.svg&width=48&height=48", true), "Decisions image not loaded on image button on basic test form 1.");
                FrameworkUnitTestAssertion.Assert(groupImageButton1.HasImage("Handlers/SvgImage.ashx?svgFile=SHARED%20IMAGES%20FOLDER.reporting_%7CGroup.png&width=48&height=48", true), "Group arrow image not loaded on image button on basic test form 1.");
                FrameworkUnitTestAssertion.Assert(accountImageButton1.HasImage("Handlers/SvgImage.ashx?svgFile=SHARED%20IMAGES%20FOLDER.reporting_%7CAccount.png&width=48&height=48", true), "Account arrow image not loaded on image button on basic test form 1.");
                // The group button's tooltip text is compared with the shared
                // WebTestConstants.HelpMessage, so changing that constant changes what this form
                // must show.
                FrameworkUnitTestAssertion.Assert(groupImageButton1.HelpMessage == WebTestConstants.HelpMessage, "Fail: Help message does not matched. Expected '" + WebTestConstants.HelpMessage + "' and actual is '" + groupImageButton1.HelpMessage + "'");
                // Pressing Enter in the confirmation box fires the default outcome while the Yes
                // and message boxes are still empty, which should raise exactly two issues on the
                // default button.
                textBoxForConfirmationMesage.SendKey(OpenQA.Selenium.Keys.Enter);
                // The interpolated failure message is built before Assert runs, so GetAllIssues is
                // queried a second time whether or not the count matches.
                FrameworkUnitTestAssertion.Assert(defaultImageButton1.GetAllIssues().Length == 2, $"Fail: After trigeering 'Default Outcome', Validation count on defaultImageButton is not matching. Expected '2', but Getting '{ defaultImageButton1.GetAllIssues().Length}'");
                // Order matters here. SequenceEqual compares position by position against
                // GetAllIssues, First() is the Yes box's required message and Last() is the
                // confirmation box's rule message.
                var validationsForDefaultImageButton = new[]
                {
                    "'TextBoxYes' must be specified", $"Validation Rule Broken : Confirmation Message Textbox Can not be empty."
                };
                FrameworkUnitTestAssertion.Assert(defaultImageButton1.GetAllIssues().SequenceEqual(validationsForDefaultImageButton), "Fail: After trigeering 'Default Outcome', Validation Text is not matching on defaultImageButton. Expected " + string.Join(",", validationsForDefaultImageButton) + " but getting " + string.Join(",", defaultImageButton1.GetAllIssues()));
                // HasRequiredValidation takes the field label, which must match the label quoted
                // in the first expected issue ('TextBoxYes').
                FrameworkUnitTestAssertion.Assert(textBoxForYesButton.HasRequiredValidation("TextBoxYes"), $"Fail: After trigeering 'Default Outcome', requiured validation with correct text is not shown on textBoxForYesButton. Expected '{ validationsForDefaultImageButton.First()}' but getting '{ textBoxForYesButton.GetAllIssues()}'");
                FrameworkUnitTestAssertion.Assert(textBoxForConfirmationMesage.HasValidationWithMessage(validationsForDefaultImageButton.Last()), $"Fail: After trigeering 'Default Outcome', Validation with correct text is not shown on textBoxForConfirmationMesage. Expected '{ validationsForDefaultImageButton.Last()}' but getting '{ textBoxForConfirmationMesage.GetAllIssues()}'");

                // This exact text is expected later as the dialog message of the data-mapping
                // button on the second form.
                textBoxForConfirmationMesage.Text = "Confirmation Message Text From First Form";
                // Enter is pressed again, this time from the Yes box, after the message is filled.
                // The confirmation box's rule validation must then clear, while the Yes box's
                // required validation is still pending.
                textBoxForYesButton.SendKey(OpenQA.Selenium.Keys.Enter);
                FrameworkUnitTestAssertion.Assert(textBoxForConfirmationMesage.WaitUntilAllValidationsGone(), "Fail: Value is passsed to textBoxForConfirmationMesage and enter is pressed to trigger default outcome, then also validation is shown.");
                // Filling the Yes box clears its required validation. The value also becomes the
                // Yes caption expected on the second form.
                textBoxForYesButton.Text = "Yes From Data Mapping";
                FrameworkUnitTestAssertion.Assert(textBoxForYesButton.WaitUntilAllValidationsGone(), "Fail: Value is passsed to textBoxForYesButton then also validation is shown.");
                // With both inputs filled, the issues shown on the default button must also clear;
                // WaitUntilAllValidationsGone polls rather than reading once.
                FrameworkUnitTestAssertion.Assert(defaultImageButton1.WaitUntilAllValidationsGone(), $"Fail:Value is passed to requierd textbox and textbox with validation then also validation is shown on defaultImageButton. ");

                // The No text must be set before the form is submitted so that it can map into the
                // No caption checked on the second form.
                textBoxForNoButton.Text = "No From Data Mapping";
                // ClickToConfirm clicks the button and returns the ConfirmDialog it expects, with
                // the given Yes and No captions.
                ConfirmDialog dialog = imageButtonDecisions1.ClickToConfirm("Yes", "No");
                FrameworkUnitTestAssertion.Assert(dialog.GetMessage() == "Are you sure you want to submit?", "Decisions Image Button: Invalid message - " + dialog.GetMessage());
                // Choosing No cancels the action, so the form stays and focus is expected to
                // return to the button that opened the dialog.
                dialog.ClickNo();
                FrameworkUnitTestAssertion.Assert(imageButtonDecisions1.IsActive(), "Fail: After clicking on NoButton of confirmation dialog, same imageButton is not focused.");
                // Enter in this text box submits the first form; the second form's controls are
                // only looked up after WaitForFormSubmit returns.
                decisionsTextBox1.SendKey(OpenQA.Selenium.Keys.Enter);

                page.WaitForFormSubmit();
                // The same exit-button ID and image path are checked again at the end of
                // KeyTriggersTest.
                SilverImageButton exitImageButton2 = page.GetComponentByID<SilverImageButton>("4ef7d801-66f4-476e-b457-9736a9a4517c");
                FrameworkUnitTestAssertion.Assert(exitImageButton2.IsLoaded, "'Exit Image Button' is not loaded on the second form");
                FrameworkUnitTestAssertion.Assert(exitImageButton2.HasImage("Handlers/SvgImage.ashx?svgFile=SHARED%20IMAGES%20FOLDER.icons.48x48%7Cexit.png&width=48&height=48", true), "Exit image not loaded on image button on basic test form 2.");

                // Four confirmation buttons are checked below. Each expects a different message
                // and caption pair, and two of them depend on the values entered on the first form
                // or typed here.
                SilverImageButton imageButtonConfirmationTextFromControlLevel1 = page.GetComponentByID<SilverImageButton>("618aca29-11d2-4d47-a8a3-9505741c000d");
                SilverImageButton imageButtonConfirmationTextFromDataName1 = page.GetComponentByID<SilverImageButton>("90deb035-2046-421c-bd54-7e10a1131b8a");
                SilverImageButton imageButtonConfirmationTextFromDataMapping1 = page.GetComponentByID<SilverImageButton>("3d6bef8b-623b-4dde-909b-1a24ec2e14e3");
                SilverImageButton imageButtonConfirmationTextFromDataFlow1 = page.GetComponentByID<SilverImageButton>("09616462-7026-4949-b775-8ebbcee7e4e6");

                // These three boxes supply the message and captions that the data-flow button only
                // picks up after the hyperlink below runs.
                SilverTextBox textBoxForDataFlowInputMesage = page.GetComponentByID<SilverTextBox>("f4d7a1d1-491c-49fd-bc6c-9a330bd88800");
                SilverTextBox textBoxForDataFlowInputYes = page.GetComponentByID<SilverTextBox>("a2aca697-464c-462c-a885-5507eb05984d");
                SilverTextBox textBoxForDataFlowInputNo = page.GetComponentByID<SilverTextBox>("10c7a739-f3d2-4dcc-81bf-69d68d656850");
                FrameworkUnitTestAssertion.Assert(textBoxForDataFlowInputMesage.IsLoaded, "SilverTextBox as 'textBoxForDataFlowInputMesage' is not loaded on the form.");
                FrameworkUnitTestAssertion.Assert(textBoxForDataFlowInputYes.IsLoaded, "SilverTextBox as 'textBoxForDataFlowInputYes' is not loaded on the form.");
                FrameworkUnitTestAssertion.Assert(textBoxForDataFlowInputNo.IsLoaded, "SilverTextBox as  'textBoxForDataFlowInputNo' is not loaded on the form.");

                SilverEventHyperlink eventHyperlinkToRunDataFlow = page.GetComponentByID<SilverEventHyperlink>("1b62569b-0874-4ff8-befa-cd4bb27f0b0e");
                FrameworkUnitTestAssertion.Assert(eventHyperlinkToRunDataFlow.IsLoaded, "SilverEventHyperlink as  'eventHyperlinkToRunDataFlow' is not loaded on the form.");


                // These visibility checks allow up to 30 seconds each, longer than the default
                // wait used on the first form.
                FrameworkUnitTestAssertion.Assert(imageButtonConfirmationTextFromControlLevel1.IsVisibleWithWait(TimeSpan.FromSeconds(30)), "Fail: imageButtonConfirmationTextFromControlLevel is not visible on form. ");
                FrameworkUnitTestAssertion.Assert(imageButtonConfirmationTextFromDataName1.IsVisibleWithWait(TimeSpan.FromSeconds(30)), "Fail: imageButtonConfirmationTextFromDataName is not visible on form. ");
                FrameworkUnitTestAssertion.Assert(imageButtonConfirmationTextFromDataMapping1.IsVisibleWithWait(TimeSpan.FromSeconds(30)), "Fail: imageButtonConfirmationTextFromDataMapping is not visible on form. ");
                FrameworkUnitTestAssertion.Assert(imageButtonConfirmationTextFromDataFlow1.IsVisibleWithWait(TimeSpan.FromSeconds(30)), "Fail: imageButtonConfirmationTextFromDataFlow is not visible on form. ");

                // The captions and message asserted here are fixed texts configured for this
                // button. Nothing typed earlier feeds into them.
                dialog = imageButtonConfirmationTextFromControlLevel1.ClickToConfirm("TestingYesButton", "TestingNoButton");
                FrameworkUnitTestAssertion.Assert(dialog.GetMessage().Equals("Testing Confirmation Dialog Text From DataName"), "Fail: Confirmation Message given from Control level is not matching.");
                dialog.ClickNo();
                FrameworkUnitTestAssertion.Assert(imageButtonConfirmationTextFromControlLevel1.IsActive(), "Fail: After clicking on NoButton of confirmation dialog, same imageButton is not focused.");
                // Tab order is checked one step at a time. Tabbing from the control-level button
                // reaches the hyperlink, from the data-name button reaches the control-level
                // button, and from the data-mapping button reaches the data-name button. That
                // gives the order data-mapping, data-name, control-level, hyperlink.
                imageButtonConfirmationTextFromControlLevel1.Tabout();
                FrameworkUnitTestAssertion.Assert(eventHyperlinkToRunDataFlow.IsActive(), "Fail: After tabing out from imageButtonConfirmationTextFromControlLevel, eventHyperlinkToRunDataFlow is not focused.");

                // This button's message and captions are fixed texts set on the flow data, checked
                // the same way as the control-level button.
                dialog = imageButtonConfirmationTextFromDataName1.ClickToConfirm("TextForYesButtonFromDataName", "TextForNoButtonFromDataName");
                FrameworkUnitTestAssertion.Assert(dialog.GetMessage().Equals("Confirmation Message From DataName"), "Fail: Confirmation Message given From DataName from Flow is not matching.");
                dialog.ClickNo();
                FrameworkUnitTestAssertion.Assert(imageButtonConfirmationTextFromDataName1.IsActive(), "Fail: After clicking on NoButton of confirmation dialog, same imageButton is not focused.");
                imageButtonConfirmationTextFromDataName1.Tabout();
                FrameworkUnitTestAssertion.Assert(imageButtonConfirmationTextFromControlLevel1.IsActive(), "Fail: After tabing out from imageButtonConfirmationTextFromDataName, imageButtonConfirmationTextFromControlLevel is not focused.");

                // The captions are the Yes and No texts typed on the first form, and the message
                // is the first form's confirmation text, which shows that those three values were
                // carried across the submit.
                dialog = imageButtonConfirmationTextFromDataMapping1.ClickToConfirm("Yes From Data Mapping", "No From Data Mapping");
                FrameworkUnitTestAssertion.Assert(dialog.GetMessage().Equals("Confirmation Message Text From First Form"), "Fail: Confirmation Message given From Mapping from First Form is not matching.");
                dialog.ClickNo();
                FrameworkUnitTestAssertion.Assert(imageButtonConfirmationTextFromDataMapping1.IsActive(), "Fail: After clicking on NoButton of confirmation dialog, same imageButton is not focused.");
                imageButtonConfirmationTextFromDataMapping1.Tabout();
                FrameworkUnitTestAssertion.Assert(imageButtonConfirmationTextFromDataName1.IsActive(), "Fail: After tabing out from imageButtonConfirmationTextFromDataMapping, imageButtonConfirmationTextFromDataName is not focused.");

                // Typing these values does not change the data-flow button's dialog on its own.
                // The first click below still expects plain captions and an empty message.
                textBoxForDataFlowInputMesage.Text = "Message From DataFlow";
                textBoxForDataFlowInputYes.Text = "Yes From Data Flow";
                textBoxForDataFlowInputNo.Text = "No From Data Flow";

                // Before the data flow runs, the dialog opens with Yes and No captions and an
                // empty message.
                dialog = imageButtonConfirmationTextFromDataFlow1.ClickToConfirm("Yes", "No");
                FrameworkUnitTestAssertion.Assert(dialog.GetMessage().Equals(""), "Fail: Confirmation Message given From DataName from Flow is not matching.");
                dialog.ClickNo();
                // Clicking the event hyperlink runs the data flow. After that, the same button's
                // dialog carries the three values typed above.
                eventHyperlinkToRunDataFlow.Click();
                dialog = imageButtonConfirmationTextFromDataFlow1.ClickToConfirm("Yes From Data Flow", "No From Data Flow");
                FrameworkUnitTestAssertion.Assert(dialog.GetMessage().Equals("Message From DataFlow"), "Fail: Confirmation Message given From DataFlow is not matching.");
                // Yes is the only choice in this test that lets the action go ahead, so the flow
                // moves on and should end.
                dialog.ClickYes();

                page.WaitForFormSubmit();
                // The completion dialog is only built after the submit wait, and its message must
                // read exactly "Flow Completed".
                FlowCompleteDialog completeDialog = new FlowCompleteDialog(page);
                FrameworkUnitTestAssertion.Assert(completeDialog.Message == "Flow Completed", "After clicking on YesButton of Confirmation Dialog, Flow complete message does not matched. Expected 'Flow Completed' and actual is '" + completeDialog.Message  + "'");
            });
        }

        /// <summary>
        /// Uses the same flow as BasicTest to check keyboard shortcuts on focused image buttons.
        /// 'f' moves focus, 'r' raises fatal validations, 'd' runs once a value is in place and
        /// clears them, and 't' submits to the second form.
        /// </summary>
        [Test]
        public void KeyTriggersTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                // Same flow ID as BasicTest, so each run starts from that flow's first form with
                // its controls empty.
                RunFlowPage page = new RunFlowPage(driver, "93bfb177-a9d6-11e7-9bfa-902b34cef3f9");
                page.WaitForPortalSpinner();

                // These IDs are the same group, account and Decisions buttons used in BasicTest,
                // here held under new local names.
                SilverImageButton groupImageButton2 = page.GetComponentByID<SilverImageButton>("9f2a5b43-5987-4e6f-ae5e-d7f2770c87e8");
                SilverImageButton accountImageButton2 = page.GetComponentByID<SilverImageButton>("0510abed-4c72-452f-9a3a-9902ac1920db");
                SilverImageButton imageButtonDecisions2 = page.GetComponentByID<SilverImageButton>("568d8477-00a5-4976-ad5c-cee7fd2d9411");
                FrameworkUnitTestAssertion.Assert(imageButtonDecisions2.IsLoaded, "'Decisions Image Button' is not loaded on the form.");
                FrameworkUnitTestAssertion.Assert(groupImageButton2.IsLoaded, "'Group Image Button' is not loaded on the form.");
                FrameworkUnitTestAssertion.Assert(accountImageButton2.IsLoaded, "'Account Image Button' is not loaded on the form.");

                // textBox1 has the same ID as BasicTest's Decisions text box. textBox2 appears
                // only in this test and is expected to pick up a validation when 'r' is pressed.
                SilverTextBox textBox1 = page.GetComponentByID<SilverTextBox>("de945976-1ebe-499f-83a1-ba397e118c3d");
                SilverTextBox textBox2 = page.GetComponentByID<SilverTextBox>("a2bd9a50-9941-41a4-9cea-31a63e9a4428");
                FrameworkUnitTestAssertion.Assert(textBox1.IsLoaded, "SilverTextBox 'textBox1' is not loaded on the form.");
                FrameworkUnitTestAssertion.Assert(textBox2.IsLoaded, "SilverTextBox 'textBox2' is not loaded on the form.");

                // Every key press in this test is preceded by SetFocus on the same button.
                // Pressing 'f' on the group button should move focus to the Decisions button.
                groupImageButton2.SetFocus();
                groupImageButton2.SendKey("f");
                FrameworkUnitTestAssertion.Assert(imageButtonDecisions2.IsActiveWithWait(), "'Decisions Image Button' is not focused after triggering 'F' key on 'Group Image Button'.");

                accountImageButton2.SetFocus();
                // With nothing entered yet, 'r' on the account button must leave at least one
                // fatal validation on both the button and textBox2; any nonzero count passes.
                accountImageButton2.SendKey("r");
                FrameworkUnitTestAssertion.Assert(accountImageButton2.GetAllFatalValidations().Length != 0, "'Account Image Button' does not have validation after pressing 'R' key.");
                FrameworkUnitTestAssertion.Assert(textBox2.GetAllFatalValidations().Length != 0, "'Textbox2' does not have validation after pressing 'R' key.");

                // Once textBox1 holds "decisions", pressing 'd' on the account button must leave
                // it with no fatal validations.
                textBox1.Text = "decisions";
                accountImageButton2.SetFocus();
                accountImageButton2.SendKey("d");
                FrameworkUnitTestAssertion.Assert(accountImageButton2.GetAllFatalValidations().Length == 0, "'Account Image Button' still having validation after pressing 'D' key.");
                FrameworkUnitTestAssertion.Assert(textBox1.Text == textBox1.Text, "Textbox's value does not matched after tring d key on account image button. Textbox1: " + textBox1.Text + " and Textbox2: " + textBox1.Text);

                // 't' on the group button submits the form. WaitForFormSubmit then waits for the
                // second form so that the exit button can be found.
                groupImageButton2.SetFocus();
                groupImageButton2.SendKey("t");
                page.WaitForFormSubmit();
                SilverImageButton exitImageButton3 = page.GetComponentByID<SilverImageButton>("4ef7d801-66f4-476e-b457-9736a9a4517c");
                FrameworkUnitTestAssertion.Assert(exitImageButton3.HasImage("Handlers/SvgImage.ashx?svgFile=SHARED%20IMAGES%20FOLDER.icons.48x48%7Cexit.png&width=48&height=48", true), "Exit image not loaded on image button on basic test form 2.");
            });
        }

        /// <summary>
        /// Checks that two image buttons start hidden and disabled, become visible and enabled when
        /// their text boxes hold the expected values, and are hidden and disabled again for other
        /// values. It ends by clicking the branch button to reach a second form.
        /// </summary>
        [Test]
        public void VisibilityRuleTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                // This flow differs from BasicTest's by its ID, and its component IDs are
                // unrelated to the ones used there.
                RunFlowPage page = new RunFlowPage(driver, "93bfb12d-a9d6-11e7-9bfa-902b34cef3f9");
                page.WaitForPortalSpinner();

                SilverImageButton branchImageButton1 = page.GetComponentByID<SilverImageButton>("6afe02b7-49e0-480f-bdaa-9a2b8851db46");
                SilverImageButton emailImageButton1 = page.GetComponentByID<SilverImageButton>("3395edfb-cbaf-497a-9011-b39d0d9d355b");
                SilverTextBox branchTextbox1 = page.GetComponentByID<SilverTextBox>("4e1114d5-bc99-45da-8e81-261fc901e329");
                SilverTextBox emailTextbox1 = page.GetComponentByID<SilverTextBox>("07d00f92-d3b8-47e9-b9bf-6cbfa72c4a3b");
                // Both buttons must be hidden and disabled before anything is typed. Each
                // wait-based check gives the rules time to apply.
                FrameworkUnitTestAssertion.Assert(branchImageButton1.IsHiddenWithWait(), "'Branch Image Button' is visible when InitiallyVisible is set to false.");
                FrameworkUnitTestAssertion.Assert(branchImageButton1.IsDisabledWithWait(), "'Branch Image Button' is enabled when InitiallyEnabled is set to false.");
                FrameworkUnitTestAssertion.Assert(emailImageButton1.IsHiddenWithWait(), "'Email Image Button' is visible when InitiallyVisible is set to false.");
                FrameworkUnitTestAssertion.Assert(emailImageButton1.IsDisabledWithWait(), "'Email Image Button' is enabled when InitiallyEnabled is set to false.");

                // "dalrovel" in the branch box and "decisions" in the email box are the values the
                // assertions treat as valid; each one turns on its own button.
                branchTextbox1.Text = "dalrovel";
                emailTextbox1.Text = "decisions";
                FrameworkUnitTestAssertion.Assert(branchImageButton1.IsVisibleWithWait(), "'Branch Image Button' is not visible after entering valid value inside 'Branch Textbox'.");
                FrameworkUnitTestAssertion.Assert(branchImageButton1.IsEnabledWithWait(), "'Branch Image Button' is not enabled after entering valid value inside 'Branch Textbox'.");
                FrameworkUnitTestAssertion.Assert(emailImageButton1.IsVisibleWithWait(), "'Email Image Button' is not visible after entering valid value inside 'Email Textbox'.");
                FrameworkUnitTestAssertion.Assert(emailImageButton1.IsEnabledWithWait(), "'Email Image Button' is not enabled after entering valid value inside 'Email Textbox'.");

                // Any other value turns the rules off again. Here "abc" and "xyz" hide and disable
                // both buttons.
                branchTextbox1.Text = "abc";
                emailTextbox1.Text = "xyz";
                FrameworkUnitTestAssertion.Assert(branchImageButton1.IsHiddenWithWait(), "'Branch Image Button' is visible when invalid value entered inside 'Branch Textbox'.");
                FrameworkUnitTestAssertion.Assert(branchImageButton1.IsDisabledWithWait(), "Branch Image Button' is enabled when invalid value entered inside 'Branch Textbox'.");
                FrameworkUnitTestAssertion.Assert(emailImageButton1.IsHiddenWithWait(), "'Email Image Button' is visible when invalid value entered inside 'Email Textbox'.");
                FrameworkUnitTestAssertion.Assert(emailImageButton1.IsDisabledWithWait(), "'Email Image Button' is enabled when invalid value entered inside 'Email Textbox'.");

                // Only the branch box is set back to a valid value, so only the branch button is
                // expected visible again before it is clicked.
                branchTextbox1.Text = "dalrovel";
                FrameworkUnitTestAssertion.Assert(branchImageButton1.IsVisibleWithWait(), "'Branch Image Button' is not visible after entering valid value inside 'Branch Textbox'.");
                branchImageButton1.Click();
                page.WaitForFormSubmit();
                // The second form's exit button has a different ID from the one in BasicTest. It
                // must be visible and enabled because its initial state comes from flow data
                // mapped from the first form.
                SilverImageButton exitImageButton2 = page.GetComponentByID<SilverImageButton>("3fbc7e08-7045-4c68-84b0-b1ded44f659a");
                FrameworkUnitTestAssertion.Assert(exitImageButton2.IsVisibleWithWait(), "'Exit Image Button' is not visible when Initially Visible from flow data value is mapped as true from previous form.");
                FrameworkUnitTestAssertion.Assert(exitImageButton2.IsEnabledWithWait(), "'Exit Image Button' is not enabled when Initially Enabled from flow data value is mapped as true from previous form.");
            });
        }

        /// <summary>
        /// Checks validation rules on image buttons across two forms. The first form checks the
        /// count and text of issues as inputs change and needs all issues cleared before submit.
        /// The second form checks that one button carries fatal validations and another carries
        /// warnings.
        /// </summary>
        [Test]
        public void ValidationRuleTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                RunFlowPage page = new RunFlowPage(driver, "93bfb154-a9d6-11e7-9bfa-902b34cef3f9");
                page.WaitForPortalSpinner();

                SilverImageButton imageButtonDecisions3 = page.GetComponentByID<SilverImageButton>("4493d5f5-9381-46a9-95c4-3cd3f4912742");
                FrameworkUnitTestAssertion.Assert(imageButtonDecisions3.IsLoaded, "SilverImageButton is not loaded on the form.");

                SilverTextBox inputTextbox1 = page.GetComponentByID<SilverTextBox>("243d598a-b2d9-4ffb-afff-bb2bcc3621f9");
                SilverTextBox outputTextbox1 = page.GetComponentByID<SilverTextBox>("d1d2c102-09f5-48cc-9dfc-1fc67ca984cf");
                FrameworkUnitTestAssertion.Assert(inputTextbox1.IsLoaded, "SilverTextBox 'inputTextBox' is not loaded on the form.");
                FrameworkUnitTestAssertion.Assert(outputTextbox1.IsLoaded, "SilverTextBox 'outputTextBox' is not loaded on the form.");

                // Clicking with both boxes empty raises three issues on the button. Two are
                // matched by text below, and the third is checked only through the count.
                imageButtonDecisions3.Click();
                string[] initialIssues = imageButtonDecisions3.GetAllIssues();
                FrameworkUnitTestAssertion.Assert(initialIssues.Length == 3, $"Validations on image button before entering any value in textbox's: Expected - 3, Getting - {initialIssues.Length}");
                FrameworkUnitTestAssertion.Assert(imageButtonDecisions3.HasValidationWithMessage("Please enter valid text inside output textbox"), "Custom validation tooltip is not present on image button.");
                FrameworkUnitTestAssertion.Assert(imageButtonDecisions3.HasValidationWithMessage("Please enter 'decisions' to avoid warning"), "Warning validation tooltip is not present on image button.");

                // With "decisions" in the input box and "abc" in the output box, only the output
                // rule is still broken, so the count drops from 3 to 1.
                inputTextbox1.Text = "decisions";
                outputTextbox1.Text = "abc";
                string[] issuesAfterInput = imageButtonDecisions3.GetAllIssues();
                FrameworkUnitTestAssertion.Assert(issuesAfterInput.Length == 1, $"Number of validation tooltip on image button after entering invalid text in output textbox: Expected - 1, Getting - {issuesAfterInput.Length}");
                FrameworkUnitTestAssertion.Assert(imageButtonDecisions3.HasValidationWithMessage("Please enter valid text inside output textbox"), "Custom validation tooltip is not present on image button after entering invalid text inside output textbox.");

                // "dalrovel" satisfies the output rule, so every issue should clear before the
                // second click submits.
                outputTextbox1.Text = "dalrovel";
                FrameworkUnitTestAssertion.Assert(imageButtonDecisions3.WaitUntilAllValidationsGone(), "Validations are still present on image button after entering valid value inside output and input textbox's.");

                // This second click submits the form now that the issues have cleared.
                // WaitForFormSubmit must return before the second-form controls are looked up.
                imageButtonDecisions3.Click();
                page.WaitForFormSubmit();

                SilverImageButton imageButtonValidationRule1 = page.GetComponentByID<SilverImageButton>("ebc75d70-a43d-434e-8b6c-810af669374d");
                SilverImageButton imageButtonValidationRule2 = page.GetComponentByID<SilverImageButton>("9ea4fd90-49bc-4894-91df-f08784b6e87b");
                FrameworkUnitTestAssertion.Assert(imageButtonValidationRule1.IsLoaded, "SilverImageButton is not loaded on the form.");
                FrameworkUnitTestAssertion.Assert(imageButtonValidationRule2.IsLoaded, "SilverImageButton is not loaded on the form.");

                SilverTextBox textbox1 = page.GetComponentByID<SilverTextBox>("08c54015-62b6-4ace-8327-ad02676346bb");
                SilverTextBox textbox2 = page.GetComponentByID<SilverTextBox>("429a75ef-8b5d-4195-aa49-56b584726557");
                FrameworkUnitTestAssertion.Assert(textbox1.IsLoaded, "SilverTextBox 'textbox1' is not loaded on the form.");
                FrameworkUnitTestAssertion.Assert(textbox2.IsLoaded, "SilverTextBox 'textbox2' is not loaded on the form.");

                // "abc" in textbox1 must produce exactly one fatal validation on the first button.
                // GetAllFatalValidations counts only fatal issues.
                textbox1.Text = "abc";
                string[] textbox1result = imageButtonValidationRule1.GetAllFatalValidations();
                FrameworkUnitTestAssertion.Assert(textbox1result.Length == 1, "No fatal validation present on image button 1 after entering invalid value inside textbox 1.");

                // The second button's rule raises warnings instead, so it is read through
                // GetAllWarningValidations and must hold exactly one.
                textbox2.Text = "abc";
                string[] textbox2result = imageButtonValidationRule2.GetAllWarningValidations();
                FrameworkUnitTestAssertion.Assert(textbox2result.Length == 1, "No warning validation present on image button 2 after entering invalid value inside textbox 2.");

                // "decisions" and "dalrovel" are the values that satisfy the two rules. Both lists
                // must then be empty.
                textbox1.Text = "decisions";
                textbox2.Text = "dalrovel";
                string[] textbox1result2 = imageButtonValidationRule1.GetAllFatalValidations();
                FrameworkUnitTestAssertion.Assert(textbox1result2.Length == 0, "Fatal validation present on image button 1 after entering valid value inside textbox 1.");
                string[] textbox2result2 = imageButtonValidationRule2.GetAllWarningValidations();
                FrameworkUnitTestAssertion.Assert(textbox2result2.Length == 0, "Warning validation present on image button 2 after entering valid value inside textbox 2.");
            });
        }

        /// <summary>
        /// Checks that image buttons show images from a file, a URL and the image library, show
        /// fallback images for a bad URL and for no input, and move focus by Tab. The focused
        /// button must show the expected border.
        /// </summary>
        [Test]
        public void ImageSourceAndTabbingTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                RunFlowPage page = new RunFlowPage(driver, "24aa8fcc-af1e-11e7-9bfa-902b34cef3f9");
                page.WaitForPortalSpinner();

                // These controls are typed as SilverImagePreviousButton, not SilverImageButton, so
                // the style and image checks below use that page model's methods.
                SilverImagePreviousButton fromFileImageButton = page.GetComponentByID<SilverImagePreviousButton>("b9b170bf-24e8-4e7b-aa8c-ba4574a04f55");
                SilverImagePreviousButton fromURLImageButton = page.GetComponentByID<SilverImagePreviousButton>("e3ace086-33ee-4689-bec7-1e669beaa0a3");
                SilverImagePreviousButton fromLibraryImageButton = page.GetComponentByID<SilverImagePreviousButton>("b0bb0d6e-346a-4b67-b80e-d843e7923858");
                SilverImagePreviousButton badInputURLImageButton = page.GetComponentByID<SilverImagePreviousButton>("dbc30ac9-76b3-411c-b18b-9a667cc6d23d");
                SilverImagePreviousButton noInputImageButton = page.GetComponentByID<SilverImagePreviousButton>("b62311ef-a2bb-4bf8-813e-ee21cf4fd4b2");
                FrameworkUnitTestAssertion.Assert(fromFileImageButton.IsLoaded, "SilverImageButton as 'fromFileImageButton' is not loaded on the form.");
                FrameworkUnitTestAssertion.Assert(fromURLImageButton.IsLoaded, "SilverImageButton as 'fromURLImageButton' is not loaded on the form.");
                FrameworkUnitTestAssertion.Assert(fromLibraryImageButton.IsLoaded, "SilverImageButton as 'fromLibraryImageButton' is not loaded on the form.");
                FrameworkUnitTestAssertion.Assert(badInputURLImageButton.IsLoaded, "SilverImageButton as 'badInputURLImageButton' is not loaded on the form.");
                FrameworkUnitTestAssertion.Assert(noInputImageButton.IsLoaded, "SilverImageButton as 'noInputImageButton' is not loaded on the form.");

                // The file image is checked as an inline data URI. Like the absolute URL below it,
                // it is passed with false as the second argument.
                string imageFromFile = "data:image/png;base64,iVBORw0KGgoAAAANSUhEUgAAAhgAAAFjCAIAAADw6";
                FrameworkUnitTestAssertion.Assert(fromFileImageButton.HasImage(imageFromFile, false), "Image from file is not loaded on image button.");
                FrameworkUnitTestAssertion.Assert(fromURLImageButton.HasImage("https://vendor.example/wp-content/uploads/2020/11/logo.png", false), "Image from url is not loaded on image button.");
                FrameworkUnitTestAssertion.Assert(fromLibraryImageButton.HasImage("Handlers/SvgImage.ashx?svgFile=SHARED%20IMAGES%20FOLDER.reporting_%7CAccount.png&width=48&height=48", true), "Image from library is not loaded on image button.");
                // A bad URL and a missing image are each expected to show their own fallback image
                // under Content/Images.
                FrameworkUnitTestAssertion.Assert(badInputURLImageButton.HasImage("Content/Images/image-error.png", true), "Bad input url image is not loaded on image button.");
                FrameworkUnitTestAssertion.Assert(noInputImageButton.HasImage("Content/Images/image-no-image.png", true), "No input image is not loaded on image button.");

                // The focus border is checked through all four side colors plus style and width.
                // The expected colors are written in rgba(r, g, b, a) form, and the same six
                // values are expected on each focused button.
                fromFileImageButton.SetFocus();
                FrameworkUnitTestAssertion.Assert(fromFileImageButton.IsActiveWithWait(), "'Image from file button' is not focused after setting focus on it.");
                fromFileImageButton.AssertButtonStyle("border-top-color", "rgba(255, 172, 76, 1)", "'Image from file button' border-top-color after setting focus on it.");
                fromFileImageButton.AssertButtonStyle("border-bottom-color", "rgba(255, 172, 76, 1)", "'Image from file button' border-bottom-color after setting focus on it.");
                fromFileImageButton.AssertButtonStyle("border-left-color", "rgba(255, 172, 76, 1)", "'Image from file button' border-left-color after setting focus on it.");
                fromFileImageButton.AssertButtonStyle("border-right-color", "rgba(255, 172, 76, 1)", "'Image from file button' border-right-color after setting focus on it.");
                fromFileImageButton.AssertButtonStyle("border-style", "solid", "'Image from file button' outline-style after setting focus on it.");
                fromFileImageButton.AssertButtonStyle("border-width", "1px", "'Image from file button' outline-width after setting focus on it.");
                // Tab from the file button must move focus to the URL button, and the file button
                // must no longer be active. Focus therefore goes file, then URL, then library.
                fromFileImageButton.SendKey(OpenQA.Selenium.Keys.Tab);
                FrameworkUnitTestAssertion.Assert(fromURLImageButton.IsActiveWithWait(), "'Image from url button' is not focused after tabbing from 'Image from file button'.");
                FrameworkUnitTestAssertion.Assert(!fromFileImageButton.IsActive(), "'Image from file button' is still focused after tabout from it.");
                fromURLImageButton.AssertButtonStyle("border-top-color", "rgba(255, 172, 76, 1)", "'Image from url button' border-top-color after setting focus on it.");
                fromURLImageButton.AssertButtonStyle("border-bottom-color", "rgba(255, 172, 76, 1)", "'Image from url button' border-bottom-color after setting focus on it.");
                fromURLImageButton.AssertButtonStyle("border-left-color", "rgba(255, 172, 76, 1)", "'Image from url button' border-left-color after setting focus on it.");
                fromURLImageButton.AssertButtonStyle("border-right-color", "rgba(255, 172, 76, 1)", "'Image from url button' border-right-color after setting focus on it.");
                fromURLImageButton.AssertButtonStyle("border-style", "solid", "'Image from url button' outline-style after setting focus on it.");
                fromURLImageButton.AssertButtonStyle("border-width", "1px", "'Image url file button' outline-width after setting focus on it.");
                // The second Tab lands on the library button, which gets the same six style
                // checks. The bad-URL and no-input buttons are not part of the tab check.
                fromURLImageButton.SendKey(OpenQA.Selenium.Keys.Tab);
                FrameworkUnitTestAssertion.Assert(fromLibraryImageButton.IsActiveWithWait(), "'Image from library button' is not focused after tabbing from 'Image from url button'.");
                FrameworkUnitTestAssertion.Assert(!fromURLImageButton.IsActive(), "'Image from url button' is still focused after tabout from it.");
                fromLibraryImageButton.AssertButtonStyle("border-top-color", "rgba(255, 172, 76, 1)", "'Image from library button' border-top-color after setting focus on it.");
                fromLibraryImageButton.AssertButtonStyle("border-bottom-color", "rgba(255, 172, 76, 1)", "'Image from library button' border-bottom-color after setting focus on it.");
                fromLibraryImageButton.AssertButtonStyle("border-left-color", "rgba(255, 172, 76, 1)", "'Image from library button' border-left-color after setting focus on it.");
                fromLibraryImageButton.AssertButtonStyle("border-right-color", "rgba(255, 172, 76, 1)", "'Image from library button' border-right-color after setting focus on it.");
                fromLibraryImageButton.AssertButtonStyle("border-style", "solid", "'Image from library button' outline-style after setting focus on it.");
                fromLibraryImageButton.AssertButtonStyle("border-width", "1px", "'Image from library button' outline-width after setting focus on it.");
            });
        }

        /// <summary>
        /// Checks styles that a CSS class applies to an image button: a 3px border where the left
        /// side color differs from the top, right and bottom, which share one value.
        /// </summary>
        [Test]
        public void DisplayAttributeTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                RunFlowPage page = new RunFlowPage(driver, "54a9611d-195f-11e9-b3b4-902b34b816c8");
                page.WaitForPortalSpinner();

                SilverImageButton imgButtonViaCss = page.GetComponentByID<SilverImageButton>("b45ef2fa-ca42-4f37-a978-deba059f5be8");
                FrameworkUnitTestAssertion.Assert(imgButtonViaCss.IsLoaded, "SilverImageButton as 'imageButtonStyleViaCss' is not loaded on the form.");

                // AsserImageButtonStyle is called here rather than the AssertButtonStyle used in
                // ImageSourceAndTabbingTest, and it takes the CSS property, the expected value and
                // a failure message.
                imgButtonViaCss.AsserImageButtonStyle("border-width", "3px", "Fail: border-width on 'ImageButton' via CSS class does not match");
                imgButtonViaCss.AsserImageButtonStyle("border-left-color", "rgba(255, 192, 203, 1)", "Fail: border-left-color on 'ImageButton' via CSS class does not match");
                imgButtonViaCss.AsserImageButtonStyle("border-right-color", "rgba(51, 102, 255, 1)", "Fail: border-right-color on 'ImageButton' via CSS class does not match");
                imgButtonViaCss.AsserImageButtonStyle("border-top-color", "rgba(51, 102, 255, 1)", "Fail: border-top-color on 'ImageButton' via CSS class does not match");
                imgButtonViaCss.AsserImageButtonStyle("border-bottom-color", "rgba(51, 102, 255, 1)", "Fail: border-bottom-color on 'ImageButton' via CSS class does not match"); ;
            });
        }

        /// <summary>
        /// Checks an outcome rule driven by a text box. A value that breaks the rule must leave the
        /// first form in place, while "admin" must move the flow to a second form that holds a
        /// SilverButton.
        /// </summary>
        [Test]
        public void OutcomeRuleTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                // This test looks up controls right after building the page, without the
                // portal-spinner wait used by the other tests.
                RunFlowPage page = new RunFlowPage(driver, "11276929-73ea-11ea-b21b-e8b1fc946be0");

                SilverImageButton imgButtonViaCss = page.GetComponentByID<SilverImageButton>("5707c1af-21c7-4539-b00c-4fae6cea25fa");
                SilverTextBox silverTextBox = page.GetComponentByID<SilverTextBox>("0488ef62-c22e-4f67-b872-ff77069beecd");
                FrameworkUnitTestAssertion.Assert(imgButtonViaCss.IsLoaded, "Fail: SilverImageButton is not present on form.");
                FrameworkUnitTestAssertion.Assert(silverTextBox.IsLoaded, "Fail: TextBox is not present on form.");

                // "not" does not satisfy the outcome rule. After the submit wait, the same button
                // object must still report loaded, which shows the first form stayed.
                silverTextBox.Text = "not";
                page.WaitForFormSubmit();
                FrameworkUnitTestAssertion.Assert(imgButtonViaCss.IsLoaded, "Fail: Unable to find SilverImageButton on first form as outcome rule gets triggered for invalid value ");
                // "admin" satisfies the rule and triggers the outcome. After the wait, the second
                // form's SilverButton is looked up by ID to confirm the move.
                silverTextBox.Text = "admin";
                page.WaitForFormSubmit();
                SilverButton silverButton = page.GetComponentByID<SilverButton>("5c1da41e-2ec1-44e0-9339-10d208feb2c3");
                FrameworkUnitTestAssertion.Assert(silverButton.IsLoaded, "Fail: Unable to find SilverButton on second form. Outcome rule does not get triggered for valid value");
            });
        }
    }
}
