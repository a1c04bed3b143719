/*
 * Drives a browser through one portal page per button rendering (link, primary action button,
 * image, button, secondary action button) and checks the navigate-button components on each. Every
 * test hands its body to WebTestRunner.RunTest as a delegate that receives a RemoteWebDriver. Each
 * test builds a HomePage on FOLDER_ID with a page string matching the rendering and waits for the
 * portal spinner. It then looks up NavigateButton wrappers by fixed component id and sets each
 * one's ButtonType. The checks run in a fixed order: properties and CSS first, then a same-window
 * click that leaves the start page, then a reloaded HomePage for a click that opens a second
 * window. The button test goes further: it closes that window, switches back, and reads URL
 * parameters after two more clicks.
 */
using NUnit.Framework;
using OpenQA.Selenium.Remote;
using TorveNor.Utilities.FrameworkUnitTests;
using System;
using JaltaTec.UnitTests.Web.PageModels.PageControls;
using JaltaTec.UnitTests.Web.PageModels.PageControls.Navigation;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Page_Controls.Navigation
{
    /// <summary>
    /// The category attribute receives two labels that group this fixture within the framework's
    /// tests. NUnit's TestFixture marks the class so that each [Test] method below is discovered.
    /// </summary>
    [FrameworkUnitTestCategory("Page Controls", "Page Navigation Controls")]
    [TestFixture]
    public class NavigateButtonTest : BaseUnitTest
    {
        /// <summary>
        /// Folder every test starts in. The button test also expects the URLs reached by its last
        /// two clicks to carry this same id in their FolderId parameter.
        /// </summary>
        private const string FOLDER_ID = "b9c80a67-ef19-11e9-9ca1-902b34b3f4ae";
        /// <summary>
        /// Folder the navigating controls are expected to lead to. The same-window checks pass it
        /// to IsURLMatched, while the new-window checks only need the URL to contain it as a
        /// substring.
        /// </summary>
        private const string NAVIGATION_FOLDER_ID = "b9c80a73-ef19-11e9-9ca1-902b34b3f4ae";

        /// <summary>
        /// Verify navigation happens to the given folder and page
        /// when Control is given Button Type as Link.
        /// </summary>
        [Test]
        public void ControlAsLink()
        {
            // The test body runs as a delegate, and RunTest supplies the RemoteWebDriver. Every
            // page object and component wrapper below is built on that one driver.
            WebTestRunner.RunTest(delegate (RemoteWebDriver driver)
            {
                // The third argument matches the button type this test is for. The reload before
                // the new-window check passes the same string so that it returns to this page.
                var homePage = new HomePage(driver, FOLDER_ID, "Link");
                // Waits up to ten seconds for the portal spinner, so the component lookups below
                // run after the page has loaded.
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(10));

                // The component ids are the same in every test, and only ButtonType differs. This
                // wrapper is the one the assertions below expect to be visible and enabled, and to
                // carry the help message, text and CSS.
                var InitiallyVisibleIsFalse = homePage.GetComponentByID<NavigateButton>("03749e46-e3b4-4f88-8a04-0311a385e79a");
                // ButtonType is set right after each lookup, before the wrapper is read or
                // clicked. Every wrapper in this test gets ButtonType.Link, matching the page
                // string given to HomePage.
                InitiallyVisibleIsFalse.ButtonType = ButtonType.Link;

                // The assertions expect this control to be hidden, so IsVisible must return false.
                var InitiallyVisibleTrueNavigateTrue = homePage.GetComponentByID<NavigateButton>("cdba8d71-e3a8-4e7d-92b0-742c7d88234c");
                InitiallyVisibleTrueNavigateTrue.ButtonType = ButtonType.Link;

                // Expected to be found but disabled: the check below requires IsEnable to be
                // false.
                var InitiallyEnableFalse = homePage.GetComponentByID<NavigateButton>("8d46df1f-2a23-4d05-90ab-edb4e73c1554");
                InitiallyEnableFalse.ButtonType = ButtonType.Link;

                // Clicked for the same-window navigation check. After the click, the current URL
                // must match NAVIGATION_FOLDER_ID.
                var NavigationTrue = homePage.GetComponentByID<NavigateButton>("5e22f5eb-3937-4f89-a7f1-a19b42e5bb0b");
                NavigationTrue.ButtonType = ButtonType.Link;

                // Not used before the reload below, where it is fetched again from the new
                // HomePage before being clicked.
                var OpenExternalNewWindow = homePage.GetComponentByID<NavigateButton>("7d6f181c-fa5f-4a56-8007-bc43275eb1dc");
                OpenExternalNewWindow.ButtonType = ButtonType.Link;

                // Verify HelpMessage property.
                FrameworkUnitTestAssertion.Assert(InitiallyVisibleIsFalse.HelpMessage == WebTestConstants.HelpMessage,
                    $"Fail: Help message does not matched. Expected '{WebTestConstants.HelpMessage}' and actual is '{InitiallyVisibleIsFalse.HelpMessage}'");

                // Verify Text displayed on the control.
                FrameworkUnitTestAssertion.Assert(InitiallyVisibleIsFalse.Text.Equals("Control With Help Message And CSS")
                    , $"Fail: Given button text is not displayed. Expected: 'Control With Help Message And CSS', but getting '{InitiallyVisibleIsFalse.Text}'");

                // Verify CSS on the control.
                InitiallyVisibleIsFalse.AssertCssStyle("border-color", "rgba(255, 0, 0, 255)", "Fail: Expected border-color is not applied on the control");
                // Each AssertCssStyle call compares one style property with an exact expected
                // string. Colours are written as rgba(...) with a space after each comma, and
                // sizes in px, so both the value and its format must match.
                InitiallyVisibleIsFalse.AssertCssStyle("border-width", "2px", "Fail: Expected border-width is not applied on the control");
                InitiallyVisibleIsFalse.AssertCssStyle("background-color", "rgba(250, 235, 215, 1)", "Fail: Expected backgroud color is not applied on the control");
                InitiallyVisibleIsFalse.AssertCssStyle("font-family", "serif", "Fail: Expected font-family is not applied on the control");
                InitiallyVisibleIsFalse.AssertCssStyle("font-size", "14px", "Fail: Expected font-size is not applied on the control");
                InitiallyVisibleIsFalse.AssertCssStyle("color", "rgba(0, 0, 255, 1)", "Fail: Expected font color is not applied on the control");

                // Verify InitiallyVisible Property.
                FrameworkUnitTestAssertion.Assert(InitiallyVisibleIsFalse.IsVisible,
                    "Fail: Control with button text as 'Control With Help Message And CSS' is not visible, even after making its 'Initially Visible' property as true.");

                // Negated check: it passes only when IsVisible is false for this control.
                FrameworkUnitTestAssertion.Assert(!InitiallyVisibleTrueNavigateTrue.IsVisible, "Fail: Control is visible, even after making its 'Initially Visible' property as false.");

                // Verify InitiallyEnable property.
                FrameworkUnitTestAssertion.Assert(InitiallyVisibleIsFalse.IsEnable, "Fail: Control with text as text as 'Control With Help Message And CSS' is not enabled, even after making its 'Initially Enable' property as true.");

                // Negated check: it passes only when IsEnable is false, while the control checked
                // just above must be enabled.
                FrameworkUnitTestAssertion.Assert(!InitiallyEnableFalse.IsEnable, "Fail: Control is enabled, even after making its 'Initially Enable' property as false.");

                // Verify Navigation using clicking on the control.
                NavigationTrue.Click();
                // Waits again after the click, so the URL read below comes from the navigation
                // rather than from the start page.
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(10));

                // IsURLMatched receives the current URL and the expected folder id. The
                // interpolated message is built before Assert is called, so GetCurrentURL runs a
                // second time just to fill the message.
                FrameworkUnitTestAssertion.Assert(NavigationTrue.IsURLMatched(homePage.GetCurrentURL(), NAVIGATION_FOLDER_ID),
                    $"Fail: Navigation not done to the folder when clicking on the control. Expected Url should have folder id as: 'b9c80a73-ef19-11e9-9ca1-902b34b3f4ae', Getting Url as: '{homePage.GetCurrentURL()}'.");

                // Verify Open External New window feature.
                homePage = new HomePage(driver, FOLDER_ID, "Link");
                // The click above left the start page, so a new HomePage is built on the same
                // folder and page string and waited on before the new-window control is looked up
                // again.
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(10));

                // Fetched again from the reloaded page instead of reusing the wrapper made before
                // the navigation. ButtonType must then be set again on this new wrapper.
                OpenExternalNewWindow = homePage.GetComponentByID<NavigateButton>("7d6f181c-fa5f-4a56-8007-bc43275eb1dc");
                OpenExternalNewWindow.ButtonType = ButtonType.Link;
                // This click is expected to open a second window. Nothing is checked on the
                // original window afterwards.
                OpenExternalNewWindow.Click();

                // SwitchToNextWindow returns the page object that the next assertion reads its URL
                // from.
                var newWindowPage = OpenExternalNewWindow.SwitchToNextWindow();

                // Uses a plain substring test rather than IsURLMatched. Any URL containing
                // NAVIGATION_FOLDER_ID passes, whether the id appears as a query value or as a
                // path segment.
                FrameworkUnitTestAssertion.Assert(newWindowPage.GetCurrentURL().Contains(NAVIGATION_FOLDER_ID),
                    $"Navigation not done to the folder on new window when clicking on the control. Expected Url should have folder id as: 'b9c80a73-ef19-11e9-9ca1-902b34b3f4ae', Getting Url as: '{newWindowPage.GetCurrentURL()}'");
            }
            );
        }

        /// <summary>
        /// Verify navigation happens to the given folder and page
        /// when Control is given Button Type as Primary Action Button.
        /// </summary>
        [Test]
        public void ControlAsPrimaryActionButton()
        {
            // Runs the same sequence as ControlAsLink, with the page string and every ButtonType
            // set to PrimaryActionButton.
            WebTestRunner.RunTest(delegate (RemoteWebDriver driver)
            {
                var homePage = new HomePage(driver, FOLDER_ID, "PrimaryActionButton");
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(10));

                var InitiallyVisibleIsFalse = homePage.GetComponentByID<NavigateButton>("03749e46-e3b4-4f88-8a04-0311a385e79a");
                // Every wrapper in this test is switched to ButtonType.PrimaryActionButton before
                // use.
                InitiallyVisibleIsFalse.ButtonType = ButtonType.PrimaryActionButton;

                var InitiallyVisibleTrueNavigateTrue = homePage.GetComponentByID<NavigateButton>("cdba8d71-e3a8-4e7d-92b0-742c7d88234c");
                InitiallyVisibleTrueNavigateTrue.ButtonType = ButtonType.PrimaryActionButton;

                var InitiallyEnableFalse = homePage.GetComponentByID<NavigateButton>("8d46df1f-2a23-4d05-90ab-edb4e73c1554");
                InitiallyEnableFalse.ButtonType = ButtonType.PrimaryActionButton;

                var NavigationTrue = homePage.GetComponentByID<NavigateButton>("5e22f5eb-3937-4f89-a7f1-a19b42e5bb0b");
                NavigationTrue.ButtonType = ButtonType.PrimaryActionButton;

                var OpenExternalNewWindow = homePage.GetComponentByID<NavigateButton>("7d6f181c-fa5f-4a56-8007-bc43275eb1dc");
                // The text check below uses Equals, which is case-sensitive. It therefore expects
                // the upper-case 'CONTROL WITH HELP MESSAGE AND CSS', while the link, button and
                // secondary tests expect 'Control With Help Message And CSS'.
                OpenExternalNewWindow.ButtonType = ButtonType.PrimaryActionButton;

                // Verify HelpMessage property.
                FrameworkUnitTestAssertion.Assert(InitiallyVisibleIsFalse.HelpMessage == WebTestConstants.HelpMessage,
                    $"Fail: Help message does not matched. Expected '{WebTestConstants.HelpMessage}' and actual is '{InitiallyVisibleIsFalse.HelpMessage}'");

                // Verify Text displayed on the control.
                FrameworkUnitTestAssertion.Assert(InitiallyVisibleIsFalse.Text.Equals("CONTROL WITH HELP MESSAGE AND CSS")
                    , $"Fail: Given button text is not displayed. Expected: 'CONTROL WITH HELP MESSAGE AND CSS', but getting '{InitiallyVisibleIsFalse.Text}'");

                // Verify CSS on the control.
                InitiallyVisibleIsFalse.AssertCssStyle("border-color", "rgba(255, 0, 0, 255)", "Fail: Expected border-color is not applied on the control");
                InitiallyVisibleIsFalse.AssertCssStyle("border-width", "2px", "Fail: Expected border-width is not applied on the control");
                InitiallyVisibleIsFalse.AssertCssStyle("background-color", "rgba(250, 235, 215, 1)", "Fail: Expected backgroud color is not applied on the control");
                InitiallyVisibleIsFalse.AssertCssStyle("font-family", "serif", "Fail: Expected font-family is not applied on the control");
                InitiallyVisibleIsFalse.AssertCssStyle("font-size", "14px", "Fail: Expected font-size is not applied on the control");
                // The CSS expectations in this test are identical to ControlAsLink's. Only the
                // text check differs between the two.
                InitiallyVisibleIsFalse.AssertCssStyle("color", "rgba(0, 0, 255, 1)", "Fail: Expected font color is not applied on the control");

                // Verify InitiallyVisible Property.
                FrameworkUnitTestAssertion.Assert(InitiallyVisibleIsFalse.IsVisible,
                    "Fail: Control with button text as 'Control With Help Message And CSS' is not visible, even after making its 'Initially Visible' property as true.");

                // Negated check: passes only when the hidden control's IsVisible is false.
                FrameworkUnitTestAssertion.Assert(!InitiallyVisibleTrueNavigateTrue.IsVisible, "Fail: Control is visible, even after making its 'Initially Visible' property as false.");

                // Verify InitiallyEnable property.
                FrameworkUnitTestAssertion.Assert(InitiallyVisibleIsFalse.IsEnable, "Fail: Control with text as text as 'Control With Help Message And CSS' is not enabled, even after making its 'Initially Enable' property as true.");

                // Negated check: passes only when this control's IsEnable is false.
                FrameworkUnitTestAssertion.Assert(!InitiallyEnableFalse.IsEnable, "Fail: Control is enabled, even after making its 'Initially Enable' property as false.");

                // Verify Navigation using clicking on the control.
                NavigationTrue.Click();
                // Waits for the spinner after the click, so the URL below reflects the navigation.
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(10));

                // As in the link test, GetCurrentURL is called once for the check and once more
                // for the message.
                FrameworkUnitTestAssertion.Assert(NavigationTrue.IsURLMatched(homePage.GetCurrentURL(), NAVIGATION_FOLDER_ID),
                    $"Fail: Navigation not done to the folder when clicking on the control. Expected Url should have folder id as: 'b9c80a73-ef19-11e9-9ca1-902b34b3f4ae', Getting Url as: '{homePage.GetCurrentURL()}'.");

                // Verify Open External New window feature.
                homePage = new HomePage(driver, FOLDER_ID, "PrimaryActionButton");
                // Reloads the start page, because the click above navigated away from it.
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(10));

                // Looked up again on the reloaded page and given ButtonType.PrimaryActionButton
                // before the click.
                OpenExternalNewWindow = homePage.GetComponentByID<NavigateButton>("7d6f181c-fa5f-4a56-8007-bc43275eb1dc");
                OpenExternalNewWindow.ButtonType = ButtonType.PrimaryActionButton;
                OpenExternalNewWindow.Click();

                // Switches to the window opened by the click. The following URL check reads from
                // that window.
                var newWindowPage = OpenExternalNewWindow.SwitchToNextWindow();

                FrameworkUnitTestAssertion.Assert(newWindowPage.GetCurrentURL().Contains(NAVIGATION_FOLDER_ID),
                    $"Navigation not done to the folder on new window when clicking on the control. Expected Url should have folder id as: 'b9c80a73-ef19-11e9-9ca1-902b34b3f4ae', Getting Url as: '{newWindowPage.GetCurrentURL()}'");
            }
            );
        }

        /// <summary>
        /// Verify navigation happens to the given folder and page
        /// when Control is given Button Type as Image.
        /// </summary>
        [Test]
        public void ControlAsImage()
        {
            // The image rendering has its own check order: visibility and enablement are asserted
            // first, and no button text, background colour or font is checked.
            WebTestRunner.RunTest(delegate (RemoteWebDriver driver)
            {
                var homePage = new HomePage(driver, FOLDER_ID, "Image");
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(10));

                var InitiallyVisibleIsFalse = homePage.GetComponentByID<NavigateButton>("03749e46-e3b4-4f88-8a04-0311a385e79a");
                // Every wrapper in this test is given ButtonType.Image.
                InitiallyVisibleIsFalse.ButtonType = ButtonType.Image;

                var InitiallyVisibleTrueNavigateTrue = homePage.GetComponentByID<NavigateButton>("cdba8d71-e3a8-4e7d-92b0-742c7d88234c");
                InitiallyVisibleTrueNavigateTrue.ButtonType = ButtonType.Image;

                var InitiallyEnableFalse = homePage.GetComponentByID<NavigateButton>("8d46df1f-2a23-4d05-90ab-edb4e73c1554");
                InitiallyEnableFalse.ButtonType = ButtonType.Image;

                var NavigationTrue = homePage.GetComponentByID<NavigateButton>("5e22f5eb-3937-4f89-a7f1-a19b42e5bb0b");
                NavigationTrue.ButtonType = ButtonType.Image;

                var OpenExternalNewWindow = homePage.GetComponentByID<NavigateButton>("7d6f181c-fa5f-4a56-8007-bc43275eb1dc");
                // Unlike the other tests, visibility and enablement are asserted on
                // NavigationTrue, the control later clicked, rather than on the control that
                // carries the help message and CSS.
                OpenExternalNewWindow.ButtonType = ButtonType.Image;

                // Verify InitiallyVisible Property.
                FrameworkUnitTestAssertion.Assert(NavigationTrue.IsVisible, "Fail: Control is not visible, even after making its 'Initially Visible' property as true.");

                // Negated check: passes only when IsVisible is false for this control.
                FrameworkUnitTestAssertion.Assert(!InitiallyVisibleTrueNavigateTrue.IsVisible, "Fail: Control is visible, even after making its 'Initially Visible' property as false.");

                // Verify InitiallyEnable property.
                FrameworkUnitTestAssertion.Assert(NavigationTrue.IsEnable, "Fail: Control is not enabled, even after making its 'Initially Enable' property as true.");

                // Negated check: passes only when IsEnable is false for this control.
                FrameworkUnitTestAssertion.Assert(!InitiallyEnableFalse.IsEnable, "Fail: Control is enabled, even after making its 'Initially Enable' property as false.");

                // Verify HelpMessage property.
                FrameworkUnitTestAssertion.Assert(InitiallyVisibleIsFalse.HelpMessage == WebTestConstants.HelpMessage,
                    $"Fail: Help message does not matched. Expected '{WebTestConstants.HelpMessage}' and actual is '{InitiallyVisibleIsFalse.HelpMessage}'");

                // Verify CSS on the control.
                InitiallyVisibleIsFalse.AssertCssStyle("border-color", "rgba(255, 0, 0, 255)", "Fail: Expected border-color is not applied on the control");
                // The image type expects a different border from the other types: a solid style is
                // checked, and the width is 4px instead of 2px.
                InitiallyVisibleIsFalse.AssertCssStyle("border-style", "solid", "Fail: Expected border-style is not applied on the control");
                InitiallyVisibleIsFalse.AssertCssStyle("border-width", "4px", "Fail: Expected border-width is not applied on the control");

                // Verify Image displayed on the control.
                var imageURL = "Handlers/SvgImage.ashx?svgFile=SHARED%20IMAGES%20FOLDER.perspectiv%7Carrow2_right_100_100.png";
                // HasImage is given the relative handler path exactly as written, with its query
                // string already percent-encoded.
                FrameworkUnitTestAssertion.Assert(NavigationTrue.HasImage(imageURL),
                    "Fail:Given image is not displayed on the control");

                // Verify image is aligned at center on the control.
                NavigationTrue.AssertImageAlignedToCenter(2);

                // Verify Navigation using clicking on the control.
                NavigationTrue.Click();
                // Waits for the spinner after the click, so the URL below reflects the navigation.
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(10));

                // Same folder check as the other tests. The image control is clicked only after
                // its image and alignment have been asserted.
                FrameworkUnitTestAssertion.Assert(NavigationTrue.IsURLMatched(homePage.GetCurrentURL(), NAVIGATION_FOLDER_ID),
                    $"Fail: Navigation not done to the folder when clicking on the control. Expected Url should have folder id as: 'b9c80a73-ef19-11e9-9ca1-902b34b3f4ae', Getting Url as: '{homePage.GetCurrentURL()}'.");

                // Verify Open External New window feature.
                homePage = new HomePage(driver, FOLDER_ID, "Image");
                // Reloads the image page, because the click above navigated away from it.
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(10));

                OpenExternalNewWindow = homePage.GetComponentByID<NavigateButton>("7d6f181c-fa5f-4a56-8007-bc43275eb1dc");
                // ButtonType.Image is set on the new wrapper before the click that should open a
                // second window.
                OpenExternalNewWindow.ButtonType = ButtonType.Image;
                OpenExternalNewWindow.Click();

                // Switches to the newly opened window. The following URL check reads from that
                // window.
                var newWindowPage = OpenExternalNewWindow.SwitchToNextWindow();

                FrameworkUnitTestAssertion.Assert(newWindowPage.GetCurrentURL().Contains(NAVIGATION_FOLDER_ID),
                    $"Navigation not done to the folder on new window when clicking on the control. Expected Url should have folder id as: 'b9c80a73-ef19-11e9-9ca1-902b34b3f4ae', Getting Url as: '{newWindowPage.GetCurrentURL()}'");
            }
            );
        }

        /// <summary>
        /// Verify navigation happens to the given folder and page
        /// when Control is given Button Type as Button. 
        /// </summary>
        [Test]
        public void ControlAsButton()
        {
            // This test covers the most. After the common checks, it closes the new window,
            // switches back, and tests two more controls: one navigating in the same window and
            // one opening a new tab. Both are checked by reading URL parameters.
            WebTestRunner.RunTest(delegate (RemoteWebDriver driver)
            {
                var homePage = new HomePage(driver, FOLDER_ID, "Button");
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(10));

                var InitiallyVisibleIsFalse = homePage.GetComponentByID<NavigateButton>("03749e46-e3b4-4f88-8a04-0311a385e79a");
                // Every wrapper in this test is given ButtonType.Button, matching the "Button"
                // page string.
                InitiallyVisibleIsFalse.ButtonType = ButtonType.Button;

                var InitiallyVisibleTrueNavigateTrue = homePage.GetComponentByID<NavigateButton>("cdba8d71-e3a8-4e7d-92b0-742c7d88234c");
                InitiallyVisibleTrueNavigateTrue.ButtonType = ButtonType.Button;

                var InitiallyEnableFalse = homePage.GetComponentByID<NavigateButton>("8d46df1f-2a23-4d05-90ab-edb4e73c1554");
                InitiallyEnableFalse.ButtonType = ButtonType.Button;

                var NavigationTrue = homePage.GetComponentByID<NavigateButton>("5e22f5eb-3937-4f89-a7f1-a19b42e5bb0b");
                NavigationTrue.ButtonType = ButtonType.Button;

                var OpenExternalNewWindow = homePage.GetComponentByID<NavigateButton>("7d6f181c-fa5f-4a56-8007-bc43275eb1dc");
                OpenExternalNewWindow.ButtonType = ButtonType.Button;

                // Verify HelpMessage property.
                FrameworkUnitTestAssertion.Assert(InitiallyVisibleIsFalse.HelpMessage == WebTestConstants.HelpMessage,
                    $"Fail: Help message does not matched. Expected '{WebTestConstants.HelpMessage}' and actual is '{InitiallyVisibleIsFalse.HelpMessage}'");

                // Verify Text displayed on the control.
                FrameworkUnitTestAssertion.Assert(InitiallyVisibleIsFalse.Text.Equals("Control With Help Message And CSS")
                    , $"Fail: Given button text is not displayed. Expected: 'Control With Help Message And CSS', but getting '{InitiallyVisibleIsFalse.Text}'");

                // Verify CSS on the control.
                InitiallyVisibleIsFalse.AssertCssStyle("border-color", "rgba(255, 0, 0, 255)", "Fail: Expected border-color is not applied on the control");
                InitiallyVisibleIsFalse.AssertCssStyle("border-width", "2px", "Fail: Expected border-width is not applied on the control");
                InitiallyVisibleIsFalse.AssertCssStyle("background-color", "rgba(250, 235, 215, 1)", "Fail: Expected backgroud color is not applied on the control");
                InitiallyVisibleIsFalse.AssertCssStyle("font-family", "serif", "Fail: Expected font-family is not applied on the control");
                InitiallyVisibleIsFalse.AssertCssStyle("font-size", "14px", "Fail: Expected font-size is not applied on the control");
                // The CSS expectations are the same as for the link, primary and secondary types.
                InitiallyVisibleIsFalse.AssertCssStyle("color", "rgba(0, 0, 255, 1)", "Fail: Expected font color is not applied on the control");

                // Verify InitiallyVisible Property.
                FrameworkUnitTestAssertion.Assert(InitiallyVisibleIsFalse.IsVisible,
                    "Fail: Control with button text as 'Control With Help Message And CSS' is not visible, even after making its 'Initially Visible' property as true.");

                // Negated check: passes only when IsVisible is false for this control.
                FrameworkUnitTestAssertion.Assert(!InitiallyVisibleTrueNavigateTrue.IsVisible, "Fail: Control is visible, even after making its 'Initially Visible' property as false.");

                // Verify InitiallyEnable property.
                FrameworkUnitTestAssertion.Assert(InitiallyVisibleIsFalse.IsEnable, "Fail: Control with text as text as 'Control With Help Message And CSS' is not enabled, even after making its 'Initially Enable' property as true.");

                // Negated check: passes only when IsEnable is false for this control.
                FrameworkUnitTestAssertion.Assert(!InitiallyEnableFalse.IsEnable, "Fail: Control is enabled, even after making its 'Initially Enable' property as false.");

                // Verify Navigation using clicking on the control.
                NavigationTrue.Click();
                // Waits for the spinner after the click, so the URL below reflects the navigation.
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(10));

                FrameworkUnitTestAssertion.Assert(NavigationTrue.IsURLMatched(homePage.GetCurrentURL(), NAVIGATION_FOLDER_ID),
                    $"Fail: Navigation not done to the folder when clicking on the control. Expected Url should have folder id as: 'b9c80a73-ef19-11e9-9ca1-902b34b3f4ae', Getting Url as: '{homePage.GetCurrentURL()}'.");

                // Verify Open External New window feature.
                homePage = new HomePage(driver, FOLDER_ID, "Button");
                // Reloads the button page, because the click above navigated away from it.
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(10));

                OpenExternalNewWindow = homePage.GetComponentByID<NavigateButton>("7d6f181c-fa5f-4a56-8007-bc43275eb1dc");
                OpenExternalNewWindow.ButtonType = ButtonType.Button;
                // This click is expected to open a second window, which the next line switches to.
                OpenExternalNewWindow.Click();

                // newWindowPage is kept in a variable because this test closes it afterwards and
                // later reuses the variable for a new tab.
                var newWindowPage = OpenExternalNewWindow.SwitchToNextWindow();

                FrameworkUnitTestAssertion.Assert(newWindowPage.GetCurrentURL().Contains(NAVIGATION_FOLDER_ID),
                    $"Navigation not done to the folder on new window when clicking on the control. Expected Url should have folder id as: 'b9c80a73-ef19-11e9-9ca1-902b34b3f4ae', Getting Url as: '{newWindowPage.GetCurrentURL()}'");

                // Close the new window opened to for Open External New Window feature and switch back to the main window
                newWindowPage.Close();
                // SwitchBack is called on the wrapper that made the switch, after Close. This
                // leaves the driver on the original window before the next HomePage is built on
                // it.
                OpenExternalNewWindow.SwitchBack();

                // Verify Navigation opening URL in the new window
                homePage = new HomePage(driver, FOLDER_ID, "Button");
                // Waits without an explicit timeout, unlike the ten-second waits earlier in this
                // test.
                homePage.WaitForPortalSpinner();

                // Fifth control, looked up only in this test. Its click is checked by reading the
                // resulting URL's parameters rather than with IsURLMatched.
                var NavigationNewWindow = homePage.GetComponentByID<NavigateButton>("0ef442d3-77c2-496a-802f-4c2ccb9da888");
                NavigationNewWindow.ButtonType = ButtonType.Button;

                // Checked before the click, so an absent control is reported by this assertion's
                // message.
                FrameworkUnitTestAssertion.Assert(NavigationNewWindow.IsLoaded, "Fail: NavigateButton control is not loaded on the page.");

                // No window switch follows this click. The URL below is read from the driver's
                // current window.
                NavigationNewWindow.Click();

                // Verify url details 
                homePage = new HomePage(driver);
                // This HomePage is built from the driver alone, with no folder or page string, and
                // is used only to wait and to read the URL the click produced.
                homePage.WaitForPortalSpinner();

                // GetUrlParameterValue reads single query values from the URL. The parameter names
                // are passed as 'pageName' and 'FolderId', exactly as written.
                String pageName = WebTestsHelper.GetUrlParameterValue(homePage.GetCurrentURL(), "pageName");
                String folderId = WebTestsHelper.GetUrlParameterValue(homePage.GetCurrentURL(), "FolderId");
                // String == compares values. The expected folder is FOLDER_ID, the folder the test
                // started in, not NAVIGATION_FOLDER_ID, so the destination must be a page inside
                // the starting folder.
                FrameworkUnitTestAssertion.Assert(folderId == FOLDER_ID,
                   $"Fail: Navigation not done to the folder when clicking on the control. Expected URL should have folder id as: 'b9c80a67-ef19-11e9-9ca1-902b34b3f4ae', Getting URL as: '{homePage.GetCurrentURL()}'.");
                // The URL's page name must be exactly 'Link', while the navigation bar below must
                // show 'LINK'. The two checks read different sources and expect different case.
                FrameworkUnitTestAssertion.Assert(pageName == "Link",
                    $"Fail: Navigation not done to the page when clicking on the control. Expected URL should have page name as: 'Link', Getting URL as: '{homePage.GetCurrentURL()}'.");
                // ActivePage is read from this HomePage's top bar navigation bar and compared with
                // the upper-case 'LINK'.
                FrameworkUnitTestAssertion.Assert(homePage.TopBar.NavigationBar.ActivePage == "LINK", $"Fail: Navigation not done to the page when clicking on the control. Expected active page:LINK, Actual active page:{homePage.TopBar.NavigationBar.ActivePage}");

                //Verify Navigation Opening URL in the new tab
                homePage = new HomePage(driver, FOLDER_ID, "Button");
                // Waits with WaitUntilSpinnerGone, not the WaitForPortalSpinner used elsewhere in
                // this test.
                homePage.WaitUntilSpinnerGone();

                // Sixth control, used only in this test. Its click is expected to open a new tab,
                // which SwitchToNextWindow then moves to.
                var OpenURL = homePage.GetComponentByID<NavigateButton>("32346c2b-6fab-4ec5-b2a1-f8b630149ffd");
                OpenURL.ButtonType = ButtonType.Button;

                OpenURL.Click();

                // Reuses newWindowPage for the tab opened by OpenURL, since the first new window
                // was closed earlier.
                newWindowPage = OpenURL.SwitchToNextWindow();
                // Both parameters are read from the new tab's URL. The expected values match those
                // for the same-window control above.
                pageName = WebTestsHelper.GetUrlParameterValue(newWindowPage.GetCurrentURL(), "pageName");
                folderId = WebTestsHelper.GetUrlParameterValue(newWindowPage.GetCurrentURL(), "FolderId");

                FrameworkUnitTestAssertion.Assert(folderId == FOLDER_ID,
                    $"Fail: Navigation not done in new window to the folder when clicking on the control. Expected URL should have folder id as: 'b9c80a67-ef19-11e9-9ca1-902b34b3f4ae', Getting URL as: '{newWindowPage.GetCurrentURL()}'.");
                // As above, the page name must be exactly 'Link' for the assertion to pass.
                FrameworkUnitTestAssertion.Assert(pageName == "Link",
                    $"Fail: Navigation not done in new window to the page when clicking on the control. Expected URL should have page name as: 'Link', Getting URL as: '{newWindowPage.GetCurrentURL()}'.");
            }
            );
        }

        /// <summary>
        /// Verify navigation happens to the given folder and page
        /// when Control is given Button Type as Secondary Action Button.
        /// </summary>
        [Test]
        public void ControlAsSecondaryActionButton()
        {
            // Same steps and expectations as ControlAsLink, including the mixed-case button text,
            // with the page string and every ButtonType set to SecondaryActionButton.
            WebTestRunner.RunTest(delegate (RemoteWebDriver driver)
            {
                var homePage = new HomePage(driver, FOLDER_ID, "SecondaryActionButton");
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(10));

                var InitiallyVisibleIsFalse = homePage.GetComponentByID<NavigateButton>("03749e46-e3b4-4f88-8a04-0311a385e79a");
                // Every wrapper in this test is given ButtonType.SecondaryActionButton before use.
                InitiallyVisibleIsFalse.ButtonType = ButtonType.SecondaryActionButton;

                var InitiallyVisibleTrueNavigateTrue = homePage.GetComponentByID<NavigateButton>("cdba8d71-e3a8-4e7d-92b0-742c7d88234c");
                InitiallyVisibleTrueNavigateTrue.ButtonType = ButtonType.SecondaryActionButton;

                var InitiallyEnableFalse = homePage.GetComponentByID<NavigateButton>("8d46df1f-2a23-4d05-90ab-edb4e73c1554");
                InitiallyEnableFalse.ButtonType = ButtonType.SecondaryActionButton;

                var NavigationTrue = homePage.GetComponentByID<NavigateButton>("5e22f5eb-3937-4f89-a7f1-a19b42e5bb0b");
                NavigationTrue.ButtonType = ButtonType.SecondaryActionButton;

                var OpenExternalNewWindow = homePage.GetComponentByID<NavigateButton>("7d6f181c-fa5f-4a56-8007-bc43275eb1dc");
                OpenExternalNewWindow.ButtonType = ButtonType.SecondaryActionButton;

                // Verify HelpMessage property.
                FrameworkUnitTestAssertion.Assert(InitiallyVisibleIsFalse.HelpMessage == WebTestConstants.HelpMessage,
                    $"Fail: Help message does not matched. Expected '{WebTestConstants.HelpMessage}' and actual is '{InitiallyVisibleIsFalse.HelpMessage}'");

                // Verify Text displayed on the control.
                FrameworkUnitTestAssertion.Assert(InitiallyVisibleIsFalse.Text.Equals("Control With Help Message And CSS")
                    , $"Fail: Given button text is not displayed. Expected: 'Control With Help Message And CSS', but getting '{InitiallyVisibleIsFalse.Text}'");

                // Verify CSS on the control.
                InitiallyVisibleIsFalse.AssertCssStyle("border-color", "rgba(255, 0, 0, 255)", "Fail: Expected border-color is not applied on the control");
                InitiallyVisibleIsFalse.AssertCssStyle("border-width", "2px", "Fail: Expected border-width is not applied on the control");
                InitiallyVisibleIsFalse.AssertCssStyle("background-color", "rgba(250, 235, 215, 1)", "Fail: Expected backgroud color is not applied on the control");
                InitiallyVisibleIsFalse.AssertCssStyle("font-family", "serif", "Fail: Expected font-family is not applied on the control");
                InitiallyVisibleIsFalse.AssertCssStyle("font-size", "14px", "Fail: Expected font-size is not applied on the control");
                InitiallyVisibleIsFalse.AssertCssStyle("color", "rgba(0, 0, 255, 1)", "Fail: Expected font color is not applied on the control");

                // Verify InitiallyVisible Property.
                FrameworkUnitTestAssertion.Assert(InitiallyVisibleIsFalse.IsVisible,
                   "Fail: Control with button text as 'Control With Help Message And CSS' is not visible, even after making its 'Initially Visible' property as true.");

                // Negated check: passes only when IsVisible is false for this control.
                FrameworkUnitTestAssertion.Assert(!InitiallyVisibleTrueNavigateTrue.IsVisible, "Fail: Control is visible, even after making its 'Initially Visible' property as false.");

                // Verify InitiallyEnable property.
                FrameworkUnitTestAssertion.Assert(InitiallyVisibleIsFalse.IsEnable, "Fail: Control with text as text as 'Control With Help Message And CSS' is not enabled, even after making its 'Initially Enable' property as true.");

                // Negated check: passes only when IsEnable is false for this control.
                FrameworkUnitTestAssertion.Assert(!InitiallyEnableFalse.IsEnable, "Fail: Control is enabled, even after making its 'Initially Enable' property as false.");

                // Verify Navigation using clicking on the control.
                NavigationTrue.Click();
                // Waits for the spinner after the click, so the URL below reflects the navigation.
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(10));

                FrameworkUnitTestAssertion.Assert(NavigationTrue.IsURLMatched(homePage.GetCurrentURL(), NAVIGATION_FOLDER_ID),
                    $"Fail: Navigation not done to the folder when clicking on the control. Expected Url should have folder id as: 'b9c80a73-ef19-11e9-9ca1-902b34b3f4ae', Getting Url as: '{homePage.GetCurrentURL()}'.");

                // Verify Open External New window feature.
                homePage = new HomePage(driver, FOLDER_ID, "SecondaryActionButton");
                // Reloads the secondary-action page, because the click above navigated away from
                // it.
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(10));

                OpenExternalNewWindow = homePage.GetComponentByID<NavigateButton>("7d6f181c-fa5f-4a56-8007-bc43275eb1dc");
                // ButtonType is set again on the freshly fetched wrapper before it is clicked.
                OpenExternalNewWindow.ButtonType = ButtonType.SecondaryActionButton;
                OpenExternalNewWindow.Click();

                // Switches to the window opened by the click. The following substring check reads
                // its URL.
                var newWindowPage = OpenExternalNewWindow.SwitchToNextWindow();

                FrameworkUnitTestAssertion.Assert(newWindowPage.GetCurrentURL().Contains(NAVIGATION_FOLDER_ID),
                    $"Navigation not done to the folder on new window when clicking on the control. Expected Url should have folder id as: 'b9c80a73-ef19-11e9-9ca1-902b34b3f4ae', Getting Url as: '{newWindowPage.GetCurrentURL()}'");
            }
            );
        }
    }
}
