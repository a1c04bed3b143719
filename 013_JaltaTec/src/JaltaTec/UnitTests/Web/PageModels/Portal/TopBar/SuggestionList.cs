/*
 * Models the search suggestion layer that opens under the portal search box. Every lookup goes
 * through GetSuggestionLayer, which polls for the layer by id for up to five seconds. Each public
 * member therefore finds the layer again instead of caching it. Item lookups and clicks are
 * wrapped in DoSafeFromStaling.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JaltaTec.UnitTests.Web.Extenders;
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium;
using OpenQA.Selenium.Interactions;
using OpenQA.Selenium.Remote;

namespace JaltaTec.UnitTests.Web.PageModels.Portal.TopBar
{
    public class SuggestionList : BasePage
    {
        public SuggestionList(RemoteWebDriver driver) : base(driver)
        {
        }

        IWebElement GetSuggestionLayer()
        {
            // Returns the last poll's result; a layer that never appears leaves null, which
            // IsSuggestionListOpen reports as closed after the five-second wait.
            IWebElement suggestionList = null;
            WaitUntil(() =>
            {
                suggestionList = _driver.FindElementSafe(By.Id("portal-searchbox-layer"));
                return suggestionList != null && !suggestionList.IsStale();
            }, TimeSpan.FromSeconds(5)
            );
            return suggestionList;
        }

        IEnumerable<IWebElement> GetSuggetionListItems()
        {
            return GetSuggestionLayer().FindElements(By.ClassName("dpc-portal-searchbox-item"));
        }
        public void AssertListItemsCount(int count,string failMessage)
        {
            bool result = false;
            int actualCount = 0;
            // actualCount is assigned inside the comparison, so the failure message shows the
            // count from the final poll.
            WaitUntil(() => result = (actualCount = GetSuggetionListItems().Count()) == count);
            FrameworkUnitTestAssertion.Assert(result, string.Format("{0},expected count as '{1}' but getting '{2}'.", failMessage,count,actualCount));
        }

        public bool IsSuggestionListOpen
        {
            get => GetSuggestionLayer() != null;
        }
        IWebElement GetListItem(string itemName)
        {
            IWebElement listElement = null;
            DoSafeFromStaling(() =>{
                WaitUntil(() =>
                {
                    // Items match on the exact text of their title child; listElement stays null
                    // when no title matches.
                    listElement = GetSuggetionListItems().FirstOrDefault(d => d.FindElementSafe(By.ClassName("dpc-portal-searchbox-item__title")).Text == itemName);
                    return listElement != null;
                });
            });
            return listElement;
        }

        public bool HasItemInList(string itemName)
        {
            return GetListItem(itemName) != null;
        }
        public bool IsNoResultFoundDisplayed()
        {
            bool result = false;
            WaitUntil(() =>
             result = GetSuggestionLayer().FindElementSafe(By.ClassName("dpc-portal-searchbox-layer__no-data-found")) != null
            );
            return result;
        }

        public void ClickOnListItem(string itemName)
        {
            DoSafeFromStaling(() =>
            {
                GetListItem(itemName)?.Click();
            });    
        }

        public void ContextClickOnListItem(string itemName)
        {
            DoSafeFromStaling(() =>
            {
                var element = GetListItem(itemName);
                // A missing item is skipped silently rather than failing.
                if(element == null) return;
                element.ContextClick();
            });
        }

        public void AssertSuggetionListItems(string itemName)
        {
            bool isContains=false;
            string irrelevantdata = null;
            DoSafeFromStaling(() =>
            {
                IWebElement morebutton = GetSuggestionLayer().FindElementSafe(By.ClassName("dpc-search-layer__load-more"));
                // Keeps clicking load-more until the button is gone. After each click it waits up
                // to five seconds for the button to disappear; if the button is still there, the
                // loop clicks again.
                do
                {
                    if (morebutton != null)
                    {
                        morebutton.Click();
                        WaitUntil(() =>
                        {
                            morebutton = GetSuggestionLayer().FindElementSafe(By.ClassName("dpc-search-layer__load-more"));
                            return morebutton == null;
                        }, TimeSpan.FromSeconds(5)
                        );
                    }
                } while (morebutton != null);
                // Every item's text must contain itemName as a case-sensitive substring. With
                // itemName "Sales", items "Sales Q1" and "Sales Q2" pass, while an item "Orders"
                // stops the loop and is reported. An empty list leaves isContains false, so the
                // assertion also fails.
                foreach (var items in GetSuggetionListItems())
                {
                    isContains = items.Text.Contains(itemName);
                    if (!isContains)
                    {
                        irrelevantdata = items.Text;
                        break;
                    }
                }
            });
            if (!isContains)
                FrameworkUnitTestAssertion.AssertAlways("Search Box - Suggestion list displays irrelevant data - " + irrelevantdata + ".");
        }
        public void WaitForSearchLoading()
        {
            DoSafeFromStaling(() =>
            {
                WaitUntil(() =>
                {
                 // Waits until the loading indicator is no longer found inside the layer.
                 return GetSuggestionLayer().FindElementSafe(By.ClassName("dp-search-loading"))==null;
                });
            });
        }  
    }
}
