/*
 * Page-object for a tab strip in UI tests, built around one tab container element that stays fixed
 * for the object's life. Tabs are found by header text, and a tab's panel by the id in its
 * header's aria-controls attribute. Tabs that do not fit in the strip are reached through a "More"
 * drop-down searched for across the whole page. State checks poll with WaitUntil for a few seconds
 * and return the last value seen. Assertion methods compare text, size or CSS and fail with the
 * expected and actual values.
 */
using JaltaTec.UnitTests.Web.Extenders;
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;
using OpenQA.Selenium.Support.UI;
using System;
using System.Drawing;
using System.Linq;
using static JaltaTec.UnitTests.Web.Extenders.WebDriverExtender;
using static JaltaTec.UnitTests.Web.Extenders.WebElementExtender;

namespace JaltaTec.UnitTests.Web.PageModels.Controls.Layouts
{
    public class TabControl : BaseSubPage
    {
        private IWebElement tabContainer = null;

        public TabControl(RemoteWebDriver driver, IWebElement container) : base(driver)
        {
            tabContainer = container;
        }

        private IWebElement GetTabListPanel() => tabContainer.FindElementSafe(By.ClassName("ui-tabs-nav"));
        private IWebElement GetTabPanel()
        {
            // Returns whichever panel is visible at the moment, whatever tab name the caller has
            // in mind.
            return WaitableDriver.GetElementByCssSelector(tabContainer, ".ui-tabs-panel:visible");
        }
        /// <summary>
        /// Matches by substring and takes the first header whose text contains tabName, so "Tab"
        /// also matches "Tab 2"; returns null when none match.
        /// </summary>
        private IWebElement GetTab(string tabName) => 
            GetTabListPanel().FindElementsSafe(By.ClassName("ui-tabs-tab")).FirstOrDefault(s => s.Text.Contains(tabName));

        #region Helper Methods
        /// <summary>
        /// Polls for up to timeout seconds (default 2); a tab counts as selected when its
        /// ".ui-tabs-tab" ancestor has the class "ui-tabs-active".
        /// </summary>
        public bool IsTabSelectedWithWait(string tabName, int timeout = 2)
        {
            bool isSelected = false;
            WaitUntil(() =>
            {
                var tab = GetTab(tabName);
                if (tab != null)
                {
                    isSelected = tab.FindParent(".ui-tabs-tab").HasClass("ui-tabs-active");
                }
                return isSelected;
            }, TimeSpan.FromSeconds(timeout));

            return isSelected;
        }
        public bool TabHasControl(string tabName, string componentId)
        {
            return GetTabPanel(tabName).HasChild(By.CssSelector($"[data-component-id='{componentId}']"));
        }
        /// <summary>
        /// The header's aria-controls value is the id of the panel element that the tab shows.
        /// </summary>
        public string GetAreaId(string tabName) => GetTab(tabName).FindParent(".ui-tabs-tab").GetAttribute("aria-controls");

        /// <summary>
        /// Finds the panel by that id inside this container, whether or not the tab is selected.
        /// </summary>
        private IWebElement GetTabPanel(string tabName)
        {
            string containerId = GetAreaId(tabName);
            return tabContainer.FindElementSafe(By.Id(containerId));
        }
        public void ClickOnTabPanel()
        {
            GetTabPanel().ActionClick();
        }
        public void ContextClickOnTabPanel()
        {
            GetTabPanel().ContextClick();
        }
        #endregion
        public void AssertControlSize(Size controlSize)
        {
            // Each dimension is compared with a tolerance argument of 1, and the check passes when
            // either the height or the width matches; both are not required.
            bool isSizeMatched = GetTabPanel().Size.Height.MatchDoubleValuesWithNegotiableValue(controlSize.Height, 1) || 
                GetTabPanel().Size.Width.MatchDoubleValuesWithNegotiableValue(controlSize.Width, 1);
            FrameworkUnitTestAssertion.Assert(isSizeMatched, $"Control is not loaded in correct size, TabPanel's Size = " +
                $"'Height - {GetTabPanel().Size.Height} and width - {GetTabPanel().Size.Width}, " +
                $"Control's Size = 'Height - {controlSize.Height} and width {controlSize.Width}");
        }

        public bool IsTabVisible(string tabName)
        {
            bool isTabVisibile = false;
            
            // Polls for up to 5 seconds; visible means displayed and no "hidden" class on the
            // header ancestor. A tab that is never found leaves the result false.
            WaitUntil(() =>
            {
                var tab = GetTab(tabName);
                if (tab != null)
                {
                    isTabVisibile = tab.Displayed && !(tab.FindParent(".ui-tabs-tab").HasClass("hidden"));
                }
                return isTabVisibile;
            }, System.TimeSpan.FromSeconds(5));

            return isTabVisibile;
        }

