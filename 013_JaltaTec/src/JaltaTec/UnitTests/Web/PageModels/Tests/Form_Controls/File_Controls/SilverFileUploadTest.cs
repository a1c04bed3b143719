/*
 * Runs browser-driven NUnit tests against the file upload control on live flow pages, covering
 * button, link and clip presentations, their size, validation, enable and visibility rules, key
 * triggers, styling, translation and tab order. Each test passes a lambda to
 * WebTestRunner.RunTest, which supplies the driver, then builds a RunFlowPage for one flow id and
 * looks up controls by component id. Checks go through FrameworkUnitTestAssertion or through
 * assertion helpers on the page objects. The key-trigger and tabbing tests share one flow and the
 * same component ids, and the display and translation tests share another. Within a test, steps
 * depend on earlier focus moves, text entries or clicks, so their order matters.
 */
using System;
using System.Linq;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests.Web.PageModels.Controls.File_Handling;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using JaltaTec.UnitTests.Web;


namespace JaltaTec.UnitTests.Web.PageModels.Tests.Form_Controls.File_Controls
{
    /// <summary>
    /// Places the fixture under the given form-control category pair, alongside the NUnit fixture
    /// marker.
    /// </summary>
    [FrameworkUnitTestCategory("Form Controls", "Form File Controls")]
    [TestFixture]
    public class SilverFileUploadTest : BaseUnitTest
    {
        /// <summary>
        /// Checks three upload controls set up as button, link and clip: their type, label text,
        /// required-field message override and rendered size.
        /// </summary>
        [Test]
        public void BasicTest()
        {
            // The whole scenario runs inside the runner's lambda, so every control lookup and
            // assertion uses the driver it hands in.
            WebTestRunner.RunTest(driver =>
            {
                // Opens the flow that holds the three upload controls and the command that
                // triggers validation.
                var runFlowPage = new RunFlowPage(driver, "d5da6e1c-c461-11e7-9c12-902b34b80ee3");

                #region File Upload

                // SetButtonType tells each page object which presentation to work with. The later
                // IsButtonType, IsLinkType and IsClipType checks then confirm that the rendered
                // control matches.
                var fileUploadWithButtonType = runFlowPage.GetComponentByID<SilverFileUpload> ("a4ea1fdd-0534-40b0-a60b-18866170ce94");
                fileUploadWithButtonType.SetButtonType (ButtonType.Button);

                // Same setup for the control meant to render as a link.
                var fileUploadWithLinkType = runFlowPage.GetComponentByID<SilverFileUpload>("f4d047c3-c248-4e91-9759-e6d542e40490");
                fileUploadWithLinkType.SetButtonType (ButtonType.Link);

                // Same setup for the control meant to render as a clip.
                var fileUploadWithClipType = runFlowPage.GetComponentByID<SilverFileUpload>("af5a6d3a-c042-4c27-aa1a-07c2332752a8");
                fileUploadWithClipType.SetButtonType (ButtonType.Clip);

                // This button is clicked only after the label checks, so the validation messages
                // can't hide or change the label text before it is read.
                var clickCommand = runFlowPage.GetComponentByID<SilverButton>("5acdb7c8-0a36-462c-9bf1-a07656d43837");

                #endregion

                #region Validations

                // Each type check pairs one control with the type set on it above. A control that
                // renders as a different type fails here, before any label or size check runs.
                FrameworkUnitTestAssertion.Assert (fileUploadWithLinkType.IsLinkType(), "Fail: fileUploadWithLinkType is given as 'link' from its 'button type' property, but it is not a link type");
                FrameworkUnitTestAssertion.Assert(fileUploadWithButtonType.IsButtonType(), "Fail: fileUploadWithButtonType is given as 'button' from its 'button type' property, but it is not a button type.");
                FrameworkUnitTestAssertion.Assert(fileUploadWithClipType.IsClipType(), "Fail: fileUploadWithClipType is given as 'clip' from its 'button type' property, but it is not a clip type. ");

                // The expected label has quotes, backslashes, braces and other punctuation, so
                // both the C# escaping and the page rendering must keep every character. Only the
                // button and link controls are compared against it.
                var textWithSpecialCharacter = "Select File \"`~!@#$%^&*(\")_+=-`{12}][\\|;:/?.'>,</*-+.~!@#$%^&*(\")_+=-`{0O}][\\|;:/?.'>,</*-+.";
                // Exact string equality, so any lost, added or re-encoded character fails. The
                // message shows both values so they can be compared.
                FrameworkUnitTestAssertion.Assert(fileUploadWithButtonType.LabelText == textWithSpecialCharacter, "Fail: Given text with special character is not displayed on file upload button, expected label text as '" + textWithSpecialCharacter + "' but actual is : " + fileUploadWithButtonType.LabelText);
                FrameworkUnitTestAssertion.Assert(fileUploadWithLinkType.LabelText == textWithSpecialCharacter, "Fail: Given text with special character is not displayed on file upload link, expected label text as '" + textWithSpecialCharacter + "' but actual is : " + fileUploadWithLinkType.LabelText);

                // Clicking the command with the uploads still empty is what raises the
                // required-field validation checked next.
                clickCommand.Click();
                // All three controls are expected to show the same custom message, not the default
                // required text. The message is a literal, so it must match the flow's
                // configuration exactly.
                FrameworkUnitTestAssertion.Assert(fileUploadWithButtonType.HasValidationWithMessage("Testing Override Required Message"), "Default required Message is not getting override with given required Message ");
                FrameworkUnitTestAssertion.Assert(fileUploadWithLinkType.HasValidationWithMessage("Testing Override Required Message"), "Default required Message is not getting override with given required Message ");
                FrameworkUnitTestAssertion.Assert(fileUploadWithClipType.HasValidationWithMessage("Testing Override Required Message"), "Default required Message is not getting override with given required Message ");
                #endregion

                #region Visibility And Size

                // Sizes are compared exactly in pixels: link 15 high by 100 wide, button 20 by
                // 150, clip 10 by 50. A control rendered one pixel off fails its own assertion.
                FrameworkUnitTestAssertion.Assert(fileUploadWithLinkType.Size.Height == 15, $"Fail: File upload control as link is not loaded in given height. Given height '15', loaded in height '{fileUploadWithLinkType.Size.Height}'");
                FrameworkUnitTestAssertion.Assert(fileUploadWithLinkType.Size.Width == 100, $"Fail: File upload control as link is not loaded in given width. Given width '100', loaded in width '{fileUploadWithLinkType.Size.Width}'");
                FrameworkUnitTestAssertion.Assert(fileUploadWithButtonType.Size.Height == 20, $"Fail: File upload control as button is not loaded in given height. Given height '20', loaded in height '{fileUploadWithButtonType.Size.Height}'");
                FrameworkUnitTestAssertion.Assert(fileUploadWithButtonType.Size.Width == 150, $"Fail: File upload control as button is not loaded in given width. Given width '150', loaded in width '{fileUploadWithButtonType.Size.Width}'");
                FrameworkUnitTestAssertion.Assert(fileUploadWithClipType.Size.Height == 10, $"Fail: File upload control as clip is not loaded in given height. Given height '10', loaded in height '{fileUploadWithClipType.Size.Height}'");
                FrameworkUnitTestAssertion.Assert(fileUploadWithClipType.Size.Width == 50, $"Fail: File upload control as clip is not loaded in given width. Given width '50', loaded in width '{fileUploadWithClipType.Size.Width}'");

                #endregion
            });
        }

