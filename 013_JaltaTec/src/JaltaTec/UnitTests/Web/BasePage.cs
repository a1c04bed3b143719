using System;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Linq;
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium;
using OpenQA.Selenium.Interactions;
using OpenQA.Selenium.Remote;
using OpenQA.Selenium.Support.UI;
using JaltaTec.UnitTests.Web.Extenders;
using JaltaTec.UnitTests.Web.PageModels;
using JaltaTec.UnitTests.Web.PageModels.Common;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web.Utils;

namespace JaltaTec.UnitTests.Web
{
    /// <summary>
    /// Page-object base holding the shared driver; the window handle captured at construction is
    /// what SwitchToNextWindow skips and SwitchBack returns to.
    /// </summary>
    public abstract class BasePage
    {
        protected RemoteWebDriver _driver;
        protected WebDriverWait _waitableDriver;
        private string _currentWindowHandle;
        public virtual string Portal => "H";
        /// <summary>
        /// Created lazily from _driver on first use, so a page built with the parameterless
        /// constructor must set _driver before anything waits.
        /// </summary>
        protected virtual WebDriverWait WaitableDriver { get => _waitableDriver ?? (_waitableDriver = WebTestsHelper.GetWaitableDriver(_driver)); set=> _waitableDriver = value; }

        public string Title => _driver.Title;
        
        protected BasePage()
        {
        }

        protected BasePage(RemoteWebDriver driver)
        {
            _driver = driver;
            // Captured once here, so it stays the window that was current when this page object
            // was made, even after later switches.
            _currentWindowHandle = driver.CurrentWindowHandle;
        }

        protected BasePage(BasePage page)
        : this(page._driver)
        {
        }

        protected IWebElement FindElementByCss(string cssSelector, bool assertNotNull = true, int? timeoutInSeconds = null)
        {
            // A given timeout builds a fresh wait for this call only; otherwise the shared wait is
            // used. UntilWithoutTimeout is relied on to return null rather than throw, so the
            // assertion below reports the failure.
            IWebElement result = timeoutInSeconds != null
                ? new WebDriverWait(_driver, TimeSpan.FromSeconds(timeoutInSeconds.GetValueOrDefault())).UntilWithoutTimeout(d => d.FindElementSafe(By.CssSelector(cssSelector)))
                : WaitableDriver.UntilWithoutTimeout(d => d.FindElementSafe(By.CssSelector(cssSelector)));

            if (assertNotNull) FrameworkUnitTestAssertion.AssertNotNull(result, $"Element is not found by css selector: '{cssSelector}'");
            return result;
        }

        protected IWebElement FindElementByCss(IWebElement parent, string cssSelector, bool assertNotNull = true)
        {
            // Fails at once with a clear message instead of waiting out the full timeout on a null
            // parent.
            if (parent == null) throw new FrameworkAssertion("Parent element is null.");

            IWebElement result = WaitableDriver
                .UntilWithoutTimeout(d => parent.FindElementSafe(By.CssSelector(cssSelector)));

            if (assertNotNull) FrameworkUnitTestAssertion.AssertNotNull(result, $"Element is not found by css selector '{cssSelector}' with parent");
            return result;
        }

        protected ReadOnlyCollection<IWebElement> FindElementsByCss(string cssSelector, bool assertNotEmpty = true)
        {
            return FindElementsByCss(null, cssSelector, assertNotEmpty);
        }

        protected ReadOnlyCollection<IWebElement> FindElementsByCss(IWebElement parent, string cssSelector, bool assertNotEmpty = true)
        {            
            // FindElements returns an empty collection rather than null, so the wait can end on an
            // empty result; an empty list is caught by the count assertion only when
            // assertNotEmpty is set.
            ReadOnlyCollection<IWebElement> result = parent == null
                ? WaitableDriver.UntilWithoutTimeout(d => d.FindElements(By.CssSelector(cssSelector)))
                : WaitableDriver.UntilWithoutTimeout(d => parent.FindElements(By.CssSelector(cssSelector)));

            if (assertNotEmpty)
            {
                FrameworkUnitTestAssertion.AssertNotNull(result, $"No elements are found by css selector '{cssSelector}'");
                FrameworkUnitTestAssertion.Assert(result.Count != 0, $"No elements are found by css selector '{cssSelector}'");
            }

            return result;
        }

