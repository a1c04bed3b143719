/*
 * Opens a portal page by its page id under the "h" path, passing credentials in the query string
 * after maximizing the window, then binds any PageFactory-attributed members of the instance.
 */
using JaltaTec.UnitTests.Tests.Utilities;
using OpenQA.Selenium.Remote;
using OpenQA.Selenium.Support.PageObjects;

namespace JaltaTec.UnitTests.Web.PageModels
{
    public class PageInNewWindow : BasePage
    {
        public PageInNewWindow(RemoteWebDriver driver, string pageId, string userId = "admin@portal.example", string password = "admin") : base(driver)
        {
            driver.Manage().Window.Maximize();
            string url = Helpers.GetBaseUrl() + "/h/?PageId=" + pageId + "&userid=" + userId + "&password=" + password + "&ForceFormat=true&Location=Maximized";
            driver.Navigate().GoToUrl(url);
            PageFactory.InitElements(_driver, this);
        }
    }
}
