/*
 * Checks, in a WebTestRunner browser session, that tab container layouts on a stored test page
 * render as set up. BasicTest opens the page through HomePage and fetches three containers, a rich
 * text part and a text block by component ID. It then asserts, one after another, that the first
 * container is loaded, enabled, sized and visible, that the second is disabled while its text
 * block stays visible, and that the third starts hidden.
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
    public class SilverTabContainerOnPageTest : BaseUnitTest
    {
        [Test]
        public void BasicTest()
        {
            // Arrange
            WebTestRunner.RunTest((RemoteWebDriver driver) =>
            {
                // Assign
                HomePage page = new HomePage(driver, "1ba71807-f406-11e9-97d0-902b34399dbf", "BasicTestPage");
                // First container: enabled and visible, and the one whose size is measured.
                // Second: expected disabled. Third: expected hidden at start.
                SilverTabContainer firstTabContainer = page.GetComponentByID<SilverTabContainer>("83a6fa1b-0203-4eb3-867d-c68ff4da29d9"),
                                         secondTabContainer = page.GetComponentByID<SilverTabContainer>("4bb580b3-75c6-4b3e-b7f8-f5757c72d793"),
                                         thirdTabContainer = page.GetComponentByID<SilverTabContainer>("a959933f-ec91-4bc4-8769-28d0b829fe80");

                RichTextPart firstRichTextPart = page.GetComponentByID<RichTextPart>("4b0f360a-bf9d-4a49-83ee-2cef15039cfe");
                SilverTextBlock silverTextBlock = page.GetComponentByID<SilverTextBlock>("5c184060-f0dc-4d8f-9ea7-b6966fa54c3b");
                // Assert
                FrameworkUnitTestAssertion.Assert(firstTabContainer.IsLoaded, $"Fail: TabContainer layout is not loaded on the page.");

                FrameworkUnitTestAssertion.Assert(firstRichTextPart.IsEnable, $"Fail: RichTextPart control present inside tabContainer layout is not enabled.");

                FrameworkUnitTestAssertion.Assert(firstTabContainer.Size.Height == 100, $"Fail: TabContainer layout is not loaded in given height. Given height '100', loaded in height '{firstTabContainer.Size.Height}'");

                // The exact sizes here are 100 high by 400 wide; any other rendered value fails,
                // and the message reports the measured one.
                FrameworkUnitTestAssertion.Assert(firstTabContainer.Size.Width == 400, $"Fail: TabContainer layout is not loaded in given width. Given width '400', loaded in width '{firstTabContainer.Size.Width}'");

                FrameworkUnitTestAssertion.Assert(!firstTabContainer.IsDisabled(), $"Fail: SilverTabContainer layout is not expected to be disabled.");

                FrameworkUnitTestAssertion.Assert(secondTabContainer.IsDisabled(), $"Fail: SilverTabContainer layout is expected to be disabled.");

                // A disabled container is still expected to show its content, so the text block
                // must be both loaded and visible.
                FrameworkUnitTestAssertion.Assert(silverTextBlock.IsLoaded && silverTextBlock.IsVisible, $"Fail: silverLabel is expected to be loaded under disabled SilverTabContainer layout.");

                FrameworkUnitTestAssertion.Assert(firstTabContainer.IsVisibleWithWait(), $"Fail: TabContainer layout is not visible when its initially visible property is set to true.");

                // IsHiddenWithWait gives the page time to apply the initial hidden state before
                // the check is decided.
                FrameworkUnitTestAssertion.Assert(thirdTabContainer.IsHiddenWithWait(), $"Fail: TabContainer layout is not hidden when its initially visible property is set to false.");
            });
        }
    }
}
