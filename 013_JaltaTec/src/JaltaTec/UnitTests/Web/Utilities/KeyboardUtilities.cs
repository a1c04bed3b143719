/*
 * Keyboard actions for web tests: clearing typed text with repeated Backspace and sending a single
 * Delete key.
 */
using OpenQA.Selenium.Interactions;

namespace JaltaTec.UnitTests.Web.Utilities
{
    public static class KeyboardUtilities
    {
        public static void SendClearInput(Actions action, int textLength)
        {
            // One Backspace is built and performed per character, so textLength 5 removes up to
            // five characters left of the caret; zero or a negative length sends nothing.
            for (var i = 0; i < textLength; i++)
            {
                action.SendKeys(OpenQA.Selenium.Keys.Backspace).Build().Perform();
            }
        }

        public static void PerformDelete(OpenQA.Selenium.IWebDriver driver)
        {
            // A fresh Actions is used, so nothing queued on another Actions object is performed
            // with this key.
            new Actions(driver).SendKeys(OpenQA.Selenium.Keys.Delete).Perform();
        }
    }
}