        /// <summary>
        /// Checks initial enabled and visible states, then how rules and data flows flip those
        /// states as a textbox value changes.
        /// </summary>
        [Test]
        public void VisibilityTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                // Opens the flow whose upload controls are driven by startup rules, data flows and
                // form input data.
                var page = new RunFlowPage(driver, "ea3e12b7-c5f5-11e7-9c12-902b34b80ee3");

                // There are ten upload controls, one per scenario, and the variable names state
                // the state each one starts in or the rule that moves it.
                var fileUploadCurrentEnableVisible = page.GetComponentByID<SilverFileUpload>("398304d8-b8b4-4a53-a1a3-ad5434f76605");
                var fileUploadCurrentDisableHidden = page.GetComponentByID<SilverFileUpload>("6f672d6f-01c9-4563-aa57-857409ee6f8a");
                var fileUploadDisableByDataFlow = page.GetComponentByID<SilverFileUpload>("cc486c24-f27e-4c11-9ba6-7c86cd402c9c");
                var fileUploadEnableByDataFlow = page.GetComponentByID<SilverFileUpload>("5928ba94-6654-4c18-8431-302aeac8bd0f");
                var fileUploadVisibleByDataFlow = page.GetComponentByID<SilverFileUpload>("ad54c652-2696-4812-aad8-c959f7f52b31");
                var fileUploadHideByDataFlow = page.GetComponentByID<SilverFileUpload>("c7704fcf-5868-48df-bcba-d5f3cc318b88");
                var fileUploadHiddenByRule = page.GetComponentByID<SilverFileUpload>("b23358e8-032c-478d-9656-904fac0675b9");
                var fileUploadDisableByRule = page.GetComponentByID<SilverFileUpload>("d605a2ec-97dc-4d3f-b1e9-0443c43e1146");
                var fileUploadDisableByInputFormData = page.GetComponentByID<SilverFileUpload>("ae334f68-8577-42f8-81c9-5252af6582fe");
                var fileUploadHideByInputFormData = page.GetComponentByID<SilverFileUpload>("81d8ab07-a553-49f3-8141-2d2938e86628");

                // This button is looked up but never used in this test.
                var buttonCommand = page.GetComponentByID<SilverButton>("f59ddc7a-3aee-46ca-81cf-80bee958dc93");
                // The value typed into this textbox drives every later state change.
                var textbox = page.GetComponentByID<SilverTextBox>("529b6b86-eb68-42c4-891a-c8c389203c7f");

