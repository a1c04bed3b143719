using OpenQA.Selenium;
using OpenQA.Selenium.Support.UI;
using System;
using JaltaTec.UnitTests.Tests.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium.Interactions;
using OpenQA.Selenium.Internal;
using OpenQA.Selenium.Remote;

namespace JaltaTec.UnitTests.Web.Extenders
{
    /// <summary>
    /// Extension helpers for WebDriver and WebDriverWait that turn "not found" and wait timeouts
    /// into null results, so callers test for null instead of catching Selenium exceptions.
    /// </summary>
    public static class WebDriverExtender
    {
        /// <summary>
        /// WebDriverWait method to keep waiting until the parameter condition is false or throw exception.
        /// But this method returns null if the exception is throwed, instead of returning an exception
        /// </summary>
        /// <typeparam name="TResult">Result returned from the condition method</typeparam>
        /// <param name="webDriverWait">WebDriverWait instance</param>
        /// <param name="condition">Condition that need to satisfy the wait</param>
        /// <returns>Returns an instance of <typeparamref name="TResult"/> or null</returns>
        public static TResult UntilWithoutTimeout<TResult>(this WebDriverWait webDriverWait, Func<IWebDriver, TResult> condition)
        {
            try
            {
                // Until keeps calling the condition until it returns a non-null, non-false value
                // or the wait's timeout passes; other exceptions that the wait does not ignore
                // still propagate.
                return webDriverWait.Until(condition);
            }
            catch (WebDriverTimeoutException)
            {
                // On timeout this yields null for reference types, but default(T) for value types,
                // so a bool condition that never held comes back as false.
                return default;
            }
        }

        /// <summary>
        ///  WebDriver extender method. Find element method that returns a null if an element is not found or
        ///  returns element if it's fonud.
        /// </summary>
        /// <param name="webDriver">WebDriver instance</param>
        /// <param name="by">WebElement search parameter</param>
        /// <returns>Returns a found web element or null if not found</returns>
        public static IWebElement FindElementSafe(this IWebDriver webDriver, By by)
        {
            try
            {
                // NoSuchElementException derives from NotFoundException, so a missing element ends
                // up here; a stale or invalid selector still throws.
                return webDriver.FindElement(by);
            }
            catch (NotFoundException)
            {
                return null;
            }
        }

        // <summary>
        // Waits a maximum of the timeout specified(defaults to 10 seconds) for an element to exist
        // This should be used.
        // Use this instead of FindElementSafe and Thread.Sleep()
        // </summary>
        // <param name="webDriver">The web driver</param>
        // <param name="by">Selenium handle for the web element you are waiting to be found</param>
        // <param name="timeout">The time to wait until the element is found. This defaults to ten seconds</param>
        // <returns>The element that was found. If the element was not found then null is returned</returns>
        public static IWebElement FindElementSafeWithWait(this IWebDriver webDriver, By by, int timeout = 10)
        {
            IWebElement element = null;
            // The lambda writes the outer variable on every poll, so after the wait it holds the
            // last lookup, which is null when the element never appeared within the timeout.
            Helpers.WaitUntil(
                () =>
                    {
                        element = webDriver.FindElementSafe(@by);

                        // return true if the element is not null (found)
                        return element != null;
                    },
                 timeout);
            return element;
        }


        /// <summary>
        /// WebDriver extender method. Find element method that returns a null if an element is not found or
        /// returns element if it's fonud. And assert on presence of the element.
        /// </summary>
        /// <param name="webDriver">WebDriver instance</param>
        /// <param name="by">WebElement search parameter</param>
        /// <param name="message">Message that will be reported on failure</param>
        /// <returns>Returns a found web element or null if not found</returns>
        public static IWebElement FindAndAssertElement(this IWebDriver webDriver, By @by, string message)
        {
            // This looks up the element once with no waiting, so an element that renders shortly
            // after the call fails the assertion.
            var element = FindElementSafe(webDriver, @by);
            FrameworkUnitTestAssertion.AssertNotNull(element, message);
            return element;
        }

