/*
 * Selenium-driven NUnit tests for the copy text button control, run against flows opened in a
 * browser. Each test hands a lambda to WebTestRunner.RunTest, which supplies a RemoteWebDriver.
 * Inside, it opens a RunFlowPage for a flow ID, waits for the portal spinner, looks controls up by
 * their component IDs, then drives them and asserts on what the page shows. Clipboard checks all
 * go through PasteCopiedText, which pastes into a destination text area and tabs out; the test
 * then trims that area's text and compares it. Order matters in BasicTest: each click replaces the
 * clipboard, so each copy is pasted and checked before the next click. Its last step reloads the
 * form and expects the clipboard from the final click to have survived.
 */
using JaltaTec.UnitTests.Web;
using JaltaTec.UnitTests.Web.PageModels;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using Decisions.UnitTests.Web.PageModels.Controls;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;
using JaltaTec.UnitTests;

namespace Decisions.UnitTests.Web.PageModels.Tests.Form_Controls.Action_Controls
{
    /// <summary>
    /// Test class for Copy Text Button control.
    /// </summary>
    [FrameworkUnitTestCategory("Form Controls", "Form Action Controls")]
    [TestFixture]
    public class CopyTextButtonTest : BaseUnitTest
    {
        /// <summary>
        /// Test for checking basic funtionality of Copy Text Button.
        /// </summary>
        [Test]
        public void BasicTest()
        {
            // All steps in the lambda share this one driver session, so clipboard content from one
            // click is still there for the paste that follows it.
            WebTestRunner.RunTest((RemoteWebDriver driver) =>
            {
                // Getting form instance.    
                var form = new RunFlowPage(driver, "25c87635-0ebf-11eb-9b23-0c9d9266b5e4");

                // Waiting here means the component lookups below run against the loaded form
                // rather than the spinner.
                form.WaitForPortalSpinner();

                // Controls used in testing.
                var perCopiedEnableTextBox = form.GetComponentByID<SilverTextBox>("916f12ec-85a1-4958-97fe-092612a532ff");
                // The names do not say which field each button copies; the assertions below pin
                // that down, so check them before changing any ID or expected value.
                var preCopiedEnableTextBox = form.GetComponentByID<SilverTextBox>("868695ec-5b08-4023-a49a-ca470143f4f3");

                // perCopiedEnableTextArea is expected to show "Input From Flow" at load.
                // preCopiedEnableTextArea starts disabled and empty until the data flow fills it.
                var perCopiedEnableTextArea = form.GetComponentByID<SilverTextArea>("1c5d9ec7-24ec-4ea1-adcd-1eaf0fcac1f1");
                var preCopiedEnableTextArea = form.GetComponentByID<SilverTextArea>("92efa3bb-7030-48cd-a828-91c9dacfbf37");
                // Every copy in this test is checked by pasting into this area, so its content is
                // overwritten after each click.
                var destinationTextArea = form.GetComponentByID<SilverTextArea>("152ee6a5-ff37-48dc-9afc-5d12146d0396");

                // copyPreCopiedEnableTextBox copies from preCopiedEnableTextBox ("Static Value",
                // later "New Value"). copyPreCopiedEnableTextArea copies from the disabled
                // perCopiedEnableTextBox ("admin").
                var copyPreCopiedEnableTextBox = form.GetComponentByID<CopyTextButton>("526811d7-25c7-4794-8b61-2c951721775c");
                var copyPreCopiedEnableTextArea = form.GetComponentByID<CopyTextButton>("082e2365-ac2e-4f5a-a6c8-914ac89b51af");

                // copyPerCopiedEnableTextBox copies from perCopiedEnableTextArea ("Input From
                // Flow", later "Lorem\nIpsum"). copyPerCopiedEnableTextArea copies from the
                // disabled preCopiedEnableTextArea ("New Text").
                var copyPerCopiedEnableTextBox = form.GetComponentByID<CopyTextButton>("906caabb-80eb-4aed-866f-dd15107ca2f7");
                var copyPerCopiedEnableTextArea = form.GetComponentByID<CopyTextButton>("b068dd3e-6380-4499-8c99-934443bac5d7");

                var toggleInitialyEnableButton = form.GetComponentByID<SilverButton>("b26e1b0b-ab85-4304-8a90-c39031d2806d");
                // Clicking this runs the data flow that fills the two disabled fields. The
                // expected results are "admin" in perCopiedEnableTextBox and, in
                // preCopiedEnableTextArea, the "New Text" value written into the destination area
                // just before the click.
                var dataFlowTriggerButton = form.GetComponentByID<SilverEventButton>("b2d3576c-4e4b-44a9-9c7e-562488534eee");

                // Test case for "Initially Enable" property of Copy Text Button.
                FrameworkUnitTestAssertion.Assert(preCopiedEnableTextArea.IsDisabledWithWait(), "Fail: TextArea is not disable after setting its initially enable property to false.");

                // Both source fields that start disabled are checked with the waiting variant,
                // because the form may still be applying their initial state.
                FrameworkUnitTestAssertion.Assert(perCopiedEnableTextBox.IsDisabledWithWait(), "Fail: TextBox is not disable after setting its initially enable property to false.");

                // The enabled text area's starting value comes from the flow input, not from a
                // static setting.
                perCopiedEnableTextArea.AssertUntilTextMatch("Input From Flow", "Fail: Enable textArea does not has value given from flow input.");

                preCopiedEnableTextBox.AssertUntilTextMatch("Static Value", "Fail: Enable textBox does not has given static value.");

                // First copy: the source is the enabled text box holding its static value, so the
                // paste must give "Static Value".
                copyPreCopiedEnableTextBox.Click();

                // The exact-match assertion below needs the area to hold only the pasted text
                // afterwards, so this test depends on the paste replacing whatever was there.
                PasteCopiedText(destinationTextArea);

                // Trim strips surrounding whitespace left by the paste or the tab-out, so the
                // comparison checks only the copied value.
                string textToAssert = destinationTextArea.Text.Trim();
                FrameworkUnitTestAssertion.Assert(textToAssert == "Static Value",
                                    "Fail: TextArea to paste does not has correct text after clicking on the copyButtonForEnableTextBox and pasting text into the text area, expected 'Static Value' but getting '" + textToAssert + "'");

                // Second copy overwrites the clipboard. This button's source is the text area with
                // the flow input, so "Input From Flow" is expected.
                copyPerCopiedEnableTextBox.Click();

                PasteCopiedText(destinationTextArea);

                textToAssert = destinationTextArea.Text.Trim();
                FrameworkUnitTestAssertion.Assert(textToAssert == "Input From Flow",
                                    "Fail: TextArea to paste does not has correct text after clicking on the copyButtonForEnableTextArea and pasting text into the text area, expected 'Input From Flow' but getting '" + textToAssert + "'");

                // The sources are edited after the first round so the next copies show the button
                // reads each field's current value, not the value it had at load.
                preCopiedEnableTextBox.Text = "New Value";

                // Clearing first makes the two appends below produce exactly two lines with
                // nothing left over from "Input From Flow".
                perCopiedEnableTextArea.Clear();

                // AppendTextWithNewLine ends "Lorem" with a line break, and AppendText adds
                // "Ipsum" on the next line.
                perCopiedEnableTextArea.AppendTextWithNewLine("Lorem").AppendText("Ipsum");

                // A single line feed is used because a text area's value always holds "\n" as its
                // line break, whatever the test platform.
                string expectedValue = "Lorem\nIpsum";

                // The edits are confirmed on the sources first, so a later paste mismatch points
                // at the copy, not the typing.
                perCopiedEnableTextArea.AssertUntilTextMatch(expectedValue, "Fail: Enable textArea does not has entered value.");

                preCopiedEnableTextBox.AssertUntilTextMatch("New Value", "Fail: Enable textBox does not has entered value.");

                // Copy of the edited text box: "New Value" is expected, which replaces "Static
                // Value".
                copyPreCopiedEnableTextBox.Click();

                // The paste replaces the previous content of the destination area, so the result
                // reflects only this copy.
                PasteCopiedText(destinationTextArea);

                textToAssert = destinationTextArea.Text.Trim();
                FrameworkUnitTestAssertion.Assert(textToAssert == "New Value",
                                    "Fail: TextArea to paste does not has correct text after clicking on the copyButtonForEnableTextBox and pasting text into the text area, expected 'New Value' but getting '" + textToAssert + "'");

                // Copy of the edited multi-line area. The comparison uses expectedValue, so the
                // line break has to survive the copy and paste.
                copyPerCopiedEnableTextBox.Click();

                // Pasting here replaces the "New Value" left by the previous copy.
                PasteCopiedText(destinationTextArea);

                textToAssert = destinationTextArea.Text.Trim();
                // Trim leaves the inner "\n" alone, so this checks both lines and the break
                // between them.
                FrameworkUnitTestAssertion.Assert(textToAssert == expectedValue,
                                    "Fail: TextArea to paste does not has correct text after clicking on the copyButtonForEnableTextArea and pasting text into the text area, expected '" + expectedValue + "' but getting '" + textToAssert + "'");

                // This value is the input for the data flow: after dataFlowTriggerButton is
                // clicked, preCopiedEnableTextArea is expected to hold "New Text".
                destinationTextArea.Text = "New Text";

                // Test case for "Uncheck Initially Enable" property of Copy Text Button.
                perCopiedEnableTextBox.AssertUntilTextMatch(string.Empty, "Fail: Disable textBox does not has expected value.");

                // Both disabled fields must be empty before the trigger, so the values checked
                // after it can only have come from the data flow.
                preCopiedEnableTextArea.AssertUntilTextMatch(string.Empty, "Fail: Disable textArea does not has expected value.");

                // Running the data flow is the only step in this test that writes into the two
                // disabled fields.
                dataFlowTriggerButton.Click();

                // The disabled text box gets "admin" from the data flow, and that value is then
                // the source for copyPreCopiedEnableTextArea.
                perCopiedEnableTextBox.AssertUntilTextMatch("admin", "Fail: Disable textBox does not has expected value after triggering data flow.");

                // The disabled area now mirrors the destination area's "New Text", so a later
                // paste of "New Text" must come from copying this field.
                preCopiedEnableTextArea.AssertUntilTextMatch("New Text", "Fail: Disable textArea does not has expected value after triggering data flow.");

                // Copying from a disabled field: the copy is expected to work even though the
                // source cannot be edited.
                copyPreCopiedEnableTextArea.Click();

                // The paste overwrites "New Text" in the destination area with the clipboard,
                // which should now be "admin".
                PasteCopiedText(destinationTextArea);

                textToAssert = destinationTextArea.Text.Trim();
                // "admin" can only reach the destination area through the clipboard at this point,
                // since the area held "New Text".
                FrameworkUnitTestAssertion.Assert(textToAssert == "admin",
                                    "Fail: TextArea to paste does not has correct text after clicking on the copyButtonForDisableTextBox and pasting text into the text area, expected 'admin' but getting '" + textToAssert + "'");

                // This is the last copy in the test. Its value, "New Text", is what the clipboard
                // must still hold after the reload below.
                copyPerCopiedEnableTextArea.Click();

                // The paste replaces "admin" with the clipboard value.
                PasteCopiedText(destinationTextArea);

                textToAssert = destinationTextArea.Text.Trim();
                FrameworkUnitTestAssertion.Assert(textToAssert == "New Text",
                                    "Fail: TextArea to paste does not has correct text after clicking on the copyButtonForDisableTextArea and pasting text into the text area, expected 'New Text' but getting '" + textToAssert + "'");

                // Getting another instance of form, because we need to reset controls to its initial state.
                form = new RunFlowPage(driver, "25c87635-0ebf-11eb-9b23-0c9d9266b5e4");

                // The reload has to finish before the destination area is looked up again.
                form.WaitForPortalSpinner();

                // The earlier reference belongs to the previous page instance, so the control is
                // looked up again on the new one.
                destinationTextArea = form.GetComponentByID<SilverTextArea>("152ee6a5-ff37-48dc-9afc-5d12146d0396");

                // A missing control would make the text checks below fail for an unrelated reason,
                // so loading is asserted first.
                FrameworkUnitTestAssertion.Assert(destinationTextArea.IsLoaded, "Fail: TextArea control is not loaded on the form.");

                // The area starts empty on a fresh load, so any text present after the paste must
                // come from the clipboard.
                destinationTextArea.AssertUntilTextMatch(string.Empty, "Fail: TextArea to paste does not has correct text at form load.");

                // No copy button is clicked after the reload; the paste relies only on the
                // clipboard still holding the value from the click on copyPerCopiedEnableTextArea.
                PasteCopiedText(destinationTextArea);

                // Test case to check for copied text is accessible after refreshing the form, it also check for "Initially Cache" property.
                textToAssert = destinationTextArea.Text.Trim();
                // The expected value is the one from the last click before the reload, not any
                // value on the new form.
                FrameworkUnitTestAssertion.Assert(textToAssert == "New Text",
                                    "Fail: TextArea to paste does not has correct text after running the flow again and pasting the copied text, expected 'New Text' but getting '" + textToAssert + "'");

            });
        }

