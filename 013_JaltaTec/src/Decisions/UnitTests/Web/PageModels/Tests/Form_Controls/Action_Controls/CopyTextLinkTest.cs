/*
 * Runs Selenium browser tests against the copy text link form control. Each test opens a flow by
 * id in a RunFlowPage and waits for the portal spinner. It then looks up controls by their
 * component ids and checks them with FrameworkUnitTestAssertion. BasicTest copies values from
 * enabled and disabled inputs into one shared text area, using the paste helper on
 * CopyTextButtonTest, and then reruns the flow to paste the last copied value again. The other
 * tests cover styling, visibility and enable rules, key triggers and text translation.
 */
using System;
using JaltaTec.UnitTests.Web;
using JaltaTec.UnitTests.Web.PageModels;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using Decisions.UnitTests.Web.PageModels.Controls;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium;
using Welnotec.Components;
using JaltaTec.UnitTests;
using TorveNor.Design.Properties;
using CopyTextLink = Decisions.UnitTests.Web.PageModels.Controls.CopyTextLink;
using SilverButton = JaltaTec.UnitTests.Web.PageModels.Controls.SilverButton;
using SilverCheckBox = JaltaTec.UnitTests.Web.PageModels.Controls.SilverCheckBox;
using SilverEventButton = JaltaTec.UnitTests.Web.PageModels.Controls.SilverEventButton;
using SilverPreviousButton = JaltaTec.UnitTests.Web.PageModels.Controls.SilverPreviousButton;
using SilverTextArea = JaltaTec.UnitTests.Web.PageModels.Controls.SilverTextArea;
using SilverTextBox = JaltaTec.UnitTests.Web.PageModels.Controls.SilverTextBox;