                // The control that starts enabled and visible is checked with the waiting forms,
                // and its help message must equal the shared WebTestConstants value exactly.
                FrameworkUnitTestAssertion.Assert(fileUploadCurrentEnableVisible.IsEnabledWithWait(), "Fail: 'Initially Enable And Visible FileUpload' expected to be enable but it is disabled.");
                FrameworkUnitTestAssertion.Assert(fileUploadCurrentEnableVisible.IsVisibleWithWait(), "Fail: 'Initially Enable And Visible FileUpload' expected to be visible but it is hidden.");
                FrameworkUnitTestAssertion.Assert(fileUploadCurrentEnableVisible.HelpMessage == WebTestConstants.HelpMessage, "Fail: Help message does not matched. Expected '" + WebTestConstants.HelpMessage + "' and actual is '" + fileUploadCurrentEnableVisible.HelpMessage + "'");
                // These two checks use the non-waiting forms, since they test how the control is
                // first rendered.
                FrameworkUnitTestAssertion.Assert(fileUploadCurrentDisableHidden.IsDisabled(), "Fail: 'Initially Disable Visible FileUpload' expected to be disable but it is enabled.");
                FrameworkUnitTestAssertion.Assert(fileUploadCurrentDisableHidden.IsVisible(), "Fail: 'Initially Disable Visible FileUpload' expected to be visible but it is hidden.");
                // Startup rules may run after load, so the waiting forms are used to let the
                // disabled and hidden states appear.
                FrameworkUnitTestAssertion.Assert(fileUploadDisableByRule.IsDisabledWithWait(), "Fail: 'Disable FileUpload By Rule Run At Startup' expected to be disable but it is enabled.");
                FrameworkUnitTestAssertion.Assert(fileUploadHiddenByRule.IsHiddenWithWait(), "Fail: 'Hide FileUpload By Rule Run At Startup' expected to be hide but it is visible.");

                // Typing "admin" makes the rule-driven controls change. Each check after this uses
                // a waiting form so the rule or data flow has time to finish.
                textbox.Text = "admin";
                // With "admin", the two "evaluates TRUE" controls go disabled and hidden, and the
                // two "evaluates FALSE" controls go enabled and visible.
                FrameworkUnitTestAssertion.Assert(fileUploadEnableByDataFlow.IsDisabledWithWait(), "Fail: 'Make FileUpload Enable Disable By Rule (Disable if rule evaluates TRUE)' expected to be disable but it is enabled.");
                FrameworkUnitTestAssertion.Assert(fileUploadHideByDataFlow.IsHiddenWithWait(), "Fail: 'Make FileUpload Visible Hide By Rule  (Hide if rule evaluates TRUE)' expected to be hide but it is visible.");
                FrameworkUnitTestAssertion.Assert(fileUploadDisableByDataFlow.IsEnabledWithWait(), "Fail: 'Make FileUpload Enable Disable By Rule (Disable if rule evaluates FALSE)' expected to be enable but it is disbaled.");
                FrameworkUnitTestAssertion.Assert(fileUploadVisibleByDataFlow.IsVisibleWithWait(), "Fail: 'Make FileUpload Visible Hide By Rule  (Hide if rule evaluates FALSE)' expected to be visible but it is hidden.");
                // "admin" also reverses the startup-rule controls: the one disabled at startup
                // becomes enabled and the hidden one becomes visible.
                FrameworkUnitTestAssertion.Assert(fileUploadDisableByRule.IsEnabledWithWait(), "Fail: 'Hide FileUpload By Rule Run At Startup' expected to be enable but it is disabled.");
                FrameworkUnitTestAssertion.Assert(fileUploadHiddenByRule.IsVisibleWithWait(), "Fail: 'Disable FileUpload By Rule Run At Startup' expected to be visible but it is hidden.");
                // The form-input-data rules show disabled and hidden once the value is "admin".
                FrameworkUnitTestAssertion.Assert(fileUploadDisableByInputFormData.IsDisabledWithWait(), "Fail: 'Disable FileUpload By Rule With Input Type as Form Input Data' expected to be disable but it is enabled.");
                FrameworkUnitTestAssertion.Assert(fileUploadHideByInputFormData.IsHiddenWithWait(), "Fail: 'Hide FileUpload By Rule With Input Type as Form Input Data' expected to be hide but it is visible.");