        /// <summary>
        /// Test for checking basic properties funtionality of Copy Text Button.
        /// </summary>
        [Test]
        public void BasicPropertyTest()
        {
            // Checks the button's text, help message, and computed styles coming from three
            // sources: its own settings, the form font, and a CSS class.
            WebTestRunner.RunTest((RemoteWebDriver driver) =>
            {
                // Getting form instance.    
                var form = new RunFlowPage(driver, "524ed28d-0ebb-11eb-9b23-0c9d9266b5e4");
                // The flow ID is shared with TranslationTest, which opens it with extra arguments.
                form.WaitForPortalSpinner();

                // Controls used in testing.
                var copyTextButton = form.GetComponentByID<CopyTextButton>("b58e3b52-f45f-45f9-97c0-3d261e977dc0");
                // Each of these three buttons takes its styling from a different source, and the
                // assertion groups below follow the same order.
                var copyTextButtonWithHelpMessageAndOverrideBackgroundColor = form.GetComponentByID<CopyTextButton>("0b49fab6-a9fe-4fd6-bd63-9d57662fb036");
                var copyTextButtonWithHelpMessageAndOverrideFontFamily = form.GetComponentByID<CopyTextButton>("0bd873bc-6665-4089-a8ec-8fba11c5de02");
                var copyTextButtonWithOverrideFontSizeAndBackgroundColorViaCSS = form.GetComponentByID<CopyTextButton>("abe51288-1e4e-4432-ad7b-abaf536b4bb7");

                // copyTextButton carries the text, background and help message checks below, so
                // its loading is asserted first.
                FrameworkUnitTestAssertion.Assert(copyTextButton.IsLoaded, "Fail: Copy Text Button control is not loaded on the form.");

                //Check for Button Text.
                copyTextButton.AssertUntilTextMatch("Copy Text Button With Help Message & Override Background Color\"`~!@#$%^&*(\")_+=-`{12}][\\|;:/?.'>,</*-+.~!@#$%^&*(\")_+=-`{0O}][\\|;:/?.'>,</*-+.",
                                    "Given button text with special character is not displayed on the Copy Text Button control.");

                // Check for Override Background Color.
                copyTextButton.AssertButtonStyle("background-color", "rgba(227, 209, 241, 1)", "Fail: Copy Text Button's Background does not has given Override Background Color.");

                // Check for Help Message.
                string helpMessage = copyTextButton.HelpMessage;
                // The help message is compared with the shared WebTestConstants.HelpMessage, so
                // changing that constant affects every test that uses it.
                FrameworkUnitTestAssertion.Assert(helpMessage == WebTestConstants.HelpMessage,
                                    "Fail: Help message does not matched. Expected '" + WebTestConstants.HelpMessage + "' and actual is '" + helpMessage + "'");

                // Check for Override CSS Properties via custom style property. 
                FrameworkUnitTestAssertion.Assert(copyTextButtonWithHelpMessageAndOverrideBackgroundColor.HasFontFamily("Courier New"), "Fail: Invalid Font-Family is applied on Copy Text Button via Custom Style.");
                // AssertButtonStyle compares computed CSS values, so colors are written as
                // rgba(...) strings and weights as numbers, the form browsers report them in.
                copyTextButtonWithHelpMessageAndOverrideBackgroundColor.AssertButtonStyle("font-size", "22px", "Fail: Invalid Font-Size is applied on Copy Text Button via Custom Style.");
                // A pure red font color set through the custom style reports as rgba(255, 0, 0,
                // 1).
                copyTextButtonWithHelpMessageAndOverrideBackgroundColor.AssertButtonStyle("color", "rgba(255, 0, 0, 1)", "Fail: Invalid Font-Color is applied on Copy Text Button via Custom Style.");
                copyTextButtonWithHelpMessageAndOverrideBackgroundColor.AssertButtonStyle("background-color", "rgba(209, 237, 255, 1)", "Fail: Invalid Background-Color is applied on Copy Text Button via Custom Style.");
                // Bold reports as the computed weight 700.
                copyTextButtonWithHelpMessageAndOverrideBackgroundColor.AssertButtonStyle("font-weight", "700", "Fail: Invalid Font-Weight is applied on Copy Text Button via Custom Style.");
                copyTextButtonWithHelpMessageAndOverrideBackgroundColor.AssertButtonStyle("text-decoration", "underline", "Fail: Invalid Text-Decoration is applied on Copy Text Button via Custom Style.");
                copyTextButtonWithHelpMessageAndOverrideBackgroundColor.AssertButtonStyle("font-style", "italic", "Fail: Invalid Font-Style is applied on Copy Text Button via Custom Style.");

                // Check for Override Font Family via form font property. 
                FrameworkUnitTestAssertion.Assert(copyTextButtonWithHelpMessageAndOverrideFontFamily.HasFontFamily("Nunito"), "Fail: Invalid Font-Family is applied on Copy Text Button via Form Font.");
                // With the form font applied, the remaining values are the expected defaults
                // (15px, black, weight 400, no decoration, normal style); only the family differs.
                copyTextButtonWithHelpMessageAndOverrideFontFamily.AssertButtonStyle("font-size", "15px", "Fail: Invalid Font-Size is applied on Copy Text Button via Form Font.");
                copyTextButtonWithHelpMessageAndOverrideFontFamily.AssertButtonStyle("color", "rgba(0, 0, 0, 1)", "Fail: Invalid Font-Color is applied on Copy Text Button via Form Font.");
                copyTextButtonWithHelpMessageAndOverrideFontFamily.AssertButtonStyle("background-color", "rgba(209, 237, 255, 1)", "Fail: Invalid Background-Color is applied on Copy Text Button via Form Font.");
                // 400 is the computed weight for normal text, in contrast with the 700 expected
                // for the custom-styled button.
                copyTextButtonWithHelpMessageAndOverrideFontFamily.AssertButtonStyle("font-weight", "400", "Fail: Invalid Font-Weight is applied on Copy Text Button via Form Font.");
                copyTextButtonWithHelpMessageAndOverrideFontFamily.AssertButtonStyle("text-decoration", "none", "Fail: Invalid Text-Decoration is applied on Copy Text Button via Form Font.");
                copyTextButtonWithHelpMessageAndOverrideFontFamily.AssertButtonStyle("font-style", "normal", "Fail: Invalid Font-Style is applied on Copy Text Button via Form Font.");

                // Check for Override CSS Properties via CSS Class Name property. 
                FrameworkUnitTestAssertion.Assert(copyTextButtonWithOverrideFontSizeAndBackgroundColorViaCSS.HasFontFamily("serif"), "Fail: Invalid Font-Family is applied on Copy Text Button via CSS Class.");
                // The values here come from a CSS class on the control, including border settings
                // that the other two buttons are not checked for.
                copyTextButtonWithOverrideFontSizeAndBackgroundColorViaCSS.AssertButtonStyle("font-size", "14px", "Fail: Invalid Font-Size is applied on Copy Text Button via CSS Class.");
                copyTextButtonWithOverrideFontSizeAndBackgroundColorViaCSS.AssertButtonStyle("color", "rgba(0, 0, 255, 1)", "Fail: Invalid Font-Color is applied on Copy Text Button via CSS Class.");
                copyTextButtonWithOverrideFontSizeAndBackgroundColorViaCSS.AssertButtonStyle("background-color", "rgba(250, 235, 215, 1)", "Fail: Invalid Background-Color is applied on Copy Text Button via CSS Class.");
                // The expected string is passed to AssertButtonStyle exactly as written, so it
                // must match the text the helper compares against.
                copyTextButtonWithOverrideFontSizeAndBackgroundColorViaCSS.AssertButtonStyle("border-color", "rgba(255, 0, 0, 255)", "Fail: Invalid border-color is applied on Copy Text Button via CSS Class.");
                copyTextButtonWithOverrideFontSizeAndBackgroundColorViaCSS.AssertButtonStyle("border-style", "solid", "Fail: Invalid border-style is applied on Copy Text Button via CSS Class.");
                copyTextButtonWithOverrideFontSizeAndBackgroundColorViaCSS.AssertButtonStyle("border-width", "2px", "Fail: Invalid border-width is applied on Copy Text Button via CSS Class.");
            });
        }

