/*
 * Runs Selenium browser tests, through a RemoteWebDriver, on the navigate-to-parent-folder page
 * control in five variants: button, link, image, primary action button and secondary action
 * button. Each test follows the same path: WebTestRunner.RunTest hands a driver to a delegate,
 * which opens a HomePage on FOLDER_ID for the variant and waits on the portal spinner. It then
 * looks up six control page models by fixed component ids and sets each model's ButtonType to that
 * variant. Next it checks the help message, the caption or image, CSS styling, visibility and
 * enablement. Finally it clicks and expects the resulting URL to carry PARENT_FOLDER_ID. The tests
 * share only the two folder constants, and each builds its own HomePage and page models.
 */
using System;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using Assert = NUnit.Framework.Assert;


namespace JaltaTec.UnitTests.Web.PageModels.Tests.Page_Controls.Navigation
{
    /// <summary>
    /// Two attributes do the wiring here: TestFixture lets NUnit discover the five Test methods
    /// below, and FrameworkUnitTestCategory tags the whole fixture with the two given category
    /// strings.
    /// </summary>
    [FrameworkUnitTestCategory("Page Controls", "Page Navigation Controls")]
    [TestFixture]
    public class NavigateToParentFolderTest : BaseUnitTest
    {
        /// <summary>
        /// Every test opens its HomePage on this folder id, so each component id used below is
        /// looked up on that folder's page.
        /// </summary>
        private const string FOLDER_ID = "14b3cade-d53d-11e9-9c9a-902b34b3f4ae";
        /// <summary>
        /// Expected target of every click: each test ends by passing this id, together with the URL
        /// read after the click, to IsURLMatched. If this id and FOLDER_ID are changed, they must
        /// still form a child and parent pair, or the final check of all five tests fails.
        /// </summary>
        private const string PARENT_FOLDER_ID = "efed01ea-b460-11e5-892c-902b34cd2d01";

