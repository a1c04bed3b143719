/*
 * NUnit tests that open run-flow pages in a browser and check how a multi-file download control
 * renders and behaves. Each test passes a lambda to WebTestRunner.RunTest and builds a RunFlowPage
 * from the driver it receives and a flow ID. It fetches controls by fixed IDs through
 * GetComponentByID and checks IsLoaded before asserting anything else. The tests share no fields,
 * and each opens its own flow. VisibilityRuleTest depends on a strict order of steps, because it
 * submits forms and moves between them.
 */
using NUnit.Framework;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests.Web.PageModels.Controls.File_Handling;
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium.Remote;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Form_Controls.File_Controls
{
    /// <summary>
    /// The category attribute files these tests under the form-control and file-control groups. The
    /// fixture inherits from BaseUnitTest, so any setup or teardown there applies to every test
    /// here.
    /// </summary>
    [FrameworkUnitTestCategory("Form Controls", "Form File Controls")]
    [TestFixture]
    public class SilverMultiFileDownloadTest : BaseUnitTest
    {
        #region "Basic Property"

        /// <summary>
        /// Checks the configured properties of two download controls on one form. One is rendered
        /// as a link and one as a button; the test covers help text, listed files, the zip link,
        /// the button type, the label text and the size.
        /// </summary>
        [Test]
        public void BasicPropertyTest()
        {
            // Every step runs inside the lambda, so the page and control objects only live for as
            // long as that driver session lasts.
            WebTestRunner.RunTest(driver =>
            {
                // Act
                RunFlowPage page = new RunFlowPage(driver, "ad04badc-326a-11e8-9bdf-902b34b816c8");
                // Component IDs are fixed identifiers of controls in the flow. If the flow's
                // controls are recreated, these strings have to be updated to match.
                var silverMultiFileDownloadAsLink = page.GetComponentByID<SilverMultiFileDownload>("fbe033b0-6c1b-4544-a799-63444af81e9a");
                // The button type set on each model matches what the test later expects from it:
                // Link for this control, which is checked with IsLinkType, and Button for the
                // other, which is checked with IsButtonType.
                silverMultiFileDownloadAsLink.SetButtonType(ButtonType.Link);
                // Load checks come before property checks, so a control missing from the page
                // fails with this clear message rather than an obscure error from a later step.
                FrameworkUnitTestAssertion.Assert(silverMultiFileDownloadAsLink.IsLoaded, "Fail: SilverMultiFileDownload as 'silverMultiFileDownloadAsLink' is not loaded on form load");

                // A second control on the same form, used as the button-type counterpart to the
                // link above.
                var silverMultiFileDownloadAsButton = page.GetComponentByID<SilverMultiFileDownload>("14cda79a-ad45-4abf-b513-ca42ab49594f");
                silverMultiFileDownloadAsButton.SetButtonType(ButtonType.Button);
                FrameworkUnitTestAssertion.Assert(silverMultiFileDownloadAsButton.IsLoaded, "Fail: SilverMultiFileDownload as 'silverMultiFileDownloadAsButton' is not loaded on form load");

                // Only its load is asserted here. Its presence shows the form itself rendered.
                var silverButton = page.GetComponentByID<SilverButton>("cc808e31-84ec-4b97-9d1d-9dba06224b40");
                FrameworkUnitTestAssertion.Assert(silverButton.IsLoaded, $"Fail: SilverButton is not loaded on form load");

                // Assert
                FrameworkUnitTestAssertion.Assert(silverMultiFileDownloadAsLink.HelpMessage == WebTestConstants.HelpMessage, $"Fail: Help message does not matched. Expected '{ WebTestConstants.HelpMessage}' and actual is '{ silverMultiFileDownloadAsLink.HelpMessage}'");

                // Each expected file name gets its own call and its own failure. The test does not
                // check the order of the files or how many there are, only that both names are
                // present.
                FrameworkUnitTestAssertion.Assert(silverMultiFileDownloadAsLink.IsFileNameExist("Rich text Box Data Flow.mp4"), $"Fail: Text of uploaded file does not matched.  ");
                FrameworkUnitTestAssertion.Assert(silverMultiFileDownloadAsLink.IsFileNameExist("AutomationFLow-16022018-055847.zip"), $"Fail: Text of uploaded file does not matched. ");

                // Only the link-type control is checked for the zip link, so the button-type
                // control's zip setting is not covered here.
                FrameworkUnitTestAssertion.Assert(silverMultiFileDownloadAsLink.IsZipLinkShown(), "Fail: Download as zip link not shown even after passing value as true to 'Download as Zip' property. ");
                // The two type checks cross-check the SetButtonType calls above. Swapping the
                // types given there would make both of these asserts fail.
                FrameworkUnitTestAssertion.Assert(silverMultiFileDownloadAsLink.IsLinkType(), "Fail: silverMultiFileDownload is given as 'link' from its 'button type' property, but it is not a link type");
                FrameworkUnitTestAssertion.Assert(silverMultiFileDownloadAsButton.IsButtonType(), "Fail: silverMultiFileDownloadA is given as 'Button' from its 'button type' property, but it is not a button type");

                // In this C# literal, each \" becomes a single quote character and each \\ a
                // single backslash. The label on the page must therefore contain those single
                // characters, not the escape sequences.
                string displayText = "Download Files \"`~!@#$%^&*(\")_+=-`{12}][\\|;:/?.'>,</*-+.~!@#$%^&*(\")_+=-`{0O}][\\|;:/?.'>,</*-+.";
                // Both controls must show exactly the same label, character for character. Any
                // change to how either render type encodes special characters would break these
                // equality checks.
                FrameworkUnitTestAssertion.Assert(silverMultiFileDownloadAsButton.GetDownloadButtonText() == displayText, $"Fail: Given text with special character is not displayed on multi file download button, expected label text as '{displayText}' but actual is : { silverMultiFileDownloadAsButton.GetDownloadButtonText()}");
                FrameworkUnitTestAssertion.Assert(silverMultiFileDownloadAsLink.GetDownloadButtonText() == displayText, $"Fail: Given text with special character is not displayed on multi file download link, expected label text as '{displayText}' but actual is : { silverMultiFileDownloadAsLink.GetDownloadButtonText()}");

                // Sizes are compared with exact equality and no tolerance. A control that renders
                // at 99 instead of 100 pixels high fails.
                FrameworkUnitTestAssertion.Assert(silverMultiFileDownloadAsLink.Size.Height == 100, $"Fail: Multi file download control as link is not loaded in given height. Given height '100', loaded in height '{silverMultiFileDownloadAsLink.Size.Height}'");
                FrameworkUnitTestAssertion.Assert(silverMultiFileDownloadAsLink.Size.Width == 300, $"Fail: Multi file download control as link is not loaded in given width. Given width '300', loaded in width '{silverMultiFileDownloadAsLink.Size.Width}'");

                // The button-type control is expected at 150 by 350, different from the link's 100
                // by 300. This shows each control keeps its own configured size.
                FrameworkUnitTestAssertion.Assert(silverMultiFileDownloadAsButton.Size.Height == 150, $"Fail: Multi file download control as button is not loaded in given height. Given height '150', loaded in height '{silverMultiFileDownloadAsButton.Size.Height}'");
                FrameworkUnitTestAssertion.Assert(silverMultiFileDownloadAsButton.Size.Width == 350, $"Fail: Multi file download control as button is not loaded in given width. Given width '350', loaded in width '{silverMultiFileDownloadAsButton.Size.Width}'");
            });
        }

        #endregion

        #region "Visibility and Enable"

        /// <summary>
        /// Checks the visibility and enable rules in two ways. On the first form they are driven by
        /// text typed into boxes. Across a submit they are driven by checkbox values carried from
        /// the first form to the second.
        /// </summary>
        [Test]
        public void VisibilityRuleTest()
        {
            // The steps below must run in this order, since each assertion depends on the form the
            // previous click or submit left the browser on.
            WebTestRunner.RunTest(driver =>
            {
                // The flow opened here starts with the download control hidden and disabled. The
                // first asserts below confirm that starting state.
                RunFlowPage page = new RunFlowPage(driver, "8422c981-332a-11e8-9bdf-902b34b816c8");

                // No IsLoaded assert is made for this control, because the first thing checked
                // about it is that it is hidden.
                var silverMultiFileDownload = page.GetComponentByID<SilverMultiFileDownload>("fbe033b0-6c1b-4544-a799-63444af81e9a");
                var silverButton = page.GetComponentByID<SilverButton>("cc808e31-84ec-4b97-9d1d-9dba06224b40");
                FrameworkUnitTestAssertion.Assert(silverButton.IsLoaded, $"Fail: SilverButton is not loaded on form load");

                // The text boxes are the inputs of the rules. Their load is asserted so that a
                // failed rule can be told apart from a missing input.
                var visibilityTextBox = page.GetComponentByID<SilverTextBox>("f2ca3d06-a784-4bb4-bc3c-4f0bf53cc867");
                FrameworkUnitTestAssertion.Assert(visibilityTextBox.IsLoaded, $"Fail: SilverTextBox as 'visibilityTextBox' is not loaded on form load");

                var enableTextBox = page.GetComponentByID<SilverTextBox>("8bd1a649-5920-4a8b-9bf4-b559e4be03fd");
                FrameworkUnitTestAssertion.Assert(enableTextBox.IsLoaded, $"Fail: SilverTextBox as 'enableTextBox' is not loaded on form load");

                // Hidden must be confirmed before typing. Otherwise, the visible check after
                // typing would not prove the rule changed anything.
                FrameworkUnitTestAssertion.Assert(silverMultiFileDownload.IsHiddenWithWait(), "Fail: silverMultiFileDownload control is still visible when InitiallyVisible is set to false.");

                // Typing the word "show" is what the visibility rule reacts to. A different word
                // would leave the control hidden and fail the next assert.
                visibilityTextBox.Text = "show";
                FrameworkUnitTestAssertion.Assert(silverMultiFileDownload.IsVisibleWithWait(), $"Fail: silverMultiFileDownload control is not visible, even after entering 'show' text into visibilityTextBox. ");

                // The enabled state is checked only after the control becomes visible. Checking it
                // while hidden would not show whether it was disabled or just out of view.
                FrameworkUnitTestAssertion.Assert(silverMultiFileDownload.IsDisabledWithWait(), "Fail: silverMultiFileDownload control is still enable when InitiallyEnable is set to false.");

                // As with "show", the exact text "enable" is what flips the enable rule.
                enableTextBox.Text = "enable";
                FrameworkUnitTestAssertion.Assert(silverMultiFileDownload.IsEnabledWithWait(), $"Fail: silverMultiFileDownload control is not enable, even after entering 'enable' text into enableTextBox. ");

                // Submits the first form without touching the checkboxes. So on the second form
                // both rules start from their initial, false state.
                silverButton.Click();
                // Waiting for the submit keeps the lookups below from running against the form
                // that is being left.
                page.WaitForFormSubmit();

                // Controls are fetched again after navigation instead of reusing the earlier
                // variables. The second lookup uses the same ID as the first form's control, which
                // this test treats as the matching control on the second form.
                var firstMultiFileDownload = page.GetComponentByID<SilverMultiFileDownload>("1b98a505-a2c7-4ea1-a622-b1ec7850ba7d");
                var secondMultiFileDownload = page.GetComponentByID<SilverMultiFileDownload>("fbe033b0-6c1b-4544-a799-63444af81e9a");
                var silverPreviousButton = page.GetComponentByID<SilverPreviousButton>("a1a980c8-bbce-4a9e-98fc-dfc8a9987843");
                FrameworkUnitTestAssertion.Assert(silverPreviousButton.IsLoaded, $"Fail: SilverPreviousButton is not loaded on form load");
                // With the checkboxes untouched, the first control is hidden and the second
                // disabled. This is the baseline that the later pass compares against.
                FrameworkUnitTestAssertion.Assert(firstMultiFileDownload.IsHiddenWithWait(), "Fail: firstSilverMultiFileDownload control is still visible when InitiallyVisible is set to false.");
                FrameworkUnitTestAssertion.Assert(secondMultiFileDownload.IsDisabledWithWait(), "Fail: secondSilverMultiFileDownload control is still enabled when InitiallyEnable is set to false.");

                // Goes back to the first form so the checkboxes can be set and the rules
                // re-evaluated on a second submit.
                silverPreviousButton.Click();
                page.WaitForFormSubmit();

                // The checkboxes are looked up only after returning. They belong to the first
                // form, and objects fetched before navigation are not reused.
                var visibleSilverCheckBox = page.GetComponentByID<SilverCheckBox>("68a46fc9-e35a-435d-be9d-6bc6dd1ac197");
                FrameworkUnitTestAssertion.Assert(visibleSilverCheckBox.IsLoaded, $"Fail: SilverCheckBox as 'visibleSilverCheckBox' is not loaded on form load");
                var enableSilverCheckBox = page.GetComponentByID<SilverCheckBox>("7cc2239f-9c97-4df8-8958-92a26e6b6260");
                FrameworkUnitTestAssertion.Assert(enableSilverCheckBox.IsLoaded, $"Fail: SilverCheckBox as 'EnableSilverCheckBox' is not loaded on form load");

                // The same button ID as at the start is fetched again, because the page was
                // rebuilt by the two submits.
                var silverButtonFirstForm = page.GetComponentByID<SilverButton>("cc808e31-84ec-4b97-9d1d-9dba06224b40");
                FrameworkUnitTestAssertion.Assert(silverButtonFirstForm.IsLoaded, $"Fail: SilverButton as 'silverButtonOnFirstForm' is not loaded on form load");
                // Setting both values to true before clicking is what the second form's rules
                // read. Clicking first would submit the old, false values.
                visibleSilverCheckBox.Value = true;
                enableSilverCheckBox.Value = true;
                // The second submit with the checkboxes set leads to the after-state checked
                // below.
                silverButtonFirstForm.Click();
                page.WaitForFormSubmit();

                // Fresh lookups again, for the same reason as the earlier pair. The IDs are the
                // same two as in the first pass, so the states can be compared directly.
                var firstMultiFileDownloadOnSecondForm = page.GetComponentByID<SilverMultiFileDownload>("1b98a505-a2c7-4ea1-a622-b1ec7850ba7d");
                var secondMultiFileDownloadOnSecondForm = page.GetComponentByID<SilverMultiFileDownload>("fbe033b0-6c1b-4544-a799-63444af81e9a");
                // These two asserts are the counterparts of the hidden and disabled checks from
                // the first pass. Together they show the checkbox values decide the second form's
                // rules.
                FrameworkUnitTestAssertion.Assert(firstMultiFileDownloadOnSecondForm.IsVisibleWithWait(), "Fail: firstSilverMultiFileDownloadOnSecondForm control is not visible, even when we pass value to visibleSilverCheckBox on first form as true.");
                FrameworkUnitTestAssertion.Assert(secondMultiFileDownloadOnSecondForm.IsEnabledWithWait(), "Fail: secondSilverMultiFileDownloadOnSecondForm control is not enabled, even when we pass value to EnableSilverCheckBox on first form as true.");
            });
        }

        #endregion
        #region "Display Attributes"

        /// <summary>
        /// Checks font and text styling on six controls. There are two render types, link and
        /// button, each combined with three styling sources: form font, custom style and CSS class.
        /// </summary>
        [Test]
        public void DisplayAttributesTest()
        {
            // Both render types get the same expectations for each styling source. A style applied
            // to only one type would show up as a mismatch here.
            WebTestRunner.RunTest(driver =>
            {
                // Act
                RunFlowPage page = new RunFlowPage(driver, "b6691793-3336-11e8-9bdf-902b34b816c8");
                // The six controls pair up by styling source: form font, custom style and CSS
                // class. Each source has a link version and a button version.
                var silverMultiFileDownloadAsLinkWithFormFont = page.GetComponentByID<SilverMultiFileDownload>("1b98a505-a2c7-4ea1-a622-b1ec7850ba7d");
                var silverMultiFileDownloadAsLinkWithCustomStyle = page.GetComponentByID<SilverMultiFileDownload>("fbe033b0-6c1b-4544-a799-63444af81e9a");
                var silverMultiFileDownloadAsLinkWithCssClass = page.GetComponentByID<SilverMultiFileDownload>("3759ca9d-f5ab-46ad-a915-c32c07cdd7b5");
                var silverMultiFileDownloadAsButtonWithFormFont = page.GetComponentByID<SilverMultiFileDownload>("7f096ad9-6df5-4da1-b34e-22524446501f");
                var silverMultiFileDownloadAsButtonWithCustomStyle = page.GetComponentByID<SilverMultiFileDownload>("0e631d22-63cc-48bb-b854-ac8aee73804d");
                var silverMultiFileDownloadAsButtonWithCssClass = page.GetComponentByID<SilverMultiFileDownload>("cec41d96-d6b9-4c10-8868-72d205fe5821");

                var silverButtonFirstForm = page.GetComponentByID<SilverButton>("cc808e31-84ec-4b97-9d1d-9dba06224b40");
                // All six load checks run first, so a missing control fails before any of the
                // style assertions.
                FrameworkUnitTestAssertion.Assert(silverMultiFileDownloadAsLinkWithFormFont.IsLoaded, $"Fail: SilverMultiFileDownload as 'silverMultiFileDownloadAsLinkWithFormFont' is not loaded on form load");
                FrameworkUnitTestAssertion.Assert(silverMultiFileDownloadAsLinkWithCustomStyle.IsLoaded, $"Fail: SilverMultiFileDownload as 'silverMultiFileDownloadAsLinkWithCustomStyle' is not loaded on form load");
                FrameworkUnitTestAssertion.Assert(silverMultiFileDownloadAsLinkWithCssClass.IsLoaded, $"Fail: SilverMultiFileDownload as 'silverMultiFileDownloadAsLinkWithCssClass' is not loaded on form load");
                FrameworkUnitTestAssertion.Assert(silverMultiFileDownloadAsButtonWithFormFont.IsLoaded, $"Fail: SilverMultiFileDownload as 'silverMultiFileDownloadAsButtonWithFormFont' is not loaded on form load");
                FrameworkUnitTestAssertion.Assert(silverMultiFileDownloadAsButtonWithCustomStyle.IsLoaded, $"Fail: SilverMultiFileDownload as 'silverMultiFileDownloadAsButtonWithCustomStyle' is not loaded on form load");
                FrameworkUnitTestAssertion.Assert(silverMultiFileDownloadAsButtonWithCssClass.IsLoaded, $"Fail: SilverMultiFileDownload as 'silverMultiFileDownloadAsButtonWithCssClass' is not loaded on form load");

                // Font family goes through HasFontFamily, which returns a value checked by the
                // shared assertion. The other properties use AssertFileControlStyle, which takes
                // the failure message itself.
                FrameworkUnitTestAssertion.Assert(silverMultiFileDownloadAsLinkWithCustomStyle.HasFontFamily("Comic Sans"), "Fail: Invalid Font-Family is applied on silverMultiFileDownloadAsLinkWithCustomStyle.");
                // The expected values are in computed-style form. Bold is written as 700, colors
                // as rgba with red, green, blue and alpha, and text-decoration as a keyword.
                silverMultiFileDownloadAsLinkWithCustomStyle.AssertFileControlStyle("font-size", "15px", "Fail: Invalid Font-Size is applied on silverMultiFileDownloadAsLinkWithCustomStyle.");
                silverMultiFileDownloadAsLinkWithCustomStyle.AssertFileControlStyle("color", "rgba(96, 0, 0, 1)", "Fail: Invalid Font-Color is applied on silverMultiFileDownloadAsLinkWithCustomStyle.");
                silverMultiFileDownloadAsLinkWithCustomStyle.AssertFileControlStyle("font-weight", "700", "Fail: Invalid Font-Weight is applied on silverMultiFileDownloadAsLinkWithCustomStyle.");
                silverMultiFileDownloadAsLinkWithCustomStyle.AssertFileControlStyle("text-decoration", "underline", "Fail: Invalid Text-Decoration is applied on silverMultiFileDownloadAsLinkWithCustomStyle.");
                silverMultiFileDownloadAsLinkWithCustomStyle.AssertFileControlStyle("font-style", "italic", "Fail: Invalid Font-Style is applied on silverMultiFileDownloadAsLinkWithCustomStyle.");

                // The CSS-class pair is given no color expectation. Only family, size, weight,
                // decoration and style are checked for it.
                FrameworkUnitTestAssertion.Assert(silverMultiFileDownloadAsLinkWithCssClass.HasFontFamily("Times New Roman"), "Fail: Invalid Font-Family is applied on silverMultiFileDownloadAsLinkWithCssClass.");
                silverMultiFileDownloadAsLinkWithCssClass.AssertFileControlStyle("font-size", "15px", "Fail: Invalid Font-Size is applied on silverMultiFileDownloadAsLinkWithCssClass.");
                silverMultiFileDownloadAsLinkWithCssClass.AssertFileControlStyle("font-weight", "700", "Fail: Invalid Font-Weight is applied on silverMultiFileDownloadAsLinkWithCssClass.");
                silverMultiFileDownloadAsLinkWithCssClass.AssertFileControlStyle("text-decoration", "none", "Fail: Invalid Text-Decoration is applied on silverMultiFileDownloadAsLinkWithCssClass.");
                silverMultiFileDownloadAsLinkWithCssClass.AssertFileControlStyle("font-style", "normal", "Fail: Invalid Font-Style is applied on silverMultiFileDownloadAsLinkWithCssClass.");

                // The form-font pair expects Times New Roman and black, rgba(0, 0, 0, 1). This
                // differs from the custom-style pair only in family, color, decoration and font
                // style.
                FrameworkUnitTestAssertion.Assert(silverMultiFileDownloadAsLinkWithFormFont.HasFontFamily("Times New Roman"), "Fail: Invalid Font-Family is applied on silverMultiFileDownloadAsLinkWithFormFont.");
                silverMultiFileDownloadAsLinkWithFormFont.AssertFileControlStyle("font-size", "15px", "Fail: Invalid Font-Size is applied on silverMultiFileDownloadAsLinkWithFormFont.");
                // An alpha of 1 means fully opaque. A color rendered with any transparency would
                // not match this expectation.
                silverMultiFileDownloadAsLinkWithFormFont.AssertFileControlStyle("color", "rgba(0, 0, 0, 1)", "Fail: Invalid Font-Color is applied on silverMultiFileDownloadAsLinkWithFormFont.");
                silverMultiFileDownloadAsLinkWithFormFont.AssertFileControlStyle("font-weight", "700", "Fail: Invalid Font-Weight is applied on silverMultiFileDownloadAsLinkWithFormFont.");
                silverMultiFileDownloadAsLinkWithFormFont.AssertFileControlStyle("text-decoration", "none", "Fail: Invalid Text-Decoration is applied on silverMultiFileDownloadAsLinkWithFormFont.");
                silverMultiFileDownloadAsLinkWithFormFont.AssertFileControlStyle("font-style", "normal", "Fail: Invalid Font-Style is applied on silverMultiFileDownloadAsLinkWithFormFont.");

                // The button type with custom style repeats the link-type expectations exactly.
                // This shows the style applies regardless of the render type.
                FrameworkUnitTestAssertion.Assert(silverMultiFileDownloadAsButtonWithCustomStyle.HasFontFamily("Comic Sans"), "Fail: Invalid Font-Family is applied on silverMultiFileDownloadAsButtonWithCustomStyle.");
                silverMultiFileDownloadAsButtonWithCustomStyle.AssertFileControlStyle("font-size", "15px", "Fail: Invalid Font-Size is applied on silverMultiFileDownloadAsButtonWithCustomStyle.");
                silverMultiFileDownloadAsButtonWithCustomStyle.AssertFileControlStyle("color", "rgba(96, 0, 0, 1)", "Fail: Invalid Font-Color is applied on silverMultiFileDownloadAsButtonWithCustomStyle.");
                silverMultiFileDownloadAsButtonWithCustomStyle.AssertFileControlStyle("font-weight", "700", "Fail: Invalid Font-Weight is applied on silverMultiFileDownloadAsButtonWithCustomStyle.");
                silverMultiFileDownloadAsButtonWithCustomStyle.AssertFileControlStyle("text-decoration", "underline", "Fail: Invalid Text-Decoration is applied on silverMultiFileDownloadAsButtonWithCustomStyle.");
                silverMultiFileDownloadAsButtonWithCustomStyle.AssertFileControlStyle("font-style", "italic", "Fail: Invalid Font-Style is applied on silverMultiFileDownloadAsButtonWithCustomStyle.");

                // Same checks as the link with CSS class, again with no color expectation.
                FrameworkUnitTestAssertion.Assert(silverMultiFileDownloadAsButtonWithCssClass.HasFontFamily("Times New Roman"), "Fail: Invalid Font-Family is applied on silverMultiFileDownloadAsButtonWithCssClass.");
                silverMultiFileDownloadAsButtonWithCssClass.AssertFileControlStyle("font-size", "15px", "Fail: Invalid Font-Size is applied on silverMultiFileDownloadAsButtonWithCssClass.");
                silverMultiFileDownloadAsButtonWithCssClass.AssertFileControlStyle("font-weight", "700", "Fail: Invalid Font-Weight is applied on silverMultiFileDownloadAsButtonWithCssClass.");
                silverMultiFileDownloadAsButtonWithCssClass.AssertFileControlStyle("text-decoration", "none", "Fail: Invalid Text-Decoration is applied on silverMultiFileDownloadAsButtonWithCssClass.");
                silverMultiFileDownloadAsButtonWithCssClass.AssertFileControlStyle("font-style", "normal", "Fail: Invalid Font-Style is applied on silverMultiFileDownloadAsButtonWithCssClass.");

                // Same expectations as the link with form font, including the black color.
                FrameworkUnitTestAssertion.Assert(silverMultiFileDownloadAsButtonWithFormFont.HasFontFamily("Times New Roman"), "Fail: Invalid Font-Family is applied on silverMultiFileDownloadAsButtonWithFormFont.");
                silverMultiFileDownloadAsButtonWithFormFont.AssertFileControlStyle("font-size", "15px", "Fail: Invalid Font-Size is applied on silverMultiFileDownloadAsButtonWithFormFont.");
                silverMultiFileDownloadAsButtonWithFormFont.AssertFileControlStyle("color", "rgba(0, 0, 0, 1)", "Fail: Invalid Font-Color is applied on silverMultiFileDownloadAsButtonWithFormFont.");
                silverMultiFileDownloadAsButtonWithFormFont.AssertFileControlStyle("font-weight", "700", "Fail: Invalid Font-Weight is applied on silverMultiFileDownloadAsButtonWithFormFont.");
                silverMultiFileDownloadAsButtonWithFormFont.AssertFileControlStyle("text-decoration", "none", "Fail: Invalid Text-Decoration is applied on silverMultiFileDownloadAsButtonWithFormFont.");
                silverMultiFileDownloadAsButtonWithFormFont.AssertFileControlStyle("font-style", "normal", "Fail: Invalid Font-Style is applied on silverMultiFileDownloadAsButtonWithFormFont.");
            });
        }

        #endregion
        #region "Translations"

        /// <summary>
        /// Checks that translated text replaces the default labels only on the controls set up for
        /// translation, while the others keep their defaults.
        /// </summary>
        [Test]
        public void TranslationTest()
        {
            // This test opens the flow with an account name and password as well as the flow ID.
            // The translated text depends on the page opened with those arguments.
            WebTestRunner.RunTest(driver =>
            {
                // All four controls used below come from this single page load.
                RunFlowPage page = new RunFlowPage(driver, "b8f5c2f3-06ce-11ea-9c52-e0d55e923878", "TRANSLATION ACCOUNT", "<password>");

                // The test pairs controls: one expected to show translated text and one expected
                // to keep the default. A wrong translation and a translation leaking onto the
                // default control fail separately.
                var multiFileDownloadTranslated= page.GetComponentByID<SilverMultiFileDownload>("d99e2b63-7f50-4fcf-b9b9-535417834eb3");
                var multiFileDownloadNonTranslated = page.GetComponentByID<SilverMultiFileDownload>("eccc8561-9894-4cef-b780-b5677861e724");

                FrameworkUnitTestAssertion.Assert(multiFileDownloadTranslated.IsLoaded, $"Fail: SilverMultiFileDownload as 'multiFileDownloadTranslated' is not loaded on form load");
                FrameworkUnitTestAssertion.Assert(multiFileDownloadNonTranslated.IsLoaded, $"Fail: SilverMultiFileDownload as 'multiFileDownloadNonTranslated' is not loaded on form load");

                // The default control must still read "Button". So the check fails if the
                // translation were applied to every control rather than only the configured one.
                FrameworkUnitTestAssertion.Assert(multiFileDownloadTranslated.DownloadButtonText == "knopka", $"Fail: Control 'SilverMultiFileDownload' is expected to have translated text, Expected: knopka, Actual: {multiFileDownloadTranslated.DownloadButtonText}");
                FrameworkUnitTestAssertion.Assert(multiFileDownloadNonTranslated.DownloadButtonText == "Button", $"Fail: Control 'SilverMultiFileDownload' is not expected to have translated text, Expected: Button, Actual: {multiFileDownloadNonTranslated.DownloadButtonText} ");

                // The zip link text is checked for the same pair. This covers a second string
                // besides the button label.
                FrameworkUnitTestAssertion.Assert(multiFileDownloadTranslated.ZipLinkText == "Skachat' kak ZIP", $"Fail: Control 'SilverMultiFileDownload' is expected to have translated text, Expected: 'Skachat' kak ZIP', Actual: {multiFileDownloadTranslated.ZipLinkText}");
                FrameworkUnitTestAssertion.Assert(multiFileDownloadNonTranslated.ZipLinkText == "Download as ZIP", $"Fail: Control 'SilverMultiFileDownload' is not expected to have translated text, Expected: 'Download as ZIP', Actual: {multiFileDownloadNonTranslated.ZipLinkText}");

                // A second pair, separate from the first, is used for the no-files message. Its
                // load is not asserted, so a missing control shows up only when its message is
                // read.
                var multiFileDownloadNoFileTranslated = page.GetComponentByID<SilverMultiFileDownload>("efce9b0e-1b16-404c-8f96-da802607287d");
                var multiFileDownloadNoFileNonTranslated = page.GetComponentByID<SilverMultiFileDownload>("b543fd5d-f5f0-4720-b235-0e78b737cd62");

                // The no-files message is checked in its translated and default forms. The default
                // must read exactly "No files to download".
                FrameworkUnitTestAssertion.Assert(multiFileDownloadNoFileTranslated.NoFileToDownloadMsg == "Net faylov dlya skachivaniya", $"Fail: Control 'SilverMultiFileDownload' is expected to have translated text, Expected: 'Net faylov dlya skachivaniya', Actual: {multiFileDownloadNoFileTranslated.NoFileToDownloadMsg}");
                FrameworkUnitTestAssertion.Assert(multiFileDownloadNoFileNonTranslated.NoFileToDownloadMsg == "No files to download", $"Fail: Control 'SilverMultiFileDownload' is not expected to have translated text, Expected: 'No files to download', Actual: {multiFileDownloadNoFileNonTranslated.NoFileToDownloadMsg}");
            });
        }

        #endregion
    }
}
