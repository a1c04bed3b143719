/*
 * Wraps the driver after BasePage switches to another window, so tests keep the same page helpers
 * there.
 */
using OpenQA.Selenium.Remote;
using OpenQA.Selenium.Support.PageObjects;
using JaltaTec.UnitTests.Web.PageModels.Dialogs;

namespace JaltaTec.UnitTests.Web
{
    public class NewWindowPage : BasePage
    {
        /// <summary>
        /// The base constructor records the window current at this moment, so SwitchBack on this
        /// page returns to the switched-to window.
        /// </summary>
        public NewWindowPage(RemoteWebDriver driver)
            : base(driver)
        {
            PageFactory.InitElements(_driver, this);
        }
    }
}
