/*
 * Selenium test for the Folder Header Data part on the 'FolderHeaderDataPart' page, run through
 * WebTestRunner.LoginUserAndRunTest. After the spinner visibility helper, it checks four instances
 * addressed by fixed data-component-id values. One must be found with a 'Page Controls' header
 * span and a computed height of 294px. One must contain a ControlOverlay, the next must have
 * visibility 'collapse', and the last must have display 'none'.
 */
using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests.Web.PageModels;
using NUnit.Framework;
using OpenQA.Selenium;
using OpenQA.Selenium.Support.UI;
using System;
using JaltaTec.UnitTests.Web.Extenders;
using OpenQA.Selenium.Remote;

namespace JaltaTec.UnitTests.Web.Page_Controls
{
    [FrameworkUnitTestCategory("Page Controls"), TestFixture]
    public class FolderHeaderDataPartWebTest : BaseUnitTest
    {
        [Test]
        public void FolderHeaderDataPartTest()
        {
            WebTestRunner.LoginUserAndRunTest(driver =>
            {
                WebDriverWait waitableDriver = new WebDriverWait(driver, TimeSpan.FromSeconds(60));

                //Going to the Selected Page
                var currentPage = new HomePage(driver, "efed01ea-b460-11e5-892c-902b34cd2d01", "FolderHeaderDataPart");

                // Runs after the HomePage model is built and before any part is looked up; no
                // HomePage spinner waits are called in this test.
                WebElementHelper.CheckVisibility(waitableDriver, "div#spinner");

                IWebElement folderHeaderWithValidPage = waitableDriver.GetElementByCssSelector("[data-component-id=6e5e0d62-b96d-4d06-9684-74450c64f695]");
                FrameworkUnitTestAssertion.AssertNotNull(folderHeaderWithValidPage, "Fail : Unable to find folder header data part on the page");

                // :contains matches 'Page Controls' anywhere in the text of a span inside that
                // part, including as a substring.
                IWebElement headerValue = waitableDriver.GetElementByCssSelector("[data-component-id=6e5e0d62-b96d-4d06-9684-74450c64f695] span:contains('Page Controls')");
                FrameworkUnitTestAssertion.AssertNotNull(headerValue, "Fail : Folder Header data part does not have header as Page Controls");
                
                // Computed height comes back in pixels, so the exact string '294px' is required; a
                // fractional height would fail.
                string styleValue = folderHeaderWithValidPage.GetCssValue("height");
                FrameworkUnitTestAssertion.Assert(styleValue == "294px", string.Format("Fail : Folder Header Data part height is matched. Expected : '300px' but getting '{0}'.", styleValue));

                // Disabled state is detected by the presence of a .ControlOverlay descendant, not
                // by a class on the part itself.
                IWebElement folderHeaderDisabled = waitableDriver.GetElementByCssSelector("[data-component-id=9dcd9153-e5d6-4487-b345-97363873a6bc] .ControlOverlay");
                FrameworkUnitTestAssertion.AssertNotNull(folderHeaderDisabled, "Fail : Folder Header Data part is not disabled.");

                IWebElement folderHeaderInvisible = waitableDriver.GetElementByCssSelector("[data-component-id=14aa81c6-70c3-4e96-9bbf-64207a0e0c46]");
                string invisibilityValue = folderHeaderInvisible.GetCssValue("visibility");
                FrameworkUnitTestAssertion.Assert(invisibilityValue == "collapse", string.Format("Fail : Folder Header Data part is expected to invisible, Expected visibiltiy : 'collapse' but getting :'{0}'", invisibilityValue));

                IWebElement folderHeaderWithNone = waitableDriver.GetElementByCssSelector("[data-component-id=924bc852-d6c0-4eb2-91c4-a8a8ae3ab085]");
                // Checks display rather than visibility, because this instance is expected to be
                // taken out of layout entirely.
                string invisibilityValueForNone = folderHeaderWithNone.GetCssValue("display");
                FrameworkUnitTestAssertion.Assert(invisibilityValueForNone == "none", string.Format("Fail : Folder header data part with enabled don't show for no header data is expected to have display as 'none' but getting {0}", invisibilityValueForNone));

            });
        }


    }
}
