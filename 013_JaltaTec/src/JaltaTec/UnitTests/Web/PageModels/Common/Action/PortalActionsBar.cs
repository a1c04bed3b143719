/*
 * Page model for the portal page's action bar. The constructor finds the page-actions wrapper and
 * the bar inside it once, and later calls reuse those two cached elements. IsDisplayed and
 * IsPinned store each polled check in a local and return whatever the last check saw. ActionBar
 * wraps the same cached bar in a BaseActionBar for the owning page.
 */
using System;
using JaltaTec.UnitTests.Web.Extenders;
using JaltaTec.UnitTests.Web.PageModels.PageControls;
using OpenQA.Selenium;

namespace JaltaTec.UnitTests.Web.PageModels.Common.Action
{
    public class PortalActionsBar: BasePage
    {
        private readonly BasePage basePage;
        private readonly IWebElement actionBar, pageActions;

        public PortalActionsBar(BasePage basePage): base(basePage)
        {
            this.basePage = basePage;
            pageActions = GetElementByCss(".dp-portal-page__actions");
            // The bar is searched inside the wrapper, so both cached elements belong to the same
            // actions area.
            actionBar = FindElementByCss(pageActions, ".dp-portal-actions", true);
        }

        public bool IsDisplayed(int timeout = 5)
        {
            bool result = false;
            WaitUntil(() =>
            {
                return result = actionBar.IsClickable();
            }, TimeSpan.FromSeconds(timeout));
            return result;
        }

        public void ClickOnPinAction()
        {
            IWebElement pinAction = actionBar.FindElementSafe(By.ClassName("dp-portal-actions__pin"));
            pinAction.Click();
        }

        public bool IsPinned(int timeout = 5)
        {
            bool result = false;
            WaitUntil(() =>
            {
                // Pinned state is read from a modifier class on the wrapper, not from the bar
                // itself.
                return result = pageActions.HasClass("dp-portal-page__actions--sticked");
            }, TimeSpan.FromSeconds(timeout));

            return result;
        }

        public BaseActionBar ActionBar => new BaseActionBar(basePage, actionBar);
    }
}
