/*
 * Selenium test that opens a portal page holding a Google Map Search control, types a place name,
 * presses Search and checks the tab that opens. The control is found by its component id, while
 * the input and button are found by id prefix, since the selectors only fix the start of their
 * ids. After the click the test waits for a second window handle, switches to it and checks its
 * URL. It then closes that tab and switches back, so the driver ends on the page it started from.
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
    /// Test class to test Google Map Search Integration Page control.
    /// </summary>
    [FrameworkUnitTestCategory("Page Controls")]
    [TestFixture]
    public class GoogleMapSearchIntegrationControlWebTest : BaseUnitTest
    {
        /// <summary>
        /// To test BasicTextPage which contains "Google Map Search" control .
        /// </summary>
        [Test]
        public void GoogleMapSearchPageControlTest()
        {
            WebTestRunner.RunTest(driver =>
            {
                WebDriverWait waitableDriver = new WebDriverWait(driver, TimeSpan.FromSeconds(WebTestsHelper.TimeOut));
                ExceptionHolder exceptionHolder = new ExceptionHolder();

                HomePage page = new HomePage(driver, "38c8cc66-40da-11e9-9c72-902b34b3f4ae", "BasicTestPage");
                page.WaitForPortalSpinner(TimeSpan.FromSeconds(5));
                // The :visible filter requires the control to be rendered and shown, not only
                // present in the markup.
                var googleMapSearchElement = waitableDriver.GetElementByCssSelector(@"[data-component-id='28baa198-ac8b-4a05-89ed-2f43c397da16']:visible");
                FrameworkUnitTestAssertion.AssertNotNull(googleMapSearchElement, @"Fail : 'Google Map Search' control does not render on the page");

                var searchInputField = waitableDriver.GetElementByCssSelector(@"input[id^='googleMapSearchText_']");
                FrameworkUnitTestAssertion.AssertNotNull(searchInputField, @"Fail : Text Box to enter input does not present on the Google Map search");

                searchInputField.Click();
                searchInputField.SendKeys("India");

                var searchButton = waitableDriver.GetElementByCssSelector(@"button[id^='googleMapSearchButton_']");
                FrameworkUnitTestAssertion.AssertNotNull(searchButton, @"Fail : 'Search' button not found on the Google Map Search silver part section");
                searchButton.Click();

                // The current handle is stored before waiting so the new tab can be told apart
                // from it.
                var parentTab = driver.CurrentWindowHandle;
                string newTab = null;

                var defaultWait = new WebDriverWait(driver, new TimeSpan(0, 0, 5));
                // Waits up to five seconds for exactly two handles, so the check assumes the page
                // was the only open window when the search ran.
                defaultWait.Until(d => driver.WindowHandles.Count == 2);

                var handles = driver.WindowHandles;

                // With two handles, the one that differs from parentTab is the tab the search
                // opened.
                foreach (var handle in handles)
                {
                    if (handle != parentTab)
                    {
                        newTab = handle;
                    }
                }

                driver.SwitchTo().Window(newTab);

                // Only checks that the URL contains the search term 'India', not the full maps
                // path named in the message.
                FrameworkUnitTestAssertion.Assert(driver.Url.Contains("India"),
                   $"Expected URL doesn't match with the URL of the New Opened Window.Expected is that 'www.google.com/maps/place/India' must present in '{driver.Url}'");

                // Closes only the new tab, then switches back to parentTab, because Close leaves
                // the driver pointing at a closed window.
                driver.Close();
                driver.SwitchTo().Window(parentTab);

                exceptionHolder.Assert();
            });
        }
    }
}
