/*
 * Runs a flow in the portal. The constructors navigate to the Portal segment with a FlowId plus
 * credentials, a session id or a guest flag, or they wrap the current page; each then binds
 * PageFactory members. The checks compare the running window with the form surface's size and read
 * the window's background color.
 */
using System;
using System.Drawing;
using JaltaTec.UnitTests.Tests.Utilities;
using JaltaTec.UnitTests.Web.Extenders;
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;
using OpenQA.Selenium.Support.PageObjects;


namespace JaltaTec.UnitTests.Web.PageModels
{
    public class RunFlowPage : BasePage
    {
        public RunFlowPage(RemoteWebDriver driver, string flowId) : this(driver, flowId, "admin@portal.example", "admin") { }

        /// <summary>
        /// Read by the constructors, so an override already applies during them; false drops
        /// "&amp;Location=Maximized&amp;Chrome=Off" from the URL.
        /// </summary>
        protected virtual bool SetLocation => true;

        public RunFlowPage(RemoteWebDriver driver, string flowId, string userId, string password) : base(driver)
        {
            driver.Manage().Window.Maximize();
            string location = SetLocation ? "&Location=Maximized&Chrome=Off" : string.Empty;
            // Example: flowId "F9", user "u" and password "p" give base + "/" + Portal +
            // "?FlowId=F9&userid=u&password=p&ForceFormat=true&Location=Maximized&Chrome=Off".
            string url = Helpers.GetBaseUrl() + "/" + Portal + "?FlowId=" + flowId + "&userid=" + userId + "&password=" + password + "&ForceFormat=true" + location;
            driver.Navigate().GoToUrl(url);
            PageFactory.InitElements(_driver, this);
        }

        public RunFlowPage(RemoteWebDriver driver, string flowId, string sessionId) : base(driver)
        {
            driver.Manage().Window.Maximize();
            string location = SetLocation ? "&Location=Maximized&Chrome=Off" : string.Empty;
            string url = Helpers.GetBaseUrl() + "/" + Portal + "?FlowId=" + flowId + "&sessionId=" + sessionId + "&ForceFormat=true" + location;
            driver.Navigate().GoToUrl(url);
            PageFactory.InitElements(_driver, this);
        }

        /// <summary>
        /// Wraps the current page without navigating.
        /// </summary>
        public RunFlowPage(RemoteWebDriver driver)
            : base(driver)
        {
            PageFactory.InitElements(_driver, this);
        }

        public RunFlowPage(RemoteWebDriver driver, string flowId, bool isGuest) : base(driver)
        {
            driver.Manage().Window.Maximize();
            string location = SetLocation ? "&Location=Maximized&Chrome=Off" : string.Empty;
            // The bool is interpolated as "True" or "False".
            var url = $"{Helpers.GetBaseUrl()}/{Portal}?FlowId={flowId}&Guest={isGuest}&ForceFormat=true{location}";
            driver.Navigate().GoToUrl(url);
            PageFactory.InitElements(_driver, this);
        }

        public RunFlowPage WaitForFormSubmit()
        {
            // Returns this so that calls can be chained.
            WaitUntilSpinnerGone();
            return this;
        }

        //the window that contains the form that the user interacts with
        private IWebElement RunningInWindow => GetElementByCss(".RunningInOwnWindow");
        private IWebElement surface => WaitableDriver.GetElementByCssSelector(".form-surface-view");
        public Size FormSurfaceSize => surface.Size;

        public bool IsMaximized()
        {
            bool result = false;

            WaitUntil(() =>
            {
                // True when the window exceeds the form surface by less than 10 pixels in both
                // height and width. E.g. a 1200x800 window and a 1195x795 surface differ by 5 in
                // each and pass. A surface larger than the window also passes, since the
                // difference is then negative.
                return result = (RunningInWindow.Size.Height - FormSurfaceSize.Height < 10 && RunningInWindow.Size.Width - FormSurfaceSize.Width < 10);
            }, TimeSpan.FromSeconds(5));

            return result;
        }
        public void AssertBackgroundColor(string colorValue, string failMessage)
        {
            // Compares the running window's background-color CSS value with colorValue.
            AssertCssValue(RunningInWindow, "background-color", colorValue, failMessage);
        }
    }

}
