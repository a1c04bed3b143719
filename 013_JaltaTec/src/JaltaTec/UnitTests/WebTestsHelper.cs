using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using OpenQA.Selenium;
using OpenQA.Selenium.Interactions;
using OpenQA.Selenium.Remote;
using OpenQA.Selenium.Support.UI;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests.Tests;
using JaltaTec.UnitTests.Tests.Utilities;
using JaltaTec.UnitTests.Web.Extenders;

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
        public static void DoSafeFromStaling(this WebDriverWait wait, Action action)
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
        /// <summary>
        /// Opens the portal at subUrl below its base address and, when the login page shows, logs the
        /// installation's administrator in (remembered when rememberMe is set); then waits for the
        /// element of rootCssSelector when one is given.
        /// </summary>
        public static void Login(RemoteWebDriver driver, string subUrl, bool rememberMe = false, string rootCssSelector = null)
        {
            driver.Navigate().GoToUrl(Settings.GetSettings().PortalBaseUrl.TrimEnd('/') + "/" + (subUrl ?? string.Empty).TrimStart('/'));
            IWebElement userName = driver.FindElements(By.Id("txt_login_username")).FirstOrDefault();
            if (userName != null && userName.Displayed)
            {
                PasswordCredentialsUserContext admin = WebTestConstants.CreatePasswordCredentialsUserContext();
                userName.Clear();
                userName.SendKeys(admin.UserID);
                IWebElement password = driver.FindElement(By.Id("txt_login_password"));
                password.Clear();
                password.SendKeys(admin.Password);
                IWebElement remember = driver.FindElements(By.CssSelector(".dp-login-panel__remember-me input")).FirstOrDefault();
                if (remember != null && remember.Selected != rememberMe)
                    remember.Click();
                driver.FindElement(By.Id("btn_login_submit")).Click();
            }
            if (rootCssSelector != null)
                driver.GetWaitableDriver().Until(d => d.FindElements(By.CssSelector(rootCssSelector)).Any(e => e.Displayed));
        }

        /// <summary>
        /// Deletes, with its content, the folder at the path (folder names joined by '>' as the
        /// breadcrumb shows them, or by '/'); nothing when the path is empty or names no folder.
        /// </summary>
        public static void DeleteFolder(string folderPath)
        {
            if (string.IsNullOrEmpty(folderPath))
                return;
            string path = string.Join("/", folderPath.Split('>', '/').Select(name => name.Trim()));
            TorveNor.ServiceLayer.Services.Folder.Folder folder = TorveNor.ServiceLayer.Services.Folder.FolderService.Instance.GetFolderByPath(new SystemUserContext(), path);
            if (folder != null)
                TorveNor.ServiceLayer.Services.Folder.FolderService.Instance.DeleteFolderWithContent(new SystemUserContext(), folder.FolderID);
        }

        /// <summary>
        /// A new account of the designer group whose culture is the one given (none: the
        /// installation's); it logs in with the password "decisions".
        /// </summary>
        public static Account AddNewAccountInDesignerGroupWithCulture(string culture = null)
        {
            string accountId = GetUniqueText("CultureAccount");
            return AccountTestUtility.AddNewAccountInDesignerGroup(accountId, accountId + "@testmail.example", "decisions", culture);
        }

        /// <summary>
        /// Whether the element shows its edges (a visible border) within the time given.
        /// </summary>
        public static bool HasEdges(this object page, IWebElement element, int timeout = 2)
        {
            return WaitFor(() => element != null && element.GetCssValue("border-style") != "none"
                && double.TryParse(element.GetCssValue("border-width").Replace("px", string.Empty), NumberStyles.Float, CultureInfo.InvariantCulture, out double width) && width > 0,
                timeout);
        }

        /// <summary>
        /// Whether the element sits at the given horizontal place within its container (the gaps
        /// left and right of it within a few pixels of what the alignment gives).
        /// </summary>
        public static bool IsHorizontallyAligned(IWebElement container, IWebElement element, LabelAlignment alignment, int timeout = 5)
        {
            return WaitFor(() =>
            {
                double left = element.Location.X - container.Location.X;
                double right = container.Location.X + container.Size.Width - (element.Location.X + element.Size.Width);
                switch (alignment)
                {
                    case LabelAlignment.Center: return IsBetween(left - right, -2, 2);
                    case LabelAlignment.Right: return left >= right;
                    default: return left <= right;
                }
            }, timeout);
        }

        /// <summary>
        /// Whether the element sits at the given vertical place within its container.
        /// </summary>
        public static bool IsVerticallyAligned(IWebElement container, IWebElement element, LabelVerticalAlignment alignment, int timeout = 5)
        {
            return WaitFor(() =>
            {
                double top = element.Location.Y - container.Location.Y;
                double bottom = container.Location.Y + container.Size.Height - (element.Location.Y + element.Size.Height);
                switch (alignment)
                {
                    case LabelVerticalAlignment.Middle: return IsBetween(top - bottom, -2, 2);
                    case LabelVerticalAlignment.Bottom: return top >= bottom;
                    default: return top <= bottom;
                }
            }, timeout);
        }

        /// <summary>
        /// Fails when the image of the element is not in the middle of its container (within the
        /// pixels given).
        /// </summary>
        public static void AssertImageAlignedToCenter(IWebElement container, IWebElement element, int negotiableValue = 2)
        {
            IWebElement image = element.FindElementSafe(By.TagName("img")) ?? element;
            double containerMiddle = container.Location.X + container.Size.Width / 2.0;
            double imageMiddle = image.Location.X + image.Size.Width / 2.0;
            FrameworkUnitTestAssertion.Assert(IsBetween(imageMiddle - containerMiddle, -negotiableValue, negotiableValue),
                $"Fail: Image is not aligned to the center. Its middle is {imageMiddle - containerMiddle} pixels away from the middle of its container.");
        }

        public static bool IsBetween(this double value, double minimum, double maximum)
        {
            return value >= minimum && value <= maximum;
        }

        /// <summary>
        /// Whether two sizes or positions are the same within the pixels given.
        /// </summary>
        public static bool MatchDoubleValuesWithNegotiableValue(this double expected, double actual, double negotiableValue = 2)
        {
            return Math.Abs(expected - actual) <= negotiableValue;
        }

        public static bool MatchDoubleValuesWithNegotiableValue(this int expected, double actual, double negotiableValue = 2)
        {
            return MatchDoubleValuesWithNegotiableValue((double)expected, actual, negotiableValue);
        }

        /// <summary>
        /// A colour written #RRGGBB as the browser gives it in CSS values: rgba(r, g, b, 1), or
        /// rgb(r, g, b) when alpha is false.
        /// </summary>
        public static string HexToRGB(string hex, bool alpha = true)
        {
            Color color = ColorTranslator.FromHtml(hex.StartsWith("#") ? hex : "#" + hex);
            return alpha ? $"rgba({color.R}, {color.G}, {color.B}, 1)" : $"rgb({color.R}, {color.G}, {color.B})";
        }

        /// <summary>
        /// Waits until the portal's loading spinner is gone.
        /// </summary>
        public static void WaitForSpinner(this IWebDriver driver, int timeoutSeconds = TimeOut)
        {
            driver.GetWaitableDriver(timeoutSeconds).Until(d => d.FindElements(By.CssSelector("div#spinner")).All(spinner => !spinner.Displayed));
        }

        /// <summary>
        /// Closes the notification pop-up when one is shown.
        /// </summary>
        public static void CloseNotificationPopUp(WebDriverWait waitableDriver)
        {
            waitableDriver.Until(driver =>
            {
                IWebElement close = driver.FindElements(By.ClassName("closeall")).FirstOrDefault(e => e.Displayed);
                if (close == null)
                    return true;
                close.Click();
                return false;
            });
        }

        /// <summary>
        /// Opens the user portal (H) in the browser's session and returns its home page.
        /// </summary>
        public static Web.PageModels.HomePage SwitchToUserPortal(Web.PageModels.HomePage page, RemoteWebDriver driver) => SwitchPortal(driver, "H");

        /// <summary>
        /// Opens the studio (StudioH) in the browser's session and returns its home page.
        /// </summary>
        public static Web.PageModels.HomePage SwitchToStudioPortal(Web.PageModels.HomePage page, RemoteWebDriver driver) => SwitchPortal(driver, "StudioH");

        private static Web.PageModels.HomePage SwitchPortal(RemoteWebDriver driver, string portal)
        {
            driver.Navigate().GoToUrl(Tests.Utilities.Helpers.GetBaseUrl() + "/" + portal + "/");
            var home = new Web.PageModels.HomePage(driver);
            home.WaitForPortalSpinner();
            return home;
        }

        /// <summary>
        /// Clicks an element that opens a new window or tab and moves the driver to that window.
        /// </summary>
        public static void ClickElementAndShiftFocusToNewWindow(RemoteWebDriver driver, IWebElement element)
        {
            var before = driver.WindowHandles.ToList();
            element.Click();
            driver.GetWaitableDriver().Until(d => d.WindowHandles.Count > before.Count);
            driver.SwitchTo().Window(driver.WindowHandles.First(h => !before.Contains(h)));
        }

        /// <summary>
        /// Closes the current (newly opened) window and moves the driver back to the parent window.
        /// </summary>
        public static void CloseNewOpenedWindowAndFocusToParentWindow(RemoteWebDriver driver, string parentWindowHandle)
        {
            driver.Close();
            driver.SwitchTo().Window(parentWindowHandle);
        }

        /// <summary>
        /// A number as a report shows it in Percent format ("P" of the current culture: 0.2 is 20.00 %).
        /// </summary>
        public static string ConverNumberToPercent(double number) => number.ToString("P", CultureInfo.CurrentCulture);

        /// <summary>
        /// The named session of the given name; one for the suite's administrator is stored in the
        /// named sessions folder when there is none.
        /// </summary>
        public static NamedSession GetOrCreateTestNamedSession(string name)
        {
            ORM<NamedSession> orm = new ORM<NamedSession>();
            NamedSession session = orm.Fetch(new FieldWhereCondition("entity_name", QueryMatchType.Equals, name)).FirstOrDefault();
            if (session == null)
            {
                session = new NamedSession
                {
                    NamedSessionId = Guid.NewGuid().ToString(),
                    EntityName = name,
                    EntityFolderID = "NAMED_SESSION_FOLDER_ID",
                    ForAccountId = Helpers.LoginAndGetSessionUserContext().GetAccount().AccountID
                };
                orm.Store(session);
            }
            return session;
        }

        public static void DeleteTestNamedSession(string name)
        {
            ORM<NamedSession> orm = new ORM<NamedSession>();
            foreach (NamedSession session in orm.Fetch(new FieldWhereCondition("entity_name", QueryMatchType.Equals, name)))
                orm.Delete(session);
        }

        /// <summary>
        /// The session id under which a caller acts as the named session's account ("NS-" and its id).
        /// </summary>
        public static string GetSessionId(this NamedSession session)
        {
            return NamedSessionService.Instance.GetSessionIdByNamedSessionId(new SystemUserContext(), session.NamedSessionId);
        }

        private static bool WaitFor(Func<bool> condition, int timeoutSeconds)
        {
            DateTime end = DateTime.Now.AddSeconds(timeoutSeconds);
            while (true)
            {
                try
                {
                    if (condition())
                        return true;
                }
                catch (WebDriverException)
                {
                }
                if (DateTime.Now >= end)
                    return false;
                System.Threading.Thread.Sleep(200);
            }
        }
    }
}
