/*
 * Checks that scroll box layouts on a test page load at their configured size, hold an enabled
 * rich-text child, and follow their disabled and initial-visibility settings. Inside the
 * WebTestRunner.RunTest callback, a HomePage is built for the page, three scroll boxes and two
 * child controls are fetched by component ID, and each expectation is asserted in turn.
 */
using JaltaTec.UnitTests.Web.PageModels.Controls.Layouts;
using JaltaTec.UnitTests.Web.PageModels.PageControls.Data;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium.Remote;

namespace JaltaTec.UnitTests.Web.PageModels.PageControls.Layouts
{
    [FrameworkUnitTestCategory("Form Controls", "Page Layouts")]
    [TestFixture]
    public class SilverScrollBoxOnPageTest : BaseUnitTest
    {
        [Test]
        public void BasicTest()
        {
            WebTestRunner.RunTest((driver) =>
			{ 
                HomePage homePage =
                    new HomePage(driver, "f58e6f7d-f406-11e9-97d0-902b34399dbf", "BasicTestPage");
                // The three scroll boxes are the one under test, one set up disabled, and
                // scrollBoxVisible, which is expected to be hidden.
                SilverScrollBox scrollBox = homePage.GetComponentByID<SilverScrollBox>("d7718d62-b431-4fba-a750-acd0902dc2f3");
                SilverScrollBox scrollBoxDisabled = homePage.GetComponentByID<SilverScrollBox>("3f15c9bd-6729-4540-944c-b1adf4c35b4a");
                SilverScrollBox scrollBoxVisible = homePage.GetComponentByID<SilverScrollBox>("56de3cfc-366e-4527-83b2-874092cae3aa");
                RichTextPart richTextPart = homePage.GetComponentByID<RichTextPart>("4b0f360a-bf9d-4a49-83ee-2cef15039cfe");
                // The text block sits inside the disabled scroll box.
                SilverTextBlock silverTextBlockDisabled = homePage.GetComponentByID<SilverTextBlock>("0a325916-c081-4156-9398-d4daa8010b0e");

                FrameworkUnitTestAssertion.Assert(scrollBox.IsLoaded, "Fail: ScrollBox layout is not loaded on the page.");
                FrameworkUnitTestAssertion.Assert(richTextPart.IsEnable, "Fail: RichTextPart control present inside scrollBox layout is not enabled.");
                // The expected height of 100 and width of 400 must match the scroll box's
                // configured size.
                FrameworkUnitTestAssertion.Assert(scrollBox.Size.Height == 100, $"Fail: ScrollBox layout is not loaded in given height. Given height '100', loaded in height '{scrollBox.Size.Height}'");
                FrameworkUnitTestAssertion.Assert(scrollBox.Size.Width == 400, $"Fail: ScrollBox layout is not loaded in given width. Given width '400', loaded in width '{scrollBox.Size.Width}'");

                FrameworkUnitTestAssertion.Assert(!scrollBox.IsDisabled(), "Fail: SilverScrollBox layout is not expected to be disabled.");
                // Only the scroll box set up disabled should report IsDisabled as true.
                FrameworkUnitTestAssertion.Assert(scrollBoxDisabled.IsDisabled(), "Fail: SilverScrollBox layout is expected to be disabled.");
                // A child of the disabled scroll box must still be both loaded and visible.
                FrameworkUnitTestAssertion.Assert(silverTextBlockDisabled.IsLoaded && silverTextBlockDisabled.IsVisible, "Fail: SilverTextBlock is expected to be loaded under disabled SilverScrollBox layout.");
                FrameworkUnitTestAssertion.Assert(scrollBox.IsVisibleWithWait(), "Fail: ScrollBox layout is not visible when its initially visible property is set to true.");
                // scrollBoxVisible is expected to be hidden because its initially-visible property
                // is false.
                FrameworkUnitTestAssertion.Assert(scrollBoxVisible.IsHiddenWithWait(), "Fail: ScrollBox layout is not hidden when its initially visible property is set to false.");
            });
        } 
    }
}
