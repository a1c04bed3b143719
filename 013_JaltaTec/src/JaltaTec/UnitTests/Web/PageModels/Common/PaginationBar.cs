/*
 * Page model for a pagination control found under a parent element by a CSS selector. Lookups are
 * cached in fields and re-found when null or stale, so callers can keep using the same instance
 * across re-renders. Subclasses override the virtual class names, PageNavigationBar and GetPage to
 * fit other markup. Most query methods poll with WaitUntil for about five seconds and then
 * re-check, so their result reflects the state after waiting.
 */
using JaltaTec.UnitTests.Web.Extenders;
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium;
using System;

namespace JaltaTec.UnitTests.Web.PageModels.Common
{
    public class PaginationBar : BasePage
    {
        /// <summary>
        /// Cached elements; each getter replaces its cached value when it is null or reports stale.
        /// </summary>
        private IWebElement paginationBar, paginationBarText, parentElement;
        private string cssSelector;

        protected virtual string ActivePageClass => "active";
        protected virtual string PaginationTextCssSelector => ".pagination-result-text";
        protected virtual string FirstPageClass => "navigate-first-page";
        protected virtual string PreviousPageClass => "previous-btn";
        protected virtual string NextPageClass => "next-btn";
        protected virtual string LastPageClass => "navigate-last-page";

        public PaginationBar(BasePage page, IWebElement parentElement, string cssSelector = ".pagination-bar") : base(page)
        {
            this.parentElement = parentElement;
            this.cssSelector = cssSelector;
        }

        protected IWebElement PaginationBarControl
        {
            get
            {
                // Re-finds the bar under the parent element, passing a wait argument of 2.
                if (paginationBar == null || paginationBar.IsStale())
                    paginationBar = parentElement.FindElementSafeWithWait(By.CssSelector(cssSelector), 2);
                return paginationBar;
            }
        }

        public bool IsPaginationBarLoaded()
        {
            // Polls until the bar control can be found.
            return WebTestsHelper.GetWaitableDriver(_driver, 5).UntilWithoutTimeout((d) =>
            {
                return PaginationBarControl != null;
            });
        }

        public bool IsPaginationBarDisaplyed(bool condition = true)
        {
            bool result = false;
            DoSafeFromStaling(() =>
            {
                result = WebTestsHelper.GetWaitableDriver(_driver, 5).UntilWithoutTimeout((d) =>
                {
                    var element = PaginationBarControl;
                    // The condition flips the check: true waits for a present, displayed bar;
                    // false waits until the bar is missing or hidden.
                    return (element != null && element.Displayed) == condition;
                });
            });
            return result;
        }

        private IWebElement PaginationBarText
        {
            get
            {
                if (paginationBarText == null || paginationBarText.IsStale())
                    paginationBarText = FindElementByCss(PaginationBarControl, PaginationTextCssSelector, true);
                return paginationBarText;
            }
        }

        public bool IsPaginationBarTextDisplayed()
        {
            WaitUntil(() =>
            {
                return PaginationBarText != null && PaginationBarText.Displayed;
            }, TimeSpan.FromSeconds(5));

            // Checks again after waiting so the return value reflects the current state, however
            // the wait ended.
            return PaginationBarText != null && PaginationBarText.Displayed;
        }

        /// <summary>
        /// Line breaks become single spaces, so "1-10\r\nof 50" reads "1-10 of 50" for comparison.
        /// </summary>
        public string PaginationText => PaginationBarText.Text.Replace("\r\n", " ");

        public void AssertPaginationTextWithWait(string expectedText, string failMessage, int timeout = 5)
        {
            bool result = false;
            WaitUntil(() =>
            {
                return result = PaginationText.Equals(expectedText);
            }, TimeSpan.FromSeconds(timeout));

            // The message repeats the text read after the wait ended, for diagnosis.
            if(!result)
                throw new Exception($"{failMessage} Expected pagination text as '{expectedText}', but getting '{PaginationText}'");
        }

        private IWebElement pageNavigationBar = null;
        /// <summary>
        /// Looks for a '.pagination' element inside the bar control; overridden where the markup
        /// differs.
        /// </summary>
        protected virtual IWebElement PageNavigationBar
        {
            get
            {
                if (pageNavigationBar == null || pageNavigationBar.IsStale())
                    pageNavigationBar = PaginationBarControl.FindElementSafe(By.ClassName("pagination"));
                return pageNavigationBar;
            }
        }

        private IWebElement GetNavigationButton(NavigationButton navigationButton)
        {
            switch (navigationButton)
            {
                case NavigationButton.First:
                    // First is searched in the whole bar control, while the other buttons are
                    // searched in the navigation bar.
                    return PaginationBarControl.FindElementSafe(By.ClassName(FirstPageClass));
                case NavigationButton.Previous:
                    return PageNavigationBar.FindElementSafe(By.ClassName(PreviousPageClass));
                case NavigationButton.Next:
                    return PageNavigationBar.FindElementSafe(By.ClassName(NextPageClass));
                // Last and any other enum value fall through to the last-page button.
                default:
                    return PageNavigationBar.FindElementSafe(By.ClassName(LastPageClass));
            }
        }

        public bool IsNavigationButtonLoaded(NavigationButton navigationButton)
        {
            WaitUntil(() =>
            {
                return GetNavigationButton(navigationButton) != null;
            }, TimeSpan.FromSeconds(5));

            return GetNavigationButton(navigationButton) != null;
        }

        public void ClickOnNavigationButton(NavigationButton navigationButton)
        {
            GetNavigationButton(navigationButton).Click();
        }

        private IWebElement GetPageNumberContainer()
        {
            IWebElement container = null;
            WebTestsHelper.DoSafeFromStaling(WaitableDriver, () => { container = FindElementByCss(PageNavigationBar, ".page-numbers-container", true); });
            return container;
        }

        protected virtual IWebElement GetPage(int pageNumber)
        {
            IWebElement page = null;
            // Pages are anchors keyed by data-index, e.g. page 2 resolves to a[data-index='2']
            // inside the numbers container.
            WebTestsHelper.DoSafeFromStaling(WaitableDriver, () => { page = GetPageNumberContainer().FindElementSafe(By.CssSelector($"a[data-index='{pageNumber}']")); });
            return page;
        }

        public bool IsPageNumberLoaded(int pageNumber)
        {
            WaitUntil(() =>
            {
                return GetPage(pageNumber) != null;
            }, TimeSpan.FromSeconds(5));

            return GetPage(pageNumber) != null;
        }

        public string GetPageNumberText(int pageNumber)
        {
            return GetPage(pageNumber).Text;
        }

        public void ClickOnPageNumber(int pageNumber)
        {
            // Waits for the number to appear first, so a missing page fails with a clear message.
            if(!IsPageNumberLoaded(pageNumber))
                throw new Exception($" Page number - {pageNumber} is not displayed on page navigation bar");

            GetPage(pageNumber).Click();
        }

        public bool IsPageActive(int pageNumber, int timeout = 5)
        {
            WaitUntil(() =>
            {
                // Active state is a class on the page element; the name comes from ActivePageClass
                // so subclasses can change it.
                return GetPage(pageNumber).HasClass(ActivePageClass);
            }, TimeSpan.FromSeconds(timeout));

            return GetPage(pageNumber).HasClass(ActivePageClass);
        }

        public void AssertPageActive(int pageNumber)
        {
            FrameworkUnitTestAssertion.Assert(IsPageActive(pageNumber), $"Fail: Page '{pageNumber}' is expected to be active");
        }
    }
}
