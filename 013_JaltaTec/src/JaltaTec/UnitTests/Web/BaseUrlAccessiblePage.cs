using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium.Remote;
using OpenQA.Selenium.Support.PageObjects;
using JaltaTec.UnitTests.Tests.Utilities;

namespace JaltaTec.UnitTests.Web
{
    /// <summary>
    /// Defines a root page for the pages that contain a sub-URL and accessible by direct url navigation in browser. MUST NOT define actions.
    /// </summary>
    public abstract class BaseUrlAccessiblePage : BasePage
    {
        /// <summary>
        /// Uses default Studio Web Application Credentials for the login
        /// </summary>
        /// <param name="openByUrl">If need the main page by default opens by URL</param>
        protected BaseUrlAccessiblePage(RemoteWebDriver driver, string subUrl, bool openByUrl = true, string rootCssSelector = null) : base(driver)
        {
            // Login navigates to subUrl itself; PageFactory then binds the annotated elements on
            // the page that loaded.
            if (openByUrl) WebTestsHelper.Login(driver, subUrl, false, rootCssSelector); //username and password are defaulted
            PageFactory.InitElements(_driver, this);
        }

        protected BaseUrlAccessiblePage(RemoteWebDriver driver) : base(driver)
        {
            PageFactory.InitElements(_driver, this);
        }

        protected BaseUrlAccessiblePage(RemoteWebDriver driver, string subUrl, bool openByUrl = true) : base(driver)
        {
            // Maximized before navigation so the page loads at full window size.
            driver.Manage().Window.Maximize();

            if (openByUrl)
            {            
                // The query suffix is appended directly, so subUrl must already hold a query
                // string; for example "/Main?x=1" gives ".../StudioH/Main?x=1&ForceFormat=true".
                string url = Helpers.GetBaseUrl() + "/StudioH" + subUrl + "&ForceFormat=true";
                driver.Navigate().GoToUrl(url);
            }

            PageFactory.InitElements(_driver, this);
        }
    }
}
