using System;
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;
using OpenQA.Selenium.Support.Extensions;
using OpenQA.Selenium.Support.UI;
using JaltaTec.UnitTests.Web.Extenders;

namespace JaltaTec.UnitTests.Web.Designers
{
    /// <summary>
    /// Static helpers shared by designer pages for lock prompts, reload waits and culture reads.
    /// </summary>
    internal static class DesignerTestHelper
    {
        internal static void SkipDesignerLock(this RemoteWebDriver driver, int designerLevel = 0)
        {
            // The short 3-second wait keeps the cost low when no lock dialog appears.
            var wait = new WebDriverWait(driver, TimeSpan.FromSeconds(3));
            // The dialog is checked for only when the designer at this index is not yet visible;
            // designerLevel picks among nested designers.
            if (!BasePage.WaitToBeVisible(wait, $"return $(\".dp-designer\")[{designerLevel}]", "DesignerHeaderText"))
            {
                var dialog = wait.GetDialogByTitle("Object is locked", false);
                if (dialog != null)
                {
                    // Answering yes takes over the locked object so the test can edit it.
                    var btnYes = wait.GetElementById("btnYesDialog", true);
                    btnYes.Click();
                }
            }
        }

        internal static void WaitReloading(this RemoteWebDriver webDriver)
        {
            var fastDriver = WebTestsHelper.GetWaitableDriver(webDriver, 2); //to speed up the wait actions try to initiate a new wait with shorter timeout
            // Waits up to 300 seconds in total, polling with a 2-second probe so that each check
            // returns quickly.
            WebTestsHelper.GetWaitableDriver(webDriver, 300).UntilWithoutTimeout((p) =>
            {
                // wait while the spinner is displaying. We need to wait until the spinner disappears but at the same time if it didn't display - we should wait for it for some time.
                // Since we don't know that it will display or no. Also per comments below - the spinner can quickly flash
                // sometimes the spinner displays but extremely quickly and if we immidiately would check if it vissible and no - step would exit as if the spinner not dispaying.
                if (fastDriver.GetElementByCssSelector(".dp-spinner:visible", false) != null)
                    return false;
                return true;
            });
        }

        internal static string GetUserCulture(RemoteWebDriver webDriver)
        {
            // Reads the client's culture from the page script; ToString throws if the script
            // returns null.
            return webDriver.ExecuteScript("return $DP.Helpers.CurrentUserCulture.UserCulture").ToString();
        }

        internal static string GetUserDateTimeFormat(RemoteWebDriver webDriver)
        {
            return webDriver.ExecuteScript("return $DP.Helpers.CurrentUserCulture.DateTimeFormat").ToString();
        }
    }
}