namespace Decisions.UnitTests.Web.PageModels.Tests.Form_Controls.Action_Controls
{
    /// <summary>
    /// Groups five NUnit tests for the copy text link; each one wraps its steps in
    /// WebTestRunner.RunTest and builds its pages on the driver passed in.
    /// </summary>
    [FrameworkUnitTestCategory("Form Controls", "Form Action Controls")]
    [TestFixture]
    public class CopyTextLinkTest : BaseUnitTest
    {
        [Test]
        public void BasicTest()
        {
            // All steps run inside the callback given to RunTest, and every page model in this
            // test is built on the driver it supplies.
            WebTestRunner.RunTest((driver) =>
            {
                // The spinner wait comes before any lookup, so controls are searched for only
                // after the portal has finished loading the form.
                RunFlowPage runFlowPage = new RunFlowPage(driver, "01b93737-0fac-11eb-9b23-0c9d9266b5e4");
                runFlowPage.WaitForPortalSpinner();

                // All controls are looked up once, up front. These references are reused until the
                // flow is run again near the end, where the target text area has to be fetched
                // anew from the new page.
                SilverTextBox disableTextBox = runFlowPage.GetComponentByID<SilverTextBox>("916f12ec-85a1-4958-97fe-092612a532ff");
                SilverTextBox enableTextBox = runFlowPage.GetComponentByID<SilverTextBox>("868695ec-5b08-4023-a49a-ca470143f4f3");
                SilverTextArea enableTextArea = runFlowPage.GetComponentByID<SilverTextArea>("1c5d9ec7-24ec-4ea1-adcd-1eaf0fcac1f1");
                SilverTextArea disableTextArea = runFlowPage.GetComponentByID<SilverTextArea>("92efa3bb-7030-48cd-a828-91c9dacfbf37");
                SilverTextArea copyTextLinkToTextArea = runFlowPage.GetComponentByID<SilverTextArea>("152ee6a5-ff37-48dc-9afc-5d12146d0396");
                CopyTextLink copyFromEnableTextBoxLink = runFlowPage.GetComponentByID<CopyTextLink>("d9f7142b-bea6-48b4-a894-2b93009574c6");
                CopyTextLink copyFromDisableTextBoxLink = runFlowPage.GetComponentByID<CopyTextLink>("ddee81c9-10b8-4f59-81d0-2bf4d1581bfa");
                CopyTextLink copyFromEnableTextAreaLink = runFlowPage.GetComponentByID<CopyTextLink>("02ad6638-ef86-4af3-851a-27881912719d");
                CopyTextLink copyFromDisableTextAreaLink = runFlowPage.GetComponentByID<CopyTextLink>("058d4200-1255-4bc1-ad71-40a8e6dc46a3");
                SilverButton nextButton = runFlowPage.GetComponentByID<SilverButton>("b26e1b0b-ab85-4304-8a90-c39031d2806d");
                SilverEventButton fireEvent = runFlowPage.GetComponentByID<SilverEventButton>("b2d3576c-4e4b-44a9-9c7e-562488534eee");

                // The disabled inputs are checked first because later steps copy from them; they
                // start empty and only get values when the event button runs its data flow.
                FrameworkUnitTestAssertion.Assert(disableTextArea.IsDisabledWithWait(), "Fail: TextArea is not disable after setting its initially enable property to false.");
                FrameworkUnitTestAssertion.Assert(disableTextBox.IsDisabledWithWait(), "Fail: TextBox is not disable after setting its initially enable property to false.");

                // The text area is filled from flow input and the text box holds a static value;
                // the first two copy checks below expect exactly these strings.
                enableTextArea.AssertUntilTextMatch("Input From Flow", "Fail: Enable textArea does not has value given from flow input.");
                enableTextBox.AssertUntilTextMatch("Static Value", "Fail: Enable textBox does not has given static value.");

                // Each copy check follows the same order: click a link, paste into the shared text
                // area, then read its trimmed text. The area is reused and compared for full
                // equality, so each paste must leave only the latest copied value in it. For
                // example, after 'Static Value' the next check expects 'Input From Flow', not the
                // two joined.
                copyFromEnableTextBoxLink.Click();
                CopyTextButtonTest.PasteCopiedText(copyTextLinkToTextArea);
                // Trim makes the comparison ignore whitespace around the pasted text; inner line
                // breaks stay, which matters for the multi-line value checked later.
                string textFromTextArea = copyTextLinkToTextArea.Text.Trim();
                FrameworkUnitTestAssertion.Assert(textFromTextArea == "Static Value", $"Fail: TextArea to paste does not has correct text after clicking on the copyLinkForEnableTextBox and pasting text into the text area, expected 'Static Value' but getting '{textFromTextArea}'");

                copyFromEnableTextAreaLink.Click();
                CopyTextButtonTest.PasteCopiedText(copyTextLinkToTextArea);
                textFromTextArea = copyTextLinkToTextArea.Text.Trim();
                FrameworkUnitTestAssertion.Assert(textFromTextArea == "Input From Flow", $"Fail: TextArea to paste does not has correct text after clicking on the copyLinkForEnableTextArea and pasting text into the text area, expected 'Input From Flow' but getting '{textFromTextArea}'");

                #region Enter text into the enableTextBox and enableTextArea

                // Editing both enabled inputs checks that the links copy the current value rather
                // than the one the form loaded with.
                enableTextBox.Text = "New Value";
                // Clear comes first so the appended words form the whole value instead of being
                // added after 'Input From Flow'.
                enableTextArea.Clear();
                enableTextArea.AppendTextWithNewLine("Blue").AppendText("Harbor");
                // The two appends put a line break between the words. A text area's value always
                // holds "\n" as its line break, so the expected value is "Blue\nHarbor".
                String expected = "Blue\nHarbor";

                enableTextArea.AssertUntilTextMatch(expected, "Fail: Enable textArea does not has entered value.");
                enableTextBox.AssertUntilTextMatch("New Value", "Fail: Enable textBox does not has entered value.");

                #endregion

                #region Click on the copyFromEnableTextBoxLink and copyFromEnableTextAreaLink

                // These are the same copy steps as before, but the expected strings are now the
                // edited values. The text area case compares against expected, so a multi-line
                // copy must keep its inner line break through the paste and Trim.
                copyFromEnableTextBoxLink.Click();
                CopyTextButtonTest.PasteCopiedText(copyTextLinkToTextArea);
                textFromTextArea = copyTextLinkToTextArea.Text.Trim();
                FrameworkUnitTestAssertion.Assert(textFromTextArea == "New Value", $"Fail: TextArea to paste does not has correct text after clicking on the copyLinkForEnableTextBox and pasting text into the text area, expected 'New Value' but getting '{textFromTextArea}'");

                copyFromEnableTextAreaLink.Click();
                CopyTextButtonTest.PasteCopiedText(copyTextLinkToTextArea);
                textFromTextArea = copyTextLinkToTextArea.Text.Trim();
                FrameworkUnitTestAssertion.Assert(textFromTextArea == expected, $"Fail: TextArea to paste does not has correct text after clicking on the copyLinkForEnableTextArea and pasting text into the text area, expected '{expected}' but getting '{textFromTextArea}'");

                #endregion

                #region Trigger event using fireEvent

                // The target area is given 'New Text' before the event fires. The data flow run by
                // fireEvent is expected to put this text into the disabled text area, and 'admin'
                // into the disabled text box.
                copyTextLinkToTextArea.Text = "New Text";
                // Both disabled inputs must still be empty here, which shows that the values
                // asserted after the click come from the event and not from form load.
                disableTextBox.AssertUntilTextMatch(string.Empty, "Fail: Disable textBox does not has expected value.");
                disableTextArea.AssertUntilTextMatch(string.Empty, "Fail: Disable textArea does not has expected value.");

                fireEvent.Click();
                disableTextBox.AssertUntilTextMatch("admin", "Fail: Disable textBox does not has expected value after triggering data flow.");
                disableTextArea.AssertUntilTextMatch("New Text", "Fail: Disable textArea does not has expected value after triggering data flow.");

                // Links on disabled inputs are expected to copy too; the pasted text must match
                // what the data flow wrote, first 'admin' and then 'New Text'.
                copyFromDisableTextBoxLink.Click();
                CopyTextButtonTest.PasteCopiedText(copyTextLinkToTextArea);
                textFromTextArea = copyTextLinkToTextArea.Text.Trim();
                FrameworkUnitTestAssertion.Assert(textFromTextArea == "admin", $"Fail: TextArea to paste does not has correct text after clicking on the copyLinkForDisableTextBox and pasting text into the text area, expected 'admin' but getting '{textFromTextArea}'");

                // This is the last copy before the rerun, so 'New Text' is the value the final
                // paste after reloading is expected to produce.
                copyFromDisableTextAreaLink.Click();
                CopyTextButtonTest.PasteCopiedText(copyTextLinkToTextArea);
                textFromTextArea = copyTextLinkToTextArea.Text.Trim();
                FrameworkUnitTestAssertion.Assert(textFromTextArea == "New Text", $"Fail: TextArea to paste does not has correct text after clicking on the copyLinkForDisableTextArea and pasting text into the text area, expected 'New Text' but getting '{textFromTextArea}'");

                #endregion

                // Running the same flow id again builds a new page, so the text area must be
                // looked up from it; the reference from the first run is replaced.
                runFlowPage = new RunFlowPage(driver, "01b93737-0fac-11eb-9b23-0c9d9266b5e4");
                runFlowPage.WaitForPortalSpinner();
                copyTextLinkToTextArea = runFlowPage.GetComponentByID<SilverTextArea>("152ee6a5-ff37-48dc-9afc-5d12146d0396");
                FrameworkUnitTestAssertion.Assert(copyTextLinkToTextArea.IsLoaded, "Fail: TextArea control is not loaded on the form.");
                // The area must be empty on load, so whatever the following paste puts in comes
                // only from what was copied before the rerun.
                copyTextLinkToTextArea.AssertUntilTextMatch(string.Empty, "Fail: TextArea to paste does not has correct text at form load.");
                // No link is clicked after the rerun; the paste relies on the copy from the
                // disabled text area link still being available.
                CopyTextButtonTest.PasteCopiedText(copyTextLinkToTextArea);
                textFromTextArea = copyTextLinkToTextArea.Text.Trim();
                FrameworkUnitTestAssertion.Assert(textFromTextArea == "New Text", $"Fail: TextArea to paste does not has correct text after running the flow again and pasting the copied text, expected 'New Text' but getting '{textFromTextArea}'");
            });
        }