        /// <summary>
        /// Test for checking visibility rule functionality of Copy Text Button.
        /// </summary>
        [Test]
        public void VisibilityRuleTest()
        {
            // Drives visibility and enable rules on a first form, then the Visible and Enable flow
            // data on a second form reached through navigation.
            WebTestRunner.RunTest((RemoteWebDriver driver) =>
            {
                // Getting form instance.    
                var form = new RunFlowPage(driver, "578d123e-0eb5-11eb-9b23-0c9d9266b5e4");

                // The rule inputs and the button are looked up only after the spinner clears.
                form.WaitForPortalSpinner();

                var showTextBox = form.GetComponentByID<SilverTextBox>("22b32a39-25a4-411b-bf1a-b5567d3a45e1");
                var enableTextBox = form.GetComponentByID<SilverTextBox>("f5db22a2-192b-488e-a358-f87daf5f65ec");

                // This ID is valid only on the first form; on the second form the variable is
                // reassigned to a different button ID.
                var copyTextButtonWithVisibilityRule = form.GetComponentByID<CopyTextButton>("0dd1abb8-c602-45fd-8ab6-b7573b488800");

                // This reference goes stale after navigation and is looked up again when the test
                // returns to this form.
                var goToNextFormButton = form.GetComponentByID<SilverButton>("68c2d54a-5ead-403d-8a82-94f1ecd28fb9");

                // Initial State of Copy Text Button should be both "Visible = false" & "Enable = false".
                FrameworkUnitTestAssertion.Assert(!copyTextButtonWithVisibilityRule.IsVisible(), "Fail: CopyTextButton control is still visible when InitiallyVisible is set to false.");

                // IsDisabled is the one-shot check here; the waiting variants are used only after
                // an input has changed.
                FrameworkUnitTestAssertion.Assert(copyTextButtonWithVisibilityRule.IsDisabled(), "Fail: CopyTextButton is still enable when InitiallyEnable is set to false.");

                // Check for Copy Text Button's Visibility.
                showTextBox.Text = "show";
                // Typing "show" triggers the visibility rule; the waiting check lets the rule take
                // effect before the assertion.
                FrameworkUnitTestAssertion.Assert(copyTextButtonWithVisibilityRule.IsVisibleWithWait(), "Fail: CopyTextButton control is not visible via visibility rule, after entering 'show' text into showTextBox. ");
                // Visibility and enablement are separate: showing the button must not enable it.
                FrameworkUnitTestAssertion.Assert(!copyTextButtonWithVisibilityRule.IsEnabled, "Fail: CopyTextButton control gets enabled after making it visible.");

                // Check for Copy Text Button's Enable/Disable State.
                enableTextBox.Text = "enable";
                // Only "enable" in enableTextBox turns the button on, and the check waits for the
                // rule to apply.
                FrameworkUnitTestAssertion.Assert(copyTextButtonWithVisibilityRule.IsEnabledWithWait(), "Fail: CopyTextButton control is not enable via visibility rule, after entering 'enable' text into enableTextBox.");

                // Click on "goToNextForm" button.
                goToNextFormButton.Click();

                // The same form object is reused after submit, so later lookups target the newly
                // shown form.
                form.WaitForFormSubmit();

                // Get the instance of Copy Text Button control from next form.
                copyTextButtonWithVisibilityRule = form.GetComponentByID<CopyTextButton>("17fb413c-c090-4edf-8feb-c5e68af428b3");
                // On the second form, one button is tied to the Visible flow data and the other to
                // the Enable flow data.
                var copyTextButtonWithEnableRule = form.GetComponentByID<CopyTextButton>("31475105-8cc8-47c7-9e14-5abbf8c6b880");

                // This previous-button ID also appears on the second form in KeyTriggerTest.
                var goToPreviousFormButton = form.GetComponentByID<SilverPreviousButton>("44108314-5df4-40c0-a720-ba7760283a05");

                // Initial State of Copy Text Button should be both "Visible = false" & "Enable = false".
                FrameworkUnitTestAssertion.Assert(!copyTextButtonWithVisibilityRule.IsVisible(), "Fail: CopyTextButton control is still visible when InitiallyVisible is set to false.");

                // With no flow data set yet, the enable-rule button has to start disabled.
                FrameworkUnitTestAssertion.Assert(!copyTextButtonWithEnableRule.IsEnabled, "Fail: CopyTextButton control is still enabled when InitiallyEnable is set to false.");

                // Click on "goToPreviousForm" button and it should set "Visible" & "Enable" flow data as "false".
                goToPreviousFormButton.Click();

                // Back on the first form; the references taken from it earlier are stale, so the
                // controls are looked up again.
                form.WaitForFormSubmit();

                // These checkboxes hold the flow data values passed to the second form's buttons.
                var visibleDataFlow = form.GetComponentByID<SilverCheckBox>("5af02157-f11a-412f-a07e-75654caad7f1");
                var enableDataFlow = form.GetComponentByID<SilverCheckBox>("2dd8c171-5e41-40e9-b0ec-ca523ae87ec0");
                // goToNextFormButton is looked up again here because the old reference came from
                // before navigation.
                goToNextFormButton = form.GetComponentByID<SilverButton>("68c2d54a-5ead-403d-8a82-94f1ecd28fb9");

                // Check for Visibility of Copy Text Button via "Copy Text Button Visible Data Flow".
                visibleDataFlow.Value = true;
                // Both flags are set before navigating, so the second form loads with visible and
                // enabled already true.
                enableDataFlow.Value = true;

                goToNextFormButton.Click();

                // The button references from the previous visit to the second form are stale after
                // this submit.
                form.WaitForFormSubmit();

                // Get the instance of Copy Text Button control from next form.
                copyTextButtonWithVisibilityRule = form.GetComponentByID<CopyTextButton>("17fb413c-c090-4edf-8feb-c5e68af428b3");
                // Lookups are repeated with the same IDs as before, now against the reloaded
                // second form.
                copyTextButtonWithEnableRule = form.GetComponentByID<CopyTextButton>("31475105-8cc8-47c7-9e14-5abbf8c6b880");

                // Waiting variants are used because the flow data is applied when the form loads.
                FrameworkUnitTestAssertion.Assert(copyTextButtonWithVisibilityRule.IsVisibleWithWait(), "Fail: CopyTextButton control is not visible, even when passing value as true to its Visible Flow Data.");

                // Check for Enable/Disable State of Copy Text Button via "Copy Text Button Enable Data Flow".
                FrameworkUnitTestAssertion.Assert(copyTextButtonWithEnableRule.IsEnabledWithWait(), "Fail: CopyTextButton control is not enabled, even when passing value as true to its Enable Flow Data.");
            });
        }

