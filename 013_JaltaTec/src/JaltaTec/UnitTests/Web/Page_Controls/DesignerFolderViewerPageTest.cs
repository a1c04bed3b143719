/*
 * Selenium UI tests for DesignerFolderViewer components on the 'DesignerFolderViewerPage' portal
 * page, run through WebTestRunner.LoginUserAndRunTest. Both tests first call GoToSelectedPage.
 * They then address viewers by zero-based position with jQuery-style :eq(n) selectors, which ties
 * them to the order in which the viewers appear on the page. One test checks visibility, enabled
 * state (counted as ControlOverlay elements through a jQuery script) and header text for three
 * positions. The other types into the search box of the viewer at position 2 and expects a known
 * page item among the filtered results.
 */
using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests.Web.PageModels;
using NUnit.Framework;
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;
using OpenQA.Selenium.Support.UI;
using System;
using System.Threading;
using JaltaTec.UnitTests.Web.Extenders;

namespace JaltaTec.UnitTests.Web.Page_Controls
{
    [FrameworkUnitTestCategory("Page Controls"), TestFixture]
    public class DesignerFolderViewerPageTest : BaseUnitTest
    {
        [Test]
        public void SimpleDesignerFolderViewerTest()
        {
            WebTestRunner.LoginUserAndRunTest(driver =>
            {
                WebDriverWait waitableDriver = new WebDriverWait(driver, TimeSpan.FromSeconds(60));

                //Go to the Selected Page.
                GoToSelectedPage(waitableDriver, driver);

                // Arguments are (position, expected visibility, expected overlay count): position
                // 2 must be 'visible' with no ControlOverlay, position 0 'visible' with one
                // overlay, and position 1 'collapse' with none.
                CheckEnableAndVisibilityOfDesignerFolderViewer(waitableDriver, driver, 2, "visible", 0);//checking the viewer which is enable and visible.
                CheckEnableAndVisibilityOfDesignerFolderViewer(waitableDriver, driver, 0, "visible", 1);//checking the viewer which is disable and visible.
                CheckEnableAndVisibilityOfDesignerFolderViewer(waitableDriver, driver, 1, "collapse", 0);//checking the viewer which is enable and not visible.

                // Viewer 0 must show the header 'Designer Folder Viewer', while viewer 2 must have
                // no text in its h3.
                AssertDesignerFolderViewerHeader(waitableDriver, 0, "Designer Folder Viewer");
                AssertDesignerFolderViewerHeader(waitableDriver, 2, "");
            });
        }

        [Test]
        public void FindPageOnDesignerFolderViewer()
        {
            WebTestRunner.LoginUserAndRunTest(driver =>
            {
                WebDriverWait waitableDriver = new WebDriverWait(driver, TimeSpan.FromSeconds(60));

                //Go to the Selected Page.
                GoToSelectedPage(waitableDriver, driver);
                
                //Check presence of 'Designer Project' viewer
                IWebElement folderViewer = waitableDriver.GetElementByCssSelector(string.Format("div[data-component-name='DesignerFolderViewer']:eq(2)"));
                FrameworkUnitTestAssertion.AssertNotNull(folderViewer, "Fail : The  " + "Designer Project".ToLower() + " viewer not found on page.");

                // Check notification is closed or not.
                WebElementHelper.CheckNotification(waitableDriver, driver);

                //Get Search box inside the 'Designer Project' viewer
                IWebElement searchBox = waitableDriver.GetElementByCssSelector(folderViewer, "[id^=DesignerSearchText_]:visible");
                FrameworkUnitTestAssertion.AssertNotNull(searchBox, "Fail : Search box on " + "Designer Project".ToLower()+" viewer not found.");

                //Type text on the Search box of the Designer Project viewer.
                searchBox.SendKeys("Header Container Page");

                // A fixed one-second pause between typing and the search-icon lookup.
                Thread.Sleep(TimeSpan.FromSeconds(1));

                // Check notification is closed or not.
                WebElementHelper.CheckNotification(waitableDriver, driver);

                //Get Search icon.
                IWebElement searchBoxIcon =
                    waitableDriver.GetElementByCssSelector(
                        "div[data-component-name='DesignerFolderViewer']:eq(2) [id^='DesignerSearchIcon']:visible");
                FrameworkUnitTestAssertion.AssertNotNull(searchBoxIcon, "SearchIcon on the Search Box on the Designer Project not found");

                //Click on 'Search' icon search text box.
                searchBoxIcon.Click();

                // A two-second pause after clicking, before the filtered result is looked up.
                Thread.Sleep(TimeSpan.FromSeconds(2));

                //Assert the presence of 'Header Container Page' in the filtered results.
                string expectedEntityId = "fbedfc8b-8483-454f-b606-07bd2bef4a2a";
                // The result is matched by its entityid attribute inside viewer 2 and must be
                // visible, so an item that is present but hidden does not satisfy the check.
                IWebElement filteredPage = waitableDriver.GetElementByCssSelector(string.Format("div[data-component-name='DesignerFolderViewer']:eq(2) .designerItem[entityid='{0}']:visible", expectedEntityId));
                FrameworkUnitTestAssertion.AssertNotNull(filteredPage, "Fail : Unable to find header container page in " + "Designer Project".ToLower() + " viewer part.");
            });
        }

