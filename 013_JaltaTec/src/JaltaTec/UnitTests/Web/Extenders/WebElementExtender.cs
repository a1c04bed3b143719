using System;
using System.Collections.ObjectModel;
using System.Linq;
using OpenQA.Selenium;
using OpenQA.Selenium.Interactions;
using OpenQA.Selenium.Internal;
using OpenQA.Selenium.Remote;
using JaltaTec.UnitTests.Tests.Utilities;

namespace JaltaTec.UnitTests.Web.Extenders
{
    /// <summary>
    /// Selects which scroll offset ScrollPosition reads.
    /// </summary>
    public enum Scrollposition
    {
        Top,
        Left
    }

    /// <summary>
    /// Extension helpers for IWebElement. Most of them get the driver through IWrapsDriver, so they
    /// need elements created by a driver that implements it.
    /// </summary>
    public static class WebElementExtender
    {
        /// <summary>
        /// Checks if the element is displayed and it is enabled
        /// </summary>
        public static bool IsClickable(this IWebElement element) => element.Displayed && element.Enabled;

        /// <summary>
        /// WebElement extender method. Checks if an element is stale
        /// </summary>
        /// <param name="element">WebElement instance to check</param>
        /// <returns>Returns true if element is stale</returns>
        public static bool IsStale(this IWebElement element)
        {
            try
            {
                // The value is thrown away; reading Displayed is only a probe that raises
                // StaleElementReferenceException once the element has left the DOM.
                var displayed = element.Displayed;
                return false;
            }
            catch (StaleElementReferenceException)
            {
                return true;
            }
        }

        /// <summary>
        /// WebElement extender method. Clears value of the field
        /// </summary>
        /// <param name="element">WebElement instance to clear value of</param>
        public static void ClearValue(this IWebElement element)
        {
            // Ctrl+A selects all of the text first, so Delete removes the whole value and not just
            // one character. This relies on Control being the select-all modifier on the browser's
            // platform.
            element.SendKeys(Keys.Control + "a" + Keys.Delete);
        }