        [Test]
        public void BasicPropertyTest()
        {
            WebTestRunner.RunTest((driver) =>
            {
                // Opens a flow with four links, one for each styling source: plain with a help
                // message, custom style, form font and CSS class. TranslationTest opens the same
                // flow id with an account login.
                RunFlowPage runFlowPage = new RunFlowPage(driver, "4a86c9b4-0faf-11eb-9b23-0c9d9266b5e4");
                runFlowPage.WaitForPortalSpinner();

                #region Declare and verify the all controls
                CopyTextLink copyTextLink = runFlowPage.GetComponentByID<CopyTextLink>("8e03346b-25d8-4bf1-a512-7153ec7207eb");
                CopyTextLink copyTextWithCustomStyleLink = runFlowPage.GetComponentByID<CopyTextLink>("76214ba9-7c45-4787-8110-a9f0a13f488b");
                CopyTextLink copyTextWithFormFontLink = runFlowPage.GetComponentByID<CopyTextLink>("e8a4309b-e11b-450f-8ceb-5a4670a48e54");
                CopyTextLink copyTextWithCSSClassLink = runFlowPage.GetComponentByID<CopyTextLink>("6f149bc8-06c2-4685-a14a-6e5c83a0e7b2");

                FrameworkUnitTestAssertion.Assert(copyTextLink.IsLoaded, "Fail: Copy Text Link control is not loaded on the form.");
                // The expected caption holds special characters; inside the C# literal each
                // backslash escape stands for one quote or one backslash, so the compared text is
                // what the link shows.
                copyTextLink.AssertUntilTextMatch("Copy Text Link With Help Message And Always Underline \"`~!@#$%^&*(\")_+=-`{12}][\\|;:/?.'>,</*-+.~!@#$%^&*(\")_+=-`{0O}][\\|;:/?.'>,</*-+.", "Given link text with special character is not displayed on the Copy Text Link control.");
                // HelpMessage is read once into a local, so the value shown in the failure text is
                // the same one that was compared.
                String actualTooltip = copyTextLink.HelpMessage;
                FrameworkUnitTestAssertion.Assert(actualTooltip == WebTestConstants.HelpMessage, $"Fail: Help message does not matched. Expected '{WebTestConstants.HelpMessage}' and actual is '{actualTooltip}'");
                #endregion

                #region Verify the custom style applied on the copyTextWithCustomStyle link
                // Font family is checked through HasFontFamily, which returns a flag for the
                // assertion. The other properties go through AssertButtonStyle, which takes the
                // CSS property name, the expected computed value and the failure message.
                FrameworkUnitTestAssertion.Assert(copyTextWithCustomStyleLink.HasFontFamily("Courier New"), "Fail: Invalid Font-Family is applied on Copy Text Link via Custom Style.");
                copyTextWithCustomStyleLink.AssertButtonStyle("font-size", "22px", "Fail: Invalid Font-Size is applied on Copy Text Link via Custom Style.");
                // Colors are compared as the rgba strings a browser reports for computed styles.
                // The background below has alpha 0, which in CSS means fully transparent, and
                // font-weight 700 is the numeric form of bold.
                copyTextWithCustomStyleLink.AssertButtonStyle("color", "rgba(146, 208, 80, 1)", "Fail: Invalid Font-Color is applied on Copy Text Link via Custom Style.");
                copyTextWithCustomStyleLink.AssertButtonStyle("background-color", "rgba(255, 255, 255, 0)", "Fail: Invalid Background-Color is applied on Copy Text Link via Custom Style.");
                copyTextWithCustomStyleLink.AssertButtonStyle("font-weight", "700", "Fail: Invalid Font-Weight is applied on Copy Text Link via Custom Style.");
                copyTextWithCustomStyleLink.AssertButtonStyle("text-decoration", "underline", "Fail: Invalid Text-Decoration is applied on Copy Text Link via Custom Style.");
                copyTextWithCustomStyleLink.AssertButtonStyle("font-style", "italic", "Fail: Invalid Font-Style is applied on Copy Text Link via Custom Style.");
                // Alignment is checked by enum value rather than by a CSS string; each of the
                // three styled links expects a different pair of horizontal and vertical
                // alignments.
                copyTextWithCustomStyleLink.AssertHorizontalAlignment(LabelAlignment.Center);
                copyTextWithCustomStyleLink.AssertVerticalAlignment(LabelVerticalAlignment.Top);
                #endregion

                #region Verify the default style applied from form font on the copyTextWithFormFont link
                // This link has no custom style, so these are the values it takes from the form's
                // font settings; weight 400 is the numeric form of normal.
                FrameworkUnitTestAssertion.Assert(copyTextWithFormFontLink.HasFontFamily("Nunito"), "Fail: Invalid Font-Family is applied on Copy Text Link via Form Font.");
                copyTextWithFormFontLink.AssertButtonStyle("font-size", "15px", "Fail: Invalid Font-Size is applied on Copy Text Link via Form Font.");
                copyTextWithFormFontLink.AssertButtonStyle("color", "rgba(204, 102, 1, 1)", "Fail: Invalid Font-Color is applied on Copy Text Link via Form Font.");
                copyTextWithFormFontLink.AssertButtonStyle("font-weight", "400", "Fail: Invalid Font-Weight is applied on Copy Text Link via Form Font.");
                copyTextWithFormFontLink.AssertButtonStyle("text-decoration", "none", "Fail: Invalid Text-Decoration is applied on Copy Text Link via Form Font.");
                copyTextWithFormFontLink.AssertButtonStyle("font-style", "normal", "Fail: Invalid Font-Style is applied on Copy Text Link via Form Font.");
                copyTextWithFormFontLink.AssertHorizontalAlignment(LabelAlignment.Right);
                copyTextWithFormFontLink.AssertVerticalAlignment(LabelVerticalAlignment.Middle);
                #endregion

                #region Verify the default style applied from CSS_class on the copyTextWithCSSClass link
                // Of the four links, only the CSS class link is checked for border color, style
                // and width as well as background.
                FrameworkUnitTestAssertion.Assert(copyTextWithCSSClassLink.HasFontFamily("serif"), "Fail: Invalid Font-Family is applied on Copy Text Link via CSS Class.");
                copyTextWithCSSClassLink.AssertButtonStyle("font-size", "14px", "Fail: Invalid Font-Size is applied on Copy Text Link via CSS Class.");
                copyTextWithCSSClassLink.AssertButtonStyle("color", "rgba(0, 0, 255, 1)", "Fail: Invalid Font-Color is applied on Copy Text Link via CSS Class.");
                copyTextWithCSSClassLink.AssertButtonStyle("background-color", "rgba(250, 235, 215, 1)", "Fail: Invalid Background-Color is applied on Copy Text Link via CSS Class.");
                copyTextWithCSSClassLink.AssertButtonStyle("border-color", "rgba(255, 0, 0, 255)", "Fail: Invalid border-color is applied on Copy Text Link via CSS Class.");
                copyTextWithCSSClassLink.AssertButtonStyle("border-style", "solid", "Fail: Invalid border-style is applied on Copy Text Link via CSS Class.");
                copyTextWithCSSClassLink.AssertButtonStyle("border-width", "2px", "Fail: Invalid border-width is applied on Copy Text Link via CSS Class.");
                copyTextWithCSSClassLink.AssertHorizontalAlignment(LabelAlignment.Justify);
                copyTextWithCSSClassLink.AssertVerticalAlignment(LabelVerticalAlignment.Bottom);
                #endregion

                #region Verify Underline property

                // The three links cover the underline modes: always underlined, never underlined,
                // and underlined only on hover.
                copyTextLink.AssertButtonStyle("text-decoration", "underline", "Fail: Underline is not displayed on copyLink when 'Show UnderLine' property is set to 'Always'");

                copyTextWithFormFontLink.AssertButtonStyle("text-decoration", "none", "Fail: Underline is displayed on copyLink when 'Show UnderLine' property is set to 'Never'");

                // For the on-hover mode, order matters: the 'none' check must run before Hover,
                // because after hovering the link is expected to show the underline.
                copyTextWithCSSClassLink.AssertButtonStyle("text-decoration", "none", "Fail: Underline is displayed on copyLink not hovered, when 'Show UnderLine' property is set to 'On Hover'");
                copyTextWithCSSClassLink.Hover();
                copyTextWithCSSClassLink.AssertButtonStyle("text-decoration", "underline", "Fail: Underline is not displayed on copyLink hovered, when 'Show UnderLine' property is set to 'On Hover'");
                #endregion

            });
        }

