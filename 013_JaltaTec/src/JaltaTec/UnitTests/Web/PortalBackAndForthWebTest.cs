/*
 * Checks that the browser's back and forward buttons move between two portal folders. After login,
 * DoInitial opens Unit Tests in the folder tree and then its two child folders in order,
 * confirming each by its folderid attribute. The test goes back and expects the first child, then
 * goes forward and expects the second. It checks the window title after each move.
 */
using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests.Web.Extenders;
using JaltaTec.UnitTests.Web.PageModels;
using NUnit.Framework;
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;
using OpenQA.Selenium.Support.UI;
using System;

namespace JaltaTec.UnitTests.Web
{
    [TestFixture]
    [FrameworkUnitTestCategory("Portal", "Back and Forth Navigation Bar")]

    public class PortalBackAndForthWebTest : BaseUnitTest
    {
        [Test]
        public void BrowserNavigationArrowTest()
        {
            WebTestRunner.LoginUserAndRunTest((driver) =>
            {
                var waitableDriver = new WebDriverWait(driver, TimeSpan.FromSeconds(60));
                DoInitial(waitableDriver, driver);
                // Back should return to Report Testing On Page, the folder opened before the last
                // one in DoInitial.
                driver.Navigate().Back();
                WebElementHelper.DetectLoadingOverlay(waitableDriver, "#loading-overlay");
                AssertBackAndForthNavigationData(waitableDriver, "653b471b-838c-11e5-b2dd-902b34b80ee3", "Report Testing On Page");

                string titleOfTheBrowserWindow = "Decisions Studio";
                string actualTitle = driver.Title;
                FrameworkUnitTestAssertion.Assert(titleOfTheBrowserWindow == actualTitle, "Fail: Browser window title does not matched. Expected is '" + titleOfTheBrowserWindow + "' and actual is '" + actualTitle + "'.");

                // Forward should return to Reports Testing, the last folder DoInitial opened.
                driver.Navigate().Forward();
                WebElementHelper.DetectLoadingOverlay(waitableDriver, "#loading-overlay");
                AssertBackAndForthNavigationData(waitableDriver, "882d54e6-6f12-11e4-9010-bbe00278d969", "Reports Testing");
                actualTitle = driver.Title;
                FrameworkUnitTestAssertion.Assert(titleOfTheBrowserWindow == actualTitle, "Fail: Browser window title does not matched. Expected is '" + titleOfTheBrowserWindow + "' and actual is '" + actualTitle + "'.");
            }, null, true, null, "admin@company.example", "<password>");
        }

        /// <summary>
        /// Only the folderid attribute is matched; folderName is used only in the failure message.
        /// </summary>
        private void AssertBackAndForthNavigationData(WebDriverWait waitableDriver, string folderid, string folderName)
        {
            IWebElement folderElement = waitableDriver.GetElementByCssSelector(String.Format("[folderid='{0}']", folderid));
            FrameworkUnitTestAssertion.AssertNotNull(folderElement, string.Format("Fail : Unable to find '{0}' folder with designer view.", folderName));
        }
        private void DoInitial(WebDriverWait waitableDriver, RemoteWebDriver driver)
        {
            var folderTreeCommandHandler = new FolderTreeCommandHandler(driver);
            // The Unit Tests element returned here becomes the context for both later clicks, so
            // the child folders are looked up under it. Clear is called before each reuse of the
            // handler.
            var unitTestsFolderElement = folderTreeCommandHandler.Click("Unit Tests").Execute();
            WebElementHelper.DetectLoadingOverlay(waitableDriver, "#loading-overlay");
            folderTreeCommandHandler.Clear().SetContext(unitTestsFolderElement).Click("Report Testing On Page").Execute();
            WebElementHelper.DetectLoadingOverlay(waitableDriver, "#loading-overlay");
            AssertBackAndForthNavigationData(waitableDriver, "653b471b-838c-11e5-b2dd-902b34b80ee3", "Report Testing On Page");
            folderTreeCommandHandler.Clear().SetContext(unitTestsFolderElement).Click("Reports Testing").Execute();
            WebElementHelper.DetectLoadingOverlay(waitableDriver, "#loading-overlay");
            AssertBackAndForthNavigationData(waitableDriver, "882d54e6-6f12-11e4-9010-bbe00278d969", "Reports Testing");
        }
    }
}
