/*
 * Entry point to the portal top bar: it finds the .dp-portal-topbar container on each access and
 * passes it to the navigation-bar and header models it creates.
 */
using JaltaTec.UnitTests.Web.Extenders;
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;

namespace JaltaTec.UnitTests.Web.PageModels.Portal.TopBar
{
    public class TopBar : BasePage
    {
        private NavigationBar navigationBar = null;
        private PortalHeader header = null;

        public TopBar(BasePage basePage) : base(basePage)
        {

        }
        /// <summary>
        /// Re-queried by CSS every time, so toggling and model creation use the current container.
        /// </summary>
        IWebElement TopbarContainer => GetElementByCss(".dp-portal-topbar");

        IWebElement ToggleActionBarButton => TopbarContainer.FindElementSafe(By.ClassName("dp-portal-topbar__toggle-actions"));

        public bool IsToggleActionBarButtonDisplayed
        {
            get => ToggleActionBarButton != null && ToggleActionBarButton.Displayed;
        }

        public void TogglePortalActionBar()
        {
            ToggleActionBarButton?.Click();
        }

        public NavigationBar NavigationBar
        {
            get
            {
                // Built once and kept even if the page re-renders, unlike Header.
                if (navigationBar == null)
                    navigationBar = new NavigationBar(_driver, TopbarContainer);
               
                return navigationBar;
            }
        }
        public PortalHeader Header
        {
            get
            {
                // Rebuilt whenever the cached header is missing or reports its element as stale.
                if (header == null || header.IsStale)
                    header = new PortalHeader(_driver, TopbarContainer);
                
                return header;
            }
        }
    }
}
