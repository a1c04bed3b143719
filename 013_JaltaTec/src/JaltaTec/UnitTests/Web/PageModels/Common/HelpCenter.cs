/*
 * Page model for a help-center panel whose element is passed in by the caller rather than looked
 * up. It reports and clicks the panel's documentation, chat and tools icons. It also lazily
 * creates a validation model over the same element. Separately, it handles a system-validations
 * layer that is searched for across the whole page.
 */
using OpenQA.Selenium.Remote;
using System;
using OpenQA.Selenium;
using JaltaTec.UnitTests.Web.Extenders;
using JaltaTec.UnitTests.Web.Designers;

namespace JaltaTec.UnitTests.Web.PageModels.Common
{
    public class HelpCenter : BaseSubPage
    {
        private readonly IWebElement helpCenter = null;
        private DesignerValidation validation = null;

        public HelpCenter(RemoteWebDriver driver, IWebElement parentElement) : base(driver)
        { 
            helpCenter = parentElement;
        }

        public bool IsHelpCenterDisplayed(int timeout = 5)
        {
            bool result = false;
            WaitUntil(() => result = helpCenter != null && helpCenter.Displayed, TimeSpan.FromSeconds(timeout));
            return result;
        }

        /// <summary>
        /// IsStale is checked first, so Displayed is not read on an element that has left the DOM.
        /// </summary>
        public bool IsStaleOrHidden => helpCenter.IsStale() || !helpCenter.Displayed;

        public DesignerValidation Validation 
        { 
            get
            {
                if (validation == null) 
                    validation = new DesignerValidation(this, helpCenter);
                return validation;
            }
        }

        /// <summary>
        /// Found through the driver, so the layer can be located anywhere on the page and not only
        /// inside the panel.
        /// </summary>
        private IWebElement SystemValidationLayer => _driver.FindElementSafe(By.ClassName("system-validations-layer"));

        public bool IsSystemValidationLayerDispalyed(int timeout = 5)
        {
            bool result = false;
            WaitUntil(() => result = SystemValidationLayer != null && SystemValidationLayer.Displayed, TimeSpan.FromSeconds(timeout));
            return result;
        }

        public void OpenSystemValidationsInNewWindow()
        {
            // Expects the layer to be present; IsSystemValidationLayerDispalyed is the check to
            // run first.
            SystemValidationLayer.FindElementSafe(By.ClassName("system-validations-layer__open-validations")).Click();
        }

        public void CloseSystemValidationLayer()
        {
            SystemValidationLayer.FindElementSafe(By.ClassName("system-validations-layer__close")).Click();
        }

        private IWebElement Document => helpCenter.FindElementSafe(By.ClassName("dp-helpcenter__docs"));
        /// <summary>
        /// The Has properties return false when an icon is missing, while the matching Click
        /// methods expect the icon to exist.
        /// </summary>
        public bool HasDocumentIcon => Document != null && Document.Displayed;

        public void ClickOnDocumentIcon()
        {
            Document.Click();
        }

        private IWebElement Chat => helpCenter.FindElementSafe(By.ClassName("dp-helpcenter__chat"));

        public bool HasSupportChatIcon => Chat != null && Chat.Displayed;

        public void ClickOnChatIcon()
        {
            Chat.Click();
        }

        private IWebElement Tools => helpCenter.FindElementSafe(By.ClassName("dp-helpcenter__tools"));
        public bool HasToolsIcon => Tools != null && Tools.Displayed;

        public void ClickOnToolsIcon()
        {
            Tools.Click();
        }
    }
}