        public bool IsTabHidden(string tabName)
        {
            bool isTabHidden = false;            
            // Hidden here means no header text contains tabName; assigning inside the lambda keeps
            // the result of the last poll.
            WaitUntil(()=>isTabHidden = GetTab(tabName) == null, System.TimeSpan.FromSeconds(5));
            return isTabHidden;
        }

        public bool IsTabEnable(string tabName)
        {
            bool isTabEnable = false;
            // Needs both the element's Enabled state and the absence of the "disable" class on the
            // header ancestor, polled for up to 5 seconds.
            WaitUntil(() =>
            {
                isTabEnable = GetTab(tabName).Enabled && !(GetTab(tabName).FindParent(".ui-tabs-tab").HasClass("disable"));
                return isTabEnable;
            }, System.TimeSpan.FromSeconds(5));
            return isTabEnable;
        }

        public bool IsTabDisable(string tabName)
        {
            bool isTabDisable = false;
            WaitUntil(() =>
            {
                isTabDisable = GetTab(tabName).FindParent(".ui-tabs-tab").HasClass("disable");
                return isTabDisable;
            }, System.TimeSpan.FromSeconds(5));

            return isTabDisable;
        }

        #region More
        private void ClickOnMore()
        {
            // Does nothing when the strip has no "drop-down" element.
            GetTabListPanel().FindElementSafe(By.ClassName("drop-down"))?.Click();
        }
        /// <summary>
        /// Searched from the driver, so the list is found anywhere on the page rather than only
        /// inside this container.
        /// </summary>
        private IWebElement GetMoreList() => _driver.FindElementSafe(By.CssSelector(".dp-tabs-dropdown"));
        public bool IsMoreListDisplayedWithWait(int timeout = 5)
        {
            bool isDisplayed = false;
            WaitUntil(() =>
            {
                isDisplayed = GetMoreList().Displayed;
                return isDisplayed;
            }, TimeSpan.FromSeconds(timeout));
            return isDisplayed;
        }
        private IWebElement[] GetAllTabsFromMoreList() => GetMoreList().FindElementsSafe(By.ClassName("dp-tabs-dropdown__tab")).ToArray();
        /// <summary>
        /// Unlike GetTab, this needs the exact text.
        /// </summary>
        private IWebElement GetTabFromMoreList(string tabName) => GetAllTabsFromMoreList().FirstOrDefault(i => i.Text == tabName);
        
        public void SelectTab(string tabName)
        {
            // A tab that is present and displayed in the strip is clicked directly. Otherwise the
            // More list is opened, and if it shows within 5 seconds, the entry with that exact
            // text is clicked.
            if (GetTab(tabName) != null && GetTab(tabName).Displayed)
            {
                GetTab(tabName).Click();
            }
            else
            {
                ClickOnMore();
                if (IsMoreListDisplayedWithWait())
                    GetTabFromMoreList(tabName).Click();
            }
        }
        #endregion


        public T GetControlInTab<T>(string tabName, Func<IWebElement, T> func)
        {
            // The tab does not need to be selected; func gets the panel element found through the
            // header's aria-controls id.
            string containerId = GetAreaId(tabName);
            var element = tabContainer.FindElementSafe(By.Id(containerId));
            return func(element);
        }

        public bool IsTabHeaderPlacedAtLeft()
        {
            return tabContainer.HasClass("dp-tabs--header-left");
        }

        public void AssertTabs(params string[] tab)
        {
            // Compares the header anchor texts, in page order, with the arguments; order and count
            // must both match exactly.
            string[] actualTabs = tabContainer.FindElementSafe(By.ClassName("ui-tabs-nav")).FindElementsSafe(By.ClassName("ui-tabs-anchor")).Select(s => s.Text).ToArray();
            if (!actualTabs.SequenceEqual(tab))
                throw new System.Exception($"Fail: Tab Container does not has expected tabs, actual - {string.Join(", ", actualTabs)} expected - {string.Join(", ", tab)}");
        }

        public void AssertTabStyle(string tab, string css, string cssValue, string message)
        {
            // Uses the element GetTab returns, so its substring matching decides which tab is
            // checked.
            AssertCssValue(GetTab(tab), css, cssValue, message);
        }

        public void AssertTabPanelStyle(string tab, string css, string cssValue, string message)
        {
            AssertCssValue(GetTabPanel(tab), css, cssValue, message);
        }

        public bool TabHasFontFamily(string tab, string fontFamily)
        {
            return HasFontFamily(GetTab(tab), fontFamily);
        }
    }
}
