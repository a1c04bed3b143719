using OpenQA.Selenium.Remote;
using OpenQA.Selenium.Support.PageObjects;
using OpenQA.Selenium.Support.UI;

namespace JaltaTec.UnitTests.Web
{
    /// <summary>
    ///     Definition of the web page which should not be accessed by direct URL navigation and might have sub-elements.
    ///     Might have action on the page.
    /// </summary>
    public abstract class BaseSubPage : BasePage
    {        
        /// <summary>
        /// Elements are bound on construction, so the sub-page must already be present in the DOM.
        /// </summary>
        protected BaseSubPage(RemoteWebDriver driver) : base(driver)
        {           
            PageFactory.InitElements(_driver, this);
        }

        /// <summary>
        /// Shares the parent page's driver; the window handle is taken again from the driver's
        /// current window.
        /// </summary>
        protected BaseSubPage(BasePage page) : base(page)
        {
            PageFactory.InitElements(_driver, this);
        }
    }
}
