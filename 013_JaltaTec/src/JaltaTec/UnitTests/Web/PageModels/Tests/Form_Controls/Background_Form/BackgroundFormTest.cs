/*
 * Selenium browser tests that open a flow run page or a portal preview dialog and check the
 * controls of a main form and of the background forms behind it. Each test passes a lambda to
 * WebTestRunner.RunTest, which hands it a RemoteWebDriver. The lambda builds a page wrapper, waits
 * for the loading spinner to clear, and looks up controls by fixed component IDs. It then asserts
 * that they are loaded and, where relevant, that they show the expected text, image, time, user or
 * video source. Some tests click a submit button, wait again, and look up a control on the form
 * that follows. FormWithMultipleBackgrounds is public and static, so other fixtures can run its
 * checks against their own page.
 */
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium.Remote;
using System;
using JaltaTec.UnitTests.Web.PageModels.Report;
using System.Drawing;
using JaltaTec.UnitTests.Web.PageModels.Validation;
using System.Collections.Generic;
using JaltaTec.UnitTests.Web.PageModels;
using JaltaTec.UnitTests.Web.PageModels.Controls.Layouts;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Form_Controls.Background_Form
{
    /// <summary>
    /// The category attribute files every test here under a "Form Controls" / "Background Form"
    /// pair, alongside NUnit's TestFixture marking on the next line.
    /// </summary>
    [FrameworkUnitTestCategory("Form Controls", "Background Form")]
    [TestFixture]
    public class BackgroundFormTest : BaseUnitTest
    {
        /// <summary>
        /// A factory rather than a ready object: each call to the returned lambda builds a new
        /// ValidationProvider from the parameters it is given. BackgroundFormWithAllLayoutsTest
        /// uses it to attach validation to its text area. Being virtual, a derived fixture can
        /// supply a different IValidationProvider while reusing all the test bodies unchanged.
        /// </summary>
        protected virtual Func<ValidationParameters, IValidationProvider> ValidationProvider
        {
            get => validationParam => new ValidationProvider(validationParam);
        }

        /// <summary>
        /// Every flow-based test builds its page through this method, and the tests use only
        /// BasePage members on the result. A derived fixture can therefore override it to return
        /// another page type for the same flow ID. The id is passed straight to the RunFlowPage
        /// constructor.
        /// </summary>
        protected virtual BasePage RunFlow(RemoteWebDriver driver, string id)
        {
            return new RunFlowPage(driver, id);
        }

        [Test]
        public void BasicTest()
        {
            // The driver comes from WebTestRunner.RunTest. Nothing in this method creates or
            // disposes it, so all browser work must stay inside the lambda.
            WebTestRunner.RunTest(driver =>
            {
                // The string selects which flow is opened, and every component ID used below must
                // belong to the forms of that flow.
                var runFlowPage = RunFlow(driver, "780f047f-8e78-11e9-b1be-e0d55e9239a6");
                // Components are looked up only after the spinner is gone, so the lookups below do
                // not run against a page that is still loading.
                runFlowPage.WaitUntilSpinnerGone();

                #region Check background form controls
                // These nine controls sit on the background form but are looked up through the
                // page itself. The test therefore also shows that page-level lookup reaches
                // background form content.
                var linkOpenURL = runFlowPage.GetComponentByID<SilverHyperLinkButtonOpenURL>("5162b8da-bf26-498a-ab7c-a2f8d002c9fd");
                var imageOpenURL = runFlowPage.GetComponentByID<SilverImageButtonOpenURL>("1b8c972c-daa7-400f-b92b-846d69020dd9");
                var buttonOpenURL = runFlowPage.GetComponentByID<SilverButtonOpenURL>("5bdffc64-64e8-4086-a26a-d684c627a40b");
                var richLabel = runFlowPage.GetComponentByID<SilverRichLabel>("ed10742e-d27f-4fc1-aa60-0b5ba338943c");
                var textBlock = runFlowPage.GetComponentByID<SilverTextBlock>("74b60a47-10d2-4d90-8900-576ea39bbe2a");
                var image = runFlowPage.GetComponentByID<SilverImage>("3ecdeae5-2272-40c5-8281-16ffb02a7e70");
                var video = runFlowPage.GetComponentByID<SilverVideo>("ea013bb7-48fc-41d1-b562-a6a53b7e8ee6");
                var currentTime = runFlowPage.GetComponentByID<SilverCurrentTime>("876aaa86-6949-45a8-af76-cf8ff61cad49");
                var currentUser = runFlowPage.GetComponentByID<SilverCurrentUser>("fb2247bd-4aff-4f2b-8c5c-490e627efd66");

                // These three controls belong to the main form that is shown over the background
                // form.
                var textBox = runFlowPage.GetComponentByID<SilverTextBox>("a08af987-c6ca-4bfc-9e65-00b36f825a57");
                var button = runFlowPage.GetComponentByID<SilverButton>("9805c692-a6b6-455e-8d00-93501c51ddb4");
                var eventButton = runFlowPage.GetComponentByID<SilverEventButton>("479108a3-1288-4c71-aca5-2b404cb5fdbc");

                // All presence checks run before any content check, so a missing control fails
                // with its own message rather than inside a text or image comparison.
                FrameworkUnitTestAssertion.Assert(linkOpenURL.IsLoaded, "Fail: linkOpenURL control is not loaded on form background.");
                FrameworkUnitTestAssertion.Assert(imageOpenURL.IsLoaded, "Fail: imageOpenURL control is not loaded on form background.");
                FrameworkUnitTestAssertion.Assert(buttonOpenURL.IsLoaded, "Fail: buttonOpenURL control is not loaded on form background.");
                FrameworkUnitTestAssertion.Assert(richLabel.IsLoaded, "Fail: richLabel control is not loaded on form background.");
                FrameworkUnitTestAssertion.Assert(textBlock.IsLoaded, "Fail: textBlock control is not loaded on form background.");
                FrameworkUnitTestAssertion.Assert(image.IsLoaded, "Fail: image control is not loaded on form background.");
                FrameworkUnitTestAssertion.Assert(video.IsLoaded, "Fail: silverVideo control is not loaded on form background.");
                FrameworkUnitTestAssertion.Assert(currentTime.IsLoaded, "Fail: silverCurrentTime control is not loaded on form background.");
                FrameworkUnitTestAssertion.Assert(currentUser.IsLoaded, "Fail: silverCurrentUser control is not loaded on form background.");

                FrameworkUnitTestAssertion.Assert(textBox.IsLoaded, "Fail: textBox control is not loaded on form, when it has a background form.");
                FrameworkUnitTestAssertion.Assert(button.IsLoaded, "Fail: button control is not loaded on form, when it has a background form.");
                FrameworkUnitTestAssertion.Assert(eventButton.IsLoaded, "Fail: eventButton control is not loaded on form, when it has a background form.");

                // Text checks are given a 15-second TimeSpan limit, so text that renders after the
                // control appears still has time to match.
                linkOpenURL.AssertUntilTextMatch("Open URL HyperLink Button (Google)", "Fail: Given static text is not displayed on background form's linkOpenURL control.", TimeSpan.FromSeconds(15));
                // The boolean given to HasImage is true here and false in the image control check
                // below. Keep each flag paired with its own expected source string when editing
                // either call.
                FrameworkUnitTestAssertion.Assert(imageOpenURL.HasImage("Handlers/SvgImage.ashx?svgFile=SHARED%20IMAGES%20FOLDER.material-d%7Cgoogle-symbol_100_100.png&width=48&height=48", true), "Fail: Given image is not displayed on background form's imageOpenURL control.");
                richLabel.AssertUntilTextMatch("Silver Rich Label Present on Background Form", "Fail: Given text is not displayed on background form's richLabel control.", TimeSpan.FromSeconds(15));
                richLabel.AssertUntilTextMatch("Silver Rich Label Present on Background Form", "Fail: Given text is not displayed on background form's richLabel control.", TimeSpan.FromSeconds(15));
                // This call uses the overload that takes a plain number instead of a TimeSpan for
                // its limit.
                textBlock.AssertUntilTextMatch("Text Block Present On Form Background", "Fail: Given text is not displayed on background form's textBlock control.", 5);
                FrameworkUnitTestAssertion.Assert(image.HasImage("ce5322c4-5d9a-4225-9b53-54b88833e741_pexels-photo-1591447.jpeg", false), "Fail: Given image is not displayed on background form's image control.");
                // The result depends on the clock of the machine running the browser as well as on
                // the page.
                FrameworkUnitTestAssertion.Assert(currentTime.HasTime(), "Fail: Time showing on background form's silverCurrentTime control does not match with the current time.");
                // The comparison is exact string equality with the logged-in test user. The
                // message interpolates the actual text so a failure log shows what the control
                // held.
                FrameworkUnitTestAssertion.Assert(currentUser.Text == "admin@company.example", $"Fail: User showing on background form's silverCurrentUser control does not match with the current user. Expected:'admin@company.example', Getting:{currentUser.Text}.");
                // Only the source set on the video element is compared, through the Video member
                // of the control wrapper.
                video.Video.AssertVideoSorurce("http://commondatastorage.googleapis.com/gtv-videos-bucket/sample/ForBiggerBlazes.mp4");

                // The text box value is set before the click because the button submits the form.
                // The final assertion expects this same value on the next form.
                textBox.Text = "Testing Background Form";
                button.Click();
                // Submitting loads the second form, so the spinner wait must come before any
                // lookup of that form's controls.
                runFlowPage.WaitUntilSpinnerGone();

                // A label found on the second form confirms that the click actually moved the flow
                // on.
                var labelOnSecondForm = runFlowPage.GetComponentByID<SilverLabel>("fe66d78e-f26a-435b-aca3-b47eaf868d3c");
                FrameworkUnitTestAssertion.Assert(labelOnSecondForm.IsLoaded, "Fail: Label control is not loaded on the form.");

                // The lookup repeats textBox's ID instead of reusing that variable, so the check
                // reads the control as rendered on the second form.
                var textboxOnSecondForm = runFlowPage.GetComponentByID<SilverTextBox>("a08af987-c6ca-4bfc-9e65-00b36f825a57");
                FrameworkUnitTestAssertion.Assert(textboxOnSecondForm.IsLoaded, "Fail: Textbox control is not loaded on the form.");
                // No time limit is passed here, so the overload's own default applies to this
                // value-mapping check.
                textboxOnSecondForm.AssertUntilTextMatch("Testing Background Form", "Fail: Textbox's value is not mapped from first form to second form, when the form has background form.");
                #endregion
            });
        }

        [Test]
        public void FormWithMultipleBackgroundFormsTest()
        {
            // The flow is opened here, and all assertions live in FormWithMultipleBackgrounds so
            // that other callers can reuse them.
            WebTestRunner.RunTest(driver =>
            {
                var runFlowPage = RunFlow(driver, "ad98871e-05ec-11ea-97da-902b34399dbf");
                // FormWithMultipleBackgrounds does not wait itself; its callers must clear the
                // spinner before calling it.
                runFlowPage.WaitUntilSpinnerGone();

                // The runFlowPage from RunFlow is passed as a BasePage, so an overridden RunFlow
                // also changes the page this helper inspects.
                FormWithMultipleBackgrounds(runFlowPage);
            });
        }

        /// <summary>
        /// Checks one control on each layer of a form with three background forms (the main form,
        /// then the first, second and third backgrounds), then submits the form and checks that the
        /// next form loads. The caller must have already waited for the spinner, because the first
        /// lookups run at once.
        /// </summary>
        public static void FormWithMultipleBackgrounds(BasePage runFlowPage)
        {
            // Checking if all controls are loaded on their respective layouts on forms containing background forms
            #region Check silverbutton, silverLabel, silverCurrentDate and silverImage is loaded on the form
            var button = runFlowPage.GetComponentByID<SilverButton>("c63b932f-8f29-46a0-a1a7-e13d9d28a05b");
            // The button is checked first because it is clicked after the other layers have been
            // checked.
            FrameworkUnitTestAssertion.Assert(button.IsLoaded, "Fail: Button control is not loaded on the form which has multiple background forms.");

            // By its failure message, the label sits on the first background form, the current
            // user control on the second and the image on the third.
            var label = runFlowPage.GetComponentByID<SilverLabel>("2077f070-5c8f-4fad-a16c-bf0f3e8d9d7a");
            FrameworkUnitTestAssertion.Assert(label.IsLoaded, "Fail: Label control is not loaded on the first background form.");

            var currentUser = runFlowPage.GetComponentByID<SilverCurrentUser>("db7d74d6-b8c5-4983-be23-7f7f17c1bc8c");
            FrameworkUnitTestAssertion.Assert(currentUser.IsLoaded, "Fail: Current user control is not loaded on the second background form.");

            var image = runFlowPage.GetComponentByID<SilverImage>("4e5e3edd-c83d-40ba-b8b6-d979798a72b5");
            FrameworkUnitTestAssertion.Assert(image.IsLoaded, "Fail: Image control is not loaded on the third background form.");
            #endregion

            // Clicking the main form's button submits the form; the wait that follows covers
            // loading the next form.
            button.Click();

            runFlowPage.WaitUntilSpinnerGone();
            // The local button variable is reused for a control on the next form. Its ID is the
            // same as that of the main-form button checked in BasicTest.
            button = runFlowPage.GetComponentByID<SilverButton>("9805c692-a6b6-455e-8d00-93501c51ddb4");
            FrameworkUnitTestAssertion.Assert(button.IsLoaded, "Fail: button control is not loaded on the next form.");
        }

        [Test]
        public void BackgroundFormWithAllLayoutsTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                // This flow has a background form with one instance of each layout type, plus a
                // main form with the same set of layouts.
                var runFlowPage = RunFlow(driver, "2f85b911-570d-11ea-97ff-902b34399dbf");
                runFlowPage.WaitUntilSpinnerGone();

                #region Check background form layouts are loaded
                // The ten layouts on the background form are looked up through the page, each with
                // its own wrapper type.
                var silverCanvas = runFlowPage.GetComponentByID<SilverCanvas>("145d1ff6-f817-494d-81b3-ad802fa447dc");
                var silverGrid = runFlowPage.GetComponentByID<SilverGrid>("a5d3d398-32be-4dc9-92d9-168a27f79bf8");
                var gridLayout = runFlowPage.GetComponentByID<GridLayout>("7d87d959-deb0-4a51-b67b-29fe2485fe17");
                var silverContainer = runFlowPage.GetComponentByID<SilverHeaderPartContainer>("6aa5c79e-b040-4126-ab7f-fca5d3e6bc20");
                var silverSplitPanelHorizontal = runFlowPage.GetComponentByID<SilverSplitPanelHorizontal>("300d7a6e-f9f5-4c15-b845-00ecfaf414b0");
                var silverHorizontalStack = runFlowPage.GetComponentByID<SilverHorizontalStack>("ed702343-be15-4a2d-8235-b742e04f3aa6");
                var silverSplitPanelVertical = runFlowPage.GetComponentByID<SilverSplitPanelVertical>("ee4adf24-1543-4a19-b020-d40fcca945f3");
                var silverVerticalStack = runFlowPage.GetComponentByID<SilverVerticalStack>("e14bdb26-30dc-4e84-8249-ff8a46512e75");
                var silverTabContainer = runFlowPage.GetComponentByID<SilverTabContainer>("2fff6766-4dfd-415a-8212-a24f1c70511c");
                var silverScrollBox = runFlowPage.GetComponentByID<SilverScrollBox>("062270db-ace8-4fbc-818f-e0d880a86bfa");

                // The && short-circuits, so IsEnabledWithWait runs only for a layout that IsLoaded
                // already reported. One message covers both parts, so it cannot tell which part
                // failed.
                FrameworkUnitTestAssertion.Assert(silverCanvas.IsLoaded && silverCanvas.IsEnabledWithWait(), "Fail: SilverCanvas layout is not loaded on the background form.");
                FrameworkUnitTestAssertion.Assert(silverGrid.IsLoaded && silverGrid.IsEnabledWithWait(), "Fail: SilverGrid layout is not loaded on the background form.");
                FrameworkUnitTestAssertion.Assert(gridLayout.IsLoaded && gridLayout.IsEnabledWithWait(), "Fail: GridLayout layout is not loaded on the background form.");
                FrameworkUnitTestAssertion.Assert(silverContainer.IsLoaded && silverContainer.IsEnabledWithWait(), "Fail: SilverHeaderPartContainer layout is not loaded on the background form.");
                FrameworkUnitTestAssertion.Assert(silverSplitPanelHorizontal.IsLoaded && silverSplitPanelHorizontal.IsEnabledWithWait(), "Fail: SilverSplitPanelHorizontal layout is not loaded on the background form.");
                FrameworkUnitTestAssertion.Assert(silverHorizontalStack.IsLoaded && silverHorizontalStack.IsEnabledWithWait(), "Fail: SilverHorizontalStack layout is not loaded on the background form.");
                FrameworkUnitTestAssertion.Assert(silverSplitPanelVertical.IsLoaded && silverSplitPanelVertical.IsEnabledWithWait(), "Fail: SilverSplitPanelVertical layout is not loaded on the background form.");
                FrameworkUnitTestAssertion.Assert(silverVerticalStack.IsLoaded && silverVerticalStack.IsEnabledWithWait(), "Fail: SilverVerticalStack layout is not loaded on the background form.");
                FrameworkUnitTestAssertion.Assert(silverTabContainer.IsLoaded && silverTabContainer.IsEnabledWithWait(), "Fail: SilverTabContainer layout is not loaded on the background form.");
                FrameworkUnitTestAssertion.Assert(silverScrollBox.IsLoaded && silverScrollBox.IsEnabledWithWait(), "Fail: SilverScrollBox layout is not loaded on the background form.");
                #endregion

                #region Background form layouts with controls loaded
                // Each control is looked up through its layout wrapper rather than the page, so a
                // control fails the checks if it is rendered in a different layout from the one
                // named in its message.
                var textBlock = silverCanvas.GetComponentByID<SilverTextBlock>("8439c66b-dc9f-4d7b-baaa-6b2a3ffc93a7");
                var silverCurrentTime = silverGrid.GetComponentByID<SilverCurrentTime>("61866d7f-e43f-4739-8e5b-02a1c4dad441");
                var silverCurrentUser = gridLayout.GetComponentByID<SilverCurrentUser>("68606e81-7657-47b1-aa72-7c932310186b");
                var silverVideo = silverContainer.GetComponentByID<SilverVideo>("162caf75-a6ad-46cf-93ad-f2f1f2ca8591");
                var silverRichLabel = silverSplitPanelHorizontal.GetComponentByID<SilverRichLabel>("9a7f6750-5f08-4c65-82ed-2dd46776ed64");
                var silverImage = silverHorizontalStack.GetComponentByID<SilverImage>("f07fb901-db8e-47cc-9c8f-93a80fda7e88");
                var silverImageButton = silverSplitPanelVertical.GetComponentByID<SilverImageButton>("070fa42c-b089-4bd9-badf-987e6c8b2a61");
                var silverImageButtonOpenURL = silverVerticalStack.GetComponentByID<SilverImageButtonOpenURL>("df52c963-21fd-4085-a8a7-58e816411a0a");
                var silverTextBlock = silverTabContainer.GetComponentByID<SilverTextBlock>("5b59776f-d051-448d-9e2b-9c2ca87b6530");
                var silverButtonOpenURL = silverScrollBox.GetComponentByID<SilverButtonOpenURL>("2303f1e5-1430-4558-bedf-9a0942cb570e");

                // The same loaded-and-enabled pair is used for every control, checking that each
                // layout on the background form renders its child.
                FrameworkUnitTestAssertion.Assert(textBlock.IsLoaded && textBlock.IsEnabledWithWait(), "Fail: SilverTextBlock controls is not loaded on the SilverCanvas layout on background form.");
                FrameworkUnitTestAssertion.Assert(silverCurrentTime.IsLoaded && silverCurrentTime.IsEnabledWithWait(), "Fail: SilverCurrentTime controls is not loaded on the SilverGrid layout on background form.");
                FrameworkUnitTestAssertion.Assert(silverCurrentUser.IsLoaded && silverCurrentUser.IsEnabledWithWait(), "Fail: SilverCurrentUser controls is not loaded on the GridLayout layout on background form.");
                FrameworkUnitTestAssertion.Assert(silverVideo.IsLoaded && silverVideo.IsEnabledWithWait(), "Fail: SilverVideo controls is not loaded on the SilverHeaderPartContainer layout on background form.");
                FrameworkUnitTestAssertion.Assert(silverRichLabel.IsLoaded && silverRichLabel.IsEnabledWithWait(), "Fail: SilverRichLabel controls is not loaded on the SilverSplitPanelHorizontal layout on background form.");
                FrameworkUnitTestAssertion.Assert(silverImage.IsLoaded && silverImage.IsEnabledWithWait(), "Fail: SilverImage controls is not loaded on the SilverHorizontalStack layout on background form.");
                FrameworkUnitTestAssertion.Assert(silverImageButton.IsLoaded && silverImageButton.IsEnabledWithWait(), "Fail: SilverImageButton controls is not loaded on the SilverSplitPanelVertical layout on background form.");
                FrameworkUnitTestAssertion.Assert(silverImageButtonOpenURL.IsLoaded && silverImageButtonOpenURL.IsEnabledWithWait(), "Fail: SilverImageButtonOpenURL controls is not loaded on the SilverVerticalStack layout on background form.");
                FrameworkUnitTestAssertion.Assert(silverTextBlock.IsLoaded && silverTextBlock.IsEnabledWithWait(), "Fail: SilverTextBlock controls is not loaded on the SilverTabContainer layout on background form.");
                FrameworkUnitTestAssertion.Assert(silverButtonOpenURL.IsLoaded && silverButtonOpenURL.IsEnabledWithWait(), "Fail: SilverButtonOpenURL controls is not loaded on the SilverScrollBox layout on background form.");

                #endregion


                #region Check layouts placed on main form are loaded when it has a background form
                // A second set of the same ten layout types, this time on the main form, checks
                // that the main form's layouts still load when a background form is present.
                var mainCanvas = runFlowPage.GetComponentByID<SilverCanvas>("7d5e0e1a-1ee3-43df-97a8-15bae37655df");
                var mainGrid = runFlowPage.GetComponentByID<SilverGrid>("2d0ec7ab-181b-4f91-bd43-4d41397db336");
                var mainGridLayout = runFlowPage.GetComponentByID<GridLayout>("15fced5c-21e3-4886-9b40-22f77e031bd8");
                var mainHeaderpartContainer = runFlowPage.GetComponentByID<SilverHeaderPartContainer>("3da4dcae-657a-45b1-a034-b3f46bacf5ed");
                var mainSplitPanelHorizontal = runFlowPage.GetComponentByID<SilverSplitPanelHorizontal>("d46f75a7-06ac-4243-ae09-e60f7ddf8012");
                var mainHorizontalStack = runFlowPage.GetComponentByID<SilverHorizontalStack>("9ccfade2-ba07-4840-93e0-b1b31fbc6028");
                var mainSilverSplitPanelVertical = runFlowPage.GetComponentByID<SilverSplitPanelVertical>("17106f66-5c0c-4177-bfd9-d23e3b10ee43");
                var mainVerticalStack = runFlowPage.GetComponentByID<SilverVerticalStack>("e4ec2f5c-891a-4a55-9851-3e6e80085255");
                var mainTabContainer = runFlowPage.GetComponentByID<SilverTabContainer>("54394b20-9007-4f8d-98a5-3cf2dc224f98");
                var mainScrollBox = runFlowPage.GetComponentByID<SilverScrollBox>("c6dc3b23-c7e1-4d54-a9dc-17dee854c98a");

                FrameworkUnitTestAssertion.Assert(mainCanvas.IsLoaded && mainCanvas.IsEnabledWithWait(), "Fail: SilverCanvas layout is not loaded on the main form when it has a background form.");
                FrameworkUnitTestAssertion.Assert(mainGrid.IsLoaded && mainGrid.IsEnabledWithWait(), "Fail: SilverGrid layout is not loaded on the main form when it has a background form.");
                FrameworkUnitTestAssertion.Assert(mainGridLayout.IsLoaded && mainGridLayout.IsEnabledWithWait(), "Fail: GridLayout layout is not loaded on the main form when it has a background form.");
                FrameworkUnitTestAssertion.Assert(mainHeaderpartContainer.IsLoaded && mainHeaderpartContainer.IsEnabledWithWait(), "Fail: SilverHeaderPartContainer layout is not loaded on the main form when it has a background form.");
                FrameworkUnitTestAssertion.Assert(mainSplitPanelHorizontal.IsLoaded && mainSplitPanelHorizontal.IsEnabledWithWait(), "Fail: SilverSplitPanelHorizontal layout is not loaded on the main form when it has a background form.");
                FrameworkUnitTestAssertion.Assert(mainHorizontalStack.IsLoaded && mainHorizontalStack.IsEnabledWithWait(), "Fail: SilverHorizontalStack layout is not loaded on the main form when it has a background form.");
                FrameworkUnitTestAssertion.Assert(mainSilverSplitPanelVertical.IsLoaded && mainSilverSplitPanelVertical.IsEnabledWithWait(), "Fail: SilverSplitPanelVertical layout is not loaded on the main form when it has a background form.");
                FrameworkUnitTestAssertion.Assert(mainVerticalStack.IsLoaded && mainVerticalStack.IsEnabledWithWait(), "Fail: SilverVerticalStack layout is not loaded on the main form when it has a background form.");
                FrameworkUnitTestAssertion.Assert(mainTabContainer.IsLoaded && mainTabContainer.IsEnabledWithWait(), "Fail: SilverTabContainer layout is not loaded on the main form when it has a background form.");
                FrameworkUnitTestAssertion.Assert(mainScrollBox.IsLoaded && mainScrollBox.IsEnabledWithWait(), "Fail: SilverScrollBox layout is not loaded on the main form when it has a background form.");
                #endregion

                #region Main Forms layouts with controls loaded
                // As above, each main-form control is reached through the layout that holds it.
                // The pairs are not in the same order as the layout list: the rich text box comes
                // from the scroll box and the text area from the tab container.
                var label = mainCanvas.GetComponentByID<SilverLabel>("41e16d81-426e-4b6c-b50d-55a1c9aa6345");
                var silverAdvancedMaskedTextBox = mainGrid.GetComponentByID<SilverAdvancedMaskedTextBox>("8f65008b-1776-49f9-a49b-f32996ba8943");
                var silverRichTextDisplay = mainGridLayout.GetComponentByID<SilverRichTextDisplay>("fad8a524-672d-4533-b1c1-c6d2a005138a");
                var mainSilverButton = mainHeaderpartContainer.GetComponentByID<SilverButton>("cb334d56-d32a-4770-b13e-efc207014ad5");
                var mainSilverTextBox = mainSplitPanelHorizontal.GetComponentByID<SilverTextBox>("65422bb1-f820-4921-9bd1-d06dda15b23a");
                var silverToggleButton = mainHorizontalStack.GetComponentByID<SilverToggleButton>("6685d2bc-4923-44a6-9edf-f7026eeb3e1f");
                var richTextBox = mainScrollBox.GetComponentByID<SilverRichTextbox>("3efd8785-2bae-4fcf-8b88-dae16f5072e5");
                var silverList = mainSilverSplitPanelVertical.GetComponentByID<SilverList>("eba69036-f35c-41c5-ac23-640f64ee3009");
                var silverCheckBox = mainVerticalStack.GetComponentByID<SilverCheckBox>("3dabda35-1040-4f46-8b96-5c48b21c9c08");
                var textArea = mainTabContainer.GetComponentByID<SilverTextArea>("a929e9cd-edf4-4f52-8d4f-71cb60c62950");
                // Validation is attached before the text area is checked or filled. The
                // ValidationProvider factory builds the provider from the parameters
                // InitializeValidationParam returns for this control.
                textArea.Validation = ValidationProvider(textArea.InitializeValidationParam());

                // Presence and enabled state are asserted for all ten main-form controls before
                // any input, so the submit below only runs on a fully loaded form.
                FrameworkUnitTestAssertion.Assert(label.IsLoaded && label.IsEnabledWithWait(), "Fail: SilverLabel controls is not loaded on the SilverCanvas layout on main form when it has a background form.");
                FrameworkUnitTestAssertion.Assert(silverAdvancedMaskedTextBox.IsLoaded && silverAdvancedMaskedTextBox.IsEnabledWithWait(), "Fail: SilverAdvancedMaskedTextBox controls is not loaded on the SilverGrid layout on main form when it has a background form.");
                FrameworkUnitTestAssertion.Assert(silverRichTextDisplay.IsLoaded && silverRichTextDisplay.IsEnabledWithWait(), "Fail: SilverRichTextDisplay controls is not loaded on the GridLayout layout on main form when it has a background form.");
                FrameworkUnitTestAssertion.Assert(mainSilverButton.IsLoaded && mainSilverButton.IsEnabledWithWait(), "Fail: SilverButton controls is not loaded on the SilverHeaderPartContainer layout on main form when it has a background form.");
                FrameworkUnitTestAssertion.Assert(mainSilverTextBox.IsLoaded && mainSilverTextBox.IsEnabledWithWait(), "Fail: SilverTextBox controls is not loaded on the SilverSplitPanelHorizontal layout on main form when it has a background form.");
                FrameworkUnitTestAssertion.Assert(silverToggleButton.IsLoaded && silverToggleButton.IsEnabledWithWait(), "Fail: SilverToggleButton controls is not loaded on the SilverHorizontalStack layout on main form when it has a background form.");
                FrameworkUnitTestAssertion.Assert(richTextBox.IsLoaded && richTextBox.IsEnabledWithWait(), "Fail: SilverRichTextbox controls is not loaded on the SilverScrollBox layout on main form when it has a background form.");
                FrameworkUnitTestAssertion.Assert(textArea.IsLoaded && textArea.IsEnabledWithWait(), "Fail: SilverTextArea controls is not loaded on the SilverTabContainer layout on main form when it has a background form.");
                FrameworkUnitTestAssertion.Assert(silverList.IsLoaded && silverList.IsEnabledWithWait(), "Fail: SilverList controls is not loaded on the SilverSplitPanelVertical layout on main form when it has a background form.");
                FrameworkUnitTestAssertion.Assert(silverCheckBox.IsLoaded && silverCheckBox.IsEnabledWithWait(), "Fail: SilverCheckBox controls is not loaded on the SilverVerticalStack layout on main form when it has a background form.");
                #endregion

                // Of all the controls here, only the text area has validation attached, and it is
                // given a value before the submit button is clicked.
                textArea.Text = "wave";
                // The button clicked here is the one inside the header part container on the main
                // form.
                mainSilverButton.Click();
                runFlowPage.WaitUntilSpinnerGone();

                // The next form is recognised by a text box with the same ID as the one BasicTest
                // fills in, looked up after the spinner clears.
                SilverTextBox afterButton = runFlowPage.GetComponentByID<SilverTextBox>("a08af987-c6ca-4bfc-9e65-00b36f825a57");
                FrameworkUnitTestAssertion.Assert(afterButton.IsLoaded, "Fail: TextBox control is not loaded on the next form, after submitting the form.");
            });
        }

        [Test]
        public void PreviewRuntimeFormTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                // This test starts from a portal home page instead of a flow, so it uses
                // WaitForPortalSpinner rather than WaitUntilSpinnerGone.
                var homePage = new HomePage(driver, "3f4ba1c2-8e76-11e9-b1be-e0d55e9239a6", "List");
                homePage.WaitForPortalSpinner();

                // The report viewer part lists the forms; the row actions used below come from its
                // grid view.
                var reportViewerPart = homePage.GetComponentByID<ReportViewerPart>("1f827b4a-a555-49e2-a601-98a1d346051e");
                // The view mode is set to Grid, and the wait after it comes before
                // GridView.ExecuteActionForRow is used.
                reportViewerPart.ReportViewer.ReportViewMode = ReportViewMode.Grid;
                homePage.WaitForPortalSpinner();
                // The row is chosen by the form name shown in the grid, and the action by its
                // visible label. Renaming either one in the portal breaks this step.
                reportViewerPart.ReportViewer.GridView.ExecuteActionForRow("MainFormWithMultiLevelBackgroundForm", "Preview Runtime Form");
                // The preview opens after the action runs, so the dialog is wrapped only after
                // this wait.
                homePage.WaitForPortalSpinner();

                // All lookups from here on go through the dialog wrapper, which is built on the
                // home page and the "Preview" title, rather than through the page.
                var dialog = new PreviewDialog(homePage, "Preview");
                // Checking the dialog first gives a clear failure if the action did not open it,
                // before any control lookup fails.
                FrameworkUnitTestAssertion.Assert(dialog.IsDialogDisplayed(), "Fail: Preview dialog is not displayed after clicking on the 'Preview Runtime Form' action.");

                // These three IDs match the main-form text box, button and event button checked in
                // BasicTest.
                var previewTextBox = dialog.GetComponentByID<SilverTextBox>("a08af987-c6ca-4bfc-9e65-00b36f825a57");
                var previewButton = dialog.GetComponentByID<SilverButton>("9805c692-a6b6-455e-8d00-93501c51ddb4");
                var previewEventButton = dialog.GetComponentByID<SilverEventButton>("479108a3-1288-4c71-aca5-2b404cb5fdbc");

                FrameworkUnitTestAssertion.Assert(previewTextBox.IsLoaded, "Fail: Text box present on the main form is not loaded on Preview dialog which is displayed when performing 'Preview Runtime Form' action.");
                FrameworkUnitTestAssertion.Assert(previewButton.IsLoaded, "Fail: Silver button present on the main form is not loaded on Preview dialog which is displayed when performing 'Preview Runtime Form' action.");
                FrameworkUnitTestAssertion.Assert(previewEventButton.IsLoaded, "Fail: Event button present on the main form is not loaded on Preview dialog which is displayed when performing 'Preview Runtime Form' action.");

                #region Check background form controls
                // These IDs match the first-level background form controls in BasicTest, and the
                // checks below repeat its expected content.
                var linkOpenURL = dialog.GetComponentByID<SilverHyperLinkButtonOpenURL>("5162b8da-bf26-498a-ab7c-a2f8d002c9fd");
                var imageOpenURL = dialog.GetComponentByID<SilverImageButtonOpenURL>("1b8c972c-daa7-400f-b92b-846d69020dd9");
                var buttonOpenURL = dialog.GetComponentByID<SilverButtonOpenURL>("5bdffc64-64e8-4086-a26a-d684c627a40b");
                var richLabel = dialog.GetComponentByID<SilverRichLabel>("ed10742e-d27f-4fc1-aa60-0b5ba338943c");
                var textBlock = dialog.GetComponentByID<SilverTextBlock>("74b60a47-10d2-4d90-8900-576ea39bbe2a");
                var image = dialog.GetComponentByID<SilverImage>("3ecdeae5-2272-40c5-8281-16ffb02a7e70");
                var video = dialog.GetComponentByID<SilverVideo>("ea013bb7-48fc-41d1-b562-a6a53b7e8ee6");
                var currentTime = dialog.GetComponentByID<SilverCurrentTime>("876aaa86-6949-45a8-af76-cf8ff61cad49");
                var currentUser = dialog.GetComponentByID<SilverCurrentUser>("fb2247bd-4aff-4f2b-8c5c-490e627efd66");

                // Unlike BasicTest, this block asserts no presence for the rich label fetched
                // above.
                FrameworkUnitTestAssertion.Assert(linkOpenURL.IsLoaded, "Fail: linkOpenURL control is not loaded on form background when background form is used on main form.");
                FrameworkUnitTestAssertion.Assert(imageOpenURL.IsLoaded, "Fail: imageOpenURL control is not loaded on form background when background form is used on main form.");
                FrameworkUnitTestAssertion.Assert(buttonOpenURL.IsLoaded, "Fail: buttonOpenURL control is not loaded on form background when background form is used on main form.");
                FrameworkUnitTestAssertion.Assert(textBlock.IsLoaded, "Fail: textBlock control is not loaded on form background when background form is used on main form.");
                FrameworkUnitTestAssertion.Assert(image.IsLoaded, "Fail: image control is not loaded on form background when background form is used on main form.");
                FrameworkUnitTestAssertion.Assert(video.IsLoaded, "Fail: silverVideo control is not loaded on form background when background form is used on main form.");
                FrameworkUnitTestAssertion.Assert(currentTime.IsLoaded, "Fail: silverCurrentTime control is not loaded on form background when background form is used on main form.");
                FrameworkUnitTestAssertion.Assert(currentUser.IsLoaded, "Fail: silverCurrentUser control is not loaded on form background when background form is used on main form.");

                // Same 15-second TimeSpan limit as the flow-page check, here applied to the
                // control inside the preview dialog.
                linkOpenURL.AssertUntilTextMatch("Open URL HyperLink Button (Google)", "Fail: Given static text is not displayed on background form's linkOpenURL control.", TimeSpan.FromSeconds(15));
                FrameworkUnitTestAssertion.Assert(imageOpenURL.HasImage("Handlers/SvgImage.ashx?svgFile=SHARED%20IMAGES%20FOLDER.material-d%7Cgoogle-symbol_100_100.png&width=48&height=48", true), "Fail: Given image is not displayed on background form's imageOpenURL control.");
                // As in BasicTest, the text block uses the plain-number overload for its limit.
                textBlock.AssertUntilTextMatch("Text Block Present On Form Background", "Fail: Given text is not displayed on background form's textBlock control.", 5);
                FrameworkUnitTestAssertion.Assert(image.HasImage("ce5322c4-5d9a-4225-9b53-54b88833e741_pexels-photo-1591447.jpeg", false), "Fail: Given image is not displayed on background form's image control.");
                FrameworkUnitTestAssertion.Assert(currentTime.HasTime(), "Fail: Time showing on background form's silverCurrentTime control does not match with the current time.");
                // The expected user is the same logged-in test user as on the flow page, so both
                // tests rely on the same account.
                FrameworkUnitTestAssertion.Assert(currentUser.Text == "admin@company.example", $"Fail: User showing on background form's silverCurrentUser control does not match with the current user. Expected:'admin@company.example', Getting:{currentUser.Text}.");
                video.Video.AssertVideoSorurce("http://commondatastorage.googleapis.com/gtv-videos-bucket/sample/ForBiggerBlazes.mp4");
                #endregion

                #region Check background form within background form controls
                // The second-level background form, which is the background of the background
                // form, has its own set of component IDs but the same kinds of control as the
                // first level.
                var linkOpenURL2 = dialog.GetComponentByID<SilverHyperLinkButtonOpenURL>("d2985022-0a5b-45c4-b4af-711886414560");
                var imageOpenURL2 = dialog.GetComponentByID<SilverImageButtonOpenURL>("f3679547-18a5-4c92-ba27-09b4e492e4da");
                var buttonOpenURL2 = dialog.GetComponentByID<SilverButtonOpenURL>("098d61f7-fafb-4174-b7f4-9e5010070f1d");
                var richLabel2 = dialog.GetComponentByID<SilverRichLabel>("92d8c540-9c85-40ec-a53c-8ef7f2ff6184");
                var textBlock2 = dialog.GetComponentByID<SilverTextBlock>("14267bb2-bcf6-46b8-af30-752c909b35f2");
                var image2 = dialog.GetComponentByID<SilverImage>("9e2cb4b3-6dec-4a68-9753-2e4f0aaba6f0");
                var video2 = dialog.GetComponentByID<SilverVideo>("91162f71-352d-4c2f-b946-a542d2d2e9f3");
                var currentTime2 = dialog.GetComponentByID<SilverCurrentTime>("dc595031-c91e-4aed-b5dd-0b113efdd13c");
                var currentUser2 = dialog.GetComponentByID<SilverCurrentUser>("64bbda1b-5ad4-4d51-858e-f645fea0e00f");

                // Presence is checked for every second-level control except the rich label,
                // mirroring the first-level block.
                FrameworkUnitTestAssertion.Assert(linkOpenURL2.IsLoaded, "Fail: linkOpenURL control is not loaded on form background when background form is used within a background form.");
                FrameworkUnitTestAssertion.Assert(imageOpenURL2.IsLoaded, "Fail: imageOpenURL control is not loaded on form background when background form is used within a background form.");
                FrameworkUnitTestAssertion.Assert(buttonOpenURL2.IsLoaded, "Fail: buttonOpenURL control is not loaded on form background when background form is used within a background form.");
                FrameworkUnitTestAssertion.Assert(textBlock2.IsLoaded, "Fail: textBlock control is not loaded on form background when background form is used within a background form.");
                FrameworkUnitTestAssertion.Assert(image2.IsLoaded, "Fail: image control is not loaded on form background when background form is used within a background form.");
                FrameworkUnitTestAssertion.Assert(video2.IsLoaded, "Fail: silverVideo control is not loaded on form background when background form is used within a background form.");
                FrameworkUnitTestAssertion.Assert(currentTime2.IsLoaded, "Fail: silverCurrentTime control is not loaded on form background when background form is used within a background form.");
                FrameworkUnitTestAssertion.Assert(currentUser2.IsLoaded, "Fail: silverCurrentUser control is not loaded on form background when background form is used within a background form.");

                // The expected content matches the first level exactly; only the component IDs and
                // the "second level" wording of the messages differ, so a failure can be traced to
                // the right layer.
                linkOpenURL2.AssertUntilTextMatch("Open URL HyperLink Button (Google)", "Fail: Given static text is not displayed on second level background form's linkOpenURL control.", TimeSpan.FromSeconds(15));
                FrameworkUnitTestAssertion.Assert(imageOpenURL2.HasImage("Handlers/SvgImage.ashx?svgFile=SHARED%20IMAGES%20FOLDER.material-d%7Cgoogle-symbol_100_100.png&width=48&height=48", true), "Fail: Given image is not displayed on second level background form's imageOpenURL control.");
                textBlock2.AssertUntilTextMatch("Text Block Present On Form Background", "Fail: Given text is not displayed on second level background form's textBlock control.", 5);
                FrameworkUnitTestAssertion.Assert(image2.HasImage("ce5322c4-5d9a-4225-9b53-54b88833e741_pexels-photo-1591447.jpeg", false), "Fail: Given image is not displayed on second level background form's image control.");
                // As at the first level, this comparison depends on the clock of the machine
                // running the browser.
                FrameworkUnitTestAssertion.Assert(currentTime2.HasTime(), "Fail: Time showing on second level background form's silverCurrentTime control does not match with the current time.");
                FrameworkUnitTestAssertion.Assert(currentUser2.Text == "admin@company.example", $"Fail: User showing on second level background form's silverCurrentUser control does not match with the current user. Expected:'admin@company.example', Getting:{currentUser2.Text}.");
                // The same video source is expected as on the first-level background form, checked
                // through the Video member of the second-level control.
                video2.Video.AssertVideoSorurce("http://commondatastorage.googleapis.com/gtv-videos-bucket/sample/ForBiggerBlazes.mp4");
                #endregion
            });
        }
    }
}
