/*
 * Selenium browser test that checks how configured properties show up on seven image parts of one
 * portal page. It opens the page, waits up to ten seconds for the portal spinner and looks up each
 * part by ID. Each part carries different settings, and the assertions cover part type, help
 * message, visibility, enabled state and title bar size or hiding. They also cover styles applied
 * from a CSS class, the image source with its centred alignment, and a library, a file and a URL
 * as image sources.
 */
using JaltaTec.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests.Web.PageModels.PageControls;
using JaltaTec.UnitTests.Web.PageModels.PageControls.Data;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;
using System;

namespace JaltaTec.UnitTests.Web.PageModels.Tests.Page_Controls.Data
{
    [FrameworkUnitTestCategory("Page Controls")]
    [TestFixture]
    public class ImagePartTest : BaseUnitTest
    {
        [Test]
        public void BasicPropertyTest()
        {
            WebTestRunner.RunTest((RemoteWebDriver driver) =>
            {
                // Folder ID and page name together choose the page; every part ID below must
                // belong to that page.
                HomePage homePage = new HomePage(driver, "d9b8db71-fb09-11e9-97d3-902b34399dbf", "BasicTestPage");
                // The TimeSpan is 0 hours, 0 minutes and 10 seconds, an explicit limit for the
                // spinner wait.
                homePage.WaitForPortalSpinner(new TimeSpan(0, 0, 10));

                // Each variable name states the setting its part was given, and the assertions
                // below check that setting on that part.
                var imagePartAsBaseContent = homePage.GetComponentByID<ImagePart>("5a0049f6-3813-4af4-b4ca-3ca908781d1f");
                var imagePartAsContainer = homePage.GetComponentByID<ImagePart>("6d47eabd-2185-430f-b392-a2398766a8c4");
                var imagePartInitiallyDisable = homePage.GetComponentByID<ImagePart>("8c67d4c1-df9b-45dc-b04a-7ac162e9a8eb");
                var imagePartInitiallyHidden = homePage.GetComponentByID<ImagePart>("c3241e69-7cad-4cca-8839-e58c96deecfd");
                var imagePartWithChromolessType = homePage.GetComponentByID<ImagePart>("8bfd6c1a-8a31-416f-8000-ceff4a1c0a3e");
                var imagePartWithHiddenTitleBar = homePage.GetComponentByID<ImagePart>("815aca24-792d-42ab-bc25-95716cb9385f");
                var imagePartWithCSSClass = homePage.GetComponentByID<ImagePart>("cf61d3a8-1fd9-47f5-9ddc-49fe7904208a");

                // IsPartTypeMatching takes the expected type as a string; the part named for its
                // disabled state is expected to be of type "Child".
                FrameworkUnitTestAssertion.Assert(imagePartAsBaseContent.IsPartTypeMatching("BaseContent"),
                    $"Fail: Part type is not matched with Expected Part type for imagePartAsBaseContent");
                FrameworkUnitTestAssertion.Assert(imagePartAsContainer.IsPartTypeMatching("Container"),
                    $"Fail: Part type is not matched with Expected Part type for imagePartAsContainer");
                FrameworkUnitTestAssertion.Assert(imagePartInitiallyDisable.IsPartTypeMatching("Child"),
                    $"Fail: Part type is not matched with Expected Part type for imagePartInitiallyDisable");
                FrameworkUnitTestAssertion.Assert(imagePartWithChromolessType.IsPartTypeMatching("Chromeless"),
                    $"Fail: Part type is not matched with Expected Part type for imagePartWithChromolessType");

                // The help message is compared with a shared constant, and the actual value is
                // shown in the failure text.
                FrameworkUnitTestAssertion.Assert(imagePartInitiallyDisable.HelpMessage == WebTestConstants.HelpMessage,
                    $"Fail: Help message does not matched on imagePartAsBaseContent. Expected '{WebTestConstants.HelpMessage}' and actual is '{imagePartInitiallyDisable.HelpMessage}'");

                // Visibility is checked both ways: one part must be visible and the initially
                // hidden one must not be.
                FrameworkUnitTestAssertion.Assert(imagePartAsBaseContent.IsVisible, "Fail: imagePartAsBaseContent is not visible, even after making its 'Initially Visible' property as true.");
                FrameworkUnitTestAssertion.Assert(imagePartInitiallyHidden.IsVisible == false, "Fail: imagePartInitiallyHidden is visible, even after making its 'Initially Visible' property as false.");

                // Enabled state is checked both ways as well, on the container part and on the
                // initially disabled part.
                FrameworkUnitTestAssertion.Assert(imagePartAsContainer.IsEnable, "Fail: imagePartAsContainer is not enable, even after making its 'Initially Enable' property as true.");
                FrameworkUnitTestAssertion.Assert(imagePartInitiallyDisable.IsEnable == false, "Fail: imagePartInitiallyDisable is enable, even after making its 'Initially Enable' property as false.");

                // Title bar size is checked twice for each part: once through the IsTitleBarSmall
                // flag and once through AssertTitleBarStyle with the expected style.
                FrameworkUnitTestAssertion.Assert(imagePartAsBaseContent.Header.IsTitleBarSmall, "Fail: imagePartAsBaseContent does not obey 'Use Small TitleBar' property as true");
                imagePartAsBaseContent.Header.AssertTitleBarStyle(TitleBarStyle.Small);

                FrameworkUnitTestAssertion.Assert(imagePartAsContainer.Header.IsTitleBarSmall == false, "Fail: imagePartAsContainer does not obey 'Use Small TitleBar' property as false");
                imagePartAsContainer.Header.AssertTitleBarStyle(TitleBarStyle.Large);

                // Hidden title bars are checked both ways: a part set not to hide it must show it,
                // and the part set to hide it must not.
                FrameworkUnitTestAssertion.Assert(imagePartInitiallyDisable.Header.IsTitleBarHidden == false, "Fail: TitleBar on imagePartInitiallyDisable is not visible, even after passing No to its 'Hide TitleBar' property.");
                FrameworkUnitTestAssertion.Assert(imagePartWithHiddenTitleBar.Header.IsTitleBarHidden, "Fail: TitleBar on imagePartWithHiddenTitleBar is visible, even after passing Yes to its 'Hide TitleBar' property.");

                // AssertCssStyle takes a CSS property, the expected value and the failure message;
                // colours are given in rgba form, the form browsers use for computed colours.
                imagePartWithCSSClass.AssertCssStyle("background-color", "rgba(255, 255, 0, 1)", "Fail: Given background-color via CSS class is not applied on imagePart.");
                imagePartWithCSSClass.AssertCssStyle("border-style", "solid", "Fail: Given border-style via CSS class is not applied on imagePart");
                imagePartWithCSSClass.AssertCssStyle("border-color", "rgba(0, 128, 0, 255)", "Fail: Given border-color via CSS class is not applied on imagePart");
                imagePartWithCSSClass.AssertCssStyle("border-width", "4px", "Fail: Given border-width via CSS class is not applied on imagePart");

                // HasImage receives the expected image reference plus a boolean that is true only
                // in this library-image case; the file and URL cases pass false.
                FrameworkUnitTestAssertion.Assert(imagePartAsBaseContent.HasImage("Action/LoadImageControlImage/?id=5a0049f638134af4b4ca3ca908781d1fcardirections_100_100png", true), "Fail: Image given from library is not displayed on image part control");
                // Each image check is followed by a check that the image is centred in its part.
                imagePartAsBaseContent.AssertImageAlignedToCenter();

                FrameworkUnitTestAssertion.Assert(imagePartAsContainer.HasImage("_decisionslogo1200png", false), "Fail: Image given from file is not displayed on image part control");
                imagePartAsContainer.AssertImageAlignedToCenter();

                // The last part gets its image from an absolute URL and is checked the same way,
                // for source and then for alignment.
                FrameworkUnitTestAssertion.Assert(imagePartInitiallyDisable.HasImage("http://images.example/wp-content/uploads/2014/07/logo.png", false), "Fail: Image given from URL is not displayed on image part control");
                imagePartInitiallyDisable.AssertImageAlignedToCenter();
            });
        }
    }
}
