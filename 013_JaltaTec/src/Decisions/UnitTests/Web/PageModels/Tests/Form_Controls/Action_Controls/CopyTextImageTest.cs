/*
 * These NUnit browser tests drive flow forms through Selenium page models to check the
 * CopyTextImage control. Each test opens one flow by ID inside a WebTestRunner callback and waits
 * for the portal spinner. It then looks up controls by fixed component IDs and checks them with
 * assertions that poll until a value matches. BasicTest copies values into the clipboard and
 * pastes them into a text area, so its steps must run in order. The other tests cover image
 * sources and styling, visibility and enable rules that carry across form navigation, and key
 * triggers.
 */
using JaltaTec.UnitTests;
namespace Decisions.UnitTests.Web.PageModels.Tests.Form_Controls.Action_Controls
{
    using TorveNor.Utilities.FrameworkUnitTests;
    using OpenQA.Selenium;
    using OpenQA.Selenium.Remote;
    using System;
    using NUnit.Framework;
    using JaltaTec.UnitTests.Web;
    using JaltaTec.UnitTests.Web.PageModels;
    using PageModels;
    using PageModels.Controls;
    using JaltaTec.UnitTests.Web.PageModels.Controls;

    /// <summary>
    /// Files the fixture under the "Form Controls" / "Form Action Controls" category pair and marks
    /// it as an NUnit fixture, so each [Test] method below runs on its own.
    /// </summary>
    [FrameworkUnitTestCategory("Form Controls", "Form Action Controls"), TestFixture]
    public class CopyTextImageTest : BaseUnitTest
    {
        /// <summary>
        /// Test CopyTextImage's behaviors for displaying image, copying static text or text from TextArea or TextBox associated with its CopyTextFlowData.
        /// </summary>
        [Test]
        public void BasicTest()
        {
            // All steps run inside the callback, and each page model is built from the driver it
            // receives.
            WebTestRunner.RunTest(driver =>
            {
                // The flow ID selects which flow the page runs, and the wait keeps component
                // lookups from starting while the portal is still loading.
                RunFlowPage testPage = new RunFlowPage(driver, "ba049fad-1213-11eb-9b28-0c9d9266b5e4");
                testPage.WaitForPortalSpinner();
                // Controls are located by their component IDs on the form, so these strings must
                // match the form's design and must change if the form is rebuilt.
                SilverTextBox enableTextBox = testPage.GetComponentByID<SilverTextBox>("868695ec-5b08-4023-a49a-ca470143f4f3");
                SilverTextBox disableTextBox = testPage.GetComponentByID<SilverTextBox>("916f12ec-85a1-4958-97fe-092612a532ff");
                SilverTextArea enableTextArea = testPage.GetComponentByID<SilverTextArea>("1c5d9ec7-24ec-4ea1-adcd-1eaf0fcac1f1");
                SilverTextArea disableTextArea = testPage.GetComponentByID<SilverTextArea>("92efa3bb-7030-48cd-a828-91c9dacfbf37");
                // pasteTextArea is the single paste target reused by every copy check below, so
                // each check overwrites what the previous one left there.
                SilverTextArea pasteTextArea = testPage.GetComponentByID<SilverTextArea>("152ee6a5-ff37-48dc-9afc-5d12146d0396");
                CopyTextImage copyImageForEnableTextBox = testPage.GetComponentByID<CopyTextImage>("c739dc96-b0fa-482d-8dbc-51071282ab4a");
                CopyTextImage copyImageForDisableTextBox = testPage.GetComponentByID<CopyTextImage>("33b9ac8f-09a9-46c0-b848-3c6605b7d345");
                CopyTextImage copyImageForEnableTextArea = testPage.GetComponentByID<CopyTextImage>("c1e71945-a0c2-4b5d-93e6-08ded4628a8d");
                CopyTextImage copyImageForDisableTextArea = testPage.GetComponentByID<CopyTextImage>("c56cdacd-9308-4ed1-b79d-ae063f99b65b");
                SilverButton dataFlowButton = testPage.GetComponentByID<SilverButton>("b26e1b0b-ab85-4304-8a90-c39031d2806d");
                // dataFlowButton is fetched but never used; only the event button below is clicked
                // to run the data flow.
                SilverEventButton button = testPage.GetComponentByID<SilverEventButton>("b2d3576c-4e4b-44a9-9c7e-562488534eee");
                //Assert controls state
                FrameworkUnitTestAssertion.Assert(disableTextArea.IsDisabledWithWait(), "Fail: TextArea is not disable after setting its initially enable property to false.");
                // Initial state comes first: both disabled inputs must really be disabled before
                // their copy images are checked later, and each enabled input must hold its
                // starting value.
                FrameworkUnitTestAssertion.Assert(disableTextBox.IsDisabledWithWait(), "Fail: TextBox is not disable after setting its initially enable property to false.");
                enableTextArea.AssertUntilTextMatch("Input From Flow", "Fail: Enable textArea does not has value given from flow input.");
                enableTextBox.AssertUntilTextMatch("Static Value", "Fail: Enable textBox does not has given static value.");
                // Clicking on the copy button which contains copyTextFlowData with static value associated with enableTextBox, after pasting clicking text into pasteTextArea assert for the validity of static text
                copyImageForEnableTextBox.Click();
                // message begins with Selenium's Control key code followed by " + V" and is typed
                // into the text area as a paste, instead of going through
                // CopyTextButtonTest.PasteCopiedText as the later checks do.
                string message = Keys.Control + " + V";
                pasteTextArea.Text = message;
                pasteTextArea.Tabout();
                // Trim drops leading and trailing whitespace from the pasted result, so a trailing
                // newline from the paste does not fail the equality check; inner line breaks are
                // kept.
                string copiedText = pasteTextArea.Text.Trim();
                FrameworkUnitTestAssertion.Assert(copiedText == "Static Value", $"Fail: TextArea to paste does not has correct text after clicking on the copyImageForEnableTextBox and pasting text into the text area, expected 'Static Value' but getting '{copiedText}'");
                // Clicking on the copy button which contains copyTextFlowData with value bind with enableTextArea, after pasting clicking text into pasteTextArea assert for the validity of copied text
                copyImageForEnableTextArea.Click();
                // The same paste keystrokes replace the area's text, so only the newly copied
                // value is compared, not text left over from the previous paste.
                pasteTextArea.Text = message;
                pasteTextArea.Tabout();
                copiedText = pasteTextArea.Text.Trim();
                FrameworkUnitTestAssertion.Assert(copiedText == "Input From Flow", $"Fail: TextArea to paste does not has correct text after clicking on the copyImageForEnableTextArea and pasting text into the text area, expected 'Input From Flow' but getting '{copiedText}'");
                // Editing both sources checks that each copy image copies the current value of its
                // bound control rather than the value it had at load.
                enableTextBox.Text = "New Value";
                enableTextArea.Clear();
                // Clear, then two appends with a line break between them, build the two-line value
                // "Sample", newline, "Content" that message2 must equal.
                enableTextArea.AppendTextWithNewLine("Sample").AppendText("Content");
                // A single line feed is used because a text area's value always holds "\n" as its
                // line break, whatever the test platform. For "Sample" and "Content" that gives
                // "Sample\nContent" on every platform.
                string message2 = "Sample\nContent";
                enableTextArea.AssertUntilTextMatch(message2, "Fail: Enable textArea does not has entered value.");
                enableTextBox.AssertUntilTextMatch("New Value", "Fail: Enable textBox does not has entered value.");
                // Clicking on the copy button which contains copyTextFlowData with the value associated with enableTextBox, after pasting clicking text into pasteTextArea assert for the validity of the copied value
                copyImageForEnableTextBox.Click();
                // From here on the shared helper from CopyTextButtonTest pastes the clipboard into
                // the area; the result is read back right after it.
                CopyTextButtonTest.PasteCopiedText(pasteTextArea);
                copiedText = pasteTextArea.Text.Trim();
                FrameworkUnitTestAssertion.Assert(copiedText == "New Value", $"Fail: TextArea to paste does not has correct text after clicking on the copyImageForEnableTextBox and pasting text into the text area, expected 'New Value' but getting '{copiedText}'");
                // Clicking on the copy button which contains copyTextFlowData with the value bind with enableTextArea, after pasting clicking text into pasteTextArea assert for the validity of copied value
                copyImageForEnableTextArea.Click();
                CopyTextButtonTest.PasteCopiedText(pasteTextArea);
                copiedText = pasteTextArea.Text.Trim();
                // The comparison is against message2 with its "\n" intact, because Trim only
                // strips the ends and the copied multi-line value keeps its inner line break.
                FrameworkUnitTestAssertion.Assert(copiedText == message2, $"Fail: TextArea to paste does not has correct text after clicking on the copyImageForEnableTextArea and pasting text into the text area, expected '{message2}' but getting '{copiedText}'");
                // Running data flow by clicking on button
                pasteTextArea.Text = "New Text";
                // The disabled controls must still be empty before the flow runs, so the values
                // checked after the click can only come from that run.
                disableTextBox.AssertUntilTextMatch(string.Empty, "Fail: Disable textBox does not has expected value.");
                disableTextArea.AssertUntilTextMatch(string.Empty, "Fail: Disable textArea does not has expected value.");
                // Per the assertions that follow, running the flow puts "admin" into
                // disableTextBox and copies "New Text" from pasteTextArea into disableTextArea.
                button.Click();
                disableTextBox.AssertUntilTextMatch("admin", "Fail: Disable textBox does not has expected value after triggering data flow.");
                disableTextArea.AssertUntilTextMatch("New Text", "Fail: Disable textArea does not has expected value after triggering data flow.");
                // Clicking on the copy button which contains copyTextFlowData with the value associated with disableTextBox, after pasting clicking text into pasteTextArea assert for the validity of the copied value
                copyImageForDisableTextBox.Click();
                CopyTextButtonTest.PasteCopiedText(pasteTextArea);
                copiedText = pasteTextArea.Text.Trim();
                FrameworkUnitTestAssertion.Assert(copiedText == "admin", $"Fail: TextArea to paste does not has correct text after clicking on the copyImageForDisableTextBox and pasting text into the text area, expected 'admin' but getting '{copiedText}'");
                // Clicking on the copy button which contains copyTextFlowData with the value bind with disableTextArea, after pasting clicking text into pasteTextArea assert for the validity of the copied value
                copyImageForDisableTextArea.Click();
                CopyTextButtonTest.PasteCopiedText(pasteTextArea);
                copiedText = pasteTextArea.Text.Trim();
                FrameworkUnitTestAssertion.Assert(copiedText == "New Text", $"Fail: TextArea to paste does not has correct text after clicking on the copyImageForDisableTextArea and pasting text into the text area, expected 'New Text' but getting '{copiedText}'");
                // Running the flow again and checking for the validity of text into pasteTextArea
                testPage = new RunFlowPage(driver, "01b93737-0fac-11eb-9b23-0c9d9266b5e4");
                testPage.WaitForPortalSpinner();
                // The paste area is fetched again from the new page by the same component ID,
                // since the earlier reference belongs to the page that was replaced.
                pasteTextArea = testPage.GetComponentByID<SilverTextArea>("152ee6a5-ff37-48dc-9afc-5d12146d0396");
                FrameworkUnitTestAssertion.Assert(pasteTextArea.IsLoaded, "Fail: TextArea control is not loaded on the form.");
                // The empty check at load makes sure that "New Text" found after the paste comes
                // from the clipboard and not from the form's own data.
                pasteTextArea.AssertUntilTextMatch(string.Empty, "Fail: TextArea to paste does not has correct text at form load.");
                CopyTextButtonTest.PasteCopiedText(pasteTextArea);
                copiedText = pasteTextArea.Text.Trim();
                FrameworkUnitTestAssertion.Assert(copiedText == "New Text", $"Fail: TextArea to paste does not has correct text after running the flow again and pasting the copied text, expected 'New Text' but getting '{copiedText}'");
            });
        }
        /// <summary>
        /// Test CopyTextImage behaviors applied via various properties.
        /// </summary>
        [Test]
        public void BasicPropertyTest()
        {
            // Only display properties are checked here; no values are copied.
            WebTestRunner.RunTest(driver =>
            {
                RunFlowPage testPage = new RunFlowPage(driver, "fb15bd80-12ab-11eb-9b28-0c9d9266b5e4");
                testPage.WaitForPortalSpinner();
                //Get all controls from the form
                CopyTextImage fromLibraryImage = testPage.GetComponentByID<CopyTextImage>("730fd902-cef8-4fb3-94e7-2b25645359c0");
                CopyTextImage fromFileImage = testPage.GetComponentByID<CopyTextImage>("3fecf249-9104-4c6e-a5ec-7c3a101aafd8");
                CopyTextImage urlImage = testPage.GetComponentByID<CopyTextImage>("e587736f-0cc9-4b4a-922e-8205b34439c8");
                //Asserting the images displayed on the controls.
                FrameworkUnitTestAssertion.Assert(fromLibraryImage.IsLoaded, "Fail: Copy Text Image control is not loaded on the form.");
                // The library image is matched by its handler path with a fixed 48 by 48 size and
                // the flag true; the file and URL images below pass false with a plain file name
                // or full URL.
                FrameworkUnitTestAssertion.Assert(fromLibraryImage.HasImage("Handlers/SvgImage.ashx?svgFile=SHARED%20IMAGES%20FOLDER.interface%7Cairplane_100_100.png&width=48&height=48", true), "Fail: Image from library is not displayed on the Copy Text Image control.");
                FrameworkUnitTestAssertion.Assert(fromFileImage.HasImage("Copy_Download.jpg", false), "Fail: Image from file is not displayed on the Copy Text Image control.");
                FrameworkUnitTestAssertion.Assert(urlImage.HasImage("https://previews.123rf.com/images/tmricons/tmricons1510/tmricons151000102/45803681-copy-file-icon-duplicate-document-symbol-.jpg", false), "Fail: Image from URL is not displayed on the Copy Text Image control.");
                // Assert HelpMessage Property 
                string helpMessage = fromLibraryImage.HelpMessage;
                // The help message is read from the library image only and compared with the
                // shared constant in WebTestConstants.
                FrameworkUnitTestAssertion.Assert(helpMessage == WebTestConstants.HelpMessage, $"Fail: Help message does not matched. Expected '{WebTestConstants.HelpMessage}' and actual is '{helpMessage}'");
                // Assert button style
                fromFileImage.AssertButtonStyle("border-bottom-color", "rgba(51, 102, 255, 1)", "Fail: Invalid border-bottom-color is applied on Copy Text Image via CSS Class.");
                fromFileImage.AssertButtonStyle("border-top-color", "rgba(51, 102, 255, 1)", "Fail: Invalid border-top-color is applied on Copy Text Image via CSS Class.");
                fromFileImage.AssertButtonStyle("border-right-color", "rgba(51, 102, 255, 1)", "Fail: Invalid border-right-color is applied on Copy Text Image via CSS Class.");
                // The left border colour differs from the other three, so the check shows each
                // side's colour is applied on its own rather than one value for all borders.
                fromFileImage.AssertButtonStyle("border-left-color", "rgba(0, 128, 0, 1)", "Fail: Invalid border-left-color is applied on Copy Text Image via CSS Class.");
                fromFileImage.AssertButtonStyle("border-style", "solid", "Fail: Invalid border-style is applied on Copy Text Image via CSS Class.");
                fromFileImage.AssertButtonStyle("border-width", "4px", "Fail: Invalid border-width is applied on Copy Text Image via CSS Class.");
                fromFileImage.AssertButtonStyle("border-radius", "4px", "Fail: Invalid border-radius is applied on Copy Text Image via CSS Class.");
            });
        }
        /// <summary>
        /// Test CopyTextImage's behavior using its properties Visible and Enable.
        /// </summary>
        [Test]
        public void VisibilityRuleTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                // The first form's copy image starts hidden and disabled, and two text boxes drive
                // its visibility and enable rules.
                RunFlowPage testPage = new RunFlowPage(driver, "4e85b7e5-1212-11eb-9b28-0c9d9266b5e4");
                testPage.WaitForPortalSpinner();
                //Get all controls from the form
                SilverTextBox showTextBox = testPage.GetComponentByID<SilverTextBox>("22b32a39-25a4-411b-bf1a-b5567d3a45e1");
                SilverTextBox enableTextBox = testPage.GetComponentByID<SilverTextBox>("f5db22a2-192b-488e-a358-f87daf5f65ec");
                CopyTextImage copyImage = testPage.GetComponentByID<CopyTextImage>("97fd332c-111c-4a23-afdd-bf7da378e873");
                SilverButton nextButton = testPage.GetComponentByID<SilverButton>("68c2d54a-5ead-403d-8a82-94f1ecd28fb9");
                // The initial checks use the immediate forms, while the checks after each text
                // entry use the WithWait forms, which give the rule time to apply.
                FrameworkUnitTestAssertion.Assert(!copyImage.IsVisible(), "Fail: CopyTextImage control is still visible when InitiallyVisible is set to false.");
                FrameworkUnitTestAssertion.Assert(copyImage.IsDisabled(), "Fail: CopyTextImage is still enable when InitiallyEnable is set to false.");
                showTextBox.Text = "show";
                // Showing the control must not enable it, so visibility and enable are checked as
                // separate rules.
                FrameworkUnitTestAssertion.Assert(copyImage.IsVisibleWithWait(), "Fail: CopyTextImage control is not visible via visibility rule, after entering 'show' text into showTextBox. ");
                FrameworkUnitTestAssertion.Assert(copyImage.IsDisabled(), "Fail: CopyTextImage control gets enabled after making it visible.");
                enableTextBox.Text = "enable";
                // Once enabled, the control is submitted with the form to reach the second form.
                FrameworkUnitTestAssertion.Assert(copyImage.IsEnabledWithWait(), "Fail: CopyTextImage control is not enable via visibility rule, after entering 'enable' text into enableTextBox.");
                // WaitForFormSubmit holds the test until the next form has loaded, so the lookups
                // that follow find the second form's controls.
                nextButton.Click();
                testPage.WaitForFormSubmit();
                // Assert CopyTextImage again on the second form, it should have inherited remained same behaviors as set on the first form with visibility rule.
                copyImage = testPage.GetComponentByID<CopyTextImage>("a5ba3eb8-02a3-4cd7-8497-20ec6ebf2206");
                CopyTextImage copyImage2 = testPage.GetComponentByID<CopyTextImage>("5ba449a5-1d05-433d-9af2-40470f7566a1");
                SilverPreviousButton previousButton = testPage.GetComponentByID<SilverPreviousButton>("44108314-5df4-40c0-a720-ba7760283a05");
                // Even though the first form's copy image was made visible and enabled, these
                // controls keep their initial hidden and disabled state.
                FrameworkUnitTestAssertion.Assert(!copyImage.IsVisible(), "Fail: CopyTextImage control is still visible when InitiallyVisible is set to false.");
                FrameworkUnitTestAssertion.Assert(copyImage2.IsDisabled(), "Fail: CopyTextImage control is still enabled when InitiallyEnable is set to false.");
                // Go back to first form
                previousButton.Click();
                // After going back, the earlier nextButton reference is replaced by a fresh lookup
                // with the same ID on the reloaded first form.
                testPage.WaitForFormSubmit();
                // All three controls(varying visible behaviors with different field as property value)
                SilverCheckBox rule1CheckBox = testPage.GetComponentByID<SilverCheckBox>("5af02157-f11a-412f-a07e-75654caad7f1");
                SilverCheckBox rule2CheckBox = testPage.GetComponentByID<SilverCheckBox>("2dd8c171-5e41-40e9-b0ec-ca523ae87ec0");
                nextButton = testPage.GetComponentByID<SilverButton>("68c2d54a-5ead-403d-8a82-94f1ecd28fb9");
                // Both checkboxes are set to true before moving on; per the assertions below,
                // their values feed the Visible and Enable flow data of the second form's copy
                // images.
                rule1CheckBox.Value = true;
                rule2CheckBox.Value = true;
                // Running flow by clicking on the nextButton
                nextButton.Click();
                testPage.WaitForFormSubmit();
                // Assert on the second form. CopyTextImage controls two are different controls but they inherited same behaviors, as their property values are coming from same source.
                copyImage = testPage.GetComponentByID<CopyTextImage>("a5ba3eb8-02a3-4cd7-8497-20ec6ebf2206");
                copyImage2 = testPage.GetComponentByID<CopyTextImage>("5ba449a5-1d05-433d-9af2-40470f7566a1");
                // With both checkboxes true, copyImage must become visible and copyImage2 enabled,
                // the reverse of the state seen on the first visit.
                FrameworkUnitTestAssertion.Assert(copyImage.IsVisibleWithWait(), "Fail: CopyTextImage control is not visible, even when passing value as true to its Visible Flow Data.");
                FrameworkUnitTestAssertion.Assert(!copyImage2.IsDisabled(), "Fail: CopyTextImage control is not enabled, even when passing value as true to its Enable Flow Data.");
            });
        }
        /// <summary>
        /// Test CopyTextImage behavior based on key triggers.
        /// </summary>
        [Test]
        public void KeyTriggerTest()
        {
            // Each key sent to the focused copy image runs a different configured trigger: v
            // validates, d runs a data flow, c moves focus and t triggers an action.
            WebTestRunner.RunTest(driver =>
            {
                //Get all controls of form
                RunFlowPage testPage = new RunFlowPage(driver, "dc5e9fe2-1212-11eb-9b28-0c9d9266b5e4");
                testPage.WaitForPortalSpinner();
                // firstTextBox starts empty, so the validation trigger has something to report.
                SilverTextBox firstTextBox = testPage.GetComponentByID<SilverTextBox>("abe84452-b13a-4bb3-bb6b-fc9e2603a74d");
                SilverTextBox secondTextBox = testPage.GetComponentByID<SilverTextBox>("e7022056-10b5-4fd6-8c2d-e14b039eb109");
                SilverButton nextButton = testPage.GetComponentByID<SilverButton>("2d970985-3cf8-404a-8478-fe0d70dd470d");
                CopyTextImage copyTextImage = testPage.GetComponentByID<CopyTextImage>("70d167c8-d554-4d23-af08-c53df40f9ffc");
                FrameworkUnitTestAssertion.Assert(copyTextImage.IsLoaded, "Fail: CopyTextImage control is not loaded on the form.");
                FrameworkUnitTestAssertion.Assert(firstTextBox.IsLoaded, "Fail: firstTextBox control is not loaded on the form.");
                // The copy image must hold focus at load, because SendKey acts on it and the first
                // key is sent without calling SetFocus.
                FrameworkUnitTestAssertion.Assert(copyTextImage.IsActiveWithWait(), "Fail: CopyTextImage control does not get focused when its tab index is set to 1.");
                // Pressing 'v' while firstTextBox is empty must raise its "TextBox can not be
                // empty." validation message.
                copyTextImage.SendKey("v");
                FrameworkUnitTestAssertion.Assert(firstTextBox.HasValidationWithMessage("TextBox can not be empty."), "Fail: KeyTrigger - Run Validation, firstTextBox control does not have validation after pressing key 'v'.");
                firstTextBox.Text = "Testing";
                // Typing into firstTextBox moves focus away, so focus is set back on the copy
                // image before the next key is sent.
                copyTextImage.SetFocus();
                FrameworkUnitTestAssertion.Assert(copyTextImage.IsActive(), "Fail: CopyTextImage control does not get focused, even after setting focus on it.");
                copyTextImage.SendKey("d");
                // The expected text is read from firstTextBox itself ("Testing"), so the data flow
                // must copy it into secondTextBox.
                secondTextBox.AssertUntilTextMatch(firstTextBox.Text, " Fail: KeyTrigger - Run DataFlow , Text of secondTextBox is not matching with text of firstTextBox after running data flow by pressing key 'd'.");
                FrameworkUnitTestAssertion.Assert(copyTextImage.IsActive(), "Fail: The focus of CopyTextImage control has gone, after running data flow.");
                // After the data flow the copy image still has focus, so 'c' can be sent straight
                // away and must move focus to nextButton.
                copyTextImage.SendKey("c");
                FrameworkUnitTestAssertion.Assert(nextButton.IsActive(), "Fail: KeyTrigger - Goto Control, nextButton control does not get focused, even after setting focus on it by pressing key 'c'.");
                // 'c' left focus on nextButton, so focus is returned to the copy image before the
                // final key.
                copyTextImage.SetFocus();
                FrameworkUnitTestAssertion.Assert(copyTextImage.IsActive(), "Fail: CopyTextImage control does not get focused, even after setting focus on it, after going to nextButton control");
                // 't' triggers the action that clicks nextButton; the wait and the previous
                // button's presence on the second form show that the form was submitted.
                copyTextImage.SendKey("t");
                testPage.WaitForFormSubmit();
                SilverPreviousButton previousButton = testPage.GetComponentByID<SilverPreviousButton>("44108314-5df4-40c0-a720-ba7760283a05");
                FrameworkUnitTestAssertion.Assert(previousButton.IsLoaded, "Fail: KeyTrigger - TrigerAction, previous button control does not loaded on second form, after pressing key 't' to trigger action (i.e. click on nextButton).");
            });
        }
    }
}
