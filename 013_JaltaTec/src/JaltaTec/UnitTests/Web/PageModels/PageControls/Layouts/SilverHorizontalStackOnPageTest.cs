/*
 * Checks that horizontal stack layouts on a test page load at their configured size, contain an
 * enabled rich-text child, and follow their disabled and initial-visibility settings. The test
 * builds a HomePage from the driver that WebTestRunner.RunTest hands to the callback, then looks
 * up three stacks, a rich-text part and a text block by component ID. The assertions run in a
 * fixed order: load state, then size, then disabled state, then visibility.
 */
using JaltaTec.UnitTests.Web.PageModels.Controls.Layouts;
using JaltaTec.UnitTests.Web.PageModels.PageControls.Data;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium.Remote;


namespace JaltaTec.UnitTests.Web.PageModels.PageControls.Layouts
{
    [FrameworkUnitTestCategory("Page Controls", "Page Layouts")]
    [TestFixture]
    public class SilverHorizontalStackOnPageTest : BaseUnitTest
    {
        [Test]
        public void BasicTest()
        {
            WebTestRunner.RunTest((driver) =>
			{
                HomePage homePage =
                    new HomePage(driver, "125e38ca-f3f4-11e9-97d0-902b34399dbf", "BasicTestPage");
                // One stack is under test, one is set up disabled, and horizontalStackVisible is
                // the stack expected to be hidden.
                SilverHorizontalStack horizontalStack = homePage.GetComponentByID<SilverHorizontalStack>("bda14e94-8ddc-4e81-91a0-43eaa4604478");
                SilverHorizontalStack horizontalStackDisabled = homePage.GetComponentByID<SilverHorizontalStack>("796512eb-69a2-4cc3-813b-7da3abfdabb9");
                SilverHorizontalStack horizontalStackVisible = homePage.GetComponentByID<SilverHorizontalStack>("b01330e9-a2f3-461f-8bfe-6a758711c9d8");
                RichTextPart richTextPart = homePage.GetComponentByID<RichTextPart>("4b0f360a-bf9d-4a49-83ee-2cef15039cfe");
                // The text block inside the disabled stack is used to show whether that stack's
                // children still render.
                SilverTextBlock silverTextBlockDisabled = homePage.GetComponentByID<SilverTextBlock>("f2637ae8-f73a-455d-9b1a-f0bc78245c88");
                

                FrameworkUnitTestAssertion.Assert(horizontalStack.IsLoaded, "Fail: HorizontalStack layout is not loaded on the page.");
                FrameworkUnitTestAssertion.Assert(richTextPart.IsEnable, "Fail: RichTextPart control present inside horizontalStack layout is not enabled.");
                // The expected height of 150 and width of 180 must match the stack's configured
                // size; the failure messages report the measured value.
                FrameworkUnitTestAssertion.Assert(horizontalStack.Size.Height == 150, $"Fail: HorizontalStack layout is not loaded in given height. Given height '150', loaded in height '{horizontalStack.Size.Height}'");
                FrameworkUnitTestAssertion.Assert(horizontalStack.Size.Width == 180, $"Fail: HorizontalStack layout is not loaded in given width. Given width '180', loaded in width '{horizontalStack.Size.Width}'");

                FrameworkUnitTestAssertion.Assert(!horizontalStack.IsDisabled(), "Fail: SilverHorizontal layout is not expected to be disabled.");
                // Only the stack set up disabled should report IsDisabled as true.
                FrameworkUnitTestAssertion.Assert(horizontalStackDisabled.IsDisabled(), "Fail: SilverHorizontal layout is expected to be disabled.");
                // Both IsLoaded and IsVisible must hold for the child of the disabled stack.
                FrameworkUnitTestAssertion.Assert(silverTextBlockDisabled.IsLoaded && silverTextBlockDisabled.IsVisible, "Fail: silverLabel is expected to be loaded under disabled SilverHorizontal layout.");
                FrameworkUnitTestAssertion.Assert(horizontalStack.IsVisibleWithWait(), "Fail: HorizontalStack layout is not visible when its initially visible property is set to true.");
                // horizontalStackVisible is expected to be hidden because its initially-visible
                // property is false.
                FrameworkUnitTestAssertion.Assert(horizontalStackVisible.IsHiddenWithWait(), "Fail: HorizontalStack layout is not hidden when its initially visible property is set to false.");
            });
        } 
    }
}
