/*
 * Login page for a locked portal session. The user name is read from a label rather than typed
 * into a box, and a link switches to another account. The page wraps the current browser state
 * without navigating.
 */
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;

namespace JaltaTec.UnitTests.Web.PageModels
{
    public class PortalLockLoginPage : LoginPage
    {
        #region BaseElementsPropeties
        protected override IWebElement TxtUserName { get { return FindElementByCss("#lbl_login_username"); } }
        private IWebElement SignInWithDifferentUserLink { get { return FindElementByCss("#account_chooser_link"); } }


        public PortalLockLoginPage(BasePage page) : base(page)
        {
        }


        #endregion BaseElementsPropeties

        public void SignInWithDifferentUser()
        {
            SignInWithDifferentUserLink.Click();
        }
    }
}