        /// <summary>
        /// WebElement extender method. Find element method that returns a null if an element is not found or
        /// returns element if it's fonud.
        /// </summary>
        /// <param name="webElement">WebDriver instance</param>
        /// <param name="by">WebElement search parameter</param>
        /// <returns>Returns a found web element or null if not found</returns>
        public static IWebElement FindElementSafe(this IWebElement webElement, By by)
        {
            try
            {
                // This searches only within this element's subtree.
                return webElement.FindElement(by);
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
        // <param name="webElement">< The web element>the driver itself with static typed to webelement extender</param>
        // <param name="by">Selenium handle for the web element you are waiting to be found</param>
        // <param name="timeout">The time to wait until the element is found. This defaults to ten seconds</param>
        // <returns>The element that was found. If the element was not found then null is returned</returns>
        public static IWebElement FindElementSafeWithWait(this IWebElement webElement, By by, int timeout = 10)
        {
            IWebElement element = null;
            Helpers.WaitUntil(
                () =>
                {
                    // Each poll searches from the same parent, so a stale parent throws out of the
                    // wait instead of returning null.
                    element = webElement.FindElementSafe(@by);

                    // return true if the element is not null (found)
                    return element != null;
                },
                 timeout);
            return element;
        }

        /// <summary>
        /// Provides means to detect if the html element is empty
        /// </summary>
        /// <returns></returns>
        public static bool IsEmpty(this IWebElement webDriver)
        {
            // The XPath counts descendant elements only, so an element holding nothing but text
            // still counts as empty.
            return webDriver.FindElements(By.XPath(".//*")).Count == 0;
        }
        /// <summary>
        /// WebElement extender that find elements within the webElement
        /// and returns a null if an element is not found or returns elements if it's fonud.
        /// </summary>
        /// <param name="webDriver">WebElement instance</param>
        /// <param name="by">WebElement search parameter</param>
        /// <returns>Returns a found web elements or null if not found</returns>
        public static ReadOnlyCollection<IWebElement> FindElementsSafe(this IWebElement webDriver, By by)
        {
            try
            {
                // FindElements gives an empty collection when nothing matches, so callers should
                // check for both null and empty.
                return webDriver.FindElements(by);
            }
            catch (NotFoundException)
            {
                return null;
            }
        }

        /// <summary>
        ///  WebElement extender method that executes normal click on an element.
        ///  Ignores if an element is null
        /// </summary>
        /// <param name="element">WebElement instance</param>
        public static void SafeClick(this IWebElement element)
        {
            try
            {
                // Null elements are skipped, and the catch below swallows every click failure as
                // well, so the caller never learns whether the click happened.
                if (element != null)
                    element.Click();
            }
            catch (Exception)
            {
                //suppress errors
            }
        }

        /// <summary>
        ///  WebElement extender method that executes real-like click on an element.
        /// Should be used in most cases instead of basic Click()
        /// </summary>
        /// <param name="element">WebElement instance</param>
        public static void ActionClick(this IWebElement element)
        {
            // An element that does not wrap a driver throws NullReferenceException here.
            var remoteDriver =
               (element as IWrapsDriver).WrappedDriver as RemoteWebDriver;
            Actions action = new Actions(remoteDriver);
            // Actions moves the pointer and then clicks, which fires the hover and mouse events a
            // direct Click may skip.
            action.Click(element).Perform();
        }

        /// <summary>
        ///  WebElement extender method that finds out if an element have a part of the class that is in our control.
        /// </summary>
        /// <param name="el">WebElement instance</param>
        /// <param name="className">Class name to find</param>
        /// <returns>Returns <typeparamref name="bool"/> if class is found or not</returns>
        public static bool HasClass(this IWebElement el, string className)
        {
            // A null element counts as lacking the class instead of throwing.
            if (el == null)
                return false;

            // Only exact whole class names match, so "btn" does not match "btn-primary". Classes
            // split on a single space, so tabs or newlines in the attribute can merge two names
            // into one token. An element with no class attribute throws here.
            return el.GetAttribute("class")
                .Split(' ').Contains(className);
        }

        /// <summary>
        ///  WebElement extender method that finds out if an element have a part of the source that we are looking for.
        /// Default is that the source is relative.
        /// </summary>
        /// <param name="el">WebElement instance</param>
        /// <param name="src">Source name to find</param>
        /// <param name="relative">Is source relative</param>
        /// <returns>Returns <typeparamref name="bool"/> if source is found or not</returns>
        public static bool HasSource(this IWebElement el, string src, bool relative = true)
        {
            if (relative)
            {
                // Relative paths become base URL + "/" + src; for example, "img/a.png" turns into
                // "<base>/img/a.png".
                src = Helpers.GetBaseUrl() + "/" + src;
            }

            if (!string.IsNullOrEmpty(src))
            {
                // An absolute src that starts with the handler path under /decisions is trimmed to
                // /Handlers/SvgImage.ashx. Replace removes every "/decisions", not only the first
                // one.
                if (src.StartsWith("/decisions/Handlers/SvgImage.ashx"))
                {
                    src = src.Replace("/decisions", string.Empty);
                }
            }

            // This is a substring test against the element's resolved src, so a partial path also
            // matches. An element with no src attribute throws here.
            return el.GetAttribute("src").Contains(src);
        }

        /// <summary>
        ///  WebElement extender method that hovers mouse over an element.
        /// </summary>
        /// <param name="el">WebElement instance</param>
        /// <returns>Returns <typeparamref name="IWebElement"/> to perform further actions, if needed</returns>
        public static IWebElement Hover(this IWebElement el)
        {
            IWebDriver driver = ((IWrapsDriver)el).WrappedDriver;
            Actions action = new Actions(driver);
            // MoveToElement targets the element's center, so the hover lands in the middle of the
            // element.
            action.MoveToElement(el).Perform();
            return el;
        }

        /// <summary>
        ///  WebElement extender method that focuses on an element.
        /// </summary>
        /// <param name="el">WebElement instance</param>
        /// <returns>Returns <typeparamref name="IWebElement"/> to perform further actions, if needed</returns>
        public static IWebElement Focus(this IWebElement el)
        {
            var driver = (el as IWrapsDriver).WrappedDriver as RemoteWebDriver;

            // A script focus fires focus events without any click, so no click handlers run.
            driver.ExecuteScript("arguments[0].focus()", el);
            return el;
        }

        /// <summary>
        ///  WebElement extender method that finds parent element.
        /// </summary>
        /// <param name="el">WebElement instance</param>
        /// <param name="cssSelector">CssSelector to find element</param>
        /// <returns>Returns <typeparamref name="IWebElement"/>null or found element</returns>
        public static IWebElement FindParent(this IWebElement el, string cssSelector)
        {
            var driver = (el as IWrapsDriver).WrappedDriver as RemoteWebDriver;

            // closest checks the element itself first and then its ancestors, so an element that
            // matches the selector returns itself. The selector sits inside single quotes, so it
            // must not contain single quotes.
            return driver.ExecuteScript("return $(arguments[0]).closest('" + cssSelector + "')[0]", el) as IWebElement;
        }

        /// <summary>
        ///  WebElement extender method that finds sibling element.
        /// </summary>
        /// <param name="el">WebElement instance</param>
        /// <param name="cssSelector">CssSelector to find element</param>
        /// <returns>Returns <typeparamref name="IWebElement"/>null or found element</returns>
        public static IWebElement FindSibling(this IWebElement el, string cssSelector)
        {
            var driver = (el as IWrapsDriver).WrappedDriver as RemoteWebDriver;

            // siblings leaves out the element itself and returns the first match in document
            // order, whether it comes before or after.
            return driver.ExecuteScript("return $(arguments[0]).siblings('" + cssSelector + "')[0]", el) as IWebElement;
        }

        /// <summary>
        ///  WebElement extender method that finds if an element contains a child element.
        /// </summary>
        /// <param name="el">WebElement instance</param>
        /// <param name="locator">Locator to find element</param>
        /// <returns>Returns <typeparamref name="bool"/> if child element is found or not</returns>
        public static bool HasChild(this IWebElement el, By locator)
        {
            try
            {
                // Unlike FindElementSafe, only NoSuchElementException is caught, so other lookup
                // failures, such as a stale parent, still throw.
                el.FindElement(locator);
                return true;
            }
            catch (NoSuchElementException)
            {
                return false;
            }
        }

        /// <summary>
        /// WebElement extender method that scrolls into the found element posiiton.
        /// </summary>
        /// <param name="el">WebElement instance</param>
        /// <returns>Returns <typeparamref name="IWebElement"/> to perform further actions, if needed</returns>
        public static IWebElement ScrollTo(this IWebElement el)
        {
            var driver = (el as IWrapsDriver).WrappedDriver as RemoteWebDriver;

            // Moving the pointer makes the driver scroll the element into view before the move, so
            // it scrolls without a script call.
            new Actions(driver).MoveToElement(el).Perform();
            return el;
        }

        /// <summary>
        ///  WebElement extender method that scrolls into the view and focus an element.
        /// </summary>
        /// <param name="el">WebElement instance</param>
        /// <returns>Returns <typeparamref name="IWebElement"/> to perform further actions, if needed</returns>
        public static IWebElement ScrollIntoView(this IWebElement el)
        {
            var driver = (el as IWrapsDriver).WrappedDriver as RemoteWebDriver;

            // The true argument aligns the element's top with the top of its scrollable ancestor.
            driver.ExecuteScript("arguments[0].scrollIntoView(true)", el);
            return el;
        }

        /// <summary>
        ///  WebElement extender method that calculates scroll position of the element.
        /// </summary>
        /// <param name="element">WebElement instance</param>
        /// <param name="position">Scroll position to check</param>
        /// <returns>Returns <typeparamref name="int"/> scroll position</returns>
        public static int ScrollPosition(this IWebElement element, Scrollposition position)
        {
            var driver = (element as IWrapsDriver).WrappedDriver as RemoteWebDriver;

            //This checks the scrollposition of the element, not the whole window.
            if (position == Scrollposition.Top)
                return Convert.ToInt32(driver.ExecuteScript("return arguments[0].scrollTop", element));
            // Any value other than Top reads the horizontal offset. Fractional offsets are rounded
            // to the nearest integer by Convert.ToInt32.
            return Convert.ToInt32(driver.ExecuteScript("return arguments[0].scrollLeft", element));
        }

        /// <summary>
        ///  WebElement extender method that executes context click on an element.
        /// </summary>
        /// <param name="el">WebElement instance</param>
        /// <returns>Returns <typeparamref name="IWebElement"/> to perform further actions, if needed</returns>
        public static IWebElement ContextClick(this IWebElement el)
        {
            IWebDriver driver = ((IWrapsDriver)el).WrappedDriver;
            Actions action = new Actions(driver);
            // The pointer moves to the element before the right-click, so hover-dependent context
            // menus are already triggered.
            action.MoveToElement(el).ContextClick(el).Build().Perform();
            return el;
        }

        /// <summary>
        ///  WebElement extender method that returns style of pseudo element.
        /// </summary>
        /// <param name="el">WebElement instance</param>
        /// <param name="style">Style to get</param>
        /// <param name="pseudoElement">Pseudo element to check</param>
        /// <returns>Returns <typeparamref name="string"/> result</returns>
        public static string GetPseudoElementStyle(this IWebElement el, string style, string pseudoElement = "after")
        {
            var driver = (el as IWrapsDriver).WrappedDriver as RemoteWebDriver;
            // pseudoElement is given without its colon, as in "after" or "before". style must be a
            // JavaScript property name such as "content" or "backgroundColor", not a hyphenated
            // CSS name; a hyphenated name yields undefined, which comes back as null and makes
            // ToString throw.
            object script = driver.ExecuteScript("return getComputedStyle(arguments[0],':" + pseudoElement + "')." + style, el);
            return script.ToString();
        }

        /// <summary>
        ///  WebElement extender method that finds out if an element have a specific attribute.
        /// </summary>
        /// <param name="el">WebElement instance</param>
        /// <param name="attribute">Attribute to find</param>
        /// <returns>Returns <typeparamref name="bool"/> if attribute is found or not</returns>
        public static bool HasAttribute(this IWebElement el, string attribute)
        {
            // GetAttribute falls back to the DOM property of the same name, so a property with a
            // value can count as present even when the markup has no such attribute.
            return el.GetAttribute(attribute) != null;
        }


    }
}
