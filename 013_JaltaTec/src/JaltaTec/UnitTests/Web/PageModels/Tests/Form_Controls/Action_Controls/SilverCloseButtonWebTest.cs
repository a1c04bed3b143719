/*
 * Runs browser tests of the close button control through the web test runner, one flow or report
 * page per test. Each test opens a page by ID, fetches controls by component ID and checks that
 * they loaded. It then drives the controls and asserts how the close button renders, confirms,
 * takes focus, reacts to key triggers, follows visibility and enable rules, and translates its
 * text. Several tests move between forms of one flow. After each form submit they fetch fresh
 * component objects. Values typed on an earlier form feed what later forms show, so the order of
 * steps inside each test matters.
 */
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using System;
using System.Collections.Generic;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.PageModels.Report;
using OpenQA.Selenium.Remote;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Form_Controls.Action_Controls
{
    /// <summary>
    /// NUnit fixture whose tests each pass a lambda to WebTestRunner.RunTest, which supplies the
    /// driver. All page setup, control lookups and assertions happen inside that lambda, so no
    /// state is shared between tests.
    /// </summary>
    [TestFixture]
    [FrameworkUnitTestCategory("Form Controls", "Form Action Controls")]
    public class SilverCloseButtonWebTest : BaseUnitTest
    {
        [Test]
        public void BasicTest()
        {
            // Reaches the close button through a form dialog opened from a report grid row, not
            // through a flow page opened directly.
            WebTestRunner.RunTest((driver =>
            {
                // Opens the home page by a page ID with the "List" argument. The report viewer
                // part below is looked up on this page.
                var homePage = new HomePage(driver, "322a1373-2e60-11e8-9bdf-902b34b816c8", "List");
                // Waits up to five seconds for the portal spinner so that the report viewer part
                // is present before it is looked up.
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
                var reportViewerPart = homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
                // Switches the report viewer to grid mode and then waits for its spinner.
                // ExecuteActionForRow needs the grid rows, which are only reliable once the mode
                // change has finished loading.
                reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                reportViewerPart.WaitUntilSpinnerGone();
                // Runs the "Run Flow" action on the row named "DisplayAttributeTestFlow", which
                // opens the form dialog wrapped on the next line.
                reportViewerPart.ReportViewer.GridView.ExecuteActionForRow("DisplayAttributeTestFlow", "Run Flow");
                // The dialog object is built from the home page because the flow runs in a dialog
                // over that page rather than as a page of its own.
                FormDialog formDialog = new FormDialog(homePage);
                // The same component ID string is used for closeButtonWithCustomStyle in
                // DisplayAttributesTest.
                SilverCloseButton closeButton = formDialog.GetComponentByID<SilverCloseButton>("8b9d529b-72c1-4b2d-8dd4-a7f56ce389e9");
                FrameworkUnitTestAssertion.Assert(closeButton.IsLoaded, "Fail: CLose button is not loaded on the form dialog.");
                // The expected label is a C# literal with \" and \\ escapes, so the button text
                // must contain literal quote and backslash characters. Any change to the
                // configured label must keep this literal character for character.
                closeButton.AssertUntilTextMatch("Close Button \"`~!@#$%^&*(\")_+=-`{12}][\\|;:/?.'>,</*-+.~!@#$%^&*(\")_+=-`{0O}][\\|;:/?.'>,</*-+.",
                    "Given text with special character is not displayed on close button.");
                // Clicking the close button is expected to close the whole form dialog.
                // IsDialogClosed is checked on the dialog wrapper, not on the button.
                closeButton.Click();
                FrameworkUnitTestAssertion.Assert(formDialog.IsDialogClosed(),
                    "Fail: After clicking on close button form dialog does not get close.");
            }));
        }

        [Test]
        public void BasicPropertyTest()
        {
            // Covers the close button's basic properties on the first form, then four
            // confirmation-text sources on the second form. Text typed on the first form is what
            // the data-mapping button shows later.
            WebTestRunner.RunTest((driver =>
            {
                // Opens a run-flow page by its ID. The first form has two text boxes, a Next
                // button, the close button and three text boxes that feed the confirmation texts.
                var runFlowTestPage = new RunFlowPage(driver, "e4f08b82-2dcd-11e8-9bdf-902b34b816c8");
                // Both text boxes are filled with "Hello" and "Hola" before the close button's
                // display, enabled state and text are checked.
                var firstTextbox = runFlowTestPage.GetComponentByID<SilverTextBox>("abe84452-b13a-4bb3-bb6b-fc9e2603a74d");
                var secondTextbox = runFlowTestPage.GetComponentByID<SilverTextBox>("e7022056-10b5-4fd6-8c2d-e14b039eb109");
                FrameworkUnitTestAssertion.Assert(firstTextbox.IsLoaded, "Fail: First TextBox is not loaded on the form.");
                FrameworkUnitTestAssertion.Assert(secondTextbox.IsLoaded, "Fail: Second TextBox is not loaded on the form.");
                //Checking the visibility and enability of close Button
                var NextButton = runFlowTestPage.GetComponentByID<SilverButton>("2d970985-3cf8-404a-8478-fe0d70dd470d");
                // The Next button is clicked later to submit this form. It must be loaded before
                // any of the second-form checks can run.
                FrameworkUnitTestAssertion.Assert(NextButton.IsLoaded, "Fail: Next button is not loaded on the form.");

                var closeButton = runFlowTestPage.GetComponentByID<SilverCloseButton>("9dfb3c78-a5b1-4d64-90f8-289150175b4e");
                FrameworkUnitTestAssertion.Assert(closeButton.IsLoaded, "Fail: SilverCloseButton is not loaded on the form.");
                // IsSemantic is asserted as an extra property of the close button control, next to
                // the load check.
                FrameworkUnitTestAssertion.Assert(closeButton.IsSemantic(), "Fail: Silver close control is not semantic control.");

                // Checking elements for close button's confirmation properties
                var confirmationTextbox = runFlowTestPage.GetComponentByID<SilverTextBox>("1c951c5a-a96d-4818-b210-ddb6bf391b8e");
                // These three text boxes are filled after the first confirmation dialog is
                // dismissed. Their values travel with the form to the second form's data-mapping
                // close button.
                var yesTextbox = runFlowTestPage.GetComponentByID<SilverTextBox>("960b74ba-1924-4e7c-b32c-ac679177d7b1");
                var noTextbox = runFlowTestPage.GetComponentByID<SilverTextBox>("db38327e-e6bb-47e5-95d4-a4a17c72dd0f");
                FrameworkUnitTestAssertion.Assert(confirmationTextbox.IsLoaded, "Fail: TextBox for confirmation message is not loaded on the form.");
                FrameworkUnitTestAssertion.Assert(yesTextbox.IsLoaded, "Fail: TextBox for Yes Button is not loaded on the form.");
                FrameworkUnitTestAssertion.Assert(noTextbox.IsLoaded, "Fail: TextBox for No Button is not loaded on the form.");

                // Gives both text boxes values before the close button's state and style checks.
                firstTextbox.Text = "Hello";
                secondTextbox.Text = "Hola";
                FrameworkUnitTestAssertion.Assert(closeButton.IsDisplayed, " Close Button is not visible");
                FrameworkUnitTestAssertion.Assert(closeButton.IsEnabled, " Close Button is not enable");
                // The text is compared with Equals, so it must be exactly "Close Button", with no
                // extra whitespace or case change.
                FrameworkUnitTestAssertion.Assert(closeButton.Text.Equals("Close Button"), "On CloseButton expected text " +
                    " is: 'Close Button' ,but recieved - " + closeButton.Text);
                // Checks that the configured background override shows in the computed style as
                // rgba(255, 255, 102, 1).
                closeButton.CssValue("background-color", "rgba(255, 255, 102, 1)", "Background color is not getting override to given color");

                // Compares the button's help message with the shared WebTestConstants.HelpMessage.
                // Changing that constant changes what this control must show.
                FrameworkUnitTestAssertion.Assert(closeButton.HelpMessage == WebTestConstants.HelpMessage, "Fail: Help " +
                    "message does not matched. Expected '" + WebTestConstants.HelpMessage + "' and actual is '" +
                    closeButton.HelpMessage + "'");

                // ClickToConfirm with no arguments opens the confirmation dialog without naming
                // the Yes and No texts. Only the message is compared, as the comment below
                // explains.
                var dialog = closeButton.ClickToConfirm();
                // Only dialog's text will be considered when text for No and Yes will be in accordance with its language (i.e. en-US)
                FrameworkUnitTestAssertion.Assert(dialog.GetMessage().Equals("Confirmation For Close Button !!!!!!!!!!!!!!!!!!"), "On opening of confirmation dialog, Confirmation message " +
                       "expected : Confirmation For Close Button !!!!!!!!!!!!!!!!!! ,but recieved - " + dialog.GetMessage());
                // Answers No so the flow stays on the first form. Answering Yes would close it and
                // the later steps would have nothing to act on.
                dialog.ClickNo();

                // These three values must be typed before Next is clicked. The data-mapping button
                // on the second form is expected to show exactly "Confirmation Message Text From
                // First Form", "Yes From Data Mapping" and "No From Data Mapping".
                confirmationTextbox.Text = "Confirmation Message Text From First Form";
                yesTextbox.Text = "Yes From Data Mapping";
                noTextbox.Text = "No From Data Mapping";

                //clicking on next button, to go second form.
                NextButton.Click();
                // Waits for the submit to finish so that every GetComponentByID call below finds
                // controls on the second form, not the first.
                runFlowTestPage.WaitForFormSubmit();

                // Checking close buttons for different behavior of confirmation dialog.
                var closeButtonWithConfirmationTextFromControlLevel = runFlowTestPage.GetComponentByID<SilverCloseButton>("dba52bee-997d-48b1-842a-fd20ae12723e");
                // The second form carries four close buttons, one for each source of confirmation
                // text: control level, data name, data mapping and data flow. Each one is checked
                // as loaded before use.
                FrameworkUnitTestAssertion.Assert(closeButtonWithConfirmationTextFromControlLevel.IsLoaded, "Fail: SilverCloseButton as 'closeButtonWithConfirmationTextFromControlLevel' is not loaded on the second form.");
                var closeButtonWithConfirmationTextFromDataName = runFlowTestPage.GetComponentByID<SilverCloseButton>("5e2c4ed3-a9cf-4e53-b845-aa3df255b478");
                FrameworkUnitTestAssertion.Assert(closeButtonWithConfirmationTextFromDataName.IsLoaded, "Fail: SilverCloseButton as 'closeButtonWithConfirmationTextFromDataName' is not loaded on the second form.");
                var closeButtonWithConfirmationTextFromDataMapping = runFlowTestPage.GetComponentByID<SilverCloseButton>("6eb4f353-09ec-4303-bd20-29e26cab6777");
                FrameworkUnitTestAssertion.Assert(closeButtonWithConfirmationTextFromDataMapping.IsLoaded, "Fail: SilverCloseButton as 'closeButtonWithConfirmationTextFromDataMapping' is not loaded on the second form.");
                var closeButtonWithConfirmationTextFromDataFlow = runFlowTestPage.GetComponentByID<SilverCloseButton>("771914aa-fa2a-42b9-bbb1-a91c8fd74bdc");
                FrameworkUnitTestAssertion.Assert(closeButtonWithConfirmationTextFromDataFlow.IsLoaded, "Fail: SilverCloseButton as 'closeButtonWithConfirmationTextFromDataFlow' is not loaded on the second form.");

                // Checking elements for different behavior of dataflow
                var messageFromDataTable = runFlowTestPage.GetComponentByID<SilverTextBox>("39d76715-2076-42b8-8948-8a87f4433790");
                // These three text boxes are filled near the end of the test. The data flow
                // started by the event hyperlink passes their values to the data-flow close
                // button's dialog.
                var yesTextFromDatatable = runFlowTestPage.GetComponentByID<SilverTextBox>("824fee49-21d6-47e0-9960-7dfa1bcc76f4");
                var noFromDatatable = runFlowTestPage.GetComponentByID<SilverTextBox>("5ba14628-a026-421b-9941-6ddeb4a64c63");
                FrameworkUnitTestAssertion.Assert(messageFromDataTable.IsLoaded, "Fail: TextBox for confirmation message is not loaded on the second form.");
                FrameworkUnitTestAssertion.Assert(yesTextFromDatatable.IsLoaded, "Fail: TextBox for Yes Button is not loaded on the second form.");
                FrameworkUnitTestAssertion.Assert(noFromDatatable.IsLoaded, "Fail: TextBox for No Button is not loaded on the second form.");
                // The hyperlink runs the data flow. It also sits right after the control-level
                // close button in tab order, which the first Tabout check relies on.
                var eventHyperlinkToRunDataFlow = runFlowTestPage.GetComponentByID<SilverEventHyperlink>("c6495309-4f31-456b-8093-694f65d0decc");
                FrameworkUnitTestAssertion.Assert(eventHyperlinkToRunDataFlow.IsLoaded, "Fail: SilverEventHyperlink is not loaded on the second form.");

                // On second page, Assert for Close buttons
                var dialogForCloseButtonOnSecondPage = closeButtonWithConfirmationTextFromControlLevel.ClickToConfirm("TestingYesButton", "TestingNoButton");
                // ClickToConfirm is given the expected Yes and No button texts. The message is
                // then compared separately with Equals.
                FrameworkUnitTestAssertion.Assert(dialogForCloseButtonOnSecondPage.GetMessage().Equals("Testing Confirmation Dialog Text From DataName"), "Fail: Confirmation Message given from Control " +
                          "level does not match. Expected: 'Testing Confirmation Dialog Text From DataName' but Getting: '" + dialogForCloseButtonOnSecondPage.GetMessage() + "'");
                // On clicking No on confirmation dialog, focus will remain at same button.
                dialogForCloseButtonOnSecondPage.ClickNo();
                // After No, focus is expected to come back to the button that opened the dialog.
                // The Tabout checks below start from that focused button.
                FrameworkUnitTestAssertion.Assert(closeButtonWithConfirmationTextFromControlLevel.IsActive(), "Fail: After clicking on NoButton on confirmation " +
                   "dialog, same close button is not focused.");
                // On pressing tab key, focus moves to another Button or Item to which close button is moving.
                closeButtonWithConfirmationTextFromControlLevel.Tabout();
                // The tab order on the second form, as these checks require, is: control-level
                // button, hyperlink, then separately data-name button, data-mapping button,
                // data-flow button.
                FrameworkUnitTestAssertion.Assert(eventHyperlinkToRunDataFlow.IsActive(), "Fail: After tabbing out from closeButtonWithConfirmationTextFromControlLevel, " +
                    "eventHyperlinkToRunDataFlow is not focused.");

                var dialogForCloseButtonOnSecondPage1 = closeButtonWithConfirmationTextFromDataName.ClickToConfirm("TextForYesButtonFromDataName", "TextForNoButtonFromDataName");
                FrameworkUnitTestAssertion.Assert(dialogForCloseButtonOnSecondPage1.GetMessage().Equals("Confirmation Message From DataName"), "Fail: Confirmation Message given From DataName " +
                          "from Flow does not match. Expected: 'Confirmation Message From DataName' but Getting: '" + dialogForCloseButtonOnSecondPage1.GetMessage() + "'");
                dialogForCloseButtonOnSecondPage1.ClickNo();
                FrameworkUnitTestAssertion.Assert(closeButtonWithConfirmationTextFromDataName.IsActive(), "Fail: After clicking on NoButton on confirmation " +
                   "dialog, same close button is not focused.");
                closeButtonWithConfirmationTextFromDataName.Tabout();
                // After tabbing from the data-name button, focus must land on the data-mapping
                // button.
                FrameworkUnitTestAssertion.Assert(closeButtonWithConfirmationTextFromDataMapping.IsActive(), "Fail: After tabbing out from closeButtonWithConfirmationTextFromDataName, " +
                    "closeButtonWithConfirmationTextFromControlLevel is not focused.");

                // The expected texts are exactly the three values typed on the first form, so they
                // show the values were carried through the form submit.
                var dialogForCloseButtonOnSecondPage2 = closeButtonWithConfirmationTextFromDataMapping.ClickToConfirm("Yes From Data Mapping", "No From Data Mapping");
                FrameworkUnitTestAssertion.Assert(dialogForCloseButtonOnSecondPage2.GetMessage().Equals("Confirmation Message Text From First Form"), "Fail: Confirmation Message given via Form Mapping from First Form " +
                          "does not match. Expected: 'Confirmation Message Text From First Form' but Getting: '" + dialogForCloseButtonOnSecondPage2.GetMessage() + "'");
                dialogForCloseButtonOnSecondPage2.ClickNo();
                FrameworkUnitTestAssertion.Assert(closeButtonWithConfirmationTextFromDataMapping.IsActive(), "Fail: After clicking on NoButton on confirmation " +
                   "dialog, same close button is not focused.");
                closeButtonWithConfirmationTextFromDataMapping.Tabout();
                // After tabbing from the data-mapping button, focus must land on the data-flow
                // button, which is used next.
                FrameworkUnitTestAssertion.Assert(closeButtonWithConfirmationTextFromDataFlow.IsActive(), "Fail: After tabbing out from closeButtonWithConfirmationTextFromDataMapping, " +
                    "closeButtonWithConfirmationTextFromDataName is not focused.");

                // Setting values to show on dialog
                messageFromDataTable.Text = "Message From DataFlow";
                // These values only reach the data-flow button's dialog once the hyperlink runs
                // the data flow. Typing them alone is not expected to change the dialog.
                yesTextFromDatatable.Text = "Yes From Data Flow";
                noFromDatatable.Text = "No From Data Flow";

                // First case
                var dialogForCloseButtonOnSecondPage3 = closeButtonWithConfirmationTextFromDataFlow.ClickToConfirm("Yes", "No");
                // First case: before the data flow runs, the dialog message is expected to be the
                // empty string and the buttons plain "Yes" and "No".
                FrameworkUnitTestAssertion.Assert(dialogForCloseButtonOnSecondPage3.GetMessage().Equals(""), "Fail: Confirmation Message given From DataName " +
                          "from Flow is not matching.");
                // Dismisses the dialog and waits for the form before clicking the hyperlink, so
                // the data flow starts from a settled form.
                dialogForCloseButtonOnSecondPage3.ClickNo();
                // Text in textbox will appear after data flow run.
                runFlowTestPage.WaitForFormSubmit();
                // Clicking the hyperlink runs the data flow. That flow is what fills
                // messageTextBox and the data-flow button's confirmation texts.
                eventHyperlinkToRunDataFlow.Click();

                // Second case
                var messageTextBox = runFlowTestPage.GetComponentByID<SilverTextBox>("7fa7e3a8-29f2-43f4-a98f-0aa504a5d53c");
                // Passes a five-second TimeSpan to the text check. The flow result in
                // messageTextBox confirms the flow has run before the dialog is opened again.
                messageTextBox.AssertUntilTextMatch("Message From DataFlow",
                    "Data flow does not run when clicked on Event button. Textbox value does not match, Expected:Message From DataFlow", TimeSpan.FromSeconds(5));
                // Second case: the same button now opens a dialog with the values typed into the
                // three data-table text boxes. This shows that the data flow changed its
                // confirmation texts.
                var dialogForCloseButtonOnSecondPage4 = closeButtonWithConfirmationTextFromDataFlow.ClickToConfirm("Yes From Data Flow", "No From Data Flow");
                FrameworkUnitTestAssertion.Assert(dialogForCloseButtonOnSecondPage4.GetMessage().Equals("Message From DataFlow"), "Fail: Confirmation Message given From DataFlow " +
                          "does not match. Expected: 'Message From DataFlow' but Getting: '" + dialogForCloseButtonOnSecondPage4.GetMessage() + "'");
                dialogForCloseButtonOnSecondPage4.ClickNo();
                // Checks once more that No returns focus to the opening button, this time for the
                // data-flow source.
                FrameworkUnitTestAssertion.Assert(closeButtonWithConfirmationTextFromDataFlow.IsActive(), "Fail: After clicking on NoButton on confirmation " +
                   "dialog, same close button is not focused.");
            }));
        }

        [Test]
        public void DisplayAttributesTest()
        {
            // Checks computed CSS on three close buttons whose styles come from different sources:
            // custom style properties, the form font and a CSS class.
            WebTestRunner.RunTest((driver =>
            {
                // This page ID is also used by TranslationTest, but that test opens it with
                // credential arguments.
                var runFlowTestPage = new RunFlowPage(driver, "e4f883cd-2e77-11e8-9bdf-902b34b816c8");
                var closeButtonWithCustomStyle = runFlowTestPage.GetComponentByID<SilverCloseButton>("8b9d529b-72c1-4b2d-8dd4-a7f56ce389e9");
                var closeButtonWithFormFont = runFlowTestPage.GetComponentByID<SilverCloseButton>("6f5a0262-0246-4baf-b14c-43a0653e647c");
                var closeButtonWithCssClass = runFlowTestPage.GetComponentByID<SilverCloseButton>("864a07b6-e169-46c7-adbc-a878d2921d63");
                FrameworkUnitTestAssertion.Assert(closeButtonWithCustomStyle.IsLoaded, "Fail: SilverCloseButton with custom style is not loaded on the form.");
                FrameworkUnitTestAssertion.Assert(closeButtonWithFormFont.IsLoaded, "Fail: SilverCloseButton with font format is not loaded on the form.");
                FrameworkUnitTestAssertion.Assert(closeButtonWithCssClass.IsLoaded, "Fail: SilverCloseButton with CSS style is not loaded on the form.");

                //Testing custom styles applied using different properties on closeButtonWithCustomStyle.
                FrameworkUnitTestAssertion.Assert(closeButtonWithCustomStyle.HasFontFamily("Courier New"), "Fail: Invalid Font-Family is applied on closeButtonWithCustomStyle.");
                // Each CssValue call takes the CSS property, the expected computed value and the
                // failure message. Colors are written in rgba(r, g, b, a) form, and weight uses
                // the numeric "700".
                closeButtonWithCustomStyle.CssValue("font-size", "22px", "Fail: Invalid Font-Size is applied on closeButtonWithCustomStyle.");
                closeButtonWithCustomStyle.CssValue("color", "rgba(255, 0, 0, 1)", "Fail: Invalid Font-Color is applied on closeButtonWithCustomStyle.");
                closeButtonWithCustomStyle.CssValue("background-color", "rgba(227, 209, 241, 1)", "Fail: Invalid Background-Color is applied on closeButtonWithCustomStyle.");
                closeButtonWithCustomStyle.CssValue("font-weight", "700", "Fail: Invalid Font-Weight is applied on closeButtonWithCustomStyle.");
                // Only the custom-style button expects "underline" and "italic". The other two
                // buttons expect "none" and "normal", which keeps the three style sources apart.
                closeButtonWithCustomStyle.CssValue("text-decoration", "underline", "Fail: Invalid Text-Decoration is applied on closeButtonWithCustomStyle.");
                closeButtonWithCustomStyle.CssValue("font-style", "italic", "Fail: Invalid Font-Style is applied on closeButtonWithCustomStyle.");

                //Testing form font applied using different properties on closeButtonWithFormFont.
                FrameworkUnitTestAssertion.Assert(closeButtonWithFormFont.HasFontFamily("Times New Roman"), "Fail: Invalid Font-Family is applied on closeButtonWithFormFont.");
                closeButtonWithFormFont.CssValue("font-size", "15px", "Fail: Invalid Font-Size is applied on closeButtonWithFormFont.");
                closeButtonWithFormFont.CssValue("color", "rgba(0, 0, 0, 1)", "Fail: Invalid Font-Color is applied on closeButtonWithFormFont.");
                closeButtonWithFormFont.CssValue("background-color", "rgba(209, 237, 255, 1)", "Fail: Invalid Background-Color is applied on closeButtonWithFormFont.");
                closeButtonWithFormFont.CssValue("font-weight", "700", "Fail: Invalid Font-Weight is applied on closeButtonWithFormFont.");
                closeButtonWithFormFont.CssValue("text-decoration", "none", "Fail: Invalid Text-Decoration is applied on closeButtonWithFormFont.");
                closeButtonWithFormFont.CssValue("font-style", "normal", "Fail: Invalid Font-Style is applied on closeButtonWithFormFont.");

                //Testing css class rule applied using different properties on closeButtonWithCssClass.
                FrameworkUnitTestAssertion.Assert(closeButtonWithCssClass.HasFontFamily("Times New Roman"), "Fail: Invalid Font-Family is applied on closeButtonWithCssClass.");
                // The CSS class rule is expected to give 18px white text on rgba(42, 164, 235, 1).
                closeButtonWithCssClass.CssValue("font-size", "18px", "Fail: Invalid Font-Size is applied on closeButtonWithCssClass.");
                closeButtonWithCssClass.CssValue("color", "rgba(255, 255, 255, 1)", "Fail: Invalid Font-Color is applied on closeButtonWithCssClass.");
                closeButtonWithCssClass.CssValue("background-color", "rgba(42, 164, 235, 1)", "Fail: Invalid Background-Color is applied on closeButtonWithCssClass.");
                closeButtonWithCssClass.CssValue("font-weight", "700", "Fail: Invalid Font-Weight is applied on closeButtonWithCssClass.");
                closeButtonWithCssClass.CssValue("text-decoration", "none", "Fail: Invalid Text-Decoration is applied on closeButtonWithCssClass.");
                closeButtonWithCssClass.CssValue("font-style", "normal", "Fail: Invalid Font-Style is applied on closeButtonWithCssClass.");
            }));
        }

        [Test]
        public void KeyTriggerTest()
        {
            // Walks the close button's key triggers in order: v runs validation, d runs a data
            // flow, c moves focus and t triggers an action. Focus is put back on the button
            // between steps.
            WebTestRunner.RunTest((driver =>
            {
                var runFlowTestPage = new RunFlowPage(driver, "5223470a-2e83-11e8-9bdf-902b34b816c8");
                // Waits for the portal spinner before the controls are looked up. The
                // focus-on-load check below needs the form fully rendered.
                runFlowTestPage.WaitForPortalSpinner();
                var firstTextbox = runFlowTestPage.GetComponentByID<SilverTextBox>("abe84452-b13a-4bb3-bb6b-fc9e2603a74d");
                var secondTextbox = runFlowTestPage.GetComponentByID<SilverTextBox>("e7022056-10b5-4fd6-8c2d-e14b039eb109");
                FrameworkUnitTestAssertion.Assert(firstTextbox.IsLoaded, "Fail: First TextBox is not loaded on the form.");
                FrameworkUnitTestAssertion.Assert(secondTextbox.IsLoaded, "Fail: Second TextBox is not loaded on the form.");
                //Checking the visibility and enability of close Button
                var nextButton = runFlowTestPage.GetComponentByID<SilverButton>("2d970985-3cf8-404a-8478-fe0d70dd470d");
                FrameworkUnitTestAssertion.Assert(nextButton.IsLoaded, "Fail: Next button is not loaded on the form.");

                var closeButton = runFlowTestPage.GetComponentByID<SilverCloseButton>("9dfb3c78-a5b1-4d64-90f8-289150175b4e");
                FrameworkUnitTestAssertion.Assert(closeButton.IsLoaded, "Fail: SilverCloseButton is not loaded on the form.");
                // Per its message, the button has tab index 1, so it is expected to hold focus as
                // soon as the form loads. That lets the first key go straight to it.
                FrameworkUnitTestAssertion.Assert(closeButton.IsActiveWithWait(), "Fail: SilverCloseButton control " +
                    "with tabIndex 1 does not have focus on form load.");

                // Key v is expected to run validation while the first text box is still empty,
                // producing the message "TextBox can not be empty.".
                closeButton.SendKey("v");
                FrameworkUnitTestAssertion.Assert(firstTextbox.HasValidationWithMessage("TextBox can not be empty."),
                    " Fail: KeyTrigger - Run Validation, firstTextBox control does not have validation after pressing key '" +
                    "v" + "'.");
                // Fills the first text box and puts focus back on the close button. Typing moved
                // focus away, and later keys must reach the button.
                firstTextbox.Text = "Testing";
                closeButton.SetFocus();
                FrameworkUnitTestAssertion.Assert(closeButton.IsActive(), "Fail: SilverCloseButton control does not " +
                    "get focused, even after setting focus on it.");
                // Key d runs the data flow that copies the first text box into the second. So the
                // second box is expected to read "Testing", the value typed just above.
                closeButton.SendKey("d");
                secondTextbox.AssertUntilTextMatch("Testing", "Fail: KeyTrigger - Run DataFlow , Text of secondTextBox is not matching with text of firstTextBox after running data flow by pressing key '"
                                + "d" + "'.");

                // Focus must still be on the close button after the data flow, otherwise key c
                // would not reach it.
                FrameworkUnitTestAssertion.Assert(closeButton.IsActive(), "Fail: The focus of SilverCloseButton control has gone, after running data flow.");
                // Key c is expected to move focus to the Next button. That is why SetFocus is
                // needed again before the last key.
                closeButton.SendKey("c");
                FrameworkUnitTestAssertion.Assert(nextButton.IsActive(), "Fail: KeyTrigger - Goto Control, nextButton control does not " +
                    "get focused, even after setting focus on it by pressing key '" + "c" + "'.");
                closeButton.SetFocus();
                FrameworkUnitTestAssertion.Assert(closeButton.IsActiveWithWait(), "Fail: SilverCloseButton control does not " +
                    "get focused, even after setting focus on it, after going to nextButton control");

                // Key t triggers the Next button's click, which submits the form.
                // WaitForFormSubmit below waits for the second form.
                closeButton.SendKey("t");
                // Checking for visibility of next Button from Second form, that will be only possible, when next button gets clicked by SilverCloseButton's keytrigger.
                runFlowTestPage.WaitForFormSubmit();
                // The second form's Next button has the same component ID as the first. It is
                // fetched again after the submit, and loading it shows the submit happened.
                var nextButtonFromSecondForm = runFlowTestPage.GetComponentByID<SilverButton>("2d970985-3cf8-404a-8478-fe0d70dd470d");
                FrameworkUnitTestAssertion.Assert(nextButtonFromSecondForm.IsLoaded, "KeyTrigger - TrigerAction, SecondFormnextButton control does not " +
                    "displayed on second form, after pressing key '" + "t" + "' to trigger action (i.e. click on nextButton).");

            }));
        }

        [Test]
        public void VisibilityRuleTest()
        {
            // Checks the close button's initial hidden and disabled states, the rules that reveal
            // and enable it from text box input, and the same states driven by checkbox values
            // across forms.
            WebTestRunner.RunTest((driver =>
            {
                // The first form has two text boxes. Text typed into them drives the close
                // button's visibility and enable rules.
                var runFlowTestPage = new RunFlowPage(driver, "a6595355-30c1-11e8-9bdf-902b34b816c8");
                var firstTextbox = runFlowTestPage.GetComponentByID<SilverTextBox>("615b686b-e440-45e6-9256-cf162be275f8");
                var secondTextbox = runFlowTestPage.GetComponentByID<SilverTextBox>("03d22774-e062-473a-a059-ed9fb0f6f7fe");
                FrameworkUnitTestAssertion.Assert(firstTextbox.IsLoaded, "Fail: First TextBox is not loaded on the form.");
                FrameworkUnitTestAssertion.Assert(secondTextbox.IsLoaded, "Fail: Second TextBox is not loaded on the form.");
                //Checking the visibility and enability of close Button
                var nextButton = runFlowTestPage.GetComponentByID<SilverButton>("68c2d54a-5ead-403d-8a82-94f1ecd28fb9");
                // The close button starts hidden and disabled. Each WithWait check allows for the
                // rule to apply after input.
                var syverCloseButton = runFlowTestPage.GetComponentByID<SilverCloseButton>("bd5992d4-eed3-46fe-ab2f-c29601cee099");

                // Checking initial visibility
                FrameworkUnitTestAssertion.Assert(syverCloseButton.IsHiddenWithWait(), "Fail: silverCloseButton control is still visible when InitiallyVisible is set to false.");

                // Checking visibility through visiblitiy rule.
                firstTextbox.Text = "show";
                FrameworkUnitTestAssertion.Assert(syverCloseButton.IsVisibleWithWait(), "Fail: silverCloseButton control is not visible, even after " +
                    "entering '" + "show" + "' text into FirstsilverTextBox. ");

                // Checking initial enability
                FrameworkUnitTestAssertion.Assert(syverCloseButton.IsDisabledWithWait(), "Fail: silverCloseButton control is still enable " +
                    "when InitiallyEnable is set to false.");

                // Checking enability through visiblitiy rule.
                secondTextbox.Text = "enable";
                FrameworkUnitTestAssertion.Assert(syverCloseButton.IsEnabledWithWait(), "Fail: silverCloseButton control is not enable, even after " +
                    "entering '" + "enable" + "' text into secondsilverTextBox. ");

                // Submits the first form. The close buttons on the next form are fetched fresh
                // after WaitForFormSubmit.
                nextButton.Click();
                runFlowTestPage.WaitForFormSubmit();

                var silverCloseButtonOnNextForm = runFlowTestPage.GetComponentByID<SilverCloseButton>("bd5992d4-eed3-46fe-ab2f-c29601cee099");
                var secondSilverCloseButtonOnNextForm = runFlowTestPage.GetComponentByID<SilverCloseButton>("e04af32d-611c-47c3-a4c4-00ed9cdb75ca");
                var previousButtonOnNextForm = runFlowTestPage.GetComponentByID<SilverPreviousButton>("44108314-5df4-40c0-a720-ba7760283a05");
                // On the next form, one close button (same ID as before) starts hidden and a
                // second one starts disabled.
                FrameworkUnitTestAssertion.Assert(silverCloseButtonOnNextForm.IsHiddenWithWait(), "Fail: firstCloseButtonOnNextForm control is still visible when InitiallyVisible is set to false.");
                FrameworkUnitTestAssertion.Assert(secondSilverCloseButtonOnNextForm.IsDisabledWithWait(), "Fail: secondCloseButtonOnNextForm control is still enabled when InitiallyEnable is set to false.");

                // Previous goes back to a form that shows two checkboxes. Their values drive the
                // close buttons on the form reached by the next Next.
                previousButtonOnNextForm.Click();
                runFlowTestPage.WaitForFormSubmit();

                var visibleSilverCheckBox = runFlowTestPage.GetComponentByID<SilverCheckBox>("5af02157-f11a-412f-a07e-75654caad7f1");
                var enableSilverCheckBox = runFlowTestPage.GetComponentByID<SilverCheckBox>("2dd8c171-5e41-40e9-b0ec-ca523ae87ec0");
                FrameworkUnitTestAssertion.Assert(visibleSilverCheckBox.IsLoaded, "Fail: visibleSilverCheckBox is not loaded on the form.");
                FrameworkUnitTestAssertion.Assert(enableSilverCheckBox.IsLoaded, "Fail: EnableSilverCheckBox is not loaded on the form.");

                var nextButton2 = runFlowTestPage.GetComponentByID<SilverButton>("68c2d54a-5ead-403d-8a82-94f1ecd28fb9");
                FrameworkUnitTestAssertion.Assert(nextButton2.IsLoaded, "Fail: SilverButton is not loaded on the form.");

                // Setting both checkboxes to true and submitting is expected to show the first
                // close button and enable the second one on the following form.
                visibleSilverCheckBox.Value = true;
                enableSilverCheckBox.Value = true;
                nextButton2.Click();
                runFlowTestPage.WaitForFormSubmit();

                // Both buttons are fetched again after the submit because the form has changed
                // since they were last looked up.
                var silverCloseButtonOnSecondForm = runFlowTestPage.GetComponentByID<SilverCloseButton>("bd5992d4-eed3-46fe-ab2f-c29601cee099");
                var secondSilverCloseButtonOnSecondForm = runFlowTestPage.GetComponentByID<SilverCloseButton>("e04af32d-611c-47c3-a4c4-00ed9cdb75ca");
                FrameworkUnitTestAssertion.Assert(silverCloseButtonOnSecondForm.IsVisibleWithWait(), "Fail: silverCloseButtonOnSecondForm control is not visible, even when " +
                        "we pass value to visibleSilverCheckBox on first form as true.");
                FrameworkUnitTestAssertion.Assert(secondSilverCloseButtonOnSecondForm.IsEnabledWithWait(), "Fail: silverCloseButtonOnSecondForm control is not enabled, even when " +
                        "we pass value to EnableSilverCheckBox on first form as true.");
            }));
        }

        [Test]
        public void TranslationTest()
        {
            // Checks that a close button with its translate-text property on shows translated
            // text, while one with it off keeps its source text.
            WebTestRunner.RunTest((driver =>
            {
                // Opens the same page as DisplayAttributesTest, but with the account and password
                // arguments instead of the two-argument constructor. The translated-text check
                // depends on that login.
                var runFlowTestPage = new RunFlowPage(driver, "e4f883cd-2e77-11e8-9bdf-902b34b816c8", "TRANSLATION ACCOUNT", "<password>");
                var closeButtonWithTranslateProperty = runFlowTestPage.GetComponentByID<SilverCloseButton>("77fd744b-89aa-4b57-913c-b6633fc9dfae");
                var closeButtonWithoutTranslateProperty = runFlowTestPage.GetComponentByID<SilverCloseButton>("8fb2eb6e-5656-4ba9-8c2d-b7134a1df5ea");
                FrameworkUnitTestAssertion.Assert(closeButtonWithTranslateProperty.IsLoaded, "Fail: SilverCloseButton with translate text property as true is not loaded on the form.");
                FrameworkUnitTestAssertion.Assert(closeButtonWithoutTranslateProperty.IsLoaded, "Fail: SilverCloseButton with translate text property as false is not loaded on the form.");

                // The translated button must read exactly "knopka". The untranslated one must read
                // "Button", so the two texts differ only through the translate setting.
                closeButtonWithTranslateProperty.AssertUntilTextMatch("knopka", "Fail: Control " +
                    "'SilverCloseButton' is expected to have translated text");
                closeButtonWithoutTranslateProperty.AssertUntilTextMatch("Button", "Fail: Control " +
                    "'SilverCloseButton' is not expected to have translated text");
            }));

        }
    }
}
