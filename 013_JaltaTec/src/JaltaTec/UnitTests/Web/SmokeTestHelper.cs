using OpenQA.Selenium;
using OpenQA.Selenium.Support.UI;
using JaltaTec.UnitTests.Web.Extenders;

namespace JaltaTec.UnitTests.Web
{
    /// <summary>
    /// Helpers of the smoke tests.
    /// </summary>
    public static class SmokeTestHelper
    {
        /// <summary>
        /// The first element of a jQuery expression run on the page (e.g. "$('.dialog').find('input')"),
        /// waited for; null when the wait ends without one.
        /// </summary>
        public static IWebElement GetElementUsingJquery(WebDriverWait waitableDriver, string jqueryExpression)
        {
            return waitableDriver.GetElementByJavaScript("return " + jqueryExpression + "[0]", null, false, null);
        }
    }
}