        /// <summary>
        /// Shared entry step for both tests: builds the HomePage model for the page, then runs both
        /// spinner waits in order.
        /// </summary>
        private void GoToSelectedPage(WebDriverWait waitableDriver, RemoteWebDriver driver)
        {
            HomePage homePage= new HomePage(driver, "efed01ea-b460-11e5-892c-902b34cd2d01","DesignerFolderViewerPage");
            homePage.WaitForPortalSpinner();
            homePage.WaitUntilSpinnerGone();
        }

        /// <summary>
        /// Finds the viewer at indexValue and asserts its computed visibility equals
        /// visibilityValue. It then counts div.ControlOverlay descendants of the same viewer
        /// through jQuery and asserts the count equals expectedOverlayLength; callers pass 0 for an
        /// enabled viewer and 1 for a disabled one.
        /// </summary>
        private void CheckEnableAndVisibilityOfDesignerFolderViewer(WebDriverWait waitableDriver, RemoteWebDriver driver, int indexValue, string visibilityValue, int expectedOverlayLength)
        {
            const string folderViewerName = "Designer Project";
            //Check presence of DesignerFolderViewer.
            IWebElement folderViewer = waitableDriver.GetElementByCssSelector(string.Format("div[data-component-name='DesignerFolderViewer']:eq({0})", indexValue));
            FrameworkUnitTestAssertion.AssertNotNull(folderViewer, "Fail : The  "+ folderViewerName.ToLower()+" viewer not found on page.");

            //Check visibility value of Designer Folder Viewer. 
            string folderViewerVisibilityValue = folderViewer.GetCssValue("visibility");
            FrameworkUnitTestAssertion.Assert(folderViewerVisibilityValue.Equals(visibilityValue), string.Format("Fail : Visibility value of {2} viewer not matched. The actual value of visibility is '{0}' and expected is '{1}'.", folderViewerVisibilityValue, visibilityValue, folderViewerName.ToLower()));

            //Check 'Designer Folder Viewer' is enable or not.
            object overlayCountObj = driver.ExecuteScript(string.Format("return $('div[data-component-name=\"DesignerFolderViewer\"]:eq({0}) div.ControlOverlay').length", indexValue));
            // ExecuteScript returns the jQuery length as a boxed number (a long in the .NET
            // bindings), so it is converted before being compared with the int expectation.
            int overlayCount = Convert.ToInt32(overlayCountObj);
            FrameworkUnitTestAssertion.Assert((overlayCount.Equals(expectedOverlayLength)),
                string.Format("Fail : The {2} viewer either enable or disable. Its actual overlay lenth is '{0}' and expected overlay length is '{1}'.", overlayCount, expectedOverlayLength, folderViewerName.ToLower()));

        }

        private void AssertDesignerFolderViewerHeader(WebDriverWait waitableDriver, int indexValue, string expectedHeaderValue)
        {
            // Reads the h3 inside the header of the viewer at the given position; Selenium's Text
            // returns rendered text, so an empty or non-displayed header yields an empty string.
            IWebElement designerFolderViewer = waitableDriver.GetElementByCssSelector($"div[data-component-name='DesignerFolderViewer']:eq({indexValue}) header h3");
            FrameworkUnitTestAssertion.AssertNotNull(designerFolderViewer, "Fail : Designer Project viewer header not found.");

            string folderViewerName = designerFolderViewer.Text;
            FrameworkUnitTestAssertion.Assert(folderViewerName.Equals(expectedHeaderValue), $"Fail : Header value does not matched. Actual header value is '{folderViewerName}' and expected is '{expectedHeaderValue}'.");
        }
    }
}
