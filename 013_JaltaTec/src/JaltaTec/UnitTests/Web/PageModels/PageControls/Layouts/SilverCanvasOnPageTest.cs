/*
 * NUnit test that opens a fixed test page through HomePage and finds five components on it by
 * fixed IDs: a canvas with set properties, a disabled canvas, a hidden canvas, a rich text part
 * inside a canvas, and an Open URL control. It checks that the canvas loads, that it has its given
 * height and width, and that its enabled and visible settings take effect. It also checks that
 * controls inside canvases still load or stay enabled. The whole body runs inside the callback
 * passed to WebTestRunner.RunTest, which supplies the driver.
 */
using NUnit.Framework;
using JaltaTec.UnitTests.Web.PageModels.PageControls.Data;
using JaltaTec.UnitTests.Web.PageModels.Controls.Layouts;
using JaltaTec.UnitTests.Web.PageModels.PageControls.Navigation;
using TorveNor.Utilities.FrameworkUnitTests;

namespace JaltaTec.UnitTests.Web.PageModels.PageControls.Layouts
{
    /// <summary>
    /// Groups this fixture under the Page Controls category and the Page Layouts subcategory.
    /// </summary>
    [FrameworkUnitTestCategory("Page Controls", "Page Layouts")]
    [TestFixture]
    public class SilverCanvasOnPageTest : BaseUnitTest
    {

        [Test]
        public void BasicTest()
        {
            WebTestRunner.RunTest((driver) =>
            {
                HomePage homePage = new HomePage(driver,
                                    "ea7c92cc-f3ee-11e9-97d0-902b34399dbf",
                                    "BasicTestPage");


                // Each lookup names the component type that wraps it, so the same page can yield
                // SilverCanvas, RichTextPart and OpenUrl objects.
                var canvasWithProperties = homePage.GetComponentByID<SilverCanvas>("678670c0-4579-425c-b0dd-984526d0bbb8");
                var richTextPartInsideCanvas = homePage.GetComponentByID<RichTextPart>("850625ab-6ae2-426c-9362-0e86476c82a4");
                var disabledCanvas = homePage.GetComponentByID<SilverCanvas>("0fd58cf7-69d8-438e-bbb7-7169e0a24099");
                var hiddenCanvas = homePage.GetComponentByID<SilverCanvas>("43e66c5a-3023-40c8-973b-a7b23e769265");
                var openURL = homePage.GetComponentByID<OpenUrl>("f1dece16-acf3-4b66-a6d9-e0e85afd5c9d");

                //Assert Canvas is loaded
                FrameworkUnitTestAssertion.Assert(canvasWithProperties.IsLoaded, "Fail: Canvas layout is not loaded on the page.");
                //1. Assert RichTextPart is enabled inside canvas
                FrameworkUnitTestAssertion.Assert(richTextPartInsideCanvas.IsEnable, "Fail: RichTextPart control present inside canvas layout is not enabled.");

                //part 1: Canvas bacic properties
                FrameworkUnitTestAssertion.Assert(canvasWithProperties.Size.Height == 150, $"Fail: Canvas layout is not loaded in given height. Given height '150', loaded in height '{canvasWithProperties.Size.Height}'");
                // Height and width are compared exactly, so a canvas rendered at 151 by 180 fails
                // with both numbers shown in the message.
                FrameworkUnitTestAssertion.Assert(canvasWithProperties.Size.Width == 180, $"Fail: Canvas layout is not loaded in given width. Given width '180', loaded in width '{canvasWithProperties.Size.Width}'");

                //part 2: Enabled property test
                FrameworkUnitTestAssertion.Assert(canvasWithProperties.IsEnabledWithWait(), "Fail: Canvas layout is not enabled when its initially enabled property is set to true.");
                // Each canvas is checked against its own starting setting: this one was created
                // disabled, and the one above enabled.
                FrameworkUnitTestAssertion.Assert(disabledCanvas.IsDisabledWithWait(), "Fail: Canvas layout is not disabled when its initially enabled property is set to false.");
                // Per its message, the Open URL control must still load even though the canvas
                // around it is disabled.
                FrameworkUnitTestAssertion.Assert(openURL.IsLoaded, "Fail: Open URL control is not loaded when its canvas layout is disabled.");

                //Visible property test
                FrameworkUnitTestAssertion.Assert(canvasWithProperties.IsVisibleWithWait(), "Fail: Canvas layout is not visible when its initially visible property is set to true.");
                // The hidden canvas is checked only for being hidden; its size and enabled state
                // are not checked.
                FrameworkUnitTestAssertion.Assert(hiddenCanvas.IsHiddenWithWait(), "Fail: Canvas layout is not hidden when its initially visible property is set to false.");

            });
        }
    }
}
