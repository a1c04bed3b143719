/*
 * Page model for a search box under a parent element, supporting two markup variants. Each member
 * re-resolves the container and input on access instead of caching them, so it keeps working after
 * re-renders. The Text setter retries typing until the value reads back, and SuggestionList is
 * created on first use and reused afterwards.
 */
using JaltaTec.UnitTests.Web.Extenders;
using JaltaTec.UnitTests.Web.PageModels.Portal.TopBar;
using OpenQA.Selenium;
using OpenQA.Selenium.Interactions;
using OpenQA.Selenium.Remote;
using System;
using System.Linq;

namespace JaltaTec.UnitTests.Web.PageModels.Common
{
    public class SearchBox: BasePage
    {
        private SuggestionList suggestionList = null;
        private readonly IWebElement parentElement;

        public SearchBox(RemoteWebDriver driver, IWebElement parentElement) : base(driver)
        {
            this.parentElement = parentElement;
        }

        private IWebElement SearchBoxContainer
        {
            // Prefers the first displayed 'dpc-search-field' under the parent and falls back to a
            // visible '.dp-searchbox' when none is shown.
            get => parentElement.FindElementsSafe(By.ClassName("dpc-search-field")).FirstOrDefault(x => x.Displayed)
                ?? WaitableDriver.GetElementByCssSelector(parentElement, ".dp-searchbox:visible", false);
        }

        public bool IsDisplayed(int timeout = 10)
        {
            bool result = false;
            WaitUntil(() =>
            {
                return result = (SearchBoxContainer != null && SearchBoxContainer.IsClickable());
            }, TimeSpan.FromSeconds(timeout));
            return result;
        }

        private IWebElement InputTextBox()
        {
            // Tries the input class of the first variant, then the input class of the second.
            return SearchBoxContainer.FindElementSafe(By.ClassName("dp-searchbox__input"))
                ?? SearchBoxContainer.FindElementSafe(By.ClassName("dpc-search-field__input"));
        }

        public bool IsActiveWithWait(TimeSpan? timeout = null)
        {
            bool result = false;
            WaitUntil(() =>
            {
                return result = IsElementActive(InputTextBox());
            }, timeout);
            return result;
        }

        public string Text
        {
            get
            {
                return InputTextBox().GetAttribute("value");
            }
            set
            {
                WaitUntil(() => {
                    IWebElement el = InputTextBox();
                    // Skips stale or hidden inputs and lets the next poll retry with a freshly
                    // found element.
                    if (!el.IsStale() && el.Displayed)
                    {
                        el.Clear();
                        el.SendKeys(value);
                    }
                    // Succeeds only when the value read back equals the requested value; polling
                    // stops after five seconds.
                    return Text == value; }, TimeSpan.FromSeconds(5));
            }
        }

        public void Remove()
        {
            // Uses the remove button of the first variant or the clear button of the second;
            // nothing is clicked unless one is found and displayed.
            var element = SearchBoxContainer.FindElementSafe(By.ClassName("dp-searchbox__remove"))
                ?? SearchBoxContainer.FindElementSafe(By.ClassName("dpc-search-field__clear"));

            if (element != null && element.Displayed)
            {
                element.Click();
            }
        }

        public void Submit()
        {
            DoSafeFromStaling(() =>
            {
                if (SearchBoxContainer.FindElementSafe(By.ClassName("dpc-search-field__clear")) != null)
                {
                }
                else
                    SearchBoxContainer.FindElementSafe(By.ClassName("dp-searchbox__submit")).Click();
            });
        }

        public void Enter()
        {
            InputTextBox().SendKeys(Keys.Enter);
        }

        public string Watermark
        {
            get => InputTextBox().GetAttribute("placeholder");
        }

        public SuggestionList SuggestionList
        {
            get
            {
                // Built once from the driver and reused on later reads.
                if (suggestionList == null)
                {
                    suggestionList = new SuggestionList(_driver);
                }

                return suggestionList;
            }
        }
    }
}