        /// <summary>
        /// Checks if the provided script has a concern with stale element and if so re-runs the operation one more time
        /// </summary>
        /// <param name="action">Usually a script to ber run with WebDriverWait.Untill(..)</param>
        public void DoSafeFromStaling(Action action)
        {
          WebTestsHelper.DoSafeFromStaling(WaitableDriver, action);
        }

        /// <summary>
        ///     Waits for an element to be visible
        /// </summary>
        /// <param name="waitableDriver">Web driver object with initialized settings for polling</param>
        /// <param name="script">JavaScript selector</param>
        /// <param name="name">Log element name can be used in assert text</param>
        public static IWebElement ShouldBeVisible(WebDriverWait waitableDriver, string script, string name)
        {
            return ShouldBeVisibleOrNot(waitableDriver, script, name, true);
        }

        /// <summary>
        ///     Waits for an element to be hidden
        /// </summary>
        /// <param name="waitableDriver">Web driver object with initialized settings for polling</param>
        /// <param name="script">JavaScript selector</param>
        /// <param name="name">Log element name can be used in assert text</param>
        public static IWebElement ShouldBeHidden(WebDriverWait waitableDriver, string script, string name)
        {
            return ShouldBeVisibleOrNot(waitableDriver, script, name, false);
        }

        /// <summary>
        ///     Waits for an element to be or not to be visible
        /// </summary>
        /// <param name="waitableDriver">Web driver object with initialized settings for polling</param>
        /// <param name="script">JavaScript selector</param>
        /// <param name="name">Log element name can be used in assert text</param>
        /// <param name="visible">Whether element ahall be visible or not visible</param>
        public static IWebElement ShouldBeVisibleOrNot(WebDriverWait waitableDriver, string script, string name,
            bool visible)
        {
            try
            {
                IWebElement element = null;

                // The element is captured inside the predicate so the assertions after the wait
                // can check the last value seen, even if the wait ended without success.
                waitableDriver.UntilWithoutTimeout(d =>
                    {
                        try
                        {
                            if (!(d is IJavaScriptExecutor jse)) throw new Exception("WebDriverWait is not IJavaScriptExecutor");

                            element = (IWebElement) jse.ExecuteScript(script);
                            // Visible means present, displayed and enabled; hidden only requires
                            // absent or not displayed, so a disabled but displayed element counts
                            // as neither.
                            if (visible) return element != null && element.Displayed && element.Enabled;

                            return element == null || !element.Displayed;
                        }
                        catch
                        {
                            // Any script or stale-element error counts as not yet satisfied, so
                            // polling continues instead of ending the wait.
                            return false;
                        }
                    });

                if (visible)
                {
                    FrameworkUnitTestAssertion.AssertNotNull(element, $"'{name}' is not found");
                    FrameworkUnitTestAssertion.Assert(element.Displayed && element.Enabled, $"'{name}' is not visible");
                }
                else
                {
                    FrameworkUnitTestAssertion.Assert(element == null || !element.Displayed, $"'{name}' is visible");
                }

                return element;
            }
            catch (TimeoutException)
            {
                // The same message mentions visible even when hidden was requested.
                FrameworkUnitTestAssertion.AssertAlways("Timeout waiting for element '{0}' to be visible", name);
                return null;
            }
        }

        protected virtual void HideToolTipAndClick(IWebElement el, BasePage page, string tooltipText)
        {
            SuggestionTooltip tooltip = new SuggestionTooltip(page);
            el.Hover();
            // Waits for the tooltip shown by hovering to be gone before clicking, so the click
            // lands on the element and not on the tooltip.
            WaitUntil(() => tooltip.GetUIToolTip(tooltipText) == null);
            el.Click();
        }

