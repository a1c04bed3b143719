/*
 * Wraps the portal-choice screen, finding its buttons once when the object is constructed and
 * clicking them on request.
 */
using JaltaTec.UnitTests.Web.Extenders;
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;
using OpenQA.Selenium.Support.PageObjects;

namespace JaltaTec.UnitTests.Web.PageModels
{
    public class SelectPortal : BasePage
    {
        private IWebElement userPortal = null;
        private IWebElement designStudio = null;
        private IWebElement rememberChoice = null;

        public SelectPortal(RemoteWebDriver driver) : base(driver)
        {
            // These lookups run only here, so the page must already show the buttons when this
            // object is built. Later reloads are not seen, and a missing button stays null.
            userPortal = driver.FindElementSafe(By.Id("btn_user_portal"));
            designStudio = driver.FindElementSafe(By.Id("btn_designer_portal"));
            rememberChoice = driver.FindElementSafe(By.Id("cb_choice_remember"));

            PageFactory.InitElements(_driver, this);
        }

        public void SelectUserPortal()
        {
            userPortal.Click();
        }

        public void SelectDesignerStudio()
        {
            designStudio.Click();
        }

        public bool IsSelectPortalPageLoaded()
        {
            // This reflects the lookup made at construction, not the current page state.
            if (userPortal != null)
            { return true; }
            else
                return false;
        }
    }
}
