/*
 * Drives a browser through two pages of the portal to check the refresh-page control in each of
 * its display types: plain button, link, image, primary action button and secondary action button.
 * Each test opens a page, waits for the portal spinner, fetches parts by fixed component IDs and
 * sets the ButtonType on each wrapper before using it. BasicPropertyTest checks text, image,
 * visibility, enabled state and help message, then changes a text box and clicks each refresh part
 * in turn, expecting the box to return to its static text. DisplayAttributeTest only reads CSS
 * styles and alignment and clicks nothing.
 */
using JaltaTec.UnitTests.Web.PageModels;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests.Web.PageModels.PageControls;
using JaltaTec.UnitTests.Web.PageModels.PageControls.Flows;
using JaltaTec.UnitTests.Web.PageModels.PageControls.Navigation;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using Welnotec.Components;
using System;
using TorveNor.Design.Properties;
using SilverTextBox = JaltaTec.UnitTests.Web.PageModels.Controls.SilverTextBox;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Page_Controls.Navigation
{
    /// <summary>
    /// Registers the fixture under the "Page Controls" / "Page Navigation Controls" category pair,
    /// so it runs with the other navigation control tests.
    /// </summary>
    [TestFixture]
    [FrameworkUnitTestCategory("Page Controls", "Page Navigation Controls")]
    
    public class RefreshPagePartTest : BaseUnitTest
    {
        /// <summary>
        /// Folder ID shared by both tests; each test picks its own page inside this folder by
        /// passing a different page name to HomePage.
        /// </summary>
        const string FolderID = "3347c0c1-c230-11e8-b124-e0d55e9239a6";

        [Test]
        public void BasicPropertyTest()
        {
            // The page name, together with FolderID, selects the page opened by this test, whose
            // parts are then looked up by the fixed IDs below.
            string pageName = "BasicPropertyTestPage";
            // All browser work runs inside the callback handed to WebTestRunner.RunTest, which
            // supplies the driver used to build the page object.
            WebTestRunner.RunTest(driver =>
            {
                HomePage homePage = new HomePage(driver, FolderID, pageName);
                // The page is not queried until the portal spinner has been waited on, with five
                // seconds passed as the wait time; the same wait follows every refresh click
                // below.
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
                // Each refresh part is fetched by its component ID and then given the ButtonType
                // that matches how it is set up on the page, so the wrapper treats it as that kind
                // of control.
                RefreshPagePart refreshPageAsButton = homePage.GetComponentByID<RefreshPagePart>("f6938209-93f4-49df-be39-86ef2d06456a");
                refreshPageAsButton.ButtonType = ButtonType.Button;
                RefreshPagePart refreshPageAsLink = homePage.GetComponentByID<RefreshPagePart>("28f6b5d0-83d1-45ce-8f37-272a88a37c53");
                refreshPageAsLink.ButtonType = ButtonType.Link;
                RefreshPagePart refreshPageAsImageButton = homePage.GetComponentByID<RefreshPagePart>("c4508520-2668-499e-8aba-6eb8b5db90b1");
                refreshPageAsImageButton.ButtonType = ButtonType.Image;
                RefreshPagePart refreshPageAsPrimaryActionButton = homePage.GetComponentByID<RefreshPagePart>("54656e44-6a54-40f2-93e0-b1c639dbe237");
                refreshPageAsPrimaryActionButton.ButtonType = ButtonType.PrimaryActionButton;
                RefreshPagePart refreshPageAsSecondaryActionButton = homePage.GetComponentByID<RefreshPagePart>("2d39ec50-879e-4062-ab22-f9e2ec9dbe29");
                refreshPageAsSecondaryActionButton.ButtonType = ButtonType.SecondaryActionButton;
                // This part is looked up only to read IsEnable later; it is set up as a plain
                // button like refreshPageAsButton.
                RefreshPagePart InitiallyDisabledRefreshPage = homePage.GetComponentByID<RefreshPagePart>("4b369eff-0a19-4ad8-95f8-aaf9adad8e71");
                InitiallyDisabledRefreshPage.ButtonType = ButtonType.Button;
                // No ButtonType is set here because this part is used only for its IsVisible
                // check.
                RefreshPagePart InitiallyHiddenRefreshPage = homePage.GetComponentByID<RefreshPagePart>("6b66b779-ddac-467e-88d0-112dda14612d");
                FlowRunSilverPart FlowRunSilverPart2 = homePage.GetComponentByID<FlowRunSilverPart>("63c4ded2-a2d0-4e0c-8a8a-b9277c1b0562");
                // The text box whose contents show whether a refresh really happened: typed text
                // should be replaced by the page's static text after each click.
                SilverTextBox textInput = homePage.GetComponentByID<SilverTextBox>("960a6042-5247-406b-b713-f47f04bcbbb3");

                // In the C# literal, \" and \\ each produce a single character, so the expected
                // text holds real quote and backslash characters as well as the other punctuation.
                string msgButton = "Refresh Page As Button with Help Message \"`~!@#$%^&*(\")_+=-`{12}][\\|;:/?.'>,</*-+.~!@#$%^&*(\")_+=-`{0O}][\\|;:/?.'>,</*-+.";
                // Button and link texts are compared with plain Equals, which is ordinal and
                // case-sensitive, so every character and its case must match.
                FrameworkUnitTestAssertion.Assert(refreshPageAsButton.Text.Equals(msgButton),$"Fail:Given button text with special character is not displayed on refreshPageAsButton. expected: {msgButton}, but getting '{refreshPageAsButton.Text}'");
                
                msgButton = "Refresh Page As Link \"`~!@#$%^&*(\")_+=-`{12}][\\|;:/?.'>,</*-+.~!@#$%^&*(\")_+=-`{0O}][\\|;:/?.'>,</*-+.";
                FrameworkUnitTestAssertion.Assert(refreshPageAsLink.Text.Equals(msgButton), $"Fail:Given button text with special character is not displayed on refreshPageAsLink. expected: {msgButton}, but getting '{refreshPageAsLink.Text}'");
                
                msgButton = "Refresh Page As Primary Action Button \"`~!@#$%^&*(\")_+=-`{12}][\\|;:/?.'>,</*-+.~!@#$%^&*(\")_+=-`{0O}][\\|;:/?.'>,</*-+.";
                // The primary and secondary action buttons are compared with OrdinalIgnoreCase, so
                // a change in letter case alone does not fail these two checks.
                FrameworkUnitTestAssertion.Assert(refreshPageAsPrimaryActionButton.Text.Equals(msgButton, StringComparison.OrdinalIgnoreCase), $"Fail:Given button text with special character is not displayed on refreshPageAsPrimaryActionButton. expected: {msgButton}, but getting '{refreshPageAsPrimaryActionButton.Text}'");
                
                msgButton = "Refresh Page As Secondary Action Button \"`~!@#$%^&*(\")_+=-`{12}][\\|;:/?.'>,</*-+.~!@#$%^&*(\")_+=-`{0O}][\\|;:/?.'>,</*-+.";
                FrameworkUnitTestAssertion.Assert(refreshPageAsSecondaryActionButton.Text.Equals(msgButton, StringComparison.OrdinalIgnoreCase), $"Fail:Given button text with special character is not displayed on refreshPageAsSecondaryActionButton. expected: {msgButton}, but getting '{refreshPageAsSecondaryActionButton.Text}'");

                // The expected image path is passed to HasImage exactly as written; the assertion
                // fails if the image button does not report an image for this path.
                String image = "Action/LoadImageControlImage/?id=c45085202668499e8aba6eb8b5db90b1refresh_54_54_7030A0png";
                FrameworkUnitTestAssertion.Assert(refreshPageAsImageButton.HasImage(image), "Fail:Given image is not displayed on refreshPageAsImageButton.");

                // Checks the image's centring on the image button; the argument is passed to the
                // helper as given.
                refreshPageAsImageButton.AssertImageAlignedToCenter(3);

                // Visibility and enabled state are each checked once true and once false, using a
                // different part for each case, so a part that always reports the same value
                // cannot pass both checks.
                FrameworkUnitTestAssertion.Assert(refreshPageAsButton.IsVisible, "Fail: refreshPageAsButton is not visible, even after making its 'Initially Visible' property as true.");
                FrameworkUnitTestAssertion.Assert(!InitiallyHiddenRefreshPage.IsVisible, "Fail: InitiallyHiddenRefreshPage is visible, even after making its 'Initially Visible' property as false.");
                FrameworkUnitTestAssertion.Assert(refreshPageAsLink.IsEnable, "Fail: refreshPageAsLink is not enable, even after making its 'Initially Enable' property as true.");
                FrameworkUnitTestAssertion.Assert(!InitiallyDisabledRefreshPage.IsEnable, "Fail: InitiallyDisabledRefreshPage is enable, even after making its 'Initially Enable' property as false.");
                // The help message is compared with == against the shared constant, which for
                // strings is an ordinal, case-sensitive match.
                FrameworkUnitTestAssertion.Assert(refreshPageAsButton.HelpMessage == WebTestConstants.HelpMessage, $"Fail: Help message does not matched on refreshPageAsButton. Expected '{WebTestConstants.HelpMessage}' and actual is '{refreshPageAsButton.HelpMessage}'");
                                
                // Sets up the first cycle: confirm the static text on load, type new text and
                // confirm it took, so the coming refresh has something to undo.
                textInput.AssertUntilTextMatch("Static Input", "Fail: Static text inside TextBox is not matching on default load. ");
                textInput.Text = "New Text";
                textInput.AssertUntilTextMatch("New Text", "Fail: Text inside TextBox is not matching when giving it new text. ");
                // The button is clicked through the wrapper fetched at the start, since no refresh
                // has happened before this point.
                refreshPageAsButton.Click();
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
                // Seeing "Static Input" again after the click and spinner wait shows the page part
                // was reloaded and the typed text discarded.
                textInput.AssertUntilTextMatch("Static Input", "Fail: Static text inside TextBox is not matching after refreshing page by clicking on refreshPageAsButton. ");
                // New text is typed again before each following click, so every refresh type is
                // checked on its own against changed content.
                textInput.Text = "New Text";
                textInput.AssertUntilTextMatch("New Text", "Fail: Text inside TextBox is not matching when giving it new text. ");


                // After a refresh the link is looked up again by ID instead of reusing the object
                // obtained before the reload, and its ButtonType is set again on the new object.
                refreshPageAsLink = homePage.GetComponentByID<RefreshPagePart>("28f6b5d0-83d1-45ce-8f37-272a88a37c53");
                refreshPageAsLink.ButtonType = ButtonType.Link;
                refreshPageAsLink.Click();
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
                textInput.AssertUntilTextMatch("Static Input", "Fail: Static text inside TextBox is not matching after refreshing page by clicking on refreshPageAsLink. ");
                textInput.Text = "New Text";
                textInput.AssertUntilTextMatch("New Text", "Fail: Text inside TextBox is not matching when giving it new text. ");

                // Same cycle for the image button: fetch again, set the type, click, wait, expect
                // the static text, then change the text for the next part.
                refreshPageAsImageButton = homePage.GetComponentByID<RefreshPagePart>("c4508520-2668-499e-8aba-6eb8b5db90b1");
                refreshPageAsImageButton.ButtonType = ButtonType.Image;
                refreshPageAsImageButton.Click();
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
                textInput.AssertUntilTextMatch("Static Input", "Fail: Static text inside TextBox is not matching after refreshing page by clicking on refreshPageAsImageButton. ");

                textInput.Text = "New Text";
                textInput.AssertUntilTextMatch("New Text", "Fail: Text inside TextBox is not matching when giving it new text. ");

                // Same cycle for the primary action button, fetched again after the previous
                // refresh.
                refreshPageAsPrimaryActionButton = homePage.GetComponentByID<RefreshPagePart>("54656e44-6a54-40f2-93e0-b1c639dbe237");
                refreshPageAsPrimaryActionButton.ButtonType = ButtonType.PrimaryActionButton;
                refreshPageAsPrimaryActionButton.Click();
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
                textInput.AssertUntilTextMatch("Static Input", "Fail: Static text inside TextBox is not matching after refreshing page by clicking on refreshPageAsPrimaryActionButton. ");

                textInput.Text = "New Text";
                textInput.AssertUntilTextMatch("New Text", "Fail: Text inside TextBox is not matching when giving it new text. ");

                // The secondary action button is the last part clicked; the test ends on the
                // static-text check, with no new text typed afterwards.
                refreshPageAsSecondaryActionButton = homePage.GetComponentByID<RefreshPagePart>("2d39ec50-879e-4062-ab22-f9e2ec9dbe29");
                refreshPageAsSecondaryActionButton.ButtonType = ButtonType.SecondaryActionButton;
                refreshPageAsSecondaryActionButton.Click();
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
                textInput.AssertUntilTextMatch("Static Input", "Fail: Static text inside TextBox is not matching after refreshing page by clicking on refreshPageAsSecondaryActionButton. ");
            });
        }

        [Test]
        public void DisplayAttributeTest()
        {
            // A separate page in the same folder, set up with style and alignment settings; this
            // test only reads those settings and never clicks.
            string pageName = "DisplayAttributeTestPage";
            WebTestRunner.RunTest(driver =>
            {
                HomePage homePage = new HomePage(driver, FolderID, pageName);
                homePage.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
                RefreshPagePart refreshPageAsButton = homePage.GetComponentByID<RefreshPagePart>("115b277e-36f1-4b3b-a3cb-7e574c55a980");
                refreshPageAsButton.ButtonType = ButtonType.Button;
                RefreshPagePart refreshPageAsLink = homePage.GetComponentByID<RefreshPagePart>("21cbcf5e-9bfd-40c6-8a52-b11bc5bf75b7");
                refreshPageAsLink.ButtonType = ButtonType.Link;
                // This is the same component ID as the image button in BasicPropertyTest, looked
                // up here on the other page.
                RefreshPagePart refreshPageAsImageButton = homePage.GetComponentByID<RefreshPagePart>("c4508520-2668-499e-8aba-6eb8b5db90b1");
                refreshPageAsImageButton.ButtonType = ButtonType.Image;
                RefreshPagePart refreshPageAsPrimaryActionButton = homePage.GetComponentByID<RefreshPagePart>("38c852f0-11f1-4f52-98de-5d9159578f02");
                refreshPageAsPrimaryActionButton.ButtonType = ButtonType.PrimaryActionButton;
                RefreshPagePart refreshPageAsSecondaryActionButton = homePage.GetComponentByID<RefreshPagePart>("5ed54f76-b396-478a-8ebf-240493cc3c0c");
                refreshPageAsSecondaryActionButton.ButtonType = ButtonType.SecondaryActionButton;
                // Three parts set up as links are used only for the alignment checks at the end,
                // one per horizontal alignment.
                RefreshPagePart refreshPageLeftAlignment = homePage.GetComponentByID<RefreshPagePart>("84946fe7-fce3-4d01-8bd4-73f1a2e744d8");
                refreshPageLeftAlignment.ButtonType = ButtonType.Link;
                RefreshPagePart refreshPageRightAlignment = homePage.GetComponentByID<RefreshPagePart>("97eb25f3-009d-4e15-ab57-d35d97849320");
                refreshPageRightAlignment.ButtonType = ButtonType.Link;
                RefreshPagePart refreshPageCenterAlignment = homePage.GetComponentByID<RefreshPagePart>("12c8d857-fb7e-4ac4-863a-99a7d60419ce");
                refreshPageCenterAlignment.ButtonType = ButtonType.Link;

                //Assert about style for refreshPageAsButton
                refreshPageAsButton.AssertCssStyle("color", "rgba(255, 0, 0, 1)", "Fail: Expected color is not applied on font of refreshPageAsButton");
                // Colours are expected in rgba form, so a yellow background is written rgba(255,
                // 255, 0, 1); each call names one CSS property, the expected value and its own
                // failure message.
                refreshPageAsButton.AssertCssStyle("background-color", "rgba(255, 255, 0, 1)", "Fail: Expected background-color is not applied on refreshPageAsButton");
                refreshPageAsButton.AssertCssStyle("border-color", "rgba(0, 128, 0, 255)", "Fail: Expected border-color is not applied on refreshPageAsButton");
                refreshPageAsButton.AssertCssStyle("border-style", "solid", "Fail: Expected border-style is not applied on refreshPageAsButton");
                refreshPageAsButton.AssertCssStyle("border-width", "2px", "Fail: Expected border-width is not applied on refreshPageAsButton");

                //Assert about style for refreshPageAsLink
                refreshPageAsLink.AssertCssStyle("color", "rgba(255, 0, 0, 1)", "Fail: Expected color is not applied on font of refreshPageAsLink");
                // The link is expected to keep a white background while its text colour, font
                // family and size are checked, unlike the yellow background of the plain button.
                refreshPageAsLink.AssertCssStyle("background-color", "rgba(255, 255, 255, 1)", "Fail: Expected background-color is not applied on refreshPageAsLink");
                refreshPageAsLink.AssertCssStyle("font-family", "chiller", "Fail: Expected font-family is not applied on refreshPageAsLink");
                refreshPageAsLink.AssertCssStyle("font-size", "14px", "Fail: Expected font-size is not applied on refreshPageAsLink");

                //Assert about style for refreshPageAsImageButton
                refreshPageAsImageButton.AssertCssStyle("border-color", "rgba(255, 0, 0, 255)", "Fail: Expected border-color is not applied on refreshPageAsImageButton");
                refreshPageAsImageButton.AssertCssStyle("border-style", "solid", "Fail: Expected border-style is not applied on refreshPageAsImageButton");
                refreshPageAsImageButton.AssertCssStyle("border-width", "2px", "Fail: Expected border-width is not applied on refreshPageAsImageButton");
                refreshPageAsImageButton.AssertCssStyle("background-color", "rgba(250, 235, 215, 1)", "Fail: Expected background-color is not applied on refreshPageAsImageButton");

                //Assert about style for refreshPageAsPrimaryActionButton
                refreshPageAsPrimaryActionButton.AssertCssStyle("color", "rgba(0, 0, 255, 1)", "Fail: Expected color is not applied on font of refreshPageAsPrimaryActionButton");
                // Only text colour and background are checked for the primary action button; its
                // border is not read.
                refreshPageAsPrimaryActionButton.AssertCssStyle("background-color", "rgba(255, 255, 0, 1)", "Fail: Expected background-color is not applied on refreshPageAsPrimaryActionButton");

                //Assert about style for refreshPageAsSecondaryActionButton
                refreshPageAsSecondaryActionButton.AssertCssStyle("border-color", "rgba(255, 0, 0, 255)", "Fail: Expected border-color is not applied on refreshPageAsSecondaryActionButton");
                refreshPageAsSecondaryActionButton.AssertCssStyle("border-style", "solid", "Fail: Expected border-style is not applied on refreshPageAsSecondaryActionButton");
                refreshPageAsSecondaryActionButton.AssertCssStyle("border-width", "2px", "Fail: Expected border-width is not applied on refreshPageAsSecondaryActionButton");
                refreshPageAsSecondaryActionButton.AssertCssStyle("background-color", "rgba(122, 237, 199, 1)", "Fail: Expected background-color is not applied on refreshPageAsSecondaryActionButton");
                
                //Assert About HorizontalAlignment
                refreshPageLeftAlignment.AssertHorizontalAlignmet(LabelAlignment.Left);
                // Each alignment part covers a different horizontal value, so Left, Right and
                // Center are each checked once.
                refreshPageRightAlignment.AssertHorizontalAlignmet(LabelAlignment.Right);
                refreshPageCenterAlignment.AssertHorizontalAlignmet(LabelAlignment.Center);

                //Assert About VerticalAlignment            
                refreshPageLeftAlignment.AssertVerticalAlignmet(LabelVerticalAlignment.Bottom);
                // Vertical values are spread over the same three parts: left is Bottom, right is
                // Middle and center is Top, so each vertical value is also checked once.
                refreshPageRightAlignment.AssertVerticalAlignmet(LabelVerticalAlignment.Middle);
                refreshPageCenterAlignment.AssertVerticalAlignmet(LabelVerticalAlignment.Top);

            });
        }
    }
}
