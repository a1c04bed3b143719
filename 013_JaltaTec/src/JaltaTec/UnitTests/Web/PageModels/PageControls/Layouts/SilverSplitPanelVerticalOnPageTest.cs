/*
 * Checks, in a browser session run by WebTestRunner, that vertical split panel layouts on a stored
 * test page render as set up. BasicTest opens the page through HomePage and looks up three panels,
 * a rich text part and a text block by fixed component IDs. It then asserts load state, enabled
 * state, pixel size, disabled state and initial visibility, in that order. Each check goes through
 * FrameworkUnitTestAssertion.Assert with a message naming what was expected.
 */
using JaltaTec.UnitTests.Web.PageModels.PageControls.Data;
using JaltaTec.UnitTests.Web.PageModels.Controls.Layouts;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium.Remote;

namespace JaltaTec.UnitTests.Web.PageModels.PageControls.Layouts
{
    [FrameworkUnitTestCategory("Form Controls", "Page Layouts")]
    [TestFixture]
    public class SilverSplitPanelVerticalOnPageTest : BaseUnitTest
    {
        [Test]
        public void BasicTest()
        {
            // Arrange
            WebTestRunner.RunTest((RemoteWebDriver driver) =>
            {
                // Assign
                HomePage page = new HomePage(driver, "052decac-f3fe-11e9-97d0-902b34399dbf", "BasicTestPage");
                // The three panels have separate roles: the first is the enabled, visible one that
                // gets measured, the second must report disabled, and the third must start hidden.
                SilverSplitPanelVertical firstSplitPanelVertical = page.GetComponentByID<SilverSplitPanelVertical>("f50ab4f3-ab1f-4140-8d52-98aea5c9c7db"),
                                         secondSplitPanelVertical = page.GetComponentByID<SilverSplitPanelVertical>("a479f60c-4f9e-4182-b149-296af58cf244"),
                                         thirdSplitPanelVertical = page.GetComponentByID<SilverSplitPanelVertical>("2370e5af-3e73-4675-886e-2fedc90c78f4");
                RichTextPart firstRichTextPart = page.GetComponentByID<RichTextPart>("4b0f360a-bf9d-4a49-83ee-2cef15039cfe");
                SilverTextBlock silverTextBlock = page.GetComponentByID<SilverTextBlock>("13e04f81-2080-40ae-8322-53b52c0ec54e");

                // Assert
                FrameworkUnitTestAssertion.Assert(firstSplitPanelVertical.IsLoaded, $"Fail: SplitPanelVertical layout is not loaded on the page.");

                FrameworkUnitTestAssertion.Assert(firstRichTextPart.IsEnable, $"Fail: RichTextPart control present inside splitPanelVertical layout is not enabled.");

                // Height and width are compared exactly against 150 and 180, so a rendered size
                // off by a single unit fails; the message prints the measured value.
                FrameworkUnitTestAssertion.Assert(firstSplitPanelVertical.Size.Height == 150, $"Fail: SplitPanelVertical layout is not loaded in given height. Given height '150', loaded in height '{firstSplitPanelVertical.Size.Height}'");

                FrameworkUnitTestAssertion.Assert(firstSplitPanelVertical.Size.Width == 180, $"Fail: SplitPanelVertical layout is not loaded in given width. Given width '180', loaded in width '{firstSplitPanelVertical.Size.Width}'");

                FrameworkUnitTestAssertion.Assert(!firstSplitPanelVertical.IsDisabled(), $"Fail: SilverSplitPanelVertical layout is not expected to be disabled.");

                FrameworkUnitTestAssertion.Assert(secondSplitPanelVertical.IsDisabled(), $"Fail: SilverSplitPanelVertical layout is expected to be disabled.");

                // Paired with the check above: the second panel must be disabled, yet the text
                // block under it must still be loaded and visible.
                FrameworkUnitTestAssertion.Assert(silverTextBlock.IsLoaded && silverTextBlock.IsVisible, $"Fail: silverLabel is expected to be loaded under disabled SilverSplitPanelVertical layout.");

                FrameworkUnitTestAssertion.Assert(firstSplitPanelVertical.IsVisibleWithWait(), $"Fail: SplitPanelVertical layout is not visible when its initially visible property is set to true.");

                // The wait-based visibility checks let the page settle before deciding the initial
                // state of the first and third panels.
                FrameworkUnitTestAssertion.Assert(thirdSplitPanelVertical.IsHiddenWithWait(), $"Fail: SplitPanelVertical layout is not hidden when its initially visible property is set to false.");
            });
        }
    }
}