        /// <summary>
        ///  WebDriverWait extender method that executes script that return an element and assert result on null.
        /// </summary>
        /// <param name="driver">WebDriverWait instance</param>
        /// <param name="javascript">Non-wrapped javascript. When passing arguments, than use standard conventions like arguments[0], etc.</param>
        /// <param name="args">List of arguments. 1st argument by index 0, 2nd argument by index 1, etcs.</param>
        /// <param name="assertNotNull">True if element is expected, false if not</param>
        /// <param name="assertNullMessage">Message to fail with</param>
        /// <returns>Returns an instance of <typeparamref name="IWebElement"/></returns>
        public static IWebElement GetElementByJavaScript(this WebDriverWait driver, string javascript, object[] args, bool assertNotNull, string assertNullMessage)
        {
            // The script runs inside the wait, so a null result (element not there yet) makes
            // Until poll again until the wait's own timeout.
            var element = driver.UntilWithoutTimeout(wd =>
            {
                var jsf = wd as IJavaScriptExecutor;
                // This throws from inside the wait; unless the wait ignores this exception type,
                // it escapes at once instead of being retried.
                if (jsf == null) throw new Exception("WebDriverWait is not IJavaScriptExecutor");
                // A null args array is never passed as a script argument, so scripts called
                // without arguments must not refer to arguments[0].
                if (args == null) return jsf.ExecuteScript(javascript) as IWebElement;
                // A non-element script result is turned into null by "as", so the wait keeps
                // polling and the call ends up returning null on timeout.
                return jsf.ExecuteScript(javascript, args) as IWebElement;
            });

            // With assertNotNull false, a null result is returned silently and the caller has to
            // handle it.
            if (assertNotNull)
                FrameworkUnitTestAssertion.AssertNotNull(element, assertNullMessage);

            return element;
        }

        /// <summary>
        /// Runs a script without arguments that returns an element; with assertNotNull (or an error
        /// message) a missing element fails with that message.
        /// </summary>
        public static IWebElement GetElementByJavaScript(this WebDriverWait driver, string javascript, bool assertNotNull = false, string msgOnRetryTimeout = null, string errorMessage = null)
        {
            return driver.GetElementByJavaScript(javascript, null, assertNotNull || errorMessage != null, msgOnRetryTimeout ?? errorMessage);
        }

        /// <summary>
        /// Runs a script that returns an element, the element given being its arguments[0].
        /// </summary>
        public static IWebElement GetElementByJavaScript(this WebDriverWait driver, string javascript, IWebElement argument)
        {
            return driver.GetElementByJavaScript(javascript, new object[] { argument }, false, null);
        }

        /// <summary>
        /// WebDriverWait extender method that executes script that return an element by ID and assert result on null.
        /// </summary>
        /// <param name="driver">WebDriverWait instance</param>
        /// <param name="id">Element ID</param>
        /// <param name="assertNotNull">True if element is expected, false if not</param>
        /// <returns>Returns an instance of <typeparamref name="IWebElement"/></returns>
        public static IWebElement GetElementById(this WebDriverWait driver, string id, bool assertNotNull = false)
        {
            // The page must load jQuery for the $ calls here and below. The id is pasted in
            // unescaped, so characters with selector meaning (dots, colons, quotes) change the
            // query; "[0]" gives undefined, which arrives as null, when nothing matches.
            return driver.GetElementByJavaScript($"return $(\"#{id}\")[0]", null, assertNotNull, $"Element with Id '{id}' is missing");
        }

        /// <summary>
        /// WebDriverWait extender method that executes script that return an element by ID and assert result on null.
        /// </summary>
        /// <param name="driver">WebDriverWait instance</param>
        /// <param name="parent">Element parent</param>
        /// <param name="id">Element ID</param>
        /// <param name="assertNotNull">True if element is expected, false if not</param>
        /// <returns>Returns an instance of <typeparamref name="IWebElement"/></returns>
        public static IWebElement GetElementByIdAndParent(this WebDriverWait driver, IWebElement parent, string id, bool assertNotNull = false)
        {
            // Only descendants of the parent are searched, and the parent goes in as arguments[0],
            // not as text.
            return driver.GetElementByJavaScript($"return $(arguments[0]).find(\"#{id}\")[0]"
                ,new object[] { parent }, assertNotNull, $"Element with Id '{id}' is missing");
        }

        /// <summary>
        /// WebDriverWait extender method that executes script that return an element by CssSelector and assert result on null.
        /// </summary>
        /// <param name="driver">WebDriverWait instance</param>
        /// <param name="cssSelector">CssSelector to find element</param>
        /// <param name="assertNotNull">True if element is expected, false if not</param>
        /// <returns>Returns an instance of <typeparamref name="IWebElement"/></returns>
        public static IWebElement GetElementByCssSelector(this WebDriverWait driver, string cssSelector, bool assertNotNull = false)
        {
            // The selector sits inside double quotes in the script, so a selector that has its own
            // double quotes breaks the script.
            return driver.GetElementByJavaScript($"return $(\"{cssSelector}\")[0]", null, assertNotNull, $"Element is not found by css selector: '{cssSelector}'");
        }

