/*
 * Page model for the mobile user actions panel, located once by its #folder-actions id. It reports
 * whether the panel is open and exposes the panel's actions through a lazily built MobileActions
 * model.
 */
using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests.Web.Extenders;
using OpenQA.Selenium;
using OpenQA.Selenium.Support.PageObjects;
using SeleniumExtras.WaitHelpers;
using System;

namespace JaltaTec.UnitTests.Web.PageModels.Mobile
{
    public class UserActionsPanel : BasePage
    {
        private IWebElement userActionsPanel;
        public UserActionsPanel(BasePage page) : base(page)
        {
            userActionsPanel = FindElementByCss("#folder-actions", true);
        }

        public bool IsDisplayed(int timeout = 5)
        {
            bool result = false;
            WaitUntil(() => result = userActionsPanel.HasClass("ui-panel-open"), TimeSpan.FromSeconds(timeout));
            return result;
        }

        private MobileActions actions = null;
        public MobileActions Actions
        {
            get
            {
                // Built on first access and then reused; it shares this page's driver and is
                // scoped to the panel's element.
                if (actions == null)
                    actions = new MobileActions(_driver, userActionsPanel);

                return actions;
            }
        }
    }
}
