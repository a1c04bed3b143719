/*
 * Models the portal top bar's navigation strip for browser tests: breadcrumbs, the refresh and
 * home icons, the date-range filter, and the row of page links with its overflow "More" group. The
 * constructor finds the strip, the breadcrumb container and the page-link container once inside
 * the given top-bar element. Most methods then search beneath those cached elements, so a
 * re-rendered strip can leave them stale. Page lookups go through GetAllVisiblePages, which first
 * asserts that the strip is displayed. IsPagePresent and ClickOnPage open the More group when a
 * page is not among the visible links.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JaltaTec.UnitTests.Web.Extenders;
using JaltaTec.UnitTests.Web.PageModels.Common;
using Decisions.UnitTests.Web.PageModels.Common;
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;

namespace JaltaTec.UnitTests.Web.PageModels.Portal.TopBar
{
    public class NavigationBar : BasePage
    {
        /// <summary>
        /// Set once in the constructor; each lookup is chained with ?., so this stays null when
        /// topBarContainer is null or the lookup yields nothing.
        /// </summary>
        readonly IWebElement navigationBar;
        readonly IWebElement breadCrumbDiv;
        readonly IWebElement subpages;

        public NavigationBar(RemoteWebDriver driver, IWebElement topBarContainer) : base(driver)
        {
            navigationBar = topBarContainer?.FindElementSafe(By.ClassName("dp-portal-topbar__navigation"));
            breadCrumbDiv = navigationBar?.FindElementSafe(By.ClassName("dp-breadcrumbs"));
           
            subpages = navigationBar?.FindElementSafe(By.ClassName("dp-navigation-panel__pagelinks"));
        }

        public bool IsDisplayed()
        {
            // Checks the breadcrumb container rather than the strip itself, and returns false
            // instead of throwing when it was not found.
            return breadCrumbDiv != null && breadCrumbDiv.Displayed;
        }

        IWebElement GetRefreshIcon()
        {
            return navigationBar.FindElementSafe(By.ClassName("dp-portal-topbar__refresh-page"));
        }
        public void ClickOnRefreshIcon()
        {
            GetRefreshIcon().Click();
        }
        
        public void RefreshPage()
        {
            // Any open notification is dismissed before the refresh icon is clicked.
            NotificationBox notificationBox = new NotificationBox(this);
            notificationBox.CheckAndCloseNotification();
            ClickOnRefreshIcon();
        }

        /// <summary>
        /// Created on first access and reused afterward; it is given this page model.
        /// </summary>
        DateRangeFilter dateRange;
        public DateRangeFilter DateRangeFilter
        {
            get
            {
                if(dateRange == null) dateRange = new DateRangeFilter(this);
                return dateRange;
            }
        }

        public bool IsDateRangeFilterActionDisplayed()
        {
            // Unlike the constructor lookups, this uses the waiting variant, so a missing holder
            // costs a wait before false is returned.
            IWebElement dateRangeFilter = navigationBar.FindElementSafeWithWait(By.Id("date-range-holder"));
            return dateRangeFilter != null && dateRangeFilter.Displayed;
        }

        /// <summary>
        /// Joins the breadcrumb items' Title attributes with "&gt;"; items Home, Reports, Sales
        /// give "Home&gt;Reports&gt;Sales", and a single item Home gives "Home". At least one item
        /// is required, because the else branch reads pageFolders[0] and an empty list throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public string FolderPath()
        {
            string path = string.Empty;
            List<string> breadCrumbList = breadCrumbDiv.FindElementsSafe(By.ClassName("dp-breadcrumbs__item")).Select(i => i.GetAttribute("Title")).ToList();
            List<string> pageFolders = new List<string>();
            pageFolders.AddRange(breadCrumbList);
            if (pageFolders.Count() > 1)
            {
                foreach (string folder in pageFolders)
                {
                    path += folder;
                    if(folder != pageFolders.Last()) path += ">";
                }
            }
            else
            {
                path = pageFolders[0];
            }
            
            return path;
        }

        public void AssertBreadCrumbPath(string path, string failMessage)
        {
            bool result = false;
            // The lambda stores each poll's outcome in result, so the assertion reflects the last
            // comparison; the failure text calls FolderPath again to show the current path.
            WaitUntil(() => result = FolderPath().Equals(path));
            FrameworkUnitTestAssertion.Assert(result, "Fail: " + failMessage + ", Expected breadcrumb path as'" + path + "', but getting '" + FolderPath() + "'.");
        }

        IWebElement GetHomeIcon()
        {
            return breadCrumbDiv.FindElementSafe(By.ClassName("dp-breadcrumbs__home"));
        }
        public void ClickOnHomeIcon()
        {
            GetHomeIcon().Click();
        }

        IWebElement[] GetAllPathFolders()
        {
            return breadCrumbDiv.FindElementsSafe(By.ClassName("dp-breadcrumbs__item")).ToArray();
        }

        IWebElement GetPathFolder(string folderName)
        {
            // Exact, case-sensitive match on the title attribute; returns null when no breadcrumb
            // has that title.
            return GetAllPathFolders().FirstOrDefault(i => i.GetAttribute("title") == folderName);
        }
        public void ClickOnFolder(string folderName)
        {
            GetPathFolder(folderName).Click();
        }

        IWebElement[] GetAllVisiblePages()
        {
            bool result = false;
            // Guards every page-link lookup: if the strip never shows, the assertion fails before
            // any links are read.
            WaitUntil(() => result = navigationBar != null && navigationBar.Displayed);
            FrameworkUnitTestAssertion.Assert(result, "Fail: Navigation bar is not loaded on the portal top header.");
            
           return FindElementsByCss(".dp-pagelinks__item", true).Where(i => i.Displayed).ToArray();
        }
        public void AssertAllVisiblePages(string[] expectedPageNames, string failMessage)
        {
            List<string> actual = new List<string>();
            foreach (var item in GetAllVisiblePages())
            {
                actual.Add(item.Text);
            }
            // SequenceEqual compares position by position, so the same names in a different order
            // still fail.
            if(!actual.SequenceEqual(expectedPageNames)) throw new FrameworkAssertion(failMessage + ", Expected Visible Pages : " + string.Join(", ", expectedPageNames)+ ", Actual Visible Pages : " + string.Join(", ", actual));
        }

        IWebElement GetVisiblePage(string pageName)
        {
            IWebElement page = null;
            WaitUntil(() =>
            {
                // The match ignores case; the wait is capped at five seconds, and page stays null
                // when nothing matched.
                page = GetAllVisiblePages().FirstOrDefault(i => i.Text.Equals(pageName, StringComparison.OrdinalIgnoreCase));
                return page != null;
            }, TimeSpan.FromSeconds(5));

            return page;
        }


        /// <summary>
        /// Re-queried under the page-link container on every access.
        /// </summary>
        IWebElement MoreButton => subpages.FindElementSafe(By.ClassName("dp-pagelinks__item--group"));

        public void ClickOnMore()
        {
            // The ?. makes this a no-op when the More button is absent.
            MoreButton?.Click();
        }

        IWebElement GetMoreList()
        {
            return _driver.FindElementSafe(By.ClassName("dp-pagelinks__group"));
        }
        public bool IsMoreListDisplayedWithWait(int timeout = 5)
        {
            bool result = false;
            // Polls for up to timeout seconds inside DoSafeFromStaling and returns the last poll's
            // outcome; GetMoreList searches the whole page, not just the strip.
            DoSafeFromStaling(() =>
            {
                WaitUntil(()=> result = GetMoreList() != null && GetMoreList().Displayed, TimeSpan.FromSeconds(timeout));
            });
            return result;
        }
        public bool IsPagePresent(string pageName)
        {
            // Searches the visible links first. Only when that fails and a More button is
            // displayed does it open the group, wait for the list and search again, so a present
            // page can cost two five-second waits.
            bool result = GetVisiblePage(pageName) != null;
            if (!result && MoreButton != null && MoreButton.Displayed)
            {
                ClickOnMore();
                IsMoreListDisplayedWithWait();
                result = GetVisiblePage(pageName) != null;
            }
        
            return result;
        }
        public void ClickOnPage(string pageName)
        {
            // Unlike IsPagePresent, this opens More without checking that the button is displayed,
            // and the final ?.Click leaves a page that is still not found unclicked, without
            // error.
            bool checkPage = GetVisiblePage(pageName) != null;
            if (!checkPage)
            { 
                ClickOnMore();
                IsMoreListDisplayedWithWait();
            }
            GetVisiblePage(pageName)?.Click();
        }
       
        public string ActivePage
        {
            get
            {
                IWebElement activePage = null;
                WaitUntil(() =>
                {
                    // The current page is the visible link with the dp-pagelinks__item--current
                    // class; if none appears within five seconds, the property returns an empty
                    // string.
                    activePage = GetAllVisiblePages().FirstOrDefault(s => s.HasClass("dp-pagelinks__item--current"));
                    return activePage != null;
                }, TimeSpan.FromSeconds(5));

                return activePage?.Text ?? "";
            }
        }

        public void AssertActivePage(string pageName)
        {
            // The comparison ignores case, and the failure message reads ActivePage again,
            // repeating its wait.
            if (!ActivePage.Equals(pageName, StringComparison.OrdinalIgnoreCase))
            {
                FrameworkUnitTestAssertion.AssertAlways("Active page does not matched, Expected Active page: " + pageName + " but getting: " + ActivePage);
            }
        }
    }
}
