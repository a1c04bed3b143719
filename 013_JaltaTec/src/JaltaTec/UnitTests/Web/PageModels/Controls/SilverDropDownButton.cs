/*
 * Drives a dropdown button control in Selenium browser tests: it opens the button, waits for its
 * visible list, picks or checks list items, and asserts CSS styles on the button, its label and
 * the items. The button element and the item elements are cached and looked up again under the
 * control's layout element once null or stale. The open list is searched across the whole page and
 * polled for up to a timeout, so list calls need the list opened first, as SelectOutcome does by
 * clicking the button before choosing.
 */
using System;
using System.Linq;
using JaltaTec.UnitTests.Web.Extenders;
using OpenQA.Selenium;
using SeleniumExtras.WaitHelpers;
using TorveNor.Utilities.FrameworkUnitTests;

namespace JaltaTec.UnitTests.Web.PageModels.Controls
{
    public class SilverDropDownButton : BaseControl
    {
        private IWebElement _dropDownButton;
        private IWebElement[] _outcomePathsElements;
        protected SilverDropDownButton(BasePage page) : base(page)
        {
        }

        public SilverDropDownButton(BasePage page, string componentId) : base(page, componentId)
        {
        }

        /// <summary>
        /// Polls with a 10 second default timeout; the element captured by the last poll is what
        /// gets returned.
        /// </summary>
        private IWebElement GetDropdownButtonList(TimeSpan? timeout=null)
        {
            timeout = timeout ?? TimeSpan.FromSeconds(10);
            IWebElement dropdownButtonList = null;
            WaitUntil(
                () =>
                {
                    // Only the first displayed list on the page counts, so hidden copies are
                    // skipped; its inner ul is the item container.
                    dropdownButtonList = _driver.FindElements(By.ClassName("SilverbuttonDropdown-list"))
                        ?.FirstOrDefault(x => x.Displayed)
                        ?.FindElement(By.TagName("ul"));

                    return dropdownButtonList != null && dropdownButtonList.Displayed;
                }, timeout);
            return dropdownButtonList;
        }

        public void SelectOutcomeFromList(string outcomePath)
        {
            // The list lookup runs twice, each with its own wait; items match by substring, so
            // "Path 1" also matches "Path 10" and the first match wins.
            if (GetDropdownButtonList() == null)
            {
                throw new NoSuchElementException();
            }
            GetDropdownButtonList().FindElementsSafe(By.TagName("li")).FirstOrDefault(i => i.Text.Contains(outcomePath)).Click();
        }
        
        /// <summary>
        /// Opens the list first, since SelectOutcomeFromList only reads an already visible list.
        /// </summary>
        public void SelectOutcome(string outcomePath)
        {
            DropDownButton.Click();
            SelectOutcomeFromList(outcomePath);
        }

        public IWebElement DropDownButton
        {
            get
            {
                // Re-finding when stale keeps the cached button usable after the page re-renders
                // the control.
                if (_dropDownButton == null || _dropDownButton.IsStale()) _dropDownButton = ControlLayoutElement.FindElementSafe(By.ClassName("SilverbuttonDropdown-com"));
                return _dropDownButton;
            }
        }

        public override void Tabout()
        {
            DropDownButton.SendKeys(Keys.Tab);
        }

        public override bool IsActive()
        {
            return IsElementActiveWithWait(DropDownButton, TimeSpan.FromSeconds(10));
        }

        private IWebElement TextAtTopElement
        {
            get { return DropDownButton.FindElementSafe(By.TagName("div")); }
        }

        public string TextAtTop
        {
            get { return TextAtTopElement?.Text.Trim(); }
        }

        public string[] OutcomePaths
        {
            // Items without an outcomepath attribute are dropped, and document order is kept.
            get { return OutcomePathsElements?.Where(t => !string.IsNullOrEmpty(t.GetAttribute("outcomepath"))).Select(t => t.GetAttribute("outcomepath")).ToArray(); }
        }

        public bool HasOutcomeInTheList(string outcome)
        {
            return GetDropdownButtonList().FindElementsSafe(By.TagName("li")).FirstOrDefault(i => i.Text.Contains(outcome)) != null;
        }
        
        public bool HasOutcomes(string[] outcomes)
        {
            // The comparison is order-sensitive: paths ["a","b"] against ["b","a"] give false.
            return OutcomePaths.SequenceEqual(outcomes);
        }

        protected IWebElement[] OutcomePathsElements
        {
            get
            {
                // One stale item makes the whole array be fetched again, so the items stay
                // consistent with each other.
                if (_outcomePathsElements == null || _outcomePathsElements.Any(t => t.IsStale()))
                _outcomePathsElements = ControlLayoutElement.FindElements(By.TagName("li"))?.ToArray();
                
                return _outcomePathsElements;
            }
        }

        public override void SendKey(string keys)
        {
            DropDownButton.SendKeys(keys);
        }

        public void AssertListItemStyles(string style, string value, string message)
        {
            // Only the first item's style is checked; font-family goes through HasFontFamily
            // rather than a plain CSS value comparison.
            if (OutcomePathsElements.Length == 0) throw new FrameworkAssertion("No outcome path element found.");
            if (style == "font-family") AssertFontFamily(OutcomePathsElements[0], value, message);
            else AssertCssValue(OutcomePathsElements[0], style, value, message);
        }

        public void AssertListItemStylesAppliedByCssClass(string style, string value, string message)
        {
            // The button is clicked only when no item is present yet, so an already open list is
            // not toggled shut.
            if (_driver.FindElementSafe(By.CssSelector("li.SilverbuttondropdownList.list-item")) == null) DropDownButton.Click();
            var element = _driver.FindElementSafe(By.CssSelector("li.SilverbuttondropdownList.list-item"));
            AssertCssValue(element, style, value, message);
        }

        public void AssertButtonStylesAppliedByCssClass(string style, string value, string message)
        {
            var element = DropDownButton.FindElementSafe(By.TagName("Span"));
            AssertCssValue(element, style, value, message);
        }

        public void AssertLabelStyle(string style, string value, string message)
        {
            if (style == "font-family") AssertFontFamily(TextAtTopElement, value, message);
            else AssertCssValue(TextAtTopElement, style, value, message);
        }

        private void AssertFontFamily(IWebElement element, string value, string message)
        {
            if (!HasFontFamily(element, value))
            {
                throw new FrameworkAssertion($"Message:{message}, Expected Css Value '{value}'");
            }
        }

        public bool ButtonHasClass(string className)
        {
            return DropDownButton.FindElementSafe(By.ClassName(className)) != null;
        }

        public bool LabelHasClass(string className)
        {
            // Each call clicks the button, then checks the first list-item found on the page.
            DropDownButton.Click();
            return _driver.FindElementSafe(By.ClassName("list-item")).HasClass(className);
        }

        public bool OutcomeListHasClass(string className)
        {
            // Unlike the list lookup, this searches only under the control's layout element.
            return ControlLayoutElement.FindElementSafe(By.ClassName("SilverbuttonDropdown-list")).HasClass(className);
        }

        public bool IsSuggestionListDisplayed(TimeSpan? timeout = null)
        {
            return GetDropdownButtonList(timeout) != null;
        }

        public void CloseSuggestionList()
        {
            // The check uses the default 10 second timeout, and the second click on the button
            // closes the list.
            if (IsSuggestionListDisplayed()) DropDownButton.Click();
        }
    }
}
