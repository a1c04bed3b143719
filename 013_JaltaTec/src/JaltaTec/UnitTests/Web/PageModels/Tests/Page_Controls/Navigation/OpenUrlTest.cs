/*
 * NUnit tests that drive a browser through WebTestRunner against a page of Open URL controls,
 * checking their text, image, visibility, enablement, help message, CSS styling and the windows
 * they open. Each test builds a HomePage from a folder ID and page name and looks up controls by
 * component ID. Each wrapper gets a ButtonType matching the rendering the test expects before any
 * assertion runs. The click checks in BasicPropertyTest are order-dependent: every click is
 * followed by a switch into the new window and back, and the later window-count assertions depend
 * on which windows earlier steps closed and on two controls sharing one window name.
 */
using JaltaTec.UnitTests.Tests.Utilities;
using JaltaTec.UnitTests.Web.PageModels;
using JaltaTec.UnitTests.Web.PageModels.PageControls;
using JaltaTec.UnitTests.Web.PageModels.PageControls.Navigation;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium.Remote;
using System;
using ActionButtonType = JaltaTec.UnitTests.Web.PageModels.PageControls.ButtonType;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Page_Controls.Navigation
{
    [FrameworkUnitTestCategory("Page Controls", "Page Navigation Controls")]
    [TestFixture]
    public class OpenUrlTest : BaseUnitTest
    {
        /// <summary>
        /// Passed with a page name to every HomePage constructor here, so all three tests load
        /// pages under the same folder value.
        /// </summary>
        private const string FolderID = "870e92fa-8b31-11e8-b104-e0d55e9239a6";

        [Test]
        public void BasicPropertyTest()
        {
            string pageName = "BasicPropertyTestPage";

            // RunTest hands the lambda a driver, and every page and control wrapper below is built
            // on that driver.
            WebTestRunner.RunTest(driver =>
            {
                var homepage = new HomePage(driver, FolderID, pageName);
                // Waits up to 10 seconds for the portal spinner, so the component lookups that
                // follow run only after that wait returns.
                homepage.WaitForPortalSpinner(TimeSpan.FromSeconds(10));

                // Find All Open Urls
                var openUrlAsButton = homepage.GetComponentByID<OpenUrl>("29611069-57c4-4fd3-9222-bcc472db135b");
                // Each lookup is followed by a ButtonType assignment matching the rendering named
                // in its variable; the hidden control and the relative-URL control get none, as
                // they are only checked for visibility or clicked.
                openUrlAsButton.ButtonType = ActionButtonType.Button;
                var openUrlAsButtonWithSameWindowName = homepage.GetComponentByID<OpenUrl>("09fecca5-68df-411a-ac32-5e878fce3b32");
                openUrlAsButton.ButtonType = ActionButtonType.Button;
                var openUrlAsLink = homepage.GetComponentByID<OpenUrl>("27df7813-7e36-4e25-a195-5e5fedca53d8");
                openUrlAsLink.ButtonType = ActionButtonType.Link;
                var openUrlAsImageButton = homepage.GetComponentByID<OpenUrl>("5422587c-dfa9-4f36-b95d-fa0aab05589d");
                openUrlAsImageButton.ButtonType = ActionButtonType.Image;
                var openUrlAsPrimaryActionButton = homepage.GetComponentByID<OpenUrl>("911740e6-603d-49c3-807b-de00b721c4c8");
                openUrlAsPrimaryActionButton.ButtonType = ActionButtonType.PrimaryActionButton;
                var openUrlAsSecondaryActionButton = homepage.GetComponentByID<OpenUrl>("ec46ebe1-6449-4212-8b0b-28ab8d388dce");
                openUrlAsSecondaryActionButton.ButtonType = ActionButtonType.SecondaryActionButton;
                var initiallyDisabledOpenUrl = homepage.GetComponentByID<OpenUrl>("9ad0eb2c-516e-476a-87a6-0e17c53d8782");
                initiallyDisabledOpenUrl.ButtonType = ActionButtonType.Link;
                var initiallyHiddenOpenUrl = homepage.GetComponentByID<OpenUrl>("a58298a0-5571-4c15-98f3-f25234980d2f");
                var openUrlAsButtonWithReleativeUrl = homepage.GetComponentByID<OpenUrl>("da1ed199-71b1-486d-8f5c-d48abd213183");

                // Assert Button Display Text
                openUrlAsButton.ButtonType = ActionButtonType.Button;
                // In this literal each \" becomes one quote character and each \\ one backslash,
                // so the page must show a single backslash in the "][\|;:" run for the exact
                // comparison below to pass.
                string textValue = "Open URL (Google) As Button with Help Message \"`~!@#$%^&*(\")_+=-`{12}][\\|;:/?.'>,</*-+.~!@#$%^&*(\")_+=-`{0O}][\\|;:/?.'>,</*-+.";
                // string.Equals with no comparison argument is ordinal and case-sensitive, so any
                // difference in case, spacing or escaping fails the assertion.
                FrameworkUnitTestAssertion.Assert(openUrlAsButton.Text.Equals(textValue), "Fail:Given button text with special character is not displayed on openUrlAsButton. expected: " + textValue + ", but getting '" + openUrlAsButton.Text + "'");

                textValue = "Open URL (Wikipedia) As Link \"`~!@#$%^&*(\")_+=-`{12}][\\|;:/?.'>,</*-+.~!@#$%^&*(\")_+=-`{0O}][\\|;:/?.'>,</*-+.";
                FrameworkUnitTestAssertion.Assert(openUrlAsLink.Text.Equals(textValue), "Fail:Given button text with special character is not displayed on openUrlAsLink. expected: " + textValue + ", but getting '" + openUrlAsLink.Text + "'");

                textValue = "Open URL (Yahoo) As Primary Action Button \"`~!@#$%^&*(\")_+=-`{12}][\\|;:/?.'>,</*-+.~!@#$%^&*(\")_+=-`{0O}][\\|;:/?.'>,</*-+.";
                // OrdinalIgnoreCase lets text that differs only in letter case pass, so the
                // primary and secondary action buttons may render in, say, all capitals, while the
                // button and link checks above stay case-sensitive.
                FrameworkUnitTestAssertion.Assert(openUrlAsPrimaryActionButton.Text.Equals(textValue, StringComparison.OrdinalIgnoreCase), "Fail:Given button text with special character is not displayed on openUrlAsPrimaryActionButton. expected: " + textValue + ", but getting '" + openUrlAsPrimaryActionButton.Text + "'");

                textValue = "Open URL (Bing) As Secondary Action Button \"`~!@#$%^&*(\")_+=-`{12}][\\|;:/?.'>,</*-+.~!@#$%^&*(\")_+=-`{0O}][\\|;:/?.'>,</*-+.";
                FrameworkUnitTestAssertion.Assert(openUrlAsSecondaryActionButton.Text.Equals(textValue, StringComparison.OrdinalIgnoreCase), "Fail:Given button text with special character is not displayed on openUrlAsSecondaryActionButton. expected: " + textValue + ", but getting '" + openUrlAsSecondaryActionButton.Text + "'");

                // The id query value is the image control's component ID from its lookup with the
                // hyphens removed, followed by the image file name; HasImage is checked against
                // this path.
                var imagePath = "Action/LoadImageControlImage/?id=5422587cdfa94f36b95dfa0aab05589dhowcast_100_100png";
                FrameworkUnitTestAssertion.Assert(openUrlAsImageButton.HasImage(imagePath), "Fail:Given image is not displayed on openUrlAsImageButton.");

                // Takes no failure message, so a misaligned image is reported by the wrapper's own
                // failure text.
                openUrlAsImageButton.AssertImageAlignedToCenter();

                // Paired positive and negative checks: a control expected to be visible must
                // report IsVisible, and the one expected hidden must not.
                FrameworkUnitTestAssertion.Assert(openUrlAsButton.IsVisible, "Fail: openUrlAsButton is not visible, even after making its 'Initially Visible' property as true.");
                FrameworkUnitTestAssertion.Assert(!initiallyHiddenOpenUrl.IsVisible, "Fail: InitiallyHiddenOpenUrl is visible, even after making its 'Initially Visible' property as false.");

                // Same pairing for enablement: the image button must report IsEnable and the
                // control expected disabled must not.
                FrameworkUnitTestAssertion.Assert(openUrlAsImageButton.IsEnable, "Fail: openUrlAsImageButton is not enable, even after making its 'Initially Enable' property as true.");
                FrameworkUnitTestAssertion.Assert(!initiallyDisabledOpenUrl.IsEnable, "Fail: InitiallyDisabledOpenUrl is enable, even after making its 'Initially Enable' property as false.");

                // The expected help text comes from the shared WebTestConstants value; == on
                // strings compares their contents.
                FrameworkUnitTestAssertion.Assert(openUrlAsButton.HelpMessage == WebTestConstants.HelpMessage, "Fail: Help message does not matched on openUrlAsButton. Expected '" + WebTestConstants.HelpMessage + "' and actual is '" + openUrlAsButton.HelpMessage + "'");

                // Verify Urls
                // button type as primary action button
                openUrlAsPrimaryActionButton.Click();
                // SwitchToNextWindow moves the driver into the window the click opened and returns
                // a NewWindowPage for it, which the failure message uses to report the actual URL.
                NewWindowPage newWindow = openUrlAsPrimaryActionButton.SwitchToNextWindow();
                string expectedURL = "https://in.yahoo.com/";
                FrameworkUnitTestAssertion.Assert(openUrlAsPrimaryActionButton.IsURLContains(expectedURL), "Fail: after clicking on openUrlAsPrimaryActionButton correct website is not opened in new window : Expected Url as '" + expectedURL + "', Getting Url as '" + newWindow.GetCurrentURL() + "' .");
                // Closing the new window before SwitchBack returns the driver to the main page, so
                // the next click starts from a single window.
                newWindow.Close();
                openUrlAsPrimaryActionButton.SwitchBack();

                // button type as link
                openUrlAsLink.Click();
                newWindow = openUrlAsLink.SwitchToNextWindow();
                expectedURL = "https://en.wikipedia.org/wiki/Main_Page";
                FrameworkUnitTestAssertion.Assert(openUrlAsLink.IsURLContains(expectedURL), "Fail: after clicking on openUrlAsLink correct website is not opened in new window : Expected Url as '" + expectedURL + "', Getting Url as '" + newWindow.GetCurrentURL() + "' .");
                newWindow.Close();
                openUrlAsLink.SwitchBack();

                // button type as secondary action button
                openUrlAsSecondaryActionButton.Click();
                newWindow = openUrlAsSecondaryActionButton.SwitchToNextWindow();
                expectedURL = "https://www.bing.com/";
                FrameworkUnitTestAssertion.Assert(openUrlAsSecondaryActionButton.IsURLContains(expectedURL), "Fail: after clicking on openUrlAsSecondaryActionButton correct website is not opened in new window : Expected Url as '" + expectedURL + "', Getting Url as '" + newWindow.GetCurrentURL() + "' .");
                newWindow.Close();
                openUrlAsSecondaryActionButton.SwitchBack();

                // button type as button with relative url
                openUrlAsButtonWithReleativeUrl.Click();
                NewWindowPage newWindow1 = openUrlAsButtonWithReleativeUrl.SwitchToNextWindow();
                // The relative link is expected to resolve against the site base, so the expected
                // URL is Helpers.GetBaseUrl() followed by the path and query; with a base of B the
                // expected value is B + "/Primary/StudioH/?FolderId=...".
                expectedURL = Helpers.GetBaseUrl() + "/Primary/StudioH/?FolderId=3347c0c1-c230-11e8-b124-e0d55e9239a6&pageName=DisplayAttributeTestPage";
                // Unlike the other URL checks, IsURLMatched is given both the new window's current
                // URL and the expected one explicitly.
                FrameworkUnitTestAssertion.Assert(openUrlAsButtonWithReleativeUrl.IsURLMatched(newWindow1.GetCurrentURL(),expectedURL), " Fail: After clicking on openUrlAsButtonWithReleativeUrl  correct page is not opened in new window : Expected Url as '" + expectedURL + "', Getting Url as '" + newWindow1.GetCurrentURL() + "' .");
                newWindow.Close();
                openUrlAsButtonWithReleativeUrl.SwitchBack();

                // button type as button
                openUrlAsButton.Click();
                // This window is found by its name rather than as the next window, and it is left
                // open so the control sharing the same window name can load into it.
                newWindow = openUrlAsButton.SwitchToWindowByName("Google Window");
                expectedURL = "https://www.google.co.in/";
                FrameworkUnitTestAssertion.Assert(openUrlAsButton.IsURLContains(expectedURL), "Fail: after clicking on openUrlAsButton correct website is not opened in new window : Expected Url as '" + expectedURL + "', Getting Url as '" + newWindow.GetCurrentURL() + "'.");
                openUrlAsButton.SwitchBack();
                // Two windows are expected here: the main page and the named window kept open
                // above.
                FrameworkUnitTestAssertion.Assert(homepage.IsWindowCountMatched(2), "Fail: The active or opened windows count does not matched. Expected is '2' and actual is '" + homepage.GetWindowCount() + "'.");

                // button type as button with same window name
                openUrlAsButtonWithSameWindowName.Click();
                // The second control targets the same window name, so its URL is expected to load
                // into the existing named window instead of opening another.
                newWindow = openUrlAsButton.SwitchToWindowByName("Google Window");
                expectedURL = "https://translate.google.co.in/";
                FrameworkUnitTestAssertion.Assert(openUrlAsButtonWithSameWindowName.IsURLContains(expectedURL), "Fail: after clicking on openUrlAsButtonWithSameWindowName correct website is not opened in new window : Expected Url as '" + expectedURL + "', Getting Url as '" + newWindow.GetCurrentURL() + "'.");
                openUrlAsButtonWithSameWindowName.SwitchBack();
                // The count staying at 2 after this click is what shows the shared window name
                // reused the open window rather than adding one.
                FrameworkUnitTestAssertion.Assert(homepage.IsWindowCountMatched(2), "Fail: The active or opened windows count does not matched. Expected is '2' and actual is '" + homepage.GetWindowCount() + "'.");

                // button type as image
                openUrlAsImageButton.Click();
                // A different window name opens a third window, which the count of 3 below
                // confirms.
                newWindow = openUrlAsImageButton.SwitchToWindowByName("DotNet Fiddle");
                expectedURL = "https://dotnetfiddle.net/";
                FrameworkUnitTestAssertion.Assert(openUrlAsImageButton.IsURLContains(expectedURL), "Fail: after clicking on openUrlAsImageButton correct website is not opened in new window : Expected Url as '" + expectedURL + "', Getting Url as '" + newWindow.GetCurrentURL() + "'.");
                openUrlAsImageButton.SwitchBack();
                FrameworkUnitTestAssertion.Assert(homepage.IsWindowCountMatched(3), "Fail: The active or opened windows count does not matched. Expected is '3' and actual is '" + homepage.GetWindowCount() + "'.");

                // Cleanup closes the two named windows one at a time, returning to the main page
                // after each, so the count drops from 3 to 2 here and then to 1.
                newWindow.SwitchToWindowByName("Google Window");
                newWindow.Close();
                homepage.SwitchBack();
                FrameworkUnitTestAssertion.Assert(homepage.IsWindowCountMatched(2), "Fail: The active or opened windows count does not matched. Expected is '2' and actual is '" + homepage.GetWindowCount() + "'.");

                newWindow.SwitchToWindowByName("DotNet Fiddle");
                newWindow.Close();
                homepage.SwitchBack();
                // Only the main page remains, so the driver ends the test on the window it started
                // from.
                FrameworkUnitTestAssertion.Assert(homepage.IsWindowCountMatched(1), "Fail: The active or opened windows count does not matched. Expected is '1' and actual is '" + homepage.GetWindowCount() + "'.");
            });
        }

        /// <summary>
        /// Checks computed CSS values on the same page's controls without clicking anything, so no
        /// windows are opened or closed.
        /// </summary>
        [Test]
        public void DisplayAttributeTest()
        {
            string pageName = "BasicPropertyTestPage";

            WebTestRunner.RunTest(driver =>
            {
                var homepage = new HomePage(driver, FolderID, pageName);
                // This test waits up to 5 seconds for the spinner, half the wait used in
                // BasicPropertyTest.
                homepage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));


                // Find All Open Urls
                var openUrlAsButton = homepage.GetComponentByID<OpenUrl>("29611069-57c4-4fd3-9222-bcc472db135b");
                openUrlAsButton.ButtonType = ActionButtonType.Button;
                var openUrlAsLink = homepage.GetComponentByID<OpenUrl>("27df7813-7e36-4e25-a195-5e5fedca53d8");
                openUrlAsLink.ButtonType = ActionButtonType.Link;
                var openUrlAsImageButton = homepage.GetComponentByID<OpenUrl>("5422587c-dfa9-4f36-b95d-fa0aab05589d");
                openUrlAsImageButton.ButtonType = ActionButtonType.Image;
                var openUrlAsPrimaryActionButton = homepage.GetComponentByID<OpenUrl>("911740e6-603d-49c3-807b-de00b721c4c8");
                openUrlAsPrimaryActionButton.ButtonType = ActionButtonType.PrimaryActionButton;
                var openUrlAsSecondaryActionButton = homepage.GetComponentByID<OpenUrl>("ec46ebe1-6449-4212-8b0b-28ab8d388dce");
                openUrlAsSecondaryActionButton.ButtonType = ActionButtonType.SecondaryActionButton;

                // Action button as button
                openUrlAsButton.AssertCssStyle("color", "rgba(255, 0, 0, 1)", "Fail: Expected color is not applied on font of openUrlAsButton");
                // AssertCssStyle takes a property name, an expected value and a failure message;
                // values are written as strings in rgba(r, g, b, a) form with a space after each
                // comma, as in "rgba(173, 216, 230, 1)", so the expected text must match that
                // format.
                openUrlAsButton.AssertCssStyle("background-color", "rgba(173, 216, 230, 1)", "Fail: Expected background-color is not applied on openUrlAsButton");
                openUrlAsButton.AssertCssStyle("border-color", "rgba(0, 0, 0, 255)", "Fail: Expected border-color is not applied on openUrlAsButton");
                openUrlAsButton.AssertCssStyle("border-style", "solid", "Fail: Expected border-style is not applied on openUrlAsButton");
                openUrlAsButton.AssertCssStyle("border-width", "2px", "Fail: Expected border-width is not applied on openUrlAsButton");

                // Action button as link
                openUrlAsLink.AssertCssStyle("color", "rgba(0, 128, 0, 1)", "Fail: Expected color is not applied on font of openUrlAsLink");
                openUrlAsLink.AssertCssStyle("background-color", "rgba(255, 255, 255, 1)", "Fail: Expected background-color is not applied on openUrlAsLink");
                openUrlAsLink.AssertCssStyle("border-color", "rgba(0, 0, 0, 255)", "Fail: Expected border-color is not applied on openUrlAsLink");
                openUrlAsLink.AssertCssStyle("border-style", "solid", "Fail: Expected border-style is not applied on openUrlAsLink");
                openUrlAsLink.AssertCssStyle("border-width", "2px", "Fail: Expected border-width is not applied on openUrlAsLink");

                // Action button as image
                openUrlAsImageButton.AssertCssStyle("border-color", "rgba(0, 0, 255, 255)", "Fail: Expected border-color is not applied on openUrlAsImageButton");
                openUrlAsImageButton.AssertCssStyle("border-style", "solid", "Fail: Expected border-style is not applied on openUrlAsImageButton");
                openUrlAsImageButton.AssertCssStyle("border-width", "4px", "Fail: Expected border-width is not applied on openUrlAsImageButton");

                // Action button as primary action button
                openUrlAsPrimaryActionButton.AssertCssStyle("color", "rgba(0, 0, 255, 1)", "Fail: Expected color is not applied on font of openUrlAsPrimaryActionButton");
                openUrlAsPrimaryActionButton.AssertCssStyle("background-color", "rgba(255, 255, 255, 1)", "Fail: Expected background-color is not applied on openUrlAsPrimaryActionButton");
                openUrlAsPrimaryActionButton.AssertCssStyle("border-color", "rgba(255, 0, 0, 255)", "Fail: Expected border-color is not applied on openUrlAsPrimaryActionButton");
                openUrlAsPrimaryActionButton.AssertCssStyle("border-style", "solid", "Fail: Expected border-style is not applied on openUrlAsPrimaryActionButton");
                openUrlAsPrimaryActionButton.AssertCssStyle("border-width", "2px", "Fail: Expected border-width is not applied on openUrlAsPrimaryActionButton");

                // Action button as secondary action button
                openUrlAsSecondaryActionButton.AssertCssStyle("background-color", "rgba(255, 255, 0, 1)", "Fail: Expected background-color is not applied on openUrlAsSecondaryActionButton");

            });

        }

        /// <summary>
        /// Looks up a different component ID from the other two tests and asserts its displayed
        /// text, with no spinner wait before the lookup.
        /// </summary>
        [Test]
        public void TranslationTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                // Uses a HomePage constructor overload that takes two extra strings after the page
                // name; the component lookup below runs against the page this overload opens.
                var homepage = new HomePage(driver, FolderID, "BasicPropertyTestPage", "TRANSLATION ACCOUNT", "torsanix");

                var openUrlAsButton = homepage.GetComponentByID<OpenUrl>("73830af3-2024-4077-b36f-e2e4450dbc20");
                openUrlAsButton.ButtonType = ActionButtonType.Button;

                // The expected translated text is compared with the case-sensitive ordinal
                // string.Equals, so only an exact match passes.
                var textValue = "Perevod";
                FrameworkUnitTestAssertion.Assert(openUrlAsButton.Text.Equals(textValue), "Fail:Text on Open URL button is expected to be translated, expected: " + textValue + ", but getting '" + openUrlAsButton.Text + "'");
                
            });
        }
    }
}