                // Any value other than "admin" reverses the data-flow results. For example, the
                // FALSE-rule control enabled above must now be disabled.
                textbox.Text = "Torsanix";
                // Each pair below mirrors the "admin" checks with the opposite expected state.
                FrameworkUnitTestAssertion.Assert(fileUploadDisableByDataFlow.IsDisabledWithWait(), "Fail: 'Make FileUpload Enable Disable By Rule (Disable if rule evaluates FALSE)' expected to be disable but it is enabled.");
                FrameworkUnitTestAssertion.Assert(fileUploadVisibleByDataFlow.IsHiddenWithWait(), "Fail: 'Make FileUpload Visible Hide By Rule  (Hide if rule evaluates FALSE)' expected to be hide but it is visible.");
                FrameworkUnitTestAssertion.Assert(fileUploadEnableByDataFlow.IsEnabledWithWait(), "Fail: 'Make FileUpload Enable Disable By Rule (Disable if rule evaluates TRUE)' expected to be enable but it is disbaled.");
                FrameworkUnitTestAssertion.Assert(fileUploadHideByDataFlow.IsVisibleWithWait(), "Fail: 'Make FileUpload Visible Hide By Rule  (Hide if rule evaluates TRUE)' expected to be visible but it is hidden.");
                // This control is expected to stay disabled after the value changes, so the rule
                // does not re-enable it here.
                FrameworkUnitTestAssertion.Assert(fileUploadDisableByInputFormData.IsDisabledWithWait(), "Fail: 'Disable FileUpload By Rule With Input Type as Form Input Data' expected to be disable but it is enabled.");
            });

        }

        /// <summary>
        /// Checks that key triggers set on the button-type upload move focus, run a data flow and
        /// fire validation.
        /// </summary>
        [Test]
        public void ButtonTypeKeyTriggerTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                // The key-trigger tests and TabbingTest all use this flow and these component ids,
                // so a change to the flow affects all three.
                var page = new RunFlowPage(driver, "1258adff-c90f-11e7-9c12-902b34b80ee3");

                // Triggers are sent to this control, so it must hold focus first.
                var buttonTypeFileUpload = page.GetComponentByID<SilverFileUpload>("dba2b8f0-f666-46f1-b05d-ec3ca179f289");

                var textbox = page.GetComponentByID<SilverTextBox>("19556d01-0056-40d1-8bf5-74fd12ff0144");

                var numberbox = page.GetComponentByID<SilverNumberBox>("a7ddd04e-2d68-4109-bdd4-1aa06667c030");

                var submitCommand = page.GetComponentByID<SilverButton>("1afd6cc6-ef9e-4b2f-9213-db943dd3fe6e");

                // The textbox must exist before tabbing out of it. Focus then moves to the upload
                // because it is next in tab order.
                FrameworkUnitTestAssertion.Assert(textbox.IsLoaded, "Fail: SilverTextBox as 'textbox' is not loaded on the form");
                // Tabbing out is how focus reaches the upload. A key trigger sent without focus
                // would not reach the control being tested.
                textbox.Tabout();
                FrameworkUnitTestAssertion.Assert(buttonTypeFileUpload.IsActiveWithWait(), "Fail: Button type file download control does not get focused after tabout from textbox control.");

                // "G" is expected to send focus back to the textbox, checked right after with the
                // non-waiting IsActive.
                buttonTypeFileUpload.Trigger("G");
                FrameworkUnitTestAssertion.Assert(textbox.IsActive(), "Fail: Textbox control labelled as 'Textbox to trigger validation rule' does not get focused after key triggered 'C' from richtextbox.");

                // "D" is expected to set the numberbox. AssertUntilTextMatch keeps checking until
                // the text reads "123.46" or the helper fails with the message.
                buttonTypeFileUpload.Trigger("D");
                var errorMessage = "Value of numberbox labelled as 'Number box With Data Flow does not matched.";
                numberbox.AssertUntilTextMatch("123.46", errorMessage);

                // "V" is expected to run the textbox validation rule and show "Value should be
                // admin". The textbox has not been given a value in this test at this point.
                buttonTypeFileUpload.Trigger("V");
                FrameworkUnitTestAssertion.Assert(textbox.HasValidationWithMessage("Value should be admin"), "Fail: Validation on textbox control labelled as 'Textbox To Get Focus And For Validation For Key Trigger Test Of File Download' does not appear.");

                // Clearing the textbox before "T" makes its required-field validation fire along
                // with the rule message on the submit button.
                textbox.Text = "";
                // "T" is expected to raise two messages at once: the required text on the textbox
                // and the rule text on the submit command.
                buttonTypeFileUpload.Trigger("T");
                FrameworkUnitTestAssertion.Assert(textbox.HasValidationWithMessage("'textbox' must be specified"), "Fail: Validation on textbox control labelled as 'Textbox to trigger validation rule' does not appear.");
                FrameworkUnitTestAssertion.Assert(submitCommand.HasValidationWithMessage("Value should be admin"), "Fail: Validation on button control does not appear.");

            });


        }

        /// <summary>
        /// Same trigger sequence as the button-type test, sent through the link-type upload, which
        /// is one tab stop further along.
        /// </summary>
        [Test]
        public void LinkTypeKeyTriggerTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                // Same flow and component ids as ButtonTypeKeyTriggerTest.
                var page = new RunFlowPage(driver, "1258adff-c90f-11e7-9c12-902b34b80ee3");

                var buttonTypeFileUpload = page.GetComponentByID<SilverFileUpload>("dba2b8f0-f666-46f1-b05d-ec3ca179f289");

                var linkTypeFileUpload = page.GetComponentByID<SilverFileUpload>("93a44421-c23e-4d15-8c70-f3361d1623d5");
                var textbox = page.GetComponentByID<SilverTextBox>("19556d01-0056-40d1-8bf5-74fd12ff0144");

                var numberbox = page.GetComponentByID<SilverNumberBox>("a7ddd04e-2d68-4109-bdd4-1aa06667c030");

                var submitCommand = page.GetComponentByID<SilverButton>("1afd6cc6-ef9e-4b2f-9213-db943dd3fe6e");

                FrameworkUnitTestAssertion.Assert(textbox.IsLoaded, "Fail: SilverTextBox as 'textbox' is not loaded on the form");


                // Two tab-outs are needed because the tab order is textbox, then button upload,
                // then link upload. Each step is checked with the non-waiting IsActive.
                textbox.Tabout();
                FrameworkUnitTestAssertion.Assert(buttonTypeFileUpload.IsActive(), "Fail: Button type file download control does not get focused after tabout from textbox control.");

                // Moves focus from the button upload to the link upload, where the triggers below
                // are sent.
                buttonTypeFileUpload.Tabout();
                FrameworkUnitTestAssertion.Assert(linkTypeFileUpload.IsActive(), "Fail: Button type file download control does not get focused after tabout from textbox control.");

                // "G" is expected to return focus to the textbox, the same as with the button
                // type.
                linkTypeFileUpload.Trigger("G");
                FrameworkUnitTestAssertion.Assert(textbox.IsActive(), "Fail: Textbox control labelled as 'Textbox to trigger validation rule' does not get focused after key triggered 'C' from richtextbox.");


                // "D" again drives the numberbox to "123.46", with the assertion retried until the
                // text matches.
                linkTypeFileUpload.Trigger("D");
                var errorMessage = "Value of numberbox labelled as 'Number box With Data Flow does not matched.";
                numberbox.AssertUntilTextMatch("123.46", errorMessage);


                // "V" raises the "Value should be admin" validation. The textbox is then cleared
                // so that "T" also fires the required-field message.
                linkTypeFileUpload.Trigger("V");
                FrameworkUnitTestAssertion.Assert(textbox.HasValidationWithMessage("Value should be admin"), "Fail: Validation on textbox control labelled as 'Textbox To Get Focus And For Validation For Key Trigger Test Of File Download' does not appear.");
                textbox.Text = "";


                // After the textbox is cleared, "T" must show both the required message on the
                // textbox and the rule message on the submit command.
                linkTypeFileUpload.Trigger("T");
                FrameworkUnitTestAssertion.Assert(textbox.HasValidationWithMessage("'textbox' must be specified"), "Fail: Validation on textbox control labelled as 'Textbox to trigger validation rule' does not appear.");
                FrameworkUnitTestAssertion.Assert(submitCommand.HasValidationWithMessage("Value should be admin"), "Fail: Validation on button control does not appear.");

            });


        }


        /// <summary>
        /// Checks styling from three sources, control level, form level and a CSS document, and
        /// then the styling of the upload dialog's header, body and footer.
        /// </summary>
        [Test]
        public void DisplayAttributeTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                // The translation test also uses this flow, adding two extra constructor
                // arguments.
                var runFlowPage = new RunFlowPage(driver, "d0b792bb-c90e-11e7-9c12-902b34b80ee3");

                #region File Upload With Control Level Style

                // Each style source has a button-type and a link-type control, and the
                // CSS-document source also has a clip type. Each one is first asserted as loaded.
                var fileUploadButtonTypeWithControlLevelStyle = runFlowPage.GetComponentByID<SilverFileUpload>("cf920ac0-c0bc-446f-9255-d6c79ffbf2f1");
                var fileUploadLinkTypeWithControlLevelStyle = runFlowPage.GetComponentByID<SilverFileUpload>("52ff9d51-89b7-45a1-9e40-269abc178abe");

                FrameworkUnitTestAssertion.Assert(fileUploadButtonTypeWithControlLevelStyle.IsLoaded, "Fail: SilverFileUpload as 'fileUploadButtonTypeWithControlLevelStyle' is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(fileUploadLinkTypeWithControlLevelStyle.IsLoaded, "Fail: SilverFileUpload as 'fileUploadLinkTypeWithControlLevelStyle' is not loaded on the form");

                #endregion

                #region File Upload With Form Level Style

                // Form-level style controls. Their expected colors differ from the control-level
                // ones, so the colors show which source was applied.
                var fileUploadButtonTypeWithFormLevelStyle = runFlowPage.GetComponentByID<SilverFileUpload>("f6a1be81-994c-49df-bb2c-f0697472a198");
                var fileUploadLinkTypeWithFormLevelStyle = runFlowPage.GetComponentByID<SilverFileUpload>("14d18dda-ab50-4968-934b-118e9458d8fc");

                FrameworkUnitTestAssertion.Assert(fileUploadButtonTypeWithFormLevelStyle.IsLoaded, "Fail: SilverFileUpload as 'fileUploadButtonTypeWithFormLevelStyle' is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(fileUploadLinkTypeWithFormLevelStyle.IsLoaded, "Fail: SilverFileUpload as 'fileUploadLinkTypeWithFormLevelStyle' is not loaded on the form");

                #endregion

                #region File Upload With Css File Style

                // Controls styled only through the CSS document. Each is asserted as loaded before
                // its styles are read.
                var fileUploadButtonTypeWithCssDocStyle = runFlowPage.GetComponentByID<SilverFileUpload>("6f812471-d152-4926-82f7-f19c0410d246"); //Css document
                var fileUploadLinkTypeWithCssDocStyle = runFlowPage.GetComponentByID<SilverFileUpload>("eb4e08ff-990c-49f5-8c06-34eb20909787"); //Css document
                var fileUploadClipTypeWithCssDocStyle = runFlowPage.GetComponentByID<SilverFileUpload>("36c40a02-7d1b-40ad-9b61-5757ac191815"); //Css document

                FrameworkUnitTestAssertion.Assert(fileUploadButtonTypeWithCssDocStyle.IsLoaded, "Fail: SilverFileUpload as 'fileUploadButtonTypeWithCssDocStyle' is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(fileUploadLinkTypeWithCssDocStyle.IsLoaded, "Fail: SilverFileUpload as 'fileUploadLinkTypeWithCssDocStyle' is not loaded on the form");
                FrameworkUnitTestAssertion.Assert(fileUploadClipTypeWithCssDocStyle.IsLoaded, "Fail: SilverFileUpload as 'fileUploadClipTypeWithCssDocStyle' is not loaded on the form");

                #endregion

                // This button is looked up but not used in this test.
                var clickCommand = runFlowPage.GetComponentByID<SilverButton>("1251a8ff-a7b7-4d24-addc-c083348df9ea");

                // Values are in computed-style form: "700" is the numeric form of bold weight, and
                // colors are rgba strings. For example, control-level red is expected as
                // "rgba(255, 0, 0, 1)".
                FrameworkUnitTestAssertion.Assert(fileUploadButtonTypeWithControlLevelStyle.HasFontFamily("verdana"), "Fail : 'verdana' Font family does not matched on SilverFileUpload labelled as 'Control Level Style'.");
                fileUploadButtonTypeWithControlLevelStyle.AssertFileControlStyle("font-size", "15px", "Font size does not matched.");
                fileUploadButtonTypeWithControlLevelStyle.AssertFileControlStyle("font-style", "italic", "Font style does not matched.");
                fileUploadButtonTypeWithControlLevelStyle.AssertFileControlStyle("font-weight", "700", "Font weight does not matched.");
                fileUploadButtonTypeWithControlLevelStyle.AssertFileControlStyle("text-decoration", "underline", "Text decoration does not matched.");
                // Control-level color for the button type. The form-level controls below expect a
                // different color with the same font settings.
                fileUploadButtonTypeWithControlLevelStyle.AssertFileControlStyle("color", "rgba(255, 0, 0, 1)", "Color value does not matched.");

                // Same font checks for the form-level button. Only the color value separates it
                // from the control-level one.
                FrameworkUnitTestAssertion.Assert(fileUploadButtonTypeWithFormLevelStyle.HasFontFamily("verdana"), "Fail : 'verdana'Font family does not matched on SilverFileUpload labelled as 'Form Level Style'.");
                fileUploadButtonTypeWithFormLevelStyle.AssertFileControlStyle("font-size", "15px", "Font size does not matched.");
                fileUploadButtonTypeWithFormLevelStyle.AssertFileControlStyle("font-style", "italic", "Font style does not matched.");
                fileUploadButtonTypeWithFormLevelStyle.AssertFileControlStyle("font-weight", "700", "Font weight does not matched.");
                fileUploadButtonTypeWithFormLevelStyle.AssertFileControlStyle("text-decoration", "underline", "Text decoration does not matched.");
                fileUploadButtonTypeWithFormLevelStyle.AssertFileControlStyle("color", "rgba(0, 176, 80, 1)", "Color value does not matched.");

                // The CSS-document button is checked side by side for border width, style and
                // color, with every side expected at 2px solid and the same grey.
                fileUploadButtonTypeWithCssDocStyle.AssertFileControlStyle("background-color", "rgba(255, 255, 0, 1)", "Background color value does not matched.");
                fileUploadButtonTypeWithCssDocStyle.AssertFileControlStyle("border-top-width", "2px", $"Border top width on SilverFileUpload labelled as 'Css document Style' does not matched.");
                fileUploadButtonTypeWithCssDocStyle.AssertFileControlStyle("border-top-style", "solid", $"Border top style on SilverFileUpload labelled as 'Css document Style' does not matched.");
                fileUploadButtonTypeWithCssDocStyle.AssertFileControlStyle("border-top-color", "rgba(204, 204, 204, 1)", $"Border top color on SilverFileUpload labelled as 'Css document Style' does not matched.");
                fileUploadButtonTypeWithCssDocStyle.AssertFileControlStyle("border-right-width", "2px", $"Border right width on SilverFileUpload labelled as 'Css document Style' does not matched.");
                fileUploadButtonTypeWithCssDocStyle.AssertFileControlStyle("border-right-style", "solid", $"Border right style on SilverFileUpload labelled as 'Css document Style' does not matched.");
                fileUploadButtonTypeWithCssDocStyle.AssertFileControlStyle("border-right-color", "rgba(204, 204, 204, 1)", $"Border right color on SilverFileUpload labelled as 'Css document Style' does not matched.");
                fileUploadButtonTypeWithCssDocStyle.AssertFileControlStyle("border-bottom-width", "2px", $"Border bottom width on SilverFileUpload labelled as 'Css document Style' does not matched.");
                fileUploadButtonTypeWithCssDocStyle.AssertFileControlStyle("border-bottom-style", "solid", $"Border bottom style on SilverFileUpload labelled as 'Css document Style' does not matched.");
                fileUploadButtonTypeWithCssDocStyle.AssertFileControlStyle("border-bottom-color", "rgba(204, 204, 204, 1)", $"Border bottom color on SilverFileUpload labelled as 'Css document Style' does not matched.");
                fileUploadButtonTypeWithCssDocStyle.AssertFileControlStyle("border-left-width", "2px", $"Border left width on SilverFileUpload labelled as 'Css document Style' does not matched.");
                fileUploadButtonTypeWithCssDocStyle.AssertFileControlStyle("border-left-style", "solid", $"Border left style on SilverFileUpload labelled as 'Css document Style' does not matched.");
                fileUploadButtonTypeWithCssDocStyle.AssertFileControlStyle("border-left-color", "rgba(204, 204, 204, 1)", $"Border left color on SilverFileUpload labelled as 'Css document Style' does not matched.");

                // The link type with control-level style expects the same font set and red color
                // as its button-type counterpart.
                FrameworkUnitTestAssertion.Assert(fileUploadLinkTypeWithControlLevelStyle.HasFontFamily("verdana"), "Fail : 'verdana' Font family does not matched on SilverFileUpload labelled as 'Control Level Style'.");
                fileUploadLinkTypeWithControlLevelStyle.AssertFileControlStyle("font-size", "15px", "Font size does not matched.");
                fileUploadLinkTypeWithControlLevelStyle.AssertFileControlStyle("font-style", "italic", "Font style does not matched.");
                fileUploadLinkTypeWithControlLevelStyle.AssertFileControlStyle("font-weight", "700", "Font weight does not matched.");
                fileUploadLinkTypeWithControlLevelStyle.AssertFileControlStyle("text-decoration", "underline", "Text decoration does not matched.");
                fileUploadLinkTypeWithControlLevelStyle.AssertFileControlStyle("color", "rgba(255, 0, 0, 1)", "Color value does not matched.");

                // Form-level link: the same font settings with its own orange color value.
                FrameworkUnitTestAssertion.Assert(fileUploadLinkTypeWithFormLevelStyle.HasFontFamily("verdana"), "Fail : 'verdana'Font family does not matched on SilverFileUpload labelled as 'Form Level Style'.");
                fileUploadLinkTypeWithFormLevelStyle.AssertFileControlStyle("font-size", "15px", "Font size does not matched.");
                fileUploadLinkTypeWithFormLevelStyle.AssertFileControlStyle("font-style", "italic", "Font style does not matched.");
                fileUploadLinkTypeWithFormLevelStyle.AssertFileControlStyle("font-weight", "700", "Font weight does not matched.");
                fileUploadLinkTypeWithFormLevelStyle.AssertFileControlStyle("text-decoration", "underline", "Text decoration does not matched.");
                fileUploadLinkTypeWithFormLevelStyle.AssertFileControlStyle("color", "rgba(204, 102, 0, 1)", "Color value does not matched.");

                // The CSS-document link expects a different font family, "chiller", and a blue
                // color. No other properties are checked for it.
                FrameworkUnitTestAssertion.Assert(fileUploadLinkTypeWithCssDocStyle.HasFontFamily("chiller"), "Fail : 'verdana'Font family does not matched on SilverFileUpload labelled as 'Form Level Style'.");
                fileUploadLinkTypeWithCssDocStyle.AssertFileControlStyle("color", "rgba(0, 0, 255, 1)", "Color value does not matched.");

                // The clip type is checked only for background and the four border colors, all
                // four borders expected in the same green.
                fileUploadClipTypeWithCssDocStyle.AssertFileControlStyle("background-color", "rgba(128, 0, 128, 1)", $"Fail: Invalid Background-Color is applied on fileUploadClipTypeWithCssDocStyle.");
                fileUploadClipTypeWithCssDocStyle.AssertFileControlStyle("border-bottom-color", "rgba(0, 128, 0, 1)", $"Fail: Invalid border-bottom-color is applied on fileUploadClipTypeWithCssDocStyle.");
                fileUploadClipTypeWithCssDocStyle.AssertFileControlStyle("border-top-color", "rgba(0, 128, 0, 1)", $"Fail: Invalid border-top-color is applied on fileUploadClipTypeWithCssDocStyle.");
                fileUploadClipTypeWithCssDocStyle.AssertFileControlStyle("border-left-color", "rgba(0, 128, 0, 1)", $"Fail: Invalid border-left-color is applied on fileUploadClipTypeWithCssDocStyle.");
                fileUploadClipTypeWithCssDocStyle.AssertFileControlStyle("border-right-color", "rgba(0, 128, 0, 1)", $"Fail: Invalid border-right-color is applied on fileUploadClipTypeWithCssDocStyle.");

                // A further upload control that is used only to open the upload dialog whose
                // styles are checked below.
                var hyperlink = runFlowPage.GetComponentByID<SilverFileUpload>("93617198-3939-4520-b63b-10de7dfa7673");

                // The button type is set before ClickUpload, so the page object works with this
                // control as a button when it opens the dialog.
                hyperlink.SetButtonType(ButtonType.Button);

                // ClickUpload returns a page object for the dialog that opens. The header, body,
                // choose-file text and footer assertions all run against it.
                var fileUploadDialog = hyperlink.ClickUpload();

                // Header styles: background, border color, style and width. The border color here
                // is given with 255 as the last rgba value, not 1.
                fileUploadDialog.AssertHeaderStyle("background-color", "rgba(122, 237, 199, 1)", $"Fail: Invalid background-Color is applied on file upload dialog header.");
                fileUploadDialog.AssertHeaderStyle("border-color", "rgba(255, 0, 0, 255)", $"Fail: Invalid border-color is applied on file upload dialog header.");
                fileUploadDialog.AssertHeaderStyle("border-style", "solid", $"Fail: Invalid border-style is applied on file upload dialog header.");
                fileUploadDialog.AssertHeaderStyle("border-width", "2px", $"Fail: Invalid border-width is applied on file upload dialog header.");

                // Body styles use the same properties as the header with different colors, and add
                // a border-radius check further down.
                fileUploadDialog.AssertBodyStyle("background-color", "rgba(128, 0, 128, 1)", $"Fail: Invalid background-Color is applied on file upload dialog body.");
                fileUploadDialog.AssertBodyStyle("border-color", "rgba(0, 128, 0, 255)", $"Fail: Invalid border-color is applied on file upload dialog body.");
                fileUploadDialog.AssertBodyStyle("border-style", "solid", $"Fail: Invalid border-style is applied on file upload dialog body.");
                fileUploadDialog.AssertBodyStyle("border-width", "2px", $"Fail: Invalid border-width is applied on file upload dialog body.");

                // The choose-file text inside the body is expected to be italic.
                fileUploadDialog.AssertChooseFileTextStyle("font-style", "italic", "Fail: Invalid font-style is applied on file upload dialog body's choose file text.");
                fileUploadDialog.AssertBodyStyle("border-radius", "6px", $"Fail: Invalid border-radius is applied on file upload dialog body.");

                // Footer borders are expected at 4px width and 4px radius, unlike the 2px borders
                // on the header and body.
                fileUploadDialog.AssertFooterStyle("background-color", "rgba(255, 255, 0, 1)", $"Fail: Invalid background-Color is applied on file upload dialog footer.");
                fileUploadDialog.AssertFooterStyle("border-color", "rgba(255, 0, 0, 255)", $"Fail: Invalid border-color is applied on file upload dialog footer.");
                fileUploadDialog.AssertFooterStyle("border-style", "solid", $"Fail: Invalid border-style is applied on file upload dialog footer.");
                fileUploadDialog.AssertFooterStyle("border-width", "4px", $"Fail: Invalid border-width is applied on file upload dialog footer.");
                fileUploadDialog.AssertFooterStyle("border-radius", "4px", $"Fail: Invalid border-radius is applied on file upload dialog footer.");
            });

        }

        /// <summary>
        /// Checks that the upload control's label and the upload dialog's text areas show
        /// translated strings when the flow is opened with the extra arguments.
        /// </summary>
        [Test]
        public void TranslationTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                // Same flow id as DisplayAttributeTest, opened with two extra constructor
                // arguments that the translated expectations below depend on.
                var page = new RunFlowPage(driver, "d0b792bb-c90e-11e7-9c12-902b34b80ee3", "TRANSLATION ACCOUNT", "torsanix");

                var buttonTypeFileUpload = page.GetComponentByID<SilverFileUpload>("4d4f2c8b-b05e-4683-9451-21cc1210ac9c");

                FrameworkUnitTestAssertion.Assert(buttonTypeFileUpload.IsLoaded, $"Fail: SilverFileUpload control named as fileUploadTranslated is not loaded on form");
                // The label must equal the translated literal exactly. The message includes the
                // actual text so a mismatch can be read from the failure.
                FrameworkUnitTestAssertion.Assert(buttonTypeFileUpload.LabelText == "knopka", $"Fail: Control 'SilverFileUpload' is expected to have translated text, Expected: knopka, Actual: {buttonTypeFileUpload.LabelText}");

                // Here ClickUpload is given a string argument, unlike the parameterless call in
                // DisplayAttributeTest. It still returns the dialog page object.
                var fileUploadDialog = buttonTypeFileUpload.ClickUpload("Fayl zagruzhen");

                // Passes the four expected strings for the dialog's translatable areas and one
                // failure message, all checked in a single call.
                fileUploadDialog.AssertTextOnTranslatableAreas("khorosho", "otmena", "Peretashchite fayl syuda", "VYBERITE FAYL", "File Upload area dialog have wrong translation");

                // The dialog is closed once its text has been checked.
                fileUploadDialog.Close();

            });
        }

        /// <summary>
        /// Checks the tab order textbox, button upload, link upload, numberbox, and that focus
        /// leaves each control when tabbing out.
        /// </summary>
        [Test]
        public void TabbingTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                // Uses the key-trigger flow, so the tab order checked here is the same one the
                // key-trigger tests rely on.
                var page = new RunFlowPage(driver, "1258adff-c90f-11e7-9c12-902b34b80ee3");

                var buttonTypeFileUpload = page.GetComponentByID<SilverFileUpload>("dba2b8f0-f666-46f1-b05d-ec3ca179f289");

                var linkTypeFileUpload = page.GetComponentByID<SilverFileUpload>("93a44421-c23e-4d15-8c70-f3361d1623d5");
                var textbox = page.GetComponentByID<SilverTextBox>("19556d01-0056-40d1-8bf5-74fd12ff0144");

                var numberbox = page.GetComponentByID<SilverNumberBox>("a7ddd04e-2d68-4109-bdd4-1aa06667c030");

                var submitCommand = page.GetComponentByID<SilverButton>("1afd6cc6-ef9e-4b2f-9213-db943dd3fe6e");

                FrameworkUnitTestAssertion.Assert(textbox.IsLoaded, "Fail: SilverTextBox as 'textbox' is not loaded on the form");
                // The textbox is expected to hold focus when the page first loads, so tabbing
                // starts from a known control.
                FrameworkUnitTestAssertion.Assert(textbox.IsActive(), "Fail: Textbox control does not have focus on it initially.");
                textbox.Tabout();
                // Each tab-out is checked both ways: the control left behind must lose focus, and
                // the next one in order must gain it.
                FrameworkUnitTestAssertion.Assert(!textbox.IsActive(), "Fail: Textbox control still have focus on it even after tabout from it.");
                FrameworkUnitTestAssertion.Assert(buttonTypeFileUpload.IsActive(), "Fail: Button type file upload control does not get focused after tabout from textbox control.");
                buttonTypeFileUpload.Tabout();
                FrameworkUnitTestAssertion.Assert(!buttonTypeFileUpload.IsActive(), "Fail: Button type file upload control still have focus on it even after tabout from it.");

                // The link upload follows the button upload in tab order.
                FrameworkUnitTestAssertion.Assert(linkTypeFileUpload.IsActive(), "Fail: Link type file upload control does not get focused after tabout from buttonTypeFileUpload control.");
                linkTypeFileUpload.Tabout();

                // Focus after the link upload lands on the numberbox, which ends the tab sequence
                // checked here.
                FrameworkUnitTestAssertion.Assert(numberbox.IsActive(), "Fail: Numberbox control does not get focused after tabout from linkTypeFileUpload control.");
            });
        }
    }
}