        /// <summary>
        /// Test for checking Key Trigger functionality of Copy Text Button.
        /// </summary>
        [Test]
        public void KeyTriggerTest()
        {
            // Sends single keys to the focused button to test four key triggers in turn:
            // validation, data flow, go to control, and trigger action.
            WebTestRunner.RunTest((RemoteWebDriver driver) =>
            {
                // Getting form instance.    
                var form = new RunFlowPage(driver, "04b6b423-0eba-11eb-9b23-0c9d9266b5e4");

                // Focus is checked right after loading, so the spinner must clear first.
                form.WaitForPortalSpinner();

                var firstTextBox = form.GetComponentByID<SilverTextBox>("abe84452-b13a-4bb3-bb6b-fc9e2603a74d");
                var secondTextBox = form.GetComponentByID<SilverTextBox>("e7022056-10b5-4fd6-8c2d-e14b039eb109");
                var nextButton = form.GetComponentByID<SilverButton>("2d970985-3cf8-404a-8478-fe0d70dd470d");
                var copyTextButton = form.GetComponentByID<CopyTextButton>("39d85726-47b1-453c-a7e8-e333a12c6f03");

                // Both controls must be present before the focus and validation checks, so missing
                // controls are reported by their own messages.
                FrameworkUnitTestAssertion.Assert(copyTextButton.IsLoaded, "Fail: CopyTextButton control is not loaded on the form.");
                FrameworkUnitTestAssertion.Assert(firstTextBox.IsLoaded, "Fail: firstTextBox control is not loaded on the form.");

                // With tab index 1, the button is expected to get focus on its own after load,
                // without SetFocus.
                FrameworkUnitTestAssertion.Assert(copyTextButton.IsActiveWithWait(), "Fail: CopyTextButton control does not get focused when its tab index is set to 1.");

                // key trigger for run validation.
                copyTextButton.SendKey("v");

                // firstTextBox is still empty, so 'v' must bring up its "TextBox can not be
                // empty." validation.
                FrameworkUnitTestAssertion.Assert(firstTextBox.HasValidationWithMessage("TextBox can not be empty."), "Fail: KeyTrigger - Run Validation, firstTextBox control does not have validation after pressing key 'v'.");

                // Filling the box gives the data flow in the next step a value to copy, and clears
                // the empty-field condition.
                firstTextBox.Text = "Testing";

                // Typing moved focus to the text box, and key triggers go to the button only while
                // it has focus.
                copyTextButton.SetFocus();

                FrameworkUnitTestAssertion.Assert(copyTextButton.IsActive(), "Fail: CopyTextButton control does not get focused, even after setting focus on it.");

                // key trigger for run data flow.
                copyTextButton.SendKey("d");

                // The expected value is read from firstTextBox, so this holds whatever text was
                // typed above ("Testing").
                secondTextBox.AssertUntilTextMatch(firstTextBox.Text, " Fail: KeyTrigger - Run DataFlow , Text of secondTextBox is not matching with text of firstTextBox after running data flow by pressing key 'd'.");

                // Running the data flow must leave focus on the button, so the next key can be
                // sent without refocusing.
                FrameworkUnitTestAssertion.Assert(copyTextButton.IsActive(), "Fail: The focus of CopyTextButton control has gone, after running data flow.");

                // key trigger for Goto Control.
                copyTextButton.SendKey("c");

                // 'c' is bound to move focus to nextButton, and this assertion relies on that move
                // having happened.
                FrameworkUnitTestAssertion.Assert(nextButton.IsActive(), "Fail: KeyTrigger - Goto Control, nextButton control does not get focused, even after setting focus on it by pressing key 'c'.");

                // Focus is moved back from nextButton, because the next key trigger has to reach
                // the button.
                copyTextButton.SetFocus();

                FrameworkUnitTestAssertion.Assert(copyTextButton.IsActive(), "Fail: CopyTextButton control does not get focused, even after setting focus on it, after going to nextButton control");

                // key trigger for Trigger Action.
                copyTextButton.SendKey("t");

                // 't' triggers nextButton's action, which submits the form, so the test waits
                // before looking up controls on the next form.
                form.WaitForFormSubmit();

                // The previous button exists only on the second form, so finding it loaded shows
                // the submit happened.
                var previousButton = form.GetComponentByID<SilverPreviousButton>("44108314-5df4-40c0-a720-ba7760283a05");

                FrameworkUnitTestAssertion.Assert(previousButton.IsLoaded, "Fail: KeyTrigger - TrigerAction, previous button control does not loaded on second form, after pressing key 't' to trigger action (i.e. click on nextButton).");
            });
        }