        /// <summary>
        /// WebDriverWait extender method that executes script that return an element by CssSelector and assert result on null.
        /// </summary>
        /// <param name="driver">WebDriverWait instance</param>
        /// <param name="parent">Element parent</param>
        /// <param name="cssSelector">CssSelector to find element</param>
        /// <param name="assertNotNull">True if element is expected, false if not</param>
        /// <returns>Returns an instance of <typeparamref name="IWebElement"/></returns>
        public static IWebElement GetElementByCssSelector(this WebDriverWait driver, IWebElement parent, string cssSelector, bool assertNotNull = false)
        {
            // With a null parent no arguments are passed, arguments[0] is undefined in the script,
            // and $(undefined).find matches nothing, so the result is null.
            return driver.GetElementByJavaScript($"return $(arguments[0]).find(\"{cssSelector}\")[0]", parent != null ? new object[] {parent} : null, assertNotNull, $"Element is not found by css selector: '{cssSelector}' with parent");
        }

        /// <summary>
        /// WebDriverWait extender method that executes script that return an element by CssSelector and it's number in the list assert result on null.
        /// </summary>
        /// <param name="driver">WebDriverWait instance</param>
        /// <param name="element">WebDirect element to search elements from</param>
        /// <param name="cssSelector">CssSelector to find element</param>
        /// <param name="elementNumber">Element number in the list to get</param>
        /// <param name="assertNotNull">True if element is expected, false if not</param>
        /// <returns>Returns an instance of <typeparamref name="IWebElement"/></returns>
        public static IWebElement GetElementByCssSelectorAndNumber(this WebDriverWait driver, IWebElement element, string cssSelector, int elementNumber = 0, bool assertNotNull = false)
        {
            // elementNumber is a zero-based index into the matches in document order; an index
            // past the end yields null. For example, 2 selects the third match.
            return driver.GetElementByJavaScript($"return $(arguments[0]).find(\"{cssSelector}\")[{elementNumber}]", new object[] { element }, assertNotNull, $"Element is not found by css selector: '{cssSelector}' with parent and number '{elementNumber}'");
        }

        /// <summary>
        /// WebDriverWait extender method that executes script and returns its result converted to <typeparamref name="T"/>.
        /// </summary>
        /// <typeparam name="T">Result returned from the script</typeparam>
        /// <param name="driver">WebDriverWait instance</param>
        /// <param name="script">Script to execute</param>
        /// <returns>Returns an instance of <typeparamref name="T"/></returns>
        public static T ExecuteScriptWithResult<T>(this WebDriverWait driver, string script)
        {
            // A driver without script support returns null every poll, so the call waits for the
            // whole timeout and then hits the "returned nothing" exception below.
            var result = driver.UntilWithoutTimeout(wd =>
            {
                if (wd is IJavaScriptExecutor javaScriptExecutor)
                {
                    return javaScriptExecutor.ExecuteScript(script);
                }
                return null;
            });
            // A script that returns null or undefined is reported the same way as a timeout; both
            // end here.
            if (result == null) throw new Exception("Script returned nothing");

            // WebDriver brings script numbers back as long or double, so for an int target the
            // fast path fails and the result is converted below.
            if (result is T)
            {
                return (T)result;
            }
            try
            {
                // Convert.ChangeType turns, for example, a long 42 into int 42, where unboxing to
                // int would throw. An out-of-range number throws OverflowException, and an
                // unparsable string throws FormatException; neither is caught here.
                return (T) Convert.ChangeType(result, typeof (T)); //"regular" cast not works here
            }
            catch (InvalidCastException ex)
            {
                throw new Exception("Error converting script execution result to the expected type", ex);
            }
        }

        /// <summary>
        /// WebDriver set Cookie method to skip unsupported browsers error page. Used to adjust automation tests for IE 11
        /// </summary>
        /// <param name="driver">WebDriver instance</param>
        internal static void SetSkipUnsupportedPage(this RemoteWebDriver driver)
        {
            // A cookie applies only to the domain of the page that is currently loaded, so a page
            // from the target site has to be open before this call.
            driver.Manage().Cookies.AddCookie(new Cookie("SKIP_UNSUPPORTED_PAGE", "1"));
        }

        /// <summary>
        /// Verifies that the sourced driver instance identifies the current browser
        /// as Internet Explorer.
        /// </summary>
        /// <param name="driver">Driver instance containing the capabilities against
        /// which to evaluate the current browser.</param>
        /// <returns>Returns <see langword="true" /> when the current browser is
        /// Internet Explorer; otherwise, <see langword="false" />.</returns>
        public static bool IsInternetExplorer(this RemoteWebDriver driver)
        {
            // The comparison ignores case, so "Internet Explorer" and "internet explorer" both
            // match.
            return CapabilitiesHandling.GetBrowserName(driver.Capabilities).Equals("internet explorer", StringComparison.OrdinalIgnoreCase);
        }
    }
}