        [Test]
        public void VisibilityRuleTest()
        {
            WebTestRunner.RunTest((driver) =>
            {
                // Opens a flow whose first form has a link that starts hidden and disabled, text
                // boxes that drive its visibility and enable rules, and a next button to a second
                // form.
                RunFlowPage runFlowPage = new RunFlowPage(driver, "066c7ae7-0fad-11eb-9b23-0c9d9266b5e4");
                runFlowPage.WaitForPortalSpinner();

                #region Declare all the controls
                SilverTextBox showTextBox = runFlowPage.GetComponentByID<SilverTextBox>("22b32a39-25a4-411b-bf1a-b5567d3a45e1");
                SilverTextBox enableTextBox = runFlowPage.GetComponentByID<SilverTextBox>("f5db22a2-192b-488e-a358-f87daf5f65ec");
                CopyTextLink copyTextLink = runFlowPage.GetComponentByID<CopyTextLink>("6fe3f1e2-5a4e-487e-b67a-a7a742ad5e7a");
                SilverButton nextButton = runFlowPage.GetComponentByID<SilverButton>("68c2d54a-5ead-403d-8a82-94f1ecd28fb9");
                #endregion

                #region Verifing Initilay Visibilty and Enable Property
                // The plain IsVisible and IsDisabled checks are used for the state at load; after
                // a rule is triggered, the waiting variants are used instead.
                FrameworkUnitTestAssertion.Assert(!copyTextLink.IsVisible(), "Fail: CopyTextLink control is still visible when InitiallyVisible is set to false.");
                FrameworkUnitTestAssertion.Assert(copyTextLink.IsDisabled(), "Fail: CopyTextLink is still enable when InitiallyEnable is set to false.");
                #endregion

                #region Verify visibility rule
                // Typing 'show' should make the link visible while it stays disabled, which shows
                // that the visibility rule does not also enable the control.
                showTextBox.Text = "show";
                FrameworkUnitTestAssertion.Assert(copyTextLink.IsVisibleWithWait(), "Fail: CopyTextLink control is not visible via visibility rule, after entering 'show' text into showTextBox. ");
                FrameworkUnitTestAssertion.Assert(copyTextLink.IsDisabled(), "Fail: CopyTextLink control gets enabled after making it visible.");
                #endregion

                #region Verify enable rule

                // The link is expected to become enabled only after 'enable' is typed into the
                // second text box.
                enableTextBox.Text = "enable";
                FrameworkUnitTestAssertion.Assert(copyTextLink.IsEnabledWithWait(), "Fail: CopyTextLink control is not enable via visibility rule, after entering 'enable' text into enableTextBox.");

                #endregion

                // Submitting moves on to the second form; WaitForFormSubmit must finish before
                // looking up controls that exist only there.
                nextButton.Click();
                runFlowPage.WaitForFormSubmit();

                #region Declare all the controls on the second form
                CopyTextLink cCopyTextLink = runFlowPage.GetComponentByID<CopyTextLink>("117fd391-5970-43e0-af07-72f234ef2f22");
                CopyTextLink cDCopyTextLink = runFlowPage.GetComponentByID<CopyTextLink>("1df24e16-01f1-4390-8a89-47fbdea88ab1");
                SilverPreviousButton cPreviousButton = runFlowPage.GetComponentByID<SilverPreviousButton>("44108314-5df4-40c0-a720-ba7760283a05");
                #endregion

                #region Verifing Initilay Visibilty and Enable Property
                // On the second form, one link is checked for starting hidden and the other for
                // starting disabled. Their state there comes from flow data rather than from rules
                // on the form.
                FrameworkUnitTestAssertion.Assert(!cCopyTextLink.IsVisible(), "Fail: CopyTextLink control is still visible when InitiallyVisible is set to false.");
                FrameworkUnitTestAssertion.Assert(cDCopyTextLink.IsDisabled(), "Fail: CopyTextLink control is still enabled when InitiallyEnable is set to false.");
                #endregion

                // Going back returns to the first form, where two check boxes set the values
                // passed to the second form.
                cPreviousButton.Click();

                #region Set check box components
                runFlowPage.WaitForFormSubmit();
                SilverCheckBox visibilityCheckBox = runFlowPage.GetComponentByID<SilverCheckBox>("5af02157-f11a-412f-a07e-75654caad7f1");
                SilverCheckBox enableCheckBox = runFlowPage.GetComponentByID<SilverCheckBox>("2dd8c171-5e41-40e9-b0ec-ca523ae87ec0");
                // The next button is fetched again with the same id as before, because the first
                // form has been rendered anew after going back.
                SilverButton revisitNextButton = runFlowPage.GetComponentByID<SilverButton>("68c2d54a-5ead-403d-8a82-94f1ecd28fb9");

                // Both check boxes are set to true before submitting, so the second form should
                // receive true for both its visible and its enable flow data.
                visibilityCheckBox.Value = true;
                enableCheckBox.Value = true;
                revisitNextButton.Click();
                #endregion

                #region Verify visible and enable rule box on second form
                runFlowPage.WaitForFormSubmit();
                // References from the first visit to the second form are replaced with fresh
                // lookups on the newly loaded form.
                cCopyTextLink = runFlowPage.GetComponentByID<CopyTextLink>("117fd391-5970-43e0-af07-72f234ef2f22");
                cDCopyTextLink = runFlowPage.GetComponentByID<CopyTextLink>("1df24e16-01f1-4390-8a89-47fbdea88ab1");
                FrameworkUnitTestAssertion.Assert(cCopyTextLink.IsVisibleWithWait(), "Fail: CopyTextLink control is not visible, even when passing value as true to its Visible Flow Data.");
                FrameworkUnitTestAssertion.Assert(!cDCopyTextLink.IsDisabled(), "Fail: CopyTextLink control is not enabled, even when passing value as true to its Enable Flow Data.");
                #endregion
            });

        }

