/*
 * Switches a driver into an iframe for the life of the object and back out on Dispose, so it is
 * meant for a using block. The selector constructor finds the frame through a waitable driver
 * built with 60, then hands it to the element constructor, which does the switch.
 */
using JaltaTec.UnitTests.Web.Extenders;
using OpenQA.Selenium.Remote;

namespace JaltaTec.UnitTests.Web.Utilities
{
    public class BaseFrameSwitcher : System.IDisposable
    {
        private readonly RemoteWebDriver driver;

        public BaseFrameSwitcher(RemoteWebDriver driver, string frameSelector)
            : this(driver, WebTestsHelper.GetWaitableDriver(driver, 60).GetElementByCssSelector(frameSelector, false))
        {
        }

        public BaseFrameSwitcher(RemoteWebDriver driver, OpenQA.Selenium.IWebElement frame)
        {
            this.driver = driver;
            driver.SwitchTo().Frame(frame);
        }

        public void Dispose()
        {
            // DefaultContent returns to the top-level page, not the parent frame, so disposing an
            // inner switcher of two nested ones leaves no frame selected.
            driver.SwitchTo().DefaultContent();
        }
    }
}