        /// <summary>
        ///     Waits for the element to be visible
        /// </summary>
        /// <param name="waitableDriver">Web driver object with initialized settings for polling</param>
        /// <param name="script">JavaScript selector</param>
        /// <param name="name">Log element name can be used in assert text</param>
        public static bool WaitToBeVisible(WebDriverWait waitableDriver, string script, string name)
        {
            try
            {
                IWebElement element = null;

                // Until throws on timeout, which is caught below and returned as false instead of
                // failing the test.
                waitableDriver.Until(d =>
                    {
                        try
                        {
                            if (!(d is IJavaScriptExecutor jse)) throw new Exception("WebDriverWait is not IJavaScriptExecutor");

                            element = (IWebElement) jse.ExecuteScript(script);
                            return element != null && element.Displayed && element.Enabled;
                        }
                        catch
                        {
                            return false;
                        }
                    }
                );
                // Re-reads the element state after the wait, so an element that went stale in
                // between makes the call return false via the catch.
                return element.Displayed && element.Enabled;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        ///     Waits up to 60 seconds for a visibility status on element finded by provided script
        /// </summary>
        /// <param name="script">JavaScript selector</param>
        /// <param name="name">Log element name can be used in assert text</param>
        /// <param name="visible">Whether element ahall be visible or not visible</param>
        protected IWebElement EnsureElementIsVisibleByScript(string script, string name, bool visible = true)
        {
            return ShouldBeVisibleOrNot(WaitableDriver, script, name, visible);
        }

        /// <summary>
        ///     Waits for an element to be visible and have expected text
        /// </summary>
        /// <param name="script">JavaScript selector</param>
        /// <param name="name">Log element name can be used in assert text</param>
        /// <param name="text">Expected textual content of an element</param>
        /// <param name="waitDriver">Optional. If is not provided than is taken from base page</param>
        /// <param name="assertIfFailed">If assert if element wait is failed</param>
        protected void EnsureElementHasTextBySript(string script, string name, string text, WebDriverWait waitDriver = null, bool assertIfFailed = true)
        {
            try
            {
                IWebElement element = null;

                (waitDriver ?? WaitableDriver).Until(d =>
                    {
                        if (!(d is IJavaScriptExecutor jse)) throw new Exception("WebDriverWait is not IJavaScriptExecutor");

                        element = (IWebElement) jse.ExecuteScript(script);

                        // Matches either visible text or the value attribute, so input fields and
                        // plain elements can both be checked.
                        return element != null && element.Displayed && element.Enabled
                                               && (element.Text == text || element.GetAttribute("value") == text);
                    }
                );

                if (assertIfFailed)
                {
                    FrameworkUnitTestAssertion.Assert(element != null && element.Displayed && element.Enabled, $"'{name}' is not visible");
                    FrameworkUnitTestAssertion.Assert(element.Text == text || element.GetAttribute("value") == text, $"'{text}' has unexpected text: ");
                }
            }
            catch (Exception ex)
            {
                // A timeout is reported here only when assertIfFailed is set; otherwise the method
                // returns quietly and the caller cannot tell it failed.
                if (assertIfFailed)
                {
                    FrameworkUnitTestAssertion.AssertAlways("Failed waiting for an element '{0}' to be visible due to an error: {1}", name, ex.Message);
                }
            }
        }

        /// <summary>
        ///     Waits up to 60 seconds for the script result to equal provided expected number
        /// </summary>
        /// <param name="script">JavaScript selector</param>
        /// <param name="expectedNumber">Expected int from the script execution result</param>
        /// <param name="assertMessage">Optional. If is not provided than a default message is used</param>
        protected void EnsureScriptResultEqualsNumber(string script, int expectedNumber, string assertMessage = null)
        {
            var result = 0;

            WaitableDriver.Until(d =>
                {
                    var numberObj = ((IJavaScriptExecutor) d).ExecuteScript(script);
                    // A null script result keeps polling rather than converting to 0.
                    if (numberObj == null) return false;
                    // ChangeType accepts long or double results from the script; for example 3L
                    // becomes 3.
                    result = (int) Convert.ChangeType(numberObj, typeof(int));
                    return result == expectedNumber;
                }
            );
            FrameworkUnitTestAssertion.Assert(result == expectedNumber, assertMessage ?? $"Script returns a different number {result} than expected {expectedNumber}");
        }

        protected bool IsElementActive(IWebElement element)
        {
            return _driver.SwitchTo().ActiveElement().Equals(element);
        }

        protected bool IsElementActiveWithWait(IWebElement element, TimeSpan? timeout = null)
        {
            var result = false;

            if (timeout == null)
            {
                // Two-second default keeps focus checks short compared with the shared wait
                // timeout.
                timeout = TimeSpan.FromSeconds(2);
            }

            // The assignment inside the predicate keeps the last check's result, so false is
            // returned after a timeout when UntilWithoutTimeout does not throw.
            WaitUntil(() => result = IsElementActive(element), timeout);

            return result;
        }

        #region Standard methods/Actions

        /// <summary>
        ///     Read element with default wait timeout:60 seconds 
        /// </summary>
        /// <param name="selector">CSS selector</param>
        /// <returns></returns>
        public virtual IWebElement GetElementByCss(string selector)
        {
            // Builds a new waitable driver on each call instead of using the shared
            // WaitableDriver, so timeout changes made through WaitUntil do not apply here.
            return WebTestsHelper.GetWaitableDriver(_driver).GetElementByCssSelector(selector, false);
        }

        public virtual T GetComponentByID<T>(string componentId) where T : BaseSubPage
        {
            // T must have a constructor taking this page and a string id; otherwise Activator
            // throws at runtime.
            return (T) Activator.CreateInstance(typeof(T), this, componentId);
        }

        /// <summary>
        ///     Wait until <paramref name="action" />
        /// </summary>
        /// 
        /// <param name="action"> Predicate  </param>
        ///  
        /// <param name="timeout"> Optional timeout. If is not set, than default timeout is used </param>
        public void WaitUntil(Func<bool> action, TimeSpan? timeout = null)
        {
            // The shared wait's timeout is changed only for this call and restored in finally, so
            // an exception in the predicate cannot leave later waits with the shorter or longer
            // value.
            var defaultTimeOut = WaitableDriver.Timeout;
            if (timeout != null)
            {
                WaitableDriver.Timeout = timeout.Value;
            }

            try
            {
                WaitableDriver.UntilWithoutTimeout(d => action());
            }
            finally
            {
                WaitableDriver.Timeout = defaultTimeOut;
            }
        }

        /// <summary>
        ///     Wait until an element is mounted in a DOM and present
        /// </summary>
        /// <param name="locator"></param>
        public void WaitToBeMounted(By locator)
        {
            WaitableDriver.UntilWithoutTimeout(driver => _driver.FindElementSafe(locator) != null);
        }

        /// <summary>
        ///     Waits for the expected css value to match and takes timeout and test message as optional parameters.
        /// </summary>
        /// <param name="element"></param>
        /// <param name="css"></param>
        /// <param name="value"></param>
        /// <param name="message"></param>
        /// <param name="timeout"></param>
        /// <param name="matchEquals">Value matching conditions: Equals or Contains</param>
        /// <param name="spans">The value may also be on one of the spans inside the element</param>
        /// <param name="includeTolorableMargin">Values in px match within one pixel</param>
        /// <param name="isRgb">Colours match as "rgb(r, g, b)" whatever form the browser gives</param>
        public virtual void AssertCssValue(IWebElement element, string css, string value, string message,
            int timeout = 2, bool matchEquals = true, bool spans = false, bool includeTolorableMargin = false, bool isRgb = false)
        {
            string cssValue = null;
            var result = false;
            bool Matches(IWebElement e)
            {
                cssValue = CssHelper.GetCssValue(_driver, e, css);
                if (isRgb) return cssValue != null && WebElementHelper.AssertColorOfElement(cssValue, value);
                if (includeTolorableMargin && double.TryParse(cssValue?.Replace("px", ""), out var found)
                    && double.TryParse(value.Replace("px", ""), out var expected)) return Math.Abs(found - expected) <= 1;
                // In Contains mode a null CSS value throws inside the predicate.
                return matchEquals ? string.Equals(cssValue, value) : cssValue.Contains(value);
            }

            DoSafeFromStaling(() =>
            {
                WaitUntil(() => result = Matches(element) || spans && element.FindElements(By.TagName("span")).Any(Matches),
                    TimeSpan.FromSeconds(timeout));

                // The assertion runs inside the stale-safe wrapper so a stale element during the
                // check is retried together with the wait.
                FrameworkUnitTestAssertion.Assert(result,
                    $"Message:{message}, Expected Css Value '{value}', Found Css Value: '{cssValue}'");
            });
        }

        /// <summary>
        ///     Return true if font-family contain a specific font
        /// </summary>
        /// <param name="element">Element that uses the font</param>
        /// <param name="value">font-family searched</param>
        /// <returns></returns>
        public bool HasFontFamily(IWebElement element, string value)
        {
            var Families = element.GetCssValue("font-family").Split(',');

            // Case-insensitive substring match on each comma-separated family, so "arial" matches
            // "Arial Black".
            return Families.Any(x => x.ToLower().Contains(value.ToLower()));
        }

        /// <summary>
        ///     Waits up to 2 seconds for validation error to appear
        /// </summary>
        /// <param name="timeout">Custom time to wait for the error modal</param>
        /// <returns></returns>
        public ErrorDialog GetErrorDialog(TimeSpan? timeout = null)
        {
            WaitUntil(() => _driver.FindElementSafe(By.ClassName("error-dialog")) != null, timeout ?? TimeSpan.FromSeconds(2));

            // Checked again after the wait because the wait may end without the dialog; null means
            // no dialog appeared.
            if (_driver.FindElementSafe(By.ClassName("error-dialog")) == null) return null;
            return new ErrorDialog(this);
        }

        private ReadOnlyCollection<string> AllWindowHandles => _driver.WindowHandles;

        public NewWindowPage SwitchToWindowByIndex(int index)
        {
            // Index follows the driver's WindowHandles order; an index out of range throws.
            _driver.SwitchTo().Window(AllWindowHandles[index]);
            return new NewWindowPage(_driver);
        }

        /// <summary>
        ///     Switch In-process
        /// </summary>
        /// <returns></returns>
        public NewWindowPage SwitchToNextWindow()
        {
            string handle = null;
            // Picks the first handle other than the one captured at construction; with more than
            // two windows this may not be the newest one.
            WaitUntil(() => (handle = AllWindowHandles.FirstOrDefault(s => s != _currentWindowHandle)) != null);
            if (handle == null)
            {
                throw new Exception("Next window not found");
            }

            _driver.SwitchTo().Window(handle);
            return new NewWindowPage(_driver);
        }

        public NewWindowPage SwitchToWindowByName(string windowName)
        {
            _driver.SwitchTo().Window(windowName);
            return new NewWindowPage(_driver);
        }

        public bool IsWindowCountMatched(int expectedWindowCount)
        {
            var isCountMatched = false;
            // The last comparison is returned, so false after the wait times out.
            WaitUntil(() => isCountMatched = GetWindowCount() == expectedWindowCount);
            return isCountMatched;
        }

        public int GetWindowCount()
        {
            return AllWindowHandles.Count;
        }

        public void SwitchBack()
        {
            _driver.SwitchTo().Window(_currentWindowHandle);
        }

        public void NavigateBack()
        {
            _driver.Navigate().Back();
        }

        public void NavigateForward()
        {
            _driver.Navigate().Forward();
        }

        public virtual void Tabout()
        {
            SendKey(Keys.Tab);
        }

        public void RefreshBrowser()
        {
            _driver.Navigate().Refresh();
        }

        public void NavigateToURL(string url)
        {
            _driver.Navigate().GoToUrl(url);
        }

        public string WindowTitle()
        {
            return _driver.Title;
        }

        public virtual void Close()
        {
            _driver.Close();
        }

        public string GetCurrentURL()
        {
            return _driver.Url;
        }

        public bool IsURLContains(string expectedURL)
        {
            var isMatched = false;
            WaitUntil(() => isMatched = GetCurrentURL().Contains(expectedURL));
            return isMatched;
        }

        public Size GetWindowSize()
        {
            return _driver.Manage().Window.Size;
        }

        public virtual void SendKey(string Keys)
        {
            new Actions(_driver).SendKeys(Keys).Perform();
        }

        public virtual void WaitUntilSpinnerGone()
        {            
            const string overlayClassNameSelector = "ui-dialog-content-overlay";

            //Wait for the spinner to appear
            WebDriverWait waitableDriver = WebTestsHelper.GetWaitableDriver(_driver, timeout: 2);
            waitableDriver.UntilWithoutTimeout(d => _driver.FindElementSafe(By.ClassName(overlayClassNameSelector)) != null);

            //Wait for the spinner to disappear
            DoSafeFromStaling(() =>
            {
                WaitUntil(() =>
                {
                    var spinner = _driver.FindElementSafe(By.ClassName(overlayClassNameSelector));
                    return spinner == null || spinner.IsStale() || !spinner.Displayed;
                });
            });

        }        

        public virtual void WaitForPortalSpinner(TimeSpan? timeOut = null)
        {
            const string overlayIdSelector = "loading-overlay";

            //Wait for the spinner to appear
            WebDriverWait waitableDriver = WebTestsHelper.GetWaitableDriver(_driver, timeout: 2);
            // Appearance is detected by class name here, while disappearance below is detected by
            // id with the same string, so the two checks can match different elements.
            waitableDriver.UntilWithoutTimeout(d => _driver.FindElementSafe(By.ClassName(overlayIdSelector)) != null);

            //Wait for the spinner to disappear
            WaitUntil(() => _driver.FindElementSafe(By.Id(overlayIdSelector)) == null, timeOut ?? TimeSpan.FromSeconds(10));
        }               
        
        public RemoteWebDriver GetDriver()
        {
            return _driver;
        }
        #endregion
    }
}