        [Test]
        public void KeyTriggerTest()
        {
            WebTestRunner.RunTest((driver) =>
            {
                // Opens a flow where key presses on the link run actions: 'v' runs validation, 'd'
                // runs a data flow, 'c' moves focus to the next button and 't' triggers the next
                // button's action.
                RunFlowPage runFlowPage = new RunFlowPage(driver, "85a0698a-0fad-11eb-9b23-0c9d9266b5e4");
                runFlowPage.WaitForPortalSpinner();

                SilverTextBox firstTextBox = runFlowPage.GetComponentByID<SilverTextBox>("abe84452-b13a-4bb3-bb6b-fc9e2603a74d");
                SilverTextBox secondTextBox = runFlowPage.GetComponentByID<SilverTextBox>("e7022056-10b5-4fd6-8c2d-e14b039eb109");
                SilverButton nextButton = runFlowPage.GetComponentByID<SilverButton>("2d970985-3cf8-404a-8478-fe0d70dd470d");
                CopyTextLink copyTextLink = runFlowPage.GetComponentByID<CopyTextLink>("c0efcb20-a65c-4930-b42c-101d89a4353c");

                FrameworkUnitTestAssertion.Assert(copyTextLink.IsLoaded, "Fail: CopyTextLink control is not loaded on the form.");
                FrameworkUnitTestAssertion.Assert(firstTextBox.IsLoaded, "Fail: firstTextBox control is not loaded on the form.");
                // The link is expected to hold focus at load without any SetFocus call, so the
                // first key press reaches it.
                FrameworkUnitTestAssertion.Assert(copyTextLink.IsActiveWithWait(), "Fail: CopyTextLink control does not get focused when its tab index is set to 1.");

                copyTextLink.SendKey("v");

                // 'v' validates the form while firstTextBox is still empty, so its required-value
                // message is expected.
                FrameworkUnitTestAssertion.Assert(firstTextBox.HasValidationWithMessage("TextBox can not be empty."), "Fail: KeyTrigger - Run Validation, firstTextBox control does not have validation after pressing key 'v'.");

                // Typing into the text box takes focus away from the link, so SetFocus is needed
                // before the next key press.
                firstTextBox.Text = "Testing";
                copyTextLink.SetFocus();
                FrameworkUnitTestAssertion.Assert(copyTextLink.IsActive(), "Fail: CopyTextLink control does not get focused, even after setting focus on it.");
                copyTextLink.SendKey("d");

                // The expected text is read from firstTextBox at assert time, which is 'Testing'.
                // After the data flow, focus must still be on the link.
                secondTextBox.AssertUntilTextMatch(firstTextBox.Text, " Fail: KeyTrigger - Run DataFlow , Text of secondTextBox is not matching with text of firstTextBox after running data flow by pressing key 'd'.");
                FrameworkUnitTestAssertion.Assert(copyTextLink.IsActive(), "Fail: The focus of CopyTextLink control has gone, after running data flow.");

                // After 'c' the focus is on nextButton, which is why the link is given focus again
                // before 't' is sent.
                copyTextLink.SendKey("c");
                FrameworkUnitTestAssertion.Assert(nextButton.IsActive(), "Fail: KeyTrigger - Goto Control, nextButton control does not get focused, even after setting focus on it by pressing key 'c'.");

                copyTextLink.SetFocus();
                FrameworkUnitTestAssertion.Assert(copyTextLink.IsActive(), "Fail: CopyTextLink control does not get focused, even after setting focus on it, after going to nextButton control");

                // 't' triggers the next button's action and submits the form; the second form is
                // recognised by its previous button being loaded.
                copyTextLink.SendKey("t");
                runFlowPage.WaitForFormSubmit();

                SilverPreviousButton previousButton = runFlowPage.GetComponentByID<SilverPreviousButton>("44108314-5df4-40c0-a720-ba7760283a05");
                FrameworkUnitTestAssertion.Assert(previousButton.IsLoaded, "Fail: KeyTrigger - TrigerAction, previous button control does not loaded on second form, after pressing key 't' to trigger action (i.e. click on nextButton).");
            });
        }

