/*
 * Declares a frame switcher that adds no behavior, passing driver and frame unchanged to
 * BaseFrameSwitcher.
 */
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;


namespace JaltaTec.UnitTests.Web.Utilities {
    public class RichTextFrameSwitcher : BaseFrameSwitcher {
        public RichTextFrameSwitcher(RemoteWebDriver driver, IWebElement frame) : base(driver, frame) {
        }
    }
}