        /// <summary>
        /// Covers the plain button variant. Of the five tests, it is the only one that checks
        /// background-color, and it also checks the text color and three border properties.
        /// </summary>
        [Test]
        public void ControlAsButton()
        {
            // The whole test body is an anonymous delegate handed to RunTest, which supplies the
            // RemoteWebDriver the delegate takes. Nothing below runs until RunTest invokes it.
            WebTestRunner.RunTest(delegate (OpenQA.Selenium.Remote.RemoteWebDriver driver)
            {
                // The third argument names the variant under test, here "Button". Apart from the
                // ButtonType value set below, it is the only setup value that differs between the
                // five tests.
                HomePage homePage = new HomePage(driver, FOLDER_ID, "Button");
                // Waits on the portal spinner with a ten-second TimeSpan before the first
                // component lookup. The same call is repeated after the click, so the URL is read
                // only after that second wait returns.
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(10));

                // Each lookup uses a fixed component id and returns a typed NavigateToParentFolder
                // page model. ButtonType is set on the very next line, before any property of the
                // model is read, so every later check reads the model as this test's variant. All
                // six models follow this same lookup-then-set pattern.
                JaltaTec.UnitTests.Web.PageModels.PageControls.Navigation.NavigateToParentFolder controlWithHelpMessage = homePage.GetComponentByID<JaltaTec.UnitTests.Web.PageModels.PageControls.Navigation.NavigateToParentFolder>("167cc90a-c6e8-4105-af80-dbb7f443ce68");
                controlWithHelpMessage.ButtonType = JaltaTec.UnitTests.Web.PageModels.PageControls.ButtonType.Button;
                // The only check made on this model is that IsVisible is false.
                JaltaTec.UnitTests.Web.PageModels.PageControls.Navigation.NavigateToParentFolder controlInitiallyInvisible = homePage.GetComponentByID<JaltaTec.UnitTests.Web.PageModels.PageControls.Navigation.NavigateToParentFolder>("166bc2a4-8185-4d98-b35e-2610d4db079d");
                controlInitiallyInvisible.ButtonType = JaltaTec.UnitTests.Web.PageModels.PageControls.ButtonType.Button;
                JaltaTec.UnitTests.Web.PageModels.PageControls.Navigation.NavigateToParentFolder controlWithMoreContent = homePage.GetComponentByID<JaltaTec.UnitTests.Web.PageModels.PageControls.Navigation.NavigateToParentFolder>("65ce77b9-04aa-423e-82de-b022e3e8d169");
                controlWithMoreContent.ButtonType = JaltaTec.UnitTests.Web.PageModels.PageControls.ButtonType.Button;
                // The only check made on this model is that IsEnable is false.
                JaltaTec.UnitTests.Web.PageModels.PageControls.Navigation.NavigateToParentFolder controlInitiallyDisable = homePage.GetComponentByID<JaltaTec.UnitTests.Web.PageModels.PageControls.Navigation.NavigateToParentFolder>("26d58243-8e54-4a8b-a959-a2fb2876ccc9");
                controlInitiallyDisable.ButtonType = JaltaTec.UnitTests.Web.PageModels.PageControls.ButtonType.Button;
                JaltaTec.UnitTests.Web.PageModels.PageControls.Navigation.NavigateToParentFolder controlWithOutSubmit = homePage.GetComponentByID<JaltaTec.UnitTests.Web.PageModels.PageControls.Navigation.NavigateToParentFolder>("362ccad2-ea18-4ed7-bb25-17ccd3d0ee60");
                controlWithOutSubmit.ButtonType = JaltaTec.UnitTests.Web.PageModels.PageControls.ButtonType.Button;
                JaltaTec.UnitTests.Web.PageModels.PageControls.Navigation.NavigateToParentFolder controlWithStyle = homePage.GetComponentByID<JaltaTec.UnitTests.Web.PageModels.PageControls.Navigation.NavigateToParentFolder>("c7110549-99b5-46fb-8679-e4c40770d684");
                controlWithStyle.ButtonType = JaltaTec.UnitTests.Web.PageModels.PageControls.ButtonType.Button;

                // For strings, == compares values, so the help text must equal the shared
                // WebTestConstants value exactly. C# evaluates arguments before the call, so the
                // failure message is built on every run, pass or fail, and HelpMessage is read a
                // second time to build it.
                FrameworkUnitTestAssertion.Assert(controlWithHelpMessage.HelpMessage == WebTestConstants.HelpMessage, "Fail: Help message does not matched. Expected '" + WebTestConstants.HelpMessage + "' and actual is '" + controlWithHelpMessage.HelpMessage + "'");
                // The expected caption is the variant label followed by a run of punctuation and
                // symbols. In this C# literal, each \" stands for a single quote character and
                // each \\ for a single backslash, so the rendered text should contain the single
                // characters.
                string expectedButtonText = "Navigate To Parent Folder As Button \"`~!@#$%^&*(\")_+=-`{12}][\\|;:/?.'>,</*-+.~!@#$%^&*(\")_+=-`{0O}][\\|;:/?.'>,</*-+.";
                // string.Equals here is ordinal and case-sensitive, so any difference in case,
                // spacing or any single symbol fails the check. The failure message prints both
                // the expected and the actual text so they can be compared side by side.
                FrameworkUnitTestAssertion.Assert(controlWithHelpMessage.Text.Equals(expectedButtonText), "Fail: Given button text with special character is not displayed. Expected: " + expectedButtonText + ", but getting '" + controlWithHelpMessage.Text + "'");

                // AssertCssStyle takes a CSS property name, an expected value and a failure
                // message. The expected colors are written as literal rgba(r, g, b, a) strings
                // with a space after each comma, and every call in this group checks one property
                // of the help-message control.
                controlWithHelpMessage.AssertCssStyle("color", "rgba(255, 0, 0, 1)", "Fail: Expected font color is not applied on the control");
                controlWithHelpMessage.AssertCssStyle("background-color", "rgba(250, 235, 215, 1)", "Fail: Expected background-color is not applied on the control");
                controlWithHelpMessage.AssertCssStyle("border-color", "rgba(0, 0, 0, 255)", "Fail: Expected border-color is not applied on the control");
                // Border style and border width are checked as separate properties from the border
                // color, each against a single literal value, for example "solid" and "2px".
                controlWithHelpMessage.AssertCssStyle("border-style", "solid", "Fail: Expected border-style is not applied on the control");
                controlWithHelpMessage.AssertCssStyle("border-width", "2px", "Fail: Expected border-width is not applied on the control");

                // These four checks pair a positive case with a negative case for each property.
                // The help-message control must be shown and enabled, while the two dedicated
                // models must be hidden and disabled, respectively.
                FrameworkUnitTestAssertion.Assert(controlWithHelpMessage.IsVisible, "Fail: Control with text as 'Navigate To Parent Folder As Button' is not visible, even after making its 'Initially Visible' property as true.");
                FrameworkUnitTestAssertion.Assert(!controlInitiallyInvisible.IsVisible, "Fail: Control is visible, even after making its 'Initially Visible' property as false.");
                FrameworkUnitTestAssertion.Assert(controlWithHelpMessage.IsEnable, "Fail: Control with text as 'Navigate To Parent Folder As Button' is not enabled, even after making its 'Initially Enable' property as true.");
                FrameworkUnitTestAssertion.Assert(!controlInitiallyDisable.IsEnable, "Fail: Control is enabled, even after making its 'Initially Enable' property as false.");

                // The click comes last because it is expected to navigate away from this folder's
                // page. Every check on the page models therefore has to run before it.
                controlWithHelpMessage.Click();
                // Waits again before GetCurrentURL is called, so that the URL used below is taken
                // only after the spinner wait has returned.
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(10));
                // IsURLMatched is called on the clicked control with the current URL and the
                // parent folder id. The URL is fetched once for the check and once more while the
                // failure message is built, and both fetches happen after the wait.
                FrameworkUnitTestAssertion.Assert(controlWithHelpMessage.IsURLMatched(homePage.GetCurrentURL(), PARENT_FOLDER_ID),
                                                   "Fail: Navigation not done to parent folder when clicking on the control. Expected Url should have parent folder id as: 'efed01ea-b460-11e5-892c-902b34cd2d01', Getting Url as '"
                                                   + homePage.GetCurrentURL() + "'.");

            });

        }

        /// <summary>
        /// Link variant: same component ids and the same flow as ControlAsButton, using "Link" and
        /// ButtonType.Link. Its style check is reduced to color and font-size.
        /// </summary>
        [Test]
        public void ControlAsLink()
        {
            WebTestRunner.RunTest(delegate (OpenQA.Selenium.Remote.RemoteWebDriver driver)
            {
                HomePage homePage = new HomePage(driver, FOLDER_ID, "Link");
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(10));

                JaltaTec.UnitTests.Web.PageModels.PageControls.Navigation.NavigateToParentFolder controlWithHelpMessage = homePage.GetComponentByID<JaltaTec.UnitTests.Web.PageModels.PageControls.Navigation.NavigateToParentFolder>("167cc90a-c6e8-4105-af80-dbb7f443ce68");
                // As in every test, the variant is set on each model right after its lookup.
                // Models fetched with the same id across tests are separate objects, so nothing
                // carries over from the button test.
                controlWithHelpMessage.ButtonType = JaltaTec.UnitTests.Web.PageModels.PageControls.ButtonType.Link;
                JaltaTec.UnitTests.Web.PageModels.PageControls.Navigation.NavigateToParentFolder controlInitiallyInvisible = homePage.GetComponentByID<JaltaTec.UnitTests.Web.PageModels.PageControls.Navigation.NavigateToParentFolder>("166bc2a4-8185-4d98-b35e-2610d4db079d");
                controlInitiallyInvisible.ButtonType = JaltaTec.UnitTests.Web.PageModels.PageControls.ButtonType.Link;
                JaltaTec.UnitTests.Web.PageModels.PageControls.Navigation.NavigateToParentFolder controlWithMoreContent = homePage.GetComponentByID<JaltaTec.UnitTests.Web.PageModels.PageControls.Navigation.NavigateToParentFolder>("65ce77b9-04aa-423e-82de-b022e3e8d169");
                controlWithMoreContent.ButtonType = JaltaTec.UnitTests.Web.PageModels.PageControls.ButtonType.Link;
                JaltaTec.UnitTests.Web.PageModels.PageControls.Navigation.NavigateToParentFolder controlInitiallyDisable = homePage.GetComponentByID<JaltaTec.UnitTests.Web.PageModels.PageControls.Navigation.NavigateToParentFolder>("26d58243-8e54-4a8b-a959-a2fb2876ccc9");
                controlInitiallyDisable.ButtonType = JaltaTec.UnitTests.Web.PageModels.PageControls.ButtonType.Link;
                JaltaTec.UnitTests.Web.PageModels.PageControls.Navigation.NavigateToParentFolder controlWithOutSubmit = homePage.GetComponentByID<JaltaTec.UnitTests.Web.PageModels.PageControls.Navigation.NavigateToParentFolder>("362ccad2-ea18-4ed7-bb25-17ccd3d0ee60");
                controlWithOutSubmit.ButtonType = JaltaTec.UnitTests.Web.PageModels.PageControls.ButtonType.Link;
                JaltaTec.UnitTests.Web.PageModels.PageControls.Navigation.NavigateToParentFolder controlWithStyle = homePage.GetComponentByID<JaltaTec.UnitTests.Web.PageModels.PageControls.Navigation.NavigateToParentFolder>("c7110549-99b5-46fb-8679-e4c40770d684");
                controlWithStyle.ButtonType = JaltaTec.UnitTests.Web.PageModels.PageControls.ButtonType.Link;

                FrameworkUnitTestAssertion.Assert(controlWithHelpMessage.HelpMessage == WebTestConstants.HelpMessage, "Fail: Help message does not matched. Expected '" + WebTestConstants.HelpMessage + "' and actual is '" + controlWithHelpMessage.HelpMessage + "'");
                // Only the leading label differs from the button test. The symbol run after it is
                // identical, so the same special-character handling is checked for each text
                // variant.
                string expectedButtonText = "Navigate To Parent Folder As Link \"`~!@#$%^&*(\")_+=-`{12}][\\|;:/?.'>,</*-+.~!@#$%^&*(\")_+=-`{0O}][\\|;:/?.'>,</*-+.";
                FrameworkUnitTestAssertion.Assert(controlWithHelpMessage.Text.Equals(expectedButtonText), "Fail: Given button text with special character is not displayed. Expected: " + expectedButtonText + ", but getting '" + controlWithHelpMessage.Text + "'");

                // Link styling is checked through two properties only, the text color and a font
                // size given as the literal "14px".
                controlWithHelpMessage.AssertCssStyle("color", "rgba(0, 0, 255, 1)", "Fail: Expected font color is not applied on the control");
                controlWithHelpMessage.AssertCssStyle("font-size", "14px", "Fail: Expected font-size is not applied on the control");

                FrameworkUnitTestAssertion.Assert(controlWithHelpMessage.IsVisible, "Fail: Control with text as 'Navigate To Parent Folder As Button' is not visible, even after making its 'Initially Visible' property as true.");
                FrameworkUnitTestAssertion.Assert(!controlInitiallyInvisible.IsVisible, "Fail: Control is visible, even after making its 'Initially Visible' property as false.");
                FrameworkUnitTestAssertion.Assert(controlWithHelpMessage.IsEnable, "Fail: Control with text as 'Navigate To Parent Folder As Button' is not enabled, even after making its 'Initially Enable' property as true.");
                FrameworkUnitTestAssertion.Assert(!controlInitiallyDisable.IsEnable, "Fail: Control is enabled, even after making its 'Initially Enable' property as false.");

                // As before, the click is the last interaction with the control, and the spinner
                // wait that follows comes before the URL is read for the parent-folder check.
                controlWithHelpMessage.Click();
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(10));
                FrameworkUnitTestAssertion.Assert(controlWithHelpMessage.IsURLMatched(homePage.GetCurrentURL(), PARENT_FOLDER_ID),
                                                   "Fail: Navigation not done to parent folder when clicking on the control. Expected Url should have parent folder id as: 'efed01ea-b460-11e5-892c-902b34cd2d01', Getting Url as '"
                                                   + homePage.GetCurrentURL() + "'.");

            });
        }

        /// <summary>
        /// Image variant: the caption check is replaced by an image source check through HasImage,
        /// and the style check covers only the border properties.
        /// </summary>
        [Test]
        public void ControlAsImage()
        {
            WebTestRunner.RunTest(delegate (OpenQA.Selenium.Remote.RemoteWebDriver driver)
            {
                HomePage homePage = new HomePage(driver, FOLDER_ID, "Image");
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(10));

                JaltaTec.UnitTests.Web.PageModels.PageControls.Navigation.NavigateToParentFolder controlWithHelpMessage = homePage.GetComponentByID<JaltaTec.UnitTests.Web.PageModels.PageControls.Navigation.NavigateToParentFolder>("167cc90a-c6e8-4105-af80-dbb7f443ce68");
                controlWithHelpMessage.ButtonType = JaltaTec.UnitTests.Web.PageModels.PageControls.ButtonType.Image;
                JaltaTec.UnitTests.Web.PageModels.PageControls.Navigation.NavigateToParentFolder controlInitiallyInvisible = homePage.GetComponentByID<JaltaTec.UnitTests.Web.PageModels.PageControls.Navigation.NavigateToParentFolder>("166bc2a4-8185-4d98-b35e-2610d4db079d");
                controlInitiallyInvisible.ButtonType = JaltaTec.UnitTests.Web.PageModels.PageControls.ButtonType.Image;
                JaltaTec.UnitTests.Web.PageModels.PageControls.Navigation.NavigateToParentFolder controlWithMoreContent = homePage.GetComponentByID<JaltaTec.UnitTests.Web.PageModels.PageControls.Navigation.NavigateToParentFolder>("65ce77b9-04aa-423e-82de-b022e3e8d169");
                controlWithMoreContent.ButtonType = JaltaTec.UnitTests.Web.PageModels.PageControls.ButtonType.Image;
                JaltaTec.UnitTests.Web.PageModels.PageControls.Navigation.NavigateToParentFolder controlInitiallyDisable = homePage.GetComponentByID<JaltaTec.UnitTests.Web.PageModels.PageControls.Navigation.NavigateToParentFolder>("26d58243-8e54-4a8b-a959-a2fb2876ccc9");
                controlInitiallyDisable.ButtonType = JaltaTec.UnitTests.Web.PageModels.PageControls.ButtonType.Image;
                JaltaTec.UnitTests.Web.PageModels.PageControls.Navigation.NavigateToParentFolder controlWithOutSubmit = homePage.GetComponentByID<JaltaTec.UnitTests.Web.PageModels.PageControls.Navigation.NavigateToParentFolder>("362ccad2-ea18-4ed7-bb25-17ccd3d0ee60");
                controlWithOutSubmit.ButtonType = JaltaTec.UnitTests.Web.PageModels.PageControls.ButtonType.Image;
                JaltaTec.UnitTests.Web.PageModels.PageControls.Navigation.NavigateToParentFolder controlWithStyle = homePage.GetComponentByID<JaltaTec.UnitTests.Web.PageModels.PageControls.Navigation.NavigateToParentFolder>("c7110549-99b5-46fb-8679-e4c40770d684");
                controlWithStyle.ButtonType = JaltaTec.UnitTests.Web.PageModels.PageControls.ButtonType.Image;

                FrameworkUnitTestAssertion.Assert(controlWithHelpMessage.HelpMessage == WebTestConstants.HelpMessage, "Fail: Help message does not matched. Expected '" + WebTestConstants.HelpMessage + "' and actual is '" + controlWithHelpMessage.HelpMessage + "'");
                // The expected source is passed whole to HasImage. It contains the help-message
                // control's component id with its hyphens removed, so changing that id in the
                // lookup above means updating this string as well.
                string expectedSRCImage = "Action/LoadImageControlImage/?id=167cc90ac6e84105af80dbb7f443ce68arrow2_right_100_100png";
                FrameworkUnitTestAssertion.Assert(controlWithHelpMessage.HasImage(expectedSRCImage), "Fail:Given image is not displayed on the control");

                // The image variant's border color, style and width are checked here. The width is
                // expected as "4px", not the "2px" of the button test, so the two tests keep
                // separate style expectations.
                controlWithHelpMessage.AssertCssStyle("border-color", "rgba(255, 0, 0, 255)", "Fail: Expected border-color is not applied on the control");
                controlWithHelpMessage.AssertCssStyle("border-style", "solid", "Fail: Expected border-style is not applied on the control");
                controlWithHelpMessage.AssertCssStyle("border-width", "4px", "Fail: Expected border-width is not applied on the control");

                // Visibility and enablement are checked the same way for every variant, because
                // the same two dedicated models are looked up in each test.
                FrameworkUnitTestAssertion.Assert(controlWithHelpMessage.IsVisible, "Fail: Control with text as 'Navigate To Parent Folder As Button' is not visible, even after making its 'Initially Visible' property as true.");
                FrameworkUnitTestAssertion.Assert(!controlInitiallyInvisible.IsVisible, "Fail: Control is visible, even after making its 'Initially Visible' property as false.");
                FrameworkUnitTestAssertion.Assert(controlWithHelpMessage.IsEnable, "Fail: Control with text as 'Navigate To Parent Folder As Button' is not enabled, even after making its 'Initially Enable' property as true.");
                FrameworkUnitTestAssertion.Assert(!controlInitiallyDisable.IsEnable, "Fail: Control is enabled, even after making its 'Initially Enable' property as false.");

                // The click targets the image control itself. The navigation check afterwards is
                // the same as in the text variants.
                controlWithHelpMessage.Click();
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(10));
                FrameworkUnitTestAssertion.Assert(controlWithHelpMessage.IsURLMatched(homePage.GetCurrentURL(), PARENT_FOLDER_ID),
                                                   "Fail: Navigation not done to parent folder when clicking on the control. Expected Url should have parent folder id as: 'efed01ea-b460-11e5-892c-902b34cd2d01', Getting Url as '"
                                                   + homePage.GetCurrentURL() + "'.");

            });
        }

        /// <summary>
        /// Primary action button variant: same flow and style checks as the link test, except that
        /// the expected caption is entirely upper case.
        /// </summary>
        [Test]
        public void ControlAsPrimaryActionButton()
        {
            WebTestRunner.RunTest(delegate (OpenQA.Selenium.Remote.RemoteWebDriver driver)
            {
                HomePage homePage = new HomePage(driver, FOLDER_ID, "PrimaryActionButton");
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(10));

                JaltaTec.UnitTests.Web.PageModels.PageControls.Navigation.NavigateToParentFolder controlWithHelpMessage = homePage.GetComponentByID<JaltaTec.UnitTests.Web.PageModels.PageControls.Navigation.NavigateToParentFolder>("167cc90a-c6e8-4105-af80-dbb7f443ce68");
                controlWithHelpMessage.ButtonType = JaltaTec.UnitTests.Web.PageModels.PageControls.ButtonType.PrimaryActionButton;
                JaltaTec.UnitTests.Web.PageModels.PageControls.Navigation.NavigateToParentFolder controlInitiallyInvisible = homePage.GetComponentByID<JaltaTec.UnitTests.Web.PageModels.PageControls.Navigation.NavigateToParentFolder>("166bc2a4-8185-4d98-b35e-2610d4db079d");
                controlInitiallyInvisible.ButtonType = JaltaTec.UnitTests.Web.PageModels.PageControls.ButtonType.PrimaryActionButton;
                JaltaTec.UnitTests.Web.PageModels.PageControls.Navigation.NavigateToParentFolder controlWithMoreContent = homePage.GetComponentByID<JaltaTec.UnitTests.Web.PageModels.PageControls.Navigation.NavigateToParentFolder>("65ce77b9-04aa-423e-82de-b022e3e8d169");
                controlWithMoreContent.ButtonType = JaltaTec.UnitTests.Web.PageModels.PageControls.ButtonType.PrimaryActionButton;
                JaltaTec.UnitTests.Web.PageModels.PageControls.Navigation.NavigateToParentFolder controlInitiallyDisable = homePage.GetComponentByID<JaltaTec.UnitTests.Web.PageModels.PageControls.Navigation.NavigateToParentFolder>("26d58243-8e54-4a8b-a959-a2fb2876ccc9");
                controlInitiallyDisable.ButtonType = JaltaTec.UnitTests.Web.PageModels.PageControls.ButtonType.PrimaryActionButton;
                JaltaTec.UnitTests.Web.PageModels.PageControls.Navigation.NavigateToParentFolder controlWithOutSubmit = homePage.GetComponentByID<JaltaTec.UnitTests.Web.PageModels.PageControls.Navigation.NavigateToParentFolder>("362ccad2-ea18-4ed7-bb25-17ccd3d0ee60");
                controlWithOutSubmit.ButtonType = JaltaTec.UnitTests.Web.PageModels.PageControls.ButtonType.PrimaryActionButton;
                JaltaTec.UnitTests.Web.PageModels.PageControls.Navigation.NavigateToParentFolder controlWithStyle = homePage.GetComponentByID<JaltaTec.UnitTests.Web.PageModels.PageControls.Navigation.NavigateToParentFolder>("c7110549-99b5-46fb-8679-e4c40770d684");
                controlWithStyle.ButtonType = JaltaTec.UnitTests.Web.PageModels.PageControls.ButtonType.PrimaryActionButton;

                FrameworkUnitTestAssertion.Assert(controlWithHelpMessage.HelpMessage == WebTestConstants.HelpMessage, "Fail: Help message does not matched. Expected '" + WebTestConstants.HelpMessage + "' and actual is '" + controlWithHelpMessage.HelpMessage + "'");
                // The caption is expected in upper case, unlike in the other four tests. Because
                // the comparison below is case-sensitive, a control that renders its label in
                // mixed case fails this check.
                string expectedButtonText = "NAVIGATE TO PARENT FOLDER AS PRIMARY ACTION BUTTON \"`~!@#$%^&*(\")_+=-`{12}][\\|;:/?.'>,</*-+.~!@#$%^&*(\")_+=-`{0O}][\\|;:/?.'>,</*-+.";
                FrameworkUnitTestAssertion.Assert(controlWithHelpMessage.Text.Equals(expectedButtonText), "Fail: Given button text with special character is not displayed. Expected: " + expectedButtonText + ", but getting '" + controlWithHelpMessage.Text + "'");

                // Only the text color and the font size "14px" are checked for this variant,
                // matching the link and secondary tests.
                controlWithHelpMessage.AssertCssStyle("color", "rgba(0, 0, 255, 1)", "Fail: Expected font color is not applied on the control");
                controlWithHelpMessage.AssertCssStyle("font-size", "14px", "Fail: Expected font size is not applied on the control");

                FrameworkUnitTestAssertion.Assert(controlWithHelpMessage.IsVisible, "Fail: Control with text as 'Navigate To Parent Folder As Button' is not visible, even after making its 'Initially Visible' property as true.");
                FrameworkUnitTestAssertion.Assert(!controlInitiallyInvisible.IsVisible, "Fail: Control is visible, even after making its 'Initially Visible' property as false.");
                FrameworkUnitTestAssertion.Assert(controlWithHelpMessage.IsEnable, "Fail: Control with text as 'Navigate To Parent Folder As Button' is not enabled, even after making its 'Initially Enable' property as true.");
                FrameworkUnitTestAssertion.Assert(!controlInitiallyDisable.IsEnable, "Fail: Control is enabled, even after making its 'Initially Enable' property as false.");

                // The click and the spinner wait come after all the page-model checks, so the URL
                // check below reads the page reached by the navigation.
                controlWithHelpMessage.Click();
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(10));
                FrameworkUnitTestAssertion.Assert(controlWithHelpMessage.IsURLMatched(homePage.GetCurrentURL(), PARENT_FOLDER_ID),
                                                   "Fail: Navigation not done to parent folder when clicking on the control. Expected Url should have parent folder id as: 'efed01ea-b460-11e5-892c-902b34cd2d01', Getting Url as '"
                                                   + homePage.GetCurrentURL() + "'.");

            });
        }

        /// <summary>
        /// Secondary action button variant: same checks as the primary test, but the caption is
        /// expected in mixed case, as in the button and link tests.
        /// </summary>
        [Test]
        public void ControlAsSecondaryActionButton()
        {
            WebTestRunner.RunTest(delegate (OpenQA.Selenium.Remote.RemoteWebDriver driver)
            {
                HomePage homePage = new HomePage(driver, FOLDER_ID, "SecondaryActionButton");
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(10));

                JaltaTec.UnitTests.Web.PageModels.PageControls.Navigation.NavigateToParentFolder controlWithHelpMessage = homePage.GetComponentByID<JaltaTec.UnitTests.Web.PageModels.PageControls.Navigation.NavigateToParentFolder>("167cc90a-c6e8-4105-af80-dbb7f443ce68");
                controlWithHelpMessage.ButtonType = JaltaTec.UnitTests.Web.PageModels.PageControls.ButtonType.SecondaryActionButton;
                JaltaTec.UnitTests.Web.PageModels.PageControls.Navigation.NavigateToParentFolder controlInitiallyInvisible = homePage.GetComponentByID<JaltaTec.UnitTests.Web.PageModels.PageControls.Navigation.NavigateToParentFolder>("166bc2a4-8185-4d98-b35e-2610d4db079d");
                controlInitiallyInvisible.ButtonType = JaltaTec.UnitTests.Web.PageModels.PageControls.ButtonType.SecondaryActionButton;
                JaltaTec.UnitTests.Web.PageModels.PageControls.Navigation.NavigateToParentFolder controlWithMoreContent = homePage.GetComponentByID<JaltaTec.UnitTests.Web.PageModels.PageControls.Navigation.NavigateToParentFolder>("65ce77b9-04aa-423e-82de-b022e3e8d169");
                controlWithMoreContent.ButtonType = JaltaTec.UnitTests.Web.PageModels.PageControls.ButtonType.SecondaryActionButton;
                JaltaTec.UnitTests.Web.PageModels.PageControls.Navigation.NavigateToParentFolder controlInitiallyDisable = homePage.GetComponentByID<JaltaTec.UnitTests.Web.PageModels.PageControls.Navigation.NavigateToParentFolder>("26d58243-8e54-4a8b-a959-a2fb2876ccc9");
                controlInitiallyDisable.ButtonType = JaltaTec.UnitTests.Web.PageModels.PageControls.ButtonType.SecondaryActionButton;
                JaltaTec.UnitTests.Web.PageModels.PageControls.Navigation.NavigateToParentFolder controlWithOutSubmit = homePage.GetComponentByID<JaltaTec.UnitTests.Web.PageModels.PageControls.Navigation.NavigateToParentFolder>("362ccad2-ea18-4ed7-bb25-17ccd3d0ee60");
                controlWithOutSubmit.ButtonType = JaltaTec.UnitTests.Web.PageModels.PageControls.ButtonType.SecondaryActionButton;
                JaltaTec.UnitTests.Web.PageModels.PageControls.Navigation.NavigateToParentFolder controlWithStyle = homePage.GetComponentByID<JaltaTec.UnitTests.Web.PageModels.PageControls.Navigation.NavigateToParentFolder>("c7110549-99b5-46fb-8679-e4c40770d684");
                controlWithStyle.ButtonType = JaltaTec.UnitTests.Web.PageModels.PageControls.ButtonType.SecondaryActionButton;

                FrameworkUnitTestAssertion.Assert(controlWithHelpMessage.HelpMessage == WebTestConstants.HelpMessage, "Fail: Help message does not matched. Expected '" + WebTestConstants.HelpMessage + "' and actual is '" + controlWithHelpMessage.HelpMessage + "'");
                // The label is expected in mixed case here. Copying the primary test's upper-case
                // string into this test would make the case-sensitive comparison fail.
                string expectedButtonText = "Navigate To Parent Folder As Secondary Action Button \"`~!@#$%^&*(\")_+=-`{12}][\\|;:/?.'>,</*-+.~!@#$%^&*(\")_+=-`{0O}][\\|;:/?.'>,</*-+.";
                FrameworkUnitTestAssertion.Assert(controlWithHelpMessage.Text.Equals(expectedButtonText), "Fail: Given button text with special character is not displayed. Expected: " + expectedButtonText + ", but getting '" + controlWithHelpMessage.Text + "'");

                // Style expectations are the same literal color and "14px" font size used for the
                // link and primary variants.
                controlWithHelpMessage.AssertCssStyle("color", "rgba(0, 0, 255, 1)", "Fail: Expected font color is not applied on the control");
                controlWithHelpMessage.AssertCssStyle("font-size", "14px", "Fail: Expected font size is not applied on the control");

                FrameworkUnitTestAssertion.Assert(controlWithHelpMessage.IsVisible, "Fail: Control with text as 'Navigate To Parent Folder As Button' is not visible, even after making its 'Initially Visible' property as true.");
                FrameworkUnitTestAssertion.Assert(!controlInitiallyInvisible.IsVisible, "Fail: Control is visible, even after making its 'Initially Visible' property as false.");
                FrameworkUnitTestAssertion.Assert(controlWithHelpMessage.IsEnable, "Fail: Control with text as 'Navigate To Parent Folder As Button' is not enabled, even after making its 'Initially Enable' property as true.");
                FrameworkUnitTestAssertion.Assert(!controlInitiallyDisable.IsEnable, "Fail: Control is enabled, even after making its 'Initially Enable' property as false.");

                // Clicking last and then waiting keeps the same order as the other tests, which
                // the parent-folder URL check depends on.
                controlWithHelpMessage.Click();
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(10));
                FrameworkUnitTestAssertion.Assert(controlWithHelpMessage.IsURLMatched(homePage.GetCurrentURL(), PARENT_FOLDER_ID),
                                                   "Fail: Navigation not done to parent folder when clicking on the control. Expected Url should have parent folder id as: 'efed01ea-b460-11e5-892c-902b34cd2d01', Getting Url as '"
                                                   + homePage.GetCurrentURL() + "'.");

            });
        }


    }

}
