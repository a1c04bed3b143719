/*
 * Models the portal header inside the top bar for tests: logo and title, current-folder label,
 * account and notification icons, search box and impersonation banner. The constructor looks up
 * most elements once, inside the top-bar container. Logo, CurrentFolder and ImpersonationHeader
 * are instead searched again under pageHeader on each access. IsStale lets the owning top bar
 * replace this model after the header is re-rendered. The Assert methods poll with WaitUntil and
 * report the last value they read.
 */
using System;
using JaltaTec.UnitTests.Web.Extenders;
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium;
using OpenQA.Selenium.Interactions;
using JaltaTec.UnitTests.Web.PageModels.Common;
using JaltaTec.UnitTests.Web.PageModels.Action;
using OpenQA.Selenium.Remote;

namespace JaltaTec.UnitTests.Web.PageModels.Portal.TopBar
{
   public class PortalHeader: BasePage
   {
       IWebElement pageHeader;
       IWebElement logoText;
       IWebElement accountIcon;
       IWebElement notificationIcon;
       IWebElement notificationBox;
       IWebElement closeNotificaton;

       SearchBox searchBar = null;
       
       public PortalHeader(RemoteWebDriver driver, IWebElement topBarContainer):base(driver)
       {
            pageHeader = topBarContainer?.FindElementSafe(By.Id("PageHeader"));
            logoText = topBarContainer?.FindElementSafe(By.ClassName("dp-portal-header__logo-text"));
            accountIcon = topBarContainer?.FindElementSafe(By.ClassName("dp-portal-header__icon-account"));
            notificationIcon = topBarContainer?.FindElementSafe(By.ClassName("dp-portal-header__icon-notification"));
            // Searched across the whole page through the driver rather than within
            // topBarContainer, and captured once here.
            notificationBox = driver.FindElementSafe(By.Id("NotificationBox"));
            closeNotificaton = topBarContainer?.FindElementSafe(By.ClassName("closeall"));
        }

        public bool IsDisplayed()
        {
            return pageHeader != null && pageHeader.Displayed;
        }

        public bool IsStale
        {
            // TopBar.Header uses this to decide whether to build a new PortalHeader.
            get => pageHeader.IsStale();
        }

        IWebElement Logo => pageHeader.FindElementSafe(By.ClassName("dp-portal-header__logo-image"));

        public bool HasLogo
        {
            get => Logo != null && Logo.Displayed;
        }

        public bool HasLogoImage(string imgSRC, bool checkDefaultLogo = true)
        {
            // With checkDefaultLogo the image is expected in the CSS content value, so a substring
            // match is used; otherwise the check is delegated to HasSource on the logo element.
            if (checkDefaultLogo)
                return Logo.GetCssValue("content").Contains(imgSRC);
            else
                return Logo.HasSource(imgSRC, false);
        }

        public void ClickOnTheLogo()
        {
            Logo.Click();
        }

        IWebElement CurrentFolder => pageHeader.FindElementSafe(By.ClassName("dp-portal-header__current-folder"));
        public bool IsCurrentFolderNameDisplayed
        {
            get => CurrentFolder != null && CurrentFolder.Displayed;
        }
        public void AssertCurrertFolderName(string folderName,string failMessage)
        {
            bool result = false;
            // Exact comparison; the failure message reads CurrentFolder.Text again, so it shows
            // the text at the moment of failure.
            WaitUntil(() => result = folderName == CurrentFolder.Text);
            FrameworkUnitTestAssertion.Assert(result, failMessage + ", expected name as '" + folderName + "' but getting '" + CurrentFolder.Text + "'");
        }

        public string TitleText
        {
            get => logoText.Text;
        }

        public void AssertTitle(string title, string failMessage, int timeout= 10)
        {
            bool result = false;
            string actualTitle = null;
            WaitUntil(() =>
            {
                actualTitle = TitleText;
                // actualTitle keeps the last title read, which the failure message reports; the
                // default wait is ten seconds.
                return result = actualTitle == title;
            }, TimeSpan.FromSeconds(timeout));
            FrameworkUnitTestAssertion.Assert(result, failMessage + ", expected '" + title + "' but getting '" + actualTitle + "'.");
        }

        public void ClickOnAccountIcon()
        {
            // Moves the pointer onto the icon and clicks through an Actions chain rather than a
            // direct element click.
            new Actions(_driver).MoveToElement(accountIcon).Click().Build().Perform();      
        }

        public string UserName
        {
            get
            {
                // The first click opens the account menu so PortalActionsMenu can read the name;
                // the second click closes it again, leaving the page as it was.
                ClickOnAccountIcon();
                PortalActionsMenu portalActions = new PortalActionsMenu(_driver);
                string user = portalActions.UserName;
                ClickOnAccountIcon();
                return user;
            }
        }

        public void ClickOnNotificationIcon()
        {
            notificationIcon.Click();
        }

        public bool HasNotification(int timeout = 10)
        {
            bool notification = false;
            // notificationBox is the element found at construction; the result is the last
            // Displayed value polled within timeout seconds.
            WaitUntil(() => notification = notificationBox.Displayed, TimeSpan.FromSeconds(timeout));
            return notification;
        }

        public void CloseNotification()
        {
            closeNotificaton.Click();
        }

        public SearchBox SearchBar
        {
            get
            {
                // Built once, scoped to pageHeader, and reused afterward.
                if (searchBar == null) searchBar = new SearchBox(_driver,pageHeader);
                return searchBar;
            }
        }

        IWebElement ImpersonationHeader => pageHeader.FindElementSafe(By.ClassName("dp-impersonation-header"));
        public void EnsureImpersonationHeaderVisibility(bool expected)
        {
            // Polls until the banner's presence equals expected: true waits for it to appear,
            // false waits for it to vanish.
            bool result = WebDriverExtender.UntilWithoutTimeout(WebTestsHelper.GetWaitableDriver(_driver), d => (ImpersonationHeader != null) == expected);
            FrameworkUnitTestAssertion.Assert(result, "Impersonation header is displayed even after stop Impersonating");
        }

        public string ImpersonatingUserName
        {
            // Flattens a multi-line banner, so "A\r\nB " becomes "A B".
            get => ImpersonationHeader.Text.Replace("\r\n", " ").Trim();
        }

   }
}
