/*
 * Selenium test that opens a portal page holding a Google Search control, searches for a term and
 * checks the tab that the search opens. The control is found by its component id, and its text box
 * and button are found by the start of their ids. The test clicks Search, waits for a second
 * window handle and switches to it. It checks that the new URL carries the term, then closes that
 * tab and returns to the original page.
 */
using System;
using JaltaTec.UnitTests.Web.Extenders;
using JaltaTec.UnitTests.Web.PageModels;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;
using OpenQA.Selenium.Support.UI;

namespace JaltaTec.UnitTests.Web.Page_Controls
{
    /// <summary>
    /// Test class to test Google Search Integration Page control.
    /// </summary>
    [FrameworkUnitTestCategory("Page Controls")]
    [TestFixture]
    public class GoogleSearchIntegrationControlWebTest : BaseUnitTest
    {
        /// <summary>
        /// To test Google Search Integration Page control.
        /// </summary>
        [Test]
        public void GoogleSearchPageControlTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                WebDriverWait waitableDriver = new WebDriverWait(driver, TimeSpan.FromSeconds(WebTestsHelper.TimeOut));
                ExceptionHolder exceptionHolder = new ExceptionHolder();

                FolderTreeCommandHandler commandHandler = new FolderTreeCommandHandler(driver);

                HomePage page = new HomePage(driver, "04a47637-40db-11e9-9c72-902b34b3f4ae", "BasicTestPage");
                page.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
                // The :visible filter means the control must actually be shown, not merely present
                // in the markup.
                var googleSearchElement = waitableDriver.GetElementByCssSelector(@"[data-component-id='a5824c81-3717-4a41-aec5-641feab93529']:visible");
                FrameworkUnitTestAssertion.AssertNotNull(googleSearchElement, @"Fail : 'Google Search' control does not render on the page");

                var searchInputField = waitableDriver.GetElementByCssSelector(@"input[id^='googleSearchText_']");
                FrameworkUnitTestAssertion.AssertNotNull(searchInputField, @"Fail : Text Box to enter input does not present on the Google Search");

                searchInputField.Click();
                searchInputField.SendKeys("Gmail");

                var searchButton = waitableDriver.GetElementByCssSelector(@"button[id^='googleSearchButton_']");
                FrameworkUnitTestAssertion.AssertNotNull(searchButton, @"Fail : 'Search' button not found on the Google Search silver part section");
                searchButton.Click();

                // The page's handle is kept so that it can be told apart from the new tab and
                // returned to at the end.
                var parentTab = driver.CurrentWindowHandle;
                string newTab = null;

                var defaultWait = new WebDriverWait(driver, new TimeSpan(0, 0, 5));
                // Waits up to five seconds for exactly two open handles: the page and the tab the
                // search opened.
                defaultWait.Until(d => driver.WindowHandles.Count == 2);

                var handles = driver.WindowHandles;

                // The handle that does not equal parentTab is taken as the new tab.
                foreach (var handle in handles)
                {
                    if (handle != parentTab)
                    {
                        newTab = handle;
                    }
                }

                driver.SwitchTo().Window(newTab);

                // Checks only that the URL contains 'Gmail'; the rest of the search address is not
                // compared.
                FrameworkUnitTestAssertion.Assert(driver.Url.Contains("Gmail"),
                    $"Expected URL doesn't match with the URL of the New Opened Window.Expected search is 'Gmail on google' must present in '{driver.Url}'");

                // Close shuts just the current tab, so the switch back is needed before the driver
                // is used again.
                driver.Close();
                driver.SwitchTo().Window(parentTab);

                exceptionHolder.Assert();
            });
        }
    }
}