        [Test]
        public void TranslationTest()
        {
            WebTestRunner.RunTest((driver) =>
            {
                // Opens the same flow as BasicPropertyTest but signs in with an account passed to
                // the page model; the two links checked here differ in whether their text is
                // translated.
                RunFlowPage runFlowPage = new RunFlowPage(driver, "4a86c9b4-0faf-11eb-9b23-0c9d9266b5e4", "TRANSLATION ACCOUNT", "<password>");
                runFlowPage.WaitForPortalSpinner();

                CopyTextLink copyWithOutTranslatorLink = runFlowPage.GetComponentByID<CopyTextLink>("7fa31869-a746-4ae1-b278-3038d82951cd");
                CopyTextLink copyWithTranslatorLink = runFlowPage.GetComponentByID<CopyTextLink>("860cd3fa-5f52-4b41-bd6d-7efb6d5181ce");

                // The untranslated link must show 'Button' and the translated one 'knopka'. The
                // check fails if translation is not applied to the second link, or if it is
                // applied to the first.
                copyWithOutTranslatorLink.AssertUntilTextMatch("Button", "Fail: Copy Text Link does not has expected button text when its 'Translate Text' property is set to false.");
                copyWithTranslatorLink.AssertUntilTextMatch("knopka", "Fail: Copy Text Link does not has expected button text when its 'Translate Text' property is set to true.");
            });
        }
    }
}
