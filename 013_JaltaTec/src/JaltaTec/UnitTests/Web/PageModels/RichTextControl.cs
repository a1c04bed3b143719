using OpenQA.Selenium;
using OpenQA.Selenium.Remote;
using JaltaTec.UnitTests.Web.Extenders;
using JaltaTec.UnitTests.Web.Utilities;

namespace JaltaTec.UnitTests.Web.PageModels
{
    /// <summary>
    /// The portal's rich text editor (its editing frame, class "cke_wysiwyg_frame") inside a
    /// container: its text is read and typed inside the frame.
    /// </summary>
    public class RichTextControl
    {
        private readonly RemoteWebDriver driver;
        private readonly IWebElement container;

        public RichTextControl(RemoteWebDriver driver, IWebElement container)
        {
            this.driver = driver;
            this.container = container;
        }

        private IWebElement Frame => container.FindElementSafe(By.ClassName("cke_wysiwyg_frame"));

        /// <summary>
        /// The text the editor shows.
        /// </summary>
        public string GetValue()
        {
            using (new RichTextFrameSwitcher(driver, Frame))
                return driver.FindElement(By.TagName("body")).Text;
        }

        /// <summary>
        /// Replaces the editor's text with the value, typed as a user types it.
        /// </summary>
        public void SetValue(string value)
        {
            using (new RichTextFrameSwitcher(driver, Frame))
            {
                IWebElement body = driver.FindElement(By.TagName("body"));
                body.Click();
                body.SendKeys(Keys.Control + "a");
                body.SendKeys(Keys.Delete);
                body.SendKeys(value);
            }
        }

        /// <summary>
        /// Types the text at the end of the editor's text.
        /// </summary>
        public void AppendText(string text)
        {
            using (new RichTextFrameSwitcher(driver, Frame))
            {
                IWebElement body = driver.FindElement(By.TagName("body"));
                body.Click();
                body.SendKeys(Keys.Control + Keys.End);
                body.SendKeys(text);
            }
        }
    }
}
