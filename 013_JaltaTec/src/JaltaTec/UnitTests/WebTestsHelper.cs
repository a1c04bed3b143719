using System;
using System.Globalization;
using System.IO;
using System.Linq;
using OpenQA.Selenium;
using OpenQA.Selenium.Interactions;
using OpenQA.Selenium.Support.UI;
using TorveNor.Utilities.FrameworkUnitTests;

namespace JaltaTec.UnitTests
{
    /// <summary>
    /// Helpers of the browser tests and page models: waits, unique names, portal URL parameters,
    /// dates and keys.
    /// </summary>
    public static class WebTestsHelper
    {
        /// <summary>
        /// Seconds a wait lasts when the test gives no other time.
        /// </summary>
        public const int TimeOut = 60;

        public static WebDriverWait GetWaitableDriver(this IWebDriver driver, int timeoutSeconds = TimeOut)
        {
            return new WebDriverWait(driver, TimeSpan.FromSeconds(timeoutSeconds));
        }

        public static WebDriverWait GetWaitableDriver(this IWebDriver driver, double timeout)
        {
            return new WebDriverWait(driver, TimeSpan.FromSeconds(timeout));
        }

        /// <summary>
        /// A name no earlier run used: the prefix and a new unique suffix.
        /// </summary>
        public static string GetUniqueText(string prefix)
        {
            return prefix + "_" + Guid.NewGuid().ToString("N").Substring(0, 12);
        }

        /// <summary>
        /// The (unescaped) value of a query parameter of the URL, its name matched without regard to
        /// case; null when the URL has no such parameter.
        /// </summary>
        public static string GetUrlParameterValue(string url, string parameterName)
        {
            int query = url?.IndexOf('?') ?? -1;
            if (query < 0)
                return null;
            string pair = url.Substring(query + 1).Split('#')[0].Split('&')
                .FirstOrDefault(p => string.Equals(p.Split('=')[0], parameterName, StringComparison.OrdinalIgnoreCase));
            if (pair == null)
                return null;
            int equals = pair.IndexOf('=');
            return equals < 0 ? string.Empty : Uri.UnescapeDataString(pair.Substring(equals + 1).Replace('+', ' '));
        }

        public static bool UrlHasParameter(string url, string parameterName)
        {
            return GetUrlParameterValue(url, parameterName) != null;
        }

        /// <summary>
        /// Runs the action again while the page replaces the elements it uses, until it runs through
        /// or the wait's time is up.
        /// </summary>
        public static void DoSafeFromStaling(WebDriverWait wait, Action action)
        {
            wait.Until(driver =>
            {
                try
                {
                    action();
                    return true;
                }
                catch (StaleElementReferenceException)
                {
                    return false;
                }
            });
        }

        public static string ConvertDateTimeToDifferentFormat(DateTime dateTime, string format, CultureInfo culture)
        {
            return dateTime.ToString(format, culture);
        }

        /// <summary>
        /// Sends the key to the element that has the focus.
        /// </summary>
        public static void PressKey(IWebDriver driver, string key)
        {
            new Actions(driver).SendKeys(key).Perform();
        }

        /// <summary>
        /// The browser the test runner chose (NUnitTestExecutionSettings), Chrome when none is chosen.
        /// </summary>
        internal static string GetRunnerBrowser()
        {
            string[] browsers = NUnitTestExecutionSettings.CurrentSettings?.CertainBrowsers;
            return browsers != null && browsers.Length > 0 ? browsers[0] : "Chrome";
        }

        /// <summary>
        /// The installed driver program of the browser (chromedriver, geckodriver, IEDriverServer) on
        /// the PATH; null when it is not installed.
        /// </summary>
        internal static string FindBrowserDriver(string browser)
        {
            string name = browser == "Firefox" ? "geckodriver" : browser == "InternetExplorer" ? "IEDriverServer" : "chromedriver";
            foreach (string directory in (Environment.GetEnvironmentVariable("PATH") ?? string.Empty).Split(Path.PathSeparator))
            {
                foreach (string file in new[] { name, name + ".exe" })
                {
                    string path = Path.Combine(directory, file);
                    if (directory.Length > 0 && File.Exists(path))
                        return path;
                }
            }
            return null;
        }

        /// <summary>
        /// Fails the browser tests of a fixture at once when the driver of the runner's browser is
        /// not installed.
        /// </summary>
        public static void CheckIfSelenimumIsConfigured()
        {
            string browser = GetRunnerBrowser();
            if (FindBrowserDriver(browser) == null)
                throw new InvalidOperationException("Selenium is not configured: no driver for " + browser + " is installed on the PATH.");
        }
    }
}
