/*
 * One test opens a flow by id and waits for its form to appear. It then finds the capture-image
 * container on that form and requires its rendered size to be exactly 300 pixels high and 400
 * pixels wide.
 */
using System;
using JaltaTec.UnitTests.Web.Extenders;
using JaltaTec.UnitTests.Web.PageModels;
using NUnit.Framework;
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;
using TorveNor.Utilities.FrameworkUnitTests;

namespace JaltaTec.UnitTests.Web.Page_Controls
{
    [FrameworkUnitTestCategory("Page Controls")]
    [TestFixture]
    public class SilverCaptureImagePanelWebTest : BaseUnitTest
    {
        [Test]
        public void CaptureImageSimpleTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                RunFlowPage homePage = new RunFlowPage(driver, "d1cb13e8-bc5c-11e6-9bdf-902b34b80ee3");
                homePage.WaitForPortalSpinner();
                // `GetWaitableDriver` is called for each lookup, each time with a 60-second
                // timeout.
                IWebElement formSurfaceView = WebDriverExtender.GetElementByCssSelector(WebTestsHelper.GetWaitableDriver(driver, 60), ".form-surface-view:visible");
                FrameworkUnitTestAssertion.AssertNotNull(formSurfaceView, $"Form is not loaded.");
                IWebElement captureImageControl = WebDriverExtender.GetElementByCssSelector(WebTestsHelper.GetWaitableDriver(driver, 60), "#4df4205f-0e24-4a92-a9c8-853501b3bf89 .SilverCaptureImageContainer:visible");
                FrameworkUnitTestAssertion.AssertNotNull(captureImageControl, $"Fail : Capture image control not found on the form.");
                // `Size` gives the rendered element size in whole pixels, and both checks use
                // exact equality, so any change to padding or borders alters the result.
                int height = captureImageControl.Size.Height;
                int width = captureImageControl.Size.Width;
                FrameworkUnitTestAssertion.Assert(height.Equals(300), $"Fail : Height of capture image does not matched. Expected is '300'px and actual is '{height}'.");
                FrameworkUnitTestAssertion.Assert(width.Equals(400), $"Fail : Width of capture image does not matched. Expected is '400'px and actual is '{width}'.");
            });
        }
    }
}
