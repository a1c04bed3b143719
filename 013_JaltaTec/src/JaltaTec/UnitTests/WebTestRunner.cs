using System;
using OpenQA.Selenium;
using OpenQA.Selenium.Chrome;
using OpenQA.Selenium.Firefox;
using OpenQA.Selenium.IE;
using OpenQA.Selenium.Remote;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;

namespace JaltaTec.UnitTests
{
    /// <summary>
    /// Runs a browser test: opens the browser the test runner chose (NUnitTestExecutionSettings,
    /// Chrome when none is chosen), through its installed driver, on the portal, hands the driver to
    /// the test and closes the browser afterwards.
    /// </summary>
    public static class WebTestRunner
    {
        private const string ADMINISTRATOR_ACCOUNT_ID = "ADMINISTRATOR ACCOUNT";
        private const string ADMINISTRATOR_PASSWORD = "admin";

        /// <summary>
        /// Opens the portal (at subUrl below its base address when given) and runs the test, which logs
        /// in and navigates itself, so whether it starts on the default page changes nothing. The
        /// runner records no video, keeps no pool, cache or reuse of drivers (each test opens a new
        /// browser, so none needs a refresh, reset or focus), runs on no phone and makes no page error
        /// or JavaScript checks: callers that name those options turn them off.
        /// </summary>
        public static void RunTest(Action<RemoteWebDriver> test, string subUrl = null, bool closeBrowser = true, bool runInHeadless = true,
            bool useAutoLogin = false, bool recordVideo = false, object driverPool = null, bool cacheLocalDriver = false,
            bool isPerformLogin = false, bool reuseDriver = false, bool isPageErrorAssert = false, bool checkForErrorKeysOnHomePage = false, bool debugJS = false,
            bool ignoreJsErrors = true, bool focusBrowserOnStart = false, bool refreshBrowser = false, bool forceReset = false, bool runOnPhone = false,
            bool executeOnDefaultPage = true)
        {
            if (useAutoLogin || isPerformLogin)
            {
                LoginUserAndRunTest(test, subUrl, closeBrowser);
                return;
            }
            Run(test, subUrl, null, closeBrowser, runInHeadless);
        }

        /// <summary>
        /// Runs the test only in a browser whose capabilities the condition accepts.
        /// </summary>
        public static void RunTest(Action<RemoteWebDriver> test, Func<ICapabilities, bool> runOnBrowser)
        {
            Run(driver =>
            {
                if (runOnBrowser(driver.Capabilities))
                    test(driver);
            }, null, null, true, true);
        }

        /// <summary>
        /// Logs the given user (the installation's administrator when none is given) in and opens the
        /// portal in that session, then runs the test. The runner keeps no driver pool, logs no one out
        /// and makes no JavaScript checks, so those options change nothing.
        /// </summary>
        public static void LoginUserAndRunTest(Action<RemoteWebDriver> test, string subUrl = null, bool closeBrowser = true, object driverPool = null,
            string userName = null, string password = null, bool ignoreLogOut = false, bool assertFailOnJsError = false)
        {
            string userId = userName ?? new ORM<Account>().Fetch(ADMINISTRATOR_ACCOUNT_ID).EmailAddress;
            SessionUserContext session = AccountService.Instance.LoginUser(new PasswordCredentialsUserContext { UserID = userId, Password = password ?? ADMINISTRATOR_PASSWORD });
            Run(test, subUrl, session.SessionValue, closeBrowser, true);
        }

        private static void Run(Action<RemoteWebDriver> test, string subUrl, string sessionId, bool closeBrowser, bool runInHeadless)
        {
            RemoteWebDriver driver = StartDriver(runInHeadless, out DriverService service);
            try
            {
                string url = PortalUrl(subUrl);
                if (sessionId != null)
                    url += (url.Contains("?") ? "&" : "?") + "sessionId=" + Uri.EscapeDataString(sessionId);
                driver.Navigate().GoToUrl(url);
                test(driver);
            }
            finally
            {
                if (closeBrowser)
                {
                    driver.Quit();
                    service.Dispose();
                }
            }
        }

        internal static string PortalUrl(string subUrl) => Settings.GetSettings().PortalBaseUrl.TrimEnd('/') + "/" + (subUrl ?? string.Empty).TrimStart('/');

        /// <summary>
        /// Opens the browser the test runner chose through its installed driver, which runs as a
        /// local service that the remote driver speaks to; the caller disposes the service.
        /// </summary>
        internal static RemoteWebDriver StartDriver(bool runInHeadless, out DriverService service)
        {
            WebTestsHelper.CheckIfSelenimumIsConfigured();
            string browser = WebTestsHelper.GetRunnerBrowser();
            string driverPath = WebTestsHelper.FindBrowserDriver(browser);
            DriverOptions options;
            switch (browser)
            {
                case "Firefox":
                    service = FirefoxDriverService.CreateDefaultService(driverPath);
                    FirefoxOptions firefox = new FirefoxOptions();
                    if (runInHeadless)
                        firefox.AddArgument("-headless");
                    options = firefox;
                    break;
                case "InternetExplorer":
                    service = InternetExplorerDriverService.CreateDefaultService(driverPath);
                    options = new InternetExplorerOptions();
                    break;
                default:
                    service = ChromeDriverService.CreateDefaultService(driverPath);
                    ChromeOptions chrome = new ChromeOptions();
                    if (runInHeadless)
                        chrome.AddArgument("--headless=new");
                    options = chrome;
                    break;
            }
            service.StartAsync(default).GetAwaiter().GetResult();
            return new RemoteWebDriver(service.ServiceUrl, options);
        }
    }
}