        /// <summary>
        /// Test for checking Translation functionality of Copy Text Button.
        /// </summary>
        [Test]
        public void TranslationTest()
        {
            // Same flow as BasicPropertyTest, opened with the extra arguments; under this setup
            // the translated button below is expected to show its translation.
            WebTestRunner.RunTest((RemoteWebDriver driver) =>
            {
                // Getting form instance.    
                var form = new RunFlowPage(driver, "524ed28d-0ebb-11eb-9b23-0c9d9266b5e4", "TRANSLATION ACCOUNT", "decisions");

                form.WaitForPortalSpinner();

                // Two buttons with the same initial text, differing only in the Translate Text
                // property.
                var untranslatedTextCopyButton = form.GetComponentByID<CopyTextButton>("810ab852-4541-4859-85fd-0a8fdfd34484");
                var translatedTextCopyButton = form.GetComponentByID<CopyTextButton>("9c5c2429-68a6-4d3c-825b-85c36fefb361");

                // Check for Translated Text Button - Initial Text = "Button" & Translation = "knopka".
                untranslatedTextCopyButton.AssertUntilTextMatch("Button", "Fail: Copy Text Button does not has expected button text when its 'Translate Text' property is set to false.");

                // Only the button with translation turned on shows the translated text; the other
                // keeps "Button".
                translatedTextCopyButton.AssertUntilTextMatch("knopka", "Fail: Copy Text Button does not has expected button text when its 'Translate Text' property is set to true.");
            });
        }


        /// <summary>
        /// Paste copied text into another text area which has focus.
        /// Tabout is called after pasting so that value set by the copy text button can be get popupated consistently. 
        /// </summary>
        /// <param name="textAreaToPaste">The HTML control to paste copied text into it.</param>
        public static void PasteCopiedText(SilverTextArea textAreaToPaste)
        {
            // Assigns a string that begins with Selenium's Control key to the area's Text. Callers
            // then read the area expecting it to hold only the clipboard content, so this
            // assignment is what replaces the previous text.
            textAreaToPaste.Text = Keys.Control + " + V";
            textAreaToPaste.Tabout();
        }
    } // end of class
}
