/*
 * Checks that header-part containers on a test page load at their configured size, hold an enabled
 * rich-text child, and follow their disabled and initial-visibility settings. A HomePage is built
 * on the driver that WebTestRunner.RunTest supplies, each control is fetched by component ID, and
 * the results are asserted one after another.
 */
using JaltaTec.UnitTests.Web.PageModels.Controls.Layouts;
using JaltaTec.UnitTests.Web.PageModels.PageControls.Data;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium.Remote;


namespace JaltaTec.UnitTests.Web.PageModels.PageControls.Layouts
{
    /// <summary>
    /// This fixture is tagged Form Controls, whereas the grid and horizontal stack fixtures are
    /// tagged Page Controls.
    /// </summary>
    [FrameworkUnitTestCategory("Form Controls", "Page Layouts")]
    [TestFixture]
    public class SilverHeaderPartContainerOnPageTest : BaseUnitTest
    {
        [Test]
        public void BasicTest()
        {
            WebTestRunner.RunTest((driver) =>
			{
                HomePage homePage =
                    new HomePage(driver, "7b73fa5c-f404-11e9-97d0-902b34399dbf", "BasicTestPage");
                // Three containers are compared: the one under test, one set up disabled, and
                // headerPartContainersVisible, which is the one checked as hidden at the end.
                SilverHeaderPartContainer headerPartContainer = homePage.GetComponentByID<SilverHeaderPartContainer>("0c917af0-ac42-43bb-b078-559ac0f90f7f");
                SilverHeaderPartContainer headerPartContainerDisabled = homePage.GetComponentByID<SilverHeaderPartContainer>("7d709114-c3b9-432f-8d73-80e88b58ba1b");
                SilverHeaderPartContainer headerPartContainersVisible = homePage.GetComponentByID<SilverHeaderPartContainer>("82e49f8c-cfb4-4659-a38d-b706fe3adda7");
                RichTextPart richTextPart = homePage.GetComponentByID<RichTextPart>("4b0f360a-bf9d-4a49-83ee-2cef15039cfe");
                // This text block sits in the disabled container and shows whether that
                // container's children still load and display.
                SilverTextBlock silverTextBlockDisabled = homePage.GetComponentByID<SilverTextBlock>("6b4f9226-ab66-40de-9215-98d79c3b6c3c");
                

                FrameworkUnitTestAssertion.Assert(headerPartContainer.IsLoaded, "Fail: HeaderPartContainer layout is not loaded on the page.");
                FrameworkUnitTestAssertion.Assert(richTextPart.IsEnable, "Fail: RichTextPart control present inside headerPartContainer layout is not enabled.");
                // The expected height of 100 and width of 400 must match the size configured for
                // the container on the page.
                FrameworkUnitTestAssertion.Assert(headerPartContainer.Size.Height == 100, $"Fail: HeaderPartContainer layout is not loaded in given height. Given height '100', loaded in height '{headerPartContainer.Size.Height}'");
                FrameworkUnitTestAssertion.Assert(headerPartContainer.Size.Width == 400, $"Fail: HeaderPartContainer layout is not loaded in given width. Given width '400', loaded in width '{headerPartContainer.Size.Width}'");

                // The first container must report enabled, while the container set up disabled
                // must report disabled.
                FrameworkUnitTestAssertion.Assert(!headerPartContainer.IsDisabled(), "Fail: Silver HeaderPart Container layout is not expected to be disabled.");
                FrameworkUnitTestAssertion.Assert(headerPartContainerDisabled.IsDisabled(), "Fail: Silver HeaderPart Container layout is expected to be disabled.");
                // Both IsLoaded and IsVisible must hold for the text block inside the disabled
                // container.
                FrameworkUnitTestAssertion.Assert(silverTextBlockDisabled.IsLoaded && silverTextBlockDisabled.IsVisible, "Fail: silverLabel is expected to be loaded under disabled SilverHorizontal layout.");
                FrameworkUnitTestAssertion.Assert(headerPartContainer.IsVisibleWithWait(), "Fail: HeaderPart container is not visible when its initially visible property is set to true.");
                // headerPartContainersVisible is expected to be hidden because its
                // initially-visible setting is false.
                FrameworkUnitTestAssertion.Assert(headerPartContainersVisible.IsHiddenWithWait(), "Fail: HeaderPart container is not hidden when its initially visible property is set to false.");
            });
        } 
    }
}
