/*
 * Reads an element's computed CSS value and normalizes it through the converter chain for the
 * driver's browser, so expected values don't depend on which browser ran the test.
 */
using OpenQA.Selenium.Remote;

namespace JaltaTec.UnitTests.Web.Utils
{
    public static class CssHelper
    {
        public static string GetCssValue(
            this RemoteWebDriver driver,
            OpenQA.Selenium.IWebElement element,
            string cssProperty)
        {
            var value = element.GetCssValue(cssProperty);
            // Null or empty values skip the factory, so they come back even for a browser that has
            // no chain.
            if (string.IsNullOrEmpty(value))
                return value;

            // A new chain is built on each call, and the name GetBrowserName returns must match
            // one of the factory's cases.
            return CssConvertorFactory.GetConvertor(CapabilitiesHandling
                .GetBrowserName(driver.Capabilities)).Convert(cssProperty, value);
        }
    }
}
