using JaltaTec.UnitTests.Web.Extenders;
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;
using System;

namespace JaltaTec.UnitTests.Web.PageModels.Mobile
{
    /// <summary>
    /// Page model for the mobile portal ("M"): the home page's constructors open their URL under
    /// the mobile portal, whose top bar and left panel are the mobile ones.
    /// </summary>
    public class MobileHomePage : HomePage
    {
        protected override string Portal { get => "M"; }
        private MobileTopBar topBar = null;
        private MobileLeftPanel leftPanel = null;

        /// <summary>
        /// Represents the mobile portal already open in the browser.
        /// </summary>
        public MobileHomePage(RemoteWebDriver driver) : base(driver)
        {
        }

        public MobileHomePage(RemoteWebDriver driver, string folderId, string pageName) : base(driver, folderId, pageName)
        {
        }

        public MobileHomePage(RemoteWebDriver driver, HomePageOptions options) : base(driver, options)
        {
        }

        /// <summary>
        /// Opens the entity through the URL parameter named by entityType, as a guest when isGuest
        /// is set.
        /// </summary>
        public MobileHomePage(RemoteWebDriver driver, string entityId, bool isGuest, string entityType) : base(driver, entityType, entityId, isGuest)
        {
        }

        /// <summary>
        /// Opens the entity through the URL parameter named by entityType, with an existing session.
        /// </summary>
        public MobileHomePage(RemoteWebDriver driver, string entityType, string entityId, string sessionId) : base(driver, entityType, entityId, sessionId)
        {
        }

        /// <summary>
        /// Created once and reused for the life of this page.
        /// </summary>
        public new MobileTopBar TopBar => topBar == null ? topBar = new MobileTopBar(this) : topBar;

        /// <summary>
        /// Created once and reused for the life of this page.
        /// </summary>
        public new MobileLeftPanel LeftPanel => leftPanel == null ? leftPanel = new MobileLeftPanel(this) : leftPanel;

        /// <summary>
        /// Whether the portal shows its error page instead of the requested one within the timeout.
        /// </summary>
        public bool IsErrorPageDisplayed(int timeout = 5)
        {
            bool result = false;
            WaitUntil(() =>
            {
                IWebElement error = _driver.FindElementSafe(By.CssSelector("p.error"));
                return result = error != null && error.Displayed;
            }, TimeSpan.FromSeconds(timeout));
            return result;
        }
    }
}
