/*
 * Checks that horizontal split panels on a test page load at their configured size, contain an
 * enabled rich-text child, and follow their disabled and initial-visibility settings. A HomePage
 * is built from the driver that WebTestRunner.RunTest supplies. Three split panels and two child
 * controls are fetched by component ID, and the assertions then run in sequence: load, size,
 * disabled state and visibility.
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
    public class SilverSplitPanelHorizontalOnPageTest : BaseUnitTest
    {
        [Test]
        public void BasicTest()
        {
            WebTestRunner.RunTest((driver) =>
			{
                HomePage homePage =
                    new HomePage(driver, "21d24d32-f3ff-11e9-97d0-902b34399dbf", "BasicTestPage");
                // One panel is under test, one is set up disabled, and splitPanelHorizontalVisible
                // is the panel expected to be hidden.
                SilverSplitPanelHorizontal splitPanelHorizontal = homePage.GetComponentByID<SilverSplitPanelHorizontal>("4ac7e716-c0b5-4979-9272-c73fe70e6b98");
                SilverSplitPanelHorizontal splitPanelHorizontalDisabled = homePage.GetComponentByID<SilverSplitPanelHorizontal>("2a5097a5-90c9-48e3-88b1-982a8f7b191b");
                SilverSplitPanelHorizontal splitPanelHorizontalVisible = homePage.GetComponentByID<SilverSplitPanelHorizontal>("e9299a9c-d171-4744-9d7b-dfabeaa88a51");
                RichTextPart richTextPart = homePage.GetComponentByID<RichTextPart>("4b0f360a-bf9d-4a49-83ee-2cef15039cfe");
                // The text block lives in the disabled split panel and shows whether children of a
                // disabled panel still load and display.
                SilverTextBlock silverTextBlockDisabled = homePage.GetComponentByID<SilverTextBlock>("ee2bbad6-af10-48b5-87ee-324232b5bb97");
                

                FrameworkUnitTestAssertion.Assert(splitPanelHorizontal.IsLoaded, "Fail: SplitPanelHorizontal layout is not loaded on the page.");
                FrameworkUnitTestAssertion.Assert(richTextPart.IsEnable, "Fail: RichTextPart control present inside splitPanelHorizontal layout is not enabled.");
                // The expected height of 150 and width of 180 must match the panel's configured
                // size; each failure message includes the measured value.
                FrameworkUnitTestAssertion.Assert(splitPanelHorizontal.Size.Height == 150, $"Fail: SplitPanelHorizontal layout is not loaded in given height. Given height '150', loaded in height '{splitPanelHorizontal.Size.Height}'");
                FrameworkUnitTestAssertion.Assert(splitPanelHorizontal.Size.Width == 180, $"Fail: SplitPanelHorizontal layout is not loaded in given width. Given width '180', loaded in width '{splitPanelHorizontal.Size.Width}'");

                FrameworkUnitTestAssertion.Assert(!splitPanelHorizontal.IsDisabled(), "Fail: SilverSplitPanelHorizontal layout is not expected to be disabled.");
                // Only the panel set up disabled should report IsDisabled as true; the first panel
                // is checked for the opposite just above.
                FrameworkUnitTestAssertion.Assert(splitPanelHorizontalDisabled.IsDisabled(), "Fail: SilverSplitPanelHorizontal layout is expected to be disabled.");
                // Both IsLoaded and IsVisible must hold for the text block inside the disabled
                // panel.
                FrameworkUnitTestAssertion.Assert(silverTextBlockDisabled.IsLoaded && silverTextBlockDisabled.IsVisible, "Fail: silverLabel is expected to be loaded under disabled SilverSplitPanelHorizontal layout.");
                FrameworkUnitTestAssertion.Assert(splitPanelHorizontal.IsVisibleWithWait(), "Fail: SplitPanelHorizontal layout is not visible when its initially visible property is set to true.");
                // splitPanelHorizontalVisible is expected to be hidden because its
                // initially-visible property is false.
                FrameworkUnitTestAssertion.Assert(splitPanelHorizontalVisible.IsHiddenWithWait(), "Fail: SplitPanelHorizontal layout is not hidden when its initially visible property is set to false.");
            });
        } 
    }
}
