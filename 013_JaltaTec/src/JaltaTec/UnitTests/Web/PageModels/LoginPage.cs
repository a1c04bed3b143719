/*
 * Drives the portal login screen. The driver constructor loads the login URL with test flags,
 * while the BasePage constructor wraps the current page without loading anything. Fields are found
 * again on every access. DoLogin and DoLoginExpectingFailure both enter the user name, then the
 * password, then submit; they differ only in returning a new HomePage or this page.
 */
using JaltaTec.UnitTests.Tests.Utilities;
using JaltaTec.UnitTests.Web.Extenders;
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;
using System;

namespace JaltaTec.UnitTests.Web.PageModels
{
    public class LoginPage : BasePage
    {
        #region BaseElementsPropeties
        /// <summary>
        /// Virtual so that PortalLockLoginPage can read the name from a label instead; this getter
        /// queries the driver directly, while the other fields go through WaitableDriver.
        /// </summary>
        protected virtual IWebElement TxtUserName
        {
            get { return _driver.FindElementById("txt_login_username"); }
        }
        private IWebElement TxtPassword
        {
            get { return WaitableDriver.GetElementById("txt_login_password"); }
        }

        private IWebElement BtnSubmit
        {
            get { return WaitableDriver.GetElementById("btn_login_submit"); }
        }
        private IWebElement LblError
        {
            get { return WaitableDriver.GetElementById("lbl_error"); }
        }
        private IWebElement RememberMe
        {
            // These optional elements use extra lookup arguments, and the Has properties below
            // treat a null result as the element being absent.
            get { return FindElementByCss(".dp-login-panel__remember-me", false, 2); }
        }
        private IWebElement BtnRegister
        {
            get { return FindElementByCss(".dp-login-panel__register-btn", false, 2); }
        }
        private IWebElement ForgotPasswordLink
        {
            get { return FindElementByCss("#aForgotPassword", false, 2); }
        }
        #endregion BaseElementsPropeties

        #region Constructors

        /// <summary>
        /// This function constructs the Login page.
        /// By default base url is a native Studio portal.
        /// </summary>
        /// <param name="driver"></param>
        public LoginPage(RemoteWebDriver driver) : base(driver)
        {
            // The URL already ends in "?", so the check picks "&", giving base +
            // "/Login?&forceformat=true&RunningSeleniumTests=true".
            var url = Helpers.GetBaseUrl() + "/Login?";
            string separator = "?";
            if (url.Contains("?")) separator = "&";
            url = $"{url}{separator}forceformat=true&RunningSeleniumTests=true";

            driver.Navigate().GoToUrl(url);
        }

        /// <summary>
        /// Wraps the current browser state without navigating.
        /// </summary>
        public LoginPage(BasePage page) : base(page)
        {
        }

        #endregion Constructors

        /// <summary>
        /// Polls for an element with class "loginpage" for up to timeout seconds and returns the
        /// last poll's result.
        /// </summary>
        public bool IsPageDisplayed(int timeout = 5)
        {
            bool result = false;
            WaitUntil(() =>
            {
                var loginPage = _driver.FindElementByClassName("loginpage");

                return result = loginPage != null && loginPage.Displayed;

            }, TimeSpan.FromSeconds(timeout));
            return result;
        }

        public string UserName
        {
            // Returns the element's text; on PortalLockLoginPage that element is a label.
            get { return TxtUserName.Text; }
            set
            {
                TxtUserName.Clear();
                TxtUserName.SendKeys(value);
            }
        }

        public void AssertUserName(string expectedUserName, string failmessage = "Not getting correct user name")
        {
            // Ordinal case-insensitive match, so "Admin" equals "admin"; UserName is read a second
            // time for the failure message.
            var result = UserName.Equals(expectedUserName, StringComparison.OrdinalIgnoreCase);
            FrameworkUnitTestAssertion.Assert(result, failmessage + ", expected '" + expectedUserName + "' but getting '" + UserName + "'.");
        }

        /// <summary>
        /// Write-only; the box is cleared before typing, so no earlier text remains.
        /// </summary>
        public string Password
        {
            set
            {
                TxtPassword.Clear();
                TxtPassword.SendKeys(value);
            }
        }

        public void Login()
        {
            BtnSubmit.Click();
        }

        public string GetValidationMessage()
        {
            return LblError.Text;
        }

        /// <summary>
        /// Fills the fields in a fixed order (user name, then password) before submitting.
        /// </summary>
        void DoLoginInternal(string userName, string password)
        {
            UserName = userName;
            Password = password;
            Login();
        }

        public HomePage DoLogin(string userName, string password)
        {
            DoLoginInternal(userName, password);
            // The driver-only HomePage constructor adds no navigation, so this models whatever
            // page the submit leads to.
            return new HomePage(_driver);
        }

        public LoginPage DoLoginExpectingFailure(string userName, string password)
        {
            DoLoginInternal(userName, password);
            // Returns this so the caller can read GetValidationMessage after a rejected login.
            return this;
        }

        public void Help()
        {
            FindElementByCss("#anc_getHelp").Click();
        }

        public void ContactUs()
        {
            FindElementByCss("#anc_contactUs").Click();
        }

        public void ForgotPassword()
        {
            ForgotPasswordLink.Click();
        }

        public void Register()
        {
            BtnRegister.Click();
        }
        public bool HasRememberMe
        {
            get { return RememberMe != null && RememberMe.Displayed; }
        }

        public bool HasRegisterButton
        {
            get { return BtnRegister != null && BtnRegister.Displayed; }
        }

        public bool HasForgotPassword
        {
            get { return ForgotPasswordLink != null && ForgotPasswordLink.Displayed; }
        }
    }


}
